/*
 * Pulls finance data for one web shop through the shop's SDK finance operator, converts it with
 * the matching finance converter and stores it through the DAL classes. The data covers account
 * info, bill details, virtual-account book bills, Alipay reconciliation records and the Alipay
 * balance. Each public method resolves the shop interface and converter from shopInfo and returns
 * early with an empty result when no shop interface is found. Long ranges are split into time
 * windows, one day for bills and two hours for Alipay records, and each window is fetched 100 rows
 * per page. A private per-page helper reports through a ref hasNext flag whether another page
 * follows, and counts go to the auto-download log along the way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.ECP.DataConverterFactory;
using Kingdee.ECP.DataConverterInterface;
using Kingdee.ECP.Model;
using Kingdee.ECP.SDKInterface;
using Kingdee.ECP.SQLServerDAL;
using Kingdee.ECP.LogFactory;
using Kingdee.ECP.ILogger;
using System.Data.SqlClient;
using Kingdee.ECP.Model.Finance;
using Kingdee.ECP.Resources;

namespace Kingdee.ECP.DataDispatcher
{
    public class FinanceDispatcher
    {
        /// <summary>
        /// 从网店下载账户信息
        /// </summary>
        /// <returns></returns>
        public List<WebAccount> DownloadAccounts(TaskInfo task,
            WebShopInfo shopInfo)
        {
            // Stays empty, and nothing is saved, when there is no shop interface or the download
            // returns null.
            List<WebAccount> ret = new List<WebAccount>();
            IWebShop webshop = SDKDispatcher.GetWebShop(shopInfo);//根据类型得到网店接口实例
            IDataConverter dataConverter = DataConverterManager.GetDataConverter(shopInfo);//根据类型得到数据转换实例
            if (webshop == null)
            {
                return ret;
            }
            //账务内容
            IFinanceOperator financeOperator = webshop.GetFinanceOperator();
            //账务内容转换
            IFinanceConverter financeConverter = dataConverter.GetFinanceConverter();
            //从网店下载账户信息
            object webAccounts = financeOperator.GetWebAccounts(task, webshop);
            if (webAccounts != null)
            {
                //得到本地账户对象
                ret = financeConverter.ConvertAccount(task, shopInfo, webAccounts);
                // Saving happens only when the download returned something.
                TaoBaoDAL.SaveWebAccount(task, shopInfo, ret);
            }
            return ret;

        }

        /// <summary>
        /// 从网店下载账单
        /// </summary>
        /// <returns></returns>
        public List<WebBill> DownloadWebBills(TaskInfo task,
            WebShopInfo shopInfo, DateTime? startTime, DateTime? endTime)
        {
            List<WebBill> ret = new List<WebBill>();

            DateTime? beginTime = null, overTime = null;
            // A do-while, so at least one window is fetched even when startTime is not before
            // endTime. startTime must have a value, or .Value throws InvalidOperationException.
            // With a null endTime both lifted comparisons are false, which gives a single one-day
            // window.
            do
            {
                // beginTime takes the current start, startTime moves on a day, and overTime is
                // that day's last second, or endTime for the final partial day. From D 00:00 to
                // D+2 12:00 this gives D 00:00–D 23:59:59, then D+1 00:00–D+1 23:59:59, then D+2
                // 00:00–D+2 12:00. After that startTime is D+3, which is no longer before endTime.
                beginTime = startTime;
                startTime = startTime.Value.AddDays(1);
                overTime = startTime > endTime ? endTime : beginTime.Value.AddDays(1).AddSeconds(-1);

                WebAccountAutoDownDAL.InsertLog(shopInfo.WebshopID, (int)APPSTATUS.SYNCING,
                    (string.Format("开始下载淘宝网店账单明细数据 {0}-{1}", beginTime.Value.ToString("yyyy-MM-dd HH:mm:ss"), overTime.Value.ToString("yyyy-MM-dd HH:mm:ss"))));
                // Paging restarts at page 1 with hasNext false for every window, because both are
                // declared inside the outer loop.
                int pageNo = 1, pageSize = 100;
                bool hasNext = false;

                do
                {
                    LogManager.GetLogger().FlowRecord(task, shopInfo, RecordType.Progress, string.Empty,
                        string.Format("开始下载第{0}页(每页{1}条)淘宝网店账单明细数据", pageNo, pageSize));
                    // hasNext is set by the converter inside DownloadWebBillsByPage. If no shop
                    // interface is found it is left untouched, so on page 1 it stays false and the
                    // loop ends.
                    List<WebBill> temp = DownloadWebBillsByPage(task, shopInfo,
                        pageNo, pageSize, beginTime, overTime, ref hasNext);
                    if (temp != null && temp.Count > 0)
                    {
                        WebAccountAutoDownDAL.InsertLog(shopInfo.WebshopID, 1,
                            string.Format("完成下载第{0}页淘宝网店账单明细数据,成功获取{1}条记录", pageNo, temp.Count));
                        // Bills from all windows and pages are held in memory and written together
                        // only after the last window.
                        ret.AddRange(temp);
                    }
                    pageNo++;
                } while (hasNext);
            }
            while (startTime < endTime);
            WebAccountAutoDownDAL.InsertLog(shopInfo.WebshopID, (int)APPSTATUS.SYNCING,
                  string.Format("完成下载淘宝网店账单明细数据,总共获取{0}条记录", ret.Count));
            TaskDAL.SetProgressStatus(task.TaskId, 20, "下载淘宝网店账单明细数据结束，开始保存");
            // One save for the whole range, after the progress status is set to 20.
            FinDAL.SaveWebBill(task, shopInfo, ret);
            return ret;
        }

        /// <summary>
        /// 从网店下载账单
        /// </summary>
        /// <returns></returns>
        private List<WebBill> DownloadWebBillsByPage(TaskInfo task,
            WebShopInfo shopInfo, int pageNo, int pageSize, DateTime? startTime,
            DateTime? endTime, ref bool hasNext)
        {
            // The shop interface and converter are resolved again for every page.
            IWebShop webshop = SDKDispatcher.GetWebShop(shopInfo);//根据类型得到网店接口实例
            IDataConverter dataConverter = DataConverterManager.GetDataConverter(shopInfo);//根据类型得到数据转换实例

            List<WebBill> ret = new List<WebBill>();
            if (webshop == null)
            {
                return ret;
            }

            //账务内容
            IFinanceOperator financeOperator = webshop.GetFinanceOperator();
            //账务内容转换
            IFinanceConverter financeConverter = dataConverter.GetFinanceConverter();
            object webBills = financeOperator.GetWebBillsSummary(task, webshop, pageNo,
                pageSize, startTime, endTime);
            // hasNext is only assigned by ConvertBill, so when the download returns null the flag
            // keeps whatever value the caller passed in.
            if (webBills != null)
            {
                ret = financeConverter.ConvertBill(task, shopInfo,
                    webBills, ref hasNext);
            }

            return ret;

        }

        /// <summary>
        /// 下载网店虚拟账户明细
        /// </summary>
        /// <returns></returns>
        public List<WebBookBill> DownloadWebBookBills(TaskInfo task,
            WebShopInfo shopInfo, DateTime? startTime, DateTime? endTime)
        {
            List<WebBookBill> ret = new List<WebBookBill>();

            // One virtual-account download runs per account listed for the shop. With no accounts,
            // an empty list is saved and returned.
            List<string> acclist = TaoBaoDAL.GetAccountList(shopInfo);
            foreach (string account in acclist)
            {
                List<WebBookBill> temp = DownWebBookBillsByAccount(task, shopInfo,
                    startTime, endTime, account);
                if (temp != null && temp.Count > 0)
                {
                    ret.AddRange(temp);
                }
            }
            WebAccountAutoDownDAL.InsertLog(shopInfo.WebshopID, (int)APPSTATUS.SYNCING,
                   "下载淘宝网店虚拟账户明细数据：" + ret.Count);
            // Saved once, after every account has been downloaded.
            FinDAL.SaveWebBookBill(task, shopInfo, ret);
            return ret;
        }

        /// <summary>
        /// 下载网店虚拟账户明细
        /// </summary>
        /// <returns></returns>
        private List<WebBookBill> DownWebBookBillsByAccount(TaskInfo task,
            WebShopInfo shopInfo, DateTime? startTime, DateTime? endTime, string account)
        {
            List<WebBookBill> ret = new List<WebBookBill>();

            IWebShop webshop = SDKDispatcher.GetWebShop(shopInfo);//根据类型得到网店接口实例
            IDataConverter dataConverter = DataConverterManager.GetDataConverter(shopInfo);//根据类型得到数据转换实例

            List<WebBill> webBills = new List<WebBill>();
            if (webshop == null)
            {
                return ret;
            }
            // Unlike bills, book bills are not split into time windows. The whole
            // startTime–endTime range is paged 100 at a time until the converter clears hasNext.
            int pageNo = 1, pageSize = 100;
            bool hasNext = false;

            do
            {
                List<WebBookBill> temp = DownWebBookBillsByPage(task,
                    shopInfo, startTime, endTime, pageNo, pageSize, account, ref hasNext);

                if (temp != null && temp.Count > 0)
                {
                    ret.AddRange(temp);
                }
                pageNo++;
            } while (hasNext);

            return ret;
        }

        /// <summary>
        /// 下载网店虚拟账户明细
        /// </summary>
        /// <returns></returns>
        private List<WebBookBill> DownWebBookBillsByPage(TaskInfo task,
            WebShopInfo shopInfo, DateTime? startTime,
    DateTime? endTime, int pageNo, int pageSize, string account, ref bool hasNext)
        {
            IWebShop webshop = SDKDispatcher.GetWebShop(shopInfo);//根据类型得到网店接口实例
            IDataConverter dataConverter = DataConverterManager.GetDataConverter(shopInfo);//根据类型得到数据转换实例

            List<WebBookBill> ret = new List<WebBookBill>();
            if (webshop == null)
            {
                return ret;
            }
            //账务内容
            IFinanceOperator financeOperator = webshop.GetFinanceOperator();
            //账务内容转换
            IFinanceConverter financeConverter = dataConverter.GetFinanceConverter();

            // An empty or null account skips the download and leaves hasNext untouched, so the
            // caller's paging loop ends on its initial false.
            if (!string.IsNullOrEmpty(account))
            {
                // Convert.ToInt64 throws FormatException for a non-numeric account string and
                // OverflowException for a value outside the long range.
                long acc = Convert.ToInt64(account);
                object webBookBills = financeOperator.GetWebBookBillsSummary(task,
                    webshop, pageNo, pageSize, startTime, endTime, acc);

                if (webBookBills != null)
                {
                    ret = financeConverter.ConvertBookBill(task, shopInfo, webBookBills, ref hasNext);
                }
            }
            return ret;
        }

        /// <summary>
        /// 下载支付宝对账单记录
        /// </summary>
        /// <returns></returns>
        public List<AlipayTradeBill> DownloadAlipayTradeBill(TaskInfo task, WebShopInfo shopInfo, DateTime? startTime, DateTime? endTime)
        {
            IWebShop webshop = SDKDispatcher.GetWebShop(shopInfo);//根据类型得到网店接口实例
            IDataConverter dataConverter = DataConverterManager.GetDataConverter(shopInfo);//根据类型得到数据转换实例
            // Keeps the caller's original start, because startTime is advanced window by window
            // and the original is passed to SyncAccountData at the end.
            DateTime? StartTime = null;//保存下载开始时间
            List<AlipayTradeBill> ret = new List<AlipayTradeBill>();
            StartTime = startTime;
            if (webshop == null)
            {
                return ret;
            }
            IFinanceOperator financeOperator = webshop.GetFinanceOperator();
            IFinanceConverter financeConverter = dataConverter.GetFinanceConverter();

            int pageNo = 1, pageSize = 100;
            bool hasNext = false;
            List<Order100.SDK.Model.AccountReport> AccountReports = new List<Order100.SDK.Model.AccountReport>();
            List<AlipayTradeBill> temp = null;

            DateTime? beginTime = null, overTime = null;
            do
            {
                beginTime = startTime;
                // Two-hour windows, worked for start T and end T+3h. Pass 1 sets startTime to
                // T+1:59:59 and overTime to T+2:00:01, since T+2h is not past endTime, and
                // startTime then moves one second to T+2h. Pass 2 has beginTime T+2h, and because
                // T+4h is past endTime, overTime is endTime. startTime then becomes T+4h and the
                // loop stops. Adjacent windows share the second from T+2h to T+2h+1s.
                startTime = startTime.Value.AddHours(2).AddSeconds(-1);//每次下载两小时数据
                // pageNo and hasNext are declared outside the loop, so they are reset here for
                // each window.
                pageNo = 1;
                overTime = startTime.Value.AddSeconds(1) > endTime ? endTime : beginTime.Value.AddHours(2).AddSeconds(1);

                WebAccountAutoDownDAL.InsertLog(shopInfo.WebshopID, (int)APPSTATUS.SYNCING,
                    (string.Format("开始下载淘宝网店支付宝对账单记录 {0}-{1}", beginTime.Value.ToString("yyyy-MM-dd HH:mm:ss"), overTime.Value.ToString("yyyy-MM-dd HH:mm:ss"))));
                hasNext = false;

                do
                {
                    WebAccountAutoDownDAL.InsertLog(shopInfo.WebshopID, (int)APPSTATUS.SYNCING,
                           string.Format("开始下载第{0}页(每页{1}条)支付宝对账单记录", pageNo, pageSize));

                    List<Order100.SDK.Model.AccountReport> temps = DownloadAlipayAccountReportByPage(task, shopInfo, webshop, pageNo, pageSize, beginTime, overTime, ref hasNext);
                    if (temps != null && temps.Count > 0)
                    {
                        LogManager.GetLogger().FlowRecord(task, shopInfo, RecordType.Progress, string.Empty,
                            string.Format("完成下载第{0}页支付宝对账单记录,成功获取{1}条记录", pageNo, temps.Count));
                        // Each non-empty page is converted and saved at once rather than
                        // collected. AccountReports holds only the latest such page, and the count
                        // logged after the loop is that page's size.
                        AccountReports = temps;
                        temp = financeConverter.ConvertAccountReport(shopInfo, (object)AccountReports);
                        FinDAL.SaveAlipayTradeBill(task, shopInfo, temp);
                    }
                    pageNo++;
                } while (hasNext);
                // Moves startTime from the window's last second to the start of the next window.
                startTime = startTime.Value.AddSeconds(1);
            }
            while (startTime < endTime);

            // The stored download time is advanced to endTime only for this task type.
            if (task.TaskType == StartSyncDataMode.支付宝对账下载)
            {
                WebAccountAutoDownDAL.UpdateDownTime(shopInfo.WebshopID, endTime);
            }
            WebAccountAutoDownDAL.InsertLog(shopInfo.WebshopID, (int)APPSTATUS.SYNCING,
                  string.Format("完成获取支付宝对账单记录,总共获取{0}条记录", AccountReports.Count));
            // Passes the original start and endTime as strings to SyncAccountData, then sets the
            // shop's flag to DOWNLOAD_UPLOAD_FIN.
            TaoBaoDAL.SyncAccountData(task, shopInfo, StartTime.ToString(), endTime.ToString(), true);
            TaoBaoDAL.SetStartFromVBFlag(task, shopInfo.WebshopID, Convert.ToInt32(APPSTATUS.DOWNLOAD_UPLOAD_FIN));
            return ret;
        }

        /// <summary>
        /// 按页下载对账记录
        /// </summary>
        /// <param name="task"></param>
        /// <param name="shopInfo"></param>
        /// <param name="webshop"></param>
        /// <param name="pageNo"></param>
        /// <param name="pageSize"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="hasNext"></param>
        /// <returns></returns>
        private List<Order100.SDK.Model.AccountReport> DownloadAlipayAccountReportByPage(TaskInfo task, WebShopInfo shopInfo,
            IWebShop webshop, int pageNo, int pageSize, DateTime? startTime, DateTime? endTime, ref bool hasNext)
        {
            List<Order100.SDK.Model.AccountReport> ret = new List<Order100.SDK.Model.AccountReport>();
            IDataConverter dataConverter = DataConverterManager.GetDataConverter(shopInfo);//根据类型得到数据转换实例

            if (webshop == null)
            {
                return ret;
            }
            IFinanceOperator financeOperator = webshop.GetFinanceOperator();
            IFinanceConverter financeConverter = dataConverter.GetFinanceConverter();

            // The as-cast yields null when the operator returns any other type. That gives an
            // empty list and sets hasNext to false.
            Order100.SDK.Response.AlipayUserAccountReportGetResponse webAccounts = financeOperator.GetAlipayAccountReport(task, webshop, pageNo, pageSize, startTime, endTime) as Order100.SDK.Response.AlipayUserAccountReportGetResponse;
            if (webAccounts != null)
            {
                // Alipay_Records is returned as it is. The caller checks it for null and for zero
                // items before converting.
                ret = webAccounts.Alipay_Records;
            }

            // hasNext follows TotalPages: with 3 pages, pages 1 and 2 set it to true and page 3
            // sets it to false.
            if (webAccounts != null && webAccounts.TotalPages > pageNo)
            {
                hasNext = true;
            }
            else
            { hasNext = false; }
            return ret;
        }

        /// <summary>
        /// 下载支付宝余额并保存
        /// </summary>
        /// <param name="task"></param>
        /// <param name="shopInfo"></param>
        /// <returns></returns>
        public AlipayBalance DownloadAlipayBalance(TaskInfo task, WebShopInfo shopInfo)
        {
            IWebShop webshop = SDKDispatcher.GetWebShop(shopInfo);
            IDataConverter dataConverter = DataConverterManager.GetDataConverter(shopInfo);
            // When no shop interface is found, this new default object is returned, not null.
            AlipayBalance balance = new AlipayBalance();
            if (webshop == null)
            {
                return balance;
            }
            IFinanceOperator financeOperator = webshop.GetFinanceOperator();
            IFinanceConverter financeConverter = dataConverter.GetFinanceConverter();
            WebAccountAutoDownDAL.InsertLog(shopInfo.WebshopID, (int)APPSTATUS.SYNCING, string.Format("开始下载[{0}]的支付宝余额:", shopInfo.WebshopName));
            object webBalance = financeOperator.GetAlipayBalanceReport(task, webshop);//调用下载
            // If the download returns null, the default balance is kept and still saved below.
            // Only a null from the converter returns null and skips the save.
            if (webBalance != null)
            {
                balance = financeConverter.ConvertAlipayBalanceReport(task, shopInfo, webBalance);
            }
            if (balance == null)
            {
                return null;
            }
            WebAccountAutoDownDAL.InsertLog(shopInfo.WebshopID, (int)APPSTATUS.SYNCING, string.Format("开始保存[{0}]的支付宝余额:", shopInfo.WebshopName));
            TaoBaoDAL.SaveAlipayBalance(balance, task, shopInfo);//保存
            return balance;
        }
    }
}
