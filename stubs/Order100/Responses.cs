// Stand-in for the Kingdee Order100 client SDK: Kingdee.Order100.SDK.Response, the answers the callers read.
// Plain data, filled from the answer by ResponseReader.
using System.Collections.Generic;
using Kingdee.Order100.SDK.Model;

namespace Kingdee.Order100.SDK.Response
{
    public class PubResponse : KisResponse
    {
        public string result { get; set; }
        public bool IsSuccess { get; set; }
    }

    public class TradesSoldGetResponse : KisResponse
    {
        public long TotalResults { get; set; }
        public bool HasNext { get; set; }
        public string NextToken { get; set; }
        public List<Trade> Trades { get; set; }
    }

    public class TradesSoldIncrementGetResponse : TradesSoldGetResponse { }

    public class TradeResponse : KisResponse
    {
        [Newtonsoft.Json.JsonProperty("trade")]
        public Trade tradeReturn { get; set; }
    }

    public class TradeRemarkGetReponse : KisResponse
    {
        public int TotalResults { get; set; }
        public List<TradeRemark> RemarkLists { get; set; }
    }

    public class TradePayItemResponse : KisResponse
    {
        public bool HasNext { get; set; }
        public List<TradePayItem> TradePayItems { get; set; }
    }

    public class GenerateReportResponse : KisResponse
    {
        public string MarketPlaceId { get; set; }
        public string StartDate { get; set; }
        public string Content { get; set; }
    }

    public class ListInboundShipmentResponse : KisResponse
    {
        public List<ListShipment> ListShipments { get; set; }
    }

    public class ShopTokenGetResponse : KisResponse
    {
        public string Appkey { get; set; }
        public string Appscrt { get; set; }
    }

    public class LogisticsOnlineSendResponse : KisResponse
    {
        public Shipping Shipping { get; set; }
    }

    public class LogisticsOfflineSendResponse : LogisticsOnlineSendResponse { }
    public class LogisticsDummySendResponse : LogisticsOnlineSendResponse { }

    public class LogisticsBatchSendResponse : KisResponse
    {
        public List<Shipping> Shipping { get; set; }
    }

    public class OrderJZpartnerQueryResponse : KisResponse
    {
        public string IsSuccess { get; set; }
        public string ResultInfo { get; set; }
        public List<JzPartnerItem> InstallList { get; set; }
        public List<JzPartnerItem> ServerList { get; set; }
    }

    public class LogisticsCompaniesGetResponse : KisResponse
    {
        public List<LogisticsCompany> LogisticsCompanies { get; set; }
    }

    public class LogisticsTraceSearchResponse : KisResponse
    {
        public string Tid { get; set; }
        public string CompanyName { get; set; }
        public string OutSid { get; set; }
        public string Status { get; set; }
        public List<TransitStepInfo> TraceList { get; set; }
    }

    public class LogisticsAddressSearchResponse : KisResponse
    {
        public List<AddressResult> Addresses { get; set; }
    }

    public class AreasGetResponse : KisResponse
    {
        public List<Area> Areas { get; set; }
    }

    public class RefundGetResponse : KisResponse
    {
        public Refund Refund { get; set; }
    }

    public class RefundRefuseResponse : RefundGetResponse { }

    public class RefundsGetResponse : KisResponse
    {
        public List<Refund> Refunds { get; set; }
        public bool HasNext { get; set; }
    }

    public class RpRefundsAgreeResponse : KisResponse
    {
        public string MsgCode { get; set; }
        public string Message { get; set; }
        public List<RpRefundResult> Results { get; set; }
    }

    public class TmallEaiOrderRefundGetResponse : KisResponse
    {
        public RefundBill RefundBill { get; set; }
    }

    public class TmallEaiOrderRefundAgreeResponse : KisResponse
    {
        public List<TmallRefundResult> ResultList { get; set; }
    }

    public class ItemsOnsaleGetResponse : KisResponse
    {
        public List<Item> Items { get; set; }   // read by reflection (015 KOGoodsConverter.ConvertGoodsSummaryList)
        public long TotalResults { get; set; }
        public string NextToken { get; set; }
    }

    public class ItemsInventoryGetResponse : KisResponse
    {
        public List<Item> Items { get; set; }
        public bool HasNext { get; set; }
    }

    public class ItemGetResponse : KisResponse
    {
        public Item Item { get; set; }
    }

    public class ItemCatsGetResponse : KisResponse
    {
        public List<ItemCat> ItemCats { get; set; }
    }

    public class ItempropsGetResponse : KisResponse
    {
        public List<ItemProp> ItemProps { get; set; }
    }

    public class ItempropvaluesGetResponse : KisResponse
    {
        public List<PropValue> PropValues { get; set; }
    }

    public class ItemSkusGetResponse : KisResponse
    {
        public List<Sku> Skus { get; set; }
    }

    public class SkusQuantityUpdateResponse : KisResponse
    {
        public List<ItemsUpdateNum> Item { get; set; }
    }

    public class BillAccountsGetResponse : KisResponse
    {
        public List<Account> Accounts { get; set; }
    }

    public class BillBillsGetResponse : KisResponse
    {
        public List<Bill> Bills { get; set; }
        public bool HasNext { get; set; }
    }

    public class BillBookBillsGetResponse : KisResponse
    {
        public List<BookBill> Bills { get; set; }
        public bool HasNext { get; set; }
    }

    public class AlipayUserAccountReportGetResponse : KisResponse
    {
        public List<AccountReport> Alipay_Records { get; set; }
        public int TotalPages { get; set; }
    }

    public class AlipayUserAccountGetResponse : KisResponse
    {
        public AlipayAccount AlipayAccount { get; set; }
    }

