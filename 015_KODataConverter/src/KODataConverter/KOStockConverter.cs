/*
 * Reads the result of an SDK item quantity update and reduces it to a string: empty on success,
 * otherwise an error code or message. Both overloads cast responseBody to
 * ItemQuantityUpdateResponse and log around the parse. The second overload also takes two sets of
 * sub-error codes. A failure whose code is in either set returns just that code, and
 * ExceptionProxy is not called for it.
 */
namespace Kingdee.ECP.KODataConverter
{
    using Kingdee.ECP.DataConverterInterface;
    using Kingdee.ECP.KException;
    using Kingdee.ECP.ILogger;
    using Kingdee.ECP.Model;
    using Kingdee.ECP.ServiceHelper;
    using Kingdee.Order100.SDK;
    using Kingdee.Order100.SDK.Response;
    using System;
    using System.Collections.Generic;

    public class KOStockConverter : IStockConverter
    {
        /// <summary>
        /// 调用API更新库存
        /// </summary>
        public string ConvertUpdateSKUStockResult(TaskInfo task, WebShopInfo shopInfo, object responseBody)
        {
            string strFuncTag = "ConvertUpdateSKUStockResult";

            string strRet = "";

            if (responseBody == null)
            {
                // A null response returns a fixed non-empty message, so a caller testing for an
                // empty string treats it as a failure.
                return "responseBody返回异常";
            }

            ItemQuantityUpdateResponse response = (ItemQuantityUpdateResponse)responseBody;
            LogProxy.Logger().FunctionBegin(task, shopInfo, strFuncTag, LogType.COMMON_PARSE);
            if (!response.IsError)
            {
                // An empty string is the success signal for both overloads.
                strRet = "";
            }
            else
            {
                // The error text is SubErrMsg, falling back to ErrMsg only when SubErrMsg is null;
                // the raw body then goes to ExceptionProxy.
                strRet = response.SubErrMsg ?? response.ErrMsg;//20190107 错误提示有时候没在errmsg，返回格式发生变化,
                string strMessage = string.Format("返回数据有误:{0}{1}", Environment.NewLine, response.Body);
                Exception ex = new Exception(strMessage);
                ExceptionProxy.DataConverterException(shopInfo, ex);
            }

            LogProxy.Logger().FunctionEnd(task, shopInfo, strFuncTag, LogType.COMMON_PARSE);
            return strRet;
        }

        public string ConvertUpdateSKUStockResult(TaskInfo task, WebShopInfo shopInfo, object responseBody
            , HashSet<string> accessCodes, HashSet<string> ignoreCodes)
        {
            string strFuncTag = "ConvertUpdateSKUStockResult";

            string strRet = "";

            if (responseBody == null)
            {
                return "responseBody返回异常";
            }

            ItemQuantityUpdateResponse response = (ItemQuantityUpdateResponse)responseBody;
            LogProxy.Logger().FunctionBegin(task, shopInfo, strFuncTag, LogType.COMMON_PARSE);
            if (!response.IsError)
            {
                strRet = "";
            }
            else
            {
                #region 如果子错误码是匹配的错误信息，这类错误常规提示，其它情况也可以提示出来
                // A sub-error code found in either set is returned as it is; for example, code X
                // listed in ignoreCodes yields "X" and nothing is reported. Both sets must be
                // non-null for this check.
                if (accessCodes.Contains(response.SubErrCode) || ignoreCodes.Contains(response.SubErrCode))
                {
                    strRet = response.SubErrCode;
                }
                else
                {
                    strRet = "数据有误";
                    // Unlike the first overload, an empty SubErrMsg here also falls back to
                    // ErrMsg, so SubErrMsg "" with ErrMsg "x" returns "x".
                    if (response.SubErrMsg == null || string.IsNullOrEmpty(response.SubErrMsg))
                    {
                        strRet = response.ErrMsg;//20190107 错误提示有时候没在errmsg，返回格式发生变化
                    }
                    else
                    {
                        strRet = response.SubErrMsg;
                    }
                    // Only sub-error codes outside both sets reach ExceptionProxy, with the raw
                    // response body in the message.
                    string strMessage = string.Format("返回数据有误:{0}{1}", Environment.NewLine, response.Body);
                    Exception ex = new Exception(strMessage);
                    ExceptionProxy.DataConverterException(shopInfo, ex);
                }
                #endregion
            }
            LogProxy.Logger().FunctionEnd(task, shopInfo, strFuncTag, LogType.COMMON_PARSE);
            return strRet;
        }
    }
}
