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
    /// 订单100服务的任务调度：TaskFlow 中的自动下载任务（类型99）经 DownManager → TaskExecute → OrderBLL、库存同步任务（类型105）经 StockBLL 执行到底，
    /// 网关为本测试启动的订单100网关替身（stubs/Order100Gateway，sample.json 的副本），账套为 SQL Server 替身（KINGDEE_TEST_DB）。
    /// </summary>
    public class TaskFlowJobTests : AccountDb
    {
        [Fact]
        public void IncrementDownloadTaskRunsToItsEnd()
        {
            MidData.ExecuteSql(@"DELETE FROM IC_Web2ERPOrdersEntry WHERE FSiteOrderID IN ('1001','1002')
DELETE FROM IC_Web2ERPOrders WHERE FSiteOrderID IN ('1001','1002')");
            RunTaskOnGateway("task-99", "2024-05-01 00:00:00,2024-05-07 00:00:00", 99, data =>
            {
                Assert.Equal(2, Convert.ToInt32(MidData.ExecuteScalar("SELECT FStatus FROM TaskFlow WHERE FTaskId = 'task-99'")));
                Assert.Equal("TRADE_FINISHED", MidData.ExecuteScalar("SELECT FStatus FROM IC_Trade WHERE FTID = 1002"));
                Assert.Equal(1, Convert.ToInt32(MidData.ExecuteScalar("SELECT COUNT(*) FROM IC_Weborder WHERE FOID = 100201")));
                // 币别按编码（RMB）换成 t_Currency 的内码
                Assert.Equal("1", Convert.ToString(MidData.ExecuteScalar("SELECT FCurrencyID FROM IC_Web2ERPOrders WHERE FSiteOrderID = '1002'")));
            });
        }

        [Fact]
        public void StockUploadTaskChangesTheGatewayStock()
        {
            RunTaskOnGateway("task-105", "", 105, data =>
            {
                // WL002 即时库存 20，网店保留比例 1%：20 - 0.2 取整为 19（SKU 30022 原为 10）
                JToken sku = JObject.Parse(File.ReadAllText(data)).SelectToken("$.shops[0].items[?(@.num_iid == '2002')].skus[?(@.sku_id == '30022')]");
                Assert.Equal(19, (int)sku["quantity"]);
            });
        }

        [Fact]
        public void SellerAddressTaskSavesTheShopsAddresses()
        {
            RunTaskOnGateway("task-108", "", 108, data =>
                Assert.Equal("赵售后", MidData.ExecuteScalar("SELECT FContactName FROM IC_SellerAddress WHERE FWebshopID = 'tb_shop1' AND FContactID = 7002")));
        }

        [Fact]
        public void TransferOrderStatusTaskUpdatesTheShipment()
        {
            // 任务参数：状态列表,调拨单号列表
            MidData.ExecuteSql(@"DELETE FROM IC_WebShipment WHERE FShipmentID = 'FBA0001'
INSERT INTO IC_WebShipment (FWebshopID, FShipmentID, FShipmentStatus) VALUES ('tb_shop1', 'FBA0001', 'WORKING')");
            RunTaskOnGateway("task-3002", ",FBA0001", 3002, data =>
                Assert.Equal("RECEIVING", MidData.ExecuteScalar("SELECT FShipmentStatus FROM IC_WebShipment WHERE FShipmentID = 'FBA0001'")));
        }

        /// <summary>
        /// 在网关替身上插入 tb_shop1 的一条任务，由 DownManager.StartTaskFlow() 执行到“任务结束”后调用 check(网关数据文件)
        /// </summary>
        static void RunTaskOnGateway(string taskId, string taskPara, int taskType, Action<string> check)
        {
            using (var api = new LocalApi())
            {
                TaskDAL.InsertNewTask(taskId, "tb_shop1", taskPara, taskType, 99);

                var downManager = new DownManager(null);
                OrderBLL.DownMng = downManager;
                downManager.SetShopList(new Dictionary<string, List<KeyValuePair<int, string>>>(), new StockBLL().GetWebShopToStorage());
                downManager.StartTaskFlow();
                string ended = "SELECT COUNT(*) FROM IC_SynchLog WHERE FTaskId = '" + taskId + "' AND FLogDesc LIKE '%任务结束%'";
                for (int i = 0; i < 120 && Convert.ToInt32(MidData.ExecuteScalar(ended)) == 0; i++)
                    Thread.Sleep(500);
                check(api.DataFile);
            }
        }
    }
}
