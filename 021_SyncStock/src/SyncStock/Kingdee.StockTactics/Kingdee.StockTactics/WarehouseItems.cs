/*
 * Groups WarehouseItem lists by an integer key that the XML docs describe as a goods id. The Add
 * overloads create a key's list on demand and skip any item whose FItemID is already under that
 * key. The single-argument Add only registers an empty list. GetStocks, HasData and HasNew read
 * across the groups, while Remove and Clear discard entries or whole keys.
 */
using System.Collections.Generic;
using System.Linq;

namespace Kingdee.StockTactics
{
    /// <summary>
    /// 仓库
    /// </summary>
    public class WarehouseItems
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public WarehouseItems()
        {
            this.dctStocks = new Dictionary<int, List<WarehouseItem>>();
        }

        /// <summary>
        /// 对象维持的仓库数据
        /// </summary>
        private readonly Dictionary<int, List<WarehouseItem>> dctStocks;

        /// <summary>
        /// 判断是否存在数据
        /// </summary>
        public bool HasData
        {
            get
            {
                if (this.dctStocks.Count == 0)
                    return false;

                // A key registered through Add(id) with no items does not count as data, so one
                // empty group yields false.
                return this.dctStocks.Values.Any(p => p.Count > 0);
            }
        }

        /// <summary>
        /// 是否有新的记录
        /// </summary>
        /// <returns></returns>
        public bool HasNew()
        {
            foreach (var item in this.dctStocks)
            {
                // Scans each group and stops at the first item whose FID is 0; an empty dictionary
                // gives false.
                if (item.Value.Any(p => p.FID == 0))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// 依据商品编码获取仓库
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public List<WarehouseItem> GetStocks(int id = 0)
        {
            // Key 0 means "all groups", flattened into a new list, so a group stored under key 0
            // can only be read as part of that merged list.
            if (id == 0)
            {
                List<WarehouseItem> tmp = new List<WarehouseItem>();
                foreach (var item in this.dctStocks.Values)
                {
                    tmp.AddRange(item);
                }

                return tmp;
            }

            // Returns the stored list itself, so a caller's changes to it alter this object's
            // data; an unknown id gets a fresh empty list that is not stored.
            if (this.dctStocks.ContainsKey(id))
                return this.dctStocks[id];

            return new List<WarehouseItem>();
        }

        /// <summary>
        /// 添加一个新的商品
        /// </summary>
        /// <param name="id"></param>
        public void Add(int id)
        {
            // Leaves an existing list untouched rather than resetting it.
            if (!Contains(id))
            {
                this.dctStocks[id] = new List<WarehouseItem>();
            }
        }

        /// <summary>
        /// 添加一个仓库
        /// </summary>
        /// <param name="id"></param>
        /// <param name="stock"></param>
        public void Add(int id, WarehouseItem stock)
        {
            if (!this.dctStocks.ContainsKey(id))
            {
                this.dctStocks[id] = new List<WarehouseItem>();
            }

            // Duplicates are judged by FItemID alone, so the first item added wins and a later one
            // with the same FItemID is dropped silently.
            if (!this.dctStocks[id].Any(p => p.FItemID == stock.FItemID))
            {
                this.dctStocks[id].Add(stock);
            }
        }

        /// <summary>
        /// 添加仓库列表
        /// </summary>
        /// <param name="id"></param>
        /// <param name="stocks"></param>
        public void Add(int id, List<WarehouseItem> stocks)
        {
            if (!this.dctStocks.ContainsKey(id))
            {
                this.dctStocks[id] = new List<WarehouseItem>();
            }

            foreach (var s in stocks)
            {
                // Each accepted item is visible to later checks, so duplicates inside the incoming
                // list are also collapsed to their first occurrence.
                if (!this.dctStocks[id].Any(p => p.FItemID == s.FItemID))
                {
                    this.dctStocks[id].Add(s);
                }
            }
        }

        /// <summary>
        /// 移除一个仓库
        /// </summary>
        /// <param name="id"></param>
        /// <param name="stock"></param>
        public void Remove(int id, WarehouseItem stock)
        {
            if (this.dctStocks.ContainsKey(id))
            {
                // Removes only the first entry equal to stock under the list's default equality;
                // an unknown id does nothing.
                this.dctStocks[id].Remove(stock);
            }
        }

        /// <summary>
        /// 是否包含某商品的仓库
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool Contains(int id)
        {
            return this.dctStocks.ContainsKey(id);
        }

        /// <summary>
        /// 清除商品仓库
        /// </summary>
        public void Clear(int id)
        {
            // Drops the key entirely, so Contains(id) turns false, unlike a group that is merely
            // empty.
            if (!this.dctStocks.ContainsKey(id))
                return;

            this.dctStocks.Remove(id);
        }
        /// <summary>
        /// 清除商品仓库
        /// </summary>
        public void Clear()
        {
            this.dctStocks.Clear();
        }
    }
}
