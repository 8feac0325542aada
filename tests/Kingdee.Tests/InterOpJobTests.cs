/*
 * Drives the host-facing job methods end to end. Each test seeds account tables with SQL through
 * MidData and starts a LocalApi so the account's gateway settings point at a local port. It then
 * calls one InterOp method and reads either the gateway's data file or the account tables to see
 * what was written. Success is an empty string or an "OK:" prefix, and any other text is the
 * failure message. Dispose puts back the static MidData.PropString captured when the instance was
 * built; xUnit builds a new instance for every test, so a value left by one test does not reach
 * the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.ECP.InterOpFromVB;
using Kingdee.ECP.SQLServerDAL;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Kingdee.Tests
{
    /// <summary>
    /// 宿主（VB6/KIS客户端）经 013 InterOp 调用的业务层作业：先 InitConn(账套连接串)，再调各方法；
    /// 接口为本测试启动的订单100网关替身或测试内的 HttpListener（LocalApi），账套为 SQL Server 替身。
    /// 各测试的订单内码用 92xx。
    /// </summary>
    public class InterOpJobTests : AccountDb, IDisposable
    {
        private readonly InterOp op = new InterOp();
        private readonly string props = MidData.PropString;

        public InterOpJobTests()
        {
            // InitConn returns an empty string on success; the connection string comes from
            // KINGDEE_TEST_DB, so the suite needs that variable to reach the account database.
            Assert.Equal("", op.InitConn(Environment.GetEnvironmentVariable("KINGDEE_TEST_DB")));
        }

        public void Dispose()
        {
            MidData.PropString = props;
        }

        /// <summary>
        /// Thin wrappers over MidData, through which all seeding and checking in this class goes.
        /// </summary>
        private static void Sql(string sql)
        {
            MidData.ExecuteSql(sql);
        }

        private static object Scalar(string sql)
        {
            return MidData.ExecuteScalar(sql);
        }

        /// <summary>tb_shop1 的一张ERP订单（收货地址：广东省深圳市南山区），网上订单号 tid 的唯一一张</summary>
        private static void Order(int fid, string tid, int logisticsId, string waybill)
        {
            // Deleting by both site order id and FID first means a rerun, or another test reusing
            // a tid such as 1001, leaves only this order for the tid. The header and its single
            // entry share FID, and the child order id is the tid plus "01", e.g. tid 1001 gives
            // 100101.
            Sql(string.Format(@"DELETE FROM IC_Web2ERPOrdersEntry WHERE FSiteOrderID = '{1}' OR FID = {0}
DELETE FROM IC_Web2ERPOrders WHERE FSiteOrderID = '{1}' OR FID = {0}
INSERT INTO IC_Web2ERPOrders (FID, FOrderID, FSiteOrderID, FWebshopID, FLogisticsID, FLogisticsOrder, FConsignee, FMobile, FDeliveryProvince, FDeliveryCity, FDeliveryAddress, FWeight, FAmount)
VALUES ({0}, 'WO{0}', '{1}', 'tb_shop1', {2}, '{3}', '张三', '13800000001', 440000, 440300, '科技园1号', 1, 99)
INSERT INTO IC_Web2ERPOrdersEntry (FID, FIndex, FSiteOrderID, FChildOrderID, FItemID, FQty, FStockID) VALUES ({0}, 1, '{1}', '{1}01', 1001, 1, 100)", fid, tid, logisticsId, waybill));
        }

        /// <summary>一家物流公司（IC_Logistics，内码自增），返回其内码</summary>
        private static int Logistics(string columns, string values)
        {
            // FItemID is assigned by the database, so the new row's id is read back as the largest
            // one; this assumes no other insert into IC_Logistics happens in between.
            Sql(string.Format("INSERT INTO IC_Logistics ({0}) VALUES ({1})", columns, values));
            return Convert.ToInt32(Scalar("SELECT MAX(FItemID) FROM IC_Logistics"));
        }

        [Fact]
        public void Connection_TestsTheShopOfTheAccount()
        {
            // An empty result means the shop exists in the account; an unknown shop id returns the
            // login-failure text instead of throwing.
            Assert.Equal("", op.TestConnect("tb_shop1", "", "", ""));
            Assert.Equal("登录失败", op.TestConnect("no_shop", "", "", ""));
        }

        [Fact]
        public void OfflineShipment_ShipsTheTradeAtTheGateway()
        {
            using (var api = new LocalApi())
            {
                // The call itself only reports an OK: prefix, so the effect is checked in the
                // gateway data: the trade must reach the buyer-confirmation status with the
                // waybill on its first line item.
                Assert.StartsWith("OK:", op.UpdateWebOrderOfflineStatus("tb_shop1", "1001", "ZTO", "700000009201", false, "", 9201, ""));

                var trade = JObject.Parse(api.Data).SelectToken("shops[0].trades[?(@.tid == '1001')]");
                Assert.Equal("TRADE_WAIT_BUYER_CONFIRM_GOODS", (string)trade["status"]);
                Assert.Equal("700000009201", (string)trade.SelectToken("orders[0].invoice_no"));
            }
        }

        [Fact]
        public void RefundAgree_AgreesAtTheGatewayAndRecordsIt()
        {
            using (var api = new LocalApi())
            {
                // The refund row is seeded directly, and DoRefund is keyed by its FID rather than
                // by the refund code.
                Sql("INSERT INTO IC_RefundInfo (FRefundCode, FSiteOrderID, FChildOrderID, FWebShopID, FRefundAmount, FNum) VALUES ('5001', '1002', '100201', 'tb_shop1', 79, 1)");
                object fid = Scalar("SELECT FID FROM IC_RefundInfo WHERE FRefundCode = '5001'");

                string result = op.DoRefund("tb_shop1", fid.ToString(), "123456", "同意退款", "001");

                // Besides the OK: prefix, the gateway refund and the local refund row must both
                // become SUCCESS, and the record's FRecorder must be the last argument, 001.
                Assert.StartsWith("OK:", result);
                Assert.Equal("SUCCESS", (string)JObject.Parse(api.Data).SelectToken("shops[0].refunds[0].status"));
                Assert.Equal("SUCCESS", Scalar("SELECT FRefundStatus FROM IC_RefundInfo WHERE FRefundCode = '5001'"));
                Assert.Equal("001", Scalar("SELECT FRecorder FROM IC_RefundRecord WHERE FRemark = '同意退款'"));
                // 退款后重新下载该订单（任务1101）
                Assert.Equal(1, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM TaskFlow WHERE FTaskType = 1101 AND FTaskName = '1002'")));
            }
        }

        [Fact]
        public void RefundRefuse_RefusesAtTheGatewayAndRecordsIt()
        {
            using (var api = new LocalApi())
            {
                // MAX(FID) picks the row just inserted, since the agree test also inserts refund
                // code 5001 and leaves it in place.
                Sql("INSERT INTO IC_RefundInfo (FRefundCode, FSiteOrderID, FWebShopID) VALUES ('5001', '1002', 'tb_shop1')");
                object fid = Scalar("SELECT MAX(FID) FROM IC_RefundInfo WHERE FRefundCode = '5001'");

                // Refusal returns a full sentence built from the trade id and the refund code
                // instead of OK:, so the exact text is asserted.
                Assert.Equal("网上订单【1002】退款单号【5001】拒绝退款成功", op.DoRefundSingle("tb_shop1", fid.ToString(), "5001", "拒绝", "已发货", "", "001", false));

                Assert.Equal("SELLER_REFUSE_BUYER", (string)JObject.Parse(api.Data).SelectToken("shops[0].refunds[0].status"));
                Assert.Equal("SELLER_REFUSE_BUYER", Scalar("SELECT FRefundStatus FROM IC_RefundInfo WHERE FID = " + fid));
            }
        }

        [Fact]
        public void TradeMemo_WritesTheWaybillIntoTheSellerMemo()
        {
            using (var api = new LocalApi())
            {
                // The carrier name becomes the memo prefix: name, a colon, then the order's
                // waybill, giving 顺丰速运:SF9202 here.
                int logistics = Logistics("FNumber, FName", "'SF', '顺丰速运'");
                Order(9202, "1001", logistics, "SF9202");

                // UpdateTradeMemo takes a comma-terminated list of order FIDs.
                Assert.Equal("", op.UpdateTradeMemo("9202,"));

                Assert.Equal("顺丰速运:SF9202", (string)JObject.Parse(api.Data).SelectToken("shops[0].trades[?(@.tid == '1001')].seller_memo"));
            }
        }

        [Fact]
        public void LogisticsCompanies_AreSavedFromTheGateway()
        {
            using (new LocalApi())
            {
                Assert.Equal("", op.DownLogisticsCompany("tb_shop1"));

                // The saved row must carry the gateway's name for that number together with its
                // company id.
                Assert.Equal("中通快递", Scalar("SELECT FName FROM IC_Logistics WHERE FNumber = 'ZTO' AND FLogiCompanyID = 500"));
            }
        }

        [Fact]
        public void Kuaidi100Trace_SavesTheStepsAndState()
        {
            using (var api = new LocalApi())
            {
                // The trace service URL lives in t_SystemProfile, so it is pointed at the local
                // /kuaidi100 path and restored when the LocalApi is disposed.
                api.Set("t_SystemProfile", "FValue", "FKey = 'Kuaidi100URL'", api.Url("/kuaidi100"));
                int logistics = Logistics("FNumber, FName", "'SF9203', '顺丰速运'");
                // This row maps the order's carrier number SF9203 to the code used for the trace
                // service.
                Sql("INSERT INTO IC_Kuaidi100Logistics (FNumber, FKDNumber) VALUES ('SF9203', 'shunfeng')");
                Order(9203, "1002", logistics, "444000000000");

                Assert.Equal("", op.GetLogisticsTraceInfo("9203"));

                // Two trace steps must be stored under the order FID, and the order extension row
                // must hold logistics state 3.
                Assert.Equal(2, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM IC_LogisticsTraceInfo WHERE FID = 9203")));
                Assert.Equal(3, Convert.ToInt32(Scalar("SELECT FLogisticsState FROM IC_Web2ERPOrdersEx WHERE FID = 9203")));
            }
        }

        [Fact]
        public void SfWaybill_GetsTheMailNumberFromSf()
        {
            using (var api = new LocalApi())
            {
                // The shop's warehouse row gets a sender province, city and street, and the
                // carrier row also gets account, password, pay method and express type columns.
                api.Set("t_SystemProfile", "FValue", "FKey = 'SFExpressURL'", api.Url("/sf"));
                api.Set("IC_WebshopToStorage", "FSendProvince", "FWebshopID = 'tb_shop1'", "440000");
                api.Set("IC_WebshopToStorage", "FSendCity", "FWebshopID = 'tb_shop1'", "440300");
                api.Set("IC_WebshopToStorage", "FSendAddress", "FWebshopID = 'tb_shop1'", "科技园2号");
                int logistics = Logistics("FNumber, FName, FBigAccountDataId, FBigAccountDataPassWord, FPayMethod, FExpressType", "'SF', '顺丰速运', 'KD0001', 'sf-checkword', '1', '2'");
                // The order starts with an empty waybill, so a non-empty FLogisticsOrder
                // afterwards shows the number came back.
                Order(9204, "9204", logistics, "");

                Assert.Equal("", op.GetSfexpressLogisticsOrder("9204"));

                Assert.Equal("444000000001", Scalar("SELECT FLogisticsOrder FROM IC_Web2ERPOrders WHERE FID = 9204"));
            }
        }

        [Fact]
        public void ZtoMark_IsSavedForTheOrder()
        {
            using (var api = new LocalApi())
            {
                // This is the same setup pattern as the SF test but without a street address; the
                // mark for the order ends up in IC_LogisticsExpressOrder.
                api.Set("t_SystemProfile", "FValue", "FKey = 'ZTOURL'", api.Url("/zto"));
                api.Set("IC_WebshopToStorage", "FSendProvince", "FWebshopID = 'tb_shop1'", "440000");
                api.Set("IC_WebshopToStorage", "FSendCity", "FWebshopID = 'tb_shop1'", "440300");
                int logistics = Logistics("FNumber, FName", "'ZTO', '中通快递'");
                Order(9205, "9205", logistics, "");

                Assert.Equal("", op.GetZTOOrderMarke("9205"));

                Assert.Equal("深圳 010-南山", Scalar("SELECT FOrderMarke FROM IC_LogisticsExpressOrder WHERE FID = 9205"));
            }
        }

        [Fact]
        public void ExpressTrace_ComesBackFromTheGateway()
        {
            using (new LocalApi())
            {
                // No order is seeded: trade 1002 comes from the gateway data, and the result is a
                // text block whose waybill line and dated step line are matched by substring.
                string trace = op.GetExpressTraceInfo("tb_shop1", "", "", "", "1002", "金蝶测试店");

                Assert.Contains("【物流单号】444000000000", trace);
                Assert.Contains("2024-05-04 15:00:00   已签收", trace);
            }
        }

        [Fact]
        public void CaiNiaoWaybills_OldAndNewSaveTheWaybillCode_TheNewOneIsCancelled()
        {
            using (var api = new LocalApi())
            {
                // Both waybill calls share one carrier row; IF NOT EXISTS keeps a single sender
                // address row across reruns.
                int logistics = Logistics("FNumber, FName, FHelpCode", "'ZTO', '中通快递', 'ZTO'");
                Sql("IF NOT EXISTS (SELECT 1 FROM IC_SellerAddress) INSERT INTO IC_SellerAddress (FContactName, FProvince, FCity, FAddr) VALUES ('李发货', '广东省', '深圳市', '科技园2号')");
                Order(9206, "9206", logistics, "");
                Order(9207, "9207", logistics, "");

                // The old call is keyed by the ERP order number WO9206 and the new one by FID
                // 9207, and each gets its own code, checked in IC_Web2ERPOrders and
                // IC_TradeOrderInfo respectively.
                Assert.Equal("", op.WayBillGet("WO9206"));
                Assert.Equal("", op.NewWayBillGet("9207"));

                Assert.Equal("730000000001", Scalar("SELECT FLogisticsOrder FROM IC_Web2ERPOrders WHERE FID = 9206"));
                Assert.Equal("300-01", Scalar("SELECT Fshort_address FROM IC_TradeOrderInfo WHERE Fwaybill_code = '730000000002'"));
                // 新版面单的取消按IC_TradeOrderInfo找到面单
                Assert.Equal("", op.NewWayBillCancel("9207"));
                // Cancelling clears the order's waybill to an empty string and marks the gateway
                // waybill for WO9207 as cancelled.
                Assert.Equal("", Scalar("SELECT FLogisticsOrder FROM IC_Web2ERPOrders WHERE FID = 9207"));
                Assert.Equal("CANCELLED", (string)JObject.Parse(api.Data).SelectToken("cainiao.waybills[?(@.order_id == 'WO9207')].status"));
            }
        }

        [Fact]
        public void JdEtmsWaybill_SavesTheDeliveryIds()
        {
            using (new LocalApi())
            {
                Sql("INSERT INTO IC_WebshopToStorage (FWebshopID, FWebshopName, FLoginName, FSessionKey, FWebShopType, FAssignDelivery, FUnUsed) VALUES ('jd_shop1', '京东测试店', 'jd-appkey', 'jd-session', 2, 1, 0)");
                int logistics = Logistics("FNumber, FName", "'JD', '京东物流'");
                Order(9208, "9208", logistics, "");

                // With customer code 010K0001 the call returns empty; 010K9999 returns a text
                // naming that code, and the waybill from the first call stays on the order.
                Assert.Equal("", op.EtmsWayBillCodeGet("9208", "010K0001"));
                Assert.Contains("010K9999", op.EtmsWayBillCodeGet("9208", "010K9999"));

                Assert.Equal("JD0000000001", Scalar("SELECT FLogisticsOrder FROM IC_Web2ERPOrders WHERE FID = 9208"));
            }
        }

        [Fact]
        public void FreshFood_CreatedWaybillIsSavedAndShipped()
        {
            using (var api = new LocalApi())
            {
                int logistics = Logistics("FNumber, FName", "'YXSR-LL', '生鲜配送'");
                Order(9209, "1001", logistics, "");

                // The waybill number is checked only after both the create and the get calls, and
                // is then sent by the online shipment for trade 1001.
                Assert.Equal("", op.CreateShengXianLogisticsOrder("9209"));
                Assert.Equal("", op.GetShengXianLogisticsOrder("9209"));
                Assert.Equal("660000000001", Scalar("SELECT FLogisticsOrder FROM IC_Web2ERPOrders WHERE FID = 9209"));

                Assert.Equal("", op.UpdateWebOrderStatus("tb_shop1", "1001", "YXSR-LL", "660000000001", false, "", 9209, ""));
                Assert.Equal("660000000001", (string)JObject.Parse(api.Data).SelectToken("shops[0].trades[?(@.tid == '1001')].orders[0].invoice_no"));
            }
        }

        [Fact]
        public void HomeInstallation_SavesTheProvidersAndShipsWithThem()
        {
            using (var api = new LocalApi())
            {
                // The order starts with logistics id 0 and gets a carrier only after the providers
                // are downloaded and saved.
                Order(9210, "1001", 0, "");
                Sql("UPDATE IC_Web2ERPOrders SET FIs_jzservice_order = 'Y' WHERE FID = 9210");

                Assert.Equal("", op.Getjzservice("9210"));

                Assert.Equal("深圳安装服务商", Scalar("SELECT FTpName FROM IC_OrderJzserviceInfo WHERE FID = 9210"));
                Assert.Equal("深圳家装物流", Scalar("SELECT FTpName FROM IC_OrderJzserviceLogInfo WHERE FID = 9210"));
                // 服务商作为物流公司保存（自增内码），订单指向它后按家装发货
                Sql("UPDATE IC_Web2ERPOrders SET FLogisticsID = (SELECT FItemID FROM IC_Logistics WHERE FNumber = 'WL01') WHERE FID = 9210");
                Sql("INSERT INTO IC_Web2ERPOrdersEx (FID, FTpCode) VALUES (9210, 'AZ01')");
                // With the last argument "Y" the shipment returns exactly OK:, and the partner
                // seeded as FTpCode AZ01 must appear as jz_consign.ins_partner.
                Assert.Equal("OK:", op.UpdateWebOrderOfflineStatus("tb_shop1", "1001", "WL01", "JZ9210", false, "", 9210, "Y"));
                Assert.Equal("AZ01", (string)JObject.Parse(api.Data).SelectToken("shops[0].trades[?(@.tid == '1001')].jz_consign.ins_partner"));
            }
        }

        [Fact]
        public void CloudVip_TakesTheCompanyNameAndThePoints()
        {
            using (var api = new LocalApi())
            {
                // The member's 120 points are seeded here and must reappear in IC_SyncVIPPoints
                // after UpdateVIPPoints; uploadCrmBase is checked through the company name in the
                // gateway data.
                Sql("INSERT INTO ICVIP (FMobile, FPoint) VALUES ('13800000001', 120)");

                Assert.Equal("", op.uploadCrmBase());
                Assert.Equal("", op.UpdateVIPPoints("13800000001"));

                Assert.Equal("金蝶测试公司", (string)JObject.Parse(api.Data).SelectToken("crm.shop_info.company_name"));
                Assert.Equal(120m, Convert.ToDecimal(Scalar("SELECT FAvailablePoints FROM IC_SyncVIPPoints WHERE FMobile = '13800000001'")));
            }
        }
    }
}
