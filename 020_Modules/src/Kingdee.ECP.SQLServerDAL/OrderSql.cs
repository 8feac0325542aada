/*
 * Holds T-SQL templates that stage downloaded web orders and their line items in working tables,
 * correct them there, and then move them into IC_Web2ERPOrders and IC_Web2ERPOrdersEntry. The
 * create templates copy each target's columns into the table named by {0} through SELECT ... INTO
 * with WHERE 1=2, which gives an empty table, and DropTable removes a user table of that name only
 * if it exists. The fix-up batches then set logistics, stock, unmatched goods and buyer records.
 * MoveDataSQL has to run last, since it drops both working tables. UpTempEntrySQL and
 * Insert_WebShopClient read fixed # temp table names rather than a slot.
 */
using System.Linq;

namespace Kingdee.ECP.SQLServerDAL
{
    /// <summary>
    /// Templates take numbered slots such as {0}. The two insert templates name their table with a
    /// [[tb]] marker instead of a slot, and their unquoted slots, such as {5} for FOrderDate, are
    /// spliced in bare, so the caller must supply a complete SQL literal there. UpTempSQL fills
    /// FLogisticsID by a widening area lookup: exact district first, then blank district, then
    /// blank city, then blank province, then the shop's storage default. Each step touches only
    /// rows still at 0, so the first match wins. MoveDataSQL keeps the highest fid per
    /// FSiteOrderID, so fids 5, 7 and 9 leave only 9. It then removes orders already moved and
    /// entries left without an order before copying.
    /// </summary>
    public static class OrderSql
    {
        #region Sql语句

        /// <summary>
        /// 删除表
        /// </summary>
        public const string DropTable = @"IF  EXISTS (SELECT 1 FROM sys.objects WHERE object_id = OBJECT_ID(N'[{0}]') AND type in (N'U'))
                        DROP TABLE [{0}]";

        /// <summary>
        /// 订单临时表创建
        /// </summary>
        public const string OrdersCreateTb = @"  Select 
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
                                [FDeliveryProvince],[FDeliveryCity],[FDeliveryDistrict],[FSiteOrderDate],[FSiteEndDate],
                                [FSitePayDate],[FAmountOld],[FBuyerFreightOld],[FMobile],[FTransactionType],
                                [FShippingType],[FSiteModifydate],[FBuyerCodfee],[FWeightStatus],[FPrintExpressCount],
                                [FPrintSendCount],[FFeeBillNO],[FChkRem],[FOutStockBillNO],[FBalanceAmount],
                                [FBuyerMessage],[FSellerMessage],[FPreOrderRem],[FPreBuyerMessage],[FSendType],
                                [FDiscountFee],[FDelayDay],[FOnlineSendDate],[FServerNO],[FIsClaim],
                                [FSrcNo],[FPreBuyerCodfee],[FPreDiscountFee],[FBiller],[FPickDate],
                                [FIsExport],[FLockMan],[FShippingID],[FIsAssignedExpress],[FBuyerEMail],
                                [FChkDate],[FVoidStatus],[FUpLoadStatus],[FBillDiscountFee],[FEmpID],
                                [FUniqueCode],[FalipayAmount],[FInvoiceName],[FTradeFrom]
                                into [{0}] 
                                From  IC_Web2ERPOrders with(nolock) where 1=2";

