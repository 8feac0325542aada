/*
 * SKU record for an item in a web shop, holding IDs, outer code, price, properties, stock
 * quantity, status and names, along with the usual shop identity of an IDataSource entity.
 */
using Kingdee.ECP.Resources;

namespace Kingdee.ECP.Model
{
    public class WebSKU : IDataSource
    {
        public ShopType WebShopType
        {
            get;

            set;
        }

        public long WebShopFID
        {
            get;

            set;
        }

        public string WebshopID
        {
            get;

            set;
        }

        /// <summary>
        /// Created and Modified are raw strings; nothing here parses them into dates.
        /// </summary>
        public string Created
        {
            get;

            set;
        }

        public string Iid
        {
            get;

            set;
        }

        public string Modified
        {
            get;

            set;
        }

        public string NumIid
        {
            get;

            set;
        }

        public string OuterId
        {
            get;

            set;
        }

        /// <summary>
        /// Price is text while Quantity is a long, so arithmetic on price needs parsing first.
        /// </summary>
        public string Price
        {
            get;

            set;
        }

        /// <summary>
        /// Properties and PropertiesName are stored unparsed.
        /// </summary>
        public string Properties
        {
            get;

            set;
        }

        public string PropertiesName
        {
            get;

            set;
        }

        public long Quantity
        {
            get;

            set;
        }

        public string SkuId
        {
            get;

            set;
        }

        public string Status
        {
            get;

            set;
        }

        /// <summary>
        /// SKU名称 售卖时的名称（例：红色 M码 的套装）
        /// </summary>
        public string FSKUName
        {
            // FSKUName and FSkuAliaName are separate values; neither falls back to the other when
            // null.
            get;
            set;
        }

        /// <summary>
        /// SKU展示名称
        /// </summary>
        public string FSkuAliaName
        {
            get;
            set;
        }
    }
}
