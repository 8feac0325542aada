#region

using System.Collections.Generic;
using Kingdee.ECP.Model;

#endregion

namespace Kingdee.ECP.DataConverterInterface
{
    /// <summary>
    /// 库存信息解析接口
    /// </summary>
    public interface IStockConverter
    {
        /// <summary>
        /// 解析回写SKU库存结果
        /// </summary>
        /// <param name="task">任务对象</param>
        /// <param name="shopInfo">店铺对象</param>
        /// <param name="responseBody">响应体</param>
        /// <returns>状态消息</returns>
        string ConvertUpdateSKUStockResult(TaskInfo task, WebShopInfo shopInfo, object responseBody);

        /// <summary>
        /// 解析回写SKU库存结果
        /// </summary>
        /// <param name="task">任务对象</param>
        /// <param name="shopInfo">店铺对象</param>
        /// <param name="responseBody">响应体</param>
        /// <param name="accessCodes">成功更新的编码集合</param>
        /// <param name="ignoreCodes">已更新或已抛弃的同步堆栈</param>
        /// <returns>状态消息</returns>
        string ConvertUpdateSKUStockResult(TaskInfo task, WebShopInfo shopInfo, object responseBody,
            HashSet<string> accessCodes, HashSet<string> ignoreCodes);
    }
}
