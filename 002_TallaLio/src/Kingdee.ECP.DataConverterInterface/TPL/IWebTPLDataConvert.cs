#region

using Kingdee.ECP.Model;
using Kingdee.ECP.Resources;

#endregion

namespace Kingdee.ECP.DataConverterInterface.TPL
{
    /// <summary>
    /// 解析商城响应对象的接口，“数据转换器”模式，将商城响应级数据转换为核心数据
    /// </summary>
    public interface ITPLDataConverter
    {
        /// <summary>
        /// 获取商品转换器
        /// </summary>
        /// <returns>商品转换器</returns>
        ITPLGoodsConverter GetTPLGoodsConverter();

        /// <summary>
        /// 获取供应商转换器
        /// </summary>
        /// <returns>供应商转换器</returns>
        ITPLVendorConverter GetTPLVendorConverter();

        /// <summary>
        /// 获取订单转换器
        /// </summary>
        /// <returns>订单转换器</returns>
        ITPLOrdersConverter GetTPLOrdersConverter();

        /// <summary>
        /// 获取库存转换器
        /// </summary>
        /// <returns>库存转换器</returns>
        ITPLStockConverter GetTPLStockConverter();
    }
}
