-- Store promotions (022, 023, 024, 003, 006, 007): the promotion tables, the gift-retry table and the procedures that
-- only the store code uses. The ERP/ECP tables they join (t_ICItem, t_Item, IC_Web2ERPOrders, IC_Web2ERPOrdersEntry …)
-- come from 01-erp.sql … 04-settings.sql.

-- 促销活动
CREATE TABLE IC_CDPSActivity (
    FActivityID int NOT NULL PRIMARY KEY,
    FActivityType smallint NOT NULL,
    FActivityName nvarchar(50) NOT NULL,
    FStartTime datetime NULL,
    FEndTime datetime NULL,
    FEffictiveRangeByWeekDay nvarchar(50) NULL,
    FEffictiveRangeByMonthDay nvarchar(100) NULL,
    FVIPLevels nvarchar(max) NULL,
    FWebShopInActivity nvarchar(max) NULL,
    FStoreInActivity nvarchar(max) NULL,
    FDescription nvarchar(max) NULL,
    FAdvanceStop smallint NOT NULL DEFAULT 0,
    FAdvaceStopDate datetime NULL,
    FCretedDate datetime NULL,
    FModifyDate datetime NULL,
    FDeleteDate datetime NULL,
    FDeleted smallint NOT NULL DEFAULT 0,
    FLimitTimeStart datetime NULL,
    FLimitTimeEnd datetime NULL,
    FCreaterID int NOT NULL DEFAULT 0,
    FModifierID int NOT NULL DEFAULT 0,
    FRuleBuy smallint NOT NULL DEFAULT 0,
    FRuleReach smallint NOT NULL DEFAULT 0
);

-- 促销方案
CREATE TABLE IC_CDPSPromotion (
    FPromotionID int NOT NULL PRIMARY KEY,
    FActivityID int NOT NULL,
    FAmount decimal(28,10) NULL,
    FDescription nvarchar(max) NULL,
    FGiftTypeID smallint NOT NULL DEFAULT 0,
    FGiftModeID smallint NOT NULL DEFAULT 0,
    FGiftDouble smallint NOT NULL DEFAULT 0,
    FGiftPackage smallint NOT NULL DEFAULT 0,
    FDeleted smallint NOT NULL DEFAULT 0,
    FCompoundMode smallint NOT NULL DEFAULT 0,
    FPointTypeID smallint NOT NULL DEFAULT 0,
    FBuyTypeCount int NOT NULL DEFAULT 0,
    FGiftTypeCount int NOT NULL DEFAULT 0,
    FGiftAdditionCount int NOT NULL DEFAULT 0,
    FPointTypeCount int NOT NULL DEFAULT 0
);

-- 方案的购买商品
CREATE TABLE IC_CDPSBuyItem (
    FPromotionID int NOT NULL,
    FItemID int NOT NULL,
    FQty decimal(28,10) NOT NULL DEFAULT 0,
    FDeleted smallint NOT NULL DEFAULT 0
);

-- 方案的赠品（FSum 赠送总量、FIndex 赠送序号，NULL 为不限；FQtyRemain 赠品剩余数量）
CREATE TABLE IC_CDPSGiftItem (
    FPromotionID int NOT NULL,
    FItemID int NOT NULL,
    FQty decimal(28,10) NOT NULL DEFAULT 0,
    FSum int NULL,
    FIndex int NULL,
    FUnitID int NULL,
    FAdditionBase smallint NULL,
    FDeleted smallint NOT NULL DEFAULT 0,
    FQtyRemain decimal(28,10) NULL
);

-- 方案按会员等级的折扣（FGiftDiscountType 0 折扣率 / 1 折扣金额）
CREATE TABLE IC_CDPSDiscountGiftRule (
    FPromotionID int NOT NULL,
    FVIPLevel int NOT NULL DEFAULT 0,
    FGiftDiscountType smallint NOT NULL DEFAULT 0,
    FGiftValue decimal(28,10) NOT NULL DEFAULT 0,
    FDeleted smallint NOT NULL DEFAULT 0
);

-- 限购促销（frm_BuyLimited）：每种商品限购、所有商品共限购（0 为不限）、FRule 0 每单 / 1 每日 / 2 促销期间内（一行）
CREATE TABLE IC_CDPSLimited (
    FEachLimited int NOT NULL DEFAULT 0,
    FAllLimited int NOT NULL DEFAULT 0,
    FRule smallint NOT NULL DEFAULT 0
);

-- 限购的商品（FIndex 列表中的次序）
CREATE TABLE IC_CDPSLimitedItem (
    FIndex int NOT NULL DEFAULT 0,
    FItemID int NOT NULL,
    FQty decimal(28,10) NOT NULL DEFAULT 0,
    FDeleted smallint NOT NULL DEFAULT 0
);

-- 活动号、方案号的最大值（一行）
CREATE TABLE IC_CDPSGetSoloID (
    FActivityID int NULL,
    FPromotionID int NULL
);
INSERT INTO IC_CDPSGetSoloID (FActivityID, FPromotionID) VALUES (0, 0);

-- 促销类型的优先级（促销策略设置只更新已有的行）
CREATE TABLE IC_CDPSPromotionStrategy (
    FActivityTypeID int NOT NULL PRIMARY KEY,
    FPriority int NOT NULL,
    FRemark nvarchar(255) NULL
);
INSERT INTO IC_CDPSPromotionStrategy (FActivityTypeID, FPriority, FRemark) VALUES (30, 1, '');
INSERT INTO IC_CDPSPromotionStrategy (FActivityTypeID, FPriority, FRemark) VALUES (11, 2, '');
INSERT INTO IC_CDPSPromotionStrategy (FActivityTypeID, FPriority, FRemark) VALUES (12, 3, '');
INSERT INTO IC_CDPSPromotionStrategy (FActivityTypeID, FPriority, FRemark) VALUES (1005350, 4, '');
INSERT INTO IC_CDPSPromotionStrategy (FActivityTypeID, FPriority, FRemark) VALUES (1005354, 5, '');

-- 添加赠品失败的订单（逗号分隔的FID），下次添加赠品时重做
CREATE TABLE AddGiftError (
    FIDs nvarchar(max) NULL
);
GO

-- 智能分仓：给网店订单（逗号分隔的FID）中未指定仓库的行（如刚添加的赠品）带出网店设置的仓库和仓位
CREATE PROCEDURE P_UpdateWebOrderStock
    @webshopid varchar(255),
    @webshoptype int,
    @fids varchar(max)
AS
BEGIN
    SET NOCOUNT ON;
    UPDATE e SET FStockID = s.FStockID, FSPID = s.FSPID
    FROM IC_Web2ERPOrdersEntry e
    INNER JOIN IC_WebShopToStock s ON s.FWebShopID = @webshopid AND s.FWebShopType = @webshoptype
    WHERE ISNULL(e.FStockID, 0) = 0
      AND CHARINDEX(',' + CAST(e.FID AS varchar(20)) + ',', ',' + @fids + ',') > 0
END
GO
