/*
 * Backs part of a stock tactics screen with three areas: grid editor hooks for the area and goods
 * views, the goods-to-warehouse settings (load, validate, save, delete) through _tacticsBll, and a
 * warehouse tree whose focused node decides what the warehouse grid shows. The tree is built once
 * from _allStocks, in one of two modes chosen by chkWarehouse. With the box checked, warehouses
 * that use location management appear with their locations as child nodes. With it unchecked, the
 * other warehouses appear as a flat list. Warehouse items are cached per stock in _dctWarehouses
 * (keyed by location) or in _stockItems, and _warehouseSettings is the list refreshed into
 * gridWarehouse. FillStockTree has to run before the load and query methods, because it creates
 * the cache entries, tree tags and query lookups they rely on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Linq;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraTreeList.Nodes;
using Kingdee.SyncStock.Common;

namespace Kingdee.StockTactics
{
    public partial class frmMain :System.Windows.Forms.Form
    {
        #region 现行商品策略
        /// <summary>
        /// Only the FSPID (location) cell gets a custom editor from BindStockPlace; other columns
        /// keep their default editor. Exceptions are shown in a message box instead of leaving the
        /// grid event.
        /// </summary>
        private void viewArea_CustomRowCellEdit(object sender, CustomRowCellEditEventArgs e)
        {
            try
            {
                if (e.Column.FieldName  == "FSPID")
                {//仓位
                    BindStockPlace(viewArea, e);
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "系统提示", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// The cancel argument is handed to SetStockPlaceColumnEdit, so that helper can act on
        /// whether the cell editor opens.
        /// </summary>
        private void viewArea_ShowingEditor(object sender, CancelEventArgs e)
        {
            try
            {
                SetStockPlaceColumnEdit(viewArea, e);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "系统提示", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
            }
        }
        /// <summary>
        /// 读取商品-仓库设置
        /// </summary>
        private void LoadGoodsStockSetting()
        {
            // The list is cleared before AddRange so that a reload replaces the rows instead of
            // appending to them. _goodsSetting is changed in place, so the grid needs
            // RefreshDataSource to show the change.
            _goodsSetting.Clear();
            List<GoodsToStock> result = _tacticsBll.GetGoodsSetting();
            _goodsSetting.AddRange(result);
            this.gridGoods.RefreshDataSource();
            // The first row is selected only when rows exist, so an empty grid gets no selection
            // call.
            if (result.Count>0)
            {
                SetGridViewSelectRow(viewGoods,0);
            }
        }

        /// <summary>
        /// Walks every grid row in order and stops at the first invalid one: it shows a message,
        /// selects that row and focuses the column at fault, and nothing is saved. Rows that pass
        /// are saved together in one SaveSetting call.
        /// </summary>
        private void SaveGoodsStockSetting()
        {
            // Maps each FGoods value to the 1-based row where it first appeared, for the duplicate
            // message. For example, if the same goods is on rows 2 and 5, then at i=4 the message
            // names rows 5 and 2.
            Dictionary<string, int> dict = new Dictionary<string, int>();
            List<GoodsToStock> saveStocks = new List<GoodsToStock>();
            for (int i=0;i < viewGoods.RowCount;i++)
            {
                GoodsToStock row = viewGoods.GetRow(i) as GoodsToStock;
                if (row == null)
                    continue;
                // A row with neither a warehouse nor an item counts as blank. It is skipped
                // without a message and is left out of saveStocks, so it drops out of the grid
                // after a successful save.
                if (row.FStockID < 1 && row.FItemID < 1)
                    continue;
                if (row.FItemID < 1)
                {
                    System.Windows.Forms.MessageBox.Show(string.Format("第【{0}】行记录商品为空，请填写！", i + 1), "系统提示", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                    SetGridViewSelectRow(viewGoods,i);
                    viewGoods.FocusedColumn = colTitle;
                    return;
                }
                if (row.FStockID == 0)
                {
                    System.Windows.Forms.MessageBox.Show(string.Format("第【{0}】行记录仓库为空，请填写！", i + 1), "系统提示", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                    SetGridViewSelectRow(viewGoods,i);
                    viewGoods.FocusedColumn = colGoodsStorage;
                    return;
                }
                //仓库是否启用仓位管理
                if (_tacticsBll.GetIsStockMgr(row.FStockID) && string.IsNullOrEmpty(row.FSPID))
                {
                    // Reached when the row's warehouse uses location management but FSPID is
                    // empty. Focus goes to the warehouse column, and GetIsStockMgr costs one
                    // lookup per checked row.
                    System.Windows.Forms.MessageBox.Show(string.Format("第【{0}】行记录仓库启用了仓位管理，仓位不能为空，请填写！", i + 1), "系统提示", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                    SetGridViewSelectRow(viewGoods, i);
                    viewGoods.FocusedColumn = colGoodsStorage;
                    return;
                }

                // The duplicate check comes after the field checks, so a repeated goods is
                // reported only when the row is otherwise complete.
                if (dict.ContainsKey(row.FGoods))
                {
                    System.Windows.Forms.MessageBox.Show(string.Format("第【{0}】行记录和第【{1}】记录商品重复，请重新填写！", i + 1, dict[row.FGoods]), "系统提示", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                    SetGridViewSelectRow(viewGoods,i);
                    viewGoods.FocusedColumn = colTitle;
                    return;
                }
                dict[row.FGoods] = i + 1;
                saveStocks.Add(row);
            }
            // After saving, the list is replaced by exactly the rows that were saved. The two
            // column-related controls are enabled only if at least one row was saved.
            _tacticsBll.SaveSetting(saveStocks);
            SetButtonEnabled(saveStocks.Count > 0, colGoodsStorage, colGoodsStockPlace);
            _goodsSetting.Clear();
            _goodsSetting.AddRange(saveStocks);
            viewGoods.RefreshData();
            System.Windows.Forms.MessageBox.Show("保存成功！", "系统提示", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
        }

        private void DeleteGoodsStockSetting()
        {
            // Nothing happens when the list is empty or IsCanDelete refuses.
            if (_goodsSetting.Count == 0 || !IsCanDelete())
                return;
            List<int> fids = new List<int>();
            var goodsSettings = new List<GoodsToStock>();
            // All selected rows are read into goodsSettings before anything is removed from
            // _goodsSetting, so every row handle is resolved while the grid still matches the
            // list.
            var selectRows = viewGoods.GetSelectedRows();
            foreach (var row in selectRows)
            {
                var goods = viewGoods.GetRow(row) as GoodsToStock;
                if (goods == null)
                    continue;
                // Only rows with FID > 0 are deleted in the database. Rows with FID 0 are removed
                // from memory only.
                if (goods.FID > 0)
                    fids.Add(goods.FID);
                goodsSettings.Add(goods);
            }
            foreach (GoodsToStock goods in goodsSettings)
            {
                _goodsSetting.Remove(goods);
            }
            if (fids.Count > 0)
            {
                _tacticsBll.DeleteGoodsSetting(fids);
            }
            viewGoods.RefreshData();
            // Once the last row is removed, the column controls are disabled and no row is
            // selected.
            if (_goodsSetting.Count == 0)
            {
                SetButtonEnabled(false, colGoodsStorage, colGoodsStockPlace);
                return;
            }
            SetGridViewSelectRow(viewGoods,0);
        }
        #endregion

        #region 商品-仓库事件
        private void lueGoodsStock_EditValueChanged(object sender, EventArgs e)
        {
            try
            {
                // A change in the goods grid's warehouse editor is passed to StockChanged together
                // with the view it belongs to.
                StockChanged(viewGoods, lueGoodsStock);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "系统提示", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
            }
        }
        private void viewGoods_CustomDrawRowIndicator(object sender, RowIndicatorCustomDrawEventArgs e)
        {
            // Row indicator drawing is shared through DrawRowIndicator.
            DrawRowIndicator(e);
        }

        private void viewGoods_RowCellClick(object sender, RowCellClickEventArgs e)
        {
            // Reacts only to a left-button double click while the current tactics type,
            // _dctControlArgs[_tacticsType], allows editing.
            if (e.Button != System.Windows.Forms.MouseButtons.Left || 
                e.Clicks < 2 || !(_dctControlArgs[_tacticsType].IsEdit))
                return;
            //商品列
            if (e.Column.FieldName == "FTitle" && _dctControlArgs[_tacticsType].IsEdit)
            {
                // A double click on an empty goods list opens nothing.
                if (_goodsSetting.Count == 0)
                    return;
                // The dialog gets the _goodsSetting list itself, and the grid is reloaded from
                // that list when the dialog returns OK.
                frmGoods frmGoods = new frmGoods(_goodsSetting);
                if (frmGoods.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
                {
                    this.gridGoods.RefreshDataSource();
                }
            }
        }

        private void viewGoods_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            try
            {
                // Key presses go to CopyStockData, which uses _copyGoodsSettings as the copy
                // buffer for this view.
                this.CopyStockData(viewGoods, _copyGoodsSettings, e);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "系统提示", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
            }
        }
        private void viewGoods_CustomRowCellEdit(object sender, CustomRowCellEditEventArgs e)
        {
            try
            {
                // Same location editor binding as the area view, but for viewGoods.
                if (e.Column.FieldName == "FSPID")
                {//仓位
                    BindStockPlace(viewGoods,e);
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "系统提示", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
            }
        }

        private void viewGoods_ShowingEditor(object sender, CancelEventArgs e)
        {
            try
            {
                // Same editor gate as the area view, but for viewGoods.
                SetStockPlaceColumnEdit(viewGoods, e);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "系统提示", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
            }
        }
        #endregion
    
        #region 仓库-仓位设置

        /// <summary>
        /// 填充仓库树(拉1次后缓存在内存即可)
        /// </summary>
        private void FillStockTree()
        {
            // Once _isFillTreeNode is set, later calls return at once, so the tree and lookups
            // keep the mode chkWarehouse had at the first fill. The flag is set only at the end,
            // so a fill that throws is tried again on the next call.
            if (_isFillTreeNode)
                return;
            this.treeWarehouse.Nodes.Clear();

            if (chkWarehouse.Checked)//启用了仓位管理的仓库
            {
                // GetStockPlace(0) loads locations for all warehouses in one call. Each
                // warehouse's rows are then picked out in memory with DataTable.Select on FItemID.
                DataTable places = _tacticsBll.GetStockPlace(0);
                Dictionary<int, TreeListNode> dctNode = new Dictionary<int,TreeListNode>();
                foreach (Stock stock in _allStocks) //启用了仓位管理的仓库
                {
                    var parentID = stock.FParentID;
                    var stockID = stock.FItemID;
                    // Only detail warehouses with location management are shown. Each one gets an
                    // empty WarehouseItems cache entry if it has none, and ReloadWarehouseItems
                    // later indexes these entries directly.
                    if (!stock.FDetail || !stock.FIsStockMgr)
                        continue;
                    if (!_dctWarehouses.ContainsKey(stockID))
                        _dctWarehouses[stockID] = new WarehouseItems();
                    // dctNode keeps one top-level node per warehouse ID, even if _allStocks lists
                    // a warehouse more than once.
                    if (!dctNode.ContainsKey(stockID))
                    {
                        TreeListNode stockNode_1 = this.treeWarehouse.Nodes.Add(stock.FName);
                        stockNode_1.ImageIndex = 0;
                        stockNode_1.SelectImageIndex = 0;
                        stockNode_1.Tag = stock;
                        stockNode_1.SetValue(this.treeColStock,stock.FName);
                        dctNode[stockID] = stockNode_1;
                    }
                    // Warehouse nodes are tagged with a Stock and location nodes with their
                    // DataRow; LoadWarehouseItems and QueryWarehouseItems tell the two apart by
                    // tag type. For example, warehouse 5 with two location rows becomes one node
                    // with two children.
                    var spArr = places.Select(string.Format("FItemID={0}", stockID));
                    if (spArr.Length == 0)
                        continue;
                    var parentNode = dctNode[stockID];
                    foreach (var dr in spArr)
                    {
                        var stockNode = parentNode.Nodes.Add(dr["FName"]);
                        stockNode.ImageIndex = 1;
                        stockNode.SelectImageIndex = 1;
                        stockNode.Tag = dr;
                        stockNode.SetValue(this.treeColStock,dr["FName"]);
                    }
                }
            }
            else
            {
                foreach (Stock stock in _allStocks) //未启用仓位管理的仓库
                {
                    var parentID = stock.FParentID;
                    var stockID = stock.FItemID;
                    // Unchecked mode: only detail warehouses without location management appear,
                    // as top-level nodes with no children.
                    if (!stock.FDetail|| (stock.FIsStockMgr))
                        continue;
                    // Registers the warehouse ID in _stockItems, so later Contains checks in
                    // LoadWarehouseItems find it.
                    _stockItems.Add(stockID);
                    TreeListNode stockNode= this.treeWarehouse.Nodes.Add(stock.FName);
                    stockNode.ImageIndex = 0;
                    stockNode.SelectImageIndex = 0;
                    stockNode.Tag = stock;
                    stockNode.SetValue(this.treeColStock, stock.FName);
                }
            }
            // Query fields are set up after the tree because they depend on the same chkWarehouse
            // mode.
            InitQueryFields();
            _isFillTreeNode = true;
        }
        /// <summary>
        /// 初始化查询字段
        /// </summary>
        private void InitQueryFields()
        {
            //查询字段
            DataTable dt = new DataTable();
            dt.Columns.Add("FKey", typeof(System.String));
            dt.Columns.Add("FName", typeof(System.String));
            // The "None" row, with an empty label, is the blank first choice. GetQueryParams has
            // no case for it, so choosing it while a value is typed gives an empty condition set.
            dt.Rows.Add("None",  "");
            dt.Rows.Add("FItemNumber", "物料代码");
            dt.Rows.Add("FItemName",  "物料名称");
            dt.Rows.Add("FModel", "规格型号");
            dt.Rows.Add("FBarCode", "条形码");
            // Location code and location name can only be searched in location mode.
            if (chkWarehouse.Checked)
            {
                dt.Rows.Add("FSPNumber", "仓位代码");
                dt.Rows.Add("FSPName",  "仓位名称");
            }
            this.lookUpFields.Properties.DataSource = dt;
            this.lookUpFields.Properties.DisplayMember = "FName";
            this.lookUpFields.Properties.ValueMember = "FKey";
            this.lookUpFields.Properties.NullText = "";
            this.lookUpFields.Properties.ShowFooter = false;
            this.lookUpFields.Properties.ShowHeader = false;
            // DropDownRows equals the option count, so every option shows without scrolling.
            this.lookUpFields.Properties.DropDownRows = dt.Rows.Count;
            this.lookUpFields.Properties.Columns.Clear();
            this.lookUpFields.Properties.Columns.Add(new DevExpress.XtraEditors.Controls.LookUpColumnInfo("FName", "名称"));
            this.lookUpFields.Properties.PopupFormMinSize = this.lookUpFields.Size;
            if (chkWarehouse.Checked)
            {
                // The main-warehouse choices are detail warehouses of FTypeID 1 that use location
                // management. A blank Stock with FItemID 0 is put first as an empty choice.
                List<Stock> stocks = _allStocks.FindAll((Stock s) =>
                {
                    return s.FDetail && s.FTypeID==1 && s.FIsStockMgr;
                });
                stocks.Insert(0,new Stock
                                    {
                                        FDetail = false,
                                        FNumber = "",
                                        FName = "",
                                        FItemID = 0
                                    });
                this.lookUpMainStock.Properties.DataSource = stocks;
                this.lookUpMainStock.Properties.DisplayMember = "FName";
                this.lookUpMainStock.Properties.ValueMember = "FItemID";
                this.lookUpMainStock.Properties.NullText = "";
                this.lookUpMainStock.Properties.ShowFooter = false;
                this.lookUpMainStock.Properties.ShowHeader = false;
                this.lookUpMainStock.Properties.DropDownRows = stocks.Count;
                this.lookUpMainStock.Properties.Columns.Clear();
                this.lookUpMainStock.Properties.Columns.Add(new DevExpress.XtraEditors.Controls.LookUpColumnInfo("FNumber", "仓库代码"));
                this.lookUpMainStock.Properties.Columns.Add(new DevExpress.XtraEditors.Controls.LookUpColumnInfo("FName", "仓库名称"));
                // _bChangeStock is cleared after the stored main warehouse is loaded, so loading
                // it leaves no pending change for the hasNew check in LoadWarehouseItems.
                this.lookUpMainStock.EditValue = _tacticsBll.GetMainWarehouse();
                _bChangeStock = false;
            }
        }

        private Dictionary<string, SqlParameter> GetQueryParams(List<WarehouseItem> items)
        {
            var oFieldName = this.lookUpFields.EditValue;
            if (oFieldName == null)
            {
                items.AddRange(_warehouseSettings.FindAll(p => p.FID == 0));
                return null;
            }
            string queryValue = this.txtValue.Text.Trim();
            if (string.IsNullOrEmpty(queryValue))
            {
                items.AddRange(_warehouseSettings.FindAll(p => p.FID == 0));
                return null;
            }
            string fieldName = oFieldName.ToString();
            var queryParams = new Dictionary<string, SqlParameter>();
            switch (fieldName)
            {
                case "FItemNumber":
                    items.AddRange(_warehouseSettings.FindAll(p => p.FItemNumber.Contains(queryValue)));
                    // The typed value goes only into a SqlParameter; the dictionary key holds only
                    // fixed SQL text.
                    queryParams.Add("AND t4.FNumber LIKE @FNumber", new SqlParameter("@FNumber", "%" + queryValue + "%"));
                    break;
                case "FItemName":
                    items.AddRange(_warehouseSettings.FindAll(p => p.FItemName.Contains(queryValue)));
                    queryParams.Add("AND t4.FName LIKE @FName", new SqlParameter("@FName", "%" + queryValue + "%"));
                    break;
                case "FModel":
                    items.AddRange(_warehouseSettings.FindAll(p => p.FModel.Contains(queryValue)));
                    queryParams.Add("AND ISNULL(t4.FModel,'') LIKE @FModel", new SqlParameter("@FModel", "%" + queryValue + "%"));
                    break;
                case "FBarCode":
                    items.AddRange(_warehouseSettings.FindAll(p => p.FBarCode.Contains(queryValue)));
                    queryParams.Add("AND ISNULL(t4.FBarcode,'') LIKE @FBarcode", new SqlParameter("@FBarcode", "%" + queryValue + "%"));
                    break;
                case "FSPNumber":
                    items.AddRange(_warehouseSettings.FindAll(p => p.FSPNumber.Contains(queryValue)));
                    queryParams.Add("AND t8.FNumber LIKE @FSPNumber", new SqlParameter("@FSPNumber", "%" + queryValue + "%"));
                    break;
                case "FSPName":
                    items.AddRange(_warehouseSettings.FindAll(p => p.FSPName.Contains(queryValue)));
                    queryParams.Add("AND t8.FName LIKE @FSPName", new SqlParameter("@FSPName", "%" + queryValue + "%"));
                    break;
            }
            return queryParams;
        }

        /// <summary>
        /// Merges matching rows already in the grid with rows found in the database for the focused
        /// node. It deduplicates them, adds the new rows to the caches, and replaces the grid list
        /// with the result in sorted order.
        /// </summary>
        private void QueryWarehouseItems()
        {
            var currentNode = this.treeWarehouse.FocusedNode;
            if (currentNode == null)
                return;

            //需要过滤的仓位集合
            List<WarehouseItem> existItems = new List<WarehouseItem>();
            // Must run before _warehouseSettings is cleared further down, because GetQueryParams
            // filters the current list.
            var queryParams = GetQueryParams(existItems);
            List<WarehouseItem> items = null;
            // A parent node is queried across all warehouse IDs collected below it, in one DAL
            // call.
            if (currentNode.HasChildren)//查询子节点的指定仓位
            {
                var itemIDs = new HashSet<int>();
                GetWarehouseItems(itemIDs, currentNode);
                items = TacticsDAL.GetWarehouseItems(itemIDs.ToList(), chkStock.Checked, queryParams);
            }
            else
            {
                // Only location nodes carry a DataRow. In flat mode leaf nodes carry a Stock, so
                // the query stops here.
                DataRow dr = currentNode.Tag as DataRow;
                if (dr == null)
                    return;
                var stockID = Convert.ToInt32(dr["FItemID"]);
                var spID = Convert.ToInt32(dr["FSPID"]);
                items = _tacticsBll.GetWarehouseItems(stockID, spID, chkStock.Checked, queryParams);
            }

            if (items != null)
            {//过滤已存在的仓位数据
                foreach (var item in items)
                {
                    // Rows already collected from the grid come first, so a database row with the
                    // same stock, location and item is dropped in favour of the in-memory row.
                    if (!existItems.Exists(p => p.FStockID == item.FStockID && p.SPID == item.SPID && p.FItemID == item.FItemID))
                        existItems.Add(item);
                    if (!_dctWarehouses.ContainsKey(item.FStockID))
                        _dctWarehouses[item.FStockID] = new WarehouseItems();
                    _dctWarehouses[item.FStockID].Add(item.SPID, item);
                }
            }
            // Rows are sorted by warehouse, then FSPID, then FID before they replace the grid
            // list.
            var filterItems = existItems.OrderBy(p => p.FStockID).ThenBy(p => p.FSPID).ThenBy(p => p.FID);
            this._warehouseSettings.Clear();
            _warehouseSettings.AddRange(filterItems);
            this.gridWarehouse.RefreshDataSource();
        }

        /// <summary>
        /// Reloads all items for the detail warehouses of FTypeID 1 in one DAL call, limited to
        /// location-managed warehouses in location mode. The result goes into the matching cache.
        /// </summary>
        private void ReloadWarehouseItems()
        {
            IEnumerable<int> ids = null;
            if (chkWarehouse.Checked)
                ids = _allStocks.FindAll(p => p.FDetail && p.FTypeID == 1 && p.FIsStockMgr).Select(s=>s.FItemID).Distinct();
            else
                ids = _allStocks.FindAll(p => p.FDetail && p.FTypeID == 1).Select(s => s.FItemID).Distinct();
            // With no matching warehouses there is nothing to load.
            if (ids.Count() == 0)
                return;
            List<WarehouseItem> items = TacticsDAL.GetWarehouseItems(ids.ToList(), chkStock.Checked, null);
            if (ids!=null)
            {
                if (chkWarehouse.Checked)
                {
                    var groups = items.GroupBy(s=>s.FStockID);
                    foreach (var group in groups)
                    {
                        var stockID = group.Key;
                        // Indexes _dctWarehouses directly, so it relies on FillStockTree having
                        // created an entry for each location-managed warehouse. The cache is
                        // cleared and refilled only for warehouses that appear in the result.
                        var warehouseItems = _dctWarehouses[stockID];
                        warehouseItems.Clear();
                        foreach (var warehouseItem in group)
                        {
                            warehouseItems.Add(warehouseItem.SPID, warehouseItem);
                        }
                    }
                }
                else
                {
                    foreach (var item in items)
                    {
                        // In flat mode each item is added to _stockItems under its warehouse ID.
                        _stockItems.Add(item.FStockID, item);
                    }
                }
            }
        }

        /// <summary>
        /// When bRefresh is true, the main warehouse and all items are first reloaded from the
        /// database. Then _warehouseSettings is filled for the focused node from the cache, and
        /// anything missing is fetched and cached. A location node shows one location of one
        /// warehouse. A parent node in location mode shows GetStocks(0) for each warehouse below
        /// it.
        /// </summary>
        private void LoadWarehouseItems(bool bRefresh)
        {
            //刷新仓位数据
            if (bRefresh)
            {
                if (chkWarehouse.Checked)
                {
                    this.lookUpMainStock.EditValue = _tacticsBll.GetMainWarehouse();
                    _bChangeStock = false;
                }
                ReloadWarehouseItems();
            }
            var currentNode = this.treeWarehouse.FocusedNode;
            if (currentNode == null)
            {
                // With no focused node, the grid is emptied and all four edit states are turned
                // off.
                _warehouseSettings.Clear();
                this.gridWarehouse.RefreshDataSource();
                SetWarehouseEnabled(false, false, false, false);
                return;
            }
            _warehouseSettings.Clear();
            //叶子节点，直接取
            if (!currentNode.HasChildren)
            {
                if (chkWarehouse.Checked)
                {
                    DataRow dr = currentNode.Tag as DataRow;
                    if (dr == null)
                    {
                        this.gridWarehouse.RefreshDataSource();
                        SetWarehouseEnabled(false, false, false, false);
                        return;
                    }
                    // Location rows store the location in FSPID and the warehouse in FItemID.
                    var spID = Convert.ToInt32(dr["FSPID"]);
                    var stockID = Convert.ToInt32(dr["FItemID"]);
                    if (_dctWarehouses.ContainsKey(stockID))
                    {
                        _warehouseSettings.AddRange(_dctWarehouses[stockID].GetStocks(spID));
                    }
                    else
                    {
                        // On a cache miss, only this location is fetched, and it is stored under
                        // its location ID.
                        _dctWarehouses[stockID] = new WarehouseItems();
                        List<WarehouseItem> items = _tacticsBll.GetWarehouseItems(stockID, spID, false, null);
                        _dctWarehouses[stockID].Add(spID, items);
                        _warehouseSettings.AddRange(_dctWarehouses[stockID].GetStocks(spID));
                    }
                }
                else
                {
                    Stock stock = currentNode.Tag as Stock;
                    if (stock == null)
                    {
                        this.gridWarehouse.RefreshDataSource();
                        SetWarehouseEnabled(false, false, false, false);
                        return;
                    }
                    var stockID = stock.FItemID;
                    // Every warehouse registered by FillStockTree passes Contains, so the fetch
                    // below runs only for warehouses not registered there.
                    if (_stockItems.Contains(stockID))
                    {
                        _warehouseSettings.AddRange(_stockItems.GetStocks(stockID));
                    }
                    else
                    {
                        List<WarehouseItem> items = _tacticsBll.GetWarehouseItems(stockID, 0, true, null);
                        _stockItems.Add(stockID, items);
                        _warehouseSettings.AddRange(items);
                    }
                }
            }
            else
            {//父节点，获取子节点
                if (chkWarehouse.Checked)
                {
                    //获取子节点仓位
                    var itemIDs = new HashSet<int>();
                    // Collects the warehouse IDs below the node into a HashSet, so each warehouse
                    // is processed only once.
                    GetWarehouseItems(itemIDs, currentNode);
                    //开始过滤
                    _warehouseSettings.Clear();
                    foreach (int itemID in itemIDs)
                    {
                        if (!_dctWarehouses.ContainsKey(itemID))
                        {
                            var items = new WarehouseItems();
                            // On a cache miss, the whole warehouse is fetched (location 0) and
                            // each row is stored under its own SPID before GetStocks(0) reads it
                            // back.
                            var data = _tacticsBll.GetWarehouseItems(itemID, 0, false, null);
                            foreach (var dr in data)
                            {
                                items.Add(dr.SPID, dr);
                            }
                            _dctWarehouses[itemID] = items;
                            _warehouseSettings.AddRange(items.GetStocks(0));
                        }
                        else
                        {
                            _warehouseSettings.AddRange(_dctWarehouses[itemID].GetStocks(0));
                        }
                    }
                }
                else
                {
                    // In flat mode a parent node goes the same way as a leaf, keyed by the Stock
                    // tag.
                    Stock stock = currentNode.Tag as Stock;
                    if (stock == null)
                    {
                        this.gridWarehouse.RefreshDataSource();
                        SetWarehouseEnabled(false, false, false, false);
                        return;
                    }
                    var stockID = stock.FItemID;
                    if (_stockItems.Contains(stockID))
                    {
                        _warehouseSettings.AddRange(_stockItems.GetStocks(stockID));
                    }
                    else
                    {
                        List<WarehouseItem> items = _tacticsBll.GetWarehouseItems(stockID, 0, true, null);
                        _stockItems.Add(stockID, items);
                        _warehouseSettings.AddRange(items);
                    }
                }
            }
            var hasData = _warehouseSettings.Count > 0;
            {
                // hasNew is always false after a refresh. Otherwise it is true when any cache
                // reports new items or the main warehouse was changed.
                var hasNew = !bRefresh && (_dctWarehouses.Any(p => p.Value.HasNew()) ||
                             _stockItems.HasNew() ||
                             _bChangeStock);
                //设置编辑状态
                SetWarehouseEnabled(!currentNode.HasChildren, 
                                    currentNode.HasChildren?false:hasData,
                                    hasNew,
                                    hasNew
                                    );
                // The first row is selected only when there are rows, and the grid is refreshed
                // last so it shows the rebuilt list.
                if (hasData)
                {
                    SetGridViewSelectRow(viewWarehouse, 0);
                }
                this.gridWarehouse.RefreshDataSource();
            }
        }
        #endregion
    }
}
