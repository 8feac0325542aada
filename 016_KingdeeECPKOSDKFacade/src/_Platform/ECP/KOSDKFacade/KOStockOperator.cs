/*
 * Pushes stock quantities to a shop through the order SDK, for a whole item or a list of SKUs, and
 * reads trade pay items. For ShopType.Tmall, item and SKU ids are first swapped for FOuterID
 * values looked up in IC_WebshopGoods and IC_SKU by shop FID. For Ecshop, a SKU's fproperties
 * value is attached instead. Those queries are built by string formatting, with quotes doubled by
 * SqlText. UpdateStock logs and routes exceptions to ExceptionProxy, while UpdateSkuStock and
 * GetTradePayItem let them propagate.
 */
using System;
using Kingdee.ECP.ILogger;
using Kingdee.ECP.KException;
using Kingdee.ECP.Model;
using Kingdee.ECP.Resources;
using Kingdee.ECP.SDKInterface;
using Kingdee.ECP.SQLServerDAL;
using Kingdee.Order100.SDK;
using Kingdee.Order100.SDK.Request;
using Kingdee.Order100.SDK.Response;

namespace Kingdee.ECP.KOSDKFacade
{
    public class KOStockOperator : IStockOperator
    {
        /// <summary>
        /// Doubles single quotes so the value can sit inside a quoted SQL literal; null stays null,
        /// and string.Format renders it as empty.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public object UpdateStock(TaskInfo task, IWebShop _webshop, string numIid, string sku_id, long quantify, string trade_no)
        {
            const string apiName = "UpdateStock";
            WebShopInfo shopInfo = _webshop.WebShopInfo;
            KOShop shop = (KOShop)_webshop;
            ItemQuantityUpdateRequest request = null;
            ItemQuantityUpdateResponse response = null;
            try
            {
                var client = shop.GetInstance();
                request = new ItemQuantityUpdateRequest();
                LogProxy.Logger().FunctionBegin(task, shopInfo, apiName + " - " + request.GetApiName(), LogType.Body);
                // A null numIid throws here inside the try, so it goes to ExceptionProxy.
                request.NumIid = numIid.ToString();

                // Empty or "0" SKU ids are treated as no SKU and left off the request.
                if (!string.IsNullOrEmpty(sku_id) && sku_id != "0")
                {
                    request.SkuId = sku_id;
                }
                // Runs for any sku_id other than "0", including null or empty, and puts the
                // looked-up fproperties into Trade_no when a row is found.
                if (shopInfo.WebShopType == ShopType.Ecshop && sku_id != "0")
                {
                    string sql = string.Format("select fproperties from IC_SKU where FNumIID='{0}' and FSkuID='{1}' and FWebShopFID={2}", SqlText(numIid.ToString()), SqlText(sku_id), shopInfo.FID);
                    object obj = MidData.ExecuteScalar(sql);
                    if (obj != null && obj != System.DBNull.Value && obj != null)
                    {
                        request.Trade_no = obj.ToString();
                    }
                }
                // For Tmall the request is rewritten to the outer id: with numIid 100 and sku_id
                // 200, the IC_SKU row's FOuterID, say A-1, becomes NumIid and SkuId is cleared;
                // with no SKU, the IC_WebshopGoods row is used.
                if (shopInfo.WebShopType == ShopType.Tmall)
                {
                    string sql = string.Format("select FOuterID from IC_WebshopGoods where FNumIID='{0}' and FWebShopFID={1}", SqlText(numIid), shopInfo.FID);
                    if (!string.IsNullOrEmpty(sku_id) && sku_id != "0")
                    {
                        sql = string.Format("select FOuterID from IC_SKU where FNumIID='{0}' and FSkuID='{1}' and FWebShopFID={2}", SqlText(numIid.ToString()), SqlText(sku_id), shopInfo.FID);
                    }
                    request.SkuId = "";
                    object obj = MidData.ExecuteScalar(sql);
                    if (obj != null && obj != System.DBNull.Value && obj != null)
                    {
                        request.NumIid = obj.ToString();
                    }
                    else
                    {
                        // No mapped outer id means nothing is sent; returning here also skips the
                        // FunctionEnd log entry.
                        return null;
                    }
                }
                request.Quantity = quantify;
                response = client.Execute(request, shopInfo.SessionKey, shopInfo.AppKey);
                LogProxy.Logger().FunctionEnd(task, shopInfo, apiName + " - " + request.GetApiName(), LogType.Body);
            }
            catch (Exception exp)
            {
                ExceptionProxy.SDKOperationException(shopInfo, exp, apiName);
            }
            return response;
        }

