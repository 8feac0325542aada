/*
 * Value key for a shop, made of its type, sale mode, sandbox flag and shop ID; two keys are equal
 * only when all four match.
 */
using System;
using Kingdee.ECP.Resources;

namespace Kingdee.ECP.Model
{
    public struct ShopKey
    {
        public ShopType shopType;
        public ShopSaleMode saleMode;
        public bool IsSandBox;
        public string WebShopID;
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (!(obj is ShopKey))
            {
                return false;
            }
            // A boxed ShopKey is unboxed and compared by the typed overload below.
            return Equals((ShopKey)obj);
        }

        public bool Equals(ShopKey obj)
        {
            ShopKey key = obj;
            if (!shopType.Equals(key.shopType))
            {
                return false;
            }
            if (!saleMode.Equals(key.saleMode))
            {
                return false;
            }
            if (!IsSandBox.Equals(key.IsSandBox))
            {
                return false;
            }
            // Static string.Equals treats two nulls as equal and compares ordinally, so case
            // matters.
            if (!string.Equals(WebShopID, key.WebShopID))
            {
                return false;
            }
            return true;
        }
    }
}
