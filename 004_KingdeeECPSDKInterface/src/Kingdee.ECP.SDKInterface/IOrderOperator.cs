using System;
using Kingdee.ECP.Model;
using System.Collections.Generic;


namespace Kingdee.ECP.SDKInterface
{
    /// <summary>
    /// Defaults declared here apply when calling through the interface, whatever the implementing
    /// class declares. In GetWebOrderSummaryList, retry precedes dataType, so passing dataType
    /// positionally also requires a retry value; use named arguments. GetWebOrderBuyerInfo takes
    /// tid as a long, while CheckOrderStatusIssendOut takes it as a string with a WebShopInfo
    /// instead of an IWebShop.
    /// </summary>
    public interface IOrderOperator
    {
        /// <param name="task"></param>
        /// <param name="_webshop"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="status"></param>
        /// <param name="dataType"> 1 全部, 2. 旗帜变更订单, 3.新增订单</param>
        /// <returns></returns>
        object GetWebOrderIdList(TaskInfo task, IWebShop _webshop, DateTime? startTime, DateTime? endTime, string status, int dataType=1);
        /// <param name="task"></param>
        /// <param name="_webshop"></param>
        /// <param name="pageSize"></param>
        /// <param name="pageNo"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="status"></param>
        /// <param name="dataType"> 1 全部, 2. 旗帜变更订单, 3.新增订单</param>
        /// <returns></returns>
        object GetWebOrderSummaryList(TaskInfo task, IWebShop _webshop, int pageSize, int pageNo, DateTime? startTime, DateTime? endTime, string status, int retry = 3, int dataType =1);
        /// <param name="task"></param>
        /// <returns></returns>
        object GetWebOrderBuyerInfo(TaskInfo task, IWebShop _webshop, long tid);

        /// <summary>
        /// 发货通知
        /// </summary>
        /// <param name="task"></param>
        /// <returns></returns>
        object UpdateWebOrderStatus(TaskInfo task, IWebShop _webshop, string strOrderID, string strExpressCompanyID, string strExpressNo, bool isSplit, string childOrderIDs);


        /// <summary>
        /// 发货通知 针对历史单据回写用
        /// </summary>
        /// <param name="task"></param>
        /// <param name="_webshop"></param>
        /// <param name="strOrderID"></param>
        /// <param name="strExpressCompanyID"></param>
        /// <param name="strExpressNO"></param>
        /// <param name="isSplit"></param>
        /// <param name="childOrderIDs"></param>
        /// <returns></returns>
        object UpdateWebOrderOfflineStatus(TaskInfo task, IWebShop _webshop, string strOrderID, string strExpressCompanyID, string strExpressNO, bool isSplit, string childOrderIDs);

        /// <summary>
        /// 批量发货
        /// </summary>
        /// <param name="task"></param>
        /// <param name="_webshop"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        object LogisticsBatchSendOrders(TaskInfo task, IWebShop _webshop, List<Dictionary<String, String>> data);

        /// <summary>
        /// 检查订单状态是否已发货。
        /// </summary>
        /// <param name="_webshop"></param>
        /// <param name="tid"></param>
        /// <returns></returns>
        bool CheckOrderStatusIssendOut(WebShopInfo _webshop, string tid);

    }
}
