/*
 * Drives the waybill and delivery-range APIs for orders. Most methods load order rows from a DAL
 * query, call the SDK for each row through WayBillRows.Each and write results such as waybill
 * codes back to the orders. Errors are returned or stored as 'orderId:message|' segments, empty
 * when everything succeeded. Responses may be XML or JSON; Parse turns both into a JToken, and
 * First reads a field by name wherever it sits. Each row uses its electronic-waybill shop when it
 * names one and otherwise the order's own shop.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Kingdee.ECP.KOSDKFacade;
using Kingdee.ECP.LogFactory;
using Kingdee.ECP.Model;
using Kingdee.ECP.SQLServerDAL;
using Kingdee.Order100.SDK;
using Kingdee.Order100.SDK.Request;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Kingdee.ECP.Bussiness
{
    /// <summary>
    /// 面单接口的公共处理：逐行调用接口，错误信息按“订单号:错误|”拼接，成功时把返回的JSON交给调用方
    /// </summary>
    internal static class WayBillRows
    {
        /// <summary>
        /// A row that fails by error response or exception is recorded and the loop moves on; ok
        /// runs only for successful rows and gets the parsed body. A null table gives an empty
        /// string.
        /// </summary>
        public static string Each(DataTable rows, Func<DataRow, KisResponse> call, Action<DataRow, JToken> ok)
        {
            StringBuilder err = new StringBuilder();
            if (rows == null)
                return err.ToString();
            foreach (DataRow dr in rows.Rows)
            {
                // The row label is FOrderID when that column exists, otherwise the value in the
                // first column.
                string no = rows.Columns.Contains("FOrderID") ? dr["FOrderID"].ToString() : dr[0].ToString();
                try
                {
                    // Anything ok throws is caught below as well, so a failure while saving
                    // results is reported against that order.
                    KisResponse rsp = call(dr);
                    if (rsp.IsError)
                        err.AppendFormat("{0}:{1}|", no, string.IsNullOrEmpty(rsp.SubErrMsg) ? rsp.ErrMsg : rsp.SubErrMsg);
                    else if (ok != null)
                        ok(dr, Parse(rsp.Body));
                }
                catch (Exception ex)
                {
                    // The full exception goes to the log, and only its message goes into the
                    // returned text.
                    LogManager.GetLogger().Write("面单接口出错：" + ex.ToString());
                    err.AppendFormat("{0}:{1}|", no, ex.Message);
                }
            }
            return err.ToString();
        }

        public static JToken Parse(string body)
        {
            // Leading whitespace is dropped and the first character decides the format; a body
            // starting with neither '<' nor '{', including null or a JSON array, becomes an empty
            // object.
            string text = (body ?? string.Empty).TrimStart();
            if (text.StartsWith("<"))
                return Xml(XElement.Parse(text));
            return text.StartsWith("{") ? JToken.Parse(text) : new JObject();
        }

        /// <summary>XML格式的返回转为JSON：list="true"的元素为数组</summary>
        private static JToken Xml(XElement e)
        {
            // An element with list="true" becomes an array of its children, an element with
            // children becomes an object keyed by local name, and a leaf becomes its text; e.g.
            // <a><b>1</b><c>2</c></a> gives {"b":"1","c":"2"}. Repeated child names without
            // list="true" make the JObject constructor throw.
            if ((string)e.Attribute("list") == "true")
                return new JArray(e.Elements().Select(Xml));
            return e.HasElements ? new JObject(e.Elements().Select(c => new JProperty(c.Name.LocalName, Xml(c)))) : (JToken)e.Value;
        }

        /// <summary>返回JSON中第一个名为name的值</summary>
        public static string First(JToken json, string name)
        {
            // "$..name" searches at every depth, so the first match in document order wins; a
            // missing name gives an empty string.
            JToken t = json.SelectTokens("$.." + name).FirstOrDefault();
            return t == null ? string.Empty : t.ToString();
        }

        /// <summary>订单行转为接口参数（JSON）</summary>
        public static string Json(DataRow dr)
        {
            // Each column becomes a JSON property and DBNull becomes null, e.g. FOrderID 'A1' with
            // a null FMemo gives {"FOrderID":"A1","FMemo":null}.
            return JsonConvert.SerializeObject(dr.Table.Columns.Cast<DataColumn>().ToDictionary(c => c.ColumnName, c => dr[c] == DBNull.Value ? null : dr[c]));
        }

        /// <summary>取面单的网店：有电子面单授权网店时用授权网店</summary>
        public static WebShopInfo Shop(DataRow dr)
        {
            // An absent or empty FStartElectronicWebShopID falls back to FWebshopID.
            string id = dr.Table.Columns.Contains("FStartElectronicWebShopID") ? dr["FStartElectronicWebShopID"].ToString() : string.Empty;
            return TaoBaoDAL.GetWebshopToStorages(string.IsNullOrEmpty(id) ? dr["FWebshopID"].ToString() : id);
        }
    }

    /// <summary>
    /// 京东物流（ETMS）面单号与京东地址库
    /// </summary>
    public class EtmsWayBillSetting
    {
        private readonly KOOrder sdk = new KOOrder();

        public string EtmsWayBillMsg { get; private set; }

        /// <summary>按订单数量取京东面单号，依次写入订单的物流单号</summary>
        public void GetEtmsWayBillCode(List<string> fids, string customerCode)
        {
            DataTable orders = JingDongDAL.GetWebOrderInfo(fids);
            WebShopInfo shop = JingDongDAL.GetEtmsAssignedWebShopInfo();
            if (shop == null || orders == null || orders.Rows.Count == 0)
            {
                EtmsWayBillMsg = "没有京东配送网店或订单";
                return;
            }
            // One request asks for as many codes as there are orders.
            var rsp = sdk.EtmsWayBillCodeGet(shop, orders.Rows.Count.ToString(), customerCode);
            if (rsp.IsError)
            {
                EtmsWayBillMsg = rsp.SubErrMsg + rsp.ErrMsg;
                return;
            }
            // Codes are gathered from every deliveryIdList array anywhere in the response.
            List<string> codes = WayBillRows.Parse(rsp.Body).SelectTokens("$..deliveryIdList[*]").Select(t => t.ToString()).ToList();
            // Codes pair with orders by position, so the query's row order decides which order
            // gets which code; with 5 orders and 3 codes only the first 3 orders are written and
            // the message reports the shortage.
            for (int i = 0; i < orders.Rows.Count && i < codes.Count; i++)
                SendGoodDAL.SaveExpressID(orders.Rows[i]["FOrderID"].ToString(), codes[i]);
            EtmsWayBillMsg = codes.Count < orders.Rows.Count ? "京东面单号不足" : string.Empty;
        }

        /// <summary>检查京东配送网店的配送范围（京东地址库）</summary>
        public string GetJOSArea(bool isAll)
        {
            StringBuilder err = new StringBuilder();
            // A null shop list counts as empty.
            foreach (WebShopInfo shop in JingDongDAL.GetWebShopInfoForArea() ?? new List<WebShopInfo>())
            {
                EtmsRangeCheckRequest req = new EtmsRangeCheckRequest();
                req.AddOtherParameter("is_all", isAll ? "1" : "0");
                var rsp = sdk.EtmsRangeCheckGetCode(shop, req);
                if (rsp.IsError)
                    err.AppendFormat("{0}:{1}|", shop.WebshopName, rsp.SubErrMsg + rsp.ErrMsg);
            }
            return err.ToString();
        }
    }

    /// <summary>
    /// 淘宝生鲜配送面单（物流公司YXSR-LL/YXSR-CW）
    /// </summary>
    public class TaoBaoShengXianWayBill
    {
        private readonly KOOrder sdk = new KOOrder();

        /// <summary>获取生鲜配送面单号，保存到订单</summary>
        public string GetLogisticsOrder(List<string> fids)
        {
            // The param field carries the whole order row as JSON; on success waybill_code is
            // saved as the order's express number, and an absent code saves an empty string.
            return WayBillRows.Each(TaoBaoShengXianDAL.GetOrderData(fids), dr =>
            {
                var req = new TaobaoWlbWayBillShengXianGetRequest();
                req.AddOtherParameter("param", WayBillRows.Json(dr));
                return sdk.GetShengXianLogisticsOrder(WayBillRows.Shop(dr), req);
            }, (dr, json) => SendGoodDAL.SaveExpressID(dr["FOrderID"].ToString(), WayBillRows.First(json, "waybill_code")));
        }

        /// <summary>创建生鲜配送物流订单</summary>
        public string CreateLogisticsOrder(List<string> fids)
        {
            // There is no success handler, so only errors come back.
            return WayBillRows.Each(TaoBaoShengXianDAL.GetOrderData(fids), dr =>
            {
                var req = new TaobaoWlbWayBillShengXianCreateRequest();
                req.AddOtherParameter("param", WayBillRows.Json(dr));
                return sdk.CreateShengXianLogisticsOrder(WayBillRows.Shop(dr), req);
            }, null);
        }

        /// <summary>生鲜配送确认发货（非淘宝网店先确认，再脱机发货），返回错误信息</summary>
        public string ConfrimLogisticsOrder(string webshopID, string tid, bool isSplit, string expressCompanyID, string expressNo)
        {
            WebShopInfo shop = TaoBaoDAL.GetWebshopToStorages(webshopID);
            var req = new TaobaoWlbWayBillShengXianConfirmRequest();
            req.AddOtherParameter("tid", tid);
            req.AddOtherParameter("cp_code", expressCompanyID);
            req.AddOtherParameter("waybill_code", expressNo);
            req.AddOtherParameter("is_split", isSplit ? "1" : "0");
            var rsp = sdk.ConfrimShengXianLogisticsOrder(shop, req);
            // A null response counts as failure; otherwise the error text joins SubErrMsg and
            // ErrMsg, and success gives an empty string.
            return rsp == null ? "确认发货失败" : rsp.IsError ? rsp.SubErrMsg + rsp.ErrMsg : string.Empty;
        }

        /// <summary>淘宝网店的生鲜配送确认发货</summary>
        public bool ConfrimLogisticsOrder(TaskInfo task, string webshopID, string tid, string expressCompanyID, string expressNo, bool isSplit, string childOrderIDs, ref string errorMsg)
        {
            // Returns true exactly when the other overload reports no error, and passes that text
            // out through errorMsg.
            errorMsg = ConfrimLogisticsOrder(webshopID, tid, isSplit, expressCompanyID, expressNo);
            return string.IsNullOrEmpty(errorMsg);
        }
    }
}

namespace Kingdee.ECP.Bussiness.WayBill
{
    /// <summary>
    /// 菜鸟电子面单（旧版与新版接口）、目的地可达与网点信息
    /// </summary>
    public class WayBillSetting
    {
        private readonly KOOrder sdk = new KOOrder();

        /// <summary>
        /// The shop used by Search, TestSearch and AddressReachable.
        /// </summary>
        public WebShopInfo WebShopInfo { get; set; }

        /// <summary>
        /// Result of the last call; for most methods empty means success, but TestSearch and
        /// AddressReachable leave the response body here on success.
        /// </summary>
        public string WayBillMsg { get; private set; }

        private void Save(DataRow dr, JToken json)
        {
            string code = WayBillRows.First(json, "waybill_code");
            // A missing code leaves the order's express number unchanged.
            if (!string.IsNullOrEmpty(code))
                SendGoodDAL.SaveExpressID(dr["FOrderID"].ToString(), code);
        }

        /// <summary>新版面单号另记入IC_TradeOrderInfo（大头笔、集包地、网点、发货地址），供取消、打印、更新时查询</summary>
        private void SaveNew(DataRow dr, JToken json)
        {
            Save(dr, json);
            string code = WayBillRows.First(json, "waybill_code");
            if (string.IsNullOrEmpty(code))
                return;
            // The values are the code, shop id and FUnifiedPrint, then twelve response fields in
            // the same order as the insert's remaining columns, with province through
            // address_detail filling the FSend* columns. A row without FUnifiedPrint throws, and
            // Each reports that against the order.
            var values = new[] { code, WayBillRows.Shop(dr).WebshopID, dr["FUnifiedPrint"].ToString() }.Concat(new[] { "short_address", "package_center_code", "package_center_name",
                "shipping_branch_code", "shipping_branch_name", "seller_id", "print_config", "province", "city", "area", "town", "address_detail" }.Select(n => WayBillRows.First(json, n)));
            // Deleting by code first keeps a single detail row per waybill code when a code is
            // fetched again; each value has its quotes doubled before joining.
            MidData.ExecuteSql("DELETE FROM IC_TradeOrderInfo WHERE Fwaybill_code = '" + code.Replace("'", "''") + "' INSERT INTO IC_TradeOrderInfo (Fwaybill_code, FWebShopID, FUnifiedPrint, Fshort_address, FPackage_center_code, FPackage_center_name, FShipping_branch_code, FShipping_branch_name, FSeller_id, FPrint_config, FSendProvince, FSendCity, FSendArea, FSendTown, FSendAddress) VALUES ('"
                + string.Join("', '", values.Select(v => v.Replace("'", "''"))) + "')");
        }

        /// <summary>获取电子面单号（旧版）</summary>
        public void Get(List<string> fids)
        {
            // The first shipping-address row, as JSON, is sent with every order; with no address
            // an empty string is sent.
            DataTable addr = SendGoodDAL.GetShippingAddress();
            string shipping = addr != null && addr.Rows.Count > 0 ? WayBillRows.Json(addr.Rows[0]) : string.Empty;
            WayBillMsg = WayBillRows.Each(SendGoodDAL.GetTradesAndCpCode(fids),
                dr => sdk.WaybillGet(WayBillRows.Shop(dr), WayBillRows.Json(dr), dr["FHelpCode"].ToString(), shipping), Save);
        }

        /// <summary>更新电子面单对应的订单信息（旧版）</summary>
        public void Update(List<string> fids)
        {
            WayBillMsg = WayBillRows.Each(SendGoodDAL.GetTradesAndCpCode(fids),
                dr => sdk.WaybillUpdate(WayBillRows.Shop(dr), WayBillRows.Json(dr), dr["FHelpCode"].ToString()), null);
        }

        /// <summary>查询物流服务商的可用单号</summary>
        public void Search(string cpCode)
        {
            // Only the error state is kept, and the response body is dropped.
            var rsp = sdk.WaybillSearch(WebShopInfo, cpCode);
            WayBillMsg = rsp.IsError ? rsp.SubErrMsg + rsp.ErrMsg : string.Empty;
        }

        /// <summary>查询物流服务商的可用单号，返回查询结果</summary>
        public void TestSearch(string cpCode)
        {
            var rsp = sdk.WaybillSearch(WebShopInfo, cpCode);
            // Unlike Search, success leaves the raw response body in WayBillMsg.
            WayBillMsg = rsp.IsError ? rsp.SubErrMsg + rsp.ErrMsg : rsp.Body;
        }

        /// <summary>查询目的地是否可达</summary>
        public void AddressReachable(string partnerIds, string areaCode, string address, string sourceAreaCode)
        {
            var rsp = sdk.LogisticsAddressReachable(WebShopInfo, partnerIds, areaCode, address, sourceAreaCode);
            WayBillMsg = rsp.IsError ? rsp.SubErrMsg + rsp.ErrMsg : rsp.Body;
        }

        /// <summary>订单的收货地址是否可达，不可达的订单记入消息</summary>
        public void IsAddressReachable(List<string> fids)
        {
            StringBuilder unreachable = new StringBuilder();
            string err = WayBillRows.Each(SendGoodDAL.GetTradesAddressReachableParam(fids),
                dr => sdk.LogisticsAddressReachable(WayBillRows.Shop(dr), dr["FNumber"].ToString(), dr["FDeliveryDistrict"].ToString(), dr["FDeliveryAddress"].ToString(), string.Empty),
                (dr, json) => { if (WayBillRows.First(json, "reachable") == "0") unreachable.AppendFormat("{0}:不可达|", dr["FOrderID"]); });
            WayBillMsg = err + unreachable;
        }

        /// <summary>批量获取电子面单号（新版）</summary>
        public void GetLogisticOrderBatch(List<string> fids)
        {
            // Uses SaveNew, so each code fetched also gets its detail row in IC_TradeOrderInfo.
            WayBillMsg = WayBillRows.Each(SendGoodDAL.GetNewTradesAndCpCodeBatch(fids), dr => sdk.NewWaybillGet(WayBillRows.Shop(dr), WayBillRows.Json(dr)), SaveNew);
        }

        /// <summary>取消电子面单号，成功后清空订单的物流单号</summary>
        public void CancelLogisticOrder(List<string> fids)
        {
            WayBillMsg = WayBillRows.Each(SendGoodDAL.GetCancelTradesAndCpCode(fids), dr => sdk.NewWaybillCancel(WayBillRows.Shop(dr), WayBillRows.Json(dr)),
                (dr, json) => SendGoodDAL.SaveExpressID(dr["FOrderID"].ToString(), string.Empty));
        }

        /// <summary>打印确认</summary>
        public void WaybillIPrintBatch(List<string> fids)
        {
            WayBillMsg = WayBillRows.Each(SendGoodDAL.GetPrintTradesAndCpCodeBatch(fids), dr => sdk.NewWaybillPrint(WayBillRows.Shop(dr), WayBillRows.Json(dr)), null);
        }

        /// <summary>查面单号状态</summary>
        public void WaybillIQuerydetail(List<string> fids)
        {
            WayBillMsg = WayBillRows.Each(SendGoodDAL.GetQuerydetailTradesAndCpCode(fids), dr => sdk.NewWaybillQuerydetail(WayBillRows.Shop(dr), WayBillRows.Json(dr)), null);
        }

        /// <summary>更新电子面单号对应的订单信息（新版）</summary>
        public void WaybillIUpdate(List<string> fids)
        {
            WayBillMsg = WayBillRows.Each(SendGoodDAL.GetFullupdateTradesAndCpCode(fids), dr => sdk.NewWaybillFullupdate(WayBillRows.Shop(dr), WayBillRows.Json(dr)), null);
        }

        /// <summary>查询订单物流商的产品</summary>
        public void WaybillIProduct(List<string> fids)
        {
            WayBillMsg = WayBillRows.Each(SendGoodDAL.GetProductTradesAndCpCode(fids), dr => sdk.NewWaybillProduct(WayBillRows.Shop(dr), WayBillRows.Json(dr)), null);
        }

        /// <summary>下载各物流商的产品（用菜鸟授权网店）</summary>
        public string WaybillIProduct()
        {
            DataTable shops = SendGoodDAL.GetCaiNiaoAuthWebshop();
            if (shops == null || shops.Rows.Count == 0)
                return "没有菜鸟授权网店";
            // The first authorized shop is used for every product row.
            WebShopInfo shop = TaoBaoDAL.GetWebshopToStorages(shops.Rows[0][0].ToString());
            WayBillMsg = WayBillRows.Each(SendGoodDAL.GetProductCpCode(), dr => sdk.NewWaybillProduct(shop, WayBillRows.Json(dr)), null);
            // Returned as well as stored, unlike the per-order overload.
            return WayBillMsg;
        }

        /// <summary>查询订单物流服务商的可用单号（新版）</summary>
        public void WaybillISearch(List<string> fids)
        {
            WayBillMsg = WayBillRows.Each(SendGoodDAL.GetNewTradesAndCpCode(fids), dr => sdk.NewWaybillSearch(WayBillRows.Shop(dr), WayBillRows.Json(dr)), null);
        }

        /// <summary>更新仓库网点对应的网点信息</summary>
        public void UpdateBrandInfo(string companyID)
        {
            DataTable shops = SendGoodDAL.GetCaiNiaoAuthWebshop();
            if (shops == null || shops.Rows.Count == 0)
            {
                WayBillMsg = "没有菜鸟授权网店";
                return;
            }
            // Sends only cp_code built from companyID; just the error state of the response is
            // read.
            var rsp = sdk.NewWaybillSearch(TaoBaoDAL.GetWebshopToStorages(shops.Rows[0][0].ToString()), JsonConvert.SerializeObject(new { cp_code = companyID }));
            WayBillMsg = rsp.IsError ? rsp.SubErrMsg + rsp.ErrMsg : string.Empty;
        }
    }
}
