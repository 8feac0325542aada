namespace Kingdee.StockTactics
{
    /// <summary>
    /// 基础仓库对象
    /// </summary>
    public class BaseStock
    {
        /// <summary>
        /// 物理标识
        /// </summary>
        public int FID { get; set; }
        /// <summary>
        /// 物理编号
        /// </summary>
        public int FStockID { get; set; }
        /// <summary>
        /// 物理唯一标识
        /// </summary>
        public string FNumber { get; set; }
        /// <summary>
        /// 物理名称
        /// </summary>
        public string FStockName { get; set; }
        /// <summary>
        /// 平台
        /// </summary>
        public string FSPID { get; set; }
        /// <summary>
        /// 平台
        /// </summary>
        public string FSPName { get; set; }
        /// <summary>
        /// 平台
        /// </summary>
        public string FSPNumber { get; set; }
    }
}
