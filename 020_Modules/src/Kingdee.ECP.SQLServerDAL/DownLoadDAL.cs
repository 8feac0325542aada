/*
 * Turns downloaded platform trades into ERP sale order data. It reserves order FIDs through a
 * stored procedure, sums trade and discount amounts over the trade's line items, and builds one
 * ERP order entry per line item. The entry builder looks up the ERP item through TradeDAL and
 * apportions freight and the whole-order discount by each line's share of the total. Missing
 * numeric fields on trades and lines count as 0 throughout.
 */
using System;
using System.Linq;
using Kingdee.ECP.Model;
using Kingdee.ECP.Resources;
using Kingdee.Utilities;

namespace Kingdee.ECP.SQLServerDAL
{
    /// <summary>
    /// 订单下载时的数据转换与取数
    /// </summary>
    public static class DownLoadDAL
    {
        public static Parser parser = new Parser();

        /// <summary>
        /// 预留count个网上订单FID（K3的GetICMaxNum），返回第一个
        /// </summary>
        public static int GetMaxWeb2ERPOrderFID(int count)
        {
            // The script declares @FID, lets GetICMaxNum fill it for IC_Web2ERPOrders with the
            // requested count, then selects it so that ExecuteScalar returns it.
            return Convert.ToInt32(MidData.ExecuteScalar(string.Format("DECLARE @FID INT\r\nEXEC GetICMaxNum 'IC_Web2ERPOrders',@FID OUTPUT,{0},16394\r\nSELECT @FID", count)));
        }

        /// <summary>
        /// 订单原始金额：各明细单价×数量之和
        /// </summary>
        public static double GetTradeAmount(Trade trade)
        {
            // Lines of 2×15.5 and 1×30 give 61. A line with no price or quantity adds 0, and a
            // trade with no lines gives 0.
            return trade.orders == null ? 0 : trade.orders.Sum(o => (o.Price ?? 0) * (o.Num ?? 0));
        }

        /// <summary>
        /// 订单折扣金额：明细优惠减调价，加整单优惠
        /// </summary>
        public static double GetTradeDiscountFee(Trade trade)
        {
            // Each line adds its discount and subtracts its adjustment, so a line with discount 5
            // and adjustment 2 adds 3. The trade-level discount is then added once.
            double entries = trade.orders == null ? 0 : trade.orders.Sum(o => (o.DiscountFee ?? 0) - (o.AdjustFee ?? 0));
            return entries + (trade.DiscountFee ?? 0);
        }

        /// <summary>
        /// 网上订单明细转为ERP订单分录：匹配物料（已有订单按原分录，再按商品对照表，再按商家编码），
        /// 金额按明细计算，运费和整单优惠按明细实收金额占订单总额的比例分摊（调用方再补齐尾差）
        /// </summary>
        public static WebSaleOrderEntry ConvertToWebSaleOrderEntry(TaskInfo task, WebShopInfo shopInfo, Trade trade, WebOrder order, int fid, string orderId,
            decimal totalFee, decimal discountFee, TradeDAL tradeDAL)
        {
            int unitId = 0;
            string barCode = string.Empty, itemName = string.Empty;
            // A trade flagged IsNewInsert skips the existing-order lookup, and a nonzero ID at any
            // step stops the later lookups. Only the later two lookups fill unitId and barCode, so
            // an item found from an existing order keeps unit 0 and an empty bar code.
            int itemId = trade.IsNewInsert ? 0 : tradeDAL.GetItemByExistsOrder(order, ref itemName);
            if (itemId == 0)
                itemId = tradeDAL.GetMaterielItemID(order, task, shopInfo, ref unitId, ref barCode, ref itemName);
            if (itemId == 0)
                itemId = tradeDAL.GetMaterielItemIDByOuterID(order, task, shopInfo, ref unitId, ref barCode, ref itemName);
            // The line amount after discount is quantity×price minus the line discount plus the
            // adjustment; for example, 2×50 − 10 + 4 = 94. This value is also the weight for
            // sharing freight and discount below.
            decimal afterAmount = Convert.ToDecimal((order.Num ?? 0) * (order.Price ?? 0) - (order.DiscountFee ?? 0) + (order.AdjustFee ?? 0));
            // An empty SKU becomes "0" and a null refund ID becomes an empty string. FDiscountFee
            // stores the discount minus the adjustment, the same per-line figure that
            // GetTradeDiscountFee sums.
            WebSaleOrderEntry entry = new WebSaleOrderEntry
            {
                FID = fid,
                FIndex = order.Index,
                FSiteOrderID = trade.TId,
                FOrderID = orderId,
                FChildOrderID = order.OID,
                FItemID = itemId,
                FUnitID = unitId,
                FBarCode = barCode,
                FItemName = itemName,
                FQuantity = Convert.ToDecimal(order.Num ?? 0),
                FPrice = Convert.ToDecimal(order.Price ?? 0),
                FAmount = Convert.ToDecimal((order.Num ?? 0) * (order.Price ?? 0)),
                FDiscountFee = Convert.ToDecimal((order.DiscountFee ?? 0) - (order.AdjustFee ?? 0)),
                FAfterDiscountAmount = afterAmount,
                FStockID = shopInfo.StockID,
                FStatus = order.Status,
                FNumID = order.NumIId,
                FSKUID = string.IsNullOrEmpty(order.SkuId) ? "0" : order.SkuId,
                FMealName = order.ItemMealName,
                FRefundStatus = ConvertRefundStatusToERP(order.RefundStatus),
                FRefundID = order.RefundID == null ? string.Empty : order.RefundID.ToString(),
                FInvoiceName = trade.InvoiceName
            };
            // When totalFee is 0 the freight and whole-order discount shares stay unset, which
            // avoids dividing by zero. For example, freight 10, line amount 30 and total 120 give
            // 10×30/120 = 2.50. Rounding each line to 2 places can leave a cent over or under in
            // the sum.
            if (totalFee != 0)
            {
                entry.FBuyerFreight = Math.Round(Convert.ToDecimal(trade.PostFee ?? 0) * afterAmount / totalFee, 2);
                entry.FEntryBillDiscountFee = Math.Round(Convert.ToDecimal(trade.DiscountFee ?? 0) * afterAmount / totalFee, 2);
            }
            return entry;
        }

        /// <summary>
        /// 网上退款状态转为ERP退款状态（TAORefundStatus的值，未知为0）
        /// </summary>
        public static int ConvertRefundStatusToERP(string status)
        {
            TAORefundStatus refundStatus;
            // An unknown, empty or null status fails to parse and yields 0. Text naming a
            // TAORefundStatus member, or numeric text, yields that numeric value.
            return Enum.TryParse(status, out refundStatus) ? (int)refundStatus : 0;
        }
    }
}
