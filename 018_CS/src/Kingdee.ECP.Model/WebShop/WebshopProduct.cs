/*
 * Holds one shop product record as a plain data object. Each public property reads and writes its
 * own private field directly, with no checks and no link to any other property. Category,
 * property, bind and sale-property data each appear as a pair: a raw string and a matching _str
 * string. Numbers and dates that may be missing are nullable, so null means no value was supplied
 * rather than zero.
 */
using System;

namespace Kingdee.ECP.Model
{
    /// <summary>
    /// WebshopProduct:实体类
    /// </summary>
    public class WebshopProduct
    {
        #region Model
        /// <summary>
        /// id and sale_num are plain ints, so they read 0 when never set. This cannot be told apart
        /// from a real 0.
        /// </summary>
        private int id;
        private string webshop_id;
        /// <summary>
        /// product_id is a nullable long, so a missing product reads null rather than 0.
        /// </summary>
        private long? product_id;
        private string outer_id;
        private string tsc;
        private string name;
        /// <summary>
        /// A null created or modified time means the source gave no date. It is not
        /// DateTime.MinValue.
        /// </summary>
        private DateTime? createdTime;
        private DateTime? modifiedTime;
        /// <summary>
        /// cid is nullable, while cat_name is a separate string that nothing here keeps in step
        /// with it.
        /// </summary>
        private int? cid;
        private string cat_name;
        private string props;
        private string props_str;
        private string binds;
        private string binds_str;
        private string sale_props;
        private string sale_props_str;
        private string customer_props;
        private string property_alias;
        /// <summary>
        /// The three prices are nullable doubles. A missing price is null, and since double is
        /// binary floating point, a value such as 0.1 is stored only approximately.
        /// </summary>
        private double? price;
        private double? shop_price;
        private double? standard_price;
        private string desc;
        /// <summary>
        /// status and vertical_market are nullable ints that hold numeric codes. No enum is applied
        /// here, so any int value is accepted.
        /// </summary>
        private int? status;
        private int sale_num;
        private int? vertical_market;
        public int Id
        {
            set { this.id = value; }
            get { return this.id; }
        }
        public string Webshop_id
        {
            set { this.webshop_id = value; }
            get { return this.webshop_id; }
        }
        /// <summary>
        /// Assigning null clears the product ID, and reading it back gives null.
        /// </summary>
        public long? Product_id
        {
            set { this.product_id = value; }
            get { return this.product_id; }
        }
        public string Outer_id
        {
            set { this.outer_id = value; }
            get { return this.outer_id; }
        }
        public string Tsc
        {
            set { this.tsc = value; }
            get { return this.tsc; }
        }
        public string Name
        {
            set { this.name = value; }
            get { return this.name; }
        }
        public DateTime? CreatedTime
        {
            set { this.createdTime = value; }
            get { return this.createdTime; }
        }
        public DateTime? ModifiedTime
        {
            set { this.modifiedTime = value; }
            get { return this.modifiedTime; }
        }
        public int? Cid
        {
            set { this.cid = value; }
            get { return this.cid; }
        }
        public string Cat_name
        {
            set { this.cat_name = value; }
            get { return this.cat_name; }
        }
        public string Props
        {
            set { this.props = value; }
            get { return this.props; }
        }
        public string Props_str
        {
            set { this.props_str = value; }
            get { return this.props_str; }
        }
        public string Binds
        {
            set { this.binds = value; }
            get { return this.binds; }
        }
        public string Binds_str
        {
            set { this.binds_str = value; }
            get { return this.binds_str; }
        }
        public string Sale_props
        {
            set { this.sale_props = value; }
            get { return this.sale_props; }
        }
        public string Sale_props_str
        {
            set { this.sale_props_str = value; }
            get { return this.sale_props_str; }
        }
        public string Customer_props
        {
            set { this.customer_props = value; }
            get { return this.customer_props; }
        }
        public string Property_alias
        {
            set { this.property_alias = value; }
            get { return this.property_alias; }
        }
        /// <summary>
        /// The setter accepts any double, including negative, NaN or infinite values.
        /// </summary>
        public double? Price
        {
            set { this.price = value; }
            get { return this.price; }
        }
        public double? Shop_price
        {
            set { this.shop_price = value; }
            get { return this.shop_price; }
        }
        public double? Standard_price
        {
            set { this.standard_price = value; }
            get { return this.standard_price; }
        }
        public string Desc
        {
            set { this.desc = value; }
            get { return this.desc; }
        }
        public int? Status
        {
            set { this.status = value; }
            get { return this.status; }
        }
        /// <summary>
        /// Sale_num is not nullable, so it never reads null and defaults to 0.
        /// </summary>
        public int Sale_num
        {
            set { this.sale_num = value; }
            get { return this.sale_num; }
        }
        /// <summary>
        /// Vertical_market reads null until it is assigned.
        /// </summary>
        public int? Vertical_market
        {
            set { this.vertical_market = value; }
            get { return this.vertical_market; }
        }
        #endregion Model
    }
}
