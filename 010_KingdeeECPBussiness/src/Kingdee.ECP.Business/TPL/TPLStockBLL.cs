/*
 * Runs stock-related jobs against third-party warehouses: inventory queries, upload and status
 * queries of inter-site transfer inbound orders, and upload, status query and cancellation of
 * offline stock-out documents. Most entry points write a TaskStart flow record and then hand the
 * work to a new TPLStockDispatcher. The two string-returning methods, UploadTransfer and
 * TPLStockOutCancel, work from an order string instead. They wrap it in an ad-hoc TaskInfo, look
 * up warehouse configuration through TPLDAL, time the run, and return the messages they
 * accumulate.
 */
#region

using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using Kingdee.ECP.DataDispatcher.TPL;
using Kingdee.ECP.LogFactory;
using Kingdee.ECP.Model;
using Kingdee.ECP.Resources;
using Kingdee.ECP.SQLServerDAL;

#endregion

namespace Kingdee.ECP.Bussiness.TPL
{
    public class TPLStockBLL : TPLBLL
    {
        private readonly TaskInfo task;
        private readonly WebTPLInfo webTPL;

        /// <summary>
        /// Stores the task and warehouse settings on the instance; the static methods below take
        /// these as arguments rather than reading the fields.
        /// </summary>
        public TPLStockBLL(TaskInfo task, WebTPLInfo tplInfo)
        {
            this.task = task;
            this.webTPL = tplInfo;
        }

        /// <summary>库存查询</summary>
        /// <param name="tplInfo">物流信息</param>
        public static Dictionary<int, StockElement> InventoryQuery(WebTPLInfo tplInfo)
        {
            // Unlike the task-based overload, this returns the dispatcher's result directly and
            // writes no flow record.
            TPLStockDispatcher tPLStockDispatcher = new TPLStockDispatcher();
            return tPLStockDispatcher.InventoryQuery(tplInfo);
        }

        /// <summary>执行查询库存任务</summary>
        /// <param name="task">任务信息</param>
        /// <param name="tplInfo">物流信息</param>
        public static void InventoryQuery(TaskInfo task, WebTPLInfo tplInfo)
        {
            LogManager.GetLogger().FlowTPLRecord(task, tplInfo, ILogger.RecordType.TaskStart, string.Empty, "开始查询第三方仓储即时库存");
            TPLStockDispatcher tPLStockDispatcher = new TPLStockDispatcher();
            tPLStockDispatcher.InventoryQuery(task, tplInfo);
        }

        /// <summary>
        /// Makes the same dispatcher call as InventoryQuery(task, tplInfo); only the logged start
        /// message differs.
        /// </summary>
        public static void TimerInventoryQuery(TaskInfo task, WebTPLInfo tplInfo)
        {
            LogManager.GetLogger().FlowTPLRecord(task, tplInfo, ILogger.RecordType.TaskStart, string.Empty, "开始定时查询第三方仓储即时库存");
            TPLStockDispatcher tPLStockDispatcher = new TPLStockDispatcher();
            tPLStockDispatcher.InventoryQuery(task, tplInfo);
        }

        public static void TimerInventoryPageQuery(TaskInfo task, WebTPLInfo tplInfo)
        {
            LogManager.GetLogger().FlowTPLRecord(task, tplInfo, ILogger.RecordType.TaskStart, string.Empty, "开始定时分页查询第三方仓储即时库存");
            TPLStockDispatcher tPLStockDispatcher = new TPLStockDispatcher();
            // Uses the dispatcher's paged inventory query instead of the single-call one.
            tPLStockDispatcher.InventoryPageQuery(task, tplInfo);
        }

