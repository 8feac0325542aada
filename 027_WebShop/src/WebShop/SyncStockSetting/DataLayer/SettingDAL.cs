/*
 * Reads and writes the stock-sync settings of web shops: which stocks each shop draws from, which
 * goods are or are not synced, the global on/off flag and the sync interval. Read methods build
 * SQL text with quotes doubled by EscapeSql, run it through MidData and map the rows into sets,
 * dictionaries or WebGoods lists. SaveData first writes the global settings, then appends per-shop
 * statements to one script while buffering goods rows in a two-table DataSet from
 * CreateTradeDataset. LastSave flushes that buffer in one transaction: bulk copy into temp tables,
 * delete the listed shops' old rows, then insert the new ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using System.Data;
using Kingdee.SyncStock.Common;

namespace Kingdee.SyncStockSetting
{
    public class SettingDAL
    {
        #region SQL

        /// <summary>
        /// Both SELECTs return no rows (1 = 2), so filling a DataSet with them yields two empty
        /// tables carrying the real column order, which SaveData relies on when it adds rows by
        /// position. Tables[0] matches IC_WebshopSyncGoods and Tables[1] matches
        /// IC_WebshopNoSyncGoods, the same order as TableNames.
        /// </summary>
        private const string CreateTableSQL =
@"--创建表
SELECT FWebshopID,FWebshopType,FNumID,FSkuID,FReservedQty FROM IC_WebshopSyncGoods WHERE 1 = 2
SELECT FWebshopID,FWebshopType,FNumID,FSkuID FROM IC_WebshopNoSyncGoods WHERE 1 = 2";

        /// <summary>
        /// Creates session-scoped temp tables with the real tables' columns, indexed on shop ID and
        /// type because DeleteDataSQL probes them by those two columns. They exist only on the
        /// connection that created them, so LastSave runs every step on one connection.
        /// </summary>
        private const string CreateTempTableSQL =
@"--创建临时表
SELECT FWebshopID,FWebshopType,FNumID,FSkuID,FReservedQty INTO #IC_WebshopSyncGoods FROM IC_WebshopSyncGoods WHERE 1 = 2
CREATE NONCLUSTERED INDEX idx_#IC_WebshopSyncGoods_FWebshop ON #IC_WebshopSyncGoods(FWebshopID,FWebshopType)

SELECT FWebshopID,FWebshopType,FNumID,FSkuID INTO #IC_WebshopNoSyncGoods FROM IC_WebshopNoSyncGoods WHERE 1 = 2
CREATE NONCLUSTERED INDEX idx_#IC_WebshopNoSyncGoods_FWebshop ON #IC_WebshopNoSyncGoods(FWebshopID,FWebshopType)";

        /// <summary>
        /// Removes every stored row of any shop (ID plus type) that appears in the matching temp
        /// table, so the shop's new list replaces its old one. A shop with no rows in a temp table
        /// keeps its stored rows in that table, which is why SaveData issues its own DELETE for
        /// empty lists.
        /// </summary>
        private const string DeleteDataSQL =
@"--删除数据
DELETE t 
FROM IC_WebshopSyncGoods t 
WHERE EXISTS (SELECT 1 FROM #IC_WebshopSyncGoods WHERE FWebshopID = t.FWebshopID AND FWebshopType = t.FWebshopType)

DELETE t 
FROM IC_WebshopNoSyncGoods t 
WHERE EXISTS (SELECT 1 FROM #IC_WebshopNoSyncGoods WHERE FWebshopID = t.FWebshopID AND FWebshopType = t.FWebshopType)";

        /// <summary>
        /// Copies the buffered rows into the real tables, then drops both temp tables inside the
        /// same transaction.
        /// </summary>
        private const string InsertDataSQL =
@"--新增数据
INSERT INTO IC_WebshopSyncGoods(FWebshopID,FWebshopType,FNumID,FSkuID,FReservedQty)
SELECT FWebshopID,FWebshopType,FNumID,FSkuID,FReservedQty FROM #IC_WebshopSyncGoods

INSERT INTO IC_WebshopNoSyncGoods(FWebshopID,FWebshopType,FNumID,FSkuID)
SELECT FWebshopID,FWebshopType,FNumID,FSkuID FROM #IC_WebshopNoSyncGoods

DROP TABLE #IC_WebshopSyncGoods
DROP TABLE #IC_WebshopNoSyncGoods";

        #endregion

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string EscapeSql(string value)
        {
            // Doubles each single quote so the value can sit inside a '...' literal; for example,
            // a'b becomes a''b. Null passes through as null, which AppendFormat then writes as an
            // empty string.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 获取店铺对应的仓库
        /// </summary>
        /// <returns></returns>
        public static HashSet<int> GetStockInfo(string webShopID, int webShopType)
        {
            HashSet<int> info = new HashSet<int>();
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("SELECT FStockID ");
            sb.AppendLine("FROM IC_WebshopToStorageMap");
            // Matches on both shop type and shop ID. The set drops duplicate stock IDs, and an
            // unmapped shop yields an empty set, not null.
            sb.AppendFormat("WHERE FWebshopType = {0} AND FWebshopID = '{1}'", webShopType, EscapeSql(webShopID));
            using (SqlDataReader dataReader = MidData.ExecuteReader(sb.ToString()))
            {
                while (dataReader.Read())
                {
                    int stockID = Convert.ToInt32(dataReader["FStockID"]);
                    info.Add(stockID);
                }
            }
            return info;
        }

        /// <summary>
        /// 获取店铺对应的仓库
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, HashSet<int>> GetStockInfo()
        {
            Dictionary<string, HashSet<int>> info = new Dictionary<string, HashSet<int>>();
            using (SqlDataReader dataReader = MidData.ExecuteReader("SELECT FWebshopID, FStockID FROM IC_WebshopToStorageMap"))
            {
                while (dataReader.Read())
                {
                    string webShopID   = Convert.ToString(dataReader["FWebshopID"]);
                    int    stockID     = Convert.ToInt32(dataReader["FStockID"]);

                    // The key is FWebshopID alone, so rows with the same ID under different shop
                    // types merge into one set. A shop appears only if it has at least one mapped
                    // stock.
                    if (!info.ContainsKey(webShopID))
                    {
                        info[webShopID] = new HashSet<int>();
                    }
                    info[webShopID].Add(stockID);
                }
            }
            return info;
        }

        /// <summary>
        /// 获取库存同步频率
        /// </summary>
        /// <returns></returns>
        public static int GetSyncInterval()
        {
            string strSql = "SELECT FSettingValue FROM IC_SynchSetting WHERE FSettingName = 'AutoSyncInterval'";
            using (SqlDataReader dataReader = MidData.ExecuteReader(strSql))
            {
                // When there is no row or the value is NULL, the method falls back to 10. A stored
                // text value such as '15' converts to 15.
                if (dataReader.Read() && !dataReader.IsDBNull(0))
                {
                    return Convert.ToInt32(dataReader["FSettingValue"]);
                }
                return 10;
            }
        }

        /// <summary>
        /// 获取是否开启库存同步
        /// </summary>
        /// <returns></returns>
        public static bool GetEnabledAutoSyncStock()
        {
            string strSql = "SELECT FSettingValue FROM IC_SynchSetting WHERE FSettingName = 'EnableAutoSyncStock'";
            using (SqlDataReader dataReader = MidData.ExecuteReader(strSql))
            {
                if (dataReader.Read() && !dataReader.IsDBNull(0))
                {
                    // The value is stored as text, and only a value converting to 1 means enabled:
                    // '1' gives true, '0' gives false, and a missing or NULL row also gives false.
                    return Convert.ToInt32(dataReader["FSettingValue"]) == 1;
                }
                return false;
            }
        }

        /// <summary>
        /// 获取店铺商品同步方式
        /// </summary>
        /// <returns></returns>
        public static DataTable GetGoodsSyncType()
        {
            string strSql = String.Format("SELECT FWebShopID,FWebShopFID,FSettingValue FROM IC_SynchSetting WHERE FSettingName = 'GoodsSyncType'");
            // Returns one row per stored GoodsSyncType entry, with FSettingValue left raw as
            // SaveData wrote it ('1' sync, '0' no sync).
            return MidData.ExecuteDt(strSql);
        }

        /// <summary>
        /// 获取已选择的商品信息
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, List<WebGoods>> GetSyncWebGoods(int goodsSync)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("SELECT t1.FNumID,t1.FSkuID,t3.FTitle AS FGoodsName,t1.FWebshopID,ISNULL(t6.FSkuName,'') AS FSkuName,");
            // goodsSync selects the source table. A value of 1 reads IC_WebshopSyncGoods with its
            // reserved quantities; any other value reads IC_WebshopNoSyncGoods and reports a
            // constant 0, so both cases fill the same columns.
            if (goodsSync == 1)
            {
                sb.AppendLine("t1.FReservedQty");
                sb.AppendLine("FROM IC_WebshopSyncGoods t1");
            }
            else
            {
                sb.AppendLine("0 AS FReservedQty");
                sb.AppendLine("FROM IC_WebshopNoSyncGoods t1");
            }
            // The inner joins keep only goods that have a material mapping, are 'onsale' and whose
            // material code exists in t_ICItemCore. The LEFT JOIN keeps goods without an IC_SKU
            // row, and ISNULL turns their FSkuName into an empty string.
            sb.AppendLine("INNER JOIN IC_GoodsToMateriel t2 ON t1.FSkuID = t2.FSkuID AND t1.FNumID = t2.FNumIID AND t1.FWebshopID = t2.FWebshopID");
            sb.AppendLine("INNER JOIN IC_WebshopGoods t3 ON t3.FNumIID = t2.FNumIID AND t3.FApproveStatus = 'onsale'");
            sb.AppendLine("INNER JOIN t_ICItemCore t4 ON t2.FMaterielCode = t4.FNumber --AND t4.FDeleted = 0");
            sb.AppendLine("LEFT JOIN IC_SKU t6 ON t6.FNumIID = t2.FNumIID AND t6.FSkuID = t2.FSkuID");

            using (SqlDataReader dataReader = MidData.ExecuteReader(sb.ToString()))
            {
                Dictionary<string, List<WebGoods>> datas = new Dictionary<string, List<WebGoods>>();
                while (dataReader.Read())
                {
                    string webShopID = Convert.ToString(dataReader["FWebshopID"]);
                    // Groups goods by shop ID, creating each list the first time that ID is seen.
                    // Shops with no matching goods get no key.
                    if (!datas.ContainsKey(webShopID))
                    {
                        datas[webShopID] = new List<WebGoods>();
                    }
                    WebGoods goods  = new WebGoods();
                    goods.FNumID    = Convert.ToString(dataReader["FNumID"]);
                    goods.FSkuID    = Convert.ToString(dataReader["FSkuID"]);
                    goods.FGoodsName = Convert.ToString(dataReader["FGoodsName"]);
                    goods.FSkuName = Convert.ToString(dataReader["FSkuName"]);
                    goods.FReservedQty = Convert.ToInt32(dataReader["FReservedQty"]);
                    datas[webShopID].Add(goods);
                }
                return datas;
            }
        }

        /// <summary>
        /// 获取以选择的商品信息
        /// </summary>
        /// <returns></returns>
        public static List<WebGoods> GetSyncWebGoods(string webShopID, int webShopType, int goodsSync)
        {
            StringBuilder sb = new StringBuilder();
            List<WebGoods> datas = new List<WebGoods>();
            sb.AppendLine("SELECT t1.FNumID,t1.FSkuID,t3.FTitle AS FGoodsName,t4.FName AS FItemName,");
            // Goods with SKUs take their outer ID from the SKU row; goods without SKUs take it
            // from the goods row itself.
            sb.AppendLine("CASE t3.FIsHasSku WHEN 1 THEN t6.FOuterID ELSE t3.FOuterID END AS FOuterID,");
            sb.Append("ISNULL(t6.FSkuName,'') AS FSkuName,ISNULL(t6.FSkuAliaName,'') AS FSkuAliaName,");
            if (goodsSync == 1)
            {
                sb.AppendLine("t1.FReservedQty");
                sb.AppendLine("FROM IC_WebshopSyncGoods t1");
            }
            else
            {
                sb.AppendLine("0 AS FReservedQty");
                sb.AppendLine("FROM IC_WebshopNoSyncGoods t1");
            }
            // Here the shop ID is also applied inside the join conditions of t2 and t3. This
            // restricts mapped and listed goods to this shop before the WHERE clause filters t1 by
            // ID and type.
            sb.AppendFormat("INNER JOIN IC_GoodsToMateriel t2 ON t2.FWebshopID = '{0}' AND t1.FSkuID = t2.FSkuID AND t1.FNumID = t2.FNumIID", EscapeSql(webShopID)).AppendLine();
            sb.AppendFormat("INNER JOIN IC_WebshopGoods t3 ON t3.FWebShopID = '{0}' AND t3.FNumIID = t2.FNumIID AND t3.FApproveStatus = 'onsale'", EscapeSql(webShopID)).AppendLine();
            sb.AppendLine("INNER JOIN t_ICItemCore t4 ON t2.FMaterielCode = t4.FNumber --AND t4.FDeleted = 0");
            sb.AppendLine("LEFT JOIN IC_SKU t6 ON t6.FNumIID = t2.FNumIID AND t6.FSkuID = t2.FSkuID");
            sb.AppendFormat("WHERE t1.FWebshopID = '{0}' AND t1.FWebShopType = {1}", EscapeSql(webShopID), webShopType);

            using (SqlDataReader dataReader = MidData.ExecuteReader(sb.ToString()))
            {
                while (dataReader.Read())
                {
                    WebGoods goods  = new WebGoods();
                    goods.FNumID    = Convert.ToString(dataReader["FNumID"]);
                    goods.FSkuID    = Convert.ToString(dataReader["FSkuID"]);
                    goods.FGoodsName= Convert.ToString(dataReader["FGoodsName"]);
                    goods.FItemName = Convert.ToString(dataReader["FItemName"]);
                    goods.FSkuAliaName = Convert.ToString(dataReader["FSkuAliaName"]);
                    goods.FSkuName  = Convert.ToString(dataReader["FSkuName"]);
                    goods.FReservedQty = Convert.ToInt32(dataReader["FReservedQty"]);
                    goods.FOuterID  = dataReader.IsDBNull(5) ? "" : dataReader["FOuterID"].ToString();
                    datas.Add(goods);
                }
            }
            return datas;
        }

        /// <summary>
        /// 保存商品信息
        /// </summary>
        public static void SaveData(bool enableSync, int interval, List<SaveContext> contexts)
        {
            // Upserts EnableAutoSyncStock as '1' or '0': it inserts when no row exists and updates
            // otherwise, so the flag stays a single row.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("IF NOT EXISTS (SELECT 1 FROM IC_SynchSetting WHERE FSettingName = 'EnableAutoSyncStock')");
            sb.AppendLine("    BEGIN");
            sb.AppendLine("        INSERT INTO IC_SynchSetting(FSettingName,FSettingValue,FSynchChanged,FDesc,FWebShopID,FWebShopFID,FTaskId)");
            sb.AppendFormat("        VALUES ('EnableAutoSyncStock','{0}',0,'是否启用库存同步，0不启用，1启用',NULL,0,NULL)", enableSync ? 1 : 0).AppendLine();
            sb.AppendLine("    END");
            sb.AppendLine("ELSE");
            sb.AppendLine("    BEGIN");
            sb.AppendFormat("        UPDATE IC_SynchSetting SET FSettingValue = '{0}' WHERE FSettingName = 'EnableAutoSyncStock'", enableSync ? 1 : 0).AppendLine();
            sb.AppendLine("    END");

            // The interval is written only when sync is enabled. Every IC_SynchSettingTime row
            // gets the new interval with unit 'M', and AutoSyncInterval is upserted like the flag
            // above. Disabling sync leaves the stored interval untouched.
            if (enableSync)
            {
                sb.AppendLine();
                sb.AppendFormat("UPDATE IC_SynchSettingTime SET FInterval = {0}, FIntervalUnit = '{1}'", interval, "M").AppendLine();

                sb.AppendLine("IF NOT EXISTS (SELECT 1 FROM IC_SynchSetting WHERE FSettingName = 'AutoSyncInterval')");
                sb.AppendLine("    BEGIN");
                sb.AppendLine("        INSERT INTO IC_SynchSetting(FSettingName,FSettingValue,FSynchChanged,FDesc,FWebShopID,FWebShopFID,FTaskId)");
                sb.AppendFormat("		VALUES ('AutoSyncInterval','{0}',0,'库存同步频率，单位分钟',NULL,0,NULL)", interval).AppendLine();
                sb.AppendLine("    END");
                sb.AppendLine("ELSE");
                sb.AppendLine("    BEGIN");
                sb.AppendFormat("        UPDATE IC_SynchSetting SET FSettingValue = '{0}' WHERE FSettingName = 'AutoSyncInterval'", interval).AppendLine();
                sb.AppendLine("    END");
            }

            // The global settings run as their own batch before any shop is processed. The builder
            // is then cleared and reused for the per-shop script.
            MidData.ExecuteSql(sb.ToString());
            sb.Clear();

            DataSet tradeSaveDS    = CreateTradeDataset();
            foreach (SaveContext context in contexts)
            {
                string webShopID    = context.WebShopID;
                int    webShopType  = context.WebShopType;

                if (enableSync)
                {
                    sb.AppendLine();
                    // Adds a timing row only for a shop that lacks one. Shops that already have a
                    // row got the new interval from the UPDATE of all rows above.
                    sb.AppendFormat("IF NOT EXISTS (SELECT 1 FROM IC_SynchSettingTime WHERE FWebShopID = '{0}')", EscapeSql(webShopID)).AppendLine();
                    sb.AppendLine("    BEGIN");
                    sb.AppendLine("        INSERT INTO IC_SynchSettingTime(FSynchType,FInterval,FIntervalUnit,FBeginTime,FEndTime,FWebShopID,FWebShopFID)");
                    sb.AppendFormat("        VALUES (0,{0},'{1}','1900-01-01 00:00:00','1900-01-01 23:59:59','{2}',{3})", interval, "M", EscapeSql(webShopID), context.WebShopFID).AppendLine();
                    sb.AppendLine("    END");                    
                }

                sb.AppendLine();
                // The shop's stock map is replaced wholesale: its rows for this ID and type are
                // deleted, then one row is inserted per entry in SyncStocks. An empty SyncStocks
                // therefore leaves the shop unmapped.
                sb.AppendFormat("DELETE FROM IC_WebshopToStorageMap WHERE FWebshopID='{0}' AND FWebShopType={1}", EscapeSql(webShopID), webShopType).AppendLine();                
                foreach (var stockID in context.SyncStocks)
                {
                    sb.AppendLine("INSERT INTO IC_WebshopToStorageMap(FWebshopID,FWebshopType,FStockID)");
                    sb.AppendFormat("VALUES ('{0}',{1},{2})", EscapeSql(webShopID), webShopType, stockID).AppendLine();
                }

                // LastSave deletes rows only for shops present in the buffer, so an empty list
                // needs this explicit DELETE to clear the shop's stored synced goods.
                if (!context.SyncGoods.Any())
                {
                    sb.AppendFormat("DELETE FROM IC_WebshopSyncGoods WHERE FWebshopID='{0}' AND FWebshopType={1}", EscapeSql(webShopID), webShopType).AppendLine();
                }
                foreach (var goods in context.SyncGoods)
                {
                    tradeSaveDS.Tables[0].Rows.Add(new object[] { webShopID, webShopType, goods.FNumID, goods.FSkuID, goods.FReservedQty });
                }
                // All of one shop's synced goods are added before this check, so that shop's rows
                // are never split across two flushes; otherwise DeleteDataSQL would remove rows
                // from an earlier flush. For example, 4,000 buffered rows plus a shop's 1,500
                // gives 5,500, which exceeds 5,000, so the buffer is flushed.
                if (tradeSaveDS.Tables[0].Rows.Count > 5 * 1000)
                {
                    LastSave(tradeSaveDS);
                }

                if (!context.NoSyncGoods.Any())
                {
                    sb.AppendFormat("DELETE FROM IC_WebshopNoSyncGoods WHERE FWebshopID='{0}' AND FWebshopType={1}", EscapeSql(webShopID), webShopType).AppendLine();
                }
                foreach (var goods in context.NoSyncGoods)
                {
                    tradeSaveDS.Tables[1].Rows.Add(new object[] { webShopID, webShopType, goods.FNumID, goods.FSkuID });
                }
                // Applies the same flush rule after adding no-sync goods, but counts rows across
                // both tables combined.
                if (tradeSaveDS.Tables[0].Rows.Count + tradeSaveDS.Tables[1].Rows.Count > 5 * 1000)
                {
                    LastSave(tradeSaveDS);
                }

                sb.AppendLine();
                // GoodsSyncType is kept per shop ID and FID and upserted with context.GoodsSync.
                sb.AppendFormat("IF NOT EXISTS (SELECT 1 FROM IC_SynchSetting WHERE FSettingName = 'GoodsSyncType' AND FWebShopID = '{0}' AND FWebShopFID = {1})", EscapeSql(webShopID), context.WebShopFID).AppendLine();
                sb.AppendLine("    BEGIN");
                sb.AppendLine("        INSERT INTO IC_SynchSetting(FSettingName,FSettingValue,FSynchChanged,FDesc,FWebShopID,FWebShopFID,FTaskId)");
                sb.AppendFormat("        VALUES ('GoodsSyncType','{0}',0,'确定商品是否同步，1同步，0不同步','{1}',{2},NULL)", context.GoodsSync, EscapeSql(webShopID), context.WebShopFID).AppendLine();
                sb.AppendLine("    END");
                sb.AppendLine("ELSE");
                sb.AppendLine("    BEGIN");
                sb.AppendFormat("        UPDATE IC_SynchSetting SET FSettingValue = '{0}'", context.GoodsSync).AppendLine();
                sb.AppendFormat("        WHERE FSettingName = 'GoodsSyncType' AND FWebShopID = '{0}' AND FWebShopFID = {1}", EscapeSql(webShopID), context.WebShopFID).AppendLine();
                sb.AppendLine("    END");
            }
            // The per-shop script runs as one batch after all shops are visited. An empty contexts
            // list sends nothing here.
            if (sb.Length > 0)
            {
                MidData.ExecuteSql(sb.ToString());
            }

            // Flushes whatever goods rows remain below the threshold.
            if (tradeSaveDS.Tables[0].Rows.Count + tradeSaveDS.Tables[1].Rows.Count > 0)
            {
                LastSave(tradeSaveDS);
            }
        }

        /// <summary>
        /// Lists the destination names in the same order as the DataSet tables. LastSave pairs them
        /// by index, and InsertData prefixes '#' to target the temp tables.
        /// </summary>
        private static string[] TableNames = new string[] { "IC_WebshopSyncGoods","IC_WebshopNoSyncGoods"};

        /// <summary>
        /// Fills the DataSet from CreateTableSQL only to obtain the column schemas. Fill opens and
        /// closes the connection on its own.
        /// </summary>
        private static DataSet CreateTradeDataset()
        {
            using (SqlConnection connection = new SqlConnection(MidData.GetSqlConnection()))
            {
                SqlDataAdapter adapter  = new SqlDataAdapter(CreateTableSQL, connection);
                DataSet        dataSet  = new DataSet();
                adapter.Fill(dataSet);
                return dataSet;
            }
        }

        private static void LastSave(DataSet tradeSaveDS)
        {
            using (SqlConnection connection = new SqlConnection(MidData.GetSqlConnection()))
            {
                if (connection.State == ConnectionState.Closed)
                {
                    connection.Open();
                }
                // Every step shares one connection and one transaction, because the temp tables
                // are visible only to the connection that created them. A failure at any step
                // rolls back the deletes and inserts together.
                SqlTransaction transaction = connection.BeginTransaction();
                SqlCommand     command  = connection.CreateCommand();
                command.CommandTimeout = 1200;
                command.Transaction    = transaction;
                try
                {
                    command.CommandText = CreateTempTableSQL;
                    command.ExecuteNonQuery();

                    // Bulk-copies Tables[0] into #IC_WebshopSyncGoods and Tables[1] into
                    // #IC_WebshopNoSyncGoods.
                    for (int i = 0; i < TableNames.Length; i++)
                    {
                        InsertData(connection, transaction, tradeSaveDS.Tables[i], TableNames[i]);
                    }

                    // Deleting before inserting means each listed shop's stored rows are replaced
                    // rather than duplicated.
                    command.CommandText = DeleteDataSQL;
                    command.ExecuteNonQuery();

                    command.CommandText = InsertDataSQL;
                    command.ExecuteNonQuery();

                    transaction.Commit();
                    // The buffer is cleared only after the commit, so SaveData's next batch starts
                    // empty. On failure the rows stay in the buffer and the exception reaches the
                    // caller.
                    tradeSaveDS.Clear();
                }
                catch (Exception ex)
                {
                    transaction.Rollback();
                    throw ex;
                }
            }
        }

        private static void InsertData(SqlConnection cnn, SqlTransaction tran, DataTable dt, string dtName)
        {
            // Uses the caller's connection and transaction, so the rows land in that session's
            // temp table and roll back with it. With no column mappings, columns match by
            // position, which holds because the DataTable and the temp table come from the same
            // column list.
            SqlBulkCopy bulkCopy = new SqlBulkCopy(cnn, SqlBulkCopyOptions.CheckConstraints, tran);
            bulkCopy.DestinationTableName = "#" + dtName;
            bulkCopy.BulkCopyTimeout = 300;
            bulkCopy.NotifyAfter = 100;
            bulkCopy.WriteToServer(dt);
        }
    }
}
