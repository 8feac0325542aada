/*
 * Static entry points that download web-shop orders, confirm shipments and run waybill and
 * logistics requests, each by handing the work to a worker object and logging or returning the
 * result. The download methods share one sequence: GetUpdateOrderStatus turns the stored status
 * setting into a dictionary of platform status codes, Config.FirstFID is reset, the DataBuffer
 * caches are reloaded, and a downloader fetches and saves the orders. The shipping methods look
 * the shop up and let Jzservice handle the order first, continuing only when it answers "0". The
 * waybill wrappers split a comma-separated FID string, call one helper, and return its message, or
 * a labelled error text instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdee.ECP.SQLServerDAL;
using Kingdee.ECP.KISOpAdapter;
using Kingdee.ECP.LogFactory;
using Kingdee.ECP.ILogger;
using Kingdee.ECP.Bussiness.GoodsSend;
using Kingdee.ECP.Bussiness.WayBill;
using Kingdee.ECP.Model;
using System.Data.SqlClient;
using Kingdee.ECP.Resources;
using Kingdee.ECP.DataDispatcher;
using Kingdee.Order100.SDK.Util;
namespace Kingdee.ECP.Bussiness
{
    /// <summary>
    /// State shared between calls lives only in statics: DownMng, Config.FirstFID and the
    /// DataBuffer caches, which each download method resets or reloads before it builds its
    /// downloader.
    /// </summary>
    public class OrderBLL
    {
        /// <summary>
        /// Download manager told when an incremental download ends; DownIncrementGet(task,
        /// shopInfo) calls AutoIsFinsh on it in its finally block, so it has to be assigned before
        /// that method runs.
        /// </summary>
        public static DownManager DownMng { get; set; }


        /// <summary>
        /// （入口2）下载指定天数的电商订单
        /// 通过下载【已付款的待发货订单】下载历史订单
        /// </summary>
        /// <param name="task"></param>
        /// <param name="shopInfo"></param>
        /// <param name="bIsCombine"></param>
        /// <param name="dateType">0：按修改时间 1：按付款时间  默认是1</param>
        public static void DownWebshopOrders(TaskInfo task, WebShopInfo shopInfo, bool bIsCombine, int dateType = 1)
        {
            // The stored status setting becomes a dictionary of status code to display text; a
            // null result ends the run after one log entry, before TaskPara is even parsed.
            Dictionary<string, string> updateStatus = GetUpdateOrderStatus(shopInfo, TaoBaoDAL.GetSynchOrderSynchState(shopInfo));
            if (updateStatus == null)
            {
                LogManager.GetLogger().FlowRecord(task, shopInfo, RecordType.Info, string.Empty, "没有选择订单交易状态，下载结束。");
                return;
            }
            // TaskPara holds "begin,end" or "begin,end,hours"; both dates are parsed by
            // Convert.ToDateTime under the current culture, and fewer than two parts throws before
            // any download starts.
            string[] timeArr = task.TaskPara.Split(',');
            DateTime beginTime = Convert.ToDateTime(timeArr[0]);
            DateTime endTime = Convert.ToDateTime(timeArr[1]);
            int hours = 0;
            if (timeArr.Length == 3)
            {
                hours = Convert.ToInt32(timeArr[2]);
            }
            // FirstFID is reset to 0 and both caches are reloaded before the downloader is built,
            // so it sees them after the reset; this and the other task-driven downloads pass true,
            // while the ID-batch DownIncrementGet passes false.
            Config.FirstFID = 0;
            DataBuffer.GetEmpData(true);
            DataBuffer.GetSynchSettingData(shopInfo.WebshopID, true);
            // The downloader receives the window, the selected statuses, dateType (0 modify time,
            // 1 pay time, per the parameter doc) and the merge flag; StartTradeData runs the
            // download, and the same instance is used again afterwards for refunds.
            TradesSoldGet tradesSoldGet = new TradesSoldGet(task, shopInfo, updateStatus, beginTime, endTime, dateType, bIsCombine);

            tradesSoldGet.StartTradeData();

            #region 自动合并订单
            // Merging runs only after StartTradeData has returned, over the same window formatted
            // as yyyy-MM-dd HH:mm:ss, with the shop's auto-recheck setting; its outcome is only
            // logged and does not stop the refund step.
            if (bIsCombine)
            {
                K3MWebOrder cloudWebOrder = new K3MWebOrder();
                string createTimeStart = beginTime.ToString("yyyy-MM-dd HH:mm:ss");
                string createTimeEnd = endTime.ToString("yyyy-MM-dd HH:mm:ss");
                bool autoRecheck = TaoBaoDAL.GetAutoCheck(task, shopInfo, shopInfo.WebshopID);
                if (cloudWebOrder.MergeDownloadedOrders(MidData.PropString, (long)shopInfo.FID, createTimeStart, createTimeEnd, dateType, autoRecheck))
                    LogManager.GetLogger().FlowRecord(task, shopInfo, RecordType.Info, string.Empty, "订单自动合并成功。");
                else LogManager.GetLogger().FlowRecord(task, shopInfo, RecordType.Info, string.Empty, "订单自动合并失败。");
            }
            #endregion
            //下载退款单 如果电商不是淘宝等 不下载退款单
            if ((shopInfo.WebShopType == ShopType.NonTaoBao || (int)shopInfo.WebShopType == (int)ShopType.NonTaoBao2010 || shopInfo.WebShopType == ShopType.TaoBao || shopInfo.WebShopType == ShopType.Mogujie || shopInfo.WebShopType == ShopType.Suning 
                || shopInfo.WebShopType == ShopType.Pinduoduo || shopInfo.WebShopType == ShopType.MT ||
                shopInfo.WebShopType == ShopType.JIT || shopInfo.WebShopType == ShopType.ShangYuHui)
            )
            {
                // Refunds are fetched by the same TradesSoldGet only for the shop types listed in
                // the condition; NonTaoBao2010 is compared through an int cast, and every other
                // type skips this step.
                tradesSoldGet.DownRefunds();
            }
        }
        #region 按tid号下载

        /// <summary>
        /// 下载某一（可以是多个,逗号分隔）订单
        /// </summary>
        /// <param name="task"></param>
        /// <param name="shopInfo"></param>
        public static void DownloadWebshopOrdersByTids(TaskInfo task, WebShopInfo shopInfo)
        {
            // Splits on both the ASCII comma and the full-width comma, so "1001，1002" gives two
            // IDs; empty pieces, such as the middle one in "1001,,1002", are kept here and skipped
            // in the loop.
            string[] tids = task.TaskPara.Split(new char[] { ',', '，' });
            DownloadWebshopOrdersByTids(task, shopInfo, tids);
        }
        /// <summary>
        /// 下载某一（可以是多个,逗号分隔）订单
        /// </summary>
        /// <param name="task"></param>
        /// <param name="shopInfo"></param>
        public static void DownloadWebshopOrdersByTids(TaskInfo task, WebShopInfo shopInfo, string[] tids)
        {
            // Same status gate as the date-range download; when it stops the run, no progress is
            // recorded for the task.
            Dictionary<string, string> updateStatus = GetUpdateOrderStatus(shopInfo, TaoBaoDAL.GetSynchOrderSynchState(shopInfo));
            if (updateStatus == null)
            {
                LogManager.GetLogger().FlowRecord(task, shopInfo, RecordType.Info, string.Empty, "没有选择订单交易状态，下载结束。");
                return;
            }
            LogManager.GetLogger().FlowRecord(task, shopInfo, RecordType.Info, string.Empty, "启动下载指定订单号任务");
            // Progress total is the ID count plus 20 percent rounded by Convert.ToInt32 (banker's
            // rounding): 10 IDs give 10 + 2 = 12, 12 IDs give 12 + Convert.ToInt32(2.4) = 14, so
            // the loop alone ends below 100 percent and the final call with sumNum supplies the
            // last step.
            int sumNum = tids.Length + Convert.ToInt32(tids.Length * 0.2);
            Action<int, string> setpercent = new Action<int, string>((downNumOK, desc) =>
            {
                // Integer percent of sumNum, clamped to 5..100: with sumNum 12, three finished IDs
                // give 300 / 12 = 25, while a count of 0 gives 0 and is raised to 5.
                int percent = (downNumOK * 100) / sumNum;
                if (percent < 5)
                {
                    percent = 5;
                }
                percent = percent > 100 ? 100 : percent;
                TaskDAL.SetProgressStatus(task.TaskId, percent, desc);
            });
            setpercent.Invoke(5, "开始下载任务");
            Config.FirstFID = 0;
            DataBuffer.GetEmpData(true);
            DataBuffer.GetSynchSettingData(shopInfo.WebshopID, true);
            // Counts only non-empty IDs, so with blanks skipped it can finish below tids.Length.
            int downNum = 0;
            // One downloader instance gathers the orders and refunds of every ID; they are written
            // by LastSave and SaveRefund in the finally block, so whatever was fetched before an
            // exception is still saved.
            Bussiness.TradeBLL.DownloadOrdersByTid trade = new Bussiness.TradeBLL.DownloadOrdersByTid(task, shopInfo);
            // An exception for one ID ends the loop, so later IDs are not tried; it is logged at
            // Info level and the method still saves, logs the end and sets the final progress.
            try
            {
                foreach (var tid in tids)
                {
                    if (string.IsNullOrEmpty(tid))
                    {
                        continue;
                    }
                    downNum += 1;
                    LogManager.GetLogger().FlowRecord(task, shopInfo, RecordType.Info, string.Empty, "开始订单tid：" + tid);
                    trade.DownTradeByTid(tid, updateStatus);
                    LogManager.GetLogger().FlowRecord(task, shopInfo, RecordType.Info, string.Empty, "完成下载订单：" + tid);
                    // The message shows tids.Length as the total, which includes empty entries the
                    // loop skipped.
                    setpercent.Invoke(downNum, string.Format("下载订单数：{0}，已完成：{1}", tids.Length, downNum));
                }
            }
            catch (Exception ex)
            {
                LogManager.GetLogger().FlowRecord(task, shopInfo, RecordType.Info, string.Empty, "下载指定订单号任务出错：" + ex.Message);
            }
            finally
            {
                // The save step has its own try so that a save failure is logged instead of
                // escaping the finally block, which would skip the closing log entry and the final
                // progress update.
                try
                {
                    trade.LastSave();
                    (new Bussiness.TradeBLL.TradeRefundHelper()).SaveRefund(task, shopInfo, trade.refunds);
                }
                catch (Exception ex)
                {
                    LogManager.GetLogger().FlowRecord(task, shopInfo, RecordType.Info, string.Empty, "下载指定订单号任务保存出错：" + ex.Message);
                }
            }
            LogManager.GetLogger().FlowRecord(task, shopInfo, RecordType.Info, string.Empty, "结束下载指定订单号任务");
            // Passing sumNum itself gives exactly 100 percent.
            setpercent.Invoke(sumNum, "结束下载任务");
        }
        #endregion
        #region 获取客卓物流配送区域表
        /// <summary>
        /// 获取客卓物流配送区域表
        /// </summary>
        public static string DownLoadJOSArea()
        {
            // Errors are written to the log with the full exception text and returned to the
            // caller as a labelled message instead of being thrown.
            try
            {
                EtmsWayBillSetting etmsWayBill = new EtmsWayBillSetting();
                return etmsWayBill.GetJOSArea(true);
            }
            catch (Exception ex)
            {
                LogManager.GetLogger().Write("更新电子面单号：" + ex.ToString());
                return "更新电子面单号：" + ex.Message;
            }
        }
        #endregion
        /// <summary>
        /// 下载时间内增量订单
        /// </summary>
        /// <param name="task"></param>
        /// <param name="shopInfo"></param>
        public static void DownIncrementGet(TaskInfo task, WebShopInfo shopInfo)
        {
            // Incremental download over TaskPara's window; unlike the date-range download it also
            // drives the task's status and progress, and it records the window end as the shop's
            // last auto modify time.
            Dictionary<string, string> updateStatus = GetUpdateOrderStatus(shopInfo, TaoBaoDAL.GetSynchOrderSynchState(shopInfo));
            if (updateStatus == null)
            {
                LogManager.GetLogger().FlowRecord(task, shopInfo, RecordType.Info, string.Empty, "没有选择订单交易状态，下载结束。");
                return;
            }
            // Only the first two parts of TaskPara are read; the end text timeArr[1] is later
            // stored unchanged as the last auto modify time.
            string[] timeArr = task.TaskPara.Split(',');
            DateTime beginTime = Convert.ToDateTime(timeArr[0]);
            DateTime endTime = Convert.ToDateTime(timeArr[1]);
            Config.FirstFID = 0;
            DataBuffer.GetEmpData(true);
            DataBuffer.GetSynchSettingData(shopInfo.WebshopID, true);
            // The downloader is built before the try, so an exception from its constructor skips
            // the status updates in the finally block.
            Bussiness.TradeBLL.SoldIncrement soldIncrement = new Bussiness.TradeBLL.SoldIncrement(task, shopInfo, updateStatus, beginTime, endTime);
            try
            {
                // Task status goes to 1 and progress to 50 before downloading; the finally block
                // then always sets progress 100 and status 2 and notifies DownMng, whether the
                // download succeeded or failed.
                TaskDAL.TaskStatusExchange(task.TaskId, 1);
                TaskDAL.SetProgressStatus(task.TaskId, 50, "自动下载时间：" + task.TaskPara);
                 LogManager.GetLogger().FlowRecord(task, shopInfo, RecordType.Info, string.Empty, "["+shopInfo.WebshopName+"]下载时间：" + task.TaskPara);
                // Non-AMX shops make one DownData pass per selected status key, each with the
                // literal 1 as second argument, and save once after all passes; AMX shops instead
                // hand the whole status dictionary to one AmazonStartTradeData call.
                if (shopInfo.WebShopType != ShopType.AMX)
                {
                    foreach (var key in updateStatus)
                    {
                        soldIncrement.DownData(key.Key, Convert.ToInt32(1));
                    }
                    soldIncrement.LastSaveTradeData();
                    // Seller messages are fetched only for Tmall shops, after the trade data has
                    // been saved.
                    if (shopInfo.WebShopType == ShopType.Tmall)
                    {
                        soldIncrement.DownSellerMsg(Convert.ToInt32(1));
                    }
                }
                else
                {
                    soldIncrement.AmazonStartTradeData(updateStatus);
                }
                // Reached only when nothing above threw, so a failed download leaves the previous
                // last modify time in place.
                CommDAL.SaveLastAutoModifyTime(shopInfo, timeArr[1]);
            }
            catch (Exception ex)
            {
                LogManager.GetLogger().FlowRecord(task, shopInfo, RecordType.Info, string.Empty, "下载出错：" + ex.Message);
                LogManager.GetLogger().FlowRecord(task, shopInfo, RecordType.Info, string.Empty, "下载订单出错请重新下载：" + task.TaskPara);
            }
            finally
            {
                LogManager.GetLogger().FlowRecord(task, shopInfo, RecordType.Info, string.Empty, "下载完成：" + task.TaskPara);
                //下载完成修改下载进度
                TaskDAL.SetProgressStatus(task.TaskId, 100, "结束自动下载时间：" + task.TaskPara);
                //修改任务状态
                TaskDAL.TaskStatusExchange(task.TaskId, 2);
                // AutoIsFinsh receives the shop FID as text, after status 2 has been written, on
                // success and on failure alike.
                DownMng.AutoIsFinsh(shopInfo.FID.ToString());
            }
            // Runs after the finally block for the four listed shop types even when the download
            // failed, because the catch above swallows the error; it queues a new task with a
            // fresh GUID, the same TaskPara window and type 4001, which the comment below marks as
            // the seller-memo task.
            if (shopInfo.WebShopType == ShopType.NonTaoBao || (int)shopInfo.WebShopType ==(int)ShopType.NonTaoBao2010 || 
                shopInfo.WebShopType == ShopType.TaoBao ||  shopInfo.WebShopType == ShopType.Mogujie)
            {
                // 卖家备注
                TaskDAL.InsertNewTask(Guid.NewGuid().ToString(), shopInfo.WebshopID, task.TaskPara, 4001, 0);
            }
        }

        /// <summary>
        /// 下载批量订单          
        /// </summary>
        /// <param name="task"></param>
        /// <param name="shopInfo"></param>
        public static void DownIncrementGet(TaskInfo task, WebShopInfo shopInfo, string tids)
        {
            // Batch download by order IDs: an empty tids argument falls back to TaskPara, and the
            // string goes whole to DownByTids without being split here.
            if (string.IsNullOrEmpty(tids)) tids = task.TaskPara;
            Dictionary<string, string> updateStatus = GetUpdateOrderStatus(shopInfo, TaoBaoDAL.GetSynchOrderSynchState(shopInfo));
            if (updateStatus == null)
            {
                LogManager.GetLogger().FlowRecord(task, shopInfo, RecordType.Info, string.Empty, "没有选择订单交易状态，下载结束。");
                return;
            }
            Config.FirstFID = 0;
            // This path reloads the caches with false, unlike the task-driven downloads above,
            // which pass true.
            DataBuffer.GetEmpData(false);
            DataBuffer.GetSynchSettingData(shopInfo.WebshopID, false);
            //写入任务ID的日志，方便定位下载问题
            var taskAppendtext = string.Format("，[{0}]", task.TaskId);
            // The task ID is appended to the start log only for Form_DownBatch tasks, giving
            // "开始下载指定订单，[<task id>]"; other task types log the plain text.
            if (task.TaskType != StartSyncDataMode.Form_DownBatch) taskAppendtext = "";
            LogManager.GetLogger().FlowRecord(task, shopInfo, RecordType.Info, string.Empty, "开始下载指定订单" + taskAppendtext);
            // Both window ends are the current time because this path fetches orders by ID, not by
            // a date window.
            Bussiness.TradeBLL.SoldIncrement soldIncrement =
                new Bussiness.TradeBLL.SoldIncrement(task, shopInfo, updateStatus, System.DateTime.Now,
                                                     System.DateTime.Now);
            // No finally and no task status or progress updates here; an error in DownByTids skips
            // LastSaveTradeData and is only logged.
            try
            {
                soldIncrement.DownByTids(tids);
                soldIncrement.LastSaveTradeData();
            }
            catch (Exception ex)
            {
                LogManager.GetLogger().FlowRecord(task, shopInfo, RecordType.Info, string.Empty, "下载指定订单出错：" + ex.Message);
            }
        }

        /// <summary>
        /// 线上发货
        /// </summary>
        /// <param name="task"></param>
        /// <param name="shopInfo"></param>
        /// <param name="strOrderID"></param>
        /// <param name="isSplit"></param>
        /// <returns></returns>
        public static bool UpdateWebOrderStatus(TaskInfo task, WebShopInfo shopInfo, string strOrderID, string strExpressCompanyID, string strExpressNo, bool isSplit, string childOrderIDs, ref string errorMsg)
        {
            // Handed straight to OrderDispatcher with the resolved shop; problems come back
            // through errorMsg.
            OrderDispatcher orderDis = new OrderDispatcher();
            return orderDis.ConvertUpdateWebOrderStatus(task, shopInfo, strOrderID, strExpressCompanyID, strExpressNo, isSplit, childOrderIDs, ref errorMsg);
        }

        /// <summary>
        /// Online shipping by shop ID; a shop that is not found gives false and leaves errorMsg
        /// unchanged.
        /// </summary>
        public static bool UpdateWebOrderStatus(TaskInfo task, string strWebShopID, string strOrderID, string strExpressCompanyID, string strExpressNo, bool isSplit, string childOrderIDs, int lFID, string strJZ, ref string errorMsg)
        {
            var shopInfo = TaoBaoDAL.GetWebshopToStorages(strWebShopID);
            if (shopInfo == null)
            {
                return false;
            }
            string jzmsg = new Jzservice().ConfrimLogisticsOrder(task, isSplit, childOrderIDs, strWebShopID, strOrderID, strExpressCompanyID, strExpressNo, lFID, strJZ);
            // Jzservice gets the order first: "0" means continue below, an empty answer ends with
            // true, and any other text becomes errorMsg with a false result.
            if (jzmsg != "0")
            {
                if (jzmsg != "")
                {
                    errorMsg = jzmsg;
                    return false;
                }
                else
                {
                    return true;
                }
            }
            // For express codes YXSR-LL and YXSR-CW, a non-TaoBao shop first confirms through
            // TaoBaoShengXianWayBill, whose non-empty return counts as an error, and then records
            // offline shipping; a TaoBao shop goes through ConfrimShengXianLogisticsOrder alone.
            if (strExpressCompanyID == "YXSR-LL" || strExpressCompanyID == "YXSR-CW")
            {
                if (shopInfo.WebShopType != ShopType.TaoBao)
                {
                    TaoBaoShengXianWayBill mogShengXianWayBill = new TaoBaoShengXianWayBill();
                    errorMsg = mogShengXianWayBill.ConfrimLogisticsOrder(strWebShopID, strOrderID, isSplit, strExpressCompanyID, strExpressNo);
                    if (!string.IsNullOrEmpty(errorMsg))
                    {
                        return false;
                    }
                    return new OrderDispatcher().UpdateWebOrderOfflineStatus(task, shopInfo, strOrderID, strExpressCompanyID, strExpressNo, isSplit, childOrderIDs, ref errorMsg);
                }
                else
                {
                    return ConfrimShengXianLogisticsOrder(task, strWebShopID, strOrderID, strExpressCompanyID, strExpressNo, isSplit, childOrderIDs, ref errorMsg);
                }
            }
            // All other express codes: non-TaoBao shops get offline shipping, TaoBao shops the
            // shopInfo overload that calls the dispatcher's online path.
            if (shopInfo.WebShopType != ShopType.TaoBao)
            {
                return new OrderDispatcher().UpdateWebOrderOfflineStatus(task, shopInfo, strOrderID, strExpressCompanyID, strExpressNo, isSplit, childOrderIDs, ref errorMsg);
            }
            else
            {
                // 满足淘宝发货的逻辑
                return UpdateWebOrderStatus(task, shopInfo, strOrderID, strExpressCompanyID, strExpressNo, isSplit, childOrderIDs, ref errorMsg);
            }
        }

        /// <summary>
        /// 脱机（线下）发货
        /// </summary>
        /// <remarks>
        /// 判断发货途径，是淘宝线上发货还是，非淘宝的脱机发货！
        /// </remarks>
        public static bool UpdateWebOrderOfflineStatus(TaskInfo task, string strWebShopID, string strOrderID, string strExpressCompanyID, string strExpressNo, bool isSplit, string childOrderIDs, int lFID, string strJZ, ref string errorMsg)
        {
            // Same shop lookup, Jzservice answer handling and YXSR branch as the online variant
            // above.
            var shopInfo = TaoBaoDAL.GetWebshopToStorages(strWebShopID);
            if (shopInfo == null)
            {
                return false;
            }
            OrderDispatcher orderDis = new OrderDispatcher();
            string jzmsg = new Jzservice().ConfrimLogisticsOrder(task, isSplit, childOrderIDs, strWebShopID, strOrderID, strExpressCompanyID, strExpressNo, lFID, strJZ);
            if (jzmsg != "0")
            {
                if (jzmsg != "")
                {
                    errorMsg = jzmsg;
                    return false;
                }
                else
                {
                    return true;
                }
            }
            if (strExpressCompanyID == "YXSR-LL" || strExpressCompanyID == "YXSR-CW")
            {
                if (shopInfo.WebShopType != ShopType.TaoBao)
                {
                    TaoBaoShengXianWayBill mogShengXianWayBill = new TaoBaoShengXianWayBill();
                    errorMsg = mogShengXianWayBill.ConfrimLogisticsOrder(strWebShopID, strOrderID, isSplit, strExpressCompanyID, strExpressNo);
                    if (!string.IsNullOrEmpty(errorMsg))
                    {
                        return false;
                    }
                    return orderDis.UpdateWebOrderOfflineStatus(task, shopInfo, strOrderID, strExpressCompanyID, strExpressNo, isSplit, childOrderIDs, ref errorMsg);
                }
                else
                {
                    return ConfrimShengXianLogisticsOrder(task, strWebShopID, strOrderID, strExpressCompanyID, strExpressNo, isSplit, childOrderIDs, ref errorMsg);
                }
            }
            // Unlike UpdateWebOrderStatus, TaoBao shops also end here with offline status rather
            // than the online dispatcher call.
            return orderDis.UpdateWebOrderOfflineStatus(task, shopInfo, strOrderID, strExpressCompanyID, strExpressNo, isSplit, childOrderIDs, ref errorMsg);
        }


        /// <summary>
        /// Shop types AMX, Vancl, ZRW, BugSales and EBuy are sent one order at a time through
        /// LogisticsSendOrders; all other types go as one batch to OrderDispatcher. A missing shop
        /// returns false and leaves dctMsg as it was.
        /// </summary>
        public static bool LogisticsBatchSendOrders(TaskInfo task, string strWebShopID, List<Dictionary<string, string>> data, ref List<Dictionary<string, string>> dctMsg)
        {
            var shopInfo = TaoBaoDAL.GetWebshopToStorages(strWebShopID);
            if (shopInfo == null)
            {
                return false;
            }
            if (shopInfo.WebShopType == ShopType.AMX || shopInfo.WebShopType == ShopType.Vancl || shopInfo.WebShopType == ShopType.ZRW || shopInfo.WebShopType == ShopType.BugSales || shopInfo.WebShopType == ShopType.EBuy)
            {
                return LogisticsSendOrders(strWebShopID, data, ref dctMsg);
            }
            else
            {
                OrderDispatcher orderDis = new OrderDispatcher();
                return orderDis.LogisticsBatchSendOrders(task, shopInfo, data, ref dctMsg);
            }
        }

        /// <summary>
        /// Each item needs the keys tid, company_code, out_sid, is_split, sub_tid, InterID, strJZ
        /// and type; a missing key throws KeyNotFoundException and a non-integer InterID throws
        /// FormatException, ending the batch with the earlier rows already in dctMsg.
        /// </summary>
        private static bool LogisticsSendOrders(string strWebShopID, List<Dictionary<string, string>> data, ref List<Dictionary<string, string>> dctMsg)
        {
            foreach (var item in data)
            {
                string tid = item["tid"], CompanyCode = item["company_code"], OutSid = item["out_sid"];
                // is_split counts as true only for the exact text "1".
                bool isSplit = string.Compare(item["is_split"], "1") == 0 ? true : false;
                string SubTids = item["sub_tid"];
                int lFID = int.Parse(item["InterID"]);
                string strJZ = item["strJZ"];
                string strErrorMsg = string.Empty;
                // type "1" ships online and "2" offline through the old-interface overloads, which
                // supply a blank TaskInfo; any other type ships nothing but still gets a result
                // row.
                if (string.Compare(item["type"], "1") == 0)
                    UpdateWebOrderStatus(strWebShopID, tid, CompanyCode, OutSid, isSplit, SubTids, lFID, strJZ, ref strErrorMsg);
                else if (string.Compare(item["type"], "2") == 0)
                    UpdateWebOrderOfflineStatus(strWebShopID, tid, CompanyCode, OutSid, isSplit, SubTids, lFID, strJZ, ref strErrorMsg);
                var messageItem = new Dictionary<string, string>();
                messageItem.Add("Tid", tid);
                messageItem.Add("OutSid", OutSid);
                // Success is read from the message text, not from the returned bool: only a
                // message starting with "OK:" gives "true", so "OK:sent" is a success, while an
                // empty message gives -1 from IndexOf and is reported as "false".
                messageItem.Add("IsSuccess", strErrorMsg.IndexOf("OK:") == 0 ? "true" : "false");
                messageItem.Add("SendMsg", strErrorMsg);
                dctMsg.Add(messageItem);
            }
            // Always true; the outcome of each order is only in dctMsg.
            return true;
        }

        #region 配送订单在线追踪
        /// <summary>
        /// 配送订单在线追踪
        /// </summary>
        /// <param name="strWebShopID"></param>
        /// <param name="strTradeID"></param>
        /// <param name="strSellerNick"></param>
        /// <returns></returns>
        public static string GetExpressTraceInfo(TaskInfo task, string strWebShopID, string strTradeID, string strSellerNick)
        {
            // Returns an empty string, not an error text, when the shop ID is not found; otherwise
            // LogisticsDispatcher looks up the trace by trade ID and seller nick.
            var shopInfo = TaoBaoDAL.GetWebshopToStorages(strWebShopID);
            if (shopInfo == null)
            {
                return string.Empty;
            }
            LogisticsDispatcher logisticsDispatcher = new LogisticsDispatcher();
            return logisticsDispatcher.GetExpressTraceInfo(task, shopInfo, strTradeID, strSellerNick);
        }
        #endregion

        #region 旧接口
        /// <summary>
        /// 线上发货
        /// </summary>
        /// <param name="strWebShopID"></param>
        /// <param name="strOrderID"></param>
        /// <param name="isSplit"></param>
        /// <returns></returns>
        public static bool UpdateWebOrderStatus(string strWebShopID, string strOrderID, string strExpressCompanyID, string strExpressNo, bool isSplit, string childOrderIDs, int lFID, string strJZ, ref string errorMsg)
        {
            // Old signature without a task: a new, blank TaskInfo is passed to the task-based
            // overload, and the result is returned unchanged.
            TaskInfo task = new TaskInfo();
            return UpdateWebOrderStatus(task, strWebShopID, strOrderID, strExpressCompanyID, strExpressNo, isSplit, childOrderIDs, lFID, strJZ, ref errorMsg);
        }

        /// <summary>
        /// 脱机（线下）发货
        /// </summary>
        /// <param name="strWebShopID"></param>
        /// <param name="strOrderID"></param>
        /// <param name="isSplit"></param>
        /// <returns></returns>
        public static bool UpdateWebOrderOfflineStatus(string strWebShopID, string strOrderID, string strExpressCompanyID, string strExpressNo, bool isSplit, string childOrderIDs, int lFID, string strJZ, ref string errorMsg)
        {
            // Same blank-task forwarding, here to the offline overload.
            TaskInfo task = new TaskInfo();
            return UpdateWebOrderOfflineStatus(task, strWebShopID, strOrderID, strExpressCompanyID, strExpressNo, isSplit, childOrderIDs, lFID, strJZ, ref errorMsg);
        }

        /// <summary>
        /// 批量发货
        /// </summary>
        public static bool LogisticsBatchSendOrders(string strWebShopID, List<Dictionary<string, string>> data, ref List<Dictionary<string, string>> dctMsg)
        {
            // Same blank-task forwarding to the task-based batch method, so the shop-type routing
            // there applies.
            TaskInfo task = new TaskInfo();
            return LogisticsBatchSendOrders(task, strWebShopID, data, ref dctMsg);
        }

        /// <summary>
        /// 获取物流追踪
        /// </summary>
        /// <param name="strWebShopID"></param>
        /// <param name="strTradeID"></param>
        /// <param name="strSellerNick"></param>
        /// <returns></returns>
        public static string GetExpressTraceInfo(string strWebShopID, string strTradeID, string strSellerNick)
        {
            TaskInfo task = new TaskInfo();
            return GetExpressTraceInfo(task, strWebShopID, strTradeID, strSellerNick);
        }
        #endregion
        #region 菜鸟WMS集成
     
        /// <summary>
        /// 打印物流单
        /// </summary>
        public static string PrintTrades(string ordIDs, string bigNo)
        {
            // EMSPrintTrade.init has to succeed before any database work; on failure its ErrorMsg
            // is returned as it is.
            try
            {
                EMSPrintTrade EMSPrintTrade = new EMSPrintTrade();
                if (!EMSPrintTrade.init())
                {
                    return EMSPrintTrade.ErrorMsg;
                }
                string BigAccountDataPassWord = string.Empty;
                bool isShowGoods = true;
                // Reads the password and show-goods flag for bigNo from IC_Logistics; a null bigNo
                // becomes an empty string, and single quotes are doubled so the value stays inside
                // the SQL string literal.
                string sql = string.Format("select FBigAccountDataPassWord,FIsShowGoods from IC_Logistics where FBigAccountDataId ='{0}'", (bigNo ?? string.Empty).Replace("'", "''"));
                using (SqlDataReader dr = MidData.ExecuteReader(sql))
                {
                    // Only the first row is read; with no row the password stays empty and
                    // isShowGoods stays true.
                    if (dr.Read())
                    {
                        // The stored password is passed through KisUtils.MD5ToLower before use;
                        // GetString(0) throws if that column is NULL, and the catch below turns it
                        // into the error text.
                        BigAccountDataPassWord = KisUtils.MD5ToLower(dr.GetString(0));
                        // Show-goods becomes true only for a non-null value whose text is "1";
                        // NULL keeps the default true, and any other value gives false.
                        if (dr[1] != DBNull.Value && dr[1] != null)
                            isShowGoods = dr[1].ToString() == "1";
                    }
                }
                List<string> lstFIDs = new List<string>();
                // Outer commas are trimmed before splitting, so ",12,15," becomes ["12","15"],
                // while an inner gap such as "12,,15" still yields an empty entry; a null ordIDs
                // throws inside the try and comes back as the error text.
                string strFIDs = ordIDs.Trim(',');
                string[] iFIDs = strFIDs.Split(',');
                lstFIDs.AddRange(iFIDs);
                // The third argument is always an empty string here; the outcome is read from
                // ErrorMsg after Print returns.
                EMSPrintTrade.Print(bigNo, BigAccountDataPassWord, "", lstFIDs, isShowGoods);
                return EMSPrintTrade.ErrorMsg;
            }
            catch (Exception ex)
            {
                LogManager.GetLogger().Write("打印物流单出错：" + ex.ToString());
                return "打印物流单出错：" + ex.Message;
            }
        }

        /// <summary>
        /// 获取顺丰速运物流订单号
        /// </summary>
        /// <param name="orderIDs"></param>
        /// <returns></returns>
        public static string GetSfexpressLogisticsOrder(string orderIDs)
        {
            try
            {
                SfexpressWayBill sfexpressWayBill = new SfexpressWayBill();
                // Same FID parsing as PrintTrades; the list goes to SfexpressWayBill and its
                // return value is passed back directly.
                string strFIDs = orderIDs.Trim(',');
                string[] iFIDs = strFIDs.Split(',');
                return sfexpressWayBill.GetLogisticsOrder(iFIDs.ToList());
            }
            catch (Exception ex)
            {
                LogManager.GetLogger().Write("获取顺丰速运电子面单号失败: " + ex.ToString());
                return "获取顺丰速运电子面单号失败: " + ex.Message;
            }
        }

        #region 获取物流订单状态
        /// <summary>
        /// 获取物流订单状态
        /// </summary>
        /// <param name="strFIDs">快递单单据主键连接</param>
        /// <returns></returns>
        public static string GetLogisticsTraceInfo(string strFIDs)
        {
            try
            {
                LogisticsTraceBLL logisticsOrderStatusRql = new LogisticsTraceBLL();
                // Trimmed and split FID list for LogisticsTraceBLL, whose return value is the
                // result.
                string strFIDs2 = strFIDs.Trim(',');
                string[] iFIDs = strFIDs2.Split(',');
                return logisticsOrderStatusRql.GetLogisticsTraceInfo(iFIDs.ToList());

            }
            catch (Exception ex)
            {
                LogManager.GetLogger().Write("获取快递单状态失败: " + ex.ToString());
                return "获取快递单状态失败: " + ex.Message;
            }
        }
        #endregion
        /// <summary>
        /// 获取物流服务商电子面单号
        /// </summary>
        public static string WayBillGet(string ordIDs)
        {
            try
            {
                // WayBillSetting collects its outcome in WayBillMsg, which is read after Get
                // returns; the other WayBillSetting wrappers below follow the same pattern with a
                // different method.
                WayBillSetting wayBillSetting = new WayBillSetting();
                List<string> lstFIDs = new List<string>();
                string strFIDs = ordIDs.Trim(',');
                string[] iFIDs = strFIDs.Split(',');
                lstFIDs.AddRange(iFIDs);
                wayBillSetting.Get(lstFIDs);
                return wayBillSetting.WayBillMsg;
            }
            catch (Exception ex)
            {
                LogManager.GetLogger().Write("获取物流服务商电子面单号：" + ex.ToString());
                return "获取物流服务商电子面单号：" + ex.Message;
            }
        }
        /// <summary>
        /// 获取京东物流服务商电子面单号
        /// </summary>
        public static string EtmsWayBillCodeGet(string fids, string customerCode)
        {
            try
            {
                // Same list handling for EtmsWayBillSetting, with customerCode passed through; the
                // result is in EtmsWayBillMsg.
                EtmsWayBillSetting etmsWayBillSetting = new EtmsWayBillSetting();
                List<string> lstFIDs = new List<string>();
                string strFIDs = fids.Trim(',');
                string[] iFIDs = strFIDs.Split(',');
                lstFIDs.AddRange(iFIDs);
                etmsWayBillSetting.GetEtmsWayBillCode(lstFIDs, customerCode);
                return etmsWayBillSetting.EtmsWayBillMsg;
            }
            catch (Exception ex)
            {
                LogManager.GetLogger().Write("获取京东物流服务商电子面单号：" + ex.ToString());
                return "获取京东物流服务商电子面单号：" + ex.Message;
            }
        }

        /// <summary>
        /// 更新物流服务商电子面单号
        /// </summary>
        public static string WayBillUpdate(string ordIDs)
        {
            try
            {
                // Uses the same FID list and message property as WayBillGet, calling Update
                // instead.
                WayBillSetting wayBillSetting = new WayBillSetting();
                List<string> lstFIDs = new List<string>();
                string strFIDs = ordIDs.Trim(',');
                string[] iFIDs = strFIDs.Split(',');
                lstFIDs.AddRange(iFIDs);
                wayBillSetting.Update(lstFIDs);
                return wayBillSetting.WayBillMsg;
            }
            catch (Exception ex)
            {
                LogManager.GetLogger().Write("更新电子面单号：" + ex.ToString());
                return "更新电子面单号：" + ex.Message;
            }
        }

        /// <summary>
        /// 确认发货
        /// </summary>
        /// <param name="lstWebtplInfo"></param>
        /// <param name="tplInfo"></param>
        /// <param name="WebTplDelivery"></param>
        /// <returns></returns>
        public void SailOrderCancel(TaskInfo task, WebTPLInfo tplInfo, List<WebTPLInfo> lstWebtplInfo, Action<string> WebTplDelivery)
        {

        }
        #endregion
        #region 服务接口暂未发布
        #region 物流服务商电子面单号
        /// <summary>
        /// 查询物流服务商的可用单号
        /// </summary>
        public static string TestWayBillSearch(string strWebShopID, string cpcode)
        {
            try
            {
                // WebShopInfo is set from the shop lookup before TestSearch runs; a missing shop
                // leaves it null and the call still runs.
                WayBillSetting wayBillSetting = new WayBillSetting();
                wayBillSetting.WebShopInfo = TaoBaoDAL.GetWebshopToStorages(strWebShopID);
                List<string> lstFIDs = new List<string>();
                wayBillSetting.TestSearch(cpcode);
                return wayBillSetting.WayBillMsg;
            }
            catch (Exception ex)
            {
                LogManager.GetLogger().Write("商家查询物流服务商的可用单号：" + ex.ToString());
                return "商家查询物流服务商的可用单号：" + ex.Message;
            }
        }

        /// <summary>
        /// 查询物流服务商的可用单号 
        /// </summary>
        public static string WayBillSearch(string strWebShopID, string cpcode)
        {
            try
            {
                // Same as TestWayBillSearch but calling Search.
                WayBillSetting wayBillSetting = new WayBillSetting();
                wayBillSetting.WebShopInfo = TaoBaoDAL.GetWebshopToStorages(strWebShopID);
                List<string> lstFIDs = new List<string>();
                wayBillSetting.Search(cpcode);
                return wayBillSetting.WayBillMsg;
            }
            catch (Exception ex)
            {
                LogManager.GetLogger().Write("商家查询物流服务商的可用单号：" + ex.ToString());
                return "商家查询物流服务商的可用单号：" + ex.Message;
            }
        }
        #endregion

        #region 目的地是否可达
        /// <summary>
        /// 是否快递可达	
        /// 说明：查询目的地是否可达，各大快递公司可到达范围和省市是有限制的，通过此接口查询是否可达。
        /// </summary>
        public static string AddressReachable(string strWebShopID, string partner_ids, string area_code, string address, string source_area_code)
        {
            try
            {
                // Reachability by shop and raw area and address values; nothing is parsed here,
                // the four strings pass through as given.
                WayBillSetting wayBillSetting = new WayBillSetting();
                wayBillSetting.WebShopInfo = TaoBaoDAL.GetWebshopToStorages(strWebShopID);
                wayBillSetting.AddressReachable(partner_ids, area_code, address, source_area_code);
                return wayBillSetting.WayBillMsg;
            }
            catch (Exception ex)
            {
                LogManager.GetLogger().Write("查询目的地是否可达：" + ex.ToString());
                return "查询目的地是否可达：" + ex.Message;
            }
        }

        /// <summary>
        /// 是否快递可达	
        /// 说明：查询目的地是否可达，各大快递公司可到达范围和省市是有限制的，通过此接口查询是否可达。
        /// </summary>
        public static string IsAddressReachable(string ordIDs)
        {
            try
            {
                // Reachability by order FIDs instead of by address; the FID list is built as in
                // WayBillGet.
                WayBillSetting wayBillSetting = new WayBillSetting();
                List<string> lstFIDs = new List<string>();
                string strFIDs = ordIDs.Trim(',');
                string[] iFIDs = strFIDs.Split(',');
                lstFIDs.AddRange(iFIDs);
                wayBillSetting.IsAddressReachable(lstFIDs);
                return wayBillSetting.WayBillMsg;
            }
            catch (Exception ex)
            {
                LogManager.GetLogger().Write("查询目的地是否可达：" + ex.ToString());
                return "查询目的地是否可达：" + ex.Message;
            }
        }
        #endregion        
        public static string DownloadLogisticsComm(string webshopID)
        {
            // No try here: a lookup or download exception reaches the caller, and on success the
            // result is always an empty string.
            TaskInfo task = new TaskInfo();
            WebShopInfo shopinfo = new WebShopInfo();
            shopinfo = TaoBaoDAL.GetWebshopToStorages(webshopID);
            LogisticsBLL.DownloadLogisticsComm(task, shopinfo);
            return "";
        }
        #region 菜鸟新版接口

        #region 获取物流服务商电子面单号
        /// <summary>
        /// 获取物流服务商电子面单号 该方法支持一次提交多个FID格式：FID1,FID2
        /// </summary>
        public static string NewWayBillGet(string ordIDs)
        {
            try
            {
                // Batch request: all FIDs go in a single GetLogisticOrderBatch call, so "101,102"
                // makes one call with two entries.
                WayBillSetting wayBillSetting = new WayBillSetting();
                List<string> lstFIDs = new List<string>();
                string strFIDs = ordIDs.Trim(',');
                string[] iFIDs = strFIDs.Split(',');
                lstFIDs.AddRange(iFIDs);
                wayBillSetting.GetLogisticOrderBatch(lstFIDs);
                return wayBillSetting.WayBillMsg;
            }
            catch (Exception ex)
            {
                LogManager.GetLogger().Write("获取物流服务商电子面单号：" + ex.ToString());
                return "获取物流服务商电子面单号：" + ex.Message;
            }
        }
        #endregion
        #region 取消物流服务商电子面单号
        /// <summary>
        /// 取消物流服务商电子面单号 
        /// </summary>
        public static string NewWayBillCancel(string ordIDs)
        {
            try
            {
                // Cancels the waybills of the listed FIDs; WayBillMsg carries the outcome.
                WayBillSetting wayBillSetting = new WayBillSetting();
                List<string> lstFIDs = new List<string>();
                string strFIDs = ordIDs.Trim(',');
                string[] iFIDs = strFIDs.Split(',');
                lstFIDs.AddRange(iFIDs);
                wayBillSetting.CancelLogisticOrder(lstFIDs);
                return wayBillSetting.WayBillMsg;
            }
            catch (Exception ex)
            {
                LogManager.GetLogger().Write("取消物流服务商电子面单号：" + ex.ToString());
                return "取消物流服务商电子面单号：" + ex.Message;
            }
        }
        #endregion
        #region 打印确认
        /// <summary>
        /// 打印确认 
        /// </summary>
        public static string NewWayBillPrint(string ordIDs)
        {
            try
            {
                // Print confirmation for the listed FIDs through WaybillIPrintBatch.
                WayBillSetting wayBillSetting = new WayBillSetting();
                List<string> lstFIDs = new List<string>();
                string strFIDs = ordIDs.Trim(',');
                string[] iFIDs = strFIDs.Split(',');
                lstFIDs.AddRange(iFIDs);
                wayBillSetting.WaybillIPrintBatch(lstFIDs);
                return wayBillSetting.WayBillMsg;
            }
            catch (Exception ex)
            {
                LogManager.GetLogger().Write("打印确认：" + ex.ToString());
                return "打印确认：" + ex.Message;
            }
        }
        /// <summary>
        /// 查面单号状态 
        /// </summary>
        public static string NewWayBillQuerydetail(string ordIDs)
        {
            try
            {
                // Status query for the listed FIDs, with the same list handling.
                WayBillSetting wayBillSetting = new WayBillSetting();
                List<string> lstFIDs = new List<string>();
                string strFIDs = ordIDs.Trim(',');
                string[] iFIDs = strFIDs.Split(',');
                lstFIDs.AddRange(iFIDs);
                wayBillSetting.WaybillIQuerydetail(lstFIDs);
                return wayBillSetting.WayBillMsg;
            }
            catch (Exception ex)
            {
                LogManager.GetLogger().Write("查面单号状态：" + ex.ToString());
                return "查面单号状态：" + ex.Message;
            }
        }
        #endregion

        #region 更新电子面单号对应订单 
        /// <summary>
        /// 更新物流服务商电子面单号
        /// </summary>
        public static string NewWayBillUpdate(string ordIDs)
        {
            try
            {
                // Sends order updates for the listed FIDs through WaybillIUpdate.
                WayBillSetting wayBillSetting = new WayBillSetting();
                List<string> lstFIDs = new List<string>();
                string strFIDs = ordIDs.Trim(',');
                string[] iFIDs = strFIDs.Split(',');
                lstFIDs.AddRange(iFIDs);
                wayBillSetting.WaybillIUpdate(lstFIDs);
                return wayBillSetting.WayBillMsg;
            }
            catch (Exception ex)
            {
                LogManager.GetLogger().Write("更新电子面单号对应的订单信息：" + ex.ToString());
                return "更新电子面单号对应的订单信息：" + ex.Message;
            }
        }
        #endregion

        #region 查询物流商的产品
        /// <summary>
        /// 查询物流服务商的产品
        /// </summary>
        public static string NewWayBillProduct(string ordIDs)
        {
            try
            {
                // This overload takes FIDs; DownloadLogisticsProduct below calls the parameterless
                // WaybillIProduct instead.
                WayBillSetting wayBillSetting = new WayBillSetting();
                List<string> lstFIDs = new List<string>();
                string strFIDs = ordIDs.Trim(',');
                string[] iFIDs = strFIDs.Split(',');
                lstFIDs.AddRange(iFIDs);
                wayBillSetting.WaybillIProduct(lstFIDs);
                return wayBillSetting.WayBillMsg;
            }
            catch (Exception ex)
            {
                LogManager.GetLogger().Write("商家查询物流商产品类型：" + ex.ToString());
                return "商家查询物流商产品类型：" + ex.Message;
            }
        }
        #endregion

        #region 查询物流服务商的可用单号
        /// <summary>
        /// 查询物流服务商的可用单号 
        /// </summary>
        public static string NewWayBillSearch(string ordIDs)
        {
            try
            {
                // FID-based search, separate from WayBillSearch, which takes a shop ID and cpcode.
                WayBillSetting wayBillSetting = new WayBillSetting();
                List<string> lstFIDs = new List<string>();
                string strFIDs = ordIDs.Trim(',');
                string[] iFIDs = strFIDs.Split(',');
                lstFIDs.AddRange(iFIDs);
                wayBillSetting.WaybillISearch(lstFIDs);
                return wayBillSetting.WayBillMsg;
            }
            catch (Exception ex)
            {
                LogManager.GetLogger().Write("商家查询物流服务商的可用单号：" + ex.ToString());
                return "商家查询物流服务商的可用单号：" + ex.Message;
            }
        }
        #endregion

        #region 上传卖家备注
        /// <summary>
        /// 更新淘宝卖家备注
        /// </summary>
        public static string UpdateTradeMemo(string ordIDs)
        {
            try
            {
                // Seller memo upload goes through TradeAddMemoBLL; its TradeAddMemoMsg holds the
                // result.
                TradeAddMemoBLL bdTradeAddMemoBLL = new TradeAddMemoBLL();
                List<string> lstFIDs = new List<string>();
                string strFIDs = ordIDs.Trim(',');
                string[] iFIDs = strFIDs.Split(',');
                lstFIDs.AddRange(iFIDs);
                bdTradeAddMemoBLL.UpdateTradeMemo(lstFIDs);
                return bdTradeAddMemoBLL.TradeAddMemoMsg;
            }
            catch (Exception ex)
            {
                LogManager.GetLogger().Write("上传卖家备注出错：" + ex.ToString());
                return "上传卖家备注出错：" + ex.Message;
            }
        }
        #endregion
        #region 更新仓库网点对应的网点信息
        /// <summary>
        /// 更新仓库网点对应的网点信息
        /// </summary>
        public static string BranchDataUpdate(string companyID)
        {
            // Empty or whitespace companyID returns "" without calling anything; the Trim runs
            // before the try, so a null companyID throws NullReferenceException to the caller
            // instead of returning a message.
            if (string.IsNullOrEmpty(companyID.Trim())) return "";
            try
            {
                WayBillSetting wayBillSetting = new WayBillSetting();
                wayBillSetting.UpdateBrandInfo(companyID);
                return wayBillSetting.WayBillMsg;
            }
            catch (Exception ex)
            {
                LogManager.GetLogger().Write("仓库网点对应设置更新网点信息：" + ex.ToString());
                return "仓库网点对应设置更新网点信息：" + ex.Message;
            }
        }

        #endregion
        #region 下载物流商的产品
        /// <summary>
        /// 商家查询物流商产品类型 
        /// </summary>
        public static string DownloadLogisticsProduct()
        {
            try
            {
                WayBillSetting wayBillSetting = new WayBillSetting();
                // Unlike the other wrappers, the result is the return value of WaybillIProduct
                // rather than WayBillMsg.
                return wayBillSetting.WaybillIProduct();
            }
            catch (Exception ex)
            {
                LogManager.GetLogger().Write("商家查询物流商产品类型：" + ex.ToString());
                return "商家查询物流商产品类型：" + ex.Message;
            }
        }
        #endregion

        #endregion
        #endregion

        #region 生鲜配送
        /// <summary>
        /// 生鲜配送面单号
        /// </summary>
        public static string GetShengXianLogisticsOrder(string ordIDs)
        {
            try
            {
                // Fresh-delivery waybill numbers for the listed FIDs; the helper's return value is
                // the result.
                TaoBaoShengXianWayBill shengXianWayBill = new TaoBaoShengXianWayBill();
                List<string> lstFIDs = new List<string>();
                string strFIDs = ordIDs.Trim(',');
                string[] iFIDs = strFIDs.Split(',');
                lstFIDs.AddRange(iFIDs);
                return shengXianWayBill.GetLogisticsOrder(lstFIDs);
            }
            catch (Exception ex)
            {
                LogManager.GetLogger().Write("获取生鲜配送面单号失败：" + ex.ToString());
                return "获取生鲜配送面单号失败：" + ex.Message;
            }
        }

        /// <summary>
        /// 生鲜配送确认发货
        /// </summary>
        public static bool ConfrimShengXianLogisticsOrder(TaskInfo task, string strWebShopID, string strOrderID, string strExpressCompanyID, string strExpressNo, bool isSplit, string childOrderIDs, ref string errorMsg)
        {
            // No try: exceptions reach the shipping methods above, which call this for TaoBao
            // shops with YXSR express codes; the outcome comes back as the bool plus errorMsg.
            TaoBaoShengXianWayBill shengXianWayBill = new TaoBaoShengXianWayBill();
            return shengXianWayBill.ConfrimLogisticsOrder(task, strWebShopID, strOrderID, strExpressCompanyID, strExpressNo, isSplit, childOrderIDs, ref errorMsg);
        }
        /// <summary>
        /// 创建生鲜配送物流订单
        /// </summary>
        public static string CreateShengXianLogisticsOrder(string ordIDs)
        {
            try
            {
                // Creates logistics orders for the listed FIDs through the same helper class.
                TaoBaoShengXianWayBill shengXianWayBill = new TaoBaoShengXianWayBill();
                List<string> lstFIDs = new List<string>();
                string strFIDs = ordIDs.Trim(',');
                string[] iFIDs = strFIDs.Split(',');
                lstFIDs.AddRange(iFIDs);
                return shengXianWayBill.CreateLogisticsOrder(lstFIDs);
            }
            catch (Exception ex)
            {
                LogManager.GetLogger().Write("创建生鲜配送物流订单失败：" + ex.ToString());
                return "创建生鲜配送物流订单失败：" + ex.Message;
            }
        }


        #endregion
        #region 获取家装服务商列表
        /// <summary>
        /// 获取家装服务商列表
        /// </summary>
        public static string Getjzservice(string fids)
        {
            try
            {
                // fids is passed as given, without the trimming and splitting used elsewhere; the
                // result is read from JzserviceWayBillMsg.
                Jzservice jzservice = new Jzservice();
                jzservice.Getjzservice(fids);
                return jzservice.JzserviceWayBillMsg;
            }
            catch (Exception ex)
            {
                LogManager.GetLogger().Write("获取订单家装服务商列表：" + ex.ToString());
                return "获取订单家装服务商列表：" + ex.Message;
            }
        }
        #endregion

        #region 同步微商积分信息
        /// <summary>
        /// 同步微商积分信息
        /// </summary>
        public static string UpdateVIPPoints(string mobiles)
        {
            try
            {
                // mobiles is passed unparsed to CloundVIPBLL.UpdatePoints, whose return value is
                // the result.
                CloundVIPBLL bdVipPoints = new CloundVIPBLL();
                return bdVipPoints.UpdatePoints(mobiles);
            }
            catch (Exception ex)
            {
                LogManager.GetLogger().Write("更新积分失败：" + ex.ToString());
                return "更新积分失败：" + ex.Message;
            }

        }
        #endregion
        #region 获取快递公司备注
        /// <summary>
        /// 获取快递公司备注
        /// </summary>
        public static string GetZTOOrderMarke(string ordIDs)
        {
            try
            {
                // Fetches marks for the listed FIDs through LogisticsZTO and returns its result.
                LogisticsZTO logisticsZTO = new LogisticsZTO();
                List<string> lstFIDs = new List<string>();
                string strFIDs = ordIDs.Trim(',');
                string[] iFIDs = strFIDs.Split(',');
                lstFIDs.AddRange(iFIDs);
                return logisticsZTO.GetOrderMarke(lstFIDs);
            }
            catch (Exception ex)
            {
                LogManager.GetLogger().Write("获取中通大头笔标记失败：" + ex.ToString());
                return "获取中通大头笔标记失败：" + ex.Message;
            }
        }
        #endregion
        #region
        /// <summary>
        /// 获得要下载的订单
        /// </summary>
        /// <param name="shopInfo"></param>
        /// <param name="strStatus"></param>
        /// <returns></returns>
        /// <remarks>
        /// 下载订单状态按位置掩码计算
        /// </remarks>
        public static Dictionary<string, string> GetUpdateOrderStatus(WebShopInfo shopInfo, string strStatus)
        {
            // An empty stored setting gets a default mask: "63" for shop types whose enum value is
            // at or above Pinduoduo, "62" for the rest, the two differing only in bit 0.
            if (string.IsNullOrEmpty(strStatus))
            {
                if (shopInfo.WebShopType >= ShopType.Pinduoduo)
                    strStatus = "63";
                else
                    strStatus = "62";
            }
            if (string.IsNullOrEmpty(strStatus))
            {
                return null;
            }
            Dictionary<string, string> lstStatus = new Dictionary<string, string>();
            // Enum.Parse accepts a number or a comma list of flag names, so "62" becomes the
            // OrderState value 62 even if it matches no single flag; any other text throws
            // ArgumentException.
            OrderState state = (OrderState)Enum.Parse(typeof(OrderState), strStatus);
            // Eight shop types get their own mapper; every other type, TaoBao and Tmall included,
            // falls to TopOrderStatus. Each mapper tests flags with (state & flag) == flag, adds
            // each key at most once, and leaves the dictionary empty when no tested flag is set.
            switch (shopInfo.WebShopType)
            {
                case ShopType.Vancl:
                    DangOrderStatus(state, lstStatus);
                    break;
                case ShopType.Koudai:
                    VipOrderStatus(state, lstStatus);
                    break;
                #region 日华订单获取全部    //新建一个方法
                case ShopType.AMX:
                    AMXOrderStatus(state, lstStatus);
                    break;
                #endregion
                #region 马上订单获取全部   //新建一个方法
                case ShopType.FenXiao:
                    FenXiaoStatus(state, lstStatus);
                    break;
                #endregion
                #region 马上订单获取全部   //新建一个方法
                case ShopType.Ali1688:
                    Ali1688OrderStatus(state, lstStatus);
                    break;
                #endregion
                #region 速卖通订单获取全部   //新建一个方法
                case ShopType.Aliexpress:
                    AliexpressOrderStatus(state, lstStatus);
                    break;
                #endregion
                #region 国美订单获取全部   //新建一个方法
                case ShopType.Gome:
                    GomeOrderStatus(state, lstStatus);
                    break;
                #endregion
                #region Wish订单获取全部   //新建一个方法
                case ShopType.Wish:
                    WishOrderStatus(state, lstStatus);
                    break;
                #endregion
                default:
                    TopOrderStatus(shopInfo, state, lstStatus);
                    break;
            }
            return lstStatus;
        }

        /// <summary>
        /// Flags map to codes with fixed Chinese labels rather than ShopTypeAttribute names; 等待买家付款
        /// adds two codes, and 部分发货 selects TRADE_MANUAL_CLOSED.
        /// </summary>
        private static void FenXiaoStatus(OrderState state, Dictionary<string, string> lstStatus)
        {
            if (((state & OrderState.等待买家付款) == OrderState.等待买家付款))
            {
                lstStatus.Add("TRADE_WAIT_BUYER_PAY", "等待付款");
                lstStatus.Add("TRADE_NO_CREATE_PAY", "待确认收款");
            }
            if (((state & OrderState.买家已付款) == OrderState.买家已付款))
            {
                lstStatus.Add("TRADE_SELLER_SEND_GOODS", "等待发货");
            }
            if (((state & OrderState.已发货) == OrderState.已发货))
            {
                lstStatus.Add("TRADE_WAIT_BUYER_CONFIRM_GOODS", "已发货");
            }
            if (((state & OrderState.交易退款) == OrderState.交易退款))
            {
                lstStatus.Add("TRADE_OTHER", "退款中");
            }
            if (((state & OrderState.交易成功) == OrderState.交易成功))
            {
                lstStatus.Add("TRADE_FINISHED", "交易完成");
            }
            if (((state & OrderState.部分发货) == OrderState.部分发货))
            {
                lstStatus.Add("TRADE_MANUAL_CLOSED", "交易取消");
            }
        }
        /// <summary>
        /// Default mapper: six include switches start true, some shop types turn off the wait-pay
        /// and part-shipped codes, and the other four switches stay true throughout this method.
        /// </summary>
        private static void TopOrderStatus(WebShopInfo shopInfo, OrderState state, Dictionary<string, string> lstStatus)
        {
            string name = string.Empty;
            bool includeWaitBuyerPay = true;
            bool includeSellerSendGoods = true;
            bool includeWaitBuyerConfirm = true;
            bool includeAutoClosed = true;
            bool includeFinished = true;
            bool includeConsignedPart = true;
            // Jing drops only the wait-pay code and Pinduoduo only the part-shipped code; MT, JIT,
            // ZhiHuiFu, ShangYuHui, Kdian, KDN, YHD, JuTuanCn, Meitun, GPetal and TuCao drop both.
            if (shopInfo.WebShopType == ShopType.Jing)
            {
                includeWaitBuyerPay = false;
            }
            if (shopInfo.WebShopType == ShopType.Pinduoduo)
            {
                includeConsignedPart = false;
            }
            if (shopInfo.WebShopType == ShopType.MT)
            {
                includeWaitBuyerPay = false;
                includeConsignedPart = false;
            }
            if (shopInfo.WebShopType == ShopType.JIT)
            {
                includeWaitBuyerPay = false;
                includeConsignedPart = false;
            }
            if (shopInfo.WebShopType == ShopType.ZhiHuiFu)
            {
                includeWaitBuyerPay = false;
                includeConsignedPart = false;
            }
            if (shopInfo.WebShopType == ShopType.ShangYuHui)
            {
                includeWaitBuyerPay = false;
                includeConsignedPart = false;
            }
            if (shopInfo.WebShopType == ShopType.Kdian)
            {
                includeWaitBuyerPay = false;
                includeConsignedPart = false;
            }
            if (shopInfo.WebShopType == ShopType.KDN)
            {
                includeWaitBuyerPay = false;
                includeConsignedPart = false;
            }
            if (shopInfo.WebShopType == ShopType.YHD)
            {
                includeWaitBuyerPay = false;
                includeConsignedPart = false;
            }
            if (shopInfo.WebShopType == ShopType.JuTuanCn || shopInfo.WebShopType == ShopType.Meitun)
            {
                includeWaitBuyerPay = false;
                includeConsignedPart = false;
            }
            if (shopInfo.WebShopType == ShopType.GPetal)
            {
                includeWaitBuyerPay = false;
                includeConsignedPart = false;
            }
            if (shopInfo.WebShopType == ShopType.TuCao)
            {
                includeWaitBuyerPay = false;
                includeConsignedPart = false;
            }
            // Example: a Jing shop whose state has 等待买家付款 and 买家已付款 set adds nothing in this block
            // and TRADE_SELLER_SEND_GOODS in the next, so the result has one key; the same state
            // for TaoBao gives TRADE_WAIT_BUYER_PAY, TRADE_NO_CREATE_PAY and
            // TRADE_SELLER_SEND_GOODS.
            if ((state & OrderState.等待买家付款) == OrderState.等待买家付款)
            {
                if (includeWaitBuyerPay)
                {
                    name = "TRADE_WAIT_BUYER_PAY";
                    // The label is looked up on OrderState by the code name through
                    // ShopTypeAttribute.GetName; TaoBao also gets TRADE_NO_CREATE_PAY with a fixed
                    // label.
                    lstStatus.Add(name, ShopTypeAttribute.GetName(typeof(OrderState), name));
                    //增加获取创建交易的未付款订单TRADE_NO_CREATE_PAY
                    if (shopInfo.WebShopType == ShopType.TaoBao)
                    {
                        lstStatus.Add("TRADE_NO_CREATE_PAY", "没有创建支付交易");
                    }
                }
            }
            if ((state & OrderState.买家已付款) == OrderState.买家已付款)
            {
                if (includeSellerSendGoods)
                {
                    name = "TRADE_SELLER_SEND_GOODS";
                    lstStatus.Add(name, ShopTypeAttribute.GetName(typeof(OrderState), name));
                }
            }
            if ((state & OrderState.已发货) == OrderState.已发货)
            {
                if (includeWaitBuyerConfirm)
                {
                    name = "TRADE_WAIT_BUYER_CONFIRM_GOODS";
                    lstStatus.Add(name, ShopTypeAttribute.GetName(typeof(OrderState), name));
                    // TaoBao, NonTaoBao and Wxshop also get TRADE_BUYER_SIGNED when the shipped
                    // flag is chosen.
                    if (shopInfo.WebShopType == ShopType.TaoBao || shopInfo.WebShopType == ShopType.NonTaoBao || shopInfo.WebShopType == ShopType.Wxshop)
                    {
                        lstStatus.Add("TRADE_BUYER_SIGNED", "买家已签收,货到付款");
                    }
                }
            }
            if ((state & OrderState.交易退款) == OrderState.交易退款)
            {
                if (includeAutoClosed)
                {
                    name = "TRADE_AUTOMATIC_CLOSED";
                    lstStatus.Add(name, ShopTypeAttribute.GetName(typeof(OrderState), name));

                    //增加交易关闭的TRADE_MANUAL_CLOSED
                    if (shopInfo.WebShopType == ShopType.TaoBao)
                    {
                        // The refund flag selects automatic close for every shop here, plus manual
                        // close for TaoBao only.
                        lstStatus.Add("TRADE_MANUAL_CLOSED", "主动关闭交易");
                    }
                }
            }
            if ((state & OrderState.交易成功) == OrderState.交易成功)
            {
                if (includeFinished)
                {
                    name = "TRADE_FINISHED";
                    lstStatus.Add(name, ShopTypeAttribute.GetName(typeof(OrderState), name));
                }
            }
            if ((state & OrderState.部分发货) == OrderState.部分发货)
            {
                if (includeConsignedPart)
                {
                    name = "TRADE_SELLER_CONSIGNED_PART";
                    lstStatus.Add(name, ShopTypeAttribute.GetName(typeof(OrderState), name));
                }
            }


        }
        #region 阿里巴巴订单状态
        /// <summary>
        ///1688订单获取全部专用方法
        /// </summary>
        /// <param name="state"></param>
        /// <param name="lstStatus"></param>
        private static void Ali1688OrderStatus(OrderState state, Dictionary<string, string> lstStatus)
        {
            // Five flags map one to one onto standard codes with ShopTypeAttribute labels; 部分发货 is
            // not tested, so a part-shipped selection adds nothing for Ali1688 shops.
            if ((state & OrderState.等待买家付款) == OrderState.等待买家付款)
            {
                string name = "TRADE_WAIT_BUYER_PAY";
                lstStatus.Add(name, ShopTypeAttribute.GetName(typeof(OrderState), name));
            }
            if ((state & OrderState.买家已付款) == OrderState.买家已付款)
            {
                string name = "TRADE_SELLER_SEND_GOODS";
                lstStatus.Add(name, ShopTypeAttribute.GetName(typeof(OrderState), name));
            }
            if ((state & OrderState.已发货) == OrderState.已发货)
            {
                string name = "TRADE_WAIT_BUYER_CONFIRM_GOODS";
                lstStatus.Add(name, ShopTypeAttribute.GetName(typeof(OrderState), name));
            }
            if ((state & OrderState.交易成功) == OrderState.交易成功)
            {
                string name = "TRADE_FINISHED";
                lstStatus.Add(name, ShopTypeAttribute.GetName(typeof(OrderState), name));
            }
            if ((state & OrderState.交易退款) == OrderState.交易退款)
            {
                string name = "TRADE_AUTOMATIC_CLOSED";
                lstStatus.Add(name, ShopTypeAttribute.GetName(typeof(OrderState), name));
            }
        }
        #endregion
        #region 速卖通订单状态
        /// <summary>
        ///速卖通订单获取全部专用方法
        /// </summary>
        /// <param name="state"></param>
        /// <param name="lstStatus"></param>
        private static void AliexpressOrderStatus(OrderState state, Dictionary<string, string> lstStatus)
        {
            // Same as the Ali1688 mapper, plus 部分发货 selecting TRADE_SELLER_CONSIGNED_PART.
            if ((state & OrderState.等待买家付款) == OrderState.等待买家付款)
            {
                string name = "TRADE_WAIT_BUYER_PAY";
                lstStatus.Add(name, ShopTypeAttribute.GetName(typeof(OrderState), name));
            }
            if ((state & OrderState.买家已付款) == OrderState.买家已付款)
            {
                string name = "TRADE_SELLER_SEND_GOODS";
                lstStatus.Add(name, ShopTypeAttribute.GetName(typeof(OrderState), name));
            }
            if ((state & OrderState.部分发货) == OrderState.部分发货)
            {
                string name = "TRADE_SELLER_CONSIGNED_PART";
                lstStatus.Add(name, ShopTypeAttribute.GetName(typeof(OrderState), name));
            }
            if ((state & OrderState.已发货) == OrderState.已发货)
            {
                string name = "TRADE_WAIT_BUYER_CONFIRM_GOODS";
                lstStatus.Add(name, ShopTypeAttribute.GetName(typeof(OrderState), name));
            }
            if ((state & OrderState.交易成功) == OrderState.交易成功)
            {
                string name = "TRADE_FINISHED";
                lstStatus.Add(name, ShopTypeAttribute.GetName(typeof(OrderState), name));
            }
            if ((state & OrderState.交易退款) == OrderState.交易退款)
            {
                string name = "TRADE_AUTOMATIC_CLOSED";
                lstStatus.Add(name, ShopTypeAttribute.GetName(typeof(OrderState), name));
            }
        }
        #endregion
        private static void VipOrderStatus(OrderState state, Dictionary<string, string> lstStatus)
        {
            string name = string.Empty;
            #region 口袋有效状态：未审核、已审核、已发货、已签收、交易完成、交易取消
            // When every bit of 获取全部 is set, the single key TRADE_ALL replaces all others and the
            // method returns; otherwise each flag gives one code with a fixed label, with 交易退款
            // selecting TRADE_BUYER_SIGNED and 部分发货 selecting TRADE_AUTOMATIC_CLOSED.
            if ((state & OrderState.获取全部) == OrderState.获取全部)
            {
                lstStatus.Add("TRADE_ALL", "下载全部订单");
                return;
            }

            if ((state & OrderState.等待买家付款) == OrderState.等待买家付款)
            {
                lstStatus.Add("TRADE_WAIT_BUYER_PAY", "待审核交易");
            }
            if ((state & OrderState.买家已付款) == OrderState.买家已付款)
            {
                lstStatus.Add("TRADE_SELLER_SEND_GOODS", "已审核交易");
            }
            if ((state & OrderState.已发货) == OrderState.已发货)
            {
                lstStatus.Add("TRADE_WAIT_BUYER_CONFIRM_GOODS", "已发货");
            }
            if ((state & OrderState.交易退款) == OrderState.交易退款)
            {
                lstStatus.Add("TRADE_BUYER_SIGNED", "已签收");
            }
            if ((state & OrderState.交易成功) == OrderState.交易成功)
            {
                lstStatus.Add("TRADE_FINISHED", "交易完成");
            }
            if ((state & OrderState.部分发货) == OrderState.部分发货)
            {
                lstStatus.Add("TRADE_AUTOMATIC_CLOSED", "交易取消");
            }
            #endregion
        }
        private static void DangOrderStatus(OrderState state, Dictionary<string, string> lstStatus)
        {
            string name = string.Empty;
            #region 唯品会订单下载策略：待审核、待付款、已付款、已发货、已签收、交易完成、交易取消、交易失败
            // Same TRADE_ALL short cut; below it the flags are shifted one stage, so 买家已付款 selects
            // TRADE_WAIT_BUYER_PAY, while 交易退款 adds three codes and 部分发货 adds two.
            if ((state & OrderState.获取全部) == OrderState.获取全部)
            {
                lstStatus.Add("TRADE_ALL", "下载全部订单");
                return;
            }
            if ((state & OrderState.等待买家付款) == OrderState.等待买家付款)
            {
                lstStatus.Add("TRADE_NO_CREATE_PAY", "待审核交易");
            }
            if ((state & OrderState.买家已付款) == OrderState.买家已付款)
            {
                lstStatus.Add("TRADE_WAIT_BUYER_PAY", "待付款");
            }
            if ((state & OrderState.已发货) == OrderState.已发货)
            {
                lstStatus.Add("TRADE_SELLER_SEND_GOODS", "已付款");
            }
            if ((state & OrderState.交易退款) == OrderState.交易退款)
            {
                lstStatus.Add("TRADE_WAIT_BUYER_CONFIRM_GOODS", "已发货");
                lstStatus.Add("TRADE_BUYER_SIGNED", "买家已签收,货到付款");
                lstStatus.Add("TRADE_SELLER_CONSIGNED_PART", "已拆单");
            }
            if ((state & OrderState.交易成功) == OrderState.交易成功)
            {
                lstStatus.Add("TRADE_FINISHED", "交易完成");
            }
            if ((state & OrderState.部分发货) == OrderState.部分发货)
            {
                lstStatus.Add("TRADE_MANUAL_CLOSED", "交易取消");
                lstStatus.Add("TRADE_AUTOMATIC_CLOSED", "交易失败");
            }
            #endregion
        }
        private static void AMXOrderStatus(OrderState state, Dictionary<string, string> lstStatus)
        {
            //AMX有效状态：已付款=0；未付款=1；已发货=8；订单取消=9
            if ((state & OrderState.等待买家付款) == OrderState.等待买家付款)
            {
                lstStatus.Add("TRADE_WAIT_BUYER_PAY", "等待买家付款");
            }
            // 买家已付款 and 部分发货 share one test, so either or both add TRADE_SELLER_SEND_GOODS once;
            // 已发货 is not tested, and 交易成功 selects TRADE_FINISHED.
            if ((state & OrderState.买家已付款) == OrderState.买家已付款 || (state & OrderState.部分发货) == OrderState.部分发货)
            {
                lstStatus.Add("TRADE_SELLER_SEND_GOODS", "未发货");
            }
            if ((state & OrderState.交易退款) == OrderState.交易退款)
            {
                lstStatus.Add("TRADE_AUTOMATIC_CLOSED", "订单取消");
            }
            if ((state & OrderState.交易成功) == OrderState.交易成功)
            {
                lstStatus.Add("TRADE_FINISHED", "已发货");
            }
        }
        /// <summary>
        /// Each flag selects the next stage's code: 等待买家付款 gives TRADE_SELLER_SEND_GOODS and 买家已付款
        /// gives TRADE_WAIT_BUYER_CONFIRM_GOODS; 已发货 and 部分发货 are not tested.
        /// </summary>
        private static void GomeOrderStatus(OrderState state, Dictionary<string, string> lstStatus)
        {
            //国美000	已付款
            //已发货=wait_buyer_confirm_goods等待买家确认收获
            //交易关闭交易取消
            //交易完成=TRADE_FINISHED 交易成功
            if ((state & OrderState.等待买家付款) == OrderState.等待买家付款)
            {
                lstStatus.Add("TRADE_SELLER_SEND_GOODS", "已付款");
            }
            if ((state & OrderState.买家已付款) == OrderState.买家已付款)
            {
                lstStatus.Add("TRADE_WAIT_BUYER_CONFIRM_GOODS", "已发货");
            }
            if ((state & OrderState.交易退款) == OrderState.交易退款)
            {
                lstStatus.Add("TRADE_AUTOMATIC_CLOSED", "交易取消");
            }
            if ((state & OrderState.交易成功) == OrderState.交易成功)
            {
                lstStatus.Add("TRADE_FINISHED", "交易成功");
            }
        }

        /// <summary>
        /// Only three flags are tested, each shifted: 等待买家付款 selects TRADE_SELLER_SEND_GOODS, 买家已付款
        /// selects TRADE_WAIT_BUYER_CONFIRM_GOODS and 已发货 selects TRADE_AUTOMATIC_CLOSED, with
        /// labels from ShopTypeAttribute.
        /// </summary>
        private static void WishOrderStatus(OrderState state, Dictionary<string, string> lstStatus)
        {
            //未完成订单：WAIT_SELLER_SEND_GOODS 等待卖家发货
            //交易完成：WAIT_BUYER_CONFIRM_GOODS 卖家已发货
            //交易取消，申请退押金：TRADE_CLOSED 关闭（申请退押金）
            if ((state & OrderState.等待买家付款) == OrderState.等待买家付款)
            {
                string name = "TRADE_SELLER_SEND_GOODS";
                lstStatus.Add(name, ShopTypeAttribute.GetName(typeof(OrderState), name));
            }
            if ((state & OrderState.买家已付款) == OrderState.买家已付款)
            {
                string name = "TRADE_WAIT_BUYER_CONFIRM_GOODS";
                lstStatus.Add(name, ShopTypeAttribute.GetName(typeof(OrderState), name));
            }
            if ((state & OrderState.已发货) == OrderState.已发货)
            {
                string name = "TRADE_AUTOMATIC_CLOSED";
                lstStatus.Add(name, ShopTypeAttribute.GetName(typeof(OrderState), name));
            }
        }
        #endregion
    }
}
