/*
 * Thin late-bound wrappers over COM components, each created from its ProgID with
 * Interaction.CreateObject. Methods are called by name through NewLateBinding, and the results are
 * converted with Conversions. KdSvrmgr and K3AppCommand create their object once in the
 * constructor and reuse it; K3MOLSetting and K3MWDGoodsSettings create a new object on every call.
 * A missing or unregistered component fails with an exception at creation time.
 */
using System;
using System.Runtime.CompilerServices;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace Kingdee.ECP.KISOpAdapter
{
    /// <summary>
    /// 账套管理器（KDSvrmgr.AcctMgr）的配置读写
    /// </summary>
    public class KdSvrmgr
    {
        private readonly object acctMgr;

        public KdSvrmgr()
        {
            // Created in the constructor, so a failure shows up when the wrapper is constructed
            // rather than at the first call.
            acctMgr = RuntimeHelpers.GetObjectValue(Interaction.CreateObject("KDSvrmgr.AcctMgr", ""));
        }

        public string GetProfile(string key, string section, string defaultValue)
        {
            // Arguments go to the COM method by position, in the order key, section, default.
            object result = NewLateBinding.LateGet(acctMgr, null, "GetProfile", new object[] { key, section, defaultValue }, null, null, null);
            return Conversions.ToString(result);
        }

        public void SetProfile(string key, string section, string value)
        {
            // The final true tells the late binder to discard any return value.
            NewLateBinding.LateCall(acctMgr, null, "SetProfile", new object[] { key, section, value }, null, null, null, true);
        }

        /// <summary>
        /// 本机软件注册码（账套有效性检查、消息客户端标识）
        /// </summary>
        public string GetSorftWareCode()
        {
            // The empty default is what the component is asked to return when the setting is
            // absent.
            return GetProfile("SoftWareCode", "Base", "");
        }
    }

    /// <summary>
    /// K3应用命令（K3AppCommand.AppCommand）：向角色或用户组的用户发送系统消息
    /// </summary>
    public class K3AppCommand
    {
        private readonly object appCommand;

        public K3AppCommand()
        {
            appCommand = RuntimeHelpers.GetObjectValue(Interaction.CreateObject("K3AppCommand.AppCommand", ""));
        }

        public bool SendMessage(string sDsn, string title, string content, string roleId, string groupId)
        {
            // The COM result is converted to bool; a result that cannot be converted throws.
            object result = NewLateBinding.LateGet(appCommand, null, "SendMessage", new object[] { sDsn, title, content, roleId, groupId }, null, null, null);
            return Conversions.ToBoolean(result);
        }
    }

    /// <summary>
    /// 在线文件设置（K3MOLSetting.MOLSetting）：把服务器上的文件取到本地目录
    /// </summary>
    public class K3MOLSetting
    {
        public bool GetFilePathByFileName(string sDsn, string savePath, string fileName)
        {
            // A new component is created for each call and is not kept.
            object obj = RuntimeHelpers.GetObjectValue(Interaction.CreateObject("K3MOLSetting.MOLSetting", ""));
            return Conversions.ToBoolean(NewLateBinding.LateGet(obj, null, "GetFilePathByFileName", new object[] { sDsn, savePath, fileName }, null, null, null));
        }
    }

    /// <summary>
    /// 微商物料设置（K3MWDGoodsSettings.GoodsSettings）：自动新增物料
    /// </summary>
    public class K3MWDGoodsSettings
    {
        public bool AutoCreateItem(string sDsn, string sFNumber, string sItemName, string sGroupUnitID, string sUnitID, string sAcctID)
        {
            object obj = RuntimeHelpers.GetObjectValue(Interaction.CreateObject("K3MWDGoodsSettings.GoodsSettings", ""));
            return Conversions.ToBoolean(NewLateBinding.LateGet(obj, null, "AutoCreateItem", new object[] { sDsn, sFNumber, sItemName, sGroupUnitID, sUnitID, sAcctID }, null, null, null));
        }
    }
}