        /// <summary>
        /// 订单临时表创建
        /// </summary>
        public const string OrdersEntryCreateTb = @"  select  FID,FIndex,FSiteOrderID,FOrderID,FItemID,
                                        FUnitID,FQuantity,FPrice,FAmount,FStockID,
                                        FBuyerMessage,FSellerMessage,FStatus,FRealStock,FAvailStock,
                                        FCreatedate,FModifydate,FBuyerAppraisal,FBuyerAppraisalText,FSellerAppraisal,
                                        FSellerAppraisalText,FChildOrderID,FPreParentID,FRefundStatus,FRefundID,
                                        FRefusedQuantity,FRefuseddate,FBackWarehouse,FBackMan,FNumID,
                                        FSKUID,FBackChangeQuantity,FIsFree,FDiscountFee,FIsProductMeal,
                                        FMealID,FMealName,FRefuseRem,FChangeRem,FSaleStatus,
                                        FApplyDate,FApplyRem,FRateStatus,FCheckedQuantity,FBuyerFreight,
                                        FRefundAmount,FAfterDiscountAmount,FAttrCode,FBarCode,FPackagedGoods,
                                        FPackagedGoodsFIndex,FRefundModify,FRefundStatusDetails,[FOuterID],[FOnlineTitle]
                                        into [{0}]
                                        from IC_Web2ERPOrdersEntry with(nolock)  where 1=2";

        /// <summary>
        /// 订单临时表-插入语句
        /// </summary>
        public const string Insert_Orders = @"INSERT INTO [[tb]]
                    ( 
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
                        [FDeliveryProvince],[FDeliveryCity],[FDeliveryDistrict],[FSiteOrderDate],[FSiteEndDate],
                        [FSitePayDate],[FAmountOld],[FBuyerFreightOld],[FMobile],[FTransactionType],
                        [FShippingType],[FSiteModifydate],[FBuyerCodfee],[FWeightStatus],[FPrintExpressCount],
                        [FPrintSendCount],[FFeeBillNO],[FChkRem],[FOutStockBillNO],[FBalanceAmount],
                        [FBuyerMessage],[FSellerMessage],[FPreOrderRem],[FPreBuyerMessage],[FSendType],
                        [FDiscountFee],[FDelayDay],[FOnlineSendDate],[FServerNO],[FIsClaim],
                        [FSrcNo],[FPreBuyerCodfee],[FPreDiscountFee],[FBiller],[FPickDate],
                        [FIsExport],[FLockMan],[FShippingID],[FIsAssignedExpress],[FBuyerEMail],
                        [FChkDate],[FVoidStatus],[FUpLoadStatus],[FBillDiscountFee],[FEmpID],
                        [FUniqueCode],[FalipayAmount],[FInvoiceName],[FTradeFrom]
                    )
                    VALUES  
                   (
                        '{0}','{1}','{2}','{3}','{4}',
                        {5},'{6}','{7}','{8}','{9}',
                        '{10}','{11}','{12}','{13}','{14}',
                        '{15}','{16}','{17}','{18}','{19}',
                        '{20}','{21}','{22}','{23}','{24}',
                        '{25}','{26}','{27}','{28}','{29}',
                        '{30}','{31}','{32}','{33}','{34}',
                        '{35}','{36}','{37}','{38}','{39}',
                        '{40}',{41},{42},'{43}','{44}',
                        '{45}','{46}','{47}','{48}',{49},
                        '{50}','{51}','{52}',{53},{54},
                        {55},'{56}','{57}','{58}','{59}',
                        '{60}',{61},{62},'{63}','{64}',
                        '{65}','{66}','{67}','{68}','{69}',
                        '{70}','{71}','{72}','{73}','{74}',
                        {75},'{76}',{77},'{78}','{79}',
                        '{80}','{81}',{82},'{83}',{84},
                        '{85}',{86},'{87}','{88}','{89}',
                        {90},'{91}','{92}',{93},'{94}', 
                        {95},{96},'{97}','{98}'                        
                    ) ";

