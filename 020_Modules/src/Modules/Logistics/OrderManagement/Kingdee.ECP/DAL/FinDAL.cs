/*
 * Saves three kinds of downloaded bill records into SQL Server in bulk, skipping rows that are
 * already stored. Each public Save method copies its list into an empty DataTable whose columns
 * come from a schema-only query. It then passes that table and a pair of SQL constants to
 * SqlCopySave. Inside one connection and one transaction, that helper creates an empty temp table
 * #t1 shaped like the target and bulk-copies the rows into it. It then inserts into the real table
 * only the rows with no match there. While the copy runs, a callback pushes progress to the task's
 * status.
 */
namespace Kingdee.ECP.SQLServerDAL
{
    using Kingdee.ECP.ILogger;
    using Kingdee.ECP.LogFactory;
    using Kingdee.ECP.Model;
    using System;
    using System.Collections.Generic;
    using System.Data;

    public static class FinDAL
    {
        /// <summary>
        /// Each copy statement uses SELECT INTO with a WHERE that is never true, so #t1 is created
        /// empty with the same columns, in the same order, as the real table. Its column list must
        /// stay in step with the matching insert constant, which reads #t1 with select *.
        /// </summary>
        private const string copyIC_AlipayTradeBill = "select  FWebShopID, FWebShopType, FWebShopFID, FAlipayOrderNO, FmerchantOrderNO, FType, FBusinessType, FSelfUserID, FOptUserID, FBalance, FInAmount, \r\n                      FOutAmount, FcreateTime, FAlipayNotice, FSiteorderID, FAccountID, FStatus, FBalanceStatus, FRecordStatus, FVoucherID  into #t1 from IC_AlipayTradeBill where 1=2";
        private const string copyIC_WebAccountBookBill = "select  FWebShopID, FBID, FAccountID, FJournalType, FAmount, FBookTime, FDescription, FGmtCreate, FTaobaoAlipayID, FOtherAlipayID into #t1 from IC_WebAccountBookBill where 1=2";
        private const string copyIC_WebBill = "select  FWebShopID, FBid, FAccountID, FTradeID, FOrderID, FTotalAmount, FAmount, FBookTime, FBizTime, FPaytime, \r\n                      FAlipayMmail, FObjAlipayMail, FObjAlipayID,  FAlipayOutNO, FAlipayNotice, Fstatus, FGmtCreate, FGmtModified, FNumID, FAlipayID, FAlipayNO  into #t1 from IC_WebBill where 1=2";
        /// <summary>
        /// A row counts as already stored when the table holds a row with the same shop, Alipay
        /// order number, create time, type, business type and balance. There is no single id for
        /// this check. New rows are inserted in create-time order.
        /// </summary>
        private const string insertIC_AlipayTradeBill = "insert IC_AlipayTradeBill(FWebShopID, FWebShopType, FWebShopFID, FAlipayOrderNO, FmerchantOrderNO, FType, FBusinessType, FSelfUserID, FOptUserID, FBalance, FInAmount, \r\n                      FOutAmount, FcreateTime, FAlipayNotice, FSiteorderID, FAccountID, FStatus, FBalanceStatus, FRecordStatus, FVoucherID)\r\n                     select  * from  #t1 as a   where not exists (select 1 from IC_AlipayTradeBill where FWebShopID = a.FWebShopID and FAlipayOrderNO=a.FAlipayOrderNO and FcreateTime=a.FcreateTime and ftype=a.ftype and FBusinessType=a.FBusinessType and  FBalance=a.FBalance) \r\n                    order by FcreateTime ";
        /// <summary>
        /// Account book bills and web bills are both deduplicated on FBID alone and inserted in
        /// book-time order.
        /// </summary>
        private const string insertIC_WebAccountBookBill = "insert IC_WebAccountBookBill(FWebShopID, FBID, FAccountID, FJournalType, FAmount, FBookTime, FDescription, FGmtCreate, FTaobaoAlipayID, FOtherAlipayID)\r\n                       select  * from #t1 as a  where not exists (select 1 from IC_WebAccountBookBill where FBID = a.FBID) order by FBookTime";
        private const string insertIC_WebBill = "insert IC_WebBill(FWebShopID, FBid, FAccountID, FTradeID, FOrderID, FTotalAmount, FAmount, FBookTime, FBizTime, FPaytime, \r\n                      FAlipayMmail, FObjAlipayMail, FObjAlipayID,  FAlipayOutNO, FAlipayNotice, Fstatus, FGmtCreate, FGmtModified, FNumID, FAlipayID, FAlipayNO)\r\n                      select  * from #t1 as a  where not exists (select 1 from IC_WebBill where FBID = a.FBID) order by FBookTime";

