#region

using System.Collections.Generic;
using Kingdee.ECP.Model;

#endregion

namespace Kingdee.ECP.DataConverterInterface
{
    /// <summary>
    /// 物流基础资料信息解析接口
    /// </summary>
    public interface ILogisticsConverter
    {
        /// <summary>
        /// 将商城物流响应转换为核心数据（将内部GetProperty集合组装成核心数据）
        /// </summary>
        /// <param name="task">同步任务信息</param>
        /// <param name="shopInfo">当前店铺信息</param>
        /// <param name="responseBody">商城响应</param>
        /// <returns>核心数据</returns>
        List<WebLogisticsCompany> ConvertLogistics(TaskInfo task, WebShopInfo shopInfo, object responseBody);

        /// <summary>
        /// 根据交易编码号下载其物流轨迹
        /// </summary>
        /// <param name="task">任务对象</param>
        /// <param name="shopInfo">店铺对象</param>
        /// <param name="responseBody">响应体</param>
        /// <returns>能解析出的物流轨迹字符串</returns>
        string ConvertGetExpressTraceInfo(TaskInfo task, WebShopInfo shopInfo, object responseBody, string strTradeID);
    }
}
