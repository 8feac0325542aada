// Stand-in for the Kingdee Order100 client SDK: Kingdee.Order100.SDK.Model, the data the answers carry (plain data).
using System.Collections.Generic;

namespace Kingdee.Order100.SDK.Model
{
    public class Trade
    {
        public string AlipayNo { get; set; }
        public string AlipayUrl { get; set; }
        public string BuyerAlipayNo { get; set; }
        public string BuyerEmail { get; set; }
        public string BuyerMessage { get; set; }
        public string AdjustFee { get; set; }
        public string AvailableConfirmFee { get; set; }
        public string BuyerCodFee { get; set; }
        public string Tid { get; set; }
        public string Status { get; set; }
        public string Modified { get; set; }
    }

    public class Refund
    {
        public string RefundId { get; set; }
        public string Tid { get; set; }
        public string Oid { get; set; }
        public string Status { get; set; }
        public string OrderStatus { get; set; }
        public string RefundPhase { get; set; }
        public string Reason { get; set; }
        public string Desc { get; set; }
        public string GoodReturnTime { get; set; }
        public string Created { get; set; }
        public string Modified { get; set; }
        public string BuyerNick { get; set; }
        public string CompanyName { get; set; }
        public string Sid { get; set; }
        public string Address { get; set; }
        public string GoodStatus { get; set; }
        public string Payment { get; set; }
        public string Price { get; set; }
        public string RefundFee { get; set; }
        public string CsStatus { get; set; }
        public bool HasGoodReturn { get; set; }
        public long AdvanceStatus { get; set; }
        public long RefundVersion { get; set; }
        public long Num { get; set; }
        public string NumIid { get; set; }
        public RefundRemindTimeout RefundRemindTimeout { get; set; }
    }

    public class RefundRemindTimeout
    {
        public string Timeout { get; set; }
    }

    public class Item
    {
        public string NumIid { get; set; }
        public string Title { get; set; }
        public string Nick { get; set; }
        public string Type { get; set; }
        public string ApproveStatus { get; set; }
        public string Desc { get; set; }
        public string DetailUrl { get; set; }
        public string FreightPayer { get; set; }
        public string Increment { get; set; }
        public string InputPids { get; set; }
        public string InputStr { get; set; }
        public string OuterId { get; set; }
        public string PicUrl { get; set; }
        public string PropertyAlias { get; set; }
        public string Props { get; set; }
        public string PropsName { get; set; }
        public string SellerCids { get; set; }
        public string StuffStatus { get; set; }
        public string Price { get; set; }
        public string PostFee { get; set; }
        public string ExpressFee { get; set; }
        public string EmsFee { get; set; }
        public string Num { get; set; }
        public string ListTime { get; set; }
        public string DelistTime { get; set; }
        public string Modified { get; set; }
        public long Cid { get; set; }
        public long AuctionPoint { get; set; }
        public long PostageId { get; set; }
        public long ProductId { get; set; }
        public long ValidThru { get; set; }
        public bool HasDiscount { get; set; }
        public bool HasInvoice { get; set; }
        public bool HasShowcase { get; set; }
        public bool HasWarranty { get; set; }
        public bool IsEx { get; set; }
        public bool IsTaobao { get; set; }
        public bool IsVirtual { get; set; }
        public List<Sku> Skus { get; set; }
    }

    public class Sku
    {
        public string SkuId { get; set; }
        public string NumIid { get; set; }
        public string Iid { get; set; }
        public string OuterId { get; set; }
        public string Price { get; set; }
        public string Properties { get; set; }
        public string PropertiesName { get; set; }
        public string Status { get; set; }
        public string Created { get; set; }
        public string Modified { get; set; }
        public long Quantity { get; set; }
    }

    public class ItemCat
    {
        public long Cid { get; set; }
        public string Name { get; set; }
    }

    public class ShopCat
    {
        public long Cid { get; set; }
        public string Name { get; set; }
    }

    public class ItemProp
    {
        public string Name { get; set; }
        public long Cid { get; set; }
        public long Pid { get; set; }
    }

