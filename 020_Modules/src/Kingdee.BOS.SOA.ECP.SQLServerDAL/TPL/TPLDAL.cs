/*
 * Builds SQL text and runs it through MidData to move third-party warehouse data in and out of the
 * ERP tables. Vendor upload flags live in t_Vendor. Remote transfer orders pass through several
 * steps that share state in the FTplStatus, FTplResult and FTplQueryStatus columns:
 * GetWaitUploadTransfer and GetTransferEntry pick orders to send, SaveWebOnUploadtplTransferResult
 * records the upload, GetWaitTransferQueryStatus picks orders to poll, and
 * SaveWebOnQuerytplTransferResult stores received quantities and calls CreateOthersInStock to
 * generate and check stock bills. Return orders follow a similar path through GetWaitUploadReturn
 * and SaveWebOnUploadtplReturnResult. Read methods catch exceptions and return null or false,
 * logging only when ECPConfig.LogLevel is above 3.
 */
using Kingdee.ECP.KISOpAdapter;
using Kingdee.ECP.Model;
using Kingdee.ECP.Model.TPL;
using Kingdee.ECP.Resources;
using Kingdee.Order100.SDK;
using Kingdee.Order100.SDK.Model;
using Kingdee.Order100.SDK.Response;
using Kingdee.K3.PUBLIC.COMMON;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Kingdee.Utilities.Logs;
using Kingdee.ECP.ILogger;
using Kingdee.ECP.LogFactory;
using System.Text;

namespace Kingdee.ECP.SQLServerDAL
{

    /// <summary>
    /// 第三方仓储转储DAL
    /// </summary>
    public partial class TPLDAL
    {

