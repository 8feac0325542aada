/*
 * Downloads a shop's orders for a date range and a set of order states, passes each downloaded
 * page to TradeSaveHelper for conversion to ERP, and reports progress on the task. For most shop
 * types, StartTradeData first asks for each state's total to work out page counts. A producer task
 * then downloads pages, one child task per state, into a ConcurrentQueue, while a consumer loop
 * dequeues and converts them until the producer is done and the queue is empty, or until the
 * heartbeat reports the task stopped. Amazon pages sequentially by a token, and Wish makes one
 * request per state. The counters that SetTaskStatu turns into a percentage are shared by these
 * paths, and LastSaveTradeData is called last to finish saving. DownRefunds is separate and pages
 * through refunds to update each one.
 */
using Kingdee.ECP.ILogger;
using Kingdee.ECP.KODataConverter;
using Kingdee.ECP.KOSDKFacade;
using Kingdee.ECP.LogFactory;
using Kingdee.ECP.Model;
using Kingdee.ECP.Resources;
using Kingdee.ECP.SDKInterface;
using Kingdee.ECP.SQLServerDAL;
using Kingdee.Order100.SDK.Response;
using Kingdee.Utilities;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TaskStatus = Kingdee.ECP.Model.TaskStatus;

namespace Kingdee.ECP.Bussiness
{
    /// <summary>
    ///  获取订单
    /// </summary>
    public class TradesSoldGet
    {
        /// <summary>
        /// Used as the Ebay page size and also as a padding term in the progress denominator pNum.
        /// </summary>
        const int THPAGE = 20;
        /// <summary>
        /// One entry per state key given to the constructor; GetRecordByState later fills in each
        /// entry's Total and PageCount.
        /// </summary>
        readonly List<TradeStateContainer> tradeStateList;//订单状态
        private readonly TaskInfo task;
        private readonly WebShopInfo shopInfo;
        private readonly DateTime startTime;
        private readonly DateTime endTime;
        readonly int dateType;