        /// <summary>
        /// 订单临时表-插入语句
        /// </summary>
        public const string Insert_OrdersEntry = @"INSERT INTO [[tb]]
                            (
                                        FID,FIndex,FSiteOrderID,FOrderID,FItemID,
                                        FUnitID,FQuantity,FPrice,FAmount,FStockID,
                                        FBuyerMessage,FSellerMessage,FStatus,FRealStock,FAvailStock,
                                        FCreatedate,FModifydate,FBuyerAppraisal,FBuyerAppraisalText,FSellerAppraisal,
                                        FSellerAppraisalText,FChildOrderID,FPreParentID,FRefundStatus,FRefundID,
                                        FRefusedQuantity,FRefuseddate,FBackWarehouse,FBackMan,FNumID,
                                        FSKUID,FBackChangeQuantity,FIsFree,FDiscountFee,FIsProductMeal,
                                        FMealID,FMealName,FRefuseRem,FChangeRem,FSaleStatus,
                                        FApplyDate,FApplyRem,FRateStatus,FCheckedQuantity,FBuyerFreight,
                                        FRefundAmount,FAfterDiscountAmount,FAttrCode,FBarCode,FPackagedGoods,
                                        FPackagedGoodsFIndex,FRefundModify,FRefundStatusDetails,FOuterID,FOnlineTitle
                                        )  
                                VALUES 
                            (
                                        '{0}','{1}','{2}','{3}','{4}',
                                        '{5}','{6}','{7}','{8}','{9}',
                                        '{10}','{11}','{12}','{13}','{14}',
                                        {15},{16},'{17}','{18}','{19}',
                                        '{20}','{21}','{22}','{23}','{24}',
                                        '{25}',{26},{27},'{28}','{29}',
                                        '{30}','{31}','{32}','{33}','{34}',
                                        '{35}','{36}','{37}','{38}','{39}',
                                        {40},'{41}','{42}','{43}','{44}',
                                        '{45}','{46}','{47}','{48}','{49}',
                                        '{50}',{51},{52},'{53}','{54}'                                         
                                        )
                             ";

        /// <summary>
        /// 订单临时表类型匹配不成功修改
        /// </summary>
        public const string UpTempSQL = @"                  
 Update [{0}] Set FDeliveryDistrict =0 where FDeliveryDistrict='.'; 	
 Update [{0}] Set FDeliveryCity =0 where FDeliveryCity='.';
 Update [{0}] Set FDeliveryProvince =0 where FDeliveryProvince='.';
 				
 Update [{0}] Set FLogisticsID =
					ISNULL((Select TOP 1 FLogisticsID From IC_AreaLogistics Where FCounty=[{0}].FDeliveryCountry and FProvince =[{0}].FDeliveryProvince AND FCity=[{0}].FDeliveryCity AND FDistrict=[{0}].FDeliveryDistrict),0)
					Where FLogisticsID =0 AND FWebshopID='{1}' AND fisinsert=1 
AND (fisCod = 0 OR (fisCod = 1 AND EXISTS(SELECT 1 From t_SystemProfile WHERE FCategory = 'EC' AND FKey = 'SetLogisticsWhenCODOrder' AND FValue = '1')))
					
 Update [{0}] Set FLogisticsID =
					ISNULL((Select TOP 1 FLogisticsID From IC_AreaLogistics Where FCounty=[{0}].FDeliveryCountry and FProvince =[{0}].FDeliveryProvince AND FCity=[{0}].FDeliveryCity AND FDistrict=''),0)
					Where FLogisticsID =0 AND FWebshopID='{1}' AND fisinsert=1 
AND (fisCod = 0 OR (fisCod = 1 AND EXISTS(SELECT 1 From t_SystemProfile WHERE FCategory = 'EC' AND FKey = 'SetLogisticsWhenCODOrder' AND FValue = '1')))

Update [{0}] Set FLogisticsID =
					ISNULL((Select TOP 1 FLogisticsID From IC_AreaLogistics Where  FCounty=[{0}].FDeliveryCountry and FProvince =[{0}].FDeliveryProvince AND FCity='' AND FDistrict=''),0)  
					Where FLogisticsID =0 AND FWebshopID='{1}' AND fisinsert=1 
AND (fisCod = 0 OR (fisCod = 1 AND EXISTS(SELECT 1 From t_SystemProfile WHERE FCategory = 'EC' AND FKey = 'SetLogisticsWhenCODOrder' AND FValue = '1')))

Update [{0}] Set FLogisticsID =
					ISNULL((Select TOP 1 FLogisticsID From IC_AreaLogistics Where  FCounty=[{0}].FDeliveryCountry and FProvince ='' AND FCity='' AND FDistrict=''),0)  
					Where FLogisticsID =0 AND FWebshopID='{1}' AND fisinsert=1 
AND (fisCod = 0 OR (fisCod = 1 AND EXISTS(SELECT 1 From t_SystemProfile WHERE FCategory = 'EC' AND FKey = 'SetLogisticsWhenCODOrder' AND FValue = '1')))
					
