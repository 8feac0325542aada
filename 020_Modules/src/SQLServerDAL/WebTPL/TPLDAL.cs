/*
 * Persists the results that come back from a third-party warehouse for purchase and sales orders,
 * and turns confirmed purchase-order receipts into stock-in bills. Each Save method builds one
 * batch of SQL text in memory, quoting values inline and doubling single quotes in remarks, and
 * then sends the whole batch to MidData.ExecuteSql in a single call.
 * GetWaitPurchaseOrderQueryStatus picks the orders that still need a receipt query. After a query
 * succeeds, SaveWebOnQuerytplPurchaseOrderResult writes the received quantities and calls
 * CreatePurchaseReceipt, which creates and approves the stock-in bill for each order. The POOrder
 * flags FTplStatus, FTplIsPutIn and FTplQueryStatus tie these steps together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Data;
using Kingdee.ECP.Model;
using Kingdee.ECP.Model.TPL;
using Kingdee.ECP.KException;
using KDMessage = Kingdee.ECP.KException.ResourceMessage;
using Kingdee.ECP.Resources;
using Kingdee.ECP.ILogger;
using Kingdee.Order100.SDK;
using Kingdee.ECP.LogFactory;
using Kingdee.Order100.SDK.Response;
using Kingdee.Order100.SDK.Model;

namespace Kingdee.ECP.SQLServerDAL
{
    public partial class TPLDAL
    {
        #region 自动回传已入库数据

        /// <summary>
        /// Records the outcome of uploading purchase orders: successful orders get FTplStatus '1',
        /// failed ones '0' with their remark, and both are stamped with the warehouse type (as an
        /// int) and warehouse ID. Each Orderid is expected to have a matching FBillNo in
        /// poorderparainfos, because the matched item's entry IDs are read without a null check.
        /// </summary>
        public static void SaveWebOnUploadtplPurchaseOrderResult(WebTPLInfo tplInfo, List<TplPurchaseOrderUploadResponse> sucessUploadOrders, List<TplPurchaseOrderUploadResponse> failureUploadOrders, List<POOrderParaInfo> poorderparainfos)
        {
  
            // All statements go into this one string and are separated by CRLF, so a single
            // ExecuteSql call applies the whole set.
            string update_sql = string.Empty;
            if (sucessUploadOrders != null && sucessUploadOrders.Count > 0)
            {
                foreach (var order in sucessUploadOrders)
                {                    
                    update_sql =update_sql+string.Format("UPDATE POOrder SET FTplflat='{1}',ftplstock='{2}',FTplStatus='1' /*成功*/,FTplFail='' WHERE  FBillNo='{0}'", order.Orderid, Convert.ToInt32(tplInfo.FWebtplType), tplInfo.FWebtplID) + "\r\n";
                    // The parameter item supplies the header FInterID and the entry IDs that were
                    // part of this upload.
                    POOrderParaInfo poorderparainfo = poorderparainfos.Find(a => a.FBillNo == order.Orderid);
                    if (poorderparainfo.FEntryIDS != null && poorderparainfo.FEntryIDS.Length > 0)
                    {
                        // Clearing the status of every entry first means that entries left out of
                        // this upload end up blank, not holding an older result.
                        update_sql = update_sql + string.Format(@"UPDATE POOrderEntry SET FTplEStatus='',FTplEFail='' 
                        WHERE  FInterID='{0}'", poorderparainfo.FInterID) + "\r\n";
                        // Only the entry IDs that were uploaded are marked '1'. For example,
                        // FEntryIDS {1,3} gives "FEntryID IN (1,3)".
                        update_sql = update_sql + string.Format(@"UPDATE POOrderEntry SET FTplEStatus='1',FTplEFail='' 
                        WHERE  FInterID='{0}' AND FEntryID IN ({1})", poorderparainfo.FInterID, string.Join(",", poorderparainfo.FEntryIDS)) + "\r\n";
                    }
                }
            }
            if (failureUploadOrders != null && failureUploadOrders.Count > 0)
            {
                foreach (var order in failureUploadOrders)
                {
                    // Quotes in the remark are doubled so that they fit inside the SQL string
                    // literal. A null or empty remark is stored as ''.
                    update_sql = update_sql + string.Format("UPDATE POOrder SET FTplflat='{2}',ftplstock='{3}',FTplStatus='0' /*失败*/,FTplFail='{1}' WHERE  FBillNo='{0}'",
                        order.Orderid, string.IsNullOrEmpty(order.Remark) ? "" : order.Remark.Replace("'", "''"), Convert.ToInt32(tplInfo.FWebtplType), tplInfo.FWebtplID) + "\r\n";
                    POOrderParaInfo poorderparainfo = poorderparainfos.Find(a => a.FBillNo == order.Orderid);
                    if (poorderparainfo.FEntryIDS != null && poorderparainfo.FEntryIDS.Length > 0)
                    {
                        update_sql = update_sql + string.Format(@"UPDATE POOrderEntry SET FTplEStatus='',FTplEFail='' 
                        WHERE  FInterID='{0}'", poorderparainfo.FInterID) + "\r\n";
                        // Failed entries get the same cleared-then-marked treatment as successful
                        // ones, with status '0' and the header's remark copied onto each listed
                        // entry.
                        update_sql = update_sql + string.Format(@"UPDATE POOrderEntry SET FTplEStatus='0',FTplEFail='{1}' 
                        WHERE  FInterID='{0}' AND FEntryID IN ({2})", poorderparainfo.FInterID, string.IsNullOrEmpty(order.Remark) ? "" : order.Remark.Replace("'", "''"),
                       string.Join(",", poorderparainfo.FEntryIDS)) + "\r\n";
                    }
                }
            }
            // When both lists are null or empty, nothing is sent to the database.
            if (!string.IsNullOrEmpty(update_sql))
            {
                MidData.ExecuteSql(update_sql);
            }
        }

        /// <summary>
        /// Stores the results of receipt queries. Received orders are flagged FTplIsPutIn='Y',
        /// their per-item stocked quantities and warehouse details are saved, and stock-in bills
        /// are then created for them. Orders whose query failed have FTplQueryStatus increased by
        /// one, so after five failures they drop out of GetWaitPurchaseOrderQueryStatus, which
        /// filters on FTplQueryStatus&lt;5.
        /// </summary>
        public static void SaveWebOnQuerytplPurchaseOrderResult(WebTPLInfo tplInfo, List<TplPurchaseOrderQueryResponse> sucessUploadOrders, List<TplPurchaseOrderQueryResponse> failureUploadOrders, TaskInfo task)
        {
            string update_sql = string.Empty;

            if (sucessUploadOrders != null && sucessUploadOrders.Count > 0)
            {

                LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.ExecMsg, string.Empty, "保存采购订单已入库数据！");
                // i numbers the orders from 1. It is used as {0} in the template below, so each
                // order declares its own variable (@FID1, @FID2, …) and the declarations do not
                // clash inside the single batch.
                int i = 0;
                foreach (var order in sucessUploadOrders)
                {
                    i++;
                    update_sql = update_sql + string.Format("UPDATE POOrder SET FTplIsPutIn='Y' WHERE FBillNo='{0}'", order.Orderid) + "\r\n";

                    // This template is added with its placeholders still unformatted and is filled
                    // in by the string.Format after the detail loop. If a query header for this
                    // warehouse type and order already exists, it is updated and {6} carries the
                    // entry updates. Otherwise a header is inserted with FInterID = MAX+1 (1 when
                    // the table is empty), and {7} carries the entry inserts, which point to
                    // @FIDi.
                    update_sql = update_sql + @"
                IF(EXISTS(SELECT 1 FROM IC_WebTPLPOOrderQuery WHERE FWebtplType='{1}' AND FErp_Order_Num='{3}'))
                BEGIN
                 UPDATE IC_WebTPLPOOrderQuery 
                 SET FWebtplID='{2}',FClose_date='{4}',FRemark='{5}',FRefreshTime=GetDate() WHERE FWebtplType='{1}' AND FErp_Order_Num='{3}'
                {6}
                END
                ELSE
                BEGIN
                    DECLARE @FID{0} INT
                    SELECT @FID{0}=ISNULL(MAX(FInterID),0)+1
                    FROM  dbo.IC_WebTPLPOOrderQuery
                    INSERT INTO dbo.IC_WebTPLPOOrderQuery
                            ( FInterID ,
                              FWebtplType ,
                              FWebtplID,
                              FErp_Order_Num ,
                              FClose_date,
                              FRemark,
                              FRefreshTime
                            )
                    VALUES  ( @FID{0} , -- FID - int
                              '{1}' , -- FWebtplType - int
                              N'{2}' , -- FWebtplID - nvarchar(50)
                              N'{3}' , -- FErp_Order_Num - nvarchar(255)
                              '{4}' , -- FClose_date - datetime
                              '{5}',  -- FRemark - varchar(250)
                               GetDate()
                            )
                {7}
                END
            
";
                    // updateSql and insertSql gather the per-detail statements for this order
                    // only. They are placed in the template as arguments, not as format text.
                    string updateSql = string.Empty;
                    string insertSql = string.Empty;

                    // Only C4PL warehouses report several batches for one line. The extra batches
                    // are collected here as additional detail lines.
                    List<TPLQueryPurchaseOrder> cloneList = null;
                    if (tplInfo.FWebtplType == TPLType.C4PL)
                    {
                        cloneList = new List<TPLQueryPurchaseOrder>();
                    }

                    // A C4PL detail without batches is skipped completely, so no quantity or
                    // query-entry SQL is written for it.
                    foreach (var detail in order.DetailList)
                    {
                        var detailQty = detail.Qty;

                        if (tplInfo.FWebtplType == TPLType.C4PL)
                        {
                            var firstBatch = detail.StockBatchs.FirstOrDefault();
                            if (firstBatch == null) continue;
                            // The first batch's values overwrite the detail's own fields, so the
                            // existing line stands for batch one.
                            detail.Qty = firstBatch.Qty;
                            detail.Status = firstBatch.Status;
                            detail.Lot = firstBatch.BatchCode;
                            detail.Defective_Qty = firstBatch.Defective_Qty;
                            detail.Expiration_date = firstBatch.ExpireDate;
                            detail.ProductDate = firstBatch.ProductDate;

                            // Each further batch turns into a new detail line that keeps the line
                            // number and SKU of the original. These lines are added to DetailList
                            // only after this loop, so they get no SQL here, but
                            // CreatePurchaseReceipt does see them.
                            if (detail.StockBatchs.Count > 1)
                            {
                                var otherbatchs = detail.StockBatchs.Skip(1);
                                foreach (var batch in otherbatchs)
                                {
                                    var newDetail = new TPLQueryPurchaseOrder();
                                    newDetail.Erp_order_line_num = detail.Erp_order_line_num;
                                    newDetail.Sku_no = detail.Sku_no;


                                    newDetail.Qty = batch.Qty;
                                    newDetail.Status = batch.Status;
                                    newDetail.Lot = batch.BatchCode;
                                    newDetail.Defective_Qty = batch.Defective_Qty;
                                    newDetail.Expiration_date = batch.ExpireDate;
                                    newDetail.ProductDate = batch.ProductDate;

                                    cloneList.Add(newDetail);
                                }
                            }

                            // The stocked quantity for C4PL is the sum of good and defective
                            // quantities over all batches. For example, batches (Qty 5, defective
                            // 1) and (Qty 3, defective 0) give FAuxStockQty 9, while detail.Qty
                            // becomes 5 and the cloned line gets 3.
                            detailQty = detail.StockBatchs.Sum(en =>
                            {
                                return DecimalParse(en.Defective_Qty) + DecimalParse(en.Qty);
                            }).ToString();
                        }

                        // This statement is already formatted and goes straight into update_sql.
                        // It sets the stocked quantity on every POOrderEntry row of this order
                        // that has this item.
                        update_sql = update_sql + string.Format(
                            @"UPDATE t2 SET  FAuxStockQty={2}
                            from POOrder t1 INNER JOIN POOrderEntry t2
                            ON t1.FInterID=t2.FInterID
                            WHERE t1.FBillNo='{0}'
                            AND t2.FItemID='{1}'", order.Orderid, detail.Sku_no, detailQty) + "\r\n";

                        // Used when the query header already exists: it overwrites the entry rows
                        // of that order that match the item.
                        updateSql = updateSql + string.Format(@"UPDATE t2 SET  t2.FID='{0}',t2.FQty='{1}',t2.FLot='{2}',t2.FExpiration_date='{3}',t2.FInventory_sts='{4}',
                             t2.FVendor='{5}',t2.serialNumberList='{6}'
                             FROM IC_WebTPLPOOrderQuery  t1 INNER JOIN IC_WebTPLPOOrderQueryEntry t2 ON t1.FInterID=t2.FInterID
                             WHERE t1.FErp_Order_Num='{7}'
                             AND t2.FItemID='{8}'
                              ", detail.ID, detail.Qty, detail.Lot, detail.Expiration_date, detail.Inventory_sts, detail.Vendor,
                            detail.SerialNumberList == null ? "" : string.Join(",", detail.SerialNumberList), order.Orderid, detail.Sku_no);

                        // Used when a new header is created: {9} is i, so the entries refer to the
                        // @FID variable declared for this order. FEntryID takes the ERP order line
                        // number.
                        insertSql = insertSql + string.Format(@"INSERT INTO dbo.IC_WebTPLPOOrderQueryEntry
                             ( FInterID ,
                               FID ,
                               FEntryID ,
                               FItemID ,
                               FQty ,
                               FLot ,
                               FExpiration_date ,
                               FInventory_sts ,
                               FVendor ,
                               serialNumberList
                             )
                     VALUES  ( @FID{9}, -- FInterID - int
                               N'{0}' , -- FID - nvarchar(50)
                               '{1}' , -- FEntryID - int
                               N'{2}' , -- FItemID - nvarchar(50)
                               '{3}' , -- FQty - decimal
                               N'{4}' , -- FLot - nchar(10)
                               '{5}' , -- FExpiration_date - datetime
                               N'{6}' , -- FInventory_sts - nvarchar(50)
                               N'{7}' , -- FVendor - nchar(10)
                               N'{8}'  -- serialNumberList - nvarchar(350)
                             )", detail.ID, detail.Erp_order_line_num, detail.Sku_no, detail.Qty, detail.Lot, detail.Expiration_date,
                            detail.Inventory_sts, detail.Vendor,
                            detail.SerialNumberList == null ? "" : string.Join(",", detail.SerialNumberList), i);
                    }
                    // Fills the template that was just added. Example: for the second order, i=2,
                    // so "DECLARE @FID2" is written and the entry inserts use "@FID2". The remark
                    // has its quotes doubled.
                    update_sql = string.Format(update_sql, i, Convert.ToInt32(tplInfo.FWebtplType), tplInfo.FWebtplID, order.Orderid,
                        order.Close_Date, string.IsNullOrEmpty(order.Remark) ? "" : order.Remark.Replace("'", "''"), updateSql, insertSql);

                    // The extra batch lines are added after the SQL is built, which keeps them out
                    // of the loop above while still passing them to receipt creation.
                    if (cloneList != null && cloneList.Count > 0)
                    {
                        order.DetailList.AddRange(cloneList);
                    }
                }
            }
            if (failureUploadOrders != null && failureUploadOrders.Count > 0)
            {
                foreach (var order in failureUploadOrders)
                {
                 
                    // Each failed query adds 1 to the counter that GetWaitPurchaseOrderQueryStatus
                    // compares with 5.
                    update_sql = update_sql + string.Format(@" Update POOrder set FTplQueryStatus=FTplQueryStatus+1 where FBillNo='{0}' ", order.Orderid);
                   
                }
            }
            // Stock-in bills are created only after the batch has run, because
            // CreatePurchaseReceipt reads FAuxStockQty and the other order data from the database.
            if (!string.IsNullOrEmpty(update_sql))
            {
                MidData.ExecuteSql(update_sql);

                CreatePurchaseReceipt(tplInfo, sucessUploadOrders, task);
            }
        }

        /// <summary>
        /// Marks a cancelled purchase order with status '2' on its header and on every one of its
        /// entries, and stores the returned remark as the failure text on both.
        /// </summary>
        public static void SaveWebOnCanceltplPurchaseOrdersResult(WebTPLInfo tplInfo, TplPurchaseOrderCancelResponse sucessResponse)
        {
            string update_sql = string.Empty;

            update_sql = update_sql + string.Format(@"UPDATE t1  SET FTplStatus='2' /*已取消*/,FTplFail='{1}'
                                    FROM POOrder t1 where t1.FBillNo='{0}'", sucessResponse.Orderid,
                                        string.IsNullOrEmpty(sucessResponse.Remark) ? "" : sucessResponse.Remark.Replace("'", "''")) + "\r\n";

            // The entries are found through the subquery on FBillNo, so every entry of the order
            // is covered, not a chosen subset.
            update_sql = update_sql + string.Format(@"update POOrderEntry set FTplEStatus ='2',FTplEFail ='{1}'
                where FInterID in (select FInterID from POOrder where FBillNo ='{0}')", sucessResponse.Orderid,
                                         string.IsNullOrEmpty(sucessResponse.Remark) ? "" : sucessResponse.Remark.Replace("'", "''")) + "\r\n";

            if (!string.IsNullOrEmpty(update_sql))
            {
                MidData.ExecuteSql(update_sql);
            }
        }

        /// <summary>
        /// Writes waybill number, weight and carrier onto the matching IC_Web2erporders rows for
        /// sales orders that the warehouse reported as shipped. For C4PL, it also writes the batch
        /// number of the first batch onto the order entry lines. A database error is logged and is
        /// not rethrown.
        /// </summary>
        public static void SaveWebOnQuerytplSaleOrderResult(TaskInfo task,WebTPLInfo tplInfo, List<TplSailOrderQueryResponse> sucessUploadOrders)
        {
            // The map from carrier codes to help codes is built on the first call and then reused
            // by later calls.
            if (specialLogi == null)
            {
                specialLogi = new Dictionary<string, string>();
                specialLogi.Add("SFEXPRESS", "SF");
                specialLogi.Add("EMSPJ", "EMS");//平邮
                specialLogi.Add("ZJB", "YCT");
                specialLogi.Add("SE", "SURE");
                specialLogi.Add("DHL", "UAPEX");
                specialLogi.Add("QF", "QFKD");
                specialLogi.Add("TT", "TTKDEX");
                specialLogi.Add("HT", "HTKY");
                specialLogi.Add("debangwuliu", "DBL");
                specialLogi.Add("ND", "NEDA");
                specialLogi.Add("YS", "UC");
                specialLogi.Add("GT", "GTO");
                specialLogi.Add("BJJD", "JD");//北京交达
                specialLogi.Add("YZXB", "POSTB");
                specialLogi.Add("DEPPON", "DBL");

                specialLogi.Add("EMS-JJKD", "EYB");
                specialLogi.Add("e邮宝", "ESB");
                specialLogi.Add("FIREWIND", "FH");
                specialLogi.Add("HTKY-BJ", "HTKY");
                specialLogi.Add("HTKY-COD", "HTKY");
                specialLogi.Add("JDKD", "JD");
                specialLogi.Add("JDKY", "JD");
                specialLogi.Add("JDSOP-COD", "JD");

                specialLogi.Add("JDZY", "JD");
                specialLogi.Add("JDZY-COD", "JD");
                specialLogi.Add("SAL", "IPOSTB");
                specialLogi.Add("SF-COD", "SF");

                specialLogi.Add("STARS", "XCJB");
                specialLogi.Add("STARS-COD", "XCJB");
                specialLogi.Add("TNKD", "Topname");
                specialLogi.Add("YTO-AIR", "YTO");
                specialLogi.Add("YTO-COD", "YTO");
                specialLogi.Add("ZJS-COD", "ZJS");
                specialLogi.Add("保价-HTKY-BJ", "HTKY");
            }
            string[] vars = null;
            string szCode = null;
            System.Text.StringBuilder updateSql = new System.Text.StringBuilder();
            if (sucessUploadOrders != null && sucessUploadOrders.Count > 0)
            {
                LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.ExecMsg, string.Empty, "保存销售订单已入库数据！");
                foreach (var order in sucessUploadOrders)
                {
                    // An order is written when either its waybill number or its express code is
                    // present.
                    if (!string.IsNullOrEmpty(order.Waybill_no) || !string.IsNullOrEmpty(order.ExpressCode))
                    {
                        // Only the part of ExpressCode before the first '-' is looked up. For
                        // example, "JDKD-X" becomes "JDKD" and maps to "JD", and a code that is
                        // not in the map is used unchanged as the help code.
                        vars = order.ExpressCode.Split('-');
                        if (specialLogi.ContainsKey(vars[0]))
                        {
                            szCode = specialLogi[vars[0]];
                        }
                        else
                        {
                            szCode = vars[0];
                        }

                        // The left join means a help code with no match in IC_Logistics still
                        // updates the order, with FLogisticsID 0 and an empty FLogisticsComp. An
                        // empty weight is written as 0.
                        updateSql.AppendFormat(@"UPDATE  a  SET FLogisticsOrder='{1}',FWeight={2},FPIckingGoodsStatus=1,FWeighttingStatus=1, FLogisticsID=ISNULL(b.fitemid,0),FLogisticsComp=ISNULL(b.fname,'')
from IC_Web2erporders a 
left join dbo.IC_Logistics b on b.FHelpCode='{3}' 
 WHERE a.FUniqueCode='{0}' ", order.Orderid, order.Waybill_no, string.IsNullOrEmpty(order.Weight) ? "0" : order.Weight, szCode);

                        //保存批次号
                        if (tplInfo.FWebtplType == TPLType.C4PL)
                        {
                            // The first batch of each line gives its lot. A line with no batches
                            // keeps whatever Lot it already had.
                            foreach (TplStockout detail in order.OrderLines)
                            {
                                StockBatch firstBatch = detail.StockBatchs.FirstOrDefault();
                                if (firstBatch != null)
                                {
                                    detail.Qty = firstBatch.Qty;
                                    detail.Status = firstBatch.Status;
                                    detail.Lot = firstBatch.BatchCode;
                                    detail.Defective_Qty = firstBatch.Defective_Qty;
                                    detail.Expiration_date = firstBatch.ExpireDate;
                                    detail.ProductDate = firstBatch.ProductDate;
                                }
                                if (!string.IsNullOrEmpty(detail.Lot))
                                {
                                    // The entry is matched by FEntryID = OrderLineNo only, without
                                    // a filter on the order header.
                                    updateSql.AppendFormat(" UPDATE t2 SET FBatchNo='{1}' FROM IC_Web2ERPOrdersEntry t2 \r\n                            WHERE FEntryID={0}", detail.OrderLineNo,detail.Lot);
                                }
                            }
                        }
                    }
                }
            }
            if (updateSql.Length > 0)
            {
                // All statements for all orders run as one batch, so a failure is logged once for
                // the whole set.
                try
                {
                    MidData.ExecuteSql(updateSql.ToString());
                }
                catch (Exception e)
                {
                    LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.ExecMsg, string.Empty, "SaveWebOnQuerytplSaleOrderResult异常：" + e.Message);
                }

            }

        }
        #endregion
        #region 获取需要处理的数据
        /// <summary>
        /// Returns the purchase orders for this warehouse type and ID that were uploaded
        /// successfully, have not yet been flagged as put in, and have failed fewer than five
        /// receipt queries, together with the employee and supplier names. Returns null when the
        /// query throws.
        /// </summary>
        public static DataTable GetWaitPurchaseOrderQueryStatus(WebTPLInfo tplInfo)
        {
            string dt_sql = string.Format(@"
                SELECT  t1.FInterID,t1.FBillNo,10 AS erp_order_type,FDate,t2.FName AS FEmpName,t2.FMobilePhone,t3.FName as FSupplyName FROM  POOrder t1
            LEFT JOIN t_Emp t2 ON t1.FEmpID=t2.FItemID
            LEFT JOIN dbo.t_Supplier t3 ON t1.FSupplyID=t3.FItemID
            where t1.FTplIsPutIn<>'Y' AND t1.FTplStatus='1' /*成功*/
            AND t1.FTplflat={0} AND t1.ftplstock='{1}' And t1.FTplQueryStatus<5", Convert.ToInt32(tplInfo.FWebtplType), tplInfo.FWebtplID);
            try
            {
                DataTable dt = MidData.ExecuteDt(dt_sql);
                return dt;
            }
            catch (Exception e)
            {
                // The error is written only when the configured log level is above 3. Otherwise it
                // is dropped silently and the caller just gets null.
                if (ECPConfig.LogLevel > 3) LogProxy.Logger().TPLWrite("GetWaitUploadPurchaseOrder 异常：" + e.Message);
            }
            return null;
        }

        ///生成外购入库单
        public static void CreatePurchaseReceipt(WebTPLInfo tplInfo, List<TplPurchaseOrderQueryResponse> sucessUploadOrders, TaskInfo task)
        {
            // Creates, approves and posts one stock-in bill for each received order. Orders are
            // handled one at a time, each inside its own try block, so the exception from one
            // order is caught and logged there.
            if (sucessUploadOrders == null || sucessUploadOrders.Count == 0) return;

            // receiptScope is shared by all orders. entryScope below is created fresh for each
            // order and passed to AddPurchaseReceiptEntry to collect that order's state.
            PurchaseReceiptScope receiptScope = new PurchaseReceiptScope();
            receiptScope.tplInfo = tplInfo;
            foreach (var order in sucessUploadOrders)
            {
                PurchaseOrderScope orderScope = new PurchaseOrderScope();
                orderScope.poorderno = order.Orderid;
                LogManager.GetLogger().FlowTPLRecord(task, receiptScope.tplInfo, RecordType.ExecMsg, string.Empty, "采购订单：" + orderScope.poorderno + "开始自动下推生成入库单！");
                try
                {
                    PurchaseReceiptEntryScope entryScope = new PurchaseReceiptEntryScope();
                    entryScope.orderScope = orderScope;
                    entryScope.receiptScope = receiptScope;
                    Kingdee.K3.Dictionary dictionary = new Kingdee.K3.Dictionary();
                    dictionary.Add("FBillType", "1");
                    dictionary.Add("FDate", DateTime.Now);
                    // The new bill number is requested before the order data is checked, so it is
                    // taken even for an order that fails later.
                    string billNo = GetNewBillID(dictionary, true, "");
                    entryScope.fnewInterID = string.Empty;
                    // Loads the order's entries together with the warehouse mapping. Only mappings
                    // with FUnUsed=0 count, and the price is converted by the exchange rate.
                    entryScope.conditions = MidData.ExecuteDt(string.Format(@"SELECT t1.FInterID,t1.FBillNo,FPOStyle,FSupplyID,t1.FEmpID,FDeptID,FTranType,FStatus,t1.FTplflat,t1.FTplStock,
                            t3.FWebtplName,t2.FItemID,t2.FQty,T2.FEntryID,t2.FAuxStockQty,t2.FInterID,t2.FPrice*t1.FExchangeRate as FPrice,t1.FExplanation
                            FROM  POOrder  t1
                            INNER JOIN POOrderEntry t2 ON t1.FInterID=t2.FInterID
                            INNER JOIN IC_WebtplToStorage t3 ON t1.FTplflat=t3.FWebtplType AND t1.FTplStock=t3.FWebtplID                         
                            WHERE FBillNo='{0}'
                             AND t3.FUnUsed=0", orderScope.poorderno));
                    // When no rows are found, this returns from the whole method, so the orders
                    // after this one in the list are not processed.
                    if (entryScope.conditions == null || entryScope.conditions.Rows.Count == 0)
                    {
                        LogManager.GetLogger().FlowTPLRecord(task, receiptScope.tplInfo, RecordType.ExecMsg, string.Empty, "采购订单：" + orderScope.poorderno + "自动下推生成入库单失败！没有找到相关订单信息。");
                        return;
                    }
                    // The stock number is "type.ID". For C4PL its last two characters are swapped
                    // for "01" (good stock) and "02" (defective stock). For example, type C4PL
                    // with ID "WH00" gives "C4PL.WH01" and "C4PL.WH02".
                    string strHouse = receiptScope.tplInfo.FWebtplType.ToString() + "." + receiptScope.tplInfo.FWebtplID;
                    entryScope.fNormalStockID = string.Empty;
                    entryScope.fScrapStockID = string.Empty;
                    if (receiptScope.tplInfo.FWebtplType == TPLType.C4PL)
                    {
                        entryScope.fNormalStockID = GetStockIDbyFStockNumber(strHouse.Substring(0, strHouse.Length - 2) + "01"); //良品仓
                        entryScope.fScrapStockID = GetStockIDbyFStockNumber(strHouse.Substring(0, strHouse.Length - 2) + "02"); //不良品仓
                    }
                    else
                    {
                        entryScope.fNormalStockID = GetStockIDbyFStockNumber(strHouse);
                    }
                    // Header values such as purchase style, supplier, employee and department come
                    // from the first row, since every row belongs to the same order.
                    object obj = entryScope.conditions.Rows[0]["FPOStyle"];
                    object obj2 = entryScope.conditions.Rows[0]["FSupplyID"];
                    string fdate = DateTime.Now.ToString("yyyy-MM-dd");
                    string strToday = DateTime.Now.ToString("yyyy-MM-dd");
                    string strIcmoOrIcpoInterID = "0";
                    string fpoorderno = "0";
                    int ftrantype = 16394;
                    string strEmpID = entryScope.conditions.Rows[0]["FEmpID"].ToString();
                    string strDeptID = entryScope.conditions.Rows[0]["FDeptID"].ToString();
                    // The stored procedure returns the next internal ID for ICStockBill through
                    // its output parameter, and that ID becomes the key of the new bill.
                    DataTable khd1 = MidData.ExecuteDt("declare @p2 int\r\n                                                        set @p2=0\r\n                                                        exec GetICMaxNum 'ICStockBill',@p2 output,1,16394\r\n                                                        select @p2");
                    entryScope.fnewInterID = khd1.Rows[0][0].ToString();
                    entryScope.FOrderInterID = string.Empty;
                    entryScope.FOrderTranType = string.Empty;
                    entryScope.sb = new StringBuilder();
                    entryScope.sEntrys = string.Empty;
                    entryScope.i = 0;
                    // Each detail line is handed to AddPurchaseReceiptEntry with the shared scope.
                    // This includes the batch lines that were added earlier.
                    order.DetailList.ForEach(detail => AddPurchaseReceiptEntry(entryScope, detail));
                    // Header-level statements are added after all the entry statements, with the
                    // new internal ID filled in.
                    entryScope.sb.Append(string.Format(UpdateBillRelateData_Sql + "\r\n", entryScope.fnewInterID));
                    entryScope.sb.Append(string.Format(Insert_ICStockBill_Sql + "\r\n", new object[] { obj, obj2, fdate, strToday, entryScope.fnewInterID, billNo, strIcmoOrIcpoInterID, fpoorderno, ftrantype, strDeptID, strEmpID, 1, 0, 0, 1,
                        string.Format("第三方仓储对采购订单[{0}]收货后自动生成。{1}", orderScope.poorderno, entryScope.conditions.Rows[0]["FExplanation"]), "NULL", 71 }));
                    // A setting that decides whether inventory is updated before approval ("1") or
                    // after it ("0"). Any other value skips the inventory update.
                    string str = MidData.ExecuteDt(Search_UPSTOCKWHENSAVE_Sql).Rows[0][0].ToString();
                    if (str == "1")
                    {
                        entryScope.sb.Append(string.Format(up_ICInventory_sql + "\r\n", entryScope.fnewInterID, 1));
                    }
                    // The source-order updates are added only when the entry step recorded both a
                    // source internal ID and a source transaction type.
                    if (entryScope.FOrderInterID != string.Empty && !string.IsNullOrEmpty(entryScope.FOrderTranType))
                    {
                        entryScope.sb.Append(string.Format(Update_POOrder_Info4 + "\r\n", new object[] { entryScope.fnewInterID }));
                        entryScope.sb.Append(string.Format(Update_POOrder_Status + "\r\n", new object[] { entryScope.FOrderInterID }));
                        entryScope.sb.Append(string.Format(Update_POOrder_Info6 + "\r\n", new object[] { entryScope.fnewInterID }));
                        entryScope.sb.Append(string.Format(Update_POOrder_Info7 + "\r\n", new object[] { entryScope.fnewInterID }));
                        entryScope.sb.Append(string.Format(Update_POOrder_Info8 + "\r\n", new object[] { entryScope.fnewInterID }));
                        entryScope.sb.Append(string.Format(UP_POOrder_Other_sql + "\r\n", entryScope.fnewInterID));
                    }

                    LogManager.GetLogger().FlowTPLRecord(task, receiptScope.tplInfo, RecordType.ExecMsg, string.Empty, "采购订单：" + orderScope.poorderno + "自动下推生成入库单自动审核！");
                    // The approval statement goes between the two possible places for the
                    // inventory update, so the setting checked above controls the order in which
                    // they run.
                    entryScope.sb.Append(string.Format(Approve_Sql + "\r\n", entryScope.fnewInterID, ftrantype));
                    if (str == "0")
                    {
                        entryScope.sb.Append(string.Format(up_ICInventory_sql + "\r\n", entryScope.fnewInterID, 1));
                    }
                    // Nothing built for this order is executed unless at least one entry ID was
                    // collected. In that case only a log line is written.
                    if (entryScope.sEntrys.Length > 0)
                    {
                        // The last character of the collected ID list is cut off, for example
                        // "3,5," becomes "3,5", so that it can be used in the IN clause.
                        entryScope.sEntrys = entryScope.sEntrys.Substring(0, entryScope.sEntrys.Length - 1);
                        entryScope.sb.Append(string.Format(@"UPDATE POOrderEntry set FtplEFail='生成外购入库单[{1}]成功' 
                            where FInterID in (select FInterID from POOrder where FBillNo='{0}') and FEntryID in ({2})", orderScope.poorderno, billNo, entryScope.sEntrys) + "\r\n");
                        string sqlEx = entryScope.sb.ToString();
                        MidData.ExecuteSql(sqlEx);
                        LogManager.GetLogger().FlowTPLRecord(task, receiptScope.tplInfo, RecordType.ExecMsg, string.Empty, "采购订单：" + orderScope.poorderno + "自动入库操作成功！");
                    }
                    else
                    {
                        LogManager.GetLogger().FlowTPLRecord(task, receiptScope.tplInfo, RecordType.ExecMsg, string.Empty, "采购订单：" + orderScope.poorderno + "自动入库操作失败，请联系第三方仓储，入库数量是否全部为0！");
                    }

                }
                catch (Exception ex)
                {
                    // Resetting FTplIsPutIn to '' makes the order match FTplIsPutIn<>'Y' again in
                    // GetWaitPurchaseOrderQueryStatus, so it is picked up by a later query run.
                    string update_sql = string.Format("UPDATE POOrder SET FTplIsPutIn='' WHERE FBillNo='{0}'", orderScope.poorderno) + "\r\n";
                    MidData.ExecuteSql(update_sql);
                    LogManager.GetLogger().FlowTPLRecord(task, receiptScope.tplInfo, RecordType.ExecMsg, string.Empty, "采购订单：" + orderScope.poorderno + "自动下推生成入库单失败！" + ex.Message);
                }
            }
        }

        //获取需要同步供应商的联系信息
        public static DataTable GetWaitVendorUploadInfo(string vendorID)
        {
            // Returns the name, contact details and upload flag of one active, non-deleted
            // supplier item. Returns null for an empty ID or when the query throws.
            if (string.IsNullOrEmpty(vendorID)) return null;
            // vendorID is placed in the SQL without quotes, so it has to be numeric text.
            string sql = string.Format(@"SELECT t1.FItemID AS FVendorID,t1.FName AS FVendorName,t2.FContact,t2.FPhone
            ,t2.FMobilePhone,t2.FFax,t2.FAddress,t2.FPostalCode,t2.FEmail,t2.FProvince,t2.FCity,t2.FCountry,t3.FIsUpload
            FROM t_Item t1 
            LEFT JOIN t_Supplier t2 ON t1.FItemID=t2.FItemID
            LEFT JOIN dbo.t_Vendor t3 ON t1.FItemID=t3.FVendorID            
            WHERE t1.FItemClassID=8 AND t1.FDeleted=0 AND t1.FUnUsed=0
            AND t1.FItemID={0}", vendorID);
            try
            {
                DataTable dt = MidData.ExecuteDt(sql);
                return dt;
            }
            catch (Exception e)
            {
                if (ECPConfig.LogLevel > 3) LogProxy.Logger().TPLWrite("GetWaitVendorUploadInfo 异常：" + e.Message);
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Holds the warehouse info that is shared by all orders in one CreatePurchaseReceipt call.
        /// </summary>
        private class PurchaseReceiptScope
        {
            public WebTPLInfo tplInfo;
        }

        /// <summary>
        /// Holds the purchase order number being processed.
        /// </summary>
        private class PurchaseOrderScope
        {
            public string poorderno;
        }

        /// <summary>
        /// Holds the mutable state for one order's stock-in bill, which CreatePurchaseReceipt sets
        /// up and AddPurchaseReceiptEntry uses while adding each detail line.
        /// </summary>
        private class PurchaseReceiptEntryScope
        {
            public PurchaseOrderScope orderScope;
            public PurchaseReceiptScope receiptScope;
            /// <summary>
            /// Internal ID of the new stock-in bill, taken from GetICMaxNum.
            /// </summary>
            public string fnewInterID;
            public DataTable conditions;
            public string fNormalStockID;
            public string fScrapStockID;
            /// <summary>
            /// FOrderInterID and FOrderTranType start empty. Both must be non-empty afterwards for
            /// the source-order update statements to be added.
            /// </summary>
            public string FOrderInterID;
            public string FOrderTranType;
            public StringBuilder sb;
            /// <summary>
            /// Comma-terminated list of entry IDs. If it stays empty, nothing is executed for the
            /// order.
            /// </summary>
            public string sEntrys;
            /// <summary>
            /// Counter reset to 0 for every order before its lines are added.
            /// </summary>
            public int i;
        }
    }
}
