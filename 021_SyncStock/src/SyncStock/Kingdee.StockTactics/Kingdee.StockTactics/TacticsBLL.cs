/*
 * Gives callers an instance-level entry point to the warehouse-strategy settings. Every public
 * method hands its arguments unchanged to the static TacticsDAL method of the same name and
 * returns that result as is. The class holds no fields, so all instances behave alike and no call
 * order is imposed here. The methods cover strategy and warehouse-type lookup, stock places, and
 * lookups of areas, logistics companies and all stocks. They also get, delete and save the shop-,
 * area- and goods-to-warehouse mappings and the stock-sync warehouse items.
 */
using System;
using System.Collections.Generic;
using Kingdee.SyncStock.Core;
using System.Data;
using System.Data.SqlClient;
using Kingdee.SyncStock.Common;
using System.Windows.Forms;
using Kingdee.SyncStock.Common.Domain;

namespace Kingdee.StockTactics
{
    /// <summary>
    /// 仓库策略插件的类
    /// </summary>
    public class TacticsBLL
    {
        /// <summary>
        /// Reads the current strategy type straight from TacticsDAL; nothing is computed or checked
        /// here.
        /// </summary>
        public TacticsType GetTacticsType()
        {
            return TacticsDAL.GetTacticsType();
        }

        /// <summary>
        /// 根据仓库对应关系获得仓库类型(1:分类型2:分区域)
        /// </summary>
        public int GetWarehouseType()
        {
            return TacticsDAL.GetWarehouseType();
        }

        /// <summary>
        /// 获得主仓库的ID
        /// </summary>
        public int GetMainWarehouse()
        {
            return TacticsDAL.GetMainWarehouse();
        }

        /// <summary>
        /// 获得仓位(分仓策略中使用)
        /// </summary>
        public DataTable GetStockPlace(int stockID = 0)
        {
            // A caller that omits stockID passes 0 through to TacticsDAL; this method gives 0 no
            // meaning of its own.
            return TacticsDAL.GetStockPlace(stockID);
        }

        /// <summary>
        /// 判断当前选择的仓库是否有仓管员
        /// </summary>
        /// <param name="stockID">仓库ID</param>
        public bool GetIsStockMgr(int stockID)
        {
            return TacticsDAL.GetIsStockMgr(stockID);
        }

        /// <summary>
        /// 获得店铺与仓库对应关系
        /// </summary>
        public List<WebShopToStock> GetWebShopSetting()
        {
            return TacticsDAL.GetWebShopSetting();
        }

        /// <summary>
        /// 删除店铺与仓库关系
        /// </summary>
        public void DeleteWebShopSetting(List<int> ids)
        {
            // The id list goes through unchecked, so handling of a null or empty list is left to
            // TacticsDAL.
            TacticsDAL.DeleteWebShopSetting(ids);
        }

        /// <summary>
        /// 保存店铺与仓库对应关系
        /// </summary>
        public void SaveSetting(List<WebShopToStock> webShopStocks)
        {
            // This is one of three SaveSetting overloads. The compiler picks between them by the
            // element type of the list: WebShopToStock here, AreaToStock or GoodsToStock below.
            TacticsDAL.SaveSetting(webShopStocks);
        }

        /// <summary>
        /// 查询所有省市
        /// </summary>
        public List<Area> GetAreas()
        {
            return TacticsDAL.GetAreas();
        }

        /// <summary>
        /// 地域与仓库对应关系
        /// </summary>
        public List<AreaToStock> GetAreaSetting()
        {
            return TacticsDAL.GetAreaSetting();
        }

        /// <summary>
        /// 获得物流公司
        /// </summary>
        public DataTable GetLogisticsInfo()
        {
            return TacticsDAL.GetLogisticsInfo();
        }

        /// <summary>
        /// 根据Id获取完整地区ID
        /// </summary>
        public String GetFullAreaIDByID(int areaID)
        {
            return TacticsDAL.GetFullAreaIDByID(areaID);
        }

        /// <summary>
        /// 根据名称获取完整地区ID
        /// </summary>
        public String GetFullAreaIDByName(String fullName)
        {
            // Unlike GetFullAreaIDByID above, the lookup key here is a full name string, passed to
            // TacticsDAL as given.
            return TacticsDAL.GetFullAreaIDByName(fullName);
        }

        /// <summary>
        /// 删除地域与仓库关系
        /// </summary>
        public void DeleteAreaSetting(List<int> ids)
        { 
            TacticsDAL.DeleteAreaSetting(ids);
        }

        /// <summary>
        /// 保存省市与仓库对应关系
        /// </summary>
        public void SaveSetting(List<AreaToStock> areaToStocks,int warehouseType)
        {
            // warehouseType is passed through unchanged; a caller can take it from
            // GetWarehouseType, whose summary gives 1 and 2 as its values.
            TacticsDAL.SaveSetting(areaToStocks,warehouseType);
        }
        
        /// <summary>
        /// 按商品查是否有商品与仓库对应关系
        /// </summary>
        public List<GoodsToStock> GetGoodsSetting()
        {
            return TacticsDAL.GetGoodsSetting();
        }

        /// <summary>
        /// 删除商品与仓库关系
        /// </summary>
        public void DeleteGoodsSetting(List<int> ids)
        {
            TacticsDAL.DeleteGoodsSetting(ids);
        }

        /// <summary>
        /// 保存商品与仓库对应关系
        /// </summary>
        public void SaveSetting(List<GoodsToStock> goodsStocks)
        {
            TacticsDAL.SaveSetting(goodsStocks);
        }

        /// <summary>
        /// 获取同步库存仓库(按单据类型和ID同步)
        /// </summary>
        public List<WarehouseItem> GetWarehouseItems(List<int> stockIDs, bool isByStock = false, Dictionary<String, SqlParameter> dctParams = null )
        {
            // This overload takes a list of stock IDs. isByStock defaults to false and dctParams
            // to null, and both reach TacticsDAL unaltered.
            return TacticsDAL.GetWarehouseItems(stockIDs,isByStock,dctParams);
        }
        /// <summary>
        /// 获取同步库存仓库(按商品同步)
        /// </summary>
        /// <param name="stockID">仓库ID</param>
        /// <param name="spid">商品ID</param>
        public List<WarehouseItem> GetWarehouseItems(int stockID, int spid = 0, bool isByStock = false,Dictionary<String, SqlParameter> dctParams = null)
        {
            // This overload takes a single stockID. When spid is omitted, 0 is forwarded along
            // with the other optional arguments.
            return TacticsDAL.GetWarehouseItems(stockID, spid, isByStock,dctParams);
        }

        /// <summary>
        /// 保存同步库存仓库(按商品同步)
        /// </summary>
        /// <param name="stocks">仓库列表</param> 
        public void SaveWarehouseItems(List<WarehouseItem> stocks, int mainStock = 0, bool isByStock = false)
        {
            // Omitting mainStock forwards 0 and omitting isByStock forwards false; any checks on
            // the list happen in TacticsDAL.
            TacticsDAL.SaveWarehouseItems(stocks, mainStock, isByStock);
        }



        /// <summary>
        /// 删除
        /// </summary>
        public void DeleteWarehouseItems(List<int> ids)
        {
            // The id list is forwarded as is, the same as in the other Delete methods.
            TacticsDAL.DeleteWarehouseItems(ids);
        }

        /// <summary>
        /// 查询所有的仓库
        /// </summary>
        public List<Stock> GetAllStocks()
        {
            return TacticsDAL.GetAllStocks();
        }
    }
}
