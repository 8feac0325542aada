// Stand-in for the Kingdee Order100 client SDK: Kingdee.Order100.SDK.Request, the request types the callers build.
// Plain data: the client sends each public property as a form field (snake_case name), see KisRequestBase.
using System;
using Kingdee.Order100.SDK.Response;
using Kingdee.Order100.SDK.Unit;

namespace Kingdee.Order100.SDK.Request
{
    public class PubRequest : KisRequestBase<PubResponse>
    {
        public string APIName { get; set; }
        public override string GetApiName() { return APIName; }
    }

    public class TradesSoldGetRequest : KisRequestBase<TradesSoldGetResponse>
    {
        public int PageNo { get; set; }
        public int PageSize { get; set; }
        public bool UseHasNext { get; set; }
        public DateTime? StartCreated { get; set; }
        public DateTime? EndCreated { get; set; }
        public string Status { get; set; }
        public int DateType { get; set; }
        public string NextToken { get; set; }
    }

    public class TradesSoldIncrementGetRequest : KisRequestBase<TradesSoldIncrementGetResponse>
    {
        public bool UseHasNext { get; set; }
        public DateTime? StartModified { get; set; }
        public DateTime? EndModified { get; set; }
        public int PageSize { get; set; }
        public int PageNo { get; set; }
        public string Status { get; set; }
        public string NextToken { get; set; }
        public string Tids { get; set; }
    }

    public class TradeRequest : KisRequestBase<TradeResponse>
    {
        public string fields { get; set; }
        public string tid { get; set; }
    }

    public class TradeMemoUpdateRequest : KisRequestBase<TradeResponse>
    {
        public string flag { get; set; }
        public string memo { get; set; }
        public string tid { get; set; }
    }

    public class TradeRemarkGetRequest : KisRequestBase<TradeRemarkGetReponse>
    {
        public int Page { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public int SortTime { get; set; }
    }

    public class TradePayItemRequest : KisRequestBase<TradePayItemResponse>
    {
        public int PageNo { get; set; }
        public int PageSize { get; set; }
        public bool UseHasNext { get; set; }
    }

    public class GenerateReportRequest : KisRequestBase<GenerateReportResponse>
    {
        public string reporttype { get; set; }
        public string startdate { get; set; }
    }

    public class ListInboundShipmentRequest : KisRequestBase<ListInboundShipmentResponse>
    {
        public string ShipmentStatusList { get; set; }
        public string ShipmentIdList { get; set; }
    }

    public class ShopTokenGetRequest : KisRequestBase<ShopTokenGetResponse> { }

    public class LogisticsOnlineSendRequest : KisRequestBase<LogisticsOnlineSendResponse>
    {
        public string Tid { get; set; }
        public string CompanyCode { get; set; }
        public string OutSid { get; set; }
        public string SubTid { get; set; }
        public long IsSplit { get; set; }
    }

    public class LogisticsOfflineSendRequest : KisRequestBase<LogisticsOfflineSendResponse>
    {
        public string Tid { get; set; }
        public string CompanyCode { get; set; }
        public string OutSid { get; set; }
        public string SubTid { get; set; }
        public string Trade_no { get; set; }
        public short IsSplit { get; set; }
    }

    public class LogisticsOfflineSendWithUploadFileRequest : KisRequestBase<LogisticsOfflineSendResponse>
    {
        public string FeedType { get; set; }
        public string Tid { get; set; }
        public string CompanyCode { get; set; }
        public string OutSid { get; set; }
        public FileItem FeedContent { get; set; }
    }

    public class LogisticsDummySendRequest : KisRequestBase<LogisticsDummySendResponse>
    {
        public string SellerIp { get; set; }
        public string Tid { get; set; }
        public string DeliveryName { get; set; }
        public string DeliveryPhone { get; set; }
        public string SubTid { get; set; }
    }

    public class LogisticsBatchSendRequest : KisRequestBase<LogisticsBatchSendResponse>
    {
        public string Content { get; set; }
    }

    public class OrderJZwithinsConsignRequest : KisRequestBase<LogisticsOfflineSendResponse>
    {
        public string Tid { get; set; }
        public string TmsPartner { get; set; }
        public string JZConsignArgs { get; set; }
        public string InsPartner { get; set; }
    }

    public class OrderJZpartnerQueryRequest : KisRequestBase<OrderJZpartnerQueryResponse>
    {
        public string TaobaoTradeID { get; set; }
        public string ServiceType { get; set; }
    }

