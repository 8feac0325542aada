/*
 * Wraps finance queries against the online shop platform for one shop. Each method casts the shop
 * to KOShop, takes its client from GetInstance, fills a request with a field list, a time window
 * and paging as needed, runs it with the shop's session and app keys, and logs begin and end. On
 * an exception the error goes to ExceptionProxy and the method returns null. The
 * parameterless-paging GetAlipayAccountReport runs differently: it stores task, shop and window in
 * instance fields, starts an asynchronous report job and blocks until one of the two callbacks,
 * which read those fields, signals completion.
 */
using System;
using System.IO;
using System.Threading;
using System.Collections.Generic;
using Kingdee.ECP.Resources;
using Kingdee.Order100.SDK;
using Kingdee.Order100.SDK.AsynService;
using Kingdee.Order100.SDK.Model;
using Kingdee.Order100.SDK.Parser;
using Kingdee.Order100.SDK.Request;
using Kingdee.Order100.SDK.Response;
using Kingdee.ECP.SDKInterface;
using Kingdee.ECP.Model;
using Kingdee.ECP.ILogger;
using Kingdee.ECP.KException;
using Kingdee.ECP.DataConverterFactory;
using Kingdee.ECP.DataConverterInterface;
using Kingdee.ECP.SQLServerDAL;



namespace Kingdee.ECP.KOSDKFacade
{
    /// <summary>
    /// Keeps per-call state only for the asynchronous report, so the callbacks see the task, shop
    /// and window of the most recent GetAlipayAccountReport call on this instance.
    /// </summary>
    public class KOFinanceOperator : IFinanceOperator
    {
        #region IFinanceOperator 成员

        /// <summary>
        /// Fetches the shop's account list in one unpaged request and returns the raw response
        /// object, or null after a failure.
        /// </summary>
        public object GetWebAccounts(TaskInfo task, IWebShop _webshop)
        {
            string encType = "GetWebAccounts";
            var webShop = _webshop.WebShopInfo;
            // The cast runs outside the try, so a shop that is not a KOShop throws
            // InvalidCastException to the caller instead of being reported through ExceptionProxy.
            KOShop koshop = (KOShop)(_webshop);  //将接口转成具体的koshop类
            BillAccountsGetRequest req = new BillAccountsGetRequest();
            BillAccountsGetResponse response = null;

            try
            {
                LogProxy.Logger().FunctionBegin(task, webShop, encType + " - " + req.GetApiName(), ECP.ILogger.LogType.KoSyncFinance);
                req.Fields = "account_id,account_code,account_name,account_type,related_order,gmt_create,gmt_modified,status";
                // The response is returned as is; callers must check its own error fields, since
                // only thrown exceptions are caught here.
                response = koshop.GetInstance().Execute(req, webShop.SessionKey, webShop.AppKey);
                LogProxy.Logger().FunctionEnd(task, webShop, encType + " - " + req.GetApiName(), ECP.ILogger.LogType.KoSyncFinance);
            }
            catch (Exception ex)
            {
                response = null;
                ExceptionProxy.SDKOperationException(webShop, ex, encType);
            }
            return response;
        }


        /// <summary>
        /// Returns one page of bills whose time falls in the given window; pageNO and pageSize are
        /// forwarded unchecked, and a null start or end is passed through as null.
        /// </summary>
        public object GetWebBillsSummary(TaskInfo task, IWebShop _webshop, int pageNO, int pageSize, DateTime? startTime, DateTime? endTime)
        {
            string encType = "GetWebBillsSummary";
            var webShop = _webshop.WebShopInfo;
            KOShop koshop = (KOShop)(_webshop);  //将接口转成具体的koshop类
            BillBillsGetRequest req = new BillBillsGetRequest();
            BillBillsGetResponse response = null;
            try
            {
                LogProxy.Logger().FunctionBegin(task, webShop, encType + " - " + req.GetApiName(), ECP.ILogger.LogType.KoSyncFinance);
                req.Fields = @"bid,account_id,,trade_id,order_id,total_amount,amount,book_time,biz_time,pay_time,alipay_mail,obj_alipay_mail,
                            obj_alipay_id,alipay_outno,alipay_notice,status,gmt_create,gmt_modified,num_iid,alipay_id,alipay_no";
                req.StartTime = startTime;
                req.EndTime = endTime;
                req.PageNo = pageNO;
                req.PageSize = pageSize;
                response = koshop.GetInstance().Execute(req, webShop.SessionKey, webShop.AppKey);
                LogProxy.Logger().FunctionEnd(task, webShop, encType + " - " + req.GetApiName(), ECP.ILogger.LogType.KoSyncFinance);
            }
            catch (Exception ex)
            {
                response = null;
                ExceptionProxy.SDKOperationException(webShop, ex, encType);
            }
            return response;
        }