    public class PropValue
    {
        public long Cid { get; set; }
        public long Pid { get; set; }
        public long Vid { get; set; }
        public long SortOrder { get; set; }
        public string Name { get; set; }
        public string NameAlias { get; set; }
        public string PropName { get; set; }
        public string Status { get; set; }
        public string ModifiedTime { get; set; }
        public string ModifiedType { get; set; }
        public bool IsParent { get; set; }
    }

    public class LogisticsCompany
    {
        public long Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string RegMailNo { get; set; }
    }

    public class TransitStepInfo
    {
        public string StatusTime { get; set; }
        public string StatusDesc { get; set; }
    }

    public class Shipping
    {
        public bool IsSuccess { get; set; }
        public string Tid { get; set; }
        public string OutSid { get; set; }
        public string SendMsg { get; set; }
    }

    public class ListShipment
    {
        public string ShipmentId { get; set; }
        public string ShipmentStatus { get; set; }
    }

    public class AddressResult
    {
        public long ContactId { get; set; }
        public string ContactName { get; set; }
        public string Addr { get; set; }
        public string ZipCode { get; set; }
        public string Phone { get; set; }
        public string MobilePhone { get; set; }
        public string Province { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string SellerCompany { get; set; }
        public string Memo { get; set; }
        public bool GetDef { get; set; }
        public bool SendDef { get; set; }
        public bool CancelDef { get; set; }
    }

    public class TaobaoShipFreshWayBill
    {
        public string DeliveryName { get; set; }
        public string SendAddr { get; set; }
        public string Tel { get; set; }
        public string WangwangId { get; set; }
    }

    public class Area
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public long ParentId { get; set; }
        public long Type { get; set; }
        public string Zip { get; set; }
    }

    public class Account
    {
        public long AccountId { get; set; }
        public long AccountType { get; set; }
        public long RelatedOrder { get; set; }
        public string AccountCode { get; set; }
        public string AccountName { get; set; }
        public string GmtCreate { get; set; }
        public string GmtModified { get; set; }
    }

    public class Bill
    {
        public long Bid { get; set; }
        public long AccountId { get; set; }
        public long TradeId { get; set; }
        public long OrderId { get; set; }
        public long NumIid { get; set; }
        public long TotalAmount { get; set; }
        public long Amount { get; set; }
        public string BookTime { get; set; }
        public string BizTime { get; set; }
        public string PayTime { get; set; }
        public string AlipayMail { get; set; }
        public string ObjAlipayMail { get; set; }
        public string ObjAlipayId { get; set; }
        public string AlipayOutno { get; set; }
        public string AlipayNotice { get; set; }
        public long Status { get; set; }
        public string GmtCreate { get; set; }
        public string GmtModified { get; set; }
        public string AlipayId { get; set; }
        public string AlipayNo { get; set; }
    }

    public class BookBill
    {
        public long Bid { get; set; }
        public long AccountId { get; set; }
        public string JournalType { get; set; }
        public long Amount { get; set; }
        public string BookTime { get; set; }
        public string Description { get; set; }
        public string GmtCreate { get; set; }
        public string TaobaoAlipayId { get; set; }
        public string OtherAlipayId { get; set; }
    }

    public class AccountReport
    {
        public string Balance { get; set; }
        public string In_Amount { get; set; }
        public string Out_Amount { get; set; }
        public string Create_Time { get; set; }
        public string Alipay_Order_No { get; set; }
        public string Merchant_Order_No { get; set; }
        public string Business_Type { get; set; }
        public string Self_User_Id { get; set; }
        public string Opt_User_Id { get; set; }
        public string Type { get; set; }
        public string Memo { get; set; }
    }

    public class TradePayItem { }

    public class ItemsUpdateNum
    {
        public string NumIid { get; set; }
        public string SkuId { get; set; }
        public string ErrorMsg { get; set; }
        public bool IsError { get; set; }
    }

