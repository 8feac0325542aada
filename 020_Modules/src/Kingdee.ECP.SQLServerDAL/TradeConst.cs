using System.Linq;

namespace Kingdee.ECP.SQLServerDAL
{
    /// <summary>
    /// 创建临时表脚本说明：
    /// 因为用：select into 的方式会导致 临时表没有列，对于insert into xxx select 出错，所以这里需要定义临时表，在service端必须根据这里的“定义顺序”插入！！！
    /// </summary>
    static class TradeConst
    {
        #region CreateSQL

        /// <summary>
        /// 创建表【注意present中的createTableSql存在一份重复代码】
        /// </summary>
        public const string CreateTableSQL = @"select [FWebShopType],[FWebShopFID],[FWebshopID],[FEndTime],[FBuyercodFee],
		[FSellerCodFee],[FExpressagencyFee],[FSellerNick],[FBuyerNick],[FTitle],
		[FType],[FCreatedTime],[FPrice],[FNum],[FTID],
		[FShippingType],[FAlipayNo],[FPayment],[FDiscountFee],[FAdjustFee],
		[FStatus],[FSellerRate],[FBuyerRate],[FTradeMemo],[FPayTime],
		[FModifiedTime],[FTotalFee],[FPostfee],[FBuyeralipayNo],[FReceiverName],[FReceiverCountry],
		[FReceiverState],[FReceiverCity],[FReceiverDistrict],[FReceiverAddress],[FReceiverZip],
		[FReceiverMobile],[FReceiverPhone],[FConsignTime],[FBuyerEmail],[FCommissionFee],
		[FSellerAlipayNo],[FSellerMobile],[FSellerPhone],[FSellerName],[FsellerEmail],
		[FAvailableConfirmFee],[FHasPostFee],[FReceivedPayment],[FCodFee],[FCodStatus],
		[FTimeoutActionTime],[FBuyerFlag],[FSellerFlag],[FNumIID],[FPromotion],
		[FInvoiceName],[FTradeFrom],[FAlipayURL],[FNeedWriteBackState],[FBuyerMessage],
		[FSellerMemo],[FCurrencyNo],[FfenxiaoSendid] from IC_Trade with(nolock) where 1=2;
select [FEntryID],[FNumIID],[FOuterIID],
	[FCID],[FTotalFee],[FDiscountFee],
	[FAdjustFee],[FPayment],[FSkuID],
	[FouterSkuID],[FSkuPropertiesName],[FItemMealName],
	[FNum],[FTitle],[FPrice],
	[FSellerNick],[FBuyerNick],[FSellerType],
	[FType],[FCreatedTime],[FRefundStatus],
	[FRefundID],[FOID],[FStatus],
	[FTimeoutActionTime],[FBuyerRate],[FSellerRate],
	[FModifiedTime],[FIsOversold],[FTradeID],[FIsShShip],[FShipper],[FStoreCode] from IC_Weborder with(nolock) where 1=2;
Select 
    [FWebShopType],[FWebShopFID],[FWebshopID],[FID],[FClassTypeID],
    [FOrderDate],[FSiteOrderID],[FOrderID],[FOrderType],[FAmount],
    [FBuyerNick],[FBuyerName],[FConsignee],[FTelephone],[FZipCode],
    [FDeliveryAddress],[FLogisticsID],[FLogisticsComp],[FLogisticsOrder],[FLogisticsCost],
    [FWeight],[FTotalFreight],[FMergeOrder],[FMergeStatus],[FTransactionStatus],
    [FReasonsForFailure],[FAppraisalStatus],[FOrderStatus],[FCheckStatus],[FLockStatus],
    [FLockRem],[FIsPrintExpress],[FIsPrintSend],[FInvoiceStatus],[FInnerInvoice],
    [FChkMan],[FPickMan],[FShippingMan],[FPickRem],[FOrderRem],
    [FShippingRem],[FCreatedate],[FModifydate],[FTransCloseReason],[FStockID],
    [FOrderFlag],[FIsBuyerAppraisal],[FIsSellerAppraisal],[FIsPrintPick],[FLogisticsDate],
    [FDeliveryCountry],[FDeliveryProvince],[FDeliveryCity],[FDeliveryDistrict],[FSiteOrderDate],[FSiteEndDate],
    [FSitePayDate],[FAmountOld],[FBuyerFreightOld],[FMobile],[FTransactionType],
    [FShippingType],[FSiteModifydate],[FBuyerCodfee],[FWeightStatus],[FPrintExpressCount],
    [FPrintSendCount],[FFeeBillNO],[FChkRem],[FOutStockBillNO],[FBalanceAmount],
    [FBuyerMessage],[FSellerMessage],[FPreOrderRem],[FPreBuyerMessage],[FSendType],
    [FDiscountFee],[FDelayDay],[FOnlineSendDate],[FServerNO],[FIsClaim],
    [FSrcNo],[FPreBuyerCodfee],[FPreDiscountFee],[FBiller],[FPickDate],
    [FIsExport],[FLockMan],[FShippingID],[FIsAssignedExpress],[FBuyerEMail],
    [FChkDate],[FVoidStatus],[FUpLoadStatus],[FBillDiscountFee],[FEmpID],
    [FUniqueCode],[FalipayAmount],[FInvoiceName],[FTradeFrom],[fisCod],[FIsPrintSend] as [FIsUpdateAmount],[FIsPrintSend] as [fisinsert],[FBuyerPayMode],[FfenxiaoSendid],[FIs_jzservice_order]     
    ,[FCurrencyID],[FDeliveryTime]
    From  IC_Web2ERPOrders with(nolock) where 1=2;
    
