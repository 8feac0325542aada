/*
 * Holds the state for one save of product sync settings: a set of stock IDs, separate lists of
 * goods to sync and not to sync, shop identifiers and several flags. The three collections are
 * created in the constructor and exposed through getter-only properties, so callers fill or clear
 * their contents but cannot swap the instances.
 */
using System.Collections.Generic;
using Kingdee.SyncStock.Common;

namespace Kingdee.SyncStockSetting
{
    /// <summary>
    /// 保存产品代码同步锁的上下文
    /// </summary>
    public class SaveContext
    {
        /// <summary>
        /// A hash set, so adding the same stock ID twice keeps one entry.
        /// </summary>
        readonly HashSet<int> _syncStocks;
        readonly List<WebGoods> _syncGoods;
        readonly List<WebGoods> _noSyncGoods;

        /// <summary>
        /// 构造函数
        /// </summary>
        public SaveContext()
        {
            // Creating every collection here means the getters never return null, even before
            // anything is added.
            _syncStocks = new HashSet<int>();
            _syncGoods = new List<WebGoods>();
            _noSyncGoods = new List<WebGoods>();
        }
        
        /// <summary>
        /// 同步库存
        /// </summary>
        public HashSet<int> SyncStocks
        {
            get { return _syncStocks; }
        }

        /// <summary>
        /// 同步产品
        /// </summary>
        public List<WebGoods> SyncGoods
        {
            get { return _syncGoods; }
        }

        /// <summary>
        /// 不同步产品
        /// </summary>
        public List<WebGoods> NoSyncGoods
        {
            get { return _noSyncGoods; }
        }

        /// <summary>
        /// 店铺代码
        /// </summary>
        public string WebShopID
        {
            get; set;
        }

        /// <summary>
        /// 店铺类型
        /// </summary>
        public int WebShopType
        {
            get; set;
        }
        
        public int WebShopFID
        {
            get; set;
        }

        /// <summary>
        /// 产品是否同步
        /// </summary>
        public int GoodsSync
        {
            get; set;
        }

        /// <summary>
        /// 是否有修改
        /// </summary>
        public bool HasChanged
        {
            // Starts false; nothing in this class sets it, so callers must raise it themselves.
            get; set;
        }

        /// <summary>
        /// 是否已同步加载
        /// </summary>
        public bool HasSyncLoad
        {
            // Like HasNoSyncLoad, starts false and changes only when a caller sets it.
            get; set;
        }

        /// <summary>
        /// 未同步加载
        /// </summary>
        public bool HasNoSyncLoad
        {
            get; set;
        }
    }
}
