-- Tables and the view of the logistics-fee reconciliation report (009 Kingdee.EC.Report, "物流费用对账表").
-- Column order matters: the report bulk-copies its grid rows (IC_LogisticsFeeBalanceTempBuffer) and the carrier's fee sheet
-- (IC_LogisticsFeeBuffer: 物流公司, 物流单号, 重量, 金额) by position.
-- Needs IC_Web2ERPOrders, IC_Logistics and IC_WebshopToStorage (02-ecp.sql). Plain T-SQL, also valid on SQL Server.
GO
GO
-- 物流费用对账记录：每个物流公司、物流单号一行；FLogisticsbalance 1 = 已对账
CREATE TABLE IC_LogisticsFeeBalance (
    FLogisticsID int NOT NULL DEFAULT (0),
    Fdate datetime NULL,
    Fname nvarchar(255) NOT NULL DEFAULT (''),
    FLogisticsOrder nvarchar(255) NOT NULL DEFAULT (''),
    FWeight decimal(23,10) NOT NULL DEFAULT (0),
    FCost decimal(23,10) NOT NULL DEFAULT (0),
    FLogisticsbalance int NOT NULL DEFAULT (0),
    Fuser int NOT NULL DEFAULT (0),
    Fnotice nvarchar(255) NOT NULL DEFAULT ('')
)
GO
GO
-- 导入的物流公司对账单
CREATE TABLE IC_LogisticsFeeBuffer (
    Fname nvarchar(255) NULL,
    FLogisticsOrder nvarchar(255) NULL,
    FWeight decimal(23,10) NULL,
    FCost decimal(23,10) NULL
)
GO
GO
-- 界面当前的行（刷新时重新取数），列同 vw_WeborderLogisticsFeeBalance 的查询
CREATE TABLE IC_LogisticsFeeBalanceTempBuffer (
    fid int NULL,
    Fstatus bit NULL,
    FWebshopName nvarchar(255) NULL,
    FLogisticsCompany nvarchar(255) NULL,
    FSiteOrderDate datetime NULL,
    FSiteOrderID nvarchar(255) NULL,
    FOrderID nvarchar(255) NULL,
    FArea nvarchar(1000) NULL,
    FLogisticsOrder nvarchar(255) NULL,
    FWeight decimal(23,10) NULL,
    FLogisticsCost decimal(23,10) NULL,
    FotherWeight decimal(23,10) NULL,
    FotherCost decimal(23,10) NULL,
    FDiffAmount decimal(23,10) NULL,
    FtypeName nvarchar(80) NULL,
    Fnotice nvarchar(255) NULL,
    FLogisticsbalance nvarchar(1) NULL,
    Ftype nvarchar(80) NULL,
    FlogisticsToOrder nvarchar(1) NULL
)
GO
GO
-- 报表过滤条件方案（FRptID 930202 = 物流费用对账）
CREATE TABLE ICReportProfile (
    FRptID nvarchar(50) NOT NULL,
    FUserID int NOT NULL,
    FPlan nvarchar(255) NOT NULL,
    FKey nvarchar(255) NOT NULL,
    FValue nvarchar(255) NULL,
    FStatus int NOT NULL DEFAULT (0)
)
GO
GO
-- 报表列设置方案：列宽、对齐（靠左/靠右/居中）、显示顺序（-1 不显示）
CREATE TABLE t_UserNetReportProfile (
    FRptID nvarchar(50) NOT NULL,
    FUserID int NOT NULL,
    FPlan nvarchar(255) NOT NULL,
    FKey nvarchar(255) NOT NULL,
    FWidth int NOT NULL DEFAULT (0),
    FHAlignment nvarchar(20) NULL,
    FFieldDisplayOrder int NOT NULL DEFAULT (0)
)
GO
-- 物流费用对账（列的类型写明）：有物流单号的网上订单与物流公司对账记录（同物流公司、同物流单号），差异 = 系统金额 - 物流公司金额；
-- 加上系统无此物流单的对账记录。FLogisticsbalance 'Y' 已对账，FlogisticsToOrder 'Y' 有订单。
-- 收货地址：省、市、区存地区ID（IC_Area.FID，如 SendGoodDAL、CaiNiao 所读）时显示其名称。
CREATE VIEW vw_WeborderLogisticsFeeBalance
AS
SELECT CAST(o.FID AS int) AS Fid, CAST(0 AS bit) AS Fstatus, CAST(ISNULL(s.FWebshopName, '') AS nvarchar(255)) AS FWebshopName,
       CAST(l.FName AS nvarchar(255)) AS FLogisticsCompany, CAST(o.FSiteOrderDate AS datetime) AS FSiteOrderDate,
       CAST(ISNULL(o.FSiteOrderID, '') AS nvarchar(255)) AS FSiteOrderID, CAST(ISNULL(o.FOrderID, '') AS nvarchar(255)) AS FOrderID,
       CAST(ISNULL(ap.FName, ISNULL(o.FDeliveryProvince, '')) + ISNULL(ac.FName, ISNULL(o.FDeliveryCity, '')) + ISNULL(ad.FName, ISNULL(o.FDeliveryDistrict, '')) + ISNULL(o.FDeliveryAddress, '') AS nvarchar(1000)) AS FArea,
       CAST(o.FLogisticsOrder AS nvarchar(255)) AS FLogisticsOrder, CAST(ISNULL(o.FWeight, 0) AS decimal(23,10)) AS FWeight,
       CAST(ISNULL(o.FLogisticsCost, 0) AS decimal(23,10)) AS FLogisticsCost, CAST(b.FWeight AS decimal(23,10)) AS FotherWeight,
       CAST(b.FCost AS decimal(23,10)) AS FotherCost, CAST(ISNULL(o.FLogisticsCost, 0) - ISNULL(b.FCost, 0) AS decimal(23,10)) AS FDiffAmount,
       CAST(CASE WHEN ISNULL(b.FCost, 0) > ISNULL(o.FLogisticsCost, 0) THEN '物流公司金额大'
                 WHEN ISNULL(b.FCost, 0) < ISNULL(o.FLogisticsCost, 0) THEN '物流公司金额小' ELSE '' END AS nvarchar(20)) AS FtypeName,
       CAST(ISNULL(b.Fnotice, '') AS nvarchar(255)) AS Fnotice,
       CAST(CASE WHEN b.FLogisticsbalance = 1 THEN 'Y' ELSE '' END AS nvarchar(1)) AS FLogisticsbalance,
       CAST('' AS nvarchar(80)) AS Ftype, CAST('Y' AS nvarchar(1)) AS FlogisticsToOrder,
       CAST(o.FSitePayDate AS datetime) AS FSitePayDate, CAST(o.FLogisticsDate AS datetime) AS FSendDate
