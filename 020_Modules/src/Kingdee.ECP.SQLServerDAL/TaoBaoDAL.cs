/*
 * Reads and writes synchronization settings and web shop records in three SQL Server tables
 * (IC_SynchSetting, IC_SynchSettingTime and IC_WebshopToStorage) through MidData. Most methods
 * build SQL text with string.Format and run it as a DataTable, scalar or non-query call, passing
 * string values through EscapeSql so single quotes are doubled. Most failures are caught, then
 * logged or passed to ExceptionProxy, and the method returns a default such as 0,
 * DateTime.MinValue or a partial result; GetConnectInfo and the parameterless GetKeyAndSecret
 * rethrow, and SaveWebShop lets exceptions escape. The methods share state only through database
 * rows: the GetToken row's value and task column carry the token handshake, per-shop
 * StartSyncFromVB and LastSyncTime rows carry sync state, and SaveWebShop seeds each new shop's
 * schedule through InsertTime, which GetSynchTimeQueue later expands into time lists.
 */
using System;
using System.Collections.Generic; 
using System.Data;
using System.Data.SqlClient;

using System.Linq;
using System.Text;
using Kingdee.ECP.Model;
using Kingdee.ECP.KException;

using Kingdee.ECP.Resources;

namespace Kingdee.ECP.SQLServerDAL
{
    public partial class TaoBaoDAL
    { 
        /// <summary>
        /// 获取所有平台的所有时间点
        /// </summary>
        /// <returns>key=平台ID，value=>{分钟数，下载时间字符串"HH:MM"}</returns>
        public static Dictionary<string, List<KeyValuePair<int, string>>> GetSynchTimeQueue() {
            string typeName = "GetSynchTimeQueue";
            DataTable dt = new DataTable();
            Dictionary<string, List<KeyValuePair<int, string>>> rs =
                new Dictionary<string, List<KeyValuePair<int, string>>>();
            // The RIGHT JOIN keeps every active shop (FUnUsed=0, type not 999) even when it has no
            // schedule row; ISNULL then supplies a 30-minute interval, unit 'M' and a window from
            // 00:00 to 23:59:59. A shop with several schedule rows produces several result rows,
            // and all of them append to the same list for that shop.
            string sql = @"SELECT     ISNULL(t1.FSynchType, 0) AS FSynchType, ISNULL(t1.FInterval, 30) AS FInterval, ISNULL(t1.FIntervalUnit, 'M') AS FIntervalUnit, ISNULL(t1.FBeginTime, 
                      '1900-01-01 00:00:00.000') AS FBeginTime, ISNULL(t1.FEndTime, '1900-01-01 23:59:59.000') AS FEndTime, t2.FWebshopID, t2.FID
FROM         IC_SynchSettingTime AS t1 RIGHT OUTER JOIN
                      IC_WebshopToStorage AS t2 ON t1.FWebShopFID = t2.FID
WHERE  t2.FUnUsed=0 and t2.FWebShopType <> 999
ORDER BY t1.FWebShopFID";
            string webshopId = string.Empty; 
            DateTime begin = default(DateTime), end = default(DateTime);
            int val=1;
            try {
                dt = MidData.ExecuteDt(sql);
                foreach (DataRow dr in dt.Rows) { 
                    webshopId = dr["FWebshopID"].ToString();
                    // Only the time of day reaches the output, through ToString("HH:mm"); the date
                    // part matters only for the begin < end comparisons below.
                    begin = Convert.ToDateTime(dr["FBeginTime"]);
                    end = default(DateTime);
                    val = 1;
                    // The query already replaces a null FInterval with 30, so val normally comes
                    // from the row; it stays 1 only if the column reads as empty.
                    if (dr["FInterval"] != DBNull.Value && !string.IsNullOrEmpty(dr["FInterval"].ToString()))
                    {
                        val = Convert.ToInt32(dr["FInterval"]);
                    }
                    // If FEndTime is empty, end stays default(DateTime), so begin < end is false
                    // and neither time loop adds an entry.
                    if (!string.IsNullOrEmpty(dr["FEndTime"].ToString()))
                        end = Convert.ToDateTime(dr["FEndTime"]);


                    List<KeyValuePair<int, string>> timeline = null;
                    // The list is created on the first row of a shop; later rows for the same shop
                    // fetch and extend that same list.
                    if (!rs.ContainsKey(webshopId))
                    { 
                        timeline = new List<KeyValuePair<int, string>>();
                        rs[webshopId] = timeline;
                    }
                    timeline = rs[webshopId]; 
                     if (timeline == null)
                    { 
                        timeline = new List<KeyValuePair<int, string>>();
                    }


                    // The unit is upper-cased, so 'h' and 'm' match. A null or any other value
                    // falls to the default branch.
                    string unit = "";
                    if (dr["FIntervalUnit"] != DBNull.Value)
                    {
                        unit = dr["FIntervalUnit"].ToString().ToUpper();
                    }

                    switch (unit)
                    {
                        // Each pass advances begin before adding an entry, so the first entry is
                        // begin+val and the last may land on or after end. The key is the interval
                        // in minutes. Example: begin 08:00, end 12:00, val 2 gives (120,"10:00")
                        // and (120,"12:00").
                        case "H":
                            //小时
                            while (begin < end)
                            {
                                begin = begin.AddHours(val);
                                KeyValuePair<int, string> time = new KeyValuePair<int, string>(val * 60, begin.ToString("HH:mm"));
                                timeline.Add(time);
                            }
                            break;
                        // Example with the default row (00:00 to 23:59:59, val 30): the entries
                        // run "00:30", "01:00" … "23:30", then begin reaches 00:00 of the next
                        // day, which is still added as "00:00" before the loop stops. That is 48
                        // entries, each keyed 30.
                        case "M":
                            //分钟
                            while (begin < end)
                            {
                                begin = begin.AddMinutes(val);
                                KeyValuePair<int, string> time = new KeyValuePair<int, string>(val, begin.ToString("HH:mm"));
                                timeline.Add(time);
                            }
                            break;
                        default:
                            // For any other unit, a single entry with key 0 and the begin time is
                            // added.
                            KeyValuePair<int, string> timeless = new KeyValuePair<int, string>(0, begin.ToString("HH:mm"));
                            timeline.Add(timeless);
                            break;
                    };
                    // The same list object is already stored under this key; the assignment only
                    // writes the same reference back.
                    rs[webshopId] = timeline;
                }
                return rs;
            }
            catch (Exception exp) {
                // After an error is reported, the dictionary is returned with whatever shops and
                // entries were built before the failing row.
                ExceptionProxy.BLLExcepiton(exp, typeName);
                return rs;
            }
        }
        /// <summary>
        /// 获取最后一次同步符合条件订单的时间
        /// </summary>
        /// <param name="strWebShopID">平台ID</param>
        /// <returns>时间（如果为空返回time的最小值）</returns>
        public static DateTime GetLastSyncTime(string strWebShopID)
        {
            string typeName = "GetLastSyncTime";
            DataTable dt = new DataTable();
            try
            {
                string strSql = string.Empty; 

                // Reads the per-shop LastSyncTime row that SetLastSyncTime writes with
                // DateTime.Now.ToString(). Convert.ToDateTime parses it with the current culture,
                // so writer and reader need the same culture settings.
                strSql = string.Format(@"SELECT FSettingValue FROM   IC_SynchSetting WHERE FSettingName='LastSyncTime' and FWebShopID='{0}'", EscapeSql(strWebShopID));

                dt = MidData.ExecuteDt(strSql);
                // If several rows match, only the first is used.
                if (dt != null && dt.Rows.Count > 0)
                    return Convert.ToDateTime(dt.Rows[0]["FSettingValue"].ToString());
            }
            catch (Exception exp) {
                ExceptionProxy.BLLExcepiton((WebShopInfo)null, exp, typeName);
            }
            dt = null;
            // DateTime.MinValue is returned both when no row exists and when the query or the
            // parse fails.
            return DateTime.MinValue;
        }

