-- Procedures and functions of the account database that the ECP code calls (K3's GetICMaxNum and the middleware's own).
-- P_UpdateWebOrderStock (store code only) is in 40-store.sql. Plain T-SQL, also valid on a real SQL Server.
GO
-- K3: reserves @Count numbers for @TableName in ICMaxNum and gives the first one (FMaxNum keeps the last one used).
CREATE PROCEDURE GetICMaxNum
    @TableName varchar(50),
    @FInterID int OUTPUT,
    @Count int = 1,
    @UserID int = 0
AS
BEGIN
    SET NOCOUNT ON
    IF NOT EXISTS (SELECT 1 FROM ICMaxNum WHERE FTableName = @TableName)
        INSERT INTO ICMaxNum (FTableName, FMaxNum) VALUES (@TableName, 1000)
    UPDATE ICMaxNum SET FMaxNum = FMaxNum + @Count WHERE FTableName = @TableName
    SELECT @FInterID = FMaxNum - @Count + 1 FROM ICMaxNum WHERE FTableName = @TableName
END
GO
-- The ERP value of a web order's head (@FIsHead = 1, @FID = tid) or entry (@FIsEntry = 1, @FID = oid) field.
-- -1: the field has no value source; -2: the order (line) is not downloaded; -3: its goods are not mapped to a materiel.
CREATE PROCEDURE GetWebOrderValue
    @FWebshopID nvarchar(50),
    @FValue nvarchar(255) OUTPUT,
    @FIsEntry int = 0,
    @FIsHead int = 1,
    @FERPFieldName nvarchar(50),
    @FID nvarchar(50),
    @FEntryID int = 0
AS
BEGIN
    SET NOCOUNT ON
    SET @FValue = '-1'
    IF @FIsHead = 1 AND NOT EXISTS (SELECT 1 FROM IC_Trade WHERE FWebshopID = @FWebshopID AND FTID = @FID)
        SET @FValue = '-2'
    ELSE IF @FIsEntry = 1 AND NOT EXISTS (SELECT 1 FROM IC_Weborder WHERE FOID = @FID)
        SET @FValue = '-2'
    ELSE IF @FERPFieldName = 'FCurrencyID'
        SELECT @FValue = CAST(MIN(FCurrencyID) AS nvarchar(20)) FROM t_Currency
    ELSE IF @FERPFieldName = 'FEmpID'
        SELECT @FValue = FValue FROM t_SystemProfile WHERE FCategory = 'EC' AND FKey = 'Staff'
    ELSE IF @FERPFieldName = 'FDeptID'
        SELECT @FValue = FValue FROM t_SystemProfile WHERE FCategory = 'EC' AND FKey = 'Department'
    ELSE IF @FERPFieldName IN ('FUnitID', 'FItemID')
    BEGIN
        SET @FValue = '-3'
        SELECT TOP 1 @FValue = CAST(CASE WHEN @FERPFieldName = 'FUnitID' THEN i.FUnitID ELSE i.FItemID END AS nvarchar(20))
        FROM IC_Weborder o
        INNER JOIN IC_GoodsToMateriel g ON g.FNumIID = o.FNumIID AND g.FSkuID = CASE WHEN ISNULL(o.FSkuID, '') = '' THEN '0' ELSE o.FSkuID END AND g.FWebshopID = @FWebshopID
        INNER JOIN t_ICItem i ON i.FNumber = g.FMaterielCode
        WHERE o.FOID = @FID
    END
    IF @FValue IS NULL SET @FValue = '-1'
END
GO
-- Audits the web orders @FIDs ('1,2,3') that are neither audited, locked nor voided; returns the FIDs it audited.
CREATE PROCEDURE p_CheckWebOrder
    @FIDs nvarchar(4000),
    @UserID int
