/*
 * Maps each warehouse order operation onto one SDK request type: upload, query, detail and cancel
 * for sale, purchase and return orders. Most methods take the same steps: cast the IWebTPL to
 * KOTPL, wrap the caller's XML in the request, optionally set ShopLoginName, then execute through
 * KOTPL.GetInstance with the warehouse SessionKey and FLoginName. The cast means any IWebTPL other
 * than KOTPL throws InvalidCastException, and GetInstance throws if Init was never called.
 * Responses go back as object, so callers must cast them to the matching response type.
 */
using Kingdee.ECP.KException;
using Kingdee.ECP.Model;
using Kingdee.ECP.SDKInterface;
using Kingdee.ECP.SDKInterface.TPL;
using Kingdee.Order100.SDK.Request;
using Kingdee.Order100.SDK.Response;

namespace Kingdee.ECP.KOSDKFacade.TPL
{
    public class TPLKOOrders : ITPLOrdersOperator
    {
        /// <summary>
        /// 批量上传销售订单给第三方仓储
        /// </summary>
        public object BatchUploadOnSailOrders(TaskInfo task, IWebTPL _webtpl, string reqXml)
        {
            // Nothing in these methods catches exceptions, so a failure in GetInstance or Execute
            // propagates straight to the caller rather than coming back as a response.
            TplSailOrderBatchUploadRequest _req = null;
            TplSailOrderBatchUploadResponse rsp = null;

            WebTPLInfo m_WebShopInfo = _webtpl.WebTPLInfo;
            // The WebTPLInfo read above and the client obtained below both come from this same
            // KOTPL object, so both reflect whatever its last Init call stored.
            KOTPL kofacade = (KOTPL)_webtpl;
            _req = new TplSailOrderBatchUploadRequest();
            _req.ReqXml = reqXml;
            // Upload and cancel requests carry this fixed ShopLoginName; the query and detail
            // requests below leave it unset.
            _req.ShopLoginName = "480";
            // GetInstance builds a fresh AutoRetryClient with a timeout of 20000 on each call, so
            // nothing is reused between operations.
            rsp = kofacade.GetInstance().Execute(_req, m_WebShopInfo.SessionKey, m_WebShopInfo.FLoginName);

            return rsp;
        }

        /// <summary>
        /// 上传销售订单给第三方仓储
        /// 这个方法是根据云层某个版本的写的，以后如改版就不能使用
        /// 建议以后使用BatchUploadOnSailOrders方法代替
        /// </summary>
        public object UploadOnSailOrder(TaskInfo task, IWebTPL _webtpl, string reqXml)
        {
            TplItemsUploadRequest _req = null;
            TplItemsUploadResponse rsp = null;

            WebTPLInfo m_WebTPLInfo = _webtpl.WebTPLInfo;
            KOTPL kofacade = (KOTPL)_webtpl;
            // Builds the items-upload request type, the same one TPLKOGoods.UploadOnSaleItems
            // sends, and sets no ShopLoginName. The API reached is therefore the one bound to that
            // request class, not a sale-order request.
            _req = new TplItemsUploadRequest();
            _req.ReqXml = reqXml;
            rsp = kofacade.GetInstance().Execute(_req, m_WebTPLInfo.SessionKey, m_WebTPLInfo.FLoginName);

            return rsp;
        }

        /// <summary>
        /// 上传采购订单
        /// </summary>
        public object UploadOnPurchaseOrder(TaskInfo task, IWebTPL _webtpl, string reqXml)
        {
            TplPurchaseOrderUploadRequest _req = null;
            TplPurchaseOrderUploadResponse rsp = null;

            WebTPLInfo m_WebShopInfo = _webtpl.WebTPLInfo;
            KOTPL kofacade = (KOTPL)_webtpl;
            // Purchase-order upload follows the same sequence as the batch sale-order upload
            // above, including the fixed ShopLoginName.
            _req = new TplPurchaseOrderUploadRequest();
            _req.ReqXml = reqXml;
            _req.ShopLoginName = "480";
            rsp = kofacade.GetInstance().Execute(_req, m_WebShopInfo.SessionKey, m_WebShopInfo.FLoginName);

            return rsp;
        }

        /// <summary>
        /// 查询采购订单
        /// </summary>
        public object QueryOnPurchaseOrder(TaskInfo task, IWebTPL _webtpl, string reqXml)
        {
            TplPurchaseOrderQueryRequest _req = null;
            TplPurchaseOrderQueryResponse rsp = null;

            WebTPLInfo m_WebShopInfo = _webtpl.WebTPLInfo;
            KOTPL kofacade = (KOTPL)_webtpl;
            // Query requests carry only the XML, so any parameters the API needs must already be
            // inside reqXml.
            _req = new TplPurchaseOrderQueryRequest();
            _req.ReqXml = reqXml;
            rsp = kofacade.GetInstance().Execute(_req, m_WebShopInfo.SessionKey, m_WebShopInfo.FLoginName);

            return rsp;
        }

        /// <summary>
        /// 查询销售订单
        /// </summary>
        public object QueryOnSailOrder(TaskInfo task, IWebTPL _webtpl, string reqXml)
        {
            TplSailOrderQueryRequest _req = null;
            TplSailOrderQueryResponse rsp = null;

            WebTPLInfo m_WebShopInfo = _webtpl.WebTPLInfo;
            KOTPL kofacade = (KOTPL)_webtpl;
            _req = new TplSailOrderQueryRequest();
            _req.ReqXml = reqXml;
            rsp = kofacade.GetInstance().Execute(_req, m_WebShopInfo.SessionKey, m_WebShopInfo.FLoginName);

