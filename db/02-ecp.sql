-- Schema of the middleware's own tables (订单100/ECP add-on in the KIS/K3 account database): IC_* tables, TaskFlow,
-- TPLTaskFlow, t_Vendor, t_PackagedGoods[Entry], with the columns the code uses (the logistics-fee report's tables are in
-- 20-report.sql, the store promotions' IC_CDPS* tables in 40-store.sql).
-- A FID that no INSERT of the code gives is an IDENTITY. Plain T-SQL, also valid on a real SQL Server.
GO
CREATE TABLE [dbo].[IC_AlipayBalance] (
    [FWebshopID] nvarchar(50) NULL,
    [FAlipayUserID] nvarchar(255) NULL,
    [FFreezeAmount] decimal(28,10) NULL DEFAULT (0),
    [FTotalAmount] decimal(28,10) NULL DEFAULT (0),
    [FAvailableAmount] decimal(28,10) NULL DEFAULT (0),
    [FUpdateTime] datetime NULL
)
GO

CREATE TABLE [dbo].[IC_AlipayTradeBill] (
    [FAccountID] nvarchar(50) NULL,
    [FActivity] nvarchar(255) NULL,
    [FAlipayNotice] nvarchar(2000) NULL,
    [FAlipayOrderNO] nvarchar(255) NULL,
    [FBalance] decimal(28,10) NULL DEFAULT (0),
    [FBalanceStatus] int NULL DEFAULT (0),
    [FBusinessType] nvarchar(255) NULL,
    [FcreateTime] datetime NULL,
    [Fid] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [FInAmount] decimal(28,10) NULL DEFAULT (0),
    [FmerchantOrderNO] nvarchar(255) NULL,
    [FOptUserID] nvarchar(255) NULL,
    [FOutAmount] decimal(28,10) NULL DEFAULT (0),
    [FRecordStatus] int NULL DEFAULT (0),
    [FSelfUserID] nvarchar(255) NULL,
    [FSiteorderID] nvarchar(255) NULL,
    [FStatus] int NULL DEFAULT (0),
    [FType] nvarchar(255) NULL,
    [FVoucherID] nvarchar(255) NULL,
    [FWebShopFID] int NULL DEFAULT (0),
    [FWebshopID] nvarchar(50) NULL,
    [FWebShopType] int NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[IC_AlipayTradeBill_Middle_Buffer_jx] (
    [FID] int NULL DEFAULT (0),
    [FOID] bigint NULL DEFAULT (0),
    [FTaskId] nvarchar(50) NULL,
    [FTradeID] bigint NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[IC_Area] (
    [FID] int NOT NULL,
    [FName] nvarchar(255) NULL,
    [FParentID] int NULL DEFAULT (0),
    [FType] int NULL DEFAULT (0),
    [FZipCode] nvarchar(255) NULL,
    [FName_CHT] nvarchar(255) NULL,
    PRIMARY KEY (FID)
)
GO

CREATE TABLE [dbo].[IC_AreaLogistics] (
    [FAreaID] int NULL DEFAULT (0),
    [FLogisticsID] int NULL DEFAULT (0),
    [FCounty] nvarchar(255) NULL,
    [FProvince] nvarchar(255) NULL,
    [FCity] nvarchar(255) NULL,
    [FDistrict] nvarchar(255) NULL
)
GO

CREATE TABLE [dbo].[IC_AreaToStock] (
    [FCity] nvarchar(255) NULL,
    [FCounty] nvarchar(255) NULL,
    [FID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [FProvince] nvarchar(255) NULL,
    [FSPID] int NULL DEFAULT (0),
    [FStockID] int NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[IC_AutoCheckTask] (
    [FRefreshTime] datetime NULL,
    [FStatus] int NULL DEFAULT (0),
    [FTaskId] nvarchar(50) NULL,
    [FTaskName] nvarchar(255) NULL,
    [FWebShopID] nvarchar(50) NULL
)
GO

CREATE TABLE [dbo].[IC_BranchStockRelationShip] (
    [FBranch_code] nvarchar(255) NULL,
    [FCp_code] nvarchar(255) NULL,
    [FSeller_id] nvarchar(255) NULL,
    [FStockID] int NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[IC_CrmPointChangeInfo] (
    [FBizType] int NULL DEFAULT (0),
    [FExtInfo] nvarchar(2000) NULL,
    [FMix_mobile] nvarchar(255) NULL,
    [FMobile] nvarchar(255) NULL,
    [FPoint] decimal(28,10) NULL DEFAULT (0),
    [FRecodeID] nvarchar(255) NULL,
    [FSellerName] nvarchar(255) NULL,
    [FStatus] int NULL DEFAULT (0),
    [FType] int NULL DEFAULT (0),
    [FUpdateTime] datetime NULL
)
GO

CREATE TABLE [dbo].[IC_GoodsInventory] (
    [FItemID] int NULL DEFAULT (0),
    [FNumIID] bigint NULL DEFAULT (0),
    [FPackagedGoods] nvarchar(255) NULL,
    [FQty] decimal(28,10) NULL DEFAULT (0),
    [FSKUID] nvarchar(50) NULL,
    [FWebshopID] nvarchar(50) NULL
)
GO

CREATE TABLE [dbo].[IC_GoodsToMateriel] (
    [FIsPriceChange] bit NULL DEFAULT (0),
    [FItemID] int NULL DEFAULT (0),
    [FMaterielCode] nvarchar(255) NULL,
    [FNumIID] bigint NULL DEFAULT (0),
    [FProperties] nvarchar(1000) NULL,
    [FSkuID] nvarchar(50) NULL,
    [FUnitID] int NULL DEFAULT (0),
    [FWebshopID] nvarchar(50) NULL
)
GO

CREATE TABLE [dbo].[IC_GoodsToMaterielAttr] (
    [FAttrCode] nvarchar(255) NULL,
    [FAttrName] nvarchar(255) NULL,
    [FAttrType] int NULL DEFAULT (0),
    [FMaterielCode] nvarchar(255) NULL,
    [FWebAttrName] nvarchar(255) NULL,
    [FWebAttrType] int NULL DEFAULT (0),
    [FWebshopID] nvarchar(50) NULL
)
GO

CREATE TABLE [dbo].[IC_GoodsToStock] (
    [FID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [FItemID] int NULL DEFAULT (0),
    [FNumID] bigint NULL DEFAULT (0),
    [FSkuID] nvarchar(50) NULL,
    [FSPID] int NULL DEFAULT (0),
    [FStockID] int NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[IC_ItemToStock] (
    [FID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [FIsByStock] bit NULL DEFAULT (0),
    [FItemID] int NULL DEFAULT (0),
    [FSPID] int NULL DEFAULT (0),
    [FStockID] int NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[IC_Kuaidi100Logistics] (
    [FKDNumber] nvarchar(255) NULL,
    [FNumber] nvarchar(255) NULL
)
GO

CREATE TABLE [dbo].[IC_Logistics] (
    [FBigAccountDataId] nvarchar(255) NULL,
    [FBigAccountDataPassWord] nvarchar(255) NULL,
    [FCODCustID] nvarchar(255) NULL,
    [FContactPhone] nvarchar(255) NULL,
    [FCustid] nvarchar(255) NULL,
    [FCustomerCode] nvarchar(255) NULL,
    [FExpressType] nvarchar(255) NULL,
    [FHelpCode] nvarchar(255) NULL,
    [FInsureRate] nvarchar(255) NULL,
    [FIsShowGoods] bit NULL DEFAULT (0),
    [FItemID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [FLogiCompanyID] int NULL DEFAULT (0),
    [FMobile] nvarchar(255) NULL,
    [FName] nvarchar(255) NULL,
    [FName_Cht] nvarchar(255) NULL,
    [FName_En] nvarchar(255) NULL,
    [FNotePrint] nvarchar(255) NULL,
    [FNumber] nvarchar(255) NULL,
    [FPayMethod] nvarchar(255) NULL,
    [FPrintType] int NULL DEFAULT (0),
    [FThirdArea] nvarchar(255) NULL,
    [FUnUsed] bit NULL DEFAULT (0),
    [FWebShopType] int NULL DEFAULT (0),
    [FZipCode] nvarchar(255) NULL,
    [FIsDefault] bit NULL DEFAULT (0),
    [FRegMailNO] nvarchar(255) NULL
)
GO

CREATE TABLE [dbo].[IC_LogisticsAddressReachable] (
    [FNumber] nvarchar(255) NULL
)
GO

CREATE TABLE [dbo].[IC_LogisticsAddService] (
    [FAgentMailNo] nvarchar(255) NULL,
    [FCODCustID] nvarchar(255) NULL,
    [FCODMark] nvarchar(255) NULL,
    [FCollectionMoney] decimal(28,10) NULL DEFAULT (0),
    [FCustID] nvarchar(255) NULL,
    [FDestCode] nvarchar(255) NULL,
    [FExpressType] nvarchar(255) NULL,
    [FFilterResult] nvarchar(2000) NULL,
    [FID] int NULL DEFAULT (0),
    [FInsuredPremium] decimal(28,10) NULL DEFAULT (0),
    [FInsuredValue] decimal(28,10) NULL DEFAULT (0),
    [FLogisticsOrder] nvarchar(255) NULL,
    [FMailNo] nvarchar(255) NULL,
    [FNewOrderID] nvarchar(255) NULL,
    [FOrderID] nvarchar(255) NULL,
    [FOriginCode] nvarchar(255) NULL,
    [FParcelQuantity] decimal(28,10) NULL DEFAULT (0),
    [FPayMethod] nvarchar(255) NULL,
    [FRemark] nvarchar(2000) NULL,
    [FReturnTrackingNo] nvarchar(255) NULL,
    [FThirdArea] nvarchar(255) NULL
)
GO

CREATE TABLE [dbo].[IC_LogisticsExpressOrder] (
    [FID] int NULL DEFAULT (0),
    [FLogisticsID] int NULL DEFAULT (0),
    [FOrderID] nvarchar(255) NULL,
    [FOrderMarke] nvarchar(255) NULL,
    [FSiteOrderID] nvarchar(255) NULL
)
GO

CREATE TABLE [dbo].[IC_LogisticsSetElectronic] (
    [FName] nvarchar(255) NULL,
    [FNumber] nvarchar(255) NULL,
    [FPrintType] int NULL DEFAULT (0),
    [FUnifiedPrint] nvarchar(255) NULL
)
GO

CREATE TABLE [dbo].[IC_LogisticsTraceInfo] (
    [FContext] nvarchar(2000) NULL,
    [FID] int NULL DEFAULT (0),
    [FTraceTime] datetime NULL
)
GO

CREATE TABLE [dbo].[IC_OrderJzserviceInfo] (
    [FID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [FIsVirtualTp] bit NULL DEFAULT (0),
    [FNumber] nvarchar(255) NULL,
    [FServiceType] int NULL DEFAULT (0),
    [FSiteOrderID] nvarchar(255) NULL,
    [FTpCode] nvarchar(255) NULL,
    [FTpName] nvarchar(255) NULL,
    [FWebshopID] nvarchar(50) NULL
)
GO

CREATE TABLE [dbo].[IC_OrderJzserviceLogInfo] (
    [FID] int NULL DEFAULT (0),
    [FIsVirtualTp] bit NULL DEFAULT (0),
    [FJZNumber] nvarchar(255) NULL,
    [FServiceType] int NULL DEFAULT (0),
    [FTpCode] nvarchar(255) NULL,
    [FTpName] nvarchar(255) NULL
)
GO

CREATE TABLE [dbo].[IC_PrintOrderInfo] (
    [FID] int NULL DEFAULT (0),
    [FIsPrintExpress] bit NULL DEFAULT (0),
    [FIsPrintPick] bit NULL DEFAULT (0),
    [FIsPrintSend] bit NULL DEFAULT (0),
    [FPrintExpressCount] int NULL DEFAULT (0),
    [FPrintExpressUserID] int NULL DEFAULT (0),
    [FUpdateTime] datetime NULL
)
GO

CREATE TABLE [dbo].[IC_Receipt] (
    [FBillNO] nvarchar(255) NULL,
    [FClassTypeID] int NULL DEFAULT (0),
    [FHelpCode] nvarchar(255) NULL,
    [FID] int NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[IC_ReceiptEntry] (
    [FEntryID] int NULL DEFAULT (0),
    [FEntryID_SRC] nvarchar(255) NULL,
    [FExchangeQty] decimal(28,10) NULL DEFAULT (0),
    [FID] int NULL DEFAULT (0),
    [FItemID] int NULL DEFAULT (0),
    [FReturnQty] decimal(28,10) NULL DEFAULT (0),
    [FRowClosed] nvarchar(255) NULL
)
GO

CREATE TABLE [dbo].[IC_RefundInfo] (
    [FAdvanceStatus] int NULL DEFAULT (0),
    [FBuyerNick] nvarchar(255) NULL,
    [FChildOrderID] nvarchar(255) NULL,
    [FCreateDate] datetime NULL,
    [FCsStatus] int NULL DEFAULT (0),
    [FEntryID] int NULL DEFAULT (0),
    [FID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [FIsFastRefund] bit NULL DEFAULT (0),
    [FIsRefuse] bit NULL DEFAULT (0),
    [FIsRetrunGoods] bit NULL DEFAULT (0),
    [FItemID] int NULL DEFAULT (0),
    [FItemName] nvarchar(255) NULL,
    [FLastModifyDate] datetime NULL,
    [FLogisticsCode] nvarchar(255) NULL,
    [FLogisticsCompany] nvarchar(255) NULL,
    [FNum] int NULL DEFAULT (0),
    [FOrderID] nvarchar(255) NULL,
    [FOutDate] datetime NULL,
    [FReceiveQty] decimal(28,10) NULL DEFAULT (0),
    [FRefundAmount] decimal(28,10) NULL DEFAULT (0),
    [FRefundCode] nvarchar(255) NULL,
    [FRefundMemo] nvarchar(2000) NULL,
    [FRefundReason] nvarchar(2000) NULL,
    [FRefundStatus] nvarchar(255) NULL,
    [FReturnAddress] nvarchar(255) NULL,
    [FReturnDate] datetime NULL,
    [FReturnQty] decimal(28,10) NULL DEFAULT (0),
    [FServiceSource] nvarchar(255) NULL,
    [FServiceStatus] int NULL DEFAULT (0),
    [FServiceType] int NULL DEFAULT (0),
    [FSiteOrderID] nvarchar(255) NULL,
    [FTagList] nvarchar(2000) NULL,
    [FWebShopID] nvarchar(50) NULL
)
GO

CREATE TABLE [dbo].[IC_RefundRecord] (
    [FEntryID] int NULL DEFAULT (0),
    [FItemID] int NULL DEFAULT (0),
    [FManageType] int NULL DEFAULT (0),
    [FOnlineReason] nvarchar(2000) NULL,
    [FQty] decimal(28,10) NULL DEFAULT (0),
    [FRecordDate] datetime NULL,
    [FRecorder] nvarchar(255) NULL,
    [FRefundAmount] decimal(28,10) NULL DEFAULT (0),
    [FRefundCode] nvarchar(255) NULL,
    [FRefundFID] int NULL DEFAULT (0),
    [FRemark] nvarchar(2000) NULL,
    [FServiceType] int NULL DEFAULT (0),
    [FSource] nvarchar(255) NULL,
    [FType] int NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[IC_Refunds] (
    [Faddress] nvarchar(255) NULL,
    [Fbuyer_nick] nvarchar(255) NULL,
    [Fcompany_name] nvarchar(255) NULL,
    [Fcreated] datetime NULL,
    [Fdesc] nvarchar(2000) NULL,
    [Fgood_status] nvarchar(50) NULL,
    [Fhas_good_return] bit NULL DEFAULT (0),
    [Fmodified] datetime NULL,
    [Fnum] int NULL DEFAULT (0),
    [Fnum_iid] bigint NULL DEFAULT (0),
    [Foid] bigint NULL DEFAULT (0),
    [Forder_status] nvarchar(50) NULL,
    [Fpayment] decimal(28,10) NULL DEFAULT (0),
    [Fprice] decimal(28,10) NULL DEFAULT (0),
    [Freason] nvarchar(2000) NULL,
    [Frefund_fee] decimal(28,10) NULL DEFAULT (0),
    [Frefund_id] bigint NULL DEFAULT (0),
    [Frefund_phase] nvarchar(255) NULL,
    [Frefund_status] nvarchar(50) NULL,
    [Frefund_version] nvarchar(255) NULL,
    [Fsid] bigint NULL DEFAULT (0),
    [Ftid] bigint NULL DEFAULT (0),
    [Fwebshopfid] int NULL DEFAULT (0),
    [Fwebshopid] nvarchar(50) NULL
)
GO

CREATE TABLE [dbo].[IC_RemarksConfig] (
    [FID] int NULL DEFAULT (0),
    [FKey] nvarchar(255) NULL,
    [FFieldName] nvarchar(255) NULL,
    [FVisible] int NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[IC_RemarksResult] (
    [FFieldName] nvarchar(255) NULL,
    [FID] int NULL DEFAULT (0),
    [FKey] nvarchar(255) NULL,
    [FPrefix] nvarchar(255) NULL,
    [FSuffix] nvarchar(255) NULL,
    [FValue] nvarchar(255) NULL
)
GO

CREATE TABLE [dbo].[ic_RemoteTransferOrder] (
    [FbillNo] nvarchar(255) NULL,
    [FDate] datetime NULL,
    [FDCStockID] int NULL DEFAULT (0),
    [FDeptID] int NULL DEFAULT (0),
    [FEmpiD] int NULL DEFAULT (0),
    [FID] int NULL DEFAULT (0),
    [FTplQueryStatus] int NULL DEFAULT (0),
    [FTplResult] nvarchar(2000) NULL,
    [FTplStatus] int NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[ic_RemoteTransferOrderEntry] (
    [FAuxPlanPrice] decimal(28,10) NULL DEFAULT (0),
    [FBadQty] decimal(28,10) NULL DEFAULT (0),
    [FBatchNo] nvarchar(255) NULL,
    [FDCSPID] int NULL DEFAULT (0),
    [FDCStockID] int NULL DEFAULT (0),
    [FDiffQty] decimal(28,10) NULL DEFAULT (0),
    [FEntryID] int NULL DEFAULT (0),
    [FID] int NULL DEFAULT (0),
    [FIndex] int NULL DEFAULT (0),
    [FInQty] decimal(28,10) NULL DEFAULT (0),
    [FItemID] int NULL DEFAULT (0),
    [FKFDate] datetime NULL,
    [FKFPeriod] nvarchar(255) NULL,
    [FOutQty] decimal(28,10) NULL DEFAULT (0),
    [FPeriodDate] datetime NULL
)
GO

CREATE TABLE [dbo].[IC_SaveAddressReachableInfo] (
    [FArrive] nvarchar(255) NULL,
    [FDeliveryCity] nvarchar(255) NULL,
    [FDeliveryDistrict] nvarchar(255) NULL,
    [FDeliveryProvince] nvarchar(255) NULL,
    [FNumber] nvarchar(255) NULL
)
GO

CREATE TABLE [dbo].[IC_SellerAddress] (
    [FContactID] int NULL DEFAULT (0),
    [FAddr] nvarchar(255) NULL,
    [FCity] nvarchar(255) NULL,
    [FContactName] nvarchar(255) NULL,
    [FCountry] nvarchar(255) NULL,
    [FMemo] nvarchar(2000) NULL,
    [FMobilePhone] nvarchar(255) NULL,
    [FPhone] nvarchar(255) NULL,
    [FProvince] nvarchar(255) NULL,
    [FSellerCompany] nvarchar(255) NULL,
    [FWebshopID] nvarchar(50) NULL,
    [FZipCode] nvarchar(255) NULL
)
GO

CREATE TABLE [dbo].[IC_SfexpressLogisticsOrder] (
    [FAgentMailNo] nvarchar(255) NULL,
    [FCustID] nvarchar(255) NULL,
    [FDestCode] nvarchar(255) NULL,
    [FExpressType] nvarchar(255) NULL,
    [FFilterResult] nvarchar(2000) NULL,
    [FID] int NULL DEFAULT (0),
    [FInsuredPremium] decimal(28,10) NULL DEFAULT (0),
    [FInsuredValue] decimal(28,10) NULL DEFAULT (0),
    [FLogisticsOrder] nvarchar(255) NULL,
    [FMailNo] nvarchar(255) NULL,
    [FNewOrderID] nvarchar(255) NULL,
    [FOrderID] nvarchar(255) NULL,
    [FOriginCode] nvarchar(255) NULL,
    [FParcelQuantity] decimal(28,10) NULL DEFAULT (0),
    [FPayMethod] nvarchar(255) NULL,
    [FRemark] nvarchar(2000) NULL,
    [FReturnTrackingNo] nvarchar(255) NULL,
    [FThirdArea] nvarchar(255) NULL
)
GO

CREATE TABLE [dbo].[IC_SfExpressType] (
    [FID] int NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[IC_SKU] (
    [FApproveStatus] nvarchar(50) NULL,
    [FCreatedTime] datetime NULL,
    [FIsHasSku] bit NULL DEFAULT (0),
    [FModifiedTime] datetime NULL,
    [FNumIID] bigint NULL DEFAULT (0),
    [FOuterID] nvarchar(255) NULL,
    [FPrice] decimal(28,10) NULL DEFAULT (0),
    [FProperties] nvarchar(2000) NULL,
    [FQuantity] decimal(28,10) NULL DEFAULT (0),
    [FSkuAliaName] nvarchar(255) NULL,
    [FSkuID] nvarchar(50) NULL,
    [FSkuName] nvarchar(255) NULL,
    [FStatus] nvarchar(50) NULL,
    [FWebShopFID] int NULL DEFAULT (0),
    [FWebshopID] nvarchar(50) NULL,
    [FWebShopType] int NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[IC_StockBillOrdersStatus] (
    [FID] int NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[IC_SynchCRMLog] (
    [FCreateTime] datetime NULL,
    [FLogDesc] nvarchar(2000) NULL,
    [FLogTypeCode] nvarchar(255) NULL
)
GO

CREATE TABLE [dbo].[IC_SynchLog] (
    [FCreateTime] datetime NULL,
    [FLogDesc] nvarchar(2000) NULL,
    [FRecordType] int NULL DEFAULT (0),
    [FTaskId] nvarchar(50) NULL,
    [FWebshopID] nvarchar(50) NULL,
    [FLogTypeCode] int NULL DEFAULT (0),
    [FWebOrderID] nvarchar(80) NULL
)
GO

CREATE TABLE [dbo].[IC_SynchSetting] (
    [FDesc] nvarchar(2000) NULL,
    [FID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [FSettingName] nvarchar(255) NULL,
    [FSettingValue] nvarchar(2000) NULL,
    [FSynchChanged] bit NULL DEFAULT (0),
    [FTaskId] nvarchar(50) NULL,
    [FWebShopFID] int NULL DEFAULT (0),
    [FWebShopID] nvarchar(50) NULL
)
GO

CREATE TABLE [dbo].[IC_SynchSettingTime] (
    [FBeginTime] datetime NULL,
    [FEndTime] datetime NULL,
    [FInterval] int NULL DEFAULT (0),
    [FIntervalUnit] nvarchar(10) NULL,
    [FSynchType] int NULL DEFAULT (0),
    [FWebShopFID] int NULL DEFAULT (0),
    [FWebShopID] nvarchar(50) NULL
)
GO

CREATE TABLE [dbo].[IC_SynchTPLLog] (
    [FCreateTime] datetime NULL,
    [FLogDesc] nvarchar(2000) NULL,
    [FLogTypeCode] nvarchar(255) NULL,
    [FRecordType] int NULL DEFAULT (0),
    [FTaskId] nvarchar(50) NULL,
    [FWebOrderID] nvarchar(80) NULL,
    [FWebTPLFID] int NULL DEFAULT (0),
    [FWebTPLID] nvarchar(255) NULL,
    [FWebTPLType] int NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[IC_SynchWebAccountLog] (
    [FLogDesc] nvarchar(2000) NULL,
    [FLogTypeCode] nvarchar(255) NULL,
    [FWebShopID] nvarchar(50) NULL
)
GO

CREATE TABLE [dbo].[IC_SyncSonCompany] (
    [FBrID] int NULL DEFAULT (0),
    [FState] int NULL DEFAULT (0),
    [FSyncDate] datetime NULL,
    [FSyncResult] nvarchar(2000) NULL
)
GO

CREATE TABLE [dbo].[IC_SyncStockLog] (
    [FRemark] nvarchar(2000) NULL,
    [FSyncDate] datetime NULL
)
GO

CREATE TABLE [dbo].[IC_SyncStockResult] (
    [FAvailableQty] decimal(28,10) NULL DEFAULT (0),
    [FInTimeQty] decimal(28,10) NULL DEFAULT (0),
    [FItemID] int NULL DEFAULT (0),
    [FLockQty] decimal(28,10) NULL DEFAULT (0),
    [FNumID] bigint NULL DEFAULT (0),
    [FOnlineQty] decimal(28,10) NULL DEFAULT (0),
    [FPackagedGoods] nvarchar(255) NULL,
    [FReservedQty] decimal(28,10) NULL DEFAULT (0),
    [FSkuID] nvarchar(50) NULL,
    [FState] int NULL DEFAULT (0),
    [FSyncDate] datetime NULL,
    [FSyncResult] nvarchar(2000) NULL,
    [FWebshopID] nvarchar(50) NULL,
    [FWebShopType] int NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[IC_SyncVIPCard] (
    [FCardNumber] nvarchar(255) NULL,
    [FMobile] nvarchar(255) NULL,
    [FState] int NULL DEFAULT (0),
    [FSyncDate] datetime NULL,
    [FSyncResult] nvarchar(2000) NULL
)
GO

CREATE TABLE [dbo].[IC_SyncVIPPoints] (
    [FAvailablePoints] decimal(28,10) NULL DEFAULT (0),
    [FCumulativePoints] decimal(28,10) NULL DEFAULT (0),
    [FMobile] nvarchar(255) NULL,
    [FState] int NULL DEFAULT (0),
    [FSyncDate] datetime NULL,
    [FSyncResult] nvarchar(2000) NULL,
    [FVIPNumber] nvarchar(255) NULL
)
GO

CREATE TABLE [dbo].[IC_SyncVIPResult] (
    [FMobile] nvarchar(255) NULL,
    [FState] int NULL DEFAULT (0),
    [FSyncDate] datetime NULL,
    [FSyncResult] nvarchar(2000) NULL,
    [FVIPNumber] nvarchar(255) NULL
)
GO

CREATE TABLE [dbo].[IC_TaobaoFreshAddress] (
    [FWebShopID] nvarchar(50) NULL
)
GO

CREATE TABLE [dbo].[IC_TaobaoFreshConfirmOrder] (
    [FDeliveryName] nvarchar(255) NULL,
    [FID] int NULL DEFAULT (0),
    [FModifyTime] datetime NULL,
    [FResult] nvarchar(2000) NULL,
    [FSendAddr] nvarchar(255) NULL,
    [FTel] nvarchar(255) NULL,
    [FWangwangId] nvarchar(255) NULL
)
GO

CREATE TABLE [dbo].[IC_TaobaoFreshWebOrder] (
    [FAlias] nvarchar(2000) NULL,
    [FBizCode] nvarchar(255) NULL,
    [FDeliveryType] int NULL DEFAULT (0),
    [FID] int NULL DEFAULT (0),
    [FIsElectronic] bit NULL DEFAULT (0),
    [FLogisType] int NULL DEFAULT (0),
    [FSellerID] nvarchar(255) NULL,
    [FSenderAddress] nvarchar(255) NULL,
    [FSenderMobilePhone] nvarchar(255) NULL,
    [FSenderName] nvarchar(255) NULL,
    [FSenderPhone] nvarchar(255) NULL,
    [FShortAddress] nvarchar(255) NULL,
    [FTime] datetime NULL,
    [FTradeId] bigint NULL DEFAULT (0),
    [FWaybillCode] nvarchar(255) NULL
)
GO

CREATE TABLE [dbo].[IC_TmcMsgList] (
    [FmsgContent] nvarchar(2000) NULL,
    [FMsgID] bigint NULL DEFAULT (0),
    [FMsgName] nvarchar(255) NULL,
    [FmsgRevTime] datetime NULL,
    [FPubTime] datetime NULL,
    [Fshopfid] int NULL DEFAULT (0),
    [Ftid] bigint NULL DEFAULT (0),
    [Ftype] nvarchar(50) NULL,
    [FUserNick] nvarchar(255) NULL
)
GO

CREATE TABLE [dbo].[IC_TplGoodsInventory] (
    [FErrorMsg] nvarchar(255) NULL,
    [FIsValid] bit NULL DEFAULT (0),
    [FItemID] int NULL DEFAULT (0),
    [FOrderQty] decimal(28,10) NULL DEFAULT (0),
    [FQty] decimal(28,10) NULL DEFAULT (0),
    [FStockID] int NULL DEFAULT (0),
    [FSyncNum] decimal(28,10) NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[IC_TPLRefundRecord] (
    [FCreateDate] datetime NULL,
    [FEntryID] int NULL DEFAULT (0),
    [FHelpCode] nvarchar(255) NULL,
    [FID] int NULL DEFAULT (0),
    [FNum] int NULL DEFAULT (0),
    [FStatus] int NULL DEFAULT (0),
    [FStockID] int NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[IC_Trade] (
    [FAdjustFee] decimal(28,10) NULL DEFAULT (0),
    [FAlipayNo] nvarchar(255) NULL,
    [FAlipayURL] nvarchar(2000) NULL,
    [FAvailableConfirmFee] decimal(28,10) NULL DEFAULT (0),
    [FBuyeralipayNo] nvarchar(255) NULL,
    [FBuyercodFee] decimal(28,10) NULL DEFAULT (0),
    [FBuyerEmail] nvarchar(255) NULL,
    [FBuyerFlag] int NULL DEFAULT (0),
    [FBuyerMessage] nvarchar(2000) NULL,
    [FBuyerNick] nvarchar(255) NULL,
    [FBuyerRate] bit NULL DEFAULT (0),
    [FCodFee] decimal(28,10) NULL DEFAULT (0),
    [FCodStatus] nvarchar(50) NULL,
    [FCommissionFee] decimal(28,10) NULL DEFAULT (0),
    [FConsignTime] datetime NULL,
    [FCreatedTime] datetime NULL,
    [FCurrencyNo] nvarchar(20) NULL,
    [FDiscountFee] decimal(28,10) NULL DEFAULT (0),
    [FEndTime] datetime NULL,
    [FExpressagencyFee] decimal(28,10) NULL DEFAULT (0),
    [FfenxiaoSendid] nvarchar(50) NULL,
    [FHasPostFee] bit NULL DEFAULT (0),
    [FID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [FInvoiceName] nvarchar(255) NULL,
    [FModifiedTime] datetime NULL,
    [FNeedWriteBackState] bit NULL DEFAULT (0),
    [FNum] int NULL DEFAULT (0),
    [FNumIID] bigint NULL DEFAULT (0),
    [FPayment] decimal(28,10) NULL DEFAULT (0),
    [FPayTime] datetime NULL,
    [FPostfee] decimal(28,10) NULL DEFAULT (0),
    [FPrice] decimal(28,10) NULL DEFAULT (0),
    [FPromotion] nvarchar(2000) NULL,
    [FReceivedPayment] decimal(28,10) NULL DEFAULT (0),
    [FReceiverAddress] nvarchar(255) NULL,
    [FReceiverCity] nvarchar(255) NULL,
    [FReceiverCountry] nvarchar(255) NULL,
    [FReceiverDistrict] nvarchar(255) NULL,
    [FReceiverMobile] nvarchar(255) NULL,
    [FReceiverName] nvarchar(255) NULL,
    [FReceiverPhone] nvarchar(255) NULL,
    [FReceiverState] nvarchar(255) NULL,
    [FReceiverZip] nvarchar(255) NULL,
    [FSellerAlipayNo] nvarchar(255) NULL,
    [FSellerCodFee] decimal(28,10) NULL DEFAULT (0),
    [FsellerEmail] nvarchar(255) NULL,
    [FSellerFlag] int NULL DEFAULT (0),
    [FSellerMemo] nvarchar(2000) NULL,
    [FSellerMobile] nvarchar(255) NULL,
    [FSellerName] nvarchar(255) NULL,
    [FSellerNick] nvarchar(255) NULL,
    [FSellerPhone] nvarchar(255) NULL,
    [FSellerRate] bit NULL DEFAULT (0),
    [FShippingType] nvarchar(50) NULL,
    [FStatus] nvarchar(50) NULL,
    [FTID] bigint NULL DEFAULT (0),
    [FTimeoutActionTime] datetime NULL,
    [FTitle] nvarchar(255) NULL,
    [FTotalFee] decimal(28,10) NULL DEFAULT (0),
    [FTradeFrom] nvarchar(100) NULL,
    [FTradeMemo] nvarchar(2000) NULL,
    [FType] nvarchar(50) NULL,
    [FWebShopFID] int NULL DEFAULT (0),
    [FWebshopID] nvarchar(50) NULL,
    [FWebShopType] int NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[IC_TradeOrderInfo] (
    [FPackage_center_code] nvarchar(255) NULL,
    [FPackage_center_name] nvarchar(255) NULL,
    [FSeller_id] nvarchar(255) NULL,
    [FSendAddress] nvarchar(255) NULL,
    [FSendArea] nvarchar(255) NULL,
    [FSendCity] nvarchar(255) NULL,
    [FSendProvince] nvarchar(255) NULL,
    [FSendTown] nvarchar(255) NULL,
    [Fshort_address] nvarchar(255) NULL,
    [FUnifiedPrint] nvarchar(255) NULL,
    [Fwaybill_code] nvarchar(255) NULL,
    [FWebShopID] nvarchar(50) NULL
)
GO

CREATE TABLE [dbo].[IC_UnDownOrders] (
    [FTid] bigint NULL DEFAULT (0),
    [FTime] datetime NULL,
    [FWebShopID] nvarchar(50) NULL
)
GO

CREATE TABLE [dbo].[IC_UploadWebOrderIndicator] (
    [FChildIDs] nvarchar(255) NULL,
    [FError] nvarchar(2000) NULL,
    [FID] int NULL DEFAULT (0),
    [FIsSplit] bit NULL DEFAULT (0),
    [FLogisticsNumber] nvarchar(255) NULL,
    [FLogisticsOrder] nvarchar(255) NULL,
    [FOrderID] nvarchar(255) NULL,
    [FSiteOrderID] nvarchar(255) NULL,
    [FTaskID] nvarchar(50) NULL,
    [FUpStatus] int NULL DEFAULT (0),
    [FWebshopID] nvarchar(50) NULL
)
GO

CREATE TABLE [dbo].[IC_UploadWebOrderIndicator_temp] (
    [FChildIDs] nvarchar(255) NULL,
    [FID] int NULL DEFAULT (0),
    [FIsSplit] bit NULL DEFAULT (0),
    [FLogisticsNumber] nvarchar(255) NULL,
    [FLogisticsOrder] nvarchar(255) NULL,
    [FOrderID] nvarchar(255) NULL,
    [FSiteOrderID] nvarchar(255) NULL,
    [FTaskID] nvarchar(50) NULL,
    [FUpStatus] int NULL DEFAULT (0),
    [FWebshopID] nvarchar(50) NULL,
    [fError] nvarchar(2000) NULL
)
GO

CREATE TABLE [dbo].[IC_UploadWebOrderTaskFlow] (
    [FAccount] int NULL DEFAULT (0),
    [Facct] nvarchar(255) NULL,
    [FCreateDate] datetime NULL,
    [FEndDate] datetime NULL,
    [FIDTableName] nvarchar(255) NULL,
    [FIP] nvarchar(255) NULL,
    [FpaTableName] nvarchar(255) NULL,
    [FProcess] int NULL DEFAULT (0),
    [FRewrite] int NULL DEFAULT (0),
    [FRowID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [FTaskID] nvarchar(50) NULL,
    [FUpStatus] int NULL DEFAULT (0),
    [FUptype] int NULL,
    [FUserName] nvarchar(255) NULL
)
GO

CREATE TABLE [dbo].[IC_VIPLevel] (
    [FID] int NULL DEFAULT (0),
    [FName] nvarchar(255) NULL
)
GO

CREATE TABLE [dbo].[IC_WaybillBranchInfo] (
    [FAddress_detail] nvarchar(255) NULL,
    [FArea] nvarchar(255) NULL,
    [FBranch_code] nvarchar(255) NULL,
    [FBranch_name] nvarchar(255) NULL,
    [FCity] nvarchar(255) NULL,
    [FCp_code] nvarchar(255) NULL,
    [FProvince] nvarchar(255) NULL,
    [FSeller_id] nvarchar(255) NULL,
    [FTown] nvarchar(255) NULL,
    [FWebShopID] nvarchar(50) NULL
)
GO

CREATE TABLE [dbo].[IC_WaybillOrderID] (
    [FID] int NULL DEFAULT (0),
    [FNewOrderID] nvarchar(255) NULL
)
GO

CREATE TABLE [dbo].[IC_WaybillProduct] (
    [FCp_code] nvarchar(255) NULL
)
GO

CREATE TABLE [dbo].[IC_Web2ERPOrders] (
    [FalipayAmount] decimal(28,10) NULL DEFAULT (0),
    [FAmount] decimal(28,10) NULL DEFAULT (0),
    [FAmountOld] decimal(28,10) NULL DEFAULT (0),
    [FAppraisalStatus] int NULL DEFAULT (0),
    [FApproveStatus] int NULL DEFAULT (0),
    [FBalanceAmount] decimal(28,10) NULL DEFAULT (0),
    [FBillDiscountFee] decimal(28,10) NULL DEFAULT (0),
    [FBiller] nvarchar(255) NULL,
    [FBuyerCodfee] decimal(28,10) NULL DEFAULT (0),
    [FBuyerEMail] nvarchar(255) NULL,
    [FBuyerFreightOld] decimal(28,10) NULL DEFAULT (0),
    [FBuyerMessage] nvarchar(2000) NULL,
    [FBuyerName] nvarchar(255) NULL,
    [FBuyerNick] nvarchar(255) NULL,
    [FBuyerPayMode] nvarchar(50) NULL,
    [FCheckStatus] int NULL DEFAULT (0),
    [Fchildorderid] nvarchar(255) NULL,
    [FChkDate] datetime NULL,
    [FChkMan] nvarchar(255) NULL,
    [FChkRem] nvarchar(2000) NULL,
    [FClassTypeID] int NULL DEFAULT (0),
    [FConsignee] nvarchar(255) NULL,
    [FCreatedate] datetime NULL,
    [FCurrencyID] nvarchar(20) NULL,
    [FDelayDay] int NULL DEFAULT (0),
    [FDeliveryAddress] nvarchar(255) NULL,
    [FDeliveryCity] nvarchar(255) NULL,
    [FDeliveryCountry] nvarchar(255) NULL,
    [FDeliveryDistrict] nvarchar(255) NULL,
    [FDeliveryProvince] nvarchar(255) NULL,
    [FDeliveryRemark] nvarchar(2000) NULL,
    [FDeliveryTime] nvarchar(50) NULL,
    [FDiscountFee] decimal(28,10) NULL DEFAULT (0),
    [FEmpID] int NULL DEFAULT (0),
    [FEMSorderType] int NULL DEFAULT (0),
    [FFeeBillNO] nvarchar(255) NULL,
    [FfenxiaoSendid] nvarchar(50) NULL,
    [FID] int NOT NULL,
    [FInnerInvoice] nvarchar(255) NULL,
    [FInvoiceName] nvarchar(255) NULL,
    [FInvoiceStatus] int NULL DEFAULT (0),
    [FIs_jzservice_order] nvarchar(10) NULL,
    [FIsAssignedExpress] bit NULL DEFAULT (0),
    [FIsBuyerAppraisal] bit NULL DEFAULT (0),
    [FIsClaim] bit NULL DEFAULT (0),
    [FIsCod] bit NULL DEFAULT (0),
    [FIsExport] bit NULL DEFAULT (0),
    [FisLocalChangeAddr] bit NULL DEFAULT (0),
    [FIsPrintExpress] bit NULL DEFAULT (0),
    [FIsPrintPick] bit NULL DEFAULT (0),
    [FIsPrintSend] bit NULL DEFAULT (0),
    [FIsSellerAppraisal] bit NULL DEFAULT (0),
    [FItemID] int NULL DEFAULT (0),
    [FLockMan] nvarchar(255) NULL,
    [FLockRem] nvarchar(2000) NULL,
    [FLockStatus] bit NULL DEFAULT (0),
    [FLogisticsComp] nvarchar(255) NULL,
    [FLogisticsCost] decimal(28,10) NULL DEFAULT (0),
    [FLogisticsDate] datetime NULL,
    [FLogisticsID] int NULL DEFAULT (0),
    [FLogisticsOrder] nvarchar(255) NULL,
    [FMergeOrder] nvarchar(2000) NULL,
    [FMergeStatus] nvarchar(2000) NULL,
    [FMobile] nvarchar(255) NULL,
    [FModifydate] datetime NULL,
    [FNumIID] bigint NULL DEFAULT (0),
    [FOnlineSendDate] datetime NULL,
    [FOrderDate] datetime NULL,
    [FOrderFlag] nvarchar(2) NULL,
    [FOrderID] nvarchar(255) NULL,
    [FOrderQty] decimal(28,10) NULL DEFAULT (0),
    [FOrderRem] nvarchar(2000) NULL,
    [FOrderStatus] int NULL DEFAULT (0),
    [FOrderType] int NULL DEFAULT (0),
    [FOutStockBillNO] nvarchar(255) NULL,
    [FPickDate] datetime NULL,
    [FPIckingGoodsStatus] int NULL DEFAULT (0),
    [FPickMan] nvarchar(255) NULL,
    [FPickRem] nvarchar(2000) NULL,
    [FPreBuyerCodfee] decimal(28,10) NULL DEFAULT (0),
    [FPreBuyerMessage] nvarchar(2000) NULL,
    [FPreChkMan] nvarchar(255) NULL,
    [FPreDiscountFee] decimal(28,10) NULL DEFAULT (0),
    [FPreOrderRem] nvarchar(2000) NULL,
    [FPrintExpressCount] int NULL DEFAULT (0),
    [FPrintSendCount] int NULL DEFAULT (0),
    [FReasonsForFailure] nvarchar(2000) NULL,
    [FSellerMessage] nvarchar(2000) NULL,
    [FSendType] int NULL DEFAULT (0),
    [FServerNO] nvarchar(255) NULL,
    [FShippingID] nvarchar(255) NULL,
    [FShippingMan] nvarchar(255) NULL,
    [FShippingRem] nvarchar(2000) NULL,
    [FShippingType] nvarchar(10) NULL,
    [FSiteEndDate] datetime NULL,
    [FSiteModifydate] datetime NULL,
    [FSiteOrderDate] datetime NULL,
    [FSiteOrderID] nvarchar(255) NULL,
    [FSitePayDate] datetime NULL,
    [FSrcNo] nvarchar(255) NULL,
    [FStockID] int NULL DEFAULT (0),
    [FTelephone] nvarchar(255) NULL,
    [FTotalFreight] decimal(28,10) NULL DEFAULT (0),
    [FTradeFrom] nvarchar(100) NULL,
    [FTransactionStatus] int NULL DEFAULT (0),
    [FTransactionType] nvarchar(20) NULL,
    [FTransCloseReason] nvarchar(2000) NULL,
    [FUniqueCode] decimal(18,0) IDENTITY(1,1) NOT NULL,
    [FUpLoadStatus] int NULL DEFAULT (0),
    [FVoidStatus] int NULL DEFAULT (0),
    [FWebShopFID] int NULL DEFAULT (0),
    [FWebshopID] nvarchar(50) NULL,
    [FWebShopType] int NULL DEFAULT (0),
    [FWeight] decimal(28,10) NULL DEFAULT (0),
    [FWeightStatus] bit NULL DEFAULT (0),
    [FWeighttingStatus] int NULL DEFAULT (0),
    [FZipCode] nvarchar(255) NULL,
    PRIMARY KEY (FID)
)
GO

CREATE TABLE [dbo].[IC_Web2ERPOrdersEntry] (
    [FAfterDiscountAmount] decimal(28,10) NULL DEFAULT (0),
    [FAmount] decimal(28,10) NULL DEFAULT (0),
    [FApplyDate] datetime NULL,
    [FApplyRem] nvarchar(2000) NULL,
    [FAttrCode] nvarchar(255) NULL,
    [FAuxID_3001] int NULL DEFAULT (0),
    [FAuxID_3002] int NULL DEFAULT (0),
    [FAuxID_3003] int NULL DEFAULT (0),
    [FAuxID_3004] int NULL DEFAULT (0),
    [FAuxID_3005] int NULL DEFAULT (0),
    [FAvailStock] decimal(28,10) NULL DEFAULT (0),
    [FBackChangeQuantity] decimal(28,10) NULL DEFAULT (0),
    [FBackMan] nvarchar(255) NULL,
    [FBackWarehouse] nvarchar(255) NULL,
    [FBarCode] nvarchar(255) NULL,
    [FBatchNo] nvarchar(255) NULL,
    [FBuyerAppraisal] nvarchar(255) NULL,
    [FBuyerAppraisalText] nvarchar(2000) NULL,
    [FBuyerFreight] decimal(28,10) NULL DEFAULT (0),
    [FBuyerMessage] nvarchar(2000) NULL,
    [FChangeRem] nvarchar(2000) NULL,
    [FCheckedQuantity] decimal(28,10) NULL DEFAULT (0),
    [FChildOrderID] nvarchar(255) NULL,
    [FCreatedate] datetime NULL,
    [FDiscountFee] decimal(28,10) NULL DEFAULT (0),
    [FEntryBillDiscountFee] decimal(28,10) NULL DEFAULT (0),
    [FEntryID] int IDENTITY(1,1) NOT NULL,
    [FID] int NOT NULL,
    [FIndex] int NOT NULL DEFAULT (0),
    [FIs_jzservice_order] nvarchar(10) NULL,
    [FIsFree] bit NULL DEFAULT (0),
    [FIsProductMeal] bit NULL DEFAULT (0),
    [FIsRowClose] bit NULL DEFAULT (0),
    [FIsShShip] bit NULL DEFAULT (0),
    [FItemID] int NULL DEFAULT (0),
    [FLogisticsID] int NULL DEFAULT (0),
    [FLogisticsOrder] nvarchar(255) NULL,
    [FMaterielCode] nvarchar(255) NULL,
    [FMealID] nvarchar(255) NULL,
    [FMealName] nvarchar(255) NULL,
    [FModifydate] datetime NULL,
    [FNumID] bigint NULL DEFAULT (0),
    [FNumIID] bigint NULL DEFAULT (0),
    [FOnlineTitle] nvarchar(255) NULL,
    [FOrderFrom] nvarchar(50) NULL,
    [FOrderID] nvarchar(255) NULL,
    [FOrderQty] decimal(28,10) NULL DEFAULT (0),
    [FOuterID] nvarchar(255) NULL,
    [FOutStockQuantity] decimal(28,10) NULL DEFAULT (0),
    [FPackagedGoods] nvarchar(255) NULL,
    [FPackagedGoodsFIndex] int NULL DEFAULT (0),
    [FPreParentID] int NULL DEFAULT (0),
    [FPrice] decimal(28,10) NULL DEFAULT (0),
    [FPromotionID] int NULL DEFAULT (0),
    [FQty] decimal(28,10) NULL DEFAULT (0),
    [FQuantity] decimal(28,10) NULL DEFAULT (0),
    [FRateStatus] nvarchar(50) NULL,
    [FRealStock] decimal(28,10) NULL DEFAULT (0),
    [FReasonsForFailure] nvarchar(2000) NULL,
    [FReceiptQty] decimal(28,10) NULL DEFAULT (0),
    [FRefundAmount] decimal(28,10) NULL DEFAULT (0),
    [FRefundFID] int NULL DEFAULT (0),
    [FRefundID] nvarchar(255) NULL,
    [FRefundModify] nvarchar(255) NULL,
    [FRefundStatus] int NULL DEFAULT (0),
    [FRefundStatusDetails] nvarchar(255) NULL,
    [FRefuseddate] datetime NULL,
    [FRefusedQuantity] decimal(28,10) NULL DEFAULT (0),
    [FRefuseRem] nvarchar(2000) NULL,
    [FReturnLogisticsCompany] nvarchar(255) NULL,
    [FReturnLogisticsOrder] nvarchar(255) NULL,
    [FSaleStatus] nvarchar(50) NULL,
    [FSellerAppraisal] nvarchar(255) NULL,
    [FSellerAppraisalText] nvarchar(2000) NULL,
    [FSellerMessage] nvarchar(2000) NULL,
    [FServiceStatus] int NULL DEFAULT (0),
    [FServiceType] int NULL DEFAULT (0),
    [FShipper] nvarchar(255) NULL,
    [FSiteOrderID] nvarchar(255) NULL,
    [FSkuID] nvarchar(50) NULL,
    [FSPID] int NULL DEFAULT (0),
    [FStatus] nvarchar(50) NULL,
    [FStockID] int NULL DEFAULT (0),
    [FStoreCode] nvarchar(255) NULL,
    [FTplReturnFail] nvarchar(255) NULL,
    [FTplReturnNum] nvarchar(255) NULL,
    [FTplReturnQueryStatus] int NULL DEFAULT (0),
    [FTplReturnStatus] int NULL DEFAULT (0),
    [FTplReturnStock] decimal(28,10) NULL DEFAULT (0),
    [FUnitID] int NULL DEFAULT (0),
    [FUpLoadStatus] int NULL DEFAULT (0),
    [FWebshopID] nvarchar(50) NULL
)
GO

CREATE TABLE [dbo].[IC_Web2ERPOrdersEntryEx] (
    [FTplRemark] nvarchar(2000) NULL
)
GO

CREATE TABLE [dbo].[IC_Web2ERPOrdersEx] (
    [FCreateDate] datetime NULL,
    [FID] int NOT NULL,
    [FInsuredValue] decimal(28,10) NULL DEFAULT (0),
    [FLogisticsState] int NULL DEFAULT (0),
    [FLotNumber] nvarchar(255) NULL,
    [FOrderID] nvarchar(255) NULL,
    [FParcelQuantity] decimal(28,10) NULL DEFAULT (0),
    [FSerialNumber] nvarchar(255) NULL,
    [FTpCode] nvarchar(255) NULL,
    [FTplCancelTimes] int NULL DEFAULT (0),
    [FTplFail] nvarchar(255) NULL,
    [FTplOrderID] nvarchar(255) NULL,
    [FTplQueryStatus] int NULL DEFAULT (0),
    [FTplRetryTimes] int NULL DEFAULT (0),
    [FTplReturnOrderID] nvarchar(255) NULL,
    [FTplStatus] int NULL DEFAULT (0),
    PRIMARY KEY (FID)
)
GO

CREATE TABLE [dbo].[IC_WebAccount] (
    [FWebshopID] nvarchar(50) NULL,
    [FAccountID] int NULL DEFAULT (0),
    [FAccountCode] nvarchar(255) NULL,
    [FAccountName] nvarchar(255) NULL,
    [FAccountType] nvarchar(50) NULL,
    [FGmtCreate] datetime NULL,
    [FGmtModified] datetime NULL,
    [FRelatedOrder] nvarchar(255) NULL,
    [FStatus] nvarchar(50) NULL
)
GO

CREATE TABLE [dbo].[IC_WebAccountBookBill] (
    [FAccountID] int NULL DEFAULT (0),
    [FAmount] decimal(28,10) NULL DEFAULT (0),
    [FBID] bigint NULL DEFAULT (0),
    [FBookTime] datetime NULL,
    [FDescription] nvarchar(2000) NULL,
    [FGmtCreate] datetime NULL,
    [FJournalType] nvarchar(50) NULL,
    [FOtherAlipayID] nvarchar(255) NULL,
    [FTaobaoAlipayID] nvarchar(255) NULL,
    [FWebShopID] nvarchar(50) NULL
)
GO

CREATE TABLE [dbo].[IC_WebAccountSetting] (
    [FAutoDown] nvarchar(255) NULL,
    [FAutoEndModifyTime] datetime NULL,
    [FAutoTime] nvarchar(5) NULL,
    [FCreateTime] datetime NULL,
    [FDownDay] int NULL DEFAULT (0),
    [FDownType] int NULL DEFAULT (0),
    [FItemID] int NULL DEFAULT (0),
    [FModifyTime] datetime NULL
)
GO

CREATE TABLE [dbo].[IC_WebAccountSettingTime] (
    [FAutoEndModifyTime] datetime NULL,
    [FWebShopID] nvarchar(50) NULL
)
GO

CREATE TABLE [dbo].[IC_WebAccountTemplate] (
    [FAccountID] int NULL DEFAULT (0),
    [FAccountName] nvarchar(255) NULL,
    [Frelatedorder] nvarchar(255) NULL
)
GO

CREATE TABLE [dbo].[IC_WebAttrName] (
    [FCid] bigint NULL DEFAULT (0),
    [FPid] bigint NULL DEFAULT (0),
    [FPropName] nvarchar(255) NULL,
    [FWebShopFID] int NULL DEFAULT (0),
    [FWebshopID] nvarchar(50) NULL,
    [FWebShopType] int NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[IC_WebAttrValue] (
    [FCid] bigint NULL DEFAULT (0),
    [FIsParent] bit NULL DEFAULT (0),
    [FName] nvarchar(255) NULL,
    [FNameAlias] nvarchar(255) NULL,
    [FPid] bigint NULL DEFAULT (0),
    [FSortOrder] nvarchar(255) NULL,
    [FStatus] int NULL DEFAULT (0),
    [FVid] bigint NULL DEFAULT (0),
    [FWebShopFID] int NULL DEFAULT (0),
    [FWebshopID] nvarchar(50) NULL,
    [FWebShopType] int NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[IC_WebBill] (
    [FAccountID] int NULL DEFAULT (0),
    [FAlipayID] nvarchar(255) NULL,
    [FAlipayMmail] nvarchar(255) NULL,
    [FAlipayNO] nvarchar(255) NULL,
    [FAlipayNotice] nvarchar(2000) NULL,
    [FAlipayOutNO] nvarchar(255) NULL,
    [FAmount] decimal(28,10) NULL DEFAULT (0),
    [FBid] bigint NULL DEFAULT (0),
    [FBizTime] datetime NULL,
    [FBookTime] datetime NULL,
    [FGmtCreate] datetime NULL,
    [FGmtModified] datetime NULL,
    [FNumID] bigint NULL DEFAULT (0),
    [FObjAlipayID] nvarchar(255) NULL,
    [FObjAlipayMail] nvarchar(255) NULL,
    [FOrderID] nvarchar(255) NULL,
    [FPaytime] datetime NULL,
    [Fstatus] nvarchar(50) NULL,
    [FTotalAmount] decimal(28,10) NULL DEFAULT (0),
    [FTradeID] bigint NULL DEFAULT (0),
    [FWebShopID] nvarchar(50) NULL
)
GO

CREATE TABLE [dbo].[IC_Weborder] (
    [FAdjustFee] decimal(28,10) NULL DEFAULT (0),
    [FBuyerNick] nvarchar(255) NULL,
    [FBuyerRate] bit NULL DEFAULT (0),
    [FCID] bigint NULL DEFAULT (0),
    [FCreatedTime] datetime NULL,
    [FDiscountFee] decimal(28,10) NULL DEFAULT (0),
    [FEntryID] int NULL DEFAULT (0),
    [FIsOversold] bit NULL DEFAULT (0),
    [FIsShShip] bit NULL DEFAULT (0),
    [FItemMealName] nvarchar(255) NULL,
    [FLastSynchTime] datetime NULL,
    [FModifiedTime] datetime NULL,
    [FNum] int NULL DEFAULT (0),
    [FNumIID] bigint NULL DEFAULT (0),
    [FOID] bigint NULL DEFAULT (0),
    [FOuterIID] nvarchar(255) NULL,
    [FouterSkuID] nvarchar(255) NULL,
    [FPayment] decimal(28,10) NULL DEFAULT (0),
    [FPrice] decimal(28,10) NULL DEFAULT (0),
    [FQuantity] decimal(28,10) NULL DEFAULT (0),
    [FRefundID] nvarchar(255) NULL,
    [FRefundStatus] nvarchar(50) NULL,
    [FSellerNick] nvarchar(255) NULL,
    [FSellerRate] bit NULL DEFAULT (0),
    [FSellerType] nvarchar(50) NULL,
    [FShipper] nvarchar(255) NULL,
    [FSkuID] nvarchar(50) NULL,
    [FSkuPropertiesName] nvarchar(255) NULL,
    [FStatus] nvarchar(50) NULL,
    [FStoreCode] nvarchar(255) NULL,
    [FTimeoutActionTime] datetime NULL,
    [FTitle] nvarchar(255) NULL,
    [FTotalFee] decimal(28,10) NULL DEFAULT (0),
    [FTradeID] bigint NULL DEFAULT (0),
    [FType] nvarchar(50) NULL
)
GO

CREATE TABLE [dbo].[IC_WeborderField] (
    [FFieldName] nvarchar(255) NULL,
    [FFieldType] int NULL DEFAULT (0),
    [FType] int NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[IC_WebShipment] (
    [FShipmentID] nvarchar(255) NULL,
    [FShipmentStatus] nvarchar(50) NULL,
    [FWebshopID] nvarchar(50) NULL
)
GO

-- 网店报表（报表下载任务3001：TradeSaveHelper.BuildReportSql）
CREATE TABLE [dbo].[IC_WebReport] (
    [FWebshopID] nvarchar(50) NULL,
    [FMarketPlaceId] nvarchar(255) NULL,
    [FReportType] nvarchar(255) NULL,
    [FStartDate] nvarchar(50) NULL,
    [FContent] nvarchar(max) NULL
)
GO

CREATE TABLE [dbo].[IC_WebShopAccessory] (
    [FData] nvarchar(2000) NULL,
    [FFileName] nvarchar(255) NULL,
    [FType] int NULL DEFAULT (0),
    [FWebshopID] nvarchar(50) NULL
)
GO

CREATE TABLE [dbo].[IC_WebShopClient] (
    [FBirthDate] datetime NULL,
    [FClassTypeID] int NULL DEFAULT (0),
    [FClientNo] nvarchar(255) NULL,
    [FCreateDate] datetime NULL,
    [FCreator] nvarchar(255) NULL,
    [FEmail] nvarchar(255) NULL,
    [FID] int NOT NULL,
    [FIsBlackList] bit NULL DEFAULT (0),
    [FModifier] nvarchar(255) NULL,
    [FModifyDate] datetime NULL,
    [FName] nvarchar(255) NULL,
    [FNick] nvarchar(255) NULL,
    [FSex] int NULL DEFAULT (0),
    [FWebShopFID] int NULL DEFAULT (0),
    [FWebShopType] int NULL DEFAULT (0),
    PRIMARY KEY (FID)
)
GO

CREATE TABLE [dbo].[IC_WebshopGoodCatalog] (
    [FCatname] nvarchar(255) NULL,
    [FCid] bigint NULL DEFAULT (0),
    [FWebShopFID] int NULL DEFAULT (0),
    [FWebshopID] nvarchar(50) NULL,
    [FWebShopType] int NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[IC_WebshopGoods] (
    [FApproveStatus] nvarchar(50) NULL,
    [FAuctionPoint] decimal(28,10) NULL DEFAULT (0),
    [FAuto_fill] nvarchar(255) NULL,
    [FCID2] bigint NULL DEFAULT (0),
    [FCodPostageID] int NULL DEFAULT (0),
    [FCreatedTime] datetime NULL,
    [FDelistTime] datetime NULL,
    [FDesc] nvarchar(2000) NULL,
    [FDetailURL] nvarchar(2000) NULL,
    [FEmsFee] decimal(28,10) NULL DEFAULT (0),
    [FExpressFee] decimal(28,10) NULL DEFAULT (0),
    [FFreightPayer] decimal(28,10) NULL DEFAULT (0),
    [FHasDiscount] bit NULL DEFAULT (0),
    [FHasInvoice] bit NULL DEFAULT (0),
    [FHasShowcase] bit NULL DEFAULT (0),
    [FHasWarranty] bit NULL DEFAULT (0),
    [FIncrement] nvarchar(255) NULL,
    [FInputPIDs] nvarchar(255) NULL,
    [FInputStr] nvarchar(2000) NULL,
    [FIs_3D] bit NULL DEFAULT (0),
    [FIsDisplay] bit NULL DEFAULT (0),
    [FIsEx] bit NULL DEFAULT (0),
    [FIsHasSku] bit NULL DEFAULT (0),
    [FIsPrepay] bit NULL DEFAULT (0),
    [FIsTaobao] bit NULL DEFAULT (0),
    [FIsTiming] bit NULL DEFAULT (0),
    [FIsVirtual] bit NULL DEFAULT (0),
    [FLastSynchTime] datetime NULL,
    [FListTime] datetime NULL,
    [FMainPicURI] nvarchar(2000) NULL,
    [FModifiedTime] datetime NULL,
    [FNick] nvarchar(255) NULL,
    [FNum] int NULL DEFAULT (0),
    [FNumIID] bigint NULL DEFAULT (0),
    [FOneStation] nvarchar(255) NULL,
    [FOuterID] nvarchar(255) NULL,
    [FPostageID] int NULL DEFAULT (0),
    [FPostFee] decimal(28,10) NULL DEFAULT (0),
    [FPrice] decimal(28,10) NULL DEFAULT (0),
    [FProductID] bigint NULL DEFAULT (0),
    [FPromotedService] nvarchar(255) NULL,
    [FPropertyAlias] nvarchar(2000) NULL,
    [FProps] nvarchar(2000) NULL,
    [FPropsName] nvarchar(255) NULL,
    [FScore] decimal(28,10) NULL DEFAULT (0),
    [FSecondKill] nvarchar(255) NULL,
    [FSellerCIDs] nvarchar(255) NULL,
    [FSellPromise] nvarchar(255) NULL,
    [FStuffStatus] nvarchar(50) NULL,
    [FTitle] nvarchar(255) NULL,
    [FType] nvarchar(50) NULL,
    [FValidThru] datetime NULL,
    [FViolation] nvarchar(255) NULL,
    [FVolume] decimal(28,10) NULL DEFAULT (0),
    [FWapDesc] nvarchar(2000) NULL,
    [FWapDetailURL] nvarchar(2000) NULL,
    [FWebShopFID] int NULL DEFAULT (0),
    [FWebshopID] nvarchar(50) NULL,
    [FWebShopType] int NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[IC_WebshopNoSyncGoods] (
    [FNumID] bigint NULL DEFAULT (0),
    [FReservedQty] decimal(28,10) NULL DEFAULT (0),
    [FSkuID] nvarchar(50) NULL,
    [FWebshopID] nvarchar(50) NULL,
    [FWebshopType] int NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[IC_WebshopProduct] (
    [FBinds] nvarchar(2000) NULL,
    [FBindsStr] nvarchar(2000) NULL,
    [FCatName] nvarchar(255) NULL,
    [FCid] bigint NULL DEFAULT (0),
    [FCreatedTime] datetime NULL,
    [FCustomerProps] nvarchar(2000) NULL,
    [FDesc] nvarchar(2000) NULL,
    [FLastSynchTime] datetime NULL,
    [FModifiedTime] datetime NULL,
    [FName] nvarchar(255) NULL,
    [FOuterId] nvarchar(255) NULL,
    [FPrice] decimal(28,10) NULL DEFAULT (0),
    [FProductId] bigint NULL DEFAULT (0),
    [FPropertyAlias] nvarchar(2000) NULL,
    [FProps] nvarchar(2000) NULL,
    [FPropsStr] nvarchar(2000) NULL,
    [FSaleNum] decimal(28,10) NULL DEFAULT (0),
    [FSaleProps] nvarchar(2000) NULL,
    [FSalePropsStr] nvarchar(2000) NULL,
    [FShopPrice] decimal(28,10) NULL DEFAULT (0),
    [FStandardPrice] decimal(28,10) NULL DEFAULT (0),
    [FStatus] int NULL DEFAULT (0),
    [FTsc] nvarchar(255) NULL,
    [FVerticalMarket] nvarchar(255) NULL,
    [FWebshopID] nvarchar(50) NULL
)
GO

CREATE TABLE [dbo].[IC_WebShopRecevier] (
    [FAddress] nvarchar(255) NULL,
    [FCity] nvarchar(255) NULL,
    [FCountry] nvarchar(255) NULL,
    [FDistrict] nvarchar(255) NULL,
    [FID] int NULL DEFAULT (0),
    [FIndex] int NULL DEFAULT (0),
    [FMobile] nvarchar(255) NULL,
    [FPhone] nvarchar(255) NULL,
    [FProvince] nvarchar(255) NULL,
    [FReceiverName] nvarchar(255) NULL,
    [FZipCode] nvarchar(255) NULL,
    [FEntryID] int IDENTITY(1,1) NOT NULL PRIMARY KEY
)
GO

CREATE TABLE [dbo].[IC_WebshopSyncGoods] (
    [FNumID] bigint NULL DEFAULT (0),
    [FReservedQty] decimal(28,10) NULL DEFAULT (0),
    [FSkuID] nvarchar(50) NULL,
    [FWebshopID] nvarchar(50) NULL,
    [FWebshopType] int NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[IC_WebShopToStock] (
    [FID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [FSPID] int NULL DEFAULT (0),
    [FStockID] int NULL DEFAULT (0),
    [FWebshopID] nvarchar(50) NULL,
    [FWebShopType] int NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[IC_WebshopToStorage] (
    [FAlipayID] nvarchar(255) NULL,
    [FAssignDelivery] nvarchar(255) NULL,
    [FDesc] nvarchar(2000) NULL,
    [FFreshAuthWebshopID] int NULL DEFAULT (0),
    [FID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [FIsCrmShop] bit NULL DEFAULT (0),
    [FIsSandBox] bit NULL DEFAULT (0),
    [FIsSyncStock] int NULL DEFAULT (0),
    [FIsTested] bit NULL DEFAULT (0),
    [FLoginName] nvarchar(255) NULL,
    [FName] nvarchar(255) NULL,
    [FName_CHT] nvarchar(255) NULL,
    [FPayAcctID] int NULL DEFAULT (0),
    [FPwd] nvarchar(255) NULL,
    [FRefreshTime] datetime NULL,
    [FRefreshToken] nvarchar(500) NULL,
    [FReservedMode] int NULL DEFAULT (0),
    [FReservedQty] decimal(28,10) NULL DEFAULT (0),
    [FReservedRatio] decimal(28,10) NULL DEFAULT (0),
    [FSellerAccount] nvarchar(255) NULL,
    [FSendAddress] nvarchar(255) NULL,
    [FSendCity] nvarchar(255) NULL,
    [FSendDistrict] nvarchar(255) NULL,
    [FSender] nvarchar(255) NULL,
    [FSenderTelphone] nvarchar(255) NULL,
    [FSendProvince] nvarchar(255) NULL,
    [FSessionKey] nvarchar(500) NULL,
    [FShopCategory] nvarchar(255) NULL,
    [FShopSaleMode] nvarchar(255) NULL,
    [FStartElectronicWebShopID] nvarchar(50) NULL,
    [FStockID] int NULL DEFAULT (0),
    [FStorage] nvarchar(80) NULL,
    [FSynchType] int NULL DEFAULT (0),
    [FTaskId] nvarchar(50) NULL,
    [FUnUsed] bit NULL DEFAULT (0),
    [FWangwangID] nvarchar(255) NULL,
    [FWebshopID] nvarchar(50) NULL,
    [FWebshopName] nvarchar(255) NULL,
    [FWebShopType] int NULL DEFAULT (0),
    [FWebshopWebsite] nvarchar(255) NULL
)
GO

CREATE TABLE [dbo].[IC_WebshopToStorageMap] (
    [FStockID] int NULL DEFAULT (0),
    [FWebshopID] nvarchar(50) NULL,
    [FWebshopType] int NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[IC_WebtplGoods] (
    [FHasSync] bit NULL DEFAULT (0),
    [FItemID] int NULL DEFAULT (0),
    [FSerialOutbound] nvarchar(255) NULL,
    [FSyncResult] nvarchar(2000) NULL,
    [FSyncStatus] int NULL DEFAULT (0),
    [FTplItemID] nvarchar(255) NULL,
    [FWebtplID] nvarchar(255) NULL,
    [FWebTplType] int NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[IC_WebTPLPOOrderQuery] (
    [FBillNo] nvarchar(255) NULL,
    [FClose_date] datetime NULL,
    [FErp_Order_Num] nvarchar(255) NULL,
    [FInterID] int NULL DEFAULT (0),
    [FRefreshTime] datetime NULL,
    [FRemark] nvarchar(2000) NULL,
    [FWebtplID] nvarchar(255) NULL,
    [FWebtplType] int NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[IC_WebTPLPOOrderQueryEntry] (
    [FAuxStockQty] decimal(28,10) NULL DEFAULT (0),
    [FEntryID] int NULL DEFAULT (0),
    [FExpiration_date] datetime NULL,
    [FID] int NULL DEFAULT (0),
    [FInterID] int NULL DEFAULT (0),
    [FInventory_sts] nvarchar(50) NULL,
    [FItemID] int NULL DEFAULT (0),
    [FLot] nvarchar(80) NULL,
    [FQty] decimal(28,10) NULL DEFAULT (0),
    [FVendor] nvarchar(80) NULL,
    [serialNumberList] nvarchar(2000) NULL
)
GO

-- columns in the order TPLDAL.SaveInventoryQueryResult inserts them (INSERT ... VALUES without a column list)
CREATE TABLE [dbo].[IC_WEBTPLStockInventory] (
    [FItemID] int NULL DEFAULT (0),
    [FWebTplType] int NULL DEFAULT (0),
    [FWebtplID] nvarchar(255) NULL,
    [FStockNum] decimal(28,10) NULL DEFAULT (0),
    [FRefreshTime] datetime NULL,
    [on_hand_qty] decimal(28,10) NULL DEFAULT (0),
    [expiration_date] datetime NULL,
    [inventory_sts] nvarchar(50) NULL
)
GO

CREATE TABLE [dbo].[IC_WebtplToStorage] (
    [FIsbad] int NULL DEFAULT (0),
    [FLoginName] nvarchar(255) NULL,
    [FSessionKey] nvarchar(255) NULL,
    [FStockID] int NULL DEFAULT (0),
    [FtplCategory] nvarchar(255) NULL,
    [FtplStatus] int NULL DEFAULT (0),
    [FUnUsed] bit NULL DEFAULT (0),
    [FWebtplID] nvarchar(255) NULL,
    [FWebtplName] nvarchar(255) NULL,
    [FWebtplType] int NULL DEFAULT (0),
    [FID] int IDENTITY(1,1) NOT NULL PRIMARY KEY
)
GO

CREATE TABLE [dbo].[ICInventory_WebShop] (
    [FCheckStatus] int NULL DEFAULT (0),
    [FID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [FItemID] int NULL DEFAULT (0),
    [FNumIID] bigint NULL DEFAULT (0),
    [FOrderQty] decimal(28,10) NULL DEFAULT (0),
    [FOrderStatus] int NULL DEFAULT (0),
    [FPreChkMan] nvarchar(255) NULL,
    [FQty] decimal(28,10) NULL DEFAULT (0),
    [FSkuid] nvarchar(50) NULL,
    [FStockID] int NULL DEFAULT (0),
    [FTransactionStatus] int NULL DEFAULT (0),
    [FWebshopID] nvarchar(50) NULL,
    [FWebShopQty] decimal(28,10) NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[t_PackagedGoods] (
    [FClassTypeID] int NULL DEFAULT (0),
    [FGoodsCode] nvarchar(255) NULL,
    [FGoodsQty] decimal(28,10) NULL DEFAULT (0),
    [FGoodsUnit] nvarchar(255) NULL,
    [FID] int NULL DEFAULT (0),
    [FMultiCheckStatus] smallint NULL DEFAULT (0),
    [FNumID] bigint NULL DEFAULT (0),
    [FNumIID] bigint NULL DEFAULT (0),
    [FReservedQty] decimal(28,10) NULL DEFAULT (0),
    [FSkuID] nvarchar(50) NULL,
    [FWebshopID] nvarchar(50) NULL,
    [FWebShopType] int NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[t_PackagedGoodsEntry] (
    [FAuxPropID] int NULL DEFAULT (0),
    [FID] int NULL DEFAULT (0),
    [FIndex] int NULL DEFAULT (0),
    [FItemID] int NULL DEFAULT (0),
    [FPrice] decimal(28,10) NULL DEFAULT (0),
    [FQtyScrap] decimal(28,10) NULL DEFAULT (0),
    [FSCStockID] int NULL DEFAULT (0),
    [FUnitID] int NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[t_Vendor] (
    [FIsUpload] bit NULL DEFAULT (0),
    [FRemark] nvarchar(2000) NULL,
    [FUploadDate] datetime NULL,
    [FVendorID] nvarchar(255) NULL,
    [FVendorName] nvarchar(255) NULL
)
GO

CREATE TABLE [dbo].[TaskFlow] (
    [FPriority] int NULL DEFAULT (0),
    [FprogressMemo] nvarchar(2000) NULL,
    [FProgressPer] int NULL DEFAULT (0),
    [FRefreshTime] datetime NULL,
    [FStatus] int NULL DEFAULT (0),
    [FTaskId] nvarchar(50) NULL,
    [FTaskName] nvarchar(200) NULL,
    [FTaskType] int NULL DEFAULT (0),
    [FUserName] nvarchar(255) NULL,
    [FWebShopID] nvarchar(50) NULL
)
GO

-- 第三方仓储任务（DownManager.StartTPLTask 读 FTaskType、FWebtplID、FWebTplType、FTaskName）：FTaskName 是任务参数
-- （上传商品：物料内码列表；上传采购/出库/退货单：单据内码列表；供应商：供应商内码列表），FWebtplID 为空取该类型的第一个仓库
CREATE TABLE [dbo].[TPLTaskFlow] (
    [FprogressPer] int NULL DEFAULT (0),
    [FRefreshTime] datetime NULL,
    [FRemark] nvarchar(2000) NULL,
    [FStatus] int NULL DEFAULT (0),
    [FTaskId] nvarchar(50) NULL,
    [FTaskName] nvarchar(2000) NULL,
    [FTaskType] int NULL DEFAULT (0),
    [FWebtplID] nvarchar(255) NULL,
    [FWebTpltype] int NULL DEFAULT (0)
)
GO
-- 会员营销配置（ToBeVIPBLL：第2行为生日前3天、7天短信）
CREATE TABLE [dbo].[IC_VIPMarketingConfig] (
    [FID] int NOT NULL PRIMARY KEY,
    [FName] nvarchar(255) NULL,
    [FIsStart] bit NULL DEFAULT (0),
    [FSendUpdateDate] datetime NULL
)
GO