        /// <summary>上传异地调拨单</summary>
        /// <param name="strOrders"></param>
        /// <param name="tplType"></param>
        public static string UploadTransfer(string strOrders, int tplType)
        {
            // Times the whole upload so the finally block can log the duration even when an
            // exception is thrown.
            Stopwatch sw = new Stopwatch();
            sw.Start();

            string strMessage = string.Empty;
            try
            {
                LogManager.GetLogger().TPLWrite("开始上传异地调拨入库单");

                TPLStockDispatcher tPLStock = new TPLStockDispatcher();
                // The order string reaches the DAL queries and the dispatcher only through
                // TaskPara of this locally built task.
                TaskInfo task = new TaskInfo() { TaskPara = strOrders };
                // Warehouse configurations are loaded once and searched in memory for every entry
                // row.
                List<WebTPLInfo> lstWebtpl = TPLDAL.GetWebTplToStorages();
                DataTable dtUploadOrders = TPLDAL.GetWaitUploadTransfer(null, task);
                LogManager.GetLogger().TPLWrite(string.Format("预计上传{0}个异地调拨入库单", dtUploadOrders.Rows.Count));
                foreach (DataRow drOrder in dtUploadOrders.Rows)
                {
                    string msg = string.Empty;
                    DataTable drInfo = TPLDAL.GetTransferEntry(null, task, drOrder["FInterID"].ToString());
                    // An order without entry rows is reported in the returned message and skipped,
                    // without stopping the remaining orders.
                    if (drInfo == null || drInfo.Rows.Count == 0)
                    {
                        msg = string.Format("{0}表体未找到!|", drOrder["FBillNo"].ToString());
                        strMessage += msg;
                        LogManager.GetLogger().TPLWrite(msg);
                        continue;
                    }
                    // Every entry row must map to a warehouse of the requested type; any unmatched
                    // row blocks the whole order.
                    bool canExec = true;
                    WebTPLInfo webtpl = null;
                    foreach (DataRow dr in drInfo.Rows)
                    {
                        string strWebtplID = dr["FWebtplID"].ToString();
                        // A match needs both the warehouse type (enum cast to int) and the row's
                        // FWebtplID.
                        webtpl = lstWebtpl.FirstOrDefault(a => (int)a.FWebtplType == tplType && a.FWebtplID == strWebtplID);
                        if (webtpl == null)
                        {
                            // Placeholders are out of order: the text reads bill number, row
                            // index, warehouse code, then the TPLType name.
                            msg = string.Format("异地调拨单[{1}]第{2}行仓库代码{0}找不到对应的第三方仓储[{3}]仓库!|", strWebtplID, drOrder["FBillNo"].ToString(), dr["FIndex"].ToString(), ((TPLType)tplType).ToString());
                            strMessage += msg;
                            canExec = false;
                        }
                    }
                    if (canExec == false)
                    {
                        continue;
                    }
                    // webtpl is whichever configuration matched the last entry row, so a
                    // multi-warehouse order is sent with that one.
                    tPLStock.TransferUpload(task, webtpl, drOrder, drInfo);
                }
            }
            catch (System.Exception ex)
            {
                // Any exception replaces the messages gathered so far with the exception text
                // alone.
                strMessage = ex.Message;
            }
            finally
            {
                sw.Stop();
                // Integer division truncates to whole seconds, e.g. 2500 ms logs as 2.
                LogManager.GetLogger().TPLWrite(string.Format("执行上传异地调拨单任务结束 s:{0}", (sw.ElapsedMilliseconds / 1000)));
            }
            return strMessage;
        }

        /// <summary>查询异地调拨单状态 WS函数 N分钟一次</summary>
        /// <param name="task"></param>
        /// <param name="tplInfo"></param>
        /// <param name="lstWebtplInfo"></param>
        public static void QueryTransfer(TaskInfo task, WebTPLInfo tplInfo, List<WebTPLInfo> lstWebtplInfo)
        {
            LogManager.GetLogger().FlowTPLRecord(task, tplInfo, ILogger.RecordType.TaskStart, string.Empty, "开始查询异地调拨入库单状态任务");
            TPLStockDispatcher tPLStockDispatcher = new TPLStockDispatcher();
            // false here and true in TimerQueryTransfer is the only difference in the dispatcher
            // call between the two.
            tPLStockDispatcher.TransferQuery(task, tplInfo, lstWebtplInfo, false);
        }

        /// <summary>查询异地调拨单状态 DB函数 每3秒一次</summary>
        /// <param name="task"></param>
        /// <param name="tplInfo"></param>
        /// <param name="lstWebtplInfo"></param>
        public static void TimerQueryTransfer(TaskInfo task, WebTPLInfo tplInfo, List<WebTPLInfo> lstWebtplInfo)
        {
            LogManager.GetLogger().FlowTPLRecord(task, tplInfo, ILogger.RecordType.TaskStart, string.Empty, "开始定时查询异地调拨入库单状态任务");
            TPLStockDispatcher tPLStockDispatcher = new TPLStockDispatcher();
            tPLStockDispatcher.TransferQuery(task, tplInfo, lstWebtplInfo, true);
        }

