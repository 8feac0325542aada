/*
 * Plain data holders: web goods mapped to items, with SKU and reserved quantity, and warehouses by
 * ID, name and number.
 */
namespace Kingdee.SyncStock.Common
{
    /// <summary>
    /// 网店商品与物料对应（Utility.GetAllWebGoods 等读出）
    /// </summary>
    public class WebGoods
    {
        public string FNumID { get; set; }
        public string FSkuID { get; set; }
        public string FGoodsName { get; set; }
        public string FItemName { get; set; }
        public string FSkuAliaName { get; set; }
        public string FSkuName { get; set; }
        public string FOuterID { get; set; }
        public string FItemNumber { get; set; }
        public int FItemID { get; set; }
        /// <summary>
        /// SaveContext in Program fills this from the third part of a "numIID:skuID:reservedQty"
        /// entry, and uses 0 when that part is absent.
        /// </summary>
        public int FReservedQty { get; set; }
    }

    /// <summary>
    /// 仓库（Utility.GetStockInfo 读出）
    /// </summary>
    public class StockInfo
    {
        public int FItemID { get; set; }
        public string FName { get; set; }
        public string FNumber { get; set; }
    }
}