        /// <summary>
        /// 取对账账目明细接口
        /// </summary>
        /// <param name="task"></param>
        /// <param name="_webshop"></param>
        /// <param name="pageNo"></param>
        /// <param name="pageSize"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <returns></returns>
        public object GetWebBookBillsSummary(TaskInfo task, IWebShop _webshop, int pageNo, int pageSize, DateTime? startTime, DateTime? endTime, long accountID)
        {
            // Same paging and window handling as GetWebBillsSummary, but limited to the ledger
            // entries of the single account given by accountID.
            string encType = "GetWebBookBillsSummary";
            var webShop = _webshop.WebShopInfo;
            KOShop koshop = (KOShop)(_webshop);  //将接口转成具体的koshop类
            var req = new BillBookBillsGetRequest();
            BillBookBillsGetResponse response = null;
            try
            {
                LogProxy.Logger().FunctionBegin(task, webShop, encType + " - " + req.GetApiName(), ECP.ILogger.LogType.KoSyncFinance);
                req.Fields = "bid,account_id,journal_type,amount,book_time,description,gmt_create,gmt_modified,taobao_alipay_id,other_alipay_id";
                req.AccountId = accountID;
                req.StartTime = startTime;
                req.EndTime = endTime;
                req.PageNo = pageNo;
                req.PageSize = pageSize;
                response = koshop.GetInstance().Execute(req, webShop.SessionKey, webShop.AppKey);
                LogProxy.Logger().FunctionEnd(task, webShop, encType + " - " + req.GetApiName(), ECP.ILogger.LogType.KoSyncFinance);
            }
            catch (Exception ex)
            {
                response = null;
                ExceptionProxy.SDKOperationException(webShop, ex, encType);
            }
            return response;
        }


