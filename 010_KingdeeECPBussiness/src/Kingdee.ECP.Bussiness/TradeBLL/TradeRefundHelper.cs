/*
 * Downloads refunds for one shop page by page over the task's time window and stores each one:
 * first it updates the matching record with the status converted to its ERP value, then it saves
 * the refund. An error response ends the download with a flow-log entry, and an exception ends it
 * with an application-log entry.
 */
using System;
using System.Collections.Generic;
using Kingdee.ECP.ILogger;
using Kingdee.ECP.KOSDKFacade;
using Kingdee.ECP.LogFactory;
using Kingdee.ECP.Model;
using Kingdee.ECP.SQLServerDAL;
using Kingdee.Order100.SDK.Model;
using Kingdee.Order100.SDK.Response;

namespace Kingdee.ECP.Bussiness.TradeBLL
{
    /// <summary>
    /// 退款单下载与保存（任务4001：刷新退款，任务参数为“开始时间,结束时间”）
    /// </summary>
    public class TradeRefundHelper
    {
        public void DownRefunds(TaskInfo task, WebShopInfo shopInfo)
        {
            // TaskPara must be "start,end"; a missing part or a bad date throws here, before the
            // try block, so the exception reaches the caller.
            string[] timeArr = task.TaskPara.Split(',');
            DateTime startTime = Convert.ToDateTime(timeArr[0]);
            DateTime endTime = Convert.ToDateTime(timeArr[1]);
            int pageSize = CommDAL.GetPageSize(shopInfo);
            KOOrder downSDK = new KOOrder();
            try
            {
                int pageIndex = 1;
                while (true)
                {
                    RefundsGetResponse response = downSDK.GetRefunds(shopInfo, startTime, endTime, "", pageIndex, pageSize);
                    if (response.IsError)
                    {
                        LogManager.GetLogger().FlowRecord(task, shopInfo, RecordType.RunFlow, string.Empty, "下载退款出错：" + response.ErrMsg + response.SubErrMsg);
                        break;
                    }
                    SaveRefund(task, shopInfo, response.Refunds);
                    // Paging stops when the server reports no next page or a page comes back
                    // empty; pageIndex starts at 1.
                    if (!response.HasNext || response.Refunds == null || response.Refunds.Count < 1)
                        break;
                    pageIndex++;
                }
            }
            catch (Exception ex)
            {
                LogManager.GetLogger().Write(task, shopInfo, "定时下载退款出错：" + ex.Message, LogType.ApplicationError);
            }
        }

        public void SaveRefund(TaskInfo task, WebShopInfo shopInfo, List<Refund> refunds)
        {
            if (refunds == null)
                return;
            foreach (Refund refund in refunds)
            {
                // The record is updated first, with the status converted to its ERP value, and
                // then the refund itself is saved.
                CheckAddressRefund.UpdateRefund(refund, DownLoadDAL.ConvertRefundStatusToERP(refund.Status), shopInfo);
                CheckAddressRefund.SaveRefund(shopInfo, refund);
            }
        }
    }
}