    public class LogisticsCompaniesGetRequest : KisRequestBase<LogisticsCompaniesGetResponse> { }

    public class LogisticsTraceSearchRequest : KisRequestBase<LogisticsTraceSearchResponse>
    {
        public long TradeID { get; set; }
        public string SellerNick { get; set; }
    }

    public class LogisticsAddressSearchRequest : KisRequestBase<LogisticsAddressSearchResponse>
    {
        public string Rdef { get; set; }
    }

    public class LogisticsAddressReachableRequest : KisRequestBase<LogisticsAddressReachableResponse>
    {
        public string partner_ids { get; set; }
        public string area_code { get; set; }
        public string address { get; set; }
        public string source_area_code { get; set; }
        public int service_type { get; set; }
    }

    public class WaybillGetRequest : KisRequestBase<WaybillGetResponse>
    {
        public string trade_order_info_cols { get; set; }
        public string cp_code { get; set; }
        public string shipping_address { get; set; }
    }

    public class WaybillUpdateRequest : KisRequestBase<WaybillUpdateResponse>
    {
        public string trade_order_info { get; set; }
        public string cp_code { get; set; }
    }

    public class WaybillSearchRequest : KisRequestBase<WaybillSearchResponse>
    {
        public string cp_code { get; set; }
    }

    public class EtmsWayBillCodeGetRequest : KisRequestBase<EtmsWayBillCodeGetResponse>
    {
        public string preNum { get; set; }
        public string customerCode { get; set; }
    }

    public class EtmsBuyOrderPrintDataGetRequest : KisRequestBase<EtmsBuyOrderPrintDataGetResponse>
    {
        public string order_id { get; set; }
    }

    public class EtmsRangeCheckRequest : KisRequestBase<EtmsRangeCheckResponse> { }
    public class EtmsWayBillSendRequest : KisRequestBase<EtmsWayBillSendResponse> { }
    public class TaobaoWlbWayBillShengXianCreateRequest : KisRequestBase<TaobaoWlbWayBillShengXianCreateResponse> { }
    public class TaobaoWlbWayBillShengXianGetRequest : KisRequestBase<TaobaoWlbWayBillShengXianGetResponse> { }
    public class TaobaoWlbWayBillShengXianConfirmRequest : KisRequestBase<TaobaoWlbWayBillShengXianConfirmResponse> { }

    public class TaobaoWlbwaybillIGetRequest : KisRequestBase<TaobaoWlbWaybillIGetResponse>
    {
        public string waybill_apply_new_request { get; set; }
    }

    public class TaobaoWlbwaybillICancelRequest : KisRequestBase<TaobaoWlbWaybillICancelResponse>
    {
        public string waybill_apply_cancel_request { get; set; }
    }

    public class TaobaoWlbWaybillIPrintRequest : KisRequestBase<TaobaoWlbWaybillIPrintResponse>
    {
        public string waybill_apply_print_check_request { get; set; }
    }

    public class TaobaoWlbWaybillIQuerydetailRequest : KisRequestBase<TaobaoWlbWaybillIQuerydetailResponse>
    {
        public string waybill_detail_query_request { get; set; }
    }

    public class TaobaoWlbwaybillIFullupdateRequest : KisRequestBase<TaobaoWlbWayBillIFullupdateResponse>
    {
        public string waybill_apply_full_update_request { get; set; }
    }

    public class TaobaoWlbWaybillIProductRequest : KisRequestBase<TaobaoWlbWaybillIProductResponse>
    {
        public string waybill_product_type_request { get; set; }
    }

    public class TaobaoWlbWaybillISearchRequest : KisRequestBase<TaobaoWlbWaybillISearchResponse>
    {
        public string waybill_apply_request { get; set; }
    }

    public class AreasGetRequest : KisRequestBase<AreasGetResponse> { }

    public class RefundGetRequest : KisRequestBase<RefundGetResponse>
    {
        public long RefundId { get; set; }
    }

    public class RefundsGetRequest : KisRequestBase<RefundsGetResponse>
    {
        public string Refund_ids { get; set; }
        public DateTime StartModified { get; set; }
        public DateTime EndModified { get; set; }
        public string Status { get; set; }
        public int PageNo { get; set; }
        public int PageSize { get; set; }
        public bool UseHasNext { get; set; }
    }

    public class RefundRefuseRequest : KisRequestBase<RefundRefuseResponse>
    {
        public long RefundId { get; set; }
        public string RefuseMessage { get; set; }
        public string Phase { get; set; }
        public string Version { get; set; }
        public FileItem RefuseProof { get; set; }
    }

