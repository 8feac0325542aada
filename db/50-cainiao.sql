-- CaiNiao e-waybill print (001 Kingdee.CaiNiaoAdapter.CaiNiao.PrintBill): the columns and settings only it uses.

-- Waybill data CaiNiao answers with the waybill number (beside short address and package centre): the branch and the print config.
ALTER TABLE IC_TradeOrderInfo ADD
    FShipping_branch_code nvarchar(255) NULL,
    FShipping_branch_name nvarchar(255) NULL,
    FPrint_config nvarchar(2000) NULL
GO

-- Per logistics company (FNumber = CP code): print settings read by Kingdee.CaiNiaoCommon.Utility.GetCustomSetting.
-- FCustomKeys/FCustomImages: comma-separated bill field keys for the custom area (entry fields as Item_<key>);
-- FBarCodeType/FWebOrderBarCodeType: 128A/128B/128C; position and size with their units (mm, px …).
ALTER TABLE IC_LogisticsSetElectronic ADD
    FProductName nvarchar(255) NULL,
    FPrintLogo bit NULL DEFAULT (1),
    FBarCodeType nvarchar(10) NULL,
    FWebOrderBarCodeType nvarchar(10) NULL,
    FCustomKeys nvarchar(2000) NULL,
    FCustomImages nvarchar(2000) NULL,
    FProgramData nvarchar(4000) NULL,
    FPrinterName nvarchar(255) NULL,
    FTop decimal(10,2) NULL DEFAULT (0),
    FTopUnit nvarchar(10) NULL DEFAULT ('mm'),
    FLeft decimal(10,2) NULL DEFAULT (0),
    FLeftUnit nvarchar(10) NULL DEFAULT ('mm'),
    FWidth decimal(10,2) NULL DEFAULT (100),
    FWidthUnit nvarchar(10) NULL DEFAULT ('mm'),
    FHeight decimal(10,2) NULL DEFAULT (180),
    FHeightUnit nvarchar(10) NULL DEFAULT ('mm')
GO

INSERT INTO t_SystemProfile (FCategory, FKey, FValue, FDescription) VALUES ('CaiNiao', 'FPrintPageCount', '10', '菜鸟打印每次打印的订单数')
INSERT INTO t_SystemProfile (FCategory, FKey, FValue, FDescription) VALUES ('CaiNiao', 'FPreviewFirstOnly', '0', '菜鸟打印只预览第一页')
GO
