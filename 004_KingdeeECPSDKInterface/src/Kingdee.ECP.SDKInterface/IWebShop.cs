using Kingdee.ECP.Model;

using Kingdee.ECP.Resources;



namespace Kingdee.ECP.SDKInterface
{
    /// <summary>
    /// WebShopInfo is the only settable property; Init supplies shop info, grant type and sandbox
    /// mode together.
    /// </summary>
    public interface IWebShop
    {
        /// <summary>
        /// 返回WebShop类型
        /// </summary>
        ShopType WebShopType { get; }

        /// <summary>
        /// 获取WebShop的授权类型
        /// </summary>
        WebShopGrantType WebShopGrantType { get; }

        /// <summary>
        /// 返回WebShop的基本信息
        /// </summary>
        WebShopInfo WebShopInfo { set; get; }

        string AuthorizeUrl { get;  }

        string TokenUrl { get; }

        /// <summary>
        /// Read-only through this interface; the sandbox choice is passed to Init.
        /// </summary>
        bool IsSandbox { get; }

        /// <summary>
        /// 初始化WebShop基本信息
        /// </summary>
        /// <param name="ShopInfo"></param>
        void Init(WebShopInfo ShopInfo,bool isSandBox);

        /// <summary>
        /// Through this interface the grant type can only be supplied here, since WebShopGrantType
        /// has no setter.
        /// </summary>
        void Init(WebShopInfo ShopInfo, WebShopGrantType shopGrantType,bool isSandBox);

        /// <summary>
        /// 认证执行方法
        /// </summary>
        /// <returns></returns>
        bool UserIdentify();


        /// <summary>
        /// 刷新Token信息
        /// </summary>
        /// <returns></returns>
        string RefreshToken();

        /// <summary>
        /// 商品相关操作对象
        /// </summary>
        /// <returns></returns>
        IGoodsOperator GetGoodsOperator();

        /// <summary>
        /// 物流相关操作对象
        /// </summary>
        /// <returns></returns>
        ILogisticsOperator GetLogisticsOperator();

        /// <summary>
        /// 订单相关操作对象
        /// </summary>
        /// <returns></returns>
        IOrderOperator GetOrderOperator();

        /// <summary>
        /// 库存相关操作对象
        /// </summary>
        /// <returns></returns>
        IStockOperator GetStockOperator();

        IFinanceOperator GetFinanceOperator();

    }
}
