/*
 * Reads and writes the ERP tables that mirror web shop orders. It holds the SQL text for upserting
 * and audit-updating IC_Web2ERPOrdersEntry rows, allocates order and client IDs and bill numbers,
 * resolves single ERP field values through the GetWebOrderValue stored procedure, and answers
 * related lookups such as barcodes, material IDs, packaged goods, write-back candidates and stock
 * sync settings. Field resolution runs as a chain: the procedure result is checked against its
 * base-data table by CheckBaseLookup and CheckBaseLookupData, passed to ConvertLog, and any code
 * from -1 to -4 is then blanked. Database access goes through MidData, or clsBillCodeRule for bill
 * numbers, and most methods catch every exception, log it only when ECPConfig.LogLevel is above 3,
 * and fall back to a default such as 0, an empty string, false, null or an empty table.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Text;

using Kingdee.ECP.Model;
using Kingdee.ECP.KException;
using Kingdee.K3;
using Kingdee.K3.PUBLIC.COMMON;
using Kingdee.Utilities;


using System.Data.Common;
using Kingdee.ECP.ILogger;
using Kingdee.ECP.LogFactory;
using Kingdee.ECP.Resources;

namespace Kingdee.ECP.SQLServerDAL
{
    public partial class TaoBaoDAL
    {
        #region  NEW Web-K3接口SQL
        /// <summary>
        /// 插入K3接口表IC_Web2ERPOrdersEntry(根据A+1依次增加)
        /// </summary>
        /// <param name="strSEOrderEntryIU"></param>
        /// <param name="strWeb2ERPEntryInsert"></param>
        /// <param name="strWeb2ERPEntryUpdate"></param>
        private static void ConvertWeb2ERPEntrySQL(out string strSEOrderEntryIU,
            out string strWeb2ERPEntryInsert, out string strWeb2ERPEntryUpdate)
        {
            //插入订单明细
            strWeb2ERPEntryInsert = @"  INSERT INTO IC_Web2ERPOrdersEntry(
                                        FID,
                                        FIndex ,
                                        FSiteOrderID ,
                                        FOrderID ,
                                        FItemID ,
                                        FUnitID ,
                                        FQuantity ,
                                        FPrice ,
                                        FAmount ,
                                        FStockID ,
                                        FBuyerMessage ,
                                        FSellerMessage ,
                                        FStatus ,
                                        FRealStock ,
                                        FAvailStock ,
                                        FCreatedate ,
                                        FModifydate ,
                                        FBuyerAppraisal ,
                                        FBuyerAppraisalText ,
                                        FSellerAppraisal ,
                                        FSellerAppraisalText ,
                                        FChildOrderID ,
                                        FPreParentID ,
                                        FRefundStatus ,
                                        FRefundID ,
                                        FRefusedQuantity ,
                                        FRefuseddate ,
                                        FBackWarehouse ,
                                        FBackMan ,
                                        FNumID ,
                                        FSKUID ,
                                        FBackChangeQuantity ,
                                        FIsFree ,
                                        FDiscountFee ,
                                        FIsProductMeal ,
                                        FMealID ,
                                        FMealName ,
                                        FRefuseRem ,
                                        FChangeRem ,
                                        FSaleStatus ,
                                        FApplyDate ,
                                        FApplyRem ,
                                        FRateStatus ,
                                        FCheckedQuantity ,
                                        FBuyerFreight ,
                                        FRefundAmount,
                                        FAfterDiscountAmount,
                                        FAttrCode,
                                        FBarCode,
                                        FPackagedGoods,
                                        FPackagedGoodsFIndex
                                        )  
                                VALUES (
                                          @FID,
                                          @FIndex ,
                                          @FSiteOrderID ,
                                          @FOrderID ,
                                          @FItemID ,
                                          @FUnitID ,
                                          @FQuantity ,
                                          @FPrice ,
                                          @FAmount ,
                                          @FStockID ,
                                          @FBuyerMessage ,
                                          @FSellerMessage ,
                                          @FStatus ,
                                          @FRealStock ,
                                          @FAvailStock ,
                                          @FCreatedate ,
                                          @FModifydate ,
                                          @FBuyerAppraisal ,
                                          @FBuyerAppraisalText ,
                                          @FSellerAppraisal ,
                                          @FSellerAppraisalText ,
                                          @FChildOrderID ,
                                          @FPreParentID ,
                                          @FRefundStatus ,
                                          @FRefundID ,
                                          @FRefusedQuantity ,
                                          @FRefuseddate ,
                                          @FBackWarehouse ,
                                          @FBackMan ,
                                          @FNumID ,
                                          @FSKUID ,
                                          @FBackChangeQuantity ,
                                          @FIsFree ,
                                          @FDiscountFee ,
                                          @FIsProductMeal ,
                                          @FMealID ,
                                          @FMealName ,
                                          @FRefuseRem ,
                                          @FChangeRem ,
                                          @FSaleStatus ,
                                          @FApplyDate ,
                                          @FApplyRem ,
                                          @FRateStatus ,
                                          @FCheckedQuantity ,
                                          @FBuyerFreight ,
                                          @FRefundAmount,
                                          @FAfterDiscountAmount,
                                          @FAttrCode,
                                          @FBarCode,
                                          @FPackagedGoods,
                                          @FPackagedGoodsFIndex
                                          )";

            //更新订单明细
            strWeb2ERPEntryUpdate = @"
                    UPDATE [IC_Web2ERPOrdersEntry]
                        SET        
                                        FQuantity=@FQuantity ,
                                        FPrice=@FPrice ,
                                        FAmount=@FAmount,
                                        FItemID=@FItemID ,
                                        FSellerMessage=@FSellerMessage ,
                                        FModifydate=@FModifydate ,
                                        FBuyerAppraisal=@FBuyerAppraisal ,
                                        FBuyerAppraisalText=@FBuyerAppraisalText ,
                                        FSellerAppraisal=@FSellerAppraisal ,
                                        FSellerAppraisalText=@FSellerAppraisalText ,                        
                                        FRefundStatus=@FRefundStatus ,
                                        FRefundID=@FRefundID ,
                                        FRefusedQuantity=@FRefusedQuantity ,
                                        FRefuseddate=@FRefuseddate ,
                                        FBackWarehouse=@FBackWarehouse ,
                                        FBackMan=@FBackMan ,
                                        FNumID=@FNumID ,
                                        FSKUID=@FSKUID ,
                                        FBackChangeQuantity=@FBackChangeQuantity ,
                                        FIsFree=@FIsFree ,
                                        FDiscountFee=@FDiscountFee ,
                                        FIsProductMeal=@FIsProductMeal ,
                                        FMealID=@FMealID ,
                                        FMealName=@FMealName ,
                                        FRefuseRem=@FRefuseRem ,
                                        FChangeRem=@FChangeRem ,
                                        FSaleStatus=@FSaleStatus ,
                                        FApplyDate=@FApplyDate ,
                                        FApplyRem=@FApplyRem ,
                                        FRateStatus=@FRateStatus ,
                                        FCheckedQuantity=@FCheckedQuantity ,
                                        FBuyerFreight=@FBuyerFreight ,
                                        FBarCode=@FBarCode,
                                        FRefundAmount=@FRefundAmount  ,
                                        FAfterDiscountAmount=@FAfterDiscountAmount,
                                        FAttrCode=@FAttrCode,
                                        FStatus=@FStatus
                     WHERE [FSiteOrderID] = @FSiteOrderID AND FIndex =@FIndex";

            // Combines the two statements into one upsert keyed on FSiteOrderID plus FIndex: {0}
            // runs when no such line exists (the insert case) and {1} when one does (the update
            // case). Both branches sit in one batch, so the supplied parameters must cover every
            // name the insert uses. The update branch does not touch FID, FOrderID, FUnitID,
            // FStockID, FBuyerMessage, FRealStock, FAvailStock, FCreatedate, FChildOrderID,
            // FPreParentID, FPackagedGoods or FPackagedGoodsFIndex, so those keep the values from
            // the first insert.
            strSEOrderEntryIU = @"IF NOT EXISTS (SELECT 1 FROM [IC_Web2ERPOrdersEntry] WHERE FSiteOrderID=@FSiteOrderID AND FIndex =@FIndex) BEGIN {0} END ELSE BEGIN {1} END";
        }

        /// <summary>
        /// 财务审核回写更新IC_Web2ERPOrders,IC_Web2ERPOrdersEntry
        /// </summary>
        /// <param name="sUpdateCheckedOrder"></param>
        /// <param name="sUpdateCheckedOrderEntry"></param>
        private static void ConvertCheckedWeb2ERPSQL(out string sUpdateCheckedOrder, out string sUpdateCheckedOrderEntry)
        {
            // The audit write-back for the order header changes only FTransactionStatus, for every
            // header row carrying the given FSiteOrderID.
            sUpdateCheckedOrder = @" UPDATE [IC_Web2ERPOrders] SET  
                        FTransactionStatus=@FTransactionStatus
                     WHERE [FSiteOrderID] = @FSiteOrderID  ";

            // The matching line update changes only refund, return, exchange, sale, rating and
            // status columns for one line, found by FSiteOrderID plus FIndex. Quantities, prices,
            // amounts and item IDs are left as they are.
            sUpdateCheckedOrderEntry = @" UPDATE [IC_Web2ERPOrdersEntry] SET                         
                                        FRefundStatus=@FRefundStatus ,
                                        FRefundID=@FRefundID ,
                                        FRefusedQuantity=@FRefusedQuantity ,
                                        FRefuseddate=@FRefuseddate ,
                                        FBackWarehouse=@FBackWarehouse ,
                                        FBackMan=@FBackMan ,
                                        FBackChangeQuantity=@FBackChangeQuantity ,
                                        FRefuseRem=@FRefuseRem ,
                                        FChangeRem=@FChangeRem ,
                                        FSaleStatus=@FSaleStatus ,
                                        FRateStatus=@FRateStatus ,
                                        FRefundAmount=@FRefundAmount,
                                        FStatus=@FStatus 
                     WHERE [FSiteOrderID] = @FSiteOrderID AND FIndex =@FIndex";
        }
        #endregion

        ///<summary>
        /// 获取商品条码
        /// </summary>
        /// <returns></returns>
        public static string GetFBarCode(WebOrder order)
        {
            // Returns an empty string when no mapping is found or the query fails. The result is
            // replaced only when the first row holds a non-null barcode.
            string FBarCode = string.Empty;
            string strFNumIID = order.NumIId;
            string strFSkuID = order.SkuId;
            string fbarcode = string.Empty;
            DataTable dt = new DataTable();
            try
            {
                string strSQL = string.Empty;
                // A missing SKU is looked up as "0", so an item without variants is found only if
                // its mapping row stores FSkuID 0.
                if (string.IsNullOrEmpty(strFSkuID)) strFSkuID = "0";
                // The LEFT JOIN keeps a mapping row even when its material code has no t_ICItem
                // record. In that case FBarCode is NULL and the method returns empty. The lookup
                // is not limited to one shop, and only the first returned row is read.
                strSQL = String.Format(@"SELECT tii.FBarcode AS FBarCode FROM IC_GoodsToMateriel igtm LEFT JOIN t_ICItem tii ON igtm.FMaterielCode = tii.FNumber WHERE igtm.FNumIID = '{0}' AND igtm.FSkuID = '{1}'", EscapeSqlLiteral(strFNumIID), EscapeSqlLiteral(strFSkuID));
                dt = MidData.ExecuteDt(strSQL);
                if (dt != null && dt.Rows.Count > 0 && dt.Rows[0]["FBarCode"] != null && dt.Rows[0]["FBarCode"] != DBNull.Value)
                {
                    fbarcode = dt.Rows[0]["FBarCode"].ToString();
                    FBarCode = fbarcode;
                }
            }
            catch (System.Exception e)
            {
                if (ECPConfig.LogLevel > 3)
                    LogProxy.Logger().Write("GetFBarCode 异常：" + e.Message);
            }
            return FBarCode;
        }
        
        #region 客户端接口SQL

        /// <summary>
        /// 分布新的订单FID
        /// </summary>
        /// <param name="TID"></param>
        /// <returns></returns>
        public static int GetSEOrderInterID(string TID, out bool bNewBill)
        {
            int iRet = 0;
            bNewBill = false;

            // The builder is filled only when a new FID has to be allocated.
            StringBuilder sb = new StringBuilder();
            try
            {
                // If any entry line already carries this TID, the FID of the first row returned is
                // reused and bNewBill stays false. Later lines of the same site order therefore
                // get the FID allocated for the first one.
                string sSql = "SELECT FID FROM IC_Web2ERPOrdersEntry WHERE FSiteOrderID='" + EscapeSqlLiteral(TID) + "'";
                DataTable dt = MidData.ExecuteDt(sSql);
                if (dt == null || dt.Rows.Count == 0)
                {
                    bNewBill = true;
                    // The allocation runs as one SQL batch against the IC_Web2ERPOrders counter
                    // row in ICMaxNum and ends by selecting the chosen value as FInterID.
                    sb.Append("  DEClare @FInterID  INT ");

                    // This statement writes FMaxNum back with its own value, so the counter is
                    // unchanged before the existence check.
                    sb.Append("  UPDATE ICMaxNum SET FMaxNum = FMaxNum WHERE FTableName = 'IC_Web2ERPOrders' ");

                    // When the counter row exists it is incremented and the new value is returned.
                    // For example, a stored 1005 becomes 1006 and 1006 is returned.
                    sb.Append("  IF EXISTS ( SELECT FMaxNum FROM ICMaxNum WHERE FTableName =  'IC_Web2ERPOrders') BEGIN ");
                    sb.Append("  UPDATE ICMaxNum SET FMaxNum = FMaxNum +1 WHERE FTableName = 'IC_Web2ERPOrders' ");
                    sb.Append("  SELECT @FInterID = FMaxNum FROM ICMaxNum WHERE FTableName =  'IC_Web2ERPOrders' END");

                    // On first use the counter row is created at 1000 and 1000 is returned, so the
                    // first FID is 1000 and the next call yields 1001.
                    sb.Append("  ELSE BEGIN INSERT INTO ICMaxNum(FTableName, FMaxNum) VALUES ('IC_Web2ERPOrders'   , 1000) SELECT @FInterID = 1000 END");

                    sb.Append("  SELECT @FInterID AS FInterID");

                    DataTable dtMax = MidData.ExecuteDt(sb.ToString());
                    if (dtMax != null && dtMax.Rows.Count > 0)
                    {
                        // bNewBill is already true here. If the batch returns no row or a value
                        // int.Parse rejects, the method returns 0 with bNewBill still true.
                        iRet = int.Parse(dtMax.Rows[0]["FInterID"].ToString());
                    }
                }
                else
                {
                    // The existing FID is parsed from the first column of the first entry row
                    // found.
                    iRet = int.Parse(dt.Rows[0][0].ToString());
                }
            }
            catch (System.Exception e)
            {
                if (ECPConfig.LogLevel > 3)
                    LogProxy.Logger().Write("GetSEOrderInterID 异常：" + e.Message);
            }
            return iRet;
        }

        /// <summary> 获取新的订单单据号
        ///  系统标准单据号带连续号
        /// </summary>
        /// <param name="TID"></param>
        /// <returns></returns>
        public static string GetSEOrderBillNo(string TID)
        {
            // Asks the ERP numbering rule for a bill number of type 1014300 dated now. The empty
            // string is returned on any failure.
            string FBillNo = string.Empty;
            long lBillType = 1014300;

            StringBuilder sb = new StringBuilder();
            DataTable dt = new DataTable();
            try
            {
                //获取接口考虑连续号
                Dictionary dic = new Dictionary();
                dic.Add("FBillType", lBillType);
                dic.Add("FDate", DateTime.Now);

                // GetNewBillID receives the connection data in MidData.PropString, the dictionary
                // holding FBillType and FDate, and the flag true.
                clsBillCodeRule clsBill = new clsBillCodeRule();
                FBillNo = clsBill.GetNewBillID(MidData.PropString, dic, true);
                // The new number is also written to the console.
                Console.Write(FBillNo);
            }
            catch (System.Exception e)
            {
                if (ECPConfig.LogLevel > 3)
                    LogProxy.Logger().Write("GetSEOrderBillNo 异常：" + e.Message);
            }
            return FBillNo;
        }

        /// <summary>
        /// Proposes the next IC_WebShopClient FID as the current maximum plus one. bNewBill is set
        /// to true before the query runs, so it is true on every call. The method returns 0 if the
        /// query or the parse fails.
        /// </summary>
        public static int GetWebClientInterID(out bool bNewBill)
        {
            int iRet = 0;
            bNewBill = false;

            StringBuilder sb = new StringBuilder();
            try
            {
                bNewBill = true;
                sb.Append(" Select Max(FID)+1 From IC_WebShopClient");
                DataTable dt = MidData.ExecuteDt(sb.ToString());
                if (dt != null && dt.Rows.Count > 0)
                {
                    DataRow row = dt.Rows[0];
                    // MAX over an empty table gives NULL, so the first client gets 1. If the table
                    // holds FIDs 1 to 7, the query yields 8.
                    if (row.IsNull(0)) iRet = 1;
                    else iRet = int.Parse(dt.Rows[0][0].ToString());
                }
            }
            catch (System.Exception e)
            {
                if (ECPConfig.LogLevel > 3)
                    LogProxy.Logger().Write("GetWebClientInterID 异常：" + e.Message);
            }
            return iRet;
        }

        /// <summary> 获取新的网店客户单据号
        ///  系统标准单据号带连续号
        /// </summary>
        /// <returns></returns>
        public static string GetWebClientBillNo()
        {
            // Uses the same numbering call as GetSEOrderBillNo, but for bill type 1024322 and
            // without console output. Returns an empty string on failure.
            string FBillNo = string.Empty;
            long lBillType = 1024322;

            StringBuilder sb = new StringBuilder();
            DataTable dt = new DataTable();
            try
            {
                //获取接口考虑连续号
                Dictionary dic = new Dictionary();
                dic.Add("FBillType", lBillType);
                dic.Add("FDate", DateTime.Now);

                clsBillCodeRule clsBill = new clsBillCodeRule();
                FBillNo = clsBill.GetNewBillID(MidData.PropString, dic, true);

            }
            catch (System.Exception e)
            {
                if (ECPConfig.LogLevel > 3)
                    LogProxy.Logger().Write("GetWebClientBillNo 异常：" + e.Message);
            }
            return FBillNo;
        }

        /// <summary>
        /// 判断是否存在基础资料
        /// </summary>
        /// <param name="iSearchFieldType"></param>
        /// <param name="strSearchTable"></param>
        /// <param name="iSubMessageTypeID"></param>
        /// <param name="strValue"></param>
        /// <returns></returns>
        private static bool CheckBaseLookupData(int iSearchFieldType, string strSearchTable, int iSubMessageTypeID, string strValue)
        {
            // Returns true only when the query yields at least one row. Any exception yields
            // false.
            bool bRet = false;
            DataTable dt = null;

            try
            {
                string strSQL = string.Empty;
                // iSearchFieldType selects the key: 1 matches FCurrencyID, 2 matches FitemID, and
                // 3 matches FInterID together with FTypeID equal to iSubMessageTypeID.
                switch (iSearchFieldType)
                {
                    case 1:
                        strSQL = "SELECT 1 FROM " + strSearchTable + " WHERE FCurrencyID=" + parser.NullColumnInt(strValue);
                        break;
                    case 2:
                        strSQL = "SELECT 1 FROM " + strSearchTable + " WHERE FitemID=" + parser.NullColumnInt(strValue);
                        break;
                    case 3:
                        strSQL = "SELECT 1 FROM " + strSearchTable + " WHERE FInterID=" + parser.NullColumnInt(strValue) + " AND FTypeID=" + iSubMessageTypeID;
                        break;
                    default:
                        // Any other type runs a bare SELECT 1, which always returns one row, so an
                        // unknown type counts as existing.
                        strSQL = "SELECT 1";
                        break;
                }

                dt = MidData.ExecuteDt(strSQL);
                if (dt != null && dt.Rows.Count > 0)
                {
                    bRet = true;
                }
            }
            catch (System.Exception e)
            {
                if (ECPConfig.LogLevel > 3)
                    LogProxy.Logger().Write("CheckBaseLookupData 异常：" + e.Message);
            }
            return bRet;
        }

        /// <summary>
        /// 检查基础资料
        /// </summary>
        /// <param name="strERPFieldName"></param>
        /// <param name="strValue"></param>
        /// <param name="bCheck"></param>
        /// <param name="strReturnValue"></param>
        /// <returns></returns>
        private static bool CheckBaseLookup(string strERPFieldName, string strValue, ref bool bCheck, ref string strReturnValue)
        {
            // iType stays 0 for any field name not listed below. CheckBaseLookupData then reports
            // success, so only the listed fields are actually checked against a table.
            int iType = 0;
            int iSubMessageTypeID = 0;
            string strSearchTable = string.Empty;

            try
            {
                // Customers are checked in t_Organization and units in t_MeasureUnit. All type-2
                // tables are searched by FitemID.
                switch (strERPFieldName)
                {
                    case "FCurrencyID":
                        iType = 1;
                        strSearchTable = "t_Currency";
                        break;
                    case "FUnitID":
                        iType = 2;
                        strSearchTable = "t_MeasureUnit";
                        break;
                    case "FCustID":
                        iType = 2;
                        strSearchTable = "t_Organization";
                        break;
                    case "FEmpID":
                        iType = 2;
                        strSearchTable = "t_Emp";
                        break;
                    case "FDeptID":
                        iType = 2;
                        strSearchTable = "t_Department";
                        break;

                    case "FSettleID":
                        iType = 2;
                        strSearchTable = "t_Settle";
                        break;

                    // Sale style and area values both live in t_SubMessage and are told apart by
                    // FTypeID 101 or 997.
                    case "FSaleStyle":
                        iType = 3;
                        strSearchTable = "t_SubMessage";
                        iSubMessageTypeID = 101;
                        break;
                    case "FAreaPS":

                        iType = 3;
                        strSearchTable = "t_SubMessage";
                        iSubMessageTypeID = 997;
                        break;
                }

                // The result goes into the ref bCheck and is also returned. GetOrderValue and
                // GetOrderEntryValue ignore the return value and read bCheck.
                bCheck = CheckBaseLookupData(iType, strSearchTable, iSubMessageTypeID, strValue);
                if (!bCheck)
                {
                    // The caller substitutes -4 for the field value when the lookup fails, and
                    // ConvertLog then receives that code.
                    strReturnValue = "-4";
                }
            }
            catch (System.Exception e)
            {
                // On an exception, bCheck keeps whatever value the caller passed in and
                // strReturnValue is left unchanged.
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().Write("CheckBaseLookup 异常：" + e.Message);
                }
            }
            return bCheck;
        }
        #endregion

        ///<summary>
        /// 电子商城直接给K/3接口赋值
        /// </summary>
        /// <param name="task"></param>
        /// <param name="shopInfo"></param>
        /// <param name="strTID"></param>
        /// <param name="strERPFieldName"></param>
        /// <param name="strReturnValue"></param>
        /// <returns></returns>
        public static object GetOrderValue(TaskInfo task, WebShopInfo shopInfo, string strTID, string strERPFieldName, ref string strReturnValue)
        {
            // Resolves one header field of a web order. The procedure supplies the raw value, the
            // base-data check may replace it with -4, ConvertLog records it, and any code from -1
            // to -4 comes back as an empty string.
            string sRet = string.Empty;
            bool bCheck = false;

            try
            {
                //订单
                SqlParameter[] pars = GetProcSqlParams(shopInfo.WebshopID, 0, 1, strERPFieldName, strTID, 1);

                // The stored procedure returns the raw value for this field and order, and its
                // object result is read as text.
                sRet = MidData.RunProc("GetWebOrderValue", pars).ToString();

                //检查基础资料
                CheckBaseLookup(strERPFieldName, sRet, ref bCheck, ref strReturnValue);
                // A failed base-data check replaces the value with strReturnValue, normally -4.
                // For example, a unit ID 12 with no row in t_MeasureUnit becomes "-4".
                if (!bCheck)
                {
                    sRet = strReturnValue;
                }

                //记录转换中的错误日志
                ConvertLog(task, shopInfo, sRet, strTID, strERPFieldName, 0, ref strReturnValue);

                // Codes -1 to -4 have been logged by now and are returned as an empty string, so
                // callers get a blank field rather than a code.
                if (sRet.Equals("-1") || sRet.Equals("-2") || sRet.Equals("-3") || sRet.Equals("-4"))
                {
                    sRet = "";
                }

                return sRet;
            }
            catch (System.Exception e)
            {
                if (ECPConfig.LogLevel > 3)
                    LogProxy.Logger().Write(shopInfo, "GetOrderValue 异常：" + e.Message);
            }
            // null is returned only when an exception escaped, which separates a failure from a
            // blank value.
            return null;
        }

        ///<summary>
        /// 电子商城直接给K/3接口明细赋值
        /// </summary>
        /// <param name="task"></param>
        /// <param name="shopInfo"></param>
        /// <param name="strOID"></param>
        /// <param name="strTID"></param>
        /// <param name="strERPFieldName"></param>
        /// <param name="strReturnValue"></param>
        /// <returns></returns>
        public static object GetOrderEntryValue(TaskInfo task, WebShopInfo shopInfo, string strOID, string strTID, string strERPFieldName, ref string strReturnValue, int iEntryid)
        {
            // Does the same as GetOrderValue for one order line. The procedure is keyed by the
            // line's OID and iEntryid instead of the TID, while ConvertLog still receives the TID,
            // with 1 in place of 0.
            string sRet = string.Empty;
            bool bCheck = false;
            try
            {
                //订单明细
                SqlParameter[] pars = GetProcSqlParams(shopInfo.WebshopID, 1, 0, strERPFieldName, strOID, iEntryid);
                // The same GetWebOrderValue procedure is called, with the entry-side argument set
                // passed to GetProcSqlParams.
                sRet = MidData.RunProc("GetWebOrderValue", pars).ToString();
                //检查基础资料

                CheckBaseLookup(strERPFieldName, sRet, ref bCheck, ref strReturnValue);
                if (!bCheck)
                {
                    sRet = strReturnValue;
                }

                //记录转换中的错误日志
                ConvertLog(task, shopInfo, sRet, strTID, strERPFieldName, 1, ref strReturnValue);

                // Codes -1 to -4 are blanked after logging, exactly as for header fields.
                if (sRet.Equals("-1") || sRet.Equals("-2") || sRet.Equals("-3") || sRet.Equals("-4"))
                {
                    sRet = "";
                }
                return sRet;

            }
            catch (System.Exception e)
            {
                // The log text names GetWebOrderValue rather than this method.
                if (ECPConfig.LogLevel > 3)
                    LogProxy.Logger().Write(shopInfo, "GetWebOrderValue 异常：" + e.Message);
            }
            return null;
        }

        #region 获取包装物
        /// <summary>
        /// Lists the component lines of packaged goods whose FGoodsCode equals lFItemID, each
        /// carrying a unit rate relative to lFUnitId and its share of the total component value. An
        /// empty list is returned when nothing matches.
        /// </summary>
        public static List<PackagedGoods> GetPackagedGoodsList(long lFItemID, long lFUnitId)
        {
            string strSQL = string.Empty;
            StringBuilder sb_condition = new StringBuilder();
            DataTable dt = new DataTable();
            List<PackagedGoods> lstPackagedGoods = new List<PackagedGoods>();
            int tempFID = 0;
            int tempFIndex = 0;
            int tempFGoodsCode = 0;
            decimal tempAmt = 0.0M;
            try
            {
                #region SQL
                // Fields are selected from the package header, its lines, the package unit and
                // each line's item, with a missing item barcode read as an empty string.
                sb_condition.Append(" SELECT v1.FClassTypeID,v1.FID,u1.FIndex,v1.FGoodsCode,v1.FGoodsUnit,v1.FGoodsQty,item.FName,").AppendLine();
                sb_condition.Append(" u1.FItemID,u1.FUnitID,u1.FAuxPropID,u1.FQtyScrap,u1.FSCStockID,u1.FPrice,ISNULL(item.FBarcode,'') AS FBarcode,").AppendLine();
                // FRate divides the package unit's coefficient by the coefficient of lFUnitId. If
                // lFUnitId has no unit row the division is NULL and ISNULL gives 1. For example,
                // coefficients 12 and 1 give 12.
                sb_condition.Append(" unit.FCoefficient,ISNULL(unit.FCoefficient/(SELECT FCoefficient FROM t_MeasureUnit WHERE FMeasureUnitID={1}),1) AS FRate, ").AppendLine();
                // FScale is always read from currency 1, whatever the order currency.
                sb_condition.Append(" item.FPriceDecimal,item.FQtyDecimal,(SELECT FScale from t_Currency  Where FCurrencyID =1 ) AS FScale ").AppendLine();
                sb_condition.Append(" FROM t_PackagedGoodsEntry u1").AppendLine();
                // Only package headers with FMultiCheckStatus 16 are used. A line appears only if
                // both its package unit and its item exist.
                sb_condition.Append(" INNER JOIN t_PackagedGoods v1 ON v1.FMultiCheckStatus=16 AND u1.FID = v1.FID").AppendLine();
                sb_condition.Append(" INNER JOIN t_MeasureUnit unit ON v1.FGoodsUnit=unit.FMeasureUnitID ").AppendLine();
                sb_condition.Append(" INNER JOIN dbo.t_ICItem item ON u1.FItemID=item.FItemID ").AppendLine();
                // {0} is lFItemID compared with FGoodsCode. Sorting by FIndex keeps the lines in
                // entry order.
                sb_condition.Append(" WHERE FGoodsCode= {0} ").AppendLine();
                sb_condition.Append(" ORDER BY u1.FIndex ASC ").AppendLine();
                #endregion
                // Both arguments are longs, so they are formatted into the SQL text as plain
                // digits.
                strSQL = string.Format(sb_condition.ToString(), lFItemID, lFUnitId);
                dt = MidData.ExecuteDt(strSQL);
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        int.TryParse(row["FID"].ToString(), out tempFID);
                        int.TryParse(row["FIndex"].ToString(), out tempFIndex);
                        int.TryParse(row["FGoodsCode"].ToString(), out tempFGoodsCode);
                        // Rows whose FID, FIndex or FGoodsCode is missing, not numeric or not
                        // positive are skipped without logging.
                        if (tempFID > 0 && tempFIndex > 0 && tempFGoodsCode > 0)
                        {
                            PackagedGoods tempPackageGoods = new PackagedGoods(tempFID, tempFIndex, tempFGoodsCode);
                            // The remaining columns are parsed with int.Parse or decimal.Parse. A
                            // NULL or a text they reject throws, and the catch returns the lines
                            // built so far, without percentages.
                            tempPackageGoods.FClassTypeID = int.Parse(row["FClassTypeID"].ToString());
                            tempPackageGoods.FGoodsUnit = int.Parse(row["FGoodsUnit"].ToString());
                            tempPackageGoods.FGoodsQty = int.Parse(row["FGoodsQty"].ToString());
                            tempPackageGoods.FCoefficient = decimal.Parse(row["FCoefficient"].ToString());
                            tempPackageGoods.FRate = decimal.Parse(row["FRate"].ToString());
                            tempPackageGoods.FScale = int.Parse(row["FScale"].ToString());
                            tempPackageGoods.FItemID = int.Parse(row["FItemID"].ToString());
                            tempPackageGoods.FUnitID = int.Parse(row["FUnitID"].ToString());
                            tempPackageGoods.FAuxPropID = int.Parse(row["FAuxPropID"].ToString());
                            tempPackageGoods.FQtyScrap = int.Parse(row["FQtyScrap"].ToString());
                            tempPackageGoods.FSCStockID = int.Parse(row["FSCStockID"].ToString());
                            tempPackageGoods.FPrice = decimal.Parse(row["FPrice"].ToString());
                            tempPackageGoods.FPriceDecimal = int.Parse(row["FPriceDecimal"].ToString());
                            tempPackageGoods.FQtyDecimal = int.Parse(row["FQtyDecimal"].ToString());
                            tempPackageGoods.FBarCode= Convert.ToString(row["FBarcode"]);
                            tempPackageGoods.FItemName = Convert.ToString(row["FName"]);
                            // The running total is the sum of FQtyScrap times FPrice over the
                            // accepted lines.
                            tempAmt = tempAmt + tempPackageGoods.FQtyScrap * tempPackageGoods.FPrice;
                            lstPackagedGoods.Add(tempPackageGoods);
                        }
                    }
                }

                // Percent is each line's share of that total. For example, lines worth 2×5=10 and
                // 1×30=30 get 0.25 and 0.75. With a zero total, Percent keeps its default.
                if(tempAmt>0)
                {
                    foreach (PackagedGoods pg in lstPackagedGoods)
                    {
                        pg.Percent = pg.FQtyScrap * pg.FPrice / tempAmt;
                    }
                }
            }
            catch (System.Exception e)
            {
                if (ECPConfig.LogLevel > 3)
                    LogProxy.Logger().Write("GetPackagedGoodsList 异常：" + e.Message);
                // Lines added before the failure are still returned.
                return lstPackagedGoods;
            }
            return lstPackagedGoods;
        }

        #endregion

        /// <summary>
        /// 电子商城直接给K/3接口商品赋值
        /// </summary>
        /// <param name="strFIID"></param>
        /// <param name="strNumIID"></param>
        /// <param name="strSKUID"></param>
        /// <param name="strTitle"></param>
        /// <param name="iHasSku"></param>
        /// <param name="strReturnValue"></param>
        /// <returns></returns>
        public static object GetMaterielValue(TaskInfo task, WebShopInfo shopInfo, string strFIID, string strNumIID, string strSKUID, string strTitle, int iHasSku, ref string strReturnValue)
        {
            // Maps a web item, and optionally its SKU, to the ERP FItemID through
            // IC_GoodsToMateriel for this shop. Returns an empty string when no mapping exists or
            // on failure.
            string sRet = string.Empty;
            string strSQL = string.Empty;
            DataTable materielIdDt = new DataTable();
            try
            {
                // With iHasSku 1, the mapping must match shop, SKU and item ID. Otherwise it must
                // match only shop and item ID, and the SKU argument is not referenced by that
                // query.
                if (iHasSku == 1)
                {
                    strSQL = string.Format(@"SELECT top 1 t_ICItem.FItemID As   FItemID FROM t_ICItem INNER JOIN IC_GoodsToMateriel ON t_ICItem.FNumber=IC_GoodsToMateriel.FMaterielCode WHERE IC_GoodsToMateriel.FWebshopID='{0}' AND IC_GoodsToMateriel.FSkuID=ISNULL('{1}',0)   AND IC_GoodsToMateriel.FNumIID='{2}'", EscapeSqlLiteral(shopInfo.WebshopID), EscapeSqlLiteral(strSKUID), EscapeSqlLiteral(strNumIID));
                }
                else
                {
                    strSQL = string.Format(@"SELECT top 1 t_ICItem.FItemID As   FItemID FROM t_ICItem INNER JOIN IC_GoodsToMateriel ON t_ICItem.FNumber=IC_GoodsToMateriel.FMaterielCode WHERE IC_GoodsToMateriel.FWebshopID='{0}' AND IC_GoodsToMateriel.FNumIID='{2}'", EscapeSqlLiteral(shopInfo.WebshopID), EscapeSqlLiteral(strSKUID), EscapeSqlLiteral(strNumIID));
                }

                // Only the first row is read, since each query asks for top 1.
                materielIdDt = MidData.ExecuteDt(strSQL);

                if (materielIdDt != null && materielIdDt.Rows.Count > 0)
                {
                    sRet = materielIdDt.Rows[0]["FItemID"].ToString();
                }
                else
                {
                    // -2 marks an unmapped item. This warning is written whatever
                    // ECPConfig.LogLevel is set to.
                    sRet = "-2";
                    LogProxy.Logger().Write(task, shopInfo, "strNumIID:" + strNumIID + " strSKUID:" + strSKUID + " iHasSku:" + iHasSku + " storage.WebshopID:" + shopInfo.WebshopID, LogType.Warn);
                }

                //记录转换中的错误日志
                ConvertLog(task, shopInfo, sRet, strFIID, strTitle, 1, ref strReturnValue);
                // Convert.ToInt32 expects the FItemID text to be an integer. A negative code such
                // as -2 is logged above and then returned as "".
                if (Convert.ToInt32(sRet) < 0)
                {
                    sRet = string.Empty;
                }
                return sRet;
            }
            catch (System.Exception e)
            {
                if (ECPConfig.LogLevel > 3)
                    LogProxy.Logger().Write(shopInfo, "GetMaterielValue 异常：" + e.Message);
                // Unlike GetOrderValue, a failure here returns the empty string, not null.
                return string.Empty;
            }
        }

        #region 其他

        /// <summary> 检查该订单是否重复增加!
        /// </summary>
        /// <returns></returns>
        public static bool IsNewSEOrder(string TID)
        {
            // Returns true when no SEOrder has FWDOrderBillNo equal to the TID. A failed query
            // gives false, so an error is not reported as a new order.
            bool bNew = false;
            try
            {
                string sSql = "SELECT FInterID FROM SEOrder WHERE FWDOrderBillNo='" + EscapeSqlLiteral(TID) + "'";
                DataTable dt = MidData.ExecuteDt(sSql);
                if (dt == null || dt.Rows.Count == 0)
                {
                    bNew = true;
                }
            }
            catch (System.Exception e)
            {
                if (ECPConfig.LogLevel > 3)
                    LogProxy.Logger().Write("IsNewSEOrder 异常：" + e.Message);
            }
            return bNew;
        }

        /// <summary> 根据Cid获取相应的商品,其属性Pid列表!
        /// </summary>
        /// <returns></returns>
        public static System.Collections.Generic.List<long> GetListPidFromTable(long cid)
        {
            // Returns every FPID stored for the category in IC_WebAttrName, in the order the query
            // returns them. Values parsed before an exception stay in the list.
            System.Collections.Generic.List<long> iListPid = new System.Collections.Generic.List<long>();

            try
            {
                // The numeric cid is written as a quoted literal and compared with FCID.
                string sSql = "SELECT FPID FROM IC_WebAttrName WHERE FCID='" + cid + "'";

                DataTable dt = MidData.ExecuteDt(sSql);
                if (dt != null && dt.Rows.Count != 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        iListPid.Add(long.Parse(row["FPID"].ToString()));
                    }
                }
            }
            catch (System.Exception e)
            {
                if (ECPConfig.LogLevel > 3)
                    LogProxy.Logger().Write("GetListPidFromTable 异常：" + e.Message);
            }
            return iListPid;
        }

        /// <summary> 校验订单是否已经生成发货单
        /// 
        /// </summary>
        /// <returns></returns>
        public static bool HaveDeliveryBillOK(string strBillNo)
        {
            // Returns true when no audited delivery exists for the bill, meaning a new one may be
            // created. Returns false when one exists or when the query fails.
            bool bRet = false;//没有则能生成新的发货单
            try
            {
                // The filters on FSourceBillNo and SEOutStock.FCheckDate pass only rows where both
                // LEFT JOINs found a partner. The query therefore finds outstock lines sourced
                // from this bill number whose header has an audit date.
                string sSql = "SELECT 1 FROM SEORDER LEFT JOIN SEOutStockEntry ON SEORDER.FBillNo=SEOutStockEntry.FSourceBillNo\r\n" +
                                    "\t\t                           LEFT JOIN SEOutStock ON SEOutStock.FInterID=SEOutStockEntry.FInterID\r\n                                         WHERE FSourceBillNo='" + EscapeSqlLiteral(strBillNo) + "' AND SEOutStock.FCheckDate IS NOT NULL";

                DataTable dt = MidData.ExecuteDt(sSql);
                if (dt == null || dt.Rows.Count == 0)
                {
                    bRet = true;
                }
            }
            catch (System.Exception e)
            {
                if (ECPConfig.LogLevel > 3)
                    LogProxy.Logger().Write("HaveDeliveryBillOK 异常：" + e.Message);
            }
            return bRet;
        }

        /// <summary> 获取需要回写的商城订单!
        /// 
        /// </summary>
        /// <returns></returns>
        public static DataTable GetWebshopOrder(WebShopInfo shopInfo)
        {
            // An empty table is returned when the query fails.
            DataTable dtOrder = new DataTable();

            try
            {
                string sbCondition = string.Empty;
                // FTID is converted to NVARCHAR to compare it with FSiteOrderID. A trade is listed
                // when it has FNeedWriteBackState 1, an ERP order with FCheckStatus 1, a matching
                // IC_Logistics record and at least one goods line of this shop. DISTINCT collapses
                // a trade with several lines to one row.
                sbCondition = @"SELECT distinct FTID ,IC_Web2ERPOrders.FLogisticsID AS FExpressNO,IC_Logistics.FName AS FExpressCompany,IC_Logistics.FNumber as FExpressCompanyNumber
                            FROM IC_Trade 
                                INNER JOIN IC_Weborder ON IC_Trade.FTID=IC_Weborder.FTradeID
                                INNER JOIN IC_Web2ERPOrders ON CONVERT(NVARCHAR(100),IC_Trade.FTID)=IC_Web2ERPOrders.FSiteOrderID
                                INNER JOIN IC_WebshopGoods ON   IC_Weborder.FNumIID=IC_WebshopGoods.FNumIID                                
                                INNER JOIN IC_Logistics ON IC_Logistics.FItemID=IC_Web2ERPOrders.FLogisticsID
                                    WHERE (FNeedWriteBackState=1)  And IC_Web2ERPOrders.FCheckStatus=1   AND IC_WebshopGoods.FWebshopID='" + EscapeSqlLiteral(shopInfo.WebshopID) + "'";

                dtOrder = MidData.ExecuteDt(sbCondition);
            }
            catch (System.Exception e)
            {
                if (ECPConfig.LogLevel > 3)
                    LogProxy.Logger().Write(shopInfo, "GetWebshopOrder 异常：" + e.Message);
            }
            // Once a trade has been written back, UpdateNeedWriteBackState clears its flag so this
            // query no longer selects it.
            return dtOrder;
        }

        /// <summary>  更新该订单FNeedWriteBackState为0  避免重复抓取
        /// </summary>
        /// <param name="strTID"></param>
        public static void UpdateNeedWriteBackState(long strTID)
        {
            try
            {
                string strSQL = string.Empty;
                // The long TID is appended as digits. If the update fails, the failure is only
                // logged and the flag keeps its previous value.
                strSQL = "UPDATE IC_Trade SET FNeedWriteBackState=0 WHERE FTID=" + strTID;

                MidData.ExecuteSql(strSQL);
            }
            catch (System.Exception e)
            {
                if (ECPConfig.LogLevel > 3)
                    LogProxy.Logger().Write("UpdateNeedWriteBackState 异常：" + e.Message);
            }
        }

        /// <see cref="Storage"/> 获取是否同步
        /// <remarks>2013/08/05</remarks>
        public static bool IsSynchStorage(WebShopInfo shopInfo)
        {
            // Only the first settings row for the shop counts, and only the exact text "1" enables
            // sync. A missing row or a failure gives false.
            bool isSynch = false;
            DataTable dt = new DataTable();

            try
            {
                string strSQL = string.Empty;
                strSQL = string.Format(@"SELECT FIsSyncStock FROM IC_WebshopToStorage WHERE FWebshopID='{0}'", EscapeSqlLiteral(shopInfo.WebshopID));
                dt = MidData.ExecuteDt(strSQL);
                if (dt != null && dt.Rows.Count > 0)
                {
                    isSynch = (dt.Rows[0]["FIsSyncStock"].ToString() == "1") ? true : false;
                }
            }
            catch (Exception e)
            {
                if (ECPConfig.LogLevel > 3)
                    LogProxy.Logger().Write(shopInfo, "IsSynchStorage 异常：" + e.Message);
            }

            return isSynch;
        }

        /// <see cref="Storage"/> 获取保留比例
        /// <remarks>2013/08/05</remarks>
        public static decimal GetReservedRatio(WebShopInfo shopInfo)
        {
            decimal ratio = 0;
            DataTable dt = new DataTable();

            try
            {
                string strSQL = string.Empty;
                strSQL = string.Format(@"SELECT FReservedRatio FROM IC_WebshopToStorage WHERE FWebshopID='{0}'", EscapeSqlLiteral(shopInfo.WebshopID));
                dt = MidData.ExecuteDt(strSQL);


                if (dt != null && dt.Rows.Count > 0)
                {
                    // A NULL ratio becomes an empty string, which Convert.ToDecimal rejects. The
                    // exception is caught and 0 is returned, the same result as when no settings
                    // row exists.
                    ratio =Convert.ToDecimal(dt.Rows[0]["FReservedRatio"].ToString());
                }
            }
            catch (Exception e)
            {
                if (ECPConfig.LogLevel > 3)
                    LogProxy.Logger().Write(shopInfo, "GetReservedRatio 异常：" + e.Message);
            }

            return ratio;
        }
        #endregion
    }
}
