/*
 * Holds one logistics company as fetched for a shop. The IDataSource members link it to the shop
 * by type, FID and ID. The other properties carry the company's code, id, name, sequence and
 * remark. The constructor sets nothing, so strings start null and numbers 0.
 */
using Kingdee.ECP.Resources;

namespace Kingdee.ECP.Model
{
    public class WebLogisticsCompany : IDataSource
    {
        /// <summary>
        /// 商城类型
        /// </summary>
        public ShopType WebShopType { set; get; }
        /// <summary>
        /// 商城FID
        /// </summary>
        public long WebShopFID { set; get; }
        /// <summary>
        /// 商城ID
        /// </summary>
        public string WebshopID { set; get; }
        public string Code { set; get; }
        public long Id { set; get; }
        public string Name { set; get; }
        public string RegMailNo { set; get; }
        public int Sequence { set; get; }
        public string Remark { set; get; }
        public WebLogisticsCompany()
        {
        }
    }
}