        /// <summary>
        /// 取支付宝账务明细
        /// </summary>
        /// <param name="task"></param>
        /// <param name="_webshop"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <returns></returns>
        public object GetAlipayAccountReport(TaskInfo task, IWebShop _webshop, DateTime? startTime, DateTime? endTime)
        {
            // Because the overload has no paging, it uses the asynchronous report service, and the
            // result is saved to the database by the callback instead of being returned.
            string encType = "GetAlipayAccountReport";
            // The callbacks only receive the task and file line or the exception, so the shop,
            // task and window they need are copied into fields first.
            _ECPTask = task;
            _shop = _webshop;
            this.startTime = startTime;
            this.endTime = endTime;
            var webShop = _webshop.WebShopInfo;
            KOShop koshop = (KOShop)(_webshop);  //将接口转成具体的koshop类
            AutoRetryClient client = koshop.GetInstance();
            AlipayTopatsUserAccountreportGetAsynService churiAsynService = new AlipayTopatsUserAccountreportGetAsynService();
            // Created unsignaled so that WaitOne below blocks until a callback has finished its
            // work.
            AutoResetEvent autoEvent = new AutoResetEvent(false);
            // Set runs after the handler returns; asynService_onReadFile catches its own
            // exceptions, so the wait ends even when saving the report fails.
            churiAsynService.onReadFile += (dtask, dline) => { asynService_onReadFile(dtask, dline); autoEvent.Set(); };
            // The error path also releases the wait after logging and marking the shop stopped, so
            // a failed job does not leave the caller blocked.
            churiAsynService.onErrorTask += (ex) => { asynService_onErrorTask(ex); autoEvent.Set(); };
            var req = new AlipayTopatsUserAccountreportGetRequest();
            KOUnits.LogOnAutoRetry<AlipayTopatsUserAccountreportGetResponse>(client, _webshop.WebShopInfo, req, task);
            try
            {
                LogProxy.Logger().FunctionBegin(task, webShop, encType + " - " + req.GetApiName(), ECP.ILogger.LogType.KoSyncFinance);
                req.StartTime = startTime;
                req.EndTime = endTime;
                // Only starts the job; the report arrives later through onReadFile or onErrorTask.
                churiAsynService.StartAsynService(client, req, webShop.SessionKey, webShop.AppKey, 30000L);
                LogProxy.Logger().FunctionEnd(task, webShop, encType + " - " + req.GetApiName(), ECP.ILogger.LogType.KoSyncFinance);
                // FunctionEnd is logged right after the job starts, before any data has arrived;
                // this record tells the user the wait can be long.
                LogProxy.Logger().FlowRecord(task, webShop, ECP.ILogger.RecordType.LogicOp, string.Empty, "正等待支付宝处理数据请求并回传数据，该操作所需时间较长，请耐心等待，请勿重复操作。");

                // WaitOne has no timeout, so the calling thread stays blocked until a callback
                // fires. If StartAsynService throws, the catch is entered and this wait is
                // skipped.
                autoEvent.WaitOne();
            }
            catch (Exception ex)
            {
                ExceptionProxy.SDKOperationException(webShop, ex, encType);
            }
            // Always null, whether the job succeeded or failed; the outcome is only visible in the
            // saved bills and the flow log.
            return null;
        }

        /// <summary>
        /// Synchronous, paged variant: it reads the account report page by page and returns the
        /// response. It also overwrites the shared fields, which affects a pending asynchronous
        /// call on the same instance.
        /// </summary>
        public object GetAlipayAccountReport(TaskInfo task, IWebShop _webshop, int pageNO, int pageSize, DateTime? startTime, DateTime? endTime)
        {
            string encType = "GetAlipayAccountReport";
            _ECPTask = task;
            _shop = _webshop;
            this.startTime = startTime;
            this.endTime = endTime;
            var webShop = _webshop.WebShopInfo;
            KOShop koshop = (KOShop)(_webshop);  //将接口转成具体的koshop类
            AlipayUserAccountReportGetRequest req = new AlipayUserAccountReportGetRequest();
            AlipayUserAccountReportGetResponse response = null;
            try
            {
                LogProxy.Logger().FunctionBegin(task, webShop, encType + " - " + req.GetApiName(), ECP.ILogger.LogType.KoSyncFinance);
                req.StartTime = startTime;
                req.EndTime = endTime;
                req.Fields = "create_time,type,business_type,balance,in_amount,out_amount,alipay_order_no,merchant_order_no,self_user_id,opt_user_id,memo";
                req.PageNo = pageNO;
                req.PageSize = pageSize;
                response = koshop.GetInstance().Execute(req, webShop.SessionKey, webShop.AppKey);
                LogProxy.Logger().FunctionEnd(task, webShop, encType + " - " + req.GetApiName(), ECP.ILogger.LogType.KoSyncFinance);
            }
            catch (Exception ex)
            {
                response = null;
                ExceptionProxy.SDKOperationException(webShop, ex, encType);
            }
            return response;
        }

        /// <summary>
        /// Logs the job's error message to the flow log and sets the shop's flag to Stopped, the
        /// same state the success path ends in.
        /// </summary>
        private void asynService_onErrorTask(Exception ex)
        {
            LogProxy.Logger().FlowRecord(_ECPTask, _shop.WebShopInfo, ECP.ILogger.RecordType.LogicOp, string.Empty, ex.Message);
            TaoBaoDAL.SetStartFromVBFlag(_ECPTask, _shop.WebShopInfo.WebshopID, Convert.ToInt32(Resources.APPSTATUS.Stopped));
        }

