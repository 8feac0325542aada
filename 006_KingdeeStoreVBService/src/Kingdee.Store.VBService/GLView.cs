/*
 * Opens a late-bound COM item lookup and returns each selected item as one string of the form
 * FItemID|FName|FModel|FNumber. A COM dictionary carries the property string and the MultiSlt flag
 * into ItemLookUp, together with the default filter t1.FDetail=1. The result's ReturnObject is
 * either a single Item or a collection read by 1-based index up to its Size, and both cases
 * produce the same line format. An empty list comes back when no ReturnObject is given.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.VisualBasic;

namespace Kingdee.Store.VBService {
    /// <summary>
    /// 客户端调用通用ListView
    /// </summary>
    public class GLView {
        public GLView() {
        }

        /// <summary>
        /// propsString goes to the lookup unchanged as the PropsString entry, and both COM objects
        /// are created anew on each call, so nothing is kept between calls.
        /// </summary>
        public List<string> callGLView(string propsString) {
            List<string> lstReturn = new List<string>();
            //构造MultiData参数对象
            object objMultiData;
            objMultiData = RuntimeHelpers.GetObjectValue(Interaction.CreateObject("KFO.Dictionary"));
            // LateIndexSet writes through the dictionary's default indexer, so these two lines set
            // the entries keyed PropsString and MultiSlt, the latter to 1.
            NewLateBinding.LateIndexSet(objMultiData, new object[] { "PropsString", propsString}, null);
            NewLateBinding.LateIndexSet(objMultiData, new object[] { "MultiSlt", 1}, null);
            string sDetail = "t1.FDetail=1";
            object objGLView = RuntimeHelpers.GetObjectValue(Interaction.CreateObject("EBCGLView.GLView"));
            object objResult;
            object returnItem;
            object sLine;
            object numI = null;
            object loopState = null;
            //【参数信息】
            //t1.FDetail=1：默认显示的过滤条件
            //objMultiData：MultiData参数对象
            objResult = RuntimeHelpers.GetObjectValue(NewLateBinding.LateGet(objGLView, null, "ItemLookUp", new object[] { 4, Type.Missing, sDetail, RuntimeHelpers.GetObjectValue(objMultiData)}, null, null, null));
            if (objResult != null && NewLateBinding.LateGet(objResult, null, "ReturnObject", new object[0], null, null, null) != null) {
                // Only a ReturnObject whose type name is exactly Item takes the single-record
                // branch; anything else is read as an indexed collection.
                if (Operators.CompareString(Information.TypeName(RuntimeHelpers.GetObjectValue(NewLateBinding.LateGet(objResult, null, "ReturnObject", new object[0], null, null, null))), "Item", false) == 0) {
                    returnItem = RuntimeHelpers.GetObjectValue(NewLateBinding.LateGet(objResult, null, "ReturnObject", new object[0], null, null, null));
                    //单选
                    sLine = Operators.ConcatenateObject(NewLateBinding.LateGet(NewLateBinding.LateGet(returnItem, null, "Properties", new object[] { "FItemID"}, null, null, null), null, "Value", new object[0], null, null, null), "|");
                    sLine = Operators.ConcatenateObject(Operators.ConcatenateObject(sLine, NewLateBinding.LateGet(NewLateBinding.LateGet(returnItem, null, "Properties", new object[] { "FName"}, null, null, null), null, "Value", new object[0], null, null, null)), "|");
                    sLine = Operators.ConcatenateObject(Operators.ConcatenateObject(sLine, NewLateBinding.LateGet(NewLateBinding.LateGet(returnItem, null, "Properties", new object[] { "FModel"}, null, null, null), null, "Value", new object[0], null, null, null)), "|");
                    sLine = Operators.ConcatenateObject(sLine, NewLateBinding.LateGet(NewLateBinding.LateGet(returnItem, null, "Properties", new object[] { "FNumber"}, null, null, null), null, "Value", new object[0], null, null, null));
                    lstReturn.Add(Conversions.ToString(sLine));
                }
                else if (ObjectFlowControl.ForLoopControl.ForLoopInitObj(numI, 1, NewLateBinding.LateGet(NewLateBinding.LateGet(objResult, null, "ReturnObject", new object[0], null, null, null), null, "Size", new object[0], null, null, null), 1, ref loopState, ref numI)) {
                    do {
                        //多选
                        sLine = Operators.ConcatenateObject(NewLateBinding.LateGet(NewLateBinding.LateGet(NewLateBinding.LateGet(objResult, null, "ReturnObject", new object[] { RuntimeHelpers.GetObjectValue(numI)}, null, null, null), null, "Properties", new object[] { "FItemID"}, null, null, null), null, "Value", new object[0], null, null, null), "|");
                        sLine = Operators.ConcatenateObject(Operators.ConcatenateObject(sLine, NewLateBinding.LateGet(NewLateBinding.LateGet(NewLateBinding.LateGet(objResult, null, "ReturnObject", new object[] { RuntimeHelpers.GetObjectValue(numI)}, null, null, null), null, "Properties", new object[] { "FName"}, null, null, null), null, "Value", new object[0], null, null, null)), "|");
                        sLine = Operators.ConcatenateObject(Operators.ConcatenateObject(sLine, NewLateBinding.LateGet(NewLateBinding.LateGet(NewLateBinding.LateGet(objResult, null, "ReturnObject", new object[] { RuntimeHelpers.GetObjectValue(numI)}, null, null, null), null, "Properties", new object[] { "FModel"}, null, null, null), null, "Value", new object[0], null, null, null)), "|");
                        sLine = Operators.ConcatenateObject(sLine, NewLateBinding.LateGet(NewLateBinding.LateGet(NewLateBinding.LateGet(objResult, null, "ReturnObject", new object[] { RuntimeHelpers.GetObjectValue(numI)}, null, null, null), null, "Properties", new object[] { "FNumber"}, null, null, null), null, "Value", new object[0], null, null, null));
                        lstReturn.Add(Conversions.ToString(sLine));
                    } while (ObjectFlowControl.ForLoopControl.ForNextCheckObj(numI, loopState, ref numI));
                }
            }
            // Clearing these references leaves the COM wrappers free to be collected once the
            // method returns.
            objResult = null;
            objGLView = null;
            objMultiData = null;
            return lstReturn;
        }

    }

}
