#region

using System;
using System.Collections.Generic;
using Kingdee.ECP.Model;

#endregion

namespace Kingdee.ECP.DataConverterInterface
{
    /// <summary>
    /// 订单信息解析接口
    /// </summary>
    public interface IOrderConverter
    {
        /// <summary>
        /// 解析订单数量
        /// </summary>
        /// <param name="task">任务对象</param>
        /// <param name="shopInfo">店铺对象</param>
        /// <param name="responseBody">响应体</param>
        /// <returns>商城订单数量</returns>
        int ConvertWebOrderCount(TaskInfo task, WebShopInfo shopInfo, object responseBody);

        /// <summary>
        /// 解析订单集合
        /// </summary>
        /// <param name="task">任务对象</param>
        /// <param name="shopInfo">店铺对象</param>
        /// <param name="strState">所有需要下载的订单交易状态</param>
        /// <param name="responseBody">响应体</param>
        /// <param name="ChekHasToSave">是否需要继续下载判断委托</param>
        /// <param name="CheckIsUpdateAmount">修改交易数量需要较少订单交易时间判断委托</param>
        /// <returns>订单集合</returns>
        List<Trade> ConvertWebOrderSummaryList(TaskInfo task, WebShopInfo shopInfo, object responseBody,
            List<string> strState,
            Func<string, DateTime, int> ChekHasToSave,
            Func<string, bool> CheckIsUpdateAmount);

        /// <summary>
        /// 合并(组装)订单买家信息
        /// </summary>
        /// <param name="task">任务对象</param>
        /// <param name="shopInfo">店铺对象</param>
        /// <param name="responseBody">响应体</param>
        /// <param name="origianlOrder">原始订单对象</param>
        /// <returns>交易对象</returns>
        Trade ConvertWebOrderBuyerInfo(TaskInfo task, WebShopInfo shopInfo, object responseBody, Trade origianlOrder);

        /// <summary>
        /// 解析订单发货后的订单状态变化
        /// </summary>
        /// <param name="task">任务对象</param>
        /// <param name="shopInfo">店铺对象</param>
        /// <param name="responseBody">响应体</param>
        /// <param name="strExpressCompanyID">物流公司标识</param>
        /// <param name="errorMsg">错误消息</param>
        /// <returns>物流更新状态</returns>
        bool ConvertUpdateWebOrderStatus(TaskInfo task, WebShopInfo shopInfo, object responseBody,
            string strExpressCompanyID, ref string errorMsg);

        /// <summary>
        /// 解析订单发货后的订单状态变化（无物流发货）
        /// </summary>
        /// <param name="task">任务对象</param>
        /// <param name="shopInfo">店铺对象</param>
        /// <param name="responseBody">响应体</param>
        /// <param name="strExpressCompanyID">物流公司标识</param>
        /// <param name="errorMsg">错误消息</param>
        /// <returns>物流更新状态</returns>
        bool ConvertUpdateWebOrderOfflineStatus(TaskInfo task, WebShopInfo shopInfo, object responseBody,
            string strExpressCompanyID, ref string errorMsg);
    }
}
