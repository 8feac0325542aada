namespace Kingdee.StockTactics
{
    /// <summary>
    /// FSPID is a string here, whereas WarehouseItem.SPID is an int, so comparing the two needs an
    /// explicit conversion.
    /// </summary>
    public interface IStock
    {
        /// <summary>
        /// 内码
        /// </summary>
        int FID { get; set; }
        /// <summary>
        /// 仓库ID
        /// </summary>
        int FStockID { get; set; }
        /// <summary>
        /// 仓库编码
        /// </summary>
        string FNumber { get; set; }
        /// <summary>
        /// 仓库名称
        /// </summary>
        string FStockName { get; set; }
        /// <summary>
        /// SPID
        /// </summary>
        string FSPID { get; set; }
        /// <summary>
        /// 使用该策略的实体名称
        /// </summary>
        string FSPName { get; set; }
    }
}
