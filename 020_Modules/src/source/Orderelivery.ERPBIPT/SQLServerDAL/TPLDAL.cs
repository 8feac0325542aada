/*
 * Builds SQL text with string.Format and runs it through MidData, reading orders, order entries
 * and purchase orders to send to the TPL side and writing back what the TPL side returns. Read
 * methods return a DataTable, or null on empty input or on any exception, which is logged only
 * when ECPConfig.LogLevel exceeds 3. Save methods turn TPL responses into UPDATE and INSERT
 * scripts keyed by the order's FUniqueCode, and run them in one call or in batches. Text placed
 * inside quoted literals goes through ToSqlLiteral, while ID lists and numeric values are inserted
 * as given. The status columns of IC_Web2erpordersEx (FTplStatus, FTplRetryTimes, FTplQueryStatus,
 * FTplCancelTimes) are the shared state: the save methods set them and the query and cancel
 * readers filter on them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;

using Kingdee.ECP.Model;
using Kingdee.ECP.Resources;
using Kingdee.ECP.LogFactory;
using Kingdee.ECP.ILogger;
using Kingdee.Order100.SDK.Response;
using Kingdee.Order100.SDK.Model;


namespace Kingdee.ECP.SQLServerDAL
{
    public partial class TPLDAL
    {

        /// <summary>
        /// 1.电商仓库存同步 2.销售订单 3.销售退货单获取待上传订单
        /// </summary>
        /// <param name="tplInfo"></param>
        /// <param name="task"></param>
        /// <returns></returns>
        public static DataTable GetWaitUploadOrders(WebTPLInfo tplInfo, TaskInfo task)
        {
            // task.TaskPara is placed directly into IN ({0}), so it must already be a SQL list of
            // order FIDs; an empty value returns null without querying, so callers must treat null
            // and an empty table as separate outcomes.
            if (string.IsNullOrEmpty(task.TaskPara)) return null;
            // FFID numbers the rows from 1 in FID order. FTotalAmount is FAmount + FTotalFreight -
            // FBillDiscountFee - FDiscountFee, and FOrderFee is FAmount - FDiscountFee; for 100,
            // 10, 5 and 3 these give 102 and 97. The TplIsSendPrice profile value is read once
            // into @syspro and repeated on every row, and stays null when no profile row exists.
            // Every join is LEFT, so an order with no area, storage, logistics or Ex row still
            // appears, with nulls in those columns.
            string sql = string.Format(@"
declare @syspro nvarchar(10)
select @syspro=FValue from t_systemprofile where FCategory='EC' and FKey='TplIsSendPrice'
SELECT row_number() OVER(ORDER BY t1.FID) AS FFID,T1.FID,t5.FWebshopName,t1.FUniqueCode,t1.FOrderDate, t2.FName AS FProvinceName,t3.FName AS FCityName,t4.FName AS FDistrictName,t1.FDeliveryAddress,t1.FConsignee,t1.FZipCode,t1.FMobile,t1.FTelephone,t1.FBuyerEMail,t1.FTotalFreight,
                                t1.FBuyerPayMode,isnull(t1.fisCod,0) fisCod,
                                t5.FSender,t5.FSenderTelphone,t6.FName AS FSendProvinceName,t7.FName AS FSendCityName,t8.FName AS FSendDistrictName,t5.FSendAddress,t1.FBuyerMessage,t1.FSellerMessage,
(t1.FAmount+t1.FTotalFreight-t1.FBillDiscountFee-t1.FDiscountFee) AS FTotalAmount/*实收金额*/,FBillDiscountFee,FDiscountFee,t10.FName AS FLogisticsName
,t10.FHelpCode,t10.FNumber AS FLogisticsNumber,t1.FAmount, t1.FAmount-t1.FDiscountFee as FOrderFee,t1.FSiteOrderID,t1.FWebshopID,t5.FWebShopType,t11.FInsuredValue 
,t1.FChkDate    ,t1.FBuyerNick,t11.FTplStatus ,@syspro as TplIsSendPrice
                                FROM dbo.IC_Web2ERPOrders t1
                                LEFT JOIN dbo.IC_Area t2 ON t1.FDeliveryProvince =t2.FID
                                LEFT JOIN dbo.IC_Area t3 ON t1.FDeliveryCity =t3.FID
                                LEFT JOIN dbo.IC_Area t4 ON t1.FDeliveryDistrict =t4.FID
                                LEFT JOIN IC_WebshopToStorage t5 ON t1.FWebshopID=t5.FWebshopID
                                LEFT JOIN dbo.IC_Area t6 ON t5.FSendProvince =t6.FID
                                LEFT JOIN dbo.IC_Area t7 ON t5.FSendCity =t7.FID
                                LEFT JOIN dbo.IC_Area t8 ON t5.FSendDistrict =t8.FID                               
                                LEFT JOIN dbo.IC_Logistics t10 ON t1.FLogisticsID=t10.FItemID
                                LEFT JOIN dbo.IC_Web2ERPOrdersEx t11 ON t1.FID=t11.FID 
                                WHERE t1.FID IN ({0})", task.TaskPara);

            try
            {
                DataTable dt = MidData.ExecuteDt(sql);
                return dt;
            }
            catch (Exception ex)
            {
                // The exception is swallowed. Below log level 4 nothing is recorded, and the
                // caller gets the same null as for empty input.
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().TPLWrite("GetWaitUploadOrders 异常：" + ex.Message);
                }
            }
            // Reached only after an exception, because the try block returns the table.
            return null;
        }

        /// <summary>
        /// 1.电商仓库存同步 2.销售订单 3.销售退货单获取待上传订单
        /// </summary>
        /// <param name="tplInfo"></param>
        /// <param name="funiqueCode"></param>
        /// <returns></returns>
        public static DataTable GetWaitUploadOrdersByFUniqueCode(WebTPLInfo tplInfo, string funiqueCode)
        {
            // Looks up a single order by its unique code rather than by a list of FIDs; an empty
            // code returns null without querying.
            if (string.IsNullOrEmpty(funiqueCode)) return null;
            // Same columns and totals as GetWaitUploadOrders, with these differences: fisCod is
            // not wrapped in isnull, FWebShopType comes from the order rather than the storage
            // row, and TplIsSendPrice, FChkDate, FBuyerNick and FTplStatus are not returned. The
            // shop name comes from a second join (t9) to the same storage table. The code is
            // quoted through ToSqlLiteral.
            string sql = string.Format(@"SELECT row_number() OVER(ORDER BY t1.FID) AS FFID,T1.FID,t9.FWebshopName,t1.FUniqueCode,t1.FOrderDate, t2.FName AS FProvinceName,t3.FName AS FCityName,t4.FName AS FDistrictName,t1.FDeliveryAddress,t1.FConsignee,t1.FZipCode,t1.FMobile,t1.FTelephone,t1.FBuyerEMail,t1.FTotalFreight,
                                t1.FBuyerPayMode,t1.fisCod,
                                t5.FSender,t5.FSenderTelphone,t6.FName AS FSendProvinceName,t7.FName AS FSendCityName,t8.FName AS FSendDistrictName,t5.FSendAddress,t1.FBuyerMessage,t1.FSellerMessage,
(t1.FAmount+t1.FTotalFreight-t1.FBillDiscountFee-t1.FDiscountFee) AS FTotalAmount/*实收金额*/,FBillDiscountFee,FDiscountFee,t10.FName AS FLogisticsName
,t10.FHelpCode,t10.FNumber AS FLogisticsNumber,t1.FAmount, t1.FAmount-t1.FDiscountFee as FOrderFee,t1.FSiteOrderID,t1.FWebshopID,t1.FWebShopType,t11.FInsuredValue  
                                FROM dbo.IC_Web2ERPOrders t1
                                LEFT JOIN dbo.IC_Area t2 ON t1.FDeliveryProvince =t2.FID
                                LEFT JOIN dbo.IC_Area t3 ON t1.FDeliveryCity =t3.FID
                                LEFT JOIN dbo.IC_Area t4 ON t1.FDeliveryDistrict =t4.FID
                                LEFT JOIN IC_WebshopToStorage t5 ON t1.FWebshopID=t5.FWebshopID
                                LEFT JOIN dbo.IC_Area t6 ON t5.FSendProvince =t6.FID
                                LEFT JOIN dbo.IC_Area t7 ON t5.FSendCity =t7.FID
                                LEFT JOIN dbo.IC_Area t8 ON t5.FSendDistrict =t8.FID
                                LEFT JOIN IC_WebShopToStorage t9 ON T1.FWebShopID=t9.FWebshopID
                                LEFT JOIN dbo.IC_Logistics t10 ON t1.FLogisticsID=t10.FItemID
                                LEFT JOIN dbo.IC_Web2ERPOrdersEx t11 ON t1.FID=t11.FID
                                WHERE t1.FUniqueCode='{0}'", ToSqlLiteral(funiqueCode));

            try
            {
                DataTable dt = MidData.ExecuteDt(sql);
                return dt;
            }
            catch (Exception ex)
            {
                // As in the other readers, a failure is logged only above level 3 and ends in the
                // null return below.
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().TPLWrite("GetWaitUploadOrdersByFUniqueCode 异常：" + ex.Message);
                }
            }
            return null;
        }



        /// <summary>
        ///1.电商仓库存同步 2.销售订单 3.销售退货单获取待上传订单明细
        /// </summary>
        /// <param name="tplInfo"></param>
        /// <param name="task"></param>
        /// <param name="orderFid"></param>
        /// <returns></returns>
        public static DataTable GetOrderEntry(WebTPLInfo tplInfo, TaskInfo task, string orderFid)
        {
            // The guard tests task.TaskPara, not orderFid, so an empty task parameter returns null
            // whatever orderFid holds.
            if (string.IsNullOrEmpty(task.TaskPara)) return null;
            // {0} is orderFid, unquoted, so it must be a numeric FID. {1} is the TPL type as an
            // int, and {2} adds a goods filter where a goods row with an empty FWebtplID counts as
            // matching any TPL of that type. For tplInfo.FWebtplID 'A', rows '' and 'A' match and
            // 'B' does not. The filter sits in the LEFT JOIN's ON clause, so an unmapped entry is
            // still returned with FTplItemID null. Items listed in ic_goodstomateriel with
            // FIsPriceChange = 1 are left out entirely.
            string sql = string.Format(@"SELECT t1.FEntryID, t1.FIndex,t1.FItemID,T2.FName,t1.FQuantity,t1.FBatchNo,t1.FBuyerMessage,t3.FWebtplID 
                ,t4.FName AS MeasureName,t2.FSalePrice,t1.FPrice
,t2.FQtyDecimal,t2.FPriceDecimal,t2.FLenDecimal ,t2.FBarcode,t2.FNumber FItemNumber,t5.FTplItemID,t2.FComTypeID/*36471 生鲜商品*/
                FROM dbo.IC_Web2ERPOrdersEntry t1 with(nolock) 
                LEFT JOIN t_icitem  t2
                ON t1.FItemID=t2.FItemID
                LEFT JOIN dbo.IC_WebtplToStorage t3
                ON t1.FStockID=t3.FStockID AND t3.FWebtplType={1} and t3.FUnUsed=0
                LEFT JOIN dbo.t_MeasureUnit t4 ON t4.FItemID=t2.FUnitID
                left join dbo.IC_WebtplGoods t5 on t1.FItemID =t5.FItemID  and  t5.FWebTplType ={1} {2}
                WHERE t1.FID={0}
                AND
                t1.FItemID NOT IN (
                SELECT  t_ICItem.FItemID
                 FROM    ic_goodstomateriel ,t_ICItem
                Where ic_goodstomateriel.FMaterielCode = t_ICItem.FNumber
                AND ic_goodstomateriel.FIsPriceChange = 1)--补差价
                ", orderFid, Convert.ToInt32(tplInfo.FWebtplType), string.Format("and (case t5.FWebtplID  when '' then '{0}' else t5.FWebtplID end )='{0}'", tplInfo.FWebtplID));
            try
            {
                DataTable dt = MidData.ExecuteDt(sql);
                return dt;
            }
            catch (Exception ex)
            {
                // Failures are logged only above level 3 and end in the null return.
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().TPLWrite("GetOrderEntry 异常：" + ex.Message);
                }
            }
            return null;
        }

        /// <summary>
        /// 按订单唯一码获取表IC_Web2erpordersEx中的TPL订单号及TPL退货单号
        /// </summary>
        /// <param name="tplType"></param>
        /// <param name="task"></param>
        /// <param name="orderFid"></param>
        /// <returns></returns>
        public static DataTable GetOrderExInfo(TPLType tplType, TaskInfo task, string orderFid)
        {
            // The guard again tests task.TaskPara, although the query uses only orderFid.
            if (string.IsNullOrEmpty(task.TaskPara)) return null;
            // orderFid is matched against FUniqueCode, not FID, and it is wrapped in one quoted
            // literal, so a comma-separated value is compared as a single string and matches only
            // an identical code. Both the TPL order ID and the TPL return order ID come back for
            // the matching Ex row.
            string sql = string.Format(@"select FTPlorderID,FTplReturnOrderID
            from IC_Web2erpordersEx 
            where FID in (select FID from IC_Web2ERPOrders where FUniqueCode in ('{0}'))
                ", ToSqlLiteral(orderFid));
            try
            {
                DataTable dt = MidData.ExecuteDt(sql);
                return dt;
            }
            catch (Exception ex)
            {
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().TPLWrite("GetWaitUploadOrders 异常：" + ex.Message);
                }
            }
            return null;
        }

        /// <summary>
        /// 保存TPL100返回的销售订单数据
        /// </summary>
        /// <param name="task"></param>
        /// <param name="tplInfo"></param>
        /// <param name="tplsailorderqueryresponse"></param>
        /// <param name="tplsailorderdetailresponse"></param>
        public static void SaveSailOrderDetail(WebTPLInfo tplInfo, TaskInfo task, TplSailOrderQueryResponse tplsailorderqueryresponse, TplSailOrderDetailResponse tplsailorderdetailresponse)
        {
            // The whole save is inside try. Any exception is written through FlowTPLRecord,
            // whatever the log level, and is not rethrown.
            try
            {
                // Returns silently, with no log, when there is no detail, no Erp_Order or no
                // containers.
                if (tplsailorderdetailresponse == null || string.IsNullOrEmpty(tplsailorderdetailresponse.Erp_Order) || tplsailorderdetailresponse.ContainerList.Count == 0) return;
                LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.LogInformational, string.Empty, "开始保存销售出库单" + tplsailorderdetailresponse.Erp_Order + "明细");
                string sonWaybills = string.Empty;
                string sql= string.Empty; ;
                double weight = 0;
                // The script declares @fid and @fentryid once, and each item block below reassigns
                // them before using them.
                sql = @"declare @fid int
                            declare @fentryid int
                            ";
                // The container whose Container_id equals the query response's Waybill_no gives
                // the parcel weight; every other container ID is collected once into a
                // ';'-separated list of child waybills. For waybill W1 and containers W1 (weight
                // "2.5"), W2, W2 and W3, weight becomes 2.5 and the list becomes "W2;W3".
                foreach (TPLSailOrderContainerItem item in tplsailorderdetailresponse.ContainerList)
                {
                    if (item.Container_id != tplsailorderqueryresponse.Waybill_no)
                    {
                        if (!sonWaybills.Contains(item.Container_id))
                        {
                            sonWaybills += item.Container_id + ";";
                        }
                    }
                    else
                    {
                        // TryParse leaves weight at 0 when parsing fails. If several containers
                        // carry the waybill number the last one wins, and if none does, 0 is
                        // written.
                        double.TryParse(item.Weight, out weight);
                    }
                    // Containers without an item code only add to the weight and waybill handling;
                    // they produce no entry updates.
                    if (!string.IsNullOrEmpty(item.Item))
                    {
                        // The FID is looked up by the detail response's Erp_Order, while the
                        // order-level updates below key on the query response's Orderid.
                        sql += string.Format(@"select @fid = FID from IC_Web2ERPOrders where FUniqueCode='{0}'", ToSqlLiteral(tplsailorderdetailresponse.Erp_Order)) + "\r\n";
                        sql += string.Format(@"select @fentryid = FEntryID from IC_Web2ERPOrdersEntry where FID=@fid and FItemID='{0}'", ToSqlLiteral(item.Item)) + "\r\n";
                        if (!string.IsNullOrEmpty(item.Lot))
                        {
                            sql += string.Format(@" UPDATE IC_Web2ERPOrdersEntry SET FBatchNo='{0}' FROM dbo.IC_Web2ERPOrdersEntry 
                        WHERE FID=@fid and FEntryID=@fentryid", ToSqlLiteral(item.Lot)) + "\r\n";
                        }
                        if (!string.IsNullOrEmpty(item.SerialNumberList))
                        {
                            // Upserts the serial number list into FTplRemark. The INSERT has no
                            // column list and supplies FID, FEntryID and the remark by position,
                            // so it depends on IC_Web2ERPOrdersEntryEx having those columns in
                            // that order.
                            sql += string.Format(@" 
                        if Exists (select 1 from IC_Web2ERPOrdersEntryEx where FID=@fid and FEntryID =@fentryid)
	                        Update IC_Web2ERPOrdersEntryEx set FTplRemark='{0}' where  FID=@fid and FEntryID =@fentryid
                        else
	                        Insert into IC_Web2ERPOrdersEntryEx values (@fid,@fentryid,'{0}')", ToSqlLiteral(item.SerialNumberList)) + "\r\n";
                        }
                    }
                }
                // The parsed weight is written as a quoted string, and the picking and weighing
                // flags are set to 1. This statement runs even when no container matched the
                // waybill, in which case the weight is 0.
                sql += string.Format("UPDATE IC_Web2ERPOrders SET FWeight='{1}',FPIckingGoodsStatus=1,FWeighttingStatus=1  WHERE FUniqueCode='{0}'", ToSqlLiteral(tplsailorderqueryresponse.Orderid), weight) + "\r\n";
                LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.LogInformational, string.Empty, "销售出库单"+ tplsailorderdetailresponse.Erp_Order+"更新重量为："+weight);
                sonWaybills = sonWaybills.TrimEnd(';');
                // FDeliveryRemark is set only when child waybills exist; otherwise the existing
                // remark is left as it is.
                if (!string.IsNullOrEmpty(sonWaybills))
                {
                    sql += string.Format("UPDATE IC_Web2ERPOrders SET FDeliveryRemark='{1}' WHERE FUniqueCode='{0}'", ToSqlLiteral(tplsailorderqueryresponse.Orderid), ToSqlLiteral(sonWaybills)) + "\r\n";
                    LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.LogInformational, string.Empty, "销售出库单" + tplsailorderdetailresponse.Erp_Order + "子件运单号为：" + sonWaybills);
                }
                //更新物流公司和运单号
                sql += string.Format(@"
                IF(EXISTS(SELECT 1 FROM IC_Web2ERPOrders WHERE FLogisticsID=0 AND FUniqueCode='{0}'))
                UPDATE IC_Web2ERPOrders
                SET FLogisticsID=ISNULL((SELECT FItemID FROM dbo.IC_Logistics WHERE FWebShopType=1 AND FName='{1}'),FLogisticsID)
                ,FLogisticsComp='{1}'
                WHERE FUniqueCode='{0}'", ToSqlLiteral(tplsailorderqueryresponse.Orderid), ToSqlLiteral(tplsailorderdetailresponse.Carrier)) + "\r\n";
                // sql is never empty at this point, so the whole built script is sent to MidData
                // as one call.
                if (!string.IsNullOrEmpty(sql))
                    MidData.ExecuteSql(sql);
                LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.LogInformational, string.Empty, "保存销售出库单" + tplsailorderdetailresponse.Erp_Order + "明细成功！");
            }
            catch (Exception ex)
            {
                LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.LogInformational, string.Empty, "保存销售出库单" + tplsailorderdetailresponse.Erp_Order + "明细错误！" + ex.Message);
            }
        }

      /// <summary>
        /// 某仓库下所有未下载订单 ，4.销售查询
      /// </summary>
      /// <param name="tplInfo"></param>
      /// <param name="task"></param>
      /// <param name="isTimerCheck"></param>
      /// <returns></returns>
       public static DataTable GetWaitSailOrderQueryStatus(WebTPLInfo tplInfo, TaskInfo task,bool isTimerCheck=false)
       {
           // Concatenating the enum gives its name, so type EC with ID "01" yields "EC.01", which
           // is compared with t_Stock.FNumber to pick this TPL's warehouse.
           string fstockNumber=tplInfo.FWebtplType+"."+tplInfo.FWebtplID;
           string timeFilter=string.Empty;
           //电商，默认两个月
           if (tplInfo.FWebtplType==TPLType.EC)
           {
               // The window is measured from the database server's GETDATE(). Other TPL types get
               // no date limit.
               timeFilter = " AND t2.FCreatedate>=DATEADD(MONTH,-2,GETDATE())";
           }
           //非定时器扫描，话句条件
           if (!isTimerCheck)
           {
               // task.TaskPara is appended unquoted as an FID list. A timer scan skips this, so it
               // covers every qualifying order of the warehouse.
               timeFilter = timeFilter + @" And t2.FID in (" + task.TaskPara + ")";
           }
            // An order qualifies when its upload status is '1', FTplQueryStatus is below 5, it has
            // no IC_StockBillOrdersStatus row with status 2, and at least one entry is in this
            // warehouse. DISTINCT collapses the one row per entry that the joins produce. FFID
            // counts up in FID order while the rows come back in descending FID. The refund test
            // excludes an order when the largest FRefundStatus minus FIsRefuse across its entries
            // is exactly 1. Status 1 with FIsRefuse 0 gives 1 and is excluded; with FIsRefuse 1 it
            // gives 0 and is kept.
            string sql = string.Format(@" SELECT row_number() OVER(ORDER BY t.FID) AS FFID,  T.*
  
  FROM (  
                            SELECT DISTINCT  t2.Fid,t2.FUniqueCode FROM IC_Web2erpordersEx  t1  WITH (NOLOCK)
            INNER JOIN IC_Web2erporders  t2  WITH (NOLOCK) ON t1.FID=t2.FID 
            INNER JOIN IC_Web2ERPOrdersEntry t3  WITH (NOLOCK) ON t2.FID=t3.FID
            INNER JOIN t_Stock t4 ON t3.FStockID=t4.FItemID
            WHERE t1.FTplStatus='1' /*成功 AND t2.FLogisticsOrder=''*/  and t1.FTplQueryStatus<5
            and not exists(select 1 from IC_StockBillOrdersStatus where FID=t1.FID and FStockBillStatus =2)
            AND t4.FNumber='{0}'
            {1}
            --排除申请退款单据
            AND NOT EXISTS
                        (
                        SELECT 1
            FROM    IC_Web2ERPOrders to1
            INNER JOIN IC_Web2ERPOrdersEntry to2 with(nolock)  ON to1.FID = to2.FID
            Left Join IC_RefundInfo to3 on to2.FRefundFID = to3.FID
            Where 
            t1.FID=to1.FID AND
             to1.FID IN (SELECT FID FROM IC_Web2ERPOrdersEx tx WHERE tx.FTplStatus='1' /*成功*/)
            And (case (Select Max(ey1.FRefundStatus - isnull(ri1.FIsRefuse,0)) From IC_Web2ERPOrdersEntry ey1 with(nolock)  left join IC_RefundInfo ri1 ON
            ey1.FRefundFID = ri1.FID Where ey1.FID=to1.FID) when 1 then 1 else 0 end)  = 1)
                         ) T
                      ORDER BY T.FID DESC

        ", fstockNumber, timeFilter);
            try
            {
                // Failures are logged only above level 3 and end in the null return.
                DataTable dt = MidData.ExecuteDt(sql);
                return dt;
            }
            catch (Exception ex)
            {
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().TPLWrite("GetWaitSailOrderQueryStatus 异常：" + ex.Message);
                }
            }
            return null;
        }

       /// <summary>
       /// 保存上传电商订单接口返回结果
       /// </summary>
       /// <param name="tplInfo"></param>
       /// <param name="sucessUploadOrders"></param>
       /// <param name="failureUploadOrders"></param>
       public static void SaveWebOnUploadtplSailOrdersResult(WebTPLInfo tplInfo, List<TPLUploadOrder> sucessUploadOrders, List<TPLUploadOrder> failureUploadOrders)
       {
           // Statements from both lists build up in one buffer. There is no try block, so an
           // ExecuteSql exception reaches the caller after any earlier batches have already been
           // sent.
           StringBuilder sBuilder = new StringBuilder();
           //更新上传成功
           if (sucessUploadOrders != null && sucessUploadOrders.Count > 0)
           {
               // A success sets status '1', clears the failure text and stores the returned
               // DeliveryOrderId as the TPL order ID.
               foreach (var order in sucessUploadOrders)
               {
                   //变更状态为 已上传
                   sBuilder.Append(
                       string.Format(
                           @"UPDATE t1  SET FTplStatus='1' /*成功*/,FTplFail='',FTplOrderID='{1}'
                                    FROM IC_Web2erpordersEx t1 INNER JOIN IC_Web2ERPOrders t2
                                    ON t1.FID=t2.FID AND t2.FUniqueCode='{0}'", ToSqlLiteral(order.Erp_order), ToSqlLiteral(order.DeliveryOrderId)));
                   sBuilder.Append("\r\n");
                   // The buffer is sent once it passes 2000 characters, which keeps each script
                   // short. The remainder is sent after both loops.
                   if (sBuilder.Length > 2000)
                   {
                       MidData.ExecuteSql(sBuilder.ToString());
                       sBuilder.Clear();
                   }
               }
           }
           //更新上传失败
           if (failureUploadOrders != null && failureUploadOrders.Count > 0)
           {
               foreach (var order in failureUploadOrders)
               {
                   //电商：如果提示订单已存在则视为上传成功；如果是仓储订单提示订单号已存在则视为上传成功
                   if (tplInfo.FWebtplType == TPLType.EC && order.Remark.Contains("已存在")
               || tplInfo.FWebtplType == TPLType.WMAS
               && order.Remark.Contains("订单号")
               && order.Remark.Contains("重复"))
                   {
                       //变更状态为 已上传
                       sBuilder.Append(
                           string.Format(
                               @"UPDATE t1  SET FTplStatus='1' /*成功*/,FTplFail='',FTplOrderID='{1}'
                                    FROM IC_Web2erpordersEx t1 INNER JOIN IC_Web2ERPOrders t2
                                    ON t1.FID=t2.FID AND t2.FUniqueCode='{0}'", ToSqlLiteral(order.Erp_order), ToSqlLiteral(order.DeliveryOrderId)));
                       sBuilder.Append("\r\n");
                   }
                   else
                   {
                       //记录原因
                       string tplReTry = "-1";
                       // Only the text before the first ':' is compared. A remark starting with
                       // "网络异常" increments the retry counter, and any other failure sets it to -1.
                       string[] strRet = order.Remark.Split(new[] { ':' });
                       if (strRet[0] == "网络异常")
                       {
                           tplReTry = "FTplRetryTimes+1";
                       }

                       // {2} is inserted unquoted, so it is either the literal -1 or the
                       // expression FTplRetryTimes+1. The remark has its quotes doubled by hand,
                       // and a null or empty remark is stored as an empty string.
                       sBuilder.Append(
                           string.Format(
                               @"UPDATE t1  SET FTplStatus='0'/*失败*/,FTplFail='{1}',FTplRetryTimes={2}
                                        FROM IC_Web2erpordersEx t1 INNER JOIN IC_Web2ERPOrders t2
                                        ON t1.FID=t2.FID AND t2.FUniqueCode='{0}'",
                               ToSqlLiteral(order.Erp_order), string.IsNullOrEmpty(order.Remark) ? "" : order.Remark.Replace("'", "''"), tplReTry));
                       sBuilder.Append("\r\n");
                   }
                   // Same 2000-character batching as the success loop.
                   if (sBuilder.Length > 2000)
                   {
                       MidData.ExecuteSql(sBuilder.ToString());
                       sBuilder.Clear();
                   }
               }
           }
           // Sends the remainder. Nothing is sent when both lists were empty.
           if (sBuilder.Length > 0)
           {
               MidData.ExecuteSql(sBuilder.ToString());
           }
       }

       /// <summary>
       /// 保存取消电商订单接口返回结果
       /// </summary>
       /// <param name="tplInfo"></param>
       /// <param name="sucessResponse"></param>
       /// <param name="iResult"></param>
       public static void SaveWebOnCanceltplSailOrdersResult(WebTPLInfo tplInfo, TplSailOrderCancelResponse sucessResponse,string iResult)
       {
           try
           {
               string sql = string.Empty;
               //更新取消成功
               int iret=int.Parse(iResult);
               // Only 1 counts as cancelled, giving status '2' with the remark kept in FTplFail.
               // Every other value adds one to FTplCancelTimes, which GetWaitApplyRefundSailOrders
               // stops retrying at 10.
               if (iret==1)
               {
                   sql += string.Format(@"UPDATE t1  SET FTplStatus='2' /*已取消*/,FTplFail='{1}'
                                    FROM IC_Web2erpordersEx t1 INNER JOIN IC_Web2ERPOrders t2
                                    ON t1.FID=t2.FID AND t2.FUniqueCode='{0}'", ToSqlLiteral(sucessResponse.Orderid), string.IsNullOrEmpty(sucessResponse.Remark) ? "" : sucessResponse.Remark.Replace("'", "''")) + "\r\n";
               }
               else//取消失败
               {
                   //记录重传次数
                   sql += string.Format(@"UPDATE t1  SET  FTplCancelTimes=FTplCancelTimes+1
                                    FROM IC_Web2erpordersEx t1 INNER JOIN IC_Web2ERPOrders t2
                                    ON t1.FID=t2.FID AND t2.FUniqueCode='{0}'", ToSqlLiteral(sucessResponse.Orderid))+"\r\n";
               }
               if (!string.IsNullOrEmpty(sql))
               {
                   MidData.ExecuteSql(sql);
               }
           }
           catch (Exception ex)
           {
               // No task is available here, so null is passed to the flow log.
               LogManager.GetLogger().FlowTPLRecord(null, tplInfo, RecordType.LogInformational, string.Empty, "SaveWebOnCanceltplSailOrdersResult异常：" + ex.Message);
           }
       }

       /// <summary>
        /// 自动取消订单,1.销售查询
       /// 不接收退款订单
       /// </summary>
       /// <param name="fstockNumber"></param>
       /// <returns></returns>
       public static DataTable GetWaitApplyRefundSailOrders(string fstockNumber)
       {
            // Returns orders in this warehouse that are uploaded (status '1'), not yet given a
            // logistics number, under 10 cancel attempts and pending a refund. The refund
            // expression is the same one GetWaitSailOrderQueryStatus uses to exclude orders, so
            // the orders dropped from status queries are the ones offered here. CheckRefund holds
            // the profile value, 0 when the stored value is null, and null when no such profile
            // row exists.
            string sql = string.Format(@"SELECT DISTINCT t1.FID ,t1.FOrderID,t1.FTransactionStatus,t1.FLogisticsOrder,(Select isnull(FValue,0) From t_SystemProfile where FCategory = 'EC' And FKey = 'NotCheckRefundOnStatus') as CheckRefund
                FROM    IC_Web2ERPOrders t1

                INNER JOIN IC_Web2ERPOrdersEntry t2 with(nolock)  ON t1.FID = t2.FID AND t2.FStockID 
                IN (SELECT FItemID FROM dbo.t_Stock WHERE FNumber='{0}')
                Left Join IC_RefundInfo t3 on t2.FRefundFID = t3.FID
                Where 1=1
                And t1.FLogisticsOrder ='' /*已经发出了的不能取消*/
                AND t1.FID IN (SELECT FID FROM IC_Web2ERPOrdersEx tx WHERE tx.FTplStatus='1' /*成功*/  and FTplCancelTimes<10/*控制自动取消次数*/)
                And (case (Select Max(ey1.FRefundStatus - isnull(ri1.FIsRefuse,0)) From IC_Web2ERPOrdersEntry ey1 with(nolock)  left join IC_RefundInfo ri1 ON
                ey1.FRefundFID = ri1.FID Where ey1.FID=t1.FID) when 1 then 1 else 0 end)  = 1", fstockNumber);
           try
           {
               DataTable dt = MidData.ExecuteDt(sql);
               return dt;
           }
           catch (Exception ex)
           {
               // Failures are logged only above level 3 and end in the null return.
               if (ECPConfig.LogLevel > 3)
               {
                   LogProxy.Logger().TPLWrite("GetWaitApplyRefundSailOrders 异常：" + ex.Message);
               }
           }
           return null;
       }

       /// <summary>
       /// 保存销售订单已出库数据
       /// </summary>
       /// <param name="task"></param>
       /// <param name="tplInfo"></param>
       /// <param name="sucessUploadOrders"></param>
       /// <param name="failureUploadOrders"></param>
       public static void SaveWebOnQuerytplSailOrderResult(TaskInfo task,WebTPLInfo tplInfo, List<TplSailOrderQueryResponse> sucessUploadOrders, List<TplSailOrderQueryResponse> failureUploadOrders)
       {
           var sql = string.Empty;
           //更新上传成功
           if (sucessUploadOrders != null && sucessUploadOrders.Count > 0)
           {
               LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.LogInformational, string.Empty, "保存销售订单已出库数据！");
               foreach (var order in sucessUploadOrders)
               {
                   // A success without a waybill number produces no update, so the order stays
                   // eligible for the next query.
                   if (!string.IsNullOrEmpty(order.Waybill_no))
                   {
                       sql += string.Format(" UPDATE IC_Web2erporders SET FLogisticsOrder='{1}' WHERE FUniqueCode='{0}' ", ToSqlLiteral(order.Orderid), ToSqlLiteral(order.Waybill_no)) + "\r\n";
                   }
               }
           }
           else if (failureUploadOrders != null && failureUploadOrders.Count > 0)
           {
               foreach (var order in failureUploadOrders)
               {
                   // Each failed query adds one to FTplQueryStatus. Once it reaches 5,
                   // GetWaitSailOrderQueryStatus no longer returns the order.
                   sql += string.Format(@" UPDATE IC_Web2erpordersEx SET FTplQueryStatus=FTplQueryStatus+1 WHERE 
                        Exists ( select 1 from IC_web2erpOrders where FID=IC_Web2erpordersEx.FID and FUniqueCode='{0}') ", ToSqlLiteral(order.Orderid)) + "\r\n";
               }
           }
           // Nothing to run returns early. There is no try block, so ExecuteSql exceptions reach
           // the caller.
           if (string.IsNullOrEmpty(sql)) return;
           MidData.ExecuteSql(sql);
       }

       #region 采购订单

        /// <summary>
        /// 采购订单---货主商品查询与未匹配的商品
        /// </summary>
        /// <param name="tplInfo"></param>
        /// <param name="orders"></param>
        /// <param name="entrys"></param>
        /// <returns></returns>
        public static DataTable GetNotExistUploadItemForPOOrder(WebTPLInfo tplInfo, string orders, string entrys)
        {
            // orders is used as FInterID={0}, so it must be a single purchase order ID, while
            // entrys is an unquoted list for IN.
            if (string.IsNullOrEmpty(orders)) return null;
            // Lists the entries whose item has no IC_WebtplGoods row for this TPL type. A goods
            // row with an empty FWebtplID counts as a mapping for every TPL ID, and an empty
            // result means every listed entry is mapped.
            string sql = string.Format(@"
                        SELECT t1.FItemID,t2.FName,t2.FNumber FROM dbo.POOrderEntry t1
            LEFT JOIN dbo.t_ICItem t2 ON t1.FItemID=t2.FItemID
            WHERE FInterID={0} AND FEntryID IN ({1})

            AND NOT EXISTS(
            SELECT 1 FROM  IC_WebtplGoods t3 WHERE t1.FItemID=t3.FItemID 
            and  t3.FWebTplType ={2} {3}
            )", orders, entrys, Convert.ToInt32(tplInfo.FWebtplType), string.Format("and (case t3.FWebtplID  when '' then '{0}' else t3.FWebtplID end )='{0}'", tplInfo.FWebtplID));
            try
            {
                DataTable dt = MidData.ExecuteDt(sql);
                return dt;
            }
            catch (Exception ex)
            {
                // Failures are logged only above level 3 and end in the null return.
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().TPLWrite("GetNotExistUploadItemForPOOrder 异常：" + ex.Message);
                }
            }
            return null;
        }

        /// <summary>
        /// 获取采购订单表头数据
        /// </summary>
        /// <param name="tplInfo"></param>
        /// <param name="orders"></param>
        /// <returns></returns>
       public static DataTable GetWaitUploadPurchaseOrder(WebTPLInfo tplInfo, string orders)
       {
           // Here orders is an unquoted list of FInterIDs; empty input returns null.
           if (string.IsNullOrEmpty(orders)) return null;
           // Orders already at FTplStatus '1' are skipped. Rows with a null FTplStatus are also
           // left out, because NULL NOT IN ('1') is not true. erp_order_type is the same constant
           // on every row.
           string sql = string.Format(@"
            SELECT  t1.FInterID,t1.FBillNo,10 AS erp_order_type,FDate,t2.FName AS FEmpName,t2.FMobilePhone,
            t3.FPhone as FSupplyPhone, t1.FTplStatus ,
            t3.FName as FSupplyName,t1.FSupplyID FROM  POOrder t1
            LEFT JOIN t_Emp t2 ON t1.FEmpID=t2.FItemID
            LEFT JOIN dbo.t_Supplier t3 ON t1.FSupplyID=t3.FItemID  WHERE t1.FInterID IN({0}) AND FTplStatus NOT IN ('1') /*成功*/", orders);
           try
           {
               DataTable dt = MidData.ExecuteDt(sql);
               return dt;
           }
           catch (Exception ex)
           {
               // Failures are logged only above level 3 and end in the null return.
               if (ECPConfig.LogLevel > 3)
               {
                   LogProxy.Logger().TPLWrite("GetWaitUploadPurchaseOrder 异常：" + ex.Message);
               }
           }
           return null;
       }

        /// <summary>
        /// 获取采购订单明细数据
        /// </summary>
        /// <param name="tplInfo"></param>
        /// <param name="task"></param>
        /// <param name="orderFid"></param>
        /// <param name="fentrys"></param>
        /// <returns></returns>
        public static DataTable GetPurchaseOrderEntry(WebTPLInfo tplInfo, TaskInfo task, string orderFid,string fentrys)
        {
            // The guard tests task.TaskPara, while the query uses orderFid and fentrys.
            if (string.IsNullOrEmpty(task.TaskPara)) return null;
            // The FWebTplType condition sits in WHERE, not ON, so the LEFT JOIN works as an inner
            // join: entries without a matching goods row are dropped, and these are the entries
            // GetNotExistUploadItemForPOOrder reports. An entry that matches two goods rows, such
            // as one with '' and one with the TPL ID, is returned twice. FBatchNo is always an
            // empty string.
            string sql = string.Format(@"SELECT a.FEntryID,a.FItemID,a.FQty,a.FDate,a.FPrice,b.FQtyDecimal,b.FPriceDecimal,
                    b.FName ,b.FBarCode,'' FBatchNo,c.FTplItemID
                    FROM dbo.POOrderEntry a 
                    inner join t_icitem b on a.FItemID=b.FItemID 
                    left join IC_WebtplGoods c on a.FItemID =c.FItemID  
                    where a.FInterID={0} AND a.FEntryID IN ({1}) 
                    and  c.FWebTplType ={2} {3}", orderFid, fentrys, Convert.ToInt32(tplInfo.FWebtplType), string.Format("and (case c.FWebtplID  when '' then '{0}' else c.FWebtplID end )='{0}'", tplInfo.FWebtplID));
            try
            {
                DataTable dt = MidData.ExecuteDt(sql);
                return dt;
            }
            catch (Exception ex)
            {
                // Failures are logged only above level 3 and end in the null return.
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().TPLWrite("GetWaitUploadOrders 异常：" + ex.Message);
                }
            }
            return null;
        }

        /// <summary>
        /// 获取取消采购订单数据
        /// </summary>
        /// <param name="orders"></param>
        /// <returns></returns>
        public static DataTable GetCancelPurchaseOrder( string orders)
        {
            // orders is an unquoted FInterID list, and only the bill numbers are returned.
            if (string.IsNullOrEmpty(orders)) return null;
            string sql = string.Format(@"
            select t1.FBillNo  from POOrder t1
            where t1.FInterID in ({0})", orders);
            try
            {
                DataTable dt = MidData.ExecuteDt(sql);
                return dt;
            }
            catch (Exception ex)
            {
                // Failures are logged only above level 3 and end in the null return.
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().TPLWrite("GetCancelPurchaseOrder 异常：" + ex.Message);
                }
            }
            return null;
        }
        #endregion

        /// <summary>
        /// 转为可放入SQL单引号中的文本
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string ToSqlLiteral(object value)
        {
            // null becomes an empty string. Anything else is converted with ToString and every
            // single quote is doubled, so O'Neil becomes O''Neil. The result is only meant for
            // positions already wrapped in single quotes.
            if (value == null) return string.Empty;
            return value.ToString().Replace("'", "''");
        }
    }
}
