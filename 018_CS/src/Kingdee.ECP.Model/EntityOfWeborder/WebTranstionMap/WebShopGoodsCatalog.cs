/*
 * One category node from a web shop's goods catalog, with its ID, name, parent flag and parent ID,
 * plus the shop's site and identity. Nodes refer to a parent only by the ParentCid number, so this
 * class holds no child list or parent reference, and a tree must be rebuilt by matching ParentCid
 * against Cid.
 */
using Kingdee.ECP.Resources;

namespace Kingdee.ECP.Model
{
    public class WebshopGoodsCatalog : IDataSource
    {

        private int id;
        private string webshopWebSite;
        /// <summary>
        /// Stored as long, while ParentCid below is int; comparing the two widens ParentCid to
        /// long.
        /// </summary>
        private long cid;
        private string cat_name;
        /// <summary>
        /// Plain bool defaulting to false, so a node with no value set reads as not a parent.
        /// </summary>
        private bool is_parent;
        /// <summary>
        /// 0 when unassigned, the same as the default Cid.
        /// </summary>
        private int parentCid;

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
        /// 内码
        /// </summary>
        public int Id
        {
            // The setter is written before the getter; the order has no effect.
            set
            {
                id = value;
            }
            get
            {
                return id;
            }
        }

        /// <summary>
        /// 店铺地址
        /// </summary>
        public string WebshopWebSite
        {
            set
            {
                webshopWebSite = value;
            }
            get
            {
                return webshopWebSite;
            }
        }


        /// <summary>
        /// 淘宝类目ID
        /// </summary>
        public long Cid
        {
            set
            {
                cid = value;
            }
            get
            {
                return cid;
            }
        }

        /// <summary>
        /// 淘宝类目类型名称
        /// </summary>
        public string Cat_name
        {
            set
            {
                cat_name = value;
            }
            get
            {
                return cat_name;
            }
        }

        /// <summary>
        /// 是否为父节点
        /// </summary>
        public bool Is_parent
        {
            set
            {
                is_parent = value;
            }
            get
            {
                return is_parent;
            }
        }

        public int ParentCid
        {
            set
            {
                parentCid = value;
            }
            get
            {
                return parentCid;
            }
        }

    }
}
