/*
 * Mapping row pairing one materiel attribute, given by type, code and name, with a web attribute
 * type and name for a given shop. Each property is a plain read and write of its private field, so
 * nothing checks that the materiel side and the web side belong together.
 */
namespace Kingdee.ECP.Model
{
    public class GoodsToMaterielAttr
    {
        /// <summary>
        /// Integer key, 0 until assigned.
        /// </summary>
        private int id;
        /// <summary>
        /// Shop ID and name are stored independently; setting one does not update the other.
        /// </summary>
        private string webshopID;
        private string webshopName;
        private string materielCode;
        private string materielName;
        /// <summary>
        /// Attribute type, code and name describe the materiel-side attribute; none has a default,
        /// so unset ones read as null.
        /// </summary>
        private string attrType;
        private string attrCode;
        private string attrName;
        /// <summary>
        /// Web-side counterparts of AttrType and AttrName; the class has no web-side code field.
        /// </summary>
        private string webAttrType;
        private string webAttrName;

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
        public string WebshopID
        {
            get
            {
                return webshopID;
            }
            set
            {
                webshopID = value;
            }
        }
        public string WebshopName
        {
            get
            {
                return webshopName;
            }
            set
            {
                webshopName = value;
            }
        }
        /// <summary>
        /// Materiel code and name are held here as plain text, not looked up by this class.
        /// </summary>
        public string MaterielCode
        {
            get
            {
                return materielCode;
            }
            set
            {
                materielCode = value;
            }
        }
        public string MaterielName
        {
            get
            {
                return materielName;
            }
            set
            {
                materielName = value;
            }
        }
        public string AttrType
        {
            get
            {
                return attrType;
            }
            set
            {
                attrType = value;
            }
        }
        public string AttrCode
        {
            get
            {
                return attrCode;
            }
            set
            {
                attrCode = value;
            }
        }
        public string AttrName
        {
            get
            {
                return attrName;
            }
            set
            {
                attrName = value;
            }
        }
        public string WebAttrType
        {
            get
            {
                return webAttrType;
            }
            set
            {
                webAttrType = value;
            }
        }

        public string WebAttrName
        {
            get
            {
                return webAttrName;
            }
            set
            {
                webAttrName = value;
            }
        }
    }
}
