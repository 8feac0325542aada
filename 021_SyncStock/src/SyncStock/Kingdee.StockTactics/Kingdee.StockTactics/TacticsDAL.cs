/*
 * Reads and writes the stock allocation settings that decide which warehouse, and optionally which
 * stock place, serves a web shop, a delivery area, a platform goods/SKU or a material. The three
 * SaveSetting overloads each build one SQL batch that empties their mapping table and reinserts
 * the rows that have a stock. SaveWarehouseItems instead replaces only the stock/place pairs it is
 * given. Every save also records the active tactic in IC_SynchSetting through
 * GetUpdateDeliverySQL, which GetTacticsType reads back. Readers turn a stored place ID of 0 into
 * an empty FSPID and savers turn an empty FSPID back into 0, so a list read here can be saved
 * again unchanged. Most calls go through MidData helpers; SaveWarehouseItems and the private
 * GetWarehouseItems open their own SqlConnection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using Kingdee.SyncStock.Common;

namespace Kingdee.StockTactics
{
    /// <summary>
    /// Holds no fields, so every method is static and independent. Each one builds its SQL text per
    /// call and runs it right away.
    /// </summary>
    public class TacticsDAL
    {
        /// <summary>
        /// Reads the StockTacticsType row that GetUpdateDeliverySQL writes. The result is
        /// TacticsType.None when the row is missing or its value is NULL.
        /// </summary>
        public static TacticsType GetTacticsType()
        {
            string sql = "SELECT FSettingValue FROM IC_SynchSetting WHERE FSettingName='StockTacticsType'";
            using (SqlDataReader dr = MidData.ExecuteReader(sql))
            {
                var tacticType = TacticsType.None;
                // Only the first row is read, and the NULL check stops ToString from producing an
                // empty string to parse.
                if (dr.Read() && !dr.IsDBNull(0))
                {
                    // The stored value is the enum's integer as text (for example '2'), and
                    // Enum.TryParse accepts numeric strings as well as member names.
                    Enum.TryParse<TacticsType>(dr["FSettingValue"].ToString(), out tacticType);
                }
                return tacticType;
            }
        }

        /// <summary>
        /// 获取仓位/仓库启用状态
        /// </summary>
        /// <returns></returns>
        public static int GetWarehouseType()
        {
            // Written by the area SaveSetting (its warehouseType argument) and by
            // SaveWarehouseItems (1 or 2). The explanation text stored with it reads 0 = not
            // enabled, 1 = by stock place, 2 = by warehouse.
            object value = MidData.ExecuteScalar("SELECT FValue FROM t_SystemProfile WHERE FCategory = 'EC' AND FKey = 'IsEnableWarehouse'");
            // No row yet means the setting was never saved, which is reported as 0.
            if (value == null)
            {
                return 0;
            }
            return Convert.ToInt32(value);
        }

        /// <summary>
        /// 获得主仓库
        /// </summary>
        /// <returns></returns>
        public static int GetMainWarehouse()
        {
            // Only SaveWarehouseItems writes this key, and only when its mainStock argument is
            // positive. 0 therefore means no main warehouse has been recorded.
            object value = MidData.ExecuteScalar("SELECT FValue FROM t_SystemProfile WHERE FCategory = 'EC' AND FKey = 'MainWarehouse'");
            if (value == null)
            {
                return 0;
            }
            return Convert.ToInt32(value);
        }

        /// <summary>
        /// 获得仓位信息
        /// </summary>
        /// <param name="stockID"></param>
        /// <returns></returns>
        public static DataTable GetStockPlace(int stockID = 0)
        {
            // Returns one row per detail stock place of each place-managed stock (FIsStockMgr =
            // 1), together with the stock ID and the group's default place. Deleted places, groups
            // and stocks are excluded, as is place 0.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("SET NOCOUNT ON");
            sb.AppendLine("SELECT DISTINCT t3.FItemID,t1.FSPID,t1.FName,t1.FNumber,t1.FFullName,t2.FDefaultSPID");
            sb.AppendLine("FROM t_StockPlace t1");
            sb.AppendLine("INNER JOIN t_StockPlaceGroup t2 ON t1.FSPGroupID = t2.FSPGroupID");
            sb.AppendLine("INNER JOIN t_Stock t3 ON t2.FSPGroupID = t3.FSPGroupID");
            sb.AppendLine("WHERE t1.FSPID <> 0 And t1.FDeleted = 0 AND t1.FDetail = 1 AND t2.FDeleted = 0 ");
            sb.AppendLine("AND t3.FDeleted = 0 AND t3.FIsStockMgr = 1");
            // A stockID of 0 or below leaves the filter off and lists the places of all such
            // stocks. For example, stockID 12 appends "AND t3.FItemID = 12".
            if (stockID > 0)
            {
                sb.AppendFormat("AND t3.FItemID = {0}", stockID).AppendLine();
            }
            // NOCOUNT is turned back off at the end of the batch after suppressing the row-count
            // messages around the SELECT.
            sb.AppendLine("SET NOCOUNT OFF");
            return MidData.ExecuteDt(sb.ToString());
        }

        /// <summary>
        /// 仓位管理
        /// </summary>
        /// <param name="stockID"></param>
        /// <returns></returns>
        public static bool GetIsStockMgr(int stockID)
        {
            // A stock with no row in t_Stock yields a null scalar and is reported as false.
            object value = MidData.ExecuteScalar(string.Format("SELECT FIsStockMgr FROM t_Stock WHERE FItemID={0}", stockID));
            return value == null ? false : Convert.ToBoolean(value);
        }

        /// <summary>
        /// 查找网店到仓库设置
        /// </summary>
        public static List<WebShopToStock> GetWebShopSetting()
        {
            // Lists the shop-to-stock mappings whose stock and place group are not deleted and
            // whose shop is not marked unused, as WebShopToStock models.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("SET NOCOUNT ON");
            sb.AppendLine("SELECT t1.FID,t1.FWebShopID,t1.FWebShopType,t1.FStockID,t3.FNumber,t3.FName,t1.FSPID,");
            // Builds the display name as "TypeName|ShopName" when the shop type has a non-empty
            // name, and as the bare shop name otherwise. A NULL type name makes LEN return NULL,
            // so that row also gets the bare name.
            sb.AppendLine("CASE WHEN LEN(t5.FName) > 0 THEN t5.FName  + '|' + FWebshopName ELSE FWebshopName END AS FWebShopName");
            sb.AppendLine("FROM IC_WebShopToStock t1");
            sb.AppendLine("INNER JOIN IC_WebshopToStorage t2 ON t1.FWebshopID = t2.FWebshopID");
            sb.AppendLine("INNER JOIN t_Stock t3 ON t1.FStockID = t3.FItemID");
            sb.AppendLine("INNER JOIN t_StockPlaceGroup t4 ON t3.FSPGroupID = t4.FSPGroupID");
            // The LEFT JOIN keeps shops whose type has no matching sub-message row; they just get
            // no type prefix.
            sb.AppendLine("LEFT JOIN (SELECT FID, FName FROM t_SubMessage WHERE FParentID = 836) t5 ON t2.FWebShopType = t5.FID");
            sb.AppendLine("WHERE t3.FDeleted = 0 AND t2.FUnUsed = 0 AND t3.FTypeID IN (500,20291,20293)");
            // A mapping is kept when it names no specific place (FSPID = 0) or names a place that
            // still exists as an undeleted detail place.
            sb.AppendLine("AND t4.FDeleted = 0 AND (t1.FSPID = 0 OR t1.FSPID IN (SELECT FSPID FROM t_StockPlace");
            sb.AppendLine("WHERE FSPID <> 0 And FDeleted = 0 AND FDetail = 1))");
            sb.AppendLine("SET NOCOUNT OFF");
            using (SqlDataReader dr = MidData.ExecuteReader(sb.ToString()))
            {
                var result = new List<WebShopToStock>();
                while (dr.Read())
                {
                    WebShopToStock model = new WebShopToStock();
                    model.FID = Convert.ToInt32(dr["FID"]);
                    model.FStockID = Convert.ToInt32(dr["FStockID"]);
                    model.FNumber = Convert.ToString(dr["FNumber"]);
                    model.FWebShopID = Convert.ToString(dr["FWebShopID"]);
                    model.FWebShopName = Convert.ToString(dr["FWebshopName"]);
                    model.FWebShopType = Convert.ToInt32(dr["FWebShopType"]);
                    model.FStockName = Convert.ToString(dr["FName"]);
                    model.FSPID = Convert.ToString(dr["FSPID"]);
                    // A place ID of 0 becomes "" so that callers see "no place". SaveSetting maps
                    // "" back to 0.
                    if (model.FSPID == "0")
                    {
                        model.FSPID = "";
                    }
                    result.Add(model);
                }
                return result;
            }
        }

        /// <summary>
        /// 删除网店到仓库设置
        /// </summary>
        /// <param name="ids"></param>
        public static void DeleteWebShopSetting(List<int> ids)
        {
            DeleteSetting(ids, "IC_WebShopToStock");
        }

        /// <summary>
        /// 保存网店到仓库/分仓仓位设置
        /// </summary>
        /// <param name="webShopStocks"></param>
        public static void SaveSetting(List<WebShopToStock> webShopStocks)
        {
            // The batch first upserts the tactic type as WebShop, then deletes every existing shop
            // mapping, then appends one INSERT per kept item. An empty list therefore clears the
            // table and still switches the tactic.
            StringBuilder sb = new StringBuilder();
            sb.Append(GetUpdateDeliverySQL(TacticsType.WebShop));
            sb.AppendLine("DELETE FROM IC_WebShopToStock");
            foreach (var item in webShopStocks)
            {
                int stockID = item.FStockID;
                // Items without a stock (FStockID 0) are dropped from the rewritten table.
                if (item.FStockID != 0)
                {
                    string webShopID = item.FWebShopID;
                    int webShopType = item.FWebShopType;
                    string sPID = item.FSPID;
                    if (string.IsNullOrEmpty(sPID))
                    {
                        sPID = "0";
                    }
                    sb.AppendLine("INSERT INTO IC_WebShopToStock(FWebshopID,FWebShopType,FStockID,FSPID)");
                    // The shop ID is quote-escaped and wrapped in a string literal. int.Parse
                    // throws on a non-numeric FSPID while the batch is still being built, so
                    // nothing is sent to the database in that case.
                    sb.AppendFormat("VALUES('{0}', {1}, {2},{3})", EscapeSql(webShopID), webShopType, stockID, int.Parse(sPID)).AppendLine();
                }
            }
            // The delete and all inserts are sent as one command text.
            MidData.ExecuteSql(sb.ToString());
        }

        /// <summary>
        /// 获得城市及其关系
        /// </summary>
        /// <returns></returns>
        public static List<Area> GetAreas()
        {
            // Loads every area except FID 0 in FID order. Each area's parent link is left for
            // callers to walk.
            string sql = "SELECT FID,FType,FName,FParentID,FZipCode FROM IC_Area WHERE FID <> 0 ORDER BY FID";
            using (SqlDataReader dr = MidData.ExecuteReader(sql))
            {
                var model = new List<Area>();
                while (dr.Read())
                {
                    Area area = new Area();
                    area.FID = Convert.ToInt32(dr["FID"]);
                    area.FType = Convert.ToInt32(dr["FType"]);
                    area.FName = Convert.ToString(dr["FName"]);
                    area.FParentID = Convert.ToInt32(dr["FParentID"]);
                    area.FZipCode = Convert.ToString(dr["FZipCode"]);
                    // FFullName starts as the bare name; nothing in this method builds a longer
                    // path.
                    area.FFullName = area.FName;
                    model.Add(area);
                }
                return model;
            }
        }

        /// <summary>
        /// 查找物流信息
        /// </summary>
        /// <returns></returns>
        public static DataTable GetLogisticsInfo()
        {
            StringBuilder sb = new StringBuilder();
            // Returns the logistics companies as a DataTable, with the shop type's display name
            // added as FWebShopTypeName.
            sb.AppendLine("SELECT FItemID,FNumber,IC_Logistics.FName,FHelpCode,FZipCode,FIsDefault,FRegMailNO,");
            sb.AppendLine("FName_Cht,FName_EN,FNotePrint, FWebShopType, t2.FName as FWebShopTypeName");
            sb.AppendLine("FROM IC_Logistics");
            // The LEFT JOIN keeps companies whose FWebShopType has no matching sub-message,
            // leaving FWebShopTypeName NULL.
            sb.AppendLine("left join t_SubMessage t2 on FWebShopType=t2.FID and t2.FParentID=810");
            return MidData.ExecuteDt(sb.ToString());
        }

        /// <summary>
        /// Builds a pipe-separated ID path from an area ID by walking up to two parent levels,
        /// based on FType. Type 2 returns the ID alone (e.g. "3"). Type 3 returns "parent|self"
        /// (e.g. "3|30"). Any other type returns "grandparent|parent|self" (e.g. "3|30|305").
        /// </summary>
        public static string GetFullAreaIDByID(int areaID)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("SELECT  AreaID = CASE WHEN a.FType = 2 THEN CAST(a.FID AS VARCHAR(10))");
            sb.AppendLine("                      ELSE CASE WHEN a.FType = 3");
            sb.AppendLine("                                THEN CAST(b.Fid AS VARCHAR(10)) + '|'");
            sb.AppendLine("                                     + CAST(a.Fid AS VARCHAR(10))");
            sb.AppendLine("                                ELSE CAST(c.Fid AS VARCHAR(10)) + '|'");
            sb.AppendLine("                                     + CAST(b.Fid AS VARCHAR(10)) + '|'");
            sb.AppendLine("                                     + CAST(a.Fid AS VARCHAR(10))");
            sb.AppendLine("                           END");
            sb.AppendLine("                 END");
            sb.AppendLine("FROM    IC_Area a");
            // LEFT JOINs are used so that an area lacking a parent still returns a row. The
            // concatenation then yields NULL, which the caller turns into an empty string.
            sb.AppendLine("LEFT JOIN IC_Area b ON a.FParentId = b.Fid");
            sb.AppendLine("LEFT JOIN IC_Area c ON b.FParentId = c.Fid");
            sb.AppendFormat("WHERE a.FID = {0}", areaID);
            using (var dr = MidData.ExecuteReader(sb.ToString()))
            {
                // Returns an empty string when the area ID has no row or the path came out NULL.
                if (dr.Read() && !dr.IsDBNull(0))
                {
                    return dr["AreaID"].ToString();
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// 根据地址名称获得ID
        /// </summary>
        /// <param name="areaName">地址名称（带|符号，如：广东省|广州市|越秀区）</param>
        /// <returns></returns>
        public static string GetFullAreaIDByName(string areaName)
        {
            StringBuilder sb = new StringBuilder();
            string province = string.Empty;
            string city = string.Empty;
            string county = string.Empty;
            // The input is a name path like "Province|City|County". A name without '|' gives just
            // a province, and two parts give a province and a city.
            string[] names = areaName.Split('|');
            if (names.Length > 0)
            {
                province = names[0];
            }
            if (names.Length > 1)
            {
                city = names[1];
            }
            // The county is taken only when there are exactly three parts; four or more parts
            // leave it empty.
            if (names.Length == 3)
            {
                county = names[2];
            }
            sb.AppendLine("SELECT  a.FName AS Province,a.Fid AS ProvinceID,B.FName AS City,b.Fid AS CityID,c.FName AS County,c.FID AS CountyID");
            sb.AppendLine("FROM IC_Area a");
            // The city is matched by name among the province's children, and the county among the
            // city's children. A missing match leaves that ID NULL without dropping the province
            // row.
            sb.AppendFormat("LEFT JOIN IC_Area b ON b.FParentID = a.Fid AND b.FName = '{0}'", EscapeSql(city));
            sb.AppendFormat("LEFT JOIN IC_Area c ON c.FParentID = b.Fid AND c.FName = '{0}'", EscapeSql(county));
            // If several provinces share the name, only the first returned row is used.
            sb.AppendFormat("WHERE a.FName = '{0}'", EscapeSql(province));
            using (SqlDataReader dr = MidData.ExecuteReader(sb.ToString()))
            {
                StringBuilder sbID = new StringBuilder();
                // Output is always "ProvinceID|CityID|CountyID". For example, a matched province 3
                // with an unmatched city gives "3||", because Convert.ToString of DBNull is an
                // empty string. With no matching province the result is "".
                if (dr.Read())
                {
                    sbID.AppendFormat("{0}|", Convert.ToString(dr["ProvinceID"]));
                    sbID.AppendFormat("{0}|", Convert.ToString(dr["CityID"]));
                    sbID.Append(Convert.ToString(dr["CountyID"]));
                }
                return sbID.ToString();
            }
        }

        /// <summary>
        /// 获取地域到仓库设置
        /// </summary>
        /// <returns></returns>
        public static List<AreaToStock> GetAreaSetting()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("SET NOCOUNT ON");
            // Lists the area-to-stock mappings whose stock and place group are not deleted, with a
            // readable address for each.
            sb.AppendLine("SELECT FID,FAddress,FProvince,FCity,FCounty,FStockID,FNumber,FName,FSPID");
            sb.AppendLine("FROM (SELECT DISTINCT t.FID,FProvince,FCity,FCounty,FStockID,d.FNumber AS FNumber,d.FName AS FName,t.FSPID,");
            // Joins the area names into FAddress: "P|C|D" when the county name is non-empty, "P|C"
            // when only the city name is, and "P" otherwise. NULL names fail the LEN check the
            // same way empty ones do.
            sb.AppendLine("FAddress=(CASE WHEN LEN(c.FName) > 0 THEN a.FName + '|' + b.FName + '|' + c.FName");
            sb.AppendLine("ELSE (CASE WHEN LEN(b.FName) > 0 THEN a.FName + '|' + b.FName ELSE a.FName END) END)");
            sb.AppendLine("FROM IC_AreaToStock t");
            sb.AppendLine("LEFT JOIN IC_area a ON t.FProvince = a.Fid");
            sb.AppendLine("LEFT JOIN IC_area b ON t.FCity = b.Fid");
            sb.AppendLine("LEFT JOIN IC_area c ON t.FCounty = c.Fid");
            sb.AppendLine("INNER JOIN t_Stock d ON t.FStockID = d.FItemID");
            sb.AppendLine("INNER JOIN t_StockPlaceGroup e ON d.FSPGroupID = e.FSPGroupID");
            sb.AppendLine("WHERE d.FDeleted = 0 AND d.FTypeID IN (500,20291,20293)");
            sb.AppendLine("AND (t.FSPID = 0 OR t.FSPID IN (SELECT FSPID FROM t_StockPlace");
            // The DISTINCT inside the derived table collapses duplicate rows produced by the joins
            // before they are read.
            sb.AppendLine("WHERE FSPID <> 0 And FDeleted = 0 AND FDetail = 1))) tmp");
            sb.AppendLine("SET NOCOUNT OFF");
            using (SqlDataReader dr = MidData.ExecuteReader(sb.ToString()))
            {
                var model = new List<AreaToStock>();
                while (dr.Read())
                {
                    AreaToStock item = new AreaToStock();
                    item.FID = Convert.ToInt32(dr["FID"]);
                    item.FAddress = Convert.ToString(dr["FAddress"]);
                    // The province, city and county IDs are kept as strings and are written back
                    // as quoted literals by the area SaveSetting.
                    item.FProvince = Convert.ToString(dr["FProvince"]);
                    item.FCity = Convert.ToString(dr["FCity"]);
                    item.FCounty = Convert.ToString(dr["FCounty"]);
                    item.FStockID = Convert.ToInt32(dr["FStockID"]);
                    item.FNumber = Convert.ToString(dr["FNumber"]);
                    item.FStockName = Convert.ToString(dr["FName"]);
                    item.FSPID = Convert.ToString(dr["FSPID"]);
                    // Same "0" to "" mapping as the web shop reader, reversed on save.
                    if (item.FSPID == "0")
                    {
                        item.FSPID = "";
                    }
                    model.Add(item);
                }
                return model;
            }
        }

        /// <summary>
        /// 删除地域到仓库设置
        /// </summary>
        /// <param name="ids"></param>
        public static void DeleteAreaSetting(List<int> ids)
        {
            DeleteSetting(ids, "IC_AreaToStock");
        }

        /// <summary>
        /// 保存地域到仓库设置
        /// </summary>
        /// <param name="areaToStocks"></param>
        /// <param name="warehouseType"></param>
        public static void SaveSetting(List<AreaToStock> areaToStocks, int warehouseType)
        {
            // Batch order: upsert the tactic as Area, empty IC_AreaToStock, upsert
            // IsEnableWarehouse, then one INSERT per item that has a stock.
            StringBuilder sb = new StringBuilder();
            sb.Append(GetUpdateDeliverySQL(TacticsType.Area));
            sb.AppendLine("DELETE FROM IC_AreaToStock");//清空地域到仓库设置表
            // Creates the IsEnableWarehouse profile row on first save and afterwards only updates
            // its value. warehouseType is an int, so it is formatted as plain digits into both
            // literals.
            sb.AppendFormat(@"---按分仓仓位设置
IF NOT EXISTS (SELECT 1 FROM t_SystemProfile WHERE FCategory = 'EC' AND FKey = 'IsEnableWarehouse')
	BEGIN
		INSERT INTO t_SystemProfile(FCategory,FKey,FValue,FReadonly,FDescription,FLevel,FExplanation,FFormat,FSort,FDescription_cht,FDescription_en)
		VALUES ('EC','IsEnableWarehouse',N'{0}',0,'按仓位(仓库)+商品设置','0',N'0:不启用,1:按分仓仓位,2:按分仓仓库','',0,N'按仓位(仓库)+商品设置',N'IsEnableWarehouse')
	END
ELSE
    UPDATE t_SystemProfile SET FValue = '{0}' WHERE FCategory = 'EC' AND FKey = 'IsEnableWarehouse'", warehouseType).AppendLine();
            foreach (var item in areaToStocks)
            {
                if (item.FStockID != 0)
                {
                    string province = item.FProvince;
                    string city = item.FCity;
                    string county = item.FCounty;
                    int stockID = item.FStockID;
                    string spid = item.FSPID;
                    if (string.IsNullOrEmpty(spid))
                    {
                        spid = "0";
                    }
                    sb.AppendLine("INSERT INTO IC_AreaToStock(FProvince,FCity,FCounty,FStockID,FSPID)");
                    // The area IDs are escaped and quoted as strings, the stock ID is written as a
                    // number, and an empty place is written as 0.
                    sb.AppendFormat("VALUES('{0}','{1}','{2}',{3},{4})", EscapeSql(province), EscapeSql(city), EscapeSql(county), stockID, int.Parse(spid));
                }
            }
            MidData.ExecuteSql(sb.ToString());
        }

        /// <summary>
        /// 查询商品到仓库设置
        /// </summary>
        /// <returns></returns>
        public static List<GoodsToStock> GetGoodsSetting()
        {
            // Lists goods/SKU-to-stock mappings with the platform goods title, SKU name and linked
            // material, for stocks and place groups that are not deleted.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("SET NOCOUNT ON");
            sb.AppendLine("SELECT DISTINCT t1.FID,t1.FNumID,t1.FSkuID,t1.FItemID,t1.FStockID,t6.FNumber AS FStockNumber,t6.FName AS FStockName,");
            // Goods that have SKUs take the outer ID from the SKU row, and the others take it from
            // the goods row.
            sb.AppendLine("CASE t3.FIsHasSku WHEN 1 THEN t5.FOuterID ELSE t3.FOuterID END AS FOuterID,");
            sb.AppendLine("t3.FTitle AS FGoodsName,t4.FName AS FItemName,t4.FNumber,t5.FSkuName,t1.FSPID");
            sb.AppendLine("FROM    IC_GoodsToStock t1");
            // The INNER JOINs drop any mapping whose goods/SKU pair has no material link, no goods
            // row or no live material. The SKU join is LEFT, so goods without SKU rows stay in the
            // list.
            sb.AppendLine("INNER JOIN IC_GoodsToMateriel t2 ON t1.FNumID = t2.FNumIID AND t1.FSkuID = t2.FSkuID");
            sb.AppendLine("INNER JOIN IC_WebshopGoods t3 ON t1.FNumID = t3.FNumIID");
            sb.AppendLine("INNER JOIN t_ICItem t4 ON t2.FMaterielCode = t4.FNumber");
            sb.AppendLine("LEFT JOIN IC_SKU t5 ON t1.FNumID = t5.FNumIID AND t1.FSkuID = t5.FSkuID");
            sb.AppendLine("INNER JOIN t_Stock t6 ON t6.FItemID = t1.FStockID");
            sb.AppendLine("INNER JOIN t_StockPlaceGroup t7 ON t7.FSPGroupID = t6.FSPGroupID");
            sb.AppendLine("WHERE t4.FDeleted = 0 AND t6.FDeleted = 0 AND t6.FTypeID IN (500,20291,20293)");
            sb.AppendLine("AND t7.FDeleted = 0 AND (t1.FSPID = 0 OR t1.FSPID IN (SELECT FSPID FROM t_StockPlace");
            sb.AppendLine("WHERE FSPID <> 0 And FDeleted = 0 AND FDetail = 1))");
            sb.AppendLine("SET NOCOUNT OFF");
            List<GoodsToStock> model = new List<GoodsToStock>();
            using (SqlDataReader dr = MidData.ExecuteReader(sb.ToString()))
            {
                while (dr.Read())
                {
                    GoodsToStock item = new GoodsToStock();
                    item.FID = Convert.ToInt32(dr["FID"]);
                    item.FTitle = Convert.ToString(dr["FGoodsName"]);
                    item.FNumID = Convert.ToString(dr["FNumID"]);
                    item.FSkuID = Convert.ToString(dr["FSkuID"]);
                    item.FOuterID = Convert.ToString(dr["FOuterID"]);
                    item.FSkuName = Convert.ToString(dr["FSkuName"]);
                    item.FItemID = Convert.ToInt32(dr["FItemID"]);
                    item.FItemNumber = Convert.ToString(dr["FNumber"]);
                    item.FItemName = Convert.ToString(dr["FItemName"]);
                    item.FStockID = Convert.ToInt32(dr["FStockID"]);
                    item.FNumber = Convert.ToString(dr["FStockNumber"]);
                    item.FStockName = Convert.ToString(dr["FStockName"]);
                    item.FSPID = Convert.ToString(dr["FSPID"]);
                    // Same "0" to "" place mapping as the other readers.
                    if (item.FSPID == "0")
                    {
                        item.FSPID = "";
                    }
                    model.Add(item);
                }
            }
            return model;
        }

        /// <summary>
        /// 删除商品到仓库设置
        /// </summary>
        /// <param name="ids"></param>
        public static void DeleteGoodsSetting(List<int> ids)
        {
            DeleteSetting(ids, "IC_GoodsToStock");
        }

        /// <summary>
        /// 保存商品到仓库/分仓仓位设置
        /// </summary>
        /// <param name="goodsStocks"></param>
        public static void SaveSetting(List<GoodsToStock> goodsStocks)
        {
            StringBuilder sb = new StringBuilder();
            // Upserts the tactic as Goods, empties IC_GoodsToStock and reinserts each item that
            // has a stock, all in one batch.
            sb.Append(GetUpdateDeliverySQL(TacticsType.Goods));
            sb.AppendLine("DELETE FROM IC_GoodsToStock");
            foreach (var item in goodsStocks)
            {
                if (item.FStockID != 0)
                {
                    string numID = item.FNumID;
                    string skuID = item.FSkuID;
                    int stockID = item.FStockID;
                    string spid = item.FSPID;
                    if (string.IsNullOrEmpty(spid))
                    {
                        spid = "0";
                    }
                    sb.AppendLine("INSERT INTO IC_GoodsToStock(FNumID,FSkuID,FItemID,FStockID,FSPID)");
                    // The material ID is written from the item as given; this method does not look
                    // it up.
                    sb.AppendFormat("VALUES('{0}','{1}',{2},{3},{4})", EscapeSql(numID), EscapeSql(skuID), item.FItemID, stockID, int.Parse(spid));
                }
            }
            MidData.ExecuteSql(sb.ToString());
        }

        /// <summary>
        /// 查询仓库下的物料
        /// </summary>
        /// <returns></returns>
        public static List<WarehouseItem> GetWarehouseItems(List<int> stockIDs
            , bool isByStock = false, Dictionary<string, SqlParameter> dctParams = null)
        {
            // A null or empty list returns null rather than an empty list, so callers must check
            // for null.
            if (stockIDs == null || stockIDs.Count == 0)
            {
                return null;
            }
            // For example, IDs [3,5] with isByStock true give "AND t1.FStockID IN(3,5) AND
            // t1.FIsByStock=1".
            string where = string.Format("AND t1.FStockID IN({0}){1}", string.Join(",", stockIDs), isByStock ? " AND t1.FIsByStock=1" : "");
            return GetWarehouseItems(where, dctParams);
        }

        /// <summary>
        /// 查询仓位下的物料
        /// </summary>
        /// <returns></returns>
        public static List<WarehouseItem> GetWarehouseItems(int stockID, int spid = 0, bool isByStock = false
            , Dictionary<string, SqlParameter> dctParams = null)
        {
            // For example, stockID 3 with spid 7 gives "AND t1.FStockID=3 AND t1.FSPID=7".
            string where = string.Format("AND t1.FStockID={0}", stockID);
            // A spid of 0 or below leaves the place filter off, so the materials of every place of
            // the stock are returned.
            if (spid > 0)
            {
                where = string.Format("{0} AND t1.FSPID={1}", where, spid);
            }
            if (isByStock)
            {
                where = string.Format("{0} AND t1.FIsByStock=1", where);
            }
            return GetWarehouseItems(where, dctParams);
        }

        /// <summary>
        /// 保存物料到仓库/分仓仓位设置
        /// </summary>
        public static void SaveWarehouseItems(List<WarehouseItem> stocks, int mainStock = 0, bool isByStock = false)
        {
            // Settings and the replacement of stock/place material lists run in one transaction on
            // a dedicated connection, so a failure rolls back the settings too.
            StringBuilder sb = new StringBuilder();
            // This switches the stored tactic to Area, the same value the area SaveSetting writes.
            sb.Append(GetUpdateDeliverySQL(TacticsType.Area));
            // Records IsEnableWarehouse as 2 when saving by warehouse and as 1 when saving by
            // stock place.
            sb.AppendFormat(@"---按分仓仓位设置
IF NOT EXISTS (SELECT 1 FROM t_SystemProfile WHERE FCategory = 'EC' AND FKey = 'IsEnableWarehouse')
	BEGIN
		INSERT INTO t_SystemProfile(FCategory,FKey,FValue,FReadonly,FDescription,FLevel,FExplanation,FFormat,FSort,FDescription_cht,FDescription_en)
		VALUES ('EC','IsEnableWarehouse',N'{0}',0,'按仓位(仓库)+商品设置','0',N'0:不启用,1:按分仓仓位,2:按分仓仓库','',0,N'按仓位(仓库)+商品设置',N'IsEnableWarehouse')
	END
ELSE
    UPDATE t_SystemProfile SET FValue = '{0}' WHERE FCategory = 'EC' AND FKey = 'IsEnableWarehouse'", isByStock ? 2 : 1).AppendLine();
            // The main warehouse key is left untouched when mainStock is 0 or below.
            if (mainStock > 0)
            {
                sb.AppendFormat(@"--分仓主仓库
IF NOT EXISTS (SELECT 1 FROM t_SystemProfile WHERE FCategory = 'EC' AND FKey = 'MainWarehouse')
	BEGIN
		INSERT INTO t_SystemProfile(FCategory,FKey,FValue,FReadonly,FDescription,FLevel,FExplanation,FFormat,FSort,FDescription_cht,FDescription_en)
		VALUES ('EC','MainWarehouse',N'{0}',0,'按分仓仓位设置主仓库','0',N'','',0,N'按分仓仓位设置主仓库',N'MainWarehouse')
	END
ELSE
    UPDATE t_SystemProfile SET FValue = '{0}' WHERE FCategory = 'EC' AND FKey = 'MainWarehouse'", mainStock).AppendLine();
            }
            // A GUID in "N" format (32 hex digits, no dashes) gives a unique name for the session
            // temp table.
            string tableName = System.Guid.NewGuid().ToString("N");
            DataTable dt = new DataTable(tableName);
            // No column mappings are set on the bulk copy, so columns match by position. This
            // column order must stay the same as the CREATE TABLE below.
            dt.Columns.Add("FItemID", typeof(int));
            dt.Columns.Add("FStockID", typeof(int));
            dt.Columns.Add("FSPID", typeof(int));
            dt.Columns.Add("FIsByStock", typeof(bool));
            foreach (var item in stocks)
            {
                // The integer SPID is used here, not the string FSPID.
                dt.Rows.Add(item.FItemID, item.FStockID, item.SPID, item.FIsByStock);
            }
            // The '#' prefix makes a local temp table that exists only for this connection's
            // session. For that reason, creating it, bulk copying into it and reading from it all
            // share the same connection.
            string sqlCreateTable = string.Format(@"CREATE TABLE #{0} (FItemID INT NOT NULL,FStockID INT NOT NULL,FSPID INT NOT NULL,FIsByStock BIT)"
                , tableName);
            // DISTINCT collapses duplicate input rows, and NOT EXISTS skips rows identical on all
            // four columns to a row already in IC_ItemToStock.
            string sql = string.Format(@"INSERT INTO IC_ItemToStock(FItemID,FStockID,FSPID,FIsByStock)
SELECT DISTINCT FItemID,FStockID,FSPID,FIsByStock FROM #{0} t
WHERE NOT EXISTS(SELECT 1 FROM IC_ItemToStock WHERE FStockID=t.FStockID AND FSPID=t.FSPID AND FItemID=t.FItemID AND FIsByStock=t.FIsByStock)", tableName);
            using (SqlConnection conn = new SqlConnection(MidData.GetSqlConnection()))
            {
                if (conn.State == ConnectionState.Closed)
                {
                    conn.Open();
                }
                using (SqlTransaction tran = conn.BeginTransaction())
                {
                    // The settings batch runs first, so it is applied even when the list is empty.
                    SqlCommand cmd = conn.CreateCommand();
                    cmd.CommandTimeout = 180;
                    cmd.Transaction = tran;
                    try
                    {
                        cmd.CommandText = sb.ToString();
                        cmd.ExecuteNonQuery();
                        // With an empty list, only the settings are committed and no material rows
                        // are deleted or added.
                        if (stocks.Count > 0)
                        {
                            // One condition is built per distinct stock/place pair. For example,
                            // items on (3,7), (3,7) and (3,8) give "(FStockID=3 AND FSPID=7) OR
                            // (FStockID=3 AND FSPID=8)".
                            var pairs = stocks.Select(p => string.Format("(FStockID={0} AND FSPID={1})", p.FStockID, p.SPID)).Distinct();
                            // This removes the current material lists of exactly those pairs,
                            // limited to rows whose flag (NULL counted as 0) matches isByStock.
                            // Pairs not in the list keep their rows.
                            string delSql = string.Format(@"DELETE FROM IC_ItemToStock 
WHERE ({0}) AND ISNULL(FIsByStock,0)={1}"
                                , string.Join(" OR ", pairs)
                                , isByStock ? 1 : 0);
                            cmd.CommandText = delSql;
                            cmd.ExecuteNonQuery();
                            cmd.CommandText = sqlCreateTable;
                            cmd.ExecuteNonQuery();
                            // The bulk copy has to be given the same connection and transaction,
                            // or it could not see the temp table and would not be rolled back with
                            // the rest.
                            TacticsDAL.InsertData(conn, tran, dt);
                            cmd.CommandText = sql;
                            cmd.ExecuteNonQuery();
                        }
                        // Committing makes the settings, the deletes and the inserts visible
                        // together.
                        tran.Commit();
                        dt.Dispose();
                    }
                    catch (Exception ex)
                    {
                        // Any failure undoes every step, including the settings upserts, before
                        // the exception is rethrown.
                        tran.Rollback();
                        throw ex;
                    }
                }
            }
        }

        /// <summary>
        /// 删除物料到仓库/分仓仓位设置
        /// </summary>
        public static void DeleteWarehouseItems(List<int> ids)
        {
            DeleteSetting(ids, "IC_ItemToStock");
        }

        /// <summary>
        /// 查询所有平台商品信息
        /// </summary>
        public static List<WebGoods> GetAllWebGoods(List<int> excludeItems)
        {
            // Lists every live material, joined where possible to its platform goods and SKU. Rows
            // come out DISTINCT, so one material can appear once per linked goods/SKU.
            StringBuilder sb = new StringBuilder();
            var result = new List<WebGoods>();
            sb.AppendLine("SET NOCOUNT ON");
            sb.AppendLine("SELECT DISTINCT t1.FItemID,t1.FNumber,t1.FName AS FItemName,ISNULL(t2.FNumIID,'') AS FNumIID,ISNULL(t2.FSkuID,'') AS FSkuID,");
            sb.AppendLine("ISNULL(t3.FTitle,'') AS FGoodsName,CASE t3.FIsHasSku WHEN 1 THEN t4.FOuterID ELSE t3.FOuterID END AS FOuterID,");
            sb.AppendLine("ISNULL(t4.FSkuName,'') AS FSkuName,ISNULL(t4.FSkuAliaName,'') AS FSkuAliaName");
            sb.AppendLine("FROM t_ICItem t1");
            // LEFT JOINs keep materials with no platform link, and the ISNULL calls give them
            // empty IDs and names.
            sb.AppendLine("LEFT JOIN IC_GoodsToMateriel t2 ON t1.FNumber = t2.FMaterielCode");
            sb.AppendLine("LEFT JOIN IC_WebshopGoods t3 ON t2.FNumIID = t3.FNumIID");
            sb.AppendLine("LEFT JOIN IC_SKU t4 ON t4.FNumIID = t2.FNumIID AND t4.FSkuID = t2.FSkuID");
            // Missing goods rows default to displayed and 'onsale', so unlinked materials pass the
            // filter. Linked goods must actually be displayed and on sale.
            sb.AppendLine("WHERE ISNULL(t3.FIsDisplay,1) = 1 AND t1.FDeleted = 0 AND ISNULL(t3.FApproveStatus,'onsale') = 'onsale'");
            if (excludeItems != null && excludeItems.Count > 0)
            {
                // For example, excludeItems [4,9] appends "AND t1.FItemID NOT IN (4,9)". A null or
                // empty list adds no filter.
                sb.AppendFormat("AND t1.FItemID NOT IN ({0})", string.Join(",", excludeItems)).AppendLine();
            }
            sb.AppendLine("SET NOCOUNT OFF");
            using (DataTable dt = MidData.ExecuteDt(sb.ToString()))
            {
                WebGoods model;
                foreach (DataRow dr in dt.Rows)
                {
                    model = new WebGoods();
                    model.FNumID = Convert.ToString(dr["FNumIID"]);
                    model.FSkuID = Convert.ToString(dr["FSkuID"]);
                    model.FGoodsName = Convert.ToString(dr["FGoodsName"]);
                    model.FItemName = Convert.ToString(dr["FItemName"]);
                    model.FSkuAliaName = Convert.ToString(dr["FSkuAliaName"]);
                    model.FSkuName = Convert.ToString(dr["FSkuName"]);
                    model.FOuterID = dr.IsNull(4) ? "" : dr["FOuterID"].ToString();
                    // The reserved quantity always starts at 0 here; this query does not load it.
                    model.FReservedQty = 0;
                    model.FItemID = Convert.ToInt32(dr["FItemID"]);
                    model.FItemNumber = Convert.ToString(dr["FNumber"]);
                    result.Add(model);
                }
            }
            return result;
        }

        /// <summary>
        /// 查询所有仓库信息
        /// </summary>
        public static List<Stock> GetAllStocks()
        {
            // Returns every undeleted item of class 5 from t_Item, flattened, with its stock
            // flags, ordered by item ID and then parent ID.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("SET NOCOUNT ON");
            sb.AppendLine("SELECT t0.FItemID,t0.FParentID,t0.FDetail,t0.FNumber,t0.FFullName,t0.FName,ISNULL(t1.FIsStockMgr,0) AS FIsStockMgr");
            // FTypeID is not the stored type but a 1/0 flag telling whether the stock's type is in
            // the same set that the mapping queries accept.
            sb.AppendLine(",CASE WHEN ISNULL(t1.FTypeID,0) IN (500,20291,20293) THEN 1 ELSE 0 END FTypeID");
            sb.AppendLine("FROM t_Item t0");
            // Items without a t_Stock row still appear; ISNULL gives them FIsStockMgr 0 and
            // FTypeID 0.
            sb.AppendLine("LEFT JOIN t_Stock t1 ON t1.FItemID = t0.FItemID");
            sb.AppendLine("WHERE t0.FItemClassID = 5 AND t0.FDeleted = 0");
            sb.AppendLine("ORDER BY t0.FItemID,t0.FParentID");
            sb.AppendLine("SET NOCOUNT OFF");
            using (DataTable dt = MidData.ExecuteDt(sb.ToString()))
            {
                var result = new List<Stock>();
                foreach (DataRow dr in dt.Rows)
                {
                    Stock model = new Stock();
                    model.FDetail = Convert.ToBoolean(dr["FDetail"]);
                    model.FIsStockMgr = Convert.ToBoolean(dr["FIsStockMgr"]);
                    model.FParentID = Convert.ToInt32(dr["FParentID"]);
                    model.FItemID = Convert.ToInt32(dr["FItemID"]);
                    model.FName = Convert.ToString(dr["FName"]);
                    model.FNumber = Convert.ToString(dr["FNumber"]);
                    model.FTypeID = Convert.ToInt32(dr["FTypeID"]);
                    model.FFullName = Convert.ToString(dr["FFullName"]);
                    result.Add(model);
                }
                return result;
            }
        }

        /// <summary>
        /// Shared query behind both public GetWarehouseItems overloads. The where text is appended
        /// verbatim after the fixed filters, and must therefore start with AND.
        /// </summary>
        private static List<WarehouseItem> GetWarehouseItems(string where, Dictionary<string, SqlParameter> dctParams = null)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("SET NOCOUNT ON");
            sb.AppendLine("SELECT DISTINCT t1.FID,t1.FItemID,t1.FStockID,ISNULL(t1.FIsByStock,0) AS FIsByStock,t6.FNumber AS FStockNumber,t6.FName AS FStockName,");
            sb.AppendLine("ISNULL(t4.FBarcode,'') AS FBarcode,ISNULL(t4.FModel,'') AS FModel,");
            sb.AppendLine("t4.FName AS FItemName,t4.FNumber,t1.FSPID,t8.FName AS FSPName,t8.FNumber AS FSPNumber");
            sb.AppendLine("FROM    IC_ItemToStock t1");
            sb.AppendLine("INNER JOIN t_ICItem t4 ON t1.FItemID = t4.FItemID");
            sb.AppendLine("INNER JOIN t_Stock t6 ON t6.FItemID = t1.FStockID");
            // A mapping appears only if its place exists in the place group of its stock.
            sb.AppendLine("INNER JOIN t_StockPlace t8 ON t1.FSPID = t8.FSPID AND t6.FSPGroupID = t8.FSPGroupID");
            sb.AppendLine("INNER JOIN t_StockPlaceGroup t7 ON t7.FSPGroupID = t6.FSPGroupID");
            sb.AppendLine("WHERE t4.FDeleted = 0 AND t6.FDeleted = 0 AND t6.FTypeID IN (500,20291,20293)");
            sb.AppendLine("AND t7.FDeleted = 0");
            if (!string.IsNullOrEmpty(where))
            {
                sb.AppendLine(where);
            }
            if (dctParams != null)
            {
                // Each dictionary key is appended as raw SQL text and each value is added as a
                // command parameter. A key is therefore expected to be a filter fragment such as
                // "AND t4.FNumber = @num", with its SqlParameter named @num.
                sb.AppendLine(string.Join(" ", dctParams.Keys));
            }
            sb.AppendLine("SET NOCOUNT OFF");
            List<WarehouseItem> result = new List<WarehouseItem>();
            // The connection is never opened explicitly: SqlDataAdapter.Fill opens a closed
            // connection itself and closes it again afterwards.
            using (SqlConnection conn = new SqlConnection(MidData.strConnection))
            {
                try
                {
                    SqlCommand cmd = new SqlCommand();
                    cmd.Connection = conn;
                    cmd.CommandText = sb.ToString();
                    cmd.CommandTimeout = 180;
                    if (dctParams != null && dctParams.Count > 0)
                    {
                        cmd.Parameters.AddRange(dctParams.Values.ToArray());
                    }
                    SqlDataAdapter adapter = new SqlDataAdapter(cmd);
                    DataTable dt = new DataTable();
                    adapter.Fill(dt);
                    WarehouseItem model;
                    foreach (DataRow dr in dt.Rows)
                    {
                        model = new WarehouseItem();
                        model.FID = Convert.ToInt32(dr["FID"]);
                        model.FItemID = Convert.ToInt32(dr["FItemID"]);
                        model.FItemNumber = Convert.ToString(dr["FNumber"]);
                        model.FItemName = Convert.ToString(dr["FItemName"]);
                        model.FModel = Convert.ToString(dr["FModel"]);
                        model.FBarCode = Convert.ToString(dr["FBarCode"]);
                        model.FStockID = Convert.ToInt32(dr["FStockID"]);
                        model.FNumber = Convert.ToString(dr["FStockNumber"]);
                        model.FStockName = Convert.ToString(dr["FStockName"]);
                        // Unlike the other readers, a place ID of 0 stays "0" in FSPID instead of
                        // becoming "".
                        model.SPID = Convert.ToInt32(dr["FSPID"]);
                        model.FSPID = model.SPID.ToString();
                        model.FSPName = Convert.ToString(dr["FSPName"]);
                        model.FSPNumber = Convert.ToString(dr["FSPNumber"]);
                        // ISNULL in the query turns a NULL flag into false.
                        model.FIsByStock = Convert.ToBoolean(dr["FIsByStock"]);
                        result.Add(model);
                    }
                    dt.Dispose();
                    adapter.Dispose();
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            return result;
        }

        /// <summary>
        /// Deletes mapping rows by FID from the given table. ids must not be null, because Count is
        /// read before any check.
        /// </summary>
        private static void DeleteSetting(List<int> ids, string tableName)
        {
            int len = ids.Count;
            // An empty ID list or table name means there is nothing to delete, so no SQL is sent.
            if (len == 0 || string.IsNullOrEmpty(tableName))
            {
                return;
            }
            // For example, ids [4,9] on IC_AreaToStock give "DELETE FROM IC_AreaToStock WHERE FID
            // IN (4,9)".
            string sql = string.Format("DELETE FROM {0} WHERE FID IN ({1})",
                tableName, string.Join(",", ids));
            MidData.ExecuteSql(sql);
        }

        /// <summary>
        /// Returns SQL text, not yet run, that inserts the StockTacticsType row on first use and
        /// updates it afterwards. Each save method puts this text first in its own batch.
        /// </summary>
        private static string GetUpdateDeliverySQL(TacticsType stockTacticsType)
        {
            int tacticType = (int)stockTacticsType;
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("IF NOT EXISTS (SELECT 1 FROM IC_SynchSetting WHERE FSettingName='StockTacticsType')");
            sb.AppendLine("INSERT INTO IC_SynchSetting(FSettingName,FSettingValue,FSynchChanged,FDesc,FWebShopID,FWebShopFID,FTaskId)");
            // The enum's integer value is stored as text; a member with value 2 becomes '2'.
            // GetTacticsType parses it back.
            sb.AppendFormat("VALUES ('StockTacticsType', '{0}', 0, '', '', 0, '')", tacticType).AppendLine();
            sb.AppendLine("ELSE");
            sb.AppendFormat("UPDATE IC_SynchSetting SET FSettingValue='{0}' WHERE FSettingName='StockTacticsType'", tacticType).AppendLine();
            return sb.ToString();
        }

        /// <summary>
        /// Bulk copies the rows of dt into the temp table named "#" + dt.TableName, on the caller's
        /// connection and inside the caller's transaction.
        /// </summary>
        private static void InsertData(SqlConnection cnn, SqlTransaction tran, DataTable dt)
        {
            // With CheckConstraints, the temp table's constraints are checked during the copy.
            using (SqlBulkCopy bulkCopy = new SqlBulkCopy(cnn, SqlBulkCopyOptions.CheckConstraints, tran))
            {
                bulkCopy.DestinationTableName = "#" + dt.TableName;
                bulkCopy.BulkCopyTimeout = 300;
                bulkCopy.NotifyAfter = 100;
                bulkCopy.WriteToServer(dt);
            }
        }

        /// <summary>
        /// Doubles each single quote so the value fits inside a '...' literal; for example, O'Neil
        /// becomes O''Neil. Null stays null, which String.Format renders as an empty string, giving
        /// ''.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
