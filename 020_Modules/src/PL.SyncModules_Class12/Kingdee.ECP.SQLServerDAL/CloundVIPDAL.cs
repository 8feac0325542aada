/*
 * Reads VIP sync settings from t_SystemProfile, runs the two points stored procedures, and saves
 * sync results to SQL Server. Each Save method opens its own connection and transaction, creates a
 * "#" temp table, bulk-copies a DataTable into it, then runs one batch that updates matching rows
 * in the real table, inserts the new ones and drops the temp table. Callers must build the
 * DataTable with the matching Create*Table method. Its name must equal the temp table name without
 * "#", because InsertData writes to "#" + TableName. Temp tables exist only on the connection that
 * made them, so the create, copy and merge steps must share one connection and transaction.
 */
using System;
using System.Linq;
using System.Data;
using Kingdee.Utilities.DataUtils;
using System.Data.SqlClient;
using Kingdee.ECP.LogFactory;

namespace Kingdee.ECP.SQLServerDAL
{
    /// <summary>
    /// Holds only static members and keeps no state between calls; every database method opens and
    /// disposes its own connection.
    /// </summary>
    public class CloundVIPDAL
    {
        #region SQL语句
        /// <summary>
        /// Staging table for IC_SyncVIPResult. Any leftover copy is dropped first, so the batch can
        /// run again in the same session. Column order must match CreateResultTable, because the
        /// bulk copy sets no column mappings and so maps columns by position.
        /// </summary>
        private const string CreateResultTableSQL = @"IF OBJECT_ID(N'tempdb..#IC_SyncVIPResult',N'U') IS NOT NULL
    DROP TABLE #IC_SyncVIPResult

CREATE TABLE #IC_SyncVIPResult
(
    FMobile NVARCHAR(50) NOT NULL,
    FVIPNumber NVARCHAR(255) NOT NULL,
    FState INT NOT NULL,
    FSyncDate DATETIME NOT NULL,
    FSyncResult NVARCHAR(2000) NOT NULL
)
    
CREATE NONCLUSTERED INDEX idx_IC_SyncVIPResult_FMobile ON #IC_SyncVIPResult(FMobile)
CREATE NONCLUSTERED INDEX idx_IC_SyncVIPResult_FVIPNumber ON #IC_SyncVIPResult(FVIPNumber)";
        /// <summary>
        /// Staging table for IC_SyncVIPPoints. Its column order matches CreatePointsTable, and the
        /// two point columns keep DECIMAL(28,10) precision.
        /// </summary>
        private const string CreatePintsTableSQL = @"IF OBJECT_ID(N'tempdb..#IC_SyncVIPPoints',N'U') IS NOT NULL
    DROP TABLE #IC_SyncVIPPoints

CREATE TABLE #IC_SyncVIPPoints
(
	FMobile NVARCHAR(50) NOT NULL,
    FVIPNumber NVARCHAR(255) NOT NULL,
	FAvailablePoints DECIMAL(28,10) NOT NULL,
	FCumulativePoints DECIMAL(28,10) NOT NULL,
	FState INT NOT NULL,
	FSyncDate DATETIME NOT NULL,
	FSyncResult NVARCHAR(2000) NOT NULL
)
    
CREATE NONCLUSTERED INDEX idx_IC_SyncVIPPoints_FMobile ON #IC_SyncVIPPoints(FMobile)
CREATE NONCLUSTERED INDEX idx_IC_SyncVIPPoints_FVIPNumber ON #IC_SyncVIPPoints(FVIPNumber)";
        /// <summary>
        /// Staging table for IC_SyncVIPCard, keyed by mobile plus card number. Column order matches
        /// CreateCardTable.
        /// </summary>
        private const string CreateCardTableSQL = @"IF OBJECT_ID(N'tempdb..#IC_SyncVIPCard',N'U') IS NOT NULL
    DROP TABLE #IC_SyncVIPCard

CREATE TABLE #IC_SyncVIPCard
(
    FMobile NVARCHAR(50) NOT NULL,
    FCardNumber NVARCHAR(255) NOT NULL,
    FState INT NOT NULL,
    FSyncDate DATETIME NOT NULL,
    FSyncResult NVARCHAR(2000) NOT NULL
)
    
CREATE NONCLUSTERED INDEX idx_IC_SyncVIPCard_FMobile ON #IC_SyncVIPCard(FMobile)
CREATE NONCLUSTERED INDEX idx_IC_SyncVIPCard_FCardNumber ON #IC_SyncVIPCard(FCardNumber)";