 Update [{0}] Set FLogisticsID =
					ISNULL((Select TOP 1 FLogisticsID From IC_WebshopToStorage Where FWebshopID='{1}'),0)  
					Where FLogisticsID =0 AND FWebshopID='{1}' AND fisinsert=1 
AND (fisCod = 0 OR (fisCod = 1 AND EXISTS(SELECT 1 From t_SystemProfile WHERE FCategory = 'EC' AND FKey = 'SetLogisticsWhenCODOrder' AND FValue = '1')))
					
 Update [{0}] Set FLogisticsComp =
					ISNULL((Select TOP 1 FName  From IC_Logistics Where FItemID =[{0}].FLogisticsID),'')  
					Where FLogisticsID<>0 AND FLogisticsComp='' AND FWebshopID='{1}' AND fisinsert=1 
Update [{0}] Set FCurrencyID =
					ISNULL((Select TOP 1 FCurrencyID  From t_Currency Where FNumber =[{0}].FCurrencyID),'0')
";

        /// <summary>
        /// 订单子订单表类型匹配不成功修改
        /// </summary>
        public const string UpTempEntrySQL = @"--菜鸟自动流转订单---BEGIN
update a set FStockID =t.FItemID from #IC_Web2ErpOrdersEntry a
inner join #IC_Web2ErpOrders b on a.FID =b.FID AND b.FWebshopID='{0}'
inner join t_Stock t on 'CAINIAO.'+ a.FStoreCode=t.FNumber
where  a.FIsShShip=1

    --如果仓库基础资料不存在对应仓库，自动新增---BEGIN
    select a.FStoreCode,a.FSiteOrderID,a.FChildOrderID into #TempStoreCodeNotExistsEntry from #IC_Web2ErpOrdersEntry a 
	inner join #IC_Web2ErpOrders b on a.FID =b.FID  AND b.FWebshopID='{0}'
    where a.FIsShShip=1 and a.FStockID =0 and a.FStoreCode<>''

    select distinct FStoreCode into #TempStoreCodeNotExists from  #TempStoreCodeNotExistsEntry 
    declare @count int
    select @count=count(1) from #TempStoreCodeNotExists
    if @count>0
    Begin
        IF(NOT EXISTS(SELECT 1 FROM t_Item where FItemClassID=5 AND FNumber='CAINIAO'))
        BEGIN
            exec sp_executesql N'INSERT INTO t_Item (FItemClassID,FParentID,FLevel,FName,FNumber,FShortNumber,FFullNumber,FDetail,UUID,FDeleted) VALUES (@P1,@P2,@P3,@P4,@P5,@P6,@P7,@P8,NewID(),@P9)',
            N'@P1 int,@P2 int,@P3 smallint,@P4 varchar(80),@P5 varchar(80),@P6 varchar(80),@P7 varchar(80),@P8 bit,@P9 smallint',
            5,0,1,'菜鸟自动流转仓','CAINIAO','CAINIAO','CAINIAO',0,0
        END 
	    DECLARE @FParentID INT
	    declare @MaxItemID int
	    SELECT  @FParentID = FItemID FROM t_Item WHERE   FItemClassID = 5 AND FNumber = 'CAINIAO'
	    select @MaxItemID=MAX(FitemID) from t_Item 

