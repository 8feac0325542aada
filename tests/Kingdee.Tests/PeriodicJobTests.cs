/*
 * Runs two background jobs against the local gateway process and checks what they sent. The
 * loan-data push must publish the seeded closed trade with the seller company and the stock item.
 * The message receiver must acknowledge the first message under the host's software code.
 */
using System;
using System.Linq;
using System.Threading;
using Kingdee.ECP.Bussiness;
using Kingdee.ECP.Bussiness.XiaoDai;
using Kingdee.ECP.SQLServerDAL;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Kingdee.Tests
{
    /// <summary>
    /// 订单100服务的定时作业（FrmMain 挂在 DownManager/计时器上的）：阿里小贷数据推送、金蝶服务器消息；
    /// 网关为本测试启动的订单100网关替身（LocalApi），账套为 SQL Server 替身。订单内码用 93xx。
    /// </summary>
    public class PeriodicJobTests : AccountDb
    {
        [Fact]
        public void XiaodaiPushSendsTheClosedTradesAndTheStock()
        {
            // 前天关闭的交易：第一次推送从关闭交易最早的修改日开始
            MidData.ExecuteSql(string.Format(@"DELETE FROM IC_Web2ERPOrdersEntry WHERE FID = 9301
DELETE FROM IC_Web2ERPOrders WHERE FID = 9301
DELETE FROM IC_SynchSetting WHERE FSettingName LIKE 'alipay%Time'
INSERT INTO IC_Web2ERPOrders (FID, FOrderID, FSiteOrderID, FWebshopID, FTransactionStatus, FSiteModifydate) VALUES (9301, 'WO9301', '9301', 'tb_shop1', 38194, '{0} 15:00:00')
INSERT INTO IC_Web2ERPOrdersEntry (FID, FIndex, FSiteOrderID, FOrderID, FItemID, FQuantity, FPrice) VALUES (9301, 1, '9301', 'WO9301', 1002, 1, 79)",
                DateTime.Today.AddDays(-2).ToString("yyyy-MM-dd")));
            using (var api = new LocalApi())
            {
                new AlipayXiaodaiHost().StartSend();
                // Each produced entry is flattened to "topic content" so that one substring check
                // covers both.
                var sent = JObject.Parse(api.Data)["produced"].Select(m => (string)m["topic"] + " " + (string)m["content"]).ToList();
                Assert.Contains(sent, m => m.StartsWith("alipay_xiaodai_Order ") && m.Contains("\"tid\":\"9301\"") && m.Contains("\"seller_company\":\"金蝶测试公司\""));
                Assert.Contains(sent, m => m.StartsWith("alipay_xiaodai_Item ") && m.Contains("\"num_iid\":\"WL001\""));
            }
        }

        [Fact]
        public void KingdeeMessagesAreAcknowledgedUnderTheHostsSoftwareCode()
        {
            using (var api = new LocalApi())
            {
                var message = new MessageBLL();
                message.init();
                message.RevMsg();
                Func<JToken> received = () => JObject.Parse(api.Data)["messages"][0]["received_by"];
                // RevMsg finishes in the background, so the test polls for up to 60 × 500 ms = 30
                // s until received_by is non-empty.
                for (int i = 0; i < 60 && !received().Any(); i++)
                    Thread.Sleep(500);
                // K3Host.xml 的 Base/SoftWareCode
                Assert.Equal(new[] { "KIS-20260101-0001" }, received().Select(c => (string)c));
            }
        }
    }
}
