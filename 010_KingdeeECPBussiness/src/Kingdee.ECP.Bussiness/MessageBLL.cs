/*
 * Fetches messages for this client from a server once an hour during working hours and
 * acknowledges the ones that were delivered. init works out the server base address and picks a
 * random minute for each hour from 08 to 17. CheckRevMsg is called repeatedly, compares the
 * current HH:mm with those slots and starts an asynchronous download through RevMsg. The
 * completion handler passes each message to SendMsg and reports the sent IDs back, using clientID,
 * compName and webUrl, which init fills in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdee.ECP.KISOpAdapter;
using System.Net;
using Kingdee.ECP.SQLServerDAL;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Kingdee.ECP.LogFactory;
using System.Web;

namespace Kingdee.ECP.Bussiness
{
    /// <summary>
    /// 消息
    /// </summary>
    public partial class MessageBLL
    {
        private string clientID;
        private string compName;
        /// <summary>
        /// cmd stays null if constructing K3AppCommand throws, which makes RevMsg return without
        /// fetching.
        /// </summary>
        private K3AppCommand cmd;
        /// <summary>
        /// Keys are "HH:mm" slots; a value turns true once that slot has fired.
        /// </summary>
        private Dictionary<string, bool> timeList;
        private Random rd;
        private string webUrl;
        /// <summary>
        /// GetClientID sets it at the end of a successful init, and CheckRevMsg clears it on the
        /// next check, so init does not run on two consecutive checks at midnight.
        /// </summary>
        private bool isInit;
        public MessageBLL()
        {
            try
            {
                cmd = new K3AppCommand();
            }
            catch
            {
            }

            rd = new Random();
        }
        public void init()
        {
            // Exceptions are swallowed; if one occurs before timeList is assigned, the previous
            // slot table (null on the first run) stays in use.
            try
            {
                GetClientID();

                //获取地址
                webUrl = CommDAL.GetAPIUrl().Replace("rest", "");
                //取消息的时间段(8:00-18:00,每小时一次,随机分钟)
                timeList = new Dictionary<string, bool>();
                // Ten slots for hours 8 to 17; rd.Next(1, 60) yields 1 to 59, so hour 9 with 7
                // gives "09:07" and minute 00 is never chosen. Keys cannot collide because each
                // hour differs.
                for (int i = 8; i < 18; i++)
                {
                    string time = i.ToString("00") + ":" + rd.Next(1, 60).ToString("00");
                    timeList.Add(time, false);
                }
            }
            catch
            {
            }
        }
        public void CheckRevMsg()
        {
            if (timeList == null)
            {
                return;
            }
            string currTime = System.DateTime.Now.ToString("HH:mm");
            // The flag is set before RevMsg, so repeated calls within the same minute fetch only
            // once.
            if (timeList.ContainsKey(currTime) && !timeList[currTime])
            {
                timeList[currTime] = true;
                //从服务器取消息
                RevMsg();
            }
            // At midnight init rebuilds the slots with new random minutes, which also resets every
            // fired flag.
            if (currTime == "00:00" && !isInit)
            {
                init();
                return;
            }
            isInit = false;
        }

        /// <summary>
        /// 从服务器取消息
        /// </summary>
        public void RevMsg()
        {
            if (cmd == null)
            {
                return;
            }
            WebClient client = new WebClient();
            client.Encoding = Encoding.UTF8;
            client.DownloadStringCompleted += webClient_DownloadStringCompleted;
            // rd.Next(9999) appends 0 to 9998 so that successive URLs differ; clientID and
            // compName are URL-encoded as UTF-8.
            Uri uri = new Uri(string.Format("{0}msg/get?clientID={1}&compName={2}&t={3}",
                webUrl,
                HttpUtility.UrlEncode(clientID, Encoding.UTF8),
                HttpUtility.UrlEncode(compName, Encoding.UTF8),
                rd.Next(9999).ToString()
                ));
            client.DownloadStringAsync(uri);
        }

        void webClient_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            // A failed download is dropped without a log entry.
            if (e.Error != null)
            {
                return;
            }
            try
            {
                JObject json = (JObject)JsonConvert.DeserializeObject(e.Result);
                if (json["data"] == null)
                {
                    return;
                }
                JArray data = (JArray)json["data"];
                List<string> msgId = new List<string>();
                foreach (var jt in data)
                {
                    JObject msg = (JObject)jt;
                    string title = msg["ftitle"].ToString();
                    string msgContext = msg["fmsgcontext"].ToString();
                    string groupid = msg["fgroupid"].ToString();
                    string roleid = msg["froleid"].ToString();
                    // Only messages for which SendMsg returns true go into the acknowledgement
                    // list.
                    if (SendMsg(title, msgContext, roleid, groupid))
                    {
                        msgId.Add(msg["fid"].ToString());
                    }
                }
                if (msgId.Count > 0)
                {
                    //设置服务器消息为已收
                    WebClient client = new WebClient();
                    // The IDs are joined with commas and encoded as one parameter, so IDs 5 and 8
                    // become "5,8"; this request is synchronous, inside the callback.
                    Uri uri = new Uri(string.Format("{0}msg/RecMsg?clientID={1}&compName={2}&msgList={3}&rd={4}",
                        webUrl,
                        HttpUtility.UrlEncode(clientID, Encoding.UTF8),
                        HttpUtility.UrlEncode(compName, Encoding.UTF8),
                        HttpUtility.UrlEncode(string.Join(",", msgId.ToArray()), Encoding.UTF8),
                        rd.Next(9999).ToString()
                        ));
                    client.DownloadString(uri);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from parsing, SendMsg or the acknowledgement request are logged here.
                LogManager.GetLogger().Write("检查消息出错：" + ex.Message);
            }
        }
        /// <summary>
        /// 取ClientId
        /// </summary>
        void GetClientID()
        {
            KdSvrmgr get = new KdSvrmgr();
            clientID = get.GetSorftWareCode();
            compName = "kis";

            //取商店ID
            string sql = @"select FWebShopID from IC_SynchSetting where FSettingName='GetToken'";
            object o = MidData.ExecuteScalar(sql);
            if (o != null && o != System.DBNull.Value)
            {
                string[] vlist = o.ToString().Split(',');
                // compName takes the fourth comma-separated field only when there are at least
                // five, so "a,b,c,d,e" gives "d"; otherwise it stays "kis".
                if (vlist.Length > 4)
                {
                    compName = vlist[3];
                }
            }
            isInit = true;
        }
    }
}
