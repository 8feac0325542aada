/*
 * Handles returns sent to third-party warehouses by building SQL text, running it through
 * MidData.ExecuteDt or MidData.ExecuteSql, and logging any failure instead of throwing it.
 * GetReturnEntry and GetNotExistUploadItemForReturn supply line data and unmapped items before a
 * return is pushed. GetWaitReturnQueryStatus lists orders still waiting for the warehouse to sign
 * for them. SaveWebOnQuerytplReturnResult turns the warehouse's query responses into red outbound
 * bill lines for CreateSalesDeliverySQL, then runs one batch of updates and inserts.
 * GetCancelReturnOrder and SaveWebOnCanceltplReturnOrdersResult deal with cancelled returns. The
 * methods share state through table columns: FTplReturnStatus, FTplReturnQueryStatus and the
 * FStatus of IC_TPLRefundRecord rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Data.SqlClient;

using Kingdee.ECP.LogFactory;
using Kingdee.ECP.Resources;
using Kingdee.ECP.ILogger;
using Kingdee.ECP.Model;
using Kingdee.Utilities;
using Kingdee.Order100.SDK;
using Kingdee.Order100.SDK.Model;
using Kingdee.Order100.SDK.Response;

using System.Text.RegularExpressions;



namespace Kingdee.ECP.SQLServerDAL
{
    /// <summary>
    /// DB2服务商对外接口
    /// </summary>
    public partial class TPLDAL
    {

        #region 退货出库时使用

        /// <summary>
        /// 获取要仓储退货记录
        /// </summary>
        /// <param name="tplInfo"></param>
        /// <param name="task"></param>
        /// <returns></returns>
        public static DataTable GetReturnEntry(WebTPLInfo tplInfo, TaskInfo task, string fentrys)
        {
            // {0} is a comma-separated list of entry IDs that is put into the IN clause as it is.
            // {1} is the integer value of the warehouse type. {2} filters the goods mapping so
            // that a blank FWebtplID matches any warehouse ID: with g.FWebtplID '' and
            // tplInfo.FWebtplID 'W1', the CASE gives 'W1'='W1'. The correlated MAX(FCreateDate)
            // subqueries keep only the latest refund record and the latest refund info per entry,
            // so an entry is not duplicated by older rows.
            string sqlCmd = string.Format(@"
             SELECT a.FID as FInterID, a.FEntryID,a.FItemID,b.FName ,c.FNum as FQty,a.FCreateDate as FDate,a.FBatchNo 
		,d.FUniqueCode ,e.FNumber as FReturnLogisticsCompanyNumber,e.FName as FReturnLogisticsCompanyName 
		,a.FReturnLogisticsOrder ,f.FrefundReason,d.FBuyerNick,d.FConsignee ,d.FZipCode,d.FMobile ,
		t12.FName as FDeliveryProvinceName,t13.FName as FDeliveryCityName,t14.FName as FDeliveryDistrictName,
		d.FDeliveryAddress 	,f.FSiteOrderID ,F.FChildOrderID ,a.FServiceType 	,g.FTplItemID,b.FBarCode
            FROM IC_Web2ERPOrdersEntry a with(nolock) 
            left join t_icitem b with(nolock) on a.FItemID=b.FItemID  
            left join IC_TPLRefundRecord c with(nolock) on a.FID=c.FID and a.FEntryID=c.FEntryID  
and c.FCreateDate =(select MAX(FCreateDate) from IC_TPLRefundRecord with(nolock) where FID=a.FID and FEntryID =a.FEntryID)
            left join IC_Web2ERPOrders d with(nolock) on a.FID=d.FID   
            left join IC_Logistics e with(nolock) on a.FReturnLogisticsCompany =e.FLogiCompanyID and a.FReturnLogisticsCompany>0 
            left join IC_RefundInfo f with(nolock) on a.FEntryID =f.FEntryID   
and f.FCreateDate =(select MAX(FCreateDate) from IC_RefundInfo with(nolock) where FID=a.FID and FEntryID =a.FEntryID) 
            left join IC_WebtplGoods g with(nolock) on a.FItemID=g.FItemID  and  g.FWebTplType ={1} {2}
             Left Join IC_Area t12 on d.FDeliveryProvince=t12.FID 
			 Left Join IC_Area t13 on d.FDeliveryCity=t13.FID 
			 Left Join IC_Area t14 on d.FDeliveryDistrict=t14.FID 
            where a.FEntryID in ({0})", fentrys, Convert.ToInt32(tplInfo.FWebtplType)
            , string.Format("and (case g.FWebtplID  when '' then '{0}' else g.FWebtplID end )='{0}'", tplInfo.FWebtplID));
            // Any exception is caught here and not rethrown, so the caller sees only the return
            // value.
            try
            {
                DataTable returnDt = MidData.ExecuteDt(sqlCmd);
                return returnDt;
            }
            catch (System.Exception ex)
            {
                // The error is written to the log only when LogLevel is above 3. At lower levels
                // it is dropped without a trace.
                if (ECPConfig.LogLevel > 3)
                    LogProxy.Logger().TPLWrite("GetReturnEntry 异常：" + ex.Message);
            }
            // Null means the query failed. A query that ran but matched nothing returns an empty
            // table, so callers must check for both.
            return null;
        }

        /// <summary>
        /// 退货单寻找未对应第三方货品信息
        /// </summary>
        /// <param name="tplInfo"></param>
        /// <param name="orders"></param>
        /// <returns></returns>
        public static DataTable GetNotExistUploadItemForReturn(WebTPLInfo tplInfo, string orders, string entrys)
        {
            // An empty order argument gives null without touching the database, the same value a
            // failed query returns.
            if (string.IsNullOrEmpty(orders))
                return null;

            // Returns the lines of one order whose item has no IC_WebtplGoods mapping for this
            // warehouse type and ID; these items cannot be matched on the warehouse side. orders
            // is compared with "=", so it must be a single order ID, while entrys may be a
            // comma-separated list. The blank-FWebtplID wildcard works as in GetReturnEntry.
            string sqlCmd = string.Format(@"
              SELECT t1.FItemID,t2.FName,t2.FNumber FROM dbo.IC_Web2ERPOrdersEntry t1 with(nolock) 
            LEFT JOIN dbo.t_ICItem t2 ON t1.FItemID=t2.FItemID
            WHERE FID={0} AND FEntryID IN ({1})
            AND NOT EXISTS(SELECT 1 FROM  IC_WebtplGoods t3 WHERE t1.FItemID=t3.FItemID
            and t3.FWebTplType={2} {3} )", orders, entrys, Convert.ToInt32(tplInfo.FWebtplType),
            string.Format("and (case t3.FWebtplID  when '' then '{0}' else t3.FWebtplID end )='{0}'", tplInfo.FWebtplID));

            try
            {
                DataTable notExistItemDt = MidData.ExecuteDt(sqlCmd);
                return notExistItemDt;
            }
            catch (System.Exception ex)
            {
                // As in the other readers, errors are logged only above log level 3, and the
                // method then returns null.
                if (ECPConfig.LogLevel > 3)
                    LogProxy.Logger().TPLWrite("GetNotExistUploadItemForReturn 异常：" + ex.Message);
            }
            return null;
        }

        #endregion

        #region 仓储退货


        /// <summary>
        /// 获取待退货仓储签收的退货订单
        /// </summary>
        /// <param name="tplInfo"></param>
        /// <returns></returns>
        public static System.Data.DataTable GetWaitReturnQueryStatus(WebTPLInfo tplInfo)
        {
            // Selects distinct order headers that have an entry with FTplReturnStatus '1' and
            // FTplReturnQueryStatus 0, a refund record in FStatus 1, and a stock mapped to this
            // warehouse ID. DISTINCT folds the repeated rows that come from orders with several
            // entries or records. erp_order_type is a constant 20 on every row.
            string sqlCmd = string.Format(@"
              SELECT distinct  t1.FID FInterID,t1.FOrderID FBillNo ,20 AS erp_order_type,t1.FCreatedate FDate,
             t2.FName AS FEmpName,t2.FMobilePhone ,t1.FUniqueCode
            FROM IC_Web2ERPOrdersEntry t0 with(nolock) 
            inner join IC_Web2ERPOrders t1 with(nolock)  on t0.FID =t1.FID 
            LEFT JOIN t_Emp t2 ON t1.FEmpID=t2.FItemID
            inner join IC_TPLRefundRecord t3 with(nolock) on t0.FEntryID =t3.FEntryID 
            inner join IC_WebtplToStorage t4 with(nolock) on t0.FStockID=t4.FStockID and t4.FWebtplID ='{0}'
            where  t0.FTplReturnStatus='1'  and t3.FStatus =1 and t0.FTplReturnQueryStatus=0", tplInfo.FWebtplID);
            try
            {
                DataTable itemDt = MidData.ExecuteDt(sqlCmd);
                return itemDt;
            }
            catch (System.Exception ex)
            {
                // Failures are logged only above log level 3, and the method then returns null.
                if (ECPConfig.LogLevel > 3)
                    LogProxy.Logger().TPLWrite("GetWaitReturnQueryStatus 异常：" + ex.Message);
            }
            return null;
        }


        /// <summary>
        /// 保存退货记录状态，退货退货签收的退货订单，进行退货出库
        /// 2015-05-28 去掉是否为次品的判断，只要签收就自动出库
        /// </summary>
        /// <param name="tplInfo"></param>
        /// <param name="sucessUploadOrders"></param>
        /// <param name="task"></param>
        public static void SaveWebOnQuerytplReturnResult(WebTPLInfo tplInfo, List<object> sucessUploadOrders,
            TaskInfo task, List<object> failureUploadOrders)
        {

            // Holds a comma-separated list of entry IDs. It first collects the lines of all
            // responses for the bulk lookup, then is reset for each response further down.
            string orders = string.Empty;//成功入库的订单内码
            string sqlcmd = string.Empty;

            #region 订单直接出错，只更新记录为超时
            // When there are no successful responses, this whole block is skipped and only the
            // failure section below runs.
            if (sucessUploadOrders != null && sucessUploadOrders.Count > 0)
            {
                LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.AnalysisResult, string.Empty,
                    "保存退货订单已入库数据！");
                // JL responses carry their line IDs in DetailList.Erp_order_line_num, and every
                // other warehouse type uses OrderLines.OrderLineNo. Each response adds its IDs
                // plus a trailing comma: responses with lines [5,6] and [9] give "5,6,9,".
                foreach (var result in sucessUploadOrders)
                {
                    if (tplInfo.FWebtplType == TPLType.JL)
                    {
                        var arry = (result as TplPurchaseOrderQueryResponse).DetailList.Select(o => o.Erp_order_line_num);
                        orders += string.Join(",", arry.ToArray()) + ",";
                    }
                    else
                    {
                        var arry = (result as TplReturnOrderQueryResponse).OrderLines.Select(o => o.OrderLineNo);
                        orders += string.Join(",", arry.ToArray()) + ",";

                    }
                }
                // Drops the final comma, so "5,6,9," becomes "5,6,9". A response with no lines
                // adds only a comma, which leaves an empty item such as "5,,9".
                if (orders.Length > 0)
                    orders = orders.Substring(0, orders.Length - 1);

                #region 获取退货项信息，用来完善红字出库单

                string errMsg = string.Empty;

                // For each entry with a pending refund record (Fstatus=1), this query loads the
                // original stock bill line with source type 1014301 and its header, the receipt
                // and receipt line matched through FHelpCode, and the refund info. FAuxQtyMust is
                // the refund record's quantity, and rfif.FNum is later the divisor for the price.
                // The FCreateDate IN filter keeps records whose date equals the latest date of any
                // listed entry. {0} is reused further down with a single line ID.
                string getRefundEntry = @"select rfrd.FEntryID ,rfrd.FStockID,re.FItemID,sbe.FBatchNo ,sbe.FKFDate,sbe.FPeriodDate,
rh.FBillNO as FSourceBillNo ,rh.FClassTypeID as FsourceTranType,rh.FID as FSourceInterID,re.FEntryID as FSourceEntryID,
 rfrd.FNum as FAuxQtyMust/*应收数量*/, rfif.FRefundAmount,rfif.FNum,rfif.FServiceType , sbe.FConsignPrice 
 ,sbh.FSupplyID ,sbh.FSManagerID ,sbh.FFManagerID ,sbh.FDeptID ,rfif.FID as FRefundFID
