// Stand-ins for three more KIS/K3 host COM objects that the ECP business layer creates late-bound (008 KISOpAdapter):
// K3AppCommand.AppCommand (system messages to users), K3MOLSetting.MOLSetting (files kept by the host) and
// K3MWDGoodsSettings.GoodsSettings (new items, written into the account as the host writes them). Each records the request in
// the host log (HostSettings.Log).
using System;
using System.Data.SqlClient;
using System.IO;
using System.Text.RegularExpressions;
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

    /// <summary>
    /// The host's item service: creates a detail item (t_Item class 4, t_ICItem, t_ICItemCore) with the next free item id, the
    /// given number and name, and the unit and unit group as its base, sale and stock unit; false when an item has that number.
    /// The account is the one of sDsn (a PropsString or ADO connection string), else the host's.
    /// </summary>
    [ProgId("K3MWDGoodsSettings.GoodsSettings")]
    public class GoodsSettings
    {
        public bool AutoCreateItem(string sDsn, string sFNumber, string sItemName, string sGroupUnitID, string sUnitID, string sAcctID)
        {
            HostSettings.Log("AutoCreateItem", sFNumber, sItemName, sGroupUnitID, sUnitID, sAcctID);
            int unit, group;
            if (string.IsNullOrEmpty(sFNumber) || !int.TryParse(sUnitID, out unit) || !int.TryParse(sGroupUnitID, out group))
                return false;
            using (var c = new SqlConnection(Connection(sDsn)))
            {
                c.Open();
                var exists = new SqlCommand("SELECT COUNT(*) FROM t_Item WHERE FItemClassID = 4 AND FNumber = @n", c);
                exists.Parameters.AddWithValue("@n", sFNumber);
                if (Convert.ToInt32(exists.ExecuteScalar()) > 0)
                    return false;
                int id = Convert.ToInt32(new SqlCommand("SELECT ISNULL(MAX(FItemID), 0) + 1 FROM (SELECT FItemID FROM t_Item UNION ALL SELECT FItemID FROM t_ICItem) t", c).ExecuteScalar());
                string shortNumber = sFNumber.Substring(sFNumber.LastIndexOf('.') + 1);
                var insert = new SqlCommand(@"INSERT INTO t_Item (FItemID, FItemClassID, FNumber, FName, FFullName, FFullNumber, FShortNumber, FParentID, FLevel, FDetail, FDeleted)
VALUES (@id, 4, @n, @name, @name, @n, @s, 0, @level, 1, 0)
INSERT INTO t_ICItem (FItemID, FNumber, FName, FFullName, FShortNumber, FUnitID, FSaleUnitID, FStoreUnitID, FUnitGroupID, FErpClsID, FQtyDecimal, FPriceDecimal, FDeleted)
VALUES (@id, @n, @name, @name, @s, @unit, @unit, @unit, @group, 1, 0, 2, 0)
INSERT INTO t_ICItemCore (FItemID, FNumber, FName, FDeleted) VALUES (@id, @n, @name, 0)", c);
                insert.Parameters.AddWithValue("@id", id);
                insert.Parameters.AddWithValue("@n", sFNumber);
                insert.Parameters.AddWithValue("@name", sItemName ?? "");
                insert.Parameters.AddWithValue("@s", shortNumber);
                insert.Parameters.AddWithValue("@level", sFNumber.Split('.').Length);
                insert.Parameters.AddWithValue("@unit", unit);
                insert.Parameters.AddWithValue("@group", group);
                insert.ExecuteNonQuery();
            }
            return true;
        }

        /// <summary>The ADO.NET connection string in a PropsString ("ConnectString={...};…" or "{Provider=…;…}"), without the OLE DB provider.</summary>
        static string Connection(string dsn)
        {
            string conn = Regex.Match(dsn ?? "", "(?<={)[^}]+").Value;
            if (conn.Length == 0)
                conn = (dsn ?? "").Contains("Data Source") ? dsn : HostSettings.Get("ConnectionString");
            return Regex.Replace(conn, @"Provider=[^;]*;", "", RegexOptions.IgnoreCase);
        }
    }
}
