/*
 * Reads and writes stock-sync data for web shops in SQL Server. The query methods build SQL text,
 * bind the shop id as @WebshopID through ExecuteShopQuery, and format every other value straight
 * into the text. GetUpdateGoods works out each listed goods/SKU sync quantity as inventory minus
 * open order quantity minus reserved quantity. It returns only rows that differ from the quantity
 * last stored in IC_GoodsInventory, and hands off to GetUpdateGoods_FZ when a system-profile flag
 * is set and an external plugin succeeds. The write path pairs CreateTempleTable, which shapes a
 * DataSet, with SaveResult, which bulk-copies that DataSet into session temp tables and merges it
 * into the permanent tables in one transaction; SaveTplInventory does the same for TPL inventory.
 */
namespace Kingdee.ECP.SQLServerDAL
{
    using Kingdee.ECP.LogFactory;
    using Kingdee.ECP.Model;
    using Kingdee.ECP.Resources;
    using Microsoft.Win32;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Reflection;
    using System.Text;

    /// <summary>
    /// Static class with no instance state; the only shared state is the two public code sets
    /// below, which any caller can change.
    /// </summary>
    public static class SyncStockDAL
    {
        /// <summary>
        /// Drops and recreates four session temp tables. SqlBulkCopy maps columns by position
        /// because no mappings are set, so each table's column order must match the DataTable built
        /// by the matching Create*Table method. The tables belong to the connection that runs this
        /// batch, so the bulk copy and the merge statements must use that same connection.
        /// </summary>
        private const string CreateResultTableSQL = "\r\nIF OBJECT_ID('tempdb..#IC_SyncStockResult','U') IS NOT NULL\r\n    DROP TABLE #IC_SyncStockResult\r\n\r\nCREATE TABLE #IC_SyncStockResult\r\n(\r\n    FWebshopID NVARCHAR(50) NOT NULL,\r\n    FWebShopType INT NOT NULL,\r\n    FNumID NVARCHAR(100) NOT NULL,\r\n    FSkuID NVARCHAR(100) NOT NULL,\r\n    FItemID INT NOT NULL,\r\n    FPackagedGoods INT NOT NULL,\r\n    FInTimeQty DECIMAL(28, 0) NOT NULL,\r\n    FLockQty DECIMAL(28, 0) NOT NULL,\r\n    FAvailableQty DECIMAL(28, 0) NOT NULL,\r\n    FOnlineQty DECIMAL(28, 0) NOT NULL,\r\n    FReservedQty INT NOT NULL,\r\n    FState INT NOT NULL,\r\n    FSyncDate DATETIME NOT NULL,\r\n    FSyncResult NVARCHAR(2000) NOT NULL\r\n)\r\n\r\nIF OBJECT_ID('tempdb..#IC_GoodsInventory','U') IS NOT NULL\r\n    DROP TABLE #IC_GoodsInventory\r\n\r\nCREATE TABLE #IC_GoodsInventory\r\n(\r\n\tFNumIID NVARCHAR(100) NOT NULL,\r\n\tFSKUID NVARCHAR(100) NOT NULL,\r\n\tFItemID INT NOT NULL,\r\n\tFQty DECIMAL(28, 0) NOT NULL,\r\n\tFWebshopID NVARCHAR(50) NOT NULL,\r\n    FPackagedGoods INT NOT NULL\r\n)\r\n\r\nIF OBJECT_ID('tempdb..#IC_WebShopGoodsTEMP') IS NOT NULL\r\n    DROP TABLE #IC_WebShopGoodsTEMP\r\n\r\nCREATE TABLE #IC_WebShopGoodsTEMP\r\n(\r\n\tFNumIID NVARCHAR(100) NOT NULL,\r\n\tFWebshopID NVARCHAR(50) NOT NULL\r\n)\r\n\r\nIF OBJECT_ID('tempdb..#IC_SKUTEMP','U') IS NOT NULL\r\n    DROP TABLE #IC_SKUTEMP\r\n\r\nCREATE TABLE #IC_SKUTEMP\r\n(\r\n\tFNumIID NVARCHAR(100) NOT NULL,\r\n    FSkuID NVARCHAR(100) NOT NULL,\r\n\tFWebshopID NVARCHAR(50) NOT NULL\r\n)";
        /// <summary>
        /// The primary key on (FItemID, FStockID) makes the bulk copy fail if GetTplInventoryTable
        /// produces the same item for the same stock twice; SaveTplInventory then rolls the whole
        /// save back. Column order matches GetTplInventoryTable for the positional bulk copy.
        /// </summary>
        private const string CreateTPLTempTable = "\r\nIF OBJECT_ID('tempdb..#IC_TplGoodsInventory','U') IS NOT NULL\r\n    DROP TABLE #IC_TplGoodsInventory\r\n\r\nCREATE TABLE #IC_TplGoodsInventory\r\n(\r\n\tFItemID INT NOT NULL,\r\n    FStockID INT NOT NULL,\r\n\tFSyncNum DECIMAL(28,0) NOT NULL,\r\n\tFQty DECIMAL(28,0) NOT NULL,\r\n\tFOrderQty DECIMAL(28,0) NOT NULL,\r\n\tFErrorMsg NVARCHAR(2000) NOT NULL DEFAULT '',\r\n    FIsValid BIT NOT NULL,\r\n    PRIMARY KEY (FItemID, FStockID)\r\n)";
        private const string DeleteResultSQL = "DELETE FROM IC_SyncStockResult";
        /// <summary>
        /// Inserts only the staged rows whose six-column key is not yet in IC_SyncStockResult. NOT
        /// EXISTS checks the permanent table only, so two staged rows with the same key are both
        /// inserted. The batch ends by dropping the temp table, so it must run after
        /// UpdateResultSQL.
        /// </summary>
        private const string InsertResultSQL = "INSERT INTO IC_SyncStockResult(FWebshopID,FWebShopType,FNumID,FSkuID,FItemID,FPackagedGoods,FInTimeQty,FLockQty,FAvailableQty,FOnlineQty,FReservedQty,FState,FSyncDate,FSyncResult)\r\nSELECT FWebshopID,FWebShopType,FNumID,FSkuID,FItemID,FPackagedGoods,FInTimeQty,FLockQty,FAvailableQty,FOnlineQty,FReservedQty,FState,FSyncDate,FSyncResult\r\nFROM #IC_SyncStockResult t1\r\nWHERE NOT EXISTS (SELECT 1 FROM IC_SyncStockResult \r\nWHERE FWebshopID = t1.FWebshopID AND FWebShopType = t1.FWebShopType \r\nAND FNumID = t1.FNumID AND FSkuID = t1.FSkuID AND FItemID = t1.FItemID AND FPackagedGoods = t1.FPackagedGoods)\r\n\r\nDROP TABLE #IC_SyncStockResult";
        /// <summary>
        /// Same pattern as InsertResultSQL for inventory, keyed on shop, goods, SKU, item and
        /// packaged flag. It also drops its temp table, so UpdateInventorSQL has to run first.
        /// </summary>
        private const string InsertInventorySQL = "INSERT INTO IC_GoodsInventory(FNumIID,FSKUID,FItemID,FQty,FWebshopID,FPackagedGoods)\r\nSELECT FNumIID,FSKUID,FItemID,FQty,FWebshopID,FPackagedGoods\r\nFROM #IC_GoodsInventory t1 WHERE NOT EXISTS (SELECT 1 FROM IC_GoodsInventory WHERE FWebshopID = t1.FWebshopID \r\nAND FNumIID = t1.FNumIID AND FSKUID = t1.FSKUID AND FItemID = t1.FItemID AND FPackagedGoods = t1.FPackagedGoods)\r\n\r\nDROP TABLE #IC_GoodsInventory";
        /// <summary>
        /// Set of platform error-code strings that callers can test against. The default HashSet
        /// comparer makes each lookup an exact, case-sensitive match.
        /// </summary>
        public static HashSet<string> IgnoreCodes = new HashSet<string> { 
            "isv.item-not-exist:invalid-numIid-or-iid", "isv.item-is-delete:invalid-numIid-or-iid", "isv.item-quantity-item-update-service-error-tmall", "isv.item-quantity-item-update-service-error"
         };
        /// <summary>
        /// Separate set for the access-limit error code, so callers can tell a rate-limit failure
        /// apart from the codes in IgnoreCodes.
        /// </summary>
        public static HashSet<string> AccessCodes = new HashSet<string> { "accesscontrol.limited-by-api-access-count" };
        /// <summary>
        /// Overwrites quantities, state, sync date and result text on permanent rows that match a
        /// staged row on all six key columns. FOnlineQty is not in the SET list, so an existing row
        /// keeps its first stored online quantity.
        /// </summary>
        private const string UpdateResultSQL = "UPDATE t1\r\nSET t1.FInTimeQty = t2.FInTimeQty,t1.FLockQty = t2.FLockQty,t1.FAvailableQty = t2.FAvailableQty,\r\nt1.FReservedQty = t2.FReservedQty,t1.FState = t2.FState,t1.FSyncDate = t2.FSyncDate,t1.FSyncResult = t2.FSyncResult\r\nFROM IC_SyncStockResult t1 INNER JOIN #IC_SyncStockResult t2 ON t1.FWebshopID = t2.FWebshopID AND t1.FWebShopType = t2.FWebShopType \r\nAND t1.FNumID = t2.FNumID AND t1.FSkuID = t2.FSkuID AND t1.FItemID = t2.FItemID AND t1.FPackagedGoods = t2.FPackagedGoods";
        /// <summary>
        /// Only FQty changes on existing inventory rows; the key columns are what identify the row.
        /// </summary>
        private const string UpdateInventorSQL = "UPDATE t1 SET t1.FQty = t2.FQty \r\nFROM IC_GoodsInventory t1 INNER JOIN #IC_GoodsInventory t2 ON t1.FWebshopID = t2.FWebshopID AND t1.FNumIID = t2.FNumIID \r\nAND t1.FSKUID = t2.FSKUID AND t1.FItemID = t2.FItemID AND t1.FPackagedGoods = t2.FPackagedGoods";
        /// <summary>
        /// Upsert in two statements, keyed on (FItemID, FStockID): update the existing rows first,
        /// then insert the pairs still missing. The temp table is not dropped here; it lasts until
        /// the connection closes, and CreateTPLTempTable drops it if it is still there.
        /// </summary>
        private const string UpdateTPLInventory = "UPDATE t1\r\nSET t1.FQty = t2.FQty,t1.FOrderQty = t2.FOrderQty,t1.FSyncNum = t2.FSyncNum,t1.FErrorMsg = t2.FErrorMsg,t1.FIsValid = t2.FIsValid\r\nFROM IC_TplGoodsInventory t1 INNER JOIN #IC_TplGoodsInventory t2 ON t1.FItemID = t2.FItemID AND t1.FStockID = t2.FStockID\r\n\r\nINSERT INTO IC_TplGoodsInventory(FItemID,FStockID,FSyncNum,FQty,FOrderQty,FErrorMsg,FIsValid)\r\nSELECT FItemID,FStockID,FSyncNum,FQty,FOrderQty,FErrorMsg,FIsValid\r\nFROM #IC_TplGoodsInventory t1 WHERE NOT EXISTS (SELECT 1 FROM IC_TplGoodsInventory WHERE FItemID = t1.FItemID AND FStockID = t1.FStockID)";
        /// <summary>
        /// Marks staged goods that have no SKUs as 'instock' and staged SKUs as 'delete', then
        /// drops both staging tables. This must be the last MoveData statement because nothing can
        /// read those tables after it.
        /// </summary>
        private const string UpdateWebShopGoodsSQL = "UPDATE t1 SET t1.FApproveStatus = 'instock' FROM IC_WebshopGoods t1 \r\nINNER JOIN #IC_WebShopGoodsTEMP t2 ON t1.FWebshopID = t2.FWebshopID AND t1.FNumIID = t2.FNumIID WHERE t1.FIsHasSku = 0\r\n\r\nUPDATE t1 SET t1.FStatus = 'delete' FROM IC_SKU t1 \r\nINNER JOIN #IC_SKUTEMP t2 ON t1.FWebshopID = t2.FWebshopID AND t1.FNumIID = t2.FNumIID AND t1.FSkuID = t2.FSkuID\r\n\r\nDROP TABLE #IC_WebShopGoodsTEMP\r\nDROP TABLE #IC_SKUTEMP";

