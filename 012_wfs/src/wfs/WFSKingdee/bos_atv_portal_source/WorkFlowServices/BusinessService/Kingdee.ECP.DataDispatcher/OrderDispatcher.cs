/*
 * Pushes shipment status for shop orders to the shop's SDK order operator and turns each reply
 * into status text. Single-order uploads, online and offline, log before and after the call. An
 * error reply then goes through CheckError, and anything else goes through SendStatus, which
 * builds update statements against IC_Web2ERPOrdersEntry and IC_Web2ERPOrders for the order or its
 * child orders. The resulting text lands in the caller's errorMsg. Batch uploads map each input
 * row to a per-order result dictionary through BatchCheckError.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdee.ECP.SDKInterface;
using Kingdee.ECP.DataConverterFactory;
using Kingdee.ECP.DataConverterInterface;
using Kingdee.ECP.Model;
using Kingdee.Order100.SDK.Response;
using Kingdee.Order100.SDK.Model;
using Kingdee.ECP.SQLServerDAL;
using Kingdee.ECP.Resources;
using Kingdee.ECP.ILogger;
using Kingdee.Order100.SDK;
using Trade = Kingdee.ECP.Model.Trade;

namespace Kingdee.ECP.DataDispatcher
{
    public class OrderDispatcher
    {
        #region 同步派发发订单发货状态
        /// <summary>
        /// Returns false only when no SDK shop resolves for shopInfo. Once the call is made it
        /// returns true, and the outcome is read from errorMsg instead.
        /// </summary>
        public bool ConvertUpdateWebOrderStatus(TaskInfo task, WebShopInfo shopInfo, string strOrderID, string strExpressCompanyID, string strExpressNo, bool isSplit, string childOrderIDs, ref string errorMsg)
        {
            IWebShop webshop = SDKDispatcher.GetWebShop(shopInfo);
            IDataConverter converter = DataConverterManager.GetDataConverter(shopInfo);
            if (webshop == null) return false;
            IOrderOperator oper = webshop.GetOrderOperator();
            IOrderConverter orderConvert = converter.GetOrderConverter();
            // Format argument {5} is the shop's AppKey, logged under the tonodeid label ahead of
            // the order fields.
            LogProxy.Logger().FlowRecord(task, shopInfo, RecordType.RUN, "", string.Format("开始上传SendOnline:tonodeid={5},strOrderID={0},strExpressCompanyID={1},strExpressNo={2},isSplit={3},childOrderIDs={4}", strOrderID, strExpressCompanyID, strExpressNo, isSplit, childOrderIDs, shopInfo.AppKey));
            object ksRs = oper.UpdateWebOrderStatus(task, webshop, strOrderID, strExpressCompanyID, strExpressNo, isSplit, childOrderIDs);
            // A reply of any other type becomes null here and takes the SendStatus branch with an
            // empty error text.
            KisResponse ksrs = ksRs as KisResponse;
            LogProxy.Logger().FlowRecord(task, shopInfo, RecordType.RUN, "", string.Format("接收上传SendOnline:Body={0}", ksrs != null ? ksrs.Body : null));
            if (ksrs != null && ksrs.IsError)
            {
                // An error reply yields ErrMsg and SubErrMsg joined by a space, without the OK:
                // prefix.
                errorMsg = CheckError(task, shopInfo, strOrderID, isSplit, childOrderIDs, ksrs);
            }
            else
            {
                // For a non-error or missing reply, errorMsg becomes "OK:" followed by the
                // generated update statements, which are built with status 1.
                errorMsg = SendStatus(task, strOrderID, isSplit, childOrderIDs, ksrs, 1);
            }
            if (errorMsg.StartsWith("OK:"))
            {
                LogProxy.Logger().FlowRecord(task, shopInfo, RecordType.RUN, "", string.Format("完成上传SendOnline:strOrderID={0},strExpressCompanyID={1},strExpressNo={2},isSplit={3},childOrderIDs={4},body={5}", strOrderID, strExpressCompanyID, strExpressNo, isSplit, childOrderIDs, ksrs != null ? ksrs.Body : null)); 
            }
            return true;
        }

        /// <summary>
        /// Follows the same flow as the online upload but calls the operator's offline status
        /// method and logs without the AppKey. Returns false only when no shop resolves.
        /// </summary>
        public bool UpdateWebOrderOfflineStatus(TaskInfo task, WebShopInfo shopInfo, string strOrderID, string strExpressCompanyID, string strExpressNo, bool isSplit, string childOrderIDs, ref string errorMsg)
        {
            IWebShop webshop = SDKDispatcher.GetWebShop(shopInfo);
            IDataConverter converter = DataConverterManager.GetDataConverter(shopInfo);
            if (webshop == null) return false;
            IOrderOperator oper = webshop.GetOrderOperator();
            IOrderConverter orderConvert = converter.GetOrderConverter();
            LogProxy.Logger().FlowRecord(task, shopInfo, RecordType.RUN, "", string.Format("开始上传SendOffline:strOrderID={0},strExpressCompanyID={1},strExpressNo={2},isSplit={3},childOrderIDs={4}", strOrderID, strExpressCompanyID, strExpressNo, isSplit, childOrderIDs));
            object ksRs = oper.UpdateWebOrderOfflineStatus(task, webshop, strOrderID, strExpressCompanyID, strExpressNo, isSplit, childOrderIDs);
            KisResponse ksrs = ksRs as KisResponse;
            LogProxy.Logger().FlowRecord(task, shopInfo, RecordType.RUN, "", string.Format("接收上传SendOffline:Body={0}", ksrs != null ? ksrs.Body : null));
            if (ksrs != null && ksrs.IsError)
            {
                errorMsg = CheckError(task, shopInfo, strOrderID, isSplit, childOrderIDs, ksrs);
            }
            else
            {
                errorMsg = SendStatus(task, strOrderID, isSplit, childOrderIDs, ksrs, 1);
            }
            if (errorMsg.StartsWith("OK:"))
            {
                LogProxy.Logger().FlowRecord(task, shopInfo, RecordType.RUN, "", string.Format("完成上传SendOffline:strOrderID={0},strExpressCompanyID={1},strExpressNo={2},isSplit={3},childOrderIDs={4},body={5}", strOrderID, strExpressCompanyID, strExpressNo, isSplit, childOrderIDs, ksrs != null ? ksrs.Body : null));
            }

            return true;
        }

        /// <summary>
        /// Returns false when no shop resolves or when data is null or empty. Every data row must
        /// carry a "tid" key, and rows the reply doesn't match must also carry "out_sid".
        /// </summary>
        public bool LogisticsBatchSendOrders(TaskInfo task, WebShopInfo shopinfo, List<Dictionary<string, string>> data, ref List<Dictionary<string, string>> dctMsg)
        {
            IWebShop webshop = SDKDispatcher.GetWebShop(shopinfo);
            if (webshop == null) return false;
            if (data == null || data.Count == 0) return false;
            IOrderOperator oper = webshop.GetOrderOperator();
            LogProxy.Logger().FlowRecord(task, shopinfo, RecordType.RUN, "", string.Format("开始批量上传发货状态,共{0}个订单",data.Count));
            object ksrs = oper.LogisticsBatchSendOrders(task, webshop, data);
            LogisticsBatchSendResponse rsp = ksrs as LogisticsBatchSendResponse;
            LogProxy.Logger().FlowRecord(task, shopinfo, RecordType.RUN, "", string.Format("完成批量上传发货状态"));
            // dctMsg is replaced only when the reply is a LogisticsBatchSendResponse; otherwise
            // the caller's list is left as it was passed.
            if (rsp != null)
            {
                dctMsg = BatchCheckError(data, rsp);
            }
            return true;
        }

        /// <summary>
        /// Produces one result per input row, in input order, with the keys Tid, OutSid, IsSuccess
        /// and SendMsg. Example: for inputs with tid A and B, where Shipping holds only A, A gets
        /// the values from its Shipping entry and B gets IsSuccess "false" with the reply's ErrMsg
        /// and SubErrMsg.
        /// </summary>
        private List<Dictionary<string, string>> BatchCheckError(List<Dictionary<string, string>> data, LogisticsBatchSendResponse rsp)
        {
            List<Dictionary<string, string>> msgs = new List<Dictionary<string, string>>();
            foreach (var item in data)
            {
                Dictionary<string, string> msg = new Dictionary<string, string>();
                if (rsp.Shipping != null)
                {
                    // Find returns the first Shipping entry whose Tid equals the row's tid, or
                    // null if there is none.
                    Shipping tradeItem = rsp.Shipping.Find(s => s.Tid == item["tid"]);
                    if (tradeItem != null)
                    {
                        msg.Add("Tid", tradeItem.Tid);
                        msg.Add("OutSid", tradeItem.OutSid);
                        msg.Add("IsSuccess", tradeItem.IsSuccess.ToString());
                        msg.Add("SendMsg", tradeItem.SendMsg);
                    }
                    else
                    {
                        msg.Add("Tid", item["tid"]);
                        msg.Add("OutSid", item["out_sid"]);
                        msg.Add("IsSuccess", "false");
                        msg.Add("SendMsg", string.Format("{0} {1}", rsp.ErrMsg, rsp.SubErrMsg));
                    }
                }
                else
                {
                    // With no Shipping list, every row is reported as failed using the reply-level
                    // error text.
                    msg.Add("Tid", item["tid"]);
                    msg.Add("OutSid", item["out_sid"]);
                    msg.Add("IsSuccess", "false");
                    msg.Add("SendMsg", string.Format("{0} {1}", rsp.ErrMsg, rsp.SubErrMsg));
                }
                msgs.Add(msg);
            }
            return msgs;
        }


        /// <summary>
        /// 发送物流失败
        /// </summary>
        /// <param name="task"></param>
        /// <param name="strOrderID"></param>
        /// <returns></returns>
        private string CheckError(TaskInfo task, WebShopInfo shopinfo,string strOrderID, bool isSplit, string childOrderIDs, KisResponse ksRs)
        {
            // Logs SubErrMsg when it isn't null, else ErrMsg. Then writes status 0 statements
            // through SendStatus, discards that text, and returns the two messages joined by a
            // space.
            LogProxy.Logger().FlowRecord(task,shopinfo, RecordType.RUN, "", string.Format("上传失败,strOrderID={0},Err={1}",strOrderID,ksRs.SubErrMsg??ksRs.ErrMsg));
            SendStatus(task, strOrderID, isSplit, childOrderIDs, ksRs, 0);
            return (ksRs.ErrMsg + " " + ksRs.SubErrMsg);
        }

        /// <summary>
        /// Builds two update statements per target with the given status: 1 after success, 0 after
        /// an error. The entry rows get the bare error text and the header gets the text prefixed
        /// with the order ID. Example: order O1 with error "E S" gives the header
        /// FReasonsForFailure "O1:E S".
        /// </summary>
        private string SendStatus(TaskInfo task, string strOrderID, bool isSplit, string childOrderIDs, KisResponse ksRs,int status)
        {
            StringBuilder sb = new StringBuilder();
            // With a null reply the error text is empty, so for order O1 the header reason becomes
            // "O1:".
            string errmsg = ksRs != null ? ksRs.ErrMsg + " " + ksRs.SubErrMsg : string.Empty;
            string FReasonsForFailure = string.Format("{0}:{1}", strOrderID, errmsg);

            if (isSplit)
            {   //拆单(子单发货)
                // childOrderIDs must be non-null when isSplit is set. "C1,C2" yields four
                // statements, two per child, matched on FChildOrderID.
                string[] arrChild = childOrderIDs.Split(',');
                foreach (string childID in arrChild)
                {
                    sb.AppendLine(string.Format("update IC_Web2ERPOrdersEntry set FReasonsForFailure='{1}',FUpLoadStatus={2} where FChildOrderID='{0}'", SqlText(childID), SqlText(errmsg), status));
                    //更新单据表
                    sb.AppendLine(string.Format("update IC_Web2ERPOrders Set FReasonsForFailure='{0}',FUpLoadStatus={2} where FID in (select FID from IC_Web2ERPOrdersEntry where FChildOrderID = '{1}')", SqlText(FReasonsForFailure), SqlText(childID),status));
                }
            }
            else
            {   //按主单发货
                // Shipping the whole order matches entries on FSiteOrderID instead.
                sb.AppendLine(string.Format("update IC_Web2ERPOrdersEntry set FReasonsForFailure='{1}',FUpLoadStatus={2} where FSiteOrderID='{0}'", SqlText(strOrderID), SqlText(errmsg), status));
                //更新单据表
                sb.AppendLine(string.Format("update IC_Web2ERPOrders Set FReasonsForFailure='{0}',FUpLoadStatus={2} where FID in (select FID from IC_Web2ERPOrdersEntry where FSiteOrderID = '{1}')", SqlText(FReasonsForFailure), SqlText(strOrderID),status));
            }
            // The callers test for the "OK:" prefix to decide whether to write the completion log.
            return "OK:"+ sb.ToString();
        }

        /// <summary>
        /// Doubles single quotes so that values can sit inside quoted SQL literals: O'Neil becomes
        /// O''Neil, and null becomes an empty string.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? string.Empty : value.Replace("'", "''");
        }

        /// <summary>
        /// First marks headers that have a site order ID as uploaded with an empty reason, unless
        /// one of their entries with a site order ID still has FUpLoadStatus 0. Then marks headers
        /// with an empty site order ID as uploaded, with a fixed manual-order reason.
        /// </summary>
        private void UpdateMainStatus()
        {
            string sql = "update IC_Web2ERPOrders set FUpLoadStatus = 1,FReasonsForFailure = ''"
                           + "where FID not in(select FID from IC_Web2ERPOrdersEntry where FUpLoadStatus = 0 and FSiteOrderID <>'') and  FSiteOrderID <>''";
            MidData.ExecuteSql(sql);

            sql = "update IC_Web2ERPOrders Set FUpLoadStatus = 1,FReasonsForFailure = '手工订单无需上传状态' where FSiteOrderID = ''";
            MidData.ExecuteSql(sql);
        }
        #endregion

        #region 异步拉取订单

        /// <summary>
        /// Signature for a paged order fetch. It takes a page size, a page range, an optional time
        /// window and a state, returns a trade list and reports a second trade list through out.
        /// </summary>
        private delegate List<Trade> GetWebOrderHandler(TaskInfo task, IWebShop webShop, IOrderOperator orderOperator, IOrderConverter orderConverter, int pageSize, int pageStart, int pageEnd, DateTime? startTime, DateTime? endTime,string strState, out List<Trade> successTrade);

        #endregion
    }


}
