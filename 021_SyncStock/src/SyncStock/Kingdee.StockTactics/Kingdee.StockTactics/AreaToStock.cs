namespace Kingdee.StockTactics
{
    /// <summary>
    /// Inherits BaseStock; AreaID is an int, so an unset value reads 0, while the text fields
    /// default to null.
    /// </summary>
    public class AreaToStock : BaseStock
    {
        #region 属性

        /// <summary>
        /// 地区名
        /// </summary>
        public string FProvince { get; set; }
        /// <summary>
        /// 城市
        /// </summary>
        public string FCity { get; set; }
        /// <summary>
        /// 区县
        /// </summary>
        public string FCounty { get; set; }
        /// <summary>
        /// 具体对应的地址
        /// </summary>
        public string FAddress { get; set; }

        /// <summary>
        /// 对应的地区ID
        /// </summary>
        public int AreaID { get; set; }

        #endregion
    }
}
