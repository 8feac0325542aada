/*
 * Sends refund actions and lookups for one shop through the order SDK: refusing refunds or
 * returns, agreeing to returns or refunds, checking the session, and fetching refunds by id, in
 * batches or with a refund phase. Each method builds its request object and takes a fresh client
 * from KOShop.GetInstance, which throws unless the shop was given WebShopInfo by Init. It then
 * executes the request with that shop's session key and app key. The refuse and agree methods pass
 * the request to KOUnits.LogOnAutoRetry first and let SDK exceptions propagate. The three Get
 * methods instead catch exceptions and hand them to ExceptionProxy, returning null if that call
 * returns.
 */
using System;
using Kingdee.ECP.ILogger;
using Kingdee.ECP.KException;
using Kingdee.ECP.Model;
using Kingdee.ECP.Resources;
using Kingdee.Order100.SDK.Request;
using Kingdee.Order100.SDK.Response;
using Kingdee.Order100.SDK.Unit;

namespace Kingdee.ECP.KOSDKFacade.Detail
{
    public class KORefund
    {
        /// <summary>
        /// Refuses a refund by id; phase and version are passed through as text, and the proof file
        /// is optional.
        /// </summary>
        public RefundRefuseResponse TBRefundRefuse(KOShop shop, long refund_id, string refuse_message, string refund_phase, string refund_version, string filePath)
        {
            RefundRefuseRequest req = new RefundRefuseRequest();
            req.RefundId = refund_id;
            req.RefuseMessage = refuse_message;
            req.Phase = refund_phase;
            req.Version = refund_version;

            // Proof is attached only when a path is given and the file exists on disk, so a
            // missing file sends the refusal without proof and without any error.
            if (!string.IsNullOrEmpty(filePath) && System.IO.File.Exists(filePath))
            {
                FileItem fileItem = new FileItem(filePath);
                req.RefuseProof = fileItem;
            }

            var client = shop.GetInstance();
            KOUnits.LogOnAutoRetry<RefundRefuseResponse>(client, shop.WebShopInfo, req);
            RefundRefuseResponse response = client.Execute(req, shop.WebShopInfo.SessionKey, shop.WebShopInfo.AppKey);
            return response;
        }

        /// <summary>
        /// Agrees to a goods return, sending the seller's return contact details and address id as
        /// given; null arguments are assigned unchanged.
        /// </summary>
        public RpReturngoodsAgreeResponse TBRpReturngoodsAgree(KOShop shop, long refund_id, string name, string address, string post, string tel, string mobile, string remark, string phase, string version,string addrsID)
        {

            RpReturngoodsAgreeRequest req = new RpReturngoodsAgreeRequest();

            req.RefundId = refund_id;
            req.Name = name;
            req.Address = address;
            req.Post = post;
            req.Tel = tel;
            req.Mobile = mobile;
            req.Remark = remark;
            req.Phase = phase;
            req.Version = version;
            req.AddressID = addrsID;
            var client = shop.GetInstance();
            KOUnits.LogOnAutoRetry(client, shop.WebShopInfo, req);
            RpReturngoodsAgreeResponse response = client.Execute(req, shop.WebShopInfo.SessionKey, shop.WebShopInfo.AppKey);
            return response;
        }

        public RpRefundsAgreeResponse TBRpRefundsAgree(KOShop shop, string refund_infos,string code)
        {
            var client = shop.GetInstance();
            RpRefundsAgreeRequest req = new RpRefundsAgreeRequest();
            req.RefundInfos = refund_infos;
            // Code is set only when non-empty, leaving the request's own default otherwise.
            if (!string.IsNullOrEmpty(code))
            {
                req.Code = code;
            }
            KOUnits.LogOnAutoRetry(client, shop.WebShopInfo, req);
            RpRefundsAgreeResponse response = client.Execute(req, shop.WebShopInfo.SessionKey, shop.WebShopInfo.AppKey);
            return response;
        }

        /// <summary>
        /// Refuses a goods return; unlike TBRefundRefuse, the proof path goes straight into
        /// FileItem without an emptiness or existence check.
        /// </summary>
        public PubResponse TMRefuseGoodsReturn(KOShop shop,string refundID,string phase,string version,string message,string proofPayh)
        {
            var client = shop.GetInstance();
            TmallEaiOrderRefundGoodReturnRefuseRequest req = new TmallEaiOrderRefundGoodReturnRefuseRequest();
            req.RefundId = refundID;
            req.RefundPhase = phase;
            req.RefundVersion = version;
            req.RefuseMessage = message;
            req.RefuseProof = new FileItem(proofPayh);
            KOUnits.LogOnAutoRetry(client, shop.WebShopInfo, req);
            PubResponse response = client.Execute(req, shop.WebShopInfo.SessionKey, shop.WebShopInfo.AppKey);
            return response;
        }

        public PubResponse TMRefuseRefund(KOShop shop, long refundID, SaleStatus status, long version, string message, string proofPath)
        {
            var client = shop.GetInstance();
            TmallEaiOrderRefundRefuseRequest req = new TmallEaiOrderRefundRefuseRequest();
            req.RefundId = refundID;
            // RefundPhase is the SaleStatus member's name as text, and RefundVersion is numeric
            // here, unlike the string version in TBRefundRefuse.
            req.RefundPhase = status.ToString();
            req.RefundVersion = version;
            req.RefuseMessage = message;
            req.RefuseProof = new FileItem(proofPath);
            KOUnits.LogOnAutoRetry(client, shop.WebShopInfo, req);
            PubResponse response = client.Execute(req, shop.WebShopInfo.SessionKey, shop.WebShopInfo.AppKey);
            return response;
        }