        private readonly KOOrder downSDK;//电商api
        private readonly KOShop koShop;
        private readonly TradeSaveHelper tradeSaveHelper;
        /// <summary>
        /// Hand-off between the download tasks (producers) and the conversion loop in
        /// StartTradeData (consumer).
        /// </summary>
        ConcurrentQueue<TradeDownObject> downObj;
        private int sumNum = 0;//总记录数
        private int convertNum = 0;//转换记录数
        private int finshNum = 0;//完成记录数
        private int errorNum = 0;//错误记录数
        /// <summary>
        /// Progress denominator, set to sumNum * 2 + THPAGE, so a record counts once when
        /// downloaded and once when finished.
        /// </summary>
        private int pNum = 0;//进度条
        private int saveNum = 0;//保存记录数
        private int downNum = 0;//下载数
        /// <summary>
        /// Default only; the constructor replaces it with the shop's configured size.
        /// </summary>
        int Pagesize = 100;
        /// <summary>
        /// A running sequence across all states and pages, not the page number within a state.
        /// </summary>
        int curPageIndex = 1;//当前页码
        /// <summary>
        /// Holds the same state keys as tradeStateList; it is passed to every ConvertToERP call.
        /// </summary>
        List<string> strState;
        /// <summary>
        /// 电商订单下载参数  TradesSoldGet
        /// </summary>
        /// <param name="task">任务实体</param>
        /// <param name="shopInfo">店铺实体</param>
        /// <param name="lstState">订单状态</param>
        /// <param name="startTime">开始时间</param>
        /// <param name="endTime">结束时间</param>
        /// <param name="dateT">查询条件：0按下单时间查询 1按修改时间查询</param>
        public TradesSoldGet(TaskInfo task, WebShopInfo shopInfo,
            Dictionary<string, string> lstState,
            DateTime startTime, DateTime endTime, int dateT = 1, bool isMerge = false)
        {
            this.task = task;
            this.shopInfo = shopInfo;
            this.startTime = startTime;
            this.endTime = endTime;
            this.dateType = dateT;
            // Ebay ignores the configured page size and always uses THPAGE.
            this.Pagesize = CommDAL.GetPageSize(shopInfo);
            if (shopInfo.WebShopType == ShopType.Ebay)
            {
                Pagesize = THPAGE;
            }
            this.tradeStateList = new List<TradeStateContainer>();
            this.downSDK = new KOOrder();
            this.koShop = new KOShop();
            // The shop wrapper is initialised here because every SDK call in this class receives
            // it.
            this.koShop.Init(shopInfo, true);
            this.tradeSaveHelper = new TradeSaveHelper(task, shopInfo, startTime, endTime, dateT, isMerge);


            this.downObj = new ConcurrentQueue<TradeDownObject>();
            this.strState = new List<string>();
            // Dictionary key becomes State and value becomes StateName, so states are unique.
            foreach (var kOobj in lstState)
            {
                tradeStateList.Add(new TradeStateContainer { State = kOobj.Key, StateName = kOobj.Value });
                strState.Add(kOobj.Key);
            }

        }
        /// <summary>
        /// 电商订单下载 TradesSoldGet  WishGet 的总接口
        /// </summary>
        public bool StartTradeData()
        {
            // Amazon and Wish skip the total-count phase and the queue. pNum is still 0 on these
            // paths, so SetTaskStatu reports the floor value of 10 throughout. The method returns
            // true even if their downloads log errors.
            if (this.shopInfo.WebShopType == ShopType.Amazon)
            {
                finshNum = 100;
                SetTaskStatu();
                AmazonStartTradeData();
                return true;
            }
            else if (this.shopInfo.WebShopType == ShopType.Wish)
            {
                finshNum = 100;
                SetTaskStatu();
                WishStartTradeData();
                return true;
            }
            bool isSucceed = true;
            tradeSaveHelper.StartTime();
            TaskDAL.SetProgressStatus(task.TaskId, 5, "开始下载总记录数");
            #region 下载总记录数
            // Counting runs sequentially before any download starts, because DownPageData relies
            // on each state's PageCount.
            foreach (var tradeStateObj in tradeStateList)
            {
                GetRecordByState(tradeStateObj);
            }
            sumNum = System.Convert.ToInt32(tradeStateList.Sum(s => s.Total));
            // Example: 500 records give pNum = 500 * 2 + 20 = 1020.
            pNum = sumNum * 2 + THPAGE;
            int PageCount = tradeStateList.Sum(s => s.PageCount);

            SetTaskStatu();

            tradeSaveHelper.FlowRecord(RecordType.Flow, string.Format("预计下载订单记录数:{0} 页数：{1}", sumNum, PageCount));

            tradeSaveHelper.StopRecord("下载总页数");
            #endregion

            // downRecordData starts its per-state tasks with AttachedToParent, so this task
            // completes only after every state has finished downloading.
            Task downDataTask = Task.Factory.StartNew(() =>
            {
                downRecordData();
            });

            Task taskt = Task.Factory.StartNew(() =>
            {
                while (true)
                {
                    try
                    {
                        // Draining continues while items remain, even after the producer has
                        // finished.
                        if (downDataTask.IsCompleted && downObj.IsEmpty)
                        {
                            break;
                        }
                        // A stop request ends the loop at once, and any pages still queued are
                        // left unconverted.
                        if (TaskStatus.Stopped == TaoBaoDAL.TaskHeartBeat(task))
                        {
                            tradeSaveHelper.FlowRecord(RecordType.Flow, "任务中止");
                            break;
                        }
                        // Polls every 200 ms while the producers have queued nothing.
                        if (downObj.Count < 1)
                        {
                            Thread.Sleep(200);
                            continue;
                        }
                        SetTaskStatu();
                        TradeDownObject t;
                        if (!downObj.TryDequeue(out t))
                            continue;

                        tradeSaveHelper.StartTime();
                        tradeSaveHelper.ConvertToERP(t.ResObj, strState);

                        // convertNum and finshNum both grow by the page's trade count once the
                        // page has been converted.
                        convertNum += t.ResObj.Trades.Count;
                        SetTaskStatu();

                        finshNum += t.ResObj.Trades.Count;
                        SetTaskStatu();
                    }
                    catch (Exception ex)
                    {
                        // A page that fails to convert is logged and dropped, and the loop goes on
                        // with the next page.
                        tradeSaveHelper.FlowRecord(RecordType.Flow, "O数据保存出错：" + ex.Message);
                        tradeSaveHelper.FlowRecord(RecordType.Exception, "数据保存出错：" + ex.ToString());
                    }
                }
            });
            // Both tasks must finish before the final save so that every converted page is
            // included.
            downDataTask.Wait();
            taskt.Wait();
            tradeSaveHelper.FlowRecord(RecordType.Flow, "开始数据保存");

            try
            {

                // Saves whatever ConvertToERP has left for the final step.
                tradeSaveHelper.LastSaveTradeData();
                tradeSaveHelper.FlowRecord(RecordType.Flow, string.Format("预计下载订单总数:{0}, 订单下载总数：{1} ", sumNum, downNum));
                tradeSaveHelper.FlowRecord(RecordType.Flow, string.Format("保存成功记录数：{0} ", saveNum + tradeSaveHelper.SaveNum));
                // Setting finshNum to pNum makes (pNum + downNum) * 100 / pNum at least 100, so
                // the clamp reports exactly 100.
                finshNum = pNum;
                SetTaskStatu();
                tradeSaveHelper.OutPutTime(sumNum);
            }
            catch (Exception ex)
            {
                tradeSaveHelper.FlowRecord(RecordType.Flow, "数据保存出错：" + ex.Message);
                isSucceed = false;
            }
            // This is false only when the final save phase throws; download and conversion errors
            // are only logged.
            return isSucceed;
        }
        #region 下载Amazon
        public void AmazonStartTradeData()
        {
            foreach (var tradeStateObj in tradeStateList)
            {
                tradeSaveHelper.FlowRecord(RecordType.Flow, "开始下载订单：" + tradeStateObj.StateName);
                // "1" only makes the loop run at least once. The real token travels to the next
                // call in task.TaskPara, which is cleared for each state so that state starts from
                // its first page.
                string nextToken = "1";//每次记录并传回api下一次的token，treadget在执行中转换为amazon需要的token
                int curPage = 1;
                try
                {
                    task.TaskPara = string.Empty;
                    while (!string.IsNullOrEmpty(nextToken))
                    {
                        tradeSaveHelper.FlowRecord(RecordType.Flow, "开始下载订单【" + tradeStateObj.StateName + "】第" + curPage + "页");

                        var resAmazonObj = downSDK.GetWebOrderSummaryList(task, koShop, Pagesize, curPage, startTime, endTime, tradeStateObj.State, 3, dateType) as TradesSoldGetResponse;
                        // An empty NextToken ends paging for this state after the current page is
                        // converted.
                        if (!string.IsNullOrEmpty(resAmazonObj.NextToken))
                        {
                            task.TaskPara = resAmazonObj.NextToken;
                        }
                        else
                        {
                            task.TaskPara = string.Empty;
                            nextToken = string.Empty;
                        }

                        tradeSaveHelper.ConvertToERP(resAmazonObj, strState);

                        convertNum += resAmazonObj.Trades.Count;
                        downNum += resAmazonObj.Trades.Count;
                        SetTaskStatu();

                        // curPage is incremented only after the message is built.
                        tradeSaveHelper.FlowRecord(RecordType.Flow, "完成订单【" + tradeStateObj.StateName + "】第" + curPage++ + "页");
                    }
                }
                catch (Exception ex)
                {
                    // An exception ends paging for this state only, and the loop moves on to the
                    // next state.
                    tradeSaveHelper.FlowRecord(RecordType.Flow, "订单下载出错：" + ex.Message);
                }
            }
            // The summary uses sumNum, which this path never sets.
            tradeSaveHelper.LastSaveTradeData();
            tradeSaveHelper.FlowRecord(RecordType.Flow, string.Format("预计下载订单总数:{0}, 订单下载总数：{1} ", sumNum, downNum));
            tradeSaveHelper.FlowRecord(RecordType.Flow, string.Format("保存成功记录数：{0} ", saveNum + tradeSaveHelper.SaveNum));
        }
        #endregion