		ALTER TABLE t_Item DISABLE TRIGGER all
	    INSERT INTO t_Item (FItemID,FItemClassID,FParentID,FLevel,FName,FNumber,FShortNumber,FFullNumber,FFullName,FDetail,UUID,FDeleted,FSystemType)  
	    select ROW_NUMBER() OVER(order by FStoreCode)+@MaxItemID ,5 FItemClassID,@FParentID FParentID,2 FLevel,FStoreCode FName,'CAINIAO.'+FStoreCode FNumber,FStoreCode FShortNumber,'CAINIAO.'+FStoreCode FFullNumber,'菜鸟自动流转仓_'+FStoreCode as FFullName,1 FDetail,NewID() UUID,0 FDeleted,1 FSystemType
	    from #TempStoreCodeNotExists
		ALTER TABLE t_Item enable TRIGGER all
		
	    select @MaxItemID=MAX(FitemID)+1 from t_Item 
		UPDATE t_Identity SET FNext = @MaxItemID WHERE FName = 't_Item'    
		UPDATE IcMaxNum SET FMaxNum = @MaxItemID WHERE FTableName = 't_Item'

	    INSERT INTO t_Stock (FEmpID,FAddress,FPhone,FProperty,FTypeID,FUnderStock,FMRPAvail,FIsStockMgr,FSPGroupID,FShortNumber,FNumber,FName,FParentID,FItemID) 
	    select 0, NULL, NULL, 0, 500, 0, 1, 0, 0, i.FShortNumber, i.FNumber,i.FName,@FParentID, i.FItemID
	    from #TempStoreCodeNotExists t inner join t_Item i on i.FItemClassID=5 and i.FParentID=@FParentID and t.FStoreCode=i.FShortNumber  
	
	    Update i set FChkUserID= 16394 from t_Item i inner join #TempStoreCodeNotExists t 
	    on i.FItemClassID=5 and i.FParentID=@FParentID and t.FStoreCode=i.FShortNumber  and Isnull(i.FChkUserID,'')=''	
        
        INSERT INTO IC_WebtplToStorage(FWebtplID,FWebtplName,FWebtplType,FSessionKey,FtplCategory,FUnUsed,FtplStatus,FLoginName,FStockID,FIsbad)
        select t_Stock.FNumber,t_Stock.FName,'9999','','菜鸟自动流转仓',1,'','9999', t_Stock.FItemID,0
        from t_Stock inner join #TempStoreCodeNotExists on 'CAINIAO.'+ #TempStoreCodeNotExists.FStoreCode=t_Stock.FNumber
        where Not Exists(select 1 from IC_WebtplToStorage where FWebtplID=t_Stock.FNumber)

	    update u set FStockID =t.FItemID from #IC_Web2ErpOrdersEntry u
	    inner join #TempStoreCodeNotExistsEntry a on a.FSiteOrderID=u.FSiteOrderID and a.FChildOrderID=u.FChildOrderID
	    inner join t_Stock t on 'CAINIAO.'+ a.FStoreCode=t.FNumber
    END
    drop table  #TempStoreCodeNotExists
    drop table #TempStoreCodeNotExistsEntry 
     --如果仓库基础资料不存在对应仓库，自动新增---END
--菜鸟自动流转订单---END
";

