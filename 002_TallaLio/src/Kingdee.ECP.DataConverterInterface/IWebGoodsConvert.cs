#region

using System.Collections.Generic;
using Kingdee.ECP.Model;

#endregion

namespace Kingdee.ECP.DataConverterInterface
{
    /// <summary>
    /// 商品信息解析接口
    /// </summary>
    public interface IGoodsConverter
    {
        /// <summary>
        /// 解析商品数量
        /// </summary>
        /// <param name="task">任务对象</param>
        /// <param name="shopInfo">店铺对象</param>
        /// <param name="responseBody">响应体</param>
        /// <returns>商品数量</returns>
        int ConvertGoodsCount(TaskInfo task, WebShopInfo shopInfo, object responseBody);

        /// <summary>
        /// 解析商品集合
        /// </summary>
        /// <param name="task">任务对象</param>
        /// <param name="shopInfo">店铺对象</param>
        /// <param name="responseBody">响应体</param>
        /// <returns>商品集合</returns>
        List<WebshopGoods> ConvertGoodsSummaryList(TaskInfo task, WebShopInfo shopInfo, object responseBody);

        /// <summary>
        /// 合并商品详情
        /// </summary>
        /// <param name="task">任务对象</param>
        /// <param name="shopInfo">店铺对象</param>
        /// <param name="responseBody">响应体</param>
        /// <param name="origianlGoods">原始商品对象</param>
        /// <returns>商品对象</returns>
        WebshopGoods CombineGoodsDetail(TaskInfo task, WebShopInfo shopInfo, object responseBody,
            WebshopGoods origianlGoods);

        /// <summary>
        /// 解析商品详情
        /// </summary>
        /// <param name="task">任务对象</param>
        /// <param name="shopInfo">店铺对象</param>
        /// <param name="responseBody">响应体</param>
        /// <param name="origianlGoods">原始商品对象</param>
        /// <returns>响应状态</returns>
        bool ConvertGoodsDetail(TaskInfo task, WebShopInfo shopInfo, object responseBody, WebshopGoods origianlGoods);

        /// <summary>
        /// 解析商品分类信息
        /// </summary>
        /// <param name="task">任务对象</param>
        /// <param name="shopInfo">店铺对象</param>
        /// <param name="responseBody">响应体</param>
        /// <returns>商品分类集合</returns>
        List<WebshopGoodsCatalog> ConvertItemCats(TaskInfo task, WebShopInfo shopInfo, object responseBody);

        /// <summary>
        /// 解析指定商品分类的属性名称列表
        /// </summary>
        /// <param name="task">任务对象</param>
        /// <param name="shopInfo">店铺对象</param>
        /// <param name="cid">商品分类标识</param>
        /// <param name="responseBody">响应体</param>
        /// <returns>属性名称列表</returns>
        List<WebAttrName> ConvertItemProps(TaskInfo task, WebShopInfo shopInfo, long cid, object responseBody);

        /// <summary>
        /// 解析指定属性名称的属性取值列表
        /// </summary>
        /// <param name="task">任务对象</param>
        /// <param name="shopInfo">店铺对象</param>
        /// <param name="cid">属性名称</param>
        /// <param name="responseBody">响应体</param>
        /// <returns>属性取值集合</returns>
        List<WebAttrValue> ConvertPropValues(TaskInfo task, WebShopInfo shopInfo, string cid, object responseBody);

        /// <summary>
        /// 解析指定商品的SKU列表
        /// </summary>
        /// <param name="task">任务对象</param>
        /// <param name="shopInfo">店铺对象</param>
        /// <param name="responseBody">响应体</param>
        /// <returns>SKU列表</returns>
        List<WebSKU> ConvertSkus(TaskInfo task, WebShopInfo shopInfo, object responseBody);
    }
}