    public class AlipayTopatsUserAccountreportGetResponse : KisResponse
    {
        public AsynService.Task Task { get; set; }
    }

    public class TopatsResultGetResponse : AlipayTopatsUserAccountreportGetResponse { }

    public class NetShopResponse : KisResponse
    {
        public List<NetShop> NetShops { get; set; }
    }

    public class NetTPLResponse : KisResponse
    {
        [Newtonsoft.Json.JsonProperty("net_tpls")]
        public List<NetTPL> NetTPLs { get; set; }
    }

    public class RpReturngoodsAgreeResponse : KisResponse { }
    public class ItemOuterIdUpdateResponse : KisResponse { }
    public class ItemQuantityUpdateResponse : KisResponse { }
    public class UserSellerGetResponse : KisResponse { }
    public class TmallMeiCrmCallBackPointChangeResponse : KisResponse { }
    public class TmallMeiCrmTaskInfoResponse : KisResponse { }
    public class TmallMeiCrmUpdateTaskInfoResponse : KisResponse { }
    public class TmallCrmShopInfoResponse : KisResponse { }
    public class TmallMeiCrmVIPLeverInfoResponse : KisResponse { }
    public class CloundMemberBatchUploadResponse : KisResponse { }
    public class CloundMemberSynchPointResponse : KisResponse { }
    public class CloundMemberSynchCardsResponse : KisResponse { }
    public class CloundMemberSynchBasisInfoResponse : KisResponse { }
    public class WaybillGetResponse : KisResponse { }
    public class WaybillUpdateResponse : KisResponse { }
    public class WaybillSearchResponse : KisResponse { }
    public class EtmsWayBillCodeGetResponse : KisResponse { }
    public class EtmsRangeCheckResponse : KisResponse { }
    public class EtmsBuyOrderPrintDataGetResponse : KisResponse { }
    public class EtmsWayBillSendResponse : KisResponse { }
    public class LogisticsAddressReachableResponse : KisResponse { }
    public class TaobaoWlbWaybillIGetResponse : KisResponse { }
    public class TaobaoWlbWaybillICancelResponse : KisResponse { }
    public class TaobaoWlbWaybillIPrintResponse : KisResponse { }
    public class TaobaoWlbWaybillIQuerydetailResponse : KisResponse { }
    public class TaobaoWlbWaybillIProductResponse : KisResponse { }
    public class TaobaoWlbWaybillISearchResponse : KisResponse { }
    public class TaobaoWlbWayBillIFullupdateResponse : KisResponse { }
    public class TaobaoWlbWayBillShengXianCreateResponse : KisResponse { }
    public class TaobaoWlbWayBillShengXianGetResponse : KisResponse { }
    public class TaobaoWlbWayBillShengXianConfirmResponse : KisResponse { }

    public class TplResponse : KisResponse
    {
        public string Remark { get; set; }
    }

    public class TplInventoryQueryResponse : TplResponse
    {
        public int Result { get; set; }
        public int Total_Page { get; set; }
        public List<TPLInventoryQueryItem> InventoryQueryItem { get; set; }
    }

    public class TplItemsUploadResponse : TplResponse
    {
        public int Result { get; set; }
        public List<TPLUploadItem> UploadItems { get; set; }
    }

    public class TplSailOrderBatchUploadResponse : TplResponse
    {
        public int Result { get; set; }
        public List<TPLUploadOrder> UploadOrders { get; set; }
    }

    public class TplSailOrderQueryResponse : TplResponse
    {
        public int Result { get; set; }
        public string Orderid { get; set; }
        public string Waybill_no { get; set; }
        public string ExpressCode { get; set; }
        public string Weight { get; set; }
        public List<TplStockout> OrderLines { get; set; }
        public List<TplSailOrderStatus> DetailList { get; set; }
    }

    public class TplSailOrderDetailResponse : TplResponse
    {
        public string Erp_Order { get; set; }
        public string Carrier { get; set; }
        public List<TPLSailOrderContainerItem> ContainerList { get; set; }
    }

    public class TplSailOrderCancelResponse : TplResponse
    {
        public string Result { get; set; }
        public string Orderid { get; set; }
    }

    public class TplPurchaseOrderUploadResponse : TplResponse
    {
        public int Result { get; set; }
        public string Orderid { get; set; }
    }

    public class TplPurchaseOrderQueryResponse : TplResponse
    {
        public int Result { get; set; }
        public string Orderid { get; set; }
        public string Close_Date { get; set; }
        public List<TPLQueryPurchaseOrder> DetailList { get; set; }
    }

    public class TplPurchaseOrderCancelResponse : TplSailOrderCancelResponse { }
    public class TplReturnorderCancelResponse : TplSailOrderCancelResponse { }

    public class TplReturnOrderUploadResponse : TplResponse
    {
        public int Result { get; set; }
        public string OrderCode { get; set; }
        public string ReturnOrderId { get; set; }
    }

    public class TplReturnOrderQueryResponse : TplReturnOrderUploadResponse
    {
        public string OrderConfirmTime { get; set; }
        public string OutBizCode { get; set; }
        public List<TplStockout> OrderLines { get; set; }
    }

    public class TplStockoutUploadResponse : TplResponse
    {
        public int Result { get; set; }
        public string DeliveryCode { get; set; }
    }

    public class TplStockoutQueryResponse : TplStockoutUploadResponse
    {
        public string OrderConfirmTime { get; set; }
        public List<TplStockout> OrderLines { get; set; }
    }

    public class TplStockoutCancelResponse : TplResponse
    {
        public string Result { get; set; }
        public string DeliveryCode { get; set; }
    }

    public class TplVendorUploadResponse : TplResponse
    {
        public string Result { get; set; }
    }
}