    select  FID,FIndex,FSiteOrderID,FOrderID,FItemID,
            FUnitID,FQuantity,FPrice,FAmount,FStockID,
            FBuyerMessage,FSellerMessage,FStatus,FRealStock,FAvailStock,
            FCreatedate,FModifydate,FBuyerAppraisal,FBuyerAppraisalText,FSellerAppraisal,
            FSellerAppraisalText,FChildOrderID,FPreParentID,FRefundStatus,FRefundID,
            FRefusedQuantity,FRefuseddate,FBackWarehouse,FBackMan,FNumID,
            FSKUID,FBackChangeQuantity,FIsFree,FDiscountFee,FIsProductMeal,
            FMealID,FMealName,FRefuseRem,FChangeRem,FSaleStatus,
            FApplyDate,FApplyRem,FRateStatus,FCheckedQuantity,FBuyerFreight,
            FRefundAmount,FAfterDiscountAmount,FAttrCode,FBarCode,FPackagedGoods,
            FPackagedGoodsFIndex,FRefundModify,FRefundStatusDetails,FOuterID,FOnlineTitle,FOrderFrom,FIs_jzservice_order ,FEntryBillDiscountFee,FIsShShip,FShipper,FStoreCode                                     
            from IC_Web2ERPOrdersEntry with(nolock)  where 1=2;";

        /// <summary>
        /// 创建临时表
        /// </summary>
        public const string CreateTempTableSQL = @"select [FWebShopType],[FWebShopFID],[FWebshopID],[FEndTime],[FBuyercodFee],
		[FSellerCodFee],[FExpressagencyFee],[FSellerNick],[FBuyerNick],[FTitle],
		[FType],[FCreatedTime],[FPrice],[FNum],[FTID],
		[FShippingType],[FAlipayNo],[FPayment],[FDiscountFee],[FAdjustFee],
		[FStatus],[FSellerRate],[FBuyerRate],[FTradeMemo],[FPayTime],
		[FModifiedTime],[FTotalFee],[FPostfee],[FBuyeralipayNo],[FReceiverName],
		[FReceiverCountry],[FReceiverState],[FReceiverCity],[FReceiverDistrict],[FReceiverAddress],[FReceiverZip],
		[FReceiverMobile],[FReceiverPhone],[FConsignTime],[FBuyerEmail],[FCommissionFee],
		[FSellerAlipayNo],[FSellerMobile],[FSellerPhone],[FSellerName],[FsellerEmail],
		[FAvailableConfirmFee],[FHasPostFee],[FReceivedPayment],[FCodFee],[FCodStatus],
		[FTimeoutActionTime],[FBuyerFlag],[FSellerFlag],[FNumIID],[FPromotion],
		[FInvoiceName],[FTradeFrom],[FAlipayURL],[FNeedWriteBackState],[FBuyerMessage],
		[FSellerMemo],[FCurrencyNo],[FfenxiaoSendid] into #IC_Trade from IC_Trade with(nolock) where 1=2;
		CREATE INDEX IX_FTID on  #IC_Trade(FTID);
  
select [FEntryID],[FNumIID],[FOuterIID],
	[FCID],[FTotalFee],[FDiscountFee],
	[FAdjustFee],[FPayment],[FSkuID],
	[FouterSkuID],[FSkuPropertiesName],[FItemMealName],
	[FNum],[FTitle],[FPrice],
	[FSellerNick],[FBuyerNick],[FSellerType],
	[FType],[FCreatedTime],[FRefundStatus],
	[FRefundID],[FOID],[FStatus],
	[FTimeoutActionTime],[FBuyerRate],[FSellerRate],
	[FModifiedTime],[FIsOversold],[FTradeID],[FIsShShip],[FShipper],[FStoreCode] into #IC_Weborder from IC_Weborder with(nolock) where 1=2;
    CREATE INDEX IX_FOID on  #IC_Weborder(FOID);

Select 
    [FWebShopType],[FWebShopFID],[FWebshopID],[FID],[FClassTypeID],
    [FOrderDate],[FSiteOrderID],[FOrderID],[FOrderType],[FAmount],
    [FBuyerNick],[FBuyerName],[FConsignee],[FTelephone],[FZipCode],
    [FDeliveryAddress],[FLogisticsID],[FLogisticsComp],[FLogisticsOrder],[FLogisticsCost],
    [FWeight],[FTotalFreight],[FMergeOrder],[FMergeStatus],[FTransactionStatus],
    [FReasonsForFailure],[FAppraisalStatus],[FOrderStatus],[FCheckStatus],[FLockStatus],
    [FLockRem],[FIsPrintExpress],[FIsPrintSend],[FInvoiceStatus],[FInnerInvoice],
    [FChkMan],[FPickMan],[FShippingMan],[FPickRem],[FOrderRem],
    [FShippingRem],[FCreatedate],[FModifydate],[FTransCloseReason],[FStockID],
    [FOrderFlag],[FIsBuyerAppraisal],[FIsSellerAppraisal],[FIsPrintPick],[FLogisticsDate],
    [FDeliveryCountry],[FDeliveryProvince],[FDeliveryCity],[FDeliveryDistrict],[FSiteOrderDate],[FSiteEndDate],
    [FSitePayDate],[FAmountOld],[FBuyerFreightOld],[FMobile],[FTransactionType],
    [FShippingType],[FSiteModifydate],[FBuyerCodfee],[FWeightStatus],[FPrintExpressCount],
    [FPrintSendCount],[FFeeBillNO],[FChkRem],[FOutStockBillNO],[FBalanceAmount],
    [FBuyerMessage],[FSellerMessage],[FPreOrderRem],[FPreBuyerMessage],[FSendType],
    [FDiscountFee],[FDelayDay],[FOnlineSendDate],[FServerNO],[FIsClaim],
    [FSrcNo],[FPreBuyerCodfee],[FPreDiscountFee],[FBiller],[FPickDate],
    [FIsExport],[FLockMan],[FShippingID],[FIsAssignedExpress],[FBuyerEMail],
    [FChkDate],[FVoidStatus],[FUpLoadStatus],[FBillDiscountFee],[FEmpID],
    [FUniqueCode],[FalipayAmount],[FInvoiceName],[FTradeFrom],[fisCod],[FIsPrintSend] as [FIsUpdateAmount],[FIsPrintSend] as [fisinsert],[FBuyerPayMode],[FfenxiaoSendid],[FIs_jzservice_order]     
    ,[FCurrencyID],[FDeliveryTime]
    into #IC_Web2ERPOrders                            
    From  IC_Web2ERPOrders with(nolock) where 1=2;
    CREATE INDEX IX_FSiteOrderID on  #IC_Web2ERPOrders(FSiteOrderID);
    
