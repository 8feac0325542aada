/*
 * Parses the order SDK's responses about orders into the results its callers use. These are the
 * total order count, a summary trade list for order tracking, buyer fields merged into an existing
 * Trade, and the success flag and error text of online, offline and dummy shipment uploads. When
 * responseBody is null, every public method returns a default: 0, an empty list, the unchanged
 * trade, or false with a retry message. Otherwise it casts the body to the SDK response type it
 * expects and brackets the work with FunctionBegin/FunctionEnd logging. An SDK-level error is
 * wrapped in an Exception that carries the raw body and is handed to
 * ExceptionProxy.DataConverterException. Trade bodies are parsed by KOUtil or KOUtil4Json.
 */
namespace Kingdee.ECP.KODataConverter
{
    using Kingdee.ECP.DataConverterInterface;
    using Kingdee.ECP.KException;
    using Kingdee.ECP.ILogger;
    using Kingdee.ECP.Model;
    using Kingdee.ECP.Resources;
    using Kingdee.ECP.ServiceHelper;
    using Kingdee.Order100.SDK;
    using Kingdee.Order100.SDK.Response;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography;
    using System.Xml;

    public class KOOrderConverter : IOrderConverter
    {
        public int ConvertWebOrderCount(TaskInfo task, WebShopInfo shopInfo, object responseBody)
        {
            string strFuncTag = "ConvertWebOrderCount";
            int nRet = 0;

            if (responseBody == null)
            {
                return nRet;
            }

            XmlDocument dtDocument = new XmlDocument();
            TradesSoldGetResponse response = (TradesSoldGetResponse)responseBody;
            LogProxy.Logger().FunctionBegin(task, shopInfo, strFuncTag, LogType.COMMON_PARSE);
            if (!response.IsError)
            {
                // Convert.ToInt32 turns the SDK's TotalResults into an int; a total outside the
                // Int32 range makes it throw.
                nRet = Convert.ToInt32(response.TotalResults);
            }
            else
            {
                string strMessage = string.Format("返回数据有误:{0}{1}", Environment.NewLine, response.Body);
                Exception ex = new Exception(strMessage);

                ExceptionProxy.DataConverterException(shopInfo, ex);
            }
            LogProxy.Logger().FunctionEnd(task, shopInfo, strFuncTag, LogType.COMMON_PARSE);

            return nRet;
        }

        /// <summary>
        /// 订单列表,订单跟踪专用
        /// </summary>
        public List<Trade> ConvertWebOrderSummaryList(TaskInfo task, WebShopInfo shopInfo, object responseBody
            , List<string> strState, Func<string, DateTime, int> CheckHaveToSave, Func<string, bool> CheckIsUpdateAmount)
        {
            // Builds the trade list from the body; strState, CheckHaveToSave and
            // CheckIsUpdateAmount are passed unchanged to whichever parser handles that body.
            string strFuncTag = "ConvertWebOrderSummaryList";
            List<Trade> lstRet = new List<Trade>();

            if (responseBody == null)
            {
                return lstRet;
            }

            XmlDocument dtDocument = new XmlDocument();
            KisResponse response = (KisResponse)responseBody;
            LogProxy.Logger().FunctionBegin(task, shopInfo, strFuncTag, LogType.COMMON_PARSE);
            if (!response.IsError)
            {
                // The format is chosen by the first non-blank character. A body such as "
                // {\"trades\":[...]}" goes to the JSON parser, and anything else, such as an XML
                // document starting with "<", goes to the XML parser.
                if (response.Body.Trim().StartsWith("{"))
                {
                    // lstRet is passed by ref, so the parser fills or replaces the very list this
                    // method returns.
                    KOUtil4Json.JSONToTradeList(shopInfo, response.Body, strState, ref lstRet, CheckHaveToSave, CheckIsUpdateAmount);
                }
                else
                {
                    KOUtil.XMLToTradeList(shopInfo, response.Body, strState, ref lstRet, CheckHaveToSave, CheckIsUpdateAmount);
                }
            }
            else
            {
                string strMessage = string.Format("返回数据有误:{0}{1}", Environment.NewLine, response.Body);
                Exception ex = new Exception(strMessage);

                ExceptionProxy.DataConverterException(shopInfo, ex);
            }
            LogProxy.Logger().FunctionEnd(task, shopInfo, strFuncTag, LogType.COMMON_PARSE);

            return lstRet;
        }

        #region 买家留言

