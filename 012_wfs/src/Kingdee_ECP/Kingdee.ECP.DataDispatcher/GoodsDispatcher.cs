/*
 * Downloads goods, categories, attribute names and values, and SKUs from web shops. Each public
 * method builds a shop client and a data converter from the shop info, gets a goods operator and a
 * goods converter from them, fetches raw responses, converts them into model lists and passes
 * those lists to TaoBaoDAL. The larger downloads split their work into pages or index slices. They
 * run private worker methods through delegate BeginInvoke, poll WaitAll once a second up to a
 * configured limit, and either return null on timeout or merge the workers' lists in order. The
 * inputs chain together: catalog download reads CID2 from a goods list, the attribute downloads
 * take a catalog list, and SKU download takes a goods list. The two mode properties are read by
 * the workers too, so set them before a download starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Text;

using Kingdee.ECP.Model;
using Kingdee.ECP.Resources;
using Kingdee.ECP.SQLServerDAL;
using Kingdee.ECP.DataConverterInterface;
using Kingdee.ECP.SDKInterface;
using Kingdee.ECP.DataConverterFactory;
using Kingdee.Order100.SDK.Response;

namespace Kingdee.ECP.DataDispatcher
{
    /// <summary>
    /// Apart from the two mode properties it keeps no state between calls. Each async worker gets
    /// fresh operator and converter instances, while all workers share the task, the shop client
    /// and the input lists.
    /// </summary>
    public class GoodsDispatcher
    {
        #region 获取商品信息 原方法

        /// <summary>
        /// 是否下载库存商品(取七天内库存变更的商品)
        /// </summary>
        public bool IsDownInventoryGoods { get; set; }

        /// <summary>
        /// 是否下载网店库存商品
        /// </summary>
        public int IsInventoryGoods { get; set; }

        /// <summary>
        /// 根据NumIID下载商品信息
        /// </summary>
        /// <param name="task"></param>
        /// <param name="shopInfo"></param>
        /// <param name="numIIDs"></param>
        /// <returns></returns>
        public List<WebshopGoods> DownloadGoodsByNumIID(TaskInfo task, WebShopInfo shopInfo, string[] numIIDs)
        {
            List<WebshopGoods> webGoods = new List<WebshopGoods>();
            // A null or empty id array returns an empty list before any shop client or converter
            // is built.
            if (numIIDs == null || numIIDs.Length <= 0) return webGoods;
            IWebShop webShop = SDKDispatcher.GetWebShop(shopInfo);

            IDataConverter dataConverter = DataConverterManager.GetDataConverter(shopInfo);
            IGoodsOperator goodsOperator = webShop.GetGoodsOperator();
            IGoodsConverter goodsConverter = dataConverter.GetGoodsConverter();
            // Ids are fetched one at a time on the calling thread. Each record is pre-filled with
            // the shop's FID, id, type and the NumIID, so the converter only has to add detail
            // fields.
            foreach (string id in numIIDs)
            {
                WebshopGoods goods = new WebshopGoods()
                {
                    WebShopFID = shopInfo.FID,
                    WebshopID = shopInfo.WebshopID,
                    WebShopType = shopInfo.WebShopType,
                    Numiid = id
                };
                object data = goodsOperator.GetGoodsDetails(task, webShop, id);
                // A record is kept only when the converter reports success, so ids whose detail
                // could not be converted drop out of the result without any log here.
                if (goodsConverter.ConvertGoodsDetail(task, webShop.WebShopInfo, data, goods))
                {
                    webGoods.Add(goods);
                }
            }
            // The whole batch goes to TaoBaoDAL.GetOnSaleWebshopGoods once, after all ids, even
            // when no record was kept.
            TaoBaoDAL.GetOnSaleWebshopGoods(webShop.WebShopInfo, webGoods);
            return webGoods;
        }

        /// <summary>
        /// 下载商品------测试使用
        /// </summary>
        /// <param name="task"></param>
        /// <param name="shopInfo"></param>
        /// <returns></returns>
        public List<WebshopGoods> DownloadOnSaleWebshopGoods(TaskInfo task, WebShopInfo shopInfo)
        {
            // Counts the shop's goods, resets stored goods status, spreads the pages over async
            // workers running the private DownloadWebshopGoods overload, waits for them and merges
            // their lists. Returns an empty list when no shop client exists or the count is zero,
            // and null on timeout.
            List<WebshopGoods> webGoods = new List<WebshopGoods>();

            IWebShop webShop = SDKDispatcher.GetWebShop(shopInfo);
            IDataConverter dataConverter = DataConverterManager.GetDataConverter(shopInfo);

            if (webShop == null)
            {
                LogProxy.Logger().FlowRecord(task, shopInfo, ILogger.RecordType.业务执行错误, string.Empty, "网店数据有误，无法创建下载服务");
                return webGoods;
            }

            IGoodsOperator goodsOperator = webShop.GetGoodsOperator();
            IGoodsConverter goodsConverter = dataConverter.GetGoodsConverter();
            int totalCount = 0; //商品总数
            int maxGoodsCountPerThread = ECPConfig.ThreadNum; //最大线程数
            int pageSize = 1; //开启线程后，每个线程下载一个NumIID所对应的商品信息
            int pageEach = 1; //每个线程下载的NumIID总数
            int threadNum = ECPConfig.ThreadNum; //总共开启的线程数
            object numiidListData = null;
            // IsDownInventoryGoods picks the count source: either all on-sale NumIIDs, or the
            // goods whose stock changed between seven days ago and now.
            if (!this.IsDownInventoryGoods)
            {
                //获取NumIID总数
                numiidListData = goodsOperator.GetGoodsNumIIdList(task, webShop);
            }
            else
            {
                //获取七天内更新过库存的商品总数
                numiidListData = goodsOperator.GetInventoryGoodsCount(task, webShop, DateTime.Now.AddDays(-7), DateTime.Now);
            }
            // Both kinds of response go through ConvertGoodsCount, and the resulting count drives
            // all page and worker sizing below.
            totalCount = goodsConverter.ConvertGoodsCount(task, shopInfo, numiidListData);
            LogProxy.Logger().FlowRecord(task, shopInfo, ILogger.RecordType.业务执行错误, string.Empty, string.Format("商品共{0}条。", totalCount));
            // Returning here skips the status reset below, so stored goods stay untouched when the
            // shop reports nothing.
            if (totalCount <= 0)
            {
                return webGoods;
            }
            // The two modes pass different status pairs. The reset runs once, before any worker
            // starts, and a later timeout return does not undo it.
            if (!this.IsDownInventoryGoods)
            {
                //将在售商品修改为在仓商品
                TaoBaoDAL.SetOnSaleGoodsInStock(task, shopInfo, "instock", "onsale");
            }
            else
            {
                //将在自动商品修改为在仓商品
                TaoBaoDAL.SetOnSaleGoodsInStock(task, shopInfo, "auto", "instock");
            }

            #region 获取线程数和每个线程需要下载NumIID的总数
            //计算并处理开启线程的数量
            if (totalCount <= maxGoodsCountPerThread)
            {
                // With few goods each page holds one goods and each worker fetches one page. For
                // example, 3 goods with ThreadNum 10 gives 3 workers, and worker i fetches page
                // i+1 of size 1. From here on maxGoodsCountPerThread holds the page count.
                maxGoodsCountPerThread = totalCount;
                threadNum = maxGoodsCountPerThread;
                pageSize = 1;
            }
            else
            {
                // Otherwise pageSize spreads the goods over ThreadNum pages: 95 goods with
                // ThreadNum 10 gives pageSize 10 and 10 pages. With 11 goods, pageSize is 2 and
                // there are 6 pages, yet threadNum stays 10, so workers 6 to 9 get start above end
                // and return empty lists.
                pageSize = (int)Math.Ceiling((float)totalCount / (float)maxGoodsCountPerThread);
                maxGoodsCountPerThread = (int)Math.Ceiling((float)totalCount / (float)pageSize);
                //如果单个进程下载的商品数大于最大下载数
                if (pageSize > ECPConfig.GoodsMaxNum)
                {
                    // When a page would exceed GoodsMaxNum, the page size is capped and each
                    // worker takes several pages. For example, 1000 goods with ThreadNum 10 and
                    // GoodsMaxNum 50 gives pageSize 50, 20 pages and pageEach 2, so worker i
                    // fetches pages 2i+1 and 2i+2.
                    threadNum = ECPConfig.ThreadNum;
                    pageSize = ECPConfig.GoodsMaxNum;
                    maxGoodsCountPerThread = (int)Math.Ceiling((float)totalCount / (float)pageSize);
                    pageEach = (int)Math.Ceiling((float)maxGoodsCountPerThread / (float)threadNum);
                }
            }
            #endregion

            // BeginInvoke on this delegate runs the worker on the thread pool, which is why each
            // worker below gets its own operator and converter rather than sharing the ones above.
            GetGoodsHandler ggh = new GetGoodsHandler(DownloadWebshopGoods);
            IAsyncResult[] aresults = new IAsyncResult[threadNum];
            System.Threading.WaitHandle[] waitHandle = new System.Threading.WaitHandle[threadNum];
            for (int i = 0; i < threadNum; i++)
            {
                IGoodsOperator goodsOperatorEx = webShop.GetGoodsOperator();
                IGoodsConverter goodsConverterEx = dataConverter.GetGoodsConverter();

                //每一个线程需要下载的NumIID的起始位置
                int start = i * pageEach + 1;
                //每一个线程需要下载的NumIID的结束位置
                int end = (i + 1) * pageEach;
                // Page ranges are 1-based and inclusive. Clipping to the page count keeps the last
                // worker from asking for pages past the end.
                if (end > maxGoodsCountPerThread)
                {
                    end = maxGoodsCountPerThread;
                }
                // The first two nulls fill the worker's startTime and endTime and the last two are
                // the callback and state, so workers started here never get a time window.
                aresults[i] = ggh.BeginInvoke(task, webShop, goodsOperatorEx, goodsConverterEx, pageSize, start, end, null, null, null, null);
                waitHandle[i] = aresults[i].AsyncWaitHandle;
            }

            #region 等待下载商品完毕
            // WaitAll waits up to one second per check. After DownloadDataTimeOutSecond failed
            // checks the flag is set, and the next failed check breaks out, so the wait runs about
            // one second past the configured value. Workers still running are left running.
            int second = 0;
            bool isOutTime = false;
            while (!WaitHandle.WaitAll(waitHandle, 1000, false))
            {
                if (isOutTime) break;
                second++;
                if (second > ECPConfig.DownloadDataTimeOutSecond)
                {
                    isOutTime = true;
                }
            }
            // On timeout the method returns null instead of a list and never calls EndInvoke, so
            // the results of finished workers are dropped too. Callers must handle null.
            if (isOutTime)
            {
                LogProxy.Logger().FlowRecord(task, shopInfo, ILogger.RecordType.业务执行错误, string.Empty, string.Format("任务超时，自动终止。超时时间:{0}分钟", ECPConfig.DownloadDataTimeOut));
                return null;
            }
            #endregion

            // EndInvoke runs in worker order, so the merged list keeps page order. An exception
            // thrown inside a worker is rethrown from EndInvoke here.
            for (int i = 0; i < threadNum; i++)
            {
                List<WebshopGoods> goodses = ggh.EndInvoke(aresults[i]);
                if (goodses != null)
                {
                    webGoods.AddRange(goodses);
                }
            }
            return webGoods;
        }

        /// <summary>
        /// Matches the private worker overload of DownloadWebshopGoods so that overload can be run
        /// through BeginInvoke and EndInvoke.
        /// </summary>
        private delegate List<WebshopGoods> GetGoodsHandler(TaskInfo task, IWebShop webShop, IGoodsOperator goodsOperator, IGoodsConverter goodsConverter, int pageSize, int pageStart, int pageEnd, DateTime? startTime = null, DateTime? endTime = null);

        /// <summary>
        /// Single-threaded download with three platform loops (Youzan, FIVESTAR, VIP) and a
        /// count-then-page path for every other shop type. actSet, when given, receives a total and
        /// a done count as progress. Every path except the zero-count return hands the full list to
        /// TaoBaoDAL.GetOnSaleWebshopGoods before returning it.
        /// </summary>
        public List<WebshopGoods> DownloadWebshopGoods(TaskInfo task, WebShopInfo shopInfo, Action<int, int> actSet = null, DateTime? startTime = null, DateTime? endTime = null)
        {
            List<WebshopGoods> webGoods = new List<WebshopGoods>();

            IWebShop webShop = SDKDispatcher.GetWebShop(shopInfo);
            IDataConverter dataConverter = DataConverterManager.GetDataConverter(shopInfo);
            IGoodsOperator goodsOperator = webShop.GetGoodsOperator();
            IGoodsConverter goodsConverter = dataConverter.GetGoodsConverter();
            object numiidListData = null;

            //针对有赞平台获取在售商品信息或库存商品信息
            if (shopInfo.WebShopType == ShopType.Youzan)
            {
                // This platform reports progress only as 50 of 100 before the loop and 100 of 100
                // after it.
                if (actSet != null) actSet(100, 50);
                // The cursor starts as a non-empty placeholder only so the loop runs at least
                // once. Every request passes page size 30 and page 1, and the one value that
                // changes between calls is task.TaskPara, cleared here and then set to each
                // response's NextToken.
                string cursorToken = "1";
                task.TaskPara = string.Empty;
                while (!string.IsNullOrEmpty(cursorToken))
                {
                    numiidListData = goodsOperator.GetGoodsSummaryList(task, webShop, 30, 1, IsInventoryGoods, startTime, endTime);
                    List<WebshopGoods> webshopGoodsList = goodsConverter.ConvertGoodsSummaryList(task, webShop.WebShopInfo, numiidListData);

                    webGoods.AddRange(webshopGoodsList);

                    ItemsOnsaleGetResponse yzOnsaleResponse = numiidListData as ItemsOnsaleGetResponse;
                    // The loop ends when the response has no next token, or when it is not an
                    // ItemsOnsaleGetResponse, which includes a null response.
                    if (yzOnsaleResponse != null)
                    {
                        task.TaskPara = yzOnsaleResponse.NextToken;
                        cursorToken = yzOnsaleResponse.NextToken;
                    }
                    else
                    {
                        cursorToken = null;
                    }
                }
                if (actSet != null) actSet(100, 100);
                TaoBaoDAL.GetOnSaleWebshopGoods(webShop.WebShopInfo, webGoods);
                return webGoods;
            }

            if (shopInfo.WebShopType == ShopType.FIVESTAR)
            {
                if (actSet != null) actSet(100, 50);
                int pageNo = 1;
                task.TaskPara = string.Empty;
                // The page size comes from CommDAL for this shop, and pages are requested from 1
                // upward.
                int pageSize = CommDAL.GetPageSize(shopInfo);

                bool isHasnext = true;
                while (isHasnext)
                {
                    numiidListData = goodsOperator.GetGoodsSummaryList(task, webShop, pageSize, pageNo, IsInventoryGoods, startTime, endTime);
                    List<WebshopGoods> webshopGoodsList = goodsConverter.ConvertGoodsSummaryList(task, webShop.WebShopInfo, numiidListData);
                    webGoods.AddRange(webshopGoodsList);
                    var goodsListRes = numiidListData as ItemsOnsaleGetResponse;
                    if (goodsListRes != null)
                    {
                        // Paging stops when the response's TotalResults is below the page size or
                        // zero, compared here against the size of one page. With page size 50, a
                        // reply reporting 50 asks for the next page and one reporting 12 ends the
                        // loop.
                        long pageNum = goodsListRes.TotalResults;
                        if (pageNum < pageSize || goodsListRes.TotalResults == 0)
                        {
                            isHasnext = false;
                        }
                        pageNo++;
                    }
                    else
                    {
                        isHasnext = false;
                    }
                }
                LogProxy.Logger().FlowRecord(task, shopInfo, ILogger.RecordType.业务执行错误, string.Empty, string.Format("商品共{0}条。", webGoods.Count));

                if (actSet != null) actSet(100, 100);
                TaoBaoDAL.GetOnSaleWebshopGoods(webShop.WebShopInfo, webGoods);
                return webGoods;

            }

            if (shopInfo.WebShopType == ShopType.VIP)
            {
                if (actSet != null) actSet(100, 50);
                // This is the same cursor loop as Youzan, but it uses the configured page size and
                // advances the page number with each typed response.
                string cursorToken = "1";
                task.TaskPara = string.Empty;
                int pageNo = 1;
                int pageSize = CommDAL.GetPageSize(shopInfo);
                LogProxy.Logger().FlowRecord(task, shopInfo, ILogger.RecordType.业务执行错误, string.Empty, "开始下载网店在售商品信息。");
                while (!string.IsNullOrEmpty(cursorToken))
                {
                    numiidListData = goodsOperator.GetGoodsSummaryList(task, webShop, pageSize, pageNo, IsInventoryGoods, startTime, endTime);
                    List<WebshopGoods> webshopGoodsList = goodsConverter.ConvertGoodsSummaryList(task, webShop.WebShopInfo, numiidListData);

                    webGoods.AddRange(webshopGoodsList);


                    ItemsOnsaleGetResponse yzOnsaleResponse = numiidListData as ItemsOnsaleGetResponse;
                    if (yzOnsaleResponse != null)
                    {
                        task.TaskPara = yzOnsaleResponse.NextToken;
                        cursorToken = yzOnsaleResponse.NextToken;
                        pageNo++;
                    }
                    else
                    {
                        cursorToken = null;
                    }
                }

                LogProxy.Logger().FlowRecord(task, shopInfo, ILogger.RecordType.业务执行错误, string.Empty, "下载网店在售商品信息结束。");

                // When this returns true, goods whose stock changed in the last seven days are
                // appended after the on-sale goods, paged until HasNext is false. task.TaskPara
                // then holds that flag as text.
                if (TaoBaoDAL.GetDownInventoryGoods())
                {
                    pageNo = 1;
                    bool isHasnext = true;
                    LogProxy.Logger().FlowRecord(task, shopInfo, ILogger.RecordType.业务执行错误, string.Empty, "开始下载网店库存商品信息。");
                    while (isHasnext)
                    {
                        numiidListData = goodsOperator.GetInventoryGoodsSummaryList(task, webShop, pageSize, pageNo, DateTime.Now.AddDays(-7), DateTime.Now);
                        List<WebshopGoods> webshopGoodsList = goodsConverter.ConvertGoodsSummaryList(task, webShop.WebShopInfo, numiidListData);
                        webGoods.AddRange(webshopGoodsList);

                        ItemsInventoryGetResponse hsnResponse = numiidListData as ItemsInventoryGetResponse;
                        if (hsnResponse != null)
                        {
                            task.TaskPara = hsnResponse.HasNext.ToString();
                            isHasnext = hsnResponse.HasNext;
                            pageNo++;
                        }
                        else
                        {
                            isHasnext = false;
                        }
                    }
                    LogProxy.Logger().FlowRecord(task, shopInfo, ILogger.RecordType.业务执行错误, string.Empty, "下载网店库存商品信息结束。");

                }
                if (actSet != null) actSet(100, 100);

                //清除重复下载商品的数据
                if (webGoods != null && webGoods.Count > 1)
                {
                    // The on-sale and inventory lists can both contain the same item, so goods are
                    // grouped by Numiid and only groups with more than one record are picked out.
                    var query = from g in webGoods
                                group g by g.Numiid into newGroup
                                where newGroup.Count() > 1
                                select newGroup;
                    StringBuilder ids = new StringBuilder();
                    List<WebshopGoods> newGoods = new List<WebshopGoods>();
                    foreach (var item in query)
                    {
                        string strCid = "";
                        foreach (WebshopGoods goods in item)
                        {
                            // All records in a group share one Numiid, so only the first record of
                            // each group passes this check and is kept.
                            if (strCid != goods.Numiid)
                            {
                                strCid = goods.Numiid;
                                ids.Append(goods.Numiid.ToString()).Append(",");

                                newGoods.Add(goods);
                            }
                        }
                    }
                    // Wrapping the ids in commas makes Contains match whole ids only. For example,
                    // Numiids A, B, A, C, A give idList ",A,": all three A records are removed and
                    // the first A is re-added at the end, leaving B, C, A.
                    string idList = "," + ids.ToString();
                    webGoods.RemoveAll(x => idList.Contains("," + x.Numiid + ","));

                    webGoods.AddRange(newGoods);

                }
                TaoBaoDAL.GetOnSaleWebshopGoods(webShop.WebShopInfo, webGoods);
                return webGoods;
            }

            #region 其它平台
            // The count step mirrors DownloadOnSaleWebshopGoods, except that the caller's time
            // window is also passed to the on-sale count.
            if (!this.IsDownInventoryGoods)
            {
                //获取NumIID总数（在售商品）
                numiidListData = goodsOperator.GetGoodsNumIIdList(task, webShop, startTime, endTime);
            }
            else
            {
                // In inventory mode a missing bound defaults to seven days ago or to now, and the
                // same values are reused for every page below.
                if (!startTime.HasValue)
                {
                    startTime = DateTime.Now.AddDays(-7);
                }
                if (!endTime.HasValue)
                {
                    endTime = DateTime.Now;
                }
                //获取指定时间段内，库存发生变化的商品（卖出过的商品）（库存商品）
                numiidListData = goodsOperator.GetInventoryGoodsCount(task, webShop, startTime.Value, endTime.Value);
            }
            int totalCount = goodsConverter.ConvertGoodsCount(task, shopInfo, numiidListData);
            LogProxy.Logger().FlowRecord(task, shopInfo, ILogger.RecordType.业务执行错误, string.Empty, string.Format("商品共{0}条。", totalCount));
            // A zero count returns before GetOnSaleWebshopGoods and before any progress call.
            if (totalCount < 1) return webGoods;

            int pageNo1 = 1;
            int pageSize1 = CommDAL.GetPageSize(shopInfo);
            // Pages run while the earlier pages cover fewer than totalCount goods. For example, 45
            // goods with page size 20 fetch pages 1, 2 and 3, then stop because 45 is not above
            // 60.
            while (totalCount > pageSize1 * (pageNo1 - 1))
            {
                if (!this.IsDownInventoryGoods)
                {
                    numiidListData = goodsOperator.GetGoodsSummaryList(task, webShop, pageSize1, pageNo1, IsInventoryGoods, startTime, endTime);
                }
                else
                {
                    numiidListData = goodsOperator.GetInventoryGoodsSummaryList(task, webShop, pageSize1, pageNo1, startTime.Value, endTime.Value);
                }
                List<WebshopGoods> webshopGoodsList = goodsConverter.ConvertGoodsSummaryList(task, webShop.WebShopInfo, numiidListData);

                string numIID = "0";
                
                // Items are walked from last to first and replaced in place. For TAOBAO,
                // TAOBAO_FX, GX_TAOBAO and FOUR68 each summary is merged with its own detail
                // response, which costs one request per goods; other types keep the summary as it
                // is.
                for (int j = webshopGoodsList.Count - 1; j >= 0; j--)
                {
                    WebshopGoods goods = webshopGoodsList[j];
                    if (webShop.WebShopType != ShopType.TAOBAO
                        && webShop.WebShopType != ShopType.TAOBAO_FX
                        && webShop.WebShopType != ShopType.GX_TAOBAO
                        && webShop.WebShopType != ShopType.FOUR68 )
                    {
                        webshopGoodsList[j] = goods;
                    }
                    else
                    {
                        numIID = goods.Numiid;
                        object goodsData = goodsOperator.GetGoodsDetails(task, webShop, numIID);
                        goods = goodsConverter.CombineGoodsDetail(task, webShop.WebShopInfo, goodsData, goods);
                        // The progress reported is totalCount against the goods already collected
                        // plus the whole current page, so the value changes once per page, not per
                        // item.
                        webshopGoodsList[j] = goods;
                        //调用进度
                        if (actSet != null) actSet(totalCount, webGoods.Count + webshopGoodsList.Count);
                    }
                }
                webGoods.AddRange(webshopGoodsList);

                pageNo1++;
            }

            // After the list is handed to TaoBaoDAL, a final progress call reports total of total.
            TaoBaoDAL.GetOnSaleWebshopGoods(webShop.WebShopInfo, webGoods);
            //调用进度
            if (actSet != null) actSet(totalCount, totalCount);

            return webGoods;
            #endregion
        }

        /// <summary>
        /// Worker started by DownloadOnSaleWebshopGoods; it fetches pages pageStart to pageEnd
        /// inclusive with the given page size. When pageStart exceeds pageEnd it fetches nothing
        /// but still calls GetOnSaleWebshopGoods with an empty list. It reads IsDownInventoryGoods
        /// and IsInventoryGoods from the instance, so these must not change while workers run.
        /// </summary>
        private List<WebshopGoods> DownloadWebshopGoods(TaskInfo task, IWebShop webShop, IGoodsOperator goodsOperator, IGoodsConverter goodsConverter, int pageSize, int pageStart, int pageEnd, DateTime? startTime = null, DateTime? endTime = null)
        {
            List<WebshopGoods> webGoods = new List<WebshopGoods>();

            if (webShop == null || goodsOperator == null || goodsConverter == null)
            {
                return webGoods;
            }
            for (int i = pageStart; i <= pageEnd; i++)
            {
                object numiidListData = null;
                // Inventory mode always uses the window from seven days ago to now, so startTime
                // and endTime only matter in on-sale mode.
                if (!this.IsDownInventoryGoods)
                {
                    //按指定页码下载商品（仓库内商品与仓库外商品）
                    numiidListData = goodsOperator.GetGoodsSummaryList(task, webShop, pageSize, i, IsInventoryGoods, startTime, endTime);
                }
                else
                {
                    //按指定页码下载商品(七天内库存变动商品)
                    numiidListData = goodsOperator.GetInventoryGoodsSummaryList(task, webShop, pageSize, i, DateTime.Now.AddDays(-7), DateTime.Now);
                }
                List<WebshopGoods> webshopGoodsList = goodsConverter.ConvertGoodsSummaryList(task, webShop.WebShopInfo, numiidListData);

                string numIID = "0";
                // Every goods, except on MSH shops, gets a detail request merged into its summary.
                // The list is walked backwards and updated in place.
                for (int j = webshopGoodsList.Count - 1; j >= 0; j--)
                {
                    WebshopGoods goods = webshopGoodsList[j];
                    if (webShop.WebShopType == ShopType.MSH)
                    {
                        webshopGoodsList[j] = goods;
                    }
                    else
                    {
                        numIID = goods.Numiid;
                        numiidListData = goodsOperator.GetGoodsDetails(task, webShop, numIID);
                        goods = goodsConverter.CombineGoodsDetail(task, webShop.WebShopInfo, numiidListData, goods);
                        webshopGoodsList[j] = goods;
                    }
                }
                webGoods.AddRange(webshopGoodsList);
            }
            // Each worker hands only its own pages to TaoBaoDAL.GetOnSaleWebshopGoods, and these
            // calls from several workers can run at the same time.
            TaoBaoDAL.GetOnSaleWebshopGoods(webShop.WebShopInfo, webGoods);
            return webGoods;
        }
        #endregion

        #region 获取商品分类信息
        /// <summary>
        /// 获取指定网店分类信息
        /// </summary>
        /// <param name="task"></param>
        /// <param name="shopInfo"></param>
        /// <param name="goodsList"></param>
        /// <returns></returns>
        public List<WebshopGoodsCatalog> DownloadGoodsCatalog(TaskInfo task, WebShopInfo shopInfo, List<WebshopGoods> goodsList)
        {
            // For TAOBAO and GX_TAOBAO, categories are fetched only for the CID2 values found on
            // goodsList, so a null or empty list yields no categories. Every other shop type makes
            // a single GetItemCats call with an empty id string.
            List<WebshopGoodsCatalog> catalogList = new List<WebshopGoodsCatalog>();

            IWebShop webShop = SDKDispatcher.GetWebShop(shopInfo);
            IDataConverter dataConverter = DataConverterManager.GetDataConverter(shopInfo);

            if (webShop == null)
            {
                LogProxy.Logger().FlowRecord(task, shopInfo, ILogger.RecordType.业务执行错误, string.Empty, "网店数据有误，无法创建下载服务");
                return catalogList;
            }

            IGoodsOperator goodsOperator = webShop.GetGoodsOperator();
            IGoodsConverter goodsConverter = dataConverter.GetGoodsConverter();

            switch (shopInfo.WebShopType)
            {
                case ShopType.TAOBAO:
                case ShopType.GX_TAOBAO:
                    if (goodsList != null && goodsList.Count > 0)
                    {
                        long countItemCats_Request = 100;
                        // Distinct CID2 values, compared as strings, are kept in the order they
                        // are first seen.
                        List<string> lstFul = new List<string>();
                        foreach (WebshopGoods webgoods in goodsList)
                        {
                            if (!lstFul.Contains(webgoods.CID2.ToString()))
                                lstFul.Add(webgoods.CID2.ToString());
                        }
                        string cid = "";
                        for (int i = 0; i < lstFul.Count; i++)
                        {
                            // Ids are joined with a trailing comma and sent in batches of 100. A
                            // request fires at every hundredth id and at the last one, so 250
                            // distinct ids give calls after ids 100, 200 and 250.
                            cid = cid + lstFul[i] + ",";
                            // 如果数据量大于获取最大值，则分次获取数据
                            if (countItemCats_Request - 1 == i % countItemCats_Request || lstFul.Count - 1 == i)
                            {
                                object data_1 = goodsOperator.GetItemCats(task, webShop, -1, cid);
                                List<WebshopGoodsCatalog> lstCatalog1 = goodsConverter.ConvertItemCats(task, shopInfo, data_1);
                                if (lstCatalog1 != null)
                                    catalogList.AddRange(lstCatalog1);

                                // The id string is cleared after each request so the next batch
                                // starts empty.
                                cid = "";
                            }
                        }
                    }
                    break;
                default:
                    object data = goodsOperator.GetItemCats(task, webShop, -1, "");
                    // Here the converter's result replaces the list outright, so whatever it
                    // returns is what gets passed on and returned.
                    catalogList = goodsConverter.ConvertItemCats(task, shopInfo, data);
                    break;
            }

            // The same list instance is passed to TaoBaoDAL.GetWebshopGoodsCatalog and then
            // returned.
            TaoBaoDAL.GetWebshopGoodsCatalog(catalogList);
            return catalogList;
        }
        #endregion

        #region 获取商品分类属性信息
        /// <summary>
        /// 获取指定网店商品分类属性信息
        /// </summary>
        /// <param name="task"></param>
        /// <param name="shopInfo"></param>
        /// <param name="catalogList"></param>
        /// <param name="m_lstWebGoods"></param>
        /// <returns></returns>
        public List<WebAttrName> DownloadWebAttrName(TaskInfo task, WebShopInfo shopInfo, List<WebshopGoodsCatalog> catalogList, List<WebshopGoods> m_lstWebGoods)
        {
            // Downloads attribute names per category. MSH shops with goods take a sequential path
            // keyed by each goods' CID2, making one request per goods even when a CID2 repeats.
            // Other shops split catalogList across async workers.
            List<WebAttrName> webAttrs = new List<WebAttrName>();

            IWebShop webShop = SDKDispatcher.GetWebShop(shopInfo);
            IDataConverter dataConverter = DataConverterManager.GetDataConverter(shopInfo);

            if (webShop == null || catalogList == null)
            {
                LogProxy.Logger().FlowRecord(task, shopInfo, ILogger.RecordType.业务执行错误, string.Empty, "网店数据有误，无法创建下载服务");
                return webAttrs;
            }

            IGoodsOperator goodsOperator = webShop.GetGoodsOperator();
            IGoodsConverter goodsConverter = dataConverter.GetGoodsConverter();


            // m_lstWebGoods is read here without a null check, so MSH callers must pass a list.
            if (shopInfo.WebShopType == ShopType.MSH && m_lstWebGoods.Count > 0)
            {
                foreach (WebshopGoods goods in m_lstWebGoods)
                {
                    object data = goodsOperator.GetItemProps(task, webShop, goods.CID2);

                    List<WebAttrName> tmpWebAttrs = goodsConverter.ConvertItemProps(task, webShop.WebShopInfo, goods.CID2, data);
                    if (tmpWebAttrs != null)
                    {
                        webAttrs.AddRange(tmpWebAttrs);
                    }
                }
                TaoBaoDAL.GetWebAttrName(webAttrs);
                return webAttrs;
            }


            int totalCount = 0;

            int maxGoodsCountPerThread = ECPConfig.ThreadNum;
            int pageSize = 1;

            totalCount = catalogList.Count;
            if (0 >= totalCount) return webAttrs;

            // At most ThreadNum workers are used, each taking pageSize consecutive catalogs. For
            // example, 25 catalogs with ThreadNum 10 gives pageSize 3 and 9 workers, and the ninth
            // worker takes only index 24.
            if (totalCount <= maxGoodsCountPerThread)
            {
                maxGoodsCountPerThread = totalCount;
                pageSize = 1;
            }
            else
            {
                pageSize = (int)Math.Ceiling((float)totalCount / (float)maxGoodsCountPerThread);
                maxGoodsCountPerThread = (int)Math.Ceiling((float)totalCount / (float)pageSize);
            }


            DownloadWebAttrNameHandler dwa = new DownloadWebAttrNameHandler(DownloadWebAttrNameList);
            IAsyncResult[] aresults = new IAsyncResult[maxGoodsCountPerThread];
            System.Threading.WaitHandle[] waitHandle = new System.Threading.WaitHandle[maxGoodsCountPerThread];
            for (int i = 0; i < maxGoodsCountPerThread; i++)
            {
                IGoodsOperator goodsOperatorEx = webShop.GetGoodsOperator();
                IGoodsConverter goodsConverterEx = dataConverter.GetGoodsConverter();


                // Workers receive pageNo i+1 and compute their own 0-based slice from it. The two
                // trailing nulls are the callback and state.
                aresults[i] = dwa.BeginInvoke(task, webShop, goodsOperatorEx, goodsConverterEx, pageSize, i + 1, catalogList, null, null);
                waitHandle[i] = aresults[i].AsyncWaitHandle;
            }

            int second = 0;
            bool isOutTime = false;
            // This uses the same one-second polling and timeout as the goods download, and a
            // timeout returns null without collecting any worker results.
            while (!WaitHandle.WaitAll(waitHandle, 1000, false))
            {
                if (isOutTime) break;
                second++;
                if (second > ECPConfig.DownloadDataTimeOutSecond)
                {
                    isOutTime = true;
                }
            }
            if (isOutTime)
            {
                LogProxy.Logger().FlowRecord(task, shopInfo, ILogger.RecordType.业务执行错误, string.Empty, string.Format("任务超时，自动终止。超时时间:{0}分钟", ECPConfig.DownloadDataTimeOut));
                return null;
            }

            // Each worker has already passed its own slice to TaoBaoDAL.GetWebAttrName, so the
            // merged list is only returned, not handed over again.
            for (int i = 0; i < maxGoodsCountPerThread; i++)
            {
                List<WebAttrName> webNames = dwa.EndInvoke(aresults[i]);
                if (webNames != null)
                {
                    webAttrs.AddRange(webNames);
                }
            }
            return webAttrs;
        }

        /// <summary>
        /// Matches DownloadWebAttrNameList so it can be run through BeginInvoke and EndInvoke.
        /// </summary>
        private delegate List<WebAttrName> DownloadWebAttrNameHandler(TaskInfo task, IWebShop webShop, IGoodsOperator goodsOperator, IGoodsConverter goodsConverter, int pageSize, int pageNo, List<WebshopGoodsCatalog> catalogList);

        /// <summary>
        /// Worker that fetches item properties for catalogs from index (pageNo-1)*pageSize up to
        /// but not including pageNo*pageSize, clipped to the list length. For example, pageNo 3
        /// with pageSize 3 covers indices 6 to 8.
        /// </summary>
        private List<WebAttrName> DownloadWebAttrNameList(TaskInfo task, IWebShop webShop, IGoodsOperator goodsOperator, IGoodsConverter goodsConverter, int pageSize, int pageNo, List<WebshopGoodsCatalog> catalogList)
        {
            List<WebAttrName> webAttrs = new List<WebAttrName>();

            if (webShop == null || goodsOperator == null || goodsConverter == null)
            {
                return webAttrs;
            }

            // A start index past the list end leaves the loop empty, and the worker still calls
            // GetWebAttrName with an empty list.
            int start = (pageNo - 1) * pageSize;
            int end = pageNo * pageSize;
            if (end > catalogList.Count) end = catalogList.Count;

            for (int i = start; i < end; i++)
            {
                object data = goodsOperator.GetItemProps(task, webShop, catalogList[i].Cid);

                List<WebAttrName> tmpWebAttrs = goodsConverter.ConvertItemProps(task, webShop.WebShopInfo, catalogList[i].Cid, data);
                if (tmpWebAttrs != null)
                {
                    webAttrs.AddRange(tmpWebAttrs);
                }
            }
            TaoBaoDAL.GetWebAttrName(webAttrs);
            return webAttrs;
        }

        /// <summary>
        /// 获取指定网店分类属性值信息
        /// </summary>
        /// <param name="task"></param>
        /// <param name="shopInfo"></param>
        /// <param name="catalogList"></param>
        /// <param name="m_lstWebGoods"></param>
        /// <returns></returns>
        public List<WebAttrValue> DownloadWebAttrValue(TaskInfo task, WebShopInfo shopInfo, List<WebshopGoodsCatalog> catalogList, List<WebshopGoods> m_lstWebGoods)
        {
            // Downloads attribute values. MSH shops use a sequential path keyed by each goods'
            // Numiid. Other shops split catalogList over async workers, and the merged result is
            // saved once, here, rather than by the workers.
            List<WebAttrValue> webAttrValues = new List<WebAttrValue>();


            IWebShop webShop = SDKDispatcher.GetWebShop(shopInfo);
            IDataConverter dataConverter = DataConverterManager.GetDataConverter(shopInfo);

            // goodsOperator stays null when no shop client exists. The MSH branch below also
            // requires a shop client, so a null client falls through to the error return.
            IGoodsOperator goodsOperator = webShop == null ? null : webShop.GetGoodsOperator();
            IGoodsConverter goodsConverter = dataConverter.GetGoodsConverter();

            if (shopInfo.WebShopType == ShopType.MSH && webShop != null)
            {
                if (m_lstWebGoods.Count > 0)
                {
                    foreach (WebshopGoods goods in m_lstWebGoods)
                    {
                        // Each MSH goods makes one request, passing its Numiid with the fixed
                        // value "1" and ECPConfig._PROPSDATE.
                        object data = goodsOperator.GetItemPropValues(task, webShop, goods.Numiid, "1", ECPConfig._PROPSDATE);

                        List<WebAttrValue> tmpWebAttrs = goodsConverter.ConvertPropValues(task, webShop.WebShopInfo, goods.Numiid, data);
                        if (tmpWebAttrs != null)
                        {
                            webAttrValues.AddRange(tmpWebAttrs);
                        }
                    }
                }
                // This save also runs with an empty list when m_lstWebGoods has no goods.
                TaoBaoDAL.SaveWebAttrValue(webAttrValues);
                return webAttrValues;
            }


            if (webShop == null || catalogList == null)
            {
                LogProxy.Logger().FlowRecord(task, shopInfo, ILogger.RecordType.业务执行错误, string.Empty, "网店数据有误，无法创建下载服务");
                return webAttrValues;
            }

            int totalCount = 0;

            int maxGoodsCountPerThread = ECPConfig.ThreadNum;
            int pageSize = 1;

            totalCount = catalogList.Count;
            if (0 >= totalCount) return webAttrValues;
            if (totalCount <= maxGoodsCountPerThread)
            {
                maxGoodsCountPerThread = totalCount;
                pageSize = 1;
            }
            else
            {
                // Same sizing as the other slice downloads: with 25 catalogs and ThreadNum 10, 9
                // workers each take up to 3 catalogs.
                pageSize = (int)Math.Ceiling((float)totalCount / (float)maxGoodsCountPerThread);
                maxGoodsCountPerThread = (int)Math.Ceiling((float)totalCount / (float)pageSize);
            }

            DownloadWebAttrValueHandler dwv = new DownloadWebAttrValueHandler(DownloadWebAttrValueList);
            IAsyncResult[] aresults = new IAsyncResult[maxGoodsCountPerThread];
            System.Threading.WaitHandle[] waitHandle = new System.Threading.WaitHandle[maxGoodsCountPerThread];
            for (int i = 0; i < maxGoodsCountPerThread; i++)
            {
                IGoodsOperator goodsOperatorEx = webShop.GetGoodsOperator();
                IGoodsConverter goodsConverterEx = dataConverter.GetGoodsConverter();

                // Every worker receives the same shared catalogList and m_lstWebGoods instances
                // along with its page number.
                aresults[i] = dwv.BeginInvoke(task, webShop, goodsOperatorEx, goodsConverterEx, pageSize, i + 1, catalogList, m_lstWebGoods, null, null);
                waitHandle[i] = aresults[i].AsyncWaitHandle;
            }

            int second = 0;
            bool isOutTime = false;
            while (!WaitHandle.WaitAll(waitHandle, 1000, false))
            {
                if (isOutTime) break;
                second++;
                if (second > ECPConfig.DownloadDataTimeOutSecond)
                {
                    isOutTime = true;
                }
            }
            if (isOutTime)
            {
                LogProxy.Logger().FlowRecord(task, shopInfo, ILogger.RecordType.业务执行错误, string.Empty, string.Format("任务超时，自动终止。超时时间:{0}分钟", ECPConfig.DownloadDataTimeOut));
                return null;
            }

            for (int i = 0; i < maxGoodsCountPerThread; i++)
            {
                List<WebAttrValue> webValues = dwv.EndInvoke(aresults[i]);
                if (webValues != null)
                {
                    webAttrValues.AddRange(webValues);
                }
            }

            // This saves once after the merge, unlike the names path, where each worker saves its
            // own slice.
            TaoBaoDAL.SaveWebAttrValue(webAttrValues);

            return webAttrValues;
        }

        private delegate List<WebAttrValue> DownloadWebAttrValueHandler(TaskInfo task, IWebShop webShop, IGoodsOperator goodsOperator, IGoodsConverter goodsConverter, int pageSize, int pageNo, List<WebshopGoodsCatalog> catalogList, List<WebshopGoods> m_lstWebGoods);

        /// <summary>
        /// Worker that handles each catalog in its slice: it reads the stored property-value list
        /// for this shop and category from TaoBaoDAL, lets the operator split it into request
        /// values, and makes one GetItemPropValues call per value.
        /// </summary>
        private List<WebAttrValue> DownloadWebAttrValueList(TaskInfo task, IWebShop webShop, IGoodsOperator goodsOperator, IGoodsConverter goodsConverter, int pageSize, int pageNo, List<WebshopGoodsCatalog> catalogList, List<WebshopGoods> m_lstWebGoods)
        {
            List<WebAttrValue> webAttrValues = new List<WebAttrValue>();
            if (webShop == null || goodsOperator == null || goodsConverter == null)
            {
                return webAttrValues;
            }

            int start = (pageNo - 1) * pageSize;
            int end = pageNo * pageSize;
            if (end > catalogList.Count) end = catalogList.Count;

            for (int i = start; i < end; i++)
            {
                // The category id is sent to the shop and the DAL as a string, while the log lines
                // show it as a number.
                long catid = catalogList[i].Cid;

                LogProxy.Logger().Write(task, webShop.WebShopInfo, string.Format("下载类目CID为[{0}]的类目属性值", catid), ILogger.LogType.业务, ILogger.ModuleID.下载);
                string PropValuesList = TaoBaoDAL.GetPropValuesList(webShop.WebShopInfo.WebshopID, catid.ToString());
                List<string> tmpPropValuesList = goodsOperator.GetPropValueList(PropValuesList, webShop);
                foreach (var PropValues in tmpPropValuesList)
                {
                    var data = goodsOperator.GetItemPropValues(task, webShop, catid.ToString(), PropValues, ECPConfig._PROPSDATE);

                    List<WebAttrValue> tmpWebValues = goodsConverter.ConvertPropValues(task, webShop.WebShopInfo, catid.ToString(), data);
                    if (tmpWebValues != null)
                    {
                        webAttrValues.AddRange(tmpWebValues);
                    }
                }
                LogProxy.Logger().Write(task, webShop.WebShopInfo, string.Format("完成下载类目CID为[{0}]的类目属性值", catalogList[i].Cid), ILogger.LogType.业务, ILogger.ModuleID.下载);
                
                // A 300 ms pause after each catalog spaces out this worker's requests. The pause
                // applies per worker, so several workers still send requests side by side.
                System.Threading.Thread.Sleep(300);

            }

            return webAttrValues;
        }
        #endregion

        #region 获取指定网店商品SKU信息
        /// <summary>
        /// 获取指定网店商品SKU信息
        /// </summary>
        /// <param name="task"></param>
        /// <param name="shopInfo"></param>
        /// <param name="goodsList"></param>
        /// <returns></returns>
        public List<WebSKU> DownloadWebSkus(TaskInfo task, WebShopInfo shopInfo, List<WebshopGoods> goodsList)
        {
            // Only TAOBAO and TAOBAO_FX download SKUs. Every other type saves SKUs from the goods
            // already in hand and returns null, and GX_TAOBAO first marks those goods' SKUs
            // deleted. This path needs a non-null goodsList.
            if (!(ShopType.TAOBAO == shopInfo.WebShopType || ShopType.TAOBAO_FX == shopInfo.WebShopType))
            {
                if (ShopType.GX_TAOBAO == shopInfo.WebShopType)
                {
                    TaoBaoDAL.SetSkusDeleted(shopInfo.WebshopID, goodsList);
                }
                foreach (WebshopGoods goods in goodsList)
                {
                    TaoBaoDAL.SaveSku(shopInfo, goods);
                }
                return null;
            }
            // From here on the method returns an empty list on missing input or zero goods, null
            // on timeout, and the merged list otherwise.
            List<WebSKU> webSkus = new List<WebSKU>();

            IWebShop webShop = SDKDispatcher.GetWebShop(shopInfo);
            IDataConverter dataConverter = DataConverterManager.GetDataConverter(shopInfo);
            if (webShop == null || goodsList == null)
            {
                LogProxy.Logger().FlowRecord(task, shopInfo, ILogger.RecordType.业务执行错误, string.Empty, "网店数据有误，无法创建下载服务");
                return webSkus;
            }

            IGoodsOperator goodsOperator = webShop.GetGoodsOperator();
            IGoodsConverter goodsConverter = dataConverter.GetGoodsConverter();

            int totalCount = 0;

            int maxGoodsCountPerThread = ECPConfig.ThreadNum;
            int pageSize = 1;

            totalCount = goodsList.Count;
            if (0 >= totalCount) return webSkus;

            // Goods are split the same way as catalogs in the attribute methods: 95 goods with
            // ThreadNum 10 gives pageSize 10 and 10 workers.
            if (totalCount <= maxGoodsCountPerThread)
            {
                maxGoodsCountPerThread = totalCount;
                pageSize = 1;
            }
            else
            {
                pageSize = (int)Math.Ceiling((float)totalCount / (float)maxGoodsCountPerThread);
                maxGoodsCountPerThread = (int)Math.Ceiling((float)totalCount / (float)pageSize);
            }

            DownloadWebSkuHandler dws = new DownloadWebSkuHandler(DownloadWebSkusList);
            IAsyncResult[] aresults = new IAsyncResult[maxGoodsCountPerThread];
            System.Threading.WaitHandle[] waitHandle = new System.Threading.WaitHandle[maxGoodsCountPerThread];

            for (int i = 0; i < maxGoodsCountPerThread; i++)
            {
                IGoodsOperator goodsOperatorEx = webShop.GetGoodsOperator();
                IGoodsConverter goodsConverterEx = dataConverter.GetGoodsConverter();

                // Each worker gets pageNo i+1 and the full goods list, and picks its own slice
                // from that.
                aresults[i] = dws.BeginInvoke(task, webShop, goodsOperatorEx, goodsConverterEx, pageSize, i + 1, goodsList, null, null);
                waitHandle[i] = aresults[i].AsyncWaitHandle;
            }

            int second = 0;
            bool isOutTime = false;
            while (!WaitHandle.WaitAll(waitHandle, 1000, false))
            {
                if (isOutTime) break;
                second++;
                if (second > ECPConfig.DownloadDataTimeOutSecond)
                {
                    isOutTime = true;
                }
            }
            if (isOutTime)
            {
                LogProxy.Logger().FlowRecord(task, shopInfo, ILogger.RecordType.业务执行错误, string.Empty, string.Format("任务超时，自动终止。超时时间:{0}分钟", ECPConfig.DownloadDataTimeOut));
                return null;
            }

            // Merged SKUs are only returned, because each worker has already saved its own.
            for (int i = 0; i < maxGoodsCountPerThread; i++)
            {
                List<WebSKU> webNames = dws.EndInvoke(aresults[i]);
                if (webNames != null)
                {
                    webSkus.AddRange(webNames);
                }
            }
            return webSkus;
        }

        /// <summary>
        /// Matches DownloadWebSkusList so it can be run through BeginInvoke and EndInvoke.
        /// </summary>
        private delegate List<WebSKU> DownloadWebSkuHandler(TaskInfo task, IWebShop webShop, IGoodsOperator goodsOperator, IGoodsConverter goodsConverter, int pageSize, int pageNo, List<WebshopGoods> goodsList);

        /// <summary>
        /// Worker that requests SKUs for its goods slice in batches of comma-joined NumIIDs. It
        /// then marks the stored SKUs of that slice deleted and saves the downloaded ones, in that
        /// order, so the marking always runs before the save for the same goods.
        /// </summary>
        private List<WebSKU> DownloadWebSkusList(TaskInfo task, IWebShop webShop, IGoodsOperator goodsOperator, IGoodsConverter goodsConverter, int pageSize, int pageNo, List<WebshopGoods> goodsList)
        {
            List<WebSKU> webSkus = new List<WebSKU>();

            if (webShop == null || goodsOperator == null || goodsConverter == null)
            {
                return webSkus;
            }
            int start = (pageNo - 1) * pageSize;
            int end = pageNo * pageSize;
            if (end > goodsList.Count) end = goodsList.Count;

            string numIIDs = string.Empty;
            // The batch size is 40 goods for TAOBAO and 10 for TAOBAO_FX; the 40 default also
            // covers any other type that reaches this worker.
            long totalSize = 40;//单次请求获取40条数据
            if (webShop.WebShopInfo.WebShopType == ShopType.TAOBAO)
            {
                totalSize = 40;
            }
            else if (webShop.WebShopInfo.WebShopType == ShopType.TAOBAO_FX)
            {
                totalSize = 10;
            }
            for (int i = start; i < end; i++)
            {
                numIIDs = numIIDs + goodsList[i].Numiid.ToString() + ",";

                // A batch is sent when it reaches the batch size, at the slice's last goods, or
                // once the id string passes 2950 characters. For example, a TAOBAO slice covering
                // indices 0 to 84 sends at i = 39, 79 and 84. The id string keeps its trailing
                // comma.
                if ((i - start) % totalSize == (totalSize - 1) || (end - 1) == i || numIIDs.Length > 2950)
                {
                    // The log line names only the title of the last goods in the batch, next to
                    // all of the batch's ids.
                    LogProxy.Logger().Write(task, webShop.WebShopInfo, string.Format("下载商品[{0}]中（NumIID为[{1}]）的SKU信息",
                        goodsList[i].Title, numIIDs), ILogger.LogType.业务, ILogger.ModuleID.下载);

                    object data = goodsOperator.GetSkus(task, webShop, numIIDs);

                    List<WebSKU> tmpWebSkus = goodsConverter.ConvertSkus(task, webShop.WebShopInfo, data);
                    if (tmpWebSkus != null)
                    {
                        webSkus.AddRange(tmpWebSkus);
                    }
                    LogProxy.Logger().Write(task, webShop.WebShopInfo, string.Format("完成下载商品[{0}]中（NumIID为[{1}]）的SKU信息",
                        goodsList[i].Title, numIIDs), ILogger.LogType.业务, ILogger.ModuleID.下载);
                    // Clearing the id string after each request starts the next batch empty.
                    numIIDs = "";
                }
            }

            // GetRange takes exactly this worker's slice, so each worker marks only its own goods.
            // An empty slice marks nothing, and the save below receives an empty list.
            TaoBaoDAL.SetSkusDeleted(webShop.WebShopInfo.WebshopID, goodsList.GetRange(start, end - start));
            TaoBaoDAL.SaveSku(webShop.WebShopInfo, webSkus);
            return webSkus;
        }
        #endregion
    }
}
