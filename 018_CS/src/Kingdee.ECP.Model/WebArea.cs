/*
 * Plain data holders for web-shop addresses and settings: WebArea is an area record, AreaInfo is a
 * receiving address split from country down to district, WebClient is a shop customer, and
 * SynchSetting is a named sync setting. WebArea and WebClient implement IDataSource and carry the
 * shop type, shop FID and shop ID alongside their own fields. None of them holds logic.
 */
using Kingdee.ECP.Resources;

namespace Kingdee.ECP.Model
{
    /// <summary>
    /// 网店地区
    /// </summary>
    public class WebArea : IDataSource
    {
        public ShopType WebShopType { set; get; }
        public long WebShopFID { set; get; }
        public string WebshopID { set; get; }
        public long Id { set; get; }
        public string Name { set; get; }
        public long ParentId { set; get; }
        public long Type { set; get; }
        public string Zip { set; get; }
    }

    /// <summary>
    /// 收货地区（国家、省、市、区）
    /// </summary>
    public class AreaInfo
    {
        public string Country { set; get; }
        public string Province { set; get; }
        public string City { set; get; }
        public string District { set; get; }
        public string ZipCode { set; get; }
    }

    /// <summary>
    /// 网店客户（IC_WebShopClient）
    /// </summary>
    public class WebClient : IDataSource
    {
        public ShopType WebShopType { set; get; }
        public long WebShopFID { set; get; }
        public string WebshopID { set; get; }
        public int FID { set; get; }
        public int ClassTypeID { set; get; }
        public string BillNo { set; get; }
        public string BuyerNick { set; get; }
        public string BuyerName { set; get; }
        public string BuyerEmail { set; get; }
        public string AlipayNo { set; get; }
        public string ReceiverName { set; get; }
        public string Province { set; get; }
        public string City { set; get; }
        public string District { set; get; }
        public string Address { set; get; }
        public string ZipCode { set; get; }
        public string Mobile { set; get; }
        public string Phone { set; get; }
        /// <summary>
        /// These are the numeric area IDs that go with the Province, City and District names above;
        /// they default to 0 when unset.
        /// </summary>
        public int ProvinceID { set; get; }
        public int CityID { set; get; }
        public int DistrictID { set; get; }
        public string Creator { set; get; }
        /// <summary>
        /// Defaults to the local time at which the object is constructed, so a client built without
        /// an explicit date is stamped with that moment rather than DateTime.MinValue.
        /// </summary>
        public System.DateTime CreateDate { set; get; } = System.DateTime.Now;
    }

    /// <summary>
    /// 同步设置（IC_SynchSetting）
    /// </summary>
    public class SynchSetting
    {
        public string FSettingName { set; get; }
        public string FSettingValue { set; get; }
        /// <summary>
        /// Stored as an int flag next to the text value; this class does not check or interpret it.
        /// </summary>
        public int FSynchChanged { set; get; }
        public string FDesc { set; get; }
        public string FWebShopID { set; get; }
        public int FWebShopFID { set; get; }
        public string FTaskId { set; get; }
    }
}
