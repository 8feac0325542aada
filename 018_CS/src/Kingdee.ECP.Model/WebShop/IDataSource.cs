using Kingdee.ECP.Resources;

namespace Kingdee.ECP.Model
{
    /// <summary>
    /// 商城数据来源
    /// </summary>
    public interface IDataSource
    {
        /// <summary>
        /// 商城类型
        /// </summary>
        ShopType WebShopType { set; get; }
        /// <summary>
        /// 商城FID
        /// </summary>
        long WebShopFID { set; get; }
        /// <summary>
        /// 商城ID
        /// </summary>
        string WebshopID { set; get; }
    }
}
