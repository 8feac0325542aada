/*
 * Wraps late-bound COM calls into two registered components, covering web order status, merging
 * downloaded orders, delivery, upload-status sync and VIP marking messages. Each method creates a
 * fresh COM instance by ProgID and packs its parameters into an object array. It then invokes the
 * named member through Visual Basic late binding, with every argument flagged for copy-back, and
 * converts what comes back. No state survives between calls, so they need no particular order. The
 * two order methods turn any failure into false, while the four delivery methods rethrow.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Runtime.CompilerServices;

namespace Kingdee.ECP.KISOpAdapter
{
    /// <summary>
    /// Holds no fields; every method stands alone and owns the COM object it creates for the length
    /// of one call.
    /// </summary>
    public class K3MWebOrder
    {
        /// <summary>
        /// Returns the component's boolean answer. Any exception, from creating the object, from
        /// the call itself or from converting its result, yields false instead.
        /// </summary>
        public bool SetWebOrderStatusForNet(string sDsn, short iOrderStatus, string sFID)
        {
            try
            {
                // A new instance is created on every call, so a ProgID that is not registered
                // fails here and lands in the catch block.
                object obj = RuntimeHelpers.GetObjectValue(Interaction.CreateObject("K3MWebOrder.K3MWebOrderUpdate", ""));
                string name = "SetWebOrderStatusForNet";
                // The remote member takes the status first, then the DSN and FID. This order
                // differs from this method's own parameter order and must stay as written.
                object[] args = new object[]
                {
                    iOrderStatus,
                    sDsn,
                    sFID
                };
                // A true flag asks the late binder to write any by-reference change back into the
                // args slot. The copy-backs below only touch local parameters passed by value, so
                // callers never see those changes.
                bool[] flags = new bool[3];
                flags[0] = true;
                flags[1] = true;
                flags[2] = true;
                // LateGet is used because the member returns a value; LateCall would discard it.
                object value = NewLateBinding.LateGet(obj, null, name, args, null, null, flags);
                if (flags[0])
                {
                    iOrderStatus = Conversions.ToShort(RuntimeHelpers.GetObjectValue(args[0]));
                }
                if (flags[1])
                {
                    sDsn = Conversions.ToString(RuntimeHelpers.GetObjectValue(args[1]));
                }
                if (flags[2])
                {
                    sFID = Conversions.ToString(RuntimeHelpers.GetObjectValue(args[2]));
                }
                // A null result converts to false, and a value that cannot convert throws and is
                // caught below.
                bool result = Conversions.ToBoolean(value);
                obj = null;
                return result;
            }
            catch (Exception ex)
            {
                // This records the exception in the Visual Basic Err object and clears it straight
                // away, so no error state outlives the call.
                ProjectData.SetProjectError(ex);
                bool result = false;
                ProjectData.ClearProjectError();
                return result;
            }
        }

        /// <summary>
        /// Reports success only by the absence of an exception. Whatever the remote member returns
        /// is ignored.
        /// </summary>
        public bool MergeDownloadedOrders(string sDsn, long webShopFID, string DateFrom, string DateTo, long lDateType, bool bAutoCheck)
        {
            try
            {
                object obj = RuntimeHelpers.GetObjectValue(Interaction.CreateObject("K3MWebOrder.K3MWebOrderUpdate", ""));
                string name = "MergeDownloadedOrders";
                object[] args = new object[]
                {
                    sDsn,
                    webShopFID,
                    DateFrom,
                    DateTo,
                    lDateType,
                    bAutoCheck
                };
                bool[] flags = new bool[6];
                flags[0] = true;
                flags[1] = true;
                flags[2] = true;
                flags[3] = true;
                flags[4] = true;
                flags[5] = true;
                // LateCall invokes the member as a procedure with all six arguments flagged for
                // copy-back. Its final true argument tells the binder to ignore any return value.
                NewLateBinding.LateCall(obj, null, name, args, null, null, flags, true);
                if (flags[0])
                {
                    sDsn = Conversions.ToString(RuntimeHelpers.GetObjectValue(args[0]));
                }
                if (flags[1])
                {
                    webShopFID = Conversions.ToLong(RuntimeHelpers.GetObjectValue(args[1]));
                }
                if (flags[2])
                {
                    DateFrom = Conversions.ToString(RuntimeHelpers.GetObjectValue(args[2]));
                }
                if (flags[3])
                {
                    DateTo = Conversions.ToString(RuntimeHelpers.GetObjectValue(args[3]));
                }
                if (flags[4])
                {
                    lDateType = Conversions.ToLong(RuntimeHelpers.GetObjectValue(args[4]));
                }
                if (flags[5])
                {
                    bAutoCheck = Conversions.ToBoolean(RuntimeHelpers.GetObjectValue(args[5]));
                }
                obj = null;
                // true here means only that nothing threw; it says nothing about how many orders
                // were merged.
                return true;
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                bool result = false;
                ProjectData.ClearProjectError();
                return result;
            }
        }

        /// <summary>
        /// Unlike the two methods above, a failure here reaches the caller as an exception rather
        /// than a sentinel value.
        /// </summary>
        public string Delivery(string sDsn, int lPerCount)
        {
            object obj;
            string result;
            try
            {
                // This uses a second component, separate from the one the order methods use; the
                // three methods that follow share it.
                obj = RuntimeHelpers.GetObjectValue(Interaction.CreateObject("K3Delivery.SaveData", ""));
                // The remote member name differs from this method's name, so searching for
                // Delivery alone will not find it in the component.
                string name = "DeliveryImmediatelyNew";
                object[] args = new object[]
                {
                    sDsn,
                    lPerCount
                };
                bool[] flags = new bool[2];
                flags[0] = true;
                flags[1] = true;
                // The per-count value travels as an int and is read back with ToInteger, keeping
                // both sides of the copy-back in the same type.
                object value = NewLateBinding.LateGet(obj, null, name, args, null, null, flags);
                if (flags[0])
                {
                    sDsn = Conversions.ToString(RuntimeHelpers.GetObjectValue(args[0]));
                }
                if (flags[1])
                {
                    lPerCount = Conversions.ToInteger(RuntimeHelpers.GetObjectValue(args[1]));
                }
                // Whatever string the component returns is passed through unchanged for the caller
                // to interpret.
                result = Conversions.ToString(value);
                obj = null;
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                obj = null;
                // The caught exception object is rethrown after the reference is cleared, and the
                // Err object is left set on this path.
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// Follows the same create, call, copy-back and rethrow pattern as Delivery, with the DSN
        /// and FID passed in that order.
        /// </summary>
        public string WebTplDelivery(string sDsn, string sFID)
        {
            object obj;
            string result;
            try
            {
                obj = RuntimeHelpers.GetObjectValue(Interaction.CreateObject("K3Delivery.SaveData", ""));
                string name = "WebTplDelivery";
                object[] args = new object[]
                {
                    sDsn,
                    sFID
                };
                bool[] flags = new bool[2];
                flags[0] = true;
                flags[1] = true;
                object value = NewLateBinding.LateGet(obj, null, name, args, null, null, flags);
                if (flags[0])
                {
                    sDsn = Conversions.ToString(RuntimeHelpers.GetObjectValue(args[0]));
                }
                if (flags[1])
                {
                    sFID = Conversions.ToString(RuntimeHelpers.GetObjectValue(args[1]));
                }
                result = Conversions.ToString(value);
                obj = null;
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                obj = null;
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// Same shape as WebTplDelivery but calls the upload-status member, so the two differ only
        /// by remote member name.
        /// </summary>
        public string SyncUploadStatus(string sDsn, string sFID)
        {
            object obj;
            string result;
            try
            {
                obj = RuntimeHelpers.GetObjectValue(Interaction.CreateObject("K3Delivery.SaveData", ""));
                string name = "SyncUploadStatus";
                object[] args = new object[]
                {
                    sDsn,
                    sFID
                };
                bool[] flags = new bool[2];
                flags[0] = true;
                flags[1] = true;
                object value = NewLateBinding.LateGet(obj, null, name, args, null, null, flags);
                if (flags[0])
                {
                    sDsn = Conversions.ToString(RuntimeHelpers.GetObjectValue(args[0]));
                }
                if (flags[1])
                {
                    sFID = Conversions.ToString(RuntimeHelpers.GetObjectValue(args[1]));
                }
                result = Conversions.ToString(value);
                obj = null;
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                obj = null;
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// MessageType selects between two remote members, and both take only the DSN.
        /// </summary>
        public string SendVIPMarkingMessage(string sDsn, string MessageType)
        {
            object obj;
            string result;
            try
            {
                obj = RuntimeHelpers.GetObjectValue(Interaction.CreateObject("K3Delivery.SaveData", ""));
                object[] args;
                bool[] flags;
                // The comparison is binary, not text, so only the exact string "1" picks this
                // branch. A null MessageType compares as empty and falls to the daily branch, as
                // does any other value such as "2" or " 1".
                if (Operators.CompareString(MessageType, "1", false) == 0)
                {
                    string name = "SyncVIPMarkIngMessage";
                    args = new object[]
                    {
                        sDsn
                    };
                    flags = new bool[1];
                    flags[0] = true;
                    object value = NewLateBinding.LateGet(obj, null, name, args, null, null, flags);
                    if (flags[0])
                    {
                        sDsn = Conversions.ToString(RuntimeHelpers.GetObjectValue(args[0]));
                    }
                    result = Conversions.ToString(value);
                }
                else
                {
                    // This is the fallback for every MessageType other than "1", so unexpected
                    // values still trigger a remote call rather than an error.
                    string name = "SyncDayVIPMarkIngMessage";
                    args = new object[]
                    {
                        sDsn
                    };
                    flags = new bool[1];
                    flags[0] = true;
                    object value = NewLateBinding.LateGet(obj, null, name, args, null, null, flags);
                    if (flags[0])
                    {
                        sDsn = Conversions.ToString(RuntimeHelpers.GetObjectValue(args[0]));
                    }
                    result = Conversions.ToString(value);
                }
                // The reference is cleared on both branches before result is returned, and a
                // failure in either branch rethrows through the catch below.
                obj = null;
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                obj = null;
                throw ex;
            }
            return result;
        }
    }
}