        /// <summary>
        /// Returns true only when a t_Vendor row exists for the ID with FIsUpload=1. An empty ID, a
        /// null or empty table, or a query exception all give false. vendorID is placed into the
        /// SQL unquoted, so it must be numeric text.
        /// </summary>
        public static bool CheckVendorIsUpload(string vendorID)
        {
            // An empty ID cannot match a vendor, so the query is skipped.
            if (string.IsNullOrEmpty(vendorID))
            {
                return false;
            }
            //检查是否已同步
            string sql = string.Format("SELECT 1 FROM t_Vendor WHERE  FVendorID={0} AND FIsUpload=1", vendorID);
            try
            {
                DataTable dt = MidData.ExecuteDt(sql);
                if (dt == null || dt.Rows.Count == 0)
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                // A failing query is logged only at log levels above 3; otherwise it is silent and
                // the method falls through to false.
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().TPLWrite("GetWaitVendorUploadInfo 异常：" + ex.Message);
                }
            }
            return false;
        }
        /// <summary>
        /// Inserts the t_Vendor row if none exists for the ID, and otherwise updates it. The name
        /// is read from t_Item using the same ID, and stays NULL when no item row exists. isSucess
        /// becomes 1 or 0 through Convert.ToInt16. FUploadDate is set to the server time in both
        /// branches. Single quotes in remark are doubled, so "it's" is stored as "it's".
        /// </summary>
        public static void SaveUploadVendorResult(WebTPLInfo tplInfo, string vendorID, bool isSucess = true, string remark = "")
        {
            string sql = string.Format(@"
        DECLARE @FVendorName VARCHAR(255)
        SELECT @FVendorName=FName FROM t_Item WHERE FItemID={0}
        IF(NOT EXISTS(SELECT 1 FROM t_vendor WHERE FVendorID={0}))
          INSERT INTO [t_Vendor]
           ([FVendorID]
           ,[FVendorName]
           ,[FIsUpload]
           ,[FRemark]
           ,[FUploadDate])
     VALUES
           ({0}
           ,@FVendorName
           ,{1}
           ,'{2}'
           ,GETDATE())
        ELSE
            UPDATE t_Vendor SET FVendorName=@FVendorName,FIsUpload={1},FRemark='{2}',FUploadDate=GETDATE()
            WHERE FVendorID={0}
        ", vendorID, Convert.ToInt16(isSucess), remark.Replace("'", "''")
                     );
            if (!string.IsNullOrEmpty(sql))
            {
                MidData.ExecuteSql(sql);
            }
        }
        /// <summary>
        /// 获取未同步到第三方仓储的商品
        /// </summary>
        public static DataTable GetNotExistUploadItemForTransfer(WebTPLInfo tplInfo, string orders, string entrys)
        {
            // orders is a single FID and entrys is a comma-separated list of entry IDs used in an
            // IN clause. An empty orders value returns null without querying.
            if (string.IsNullOrEmpty(orders))
            {
                return null;
            }
            // Returns the entry items that have no IC_WebtplGoods row for this FWebtplType.
            // Through the CASE in the fourth argument, a goods row with an empty FWebtplID counts
            // as belonging to every warehouse ID, so it also hides the item. For example, a goods
            // row with FWebtplID '' suppresses the item for tplInfo.FWebtplID 'A'.
            string sql = string.Format(@"
              SELECT t1.FItemID,t2.FName,t2.FNumber FROM ic_RemoteTransferOrderEntry t1
            LEFT JOIN dbo.t_ICItem t2 ON t1.FItemID=t2.FItemID
            WHERE FID={0} AND FEntryID IN ({1})
            AND NOT EXISTS(SELECT 1 FROM  IC_WebtplGoods t3 WHERE t1.FItemID=t3.FItemID
            and t3.FWebTplType={2} {3} )", orders, entrys, Convert.ToInt32(tplInfo.FWebtplType),

            string.Format("and (case t3.FWebtplID  when '' then '{0}' else t3.FWebtplID end )='{0}'", tplInfo.FWebtplID));
            try
            {
                DataTable dt = MidData.ExecuteDt(sql);
                return dt;
            }
            catch (Exception ex)
            {
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().TPLWrite("GetNotExistUploadItemForReturn 异常：" + ex.Message);
                }
            }
            return null;
        }
        /// <summary>
        /// Builds one batch of header updates. For a successful upload it sets FTplStatus=1 and
        /// clears FTplResult, which is the state GetWaitTransferQueryStatus polls for. For a
        /// failure it sets FTplStatus=0 and stores the remark, so GetWaitUploadTransfer picks the
        /// order up again. Responses whose matched StockParaInfo has no entry IDs produce no
        /// statement.
        /// </summary>
        public static void SaveWebOnUploadtplTransferResult(WebTPLInfo tplInfo, List<TplPurchaseOrderUploadResponse> sucessUploadOrders,
    List<TplPurchaseOrderUploadResponse> failureUploadOrders,
    List<StockParaInfo> poorderparainfos)
        {
            string sql = string.Empty;
            if (sucessUploadOrders != null && sucessUploadOrders.Count > 0)
            {
                foreach (TplPurchaseOrderUploadResponse order in sucessUploadOrders)
                {

                    // Responses are matched to their parameter record by comparing FBillNo with
                    // the response's Orderid, and the header is updated by that record's FInterID.
                    StockParaInfo webOrderEntryInfo = poorderparainfos.Find(a => a.FBillNo == order.Orderid);
                    if (webOrderEntryInfo.FEntryIDS != null && webOrderEntryInfo.FEntryIDS.Length > 0)
                    {
                        sql += string.Format("update ic_RemoteTransferOrder set FTplStatus =1,FTplResult='' where FID={0}", webOrderEntryInfo.FInterID) + "\r\n";
                    }
                }
            }
            if (failureUploadOrders != null && failureUploadOrders.Count > 0)
            {
                foreach (TplPurchaseOrderUploadResponse order in failureUploadOrders)
                {

                    StockParaInfo webOrderEntryInfo = poorderparainfos.Find(a => a.FBillNo == order.Orderid);
                    if (webOrderEntryInfo.FEntryIDS != null && webOrderEntryInfo.FEntryIDS.Length > 0)
                    {
                        // Quotes in the failure remark are doubled before they go into the SQL
                        // literal.
                        sql += string.Format("update ic_RemoteTransferOrder set FTplStatus =0,FTplResult='{1}' where FID={0}", webOrderEntryInfo.FInterID, order.Remark.Replace("'", "''")) + "\r\n";
                    }
                }
            }
            // Statements are joined with CRLF and sent in one ExecuteSql call; nothing is sent
            // when neither list produced a statement.
            if (!string.IsNullOrEmpty(sql))
            {
                MidData.ExecuteSql(sql);
            }
        }
        /// <summary>
        /// task.TaskPara must be a comma-separated list of FIDs for the IN clause. Only orders with
        /// FTplStatus -1 or 0 are returned, so an order already marked 1 by a successful upload is
        /// not sent again. FSupplyID, erp_order_type 10 and the empty supplier name and phone are
        /// constant columns.
        /// </summary>
        public static DataTable GetWaitUploadTransfer(WebTPLInfo tplInfo, TaskInfo task)
        {
            string sql = string.Format(@"
            select t1.FID as FInterID,t1.FDate,t2.FName AS FEmpName,t2.FMobilePhone,0 as FSupplyID
            ,10 as erp_order_type,t1.FbillNo,t1.FTplStatus,'' as FSupplyName,'' as FSupplyPhone
            from ic_RemoteTransferOrder t1
            left join t_Emp t2 on t1.FEmpiD=t2.FItemID
            where t1.FID in ({0}) and t1.FTplStatus in (-1,0)", task.TaskPara);
            try
            {
                DataTable dt = MidData.ExecuteDt(sql);
                return dt;
            }
            catch (Exception ex)
            {
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().TPLWrite("GetWaitUploadTransfer 异常：" + ex.Message);
                }
            }
            return null;
        }
        /// <summary>
        /// Returns every entry of the given FIDs, with FOutQty exposed as FQty. The entry's
        /// FDCStockID is mapped to a warehouse FWebtplID through IC_WebtplToStorage, and FTplItemID
        /// is taken from the goods row for that item and that warehouse. Because all joins are LEFT
        /// joins, entries without a stock or goods mapping still appear, with null FWebtplID or
        /// FTplItemID. with(nolock) lets the read skip waiting on locks.
        /// </summary>
        public static DataTable GetTransferEntry(WebTPLInfo tplInfo, TaskInfo task, string orderFid)
        {
            string sql = string.Format(@"
            select entry.FID as FInterID,entry.FEntryID,entry.FItemID,entry.FOutQty as FQty,entry.FIndex ,entry.FBatchNo ,
            head.FDate,stock.FWebtplID as FWebtplID,item.FBarcode ,item.FName,goods.FTplItemID
            from ic_RemoteTransferOrderEntry entry with(nolock)  left join ic_RemoteTransferOrder head with(nolock)  on entry.FID=head.FID
            left join IC_WebtplToStorage stock with(nolock)  on entry.FDCStockID=stock.FStockID 
            left join t_ICItem item with(nolock) on entry.FItemID=item.FItemID
            left join IC_WebtplGoods goods with(nolock) on entry.FItemID=goods.FItemID and goods.FWebtplID=stock.FWebtplID
            where entry.FID in ({0})", orderFid);
            try
            {
                DataTable dt = MidData.ExecuteDt(sql);
                return dt;
            }
            catch (Exception ex)
            {
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().TPLWrite("GetTransferEntry 异常：" + ex.Message);
                }
            }
            return null;
        }
        /// <summary>
        /// Selects orders that uploaded successfully (FTplStatus 1 and empty FTplResult) and have
        /// fewer than 5 failed queries, and whose destination stock maps to this warehouse ID. The
        /// INNER JOIN drops orders whose stock is unmapped. An order leaves this set after its
        /// fifth failed query or once CreateOthersInStock writes a non-empty FTplResult.
        /// </summary>
        public static DataTable GetWaitTransferQueryStatus(WebTPLInfo tplInfo)
        {
            string sql = string.Format(@"
             select t1.FID as FInterID,t1.FDate,t1.FbillNo
            from ic_RemoteTransferOrder t1 inner join IC_WebtplToStorage t2 on t1.FDCStockID=t2.FStockID      
            where t1.FTplStatus=1 and FTplResult='' and t1.FTplQueryStatus<5  and t2.FWebtplID='{0}'
            ", tplInfo.FWebtplID);
            try
            {
                DataTable dt = MidData.ExecuteDt(sql);
                return dt;
            }
            catch (Exception ex)
            {
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().TPLWrite("GetWaitTransferQueryStatus 异常：" + ex.Message);
                }
            }
            return null;
        }
        /// <summary>
        /// Stores the received quantities for successful query responses, then runs
        /// CreateOthersInStock for them. Failed responses increment the order's query counter.
        /// CreateOthersInStock runs before the batch built here is executed at the end of the
        /// method.
        /// </summary>
        public static void SaveWebOnQuerytplTransferResult(WebTPLInfo tplInfo, List<TplPurchaseOrderQueryResponse> sucessUploadOrders, TaskInfo task, List<TplPurchaseOrderQueryResponse> failureUploadOrders)
        {
            // count holds the value ExecuteSql returns. It stays 0 when no SQL was built, and the
            // failure message is logged in that case too.
            int count = 0;
            string sql = string.Empty;
            if (sucessUploadOrders != null && sucessUploadOrders.Count > 0)
            {
                LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, string.Empty, "保存异地调拨单已入库数据！");
                foreach (TplPurchaseOrderQueryResponse order in sucessUploadOrders)
                {
                    List<string> entryList = new List<string>();
                    foreach (var entry in order.DetailList)
                    {
                        // entryList keeps one UPDATE per ERP line number, even when the detail
                        // list holds several rows for the same line.
                        if (!entryList.Contains(entry.Erp_order_line_num))
                        {
                            entryList.Add(entry.Erp_order_line_num);
                            // FInQty sums the Qty of the line's rows with Inventory_sts 10 and
                            // FBadQty those with 20, and FDiffQty is what remains of FOutQty.
                            // Example: rows (8, 10), (1, 10) and (2, 20) with FOutQty 12 give
                            // FInQty 9, FBadQty 2 and FDiffQty 1. Int32.Parse throws on a
                            // non-numeric status, and nothing here catches it.
                            sql += string.Format(@"UPDATE ic_RemoteTransferOrderEntry set FInQty ={2},FBadQty ={3}
                        ,FDiffQty =FOutQty -{2}-{3}
                        where FID in (select FID from ic_RemoteTransferOrder where FbillNo ='{0}')
                        and FEntryID ='{1}'", (order.Orderid ?? string.Empty).Replace("'", "''"), (entry.Erp_order_line_num ?? string.Empty).Replace("'", "''"),
                                                                 order.DetailList.Where(m => m.Erp_order_line_num == entry.Erp_order_line_num && Int32.Parse(m.Inventory_sts) == 10)
                                                                     .Sum(n => Convert.ToDecimal(n.Qty)),
                                                                order.DetailList.Where(m => m.Erp_order_line_num == entry.Erp_order_line_num && Int32.Parse(m.Inventory_sts) == 20)
                                                                     .Sum(n => Convert.ToDecimal(n.Qty))) + "\r\n";
                        }
                    }
                }
                CreateOthersInStock(tplInfo, sucessUploadOrders, task);
            }
            if (failureUploadOrders != null && failureUploadOrders.Count > 0)
            {
                foreach (var order in failureUploadOrders)
                {
                    // Each failed query adds 1 to FTplQueryStatus, which feeds the limit of fewer
                    // than 5 in GetWaitTransferQueryStatus.
                    sql += string.Format(@" update ic_RemoteTransferOrder set FTplQueryStatus =FTplQueryStatus+1 where FBillNo ='{0}' ", (order.Orderid ?? string.Empty).Replace("'", "''")) + "\r\n";
                }
            }
            if (!string.IsNullOrEmpty(sql))
            {
                count = MidData.ExecuteSql(sql);
            }
            if (count == 0)
            {
                LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, string.Empty, "异地调拨单更新查询成功状态及实际入库数失败。");
            }
            else
            {
                LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, string.Empty, "异地调拨单更新查询成功状态及实际入库数成功。");
            }
        }
        /// <summary>
        /// For each successful order, creates a stock bill from the transfer entries and the
        /// response details, checks it, and marks the transfer. Each order has its own try/catch,
        /// so one failing order does not stop the rest. The bill's FInterID comes from GetICMaxNum,
        /// and its bill number comes from GetNewBillID.
        /// </summary>
        public static void CreateOthersInStock(WebTPLInfo tplInfo, List<TplPurchaseOrderQueryResponse> sucessUploadOrders, TaskInfo task)
        {
            if (sucessUploadOrders == null || sucessUploadOrders.Count == 0)
            {
                return;
            }
            foreach (var order in sucessUploadOrders)
            {
                string FBillNo = order.Orderid;
                string billNoSql = (FBillNo ?? string.Empty).Replace("'", "''");
                LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, string.Empty, "异地调拨单：" + FBillNo + "开始自动下推生成其它入库单！");
                try
                {
                    DataTable conditions;
                    // Bill type "10" and the current time are passed to GetNewBillID; the returned
                    // newID becomes the header's bill number argument.
                    Kingdee.K3.Dictionary dic = new Kingdee.K3.Dictionary();
                    dic.Add("FBillType", "10");
                    dic.Add("FDate", System.DateTime.Now);
                    string newID = GetNewBillID(dic, true, "");
                    string sid = string.Empty;
                    // Reads every entry of the order by bill number, with quotes doubled. The
                    // constant columns (FSourceTranTypeID, FBillTypeID 0, FSupplyID 0) and
                    // GETDATE() as FDate give every row the same header values.
                    conditions = MidData.ExecuteDt(string.Format(@"select entry.FInQty as FQty,entry.FItemID,entry.FDCStockID ,entry.FDCSPID,
                            entry.FOutQty as FAuxQtyMust/*应收数量*/,entry.FBatchNo,
                            entry.FID as FSourceInterID,entry.FEntryID as FSourceEntryID,
                             head.FbillNo as FSourceBillNo,1014315 as FSourceTranTypeID
                            , 0 as FBillTypeID,head.FDeptID,0 as FSupplyID,GETDATE() as FDate,
                            entry.FKFPeriod ,entry.FPeriodDate ,entry.FKFDate,entry.FAuxPlanPrice
                            from ic_RemoteTransferOrderEntry entry
                            inner join ic_RemoteTransferOrder head on entry.FID =head.FID                           
                            where head.FbillNo='{0}'", billNoSql));
                    // With no entry rows the order is only logged and skipped; its transfer status
                    // is left unchanged.
                    if (conditions == null || conditions.Rows.Count == 0)
                    {
                        LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, string.Empty, "异地调拨单：" + FBillNo + "获取单据数据失败！");
                        continue;
                    }
                    var FBillTypeID = conditions.Rows[0]["FBillTypeID"];
                    // Header values come from the first row. A DBNull FDeptID turns into ""
                    // through ToString, and that case is replaced with 0.
                    var FDeptId = !string.IsNullOrEmpty(conditions.Rows[0]["FDeptID"].ToString()) ? conditions.Rows[0]["FDeptID"] : 0;
                    var FSupplyID = conditions.Rows[0]["FSupplyID"] != null ? conditions.Rows[0]["FSupplyID"] : 0;
                    var FStockID = conditions.Rows[0]["FDCStockID"];
                    // FChecker and FCurrentDate both take the FDate column, which is the server
                    // time at query.
                    var FChecker = conditions.Rows[0]["FDate"];
                    var FCurrentDate = conditions.Rows[0]["FDate"];
                    int FExchangeRateType = 0;
                    int FCurrencyID = 0;
                    int FAccountID = 16394;
                    // GetICMaxNum returns the new ID through the @p2 output parameter. That ID
                    // (sid) keys the entry rows, the relate update, the header, the inventory
                    // update and the check step.
                    DataTable dt1 = MidData.ExecuteDt(@"declare @p2 int
                                                        set @p2=0
                                                        exec GetICMaxNum 'ICStockBill',@p2 output,1,16394
                                                        select @p2");
                    sid = dt1.Rows[0][0].ToString();
                    StringBuilder sql = new StringBuilder();
                    for (int i = 0; i < conditions.Rows.Count; i++)
                    {
                        // The first detail row whose line number equals the entry's FSourceEntryID
                        // as text supplies the quantity, lot and expiration date for this entry.
                        var orderStatus = order.DetailList.FirstOrDefault(a => a.Erp_order_line_num == conditions.Rows[i]["FSourceEntryID"].ToString());
                        // An entry is skipped when no detail row matches or when its Qty is the
                        // exact string "0"; a value such as "0.00" still passes this check.
                        if (orderStatus != null && orderStatus.Qty != "0")
                        {
                            // An empty FDCSPID (DBNull) is written as 0.
                            var FDCSPID = string.IsNullOrEmpty(conditions.Rows[i]["FDCSPID"].ToString()) ? "0" : conditions.Rows[i]["FDCSPID"];
                            // The entry number is i+1 over all fetched rows, so skipped rows leave
                            // gaps; with row 2 skipped, the entries are numbered 1 and 3. FKFDate
                            // and the expiration date are passed already wrapped in quotes. A
                            // DBNull FAuxPlanPrice becomes 0.
                            sql.Append(string.Format(Insert_ICStockBillEntry_Sql + "\r\n", sid, Convert.ToDecimal(orderStatus.Qty), conditions.Rows[i]["FItemID"].ToString(), (i + 1), conditions.Rows[i]["FDCStockID"].ToString(), conditions.Rows[i]["FSourceBillNo"].ToString(), conditions.Rows[i]["FSourceTranTypeID"].ToString(), conditions.Rows[i]["FSourceInterID"].ToString(), conditions.Rows[i]["FSourceEntryID"].ToString(), FDCSPID, conditions.Rows[i]["FAuxQtyMust"].ToString(), (orderStatus.Lot ?? string.Empty).Replace("'", "''"), "'" + conditions.Rows[i]["FKFDate"].ToString() + "'"
                                , "'" + (orderStatus.Expiration_date ?? string.Empty).Replace("'", "''") + "'", (System.DBNull.Value.Equals(conditions.Rows[i]["FAuxPlanPrice"]) ? "0" : conditions.Rows[i]["FAuxPlanPrice"].ToString()), 0));
                        }
                    }

                    sql.Append(string.Format(UpdateBillRelateData_Sql + "\r\n", sid));
                    // The header is appended after the entries and the relate update, and its
                    // remark names the source transfer bill. All of these go out in a single
                    // ExecuteSql call.
                    sql.Append(string.Format(Insert_ICStockBill_Sql + "\r\n", 0, FSupplyID, FChecker, FCurrentDate, sid, newID,
                                   FCurrencyID, FExchangeRateType, FAccountID, FDeptId, 0,
                                   10,
                                   FBillTypeID, FStockID, 1, string.Format("由第三方仓储对异地调拨单[{0}]收货后自动生成", FBillNo), "NULL", conditions.Rows[0]["FSourceTranTypeID"].ToString()));
                    string sqlText1 = sql.ToString();
                    MidData.ExecuteSql(sqlText1);
                    // A second batch updates inventory for sid and then marks the bill checked
                    // with FStatus=1 and the check date.
                    string sqlText = string.Format(up_ICInventory_sql, sid, 1) + "\r\n";
                    sqlText += string.Format(@"Update ICStockBill Set FCheckerID=16394,FStatus=1,FCheckDate=getdate() WHERE FInterID={0}
                    IF  Exists(Select 1 From Syscolumns Where name='FMultiCheckStatus'  AND id=object_id('ICStockBill'))
                    Exec ('UPDATE ICStockBill SET  FMultiCheckStatus=0     WHERE FInterID={0} ')
                    ", sid);
                    // A non-empty FTplResult with FTplStatus 1 keeps the order out of both
                    // GetWaitUploadTransfer and GetWaitTransferQueryStatus.
                    sqlText += string.Format("update ic_RemoteTransferOrder set FTplStatus =1,FTplResult='{1}' where FBillNo='{0}'", billNoSql, "自动下推生成其它入库单成功") + "\r\n";
                    MidData.ExecuteSql(sqlText);
                    LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, string.Empty, "异地调拨单：" + FBillNo + "自动入库操作成功！");
                }
                catch (Exception ex)
                {
                    // Any exception sets FTplStatus=0 with the message, quotes doubled, which
                    // makes the order eligible for upload again. A bill inserted by the first
                    // batch before the failure stays in place; only the transfer header changes
                    // here.
                    string sqlTextError = string.Format("update ic_RemoteTransferOrder set FTplStatus =0,FTplResult='{1}' where FBillNo='{0}'", billNoSql, ex.Message.Replace("'", "''")) + "\r\n";
                    MidData.ExecuteSql(sqlTextError);
                    LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Normal, string.Empty, "异地调拨单：" + FBillNo + "自动下推生成其它入库单失败！" + ex.Message);
                }
            }
        }
        #region 保存第三方退货数据接口返回数据
        /// <summary>
        /// Response objects are cast according to tplInfo.FWebtplType. For Westock they are
        /// TplPurchaseOrderUploadResponse matched by Orderid; for every other type they are
        /// TplReturnOrderUploadResponse matched by OrderCode. A success sets the entries'
        /// FTplReturnStatus to '1' and the refund records' FStatus to 1. A failure sets '0' with
        /// the remark and FStatus 2. FEntryIDS is joined into the IN list; for example, {3,5} gives
        /// IN (3,5).
        /// </summary>
        public static void SaveWebOnUploadtplReturnResult(WebTPLInfo tplInfo,
      List<object> sucessUploadOrders,
      List<object> failureUploadOrders,
      List<StockParaInfo> poorderparainfos)
        {
            string sql = string.Empty;
            if (sucessUploadOrders != null && sucessUploadOrders.Count > 0)
            {
                foreach (var order in sucessUploadOrders)
                {
                    StockParaInfo webOrderEntryInfo;
                    if (tplInfo.FWebtplType == Resources.TPLType.Westock)
                    {
                        // The as-cast must match the element type of the list for this warehouse
                        // type, or the Orderid lookup has no object to read.
                        webOrderEntryInfo = poorderparainfos.Find(a => a.FBillNo == (order as Kingdee.Order100.SDK.Response.TplPurchaseOrderUploadResponse).Orderid);
                    }
                    else
                    {
                        webOrderEntryInfo = poorderparainfos.Find(a => a.FBillNo == (order as TplReturnOrderUploadResponse).OrderCode);
                    }
                    if (webOrderEntryInfo.FEntryIDS != null && webOrderEntryInfo.FEntryIDS.Length > 0)
                    {
                        sql += string.Format(@"UPDATE IC_Web2ERPOrdersEntry SET FTplReturnStatus='{0}',FTplReturnFail='' 
                        WHERE  FID='{1}' AND FEntryID IN ({2})", "1", webOrderEntryInfo.FInterID, string.Join(",", webOrderEntryInfo.FEntryIDS)) + "\r\n";
                        // Only for the GD type does a success also store the returned
                        // ReturnOrderId on the order's extension row.
                        if (tplInfo.FWebtplType == Resources.TPLType.GD)
                        {
                            sql += string.Format(@"UPDATE IC_Web2ERPOrdersEx SET FTplReturnOrderID='{0}'
                            WHERE  FID='{1}' ", (order as TplReturnOrderUploadResponse).ReturnOrderId, webOrderEntryInfo.FInterID) + "\r\n";
                        }
                        sql += string.Format(@"UPDATE IC_TPLRefundRecord SET FStatus=1
                        WHERE  FID='{0}' AND FEntryID IN ({1})", webOrderEntryInfo.FInterID, string.Join(",", webOrderEntryInfo.FEntryIDS)) + "\r\n";
                    }
                }
            }
            if (failureUploadOrders != null && failureUploadOrders.Count > 0)
            {
                foreach (var order in failureUploadOrders)
                {
                    StockParaInfo webOrderEntryInfo;
                    string failremark = string.Empty;
                    if (tplInfo.FWebtplType == Resources.TPLType.Westock)
                    {
                        webOrderEntryInfo = poorderparainfos.Find(a => a.FBillNo == (order as Kingdee.Order100.SDK.Response.TplPurchaseOrderUploadResponse).Orderid);
                        failremark = (order as Kingdee.Order100.SDK.Response.TplPurchaseOrderUploadResponse).Remark;
                    }
                    else
                    {
                        webOrderEntryInfo = poorderparainfos.Find(a => a.FBillNo == (order as TplReturnOrderUploadResponse).OrderCode);
                        failremark = (order as TplReturnOrderUploadResponse).Remark;
                    }
                    // Failures with no entry IDs write nothing, so their entries keep their
                    // previous return status.
                    if (webOrderEntryInfo.FEntryIDS != null && webOrderEntryInfo.FEntryIDS.Length > 0)
                    {
                        sql += string.Format(@"UPDATE IC_Web2ERPOrdersEntry SET FTplReturnStatus='{0}',FTplReturnFail='{3}' 
                        WHERE  FID='{1}' AND FEntryID IN ({2})", "0", webOrderEntryInfo.FInterID, string.Join(",", webOrderEntryInfo.FEntryIDS),
                            failremark.Replace("'", "''")) + "\r\n";
                        sql += string.Format(@"UPDATE IC_TPLRefundRecord SET FStatus=2
                        WHERE  FID='{0}' AND FEntryID IN ({1})", webOrderEntryInfo.FInterID, string.Join(",", webOrderEntryInfo.FEntryIDS)) + "\r\n";
                    }
                }
            }
            // The success and failure statements run together in one batch, and only when at least
            // one was built.
            if (!string.IsNullOrEmpty(sql))
            {
                MidData.ExecuteSql(sql);
            }
        }
        /// <summary>
        /// orders is a comma-separated list of entry IDs. The query returns the order headers that
        /// have any such entry whose FTplReturnStatus is neither '1' nor '2', with erp_order_type
        /// 20 and FOrderID exposed as FBillNo. An entry marked '1' by a successful upload is
        /// excluded next time, while a failure ('0') keeps it eligible.
        /// </summary>
        public static DataTable GetWaitUploadReturn(WebTPLInfo tplInfo, string orders)
        {
            string sql = string.Format(@"
             SELECT  t1.FID as FInterID,t1.FUniqueCode,t1.FOrderID As FBillNo,20 AS erp_order_type,t1.FOrderDate as FDate,t2.FName AS FEmpName,t2.FMobilePhone,
            0 as FSupplyID,t3.FTplOrderID
            FROM  IC_Web2ERPOrders t1  with(nolock) LEFT JOIN t_Emp t2 ON t1.FEmpID=t2.FItemID
            left join IC_Web2ERPOrdersEx t3 on t1.FID =t3.FID 
            WHERE  t1.FID in (select distinct FID from IC_Web2ERPOrdersEntry with(nolock)  where 
            FEntryID IN({0}) AND FTplReturnStatus Not IN ('1','2'))", orders);
            try
            {
                DataTable dt = MidData.ExecuteDt(sql);
                return dt;
            }
            catch (Exception ex)
            {
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().TPLWrite("GetWaitUploadReturn 异常：" + ex.Message);
                }
            }
            return null;
        }
        #endregion
    }
}
