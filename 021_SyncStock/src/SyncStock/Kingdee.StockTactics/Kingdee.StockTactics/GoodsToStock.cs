/*
 * Holds one product SKU together with the stock it is assigned to on a sales platform, and
 * duplicates such records. FGoods builds a key from the numeric item ID and SKU ID, while Copy and
 * CopyTo produce new objects whose own properties can be changed without altering the source
 * records.
 */
using System.Collections.Generic;

namespace Kingdee.StockTactics
{
    /// <summary>
    /// 商品调度仓库
    /// </summary>
    public class GoodsToStock : BaseStock
    {
        /// <summary>
        /// 数字商品ID
        /// </summary>
        public string FNumID { get; set; }
        /// <summary>
        /// SKU码
        /// </summary>
        public string FSkuID { get; set; }
        /// <summary>
        /// 标题
        /// </summary>
        public string FTitle { get; set; }
        /// <summary>
        /// SKU名称
        /// </summary>
        public string FSkuName { get; set; }
        /// <summary>
        /// 商家编码
        /// </summary>
        public string FOuterID { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public int FItemID { get; set; }
        /// <summary>
        /// 商品编码
        /// </summary>
        public string FItemNumber { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string FItemName { get; set; }
        /// <summary>
        /// 销售平台
        /// </summary>
        public int SPID { get; set; }
        /// <summary>
        /// 是否主仓库
        /// </summary>
        public bool FMainStock { get; set; }

        /// <summary>
        /// Joins the numeric item ID and SKU ID with a hyphen, e.g. "123" and "456" give "123-456";
        /// a null part is formatted as empty text.
        /// </summary>
        public string FGoods { get { return string.Format("{0}-{1}", this.FNumID, this.FSkuID); } }

        public GoodsToStock Copy()
        {
            // Copies each property by name, including FID, FNumber and the FSP and FStock values
            // not declared in this class; any property left out of this list keeps its default in
            // the copy.
            GoodsToStock go = new GoodsToStock
                {
                    FID = this.FID,
                    FItemID = this.FItemID,
                    FItemName = this.FItemName,
                    FItemNumber = this.FItemNumber,
                    FNumber = this.FNumber,
                    FNumID = this.FNumID,
                    FOuterID = this.FOuterID,
                    FSkuID = this.FSkuID,
                    FSkuName = this.FSkuName,
                    FSPID = this.FSPID,
                    FSPName = this.FSPName,
                    FSPNumber = this.FSPNumber,
                    FStockID = this.FStockID,
                    FStockName = this.FStockName,
                    FTitle = this.FTitle,
                    SPID = this.SPID,
                    FMainStock = this.FMainStock,
                };
            return go;
        }

        
        /// <summary>
        /// Appends a copy of every source item to dest in source order without clearing dest;
        /// passing one list as both throws, since it changes while being enumerated.
        /// </summary>
        public static void CopyTo(List<GoodsToStock> source, List<GoodsToStock> dest)
        {
            foreach (var s in source)
            {
                dest.Add(s.Copy());
            }
        }
    }

}
