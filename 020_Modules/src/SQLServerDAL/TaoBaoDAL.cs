/*
 * Saves a batch of shop trades into SQL Server. Each trade gets one dictionary of parameterized
 * statements: an upsert of the trade row keyed by TID, an upsert per order line keyed by OID, and,
 * for TaoBao or Suning shops, a script that finds or creates the buyer's client and receiver
 * address. The dictionary then goes to MidData.ExecuteSql. Client IDs come from a counter read
 * once before the loop, and area names become IDs through RefreshWebClientAreaID.
 * ConvertWeb2ERPSQL separately builds the insert, update and exists-check texts for
 * IC_Web2ERPOrders.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

using Kingdee.ECP.Model;
using Kingdee.ECP.Resources;
using Kingdee.ECP.ILogger;
using Kingdee.Utilities;


namespace Kingdee.ECP.SQLServerDAL
{
    public partial class TaoBaoDAL
    {
        /// <summary>
        /// 保存交易至数据库
        /// </summary>
        /// <param name="task"></param>
        /// <param name="shopInfo"></param>
        /// <param name="lstTrades"></param>
        /// <param name="lstConvertTrades"></param>
        public static void UpdateTradeAndOrdersToERP(TaskInfo task,WebShopInfo shopInfo, List<Trade> lstTrades,ref List<Trade> lstConvertTrades,int iPageSize)
        {
            // Collects only the trades whose batch returned a non-zero result. The catch block
            // uses this list to replace the output when an exception stops the loop part way.
            List<Trade> lstSavedTrades = new List<Trade>();
            // One try covers the whole loop. An exception on any trade therefore ends processing
            // of every trade after it, not just the current one.
            try
            {
                // Result of the last batch. Zero is read as a failed conversion of that trade.
                int iResult = 0;
                // The output list is the same object as the input list, not a copy. Trades removed
                // from it on failure also disappear from the caller's lstTrades. That is why the
                // loop walks a ToList() snapshot.
                lstConvertTrades = lstTrades;
                int iDBID = 0;bool IsUsed=false;
                // Read once per call as the first client ID. Each trade then takes the next
                // number, for example 500, 501 and 502 for three trades.
                iDBID = GetWebClientInterID(out IsUsed);
       
                // Insert text for a new trade row. Unlike the update below, it also writes the
                // shop type, shop FID, shop ID and FNeedWriteBackState. A trade saved again keeps
                // the shop assignment and write-back state it was first stored with.
                string strTradeInsert = "INSERT INTO [IC_Trade] (\r\n                    [FWebShopType],[FWebShopFID],[FWebshopID],\r\n                    [FEndTime],[FBuyercodFee],[FSellerCodFee],[FExpressagencyFee],[FSellerNick],[FBuyerNick],[FTitle],[FType],[FCreatedTime],[FPrice],[FNum],[FTID],[FShippingType],[FAlipayNo],[FPayment],[FDiscountFee],[FAdjustFee],[FStatus],[FSellerRate],[FBuyerRate],[FTradeMemo],[FPayTime],[FModifiedTime],[FTotalFee],[FPostfee],[FBuyeralipayNo],[FReceiverName],[FReceiverState],[FReceiverCity],[FReceiverDistrict],[FReceiverAddress],[FReceiverZip],[FReceiverMobile],[FReceiverPhone],[FConsignTime],[FBuyerEmail],[FCommissionFee],[FSellerAlipayNo],[FSellerMobile],[FSellerPhone],[FSellerName],[FsellerEmail],[FAvailableConfirmFee],[FHasPostFee],[FReceivedPayment],[FCodFee],[FCodStatus],[FTimeoutActionTime],[FBuyerFlag],[FSellerFlag],[FNumIID],[FPromotion],[FInvoiceName],[FTradeFrom],[FAlipayURL],[FNeedWriteBackState],[FBuyerMessage],[FSellerMemo]) \r\n                    VALUES(\r\n                    @webShopType,@webshopFID,@webshopID,\r\n                    @endtime,@buyercodfee,@sellercodfee,@expressagency,@sellernick,@buyernick,@title,@type,@createdtime,@price,@num,@tid,@shippingtype,@alipayno,@payment,@discountfee,@adjustfee,@status,@issellerrate,@isbuyerrate,@tradememo,@paytime,@modifytime,@totalfee,@postfee,@buyeralipayno,@receivername,@receiverstate,@receivercity,@receiverdistrict,@receiveraddress,@receiverzip,@receivermobile,@receiverphone,@consigntime,@buyeremail,@commissionfee,@selleralipayno,@sellermobile,@sellerphone,@sellername,@selleremail,@availableconfirmfee,@haspostfee,@receivedpayment,@codfee,@codstatus,@timeoutactiontime,@buyerflag,@sellerflag,@numiid,@promotion,@invoicename,@tradefrom,@alipayurl,@needwritebackstate,@BuyerMessage,@SellerMemo)";
                // Update for an existing trade, matched on FTID. It leaves the shop columns and
                // FNeedWriteBackState untouched.
                string strTradeUpdate = @"
                    UPDATE [IC_Trade]
                       SET [FEndTime] = @endtime
                          ,[FBuyercodFee] = @buyercodfee
                          ,[FSellerCodFee] = @sellercodfee
                          ,[FExpressagencyFee] = @expressagency
                          ,[FSellerNick] = @sellernick
                          ,[FBuyerNick] = @buyernick
                          ,[FTitle] = @title
                          ,[FType] = @type
                          ,[FCreatedTime] = @createdtime
                          ,[FPrice] = @price
                          ,[FNum] = @num
                          ,[FTID] = @tid
                          ,[FShippingType] = @shippingtype
                          ,[FAlipayNo] = @alipayno
                          ,[FPayment] = @payment
                          ,[FDiscountFee] = @discountfee
                          ,[FAdjustFee] = @adjustfee    
                          ,[FStatus] = @status
                          ,[FSellerRate] = @issellerrate
                          ,[FBuyerRate] = @isbuyerrate
                          ,[FTradeMemo] = @tradememo
                          ,[FPayTime] = @paytime
                          ,[FModifiedTime] = @modifytime
                          ,[FTotalFee] = @totalfee
                          ,[FPostfee] = @postfee
                          ,[FBuyeralipayNo] = @buyeralipayno
                          ,[FReceiverName] = @receivername
                          ,[FReceiverState] = @receiverstate
                          ,[FReceiverCity] = @receivercity
                          ,[FReceiverDistrict] = @receiverdistrict
                          ,[FReceiverAddress] = @receiveraddress
                          ,[FReceiverZip] = @receiverzip
                          ,[FReceiverMobile] = @receivermobile
                          ,[FReceiverPhone] = @receiverphone
                          ,[FConsignTime] = @consigntime
                          ,[FBuyerEmail] = @buyeremail
                          ,[FCommissionFee] = @commissionfee
                          ,[FSellerAlipayNo] = @selleralipayno
                          ,[FSellerMobile] = @sellermobile
                          ,[FSellerPhone] = @sellerphone
                          ,[FSellerName] = @sellername
                          ,[FsellerEmail] = @selleremail
                          ,[FAvailableConfirmFee] = @availableconfirmfee
                          ,[FHasPostFee] = @haspostfee
                          ,[FReceivedPayment] = @receivedpayment
                          ,[FCodFee] = @codfee
                          ,[FCodStatus] = @codstatus
                          ,[FTimeoutActionTime] = @timeoutactiontime
                          ,[FBuyerFlag] = @buyerflag
                          ,[FSellerFlag] = @sellerflag
                          ,[FNumIID] = @numiid
                          ,[FPromotion] = @promotion
                          ,[FInvoiceName] = @invoicename
                          ,[FTradeFrom] = @tradefrom
                          ,[FAlipayURL] = @alipayurl
                          ,[FBuyerMessage] = @BuyerMessage
                          ,[FSellerMemo] = @SellerMemo
                        WHERE [FTID] = @tid";


                // Insert for one order line. @index fills FEntryID with the 1-based position the
                // loop assigns within its trade, and @tradeid links the line to its trade.
                string strOrderInsert = "INSERT INTO [IC_Weborder] ([FEntryID],[FNumIID],[FOuterIID],[FCID],[FTotalFee],[FDiscountFee],[FAdjustFee],[FPayment],[FSkuID],[FouterSkuID],[FSkuPropertiesName],[FItemMealName],[FNum],[FTitle],[FPrice],[FSellerNick],[FBuyerNick],[FSellerType],[FType],[FCreatedTime],[FRefundStatus],[FRefundID],[FOID],[FStatus],[FTimeoutActionTime],[FBuyerRate],[FSellerRate],[FModifiedTime],[FIsOversold],[FTradeID]) VALUES (@index,@numiid,@outeriid,@cid,@totalfee,@discountfee,@adjustfee,@payment,@skuid,@outerskuid,@skuproperties,@itemmealname,@num,@title,@price,@sellernick,@buyernick,@sellertype,@type,@createdtime,@refundstatus,@refundid,@oid,@status,@timeoutaction,@isbuyerrate,@issellerrate,@modifytime,@oversold,@tradeid)";
                // Update for an order line matched on FOID. FEntryID is not in the SET list, so a
                // line keeps its first stored position.
                string strOrderUpdate = @"
                    UPDATE [IC_Weborder]
                       SET [FNumIID] = @numiid
                          ,[FOuterIID] = @outeriid
                          ,[FCID] = @cid
                          ,[FTotalFee] = @totalfee
                          ,[FDiscountFee] = @discountfee
                          ,[FAdjustFee] = @adjustfee
                          ,[FPayment] = @payment
                          ,[FSkuID] = @skuid
                          ,[FouterSkuID] = @outerskuid
                          ,[FSkuPropertiesName] = @skuproperties
                          ,[FItemMealName] = @itemmealname
                          ,[FNum] = @num
                          ,[FTitle] = @title
                          ,[FPrice] = @price
                          ,[FSellerNick] = @sellernick
                          ,[FBuyerNick] = @buyernick
                          ,[FSellerType] = @sellertype
                          ,[FType] = @type
                          ,[FCreatedTime] = @createdtime
                          ,[FRefundStatus] = @refundstatus
                          ,[FRefundID] = @refundid
                          ,[FOID] = @oid
                          ,[FStatus] = @status
                          ,[FTimeoutActionTime] = @timeoutaction
                          ,[FBuyerRate] = @isbuyerrate
                          ,[FSellerRate] = @issellerrate
                          ,[FModifiedTime] = @modifytime
                          ,[FIsOversold] = @oversold
                          ,[FTradeID] = @tradeid
                         
                     WHERE [FOID] = @oid ";

                // Upsert template: string.Format puts the insert text in {0} and the update text
                // in {1}. Each branch is a single statement, so no BEGIN/END is needed. The texts
                // placed in it must contain no braces, or string.Format throws a FormatException.
                string strTradeIU = "IF NOT EXISTS (SELECT 1 FROM [IC_Trade] WHERE FTID=@tid)  {0}  ELSE {1}  ";
                // Same upsert pattern for order lines, with existence decided by OID rather than
                // by trade.
                string strOrderIU = "IF NOT EXISTS (SELECT 1 FROM [IC_Weborder] WHERE FOID=@oid)  {0} ELSE {1}  ";


                //创建客户

                string strWebClientIU_P = string.Empty;//批量插入数据sql

                string strWebClientIU_S = string.Empty;//分条插入数据sql

                // Only TaoBao and Suning get a client script. For any other shop type the text
                // stays empty, and the IsNullOrEmpty check later adds no client statement for the
                // trade.
                switch (shopInfo.WebShopType)
                { 
                    // TaoBao matches the client by buyer nick first, then matches a receiver under
                    // that client.
                    case ShopType.TaoBao:
                       
                        // When no client has this nick, @DBID is still NULL after the SELECT, so
                        // ISNULL turns it into 0. The script then uses the passed @FID and inserts
                        // the client. The receiver is then found by client, name, area IDs and
                        // address. A missing receiver is inserted with FIndex 0. An existing
                        // receiver only has phone and mobile replaced when the new values are
                        // non-empty, so blank incoming numbers keep the stored ones.
                        strWebClientIU_P = @"
DECLARE @DBID AS INT
SELECT TOP 1 @DBID=FID FROM dbo.IC_WebShopClient WHERE FNick=@BuyerNick
IF ISNULL(@DBID,0)=0
BEGIN
	select @DBID=@FID
	
	INSERT INTO IC_WebShopClient
	( FClassTypeID,FID,FClientNo,FNick,FName,FSex,FBirthDate,FEmail,FIsBlackList ,
	  FCreator,FCreateDate,FModifier,FModifyDate,FWebShopFID,FWebShopType)
	VALUES  ( @ClassTypeID, @DBID,@BillNo, @BuyerNick,@BuyerName ,0 ,NULL ,@BuyerEmail ,0,
	  @Creator ,@CreateDate ,'' ,NULL ,@WebShopFID ,@WebShopType)
END  

DECLARE @FEntryID AS INT
SELECT TOP 1 @FEntryID=FEntryID FROM IC_WebShopRecevier
WHERE FID=@DBID AND FReceiverName=@ReceiverName AND FProvince=@ProvinceID AND FCity=@CityID AND FDistrict=@DistrictID AND FAddress=@Address
IF ISNULL(@FEntryID,0)=0
BEGIN
	INSERT INTO IC_WebShopRecevier
	( FID,FIndex,FReceiverName,FProvince,FCity,FDistrict,FAddress,FPhone,FMobile,FZipCode)
	VALUES  ( @DBID,0 ,@ReceiverName,@ProvinceID,@CityID,@DistrictID,@Address,@Phone,@Mobile,@ZipCode )
END
ELSE
BEGIN
	UPDATE IC_WebShopRecevier SET
	FPhone=CASE WHEN ISNULL(@Phone,'')='' THEN FPhone ELSE @Phone END,
	FMobile=CASE WHEN ISNULL(@Mobile,'')='' THEN FMobile ELSE @Mobile END 
	WHERE FID=@DBID AND FEntryID=@FEntryID
END
";
                        break;
                    // Suning ignores the buyer nick when matching and looks only for an identical
                    // receiver address.
                    case ShopType.Suning:
                        // One SELECT fills both the receiver entry and its owning client ID. If no
                        // receiver matches on name, area IDs and address, a new client with the
                        // passed @FID and its receiver are both inserted. Otherwise the existing
                        // client is reused and only phone or mobile are refreshed when the new
                        // value is non-empty.
                        strWebClientIU_P = @"
DECLARE @DBID AS INT
DECLARE @FEntryID AS INT

SELECT TOP 1 @FEntryID=FEntryID,@DBID=FID FROM IC_WebShopRecevier
WHERE FReceiverName=@ReceiverName AND FProvince=@ProvinceID AND FCity=@CityID AND FDistrict=@DistrictID AND FAddress=@Address
IF ISNULL(@FEntryID,0)=0
BEGIN
	select @DBID=@FID
	
	INSERT INTO IC_WebShopClient
	( FClassTypeID,FID,FClientNo,FNick,FName,FSex,FBirthDate,FEmail,FIsBlackList ,
	  FCreator,FCreateDate,FModifier,FModifyDate,FWebShopFID,FWebShopType)
	VALUES  ( @ClassTypeID, @DBID,@BillNo, @BuyerNick,@BuyerName ,0 ,NULL ,@BuyerEmail ,0,
	  @Creator ,@CreateDate ,'' ,NULL ,@WebShopFID ,@WebShopType)
	
	INSERT INTO IC_WebShopRecevier
	( FID,FIndex,FReceiverName,FProvince,FCity,FDistrict,FAddress,FPhone,FMobile,FZipCode)
	VALUES  ( @DBID,0 ,@ReceiverName,@ProvinceID,@CityID,@DistrictID,@Address,@Phone,@Mobile,@ZipCode )
END
ELSE
BEGIN
	UPDATE IC_WebShopRecevier SET
	FPhone=CASE WHEN ISNULL(@Phone,'')='' THEN FPhone ELSE @Phone END,
	FMobile=CASE WHEN ISNULL(@Mobile,'')='' THEN FMobile ELSE @Mobile END 
	WHERE FID=@DBID AND FEntryID=@FEntryID
END
";
                        break;
                }

                // Iterates a snapshot copy. The loop body removes failed trades from the list that
                // is the same object as lstTrades, and removing from a list while a foreach walks
                // it would throw InvalidOperationException.
                foreach (Trade trade in lstTrades.ToList())
                {
                
                    // Raises any end time earlier than the 1900 floor to that floor, for example
                    // DateTime.MinValue. A null end time is left as null.
                    if (trade.EndTime != null && trade.EndTime < new DateTime(1900, 1, 1))
                    {
                        trade.EndTime = new DateTime(1900, 1, 1);
                    }
                 

                    // Holds one trade's whole batch. Each key is the SQL text, then "|*|", then a
                    // suffix that keeps keys distinct. Each value is the parameter set for that
                    // statement.
                    Dictionary<string, object> dic = new Dictionary<string, object>();
                    // The trade's key ends with its TID. The order keys end with their index and
                    // the client key with a GUID, so the three kinds never collide within one
                    // dictionary.
                    dic.Add(string.Format(strTradeIU, strTradeInsert, strTradeUpdate) + "|*|" + trade.TId.ToString(), parser.ConvertToParams(trade));


                #region 创建客户

                //  客户资料
                    int dbidIndex = 0;
                    // Order lines are numbered from 1 again for every trade. Three lines get 1, 2
                    // and 3, and the next trade starts at 1 once more.
                    foreach (WebOrder order in trade.orders)
                    {
                        order.Index = ++dbidIndex;
                        // The index suffix keeps each order line's key unique, since the SQL text
                        // part is identical for every line of the trade.
                        dic.Add(string.Format(strOrderIU, strOrderInsert, strOrderUpdate) + "|*|" + order.Index.ToString(),
                                parser.ConvertToParams(order));
                    }

                    WebClient webclient = new WebClient();
                    webclient.WebShopType = shopInfo.WebShopType;
                    webclient.WebShopFID = shopInfo.FID;
                    webclient.WebshopID = shopInfo.WebshopID;
                    // Every trade uses up one ID, even when the SQL finds an existing client or
                    // receiver and never uses @FID. In that case the number is simply skipped.
                    webclient.FID = iDBID;++iDBID;
                    // A client number is fetched for every trade, whether or not the script ends
                    // up inserting a new client.
                    webclient.BillNo = GetWebClientBillNo();

                //销售渠道客户编号
                    webclient.BuyerNick = trade.BuyerNick;

                //客户名称
                    webclient.BuyerName = trade.Buyername;
                    // The client name falls back to the receiver name when the trade has no buyer
                    // name.
                    if (string.IsNullOrEmpty(webclient.BuyerName))
                    {
                        webclient.BuyerName = trade.ReceiverName;
                    }
                //电子邮件
                    webclient.BuyerEmail = trade.BuyerEmail;

                //收货人姓名
                    webclient.ReceiverName = trade.ReceiverName;

                //支付宝账号
                webclient.AlipayNo = trade.AlipayNo;


                //省份
                webclient.Province = trade.ReceiverState;
                //城市
                webclient.City = trade.ReceiverCity;
                //地区
                webclient.District = trade.ReceiverDistrict;
                //街道地址
                webclient.Address = trade.ReceiverAddress;
                //邮政编码
                webclient.ZipCode = trade.ReceiverZip;
                //手机
                webclient.Mobile = trade.ReceiverMobile;
                //电话号码
                webclient.Phone = trade.ReceiverPhone;

                // Must run after Province, City and District are set. It turns those names into
                // the ProvinceID, CityID and DistrictID that the client script compares and
                // stores.
                webclient = RefreshWebClientAreaID(task, shopInfo, webclient);

                strWebClientIU_S = string.Empty;

                // The client script is present only for TaoBao and Suning shops. For other shop
                // types the batch holds just the trade and order upserts.
                if (!string.IsNullOrEmpty(strWebClientIU_P))
                {
                    // A fresh GUID gives the client statement a key that cannot clash with the
                    // trade or order keys.
                    dic.Add(strWebClientIU_P + "|*|" + System.Guid.NewGuid().ToString(), parser.ConvertToParams(webclient));
                }

                if (!string.IsNullOrEmpty(strWebClientIU_S))
                {
                    dic.Add(strWebClientIU_S + "|*|" + System.Guid.NewGuid().ToString(), parser.ConvertToParams(webclient));
                }

                #endregion


                        // The whole dictionary for this trade is handed over in one call. Its
                        // return value alone decides success for the trade.
                        iResult = MidData.ExecuteSql(dic);

                        // Zero counts as failure. The trade is logged as a conversion failure and
                        // dropped from the output list, and the loop continues with the next
                        // trade.
                        if (iResult == 0)
                        {
                            LogProxy.Logger().FlowRecord(task, shopInfo, RecordType.TidConvert, trade.TId.ToString(), string.Format("订单{0}转换失败", trade.TId.ToString()));

                            lstConvertTrades.Remove(trade);
                        }
                        else
                        {
                            //更新订单编码为已存在

                            lstSavedTrades.Add(trade);
                            // Reached only after a non-zero result, with the client's class type
                            // ID passed as text.
                            UpdateCurBillNO(webclient.ClassTypeID.ToString());
                        }
                }



            }
            catch (Exception ex)
            {
                // Only the exception message is logged, and the trade that raised it is not named.
                LogProxy.Logger().Write(task, shopInfo, "UpdateTradeAndOrdersToERP 异常：" + ex.Message, LogType.Task);
                // The output becomes just the trades saved before the exception. Trades not yet
                // reached are left out along with the failing one.
                lstConvertTrades = lstSavedTrades;

            }

            // The completion message is written only when the configured log level is above 3, and
            // it is written after both normal completion and a caught exception.
            if (ECPConfig.LogLevel > 3)
            {
                LogProxy.Logger().Write(task, shopInfo, "保存交易信息至数据库  UpdateTradeAndOrdersToERP 执行完毕！", LogType.Task);
            }
        }


        /// <summary>
        /// 刷新客户资料 省市区 ID
        /// </summary>
        /// <param name="shopInfo">店铺资料</param>
        /// <param name="client">客户资料</param>
        /// <returns>返回客户信息</returns>
        private static WebClient RefreshWebClientAreaID(TaskInfo task, WebShopInfo shopInfo, WebClient client)
        {
            // Starts all three IDs at 0. A name with no match in the area table therefore stays 0,
            // and that 0 is what the client script compares and stores.
            client.ProvinceID = 0;
            client.CityID = 0;
            client.DistrictID = 0;

            // Scans the area table that DataBuffer.GetAreaData returns. FType picks the level: 2
            // for province, 3 for city, 4 for district.
            DataTable dtAreaInfo = Kingdee.ECP.SQLServerDAL.DataBuffer.GetAreaData();

            foreach (DataRow dr in dtAreaInfo.Rows)
            {
                //首先获取省份ID
                if (dr["FType"].ToString() == "2")
                {
                    // Province and city match on either the FName or the FName_CHT column, and
                    // only on exact equality. If several rows share a name, the last one seen
                    // before the loop stops wins.
                    if (dr["FName"].ToString() == client.Province || dr["FName_CHT"].ToString() == client.Province)
                    {
                        client.ProvinceID = Convert.ToInt32(dr["FID"]);
                    }

                }
                //然后获取城市ID
                else if (dr["FType"].ToString() == "3")
                {
                    // The city is matched by name alone, with no check that it belongs to the
                    // found province.
                    if (dr["FName"].ToString() == client.City || dr["FName_CHT"].ToString() == client.City)
                    {
                        client.CityID = Convert.ToInt32(dr["FID"]);
                    }

                }
                //最后找出区域的ID
                else if (dr["FType"].ToString() == "4")
                {
                    // A district also needs FParentID equal to the CityID found so far. A district
                    // row scanned before its city has been matched therefore fails. Example: city
                    // row FID 101 is found, then a district row with the same name and FParentID
                    // 101 gets its FID assigned.
                    if ((dr["FName"].ToString() == client.District || dr["FName_CHT"].ToString() == client.District) && dr["FParentID"].ToString() == client.CityID.ToString())
                    {
                        client.DistrictID = Convert.ToInt32(dr["FID"]);
                    }
                }

                // Stops scanning as soon as all three IDs are non-zero. If any level is never
                // found, the whole table is read.
                if (client.ProvinceID > 0 && client.CityID > 0 && client.DistrictID > 0)
                {
                    break;
                }                    
            }

            // Returns the same instance it received, with only its three area IDs changed.
            return client;
        }



        /// <summary>
        /// 修改当前编码到数据库
        /// </summary>
        /// <param name="classTypeID"></param>
        private static void UpdateCurBillNO(string classTypeID)
        {
        }

        #region 释放代码
        /// <summary>
        /// 转换平台单据至ERP中，临时表转换
        /// </summary>
        /// <param name="strSEOrderIU"></param>
        /// <param name="strWeb2ERPOrderInsert"></param>
        /// <param name="strWeb2ERPOrderUpdate"></param>
        private static void ConvertWeb2ERPSQL(out string strSEOrderIU, out string strWeb2ERPOrderInsert, out string strWeb2ERPOrderUpdate)
        {
            // Insert text for IC_Web2ERPOrders. The column list and the VALUES list follow the
            // same order, and @webShopType, @webshopFID and @FWebshopID fill the three shop
            // columns.
            strWeb2ERPOrderInsert = @"INSERT INTO IC_Web2ERPOrders
                        ( 
[FWebShopType],[FWebShopFID],FWebshopID ,
FID,
                          FClassTypeID ,
                          FOrderDate ,
                          
                          FSiteOrderID ,
                          FOrderID ,
                          FOrderType ,
                          FAmount ,
                          FBuyerNick ,
                          FBuyerName ,
                          FConsignee ,
                          FTelephone ,
                          FZipCode ,
                          FDeliveryAddress ,
                          FLogisticsID ,
                          FLogisticsComp ,
                          FLogisticsOrder ,
                          FLogisticsCost ,
                          FWeight ,
                          FTotalFreight ,
                          FMergeOrder ,
                          FMergeStatus ,
                          FTransactionStatus ,
                          FReasonsForFailure ,
                          FAppraisalStatus ,
                          FOrderStatus ,
                          FCheckStatus,
                          FLockStatus ,
                          FLockRem ,
                          FIsPrintExpress ,
                          FIsPrintSend ,
                          FInvoiceStatus ,
                          FInnerInvoice ,
                          FChkMan ,
                          FPickMan ,
                          FShippingMan ,
                          FPickRem ,
                          FOrderRem ,
                          FShippingRem ,
                          FCreatedate ,
                          FModifydate ,
                          FTransCloseReason ,
                          FStockID ,
                          FOrderFlag ,
                          FIsBuyerAppraisal ,
                          FIsSellerAppraisal ,
                          FIsPrintPick ,
                          FLogisticsDate ,
                          FDeliveryProvince ,
                          FDeliveryCity ,
                          FDeliveryDistrict ,
                          FSiteOrderDate ,
                          FSiteEndDate ,
                          FSitePayDate ,
                          FAmountOld ,
                          FBuyerFreightOld ,
                          FMobile ,
                          FTransactionType ,
                          FShippingType ,
                          FSiteModifydate ,
                          FBuyerCodfee ,
                          FWeightStatus ,
                          FPrintExpressCount ,
                          FPrintSendCount ,
                          FFeeBillNO ,
                          FChkRem ,
                          FOutStockBillNO ,
                          FBalanceAmount ,
                          FBuyerMessage ,
                          FSellerMessage ,
                          FPreOrderRem ,
                          FPreBuyerMessage ,
                          FSendType ,
                          FDiscountFee ,
                          FDelayDay ,
                          FOnlineSendDate ,
                          FServerNO ,
                          FIsClaim ,
                          FSrcNo ,
                          FPreBuyerCodfee ,
                          FPreDiscountFee ,
                          FBiller ,
                          FPickDate ,
                          FIsExport ,
                          FLockMan ,
                          FShippingID ,
                          FIsAssignedExpress ,
                          FBuyerEMail ,
                          FChkDate ,
                          FVoidStatus,
                          FUpLoadStatus,
                          FBillDiscountFee,FEmpID
                        )
                VALUES  ( 
@webShopType,@webshopFID,
@FWebshopID , -- FWebshopID - int
@FID,
                          @FClassTypeID , -- FClassTypeID - int
                          @FOrderDate , -- FOrderDate - datetime
                          
                          @FSiteOrderID , -- FSiteOrderID - nvarchar(40)
                          @FOrderID , -- FOrderID - nvarchar(40)
                          @FOrderType , -- FOrderType - int
                          @FAmount , -- FAmount - decimal
                          @FBuyerNick , -- FBuyerNick - nvarchar(30)
                          @FBuyerName , -- FBuyerName - nvarchar(30)
                          @FConsignee , -- FConsignee - nvarchar(30)
                          @FTelephone , -- FTelephone - nvarchar(40)
                          @FZipCode , -- FZipCode - nvarchar(10)
                          @FDeliveryAddress , -- FDeliveryAddress - nvarchar(100)
                          @FLogisticsID , -- FLogisticsID - int
                          @FLogisticsComp , -- FLogisticsComp - nvarchar(40)
                          @FLogisticsOrder , -- FLogisticsOrder - nvarchar(40)
                          @FLogisticsCost , -- FLogisticsCost - decimal
                          @FWeight , -- FWeight - decimal
                          @FTotalFreight , -- FTotalFreight - decimal
                          @FMergeOrder , -- FMergeOrder - ntext
                          @FMergeStatus , -- FMergeStatus - int
                          @FTransactionStatus , -- FTransactionStatus - int
                          @FReasonsForFailure , -- FReasonsForFailure - nvarchar(255)
                          @FAppraisalStatus , -- FAppraisalStatus - int
                          @FOrderStatus , -- FOrderStatus - int
                          @FCheckStatus,--FCheckStatus - int
                          @FLockStatus , -- FLockStatus - bit
                          @FLockRem , -- FLockRem - ntext
                          @FIsPrintExpress , -- FIsPrintExpress - bit
                          @FIsPrintSend , -- FIsPrintSend - bit
                          @FInvoiceStatus , -- FInvoiceStatus - int
                          @FInnerInvoice , -- FInnerInvoice - int
                          @FChkMan , -- FChkMan - int
                          @FPickMan , -- FPickMan - int
                          @FShippingMan , -- FShippingMan - int
                          @FPickRem , -- FPickRem - ntext
                          @FOrderRem , -- FOrderRem - ntext
                          @FShippingRem , -- FShippingRem - ntext
                          @FCreatedate , -- FCreatedate - datetime
                          @FModifydate , -- FModifydate - datetime
                          @FTransCloseReason , -- FTransCloseReason - ntext
                          @FStockID , -- FStockID - int
                          @FOrderFlag , -- FOrderFlag - nvarchar(2)
                          @FIsBuyerAppraisal , -- FIsBuyerAppraisal - bit
                          @FIsSellerAppraisal , -- FIsSellerAppraisal - bit
                          @FIsPrintPick , -- FIsPrintPick - bit
                          @FLogisticsDate, -- FLogisticsDate - datetime
                          @FDeliveryProvince , -- FDeliveryProvince - nvarchar(40)
                          @FDeliveryCity , -- FDeliveryCity - nvarchar(40)
                          @FDeliveryDistrict , -- FDeliveryDistrict - nvarchar(40)
                          @FSiteOrderDate , -- FSiteOrderDate - datetime
                          @FSiteEndDate , -- FSiteEndDate - datetime
                          @FSitePayDate , -- FSitePayDate - datetime
                          @FAmountOld , -- FAmountOld - decimal
                          @FBuyerFreightOld , -- FBuyerFreightOld - decimal
                          @FMobile , -- FMobile - nvarchar(40)
                          @FTransactionType , -- FTransactionType - nvarchar(20)
                          @FShippingType , -- FShippingType - nvarchar(10)
                          @FSiteModifydate , -- FSiteModifydate - datetime
                          @FBuyerCodfee , -- FBuyerCodfee - decimal
                          @FWeightStatus , -- FWeightStatus - bit
                          @FPrintExpressCount , -- FPrintExpressCount - int
                          @FPrintSendCount , -- FPrintSendCount - int
                          @FFeeBillNO , -- FFeeBillNO - nvarchar(40)
                          @FChkRem , -- FChkRem - ntext
                          @FOutStockBillNO , -- FOutStockBillNO - nvarchar(40)
                          @FBalanceAmount , -- FBalanceAmount - decimal
                          @FBuyerMessage , -- FBuyerMessage - ntext
                          @FSellerMessage , -- FSellerMessage - ntext
                          @FPreOrderRem , -- FPreOrderRem - ntext
                          @FPreBuyerMessage , -- FPreBuyerMessage - ntext
                          @FSendType , -- FSendType - int
                          @FDiscountFee , -- FDiscountFee - decimal
                          @FDelayDay , -- FDelayDay - int
                          @FOnlineSendDate , -- FOnlineSendDate - datetime
                          @FServerNO , -- FServerNO - nvarchar(40)
                          @FIsClaim , -- FIsClaim - bit
                          @FSrcNo , -- FSrcNo - nvarchar(40)
                          @FPreBuyerCodfee , -- FPreBuyerCodfee - decimal
                          @FPreDiscountFee , -- FPreDiscountFee - decimal
                          @FBiller , -- FBiller - int
                          @FPickDate , -- FPickDate - datetime
                          @FIsExport , -- FIsExport - int
                          @FLockMan , -- FLockMan - int
                          @FShippingID , -- FShippingID - int
                          @FIsAssignedExpress , -- FIsAssignedExpress - bit
                          @FBuyerEMail , -- FBuyerEMail - nvarchar(40)
                          @FChkDate, -- FChkDate - datetime
                          @FVoidStatus, -- FVoidStatus - int
                          @FUpLoadStatus ,
                          @FBillDiscountFee,@FEmpID                            
                        )";

            // First statement: refreshes amounts, status, delivery address and a few other fields
            // of the row matched by FSiteOrderID. Second statement: writes FEmpID only where the
            // stored value is below 1, so an employee already assigned is kept.
            strWeb2ERPOrderUpdate = @"
                    UPDATE [IC_Web2ERPOrders]
                      SET  
                           FAmount =@FAmount
                          ,FTransactionStatus=@FTransactionStatus
                          ,FDiscountFee=@FDiscountFee
                          ,FBillDiscountFee=@FBillDiscountFee
                          ,FAppraisalStatus=@FAppraisalStatus              
                          ,FSellerMessage=@FSellerMessage
                          ,FTotalFreight=@FTotalFreight
                          ,FDeliveryProvince=@FDeliveryProvince
                          ,FDeliveryCity=@FDeliveryCity
                          ,FDeliveryDistrict=@FDeliveryDistrict
                          ,FDeliveryAddress=@FDeliveryAddress
                          ,FShippingType=@FShippingType
                          ,FSitePayDate=@FSitePayDate    
                          ,FOrderFlag=@FOrderFlag                            
                     WHERE [FSiteOrderID] = @FSiteOrderID;UPDATE  IC_Web2ERPOrders set FEmpID=@FEmpID where FEmpID<1 and [FSiteOrderID] = @FSiteOrderID; ";
            // BEGIN/END around each branch is needed because the update text holds two statements.
            // Without it, only the first statement would fall under ELSE and the FEmpID update
            // would run on every call.
            strSEOrderIU =
                    "IF NOT EXISTS (SELECT 1 FROM [IC_Web2ERPOrders] WHERE [FSiteOrderID]=@FSiteOrderID) BEGIN {0} END ELSE BEGIN {1} END";
        }
        #endregion
    }
}
