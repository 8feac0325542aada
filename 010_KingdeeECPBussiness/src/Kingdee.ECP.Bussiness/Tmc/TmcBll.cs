/*
 * Connects a shop-message channel and hands each incoming message to a decoder. Init loads the
 * stored shops and merges them into the caller's dictionary. It then uses the first stored shop's
 * keys to fetch an app key and secret, and calls "tmccheck" to obtain a message group name.
 * StartTmc needs Init to have returned true, because it builds the TmcClient from those three
 * values and uses the MessageDecode that Init created. The decoder gets two callbacks: DelectTMC,
 * and a reconnect check that reopens the connection after it has been offline too long. Close
 * shuts both the client and the decoder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.ECP.Model;
using Kingdee.ECP.Resources;
using Top.Tmc;
using Kingdee.Order100.SDK.Response;
using Kingdee.ECP.SQLServerDAL;
using Kingdee.Order100.SDK.Request;
using Kingdee.ECP.SDKInterface;
using Order100InterFace = Kingdee.Order100.SDK;
using Kingdee.ECP.KOSDKFacade;
using Kingdee.ECP.KODataConverter;
using Kingdee.ECP.LogFactory;
using Kingdee.ECP.KISOpAdapter;
using System.Collections.Concurrent;
using Kingdee.ECP.Bussiness.Tmc;

namespace Kingdee.ECP.Bussiness.Tmc
{
    public class TmcBll
    {
        /// <summary>
        /// Wrapped in the TaskInfo built by the constructor, which Init passes to MessageDecode.
        /// </summary>
        private const string TaskId = "09E1A98F-728F-4AD2-B2B7-14507FC407A6";
        private const string ApiUser = "YOUR_API_USER";
        private const string ApiKey = "YOUR_API_KEY";

        private readonly TaskInfo task;
        /// <summary>
        /// Holds the caller's dictionary after the merge in Init; MessageDecode gets the same
        /// instance, and DelectTMC reads its first entry.
        /// </summary>
        private Dictionary<string, WebShopInfo> shopList;
        private string tmcGroupName;
        private string appKey; 
        private string appScr;
        MessageDecode downBLL;
        TmcClient client;
        /// <summary>
        /// Created on first use; holds nicks whose deltmc call returned "true", so a nick is sent
        /// again only until one call succeeds.
        /// </summary>
        List<string> delNick; 

        public TmcBll()
        {
            task = new TaskInfo(TaskId); 
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted SQL literal in the log inserts,
        /// e.g. "a'b" becomes "a''b"; null stays null.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        #region 初始化
        /// <summary>
        /// Every step writes a row with type code 1 to IC_SynchCRMLog. Returns false when no stored
        /// shops exist or no message group is obtained.
        /// </summary>
        public bool Init(Dictionary<string,WebShopInfo> slist)
        {
             MidData.ExecuteSql(string.Format(@"insert IC_SynchCRMLog(FCreateTime,FLogTypeCode,FLogDesc) Values('{0}',{1},'{2}')", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), 1, "Init"));
             List<WebShopInfo> crmWebInfoList = TaoBaoDAL.GetCrmWebshopToStorages();
             foreach (var webinfo in crmWebInfoList)
             {
                 // A stored shop is added only when its id is missing, so entries the caller
                 // passed in take precedence.
                 if (!slist.ContainsKey(webinfo.WebshopID))
                 {
                     slist[webinfo.WebshopID] = webinfo;
                 }
             }
             shopList = slist;
             // This check runs after the merge, so the caller's dictionary is already changed even
             // when false is returned.
             if (crmWebInfoList.Count < 1)
             {
                 MidData.ExecuteSql(string.Format(@"insert IC_SynchCRMLog(FCreateTime,FLogTypeCode,FLogDesc) Values('{0}',{1},'{2}')", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), 1, "crmWebInfoList.Count < 1"));
                 return false;
             }
            downBLL = new MessageDecode(slist, task,DelectTMC);
            MidData.ExecuteSql(string.Format(@"insert IC_SynchCRMLog(FCreateTime,FLogTypeCode,FLogDesc) Values('{0}',{1},'{2}')", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), 1, "downBLL = new MessageDecode(slist, task, DelectTMC)"));
            // The first stored shop supplies the session key and app key for both remote requests
            // below.
            WebShopInfo webInfo = crmWebInfoList[0];
            MidData.ExecuteSql(string.Format(@"insert IC_SynchCRMLog(FCreateTime,FLogTypeCode,FLogDesc) Values('{0}',{1},'{2}')", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), 1, "crmWebInfoList[0]"));
            //append order100apiurl
            var kisClient = new Order100InterFace.DefaultKisClient(TaoBaoConverter.GetOrder100APIURL(), ApiUser, ApiKey);
            var req = new Order100InterFace.Request.ShopTokenGetRequest();
            var rep = kisClient.Execute(req, webInfo.SessionKey, webInfo.AppKey);
            MidData.ExecuteSql(string.Format(@"insert IC_SynchCRMLog(FCreateTime,FLogTypeCode,FLogDesc) Values('{0}',{1},'{2}')", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), 1, " kisClient.Execute(req, webInfo.SessionKey, webInfo.AppKey)"));

            var pubReq = new PubRequest();
            string shopNicks = "";
            if (string.IsNullOrEmpty(shopNicks))
            {
                // Each seller account is followed by a comma, e.g. two shops "a" and "b" give
                // "a,b,".
                foreach (var webinfo in crmWebInfoList)
                {
                    shopNicks += webinfo.SellerAccount + ",";
                }
            }
            MidData.ExecuteSql(string.Format(@"insert IC_SynchCRMLog(FCreateTime,FLogTypeCode,FLogDesc) Values('{0}',{1},'{2}')", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), 1, SqlText(shopNicks)));
            if (string.IsNullOrEmpty(shopNicks))
            {
                MidData.ExecuteSql(string.Format(@"insert IC_SynchCRMLog(FCreateTime,FLogTypeCode,FLogDesc) Values('{0}',{1},'{2}')", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), 1, "shopNicks="));
                return false;
            }

            var ksd = new KdSvrmgr();
            // This code is sent as the "mid" parameter of the check request.
            string mid = ksd.GetSorftWareCode();
            MidData.ExecuteSql(string.Format(@"insert IC_SynchCRMLog(FCreateTime,FLogTypeCode,FLogDesc) Values('{0}',{1},'{2}')", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), 1, SqlText(mid)));
            pubReq.AddOtherParameter("mid", mid);
            pubReq.AddOtherParameter("shopnicks", shopNicks);
            pubReq.AddOtherParameter("topics", "tmall_mei_PointChange");
            pubReq.APIName = "tmccheck";
            // The check request carries mid, the shop nicks and the topic; on success, rp.result
            // is kept as the message group name.
            var rp = kisClient.Execute(pubReq, webInfo.SessionKey, webInfo.AppKey);
            if (rp != null && !string.IsNullOrEmpty(rp.result))
            {
                MidData.ExecuteSql(string.Format(@"insert IC_SynchCRMLog(FCreateTime,FLogTypeCode,FLogDesc) Values('{0}',{1},'{2}')", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), 1, SqlText(rp.result)));
                tmcGroupName = rp.result;
            }
            // A successful reply can still carry a sub-message, which is only logged.
            if (rp != null && !string.IsNullOrEmpty(rp.SubErrMsg) && rp.IsSuccess)
            {
                AddMessage("启动消息：" + rp.SubErrMsg);
            }
            // Without a reply, a group name and a success flag, the channel cannot start, so
            // RunTmcResult is set to the not-running text.
            if (rp == null || string.IsNullOrEmpty(tmcGroupName) || !rp.IsSuccess)
            {
                AddMessage("启动消息有错误,没有取得消息组：" + (rp == null ? string.Empty : rp.SubErrMsg));
                RunTmcResult = "淘宝消息服务没有在运行！";
                return false;
            }
           
            // The key and secret from the token reply are stored only after the group check has
            // passed; StartTmc uses them.
            appKey = rep.Appkey;
            appScr = rep.Appscrt;
            return true;
        }
		#endregion

        #region 启动旺信、淘宝消息通道
        public bool StartTmc()
        {
            bool ret = false;
            try
            {
                client = new TmcClient(appKey, appScr, tmcGroupName);
                // Grace period before a forced reconnect: the client's reconnect interval plus 60
                // seconds, e.g. 10 becomes 70.
                int stopIntervalSecond = client.ReconnectIntervalSeconds + 60;
                client.OnMessage += new EventHandler<MessageArgs>(tmcClient_Onmessage);
                //来往 WebSocket 长连接的 URL
                client.Connect(CommDAL.GetTmcURL());
                // The decoder calls this back. While the client is offline and its last reconnect
                // time is older than the grace period, the client is closed and connected again.
                // Errors are logged and not rethrown.
                downBLL.StartProccess(() =>
                {
                    try
                    {
                        
                        if (!client.Online)
                        {
                            if ((DateTime.Now - client.ReconDateTime).TotalSeconds > stopIntervalSecond)
                            {
                                client.Close();
                                client.Connect(CommDAL.GetTmcURL());
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        AddMessage("消息重连接错误：" + e.Message);
                    }
                    return;
                });
                
                AddMessage("消息服务正常运行中。。。");
                // An empty RunTmcResult marks the service as running.
                RunTmcResult = string.Empty;
                ret = true;
            }
            catch (Exception e)
            {
                AddMessage("启动消息有错误：" + e.Message);
                RunTmcResult = "淘宝消息服务没有在运行！";
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Null until Init or StartTmc sets it; holds the not-running text after a failure, empty
        /// after a successful start.
        /// </summary>
        public string RunTmcResult { get; private set; }
        #endregion

        #region 删除TMC
        /// <summary>
        /// Init hands this to MessageDecode as a callback. It sends a deltmc request for the nick,
        /// using the first shop's session and app keys.
        /// </summary>
        private void DelectTMC(string nick)
        {
            if(delNick == null)
            {
                delNick = new List<string>();
            }
            if (delNick.Contains(nick))
                return;
            PubRequest request = new PubRequest();
            request.AddOtherParameter("nick", nick);
            request.APIName = "deltmc";
            var webInfo = shopList.First().Value;
            var kisClient = new Order100InterFace.DefaultKisClient(TaoBaoConverter.GetOrder100APIURL(), ApiUser, ApiKey);
            var response = kisClient.Execute(request, webInfo.SessionKey, webInfo.AppKey); //deltmc
            // Only the exact reply "true" records the nick; any other reply leaves it to be sent
            // again on the next call.
            if(response.result == "true")
            {
                delNick.Add(nick);
            }
        }
        #endregion

        #region 淘宝消息通道处理
        /// <summary>
        /// Every incoming message goes to the decoder. A false result or an exception calls
        /// e.Fail(), which reports the message as failed back to the client.
        /// </summary>
        private void tmcClient_Onmessage(object s, MessageArgs e)
        {
            try
            {
                if (!downBLL.DecodeMsg(e.Message))
                {
                    e.Fail();
                    AddMessage("消息接收处理出错：");
                }
            }
            catch (Exception ex)
            {
                e.Fail();
                AddMessage("消息接收处理出错：" + ex);
            }
        } 
        #endregion

        #region 记日志
        /// <summary>
        /// Writes through the logger returned by LogManager; the other methods report their status
        /// through this.
        /// </summary>
        public void AddMessage(string sMessage)
        {
            LogManager.GetLogger().Write(sMessage);
        } 
        #endregion

        #region 退出时终止通道
        /// <summary>
        /// Each member is null-checked, so this can run before Init or StartTmc have created the
        /// client or the decoder.
        /// </summary>
        public void Close()
        {
            if (client != null)
            {
                client.Close();
            }
            if (downBLL != null)
            {
                downBLL.Close();
            }
        } 
        #endregion
    }
}
