/*
 * Attribute value record for a shop category: numeric IDs, value name and alias, property name,
 * sort order, status and change info, all as auto-properties with the IDataSource shop identity.
 */
using Kingdee.ECP.Resources;

namespace Kingdee.ECP.Model
{
    public class WebAttrValue : IDataSource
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

        public long Cid
        {
            get;

            set;
        }

        public bool IsParent
        {
            get;

            set;
        }

        /// <summary>
        /// ModifiedTime is held as a string and is not parsed here.
        /// </summary>
        public string ModifiedTime
        {
            get;

            set;
        }

        public string ModifiedType
        {
            get;

            set;
        }

        public string Name
        {
            get;

            set;
        }

        /// <summary>
        /// Name and NameAlias are separate; neither falls back to the other when null.
        /// </summary>
        public string NameAlias
        {
            get;

            set;
        }

        public long Pid
        {
            get;

            set;
        }

        public string PropName
        {
            get;

            set;
        }

        /// <summary>
        /// A long with no range check; 0 until set.
        /// </summary>
        public long SortOrder
        {
            get;

            set;
        }

        public string Status
        {
            get;

            set;
        }

        public long Vid
        {
            get;

            set;
        }
    }
}
