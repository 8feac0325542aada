/*
 * Downloads one shop's orders, refunds and seller remarks for a fixed start/end window through the
 * order SDK. Each order page goes to a shared TradeSaveHelper, which converts and stores it
 * against the accepted status keys. DownData and DownSellerMsg recurse one page per call, while
 * DownRefunds, DownByTids and AmazonStartTradeData loop. The counters downNum, saveNum and
 * remarkDownNum live on the instance and are never reset, so they accumulate across pages and
 * across calls. AmazonStartTradeData runs the helper's final save itself, and LastSaveTradeData
 * exposes that same final save to callers of the other order methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.ECP.Model;
using Kingdee.Order100.SDK.Response;
using Kingdee.Order100.SDK.Model;
using Kingdee.ECP.Resources;
using Kingdee.ECP.KOSDKFacade;
using Kingdee.ECP.LogFactory;
using Kingdee.ECP.ILogger;
using Kingdee.ECP.KODataConverter;
using Kingdee.ECP.DataDispatcher;
using Kingdee.ECP.SQLServerDAL;
using Kingdee.Order100.SDK;
using Newtonsoft.Json;
namespace Kingdee.ECP.Bussiness.TradeBLL
{
    public class SoldIncrement
    {
        private readonly TaskInfo task;
        private readonly WebShopInfo shopInfo;
        private readonly DateTime startTime;
        private readonly DateTime endTime;
        private readonly KOOrder downSDK;
        private readonly KOShop koShop;
        private readonly KOOrderConverter koOrderConverter;
        private readonly TradeSaveHelper tradeSaveHelper;
        /// <summary>
        /// Holds only the keys of the status dictionary given to the constructor, and is passed to
        /// every ConvertToERP call.
        /// </summary>
        private List<string> strState;
        /// <summary>
        /// The default of 100 is always replaced in the constructor by the shop's configured size,
        /// or by 20 for VIP shops, before any request is made.
        /// </summary>
        private int Pagesize = 100;
        /// <summary>
        /// Running totals for progress and log messages; the instance never resets them, so reuse
        /// carries counts over.
        /// </summary>
        private int downNum;
        private int saveNum;
        private int remarkDownNum;
        DownJDSellerMsg sellerMsg;

        public SoldIncrement(TaskInfo task, WebShopInfo shopInfo, Dictionary<string, string> lstState, DateTime startTime, DateTime endTime)
        {
            this.task = task;
            this.shopInfo = shopInfo;
            this.startTime = startTime;
            this.endTime = endTime;
            // Runs before the VIP check so that the fixed VIP size wins over the configured one.
            Pagesize = CommDAL.GetPageSize(shopInfo);
            if (shopInfo.WebShopType == ShopType.VIP)
            {
                Pagesize = 20; //固定20
            }

            downSDK = new KOOrder();
            koOrderConverter = new KOOrderConverter();
            koShop = new KOShop();
            // Must be initialised here because every SDK call in this class takes koShop rather
            // than shopInfo.
            koShop.Init(this.shopInfo, true);
            tradeSaveHelper = new TradeSaveHelper(this.task, this.shopInfo);

            strState = new List<string>();
            // The dictionary values are ignored; only the keys are kept as status codes.
            foreach (KeyValuePair<string, string> kp in lstState) strState.Add(kp.Key);
            sellerMsg = new DownJDSellerMsg();
        }

        public void LastSaveTradeData()
        {
            tradeSaveHelper.LastSaveTradeData();
        }

        /// <summary>
        /// 递归下载增量订单
        /// </summary>
        /// <param name="status"></param>
        /// <param name="pageIndex"></param>
        public bool DownData(string status, int pageIndex)
        {
            bool result = true;
            LogManager.GetLogger().FlowRecord(task, shopInfo, RecordType.RunFlow, string.Empty, string.Format("正在下载第{0}页,订单状态：{1}", pageIndex, status));

            TaskDAL.SetProgressStatus(task.TaskId, 60, string.Format("下载第{0}数 已下载记录：{1}，保存记录：{2}", pageIndex, downNum, saveNum));

            TradesSoldIncrementGetResponse response = downSDK.GetSoldIncrement(task, koShop, Pagesize, pageIndex, startTime, endTime, status, false);
            if (response.IsError)
            {
                LogManager.GetLogger().FlowRecord(task, shopInfo, RecordType.RunFlow, string.Empty, "下载订单出错：" + response.ErrMsg + response.SubErrMsg);
                LogManager.GetLogger().FlowRecord(task, shopInfo, RecordType.RunFlow, string.Empty, string.Format("下载订单出错请重新下载：{0}-{1}：",
                    startTime.ToString("yyyy-MM-dd HH:mm:ss"),
                    endTime.ToString("yyyy-MM-dd HH:mm:ss")));
                return false;
            }
            // && binds tighter than ||, so this stops when there is no next page and a zero total,
            // or whenever Trades is null regardless of HasNext.
            if (!response.HasNext && response.TotalResults == 0 || response.Trades == null)
            {
                return true;
            }
            downNum += response.Trades.Count;
            // Conversion happens page by page; what it does not save immediately is handled by the
            // later LastSaveTradeData call.
            tradeSaveHelper.ConvertToERP(response, strState);
            // Copies the helper's own running total rather than adding, so saveNum always mirrors
            // the helper.
            saveNum = tradeSaveHelper.SaveNum;
            //下载下一页的数据
            if (response.HasNext)
            {
                // Parsed as (total known and total < pageIndex*Pagesize) or downNum > 20000. With
                // TotalResults 250 and Pagesize 100, page 3 gives 250 < 300 and stops, and page 2
                // gives 250 < 200 false, so it continues.
                if (response.TotalResults != 0 && response.TotalResults < pageIndex * Pagesize || downNum > 20000) // 京东会出现一个情况淘宝京东订单返回的总数据为 1000（API限制）pageIndex 递归到1000条 后还会触发请求1000条（可能有新订单进来，需要做限制）
                {
                    return result;
                }
                // A false from any deeper page propagates back up as this call's result.
                result = DownData(status, pageIndex + 1);
            }
            return result;
        }

        /// <summary>
        /// 按订单号下载，多个以逗号分隔
        /// </summary>
        public void DownByTids(string tids)
        {
            // Ids are sent in batches of at most 100, so 250 ids produce requests of 100, 100 and
            // 50.
            List<string> lstTid = tids.Split(',').ToList<string>();

            while (lstTid.Count > 0)
            {
                //取最多100条订单进行下载
                string tid;
                if (lstTid.Count > 100)
                {
                    tid = string.Join(",", lstTid.Take(100));
                    lstTid.RemoveRange(0, 100);
                }
                else
                {
                    tid = string.Join(",", lstTid);
                    lstTid.Clear();
                }

                TradesSoldIncrementGetResponse response = downSDK.GetSoldIncrement(task, koShop, tid);
                // A failed batch is only logged; the loop moves on, so other batches still
                // download.
                if (response.IsError)
                {
                    LogManager.GetLogger().FlowRecord(task, shopInfo, RecordType.RunFlow, string.Empty, "下载订单出错：" + response.ErrMsg + response.SubErrMsg);
                }
                else
                {
                    tradeSaveHelper.ConvertToERP(response, strState);
                }
            }
        }

        /// <summary>
        /// 下载退单信息
        /// </summary>
        public void DownRefunds()
        {
            try
            {
                int pageIndex = 1;
                while (true)
                {
                    // Queries with an empty status, and uses the same window and page size as the
                    // order download.
                    RefundsGetResponse response = downSDK.GetRefunds(shopInfo, startTime, endTime, "", pageIndex, Pagesize);
                    if (!response.IsError && response.Refunds != null && response.Refunds.Count > 0)
                    {
                        int refundStatus;
                        foreach (Refund refund in response.Refunds)
                        {
                            //手工订单匹配
                            refundStatus = DownLoadDAL.ConvertRefundStatusToERP(refund.Status);
                            CheckAddressRefund.UpdateRefund(refund, refundStatus, shopInfo);
                            CheckAddressRefund.SaveRefund(shopInfo, refund);
                        }
                    }
                    // Also exits on an error response with no refunds, so a failing request cannot
                    // loop forever.
                    if (!response.HasNext || response.Refunds == null || response.Refunds.Count < 1)
                    {
                        break;
                    }
                    pageIndex++;
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the whole refund run, but refunds from earlier pages have
                // already been passed on.
                LogManager.GetLogger().Write(task, shopInfo, "定时下载退款出错：" + ex.Message, LogType.ApplicationError);
            }
        }

        /// <summary>
        /// Iterates the states passed here, not the stored list, but each page is still converted
        /// against the stored strState.
        /// </summary>
        public void AmazonStartTradeData(Dictionary<string, string> lstState)
        {
            foreach (KeyValuePair<string, string> state in lstState)
            {
                tradeSaveHelper.FlowRecord(RecordType.RunFlow, "开始下载订单：" + state.Key);

                //分页参数
                string Token = "1";
                // The token starts non-empty so that the while loop makes at least one request per
                // status.
                int Pageindex = 1;

                try
                {
                    // Cleared per status so the next-page token from the previous status is not
                    // carried into this one. The token travels between pages only inside
                    // task.TaskPara, which reaches GetSoldIncrement with task.
                    task.TaskPara = string.Empty;
                    //判断分页下载是否下载下一次
                    while (!string.IsNullOrEmpty(Token))
                    {
                        tradeSaveHelper.FlowRecord(RecordType.RunFlow, "开始下载订单【" + state.Key + "】第" + Pageindex + "页");

                        TradesSoldIncrementGetResponse response = downSDK.GetSoldIncrement(task, koShop, Pagesize, Pageindex, startTime, endTime, state.Key, false);

                        if (!string.IsNullOrEmpty(response.NextToken))
                        {
                            task.TaskPara = response.NextToken;
                        }
                        else
                        {
                            task.TaskPara = string.Empty;
                            Token = string.Empty;
                        }

                        downNum += response.Trades.Count;
                        tradeSaveHelper.ConvertToERP(response, strState);
                        saveNum = tradeSaveHelper.SaveNum;

                        // Post-increment logs the page just finished and then advances the counter
                        // for the next request.
                        tradeSaveHelper.FlowRecord(RecordType.RunFlow, "完成订单【" + state.Key + "】第" + Pageindex++ + "页");
                    }
                }
                catch (Exception ex)
                {
                    // An exception abandons only the current status; the foreach continues with
                    // the next one.
                    tradeSaveHelper.FlowRecord(RecordType.RunFlow, "订单下载出错：" + ex.Message);
                }
            }

            //订单下载完成后，保存到数据库中
            tradeSaveHelper.LastSaveTradeData();
            tradeSaveHelper.FlowRecord(RecordType.RunFlow, string.Format("订单下载总数：{0} ", downNum));
            tradeSaveHelper.FlowRecord(RecordType.RunFlow, string.Format("保存成功记录数：{0} ", saveNum + tradeSaveHelper.SaveNum));

        }

        public bool DownSellerMsg(int pageIndex)
        {
            bool result = true;
            LogManager.GetLogger().FlowRecord(task, koShop.WebShopInfo, RecordType.RunFlow, string.Empty, string.Format("开始下载卖家备注，第{0}页", pageIndex));


            TradeRemarkGetReponse response = downSDK.GetTeadeRemark(koShop, pageIndex, startTime, endTime, 1);
            if (response.IsError)
            {
                LogManager.GetLogger().FlowRecord(task, koShop.WebShopInfo,RecordType.RunFlow, string.Empty, string.Format("下载卖家备注出错：{0}，{1}", response.ErrMsg, response.SubErrMsg));
                return false;
            }
            // Stops when the remarks already counted reach the reported total, or when the page is
            // empty.
            if (response.TotalResults <= remarkDownNum || response.RemarkLists == null || response.RemarkLists.Count == 0)
            {
                return true;
            }
            remarkDownNum += response.RemarkLists.Count;
            LogManager.GetLogger().FlowRecord(task, koShop.WebShopInfo, RecordType.RunFlow, string.Empty, string.Format("开始解析并保存卖家备注，第{0}页，共{1}条", pageIndex, response.RemarkLists.Count));
            sellerMsg.PaseJDSellerMsg(response);
            LogManager.GetLogger().FlowRecord(task, koShop.WebShopInfo,RecordType.RunFlow, string.Empty, string.Format("结束解析并保存卖家备注，第{0}页", pageIndex));
         
            if (response.TotalResults > remarkDownNum)
            {
                // With TotalResults 150 and Pagesize 100, page 2 gives 150 < 200, so recursion
                // stops even if remarkDownNum has not reached the total.
                if (response.TotalResults != 0 && response.TotalResults < pageIndex * Pagesize)
                {
                    return result;
                }
                DownSellerMsg(pageIndex + 1);
            }

            return result;
        }
    }
}
