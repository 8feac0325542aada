/*
 * Each test runs the upload inside NoDbGateway.Serve, which answers with the canned body it is
 * given and hands back the request the client posted. The test then checks the posted fields and
 * the message that comes back through the ref parameter.
 */
using System;
using System.Collections.Generic;
using Kingdee.ECP.Bussiness;
using Kingdee.ECP.Model;
using Kingdee.ECP.Resources;
using Kingdee.ECP.SQLServerDAL;
using Xunit;

namespace Kingdee.Tests
{
    /// <summary>
    /// 业务层的发货上传：OrderBLL（InterOp的线上发货）与TaskExecute（任务107）经OrderDispatcher/KOOrder → Order100客户端，
    /// 网关为127.0.0.1上的监听。没有账套数据库（写日志失败，LogLevel 3 时不抛出）。
    /// </summary>
    [Collection("MidData")]
    public class BusinessTests
    {
        /// <summary>
        /// A success body in the logistics_online_send_response shape. Both success tests reuse it,
        /// so only the refusal test supplies its own answer.
        /// </summary>
        private const string Shipped = @"{""logistics_online_send_response"":{""shipping"":{""is_success"":true}}}";

        /// <summary>
        /// One shop shared by all three tests. The task test also registers it under its WebshopID
        /// "shop1" in the dictionary it passes to Execute.
        /// </summary>
        private static readonly WebShopInfo Shop = new WebShopInfo { FID = 3, WebshopID = "shop1", WebShopType = ShopType.Tmall, AppKey = "login1", SessionKey = "sess-1" };

        [Fact]
        public void OnlineShipmentUpload_SendsTheWaybillThroughTheDispatcher()
        {
            string err = null;
            bool ok = false;

            // ok is set inside the lambda because the call must run while the gateway is
            // listening. Passing true with "O1,O2" is what puts is_split and sub_tid into the
            // posted form.
            var post = NoDbGateway.Serve(Shipped, () => ok = OrderBLL.UpdateWebOrderStatus(new TaskInfo(), Shop, "T100", "SF", "SF123", true, "O1,O2", ref err));

            // 成功时返回“OK:”加回写上传状态的SQL（按子单）
            Assert.True(ok);
            Assert.StartsWith("OK:", err);
            // O2 is the last child order in "O1,O2", so this shows the returned SQL covers more
            // than the first child.
            Assert.Contains("FUpLoadStatus=1 where FChildOrderID='O2'", err);
            Assert.Equal("logistics.online.send", post["method"]);
            Assert.Equal("T100", post["tid"]);
            Assert.Equal("SF", post["company_code"]);
            Assert.Equal("SF123", post["out_sid"]);
            // The bool split argument true arrives at the gateway as "1".
            Assert.Equal("1", post["is_split"]);
            Assert.Equal("O1,O2", post["sub_tid"]);
        }

        [Fact]
        public void OnlineShipmentUpload_GatewayRefusalComesBackAsTheMessage()
        {
            string err = null;

            // The expected message is the error's msg and sub_msg joined by one space: "Remote
            // service error" + " " + "订单状态不允许发货".
            NoDbGateway.Serve(@"{""error_response"":{""code"":15,""msg"":""Remote service error"",""sub_code"":""isv.logistics-offline-service-error:B04"",""sub_msg"":""订单状态不允许发货""}}",
                () => OrderBLL.UpdateWebOrderStatus(new TaskInfo(), Shop, "T100", "SF", "SF123", false, "", ref err));

            // 失败时消息不以“OK:”开头（LogisticsSendOrders据此判断）
            Assert.Equal("Remote service error 订单状态不允许发货", err);
        }

        [Fact]
        public void OnlineSendTask_UploadsTheShipmentOfItsParameter()
        {
            // TaskPara carries the order, company and waybill as JSON strings. Here issplit is
            // "false" and childorderids is empty, so this is an unsplit shipment.
            var task = new TaskInfo { TaskPara = @"{""strorderid"":""T200"",""strexpresscompanyid"":""ZTO"",""strexpressno"":""ZT9"",""childorderids"":"""",""issplit"":""false""}" };

            // WebOrderOnlienSend picks the shipment upload. The strorderid, strexpresscompanyid
            // and strexpressno values of TaskPara reappear as tid, company_code and out_sid.
            var post = NoDbGateway.Serve(Shipped, () => TaskExecute.Execute(task, Shop, StartSyncDataMode.WebOrderOnlienSend, new Dictionary<string, WebShopInfo> { { "shop1", Shop } }));

            Assert.Equal("logistics.online.send", post["method"]);
            Assert.Equal("T200", post["tid"]);
            Assert.Equal("ZTO", post["company_code"]);
            Assert.Equal("ZT9", post["out_sid"]);
        }
    }
}
