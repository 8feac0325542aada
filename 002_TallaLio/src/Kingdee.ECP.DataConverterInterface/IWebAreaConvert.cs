#region

using System.Collections.Generic;
using Kingdee.ECP.Model;

#endregion

namespace Kingdee.ECP.DataConverterInterface
{
    /// <summary>
    /// 商城地区基础资料信息解析接口
    /// </summary>
    public interface IAreaConverter
    {
        /// <summary>
        /// 将商城地区基础资料响应转换为核心数据（将内部GetProperty集合组装成核心数据）
        /// </summary>
        /// <param name="task">同步任务信息</param>
        /// <param name="shopInfo">当前店铺信息</param>
        /// <param name="responseBody">商城响应</param>
        /// <returns>核心数据</returns>
        List<WebArea> ConvertArea(TaskInfo task, WebShopInfo shopInfo, object responseBody);
    }
}
