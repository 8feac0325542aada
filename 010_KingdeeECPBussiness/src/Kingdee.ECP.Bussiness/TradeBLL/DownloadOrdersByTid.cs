/*
 * Downloads a single order by platform order id, a report from a start date, or inbound shipment
 * statuses for one shop, and hands each result to a TradeSaveHelper built for the same task and
 * shop. Each download method checks in turn for a thrown exception, a null response and an error
 * response. On any of these it records the reason through FlowRecord and returns false; otherwise
 * it passes the data on and logs success. Trades go to BuildTradeSQL, LastSave calls the helper's
 * LastSaveTradeData, and DownNum reads its SaveNum.
 */
using System;
using System.Collections.Generic;
using Kingdee.ECP.KODataConverter;
using Kingdee.ECP.KOSDKFacade;
using Kingdee.ECP.Model;
using Kingdee.Order100.SDK.Enums;
using Kingdee.Order100.SDK.Model;
using Kingdee.Order100.SDK.Response;
using Kingdee.ECP.SDKInterface;
using Kingdee.ECP.SQLServerDAL;
using Kingdee.ECP.ILogger;
using Trade = Kingdee.ECP.Model.Trade;

namespace Kingdee.ECP.Bussiness.TradeBLL
{
    public class DownloadOrdersByTid
    {
        private readonly TaskInfo task;
        private readonly WebShopInfo shopInfo;
        private readonly TradeSaveHelper tradeSaveHelper;
        private readonly KOOrder downSDK;
        private readonly KOShop koShop;
        private readonly KOOrderConverter koOrderConverter;
        public List<Refund> refunds = new List<Refund>();

        public DownloadOrdersByTid(TaskInfo task, WebShopInfo shopInfo)
        {
            this.task = task;
            this.shopInfo = shopInfo;

            tradeSaveHelper = new TradeSaveHelper(this.task, this.shopInfo);
            downSDK = new KOOrder();
            koOrderConverter = new KOOrderConverter();
            koShop = new KOShop();
            // The shop connection is initialised once here, with the shop and true, and reused by
            // every download call.
            koShop.Init(this.shopInfo, true);
        }

        public void LastSave()
        {
            tradeSaveHelper.LastSaveTradeData();
        }

        /// <summary>
        /// 已添加的数量
        /// </summary>
        public int DownNum { get { return tradeSaveHelper.SaveNum; } }

        /// <summary>
        /// 根据原始订单号下载订单
        /// </summary>
        public bool DownTradeByTid(string tid, Dictionary<string, string> lstState)
        {
            // Only the SDK call is inside the try. Later steps such as DateTime.Parse on Modified
            // throw to the caller instead of being recorded.
            TradeResponse response = null;
            try
            {
                response = downSDK.DownLoadTradeByID(task, koShop, tid);
            }
            catch (Exception e)
            {
                tradeSaveHelper.FlowRecord(RecordType.Exception, "下载订单过程出错：" + e.ToString());
                return false;
            }

            if (response == null)
            {
                tradeSaveHelper.FlowRecord(RecordType.Exception, "下载订单出错，服务器没有正常返回！");
                return false;
            }

            if (response.IsError)
            {
                string err = response.SubErrMsg + " " + response.ErrMsg;
                tradeSaveHelper.FlowRecord(RecordType.Exception, string.Format("下载交易信息出错:{0}", err));
                return false;
            }
            if (response.tradeReturn == null)
            {
                tradeSaveHelper.FlowRecord(RecordType.Exception, "网店没有记录返回，请确认订单号是否存在！");
                return false;
            }

            //下载所有，那么就不用验证状态了。
            if (!lstState.ContainsKey("TRADE_ALL"))
            {
                // Unless lstState has the key TRADE_ALL, the trade's status must be one of its
                // keys. For example, with lstState holding only key X, a trade whose status is Y
                // or empty is logged and false is returned.
                if (String.IsNullOrEmpty(response.tradeReturn.Status) || !lstState.ContainsKey(response.tradeReturn.Status))
                {
                    tradeSaveHelper.FlowRecord(RecordType.Exception, string.Format("订单状态不符合下载参数设置，取消保存订单,tid:{0}" + " Status:{1}", tid.ToString(), response.tradeReturn.Status));
                    return false;
                }
            }

            //是否存在
            int tid_int = Math.Abs(CommDAL.SaveStatusOrNotToSave(shopInfo, response.tradeReturn.Tid.ToString(), DateTime.Parse(response.tradeReturn.Modified)));

            //如果状态为已付款则需要更新服务费，如果状态已更新，则不做任何操作  "IsUpdateAmount"
            bool isWantUpdateAmount = CommDAL.IsUpdateAmount(shopInfo, response.tradeReturn.Tid.ToString(), DateTime.Parse(response.tradeReturn.Modified));

            // The absolute value of SaveStatusOrNotToSave's result decides insert versus update. 0
            // marks a new trade, and it is also passed to the converter. A result of 57 or -57
            // both become Id 57, so the saved data updates that existing record.
            Trade trade = KOUtil.XMLToTrade(shopInfo, response.Body, tid_int == 0);
            trade.IsNewInsert = tid_int == 0;
            trade.IsUpdateAmount = isWantUpdateAmount;//是否需要更新服务费
            if (tid_int > 0)
                trade.Id = tid_int;
            List<Trade> lstTrade = new List<Trade>();
            lstTrade.Add(trade);
            // The single trade goes to BuildTradeSQL as a one-item list, and DownNum reflects the
            // helper's saved count afterwards.
            tradeSaveHelper.BuildTradeSQL(lstTrade);

            tradeSaveHelper.LoggerWrite("成功下载交易信息:" + tid.ToString(), tid.ToString());
            return true;
        }