    select  FID,FIndex,FSiteOrderID,FOrderID,FItemID,
            FUnitID,FQuantity,FPrice,FAmount,FStockID,
            FBuyerMessage,FSellerMessage,FStatus,FRealStock,FAvailStock,
            FCreatedate,FModifydate,FBuyerAppraisal,FBuyerAppraisalText,FSellerAppraisal,
            FSellerAppraisalText,FChildOrderID,FPreParentID,FRefundStatus,FRefundID,
            FRefusedQuantity,FRefuseddate,FBackWarehouse,FBackMan,FNumID,
            FSKUID,FBackChangeQuantity,FIsFree,FDiscountFee,FIsProductMeal,
            FMealID,FMealName,FRefuseRem,FChangeRem,FSaleStatus,
            FApplyDate,FApplyRem,FRateStatus,FCheckedQuantity,FBuyerFreight,
            FRefundAmount,FAfterDiscountAmount,FAttrCode,FBarCode,FPackagedGoods,
            FPackagedGoodsFIndex,FRefundModify,FRefundStatusDetails,FOuterID,FOnlineTitle,FOrderFrom,FIs_jzservice_order,FEntryBillDiscountFee,FIsShShip,FShipper,FStoreCode 
            into #IC_Web2ERPOrdersEntry                                     
            from IC_Web2ERPOrdersEntry with(nolock)  where 1=2;";

        #endregion

        #region UpdateSQL

