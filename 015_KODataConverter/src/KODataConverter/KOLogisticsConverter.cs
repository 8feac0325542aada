/*
 * Turns responses from the order SDK's logistics calls into the program's own shapes. One shape is
 * a list of WebLogisticsCompany records stamped with the shop's type, ID and FID; the other is a
 * readable multi-line tracking text for one trade. Each public method casts the untyped
 * responseBody to the SDK response type it expects, so a body of another type throws
 * InvalidCastException. Each one also brackets its parsing with FunctionBegin/FunctionEnd log
 * calls under its own tag. WebLogisticsToList does the per-company copy for ConvertLogistics.
 */
namespace Kingdee.ECP.KODataConverter
{
    using Kingdee.ECP.DataConverterInterface;
    using Kingdee.ECP.KException;
    using Kingdee.ECP.ILogger;
    using Kingdee.ECP.Model;
    using Kingdee.ECP.ServiceHelper;
    using Kingdee.Order100.SDK;
    using Kingdee.Order100.SDK.Model;
    using Kingdee.Order100.SDK.Request;
    using Kingdee.Order100.SDK.Response;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography;
    using System.Text;
    using System.Xml;

    public class KOLogisticsConverter : ILogisticsConverter
    {
        public List<WebLogisticsCompany> ConvertLogistics(TaskInfo task, WebShopInfo shopInfo, object responseBody)
        {
            string strFuncTag = "ConvertLogistics";
            List<WebLogisticsCompany> lstLogistics = new List<WebLogisticsCompany>();

            // A null response returns an empty list before any logging happens.
            if (responseBody == null)
            {
                return lstLogistics;
            }

            XmlDocument dtDocument = new XmlDocument();
            LogisticsCompaniesGetResponse response = (LogisticsCompaniesGetResponse)responseBody;
            LogProxy.Logger().FunctionBegin(task, shopInfo, strFuncTag, LogType.COMMON_PARSE);
            if (!response.IsError)
            {
                // This can yield null instead of a list, because WebLogisticsToList returns null
                // when the SDK's company list is null or empty.
                lstLogistics = WebLogisticsToList(shopInfo, response.LogisticsCompanies);
            }
            else
            {
                string strMessage = string.Format("返回数据有误:{0}{1}", Environment.NewLine, response.Body);
                Exception ex = new Exception(strMessage);

                // The error, carrying the raw response body, is handed to ExceptionProxy rather
                // than thrown here; if that call returns, the empty list is returned.
                ExceptionProxy.DataConverterException(shopInfo, ex);
            }
            LogProxy.Logger().FunctionEnd(task, shopInfo, strFuncTag, LogType.COMMON_PARSE);

            return lstLogistics;
        }

        public string ConvertGetExpressTraceInfo(TaskInfo task, WebShopInfo shopInfo, object responseBody, string strTradeID)
        {
            string strFuncTag = "ConvertGetExpressTraceInfo";
            string strRet = string.Empty;

            if (responseBody == null)
            {
                return strRet;
            }

            XmlDocument dtDocument = new XmlDocument();
            LogisticsTraceSearchResponse response = (LogisticsTraceSearchResponse)responseBody;
            LogProxy.Logger().FunctionBegin(task, shopInfo, strFuncTag, LogType.COMMON_PARSE);
            if (!response.IsError)
            {
                StringBuilder sb = new StringBuilder();
                // A missing or empty trace list returns a message built from the caller's
                // strTradeID, not from the response's Tid.
                if (response.TraceList == null || response.TraceList.Count < 1)
                {
                    return "【网店交易号】:" + strTradeID + " 对应的订单无流转信息";
                }
                // Trade number, company and waybill number share one line, separated by long runs
                // of spaces, and only the status ends it. For example, Tid 123, company A, number
                // 9 and status S give one header line ending in S, followed by the tracking
                // heading line.
                sb.Append("【交易号】" + response.Tid + "                                       ");
                sb.Append("【物流公司】" + response.CompanyName + "                                       ");
                sb.Append("【物流单号】" + response.OutSid + "                                       ");
                sb.AppendLine("【订单状态】" + response.Status);
                sb.AppendLine("【物流跟踪信息】");
                foreach (TransitStepInfo tsi in response.TraceList)
                {
                    // Each step gets its own line, written as time, three spaces, then
                    // description, in the order the SDK returned them.
                    sb.AppendLine(tsi.StatusTime + "   " + tsi.StatusDesc);
                }
                strRet = sb.ToString();
            }
            else
            {
                //  接口返回无物流流转信息
                strRet = "【交易号】:" + strTradeID + " 对应的订单无流转信息";
            }
            LogProxy.Logger().FunctionEnd(task, shopInfo, strFuncTag, LogType.COMMON_PARSE);

            return strRet;
        }

        #region 物流信息转系统内部定义的物流信息格式
        private static List<WebLogisticsCompany> WebLogisticsToList(WebShopInfo storage, List<LogisticsCompany> lstItem)
        {
            List<WebLogisticsCompany> lstLogistics = new List<WebLogisticsCompany>();
            try
            {
                // A null or empty input gives null rather than an empty list.
                if (lstItem == null || lstItem.Count <= 0)
                {
                    return null;
                }

                foreach (LogisticsCompany logic in lstItem)
                {
                    WebLogisticsCompany logisticcompany = new WebLogisticsCompany();
                    // Every company copies the owning shop's type, ID and FID alongside the SDK's
                    // Id, Name, RegMailNo and Code.
                    logisticcompany.WebShopType = storage.WebShopType;
                    logisticcompany.WebshopID = storage.WebshopID;
                    logisticcompany.WebShopFID = (long)storage.FID;
                    logisticcompany.Id = logic.Id;
                    logisticcompany.Name = logic.Name;
                    logisticcompany.RegMailNo = logic.RegMailNo;
                    logisticcompany.Code = logic.Code;

                    lstLogistics.Add(logisticcompany);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            return lstLogistics;
        }
        #endregion
    }
}