        /// <summary>
        /// Expects skuid_quantities as id:quantity pairs separated by semicolons.
        /// </summary>
        public object UpdateSkuStock(TaskInfo task, IWebShop _webshop, string numIid, string skuid_quantities)
        {
            WebShopInfo shopInfo = _webshop.WebShopInfo;
            KOShop shop = (KOShop)_webshop;
            // GetInstance sits outside any try, so uninitialised shops and SDK errors reach the
            // caller directly.
            AutoRetryClient client = shop.GetInstance();

            SkusQuantityUpdateRequest request = new SkusQuantityUpdateRequest();
            request.NumIid = numIid;

            if (shopInfo.WebShopType == ShopType.Tmall)
            {
                string[] strSkus = skuid_quantities.Split(new char[] { ';' });
                for (int i = 0; i < strSkus.Length; i++)
                {
                    string tmp = strSkus[i];
                    if (string.IsNullOrEmpty(tmp))
                        continue;

                    string[] strTemt = tmp.Split(new char[] { ':' });
                    // Each id is tried first as an item FNumIID, then as an FSkuID; for "22:3"
                    // with an IC_SKU row mapping 22 to X, the segment becomes X:3, and an id found
                    // in neither table is left unchanged.
                    string sql = string.Format("select FOuterID from IC_WebshopGoods where FNumIID='{0}' and FWebShopFID={1}", SqlText(strTemt[0]), shopInfo.FID);
                    object obj = MidData.ExecuteScalar(sql);
                    if (obj != null && obj != System.DBNull.Value && obj != null)
                    {
                        strSkus[i] = obj.ToString() + tmp.Substring(strTemt[0].Length);
                    }
                    else
                    {
                        sql = string.Format("select FOuterID from IC_SKU where FSkuID='{0}' and FWebShopFID={1}", SqlText(strTemt[0]), shopInfo.FID);
                        obj = MidData.ExecuteScalar(sql);
                        if (obj != null && obj != System.DBNull.Value && obj != null)
                        {
                            strSkus[i] = obj.ToString() + tmp.Substring(strTemt[0].Length);
                        }
                    }

                }
                // Empty segments were skipped but kept in the array, so a trailing semicolon
                // survives the join.
                skuid_quantities = string.Join(";", strSkus);
            }

            request.SkuidQuantities = skuid_quantities;
            request.Type = 1;
            return client.Execute(request, shopInfo.SessionKey, shopInfo.AppKey);
        }

        public object GetTradePayItem(TaskInfo task, WebShopInfo webShop, int pageSize, int pageNo, bool useHasNext)
        {
            TradePayItemRequest req = new TradePayItemRequest();
            req.PageNo = pageNo;
            req.PageSize = pageSize;
            req.UseHasNext = useHasNext;
            // Builds a throwaway non-sandbox KOShop just to get a client; a null webShop makes
            // Init throw.
            KOShop shopTaobao = new KOShop();
            shopTaobao.Init(webShop, false);
            var client = shopTaobao.GetInstance();
            TradePayItemResponse response = client.Execute(req, webShop.SessionKey, webShop.AppKey);
            return response;
        }
    }
}