        /// <summary>
        /// 用Trade表数据更新订单
        /// </summary>
        public const string updateSQLTrade = @"
UPDATE [IC_Web2ERPOrders] set 
FAppraisalStatus=a.FAppraisalStatus,
FOrderFlag=a.FOrderFlag,
FSiteModifydate=a.FSiteModifydate,
FFenxiaosendid = a.FFenxiaosendid,
FOnlineSendDate=a.FOnlineSendDate,
FSitePayDate=a.FSitePayDate,
FTransactionStatus=(case when (a.FTransactionStatus<>38197) then a.FTransactionStatus else IC_Web2ERPOrders.FTransactionStatus end),
FSellerMessage=(case when (datalength(IC_Web2ERPOrders.FOrderRem)<1) then a.FSellerMessage else IC_Web2ERPOrders.FSellerMessage end),
FEmpID=(case when (a.FEmpID>0 and IC_Web2ERPOrders.FEmpID<1) then a.FEmpID else IC_Web2ERPOrders.FEmpID end),
--更新地址
FDeliveryCountry=(case when (IC_Web2ERPOrders.fisLocalChangeAddr =0 and a.FTransactionStatus<38193) then a.FDeliveryCountry else IC_Web2ERPOrders.FDeliveryCountry end),
FDeliveryProvince=(case when (IC_Web2ERPOrders.fisLocalChangeAddr =0 and a.FTransactionStatus<38193) then a.FDeliveryProvince else IC_Web2ERPOrders.FDeliveryProvince end),
FDeliveryCity=(case when (IC_Web2ERPOrders.fisLocalChangeAddr =0 and a.FTransactionStatus<38193) then a.FDeliveryCity else IC_Web2ERPOrders.FDeliveryCity end),
FDeliveryDistrict=(case when (IC_Web2ERPOrders.fisLocalChangeAddr =0 and a.FTransactionStatus<38193) then a.FDeliveryDistrict else IC_Web2ERPOrders.FDeliveryDistrict end),
FDeliveryAddress=(case when (IC_Web2ERPOrders.fisLocalChangeAddr =0 and a.FTransactionStatus<38193) then a.FDeliveryAddress else IC_Web2ERPOrders.FDeliveryAddress end),
FConsignee=(case when (IC_Web2ERPOrders.fisLocalChangeAddr =0 and a.FTransactionStatus<38193) then a.FConsignee else IC_Web2ERPOrders.FConsignee end),
FZipCode=(case when (IC_Web2ERPOrders.fisLocalChangeAddr =0 and a.FTransactionStatus<38193) then a.FZipCode else IC_Web2ERPOrders.FZipCode end),
FTelephone=(case when (IC_Web2ERPOrders.fisLocalChangeAddr =0 and a.FTransactionStatus<38193) then a.FTelephone else IC_Web2ERPOrders.FTelephone end),
FMobile=(case when (IC_Web2ERPOrders.fisLocalChangeAddr =0 and a.FTransactionStatus<38193) then a.FMobile else IC_Web2ERPOrders.FMobile end)
from #IC_Web2ERPOrders as a 
where a.fisinsert=0 and IC_Web2ERPOrders.FSiteOrderID=a.FSiteOrderID;

UPDATE [IC_Web2ERPOrders] set
FLogisticsID=(case when (a.FLogisticsID>0 and IC_Web2ERPOrders.FLogisticsID<>a.FLogisticsID AND IC_Web2ERPOrders.FLogisticsOrder = '' AND IC_Web2ERPOrders.FIsPrintExpress = 0) then a.FLogisticsID else IC_Web2ERPOrders.FLogisticsID end),
FCurrencyID=a.FCurrencyID 
from #IC_web2erporders as a where a.Fisinsert=0 and IC_Web2ERPOrders.FID =a.FID

UPDATE [IC_Web2ERPOrdersEntry] SET 
FStatus=a.FStatus, 
FSellerMessage=a.FSellerMessage,
FBuyerAppraisal=a.FBuyerAppraisal, 
FRefundStatus=a.FRefundStatus,
FRefundID=a.FRefundID,  
FRefusedQuantity=a.FRefusedQuantity,
FRefuseddate=a.FRefuseddate, 
FBackMan=a.FBackMan,
FRefuseRem=a.FRefuseRem,
FRateStatus=a.FRateStatus,
FRefundAmount=a.FRefundAmount,
FRefundModify =a.FRefundModify,
FRefundStatusDetails = a.FRefundStatusDetails , 
FIsShShip=a.FIsShShip,FShipper=a.FShipper,FStoreCode=a.FStoreCode
from #IC_Web2ERPOrdersEntry a 
WHERE IC_Web2ERPOrdersEntry.FSiteOrderID =a.FSiteOrderID AND IC_Web2ERPOrdersEntry.FChildOrderID =a.FChildOrderID
and 
(
	(IC_Web2ERPOrdersEntry.FPackagedGoods=a.FPackagedGoods and  IC_Web2ERPOrdersEntry.FItemID=a.FItemID and a.FPackagedGoods>0) --套装商品
	or a.FPackagedGoods=0 --非套装商品
)

--//这里做强制的判断，只有待付款状态才更新线下的金额，其他状态都不更新了
UPDATE [IC_Web2ERPOrdersEntry] SET  
FDiscountFee =a.FDiscountFee, 
FAfterDiscountAmount =a.FAfterDiscountAmount,  
FBuyerFreight = a.FBuyerFreight,
FPrice =a.FPrice, 
FAmount = a.FAmount 
from IC_Web2ERPOrdersEntry as u 
inner join #IC_Web2ERPOrdersEntry as a  on u.FSiteOrderID =a.FSiteOrderID AND u.FChildOrderID =a.FChildOrderID
inner join #IC_Web2ERPOrders as b on a.FSiteOrderID = b.FSiteOrderID 
where b.FIsUpdateAmount = 1 
and 
(
	(a.FPackagedGoods>0 and u.FPackagedGoods=a.FPackagedGoods and u.FItemID=a.FItemID) --套装商品 
	or a.FPackagedGoods=0 --非套装商品
)

--//更新单头金额，因为有合并订单的情况存在，需要从单体中汇总金额到单头
--//只更新当前临时表中存在的单，而且其状态等于未付款
Update a Set FAmount = b.dAmount, FDiscountFee = b.dDiscount,FTotalFreight = b.dFreight
From [IC_Web2ERPOrders] a 
inner join #IC_Web2ERPOrders c on a.FSiteOrderID = c.FSiteOrderID And c.FIsUpdateAmount = 1
inner join 
(
	Select FID,Sum(FAmount) as dAmount,Sum(FDiscountFee) as dDiscount ,Sum(FBuyerFreight) as dFreight 
    From [IC_Web2ERPOrdersEntry] with(nolock) 
    Group By FID
) b on a.FID = b.FID

--已拆分的订单，表头的交易状态需要根据分录来确定
update o set FTransactionStatus =
(
	case when (s.FStatus='TRADE_WAIT_SELLER_SEND_GOODS') then 
	(
		case when (not Exists (select 1 from IC_Web2ERPOrdersEntry with(nolock) where FID=o.FID and FStatus<>'TRADE_WAIT_SELLER_SEND_GOODS')) then 38192 else o.FTransactionStatus end
	) 
	else 
	(
		case when (s.FStatus='TRADE_WAIT_BUYER_CONFIRM_GOODS') then 
		(
			case when (not Exists (select 1 from IC_Web2ERPOrdersEntry with(nolock) where FID=o.FID and FStatus<>'TRADE_WAIT_BUYER_CONFIRM_GOODS')) then 38193 else o.FTransactionStatus  end
		) 
		else 
		(
			case when (s.FStatus='TRADE_SELLER_SEND_GOODS') then 
			(
				case when (Exists (select 1 from IC_Web2ERPOrdersEntry with(nolock) where FID=o.FID and FStatus='TRADE_WAIT_BUYER_CONFIRM_GOODS')) then 38197 else o.FTransactionStatus  end
			) else o.FTransactionStatus  end
		) end
	) end
)		
from IC_Web2ERPOrders o 
inner join #IC_Web2ErpOrders t on o.FSiteOrderID=t.FSiteOrderID
inner join IC_Web2ERPOrdersEntry s on s.FID = o.FID  
where Exists (select 1 from IC_Web2ERPOrdersEntry with(nolock) where FSiteOrderID = t.FSiteOrderID group by FSiteOrderID having count(distinct fid) >1)

--菜鸟自动流转订单,待审核的更新---BEGIN
update u set FStockID =a.FStockID from IC_Web2ErpOrdersEntry u
inner join IC_Web2ErpOrders o on o.FID=u.FID and o.FOrderStatus=1
inner join #IC_Web2ErpOrdersEntry a on u.FSiteOrderID =a.FSiteOrderID AND u.FChildOrderID =a.FChildOrderID 
where a.FIsShShip=1
--菜鸟自动流转订单---END
";
        #endregion

