/*
 * Reads logistics data through the order SDK: the public carrier list via a CommDAL token, and
 * per-shop carrier lists, trade tracking and seller addresses through a KOShop's client. The
 * per-shop methods cast to or take a KOShop, build a request, and bracket Execute with
 * FunctionBegin and FunctionEnd log entries. Any exception raised inside their try goes to
 * ExceptionProxy with an operation name. When Execute throws, the end entry is skipped and the
 * method returns null if ExceptionProxy returns. The two interface methods return object, so
 * callers must cast to the concrete response type.
 */
using System;
using Kingdee.ECP.ILogger;
using Kingdee.ECP.KException;
using Kingdee.ECP.Model;
using Kingdee.ECP.SDKInterface;
using Kingdee.ECP.SQLServerDAL;
using Kingdee.Order100.SDK;
using Kingdee.Order100.SDK.Request;
using Kingdee.Order100.SDK.Response;

namespace Kingdee.ECP.KOSDKFacade
{
    public class KOLogistics : ILogisticsOperator
    {
        /// <summary>
        /// Same token-based public lookup as KOArea.GetArea: null when CommDAL has no token, and a
        /// client with no shop-specific timeout.
        /// </summary>
        public LogisticsCompaniesGetResponse GetKingdeeLogistics(TaskInfo task)
        {
            string sessionKey = CommDAL.GetToken();
            if (string.IsNullOrEmpty(sessionKey)) return null;
            var client = KOShop.GetClient();
            LogisticsCompaniesGetRequest req = new LogisticsCompaniesGetRequest();
            req.IsPub = true;
            LogisticsCompaniesGetResponse res = client.Execute(req, sessionKey, "-1");
            return res;
        }
        #region ILogisticsOperator 成员

        public object GetLogistics(TaskInfo task, IWebShop _webshop)
        {
            const string apiName = "GetLogistics";
            WebShopInfo shopInfo = _webshop.WebShopInfo;
            // The cast sits before the try, so an IWebShop that is not a KOShop raises
            // InvalidCastException to the caller rather than to ExceptionProxy.
            KOShop shopTaobao = (KOShop)_webshop;
            LogisticsCompaniesGetRequest request = null;
            LogisticsCompaniesGetResponse response = null;
            try
            {
                var client = shopTaobao.GetInstance();
                request = new LogisticsCompaniesGetRequest();
                // Called before the request fields are filled in, and with the task passed along,
                // unlike the calls in KORefund.
                KOUnits.LogOnAutoRetry<LogisticsCompaniesGetResponse>(client, _webshop.WebShopInfo, request, task);

                LogProxy.Logger().FunctionBegin(task, shopInfo, apiName + " - " + request.GetApiName(), LogType.Body);
                request.Fields = "id,code,name,reg_mail_no,phone";
                // Adds an extra isMerge=1 form parameter alongside the standard fields.
                request.AddOtherParameter("isMerge", "1");
                response = client.Execute(request, shopInfo.SessionKey, shopInfo.AppKey);
                LogProxy.Logger().FunctionEnd(task, shopInfo, apiName + " - " + request.GetApiName(), LogType.Body);
            }
            catch (Exception e)
            {
                ExceptionProxy.SDKOperationException(shopInfo, e, apiName);
            }
            return response;
        }

        public object GetExpressTraceInfo(TaskInfo task, IWebShop _webshop, string strTradeID, string strSellerNick)
        {
            string apiName = "GetExpressTraceInfo";
            WebShopInfo shopInfo = _webshop.WebShopInfo;
            KOShop shop = (KOShop)_webshop;
            LogisticsTraceSearchRequest request = null;
            LogisticsTraceSearchResponse response = null;
            try
            {
                var client = shop.GetInstance();
                request = new LogisticsTraceSearchRequest();
                LogProxy.Logger().FunctionBegin(task, shopInfo, apiName + " - " + request.GetApiName(), LogType.Body);
                // Conversion happens inside the try, so a non-numeric trade id reaches
                // ExceptionProxy instead of the caller; this method does not call LogOnAutoRetry.
                request.TradeID = Convert.ToInt64(strTradeID);
                request.SellerNick = strSellerNick;
                response = client.Execute(request, shopInfo.SessionKey, shopInfo.AppKey);
                LogProxy.Logger().FunctionEnd(task, shopInfo, apiName + " - " + request.GetApiName(), LogType.Body);
            }
            catch (Exception e)
            {
                ExceptionProxy.SDKOperationException(shopInfo, e, apiName);
            }
            return response;
        }

        #endregion

        #region SDK-Agent方式实现

        /// <summary>
        /// Takes a KOShop directly rather than an IWebShop, so no cast is needed.
        /// </summary>
        public LogisticsAddressSearchResponse GetLogisticsAddress(TaskInfo task, KOShop shop, string rdef)
        {
            const string methodName = "GetLogisticsAddress";
            WebShopInfo shopInfo = shop.WebShopInfo;
            LogisticsAddressSearchRequest request = null;
            LogisticsAddressSearchResponse response = null;
            try
            {
                var client = shop.GetInstance();
                request = new LogisticsAddressSearchRequest();
                // Rdef is sent only when non-empty; otherwise the field keeps the request's
                // default.
                if (!string.IsNullOrEmpty(rdef))
                {
                    request.Rdef = rdef;
                }
                LogProxy.Logger().FunctionBegin(task, shopInfo, methodName + " - " + request.GetApiName(), LogType.Body);
                response = client.Execute(request, shopInfo.SessionKey, shopInfo.AppKey);
                LogProxy.Logger().FunctionEnd(task, shopInfo, methodName + " - " + request.GetApiName(), LogType.Body);
            }
            catch (Exception exp)
            {
                ExceptionProxy.SDKOperationException(shopInfo, exp, methodName);
            }
            return response;
        }

        #endregion
    }
}
