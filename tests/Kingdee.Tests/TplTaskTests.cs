/*
 * Drives the third-party warehouse tasks end to end. Run puts each task row into TPLTaskFlow,
 * reads it back through TaskDAL.GetTPLCanStartTask, matches it to its warehouse and executes it
 * through TaskExecute, which posts to the local gateway LocalApi runs. Tests parse the gateway's
 * data file to see what arrived and query the database for the statuses written back. The
 * constructor opens the InterOp connection, saves the downloaded warehouses, clears the task queue
 * and seeds warehouse goods; Dispose stops the gateway and restores MidData.PropString.
 */
using System;
using System.Data;
using System.Linq;
using Kingdee.ECP.Bussiness;
using Kingdee.ECP.InterOpFromVB;
using Kingdee.ECP.Model;
using Kingdee.ECP.SQLServerDAL;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Kingdee.Tests
{
    /// <summary>
    /// 第三方仓储任务（TPLTaskFlow 100…180）：仓库由服务自己的下载写入（AccountBLL.DownloadWebTPLs → TPLDAL.SaveWebTPL，
    /// 网关替身 sample.json 的奇门仓 fid 2 成为 QM0101 正品仓/QM0102 次品仓、百世仓 fid 3 成为 BS01），网上订单由订单下载任务写入；
    /// 任务按 DownManager 的做法从队列读出（TaskDAL.GetTPLCanStartTask），经 TaskExecute.TPLTaskToMakeKing/TPLExecute 走到分发器、转换器和网关替身。
    /// 仓储商品（IC_WebtplGoods）、采购订单、销售订单、调拨单、退货记录是 K3 客户端录入的，由测试写入；单据内码用 93xx。
    /// 宿主（VB6/KIS客户端）经 013 InterOp 发起的取消与调拨上传在仓库收下单据之后调用。
    /// </summary>
    public class TplTaskTests : AccountDb, IDisposable
    {
        /// <summary>
        /// The gateway lives for one test; its Data is re-read after each call to see what was
        /// posted.
        /// </summary>
        private readonly LocalApi api;
        private readonly InterOp op = new InterOp();
        /// <summary>
        /// This captures PropString before the test runs so Dispose can put the same value back.
        /// </summary>
        private readonly string props = MidData.PropString;

        public TplTaskTests()
        {
            api = new LocalApi();
            // The test expects an empty return from a successful connect; any message fails the
            // constructor.
            Assert.Equal("", op.InitConn(Environment.GetEnvironmentVariable("KINGDEE_TEST_DB")));
            // The token is stored in the FTaskId column of the GetToken settings row.
            string token = Convert.ToString(Scalar("SELECT FTaskId FROM IC_SynchSetting WHERE FSettingName = 'GetToken'"));
            TPLDAL.SaveWebTPL(AccountBLL.DownloadWebTPLs(token), token);
            // Emptying TPLTaskFlow means the ready-task query sees only this test's rows. Items
            // 1001 and 1002 are seeded as unsynced goods of QM0101 (type 5), and item 1001 of BS01
            // (type 3).
            Sql(@"DELETE FROM TPLTaskFlow
DELETE FROM IC_WebtplGoods WHERE FWebtplID IN ('QM0101', 'BS01')
INSERT INTO IC_WebtplGoods (FItemID, FWebTplType, FWebtplID, FHasSync, FSerialOutbound) VALUES (1001, 5, 'QM0101', 0, 0)
INSERT INTO IC_WebtplGoods (FItemID, FWebTplType, FWebtplID, FHasSync, FSerialOutbound) VALUES (1002, 5, 'QM0101', 0, 0)
INSERT INTO IC_WebtplGoods (FItemID, FWebTplType, FWebtplID, FHasSync, FSerialOutbound) VALUES (1001, 3, 'BS01', 0, 0)");
        }

        public void Dispose()
        {
            api.Dispose();
            MidData.PropString = props;
        }

        private static void Sql(string sql)
        {
            MidData.ExecuteSql(sql);
        }

        private static object Scalar(string sql)
        {
            return MidData.ExecuteScalar(sql);
        }

        /// <summary>仓储 tplId 的一条任务：入队列，如 DownManager 取出并执行</summary>
        private void Run(int taskType, string tplId, string para)
        {
            // The GUID in "N" form is 32 hex digits. The type prefix lets Log select every run of
            // one task type, for example "tpl-150".
            string taskId = "tpl-" + taskType + "-" + Guid.NewGuid().ToString("N");
            // Selecting from IC_WebtplToStorage copies the warehouse's own id and type into the
            // task. An unknown tplId inserts nothing, and the Single below then throws. The
            // parameter is stored as FTaskName with status 0.
            Sql(string.Format("INSERT INTO TPLTaskFlow (FTaskId, FTaskType, FWebtplID, FWebTpltype, FTaskName, FStatus, FRefreshTime) SELECT '{0}', {1}, FWebtplID, FWebtplType, '{2}', 0, GETDATE() FROM IC_WebtplToStorage WHERE FWebtplID = '{3}'", taskId, taskType, para, tplId));
            // Single fails the test unless the queue returns exactly one ready row with this id.
            DataRow dr = TaskDAL.GetTPLCanStartTask().AsEnumerable().Single(r => r["FTaskId"].ToString() == taskId);
            var list = TPLDAL.GetWebTplToStorages();
            // The warehouse is found by the task row's type, compared as int, and by id, the way a
            // dequeued task would be matched.
            WebTPLInfo tpl = list.First(a => (int)a.FWebtplType == Convert.ToInt32(dr["FWebTplType"]) && a.FWebtplID == dr["fwebtplid"].ToString());
            var task = new TaskInfo(taskId) { TaskPara = Convert.ToString(dr["FTaskName"]) };
            // A non-empty return is required before TPLExecute runs the task against the warehouse
            // list.
            Assert.NotEqual("", TaskExecute.TPLTaskToMakeKing(task, Convert.ToInt32(dr["FTaskType"])));
            TaskExecute.TPLExecute(task, tpl, task.TaskTPLType, list);
        }

        /// <summary>网关数据文件中云端内码为 fid 的仓库</summary>
        private JToken Warehouse(int fid)
        {
            // The file is parsed on each call, so every lookup sees the latest posts. Single
            // throws unless exactly one warehouse has the fid.
            return JObject.Parse(api.Data)["tpls"].Single(t => (int)t["fid"] == fid);
        }

        private static string Log(string taskLike)
        {
            // Log descriptions of all tasks whose id starts with the prefix are joined by '|', so
            // one Contains covers several runs.
            return string.Join("|", MidData.ExecuteDt("SELECT FLogDesc FROM IC_SynchTPLLog WHERE FTaskId LIKE '" + taskLike + "%'").AsEnumerable().Select(r => r[0].ToString()));
        }

        private static int Stock(string tplId)
        {
            return Convert.ToInt32(Scalar("SELECT FStockID FROM IC_WebtplToStorage WHERE FWebtplID = '" + tplId + "'"));
        }

        /// <summary>订单下载任务写入的网上订单 1001（两行：物料 1001 数量 1、物料 1002 数量 2，后者的 SKU 30021
        /// 在客户端中对应到 WL002），在客户端中指定由奇门正品仓发货（仓储状态 0），经任务 130 发到仓库；返回其内码。发货人地址为客户端中设的网店地址</summary>
        private int UploadedOrder()
        {
            // Order 1001 is cleared for reruns, and SKU 30021 is mapped to WL002 for the download.
            // The shop gets the sender details the uploaded order carries.
            Sql(@"DELETE FROM IC_Web2ERPOrdersEntry WHERE FSiteOrderID = '1001' DELETE FROM IC_Web2ERPOrders WHERE FSiteOrderID = '1001'
INSERT INTO IC_GoodsToMateriel (FWebshopID, FNumIID, FSkuID, FMaterielCode, FItemID, FUnitID) VALUES ('tb_shop1', 2002, '30021', 'WL002', 1002, 1)
UPDATE IC_WebshopToStorage SET FSender = '店主', FSenderTelphone = '13700000000', FSendProvince = 440000, FSendCity = 440300, FSendDistrict = 440305, FSendAddress = '科技园9号' WHERE FWebshopID = 'tb_shop1'");
            TaskFlowJobTests.RunTask("tpl-trades-" + Guid.NewGuid().ToString("N"), "2024-05-01 00:00:00,2024-05-01 23:00:00", 99);
            int fid = Convert.ToInt32(Scalar("SELECT FID FROM IC_Web2ERPOrders WHERE FSiteOrderID = '1001'"));
            // The SKU mapping is removed after the download. All order lines are set to QM0101's
            // stock, and an Ex row with FTplStatus 0 is added before the order is sent.
            Sql("DELETE FROM IC_GoodsToMateriel WHERE FNumIID = 2002 AND FSkuID = '30021' UPDATE IC_Web2ERPOrdersEntry SET FStockID = " + Stock("QM0101") + " WHERE FID = " + fid + " INSERT INTO IC_Web2ERPOrdersEx (FID, FTplStatus) VALUES (" + fid + ", 0)");
            // The goods are uploaded before the order that uses them.
            Run(100, "QM0101", "1001,1002");
            Run(130, "QM0101", fid.ToString());
            return fid;
        }

        /// <summary>采购订单 fid：物料 1001 数量 10</summary>
        private static void PurchaseOrder(int fid)
        {
            // The bill id is used in both the bill number and the rows, so each test's order is
            // separate. Deleting first keeps reruns repeatable, and FTplStatus starts at 0.
            Sql(string.Format(@"DELETE FROM POOrderEntry WHERE FInterID = {0} DELETE FROM POOrder WHERE FInterID = {0}
INSERT INTO POOrder (FInterID, FBillNo, FDate, FSupplyID, FEmpID, FTplStatus, FExchangeRate) VALUES ({0}, 'POORD{0}', '2026-01-05', 0, 1, 0, 1)
INSERT INTO POOrderEntry (FInterID, FEntryID, FItemID, FQty, FPrice, FDate) VALUES ({0}, 1, 1001, 10, 20, '2026-01-08')", fid));
        }

        [Fact]
        public void UploadItems_MarksTheGoodsSynced()
        {
            Run(100, "BS01", "1001");
            Run(100, "QM0101", "1001,1002");

            // BS01 is warehouse fid 3 at the gateway; its goods are sent by item code.
            Assert.Equal("1001", (string)Warehouse(3)["goods"][0]["code"]);
            Assert.True(Convert.ToBoolean(Scalar("SELECT FHasSync FROM IC_WebtplGoods WHERE FWebtplID = 'BS01' AND FItemID = 1001")));
            // 奇门按条码上传，答复的条码换回物料
            Assert.Contains(Warehouse(2)["goods"], g => (string)g["code"] == "6900000000028");
            // Both QM0101 items must be marked synced after the barcodes in the reply are mapped
            // back.
            Assert.Equal(2, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM IC_WebtplGoods WHERE FWebtplID = 'QM0101' AND FHasSync = 1")));
        }

        [Fact]
        public void InventoryQuery_SavesTheWarehouseStock()
        {
            Run(100, "QM0101", "1001,1002");
            // The inventory query takes an empty parameter and covers the warehouse's goods.
            Run(110, "QM0101", "");

            Assert.Equal(30m, Convert.ToDecimal(Scalar("SELECT FStockNum FROM IC_WEBTPLStockInventory WHERE FItemID = 1001")));
        }

        [Fact]
        public void PurchaseOrder_IsSentAndItsReceiptBooked()
        {
            PurchaseOrder(9305);
            Run(100, "QM0101", "1001,1002");
            Run(120, "QM0101", "9305|1");
            // The purchase line goes by barcode, not item code, as the goods upload does.
            Assert.Equal("6900000000011", (string)Warehouse(2)["purchase_orders"].Single(o => (string)o["code"] == "POORD9305")["lines"][0]["sku"]);
            // Sending moves the order's FTplStatus from 0 to 1.
            Assert.Equal(1, Convert.ToInt32(Scalar("SELECT FTplStatus FROM POOrder WHERE FInterID = 9305")));

            // Task 140 fetches the receipt. The gateway order becomes FULFILLED, the order is
            // flagged put-in, and an inbound stock bill (FTranType 1) is booked.
            Run(140, "QM0101", "9305");
            Assert.Equal("FULFILLED", (string)Warehouse(2)["purchase_orders"].Single(o => (string)o["code"] == "POORD9305")["status"]);
            Assert.Equal("Y", Scalar("SELECT FTplIsPutIn FROM POOrder WHERE FInterID = 9305"));
            // The booked bill is found through its explanation, which contains the purchase order
            // number.
            Assert.StartsWith("WIN", Convert.ToString(Scalar("SELECT FBillNo FROM ICStockBill WHERE FTranType = 1 AND FExplanation LIKE '%POORD9305%'")));
        }

        [Fact]
        public void BatchSailOrders_SendsTheDownloadedOrderByItsNumber_AndInterOpCancelsIt()
        {
            int fid = UploadedOrder();

            // Gateway orders are keyed by FUniqueCode, so that value links the two sides.
            string code = Convert.ToString(Scalar("SELECT FUniqueCode FROM IC_Web2ERPOrders WHERE FID = " + fid));
            Assert.Contains(Warehouse(2)["orders"], o => (string)o["erp_order"] == code);
            Assert.Equal(1, Convert.ToInt32(Scalar("SELECT FTplStatus FROM IC_Web2ERPOrdersEx WHERE FID = " + fid)));

            // FTplStatus goes from 0 to 1 on upload and to 2 on cancel, matching the gateway's
            // CANCELED status.
            Assert.Contains("成功", op.TPLSailOrderCancel(fid.ToString(), 5));
            Assert.Equal("CANCELED", (string)Warehouse(2)["orders"].Single(o => (string)o["erp_order"] == code)["status"]);
            Assert.Equal(2, Convert.ToInt32(Scalar("SELECT FTplStatus FROM IC_Web2ERPOrdersEx WHERE FID = " + fid)));
        }

        [Fact]
        public void VendorUpload_SendsTheVendorAndReportsAnUnknownOne()
        {
            // The supplier is an item of class 8; deleting by name and number first keeps reruns
            // to one row.
            Sql(@"DELETE FROM t_Supplier WHERE FName = '深圳供应商' DELETE FROM t_Item WHERE FItemClassID = 8 AND FNumber = 'GYS93'
INSERT INTO t_Item (FItemClassID, FNumber, FName, FDetail, FDeleted, FUnUsed) VALUES (8, 'GYS93', '深圳供应商', 1, 0, 0)");
            string vendor = Convert.ToString(Scalar("SELECT FItemID FROM t_Item WHERE FItemClassID = 8 AND FNumber = 'GYS93'"));
            // The t_Vendor row is cleared so FIsUpload below can only come from this run.
            Sql("DELETE FROM t_Vendor WHERE FVendorID = " + vendor + " INSERT INTO t_Supplier (FItemID, FName, FContact, FPhone, FAddress) VALUES (" + vendor + ", '深圳供应商', '王五', '0755-1234', '深圳')");

            // 99399 matches no supplier, so that run only logs its id with the not-found message;
            // the gateway receives just the real supplier.
            Run(150, "BS01", "99399");
            Run(150, "BS01", vendor);

            Assert.Contains("99399", Log("tpl-150"));
            Assert.Contains("供应商信息未找到", Log("tpl-150"));
            Assert.Equal("深圳供应商", (string)Warehouse(3)["vendors"].Single()["name"]);
            Assert.True(Convert.ToBoolean(Scalar("SELECT FIsUpload FROM t_Vendor WHERE FVendorID = " + vendor)));
        }

        [Fact]
        public void StockOutUpload_SendsTheSaleOrder_AndInterOpCancelsItAndThePurchaseOrder()
        {
            Run(100, "QM0101", "1001,1002");
            // The purchase order and the sales order share id 9303. Each InterOp cancel below is
            // given the same id and must report its own bill.
            PurchaseOrder(9303);
            Run(120, "QM0101", "9303|1");
            Sql(@"DELETE FROM SEOrderEntry WHERE FInterID = 9303 DELETE FROM SEOrder WHERE FInterID = 9303
INSERT INTO SEOrder (FInterID, FBillNo, FDate, FReceiverName, FMobile, FDeliveryAddress, FTplStatus) VALUES (9303, 'SEORD9303', '2026-01-05', '李四', '13900000000', '科技园2号', 0)
INSERT INTO SEOrderEntry (FInterID, FEntryID, FItemID, FQty, FPrice, FDate) VALUES (9303, 1, 1001, 3, 99, '2026-01-06')");

            Run(160, "QM0101", "9303|1");

            // Quantities are stored as strings in the gateway file, so 3 is compared as "3".
            Assert.Equal("3", (string)Warehouse(2)["stockouts"].Single(o => (string)o["code"] == "SEORD9303")["lines"][0]["qty"]);
            Assert.Equal(1, Convert.ToInt32(Scalar("SELECT FTplStatus FROM SEOrder WHERE FInterID = 9303")));

            Assert.Contains("POORD9303", op.CancelSiltPurOrder("9303"));
            Assert.Contains("SEORD9303", op.CancelSiltStockOutOrder("9303"));
            Assert.Equal("CANCELED", (string)Warehouse(2)["purchase_orders"].Single(o => (string)o["code"] == "POORD9303")["status"]);
            Assert.Equal("CANCELED", (string)Warehouse(2)["stockouts"].Single(o => (string)o["code"] == "SEORD9303")["status"]);
            Assert.Equal(2, Convert.ToInt32(Scalar("SELECT FTplStatus FROM POOrder WHERE FInterID = 9303")));
            Assert.Equal(2, Convert.ToInt32(Scalar("SELECT FTplStatus FROM SEOrder WHERE FInterID = 9303")));
        }

        [Fact]
        public void StockOutUpload_SendsASaleOrderWithoutAReceiverName()
        {
            Run(100, "QM0101", "1001,1002");
            Sql(@"DELETE FROM SEOrderEntry WHERE FInterID = 9306 DELETE FROM SEOrder WHERE FInterID = 9306
INSERT INTO SEOrder (FInterID, FBillNo, FDate, FMobile, FDeliveryAddress, FTplStatus) VALUES (9306, 'SEORD9306', '2026-01-05', '13900000000', '科技园2号', 0)
INSERT INTO SEOrderEntry (FInterID, FEntryID, FItemID, FQty, FPrice, FDate) VALUES (9306, 1, 1001, 2, 99, '2026-01-06')");

            Run(160, "QM0101", "9306|1");

            Assert.Contains(Warehouse(2)["stockouts"], o => (string)o["code"] == "SEORD9306");
            Assert.Equal(1, Convert.ToInt32(Scalar("SELECT FTplStatus FROM SEOrder WHERE FInterID = 9306")));
        }

        [Fact]
        public void UploadReturn_SendsEachLineWithItsQuantity_AndInterOpCancelsIt()
        {
            int fid = UploadedOrder();
            // Each order line gets a refund record for its full quantity with status 0.
            Sql(string.Format(@"DELETE FROM IC_TPLRefundRecord WHERE FID = {0}
INSERT INTO IC_TPLRefundRecord (FID, FEntryID, FNum, FStatus, FCreateDate) SELECT FID, FEntryID, FQuantity, 0, '2026-01-07' FROM IC_Web2ERPOrdersEntry WHERE FID = {0}", fid));
            // The line ids, comma-joined, become the return task's parameter.
            string entries = string.Join(",", MidData.ExecuteDt("SELECT FEntryID FROM IC_Web2ERPOrdersEntry WHERE FID = " + fid).AsEnumerable().Select(r => r[0].ToString()));

            Run(180, "QM0101", entries);

            JToken ret = Warehouse(2)["return_orders"].Single();
            // The quantities are sorted before comparing so the check does not depend on line
            // order; they must be 1 and 2, the two lines' quantities.
            Assert.Equal(new[] { "1", "2" }, ret["lines"].Select(l => (string)l["qty"]).OrderBy(q => q).ToArray());
            Assert.Equal(2, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM IC_Web2ERPOrdersEntry WHERE FTplReturnStatus = 1 AND FID = " + fid)));

            Assert.Contains("成功", op.CancelSiltReturnOrder(fid.ToString()));
            Assert.Equal("CANCELED", (string)Warehouse(2)["return_orders"].Single()["status"]);
            // Cancelling the return removes the order's refund records.
            Assert.Equal(0, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM IC_TPLRefundRecord WHERE FID = " + fid)));
        }

        [Fact]
        public void UploadReturn_SendsAReturnThatHasAReturnCarrier()
        {
            // The shop's carriers are downloaded before the return lines name carrier '500'.
            Assert.Equal("", op.DownLogisticsCompany("tb_shop1"));
            int fid = UploadedOrder();
            Sql(string.Format(@"UPDATE IC_Web2ERPOrdersEntry SET FReturnLogisticsCompany = '500', FReturnLogisticsOrder = '730000000001' WHERE FID = {0}
DELETE FROM IC_TPLRefundRecord WHERE FID = {0}
INSERT INTO IC_TPLRefundRecord (FID, FEntryID, FNum, FStatus, FCreateDate) SELECT FID, FEntryID, FQuantity, 0, '2026-01-07' FROM IC_Web2ERPOrdersEntry WHERE FID = {0}", fid));
            string entries = string.Join(",", MidData.ExecuteDt("SELECT FEntryID FROM IC_Web2ERPOrdersEntry WHERE FID = " + fid).AsEnumerable().Select(r => r[0].ToString()));

            Run(180, "QM0101", entries);

            // Both lines are sent in one return order even with a return carrier and tracking
            // number set.
            Assert.Equal(2, Assert.Single(Warehouse(2)["return_orders"])["lines"].Count());
            Assert.Equal(2, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM IC_Web2ERPOrdersEntry WHERE FTplReturnStatus = 1 AND FID = " + fid)));
        }

        [Fact]
        public void InterOpTransferUpload_SendsTheTransferToTheWarehouse()
        {
            Run(100, "QM0101", "1001,1002");
            // QM0101's stock id is used as the transfer's destination on the head and the line.
            int stock = Stock("QM0101");
            Sql(string.Format(@"DELETE FROM ic_RemoteTransferOrderEntry WHERE FID = 9314 DELETE FROM ic_RemoteTransferOrder WHERE FID = 9314
INSERT INTO ic_RemoteTransferOrder (FID, FbillNo, FDate, FDCStockID, FTplStatus) VALUES (9314, 'DB9314', '2026-01-05', {0}, 0)
INSERT INTO ic_RemoteTransferOrderEntry (FID, FEntryID, FIndex, FItemID, FOutQty, FDCStockID) VALUES (9314, 1, 1, 1001, 3, {0})", stock));

            // The transfer is uploaded through InterOp, not the task queue, and an empty return
            // means no error message.
            Assert.Equal("", op.TPLUploadTransferOrder("9314", 5));

            // The transfer arrives in the gateway's purchase_orders list under its bill number.
            Assert.Equal("3", (string)Warehouse(2)["purchase_orders"].Single(o => (string)o["code"] == "DB9314")["lines"][0]["qty"]);
            Assert.Equal(1, Convert.ToInt32(Scalar("SELECT FTplStatus FROM ic_RemoteTransferOrder WHERE FID = 9314")));
        }
    }
}