        #region MyRegion

        /// <summary>
        /// 将临时表中的新订单及分录插入正式表
        /// </summary>
        public const string InsertTrade = @"insert IC_Web2ERPOrders([FWebShopType],[FWebShopFID],[FWebshopID],[FID],[FClassTypeID],
                                [FOrderDate],[FSiteOrderID],[FOrderID],[FOrderType],[FAmount],
                                [FBuyerNick],[FBuyerName],[FConsignee],[FTelephone],[FZipCode],
                                [FDeliveryAddress],[FLogisticsID],[FLogisticsComp],[FLogisticsOrder],[FLogisticsCost],
                                [FWeight],[FTotalFreight],[FMergeOrder],[FMergeStatus],[FTransactionStatus],
                                [FReasonsForFailure],[FAppraisalStatus],[FOrderStatus],[FCheckStatus],[FLockStatus],
                                [FLockRem],[FIsPrintExpress],[FIsPrintSend],[FInvoiceStatus],[FInnerInvoice],
                                [FChkMan],[FPickMan],[FShippingMan],[FPickRem],[FOrderRem],
                                [FShippingRem],[FCreatedate],[FModifydate],[FTransCloseReason],[FStockID],
                                [FOrderFlag],[FIsBuyerAppraisal],[FIsSellerAppraisal],[FIsPrintPick],[FLogisticsDate],
                                [FDeliveryCountry],[FDeliveryProvince],[FDeliveryCity],[FDeliveryDistrict],[FSiteOrderDate],[FSiteEndDate],
                                [FSitePayDate],[FAmountOld],[FBuyerFreightOld],[FMobile],[FTransactionType],
                                [FShippingType],[FSiteModifydate],[FBuyerCodfee],[FWeightStatus],[FPrintExpressCount],
                                [FPrintSendCount],[FFeeBillNO],[FChkRem],[FOutStockBillNO],[FBalanceAmount],
                                [FBuyerMessage],[FSellerMessage],[FPreOrderRem],[FPreBuyerMessage],[FSendType],
                                [FDiscountFee],[FDelayDay],[FOnlineSendDate],[FServerNO],[FIsClaim],
                                [FSrcNo],[FPreBuyerCodfee],[FPreDiscountFee],[FBiller],[FPickDate],
                                [FIsExport],[FLockMan],[FShippingID],[FIsAssignedExpress],[FBuyerEMail],
                                [FChkDate],[FVoidStatus],[FUpLoadStatus],[FBillDiscountFee],[FEmpID],
                                [FUniqueCode],[FalipayAmount],[FInvoiceName],[FTradeFrom],[fisCod],[FBuyerPayMode],[FfenxiaoSendid],[FIs_jzservice_order],[FCurrencyID],[FDeliveryTime]  )
                               select 
                                [FWebShopType],[FWebShopFID],[FWebshopID],[FID],[FClassTypeID],
                                [FOrderDate],[FSiteOrderID],[FOrderID],[FOrderType],[FAmount],
                                [FBuyerNick],[FBuyerName],[FConsignee],[FTelephone],[FZipCode],
                                [FDeliveryAddress],[FLogisticsID],[FLogisticsComp],[FLogisticsOrder],[FLogisticsCost],
                                [FWeight],[FTotalFreight],[FMergeOrder],[FMergeStatus],[FTransactionStatus],
                                [FReasonsForFailure],[FAppraisalStatus],[FOrderStatus],[FCheckStatus],[FLockStatus],
                                [FLockRem],[FIsPrintExpress],[FIsPrintSend],[FInvoiceStatus],[FInnerInvoice],
                                [FChkMan],[FPickMan],[FShippingMan],[FPickRem],[FOrderRem],
                                [FShippingRem],[FCreatedate],[FModifydate],[FTransCloseReason],[FStockID],
                                [FOrderFlag],[FIsBuyerAppraisal],[FIsSellerAppraisal],[FIsPrintPick],[FLogisticsDate],
                                [FDeliveryCountry],[FDeliveryProvince],[FDeliveryCity],[FDeliveryDistrict],[FSiteOrderDate],[FSiteEndDate],
                                [FSitePayDate],[FAmountOld],[FBuyerFreightOld],[FMobile],[FTransactionType],
                                [FShippingType],[FSiteModifydate],[FBuyerCodfee],[FWeightStatus],[FPrintExpressCount],
                                [FPrintSendCount],[FFeeBillNO],[FChkRem],[FOutStockBillNO],[FBalanceAmount],
                                [FBuyerMessage],[FSellerMessage],[FPreOrderRem],[FPreBuyerMessage],[FSendType],
                                [FDiscountFee],[FDelayDay],[FOnlineSendDate],[FServerNO],[FIsClaim],
                                [FSrcNo],[FPreBuyerCodfee],[FPreDiscountFee],[FBiller],[FPickDate],
                                [FIsExport],[FLockMan],[FShippingID],[FIsAssignedExpress],[FBuyerEMail],
                                [FChkDate],[FVoidStatus],[FUpLoadStatus],[FBillDiscountFee],[FEmpID],
                                [FUniqueCode],[FalipayAmount],[FInvoiceName],[FTradeFrom],[fisCod],[FBuyerPayMode],[FfenxiaoSendid],[FIs_jzservice_order],[FCurrencyID],[FDeliveryTime] 
                                from #IC_Web2ERPOrders as a  where fisinsert=1 and not exists(select 1 from IC_Web2ERPOrdersEntry with(nolock) where FSiteOrderID=a.FSiteOrderID);
--不是套装商品
insert IC_Web2ERPOrdersEntry(FID,FIndex,FSiteOrderID,FOrderID,FItemID,
            FUnitID,FQuantity,FPrice,FAmount,FStockID,
            FBuyerMessage,FSellerMessage,FStatus,FRealStock,FAvailStock,
            FCreatedate,FModifydate,FBuyerAppraisal,FBuyerAppraisalText,FSellerAppraisal,
            FSellerAppraisalText,FChildOrderID,FPreParentID,FRefundStatus,FRefundID,
            FRefusedQuantity,FRefuseddate,FBackWarehouse,FBackMan,FNumID,
            FSKUID,FBackChangeQuantity,FIsFree,FDiscountFee,FIsProductMeal,
            FMealID,FMealName,FRefuseRem,FChangeRem,FSaleStatus,
            FApplyDate,FApplyRem,FRateStatus,FCheckedQuantity,FBuyerFreight,
            FRefundAmount,FAfterDiscountAmount,FAttrCode,FBarCode,FPackagedGoods,
            FPackagedGoodsFIndex,FRefundModify,FRefundStatusDetails,FOuterID,FOnlineTitle,FOrderFrom,FIs_jzservice_order,FEntryBillDiscountFee,FIsShShip,FShipper,FStoreCode )
            select * from #IC_Web2ERPOrdersEntry as a where FPackagedGoods=0 and FOrderID<>'' 
            and not exists(select 1 from IC_Web2ERPOrdersEntry with(nolock) where [FSiteOrderID] =a.FSiteOrderID AND FChildOrderID =a.FChildOrderID);

--套装商品
insert IC_Web2ERPOrdersEntry(FID,FIndex,FSiteOrderID,FOrderID,FItemID,
            FUnitID,FQuantity,FPrice,FAmount,FStockID,
            FBuyerMessage,FSellerMessage,FStatus,FRealStock,FAvailStock,
            FCreatedate,FModifydate,FBuyerAppraisal,FBuyerAppraisalText,FSellerAppraisal,
            FSellerAppraisalText,FChildOrderID,FPreParentID,FRefundStatus,FRefundID,
            FRefusedQuantity,FRefuseddate,FBackWarehouse,FBackMan,FNumID,
            FSKUID,FBackChangeQuantity,FIsFree,FDiscountFee,FIsProductMeal,
            FMealID,FMealName,FRefuseRem,FChangeRem,FSaleStatus,
            FApplyDate,FApplyRem,FRateStatus,FCheckedQuantity,FBuyerFreight,
            FRefundAmount,FAfterDiscountAmount,FAttrCode,FBarCode,FPackagedGoods,
            FPackagedGoodsFIndex,FRefundModify,FRefundStatusDetails,FOuterID,FOnlineTitle,FOrderFrom,FIs_jzservice_order,FEntryBillDiscountFee,FIsShShip,FShipper,FStoreCode )
            select * from #IC_Web2ERPOrdersEntry as a where  FPackagedGoods>0 and FOrderID<>'' 
            and not exists(select 1 from IC_Web2ERPOrdersEntry with(nolock) where  [FSiteOrderID] =a.FSiteOrderID AND 
            FChildOrderID =a.FChildOrderID and FPackagedGoods=a.FPackagedGoods and  FItemID=a.FItemID)";

