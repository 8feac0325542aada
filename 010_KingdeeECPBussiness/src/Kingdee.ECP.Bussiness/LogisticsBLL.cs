/*
 * Static entry points for logistics tasks: downloading carrier lists, fetching a seller's address
 * library, and pushing an order's offline or online shipment status to a web shop. Each method
 * builds its own SDK facade object and, where a shop is needed, a KOShop initialised with false,
 * so calls share no state. The order-status methods read their arguments from a JSON object in
 * task.TaskPara, while the address method uses TaskPara as a plain string.
 */
using System;
using System.Collections.Generic;
using Kingdee.ECP.Model;
using Kingdee.ECP.LogFactory;
using Kingdee.ECP.ILogger;
using Kingdee.ECP.DataDispatcher;
using Kingdee.ECP.KOSDKFacade;
using Kingdee.Order100.SDK.Response;
using Kingdee.ECP.SQLServerDAL;
using Kingdee.ECP.Resources;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Kingdee.ECP.KException;

namespace Kingdee.ECP.Bussiness
{
    public static class LogisticsBLL
    {
        /// <summary>
        /// 下载物流公司
        /// </summary>
        public static void DownloadLogistics(TaskInfo task, Dictionary<string, WebShopInfo> lstWebshopInfoList)
        {
            // The common carrier list is fetched once, without a shop, before the per-shop
            // downloads; its failures are logged inside it and never stop this loop.
            DownloadLogisticsComm(task, null);
            LogisticsDispatcher dispatcher = new LogisticsDispatcher();
            foreach (var webShopItem in lstWebshopInfoList)
            {
                // Shops of type ShopTypeNone or YouzanMall get no per-shop carrier download.
                if (webShopItem.Value.WebShopType == ShopType.ShopTypeNone
                    || webShopItem.Value.WebShopType == ShopType.YouzanMall)
                {
                    continue;
                }
                // Each shop has its own try, so an exception is recorded against that shop and the
                // remaining shops still run.
                try
                {
                    LogManager.GetLogger().Write("下载物流公司：" + webShopItem.Value.WebShopType.ToString());
                    dispatcher.DownloadLogistics(task, webShopItem.Value);
                }
                catch (Exception ex)
                {
                    LogManager.GetLogger().FlowRecord(task, webShopItem.Value, RecordType.Txt
                        , string.Empty, "下载物流公司出错：" + ex.Message);
                }
            }
        }

        /// <summary>
        /// 下载物流公司
        /// </summary>
        public static void DownloadLogisticsComm(TaskInfo task, WebShopInfo shopInfo)
        {
            LogManager.GetLogger().Write("下载物流公司");
            try
            {

                KOLogistics downObj = new KOLogistics();
                // GetToken is called before the carrier request is sent.
                CommDAL.GetToken();
                LogisticsCompaniesGetResponse response = downObj.GetKingdeeLogistics(task) as LogisticsCompaniesGetResponse;
                // Both an error response and a null company list end the method after a log line,
                // so SaveLogistics never receives a null list.
                if (response.IsError || response.LogisticsCompanies == null)
                {
                    LogManager.GetLogger().Write("下载物流公司出错：" + response.SubErrMsg);
                    return;
                }

                TaoBaoDAL.SaveLogistics(response.LogisticsCompanies, null);
            }
            catch (Exception ex)
            {
                // All exceptions end here with a log line, so DownloadLogistics and other callers
                // cannot detect that the common download failed.
                LogManager.GetLogger().Write("下载物流公司出错：" + ex.Message);
                return;
            }
        }

        /// <summary>
        /// 卖家地址库
        /// </summary>
        /// <param name="task"></param>
        /// <param name="webShopInfo"></param>
        public static void GetLogisticsAddress(TaskInfo task, WebShopInfo webShopInfo)
        {
            KOLogistics downObj = new KOLogistics();
            KOShop koshop = new KOShop();
            koshop.Init(webShopInfo, false);
            // TaskPara is passed unchanged as the state name for the address search.
            string stateName = task.TaskPara;

            //请求对象
            LogisticsAddressSearchResponse response = downObj.GetLogisticsAddress(task, koshop, stateName) as LogisticsAddressSearchResponse;

            // This method has no try, so exceptions reach the caller; on an error response nothing
            // is saved and no completion line is logged.
            if (response.IsError)
            {
                LogManager.GetLogger().FlowRecord(task, webShopInfo, RecordType.Txt, string.Empty,
                                "获取卖家地址库出错：" + response.SubErrMsg);
                return;
            }

            // Addresses are stored under this shop's WebshopID.
            CommDAL.SaveAddress(response.Addresses, webShopInfo.WebshopID);

            LogManager.GetLogger().FlowRecord(task, webShopInfo, RecordType.Txt, string.Empty, "获取卖家地址库完成");
        }