from IC_TPLRefundRecord rfrd with (nolock)
inner join ICStockBillEntry sbe with (nolock) on rfrd.FEntryID =sbe.FSourceEntryID and rfrd.FID =sbe.FSourceInterID  and sbe.FSourceTranType =1014301
inner join ICStockBill sbh with(nolock) on sbh.FInterID =sbe.FInterID 
inner join IC_Receipt rh with (nolock) on rfrd.FHelpCode =rh.FHelpCode 
inner join IC_ReceiptEntry re with (nolock) on rh.FID =re.FID and re.FEntryID_SRC =rfrd.FEntryID 
inner join IC_RefundInfo rfif with (nolock) on rfrd.FEntryID =rfif.FEntryID 
 where rfrd.Fstatus=1 and rfrd.FEntryID in ({0})
 and rfrd.FCreateDate in (select MAX(FCreateDate) from IC_TPLRefundRecord where FEntryID in ({0}) Group by FEntryID )
--and FServiceType in (2,3)
 ";
                DataTable refundEntryDt = null;
                try
                {
                    // An empty result counts as an error, the same as an exception, so processing
                    // stops when no source data exists.
                    refundEntryDt = MidData.ExecuteDt(string.Format(getRefundEntry, orders));
                    if (refundEntryDt == null || refundEntryDt.Rows.Count == 0)
                        errMsg = "SaveWebOnQuerytplReturnResult获取IC_TPLRefundRecord记录为空。";
                }
                catch (Exception ex)
                {
                    // An empty element in the list means a response had no line number, which
                    // makes the IN clause invalid. In that case the log reports the missing line
                    // number instead of the SQL error text.
                    var lineIds = orders.Split(',').ToList();
                    if (lineIds.Exists(id => id.Length == 0))
                        errMsg = "仓储返回报文没有行号";
                    else
                        errMsg = ex.Message;
                    errMsg = "SaveWebOnQuerytplReturnResult查询表IC_TPLRefundRecord异常：" + errMsg;
                }
                // On any lookup error, every collected entry is marked FTplReturnStatus '1' with
                // the message in FTplReturnFail, with quotes doubled. The method then returns at
                // once, so the failure section at the end is not reached either.
                if (errMsg.Length > 0)
                {
                    LogProxy.Logger().FlowTPLRecord(task, tplInfo, RecordType.AnalysisResult, string.Empty, errMsg);
                    sqlcmd += string.Format(@"UPDATE IC_Web2ERPOrdersEntry SET FTplReturnStatus='1',FTplReturnFail='{1}' 
                WHERE  FEntryID IN ({0})", orders, errMsg.Replace("'", "''")) + "\r\n";
                    MidData.ExecuteSql(sqlcmd);
                    return;
                }
                #endregion

                // Exceptions anywhere in the loop are only logged and end the loop for the
                // remaining responses. Responses already written by earlier passes stay committed.
                try
                {
                    foreach (var result in sucessUploadOrders)
                    {
                        // orders now holds only this response's line IDs, which the status updates
                        // below use.
                        orders = string.Empty;
                        string orderId = string.Empty;
                        // Gathers one field dictionary per outbound line. The whole list is passed
                        // to CreateSalesDeliverySQL as one bill.
                        var dicList = new List<Dictionary<string, object>>();

                        if (tplInfo.FWebtplType == TPLType.JL)
                        {
                            orderId = (result as TplPurchaseOrderQueryResponse).Orderid;
                            foreach (var item in (result as TplPurchaseOrderQueryResponse).DetailList)
                            {
                                //如果状态为已完成的，不做处理，防止状态异常
                                if (int.Parse(item.Inventory_sts) != 20)
                                {
                                    // A line is skipped when its Inventory_sts is 20; the existing
                                    // comment calls this the finished state. A non-numeric status
                                    // throws and falls into the outer catch.
                                    orders += item.Erp_order_line_num + ",";
                                    var dic = new Dictionary<string, object>();
                                    // Takes the first refund row for this line. This branch does
                                    // not re-query, so a missing row throws an index error that
                                    // the outer catch logs.
                                    var dr = refundEntryDt.Select("FEntryID=" + item.Erp_order_line_num)[0];
                                    dic.Add("FEntryID", item.Erp_order_line_num);
                                    dic.Add("FItemID", item.Sku_no);
                                    dic.Add("FStock", dr["FStockID"].ToString());
                                    // A null batch number becomes an empty string, and null dates
                                    // stay null.
                                    dic.Add("FBatchNo", DBNull.Value.Equals(dr["FBatchNo"]) ? "" : dr["FBatchNo"].ToString());
                                    dic.Add("FKFDate", DBNull.Value.Equals(dr["FKFDate"]) ? null : dr["FKFDate"].ToString());
                                    dic.Add("FPeriodDate", DBNull.Value.Equals(dr["FPeriodDate"]) ? null : dr["FPeriodDate"].ToString());
                                    // FQty is the quantity the warehouse reports, and FAuxQtyMust
                                    // is the quantity expected from the refund record.
                                    dic.Add("FQty", item.Qty);
                                    dic.Add("FAuxQtyMust", dr["FAuxQtyMust"].ToString());
                                    dic.Add("FRefundAmount", dr["FRefundAmount"].ToString());
                                    dic.Add("FRefundFID", dr["FRefundFID"].ToString());
                                    dic.Add("FServiceType", dr["FServiceType"].ToString());
                                    // Service types 1 and 2 price the line as refund amount
                                    // divided by refund quantity, to two decimals: 99.9 / 3 gives
                                    // "33.30". Type 3 uses the consignment price from the stock
                                    // bill line. Any other type adds no FPrice key.
                                    if (dr["FServiceType"].ToString() == "2" || dr["FServiceType"].ToString() == "1")
                                        dic.Add("FPrice", (Convert.ToDouble(dr["FRefundAmount"]) /
                                            Convert.ToDouble(dr["FNum"])).ToString("f2"));
                                    else if (dr["FServiceType"].ToString() == "3")
                                        dic.Add("FPrice", dr["FConsignPrice"].ToString());

                                    dic.Add("FSourceBillNo", dr["FSourceBillNo"].ToString());
                                    dic.Add("FSourceTranType", dr["FSourceTranType"].ToString());
                                    dic.Add("FSourceInterId", dr["FSourceInterId"].ToString());
                                    dic.Add("FSourceEntryID", dr["FSourceEntryID"].ToString());
                                    dic.Add("FSupplyID", dr["FSupplyID"].ToString());
                                    dic.Add("FSManagerID", dr["FSManagerID"].ToString());
                                    dic.Add("FFManagerID", dr["FFManagerID"].ToString());
                                    dic.Add("FDeptID", dr["FDeptID"].ToString());

                                    // FROB is fixed at -1 and FSaleStyle at "100". In this branch
                                    // FDate is today's date.
                                    dic.Add("FROB", -1);
                                    dic.Add("FDate", DateTime.Now.ToString("yyyy-MM-dd"));
                                    dic.Add("FExplanation", string.Format("由网上订单[{0}]退货第三方仓储签收后自动生成", orderId));
                                    dic.Add("FSaleStyle", "100");

                                    dicList.Add(dic);
                                }
                            }
                        }
                        else//聚水潭
                        {
                            // This branch covers every warehouse type except JL, not only the one
                            // the comment names.
                            TplReturnOrderQueryResponse orderLine = result as TplReturnOrderQueryResponse;
                            orderId = orderLine.OrderCode;
                            // Builds a stock number from the type's string form, a dot and the
                            // warehouse ID. For JSTERP, the last two characters are replaced by
                            // "01" for good stock and "02" for defective stock: "JSTERP.AB12"
                            // gives "JSTERP.AB01" and "JSTERP.AB02".
                            string fsalestyle = tplInfo.FWebtplType.ToString() + "." + tplInfo.FWebtplID;
                            string fstock = string.Empty;
                            string fstockBad = string.Empty;
                            if (tplInfo.FWebtplType == TPLType.JSTERP)
                            {
                                fstock = GetStockIDbyFStockNumber(fsalestyle.Substring(0, fsalestyle.Length - 2) + "01");
                                fstockBad = GetStockIDbyFStockNumber(fsalestyle.Substring(0, fsalestyle.Length - 2) + "02");
                            }
                            else
                            {
                                fstock = GetStockIDbyFStockNumber(fsalestyle);
                            }

                            //2015-12-10 将多批次，转化为一行一批次
                            if (tplInfo.FWebtplType == TPLType.JSTERP)
                            {
                                List<TplStockout> arrField = new List<TplStockout>();
                                foreach (var item in orderLine.OrderLines)
                                {
                                    StockBatch batchInfo = item.StockBatchs.FirstOrDefault();
                                    if (batchInfo != null)
                                    {
                                        item.Qty = batchInfo.Qty;
                                        item.Status = batchInfo.Status;
                                        item.Lot = batchInfo.BatchCode;
                                        item.Defective_Qty = batchInfo.Defective_Qty;
                                        item.Expiration_date = batchInfo.ExpireDate;
                                        item.ProductDate = batchInfo.ProductDate;
                                        if (item.StockBatchs.Count > 1)
                                        {
                                            foreach (var batch in item.StockBatchs.Skip(1))
                                            {
                                                var newItem = new TplStockout();
                                                newItem.OrderLineNo = item.OrderLineNo;
                                                newItem.Sku_no = item.Sku_no;
                                                newItem.Qty = batch.Qty;
                                                newItem.Status = batch.Status;
                                                newItem.Lot = batch.BatchCode;
                                                newItem.Defective_Qty = batch.Defective_Qty;
                                                newItem.Expiration_date = batch.ExpireDate;
                                                newItem.ProductDate = batch.ProductDate;
                                                arrField.Add(newItem);
                                            }
                                        }
                                    }
                                }
                                // The new lines are added after the loop because changing a List
                                // during its foreach would throw.
                                orderLine.OrderLines.AddRange(arrField);
                            }

                            // Split lines share an OrderLineNo, so they all match the same refund
                            // row and each adds its own dictionary.
                            foreach (var item in orderLine.OrderLines)
                            {
                                DataRow[] drs = refundEntryDt.Select("FEntryID=" + item.OrderLineNo);
                                #region 没有获取到源单，重新获取下行号的退货记录
                                // When the bulk lookup has no row for this line, it is queried
                                // again by itself. If that also fails, the line is logged and
                                // skipped, stays out of orders, and gets no status update.
                                if (drs == null || drs.Length == 0)
                                {
                                    var newDt = MidData.ExecuteDt(string.Format(getRefundEntry, item.OrderLineNo));
                                    if (newDt == null || newDt.Rows.Count == 0)
                                    {
                                        LogProxy.Logger().FlowTPLRecord(task, tplInfo, RecordType.AnalysisResult, string.Empty,
                                               "组织信息准备生成红字销售出库单异常：没有获得源单" + item.OrderLineNo + "信息。");
                                        continue;
                                    }
                                    drs = newDt.Select();
                                }
                                #endregion

                                orders += item.OrderLineNo + ",";
                                var dic = new Dictionary<string, object>();
                                DataRow dr = drs[0];
                                dic.Add("FEntryID", item.OrderLineNo);
                                dic.Add("FItemID", item.Sku_no);
                                // Non-JSTERP types always use the single stock. For JSTERP, a
                                // status of "NORMAL" (in any letter case) goes to the good stock
                                // and anything else to the defective stock.
                                dic.Add("FStock", tplInfo.FWebtplType != TPLType.JSTERP ? fstock : item.Status.ToUpper() == "NORMAL" ? fstock : fstockBad);
                                dic.Add("FBatchNo", DBNull.Value.Equals(dr["FBatchNo"]) ? "" : dr["FBatchNo"].ToString());
                                dic.Add("FKFDate", DBNull.Value.Equals(dr["FKFDate"]) ? null : dr["FKFDate"].ToString());
                                dic.Add("FPeriodDate", DBNull.Value.Equals(dr["FPeriodDate"]) ? null : dr["FPeriodDate"].ToString());
                                // Normal lines take the line quantity and other statuses take
                                // Defective_Qty, to match the stock chosen above.
                                dic.Add("FQty", item.Status.ToUpper() == "NORMAL" ? item.Qty : item.Defective_Qty);
                                dic.Add("FRefundAmount", dr["FRefundAmount"].ToString());
                                dic.Add("FRefundFID", dr["FRefundFID"].ToString());
                                dic.Add("FServiceType", dr["FServiceType"].ToString());
                                dic.Add("FAuxQtyMust", dr["FAuxQtyMust"].ToString());
                                if (dr["FServiceType"].ToString() == "2" || dr["FServiceType"].ToString() == "1")
                                    dic.Add("FPrice", (Convert.ToDouble(dr["FRefundAmount"]) /
                                        Convert.ToDouble(dr["FNum"])).ToString("f2"));
                                else if (dr["FServiceType"].ToString() == "3")
                                    dic.Add("FPrice", dr["FConsignPrice"].ToString());

                                dic.Add("FSourceBillNo", dr["FSourceBillNo"].ToString());
                                dic.Add("FSourceTranType", dr["FSourceTranType"].ToString());
                                dic.Add("FSourceInterId", dr["FSourceInterId"].ToString());
                                dic.Add("FSourceEntryID", dr["FSourceEntryID"].ToString());
                                dic.Add("FSupplyID", dr["FSupplyID"].ToString());
                                dic.Add("FSManagerID", dr["FSManagerID"].ToString());
                                dic.Add("FFManagerID", dr["FFManagerID"].ToString());
                                dic.Add("FDeptID", dr["FDeptID"].ToString());

                                dic.Add("FROB", -1);
                                DateTime confirmDate = DateTime.Now;
                                // FDate uses the warehouse's confirm time when it parses and falls
                                // back to today otherwise.
                                if (DateTime.TryParse(orderLine.OrderConfirmTime, out confirmDate))
                                    dic.Add("FDate", confirmDate.ToString("yyyy-MM-dd"));
                                else
                                    dic.Add("FDate", DateTime.Now.ToString("yyyy-MM-dd"));
                                dic.Add("FExplanation", string.Format("由网上订单[{0}]退货第三方仓储签收后自动生成", orderId));
                                dic.Add("FSaleStyle", "100");
                                // Only this branch adds FTPLOrderID. Its presence later triggers
                                // the update of FTplReturnOrderID.
                                dic.Add("FTPLOrderID", orderLine.ReturnOrderId ?? orderLine.OutBizCode);//保存仓储返回的唯一标识

                                dicList.Add(dic);
                            }
                        }

                        // orders is empty when no line survived, for example when every JL line
                        // was in status 20 or no line had source data. The else branch then logs a
                        // sign-for failure for this order.
                        if (orders.Length > 0)
                        {
                            orders = orders.TrimEnd(',');
                            errMsg = string.Empty;
                            // An empty result from CreateSalesDeliverySQL means failure, with the
                            // reason in errMsg. On success, errMsg holds '|'-separated text whose
                            // second part is logged as the bill number.
                            string sqlRed = CreateSalesDeliverySQL(dicList, out errMsg);

                            if (string.IsNullOrEmpty(sqlRed))
                            {
                                LogProxy.Logger().FlowTPLRecord(task, tplInfo, RecordType.AnalysisResult, string.Empty,
                                               "生成红字出库单失败：" + errMsg);
                                // The entries are marked FTplReturnStatus '1' with the failure
                                // text. Their refund records are left in place, so
                                // GetWaitReturnQueryStatus can pick them up again while
                                // FTplReturnQueryStatus is still 0.
                                sqlcmd = string.Format(@"UPDATE IC_Web2ERPOrdersEntry SET FTplReturnStatus='1',FTplReturnFail='{1}' 
                        WHERE  FEntryID IN ({0})", orders, ("生成红字出库单失败：" + errMsg).Replace("'", "''")) + "\r\n";
                                MidData.ExecuteSql(sqlcmd);
                            }
                            else
                            {
                                // Indexing [1] requires the success text to contain at least one
                                // '|'.
                                string[] arrErpMsg = errMsg.Split('|');
                                LogProxy.Logger().FlowTPLRecord(task, tplInfo, RecordType.AnalysisResult, string.Empty,
                                               string.Format("退货单{0}生成红字出库单[{1}]成功，开始更新退货记录并反写操作。", orderId, arrErpMsg[1]));
                                //退货出库成功
                                StringBuilder sql = new StringBuilder();
                                // The bill SQL and all the per-line statements below are
                                // concatenated and sent in a single ExecuteSql call.
                                sql.Append(sqlRed + "\r\n");
                                foreach (var entryList in dicList)
                                {
                                    // Service type "3" maps to one status code and every other
                                    // type to another. The code is written to FServiceStatus in
                                    // both the order entry and the refund info.
                                    int fRomeorder = entryList["FServiceType"].ToString() == "3" ? 38434 : 38431;
                                    // Deleting the refund record takes the entry out of
                                    // GetWaitReturnQueryStatus and out of the source lookup, which
                                    // both inner-join or filter on it.
                                    sql.Append(string.Format("delete from IC_TPLRefundRecord WHERE  FEntryID ={0}", entryList["FEntryID"].ToString()) + "\r\n");
                                    // In a SQL Server UPDATE, FReturnQty on the right-hand side is
                                    // the value before the update. The row therefore closes only
                                    // when the old returned quantity equals the new one: old 0 and
                                    // new 2 gives FRowClosed 0, while old 2 and new 2 gives 1.
                                    // FExchangeQty becomes the returned quantity minus the receipt
                                    // quantity.
                                    sql.Append(string.Format(@" update IC_ReceiptEntry set FReturnQty ={1},FExchangeQty ={1}-FQty ,
                            FRowClosed =(case when FReturnQty-{1}<>0 then 0 else 1 end) 
                            where FEntryID_SRC ={0} ", entryList["FEntryID"].ToString(),
                                        entryList["FQty"].ToString()) + "\r\n");
                                    // Records the received quantity, the return stock and the
                                    // return number on the order entry, and sets FRefundStatus to
                                    // 1.
                                    sql.Append(string.Format(@"  update IC_Web2ErpOrdersEntry set FServiceStatus ={3},FReceiptQty={1}
                            ,FTplReturnStock={2},FTplReturnNum={1} ,FRefundStatus=1
                            where FEntryID={0}  ", entryList["FEntryID"].ToString(), entryList["FQty"].ToString(), entryList["FStock"].ToString(),
                                    fRomeorder) + "\r\n");
                                    sql.Append(string.Format(@"  update IC_RefundInfo set FReturnQty={1},FReceiveQty ={1},FServiceStatus={2}
                            where FEntryID={0}  ", entryList["FEntryID"].ToString(), entryList["FQty"].ToString(), fRomeorder) + "\r\n");
                                    // Writes one history row per line into IC_RefundRecord with
                                    // fixed codes, using the line's service type as FType.
                                    sql.Append(string.Format(@"Insert Into IC_RefundRecord([FRecordDate],[FRecorder] , [FSource], [FType], 
                            [FManageType], [FServiceType], [FRefundAmount],[FQty],[FRemark],[FEntryID],[FItemID],[FRefundFID]
                            )Values(GetDate(),13594,2,{5}, 38456,38440,{1},{2},'由第三方仓储签收后自动生成',{0},{3},{4})",
                                        entryList["FEntryID"].ToString(), entryList["FRefundAmount"].ToString(),
                                        entryList["FQty"].ToString(), entryList["FItemID"].ToString(), entryList["FRefundFID"].ToString(), entryList["FServiceType"].ToString()));
                                    // Only lines from the non-JL branch carry FTPLOrderID. The
                                    // matching order's extension row stores it, with quotes
                                    // doubled.
                                    if (entryList.ContainsKey("FTPLOrderID"))
                                    {
                                        sql.Append(string.Format(@"UPDATE ex SET FTplReturnOrderID='{1}' from IC_Web2ERPOrdersEx  ex
                                where  Exists(select 1 from IC_Web2ERPOrdersEntry with(nolock) where FEntryID={0} and FID=ex.FID)",
                                            entryList["FEntryID"].ToString(), entryList["FTPLOrderID"].ToString().Replace("'", "''")) + "\r\n");
                                    }
                                }

                                sqlcmd = sql.ToString();
                                try
                                {
                                    // Only SqlException is handled here. Any other exception from
                                    // the batch goes to the outer catch and ends the loop.
                                    MidData.ExecuteSql(sqlcmd);
                                    LogProxy.Logger().FlowTPLRecord(task, tplInfo, RecordType.AnalysisResult, string.Empty,
                                              string.Format("退货单{0}签收成功完成。", orderId));
                                }
                                catch (SqlException ex)
                                {
                                    errMsg = ex.Message;
                                    LogProxy.Logger().FlowTPLRecord(task, tplInfo, RecordType.AnalysisResult, string.Empty,
                                                 "生成红字出库单失败：" + errMsg);
                                    // After a failed batch, the entries are marked
                                    // FTplReturnStatus '1' with the database error, the same as
                                    // when bill generation fails.
                                    sqlcmd = string.Format(@"UPDATE IC_Web2ERPOrdersEntry SET FTplReturnStatus='1',FTplReturnFail='{1}' 
                        WHERE  FEntryID IN ({0})", orders, ("生成红字出库单失败：" + errMsg).Replace("'", "''")) + "\r\n";
                                    MidData.ExecuteSql(sqlcmd);
                                }
                            }
                        }
                        else
                        {
                            // Reached when this response produced no outbound lines at all.
                            LogProxy.Logger().FlowTPLRecord(task, tplInfo, RecordType.AnalysisResult, string.Empty,
                                     string.Format("退货单{0}签收失败，请联系第三方仓储，查看是否全部签收为次品。", orderId));
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A logged exception stops processing of every remaining response in the list.
                    LogProxy.Logger().FlowTPLRecord(task, tplInfo, RecordType.AnalysisResult, string.Empty,
                                      "SaveWebOnQuerytplReturnResult异常：" + ex.Message);
                }
            }
            #endregion

            #region 更新退货失败单据
            if (failureUploadOrders != null && failureUploadOrders.Count > 0)
            {
                foreach (var result in sucessUploadOrders)
                {
                    if (tplInfo.FWebtplType == TPLType.JL)
                    {
                        var arry = (result as TplPurchaseOrderQueryResponse).DetailList.Select(o => o.Erp_order_line_num);
                        orders = string.Join(",", arry.ToArray());

                        //更改状态为已签收，不让再查询
                        sqlcmd = string.Format(@"UPDATE IC_Web2ERPOrdersEntry SET FTplReturnQueryStatus=1
                        WHERE  FEntryID IN ({0})", orders);
                        // FTplReturnQueryStatus 1 takes these entries out of
                        // GetWaitReturnQueryStatus, which selects only entries with 0.
                        MidData.ExecuteSql(sqlcmd);
                    }
                }
            }

            #endregion


        }

        #endregion

        #region 仓储退货取消

        /// <summary>
        /// 获取需要取消仓储的退货订单号
        /// </summary>
        /// <param name="orders"></param>
        /// <returns></returns>
        public static DataTable GetCancelReturnOrder(string orders)
        {
            // An empty list returns null without a query.
            if (string.IsNullOrEmpty(orders))
                return null;

            // orders is a comma-separated list of order FIDs. Each order with a pending refund
            // record (FStatus '1') yields its order number, the stored warehouse return order ID,
            // the line service type and the warehouse type and ID. An order can give several rows
            // when its lines differ in service type or warehouse.
            string sqlCmd = string.Format(@"
            select distinct a.FOrderID,b.FTplReturnOrderID,d.FServiceType ,e.FWebtplType ,e.FWebtplID
            from IC_Web2ERPOrders a with(nolock)
            inner join IC_Web2ERPOrdersEx b with(nolock) on a.FID=b.FID
            inner join IC_TPLRefundRecord c with(nolock) on a.FID=c.FID and c.FStatus ='1'
            inner join IC_Web2ERPOrdersEntry d with(nolock) on c.FEntryID =d.FEntryID 
            inner join IC_WebtplToStorage e with(nolock) on d.FStockID =e.FStockID 
         
            where a.FID in ({0})", orders);
            try
            {
                DataTable itemDt = MidData.ExecuteDt(sqlCmd);
                return itemDt;
            }
            catch (System.Exception ex)
            {
                if (ECPConfig.LogLevel > 3)
                    LogProxy.Logger().TPLWrite("GetCancelPurchaseOrder 异常：" + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// 保存取消退货订单操作的SQL
        /// </summary>
        /// <param name="tplInfo"></param>
        /// <param name="sucessResponse"></param>
        public static void SaveWebOnCanceltplReturnOrdersResult(WebTPLInfo tplInfo, TplReturnorderCancelResponse sucessResponse)
        {
            //订单暂时未进入仓储
            string orderId = (sucessResponse.Orderid ?? string.Empty).Replace("'", "''");
            // The order ID is null-guarded and has its quotes doubled before being placed in both
            // statements.
            string sqlCmd = string.Empty;
            // Entries of the order still in FTplReturnStatus 1 move to '2' and lose their failure
            // text, which keeps them out of GetWaitReturnQueryStatus.
            sqlCmd = sqlCmd + string.Format(@"update entry set entry.FTplReturnStatus ='2',entry.FTplReturnFail =''
                from IC_Web2ERPOrdersEntry entry
                inner join IC_Web2ERPOrders head  with(nolock) on entry.FID=head.FID
                where Entry.FTplReturnStatus=1 and head.FOrderID='{0}'", orderId) + "\r\n";
            // Removes the order's pending refund records (FStatus 1), so later lookups no longer
            // find them.
            sqlCmd = sqlCmd + string.Format(@"delete from IC_TPLRefundRecord 
                where FID in (
                            select FID from IC_Web2ERPOrders with(nolock)
                            where FOrderID ='{0}'
                            ) and FStatus =1", orderId) + "\r\n";
            //取消退货订单失败 就不需要处理了

            if (!string.IsNullOrEmpty(sqlCmd))
            {
                // The status reset and the record delete are sent together in one ExecuteSql call.
                MidData.ExecuteSql(sqlCmd);
            }
        }

        #endregion
    }
}
