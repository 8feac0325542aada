/*
 * Sends member and CRM data to the cloud API configured through CommDAL: points, tasks, shop info,
 * VIP levels, member records, cards and base data. The constructor reads a token ID once, and
 * every method except UpdateCrmPointChange passes it as the third Execute argument alongside the
 * caller's session key. Each method builds a new client via GetClient, wraps the caller's XML or
 * fields in a typed request, and returns the typed response as object. No response is inspected
 * here, so error handling is left to callers.
 */
using Kingdee.ECP.Model;
using Kingdee.ECP.SDKInterface;
using Kingdee.ECP.SQLServerDAL;
using Kingdee.Order100.SDK;
using Kingdee.Order100.SDK.Request;
using Kingdee.Order100.SDK.Response;

namespace Kingdee.ECP.KOSDKFacade
{
    public class KOCloundVIP : ICloundVIPOperator
    {
        /// <summary>
        /// Read once per instance, so a token change in the database is seen only by KOCloundVIP
        /// objects created afterwards.
        /// </summary>
        private readonly string _toid;

        public KOCloundVIP()
        {
            _toid = CommDAL.GetTokenID();
        }

        /// <summary>
        /// Builds a new client on every call against the cloud API URL, attaching an HttpLogger and
        /// a timeout of 20000, so each request gets its own retrying client.
        /// </summary>
        private Kingdee.Order100.SDK.AutoRetryClient GetClient()
        {
            string apiurl = CommDAL.GetCloundAPIUrl();
            var client = new AutoRetryClient(apiurl, "YOUR_APP_KEY", "YOUR_APP_SECRET");
            client.SetKisLogger(new HttpLogger());
            client.SetTimeout(20000);
            return client;
        }

        //积分变更接口
        public object UpdateCrmPointChange(WebShopInfo m_WebShopInfo, TmallMeiCrmCallBackPointChangeRequest req)
        {
            // Only these five fields are copied into a fresh request, so any other field set on
            // req is not sent.
            TmallMeiCrmCallBackPointChangeRequest _req = new TmallMeiCrmCallBackPointChangeRequest();
            _req.error_code = req.error_code;
            _req.ext_info = req.ext_info;
            _req.mix_mobile = req.mix_mobile;
            _req.result = req.result;
            _req.record_id = req.record_id;
      
            KOShop kofacade = new KOShop();
            kofacade.Init(m_WebShopInfo, false);
            var client = GetClient();
            
            // Unlike the other methods, this call passes the shop's AppKey, not the stored token
            // ID, as the third argument.
            TmallMeiCrmCallBackPointChangeResponse rsp = client.Execute<TmallMeiCrmCallBackPointChangeResponse>(_req,
                                                                                                                       m_WebShopInfo.
                                                                                                                           SessionKey,
                                                                                                                       m_WebShopInfo.
                                                                                                                           AppKey);

            return rsp;
        }

        public object GetCrmTaskInfo(string sessionKey, string tasktype)
	    {
            TmallMeiCrmTaskInfoRequest _req = new TmallMeiCrmTaskInfoRequest();
            _req.tasktype = tasktype;
            var client = GetClient();
            
            // tasktype is the only field set on the request, and the token ID read at construction
            // goes with the session key.
            TmallMeiCrmTaskInfoResponse rsp = client.Execute<TmallMeiCrmTaskInfoResponse>(_req, sessionKey,_toid);

            return rsp;

	    }

        /// <summary>
        /// 云之维接口
        /// </summary>
        public object UpdateCrmTaskInfo(string sessionKey,string reqxml)
        {
            TmallMeiCrmUpdateTaskInfoRequest _req = new TmallMeiCrmUpdateTaskInfoRequest();
            // reqxml is passed through unchanged, so building and validating the XML is the
            // caller's job.
            _req.ReqXml = reqxml;
            var client = GetClient();

            TmallMeiCrmUpdateTaskInfoResponse rsp = client.Execute<TmallMeiCrmUpdateTaskInfoResponse>(_req, sessionKey,_toid);

            return rsp;
        }

        /// <summary>
        /// 店铺基本信息
        /// </summary>
        public object UploadCrmBaseInfo(string sessionKey,string reqXml)
        {
            TmallCrmShopInfoRequest _req = new TmallCrmShopInfoRequest();
            _req.ReqXml = reqXml;
            var client = GetClient();

            TmallCrmShopInfoResponse rsp = client.Execute<TmallCrmShopInfoResponse>(_req, sessionKey, _toid);

            return rsp;
        }

        /// <summary>
        /// 会员等级
        /// </summary>
        public object UploadVIPLevelInfo(string sessionKey, string reqXml)
        {
            TmallMeiCrmVIPLeverInfoRequest _req = new TmallMeiCrmVIPLeverInfoRequest();
            _req.ReqXml = reqXml;
            var client = GetClient();

            TmallMeiCrmVIPLeverInfoResponse rsp = client.Execute<TmallMeiCrmVIPLeverInfoResponse>(_req, sessionKey, _toid);

            return rsp;
        }

        /// <summary>
        /// 会员变更记录
        /// </summary>
        public object UploadInfo(string sessionKey, string reqXml)
        {
            // Batch member upload; like the methods below, it differs from its neighbours only in
            // its request and response types.
            CloundMemberBatchuploadRequest _req = new CloundMemberBatchuploadRequest();
            _req.ReqXml = reqXml;
            var client = GetClient();

            CloundMemberBatchUploadResponse rsp = client.Execute<CloundMemberBatchUploadResponse>(_req, sessionKey, _toid);

            return rsp;
        }

        /// <summary>
        /// 积分变更记录
        /// </summary>
        public object UpdatePoints(string sessionKey, string reqXml)
        {
            CloundMemberSynchPointRequest _req = new CloundMemberSynchPointRequest();
            _req.ReqXml = reqXml;
            var client = GetClient();

            CloundMemberSynchPointResponse rsp = client.Execute<CloundMemberSynchPointResponse>(_req, sessionKey, _toid);

            return rsp;
        }

        /// <summary>
        /// 会员卡信息
        /// </summary>
        public object UpdateCards(string sessionKey, string reqXml)
        {
            // Card data goes out as XML in a single request with no splitting into batches, so
            // payload size is the caller's concern.
            CloundMemberSynchCardsRequest _req = new CloundMemberSynchCardsRequest();
            _req.ReqXml = reqXml;
            var client = GetClient();

            CloundMemberSynchCardsResponse rsp = client.Execute<CloundMemberSynchCardsResponse>(_req, sessionKey, _toid);

            return rsp;
        }

        /// <summary>
        /// 基础资料
        /// </summary>
        public object UpdateCompanies(string sessionKey, string reqXml)
        {
            CloundMemberSynchBasisInfoRequest _req = new CloundMemberSynchBasisInfoRequest();
            _req.ReqXml = reqXml;
            var client = GetClient();

            CloundMemberSynchBasisInfoResponse rsp = client.Execute<CloundMemberSynchBasisInfoResponse>(_req, sessionKey, _toid);

            return rsp;
        }
    }
}
