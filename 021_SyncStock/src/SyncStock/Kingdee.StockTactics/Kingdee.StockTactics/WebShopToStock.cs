namespace Kingdee.StockTactics
{
    /// <summary>
    /// 网店-库存
    /// </summary>
    public class WebShopToStock: BaseStock
    {
        #region 对应表字段

        /// <summary>
        /// 网店ID
        /// </summary>
        public string FWebShopID { get; set; }
        /// <summary>
        /// 网店名
        /// </summary>
        public string FWebShopName { get; set; }
        /// <summary>
        /// 网店类型
        /// </summary>
        public int FWebShopType { get; set; }
        #endregion
    }
}