            return rsp;
        }

        /// <summary>
        /// 查询订单详情
        /// </summary>
        public object DetailOnSailOrder(TaskInfo task, IWebTPL _webtpl, string reqXml)
        {
            TplSailOrderDetailRequest _req = null;
            TplSailOrderDetailResponse rsp = null;

            WebTPLInfo m_WebShopInfo = _webtpl.WebTPLInfo;
            KOTPL kofacade = (KOTPL)_webtpl;
            // Detail lookup also sends no ShopLoginName; which order is fetched depends entirely
            // on the contents of reqXml.
            _req = new TplSailOrderDetailRequest();
            _req.ReqXml = reqXml;
            rsp = kofacade.GetInstance().Execute(_req, m_WebShopInfo.SessionKey, m_WebShopInfo.FLoginName);

            return rsp;
        }


        /// <summary>
        /// 批量上传采购订单给第三方仓储
        /// </summary>
        public object BatchUploadOnPurchaseOrders(TaskInfo task, IWebTPL _webtpl, string reqXml)
        {
            TplItemsUploadResponse rsp = null;

            return rsp;
        }

        /// <summary>
        /// 取消销售订单
        /// 实时事件
        /// </summary>
        public object CancelOnSailOrder(TaskInfo task, IWebTPL _webtpl, string reqXml)
        {
            TplSailOrderCancelRequest _req = null;
            TplSailOrderCancelResponse rsp = null;

            WebTPLInfo m_WebShopInfo = _webtpl.WebTPLInfo;
            KOTPL kofacade = (KOTPL)_webtpl;
            // Cancel follows the upload pattern, including the fixed ShopLoginName, and returns
            // the response without checking whether the cancel succeeded.
            _req = new TplSailOrderCancelRequest();
            _req.ReqXml = reqXml;
            _req.ShopLoginName = "480";
            rsp = kofacade.GetInstance().Execute(_req, m_WebShopInfo.SessionKey, m_WebShopInfo.FLoginName);
            return rsp;
        }

        /// <summary>
        /// 取消采购订单
        /// 实时事件
        /// </summary>
        public object CancelOnPurchaseOrder(TaskInfo task, IWebTPL _webtpl, string reqXml)
        {
            TplPurchaseOrderCancelRequest _req = null;
            TplPurchaseOrderCancelResponse rsp = null;

            WebTPLInfo m_WebShopInfo = _webtpl.WebTPLInfo;
            KOTPL kofacade = (KOTPL)_webtpl;
            // Purchase-order cancel mirrors the sale-order cancel above, differing only in its
            // request and response types.
            _req = new TplPurchaseOrderCancelRequest();
            _req.ReqXml = reqXml;
            _req.ShopLoginName = "480";
            rsp = kofacade.GetInstance().Execute(_req, m_WebShopInfo.SessionKey, m_WebShopInfo.FLoginName);
            return rsp;
        }

        /// <summary>
        /// 上传销售退货单
        /// 实时事件
        /// </summary>
        public object UploadOnReturnOrder(TaskInfo task, IWebTPL _webtpl, string reqXml)
        {
            TplReturnOrderUploadRequest _req = null;
            TplReturnOrderUploadResponse rsp = null;

            WebTPLInfo m_WebShopInfo = _webtpl.WebTPLInfo;
            KOTPL kofacade = (KOTPL)_webtpl;
            // Return-order upload sets the fixed ShopLoginName like the other uploads.
            _req = new TplReturnOrderUploadRequest();
            _req.ReqXml = reqXml;
            _req.ShopLoginName = "480";
            rsp = kofacade.GetInstance().Execute(_req, m_WebShopInfo.SessionKey, m_WebShopInfo.FLoginName);
            return rsp;
        }

        /// <summary>
        /// 查询销售退货单
        /// 实时事件
        /// </summary>
        public object QueryOnReturnOrder(TaskInfo task, IWebTPL _webtpl, string reqXml)
        {
            TplReturnOrderQueryRequest _req = null;
            TplReturnOrderQueryResponse rsp = null;

            WebTPLInfo m_WebShopInfo = _webtpl.WebTPLInfo;
            KOTPL kofacade = (KOTPL)_webtpl;
            // Return-order query, like the other queries, leaves ShopLoginName unset.
            _req = new TplReturnOrderQueryRequest();
            _req.ReqXml = reqXml;
            rsp = kofacade.GetInstance().Execute(_req, m_WebShopInfo.SessionKey, m_WebShopInfo.FLoginName);
            return rsp;
        }

        /// <summary>
        /// 取消销售退货单
        /// 实时事件
        /// </summary>
        public object CancelOnReturnOrder(TaskInfo task, IWebTPL _webtpl, string reqXml)
        {
            TplReturnorderCancelRequest _req = null;
            TplReturnorderCancelResponse rsp = null;

            WebTPLInfo m_WebShopInfo = _webtpl.WebTPLInfo;
            KOTPL kofacade = (KOTPL)_webtpl;
            _req = new TplReturnorderCancelRequest();
            _req.ReqXml = reqXml;
            _req.ShopLoginName = "480";
            rsp = kofacade.GetInstance().Execute(_req, m_WebShopInfo.SessionKey, m_WebShopInfo.FLoginName);
            return rsp;
        }
    }
}
