/*
 * Declares the callback signatures the timed scheduler uses for web shops, third-party warehouses
 * and parameterless jobs, and the message model for a member point change. The two NamespaceHolder
 * classes have no members; they only make the two namespaces exist.
 */
using System.Collections.Generic;
using Kingdee.ECP.Model;

namespace Kingdee.ECP.Bussiness
{
    /// <summary>定时执行调度（网店）：DownManager.FixTimeDoEvent</summary>
    public delegate void FixTimeDoDelegate(Dictionary<string, WebShopInfo> shopList);

    /// <summary>定时执行调度（第三方仓储）：DownManager.FixTPLTimeDoEvent</summary>
    public delegate void FixTPLTimeDoDelegate(List<WebTPLInfo> tplList);

    /// <summary>定时执行调度（会员、账务自动下载）：DownManager.FixVIPTimeDoEvent、FixAutoDownAccountTimeDoEvent</summary>
    public delegate void FixVIPTimeDoDelegate();
}

namespace Kingdee.ECP.Model
{
    /// <summary>
    /// 天猫会员积分变更消息（tmall_mei_PointChange）的内容，mobile为ERP会员手机号
    /// </summary>
    public class pointChange
    {
        public string mix_mobile { get; set; }
        public string mobile { get; set; }
        public string seller_name { get; set; }
        public long point { get; set; }
        public string biz_type { get; set; }
        public int type { get; set; }
        public string ext_info { get; set; }
        public string record_id { get; set; }
    }
}

// TPLOrdersBLL.cs 只引用这些命名空间（未用其中的类型）
namespace Kingdee.ECP.KODataConverter.ECPModelConverter.Y_MobileSalesOut { internal class NamespaceHolder { } }
namespace Kingdee.ECP.SQLServerDAL.TPL { internal class NamespaceHolder { } }