FROM IC_Web2ERPOrders o
     INNER JOIN IC_Logistics l ON l.FItemID = o.FLogisticsID
     LEFT JOIN IC_WebshopToStorage s ON s.FWebshopID = o.FWebshopID
     LEFT JOIN IC_LogisticsFeeBalance b ON b.FLogisticsID = o.FLogisticsID AND b.FLogisticsOrder = o.FLogisticsOrder
     LEFT JOIN IC_Area ap ON CAST(ap.FID AS nvarchar(20)) = o.FDeliveryProvince
     LEFT JOIN IC_Area ac ON CAST(ac.FID AS nvarchar(20)) = o.FDeliveryCity
     LEFT JOIN IC_Area ad ON CAST(ad.FID AS nvarchar(20)) = o.FDeliveryDistrict
WHERE ISNULL(o.FLogisticsOrder, '') <> ''
UNION ALL
SELECT 0, CAST(0 AS bit), '', b.Fname, NULL, '', '', '', b.FLogisticsOrder, 0, 0, b.FWeight, b.FCost, 0 - b.FCost,
       '系统无此物流单', ISNULL(b.Fnotice, ''), CASE WHEN b.FLogisticsbalance = 1 THEN 'Y' ELSE '' END, '', '', NULL, NULL
FROM IC_LogisticsFeeBalance b
WHERE NOT EXISTS (SELECT 1 FROM IC_Web2ERPOrders o WHERE o.FLogisticsID = b.FLogisticsID AND o.FLogisticsOrder = b.FLogisticsOrder)
GO