        /// <summary>
        /// 更新网店订单线下物流状态
        /// </summary>
        /// <param name="task"></param>
        /// <param name="webShopInfo"></param>
        public static void WebOrderOfflineStatus(TaskInfo task, WebShopInfo webShopInfo)
        {
            KOOrder order = new KOOrder();
            KOShop koshop = new KOShop();
            koshop.Init(webShopInfo, false);

            string strOrderID, strExpressCompanyID, strExpressNo, childOrderIDs;
            bool isSplit;

            // TaskPara must be a JSON object with all five lower-case keys; a missing key yields
            // null and the ToString call then throws. Example:
            // {"strorderid":"1001","strexpresscompanyid":"5","strexpressno":"X1","childorderids":"","issplit":false}.
            JObject json = (JObject)JsonConvert.DeserializeObject(task.TaskPara);
            strOrderID = json["strorderid"].ToString();
            strExpressCompanyID = json["strexpresscompanyid"].ToString();
            strExpressNo = json["strexpressno"].ToString();
            childOrderIDs = json["childorderids"].ToString();
            // Convert.ToBoolean accepts "True" or "False" in any case; a JSON true becomes "True",
            // so "issplit":true gives true, while other text throws a FormatException.
            isSplit = Convert.ToBoolean(json["issplit"].ToString());

            // Nothing from this call is returned or logged here.
            order.UpdateWebOrderOfflineStatus(task, koshop,
                strOrderID, strExpressCompanyID, strExpressNo, isSplit, childOrderIDs);
        }

        /// <summary>
        /// 更新网店订单线上发货状态
        /// </summary>
        /// <param name="task"></param>
        /// <param name="webShopInfo"></param>
        public static void WebOrderOnlienSend(TaskInfo task, WebShopInfo webShopInfo)
        {
            KOOrder order = new KOOrder();
            KOShop koshop = new KOShop();
            koshop.Init(webShopInfo, false);

            string strOrderID, strExpressCompanyID, strExpressNo, childOrderIDs;
            bool isSplit;

            // Parsing is the same as in WebOrderOfflineStatus and needs the same five keys.
            JObject json = (JObject)JsonConvert.DeserializeObject(task.TaskPara);
            strOrderID = json["strorderid"].ToString();
            strExpressCompanyID = json["strexpresscompanyid"].ToString();
            strExpressNo = json["strexpressno"].ToString();
            childOrderIDs = json["childorderids"].ToString();
            isSplit = Convert.ToBoolean(json["issplit"].ToString());

            // The parameters are logged before the upload, so they are on record even if
            // UpdateWebOrderStatus throws.
            LogManager.GetLogger().FlowRecord(task, webShopInfo, RecordType.Txt, string.Empty,
                            string.Format("开始上传ConvertUpdateWebOrderStatus:strOrderID={0},strExpressCompanyID={1},strExpressNo={2},isSplit={3},childOrderIDs={4}",
                            strOrderID,
                            strExpressCompanyID,
                            strExpressNo,
                            isSplit,
                            childOrderIDs
                        ));
            //同步到电商的实际接口上去
            var response = order.UpdateWebOrderStatus(task, koshop,
                strOrderID, strExpressCompanyID, strExpressNo, isSplit, childOrderIDs) as Kingdee.Order100.SDK.KisResponse;

            // The response Body is recorded as returned; this method does not branch on the
            // response.
            LogManager.GetLogger().FlowRecord(task, webShopInfo, RecordType.Txt, string.Empty,
                string.Format("完成上传ConvertUpdateWebOrderStatus:strOrderID={0},strExpressCompanyID={1},strExpressNo={2},isSplit={3},childOrderIDs={4},body={5}",
                            strOrderID,
                            strExpressCompanyID,
                            strExpressNo,
                            isSplit,
                            childOrderIDs,
                            response.Body
                        ));
        }
    }
}