        /// <summary>
        /// Adds the four staging tables, named without '#' because InsertData adds the prefix.
        /// DataTableCollection.Add throws DuplicateNameException on a repeated name, so this runs
        /// once per DataSet. SaveResult clears only the rows, so the tables stay in place for the
        /// next batch.
        /// </summary>
        public static void CreateTempleTable(DataSet ds)
        {
            DataTable resultTable = CreateResultTable("IC_SyncStockResult");
            ds.Tables.Add(resultTable);
            DataTable inventoryTable = CreateInventoryTable("IC_GoodsInventory");
            ds.Tables.Add(inventoryTable);
            DataTable goodsTable = CreateGoodsTable("IC_WebShopGoodsTEMP");
            ds.Tables.Add(goodsTable);
            DataTable skuTable = CreateSKUTable("IC_SKUTEMP");
            ds.Tables.Add(skuTable);
        }

        /// <summary>
        /// Columns in the order of #IC_WebShopGoodsTEMP; order, not name, decides where each value
        /// lands in the bulk copy.
        /// </summary>
        private static DataTable CreateGoodsTable(string tableName)
        {
            DataTable table = new DataTable(tableName);
            table.Columns.Add("FNumIID", typeof(string));
            table.Columns.Add("FWebshopID", typeof(string));
            return table;
        }

        /// <summary>
        /// Columns in the order of #IC_GoodsInventory. Quantities are decimal here but
        /// DECIMAL(28,0) on the server, so any fraction is dropped when the rows are copied.
        /// </summary>
        private static DataTable CreateInventoryTable(string tableName)
        {
            DataTable table = new DataTable(tableName);
            table.Columns.Add("FNumIID", typeof(string));
            table.Columns.Add("FSKUID", typeof(string));
            table.Columns.Add("FItemID", typeof(int));
            table.Columns.Add("FQty", typeof(decimal));
            table.Columns.Add("FWebshopID", typeof(string));
            table.Columns.Add("FPackagedGoods", typeof(int));
            return table;
        }

        /// <summary>
        /// Column order matches #IC_SyncStockResult. The name "FWebShopID" differs in case from the
        /// temp column, which has no effect because the copy is positional.
        /// </summary>
        private static DataTable CreateResultTable(string tableName)
        {
            DataTable table = new DataTable(tableName);
            table.Columns.Add("FWebShopID", typeof(string));
            table.Columns.Add("FWebShopType", typeof(int));
            table.Columns.Add("FNumID", typeof(string));
            table.Columns.Add("FSkuID", typeof(string));
            table.Columns.Add("FItemID", typeof(int));
            table.Columns.Add("FPackagedGoods", typeof(int));
            table.Columns.Add("FInTimeQty", typeof(decimal));
            table.Columns.Add("FLockQty", typeof(decimal));
            table.Columns.Add("FAvailableQty", typeof(decimal));
            table.Columns.Add("FOnlineQty", typeof(decimal));
            table.Columns.Add("FReservedQty", typeof(int));
            table.Columns.Add("FState", typeof(int));
            table.Columns.Add("FSyncDate", typeof(DateTime));
            table.Columns.Add("FSyncResult", typeof(string));
            return table;
        }

        /// <summary>
        /// Columns in the order of #IC_SKUTEMP: goods id, SKU id, shop id.
        /// </summary>
        private static DataTable CreateSKUTable(string tableName)
        {
            DataTable table = new DataTable(tableName);
            table.Columns.Add("FNumIID", typeof(string));
            table.Columns.Add("FSkuID", typeof(string));
            table.Columns.Add("FWebshopID", typeof(string));
            return table;
        }

        /// <summary>
        /// Flattens the nested dictionary into one row per element. The outer key becomes FStockID,
        /// FItemID comes from the element itself, and the inner key is not read. For example, {5:
        /// {k: element with FItemID 1001, FSyncQty 7, FIntimeQty 10, FLockQty 3}} gives the row
        /// (1001, 5, 7, 10, 3, msg, true). FIsValid is set to true on every row.
        /// </summary>
        private static DataTable GetTplInventoryTable(Dictionary<int, Dictionary<int, StockElement>> dctElements)
        {
            DataTable table = new DataTable("IC_TplGoodsInventory");
            table.Columns.Add("FItemID", typeof(int));
            table.Columns.Add("FStockID", typeof(int));
            table.Columns.Add("FSyncNum", typeof(decimal));
            table.Columns.Add("FQty", typeof(decimal));
            table.Columns.Add("FOrderQty", typeof(decimal));
            table.Columns.Add("FErrorMsg", typeof(string));
            table.Columns.Add("FIsValid", typeof(bool));
            foreach (KeyValuePair<int, Dictionary<int, StockElement>> pair in dctElements)
            {
                foreach (StockElement element in pair.Value.Values)
                {
                    DataRow row = table.NewRow();
                    row["FItemID"] = element.FItemID;
                    row["FStockID"] = pair.Key;
                    row["FSyncNum"] = element.FSyncQty;
                    row["FQty"] = element.FIntimeQty;
                    row["FOrderQty"] = element.FLockQty;
                    row["FErrorMsg"] = element.FErrorMsg;
                    row["FIsValid"] = true;
                    table.Rows.Add(row);
                }
            }
            return table;
        }

        /// <summary>
        /// Returns the ids of non-deleted stocks of the listed types mapped to this shop and shop
        /// type, joined with commas: rows 3 and 7 give "3,7". No mapped stock gives an empty
        /// string. The result is spliced as-is into IN (...) lists by GetUpdateGoods. bEnableTPL is
        /// not read.
        /// </summary>
        public static string GetSyncStocks(WebShopInfo shopInfo, bool bEnableTPL)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("SELECT t1.FStockID");
            builder.AppendLine("FROM IC_WebshopToStorageMap t1");
            builder.AppendLine("INNER JOIN t_Stock t2 ON t1.FStockID = t2.FItemID");
            builder.AppendLine("WHERE t2.FDeleted = 0 AND FTypeID IN(500,20291,20293)");
            // The shop type is formatted into the text as an integer, while the shop id goes in as
            // a parameter.
            builder.AppendFormat("AND t1.FWebshopID=@WebshopID AND t1.FWebShopType={0}", (int)shopInfo.WebShopType).AppendLine();
            DataTable table = ExecuteShopQuery(builder.ToString(), shopInfo.WebshopID);
            List<string> list = new List<string>();
            foreach (DataRow row in table.Rows)
            {
                list.Add(row[0].ToString());
            }
            return string.Join(",", list);
        }