        /// <summary>
        /// 获取客户端是否从VB开始订单同步
        /// </summary>
        /// <param name="strWebShopID">平台ID</param>
        /// <returns>标志（如果为空返回0）</returns>
        public static int GetStartFromVBFlag(string strWebShopID,ref string taskId)
        {
            string typeName = "GetStartFromVBFlag";
            // taskId is cleared first, so callers see an empty string when no row is found or an
            // error occurs.
            taskId = string.Empty;
            DataTable dt = new DataTable();
            try
            {
                string strSql = string.Empty;
                // {1} is filled with the enum member name of SynchSettings.StartSyncFromVB.
                // SaveWebShop2 creates this row for each shop with value 0, keyed by shop name.
                strSql = "SELECT FSettingValue, isnull(FTaskId,'') as FTaskId FROM   IC_SynchSetting WHERE FSettingName='{1}' and FWebShopID='{0}'";
                strSql = string.Format(strSql, EscapeSql(strWebShopID), SynchSettings.StartSyncFromVB.ToString());

                dt = MidData.ExecuteDt(strSql);
                if (dt != null && dt.Rows.Count > 0)
                {
                    int rs = Convert.ToInt32(dt.Rows[0]["FSettingValue"]);
                    // ISNULL in the query turns a null FTaskId into '', and Trim removes padding.
                    taskId = dt.Rows[0]["FTaskId"].ToString().Trim();
                    return rs;
                }  
            }
            catch (Exception exp) {
                ExceptionProxy.BLLExcepiton(exp, typeName);
            }
            dt = null;
            // 0 covers a missing row, an unparsable value and any query error.
            return 0;
        }
        /// <summary>
        /// 保存是否从VB开始订单同步的标志
        /// </summary>
        /// <param name="strWebShopID">平台ID</param>
        public static void SetStartFromVBFlag(TaskInfo task,string strWebShopID,int iFlag)
        {
            string typeName = "SetStartFromVBFlag"; 
            string taskId = string.Empty;
            DataTable dt = new DataTable();
            try
            {
                string strSql = string.Empty;
                // With no task, only the flag changes. With a task, FTaskId is also set to
                // task.TaskId, which GetStartFromVBFlag hands back through its ref parameter.
                if (task == null)
                {
                    strSql = string.Format(@"UPDATE IC_SynchSetting SET FSettingValue={2} WHERE FSettingName='{1}' and FWebShopID='{0}' ",
                            EscapeSql(strWebShopID), SynchSettings.StartSyncFromVB.ToString(), iFlag); 
                }
                else
                {
                    strSql = string.Format(@"UPDATE IC_SynchSetting SET FSettingValue={2},FTaskId='{3}' WHERE FSettingName='{1}' and FWebShopID='{0}' ",
                             EscapeSql(strWebShopID), SynchSettings.StartSyncFromVB.ToString(), iFlag, EscapeSql(task.TaskId));
                }
                // This is an UPDATE only; when no matching row exists, nothing is written and no
                // error is raised.
                MidData.ExecuteSql(strSql);
            }
            catch (Exception exp) {
                ExceptionProxy.BLLExcepiton((WebShopInfo)null, exp, typeName);
            }
        }
        /// <summary>
        /// 获取是否设置Token。0标识未设置Token，1表示设置了但未获取，2表示已获取
        /// </summary>
        public static int GetTokenFlag(ref string pdccode, ref string cmpname, ref string type)
        {
            string typeName = "GetTokenFlag";
            DataTable dt = new DataTable();
            try
            {
                string strSql = string.Empty;
                //是否标志需要重新下载平台
                strSql = "SELECT FSettingValue FROM   IC_SynchSetting WHERE FSettingName='GetToken'";
                // Convert.ToInt32 turns a null scalar (no GetToken row) into 0. Any value other
                // than 1 is returned at once, and the ref parameters are left unchanged.
                int iGetToken = Convert.ToInt32(MidData.ExecuteScalar(strSql));
                if (iGetToken != 1)
                    return iGetToken;
                 
                // The full GetToken row is read only in state 1, to fill the ref parameters.
                strSql = "SELECT FSettingValue,isnull(FWebShopID,'') FWebShopID,isnull(FDesc,'') FDesc,FsynchChanged,FTaskId FROM   IC_SynchSetting WHERE FSettingName='GetToken'";
                dt = MidData.ExecuteDt(strSql);
                if (dt != null && dt.Rows.Count > 0)
                {
                    pdccode = dt.Rows[0]["FWebShopID"].ToString();
                    // Only while FTaskId is empty (no token saved by SetTokenFlag yet), the
                    // comma-separated FWebShopID value has "_" plus this machine's MAC appended to
                    // its second element. Example: "a,b" becomes "a,b_" followed by the MAC. A
                    // value with fewer than two elements throws at array[1]; the catch reports it
                    // and the method returns 0.
                    if (string.IsNullOrEmpty(Convert.ToString(dt.Rows[0]["FTaskId"])))
                    { 
                        string[] array = pdccode.Split(',');
                        // The presence of an underscore marks the element as already suffixed, so
                        // the suffix is added and saved back only once.
                        if (array[1].IndexOf("_") < 0)
                        {
                            //获取mac
                            array[1] = array[1] +"_"+ getmac();
                            pdccode = string.Join(",", array);
                            strSql = string.Format("update IC_SynchSetting  set FWebShopID='{0}' where FSettingName='GetToken'", EscapeSql(pdccode));
                            MidData.ExecuteSql(strSql);
                        }
                    }
                    // The flag, FsynchChanged (as type) and FDesc (as cmpname) all come from this
                    // second read of the row.
                    int rs = Convert.ToInt32(dt.Rows[0]["FSettingValue"]);
                    type = dt.Rows[0]["FsynchChanged"].ToString();
                    cmpname = dt.Rows[0]["FDesc"].ToString();
                    return rs;
                }
            }
            catch (Exception exp)
            {
                ExceptionProxy.BLLExcepiton(exp, typeName);
            }
            return 0;
        }

