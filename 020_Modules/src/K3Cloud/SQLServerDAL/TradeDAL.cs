/*
 * Turns web-shop orders into ERP sales orders and saves them to SQL Server. Callers fill four
 * schema-only DataTables exposed by TradeDataset, then call SaveData. Saving runs in one
 * transaction on one connection: the rows are bulk-copied into session temp tables, updateTmp
 * enriches them (logistics, warehouses, unknown goods, shop clients), and MoveData updates
 * existing business rows and inserts the new ones. The constructor loads lookup tables once. The
 * matching and package-splitting methods then search those tables in memory and fall back to
 * DataBuffer queries. numidSkuIdList keeps goods that failed to match for the life of the
 * instance, so each one is reported only once.
 */
using Kingdee.ECP.ILogger;
using Kingdee.ECP.KISOpAdapter;
using Kingdee.ECP.LogFactory;
using Kingdee.ECP.Model;
using Kingdee.ECP.Resources;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace Kingdee.ECP.SQLServerDAL
{
    /// <summary>
    /// 订单保存类
    /// </summary>
    public class TradeDAL
    {
        /// <summary>
        /// Built by CreateTradeDataset with four tables in this order: IC_Trade, IC_Weborder,
        /// IC_Web2ERPOrders, IC_Web2ERPOrdersEntry. SaveDataToDB pairs Tables[i] with
        /// TradeConst.TableNames[i] by position, so the two orders must agree or rows land in the
        /// wrong temp table. SaveData also reads Tables[2] directly as the order-header table.
        /// </summary>
        private DataSet tradeSaveDS = null;
        /// <summary>
        /// 待保存的订单数据对象
        /// </summary>
        public DataSet TradeDataset
        {
            // Returns the live DataSet rather than a copy, so rows the caller adds here are
            // exactly what SaveData writes; after a successful save the tables are emptied in
            // place.
            get { return tradeSaveDS; }
        }

        /// <summary>
        /// This shop's goods-to-material mapping joined with item ID, name and barcode.
        /// GetMaterielItemID searches it by FNumIID and FSkuID. It is a snapshot from construction
        /// time, which is why lookups that miss go on to a second DataBuffer query.
        /// </summary>
        private readonly DataTable dtMaterie;
        /// <summary>
        /// Every row of t_ICItem, unfiltered. GetMaterielItemIDByOuterID searches it by FNumber or
        /// by FShortNumber, depending on dtMatchType.
        /// </summary>
        private readonly DataTable dtMaterieOuterID;
        /// <summary>
        /// Package component rows sorted by package code, then component index.
        /// GetPackagedGoodsList filters them by FGoodsCode, so the components come back in index
        /// order.
        /// </summary>
        private readonly DataTable dtPackageGoods;
        private readonly WebShopInfo shopInfo;
        /// <summary>
        /// Holds the AutoMatchType profile row. GetMaterielItemIDByOuterID reads only
        /// Rows[0]["FValue"]: 0 selects matching on FNumber, and any other number selects
        /// FShortNumber.
        /// </summary>
        private readonly DataTable dtMatchType;
        /// <summary>
        /// Barcodes with FTypeID 4, keyed by item and unit. GetPackagedGoodsList uses them to give
        /// each package component a barcode.
        /// </summary>
        private readonly DataTable dtBarcode;
        /// <summary>
        /// Stays null when the IgnoreOuterIDInterfereCode setting is blank, and
        /// ReplaceInterfereCode treats null as "nothing to strip".
        /// </summary>
        private readonly string[] strInterferenceCode;
        //存储原订单编号+商品ID,用于判断当订单中商品数据异常时过滤 
        private List<string> numidSkuIdList = new List<string>(100000);

        /// <summary>
        /// Every query below runs once per instance, so a long-lived instance keeps working from
        /// stale lookup data until it is recreated. CreateTradeDataset runs first so that
        /// TradeDataset is usable even if a later lookup query throws out of the constructor.
        /// </summary>
        public TradeDAL(WebShopInfo webShopInfo)
        {
            
            this.shopInfo = webShopInfo;
            CreateTradeDataset();
            // The shop ID passes through SqlQuote, which doubles any single quote so the value
            // stays inside the '{0}' literal.
            string strMaterie = string.Format("select IC_GoodsToMateriel.*,t_ICItem.FItemID,t_ICItem.FName,t_ICItem.FBarcode " +
                " FROM IC_GoodsToMateriel " +
                " inner join t_ICItem" +
                " on " +
                " IC_GoodsToMateriel.FMaterielCode=t_ICItem.FNumber" +
                " Where IC_GoodsToMateriel.FWebShopID='{0}'", SqlQuote(webShopInfo.WebshopID));
            dtMaterie = MidData.ExecuteDt(strMaterie);

            strMaterie = string.Format("select FItemID,FUnitID,FBarcode,FShortNumber,FNumber,FName,FSaleUnitID " +
           "  FROM  t_ICItem ");
            dtMaterieOuterID = MidData.ExecuteDt(strMaterie);

            // FRate is unit.FCoefficient divided by the coefficient looked up for v1.FGoodsUnit,
            // defaulting to 1 when that is NULL; UnboxWebSaleOrderEntry divides quantities by it.
            // FScale is the decimal scale of currency 1 and later rounds amounts. Only packages
            // with FMultiCheckStatus = 16 are loaded.
            strMaterie = @"SELECT v1.FClassTypeID,v1.FID,u1.FIndex,v1.FGoodsCode,v1.FGoodsUnit,v1.FGoodsQty,item.FName,
                        u1.FItemID,u1.FUnitID,u1.FAuxPropID,u1.FQtyScrap,u1.FSCStockID,u1.FPrice,ISNULL(item.FBarcode,'') AS FBarcode,
                        unit.FCoefficient,/*bug:bb884567 ISNULL(unit.FCoefficient/(SELECT FCoefficient FROM t_MeasureUnit WHERE FMeasureUnitID=item.FUnitID),1) AS FRate,*/ 
                        ISNULL(unit.FCoefficient/(SELECT FCoefficient FROM t_MeasureUnit WHERE FMeasureUnitID=v1.FGoodsUnit),1) AS FRate,
                        item.FPriceDecimal,item.FQtyDecimal,(SELECT FScale from t_Currency  Where FCurrencyID =1 ) AS FScale 
                        FROM t_PackagedGoodsEntry u1
                        INNER JOIN t_PackagedGoods v1 ON v1.FMultiCheckStatus=16 AND u1.FID = v1.FID
                        INNER JOIN t_MeasureUnit unit ON v1.FGoodsUnit=unit.FMeasureUnitID 
                        INNER JOIN t_ICItem item ON u1.FItemID=item.FItemID 
                        ORDER BY v1.FGoodsCode,u1.FIndex ASC ";
            dtPackageGoods = MidData.ExecuteDt(strMaterie);
            strMaterie = @"select FValue from t_SystemProfile where FCategory ='EC' and FKey ='AutoMatchType'";
            dtMatchType = MidData.ExecuteDt(strMaterie);
            // The value is comma-separated, and empty pieces are dropped. For example "-,,#"
            // yields ["-", "#"], which ReplaceInterfereCode then removes from outer IDs.
            string temp = SendGoodDAL.GetECSystemProfileValue("IgnoreOuterIDInterfereCode");
            if (!string.IsNullOrWhiteSpace(temp))
            {
                strInterferenceCode = temp.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            }
            // Read WITH(NOLOCK), so rows from uncommitted transactions may be picked up.
            string strBarcode = "SELECT FItemID,FUnitID,FBarCode,FCodeType FROM t_Barcode WITH(NOLOCK) WHERE FTypeID = 4";
            dtBarcode = MidData.ExecuteDt(strBarcode);
        }

        /// <summary>
        /// 保存数据
        /// </summary>
        /// <returns></returns>
        public bool SaveData()
        { 
            // An empty order-header table (Tables[2]) makes this return false without opening a
            // connection. Rows in the other three tables are not saved on their own.
            bool bSaveSucceed = false;
            if (tradeSaveDS.Tables[2].Rows.Count < 1)
                return bSaveSucceed;
            LogManager.GetLogger().Write(shopInfo, "保存到数据库记录数：" + tradeSaveDS.Tables[2].Rows.Count);
            // retryCount advances only in the catch block, and a successful attempt breaks out.
            // Three SqlExceptions in a row give counts 2, 3 and 4, and the third one is rethrown.
            // Any other exception type escapes on the first try. Retrying resends the same rows
            // because SaveDataToDB clears tradeSaveDS only after a commit.
            for (int retryCount = 1; retryCount < 4; )
            {
                try
                {
                    SaveDataToDB();
                    bSaveSucceed = true;
                    break;
                }
                catch (SqlException ex)
                {
                    LogProxy.Logger().Write("保存重试：" + retryCount);

                    retryCount = retryCount + 1;
                    // By this point three attempts have failed, so the last SqlException goes to
                    // the caller instead of being swallowed.
                    if (retryCount > 3)//三次都有死锁
                        throw ex;
                    continue;
                }
            }
            return bSaveSucceed;

        }
        /// <summary>
        /// Stage label shared by SaveDataToDB, updateTmp and MoveData. The catch block logs it and
        /// checks whether it begins with "创建" to decide whether to dump the table being
        /// bulk-copied. Being a field, it keeps the last value from a previous call until it is
        /// overwritten.
        /// </summary>
        private string funName = string.Empty;
        private object lockGetMeterObj = new object();
        /// <summary>
        /// 保存数据到表
        /// </summary>
        private void SaveDataToDB()
        {
            // Everything must run on this one connection. The # tables are session-scoped, so a
            // second connection could not see them, and disposing this connection drops them.
            using (SqlConnection cnn = new SqlConnection(MidData.GetSqlConnection()))
            {
                if (cnn.State == ConnectionState.Closed)
                    cnn.Open();
                // One transaction covers temp-table creation, the bulk copies, and every insert
                // and update in updateTmp and MoveData. This includes the new t_Item, t_Stock and
                // IC_WebShopClient rows, so a failure at any stage rolls all of it back.
                SqlTransaction tran = cnn.BeginTransaction();
                SqlCommand cmd = cnn.CreateCommand();

                // 1200 seconds, because the batches in updateTmp and MoveData join against full
                // business tables.
                cmd.CommandTimeout = 1200;
                cmd.Transaction = tran;
                // Declared outside the try block so the catch block still knows which table index
                // was being copied when the bulk copy failed.
                int i = 0;
                try
                {
                    // Each SELECT ... INTO ... WHERE 1=2 creates an empty temp table with the base
                    // table's column types. Column lists and order must match CreateTradeDataset,
                    // because bulk copy without mappings pairs columns by position. FIsPrintSend
                    // is selected twice, as FIsUpdateAmount and fisinsert, so those two per-row
                    // flags get its type. The indexes support the joins on FTID, FOID and
                    // FSiteOrderID later in the batch.
                    cmd.CommandText = @"select [FWebShopType],[FWebShopFID],[FWebshopID],[FEndTime],[FBuyercodFee],
		[FSellerCodFee],[FExpressagencyFee],[FSellerNick],[FBuyerNick],[FTitle],
		[FType],[FCreatedTime],[FPrice],[FNum],[FTID],
		[FShippingType],[FAlipayNo],[FPayment],[FDiscountFee],[FAdjustFee],
		[FStatus],[FSellerRate],[FBuyerRate],[FTradeMemo],[FPayTime],
		[FModifiedTime],[FTotalFee],[FPostfee],[FBuyeralipayNo],[FReceiverName],
		[FReceiverCountry],[FReceiverState],[FReceiverCity],[FReceiverDistrict],[FReceiverAddress],[FReceiverZip],
		[FReceiverMobile],[FReceiverPhone],[FConsignTime],[FBuyerEmail],[FCommissionFee],
		[FSellerAlipayNo],[FSellerMobile],[FSellerPhone],[FSellerName],[FsellerEmail],
		[FAvailableConfirmFee],[FHasPostFee],[FReceivedPayment],[FCodFee],[FCodStatus],
		[FTimeoutActionTime],[FBuyerFlag],[FSellerFlag],[FNumIID],[FPromotion],
		[FInvoiceName],[FTradeFrom],[FAlipayURL],[FNeedWriteBackState],[FBuyerMessage],
		[FSellerMemo],[FCurrencyNo],[FfenxiaoSendid] into #IC_Trade from IC_Trade with(nolock) where 1=2;
		CREATE INDEX IX_FTID on  #IC_Trade(FTID);
  
select [FEntryID],[FNumIID],[FOuterIID],
	[FCID],[FTotalFee],[FDiscountFee],
	[FAdjustFee],[FPayment],[FSkuID],
	[FouterSkuID],[FSkuPropertiesName],[FItemMealName],
	[FNum],[FTitle],[FPrice],
	[FSellerNick],[FBuyerNick],[FSellerType],
	[FType],[FCreatedTime],[FRefundStatus],
	[FRefundID],[FOID],[FStatus],
	[FTimeoutActionTime],[FBuyerRate],[FSellerRate],
	[FModifiedTime],[FIsOversold],[FTradeID],[FIsShShip],[FShipper],[FStoreCode] into #IC_Weborder from IC_Weborder with(nolock) where 1=2;
    CREATE INDEX IX_FOID on  #IC_Weborder(FOID);

Select 
    [FWebShopType],[FWebShopFID],[FWebshopID],[FID],[FClassTypeID],
    [FOrderDate],[FSiteOrderID],[FOrderID],[FOrderType],[FAmount],
    [FBuyerNick],[FBuyerName],[FConsignee],[FTelephone],[FZipCode],
    [FDeliveryAddress],[FLogisticsID],[FLogisticsComp],[FLogisticsOrder],[FLogisticsCost],
    [FWeight],[FTotalFreight],[FMergeOrder],[FMergeStatus],[FTransactionStatus],
    [FReasonsForFailure],[FAppraisalStatus],[FOrderStatus],[FCheckStatus],[FLockStatus],
    [FLockRem],[FIsPrintExpress],[FIsPrintSend],[FInvoiceStatus],[FInnerInvoice],
    [FChkMan],[FPickMan],[FShippingMan],[FPickRem],[FOrderRem],
    [FShippingRem],[FCreatedate],[FModifydate],[FTransCloseReason],[FStockID],
    [FOrderFlag],[FIsBuyerAppraisal],[FIsSellerAppraisal],[FIsPrintPick],[FLogisticsDate],
    [FDeliveryCountry],[FDeliveryProvince],[FDeliveryCity],[FDeliveryDistrict],[FSiteOrderDate],[FSiteEndDate],
    [FSitePayDate],[FAmountOld],[FBuyerFreightOld],[FMobile],[FTransactionType],
    [FShippingType],[FSiteModifydate],[FBuyerCodfee],[FWeightStatus],[FPrintExpressCount],
    [FPrintSendCount],[FFeeBillNO],[FChkRem],[FOutStockBillNO],[FBalanceAmount],
    [FBuyerMessage],[FSellerMessage],[FPreOrderRem],[FPreBuyerMessage],[FSendType],
    [FDiscountFee],[FDelayDay],[FOnlineSendDate],[FServerNO],[FIsClaim],
    [FSrcNo],[FPreBuyerCodfee],[FPreDiscountFee],[FBiller],[FPickDate],
    [FIsExport],[FLockMan],[FShippingID],[FIsAssignedExpress],[FBuyerEMail],
    [FChkDate],[FVoidStatus],[FUpLoadStatus],[FBillDiscountFee],[FEmpID],
    [FUniqueCode],[FalipayAmount],[FInvoiceName],[FTradeFrom],[fisCod],[FIsPrintSend] as [FIsUpdateAmount],[FIsPrintSend] as [fisinsert],[FBuyerPayMode],[FfenxiaoSendid],[FIs_jzservice_order]     
    ,[FCurrencyID],[FDeliveryTime]
    into #IC_Web2ERPOrders                            
    From  IC_Web2ERPOrders with(nolock) where 1=2;
    CREATE INDEX IX_FSiteOrderID on  #IC_Web2ERPOrders(FSiteOrderID);
    
    select  FID,FIndex,FSiteOrderID,FOrderID,FItemID,
            FUnitID,FQuantity,FPrice,FAmount,FStockID,
            FBuyerMessage,FSellerMessage,FStatus,FRealStock,FAvailStock,
            FCreatedate,FModifydate,FBuyerAppraisal,FBuyerAppraisalText,FSellerAppraisal,
            FSellerAppraisalText,FChildOrderID,FPreParentID,FRefundStatus,FRefundID,
            FRefusedQuantity,FRefuseddate,FBackWarehouse,FBackMan,FNumID,
            FSKUID,FBackChangeQuantity,FIsFree,FDiscountFee,FIsProductMeal,
            FMealID,FMealName,FRefuseRem,FChangeRem,FSaleStatus,
            FApplyDate,FApplyRem,FRateStatus,FCheckedQuantity,FBuyerFreight,
            FRefundAmount,FAfterDiscountAmount,FAttrCode,FBarCode,FPackagedGoods,
            FPackagedGoodsFIndex,FRefundModify,FRefundStatusDetails,FOuterID,FOnlineTitle,FOrderFrom,FIs_jzservice_order,FEntryBillDiscountFee,FIsShShip,FShipper,FStoreCode 
            into #IC_Web2ERPOrdersEntry                                     
            from IC_Web2ERPOrdersEntry with(nolock)  where 1=2;";//创建临时表
                    cmd.ExecuteNonQuery();
                    //上传数据到临时表
                    for (i = 0; i < TradeConst.TableNames.Length; i++)
                    {
                        // The "创建" prefix marks the bulk-copy stage, so a failure here makes the
                        // catch block write Tables[i] to disk.
                        funName = "创建临时表:" + TradeConst.TableNames[i];
                        InsertData(cnn, tran, tradeSaveDS.Tables[i], TradeConst.TableNames[i]);
                    }
                    funName = "更新临时表数据 -- 地址   -发货人";
                    // Must run before MoveData: it fills FLogisticsID, FLogisticsComp, FCurrencyID
                    // and entry FStockID in the temp tables, and MoveData then copies those values
                    // into the business tables.
                    updateTmp(cmd);

                    funName = "移动数据到业务表";
                    MoveData(cmd);

                    tran.Commit();
                    // Clear removes rows but keeps the table schemas, so the same instance can
                    // take the next batch. It sits after Commit so that a failed attempt leaves
                    // the rows in place for SaveData's retry.
                    tradeSaveDS.Clear();
                }
                catch (Exception ex)
                {
                    // After a completed commit or a server-side rollback, the transaction's
                    // Connection is null, and calling Rollback then would throw and replace the
                    // original exception.
                    if (tran.Connection != null)
                        tran.Rollback();
                    // Only a bulk-copy failure dumps data, and i still indexes the table that
                    // failed. The XML goes to cutError.xml in the application base directory and
                    // overwrites any earlier dump.
                    if (funName.StartsWith("创建"))
                    {
                        string path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cutError.xml");
                        tradeSaveDS.Tables[i].WriteXml(path);
                    }
                    LogProxy.Logger().Write("TradeDAL.SaveData 异常：" + funName + ":" + ex.Message);
                    throw ex;
                }
            }

        }

        /// <summary>
        /// 创建订单操作数据集对象
        /// </summary>
        private void CreateTradeDataset()
        {
            // Fill runs four SELECTs with WHERE 1=2, producing four empty tables (Table to Table3)
            // in statement order with full column schemas. SqlDataAdapter opens and closes the
            // closed connection itself. The column lists must stay in step with the SELECT ...
            // INTO statements in SaveDataToDB.
            using (SqlConnection cnn = new SqlConnection(MidData.GetSqlConnection()))
            {
                SqlDataAdapter dap = new SqlDataAdapter(@"select [FWebShopType],[FWebShopFID],[FWebshopID],[FEndTime],[FBuyercodFee],
		[FSellerCodFee],[FExpressagencyFee],[FSellerNick],[FBuyerNick],[FTitle],
		[FType],[FCreatedTime],[FPrice],[FNum],[FTID],
		[FShippingType],[FAlipayNo],[FPayment],[FDiscountFee],[FAdjustFee],
		[FStatus],[FSellerRate],[FBuyerRate],[FTradeMemo],[FPayTime],
		[FModifiedTime],[FTotalFee],[FPostfee],[FBuyeralipayNo],[FReceiverName],[FReceiverCountry],
		[FReceiverState],[FReceiverCity],[FReceiverDistrict],[FReceiverAddress],[FReceiverZip],
		[FReceiverMobile],[FReceiverPhone],[FConsignTime],[FBuyerEmail],[FCommissionFee],
		[FSellerAlipayNo],[FSellerMobile],[FSellerPhone],[FSellerName],[FsellerEmail],
		[FAvailableConfirmFee],[FHasPostFee],[FReceivedPayment],[FCodFee],[FCodStatus],
		[FTimeoutActionTime],[FBuyerFlag],[FSellerFlag],[FNumIID],[FPromotion],
		[FInvoiceName],[FTradeFrom],[FAlipayURL],[FNeedWriteBackState],[FBuyerMessage],
		[FSellerMemo],[FCurrencyNo],[FfenxiaoSendid] from IC_Trade with(nolock) where 1=2;
select [FEntryID],[FNumIID],[FOuterIID],
	[FCID],[FTotalFee],[FDiscountFee],
	[FAdjustFee],[FPayment],[FSkuID],
	[FouterSkuID],[FSkuPropertiesName],[FItemMealName],
	[FNum],[FTitle],[FPrice],
	[FSellerNick],[FBuyerNick],[FSellerType],
	[FType],[FCreatedTime],[FRefundStatus],
	[FRefundID],[FOID],[FStatus],
	[FTimeoutActionTime],[FBuyerRate],[FSellerRate],
	[FModifiedTime],[FIsOversold],[FTradeID],[FIsShShip],[FShipper],[FStoreCode] from IC_Weborder with(nolock) where 1=2;
Select 
    [FWebShopType],[FWebShopFID],[FWebshopID],[FID],[FClassTypeID],
    [FOrderDate],[FSiteOrderID],[FOrderID],[FOrderType],[FAmount],
    [FBuyerNick],[FBuyerName],[FConsignee],[FTelephone],[FZipCode],
    [FDeliveryAddress],[FLogisticsID],[FLogisticsComp],[FLogisticsOrder],[FLogisticsCost],
    [FWeight],[FTotalFreight],[FMergeOrder],[FMergeStatus],[FTransactionStatus],
    [FReasonsForFailure],[FAppraisalStatus],[FOrderStatus],[FCheckStatus],[FLockStatus],
    [FLockRem],[FIsPrintExpress],[FIsPrintSend],[FInvoiceStatus],[FInnerInvoice],
    [FChkMan],[FPickMan],[FShippingMan],[FPickRem],[FOrderRem],
    [FShippingRem],[FCreatedate],[FModifydate],[FTransCloseReason],[FStockID],
    [FOrderFlag],[FIsBuyerAppraisal],[FIsSellerAppraisal],[FIsPrintPick],[FLogisticsDate],
    [FDeliveryCountry],[FDeliveryProvince],[FDeliveryCity],[FDeliveryDistrict],[FSiteOrderDate],[FSiteEndDate],
    [FSitePayDate],[FAmountOld],[FBuyerFreightOld],[FMobile],[FTransactionType],
    [FShippingType],[FSiteModifydate],[FBuyerCodfee],[FWeightStatus],[FPrintExpressCount],
    [FPrintSendCount],[FFeeBillNO],[FChkRem],[FOutStockBillNO],[FBalanceAmount],
    [FBuyerMessage],[FSellerMessage],[FPreOrderRem],[FPreBuyerMessage],[FSendType],
    [FDiscountFee],[FDelayDay],[FOnlineSendDate],[FServerNO],[FIsClaim],
    [FSrcNo],[FPreBuyerCodfee],[FPreDiscountFee],[FBiller],[FPickDate],
    [FIsExport],[FLockMan],[FShippingID],[FIsAssignedExpress],[FBuyerEMail],
    [FChkDate],[FVoidStatus],[FUpLoadStatus],[FBillDiscountFee],[FEmpID],
    [FUniqueCode],[FalipayAmount],[FInvoiceName],[FTradeFrom],[fisCod],[FIsPrintSend] as [FIsUpdateAmount],[FIsPrintSend] as [fisinsert],[FBuyerPayMode],[FfenxiaoSendid],[FIs_jzservice_order]     
    ,[FCurrencyID],[FDeliveryTime]
    From  IC_Web2ERPOrders with(nolock) where 1=2;
    
    select  FID,FIndex,FSiteOrderID,FOrderID,FItemID,
            FUnitID,FQuantity,FPrice,FAmount,FStockID,
            FBuyerMessage,FSellerMessage,FStatus,FRealStock,FAvailStock,
            FCreatedate,FModifydate,FBuyerAppraisal,FBuyerAppraisalText,FSellerAppraisal,
            FSellerAppraisalText,FChildOrderID,FPreParentID,FRefundStatus,FRefundID,
            FRefusedQuantity,FRefuseddate,FBackWarehouse,FBackMan,FNumID,
            FSKUID,FBackChangeQuantity,FIsFree,FDiscountFee,FIsProductMeal,
            FMealID,FMealName,FRefuseRem,FChangeRem,FSaleStatus,
            FApplyDate,FApplyRem,FRateStatus,FCheckedQuantity,FBuyerFreight,
            FRefundAmount,FAfterDiscountAmount,FAttrCode,FBarCode,FPackagedGoods,
            FPackagedGoodsFIndex,FRefundModify,FRefundStatusDetails,FOuterID,FOnlineTitle,FOrderFrom,FIs_jzservice_order ,FEntryBillDiscountFee,FIsShShip,FShipper,FStoreCode                                     
            from IC_Web2ERPOrdersEntry with(nolock)  where 1=2;", cnn);

                tradeSaveDS = new DataSet();
                dap.Fill(tradeSaveDS);
            }
        }
        /// <summary>
        /// 将Datatable数据插入到SQLServer数据库中
        /// </summary>
        /// <param name="cnn"></param>
        /// <param name="tran"></param>
        /// <param name="dt"></param>
        /// <param name="dtName"></param>
        private void InsertData(SqlConnection cnn, SqlTransaction tran, DataTable dt, string dtName)
        {
            // Writes inside the caller's transaction on the caller's connection, which is required
            // to reach the session's # tables. With no column mappings, DataTable columns are
            // matched to temp-table columns by ordinal.
            SqlBulkCopy bulkCopy = new SqlBulkCopy(cnn, SqlBulkCopyOptions.CheckConstraints, tran);

            bulkCopy.DestinationTableName = "#" + dtName;
            // 300 seconds per table copy; the enclosing command timeout does not apply to bulk
            // copy.
            bulkCopy.BulkCopyTimeout = 300;
            bulkCopy.NotifyAfter = 100;
            bulkCopy.WriteToServer(dt);
        }
        /// <summary>
        /// 更新临时数据
        /// </summary>
        /// <param name="cmd"></param>
        private void updateTmp(SqlCommand cmd)
        {
            // The first batch turns '.' placeholders in district, city and province into 0. It
            // then fills FLogisticsID in five fallbacks: exact district, city with blank district,
            // province only, country only, and finally the shop's default in IC_WebshopToStorage.
            // Each step touches only rows still at 0, so the first match wins. For example, with
            // no district rule but a city rule, step one leaves 0 and step two sets the ID. Only
            // this shop's rows with fisinsert=1 are filled, and COD orders only when
            // SetLogisticsWhenCODOrder is '1'. The company name and the currency ID (the incoming
            // value looked up by FNumber, else '0') follow.
            funName = "更新临时表数据 -- 默认物流公司及名称";
            cmd.CommandText = string.Format(@"                  
 Update [{0}] Set FDeliveryDistrict =0 where FDeliveryDistrict='.'; 	
 Update [{0}] Set FDeliveryCity =0 where FDeliveryCity='.';
 Update [{0}] Set FDeliveryProvince =0 where FDeliveryProvince='.';
 				
 Update [{0}] Set FLogisticsID =
					ISNULL((Select TOP 1 FLogisticsID From IC_AreaLogistics Where FCounty=[{0}].FDeliveryCountry and FProvince =[{0}].FDeliveryProvince AND FCity=[{0}].FDeliveryCity AND FDistrict=[{0}].FDeliveryDistrict),0)
					Where FLogisticsID =0 AND FWebshopID='{1}' AND fisinsert=1 
AND (fisCod = 0 OR (fisCod = 1 AND EXISTS(SELECT 1 From t_SystemProfile WHERE FCategory = 'EC' AND FKey = 'SetLogisticsWhenCODOrder' AND FValue = '1')))
					
 Update [{0}] Set FLogisticsID =
					ISNULL((Select TOP 1 FLogisticsID From IC_AreaLogistics Where FCounty=[{0}].FDeliveryCountry and FProvince =[{0}].FDeliveryProvince AND FCity=[{0}].FDeliveryCity AND FDistrict=''),0)
					Where FLogisticsID =0 AND FWebshopID='{1}' AND fisinsert=1 
AND (fisCod = 0 OR (fisCod = 1 AND EXISTS(SELECT 1 From t_SystemProfile WHERE FCategory = 'EC' AND FKey = 'SetLogisticsWhenCODOrder' AND FValue = '1')))

Update [{0}] Set FLogisticsID =
					ISNULL((Select TOP 1 FLogisticsID From IC_AreaLogistics Where  FCounty=[{0}].FDeliveryCountry and FProvince =[{0}].FDeliveryProvince AND FCity='' AND FDistrict=''),0)  
					Where FLogisticsID =0 AND FWebshopID='{1}' AND fisinsert=1 
AND (fisCod = 0 OR (fisCod = 1 AND EXISTS(SELECT 1 From t_SystemProfile WHERE FCategory = 'EC' AND FKey = 'SetLogisticsWhenCODOrder' AND FValue = '1')))

Update [{0}] Set FLogisticsID =
					ISNULL((Select TOP 1 FLogisticsID From IC_AreaLogistics Where  FCounty=[{0}].FDeliveryCountry and FProvince ='' AND FCity='' AND FDistrict=''),0)  
					Where FLogisticsID =0 AND FWebshopID='{1}' AND fisinsert=1 
AND (fisCod = 0 OR (fisCod = 1 AND EXISTS(SELECT 1 From t_SystemProfile WHERE FCategory = 'EC' AND FKey = 'SetLogisticsWhenCODOrder' AND FValue = '1')))
					
 Update [{0}] Set FLogisticsID =
					ISNULL((Select TOP 1 FLogisticsID From IC_WebshopToStorage Where FWebshopID='{1}'),0)  
					Where FLogisticsID =0 AND FWebshopID='{1}' AND fisinsert=1 
AND (fisCod = 0 OR (fisCod = 1 AND EXISTS(SELECT 1 From t_SystemProfile WHERE FCategory = 'EC' AND FKey = 'SetLogisticsWhenCODOrder' AND FValue = '1')))
					
 Update [{0}] Set FLogisticsComp =
					ISNULL((Select TOP 1 FName  From IC_Logistics Where FItemID =[{0}].FLogisticsID),'')  
					Where FLogisticsID<>0 AND FLogisticsComp='' AND FWebshopID='{1}' AND fisinsert=1 
Update [{0}] Set FCurrencyID =
					ISNULL((Select TOP 1 FCurrencyID  From t_Currency Where FNumber =[{0}].FCurrencyID),'0')
", "#IC_Web2ERPOrders", SqlQuote(shopInfo.WebshopID));
            cmd.ExecuteNonQuery();

            // Entries with FIsShShip=1 get FStockID from the t_Stock row whose FNumber is the
            // fixed prefix plus FStoreCode. Store codes with no stock row get one created. The
            // class-5 parent item is created if absent, and child items get IDs
            // MAX(FItemID)+ROW_NUMBER with triggers disabled. For example, with MAX 1000 and codes
            // A and B, they get 1001 and 1002, and t_Identity and IcMaxNum are set to 1003. The
            // batch then adds t_Stock and IC_WebtplToStorage rows, sets the checker, and fills the
            // waiting entries.
            funName = "更新临时分录表数据 -- 菜鸟自动流转仓库信息";
            cmd.CommandText = string.Format(@"--菜鸟自动流转订单---BEGIN
update a set FStockID =t.FItemID from #IC_Web2ErpOrdersEntry a
inner join #IC_Web2ErpOrders b on a.FID =b.FID AND b.FWebshopID='{0}'
inner join t_Stock t on 'CAINIAO.'+ a.FStoreCode=t.FNumber
where  a.FIsShShip=1

    --如果仓库基础资料不存在对应仓库，自动新增---BEGIN
    select a.FStoreCode,a.FSiteOrderID,a.FChildOrderID into #TempStoreCodeNotExistsEntry from #IC_Web2ErpOrdersEntry a 
	inner join #IC_Web2ErpOrders b on a.FID =b.FID  AND b.FWebshopID='{0}'
    where a.FIsShShip=1 and a.FStockID =0 and a.FStoreCode<>''

    select distinct FStoreCode into #TempStoreCodeNotExists from  #TempStoreCodeNotExistsEntry 
    declare @count int
    select @count=count(1) from #TempStoreCodeNotExists
    if @count>0
    Begin
        IF(NOT EXISTS(SELECT 1 FROM t_Item where FItemClassID=5 AND FNumber='CAINIAO'))
        BEGIN
            exec sp_executesql N'INSERT INTO t_Item (FItemClassID,FParentID,FLevel,FName,FNumber,FShortNumber,FFullNumber,FDetail,UUID,FDeleted) VALUES (@P1,@P2,@P3,@P4,@P5,@P6,@P7,@P8,NewID(),@P9)',
            N'@P1 int,@P2 int,@P3 smallint,@P4 varchar(80),@P5 varchar(80),@P6 varchar(80),@P7 varchar(80),@P8 bit,@P9 smallint',
            5,0,1,'菜鸟自动流转仓','CAINIAO','CAINIAO','CAINIAO',0,0
        END 
	    DECLARE @FParentID INT
	    declare @MaxItemID int
	    SELECT  @FParentID = FItemID FROM t_Item WHERE   FItemClassID = 5 AND FNumber = 'CAINIAO'
	    select @MaxItemID=MAX(FitemID) from t_Item 

		ALTER TABLE t_Item DISABLE TRIGGER all
	    INSERT INTO t_Item (FItemID,FItemClassID,FParentID,FLevel,FName,FNumber,FShortNumber,FFullNumber,FFullName,FDetail,UUID,FDeleted,FSystemType)  
	    select ROW_NUMBER() OVER(order by FStoreCode)+@MaxItemID ,5 FItemClassID,@FParentID FParentID,2 FLevel,FStoreCode FName,'CAINIAO.'+FStoreCode FNumber,FStoreCode FShortNumber,'CAINIAO.'+FStoreCode FFullNumber,'菜鸟自动流转仓_'+FStoreCode as FFullName,1 FDetail,NewID() UUID,0 FDeleted,1 FSystemType
	    from #TempStoreCodeNotExists
		ALTER TABLE t_Item enable TRIGGER all
		
	    select @MaxItemID=MAX(FitemID)+1 from t_Item 
		UPDATE t_Identity SET FNext = @MaxItemID WHERE FName = 't_Item'    
		UPDATE IcMaxNum SET FMaxNum = @MaxItemID WHERE FTableName = 't_Item'

	    INSERT INTO t_Stock (FEmpID,FAddress,FPhone,FProperty,FTypeID,FUnderStock,FMRPAvail,FIsStockMgr,FSPGroupID,FShortNumber,FNumber,FName,FParentID,FItemID) 
	    select 0, NULL, NULL, 0, 500, 0, 1, 0, 0, i.FShortNumber, i.FNumber,i.FName,@FParentID, i.FItemID
	    from #TempStoreCodeNotExists t inner join t_Item i on i.FItemClassID=5 and i.FParentID=@FParentID and t.FStoreCode=i.FShortNumber  
	
	    Update i set FChkUserID= 16394 from t_Item i inner join #TempStoreCodeNotExists t 
	    on i.FItemClassID=5 and i.FParentID=@FParentID and t.FStoreCode=i.FShortNumber  and Isnull(i.FChkUserID,'')=''	
        
        INSERT INTO IC_WebtplToStorage(FWebtplID,FWebtplName,FWebtplType,FSessionKey,FtplCategory,FUnUsed,FtplStatus,FLoginName,FStockID,FIsbad)
        select t_Stock.FNumber,t_Stock.FName,'9999','','菜鸟自动流转仓',1,'','9999', t_Stock.FItemID,0
        from t_Stock inner join #TempStoreCodeNotExists on 'CAINIAO.'+ #TempStoreCodeNotExists.FStoreCode=t_Stock.FNumber
        where Not Exists(select 1 from IC_WebtplToStorage where FWebtplID=t_Stock.FNumber)

	    update u set FStockID =t.FItemID from #IC_Web2ErpOrdersEntry u
	    inner join #TempStoreCodeNotExistsEntry a on a.FSiteOrderID=u.FSiteOrderID and a.FChildOrderID=u.FChildOrderID
	    inner join t_Stock t on 'CAINIAO.'+ a.FStoreCode=t.FNumber
    END
    drop table  #TempStoreCodeNotExists
    drop table #TempStoreCodeNotExistsEntry 
     --如果仓库基础资料不存在对应仓库，自动新增---END
--菜鸟自动流转订单---END
", SqlQuote(shopInfo.WebshopID));
            cmd.ExecuteNonQuery();

            // The shop types GYL, MY, VIP, HYG and DW skip this step. For every other type,
            // entries still at FItemID 0 register their goods in IC_WebshopGoods and their SKUs in
            // IC_SKU with status 'auto'. Goods already listed for the shop, and SKUs already
            // listed for the shop FID, are skipped. The SKU name is copied from the matching temp
            // web-order row's FSkuPropertiesName.
            if (shopInfo.WebShopType != Resources.ShopType.GYL && shopInfo.WebShopType != Resources.ShopType.MY
                && shopInfo.WebShopType != Resources.ShopType.VIP && shopInfo.WebShopType != Resources.ShopType.HYG && shopInfo.WebShopType != Resources.ShopType.DW)
            {
                funName = "更新临时表数据 -- 匹配未找到对应设置的商品";
                cmd.CommandText = string.Format(@" 
            		Insert Into IC_WebshopGoods
					(
					FNumIID,FTitle,FWebshopID,FWebShopFID,FLastSynchTime,
					FIsDisplay,FWebShopType,FIsHasSku,FApproveStatus,FOuterID 
					)
					Select Distinct	FNumID,
					FOnlineTitle as FTitle,
					t2.FWebshopID,
					t2.FWebShopFID,
					GETDATE() as FLastSynchTime,
					'1' as FIsDisplay,
					t2.FWebShopType,
					CASE t1.FSKUID WHEN '0' then 0 ELSE 1 END AS FIsHasSku,
					'auto' FApproveStatus,
					FOuterID
					From [#IC_Web2ERPOrdersEntry] t1   
					inner Join [#IC_Web2ERPOrders] t2 on t1.FID=t2.FID
					Where FItemID=0 AND FNumID NOT IN(Select FNumIID From IC_WebshopGoods with(nolock)  Where FWebshopID = t2.FWebShopID)

					Insert Into IC_SKU
					(
					FNumIID,FSkuID,FOuterID,FCreatedTime,FStatus,
					FSkuName,FWebShopType,FWebShopFID,FWebshopID,FSkuAliaName
					)
					Select Distinct FNumID,FSKUID,
					t1.FOuterID,
					GETDATE() as FCreatedTime,
                    'auto' as FStatus,
					(Select Top 1 FSkuPropertiesName From #IC_Weborder as tmp Where tmp.FTradeID=t1.FSiteOrderID AND tmp.FOID=t1.FChildOrderID and tmp.FNumIID = t1.FNumID and tmp.FSkuID=t1.FSkuID) as FSkuName,
					t2.FWebShopType,
                    t2.FWebShopFID,
                    t2.FWebshopID,
					(Select Top 1 FSkuPropertiesName From #IC_Weborder as tmp Where tmp.FTradeID=t1.FSiteOrderID AND tmp.FOID=t1.FChildOrderID and tmp.FNumIID = t1.FNumID and tmp.FSkuID=t1.FSkuID) as FSkuAliaName
					From [#IC_Web2ERPOrdersEntry] t1 	inner Join [#IC_Web2ERPOrders] t2 on t1.FID=t2.FID 
					Where FItemID=0  
					AND FSKUID NOT IN (Select FSKUID From IC_SKU with(nolock) Where IC_SKU.FWebShopFID=t2.FWebShopFID)
					AND FSKUID <>'0'");
                cmd.ExecuteNonQuery();
            }

            // Adds one client per new (FBuyerNick, FWebShopType) pair, taken from that pair's
            // lowest-FID order; nicks already in IC_WebShopClient for the type are skipped. New
            // FIDs continue from MAX(fid) in nick order, so with MAX 50 and two new buyers they
            // get 51 and 52, and FClientNo copies the FID. Receivers are added only for these new
            // clients, skipping any row already stored with the same fid, name, address and
            // mobile. ICMaxNum is then created if missing and set to MAX(fid).
            funName = "更新临时表数据 -- 网购客户数据";
            cmd.CommandText = string.Format(@"
select
	((select isnull(MAX(fid),0) from IC_WebShopClient with(nolock))+ROW_NUMBER() over(order by FBuyerNick)) as fid,
	1024322 as fclasstypeID,
	FBuyerNick,
	FConsignee,
	0 as fsex,
	FBuyerEMail,
	'{1}' as FCreator,
	getdate() as FCreateDate,
	FWebShopFID,
	FWebShopType
into  #IC_WebShopClient
from 
	(
		select 
			DISTINCT FBuyerNick,
			FConsignee, 
			FBuyerEMail, 
			FWebShopFID,
			FWebShopType
		from [{0}] t 
		WHERE FID = 
			(
				SELECT 
					ISNULL(MIN(FID),0) 
				FROM [{0}] 
				WHERE  FBuyerNick = t.FBuyerNick AND FWebShopType = t.FWebShopType
			)
	) a 
WHERE NOT EXISTS 
(
	SELECT 1 FROM IC_WebShopClient with(nolock) WHERE FNick = a.FBuyerNick AND FWebShopType = a.FWebShopType
)

insert IC_WebShopClient(FID,fclasstypeID,FNick,FName,FSex,FEmail,FCreator,FCreateDate, FWebShopFID,FWebShopType,FClientNo) 
select FID,fclasstypeID,FBuyerNick,FConsignee,FSex,FBuyerEMail,FCreator,FCreateDate, FWebShopFID,FWebShopType,fid as FClientNo 
from  #IC_WebShopClient

insert IC_WebShopRecevier(fid,FReceiverName,FCountry,FProvince,FCity,FDistrict,FAddress,FPhone,FMobile,FZipCode)
select 
	DISTINCT c.FID as fid,
	c.FConsignee,
	c.FDeliveryCountry,
	c.FDeliveryProvince,
	c.FDeliveryCity,
	c.FDeliveryDistrict,
	c.FDeliveryAddress,
	c.FTelephone,
	c.FMobile,
	c.FZipCode
from 
	(
		select 
			DISTINCT b.FID as fid,
			a.FConsignee,
			a.FDeliveryCountry,
			a.FDeliveryProvince,
			a.FDeliveryCity,
			a.FDeliveryDistrict,
			a.FDeliveryAddress,
			a.FTelephone,
			a.FMobile,
			a.FZipCode 
		from #IC_Web2ERPOrders a 
		inner join #IC_WebShopClient b on a.FBuyerNick = b.FBuyerNick
	) c
where not exists 
(
	select 1 from IC_WebShopRecevier  where c.fid=fid and  c.FConsignee=FReceiverName  and c.FDeliveryAddress =FAddress and c.FMobile =FMobile 
)

drop table #IC_WebShopClient

if not exists(select * from ICMaxNum where FTableName='IC_WebShopClient')
insert ICMaxNum select 'IC_WebShopClient',0

update ICMaxNum set FMaxNum=(select MAX(fid) from IC_WebShopClient) where FTableName='IC_WebShopClient'", "#IC_Web2ERPOrders", Config.AdminID);
            cmd.ExecuteNonQuery();
        }
        /// <summary>  
        /// 移动数据到业务表和中间表
        /// </summary>
        /// <param name="cmd"></param>
        private void MoveData(SqlCommand cmd)
        {

            // Rows with fisinsert=0 update existing headers by FSiteOrderID. An incoming
            // FTransactionStatus of 38197 keeps the stored status. The seller message is replaced
            // only when the stored FOrderRem is empty, and FEmpID only when the stored one is
            // below 1. Address fields change only when fisLocalChangeAddr = 0 and the incoming
            // status is below 38193. FLogisticsID changes only when the incoming ID is positive
            // and differs, and the stored row has no tracking number and no printed express.
            funName = "移动数据到业务表---Update";
            // Entries match on site order plus child order, and package components also on
            // FPackagedGoods and FItemID. Amounts change only where the header's FIsUpdateAmount =
            // 1, and then header totals are re-summed from all entries with that FID. For site
            // orders spread over more than one FID, header status becomes 38192 when every entry
            // is 'TRADE_WAIT_SELLER_SEND_GOODS', and 38193 when every entry is
            // 'TRADE_WAIT_BUYER_CONFIRM_GOODS'. When any entry is 'TRADE_SELLER_SEND_GOODS' and
            // another waits for the buyer, it becomes 38197. Finally, FIsShShip entries on headers
            // with FOrderStatus=1 take the temp FStockID.
            cmd.CommandText = @"
UPDATE [IC_Web2ERPOrders] set 
FAppraisalStatus=a.FAppraisalStatus,
FOrderFlag=a.FOrderFlag,
FSiteModifydate=a.FSiteModifydate,
FFenxiaosendid = a.FFenxiaosendid,
FOnlineSendDate=a.FOnlineSendDate,
FSitePayDate=a.FSitePayDate,
FTransactionStatus=(case when (a.FTransactionStatus<>38197) then a.FTransactionStatus else IC_Web2ERPOrders.FTransactionStatus end),
FSellerMessage=(case when (datalength(IC_Web2ERPOrders.FOrderRem)<1) then a.FSellerMessage else IC_Web2ERPOrders.FSellerMessage end),
FEmpID=(case when (a.FEmpID>0 and IC_Web2ERPOrders.FEmpID<1) then a.FEmpID else IC_Web2ERPOrders.FEmpID end),
--更新地址
FDeliveryCountry=(case when (IC_Web2ERPOrders.fisLocalChangeAddr =0 and a.FTransactionStatus<38193) then a.FDeliveryCountry else IC_Web2ERPOrders.FDeliveryCountry end),
FDeliveryProvince=(case when (IC_Web2ERPOrders.fisLocalChangeAddr =0 and a.FTransactionStatus<38193) then a.FDeliveryProvince else IC_Web2ERPOrders.FDeliveryProvince end),
FDeliveryCity=(case when (IC_Web2ERPOrders.fisLocalChangeAddr =0 and a.FTransactionStatus<38193) then a.FDeliveryCity else IC_Web2ERPOrders.FDeliveryCity end),
FDeliveryDistrict=(case when (IC_Web2ERPOrders.fisLocalChangeAddr =0 and a.FTransactionStatus<38193) then a.FDeliveryDistrict else IC_Web2ERPOrders.FDeliveryDistrict end),
FDeliveryAddress=(case when (IC_Web2ERPOrders.fisLocalChangeAddr =0 and a.FTransactionStatus<38193) then a.FDeliveryAddress else IC_Web2ERPOrders.FDeliveryAddress end),
FConsignee=(case when (IC_Web2ERPOrders.fisLocalChangeAddr =0 and a.FTransactionStatus<38193) then a.FConsignee else IC_Web2ERPOrders.FConsignee end),
FZipCode=(case when (IC_Web2ERPOrders.fisLocalChangeAddr =0 and a.FTransactionStatus<38193) then a.FZipCode else IC_Web2ERPOrders.FZipCode end),
FTelephone=(case when (IC_Web2ERPOrders.fisLocalChangeAddr =0 and a.FTransactionStatus<38193) then a.FTelephone else IC_Web2ERPOrders.FTelephone end),
FMobile=(case when (IC_Web2ERPOrders.fisLocalChangeAddr =0 and a.FTransactionStatus<38193) then a.FMobile else IC_Web2ERPOrders.FMobile end)
from #IC_Web2ERPOrders as a 
where a.fisinsert=0 and IC_Web2ERPOrders.FSiteOrderID=a.FSiteOrderID;

UPDATE [IC_Web2ERPOrders] set
FLogisticsID=(case when (a.FLogisticsID>0 and IC_Web2ERPOrders.FLogisticsID<>a.FLogisticsID AND IC_Web2ERPOrders.FLogisticsOrder = '' AND IC_Web2ERPOrders.FIsPrintExpress = 0) then a.FLogisticsID else IC_Web2ERPOrders.FLogisticsID end),
FCurrencyID=a.FCurrencyID 
from #IC_web2erporders as a where a.Fisinsert=0 and IC_Web2ERPOrders.FID =a.FID

UPDATE [IC_Web2ERPOrdersEntry] SET 
FStatus=a.FStatus, 
FSellerMessage=a.FSellerMessage,
FBuyerAppraisal=a.FBuyerAppraisal, 
FRefundStatus=a.FRefundStatus,
FRefundID=a.FRefundID,  
FRefusedQuantity=a.FRefusedQuantity,
FRefuseddate=a.FRefuseddate, 
FBackMan=a.FBackMan,
FRefuseRem=a.FRefuseRem,
FRateStatus=a.FRateStatus,
FRefundAmount=a.FRefundAmount,
FRefundModify =a.FRefundModify,
FRefundStatusDetails = a.FRefundStatusDetails , 
FIsShShip=a.FIsShShip,FShipper=a.FShipper,FStoreCode=a.FStoreCode
from #IC_Web2ERPOrdersEntry a 
WHERE IC_Web2ERPOrdersEntry.FSiteOrderID =a.FSiteOrderID AND IC_Web2ERPOrdersEntry.FChildOrderID =a.FChildOrderID
and 
(
	(IC_Web2ERPOrdersEntry.FPackagedGoods=a.FPackagedGoods and  IC_Web2ERPOrdersEntry.FItemID=a.FItemID and a.FPackagedGoods>0) --套装商品
	or a.FPackagedGoods=0 --非套装商品
)

--//这里做强制的判断，只有待付款状态才更新线下的金额，其他状态都不更新了
UPDATE [IC_Web2ERPOrdersEntry] SET  
FDiscountFee =a.FDiscountFee, 
FAfterDiscountAmount =a.FAfterDiscountAmount,  
FBuyerFreight = a.FBuyerFreight,
FPrice =a.FPrice, 
FAmount = a.FAmount 
from IC_Web2ERPOrdersEntry as u 
inner join #IC_Web2ERPOrdersEntry as a  on u.FSiteOrderID =a.FSiteOrderID AND u.FChildOrderID =a.FChildOrderID
inner join #IC_Web2ERPOrders as b on a.FSiteOrderID = b.FSiteOrderID 
where b.FIsUpdateAmount = 1 
and 
(
	(a.FPackagedGoods>0 and u.FPackagedGoods=a.FPackagedGoods and u.FItemID=a.FItemID) --套装商品 
	or a.FPackagedGoods=0 --非套装商品
)

--//更新单头金额，因为有合并订单的情况存在，需要从单体中汇总金额到单头
--//只更新当前临时表中存在的单，而且其状态等于未付款
Update a Set FAmount = b.dAmount, FDiscountFee = b.dDiscount,FTotalFreight = b.dFreight
From [IC_Web2ERPOrders] a 
inner join #IC_Web2ERPOrders c on a.FSiteOrderID = c.FSiteOrderID And c.FIsUpdateAmount = 1
inner join 
(
	Select FID,Sum(FAmount) as dAmount,Sum(FDiscountFee) as dDiscount ,Sum(FBuyerFreight) as dFreight 
    From [IC_Web2ERPOrdersEntry] with(nolock) 
    Group By FID
) b on a.FID = b.FID

--已拆分的订单，表头的交易状态需要根据分录来确定
update o set FTransactionStatus =
(
	case when (s.FStatus='TRADE_WAIT_SELLER_SEND_GOODS') then 
	(
		case when (not Exists (select 1 from IC_Web2ERPOrdersEntry with(nolock) where FID=o.FID and FStatus<>'TRADE_WAIT_SELLER_SEND_GOODS')) then 38192 else o.FTransactionStatus end
	) 
	else 
	(
		case when (s.FStatus='TRADE_WAIT_BUYER_CONFIRM_GOODS') then 
		(
			case when (not Exists (select 1 from IC_Web2ERPOrdersEntry with(nolock) where FID=o.FID and FStatus<>'TRADE_WAIT_BUYER_CONFIRM_GOODS')) then 38193 else o.FTransactionStatus  end
		) 
		else 
		(
			case when (s.FStatus='TRADE_SELLER_SEND_GOODS') then 
			(
				case when (Exists (select 1 from IC_Web2ERPOrdersEntry with(nolock) where FID=o.FID and FStatus='TRADE_WAIT_BUYER_CONFIRM_GOODS')) then 38197 else o.FTransactionStatus  end
			) else o.FTransactionStatus  end
		) end
	) end
)		
from IC_Web2ERPOrders o 
inner join #IC_Web2ErpOrders t on o.FSiteOrderID=t.FSiteOrderID
inner join IC_Web2ERPOrdersEntry s on s.FID = o.FID  
where Exists (select 1 from IC_Web2ERPOrdersEntry with(nolock) where FSiteOrderID = t.FSiteOrderID group by FSiteOrderID having count(distinct fid) >1)

--菜鸟自动流转订单,待审核的更新---BEGIN
update u set FStockID =a.FStockID from IC_Web2ErpOrdersEntry u
inner join IC_Web2ErpOrders o on o.FID=u.FID and o.FOrderStatus=1
inner join #IC_Web2ErpOrdersEntry a on u.FSiteOrderID =a.FSiteOrderID AND u.FChildOrderID =a.FChildOrderID 
where a.FIsShShip=1
--菜鸟自动流转订单---END
";
            cmd.ExecuteNonQuery();

            // A header with fisinsert=1 is inserted only when no entry yet exists for its
            // FSiteOrderID; the check is against the entry table, not the header table. Plain
            // entries (FPackagedGoods=0) with a non-empty FOrderID are deduplicated on site order
            // plus child order. Package components also include package and item in the key, so
            // several components of one child order can coexist. The entry inserts use select *,
            // which depends on the temp column order matching the insert list.
            funName = "移动数据到业务表---Insert";
            cmd.CommandText = @"insert IC_Web2ERPOrders([FWebShopType],[FWebShopFID],[FWebshopID],[FID],[FClassTypeID],
                                [FOrderDate],[FSiteOrderID],[FOrderID],[FOrderType],[FAmount],
                                [FBuyerNick],[FBuyerName],[FConsignee],[FTelephone],[FZipCode],
                                [FDeliveryAddress],[FLogisticsID],[FLogisticsComp],[FLogisticsOrder],[FLogisticsCost],
                                [FWeight],[FTotalFreight],[FMergeOrder],[FMergeStatus],[FTransactionStatus],
                                [FReasonsForFailure],[FAppraisalStatus],[FOrderStatus],[FCheckStatus],[FLockStatus],
                                [FLockRem],[FIsPrintExpress],[FIsPrintSend],[FInvoiceStatus],[FInnerInvoice],
                                [FChkMan],[FPickMan],[FShippingMan],[FPickRem],[FOrderRem],
                                [FShippingRem],[FCreatedate],[FModifydate],[FTransCloseReason],[FStockID],
                                [FOrderFlag],[FIsBuyerAppraisal],[FIsSellerAppraisal],[FIsPrintPick],[FLogisticsDate],
                                [FDeliveryCountry],[FDeliveryProvince],[FDeliveryCity],[FDeliveryDistrict],[FSiteOrderDate],[FSiteEndDate],
                                [FSitePayDate],[FAmountOld],[FBuyerFreightOld],[FMobile],[FTransactionType],
                                [FShippingType],[FSiteModifydate],[FBuyerCodfee],[FWeightStatus],[FPrintExpressCount],
                                [FPrintSendCount],[FFeeBillNO],[FChkRem],[FOutStockBillNO],[FBalanceAmount],
                                [FBuyerMessage],[FSellerMessage],[FPreOrderRem],[FPreBuyerMessage],[FSendType],
                                [FDiscountFee],[FDelayDay],[FOnlineSendDate],[FServerNO],[FIsClaim],
                                [FSrcNo],[FPreBuyerCodfee],[FPreDiscountFee],[FBiller],[FPickDate],
                                [FIsExport],[FLockMan],[FShippingID],[FIsAssignedExpress],[FBuyerEMail],
                                [FChkDate],[FVoidStatus],[FUpLoadStatus],[FBillDiscountFee],[FEmpID],
                                [FUniqueCode],[FalipayAmount],[FInvoiceName],[FTradeFrom],[fisCod],[FBuyerPayMode],[FfenxiaoSendid],[FIs_jzservice_order],[FCurrencyID],[FDeliveryTime]  )
                               select 
                                [FWebShopType],[FWebShopFID],[FWebshopID],[FID],[FClassTypeID],
                                [FOrderDate],[FSiteOrderID],[FOrderID],[FOrderType],[FAmount],
                                [FBuyerNick],[FBuyerName],[FConsignee],[FTelephone],[FZipCode],
                                [FDeliveryAddress],[FLogisticsID],[FLogisticsComp],[FLogisticsOrder],[FLogisticsCost],
                                [FWeight],[FTotalFreight],[FMergeOrder],[FMergeStatus],[FTransactionStatus],
                                [FReasonsForFailure],[FAppraisalStatus],[FOrderStatus],[FCheckStatus],[FLockStatus],
                                [FLockRem],[FIsPrintExpress],[FIsPrintSend],[FInvoiceStatus],[FInnerInvoice],
                                [FChkMan],[FPickMan],[FShippingMan],[FPickRem],[FOrderRem],
                                [FShippingRem],[FCreatedate],[FModifydate],[FTransCloseReason],[FStockID],
                                [FOrderFlag],[FIsBuyerAppraisal],[FIsSellerAppraisal],[FIsPrintPick],[FLogisticsDate],
                                [FDeliveryCountry],[FDeliveryProvince],[FDeliveryCity],[FDeliveryDistrict],[FSiteOrderDate],[FSiteEndDate],
                                [FSitePayDate],[FAmountOld],[FBuyerFreightOld],[FMobile],[FTransactionType],
                                [FShippingType],[FSiteModifydate],[FBuyerCodfee],[FWeightStatus],[FPrintExpressCount],
                                [FPrintSendCount],[FFeeBillNO],[FChkRem],[FOutStockBillNO],[FBalanceAmount],
                                [FBuyerMessage],[FSellerMessage],[FPreOrderRem],[FPreBuyerMessage],[FSendType],
                                [FDiscountFee],[FDelayDay],[FOnlineSendDate],[FServerNO],[FIsClaim],
                                [FSrcNo],[FPreBuyerCodfee],[FPreDiscountFee],[FBiller],[FPickDate],
                                [FIsExport],[FLockMan],[FShippingID],[FIsAssignedExpress],[FBuyerEMail],
                                [FChkDate],[FVoidStatus],[FUpLoadStatus],[FBillDiscountFee],[FEmpID],
                                [FUniqueCode],[FalipayAmount],[FInvoiceName],[FTradeFrom],[fisCod],[FBuyerPayMode],[FfenxiaoSendid],[FIs_jzservice_order],[FCurrencyID],[FDeliveryTime] 
                                from #IC_Web2ERPOrders as a  where fisinsert=1 and not exists(select 1 from IC_Web2ERPOrdersEntry with(nolock) where FSiteOrderID=a.FSiteOrderID);
--不是套装商品
insert IC_Web2ERPOrdersEntry(FID,FIndex,FSiteOrderID,FOrderID,FItemID,
            FUnitID,FQuantity,FPrice,FAmount,FStockID,
            FBuyerMessage,FSellerMessage,FStatus,FRealStock,FAvailStock,
            FCreatedate,FModifydate,FBuyerAppraisal,FBuyerAppraisalText,FSellerAppraisal,
            FSellerAppraisalText,FChildOrderID,FPreParentID,FRefundStatus,FRefundID,
            FRefusedQuantity,FRefuseddate,FBackWarehouse,FBackMan,FNumID,
            FSKUID,FBackChangeQuantity,FIsFree,FDiscountFee,FIsProductMeal,
            FMealID,FMealName,FRefuseRem,FChangeRem,FSaleStatus,
            FApplyDate,FApplyRem,FRateStatus,FCheckedQuantity,FBuyerFreight,
            FRefundAmount,FAfterDiscountAmount,FAttrCode,FBarCode,FPackagedGoods,
            FPackagedGoodsFIndex,FRefundModify,FRefundStatusDetails,FOuterID,FOnlineTitle,FOrderFrom,FIs_jzservice_order,FEntryBillDiscountFee,FIsShShip,FShipper,FStoreCode )
            select * from #IC_Web2ERPOrdersEntry as a where FPackagedGoods=0 and FOrderID<>'' 
            and not exists(select 1 from IC_Web2ERPOrdersEntry with(nolock) where [FSiteOrderID] =a.FSiteOrderID AND FChildOrderID =a.FChildOrderID);

--套装商品
insert IC_Web2ERPOrdersEntry(FID,FIndex,FSiteOrderID,FOrderID,FItemID,
            FUnitID,FQuantity,FPrice,FAmount,FStockID,
            FBuyerMessage,FSellerMessage,FStatus,FRealStock,FAvailStock,
            FCreatedate,FModifydate,FBuyerAppraisal,FBuyerAppraisalText,FSellerAppraisal,
            FSellerAppraisalText,FChildOrderID,FPreParentID,FRefundStatus,FRefundID,
            FRefusedQuantity,FRefuseddate,FBackWarehouse,FBackMan,FNumID,
            FSKUID,FBackChangeQuantity,FIsFree,FDiscountFee,FIsProductMeal,
            FMealID,FMealName,FRefuseRem,FChangeRem,FSaleStatus,
            FApplyDate,FApplyRem,FRateStatus,FCheckedQuantity,FBuyerFreight,
            FRefundAmount,FAfterDiscountAmount,FAttrCode,FBarCode,FPackagedGoods,
            FPackagedGoodsFIndex,FRefundModify,FRefundStatusDetails,FOuterID,FOnlineTitle,FOrderFrom,FIs_jzservice_order,FEntryBillDiscountFee,FIsShShip,FShipper,FStoreCode )
            select * from #IC_Web2ERPOrdersEntry as a where  FPackagedGoods>0 and FOrderID<>'' 
            and not exists(select 1 from IC_Web2ERPOrdersEntry with(nolock) where  [FSiteOrderID] =a.FSiteOrderID AND 
            FChildOrderID =a.FChildOrderID and FPackagedGoods=a.FPackagedGoods and  FItemID=a.FItemID)";
            cmd.ExecuteNonQuery();

            // Updates run before inserts. Existing IC_Trade rows are refreshed by FTID and
            // existing IC_Weborder rows by FOID, the latter also stamping FLastSynchTime. Only
            // keys not yet present are then inserted. Both inserts use select *, so the temp
            // tables' column order must follow the listed columns exactly.
            funName = "移动数据到中间表";
            cmd.CommandText = @"
UPDATE [IC_Trade]SET [FEndTime] =a.FEndTime,[FBuyercodFee] =a.FBuyercodFee,[FSellerCodFee] =a.FSellerCodFee
                          ,[FExpressagencyFee] = a.FExpressagencyFee,[FSellerNick] =a.FSellerNick
                          ,[FBuyerNick] = a.FBuyerNick,[FTitle] = a.FTitle,[FType] = a.FType
                          ,[FCreatedTime] = a.FCreatedTime ,[FPrice] =a.FPrice ,[FNum] =a.FNum,[FTID] = a.FTID ,[FShippingType] =a.FShippingType
                          ,[FAlipayNo] = a.FAlipayNo,[FPayment] = a.FPayment,[FDiscountFee] =a.FDiscountFee ,[FAdjustFee] = a.FAdjustFee
                          ,[FStatus] = a.FStatus ,[FSellerRate] =a.FSellerRate,[FBuyerRate] = a.FBuyerRate
                          ,[FTradeMemo] =a.FTradeMemo,[FPayTime] =a.FPayTime,[FModifiedTime] =a.FModifiedTime
                          ,[FTotalFee] =a.FTotalFee,[FPostFee] = a.FPostFee ,[FBuyeralipayNo] =a.FBuyeralipayNo
                          ,[FReceiverName] = a.FReceiverName ,[FReceiverCountry] =a.FReceiverCountry ,[FReceiverState] =a.FReceiverState ,[FReceiverCity] =a.FReceiverCity
                          ,[FReceiverDistrict] =a.FReceiverDistrict ,[FReceiverAddress] = a.FReceiverAddress ,[FReceiverZip] =a.FReceiverZip
                          ,[FReceiverMobile] = a.FReceiverMobile ,[FReceiverPhone] = a.FReceiverPhone
                          ,[FConsignTime] =a.FConsignTime ,[FBuyerEmail] =a.FBuyerEmail ,[FCommissionFee] =a.FCommissionFee
                          ,[FSellerAlipayNo] =a.FSellerAlipayNo ,[FSellerMobile] = a.FSellerMobile
                          ,[FSellerPhone] = a.FSellerPhone,[FSellerName] = a.FSellerName ,[FSellerEmail] =a.FSellerEmail
                          ,[FAvailableConfirmFee] =a.FAvailableConfirmFee ,[FHasPostFee] = a.FHasPostFee
                          ,[FReceivedPayment] =a.FReceivedPayment,[FCodFee] = a.FCodFee,[FCodStatus] = a.FCodStatus,[FTimeoutActionTime] =a.FTimeoutActionTime
                          ,[FBuyerFlag] = a.FBuyerFlag ,[FSellerFlag] = a.FSellerFlag,[FNumIID] =a.FNumIID
                          ,[FPromotion] =a.FPromotion ,[FInvoiceName] = a.FInvoiceName ,[FTradeFrom] = a.FTradeFrom
                          ,[FAlipayURL] =a.FAlipayURL ,[FBuyerMessage] = a.FBuyerMessage  ,[FSellerMemo] = a.FSellerMemo,[FCurrencyNo] = a.FCurrencyNo
                          ,[FfenxiaoSendid] =a.FfenxiaoSendid
                         from  #IC_Trade as a   WHERE IC_Trade.FTID = a.FTID;
INSERT INTO [IC_Trade] (
                                        [FWebShopType],[FWebShopFID],[FWebshopID],[FEndTime],[FBuyercodFee],
                                        [FSellerCodFee],[FExpressagencyFee],[FSellerNick],[FBuyerNick],[FTitle],
                                        [FType],[FCreatedTime],[FPrice],[FNum],[FTID],
                                        [FShippingType],[FAlipayNo],[FPayment],[FDiscountFee],[FAdjustFee],
                                        [FStatus],[FSellerRate],[FBuyerRate],[FTradeMemo],[FPayTime],
                                        [FModifiedTime],[FTotalFee],[FPostfee],[FBuyeralipayNo],[FReceiverName],[FReceiverCountry],
                                        [FReceiverState],[FReceiverCity],[FReceiverDistrict],[FReceiverAddress],[FReceiverZip],
                                        [FReceiverMobile],[FReceiverPhone],[FConsignTime],[FBuyerEmail],[FCommissionFee],
                                        [FSellerAlipayNo],[FSellerMobile],[FSellerPhone],[FSellerName],[FsellerEmail],
                                        [FAvailableConfirmFee],[FHasPostFee],[FReceivedPayment],[FCodFee],[FCodStatus],
                                        [FTimeoutActionTime],[FBuyerFlag],[FSellerFlag],[FNumIID],[FPromotion],
                                        [FInvoiceName],[FTradeFrom],[FAlipayURL],[FNeedWriteBackState],[FBuyerMessage],
                                        [FSellerMemo],[FCurrencyNo],[FfenxiaoSendid])
select * from #IC_Trade as a where  not exists(select 1 from IC_Trade with(nolock) where FTID=a.FTID);


UPDATE [IC_Weborder] SET [FNumIID] =a.FNumIID
                          ,[FOuterIID] = a.FOuterIID,[FCID] = a.FCID ,[FTotalFee] =a.FTotalFee
                          ,[FDiscountFee] = a.FDiscountFee,[FAdjustFee] =a.FAdjustFee,[FPayment] =a.FPayment
                          ,[FSkuID] =a.FSkuID ,[FouterSkuID] =a.FouterSkuID,[FSkuPropertiesName] =a.FSkuPropertiesName
                          ,[FItemMealName] =a.FItemMealName,[FNum] =a.FNum  ,[FTitle] =a.FTitle     ,[FPrice] =a.FPrice
                          ,[FSellerNick] =a.FSellerNick ,[FBuyerNick] = a.FBuyerNick ,[FSellerType] =a.FSellerType
                          ,[FType] = a.FType  ,[FCreatedTime] =a.FCreatedTime,[FRefundStatus] = a.FRefundStatus
                          ,[FRefundID] =a.FRefundID,[FOID] = a.FOID  ,[FStatus] = a.FStatus,[FTimeoutActionTime] = a.FTimeoutActionTime
                          ,[FBuyerRate] =a.FBuyerRate,[FSellerRate] =a.FSellerRate,[FModifiedTime] =a.FModifiedTime,[FIsOversold] =a.FIsOversold ,[FTradeID] =a.FTradeID,FLastSynchTime=getdate() 
                          ,[FIsShShip] =a.FIsShShip ,[FShipper] = a.FShipper  ,[FStoreCode] = a.FStoreCode
 from #IC_Weborder as a  WHERE IC_Weborder.FOID =a.FOID;
INSERT [IC_Weborder] ([FEntryID],[FNumIID],[FOuterIID],
                [FCID],[FTotalFee],[FDiscountFee],[FAdjustFee],[FPayment],[FSkuID],
                [FouterSkuID],[FSkuPropertiesName],[FItemMealName],[FNum],[FTitle],[FPrice],
                [FSellerNick],[FBuyerNick],[FSellerType],[FType],[FCreatedTime],[FRefundStatus],
                [FRefundID],[FOID],[FStatus],[FTimeoutActionTime],[FBuyerRate],[FSellerRate],
                [FModifiedTime],[FIsOversold],[FTradeID],[FIsShShip],[FShipper],[FStoreCode])
select * from #IC_Weborder as a where  not exists(select 1 from IC_Weborder with(nolock) where FOID=a.FOID) ";
            cmd.ExecuteNonQuery();
        }
        /// <summary>
        /// 匹配商品编号
        /// </summary>
        /// <param name="order"></param>
        /// <param name="task"></param>
        /// <param name="shopInfo"></param>
        /// <param name="UnitID"></param>
        /// <param name="BarCode"></param>
        /// <param name="ItemName"></param>
        public int GetMaterielItemID(WebOrder order, ECP.Model.TaskInfo task, WebShopInfo shopInfo, ref int UnitID, ref string BarCode, ref string ItemName)
        {
            //原订单编号
            string numId = order.NumIId.ToString();
            //SKUID
            string skuId = string.IsNullOrEmpty(order.SkuId) ? "0" : order.SkuId;
            // The cache key is "NumIId|SkuId", with an empty SkuId written as 0, so item 123
            // without a SKU becomes "123|0". A key already in numidSkuIdList returns 0 at once
            // without touching the ref outputs and without logging again. On success the ref
            // parameters receive the unit, barcode and name.
            string numidSKUID = numId + "|" + skuId;
            if (numidSkuIdList.Contains(numidSKUID))
                return 0;

            int itemId = 0;
            //获取物料编码
            try
            {
                // When several mapping rows share the pair, the first one returned by Select wins.
                DataRow[] drs = dtMaterie.Select(string.Format("FNumIID='{0}' And FSkuID='{1}'", numId, skuId));
                if (drs.Count() > 0)
                {

                    itemId = Convert.ToInt32(drs[0]["FItemID"]);
                    UnitID = Convert.ToInt32(drs[0]["FUnitID"]);
                    BarCode = drs[0]["FBarCode"].ToString();
                    ItemName = drs[0]["FName"].ToString();
                }
                //如果保存数据过程中，出错导致上传数据修改，再次匹配修改物料加2次匹配
                else
                {
                    // The snapshot missed, so a fresh query through DataBuffer catches mappings
                    // added after this instance was built.
                    LogProxy.Logger().Write(string.Format("物料初次匹配失败，进行第二次匹配：ShopID:{0},NumIID:{1},SKUID:{2}", shopInfo.WebshopID, numId, skuId));

                    DataTable dt = DataBuffer.GetGoodsToMaterielDataByID(shopInfo.WebshopID, numId, skuId);
                    if (dt.Rows.Count > 0)
                    {
                        itemId = Convert.ToInt32(dt.Rows[0]["FItemID"]);
                        UnitID = Convert.ToInt32(dt.Rows[0]["FUnitID"]);
                        BarCode = dt.Rows[0]["FBarCode"].ToString();
                        ItemName = dt.Rows[0]["FName"].ToString();
                    }
                    else
                    {
                        itemId = 0;
                        // Both lookups failed. One TradeFail flow record is written, and the key
                        // is remembered so later lines of the same goods return 0 without
                        // repeating the log.
                        LogProxy.Logger().FlowRecord(task, shopInfo, RecordType.TradeFail,
                    order.TradeId.ToString(), string.Format("订单号:{0} 商品名称：[{1}] 没找到对应物料！", order.TradeId, order.Title));
                        numidSkuIdList.Add(numidSKUID);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are swallowed, and logged only above log level 3. If the failure
                // comes after itemId is assigned, for example while converting FUnitID, that ID is
                // still returned with the ref values only partly set.
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().Write("GetMaterielItemID 异常：" + ex.Message);
                }
            }
            //根据对照表，获取物料内码
            return itemId;
        }


        /// <summary>
        /// 根据商品外部编码匹配ERP商品ID
        /// </summary>
        /// <param name="order">订单商品</param>
        /// <param name="task">任务</param>
        /// <param name="shopInfo">商城信息</param>
        /// <param name="UnitID">单位</param>
        /// <param name="BarCode">条码</param>
        /// <param name="ItemName">物料名称</param>
        /// <returns>物料内码</returns>
        public int GetMaterielItemIDByOuterID(WebOrder order, TaskInfo task, WebShopInfo shopInfo, ref int UnitID, ref string BarCode, ref string ItemName)
        {
            //物料ID
            int itemId = 0;

            // Uses the product outer ID when there is no SKU (SkuId empty or "0"), and otherwise
            // the SKU's outer ID. The raw code, before interference codes are stripped, is the
            // cache key. It shares numidSkuIdList with the "NumIId|SkuId" keys of
            // GetMaterielItemID.
            string outerId = string.IsNullOrEmpty(order.SkuId) || order.SkuId == "0" ? order.OuterIID : order.OuterSkuId;
            string numidSKUID = outerId;

            if (!string.IsNullOrEmpty(outerId) && numidSkuIdList.Contains(numidSKUID))
                return 0;
            try
            {
                // With no outer code, matching falls back to NumIId/SkuId mapping. That path keeps
                // its own cache keys and failure logging.
                if (string.IsNullOrEmpty(outerId))
                {
                    return GetMaterielItemID(order, task, shopInfo, ref UnitID, ref BarCode, ref ItemName);
                }
                // Interference codes are removed before lookup. For example, with codes ["-"],
                // "AB-12" is searched as "AB12".
                outerId = ReplaceInterfereCode(outerId);

                DataRow[] drs;
                // AutoMatchType 0 matches on FNumber, and any other value matches on FShortNumber.
                // A missing profile row or a non-numeric value throws here, which the catch below
                // turns into a 0 result.
                if (Convert.ToInt32(dtMatchType.Rows[0]["FValue"]) == 0)
                {
                    drs = dtMaterieOuterID.Select(string.Format("FNumber='{0}'", outerId));
                }
                else
                {
                    drs = dtMaterieOuterID.Select(string.Format("FShortNumber='{0}'", outerId));
                }
                if (drs.Length > 0)
                {
                    itemId = Convert.ToInt32(drs[0]["FItemID"]);
                    UnitID = Convert.ToInt32(drs[0]["FUnitID"]);
                    BarCode = drs[0]["FBarCode"].ToString();
                    ItemName = drs[0]["FName"].ToString();
                }
                //如果保存数据过程中，出错导致上传数据修改，再次匹配修改物料加2次匹配
                else
                {
                    LogProxy.Logger().Write(string.Format("物料初次匹配失败，进行第二次匹配：ShopID:{0},OuterID:{1}", shopInfo.WebshopID, outerId));

                    // The fallback searches by FNumber via DataBuffer with the stripped code,
                    // whatever AutoMatchType selects.
                    DataTable dt = DataBuffer.GetItemByFNumber(outerId);
                    if (dt.Rows.Count > 0)
                    {
                        itemId = Convert.ToInt32(dt.Rows[0]["FItemID"]);
                        UnitID = Convert.ToInt32(dt.Rows[0]["FUnitID"]);
                        BarCode = dt.Rows[0]["FBarCode"].ToString();
                        ItemName = dt.Rows[0]["FName"].ToString();

                    }
                    else
                    {
                        itemId = 0;
                        LogProxy.Logger().FlowRecord(task, shopInfo, RecordType.TradeFail,
                        order.TradeId.ToString(), string.Format("订单号:{0} 商品名称：[{1}] 没找到对应物料！", order.TradeId, order.Title));
                        // The raw outer code is cached, matching the key tested at the top of the
                        // method, so each failing outer ID is logged once per instance.
                        numidSkuIdList.Add(numidSKUID);
                    }
                }
            }
            catch (Exception ex)
            {
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().Write("GetMaterielItemIDByOuterID 异常：" + ex.Message);
                }
            }


            return itemId;
        }

        /// <summary>
        /// 是否已经存在同样的单据
        /// </summary>
        /// <param name="order"></param>
        /// <param name="itemName"></param>
        /// <returns></returns>
        public int GetItemByExistsOrder(WebOrder order, ref string itemName)
        {
            // Reads the goods already stored for this trade and child order. If the first row
            // carries a non-"0" FPackagedGoods, the package ID is returned in place of the
            // component item. With no rows the result is 0 and itemName is left unchanged.
            DataTable dt = DataBuffer.GetGoodsByOrder(order.TradeId, order.OID);
            if (dt.Rows.Count > 0)
            {
                itemName = dt.Rows[0]["FName"].ToString();
                if (dt.Rows[0]["FPackagedGoods"].ToString() != "0")
                {
                    return Convert.ToInt32(dt.Rows[0]["FPackagedGoods"]);
                }
                return Convert.ToInt32(dt.Rows[0]["FItemID"]);
            }

            return 0;
        }

        #region 套装或SKU匹配
        /// <summary> 
        /// 拆单
        /// </summary>
        /// <param name="originalOrderEntry">等待拆单的源分录数据</param>
        /// <param name="bIsModify">是否是修改订单状态，主要用于拆套装</param>
        public List<WebSaleOrderEntry> UnboxWebSaleOrderEntry(WebSaleOrderEntry originalOrderEntry, bool bIsModify = false)
        {
            // Expands one entry into one entry per package component, splitting quantities and
            // money by component. A null input gives an empty list. An entry that is not a package
            // comes back unchanged as the only element.
            List<WebSaleOrderEntry> targetEntrys = new List<WebSaleOrderEntry>();
            int i = 0;
            if (null == originalOrderEntry)
            {
                return targetEntrys;
            }

            // leftEntry holds the remainder. It starts as a copy of the original and has each
            // component's rounded share subtracted, so after the loop it holds the rounding
            // residue to be placed afterwards.
            WebSaleOrderEntry leftEntry = originalOrderEntry.Clone() as WebSaleOrderEntry;
            //查看此商品是否套装,是否SKU
            List<PackagedGoods> pgs = null;
            // In modify mode the package is taken from the stored entry, so components keep the
            // item IDs already saved. No stored package ID, or 0, returns the original entry
            // untouched.
            if (bIsModify)//如果已插入数据则出库后需上传变更，用前分录表中的套装数据匹配，保证物料ID一致
            {
                string strPackagedGoods = string.Format(@"Select top 1 FPackagedGoods From IC_Web2ERPOrdersEntry with(nolock)
                                                Where FSiteOrderID = '{0}' and FChildOrderID = '{1}'",
                    SqlQuote(originalOrderEntry.FSiteOrderID), SqlQuote(originalOrderEntry.FChildOrderID));
                object obj = MidData.ExecuteScalar(strPackagedGoods);
                if (obj != DBNull.Value && null != obj && Convert.ToInt64(obj) != 0)
                {
                    Int64 lFItemID = Convert.ToInt64(obj);
                    pgs = GetPackagedGoodsList(lFItemID, originalOrderEntry.FUnitID);
                    // Replaces the entry's item with the stored package ID so that each
                    // component's FPackagedGoods below refers to that package.
                    originalOrderEntry.FItemID = Convert.ToInt32(obj);
                }
                else
                {
                    targetEntrys.Add(originalOrderEntry);
                    return targetEntrys;
                }

            }
            else
            {
                pgs = GetPackagedGoodsList(originalOrderEntry.FItemID, originalOrderEntry.FUnitID);
            }
            if (null == pgs || 0 >= pgs.Count)
            {
                // For a non-package item that TaoBaoDAL.IsVirtualItem flags with 5, the item,
                // unit, barcode and name are cleared and a PackagedGoodsFail record is logged. The
                // entry is returned either way.
                if (TaoBaoDAL.IsVirtualItem(originalOrderEntry.FItemID, 5))
                {
                    originalOrderEntry.FItemID = 0;
                    originalOrderEntry.FUnitID = 0;
                    originalOrderEntry.FBarCode = "";
                    originalOrderEntry.FItemName = "";
                    LogProxy.Logger().FlowRecord(null, shopInfo, RecordType.PackagedGoodsFail,
                    originalOrderEntry.FSiteOrderID, string.Format("订单号:{0} 分录：[{1}] 获取套装失败！", originalOrderEntry.FSiteOrderID, originalOrderEntry.FChildOrderID));
                }
                targetEntrys.Add(originalOrderEntry);
                return targetEntrys;
            }

            // dMax and iItemMax record the component with the largest share amount. A strict
            // comparison keeps the first one on ties. The second cleanup pass puts leftovers on
            // that component.
            decimal dMax = 0.0M;
            int iItemMax = 0;
            int iQtyDecimal = 0;
            int iPriceDecimal = 0;
            int iScale = 0;
            for (i = 0; i < pgs.Count; i++)
            {
                PackagedGoods pg = pgs[i];
                iQtyDecimal = pg.FQtyDecimal;
                iPriceDecimal = pg.FPriceDecimal;
                iScale = pg.FScale;
                WebSaleOrderEntry sol = (WebSaleOrderEntry)originalOrderEntry.Clone();
                sol.FPackagedGoods = originalOrderEntry.FItemID;
                sol.FPackagedGoodsFIndex = originalOrderEntry.FIndex;
                // Set to -1 here; this method gives components no real line index.
                sol.FIndex = -1;//此处进行了顺序正序，最后在继续使用SKU和套装的逻辑
                sol.FBarCode = pg.FBarCode;
                sol.FItemName = pg.FItemName;
                sol.FItemID = pg.FItemID;
                sol.FUnitID = pg.FUnitID;
                sol.FAttrCode = pg.FAuxPropID;
                // Quantity is the original quantity / FRate * FQtyScrap, rounded to the
                // component's quantity decimals; with quantity 2, FRate 1 and FQtyScrap 3, the
                // component gets 6. On the line below, amount is the original amount * Percent at
                // currency scale, so 100 at 0.3 gives 30.00. Refund, return, exchange, freight and
                // discount follow the same two formulas.
                sol.FQuantity = Math.Round(originalOrderEntry.FQuantity / pg.FRate * pg.FQtyScrap, iQtyDecimal);
                //调整分录金额
                sol.FAmount = Math.Round(originalOrderEntry.FAmount * pg.Percent, iScale);
                // Price is worked forward as amount / quantity, rounded to the component's price
                // decimals, so 30.00 over 6 gives 5.00. A zero quantity gives price 0 instead of
                // dividing by zero.
                sol.FPrice = 0 == sol.FQuantity ? 0 : Math.Round(sol.FAmount / sol.FQuantity, iPriceDecimal);//采用正推的方式
                sol.FStockID = pg.FSCStockID;
                //取扣减金额较高的一条分录，并记下相关信息
                if (dMax < sol.FAmount)
                {
                    dMax = sol.FAmount;
                    iItemMax = sol.FItemID;
                }

                sol.FRefusedQuantity = Math.Round(originalOrderEntry.FRefusedQuantity / pg.FRate * pg.FQtyScrap, iQtyDecimal);
                sol.FRefundAmount = Math.Round(originalOrderEntry.FRefundAmount * pg.Percent, iScale);
                sol.FBackChangeQuantity = Math.Round(originalOrderEntry.FBackChangeQuantity / pg.FRate * pg.FQtyScrap, iQtyDecimal);
                sol.FBuyerFreight = Math.Round(originalOrderEntry.FBuyerFreight * pg.Percent, iScale);
                sol.FDiscountFee = Math.Round(originalOrderEntry.FDiscountFee * pg.Percent, iScale);
                sol.FAfterDiscountAmount = Math.Round((sol.FAmount - sol.FDiscountFee), iScale);
                sol.FEntryBillDiscountFee = Math.Round(originalOrderEntry.FEntryBillDiscountFee * pg.Percent, iScale);
                // A component with zero price or quantity carries no money. Because the
                // subtraction from leftEntry happens after this zeroing, its share stays in the
                // remainder for the cleanup passes.
                if (0 == sol.FPrice || 0 == sol.FQuantity)
                {
                    sol.FAmount = 0;
                    sol.FBuyerFreight = 0;
                    sol.FDiscountFee = 0;
                    sol.FAfterDiscountAmount = 0;
                    sol.FEntryBillDiscountFee = 0;
                }
                sol.FReturnQty = Math.Round(originalOrderEntry.FReturnQty / pg.FRate * pg.FQtyScrap, iQtyDecimal);
                sol.FExchangeQty = Math.Round(originalOrderEntry.FExchangeQty / pg.FRate * pg.FQtyScrap, iQtyDecimal);
                sol.FMealID = originalOrderEntry.FMealID;
                sol.FMealName = originalOrderEntry.FMealName;
                // Subtracts the shares actually assigned. For example, 100 split 33.33 three times
                // leaves a remainder of 0.01.
                leftEntry.FAmount = leftEntry.FAmount - sol.FAmount;
                leftEntry.FRefundAmount = leftEntry.FRefundAmount - sol.FRefundAmount;
                leftEntry.FBuyerFreight = leftEntry.FBuyerFreight - sol.FBuyerFreight;
                leftEntry.FDiscountFee = leftEntry.FDiscountFee - sol.FDiscountFee;
                leftEntry.FAfterDiscountAmount = leftEntry.FAfterDiscountAmount - sol.FAfterDiscountAmount;
                leftEntry.FEntryBillDiscountFee = leftEntry.FEntryBillDiscountFee - sol.FEntryBillDiscountFee;
                targetEntrys.Add(sol);
            }
            //将拆分后的单据处理，如果存在数量为1的商品，则直接把余款金额计入数量为1的分录金额中；如果不存在数量为1的商品，则在最大金额的分录中建立扣减分录
            for (i = targetEntrys.Count - 1; i >= 0; i--)
            {
                // Scanning from the end, the last component with quantity exactly 1 absorbs the
                // whole remainder. Its price rises by the same amount, since price equals amount
                // at quantity 1, so 33.33 becomes 33.34. The remainder is then zeroed and the scan
                // stops.
                if (1 == targetEntrys[i].FQuantity)
                {
                    targetEntrys[i].FAmount = targetEntrys[i].FAmount + leftEntry.FAmount;
                    targetEntrys[i].FRefundAmount = targetEntrys[i].FRefundAmount + leftEntry.FRefundAmount;
                    targetEntrys[i].FBuyerFreight = targetEntrys[i].FBuyerFreight + leftEntry.FBuyerFreight;
                    targetEntrys[i].FDiscountFee = targetEntrys[i].FDiscountFee + leftEntry.FDiscountFee;
                    targetEntrys[i].FAfterDiscountAmount = targetEntrys[i].FAfterDiscountAmount + leftEntry.FAfterDiscountAmount;
                    targetEntrys[i].FEntryBillDiscountFee = targetEntrys[i].FEntryBillDiscountFee + leftEntry.FEntryBillDiscountFee;
                    targetEntrys[i].FPrice = targetEntrys[i].FPrice + leftEntry.FAmount;
                    leftEntry.FAmount = 0;
                    leftEntry.FRefundAmount = 0;
                    leftEntry.FBuyerFreight = 0;
                    leftEntry.FDiscountFee = 0;
                    leftEntry.FAfterDiscountAmount = 0;
                    leftEntry.FEntryBillDiscountFee = 0;
                    break;
                }
            }
            for (i = targetEntrys.Count - 1; i >= 0; i--)
            {
                // Finds the last component with the largest-share item and a non-zero amount. The
                // leftover amount is folded into its discount (discount + left discount - left
                // amount) while its FAmount stays the same. For example, a leftover of 0.02 lowers
                // the discount by 0.02. After a successful first pass every remainder is 0, so
                // this changes nothing.
                if (iItemMax == targetEntrys[i].FItemID && !targetEntrys[i].FAmount.Equals(0))
                {
                    targetEntrys[i].FRefundAmount = targetEntrys[i].FRefundAmount + leftEntry.FRefundAmount;
                    targetEntrys[i].FBuyerFreight = targetEntrys[i].FBuyerFreight + leftEntry.FBuyerFreight;
                    targetEntrys[i].FDiscountFee = targetEntrys[i].FDiscountFee + leftEntry.FDiscountFee - leftEntry.FAmount;
                    targetEntrys[i].FAfterDiscountAmount = targetEntrys[i].FAfterDiscountAmount + leftEntry.FAfterDiscountAmount;
                    targetEntrys[i].FEntryBillDiscountFee = targetEntrys[i].FEntryBillDiscountFee + leftEntry.FEntryBillDiscountFee;
                    break;
                }
            }

            return targetEntrys;
        }

        /// <summary>
        /// 获取套装所有选项
        /// </summary>
        /// <param name="lFItemID">套装ID</param>
        /// <param name="lFUnitId">套装单位</param>
        /// <returns></returns>
        public List<PackagedGoods> GetPackagedGoodsList(Int64 lFItemID, Int64 lFUnitId)
        {
            // Builds the component list for a package ID from dtPackageGoods and weights each
            // component by FQtyScrap * FPrice. For example, A at 2 x 30 = 60 and B at 1 x 40 = 40
            // give hj = 100, so Percent is 0.6 and 0.4.
            List<PackagedGoods> pgs = new List<PackagedGoods>();
            int iFID = 0;
            int iIndex = 0;
            int iFGoodsCode = 0;
            decimal hj = 0.0M;

            //查询对应的套装
            DataRow[] drs;
            try
            {
                // The package ID is inserted unquoted because FGoodsCode is compared as a number.
                drs = dtPackageGoods.Select(string.Format("FGoodsCode = {0}", lFItemID));

                if (null != drs && 0 < drs.Length)
                {
                    foreach (DataRow dr in drs)
                    {
                        // TryParse leaves 0 on bad input, and the positivity test below then drops
                        // that row instead of throwing.
                        int.TryParse(dr["FID"].ToString(), out iFID);
                        int.TryParse(dr["FIndex"].ToString(), out iIndex);
                        int.TryParse(dr["FGoodsCode"].ToString(), out iFGoodsCode);
                        if (0 < iFID && 0 < iIndex && 0 < iFGoodsCode)
                        {
                            PackagedGoods pg = new PackagedGoods(iFID, iIndex, iFGoodsCode);//如果ID或索引为负
                            pg.FClassTypeID = int.Parse(dr["FClassTypeID"].ToString());
                            pg.FGoodsUnit = int.Parse(dr["FGoodsUnit"].ToString());
                            pg.FGoodsQty = int.Parse(dr["FGoodsQty"].ToString());
                            pg.FCoefficient = decimal.Parse(dr["FCoefficient"].ToString());
                            pg.FRate = decimal.Parse(dr["FRate"].ToString());
                            pg.FScale = int.Parse(dr["FScale"].ToString());
                            pg.FItemID = int.Parse(dr["FItemID"].ToString());
                            pg.FUnitID = int.Parse(dr["FUnitID"].ToString());
                            pg.FAuxPropID = int.Parse(dr["FAuxPropID"].ToString());
                            pg.FQtyScrap = int.Parse(dr["FQtyScrap"].ToString());
                            pg.FSCStockID = int.Parse(dr["FSCStockID"].ToString());
                            pg.FPrice = decimal.Parse(dr["FPrice"].ToString());
                            pg.FPriceDecimal = int.Parse(dr["FPriceDecimal"].ToString());
                            pg.FQtyDecimal = int.Parse(dr["FQtyDecimal"].ToString());
                            // Uses the first type-4 barcode for the component's item and unit, or
                            // an empty string when none exists.
                            DataRow[] barcodes = dtBarcode.Select(string.Format("FItemID={0} AND FUnitID={1}", pg.FItemID, pg.FUnitID));

                            if (null != barcodes && 0 < barcodes.Length)
                                pg.FBarCode = Convert.ToString(barcodes[0]["FBarcode"]);
                            else
                                pg.FBarCode = string.Empty;


                            pg.FItemName = Convert.ToString(dr["FName"]);
                            hj = hj + pg.FQtyScrap * pg.FPrice;
                            pgs.Add(pg);
                        }
                    }
                }
                // When the total weight is 0, Percent is not assigned. An int.Parse failure above
                // jumps to the catch block, so the components read so far are returned without any
                // Percent either.
                if (0 < hj)
                {
                    //再次遍历所有套装选项，计算百分比
                    foreach (PackagedGoods pg in pgs)
                    {
                        pg.Percent = pg.FQtyScrap * pg.FPrice / hj;
                    }
                }
            }
            catch(Exception ex)
            {
                // Errors are logged only above log level 3, and the caller receives whatever was
                // collected.
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().Write("GetPackagedGoodsList 异常：" + ex.Message);
                }
                
            }
            return pgs;
        }
        #endregion
        /// <summary>
        /// 获取系统参数控制是否验证黑名单
        /// </summary>
        /// <returns></returns>
        public bool GetCheckBlackListOrderPara()
        {
            // Returns true only when the value is exactly "1". A missing row, NULL or any other
            // value gives false.
            string sql = "SELECT FValue From t_SystemProfile WHERE FCategory = 'EC' AND FKEY = 'NotAllowCheckBlackListOrder'";
            object o = MidData.ExecuteScalar(sql);
            if (o == null || o == DBNull.Value)
            {
                return false;
            }
            else
            {
                if (o.ToString() == "1")
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Distinct buyer nicks with FIsBlackList = 1. Field&lt;string&gt; maps NULL to null, so a
        /// NULL nick shows up as a null element in the list.
        /// </summary>
        public List<string> GetBuyerNick()
        {
            string sql = "SELECT DISTINCT FNick  FROM IC_WebShopClient WHERE FIsBlackList = 1";
            DataTable dtBlackListClient = MidData.ExecuteDt(sql);

            return dtBlackListClient.AsEnumerable().Select(dtr => dtr.Field<string>("FNick")).ToList<string>();
        }

        /// <summary>
        /// 取系统参数控制在交易成功后能消除退款金额
        /// </summary>
        /// <returns></returns>
        public bool CheckTradeSuccessDown2fpNoVerify()
        {
            // True only when the EC setting trims to "1", so " 1 " counts while "true" does not.
            string result = TaoBaoDAL.GetValueFromSystemProfile("EC", "TradeSuccessDown2fpNoVerify");
            if (result.Trim() == "1")
                return true;
            else
                return false;
        }

        /// <summary>
        /// 判断是否启用自动审核接口开关
        /// </summary>
        /// <returns></returns>
        public bool isSynchCheckEnable()
        {

            // Same rule as above for AutoCheck_chk_Enable: only a trimmed "1" enables it.
            string result = TaoBaoDAL.GetValueFromSystemProfile("EC", "AutoCheck_chk_Enable");
            if (result.Trim() == "1")
                return true;
            else
                return false;
        }

        /// <summary>
        /// 自动审核参数
        /// </summary>
        /// <returns></returns>
        public DataTable getAutoCheckProfile()
        {
            // One row per listed key found in the EC category, with NULL values returned as ''.
            // Keys that are absent produce no row at all.
            string sql = "select FKey,isnull(FValue,'') as FValue from t_SystemProfile where FCategory = 'EC' and FKey in ('AutoCheck_chk_Enable','AutoCheck_tb_Frequency','AutoCheck_chk_BuyerMsg','AutoCheck_chk_SellerRmk','AutoCheck_chk_NoMark','AutoCheck_chk_Money','AutoCheck_tb_Money')";
            return MidData.ExecuteDt(sql);
        }

        //替换干扰码
        private string ReplaceInterfereCode(string outerID)
        {
            // Each code is removed in turn across the whole string, so order matters. Codes ["AB",
            // "B"] turn "XABB" into "X": "AB" goes first, then the remaining "B".
            if (this.strInterferenceCode == null || this.strInterferenceCode.Length == 0)
                return outerID;
            foreach (string code in strInterferenceCode)
            {
                outerID = outerID.Replace(code, "");
            }
            return outerID;
        }

        //转义SQL字符串中的单引号
        private static string SqlQuote(object value)
        {
            // Doubles every single quote so the value can sit inside a '...' SQL literal, turning
            // O'Neil into O''Neil. A null value gives an empty string through Convert.ToString.
            return Convert.ToString(value).Replace("'", "''");
        }
    }
}
