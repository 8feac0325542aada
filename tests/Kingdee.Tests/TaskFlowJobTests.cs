using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Kingdee.ECP.Bussiness;
using Kingdee.ECP.SQLServerDAL;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Kingdee.Tests
{
    /// <summary>
    /// 订单100服务的任务调度：TaskFlow 中的自动下载任务（类型99）经 DownManager → TaskExecute → OrderBLL、库存同步任务（类型105）经 StockBLL、
    /// 商品（102）、报表（3001）、财务（205）、发货（106）任务与服务自己的定时下载、财务定时任务执行到底，
    /// 网关为本测试启动的订单100网关替身（stubs/Order100Gateway，sample.json 的副本），账套为 SQL Server 替身（KINGDEE_TEST_DB）。
    /// </summary>
    public class TaskFlowJobTests : AccountDb
    {
        [Fact]
        public void IncrementDownloadTaskRunsToItsEnd()
        {
            // Removes both orders' lines and headers first, so the asserts only pass if this
            // download inserts them again.
            MidData.ExecuteSql(@"DELETE FROM IC_Web2ERPOrdersEntry WHERE FSiteOrderID IN ('1001','1002')
DELETE FROM IC_Web2ERPOrders WHERE FSiteOrderID IN ('1001','1002')");
            RunTaskOnGateway("task-99", "2024-05-01 00:00:00,2024-05-07 00:00:00", 99, data =>
            {
                // TaskFlow status 2 is the finished state; the same value is filtered on elsewhere
                // as a completed automatic download.
                Assert.Equal(2, Convert.ToInt32(MidData.ExecuteScalar("SELECT FStatus FROM TaskFlow WHERE FTaskId = 'task-99'")));
                Assert.Equal("TRADE_FINISHED", MidData.ExecuteScalar("SELECT FStatus FROM IC_Trade WHERE FTID = 1002"));
                Assert.Equal(1, Convert.ToInt32(MidData.ExecuteScalar("SELECT COUNT(*) FROM IC_Weborder WHERE FOID = 100201")));
                // 币别按编码（RMB）换成 t_Currency 的内码
                Assert.Equal("1", Convert.ToString(MidData.ExecuteScalar("SELECT FCurrencyID FROM IC_Web2ERPOrders WHERE FSiteOrderID = '1002'")));
                // 无SKU的明细按SKU '0' 的商品对应保存
                Assert.Equal(1001, Convert.ToInt32(MidData.ExecuteScalar("SELECT FItemID FROM IC_Web2ERPOrdersEntry WHERE FChildOrderID = '100101' AND FSkuID = '0'")));
            });
        }

        [Fact]
        public void DownloadWithNoGoodsNoSaveSkipsATradeWithAnUnmatchedLine()
        {
            // The same cleanup as the full download, so an absent 1001 header shows it was
            // skipped, not left over from an earlier run.
            MidData.ExecuteSql(@"DELETE FROM IC_Web2ERPOrdersEntry WHERE FSiteOrderID IN ('1001','1002')
DELETE FROM IC_Web2ERPOrders WHERE FSiteOrderID IN ('1001','1002')");
            using (var api = new LocalApi())
            {
                // 1001 的明细 100102（SKU 30021）无对应物料
                api.Set("t_SystemProfile", "FValue", "FKey = 'isNoGoodsNoSave'", "1");
                // The profile flag is set inside the LocalApi scope, before the task runs, so the
                // download reads it.
                RunTask("task-99-nogoods", "2024-05-01 00:00:00,2024-05-07 00:00:00", 99);
                Assert.Equal(1, Convert.ToInt32(MidData.ExecuteScalar("SELECT COUNT(*) FROM IC_Web2ERPOrders WHERE FSiteOrderID = '1002'")));
                Assert.Equal(0, Convert.ToInt32(MidData.ExecuteScalar("SELECT COUNT(*) FROM IC_Web2ERPOrders WHERE FSiteOrderID = '1001'")));
            }
        }

        [Fact]
        public void GoodsDownloadTaskBringsTheItemsSkus()
        {
            // Deleting the SKU row means only the goods task can recreate it with its outer id.
            MidData.ExecuteSql("DELETE FROM IC_SKU WHERE FSkuID = '30021'");
            RunTaskOnGateway("task-102", "", 102, data =>
                Assert.Equal("B001-R", MidData.ExecuteScalar("SELECT FOuterID FROM IC_SKU WHERE FNumIID = 2002 AND FSkuID = '30021'")));
        }

        [Fact]
        public void ReportAndFinanceTasksStoreWhatTheyDownload()
        {
            // Report parameters are a report type and a day, comma separated; the finance task
            // below takes a start and end time instead.
            RunTaskOnGateway("task-3001", "ADS,2024-05-06", 3001, data =>
                Assert.StartsWith("日期,推广计划", (string)MidData.ExecuteScalar("SELECT FContent FROM IC_WebReport WHERE FWebshopID = 'tb_shop1' AND FReportType = 'ADS'")));
            RunTaskOnGateway("task-205", "2024-05-01 00:00:00,2024-05-07 00:00:00", 205, data =>
            {
                Assert.Equal("在线支付", MidData.ExecuteScalar("SELECT FType FROM IC_AlipayTradeBill WHERE FAlipayOrderNO = '2024050622001'"));
                Assert.Equal(1, Convert.ToInt32(MidData.ExecuteScalar("SELECT COUNT(*) FROM IC_WebBill WHERE FBid = 9001")));
            });
        }

        [Fact]
        public void FinanceScheduleQueuesItsDownloadAtItsTime()
        {
            // Sets the schedule time to the current minute, so the schedule is due at once when
            // Do() runs.
            MidData.ExecuteSql("DELETE FROM IC_WebAccountSetting INSERT INTO IC_WebAccountSetting (FAutoDown, FAutoTime, FDownType, FDownDay) VALUES ('True', '" + DateTime.Now.ToString("HH:mm") + "', 1, 0)");
            new WebAccountAutoDownBLL().Do();
            string queued = "SELECT COUNT(*) FROM TaskFlow WHERE FTaskType = 205 AND FStatus = 0 AND FWebShopID = 'tb_shop1'";
            int count = 0;
            // The assignment inside the condition keeps the last count read; it polls at most 20
            // times, 500 ms apart, about 10 seconds.
            for (int i = 0; i < 20 && (count = Convert.ToInt32(MidData.ExecuteScalar(queued))) == 0; i++)
                Thread.Sleep(500);
            // Cleanup runs before the assert, so a failing count does not leave settings or queued
            // tasks that would affect other tests.
            MidData.ExecuteSql("DELETE FROM IC_WebAccountSetting DELETE FROM TaskFlow WHERE FStatus = 0");
            Assert.Equal(1, count);
        }

        [Fact]
        public void ShippedTradeComesBackByTheServicesOwnSchedule()
        {
            // Returning early makes the test pass without checking anything in the last hour of
            // the day.
            if (DateTime.Now.Hour > 22)
                return;   // DownManager.AutoDown makes no task after 22:59
            // 未结束的自动下载任务（如其他测试取消的）使 DownManager 不再新建
            MidData.ExecuteSql("DELETE FROM IC_Web2ERPOrdersEntry WHERE FSiteOrderID = '1001' DELETE FROM IC_Web2ERPOrders WHERE FSiteOrderID = '1001' DELETE FROM TaskFlow WHERE FTaskType = 99 AND FStatus <> 2");
            using (var api = new LocalApi())
            {
                // The shipment parameters are JSON: the order id, express company, tracking
                // number, an empty child order list and no split.
                RunTask("task-106", @"{""strorderid"":""1001"",""strexpresscompanyid"":""SF"",""strexpressno"":""SF1001"",""childorderids"":"""",""issplit"":""false""}", 106);
                // 自动下载时间点为此刻：淘宝网店经 kingdee.tradecompare 找到刚发货（修改）的订单，转成按单号下载
                var times = new List<KeyValuePair<int, string>> { new KeyValuePair<int, string>(30, DateTime.Now.ToString("HH:mm")), new KeyValuePair<int, string>(30, DateTime.Now.AddMinutes(1).ToString("HH:mm")) };
                // A null task id inserts nothing and skips the wait, so only the schedule times
                // passed in can queue the download.
                RunTask(null, null, 0, new Dictionary<string, List<KeyValuePair<int, string>>> { { "tb_shop1", times } });
                string status = "SELECT FTransactionStatus FROM IC_Web2ERPOrders WHERE FSiteOrderID = '1001'";
                // Polls up to 60 times at 500 ms (about 30 seconds), comparing the status as a
                // string.
                for (int i = 0; i < 60 && Convert.ToString(MidData.ExecuteScalar(status)) != "38193"; i++)
                    Thread.Sleep(500);
                // Removes tasks still in status 0 or 10 before asserting, so unfinished scheduled
                // work does not carry into later tests.
                MidData.ExecuteSql("DELETE FROM TaskFlow WHERE FStatus IN (0, 10)");
                Assert.Equal(38193, Convert.ToInt32(MidData.ExecuteScalar(status)));
            }
        }

        [Fact]
        public void StockUploadTaskChangesTheGatewayStock()
        {
            // The check reads the gateway's data file only after the task has logged its end.
            RunTaskOnGateway("task-105", "", 105, data =>
            {
                // WL002 即时库存 20，网店保留比例 1%：20 - 0.2 取整为 19（SKU 30022 原为 10）
                JToken sku = JObject.Parse(File.ReadAllText(data)).SelectToken("$.shops[0].items[?(@.num_iid == '2002')].skus[?(@.sku_id == '30022')]");
                // The JSONPath picks item 2002 in the first shop, then its SKU 30022; the cast
                // fails if that SKU is missing.
                Assert.Equal(19, (int)sku["quantity"]);
            });
        }

        [Fact]
        public void SellerAddressTaskSavesTheShopsAddresses()
        {
            // The empty parameter string means this task needs no time range.
            RunTaskOnGateway("task-108", "", 108, data =>
                Assert.Equal("赵售后", MidData.ExecuteScalar("SELECT FContactName FROM IC_SellerAddress WHERE FWebshopID = 'tb_shop1' AND FContactID = 7002")));
        }

        [Fact]
        public void RefundDownloadTaskSavesTheShopsRefunds()
        {
            // Deleting refund 5001 first makes its ftid value evidence of this run.
            MidData.ExecuteSql("DELETE FROM IC_Refunds WHERE frefund_id = '5001'");
            RunTaskOnGateway("task-115", "2024-05-01 00:00:00,2024-05-07 00:00:00", 115, data =>
                Assert.Equal("1002", Convert.ToString(MidData.ExecuteScalar("SELECT ftid FROM IC_Refunds WHERE frefund_id = '5001'"))));
        }

        [Fact]
        public void TransferOrderStatusTaskUpdatesTheShipment()
        {
            // 任务参数：状态列表,调拨单号列表
            MidData.ExecuteSql(@"DELETE FROM IC_WebShipment WHERE FShipmentID = 'FBA0001'
INSERT INTO IC_WebShipment (FWebshopID, FShipmentID, FShipmentStatus) VALUES ('tb_shop1', 'FBA0001', 'WORKING')");
            // The status list before the comma is empty, and the shipment list holds one id; the
            // row was seeded as WORKING, so RECEIVING must come from the task.
            RunTaskOnGateway("task-3002", ",FBA0001", 3002, data =>
                Assert.Equal("RECEIVING", MidData.ExecuteScalar("SELECT FShipmentStatus FROM IC_WebShipment WHERE FShipmentID = 'FBA0001'")));
        }

        /// <summary>
        /// 在网关替身上插入 tb_shop1 的一条任务，由 DownManager.StartTaskFlow() 执行到“任务结束”后调用 check(网关数据文件)
        /// </summary>
        static void RunTaskOnGateway(string taskId, string taskPara, int taskType, Action<string> check)
        {
            // The gateway stays up until check has run, and api.DataFile is the path of its data
            // file.
            using (var api = new LocalApi())
            {
                RunTask(taskId, taskPara, taskType);
                check(api.DataFile);
            }
        }

        /// <summary>插入任务（taskId 为 null 时不插）后由新的 DownManager（自动下载时间点 times）调度一次，等到任务结束</summary>
        internal static void RunTask(string taskId, string taskPara, int taskType, Dictionary<string, List<KeyValuePair<int, string>>> times = null)
        {
            // The final argument 99 is passed the same way for every task type.
            if (taskId != null)
                TaskDAL.InsertNewTask(taskId, "tb_shop1", taskPara, taskType, 99);

            var downManager = new DownManager(null);
            // Sets the static field to the new manager, so order code started by this run reports
            // to it, not to an earlier test's manager.
            OrderBLL.DownMng = downManager;
            // With no times given, an empty shop schedule is used, so only the inserted task runs.
            downManager.SetShopList(times ?? new Dictionary<string, List<KeyValuePair<int, string>>>(), new StockBLL().GetWebShopToStorage());
            downManager.StartTaskFlow();
            // The task id is joined straight into the SQL text; with a null id the loop below
            // never runs the query.
            string ended = "SELECT COUNT(*) FROM IC_SynchLog WHERE FTaskId = '" + taskId + "' AND FLogDesc LIKE '%任务结束%'";
            // Waits at most 120 × 500 ms, about 60 seconds, then returns even if no end log
            // appeared, leaving the asserts to fail.
            for (int i = 0; taskId != null && i < 120 && Convert.ToInt32(MidData.ExecuteScalar(ended)) == 0; i++)
                Thread.Sleep(500);
        }
    }
}