        #region WishGet
        /// <summary>
        /// Wish sends one request for page 1 per state and does no further paging.
        /// </summary>
        public void WishStartTradeData()
        {
            foreach (var tradeStateObj in tradeStateList)
            {
                tradeSaveHelper.FlowRecord(RecordType.Flow, "开始下载订单：【" + tradeStateObj.StateName + "】");
                int curPage = 1;
                try
                {
                    task.TaskPara = string.Empty;
                    var resAmazonObj = downSDK.GetWebOrderSummaryList(task, koShop, Pagesize, curPage, startTime, endTime, tradeStateObj.State, 3, dateType) as TradesSoldGetResponse;

                    tradeSaveHelper.ConvertToERP(resAmazonObj, strState);

                    convertNum += resAmazonObj.Trades.Count;
                    downNum += resAmazonObj.Trades.Count;
                    SetTaskStatu();

                    tradeSaveHelper.FlowRecord(RecordType.Flow, "完成订单【" + tradeStateObj.StateName + "】总数：" + resAmazonObj.Trades.Count);
                }
                catch (Exception ex)
                {
                    tradeSaveHelper.FlowRecord(RecordType.Flow, "订单下载出错：" + ex.Message);
                }
            }
            tradeSaveHelper.LastSaveTradeData();
            // downNum is logged as both the expected and the downloaded count.
            tradeSaveHelper.FlowRecord(RecordType.Flow, string.Format("预计下载订单总数:{0}, 订单下载总数：{1} ", downNum, downNum));
            tradeSaveHelper.FlowRecord(RecordType.Flow, string.Format("保存成功记录数：{0} ", saveNum + tradeSaveHelper.SaveNum));

        }
        #endregion
        /// <summary>
        /// 退款单下载 （taobao天猫京东）
        /// </summary>
        public void DownRefunds()
        {
            try
            {
                DateTime curstartTime;
                // The window start is limited to 29 days ago, and the end is always now, not
                // endTime. Example: a startTime 45 days ago becomes now minus 29 days.
                if ((DateTime.Now - startTime).TotalDays > 29)
                {
                    curstartTime = DateTime.Now.AddDays(-29);
                }
                else
                {
                    curstartTime = startTime;
                }
                DateTime curEndTime = DateTime.Now;
                int curPage = 1;
                while (true)
                {

                    var refundRes = downSDK.GetRefunds(shopInfo, curstartTime, curEndTime, "", curPage, Pagesize);


                    // Refunds are updated only from non-error pages that contain at least one
                    // refund.
                    if (!refundRes.IsError && refundRes.Refunds != null && refundRes.Refunds.Count > 0)
                    {
                        foreach (var refund in refundRes.Refunds)
                        {
                            var status = DownLoadDAL.ConvertRefundStatusToERP(refund.Status);
                            CheckAddressRefund.UpdateRefund(refund, status, shopInfo);
                        }
                    }
                    // Paging stops when there is no next page or the page is empty, which includes
                    // an error response with no refunds.
                    if (!refundRes.HasNext || refundRes.Refunds == null || refundRes.Refunds.Count < 1)
                        break;

                    curPage++;
                }
            }
            catch (Exception ex)
            {
                // Refunds already updated stay updated when a later page throws.
                LogManager.GetLogger().Write(task, shopInfo, "定时下载退款出错：" + ex.Message, LogType.Error);
            }

        }
        /// <summary>
        /// 设置任务状态
        /// </summary>
        void SetTaskStatu()
        {
            // The value is floored at 10 and capped at 100, and stays 10 until both finshNum and
            // pNum are positive. Example: pNum 1020, downNum 500 and finshNum 200 give 700 * 100 /
            // 1020 = 68.
            int processvalue = 10;
            if (finshNum > 0 && pNum > 0)
            {
                processvalue = (finshNum + downNum) * 100 / pNum;
                processvalue = processvalue < 10 ? 10 : processvalue;
                processvalue = processvalue > 100 ? 100 : processvalue;
            }
            TaskDAL.SetProgressStatus(task.TaskId, processvalue,
              string.Format("总记录数： {0}，下载记录数据：{1}，转换存记录：{2}，保存记录：{3}  保存错误:{4} ",
             sumNum, downNum, convertNum, (saveNum + tradeSaveHelper.SaveNum), (errorNum + tradeSaveHelper.SaveErrorNum)));
        }
        /// <summary>
        /// 统计总记录数，和总页数
        /// </summary>
        void GetRecordByState(TradeStateContainer tradeStateObj)
        {

            var tradeOrderState = downSDK.GetWebOrderIdList(task, koShop, startTime, endTime, tradeStateObj.State, dateType) as TradesSoldGetResponse;

            // With a null response, Total and PageCount keep their defaults of 0, so the
            // non-Aliexpress path downloads nothing for this state.
            if (tradeOrderState == null)
            {
                return;
            }
            if (tradeOrderState.IsError)
            {
                tradeStateObj.Total = 0;
                tradeStateObj.PageCount = 0;
                tradeSaveHelper.FlowRecord(RecordType.Flow, string.Format("下载State:{0} 记录数出错：{1}", tradeStateObj.StateName, tradeOrderState.ErrMsg + ":" + tradeOrderState.SubErrMsg));

                return;
            }

            tradeStateObj.Total = tradeOrderState.TotalResults;

            if (tradeOrderState.TotalResults > 0)
            {
                // Float division is rounded up, so Total 250 with Pagesize 100 gives 3 pages. With
                // a total of 0, PageCount stays 0.
                tradeStateObj.PageCount = (int)Math.Ceiling((float)tradeStateObj.Total / (float)Pagesize);
            }
            tradeSaveHelper.FlowRecord(RecordType.Flow, string.Format("订单状态：{0} 记录数：{1}", tradeStateObj.StateName, tradeStateObj.Total));

        }
        /// <summary>
        /// 下载记录数据
        /// </summary>
        void downRecordData()
        {
            foreach (var tradeStateObj in tradeStateList)
            {
                // Each state gets its own concurrent child task; the counters and queue are shared
                // by all of them.
                Task.Factory.StartNew(() =>
                {
                    DownPageData(tradeStateObj);
                }, TaskCreationOptions.AttachedToParent);
            }
        }
        /// <summary>
        /// 分页下载数据 部分平台没有返回记录数，所以单独处理
        /// </summary>
        void DownPageData(TradeStateContainer tradeStateObj)
        {
            // The non-Aliexpress path trusts the precomputed PageCount, and a page that errors
            // does not stop the pages after it.
            if (shopInfo.WebShopType != ShopType.Aliexpress)
            {
                for (int i = 1; i <= tradeStateObj.PageCount; i++)
                {

                    var res = DownTrade(tradeStateObj, i);

                    // Waits 300 ms after a page whenever the consumer still has a backlog.
                    if (!downObj.IsEmpty)
                    {
                        Thread.Sleep(300);
                    }

                    // The heartbeat is checked after every page, so a stop ends this state's
                    // downloads early.
                    if (TaskStatus.Stopped == TaoBaoDAL.TaskHeartBeat(task))
                    {
                        return;
                    }
                }
            }
            else
            {
                int pageIndex = 1;
                bool hasNext = true;
                while (hasNext)
                {
                    var res = DownTrade(tradeStateObj, pageIndex);
                    // On Aliexpress, a null or error page stops this state, because HasNext is the
                    // only paging signal.
                    if (res == null)
                        return;

                    if (res.IsError)
                    {
                        return;
                    }

                    if (TaskStatus.Stopped == TaoBaoDAL.TaskHeartBeat(task))
                    {
                        return;
                    }
                    hasNext = res.HasNext;
                    pageIndex++;
                }
            }
        }
        /// <summary>
        /// 下载分页数据
        /// </summary>
        TradesSoldGetResponse DownTrade(TradeStateContainer tradeStateObj, int pageIndex)
        {
            // This progress line is written with the Exception record type.
            tradeSaveHelper.FlowRecord(RecordType.Exception,
                string.Format("订单状态：{0}  页数：{1} /{2} 记录数：{3}", tradeStateObj.StateName, pageIndex, tradeStateObj.PageCount, tradeStateObj.Total));
            var tradeOrder = downSDK.GetWebOrderSummaryList(task, koShop, Pagesize, pageIndex, startTime, endTime, tradeStateObj.State, 3, dateType) as TradesSoldGetResponse;
            if (tradeOrder == null)
                return null;

            if (tradeOrder.IsError)
            {
                tradeSaveHelper.FlowRecord(RecordType.Flow, string.Format("订单状态：{0} 页数：{1}  下载订单出错：{2}",
                    tradeStateObj.StateName, pageIndex, tradeOrder.ErrMsg + ":" + tradeOrder.SubErrMsg));
                return tradeOrder;
            }

            // PageIndex gets the shared curPageIndex sequence, not the pageIndex argument.
            TradeDownObject downObjStruct = new TradeDownObject { ResObj = tradeOrder, State = tradeStateObj.State, PageIndex = curPageIndex++ };
            downObj.Enqueue(downObjStruct);

            // downNum counts trades when they are queued, before they are converted.
            downNum += tradeOrder.Trades.Count;
            SetTaskStatu();
            return tradeOrder;
        }
    }
    #region struct

    /// <summary>
    /// 订单状态实体
    /// </summary>
    public class TradeStateContainer
    {
        public string State { get; set; }
        public string StateName { get; set; }
        public long Total { get; set; }
        public int PageCount { get; set; }


    }
    public class TradeDownObject
    {
        public TradesSoldGetResponse ResObj { get; set; }
        public string State { get; set; }
        public int PageIndex { get; set; }
    }
    #endregion
}
