/*
 * Wraps SQL Server access in static methods that all read the connection string from the static
 * strConnection field, so that field must be set before any call. Most plain SQL methods open a
 * new connection for each call and dispose it afterwards. The ExecuteSql overloads that take only
 * SQL and parameters run inside their own transaction, which commits on success or rolls back and
 * rethrows on error. Stored-procedure calls go through CreateCommand instead, which binds to one
 * shared static connection opened lazily by Open; readers created with CloseConnection close that
 * connection, and Close and Dispose end it explicitly. MakeInParam, MakeOutParam and MakeParam
 * build the parameters these calls take.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;


namespace Kingdee.SyncStock.Common
{
    public partial class MidData
    {
        /// <summary>
        /// The shared connection for stored-procedure calls. CreateCommand opens it through Open,
        /// readers using CloseConnection close it, and Dispose releases it and sets it to null so
        /// the next Open builds a new one.
        /// </summary>
        private static SqlConnection con;
        /// <summary>
        /// Every method reads this through GetSqlConnection, so it must be assigned before the
        /// first database call. Changing it affects new connections, but not an already created
        /// shared connection until Dispose runs.
        /// </summary>
        public static string strConnection;

        private static string sPropString;
        public static string PropString
        {
            set
            {
                sPropString = value;
            }
            get
            {
                return sPropString;
            }
        }
        public static string GetSqlConnection()
        {
            String strConnection = MidData.strConnection;
            return strConnection;
        }
        /// <summary>
        ///执行SQL语句，返回影响的记录数
        /// </summary>
        /// <param name="strSql">SQL语句</param>
        /// <returns>影响的记录数</returns>
        public static int ExecuteSql(string Sqlstr)
        {
            // Runs the statement in its own transaction with a 120-second timeout and returns the
            // row count from ExecuteNonQuery. On any error the transaction rolls back and the
            // exception is thrown again.
            string strConnection = GetSqlConnection();
            int result;
            using (SqlConnection connection = new SqlConnection(strConnection))
            {
                connection.Open();
                using (SqlTransaction trans = connection.BeginTransaction())
                {
                    try
                    {
                        SqlCommand cmd = new SqlCommand();
                        cmd.CommandTimeout = 120;
                        cmd.Transaction = trans;
                        cmd.Connection = connection;
                        cmd.CommandText = Sqlstr;
                        result = cmd.ExecuteNonQuery();
                        trans.Commit();
                        return result;
                    }
                    catch (Exception E)
                    {
                        trans.Rollback();
                        throw E;
                    }
                }
            }
        }
        /// <summary>
        /// Returns 1 on success instead of the affected row count. On error it rolls back and
        /// rethrows, so a caller never receives 0 from this overload.
        /// </summary>
        public static int ExecuteSql(string Sqlstr, SqlParameter[] param)
        {
            int ret = 0;
            String strConnection = GetSqlConnection();
            using (SqlConnection conn = new SqlConnection(strConnection))
            {
                conn.Open();
                using (SqlTransaction trans = conn.BeginTransaction())
                {
                    try
                    {
                        SqlCommand cmd = new SqlCommand();
                        cmd.Transaction = trans;
                        cmd.Connection = conn;
                        cmd.CommandText = Sqlstr;
                        cmd.Parameters.AddRange(param);
                        if (conn.State == ConnectionState.Closed)
                        {
                            conn.Open();
                        }
                        cmd.ExecuteNonQuery();
                        trans.Commit();
                        ret = 1;
                    }
                    catch (Exception E)
                    {
                        trans.Rollback();
                        throw E;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        ///取得首个结果集
        /// </summary>
        public static object ExecuteScalar(String sqltxt)
        {
            // Returns the first column of the first row, or null when the query yields no rows.
            // The connection closes when the using block ends.
            using (SqlConnection connection = new SqlConnection(GetSqlConnection()))
            {
                connection.Open();
                SqlCommand cmd = connection.CreateCommand();
                cmd.CommandText = sqltxt;
                return cmd.ExecuteScalar();
            }
        }

        /// <summary>
        ///执行相关联的Sql语句
        /// </summary>
        /// <param name="strSql">包含Sql语句及参数的集合List</param>
        /// <returns>返回标识：1执行成功，0执行失败</returns>
        public static int ExecuteSql(Dictionary<String, Object> SQLStringList)
        {
            // Runs every dictionary entry on one command inside one transaction, so either all
            // statements commit or none do. Each key holds SQL text followed by "|*|" and any
            // suffix, which lets the same statement appear under distinct keys. Each value must be
            // a SqlParameter[]. Returns 1 after a successful run.
            int ret = 0;
            string strConnection = GetSqlConnection();
            using (SqlConnection conn = new SqlConnection(strConnection))
            {
                conn.Open();
                using (SqlTransaction trans = conn.BeginTransaction())
                {
                    try
                    {
                        int intRes = 0;
                        SqlCommand cmd = new SqlCommand();
                        cmd.Transaction = trans;
                        cmd.Connection = conn;
                        foreach (var curSql in SQLStringList)
                        {
                            // Only the text before the marker is executed; for example, key
                            // "UPDATE t SET a=@a|*|2" runs "UPDATE t SET a=@a". A key without
                            // "|*|" makes IndexOf return -1, so Substring throws and the whole
                            // batch rolls back.
                            cmd.CommandText = curSql.Key.ToString().Substring(0, curSql.Key.ToString().IndexOf("|*|"));

                            cmd.Parameters.AddRange((SqlParameter[])curSql.Value);
                            if (conn.State == ConnectionState.Closed)
                            {
                                conn.Open();
                            }
                            intRes = cmd.ExecuteNonQuery();
                            // Clearing is needed because the command is reused. Otherwise the next
                            // entry's parameters would be added beside these, and repeated
                            // parameter names would collide.
                            cmd.Parameters.Clear();
                            intRes = 1;
                        }
                        // With an empty dictionary intRes stays 0, so nothing is committed, yet
                        // ret still becomes 1.
                        if (intRes == 1)
                        {
                            trans.Commit();
                        }
                        ret = 1;
                    }
                    catch (Exception E)
                    {
                        trans.Rollback();
                        throw E;
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// Works inside a transaction and connection that the caller owns: it neither opens,
        /// commits nor disposes them, so the caller commits after its last call. On error it rolls
        /// back the caller's transaction before rethrowing. Parameters are added to cmd without
        /// clearing, so a reused cmd must be cleared between calls.
        /// </summary>
        public static int ExecuteSql(SqlTransaction trans, SqlCommand cmd, SqlConnection conn, string strSql, SqlParameter[] param)
        {
            int ret = 0;
            try
            {
                cmd.Transaction = trans;
                cmd.Connection = conn;
                cmd.CommandText = strSql;
                cmd.Parameters.AddRange(param);
                cmd.ExecuteNonQuery();
                ret = 1;
            }
            catch (Exception E)
            {
                trans.Rollback();
                throw E;
            }
            return ret;
        }


        /// <summary>
        /// 执行查询语句，返回SqlDataReader
        /// </summary>
        /// <param name="strSql">查询语句</param>
        /// <returns>SqlDataReader</returns>
        public static SqlDataReader ExecuteReader(string Sqlstr)
        {
            string strConnection = GetSqlConnection();
            SqlConnection connection = new SqlConnection(strConnection);
            try
            {
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = connection;
                cmd.CommandText = Sqlstr;
                connection.Open();
                // CloseConnection ties the connection to the reader: disposing the returned reader
                // closes the connection, so callers must wrap it in using, as the Utility lookups
                // do.
                return cmd.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch (Exception E)
            {
                throw E;
            }
        }

        /// <summary>
        /// 执行查询语句，返回DataTable
        /// </summary>
        /// <param name="strSql">查询语句</param>
        /// <returns>DataTable</returns>
        public static DataTable ExecuteDt(string Sqlstr)
        {
            string strConnection = GetSqlConnection();
            using (SqlConnection connection = new SqlConnection(strConnection))
            {
                SqlDataAdapter dataAdapter = new SqlDataAdapter(Sqlstr, connection);
                DataTable ds = new DataTable();
                // Fill opens the closed connection itself and closes it again after loading, so no
                // Open call is needed here.
                dataAdapter.Fill(ds);
                return ds;
            }
        }
        /// <summary>
        /// 执行查询语句，返回DataSet
        /// </summary>
        /// <param name="strSql">查询语句</param>
        /// <returns>DataSet</returns>
        public static DataSet ExecuteDs(string Sqlstr)
        {
            string strConnection = GetSqlConnection();
            using (SqlConnection connection = new SqlConnection(strConnection))
            {
                SqlDataAdapter dataAdapter = new SqlDataAdapter(Sqlstr, connection);
                DataSet ds = new DataSet();
                // Works like ExecuteDt, but a batch that returns several result sets fills one
                // table per set.
                dataAdapter.Fill(ds);
                return ds;
            }
        }

        //通过存储过程 并返回INT值
        public static int RunProc(string procName)
        {
            String strConnection = GetSqlConnection();
            using (SqlConnection con = new SqlConnection(strConnection))
            {
                // The command comes from CreateCommand, so it runs on the shared static
                // connection. The extra ReturnValue parameter receives the procedure's RETURN
                // value, which is then cast to int.
                SqlCommand cmd = CreateCommand(procName, null);
                cmd.Parameters.Add(MakeParam("ReturnValue", SqlDbType.Int, 4, ParameterDirection.ReturnValue, null));
                cmd.ExecuteNonQuery();
                return (int)cmd.Parameters["ReturnValue"].Value;
            }
        }
        //通过存储过程,返回单一数据 字符串
        public static object RunProc(string procName, SqlParameter[] prams)
        {
            String strConnection = GetSqlConnection();
            using (SqlConnection con = new SqlConnection(strConnection))
            {
                SqlCommand cmd = CreateCommand(procName, prams);
                cmd.ExecuteNonQuery();
                // Returns the value of the second parameter, so callers must place their output
                // parameter at index 1. For example, prams {MakeInParam("@id", ...),
                // MakeOutParam("@name", ...)} yields @name.
                return cmd.Parameters[1].Value;
            }
        }
        //通过存储过程,返回单一数据 DataTable
        public static DataTable RunTableProc(string procName, SqlParameter[] prams)
        {
            SqlCommand cmd = CreateCommand(procName, prams);
            DataTable dt = new DataTable();
            // Disposing the reader closes the shared connection; on the next stored-procedure
            // call, Open sees the Closed state and reopens it.
            using (SqlDataReader dataReader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
            {
                // Create the DataTable schema
                int i;
                for (i = 0; i < dataReader.FieldCount; i++)
                {
                    // Columns are built from the reader's names and types before any row is read,
                    // so the table mirrors the procedure's first result set.
                    dt.Columns.Add(dataReader.GetName(i), dataReader.GetFieldType(i));
                }

                // Load the data row by row
                object[] dataValues = new object[dataReader.FieldCount];
                while (dataReader.Read())
                {
                    dataReader.GetValues(dataValues);
                    // Passing true accepts each loaded row, leaving it Unchanged instead of Added.
                    dt.LoadDataRow(dataValues, true);
                }

                dataReader.Close();
            }
            return dt;
        }

        //通过存储过程，返回单一数据 DataTable
        public static DataTable RunTableProc(string procName)
        {
            SqlCommand cmd = CreateCommand(procName, null);
            DataTable dt = new DataTable();
            using (SqlDataReader dataReader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
            {
                // Create the DataTable schema
                int i;
                for (i = 0; i < dataReader.FieldCount; i++)
                {
                    dt.Columns.Add(dataReader.GetName(i), dataReader.GetFieldType(i));
                }

                // Load the data row by row
                object[] dataValues = new object[dataReader.FieldCount];
                while (dataReader.Read())
                {
                    dataReader.GetValues(dataValues);
                    dt.LoadDataRow(dataValues, true);
                }
            }
            return dt;
        }

        public static void RunProc(string procName, SqlParameter[] prams, out SqlDataReader dataReader)
        {
            SqlCommand cmd = CreateCommand(procName, prams);
            // The caller must close the returned reader, and doing so also closes the shared
            // connection.
            dataReader = cmd.ExecuteReader(CommandBehavior.CloseConnection);
        }
        // Create SqlCommand
        private static SqlCommand CreateCommand(string procName, SqlParameter[] prams)
        {
            // Open makes sure the shared connection exists and is open before the command is bound
            // to it.
            Open();
            String strConnection = GetSqlConnection();
            SqlCommand cmd = new SqlCommand(procName, con);
            // StoredProcedure makes procName the procedure's name rather than SQL text. Parameters
            // are added only when prams is not null.
            cmd.CommandType = CommandType.StoredProcedure;

            if (prams != null)
            {
                foreach (SqlParameter parameter in prams)
                    cmd.Parameters.Add(parameter);
            }
            return cmd;
        }

        public static SqlParameter MakeInParam(string ParamName, SqlDbType DbType, int Size, object Value)
        {
            return MakeParam(ParamName, DbType, Size, ParameterDirection.Input, Value);
        }

        public static SqlParameter MakeOutParam(string ParamName, SqlDbType DbType, int Size)
        {
            return MakeParam(ParamName, DbType, Size, ParameterDirection.Output, null);
        }

        public static SqlParameter MakeParam(string ParamName, SqlDbType DbType, Int32 Size,
                                ParameterDirection Direction, object Value)
        {
            SqlParameter param;
            // A positive Size sets the parameter length, for example 50 for NVarChar(50). A size
            // of 0 or less leaves the length to the type, as for Int with 4 or 0.
            if (Size > 0) param = new SqlParameter(ParamName, DbType, Size);
            else param = new SqlParameter(ParamName, DbType);
            param.Direction = Direction;
            // An output parameter with a null Value is left with no assigned value. In every other
            // case, including input with null, Value is assigned as given.
            if (!(Direction == ParameterDirection.Output && Value == null)) param.Value = Value;
            return param;
        }

        #region 增删改
        /// <summary>
        ///执行SQL语句，返回影响的记录数
        /// </summary>
        /// <param name="strSql">SQL语句</param>
        /// <returns>影响的记录数</returns>
        public static int ExecuteSqlNoTran(string Sqlstr)
        {
            // Runs without a transaction, using a 120-second timeout, and returns the
            // ExecuteNonQuery count.
            string strConnection = GetSqlConnection();
            int result;
            using (SqlConnection connection = new SqlConnection(strConnection))
            {
                connection.Open();
                SqlCommand cmd = new SqlCommand();
                {
                    cmd.CommandTimeout = 120;
                    cmd.Connection = connection;
                    cmd.CommandText = Sqlstr;
                    result = cmd.ExecuteNonQuery();
                    return result;
                }
            }
        }
        #endregion

        //测试数据库连接
        public static bool IsOpen()
        {
            // Returns true only when Open succeeds; a failure throws instead of returning false.
            String strConnection = GetSqlConnection();
            using (SqlConnection con = new SqlConnection(strConnection))
            {
                con.Open();
                return true;
            }
        }
        /// <summary>
        /// 执行时打开数据连
        /// </summary>
        public static void Open()
        {
            // Creates the shared connection on first use, and reopens it when a reader or Close
            // has left it Closed.
            if (con == null)
            {
                con = new SqlConnection(GetSqlConnection());
                con.Open();
            }
            else
            {
                if (con.State == ConnectionState.Closed)
                {
                    con.Open();
                }
            }
        }
        /// <summary>
        /// 执行完后关闭连接
        /// </summary>
        public static void Close()
        {
            // Closes the connection but keeps the object, so a later Open reopens it with the same
            // connection string.
            if (con != null)
            {
                con.Close();
            }
        }
        /// <summary>
        /// 释放连接资源
        /// </summary>
        public static void Dispose()
        {
            // Setting the field to null makes the next Open build a new connection from the
            // current connection string.
            if (con != null)
            {
                con.Dispose();
                con = null;
            }
        }


    }
}
