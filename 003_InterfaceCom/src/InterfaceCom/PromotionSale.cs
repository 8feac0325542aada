/*
 * Exposes promotion screens and a gift service to COM clients through one class with a fixed
 * dispatch interface. Each entry point builds a form or service object from the caller's property
 * string, calls its member by late binding, then drops the reference. No exception reaches the COM
 * caller: each method catches it, shows its full text in a message box and clears the Visual Basic
 * error state, so the box is the only sign of failure. No state is kept between calls, since each
 * call creates its own object.
 */
namespace Kingdee.Store.InterfaceCom
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using Microsoft.VisualBasic;
    using Microsoft.VisualBasic.CompilerServices;
    using Kingdee.Store.SalePromotion;
    using Kingdee.Store.PromotionService;
    using System.Windows.Forms;

    /// <summary>
    /// The class, interface and events GUIDs here match the Guid attributes and the constants at
    /// the bottom; changing one without the others gives COM clients a different identity to bind
    /// to.
    /// </summary>
    [ComClass("896fb232-beb6-4247-a0e4-c3f3b6b18a20", "f09616d0-e666-4c09-960f-c6a24ca20849", "79bb1182-2b35-465b-b053-7915dc25d158"), ClassInterface(ClassInterfaceType.None), Guid("896fb232-beb6-4247-a0e4-c3f3b6b18a20")]
    public class PromotionSale : PromotionSale._PromotionSale
    {
        [Guid("f09616d0-e666-4c09-960f-c6a24ca20849"), ComVisible(true)]
        public interface _PromotionSale
        {
            /// <summary>
            /// Late-bound COM clients bind to dispatch ids 1 to 5, so renumbering them breaks
            /// existing callers.
            /// </summary>
            [DispId(1)]
            void CallMainForm(long lType, string sPropsString);
            [DispId(2)]
            void CallSettingForm(long lType, string sPropsString);
            [DispId(3)]
            void CallBuyLimitedForm(string sPropsString);
            [DispId(4)]
            void CallAddGiftForWebShop(string sPropsString, string sFid, ref string sOrderID);
            [DispId(5)]
            void CallUncheckService(string sPropsString, string sFid);
        }

        public void CallMainForm(long lType, string sPropsString)
        {
            try
            {
                // The checked cast throws an OverflowException when lType is outside the Int32
                // range, for example 2147483648; the catch below then reports it and no form is
                // shown.
                object oForm = new frm_MainApp(checked((int) lType), sPropsString);
                // ShowDialog runs modally, so this call returns only after the user closes the
                // form; the final true discards its return value.
                NewLateBinding.LateCall(oForm, null, "ShowDialog", new object[0], null, null, null, true);
                oForm = null;
            }
            catch (Exception exception)
            {
                ProjectData.SetProjectError(exception);
                Exception ex = exception;
                MessageBox.Show(ex.ToString(), "提示");
                ProjectData.ClearProjectError();
            }
        }

        public void CallSettingForm(long lType, string sPropsString)
        {
            try
            {
                // Unlike CallMainForm, this passes lType to the form as a long without conversion.
                object oForm = new frm_Setting(lType, sPropsString);
                NewLateBinding.LateCall(oForm, null, "ShowDialog", new object[0], null, null, null, true);
                oForm = null;
            }
            catch (Exception exception)
            {
                ProjectData.SetProjectError(exception);
                Exception ex = exception;
                MessageBox.Show(ex.ToString(), "提示");
                ProjectData.ClearProjectError();
            }
        }

        public void CallBuyLimitedForm(string sPropsString)
        {
            try
            {
                object oForm = new frm_BuyLimited(sPropsString);
                NewLateBinding.LateCall(oForm, null, "ShowDialog", new object[0], null, null, null, true);
                oForm = null;
            }
            catch (Exception exception)
            {
                ProjectData.SetProjectError(exception);
                Exception ex = exception;
                MessageBox.Show(ex.ToString(), "提示");
                ProjectData.ClearProjectError();
            }
        }

        public void CallAddGiftForWebShop(string sPropsString, string sFid, ref string sOrderID)
        {
            try
            {
                // The service object is built from the property string alone; the gift key is
                // passed per call.
                object oService = new AddGiftForWebShop(sPropsString);
                object[] objArray;
                bool[] flagArray;
                // The order id is whatever AddGift returns, converted to text; if construction or
                // the call throws, sOrderID keeps the value the caller passed in. The true flag
                // asks the binder to copy the argument back after the call.
                sOrderID = Conversions.ToString(NewLateBinding.LateGet(oService, null, "AddGift", objArray = new object[] { sFid }, null, null, flagArray = new bool[1] { true }));
                // The write-back into sFid runs only when the copy-back flag is still true after
                // the call.
                if (flagArray[0])
                {
                    sFid = (string)Conversions.ChangeType(RuntimeHelpers.GetObjectValue(objArray[0]), typeof(string));
                }
                oService = null;
            }
            catch (Exception exception)
            {
                ProjectData.SetProjectError(exception);
                Exception ex = exception;
                MessageBox.Show(ex.ToString(), "提示");
                ProjectData.ClearProjectError();
            }
        }

        public void CallUncheckService(string sPropsString, string sFid)
        {
            try
            {
                object oService = new AddGiftForWebShop(sPropsString);
                object[] objArray;
                bool[] flagArray;
                // CancelGift is called on a fresh service built from the same property string; the
                // final true discards any return value.
                NewLateBinding.LateCall(oService, null, "CancelGift", objArray = new object[] { sFid }, null, null, flagArray = new bool[1] { true }, true);
                if (flagArray[0])
                {
                    sFid = (string)Conversions.ChangeType(RuntimeHelpers.GetObjectValue(objArray[0]), typeof(string));
                }
                oService = null;
            }
            catch (Exception exception)
            {
                ProjectData.SetProjectError(exception);
                Exception ex = exception;
                MessageBox.Show(ex.ToString(), "提示");
                ProjectData.ClearProjectError();
            }
        }

        /// <summary>
        /// These strings repeat the GUIDs in the attributes above and must stay in step with them.
        /// </summary>
        public const string ClassId = "896fb232-beb6-4247-a0e4-c3f3b6b18a20";
        public const string EventsId = "79bb1182-2b35-465b-b053-7915dc25d158";
        public const string InterfaceId = "f09616d0-e666-4c09-960f-c6a24ca20849";
    }
}
