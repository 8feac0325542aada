/*
 * Downloads finance data for web shops through FinanceDispatcher, reporting progress through
 * TaskDAL and logging each stage. Down203 goes through the shop dictionary and keeps only Taobao
 * shops, optionally narrowed to the IDs listed in TaskPara. It checks the task heartbeat before
 * each shop and then fetches that shop's Alipay balance. DownloadFinanceData runs five dispatcher
 * downloads for one shop in a fixed order, using a date range that GetTaskDateTime parses from
 * TaskPara. Each method creates its own FinanceDispatcher, so the only state the calls share is
 * the task whose progress they update.
 */
using Kingdee.ECP.DataDispatcher;
using Kingdee.ECP.LogFactory;
using Kingdee.ECP.Model;
using Kingdee.ECP.Resources;
using Kingdee.ECP.SQLServerDAL;
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.ECP.Model.Finance;

namespace Kingdee.ECP.Bussiness
{
    public class FinanceBLL
    {
        /// <summary>
        /// Fetches the Alipay balance for each Taobao shop. When TaskPara is non-empty it is read
        /// as a comma-separated list of shop IDs to include; otherwise every Taobao shop is
        /// processed.
        /// </summary>
        public static void Down203(TaskInfo task, Dictionary<string, WebShopInfo> lstWebshopInfoList)
        {

            string[] WebshopIDDef = null;
            if (!string.IsNullOrEmpty(task.TaskPara))
            {
                WebshopIDDef = task.TaskPara.Split(',');
            }
            TaskDAL.SetProgressStatus(task.TaskId, 5, "开始下载支付宝余额");
            // sumNum counts every Taobao shop, including ones the ID filter will skip, and serves
            // as the denominator for the progress percentage.
            int sumNum = (from item in lstWebshopInfoList where item.Value.WebShopType == ShopType.Taobao select item).Count();
            int curNum = 0;

            foreach (var it in lstWebshopInfoList)
            {
                var shopInfo = it.Value;

                if (shopInfo.WebShopType != ShopType.Taobao)
                    continue;
                // curNum is incremented before the ID filter, so skipped shops still advance
                // progress. With 4 Taobao shops the third reports 3*100/4 = 75. This line is
                // reached only for a Taobao shop, so sumNum is at least 1 whenever the division
                // below runs.
                curNum += 1;
                // Contains is an exact string match against the split parts, so spaces around the
                // IDs in TaskPara prevent a match.
                if (null != WebshopIDDef && !WebshopIDDef.Contains(shopInfo.WebshopID))
                    continue;

                TaskDAL.SetProgressStatus(task.TaskId, 5, "开始支付宝余额下载网店:" + it.Value.WebshopName);
                LogManager.GetLogger().FlowRecord(task, shopInfo, Kingdee.ECP.ILogger.RecordType.Plugin, string.Empty, "开始执行客户端的支付宝余额下载...");

                //心跳验证
                if (TaskStatus.StopUpload == TaoBaoDAL.TaskHeartBeat(task))
                {
                    // A StopUpload heartbeat ends the whole loop, not just this shop, and the
                    // closing log line after the loop still runs.
                    LogManager.GetLogger().FlowRecord(task, shopInfo, Kingdee.ECP.ILogger.RecordType.Plugin, string.Empty, "任务中止");
                    break;
                }

                DownloadAlipayBalanceData(task, shopInfo);//下载支付宝余额
                TaskDAL.SetProgressStatus(task.TaskId, (int)(curNum * 100 / sumNum), "结束支付宝下载余额网店:" + it.Value.WebshopName);

            }
            LogManager.GetLogger().Write("客户端的支付宝余额下载结束");
        }

        /// <summary>
        /// 下载费用科目
        /// </summary>
        /// <param name="task"></param>
        /// <param name="shopInfo"></param>
        /// <returns></returns>
        public static List<WebAccount> DownloadWebAccounts(TaskInfo task, WebShopInfo shopInfo)
        {
            TaskDAL.SetProgressStatus(task.TaskId, 5, "下载科目");
            FinanceDispatcher  fDispatcher = new FinanceDispatcher();
            return fDispatcher.DownloadAccounts(task, shopInfo);
        }

