/*
 * A thin pass-through layer over SettingDAL. Each public method forwards its arguments unchanged
 * to the static SettingDAL method of the same name and returns its result. It adds no caching,
 * validation or state of its own, so every rule about defaults, grouping and saving lives in
 * SettingDAL.
 */
using System.Collections.Generic;
using System.Data;
using Kingdee.SyncStock.Common;

namespace Kingdee.SyncStockSetting
{
    public class SettingBLL
    {
        /// <summary>
        /// 获取店铺对应的仓库
        /// </summary>
        /// <returns></returns>
        public HashSet<int> GetStockInfo(string webShopID, int webShopType)
        {
            return SettingDAL.GetStockInfo(webShopID, webShopType);
        }

        /// <summary>
        /// 获取店铺对应的仓库
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, HashSet<int>> GetStockInfo()
        {
            // Returns every shop's stock IDs grouped by FWebshopID alone. Use the two-argument
            // overload when the shop type must also match.
            return SettingDAL.GetStockInfo();
        }

        /// <summary>
        /// 获取店铺商品同步方式
        /// </summary>
        /// <returns></returns>
        public DataTable GetGoodsSyncType()
        {
            return SettingDAL.GetGoodsSyncType();
        }

        /// <summary>
        /// 获取库存同步频率
        /// </summary>
        /// <returns></returns>
        public int GetSyncInterval()
        {
            return SyncStockSetting.SettingDAL.GetSyncInterval();
        }

        /// <summary>
        /// 获取是否开启库存同步
        /// </summary>
        /// <returns></returns>
        public bool GetEnabledAutoSyncStock()
        {
            return SyncStockSetting.SettingDAL.GetEnabledAutoSyncStock();
        }

        /// <summary>
        /// 获取以选择的商品信息
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, List<WebGoods>> GetSyncWebGoods(int goodsSync)
        {
            // A goodsSync of 1 reads the synced-goods table with its reserved quantities; any
            // other value reads the no-sync table with FReservedQty fixed at 0.
            return SettingDAL.GetSyncWebGoods(goodsSync);
        }

        /// <summary>
        /// 获取以选择的商品信息
        /// </summary>
        /// <returns></returns>
        public List<WebGoods> GetSyncWebGoods(string webShopID, int webShopType, int goodsSync)
        {
            return SettingDAL.GetSyncWebGoods(webShopID, webShopType, goodsSync);
        }
        /// <summary>
        /// 保存商品信息
        /// </summary>
        public void SaveData(bool enableSync, int interval, List<SaveContext> contexts)
        {
            // Global settings are written before any shop, and each shop's goods and stock lists
            // replace the stored ones rather than being merged into them.
            SettingDAL.SaveData(enableSync, interval, contexts);
        }
    }
}
