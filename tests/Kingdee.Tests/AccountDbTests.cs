/*
 * Runs the data-access calls behind the download and task jobs against a seeded account database
 * and checks the rows they leave. Trades built by NewTrade for the shop that Shop() reads are
 * pushed through UpdateTradeAndOrdersToERP and then read back with MidData queries. The other
 * tests cover task status changes, order-ID reservation, error logging, and DbHelperSQL's
 * transaction and bulk-copy helpers. The tests share one database, so most of them use their own
 * trade IDs, task name or shop ID to keep their rows apart.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Kingdee.ECP.KException;
using Kingdee.ECP.Model;
using Kingdee.ECP.Resources;
using Kingdee.ECP.SQLServerDAL;
using Kingdee.Store;
using Xunit;

namespace Kingdee.Tests
{
    /// <summary>
    /// The DAL calls the jobs rest on, against the account database (db/*.sql on the SQL Server stand-in).
    /// </summary>
    public class AccountDbTests : AccountDb
    {
        /// <summary>
        /// Reads the settings of web shop "tb_shop1". Every trade NewTrade builds carries that shop
        /// ID, and the DAL calls take the result as their shop argument.
        /// </summary>
        static WebShopInfo Shop() => TaoBaoDAL.GetWebshopToStorages("tb_shop1");

        /// <summary>
        /// Builds an unsaved trade with one order line whose OID is the trade ID with "1" appended,
        /// so trade "3001" has order "30011", the FOID the tests query. The payment of 198 equals 2
        /// pieces at 99. Only tid and status vary, so the buyer nick "buyer"+tid picks out the
        /// receiver rows a trade creates.
        /// </summary>
        static Trade NewTrade(string tid, string status) => new Trade
        {
            WebshopID = "tb_shop1", WebShopFID = 1, WebShopType = ShopType.TaoBao, TId = tid, Status = status, BuyerNick = "buyer" + tid, ReceiverName = "李四", ReceiverState = "浙江省", ReceiverCity = "杭州市",
            ReceiverDistrict = "西湖区", ReceiverAddress = "文三路1号", ReceiverMobile = "13900000000", Payment = 198, Num = 2,
            CreatedTime = new DateTime(2026, 1, 2, 10, 0, 0), ModifyTime = new DateTime(2026, 1, 2, 11, 0, 0),
            orders = new List<WebOrder> { new WebOrder { OID = tid + "1", TradeId = tid, NumIId = "2001", SkuId = "", Num = 2, Price = 99, Title = "测试T恤", Status = status } }
        };

        [Fact]
        public void DownloadedTradeIsSavedOnceAndReadBack()
        {
            WebShopInfo shop = Shop();
            var converted = new List<Trade>();
            // The same TID is saved twice, first waiting for shipment and then finished. The
            // asserts below expect a single IC_Trade row holding the second status, so the second
            // save must update the stored trade rather than add one.
            TaoBaoDAL.UpdateTradeAndOrdersToERP(new TaskInfo("t-save"), shop, new List<Trade> { NewTrade("3001", "WAIT_SELLER_SEND_GOODS") }, ref converted, 50);
            TaoBaoDAL.UpdateTradeAndOrdersToERP(new TaskInfo("t-save"), shop, new List<Trade> { NewTrade("3001", "TRADE_FINISHED") }, ref converted, 50);

            DataTable trade = MidData.ExecuteDt("SELECT FStatus, FPayment, FWebshopID, FReceiverCity FROM IC_Trade WHERE FTID = 3001");
            Assert.Single(trade.Rows);
            Assert.Equal("TRADE_FINISHED", trade.Rows[0]["FStatus"]);
            Assert.Equal(198m, trade.Rows[0]["FPayment"]);
            Assert.Equal("tb_shop1", trade.Rows[0]["FWebshopID"]);
            // The FNum of 2 comes from the WebOrder that NewTrade adds.
            Assert.Equal(2, Convert.ToInt32(MidData.ExecuteScalar("SELECT FNum FROM IC_Weborder WHERE FOID = 30011 AND FTradeID = 3001")));
            DataTable receiver = MidData.ExecuteDt("SELECT r.FProvince, r.FCity, r.FDistrict FROM IC_WebShopClient c JOIN IC_WebShopRecevier r ON r.FID = c.FID WHERE c.FNick = 'buyer3001'");
            // The receiver's province, city and district are stored as area IDs, not names. The
            // seeded area table resolves NewTrade's names to 1, 2 and 3.
            Assert.Equal(new[] { 1, 2, 3 }, Array.ConvertAll(receiver.Rows[0].ItemArray, Convert.ToInt32));
            Assert.Single(receiver.Rows);

            // a district name that another city has too (杭州 西湖区, FID 3) is the one of the receiver's city
            MidData.ExecuteSql(@"INSERT INTO IC_Area (FID, FName, FName_CHT, FParentID, FType, FZipCode) VALUES (360000, '江西省', '江西省', 0, 2, ''),
                (360100, '南昌市', '南昌市', 360000, 3, '330000'), (360103, '西湖区', '西湖區', 360100, 4, '330006')");
            // Called after the insert and before the next save, so the area lookup that the save
            // uses includes the new province, city and district.
            DataBuffer.ReSetAreaData();
            Trade nanchang = NewTrade("3003", "WAIT_SELLER_SEND_GOODS");
            nanchang.ReceiverState = "江西省"; nanchang.ReceiverCity = "南昌市";
            // Trade 3003 differs from 3001 only in its province and city. Expecting 360103 rather
            // than 3 shows that the district name is looked up under the receiver's city.
            TaoBaoDAL.UpdateTradeAndOrdersToERP(new TaskInfo("t-save"), shop, new List<Trade> { nanchang }, ref converted, 50);
            Assert.Equal(360103, Convert.ToInt32(MidData.ExecuteScalar("SELECT r.FDistrict FROM IC_WebShopClient c JOIN IC_WebShopRecevier r ON r.FID = c.FID WHERE c.FNick = 'buyer3003'")));
        }

        [Fact]
        public void OrderFieldValuesComeFromGetWebOrderValue()
        {
            var converted = new List<Trade>();
            WebShopInfo shop = Shop();
            // GetOrderValue and GetOrderEntryValue read from the stored trade, so it is saved
            // first.
            TaoBaoDAL.UpdateTradeAndOrdersToERP(new TaskInfo("t-value"), shop, new List<Trade> { NewTrade("3002", "WAIT_SELLER_SEND_GOODS") }, ref converted, 50);
            string message = null;

            // Trade 3002 and its line "30021" (trade ID plus "1") both yield "1" for these fields
            // in the seeded database.
            Assert.Equal("1", TaoBaoDAL.GetOrderValue(new TaskInfo("t-value"), shop, "3002", "FEmpID", ref message));
            Assert.Equal("1", TaoBaoDAL.GetOrderEntryValue(new TaskInfo("t-value"), shop, "30021", "3002", "FUnitID", ref message, 1));
            // A trade that was never saved gives an empty string rather than an exception.
            Assert.Equal("", TaoBaoDAL.GetOrderValue(new TaskInfo("t-value"), shop, "3999", "FEmpID", ref message));
        }

        [Fact]
        public void TaskFlowStartsOnceBeatsAndCancels()
        {
            TaskDAL.InsertNewTask("task-1", "tb_shop1", "下载订单", 99, 1);

            // TaskStatusExchange returns the number of tasks it changed. It gives 1 the first time
            // and 0 once the task is already in status 1, so the task starts only once.
            Assert.Equal(1, TaskDAL.TaskStatusExchange("task-1", 1));
            Assert.Equal(0, TaskDAL.TaskStatusExchange("task-1", 1));
            var task = new TaskInfo("task-1");
            Assert.Equal(TaskStatus.Start, TaoBaoDAL.TaskHeartBeat(task));
            // While the task runs, CheckTaskCancel returns normally; once its status is Canceling,
            // the same call throws.
            TaskDAL.CheckTaskCancel(task, Shop());
            TaskDAL.TaskStatusExchange("task-1", (int)TaskStatus.Canceling);
            Assert.ThrowsAny<Exception>(() => TaskDAL.CheckTaskCancel(task, Shop()));
        }

        [Fact]
        public void GetICMaxNumReservesABlockOfOrderIDs()
        {
            // Each call reserves as many consecutive FIDs as asked for and returns the first. If
            // it returned 100 for a request of 3, IDs 100 to 102 are taken and the next call
            // returns 103.
            int first = DownLoadDAL.GetMaxWeb2ERPOrderFID(3);
            Assert.Equal(first + 3, DownLoadDAL.GetMaxWeb2ERPOrderFID(1));
        }

        [Fact]
        public void BllExceptionIsLoggedToSynchLog()
        {
            // Logs the exception for the shop together with the name of the failing step. The LIKE
            // pattern below expects the step name before the message in FLogDesc, and exactly one
            // such row.
            ExceptionProxy.BLLExcepiton(Shop(), new Exception("网络中断"), "DownTrades");

            Assert.Equal(1, Convert.ToInt32(MidData.ExecuteScalar("SELECT COUNT(*) FROM IC_SynchLog WHERE FWebshopID = 'tb_shop1' AND FLogDesc LIKE '%DownTrades%网络中断%'")));
        }

        [Fact]
        public void DbHelperTransactionRollsBackAndBulkCopyInserts()
        {
            // The first statement is valid and the second names a table that does not exist, so
            // the batch fails after the first insert has run.
            var batch = new List<DbHelperSQL.ListSqlWithParams>
            {
                new DbHelperSQL.ListSqlWithParams("INSERT INTO IC_WebshopSyncGoods (FWebshopID, FWebshopType, FNumID, FSkuID, FReservedQty) VALUES (@shop, 1, 520001, '', 1)", new[] { new SqlParameter("@shop", "tran_shop") }),
                new DbHelperSQL.ListSqlWithParams("INSERT INTO IC_NoSuchTable (FID) VALUES (1)", null)
            };
            Assert.ThrowsAny<SqlException>(() => DbHelperSQL.ExecuteSqlTran(batch));
            // No tran_shop row after the failure shows that ExecuteSqlTran rolled back the first
            // insert as well. Exists receives a COUNT(*) query and is false on a count of 0.
            Assert.False(DbHelperSQL.Exists("SELECT COUNT(*) FROM IC_WebshopSyncGoods WHERE FWebshopID = 'tran_shop'"));

            var dt = new DataTable("IC_WebshopSyncGoods");
            dt.Columns.Add("FWebshopID", typeof(string));
            dt.Columns.Add("FNumID", typeof(long));
            dt.Columns.Add("FReservedQty", typeof(decimal));
            dt.Rows.Add("bulk_shop", 520001L, 2.5m);
            dt.Rows.Add("bulk_shop", 520002L, 1m);
            // The DataTable carries only three of the table's columns, which InsertTable is given
            // as the columns to copy. The two rows sum to 2.5 + 1 = 3.5.
            DbHelperSQL.InsertTable(dt, "IC_WebshopSyncGoods", dt.Columns);
            Assert.Equal(3.5m, Convert.ToDecimal(DbHelperSQL.GetSingle("SELECT SUM(FReservedQty) FROM IC_WebshopSyncGoods WHERE FWebshopID = @shop", new SqlParameter("@shop", "bulk_shop"))));
        }
    }
}