        /// <summary>
        /// Returns at once for a null or empty list, without touching the database or the progress
        /// status. Otherwise it maps each bill to one row and saves the batch through SqlCopySave.
        /// Any failure is logged against the task and shop and then rethrown, so nothing from the
        /// batch is committed.
        /// </summary>
        public static void SaveAlipayTradeBill(TaskInfo task, WebShopInfo shopInfo, List<AlipayTradeBill> lstBills)
        {
            if ((lstBills != null) && (lstBills.Count >= 1))
            {
                try
                {
                    // The where 1=2 query returns no rows, only the column schema, so the
                    // DataTable's columns follow this select's order.
                    DataTable dt = MidData.ExecuteDt("select   FWebShopID, FWebShopType, FWebShopFID, FAlipayOrderNO, FmerchantOrderNO, FType, FBusinessType, FSelfUserID, FOptUserID, FBalance, FInAmount, \r\n                      FOutAmount, FcreateTime, FAlipayNotice, FSiteorderID, FAccountID, FStatus, FBalanceStatus, FRecordStatus, FVoucherID from IC_AlipayTradeBill where 1=2");
                    foreach (AlipayTradeBill bill in lstBills)
                    {
                        DataRow row = dt.NewRow();
                        // Values are assigned by position, so each line below must follow the
                        // select's column order. Adding or moving a column means changing this
                        // select, both SQL constants and this sequence together.
                        int num = 0;
                        row[num++] = bill.WebshopID;
                        row[num++] = (int) bill.WebShopType;
                        row[num++] = bill.WebShopFID;
                        row[num++] = bill.AlipayOrderNo;
                        row[num++] = bill.MerchantOrderNo;
                        row[num++] = bill.Type;
                        row[num++] = bill.BusinessType;
                        row[num++] = bill.SelfUserID;
                        row[num++] = bill.OptUserID;
                        row[num++] = bill.Balance;
                        row[num++] = bill.InAmount;
                        row[num++] = bill.OutAmount;
                        // A create time that Convert.ToDateTime cannot turn into a date throws
                        // here and aborts the whole batch before any database write.
                        row[num++] = Convert.ToDateTime(bill.CreateTime);
                        // The memo is stored in FAlipayNotice. The remaining six columns,
                        // FSiteorderID through FVoucherID, get empty strings or zero.
                        row[num++] = bill.Memo;
                        row[num++] = string.Empty;
                        row[num++] = string.Empty;
                        row[num++] = 0;
                        row[num++] = 0;
                        row[num++] = 0;
                        row[num++] = 0;
                        dt.Rows.Add(row);
                    }
                    // Progress moves from 85 toward 99 as rows are copied, using long integer
                    // division. With 400 bills and 200 copied it is 85 + 14*200/400 = 92. The
                    // message shows the total and the count copied so far.
                    string sql = copyIC_AlipayTradeBill;
                    string insertSql = insertIC_AlipayTradeBill;
                    SqlCopySave(dt, sql, insertSql, copynum => TaskDAL.SetProgressStatus(task.TaskId, Convert.ToInt32((int) (85L + ((14L * copynum) / ((long) lstBills.Count)))), string.Format("支付宝账务明细{0}，已保存{1}", lstBills.Count, copynum)));
                }
                catch (Exception exception)
                {
                    LogProxy.Logger().Write(task, shopInfo, "SaveAlipayTradeBill 异常：" + exception.Message, LogType.Error);
                    throw exception;
                }
            }
        }