        /// <summary>
        /// Same as GetSyncStocks, but also requires an IC_WebtplToStorage row with FUnUsed = 0. Ids
        /// are not de-duplicated, so a stock with several such rows appears more than once in the
        /// result.
        /// </summary>
        public static string GetTPLSyncStocks(WebShopInfo shopInfo)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("SELECT t1.FStockID");
            builder.AppendLine("FROM IC_WebshopToStorageMap t1");
            builder.AppendLine("INNER JOIN t_Stock t2 ON t1.FStockID = t2.FItemID");
            builder.AppendLine("INNER JOIN IC_WebtplToStorage t3 ON t3.FStockID = t2.FItemID");
            builder.AppendLine("WHERE t2.FDeleted = 0 AND FTypeID IN(500,20291,20293) AND t3.FUnUsed = 0");
            builder.AppendFormat("AND t1.FWebshopID=@WebshopID AND t1.FWebShopType={0}", (int)shopInfo.WebShopType).AppendLine();
            DataTable table = ExecuteShopQuery(builder.ToString(), shopInfo.WebshopID);
            List<string> stockIds = new List<string>();
            foreach (DataRow row in table.Rows)
            {
                stockIds.Add(row[0].ToString());
            }
            return string.Join(",", stockIds);
        }

        /// <summary>
        /// True only when a matching EC/KISEC2FZ profile row with value '1' exists; a null or empty
        /// result means false.
        /// </summary>
        private static bool GetFlagISFZ()
        {
            bool isFZ = false;
            DataTable table = MidData.ExecuteDt("SELECT * FROM t_SystemProfile WHERE FCategory ='EC' AND FKey='KISEC2FZ' AND FValue='1'");
            if ((table != null) && (table.Rows.Count > 0))
            {
                isFZ = true;
            }
            return isFZ;
        }

        /// <summary>
        /// For each stock row, available = floor(FBNum) - ceil(FOrderQty), clamped at 0. The method
        /// returns the smallest available value and sets the out values from the row that gave it;
        /// because the test is strict, the first row wins a tie. Example: rows (10.7, 2.2) give 10
        /// - 3 = 7 and (5, 0) give 5, so it returns 5 with intimeQty 5 and lockQty 0. An empty
        /// table returns long.MaxValue with both out values 0.
        /// </summary>
        public static long GetMinCount(WebShopInfo shopInfo, DataTable dtStock, out long intimeQty, out long lockQty)
        {
            long minCount;
            try
            {
                intimeQty = 0L;
                lockQty = 0L;
                // long.MaxValue is the starting value so that the first row always replaces it.
                long minAvailable = 0x7fffffffffffffffL;
                foreach (DataRow row in dtStock.Rows)
                {
                    // Rounding stock down and orders up never overstates what is available.
                    long stockQty = (long) Math.Floor(Convert.ToDecimal(row["FBNum"]));
                    long orderQty = (long) Math.Ceiling(Convert.ToDecimal(row["FOrderQty"]));
                    long available = stockQty - orderQty;
                    available = (available > 0L) ? available : 0L;
                    if (minAvailable > available)
                    {
                        minAvailable = available;
                        lockQty = orderQty;
                        intimeQty = stockQty;
                    }
                }
                minCount = minAvailable;
            }
            catch (Exception exception)
            {
                LogManager.GetLogger().Write(shopInfo, "GetMinCount:" + exception.Message);
                throw exception;
            }
            return minCount;
        }

        /// <summary>
        /// Runs a single batch: snapshot the non-zero ICInventory and POInventory rows, convert
        /// them to store units, fill in open order quantities, then, for each component of the
        /// packaged goods itemID, express stock and orders in package units. The FBNum and
        /// FOrderQty columns it returns are the ones GetMinCount reads. On failure it logs and
        /// returns an empty DataTable, not null.
        /// </summary>
        public static DataTable GetPackagedStock(WebShopInfo shopInfo, int itemID, int unitID)
        {
            DataTable table = new DataTable();
            StringBuilder builder = new StringBuilder();
            try
            {
                builder.AppendLine(" SET NOCOUNT ON SET ANSI_WARNINGS OFF ");
                builder.AppendLine(" DECLARE @Sql VARCHAR(1000)   ");
                builder.AppendLine(" BEGIN   ");
                builder.AppendLine("  IF OBJECT_ID('#TempWDInventory') IS NULL   ");
                builder.AppendLine("   BEGIN      Create Table #TempWDInventory(     ");
                builder.AppendLine("           [FBrNo] [varchar] (10)  NOT NULL ,     ");
                builder.AppendLine("           [FItemID] [int] NOT NULL ,     ");
                builder.AppendLine("           [FBatchNo] [varchar] (200)  NOT NULL ,      ");
                builder.AppendLine("           [FMTONo] [varchar] (200)  NOT NULL ,        ");
                builder.AppendLine("           [FStockID] [int] NOT NULL ,    ");
                builder.AppendLine("           [FQty] [decimal](28, 10) NOT NULL ,     ");
                builder.AppendLine("           [FBal] [decimal](20, 2) NOT NULL ,      ");
                builder.AppendLine("           [FStockPlaceID] [int] NULL ,      ");
                builder.AppendLine("           [FKFPeriod] [int] NOT NULL Default(0),        ");
                builder.AppendLine("           [FKFDate] [varchar] (255)  NOT NULL ,       ");
                builder.AppendLine("           [FMyKFDate] [varchar] (255),       ");
                builder.AppendLine("           [FStockTypeID] [Int] NOT NULL,    ");
                builder.AppendLine("           [FQtyLock] [decimal](28, 10) NOT NULL,      ");
                builder.AppendLine("           [FAuxPropID] [int] NOT NULL,       ");
                builder.AppendLine("           [FSecQty] [decimal](28, 10) NOT NULL       ");
                builder.AppendLine("           )         ");
                builder.AppendLine("       Insert Into #TempWDInventory Select u1.FBrNo,u1.FItemID,u1.FBatchNo,u1.FMTONo,u1.FStockID,u1.FQty,u1.FBal,u1.FStockPlaceID, ");
                // ICInventory rows get stock type 500 and their own lock quantity; the POInventory
                // insert below uses each row's own stock type and a lock quantity of 0.
                builder.AppendLine("      u1.FKFPeriod,ISNULL(u1.FKFDate,''),ISNULL(u1.FKFDate,''),500,u1.FQtyLock,u1.FAuxPropID,u1.FSecQty From ICInventory u1 where u1.FQty<>0        ");
                builder.AppendLine("     Insert Into #TempWDInventory Select u1.FBrNo,u1.FItemID,u1.FBatchNo,u1.FMTONo,u1.FStockID,u1.FQty,u1.FBal,u1.FStockPlaceID,      ");
                builder.AppendLine("     u1.FKFPeriod,ISNULL(u1.FKFDate,''),ISNULL(u1.FKFDate,''),u1.FStockTypeID,0,u1.FAuxPropID,u1.FSecQty From POInventory u1 where u1.FQty<>0   END     ");
                builder.AppendLine("     IF OBJECT_ID('#TempWDPOInventory') IS NULL        ");
                builder.AppendLine("     BEGIN          ");
                builder.AppendLine("        Create Table #TempWDPOInventory(             ");
                builder.AppendLine("              [FMaterialCode] varchar(60)  NOT NULL ,             ");
                builder.AppendLine("              [FItemID] INT  NOT NULL ,            ");
                builder.AppendLine("              [FAuxPropID] VARCHAR(20)  NOT NULL ,        ");
                builder.AppendLine("              [FCName] varchar(60)  NOT NULL ,         ");
                builder.AppendLine("              [FCNum] decimal(28, 10) NOT NULL ,         ");
                builder.AppendLine("              [FBName] varchar(60)  NOT NULL ,        ");
                builder.AppendLine("              [FBNum] decimal(28, 10) NOT NULL ,       ");
                builder.AppendLine("              [FStockID] [int] NOT NULL ,             ");
                builder.AppendLine("              [FOrderQty] decimal(28, 10) NOT NULL       ");
                builder.AppendLine("              )   ");
                builder.AppendLine("           Insert Into #TempWDPOInventory         ");
                builder.AppendLine("            Select t1.FNumber AS FMaterialNumber,t1.FItemID,u1.FAuxPropID,    ");
                // FCNum is the quantity in the item's base unit; FBNum divides by the store unit
                // coefficient. Both are rounded to the item's quantity decimals.
                builder.AppendLine("               t3.FName,ROUND(u1.FQty,t1.FQtydecimal) as FCNum,     t4.FName,ROUND(u1.FQty/t4.FCoefficient,t1.FQtyDecimal) as FBnum,u1.FStockID,0        ");
                builder.AppendLine("              From #TempWDInventory u1       ");
                builder.AppendLine("               left join t_ICItem t1 on u1.FItemID = t1.FItemID    ");
                builder.AppendLine("               left join t_Stock t2 on u1.FStockID = t2.FItemID     ");
                builder.AppendLine("               left join t_MeasureUnit t3 on t1.FUnitID=t3.FMeasureUnitID       ");
                builder.AppendLine("               left join t_MeasureUnit t4 on t1.FStoreUnitID=t4.FMeasureUnitID         ");
                builder.AppendLine("               left join t_StockPlace t5 on u1.FStockPlaceID=t5.FSPID            ");
                builder.AppendLine("               left join t_AuxItem t9 on u1.FAuxPropID=t9.FItemID           ");
                builder.AppendLine("               left join t_Measureunit t19 on t1.FSecUnitID=t19.FMeasureunitID          ");
                // Rows that round to zero in both units are dropped, along with deleted items and
                // stocks outside the listed types.
                builder.AppendLine("               where (Round(u1.FQty,t1.FQtyDecimal)<>0 OR Round(u1.FQty/t4.FCoefficient,t1.FQtyDecimal)<>0)          ");
                builder.AppendLine("               and t1.FDeleted=0 AND t2.FTypeID in (500,20291,20293)            ");
                builder.AppendLine("               Order By t1.FNumber,u1.FBatchNo,u1.FMTONo            ");
                builder.AppendLine("    /*扣减未关闭且未发货订单数量*/    ");
                builder.AppendLine("    UPDATE #TempWDPOInventory     ");
                builder.AppendLine("    SET FOrderQty = t2.FOrderQty      ");
                builder.AppendLine("    FROM #TempWDPOInventory t1     ");
                builder.AppendLine("    INNER JOIN (      ");
                builder.AppendLine("    SELECT t1.FItemID,t1.FStockID,    ");
                builder.AppendLine("    SUM(FQuantity) AS FOrderQty     ");
                builder.AppendLine("    FROM IC_Web2ERPOrdersEntry  t1     ");
                builder.AppendLine("    INNER JOIN IC_Web2ERPOrders t2 ON t1.FId=t2.FID    ");
                builder.AppendLine("    LEFT JOIN IC_Web2ERPOrdersEx t3 ON t2.FID = t3.FID");
                // Counts open order lines only: the FOrderStatus bit 8 must be clear and the entry
                // row must not be closed.
                builder.AppendLine("      WHERE t2.FOrderStatus & 8 <> 8 AND  t1.FIsRowClose=0 ");
                // The two-month window is taken from this machine's clock and written into the SQL
                // as a literal date string.
                builder.AppendFormat("    AND t2.FOrderDate >= '{0:yyyy-MM-dd HH:mm:ss}'", DateTime.Now.AddMonths(-2)).AppendLine();
                // An order counts when it is uploaded and waiting for buyer confirmation, or when
                // it is in any status other than the listed finished or closed ones. The line
                // status text is used when present, and the order's transaction status code when
                // it is empty.
                builder.AppendLine("      AND ((t2.FUpLoadStatus = 1 AND ((t1.FStatus <> '' AND t1.FStatus = 'TRADE_WAIT_BUYER_CONFIRM_GOODS') OR (t1.FStatus = '' AND t2.FTransactionStatus = 38193)))");
                builder.AppendLine("      OR ((t1.FStatus <> '' AND t1.FStatus NOT IN ('TRADE_WAIT_BUYER_CONFIRM_GOODS','TRADE_FINISHED','TRADE_CLOSED','TRADE_AUTOMATIC_CLOSED','TRADE_MANUAL_CLOSED')) OR (t1.FStatus = '' AND t2.FTransactionStatus NOT IN (38193,38194,38195))))");
                builder.AppendLine("      AND NOT EXISTS");
                // Excludes order lines that already have a saved or approved stock bill entry
                // pointing back to them as source.
                builder.AppendLine("      (SELECT 1 from ICStockBillEntry t3 INNER JOIN ICStockBill t4 ON t3.FInterID = t4.FInterID WHERE t4.FUpStockWhenSave + t4.FStatus > 0 AND t3.FSourceTranType = 1014301 AND t3.FSourceEntryId = t1.FEntryID)");
                // Orders must be pre-checked or checked, unless the PreCheckOnStock profile value
                // is 0. Locked orders count only when LockOrderOnStock is '1'.
                builder.AppendLine("      AND (t2.FPreChkMan > 0 OR t2.FCheckStatus = 1 OR ");
                builder.AppendLine("      EXISTS(SELECT 1 From t_SystemProfile WHERE FCategory = 'EC' AND FKey = 'PreCheckOnStock' AND FValue = 0))");
                builder.AppendLine("      AND (t3.FIsLock = 0 OR t3.FIsLock IS NULL OR (t3.FIsLock = 1 AND EXISTS(SELECT 1 From t_SystemProfile WHERE FCategory = 'EC' AND FKey = 'LockOrderOnStock' AND FValue = '1')))");
                builder.AppendLine("    GROUP BY  t1.FItemID,t1.FStockID      ");
                builder.AppendLine("    ) t2 ON t1.FItemID=t2.FItemID AND t1.FStockID=t2.FStockID    ");
                builder.AppendLine(" SELECT  ");
                builder.AppendLine(" FGoodsCode,FGoodsNumber, --FSkuID,MAX(u.FProperties) AS FProperties,   ");
                builder.AppendLine(" u.FItemID,u.FSCStockID,u.FAuxPropID,u.FUnitID,   ");
                // Example of the conversion noted below: FBNum 20, FCoefficient 1, entry
                // coefficient 1, FQtyScrap 2, base coefficient 1 gives 20 * 1 / (1 * 2 * 1) = 10
                // packages' worth for that component.
                builder.AppendLine(" SUM((FBNum*FCoefficient)/(FEntryCoefficient*FQtyScrap* ISNULL(FBaseFCoefficient,1)) ) AS FBNum,   ");
                builder.AppendLine(" SUM((FOrderQty*FCoefficient)/(FEntryCoefficient*FQtyScrap* ISNULL(FBaseFCoefficient,1)) ) AS FOrderQty   ");
                builder.AppendLine(" /*数量=【（（子件基本数量/换算率）/比率）*清单上物料换算率】/关联中的换算率     */   ");
                builder.AppendLine(" FROM    ");
                builder.AppendLine(" (   ");
                builder.AppendLine("     SELECT    ");
                builder.AppendLine("     v1.FGoodsCode,item.FNumber AS FGoodsNumber,--ISNULL(met.FSkuID,0) AS FSkuID,ISNULL(sku.FProperties,'') AS FProperties, ");
                // Components with no stock row in #TempWDPOInventory still appear, with FBNum and
                // FOrderQty of 0, so GetMinCount sees them and returns 0.
                builder.AppendLine("     u1.FItemID,u1.FSCStockID,u1.FAuxPropID,u1.FUnitID,ISNULL(t1.FOrderQty,0) AS FOrderQty,   ");
                builder.AppendLine("     ISNULL(t1.FBName,'') AS FBName,ISNULL(t1.FBNum,0)AS FBNum,m1.FCoefficient AS FEntryCoefficient,u1.FQtyScrap,m2.FCoefficient,   ");
                // {1} is unitID. When that unit is not found the subquery yields NULL, and ISNULL
                // in the outer SUM treats it as 1.
                builder.AppendLine("     (SELECT FCoefficient FROM t_MeasureUnit WHERE FMeasureUnitID={1}) AS FBaseFCoefficient        ");
                builder.AppendLine("     FROM t_PackagedGoodsEntry u1              ");
                builder.AppendLine("     INNER JOIN t_PackagedGoods v1 ON v1.FMultiCheckStatus=16 AND u1.FID = v1.FID   ");
                builder.AppendLine("     INNER JOIN t_MeasureUnit m1 ON u1.FUnitID=m1.FMeasureUnitID   ");
                builder.AppendLine("     INNER JOIN t_MeasureUnit m2 ON v1.FGoodsUnit=m2.FMeasureUnitID   ");
                builder.AppendLine("     INNER JOIN t_ICItem item ON v1.FGoodsCode=item.FItemID ");
                builder.AppendLine("     LEFT JOIN #TempWDPOInventory t1 ON u1.FItemID=t1.FItemID AND u1.FSCStockID=t1.FStockID AND u1.FAuxPropID=t1.FAuxPropID    ");
                builder.AppendLine("     --LEFT JOIN IC_GoodsToMateriel met ON item.FNumber=met.FMaterielCode  ");
                builder.AppendLine("     --LEFT JOIN IC_SKU sku ON met.FSkuID=sku.FSkuID ");
                // {0} is itemID. Only components of approved packaged-goods headers for that goods
                // code are selected.
                builder.AppendLine("     WHERE v1.FGoodsCode={0}            ");
                builder.AppendLine("  ) u         ");
                builder.AppendLine("  GROUP BY u.FGoodsCode,FGoodsNumber,/*FSkuID,*/u.FItemID,u.FSCStockID,u.FAuxPropID,u.FUnitID    ");
                builder.AppendLine("     ");
                builder.AppendLine("         DROP TABLE #TempWDInventory    ");
                builder.AppendLine("         DROP TABLE #TempWDPOInventory     ");
                builder.AppendLine("       END   END       ");
                builder.AppendLine(" SET NOCOUNT OFF SET ANSI_WARNINGS ON");
                // The whole script goes through string.Format, so any literal brace added to this
                // SQL must be doubled. The date was already formatted by AppendFormat, so it
                // contains no placeholders.
                table = MidData.ExecuteDt(string.Format(builder.ToString(), itemID, unitID));
            }
            catch (Exception exception)
            {
                LogProxy.Logger().Write(shopInfo, "GetPackagedStock 异常：" + exception.Message);
            }
            return table;
        }

        /// <summary>
        /// Loads the stored inventory rows flagged as packaged goods for the shop that still have a
        /// goods-to-material mapping, and passes each to element.AddItem. FQty is stored as
        /// DECIMAL(28,0), so Convert.ToInt64 loses nothing.
        /// </summary>
        public static PackagedElement GetPackagedElement(string webShopID)
        {
            PackagedElement element = new PackagedElement();
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(" SELECT t1.FNumIID,t1.FSKUID,t1.FItemID,t1.FQty");
            builder.AppendLine(" FROM IC_GoodsInventory t1");
            builder.AppendLine(" INNER JOIN IC_GoodsToMateriel t2");
            builder.AppendLine(" ON t1.FNumIID=t2.FNumIID AND t1.FSkuID=t2.FSKUID AND t1.FWebshopID=t2.FWebshopID");
            builder.Append(" WHERE t1.FPackagedGoods <> 0 AND t1.FWebshopID = @WebshopID");
            DataTable table = ExecuteShopQuery(builder.ToString(), webShopID);
            foreach (DataRow row in table.Rows)
            {
                string fNumIID = Convert.ToString(row["FNumIID"]);
                string fSKUID = Convert.ToString(row["FSKUID"]);
                int fItemID = Convert.ToInt32(row["FItemID"]);
                long fQty = Convert.ToInt64(row["FQty"]);
                element.AddItem(fItemID, fNumIID, fSKUID, fQty);
            }
            return element;
        }

        /// <summary>
        /// Lists the shop's on-sale packaged goods (material class 5 with an approved
        /// packaged-goods header) whose SKU is not marked 'delete'. When the FZ profile flag is set
        /// it returns an empty table without querying. On failure it returns null and sets errorMsg
        /// to the exception message; logging happens only above log level 3.
        /// </summary>
        public static DataTable GetPackageGoods(WebShopInfo shopInfo, int goodsSyncType, out string errorMsg)
        {
            DataTable table;
            try
            {
                errorMsg = null;
                if (GetFlagISFZ())
                {
                    return new DataTable();
                }
                StringBuilder builder = new StringBuilder();
                // Sync type 1 uses a whitelist: only goods in IC_WebShopSyncGoods for this shop
                // type, with their reserved quantity. Any other value uses a blacklist: everything
                // except IC_WebShopNoSyncGoods, with reserved quantity 0.
                if (goodsSyncType == 1)
                {
                    builder.AppendLine(" SELECT DISTINCT t3.FItemID,t1.FNumIID,t1.FSkuID,t1.FUnitID,t3.FName,t6.FReservedQty");
                    builder.AppendLine(" FROM    IC_GoodsToMateriel t1");
                    builder.AppendLine(" INNER JOIN IC_WebshopGoods t2 ON t2.FNumIID = t1.FNumIID");
                    builder.AppendLine(" INNER JOIN t_ICItem t3 ON t1.FMaterielCode = t3.FNumber");
                    builder.AppendLine(" LEFT JOIN (SELECT FSkuID,FStatus FROM IC_SKU WHERE FWebshopID = @WebshopID) t4 ON t4.FSkuID = t1.FSkuID");
                    builder.AppendLine(" INNER JOIN IC_WebShopSyncGoods t6 ON t6.FSkuID = t1.FSkuID AND t6.FNumID = t1.FNumIID");
                    builder.AppendLine(" INNER JOIN t_PackagedGoods t7 ON t3.FItemID = t7.FGoodsCode");
                    builder.AppendLine(" WHERE t3.FErpClsID=5 AND t7.FMultiCheckStatus=16 AND ISNULL(t4.FStatus,'') <> 'delete'");
                    builder.AppendFormat(" AND t2.FApproveStatus = 'onsale' AND t2.FWebshopID=@WebshopID AND t1.FWebshopID=@WebshopID AND t6.FWebshopID=@WebshopID AND t6.FWebShopType={0} ", (int)shopInfo.WebShopType).AppendLine();
                }
                else
                {
                    builder.AppendLine(" SELECT DISTINCT t3.FItemID,t1.FNumIID,t1.FSkuID,t1.FUnitID,t3.FName,0 AS FReservedQty");
                    builder.AppendLine(" FROM    IC_GoodsToMateriel t1");
                    builder.AppendLine(" INNER JOIN IC_WebshopGoods t2 ON t2.FNumIID = t1.FNumIID");
                    builder.AppendLine(" INNER JOIN t_ICItem t3 ON t1.FMaterielCode = t3.FNumber");
                    builder.AppendLine(" LEFT JOIN (SELECT FSkuID,FStatus FROM IC_SKU WHERE FWebshopID = @WebshopID) t4 ON t4.FSkuID = t1.FSkuID");
                    builder.AppendLine(" INNER JOIN t_PackagedGoods t5 ON t3.FItemID=t5.FGoodsCode");
                    builder.AppendLine(" WHERE t3.FErpClsID=5 AND t5.FMultiCheckStatus=16 AND t2.FApproveStatus = 'onsale' AND t2.FWebshopID=@WebshopID AND t1.FWebshopID = @WebshopID");
                    builder.AppendFormat(" AND ISNULL(t4.FStatus,'') <> 'delete' AND NOT EXISTS(SELECT 1 FROM IC_WebShopNoSyncGoods WHERE FWebShopID = @WebshopID AND FWebShopType = {0} AND FNumID = t1.FNumIID AND FSkuID = t1.FSkuID)", (int)shopInfo.WebShopType).AppendLine();
                }
                table = ExecuteShopQuery(builder.ToString(), shopInfo.WebshopID);
            }
            catch (Exception exception)
            {
                errorMsg = exception.Message;
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().Write(shopInfo, "GetPackageGoods 异常：" + exception.Message);
                }
                table = null;
            }
            return table;
        }

        /// <summary>
        /// Reads the GoodsSyncType setting for this shop and shop FID. It returns 0 when there is
        /// no row or the value is NULL, and 0 selects the blacklist branch in the query methods.
        /// </summary>
        public static int GetGoodsSyncType(WebShopInfo shopInfo)
        {
            int goodsSyncType = 0;
            string strSql = string.Format("SELECT FSettingValue FROM IC_SynchSetting WHERE FSettingName = 'GoodsSyncType' AND FWebShopID = @WebshopID AND FWebShopFID = {0}", shopInfo.FID);
            DataTable table = ExecuteShopQuery(strSql, shopInfo.WebshopID);
            if ((table.Rows.Count > 0) && !table.Rows[0].IsNull(0))
            {
                goodsSyncType = Convert.ToInt32(table.Rows[0]["FSettingValue"]);
            }
            return goodsSyncType;
        }

        /// <summary>
        /// Loads the integration DLL from the registered install path, creates its handler, calls
        /// the parameterless SynchFZInventory, and returns the result as an int. GetUpdateGoods
        /// uses the FZ query only when this result is 0 or more. Assembly.LoadFile throws on a
        /// relative path, so a missing registry key surfaces as an exception, which GetUpdateGoods
        /// catches and returns as errorMsg.
        /// </summary>
        private static int InsertFZInventory()
        {
            string dllPath = RegistryGetInstallPath() + "Kingdee.Order100.Plugins.Integration.dll";
            Assembly assembly = Assembly.LoadFile(dllPath);
            Type type = assembly.GetType("Kingdee.Order100.Plugins.Integration.SynchInventoryHandler");
            object handler = assembly.CreateInstance("Kingdee.Order100.Plugins.Integration.SynchInventoryHandler");
            object result = type.GetMethod("SynchFZInventory").Invoke(handler, null);
            return Convert.ToInt32(result);
        }

        private static DataTable ExecuteShopQuery(string sql, string webshopID)
        {
            using (SqlConnection connection = new SqlConnection(MidData.GetSqlConnection()))
            using (SqlCommand cmd = new SqlCommand(sql, connection))
            {
                cmd.CommandTimeout = 180;
                cmd.Parameters.AddWithValue("@WebshopID", (object)webshopID ?? string.Empty);
                DataTable table = new DataTable();
                using (SqlDataAdapter adapter = new SqlDataAdapter(cmd))
                {
                    adapter.Fill(table);
                }
                return table;
            }
        }

        /// <summary>
        /// Bulk-copies the rows of dt into the session temp table "#" + TableName inside the
        /// caller's transaction, so a failure here is rolled back with everything else.
        /// CheckConstraints makes the server enforce keys such as the TPL primary key during the
        /// copy.
        /// </summary>
        private static void InsertData(SqlConnection cnn, SqlTransaction tran, DataTable dt)
        {
            SqlBulkCopy copy = new SqlBulkCopy(cnn, SqlBulkCopyOptions.CheckConstraints, tran) {
                DestinationTableName = "#" + dt.TableName,
                BulkCopyTimeout = 300,
                NotifyAfter = 100
            };
            copy.WriteToServer(dt);
        }

        /// <summary>
        /// The order matters: each Insert statement drops its temp table, so the matching Update
        /// must run before it. UpdateWebShopGoodsSQL drops the last two tables, so it goes at the
        /// end.
        /// </summary>
        private static void MoveData(SqlCommand cmd)
        {
            cmd.CommandText = UpdateResultSQL;
            cmd.ExecuteNonQuery();
            cmd.CommandText = InsertResultSQL;
            cmd.ExecuteNonQuery();
            cmd.CommandText = UpdateInventorSQL;
            cmd.ExecuteNonQuery();
            cmd.CommandText = InsertInventorySQL;
            cmd.ExecuteNonQuery();
            cmd.CommandText = UpdateWebShopGoodsSQL;
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Returns the non-packaged goods/SKU rows whose computed sync quantity differs from the
        /// last stored quantity. If the FZ flag is set and the plugin returns 0 or more, the FZ
        /// query is used instead; a negative result falls through to this query. The plugin runs
        /// only when the flag is set, because &amp;&amp; short-circuits. On failure it returns null
        /// and sets errorMsg.
        /// </summary>
        public static DataTable GetUpdateGoods(WebShopInfo shopInfo, int goodsSyncType, string stocks, bool bEnableTPL, out string errorMsg)
        {
            DataTable table;
            try
            {
                errorMsg = null;
                if (GetFlagISFZ() && (InsertFZInventory() >= 0))
                {
                    return GetUpdateGoods_FZ(shopInfo, goodsSyncType, stocks, out errorMsg);
                }
                StringBuilder builder = new StringBuilder();
                string webshopID = shopInfo.WebshopID;
                int shopType = (int)shopInfo.WebShopType;
                builder.AppendLine(" SET NOCOUNT ON SET ANSI_WARNINGS OFF");
                if (goodsSyncType == 1)
                {
                    // An empty SKU id is stored as '0' so it can be matched against the stored
                    // inventory key later. FQty is the ICInventory total across all the given
                    // stocks, and FOrderQty and FSyncNum start at 0 and are filled in below.
                    builder.AppendLine(" SELECT DISTINCT t3.FItemID,t1.FNumIID,CASE WHEN t1.FSkuID = '' THEN '0' ELSE t1.FSkuID END AS FSkuID,t3.FName,t1.FWebshopID,t6.FReservedQty,t5.FQty,0 AS FOrderQty,0 AS FSyncNum");
                    builder.AppendLine(" INTO #Stock_1");
                    builder.AppendLine(" FROM  IC_GoodsToMateriel t1");
                    builder.AppendLine(" INNER JOIN IC_WebshopGoods t2 ON t2.FNumIID = t1.FNumIID AND  t2.FApproveStatus = 'onsale' AND t2.FWebshopID=@WebshopID");
                    builder.AppendLine(" INNER JOIN t_ICItem t3 ON t1.FMaterielCode = t3.FNumber");
                    builder.AppendLine(" LEFT JOIN (SELECT FNumIID,FSkuID,FStatus FROM IC_SKU WHERE FWebshopID = @WebshopID) t4 ON t4.FNumIID = t1.FNumIID AND t4.FSkuID = t1.FSkuID --AND ISNULL(t4.FStatus,'') <> 'delete'");
                    // stocks goes into the SQL as-is, so it must be a valid comma-separated list
                    // of ids, as GetSyncStocks produces.
                    builder.AppendFormat(" INNER JOIN (SELECT FItemID,SUM(FQty) AS FQty FROM ICInventory WHERE FStockID IN ({0}) GROUP BY FItemID) t5 ON t3.FItemID = t5.FItemID", stocks).AppendLine();
                    builder.AppendFormat(" INNER JOIN IC_WebShopSyncGoods t6 ON t6.FSkuID = t1.FSkuID AND t6.FNumID = t1.FNumIID  AND t6.FWebshopID=@WebshopID AND t6.FWebShopType={0}", shopType).AppendLine();
                    builder.AppendLine(" LEFT JOIN t_PackagedGoods t7 ON t3.FItemID = t7.FGoodsCode  --AND 0 = ISNULL(t7.FGoodsCode, 0) ");
                    // 0 = ISNULL(t7.FGoodsCode, 0) keeps only items with no packaged-goods header;
                    // packaged goods are handled by GetPackageGoods. Non-'0' SKUs must still exist
                    // in IC_SKU for the shop.
                    builder.AppendLine(" WHERE  t1.FWebshopID=@WebshopID AND ISNULL(t4.FStatus,'') <> 'delete' AND 0 = ISNULL(t7.FGoodsCode, 0) ");
                    builder.AppendLine(" AND (t1.FSkuID = '0' OR (t1.FSkuID <> '0' AND EXISTS(SELECT 1 FROM IC_SKU WHERE FSkuID = t1.FSkuID AND FWebshopID = t1.FWebshopID)))");
                }
                else
                {
                    builder.AppendLine(" SELECT DISTINCT t3.FItemID,t1.FNumIID,CASE WHEN t1.FSkuID = '' THEN '0' ELSE t1.FSkuID END AS FSkuID,t3.FName,t1.FWebshopID,0 AS FReservedQty,t5.FQty,0 AS FOrderQty,0 AS FSyncNum");
                    builder.AppendLine(" INTO #Stock_1");
                    builder.AppendLine(" FROM  IC_GoodsToMateriel t1");
                    builder.AppendLine(" INNER JOIN IC_WebshopGoods t2 ON t2.FNumIID = t1.FNumIID AND  t2.FApproveStatus = 'onsale' AND t2.FWebshopID=@WebshopID");
                    builder.AppendLine(" INNER JOIN t_ICItem t3 ON t1.FMaterielCode = t3.FNumber");
                    builder.AppendLine(" LEFT JOIN (SELECT FNumIID,FSkuID,FStatus FROM IC_SKU WHERE FWebshopID = @WebshopID) t4 ON t4.FNumIID = t1.FNumIID AND t4.FSkuID = t1.FSkuID  --AND ISNULL(t4.FStatus,'') <> 'delete'");
                    builder.AppendFormat(" INNER JOIN (SELECT FItemID,SUM(FQty) AS FQty FROM ICInventory WHERE FStockID IN ({0}) GROUP BY FItemID) t5 ON t3.FItemID = t5.FItemID", stocks).AppendLine();
                    builder.AppendLine(" LEFT JOIN t_PackagedGoods t6 ON t3.FItemID = t6.FGoodsCode  --AND 0 = ISNULL(t6.FGoodsCode, 0) ");
                    builder.AppendLine(" WHERE  t1.FWebshopID = @WebshopID AND ISNULL(t4.FStatus,'') <> 'delete' AND 0 = ISNULL(t6.FGoodsCode, 0)");
                    builder.AppendFormat(" AND NOT EXISTS(SELECT 1 FROM IC_WebShopNoSyncGoods WHERE FWebShopID = @WebshopID AND FWebShopType = {0} AND FNumID = t1.FNumIID AND FSkuID = t1.FSkuID)", shopType).AppendLine();
                    builder.AppendLine(" AND (t1.FSkuID = '0' OR (t1.FSkuID <> '0' AND EXISTS(SELECT 1 FROM IC_SKU WHERE FSkuID = t1.FSkuID AND FWebshopID = t1.FWebshopID)))");
                }
                // Uses the same open-order rules as GetPackagedStock, but restricted to the given
                // stocks and summed per item only. Items with no matching orders keep FOrderQty 0,
                // because the update uses an inner join.
                builder.AppendLine(" UPDATE t1");
                builder.AppendLine(" SET FOrderQty = t2.FOrderQty");
                builder.AppendLine(" FROM #Stock_1 t1");
                builder.AppendLine(" INNER JOIN (SELECT t1.FItemID, SUM(FQuantity) AS FOrderQty");
                builder.AppendLine(" FROM  IC_Web2ERPOrdersEntry t1");
                builder.AppendLine(" INNER JOIN IC_Web2ERPOrders t2 ON t1.FID = t2.FID");
                builder.AppendLine(" LEFT JOIN IC_Web2ERPOrdersEx t3 ON t2.FID = t3.FID");
                builder.AppendLine(" WHERE t2.FOrderStatus & 8 <> 8 AND t1.FIsRowClose = 0 ");
                builder.AppendFormat(" AND t1.FStockID IN ({0}) AND t2.FOrderDate >= '{1:yyyy-MM-dd HH:mm:ss}'", stocks, DateTime.Now.AddMonths(-2)).AppendLine();
                builder.AppendLine(" AND ((t2.FUpLoadStatus = 1 AND ((t1.FStatus <> '' AND t1.FStatus = 'TRADE_WAIT_BUYER_CONFIRM_GOODS') OR (t1.FStatus = '' AND t2.FTransactionStatus = 38193)))");
                builder.AppendLine(" OR ((t1.FStatus <> '' AND t1.FStatus NOT IN ('TRADE_WAIT_BUYER_CONFIRM_GOODS','TRADE_FINISHED','TRADE_CLOSED','TRADE_AUTOMATIC_CLOSED','TRADE_MANUAL_CLOSED')) OR (t1.FStatus = '' AND t2.FTransactionStatus NOT IN (38193,38194,38195))))");
                builder.AppendLine(" AND NOT EXISTS");
                builder.AppendLine(" (SELECT 1 from ICStockBillEntry t3 INNER JOIN ICStockBill t4 ON t3.FInterID = t4.FInterID WHERE t4.FUpStockWhenSave + t4.FStatus > 0 AND t3.FSourceTranType = 1014301 AND t3.FSourceEntryId = t1.FEntryID)");
                builder.AppendLine(" AND (t2.FPreChkMan > 0 OR t2.FCheckStatus = 1 OR ");
                builder.AppendLine(" EXISTS(SELECT 1 From t_SystemProfile WHERE FCategory = 'EC' AND FKey = 'PreCheckOnStock' AND FValue = '0'))");
                builder.AppendLine(" AND (t3.FIsLock = 0 OR t3.FIsLock IS NULL OR (t3.FIsLock = 1 AND EXISTS(SELECT 1 From t_SystemProfile WHERE FCategory = 'EC' AND FKey = 'LockOrderOnStock' AND FValue = '1')))");
                builder.AppendLine(" GROUP BY t1.FItemID) t2 ON t1.FItemID=t2.FItemID");
                builder.AppendLine(" UPDATE #Stock_1");
                // Example: FQty 50, FOrderQty 8, FReservedQty 5 gives 50 - 8 - 5 = 37. With FQty
                // 10, 10 - 8 = 2 is not more than 5, so the result is 0 and never negative.
                builder.AppendLine(" SET FSyncNum = (CASE WHEN (FQty-FOrderQty)>FReservedQty THEN (FQty-FOrderQty-FReservedQty) ELSE 0 END)");
                builder.AppendLine(" /*取上次同步差异数量*/");
                builder.AppendLine(" SELECT t1.* FROM #Stock_1 t1");
                // The stored rows are filtered to FPackagedGoods = 0 so package quantities never
                // match here. This append has no newline; the ON clause continues on the same
                // line.
                builder.AppendFormat(" LEFT JOIN (SELECT FNumIID,FSkuID,FItemID,FWebshopID,FQty FROM IC_GoodsInventory WHERE FPackagedGoods = 0) t2", new object[0]);
                builder.AppendLine(" ON t1.FNumIID=t2.FNumIID AND t1.FSkuID=t2.FSKUID AND t1.FItemID=t2.FItemID AND t1.FWebshopID=t2.FWebshopID");
                // A row is returned only if it has no stored quantity or its new FSyncNum differs
                // from the stored one. If 37 is already stored, the row is left out.
                builder.AppendLine(" WHERE t1.FSyncNum <> ISNULL(t2.FQty,0) OR t2.FQty IS NULL");
                builder.AppendLine(" DROP TABLE #Stock_1");
                builder.AppendLine(" SET NOCOUNT OFF SET ANSI_WARNINGS ON");
                table = ExecuteShopQuery(builder.ToString(), webshopID);
            }
            catch (Exception exception)
            {
                errorMsg = exception.Message;
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().Write(shopInfo, "GetUpdateGoods 异常" + exception.Message);
                }
                table = null;
            }
            return table;
        }

        /// <summary>
        /// FZ variant of GetUpdateGoods. Inventory comes from ICInventory_FZ, matched through the
        /// external item and stock ids (FItemID_Out), and the stock filter applies to the mapped
        /// stock id rather than the inventory row. Quantities are summed per goods/SKU with GROUP
        /// BY instead of a pre-aggregated subquery. Empty SKU ids are not mapped to '0' here.
        /// </summary>
        public static DataTable GetUpdateGoods_FZ(WebShopInfo shopInfo, int goodsSyncType, string stocks, out string errorMsg)
        {
            DataTable table;
            try
            {
                errorMsg = null;
                StringBuilder builder = new StringBuilder();
                string webshopID = shopInfo.WebshopID;
                int shopType = (int)shopInfo.WebShopType;
                // Holds both status texts and transaction status codes as strings, because the
                // order filter below compares one text value built from either.
                string excludedStatuses = "'TRADE_WAIT_BUYER_CONFIRM_GOODS','TRADE_FINISHED','TRADE_CLOSED','38193','38194','38195'";
                builder.AppendLine(" SET NOCOUNT ON SET ANSI_WARNINGS OFF");
                if (goodsSyncType == 1)
                {
                    builder.AppendLine(" SELECT t3.FItemID,t1.FNumIID,t1.FSkuID,t3.FName,t1.FWebshopID,t6.FReservedQty,0 AS FOrderQty,0 AS FSyncNum,SUM(t5.FQty) AS FQty");
                    builder.AppendLine(" INTO  #Stock_1");
                    builder.AppendLine(" FROM  IC_GoodsToMateriel t1");
                    builder.AppendLine(" INNER JOIN IC_WebshopGoods t2 ON t2.FNumIID = t1.FNumIID");
                    builder.AppendLine(" INNER JOIN t_ICItem t3 ON t1.FMaterielCode = t3.FNumber");
                    builder.AppendLine(" LEFT JOIN (SELECT FSkuID,FStatus FROM IC_SKU WHERE FWebshopID = @WebshopID) t4 ON t4.FSkuID = t1.FSkuID");
                    builder.AppendLine(" INNER JOIN ICInventory_FZ t5 ON t3.FItemID_Out = t5.FItemID");
                    builder.AppendLine(" INNER JOIN t_item SC ON SC.FItemID_Out = T5.FStockID");
                    builder.AppendLine(" INNER JOIN IC_WebShopSyncGoods t6 ON t6.FSkuID = t1.FSkuID AND t6.FNumID = t1.FNumIID");
                    builder.AppendLine(" LEFT JOIN t_PackagedGoods t7 ON t3.FItemID = t7.FGoodsCode");
                    builder.AppendLine(" LEFT JOIN T_AuxItem Aux ON AUX.FItemID = t5.FAuxPropID");
                    builder.AppendLine("        and aux.FzAux3001=t1.FAuxID_3001 ");
                    builder.AppendLine("        and aux.FzAux3002=t1.FAuxID_3002 ");
                    builder.AppendLine("        and aux.FzAux3003=t1.FAuxID_3003 ");
                    builder.AppendLine("        and aux.FzAux3004=t1.FAuxID_3004 ");
                    builder.AppendLine("        and aux.FzAux3005=t1.FAuxID_3005 ");
                    builder.AppendFormat(" WHERE t2.FApproveStatus = 'onsale' AND t2.FWebshopID=@WebshopID AND t1.FWebshopID=@WebshopID AND t6.FWebshopID=@WebshopID AND t6.FWebShopType={0} ", shopType).AppendLine();
                    builder.AppendFormat(" AND SC.FItemID IN ({0}) AND 0 = ISNULL(t7.FGoodsCode, 0) AND ISNULL(t4.FStatus,'') <> 'delete'", stocks).AppendLine();
                    builder.AppendLine(" GROUP BY t3.FItemID,t1.FNumIID,t1.FSkuID,t3.FName,t1.FWebshopID,t6.FReservedQty");
                }
                else
                {
                    builder.AppendLine(" SELECT t3.FItemID,t1.FNumIID,t1.FSkuID,t3.FName,t1.FWebshopID,0 AS FReservedQty,0 AS FOrderQty,0 AS FSyncNum,SUM(t5.FQty) AS FQty");
                    builder.AppendLine(" INTO  #Stock_1");
                    builder.AppendLine(" FROM  IC_GoodsToMateriel t1");
                    builder.AppendLine(" INNER JOIN IC_WebshopGoods t2 ON t2.FNumIID = t1.FNumIID");
                    builder.AppendLine(" INNER JOIN t_ICItem t3 ON t1.FMaterielCode = t3.FNumber");
                    builder.AppendLine(" LEFT JOIN (SELECT FSkuID,FStatus FROM IC_SKU WHERE FWebshopID = @WebshopID) t4 ON t4.FSkuID = t1.FSkuID");
                    builder.AppendLine(" INNER JOIN ICInventory_FZ t5 ON t3.FItemID_Out = t5.FItemID");
                    builder.AppendLine(" INNER JOIN t_item SC ON SC.FItemID_Out = T5.FStockID");
                    builder.AppendLine(" LEFT JOIN t_PackagedGoods t6 ON t3.FItemID = t6.FGoodsCode");
                    builder.AppendLine(" LEFT JOIN T_AuxItem Aux ON AUX.FItemID = t5.FAuxPropID");
                    builder.AppendLine("        and aux.FzAux3001=t1.FAuxID_3001 ");
                    builder.AppendLine("        and aux.FzAux3002=t1.FAuxID_3002 ");
                    builder.AppendLine("        and aux.FzAux3003=t1.FAuxID_3003 ");
                    builder.AppendLine("        and aux.FzAux3004=t1.FAuxID_3004 ");
                    builder.AppendLine("        and aux.FzAux3005=t1.FAuxID_3005 ");
                    builder.AppendLine(" WHERE t2.FApproveStatus = 'onsale' AND t2.FWebshopID=@WebshopID AND t1.FWebshopID = @WebshopID");
                    builder.AppendFormat(" AND NOT EXISTS(SELECT 1 FROM IC_WebShopNoSyncGoods WHERE FWebShopID = @WebshopID AND FWebShopType = {0} AND FNumID = t1.FNumIID AND FSkuID = t1.FSkuID)", shopType).AppendLine();
                    builder.AppendFormat(" AND SC.FItemID IN ({0}) AND 0 = ISNULL(t6.FGoodsCode, 0) AND ISNULL(t4.FStatus,'') <> 'delete'", stocks).AppendLine();
                    builder.AppendLine(" GROUP BY t3.FItemID,t1.FNumIID,t1.FSkuID,t3.FName,t1.FWebshopID");
                }
                builder.AppendLine(" UPDATE t1");
                builder.AppendLine(" SET FOrderQty = t2.FOrderQty");
                builder.AppendLine(" FROM #Stock_1 t1");
                builder.AppendLine(" INNER JOIN (SELECT t1.FItemID, SUM(FQuantity) AS FOrderQty");
                builder.AppendLine(" FROM  IC_Web2ERPOrdersEntry t1");
                builder.AppendLine(" INNER JOIN IC_Web2ERPOrders t2 ON t1.FId = t2.FID");
                builder.AppendLine(" WHERE t2.FOrderStatus & 8 <> 8 AND t1.FIsRowClose = 0 ");
                builder.AppendFormat(" AND t1.FStockID IN ({0})", stocks).AppendLine();
                // Uses the line status when present and the order's transaction status cast to
                // text otherwise, then excludes anything in the list. Unlike GetUpdateGoods, there
                // is no date window, upload condition or lock condition.
                builder.AppendLine(" AND (CASE WHEN t1.FStatus = '' THEN CAST(t2.FTransactionStatus AS VARCHAR) ELSE t1.FStatus END) NOT IN (" + excludedStatuses + ")");
                builder.AppendLine(" AND t1.FEntryID NOT IN");
                // Excludes order lines already used as the source of a saved or approved stock
                // bill entry, written here as NOT IN over source entry ids.
                builder.AppendLine(" (SELECT FSourceEntryId from ICStockBillEntry t3 INNER JOIN ICStockBill t4 ON t3.FInterID = t4.FInterID WHERE t4.FUpStockWhenSave + t4.FStatus > 0 AND t3.FSourceTranType = 1014301)");
                builder.AppendLine(" AND (t2.FPreChkMan > 0 OR t2.FCheckStatus = 1 OR ");
                builder.AppendLine(" EXISTS(SELECT 1 From t_SystemProfile WHERE FCategory = 'EC' AND FKey = 'PreCheckOnStock' AND FValue = 0))");
                builder.AppendLine(" GROUP BY t1.FItemID) t2 ON t1.FItemID=t2.FItemID");
                builder.AppendLine(" UPDATE #Stock_1");
                builder.AppendLine(" SET FSyncNum = (CASE WHEN (FQty-FOrderQty)>FReservedQty THEN (FQty-FOrderQty-FReservedQty) ELSE 0 END)");
                builder.AppendLine(" /*取上次同步差异数量*/");
                builder.AppendLine(" SELECT t1.* FROM #Stock_1 t1");
                builder.AppendFormat(" LEFT JOIN (SELECT FNumIID,FSkuID,FItemID,FWebshopID,FQty FROM IC_GoodsInventory WHERE FPackagedGoods = 0) t2", new object[0]);
                builder.AppendLine(" ON t1.FNumIID=t2.FNumIID AND t1.FSkuID=t2.FSKUID AND t1.FItemID=t2.FItemID AND t1.FWebshopID=t2.FWebshopID");
                builder.AppendLine(" WHERE t1.FSyncNum <> ISNULL(t2.FQty,0) OR t2.FQty IS NULL");
                builder.AppendLine(" DROP TABLE #Stock_1");
                builder.AppendLine(" SET NOCOUNT OFF SET ANSI_WARNINGS ON");
                table = ExecuteShopQuery(builder.ToString(), webshopID);
            }
            catch (Exception exception)
            {
                errorMsg = exception.Message;
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().Write(shopInfo, "GetUpdateGoods_FZ 异常" + exception.Message);
                }
                table = null;
            }
            return table;
        }

        /// <summary>
        /// True when any storage mapping exists for the shop and type. It does not apply the stock
        /// type or deleted filters of GetSyncStocks, so a true result does not guarantee a
        /// non-empty stock list.
        /// </summary>
        public static bool GetWebShopIsCanSync(WebShopInfo shopInfo)
        {
            string strSql = string.Format("SELECT 1 FROM IC_WebshopToStorageMap WHERE FWebshopID = @WebshopID AND FWebshopType = {0}", (int)shopInfo.WebShopType);
            DataTable table = ExecuteShopQuery(strSql, shopInfo.WebshopID);
            return ((table != null) && (table.Rows.Count > 0));
        }

        /// <summary>
        /// Reads EnableAutoSyncStock without any shop filter and returns true only when the first
        /// value returned is 1. No row gives false.
        /// </summary>
        public static bool IsEnableAutoSyncStock()
        {
            object settingValue = MidData.ExecuteScalar("SELECT FSettingValue FROM IC_SynchSetting WHERE FSettingName = 'EnableAutoSyncStock'");
            return ((settingValue != null) && (Convert.ToInt32(settingValue) == 1));
        }

        /// <summary>
        /// Reads the install path from HKLM, opening the subkey with write access. It returns an
        /// empty string when the key is missing. InsertFZInventory appends the file name directly,
        /// so the stored path must end with a directory separator.
        /// </summary>
        private static string RegistryGetInstallPath()
        {
            RegistryKey key = Registry.LocalMachine;
            RegistryKey key2 = key.OpenSubKey("SOFTWARE\\KINGDEE\\KDPRODUCT\\KEE", true);
            if (key2 != null)
            {
                return key2.GetValue("Path").ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Everything runs on one connection and one transaction: create the temp tables, write a
        /// log row, bulk-copy each DataTable in ds, merge with MoveData, then commit. Every table
        /// in ds must be named after a temp table created by CreateResultTableSQL; any other name
        /// makes the copy fail. Any failure rolls back the log row and all merges, logs the message
        /// and rethrows.
        /// </summary>
        public static void SaveResult(DataSet ds, string logRemark)
        {
            using (SqlConnection connection = new SqlConnection(MidData.GetSqlConnection()))
            {
                if (connection.State == ConnectionState.Closed)
                {
                    connection.Open();
                }
                using (SqlTransaction transaction = connection.BeginTransaction())
                {
                    SqlCommand cmd = connection.CreateCommand();
                    cmd.CommandTimeout = 180;
                    cmd.Transaction = transaction;
                    try
                    {
                        cmd.CommandText = CreateResultTableSQL;
                        cmd.ExecuteNonQuery();
                        cmd.CommandText = "INSERT INTO IC_SyncStockLog(FSyncDate,FRemark) VALUES(GETDATE(),@Remark)";
                        // A null remark is stored as an empty string.
                        cmd.Parameters.AddWithValue("@Remark", (object)logRemark ?? string.Empty);
                        cmd.ExecuteNonQuery();
                        // Removes @Remark before the same command object is reused for the
                        // MoveData statements.
                        cmd.Parameters.Clear();
                        foreach (DataTable table in ds.Tables)
                        {
                            InsertData(connection, transaction, table);
                        }
                        MoveData(cmd);
                        transaction.Commit();
                        // Runs only after a successful commit. It clears the rows but keeps the
                        // staging tables, so the DataSet can be refilled; after a failure the rows
                        // stay for another attempt.
                        ds.Clear();
                    }
                    catch (Exception exception)
                    {
                        transaction.Rollback();
                        LogProxy.Logger().Write("SyncStockDAL.SaveSyncResult 异常：" + exception.Message);
                        throw exception;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the staging table before opening the connection, then creates the temp table,
        /// bulk-copies the rows, and runs the update-then-insert in one transaction. An empty
        /// dictionary copies nothing and still commits. A duplicate (item, stock) pair breaks the
        /// primary key, and the whole save is rolled back and the error rethrown.
        /// </summary>
        public static void SaveTplInventory(Dictionary<int, Dictionary<int, StockElement>> dctElements)
        {
            DataTable tplInventoryTable = GetTplInventoryTable(dctElements);
            using (SqlConnection connection = new SqlConnection(MidData.GetSqlConnection()))
            {
                if (connection.State == ConnectionState.Closed)
                {
                    connection.Open();
                }
                using (SqlTransaction transaction = connection.BeginTransaction())
                {
                    SqlCommand cmd = connection.CreateCommand();
                    cmd.CommandTimeout = 180;
                    cmd.Transaction = transaction;
                    try
                    {
                        cmd.CommandText = CreateTPLTempTable;
                        cmd.ExecuteNonQuery();
                        InsertData(connection, transaction, tplInventoryTable);
                        cmd.CommandText = UpdateTPLInventory;
                        cmd.ExecuteNonQuery();
                        transaction.Commit();
                    }
                    catch (Exception exception)
                    {
                        transaction.Rollback();
                        LogProxy.Logger().Write("SyncStockDAL.SaveTplInventory 异常：" + exception.Message);
                        throw exception;
                    }
                }
            }
        }
    }
}
