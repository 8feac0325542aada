/*
 * Static SQL Server access helpers that read and write the connection string through
 * SQLConnection.ConnectionStr, so setting either one changes both. Each call opens its own
 * SqlConnection, runs its work and disposes the connection, so no connection or transaction
 * outlives a call. Parameter arrays pass through PrepareCommand, which turns null input values
 * into DBNull. GetSingle folds null and DBNull results into null, and GetMaxID and Exists build on
 * that. ExecuteSqlTran runs a list of statements in one transaction and rolls all of them back if
 * any one fails, while InsertTable bulk-copies a DataTable by column name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Kingdee.Store
{
    /// <summary>
    /// 数据访问基础类（SQL Server），连接串由宿主设置
    /// </summary>
    public abstract class DbHelperSQL
    {
        /// <summary>
        /// 连接串：即 SQLConnection.SetConectionStr 从 PropsString 解析出的连接串（宿主也可直接设置）
        /// </summary>
        public static string connectionString
        {
            // The value lives on SQLConnection, not in this class, so the host and SQLConnection
            // always see the same string.
            get { return Kingdee.Store.PromotionBussiness.SQLConnection.ConnectionStr; }
            set { Kingdee.Store.PromotionBussiness.SQLConnection.ConnectionStr = value; }
        }

        /// <summary>
        /// 带参数的SQL语句
        /// </summary>
        public class ListSqlWithParams
        {
            /// <summary>
            /// Pars may be null; PrepareCommand then adds no parameters, which
            /// ExecuteSqlTran(string) and the delete statements in BuyLimitedDal.Save rely on.
            /// </summary>
            public ListSqlWithParams(string sql, SqlParameter[] pars)
            {
                Sql = sql;
                Pars = pars;
            }

            public string Sql { get; set; }
            public SqlParameter[] Pars { get; set; }
        }

        private static void PrepareCommand(SqlCommand cmd, SqlParameter[] cmdParms)
        {
            // A null array adds nothing. A null Value on an Input or InputOutput parameter becomes
            // DBNull.Value, because ADO.NET treats a null Value as not supplied rather than as SQL
            // NULL. Output and ReturnValue parameters are left as they are.
            if (cmdParms == null)
                return;
            foreach (SqlParameter parameter in cmdParms)
            {
                if (parameter.Value == null && (parameter.Direction == ParameterDirection.Input || parameter.Direction == ParameterDirection.InputOutput))
                    parameter.Value = DBNull.Value;
                cmd.Parameters.Add(parameter);
            }
        }

        public static int GetMaxID(string fieldName, string tableName)
        {
            // max()+1 over an empty table or an all-NULL column yields NULL, which GetSingle
            // returns as null, so the first id is 1. For example, a max of 41 returns 42.
            object obj = GetSingle("select max(" + fieldName + ")+1 from " + tableName);
            return obj == null ? 1 : Convert.ToInt32(obj);
        }

        public static bool Exists(string strSql, params SqlParameter[] cmdParms)
        {
            object obj = GetSingle(strSql, cmdParms);
            // Intended for a count query: any non-null, non-zero scalar gives true, and NULL, no
            // row or 0 gives false.
            return obj != null && Convert.ToInt32(obj) != 0;
        }

        public static int ExecuteSql(string SQLString)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            using (SqlCommand cmd = new SqlCommand(SQLString, connection))
            {
                connection.Open();
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 在一个事务中执行SQL批
        /// </summary>
        public static int ExecuteSqlTran(string SQLString)
        {
            // Wraps one parameterless batch in a list so it gets the same commit and rollback
            // handling as the list overload.
            return ExecuteSqlTran(new List<ListSqlWithParams> { new ListSqlWithParams(SQLString, null) });
        }

        /// <summary>
        /// 在一个事务中依次执行多条带参数的SQL语句
        /// </summary>
        public static int ExecuteSqlTran(List<ListSqlWithParams> SQLStringList)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();
                using (SqlTransaction trans = connection.BeginTransaction())
                {
                    try
                    {
                        int count = 0;
                        foreach (ListSqlWithParams item in SQLStringList)
                        {
                            // Each command is bound to trans, because SqlClient rejects a command
                            // on a connection with a pending local transaction unless its
                            // Transaction is set.
                            using (SqlCommand cmd = new SqlCommand(item.Sql, connection, trans))
                            {
                                PrepareCommand(cmd, item.Pars);
                                // count adds up rows affected across all statements. For example,
                                // a delete of 3 rows followed by 2 single-row inserts returns 5.
                                count += cmd.ExecuteNonQuery();
                                // Detaches the SqlParameter objects from this command. A parameter
                                // can belong to only one collection at a time, so a later command
                                // could not reuse them otherwise.
                                cmd.Parameters.Clear();
                            }
                        }
                        trans.Commit();
                        return count;
                    }
                    catch
                    {
                        // Any failure undoes every earlier statement in the list and then rethrows
                        // the original exception.
                        trans.Rollback();
                        throw;
                    }
                }
            }
        }

        public static object GetSingle(string SQLString, params SqlParameter[] cmdParms)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            using (SqlCommand cmd = new SqlCommand(SQLString, connection))
            {
                PrepareCommand(cmd, cmdParms);
                connection.Open();
                object obj = cmd.ExecuteScalar();
                // No row (null) and SQL NULL (DBNull) both come back as null, so callers test a
                // single case.
                return obj == null || obj == DBNull.Value ? null : obj;
            }
        }

        public static DataSet Query(string SQLString, params SqlParameter[] cmdParms)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            using (SqlCommand cmd = new SqlCommand(SQLString, connection))
            {
                PrepareCommand(cmd, cmdParms);
                DataSet ds = new DataSet();
                // Fill opens the closed connection itself and closes it again, so no Open call is
                // needed. The result table is named ds, and callers read it as Tables[0].
                new SqlDataAdapter(cmd).Fill(ds, "ds");
                return ds;
            }
        }

        /// <summary>
        /// 批量写入表（列按名称对应）
        /// </summary>
        public static void InsertTable(DataTable dt, string tableName, DataColumnCollection columns)
        {
            // Mappings are added by name for every column in columns, so the source and
            // destination must share those names. Only mapped columns are copied.
            using (SqlBulkCopy bulkCopy = new SqlBulkCopy(connectionString))
            {
                bulkCopy.DestinationTableName = tableName;
                foreach (DataColumn column in columns)
                    bulkCopy.ColumnMappings.Add(column.ColumnName, column.ColumnName);
                bulkCopy.WriteToServer(dt);
            }
        }
    }
}