        /// <summary>
        /// Staging table for IC_SyncSonCompany, keyed only by FBrID. Column order matches
        /// CreateCompanyTable.
        /// </summary>
        private const string CreateCompanyTableSQL = @"IF OBJECT_ID(N'tempdb..#IC_SyncSonCompany',N'U') IS NOT NULL
    DROP TABLE #IC_SyncSonCompany

CREATE TABLE #IC_SyncSonCompany
(
    FBrID INT NOT NULL,
    FState INT NOT NULL,
    FSyncDate DATETIME NOT NULL,
    FSyncResult NVARCHAR(2000) NOT NULL
)
    
CREATE NONCLUSTERED INDEX idx_IC_SyncSonCompany_FBrID ON #IC_SyncSonCompany(FBrID)";

        /// <summary>
        /// Upsert on the key (FMobile, FVIPNumber): first update rows that already exist, then
        /// insert staged rows whose key is absent. NOT EXISTS checks the target as it was before
        /// the INSERT, so a key staged twice and not yet present is inserted twice. The final DROP
        /// releases the temp table inside the transaction.
        /// </summary>
        private const string UpdateResultSQL = @"UPDATE t1
SET t1.FState = t2.FState,t1.FSyncDate = t2.FSyncDate,t1.FSyncResult = t2.FSyncResult
FROM IC_SyncVIPResult t1 INNER JOIN #IC_SyncVIPResult t2 ON t1.FMobile = t2.FMobile AND t1.FVIPNumber = t2.FVIPNumber

INSERT INTO IC_SyncVIPResult(FMobile,FVIPNumber,FState,FSyncDate,FSyncResult)
SELECT FMobile,FVIPNumber,FState,FSyncDate,FSyncResult
FROM #IC_SyncVIPResult t1
WHERE NOT EXISTS (SELECT 1 FROM IC_SyncVIPResult WHERE FMobile = t1.FMobile AND FVIPNumber = t1.FVIPNumber)

DROP TABLE #IC_SyncVIPResult";
        /// <summary>
        /// Same update-then-insert pattern as the result upsert, and it also overwrites both point
        /// columns for existing (FMobile, FVIPNumber) rows.
        /// </summary>
        private const string UpdatePointsSQL = @"UPDATE t1
SET t1.FAvailablePoints = t2.FAvailablePoints, t1.FCumulativePoints = t2.FCumulativePoints, t1.FState = t2.FState,t1.FSyncDate = t2.FSyncDate,t1.FSyncResult = t2.FSyncResult
FROM IC_SyncVIPPoints t1 INNER JOIN #IC_SyncVIPPoints t2 ON t1.FMobile = t2.FMobile AND t1.FVIPNumber = t2.FVIPNumber

INSERT INTO IC_SyncVIPPoints(FMobile,FVIPNumber,FAvailablePoints,FCumulativePoints,FState,FSyncDate,FSyncResult)
SELECT FMobile,FVIPNumber,FAvailablePoints,FCumulativePoints,FState,FSyncDate,FSyncResult
FROM #IC_SyncVIPPoints t1
WHERE NOT EXISTS (SELECT 1 FROM IC_SyncVIPPoints WHERE FMobile = t1.FMobile AND FVIPNumber = t1.FVIPNumber)

DROP TABLE #IC_SyncVIPPoints";
        /// <summary>
        /// Upsert keyed by (FMobile, FCardNumber), then drops #IC_SyncVIPCard.
        /// </summary>
        private const string UpdateCardSQL = @"UPDATE t1
SET t1.FState = t2.FState,t1.FSyncDate = t2.FSyncDate,t1.FSyncResult = t2.FSyncResult
FROM IC_SyncVIPCard t1 INNER JOIN #IC_SyncVIPCard t2 ON t1.FMobile = t2.FMobile AND t1.FCardNumber = t2.FCardNumber

INSERT INTO IC_SyncVIPCard(FMobile,FCardNumber,FState,FSyncDate,FSyncResult)
SELECT FMobile,FCardNumber,FState,FSyncDate,FSyncResult
FROM #IC_SyncVIPCard t1
WHERE NOT EXISTS (SELECT 1 FROM IC_SyncVIPCard WHERE FMobile = t1.FMobile AND FCardNumber = t1.FCardNumber)

DROP TABLE #IC_SyncVIPCard";