        public Trade ConvertWebOrderBuyerInfo(TaskInfo task, WebShopInfo shopInfo, object responseBody, Trade origianlOrder)
        {
            // Log entries for this method use the tag CombineTradeDetail.
            string strFuncTag = "CombineTradeDetail";

            // Without a response the trade comes back untouched; otherwise the same instance is
            // edited in place and returned.
            if (responseBody == null)
            { return origianlOrder; }
            XmlDocument dtDocument = new XmlDocument();
            TradeResponse response = (TradeResponse)responseBody;
            LogProxy.Logger().FunctionBegin(task, shopInfo, strFuncTag, LogType.COMMON_PARSE);

            if (!response.IsError)
            {
                // The body is read into a DataTable of "trade" elements; a null or empty table
                // leaves the trade as it was.
                DataTable dtRet = KOUtil.CXmlToDataSet(response.Body, "trade");

                if (dtRet != null && dtRet.Rows.Count > 0)
                {
                    // When several trade rows are present, each row overwrites the same fields, so
                    // the values from the last row win.
                    foreach (DataRow drTid in dtRet.Rows)
                    {
                        // DataColumnCollection.Contains ignores case, so the mixed-case
                        // Seller_Memo check also matches seller_memo. A missing column keeps the
                        // trade's current value, and a DBNull cell becomes an empty string.
                        if (drTid.Table.Columns.Contains("buyer_message"))
                        {
                            origianlOrder.Buyer_message = drTid["buyer_message"].ToString();

                        }
                        if (drTid.Table.Columns.Contains("Seller_Memo"))
                        {
                            origianlOrder.Seller_Memo = drTid["Seller_Memo"].ToString();
                        }

                        if (drTid.Table.Columns.Contains("buyer_email"))
                        {
                            origianlOrder.BuyerEmail = drTid["buyer_email"].ToString();
                        }
                    }
                }
            }
            else
            {
                string strMessage = string.Format("返回数据有误:{0}{1}", Environment.NewLine, response.Body);
                Exception ex = new Exception(strMessage);

                ExceptionProxy.DataConverterException(shopInfo, ex);
            }

            LogProxy.Logger().FunctionEnd(task, shopInfo, strFuncTag, LogType.COMMON_PARSE);

            return origianlOrder;
        }

        #endregion

        #region 发货单的状态
        /// <summary>
        /// 发货单的状态
        /// </summary>
        public bool ConvertUpdateWebOrderStatus(TaskInfo task, WebShopInfo shopInfo, object responseBody, string strExpressCompanyID, ref string errorMsg)
        {
            string strFuncTag = "ConvertUpdateWebOrderStatus";
            errorMsg = string.Empty;

            bool b_IsSuccess = false;
            if (responseBody == null)
            {
                errorMsg = "上传失败,请重试。";
                return b_IsSuccess;
            }
            XmlDocument dtDocument = new XmlDocument();
            LogProxy.Logger().FunctionBegin(task, shopInfo, strFuncTag, LogType.COMMON_PARSE);
            // Only a Wxw shop with express company code WXWL is parsed as a
            // LogisticsDummySendResponse. Every other shop type or company code must carry a
            // LogisticsOnlineSendResponse, or the cast throws InvalidCastException.
            if (shopInfo.WebShopType == ShopType.Wxw && strExpressCompanyID == "WXWL")
            {
                LogisticsDummySendResponse response = (LogisticsDummySendResponse)responseBody;
                if (!response.IsError)
                {
                    // A response without an SDK error but also without a Shipping block still
                    // counts as a failure. Its message is SubErrMsg, or ErrMsg when SubErrMsg is
                    // null.
                    if (response.Shipping == null)
                    {
                        b_IsSuccess = false;
                        errorMsg = response.SubErrMsg ?? response.ErrMsg;//20190107 错误提示有时候没在errmsg，返回格式发生变化
                    }
                    else
                    {
                        // Success is decided by Shipping.IsSuccess, not merely by the absence of
                        // an SDK error.
                        b_IsSuccess = response.Shipping.IsSuccess;
                        if (!b_IsSuccess)
                        {
                            errorMsg = response.SubErrMsg ?? response.ErrMsg;
                        }
                    }
                }
                else
                {
                    // errorMsg is filled before the exception goes to ExceptionProxy, so the
                    // caller still has the SDK's text if that call returns.
                    errorMsg = response.SubErrMsg ?? response.ErrMsg;
                    string strMessage = string.Format("返回数据有误:{0}{1}", Environment.NewLine, response.Body);
                    Exception ex = new Exception(strMessage);

                    ExceptionProxy.DataConverterException(shopInfo, ex);
                }
            }
            else
            {
                // The same result rules as the dummy branch apply here, read from the online send
                // response.
                LogisticsOnlineSendResponse response = (LogisticsOnlineSendResponse)responseBody;
                if (!response.IsError)
                {
                    if (response.Shipping == null)
                    {
                        b_IsSuccess = false;
                        errorMsg = response.SubErrMsg ?? response.ErrMsg;//20190107 错误提示有时候没在errmsg，返回格式发生变化
                    }
                    else
                    {
                        b_IsSuccess = response.Shipping.IsSuccess;
                        if (!b_IsSuccess)
                        {
                            errorMsg = response.SubErrMsg ?? response.ErrMsg;
                        }
                    }
                }
                else
                {
                    errorMsg = response.SubErrMsg ?? response.ErrMsg;
                    string strMessage = string.Format("返回数据有误:{0}{1}", Environment.NewLine, response.Body);
                    Exception ex = new Exception(strMessage);

                    ExceptionProxy.DataConverterException(shopInfo, ex);
                }
            }
            LogProxy.Logger().FunctionEnd(task, shopInfo, strFuncTag, LogType.COMMON_PARSE);

            return b_IsSuccess;
        }