        /// <summary>
        /// 插入不匹配当前网店商品信息
        /// {0} 订单临时表名
        /// {1} 订单子项临时表名
        /// </summary>
        public const string Insert_NoMatchGoods = @" 
            		Insert Into IC_WebshopGoods
					(
					FNumIID,FTitle,FWebshopID,FWebShopFID,FLastSynchTime,
					FIsDisplay,FWebShopType,FIsHasSku,FApproveStatus,FOuterID 
					)
					Select Distinct
					FNumID,
					(Select Top 1 FTitle From IC_Weborder Where IC_Weborder.FTradeID=t1.FSiteOrderID AND IC_Weborder.FOID=t1.FChildOrderID) as FTitle,
					t2.FWebshopID,
					t2.FWebShopFID,
					GETDATE() as FLastSynchTime,
					'1' as FIsDisplay,
					t2.FWebShopType,
					CASE t1.FSKUID WHEN 0 then 0 ELSE 1 END AS FIsHasSku,
					'auto' FApproveStatus,
					(Select Top 1 FOuterIID From IC_Weborder Where IC_Weborder.FTradeID=t1.FSiteOrderID AND IC_Weborder.FOID=t1.FChildOrderID) as FOuterID
					From [{1}] t1   --IC_Web2ERPOrdersEntry22
					Left Join [{0}] t2 on t1.FID=t2.FID --IC_Web2ERPOrders11
					Where FItemID=0  
					AND (Select Top 1 FTitle From IC_Weborder Where IC_Weborder.FTradeID=t1.FSiteOrderID AND IC_Weborder.FOID=t1.FChildOrderID)
					NOT IN(Select IC_WebshopGoods.FTitle  From IC_WebshopGoods Where FWebshopID =t2.FWebshopID)
                    AND FNumID NOT IN(Select FNumID From IC_WebshopGoods Where FWebshopID = t2.FWebShopID)


					Insert Into IC_SKU
					(
					FNumIID,FSkuID,FOuterID,FCreatedTime,FStatus,
					FSkuName,FWebShopType,FWebShopFID,FWebshopID,FSkuAliaName
					)
					Select Distinct
					FNumID,
					FSKUID,
					(Select Top 1 (case FouterSkuID when '' then FOuterIID else FouterSkuID end) From IC_Weborder Where IC_Weborder.FTradeID=t1.FSiteOrderID AND IC_Weborder.FOID=t1.FChildOrderID) as FOuterID,
					GETDATE() as FCreatedTime,
					'auto' as FStatus,
					(Select Top 1 FSkuPropertiesName From IC_Weborder Where IC_Weborder.FTradeID=t1.FSiteOrderID AND IC_Weborder.FOID=t1.FChildOrderID) as FSkuName,
					t2.FWebShopType,
					t2.FWebShopFID,
					t2.FWebshopID,
					(Select Top 1 FSkuPropertiesName From IC_Weborder Where IC_Weborder.FTradeID=t1.FSiteOrderID AND IC_Weborder.FOID=t1.FChildOrderID) as FSkuAliaName
					From [{1}] t1
					Left Join [{0}] t2 on t1.FID=t2.FID 
					Where FItemID=0  
					AND FSKUID NOT IN (Select FSKUID From IC_SKU Where IC_SKU.FWebShopFID=t2.FWebShopFID)
					AND FSKUID <>0
                        ";

