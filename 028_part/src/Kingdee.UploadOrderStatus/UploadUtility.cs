/*
 * Drives the upload of web-order delivery status through SQL Server work tables. It reads pending
 * task rows from IC_UploadWebOrderTaskFlow, builds per-task result rows from orders, entries,
 * trades and logistics codes, and writes the outcomes back to IC_Web2ERPOrders and
 * IC_Web2ERPOrdersEntry. GetUploadDataByTab and GetUploadDataByTabNew fill a task's work table
 * through SqlCopySave, staging rows in the session temp table #Q1. GetUploadData,
 * UpdateOrderIndicator, SaveData and UpdateTaskFlow then read or update that same table, passed to
 * them by name. The static IP and userName decide which tasks GetUploadTasks returns, separate
 * checks report closed, refunding or unpaid orders, and CleanTempTable drops the tables of
 * finished tasks.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Kingdee.ECP.SQLServerDAL;
using System.Data.SqlClient;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace Kingdee.UploadOrderStatus
{
    /// <summary>
    /// The only state held is the four static properties. Every method opens its own connection or
    /// goes through MidData, so work tables are handed from call to call by name. Table names are
    /// spliced into the SQL text with string.Format, while task IDs, statuses and messages are sent
    /// as SqlParameters.
    /// </summary>
    public class UploadUtility
    {
        /// <summary>
        /// 已上传状态写订单表
        /// </summary>
        private const string copyPara_UploadWebOrderIndicator = "SELECT FTaskID,FSiteOrderID,FChildIDs,FIsSplit,FWebshopID,FLogisticsNumber,FLogisticsOrder,FOrderID,FID,'' AS FIs_jzservice_order,FUpStatus,fError into #Q1 FROM IC_UploadWebOrderIndicator_temp where 1=2";
        /// <summary>
        /// 当前电脑IP
        /// </summary>
        public static string IP
        {
            get;
            set;
        }

        /// <summary>
        /// GetUploadTasks filters its first load of tasks by userName and all later loads by IP. A
        /// null value in either property is sent as an empty string, which matches only rows whose
        /// column is empty.
        /// </summary>
        public static string userName
        {
            get;
            set;
        }

        public static Int16 hide { get; set; }

        /// <summary>
        /// 是否启用任务流订单状态上传自动分配功能
        /// </summary>
        public static bool bAutoDistributeUploadStatus
        {
            get;
            set;
        }

        /// <summary>
        /// 获取上传订单任务
        /// </summary>
        /// <returns></returns>
        public static List<UploadTask> GetUploadTasks(string userID, string rowID, int currentRowNO, int iAutoDistributeUploadStatus = 0, bool bFirstLoadTask = true)
        {
            // Only pending tasks (FUpStatus=0) are read. The two branches differ only in the WHERE
            // filter, and the parameter added below must match whichever branch was chosen.
            StringBuilder strSql = new StringBuilder();
            if (bFirstLoadTask)
            {
                strSql.AppendFormat(
                                    @"SELECT FRowID,FTaskID,FCreateDate,FUserName,FIP,FUptype,FUpStatus,FAccount,Facct,FEndDate,FIDTableName,FpaTableName,FRewrite
                                        FROM    IC_UploadWebOrderTaskFlow with(nolock) 
                                        where FUpStatus=0 and FUserName=@UserName ");
            }
            else
            {
                strSql.AppendFormat(
                                    @"SELECT FRowID,FTaskID,FCreateDate,FUserName,FIP,FUptype,FUpStatus,FAccount,Facct,FEndDate,FIDTableName,FpaTableName,FRewrite
                                        FROM    IC_UploadWebOrderTaskFlow with(nolock)
                                        where FUpStatus=0 and FIP= @IP");
            }

            // Sorting by FRowID fixes the order in which RowNo numbers are handed out.
            strSql.AppendLine(" order by FRowID");

            using (SqlConnection conn = new SqlConnection(MidData.GetSqlConnection()))
            using (SqlCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = strSql.ToString();
                if (bFirstLoadTask)
                {
                    cmd.Parameters.Add(new SqlParameter("@UserName", userName ?? string.Empty));
                }
                else
                {
                    cmd.Parameters.Add(new SqlParameter("@IP", IP ?? string.Empty));
                }
                conn.Open();
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                List<UploadTask> lists = new List<UploadTask>();
                while (reader.Read())
                {
                    UploadTask task = new UploadTask();

                    // RowNo continues the caller's numbering. With currentRowNO 5 and three rows
                    // read, the tasks get 6, 7 and 8.
                    task.RowNo = currentRowNO + lists.Count + 1;
                    task.RowID = Convert.ToInt32(reader["FRowID"]);
                    task.TaskID = reader["FTaskID"].ToString();
                    task.SubmitTime = Convert.ToDateTime(reader["FCreateDate"]);
                    task.Submitor = reader["FUserName"].ToString();
                    task.IP = reader["FIP"].ToString();
                    task.UpType = Convert.ToInt32(reader["FUptype"]);
                    task.UpStatus = Convert.ToInt32(reader["FUpStatus"]);
                    task.OrderCount = Convert.ToInt32(reader["FAccount"]);
                    task.AcctName = reader["Facct"].ToString();
                    // Progress is derived from the status alone: 100 when FUpStatus is 1,
                    // otherwise 0.
                    task.Progress = task.UpStatus == 1 ? 100 : 0;
                    task.FidTabName = reader["FIDTableName"].ToString();
                    task.FpaTabName = reader["FpaTableName"].ToString();
                    task.Rewrite = Convert.ToInt32(reader["FRewrite"]);
                    lists.Add(task);

                }
                return lists;
                }
            }
        }


        /// <summary>
        /// 订单上传数据
        /// </summary>
        /// <param name="taskID">任务号</param>
        /// <returns></returns>
        public static DataTable GetUploadData(string taskID, string pageTabble, string ParaTable)
        {
            // {0} is the page table and {1} the task's parameter table. Only rows of this task
            // whose FID also appears in the page table are returned, and a null
            // FIs_jzservice_order comes back as 0.
            string strSql = String.Format(@"SELECT FRowid,FTaskID,FSiteOrderID,FChildIDs,FIsSplit,FWebshopID,FLogisticsNumber,FLogisticsOrder,FOrderID,FID,isnull(FIs_jzservice_order,0) as FIs_jzservice_order,FUpStatus,fError FROM {1} t0 WHERE FTaskID = @TaskID  and  exists ( select 1 from {0} where fid=t0.fid)", pageTabble, ParaTable);
            using (SqlConnection conn = new SqlConnection(MidData.GetSqlConnection()))
            using (SqlDataAdapter adapter = new SqlDataAdapter(strSql, conn))
            {
                adapter.SelectCommand.Parameters.Add(new SqlParameter("@TaskID", taskID ?? string.Empty));
                DataTable dt = new DataTable();
                adapter.Fill(dt);
                return dt;
            }
        }

        /// <summary>
        /// 保存订单上传数据
        /// </summary>
        /// <param name="strSql"></param>
        public static void SaveDataBy10(string strSql)
        {
            // Runs the caller's SQL text unchanged through MidData.
            MidData.ExecuteSql(strSql);
        }


        /// <summary>
        /// Copies the per-row results in ParaTable back to the order headers and entry lines, then
        /// applies roll-ups and fixed outcomes to the orders listed in TabName. Every result-copy
        /// step skips rows that are already at status 1. Any exception is caught and reported as
        /// false.
        /// </summary>
        public static bool SaveData(string taskID, string TabName, string ParaTable)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();

                // Makes sure ParaTable has an index on FID before the joins below, using the
                // p_IC_AddIndex procedure. The index name is built as idx_<table>_FID.
                strSql.AppendFormat("exec p_IC_AddIndex @Indexname='idx_{0}_FID', ", ParaTable);
                strSql.AppendFormat("@tablename='{0}',", ParaTable);
                strSql.AppendLine("@FieldName='FID',");
                strSql.AppendLine("@IsClustered=0,");
                strSql.AppendLine("@ret=0");
                MidData.ExecuteSql(strSql.ToString());
                strSql.Clear();
                //更新不拆单订单状态
                strSql.AppendFormat(@"update S1 set S1.FReasonsForFailure=isnull(S2.FError,''),S1.FUpLoadStatus=S2.FUpStatus
                                     FROM  IC_Web2ERPOrders S1 INNER JOIN {0} S2 
                                     ON S1.FID=S2.FID and S2.FTaskID=@TaskID AND S1.FUpLoadStatus<>1 AND S2.FChildIDs='' and S2.FSiteOrderID=''",
                                                                ParaTable);
                MidData.ExecuteSql(strSql.ToString(), new SqlParameter[] { new SqlParameter("@TaskID", taskID ?? string.Empty) });

                //更新不拆单明细不拆单订单
                strSql.Clear();
                // Entry lines are matched by FID plus FSiteOrderID, and each takes the status of
                // the non-split result row for that site order.
                strSql.AppendFormat(@"update I1 set I1.FReasonsForFailure=isnull(I2.FError,''),I1.FUpLoadStatus=I2.FUpStatus
                                     FROM  IC_Web2ERPOrdersEntry I1 INNER JOIN {0} I2 
                                     ON I1.fid=I2.FID AND I1.FSiteOrderID=I2.FSiteOrderID and I2.FTaskID=@TaskID AND  I2.fisSplit=0 and I1.FUpLoadStatus<>1 ",
                                                                ParaTable);
                MidData.ExecuteSql(strSql.ToString(), new SqlParameter[] { new SqlParameter("@TaskID", taskID ?? string.Empty) });
                //更新拆单订单的不拆单网站订单
                strSql.Clear();
                // Header update for non-split result rows that do carry a site order ID.
                strSql.AppendFormat(@"update S1 set S1.FReasonsForFailure=isnull(S2.FError,''),S1.FUpLoadStatus=S2.FUpStatus
                                     FROM  IC_Web2ERPOrders S1 INNER JOIN {0} S2 
                                     ON  S1.FID=S2.FID and S2.FTaskID=@TaskID AND S1.FUpLoadStatus<>1 AND  S2.fisSplit=0 AND S2.FSiteOrderID<>''", ParaTable);
                MidData.ExecuteSql(strSql.ToString(), new SqlParameter[] { new SqlParameter("@TaskID", taskID ?? string.Empty) });

                //更新拆单订单
                strSql.Clear();
                // For split rows, an entry line takes the result when its FChildOrderID occurs
                // inside the comma-joined FChildIDs. With FChildIDs 'A1,A2' and child 'A2',
                // CHARINDEX returns 4 and passes the 1 <= test; a result of 0 means the child was
                // not found.
                strSql.AppendFormat(@"UPDATE I1 SET I1.FReasonsForFailure=ISNULL(I2.FError,''),I1.FUpLoadStatus=I2.FUpStatus
                                     FROM  IC_Web2ERPOrdersEntry I1 INNER JOIN {0} I2 ON I2.FID = I1.FID
                                     WHERE I2.FTaskID=@TaskID AND I2.FIsSplit=1 AND 1 <= CHARINDEX(I1.FChildOrderID,I2.FChildIDs) and I1.FUpLoadStatus<>1", ParaTable);
                MidData.ExecuteSql(strSql.ToString(), new SqlParameter[] { new SqlParameter("@TaskID", taskID ?? string.Empty) });

                //更新拆单订单
                strSql.Clear();
                // Split result rows that list children also write their status and error onto the
                // order header.
                strSql.AppendFormat(@"update S1 set S1.FReasonsForFailure=isnull(S2.FError,''),S1.FUpLoadStatus=S2.FUpStatus
                                     FROM  IC_Web2ERPOrders S1 INNER JOIN {0} S2 
                                     ON  S1.FID=S2.FID and S2.FTaskID=@TaskID AND  S2.fisSplit=1 AND S2.FChildIDs<>''
                                     where S1.FUpLoadStatus<>1", ParaTable);
                MidData.ExecuteSql(strSql.ToString(), new SqlParameter[] { new SqlParameter("@TaskID", taskID ?? string.Empty) });

                strSql.Clear();
                // Rolls failures up to the header. A header with a site order ID is set to 2 when
                // any of its entries with a site order ID has a status above 1, and its reason
                // becomes the first non-empty entry reason returned by TOP 1. The EXISTS refers to
                // pageTable.FID, so the table passed as TabName must be addressable as pageTable
                // in this statement.
                strSql.AppendFormat(@"Update IC_Web2ERPOrders Set FUpLoadStatus = 2,FReasonsForFailure = (SELECT TOP 1 FReasonsForFailure FROM  IC_Web2ERPOrdersEntry WHERE  FID=IC_Web2ERPOrders.FID AND ISNULL(FReasonsForFailure,'')<>'' )
                                    Where exists ( Select top 1 1 From IC_Web2ERPOrdersEntry  K1
                                                    Where K1.FID=IC_Web2ERPOrders.FID AND FUpLoadStatus >1 And FSiteOrderID <>''
                	                                        AND EXISTS (SELECT 1 FROM {0}
                	                                                            WHERE pageTable.FID=K1.FID ))
                                    And  FSiteOrderID <>''", TabName);
                MidData.ExecuteSql(strSql.ToString());

                //更新手工订单的状态
                strSql.Clear();
                // Orders without a site order ID are set to status 1 with a fixed reason instead
                // of staying unsettled.
                strSql.AppendFormat(@"update t0 Set t0.FUpLoadStatus = 1,t0.FReasonsForFailure = '手工订单无需上传状态' 
                                    from IC_Web2ERPOrders t0
                                    inner join {0} on pageTable.FID=t0.FID
                                    where t0.FSiteOrderID = '' and t0.FUpLoadStatus<>1", TabName);
                MidData.ExecuteSql(strSql.ToString());

                //更新上传成功的订单状态
                strSql.Clear();
                // Status 3 on an order with a site order ID becomes 1 and the reason is cleared.
                // FSiteOrderID > '' is a string comparison that leaves out both empty and null
                // values.
                strSql.AppendFormat(@"update t0 Set t0.FUpLoadStatus = 1,t0.FReasonsForFailure = '' 
                                    from IC_Web2ERPOrders t0
                                    inner join {0} on pageTable.FID=t0.FID
                                    where t0.FSiteOrderID > '' and t0.FUpLoadStatus=3", TabName);
                MidData.ExecuteSql(strSql.ToString());

                strSql.Clear();
                // Orders whose webshop has FWebShopType 999 or 1001 are forced to status 1, each
                // type with its own fixed reason. The WHERE on t2 drops left-join misses, so
                // orders with no webshop row are not touched.
                strSql.AppendFormat(@"update t1
                                    set t1.FUpLoadStatus=1,t1.FReasonsForFailure=(case when t2.FWebShopType=999 then '手工订单无需上传' when t2.FWebShopType=1001 then '微商城订单无需上传' else '' end)
                                    FROM   IC_Web2ERPOrders t1 
                                    left join IC_WebshopToStorage t2  with(nolock) on t2.FWebshopID=t1.FWebshopID
                                    inner join {0} on pageTable.FID=t1.FID
                                    where (t2.FWebShopType=999 or t2.FWebShopType=1001) and t1.FUpLoadStatus<>1", TabName);
                MidData.ExecuteSql(strSql.ToString());

                strSql.Clear();
                // This runs last, so only orders still at 3 after all the steps above are reset to
                // 0.
                strSql.AppendFormat(@"update t1
                                    set t1.FUpLoadStatus=0
                                    FROM   IC_Web2ERPOrders t1 
                                    inner join {0} on pageTable.FID=t1.FID
                                    where t1.FUpLoadStatus=3", TabName);
                MidData.ExecuteSql(strSql.ToString());

                strSql.Clear();

                return true;
            }
            catch
            {
                // A failure stops the sequence at that statement. No rollback is issued here, and
                // the caller sees only false.
                return false;
            }
        }

        /// <summary>
        /// Records one row's outcome in the named work table, matched by frowID, and then adds one
        /// to the task's FProcess counter. The two statements run separately, and any exception is
        /// swallowed.
        /// </summary>
        public static void UpdateOrderIndicator(int RowID, string strTempTable, int UpStatus, string errMsg, string TaskID)
        {
            try
            {
                SqlParameter[] parameters = new SqlParameter[]
                        {
                            new SqlParameter("@UpStatus",UpStatus),
                            new SqlParameter("@errMsg",errMsg),
                            new SqlParameter("@RowID",RowID)
                        };
                string strSql = string.Format(@"update {0} set FUpStatus=@UpStatus,fError=@errMsg where frowID=@RowID", strTempTable);
                MidData.ExecuteSql(strSql, parameters);

                strSql = "UPDATE IC_UploadWebOrderTaskFlow SET  FProcess=FProcess+1 where FTaskID=@TaskID";
                MidData.ExecuteSql(strSql, new SqlParameter[] { new SqlParameter("@TaskID", TaskID ?? string.Empty) });
            }
            catch
            {
            }
        }

        /// <summary>
        /// Closes a task in three steps. It marks the task finished once, then recomputes FRewrite
        /// and FProcess from the work table. When iAutoDistributeUploadStatus is 0, it also copies
        /// the results to IC_UploadWebOrderIndicator and settles orders that produced no upload
        /// row.
        /// </summary>
        public static void UpdateTaskFlow(string taskID, string IDTabName, string strTempTable, int iAutoDistributeUploadStatus = 0)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                // The IF NOT EXISTS guard keeps FEndDate from being overwritten when the task is
                // already at status 1.
                strSql.Append(@"if not exists(select top 1 1 from IC_UploadWebOrderTaskFlow where FUpStatus=1 and FTaskID=@TaskID)");
                strSql.Append(@" update IC_UploadWebOrderTaskFlow set FUpStatus=1,FEndDate=getdate() where FTaskID=@TaskID");
                MidData.ExecuteSql(strSql.ToString(), new SqlParameter[] { new SqlParameter("@TaskID", taskID ?? string.Empty) });

                strSql.Clear();
                // FRewrite goes from 0 to 1. Any other value becomes 1 when
                // iAutoDistributeUploadStatus is 0 and 0 otherwise. FProcess is replaced by the
                // number of distinct FIDs with FUpStatus above 0; for example, two rows for FID 7
                // and one for FID 9, all at 1, give 2.
                strSql.AppendFormat(@"UPDATE IC_UploadWebOrderTaskFlow SET FRewrite=(case when FRewrite=0 then 1 else " + (iAutoDistributeUploadStatus == 0 ? 1 : 0) + " end), FProcess=(SELECT COUNT(DISTINCT fid) FROM {0} with(nolock) WHERE FUpStatus>0) where FTaskID=@TaskID",
                    strTempTable);
                MidData.ExecuteSql(strSql.ToString(), new SqlParameter[] { new SqlParameter("@TaskID", taskID ?? string.Empty) });
                strSql.Clear();

                if (iAutoDistributeUploadStatus == 0)
                {
                    //写订单状态表
                    strSql.AppendLine(" insert into IC_UploadWebOrderIndicator(FTaskID,FSiteOrderID,FChildIDs,FIsSplit,FWebshopID,FLogisticsNumber,FLogisticsOrder,FOrderID,FID,FUpStatus,fError)");
                    strSql.AppendFormat("   select FTaskID,FSiteOrderID,FChildIDs,FIsSplit,FWebshopID,FLogisticsNumber,FLogisticsOrder,FOrderID,FID,FUpStatus,fError from   {0} t ", strTempTable);
                    // A row is copied only when its task ID has no indicator row yet, so calling
                    // this again for the same task adds nothing.
                    strSql.AppendLine(" WHERE NOT EXISTS (SELECT 1 FROM IC_UploadWebOrderIndicator s with(nolock) WHERE s.FTaskID=t.FTaskID );");

                    // Orders in IDTabName that have no row in the work table (the left join finds
                    // nothing) are set to status 1 with a fixed reason.
                    strSql.AppendLine(@" update t
                         set t.FUpLoadStatus=1,t.FReasonsForFailure='已经上传成功，不要反复提交。'
                         from IC_Web2ERPOrders t ");
                    strSql.AppendFormat(@" inner join {0} t0  on t0.FID=t.FID", IDTabName);
                    strSql.AppendFormat(" left join {0} t1 on t1.FID=t0.FID", strTempTable);
                    strSql.AppendLine(" where t1.FID is null;");
                    // Orders in IDTabName where no entry carries a site order ID are set to status
                    // 1 with the manual-order reason. This statement has no status filter, so it
                    // also overwrites the reason set by the previous update for such orders.
                    strSql.AppendFormat(
@"update t2
set t2.FReasonsForFailure='手工订单无需上传状态',t2.FUpLoadStatus=1
from {0} t0
inner join IC_Web2ERPOrders t2 on t2.FID=t0.FID
where NOT EXISTS(SELECT 1 FROM IC_Web2ERPOrdersEntry with(nolock) WHERE FID = t2.FID AND FSiteOrderID<>'')"
, IDTabName)
.AppendLine();

                    // The three statements are sent to the server as one batch.
                    MidData.ExecuteSql(strSql.ToString());
                    strSql.Clear();
                }
            }
            catch
            {
                // On any failure the task is still marked finished, so GetUploadTasks no longer
                // returns it as pending. An exception raised inside this handler propagates to the
                // caller.
                StringBuilder strSql = new StringBuilder();
                strSql.Append(@"if not exists(select top 1 1 from IC_UploadWebOrderTaskFlow where FUpStatus=1 and FTaskID=@TaskID)");
                strSql.Append(@" update IC_UploadWebOrderTaskFlow set FUpStatus=1,FEndDate=getdate() where FTaskID=@TaskID");
                MidData.ExecuteSql(strSql.ToString(), new SqlParameter[] { new SqlParameter("@TaskID", taskID ?? string.Empty) });
                strSql.Clear();
            }
        }

        /// <summary>
        /// Removes tasks that are at status 1, have a parameter table name, and were created before
        /// midnight at the start of the previous day. For each one it drops both work tables and
        /// deletes the task row and its indicator rows. At most 50 tasks are handled per call, and
        /// failures are swallowed.
        /// </summary>
        public static void CleanTempTable()
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                string strSqlTable = string.Format("select top 50 FRowid,FTaskID,FIDTableName,FpaTableName  from IC_UploadWebOrderTaskFlow with(nolock) WHERE FCreateDate <'{0}' and FUpStatus=1 and isnull(FpaTableName,'')<>'' ", DateTime.Now.AddDays(-1).Date);
                int intSplit = 0;
                List<SqlParameter> parameters = new List<SqlParameter>();
                using (DataTable dt = MidData.ExecuteDt(strSqlTable))
                {
                    if (dt == null || dt.Rows.Count == 0)
                    {
                        return;
                    }

                    strSql.Clear();
                    foreach (DataRow row in dt.Rows)
                    {

                        // The OBJECT_ID(...,'U') checks guard the drops, so a table that is
                        // already gone does not fail the batch.
                        strSql.AppendFormat(" IF OBJECT_ID('{0}','U') IS NOT NULL  drop table {0}", Convert.ToString(row["FIDTableName"]));
                        strSql.AppendLine("");
                        strSql.AppendFormat(" IF OBJECT_ID('{0}','U') IS NOT NULL  drop table {0}", Convert.ToString(row["FpaTableName"]));
                        strSql.AppendLine("");

                        strSql.AppendFormat(" delete IC_UploadWebOrderTaskFlow WHERE FRowid ={0}", Convert.ToString(row["FRowid"]));
                        strSql.AppendLine("");

                        // Parameter names are numbered by how many parameters the current batch
                        // already holds, so each batch uses @TaskID0 to @TaskID9. FRowid, by
                        // contrast, is inserted as a literal from the query result.
                        string taskParamName = "@TaskID" + parameters.Count;
                        strSql.AppendFormat(" delete IC_UploadWebOrderIndicator WHERE FTaskID ={0}", taskParamName);
                        strSql.AppendLine("");
                        parameters.Add(new SqlParameter(taskParamName, Convert.ToString(row["FTaskID"])));

                        intSplit = intSplit + 1;
                        // Every 10 tasks, the accumulated statements are sent and the builder,
                        // parameter list and counter are reset. For example, 23 tasks go out as
                        // batches of 10 and 10, and the last 3 go out through the final send
                        // below.
                        if (intSplit == 10)
                        {
                            MidData.ExecuteSql(strSql.ToString(), parameters.ToArray());
                            strSql.Clear();
                            parameters.Clear();
                            intSplit = 0;
                        }
                    }
                }
                // Sends the leftover partial batch. When the task count is an exact multiple of 10
                // the builder is empty and nothing more is sent.
                if (strSql.Length > 0)
                {
                    MidData.ExecuteSql(strSql.ToString(), parameters.ToArray());
                }

            }
            catch
            {

            }
        }

        /// <summary>
        /// 校验是否存在关闭交易单据
        /// </summary>
        /// <returns></returns>
        public static Dictionary<int,string> CheckCloseBill(string strFID)
        {
            //不检查退款状态
            object oNotCheckRefundOnStatus = MidData.ExecuteScalar(@"SELECT ISNULL(FValue,0) FROM t_SystemProfile WHERE FCategory = 'EC' And FKey = 'NotCheckRefundOnStatus'");
            // The NotCheckRefundOnStatus switch in the EC category counts as on only when its
            // value reads exactly "1". A missing row gives null and leaves it off.
            bool bNotCheckRefundOnStatus = oNotCheckRefundOnStatus != null && oNotCheckRefundOnStatus.ToString() == "1";

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");
            sb.AppendLine("SELECT DISTINCT t1.FID,t1.FOrderID,t1.FLogisticsOrder,t1.FTransactionStatus,");
            // FStatus becomes 1 when any entry line of the order has one of the three closed trade
            // statuses listed.
            sb.AppendLine("CASE WHEN (SELECT COUNT(1) FROM IC_Web2ERPOrdersEntry with(nolock) WHERE FID=t1.FID AND FStatus IN ('TRADE_CLOSED','TRADE_AUTOMATIC_CLOSED','TRADE_MANUAL_CLOSED')) >0 THEN 1 Else 0 END AS FStatus");
            // FRefundStatus becomes 1 only when the largest value of FRefundStatus minus FIsRefuse
            // across the order's entries is exactly 1; a missing refund record counts FIsRefuse as
            // 0. For example, an entry with FRefundStatus 1 and FIsRefuse 1 yields 0 and does not
            // count.
            sb.AppendLine(",(CASE(SELECT MAX(ey1.FRefundStatus - ISNULL(ri1.FIsRefuse,0)) FROM IC_Web2ERPOrdersEntry ey1 left join IC_RefundInfo ri1 ON ey1.FRefundFID = ri1.FID Where ey1.FID=t1.FID) WHEN 1 THEN 1 ELSE 0 END) AS FRefundStatus ");
            sb.AppendLine("FROM IC_Web2ERPOrders t1 with(nolock)");
            sb.AppendLine("INNER JOIN IC_Web2ERPOrdersEntry t2 with(nolock) ON t1.FID = t2.FID");
            sb.AppendLine("LEFT JOIN IC_RefundInfo t3 with(nolock) ON t2.FRefundFID = t3.FID");
            // strFID is placed into IN(...) as given, so the caller passes a comma-separated list
            // of integer FIDs.
            sb.AppendFormat("WHERE t1.FID IN({0})", strFID).AppendLine();

            using (DataTable dt = MidData.ExecuteDt(sb.ToString()))
            {
                Dictionary<int,string> dicInfo = new Dictionary<int,string>();
                // For each row, checks run in priority order and the first that applies wins:
                // transaction status 38195, then a closed entry line, then a pending refund. FIDs
                // that pass every check are absent from the result, so an empty dictionary means
                // nothing blocks the listed orders.
                foreach (DataRow row in dt.Rows)
                {
                    int nFID = Convert.ToInt32(row["FID"]);
                    int TransactionStatus = Convert.ToInt32(row["FTransactionStatus"]);
                    if (TransactionStatus == 38195)
                    {
                        dicInfo[nFID] = "单据为交易关闭状态";
                        continue;
                    }

                    if (Convert.ToInt32(row["FStatus"]) == 1)
                    {
                        dicInfo[nFID] = "单据分录含有交易关闭状态商品";
                        continue;
                    }

                    if (Convert.ToInt32(row["FRefundStatus"]) == 1)
                    {
                        // With the switch on, a refund blocks the order only when its transaction
                        // status is neither 38193 nor 38194. With the switch off, any pending
                        // refund blocks it.
                        if (bNotCheckRefundOnStatus)
                        {
                            if (TransactionStatus != 38193 && TransactionStatus != 38194)
                            {
                                dicInfo[nFID] = "单据为申请退款状态";
                            }
                        }
                        else
                        {
                            dicInfo[nFID] = "单据为申请退款状态";
                        }
                    }
                }

                return dicInfo;
            }
        }

        /// <summary>
        /// Returns "0" when order fid has no blocking condition, otherwise one of two messages. The
        /// first SELECT yields the header when its transaction status is 38195 or an entry is
        /// TRADE_CLOSED. The UNION ALL part adds one row per entry linked to a refund with
        /// FServiceType below 3, FServiceStatus other than 38435 and 38436, and FIsRefuse not 1.
        /// </summary>
        public static string isCloseBill(int fid)
        {
            string errInfo = string.Empty;
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");
            strSql.AppendLine(" SELECT  t1.FID,isnull(t1.FOrderID,''),t1.FTransactionStatus ,t1.FStatus FROM ");
            strSql.AppendLine("(SELECT DISTINCT FID ,FOrderID,");
            strSql.AppendLine("		CASE FTransactionStatus WHEN 38195 then 1 ELSE 0 end AS FTransactionStatus,");
            strSql.AppendLine("		CASE WHEN (select COUNT(1) from IC_Web2ERPOrdersEntry with(nolock) Where FID=IC_Web2ERPOrders.FID ");
            strSql.AppendLine("		AND  FStatus ='TRADE_CLOSED') >0 then 1 Else 0 END AS FStatus  ");
            strSql.AppendFormat(" FROM 	IC_Web2ERPOrders with(nolock) Where FID ={0} ) AS t1 ", fid);
            strSql.AppendLine("Where t1.FTransactionStatus=1 or t1.FStatus=1");
            strSql.AppendLine("UNION all");
            // Refund rows always carry FTransactionStatus 1, so they report the same message as a
            // closed transaction.
            strSql.AppendLine("SELECT  t1.FID,isnull(t1.FOrderID,''),1 AS FTransactionStatus ,0 AS FStatus FROM ");
            strSql.AppendLine("		IC_Web2ERPOrdersEntry  t1 with(nolock)");
            strSql.AppendLine("		INNER JOIN IC_RefundInfo t3 on t1.FRefundFID = t3.FID ");
            strSql.AppendFormat("Where t1.FID ={0}", fid);
            strSql.AppendLine("		And t3.FServiceType < 3 And t3.FServiceStatus <> 38435 ");
            strSql.AppendLine("		And t3.FServiceStatus <> 38436 and (isnull(t3.FIsRefuse,0) <> 1)");
            using (DataTable dt = MidData.ExecuteDt(strSql.ToString()))
            {

                if (dt == null || dt.Rows.Count == 0)
                {
                    return "0";
                }

                // Only the first row decides the result. FTransactionStatus 1 gives the
                // closed-or-refund message, and anything else gives the closed-entry message. For
                // example, a header not at 38195 but with a TRADE_CLOSED line yields (0,1) and the
                // closed-entry message.
                foreach (DataRow row in dt.Rows)
                {
                    //若FTransactionStatus=1:关闭状态
                    if (Convert.ToInt32(row["FTransactionStatus"]) == 1)
                    {
                        errInfo = "单据为交易关闭或申请退款状态";
                        break;
                    }
                    errInfo = "单据分录含有交易关闭状态商品";
                    break;
                }
                return errInfo == string.Empty ? "0" : errInfo;
            }
        }

        /// <summary>
        /// 是否待付款状态的订单
        /// </summary>
        /// <param name="fid"></param>
        /// <returns></returns>
        public static string IsWaitPay(int fid)
        {
            string errInfo = string.Empty;
            // Flags an order whose FTransactionStatus is 38191 and returns the wait-pay message
            // for it. Returns "0" when the order is absent or has any other status. fid is an int
            // and is formatted directly into the SQL.
            string strSql = string.Format(@"select FOrderID,CASE FTransactionStatus WHEN 38191 then 1 ELSE 0 end AS FTransactionStatus from IC_Web2ERPOrders with(nolock) where fid={0} ", fid);
            using (DataTable dt = MidData.ExecuteDt(strSql.ToString()))
            {
                if (dt == null || dt.Rows.Count == 0)
                {
                    return "0";
                }

                // Only the first row is examined; the loop exits after it either way.
                foreach (DataRow row in dt.Rows)
                {
                    //若FTransactionStatus=1:待付款状态
                    if (Convert.ToInt32(row["FTransactionStatus"]) == 1)
                    {
                        errInfo = "待付款状态订单无法上传发货状态";
                        break;
                    }
                    break;
                }
                return errInfo == string.Empty ? "0" : errInfo;
            }
        }

        /// <summary>
        /// 得到数量
        /// </summary>
        /// <returns></returns>
        public static int GetIDCount(string stable)
        {
            // Counts every row of the named table, and returns 0 if no result row comes back.
            string strSql = string.Format(@" select count(1) as Fcount from {0}", stable);
            using (DataTable dtcount = MidData.ExecuteDt(strSql.ToString()))
            {
                if (dtcount == null || dtcount.Rows.Count == 0)
                {
                    return 0;
                }
                return Convert.ToInt32(dtcount.Rows[0]["Fcount"]);
            }
        }


        public static void AddJZField(string stable)
        {
            // Adds an FIs_jzservice_order nvarchar(10) column to the named table through the
            // p_AlterTableAddColumns procedure. The call goes through ExecuteDt and its result is
            // discarded.
            String strSql = String.Format(@"exec p_AlterTableAddColumns @TableName='{0}',@Fields='FIs_jzservice_order nvarchar(10)',@Delimeter='|'", stable);
            MidData.ExecuteDt(strSql);
        }

        /// <summary>
        /// 得到页面数据的数量
        /// </summary>
        /// <returns></returns>
        public static int GetPageSize()
        {
            // Reads UpLoadorderPageSize from the IC category of t_SystemProfile. When the row is
            // missing, the page size defaults to 500.
            string strSql = @" SELECT FValue  FROM    t_SystemProfile  WHERE   FCategory = 'IC'  AND fkey = 'UpLoadorderPageSize'";
            using (DataTable dt = MidData.ExecuteDt(strSql))
            {
                if (dt == null || dt.Rows.Count == 0)
                {
                    return 500;
                }
                return Convert.ToInt32(dt.Rows[0]["FValue"]);
            }
        }


        /// <summary>
        /// 拿出需要上传的数据
        /// </summary>
        /// <param name="strTempTable">存放数据临时表</param>
        /// <param name="sNewID">上传任务单号</param>
        public static bool GetUploadDataByTab(string pageTable, string strFids, string strTempTable, string sNewID)
        {
            // Builds upload rows for one page of orders and inserts them into strTempTable under
            // task sNewID. Work is done only when no row of pageTable has fstatus 1; otherwise the
            // method returns true at once. Afterwards, rows in strFids matching the page are set
            // to fstatus 1. Exceptions are not caught here.
            StringBuilder strSql = new StringBuilder();
            string strSqlUpdStatus = string.Format(@"select count(1) as Fcount  from {0} where fstatus=1 ", pageTable);
            using (DataTable dteStatus = MidData.ExecuteDt(strSqlUpdStatus))
            {
                // Rows[0] can be read directly because COUNT(1) always returns exactly one row.
                if (Convert.ToInt32(dteStatus.Rows[0]["Fcount"]) == 0)
                {
                    // For one fixed FRegMailNO value the code OTHER replaces FNumber. Every other
                    // logistics company is sent with its own FNumber.
                    strSqlUpdStatus = "Select FItemID,case FRegMailNO when '奇门' then 'OTHER' else FNumber end FNumber from IC_Logistics WITH(NOLOCK) ";
                    //物流公司代码
                    DataTable dtLogistice = MidData.ExecuteDt(strSqlUpdStatus);

                    // Num is the number of distinct FChildOrderID values across all database
                    // entries that share the site order ID, not only the entries in this page.
                    strSql.AppendLine("Select FSiteOrderID, ");
                    strSql.AppendLine("(Select count(1) From  ");
                    strSql.AppendLine("(Select fchildorderid From IC_Web2ERPOrdersEntry t1 WITH(NOLOCK)  ");
                    strSql.AppendLine("Where t1.FSiteOrderID = t2.FSiteOrderID Group By t1.fchildorderid) t3) as Num  ");
                    strSql.AppendFormat("From IC_Web2ERPOrdersEntry t2 WITH(NOLOCK)  where t2.FID In ( select fid from {0} ) and t2.FSiteOrderID <> ''", pageTable);
                    strSql.AppendLine("group by FSiteOrderID ");

                    //取出所有页面数据的拆单订单明细
                    DataTable dtOrderNumber = MidData.ExecuteDt(strSql.ToString());

                    //取出当前数据库所有拆单订单明细
                    strSql = new StringBuilder();
                    // dtAll holds this page's entry lines that have a matching IC_Trade row. It is
                    // ordered by FSiteOrderID because the grouping loop below relies on equal site
                    // orders being adjacent.
                    strSql.AppendLine("SELECT DISTINCT t1.FID,t1.FUpLoadStatus,t1.FOrderID,t3.FWebshopID,t1.FLogisticsID,t1.FLogisticsOrder,t2.FSiteOrderID,t2.FChildOrderID");
                    strSql.AppendLine("FROM  IC_Web2ERPOrders t1 WITH(NOLOCK)  INNER JOIN IC_Web2ERPOrdersEntry t2 WITH(NOLOCK)  ON t1.FID = t2.FID ");
                    strSql.AppendLine("INNER JOIN IC_Trade t3 WITH(NOLOCK)  on t2.FSiteOrderID = t3.FTID ");
                    strSql.AppendFormat("WHERE t2.FSiteOrderID <> '' AND t1.FID In ( select fid from  {0} ) ", pageTable);
                    strSql.AppendLine(" ORDER BY t2.FSiteOrderID");


                    DataTable dtAll = MidData.ExecuteDt(strSql.ToString());
                    if (dtAll == null)
                    {
                        return true;
                    }

                    //本次明细中各销售单的行数
                    DataTable dtResult = new DataTable();

                    DataRow[] arrRow;

                    dtResult = dtOrderNumber.Clone();

                    // dtResult records, per site order, how many dtAll rows this page contributes.
                    // A site order whose lines all lack an IC_Trade match gets 0.
                    foreach (DataRow row in dtOrderNumber.Rows)
                    {
                        DataRow countRow = dtResult.NewRow();

                        // Values are escaped before being placed inside the quoted
                        // DataTable.Select filter.
                        arrRow = dtAll.Select(String.Format(" FSiteOrderID = '{0}'", EscapeFilterValue(row["FSiteOrderID"])));
                        if (arrRow != null)
                        {
                            countRow["FSiteOrderID"] = row["FSiteOrderID"];
                            countRow["Num"] = arrRow.Count();
                            //插入数据
                            dtResult.Rows.Add(countRow);
                        }
                    }


                    DataTable dtSiteLogistics = new DataTable("Table_SiteID2Expr");
                    dtSiteLogistics.Columns.Add("FSiteOrderID", System.Type.GetType("System.String"));
                    dtSiteLogistics.Columns.Add("FLogisticsOrders", System.Type.GetType("System.String"));

                    string strSiteOrderID = string.Empty;
                    DataRow siteRow;
                    DataRow[] allDataRows;
                    //按销售单号汇总物流单号
                    foreach (DataRow row in dtAll.Rows)
                    {
                        // Collects each site order's logistics orders into one comma-prefixed
                        // string, and a change of site order starts a new row. For example, L1,
                        // L1, L2 for one site order gives ',L1' and then ',L1,L2', because a value
                        // is skipped only when it equals the whole accumulated string.
                        if (strSiteOrderID.Equals(Convert.ToString(Convert.ToString(row["FSiteOrderID"]))) == false)
                        {
                            strSiteOrderID = Convert.ToString(row["FSiteOrderID"]);
                            siteRow = dtSiteLogistics.NewRow();
                            siteRow["FSiteOrderID"] = Convert.ToString(row["FSiteOrderID"]);
                            siteRow["FLogisticsOrders"] = ',' + Convert.ToString(row["FLogisticsOrder"]);

                            dtSiteLogistics.Rows.Add(siteRow);
                        }
                        else
                        {

                            allDataRows = dtSiteLogistics.Select(String.Format(" FSiteOrderID = '{0}'", EscapeFilterValue(strSiteOrderID)));

                            if (allDataRows[0]["FLogisticsOrders"].Equals(',' + Convert.ToString(row["FLogisticsOrder"])) == false)
                            {
                                DataRow mergedRow = dtSiteLogistics.NewRow();
                                mergedRow["FSiteOrderID"] = strSiteOrderID;
                                mergedRow["FLogisticsOrders"] = allDataRows[0]["FLogisticsOrders"].ToString() + ',' + Convert.ToString(row["FLogisticsOrder"]);

                                // The row is replaced rather than edited in place: the old one is
                                // removed and the merged one added.
                                dtSiteLogistics.Rows.Remove(allDataRows[0]);
                                dtSiteLogistics.Rows.Add(mergedRow);
                            }

                        }
                    }

                    DataTable dtUpload = new DataTable("Table_Result");

                    dtUpload.Columns.Add("FTaskID", System.Type.GetType("System.String"));
                    dtUpload.Columns.Add("FSiteOrderID", System.Type.GetType("System.String"));
                    dtUpload.Columns.Add("FChildIDs", System.Type.GetType("System.String"));
                    dtUpload.Columns.Add("FIsSplit", System.Type.GetType("System.Boolean"));
                    dtUpload.Columns.Add("FWebshopID", System.Type.GetType("System.String"));
                    dtUpload.Columns.Add("FLogisticsNumber", System.Type.GetType("System.String"));
                    dtUpload.Columns.Add("FLogisticsOrder", System.Type.GetType("System.String"));
                    dtUpload.Columns.Add("FOrderID", System.Type.GetType("System.String"));
                    dtUpload.Columns.Add("FID", System.Type.GetType("System.Int32"));
                    dtUpload.Columns.Add("FIs_jzservice_order", System.Type.GetType("System.String")).DefaultValue = "";
                    dtUpload.Columns.Add("FUpStatus", System.Type.GetType("System.Int32"));
                    dtUpload.Columns.Add("FError", System.Type.GetType("System.String"));

                    //根据拆单情况插入数据
                    foreach (DataRow row in dtAll.Rows)
                    {
                        strSiteOrderID = Convert.ToString(row["FSiteOrderID"]);
                        allDataRows = dtSiteLogistics.Select(String.Format(" FSiteOrderID = '{0}'", EscapeFilterValue(strSiteOrderID)));

                        //查找当前订单的物流单号的个数
                        string[] aryLOrders = Convert.ToString(allDataRows[0]["FLogisticsOrders"]).Substring(1).Split(',');
                        allDataRows = dtOrderNumber.Select(String.Format(" FSiteOrderID = '{0}'", EscapeFilterValue(strSiteOrderID)));
                        //拆单订单明细数量大于本次明细数量
                        int numFromOrder = Convert.ToInt32(allDataRows[0]["Num"]);
                        allDataRows = dtResult.Select(String.Format(" FSiteOrderID = '{0}'", EscapeFilterValue(strSiteOrderID)));
                        int actualnum = Convert.ToInt32(allDataRows[0]["Num"]);

                        // A site order is split when the database has more child orders than this
                        // page brings, or when its lines carry more than one logistics order. For
                        // example, Num 3 with only 2 lines in the page means a split.
                        if (numFromOrder > actualnum || aryLOrders.Length > 1)
                        {
                            // Each line of a split site order gets its own upload row, naming its
                            // child order in both FChildIDs and FOrderID.
                            DataRow uploadRow = dtUpload.NewRow();
                            uploadRow["FTaskID"] = sNewID;
                            uploadRow["FSiteOrderID"] = strSiteOrderID;
                            uploadRow["FChildIDs"] = Convert.ToString(row["FChildOrderID"]);
                            uploadRow["FIsSplit"] = true;
                            uploadRow["FWebshopID"] = Convert.ToString(row["FWebShopID"]);
                            allDataRows = dtLogistice.Select(String.Format(" FItemID = {0}", row["FLogisticsID"]));
                            uploadRow["FLogisticsNumber"] = allDataRows.Count() > 0 ? Convert.ToString(allDataRows[0]["FNumber"]) : "";
                            uploadRow["FLogisticsOrder"] = Convert.ToString(row["FLogisticsOrder"]);
                            uploadRow["FOrderID"] = Convert.ToString(row["FChildOrderID"]);
                            uploadRow["FID"] = Convert.ToInt32(row["FID"]);
                            // && binds tighter than ||, so the row fails with status 2 when the
                            // logistics code is empty, or when the logistics order is empty and
                            // the code is not WXWL. A code ABC with an empty order gives 2; WXWL
                            // with an empty order gives 0.
                            if ("".Equals(Convert.ToString(uploadRow["FLogisticsNumber"])) || "".Equals(Convert.ToString(uploadRow["FLogisticsOrder"])) && Convert.ToString(uploadRow["FLogisticsNumber"]).ToUpper() != "WXWL")
                            {
                                uploadRow["FUpStatus"] = 2;
                            }
                            else
                            {
                                uploadRow["FUpStatus"] = 0;
                            }
                            uploadRow["FError"] = Convert.ToInt32(uploadRow["FUpStatus"]) == 0 ? "" : "物流公司，物流单号不可为空";
                            dtUpload.Rows.Add(uploadRow);
                        }
                        else
                        {
                            // A non-split site order gets a single row built from its first line.
                            // Later lines find that row in dtUpload and add nothing.
                            allDataRows = dtUpload.Select(String.Format(" FSiteOrderID = '{0}'", EscapeFilterValue(strSiteOrderID)));
                            if (allDataRows.Count() == 0)
                            {
                                DataRow uploadRow = dtUpload.NewRow();
                                uploadRow["FTaskID"] = sNewID;
                                uploadRow["FSiteOrderID"] = strSiteOrderID;
                                uploadRow["FChildIDs"] = "";
                                uploadRow["FIsSplit"] = false;
                                uploadRow["FWebshopID"] = Convert.ToString(row["FWebShopID"]);
                                allDataRows = dtLogistice.Select(String.Format(" FItemID = {0}", row["FLogisticsID"]));
                                uploadRow["FLogisticsNumber"] = allDataRows.Count() > 0 ? Convert.ToString(allDataRows[0]["FNumber"]) : "";
                                uploadRow["FLogisticsOrder"] = Convert.ToString(row["FLogisticsOrder"]);
                                uploadRow["FOrderID"] = Convert.ToString(row["FChildOrderID"]);
                                uploadRow["FID"] = Convert.ToInt32(row["FID"]);
                                if ("".Equals(Convert.ToString(uploadRow["FLogisticsNumber"])) || "".Equals(Convert.ToString(uploadRow["FLogisticsOrder"])) && Convert.ToString(uploadRow["FLogisticsNumber"]).ToUpper() != "WXWL")
                                {
                                    uploadRow["FUpStatus"] = 2;
                                }
                                else
                                {
                                    uploadRow["FUpStatus"] = 0;
                                }
                                uploadRow["FError"] = Convert.ToInt32(uploadRow["FUpStatus"]) == 0 ? "" : "物流公司，物流单号不可为空";
                                dtUpload.Rows.Add(uploadRow);
                            }
                        }
                    }


                    //插入所有信息
                    strSql = new StringBuilder();
                    // Rows are staged in #Q1 and copied into the work table only when no row there
                    // already matches on task, FID, site order, children, split flag, logistics
                    // order and logistics code. As a result, repeating the run adds no duplicates.
                    strSql.AppendFormat(" insert into {0}(FTaskID,FSiteOrderID,FChildIDs,FIsSplit,FWebshopID,FLogisticsNumber,FLogisticsOrder,FOrderID,FID,FUpStatus,fError)", strTempTable);
                    strSql.AppendLine("   select FTaskID,FSiteOrderID,FChildIDs,FIsSplit,FWebshopID,FLogisticsNumber,FLogisticsOrder,FOrderID,FID,FUpStatus,fError from   #Q1 t ");
                    strSql.AppendFormat(" WHERE NOT EXISTS (SELECT 1 FROM {0} s WHERE s.FTaskID=t.FTaskID and s.FID=t.fid AND s.FSiteOrderID=t.FSiteOrderID",
                        strTempTable);
                    strSql.AppendLine("   AND s.FChildIDs=t.FChildIDs AND s.FIsSplit=t.FIsSplit AND s.FLogisticsOrder=t.FLogisticsOrder AND s.FLogisticsNumber=t.FLogisticsNumber )");

                    // The progress callback does nothing. SqlCopySave also clears dtUpload when it
                    // finishes.
                    SqlCopySave(dtUpload, copyPara_UploadWebOrderIndicator, strSql.ToString(), new Action<long>
                        (rows =>
                        {

                        }));

                    // {0} is the strFids table, aliased t, and the join names pageTable.fid, so
                    // the page table must be addressable as pageTable.
                    strSqlUpdStatus = string.Format(@" UPDATE  t SET t.fstatus=1 from {0} t inner join {1} on t.fid=pageTable.fid", strFids, pageTable);
                    MidData.ExecuteSql(strSqlUpdStatus);
                    return true;
                }

            }
            return true;
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted DataTable.Select filter; for
        /// example, a'b becomes a''b.
        /// </summary>
        private static string EscapeFilterValue(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// sql批量拷贝
        /// </summary>
        /// <param name="dt">数据源</param>
        /// <param name="sql">临时表建表语句</param>
        /// <param name="insertSql">插入语句</param>
        /// <param name="act">返回结果集</param>
        private static void SqlCopySave(DataTable dt, string sql, string insertSql, Action<long> act)
        {
            // Creates #Q1 with the sql argument, bulk-copies dt into it and runs insertSql, all on
            // one connection and transaction. #Q1 is a session temp table, so all three steps need
            // that same connection. It commits on success, rolls back and rethrows on failure, and
            // always clears dt.
            using (SqlConnection conn = new SqlConnection(MidData.GetSqlConnection()))
            {
                if (conn.State == ConnectionState.Closed) conn.Open();
                using (SqlTransaction tran = conn.BeginTransaction())
                {
                    bool b = true;
                    try
                    {

                        SqlCommand cmd = conn.CreateCommand();

                        cmd.Transaction = tran;
                        cmd.CommandText = sql;
                        cmd.ExecuteNonQuery();
                        // CheckConstraints makes the server check constraints during the copy. No
                        // column mappings are set, so dt's columns map to #Q1 by position; the
                        // DataTables passed in are built in the same column order as the SELECT
                        // INTO that creates #Q1. The copy may run for up to 300 seconds and calls
                        // act every 100 rows.
                        SqlBulkCopy sqlRowsCopy = new SqlBulkCopy(conn, SqlBulkCopyOptions.CheckConstraints, tran);
                        sqlRowsCopy.DestinationTableName = "#Q1";
                        sqlRowsCopy.BulkCopyTimeout = 300;
                        sqlRowsCopy.NotifyAfter = 100;
                        sqlRowsCopy.SqlRowsCopied += (senderE, e3) =>
                        {
                            act(e3.RowsCopied);
                        };
                        sqlRowsCopy.WriteToServer(dt);
                        cmd.CommandText = insertSql;
                        cmd.ExecuteNonQuery();

                    }
                    catch (Exception ex)
                    {
                        b = false;
                        throw ex;
                    }
                    finally
                    {
                        if (b)
                            tran.Commit();
                        else
                            tran.Rollback();
                        // Clear runs in finally, so the caller's table is emptied whether or not
                        // the copy succeeded.
                        dt.Clear();
                    }
                }
            }

        }


        /// <summary>
        /// Builds the same kind of upload rows as GetUploadDataByTab, with four differences. It
        /// groups lines in memory by webshop type, skips free lines and lines already uploaded, and
        /// strips tabs and line breaks from site order IDs. It also copies FIs_jzservice_order. Any
        /// exception is caught and returned as false.
        /// </summary>
        public static bool GetUploadDataByTabNew(string pageTable, string strFids, string strTempTable, string sNewID)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                string strSqlUpdStatus = string.Format(@"select count(1) as Fcount  from {0} where fstatus=1 ", pageTable);
                using (DataTable dteStatus = MidData.ExecuteDt(strSqlUpdStatus))
                {
                    if (Convert.ToInt32(dteStatus.Rows[0]["Fcount"]) == 0)
                    {
                        //物流公司代码
                        DataTable dtLogistice = MidData.ExecuteDt("Select FItemID,case FRegMailNO when '奇门' then 'OTHER' else FNumber end FNumber  from IC_Logistics WITH(NOLOCK) ");
                        // Two lookups are loaded once per call: logistics ID to code, and webshop
                        // ID to FWebShopType. A later row with the same key overwrites an earlier
                        // one.
                        var dicLogistice = new Dictionary<int, string>();
                        foreach (DataRow drLG in dtLogistice.Rows)
                        {
                            var FItemID = Convert.ToInt32(drLG["FItemID"]);
                            dicLogistice[FItemID] = Convert.ToString(drLG["FNumber"]);
                        }

                        DataTable dtWebshop = MidData.ExecuteDt(@"SELECT FWebshopID,FWebShopType FROM IC_WebshopToStorage ");
                        var dicWebshop = new Dictionary<string, int>();
                        foreach (DataRow drWS in dtWebshop.Rows)
                        {
                            string FWebshopID = Convert.ToString(drWS["FWebshopID"]);
                            dicWebshop[FWebshopID] = Convert.ToInt32(drWS["FWebShopType"]);
                        }

                        //统计订单拆单子单的数量
                        strSql.AppendFormat(@"SELECT  rtrim(ltrim(REPLACE(REPLACE(REPLACE(t0.FSiteOrderID,char(9),''),CHAR(10),''),CHAR(13),''))) AS FSiteOrderID,COUNT(0) AS Num
                    FROM   ( SELECT t0.FSiteOrderID,t0.FChildOrderID 
                             FROM IC_Web2ERPOrdersEntry t0 WITH (NOLOCK)
                             INNER JOIN ( SELECT t1.FSiteOrderID
                                         FROM   IC_Web2ERPOrdersEntry t1 WITH (NOLOCK)
                                         WHERE  EXISTS(SELECT 1 FROM {0} WHERE FID=t1.FID) AND t1.FSiteOrderID <> '' 
                                         GROUP BY t1.FSiteOrderID
                                        ) t4 ON t0.FSiteOrderID = t4.FSiteOrderID 
                             GROUP BY t0.FSiteOrderID,t0.FChildOrderID
                            ) t0
                    GROUP BY t0.FSiteOrderID", pageTable);

                        // dicOrderNumber maps each cleaned site order ID to its number of distinct
                        // child orders in the database. The same REPLACE/trim cleaning appears in
                        // every query here, so the keys match dtAll; for example, 'T100' followed
                        // by a line break is counted under 'T100'.
                        DataTable dtOrderNumber = MidData.ExecuteDt(strSql.ToString());
                        var dicOrderNumber = new Dictionary<string, int>();
                        foreach (DataRow drON in dtOrderNumber.Rows)
                        {
                            string FSiteOrderID = Convert.ToString(drON["FSiteOrderID"]);
                            dicOrderNumber[FSiteOrderID] = Convert.ToInt32(drON["Num"]);
                        }

                        //取出当前数据库各单据已上传明细数
                        strSql.Clear();
                        strSql.AppendFormat(@"SELECT rtrim(ltrim(REPLACE(REPLACE(REPLACE(t0.FSiteOrderID,char(9),''),CHAR(10),''),CHAR(13),''))) AS FSiteOrderID,t0.FChildOrderID,t1.FUpLoadStatus
                    FROM    IC_Web2ERPOrdersEntry t0 WITH (NOLOCK)
                            INNER JOIN ( SELECT t1.FSiteOrderID
                                         FROM   IC_Web2ERPOrdersEntry t1 WITH (NOLOCK)
                                         WHERE  EXISTS(SELECT 1 FROM {0} WHERE FID=t1.FID) AND t1.FSiteOrderID <> '' 
                                         GROUP BY t1.FSiteOrderID
                                       ) t4 ON t0.FSiteOrderID = t4.FSiteOrderID
                            INNER JOIN IC_Web2ERPOrders t1 WITH (NOLOCK) on t1.FID=t0.FID
                    GROUP BY t0.FSiteOrderID,t0.FChildOrderID,t1.FUpLoadStatus", pageTable);

                        // dtAlreadyList lists every child order of those site orders together with
                        // its header's upload status. It is used to find children that are already
                        // at status 1.
                        DataTable dtAlreadyList = MidData.ExecuteDt(strSql.ToString());

                        strSql.Clear();
                        strSql.AppendFormat(@"SELECT DISTINCT t1.FID,isnull(t2.FIs_jzservice_order,'') as FIs_jzservice_order,t1.FUpLoadStatus,t1.FOrderID,t3.FWebshopID,t1.FLogisticsID,t1.FLogisticsOrder,rtrim(ltrim(REPLACE(REPLACE(REPLACE(t2.FSiteOrderID,char(9),''),CHAR(10),''),CHAR(13),''))) AS FSiteOrderID,t2.FChildOrderID
                    FROM  IC_Web2ERPOrders t1 WITH(NOLOCK)  INNER JOIN IC_Web2ERPOrdersEntry t2 WITH(NOLOCK)  ON t1.FID = t2.FID
                    INNER JOIN IC_Trade t3 WITH(NOLOCK)  on t2.FSiteOrderID = t3.FTID
                    WHERE t2.FIsFree=0 and t2.FSiteOrderID <> '' 
                    AND not exists(select 1 from IC_Web2ERPOrdersEntry WITH(NOLOCK) where FSiteOrderID=t1.FSiteOrderID and FChildOrderID=t2.FChildOrderID and FUploadstatus=1)
                    AND exists ( select 1 from  {0} where fid=t1.FID) ", pageTable);

                        // dtAll excludes free lines. It also excludes lines whose child order
                        // already appears at FUploadstatus 1 on an entry carrying the header's
                        // FSiteOrderID.
                        DataTable dtAll = MidData.ExecuteDt(strSql.ToString());
                        if (dtAll == null)
                        {
                            return true;
                        }

                        //记录相同销售单的个数
                        var dicSameCount = new Dictionary<string, int>();

                        //记录相同销售单快递单号不同的个数，如果大于1可以进行拆单操作
                        var dicExpressCount = new Dictionary<string, HashSet<string>>();

                        // dicSameCount counts this page's lines per site order, and
                        // dicExpressCount collects the distinct logistics order strings. For
                        // example, lines with L1, L1 and L2 give a count of 3 and a set of 2.
                        foreach (DataRow drAll in dtAll.Rows)
                        {
                            string sSiteOrderID = Convert.ToString(drAll["FSiteOrderID"]);
                            if (!dicSameCount.ContainsKey(sSiteOrderID))
                            {
                                dicSameCount[sSiteOrderID] = 1;
                            }
                            else
                            {
                                dicSameCount[sSiteOrderID]++;
                            }

                            if (!dicExpressCount.ContainsKey(sSiteOrderID))
                            {
                                dicExpressCount[sSiteOrderID] = new HashSet<string>();
                            }
                            dicExpressCount[sSiteOrderID].Add(Convert.ToString(drAll["FLogisticsOrder"]));
                        }
                        DataTable dtUpload = new DataTable("Table_Result");

                        dtUpload.Columns.Add("FTaskID", Type.GetType("System.String"));
                        dtUpload.Columns.Add("FSiteOrderID", Type.GetType("System.String"));
                        dtUpload.Columns.Add("FChildIDs", Type.GetType("System.String"));
                        dtUpload.Columns.Add("FIsSplit", Type.GetType("System.Boolean"));
                        dtUpload.Columns.Add("FWebshopID", Type.GetType("System.String"));
                        dtUpload.Columns.Add("FLogisticsNumber", Type.GetType("System.String"));
                        dtUpload.Columns.Add("FLogisticsOrder", Type.GetType("System.String"));
                        dtUpload.Columns.Add("FOrderID", Type.GetType("System.String"));
                        dtUpload.Columns.Add("FID", Type.GetType("System.Int32"));
                        dtUpload.Columns.Add("FIs_jzservice_order", Type.GetType("System.String"));
                        dtUpload.Columns.Add("FUpStatus", Type.GetType("System.Int32"));
                        dtUpload.Columns.Add("FError", Type.GetType("System.String"));

                        // lstParam gets one UploadParam per upload row. Children are appended to
                        // existing entries where grouping applies, and they are joined with commas
                        // at the end.
                        List<UploadParam> lstParam = new List<UploadParam>();
                        foreach (DataRow drAll in dtAll.Rows)
                        {
                            #region newupdate
                            var sWebShopID = Convert.ToString(drAll["FWebShopID"]);//网店ID
                            var FLogisticsID = Convert.ToInt32(drAll["FLogisticsID"]);//物流ID
                            var siteOrderID = Convert.ToString(drAll["FSiteOrderID"]);//销售单号
                            var stringLogisticsOrder = Convert.ToString(drAll["FLogisticsOrder"]);//快递单号
                            var sLogisticsNumber = dicLogistice.ContainsKey(FLogisticsID) ? dicLogistice[FLogisticsID] : "";  //物流转换代码

                            // Webshop type 9 always produces split rows, and lines that share a
                            // site order and logistics order are merged into one row.
                            if (dicWebshop.ContainsKey(sWebShopID) && dicWebshop[sWebShopID] == 9)
                            {
                                UploadParam child;
                                //根据销售单号及物流单号进行查询
                                var ChildID = lstParam.FindAll((t) => t.FSiteOrderID == siteOrderID && t.FLogisticsOrder == stringLogisticsOrder);
                                //查询是否已经上传了，如果已经上传则在拆单同时已经上传了
                                DataRow[] arrUpStatus = dtAlreadyList.Select(string.Format("FSiteOrderID='{0}' AND FChildOrderID='{1}' AND FUpLoadStatus=1", EscapeFilterValue(siteOrderID), EscapeFilterValue(drAll["FChildOrderID"])));
                                var sChildOrderID = Convert.ToString(drAll["FChildOrderID"]).Trim();

                                if (ChildID.Count() == 0)
                                {
                                    UploadParam param = new UploadParam();
                                    param.FTaskID = sNewID; param.FSiteOrderID = siteOrderID;
                                    param.FUpStatus = 0; param.FError = ""; param.FIsSplit = true;

                                    if (arrUpStatus.Length == 0)
                                    {
                                        param.FChildIDs.Add(sChildOrderID);
                                    }
                                    else
                                    {
                                        param.FUpStatus = 1; param.FError = "数量拆分上传";
                                    }

                                    param.FWebshopID = sWebShopID; param.FLogisticsNumber = sLogisticsNumber; param.FLogisticsOrder = stringLogisticsOrder;
                                    param.FOrderID = Convert.ToString(drAll["FOrderID"]);
                                    param.FID = Convert.ToInt32(drAll["FID"]);
                                    param.FIs_jzservice_order = Convert.ToString(drAll["FIs_jzservice_order"]);
                                    lstParam.Add(param);
                                }
                                else
                                {
                                    //拼接后的子单号长度不超过100
                                    int intLength = sChildOrderID.Length + 1;
                                    child = ChildID.Find(t => intLength * t.FChildIDs.Count - 1 <= 100);
                                    if (child != null)
                                    {
                                        if (arrUpStatus.Length == 0)
                                        {
                                            child.FChildIDs.Add(sChildOrderID);
                                        }
                                    }
                                    else
                                    {
                                        // When every matching group is full, a new row is opened
                                        // with status 0. An already-uploaded child leaves that row
                                        // without children.
                                        var dr = new UploadParam();
                                        dr.FTaskID = sNewID;
                                        dr.FSiteOrderID = siteOrderID;
                                        if (arrUpStatus.Length == 0)
                                        {
                                            dr.FChildIDs.Add(sChildOrderID);
                                        }
                                        dr.FIsSplit = true;
                                        dr.FWebshopID = sWebShopID; dr.FLogisticsNumber = sLogisticsNumber; dr.FLogisticsOrder = stringLogisticsOrder;
                                        dr.FOrderID = Convert.ToString(drAll["FOrderID"]); dr.FID = Convert.ToInt32(drAll["FID"]); dr.FIs_jzservice_order = Convert.ToString(drAll["FIs_jzservice_order"]);
                                        dr.FUpStatus = 0; dr.FError = "";
                                        lstParam.Add(dr);
                                    }
                                }
                            }
                            else if (dicOrderNumber[siteOrderID] > dicSameCount[siteOrderID] || dicExpressCount[siteOrderID].Count() > 1)//拆单子单数量大于本次明细数量，或同一销售单号有多个快递单号
                            {
                                //查询是否已经上传了，如果已经上传则在拆单同时已经上传了
                                DataRow[] arrUpStatus = dtAlreadyList.Select(string.Format("FSiteOrderID='{0}' AND FChildOrderID='{1}' AND FUpLoadStatus=1", EscapeFilterValue(siteOrderID), EscapeFilterValue(drAll["FChildOrderID"])));

                                // Reached when the site order has more child orders in the
                                // database than lines in this page, or more than one distinct
                                // logistics order. The dictionaries are indexed directly, so a
                                // missing key throws and the method returns false. Webshop type 1
                                // then groups like type 9, except that each line lacking logistics
                                // data gets its own status 2 row.
                                if (dicWebshop.ContainsKey(sWebShopID) && dicWebshop[sWebShopID] == 1)
                                {
                                    // Status 2 applies when the logistics code is empty, or when
                                    // the logistics order is empty and the code is not WXWL.
                                    if (string.IsNullOrEmpty(sLogisticsNumber) || string.IsNullOrEmpty(stringLogisticsOrder) && sLogisticsNumber.ToUpper() != "WXWL")
                                    {
                                        UploadParam node = new UploadParam();
                                        node.FTaskID = sNewID;
                                        node.FSiteOrderID = siteOrderID;
                                        node.FChildIDs.Add(Convert.ToString(drAll["FChildOrderID"]));
                                        node.FIsSplit = true;
                                        node.FWebshopID = sWebShopID;
                                        node.FLogisticsNumber = sLogisticsNumber;
                                        node.FLogisticsOrder = stringLogisticsOrder;
                                        node.FOrderID = Convert.ToString(drAll["FOrderID"]);
                                        node.FID = Convert.ToInt32(drAll["FID"]);
                                        node.FIs_jzservice_order = Convert.ToString(drAll["FIs_jzservice_order"]);
                                        node.FUpStatus = 2;
                                        node.FError = "物流公司，物流单号不可为空";
                                        lstParam.Add(node);
                                    }
                                    else
                                    {
                                        UploadParam child;
                                        string sChildOrderID = Convert.ToString(drAll["FChildOrderID"]).Trim();

                                        var ChildID = lstParam.FindAll((t) => t.FSiteOrderID == siteOrderID && t.FLogisticsOrder == stringLogisticsOrder);
                                        if (ChildID.Count() == 0)
                                        {
                                            UploadParam dr = new UploadParam();
                                            dr.FTaskID = sNewID;
                                            dr.FSiteOrderID = siteOrderID;
                                            dr.FUpStatus = 0;
                                            dr.FError = "";
                                            dr.FIsSplit = true;
                                            if (arrUpStatus.Length == 0)
                                            {
                                                dr.FChildIDs.Add(sChildOrderID);
                                            }
                                            else
                                            {
                                                dr.FUpStatus = 1;
                                                dr.FError = "数量拆分上传";
                                            }

                                            dr.FWebshopID = sWebShopID;
                                            dr.FLogisticsNumber = sLogisticsNumber;
                                            dr.FLogisticsOrder = stringLogisticsOrder;

                                            dr.FOrderID = Convert.ToString(drAll["FOrderID"]);
                                            dr.FID = Convert.ToInt32(drAll["FID"]);
                                            dr.FIs_jzservice_order = Convert.ToString(drAll["FIs_jzservice_order"]);
                                            lstParam.Add(dr);
                                        }
                                        else
                                        {
                                            //拼接后的子单号长度不超过100
                                            int intLength = sChildOrderID.Length + 1;
                                            child = ChildID.Find(t => intLength * t.FChildIDs.Count - 1 <= 100);
                                            if (child != null)
                                            {
                                                if (arrUpStatus.Length == 0)
                                                {
                                                    child.FChildIDs.Add(sChildOrderID);
                                                }
                                            }
                                            else
                                            {
                                                UploadParam dr = new UploadParam();
                                                dr.FTaskID = sNewID;
                                                dr.FSiteOrderID = siteOrderID;
                                                if (arrUpStatus.Length == 0)
                                                {
                                                    dr.FChildIDs.Add(sChildOrderID);
                                                }
                                                dr.FIsSplit = true;
                                                dr.FWebshopID = sWebShopID;
                                                dr.FLogisticsNumber = sLogisticsNumber;
                                                dr.FLogisticsOrder = stringLogisticsOrder;
                                                dr.FOrderID = Convert.ToString(drAll["FOrderID"]);
                                                dr.FID = Convert.ToInt32(drAll["FID"]);
                                                dr.FIs_jzservice_order = Convert.ToString(drAll["FIs_jzservice_order"]);
                                                dr.FUpStatus = 0;
                                                dr.FError = "";
                                                lstParam.Add(dr);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Other webshop types get one row per line, split and naming
                                    // its child order by default.
                                    UploadParam dr = new UploadParam();
                                    dr.FTaskID = sNewID;
                                    dr.FSiteOrderID = siteOrderID;
                                    dr.FChildIDs.Add(Convert.ToString(drAll["FChildOrderID"]));
                                    dr.FIsSplit = true;

                                    // A site order with a single child order in the database is
                                    // sent unsplit, unless its webshop type is 8 or not found in
                                    // the lookup.
                                    if (dicOrderNumber[siteOrderID] == 1 &&
                                        dicWebshop.ContainsKey(sWebShopID) && dicWebshop[sWebShopID] != 8)
                                    {
                                        dr.FIsSplit = false;
                                        dr.FChildIDs.Remove(Convert.ToString(drAll["FChildOrderID"]));
                                    }

                                    dr.FWebshopID = sWebShopID;
                                    dr.FLogisticsNumber = sLogisticsNumber;
                                    dr.FLogisticsOrder = stringLogisticsOrder;
                                    dr.FOrderID = Convert.ToString(drAll["FOrderID"]);
                                    dr.FID = Convert.ToInt32(drAll["FID"]);
                                    dr.FIs_jzservice_order = Convert.ToString(drAll["FIs_jzservice_order"]);

                                    // The same status 2 test as above; it takes precedence over
                                    // the type 7 handling below.
                                    if (string.IsNullOrEmpty(sLogisticsNumber) || string.IsNullOrEmpty(stringLogisticsOrder) && sLogisticsNumber.ToUpper() != "WXWL")
                                    {
                                        dr.FUpStatus = 2;
                                        dr.FError = "物流公司，物流单号不可为空";
                                    }

                                    //该类网店订单上传物流信息，只要订单下任一物流单据成功都将整单置成功
                                    else if (dicWebshop.ContainsKey(sWebShopID) && dicWebshop[sWebShopID] == 7 && dtAlreadyList.Select(String.Format("FSiteOrderID='{0}' AND FUpLoadStatus=1", EscapeFilterValue(siteOrderID))).Length > 0)
                                    {
                                        // For type 7, if any child of this site order is already
                                        // at status 1, the row is marked 1 with no error instead
                                        // of being sent.
                                        dr.FUpStatus = 1;
                                        dr.FError = "";
                                    }
                                    else
                                    {
                                        //该类网店订单上传物流信息强制不为拆单，不管网店规定是否拆单
                                        if (dicWebshop.ContainsKey(sWebShopID) && dicWebshop[sWebShopID] == 7)
                                        {
                                            // Type 7 rows that are sent are always unsplit with no
                                            // children, whatever the counts said.
                                            dr.FIsSplit = false;
                                            dr.FChildIDs.Clear();
                                        }
                                        dr.FUpStatus = 0;
                                        dr.FError = "";
                                    }
                                    lstParam.Add(dr);
                                }
                            }
                            else
                            {
                                // A non-split site order gets one row, taken from its first line.
                                // The lookup matches by site order alone, so any existing lstParam
                                // row for that site order prevents a new one.
                                UploadParam node = lstParam.Find(t => t.FSiteOrderID == siteOrderID);
                                if (node == null)
                                {
                                    node = new UploadParam();
                                    node.FTaskID = sNewID;
                                    node.FSiteOrderID = siteOrderID;
                                    node.FIsSplit = false;
                                    node.FWebshopID = sWebShopID;
                                    node.FLogisticsNumber = sLogisticsNumber;
                                    node.FLogisticsOrder = stringLogisticsOrder;
                                    node.FOrderID = Convert.ToString(drAll["FOrderID"]);
                                    node.FID = Convert.ToInt32(drAll["FID"]);
                                    node.FIs_jzservice_order = Convert.ToString(drAll["FIs_jzservice_order"]);

                                    if (string.IsNullOrEmpty(sLogisticsNumber) || string.IsNullOrEmpty(stringLogisticsOrder) && sLogisticsNumber.ToUpper() != "WXWL")
                                    {
                                        node.FUpStatus = 2;
                                        node.FError = "物流公司，物流单号不可为空";
                                    }
                                    else
                                    {
                                        node.FUpStatus = 0;
                                        node.FError = "";
                                    }

                                    lstParam.Add(node);
                                }
                            }
                            #endregion
                        }

                        #region 新增

                        foreach (var lp in lstParam)
                        {
                            // Values are passed in dtUpload's column order, which is also #Q1's
                            // order, with children joined by commas, e.g. C1,C2.
                            dtUpload.Rows.Add(lp.FTaskID, lp.FSiteOrderID, string.Join(",", lp.FChildIDs), lp.FIsSplit, lp.FWebshopID, lp.FLogisticsNumber, lp.FLogisticsOrder, lp.FOrderID, lp.FID, lp.FIs_jzservice_order, lp.FUpStatus, lp.FError);
                        }

                        #endregion

                        //插入所有信息
                        strSql.Clear();
                        // The duplicate filter is the same as in GetUploadDataByTab, and
                        // FIs_jzservice_order is now carried across as well.
                        strSql.AppendFormat(" insert into {0}(FTaskID,FSiteOrderID,FChildIDs,FIsSplit,FWebshopID,FLogisticsNumber,FLogisticsOrder,FOrderID,FID,FIs_jzservice_order,FUpStatus,fError)", strTempTable);
                        strSql.AppendLine("   select FTaskID,FSiteOrderID,FChildIDs,FIsSplit,FWebshopID,FLogisticsNumber,FLogisticsOrder,FOrderID,FID,FIs_jzservice_order,FUpStatus,fError from   #Q1 t ");
                        strSql.AppendFormat(" WHERE NOT EXISTS (SELECT 1 FROM {0} s WHERE s.FTaskID=t.FTaskID and s.FID=t.fid AND s.FSiteOrderID=t.FSiteOrderID",
                                                                strTempTable);
                        strSql.AppendLine("   AND s.FChildIDs=t.FChildIDs AND s.FIsSplit=t.FIsSplit AND s.FLogisticsOrder=t.FLogisticsOrder AND s.FLogisticsNumber=t.FLogisticsNumber )");

                        SqlCopySave(dtUpload, copyPara_UploadWebOrderIndicator, strSql.ToString(), new Action<long>
                            (rows =>
                            {

                            }));


                        // Marks the page's FIDs with fstatus 1 in the strFids table, using the
                        // same statement as GetUploadDataByTab.
                        strSqlUpdStatus = string.Format(@" UPDATE  t SET t.fstatus=1 from {0} t inner join {1} on t.fid=pageTable.fid", strFids, pageTable);
                        MidData.ExecuteSql(strSqlUpdStatus);
                        return true;
                    }

                }
                // Reached when the page already had rows at fstatus 1: nothing is built and true
                // is returned.
                return true;
            }
            catch
            {
                // Any exception, including a failed bulk copy, is reported as false.
                return false;
            }
        }
        /// <summary>
        /// 插入网店ID、行数
        /// </summary>
        /// <param name="TabName"></param>
        public static void InserRowNumByWebshopID(string TabName)
        {
            StringBuilder strSql = new StringBuilder();

            // Adds FWebshopID and FIndex only when syscolumns shows FIndex missing. Both columns
            // get NOT NULL defaults, so existing rows read '' and 0.
            strSql.AppendFormat(@"if not exists(select 1 from syscolumns where id=OBJECT_ID('{0}') and name='FIndex')
            begin
	            --增加网店ID字段
	            exec p_AlterTableAddColumns @TableName='{0}'
	            ,@Fields='FWebshopID nvarchar(500) NOT NULL DEFAULT('''')',
	            @Delimeter='|'

	            --增加行号字段，方便按网店分批上传订单
	            exec p_AlterTableAddColumns @TableName='{0}'
	            ,@Fields='FIndex int NOT NULL DEFAULT(0)',
	            @Delimeter='|'
            end", TabName);

            MidData.ExecuteSql(strSql.ToString());

            strSql.Clear();
            // Numbers the rows still at FIndex 0 per webshop in FID order, and copies in each
            // order's webshop ID. Webshop A with FIDs 10 and 12 and webshop B with FID 11 give 1,
            // 2 and 1. Only rows at 0 take part, so a later call starts again at 1 for newly added
            // rows.
            strSql.AppendFormat(@"
                --按网店分组，更新行号
	            update t
	            set t.FWebshopID=t0.FWebshopID,
                t.FIndex=t0.FRowIndex
	            from {0} t
	            inner join (
			                select t1.FWebshopID,t1.FID,ROW_NUMBER() over(partition by t1.FWebshopID order by t1.FID asc) as FRowIndex
			                from {0} t0
			                inner join IC_Web2ERPOrders t1 with(nolock) on t1.FID=t0.FID
                            where t0.FIndex=0
			                ) t0 on t.FID=t0.FID
            ", TabName);

            MidData.ExecuteSql(strSql.ToString());
        }
        /// <summary>
        /// 根据任务得到网店
        /// </summary>
        /// <returns></returns>
        public static DataTable GetWebShopByTask(string ParaTable)
        {
            // Counts the table's orders per webshop and webshop type, largest count first. Orders
            // whose webshop has no IC_WebshopToStorage row are left out by the inner join.
            string strSql = string.Format(@"select t2.FWebShopType, t2.FWebshopID,COUNT(1) as FCount  
                                        from IC_Web2ERPOrders t0 with(nolock) 
                                        inner join {0} t1 with(nolock) on t1.FID=t0.FID
                                        INNER JOIN IC_WebshopToStorage t2 with(nolock) on t2.FWebshopID=t0.FWebshopID
                                        group by t2.FWebShopType,t2.FWebshopID
                                        order by COUNT(1) desc
                         ", ParaTable);

            return MidData.ExecuteDt(strSql);
        }
    }

}
