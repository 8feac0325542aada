/*
 * Exercises the warehouse-selection tactics and the stock-sync settings through TacticsBLL,
 * TacticsDAL and SettingBLL against the sample account in KINGDEE_TEST_DB. Each test saves
 * settings and reads them back through the same BLL. It checks derived fields such as joined
 * addresses, goods keys and item numbers, and which tactic ends up active. The constructor points
 * the static MidData.strConnection at the database, so the collection turns off parallel runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.StockTactics;
using Kingdee.SyncStock.Common;
using Kingdee.SyncStockSetting;
using Xunit;

namespace Kingdee.Tests
{
    /// <summary>
    /// 智能选仓（021）与库存同步设置（027）的规则，对 ./test.sh 启动的 SQL Server 替身（KINGDEE_TEST_DB，db/*.sql 的样例账套：
    /// 仓库 100 未启用仓位，地区 浙江省(1)|杭州市(2)|西湖区(3)，网店 tb_shop1 的商品 2001、2002（SKU 30022））。
    /// </summary>
    [CollectionDefinition("StockTactics", DisableParallelization = true)]
    public class StockTacticsCollection { }

    /// <remarks>不与其他测试并行：MidData 的连接串是静态的。</remarks>
    [Collection("StockTactics")]
    public class StockTacticsTests
    {
        /// <summary>
        /// xUnit builds a new class instance per test, so each test gets its own TacticsBLL.
        /// </summary>
        readonly TacticsBLL _bll = new TacticsBLL();

        public StockTacticsTests()
        {
            string cs = Environment.GetEnvironmentVariable("KINGDEE_TEST_DB");
            // Unlike a skipped fact, a missing variable fails every test here with this message.
            if (string.IsNullOrEmpty(cs))
                throw new InvalidOperationException("KINGDEE_TEST_DB is not set: run the tests through ./test.sh, which starts the SQL Server stand-in");
            MidData.strConnection = cs;
        }

        [Fact]
        public void AreaAndGoodsSettingsReadBackAndTheLastSavedTacticIsActive()
        {
            // A '|'-separated path of names maps to the matching path of ids.
            Assert.Equal("1|2|3", _bll.GetFullAreaIDByName("浙江省|杭州市|西湖区"));
            // Area 2 expands to its full id path, so ids[0] is the province and ids[1] the city.
            string[] ids = _bll.GetFullAreaIDByID(2).Split('|');
            // An empty FCounty stores the setting at city level, which is why the address reads
            // back with only two names.
            _bll.SaveSetting(new List<AreaToStock> { new AreaToStock { FProvince = ids[0], FCity = ids[1], FCounty = "", FStockID = 100 } }, 0);

            AreaToStock area = Assert.Single(_bll.GetAreaSetting());
            Assert.Equal("浙江省|杭州市", area.FAddress);
            Assert.Equal("", area.FSPID);
            // The area save made Area the active tactic; the goods save below switches it to
            // Goods, so the last save decides.
            Assert.Equal(TacticsType.Area, _bll.GetTacticsType());
            Assert.Equal(0, _bll.GetWarehouseType());

            // 按商品设置的商品选择（frmGoods）列出的平台商品
            Assert.Contains(TacticsDAL.GetAllWebGoods(null), g => g.FNumID == "2001" && g.FItemNumber == "WL001");
            // Item 1001 in stock 100 is the same pairing that the item number WL001 and warehouse
            // number CK01 are later read back for.
            _bll.SaveSetting(new List<GoodsToStock> { new GoodsToStock { FNumID = "2001", FSkuID = "0", FItemID = 1001, FStockID = 100 } });

            GoodsToStock goods = Assert.Single(_bll.GetGoodsSetting());
            // FGoods joins the num id and SKU id with a hyphen: "2001" and "0" give "2001-0".
            Assert.Equal("2001-0", goods.FGoods);
            Assert.Equal("WL001", goods.FItemNumber);
            Assert.Equal("CK01", goods.FNumber);
            Assert.Equal(TacticsType.Goods, _bll.GetTacticsType());
        }

        [Fact]
        public void ByWarehouseItemsKeepTheirFlagAcrossSaveAndReload()
        {
            var item = new WarehouseItem { FItemID = 1001, FStockID = 100, SPID = 0, FIsByStock = true };
            // The item is saved with FIsByStock true, and the reload must keep that flag.
            _bll.SaveWarehouseItems(new List<WarehouseItem> { item }, 0, true);

            List<WarehouseItem> reloaded = _bll.GetWarehouseItems(100, 0, true);
            Assert.True(Assert.Single(reloaded).FIsByStock);

            // 界面保存时把重新加载的数据再存一次
            _bll.SaveWarehouseItems(reloaded, 0, true);

            // Saving the reloaded list again must still leave exactly one row. With this by-stock
            // row present, the warehouse type reads 2.
            WarehouseItem kept = Assert.Single(_bll.GetWarehouseItems(100, 0, true));
            Assert.Equal("WL001", kept.FItemNumber);
            Assert.Equal(2, _bll.GetWarehouseType());
            // Deleting by FID removes the by-stock row so it does not carry into other tests.
            _bll.DeleteWarehouseItems(new List<int> { kept.FID });
        }

        [Fact]
        public void WarehouseItemsSavedForTwoPlacesKeepTheOtherPairsSettings()
        {
            // This count watches the stock 101, place 0 setting saved by the first call.
            string count = "SELECT COUNT(*) FROM IC_ItemToStock WHERE FStockID = 101 AND FSPID = 0 AND FItemID = 1002";
            _bll.SaveWarehouseItems(new List<WarehouseItem> { new WarehouseItem { FItemID = 1002, FStockID = 101, SPID = 0 } });
            // 仓库 100 的仓位 0 与仓库 101 的仓位 1 一起保存：仓库 101 仓位 0 的设置不在其中
            _bll.SaveWarehouseItems(new List<WarehouseItem> { new WarehouseItem { FItemID = 1001, FStockID = 100, SPID = 0 }, new WarehouseItem { FItemID = 1001, FStockID = 101, SPID = 1 } });

            // The count is read before cleanup and asserted after it, so the delete runs even when
            // the assert fails.
            int kept = Convert.ToInt32(MidData.ExecuteScalar(count));
            // ISNULL treats a NULL flag as 0, so only rows not marked by-stock are removed.
            MidData.ExecuteSql("DELETE FROM IC_ItemToStock WHERE FStockID IN (100, 101) AND ISNULL(FIsByStock,0) = 0");
            Assert.Equal(1, kept);
        }

        [Fact]
        public void StockSyncSettingsSaveTheShopsWarehousesAndInterval()
        {
            var bll = new SettingBLL();
            // One shop context: stock 100 to sync, item 2001 synced with 5 reserved, and item 2002
            // SKU 30022 listed as not synced.
            var context = new SaveContext { WebShopID = "tb_shop1", WebShopType = 1, WebShopFID = 1, GoodsSync = 1 };
            context.SyncStocks.Add(100);
            context.SyncGoods.Add(new WebGoods { FNumID = "2001", FSkuID = "0", FReservedQty = 5 });
            context.NoSyncGoods.Add(new WebGoods { FNumID = "2002", FSkuID = "30022" });

            // The asserts below show that true enables automatic sync and 15 becomes the sync
            // interval.
            bll.SaveData(true, 15, new List<SaveContext> { context });

            Assert.True(bll.GetEnabledAutoSyncStock());
            Assert.Equal(15, bll.GetSyncInterval());
            Assert.Equal(new[] { 100 }, bll.GetStockInfo("tb_shop1", 1).ToArray());
            // GoodsSync = 1 comes back as FSettingValue "1" on the shop's row.
            Assert.Contains(bll.GetGoodsSyncType().Rows.Cast<System.Data.DataRow>(),
                r => Convert.ToString(r["FWebShopID"]) == "tb_shop1" && Convert.ToString(r["FSettingValue"]) == "1");
            // Only the synced item is returned, with its name filled in from item data and its
            // reserved quantity kept.
            WebGoods synced = Assert.Single(bll.GetSyncWebGoods("tb_shop1", 1, 1));
            Assert.Equal("T恤", synced.FItemName);
            Assert.Equal(5, synced.FReservedQty);
            // With argument 0 the call returns goods keyed by shop id, and here that is the
            // not-synced entry with SKU 30022.
            Assert.Equal("30022", Assert.Single(bll.GetSyncWebGoods(0)["tb_shop1"]).FSkuID);
        }

        [Fact]
        public void StockSyncSettingsSavedWithoutSyncedGoodsDropTheShopsOldOnes()
        {
            var bll = new SettingBLL();
            var context = new SaveContext { WebShopID = "tb_shop1", WebShopType = 1, WebShopFID = 1, GoodsSync = 1 };
            context.SyncStocks.Add(100);
            context.SyncGoods.Add(new WebGoods { FNumID = "2001", FSkuID = "0", FReservedQty = 5 });
            context.NoSyncGoods.Add(new WebGoods { FNumID = "2002", FSkuID = "30022" });
            bll.SaveData(true, 15, new List<SaveContext> { context });
            Assert.Single(bll.GetSyncWebGoods("tb_shop1", 1, 1));

            // 界面上把同步的商品全部移除后再保存
            context.SyncGoods.Clear();
            bll.SaveData(true, 15, new List<SaveContext> { context });

            // An empty synced list still replaces the shop's earlier rows instead of leaving them
            // in place.
            Assert.Empty(bll.GetSyncWebGoods("tb_shop1", 1, 1));
        }
    }
}
