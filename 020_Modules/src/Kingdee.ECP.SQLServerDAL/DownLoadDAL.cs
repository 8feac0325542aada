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
            return Convert.ToInt32(MidData.ExecuteScalar(string.Format("DECLARE @FID INT\r\nEXEC GetICMaxNum 'IC_Web2ERPOrders',@FID OUTPUT,{0},16394\r\nSELECT @FID", count)));
        }

        /// <summary>
        /// 订单原始金额：各明细单价×数量之和
        /// </summary>
        public static double GetTradeAmount(Trade trade)
        {
            return trade.orders == null ? 0 : trade.orders.Sum(o => (o.Price ?? 0) * (o.Num ?? 0));
        }

        /// <summary>
        /// 订单折扣金额：明细优惠减调价，加整单优惠
        /// </summary>
        public static double GetTradeDiscountFee(Trade trade)
        {
            double entries = trade.orders == null ? 0 : trade.orders.Sum(o => (o.DiscountFee ?? 0) - (o.AdjustFee ?? 0));
            return entries + (trade.DiscountFee ?? 0);
        }

        /// <summary>
        /// 网上退款状态转为ERP退款状态（TAORefundStatus的值，未知为0）
        /// </summary>
        public static int ConvertRefundStatusToERP(string status)
        {
            TAORefundStatus refundStatus;
            return Enum.TryParse(status, out refundStatus) ? (int)refundStatus : 0;
        }
    }
}
