using System;
using System.Collections.Generic;
using System.Threading;
using Kingdee.ECP.Bussiness;
using Kingdee.ECP.SQLServerDAL;
using Xunit;

namespace Kingdee.Tests
{
    /// <summary>
    /// 订单100服务的任务调度：TaskFlow 中的自动下载任务（类型99）经 DownManager → TaskExecute → OrderBLL 执行到底，
    /// 网关为本测试启动的订单100网关替身（stubs/Order100Gateway，sample.json 的副本），账套为 SQL Server 替身（KINGDEE_TEST_DB）。
    /// </summary>
    public class TaskFlowJobTests : AccountDb
    {
        [Fact]
        public void IncrementDownloadTaskRunsToItsEnd()
        {
            using (new LocalApi())
            {
                TaskDAL.InsertNewTask("task-99", "tb_shop1", "2024-05-01 00:00:00,2024-05-07 00:00:00", 99, 99);

                var downManager = new DownManager(null);
                OrderBLL.DownMng = downManager;
                downManager.SetShopList(new Dictionary<string, List<KeyValuePair<int, string>>>(), new StockBLL().GetWebShopToStorage());
                downManager.StartTaskFlow();
                string ended = "SELECT COUNT(*) FROM IC_SynchLog WHERE FTaskId = 'task-99' AND FLogDesc LIKE '%任务结束%'";
                for (int i = 0; i < 120 && Convert.ToInt32(MidData.ExecuteScalar(ended)) == 0; i++)
                    Thread.Sleep(500);

                Assert.Equal(2, Convert.ToInt32(MidData.ExecuteScalar("SELECT FStatus FROM TaskFlow WHERE FTaskId = 'task-99'")));
                Assert.Equal("TRADE_FINISHED", MidData.ExecuteScalar("SELECT FStatus FROM IC_Trade WHERE FTID = 1002"));
                Assert.Equal(1, Convert.ToInt32(MidData.ExecuteScalar("SELECT COUNT(*) FROM IC_Weborder WHERE FOID = 100201")));
                // 币别按编码（RMB）换成 t_Currency 的内码
                Assert.Equal("1", Convert.ToString(MidData.ExecuteScalar("SELECT FCurrencyID FROM IC_Web2ERPOrders WHERE FSiteOrderID = '1002'")));
            }
        }
    }
}
