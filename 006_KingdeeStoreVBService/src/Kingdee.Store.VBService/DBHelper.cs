/*
 * Runs SQL Server work for callers that supply only a connection string: plain statements, queries
 * into a DataTable, and two bulk inserts. Each public method builds its own connection through the
 * SqlClient provider factory and closes it before returning, so no connection is shared between
 * calls. The second InsertTable stages rows in a temporary table and computes a running quantity
 * per promotion and item. It then inserts only the rows that pass a caller filter and a
 * remaining-gift-quantity check, all inside one transaction.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.VisualBasic;

namespace Kingdee.Store.VBService
{

    public class DBHelper {
        private const string DBPROVIDERNAME = "System.Data.SqlClient";
        private string dbConnectionString;

        public DBHelper(string sDsn) {
            dbConnectionString = sDsn;
        }

        /// <summary>
        /// Returns the affected-row count from the private ExecuteNonQuery, which opens the
        /// connection itself because CreateConnection hands it back unopened.
        /// </summary>
        public int ExecuteSql(string SQLString) {
            DbCommand cmd;

            DbConnection conn = CreateConnection(dbConnectionString);
            cmd = GetSqlStringCommond(ref conn, SQLString);
            int rows = ExecuteNonQuery(cmd);
            cmd.Dispose();
            conn.Close();
            conn.Dispose();
            return rows;
        }

        /// <summary>
        /// Loads the whole result set into a new DataTable through ExecuteDataTable; an empty
        /// result still yields a table with its columns but no rows.
        /// </summary>
        public DataTable Query(string SQLString) {
            DbCommand cmd;
            DbConnection conn = CreateConnection(dbConnectionString);
            cmd = GetSqlStringCommond(ref conn, SQLString);
            DataTable dtTemp = ExecuteDataTable(cmd);
            cmd.Dispose();
            conn.Close();
            conn.Dispose();
            return dtTemp;
        }

        /// <summary>
        /// Opens the connection only when it is closed and closes it right after execution, so the
        /// caller still has to dispose it.
        /// </summary>
        private int ExecuteNonQuery(DbCommand cmd) {
            if (cmd.Connection.State == ConnectionState.Closed) {
                cmd.Connection.Open();
            }
            int val = cmd.ExecuteNonQuery();
            cmd.Connection.Close();
            return val;
        }

        private DbConnection CreateConnection(string sDsn) {
            DbConnection conn;
            // The factory resolves the SqlClient provider, so the connection is a SqlConnection;
            // both InsertTable overloads rely on this when they cast for SqlBulkCopy.
            DbProviderFactory _factory = DbProviderFactories.GetFactory(DBPROVIDERNAME);
            conn = _factory.CreateConnection();
            conn.ConnectionString = sDsn;
            return conn;
        }

        private DbCommand GetSqlStringCommond(ref DbConnection connection, string sqlQuery) {
            DbCommand cmd = connection.CreateCommand();
            cmd.CommandText = sqlQuery;
            cmd.CommandType = CommandType.Text;
            // Every command built here runs as plain text with a 300-second timeout; the ref
            // connection is only read.
            cmd.CommandTimeout = 300;
            return cmd;
        }

        private DataTable ExecuteDataTable(DbCommand cmd) {
            DbDataAdapter sqlDA;
            DbProviderFactory _factory = DbProviderFactories.GetFactory(DBPROVIDERNAME);
            sqlDA = _factory.CreateDataAdapter();
            // The connection is opened here explicitly, and the finally block closes it whether
            // Fill succeeds or throws.
            if (cmd.Connection.State == ConnectionState.Closed) {
                cmd.Connection.Open();
            }
            try {
                sqlDA.SelectCommand = cmd;
                DataTable dt = new DataTable();
                sqlDA.Fill(dt);
                return dt;
            }
            catch (Exception ex) {
                throw ex;
            }
            finally {
                cmd.Connection.Close();
                sqlDA = null;
            }

        }

        /// <summary>
        /// Copies every row of dt into tableName, mapping each column named in dtCol to a
        /// destination column with the same name, so columns of dt left out of dtCol are not sent;
        /// with an empty dtCol no mappings are added and SqlBulkCopy matches columns by position.
        /// </summary>
        public void InsertTable(DataTable dt, string tableName, DataColumnCollection dtCol) {
            DbConnection conn = CreateConnection(dbConnectionString);

            if (conn.State == ConnectionState.Closed) {
                conn.Open();
            }
            int i;
            SqlBulkCopy copy = new SqlBulkCopy(((SqlConnection)conn));
            //超时时间

            copy.BatchSize = 1000;
            // The whole copy must finish within 60 seconds, sent in batches of 1000 rows;
            // NotifyAfter has an effect only when a SqlRowsCopied handler is attached.
            copy.BulkCopyTimeout = 60;
            copy.NotifyAfter = 10000;
            copy.DestinationTableName = tableName;
            {
                int loopTo = dtCol.Count - 1;
                for (i = 0; i <= loopTo; i++) {
                    copy.ColumnMappings.Add(dtCol[i].ColumnName, dtCol[i].ColumnName);
                }
            }
            copy.WriteToServer(dt);
            conn.Close();
            conn.Dispose();
        }

        /// <summary>
        /// The generated SQL references FItemID, FPromotionID, FQuantity and FPackagedGoods, so dt
        /// must carry those columns, and each column type must be one of the six handled below.
        /// </summary>
        public void InsertTable(DataTable dt, string tableName, string sFilterNotExists) {
            DbCommand commch;
            DbConnection conn;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            System.Text.StringBuilder sbinsertColumn = new System.Text.StringBuilder();
            //--创建临时表
            sb.Append("----创建临时表" + System.Environment.NewLine);
            // The {0} placeholders are replaced with tableName by string.Format, so the temp table
            // is #tableName, and any earlier one with that name in the session is dropped first.
            sb.Append("IF OBJECT_ID('tempdb..#{0}', 'U') IS NOT NULL");
            sb.Append("    DROP TABLE #{0}" + System.Environment.NewLine);
            sb.Append("CREATE TABLE #{0}");
            sb.Append("(");
            string sColumnList;
            string dataType;

            string sInsertColumn;
            DbTransaction ts;
            // Strings become nvarchar(1000) and both Double and Decimal become decimal(23,10), all
            // not null; any other type throws PlatformNotSupportedException before a connection is
            // opened.
            foreach (DataColumn col in dt.Columns) {
                sColumnList = string.Empty;
                dataType = col.DataType.ToString();
                if (Operators.CompareString(dataType, "System.String", false) == 0) {
                    sColumnList = "nvarchar(1000) not null";
                }
                else if (Operators.CompareString(dataType, "System.Int32", false) == 0) {
                    sColumnList = "int not null";
                }
                else if (Operators.CompareString(dataType, "System.Decimal", false) == 0) {
                    sColumnList = "decimal(23,10) not null";
                }
                else if (Operators.CompareString(dataType, "System.Boolean", false) == 0) {
                    sColumnList = "Bit not null";
                }
                else if (Operators.CompareString(dataType, "System.DateTime", false) == 0) {
                    sColumnList = "datetime not null";
                }
                else if (Operators.CompareString(dataType, "System.Double", false) == 0) {
                    sColumnList = "decimal(23,10) not null";
                }
                if (sColumnList.Length > 0) {
                    sbinsertColumn.Append(col.ColumnName + ",");
                    sb.Append(col.ColumnName + " " + sColumnList + ",");
                }
                else {
                    throw new PlatformNotSupportedException("InsertTable方法不支持列数据类型");
                }
            }
            // FTtlQty is appended last, defaulting to 0, to hold the running total; dt itself does
            // not supply it.
            sbinsertColumn.Append("FTtlQty,");
            sb.Append("FTtlQty decimal(23,10) not null default (0),");
            sColumnList = sb.ToString();
            // Drops the trailing comma and closes the column list, then fills in the temp-table
            // name.
            sColumnList = sColumnList.Substring(0, sColumnList.Length - 1) + ")" + System.Environment.NewLine;
            sColumnList = string.Format(sColumnList, tableName);
            sInsertColumn = sbinsertColumn.ToString();
            sbinsertColumn = null;
            sInsertColumn = sInsertColumn.Substring(0, sInsertColumn.Length - 1);
            conn = CreateConnection(dbConnectionString);
            if (conn.State == ConnectionState.Closed) {
                conn.Open();
            }
            // The temp-table creation, the running-total update and the final insert share this
            // transaction, so they commit or roll back together.
            ts = conn.BeginTransaction();

            try {
                commch = conn.CreateCommand();
                commch.CommandTimeout = 180;
                commch.Transaction = ts;
                commch.CommandText = sColumnList;
                commch.ExecuteNonQuery();
                // Strips FTtlQty so the final INSERT lists only dt's own columns; for example,
                // "FItemID,FQuantity,FTtlQty" becomes "FItemID,FQuantity".
                sInsertColumn = sInsertColumn.Substring(0, sInsertColumn.Length - ",FTtlQty".Length);
                // The copy runs under the same transaction with constraint checking; without
                // mappings, dt's columns fill the leading temp columns by position, leaving
                // FTtlQty at 0.
                SqlBulkCopy copy = new SqlBulkCopy(((SqlConnection)conn), SqlBulkCopyOptions.CheckConstraints, ((SqlTransaction)ts));
                copy.DestinationTableName = "#" + tableName;
                //超时时间
                copy.BulkCopyTimeout = 300;
                //每插入100行，反馈插入行数
                copy.NotifyAfter = 100;
                copy.WriteToServer(dt);
                //UpdateTtlqty
                sb.Clear();
                sb.Append(" select * from #" + tableName + " order by FItemID,FPromotionID");
                sb.Append(" DECLARE @FTtlQty as decimal(23,10),@FPromotionID as int,@FItemID as int ");
                sb.Append(" select @FTtlQty = 0,@FPromotionID = 0,@FItemID = 0 ");
                // The variable assignments carry a running total from row to row per FPromotionID
                // and FItemID pair: an unpackaged row adds FQuantity, a packaged one adds 1, and a
                // new pair restarts at FQuantity or 1. For example, unpackaged quantities 2 then 3
                // for promotion 5 and item 10 give FTtlQty values of 2 and then 5.
                sb.Append(" update #" + tableName);
                sb.Append(" set @FTtlQty = ");
                sb.Append(" (Case when @FPromotionID = FPromotionID and @FItemID = FItemID and FPackagedGoods = 0 then @FTtlQty + FQuantity ");
                sb.Append(" when @FPromotionID = FPromotionID and @FItemID = FItemID and FPackagedGoods != 0 then @FTtlQty + 1 ");
                sb.Append(" when FPackagedGoods != 0 then 1 ");
                sb.Append(" Else FQuantity end), @FPromotionID = FPromotionID,@FItemID=FItemID,");
                sb.Append(" FTtlQty = @FTtlQty");
                sColumnList = string.Format(sb.ToString(), tableName);
                commch.CommandText = sColumnList;
                commch.ExecuteNonQuery();
                sb.Clear();
                sb.Append(" ---插入数据" + System.Environment.NewLine);
                // sFilterNotExists is inserted verbatim and may refer to the temp rows as t1. A
                // row is kept only while FTtlQty does not exceed the first matching FQtyRemain,
                // with null treated as 99999999. When no gift row matches, the comparison is
                // unknown and the row is skipped.
                sb.Append("INSERT INTO " + tableName + "(" + sInsertColumn + ")" + System.Environment.NewLine);
                sb.Append("SELECT " + sInsertColumn + System.Environment.NewLine);
                sb.Append("FROM #{0} t1 ");
                //没有增加过的写入服务器
                sb.Append("WHERE (NOT EXISTS (SELECT 1 FROM " + tableName + " WHERE " + sFilterNotExists + "))" + System.Environment.NewLine);
                //备注:已经赠送的就不赠送了
                sb.Append("and (t1.FTtlQty <= (select TOP 1 ISNULL(FQtyRemain,99999999) from IC_CDPSGiftItem gift where gift.FPromotionID = t1.FPromotionID and (gift.FItemID = T1.FItemID or gift.FItemID = t1.FPackagedGoods)))" + System.Environment.NewLine);
                sb.Append("---删除临时表" + System.Environment.NewLine);
                sb.Append("DROP TABLE #{0}");
                sColumnList = string.Format(sb.ToString(), tableName);
                commch.CommandText = sColumnList;
                commch.ExecuteNonQuery();
                ts.Commit();
            }
            catch (Exception ex) {
                // Undoes every step of the transaction, then rethrows to the caller.
                ts.Rollback();
                throw ex;
            }
            finally {
                conn.Close();
                conn.Dispose();
                // The caller's DataTable is disposed whether the insert succeeds or fails.
                dt.Dispose();
                dt = null;
                sb = null;
            }

        }
    }

}