        /// <summary>
        /// Upsert keyed by FBrID alone, so one row is kept per FBrID.
        /// </summary>
        private const string UpdateSonCompanySQL = @"UPDATE t1
SET t1.FState = t2.FState,t1.FSyncDate = t2.FSyncDate,t1.FSyncResult = t2.FSyncResult
FROM IC_SyncSonCompany t1 INNER JOIN #IC_SyncSonCompany t2 ON t1.FBrID = t2.FBrID

INSERT INTO IC_SyncSonCompany(FBrID,FState,FSyncDate,FSyncResult)
SELECT FBrID,FState,FSyncDate,FSyncResult
FROM #IC_SyncSonCompany t1
WHERE NOT EXISTS (SELECT 1 FROM IC_SyncSonCompany WHERE FBrID = t1.FBrID)

DROP TABLE #IC_SyncSonCompany";
        #endregion

        /// <summary>
        /// 获取积分刷新频率
        /// </summary>        
        public static int GetVIPSyncInterval()
        {
            // The value is stored as text, either "N" or "N:U".
            string strSQL = "SELECT FValue FROM t_SystemProfile WHERE FCategory='VIP' AND FKey='VIPSyncInterval'";
            object intVIPSyncInterval = MidData.ExecuteScalar(strSQL);
            // With no row or a NULL value, the default of 10 is returned.
            if (intVIPSyncInterval != DBNull.Value && intVIPSyncInterval != null)
            {
                // Examples: "15:M" returns 15, "2:H" returns 120 (any suffix other than "M"
                // multiplies by 60), and plain "30" returns 30. A non-numeric N makes
                // Convert.ToInt32 throw FormatException.
                string[] data = intVIPSyncInterval.ToString().Split(':');
                if (data.Length > 1)
                {
                    if (data[1] == "M")
                        return Convert.ToInt32(data[0]);
                    else
                        return Convert.ToInt32(data[0]) * 60;
                }
                else
                    return Convert.ToInt32(data[0]);
            }
            else
            {
                return 10;
            }
        }
        /// <summary>
        /// 获取积分刷新时间
        /// </summary>
        public static int GetVIPRefreshPointsTime(out int minute)
        {
            // Assigned first so the out parameter holds 0 on the default path.
            minute = 0;
            string strSQL = "SELECT FValue FROM t_SystemProfile WHERE FCategory='VIP' AND FKey='VIPRefreshPointsTime'";
            object intSyncInterval = MidData.ExecuteScalar(strSQL);
            if (intSyncInterval != DBNull.Value && intSyncInterval != null)
            {
                // Reads the first four characters as two two-digit parts. For example, "2330"
                // returns 23 and sets minute to 30. A value shorter than four characters makes
                // Substring throw ArgumentOutOfRangeException.
                string temp = intSyncInterval.ToString();
                minute = Convert.ToInt32(temp.Substring(2, 2));
                return Convert.ToInt32(temp.Substring(0, 2));
            }
            else
            {
                // With no row or a NULL value, the result is 23 and minute stays 0.
                return 23;
            }
        }

        /// <summary>
        /// 获取是否已初始化性会员积分
        /// </summary>
        /// <returns></returns>
        public static bool GetIsInitialized()
        {
            bool isInitialized = false;
            string strSQL = @"SELECT FValue FROM t_SystemProfile WHERE FCategory= 'VIP' AND FKey = 'VIPInitialized'";
            object FValue = MidData.ExecuteScalar(strSQL);
            if (FValue != null && DBNull.Value != FValue)
            {
                // object.Equals compares against the string "1", so only a string value of exactly
                // "1" counts. A numeric 1, " 1" or "true" all give false.
                isInitialized = FValue.Equals("1");
            }

            return isInitialized;
        }

        public static bool GetIsCrm()
        {
            bool isCrm = false;
            // TOP 1 plus the WHERE filter means any row returned proves at least one shop is
            // flagged. No rows makes ExecuteScalar return null, which gives false.
            string strSQL = " select top 1 FIsCrmShop  from IC_WebshopToStorage where FIsCrmShop=1 ";
            object FValue = MidData.ExecuteScalar(strSQL);
            if (FValue != null && DBNull.Value != FValue)
            {
                isCrm = true;
            }

            return isCrm;
        }

