/*
 * Starts a download of transfer-order shipment status for one shop. The one-argument overload
 * reads a start and end value from task.TaskPara, and the other overload reloads cached data and
 * calls DownloadOrdersByTid.DownUpdateShipment with the first two values, logging start,
 * completion or error, and end.
 */
using Kingdee.ECP.LogFactory;
using Kingdee.ECP.Model;
using Kingdee.ECP.Resources;
using Kingdee.ECP.SQLServerDAL;
using Kingdee.ECP.Bussiness.TradeBLL;
using System;

namespace Kingdee.ECP.Bussiness
{
    /// <summary>
    /// 更新调拨单物流状态
    /// </summary>
    public class UpdateShipmentStatus
    {
        /// <param name="task">TaskPara：[0]:开始时间 [1]：结束时间</param>
        public static void UpdateShipment(TaskInfo task, WebShopInfo shopInfo)
        {
            // Splits on both the ASCII comma and the full-width comma, so "a，b" gives ["a", "b"].
            var lists = task.TaskPara.Split(new char[] { ',', '，' });
            UpdateShipment(task, shopInfo, lists);
        }
        public static void UpdateShipment(TaskInfo task, WebShopInfo shopInfo, string[] lists)
        {

            LogFactory.LogManager.GetLogger().FlowRecord(task, shopInfo, ILogger.RecordType.Flow, string.Empty, "启动下载调拨单状态");


            // These reset and reload steps run outside the try, so a failure here reaches the
            // caller instead of being logged.
            Config.FirstFID = 0;
            DataBuffer.GetEmpData(true);
            DataBuffer.GetSynchSettingData(shopInfo.WebshopID, true);
            DownloadOrdersByTid by = new DownloadOrdersByTid(task, shopInfo);
            try
            {

                LogFactory.LogManager.GetLogger().FlowRecord(task, shopInfo, ILogger.RecordType.Flow, string.Empty, "开始：" + lists[1]);
                by.DownUpdateShipment(lists[0], lists[1]);
                LogFactory.LogManager.GetLogger().FlowRecord(task, shopInfo, ILogger.RecordType.Flow, string.Empty, "完成下载：" + lists[1]);

            }
            catch (Exception ex)
            {
                // A list with fewer than two values throws inside the try, so it is logged here as
                // well; the closing log line is always written.
                LogFactory.LogManager.GetLogger().FlowRecord(task, shopInfo, ILogger.RecordType.Flow, string.Empty, "下载调拨单状态出错：" + ex.Message);
            }
            LogFactory.LogManager.GetLogger().FlowRecord(task, shopInfo, ILogger.RecordType.Flow, string.Empty, "结束更新调拨单状态");
        }
    }
}
