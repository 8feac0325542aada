/*
 * Plain records for shop finance data: bill details, virtual account book entries, Alipay trade
 * entries, Alipay account balances and Alipay trade records. Each one implements IDataSource and
 * carries the shop type, shop FID and shop ID. They hold no logic, so values keep exactly the
 * types and text they are given.
 */
using System;
using Kingdee.ECP.Resources;

namespace Kingdee.ECP.Model
{
    /// <summary>
    /// 淘宝账单明细（IC_WebBill）
    /// </summary>
    public class WebBill : IDataSource
    {
        public ShopType WebShopType { set; get; }
        public long WebShopFID { set; get; }
        public string WebshopID { set; get; }
        public string Bid { set; get; }
        public long AccountId { set; get; }
        public long TradeId { set; get; }
        public long OrderId { set; get; }
        public long NumIid { set; get; }
        /// <summary>
        /// TotalAmount and Amount are whole numbers (long) here, unlike the double amounts of
        /// AlipayTradeBill, so they cannot hold fractional values.
        /// </summary>
        public long TotalAmount { set; get; }
        public long Amount { set; get; }
        public long Status { set; get; }
        /// <summary>
        /// All times in this record are kept as strings; nothing here parses them.
        /// </summary>
        public string BookTime { set; get; }
        public string BizTime { set; get; }
        public string PayTime { set; get; }
        public string GmtCreate { set; get; }
        public string GmtModified { set; get; }
        public string AlipayId { set; get; }
        public string AlipayMail { set; get; }
        public string AlipayNo { set; get; }
        public string AlipayNotice { set; get; }
        public string AlipayOutno { set; get; }
        public string ObjAlipayId { set; get; }
        public string ObjAlipayMail { set; get; }
    }

    /// <summary>
    /// 虚拟账户明细（IC_WebAccountBookBill）
    /// </summary>
    public class WebBookBill : IDataSource
    {
        public ShopType WebShopType { set; get; }
        public long WebShopFID { set; get; }
        public string WebshopID { set; get; }
        /// <summary>
        /// Bid is a long here but a string in WebBill, so the same name is not interchangeable
        /// between the two records.
        /// </summary>
        public long Bid { set; get; }
        public long AccountId { set; get; }
        public long Amount { set; get; }
        public string JournalType { set; get; }
        public string BookTime { set; get; }
        public string GmtCreate { set; get; }
        public string Description { set; get; }
        public string TaobaoAlipayId { set; get; }
        public string OtherAlipayId { set; get; }
    }

    /// <summary>
    /// 支付宝账务明细（IC_AlipayTradeBill）
    /// </summary>
    public class AlipayTradeBill : IDataSource
    {
        public ShopType WebShopType { set; get; }
        public long WebShopFID { set; get; }
        public string WebshopID { set; get; }
        public string AlipayOrderNo { set; get; }
        public string MerchantOrderNo { set; get; }
        public string Type { set; get; }
        public string BusinessType { set; get; }
        public string SelfUserID { set; get; }
        public string OptUserID { set; get; }
        public string Memo { set; get; }
        /// <summary>
        /// Balance and the in and out amounts are doubles, and CreateTime is a real DateTime rather
        /// than text as in the other bills.
        /// </summary>
        public double Balance { set; get; }
        public double InAmount { set; get; }
        public double OutAmount { set; get; }
        public DateTime CreateTime { set; get; }
    }
}

namespace Kingdee.ECP.Model.Finance
{
    /// <summary>
    /// 支付宝账户余额
    /// </summary>
    public class AlipayBalance : IDataSource
    {
        public ShopType WebShopType { set; get; }
        public long WebShopFID { set; get; }
        public string WebshopID { set; get; }
        /// <summary>
        /// All balance figures are strings. TaoBaoDAL.SaveAlipayBalance writes them into
        /// IC_AlipayBalance as quoted text without converting them.
        /// </summary>
        public string Alipay_user_id { set; get; }
        public string Alipay_freeze_amount { set; get; }
        public string Alipay_total_amount { set; get; }
        public string Alipay_available_amount { set; get; }
    }

    /// <summary>
    /// 支付宝交易记录
    /// </summary>
    public class AlipayTradeRecord : IDataSource
    {
        /// <summary>
        /// Carries only the shop identity fields required by IDataSource.
        /// </summary>
        public ShopType WebShopType { set; get; }
        public long WebShopFID { set; get; }
        public string WebshopID { set; get; }
    }
}