    public class RpReturngoodsAgreeRequest : KisRequestBase<RpReturngoodsAgreeResponse>
    {
        public long RefundId { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public string Post { get; set; }
        public string Tel { get; set; }
        public string Mobile { get; set; }
        public string Remark { get; set; }
        public string Phase { get; set; }
        public string Version { get; set; }
        public string AddressID { get; set; }
    }

    public class RpRefundsAgreeRequest : KisRequestBase<RpRefundsAgreeResponse>
    {
        public string RefundInfos { get; set; }
        public string Code { get; set; }
    }

    public class TmallEaiOrderRefundGetRequest : KisRequestBase<TmallEaiOrderRefundGetResponse>
    {
        public string RefundPhase { get; set; }
        public long RefundId { get; set; }
    }

    public class TmallEaiOrderRefundAgreeRequest : KisRequestBase<TmallEaiOrderRefundAgreeResponse>
    {
        public string RefundInfos { get; set; }
        public string Code { get; set; }
    }

    public class TmallEaiOrderRefundGoodReturnRefuseRequest : KisRequestBase<PubResponse>
    {
        public string RefundId { get; set; }
        public string RefundPhase { get; set; }
        public string RefundVersion { get; set; }
        public string RefuseMessage { get; set; }
        public FileItem RefuseProof { get; set; }
    }

    public class TmallEaiOrderRefundRefuseRequest : KisRequestBase<PubResponse>
    {
        public long RefundId { get; set; }
        public string RefundPhase { get; set; }
        public long RefundVersion { get; set; }
        public string RefuseMessage { get; set; }
        public FileItem RefuseProof { get; set; }
    }

    public class TmallEaiOrderRefundGoodReturnAgreeRequest : KisRequestBase<PubResponse>
    {
        public long RefundId { get; set; }
        public string RefundPhase { get; set; }
        public long RefundVersion { get; set; }
        public string Message { get; set; }
        public long SellerLogisticsAddressId { get; set; }
    }

    public class ItemsOnsaleGetRequest : KisRequestBase<ItemsOnsaleGetResponse>
    {
        public int Page_No { get; set; }
        public int Page_Size { get; set; }
        public DateTime? Start_Modified { get; set; }
        public DateTime? End_Modified { get; set; }
        public string NextToken { get; set; }
    }

    public class ItemsInventoryGetRequest : KisRequestBase<ItemsInventoryGetResponse>
    {
        public int PageNo { get; set; }
        public int PageSize { get; set; }
        public DateTime StartModified { get; set; }
        public DateTime EndModified { get; set; }
    }

    public class ItemGetRequest : KisRequestBase<ItemGetResponse>
    {
        public string NumIid { get; set; }
    }

    public class ItemCatsGetRequest : KisRequestBase<ItemCatsGetResponse>
    {
        public long ParentCid { get; set; }
        public string Cids { get; set; }
    }

    public class ItempropsGetRequest : KisRequestBase<ItempropsGetResponse>
    {
        public long Cid { get; set; }
    }

    public class ItempropvaluesGetRequest : KisRequestBase<ItempropvaluesGetResponse>
    {
        public string Cid { get; set; }
        public string Pvs { get; set; }
    }

    public class ItemSkusGetRequest : KisRequestBase<ItemSkusGetResponse>
    {
        public string NumIids { get; set; }
    }

    public class ItemOuterIdUpdateRequest : KisRequestBase<ItemOuterIdUpdateResponse>
    {
        public string NumIid { get; set; }
        public string OuterID { get; set; }
        public string SkuId { get; set; }
        public string Sku_Properties { get; set; }
    }

    public class ItemQuantityUpdateRequest : KisRequestBase<ItemQuantityUpdateResponse>
    {
        public string NumIid { get; set; }
        public string SkuId { get; set; }
        public string Trade_no { get; set; }
        public long Quantity { get; set; }
    }

    public class SkusQuantityUpdateRequest : KisRequestBase<SkusQuantityUpdateResponse>
    {
        public string NumIid { get; set; }
        public string SkuidQuantities { get; set; }
        public int Type { get; set; }
    }

    public class BillAccountsGetRequest : KisRequestBase<BillAccountsGetResponse> { }

    public class BillBillsGetRequest : KisRequestBase<BillBillsGetResponse>
    {
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public int PageNo { get; set; }
        public int PageSize { get; set; }
    }