        /// <summary>
        /// Fill {0} with the staged order table and {1} with the creator name. For each buyer nick
        /// and shop type, the row with the smallest FID is taken, and nicks already in
        /// IC_WebShopClient are skipped. New IDs are the current maximum fid plus a row number
        /// ordered by nick. With a maximum of 100 and new nicks a and b, they get 101 and 102, and
        /// FClientNo copies the ID. Receivers come from #IC_Web2ERPOrders joined on nick, skipping
        /// any already stored with the same ID, name, address and mobile. ICMaxNum then gets a row
        /// if absent and is set to the highest fid.
        /// </summary>
        public const string Insert_WebShopClient = @"
select
	((select isnull(MAX(fid),0) from IC_WebShopClient with(nolock))+ROW_NUMBER() over(order by FBuyerNick)) as fid,
	1024322 as fclasstypeID,
	FBuyerNick,
	FConsignee,
	0 as fsex,
	FBuyerEMail,
	'{1}' as FCreator,
	getdate() as FCreateDate,
	FWebShopFID,
	FWebShopType
into  #IC_WebShopClient
from 
	(
		select 
			DISTINCT FBuyerNick,
			FConsignee, 
			FBuyerEMail, 
			FWebShopFID,
			FWebShopType
		from [{0}] t 
		WHERE FID = 
			(
				SELECT 
					ISNULL(MIN(FID),0) 
				FROM [{0}] 
				WHERE  FBuyerNick = t.FBuyerNick AND FWebShopType = t.FWebShopType
			)
	) a 
WHERE NOT EXISTS 
(
	SELECT 1 FROM IC_WebShopClient with(nolock) WHERE FNick = a.FBuyerNick AND FWebShopType = a.FWebShopType
)

insert IC_WebShopClient(FID,fclasstypeID,FNick,FName,FSex,FEmail,FCreator,FCreateDate, FWebShopFID,FWebShopType,FClientNo) 
select FID,fclasstypeID,FBuyerNick,FConsignee,FSex,FBuyerEMail,FCreator,FCreateDate, FWebShopFID,FWebShopType,fid as FClientNo 
from  #IC_WebShopClient

insert IC_WebShopRecevier(fid,FReceiverName,FCountry,FProvince,FCity,FDistrict,FAddress,FPhone,FMobile,FZipCode)
select 
	DISTINCT c.FID as fid,
	c.FConsignee,
	c.FDeliveryCountry,
	c.FDeliveryProvince,
	c.FDeliveryCity,
	c.FDeliveryDistrict,
	c.FDeliveryAddress,
	c.FTelephone,
	c.FMobile,
	c.FZipCode
from 
	(
		select 
			DISTINCT b.FID as fid,
			a.FConsignee,
			a.FDeliveryCountry,
			a.FDeliveryProvince,
			a.FDeliveryCity,
			a.FDeliveryDistrict,
			a.FDeliveryAddress,
			a.FTelephone,
			a.FMobile,
			a.FZipCode 
		from #IC_Web2ERPOrders a 
		inner join #IC_WebShopClient b on a.FBuyerNick = b.FBuyerNick
	) c
where not exists 
(
	select 1 from IC_WebShopRecevier  where c.fid=fid and  c.FConsignee=FReceiverName  and c.FDeliveryAddress =FAddress and c.FMobile =FMobile 
)

drop table #IC_WebShopClient

if not exists(select * from ICMaxNum where FTableName='IC_WebShopClient')
insert ICMaxNum select 'IC_WebShopClient',0

update ICMaxNum set FMaxNum=(select MAX(fid) from IC_WebShopClient) where FTableName='IC_WebShopClient'";

        /// <summary>
        /// 迁移数据
        /// </summary>
        public const string MoveDataSQL = @" 
                         --清除重复数据
                         delete from [{0}] where fid not in (select max(fid) from [{0}] group by FSiteOrderID);
                         --删除 已在表【IC_Web2ERPOrders】的数据
                         delete from [{0}] where FSiteOrderID  in  (select FSiteOrderID from IC_Web2ERPOrders);    
                         --删除 已在表【IC_Web2ERPOrdersEntry】的数据
                         delete from [{0}] where FSiteOrderID  in  (select FSiteOrderID from IC_Web2ERPOrdersEntry);  
                         delete from [{1}] where FID not in (select fid from [{0}]);