        /// <summary>
        /// 初始化积分
        /// </summary>
        public static void InitVIPPoints()
        {
            DateTime dPointsMonth = DateTime.Now.Date.AddMonths(-1);
            if (dPointsMonth.Day > 1)
            {
                dPointsMonth = dPointsMonth.AddDays(1 - dPointsMonth.Day);
            }

            // The stored procedure and the flag update run on one connection inside one
            // transaction.
            using (SqlConnection cnn = new SqlConnection(MidData.GetSqlConnection()))
            {
                if (cnn.State != ConnectionState.Open)
                {
                    cnn.Open();
                }

                using (SqlTransaction tran = cnn.BeginTransaction())
                {
                    SqlCommand cmd = cnn.CreateCommand();
                    cmd.CommandTimeout = 180;
                    cmd.Transaction = tran;

                    try
                    {
                        // p_InitVIPPoints reports failure through @ErrorMsg, not through an
                        // exception.
                        cmd.CommandText = "p_InitVIPPoints";
                        cmd.CommandType = CommandType.StoredProcedure;

                        // Output parameter of up to 500 characters. An empty value means success.
                        SqlParameter paramErrorMsg = cmd.Parameters.Add("@ErrorMsg", SqlDbType.NVarChar, 500);
                        paramErrorMsg.Direction = ParameterDirection.Output;

                        cmd.ExecuteNonQuery();

                        // When the procedure leaves @ErrorMsg NULL, Value is DBNull, and its
                        // ToString() is empty, so that also counts as success.
                        string strErrMsg = paramErrorMsg.Value == null ? "" : paramErrorMsg.Value.ToString();
                        if (string.IsNullOrEmpty(strErrMsg))
                        {
                            // The same command is reused as plain text. VIPInitialized is set to
                            // '1' only after the procedure succeeds, and both are committed
                            // together.
                            cmd.CommandType = CommandType.Text;
                            cmd.CommandText = "UPDATE t_SystemProfile SET FValue='1' WHERE FCategory= 'VIP' AND FKey = 'VIPInitialized'";
                            cmd.ExecuteNonQuery();
                            tran.Commit();
                        }
                        else
                        {
                            // Thrown inside the try, so the catch below rolls back the procedure's
                            // work before the exception goes up.
                            throw new Exception(string.Format("初始化积分失败，{0}", strErrMsg));
                        }
                    }
                    catch (Exception ex)
                    {
                        // Rolls back on any failure: the procedure, the flag update or the error
                        // message.
                        tran.Rollback();
                        throw ex;
                    }
                }
            }
        }
        /// <summary>
        /// 刷新积分
        /// </summary>
        public static void UpdatePoints()
        {
            // Same pattern as InitVIPPoints, but with p_UpdateVIPPoints and no flag update.
            using (SqlConnection cnn = new SqlConnection(MidData.GetSqlConnection()))
            {
                if (cnn.State != ConnectionState.Open)
                {
                    cnn.Open();
                }

                using (SqlTransaction tran = cnn.BeginTransaction())
                {
                    SqlCommand cmd = cnn.CreateCommand();
                    cmd.CommandTimeout = 180;
                    cmd.Transaction = tran;

                    try
                    {
                        cmd.CommandText = "p_UpdateVIPPoints";
                        cmd.CommandType = CommandType.StoredProcedure;

                        SqlParameter paramErrorMsg = cmd.Parameters.Add("@ErrorMsg", SqlDbType.NVarChar, 500);
                        paramErrorMsg.Direction = ParameterDirection.Output;

                        cmd.ExecuteNonQuery();

                        // A NULL output also becomes an empty string here, so it counts as
                        // success.
                        string strErrMsg = paramErrorMsg.Value == null ? "" : paramErrorMsg.Value.ToString();
                        if (string.IsNullOrEmpty(strErrMsg))
                        {
                            // Commits the procedure's changes only when it reported no error.
                            tran.Commit();
                        }
                        else
                        {
                            // Jumps to the catch, which rolls back everything the procedure
                            // changed.
                            throw new Exception(string.Format("更新积分失败，{0}", strErrMsg));
                        }
                    }
                    catch (Exception ex)
                    {
                        tran.Rollback();
                        throw ex;
                    }
                }
            }
        }
        /// <summary>
        /// 创建会员信息同步结果DataTable
        /// </summary>
        /// <returns></returns>
        public static DataTable CreateResultTable(string tableName)
        {
            // Columns are in the same order as #IC_SyncVIPResult because the bulk copy maps by
            // position. Pass tableName "IC_SyncVIPResult" so InsertData targets that temp table.
            return new DataTable(tableName)
            {
                Columns =
                {
                    {"FMobile", typeof(string)},
                    {"FVIPNumber", typeof(string)},
                    {"FState", typeof(int)},
                    {"FSyncDate", typeof(DateTime)},
                    {"FSyncResult", typeof(string)}
                }
            };
        }
        /// <summary>
        /// 会员积分同步结果DataTable
        /// </summary>
        /// <returns></returns>
        public static DataTable CreatePointsTable(string tableName)
        {
            // Column order matches #IC_SyncVIPPoints. Pass "IC_SyncVIPPoints" for use with
            // SavePoints.
            return new DataTable(tableName)
            {
                Columns =
                {
                    {"FMobile", typeof(string)},
                    {"FVIPNumber", typeof(string)},
                    {"FAvailablePoints", typeof(decimal)},
                    {"FCumulativePoints", typeof(decimal)},
                    {"FState", typeof(int)},
                    {"FSyncDate", typeof(DateTime)},
                    {"FSyncResult", typeof(string)}
                }
            };
        }
        /// <summary>
        /// 创建会员卡信息同步结果DataTable
        /// </summary>
        /// <returns></returns>
        public static DataTable CreateCardTable(string tableName)
        {
            // Column order matches #IC_SyncVIPCard. Pass "IC_SyncVIPCard" for use with SaveCards.
            return new DataTable(tableName)
            {
                Columns =
                {
                    {"FMobile", typeof(string)},
                    {"FCardNumber", typeof(string)},
                    {"FState", typeof(int)},
                    {"FSyncDate", typeof(DateTime)},
                    {"FSyncResult", typeof(string)}
                }
            };
        }

