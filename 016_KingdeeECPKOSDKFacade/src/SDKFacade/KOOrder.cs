/*
 * Turns the shop-side order operations (order download, shipment confirmation, waybills, refunds,
 * trade memos and remarks) into SDK request objects and runs each through an AutoRetryClient,
 * passing the shop's SessionKey and AppKey. The IOrderOperator methods cast the IWebShop they
 * receive to KOShop and take its client. The internal helpers and most public wrappers instead
 * build a fresh KOShop with Init(shop, false) on every call. Shipment confirmation picks a route
 * from ShopType and the express company code: a dummy send, an online or offline send whose
 * Trade_no payload is built from MidData queries, or feed file uploads for JZJZ shops. The
 * shipping methods turn failures into responses with ErrCode "0" and the exception message, while
 * the plain wrappers let exceptions reach the caller. Report calls a native HchSafe.dll function,
 * and only for TAOBAO shops on page 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdee.Order100.SDK;
using Kingdee.Order100.SDK.Request;
using Kingdee.Order100.SDK.Response;
using Kingdee.ECP.Model;
using Kingdee.ECP.KException;
using Kingdee.ECP.ILogger;
using Kingdee.ECP.Resources;
using System.Runtime.InteropServices;
using Kingdee.ECP.SQLServerDAL;
using Kingdee.ECP.LogFactory;
using Kingdee.ECP.DataConverterFactory;
using Kingdee.ECP.SDKInterface;
using Kingdee.Order100.SDK.Unit;
using System.Data;
using System.Threading;


namespace Kingdee.ECP.KOSDKFacade
{
    /// <summary>
    /// 
    /// </summary>
    public class KOOrder : IOrderOperator
    {

        private Boolean m_bSetupOnce = false;

        /// <summary>
        /// Native StdCall export taking three byte arrays. Its only caller is Report, which passes
        /// UTF-8 encoded strings and catches any failure, including one raised when the DLL cannot
        /// be loaded.
        /// </summary>
        [DllImport("HchSafe.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern int SyncReportActionV2(byte[] strSessionId, byte[] strAppId, byte[] strAction);

        #region IOrderOperator 成员

        /// <summary>
        /// Builds a TradesSoldGetRequest for the given date type and lets TradesSoldGetCountRequest
        /// fill its fields and paging. The created-time bounds and status are added on top, and the
        /// request is executed once. Any exception, network errors included, is folded into a new
        /// response whose ErrMsg carries the message, so failures come back as data rather than as
        /// throws. Unlike GetWebOrderSummaryList, nothing here retries and Report is never called.
        /// </summary>
        public Object GetWebOrderIdList(TaskInfo task, IWebShop _webshop, DateTime? startTime, DateTime? endTime, string status, int dataType = 1)
        {
            string FunName = "GetWebOrderIdList";
            WebShopInfo shopinfo = _webshop.WebShopInfo;
            // The cast sits outside the try block, so an IWebShop that is not a KOShop throws
            // InvalidCastException straight to the caller instead of coming back as an ErrMsg
            // response.
            KOShop _kokernel = (KOShop)_webshop;
            TradesSoldGetRequest req = null;
            TradesSoldGetResponse rsp = null;
            try
            {
                AutoRetryClient client = _kokernel.GetInstance();
                req = new TradesSoldGetRequest();
                req.DateType = dataType;
                LogProxy.Logger().FunctionBegin(task, shopinfo, FunName + " - " + req.GetApiName(), LogType.BaseType);
                // Leaves only the tid field, turns UseHasNext off and asks for page 1 with page
                // size 1. The optional filters below are then set on that same request object.
                TradesSoldGetCountRequest(ref req, 1, 1);

                // A null bound is not sent at all, and a null or empty status also leaves Status
                // unset. The request therefore narrows only on the values the caller actually
                // supplied.
                if (startTime != null)
                {
                    req.StartCreated = startTime;
                }
                if (endTime != null)
                {
                    req.EndCreated = endTime;
                }
                if (!(string.IsNullOrEmpty(status)))
                {
                    req.Status = status;
                }
                rsp = client.Execute<TradesSoldGetResponse>(req, shopinfo.SessionKey, shopinfo.AppKey);

                LogProxy.Logger().FunctionEnd(task, shopinfo, FunName + " - " + req.GetApiName(), LogType.BaseType);
            }
            catch (Exception e)
            {
                rsp = new TradesSoldGetResponse();
                rsp.ErrMsg = "下载过程出错：" + e.Message;
            }
            return rsp;
        }


        /// <summary>
        /// Fetches one page of full trade data, narrowed by created time, status and, for
        /// CHINAPNR20 shops, a continuation token. Only a WebException causes a retry, done by
        /// calling this method again with retry reduced by one. The default of 3 allows up to four
        /// attempts in all. Any other exception gives a response with ErrMsg set. Report runs once,
        /// on the path that finally returns.
        /// </summary>
        public Object GetWebOrderSummaryList(TaskInfo task, IWebShop _webshop, int pageSize, int pageNo, DateTime? startTime, DateTime? endTime, string status, int retry = 3, int dataType = 1)
        {
            bool bRetry = false;
            string FunName = "GetWebOrderIdList";
            WebShopInfo shopinfo = _webshop.WebShopInfo;
            KOShop _kokernel = (KOShop)_webshop;
            TradesSoldGetRequest req = null;
            TradesSoldGetResponse rsp = null;
            try
            {
                AutoRetryClient client = _kokernel.GetInstance();



                req = new TradesSoldGetRequest();
                //加上自动重试功能 为了解决网络连接异常
                KOUnits.LogOnAutoRetry<TradesSoldGetResponse>(client, _webshop.WebShopInfo, req, task);
                req.DateType = dataType;
                LogProxy.Logger().FunctionBegin(task, shopinfo, FunName + " - " + req.GetApiName(), LogType.BaseType);
                // Switches to the long field list and turns UseHasNext on. A pageSize or pageNo of
                // zero or less leaves paging at the request's own defaults.
                TradesSoldGetPageRequest(ref req, pageSize, pageNo);
                if (startTime != null)
                {
                    req.StartCreated = startTime;
                }
                if (endTime != null)
                {
                    req.EndCreated = endTime;
                }
                if (!(string.IsNullOrEmpty(status)))
                {
                    req.Status = status;
                }
                #region 查询订单目前只在两个以上页的时候才带入每页的 限制条数 已经总记录数，"NextToken帕数来传入到request中" 且只有是20 的时候才传这两个参数
                // Only CHINAPNR20 shops send a continuation token, and it is copied verbatim from
                // task.TaskPara. An empty TaskPara sends no token, which gives the first page of
                // the sequence.
                if (shopinfo.WebShopType == ShopType.CHINAPNR20)
                {
                    if (!(string.IsNullOrEmpty(task.TaskPara)))
                    {
                        req.NextToken = task.TaskPara;
                    }
                }
                #endregion
                // The "D" format writes the enum's numeric value, so a member with value 6 is sent
                // as netshopkind "6".
                req.AddOtherParameter("netshopkind", shopinfo.WebShopType.ToString("D"));
                rsp = client.Execute<TradesSoldGetResponse>(req, shopinfo.SessionKey, shopinfo.AppKey);
                LogProxy.Logger().FunctionEnd(task, shopinfo, FunName + " - " + req.GetApiName(), LogType.BaseType);
            }
            catch (System.Net.WebException)
            {
                // With retry already at 0, a network failure sets bRetry to false and leaves rsp
                // null, so the call chain ends by returning null after Report.
                bRetry = retry > 0;
            }
            catch (Exception e)
            {
                rsp = new TradesSoldGetResponse();
                rsp.ErrMsg = "下载过程出错：" + e.Message;
            }
            if (bRetry)
            {
                // The request is rebuilt from the same arguments with retry lowered by one.
                // Starting at 3, the counts run 3, 2, 1, 0 before a further WebException stops the
                // recursion.
                return GetWebOrderSummaryList(task, _webshop, pageSize, pageNo, startTime, endTime, status, retry - 1, dataType);
            }
            else
            {
                // Reached only on the final, non-retrying call, so Report runs once per call chain
                // however many retries there were.
                Report(_webshop.WebShopInfo, pageNo, task, _webshop.WebShopInfo);
                return rsp;
            }


        }


        /// <summary>
        /// Downloads one trade with a fixed field list through DownTradeByID. Begin and end of the
        /// call are logged. An exception is written to the shop log and the method returns null,
        /// because rsp is never assigned on that path.
        /// </summary>
        public TradeResponse DownLoadTradeByID(TaskInfo task, IWebShop _webshop, string tid)
        {
            string FunName = "DownLoadTradeByID";
            WebShopInfo shopinfo = _webshop.WebShopInfo;
            TradeResponse rsp = null;
            try
            {
                string field = "seller_nick,buyer_nick,title,seller_flag,buyer_flag,type,created,sid,tid,seller_rate,buyer_rate,status,\r\n                                payment,discount_fee,adjust_fee,post_fee,total_fee,pay_time,end_time,modified,consign_time,buyer_obtain_point_fee\r\n                                ,point_fee,real_point_fee,received_payment,commission_fee,pic_path,num_iid,num_iid,num,price,cod_fee,cod_status\r\n                            ,shipping_type,receiver_name,receiver_state,receiver_city,receiver_district,receiver_address,receiver_zip,receiver_mobile,\r\n                            receiver_phone,orders.title,orders.pic_path,orders.price,orders.num,orders.iid,orders.num_iid,orders.sku_id,orders.refund_status,\r\n                            orders.status,orders.oid,orders.total_fee,orders.payment,orders.discount_fee,orders.adjust_fee,orders.sku_properties_name,\r\n                            orders.item_meal_name,orders.buyer_rate,orders.seller_rate,orders.outer_iid,orders.outer_sku_id,orders.refund_id,\r\n                            orders.seller_type,buyer_message,seller_memo,buyer_email,invoice_name,trade_from,iscod,buyer_cod_fee,seller_cod_fee,\r\n                            buyer_paymode,item_meal_id,item_meal_name,order_from,send_id,is_jzservice_order,logistics_company,invoice_no,\r\n                            receiver_country,paymentcurrency,is_sh_ship,shipper,store_code,is_gift,delivery_type";

                LogProxy.Logger().FunctionBegin(task, shopinfo, FunName, LogType.BaseType);

                // DownTradeByID builds its own KOShop from the shop info instead of reusing the
                // passed IWebShop, and it also triggers Report for page 1.
                rsp = DownTradeByID(task, _webshop.WebShopInfo, tid, field);


                LogProxy.Logger().FunctionEnd(task, shopinfo, FunName, LogType.BaseType);
            }
            catch (Exception e)
            {
                LogProxy.Logger().Write(shopinfo, e.Message);
            }
            return rsp;


        }

        /// <summary>
        /// Logging wrapper around DownRptByStartDate. On an exception the message is logged and
        /// null is returned, so callers must check for null.
        /// </summary>
        public GenerateReportResponse DownReportByStartDate(TaskInfo task, IWebShop _webshop, string reportType, string startDate)
        {
            string FunName = "DownReportByStartDate";
            WebShopInfo shopinfo = _webshop.WebShopInfo;
            GenerateReportResponse rsp = null;
            try
            {
                LogProxy.Logger().FunctionBegin(task, shopinfo, FunName, LogType.BaseType);
                rsp = DownRptByStartDate(task, _webshop.WebShopInfo, reportType, startDate);
                LogProxy.Logger().FunctionEnd(task, shopinfo, FunName, LogType.BaseType);
            }
            catch (Exception e)
            {
                LogProxy.Logger().Write(shopinfo, e.Message);
            }
            return rsp;
        }


        /// <summary>
        /// Same wrapper pattern around DownInboundShipmentStatus. statusList and shipmentIdList are
        /// passed on unchanged, and any exception leads to a logged message and a null result.
        /// </summary>
        public ListInboundShipmentResponse DownShipmentStatus(TaskInfo task, IWebShop webshop, string statusList, string shipmentIdList)
        {
            string FunName = "DownShipmentStatus";
            WebShopInfo shopinfo = webshop.WebShopInfo;
            ListInboundShipmentResponse rsp = null;
            try
            {
                LogProxy.Logger().FunctionBegin(task, shopinfo, FunName, LogType.BaseType);
                rsp = DownInboundShipmentStatus(task, webshop.WebShopInfo, statusList, shipmentIdList);
                LogProxy.Logger().FunctionEnd(task, shopinfo, FunName, LogType.BaseType);
            }
            catch (Exception e)
            {
                LogProxy.Logger().Write(shopinfo, e.Message);
            }
            return rsp;
        }

        /// <summary>
        /// Fetches only the buyer message, seller memo and buyer email of one trade, with the
        /// numeric tid turned into a string. Exceptions go to ExceptionProxy.SDKOperationException;
        /// if that call returns normally, the method returns null.
        /// </summary>
        public Object GetWebOrderBuyerInfo(TaskInfo task, IWebShop _webshop, long tid)
        {
            string FunName = "GetWebOrderBuyerInfo";
            WebShopInfo shopinfo = _webshop.WebShopInfo;
            KOShop _kokernel = (KOShop)_webshop;
            TradeRequest req = null;
            TradeResponse rsp = null;
            string field = "buyer_message,seller_memo,buyer_email";
            try
            {
                AutoRetryClient client = _kokernel.GetInstance();
                req = new TradeRequest();
                LogProxy.Logger().FunctionBegin(task, shopinfo, FunName + " - " + req.GetApiName(), LogType.BaseType);
                req.fields = field;
                req.tid = tid.ToString();
                rsp = client.Execute<TradeResponse>(req, shopinfo.SessionKey, shopinfo.AppKey);
                LogProxy.Logger().FunctionEnd(task, shopinfo, FunName + " - " + req.GetApiName(), LogType.BaseType);
            }
            catch (Exception e)
            {
                ExceptionProxy.SDKOperationException(shopinfo, e, FunName);
            }
            return rsp;
        }

        /// <summary>
        /// Confirms a shipment online. TAOBAO2 order ids are mapped first. TAOBAO, ALBB and LINE
        /// shops shipping with company code WXWL take the dummy-send branch and return from it.
        /// Every other combination uses LogisticsOnlineSendRequest. In both routes an exception
        /// becomes a response with ErrCode "0" and the exception text.
        /// </summary>
        public Object UpdateWebOrderStatus(TaskInfo task, IWebShop _webshop, string strOrderID, string strExpressCompanyID, string strExpressNo, bool isSplit, string childOrderIDs)
        {
            string FunName = "UpdateWebOrderStatus";
            WebShopInfo shopinfo = _webshop.WebShopInfo;
            KOShop _kokernel = (KOShop)_webshop;
            KisResponse rsp = null;
            // This mapping runs before any branch, so both the dummy and the online request carry
            // the id returned by TaoBaoDAL.GetSendID.
            if (shopinfo.WebShopType == ShopType.TAOBAO2)
            {
                strOrderID = Kingdee.ECP.SQLServerDAL.TaoBaoDAL.GetSendID(strOrderID);
            }


            if (shopinfo.WebShopType == ShopType.TAOBAO || shopinfo.WebShopType == ShopType.ALBB || shopinfo.WebShopType == ShopType.LINE)  // 站内仓补充抓发货
            {
                // This is an exact, case-sensitive match on the code WXWL. Any other company code,
                // even for these three shop types, falls through to the online send below.
                if (strExpressCompanyID == "WXWL")
                {
                    LogManager.GetLogger().Write("LogisticsDummySendRequest");
                    LogisticsDummySendRequest dummySendReq = null;
                    try
                    {
                        AutoRetryClient client = _kokernel.GetInstance();
                        dummySendReq = new LogisticsDummySendRequest();
                        LogProxy.Logger().FunctionBegin(task, shopinfo, FunName + " - " + dummySendReq.GetApiName(), LogType.BaseType);
                        // SellerIp is filled with the shop's AppKey, not with an address.
                        dummySendReq.SellerIp = shopinfo.AppKey;
                        dummySendReq.Tid = Convert.ToString(strOrderID);

                        // ALBB shops must have both a sender name and a sender phone. The checks
                        // compare only against "", so a null value passes and is copied into the
                        // request. A blank value returns an error response with ErrCode "0" before
                        // any API call is made.
                        if (shopinfo.WebShopType == ShopType.ALBB)
                        {
                            if (shopinfo.sender == "")
                            {
                                if (rsp == null)
                                {
                                    rsp = new LogisticsDummySendResponse();
                                }
                                rsp.ErrCode = "0";
                                rsp.ErrMsg = "发货人为空，请在网店管理中填写发货人信息.";
                                return rsp;
                            }
                            if (shopinfo.senderTelphone == "")
                            {
                                if (rsp == null)
                                {
                                    rsp = new LogisticsDummySendResponse();
                                }
                                rsp.ErrCode = "0";
                                rsp.ErrMsg = "发货人电话为空，请在网店管理中填写发货人信息.";
                                return rsp;
                            }
                            dummySendReq.DeliveryName = shopinfo.sender;
                            dummySendReq.DeliveryPhone = shopinfo.senderTelphone;
                            dummySendReq.SubTid = childOrderIDs;
                        }

                        // rsp is typed KisResponse, so the dummy and online responses share this
                        // variable and the ErrCode and ErrMsg members set in the catch blocks.
                        rsp = client.Execute<LogisticsDummySendResponse>(dummySendReq, shopinfo.SessionKey, shopinfo.AppKey);

                        LogProxy.Logger().FunctionEnd(task, shopinfo, FunName + " - " + dummySendReq.GetApiName(), LogType.BaseType);
                    }
                    catch (Exception e)
                    {
                        // After the exception proxy returns, the method still builds an error
                        // response. Callers therefore look for ErrCode "0" rather than catching
                        // exceptions.
                        ExceptionProxy.SDKOperationException(shopinfo, e, FunName);

                        if (rsp == null)
                        {
                            rsp = new LogisticsDummySendResponse();
                        }
                        rsp.ErrCode = "0";
                        rsp.ErrMsg = e.Message;
                    }
                    return rsp;
                }
            }


            LogisticsOnlineSendRequest onlineSendReq = null;
            try
            {
                AutoRetryClient client = _kokernel.GetInstance();
                onlineSendReq = new LogisticsOnlineSendRequest();
                LogProxy.Logger().FunctionBegin(task, shopinfo, FunName + " - " + onlineSendReq.GetApiName(), LogType.BaseType);
                onlineSendReq.Tid = strOrderID;
                onlineSendReq.CompanyCode = strExpressCompanyID;
                onlineSendReq.OutSid = strExpressNo;
                // Convert.ToInt64 turns true into 1 and false into 0.
                onlineSendReq.IsSplit = Convert.ToInt64(isSplit);
                onlineSendReq.SubTid = childOrderIDs;

                rsp = client.Execute<LogisticsOnlineSendResponse>(onlineSendReq, shopinfo.SessionKey, shopinfo.AppKey);
                LogProxy.Logger().FunctionEnd(task, shopinfo, FunName + " - " + onlineSendReq.GetApiName(), LogType.BaseType);
            }
            catch (Exception e)
            {
                ExceptionProxy.SDKOperationException(shopinfo, e, FunName);
                if (rsp == null)
                {
                    rsp = new LogisticsOnlineSendResponse();
                }
                rsp.ErrCode = "0";
                rsp.ErrMsg = e.Message;
            }


            return rsp;
        }


        /// <summary>
        /// Confirms a shipment offline. WXWL on TAOBAO, ALBB and LINE shops takes the same
        /// dummy-send shortcut as UpdateWebOrderStatus. Other shop types except JZJZ send
        /// LogisticsOfflineSendRequest with a shop-specific Trade_no payload, while JZJZ shops
        /// upload XML feed files instead. Exceptions thrown while building a payload (unknown
        /// carrier, missing carrier phone, no order rows) reach the outer catch and become an
        /// ErrCode "0" response.
        /// </summary>
        public Object UpdateWebOrderOfflineStatus(TaskInfo task, IWebShop _webshop, string strOrderID, string strExpressCompanyID, string strExpressNO, bool isSplit, string childOrderIDs)
        {
            string FunName = "UpdateWebOrderOfflineStatus";
            WebShopInfo shopinfo = _webshop.WebShopInfo;
            KOShop _kokernel = (KOShop)_webshop;
            LogisticsOfflineSendRequest req = null;
            KisResponse rsp = null;
            LogisticsOfflineSendWithUploadFileRequest reqFile = null;

            try
            {
                AutoRetryClient client = _kokernel.GetInstance();
                // TAOBAO2 is not among these three types, so its id mapping further down never
                // affects this dummy-send path.
                if (shopinfo.WebShopType == ShopType.TAOBAO || shopinfo.WebShopType == ShopType.ALBB || shopinfo.WebShopType == ShopType.LINE)  // 站内仓补充抓发货
                {
                    if (strExpressCompanyID == "WXWL")
                    {
                        LogManager.GetLogger().Write("LogisticsDummySendRequest");
                        LogisticsDummySendRequest dummySendReq = null;
                        try
                        {
                            dummySendReq = new LogisticsDummySendRequest();
                            LogProxy.Logger().FunctionBegin(task, shopinfo, FunName + " - " + dummySendReq.GetApiName(), LogType.BaseType);
                            dummySendReq.SellerIp = shopinfo.AppKey;
                            dummySendReq.Tid = Convert.ToString(strOrderID);
                            if (shopinfo.WebShopType == ShopType.ALBB)
                            {
                                if (shopinfo.sender == "")
                                {
                                    if (rsp == null)
                                    {
                                        rsp = new LogisticsDummySendResponse();
                                    }
                                    rsp.ErrCode = "0";
                                    rsp.ErrMsg = "发货人为空，请在网店管理中填写发货人信息.";
                                    return rsp;
                                }
                                if (shopinfo.senderTelphone == "")
                                {
                                    if (rsp == null)
                                    {
                                        rsp = new LogisticsDummySendResponse();
                                    }
                                    rsp.ErrCode = "0";
                                    rsp.ErrMsg = "发货人电话为空，请在网店管理中填写发货人信息.";
                                    return rsp;
                                }
                                dummySendReq.DeliveryName = shopinfo.sender;
                                dummySendReq.DeliveryPhone = shopinfo.senderTelphone;
                                dummySendReq.SubTid = childOrderIDs;
                            }
                            rsp = client.Execute<LogisticsDummySendResponse>(dummySendReq, shopinfo.SessionKey, shopinfo.AppKey);
                            LogProxy.Logger().FunctionEnd(task, shopinfo, FunName + " - " + dummySendReq.GetApiName(), LogType.BaseType);
                        }
                        catch (Exception e)
                        {
                            ExceptionProxy.SDKOperationException(shopinfo, e, FunName);


                            if (rsp == null)
                            {
                                rsp = new LogisticsDummySendResponse();
                            }
                            rsp.ErrCode = "0";
                            rsp.ErrMsg = e.Message;
                        }
                        return rsp;
                    }
                }

                //非 亚马逊抓发货类型传送
                if (shopinfo.WebShopType != ShopType.JZJZ)
                {
                    req = new LogisticsOfflineSendRequest();
                    LogProxy.Logger().FunctionBegin(task, shopinfo, FunName + " - " + req.GetApiName(), LogType.BaseType);
                    //当当网上报发货单号
                    if (shopinfo.WebShopType == ShopType.DD)
                    {
                        req.Trade_no = DangSend(strOrderID, strExpressCompanyID, strExpressNO, isSplit, childOrderIDs);
                    }
                    else if (shopinfo.WebShopType == ShopType.JHJWH) // 唯品会
                    {
                        req.Trade_no = VipSend(strOrderID, strExpressCompanyID, strExpressNO, isSplit, childOrderIDs, shopinfo);
                    }
                    else if (shopinfo.WebShopType == ShopType.TAOBAO2) //小老板
                    {
                        strOrderID = Kingdee.ECP.SQLServerDAL.TaoBaoDAL.GetSendID(strOrderID);
                    }
                    else if (shopinfo.WebShopType == ShopType.MT)     //钱米的店铺
                    {
                        req.Trade_no = Kingdee.ECP.SQLServerDAL.TaoBaoDAL.GetQianMiSendData(strOrderID);
                    }
                    else if (shopinfo.WebShopType == ShopType.ALIYUN_MIA) { //美丽说
                        req.Trade_no = MiaSend(strOrderID,shopinfo);
                    }

                    req.Tid = strOrderID;
                    req.CompanyCode = strExpressCompanyID;
                    req.OutSid = strExpressNO;
                    // Convert.ToInt16 gives 1 for a split shipment and 0 otherwise.
                    req.IsSplit = Convert.ToInt16(isSplit);
                    req.SubTid = childOrderIDs;

                    // For ALBB, the caller's childOrderIDs is replaced with child order ids read
                    // from IC_Web2ERPOrdersEntry, narrowed to childOrderIDs when that value is
                    // non-empty.
                    if (shopinfo.WebShopType == ShopType.ALBB)
                    {
                        req.SubTid = getSuningSubOid(strOrderID, isSplit, childOrderIDs);
                    }
                    rsp = client.Execute<LogisticsOfflineSendResponse>(req, shopinfo.SessionKey, shopinfo.AppKey);
                    LogProxy.Logger().FunctionEnd(task, shopinfo, FunName + " - " + req.GetApiName(), LogType.BaseType);
                }
                //亚马逊 采用提交接口方式发货
                else
                {

                    // The JZJZ path first uploads an OrderFulfillment feed built by
                    // GetFeedContentForAmz, tagged with the feed type set on the next line.
                    reqFile = new LogisticsOfflineSendWithUploadFileRequest();
                    reqFile.FeedType = "_POST_ORDER_FULFILLMENT_DATA_";
                    reqFile.Tid = strOrderID;
                    reqFile.CompanyCode = strExpressCompanyID;
                    reqFile.OutSid = strExpressNO;
                    reqFile.FeedContent = GetFeedContentForAmz(shopinfo, strOrderID, strExpressCompanyID, strExpressNO);

                    rsp = client.Execute<LogisticsOfflineSendResponse>(reqFile, shopinfo.SessionKey, shopinfo.AppKey);
                    // Waits 4000 ms, that is 4 seconds, after the upload. The invoice check below
                    // runs only after this pause.
                    Thread.Sleep(4000);

                    // Counts the ic_trade rows for this trade that have a non-empty FInvoiceName.
                    // The order id is quote-escaped with SqlText before being formatted into the
                    // literal.
                    string SqlCheckInvoice = string.Format(@"select count(1) as CheckInvoice from ic_trade with(nolock) where FTID='{0}'  and isnull(FInvoiceName,'')<>''", SqlText(strOrderID));
                    DataTable dtCheckInvoice = MidData.ExecuteDt(SqlCheckInvoice);


                    // Rows[0] is the single row of the count query. A count above zero sends a
                    // second, InvoiceConfirmation feed, and its response replaces the fulfillment
                    // response in rsp, so the caller sees only the last upload's result.
                    if (System.Convert.ToInt32(System.Data.DataRowExtensions.Field<int>(dtCheckInvoice.Rows[0], "CheckInvoice")) > 0)
                    {
                        reqFile = null;

                        reqFile = new LogisticsOfflineSendWithUploadFileRequest();
                        reqFile.FeedType = "_POST_INVOICE_CONFIRMATION_DATA_";  //提交发票确认数据源
                        reqFile.Tid = strOrderID;
                        reqFile.CompanyCode = strExpressCompanyID;
                        reqFile.OutSid = strExpressNO;
                        reqFile.FeedContent = GetFeedContentInvoiceConfirmationForAmz(shopinfo, strOrderID);

                        rsp = client.Execute<LogisticsOfflineSendResponse>(reqFile, shopinfo.SessionKey, shopinfo.AppKey);
                        Thread.Sleep(4000);
                    }
                    // reqFile is the last request sent here, either the fulfillment or the invoice
                    // feed, so the end log names that one.
                    LogProxy.Logger().FunctionEnd(task, shopinfo, FunName + " - " + reqFile.GetApiName(), LogType.BaseType);
                }
            }
            catch (Exception e)
            {
                ExceptionProxy.SDKOperationException(shopinfo, e, FunName);
                if (rsp == null)
                {
                    rsp = new LogisticsOfflineSendResponse();
                }
                rsp.ErrCode = "0";
                rsp.ErrMsg = e.Message;
            }

            return rsp;
        }

        #region 物流批量发货
        /// <summary>
        /// 物流批量发货
        /// </summary>
        /// <param name="task"></param>
        /// <param name="_webshop"></param>
        /// <param name="data">dictionary自动格式化,规定存放数据的字段 :type,'',tid,company_code,out_sid,cancel_id='',feature='',is_split,seller_ip='',sender_id='',sub_tid,trade_no='',feedtype='',invoiceinfo='',addressshortname=''
        /// </param>
        /// <returns>code:0 or success msg:error message</returns>
        public object LogisticsBatchSendOrders(TaskInfo task, IWebShop _webshop, List<Dictionary<string, string>> data)
        {
            string strMethod = "LogisticsBatchSendOrders";
            WebShopInfo webInfo = _webshop.WebShopInfo;
            KOShop kos = (KOShop)_webshop;
            LogisticsBatchSendRequest req = null;
            LogisticsBatchSendResponse rsp = null;
            try
            {
                // number becomes seq_no. It starts at 1 and grows by one per item, so three items
                // get 1, 2 and 3.
                int number = 1;
                var client = kos.GetInstance();
                req = new LogisticsBatchSendRequest();
                StringBuilder sbContent = new StringBuilder();
                string tid = string.Empty;
                string company_code = string.Empty;
                string out_sid = string.Empty;
                bool is_split = false;
                string subTId = string.Empty;

                LogProxy.Logger().FunctionBegin(task, webInfo, strMethod + "-" + req.GetApiName(), LogType.BaseType);
                sbContent.Append("<LogisticsBatchSend>");
                sbContent.AppendFormat("<Count>{0}</Count>", data.Count);
                // Every dictionary must hold every key read below. A missing key throws
                // KeyNotFoundException, the catch turns it into an error response for the whole
                // batch, and nothing is sent.
                foreach (var item in data)
                {
                    tid = item["tid"];
                    company_code = item["company_code"];
                    out_sid = item["out_sid"];
                    // Only the exact string "1" counts as split, so "true" or "0" both give false.
                    // The XML still receives the raw is_split string, and the bool is used only
                    // for the VipSend call.
                    is_split = string.Compare(item["is_split"], "1") == 0 ? true : false;
                    subTId = item["sub_tid"];
                    sbContent.Append("<LogisticsSend>");
                    sbContent.AppendFormat("<seq_no>{0}</seq_no>", number++);
                    sbContent.AppendFormat("<type>{0}</type>", item["type"]);
                    // TAOBAO2 tids are mapped one by one through TaoBaoDAL.GetSendID, which is one
                    // database lookup per item.
                    if (webInfo.WebShopType == ShopType.TAOBAO2)
                    {
                        sbContent.AppendFormat("<tid>{0}</tid>", Kingdee.ECP.SQLServerDAL.TaoBaoDAL.GetSendID(tid));
                    }
                    else
                    {
                        sbContent.AppendFormat("<tid>{0}</tid>", tid);
                    }
                    sbContent.AppendFormat("<company_code>{0}</company_code>", company_code);
                    sbContent.AppendFormat("<out_sid>{0}</out_sid>", out_sid);
                    sbContent.AppendFormat("<cancel_id>{0}</cancel_id>", item["cancel_id"]);
                    sbContent.AppendFormat("<feature>{0}</feature>", item["feature"]);
                    sbContent.AppendFormat("<is_split>{0}</is_split>", item["is_split"]);
                    sbContent.AppendFormat("<seller_ip>{0}</seller_ip>", item["seller_ip"]);
                    sbContent.AppendFormat("<sender_id>{0}</sender_id>", item["sender_id"]);
                    sbContent.AppendFormat("<sub_tid>{0}</sub_tid>", subTId);
                    // JHJWH items ignore any supplied trade_no and get a JSON payload that VipSend
                    // builds from stored package rows. An exception from VipSend aborts the whole
                    // batch.
                    if (webInfo.WebShopType == ShopType.JHJWH)
                    {
                        sbContent.AppendFormat("<trade_no>{0}</trade_no>", VipSend(tid, company_code, out_sid, is_split, subTId, webInfo));

                    }
                    else
                    {
                        sbContent.AppendFormat("<trade_no>{0}</trade_no>", item["trade_no"]);
                    }
                    sbContent.AppendFormat("<feedtype>{0}</feedtype>", item["feedtype"]);
                    sbContent.AppendFormat("<invoiceinfo>{0}</invoiceinfo>", item["invoiceinfo"]);
                    sbContent.AppendFormat("<addressshortname>{0}</addressshortname>", item["addressshortname"]);
                    sbContent.Append("</LogisticsSend>");
                }
                sbContent.Append("</LogisticsBatchSend>");
                // Content holds the XML envelope built above, with Count equal to data.Count. An
                // empty list gives Count 0 and no LogisticsSend elements. The next lines set json
                // format and a 60000 ms (60 s) timeout through casts that need GetInstance to
                // return a DefaultKisClient.
                req.Content = sbContent.ToString();
                ((DefaultKisClient)client).SetFormat("json");
                ((DefaultKisClient)client).SetTimeout(60000);
                rsp = client.Execute<LogisticsBatchSendResponse>(req, webInfo.SessionKey, webInfo.AppKey);
                LogProxy.Logger().FunctionEnd(task, webInfo, strMethod + "-" + req.GetApiName(), LogType.BaseType);
            }
            catch (Exception e)
            {
                ExceptionProxy.SDKOperationException(webInfo, e, strMethod);
                if (rsp == null)
                {
                    rsp = new LogisticsBatchSendResponse();
                }
                rsp.ErrCode = "0";
                rsp.ErrMsg = e.Message;
            }
            return rsp;
        }


        #endregion

        #endregion

        /// <summary>
        /// 生成亚马逊发货文件
        /// </summary>
        /// <param name="shop"></param>
        /// <param name="orderID"></param>
        /// <param name="expressCompanyID"></param>
        /// <param name="expressNo"></param>
        /// <returns></returns>
        private FileItem GetFeedContentForAmz(WebShopInfo shop, string orderID, string expressCompanyID, string expressNo)
        {
            FileItem fileItem = null;
            StringBuilder sb = new StringBuilder();
            // The envelope holds one message, MessageID 1, for one order, so each shipment
            // produces its own feed file.
            sb.AppendLine(@"<?xml version=""1.0"" encoding=""UTF-8""?>");
            sb.AppendLine(@"<AmazonEnvelope xsi:noNamespaceSchemaLocation=""amzn-envelope.xsd"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"">");
            sb.AppendLine(@"<Header>");
            sb.AppendLine(@"<DocumentVersion>1.01</DocumentVersion>");
            // MerchantIdentifier is taken from SellerAccount. AppendFormat adds no line break,
            // which is why a bare AppendLine follows it.
            sb.AppendFormat(@"<MerchantIdentifier>{0}</MerchantIdentifier>", shop.SellerAccount);
            sb.AppendLine();
            sb.AppendLine(@"</Header>");
            sb.AppendLine(@"<MessageType>OrderFulfillment</MessageType>");
            sb.AppendLine(@"<Message>");
            sb.AppendLine(@"<MessageID>1</MessageID>");
            sb.AppendLine(@"<OrderFulfillment>");
            sb.AppendFormat(@"<AmazonOrderID>{0}</AmazonOrderID>", orderID);
            sb.AppendLine();
            // The fulfillment date is the current UTC time minus five minutes in ISO form. For
            // example, a UTC clock reading 14:00:00 gives a value ending in T13:55:00Z.
            sb.AppendFormat(@"<FulfillmentDate>{0}</FulfillmentDate>", DateTime.UtcNow.AddMinutes(-5).ToString("yyyy-MM-dd'T'HH:mm:ss'Z'"));
            sb.AppendLine();
            sb.AppendLine(@"<FulfillmentData>");
            // The express company id is sent unchanged as CarrierName, and ShippingMethod is
            // always Standard.
            sb.AppendFormat(@"<CarrierName>{0}</CarrierName>", expressCompanyID);
            sb.AppendLine();
            sb.AppendLine(@"<ShippingMethod>Standard</ShippingMethod>");
            sb.AppendFormat(@"<ShipperTrackingNumber>{0}</ShipperTrackingNumber>", expressNo);
            sb.AppendLine();
            sb.AppendLine(@"</FulfillmentData>");
            sb.AppendLine(@"</OrderFulfillment>");
            sb.AppendLine(@"</Message>");
            sb.AppendLine("</AmazonEnvelope>");
            // Encodes to UTF-8, matching the encoding declared in the XML header. The file name is
            // "Feed", then the local DateTime.Now tick count, then ".xml".
            byte[] fileContent = Encoding.UTF8.GetBytes(sb.ToString());
            fileItem = new FileItem(string.Format("Feed{0}.xml", DateTime.Now.Ticks), fileContent);
            return fileItem;
        }

        /// <summary>
        /// 亚马逊生成发票数据
        /// </summary>
        /// <param name="shop"></param>
        /// <param name="orderID"></param>
        /// <returns></returns>
        private FileItem GetFeedContentInvoiceConfirmationForAmz(WebShopInfo shop, string orderID)
        {
            FileItem fileItem = null;
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(@"<?xml version=""1.0"" encoding=""UTF-8""?>");
            sb.AppendLine(@"<AmazonEnvelope xsi:noNamespaceSchemaLocation=""amzn-envelope.xsd"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"">");
            sb.AppendLine(@"<Header>");
            sb.AppendLine(@"<DocumentVersion>1.01</DocumentVersion>");
            sb.AppendFormat(@"<MerchantIdentifier>{0}</MerchantIdentifier>", shop.SellerAccount);  //缺少MerchantIdentifier错误提示   FeedProcessingStatus	STRING	FATAL

            sb.AppendLine();
            sb.AppendLine(@"</Header>");
            sb.AppendLine(@"<MessageType>InvoiceConfirmation</MessageType>");
            sb.AppendLine(@"<Message>");
            sb.AppendLine(@"<MessageID>1</MessageID>");
            sb.AppendLine(@"<InvoiceConfirmation>");
            sb.AppendFormat(@"<AmazonOrderID>{0}</AmazonOrderID>", orderID);
            sb.AppendLine();
            // Uses the same UTC-minus-five-minutes timestamp format as the fulfillment feed.
            sb.AppendFormat(@"<InvoiceSentDate>{0}</InvoiceSentDate>", DateTime.UtcNow.AddMinutes(-5).ToString("yyyy-MM-dd'T'HH:mm:ss'Z'")); //使用UTC时间
            sb.AppendLine();
            // Writes one Item for each ic_weborder row of the trade: FOID becomes the item code,
            // and fnum, converted to int in SQL, becomes the confirmed quantity. A trade with no
            // rows yields an InvoiceConfirmation that holds no items.
            string sqlExItems = "select FOID as fchildorderid,convert(int,fnum) as FQuantity  from ic_weborder where FTradeID='" + SqlText(orderID) + "'";
            DataTable dtItems = MidData.ExecuteDt(sqlExItems);
            foreach (DataRow row in dtItems.Rows)
            {
                sb.AppendLine(@"<Item>");
                sb.AppendFormat(@"<AmazonOrderItemCode>{0}</AmazonOrderItemCode>", DataRowExtensions.Field<string>(row, "fchildorderid"));
                sb.AppendLine();
                // Field<int> throws InvalidCastException when FQuantity is NULL. Field<string>
                // returns null for a NULL FOID, which gives an empty item-code element.
                sb.AppendFormat(@"<QuantityConfirmed>{0}</QuantityConfirmed>", DataRowExtensions.Field<int>(row, "FQuantity"));
                sb.AppendLine(@"</Item>");
            }
            sb.AppendLine(@"</InvoiceConfirmation>");
            sb.AppendLine(@"</Message>");
            sb.AppendLine(
                "</AmazonEnvelope>");
            byte[] fileContent = Encoding.UTF8.GetBytes(sb.ToString());
            fileItem = new FileItem(string.Format("Feed{0}.xml", DateTime.Now.Ticks), fileContent);
            return fileItem;
        }

        /// <summary>
        /// 获取某些网店在发货时候所需的单据
        /// </summary>
        /// <param name="strOrderID"></param>
        /// <param name="isSplit"></param>
        /// <param name="childOrderIDs"></param>
        /// <returns></returns>
        private string getSuningSubOid(string strOrderID, bool isSplit, string childOrderIDs)
        {
            // Reads the child order ids stored for the site order. A non-empty childOrderIDs must
            // equal one FChildOrderID as a whole string. The ids are joined with commas, so rows
            // A1 and A2 give "A1,A2", and no rows give an empty string.
            string sqlChild = "select FChildOrderID from IC_Web2ERPOrdersEntry where FSiteOrderID ='" + SqlText(strOrderID) + "'";
            if (!string.IsNullOrEmpty(childOrderIDs))
            {
                sqlChild = sqlChild + " and FChildOrderID='" + SqlText(childOrderIDs) + "'";
            }

            DataTable dtCh = MidData.ExecuteDt(sqlChild);
            List<string> liOids = new List<string>();
            foreach (DataRow row in dtCh.Rows)
            {
                liOids.Add(row[0].ToString());
            }
            return string.Join(",", liOids);
        }




        #region 私有方法
        /// <summary>
        /// Builds a JSON array holding one order object. Consecutive entry rows that share an
        /// FLogisticsOrder form one package, each with a product list and a transport_no. The
        /// method throws when no carrier name is found or the order has no entry rows, and
        /// UpdateWebOrderOfflineStatus and LogisticsBatchSendOrders catch both cases.
        /// </summary>
        private string VipSend(string strOrderID, string strExpressCompanyID, string strExpressNO, bool isSplit, string childOrderIDs, WebShopInfo shopInfo)
        {
            //获取物流公司全名
            object expressCompanyIDName = MidData.ExecuteScalar(string.Format(@"select FName from IC_Logistics where FNumber='{0}' and FWebShopType=6 union select FName from IC_Logistics where FNumber='{0}' and FWebShopType=1", SqlText(strExpressCompanyID)));
            // The carrier-name lookup above matches FNumber against two fixed FWebShopType values.
            // A missing row and a NULL name both stop the shipment here.
            if (expressCompanyIDName == DBNull.Value || expressCompanyIDName == null)
            {
                throw new Exception("找不唯品会物流公司名称！");
            }

            // The rows are sorted by FLogisticsOrder, which lets the loop treat each change of
            // tracking number as the start of a new package.
            string sql = string.Format(
@"select t1.FLogisticsOrder,t0.FNumID,t0.FQuantity,t0.fskuid,t0.FPackagedGoods from IC_Web2ERPOrdersEntry t0
                                              left join IC_Web2ERPOrders t1 on t1.FID = t0.FID 
                                              where t0.FSiteOrderID = '{0}'
                                              order by t1.FLogisticsOrder", SqlText(strOrderID));
            DataTable dt = MidData.ExecuteDt(sql);

            StringBuilder sb = new StringBuilder();
            // package_type is "2" for a split shipment and "1" otherwise.
            sb.AppendFormat(@"[ {{""order_id"":""{0}"",""carrier_code"":""{1}"",""carrier_name"":""{2}"",""package_type"":""{3}"" ,""packages"":[ ", strOrderID, strExpressCompanyID, expressCompanyIDName.ToString(), isSplit ? "2" : "1");

            sb.AppendFormat(@"{{""package_product_list"":[", new object[] { });
            // The strExpressNO argument is overwritten here, so tracking numbers come only from
            // the stored rows, starting with the first one. With no rows, Rows[0] throws.
            strExpressNO = dt.Rows[0]["FLogisticsOrder"].ToString().Trim();
            // parenter keeps the last nonzero FPackagedGoods emitted in the current package, so
            // consecutive rows sharing that value add one product only. Example: rows (S1, pack 0,
            // qty 2), (S2, pack 5), (S3, pack 5) emit S1 with amount 2 and S2 with its IC_WEBOrder
            // FNum; S3 is skipped.
            int parenter = 0;
            foreach (DataRow item in dt.Rows)
            {
                if (item["FLogisticsOrder"].ToString().Trim() == strExpressNO)
                {
                    // int.Parse throws when FPackagedGoods is NULL, since DBNull renders as an
                    // empty string, and likewise for any non-integer text.
                    int packnum = int.Parse(item["FPackagedGoods"].ToString());
                    if (packnum != 0 && packnum != parenter)
                    {
                        string sql1 = string.Format(@"select FNum from IC_WEBOrder where FTradeID = '{0}' and FSkuID = '{1}'", SqlText(strOrderID), SqlText(item["fskuid"].ToString()));
                        object num = MidData.ExecuteScalar(sql1);
                        int amount = 1;
                        // When IC_WEBOrder has no matching FNum row, the amount stays 1. A NULL
                        // FNum would make int.Parse throw.
                        if (num != null) { amount = int.Parse(num.ToString()); }
                        sb.AppendFormat(@"{{""barcode"":""{0}"",""amount"":""{1}""}},", item["fskuid"].ToString(), amount);
                        parenter = packnum;
                    }
                    else if (packnum == 0)
                    {
                        sb.AppendFormat(@"{{""barcode"":""{0}"",""amount"":""{1}""}},", item["fskuid"].ToString(), Convert.ToInt32(item["FQuantity"]).ToString());
                    }
                }
                else
                {
                    // On a new tracking number, the trailing comma is dropped, the product list is
                    // closed, the previous package's transport_no is added, and the next package
                    // is opened. parenter is reset so the first bundle row of the new package is
                    // always emitted.
                    sb.Remove(sb.Length - 1, 1);
                    sb.Append("],");
                    sb.AppendFormat(@"""transport_no"":""{0}""", strExpressNO);
                    sb.Append(@"},");
                    strExpressNO = item["FLogisticsOrder"].ToString().Trim();
                    parenter = 0;
                    sb.AppendFormat(@"{{""package_product_list"":[", new object[] { });
                    int packnum = int.Parse(item["FPackagedGoods"].ToString());
                    if (packnum != 0 && packnum != parenter)
                    {
                        string sql1 = string.Format(@"select FNum from IC_WEBOrder where FTradeID = '{0}' and FSkuID = '{1}'", SqlText(strOrderID), SqlText(item["fskuid"].ToString()));
                        object num = MidData.ExecuteScalar(sql1);
                        int amount = 1;
                        if (num != null) { amount = int.Parse(num.ToString()); }
                        sb.AppendFormat(@"{{""barcode"":""{0}"",""amount"":""{1}""}},", item["fskuid"].ToString(), amount);
                        parenter = packnum;
                    }
                    else if (packnum == 0)
                    {
                        sb.AppendFormat(@"{{""barcode"":""{0}"",""amount"":""{1}""}},", item["fskuid"].ToString(), Convert.ToInt32(item["FQuantity"]).ToString());
                    }
                }
            }
            // Closes the last package and the array. Removing the trailing comma works because the
            // first row of every package always emits a product. The output looks like [
            // {"order_id":..,"packages":[ {"package_product_list":[..],"transport_no":"T1"},..
            // ]}].
            sb.Remove(sb.Length - 1, 1);
            sb.Append("],");
            sb.AppendFormat(@"""transport_no"":""{0}""", strExpressNO);
            sb.Append(@"}]}] ");
            LogProxy.Logger().Write(sb.ToString());
            return sb.ToString();

        }

        /// <summary>
        /// Builds the XML payload from the order's IC_WEBOrder lines. When childOrderIDs is
        /// non-empty, the lines are narrowed to the single FOID equal to it.
        /// </summary>
        private string DangSend(string strOrderID, string strExpressCompanyID, string strExpressNO, bool isSplit, string childOrderIDs)
        {
            string sql = "select FNumIID,CONVERT (int,fnum) as fquantity,FOID as FchildOrderid,fskuid from IC_WEBOrder where FTradeID='" + SqlText(strOrderID) + "'";
            if (!string.IsNullOrEmpty(childOrderIDs))
            {
                sql = sql + " and FOID='" + SqlText(childOrderIDs) + "'";
            }
            DataTable dt = MidData.ExecuteDt(sql);

            DataTable logisticsTable = MidData.ExecuteDt("select FName,FContactPhone from IC_Logistics where FNumber='" + SqlText(strExpressCompanyID) + "'");
            // An unknown carrier or an empty carrier phone throws. The offline-send catch turns
            // the message into the error response.
            if (logisticsTable.Rows.Count < 1)
            {
                throw new Exception("找不到物流公司");
            }

            if (string.IsNullOrEmpty(Convert.ToString(logisticsTable.Rows[0][1])))
            {
                throw new Exception("物流公司电话号码不能为空，请在物流公司中添加电话号码");
            }

            StringBuilder sb = new StringBuilder();
            sb.Append(@"<?xml version=""1.0"" encoding=""GBK""?> ");
            sb.AppendLine("<request><functionID>dangdang.order.goods.send</functionID>");
            // Uses local time in yyyy-MM-dd HH:mm:ss form, unlike the UTC timestamps in the feed
            // files.
            sb.AppendFormat("<time>{0}</time>", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            sb.Append(@"<OrdersList><OrderInfo>");
            sb.AppendFormat("<orderID>{0}</orderID>", strOrderID);
            sb.AppendFormat("<logisticsName>{0}</logisticsName>", logisticsTable.Rows[0][0].ToString());
            sb.AppendFormat("<logisticsTel>{0}</logisticsTel>", logisticsTable.Rows[0][1].ToString());
            sb.AppendFormat("<logisticsOrderID>{0}</logisticsOrderID>", strExpressNO);
            sb.Append(@"<SendGoodsList>");
            foreach (DataRow row in dt.Rows)
            {
                sb.Append(@"<ItemInfo>");
                // A line whose fskuid is "0" falls back to FNumIID (column 0) as the item id. Any
                // other line sends its sku id.
                if (row["fskuid"].ToString() == "0")
                {
                    sb.AppendFormat("<itemID>{0}</itemID>", row[0].ToString());
                }
                else
                {
                    sb.AppendFormat("<itemID>{0}</itemID>", row["fskuid"].ToString());
                }

                // Strips a trailing run of zeros after the decimal point, so "2.00" becomes "2".
                // Since fquantity is already cast to int in SQL, "2" passes through unchanged.
                // Column 2 is the child order id.
                sb.AppendFormat("<sendGoodsCount>{0}</sendGoodsCount>", System.Text.RegularExpressions.Regex.Replace(row[1].ToString(), @"\.0+$", ""));
                sb.AppendFormat("<productItemId>{0}</productItemId>", row[2].ToString());
                sb.Append(@"</ItemInfo>");
            }
            sb.Append("</SendGoodsList>");
            sb.Append(@"</OrderInfo></OrdersList></request>");
            return sb.ToString();
        }




        /// <summary>
        /// Joins the FNumID of each entry row whose parent order matches the shop type's numeric
        /// value and the site order id, for example "101,102". No rows give an empty string.
        /// </summary>
        private string MiaSend(string strOrderID, WebShopInfo shopInfo) {
            string sql = string.Format("select ta.FNumID from IC_Web2ERPOrdersEntry ta where exists (select tb.FID from IC_Web2ERPOrders tb where FWebShopType='{0}' and FSiteOrderID='{1}' and ta.FID=tb.FID)", (int)shopInfo.WebShopType, SqlText(strOrderID));
            DataTable dt = MidData.ExecuteDt(sql);
            StringBuilder sb = new StringBuilder();

            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    sb.Append(row["FNumID"].ToString()).Append(",");
                }
                // Drops the comma that the loop appended after the last id.
                sb.Remove(sb.Length - 1, 1);
                return sb.ToString();
            }

            return sb.ToString();
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal; for example,
        /// O'Neil becomes O''Neil. A null value stays null, which concatenation and string.Format
        /// render as empty text.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        #endregion

        #region 供单据状态上传交验使用
        /// <summary>
        /// Fetches only consign_time and status through DownTradeByID with no task, then logs the
        /// status. It returns true when the status lacks SELLER_SEND_GOODS and false when it
        /// contains it. There is no catch, so a failed fetch throws to the caller.
        /// </summary>
        public Boolean CheckOrderStatusIssendOut(WebShopInfo _webshop, string tid)
        {
            TradeResponse rsp = DownTradeByID(null, _webshop, tid, "consign_time,status");


            LogProxy.Logger().FlowRecord(_webshop, RecordType.NormalType, tid.ToString(), string.Format("检查订单[{0}]状态：{1}", tid, rsp.tradeReturn.Status));
            if (!rsp.tradeReturn.Status.Contains("SELLER_SEND_GOODS"))
            {
                return true;
            }
            return false;

        }
        #endregion
        #region 内部调用接口
        /// <summary>
        /// 通过订单号获取订单
        /// </summary>
        /// <param name="task"></param>
        /// <param name="webShop"></param>
        /// <param name="tid"></param>
        /// <param name="fields"></param>
        /// <returns></returns>
        private TradeResponse DownTradeByID(TaskInfo task, WebShopInfo webShop, string tid, string fields)
        {
            TradeRequest req = new TradeRequest();
            req.fields = fields;
            req.tid = tid;
            // A fresh KOShop is initialised with false on every call instead of reusing the
            // caller's shop object. The helpers and most public wrappers below follow the same
            // pattern.
            KOShop kos = new KOShop();
            kos.Init(webShop, false);

            AutoRetryClient client = kos.GetInstance();
            KOUnits.LogOnAutoRetry<TradeResponse>(client, webShop, req, task);
            // Report runs before Execute with page 1, so each single-trade download for a TAOBAO
            // shop triggers the native report. There is no catch here, so exceptions reach the
            // caller.
            Report(webShop, 1, task, webShop);
            TradeResponse rsp = client.Execute<TradeResponse>(req, webShop.SessionKey, webShop.AppKey);
            return rsp;
        }

        private GenerateReportResponse DownRptByStartDate(TaskInfo task, WebShopInfo webShop, string reportType, string startdate)
        {
            GenerateReportRequest req = new GenerateReportRequest();
            req.reporttype = reportType;
            req.startdate = startdate;
            // The report request carries the shop type under the parameter name netshopkindrpt,
            // while order and shipment queries use netshopkind.
            req.AddOtherParameter("netshopkindrpt", webShop.WebShopType.ToString("D"));
            KOShop kos = new KOShop();
            kos.Init(webShop, false);
            AutoRetryClient client = kos.GetInstance();
            KOUnits.LogOnAutoRetry<GenerateReportResponse>(client, webShop, req, task);
            GenerateReportResponse rsp = client.Execute<GenerateReportResponse>(req, webShop.SessionKey, webShop.AppKey);
            return rsp;
        }

        private ListInboundShipmentResponse DownInboundShipmentStatus(TaskInfo task, WebShopInfo webShop, string statusList, string shipmentIdList)
        {
            ListInboundShipmentRequest req = new ListInboundShipmentRequest();
            req.ShipmentStatusList = statusList;
            req.ShipmentIdList = shipmentIdList;
            req.AddOtherParameter("netshopkind", webShop.WebShopType.ToString("D"));
            KOShop kos = new KOShop();
            kos.Init(webShop, false);
            AutoRetryClient client = kos.GetInstance();
            KOUnits.LogOnAutoRetry<ListInboundShipmentResponse>(client, webShop, req, task);
            ListInboundShipmentResponse rsp = client.Execute<ListInboundShipmentResponse>(req, webShop.SessionKey, webShop.AppKey);
            return rsp;
        }

        /// <summary>
        /// Builds the request from the three strings and executes it on a fresh client. There is no
        /// catch, so exceptions go to the caller, as in the other waybill wrappers below.
        /// </summary>
        public WaybillGetResponse WaybillGet(WebShopInfo m_WebShopInfo, string trade_order_info_cols, string cp_code, string shipping_address)
        {
            WaybillGetRequest request = new WaybillGetRequest();
            request.trade_order_info_cols = trade_order_info_cols;
            request.cp_code = cp_code;
            request.shipping_address = shipping_address;
            KOShop kos = new KOShop();
            kos.Init(m_WebShopInfo, false);
            AutoRetryClient client = kos.GetInstance();
            WaybillGetResponse response = client.Execute<WaybillGetResponse>(request, m_WebShopInfo.SessionKey, m_WebShopInfo.AppKey);
            return response;
        }

        /// <summary>
        /// preNum and customerCode are passed on unchanged. The response type is fixed by the
        /// generic argument of Execute.
        /// </summary>
        public EtmsWayBillCodeGetResponse EtmsWayBillCodeGet(WebShopInfo m_WebShopInfo, string preNum, string customerCode)
        {
            EtmsWayBillCodeGetRequest request = new EtmsWayBillCodeGetRequest();
            request.preNum = preNum;
            request.customerCode = customerCode;
            KOShop kos = new KOShop();
            kos.Init(m_WebShopInfo, false);
            AutoRetryClient client = kos.GetInstance();
            EtmsWayBillCodeGetResponse response = client.Execute<EtmsWayBillCodeGetResponse>(request, m_WebShopInfo.SessionKey, m_WebShopInfo.AppKey);
            return response;
        }

        /// <summary>
        /// Executes a request the caller has already built. The caller sets every field; this
        /// method only supplies a client and the shop credentials.
        /// </summary>
        public EtmsRangeCheckResponse EtmsRangeCheckGetCode(WebShopInfo m_WebShopInfo, EtmsRangeCheckRequest req)
        {
            KOShop kos = new KOShop();
            kos.Init(m_WebShopInfo, false);
            AutoRetryClient client = kos.GetInstance();
            EtmsRangeCheckResponse response = client.Execute<EtmsRangeCheckResponse>(req, m_WebShopInfo.SessionKey, m_WebShopInfo.AppKey);
            return response;
        }

        public EtmsBuyOrderPrintDataGetResponse EtmsBuyOrderPrintDataGet(WebShopInfo m_WebShopInfo, string orderId)
        {
            EtmsBuyOrderPrintDataGetRequest request = new EtmsBuyOrderPrintDataGetRequest();
            request.order_id = orderId;
            KOShop kos = new KOShop();
            kos.Init(m_WebShopInfo, false);
            AutoRetryClient client = kos.GetInstance();
            EtmsBuyOrderPrintDataGetResponse response = client.Execute<EtmsBuyOrderPrintDataGetResponse>(request, m_WebShopInfo.SessionKey, m_WebShopInfo.AppKey);
            return response;
        }

        public EtmsWayBillSendResponse EtmswaybillSend(WebShopInfo m_WebShopInfo, EtmsWayBillSendRequest req)
        {
            KOShop kos = new KOShop();
            kos.Init(m_WebShopInfo, false);
            AutoRetryClient client = kos.GetInstance();
            EtmsWayBillSendResponse response = client.Execute<EtmsWayBillSendResponse>(req, m_WebShopInfo.SessionKey, m_WebShopInfo.AppKey);
            return response;
        }

        public WaybillUpdateResponse WaybillUpdate(WebShopInfo m_WebShopInfo, string trade_order_info, string cp_code)
        {
            WaybillUpdateRequest request = new WaybillUpdateRequest();
            request.trade_order_info = trade_order_info;
            request.cp_code = cp_code;
            KOShop kos = new KOShop();
            kos.Init(m_WebShopInfo, false);
            AutoRetryClient client = kos.GetInstance();
            WaybillUpdateResponse response = client.Execute<WaybillUpdateResponse>(request, m_WebShopInfo.SessionKey, m_WebShopInfo.AppKey);
            return response;
        }

        public WaybillSearchResponse WaybillSearch(WebShopInfo m_WebShopInfo, string cp_code)
        {
            WaybillSearchRequest request = new WaybillSearchRequest();
            request.cp_code = cp_code;
            KOShop kos = new KOShop();
            kos.Init(m_WebShopInfo, false);
            AutoRetryClient client = kos.GetInstance();
            WaybillSearchResponse response = client.Execute<WaybillSearchResponse>(request, m_WebShopInfo.SessionKey, m_WebShopInfo.AppKey);
            return response;
        }

        public LogisticsAddressReachableResponse LogisticsAddressReachable(WebShopInfo m_WebShopInfo, string partner_ids, string area_code, string address, string source_area_code)
        {
            LogisticsAddressReachableRequest request = new LogisticsAddressReachableRequest();
            request.partner_ids = partner_ids;
            request.area_code = area_code;
            // service_type is fixed at 88 for every call. Only the other four values come from the
            // caller.
            request.service_type = 88;
            request.address = address;
            request.source_area_code = source_area_code;
            KOShop kos = new KOShop();
            kos.Init(m_WebShopInfo, false);
            AutoRetryClient client = kos.GetInstance();
            LogisticsAddressReachableResponse response = client.Execute<LogisticsAddressReachableResponse>(request, m_WebShopInfo.SessionKey, m_WebShopInfo.AppKey);
            return response;
        }

        /// <summary>
        /// Switches the client to json before executing, as NewWaybillPrint does. The other waybill
        /// wrappers keep the client's default format.
        /// </summary>
        public TaobaoWlbWaybillIGetResponse NewWaybillGet(WebShopInfo m_WebShopInfo, string waybill_apply_new_request)
        {
            TaobaoWlbwaybillIGetRequest request = new TaobaoWlbwaybillIGetRequest();
            request.waybill_apply_new_request = waybill_apply_new_request;
            KOShop kos = new KOShop();
            kos.Init(m_WebShopInfo, false);
            AutoRetryClient client = kos.GetInstance();
            client.SetFormat("json");
            TaobaoWlbWaybillIGetResponse response = client.Execute<TaobaoWlbWaybillIGetResponse>(request, m_WebShopInfo.SessionKey, m_WebShopInfo.AppKey);
            return response;
        }

        public TaobaoWlbWaybillICancelResponse NewWaybillCancel(WebShopInfo m_WebShopInfo, string waybill_apply_cancel_request)
        {
            TaobaoWlbwaybillICancelRequest request = new TaobaoWlbwaybillICancelRequest();
            request.waybill_apply_cancel_request = waybill_apply_cancel_request;
            KOShop kos = new KOShop();
            kos.Init(m_WebShopInfo, false);
            AutoRetryClient client = kos.GetInstance();
            TaobaoWlbWaybillICancelResponse response = client.Execute<TaobaoWlbWaybillICancelResponse>(request, m_WebShopInfo.SessionKey, m_WebShopInfo.AppKey);
            return response;
        }

        public TaobaoWlbWaybillIPrintResponse NewWaybillPrint(WebShopInfo m_WebShopInfo, string waybill_apply_print_check_request)
        {
            TaobaoWlbWaybillIPrintRequest request = new TaobaoWlbWaybillIPrintRequest();
            request.waybill_apply_print_check_request = waybill_apply_print_check_request;
            KOShop kos = new KOShop();
            kos.Init(m_WebShopInfo, false);
            AutoRetryClient client = kos.GetInstance();
            client.SetFormat("json");
            TaobaoWlbWaybillIPrintResponse response = client.Execute<TaobaoWlbWaybillIPrintResponse>(request, m_WebShopInfo.SessionKey, m_WebShopInfo.AppKey);
            return response;
        }

        public TaobaoWlbWaybillIQuerydetailResponse NewWaybillQuerydetail(WebShopInfo m_WebShopInfo, string waybill_detail_query_request)
        {
            TaobaoWlbWaybillIQuerydetailRequest request = new TaobaoWlbWaybillIQuerydetailRequest();
            request.waybill_detail_query_request = waybill_detail_query_request;
            KOShop kos = new KOShop();
            kos.Init(m_WebShopInfo, false);
            AutoRetryClient client = kos.GetInstance();
            TaobaoWlbWaybillIQuerydetailResponse response = client.Execute<TaobaoWlbWaybillIQuerydetailResponse>(request, m_WebShopInfo.SessionKey, m_WebShopInfo.AppKey);
            return response;
        }

        public TaobaoWlbWayBillIFullupdateResponse NewWaybillFullupdate(WebShopInfo m_WebShopInfo, string waybill_apply_full_update_request)
        {
            TaobaoWlbwaybillIFullupdateRequest request = new TaobaoWlbwaybillIFullupdateRequest();
            request.waybill_apply_full_update_request = waybill_apply_full_update_request;
            KOShop kos = new KOShop();
            kos.Init(m_WebShopInfo, false);
            AutoRetryClient client = kos.GetInstance();
            TaobaoWlbWayBillIFullupdateResponse response = client.Execute<TaobaoWlbWayBillIFullupdateResponse>(request, m_WebShopInfo.SessionKey, m_WebShopInfo.AppKey);
            return response;
        }

        public TaobaoWlbWaybillIProductResponse NewWaybillProduct(WebShopInfo m_WebShopInfo, string waybill_product_type_request)
        {
            TaobaoWlbWaybillIProductRequest request = new TaobaoWlbWaybillIProductRequest();
            request.waybill_product_type_request = waybill_product_type_request;
            KOShop kos = new KOShop();
            kos.Init(m_WebShopInfo, false);
            AutoRetryClient client = kos.GetInstance();
            TaobaoWlbWaybillIProductResponse response = client.Execute<TaobaoWlbWaybillIProductResponse>(request, m_WebShopInfo.SessionKey, m_WebShopInfo.AppKey);
            return response;
        }

        public TaobaoWlbWaybillISearchResponse NewWaybillSearch(WebShopInfo m_WebShopInfo, string waybill_apply_request)
        {
            TaobaoWlbWaybillISearchRequest request = new TaobaoWlbWaybillISearchRequest();
            request.waybill_apply_request = waybill_apply_request;
            KOShop kos = new KOShop();
            kos.Init(m_WebShopInfo, false);
            AutoRetryClient client = kos.GetInstance();
            TaobaoWlbWaybillISearchResponse response = client.Execute<TaobaoWlbWaybillISearchResponse>(request, m_WebShopInfo.SessionKey, m_WebShopInfo.AppKey);
            return response;
        }

        /// <summary>
        /// sflag, momo and siteid become the request's flag, memo and tid. The reply is parsed as a
        /// TradeResponse.
        /// </summary>
        public TradeResponse UpdateTradeMomo(WebShopInfo m_WebShopInfo, string momo, string siteid, string sflag)
        {
            TradeMemoUpdateRequest request = new TradeMemoUpdateRequest();
            request.flag = sflag;
            request.memo = momo;
            request.tid = siteid;
            KOShop kos = new KOShop();
            kos.Init(m_WebShopInfo, false);
            AutoRetryClient client = kos.GetInstance();
            TradeResponse response = client.Execute<TradeResponse>(request, m_WebShopInfo.SessionKey, m_WebShopInfo.AppKey);
            return response;
        }


        /// <summary>
        /// Gets one page of trades by modification time rather than creation time. Nothing is
        /// caught or retried. Report runs before Execute, so page 1 of a TAOBAO shop triggers the
        /// native report.
        /// </summary>
        public TradesSoldIncrementGetResponse GetSoldIncrement(TaskInfo task, IWebShop _webshop, int pageSize, int pageNo, DateTime? startTime, DateTime? endTime, string status, bool useHasNext)
        {
            TradesSoldIncrementGetRequest req = new TradesSoldIncrementGetRequest();
            //遇到API服务不支持,故使用参数传入
            req.UseHasNext = useHasNext;
            req.StartModified = startTime;
            req.EndModified = endTime;
            req.PageSize = pageSize;
            req.PageNo = pageNo;
            req.Status = status;
            #region 查询订单目前只在两个以上页的时候才带入每页的 限制条数 已经总记录数，"NextToken帕数来传入到request中" 且只有是20 的时候才传这两个参数
            if (_webshop.WebShopType == ShopType.CHINAPNR20)
            {
                if (!(string.IsNullOrEmpty(task.TaskPara)))
                {
                    req.NextToken = task.TaskPara;
                }
            }
            #endregion
            KOShop kos = new KOShop();
            kos.Init(_webshop.WebShopInfo, false);
            AutoRetryClient client = kos.GetInstance();
            Report(_webshop.WebShopInfo, pageNo, task, _webshop.WebShopInfo);
            return client.Execute<TradesSoldIncrementGetResponse>(req, _webshop.WebShopInfo.SessionKey, _webshop.WebShopInfo.AppKey);
        }

        /// <summary>
        /// Fetches specific trades named in the comma-separated tids, with a long field list, json
        /// format and a 60 s timeout. No paging or Report is involved.
        /// </summary>
        public TradesSoldIncrementGetResponse GetSoldIncrement(TaskInfo task, IWebShop _webshop, string tids)
        {
            TradesSoldIncrementGetRequest req = new TradesSoldIncrementGetRequest();
            req.Tids = tids;
            req.Fields = @"seller_nick,buyer_nick,title,type,created,tid,seller_rate,buyer_flag,buyer_rate,status,payment,adjust_fee,
post_fee,total_fee,pay_time,end_time,modified,consign_time,buyer_obtain_point_fee,point_fee,real_point_fee,received_payment,commission_fee,
buyer_memo,seller_memo,alipay_no,alipay_id,buyer_message,pic_path,num_iid,num,price,buyer_alipay_no,
receiver_name,receiver_country,receiver_state,receiver_city,receiver_district,receiver_address,receiver_zip,receiver_mobile,receiver_phone,
seller_flag,seller_alipay_no,seller_mobile,seller_phone,seller_name,seller_email,available_confirm_fee,has_post_fee,timeout_action_time,
snapshot_url,cod_fee,cod_status,shipping_type,trade_memo,is_3D,buyer_email,buyer_area,trade_from,is_lgtype,is_force_wlb,is_brand_sale,
buyer_cod_fee,discount_fee,seller_cod_fee,express_agency_fee,invoice_name,service_orders,credit_cardfee,step_trade_status,step_paid_fee,
mark_desc,has_yfx,yfx_fee,yfx_id,yfx_type,trade_source,eticket_ext,send_time,is_daixiao,is_part_consign,arrive_interval,arrive_cut_time,
consign_interval,promotion_details,orders,iscod,buyer_paymode,is_jzservice_order,logistics_company,invoice_no,paymentcurrency,
is_sh_ship,shipper,store_code,delivery_type";
            KOShop kos = new KOShop();
            kos.Init(_webshop.WebShopInfo, false);
            AutoRetryClient client = kos.GetInstance();
            client.SetFormat("json");
            client.SetTimeout(60000);
            return client.Execute<TradesSoldIncrementGetResponse>(req, _webshop.WebShopInfo.SessionKey, _webshop.WebShopInfo.AppKey);
        }

        /// <summary>
        /// Sets Fields to tid only and turns UseHasNext off. Page number and size are applied only
        /// when both are positive, so (0, 5) leaves the request's defaults in place.
        /// </summary>
        private void TradesSoldGetCountRequest(ref TradesSoldGetRequest req, int iPageSize, int iPageNo)
        {
            req.Fields = "tid";
            req.UseHasNext = false;
            if (iPageSize > 0 && iPageNo > 0)
            {
                req.PageNo = iPageNo;
                req.PageSize = iPageSize;
            }
        }

        /// <summary>
        /// Same paging rule as the count helper, but with the full trade and line field list and
        /// UseHasNext turned on.
        /// </summary>
        private void TradesSoldGetPageRequest(ref TradesSoldGetRequest req, int iPageSize, int iPageNo)
        {
            req.UseHasNext = true;  //API接口支持使用NoMoreResult
            req.Fields = "seller_nick,buyer_nick,title,seller_flag,buyer_flag,type,created,sid,tid,seller_rate,buyer_rate,status,payment,discount_fee,adjust_fee,post_fee,total_fee,pay_time,end_time,modified,consign_time,buyer_obtain_point_fee,point_fee,real_point_fee,received_payment,commission_fee,pic_path,num_iid,num_iid,num,price,cod_fee,cod_status,shipping_type,receiver_name,receiver_state,receiver_city,receiver_district,receiver_address,receiver_zip,receiver_mobile,receiver_phone,orders,orders.title,orders.pic_path,orders.price,orders.num,orders.iid,orders.num_iid,orders.sku_id,orders.refund_status,orders.status,orders.oid,orders.total_fee,orders.payment,orders.discount_fee,orders.adjust_fee,orders.sku_properties_name,orders.item_meal_name,orders.buyer_rate,orders.seller_rate,orders.outer_iid,orders.outer_sku_id,orders.refund_id,orders.seller_type,buyer_message,seller_memo,buyer_email,invoice_name,trade_from,iscod,buyer_cod_fee,seller_cod_fee,buyer_paymode,item_meal_id,item_meal_name,order_from,send_id,is_jzservice_order,receiver_country,paymentcurrency,is_sh_ship,shipper,store_code,is_gift,delivery_type";
            if (iPageSize > 0 && iPageNo > 0)
            {
                req.PageNo = iPageNo;
                req.PageSize = iPageSize;
            }
        }

        /// <summary>
        /// A refund id of "0" returns null without any API call. Any other id must parse as Int64,
        /// or Convert throws FormatException or OverflowException. The client comes from the static
        /// KOShop.GetClient.
        /// </summary>
        public static RefundGetResponse GetRefundInfoByID(WebShopInfo shopInfo,string strRefundID)
        {
            if (strRefundID=="0")
            {
                return null;
            }

            AutoRetryClient client = KOShop.GetClient(shopInfo);

            RefundGetRequest reg = new RefundGetRequest();
            reg.Fields = "refund_id, alipay_no, tid, oid, buyer_nick, seller_nick, total_fee, status, created, refund_fee, good_status, has_good_return, payment, reason, desc, num_iid, title, price, num, good_return_time, company_name, sid, address, shipping_type, refund_remind_timeout";
            reg.RefundId = Convert.ToInt64(strRefundID);
            RefundGetResponse rsp = client.Execute<RefundGetResponse>(reg, shopInfo.SessionKey, shopInfo.AppKey);
            return rsp;
        }



        /// <summary>
        /// Gets one page of refunds by modification range and status, with json format and
        /// UseHasNext on.
        /// </summary>
        public RefundsGetResponse GetRefunds(WebShopInfo shopInfo, DateTime startTime, DateTime EndTime, string refundstatu, int pageIndex, int pageSize)
        {
            AutoRetryClient client = KOShop.GetClient(shopInfo);
            client.SetFormat("json");
            RefundsGetRequest req = new RefundsGetRequest();
            req.StartModified = startTime;
            req.EndModified = EndTime;
            req.Status = refundstatu;
            req.PageNo = pageIndex;
            req.PageSize = pageSize;
            req.UseHasNext = true;
            RefundsGetResponse rsp = client.Execute<RefundsGetResponse>(req, shopInfo.SessionKey, shopInfo.AppKey);
            return rsp;
        }

        /// <summary>
        /// 20.3.3获取卖家备注
        /// </summary>
        /// <param name="_webshop"></param>
        /// <param name="pageNo"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="sortTime"></param>
        /// <returns></returns>
        public TradeRemarkGetReponse GetTeadeRemark(IWebShop _webshop, int pageNo, DateTime startTime, DateTime endTime, int sortTime)
        {
            // Passes page, time range and sortTime unchanged and uses the client's default format.
            TradeRemarkGetRequest req = new TradeRemarkGetRequest();
            req.Page = pageNo;
            req.StartTime = startTime;
            req.EndTime = endTime;
            req.SortTime = sortTime;
            AutoRetryClient client = KOShop.GetClient(_webshop.WebShopInfo);
            TradeRemarkGetReponse rsp = client.Execute<TradeRemarkGetReponse>(req, _webshop.WebShopInfo.SessionKey, _webshop.WebShopInfo.AppKey);
            return rsp;
        }

        /// <summary>
        /// Sends a generic PubRequest under a fixed API name, adding parameters to the collection
        /// returned by GetParameters. The time range travels as d1 and d2, dateType defaults to
        /// "2", shpType is the shop type's numeric value and nick is the seller account. The
        /// timeout is 60 s.
        /// </summary>
        public PubResponse CheckTrade(WebShopInfo shopInfo, string status, string tids, string startTime, string endTime, string dateType = "2")
        {
            AutoRetryClient client = KOShop.GetClient(shopInfo);
            client.SetTimeout(60000);
            PubRequest req = new PubRequest();
            req.APIName = "kingdee.tradecompare";
            var para = req.GetParameters();
            para.Add("tids", tids);
            para.Add("d1", startTime);
            para.Add("d2", endTime);
            para.Add("dateType", dateType);
            para.Add("shpType", shopInfo.WebShopType.ToString("D"));
            para.Add("nick", shopInfo.SellerAccount);
            para.Add("status", status);
            PubResponse rsp = client.Execute<PubResponse>(req, shopInfo.SessionKey, shopInfo.AppKey);
            return rsp;
        }
        /// <summary>
        /// Acts only for TAOBAO shops on page 1. Every caller in this class passes the same
        /// WebShopInfo for both webInfo and shopInfo.
        /// </summary>
        private void Report(WebShopInfo webInfo, int pageNo, TaskInfo task, WebShopInfo shopInfo)
       {
            try
            {
                int res = 0;
                if (webInfo.WebShopType == ShopType.TAOBAO && pageNo == 1)
                {
                    // The AppKey is sent as the session id, or the literal "empty" when the AppKey
                    // is null or empty. All three values are encoded as UTF-8 bytes.
                    byte[] bytesSessId = System.Text.Encoding.UTF8.GetBytes(!string.IsNullOrEmpty(webInfo.AppKey) ? webInfo.AppKey : "empty");
                    byte[] bytesAppID = System.Text.Encoding.UTF8.GetBytes("SOFT_ID_PLACEHOLDER");
                    byte[] bytesAction = System.Text.Encoding.UTF8.GetBytes("查询订单");
                    res = SyncReportActionV2(bytesSessId, bytesAppID, bytesAction);
                    // Return code 3 is the only value acted on: it writes a warning flow record
                    // asking the user to install a control. Other codes are ignored.
                    if (res == 3)
                    {
                        LogProxy.Logger().FlowRecord(task, shopInfo, RecordType.WarningType, string.Empty, "请安装支付宝控件,可从https://download.alipay.com/sec/edit/aliedit.exe下载。");
                    }
                }
            }
            catch (Exception e)
            {
                // Every exception, including one raised when the native DLL cannot be loaded, is
                // caught and discarded, so reporting never interrupts a download.
                string msg = e.Message;
            }
        }
        #endregion

        #region 生鲜&toB的仓储物流组件化 新增方法
        /// <summary>   
        /// 生成生鲜类型的物流单信息
        /// </summary>
        /// <param name="shopInfo"></param>
        /// <param name="request"></param>
        /// <returns></returns>
        public TaobaoWlbWayBillShengXianCreateResponse CreateShengXianLogisticsOrder(WebShopInfo shopInfo, TaobaoWlbWayBillShengXianCreateRequest request)
        {
            // Executes the caller's request on a fresh client. There is no catch, so exceptions
            // reach the caller, as in GetShengXianLogisticsOrder below.
            KOShop kos = new KOShop();
            kos.Init(shopInfo, false);
            AutoRetryClient client = kos.GetInstance();
            TaobaoWlbWayBillShengXianCreateResponse response = client.Execute<TaobaoWlbWayBillShengXianCreateResponse>(request, shopInfo.SessionKey, shopInfo.AppKey);
            return response;
        }

        /// <summary>
        ///  获取 生鲜 物流单
        /// </summary>
        /// <param name="shopInfo"></param>
        /// <param name="request"></param>
        /// <returns></returns>
        public TaobaoWlbWayBillShengXianGetResponse GetShengXianLogisticsOrder(WebShopInfo shopInfo, TaobaoWlbWayBillShengXianGetRequest request)
        {
            KOShop kos = new KOShop();
            kos.Init(shopInfo, false);
            AutoRetryClient client = kos.GetInstance();
            TaobaoWlbWayBillShengXianGetResponse response = client.Execute<TaobaoWlbWayBillShengXianGetResponse>(request, shopInfo.SessionKey, shopInfo.AppKey);
            return response;
        }

        /// <summary>
        ///  设置 确认 物流宝物流订单
        /// </summary>
        /// <param name="shopInfo"></param>
        /// <param name="request"></param>
        /// <returns></returns>
        public TaobaoWlbWayBillShengXianConfirmResponse ConfrimShengXianLogisticsOrder(WebShopInfo shopInfo, TaobaoWlbWayBillShengXianConfirmRequest request)
        {
            // Unlike the create and get calls, failures here go to ExceptionProxy and come back as
            // a response with ErrCode "0" and the exception message.
            KOShop kos = new KOShop();
            kos.Init(shopInfo, false);
            AutoRetryClient client = kos.GetInstance();
            TaobaoWlbWayBillShengXianConfirmResponse response = null;
            try
            {
                response = client.Execute<TaobaoWlbWayBillShengXianConfirmResponse>(request, shopInfo.SessionKey, shopInfo.AppKey);
            }
            catch (Exception e)
            {
                Kingdee.ECP.KException.ExceptionProxy.SDKOperationException(shopInfo, e, "ConfrimShengXianLogisticsOrder");
                if (response == null)
                {
                    response = new TaobaoWlbWayBillShengXianConfirmResponse();
                }
                response.ErrCode = "0";
                response.ErrMsg = e.Message;
            }
            return response;
        }

        /// <summary>
        /// 座机组合订单查询
        /// 天猫调用后.请求返回所有的座机订单(含联保单)
        /// 调用该接口后。立即调用淘宝确认发货接口离线发货
        /// </summary>
        /// <param name="m_WebShopInfo"></param>
        /// <param name="taobao_trade_id"></param>
        /// <param name="service_type"></param>
        /// <returns></returns>
        public OrderJZpartnerQueryResponse OrderJZpartner(WebShopInfo m_WebShopInfo, string taobao_trade_id, string service_type)
        {
            // Passes the trade id and service type unchanged to a fresh client. There is no catch.
            OrderJZpartnerQueryRequest request = new OrderJZpartnerQueryRequest();
            request.TaobaoTradeID = taobao_trade_id;
            request.ServiceType = service_type;
            KOShop kos = new KOShop();
            kos.Init(m_WebShopInfo, false);
            AutoRetryClient client = kos.GetInstance();
            OrderJZpartnerQueryResponse response = client.Execute<OrderJZpartnerQueryResponse>(request, m_WebShopInfo.SessionKey, m_WebShopInfo.AppKey);
            return response;
        }
        /// <summary>
        /// 京东赠品发货
        /// </summary>
        /// <param name="m_WebShopInfo"></param>
        /// <param name="tid"></param>
        /// <param name="TmsPartner"></param>
        /// <param name="InsPartner"></param>
        /// <param name="JZConsignArgs"></param>
        /// <returns></returns>
        public LogisticsOfflineSendResponse OrderJzwithinsConsign(WebShopInfo m_WebShopInfo, string tid, string TmsPartner, string InsPartner, string JZConsignArgs)
        {
            // Tid, TmsPartner, InsPartner and JZConsignArgs are passed unchanged. The reply is
            // parsed as a LogisticsOfflineSendResponse.
            OrderJZwithinsConsignRequest request = new OrderJZwithinsConsignRequest();
            request.Tid = tid;
            request.TmsPartner = TmsPartner;
            request.JZConsignArgs = JZConsignArgs;
            request.InsPartner = InsPartner;
            KOShop kos = new KOShop();
            kos.Init(m_WebShopInfo, false);
            AutoRetryClient client = kos.GetInstance();
            LogisticsOfflineSendResponse response = client.Execute<LogisticsOfflineSendResponse>(request, m_WebShopInfo.SessionKey, m_WebShopInfo.AppKey);
            return response;
        }
        #endregion

        /// <summary>
        /// Uses the passed KOShop's own client rather than a fresh KOShop. Rdef is set only when
        /// non-empty, and nothing is caught.
        /// </summary>
        public LogisticsAddressSearchResponse GetLogisticsAddress(TaskInfo task, KOShop shop, string rdef)
        {
            WebShopInfo webInfo = shop.WebShopInfo;
            AutoRetryClient client = shop.GetInstance();
            LogisticsAddressSearchRequest req = new LogisticsAddressSearchRequest();
            if (!string.IsNullOrEmpty(rdef))
                req.Rdef=rdef;
            return client.Execute<LogisticsAddressSearchResponse>(req, webInfo.SessionKey, webInfo.AppKey);
        }
    } 
}