        /// <summary>
        /// Agrees to a return for the given phase and version, pointing the buyer at the seller
        /// address identified by contactId.
        /// </summary>
        public PubResponse TMAgreeRefundReturnGoods(KOShop shop, long refundID, SaleStatus status, long version, string message, long contactId)
        {
            var client = shop.GetInstance();
            TmallEaiOrderRefundGoodReturnAgreeRequest req = new TmallEaiOrderRefundGoodReturnAgreeRequest();
            req.RefundId = refundID;
            req.RefundPhase = status.ToString();
            req.RefundVersion = version;
            req.Message = message;
            req.SellerLogisticsAddressId = contactId;
            KOUnits.LogOnAutoRetry(client, shop.WebShopInfo, req);
            PubResponse response = client.Execute(req, shop.WebShopInfo.SessionKey, shop.WebShopInfo.AppKey);
            return response;
        }

        public TmallEaiOrderRefundAgreeResponse TMAgreeRefundReturn(KOShop shop,string refundInfo,string Code)
        {
            var client = shop.GetInstance();
            TmallEaiOrderRefundAgreeRequest req = new TmallEaiOrderRefundAgreeRequest();
            req.RefundInfos = refundInfo;
            // Same optional-code rule as TBRpRefundsAgree: an empty Code leaves the field unset.
            if (!string.IsNullOrEmpty(Code))
            {
                req.Code = Code;
            }
            KOUnits.LogOnAutoRetry(client, shop.WebShopInfo, req);
            TmallEaiOrderRefundAgreeResponse response = client.Execute(req, shop.WebShopInfo.SessionKey, shop.WebShopInfo.AppKey);
            return response;
        }

        /// <summary>
        /// Probes the shop's session with a generic PubRequest named by an API string; it skips
        /// LogOnAutoRetry and has no catch, so client errors propagate.
        /// </summary>
        public PubResponse CheckRefundSession(KOShop shop)
        {
            var client = shop.GetInstance();
            PubRequest req = new PubRequest();
            req.APIName = "kingdee.subusercheckexpire";
            PubResponse response = client.Execute(req, shop.WebShopInfo.SessionKey, shop.WebShopInfo.AppKey);
            return response;
        }

        public RefundGetResponse GetRefundByID(KOShop shop, string RefundID)
        {
            var client = shop.GetInstance(); 
            RefundGetRequest req = new RefundGetRequest();
            // Comma-separated list of refund fields the response should carry; the spaces after
            // most commas are sent as written.
            req.Fields = "refund_id, alipay_no, tid, oid, buyer_nick, seller_nick, total_fee, status, created, refund_version,refund_fee, good_status, has_good_return, payment, reason, desc, num_iid, title, price, num, refund_phase,good_return_time, company_name, sid, address, shipping_type, refund_remind_timeout,modified,advance_status,order_status";
            // Runs before the try, so a non-numeric RefundID throws FormatException to the caller,
            // while a null RefundID converts to 0.
            req.RefundId = Convert.ToInt64(RefundID);
            RefundGetResponse refundResponse = null;
            try
            {
                refundResponse = client.Execute(req, shop.WebShopInfo.SessionKey, shop.WebShopInfo.AppKey);
            }
            catch(Exception e)
            {
                ExceptionProxy.SDKOperationException(shop.WebShopInfo, e, "RefundGetRequest");
            }
            
            return refundResponse;
        }
        /// <summary>
        /// 批量查询退款单
        /// </summary>
        public RefundsGetResponse GetRefundBatch(KOShop shop, string Refund_ids)
        {
            var client = shop.GetInstance(); 
            RefundsGetRequest req = new RefundsGetRequest();
            // Switches this client to JSON before executing; GetInstance builds a new client on
            // each call, so the format applies to this call only.
            client.SetFormat("json");
            // Ids go through exactly as the caller formatted them; no splitting or validation
            // happens here.
            req.Refund_ids = Refund_ids;
            RefundsGetResponse response = null;
            try
            {
                response = client.Execute(req, shop.WebShopInfo.SessionKey, shop.WebShopInfo.AppKey);
            }
            catch (Exception e)
            {
                ExceptionProxy.SDKOperationException(shop.WebShopInfo, e, "GetRefundBatch");
            }
            return response;
        }

        public TmallEaiOrderRefundGetResponse GetRefundTmall(KOShop shop, string RefundID, SaleStatus status)
        {
            var client = shop.GetInstance();
            TmallEaiOrderRefundGetRequest req = new TmallEaiOrderRefundGetRequest();
            // The phase comes from the SaleStatus name, and the id conversion below sits outside
            // the try, with the same FormatException and null-to-0 behaviour as GetRefundByID.
            req.RefundPhase = status.ToString();
            req.RefundId = Convert.ToInt64(RefundID);
            TmallEaiOrderRefundGetResponse refundResponse = null;
            try
            {
                refundResponse = client.Execute(req, shop.WebShopInfo.SessionKey, shop.WebShopInfo.AppKey);
            }
            catch(Exception e)
            {
                ExceptionProxy.SDKOperationException(shop.WebShopInfo, e, "RefundGetRequest");
            }
            return refundResponse;
        }
    }
}
