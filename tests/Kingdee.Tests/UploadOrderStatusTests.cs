/*
 * Runs one queued order-status upload through MainForm.UploadTasks against the gateway that
 * LocalApi starts. It then checks the trade at the gateway and the status columns written back.
 * The seed creates a shop, a carrier, an order with two child lines, and the task row. That row's
 * FIDTableName and FpaTableName name the two per-task tables created in the same batch.
 */
using Kingdee.ECP.SQLServerDAL;
using Kingdee.UploadOrderStatus;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Kingdee.Tests
{
    /// <summary>
    /// 订单状态上传（028）：排队的上传任务经MainForm的上传流程（UploadUtility → OrderBLL.LogisticsBatchSendOrders）
    /// 送到Order100网关替身（本测试启动，sample.json的副本），网店订单已发货，任务完成。
    /// </summary>
    public class UploadOrderStatusTests : AccountDb
    {
        /// <summary>
        /// The seed runs as one batch. The task row names t_UpFID_9001, which lists order 9001 with
        /// FStatus defaulting to 0, and t_UpPara_9001, which starts empty.
        /// </summary>
        private const string Seed = @"
INSERT INTO IC_WebshopToStorage (FWebshopID, FWebshopName, FLoginName, FSessionKey, FWebShopType) VALUES ('up_shop1', '上传测试店', 'shop1-appkey', 'shop1-session', 1)
INSERT INTO IC_Logistics (FItemID, FNumber, FRegMailNO) VALUES (9001, 'SF', '')
INSERT INTO IC_Trade (FTID, FWebshopID) VALUES (1001, 'up_shop1')
INSERT INTO IC_Web2ERPOrders (FID, FOrderID, FSiteOrderID, FWebshopID, FLogisticsID, FLogisticsOrder, FTransactionStatus, FUpLoadStatus) VALUES (9001, 'XSD9001', '1001', 'up_shop1', 9001, 'SF1234567890', 38192, 0)
INSERT INTO IC_Web2ERPOrdersEntry (FID, FIndex, FSiteOrderID, FChildOrderID, FIsFree, FUpLoadStatus) VALUES (9001, 1, '1001', '100101', 0, 0)
INSERT INTO IC_Web2ERPOrdersEntry (FID, FIndex, FSiteOrderID, FChildOrderID, FIsFree, FUpLoadStatus) VALUES (9001, 2, '1001', '100102', 0, 0)
CREATE TABLE t_UpFID_9001 (FID int, FStatus int DEFAULT 0)
INSERT INTO t_UpFID_9001 (FID) VALUES (9001)
CREATE TABLE t_UpPara_9001 (FRowid int IDENTITY(1,1), FTaskID nvarchar(50), FSiteOrderID nvarchar(255), FChildIDs nvarchar(255), FIsSplit bit,
    FWebshopID nvarchar(50), FLogisticsNumber nvarchar(255), FLogisticsOrder nvarchar(255), FOrderID nvarchar(255), FID int, FUpStatus int, FError nvarchar(2000))
INSERT INTO IC_UploadWebOrderTaskFlow (FTaskID, FCreateDate, FUserName, FIP, FUptype, FUpStatus, FAccount, Facct, FIDTableName, FpaTableName)
    VALUES ('UP9001', getdate(), 'administrator', '127.0.0.1', 2, 0, 1, 'AIS20260101', 't_UpFID_9001', 't_UpPara_9001')";

        [Fact]
        public void QueuedTask_ShipsTheTradeAtTheGatewayAndFinishes()
        {
            // The gateway is started before seeding and disposed only after its data has been
            // read.
            using (var api = new LocalApi())
            {
                MidData.ExecuteSql(Seed);
                // These static values are set to the user and IP recorded on the seeded task row.
                UploadUtility.userName = "administrator";
                UploadUtility.IP = "127.0.0.1";

                using (var form = new MainForm())
                    form.UploadTasks();

                // The JSONPath filter picks the trade whose tid is '1001' in the first shop.
                var trade = JObject.Parse(api.Data).SelectToken("shops[0].trades[?(@.tid == '1001')]");
                Assert.Equal("TRADE_WAIT_BUYER_CONFIRM_GOODS", (string)trade["status"]);
                // The tracking number on the gateway is the order's FLogisticsOrder.
                Assert.Equal("SF1234567890", (string)trade.SelectToken("orders[0].invoice_no"));
                // Both the task and the order are marked 1 once the upload finishes.
                Assert.Equal(1, System.Convert.ToInt32(MidData.ExecuteScalar("SELECT FUpStatus FROM IC_UploadWebOrderTaskFlow WHERE FTaskID = 'UP9001'")));
                Assert.Equal(1, System.Convert.ToInt32(MidData.ExecuteScalar("SELECT FUpLoadStatus FROM IC_Web2ERPOrders WHERE FID = 9001")));
            }
        }
    }
}