        /// <summary>
        /// line is treated as a path to the downloaded CSV file: it is parsed, and the file is
        /// deleted at the end. The steps run in order, and an exception at any step skips the rest,
        /// including the Stopped flag and the file deletion, leaving only the failure log entry.
        /// </summary>
        private void asynService_onReadFile(Task task, string line)
        {
            try
            {
                KisCsvParser csvParse = new KisCsvParser();
                List<AccountReport> list = new List<AccountReport>();
                list = csvParse.ParseListByFile<AccountReport>(line);
                // The converter is chosen from the shop's info, so different shop types can map
                // report rows to bills differently.
                IDataConverter converter = DataConverterManager.GetDataConverter(_shop.WebShopInfo);
                IFinanceConverter billconvert = converter.GetFinanceConverter();
                List<AlipayTradeBill> bills = billconvert.ConvertAccountReport(_shop.WebShopInfo, list);
                // Bills are saved before SyncAccountData runs, so the sync sees the new rows for
                // the same window.
                FinDAL.SaveAlipayTradeBill(_ECPTask, _shop.WebShopInfo, bills);
                // Nullable DateTime.ToString gives an empty string when the value is null, and
                // otherwise a culture-dependent date text.
                TaoBaoDAL.SyncAccountData(_ECPTask, _shop.WebShopInfo, startTime.ToString(), endTime.ToString(), true); //新加同步账单结果集
                LogProxy.Logger().FlowRecord(_ECPTask, _shop.WebShopInfo, ECP.ILogger.RecordType.LogicOp, string.Empty, "下载支付宝账务明细数据结束！");
                // Marks the shop stopped only after saving and syncing have succeeded.
                TaoBaoDAL.SetStartFromVBFlag(_ECPTask, _shop.WebShopInfo.WebshopID, Convert.ToInt32(Resources.APPSTATUS.Stopped));
                // Checked first because the file may already be gone; deletion happens only after
                // the data is stored, so a failure before this point leaves the file on disk.
                if (File.Exists(line))
                {
                    File.Delete(line);
                }

            }
            catch (Exception ex)
            {
                LogProxy.Logger().FlowRecord(_ECPTask, _shop.WebShopInfo, ECP.ILogger.RecordType.LogicOp, string.Empty, "下载支付宝账务明细失败:" + ex.Message);
            }
        }

        /// <summary>
        /// Reads the current account balance in one request and returns that response, or null
        /// after a failure.
        /// </summary>
        public object GetAlipayBalanceReport(TaskInfo task, IWebShop _webshop)
        {
            string encType = "GetAlipayBalanceReport";
            var webShop = _webshop.WebShopInfo;
            KOShop koshop = (KOShop)(_webshop);  //将接口转成具体的koshop类
            AutoRetryClient client = koshop.GetInstance();
            AlipayUserAccountGetRequest req = new AlipayUserAccountGetRequest();
            // The empty instance is never returned: success returns the executed response, and
            // failure falls through to return null.
            AlipayUserAccountGetResponse response = new AlipayUserAccountGetResponse();
            try
            {
                LogProxy.Logger().FunctionBegin(task, webShop, encType + " - " + req.GetApiName(), ECP.ILogger.LogType.KoSyncFinance);
                response = client.Execute(req, webShop.SessionKey, webShop.AppKey);
                LogProxy.Logger().FunctionEnd(task, webShop, encType + " - " + req.GetApiName(), ECP.ILogger.LogType.KoSyncFinance);
                return response;
            }
            catch (Exception ex)
            {
                ExceptionProxy.SDKOperationException(webShop, ex, encType);
            }
            return null;
        }
        #endregion


        /// <summary>
        /// Written by both GetAlipayAccountReport overloads and read by the asynchronous callbacks;
        /// nothing here resets them.
        /// </summary>
        TaskInfo _ECPTask;
        IWebShop _shop;
        /// <summary>
        /// Used only as the window passed to SyncAccountData in the file callback.
        /// </summary>
        private DateTime? startTime;
        private DateTime? endTime;
    }
}
