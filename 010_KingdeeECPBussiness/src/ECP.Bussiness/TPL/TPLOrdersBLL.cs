/*
 * Drives third-party warehouse order work: uploading sales orders, purchase orders and return
 * receipts, querying their status, and cancelling them. Each operation is a static method that
 * builds or takes a TaskInfo, logs progress, and hands the actual exchange to a new
 * TPLOrdersDispatcher. TPLDAL and MidData supply the rows to act on. Order IDs travel between
 * steps as a comma-separated string in TaskInfo.TaskPara, which the batch upload rewrites per
 * warehouse group. Timer entry points select pending records themselves and then call the same
 * paths used for explicit requests, as TimerUploadBatchSailOrders does with UploadBatchSailOrders
 * and TPLTimerSailOrderCancel with TPLSailOrderCancel.
 */
using Kingdee.ECP.DataDispatcher.TPL;
using Kingdee.ECP.DataDispatcher;
using Kingdee.ECP.KODataConverter;
using Kingdee.ECP.KODataConverter.ECPModelConverter;
using Kingdee.ECP.KODataConverter.ECPModelConverter.Y_MobileSalesOut;
using Kingdee.ECP.KOSDKFacade;
using Kingdee.ECP.Model;
using Kingdee.ECP.Resources;
using Kingdee.ECP.ILogger;
using Kingdee.ECP.LogFactory;
using Kingdee.ECP.SQLServerDAL;
using Kingdee.ECP.SQLServerDAL.TPL;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Serialization.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Diagnostics;
using Kingdee.ECP.KISOpAdapter;

namespace Kingdee.ECP.Bussiness.TPL
{
    /// <summary>
    /// 第三方物流订单任务
    /// </summary>
    public class TPLOrdersBLL : TPLBLL
    {
        //任务信息
        private readonly TaskInfo task;
        private readonly WebTPLInfo webTPL;

        /// <summary>
        /// 构造函数
        /// </summary>
        public TPLOrdersBLL(TaskInfo task,WebTPLInfo tplInfo)
        {
            this.task = task;
            webTPL = tplInfo;
        }

        /// <summary>
        /// 定时批量上传销售订单
        /// </summary>
        /// <param name="tplInfo"></param>
        public static void TimerUploadBatchSailOrders( WebTPLInfo tplInfo,List<WebTPLInfo> lstWebtplInfo)
        {
            // Any exception from the query or the upload is discarded here, so a failing timer
            // tick ends without a log entry from this method.
            try
            {
                // Picks sales orders still waiting for warehouse upload: the extension row must
                // have status '0' and a retry count from 0 to 19, and the main order must have
                // FOrderStatus 1. The nolock hints read without taking shared locks.
                DataTable dt = MidData.ExecuteDt(@"SELECT FID FROM IC_Web2ERPOrdersEx with(nolock) where FTplRetryTimes>-1 and FTplRetryTimes<20 and FTplStatus='0'
and Exists (select 1 from IC_Web2ERPOrders with(nolock) where FID=IC_Web2ERPOrdersEx.FID and FOrderStatus=1)");
                // With nothing pending, no task is built and the upload path is not entered.
                if (dt == null || dt.Rows.Count == 0)
                    return;
                List<string> lst = new List<string>();
                dt.AsEnumerable().ToList().ForEach(p =>
                {
                    lst.Add(p["FID"].ToString());
                });
                // Rows 101 and 102 give "101,102", the same comma format that
                // UploadBatchSailOrders splits again.
                string ids = string.Join(",", lst.ToArray());
                // A fresh DIRECT-mode task carries the selected IDs; the tplInfo passed in only
                // serves as the logging context in UploadBatchSailOrders.
                TaskInfo task = new TaskInfo()
                {
                    TaskPara = ids,
                    TaskTPLType = TPLStartSyncDataMode.DIRECT
                };
                TPLOrdersBLL.UploadBatchSailOrders(task, tplInfo, lstWebtplInfo);
            }
            catch
            {

            }   
        }

        /// <summary>
        /// 批量上传销售订单
        /// </summary>
        /// <param name="task">任务信息</param>
        /// <param name="tplInfo">物流窗口信息</param>
        public static void UploadBatchSailOrders(TaskInfo task, WebTPLInfo tplInfo,List<WebTPLInfo> lstWebtplInfo)
        {
            LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.NORMAL, string.Empty, "开始批量上传销售订单");

            LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.NORMAL, string.Empty, "上传销售订单开始分组");

