namespace Kingdee.StockTactics
{
    /// <summary>
    /// 货品-仓库 中间类
    /// </summary>
    public class WarehouseItem:BaseStock
    {
        /// <summary>
        /// 货品ID
        /// </summary>
        public int FItemID { get; set; }
        /// <summary>
        /// 货品编号
        /// </summary>
        public string FItemNumber { get; set; }
        /// <summary>
        /// 货品名称
        /// </summary>
        public string FItemName { get; set; }
        /// <summary>
        /// 型号
        /// </summary>
        public string FModel { get; set; }
        /// <summary>
        /// 条形码
        /// </summary>
        public string FBarCode { get; set; }

        /// <summary>
        /// 网店ID
        /// </summary>
        public int SPID { get; set; }
        /// <summary>
        /// 按仓比例分配
        /// </summary>
        public bool FIsByStock { get; set; }
    }
}
