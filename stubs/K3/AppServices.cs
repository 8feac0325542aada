// Stand-ins for three more KIS/K3 host COM objects that the ECP business layer creates late-bound (008 KISOpAdapter):
// K3AppCommand.AppCommand (system messages to users), K3MOLSetting.MOLSetting (files kept by the host) and
// K3MWDGoodsSettings.GoodsSettings (new items). Each records the request in the host log (HostSettings.Log).
using System.IO;
using System.Runtime.InteropServices;

namespace Kingdee.K3.Com
{
    /// <summary>The host's message service: records the message; it is delivered.</summary>
    [ProgId("K3AppCommand.AppCommand")]
    public class AppCommand
    {
        public bool SendMessage(string sDsn, string title, string content, string roleId, string groupId)
        {
            HostSettings.Log("SendMessage", title, content, roleId, groupId);
            return true;
        }
    }

    /// <summary>The host's file store: the folder K3Files beside K3Host.xml; copies the named file to savePath.</summary>
    [ProgId("K3MOLSetting.MOLSetting")]
    public class MOLSetting
    {
        public bool GetFilePathByFileName(string sDsn, string savePath, string fileName)
        {
            string source = Path.Combine(HostSettings.Folder, "K3Files", fileName);
            HostSettings.Log("GetFilePathByFileName", fileName, File.Exists(source));
            if (!File.Exists(source))
                return false;
            File.Copy(source, Path.Combine(savePath, fileName), true);
            return true;
        }
    }

    /// <summary>The host's item service: records the item to create; it is created.</summary>
    [ProgId("K3MWDGoodsSettings.GoodsSettings")]
    public class GoodsSettings
    {
        public bool AutoCreateItem(string sDsn, string sFNumber, string sItemName, string sGroupUnitID, string sUnitID, string sAcctID)
        {
            HostSettings.Log("AutoCreateItem", sFNumber, sItemName, sGroupUnitID, sUnitID, sAcctID);
            return true;
        }
    }
}
