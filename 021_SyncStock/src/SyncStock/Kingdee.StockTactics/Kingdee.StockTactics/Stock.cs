namespace Kingdee.StockTactics
{
    /// <summary>
    /// 仓库(kis kdpos库存通用对象)
    /// </summary>
    public class Stock
    {
        /// <summary>
        /// 父项Id
        /// </summary>
        public int FParentID { get; set; }
        /// <summary>
        /// 项目Id
        /// </summary>
        public int FItemID { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string FName { get; set; }
        /// <summary>
        /// 编号
        /// </summary>
        public string FNumber { get; set; }
        /// <summary>
        ///  是否仓库管理模式
        /// </summary>
        public bool FIsStockMgr { get; set; }
        /// <summary>
        /// 是否末级
        /// </summary>
        public bool FDetail { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        public int FTypeID { get; set; }
        /// <summary>
        /// 全名
        /// </summary>
        public string FFullName { get; set; }
    }
}
