/*
 * Moves order documents between the local database and a third-party warehouse platform. Sales
 * orders are uploaded in pages and their status is polled. Purchase orders and return receipts are
 * uploaded and queried one document at a time. Sales, purchase and return orders can also be
 * cancelled. Each public method builds the same trio from tplInfo: the IWebTPL SDK object, its
 * orders operator, and the data converter's orders converter. The converter renders request text,
 * the operator sends it and returns an object that is cast to a typed response, and TPLDAL
 * persists the outcome while TaskDAL.SetTPLProgressStatus reports progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.ECP.SDKInterface;
using Kingdee.ECP.Model;
using Kingdee.ECP.DataConverterFactory;
using Kingdee.ECP.DataConverterInterface.TPL;
using Kingdee.ECP.Resources;
using Kingdee.Order100.SDK.Response;
using Kingdee.Order100.SDK.Model;
using System.Data;
using Kingdee.ECP.ILogger;
using Kingdee.ECP.LogFactory;
using Kingdee.ECP.Model.TPL;
using System.Net;
using Kingdee.ECP.SQLServerDAL;
using Kingdee.ECP.SDKInterface.TPL;

namespace Kingdee.ECP.DataDispatcher.TPL
{
    /// <summary>
    /// 已云平台为基础和第三方仓储平台交互销售订单数据
    /// </summary>
    public class TPLOrdersDispatcher
    {
        #region 销售订单

        #region 通用平台单据上传

        /// <summary>
        ///  批量上传销售订单
        /// </summary>
        /// <param name="task"></param>
        /// <param name="tplInfo"></param>
        /// <returns></returns>
        public void BatchUploadOnSelectWebtplOrders(TaskInfo task, WebTPLInfo tplInfo, List<WebTPLInfo> lstWebtplInfo)
        {
            // Sends the waiting sales orders to the platform page by page. For each page the
            // converter builds one request from the whole table plus the page number and size, the
            // operator uploads it, and each row of that page becomes a TPLUploadOrder in the
            // success or failure buffer according to the response. Buffered results are flushed to
            // the database once they pass 99 and once more in the finally block, so results
            // gathered before an escaping exception are still saved.
            object rt = null;
            // The SDK object selected for tplInfo. Its orders operator makes the remote calls, and
            // the object itself is handed back into every operator call as op.
            IWebTPL op = SDKDispatcher.GetWebTPL(tplInfo);

            ITPLDataConverter convert = DataConverterManager.GetTPLDataConverter(tplInfo);
            ITPLOrdersOperator order = op.GetTPLOrderOperator();
            // The converter and the operator are both resolved from the same tplInfo, so the
            // request text matches the transport of that platform type.
            ITPLOrdersConverter helper = convert.GetTPLOrdersConverter();
            //调用数据接口

            //获取小于30天的待上传的订单
            DataTable waitUploadOrders = TPLDAL.GetWaitUploadOrders(tplInfo, task);

            // Sets the page size per platform type. The default is 50; TPLType.太阳神 uses 100,
            // TPLType.万色城 and TPLType.优众 use 1, and TPLType.奇门 keeps 50 explicitly. With a size of
            // 1, each order travels in its own request and gets its own outcome, instead of
            // sharing a page-wide result.
            int tplOrderBatchUploadNum = 50;
            switch (tplInfo.FWebtplType)
            {
                case TPLType.太阳神:
                    tplOrderBatchUploadNum = 100;
                    break;
                case TPLType.万色城:
                    tplOrderBatchUploadNum = 1;
                    break;
                case TPLType.奇门:
                    tplOrderBatchUploadNum = 50;
                    break;
                case TPLType.优众:
                    tplOrderBatchUploadNum = 1;
                    break;
            }
            // The page count rounds up. For example, 230 rows at 50 per page gives Ceiling(4.6) =
            // 5 pages, and the last page holds 30 orders; plain integer division would give 4 and
            // drop them. With zero rows the page count is zero, the loop body never runs, and only
            // the closing progress of 100 is written.
            int pageCount = (int)Math.Ceiling(waitUploadOrders.Rows.Count / (float)tplOrderBatchUploadNum);
            LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, string.Empty,
                string.Format("预计上传{0}个销售订单,共{1}页", waitUploadOrders.Rows.Count, pageCount));
            // These two lists are buffers that are emptied after each flush. The running totals
            // for the final summary live in successnum and errNum instead.
            List<TPLUploadOrder> sucessOrders = new List<TPLUploadOrder>();
            List<TPLUploadOrder> failOrders = new List<TPLUploadOrder>();
            string errMsg = string.Empty;
            // Running totals are advanced only when a buffer is flushed, either inside the loop or
            // in the finally block. They form the "成功：n，失败：m" summary written with the final
            // progress.
            int successnum = 0;
            int errNum = 0;
            try
            {
                //上传销售订单
                for (int page = 1; page <= pageCount; page++)
                {
                    // Page boundaries are treated as 1-based FFID values. Page 3 at size 50 covers
                    // FFID 101 through 150, and page 1 covers 1 through 50.
                    int startRow = tplOrderBatchUploadNum * (page - 1) + 1;
                    int endRow = tplOrderBatchUploadNum * page;
                    // arrUploadRow is used only to map the response back to individual orders; the
                    // converter builds the request from the whole table and the page number on its
                    // own. Both sides therefore depend on the same FFID numbering and page size to
                    // refer to the same orders.
                    DataRow[] arrUploadRow = waitUploadOrders.Select("FFID>=" + startRow + "And FFID<=" + endRow);
                    try
                    {
                        LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, string.Empty,
                            string.Format("正在执行上传{0}页", page));

                        // The converter calls getEntrys for each order id to fetch that order's
                        // entry rows. It throws when an order has no entries, or when any entry's
                        // item has not been synced to the platform; in the second case the message
                        // lists each missing FNumber. If the exception leaves the converter, the
                        // generic catch below marks every order on the page as failed with that
                        // text.
                        Func<string, DataTable> getEntrys = (forderid) =>
                        {
                            DataTable entrys = TPLDAL.GetOrderEntry(tplInfo, task, forderid);
                            if (entrys == null || entrys.Rows.Count == 0)
                            {
                                throw new Exception("销售单未找到分录数据行！");
                            }
                            // Joins the FEntryID values into a comma list, for example "11,12,15".
                            // The first value is assigned without a leading comma, and each later
                            // value is appended after one.
                            string entryids = string.Empty;
                            foreach (DataRow entryRow in entrys.Rows)
                            {
                                if (entryids.Length > 0)
                                {
                                    entryids += "," + entryRow["FEntryID"].ToString();
                                }
                                else
                                {
                                    entryids = entryRow["FEntryID"].ToString();
                                }
                            }

                            // Asks the database which entries of this order reference items not
                            // yet uploaded to the platform. Any returned row blocks the order.
                            DataTable dtUnExixist = TPLDAL.GetNotExistUploadItemForWebOrder(tplInfo, forderid, entryids);
                            if (dtUnExixist != null && dtUnExixist.Rows.Count > 0)
                            {
                                var info = "";
                                foreach (DataRow row in dtUnExixist.Rows)
                                {
                                   info += string.Format("物料{0}未同步至第三方平台;", row["FNumber"].ToString() );
                                }
                                throw new Exception(info);
                            }
                            return entrys;
                        };

                        //生成数据报文
                        string request = helper.ConvertBatchSailOrderToXml(task, tplInfo, waitUploadOrders, tplOrderBatchUploadNum, page, getEntrys);
                        // Request logging is wrapped in an empty catch, so a failing log writer
                        // cannot stop the upload itself.
                        try
                        {
                            //记录请求的报文
                            LogManager.GetLogger().WriteTPLLogFile(task, tplInfo, RecordType.SUCCESS_MSG, string.Empty,
                                string.Format("上传网上销售订单{0}页,报文{1}", page, request));
                            LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, string.Empty,
                                string.Format("上传{0}页,报文{1}", page, request));
                        }
                        catch { }

                        // The operator returns an object. If it is not a
                        // TplSailOrderBatchUploadResponse, the as cast yields null. The response
                        // logging below is swallowed by its own empty catch, so the first member
                        // access outside it throws, and the generic catch then fails every row of
                        // the page.
                        rt = order.BatchUploadOnSailOrders(task, op, request);
                        TplSailOrderBatchUploadResponse response = rt as TplSailOrderBatchUploadResponse;

                        try
                        {
                            //记录返回的报文
                            LogManager.GetLogger().WriteTPLLogFile(task, tplInfo, RecordType.SUCCESS_MSG, string.Empty,
                                string.Format("上传网上销售订单{0}页,返回报文{1}", page, response.Body));
                            LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, string.Empty,
                                string.Format("上传{0}页,返回报文{1}", page, response.Body));
                        }
                        catch { }

                        //检验数据结果
                        if (response.IsError) //上传出错。
                        {
                            //如果是上传报文异常则对本次上传的单据全部提示上传错误信息。
                            foreach (DataRow orderRow in arrUploadRow)
                            {
                                // When the response is flagged as an error, every order on the
                                // page gets the same remark built from SubErrMsg followed by
                                // ErrMsg. No per-order detail from the platform is consulted in
                                // this branch.
                                TPLUploadOrder order1 = new TPLUploadOrder();
                                order1.Erp_order = orderRow["FUniqueCode"].ToString();

                                //提示失败原因
                                order1.Remark = "上传失败:" + response.SubErrMsg + response.ErrMsg;
                                failOrders.Add(order1);
                            }
                            LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, string.Empty, string.Format("上传{0}页失败,{1}！", page, response.ErrMsg));
                        }
                        else if (response.Result == 1)
                        {
                            // Result 1 treats each row of the page as uploaded. The platform's
                            // DeliveryOrderId is taken from the UploadOrders entry whose Erp_order
                            // equals the row's FUniqueCode; when no entry matches, the
                            // null-conditional chain falls back to an empty string.
                            foreach (DataRow sucessOrder in arrUploadRow)
                            {
                                TPLUploadOrder order1 = new TPLUploadOrder();
                                order1.Erp_order = sucessOrder["FUniqueCode"].ToString();
                                var detial = response.UploadOrders.Find(tlu => tlu.Erp_order == sucessOrder["FUniqueCode"].ToString());
                                order1.DeliveryOrderId = detial?.DeliveryOrderId??"";

                                // For TPLType.万色城, acceptance is double-checked with an immediate
                                // status query for that single order, using page arguments 1 and
                                // 1. An error response moves the order to the failure list with
                                // the query's messages. Any exception raised by the check still
                                // records the order as a success, so a failed check does not
                                // downgrade an upload the platform accepted.
                                if (tplInfo.FWebtplType == TPLType.万色城)
                                {
                                    try
                                    {
                                        //调用第三方平台销售订单状态查询
                                        var request1 = helper.ConvertQuerySailOrderToXml(task, tplInfo, sucessOrder["FUniqueCode"].ToString(), 1, 1);
                                        LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, string.Empty,
                                            string.Format("查询百世汇通{0}销售单状态，校验是否同步成功,报文{1}",
                                            sucessOrder["FUniqueCode"].ToString(), request1));
                                        var rt1 = order.QueryOnSailOrder(task, op, request1);
                                        TplSailOrderQueryResponse response1 = rt1 as TplSailOrderQueryResponse;
                                        if (response1.IsError)
                                        {
                                            order1.Remark = response1.SubErrMsg + response1.ErrMsg;
                                            failOrders.Add(order1);
                                        }
                                        else
                                        {
                                            order1.Remark = "上传成功！";
                                            sucessOrders.Add(order1);
                                        }
                                        // continue moves straight to the next row once the order
                                        // has been placed in one of the two lists by the check.
                                        continue;
                                    }
                                    catch
                                    {
                                        order1.Remark = "上传成功！";
                                        sucessOrders.Add(order1);
                                        continue;
                                    }
                                }
                                else
                                {
                                    order1.Remark = "上传成功！";
                                    sucessOrders.Add(order1);
                                }
                              
                            }
                            LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, string.Empty, string.Format("上传{0}页成功！", page)); ;
                        }
                        else if (response.Result == 2)
                        {
                            //获取执行失败的原因
                            string strError = string.Empty;
                            // Result 2 fails every row of the page. When UploadOrders is present,
                            // each order's remark is "上传失败:" plus the Remark of its matching
                            // entry; an order with no match ends up with just "上传失败:". When
                            // UploadOrders is null, the remark is left unset. A response that is
                            // not an error and has neither Result 1 nor Result 2 adds no rows to
                            // either list.
                            foreach (DataRow failorder in arrUploadRow)
                            {
                                TPLUploadOrder tplUpload = new TPLUploadOrder();
                                tplUpload.Erp_order = failorder["FUniqueCode"].ToString();
                                if (response.UploadOrders != null)
                                {
                                    var find = response.UploadOrders.Find(a => a.Erp_order == tplUpload.Erp_order);
                                    tplUpload.Remark = "上传失败:" + find?.Remark;
                                }
                                failOrders.Add(tplUpload);
                            }
                            // Builds errMsg as "code:remark;" for each entry the platform
                            // returned. For example, two failures produce "A1:bad sku;A2:no
                            // stock;". The null-coalescing to an empty sequence keeps the loop
                            // from throwing when UploadOrders is absent.
                            foreach (TPLUploadOrder uploadResult in response.UploadOrders ?? Enumerable.Empty<TPLUploadOrder>())
                            {
                                strError = strError + uploadResult.Erp_order + ":" + uploadResult.Remark + ";";
                            }
                            // errMsg is not cleared between pages. It keeps the most recent error
                            // text until another failing page replaces it, and that text is what
                            // the progress writes report.
                            errMsg = strError;
                            LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, string.Empty, string.Format("上传{0}页失败,{1}！", page, strError)); ;
                        }
                        //回写上传后的任务进度
                        TaskDAL.SetTPLProgressStatus(task.TaskId, page, pageCount, errMsg);
                    }
                    catch (WebException webExcep)
                    {
                        // A WebException marks the page's orders as failed with a note that the
                        // system will retry. Unlike the generic catch, it leaves errMsg and the
                        // flow log untouched. It has to appear before catch (Exception), because
                        // the more general clause would otherwise capture it first, which C#
                        // rejects at compile time.
                        foreach (DataRow failorder in arrUploadRow)
                        {
                            TPLUploadOrder tplUpload = new TPLUploadOrder();
                            tplUpload.Erp_order = failorder["FUniqueCode"].ToString();
                            tplUpload.Remark = "网络异常:" + webExcep.Message + " 系统会自动重试。";
                            failOrders.Add(tplUpload);
                        }
                    }
                    catch (Exception exep)
                    {
                        // Any other failure on the page, including those raised from getEntrys or
                        // by a null response, marks every order of the page as failed with the
                        // exception message. That message also becomes errMsg.
                        string strError = exep.Message;
                        foreach (DataRow failorder in arrUploadRow)
                        {
                            TPLUploadOrder tplUpload = new TPLUploadOrder();
                            tplUpload.Erp_order = failorder["FUniqueCode"].ToString();
                            tplUpload.Remark = "上传失败，" + exep.Message;
                            failOrders.Add(tplUpload);
                        }
                        errMsg = strError;
                        LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, string.Empty, string.Format("上传{0}页失败,{1}！", page, strError)); ;
                    }

                    // Flushes once more than 99 results are buffered, which keeps memory bounded
                    // and makes progress durable mid-run. At a page size of 50 this happens after
                    // every second page (100 results); at 100 it happens after every page; at 1 it
                    // happens after 100 pages.
                    if (sucessOrders.Count + failOrders.Count > 99)
                    {
                        LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, string.Empty, "正在保存同步销售订单数据...");
                        TPLDAL.SaveWebOnUploadtplSailOrdersResult(tplInfo, sucessOrders, failOrders);
                        successnum = successnum + sucessOrders.Count;
                        errNum = errNum + failOrders.Count;
                        sucessOrders.Clear();
                        failOrders.Clear();
                    }
                }
            }
            catch (Exception ex)
            {
                // Rethrows so the caller sees the failure. The finally block still runs first,
                // saving whatever is buffered and writing the final progress. The closing log line
                // after the finally block runs only when the loop completes normally.
                throw ex;
            }
            finally
            {
                // Saves the remainder left below the flush threshold and adds it to the totals.
                // When every result has already been flushed, both lists are empty and the save is
                // skipped.
                if (sucessOrders.Count > 0 || failOrders.Count > 0)
                {
                    LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, string.Empty, "正在保存同步销售订单数据...");
                    TPLDAL.SaveWebOnUploadtplSailOrdersResult(tplInfo, sucessOrders, failOrders);
                    successnum = successnum + sucessOrders.Count;
                    errNum = errNum + failOrders.Count;
                }
                // The final progress uses the three-argument overload with 100 and the summary
                // text. The per-page writes use the four-argument page/pageCount form instead.
                TaskDAL.SetTPLProgressStatus(task.TaskId, 100, "成功：" + successnum + "，失败：" + errNum);
            }
            LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, string.Empty,
                string.Format("上传成功{0}个销售订单。", successnum));
        }

        #endregion 通用平台单据上传

        #region 采购上传

        /// <summary>
        /// Uploads the purchase orders named in the task one by one. It parses the task parameter
        /// into order ids and entry ids, loads the matching waiting orders, and for each order
        /// checks item sync, ensures the supplier exists on the platform where required, builds and
        /// sends the request, and classifies the response. All results are saved in a single call
        /// after the loop, together with the parsed parameters.
        /// </summary>
        public void PurchaseOrderUpload(TaskInfo task, WebTPLInfo tplInfo)
        {
            string info = "";
            object rt = null;
            IWebTPL op = SDKDispatcher.GetWebTPL(tplInfo);

            ITPLDataConverter convert = DataConverterManager.GetTPLDataConverter(tplInfo);
            ITPLOrdersOperator order = op.GetTPLOrderOperator();
            ITPLOrdersConverter helper = convert.GetTPLOrdersConverter();
            // TaskPara is a comma-separated list of "orderId|entryId-entryId" items. For example,
            // "1001|5-6,1002|7" yields FInterID 1001 with entries ["5","6"] and FInterID 1002 with
            // entries ["7"]. An item without '|' makes arrid[1] throw; this happens outside any
            // try, so the whole method stops.
            string taskpar = task.TaskPara;
            //检验下参数是否正确
            string[] arrorders = taskpar.Split(new char[] { ',' });
            // lstplpara keeps the entry selection for each order. The same list is later enriched
            // with bill numbers and passed to the result saver.
            List<POOrderParaInfo> lstplpara = new List<POOrderParaInfo>();
            List<string> lstints = new List<string>();
            foreach (string str in arrorders)
            {
                POOrderParaInfo plpara = new POOrderParaInfo();
                string[] arrid = str.Split(new char[] { '|' });
                string forderId = arrid[0];
                string fentryIds = arrid[1];
                plpara.FEntryIDS = fentryIds.Split(new char[] { '-' });
                plpara.FInterID = forderId;
                lstplpara.Add(plpara);
                lstints.Add(forderId);
            }
            // Rebuilds a plain id list such as "1001,1002", which restricts the database query to
            // the orders named in the task.
            taskpar = string.Join(",", lstints);
            //获取待上传的采购单
            DataTable wailordDt = TPLDAL.GetWaitUploadPurchaseOrder(tplInfo, taskpar);
            // With nothing waiting, the method logs and returns without writing any progress.
            if (wailordDt == null || wailordDt.Rows.Count == 0)
            {
                LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, string.Empty, string.Format("该采购订单不存在或已经上传！"));
                return;
            }
            LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, string.Empty,
                   string.Format("预计上传{0}个采购订单", wailordDt.Rows.Count));

            List<TplPurchaseOrderUploadResponse> sucessOrders = new List<TplPurchaseOrderUploadResponse>();
            List<TplPurchaseOrderUploadResponse> failOrders = new List<TplPurchaseOrderUploadResponse>();

            // successnum counts orders processed, not orders that succeeded. It is incremented
            // before any work on an order and drives the processed-of-total progress.
            int successnum = 0;

            // getvouch is handed to the converter, which uses it to fetch entry rows limited to
            // the given entry ids for each order.
            Func<string, string, DataTable> getvouch = (forderid, fentrys) =>
            {
                return TPLDAL.GetPurchaseOrderEntry(tplInfo, task, forderid, fentrys);
            };

            foreach (DataRow order1 in wailordDt.Rows)
            {
                try
                {
                    // Incrementing first lets the finally block report this order as processed
                    // whether it succeeds or fails.
                    successnum++;
                    string fbillno = order1["FBillNo"].ToString();

                    // Finds the parsed parameters by FInterID and stamps the bill number onto
                    // them, so the saver can match results by FBillNo. If no parameter matches,
                    // plpara is null, the next line throws, and the catch records the order as
                    // failed.
                    POOrderParaInfo plpara = lstplpara.Find(a => a.FInterID == order1["FInterID"].ToString());
                    plpara.FBillNo = fbillno;
                    var fentryIds = string.Join(",", plpara.FEntryIDS);

                    LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, fbillno,
                        string.Format("校验采购订单{0}物料是否已经同步到第三方平台", order1["FBillNo"].ToString()));
                    //校验本次采购单的物料是否有一个未同步的，有则提示
                    var dtUnExixist = TPLDAL.GetNotExistUploadItemForPOOrder(tplInfo, plpara.FInterID, fentryIds);
                    // A single unsynced item blocks the order. The thrown message lists each
                    // missing FNumber, and the catch turns it into a failure with Result 2.
                    if (dtUnExixist != null && dtUnExixist.Rows.Count > 0)
                    {
                        var info1 = "";
                        foreach (DataRow row in dtUnExixist.Rows)
                        {
                            info1 += string.Format("物料{0}未同步至第三方平台;", row["FNumber"].ToString());
                        }
                        throw new Exception(info1);
                    }
                    //供应商编码
                    var supplyNumber = order1["FSupplyID"].ToString();
                    //供应商是否当前房间
                    if (tplInfo.FWebtplType == TPLType.太阳神 && !TPLDAL.CheckVendorIsUpload(supplyNumber))
                    {
                        // For TPLType.太阳神, a supplier that CheckVendorIsUpload reports as missing
                        // is uploaded first through TPLVendorDispatcher. Its message lands in info
                        // and is overwritten later by the response remark. The vendor upload's
                        // outcome is not checked before the order is sent.
                        TPLVendorDispatcher.VendorUploadSelectWebtpl(task, tplInfo, out info, supplyNumber);
                    }

                    LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, fbillno,
                        string.Format("正在获取{0}采购订单数据", order1["FBillNo"].ToString()));

                    // Builds the order request from the header row and the selected entry ids;
                    // page arguments 0 and 0 are passed because only one document is sent.
                    string request = helper.ConvertPurchaseOrderToXml(task, tplInfo, order1, string.Join(",", plpara.FEntryIDS), 0, 0, getvouch);

                    //万色城/斯伯顿-采购单的时候 供应商要先同步
                    if (tplInfo.FWebtplType == TPLType.万色城)
                    {
                        // For TPLType.万色城, the order request acts as a format template. The
                        // supplier XML, built from GetWaitVendorUploadInfo, is substituted into
                        // its {0} placeholder by string.Format, so the supplier travels inside the
                        // same request as the order.
                        LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, fbillno,
                                                      string.Format("获取待上传供应商{0}信息...", supplyNumber));
                        //获取待上传的供应商信息
                        DataTable vendorDt = TPLDAL.GetWaitVendorUploadInfo(supplyNumber);
                        op.GetTPLVendorOperator();

                        ITPLVendorConverter vendorconvert = convert.GetTPLVendorConverter();

                        string newrequest = vendorconvert.ConvertVendorUploadToXml(task, tplInfo, vendorDt, 0, 0);

                        request = string.Format(request, newrequest);
                    }

                    //记录请求的报文
                    try
                    {
                        LogManager.GetLogger().WriteTPLLogFile(task, tplInfo, RecordType.SUCCESS_MSG, fbillno,
                             string.Format("上传采购订单{0},报文{1}", order1["FBillNo"].ToString(), request));
                        LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, fbillno,
                             string.Format("上传采购订单{0},报文{1}", order1["FBillNo"].ToString(), request));
                    }
                    catch { }

                    LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, fbillno,
                                                      string.Format("正在执行上传{0}采购订单", order1["FBillNo"].ToString()));

                    // Sends the request. The result is cast with as, so a different result type
                    // becomes null and the Body access below throws into the catch.
                    rt = order.UploadOnPurchaseOrder(task, op, request);

                    TplPurchaseOrderUploadResponse response = rt as TplPurchaseOrderUploadResponse;

                    //记录返回的报文
                    LogManager.GetLogger().WriteTPLLogFile(task, tplInfo, RecordType.SUCCESS_MSG, fbillno,
                          string.Format("上传采购订单{0},返回报文{1}", order1["FBillNo"].ToString(), response.Body));

                    // An error response is turned into an exception so it shares the catch block's
                    // bookkeeping: a synthetic failure with Result 2 carrying SubErrMsg plus
                    // ErrMsg.
                    if (response.IsError)//上传出错。
                    {
                        throw new Exception(response.SubErrMsg + response.ErrMsg);
                    }
                    else if (response.Result == 1)
                    {
                        LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, fbillno,
                                                          string.Format("上传{0}采购订单成功！", order1["FBillNo"].ToString()));
                        // Result 1 is success; any other Result value counts as failure.
                        sucessOrders.Add(response);
                    }
                    else
                    {
                        //如果返回订单为空，则使用询的订单赋值
                        if (string.IsNullOrEmpty(response.Orderid))
                        {
                            // When the platform omits Orderid, the bill number is used instead, so
                            // the saver can still match this failure to a local order.
                            response.Orderid = order1["FBillNo"].ToString();
                        }
                        failOrders.Add(response);
                        LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, fbillno,
                                                       string.Format("上传{0}采购订单失败 {1}！", order1["FBillNo"].ToString(), response.Remark + failOrders.Count));
                    }
                    // info holds the latest remark and is what the progress writes display. It is
                    // left unchanged when an exception skips this line.
                    info = response.Remark;
                }
                catch (Exception exp)
                {
                    // Builds a synthetic response for exceptions, so validation errors, supplier
                    // errors and transport errors are all saved as failures with Result 2 and the
                    // exception message.
                    failOrders.Add(new TplPurchaseOrderUploadResponse() { Orderid = order1["FBillNo"].ToString(), Result = 2, Remark = exp.Message });
                    LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, order1["FBillNo"].ToString(),
                                                      string.Format("同步{0}错误，原因：{1}", order1["FBillNo"].ToString(), exp.Message));
                }
                finally
                {
                    // Writes progress after each order regardless of the outcome. For example,
                    // after the third of eight orders the progress reads 3 of 8.
                    TaskDAL.SetTPLProgressStatus(task.TaskId, successnum, wailordDt.Rows.Count, info);
                }
            }

            // Nothing is persisted until every order has been tried. An exception that escapes the
            // loop, such as one from the finally block's progress write, would leave the results
            // unsaved.
            LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, string.Empty,
                               string.Format("保存同步采购订单结果"));

            //保存上传成功的标记
            TPLDAL.SaveWebOnUploadtplPurchaseOrderResult(tplInfo, sucessOrders, failOrders, lstplpara);
            //回写上传后的任务进度
            TaskDAL.SetTPLProgressStatus(task.TaskId, 100, info);
        }

        #endregion 采购上传

        #region 销售订单查询

        #region 通用平台单据查询

        /// <summary>
        /// Status codes that count as a positive outcome for a sales order in SailOrderQuery. Only
        /// the func lambda there reads this array.
        /// </summary>
        private readonly int[] arrstatus = new int[] { 900, 10016, 10017, 10018 };

        /// <summary>
        /// Doubles single quotes so each barcode can sit inside a quoted list passed to
        /// GetFItemIDByBarCode; for example, O'K becomes O''K. A null value is returned as null.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Polls the platform for purchase orders that have already been uploaded. Orders whose
        /// response carries a close date become successes, and orders reported as not found or
        /// cancelled become failures. Per-order exceptions are only logged and the order is
        /// skipped. Both lists are saved together at the end with the task.
        /// </summary>
        public void PurchaseOrderQuery(TaskInfo task, WebTPLInfo tplInfo, List<WebTPLInfo> lstWebtplInfo, bool isTimerCheck = false)
        {
            object rt = null;
            IWebTPL op = SDKDispatcher.GetWebTPL(tplInfo);

            ITPLDataConverter convert = DataConverterManager.GetTPLDataConverter(tplInfo);
            ITPLOrdersOperator order = op.GetTPLOrderOperator();
            ITPLOrdersConverter helper = convert.GetTPLOrdersConverter();

            #region 已上传的采购订单列表

            DataTable waitQueryPurchaseOrders = null;

            // Timer runs query every uploaded order awaiting status. Manual runs filter the same
            // table with a DataView row filter "FInterID IN (...)" built from TaskPara, which must
            // therefore be a plain comma-separated id list such as "1001,1002".
            if (isTimerCheck)
            {
                waitQueryPurchaseOrders = TPLDAL.GetWaitPurchaseOrderQueryStatus(tplInfo);
            }
            else
            {
                //任务所列的已上传采购订单
                waitQueryPurchaseOrders = new DataView(TPLDAL.GetWaitPurchaseOrderQueryStatus(tplInfo), "FInterID IN (" + task.TaskPara + ")", "", DataViewRowState.CurrentRows).ToTable();
            }
            // An empty selection ends the method after a log line; the saver is not called.
            if (waitQueryPurchaseOrders == null || waitQueryPurchaseOrders.Rows.Count == 0)
            {
                LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, string.Empty, string.Format("没有需要执行查询的采购订单."));
                return;
            }
            LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, string.Empty,
                string.Format("预计查询{0}个采购订单状态", waitQueryPurchaseOrders.Rows.Count));

            #endregion 已上传的采购订单列表

            List<TplPurchaseOrderQueryResponse> sucessOrders = new List<TplPurchaseOrderQueryResponse>();
            List<TplPurchaseOrderQueryResponse> failOrders = new List<TplPurchaseOrderQueryResponse>();
            //逐不查询上传的采购单，请求接口获取单据状态
            foreach (DataRow dr in waitQueryPurchaseOrders.Rows)
            {
                try
                {
                    //调用第三方平台采购订单状态查询
                    string request = helper.ConvertQueryPurchaseOrderToXml(task, tplInfo, dr["FBillNo"].ToString(), 0, 0);
                    LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, dr["FBillNo"].ToString(),
                                                          string.Format("查询{0}采购订单,报文{1}", dr["FBillNo"].ToString(), request));
                    LogManager.GetLogger().WriteTPLLogFile(task, tplInfo, RecordType.SUCCESS_MSG, dr["FBillNo"].ToString(),
                        string.Format("查询{0}采购订单,报文{1}", dr["FBillNo"].ToString(), request));
                    // Each purchase order gets its own query; page arguments 0 and 0 are passed
                    // because only one bill number is asked about.
                    rt = order.QueryOnPurchaseOrder(task, op, request);
                    // The fresh instance is replaced by the cast on the next step. If the cast
                    // yields null, the later Body and IsError accesses throw into the per-order
                    // catch.
                    TplPurchaseOrderQueryResponse response = new TplPurchaseOrderQueryResponse();
                    try
                    {
                        response = rt as TplPurchaseOrderQueryResponse;
                          
                        //返回条码，需要转换成物料编码
                        if (tplInfo.FWebtplType == TPLType.奇门 || tplInfo.FWebtplType == TPLType.优众 || tplInfo.FWebtplType == TPLType.太阳神)
                        {
                            // For TPLType.奇门, 优众 and 太阳神, Sku_no arrives as a barcode. All
                            // barcodes are gathered into one quoted list, for example "'A1','B2'"
                            // once the trailing comma is removed by Substring, and resolved in a
                            // single lookup. Each matched Sku_no is then replaced by its FItemID;
                            // unmatched ones keep the barcode.
                            string barcode = string.Empty;
                            foreach (TPLQueryPurchaseOrder model in response.DetailList)
                            {
                                barcode += "'" + EscapeSqlValue(model.Sku_no) + "',";
                            }
                            if (!string.IsNullOrEmpty(barcode))
                            {
                                DataTable fitemTable = TPLDAL.GetFItemIDByBarCode(barcode.Substring(0, barcode.Length - 1));
                                foreach (TPLQueryPurchaseOrder model in response.DetailList)
                                {
                                    var dr1 = fitemTable.Select("FBarcode='" + model.Sku_no + "'");
                                    if (dr1.Length > 0) 
                                    {
                                        model.Sku_no = dr1[0]["FItemID"].ToString();
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure during the cast or the barcode mapping is rethrown with the
                        // response type name appended. The outer catch only logs it, so this order
                        // is skipped.
                        throw new Exception(ex.Message + "TplPurchaseOrderQueryResponse");
                    }
                    //记录返回的报文
                    LogManager.GetLogger().WriteTPLLogFile(task, tplInfo, RecordType.SUCCESS_MSG, dr["FBillNo"].ToString(),
                                                          string.Format("查询{0}采购订单,返回报文{1}", dr["FBillNo"].ToString(), response.Body));
                    LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, dr["FBillNo"].ToString(),
                                                          string.Format("查询{0}采购订单,返回报文{1}", dr["FBillNo"].ToString(), response.Body));
                    //检验数据结果
                    if (response.IsError) //查询出错。
                    {
                        throw new Exception("调用第三方仓储查询采购订单状态服务异常！"
                                                       + response.SubErrMsg);
                    }
                    else if (response.Result == 1)
                    {
                        // Result 1 without a Close_Date is left out of both lists, so the saver
                        // receives nothing for that order in this run.
                        if (response.Close_Date == null)
                        {
                            continue;
                        }
                        //含义是:0：第三方仓储平台，接收成功。
                        //1：sku检查失败,rsp参数里会返回失败原因；
                        //2：其他当做ERP执行失败来处理；
                        //3:取消中
                        LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, dr["FBillNo"].ToString(),
                                                                  string.Format("查询{0}采购订单成功，状态:{1}！", dr["FBillNo"].ToString(), "还未生成入库单"));
                        // The success log always states that no receipt has been generated yet;
                        // the status text is fixed, whatever the response says.
                        sucessOrders.Add(response);
                    }
                    else
                    {
                        LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, dr["FBillNo"].ToString(),
                                                              string.Format("查询{0}采购订单失败 {1}！", dr["FBillNo"].ToString(), response.Remark));
                        //查询失败并且是取消的状态才修改状态为失败
                        if (response.Result == 2 && response.Remark != null)
                        {
                            // Among failed queries, only Result 2 with a remark containing
                            // "订单信息未找到" or "已取消" is treated as a cancelled order. Other failures
                            // are logged but not saved.
                            if (response.Remark.Contains("订单信息未找到") || response.Remark.Contains("已取消"))
                            {
                                failOrders.Add(response);//取消单据
                            }
                        }
                    }
                }
                catch (Exception exp)
                {
                    LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, dr["FBillNo"].ToString(),
                                                          string.Format("执行{0}不成功，原因：{1}", dr["FBillNo"].ToString(), exp.Message));
                }
            }

            //保存查询成功的销售单。
            TPLDAL.SaveWebOnQuerytplPurchaseOrderResult(tplInfo, sucessOrders, failOrders, task);
        }

        /// <summary>
        /// 查询本次任务的销售订单
        /// </summary>
        /// <param name="task"></param>
        /// <param name="tplInfo"></param>
        /// <returns></returns>
        public void SailOrderQuery(TaskInfo task, WebTPLInfo tplInfo, List<WebTPLInfo> lstWebtplInfo
            , Action<string> WebTplDelivery, Action<string> SynUploadStatus, bool isTimerCheck=false)
        {
            // Polls the status of uploaded sales orders in pages of 100 and saves each page's
            // results. An order counts as a success when its latest status entry with a code
            // listed in arrstatus is found. For TPLType.太阳神, the outbound detail is fetched and
            // saved as well. Successful orders that carry a waybill number are then passed by FID
            // to the SynUploadStatus and WebTplDelivery callbacks.
            object rt = null;
            IWebTPL op = SDKDispatcher.GetWebTPL(tplInfo);

            ITPLDataConverter convert = DataConverterManager.GetTPLDataConverter(tplInfo);
            ITPLOrdersOperator order = op.GetTPLOrderOperator();
            ITPLOrdersConverter helper = convert.GetTPLOrdersConverter();

            #region 已上传的销售订单列表

            DataTable waitQuerySailOrders = null;

            // The DAL chooses between task-specific and timer-driven selection based on
            // isTimerCheck; this method applies no filter of its own.
            waitQuerySailOrders = TPLDAL.GetWaitSailOrderQueryStatus(tplInfo, task, isTimerCheck);

            LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, string.Empty,
                string.Format("预计查询{0}个销售订单状态", waitQuerySailOrders.Rows.Count));

            #endregion 已上传的销售订单列表

            // Membership test against arrstatus. It returns true as soon as a matching code is
            // found, so for example 10017 returns true.
            Func<int, bool> func = s =>
            {
                var have = false;

                foreach (var val in this.arrstatus)
                {
                    if (val == s)
                    {
                        have = true;
                        break;
                    }
                }

                return have;
            };

         

            // Fixed page size of 100. For example, 250 waiting orders give 3 pages covering FFID
            // 1–100, 101–200 and 201–250.
            int tplSailOrderCheckBatchNum = 100;

            //获取总页数
            int pagecount = (int)Math.Ceiling(waitQuerySailOrders.Rows.Count / (float)tplSailOrderCheckBatchNum);
            for (int page = 1; page <= pagecount; page++)
            {
                // Lists are recreated for each page, so each page is saved independently and a
                // later page's failure cannot discard earlier saved results.
                List<TplSailOrderQueryResponse> sucessOrders = new List<TplSailOrderQueryResponse>();
                List<TplSailOrderQueryResponse> failOrders = new List<TplSailOrderQueryResponse>();
                //要查询的单据
                int startRow = tplSailOrderCheckBatchNum * (page - 1) + 1;
                int endRow = tplSailOrderCheckBatchNum * page;
                DataRow[] arrSailorders = waitQuerySailOrders.Select("FFID>=" + startRow + "And FFID<=" + endRow);
                //逐个查询上传的销售单，请求接口获取单据状态
                foreach (DataRow dr in arrSailorders)
                {
                    try
                    {
                        // forderno is the order's unique code; it tags every log line for this
                        // order and drives its status query.
                        var forderno = dr["FUniqueCode"].ToString();

                        //调用第三方平台销售订单状态查询
                        var request = helper.ConvertQuerySailOrderToXml(task, tplInfo, dr["FUniqueCode"].ToString(), 0, 0);
                        LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, forderno,
                             string.Format("正在查询{0}销售订单", dr["FUniqueCode"].ToString()));

                        LogManager.GetLogger().WriteTPLLogFile(task, tplInfo, RecordType.SUCCESS_MSG, forderno,
                                                            string.Format("正在查询{0}销售订单,报文：{1}", dr["FUniqueCode"].ToString(), request));

                        rt = order.QueryOnSailOrder(task, op, request);
                      
                        // A non-matching result type makes response null, and the Body access
                        // throws into the per-order catch, which only logs the error.
                        TplSailOrderQueryResponse response = rt as TplSailOrderQueryResponse;
                        LogManager.GetLogger().WriteTPLLogFile(task, tplInfo, RecordType.SUCCESS_MSG, forderno,
                                                              string.Format("正在查询{0}销售订单,返回报文：{1}", dr["FUniqueCode"].ToString(), response.Body));
                        //检验数据结果
                        if (response.IsError)
                        {
                            throw new Exception("调用第三方仓储查询销售订单状态服务异常！"
                                                           + response.ErrMsg + response.SubErrMsg);
                        }
                        else if (response.Result == 1)
                        {
                            //如果查询出的状态和期望的状态一致则追加至成功列表。
                            //condition== 900：已创建，1000：已受理，10016：正在拣货，10017：已出库，10018：已签收
                            string logmsg = string.Format("查询{0}销售订单成功 {1}！", dr["FUniqueCode"].ToString(), response.Remark);
                            LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, string.Empty, logmsg);

                            if (response.DetailList != null)
                            {
                                if (!string.IsNullOrEmpty(response.Waybill_no))
                                {
                                    logmsg = "物流单号为：" + response.Waybill_no;
                                    LogManager.GetLogger().FlowTPLRecord(task, tplInfo,
                                        RecordType.SUCCESS_MSG, string.Empty, logmsg);
                                }

                                // Keeps detail entries whose Status is non-null and does not
                                // contain the text "null". With none left, the order is skipped
                                // and goes into neither list.
                                var filters = response.DetailList.FindAll(a => a.Status != null && !a.Status.Contains("null"));
                                if (filters.Count == 0)
                                {
                                    continue;//该单据为空继续循环
                                }
                                var isGetGood = false;
                         

                                // Scans from the newest entry backwards and stops at the first one
                                // whose code is in arrstatus. For example, entries "900:…" then
                                // "10017:…" match on 10017 at the last index. The code is whatever
                                // precedes the first ':'; a prefix that is not an integer is
                                // ignored.
                                for (int i = filters.Count - 1; i >= 0; i--)
                                {
                                    string statuStr = filters[i].Status;
                                    if (statuStr == null)
                                    {
                                        continue;
                                    }
                                    statuStr = statuStr.Split(':')[0];
                                    int statusInt = 0;
                                    if (int.TryParse(statuStr, out statusInt))
                                    {
                                        if (func(statusInt))
                                        {
                                            isGetGood = true;
                                            // The logged status comes from the last entry of the
                                            // unfiltered DetailList, which may differ from the
                                            // entry that matched.
                                            logmsg = ",当前状态为：" + response.DetailList[response.DetailList.Count - 1].Status;
                                            LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, string.Empty, logmsg);
                                            break;
                                        }
                                    }
                                }
                                // Only orders with a matching status are added to the success
                                // list; an order with no match adds nothing.
                                if (isGetGood)
                                {
                                    sucessOrders.Add(response);

                                    // For TPLType.太阳神, a successful order also gets its outbound
                                    // detail fetched and saved. Failures in that step are only
                                    // logged, and the order stays in the success list.
                                    if (tplInfo.FWebtplType == TPLType.太阳神)
                                    {
                                        try
                                        {
                                            //查询销售出库单详情
                                            LogManager.GetLogger().FlowTPLRecord(task, tplInfo,
                                                                          RecordType.SUCCESS_MSG, forderno, "开始查询销售出库单" + forderno + "状态明细"
                                                                          );
                                            // Requests the shipment detail for this one order;
                                            // page arguments 0 and 0 are passed.
                                            string requestdetail = helper.ConvertDetailSailOrderToXml(task,
                                                tplInfo, dr["FUniqueCode"].ToString(), 0, 0);
                                            LogManager.GetLogger().WriteTPLLogFile(task, tplInfo, RecordType.SUCCESS_MSG, forderno,
                                                string.Format("正在查询{0}销售订单明细,报文：{1}", forderno, requestdetail));
                                            var resultDetail = order.DetailOnSailOrder(task, op, requestdetail);
                                            var detail = resultDetail as TplSailOrderDetailResponse;
                                            LogManager.GetLogger().WriteTPLLogFile(task, tplInfo, RecordType.SUCCESS_MSG, forderno,
                                                string.Format("正在查询{0}销售订单明细,返回报文：{1}", forderno, detail.Body));
                                            LogManager.GetLogger().FlowTPLRecord(task, tplInfo,
                                                                          RecordType.SUCCESS_MSG, forderno, "查询销售出库单" + forderno + "状态明细成功"
                                                                          );
                                            //获取扫描商品条码，转换成物料编码
                                            string barcode = string.Empty;
                                            // Converts scanned barcodes in ContainerList to item
                                            // ids with one lookup, using the same quoted-list
                                            // approach as the purchase-order query. Unlike that
                                            // query, an unmatched Item is cleared rather than
                                            // kept.
                                            foreach (TPLSailOrderContainerItem model in detail.ContainerList)
                                            {
                                                barcode += "'" + EscapeSqlValue(model.Item) + "',";
                                            }
                                            if (!string.IsNullOrEmpty(barcode))
                                            {
                                                DataTable fitemTable = TPLDAL.GetFItemIDByBarCode(barcode.Substring(0, barcode.Length - 1));
                                                foreach (TPLSailOrderContainerItem model in detail.ContainerList)
                                                {
                                                    var dr1 = fitemTable.Select("FBarcode='" + model.Item + "'");
                                                    model.Item = dr1.Length > 0 ? dr1[0]["FItemID"].ToString() : string.Empty;//条码找不到物料时不按物料更新明细
                                                }
                                            }
                                            //保存发货单
                                            TPLDAL.SaveSailOrderDetail(tplInfo, task, response, detail);
                                        }
                                        catch (Exception e)
                                        {
                                            LogManager.GetLogger().FlowTPLRecord(task, tplInfo,
                                                                          RecordType.SUCCESS_MSG, forderno, "查询销售出库单" + forderno + "状态明细失败，原因：" + e.Message
                                                                          );
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, string.Empty,
                                                              string.Format("查询{0}销售订单失败 {1}！", forderno, response.Remark));
                            //查询失败并且是取消的状态才修改状态为失败
                            if (response.Result == 2 && response.Remark != null)
                            {
                                //这两种情况认为单据已取消
                                //未找到单据或者：单据已取消
                                if (response.Remark.Contains("订单信息未找到") || response.Remark.Contains("已取消"))
                                {
                                    failOrders.Add(response);
                                }
                            }
                        }
                    }
                    catch (Exception exp)
                    {
                        LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, string.Empty,
                                                              string.Format("查询{0}错误，原因：{1}", dr["FUniqueCode"].ToString(), exp.Message));
                    }
                }
                //保存查询成功的销售单。
                if (tplInfo.FWebtplType == TPLType.太阳神)
                {
                    // TPLType.太阳神 results are saved with both the successes and the cancellations.
                    TPLDAL.SaveWebOnQuerytplSailOrderResult(task, tplInfo, sucessOrders, failOrders);//20170623
                }
                else
                {
                    // Other platform types go through SaveWebOnQuerytplSaleOrderResult, which
                    // receives only the successes.
                    TPLDAL.SaveWebOnQuerytplSaleOrderResult(task, tplInfo, sucessOrders);
                }

                //查询发出运单号，修改变更字段
                if (sucessOrders.Count > 0)
                {
                    //每1000条的销售订单的唯一code同步一次
                    List<string> sFids = new List<string>();
                    // The action joins the collected FIDs into a comma list, then calls
                    // SynUploadStatus followed by WebTplDelivery with the same text. The status
                    // sync runs before the delivery step.
                    var action = new Action<List<string>>((Fids) =>
                    {
                        var fids = string.Join(",", sFids);
                        SynUploadStatus(fids);
                        WebTplDelivery(fids);
                    });

                    // Only successes that carry a non-empty Waybill_no are forwarded. The local
                    // FID is found by matching Orderid against FUniqueCode in the table loaded at
                    // the start.
                    foreach (var so in sucessOrders)
                    {
                        if (!string.IsNullOrEmpty(so.Waybill_no))
                        {
                            DataRow[] arrSailorders1 = waitQuerySailOrders.Select("FUniqueCode=" + so.Orderid);
                            if (arrSailorders1.Length != 0)
                            {
                                var fid = arrSailorders1[0]["FID"].ToString();
                                sFids.Add(fid);

                                // Sends FIDs in chunks of at most 1000. A page holds at most 100
                                // orders, so within one page the list stays below 1000 and the
                                // callbacks run once per page through the remainder call below.
                                if (sFids.Count >= 1000)
                                {
                                    action(sFids);
                                    sFids.Clear();
                                }
                            }
                        }
                    }

                    //最后不足1000条的剩余部分则同步仓储单
                    if (sFids.Count != 0)
                    {
                        // Sends the remaining FIDs of the page. This runs only when at least one
                        // success with a waybill was found.
                        action(sFids);
                    }
                }
            }
        }

        #endregion 通用平台单据查询

        #region 销售退单/发货单取消

        /// <summary>
        /// 取消销售订单
        /// </summary>
        /// <param name="orderid"></param>
        /// <param name="tplInfo"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public void SailOrderCancel(TaskInfo task, string orderID, WebTPLInfo tplInfo, out string msg)
        {
            // msg is cleared first so the caller gets a defined value. Every exception in the body
            // is caught and reported through msg rather than thrown.
            msg = string.Empty;
            try
            {
                object rt = null;
                IWebTPL op = SDKDispatcher.GetWebTPL(tplInfo);

                ITPLDataConverter convert = DataConverterManager.GetTPLDataConverter(tplInfo);
                ITPLOrdersOperator order = op.GetTPLOrderOperator();
                ITPLOrdersConverter helper = convert.GetTPLOrdersConverter();

                LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, orderID,
                    string.Format("正在执行取消唯一码为：{0}销售单", orderID));

                string request = string.Empty;
                // For TPLType.万色城, a cancellation reuses the upload request for that single order
                // (page size 1, page 1) and swaps the action text. This depends on the converter
                // emitting exactly "<actionType>ADD</actionType>"; any other spelling leaves the
                // request unchanged.
                if (tplInfo.FWebtplType == TPLType.万色城)
                {
                    //获取待上传的订单主表
                    DataTable waitUploadHead = TPLDAL.GetWaitUploadOrdersByFUniqueCode(tplInfo, orderID);

                    // The entry getter here returns the entry rows directly, without the
                    // empty-order and item-sync checks that the upload path performs.
                    request = helper.ConvertBatchSailOrderToXml(task, tplInfo, waitUploadHead,
                       1, 1, (forderid) =>
                       {
                           return TPLDAL.GetOrderEntry(tplInfo, task, forderid);
                       });
                    request = request.Replace("<actionType>ADD</actionType>", "<actionType>CANCEL</actionType>");
                }
                else
                {
                    // Other platforms build a dedicated cancel request, using extra order data
                    // that GetOrderExInfo fetches by platform type.
                    request = helper.ConvertSailOrderCancelToXml(task, tplInfo, orderID, 0, 0, (forderid) =>
                     {
                         return TPLDAL.GetOrderExInfo(tplInfo.FWebtplType, task, forderid);

                     });
                }

                try
                {
                    LogManager.GetLogger().WriteTPLLogFile(task, tplInfo, RecordType.SUCCESS_MSG, orderID,
                                string.Format("取消订单{0},报文{1}", orderID, request));
                    LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, orderID,
                        string.Format("取消订单{0},报文{1}", orderID, request));
                }
                catch { }

                rt = order.CancelOnSailOrder(task, op, request);

                TplSailOrderCancelResponse response = rt as TplSailOrderCancelResponse;

                //记录返回的报文
                LogManager.GetLogger().WriteTPLLogFile(task, tplInfo, RecordType.SUCCESS_MSG, orderID,
                     string.Format("取消订单{0},返回报文{1}", orderID, response.Body));

                LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, orderID,
                    string.Format("执行取消唯一码为：{0} ，销售单取消返回报文：{1}", orderID, response.Body));

                // Result is a string in cancel responses. On an error response it is forced to "0"
                // and Orderid is set, so the save that follows all branches still records the
                // outcome against this order. Result values "2", "3" or unknown values are saved
                // as well.
                if (response.IsError) //取消出错。
                {
                    response.Result = "0";
                    response.Orderid = orderID;
                    msg = string.Format("执行取消订单号为：{0}销售订单错误。{1}", orderID, (response.ErrMsg + response.SubErrMsg));
                    LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, orderID, msg);
                }
                else if (response.Result == "1")
                {
                    msg = string.Format("执行取消订单号为：{0}销售订单成功。{1}", orderID, response.Remark);
                    LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, orderID, msg);
                }
                else if (response.Result == "2")
                {
                    msg = string.Format("执行取消订单号为：{0}销售订单失败。{1}", orderID, response.Remark);
                    LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, orderID, msg);
                }
                else if (response.Result == "3")
                {
                    msg = string.Format("执行取消订单号为：{0}销售订单取消中。{1}", orderID, response.Remark);
                    LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, orderID, msg);
                }
                //保存上传成功的标记
                //把订单标记为取消的同时，数据库会自动把会把生成的采购单及明细单也标记为取消的状态。
                TPLDAL.SaveWebOnCanceltplSailOrdersResult(tplInfo, response, response.Result);
                LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, orderID,
                    string.Format("执行取消唯一码为：{0}销售单结束！", orderID));
            }
            catch (Exception exp)
            {
                msg = exp.Message;
                LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, orderID,
                    exp.Message);
            }
        }

        #endregion 销售退单/发货单取消

        #region 取消采购订单

        /// <summary>
        /// 取消采购订单
        /// </summary>
        /// <param name="orderid"></param>
        /// <param name="tplInfo"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public void PurchaseOrderCancel(TaskInfo task, string orderID, WebTPLInfo tplInfo, out string msg)
        {
            // Only TPLType.奇门 is supported. Any other type sets msg and returns before any request
            // is sent.
            msg = string.Empty;
            try
            {
                object rt = null;
                IWebTPL op = SDKDispatcher.GetWebTPL(tplInfo);

                ITPLDataConverter convert = DataConverterManager.GetTPLDataConverter(tplInfo);
                ITPLOrdersOperator order = op.GetTPLOrderOperator();
                ITPLOrdersConverter helper = convert.GetTPLOrdersConverter();

                LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, orderID,
                    string.Format("正在执行取消采购订单：{0}", orderID));

                string request = string.Empty;

                // Builds the cancel request for this one order with page arguments 1 and 1.
                if (tplInfo.FWebtplType == TPLType.奇门)
                {
                    request = helper.ConvertPurchaseOrderCancelToXml(task, tplInfo, orderID, 1, 1);
                }
                else
                {
                    msg = "取消采购订单还不支持除奇门以外的第三方仓储。";
                    LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, string.Empty, msg);
                    return;
                }

                try
                {
                    LogManager.GetLogger().WriteTPLLogFile(task, tplInfo, RecordType.SUCCESS_MSG, orderID,
                                string.Format("取消采购订单{0},报文{1}", orderID, request));
                    LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, orderID,
                        string.Format("取消采购订单{0},报文{1}", orderID, request));
                }
                catch { }

                rt = order.CancelOnPurchaseOrder(task, op, request);

                TplPurchaseOrderCancelResponse response = rt as TplPurchaseOrderCancelResponse;

                //记录返回的报文
                LogManager.GetLogger().WriteTPLLogFile(task, tplInfo, RecordType.SUCCESS_MSG, orderID,
                     string.Format("取消采购订单{0},返回报文{1}", orderID, response.Body));

                // Only Result "1" is persisted. Errors, "2" and "3" are reported through msg and
                // the log alone.
                if (response.IsError) //取消出错。
                {
                    msg = string.Format("执行取消订单号为：{0}采购订单错误。{1}", orderID, (response.ErrMsg + response.SubErrMsg));
                    LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, orderID, msg);
                }
                else if (response.Result == "1")
                {
                    msg = string.Format("执行取消订单号为：{0}采购订单成功。{1}", orderID, response.Remark);
                    LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, orderID, msg);
                    //保存上传成功的标记
                    TPLDAL.SaveWebOnCanceltplPurchaseOrdersResult(tplInfo, response);
                }
                else if (response.Result == "2")
                {
                    msg = string.Format("执行取消订单号为：{0}采购订单失败。{1}", orderID, response.Remark);
                    LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, orderID, msg);
                }
                else if (response.Result == "3")
                {
                    msg = string.Format("执行取消订单号为：{0}采购订单取消中。{1}", orderID, response.Remark);
                    LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, orderID, msg);
                }

                LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, orderID,
                    string.Format("执行取消订单号为：{0}采购订单结束！", orderID));
            }
            catch (Exception exp)
            {
                msg = exp.Message;
                LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, orderID,
                    exp.Message);
            }
        }

        #endregion 取消采购订单

        #region 退货入库单上传

        public void ReturnUpload(TaskInfo task, WebTPLInfo tplInfo)
        {
            // Uploads the return receipts named in the task one by one and saves all results after
            // the loop. TPLType.太阳神 sends them through the purchase-order endpoint with
            // purchase-order response types; other platforms use the return-order endpoint. This
            // is why the result lists are typed as object.
            object rt = null;
            IWebTPL op = SDKDispatcher.GetWebTPL(tplInfo);

            ITPLDataConverter convert = DataConverterManager.GetTPLDataConverter(tplInfo);
            ITPLOrdersOperator order = op.GetTPLOrderOperator();
            ITPLOrdersConverter helper = convert.GetTPLOrdersConverter();
            string taskpar = task.TaskPara;

            // Strips one trailing comma, turning "12,13," into "12,13", so the id list can be used
            // by the database queries.
            if (taskpar.Substring(taskpar.Length - 1) == ",")
            {
                taskpar = taskpar.Substring(0, taskpar.Length - 1);
            }
            // docType is the Chinese document name inserted into each log and progress message.
            var docType = "退货入库单";
            //获取当前房间数据（当前FItemClassID） 的退货入库单、入库单
            DataTable wailordDt = TPLDAL.GetWaitUploadReturn(tplInfo, taskpar);
            if (wailordDt == null || wailordDt.Rows.Count == 0)
            {
                LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, string.Empty, string.Format("该{0}不存在或已经上传！", docType));
                return;
            }
            //获取当前单据的分录
            DataTable dtEntrys = TPLDAL.GetReturnEntry(tplInfo, task, taskpar);

            // Loads all entries for the task once, then serves each order's rows from memory. Rows
            // whose FInterID equals the given id are copied into a clone that has the same
            // columns, so the converter receives a standalone table.
            Func<string, string, DataTable> getvouch = (forderid, fentrys) =>
            {
                DataRow[] drs = dtEntrys.Select(string.Format("FInterID ={0}", forderid));

                DataTable dt = dtEntrys.Clone();

                for (int i = 0; i < drs.Length; i++)
                {
                    dt.ImportRow(drs[i]);
                }

                return dt;
            };

            LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, string.Empty,
                    string.Format("预计上传{0}个{1}", wailordDt.Rows.Count, docType));
            List<object> sucessOrders = new List<object>();
            List<object> failOrders = new List<object>();
            int successnum = 0;
            string info = string.Empty;
            List<StockParaInfo> lstplpara = new List<StockParaInfo>();
            foreach (DataRow order1 in wailordDt.Rows)
            {
                try
                {
                    //回写进度条
                    successnum++;
                    string fbillno = order1["FBillNo"].ToString();
                    StockParaInfo stockpara = new StockParaInfo();
                    stockpara.FBillNo = fbillno;
                    stockpara.FInterID = order1["FInterID"].ToString();//单据主表ID
                    // Entry ids are derived from the preloaded entries rather than from the task
                    // parameter, unlike the purchase-order upload.
                    DataTable vouchTab = getvouch(order1["FInterID"].ToString(), "");
                    string[] entryIDS = new string[vouchTab.Rows.Count];
                    int i = 0;
                    foreach (DataRow dr in vouchTab.Rows)
                    {
                        entryIDS[i] = dr["FEntryID"].ToString();
                        i++;
                    }
                    stockpara.FEntryIDS = entryIDS;//单据分录的ID
                    // The parameters are recorded before validation, so orders that fail later are
                    // still in the list handed to the saver.
                    lstplpara.Add(stockpara);

                    var fentryIds = string.Join(",", stockpara.FEntryIDS);
                    LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, string.Empty,
                        string.Format("校验{1}{0}物料是否已经同步到第三方平台", order1["FBillNo"].ToString(), docType));
                    //校验本次采购单的物料是否有一个未同步的，有则提示
                    var dtUnExixist = TPLDAL.GetNotExistUploadItemForReturn(tplInfo, stockpara.FInterID, fentryIds);
                    if (dtUnExixist != null && dtUnExixist.Rows.Count > 0)
                    {
                        var info1 = "";
                        foreach (DataRow row in dtUnExixist.Rows)
                        {
                            info1 += string.Format("物料{0}未同步至第三方平台;", row["FNumber"].ToString());
                        }
                        throw new Exception(info1);
                    }
                    LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, fbillno,
                                                      string.Format("正在获取{0}{1}数据", order1["FBillNo"].ToString(), docType));
                    //生成数据报文
                    string request = helper.ConvertReturnOrderToXml(task, tplInfo, order1, string.Join(",", stockpara.FEntryIDS), 0, 0, getvouch);

                    try
                    {
                        //记录请求的报文
                        LogManager.GetLogger().WriteTPLLogFile(task, tplInfo, RecordType.SUCCESS_MSG, fbillno,
                                                               string.Format("上传{2}{0},报文{1}", order1["FBillNo"].ToString(), request, docType));
                        LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, fbillno,
                                                               string.Format("上传{2}{0},报文{1}", order1["FBillNo"].ToString(), request, docType));
                    }
                    catch { }

                    LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, fbillno,
                                                      string.Format("正在执行上传{0}{1}", order1["FBillNo"].ToString(), docType));
                    // For TPLType.太阳神, returns are sent through UploadOnPurchaseOrder and read as
                    // TplPurchaseOrderUploadResponse, which identifies the order with Orderid.
                    if (tplInfo.FWebtplType == TPLType.太阳神)
                    {
                        rt = order.UploadOnPurchaseOrder(task, op, request);

                        TplPurchaseOrderUploadResponse response = rt as TplPurchaseOrderUploadResponse;

                        //记录返回的报文
                        LogManager.GetLogger().WriteTPLLogFile(task, tplInfo, RecordType.SUCCESS_MSG, string.Empty,
                              string.Format("上传{2}{0},返回报文{1}", order1["FBillNo"].ToString(), response.Body, docType));
                        LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, string.Empty,
                              string.Format("上传{2}{0},返回报文{1}", order1["FBillNo"].ToString(), response.Body, docType));
                        if (response.IsError)//上传出错。
                        {
                            throw new Exception(response.SubErrMsg + response.ErrMsg);
                        }
                        else if (response.Result == 1)
                        {
                            LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, string.Empty,
                                                              string.Format("上传{0}{1}成功！", order1["FBillNo"].ToString(), docType));
                            sucessOrders.Add(response);
                        }
                        else
                        {
                            //如果返回订单为空，则使用询的订单赋值
                            if (string.IsNullOrEmpty(response.Orderid))
                            {
                                // Falls back to the bill number so this failure can still be
                                // matched to a local receipt.
                                response.Orderid = order1["FBillNo"].ToString();
                            }
                            failOrders.Add(response);
                            LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, string.Empty,
                                                           string.Format("上传{0}{2}失败 {1}！", order1["FBillNo"].ToString(), response.Remark + failOrders.Count, docType));
                        }
                        info = response.Remark;
                    }
                    else
                    {
                        // Other platforms use the return endpoint. Its response identifies the
                        // order with OrderCode instead of Orderid.
                        rt = order.UploadOnReturnOrder(task, op, request);

                        TplReturnOrderUploadResponse response1 = rt as TplReturnOrderUploadResponse;

                        //记录返回的报文
                        LogManager.GetLogger().WriteTPLLogFile(task, tplInfo, RecordType.SUCCESS_MSG, fbillno,
                              string.Format("上传{2}{0},返回报文{1}", order1["FBillNo"].ToString(), response1.Body, docType));
                        LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, fbillno,
                              string.Format("上传{2}{0},返回报文{1}", order1["FBillNo"].ToString(), response1.Body, docType));
                        if (response1.IsError)//上传出错。
                        {
                            throw new Exception(response1.SubErrMsg + response1.ErrMsg);
                        }
                        else if (response1.Result == 1)
                        {
                            LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, fbillno,
                                                              string.Format("上传{0}{1}成功！", order1["FBillNo"].ToString(), docType));
                            sucessOrders.Add(response1);
                        }
                        else
                        {
                            //如果返回订单为空，则使用询的订单赋值
                            if (string.IsNullOrEmpty(response1.OrderCode))
                            {
                                response1.OrderCode = order1["FBillNo"].ToString();
                            }
                            failOrders.Add(response1);
                            LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, fbillno,
                                                           string.Format("上传{0}{2}失败 {1}！", order1["FBillNo"].ToString(), response1.Remark + failOrders.Count, docType));
                        }
                        info = response1.Remark;
                    }
                }
                catch (Exception exp)
                {
                    // The synthetic failure uses the same response type as the branch for that
                    // platform, so the saver sees a single type per platform.
                    if (tplInfo.FWebtplType == TPLType.太阳神)
                    {
                        failOrders.Add(new TplPurchaseOrderUploadResponse() { Orderid = order1["FBillNo"].ToString(), Result = 2, Remark = exp.Message });
                    }
                    else
                    {
                        failOrders.Add(new TplReturnOrderUploadResponse() { OrderCode = order1["FBillNo"].ToString(), Result = 2, Remark = exp.Message });
                    }
                    LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, order1["FBillNo"].ToString(),
                                                      string.Format("同步{0}错误，原因：{1}", order1["FBillNo"].ToString(), exp.Message));
                }
                finally
                {
                    //回写上传后的任务进度
                    TaskDAL.SetTPLProgressStatus(task.TaskId, successnum, wailordDt.Rows.Count, info);
                }
            }

            // All results are saved once, after every receipt has been attempted. The progress is
            // then set to 100 with the last remark.
            LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, string.Empty,
                                string.Format("保存同步{0}结果", docType));
            //保存上传成功的标记
            TPLDAL.SaveWebOnUploadtplReturnResult(tplInfo, sucessOrders, failOrders, lstplpara);
            //回写上传后的任务进度
            TaskDAL.SetTPLProgressStatus(task.TaskId, 100, info);
        }

        #endregion 退货入库单上传

        #region 退货入库单查询

        /// <summary>
        /// 仓库订单状态查询
        /// </summary>
        /// <param name="task"></param>
        /// <param name="tplInfo"></param>
        /// <param name="lstWebtplInfo"></param>
        public void ReturnQuery(TaskInfo task, WebTPLInfo tplInfo, List<WebTPLInfo> lstWebtplInfo, bool isTimerCheck = false)
        {
            // Queries the status of uploaded return receipts and saves successes, and
            // cancellations where detected, in one call at the end. TPLType.太阳神 uses the
            // purchase-order query and response; other platforms use the return-order query.
            // Per-order exceptions are only logged.
            object rt = null;
            IWebTPL op = SDKDispatcher.GetWebTPL(tplInfo);

            ITPLDataConverter convert = DataConverterManager.GetTPLDataConverter(tplInfo);
            ITPLOrdersOperator order = op.GetTPLOrderOperator();
            ITPLOrdersConverter helper = convert.GetTPLOrdersConverter();

            #region 已上传的采购订单列表

            DataTable waitQueryPurchaseOrders = null;
            string docType = "退货入库";
            // Timer runs use the status-pending list. Manual runs reuse GetWaitUploadReturn with
            // the raw task parameter, whose trailing comma is not stripped here.
            if (isTimerCheck)
            {
                waitQueryPurchaseOrders = TPLDAL.GetWaitReturnQueryStatus(tplInfo);
            }
            else
            {
                waitQueryPurchaseOrders = TPLDAL.GetWaitUploadReturn(tplInfo, task.TaskPara);
            }
            if (waitQueryPurchaseOrders == null || waitQueryPurchaseOrders.Rows.Count == 0)
            {
                LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, string.Empty, string.Format("没有需要执行查询的{0}.", docType));
                return;
            }
            LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, string.Empty,
                string.Format("预计查询{0}个{1}状态", waitQueryPurchaseOrders.Rows.Count, docType));

            #endregion 已上传的采购订单列表

            List<object> sucessOrders = new List<object>();
            List<object> failOrders = new List<object>();
            //逐不查询上传的采购单，请求接口获取单据状态
            foreach (DataRow dr in waitQueryPurchaseOrders.Rows)
            {
                try
                {
                    //调用第三方平台采购订单状态查询
                    string request = helper.ConvertQueryReturnOrderToXml(task, tplInfo, dr["FBillNo"].ToString(), 0, 0);
                    LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, dr["FBillNo"].ToString(),
                                                          string.Format("正在查询{0}{1}", dr["FBillNo"].ToString(), docType));
                    LogManager.GetLogger().WriteTPLLogFile(task, tplInfo, RecordType.SUCCESS_MSG, dr["FBillNo"].ToString(),
                               string.Format("正在查询{0}{1},报文：{2}", dr["FBillNo"].ToString(), docType, request));
                    // For TPLType.太阳神, a return is queried as a purchase order. Success requires a
                    // non-empty Close_Date; both null and empty string are skipped, whereas
                    // PurchaseOrderQuery only skips null.
                    if (tplInfo.FWebtplType == TPLType.太阳神)
                    {
                        rt = order.QueryOnPurchaseOrder(task, op, request);
                        TplPurchaseOrderQueryResponse response = new TplPurchaseOrderQueryResponse();
                        try
                        {
                            response = rt as TplPurchaseOrderQueryResponse;

                            //记录返回的报文
                            LogManager.GetLogger().WriteTPLLogFile(task, tplInfo, RecordType.SUCCESS_MSG, dr["FBillNo"].ToString(),
                                                                  string.Format("正在查询{0}{1},返回报文：{2}", dr["FBillNo"].ToString(), docType, response.Body));
                        }
                        catch (Exception ex)
                        {
                            throw new Exception(ex.Message + "TplPurchaseOrderQueryResponse");
                        }
                        //检验数据结果
                        if (response.IsError) //查询出错。
                        {
                            throw new Exception(string.Format("调用第三方仓储查询{0}状态服务异常！", docType)
                                                           + response.SubErrMsg);
                        }
                        else if (response.Result == 1)
                        {
                            if (!string.IsNullOrEmpty(response.Close_Date))
                            {
                                //含义是:0：第三方仓储平台，接收成功。
                                //1：sku检查失败,rsp参数里会返回失败原因；
                                //2：其他当做ERP执行失败来处理；
                                //3:取消中
                                LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, dr["FBillNo"].ToString(),
                                                                      string.Format("查询{0}{2}成功，状态:{1}！", dr["FBillNo"].ToString(), "还未生成入库单", docType));
                                //转换条码为物料编码
                                string barcode = string.Empty;
                                foreach (TPLQueryPurchaseOrder model in response.DetailList)
                                {
                                    barcode += "'" + EscapeSqlValue(model.Sku_no) + "',";
                                }
                                if (!string.IsNullOrEmpty(barcode))
                                {
                                    DataTable fitemTable = TPLDAL.GetFItemIDByBarCode(barcode.Substring(0, barcode.Length - 1));
                                    foreach (TPLQueryPurchaseOrder model in response.DetailList)
                                    {
                                        var drArr = fitemTable.Select("FBarcode='" + model.Sku_no + "'");
                                        if (drArr != null && drArr.Length > 0)
                                        {
                                            model.Sku_no = drArr[0]["FItemID"].ToString();
                                        }
                                    }
                                }

                                // The order is added only after its barcodes have been mapped to
                                // FItemID values, and unmatched barcodes are kept as they are.
                                sucessOrders.Add(response);
                            }
                        }
                        else
                        {
                            LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, dr["FBillNo"].ToString(),
                                                              string.Format("查询{0}{2}失败 {1}！", dr["FBillNo"].ToString(), response.Remark, docType));
                            // As with purchase orders, only Result 2 with a not-found or cancelled
                            // remark is collected as a failure.
                            if (response.Result == 2 && response.Remark != null)
                            {
                                if (response.Remark.Contains("订单信息未找到") || response.Remark.Contains("已取消"))
                                {
                                    failOrders.Add(response);//取消单据
                                }
                            }
                        }
                    }
                    else
                    {
                        // Other platforms use the return query. Here Result 1 counts as a success
                        // without a close-date check, and other results are only logged; no
                        // failures are collected.
                        rt = order.QueryOnReturnOrder(task, op, request);
                        TplReturnOrderQueryResponse response1 = new TplReturnOrderQueryResponse();
                        try
                        {
                            response1 = rt as TplReturnOrderQueryResponse;

                            //记录返回的报文
                            LogManager.GetLogger().WriteTPLLogFile(task, tplInfo, RecordType.SUCCESS_MSG, dr["FBillNo"].ToString(),
                                                                  string.Format("正在查询{0}{1},返回报文：{2}", dr["FBillNo"].ToString(), docType, response1.Body));
                        }
                        catch (Exception ex)
                        {
                            throw new Exception(ex.Message + "TplReturnOrderQueryResponse");
                        }
                        //检验数据结果
                        if (response1.IsError) //查询出错。
                        {
                            throw new Exception(string.Format("调用第三方仓储查询{0}状态服务异常！", docType)
                                                           + response1.SubErrMsg);
                        }
                        else if (response1.Result == 1)
                        {
                            //含义是:0：第三方仓储平台，接收成功。
                            //1：sku检查失败,rsp参数里会返回失败原因； ---退货入库单不能取消
                            //2：其他当做ERP执行失败来处理； ---退货入库单不能取消
                            //3:取消中 ---退货入库单不能取消
                            LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, dr["FBillNo"].ToString(),
                                                                  string.Format("查询{0}{2}成功，状态:{1}！", dr["FBillNo"].ToString(), "还未生成入库单", docType));
                            // Only TPLType.优众 maps OrderLines barcodes to FItemID values; other
                            // platforms pass Sku_no through unchanged.
                            if (tplInfo.FWebtplType == TPLType.优众)
                            {
                                //转换条码为物料编码
                                string barcode = string.Empty;
                                foreach (TplStockout model in response1.OrderLines)
                                {
                                    barcode += "'" + EscapeSqlValue(model.Sku_no) + "',";
                                }
                                if (!string.IsNullOrEmpty(barcode))
                                {
                                    DataTable fitemTable = TPLDAL.GetFItemIDByBarCode(barcode.Substring(0, barcode.Length - 1));
                                    foreach (TplStockout model in response1.OrderLines)
                                    {
                                        var drArr = fitemTable.Select("FBarcode='" + model.Sku_no + "'");
                                        if (drArr != null && drArr.Length > 0)
                                        {
                                            model.Sku_no = drArr[0]["FItemID"].ToString();
                                        }
                                    }
                                }
                            }
                            sucessOrders.Add(response1);
                        }
                        else
                        {
                            LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, dr["FBillNo"].ToString(),
                                                              string.Format("查询{0}{2}失败 {1}！", dr["FBillNo"].ToString(), response1.Remark, docType));
                        }
                    }
                }
                catch (Exception exp)
                {
                    LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, dr["FBillNo"].ToString(),
                                                          string.Format("执行{0}不成功，原因：{1}", dr["FBillNo"].ToString(), exp.Message));
                }
            }

            //保存查询成功的销售单。
            TPLDAL.SaveWebOnQuerytplReturnResult(tplInfo, sucessOrders, task, failOrders);
        }

        #endregion 退货入库单查询

        #region 退货申请单取消

        /// <summary>
        /// 销售退货申请单取消
        /// </summary>
        /// <param name="orderid"></param>
        /// <param name="tplInfo"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public void ReturnOrderCancel(TaskInfo task, DataRow order, WebTPLInfo tplInfo, out string msg)
        {
            // Cancels a return order identified by the FOrderID column of the given row. Only
            // TPLType.奇门 is supported, and only Result "1" is saved. Outcomes and exceptions are
            // reported through msg rather than thrown.
            msg = string.Empty;
            try
            {
                object rt = null;
                // Reading FOrderID is inside the try, so a row without that column ends up as an
                // error message in msg.
                var orderID = order["FOrderID"].ToString();
                IWebTPL op = SDKDispatcher.GetWebTPL(tplInfo);

                ITPLDataConverter convert = DataConverterManager.GetTPLDataConverter(tplInfo);
                ITPLOrdersOperator ordersOperator = op.GetTPLOrderOperator();
                ITPLOrdersConverter helper = convert.GetTPLOrdersConverter();

                LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, string.Empty,
                    string.Format("正在执行取消退货订单：{0}", orderID));

                string request = string.Empty;

                if (tplInfo.FWebtplType == TPLType.奇门)
                {
                    request = helper.ConvertReturnOrderCancelToXml(task, tplInfo, orderID, 1, 1, (forderid) =>
                     {
                         // The entry getter returns the whole DataTable that owns the passed row,
                         // whatever id the converter asks for.
                         return order.Table;
                     });
                }
                else
                {
                    msg = "取消退货订单还不支持除奇门以外的第三方仓储。";
                    LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, string.Empty, msg);
                    return;
                }

                try
                {
                    LogManager.GetLogger().WriteTPLLogFile(task, tplInfo, RecordType.SUCCESS_MSG, orderID,
                                string.Format("取消退货订单{0},报文{1}", orderID, request));
                    LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, orderID,
                      string.Format("取消退货订单{0},报文{1}", orderID, request));
                }
                catch { }

                rt = ordersOperator.CancelOnReturnOrder(task, op, request);
                TplReturnorderCancelResponse response = rt as TplReturnorderCancelResponse;

                //记录返回的报文
                LogManager.GetLogger().WriteTPLLogFile(task, tplInfo, RecordType.SUCCESS_MSG, orderID,
                     string.Format("取消退货订单{0},返回报文{1}", orderID, response.Body));

                LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, orderID,
                     string.Format("取消退货订单{0},返回报文{1}", orderID, response.Body));

                // msg carries ErrMsg plus SubErrMsg on error. For Results "1", "2" and "3" it
                // carries the platform's Orderid with a status word and the remark; other Result
                // values leave msg empty.
                if (response.IsError) //取消出错。
                {
                    msg = response.ErrMsg + response.SubErrMsg;
                    LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, orderID,
                                                     string.Format("执行取消订单号为：{0}退货订单错误，原因：{1}", orderID, msg));
                }
                else if (response.Result == "1")
                {
                    msg = response.Orderid + "成功：" + response.Remark;
                    LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, orderID,
                                                      string.Format("执行取消订单号为：{0}退货订单成功。{1}", orderID, msg));
                    //保存取消成功的标记
                    TPLDAL.SaveWebOnCanceltplReturnOrdersResult(tplInfo, response);
                }
                else if (response.Result == "2")
                {
                    msg = response.Orderid + "失败：" + response.Remark;
                    LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, orderID,
                                                     string.Format("执行取消订单号为：{0}退货订单失败，原因：{1}", orderID, msg));
                }
                else if (response.Result == "3")
                {
                    msg = response.Orderid + "取消中-" + response.Remark;
                    LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, orderID,
                                                      string.Format("执行取消订单号为：{0}退货订单取消中-{1}", orderID, msg));
                }

                LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, orderID,
                    string.Format("执行取消订单号为：{0}退货订单结束！", orderID));
            }
            catch (Exception exp)
            {
                msg = exp.Message;
                LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.SUCCESS_MSG, string.Empty,
                    exp.Message);
            }
        }

        #endregion 退货申请单取消

        #endregion 退货入库单

        #endregion 销售订单
    }
}
