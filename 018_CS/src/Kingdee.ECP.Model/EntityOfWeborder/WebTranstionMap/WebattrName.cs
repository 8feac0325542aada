/*
 * Attribute name record tying a property name and value ID to a category ID and name, plus the
 * shop identity of an IDataSource entity; each value here is an int or a string held in a private
 * field.
 */
using Kingdee.ECP.Resources;

namespace Kingdee.ECP.Model
{
    public class WebAttrName : IDataSource
    {
        /// <summary>
        /// The ints below default to 0 until assigned, and the strings to null.
        /// </summary>
        private int id;
        /// <summary>
        /// Cid, Pid and Vid are int here but long in WebAttrValue, so copying those values here
        /// needs an explicit narrowing cast.
        /// </summary>
        private int cid;
        private string cat_name;
        private int pid;
        private string prop_name;
        private int vid;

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
        /// Declared before Id but behaves the same: a plain field read and write.
        /// </summary>
        public int Vid
        {
            get
            {
                return vid;
            }
            set
            {
                vid = value;
            }
        }

        public int Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        public int Cid
        {
            get
            {
                return cid;
            }
            set
            {
                cid = value;
            }
        }

        public string Cat_name
        {
            get
            {
                return cat_name;
            }
            set
            {
                cat_name = value;
            }
        }

        public int Pid
        {
            get
            {
                return pid;
            }
            set
            {
                pid = value;
            }
        }

        public string Prop_name
        {
            get
            {
                return prop_name;
            }
            set
            {
                prop_name = value;
            }
        }
    }
}
