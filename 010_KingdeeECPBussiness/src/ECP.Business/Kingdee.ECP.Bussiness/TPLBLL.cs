/*
 * Runs periodic work for third-party storage platforms on a background task. Each call to Do
 * decides from the current minute whether a run is due, and only one run is active at a time. For
 * each platform of a handled type, the run cancels orders, syncs inbound and outbound orders,
 * performs type-specific inventory, return and stock-out steps, and uploads batched sale orders.
 * After that loop, in configured hours and once per hour, it runs inventory queries for GGOU and
 * BBB platforms. The constructor reads the interval and switches from app settings, while
 * optMinute and optHours record which minutes and hours have already run today.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Kingdee.ECP.LogFactory;
using Kingdee.ECP.Model;
using Kingdee.ECP.SQLServerDAL;
using Kingdee.ECP.DataDispatcher.TPL;
using System.Threading.Tasks;
using Kingdee.ECP.Resources;

namespace Kingdee.ECP.Bussiness.TPL
{
    public class TPLBLL
    {
        /// <summary>
        /// Run interval in minutes from TPLAutoTaskTimingInterval; Do runs only on minutes of the
        /// day divisible by it, so a zero value makes the modulo throw.
        /// </summary>
        int SPITETIME;
        TaskInfo task;
        /// <summary>
        /// Minutes of the day already started, so several calls within one minute start only one
        /// run.
        /// </summary>
        HashSet<int> optMinute;
        /// <summary>
        /// Hours whose fixed-time inventory sync has already run today.
        /// </summary>
        HashSet<int> optHours;
        /// <summary>
        /// 线程是否在执行
        /// </summary>
        volatile bool isDoing;
        /// <summary>
        /// Hours as strings compared with DateTime.Hour.ToString(), so "9" matches but "09" does
        /// not.
        /// </summary>
        string[] fixTime;
        /// <summary>
        /// 是否自动查询库存
        /// </summary>
        bool bAutoInventoryQuery;

        public TPLBLL()
        {
            task = new TaskInfo();
            /**间隔时间*/
            SPITETIME = int.Parse(ConfigurationManager.AppSettings["TPLAutoTaskTimingInterval"]);
            // int.Parse throws when either setting is missing or not a number, so construction
            // fails without them.
            bAutoInventoryQuery = int.Parse(ConfigurationManager.AppSettings["TPLAutoInventoryQuery"]) == 1;
            //默认12点和23点执行库存同步
            fixTime = new string[] { "12", "23" };
            string autoTaskTime = ConfigurationManager.AppSettings["TPLStockCheckFixTime"];
            if (!string.IsNullOrEmpty(autoTaskTime))
            {
                // Leading and trailing commas are trimmed before splitting, so "9,15," gives 9 and
                // 15; 23 is then added when absent, giving 9, 15 and 23.
                fixTime = autoTaskTime.Trim(',').Split(',');
            }
            if (!fixTime.Contains("23"))
            {
                List<string> stimes = new List<string>();
                stimes.AddRange(fixTime);
                stimes.Add("23");
                fixTime = stimes.ToArray();
            }

            optMinute = new HashSet<int>();
            optHours = new HashSet<int>();
        }

        /// <summary>
        /// 所有只做出库业务的仓储平台
        /// </summary>
        /// <returns></returns>
        public List<WebTPLInfo> GetWebTPLToStorage()
        {
            List<WebTPLInfo> webTPLs = TPLDAL.GetWebTplToStorages();
            return webTPLs;
        }

        /// <summary>
        /// 定时处理第三方仓储平台数据
        /// </summary>
        public void Do(List<WebTPLInfo> list)
        {
            ///正在执行，就不要重复进入
            if (isDoing)
            {
                return;
            }

            ///当前时间
            DateTime dtNow = DateTime.Now;
            // Seconds are dropped so that every call in the same minute maps to the same minute
            // count.
            dtNow = new DateTime(dtNow.Year, dtNow.Month, dtNow.Day, dtNow.Hour, dtNow.Minute, 0);

            ///凌晨时执行，清空集合数据
            if ((dtNow.Hour == 1 && dtNow.Minute < 5) || optMinute.Count > 500)
            {
                // From 01:00 to 01:04, or once more than 500 minutes are recorded, both sets are
                // emptied and nothing else happens in that call.
                optMinute.Clear();
                optHours.Clear();
                return;
            }

            ///总分钟数0,1,2,3...
            int totalMinutes = Convert.ToInt32((dtNow - DateTime.Today).TotalMinutes);

            ///执行频率
            if (totalMinutes % SPITETIME != 0)
            {
                // With SPITETIME 5, at 10:35 the count is 635 and the run goes ahead; at 10:36 it
                // is 636 and the call returns here.
                return;
            }

            ///还在字典中，说明还没到下一分钟
            if (optMinute.Contains(totalMinutes))
            {
                return;
            }

            ///添加到字典中 
            optMinute.Add(totalMinutes);
            ///开始做事 
            isDoing = true;
            ///开始运行线程
            Task.Factory.StartNew(() =>
            {
                // isDoing is cleared only at the end of this task; both blocks catch their own
                // exceptions, so the clear is reached and later minutes can run.
                try
                {
                    foreach (var w in list)
                    {
                        //只处理状态中的仓储平台
                        if (w.FWebtplType == TPLType.BBB || w.FWebtplType == TPLType.EHONG ||
                            w.FWebtplType == TPLType.NKE || w.FWebtplType == TPLType.JST)
                        {
                            //订单取消
                            TPLOrdersBLL.TPLTimerSailOrderCancel(task, w, list);
                            //同步入库信息
                            TPLOrdersBLL.TimerQueryPurchaseOrder(task, w, list);
                            //同步出库信息
                            TPLOrdersBLL.QuerySailOrder(task, w, list);

                            ///同步出库和退货之后再下载结算单（不同的仓储平台对结算单有不同的处理方式）
                            switch (w.FWebtplType)
                            {
                                // JST and EHONG share this branch, and inventory is queried only
                                // when TPLAutoInventoryQuery is 1.
                                case TPLType.JST:
                                case TPLType.EHONG://e虹如果结算单没有生成会导致同步出库信息生成的普通单退货时无法生成退货单
                                    if (bAutoInventoryQuery)
                                        TPLStockBLL.TimerInventoryQuery(task, w);
                                    break;
                                case TPLType.GGOU:
                                    ///结算单查询【更新付款单号和结算时间】
                                    TPLOrdersBLL.TimerQueryReturn(task, w, list);
                                    //同步调拨出来的信息
                                    TPLStockBLL.TimerQueryTransfer(task, w, list);
                                    break;
                                case TPLType.NKE:
                                    //退货单同步
                                    TPLOrdersBLL.TimerQueryReturn(task, w, list);
                                    //出库单同步
                                    TPLStockBLL.TimerQueryStockOut(task, w, list);
                                    if (bAutoInventoryQuery)
                                        TPLStockBLL.TimerInventoryQuery(task, w);
                                    break;
                            }

                            //上传批量出库订单
                            TPLOrdersBLL.TimerUploadBatchSailOrders(w, list);
                        }



                    }
                }
                catch (Exception ex)
                {
                    LogManager.GetLogger().TPLWrite("定时检查第三方仓储平台 检查出错：" + ex.ToString());
                }
                LogManager.GetLogger().TPLWrite("结束定时检查第三方仓储平台检查");

                // Runs in the same task after the platform loop, during a configured hour once
                // past minute 10, and optHours limits it to one pass per hour; with 12 configured,
                // the first due run from 12:11 onward performs it.
                try
                {
                    ///指定时间 同步库存信息
                    if (!string.IsNullOrEmpty(fixTime.FirstOrDefault(s => s == dtNow.Hour.ToString()))
                         && dtNow.Minute > 10)
                    {
                        if (!optHours.Contains(dtNow.Hour))
                        {
                            optHours.Add(dtNow.Hour);

                            foreach (var w in list)
                            {
                                ///!!!!!!!!!!!!!G购需求使用，查询所有库存 循环查询所有库存信息
                                if (w.FWebtplType == TPLType.GGOU)
                                {
                                    TPLStockBLL.TimerInventoryPageQuery(task, w);
                                }
                                if (w.FWebtplType == TPLType.BBB)
                                {
                                    ///查询启发每日库存主动同步
                                    TPLStockBLL.TimerInventoryQuery(task, w);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {

                    LogManager.GetLogger().TPLWrite("定时同步第三方仓储库存出错:" + ex.Message);
                }
                ///下一分钟可以再运行了
                isDoing = false;
            }
       );
        }
    }
}
