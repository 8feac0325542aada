/*
 * Holds the rows used when syncing stock to web shops. StockElement carries one item's quantities
 * and its error state, and PackagedGoods describes one component of a bundled item.
 * PackagedElement remembers the quantity last synced for each bundle so that unchanged bundles can
 * be skipped. Callers fill it with AddItem before calling NeedSync; a key that was never added
 * always reports that a sync is needed.
 */
using System.Collections.Generic;

namespace Kingdee.ECP.Model
{
    /// <summary>
    /// 库存同步行
    /// </summary>
    public class StockElement
    {
        public int FItemID { set; get; }
        public string FName { set; get; }
        public string FNumIID { set; get; }
        public string FSKUID { set; get; }
        public long FIntimeQty { set; get; }
        public long FLockQty { set; get; }
        public long FSyncQty { set; get; }
        public int FReservedQty { set; get; }
        /// <summary>
        /// 0：普通商品；否则为套装商品的物料ID
        /// </summary>
        public int FPackagedGoods { set; get; }
        public bool FIsError { set; get; }
        public string FErrorMsg { set; get; }
    }

    /// <summary>
    /// 网店已同步的套装商品库存（IC_GoodsInventory），库存未变的不再同步
    /// </summary>
    public class PackagedElement
    {
        /// <summary>
        /// Maps the joined key to the last synced quantity. AddItem overwrites an existing entry,
        /// so a duplicate key keeps only the latest quantity.
        /// </summary>
        private readonly Dictionary<string, long> items = new Dictionary<string, long>();

        private static string Key(int itemId, string numIID, string skuID)
        {
            // Joins the three parts with '|', so item 12, listing "345" and SKU "0" become
            // "12|345|0". A null string part becomes empty in the key.
            return itemId + "|" + numIID + "|" + skuID;
        }

        public void AddItem(int itemId, string numIID, string skuID, long qty)
        {
            items[Key(itemId, numIID, skuID)] = qty;
        }

        public bool NeedSync(int itemId, string numIID, string skuID, long qty)
        {
            long synced;
            // Returns true when the key is missing or the stored quantity differs. With 10 stored,
            // asking with 10 gives false and asking with 8 gives true.
            return !items.TryGetValue(Key(itemId, numIID, skuID), out synced) || synced != qty;
        }
    }

    /// <summary>
    /// 套装商品子件（t_PackagedGoods）
    /// </summary>
    public class PackagedGoods
    {
        /// <summary>
        /// FID, FIndex and FGoodsCode can be set only here; all the other fields stay writable.
        /// </summary>
        public PackagedGoods(int fid, int index, int goodsCode)
        {
            FID = fid;
            FIndex = index;
            FGoodsCode = goodsCode;
        }

        public int FID { get; private set; }
        public int FIndex { get; private set; }
        public int FGoodsCode { get; private set; }
        public int FItemID { set; get; }
        public int FAuxPropID { set; get; }
        public int FClassTypeID { set; get; }
        public int FGoodsQty { set; get; }
        public int FGoodsUnit { set; get; }
        public int FPriceDecimal { set; get; }
        public int FQtyDecimal { set; get; }
        public int FQtyScrap { set; get; }
        public int FSCStockID { set; get; }
        public int FScale { set; get; }
        public int FUnitID { set; get; }
        public string FItemName { set; get; }
        public string FBarCode { set; get; }
        public decimal FCoefficient { set; get; }
        public decimal FPrice { set; get; }
        public decimal FRate { set; get; }
        public decimal Percent { set; get; }
    }
}
