#region

using Kingdee.ECP.Model;
using Kingdee.ECP.Resources;

#endregion

namespace Kingdee.ECP.DataConverterInterface
{
    /// <summary>
    /// 解析商城响应对象的接口，“数据转换器”模式，将商城响应级数据转换为核心数据
    /// </summary>
    public interface IDataConverter
    {
        #region  属性

        /// <summary>
        /// 当前店铺信息
        /// </summary>
        WebShopInfo WebShopInfo { get; set; }

        #endregion

        #region  方法

        /// <summary>
        /// 初始化实例对象
        /// </summary>
        /// <param name="ShopInfo">当前授权店铺对象</param>
        /// <param name="isSandBox">是否沙箱环境</param>
        void Init(WebShopInfo ShopInfo, bool isSandBox);

        /// <summary>
        /// 初始化实例对象
        /// </summary>
        /// <param name="ShopInfo">当前授权店铺对象</param>
        /// <param name="shopGrantType">授权类型</param>
        /// <param name="isSandBox">是否沙箱环境</param>
        void Init(WebShopInfo ShopInfo, WebShopGrantType shopGrantType, bool isSandBox);

        /// <summary>
        /// 解析SessionKey并更新当前授权店铺对象
        /// </summary>
        /// <param name="shopInfo">当前授权店铺对象</param>
        /// <param name="responseBody">终端响应对象</param>
        /// <returns>结果标识</returns>
        bool ParseSessionKey(ref WebShopInfo shopInfo, string responseBody);

        /// <summary>
        /// 获取商品转换器
        /// </summary>
        /// <returns>商品转换器</returns>
        IGoodsConverter GetGoodsConverter();

        /// <summary>
        /// 获取订单转换器
        /// </summary>
        /// <returns>订单转换器</returns>
        IOrderConverter GetOrderConverter();

        /// <summary>
        /// 获取地区转换器
        /// </summary>
        /// <returns>地区转换器</returns>
        IAreaConverter GetAreaConverter();

        /// <summary>
        /// 获取物流转换器
        /// </summary>
        /// <returns>物流转换器</returns>
        ILogisticsConverter GetLogisticsConverter();

        /// <summary>
        /// 获取库存转换器
        /// </summary>
        /// <returns>库存转换器</returns>
        IStockConverter GetStockConverter();

        /// <summary>
        /// 获取结算转换器
        /// </summary>
        /// <returns>结算转换器</returns>
        IFinanceConverter GetFinanceConverter();
        #endregion
    }
}