        /// <summary>
        /// Follows the same flow as SaveAlipayTradeBill for web bills. A null or empty list returns
        /// at once, each bill becomes one positional row, and failures are logged and rethrown.
        /// </summary>
        public static void SaveWebBill(TaskInfo task, WebShopInfo shopInfo, List<WebBill> bills)
        {
            if ((bills != null) && (bills.Count >= 1))
            {
                try
                {
                    DataTable dt = MidData.ExecuteDt("select FWebShopID, FBid, FAccountID, FTradeID, FOrderID, FTotalAmount, FAmount, FBookTime, FBizTime, FPaytime, \r\n                      FAlipayMmail, FObjAlipayMail, FObjAlipayID, \r\n                      FAlipayOutNO, FAlipayNotice, Fstatus, FGmtCreate, FGmtModified, FNumID, FAlipayID, FAlipayNO from IC_WebBill where 1=2");
                    foreach (WebBill bill in bills)
                    {
                        DataRow row = dt.NewRow();
                        int num = 0;
                        row[num++] = bill.WebshopID;
                        row[num++] = bill.Bid;
                        row[num++] = bill.AccountId;
                        row[num++] = bill.TradeId;
                        row[num++] = bill.OrderId;
                        row[num++] = bill.TotalAmount;
                        row[num++] = bill.Amount;
                        // Book, business, pay, create and modify times are each converted to
                        // DateTime, and any one that cannot be converted aborts the batch.
                        row[num++] = Convert.ToDateTime(bill.BookTime);
                        row[num++] = Convert.ToDateTime(bill.BizTime);
                        row[num++] = Convert.ToDateTime(bill.PayTime);
                        row[num++] = bill.AlipayMail;
                        row[num++] = bill.ObjAlipayMail;
                        row[num++] = bill.ObjAlipayId;
                        row[num++] = bill.AlipayOutno;
                        row[num++] = bill.AlipayNotice;
                        row[num++] = bill.Status;
                        row[num++] = Convert.ToDateTime(bill.GmtCreate);
                        row[num++] = Convert.ToDateTime(bill.GmtModified);
                        row[num++] = bill.NumIid;
                        row[num++] = bill.AlipayId;
                        row[num++] = bill.AlipayNo;
                        dt.Rows.Add(row);
                    }
                    string sql = copyIC_WebBill;
                    string insertSql = insertIC_WebBill;
                    // Progress for this save spans 30 to 55. With 1000 bills and 100 copied it is
                    // 30 + 25*100/1000 = 32.
                    SqlCopySave(dt, sql, insertSql, copynum => TaskDAL.SetProgressStatus(task.TaskId, Convert.ToInt32((int) (30L + ((25L * copynum) / ((long) bills.Count)))), string.Format("淘宝网店账单明细数据共{0}，已保存{1}", bills.Count, copynum)));
                }
                catch (Exception exception)
                {
                    LogProxy.Logger().Write(task, shopInfo, "SaveWebAccount 异常：" + exception.Message, LogType.Error);
                    throw exception;
                }
            }
        }