        /// <summary>
        /// 财务数据下载
        /// </summary>
        /// <param name="task"></param>
        /// <param name="shopInfo"></param>
        public static void DownloadFinanceData(TaskInfo task, WebShopInfo shopInfo)
        {
            // The steps run one after another, each reporting a fixed progress value (25, 45, 75,
            // 85). Nothing here catches exceptions, so a failure in any step stops the remaining
            // ones.
            TaskDAL.SetProgressStatus(task.TaskId, 5, "");
            FinanceDispatcher fDispatcher = new FinanceDispatcher();
            //1、下载科目
            DateTime[] taskDateTime = GetTaskDateTime(task);
            WebAccountAutoDownDAL.InsertLog(shopInfo.WebshopID, 1, "开始下载淘宝网店科目数据。");
            var accounts = fDispatcher.DownloadAccounts(task, shopInfo);
            WebAccountAutoDownDAL.InsertLog(shopInfo.WebshopID, 1, "下载淘宝网店科目数据结束。");

            TaskDAL.SetProgressStatus(task.TaskId, 25, "完成淘宝网店科目数据");
            //2、下载账单明细--账户资金下的账务明细
            WebAccountAutoDownDAL.InsertLog(shopInfo.WebshopID, 1, "开始下载淘宝网店账单明细数据。");
            // taskDateTime[0] is the start and taskDateTime[1] the end of the range from
            // GetTaskDateTime. The same pair is reused by the virtual-account and Alipay
            // trade-bill steps.
            fDispatcher.DownloadWebBills(task, shopInfo, taskDateTime[0], taskDateTime[1]);
            WebAccountAutoDownDAL.InsertLog(shopInfo.WebshopID, 1, "下载淘宝网店账单明细数据结束。");

            TaskDAL.SetProgressStatus(task.TaskId, 45, "下载淘宝网店账单明细数据结束");

            //3、下载虚拟账户资金明细
            WebAccountAutoDownDAL.InsertLog(shopInfo.WebshopID, 1, "开始下载淘宝网店虚拟账户明细数据。");
            fDispatcher.DownloadWebBookBills(task, shopInfo, taskDateTime[0], taskDateTime[1]);
            WebAccountAutoDownDAL.InsertLog(shopInfo.WebshopID, 1, "下载淘宝网店虚拟账户明细数据结束。");
            TaskDAL.SetProgressStatus(task.TaskId, 75, "下载淘宝网店虚拟账户明细数据结束");


            //4、下载支付宝余额
            WebAccountAutoDownDAL.InsertLog(shopInfo.WebshopID, 1, "开始下载支付宝余额数据。");
            // Unlike the bill downloads around it, the balance step takes no date range.
            fDispatcher.DownloadAlipayBalance(task, shopInfo);
            WebAccountAutoDownDAL.InsertLog(shopInfo.WebshopID, 1, "下载支付宝账务明细数据结束。");

            TaskDAL.SetProgressStatus(task.TaskId, 85, "下载支付宝账务明细数据结束");

            //5、下载支付宝账务明细
            WebAccountAutoDownDAL.InsertLog(shopInfo.WebshopID, 1, "开始下载支付宝账务明细数据。");
            fDispatcher.DownloadAlipayTradeBill(task, shopInfo, taskDateTime[0], taskDateTime[1]);
            WebAccountAutoDownDAL.InsertLog(shopInfo.WebshopID, 1, "下载支付宝账务明细数据结束。");
        }

        /// <summary>
        /// 下载支付宝余额数据
        /// </summary>
        /// <param name="task"></param>
        /// <param name="shopInfo"></param>
        private static AlipayBalance DownloadAlipayBalanceData(TaskInfo task, WebShopInfo shopInfo)
        {
            FinanceDispatcher fDispatcher = new FinanceDispatcher();
            //下载支付宝余额
            return fDispatcher.DownloadAlipayBalance(task, shopInfo);
        }

       
        /// <summary>
        /// Reads the first two entries of TaskPara, split on ASCII or full-width commas, as the
        /// start and end dates.
        /// </summary>
        private static DateTime[] GetTaskDateTime(TaskInfo task)
        {
            DateTime[] ret = new DateTime[2];
            try
            {
                string[] para = task.TaskPara.Split(new char[] { ',', '，' });
                ret[0] = Convert.ToDateTime(para[0]);
                ret[1] = Convert.ToDateTime(para[1]);
            }
            catch
            {
                // Any failure falls back to the 30 days ending now: a null TaskPara, fewer than
                // two parts, or text Convert.ToDateTime cannot parse. For example, a TaskPara
                // holding one date throws on para[1] and lands here, which overwrites even a valid
                // first date.
                ret[0] = DateTime.Now.AddDays((-30));
                ret[1] = DateTime.Now;
            }
            return ret;
        }
    }


}
