/*
 * Turns a JSON trade listing into Trade objects that carry their WebOrder lines. JSONToTradeList
 * walks the trade array and asks the caller's CheckHaveToSave callback whether each trade is new,
 * an update or to be skipped. It filters new trades by status and builds each kept one through
 * ItemJsonToTrade. ItemJsonToTrade fills the trade-level fields and then hands the order lines to
 * ConvertOrdersToList. Every field read goes through one shared static Parser, and results are
 * appended to the caller's list, which is also returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.ECP.Model;
using Kingdee.ECP.DataConverterInterface;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Kingdee.Utilities;

namespace Kingdee.ECP.KODataConverter
{
    public class KOUtil4Json
    {
        /// <summary>
        /// One Parser instance serves every conversion in this class; each JSON field read below
        /// goes through one of its NullColumn methods.
        /// </summary>
        private static Parser parser = new Parser();
        /// <summary>
        /// 将JSON转换为销售单信息
        /// </summary>
        /// <param name="storage"></param>
        /// <param name="jsonStr"></param>
        /// <param name="lstState"></param>
        /// <param name="lstTrades"></param>
        /// <param name="CheckHaveToSave">判断是否需要添加数据  返回 0：添加  数字：更新   -1之前已保存 -2附属订单 -3 更新的无此记录 不添加  -4标记数据 不处理</param>
        /// <param name="CheckIsUpdateAmount">是否更新数量</param>
        /// <returns></returns>
        public static List<Trade> JSONToTradeList(WebShopInfo storage, string jsonStr, List<string> lstState, ref List<Trade> lstTrades
            , Func<string, DateTime, int> CheckHaveToSave, Func<string, bool> CheckIsUpdateAmount)
        {
            // The cast requires an object at the JSON root; when deserialization yields null, such
            // as for a JSON null, the caller's list comes back unchanged.
            JObject json = (JObject)JsonConvert.DeserializeObject(jsonStr);
            if (json == null)
            {
                return lstTrades;
            }

            // The trades sit under the value of the root's first property, whatever its name: for
            // {'resp':{'trades':{'trade':[...]}}}, json.First is the resp property and
            // json.First.First is its object.
            JToken jtTrades = json.First != null && json.First.First != null ? json.First.First["trades"] : null;
            var jaTrade = jtTrades != null ? jtTrades["trade"] as JArray : null;
            if (jaTrade == null)
            {
                // 如果解析的 JSON 为空，或是没有订单信息则不处理
                return lstTrades;
            }
            if (jaTrade.Count > 0)
            {
                foreach (JObject item in jaTrade)
                {
                    // Trades without an orders node are skipped without calling CheckHaveToSave.
                    if (item["orders"] != null)
                    {
                        var orderLst = item["orders"]["order"] as JArray;
                        if (orderLst.Count >= 1)
                        {
                            // The tid and the parsed modified time go to the callback; its result
                            // picks insert (0), update of that record id (positive) or skip
                            // (negative).
                            int hasSave = CheckHaveToSave(item["tid"].ToString(), Convert.ToDateTime(item["modified"].ToString()));
                            // A negative result is rechecked per order line: each line with a
                            // non-empty refund_id calls the callback again with a fixed constant
                            // date in place of the modified time. The last such call's result
                            // replaces hasSave, so a trade with a refunded line can still be
                            // inserted or updated.
                            if (hasSave < 0)
                            {
                                foreach (JObject it in orderLst)
                                {
                                    if (it["refund_id"] != null && !string.IsNullOrEmpty(it["refund_id"].ToString()))
                                        hasSave = CheckHaveToSave(item["tid"].ToString(), new DateTime(3099, 1, 1));
                                }
                            }
                            if (hasSave >= 0)
                            {
                                // The trade is built before the status filter, so a new trade that
                                // fails the filter is simply discarded.
                                Trade trade = ItemJsonToTrade(storage, item, hasSave == 0);
                                if (hasSave == 0)
                                {
                                    // The status filter applies to new inserts only. 'TRADE_ALL'
                                    // in lstState lets every status through; otherwise the trade's
                                    // status must be listed, and a missing status skips it.
                                    // Example: with lstState {'A'}, a new trade in status 'B' is
                                    // dropped, yet the same trade with hasSave 42 is kept as an
                                    // update with Id 42.
                                    if (!lstState.Contains("TRADE_ALL") && (item["status"] == null || !lstState.Contains(item["status"].ToString())))
                                    {
                                        continue;
                                    }
                                    trade.IsNewInsert = true;
                                    // New rows never update quantities; CheckIsUpdateAmount is
                                    // consulted only for existing records.
                                    trade.IsUpdateAmount = false;
                                }
                                else
                                {
                                    trade.IsNewInsert = false;
                                    // The positive callback result is the existing record's id,
                                    // carried on the trade so the caller can update that row.
                                    trade.Id = hasSave;
                                    trade.IsUpdateAmount = CheckIsUpdateAmount(item["tid"].ToString());
                                }
                                lstTrades.Add(trade);
                            }
                        }
                    }
                }
            }
            // Returns the same list that was passed by ref, with qualifying trades appended after
            // any entries it already held.
            return lstTrades;
        }

        /// <summary>
        /// Builds one Trade from a single trade JSON object, stamps the shop identity from storage
        /// and sets NeedWriteBackState to 0. isNewInsert only controls whether the logistics
        /// company and invoice number are copied from the first order line.
        /// </summary>
        static Trade ItemJsonToTrade(WebShopInfo storage, JObject item, bool isNewInsert)
        {
            Trade trade = new Trade();
            trade.WebShopType = storage.WebShopType;
            trade.WebshopID = storage.WebshopID;
            trade.WebShopFID = storage.FID;
            trade.NeedWriteBackState = 0;
            trade.EndTime = parser.NullColumnDate(item["end_time"]);
            trade.BuyerCodFee = parser.NullColumnDouble(item["buyer_cod_fee"]);
            trade.SellerCodFee = parser.NullColumnDouble(item["seller_cod_fee"]);
            trade.ExpressAgency = parser.NullColumnDouble(item["express_agency_fee"]);
            trade.SellerNick = parser.NullColumnString(item["seller_nick"]);
            trade.BuyerNick = parser.NullColumnString(item["buyer_nick"]);
            trade.Title = parser.NullColumnString(item["title"]);
            trade.Type = parser.NullColumnString(item["type"]);
            trade.CreatedTime = parser.NullColumnDate(item["created"]);
            trade.Price = parser.NullColumnDouble(item["price"]);
            trade.Num = parser.NullColumnInt(item["num"]);
            trade.TId = parser.NullColumnString(item["tid"]);
            trade.ShippingType = parser.NullColumnString(item["shipping_type"]);
            trade.AlipayNo = parser.NullColumnString(item["alipay_no"]);
            trade.Payment = parser.NullColumnDouble(item["payment"]);
            trade.Payment_org = parser.NullColumnDouble(item["payment_org"]);
            trade.Is_jzservice_order = parser.NullColumnString(item["is_jzservice_order"]);
            trade.DiscountFee = parser.NullColumnDouble(item["discount_fee"]);
            trade.AdjustFee = parser.NullColumnDouble(item["adjust_fee"]);
            trade.Status = parser.NullColumnString(item["status"]);
            trade.IsSellerRate = parser.NullColumnBool(item["seller_rate"]);
            trade.IsBuyerRate = parser.NullColumnBool(item["buyer_rate"]);
            trade.TradeMemo = parser.NullColumnString(item["trade_memo"]);
            trade.PayTime = parser.NullColumnDate(item["pay_time"]);
            trade.ModifyTime = parser.NullColumnDate(item["modified"]);
            trade.TotalFee = parser.NullColumnDouble(item["total_fee"]);
            trade.PostFee = parser.NullColumnDouble(item["post_fee"]);
            trade.BuyerAlipayNo = parser.NullColumnString(item["buyer_alipay_no"]);
            trade.ReceiverName = parser.NullColumnString(item["receiver_name"]);
            trade.ReceiverState = parser.NullColumnString(item["receiver_state"]);
            trade.ReceiverCity = parser.NullColumnString(item["receiver_city"]);
            trade.ReceiverDistrict = parser.NullColumnString(item["receiver_district"]);
            trade.ReceiverAddress = parser.NullColumnString(item["receiver_address"]);
            trade.ReceiverZip = parser.NullColumnString(item["receiver_zip"]);
            trade.ReceiverMobile = parser.NullColumnString(item["receiver_mobile"]);
            trade.ReceiverPhone = parser.NullColumnString(item["receiver_phone"]);
            trade.ConsignTime = parser.NullColumnDate(item["consign_time"]);
            trade.BuyerEmail = parser.NullColumnString(item["buyer_email"]);
            trade.CommissionFee = parser.NullColumnDouble(item["commission_fee"]);
            trade.SellerAlipayNo = parser.NullColumnString(item["seller_alipay_no"]);
            trade.SellerMobile = parser.NullColumnString(item["seller_mobile"]);
            trade.SellerPhone = parser.NullColumnString(item["seller_phone"]);
            trade.SellerName = parser.NullColumnString(item["seller_name"]);
            trade.SellerEmail = parser.NullColumnString(item["seller_email"]);
            trade.AvailableConfirmFee = parser.NullColumnDouble(item["available_confirm_fee"]);
            trade.HasPostFee = parser.NullColumnBool(item["has_post_fee"]);
            trade.ReceivedPayment = parser.NullColumnDouble(item["received_payment"]);
            trade.CodFee = parser.NullColumnDouble(item["cod_fee"]);
            trade.CodStatus = parser.NullColumnString(item["cod_status"]);
            trade.TimeoutActionTime = parser.NullColumnDate(item["timeout_action_time"]);
            trade.BuyerFlag = parser.NullColumnInt(item["buyer_flag"]);
            trade.SellerFlag = parser.NullColumnInt(item["seller_flag"]);
            trade.NumiId = parser.NullColumnLong(item["num_iid"]);
            trade.Promotion = parser.NullColumnString(item["promotion"]);
            trade.InvoiceName = parser.NullColumnString(item["invoice_name"]);
            trade.TradeFrom = parser.NullColumnString(item["trade_from"]);
            trade.AlipayURL = parser.NullColumnString(item["alipay_url"]);
            trade.Buyer_message = parser.NullColumnString(item["buyer_message"]);
            trade.Seller_Memo = parser.NullColumnString(item["seller_memo"]);
            trade.BuyerEmail = parser.NullColumnString(item["buyer_email"]);
            // IsCod is not nullable, so a null result from NullColumnBool becomes false.
            trade.IsCod = parser.NullColumnBool(item["iscod"]) ?? false;
            trade.BuyerPayMode = parser.NullColumnString(item["buyer_paymode"]);
            trade.SendID = parser.NullColumnString(item["send_id"]);
            trade.DeliveryTime = parser.NullColumnString(item["delivery_type"]);
            if (item["orders"] == null)
            {
                return trade;
            }
            var orderLst = item["orders"]["order"] as JArray;

            // Type, CreatedTime and TId must already be set above, because ConvertOrdersToList
            // copies them from the trade into every order line.
            var orders = ConvertOrdersToList(orderLst, trade);
            trade.orders = orders;
            // The trade-level logistics company and invoice number come from the first order line
            // only. Values on later lines are ignored, and on updates these fields are left unset.
            if (isNewInsert && orderLst.Count > 0)
            {
                var ord = orderLst[0];
                trade.LogisticsCompany = parser.NullColumnString(ord["logistics_company"]);
                trade.InvoiceNo = parser.NullColumnString(ord["invoice_no"]);
            }
            trade.PaymentCurrency = parser.NullColumnString(item["paymentcurrency"]);
            return trade;
        }

        /// <summary>
        /// Creates one WebOrder per element of orderLst, in array order; an empty array yields an
        /// empty list.
        /// </summary>
        private static List<WebOrder> ConvertOrdersToList(JArray orderLst, Trade trade)
        {
            List<WebOrder> orders = new List<WebOrder>();
            foreach (JToken i in orderLst)
            {
                WebOrder order = new WebOrder();
                order.IsGift = parser.NullColumnBool(i["is_gift"]);
                order.NumIId = parser.NullColumnString(i["num_iid"]);
                order.OuterIID = parser.NullColumnString(i["outer_iid"]);
                order.CId = parser.NullColumnInt(i["cid"]);
                order.TotalFee = parser.NullColumnDouble(i["total_fee"]);
                order.DiscountFee = parser.NullColumnDouble(i["discount_fee"]);
                order.AdjustFee = parser.NullColumnDouble(i["adjust_fee"]);
                order.Payment = parser.NullColumnDouble(i["payment"]);
                order.SkuId = parser.NullColumnString(i["sku_id"]);
                order.OuterSkuId = parser.NullColumnString(i["outer_sku_id"]);
                order.SkuProperties = parser.NullColumnString(i["sku_properties_name"]);
                order.ItemMealName = parser.NullColumnString(i["item_meal_name"]);
                order.Num = parser.NullColumnDouble(i["num"]);
                order.Title = parser.NullColumnString(i["title"]);
                order.Price = parser.NullColumnDouble(i["price"]);
                order.SellerNick = parser.NullColumnString(i["seller_nick"]);
                order.BuyerNick = parser.NullColumnString(i["buyer_nick"]);
                order.SellerType = parser.NullColumnString(i["seller_type"]);
                // The type and creation time are inherited from the parent trade rather than read
                // from the line's JSON.
                order.Type = trade.Type;
                order.CreatedTime = trade.CreatedTime;
                order.RefundStatus = parser.NullColumnString(i["refund_status"]);
                order.RefundID = parser.NullColumnLong(i["refund_id"]);
                order.OID = parser.NullColumnString(i["oid"]);
                order.Status = parser.NullColumnString(i["status"]);
                order.TimeoutAction = parser.NullColumnDate(i["timeout_action_time"]);
                order.IsBuyerRate = parser.NullColumnBool(i["buyer_rate"]);
                order.IsSellerRate = parser.NullColumnBool(i["seller_rate"]);
                order.ModifyTime = parser.NullColumnDate(i["modified"]);
                order.OverSold = parser.NullColumnBool(i["is_oversold"]);
                // TradeId ties each line back to its parent trade's tid.
                order.TradeId = trade.TId;
                order.MealId = parser.NullColumnString(i["item_meal_id"]);
                order.OrderFrom = parser.NullColumnString(i["order_from"]);
                // These three fields get non-null defaults (false or an empty string) when the
                // parser returns null, unlike the nullable fields above.
                order.IsShShip = parser.NullColumnBool(i["is_sh_ship"]) ?? false;
                order.Shipper = parser.NullColumnString(i["shipper"]) ?? "";
                order.StoreCode = parser.NullColumnString(i["store_code"]) ?? "";
                orders.Add(order);
            }
            return orders;
        }
    }
}
