using System;
using System.Data;
using System.IO;
using System.Linq;
using Kingdee.ECP.Bussiness;
using Kingdee.ECP.Model;
using Kingdee.ECP.SQLServerDAL;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Kingdee.Tests
{
    /// <summary>
    /// 第三方仓储任务（TPLTaskFlow 100…180）：任务按 DownManager 的做法从队列读出（TaskDAL.GetTPLCanStartTask），经
    /// TaskExecute.TPLTaskToMakeKing/TPLExecute 走到分发器、转换器和订单100网关替身（sample.json 的奇门仓 tpl2、百世仓 tpl3，账套中为仓储账号 QM93、BS93）。
    /// 账套：两个仓储账号、各自的 ERP 仓库（"类型名.仓库代码"，简码为仓库代码）、物料 1001/1002 的仓储商品；单据内码用 93xx。
    /// </summary>
    public class TplTaskTests : AccountDb, IDisposable
    {
        private readonly LocalApi api;

        public TplTaskTests()
        {
            api = new LocalApi();
            Sql(@"DELETE FROM TPLTaskFlow
IF NOT EXISTS (SELECT 1 FROM IC_WebtplToStorage WHERE FWebtplID = 'QM93')
INSERT INTO IC_WebtplToStorage (FWebtplID, FWebtplName, FWebtplType, FStockID, FLoginName, FSessionKey, FUnUsed, FIsbad) VALUES ('QM93', '奇门仓', 5, 110, 'tpl2-login', 'tpl2-session', 0, 0)
IF NOT EXISTS (SELECT 1 FROM IC_WebtplToStorage WHERE FWebtplID = 'BS93')
INSERT INTO IC_WebtplToStorage (FWebtplID, FWebtplName, FWebtplType, FStockID, FLoginName, FSessionKey, FUnUsed, FIsbad) VALUES ('BS93', '百世仓', 3, 111, 'tpl3-login', 'tpl3-session', 0, 0)
IF NOT EXISTS (SELECT 1 FROM t_Stock WHERE FItemID = 110)
INSERT INTO t_Stock (FItemID, FNumber, FShortNumber, FName, FTypeID, FDeleted) VALUES (110, 'QIMEN.QM93', 'QM93', '奇门仓', 500, 0)
IF NOT EXISTS (SELECT 1 FROM t_Stock WHERE FItemID = 111)
INSERT INTO t_Stock (FItemID, FNumber, FShortNumber, FName, FTypeID, FDeleted) VALUES (111, 'BEST.BS93', 'BS93', '百世仓', 500, 0)
DELETE FROM IC_WebtplGoods WHERE FWebtplID IN ('QM93', 'BS93')
INSERT INTO IC_WebtplGoods (FItemID, FWebTplType, FWebtplID, FHasSync, FSerialOutbound) VALUES (1001, 5, 'QM93', 1, 0)
INSERT INTO IC_WebtplGoods (FItemID, FWebTplType, FWebtplID, FHasSync, FSerialOutbound) VALUES (1002, 5, 'QM93', 1, 0)
INSERT INTO IC_WebtplGoods (FItemID, FWebTplType, FWebtplID, FHasSync, FSerialOutbound) VALUES (1001, 3, 'BS93', 0, 0)");
        }

        public void Dispose()
        {
            api.Dispose();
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
            string taskId = "tpl-" + taskType + "-" + Guid.NewGuid().ToString("N");
            Sql(string.Format("INSERT INTO TPLTaskFlow (FTaskId, FTaskType, FWebtplID, FWebTpltype, FTaskName, FStatus, FRefreshTime) SELECT '{0}', {1}, FWebtplID, FWebtplType, '{2}', 0, GETDATE() FROM IC_WebtplToStorage WHERE FWebtplID = '{3}'", taskId, taskType, para, tplId));
            DataRow dr = TaskDAL.GetTPLCanStartTask().AsEnumerable().Single(r => r["FTaskId"].ToString() == taskId);
            var list = TPLDAL.GetWebTplToStorages();
            WebTPLInfo tpl = list.First(a => (int)a.FWebtplType == Convert.ToInt32(dr["FWebTplType"]) && a.FWebtplID == dr["fwebtplid"].ToString());
            var task = new TaskInfo(taskId) { TaskPara = Convert.ToString(dr["FTaskName"]) };
            Assert.NotEqual("", TaskExecute.TPLTaskToMakeKing(task, Convert.ToInt32(dr["FTaskType"])));
            TaskExecute.TPLExecute(task, tpl, task.TaskTPLType, list);
        }

        /// <summary>网关数据文件中登录名为 login 的仓库</summary>
        private JToken Warehouse(string login)
        {
            return JObject.Parse(api.Data)["tpls"].Single(t => (string)t["login_name"] == login);
        }

        private static string Log(string taskLike)
        {
            return string.Join("|", MidData.ExecuteDt("SELECT FLogDesc FROM IC_SynchTPLLog WHERE FTaskId LIKE '" + taskLike + "%'").AsEnumerable().Select(r => r[0].ToString()));
        }

        /// <summary>tb_shop1（发货人地址齐全）的网上订单 fid（唯一码同 fid），一行物料 1001 由仓库 stockId 发货，分录内码 fid*10+1</summary>
        private static void WebOrder(int fid, int stockId)
        {
            Sql(string.Format(@"DELETE FROM IC_Web2ERPOrdersEntry WHERE FID = {0} DELETE FROM IC_Web2ERPOrdersEx WHERE FID = {0} DELETE FROM IC_Web2ERPOrders WHERE FID = {0}
UPDATE IC_WebshopToStorage SET FSender = '店主', FSenderTelphone = '13700000000', FSendProvince = 1, FSendCity = 2, FSendDistrict = 3, FSendAddress = '文三路1号' WHERE FWebshopID = 'tb_shop1'
INSERT INTO IC_Web2ERPOrders (FID, FOrderID, FSiteOrderID, FUniqueCode, FWebshopID, FConsignee, FMobile, FDeliveryProvince, FDeliveryCity, FDeliveryDistrict, FDeliveryAddress, FOrderDate, FAmount)
VALUES ({0}, 'WO{0}', '{0}', {0}, 'tb_shop1', '张三', '13800000001', 1, 2, 3, '文一路1号', '2026-01-05', 99)
INSERT INTO IC_Web2ERPOrdersEx (FID, FTplStatus) VALUES ({0}, 0)
INSERT INTO IC_Web2ERPOrdersEntry (FID, FEntryID, FIndex, FSiteOrderID, FChildOrderID, FItemID, FQty, FStockID, FPrice) VALUES ({0}, {0}1, 1, '{0}', '{0}01', 1001, 2, {1}, 99)", fid, stockId));
        }

        /// <summary>采购订单 fid：物料 1001 数量 10</summary>
        private static void PurchaseOrder(int fid)
        {
            Sql(string.Format(@"DELETE FROM POOrderEntry WHERE FInterID = {0} DELETE FROM POOrder WHERE FInterID = {0}
INSERT INTO POOrder (FInterID, FBillNo, FDate, FSupplyID, FEmpID, FTplStatus, FExchangeRate) VALUES ({0}, 'POORD{0}', '2026-01-05', 0, 1, 0, 1)
INSERT INTO POOrderEntry (FInterID, FEntryID, FItemID, FQty, FPrice, FDate) VALUES ({0}, 1, 1001, 10, 20, '2026-01-08')", fid));
        }

        [Fact]
        public void UploadItems_MarksTheGoodsSynced()
        {
            Run(100, "BS93", "1001");

            Assert.Equal("1001", (string)Warehouse("tpl3-login")["goods"][0]["code"]);
            Assert.True(Convert.ToBoolean(Scalar("SELECT FHasSync FROM IC_WebtplGoods WHERE FWebtplID = 'BS93' AND FItemID = 1001")));
        }

        [Fact]
        public void InventoryQuery_SavesTheWarehouseStock()
        {
            Run(110, "QM93", "");

            Assert.Equal(30m, Convert.ToDecimal(Scalar("SELECT FStockNum FROM IC_WEBTPLStockInventory WHERE FWebtplID = 'QM93' AND FItemID = 1001")));
        }
        [Fact]
        public void UploadPurchaseOrder_SendsItToTheWarehouse()
        {
            PurchaseOrder(9301);

            Run(120, "QM93", "9301|1");

            JToken po = Warehouse("tpl2-login")["purchase_orders"].Single(o => (string)o["code"] == "POORD9301");
            Assert.Equal("6900000000011", (string)po["lines"][0]["sku"]);
            Assert.Equal(1, Convert.ToInt32(Scalar("SELECT FTplStatus FROM POOrder WHERE FInterID = 9301")));
        }

        [Fact]
        public void PurchaseOrderQuery_BooksTheReceipt()
        {
            PurchaseOrder(9305);
            Run(120, "QM93", "9305|1");

            Run(140, "QM93", "9305");

            Assert.Equal("FULFILLED", (string)Warehouse("tpl2-login")["purchase_orders"].Single(o => (string)o["code"] == "POORD9305")["status"]);
            Assert.Equal("Y", Scalar("SELECT FTplIsPutIn FROM POOrder WHERE FInterID = 9305"));
            Assert.StartsWith("WIN", Convert.ToString(Scalar("SELECT FBillNo FROM ICStockBill WHERE FTranType = 1 AND FExplanation LIKE '%POORD9305%'")));
        }

        [Fact]
        public void BatchSailOrders_SendsTheOrderToItsWarehouse()
        {
            WebOrder(9302, 110);

            Run(130, "QM93", "9302");

            Assert.Contains(Warehouse("tpl2-login")["orders"], o => (string)o["erp_order"] == "9302");
            Assert.Equal(1, Convert.ToInt32(Scalar("SELECT FTplStatus FROM IC_Web2ERPOrdersEx WHERE FID = 9302")));
        }

        [Fact]
        public void VendorUpload_SendsTheVendorAndReportsAnUnknownOne()
        {
            Sql(@"DELETE FROM t_Vendor WHERE FVendorID IN (9306, 9399) DELETE FROM t_Supplier WHERE FItemID = 9306 DELETE FROM t_Item WHERE FItemID = 9306
INSERT INTO t_Item (FItemID, FItemClassID, FNumber, FName, FDetail, FDeleted, FUnUsed) VALUES (9306, 8, 'GYS9306', '深圳供应商', 1, 0, 0)
INSERT INTO t_Supplier (FItemID, FName, FContact, FPhone, FAddress) VALUES (9306, '深圳供应商', '王五', '0755-1234', '深圳')");

            Run(150, "BS93", "9399");
            Run(150, "BS93", "9306");

            Assert.Contains("9399", Log("tpl-150"));
            Assert.Contains("供应商信息未找到", Log("tpl-150"));
            Assert.Equal("深圳供应商", (string)Warehouse("tpl3-login")["vendors"].Single()["name"]);
            Assert.True(Convert.ToBoolean(Scalar("SELECT FIsUpload FROM t_Vendor WHERE FVendorID = 9306")));
        }

        [Fact]
        public void StockOutUpload_SendsTheSaleOrder()
        {
            Sql(@"DELETE FROM SEOrderEntry WHERE FInterID = 9303 DELETE FROM SEOrder WHERE FInterID = 9303
INSERT INTO SEOrder (FInterID, FBillNo, FDate, FReceiverName, FMobile, FDeliveryAddress, FTplStatus) VALUES (9303, 'SEORD9303', '2026-01-05', '李四', '13900000000', '科技园2号', 0)
INSERT INTO SEOrderEntry (FInterID, FEntryID, FItemID, FQty, FPrice, FDate) VALUES (9303, 1, 1001, 3, 99, '2026-01-06')");

            Run(160, "QM93", "9303|1");

            Assert.Equal("3", (string)Warehouse("tpl2-login")["stockouts"].Single(o => (string)o["code"] == "SEORD9303")["lines"][0]["qty"]);
            Assert.Equal(1, Convert.ToInt32(Scalar("SELECT FTplStatus FROM SEOrder WHERE FInterID = 9303")));
        }

        [Fact]
        public void UploadReturn_SendsTheReturnOrder()
        {
            WebOrder(9304, 110);
            Sql(@"UPDATE IC_Web2ERPOrdersEx SET FTplOrderID = 'QM-9304', FTplStatus = 1 WHERE FID = 9304
DELETE FROM IC_TPLRefundRecord WHERE FID = 9304
INSERT INTO IC_TPLRefundRecord (FID, FEntryID, FNum, FStatus, FCreateDate) VALUES (9304, 93041, 1, 0, '2026-01-07')");

            Run(180, "QM93", "93041");

            Assert.Contains(Warehouse("tpl2-login")["return_orders"], o => (string)o["code"] == "WO9304");
            Assert.Equal(1, Convert.ToInt32(Scalar("SELECT FTplReturnStatus FROM IC_Web2ERPOrdersEntry WHERE FID = 9304")));
        }
    }
}