            TPLOrdersDispatcher TPLOrderDispatcher = new TPLOrdersDispatcher();
            // Only trimmed entries that parse as long integers survive, so "12, 13,abc" becomes
            // "12,13" before it is placed in the IN list; a null TaskPara is treated as empty.
            string safeIds = string.Join(",", (task.TaskPara ?? string.Empty).Split(',')
                .Select(x => x.Trim())
                .Where(x => { long n; return long.TryParse(x, out n); }));
            // Returns one row per order entry with its stock; the LEFT JOIN keeps entries whose
            // stock is not in t_Stock, giving them a null FShortNumber.
            DataTable dt = MidData.ExecuteDt(string.Format(@"SELECT t2.FID,t2.FStockID,t2.FSPID,t3.FShortNumber FROM IC_Web2ERPOrders t1
                                INNER JOIN IC_Web2ERPOrdersEntry t2 ON t1.FID=t2.FID
                                LEFT JOIN dbo.t_Stock t3 ON t2.FStockID=t3.FItemID
                                WHERE t1.FID IN({0})",safeIds));
            // Groups entries by the stock short number, which must equal a FWebtplID in
            // lstWebtplInfo to be uploaded. Groups come out in the order their key first appears
            // in the rows.
            var groups = from p in dt.AsEnumerable()
                         group p by p.Field<string>("FShortNumber") into g
                         select g;
            // Shared across all groups so that each order ID is sent at most once in this run.
            List<string> lstAddFID = new List<string>();
            foreach (var item in groups)
            {
                string fshortnumber = item.Key;
                WebTPLInfo webtplInfo = lstWebtplInfo.Find(l => l.FWebtplID == fshortnumber);
                // A group with no matching warehouse configuration is logged and skipped; its
                // order IDs are not added to lstAddFID, so they can still be sent under a later
                // group.
                if (webtplInfo == null)
                {
                    LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.NORMAL, string.Empty, fshortnumber + "仓库无效！");
                    continue;
                }
                LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.NORMAL, string.Empty, "正在执行上传仓库ID为：" + fshortnumber);
                List<string> l = new List<string>();
                foreach (var p in item)
                {
                    string fid = p["FID"].ToString();
                    //防止多个仓库发货产生重复的记录
                    if (string.IsNullOrEmpty(lstAddFID.Find(a=>a==fid)))
                    {
                        l.Add(fid);
                        lstAddFID.Add(p["FID"].ToString());
                    }
                }
                string by = string.Join(",", l);
                LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.NORMAL, string.Empty, "正在执行上传仓库ID为：" + fshortnumber + ";fID为：" + by);
                // Overwrites the caller's task in place, so after the loop TaskPara holds only the
                // last group's IDs; the dispatcher reads this group's IDs from here.
                task.TaskPara = by;
                // Each group is sent with its own warehouse configuration, not with the tplInfo
                // passed in.
                TPLOrderDispatcher.BatchUploadOnSelectWebtplOrders(task, webtplInfo, lstWebtplInfo);
            }           
        }

        /// <summary>
        /// 查询销售订单
        /// </summary>
        /// <param name="task"></param>
        /// <param name="tplInfo"></param>
        /// <param name="lstWebtplInfo"></param>
        public static void QuerySailOrder(TaskInfo task, WebTPLInfo tplInfo, List<WebTPLInfo> lstWebtplInfo)
        {
            LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.NORMAL, string.Empty, "开始定时查询销售出库单状态任务");

            TPLOrdersDispatcher dispatcher = new TPLOrdersDispatcher();
            // Callback the dispatcher can invoke with an order's FID to create the third-party
            // warehouse sales outbound bill through KISOpAdapter; a non-empty return string is an
            // error message. Exceptions are caught and logged so they do not reach the dispatcher.
            Action<string> cShipping = sFID =>
            {
                try
                {
                    LogManager.GetLogger().TPLWrite("开始执行生成第三方仓储销售出库单");
                    KISOpAdapter.K3MWebOrder order = new KISOpAdapter.K3MWebOrder();
                    string sErrMsg = order.WebTplDelivery(MidData.PropString, sFID);
                    if (!string.IsNullOrEmpty(sErrMsg))
                    {
                        LogManager.GetLogger().TPLWrite("异步生成第三方仓储销售出库单出错：" + sErrMsg);
                    }
                    else
                    {
                        LogManager.GetLogger().TPLWrite("执行生成第三方仓储销售出库单完成");
                    }
                }
                catch (Exception ex)
                {
                    LogManager.GetLogger().TPLWrite("异步生成第三方仓储销售出库单异常：" + ex.ToString());
                }
            };
            // Same pattern for uploading one order's shipping status, again with a new K3MWebOrder
            // per call.
            Action<string> cUploadStatus = sFID =>
            {
                try
                {
                    LogManager.GetLogger().TPLWrite("开始执行上传发货状态");
                    KISOpAdapter.K3MWebOrder order = new KISOpAdapter.K3MWebOrder();
                    string sErrMsg = order.SyncUploadStatus(MidData.PropString, sFID);
                    if (!string.IsNullOrEmpty(sErrMsg))
                    {
                        LogManager.GetLogger().TPLWrite("异步上传发货状态出错：" + sErrMsg);
                    }
                    else
                    {
                        LogManager.GetLogger().TPLWrite("执行上传发货状态完成");
                    }
                }
                catch (Exception ex)
                {
                    LogManager.GetLogger().TPLWrite("异步上传发货状态异常：" + ex.ToString());
                }
            };
            // The dispatcher decides when each callback runs. This sales query always passes true
            // as the last argument.
            dispatcher.SailOrderQuery(task, tplInfo, lstWebtplInfo, cShipping, cUploadStatus, true);
        }

        /// <summary>
        /// 取消销售订单
        /// </summary>
        /// <param name="strOrders">订单内码</param>
        /// <param name="tplType">物流类型</param>
        public static string TPLSailOrderCancel(string strOrders, int tplType)
        {
            // Times the whole run; the finally block logs whole seconds because
            // ElapsedMilliseconds is divided as an integer, so 2999 ms logs as 2.
            Stopwatch s = new Stopwatch();
            s.Start();
            string strMsgTotal = string.Empty;
            // There is no catch here, so an exception from the DAL or dispatcher leaves the method
            // after the finally block logs the elapsed time, and the caller gets no message
            // string.
            try
            {
                LogManager.GetLogger().TPLWrite("开始执行取消销售订单操作");
                var TPLOrderDispatcher = new TPLOrdersDispatcher();
                TaskInfo task = new TaskInfo() { TaskPara = strOrders };
                // Loads all warehouse configurations once; each order is then matched against them
                // by type and warehouse ID.
                List<WebTPLInfo> tplInfos = TPLDAL.GetWebTplToStorages();
                // The orders to cancel are looked up from the IDs carried in task.TaskPara.
                DataTable dtOrder = TPLDAL.GetWaitUploadOrders(null, task);
                foreach (DataRow drUploadOrder in dtOrder.Rows)
                {
                    string strMsg = string.Empty;
                    // A temporary WebTPLInfo carrying only the type is passed to the entry query;
                    // the first entry row's FWebtplID then decides which warehouse receives the
                    // cancel.
                    DataTable dtOrderEntry = TPLDAL.GetOrderEntry(new WebTPLInfo { FWebtplType = (TPLType)tplType }, task, drUploadOrder["FID"].ToString());
                    // An order without entries adds its unique code plus the not-found text to the
                    // result and is skipped.
                    if (dtOrderEntry == null || dtOrderEntry.Rows.Count == 0)
                    {
                        strMsg = drUploadOrder["FUniqueCode"].ToString() + "表体未找到!";
                        strMsgTotal += strMsg;
                        LogManager.GetLogger().TPLWrite(strMsg);
                        continue;
                    }
                    string webtplid = dtOrderEntry.Rows[0]["FWebtplID"].ToString();
                    WebTPLInfo webtplinfo = tplInfos.FirstOrDefault(a => (int)a.FWebtplType == tplType && a.FWebtplID == webtplid);
                    // The unmatched-warehouse message goes into the result but, unlike the
                    // missing-entry case, is not written to the log.
                    if (webtplinfo == null)
                    {
                        strMsg = string.Format("仓库代码{0}未找到!", webtplid);
                        strMsgTotal += strMsg;
                        continue;
                    }
                    // The dispatcher sets strMsg; per-order messages are concatenated with no
                    // separator into the returned string.
                    TPLOrderDispatcher.SailOrderCancel(task, drUploadOrder["FUniqueCode"].ToString(), webtplinfo, out strMsg);
                    strMsgTotal += strMsg;
                }
            }
            finally
            {
                s.Stop();
                LogManager.GetLogger().TPLWrite(string.Format("执行取消销售订单任务结束 s:{0}", s.ElapsedMilliseconds / 1000));
            }
            return strMsgTotal;
        }

        /// <summary>
        /// 定时取消销售订单
        /// </summary>
        /// <param name="task">任务信息</param>
        /// <param name="tplInfo">物流窗口信息</param>
        public static void TPLTimerSailOrderCancel(TaskInfo task, WebTPLInfo tplInfo, List<WebTPLInfo> lstWebtplInfo)
        {
            LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.NORMAL, string.Empty, "开始定时检申请退款单取消发货任务");
            // Builds a key of the type's text, a dot and the warehouse ID, which selects this
            // warehouse's orders with pending refund requests.
            string storageType = tplInfo.FWebtplType.ToString() + "." + tplInfo.FWebtplID;
            LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.NORMAL, string.Empty, "获取申请退款单待取消发货任务据");
            DataTable dt = TPLDAL.GetWaitApplyRefundSailOrders(storageType);
            if (dt == null || dt.Rows.Count == 0)
            {
                LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.NORMAL, string.Empty, "没有需要申请退款单待取消发货任务据!");
                return;
            }
            else
            {
                List<string> lstIds = new List<string>();
                foreach (DataRow dr in dt.Rows)
                {
                    // Rows flagged CheckRefund "1" are cancelled only when FTransactionStatus is
                    // neither of the two listed codes; unflagged rows are always cancelled.
                    if (dr["CheckRefund"].ToString() == "1")
                    {
                        if (dr["FTransactionStatus"].ToString() != "38193"
                            && dr["FTransactionStatus"].ToString() != "38194")
                        {
                            lstIds.Add(dr["FID"].ToString());
                        }
                    }
                    else
                    {
                        lstIds.Add(dr["FID"].ToString());
                    }
                }
                // If every row was filtered out, no cancel is issued.
                if (lstIds.Count > 0)
                {
                    string ids = string.Join(",", lstIds);
                    // The type is passed as its integer value because TPLSailOrderCancel compares
                    // it against each configuration's type cast to int.
                    TPLSailOrderCancel(ids, Convert.ToInt32(tplInfo.FWebtplType));
                }
            }
        }

        /// <summary>
        /// 上传采购订单
        /// </summary>
        /// <param name="task">任务信息</param>
        /// <param name="tplInfo">物流窗口信息</param>
        public static void UploadPurchaseOrder(TaskInfo task, WebTPLInfo tplInfo)
        {
            LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.NORMAL, string.Empty, "开始上传采购订单");
            TPLOrdersDispatcher dispatcher = new TPLOrdersDispatcher();
            // The dispatcher chooses which purchase orders to upload from task and tplInfo.
            dispatcher.PurchaseOrderUpload(task, tplInfo);
        }

        /// <summary>
        /// 查询采购入库单
        /// </summary>
        /// <param name="task"></param>
        /// <param name="tplInfo"></param>
        /// <param name="lstWebtplInfo"></param>
        public static void QueryPurchaseOrder(TaskInfo task, WebTPLInfo tplInfo, List<WebTPLInfo> lstWebtplInfo)
        {
            LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.NORMAL, string.Empty, "开始查询采购订单状态任务");
            TPLOrdersDispatcher dispatcher = new TPLOrdersDispatcher();
            // The manual query passes false; TimerQueryPurchaseOrder is identical except that it
            // passes true.
            dispatcher.PurchaseOrderQuery(task, tplInfo, lstWebtplInfo, false);
        }

        /// <summary>
        /// 查询采购入库单
        /// </summary>
        /// <param name="task"></param>
        /// <param name="tplInfo"></param>
        /// <param name="lstWebtplInfo"></param>
        public static void TimerQueryPurchaseOrder(TaskInfo task, WebTPLInfo tplInfo, List<WebTPLInfo> lstWebtplInfo)
        {
            LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.NORMAL, string.Empty, "开始定时查询采购订单状态任务");
            TPLOrdersDispatcher dispatcher = new TPLOrdersDispatcher();
            dispatcher.PurchaseOrderQuery(task, tplInfo, lstWebtplInfo, true);
        }

        /// <summary>
        ///取消采购订单
        /// </summary>
        /// <param name="strOrders">订单内码</param>
        /// <param name="tplType">物流类型</param>
        public static string TPLPurchaseOrderCancel(string strOrders, int tplType)
        {
            // Same timing and whole-second logging as the sales cancel, but here a catch logs the
            // exception message and the method still returns the messages gathered before the
            // exception.
            Stopwatch s = new Stopwatch();
            s.Start();
            string strMsgTotal = string.Empty;
            try
            {
                LogManager.GetLogger().TPLWrite("开始执行取消采购订单操作");
                var TPLOrderDispatcher = new TPLOrdersDispatcher();
                TaskInfo task = new TaskInfo() { TaskPara = strOrders };
                List<WebTPLInfo> tplInfos = TPLDAL.GetWebTplToStorages();
                DataTable dtOrder = TPLDAL.GetCancelPurchaseOrder(strOrders);
                foreach (DataRow drUploadOrder in dtOrder.Rows)
                {
                    string strMsg = string.Empty;
                    // The configuration is chosen by type alone, so every order uses the first
                    // configuration of that type regardless of warehouse; when none matches, null
                    // is passed on as is.
                    WebTPLInfo webtplinfo = tplInfos.FirstOrDefault(a => (int)a.FWebtplType == tplType);
                    TPLOrderDispatcher.PurchaseOrderCancel(task, drUploadOrder["FBillNo"].ToString(), webtplinfo, out strMsg);
                    strMsgTotal += strMsg;
                }
                // The combined messages are logged only when at least one was produced.
                if (strMsgTotal.Length > 0)
                {
                    LogManager.GetLogger().TPLWrite(string.Format("执行取消采购订单：{0}", strMsgTotal));
                }
            }
            catch (Exception ex)
            {
                LogManager.GetLogger().TPLWrite(string.Format("执行取消采购订单异常：{0}", ex.Message));
            }
            finally
            {
                s.Stop();
                LogManager.GetLogger().TPLWrite(string.Format("执行取消采购订单任务结束 s:{0}", s.ElapsedMilliseconds / 1000));
            }
            return strMsgTotal;
        }

        /// <summary>
        /// 实现第三方仓库退货入库单上传
        /// </summary>
        /// <param name="task"></param>
        /// <param name="tplInfo"></param>
        public static void UploadReturn(TaskInfo task, WebTPLInfo tplInfo)
        {
            LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.NORMAL, string.Empty, "开始上传退货入库单");
            TPLOrdersDispatcher dispatcher = new TPLOrdersDispatcher();
            // Which return receipts are sent is decided by the dispatcher from task and tplInfo.
            dispatcher.ReturnUpload(task, tplInfo);
        }

        /// <summary>
        /// 查询退货订单
        /// </summary>
        /// <param name="task"></param>
        /// <param name="tplInfo"></param>
        /// <param name="lstWebtplInfo"></param>
        public static void QueryReturn(TaskInfo task, WebTPLInfo tplInfo, List<WebTPLInfo> lstWebtplInfo)
        {
            LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.NORMAL, string.Empty, "开始查询退货入库单状态任务");
            TPLOrdersDispatcher dispatcher = new TPLOrdersDispatcher();
            // As with the purchase queries, the manual call passes false and TimerQueryReturn
            // passes true.
            dispatcher.ReturnQuery(task, tplInfo, lstWebtplInfo, false);
        }

        /// <summary>
        /// 定时查询退货入库单状态
        /// </summary>
        /// <param name="task"></param>
        /// <param name="tplInfo"></param>
        /// <param name="lstWebtplInfo"></param>
        public static void TimerQueryReturn(TaskInfo task, WebTPLInfo tplInfo, List<WebTPLInfo> lstWebtplInfo)
        {
            LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.NORMAL, string.Empty, "开始定时查询退货入库单状态任务");
            TPLOrdersDispatcher dispatcher = new TPLOrdersDispatcher();
            dispatcher.ReturnQuery(task, tplInfo, lstWebtplInfo, true);
        }

        /// <summary>
        /// 申请退货单到仓储申请取消退款
        /// </summary>
        /// <param name="strOrders">订单内码</param>
        public static string TPLReturnOrderCancel(string strOrders)
        {
            Stopwatch s = new Stopwatch();
            s.Start();
            string strMsgTotal = string.Empty;
            try
            {
                LogManager.GetLogger().TPLWrite("开始执行取消退货订单操作");
                var TPLOrderDispatcher = new TPLOrdersDispatcher();
                TaskInfo task = new TaskInfo() { TaskPara = strOrders };
                List<WebTPLInfo> tplInfos = TPLDAL.GetWebTplToStorages();
                // Unlike the sales cancel, each row supplies its own warehouse type and ID, so one
                // call can cancel returns across several warehouses.
                DataTable dtOrder = TPLDAL.GetCancelReturnOrder(strOrders);
                foreach (DataRow drUploadOrder in dtOrder.Rows)
                {
                    string strMsg = string.Empty;
                    // int.Parse throws on a non-numeric type, which ends the loop in the catch
                    // below; the messages gathered so far are still returned.
                    int tplType = int.Parse(drUploadOrder["FWebtplType"].ToString());
                    string webtplid = drUploadOrder["FWebtplID"].ToString();
                    WebTPLInfo webtplinfo = tplInfos.FirstOrDefault(a => (int)a.FWebtplType == tplType && a.FWebtplID == webtplid);
                    if (webtplinfo == null)
                    {
                        strMsg = string.Format("仓库代码{0}未找到!", webtplid);
                        strMsgTotal += strMsg;
                        continue;
                    }
                    // The whole row is handed over for the dispatcher to read from, and its
                    // message is appended with no separator.
                    TPLOrderDispatcher.ReturnOrderCancel(task, drUploadOrder,webtplinfo, out strMsg);
                    strMsgTotal += strMsg;
                }
                if (strMsgTotal.Length > 0)
                {
                    LogManager.GetLogger().TPLWrite(string.Format("执行取消退货订单：{0}", strMsgTotal));
                }
            }
            catch (Exception ex)
            {
                LogManager.GetLogger().TPLWrite(string.Format("执行取消退货订单异常：{0}", ex.Message));
            }
            finally
            {
                s.Stop();
                LogManager.GetLogger().TPLWrite(string.Format("执行取消退货订单任务结束 s:{0}", s.ElapsedMilliseconds / 1000));
            }
            return strMsgTotal;
        }
    }
}
