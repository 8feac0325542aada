/*
 * Shows a help topic by id through a late-bound COM help object created in the constructor.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System.Runtime.CompilerServices;

namespace Kingdee.Store.VBService {
    /// <summary>
    /// K/3标准对象，不可以修改
    /// 客户端帮助文档调用定义
    /// </summary>
    public class HelpDocCalling {
        private object _chmObj;

        public HelpDocCalling() {
            _chmObj = RuntimeHelpers.GetObjectValue(Interaction.CreateObject("K3CHMResTool.ClsCHMHelp"));
        }

        /// <summary>
        /// Recreates the COM object when the field is null, then passes the id to ShowHELP, with
        /// fixed zeros and empty strings for the other five arguments.
        /// </summary>
        public void ShowHelp(long VBHelpID) {
            if (_chmObj == null) {
                _chmObj = RuntimeHelpers.GetObjectValue(Interaction.CreateObject("K3CHMResTool.ClsCHMHelp"));
            }
            NewLateBinding.LateCall(_chmObj, null, "ShowHELP", new object[] { VBHelpID, 0, "", 0, "", 0}, null, null, new bool[] { true, false, false, false, false, false}, true);
        }

    }

}
