/*
 * Moves sales orders through a third-party warehouse flow. It reads orders and their entries for
 * upload, and writes upload and cancel results back onto the status columns of SEOrder and
 * SEOrderEntry. When the warehouse reports a shipment, it turns each order's lines into a stock
 * bill built as one SQL batch. Every statement is built by string formatting: text values pass
 * through EscapeSql, while ID lists such as orders and entry IDs go in as given. The read methods
 * catch their exceptions, log them only when ECPConfig.LogLevel is above 3, and return null, so
 * null means either no input or a failed query. Order and entry status '1' marks success, '0'
 * failure and '2' cancelled.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Linq;
using Kingdee.Order100.SDK.Response;
using Kingdee.Order100.SDK.Model;
using Kingdee.ECP.LogFactory;
using Kingdee.ECP.Model;
using Kingdee.ECP.Resources;
using Kingdee.ECP.Model.TPL;
using Kingdee.Utilities;
using Kingdee.K3.PUBLIC.COMMON.BLL;
using System.Data.SqlClient;

namespace Kingdee.ECP.SQLServerDAL
{
    public partial class TPLDAL
    {
        #region 写入单据

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string EscapeSql(object value)
        {
            // Null becomes an empty string. Anything else is turned into text with each single
            // quote doubled, so O'Neil becomes O''Neil and stays inside a quoted SQL literal.
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Returns header rows for the listed order FInterIDs, with province, city and district
        /// names looked up in IC_Area. Orders already at FTplStatus '1' are left out, so an order
        /// that uploaded successfully is not sent again. tplInfo does not affect the query.
        /// </summary>
        public static DataTable GetWaitUploadStockOut(WebTPLInfo tplInfo, string orders)
        {
            // An empty list would produce an invalid IN () clause, so null is returned before any
            // query runs.
            if (string.IsNullOrEmpty(orders))
            {
                return null;
            }

            // The IC_Area joins are left joins, so an order without a region ID still comes back,
            // with a null name in that column.
            string sql = string.Format(@"
            select FInterID, FBillNo,'PTCK' as FOrderType,FDate, 
            FReceiverName,FMobile,p.FName as FDeliveryProvinceName,c.FName as FDeliveryCityName,
            d.FName as FDeliveryDistrictName,FDeliveryAddress  ,se.FTplStatus           
            from SEOrder se
            left join IC_Area p on se.FDeliveryProvince=p.FID 
            left join IC_Area c on se.FDeliveryCity=c.FID 
            left join IC_Area d on se.FDeliveryDistrict=d.FID 
            WHERE se.FInterID IN({0}) AND FTplStatus NOT IN ('1') /*成功*/", orders);
            try
            {
                DataTable dt = MidData.ExecuteDt(sql);
                return dt;
            }
            catch (Exception ex)
            {
                // Failures are only logged above level 3 and are otherwise silent; the method then
                // falls through and returns null.
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().TPLWrite("GetWaitUploadStockOut 异常：" + ex.Message);
                }
            }
            return null;
        }

        /// <summary>
        /// 获出库单分录
        /// </summary>
        public static DataTable GetStockOutEntry(WebTPLInfo tplInfo, TaskInfo task, string orderFid, string fentrys)
        {
            // The guard tests task.TaskPara, not orderFid or fentrys. orderFid is placed as a
            // single FInterID and fentrys as the IN list of entry IDs.
            if (string.IsNullOrEmpty(task.TaskPara))
            {
                return null;
            }
            // The CASE lets a goods mapping row with an empty FWebtplID match any warehouse. With
            // FWebtplID "W1", a row holding '' compares 'W1'='W1' and matches, while a row holding
            // 'W2' does not. Because the filter sits in the left join's ON clause, an entry with
            // no mapping still returns, with FTplItemID null.
            string sql = string.Format(
  @"SELECT a.FEntryID,a.FItemID,a.FQty,a.FDate,a.FPrice,b.FQtyDecimal,b.FPriceDecimal,
                    b.FName ,b.FBarCode,'' FBatchNo,c.FTplItemID
                    FROM SEOrderEntry a 
                    inner join t_icitem b on a.FItemID=b.FItemID 
                    left join IC_WebtplGoods c on a.FItemID =c.FItemID   and  c.FWebTplType ={2} {3}
                    where a.FInterID={0} AND a.FEntryID IN ({1}) ", orderFid, fentrys
                    , Convert.ToInt32(tplInfo.FWebtplType)
                    , string.Format("and (case c.FWebtplID  when '' then '{0}' else c.FWebtplID end )='{0}'", EscapeSql(tplInfo.FWebtplID))
                    );

            try
            {
                DataTable dt = MidData.ExecuteDt(sql);
                return dt;
            }
            catch (Exception ex)
            {
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().TPLWrite("GetStockOutEntry 异常：" + ex.Message);
                }
            }
            return null;
        }

        /// <summary>
        /// 获取不存在于物流管理里的商品
        /// </summary>
        public static DataTable GetNotExistUploadItemForSEOrder(WebTPLInfo tplInfo, string orders, string entrys)
        {
            // orders is used as one FInterID, and entrys as the IN list of entry IDs.
            if (string.IsNullOrEmpty(orders))
            {
                return null;
            }

            // Lists the items on the chosen entries that have no IC_WebtplGoods row for this
            // warehouse type. The empty-FWebtplID wildcard from GetStockOutEntry applies, so an
            // empty result means every item is mapped.
            string sql = string.Format(
                        @"
                        SELECT t1.FItemID,t2.FName,t2.FNumber FROM SEOrderEntry t1
            LEFT JOIN dbo.t_ICItem t2 ON t1.FItemID=t2.FItemID
            WHERE FInterID={0} AND FEntryID IN ({1})
            AND NOT EXISTS(
            SELECT 1 FROM  IC_WebtplGoods t3 WHERE t1.FItemID=t3.FItemID
            and  t3.FWebTplType ={2} {3}
            )", orders, entrys
            , Convert.ToInt32(tplInfo.FWebtplType)
            , string.Format("and (case t3.FWebtplID  when '' then '{0}' else t3.FWebtplID end )='{0}'", EscapeSql(tplInfo.FWebtplID))
            );
            try
            {
                DataTable dt = MidData.ExecuteDt(sql);
                return dt;
            }
            catch (Exception ex)
            {
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().TPLWrite("GetNotExistUploadItemForSEOrder 异常：" + ex.Message);
                }
            }
            return null;
        }

        /// <summary>
        /// Rows are matched by FBillNo equal to each response's DeliveryCode. All updates are
        /// concatenated into one batch and executed with a single ExecuteSql call. There is no try
        /// block here, so a database error reaches the caller.
        /// </summary>
        public static void SaveWebOnUploadtplStockoutResult(WebTPLInfo tplInfo,
            List<TplStockoutUploadResponse> sucessUploadOrders, List<TplStockoutUploadResponse> failureUploadOrders,
            List<StockParaInfo> orderparainfos)
        {
            string txtsql = string.Empty;
            if (sucessUploadOrders != null && sucessUploadOrders.Count > 0)
            {
                foreach (TplStockoutUploadResponse order in sucessUploadOrders)
                {
                    // A successful upload records the warehouse type as an integer and the
                    // warehouse ID on the order, sets status '1' and clears any earlier failure
                    // text.
                    txtsql = txtsql + string.Format("UPDATE SEOrder SET FTplflat='{1}',ftplstock='{2}',FTplStatus='1' /*成功*/,FTplFail='' WHERE  FBillNo='{0}'",
                        EscapeSql(order.DeliveryCode)
                       ,Convert.ToInt32(tplInfo.FWebtplType),EscapeSql(tplInfo.FWebtplID)
                        ) + "\r\n";
                    // The matching parameter record is looked up by bill number so that its entry
                    // IDs and FInterID can be used. Entry statuses change only when it lists at
                    // least one entry ID.
                    StockParaInfo orderParaInfo=orderparainfos.Find(a => { return a.FBillNo == order.DeliveryCode; });
                    if (orderParaInfo.FEntryIDS != null && orderParaInfo.FEntryIDS.Length > 0)
                    {
                        // All entries of the order are cleared first, then only the uploaded
                        // entries are set. An entry left out of this upload therefore ends with an
                        // empty status instead of a stale one from an earlier attempt.
                        txtsql = txtsql + string.Format(@"UPDATE SEOrderEntry SET FTplEStatus='',FTplEFail='' 
                        WHERE  FInterID='{0}'",
                        orderParaInfo.FInterID
                        ) + "\r\n";

                        txtsql = txtsql + string.Format(@"UPDATE SEOrderEntry SET FTplEStatus='1',FTplEFail='' 
                        WHERE  FInterID='{0}' AND FEntryID IN ({1})",
                        orderParaInfo.FInterID, string.Join(",", orderParaInfo.FEntryIDS)
                        ) + "\r\n";
                    }
                }
            }
            if (failureUploadOrders != null && failureUploadOrders.Count > 0)
            {
                foreach (TplStockoutUploadResponse order in failureUploadOrders)
                {
                    // A failed upload stores the warehouse's Remark as the order's failure text,
                    // with status '0'.
                    txtsql = txtsql + string.Format("UPDATE SEOrder SET FTplflat='{2}',ftplstock='{3}',FTplStatus='0' /*失败*/,FTplFail='{1}' WHERE  FBillNo='{0}'", EscapeSql(order.DeliveryCode),
                        EscapeSql(order.Remark),Convert.ToInt32(tplInfo.FWebtplType),EscapeSql(tplInfo.FWebtplID)
                        ) + "\r\n";
                    StockParaInfo orderParaInfo = orderparainfos.Find(a => { return a.FBillNo == order.DeliveryCode; });
                    if (orderParaInfo.FEntryIDS != null && orderParaInfo.FEntryIDS.Length > 0)
                    {
                        txtsql = txtsql + string.Format(@"UPDATE SEOrderEntry SET FTplEStatus='',FTplEFail='' 
                        WHERE  FInterID='{0}'",
                        orderParaInfo.FInterID
                        ) + "\r\n";
                        // The Remark is quote-doubled inline here, the same way EscapeSql does for
                        // any non-null value.
                        txtsql = txtsql + string.Format(@"UPDATE SEOrderEntry SET FTplEStatus='0',FTplEFail='{1}' 
                        WHERE  FInterID='{0}' AND FEntryID IN ({2})",
                        orderParaInfo.FInterID, (string.IsNullOrEmpty(order.Remark) ? "" : order.Remark.Replace("'", "''")) , string.Join(",", orderParaInfo.FEntryIDS)
                        ) + "\r\n";
                    }
                }
            }
            // Nothing is executed when both lists are null or empty.
            if (!string.IsNullOrEmpty(txtsql))
            {
                MidData.ExecuteSql(txtsql);
            }
        }

        /// <summary>
        /// Selects orders that uploaded successfully (status 1) to this warehouse type and ID but
        /// are not yet marked FTplIsPutIn 'Y'. These are the orders whose shipment status still
        /// needs to be queried.
        /// </summary>
        public static DataTable GetWaitStockOutStatus(WebTPLInfo tplInfo)
        {
            //待查询分拨物流订单状态
            string sql = string.Format(@"
            select t1.FInterID  as FInterID,t1.FDate,t1.FbillNo
            from SEOrder t1            
            where t1.FTplStatus=1 and t1.FTplIsPutIn<>'Y'
            and t1.FTplflat={0} and t1.ftplstock='{1}'", Convert.ToInt32(tplInfo.FWebtplType),EscapeSql(tplInfo.FWebtplID));
            try
            {
                DataTable dt = MidData.ExecuteDt(sql);
                return dt;
            }
            catch (Exception ex)
            {
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().TPLWrite("GetWaitStockOuteStatus 异常：" + ex.Message);
                }
            }
            return null;
        }

        /// <summary>
        /// For each shipped order it builds the field dictionaries, asks CreateSalesDeliverySQL for
        /// the stock bill SQL, then runs that SQL together with the order updates. Each order
        /// succeeds or fails on its own, and the outcome is logged through FlowTPLRecord.
        /// </summary>
        public static void SaveWebOnQuerytplStockOutResult(WebTPLInfo tplInfo,
        List<TplStockoutQueryResponse> sucessUploadOrders, TaskInfo task)
        {
            if (sucessUploadOrders == null)
            {
                return;
            }
            if (sucessUploadOrders.Count == 0)
            {
                return;
            }
            try
            {
                string txtsql = string.Empty;
                string err = string.Empty;


                // The key "type.ID" is looked up as a stock number to find the target warehouse
                // stock.
                string taktPara = tplInfo.FWebtplType.ToString() + "." + tplInfo.FWebtplID;
                string FSTockID = string.Empty;
                string FNGTockID = string.Empty;
                // For WHB2BSTYLE2 the last two characters of the key are replaced to give two
                // stocks. "A.B1" becomes "A.01" for normal goods and "A.02" for the other stock.
                if (tplInfo.FWebtplType == TPLType.WHB2BSTYLE2)
                {
                    FSTockID = GetStockIDbyFStockNumber(taktPara.Substring(0, taktPara.Length - 2) + "01");
                    FNGTockID = GetStockIDbyFStockNumber(taktPara.Substring(0, taktPara.Length - 2) + "02");
                }
                else
                {
                    FSTockID = GetStockIDbyFStockNumber(taktPara);
                }

                foreach (TplStockoutQueryResponse order in sucessUploadOrders)
                {
                    string FBillNO = string.Empty;
                    List<Dictionary<string, object>> dic = new List<Dictionary<string, object>>();

                    //更新入库的销售订单
                    FBillNO = order.DeliveryCode;
                    // Line numbers go through int.Parse, so "007" becomes "7" and matches the
                    // FEntryID filter. A non-numeric value throws, and the outer catch ends the
                    // whole batch.
                    IEnumerable<string> orderLineNos = order.OrderLines.Select(o => int.Parse(o.OrderLineNo).ToString());
                    string FEntryIDS = string.Join(",", orderLineNos.ToArray());
                    // Pulls the source entry rows without locking. FClassTypeID is fixed at 81,
                    // and FPrice is the auxiliary price times the order's exchange rate.
                    string new_sql = string.Format(@"select se.FItemID,/*Null as FBatchNo,Null as FKFDate,Null as FPeriodDate,Null as Fqty,*/
                    sh.FBillNo,81 FClassTypeID ,se.FInterID ,se.FEntryID ,se.FQty as FAuxQtyMust,
                    se.Fauxprice * sh.FExchangeRate as FPrice,sh.FCustID,sh.FExplanation,
                    /*Null as FSManagerID,Null as FFManagerID,*/sh.FDeptID
                     from SEOrderEntry se with(nolock) inner join SEOrder sh  with(nolock) on se.FInterID =sh.FInterID
                     where sh.FBillNo ='{0}' and se.FEntryID in ({1})  ", EscapeSql(FBillNO), FEntryIDS);
                    DataTable orderdt = MidData.ExecuteDt(new_sql);
                    // If no source rows are found, the order is only logged and skipped. Its
                    // statuses are left unchanged, so it is picked up again on the next status
                    // query.
                    if (orderdt == null || orderdt.Rows.Count == 0)
                    {
                        LogProxy.Logger().FlowTPLRecord(task, tplInfo, Kingdee.ECP.ILogger.RecordType.MESSAGE, string.Empty,
                            string.Format("销售订单{0}生成销售出库单失败：{1}", FBillNO, "获得源单信息失败"));
                        continue;
                    }
                    // The entry list is rebuilt from the raw OrderLineNo of each line that
                    // produces a dictionary. These are the entries later marked as success or
                    // failure.
                    FEntryIDS = string.Empty;
                    foreach (TplStockout entryorder in order.OrderLines)
                    {
                        // For this type the quantity, status, lot and dates come from the first
                        // stock batch only. A line without any batch is skipped entirely.
                        if (tplInfo.FWebtplType == TPLType.WHB2BSTYLE2)
                        {//只有一个
                            var stockBatch = entryorder.StockBatchs.FirstOrDefault();
                            if (stockBatch == null)
                            {
                                continue;
                            }
                            entryorder.Qty = stockBatch.Qty;
                            entryorder.Status = stockBatch.Status;
                            entryorder.Lot = stockBatch.BatchCode;
                            entryorder.Defective_Qty = stockBatch.Defective_Qty;
                            entryorder.Expiration_date = stockBatch.ExpireDate;
                            entryorder.ProductDate = stockBatch.ProductDate;

                        }

                        FEntryIDS += entryorder.OrderLineNo + ",";
                        Dictionary<string, object> fildlist = new Dictionary<string, object>();
                        // Finds the source row for this line. If no row has that FEntryID,
                        // indexing [0] throws and the outer catch stops the remaining orders.
                        DataRow orderRow = orderdt.Select("FEntryID=" + entryorder.OrderLineNo)[0];
                        fildlist.Add("FEntryID", entryorder.OrderLineNo);
                        fildlist.Add("FItemID", int.Parse(entryorder.Sku_no));
                        // A status equal to "NORMAL" in any letter case goes to the first stock.
                        // Any other status goes to the second stock, and only for WHB2BSTYLE2.
                        fildlist.Add("FStock", tplInfo.FWebtplType != TPLType.WHB2BSTYLE2 ? FSTockID : entryorder.Status.ToUpper()=="NORMAL"? FSTockID : FNGTockID);
                        fildlist.Add("FBatchNo", EscapeSql(entryorder.Lot));
                        fildlist.Add("FKFDate", string.IsNullOrEmpty(entryorder.ProductDate) ? null : EscapeSql(entryorder.ProductDate));
                        fildlist.Add("FPeriodDate", string.IsNullOrEmpty(entryorder.Expiration_date) ? null : EscapeSql(entryorder.Expiration_date));
                        // When FIsBad is 0 the good quantity is shipped; otherwise Defective_Qty
                        // is used.
                        fildlist.Add("FQty", tplInfo.FIsBad == 0 ? entryorder.Qty : entryorder.Defective_Qty);
                        fildlist.Add("FAuxQtyMust", orderRow["FAuxQtyMust"].ToString());
                        fildlist.Add("FPrice", orderRow["FPrice"].ToString());
                        fildlist.Add("FSourceBillNo", orderRow["FBillNo"].ToString());
                        fildlist.Add("FSourceTranType", orderRow["FClassTypeID"].ToString());
                        fildlist.Add("FSourceInterId", orderRow["FInterID"].ToString());
                        fildlist.Add("FSourceEntryID", orderRow["FEntryID"].ToString());
                        fildlist.Add("FSupplyID", orderRow["FCustID"].ToString());
                        fildlist.Add("FSManagerID", 0);
                        fildlist.Add("FFManagerID", 0);
                        fildlist.Add("FDeptID", orderRow["FDeptID"].ToString());
                        fildlist.Add("FROB", 1);
                        DateTime dtcon = DateTime.Now;
                        // The bill date is the warehouse confirm time if it parses, otherwise
                        // today. Either way it is written as yyyy-MM-dd.
                        if (DateTime.TryParse(order.OrderConfirmTime, out dtcon))
                        {
                            fildlist.Add("FDate", dtcon.ToString("yyyy-MM-dd"));
                        }
                        else
                        {
                            fildlist.Add("FDate", DateTime.Now.ToString("yyyy-MM-dd"));
                        }
                        // The order number and the order's own explanation are combined first,
                        // then escaped once as a whole.
                        fildlist.Add("FExplanation", EscapeSql(string.Format("由销售订单[{0}]发送第三方仓储签收后自动生成。{1}",
                        FBillNO, orderRow["FExplanation"])));
                        fildlist.Add("FSaleStyle", "100");

                        dic.Add(fildlist);
                    }
                    if (FEntryIDS.Length > 0)
                    {
                        FEntryIDS = FEntryIDS.TrimEnd(',');
                    }
                    // Reached when every line was skipped for lacking a stock batch. Nothing is
                    // written for the order.
                    if (dic.Count == 0)
                    {
                        LogProxy.Logger().FlowTPLRecord(task, tplInfo, Kingdee.ECP.ILogger.RecordType.MESSAGE, string.Empty,
                            string.Format("销售订单{0}生成销售出库单失败：{1}", FBillNO, "无出库分录"));
                        continue;
                    }
                    // err is set both ways: it holds the error text when the returned SQL is
                    // empty, and "FInterID|billno" when SQL is returned.
                    string resultsql = CreateSalesDeliverySQL(dic, out err);
                    if (string.IsNullOrEmpty(resultsql))
                    {
                        LogProxy.Logger().FlowTPLRecord(task, tplInfo, Kingdee.ECP.ILogger.RecordType.MESSAGE, string.Empty,
                            string.Format("销售订单{0}生成销售出库单失败：{1}", FBillNO, err));
                        // On failure the order gets status '0' with the message. All its entries
                        // are cleared, and the processed entries are set to '0' with the same
                        // text.
                        txtsql = string.Format("UPDATE SEOrder SET FTplStatus='0' ,FTplFail='{1}' WHERE  FBillNo='{0}'", EscapeSql(FBillNO), EscapeSql(err)
                            ) + "\r\n";
                        txtsql = txtsql + string.Format("UPDATE SEOrderEntry SET FTplEStatus='',FTplEFail='' WHERE  FInterID ={0}",
                            orderdt.Rows[0]["FInterID"].ToString()) + "\r\n";
                        txtsql = txtsql + string.Format("UPDATE SEOrderEntry SET FTplEStatus='0',FTplEFail='{2}' WHERE   FInterID ={0} AND FEntryID IN ({1})",
                            orderdt.Rows[0]["FInterID"].ToString(), FEntryIDS, EscapeSql(err)
                            ) + "\r\n";
                        MidData.ExecuteSql(txtsql);
                        continue;
                    }
                    else
                    {
                        string FBillnoAndnumber = err;

                        LogProxy.Logger().FlowTPLRecord(task, tplInfo, Kingdee.ECP.ILogger.RecordType.MESSAGE, string.Empty,
                           string.Format("销售订单{0}生成出库单成功，开始更新销售订单记录并反写操作。", FBillNO));
                        // nbn[0] is the new stock bill's FInterID and nbn[1] is its bill number.
                        // Both come from the "FInterID|billno" string.
                        string[] nbn = FBillnoAndnumber.Split(new char[] { '|' });
                        StringBuilder totalsql = new StringBuilder();

                        totalsql.Append(resultsql + "\r\n");

                        // The four Sale_Update_SEOrder_Sql templates are formatted with the new
                        // FInterID. They are appended after the bill SQL so they run after it in
                        // the same batch.
                        totalsql.Append(string.Format(Sale_Update_SEOrder_Sql1 + "\r\n", nbn[0]));
                        totalsql.Append(string.Format(Sale_Update_SEOrder_Sql2 + "\r\n", nbn[0]));
                        totalsql.Append(string.Format(Sale_Update_SEOrder_Sql3 + "\r\n", nbn[0]));
                        totalsql.Append(string.Format(Sale_Update_SEOrder_Sql4 + "\r\n", nbn[0]));

                        // FTplIsPutIn 'Y' takes the order out of the GetWaitStockOutStatus query,
                        // so it is not turned into a stock bill twice.
                        totalsql.Append(string.Format("UPDATE SEOrder SET FTplIsPutIn='Y',FTplStatus='1' ,FTplFail='生成销售出库单[{1}]成功' WHERE  FBillNo='{0}'", EscapeSql(FBillNO),nbn[1]) + "\r\n");
                        totalsql.Append(string.Format("UPDATE SEOrderEntry SET FTplEStatus='',FTplEFail='' WHERE  FInterID ={0}",
                        orderdt.Rows[0]["FInterID"].ToString()) + "\r\n");
                        totalsql.Append(string.Format("UPDATE SEOrderEntry SET FTplEStatus='1',FTplEFail='生成出库单[{2}]成功' WHERE   FInterID ={0} AND FEntryID IN ({1})",
                            orderdt.Rows[0]["FInterID"].ToString(), FEntryIDS, nbn[1]
                            ) + "\r\n");
                        // The whole batch runs in one call. Only a SqlException is handled here,
                        // and it marks the order failed the same way as the empty-SQL case above.
                        try
                        {
                            MidData.ExecuteSql(totalsql.ToString());
                            LogProxy.Logger().FlowTPLRecord(task, tplInfo, Kingdee.ECP.ILogger.RecordType.MESSAGE, string.Empty,
                              string.Format("销售订单{0}第三方仓储发货成功完成。", FBillNO));

                        }
                        catch (SqlException errs)
                        {
                            err = errs.Message;
                            LogProxy.Logger().FlowTPLRecord(task, tplInfo, Kingdee.ECP.ILogger.RecordType.MESSAGE, string.Empty,
                            string.Format("销售订单{0}生成销售出库单失败：{1}", FBillNO, err));
                            txtsql = string.Format("UPDATE SEOrder SET FTplStatus='0' ,FTplFail='{1}' WHERE  FBillNo='{0}'", EscapeSql(FBillNO), EscapeSql(err)
                                ) + "\r\n";
                            txtsql = txtsql + string.Format("UPDATE SEOrderEntry SET FTplEStatus='',FTplEFail='' WHERE  FInterID ={0}",
                                orderdt.Rows[0]["FInterID"].ToString()) + "\r\n";
                            txtsql = txtsql + string.Format("UPDATE SEOrderEntry SET FTplEStatus='0',FTplEFail='{2}' WHERE   FInterID ={0} AND FEntryID IN ({1})",
                                orderdt.Rows[0]["FInterID"].ToString(), FEntryIDS, EscapeSql(err)
                                ) + "\r\n";
                            MidData.ExecuteSql(txtsql);
                            continue;
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // Any other exception ends the loop, so orders after the failing one are left for
                // a later run.
                LogProxy.Logger().FlowTPLRecord(task, tplInfo, Kingdee.ECP.ILogger.RecordType.MESSAGE, string.Empty,
                             "SaveWebOnQuerytplStockOutResult异常：" + ex.Message);
            }
        }

        #region 取消出库
        /// <summary>
        /// Returns the bill numbers for a list of order FInterIDs, in the form used to identify
        /// orders in cancel requests.
        /// </summary>
        public static DataTable GetCancelStockOut(string orders)
        {
            if (string.IsNullOrEmpty(orders))
            {
                return null;
            }

            string sql = string.Format(@"
            select t1.FBillNo  from SEOrder t1
            where t1.FInterID in ({0})", orders);
            try
            {
                DataTable dt = MidData.ExecuteDt(sql);
                return dt;
            }
            catch (Exception ex)
            {
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().TPLWrite("GetCancelStockOut 异常：" + ex.Message);
                }
            }
            return null;
        }

        /// <summary>
        /// Marks a cancelled order status '2' with the Remark, and marks every entry of that order
        /// the same way. Entries are found through a subquery on the bill number.
        /// </summary>
        public static void SaveWebOnCanceltplStockOutResult(WebTPLInfo tplInfo, TplStockoutCancelResponse sucessResponse)
        {
            string result = string.Empty;

            result = result + string.Format(@"UPDATE t1  SET FTplStatus='2' /*已取消*/,FTplFail='{1}'
                                    FROM SEOrder t1 where t1.FBillNo='{0}'", EscapeSql(sucessResponse.DeliveryCode), (string.IsNullOrEmpty(sucessResponse.Remark) ? "" : sucessResponse.Remark.Replace("'", "''"))
                                     ) + "\r\n";

            result = result + string.Format(@"update SEOrderEntry set FTplEStatus ='2',FTplEFail ='{1}'
                where FInterID in (select FInterID from SEOrder where FBillNo ='{0}')", EscapeSql(sucessResponse.DeliveryCode), (string.IsNullOrEmpty(sucessResponse.Remark) ? "" : sucessResponse.Remark.Replace("'", "''")))
                            + "\r\n";
            if (!string.IsNullOrEmpty(result))
            {
                MidData.ExecuteSql(result);
            }
        }

        #endregion
        #endregion

        #region 创建出入库单SQL语句

        /// <summary>
        ///  生成出入库单的SQL语句
        /// </summary>
        /// <param name="conditions">单据的数据</param>   
        private static string CreateSalesDeliverySQL(List<Dictionary<string, object>> conditions, out string errMsg)
        {
            // errMsg is cleared first, so an early return after a failed check carries only the
            // check's message.
            errMsg = string.Empty;
            #region 库存检查
            // The FROB flag of the first dictionary governs the whole bill.
            // SaveWebOnQuerytplStockOutResult always sets it to 1, so its bills always go through
            // the stock check.
            if (int.Parse(conditions[0]["FROB"].ToString()) == 1)
            {
                if (!CheckedICInventoryAction(conditions, out errMsg))
                { return ""; }
            }
            #endregion

            // Bill type 21 and the current time are passed to GetNewBillID to get the new bill
            // number.
            Kingdee.K3.Dictionary dict = new Kingdee.K3.Dictionary();
            dict.Add("FBillType", "21");
            dict.Add("FDate", DateTime.Now);
            string fbillno = GetNewBillID(dict, true, "");
            string FInterID = string.Empty;

            // GetICMaxNum fills the output parameter for ICStockBill, and the select returns it as
            // a one-cell table. That value becomes the FInterID shared by the entries, the header,
            // approval and the inventory update.
            DataTable table = MidData.ExecuteDt(@"declare @p2 int
                                                        set @p2=0
                                                        exec GetICMaxNum 'ICStockBill',@p2 output,1,16394
                                                        select @p2");
            FInterID = table.Rows[0][0].ToString();
            StringBuilder strSql = new StringBuilder();
            // Nothing in this method executes the SQL it builds; it is all returned to the caller
            // to run in one batch.
            for (int i = 0; i < conditions.Count; i++)
            {
                // Quantities are multiplied by FROB, so with FROB 1 an FQty of 3 stays 3. Entries
                // are numbered 1 to n, and a missing production or expiry date becomes today's
                // short date string, quoted.
                strSql.Append(string.Format(Insert_ICStockBillEntry_Sql + "\r\n", FInterID, int.Parse(conditions[0]["FROB"].ToString()) * Convert.ToDouble(conditions[i]["FQty"]), conditions[i]["FItemID"],
                   i + 1, conditions[i]["FStock"], conditions[i]["FSourceBillNo"], conditions[i]["FSourceTranType"], conditions[i]["FSourceInterId"], conditions[i]["FSourceEntryID"]
                , 0
                , int.Parse(conditions[0]["FROB"].ToString()) * Convert.ToDouble(conditions[i]["FAuxQtyMust"]), conditions[i]["FBatchNo"],
                "'" + (conditions[i]["FKFDate"] == null ? DateTime.Today.ToShortDateString() : conditions[i]["FKFDate"]) + "'",
                "'" + (conditions[i]["FPeriodDate"] == null ? DateTime.Today.ToShortDateString() : conditions[i]["FPeriodDate"]) + "'",
                0, conditions[i]["FPrice"]
                ));
            }
            // The header insert comes after the entries. Its supplier, date, department,
            // explanation and sale style are all taken from the first dictionary.
            strSql.Append(string.Format(UpdateBillRelateData_Sql + "\r\n", FInterID));
            strSql.Append(string.Format(Insert_ICStockBill_Sql + "\r\n",
                0, conditions[0]["FSupplyID"], conditions[0]["FDate"], conditions[0]["FDate"],
                FInterID, fbillno, conditions[0]["FSManagerID"], conditions[0]["FFManagerID"],
                16394, conditions[0]["FDeptID"], 0,
                21, 0, 0,
                conditions[0]["FROB"], conditions[0]["FExplanation"],
                conditions[0]["FSaleStyle"],
                81
               ));

            //审核
            strSql.Append(string.Format(Approve_Sql + "\r\n", FInterID, 16394));

            //更新库存
            strSql.Append(string.Format(up_ICInventory_sql + "\r\n", FInterID, -1));

            string sqltxt = strSql.ToString();

            // On success errMsg carries "FInterID|billno" rather than an error, and the caller
            // splits it on '|'.
            errMsg = FInterID + "|" + fbillno;
            return sqltxt;
        }

        #region 检查库存

        /// <summary>
        ///  检查库存
        /// </summary>
        /// <param name="conditions">单据的数据</param>     
        private static bool CheckedICInventoryAction(List<Dictionary<string, object>> conditions, out string errMsg)
        {
            // Builds one SQL batch that loads the outgoing lines into a temp table and returns
            // every grouped line that would push stock below zero. A non-empty result fails the
            // check.
            StringBuilder str = new StringBuilder();

            str.Append(" CREATE TABLE #TempBill  " +
      "(FID INT IDENTITY (1,1)," +
      "FBrNo VARCHAR(10) NOT NULL DEFAULT('')," +
      "FInterID INT NOT NULL DEFAULT(0)," +
      "FEntryID INT NOT NULL DEFAULT(0)," +
      "FTranType INT NOT NULL DEFAULT(0)," +
      "FItemID INT NOT NULL DEFAULT(0)," +
      "FBatchNo NVARCHAR(255) NOT NULL DEFAULT('')," +
      "FMTONo NVARCHAR(255) NOT NULL DEFAULT('')," +
      "FAuxPropID INT NOT NULL DEFAULT(0)," +
      "FStockID INT NOT NULL DEFAULT(0)," +
      "FStockPlaceID INT NOT NULL DEFAULT(0)," +
      "FKFPeriod INT NOT NULL DEFAULT(0)," +
      "FKFDate VARCHAR(20) NOT NULL DEFAULT('')," +
      "FQty DECIMAL(28,10) NOT NULL DEFAULT(0)," +
      "FSecQty DECIMAL(28,10) NOT NULL DEFAULT(0)" +
      ")" +
      " ");

            // Parses both values with Convert.ToDateTime and returns the whole days between them.
            // An expiry 365 days after the production date gives "365".
            Func<string, string, string> getDaysBetween = (dateStart, dateEnd) =>
            {
                DateTime dt_start = Convert.ToDateTime(dateStart);
                DateTime dt_end = Convert.ToDateTime(dateEnd);
                return dt_end.Subtract(dt_start).Days.ToString();
            };
            for (int i = 0; i < conditions.Count; i++)
            {
                string FKFPeriod = string.Empty;
                string fkfdate = string.Empty;
                // If either date is missing, the shelf-life period is "0".
                if (conditions[i]["FPeriodDate"] == null || conditions[i]["FKFDate"] == null)
                {
                    FKFPeriod = "0";
                }
                else
                {
                    FKFPeriod = getDaysBetween(conditions[i]["FKFDate"].ToString(), conditions[i]["FPeriodDate"].ToString());
                }

                // With a zero period the date column is written as an empty string, the same as
                // the temp table's default.
                if (FKFPeriod == "0")
                {
                    fkfdate = "''";
                }
                else
                {
                    fkfdate = "'" + conditions[i]["FKFDate"] + "'";
                }
                str.Append("INSERT INTO #TempBill\r\n");
                str.Append("(FBrNo,FInterID,FEntryID,FTranType,FItemID\r\n");
                str.Append(",FBatchNo,FMTONo,FAuxPropID,FStockID,FStockPlaceID\r\n");
                str.Append(",FKFPeriod,FKFDate,FQty,FSecQty)\r\n");
                str.Append("VALUES\r\n");
                str.Append("(\r\n");
                // The entry ID is the loop index followed by the digit 1. Index 0 gives 01, index
                // 2 gives 21 and index 10 gives 101. FInterID is always 1 and the transaction type
                // 21.
                str.Append("'',1" + ",").Append(i).Append(1).Append("/*FEntryID*/,21" + "," + conditions[i]["FItemID"] + "/*FItemID*/\r\n");
                str.Append(",'" + conditions[i]["FBatchNo"] + "','',0/*FAuxPropID*/," + conditions[i]["FStock"] + "/*FDCStockID*/,0\r\n");
                // Quantities go in negated, so summing them gives the total to be taken from each
                // stock key.
                str.Append("," + FKFPeriod + "," + fkfdate + ",-1*" + conditions[i]["FQty"] + "/*FQty*/,-1*" + conditions[i]["FQty"] + "/*FSecQty*/)\r\n");
            }
            // Lines sharing item, batch, stock and dates are summed before comparing with
            // ICInventory. With 5 on hand and lines of 3 and 4, the sum is 5 − 7 = −2, which is
            // flagged. A missing inventory row counts as 0, and only stocks with FUnderStock = 0
            // are reported.
            str.Append(@"
        SELECT t2.FName,t3.FName as FItemName,t3.FNumber 
        FROM 
           (SELECT FItemID,FBatchNo,FMTONo,FAuxPropID,FStockID,FStockPlaceID,FKFPeriod,FKFDate
          ,SUM(FQty) AS FQty,SUM(FSecQty) AS FSecQty
   FROM #TempBill
   GROUP BY FItemID,FBatchNo,FMTONo,FAuxPropID,FStockID,FStockPlaceID,FKFPeriod,FKFDate
  ) u1 
        INNER JOIN t_ICItem t3 on u1.FItemID =t3.FItemID   
        LEFT JOIN
           ICInventory t1 
            ON t1.FItemID=u1.FItemID AND t1.FBatchNo=u1.FBatchNo AND t1.FMTONo=u1.FMTONo AND t1.FAuxPropID=u1.FAuxPropID
     AND t1.FStockID=u1.FStockID AND t1.FStockPlaceID=u1.FStockPlaceID 
      AND t1.FKFPeriod=u1.FKFPeriod AND t1.FKFDate=u1.FKFDate   
        LEFT JOIN dbo.t_Stock t2 ON u1.FStockID=t2.FItemID 
        WHERE 
        (ISNULL(t1.FQty,0)+ISNULL(u1.FQty,0))<0 
        AND 
        t2.FUnderStock=0

        DROP TABLE #TempBill
        
");
            // The temp table is created and dropped within this one batch.
            DataTable dt = MidData.ExecuteDt(str.ToString());
            // Each returned row adds its item number and name to the message, and the bill is
            // rejected.
            if (dt.Rows.Count > 0)
            {
                errMsg = "以下物料(代码 名称)所属仓库不能为负库存！";
                foreach (DataRow dr in dt.Rows)
                {
                    errMsg += "\r\n" + dr["FNumber"].ToString() + " " + dr["FItemName"].ToString();
                }
                return false;
            }
            errMsg = string.Empty;
            return true;
        }
        #endregion
        #endregion
    }
}