        static string getmac()
        { 
            string mac = string.Empty;
            // Returns the first interface, in enumeration order, that has a non-empty physical
            // address; returns an empty string when no interface has one.
            System.Net.NetworkInformation.NetworkInterface[] nis = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();
            foreach (System.Net.NetworkInformation.NetworkInterface ni in nis)
            {
                mac = ni.GetPhysicalAddress().ToString();
                if (!string.IsNullOrEmpty(mac))
                {
                    // BitConverter produces dash-separated hex pairs, and the dashes are replaced
                    // with colons.
                    return System.BitConverter.ToString(ni.GetPhysicalAddress().GetAddressBytes()).Replace('-', ':');
                }
            }
            return mac;

        }
       
        /// <summary>
        /// 保存token获取的标志
        /// </summary>
        public static void SetTokenFlag(string token,string expireDate)
        {
            string typeName = "SetTokenFlag";  
            string taskId = string.Empty;
            DataTable dt = new DataTable();
            try
            {
                string strSql = string.Empty; 
                // Two statements run in one batch. The first writes the token as FSessionKey on
                // every shop row. The second resets the GetToken row to 0 and stores the token in
                // FTaskId and the expiry in FDesc, but only if that row's value is '2'.
                // GetDownloadWebShopsFlag later reads the token back from FTaskId.
                strSql = string.Format(@"update IC_WebshopToStorage set FSessionKey='{0}';UPDATE IC_SynchSetting SET FSettingValue='0',FTaskId='{0}',FDesc='{2}' WHERE FSettingName='{1}' and FSettingValue='2' ",
                    EscapeSql(token), SynchSettings.GetToken.ToString(), EscapeSql(expireDate));
                MidData.ExecuteSql(strSql);
            }
            catch (Exception exp)
            {
                ExceptionProxy.BLLExcepiton((WebShopInfo)null, exp, typeName);
            }
        }
        /// <summary>
        /// 获取是否设置下载平台。
        /// </summary>
        public static int GetDownloadWebShopsFlag(ref string token)
        {
            string typeName = "GetDownloadWebShopsFlag";
            // token is cleared first, so it stays empty when either row is missing or an error
            // occurs.
            token=string.Empty;
            DataTable dt = new DataTable();
            try
            {
                string strSql = string.Empty;
                //是否标志需要重新下载平台
                strSql = "SELECT FSettingValue, isnull(FTaskId,'') as FTaskId FROM   IC_SynchSetting WHERE FSettingName='{0}'";
                strSql = string.Format(strSql, SynchSettings.DownloadWebShops.ToString());

                dt = MidData.ExecuteDt(strSql);
                if (dt != null && dt.Rows.Count > 0)
                {
                    int rs = Convert.ToInt32(dt.Rows[0]["FSettingValue"]);

                    // The token is looked up only when a DownloadWebShops row exists; it is taken
                    // from the GetToken row's FTaskId.
                    strSql = "SELECT FSettingValue, isnull(FTaskId,'') as FTaskId FROM   IC_SynchSetting WHERE FSettingName='{0}'";
                    strSql = string.Format(strSql, SynchSettings.GetToken.ToString());
                    dt = MidData.ExecuteDt(strSql);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        token = dt.Rows[0]["FTaskId"].ToString();
                    }
                    return rs;
                }
            }
            catch (Exception exp)
            {
                ExceptionProxy.BLLExcepiton(exp, typeName);
            }
            dt = null;
            return 0;
        }

        public static void SetSettingValue(string settingName, int flag)
        {
            string typeName = "SetSettingValue";
            string taskId = string.Empty;
            DataTable dt = new DataTable();
            try
            {
                string strSql = string.Empty;
                // The flag is written as a quoted string, and every row with that setting name is
                // updated, whatever its shop.
                strSql = string.Format(@"UPDATE IC_SynchSetting SET FSettingValue='{0}'  WHERE FSettingName='{1}'",
                            flag, EscapeSql(settingName));
                MidData.ExecuteSql(strSql);
            }
            catch (Exception exp)
            {
                ExceptionProxy.BLLExcepiton((WebShopInfo)null, exp, typeName);
            }
        }
        /// <summary>
        /// 插入/更新平台信息到中间表
        /// </summary>
        /// <param name="shops"></param>
        public static void SaveWebShop(List<WebShopInfo> shops,string token)
        {
            

            // Every shop is first marked unused. Only shops matched or inserted below get
            // FUnUsed=0 again, so shops missing from the list, or skipped, stay disabled. No catch
            // surrounds this method, so an exception escapes after the earlier statements have
            // already run.
            MidData.ExecuteSql("UPDATE IC_WebshopToStorage SET FUnUsed = 1");
            foreach (WebShopInfo shop in shops)
            {
                // An empty SellerAccount is replaced by the shop name on the caller's object
                // itself.
                if (string.IsNullOrEmpty(shop.SellerAccount))
                {
                    shop.SellerAccount = shop.WebshopName;
                }
                string strSql = "";
                Int16 shoptype = Convert.ToInt16(shop.WebShopType);
                // The shop type must exist in t_SubMessage under FTypeID 836. If it does not, the
                // shop is logged and skipped, and it stays marked unused.
                object o2=MidData.ExecuteScalar("select fid from t_SubMessage where FTypeID=836 and fid="+shoptype);
                if (o2 == DBNull.Value || o2 == null)
                {
                    LogProxy.Logger().Write("数据库没有升级，保存不了网店：" + shop.WebshopName);
                    continue;
                }
                // Matching is tried in order, and the first hit wins: by FLoginName equal to
                // WebshopID; then by seller account for the same type other than 4; then by shop
                // name with the same type. Each branch overwrites the other identifying columns
                // and re-enables the row.
                if (Convert.ToInt32(MidData.ExecuteScalar("select COUNT(*) from IC_WebshopToStorage where FLoginName='" + shop.WebshopID.Replace("'", "''")+"'"))>0)
			    {
                    strSql = string.Format(@"UPDATE IC_WebshopToStorage SET FWebshopName = '{1}',FWebShopType = {2},FSessionKey ='{3}',FSellerAccount='{4}',FUnUsed = 0,FShopCategory = '{5}' WHERE FLoginName = '{0}' ", shop.WebshopID.Replace("'", "''"), shop.WebshopName.Replace("'", "''"), shoptype, EscapeSql(token), shop.SellerAccount.Replace("'", "''"), EscapeSql(shop.ShopCategory));
                    MidData.ExecuteSql(strSql);
                }
                else if (Convert.ToInt32(MidData.ExecuteScalar("select COUNT(*) from IC_WebshopToStorage where FSellerAccount='" + shop.SellerAccount.Replace("'", "''") + "' collate Chinese_PRC_CI_AS_WS and FWebShopType<>4 and FWebShopType=" + shoptype)) > 0)
                {
                    // The seller-account match and update use collation Chinese_PRC_CI_AS_WS, so
                    // case is ignored but accents and width still count.
                    strSql = string.Format(@"UPDATE IC_WebshopToStorage SET FWebshopName = '{1}',FWebShopType = {2},FSessionKey ='{3}',FLoginName='{4}',FUnUsed = 0,FShopCategory = '{5}' WHERE FSellerAccount = '{0}' collate Chinese_PRC_CI_AS_WS ", shop.SellerAccount.Replace("'", "''"), shop.WebshopName.Replace("'", "''"), shoptype, EscapeSql(token), shop.WebshopID.Replace("'", "''"), EscapeSql(shop.ShopCategory));
                    MidData.ExecuteSql(strSql);
                }
                else if (Convert.ToInt32(MidData.ExecuteScalar("select COUNT(*) from IC_WebshopToStorage where FWebshopName='" + shop.WebshopName.Replace("'", "''") + "' and FWebShopType=" + shoptype)) > 0)
                {
                    strSql = string.Format(@"UPDATE IC_WebshopToStorage SET FLoginName = '{1}',FWebShopType = {2},FSessionKey ='{3}',FSellerAccount='{4}',FUnUsed = 0,FShopCategory = '{5}' WHERE FWebshopName = '{0}' ", shop.WebshopName.Replace("'", "''"), shop.WebshopID.Replace("'", "''"), shoptype, EscapeSql(token), shop.SellerAccount.Replace("'", "''"), EscapeSql(shop.ShopCategory));
                    MidData.ExecuteSql(strSql);
                }
                else
                {

			        //网店ID 平台类型+_+表ID
                    
			        string fid = MidData.ExecuteScalar("select (isnull(max(fid),0)+1) as fid from IC_WebshopToStorage").ToString();
                    // The FWebshopID written here uses max(fid)+1 as a guessed id. select
                    // @@IDENTITY in the same batch returns the identity value actually generated
                    // for the insert.
                    strSql = string.Format(@"INSERT INTO IC_WebshopToStorage(FWebshopID ,FWebshopName,FLoginName,FSessionKey,FWebShopType,FWebshopWebsite,FPwd,FStorage,FSellerAccount,FUnUsed,FShopCategory)VALUES ('{0}','{1}','{2}','{3}','{4}','','{5}','','{6}',0,'{7}');select @@IDENTITY ",
                             shop.WebShopType + "_" + fid, shop.WebshopName.Replace("'", "''"), shop.WebshopID.Replace("'", "''"), EscapeSql(token), shoptype, EscapeSql(shop.AppSecret), shop.SellerAccount.Replace("'", "''"), EscapeSql(shop.ShopCategory));
                    object returnvalue=  MidData.ExecuteScalar(strSql);
                    // FWebshopID is rebuilt from each row's own fid for this login, so it matches
                    // the stored key even if the max+1 guess was wrong.
                    MidData.ExecuteSql("update IC_WebshopToStorage  set FWebshopID='" + shop.WebShopType + "_'+Cast(fid as varchar) where  FLoginName='" + shop.WebshopID.Replace("'", "''") + "'");
                    fid = returnvalue.ToString();

                    // The id is the WebShopType enum's string form, then "_", then the identity
                    // value; for example, an identity of 15 gives "<type>_15". InsertTime then
                    // creates the AutoDownload setting and the schedule row for this shop.
                    string shopVarcharId = shop.WebShopType + "_" + fid;
                    //初始化时间
                    InsertTime(shopVarcharId, fid);


                     // Alipay shops also get their FAlipayID saved against the same login.
                     if (shop.WebShopType == ShopType.Alipay)
                    {
                        MidData.ExecuteSql("update IC_WebshopToStorage  set FAlipayID='" + EscapeSql(shop.FAlipayID) + "' where  FLoginName='" + shop.WebshopID.Replace("'", "''") + "'");
                    }
                    
                }
                
            }
        }


        static void InsertTime(string webShopID,string fid)
        {
            // Deletes and re-inserts the shop's AutoDownload setting with value '1'. It then
            // copies the first IC_SynchSettingTime row found into this shop's schedule, deletes
            // the shop's schedule rows, and copies once more, so the net result is one copied row.
            // Without ORDER BY, SQL does not define which row "top 1" picks. If the table is
            // empty, no schedule row is made, and GetSynchTimeQueue falls back to its ISNULL
            // defaults.
            string sql = string.Format(@"delete from IC_SynchSetting where FSettingName='AutoDownload' and (FWebShopID='{0}' or FWebShopFID={1});

insert IC_SynchSetting(FSettingName, FSettingValue, FSynchChanged, FDesc, FWebShopID, FWebShopFID, FTaskId)
values('AutoDownload','1','1','订单下载自动审核','{0}',{1},'');insert IC_SynchSettingTime
select top 1 FSynchType, FInterval, FIntervalUnit, FBeginTime, FEndTime, '{0}', {1} from 
IC_SynchSettingTime; 

delete from IC_SynchSettingTime where FWebShopID='{0}'  or FWebShopFID={1}
insert IC_SynchSettingTime
select top 1 FSynchType, FInterval, FIntervalUnit, FBeginTime, FEndTime, '{0}', {1} from 
IC_SynchSettingTime; ", webShopID, fid);
            MidData.ExecuteSql(sql);
        }
        
        /// <summary>
        /// 插入/更新平台信息到中间表
        /// </summary>
        /// <param name="shops"></param>
        public static void SaveWebShop2(List<WebShopInfo> shops,string token)
        {
            // strSql collects the per-shop upserts and StartSyncFromVB resets. strSql2 runs as a
            // separate batch afterwards, so rows inserted by the first batch already have an FID
            // to copy into FWebShopFID.
            StringBuilder strSql = new StringBuilder();
            StringBuilder strSql2 = new StringBuilder();
            foreach (WebShopInfo shop in shops)
            {
                if (string.IsNullOrEmpty(shop.SellerAccount))
                {
                    shop.SellerAccount=shop.WebshopName;
                }
                // Shops are keyed by AppSecret (FPwd). A new secret inserts a row with FWebshopID
                // set to the shop name, and any existing row with the same login but another
                // secret is retired with FUnUsed=1 and FLoginName '-1'. A known secret updates the
                // row matching both secret and login.
                strSql.AppendLine(string.Format("IF NOT EXISTS(SELECT FPwd FROM IC_WebshopToStorage WHERE FPwd = '{0}' )", EscapeSql(shop.AppSecret)));
                strSql.AppendLine("BEGIN ");
                strSql.AppendLine(string.Format("INSERT INTO IC_WebshopToStorage( FWebshopID ,FWebshopName,FLoginName,FSessionKey,FWebShopType,FWebshopWebsite,FPwd,FStorage,FSellerAccount)VALUES ('{0}','{1}','{2}','{3}','{4}','','{5}','','{6}') ", EscapeSql(shop.WebshopName), EscapeSql(shop.WebshopName), EscapeSql(shop.WebshopID), EscapeSql(token), Convert.ToInt16(shop.WebShopType), EscapeSql(shop.AppSecret), EscapeSql(shop.SellerAccount)));
                strSql.AppendLine(string.Format("IF EXISTS(SELECT * FROM IC_WebshopToStorage WHERE FPwd <> '{0}' AND FLoginName = '{1}') ", EscapeSql(shop.AppSecret), EscapeSql(shop.WebshopID)));
                strSql.AppendLine(string.Format("UPDATE IC_WebshopToStorage SET FUnUsed = 1,FLoginName = '-1' WHERE FPwd <> '{0}' AND FLoginName = '{1}' ", EscapeSql(shop.AppSecret), EscapeSql(shop.WebshopID)));
                strSql.AppendLine("END ");
                strSql.AppendLine("ELSE ");
                strSql.AppendLine(string.Format("UPDATE IC_WebshopToStorage SET FWebshopName = '{0}',FWebShopType = {1},FSessionKey ='{4}',FSellerAccount='{5}' WHERE FPwd = '{2}' AND FLoginName = '{3}' ", EscapeSql(shop.WebshopName), Convert.ToInt16(shop.WebShopType), EscapeSql(shop.AppSecret), EscapeSql(shop.WebshopID), EscapeSql(token), EscapeSql(shop.SellerAccount)));
                // The shop's StartSyncFromVB row, keyed by shop name, is deleted and re-inserted
                // with value '0', so the flag and FSynchChanged reset on every save.
                strSql.AppendLine(string.Format(" Delete from IC_SynchSetting where FSettingName = 'StartSyncFromVB' and FWebShopID = '{0}'", EscapeSql(shop.WebshopName)));
                strSql.AppendLine(string.Format(" Insert into IC_SynchSetting(FSettingName,FSettingValue,FSynchChanged,FDesc,FWebShopID) values('StartSyncFromVB','0',0,'是否从客户端发起同步','{0}')", EscapeSql(shop.WebshopName)));
                // FWebShopFID is looked up by shop name; if several rows share the name, top 1
                // picks one of them.
                strSql2.AppendLine(string.Format(" Update IC_SynchSetting set FWebShopFID = (select top 1 FID from IC_WebshopToStorage where FWebShopName = '{0}') where FWebShopID = '{0}' and FSettingName = 'StartSyncFromVB'", EscapeSql(shop.WebshopName)));
            }
            try
            {
                MidData.ExecuteSql(strSql.ToString());
                MidData.ExecuteSql(strSql2.ToString());
            }
            catch (Exception exp)
            {
                // Failures are logged only when LogLevel exceeds 3. If the first batch throws, the
                // second batch never runs.
                if (ECPConfig.LogLevel > 3)
                    LogProxy.Logger().Write("SaveWebShop 异常" + exp.Message);
            }
        }
        /// <summary>
        /// 获取客户端同步逻辑标志，0表示按照上次下载时间策略，1 从VB端上次下载的订单后面继续同步
        /// </summary>
        /// <param name="strWebShopID">平台名称</param>
        /// <returns>是从VB同步0否，1是</returns>
        public static int SyncByClientType(string strWebShopID)
        {
            string typeName = "SyncByClientType";
            DataTable dt = new DataTable();
            try
            {
                string strSql = string.Empty; 
                // Reads FSynchChanged of the shop's StartSyncFromVB row, not its FSettingValue.
                // SaveWebShop2 creates that column as 0, and 0 is also returned when the row is
                // missing or an error occurs.
                strSql = "SELECT FSynchChanged FROM   IC_SynchSetting WHERE FSettingName='{1}' and FWebShopID='{0}' ";
                strSql = string.Format(strSql, EscapeSql(strWebShopID), SynchSettings.StartSyncFromVB.ToString());

                dt = MidData.ExecuteDt(strSql);
                if (dt != null && dt.Rows.Count > 0)
                    return Convert.ToInt32(dt.Rows[0]["FSynchChanged"]); 
            }
            catch (Exception exp) {
                ExceptionProxy.BLLExcepiton((WebShopInfo)null, exp, typeName);
            }
            return 0;
        }


        /// <summary>
        /// 保存同步时间
        /// </summary>
        /// <param name="task">任务</param>
        /// <param name="shopInfo">平台信息</param>
        public static void SetLastSyncTime(TaskInfo task, WebShopInfo shopInfo)
        {
            string typeName = "SetLastSyncTime";
            string taskid = string.Empty;
            try
            {
                string strSql = string.Empty; 
                strSql = @"UPDATE IC_SynchSetting  SET FSettingValue='{2}',FTaskId='{3}' WHERE FSettingName='{1}' and FWebShopID='{0}' ";
                // The time is DateTime.Now in the current culture's default format, which
                // GetLastSyncTime parses back. A null task or shopInfo throws here, and the catch
                // reports it.
                strSql = string.Format(strSql, EscapeSql(shopInfo.WebshopID), SynchSettings.LastSyncTime.ToString(), DateTime.Now.ToString(), EscapeSql(task.TaskId));
                MidData.ExecuteSql(strSql);
            }
            catch (Exception exp) {
                ExceptionProxy.BLLExcepiton(exp, typeName);
            }
        }
        /// <summary>
        /// 保存Sessionkey
        /// </summary>
        /// <param name="shopInfo">平台信息</param>
        public static void SetSessionKeytoDB(WebShopInfo shopInfo)
        {
            // A null shop returns without touching the database.
            if (shopInfo == null) return;
            try
            {
                string strSql = string.Empty;
                // The row is matched by FWebShopID. RefreshTime is written through ToString, so
                // its text format follows the current culture.
                strSql = string.Format(@"UPDATE IC_WebshopToStorage SET FSessionKey='{1}',FRefreshToken='{2}',FRefreshTime='{3}' Where FWebShopID='{0}'",
                    EscapeSql(shopInfo.WebshopID), EscapeSql(shopInfo.SessionKey), EscapeSql(shopInfo.RefreshToken), shopInfo.RefreshTime.ToString());
                MidData.ExecuteSql(strSql);
            }
            catch (Exception exp) {
                if (ECPConfig.LogLevel > 3)
                    LogProxy.Logger().Write(shopInfo,"SetSessionKeytoDB 异常：" + exp.Message);
            }
        }
        /// <summary>
        /// 校验连接账户
        /// </summary>
        /// <param name="strConnecString">用户填入账户连接字符串</param>
        /// <returns></returns>
        public static bool CheckConnectAccount(string strConnecString)
        { 
            // The global connection string is replaced before the open is tried, so it stays
            // changed even when the check returns false. Any exception from Open gives false.
            TaoBaoConverter.SetGlobalConnectString(strConnecString);
            try
            {
                MidData.Open();
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// 读取服务器端Service的自动下载时间
        /// </summary>
        /// <returns></returns>
        public static double GetSynchDataSrvTime()
        {
            string strSql = string.Empty;
            List<SynchSetting> objSecRule = new List<SynchSetting>();
            DataTable dtSecRule = null;
            strSql = @"SELECT FSettingValue
                                FROM IC_SynchSetting
                                    WHERE FSettingName='SynchInterval'";
            // Defaults to 1 when the SynchInterval row is missing or the value cannot be
            // converted.
            double SynchInterval = 1;
            try
            {
                dtSecRule = MidData.ExecuteDt(strSql);
                if (dtSecRule != null && dtSecRule.Rows.Count != 0)
                {
                    SynchInterval = Convert.ToDouble(dtSecRule.Rows[0][0]);
                }
               
            }
            catch (Exception exp)
            {
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().Write("GetSynchDataSrvTime 异常：" + exp.Message);
                }
            }
            return SynchInterval;
        }
        /// <summary>
        /// 读取服务器端Service的侦听端口号
        /// </summary>
        /// <returns></returns>
        public static int GetSynchDataSrvPort()
        {
            string strSql = string.Empty;
            DataTable dtSecRule = null;
            strSql = @"SELECT FSettingValue
                                FROM IC_SynchSetting
                                    WHERE FSettingName='SyncPort'";
            // Defaults to 0 when the SyncPort row is missing or its text does not parse.
            int Port = 0;
            try
            {
                dtSecRule = MidData.ExecuteDt(strSql);
                if (dtSecRule != null && dtSecRule.Rows.Count != 0)
                {
                    Port = int.Parse(dtSecRule.Rows[0][0].ToString());
                }
               
            }
            catch (Exception exp)
            {
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().Write("GetSynchDataSrvPort 异常：" + exp.Message);
                }
            }
            return Port;
        }
        /// <summary>
        /// 将服务器端Service的自动下载时间写入数据库
        /// </summary>
        /// <param name="iInterval"></param>
        /// <returns></returns>
        public static int UpdateSynchDataSrvTime(decimal iInterval)
        {
            int i = 0;
            string sInsert = string.Empty;
            string sUpdate = string.Empty;
            string sqlAll = string.Empty;
            // Upsert of the SynchInterval row: a new row gets FSynchChanged=0, while an update
            // sets FSynchChanged=1. The decimal is concatenated in its ToString form.
            sInsert = @"INSERT INTO IC_SynchSetting(FSettingName,FSettingValue,FSynchChanged) VALUES('SynchInterval',"+iInterval+",0)";
            sUpdate = @"UPDATE IC_SynchSetting SET FSettingValue="+iInterval+",FSynchChanged=1 WHERE FSettingName='SynchInterval'";
            sqlAll = @"IF NOT EXISTS(SELECT 1 FROM IC_SynchSetting WHERE FSettingName='SynchInterval') BEGIN {0} END ELSE BEGIN {1} END";
            try
            {
                // Returns MidData.ExecuteSql's result, or 0 if an error is logged.
                i = MidData.ExecuteSql(string.Format(sqlAll, sInsert, sUpdate));
            }
            catch (Exception exp)
            {
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().Write("UpdateSynchDataSrvTime 异常：" + exp.Message);
                }
            }
            return i;
        }
        /// <summary>
        /// 测试连接账户
        /// </summary>
        /// <param name="strSessionKey">SessionKey</param>
        /// <returns></returns>
        public static int UpdateTestStorage(string strSessionKey)
        {
            int i = 0;
            string sInsert = string.Empty;
            string sDelete = string.Empty;
            string sqlAll = string.Empty;
            sInsert = @"INSERT INTO IC_WebshopToStorage(FStorage,FWebshopID,FWebshopName,FWebshopWebsite,FLoginName,FPwd,FUnUsed) 
                            VALUES('01','Test001','测试网店','http://','test','test',0)";
            sDelete = @"DELETE FROM IC_WebshopToStorage WHERE FLoginName='test' AND FPwd='test'";
            sqlAll = @"IF NOT EXISTS(SELECT 1 FROM IC_WebshopToStorage WHERE FLoginName='test' AND FPwd='test') BEGIN {0} END";
            try
            {
                // An empty or null session key deletes the test shop row (login and password
                // 'test'). Otherwise the row is inserted only if it is not already present.
                if (string.IsNullOrEmpty(strSessionKey))
                {
                     i =MidData.ExecuteSql(sDelete); 
                }
                else
                {
                    i = MidData.ExecuteSql(string.Format(sqlAll, sInsert));
                }
               
            }
            catch (Exception exp)
            {
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().Write("UpdateTestStorage 异常：" + exp.Message);
                }
            }
            return i;
        }
        /// <summary>
        /// 读取平台ID对应的AppKey和Secret等相关信息
        /// </summary>
        /// <param name="strWebshopID">平台ID</param>
        /// <returns></returns>
        public static WebShopInfo GetKeyAndSecret(string strWebshopID)
        {
            string strSql = string.Empty;
            string strWebshopName = string.Empty;
            DataTable dtSecRule = null;
            WebShopInfo objWebShopInfo = new WebShopInfo();
            strSql = @"SELECT FWebshopName,FLoginName,FPwd,FSessionKey FROM IC_WebshopToStorage WHERE FWebshopID='"+EscapeSql(strWebshopID)+"'";
            try
            {
                dtSecRule = MidData.ExecuteDt(strSql);
                // Returns null when no row matches. Exactly one row fills the object, with
                // FLoginName as AppKey and FPwd as AppSecret. With several rows, or after a logged
                // error, the empty WebShopInfo is returned.
                if (dtSecRule == null || dtSecRule.Rows.Count == 0)
                {
                    return null;
                }
                else
                {
                    if (dtSecRule.Rows.Count == 1)
                    {
                        objWebShopInfo.WebshopID = strWebshopID;
                        objWebShopInfo.WebshopName = dtSecRule.Rows[0]["FWebshopName"].ToString();
                        objWebShopInfo.AppKey = dtSecRule.Rows[0]["FLoginName"].ToString();
                        objWebShopInfo.AppSecret = dtSecRule.Rows[0]["FPwd"].ToString();
                        objWebShopInfo.SessionKey = dtSecRule.Rows[0]["FSessionKey"].ToString();
                    }
                }
            }
            catch (Exception exp)
            {
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().Write("GetKeyAndSecret 异常：" + exp.Message);
                }
            }
            return objWebShopInfo;
        } 
        /// <summary>
        /// 读取AppKey对应的平台连接信息
        /// </summary>
        /// <param name="strAppKey">AppKey</param>
        /// <returns></returns>
        public static WebShopInfo GetConnectInfo(string strAppKey)
        {
            string strSql = string.Empty;
            string strWebshopName = string.Empty;
            DataTable dtSecRule = null;
            WebShopInfo objWebShopInfo = new WebShopInfo();
            // Looks up by FLoginName (the AppKey) with the same row rules as
            // GetKeyAndSecret(string): null for none, filled for one, empty for several. Here,
            // though, exceptions are rethrown to the caller.
            strSql = @"SELECT FWebShopID,FWebshopName,FLoginName,FPwd,FSessionKey FROM IC_WebshopToStorage WHERE FLoginName='" + EscapeSql(strAppKey) + "'";
            try
            {
                dtSecRule = MidData.ExecuteDt(strSql);
                if (dtSecRule == null || dtSecRule.Rows.Count == 0)
                {
                    return null;
                }
                else
                {
                    if (dtSecRule.Rows.Count == 1)
                    {
                        objWebShopInfo.WebshopID =dtSecRule.Rows[0]["FWebshopID"].ToString();
                        objWebShopInfo.WebshopName = dtSecRule.Rows[0]["FWebshopName"].ToString();
                        objWebShopInfo.AppKey = dtSecRule.Rows[0]["FLoginName"].ToString();
                        objWebShopInfo.AppSecret = dtSecRule.Rows[0]["FPwd"].ToString();
                        objWebShopInfo.SessionKey = dtSecRule.Rows[0]["FSessionKey"].ToString();
                    }
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            return objWebShopInfo;
        }
        /// <summary>
        /// 读取所有已测试平台对应的AppKey和Secret等相关信息
        /// </summary>
        /// <returns></returns>
         
        public static List<WebShopInfo> GetKeyAndSecret()
        {
            string strSql = string.Empty;
            string strWebshopName = string.Empty;
            DataTable dtSecRule = null;
            List<WebShopInfo> objWebShopInfo = new List<WebShopInfo>();
            // Only rows with FIsTested = -1 are returned, one WebShopInfo per row. null means none
            // were found, and exceptions reach the caller.
            strSql = @"SELECT FWebShopID,FWebshopName,FLoginName,FPwd,FSessionKey FROM IC_WebshopToStorage WHERE FIsTested=-1";
            try
            {
                dtSecRule = MidData.ExecuteDt(strSql);
                if (dtSecRule == null || dtSecRule.Rows.Count == 0)
                {
                    return null;
                }
                else
                {
                    if (dtSecRule.Rows.Count >= 1)
                    {
                        for (int i = 0; i < dtSecRule.Rows.Count; i++)
                        {
                            WebShopInfo item = new WebShopInfo();
                            item.WebshopID = dtSecRule.Rows[i]["FWebShopID"].ToString();
                            item.WebshopName = dtSecRule.Rows[i]["FWebshopName"].ToString();
                            item.AppKey = dtSecRule.Rows[i]["FLoginName"].ToString();
                            item.AppSecret = dtSecRule.Rows[i]["FPwd"].ToString();
                            item.SessionKey = dtSecRule.Rows[i]["FSessionKey"].ToString();
                            objWebShopInfo.Add(item);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            return objWebShopInfo;
        }
        #region 成员方法
        /// <summary>
        /// 将服务器端Service的侦听端口号写入数据库
        /// </summary>
        /// <param name="iPort"></param>
        /// <returns></returns>
        public static int UpdateSynchDataSrvPort(int iPort)
        {
            int i = 0;
            string sInsert = string.Empty;
            string sUpdate = string.Empty;
            string sqlAll = string.Empty;
            // Upsert of the SyncPort row; unlike UpdateSynchDataSrvTime, the update branch leaves
            // FSynchChanged untouched.
            sInsert = @"INSERT INTO IC_SynchSetting(FSettingName,FSettingValue,FSynchChanged) VALUES('SyncPort'," + iPort + ",0)";
            sUpdate = @"UPDATE IC_SynchSetting SET FSettingValue=" + iPort + " WHERE FSettingName='SyncPort'";
            sqlAll = @"IF NOT EXISTS(SELECT 1 FROM IC_SynchSetting WHERE FSettingName='SyncPort') BEGIN {0} END ELSE BEGIN {1} END";
            try
            {
                i = MidData.ExecuteSql(string.Format(sqlAll, sInsert, sUpdate));
            }
            catch (Exception exp)
            {
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().Write("UpdateSynchDataSrvPort 异常：" + exp.Message);
                }
            }
            return i;
        }
        #endregion

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        static string EscapeSql(object value)
        {
            // Doubles each single quote so the value stays inside a quoted SQL literal; for
            // example, it's becomes it''s. Non-strings go through ToString. null stays null, which
            // string.Format renders as an empty string.
            return value == null ? null : value.ToString().Replace("'", "''");
        }
    }
}
