/*
 * Account record for one web shop, carrying the shop type, internal FID and shop ID that each
 * IDataSource entity here also holds, plus account code, name, type, status and linked order.
 */
using Kingdee.ECP.Resources;

namespace Kingdee.ECP.Model
{
    public class WebAccount : IDataSource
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

        public string AccountCode
        {
            get;

            set;
        }

        public long AccountId
        {
            get;

            set;
        }

        public string AccountName
        {
            get;

            set;
        }

        public long AccountType
        {
            get;

            set;
        }

        /// <summary>
        /// Creation and change times are kept as raw strings; nothing here parses them.
        /// </summary>
        public string GmtCreate
        {
            get;

            set;
        }

        public string GmtModified
        {
            get;

            set;
        }

        public long RelatedOrder
        {
            get;

            set;
        }

        public long Status
        {
            get;

            set;
        }
    }
}