        /// <summary>
        /// 下载报表信息
        /// </summary>
        public bool DownReportByStartDate(string reportType, string startDate)
        {
            GenerateReportResponse response = null;

            try
            {
                response = downSDK.DownReportByStartDate(task, koShop, reportType, startDate);
            }
            catch (Exception e)
            {
                tradeSaveHelper.FlowRecord(RecordType.Exception, "下载报表过程出错：" + e.ToString());
                return false;
            }

            if (response == null)
            {
                tradeSaveHelper.FlowRecord(RecordType.Exception, "下载报表出错，服务器没有正常返回！");
                return false;
            }

            if (response.IsError)
            {
                string err = response.SubErrMsg + " " + response.ErrMsg;
                tradeSaveHelper.FlowRecord(RecordType.Exception, string.Format("下载报表信息出错:{0}", err));
                return false;
            }

            // The report is saved with the marketplace id and start date taken from the response.
            // The startDate argument appears only in the success log.
            tradeSaveHelper.BuildReportSql(response.MarketPlaceId, response.StartDate, reportType, response.Content);

            tradeSaveHelper.LoggerWrite("成功下载报表信息:" + startDate, startDate);
            return true;
        }

        /// <summary>
        /// 下载调拨单信息并更新状态
        /// </summary>
        public bool DownUpdateShipment(string statusList, string shipmentIdList)
        {
            ListInboundShipmentResponse response = null;

            try
            {
                response = downSDK.DownShipmentStatus(task, koShop, statusList, shipmentIdList);
            }
            catch (Exception e)
            {
                tradeSaveHelper.FlowRecord(RecordType.Exception, "下载调拨单状态出错：" + e.ToString());
                return false;
            }

            if (response == null)
            {
                tradeSaveHelper.FlowRecord(RecordType.Exception, "下载调拨单状态出错，服务器没有正常返回！");
                return false;
            }

            if (response.IsError)
            {
                string err = response.SubErrMsg + " " + response.ErrMsg;
                tradeSaveHelper.FlowRecord(RecordType.Exception, string.Format("下载调拨单状态出错:{0}", err));
                return false;
            }

            // Each returned shipment's status is written through the helper one at a time. The
            // success log lists the requested shipmentIdList rather than the ids that came back.
            foreach (ListShipment model in response.ListShipments)
            {
                tradeSaveHelper.DownShipmentStatus(model.ShipmentId, model.ShipmentStatus);
            }

            tradeSaveHelper.LoggerWrite("成功更新调拨单状态:" + shipmentIdList, shipmentIdList);
            return true;
        }
    }
}
