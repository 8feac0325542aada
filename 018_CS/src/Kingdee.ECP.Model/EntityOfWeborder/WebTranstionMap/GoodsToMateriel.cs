/*
 * Mapping row that links a web goods value to a materiel code, name, unit and assistant attribute;
 * properties are plain reads and writes of private fields with no checks.
 */
namespace Kingdee.ECP.Model
{
    public class GoodsToMateriel
    {

        /// <summary>
        /// Defaults to 0 until set; the strings below default to null, not empty.
        /// </summary>
        private int id;
        private string webGoods;
        private string materielCode;
        private string materielName;
        private string unit;
        private string assistantAttr;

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

        /// <summary>
        /// Holds the web-side goods value as given; no trimming or format check is done.
        /// </summary>
        public string WebGoods
        {
            get
            {
                return webGoods;
            }
            set
            {
                webGoods = value;
            }
        }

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
        public string Unit
        {
            get
            {
                return unit;
            }
            set
            {
                unit = value;
            }
        }
        /// <summary>
        /// Stored as one string with no parsing here.
        /// </summary>
        public string AssistantAttr
        {
            get
            {
                return assistantAttr;
            }
            set
            {
                assistantAttr = value;
            }
        }
    }
}
