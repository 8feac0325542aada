using System;

namespace Kingdee.ECP.Model
{
    /// <summary>
    /// AutoEndModifyTime is a non-nullable DateTime, so an unset value reads as DateTime.MinValue
    /// rather than null.
    /// </summary>
    public class WebAccountShopModel
    {
        /// <summary>
        /// 店铺ID
        /// </summary>
        public string WebShopID { get; set; }
        /// <summary>
        /// 店铺名称
        /// </summary>
        public String WebShopName { get; set; }

        /// <summary>
        /// 订单下载截至日期
        /// </summary>
        public DateTime AutoEndModifyTime { get; set; }
    }
}
