/*
 * Runs a periodic check, driven by repeated calls to Do, that pulls refunds changed in a short
 * time window for certain shop types and writes their refund state locally. At configured hours it
 * also compares local orders with the server and downloads any that are missing. Do allows at most
 * one run per three-minute mark, tracked in optMinute. It stores the query window in sTime and
 * eTime for startDownByShop, and runs all work on a background task guarded by isDoing. CheckTrade
 * records tids that still cannot be downloaded through SaveUnDownTids. ReDownOrders runs once each
 * early morning, reads those tids back, retries them and replaces the saved list with whatever is
 * still missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.IO;
using System.Configuration;
using System.Threading.Tasks;
using Kingdee.ECP.Resources;
using Kingdee.ECP.SQLServerDAL;
using Kingdee.ECP.Model;
using Kingdee.ECP.KOSDKFacade;
using Kingdee.Order100.SDK.Response;
using Kingdee.ECP.ILogger;
using Kingdee.ECP.LogFactory;
using Kingdee.Order100.SDK.Model;
using Kingdee.Order100.SDK;
using Trade = Kingdee.ECP.Model.Trade;

namespace Kingdee.ECP.Bussiness.TradeBLL
{
    /// <summary>
    /// 订单地址退款变更检查
    /// </summary>
    public class TradeCheckAddrRefund
    {

        /// <summary>
        /// Minutes since midnight must be a multiple of this for Do to go on, so there is at most
        /// one run per three-minute mark. The 3.5-minute window in Do overlaps consecutive marks by
        /// half a minute.
        /// </summary>
        private const int SPITETIME = 3;
        /// <summary>
        /// Shared TaskInfo used for refund log entries and for the follow-up download in
        /// CheckRefund. CheckTrade and ReDownOrders create their own TaskInfo for each shop
        /// instead.
        /// </summary>
        private TaskInfo task;
        /// <summary>
        /// 执行时间分钟点
        /// </summary>
        private HashSet<int> optMinute;


        /// <summary>
        /// Hours from fixTime for which CheckTrade has already run today. It is cleared in the one
        /// o'clock reset, so each fixed hour fires at most once a day.
        /// </summary>
        private HashSet<int> chekcTrade;
        /// <summary>
        /// Start of the refund query window. Do sets it before the background task starts, and
        /// startDownByShop reads it.
        /// </summary>
        private DateTime sTime;
        /// <summary>
        /// End of the current refund window. Do keeps the previous value so it can stretch the next
        /// window back over any gap between runs.
        /// </summary>
        private DateTime eTime;
        /// <summary>
        /// 延时检查分钟数
        /// </summary>
        private int delayCheckMinutes;

        /// <summary>
        /// 延时重新下载不存在订单分钟数
        /// </summary>
        private int delayDownMinutes;
        /// <summary>
        /// 是否已经检测重新下载不存在订单
        /// </summary>
        private bool bDown;

        /// <summary>
        /// 是否正在执行
        /// </summary>
        private volatile bool isDoing;

        /// <summary>
        /// Hour strings are matched against dtNow.Hour.ToString(), which has no leading zero and no
        /// spaces. A configured "09" or " 12" therefore never matches; it must be written as "9" or
        /// "12".
        /// </summary>
        private string[] fixTime;

        /// <summary>
        /// Static, so it serialises log-file pruning and the first log write across all instances
        /// and concurrent CheckTrade calls.
        /// </summary>
        private static object lockObj = new object();
        /// <summary>
        /// Guards the second write to the same daily log file, which records tids that still failed
        /// after the download.
        /// </summary>
        private static object lockObj2 = new object();

        /// <summary>
        /// Reads the fixed check hours from configuration and picks two random delays once per
        /// instance. Separate instances therefore spread their nightly check and morning
        /// re-download over different minutes.
        /// </summary>
        public TradeCheckAddrRefund()
        {
            this.task = new TaskInfo();
            //设定的检查时点用逗号间隔
            fixTime = new string[] { "12", "23" };
            // TradeCheckFixTime is a comma-separated hour list such as "9,12,18". When the key is
            // missing or empty, the default hours "12" and "23" stay.
            string val = System.Configuration.ConfigurationManager.AppSettings["TradeCheckFixTime"];
            if (!string.IsNullOrEmpty(val))
            {
                // Trimming commas at both ends stops a leading or trailing comma from making an
                // empty entry. An inner empty entry, as in "9,,12", still gives an empty string,
                // which never equals an hour.
                val = val.Trim(new char[] { ',' });
                fixTime = val.Split(',');
            }

            // Hour 23 is added whenever it is not listed, so the full check always has a nightly
            // slot whatever the configuration says.
            if (!fixTime.Contains("23"))
            {

                List<string> fixTimelist = new List<string>();
                fixTimelist.AddRange(fixTime);
                fixTimelist.Add("23");
                fixTime = fixTimelist.ToArray<string>();
            }

            this.optMinute = new HashSet<int>();
            this.chekcTrade = new HashSet<int>();

            // Random.Next excludes its upper bound, so the delays range from 0 to 39 and from 0 to
            // 109 minutes. Example: with delayCheckMinutes 25, the 23 o'clock check needs minute
            // 35 or later. The first three-minute mark at or after that is 23:36 (1416 minutes, a
            // multiple of 3).
            System.Random rand = new Random();
            //23点固定完全检查单据的延时分钟数 0-40
            this.delayCheckMinutes = rand.Next(0, 40);

            //6点后确保赠品，订单漏掉下载的延时 0-110
            this.delayDownMinutes = rand.Next(0, 110);

        }

        /// <summary>
        /// Each call reads the clock and returns at once unless the current minute is a new
        /// three-minute mark and no earlier run is still busy. Otherwise it fixes the query window
        /// and starts the work on a background task without waiting for it.
        /// </summary>
        public void Do(Dictionary<string, WebShopInfo> shopList)
        {
            // A call skipped here does not record its minute in optMinute, so a later call in the
            // same minute can still run once the earlier task has finished.
            if (isDoing)
            {
                return;
            }
            // 取得当前时间
            DateTime dtNow = DateTime.Now;
            // Seconds are dropped so that every hour and minute test below, including those inside
            // the task, uses the same whole minute.
            dtNow = new DateTime(dtNow.Year, dtNow.Month, dtNow.Day, dtNow.Hour, dtNow.Minute, 0);

            //1点执行清0计数器
            if ((dtNow.Hour == 1 && dtNow.Minute < 5) || this.optMinute.Count > 500)
            {
                // Between 01:00 and 01:04, or once more than 500 marks have piled up, all daily
                // state resets and nothing else happens. A day has only 480 three-minute marks, so
                // the count is a backstop. The mark at 01:03 is swallowed here, and the 01:06 run
                // covers the gap back to the last eTime.
                this.optMinute.Clear();
                this.chekcTrade.Clear();
                this.bDown = false;
                return;
            }

            //计算当前的分钟时间
            int curMinDataInt = System.Convert.ToInt32((dtNow - DateTime.Today).TotalMinutes);
            // 判断当前的时间是否满足设定的间隔时间要求
            if (curMinDataInt % SPITETIME != 0)
            {
                // Example: at 10:07 the minute count is 607, and 607 % 3 = 1, so the call returns.
                // At 10:09 the count is 609, which passes.
                return;
            }
            // 判断该时间是否已经操作过
            if (this.optMinute.Contains(curMinDataInt))
            {
                // Further calls within a minute that has already run stop here.
                return;
            }
            // 增加时间点
            this.optMinute.Add(curMinDataInt);
            //执行全天检查

            DateTime lastETime = eTime;
            // eTime keeps the seconds, unlike dtNow, so consecutive windows join at exact
            // instants.
            eTime = DateTime.Now;
            // Going back half a minute beyond the three-minute spacing catches refunds changed
            // near the edge between two runs.
            sTime = eTime.AddMinutes(-3.5); //提前3分钟半
            //上次执行结束时间之后未检查的区间一并检查
            if (lastETime != DateTime.MinValue && lastETime.AddMinutes(-0.5) < sTime)
            {
                // Example: the last run ended at 10:00:20 and this one at 10:09:10 after a skipped
                // mark. The default start would be 10:05:40, but it moves back to 09:59:50, so the
                // skipped interval is queried too.
                sTime = lastETime.AddMinutes(-0.5);
            }

            // Set before the task starts and cleared at its end, so calls that arrive meanwhile
            // return at the top. Each of the three work blocks below catches its own exceptions,
            // so a failure in one does not stop the later ones.
            isDoing = true;

            // The task captures dtNow and shopList from this call. It reads sTime and eTime, which
            // Do cannot change again while isDoing is set.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    //API网店
                    foreach (KeyValuePair<string, WebShopInfo> would in shopList)
                    {
                        // Only these five shop types get the refund pass; shops of other types
                        // skip it.
                        if (would.Value.WebShopType == ShopType.Taobao || would.Value.WebShopType == ShopType.Renrendian || would.Value.WebShopType == ShopType.Yintai
                            || would.Value.WebShopType == ShopType.JingDong || would.Value.WebShopType == ShopType.Mogujie)
                        {
                            // startDownByShop catches its own exceptions, so one failing shop does
                            // not stop the loop.
                            startDownByShop(would.Value);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Kingdee.ECP.LogFactory.LogManager.GetLogger().Write("定时检查待发货订单 地址 退款检查出错：" + ex.Message);
                }

                Kingdee.ECP.LogFactory.LogManager.GetLogger().Write("结束定时检查待发货订单退款检查");



                try
                {

                    //23点之前检查一次已经确认的单据,已经检查的不需要再检查
                    if (!string.IsNullOrEmpty(fixTime.FirstOrDefault(s => s == dtNow.Hour.ToString())) && dtNow.Minute >= 10 + this.delayCheckMinutes && !this.chekcTrade.Contains(dtNow.Hour))
                    {
                        // The check runs when the hour is in fixTime, the minute has reached 10
                        // plus delayCheckMinutes, and the hour is not yet in chekcTrade. The hour
                        // is recorded before the call, so a check that throws is not retried in
                        // the same hour.
                        this.chekcTrade.Add(dtNow.Hour);
                        Kingdee.ECP.LogFactory.LogManager.GetLogger().Write(string.Format("AutoCheckTrade,delayCheckMinutes = {0}", this.delayCheckMinutes));
                        // Passing true only changes the log prefix. The isAutoCheckTrade setting
                        // still decides inside CheckTrade whether anything runs.
                        this.CheckTrade(shopList, true);

                    }

                }
                catch (Exception ex)
                {
                    Kingdee.ECP.LogFactory.LogManager.GetLogger().Write("定时订单检查出错:" + ex.Message);
                }


                //6点之后重新下载检查下载失败的订单
                DateTime checkTime = new DateTime(dtNow.Year, dtNow.Month, dtNow.Day, 6, 0, 0);
                // Minutes since 06:00 today; before six this is negative and the test fails.
                // Together with Hour <= 8, the re-download runs in the 06:00–08:59 window at the
                // first mark after 6:00 plus delayDownMinutes. Example: a delay of 47 gives 06:48,
                // the first multiple of 3 from 06:47 on.
                TimeSpan ts = dtNow - checkTime;
                if (ts.TotalMinutes >= delayDownMinutes && !this.bDown && dtNow.Hour <= 8)
                {
                    try
                    {
                        Kingdee.ECP.LogFactory.LogManager.GetLogger().Write(string.Format("AutoCheckTrade_ReDown,delayDownMinutes = {0}", delayDownMinutes));
                        this.ReDownOrders(shopList, true);
                    }
                    catch (Exception ex)
                    {
                        Kingdee.ECP.LogFactory.LogManager.GetLogger().Write("下载漏单检查失败的订单出错: " + ex.Message);
                    }
                    finally
                    {
                        // Set in finally, so a failed attempt also counts, and the re-download is
                        // not tried again until the 01:00 reset clears bDown.
                        this.bDown = true;
                    }
                }

                // Clearing the flag lets the next three-minute mark start a new run.
                isDoing = false;
            });

        }

        /// <summary>
        /// Pages through the shop's refunds for sTime to eTime and passes each non-empty page to
        /// CheckRefund.
        /// </summary>
        private void startDownByShop(Kingdee.ECP.Model.WebShopInfo webshop)
        {

            KOOrder order = new KOOrder();
            KOShop shop = new KOShop();
            shop.Init(webshop, true);

            int page = 1;
            // The page size is chosen per shop by CommDAL.
            int pageSize = CommDAL.GetPageSize(webshop);

            try
            {
                page = 1;
                while (true)
                {
                    RefundsGetResponse refunds = order.GetRefunds(webshop, sTime, eTime, "", page, pageSize);
                    // An error response is not processed, but the test below still decides whether
                    // to fetch another page.
                    if (!refunds.IsError && refunds.Refunds != null && refunds.Refunds.Count > 0)
                    {
                        this.CheckRefund(refunds.Refunds, webshop);

                    }
                    // Paging ends when HasNext is false or a page comes back null or empty, so an
                    // empty page ends the loop even if HasNext is true.
                    if (!refunds.HasNext || refunds.Refunds == null || refunds.Refunds.Count < 1)
                    {
                        break;
                    }
                    page++;
                }
            }

            catch (Exception ex)
            {
                // Any exception ends paging for this shop only. It is logged under the shared task
                // and not rethrown.
                Kingdee.ECP.LogFactory.LogManager.GetLogger().Write(task, webshop, "退款出错：" + ex.Message, LogType.Error);
            }

        }

        /// <summary>
        /// 检查收货地址　如果有变化及时更新
        /// </summary>
        public void CheckSendAddree(List<Trade> trades, Kingdee.ECP.Model.WebShopInfo webshop)
        {
            // A null list returns quietly. An empty list still reaches GetTradeAddressInfo, with
            // no tids.
            if (trades == null)
            {
                return;
            }

            List<string> tids = new List<string>();
            trades.ForEach(item => { tids.Add(item.TId); });

            // Only trades that come back here are compared; trades with no stored row are left
            // alone.
            DataTable dtAddr = CheckAddressRefund.GetTradeAddressInfo(tids, webshop);
            foreach (DataRow dr in dtAddr.Rows)
            {
                // Rows are matched on FSiteOrderID as text. If trades holds the same TId twice,
                // the first match is used.
                var objTrade = trades.FirstOrDefault(item => item.TId == dr["FSiteOrderID"].ToString());
                if (objTrade != null)
                {
                    // Convert.ToString turns DBNull into an empty string. Province, city and
                    // district hold area IDs as text and are compared below with IDs looked up
                    // from the trade's names.
                    string province = Convert.ToString(dr["FDeliveryProvince"]);
                    string city = Convert.ToString(dr["FDeliveryCity"]);
                    string district = Convert.ToString(dr["FDeliveryDistrict"]);
                    string address = Convert.ToString(dr["FDeliveryAddress"]);

                    string consignee = Convert.ToString(dr["FConsignee"]);
                    string zipCode = Convert.ToString(dr["FZipCode"]);
                    string tel = Convert.ToString(dr["FTelephone"]);
                    string mobile = Convert.ToString(dr["FMobile"]);

                    // Each lookup uses the ID from the level above as its parent, starting at 1
                    // for provinces, so the city and district IDs depend on the province lookup.
                    int okProv = CommDAL.GetAreaID(1, objTrade.ReceiverState);
                    int okCity = CommDAL.GetAreaID(okProv, objTrade.ReceiverCity);
                    int okDistrict = CommDAL.GetAreaID(okCity, objTrade.ReceiverDistrict);
                    // Null phone and mobile become "" so they compare equal with stored empty
                    // values. This also changes the Trade objects the caller passed in.
                    if (string.IsNullOrEmpty(objTrade.ReceiverPhone))
                    {
                        objTrade.ReceiverPhone = "";
                    }
                    if (string.IsNullOrEmpty(objTrade.ReceiverMobile))
                    {
                        objTrade.ReceiverMobile = "";
                    }

                    // Any single differing field triggers the update, which receives the resolved
                    // area IDs together with the whole trade.
                    if ((objTrade.ReceiverAddress != address || okProv.ToString() != province || okCity.ToString() != city || okDistrict.ToString() != district
                        || objTrade.ReceiverName != consignee || objTrade.ReceiverZip != zipCode || objTrade.ReceiverPhone != tel || objTrade.ReceiverMobile != mobile))
                    {
                        Kingdee.ECP.LogFactory.LogManager.GetLogger().Write(task, webshop, "修改地址", objTrade.TId);
                        CheckAddressRefund.UpdateTradeAddress(webshop, objTrade.TId, okProv, okCity, okDistrict, objTrade);
                    }
                }
            }


        }

        /// <summary>
        /// 当前的所有不是退款成功的订单,才会处理退款.
        /// </summary>
        private void CheckRefund(List<Refund> refunds, Kingdee.ECP.Model.WebShopInfo webshop)
        {
            // Collects tids whose final UpdateRefund call returned less than 1. Those orders are
            // then fetched again through an order download.
            List<string> existRefundTids = new List<string>();

            foreach (var refund in refunds)
            {
                Kingdee.ECP.LogFactory.LogManager.GetLogger().Write(task, webshop, "退款标记", refund.Tid);
                // The platform's refund status is mapped to the local status code before anything
                // is written.
                int refundStatus = DownLoadDAL.ConvertRefundStatusToERP(refund.Status);
                CheckAddressRefund.UpdateRefund(refund, refundStatus, webshop);
                // The refund is saved between the two UpdateRefund calls. Only the result of the
                // second call decides whether the tid is queued.
                CheckAddressRefund.SaveRefund(webshop, refund);

                int iRefundResult = CheckAddressRefund.UpdateRefund(refund, refundStatus, webshop);
                if (iRefundResult < 1)
                {
                    existRefundTids.Add(refund.Tid);
                }
            }

            //刷新未能写入的退款单号，京东不处理
            if (existRefundTids.Count > 0 && webshop.WebShopType != ShopType.JingDong)
            {
                // Shops of type JingDong are excluded. For the others, all queued tids go
                // comma-joined into one download call that uses the shared task.
                OrderBLL.DownIncrementGet(task, webshop, string.Join(",", existRefundTids));
            }

        }

        /// <summary>
        /// 检查订单表和服务器端的订单数量
        /// </summary>
        public void CheckTrade(Dictionary<string, WebShopInfo> shopList, bool IsAuto)
        {
            // Declared outside the loop so the catch block can log with the current shop's
            // TaskInfo.
            TaskInfo tif = null;

            string op = string.Empty;
            if (IsAuto)
            {
                op = "AutoCheckTrade";
            }
            else
            {
                op = "CheckTrade";
            }


            // Only the exact value "1" enables the check; a missing key disables it as well.
            if (System.Configuration.ConfigurationManager.AppSettings["isAutoCheckTrade"] != "1")
            {
                Kingdee.ECP.LogFactory.LogManager.GetLogger().Write(string.Format("{0},禁用检查订单", op));
                return;
            }

            Kingdee.ECP.LogFactory.LogManager.GetLogger().Write(string.Format("{0},开始检查订单", op));
            // Shops that appear in this table are skipped below. The table is read once per call.
            DataTable dt = TaskDAL.GetAutoDownShop();

            // One end time is shared by all shops, so every shop's window ends at the same
            // instant.
            DateTime endTime = DateTime.Now;
            string sEndTime = endTime.ToString("yyyy-MM-dd HH:mm:ss");

            string msg = string.Empty;
            string sBeginTime = "";
            DateTime startTime;
            DataRow dr;

            foreach (KeyValuePair<string, Kingdee.ECP.Model.WebShopInfo> keyValuePair in shopList)
            {
                try
                {
                    msg = string.Empty;
                    tif = new TaskInfo();
                    var shopinfo = keyValuePair.Value;
                    // A row whose FWebShopID equals this shop's WebshopID means the shop is
                    // skipped.
                    dr = dt.AsEnumerable().FirstOrDefault(r => r.Field<string>("FWebShopID") == shopinfo.WebshopID);
                    if (dr != null)
                    {
                        continue;
                    }

                    // By default the window goes back 23.5 hours. TrackCheckTimeLen overrides this
                    // and is added as hours, so a positive value would put the start after the
                    // end. Text that is not a number throws inside the per-shop try, and that shop
                    // is logged and skipped.
                    double tmpTimeLen = -23.5;
                    string sTmpTimeLen = System.Configuration.ConfigurationManager.AppSettings["TrackCheckTimeLen"];
                    if (!string.IsNullOrEmpty(sTmpTimeLen))
                    {
                        tmpTimeLen = double.Parse(sTmpTimeLen);
                    }

                    startTime = endTime.AddHours((double)tmpTimeLen);

                    sBeginTime = startTime.ToString("yyyy-MM-dd HH:mm:ss");

                    //截单时间检查是否，
                    if (endTime.Hour > 22)
                    {
                        // In hour 23 these four shop types widen the window to seven days.
                        if (keyValuePair.Value.WebShopType == ShopType.HuiTun || keyValuePair.Value.WebShopType == ShopType.HuaMei || keyValuePair.Value.WebShopType == ShopType.SuNing || keyValuePair.Value.WebShopType == ShopType.Vip)
                        {
                            startTime = endTime.AddDays(-7);
                            sBeginTime = startTime.ToString("yyyy-MM-dd HH:mm:ss");
                        }
                    }
                    //截单时间检查是否
                    if (endTime.Hour <= 5 && keyValuePair.Value.WebShopType == ShopType.Vip)
                    {
                        // For ShopType.Vip, between 00:00 and 05:59 the window reaches back eight
                        // days.
                        startTime = endTime.AddDays(-8);
                        sBeginTime = startTime.ToString("yyyy-MM-dd HH:mm:ss");
                    }

                    // The statuses to check come from the shop's sync setting. A null result skips
                    // the shop without a log entry.
                    Dictionary<string, string> statusList = OrderBLL.GetUpdateOrderStatus(shopinfo, TaoBaoDAL.GetSynchOrderSynchState(shopinfo));
                    if (statusList == null)
                    {
                        continue;
                    }

                    Kingdee.ECP.LogFactory.LogManager.GetLogger().Write(string.Format("{0},总开始时间sTime: {1},总结束时间eTime: {2},网店类型: 【{3}】,网店名称:【{4}】",
                       op, sBeginTime, sEndTime, shopinfo.ShopCategory, shopinfo.WebshopName));

                    // Only ShopType.Taobao shops are compared tid by tid. All other types get a
                    // plain incremental download over the window.
                    if (shopinfo.WebShopType == ShopType.Taobao)
                    {

                        Kingdee.ECP.LogFactory.LogManager.GetLogger().Write(string.Format("{0},淘宝网店开始按订单状态循环",
                       op));

                        #region 淘宝检查
                        // Caps how many tids go to the server in one batch. The default is 10000,
                        // and TrackCheckMaxVal overrides it.
                        int iRowsMaxVal = 10000;
                        int tmpTopNum = 0;

                        string iRowsMax = System.Configuration.ConfigurationManager.AppSettings["TrackCheckMaxVal"];
                        if (!string.IsNullOrEmpty(iRowsMax))
                        {
                            iRowsMaxVal = int.Parse(iRowsMax);
                        }


                        foreach (KeyValuePair<string, string> item in statusList)
                        {
                            long myTotalResults = 0;

                            long n = 1;
                            string tids = string.Empty;

                            string begin = string.Empty;
                            string end = string.Empty;


                            //先查询出所有的tids
                            Kingdee.ECP.LogFactory.LogManager.GetLogger().Write(string.Format("{0},开始查询tid列表",
                       op));
                            // The batching below reads each pair's Value as time text and relies
                            // on pairs with equal times sitting next to each other.
                            List<KeyValuePair<string, string>> tidLst = CheckAddressRefund.GetTidLst(shopinfo, item.Key, sBeginTime, sEndTime);
                            Kingdee.ECP.LogFactory.LogManager.GetLogger().Write(string.Format("{0},结束查询tid列表",
                      op));
                            //先查询本地单据总数用于比较
                            myTotalResults = tidLst.Count;


                            KOOrder order = new KOOrder();
                            Kingdee.ECP.LogFactory.LogManager.GetLogger().Write(string.Format("{0},订单状态: {1},本地共{2}个订单",
                     op, item.Value, myTotalResults));



                            Kingdee.Order100.SDK.Response.PubResponse response = new Kingdee.Order100.SDK.Response.PubResponse();

                            // With no local tids, the whole window is sent with an empty tid list
                            // for the server to compare against.
                            if (tidLst == null || tidLst.Count == 0)
                            {
                                Kingdee.ECP.LogFactory.LogManager.GetLogger().Write(string.Format("{0},开始本地订单数为0的比较逻辑", op));

                                response = order.CheckTrade(shopinfo, item.Key, tids, sBeginTime, sEndTime, "2");

                                Kingdee.ECP.LogFactory.LogManager.GetLogger().Write(string.Format("{0},结束本地订单数为0的比较逻辑", op));

                                // Each non-empty result is appended with a comma, so msg grows
                                // into one comma-separated tid list across all statuses. It is
                                // later split back into tids.
                                if (!string.IsNullOrEmpty(response.result))
                                {
                                    if (string.IsNullOrEmpty(msg))
                                    {
                                        msg = response.result;
                                    }
                                    else
                                    {
                                        msg = msg + "," + response.result;
                                    }

                                }

                            }
                            else
                            {
                                Kingdee.ECP.LogFactory.LogManager.GetLogger().Write(string.Format("{0},开始本地订单数不为0的比较逻辑", op));

                                // begin starts at the window start. After each batch it moves to
                                // the time of the first remaining pair.
                                begin = sBeginTime;
                                #region 已知时间检查
                                while (tidLst.Count > 0)
                                {
                                    if (tidLst.Count > iRowsMaxVal)
                                    {

                                        tmpTopNum = iRowsMaxVal;
                                        // The cut is pushed past pairs that share the time at the
                                        // cut, so equal times stay in one batch. Example: with a
                                        // cap of 3 and times A,B,C,C,D, tmpTopNum grows from 3 to
                                        // 4. The batch then ends at C, and the next one begins at
                                        // D.
                                        while (tmpTopNum < tidLst.Count)
                                        {
                                            string current3000Time = tidLst[tmpTopNum - 1].Value;
                                            string next3000Time = tidLst[tmpTopNum].Value;

                                            if (string.Compare(current3000Time, next3000Time) == 0)
                                            {
                                                tmpTopNum++;
                                            }
                                            else
                                            {
                                                break;
                                            }
                                        }
                                        tids = string.Join(",", tidLst.Take(tmpTopNum).Select(s => s.Key));


                                        // If the run of equal times reaches the end of the list,
                                        // the batch closes at the window end instead of at its
                                        // last time.
                                        if (tidLst.Count > tmpTopNum)
                                        {
                                            end = tidLst[tmpTopNum - 1].Value;
                                        }
                                        else
                                        {
                                            end = sEndTime;
                                        }

                                        // Removing the pairs just sent shrinks tidLst, so the
                                        // while loop ends once the list is empty.
                                        tidLst.RemoveRange(0, tmpTopNum);
                                    }
                                    else
                                    {
                                        // The final or only batch takes all remaining tids and
                                        // closes at the window end.
                                        tids = string.Join(",", tidLst.Select(s => s.Key));

                                        tmpTopNum = tidLst.Count;
                                        end = sEndTime;
                                        tidLst.Clear();
                                    }


                                    Kingdee.ECP.LogFactory.LogManager.GetLogger().Write(string.Format("{0},第{1}批,开始时间: {2},结束时间: {3},数量: {4}",
                     op, n, begin, end, tmpTopNum));

                                    Kingdee.ECP.LogFactory.LogManager.GetLogger().Write(string.Format("{0},开始比较第{1}批", op, n));
                                    // Each call sends the batch's tids with its own begin and end
                                    // times. Any returned text is added to msg below.
                                    response = order.CheckTrade(shopinfo, item.Key, tids, begin, end, "2");
                                    Kingdee.ECP.LogFactory.LogManager.GetLogger().Write(string.Format("{0},完成比较第{1}批", op, n));
                                    if (!string.IsNullOrEmpty(response.result))
                                    {
                                        if (string.IsNullOrEmpty(msg))
                                        {
                                            msg = response.result;
                                        }
                                        else
                                        {
                                            msg = msg + "," + response.result;
                                        }

                                    }

                                    if (tidLst.Count > 0)
                                    {
                                        begin = tidLst[0].Value;
                                    }

                                    n++;
                                }
                                #endregion

                                Kingdee.ECP.LogFactory.LogManager.GetLogger().Write(string.Format("{0},结束本地订单数不为0的比较逻辑", op));
                            }




                        }
                        //调取下载交易单逻辑
                        if (!string.IsNullOrEmpty(msg))
                        {

                            // Counts entries as commas plus one, so "a,b,c" gives 3. Empty entries
                            // between commas are counted too.
                            int count = System.Text.RegularExpressions.Regex.Matches(msg, ",").Count + 1;

                            string Tids = string.Empty;

                            // One log file per day, inside a folder under the application's base
                            // directory.
                            string logpath = string.Format("{0}Order100Log", System.AppDomain.CurrentDomain.BaseDirectory);
                            string datePath = string.Format("{0}\\漏单检查{1}.log", logpath, DateTime.Now.ToString("yyyy-MM-dd"));

                            lock (lockObj)
                            {
                                try
                                {

                                    DirectoryInfo dir = new DirectoryInfo(logpath);
                                    if (dir.Exists)
                                    {
                                        //找到该目录下所有的文件，并按照创建时间正序排列
                                        var files = dir.GetFiles("漏单检查*.log", SearchOption.TopDirectoryOnly).OrderBy(s => s.CreationTime).ToList();
                                        // 保留最近的30个文件
                                        while (files.Count > 30)
                                        {

                                            // Files are deleted oldest first by creation time
                                            // until 30 remain. The list is read before today's
                                            // file is written, so up to 31 can exist afterwards.
                                            if (files[0].Exists)
                                            {
                                                files[0].Delete();
                                            }
                                            files.RemoveAt(0);
                                        }
                                        files = null;
                                    }
                                    else
                                    {
                                        dir.Create();
                                        dir.Attributes = 0;
                                    }

                                    // Opens today's file in append mode, so several shops and runs
                                    // add to the same file.
                                    using (StreamWriter sw = new StreamWriter(datePath, true))
                                    {
                                        sw.WriteLine(string.Format("网店名称: {0}, 开始时间: {1}, 结束时间: {2}, 是否自动检查: {3}", shopinfo.WebshopName, sBeginTime, sEndTime, IsAuto ? "是" : "否"));

                                        sw.WriteLine(string.Format("本地缺失的订单号,共{0}个", count));
                                        // Tids becomes the escaped, quoted IN list of the missing
                                        // tids that is used for the lookup after the download.
                                        Tids = ToSqlInList(msg.Split(','));

                                    }


                                }
                                catch (Exception ex)
                                {
                                    LogManager.GetLogger().Write(string.Format("{0},写入日志文件失败: {1}", op, ex.ToString()));
                                }



                            }


                            Kingdee.ECP.LogFactory.LogManager.GetLogger().Write(string.Format("{0},开始下载本地缺失的订单,共{1}个,任务ID: {2}",
                     op, count.ToString(), tif.TaskId));


                            // All missing tids are downloaded in one call, with msg passed as the
                            // comma-joined list.
                            OrderBLL.DownIncrementGet(tif, shopinfo, msg);


                            Kingdee.ECP.LogFactory.LogManager.GetLogger().Write(string.Format("{0},完成下载本地缺失的订单", op));

                            // Except keeps the tids that are still absent after the download and
                            // drops duplicates, since it yields distinct items.
                            var tidsBox = CheckAddressRefund.GetOrdersByTids(Tids);
                            var tidsArr = msg.Split(',');
                            var failList = tidsArr.Except(tidsBox).ToList();
                            tidsBox = null;
                            tidsArr = null;

                            lock (lockObj2)
                            {
                                try
                                {
                                    using (StreamWriter sw = new StreamWriter(datePath, true))
                                    {
                                        sw.WriteLine(string.Format("下载失败的订单号,共{0}个: ", failList.Count));
                                        if (failList.Count > 0)
                                        {
                                            // Tids is reused here only to write the still-failing
                                            // list to the log.
                                            Tids = "'" + string.Join("','", failList) + "'";
                                            sw.WriteLine(Tids);
                                        }
                                        sw.WriteLine(Environment.NewLine);
                                        
                                    }

                                }
                                catch (Exception ex)
                                {
                                    LogManager.GetLogger().Write(string.Format("{0},写入日志文件失败: {1}", op, ex.ToString()));
                                }

                            }

                            //更新 下载失败或不存在的订单
                            if (failList.Count > 0)
                            {
                                // Stores the still-missing tids per shop, for ReDownOrders to
                                // retry.
                                CheckAddressRefund.SaveUnDownTids(failList, shopinfo.WebshopID);
                            }
                            failList = null;
                        }
                        else
                        {
                            Kingdee.ECP.LogFactory.LogManager.GetLogger().Write(string.Format("{0},本次检查没有缺失的订单", op));
                        }


                        Kingdee.ECP.LogFactory.LogManager.GetLogger().Write(string.Format("{0},淘宝网店结束按订单状态循环",
                       op));
                        #endregion

                    }
                    else
                    {
                        Kingdee.ECP.LogFactory.LogManager.GetLogger().Write(string.Format("{0},开始增量下载,任务ID: {1}",
                       op, tif.TaskId));

                        // For non-Taobao shops the window travels to the download as "begin,end"
                        // in TaskPara.
                        tif.TaskPara = string.Format("{0},{1}", sBeginTime, sEndTime);
                        OrderBLL.DownIncrementGet(tif, shopinfo);


                        Kingdee.ECP.LogFactory.LogManager.GetLogger().Write(string.Format("{0},完成增量下载",
                     op));
                    }

                }
                catch (Exception ex)
                {
                    // An error ends only the current shop; the loop moves on to the next one.
                    Kingdee.ECP.LogFactory.LogManager.GetLogger().Write(tif, keyValuePair.Value, op + ",检查订单出错：" + ex.Message, "");
                }
            }

            Kingdee.ECP.LogFactory.LogManager.GetLogger().Write(string.Format("{0},结束检查订单", op));
        }

        /// <summary>

        /// 向服务器查询数量

        /// </summary>

        private long GetServerTotalResult(TaskInfo tsk, WebShopInfo shopInfo, string startTime, string endTime, string status, int dataType = 2)
        {

            // Asks the server how many orders it has for the window and status. A null or error
            // response is logged and returns 0, so 0 can mean either no orders or a failed call.
            KOOrder koOrder = new KOOrder();

            KOShop koShop = new KOShop();

            koShop.Init(shopInfo, true);



            // DateTime.Parse throws on text it cannot read. The "yyyy-MM-dd HH:mm:ss" strings that
            // CheckTrade builds parse cleanly.
            DateTime dtModifiedBegin = DateTime.Parse(startTime);

            DateTime dtModifiedEnd = DateTime.Parse(endTime);



            //查询服务器数据量

            TradesSoldGetResponse tResp = koOrder.GetWebOrderIdList(task, koShop, dtModifiedBegin, dtModifiedEnd, status, dataType) as TradesSoldGetResponse;



            if (tResp == null)
            {

                LogManager.GetLogger().Write(string.Format("GetServerTotalResult,异常:GetServerTotalResult结果返回NULL,时间:{0}",

                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
                return 0;

            }

            if (tResp.IsError == true)
            {

                LogManager.GetLogger().Write(string.Format("GetServerTotalResult,异常:GetServerTotalResult结果返回错误,{0}," +

                    "时间:{1}", tResp.ErrMsg + ":" + tResp.SubErrMsg, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));

                return 0;
            }

            return tResp.TotalResults;

        }

        /// <summary>

        /// 重新下载那些之前下载失败，或者没有查询到的订单（下载那些状态应该是已处理的订单）

        /// </summary>
        public void ReDownOrders(Dictionary<string, WebShopInfo> shoplist, bool IsAuto)
        {
            // Uses the same shop skipping as CheckTrade, and retries only ShopType.Taobao shops.
            TaskInfo tif = null;
            string op = string.Empty;
            if (IsAuto)
            {
                op = "AutoCheckTrade_ReDown";
            }
            else
            {
                op = "CheckTrade_ReDown";
            }
            int count = 0;

            DataTable dt = TaskDAL.GetAutoDownShop();

            Kingdee.ECP.LogFactory.LogManager.GetLogger().Write(string.Format("{0},开始重新下载",
                     op));
            DataRow dr;
            foreach (KeyValuePair<string, Kingdee.ECP.Model.WebShopInfo> keyValuePair in shoplist)
            {
                tif = new TaskInfo();
                var shopinfo = keyValuePair.Value;
                try
                {
                    dr = dt.AsEnumerable().FirstOrDefault(r => r.Field<string>("FWebShopID") == shopinfo.WebshopID);
                    if (dr != null)
                    {
                        continue;
                    }

                    if (shopinfo.WebShopType != ShopType.Taobao)
                    {
                        continue;
                    }

                    //获取需要要重新下载的单据出来处理
                    string[] unDownTids = CheckAddressRefund.GetUnDownTids(shopinfo.WebshopID);
                    // When a shop has no saved tids, the run logs and moves on without touching
                    // the saved list.
                    if (unDownTids.Length == 0)
                    {
                        Kingdee.ECP.LogFactory.LogManager.GetLogger().Write(
                           string.Format("{0},网店名称: 【{1}】,没有需要重新下载的订单", op, shopinfo.WebshopName));
                        continue;
                    }

                    // Escapes and quotes the tids so they can be used as an IN list for the local
                    // lookup.
                    string tids = ToSqlInList(unDownTids);

                    var tidsBox = CheckAddressRefund.GetOrdersByTids(tids);

                    // Drops tids that already exist locally; Except also removes duplicates.
                    var acArr = unDownTids.Except(tidsBox).ToArray();
                    count = acArr.Length;



                    if (acArr.Length > 0)
                    {
                        tids = string.Join(",", acArr);

                        Kingdee.ECP.LogFactory.LogManager.GetLogger().Write(
                            string.Format("{0},网店名称: 【{1}】,开始重新下载{2}个订单,任务ID: {3}",
                            op, shopinfo.WebshopName, count, tif.TaskId));

                        // All remaining tids are retried in one download call under a fresh
                        // TaskInfo.
                        OrderBLL.DownIncrementGet(tif, shopinfo, tids);



                        //统计最终下载失败或者不存在的订单Tids, 存储到数据库的唯一Tids

                        tids = ToSqlInList(acArr);

                        // Looks the tids up again after the download to find those still missing.
                        tidsBox = CheckAddressRefund.GetOrdersByTids(tids);
                        var failTids = acArr.Except(tidsBox).ToArray();

                        Kingdee.ECP.LogFactory.LogManager.GetLogger().Write(
                            string.Format("{0},网店名称: 【{1}】,下载结束,有{2}个订单仍然下载失败",
                             op, shopinfo.WebshopName, failTids.Length));


                        tids = ToSqlInList(failTids);

                        // Receives the still-failing tids as an IN list. When none fail,
                        // ToSqlInList returns "''", while the else branch below passes
                        // string.Empty.
                        CheckAddressRefund.DeleteUnDownTids(shopinfo.WebshopID, tids);
                    }
                    else
                    {
                        //本次去掉所有需要下载的单据
                        CheckAddressRefund.DeleteUnDownTids(shopinfo.WebshopID, string.Empty);
                        // Reached when every saved tid already existed locally before any
                        // download.
                        Kingdee.ECP.LogFactory.LogManager.GetLogger().Write(
                           string.Format("{0},网店名称: 【{1}】,下载失败的订单都已经重新下载过了", op, shopinfo.WebshopName));
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged per shop, and the loop moves on to the next shop.
                    Kingdee.ECP.LogFactory.LogManager.GetLogger().Write(
                        string.Format("{0},网店名称: 【{1}】,重新下载出错: {2}", op, shopinfo.WebshopName, ex.Message));
                }
            }
            Kingdee.ECP.LogFactory.LogManager.GetLogger().Write(string.Format("{0},结束重新下载",
                    op));
        }

        /// <summary>
        /// 生成SQL的IN列表文本，单引号按SQL字符串规则转义
        /// </summary>
        private static string ToSqlInList(IEnumerable<string> tids)
        {
            // Example: ["a'b", null] becomes "'a''b',''". An empty input gives "''", a single
            // empty quoted item.
            return "'" + string.Join("','", tids.Select(t => (t ?? string.Empty).Replace("'", "''"))) + "'";
        }

    }
}
