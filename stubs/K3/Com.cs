// Stand-ins for the KIS/K3 host's COM objects, one .NET class per ProgID (Interaction.CreateObject finds them by the
// ProgId attribute). They answer from K3Host.xml and record what they are asked in the host log (HostSettings.Log).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Kingdee.K3.Com
{
    /// <summary>The host's login dialog: logs in the settings' user on the settings' account (no dialog).</summary>
    [ProgId("KDLogin.clsLogin")]
    public class clsLogin
    {
        public string PropsString { get; private set; }
        public string AcctName { get; private set; }
        public long AcctID { get; private set; }
        public string UserName { get; private set; }
        public string HRtest { get; private set; }

        public long Login(string cSubID, string cSubName, bool bChangeMts, int sysNumber = 0)
        {
            PropsString = HostSettings.PropsString;
            AcctName = HostSettings.Get("AcctName");
            AcctID = long.Parse(HostSettings.Get("AcctID"));
            UserName = HostSettings.Get("UserName");
            HRtest = HostSettings.Get("Password");
            HostSettings.Log("KDLogin", cSubID, cSubName, UserName, AcctName);
            return AcctID;
        }
    }

    /// <summary>Login without a dialog: succeeds only for the settings' account, user and password.</summary>
    [ProgId("KDLogin.NoUILogin")]
    public class NoUILogin
    {
        public string PropsString { get; private set; }
        public string AcctName { get; private set; }

        public long Login(string cSubID, string cAcctName, long lAcctID, string cUser, string cPwd)
        {
            bool ok = lAcctID.ToString() == HostSettings.Get("AcctID")
                && string.Equals(cUser, HostSettings.Get("UserName"), StringComparison.OrdinalIgnoreCase)
                && (cPwd ?? "") == HostSettings.Get("Password");
            HostSettings.Log("KDLogin", cSubID, cUser, ok ? "登录成功" : "登录失败");
            if (!ok) return -1;
            PropsString = HostSettings.PropsString;
            AcctName = HostSettings.Get("AcctName");
            return lAcctID;
        }
    }

    /// <summary>The host's audit log: one row per entry.</summary>
    [ProgId("EBSBase.LogServer")]
    public class LogServer
    {
        public bool Writelog(string sDsn, string FunctionID, int Statement, string Description, string sMachineName, string sIPAddress)
        {
            HostSettings.Log("Writelog", FunctionID, Statement, Description, sMachineName, sIPAddress);
            return true;
        }
    }

    /// <summary>Permission check: the mask bits the settings grant on the object.</summary>
    [ProgId("EBSBase.SecurityInfo")]
    public class SecurityInfo
    {
        public bool AccessCheck(string PropString, int FObjectType, int FObjectID, int FAccessMask)
        {
            return (HostSettings.AccessMask(FObjectType, FObjectID) & FAccessMask) == FAccessMask;
        }
    }

    /// <summary>Network record locks (网络互斥): a record (FuncID, RowID) is held by one station until committed.</summary>
    [ProgId("NetControl.Mutex")]
    public class Mutex
    {
        static readonly Dictionary<string, KeyValuePair<int, string>> locks = new Dictionary<string, KeyValuePair<int, string>>();
        static int lastId;

        /// <summary>Locks each task (a KFO.Dictionary) and answers a vector of lock ids; 0 where another station holds it.</summary>
        public KFO.Vector BatchTaskExec(string PropString, KFO.Vector tasks)
        {
            var ids = new KFO.Vector();
            lock (locks)
                for (int i = 1; i <= tasks.Size; i++)
                {
                    var task = (Dictionary)tasks[i];
                    string key = task["FuncID"] + "|" + task["RowID"], station = Convert.ToString(task["Station"]);
                    KeyValuePair<int, string> held;
                    if (!locks.TryGetValue(key, out held))
                        locks[key] = held = new KeyValuePair<int, string>(++lastId, station);
                    ids.Add(held.Value == station ? held.Key : 0);
                }
            return ids;
        }

        public bool BatchCommitTask(string PropString, KFO.Vector ids)
        {
            lock (locks)
                for (int i = 1; i <= ids.Size; i++)
                    foreach (var k in new List<string>(locks.Keys))
                        if (locks[k].Key == Convert.ToInt32(ids[i])) locks.Remove(k);
            return true;
        }
    }

    /// <summary>The host's help viewer: records the help topic asked for.</summary>
    [ProgId("K3CHMResTool.ClsCHMHelp")]
    public class ClsCHMHelp
    {
        public bool ShowHELP(long VBHelpID, int p2, string p3, int p4, string p5, int p6)
        {
            HostSettings.Log("ShowHELP", VBHelpID);
            return true;
        }
    }

    /// <summary>The host's profile (settings file).</summary>
    [ProgId("KDSvrmgr.AcctMgr")]
    public class AcctMgr
    {
        public string GetProfile(string key, string section, string defaultValue = "") { return HostSettings.GetProfile(key, section, defaultValue); }
        public void SetProfile(string key, string section, string value) { HostSettings.SetProfile(key, section, value); }
    }

    /// <summary>The licence manager: it grants no licence, so there is none to release.</summary>
    [ProgId("KDSvrmgr.LicenseMgr")]
    public class LicenseMgr
    {
        public bool ReleaseLicense(string subID, string terminalIP, int count)
        {
            HostSettings.Log("ReleaseLicense", subID, terminalIP, "无许可");
            return false;
        }
    }

    /// <summary>Properties shared by the host per process id.</summary>
    [ProgId("PropsMgr.ShareProps")]
    public class ShareProps
    {
        static readonly Dictionary<string, object> props = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public object GetProperty(long lProc, string name)
        {
            object v;
            lock (props) return props.TryGetValue(lProc + "|" + name, out v) ? v : null;
        }

        public void AddProperty(long lProc, string name, object value)
        {
            lock (props) props[lProc + "|" + name] = value;
        }
    }

    /// <summary>The host's message list: collects the lines, records them on Show, and shows them when ShowMessages is true.</summary>
    [ProgId("K3Displayer.DispBuilder")]
    public class DispBuilder
    {
        readonly List<string> lines = new List<string>();
        public int Cols { get; set; }
        public int Row { get; set; }
        public string Titles { get; set; }

        public void SetColWidth(int col, int width) { }
        public void Add(string line) { lines.Add(line.TrimEnd('|')); }

        public void Show(int mode)
        {
            string text = string.Join(Environment.NewLine, lines);
            HostSettings.Log("DispBuilder", (Titles ?? "").TrimEnd('|'), text);
            if (HostSettings.Get("ShowMessages") == "true")
                MessageBox.Show(text, (Titles ?? "").TrimEnd('|'));
        }
    }

    /// <summary>The host's web-order service: records each request.</summary>
    [ProgId("K3MWebOrder.K3MWebOrderUpdate")]
    public class K3MWebOrderUpdate
    {
        public bool SetWebOrderStatusForNet(short iOrderStatus, string sDsn, string sFID)
        {
            HostSettings.Log("SetWebOrderStatusForNet", iOrderStatus, sFID);
            return true;
        }

        public void MergeDownloadedOrders(string sDsn, long webShopFID, string DateFrom, string DateTo, long lDateType, bool bAutoCheck)
        {
            HostSettings.Log("MergeDownloadedOrders", webShopFID, DateFrom, DateTo, lDateType, bAutoCheck);
        }
    }

    /// <summary>The host's delivery service (sales out-stock bills, TPL delivery, VIP messages): records each request;
    /// an empty answer means no error.</summary>
    [ProgId("K3Delivery.SaveData")]
    public class SaveData
    {
        public string DeliveryImmediatelyNew(string sDsn, int lPerCount) { HostSettings.Log("DeliveryImmediatelyNew", lPerCount); return ""; }
        public string WebTplDelivery(string sDsn, string sFID) { HostSettings.Log("WebTplDelivery", sFID); return ""; }
        public string SyncUploadStatus(string sDsn, string sFID) { HostSettings.Log("SyncUploadStatus", sFID); return ""; }
        public string SyncVIPMarkIngMessage(string sDsn) { HostSettings.Log("SyncVIPMarkIngMessage"); return ""; }
        public string SyncDayVIPMarkIngMessage(string sDsn) { HostSettings.Log("SyncDayVIPMarkIngMessage"); return ""; }
    }
}
