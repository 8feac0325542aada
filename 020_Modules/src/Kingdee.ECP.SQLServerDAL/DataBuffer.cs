/*
 * Caches base data that is read again and again while orders are downloaded. The area and employee
 * tables are held in static fields and loaded on first use; they are replaced only through
 * ReSetAreaData or reload=true. Sync settings are cached per shop ID in a concurrent dictionary.
 * GetIdByName turns country, province, city and district names into IDs level by level against the
 * cached area table. The goods and shop lookups query MidData afresh on every call.
 */
using System;
using System.Collections.Concurrent;
using System.Data;
using Kingdee.ECP.Model;

namespace Kingdee.ECP.SQLServerDAL
{
    /// <summary>
    /// 下载订单时反复查询的基础数据缓存
    /// </summary>
    public static class DataBuffer
    {
        /// <summary>
        /// Null means "not loaded"; GetAreaData fills it, and ReSetAreaData clears it so the next
        /// read queries again.
        /// </summary>
        private static DataTable areaData;
        private static DataTable empData;
        /// <summary>
        /// One settings table per shop ID, stored and read through the concurrent dictionary's own
        /// methods.
        /// </summary>
        private static readonly ConcurrentDictionary<string, DataTable> synchSettingData = new ConcurrentDictionary<string, DataTable>();

        private static string Escape(object value)
        {
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// 行政区域（IC_Area）
        /// </summary>
        public static DataTable GetAreaData()
        {
            // The first call queries and stores the table; later calls return that same DataTable
            // instance until it is reset.
            return areaData ?? (areaData = MidData.ExecuteDt("SELECT FID,FName,FName_CHT,FParentID,FType,FZipCode FROM IC_Area"));
        }

        public static void ReSetAreaData()
        {
            areaData = null;
        }

        /// <summary>
        /// 按名称逐级取国家、省、市、区的ID；取不到的为"0"
        /// </summary>
        public static AreaInfo GetIdByName(AreaInfo areaInfo)
        {
            DataTable dt = GetAreaData();
            // Searches the cached table with a DataTable.Select filter, which also uses quoted
            // literals, so the name is escaped the same way as in SQL. An empty name gives 0
            // without a search.
            Func<int, string, int> find = (parentId, name) =>
            {
                if (string.IsNullOrEmpty(name))
                    return 0;
                DataRow[] rows = dt.Select(string.Format("FParentID={0} AND FName='{1}'", parentId, Escape(name)));
                return rows.Length > 0 ? Convert.ToInt32(rows[0]["FID"]) : 0;
            };
            // An empty country defaults to ID 1 without a lookup; a named country is searched
            // among rows with parent 0.
            int country = string.IsNullOrEmpty(areaInfo.Country) ? 1 : find(0, areaInfo.Country);
            // Each level is searched only under the ID found one level up, and once a level is 0
            // every lower level is 0. For example, an empty country gives 1, province found as 11,
            // city not found gives 0, so the district is 0 without a search; the result is
            // "1","11","0","0".
            int province = country == 0 ? 0 : find(country, areaInfo.Province);
            int city = province == 0 ? 0 : find(province, areaInfo.City);
            int district = city == 0 ? 0 : find(city, areaInfo.District);
            // Builds a new AreaInfo holding the IDs as strings and the zip code copied as given;
            // the input object is not changed.
            return new AreaInfo
            {
                Country = country.ToString(),
                Province = province.ToString(),
                City = city.ToString(),
                District = district.ToString(),
                ZipCode = areaInfo.ZipCode
            };
        }

        /// <summary>
        /// 职员（t_Emp）
        /// </summary>
        public static DataTable GetEmpData(bool reload)
        {
            // reload=true forces a fresh query even when a table is already cached.
            if (reload || empData == null)
                empData = MidData.ExecuteDt("SELECT FItemID,FNumber,FName FROM t_Emp");
            return empData;
        }

        /// <summary>
        /// 网店的同步设置（IC_SynchSetting，含公共设置）
        /// </summary>
        public static DataTable GetSynchSettingData(string webshopID, bool reload)
        {
            DataTable dt;
            if (reload || !synchSettingData.TryGetValue(webshopID, out dt))
            {
                // ISNULL(FWebShopID,'') IN ('', id) returns the common rows that have no shop ID
                // together with this shop's own rows, so readers tell them apart by FWebShopID.
                dt = MidData.ExecuteDt(string.Format("SELECT FSettingName,FSettingValue,FWebShopID FROM IC_SynchSetting WHERE ISNULL(FWebShopID,'') IN ('','{0}')", Escape(webshopID)));
                // The indexer overwrites any existing entry, so reload=true replaces the cached
                // table for that shop.
                synchSettingData[webshopID] = dt;
            }
            return dt;
        }

        /// <summary>
        /// 已下载的同一网上订单明细
        /// </summary>
        public static DataTable GetGoodsByOrder(string tid, string oid)
        {
            return MidData.ExecuteDt(string.Format(@"SELECT e.FItemID,e.FPackagedGoods,i.FName FROM IC_Web2ERPOrdersEntry e
INNER JOIN t_ICItem i ON i.FItemID=e.FItemID WHERE e.FSiteOrderID='{0}' AND e.FChildOrderID='{1}'", Escape(tid), Escape(oid)));
        }

        /// <summary>
        /// 网店商品对应的物料
        /// </summary>
        public static DataTable GetGoodsToMaterielDataByID(string webshopID, string numId, string skuId)
        {
            // The unit comes from the mapping row and falls back to the item's own unit when the
            // mapping has none; a NULL barcode becomes an empty string. An empty result means the
            // shop product and SKU have no mapped item.
            return MidData.ExecuteDt(string.Format(@"SELECT i.FItemID,ISNULL(g.FUnitID,i.FUnitID) FUnitID,ISNULL(i.FBarCode,'') FBarCode,i.FName FROM IC_GoodsToMateriel g
INNER JOIN t_ICItem i ON i.FNumber=g.FMaterielCode WHERE g.FWebshopID='{0}' AND g.FNumIID='{1}' AND g.FSkuID='{2}'", Escape(webshopID), Escape(numId), Escape(skuId)));
        }

        /// <summary>
        /// 按商家编码（物料代码）取物料
        /// </summary>
        public static DataTable GetItemByFNumber(string number)
        {
            // Matches the item code exactly; the same columns as the mapping query are returned,
            // with the item's own unit.
            return MidData.ExecuteDt(string.Format("SELECT FItemID,FUnitID,ISNULL(FBarCode,'') FBarCode,FName FROM t_ICItem WHERE FNumber='{0}'", Escape(number)));
        }

        /// <summary>
        /// 启用的网店
        /// </summary>
        public static DataTable GetUsedWebshopData()
        {
            // Returns only shops whose FUnUsed is 0.
            return MidData.ExecuteDt("SELECT * FROM IC_WebshopToStorage WHERE FUnUsed=0");
        }
    }
}
