/*
 * Describes one ERP field fed from an order field: its name, whether it must be non-null, its
 * type, length and default value. The class only stores these settings; nothing here enforces
 * IsNotNull, FieldType or Length or applies DefaultValue.
 */
namespace Kingdee.ECP.Model
{
    public   class WeborderFieldToERP
    {
        private int id;
        private string erpField;
        /// <summary>
        /// Plain bool, so false until set.
        /// </summary>
        private bool isNotNull;
        private string fieldType;
        /// <summary>
        /// 0 until set; this class gives 0 no special meaning.
        /// </summary>
        private int length;
        private string weborderField;
        /// <summary>
        /// Kept as a string whatever FieldType says; any conversion is left to the code that reads
        /// it.
        /// </summary>
        private string defaultValue;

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

        public string ErpField
        {
            get
            {
                return erpField;
            }
            set
            {
                erpField = value;
            }
        }

        public bool IsNotNull
        {
            get
            {
                return isNotNull;
            }
            set
            {
                isNotNull = value;
            }
        }

        public string FieldType
        {
            get
            {
                return fieldType;
            }
            set
            {
                fieldType = value;
            }
        }

        public int Length
        {
            get
            {
                return length;
            }
            set
            {
                length = value;
            }
        }

        /// <summary>
        /// Name of the source field as text; no check here that it exists.
        /// </summary>
        public string WeborderField
        {
            get
            {
                return weborderField;
            }
            set
            {
                weborderField = value;
            }
        }

        public string DefaultValue
        {
            get
            {
                return defaultValue;
            }
            set
            {
                defaultValue = value;
            }
        }

    }
}
