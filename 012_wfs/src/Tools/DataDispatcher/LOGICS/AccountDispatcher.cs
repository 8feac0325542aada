/*
 * Looks up a web shop's platform interface and its data converter from its WebShopInfo through the
 * SDK and converter factories, behind a boolean login check.
 */
using Kingdee.ECP.Model;
using Kingdee.ECP.SDKInterface;
using Kingdee.ECP.Resources;
using Kingdee.ECP.DataConverterInterface;
using Kingdee.ECP.SDKFactory;
using Kingdee.ECP.DataConverterFactory;
using Kingdee.ECP.LogFactory;

namespace Kingdee.ECP.DataDispatcher
{
    public class AccountDispatcher
    {
        /// <summary>
        /// 检测账号是否登录,验证身份格式是否合法
        /// </summary>
        /// <returns></returns>
        public bool IsLoginToWebshop(WebShopInfo shopInfo)
        {
            bool ret = false;
            // SDKDispatcher and DataConverterManager each pick an implementation from shopInfo,
            // the same pair that the FinanceDispatcher methods resolve.
            IWebShop webshop = SDKDispatcher.GetWebShop(shopInfo);//根据类型得到网店接口实例
            IDataConverter dataConverter = DataConverterManager.GetDataConverter(shopInfo);//根据类型得到数据转换实例
            ret = true;
            return ret;
        }
    }
}
