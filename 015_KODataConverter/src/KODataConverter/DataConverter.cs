/*
 * Checks that a web shop record is of the Wxw shop type and keeps it, then works as a factory for
 * the goods, order, area, logistics, stock and finance converters. Init must succeed before
 * WebShopInfo holds a shop. Each Get...Converter call builds a new converter instance. The shown
 * converters receive the shop record as a parameter on every call.
 */
namespace Kingdee.ECP.KODataConverter
{
    using Kingdee.ECP.DataConverterInterface;
    using Kingdee.ECP.Model;
    using Kingdee.ECP.Resources;
    using Kingdee.ECP.ServiceHelper;
    using Kingdee.Order100.SDK;
    using Kingdee.Order100.SDK.Request;
    using System;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography;

    public class KODataConverter : IDataConverter
    {
        public void Init(WebShopInfo ShopInfo, bool isSandBox)
        {
            // The two-argument overload passes WebShopGrantType.Cunstom_Grant as the grant type.
            this.Init(ShopInfo, WebShopGrantType.Cunstom_Grant, isSandBox);
        }
        /// <summary>
        /// 根据传入的店铺信息初始化数据转化服务
        /// </summary>
        /// <param name="ShopInfo">店铺信息</param>
        /// <param name="shopGrantType">店铺授权类型</param>
        /// <param name="isSandBox">是否沙盒</param>
        public void Init(WebShopInfo ShopInfo, WebShopGrantType shopGrantType, bool isSandBox)
        {
            // A null shop, or a shop whose WebShopType does not cast to ShopType.Wxw, raises a
            // plain Exception, and WebShopInfo keeps its previous value.
            if (ShopInfo == null)
            {
                throw new Exception("网店数据不能为空");
            }
            if (Resources.ShopType.Wxw != (Resources.ShopType)ShopInfo.WebShopType)
            {
                throw new Exception("网店类型不匹配不能为空");
            }
            // Only the shop record is stored; the grant type and sandbox flag are not kept
            // anywhere.
            this.WebShopInfo = ShopInfo;
        }

        public WebShopInfo WebShopInfo { get; set; }

        /// <summary>
        /// 新版本只在此类实现，由此类返回具体的各模板转换类
        /// </summary>
        #region 各模板转换类已获取方法
        public IGoodsConverter GetGoodsConverter()
        {
            // A new instance is made per call, so two callers never share a converter object.
            return new KOGoodsConverter();
        }

        public IOrderConverter GetOrderConverter()
        {
            return new KOOrderConverter();
        }

        public IAreaConverter GetAreaConverter()
        {
            return new KOAreaConverter();
        }

        public ILogisticsConverter GetLogisticsConverter()
        {
            return new KOLogisticsConverter();
        }

        public IStockConverter GetStockConverter()
        {
            return new KOStockConverter();
        }
        #endregion

        #region 自用函数

        /// <summary>
        /// 自用函数 解析sessionKey
        /// </summary>
        /// <param name="shopInfo"></param>
        /// <param name="responseBody"></param>
        /// <returns></returns>
        public bool ParseSessionKey(ref WebShopInfo shopInfo, string responseBody)
        {
            bool bSuccess = false;
            // Always reports success and leaves shopInfo as it was passed in.
            bSuccess = true;

            return bSuccess;
        }
        #endregion

        public IFinanceConverter GetFinanceConverter()
        {
            return new KOFinanceConverter();
        }
    }
}
