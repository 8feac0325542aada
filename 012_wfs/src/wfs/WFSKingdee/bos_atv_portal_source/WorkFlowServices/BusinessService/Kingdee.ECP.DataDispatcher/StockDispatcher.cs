/*
 * Pushes stock quantities and fetches payment items through a shop's SDK stock operator. Each
 * StockDispatcher reads the UpdateStockZero parameter once, at construction. The UpdateStock
 * overloads use that flag to skip zero or negative quantities, call the operator with a fresh
 * GUID, and let the shop's stock converter turn the raw reply into the returned message.
 * UpdateSkuStock and GettradePay return operator data without conversion.
 */
using System;
using System.Collections.Generic;
using Kingdee.ECP.DataConverterFactory;
using Kingdee.ECP.DataConverterInterface;
using Kingdee.ECP.Model;
using Kingdee.ECP.Resources;
using Kingdee.ECP.SDKInterface;
using Kingdee.ECP.SQLServerDAL;
using Kingdee.Order100.SDK.Model;
using Kingdee.Order100.SDK.Response;

namespace Kingdee.ECP.DataDispatcher
{
    public class StockDispatcher
    {
        /// <summary>
        /// Read once per instance. When false, quantities at or below zero are not sent.
        /// </summary>
        private bool updateStockZero;

        public bool UpdateStockZero
        {
            get { return updateStockZero; }
        }

        public StockDispatcher() {
            updateStockZero = TaoBaoDAL.GetBoolParamter("UpdateStockZero");
        }

        /// <summary>
        /// 更新实时库存,只更新库存
        /// </summary>
        /// <param name="shopInfo"></param>
        /// <param name="numIid"></param>
        /// <param name="sku_id"></param>
        /// <param name="quantify"></param>
        public string UpdateStock(TaskInfo task, WebShopInfo shopInfo, string numIid, string sku_id, long? quantify)
        {
            // A null quantify compares false with <= 0, so it passes this check and is caught by
            // the HasValue test below, which returns the data-error message.
            if (!updateStockZero && quantify<=0)
            {
                return "库存为0不同步"; 
            }
            IWebShop webShop = SDKDispatcher.GetWebShop(shopInfo);
            IDataConverter converter = DataConverterManager.GetDataConverter(shopInfo);
            if (webShop == null||string.IsNullOrEmpty(numIid) || !quantify.HasValue)
            {
                 return "数据异常,无法同步"; 
            }
            IStockOperator stockOperator = webShop.GetStockOperator();
            IStockConverter stockconverter = converter.GetStockConverter();

            // Each call passes a new GUID to the operator as sid.
            string sid = Guid.NewGuid().ToString();
            object list = null;
            string strMsg = "";
            list = stockOperator.UpdateStock(task, webShop, numIid, sku_id, quantify.Value, sid);
            // Conversion uses the resolved shop's own WebShopInfo, not the shopInfo argument.
            strMsg = stockconverter.ConvertUpdateSKUStockResult(task, webShop.WebShopInfo, list);
            return strMsg;
        }

        /// <summary>
        /// 根据授权淘宝店铺拉取付款条件
        /// </summary>
        /// <param name="task"></param>
        /// <param name="shopInfo"></param>
        public List<TradePayItem> GettradePay(TaskInfo task, WebShopInfo shopInfo)
        {
            List<TradePayItem> datalist = new List<TradePayItem>();
            IWebShop webShop = SDKDispatcher.GetWebShop(shopInfo);
            IStockOperator stockOperator = webShop.GetStockOperator();
            // PageNo is incremented before each request, so pages run 1, 2, and so on, with 100
            // items each, until the reply's HasNext is false.
            int PageNo = 0;
            TradePayItemResponse tradePlayRsp;
            do
            {
                PageNo++;
                var tradePlayAPIrsp = stockOperator.GetTradePayItem(task, shopInfo, 100, PageNo, true);
                tradePlayRsp = tradePlayAPIrsp as TradePayItemResponse;
                datalist.AddRange(tradePlayRsp.TradePayItems);
            } while (tradePlayRsp.HasNext); 
            
            return datalist;
        }

        /// <summary>
        /// Passes the skuid_quantities string straight to the operator and returns its raw reply,
        /// with neither the zero-stock rule nor conversion applied.
        /// </summary>
        public object UpdateSkuStock(TaskInfo task, WebShopInfo _webshop, string numIid, string skuid_quantities)
        {
            IWebShop webshop = SDKDispatcher.GetWebShop(_webshop);
            IStockOperator stockOper = webshop.GetStockOperator();

            return stockOper.UpdateSkuStock(task,webshop,numIid,skuid_quantities);
        }

        /// <summary>
        /// Works like the nullable overload but takes a plain quantity and hands accessCodes and
        /// ignoreCodes to the converter's result conversion.
        /// </summary>
        public string UpdateStock(TaskInfo task, WebShopInfo shopInfo, string numIid, string sku_id, long quantify, HashSet<string> accessCodes, HashSet<string> ignoreCodes)
        {
            if (!updateStockZero && quantify <= 0)
            {
                return "库存为0不同步"; 
            }
            IWebShop webShop = SDKDispatcher.GetWebShop(shopInfo);
            IDataConverter converter = DataConverterManager.GetDataConverter(shopInfo);
            if (webShop == null || string.IsNullOrEmpty(numIid))
            {
                return "数据异常,无法同步"; 
            }
            IStockOperator stockOperator = webShop.GetStockOperator();
            IStockConverter stockconverter = converter.GetStockConverter();

            string sid = Guid.NewGuid().ToString();
            object list = null;
            string strMsg = "";
            list = stockOperator.UpdateStock(task,webShop, numIid, sku_id, quantify, sid);
            strMsg = stockconverter.ConvertUpdateSKUStockResult(task, webShop.WebShopInfo,list, accessCodes,ignoreCodes);
            return strMsg;
        }

    }
}