        /// <summary>
        /// 发货单状态线下
        /// </summary>
        /// <returns></returns>
        public bool ConvertUpdateWebOrderOfflineStatus(TaskInfo task, WebShopInfo shopInfo, object responseBody, string strExpressCompanyID, ref string errorMsg)
        {
            string strFuncTag = "ConvertUpdateWebOrderOfflineStatus";
            errorMsg = string.Empty;

            bool b_IsSuccess = false;
            if (responseBody == null)
            {
                errorMsg = "上传失败,请重试。";
                return b_IsSuccess;
            }
            XmlDocument dtDocument = new XmlDocument();
            LogProxy.Logger().FunctionBegin(task, shopInfo, strFuncTag, LogType.COMMON_PARSE);
            // This method always expects an offline send response; strExpressCompanyID is not
            // consulted.
            LogisticsOfflineSendResponse response = (LogisticsOfflineSendResponse)responseBody;

            if (!response.IsError)
            {
                // Results follow ConvertUpdateWebOrderStatus: no Shipping block means false,
                // otherwise Shipping.IsSuccess decides, and any failure carries SubErrMsg or, when
                // that is null, ErrMsg.
                if (response.Shipping == null)
                {
                    b_IsSuccess = false;
                    errorMsg = response.SubErrMsg ?? response.ErrMsg;//20190107 错误提示有时候没在errmsg，返回格式发生变化
                }
                else
                {
                    b_IsSuccess = response.Shipping.IsSuccess;
                    if (!b_IsSuccess)
                    {
                        errorMsg = response.SubErrMsg ?? response.ErrMsg;
                    }
                }
            }
            else
            {
                errorMsg = response.SubErrMsg ?? response.ErrMsg;
                string strMessage = string.Format("返回数据有误:{0}{1}", Environment.NewLine, response.Body);
                Exception ex = new Exception(strMessage);

                ExceptionProxy.DataConverterException(shopInfo, ex);
            }
            LogProxy.Logger().FunctionEnd(task, shopInfo, strFuncTag, LogType.COMMON_PARSE);
            return b_IsSuccess;
        }
        #endregion

        /// <summary>
        /// .net baseproxy订单类型转成Trade类型
        /// </summary>
        /// <param name="srcTrade"></param>
        /// <returns></returns>
        private Trade ConvertOrder100Trade(Kingdee.Order100.SDK.Model.Trade srcTrade)
        {
            // A null SDK trade maps to null.
            if (srcTrade == null)
            {
                return null;
            }
            Trade dest = new Trade()
            {
                AdjustFee = Convert.ToDouble(srcTrade.AdjustFee),
                AlipayNo = srcTrade.AlipayNo,
                AlipayURL = srcTrade.AlipayUrl,
                AvailableConfirmFee = Convert.ToDouble(srcTrade.AvailableConfirmFee),
                Buyer_message = srcTrade.BuyerMessage,
                BuyerAlipayNo = srcTrade.BuyerAlipayNo,
                BuyerCodFee = Convert.ToDouble(srcTrade.BuyerCodFee),
                BuyerEmail = srcTrade.BuyerEmail,
            };
            return dest;
        }
    }
}
