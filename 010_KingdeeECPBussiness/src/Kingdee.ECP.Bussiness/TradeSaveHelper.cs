/*
 * Wraps one shop's download task. Converted orders are buffered in a TradeSetRowData table and
 * written by LastSaveTradeData, which callers must invoke after the last ConvertToERP or
 * BuildTradeSQL so no buffered orders are left. The converter gets callbacks that ask the database
 * whether each order must be saved and whether its amount may be updated. The class also writes
 * report and shipment rows directly with SQL and offers logging and timing shortcuts bound to the
 * same task and shop.
 */
using System;
using System.Collections.Generic;
using Kingdee.ECP.Bussiness.TradeBLL;
using Kingdee.ECP.ILogger;
using Kingdee.ECP.KODataConverter;
using Kingdee.ECP.LogFactory;
using Kingdee.ECP.Model;
using Kingdee.ECP.SQLServerDAL;
using Kingdee.Order100.SDK.Response;
using Trade = Kingdee.ECP.Model.Trade;

namespace Kingdee.ECP.Bussiness
{
    /// <summary>
    /// 订单保存助手：把下载的订单转换后放入内存表（TradeSetRowData），最后统一保存，并记录下载流水
    /// </summary>
    public class TradeSaveHelper
    {
        private readonly TaskInfo task;
        private readonly WebShopInfo shopInfo;
        private readonly TradeSetRowData rowData;
        private readonly KOOrderConverter converter = new KOOrderConverter();
        private readonly StopWatchTime watch = new StopWatchTime();
        /// <summary>
        /// Counts only the failures caught in LastSaveTradeData.
        /// </summary>
        private int saveErrorNum;

        public TradeSaveHelper(TaskInfo task, WebShopInfo shopInfo)
        {
            this.task = task;
            this.shopInfo = shopInfo;
            // rowData owns the buffered orders and the saved count that SaveNum reports.
            this.rowData = new TradeSetRowData(shopInfo, task);
        }

        /// <summary>
        /// 按时间段下载（时间段、时间类型和是否合并由调用方的合并订单使用）
        /// </summary>
        public TradeSaveHelper(TaskInfo task, WebShopInfo shopInfo, DateTime startTime, DateTime endTime, int dateType, bool isMerge)
            : this(task, shopInfo)
        {
        }

        /// <summary>
        /// 已经保存成功的记录数
        /// </summary>
        public int SaveNum { get { return rowData.GetSaveNum; } }

        /// <summary>
        /// 保存出错的记录数
        /// </summary>
        public int SaveErrorNum { get { return saveErrorNum; } }

        /// <summary>
        /// 将下载的订单转为ERP订单（不需保存的和状态不符的订单被过滤）
        /// </summary>
        public void ConvertToERP(TradesSoldGetResponse response, List<string> strState)
        {
            // The converter calls these lambdas per order: the first decides from tid and modified
            // time whether the order is saved, and the second decides whether its amount may be
            // updated as of now.
            List<Trade> trades = converter.ConvertWebOrderSummaryList(task, shopInfo, response, strState,
                (tid, modified) => CommDAL.SaveStatusOrNotToSave(shopInfo, tid, modified),
                tid => CommDAL.IsUpdateAmount(shopInfo, tid, DateTime.Now));
            BuildTradeSQL(trades);
        }

        /// <summary>
        /// 将订单放入内存表
        /// </summary>
        public void BuildTradeSQL(List<Trade> trades)
        {
            if (trades != null && trades.Count > 0)
                rowData.SaveMemerydatatable(trades);
        }

        /// <summary>
        /// 保存内存表中剩余的订单
        /// </summary>
        public void LastSaveTradeData()
        {
            try
            {
                rowData.FinalSave();
            }
            catch (Exception ex)
            {
                // A failed final save is counted once and written to the flow record, and the
                // exception is not rethrown.
                saveErrorNum++;
                FlowRecord(RecordType.Exception, "数据保存出错：" + ex.Message);
            }
        }

        /// <summary>
        /// 保存报表数据（IC_WebReport）
        /// </summary>
        public void BuildReportSql(string marketPlaceId, string startDate, string reportType, string content)
        {
            // Delete then insert means the report row replaces any earlier one for the same shop,
            // report type and start date; every value passes through Sql first.
            MidData.ExecuteSql(string.Format("DELETE FROM IC_WebReport WHERE FWebshopID='{0}' AND FReportType='{1}' AND FStartDate='{2}'\r\nINSERT INTO IC_WebReport(FWebshopID,FMarketPlaceId,FReportType,FStartDate,FContent) VALUES('{0}','{3}','{1}','{2}','{4}')",
                Sql(shopInfo.WebshopID), Sql(reportType), Sql(startDate), Sql(marketPlaceId), Sql(content)));
        }

        /// <summary>
        /// 更新调拨单状态（IC_WebShipment）
        /// </summary>
        public void DownShipmentStatus(string shipmentId, string status)
        {
            MidData.ExecuteSql(string.Format("UPDATE IC_WebShipment SET FShipmentStatus='{0}' WHERE FWebshopID='{1}' AND FShipmentID='{2}'", Sql(status), Sql(shopInfo.WebshopID), Sql(shipmentId)));
        }

        public void FlowRecord(RecordType recordType, string msg)
        {
            LogManager.GetLogger().FlowRecord(task, shopInfo, recordType, string.Empty, msg);
        }

        public void LoggerWrite(string msg, string key)
        {
            LogManager.GetLogger().Write(task, shopInfo, msg, key);
        }

        public void StartTime() { watch.StartTime(); }

        /// <summary>
        /// Passes the current saved count so each timing is tied to the records saved so far.
        /// </summary>
        public void StopRecord(string funName) { watch.StopRecord(funName, SaveNum, shopInfo); }

        public void OutPutTime(int sumNum) { watch.OutPutTime(shopInfo, sumNum); }

        private static string Sql(string value)
        {
            // Doubles single quotes for use inside a quoted SQL literal, e.g. O'Neil becomes
            // O''Neil; null becomes an empty string.
            return value == null ? string.Empty : value.Replace("'", "''");
        }
    }
}
