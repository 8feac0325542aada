/*
 * Fetches carrier data for a shop. It resolves the shop's SDK through SDKDispatcher and its
 * converter through DataConverterManager, then calls the shop's logistics operator. Company lists
 * are written to the database by TaoBaoDAL. Trace lookups hand the raw SDK reply to the logistics
 * converter, which builds the returned string.
 */
using System.Collections.Generic;
using Kingdee.ECP.Model;
using Kingdee.ECP.DataConverterFactory;
using Kingdee.Order100.SDK.Response;
using Kingdee.ECP.ILogger;
using Kingdee.ECP.DataConverterInterface;
using Kingdee.ECP.SDKInterface;
using Kingdee.ECP.SQLServerDAL;
using Kingdee.ECP.LogFactory;

namespace Kingdee.ECP.DataDispatcher
{
    /// <summary>
    /// 淘宝物流公司数据处理分发器
    /// </summary>
    public class LogisticsDispatcher
    {
        /// <summary>
        /// 从授权淘宝店铺下载物流公司信息
        /// </summary>
        /// <param name="task"></param>
        /// <param name="shopInfo"></param>
        /// <returns></returns>
        public List<WebLogisticsCompany> DownloadLogistics(TaskInfo task, WebShopInfo shopInfo)
        {
            List<WebLogisticsCompany> companys = new List<WebLogisticsCompany>();
            //淘宝分销
            IWebShop webShop = SDKDispatcher.GetWebShop(shopInfo);
            IDataConverter converter = DataConverterManager.GetDataConverter(shopInfo);
            // With no SDK shop, the empty list comes back before any operator is fetched, although
            // the converter has already been resolved.
            if (webShop == null) return companys;
            ILogisticsOperator logisticsOperator = webShop.GetLogisticsOperator();
            ILogisticsConverter logisticsConverter = converter.GetLogisticsConverter();
            // A reply of any other type casts to null, and then nothing is saved.
            LogisticsCompaniesGetResponse rsp = logisticsOperator.GetLogistics(task, webShop) as LogisticsCompaniesGetResponse;
            if (rsp != null)
            {
                // The companies in the reply are saved for this shop through TaoBaoDAL.
                TaoBaoDAL.SaveLogistics(rsp.LogisticsCompanies, shopInfo);
            }
            return companys;
        }

        /// <summary>
        /// 获取物流跟踪信息
        /// </summary>
        /// <param name="task"></param>
        /// <param name="shopInfo"></param>
        /// <param name="strTradeID"></param>
        /// <param name="strSellerNick"></param>
        /// <returns></returns>
        public string GetExpressTraceInfo(TaskInfo task, WebShopInfo shopInfo, string strTradeID, string strSellerNick)
        {
            string result = string.Empty;
            //淘宝分销
            IWebShop webShop = SDKDispatcher.GetWebShop(shopInfo);
            IDataConverter converter = DataConverterManager.GetDataConverter(shopInfo);
            // With no SDK shop, the result is an empty string.
            if (webShop == null) return result;
            ILogisticsOperator logisticsOperator = webShop.GetLogisticsOperator();
            ILogisticsConverter logisticsConverter = converter.GetLogisticsConverter();
            object rsp = logisticsOperator.GetExpressTraceInfo(task, webShop, strTradeID, strSellerNick);
            // The converter receives the raw reply plus the trade ID and produces the string that
            // is returned.
            result = logisticsConverter.ConvertGetExpressTraceInfo(task, shopInfo, rsp, strTradeID);
            return result;
        }
    }
}
