/*
 * Runs a report download for one shop over a range given in TaskPara. The one-argument overload
 * splits TaskPara on ASCII or full-width commas and passes the parts to the second overload. That
 * overload resets Config.FirstFID, reloads the DataBuffer employee and shop sync data, and then
 * calls DownReportByStartDate on a DownloadOrdersByTid instance.
 */
using Kingdee.ECP.Model;
using Kingdee.ECP.SQLServerDAL;
using System;
using Kingdee.ECP.DataDispatcher;
using Kingdee.ECP.LogFactory;
using Kingdee.ECP.Resources;
using System.Runtime.Serialization.Json;
using Newtonsoft.Json;

namespace Kingdee.ECP.Bussiness
{
    public class GenReportDataBLL
    {
        /// <summary>
        /// 生成ADS订单数据
        /// </summary>
        /// <param name="task"></param>
        /// <param name="shopInfo"></param>
        public static void DealAndGenADSData(TaskInfo task, WebShopInfo shopInfo)
        {
            // TaskPara must be non-null here; a null value throws before any logging, unlike
            // failures inside the try block of the other overload.
            string[] startdate = task.TaskPara.Split(new char[] { ',', '，' });
            DealAndGenADSData(task, shopInfo, startdate);
        }

        public static void DealAndGenADSData(TaskInfo task, WebShopInfo shopInfo, string[] startdate)
        {
            //下载淘宝报表
            LogManager.GetLogger().FlowRecord(task, shopInfo, Kingdee.ECP.ILogger.RecordType.Plugin, string.Empty, "启动下载广告报表数据");

            // FirstFID and the DataBuffer loads are reached through type names, so they are shared
            // settings rather than per-call ones. They are reset on every call before the
            // downloader is created.
            Config.FirstFID = 0;//第一次下载订单期初fid设置为0
            DataBuffer.GetEmpData(true);
            DataBuffer.GetSynchSettingData(shopInfo.WebshopID, true);//读取该网店的全局设置信息
            var downOrder = new TradeBLL.DownloadOrdersByTid(task, shopInfo);

            // Errors inside the download are logged and swallowed, so the caller sees a normal
            // return and the final log line always runs. This includes an IndexOutOfRangeException
            // when startdate has fewer than two entries.
            try
            {
                LogManager.GetLogger().FlowRecord(task, shopInfo, Kingdee.ECP.ILogger.RecordType.Plugin, string.Empty, "开始：" + startdate[1]);
                downOrder.DownReportByStartDate(startdate[0], startdate[1]);
                LogManager.GetLogger().FlowRecord(task, shopInfo, Kingdee.ECP.ILogger.RecordType.Plugin, string.Empty, "完成下载：" + startdate[1]);
            }
            catch (Exception e)
            {
                LogManager.GetLogger().FlowRecord(task, shopInfo, Kingdee.ECP.ILogger.RecordType.Plugin, string.Empty, "下载指定报表任务出错：" + e.Message);
            }
            LogManager.GetLogger().FlowRecord(task, shopInfo, Kingdee.ECP.ILogger.RecordType.Plugin, string.Empty, "结束下载指定报表任务");
        }
    }
}