    public class NetShop
    {
        public long fid { get; set; }
        public string fshopName { get; set; }
        public string fguid { get; set; }
        public string fnick { get; set; }
        public string ftypenamezhcn { get; set; }
        public string OtherValue { get; set; }
        public string fshopTypeName { get; set; }
    }

    public class NetTPL
    {
        public long fid { get; set; }
        public string ftplName { get; set; }
        public string fwareHouse { get; set; }
        public string fguid { get; set; }
        public string ftplTypeName { get; set; }
        public string ftplStatus { get; set; }
        public int ftplType { get; set; }
    }

    public class TplStockout
    {
        public string OrderLineNo { get; set; }
        public string Sku_no { get; set; }
        public string Qty { get; set; }
        public string Defective_Qty { get; set; }
        public string Lot { get; set; }
        public string Expiration_date { get; set; }
        public string ProductDate { get; set; }
        public string Status { get; set; }
        public List<StockBatch> StockBatchs { get; set; }
    }

    public class StockBatch
    {
        public string BatchCode { get; set; }
        public string Qty { get; set; }
        public string Defective_Qty { get; set; }
        public string ExpireDate { get; set; }
        public string ProductDate { get; set; }
        public string Status { get; set; }
    }

    public class TPLQueryPurchaseOrder
    {
        public string Sku_no { get; set; }
        public string Erp_order_line_num { get; set; }
        public string Qty { get; set; }
        public string Defective_Qty { get; set; }
        public string Lot { get; set; }
        public string Expiration_date { get; set; }
        public string ProductDate { get; set; }
        public string Status { get; set; }
        public string ID { get; set; }
        public string Inventory_sts { get; set; }
        public string Vendor { get; set; }
        public List<string> SerialNumberList { get; set; }
        public List<StockBatch> StockBatchs { get; set; }
    }

    public class TPLInventoryQueryItem
    {
        public string Sku_No { get; set; }
        public string Inventory_Sts { get; set; }
        public string Total_Stock { get; set; }
        public string Expiration_Date { get; set; }
        public string On_hand_Stock { get; set; }
        public string Available_Stock { get; set; }
        public string Defective_Qty { get; set; }
    }

    public class TPLUploadItem
    {
        public string ItemID { get; set; }
        public string Remark { get; set; }
        public string ID { get; set; }
    }

    public class TPLUploadOrder
    {
        public string Erp_order { get; set; }
        public string Remark { get; set; }
        public string DeliveryOrderId { get; set; }
    }

    public class TPLSailOrderContainerItem
    {
        public string Container_id { get; set; }
        public string Item { get; set; }
        public string Lot { get; set; }
        public string SerialNumberList { get; set; }
        public string Weight { get; set; }
    }

    public class AlipayAccount
    {
        public string AlipayUserId { get; set; }
        public string AvailableAmount { get; set; }
        public string FreezeAmount { get; set; }
        public string TotalAmount { get; set; }
    }

    public class RefundBill
    {
        public long RefundId { get; set; }
        public long RefundFee { get; set; }
        public long RefundVersion { get; set; }
        public string RefundPhase { get; set; }
        public string RefundType { get; set; }
        public string Status { get; set; }
        public string TradeStatus { get; set; }
        public string Tid { get; set; }
        public List<RefundTag> TagList { get; set; }
    }

    public class RefundTag
    {
        public string TagKey { get; set; }
        public string TagName { get; set; }
    }

    public class RpRefundResult
    {
        public string RefundId { get; set; }
        public bool Succ { get; set; }
        public string Message { get; set; }
    }

    public class TmallRefundResult
    {
        public bool IsSuccess { get; set; }
        public long RefundId { get; set; }
        public string Message { get; set; }
    }

    public class JzPartnerItem
    {
        public string TpCode { get; set; }
        public string TpName { get; set; }
        public string IsVirtualTp { get; set; }
        public string ServiceType { get; set; }
    }

    public class TradeRemark
    {
        public string Tid { get; set; }
        public string Remark { get; set; }
        public string Flag { get; set; }
    }

    public class TplSailOrderStatus
    {
        public string Status { get; set; }
    }
}