        public static DataTable CreateCompanyTable(string tableName)
        {
            // Column order matches #IC_SyncSonCompany. Pass "IC_SyncSonCompany" for use with
            // SaveCompanies.
            return new DataTable(tableName)
            {
                Columns =
                {
                    {"FBrID", typeof(int)},
                    {"FState", typeof(int)},
                    {"FSyncDate", typeof(DateTime)},
                    {"FSyncResult", typeof(string)}
                }
            };
        }

        /// <summary>
        /// 保存会员信息同步结果
        /// </summary>
        /// <param name="dt"></param>
        public static void SaveResult(DataTable dt)
        {
            // The temp table, the bulk copy and the merge all need this one connection, because
            // #IC_SyncVIPResult is visible only to the session that created it.
            using (SqlConnection cnn = new SqlConnection(MidData.GetSqlConnection()))
            {
                if (cnn.State != ConnectionState.Open)
                {
                    cnn.Open();
                }

                using (SqlTransaction tran = cnn.BeginTransaction())
                {
                    SqlCommand cmd = cnn.CreateCommand();
                    cmd.CommandTimeout = 180;
                    cmd.Transaction = tran;

                    try
                    {
                        // Must run before InsertData, or the bulk copy has no destination table.
                        cmd.CommandText = CreateResultTableSQL;
                        cmd.ExecuteNonQuery();

                        // Bulk-copies dt into "#" + dt.TableName inside the same transaction. If
                        // the name does not match, the copy fails and everything is rolled back.
                        InsertData(cnn, tran, dt);

                        // Merges staged rows into IC_SyncVIPResult and drops the temp table. An
                        // empty dt still commits, with nothing changed.
                        cmd.CommandText = UpdateResultSQL;
                        cmd.ExecuteNonQuery();

                        tran.Commit();
                    }
                    catch (Exception ex)
                    {
                        // Rolls back the staging and the merge, logs the message, then rethrows to
                        // the caller.
                        tran.Rollback();
                        LogProxy.Logger().Write("CloundVIPDAL.SaveResult 异常：" + ex.Message);
                        throw ex;
                    }
                }
            }
        }
        /// <summary>
        /// 保存会员积分同步结果
        /// </summary>
        /// <param name="dt"></param>
        public static void SavePoints(DataTable dt)
        {
            // Same sequence as SaveResult, but for point results and IC_SyncVIPPoints.
            using (SqlConnection cnn = new SqlConnection(MidData.GetSqlConnection()))
            {
                if (cnn.State != ConnectionState.Open)
                {
                    cnn.Open();
                }

                using (SqlTransaction tran = cnn.BeginTransaction())
                {
                    SqlCommand cmd = cnn.CreateCommand();
                    cmd.CommandTimeout = 180;
                    cmd.Transaction = tran;

                    try
                    {
                        // Creates #IC_SyncVIPPoints, which dt.TableName must name without "#".
                        cmd.CommandText = CreatePintsTableSQL;
                        cmd.ExecuteNonQuery();

                        InsertData(cnn, tran, dt);

                        // Updates points and status for existing member keys, inserts new ones,
                        // then drops the staging table.
                        cmd.CommandText = UpdatePointsSQL;
                        cmd.ExecuteNonQuery();

                        tran.Commit();
                    }
                    catch (Exception ex)
                    {
                        // Nothing is written to IC_SyncVIPPoints unless all three steps succeed.
                        tran.Rollback();
                        LogProxy.Logger().Write("CloundVIPDAL.SavePoints 异常：" + ex.Message);
                        throw ex;
                    }
                }
            }
        }
        /// <summary>
        /// 保存会员卡信息同步结果
        /// </summary>
        /// <param name="dt"></param>
        public static void SaveCards(DataTable dt)
        {
            // Same sequence as SaveResult, for card results staged in #IC_SyncVIPCard.
            using (SqlConnection cnn = new SqlConnection(MidData.GetSqlConnection()))
            {
                if (cnn.State != ConnectionState.Open)
                {
                    cnn.Open();
                }

                using (SqlTransaction tran = cnn.BeginTransaction())
                {
                    SqlCommand cmd = cnn.CreateCommand();
                    cmd.CommandTimeout = 180;
                    cmd.Transaction = tran;

                    try
                    {
                        cmd.CommandText = CreateCardTableSQL;
                        cmd.ExecuteNonQuery();

                        // dt must come from CreateCardTable with the name "IC_SyncVIPCard".
                        InsertData(cnn, tran, dt);

                        // Merges on mobile plus card number, then drops the staging table.
                        cmd.CommandText = UpdateCardSQL;
                        cmd.ExecuteNonQuery();

                        tran.Commit();
                    }
                    catch (Exception ex)
                    {
                        tran.Rollback();
                        LogProxy.Logger().Write("CloundVIPDAL.SaveCards 异常：" + ex.Message);
                        throw ex;
                    }
                }
            }
        }
        /// <summary>
        /// Same create, copy and merge sequence, for company results keyed by FBrID.
        /// </summary>
        public static void SaveCompanies(DataTable dt)
        {
            using (SqlConnection cnn = new SqlConnection(MidData.GetSqlConnection()))
            {
                if (cnn.State != ConnectionState.Open)
                {
                    cnn.Open();
                }

                using (SqlTransaction tran = cnn.BeginTransaction())
                {
                    SqlCommand cmd = cnn.CreateCommand();
                    cmd.CommandTimeout = 180;
                    cmd.Transaction = tran;

                    try
                    {
                        cmd.CommandText = CreateCompanyTableSQL;
                        cmd.ExecuteNonQuery();

                        // dt must come from CreateCompanyTable with the name "IC_SyncSonCompany".
                        InsertData(cnn, tran, dt);

                        // Updates existing FBrID rows, inserts the rest, then drops the staging
                        // table.
                        cmd.CommandText = UpdateSonCompanySQL;
                        cmd.ExecuteNonQuery();

                        tran.Commit();
                    }
                    catch (Exception ex)
                    {
                        tran.Rollback();
                        LogProxy.Logger().Write("CloundVIPDAL.SaveCompanies 异常：" + ex.Message);
                        throw ex;
                    }
                }
            }
        }
        /// <summary>
        /// 使用SqlBulkCopy写入数据
        /// </summary>
        /// <param name="cnn"></param>
        /// <param name="dt"></param>
        private static void InsertData(SqlConnection cnn, SqlTransaction tran, DataTable dt)
        {
            // The caller's transaction must be passed in, because the connection already has an
            // open transaction and the bulk copy must join it. CheckConstraints makes the server
            // enforce constraints during the copy.
            using (SqlBulkCopy sqlBulkCopy = new SqlBulkCopy(cnn, SqlBulkCopyOptions.CheckConstraints, tran))
            {
                // Temp table names start with "#", so a table named "IC_SyncVIPCard" is written to
                // #IC_SyncVIPCard.
                sqlBulkCopy.DestinationTableName = "#" + dt.TableName; ;
                // The timeout is in seconds and is separate from the 180-second command timeout
                // used for the create and merge batches.
                sqlBulkCopy.BulkCopyTimeout = 300;
                sqlBulkCopy.NotifyAfter = 100;
                // Copies every row of dt, mapping columns by position. A null in any column fails
                // the copy because every staging column is NOT NULL, and the calling Save method
                // then rolls back.
                sqlBulkCopy.WriteToServer(dt);
            }
        }
    }
}