AS
BEGIN
    SET NOCOUNT ON
    SELECT FID INTO #checked FROM IC_Web2ERPOrders
    WHERE CHARINDEX(',' + CAST(FID AS varchar(20)) + ',', ',' + @FIDs + ',') > 0
      AND ISNULL(FCheckStatus, 0) = 0 AND ISNULL(FLockStatus, 0) = 0 AND ISNULL(FVoidStatus, 0) = 0
    UPDATE IC_Web2ERPOrders SET FCheckStatus = 1, FChkMan = @UserID, FChkDate = GETDATE()
    WHERE FID IN (SELECT FID FROM #checked)
    SELECT FID FROM #checked
    DROP TABLE #checked
END
GO
-- The filter of Alipay notices that need no check: one "AND FAlipayNotice NOT LIKE" per word of EC.AlipayNoticeRule ('a,b').
CREATE PROCEDURE getstrAlipayNoticeRule
    @strAlipayNoticeRule nvarchar(4000) OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @rule nvarchar(2000), @word nvarchar(200), @pos int
    SET @strAlipayNoticeRule = ''
    SELECT @rule = FValue FROM t_SystemProfile WHERE FCategory = 'EC' AND FKey = 'AlipayNoticeRule'
    SET @rule = ISNULL(@rule, '') + ','
    WHILE LEN(@rule) > 0
    BEGIN
        SET @pos = CHARINDEX(',', @rule)
        SET @word = LTRIM(RTRIM(SUBSTRING(@rule, 1, @pos - 1)))
        SET @rule = SUBSTRING(@rule, @pos + 1, 4000)
        IF LEN(@word) > 0
            SET @strAlipayNoticeRule = @strAlipayNoticeRule + ' AND t1.FAlipayNotice NOT LIKE ''%' + REPLACE(@word, '''', '''''') + '%'''
    END
END
GO
-- Tmall CRM point change of a VIP: @Type 1 adds @Point, otherwise deducts it.
-- @Output: 0 done, 1 not enough points, 2 no such member, 3 other failure.
CREATE PROCEDURE p_CrmVIPPointChange
    @Mobile nvarchar(50),
    @Type int,
    @Point bigint,
    @Output varchar(20) OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @have decimal(28,10)
    IF NOT EXISTS (SELECT 1 FROM ICVIP WHERE FMobile = @Mobile)
        SET @Output = '2'
    ELSE
    BEGIN
        SELECT @have = ISNULL(FPoint, 0) FROM ICVIP WHERE FMobile = @Mobile
        IF @Type <> 1 AND @have < @Point
            SET @Output = '1'
        ELSE
        BEGIN
            UPDATE ICVIP SET FPoint = ISNULL(FPoint, 0) + CASE WHEN @Type = 1 THEN @Point ELSE -@Point END WHERE FMobile = @Mobile
            SET @Output = CASE WHEN @@ROWCOUNT > 0 THEN '0' ELSE '3' END
        END
    END
END
GO
-- Refreshes the points to sync to the cloud members (IC_SyncVIPPoints, by mobile) from the VIPs' points (ICVIP.FPoint):
-- a changed or new member is queued again (FState 0); @ErrorMsg stays empty when done (CloundVIPDAL.UpdatePoints).
CREATE PROCEDURE p_UpdateVIPPoints
    @ErrorMsg nvarchar(500) OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    SET @ErrorMsg = ''
    UPDATE t1 SET t1.FAvailablePoints = ISNULL(t2.FPoint, 0), t1.FState = 0, t1.FSyncDate = GETDATE(), t1.FSyncResult = ''
    FROM IC_SyncVIPPoints t1 INNER JOIN ICVIP t2 ON t1.FMobile = t2.FMobile
    WHERE t1.FAvailablePoints <> ISNULL(t2.FPoint, 0)
    INSERT INTO IC_SyncVIPPoints (FMobile, FVIPNumber, FAvailablePoints, FCumulativePoints, FState, FSyncDate, FSyncResult)
    SELECT t2.FMobile, t2.FMobile, ISNULL(t2.FPoint, 0), ISNULL(t2.FPoint, 0), 0, GETDATE(), ''
    FROM ICVIP t2
    WHERE ISNULL(t2.FMobile, '') <> '' AND NOT EXISTS (SELECT 1 FROM IC_SyncVIPPoints WHERE FMobile = t2.FMobile)
END
GO
-- Adds to @TableName each column of @Fields ('FName type' items split by @Delimeter) that it does not have yet.
CREATE PROCEDURE p_AlterTableAddColumns
    @TableName nvarchar(128),
    @Fields nvarchar(4000),
    @Delimeter nvarchar(10) = '|'
AS
BEGIN
    DECLARE @field nvarchar(400), @pos int
    SET @Fields = @Fields + @Delimeter
    WHILE LEN(@Fields) > 0
    BEGIN
        SET @pos = CHARINDEX(@Delimeter, @Fields)
        SET @field = LTRIM(RTRIM(SUBSTRING(@Fields, 1, @pos - 1)))
        SET @Fields = SUBSTRING(@Fields, @pos + LEN(@Delimeter), 4000)
        IF LEN(@field) > 0 AND NOT EXISTS (SELECT 1 FROM syscolumns c INNER JOIN sysobjects o ON o.id = c.id
                WHERE o.name = @TableName AND c.name = SUBSTRING(@field, 1, CHARINDEX(' ', @field + ' ') - 1))
            EXEC('ALTER TABLE ' + @TableName + ' ADD ' + @field)
    END
END
GO
-- The account of an Alipay refund row: the order's @Type account (e.g. INAMOUNT) when the order has such a row, else its own.
CREATE FUNCTION dbo.fn_FRefundAccountID (@FSiteOrderID nvarchar(80), @FAccountID nvarchar(255), @Type nvarchar(50))
RETURNS nvarchar(255)
AS
BEGIN
    IF EXISTS (SELECT 1 FROM IC_AlipayTradeBill WHERE FSiteorderID = @FSiteOrderID AND FAccountID = @Type)
        RETURN @Type
    RETURN @FAccountID
END
GO
-- K3: adds index @Indexname on @tablename(@FieldName) unless the index exists (UploadUtility.SaveData: once per page).
CREATE PROCEDURE p_IC_AddIndex
    @Indexname varchar(255),
    @tablename varchar(255),
    @FieldName varchar(255),
    @IsClustered int = 0,
    @ret int = 0 OUTPUT
AS
BEGIN
    DECLARE @sql nvarchar(1000)
    IF NOT EXISTS (SELECT 1 FROM sysindexes WHERE name = @Indexname)
    BEGIN
        IF @IsClustered = 1
            SET @sql = 'CREATE CLUSTERED INDEX ' + @Indexname + ' ON ' + @tablename + '(' + @FieldName + ')'
        ELSE
            SET @sql = 'CREATE NONCLUSTERED INDEX ' + @Indexname + ' ON ' + @tablename + '(' + @FieldName + ')'
        EXEC (@sql)
    END
END
GO