    public class BillBookBillsGetRequest : KisRequestBase<BillBookBillsGetResponse>
    {
        public long AccountId { get; set; }
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public int PageNo { get; set; }
        public int PageSize { get; set; }
    }

    public class AlipayUserAccountReportGetRequest : KisRequestBase<AlipayUserAccountReportGetResponse>
    {
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public int PageNo { get; set; }
        public int PageSize { get; set; }
    }

    public class AlipayUserAccountGetRequest : KisRequestBase<AlipayUserAccountGetResponse> { }

    public class AlipayTopatsUserAccountreportGetRequest : KisRequestBase<AlipayTopatsUserAccountreportGetResponse>
    {
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
    }

    // asked by the report poller (AsynService) until the task is done
    public class TopatsResultGetRequest : KisRequestBase<TopatsResultGetResponse>
    {
        public long TaskId { get; set; }
    }

    public class UserSellerGetRequest : KisRequestBase<UserSellerGetResponse> { }
    public class NetShopRequest : KisRequestBase<NetShopResponse> { }
    public class NetTPLRequest : KisRequestBase<NetTPLResponse> { }

    public class TmallMeiCrmCallBackPointChangeRequest : KisRequestBase<TmallMeiCrmCallBackPointChangeResponse>
    {
        public string error_code { get; set; }
        public string ext_info { get; set; }
        public string mix_mobile { get; set; }
        public string result { get; set; }
        public string record_id { get; set; }
    }

    public class TmallMeiCrmTaskInfoRequest : KisRequestBase<TmallMeiCrmTaskInfoResponse>
    {
        public string tasktype { get; set; }
    }

    public abstract class XmlRequest<T> : KisRequestBase<T> where T : KisResponse
    {
        public string ReqXml { get; set; }
    }

    public abstract class ShopXmlRequest<T> : XmlRequest<T> where T : KisResponse
    {
        public string ShopLoginName { get; set; }
    }

    public class TmallMeiCrmUpdateTaskInfoRequest : XmlRequest<TmallMeiCrmUpdateTaskInfoResponse> { }
    public class TmallCrmShopInfoRequest : XmlRequest<TmallCrmShopInfoResponse> { }
    public class TmallMeiCrmVIPLeverInfoRequest : XmlRequest<TmallMeiCrmVIPLeverInfoResponse> { }
    public class CloundMemberSynchPointRequest : XmlRequest<CloundMemberSynchPointResponse> { }
    public class CloundMemberSynchCardsRequest : XmlRequest<CloundMemberSynchCardsResponse> { }
    public class CloundMemberSynchBasisInfoRequest : XmlRequest<CloundMemberSynchBasisInfoResponse> { }
    public class CloundMemberBatchuploadRequest : XmlRequest<CloundMemberBatchUploadResponse> { }

    public class TplSailOrderBatchUploadRequest : ShopXmlRequest<TplSailOrderBatchUploadResponse> { }
    public class TplItemsUploadRequest : ShopXmlRequest<TplItemsUploadResponse> { }
    public class TplPurchaseOrderUploadRequest : ShopXmlRequest<TplPurchaseOrderUploadResponse> { }
    public class TplPurchaseOrderQueryRequest : XmlRequest<TplPurchaseOrderQueryResponse> { }
    public class TplSailOrderQueryRequest : XmlRequest<TplSailOrderQueryResponse> { }
    public class TplSailOrderDetailRequest : XmlRequest<TplSailOrderDetailResponse> { }
    public class TplSailOrderCancelRequest : ShopXmlRequest<TplSailOrderCancelResponse> { }
    public class TplPurchaseOrderCancelRequest : ShopXmlRequest<TplPurchaseOrderCancelResponse> { }
    public class TplReturnOrderUploadRequest : ShopXmlRequest<TplReturnOrderUploadResponse> { }
    public class TplReturnOrderQueryRequest : XmlRequest<TplReturnOrderQueryResponse> { }
    public class TplReturnorderCancelRequest : ShopXmlRequest<TplReturnorderCancelResponse> { }
    public class TplStockoutUploadRequest : ShopXmlRequest<TplStockoutUploadResponse> { }
    public class TplStockoutQueryRequest : XmlRequest<TplStockoutQueryResponse> { }
    public class TplStockoutCancelRequest : ShopXmlRequest<TplStockoutCancelResponse> { }
    public class TplVendorUploadRequest : XmlRequest<TplVendorUploadResponse> { }
    public class TPLInventoryQueryRequest : XmlRequest<TplInventoryQueryResponse> { }
}
