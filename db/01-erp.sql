-- Schema of the Kingdee KIS/K3 account database (ERP side): the K3 base-data and bill tables that the ECP jobs read and
-- write, with only the columns that the code names (plus keys); the report settings tables are in 20-report.sql. Plain T-SQL, also valid on a real SQL Server.
-- The loader (./test.sh, ./start.sh) runs every db/*.sql in name order into database AIS20260101.
-- Columns the middleware adds to ERP tables (SEOrder.FTpl*, POOrder.FTpl*, t_Item.UUID …) are part of the tables here.
GO
-- bill numbering (TPLDAL.GetNewBillID, clsBillCodeRule): the rules of a bill type in t_billcoderule (FProjectID 1 fixed text
-- FProjectVal, 2 date, 3 serial number FProjectVal of FLength digits, other: a field of the bill; FIsBy 1 numbers by the
-- text before the serial in t_billcodeby); ICBillNo keeps the current number; a bill type is a class type (icclasstype,
-- icclasstableinfo, icclasstypeentry) or a transaction type whose template (ictransactiontype, ictemplate FCtlType 4) names the number field
CREATE TABLE [dbo].[ICBillNo] (
    [FBillID] int NULL DEFAULT (0),
    [FCurNo] nvarchar(255) NULL
)
GO

CREATE TABLE [dbo].[icclasstableinfo] (
    [FClassTypeID] int NULL DEFAULT (0),
    [FKey] nvarchar(255) NULL,
    [FKeyWord] nvarchar(255) NULL,
    [FFieldName] nvarchar(255) NULL,
    [FPage] int NULL DEFAULT (0),
    [FTableName] nvarchar(255) NULL
)
GO

CREATE TABLE [dbo].[icclasstype] (
    [FBillTypeID] int NULL DEFAULT (0),
    [FID] int NULL DEFAULT (0),
    [FName] nvarchar(255) NULL,
    [FTableName] nvarchar(255) NULL
)
GO

CREATE TABLE [dbo].[icclasstypeentry] (
    [FParentID] int NULL DEFAULT (0),
    [FIndex] int NULL DEFAULT (0),
    [FKey] nvarchar(255) NULL,
    [FFieldName] nvarchar(255) NULL,
    [FTableName] nvarchar(255) NULL
)
GO

-- ICInventory: stock by item, warehouse, place, batch, MTO number, shelf life (FKFPeriod days) and production date (FKFDate
-- as text, '' for none), as the stock-bill jobs match them
CREATE TABLE [dbo].[ICInventory] (
    [FAuxPropID] int NULL DEFAULT (0),
    [FBal] decimal(28,10) NULL DEFAULT (0),
    [FBatchNo] nvarchar(255) NULL,
    [FBrNo] varchar(10) NULL,
    [FItemID] int NULL DEFAULT (0),
    [FKFDate] nvarchar(255) NULL DEFAULT (''),
    [FKFPeriod] int NULL DEFAULT (0),
    [FMTONo] nvarchar(255) NULL DEFAULT (''),
    [FQty] decimal(28,10) NULL DEFAULT (0),
    [FQtyLock] decimal(28,10) NULL DEFAULT (0),
    [FSecQty] decimal(28,10) NULL DEFAULT (0),
    [FStockID] int NULL DEFAULT (0),
    [FStockPlaceID] int NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[ICInventory_FZ] (
    [FAuxPropID] int NULL DEFAULT (0),
    [FItemID] int NULL DEFAULT (0),
    [FQty] decimal(28,10) NULL DEFAULT (0),
    [FStockID] int NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[ICMaxNum] (
    [FInterID] int NULL DEFAULT (0),
    [FMaxNum] int NULL DEFAULT (0),
    [FTableName] varchar(50) NOT NULL,
    PRIMARY KEY (FTableName)
)
GO

CREATE TABLE [dbo].[ICStockBill] (
    [FAuxPlanPrice] decimal(28,10) NULL DEFAULT (0),
    [FAuxQtyMust] decimal(28,10) NULL DEFAULT (0),
    [FBillerID] int NULL DEFAULT (0),
    [FBillNo] nvarchar(255) NULL,
    [FBrID] int NULL DEFAULT (0),
    [FBrNo] nvarchar(255) NULL,
    [FCancellation] nvarchar(255) NULL,
    [FCheckDate] datetime NULL,
    [FCheckerID] int NULL DEFAULT (0),
    [FCussentAcctID] int NULL DEFAULT (0),
    [FDCSPID] int NULL DEFAULT (0),
    [FDCStockID] int NULL DEFAULT (0),
    [FDeptID] int NULL DEFAULT (0),
    [FEmpID] int NULL DEFAULT (0),
    [FExplanation] nvarchar(255) NULL,
    [FFManagerID] int NULL DEFAULT (0),
    [FHookStatus] int NULL DEFAULT (0),
    [FInterID] int NOT NULL,
    [FItemID] int NULL DEFAULT (0),
    [FKFDate] datetime NULL,
    [FManagerID] int NULL DEFAULT (0),
    [FManageType] int NULL DEFAULT (0),
    [FMarketingStyle] nvarchar(255) NULL,
    [FMultiCheckDate1] datetime NULL,
    [FMultiCheckDate2] datetime NULL,
    [FMultiCheckDate3] datetime NULL,
    [FMultiCheckDate4] datetime NULL,
    [FMultiCheckDate5] datetime NULL,
    [FMultiCheckDate6] datetime NULL,
    [FMultiCheckStatus] smallint NULL DEFAULT (0),
    [FNumIID] bigint NULL DEFAULT (0),
    [FOrgBillInterID] int NULL DEFAULT (0),
    [FPOOrdBillNo] nvarchar(255) NULL,
    [FPrintCount] int NULL DEFAULT (0),
    [FRelateBrID] int NULL DEFAULT (0),
    [FROB] nvarchar(255) NULL,
    [FSaleStyle] nvarchar(255) NULL,
    [FSelTranType] int NULL DEFAULT (0),
    [FSettleDate] datetime NULL,
    [FSkuID] nvarchar(50) NULL,
    [FSManagerID] int NULL DEFAULT (0),
    [FSourceBillNo] nvarchar(255) NULL,
    [FSourceInterID] int NULL DEFAULT (0),
    [FSourceTranTypeID] int NULL DEFAULT (0),
    [FStatus] int NULL DEFAULT (0),
    [FSupplyID] int NULL DEFAULT (0),
    [FTranType] int NULL DEFAULT (0),
    [FUpStockWhenSave] nvarchar(255) NULL,
    [FUUID] nvarchar(50) NULL,
    [FVchInterID] int NULL DEFAULT (0),
    [FDate] datetime NULL,
    [FPOStyle] nvarchar(255) NULL,
    PRIMARY KEY (FInterID)
)
GO

CREATE TABLE [dbo].[ICStockBillEntry] (
    [FAuxPrice] decimal(28,10) NULL DEFAULT (0),
    [FAuxPropID] int NULL DEFAULT (0),
    [FAuxQty] decimal(28,10) NULL DEFAULT (0),
    [FAuxQtyMust] decimal(28,10) NULL DEFAULT (0),
    [FBatchNo] nvarchar(255) NULL,
    [FBrNo] nvarchar(255) NULL,
    [FBuyerFreight] decimal(28,10) NULL DEFAULT (0),
    [FConsignAmount] decimal(28,10) NULL DEFAULT (0),
    [FConsignPrice] decimal(28,10) NULL DEFAULT (0),
    [FDCSPID] int NULL DEFAULT (0),
    [FDCStockID] int NULL DEFAULT (0),
    [FDiscountAmount] decimal(28,10) NULL DEFAULT (0),
    [FDiscountRate] nvarchar(255) NULL,
    [FEntryID] int NOT NULL,
    [FID] int NULL DEFAULT (0),
    [FInterID] int NOT NULL,
    [FIsLock] bit NULL DEFAULT (0),
    [FItemID] int NULL DEFAULT (0),
    [FItemID_Out] nvarchar(255) NULL,
    [FKFDate] datetime NULL,
    [FKFPeriod] nvarchar(255) NULL,
    [FMTONo] nvarchar(255) NULL DEFAULT (''),
    [FName] nvarchar(255) NULL,
    [FNote] nvarchar(255) NULL,
    [FNumber] nvarchar(255) NULL,
    [FPeriodDate] datetime NULL,
    [FPlanMode] nvarchar(255) NULL,
    [FQty] decimal(28,10) NULL DEFAULT (0),
    [FQtyMust] decimal(28,10) NULL DEFAULT (0),
    [FSecCoefficient] decimal(28,10) NULL DEFAULT (0),
    [FSecQty] decimal(28,10) NULL DEFAULT (0),
    [FSourceEntryId] int NULL DEFAULT (0),
    [FSourceInterID] int NULL DEFAULT (0),
    [FSourceTranType] int NULL DEFAULT (0),
    [FUnitID] int NULL DEFAULT (0),
    [FAmount] decimal(28,10) NULL DEFAULT (0),
    [FPrice] decimal(28,10) NULL DEFAULT (0),
    [FSourceBillNo] nvarchar(255) NULL,
    [FOrderBillNo] nvarchar(255) NULL,
    [FOrderEntryID] int NULL DEFAULT (0),
    [FOrderInterID] int NULL DEFAULT (0),
    PRIMARY KEY (FInterID, FEntryID)
)
GO

CREATE TABLE [dbo].[ictemplate] (
    [Fctltype] int NULL DEFAULT (0),
    [Ffieldname] nvarchar(255) NULL,
    [Fid] int NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[ictransactiontype] (
    [Fheadtable] nvarchar(255) NULL,
    [Fid] int NULL DEFAULT (0),
    [Ftemplateid] int NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[ICVIP] (
    [FMix_mobile] nvarchar(255) NULL,
    [FMobile] nvarchar(255) NULL,
    [FVIPLevel] int NULL DEFAULT (0),
    [FPoint] decimal(28,10) NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[POInventory] (
    [FAuxPropID] int NULL DEFAULT (0),
    [FBal] decimal(28,10) NULL DEFAULT (0),
    [FBatchNo] nvarchar(255) NULL,
    [FBrNo] nvarchar(255) NULL,
    [FItemID] int NULL DEFAULT (0),
    [FKFDate] datetime NULL,
    [FKFPeriod] nvarchar(255) NULL,
    [FMTONo] nvarchar(255) NULL,
    [FQty] decimal(28,10) NULL DEFAULT (0),
    [FSecQty] decimal(28,10) NULL DEFAULT (0),
    [FStockID] int NULL DEFAULT (0),
    [FStockPlaceID] int NULL DEFAULT (0),
    [FStockTypeID] int NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[POOrder] (
    [FBillNo] nvarchar(255) NULL,
    [FDate] datetime NULL,
    [FDeptID] int NULL DEFAULT (0),
    [FEmpID] int NULL DEFAULT (0),
    [FExchangeRate] decimal(28,10) NULL DEFAULT (0),
    [FExplanation] nvarchar(255) NULL,
    [FInterID] int NOT NULL,
    [FPOStyle] int NULL DEFAULT (0),
    [FStatus] smallint NULL DEFAULT (0),
    [FSupplyID] int NULL DEFAULT (0),
    [FTplFail] nvarchar(255) NULL,
    [FTplflat] nvarchar(255) NULL,
    [FTplIsPutIn] nvarchar(255) NULL DEFAULT (''),
    [FTplQueryStatus] int NULL DEFAULT (0),
    [FTplStatus] int NULL DEFAULT (0),
    [FTplStock] nvarchar(255) NULL,
    [FTranType] int NULL DEFAULT (71),
    [FClosed] int NULL DEFAULT (0),
    PRIMARY KEY (FInterID)
)
GO

CREATE TABLE [dbo].[POOrderEntry] (
    [FAuxStockQty] decimal(28,10) NULL DEFAULT (0),
    [FDate] datetime NULL,
    [FEntryID] int NOT NULL,
    [FInterID] int NOT NULL,
    [FItemID] int NULL DEFAULT (0),
    [FPrice] decimal(28,10) NULL DEFAULT (0),
    [FQty] decimal(28,10) NULL DEFAULT (0),
    [FTplEFail] nvarchar(255) NULL,
    [FTplEStatus] int NULL DEFAULT (0),
    [FAuxQty] decimal(28,10) NULL DEFAULT (0),
    [FMrpClosed] int NULL DEFAULT (0),
    [FStockQty] decimal(28,10) NULL DEFAULT (0),
    PRIMARY KEY (FInterID, FEntryID)
)
GO

CREATE TABLE [dbo].[SEOrder] (
    [FBillNo] nvarchar(255) NULL,
    [FCustID] nvarchar(255) NULL,
    [FDate] datetime NULL,
    [FDeliveryAddress] nvarchar(255) NULL,
    [FDeliveryCity] nvarchar(255) NULL,
    [FDeliveryDistrict] nvarchar(255) NULL,
    [FDeliveryProvince] nvarchar(255) NULL,
    [FDeptID] int NULL DEFAULT (0),
    [FExchangeRate] decimal(28,10) NULL DEFAULT (0),
    [FExplanation] nvarchar(255) NULL,
    [FInterID] int NOT NULL,
    [FMobile] nvarchar(255) NULL,
    [FReceiverName] nvarchar(255) NULL,
    [FTplFail] nvarchar(255) NULL,
    [FTplflat] nvarchar(255) NULL,
    [FTplIsPutIn] nvarchar(255) NULL DEFAULT (''),
    [FTplStatus] int NULL DEFAULT (0),
    [Ftplstock] nvarchar(255) NULL,
    [FWDOrderBillNo] nvarchar(255) NULL,
    [FClosed] int NULL DEFAULT (0),
    [FStatus] smallint NULL DEFAULT (0),
    PRIMARY KEY (FInterID)
)
GO

CREATE TABLE [dbo].[SEOrderEntry] (
    [Fauxprice] decimal(28,10) NULL DEFAULT (0),
    [FDate] datetime NULL,
    [FEntryID] int NOT NULL,
    [FInterID] int NOT NULL,
    [FItemID] int NULL DEFAULT (0),
    [FPrice] decimal(28,10) NULL DEFAULT (0),
    [FQty] decimal(28,10) NULL DEFAULT (0),
    [FTplEFail] nvarchar(255) NULL,
    [FTplEStatus] int NULL DEFAULT (0),
    [FAuxQty] decimal(28,10) NULL DEFAULT (0),
    [FAuxStockQty] decimal(28,10) NULL DEFAULT (0),
    [FMrpClosed] int NULL DEFAULT (0),
    [FStockQty] decimal(28,10) NULL DEFAULT (0),
    PRIMARY KEY (FInterID, FEntryID)
)
GO

CREATE TABLE [dbo].[SEOutStock] (
    [FCheckDate] datetime NULL,
    [FInterID] int NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[SEOutStockEntry] (
    [FInterID] int NULL DEFAULT (0),
    [FSourceBillNo] nvarchar(255) NULL
)
GO

CREATE TABLE [dbo].[t_Account] (
    [FAccountID] int NULL DEFAULT (0),
    [FGroupID] int NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[t_Account_Reference] (
    [FAccount] nvarchar(255) NULL,
    [FRAccount] int NULL DEFAULT (0),
    [FRAccountID] int NULL DEFAULT (0),
    [Froof] nvarchar(255) NULL
)
GO

CREATE TABLE [dbo].[t_AuxItem] (
    [FItemClassID] int NULL DEFAULT (0),
    [FItemID] int NULL DEFAULT (0),
    [FNumber] nvarchar(255) NULL,
    [FzAux3001] nvarchar(255) NULL,
    [FzAux3002] nvarchar(255) NULL,
    [FzAux3003] nvarchar(255) NULL,
    [FzAux3004] nvarchar(255) NULL,
    [FzAux3005] nvarchar(255) NULL
)
GO

CREATE TABLE [dbo].[t_Barcode] (
    [FBarCode] nvarchar(255) NULL,
    [FItemID] int NULL DEFAULT (0),
    [FTypeID] int NULL DEFAULT (0),
    [FUnitID] int NULL DEFAULT (0),
    [FCodeType] int NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[t_billcodeby] (
    [FBillTypeID] int NULL DEFAULT (0),
    [FFormatChar] nvarchar(255) NULL,
    [FNumMax] nvarchar(255) NULL,
    [FProjectVal] nvarchar(255) NULL
)
GO

CREATE TABLE [dbo].[t_billcoderule] (
    [FID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [FAddChar] nvarchar(255) NULL DEFAULT (''),
    [Fbilltype] int NULL DEFAULT (0),
    [Fbilltypeid] int NULL DEFAULT (0),
    [FClassIndex] int NULL DEFAULT (0),
    [Fformatindex] int NULL DEFAULT (0),
    [FIsBy] int NOT NULL DEFAULT (0),
    [FLength] int NULL DEFAULT (0),
    [Fprojectid] int NULL DEFAULT (0),
    [FProjectVal] nvarchar(255) NULL,
    [FReChar] nvarchar(255) NULL DEFAULT ('')
)
GO

CREATE TABLE [dbo].[t_checkproject] (
    [Fbilltypeid] int NULL DEFAULT (0),
    [Ffield] nvarchar(255) NULL,
    [Ftable] nvarchar(255) NULL
)
GO

CREATE TABLE [dbo].[t_Currency] (
    [FCurrencyID] int NOT NULL,
    [FNumber] nvarchar(255) NULL,
    [FName] nvarchar(255) NULL,
    [FScale] int NULL DEFAULT (0),
    [FExchangeRate] decimal(28,10) NULL DEFAULT (0),
    PRIMARY KEY (FCurrencyID)
)
GO

CREATE TABLE [dbo].[t_Emp] (
    [FItemID] int NOT NULL,
    [FMobilePhone] nvarchar(255) NULL,
    [FName] nvarchar(255) NULL,
    [FNumber] nvarchar(80) NULL,
    PRIMARY KEY (FItemID)
)
GO

CREATE TABLE [dbo].[t_ICItem] (
    [FAuxClassID] int NULL DEFAULT (0),
    [FBarcode] nvarchar(255) NULL,
    [FBatchManager] bit NOT NULL DEFAULT (0),
    [FComTypeID] int NULL DEFAULT (0),
    [FCubageDecimal] int NULL DEFAULT (0),
    [FCubicMeasure] decimal(28,10) NULL DEFAULT (0),
    [FDefaultLoc] nvarchar(255) NULL,
    [FDeleted] smallint NULL DEFAULT (0),
    [FErpClsID] int NULL DEFAULT (0),
    [FFullName] nvarchar(255) NULL,
    [FGrossWeight] decimal(28,10) NULL DEFAULT (0),
    [FHeight] decimal(28,10) NULL DEFAULT (0),
    [FHighLimit] decimal(28,10) NULL DEFAULT (0),
    [FIsSnManage] smallint NULL DEFAULT (0),
    [FISKFPeriod] bit NULL DEFAULT (0),
    [FItemID] int NOT NULL,
    [FKFPeriod] decimal(28,10) NULL DEFAULT (0),
    [FLenDecimal] int NULL DEFAULT (0),
    [FLength] decimal(28,10) NULL DEFAULT (0),
    [FLowLimit] decimal(28,10) NULL DEFAULT (0),
    [FMaund] decimal(28,10) NULL DEFAULT (0),
    [FModel] nvarchar(255) NULL,
    [FName] nvarchar(255) NULL,
    [FNetWeight] decimal(28,10) NULL DEFAULT (0),
    [FNumber] nvarchar(255) NULL,
    [FPriceDecimal] int NULL DEFAULT (0),
    [FQtyDecimal] int NULL DEFAULT (0),
    [FSalePrice] decimal(28,10) NULL DEFAULT (0),
    [FSaleUnitID] int NULL DEFAULT (0),
    [FSecInv] decimal(28,10) NULL DEFAULT (0),
    [FSecUnitID] int NULL DEFAULT (0),
    [FSize] nvarchar(255) NULL,
    [FSPID] int NULL DEFAULT (0),
    [FStoreUnitID] int NULL DEFAULT (0),
    [FUnitGroupID] int NULL DEFAULT (0),
    [FUnitID] int NULL DEFAULT (0),
    [FWeightDecimal] int NULL DEFAULT (0),
    [FWidth] decimal(28,10) NULL DEFAULT (0),
    [FShortNumber] nvarchar(255) NULL,
    [FTypeID] int NULL DEFAULT (0),
    PRIMARY KEY (FItemID)
)
GO

CREATE TABLE [dbo].[t_ICItemCore] (
    [FDeleted] smallint NULL DEFAULT (0),
    [FItemID] int NULL DEFAULT (0),
    [FName] nvarchar(255) NULL,
    [FNumber] nvarchar(255) NULL
)
GO

CREATE TABLE [dbo].[t_Identity] (
    [FNext] int NULL DEFAULT (0),
    [FName] nvarchar(255) NOT NULL,
    [FStep] int NULL DEFAULT (0),
    PRIMARY KEY (FName)
)
GO

CREATE TABLE [dbo].[t_Item] (
    [FChkUserID] int NULL DEFAULT (0),
    [FDeleted] smallint NULL DEFAULT (0),
    [FDetail] bit NULL DEFAULT (0),
    [FFullName] nvarchar(255) NULL,
    [FFullNumber] nvarchar(255) NULL,
    [FItemClassID] int NULL DEFAULT (0),
    [FItemID] int IDENTITY(1,1) NOT NULL,
    [FItemID_Out] nvarchar(255) NULL,
    [FLevel] int NULL DEFAULT (0),
    [FName] nvarchar(255) NULL,
    [FNumber] nvarchar(255) NULL,
    [FParentID] int NULL DEFAULT (0),
    [FShortNumber] nvarchar(255) NULL,
    [FSystemType] int NULL DEFAULT (0),
    [FUnUsed] bit NULL DEFAULT (0),
    [UUID] nvarchar(50) NULL,
    PRIMARY KEY (FItemID)
)
GO

CREATE TABLE [dbo].[t_ItemClass] (
    [FItemClassID] int NULL DEFAULT (0),
    [FName] nvarchar(255) NULL,
    [FType] int NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[t_ItemPropDesc] (
    [FAttrName] nvarchar(255) NULL,
    [FItemClassID] int NULL DEFAULT (0),
    [FItemID] int NULL DEFAULT (0),
    [FPropID] int NULL DEFAULT (0),
    [FSearch] nvarchar(255) NULL,
    [FSQLColumnName] nvarchar(255) NULL
)
GO

CREATE TABLE [dbo].[t_Log] (
    [FAppVisitPos] nvarchar(255) NULL,
    [FClientOS] nvarchar(255) NULL,
    [FDate] datetime NULL,
    [FDescription] nvarchar(2000) NULL,
    [FFunctionID] int NULL DEFAULT (0),
    [FIPAddress] nvarchar(255) NULL,
    [FIsSend] nvarchar(255) NULL,
    [FMachineName] nvarchar(255) NULL,
    [FResolution] nvarchar(255) NULL,
    [FStatement] nvarchar(2000) NULL,
    [FUserID] int NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[t_MeasureUnit] (
    [FCoefficient] decimal(28,10) NULL DEFAULT (0),
    [FConversation] decimal(28,10) NULL DEFAULT (0),
    [FItemID] int NULL DEFAULT (0),
    [FMeasureUnitID] int NOT NULL,
    [FName] nvarchar(255) NULL,
    [FNumber] nvarchar(255) NULL,
    [FParentID] int NULL DEFAULT (0),
    [FUnitGroupID] int NULL DEFAULT (0),
    PRIMARY KEY (FMeasureUnitID)
)
GO

CREATE TABLE [dbo].[t_option] (
    [Ffieldname] nvarchar(255) NULL,
    [Fid] int NULL DEFAULT (0),
    [Fprojectid] int NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[t_Stock] (
    [FAddress] nvarchar(255) NULL,
    [FDeleted] smallint NULL DEFAULT (0),
    [FEmpID] int NULL DEFAULT (0),
    [FIsStockMgr] bit NULL DEFAULT (0),
    [FItemID] int NOT NULL,
    [FMRPAvail] nvarchar(255) NULL,
    [FName] nvarchar(255) NULL,
    [FNumber] nvarchar(255) NULL,
    [FParentID] int NULL DEFAULT (0),
    [FPhone] nvarchar(255) NULL,
    [FProperty] nvarchar(255) NULL,
    [FShortNumber] nvarchar(255) NULL,
    [FSPGroupID] int NULL DEFAULT (0),
    [FTypeID] int NULL DEFAULT (0),
    [FUnderStock] decimal(28,10) NULL DEFAULT (0),
    PRIMARY KEY (FItemID)
)
GO

CREATE TABLE [dbo].[t_StockPlace] (
    [FDeleted] smallint NULL DEFAULT (0),
    [FDetail] bit NULL DEFAULT (0),
    [FFullName] nvarchar(255) NULL,
    [FName] nvarchar(255) NULL,
    [FNumber] nvarchar(255) NULL,
    [FSPGroupID] int NULL DEFAULT (0),
    [FSPID] int NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[t_StockPlaceGroup] (
    [FDefaultSPID] int NULL DEFAULT (0),
    [FDeleted] smallint NULL DEFAULT (0),
    [FSPGroupID] int NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[t_SubMessage] (
    [FDeleted] smallint NULL DEFAULT (0),
    [FID] int NULL DEFAULT (0),
    [FName] nvarchar(255) NULL,
    [FParentID] int NULL DEFAULT (0)
)
GO

CREATE TABLE [dbo].[t_Supplier] (
    [FAddress] nvarchar(255) NULL,
    [FCity] nvarchar(255) NULL,
    [FContact] nvarchar(255) NULL,
    [FCountry] nvarchar(255) NULL,
    [FEmail] nvarchar(255) NULL,
    [FFax] nvarchar(255) NULL,
    [FItemID] int NOT NULL,
    [FMobilePhone] nvarchar(255) NULL,
    [FName] nvarchar(255) NULL,
    [FPhone] nvarchar(255) NULL,
    [FPostalCode] nvarchar(255) NULL,
    [FProvince] nvarchar(255) NULL,
    PRIMARY KEY (FItemID)
)
GO

CREATE TABLE [dbo].[t_SystemProfile] (
    [FCategory] nvarchar(255) NOT NULL,
    [FDescription] nvarchar(2000) NULL,
    [FDescription_cht] nvarchar(2000) NULL,
    [FDescription_en] nvarchar(2000) NULL,
    [FExplanation] nvarchar(255) NULL,
    [FFormat] nvarchar(255) NULL,
    [FIsByStock] bit NULL DEFAULT (0),
    [FItemID] int NULL DEFAULT (0),
    [FKey] nvarchar(255) NOT NULL,
    [FLevel] int NULL DEFAULT (0),
    [FReadonly] bit NULL DEFAULT (0),
    [FSort] int NULL DEFAULT (0),
    [FSPID] int NULL DEFAULT (0),
    [FStockID] int NULL DEFAULT (0),
    [FValue] nvarchar(2000) NULL,
    PRIMARY KEY (FCategory, FKey)
)
GO
