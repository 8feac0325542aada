/*
 * The cloud-ERP sync modes run through TaskExecute.Execute against the database that the AccountDb
 * base constructor points MidData at. The tests check the rows the sync writes. The outbound tests
 * share the inventory rows of items 1011 and 1012 in stock 101, and the last test writes both rows
 * back when it ends.
 */
using System;
using System.Globalization;
using Kingdee.ECP.Bussiness;
using Kingdee.ECP.Model;
using Kingdee.ECP.Resources;
using Kingdee.ECP.SQLServerDAL;
using Xunit;

namespace Kingdee.Tests
{
    /// <summary>
    /// 云ERP同步任务（9001 商品、9002 出库单）经 TaskExecute.Execute 以 SynchBLL 的内置样例执行：9001 由宿主的物料服务
    /// （stubs/K3 K3MWDGoodsSettings）建物料 01.02.TEST，9002 按编码规则生成销售出库单并扣减仓库 '01' 的库存。
    /// </summary>
    public class CloudErpSyncTests : AccountDb
    {
        /// <summary>
        /// A new task id is used on every run, with an empty TaskPara and a null shop dictionary;
        /// only the mode selects the work.
        /// </summary>
        private static void Run(StartSyncDataMode mode)
        {
            // 宿主的物料服务经 PropsString 连账套（服务里是登录的账套）
            MidData.PropString = "{" + Environment.GetEnvironmentVariable("KINGDEE_TEST_DB") + "}";
            var task = new TaskInfo(Guid.NewGuid().ToString()) { TaskPara = "" };
            TaskExecute.Execute(task, new WebShopInfo { WebshopID = "tb_shop1" }, mode, null);
        }

        [Fact]
        public void GoodsSync_CreatesTheSampleItem()
        {
            // The item is deleted from all three tables so the sync creates it again on every run.
            MidData.ExecuteSql("DELETE FROM t_ICItemCore WHERE FNumber = '01.02.TEST' DELETE FROM t_ICItem WHERE FNumber = '01.02.TEST' DELETE FROM t_Item WHERE FNumber = '01.02.TEST'");

            Run(StartSyncDataMode.SyncGoodsCldERP);

            // The item must be written under item class 4 with exactly this UUID.
            Assert.Equal("76723b6a-e70c-11e4-a48f-14feb5e7d0ae", MidData.ExecuteScalar("SELECT UUID FROM t_Item WHERE FItemClassID = 4 AND FNumber = '01.02.TEST'"));
            var item = MidData.ExecuteDt("SELECT i.FName, i.FModel, i.FUnitID, i.FDefaultLoc, i.FGrossWeight FROM t_ICItem i WHERE i.FNumber = '01.02.TEST'").Rows[0];
            Assert.Equal("衣服", item["FName"]);
            Assert.Equal("10ML", item["FModel"]);
            Assert.Equal(2, Convert.ToInt32(item["FUnitID"]));
            Assert.Equal("101", Convert.ToString(item["FDefaultLoc"]));
            Assert.Equal(1.2m, Convert.ToDecimal(item["FGrossWeight"]));
        }

        [Fact]
        public void OutboundSync_WritesTheStockBill()
        {
            Run(StartSyncDataMode.SyncOutStorageCldERP);

            // The bill is found by the id in FExplanation, and Rows[0] takes the first match when
            // reruns have left several.
            var bill = MidData.ExecuteDt("SELECT FInterID, FBillNo, FStatus FROM ICStockBill WHERE FExplanation LIKE '%1305844e-8aff-4e48-baa1-359c21933008%'").Rows[0];
            Assert.StartsWith("XOUT", Convert.ToString(bill["FBillNo"]));
            Assert.Equal(1, Convert.ToInt32(bill["FStatus"]));
            // Two entry rows are expected on the one bill.
            Assert.Equal(2, Convert.ToInt32(MidData.ExecuteScalar("SELECT COUNT(*) FROM ICStockBillEntry WHERE FInterID = " + bill["FInterID"])));
            Assert.Equal(95m, Convert.ToDecimal(MidData.ExecuteScalar("SELECT FQty FROM ICInventory WHERE FItemID = 1011 AND FStockID = 101")));
        }

        [Fact]
        public void OutboundSync_TakesTheQuantityOutOfAStockWithNoInventoryRow()
        {
            // The item 1011 quantity is saved because this run also takes stock out of it, and the
            // finally block writes it back.
            object shirts = MidData.ExecuteScalar("SELECT FQty FROM ICInventory WHERE FItemID = 1011 AND FStockID = 101");
            MidData.ExecuteSql("DELETE FROM ICInventory WHERE FItemID = 1012 AND FStockID = 101");
            try
            {
                Run(StartSyncDataMode.SyncOutStorageCldERP);

                // With the 1012 row deleted, the quantity 3 taken out becomes a new row holding
                // -3.
                Assert.Equal(-3m, Convert.ToDecimal(MidData.ExecuteScalar("SELECT FQty FROM ICInventory WHERE FItemID = 1012 AND FStockID = 101")));
            }
            finally
            {
                // The 1011 quantity is restored and the 1012 row is rebuilt with 50.
                // InvariantCulture keeps the decimal point valid in the SQL text.
                MidData.ExecuteSql("UPDATE ICInventory SET FQty = " + Convert.ToString(shirts, CultureInfo.InvariantCulture) + " WHERE FItemID = 1011 AND FStockID = 101 DELETE FROM ICInventory WHERE FItemID = 1012 AND FStockID = 101"
                    + " INSERT INTO ICInventory (FBrNo, FItemID, FStockID, FStockPlaceID, FAuxPropID, FBatchNo, FMTONo, FKFPeriod, FKFDate, FQty, FSecQty, FQtyLock) VALUES ('', 1012, 101, 0, 0, '', '', 0, '', 50, 0, 0)");
            }
        }
    }
}
