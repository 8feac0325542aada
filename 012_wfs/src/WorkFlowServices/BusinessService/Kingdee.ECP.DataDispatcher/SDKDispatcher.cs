/*
 * Resolves the SDK client for a web shop or a third-party warehouse by forwarding to SDKManager.
 * The one-argument overloads pass false for isSandBox, so callers get the non-sandbox client
 * unless they ask for the sandbox.
 */
using Kingdee.ECP.SDKInterface;
using Kingdee.ECP.Model;
using Kingdee.ECP.SDKFactory;
using Kingdee.ECP.Resources;

namespace Kingdee.ECP.DataDispatcher
{
    public class SDKDispatcher
    {
        private static object obj = new object();

        public static IWebShop GetWebShop(WebShopInfo ShopInfo) {
            return GetWebShop(ShopInfo, false);
        }

        public static IWebShop GetWebShop(WebShopInfo ShopInfo, bool isSandBox)
        {
            return SDKManager.GetWebShop(ShopInfo, isSandBox);
        }

        public static IWebTPL GetWebTPL(WebTPLInfo TPLInfo) {
            return GetWebTPL(TPLInfo, false);
        }

        public static IWebTPL GetWebTPL(WebTPLInfo TPLInfo,bool isSandBox)
        { 
            return SDKManager.GetWebTPL(TPLInfo, isSandBox);
        }
    }
}