        /// <summary>
        /// 用临时表中的数据更新正式表，如果正式表没有，则插入
        /// </summary>
        public const string midTable = @"
UPDATE [IC_Trade]SET [FEndTime] =a.FEndTime,[FBuyercodFee] =a.FBuyercodFee,[FSellerCodFee] =a.FSellerCodFee
                          ,[FExpressagencyFee] = a.FExpressagencyFee,[FSellerNick] =a.FSellerNick
                          ,[FBuyerNick] = a.FBuyerNick,[FTitle] = a.FTitle,[FType] = a.FType
                          ,[FCreatedTime] = a.FCreatedTime ,[FPrice] =a.FPrice ,[FNum] =a.FNum,[FTID] = a.FTID ,[FShippingType] =a.FShippingType
                          ,[FAlipayNo] = a.FAlipayNo,[FPayment] = a.FPayment,[FDiscountFee] =a.FDiscountFee ,[FAdjustFee] = a.FAdjustFee
                          ,[FStatus] = a.FStatus ,[FSellerRate] =a.FSellerRate,[FBuyerRate] = a.FBuyerRate
                          ,[FTradeMemo] =a.FTradeMemo,[FPayTime] =a.FPayTime,[FModifiedTime] =a.FModifiedTime
                          ,[FTotalFee] =a.FTotalFee,[FPostFee] = a.FPostFee ,[FBuyeralipayNo] =a.FBuyeralipayNo
                          ,[FReceiverName] = a.FReceiverName ,[FReceiverCountry] =a.FReceiverCountry ,[FReceiverState] =a.FReceiverState ,[FReceiverCity] =a.FReceiverCity
                          ,[FReceiverDistrict] =a.FReceiverDistrict ,[FReceiverAddress] = a.FReceiverAddress ,[FReceiverZip] =a.FReceiverZip
                          ,[FReceiverMobile] = a.FReceiverMobile ,[FReceiverPhone] = a.FReceiverPhone
                          ,[FConsignTime] =a.FConsignTime ,[FBuyerEmail] =a.FBuyerEmail ,[FCommissionFee] =a.FCommissionFee
                          ,[FSellerAlipayNo] =a.FSellerAlipayNo ,[FSellerMobile] = a.FSellerMobile
                          ,[FSellerPhone] = a.FSellerPhone,[FSellerName] = a.FSellerName ,[FSellerEmail] =a.FSellerEmail
                          ,[FAvailableConfirmFee] =a.FAvailableConfirmFee ,[FHasPostFee] = a.FHasPostFee
                          ,[FReceivedPayment] =a.FReceivedPayment,[FCodFee] = a.FCodFee,[FCodStatus] = a.FCodStatus,[FTimeoutActionTime] =a.FTimeoutActionTime
                          ,[FBuyerFlag] = a.FBuyerFlag ,[FSellerFlag] = a.FSellerFlag,[FNumIID] =a.FNumIID
                          ,[FPromotion] =a.FPromotion ,[FInvoiceName] = a.FInvoiceName ,[FTradeFrom] = a.FTradeFrom
                          ,[FAlipayURL] =a.FAlipayURL ,[FBuyerMessage] = a.FBuyerMessage  ,[FSellerMemo] = a.FSellerMemo,[FCurrencyNo] = a.FCurrencyNo
                          ,[FfenxiaoSendid] =a.FfenxiaoSendid
                         from  #IC_Trade as a   WHERE IC_Trade.FTID = a.FTID;
INSERT INTO [IC_Trade] (
                                        [FWebShopType],[FWebShopFID],[FWebshopID],[FEndTime],[FBuyercodFee],
                                        [FSellerCodFee],[FExpressagencyFee],[FSellerNick],[FBuyerNick],[FTitle],
                                        [FType],[FCreatedTime],[FPrice],[FNum],[FTID],
                                        [FShippingType],[FAlipayNo],[FPayment],[FDiscountFee],[FAdjustFee],
                                        [FStatus],[FSellerRate],[FBuyerRate],[FTradeMemo],[FPayTime],
                                        [FModifiedTime],[FTotalFee],[FPostfee],[FBuyeralipayNo],[FReceiverName],[FReceiverCountry],
                                        [FReceiverState],[FReceiverCity],[FReceiverDistrict],[FReceiverAddress],[FReceiverZip],
                                        [FReceiverMobile],[FReceiverPhone],[FConsignTime],[FBuyerEmail],[FCommissionFee],
                                        [FSellerAlipayNo],[FSellerMobile],[FSellerPhone],[FSellerName],[FsellerEmail],
                                        [FAvailableConfirmFee],[FHasPostFee],[FReceivedPayment],[FCodFee],[FCodStatus],
                                        [FTimeoutActionTime],[FBuyerFlag],[FSellerFlag],[FNumIID],[FPromotion],
                                        [FInvoiceName],[FTradeFrom],[FAlipayURL],[FNeedWriteBackState],[FBuyerMessage],
                                        [FSellerMemo],[FCurrencyNo],[FfenxiaoSendid])
select * from #IC_Trade as a where  not exists(select 1 from IC_Trade with(nolock) where FTID=a.FTID);


UPDATE [IC_Weborder] SET [FNumIID] =a.FNumIID
                          ,[FOuterIID] = a.FOuterIID,[FCID] = a.FCID ,[FTotalFee] =a.FTotalFee
                          ,[FDiscountFee] = a.FDiscountFee,[FAdjustFee] =a.FAdjustFee,[FPayment] =a.FPayment
                          ,[FSkuID] =a.FSkuID ,[FouterSkuID] =a.FouterSkuID,[FSkuPropertiesName] =a.FSkuPropertiesName
                          ,[FItemMealName] =a.FItemMealName,[FNum] =a.FNum  ,[FTitle] =a.FTitle     ,[FPrice] =a.FPrice
                          ,[FSellerNick] =a.FSellerNick ,[FBuyerNick] = a.FBuyerNick ,[FSellerType] =a.FSellerType
                          ,[FType] = a.FType  ,[FCreatedTime] =a.FCreatedTime,[FRefundStatus] = a.FRefundStatus
                          ,[FRefundID] =a.FRefundID,[FOID] = a.FOID  ,[FStatus] = a.FStatus,[FTimeoutActionTime] = a.FTimeoutActionTime
                          ,[FBuyerRate] =a.FBuyerRate,[FSellerRate] =a.FSellerRate,[FModifiedTime] =a.FModifiedTime,[FIsOversold] =a.FIsOversold ,[FTradeID] =a.FTradeID,FLastSynchTime=getdate() 
                          ,[FIsShShip] =a.FIsShShip ,[FShipper] = a.FShipper  ,[FStoreCode] = a.FStoreCode
 from #IC_Weborder as a  WHERE IC_Weborder.FOID =a.FOID;
INSERT [IC_Weborder] ([FEntryID],[FNumIID],[FOuterIID],
                [FCID],[FTotalFee],[FDiscountFee],[FAdjustFee],[FPayment],[FSkuID],
                [FouterSkuID],[FSkuPropertiesName],[FItemMealName],[FNum],[FTitle],[FPrice],
                [FSellerNick],[FBuyerNick],[FSellerType],[FType],[FCreatedTime],[FRefundStatus],
                [FRefundID],[FOID],[FStatus],[FTimeoutActionTime],[FBuyerRate],[FSellerRate],
                [FModifiedTime],[FIsOversold],[FTradeID],[FIsShShip],[FShipper],[FStoreCode])
select * from #IC_Weborder as a where  not exists(select 1 from IC_Weborder with(nolock) where FOID=a.FOID) ";