                        INSERT INTO IC_Web2ERPOrders 
                            (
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
                                [FDeliveryProvince],[FDeliveryCity],[FDeliveryDistrict],[FSiteOrderDate],[FSiteEndDate],
                                [FSitePayDate],[FAmountOld],[FBuyerFreightOld],[FMobile],[FTransactionType],
                                [FShippingType],[FSiteModifydate],[FBuyerCodfee],[FWeightStatus],[FPrintExpressCount],
                                [FPrintSendCount],[FFeeBillNO],[FChkRem],[FOutStockBillNO],[FBalanceAmount],
                                [FBuyerMessage],[FSellerMessage],[FPreOrderRem],[FPreBuyerMessage],[FSendType],
                                [FDiscountFee],[FDelayDay],[FOnlineSendDate],[FServerNO],[FIsClaim],
                                [FSrcNo],[FPreBuyerCodfee],[FPreDiscountFee],[FBiller],[FPickDate],
                                [FIsExport],[FLockMan],[FShippingID],[FIsAssignedExpress],[FBuyerEMail],
                                [FChkDate],[FVoidStatus],[FUpLoadStatus],[FBillDiscountFee],[FEmpID],
                                [FUniqueCode],[FalipayAmount],[FInvoiceName],[FTradeFrom]
                            )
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
                                [FDeliveryProvince],[FDeliveryCity],[FDeliveryDistrict],[FSiteOrderDate],[FSiteEndDate],
                                [FSitePayDate],[FAmountOld],[FBuyerFreightOld],[FMobile],[FTransactionType],
                                [FShippingType],[FSiteModifydate],[FBuyerCodfee],[FWeightStatus],[FPrintExpressCount],
                                [FPrintSendCount],[FFeeBillNO],[FChkRem],[FOutStockBillNO],[FBalanceAmount],
                                [FBuyerMessage],[FSellerMessage],[FPreOrderRem],[FPreBuyerMessage],[FSendType],
                                [FDiscountFee],[FDelayDay],[FOnlineSendDate],[FServerNO],[FIsClaim],
                                [FSrcNo],[FPreBuyerCodfee],[FPreDiscountFee],[FBiller],[FPickDate],
                                [FIsExport],[FLockMan],[FShippingID],[FIsAssignedExpress],[FBuyerEMail],
                                [FChkDate],[FVoidStatus],[FUpLoadStatus],[FBillDiscountFee],[FEmpID],
                                [FUniqueCode],[FalipayAmount],[FInvoiceName],[FTradeFrom]
                            From [{0}] 

                            INSERT INTO IC_Web2ERPOrdersEntry
                                    ( 
										FID,FIndex,FSiteOrderID,FOrderID,FItemID,
                                        FUnitID,FQuantity,FPrice,FAmount,FStockID,
                                        FBuyerMessage,FSellerMessage,FStatus,FRealStock,FAvailStock,
                                        FCreatedate,FModifydate,FBuyerAppraisal,FBuyerAppraisalText,FSellerAppraisal,
                                        FSellerAppraisalText,FChildOrderID,FPreParentID,FRefundStatus,FRefundID,
                                        FRefusedQuantity,FRefuseddate,FBackWarehouse,FBackMan,FNumID,
                                        FSKUID,FBackChangeQuantity,FIsFree,FDiscountFee,FIsProductMeal,
                                        FMealID,FMealName,FRefuseRem,FChangeRem,FSaleStatus,
                                        FApplyDate,FApplyRem,FRateStatus,FCheckedQuantity,FBuyerFreight,
                                        FRefundAmount,FAfterDiscountAmount,FAttrCode,FBarCode,FPackagedGoods,
                                        FPackagedGoodsFIndex,FRefundModify,FRefundStatusDetails,FOuterID,FOnlineTitle
                                    )
                            Select
                                        FID,FIndex,FSiteOrderID,FOrderID,FItemID,
                                        FUnitID,FQuantity,FPrice,FAmount,FStockID,
                                        FBuyerMessage,FSellerMessage,FStatus,FRealStock,FAvailStock,
                                        FCreatedate,FModifydate,FBuyerAppraisal,FBuyerAppraisalText,FSellerAppraisal,
                                        FSellerAppraisalText,FChildOrderID,FPreParentID,FRefundStatus,FRefundID,
                                        FRefusedQuantity,FRefuseddate,FBackWarehouse,FBackMan,FNumID,
                                        FSKUID,FBackChangeQuantity,FIsFree,FDiscountFee,FIsProductMeal,
                                        FMealID,FMealName,FRefuseRem,FChangeRem,FSaleStatus,
                                        FApplyDate,FApplyRem,FRateStatus,FCheckedQuantity,FBuyerFreight,
                                        FRefundAmount,FAfterDiscountAmount,FAttrCode,FBarCode,FPackagedGoods,
                                        FPackagedGoodsFIndex,FRefundModify,FRefundStatusDetails,FOuterID,FOnlineTitle
                            From [{1}];

                            drop table  [{0}];
                            drop table [{1}];
                       ";
        #endregion
    }
}