        /// <summary>
        /// Follows the same flow for account book bills. The schema comes from
        /// IC_WebAccountBookBill and rows are deduplicated on FBID.
        /// </summary>
        public static void SaveWebBookBill(TaskInfo task, WebShopInfo shopInfo, List<WebBookBill> bookBills)
        {
            if ((bookBills != null) && (bookBills.Count >= 1))
            {
                try
                {
                    DataTable dt = MidData.ExecuteDt("select  FWebShopID, FBID, FAccountID, FJournalType, FAmount, FBookTime, FDescription, FGmtCreate, FTaobaoAlipayID, FOtherAlipayID from IC_WebAccountBookBill where 1=2");
                    foreach (WebBookBill bill in bookBills)
                    {
                        DataRow row = dt.NewRow();
                        int num = 0;
                        row[num++] = bill.WebshopID;
                        row[num++] = bill.Bid;
                        row[num++] = bill.AccountId;
                        row[num++] = bill.JournalType;
                        row[num++] = bill.Amount;
                        row[num++] = Convert.ToDateTime(bill.BookTime);
                        row[num++] = bill.Description;
                        row[num++] = Convert.ToDateTime(bill.GmtCreate);
                        row[num++] = bill.TaobaoAlipayId;
                        row[num++] = bill.OtherAlipayId;
                        dt.Rows.Add(row);
                    }
                    string sql = copyIC_WebAccountBookBill;
                    string insertSql = insertIC_WebAccountBookBill;
                    // Progress spans 50 to 70. With 300 bills and 100 copied it is 50 + 2000/300 =
                    // 50 + 6 = 56, since integer division drops the fraction.
                    SqlCopySave(dt, sql, insertSql, copynum => TaskDAL.SetProgressStatus(task.TaskId, Convert.ToInt32((int) (50L + ((20L * copynum) / ((long) bookBills.Count)))), string.Format("淘宝网店虚拟账户明细数据共{0}，已保存{1}", bookBills.Count, copynum)));
                }
                catch (Exception exception)
                {
                    LogProxy.Logger().Write(task, shopInfo, "SaveWebAccount 异常：" + exception.Message, LogType.Error);
                    throw exception;
                }
            }
        }

        /// <summary>
        /// Runs the three-step save on one new connection, because the temp table #t1 exists only
        /// in that connection's session and every step must see it. All steps share one
        /// transaction, which commits when every step succeeds and otherwise rolls back before the
        /// exception is rethrown. The caller's table is cleared at the end either way.
        /// </summary>
        private static void SqlCopySave(DataTable dt, string sql, string insertSql, Action<long> act)
        {
            using (System.Data.SqlClient.SqlConnection connection = new System.Data.SqlClient.SqlConnection(MidData.GetSqlConnection()))
            {
                if (connection.State == ConnectionState.Closed)
                {
                    connection.Open();
                }
                using (System.Data.SqlClient.SqlTransaction transaction = connection.BeginTransaction())
                {
                    // flag records whether all steps succeeded. The finally block reads it to
                    // decide between commit and rollback.
                    bool flag = true;
                    try
                    {
                        System.Data.SqlClient.SqlCommand command = connection.CreateCommand();
                        command.Transaction = transaction;
                        command.CommandText = sql;
                        // 0xe10 is 3600 seconds. It applies to creating the temp table and,
                        // because the same command is reused, to the final insert as well.
                        command.CommandTimeout = 0xe10;
                        command.ExecuteNonQuery();
                        // The bulk copy joins the open transaction. With no column mappings it
                        // matches DataTable columns to #t1 by position, and CheckConstraints has
                        // the server enforce constraints during the copy.
                        using (System.Data.SqlClient.SqlBulkCopy copy = new System.Data.SqlClient.SqlBulkCopy(connection, System.Data.SqlClient.SqlBulkCopyOptions.CheckConstraints, transaction))
                        {
                            copy.DestinationTableName = "#t1";
                            copy.BulkCopyTimeout = 300;
                            // SqlRowsCopied fires after every 100 rows and passes the running
                            // total to the progress callback. A batch of fewer than 100 rows
                            // reports no progress.
                            copy.NotifyAfter = 100;
                            copy.SqlRowsCopied += (senderE, e3) => act(e3.RowsCopied);
                            copy.WriteToServer(dt);
                        }
                        // This runs only after the copy has finished, and it moves the new rows
                        // from #t1 into the real table.
                        command.CommandText = insertSql;
                        command.ExecuteNonQuery();
                    }
                    catch (Exception exception)
                    {
                        flag = false;
                        throw exception;
                    }
                    finally
                    {
                        if (flag)
                        {
                            transaction.Commit();
                        }
                        else
                        {
                            transaction.Rollback();
                        }
                        // This removes all rows from the caller's DataTable, whether or not the
                        // save succeeded.
                        dt.Clear();
                    }
                }
            }
        }
    }
}
