/*
 * Each call creates a new KOShop or KOTPL, initialises it with the given info and sandbox flag,
 * and returns it behind its interface, so callers never share an instance.
 */
using Kingdee.ECP.KOSDKFacade;
using Kingdee.ECP.Model;
using Kingdee.ECP.SDKInterface;

namespace Kingdee.ECP.SDKFactory
{
    public class SDKManager
    {
        public static IWebShop GetWebShop(WebShopInfo ShopInfo)
        {
            // The one-argument overload fixes isSandBox to false.
            return GetWebShop(ShopInfo, false);
        }

        public static IWebShop GetWebShop(WebShopInfo ShopInfo, bool isSandBox)
        {
            IWebShop shop = new KOShop();
            ShopKey key = default(ShopKey);
            key.shopType = ShopInfo.WebShopType;
            key.saleMode = ShopInfo.SaleMode;
            key.IsSandBox = ShopInfo.IsSandbox;
            key.WebShopID = ShopInfo.WebshopID;
            // Init receives the isSandBox argument, not ShopInfo.IsSandbox.
            shop.Init(ShopInfo, isSandBox);
            return shop;
        }

        public static IWebTPL GetWebTPL(WebTPLInfo TPLInfo)
        {
            return GetWebTPL(TPLInfo, false);
        }

        public static IWebTPL GetWebTPL(WebTPLInfo TPLInfo, bool isSandBox)
        {
            IWebTPL tpl = new KOTPL();
            tpl.Init(TPLInfo, isSandBox);
            return tpl;
        }
    }
}
