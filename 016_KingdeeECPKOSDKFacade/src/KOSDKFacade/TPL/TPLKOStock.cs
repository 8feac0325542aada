/*
 * Forwards warehouse stock requests to the Order100 SDK. Each of the four operations wraps the
 * caller's XML in a typed request and runs it through the client from KOTPL.GetInstance(), using
 * the session key and login name held on the IWebTPL's WebTPLInfo. The IWebTPL passed in must
 * really be a KOTPL, because every method casts it. The typed SDK response is returned as object,
 * so callers must cast it back. The task argument is never read.
 */
namespace Kingdee.ECP.KOSDKFacade.TPL
{
    using Kingdee.ECP.Model;
    using Kingdee.ECP.SDKInterface;
    using Kingdee.ECP.SDKInterface.TPL;
    using Kingdee.Order100.SDK;
    using Kingdee.Order100.SDK.Request;
    using Kingdee.Order100.SDK.Response;

    public class TPLKOStock : ITPLStockOperator
    {
        public object InventoryQuery(TaskInfo task, IWebTPL _webtpl, string reqXml)
        {
            TPLInventoryQueryRequest request = null;
            TplInventoryQueryResponse response = null;
            WebTPLInfo webTPLInfo = _webtpl.WebTPLInfo;
            // This is a direct cast, so an IWebTPL of any other type throws InvalidCastException
            // here, before any request is sent.
            KOTPL kotpl = (KOTPL) _webtpl;
            request = new TPLInventoryQueryRequest();
            request.ReqXml = reqXml;
            // The session key and login name come from the WebTPLInfo read above, so they must
            // already be filled in before this method is called.
            response = kotpl.GetInstance().Execute<TplInventoryQueryResponse>(request, webTPLInfo.SessionKey, webTPLInfo.FLoginName);
            return response;
        }

        public object UploadOnStockOutOrder(TaskInfo task, IWebTPL _webtpl, string reqXml)
        {
            TplStockoutUploadRequest request = null;
            TplStockoutUploadResponse response = null;
            WebTPLInfo webTPLInfo = _webtpl.WebTPLInfo;
            KOTPL kotpl = (KOTPL) _webtpl;
            request = new TplStockoutUploadRequest();
            request.ReqXml = reqXml;
            // Upload and cancel both set ShopLoginName to this same fixed value, while the
            // inventory and order queries leave it unset.
            request.ShopLoginName = "480";
            response = kotpl.GetInstance().Execute<TplStockoutUploadResponse>(request, webTPLInfo.SessionKey, webTPLInfo.FLoginName);
            return response;
        }
        
        //中台订单查询
        public object QueryOnStockOutOrder(TaskInfo task, IWebTPL _webtpl, string reqXml)
        {
            TplStockoutQueryRequest request = null;
            TplStockoutQueryResponse response = null;
            WebTPLInfo webTPLInfo = _webtpl.WebTPLInfo;
            KOTPL kotpl = (KOTPL)_webtpl;
            request = new TplStockoutQueryRequest();
            request.ReqXml = reqXml;
            response = kotpl.GetInstance().Execute<TplStockoutQueryResponse>(request, webTPLInfo.SessionKey, webTPLInfo.FLoginName);
            return response;
        }

        //中台取消订单
        public object CancelOnStockOutOrder(TaskInfo task, IWebTPL _webtpl, string reqXml)
        {
            TplStockoutCancelRequest request = null;
            TplStockoutCancelResponse response = null;
            WebTPLInfo webTPLInfo = _webtpl.WebTPLInfo;
            KOTPL kotpl = (KOTPL)_webtpl;
            request = new TplStockoutCancelRequest();
            request.ReqXml = reqXml;
            request.ShopLoginName = "480"; //店铺登录账号 
            response = kotpl.GetInstance().Execute<TplStockoutCancelResponse>(request, webTPLInfo.SessionKey, webTPLInfo.FLoginName);
            return response;
        }
    }
}