        /// <summary>上传线下出库单任务</summary>
        /// <param name="task">任务信息</param>
        /// <param name="tplInfo">物流信息</param>
        public static void UploadStockOut(TaskInfo task, WebTPLInfo tplInfo)
        {
            LogManager.GetLogger().FlowTPLRecord(task, tplInfo, ILogger.RecordType.TaskStart, string.Empty, "开始上传线下出库类单据");
            TPLStockDispatcher tPLStockDispatcher = new TPLStockDispatcher();
            // Upload runs entirely in the dispatcher; this method only logs the start.
            tPLStockDispatcher.StockOutUpload(task, tplInfo);
        }

        /// <summary>查询线下出库类单据状态 WS N分钟一次</summary>
        /// <param name="task"></param>
        /// <param name="tplInfo"></param>
        /// <param name="lstWebtplInfo"></param>
        public static void QueryStockOut(TaskInfo task, WebTPLInfo tplInfo, List<WebTPLInfo> lstWebtplInfo)
        {
            LogManager.GetLogger().FlowTPLRecord(task, tplInfo, ILogger.RecordType.TaskStart, string.Empty, "开始查询线下出库类单据状态任务");
            TPLStockDispatcher tPLStockDispatcher = new TPLStockDispatcher();
            // Passes false; TimerQueryStockOut passes true to the same StockOutQuery call.
            tPLStockDispatcher.StockOutQuery(task, tplInfo, lstWebtplInfo, false);
        }
        /// <summary>查询线下出库类单据状态 DB 每3秒一次</summary>
        /// <param name="task"></param>
        /// <param name="tplInfo"></param>
        /// <param name="lstWebtplInfo"></param>
        public static void TimerQueryStockOut(TaskInfo task, WebTPLInfo tplInfo, List<WebTPLInfo> lstWebtplInfo)
        {
            LogManager.GetLogger().FlowTPLRecord(task, tplInfo, ILogger.RecordType.TaskStart, string.Empty, "开始定时查询线下出库类单据状态任务");
            TPLStockDispatcher tPLStockDispatcher = new TPLStockDispatcher();
            tPLStockDispatcher.StockOutQuery(task, tplInfo, lstWebtplInfo, true);
        }


        /// <summary>取消线下出库类单据</summary>
        /// <param name="strOrders">取消单据编号</param>
        /// <param name="tplType">仓储类型</param>
        public static string TPLStockOutCancel(string strOrders, int tplType)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();

            string strMessage = string.Empty;
            try
            {
                LogManager.GetLogger().TPLWrite("开始执行取消线下出库类单据操作");

                TPLStockDispatcher tpl = new TPLStockDispatcher();
                TaskInfo task = new TaskInfo() { TaskPara = strOrders };
                List<WebTPLInfo> lstWebtpl = TPLDAL.GetWebTplToStorages();
                //找到要执行单据
                DataTable dtCancelOrders = TPLDAL.GetCancelStockOut(strOrders);
                foreach (DataRow drOrder in dtCancelOrders.Rows)
                {
                    string strOrder = string.Empty;
                    // The configuration is chosen by type alone, so every order gets the first
                    // matching one, or null if none matches.
                    WebTPLInfo webtpl = lstWebtpl.FirstOrDefault(a => (int)a.FWebtplType == tplType);
                    // The dispatcher reports each order's outcome through the out string, which is
                    // concatenated in order.
                    tpl.StockOutCancel(task, drOrder["FBillNo"].ToString(), webtpl, out strOrder);
                    strMessage += strOrder;
                }
                // Nothing is logged when every dispatcher call returned an empty message.
                if (strMessage.Length > 0)
                {
                    LogManager.GetLogger().TPLWrite(string.Format("执行取消线下出库类单据：{0}", strMessage));
                }
            }
            catch (System.Exception ex)
            {
                // Unlike UploadTransfer, the exception is only logged, and messages gathered
                // before it are still returned.
                LogManager.GetLogger().TPLWrite(string.Format("执行取消线下出库类单据异常：{0}", ex.Message));
            }
            finally
            {
                sw.Stop();
                LogManager.GetLogger().TPLWrite(string.Format("执行取消线下出库类单据任务结束 s:{0}", (sw.ElapsedMilliseconds / 1000)));
            }
            return strMessage;
        }
    }
}
