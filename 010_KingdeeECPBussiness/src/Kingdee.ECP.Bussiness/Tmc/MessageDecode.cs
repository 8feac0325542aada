/*
 * Routes incoming TMC messages to per-seller handling by topic, and downloads queued trade ids in
 * batches on a background thread. DecodeMsg finds the shop whose SellerAccount equals the
 * message's UserNick. Trade topics only add the tid to that shop's queue in tradeList. Refund,
 * item and CRM topics are handled at once. StartProccess starts a loop that runs the supplied
 * action, drains each shop's queue and downloads those orders. Close sets a flag that the loop
 * checks, and empties the queues; tradeList is shared between DecodeMsg callers and the loop.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Kingdee.ECP.SQLServerDAL;
using Kingdee.ECP.Model;
using Newtonsoft.Json;
using Kingdee.ECP.Bussiness.Goods;
using Newtonsoft.Json.Linq;
using Kingdee.ECP.Resources;
using Kingdee.ECP.LogFactory;

namespace Kingdee.ECP.Bussiness.Tmc
{
    public sealed class MessageDecode
    {
        private readonly Dictionary<string, WebShopInfo> shopList;
        private readonly TaskInfo task;
        /// <summary>
        /// May be null; it is called with the nick of a seller that is not in shopList.
        /// </summary>
        private Action<string> deleteTMC;
        /// <summary>
        /// Topics are matched by exact string with Contains; a topic in none of these arrays falls
        /// through to the final return true.
        /// </summary>
        private string[] tradeType = new string[] {"taobao_trade_TradeCreate", "taobao_trade_TradeModifyFee", "taobao_trade_TradeCloseAndModifyDetailOrder",
        "taobao_trade_TradeClose", "taobao_trade_TradeBuyerPay", "taobao_trade_TradeSellerShip","taobao_trade_TradePartlyConfirmPay", "taobao_trade_TradeSuccess","taobao_trade_TradeMemoModified","taobao_trade_TradePartlySellerShip" };
        private string[] tradeChanged = new string[] { "taobao_trade_TradeLogisticsAddressChanged", "taobao_trade_TradeChanged" };
        private string[] refundType = new string[] { "taobao_refund_RefundCreated", "taobao_refund_RefundSellerAgreeAgreement", "taobao_refund_RefundSellerRefuseAgreement", "taobao_refund_RefundBuyerModifyAgreement","taobao_refund_RefundBuyerReturnGoods","taobao_refund_RefundClosed","taobao_refund_RefundSuccess"};
        private string[] tmallrefundType = new string[] { "tmall_refund_RefundCreate", "tmall_refund_RefundClosed", "tmall_refund_RefundModified",
        "tmall_refund_RefundSellerAgreeReturn","tmall_refund_RefundSellerRefuse","tmall_refund_RefundSucceed","tmall_refund_ReturnBuyerReturnGoods","tmall_refund_ReturnCreated","tmall_refund_ReturnModified","tmall_refund_ReturnConfirmSucceed","tmall_refund_ReturnConfirmFailed" };
        private string[] itemType = new string[] { "taobao_item_ItemUpshelf", "taobao_item_ItemDownshelf", "taobao_item_ItemDelete" };
        private string[] tmallmeicrmType = new string[] {"tmall_mei_PointChange" };
        /// <summary>
        /// Keyed by the WebShopInfo instances taken from shopList, so each shop reuses one queue.
        /// </summary>
        private ConcurrentDictionary<WebShopInfo, ConcurrentQueue<string>> tradeList = new ConcurrentDictionary<WebShopInfo, ConcurrentQueue<string>>();
        private Thread ThDownData;
        /// <summary>
        /// Set at construction and compared with each message's PubTime in the filter below.
        /// </summary>
        private DateTime startTmcTime;
        /// <summary>
        /// Volatile because the background loop reads it on every pass.
        /// </summary>
        private volatile bool isClose = false;
        public MessageDecode(Dictionary<string, WebShopInfo> slist, TaskInfo m_task, Action<string> delTMC)
        {
            shopList = slist;
            task = m_task;
            deleteTMC = delTMC;
            startTmcTime = DateTime.Now;
        }

        public bool DecodeMsg(Top.Tmc.Message msg)
        {
            // Linear search that takes the first match; with no match, FirstOrDefault gives a
            // default pair whose Value is null.
            KeyValuePair<string, WebShopInfo> kv = shopList.FirstOrDefault(item => item.Value.SellerAccount == msg.UserNick);
            if (kv.Value == null)
            {
                if (deleteTMC != null)
                    deleteTMC(msg.UserNick);
                return true;
            }
            WebShopInfo webshop = kv.Value;

            //过滤开始后的数据
            if (tmallmeicrmType.Contains(msg.Topic) == false && msg.PubTime > this.startTmcTime &&
                webshop.FSynchType != 2)
            {
                return true;
            }

            if (tradeType.Contains(msg.Topic))
            {//订单信息
                // Trade topics are only queued for FSynchType 2 shops; for others they are just
                // acknowledged.
                if (webshop.FSynchType == 2)
                {
                    JObject wx = (JObject)JsonConvert.DeserializeObject(msg.Content);
                    string tid = wx["tid"].ToString();
                    DateTime pubTime = msg.PubTime;//发布时间 
                    // A negative result skips queueing this tid.
                    if (CommDAL.SaveStatusOrNotToSave(webshop, tid, pubTime) < 0)
                        return true;
                    var cqueue = this.tradeList.GetOrAdd(webshop, new ConcurrentQueue<string>());
                    // Linear scan so a tid that is still pending is not queued twice.
                    if (!cqueue.Contains(tid))
                    {
                        cqueue.Enqueue(tid);
                        LogManager.GetLogger().FlowRecord(task, webshop, ILogger.RecordType.Info, tid, string.Format("接收订单信息：[{0}],{1}", msg.Topic, msg.Content));
                    }
                }
                return true;
            }

            if (refundType.Contains(msg.Topic))
            {//处理退款
                LogManager.GetLogger().FlowRecord(task, webshop, ILogger.RecordType.Info, "", string.Format("接收淘宝退款消息：[{0}],{1}", msg.Topic, msg.Content));
                // Taobao and Tmall refunds both go to SaveRefund; only the log text differs.
                TmcMessageBLL.SaveRefund(msg, webshop);
                return true;
            }
            if (tmallrefundType.Contains(msg.Topic))
            {//处理退款
                LogManager.GetLogger().FlowRecord(task, webshop, ILogger.RecordType.Info, "", string.Format("接收天猫退款消息：[{0}],{1}", msg.Topic, msg.Content));
                TmcMessageBLL.SaveRefund(msg, webshop);
                return true;
            }
            if (itemType.Contains(msg.Topic))
            {//商品变动
                JObject wx = (JObject)JsonConvert.DeserializeObject(msg.Content);
                string num_iid = wx["num_iid"].ToString();
                LogManager.GetLogger().FlowRecord(task, webshop, ILogger.RecordType.Info, num_iid, string.Format("接收商品消息：[{0}],{1}", msg.Topic, msg.Content));
                DownGoodsBLL gds = new DownGoodsBLL(task, webshop);
                gds.UpdateItemStatus(msg.Topic, num_iid);
                return true;
            }
            if (tmallmeicrmType.Contains(msg.Topic))
            {//CRM reid
                JObject wx = (JObject)JsonConvert.DeserializeObject(msg.Content);
                LogManager.GetLogger().FlowRecord(task, webshop, ILogger.RecordType.Info, "", string.Format("TMC CRM消息：[{0}],{1}", msg.Topic, msg.Content));
                // The only branch whose return value comes from a call instead of a constant true.
                return TmcMessageBLL.SaveTmallCrm(msg, webshop, msg.Topic);
            }
            return true;
        }

        public void Close()
        {
            // Does not wait for the thread; the loop ends at its next isClose check, which may
            // come after a sleep or a download.
            isClose = true;
            this.tradeList.Clear();
        }


        public void StartProccess(Action act)
        {
            ThDownData = new Thread(() =>
            {
                while (true)
                {
                    if (isClose)
                        return;
                    try
                    {
                        // The caller's action runs on every pass, before the queues are drained.
                        if (act != null)
                            act();

                        int notProcessed = 0;
                        foreach (var q in this.tradeList)
                        {
                            List<string> tids = new List<string>();
                            string tid = "";
                            // Duplicate tids within one pass are dropped. Because the check is
                            // Count > 100, a batch holds up to 101 ids; e.g. 150 distinct queued
                            // ids give a batch of 101, and the other 49 are counted as not
                            // processed.
                            while (q.Value.TryDequeue(out tid))
                            {
                                if (!tids.Contains(tid))
                                {
                                    tids.Add(tid);
                                    if (tids.Count > 100)
                                    {   //上限100
                                        // A snapshot of what remains; those ids stay queued for
                                        // the next pass.
                                        notProcessed += q.Value.Count;
                                        break;
                                    }
                                }
                            }
                            if (tids.Count > 0)
                            {
                                LogManager.GetLogger().Write(q.Key, "开始下载指定订单号：" + tids.Count);
                                try
                                {
                                    OrderBLL.DownloadWebshopOrdersByTids(task, q.Key, tids.ToArray());
                                }
                                catch (Exception ex)
                                {
                                    // Puts the failed batch back so a later pass retries it;
                                    // continue skips the completion log and moves on to the next
                                    // shop.
                                    foreach (string t in tids)
                                        q.Value.Enqueue(t);
                                    LogManager.GetLogger().Write(q.Key, "下载指定订单号出错，稍后重试：" + ex.Message);
                                    continue;
                                }
                                LogManager.GetLogger().Write(q.Key, "完成下载指定订单号：" + tids.Count);
                            }
                        }
                        // The loop only sleeps when fewer than 20 ids were left over; with 49
                        // left, the next pass starts at once.
                        if (notProcessed < 20)
                            Thread.Sleep(30 * 1000); //sleep 30 秒
                    }
                    catch (Exception ex)
                    {
                        LogManager.GetLogger().Write("消息循环出错：" + ex.Message);
                        // Sleeping here too stops a repeated error from spinning the loop.
                        Thread.Sleep(30 * 1000); //sleep 30 秒
                    }
                }
            });
            // As a background thread it does not keep the process alive.
            ThDownData.IsBackground = true;
            ThDownData.Start();



        }
    }
}