        /// <summary>
        /// 更新单头金额
        /// </summary>
        public const string CalcOrderAmount = @"Update a Set FAmount = b.dAmount, FDiscountFee = b.dDiscount
                                               From [#IC_Web2ERPOrders] a inner join 
                                            (Select FSiteOrderID,Sum(FAmount) as dAmount,Sum(FDiscountFee) as dDiscount 
                                            From [#IC_Web2ERPOrdersEntry] Group By FSiteOrderID) b
                                            on a.FSiteOrderID = b.FSiteOrderID";

        /// <summary>
        /// 【SKU表和商品表中没有的---这里从临时表中取出来数据插入】
        /// </summary>
        public const string Insert_NoMatchGoods = @" 
            		Insert Into IC_WebshopGoods
					(
					FNumIID,FTitle,FWebshopID,FWebShopFID,FLastSynchTime,
					FIsDisplay,FWebShopType,FIsHasSku,FApproveStatus,FOuterID 
					)
					Select Distinct	FNumID,
					FOnlineTitle as FTitle,
					t2.FWebshopID,
					t2.FWebShopFID,
					GETDATE() as FLastSynchTime,
					'1' as FIsDisplay,
					t2.FWebShopType,
					CASE t1.FSKUID WHEN '0' then 0 ELSE 1 END AS FIsHasSku,
					'auto' FApproveStatus,
					FOuterID
					From [#IC_Web2ERPOrdersEntry] t1   
					inner Join [#IC_Web2ERPOrders] t2 on t1.FID=t2.FID
					Where FItemID=0 AND FNumID NOT IN(Select FNumIID From IC_WebshopGoods with(nolock)  Where FWebshopID = t2.FWebShopID)

					Insert Into IC_SKU
					(
					FNumIID,FSkuID,FOuterID,FCreatedTime,FStatus,
					FSkuName,FWebShopType,FWebShopFID,FWebshopID,FSkuAliaName
					)
					Select Distinct FNumID,FSKUID,
					t1.FOuterID,
					GETDATE() as FCreatedTime,
                    'auto' as FStatus,
					(Select Top 1 FSkuPropertiesName From #IC_Weborder as tmp Where tmp.FTradeID=t1.FSiteOrderID AND tmp.FOID=t1.FChildOrderID and tmp.FNumIID = t1.FNumID and tmp.FSkuID=t1.FSkuID) as FSkuName,
					t2.FWebShopType,
                    t2.FWebShopFID,
                    t2.FWebshopID,
					(Select Top 1 FSkuPropertiesName From #IC_Weborder as tmp Where tmp.FTradeID=t1.FSiteOrderID AND tmp.FOID=t1.FChildOrderID and tmp.FNumIID = t1.FNumID and tmp.FSkuID=t1.FSkuID) as FSkuAliaName
					From [#IC_Web2ERPOrdersEntry] t1 	inner Join [#IC_Web2ERPOrders] t2 on t1.FID=t2.FID 
					Where FItemID=0  
					AND FSKUID NOT IN (Select FSKUID From IC_SKU with(nolock) Where IC_SKU.FWebShopFID=t2.FWebShopFID)
					AND FSKUID <>'0'";

        #endregion


        #region 分库操作
        /// <summary>
        /// 要做分库操作的表名
        /// </summary>
        static string[] tableName = new string[] { "IC_Trade", "IC_Weborder" ,"IC_Web2ERPOrders" ,"IC_Web2ERPOrdersEntry"};

        /// <summary>
        /// 分库操作的表名
        /// </summary>
        public static string[] TableNames { get { return TradeConst.tableName; } }
        #endregion
    }
}
