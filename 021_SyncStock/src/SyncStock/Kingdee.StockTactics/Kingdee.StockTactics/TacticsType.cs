namespace Kingdee.StockTactics
{
    /// <summary>
    /// 仓库策略类型
    /// </summary>
    public enum TacticsType
    {
        /// <summary>
        /// 全部
        /// </summary>
        None = 0,
        /// <summary>
        /// 网店
        /// </summary>
        WebShop = 1,
        /// <summary>
        /// 地区
        /// </summary>
        Area = 2,
        /// <summary>
        /// 货品
        /// </summary>
        Goods = 3,
    }
}
