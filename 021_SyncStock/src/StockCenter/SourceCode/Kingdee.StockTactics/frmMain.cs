/*
 * Lets the user maintain stock-assignment rules in DevExpress grids for web shops, areas and
 * goods, with _tacticsType choosing which grid is active. Save paths read every grid row, reject
 * blank rows and invalid or duplicate rows, and hand the valid ones to _tacticsBll in one call.
 * Delete paths remove the selected row objects from the in-memory lists the grids are refreshed
 * from, and send only already-stored ids for deletion. Ctrl+C fills a per-grid buffer with the
 * selected row objects and Ctrl+V writes their stock fields onto other rows. The area grid can
 * also save warehouse items, depending on chkWarehouse and chkStock.
 */
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using Kingdee.SyncStock.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Kingdee.StockTactics
{
    public partial class frmMain : Form
    {
        /// <summary>
        /// Returns true only when the focused row is an unsaved record (FID 0). For a stored row
        /// the result is false, and the editor is cancelled only if the focused column is
        /// fieldName; for example, FID 7 with the column matching sets e.Cancel. A focused row that
        /// is not a BaseStock returns false and leaves e untouched.
        /// </summary>
        bool GetRowCellCanEdit(GridView grdView, string fieldName, CancelEventArgs e)
        {
            BaseStock stock = grdView.GetRow(grdView.FocusedRowHandle) as BaseStock;
            if (stock == null)
                return false;

            if (stock.FID > 0 && grdView.FocusedColumn.FieldName == fieldName)
            {
                e.Cancel = true;
                return false;
            }
            return stock.FID == 0;
        }

        // 设置选择单行
        void SetGridViewSelectRow(GridView gridView, int rowHandle)
        {
            // Clearing first leaves exactly one row selected. Otherwise an earlier multi-selection
            // would survive, and a later paste would take the multi-row branch.
            gridView.ClearSelection();
            gridView.FocusedRowHandle = rowHandle;
            gridView.SelectRow(rowHandle);
        }

        // 复制
        void CopyStockData(GridView gridView, List<BaseStock> stocks)
        {
            // Pasting is ignored while the current mode is not editable.
            if (!_dctControlArgs[_tacticsType].IsEdit)
                return;

            int rowHandle = gridView.FocusedRowHandle;
            // With one row selected, the buffer is pasted downward from the focused row. With
            // several rows selected, the selected rows are filled by cycling through the buffer.
            if (gridView.SelectedRowsCount == 1)
            {
                int maxRows = gridView.RowCount; // 当前显示的总行数
                // The helper advances rowHandle after each copy. Example: focused row 3, two
                // buffered rows and 5 displayed rows: rows 3 and 4 receive the buffer, the handle
                // reaches 5 and the loop stops.
                foreach (BaseStock sourceStock in stocks)
                {
                    BaseStock destStock = gridView.GetRow(rowHandle) as BaseStock;
                    if (destStock == null)
                        continue;

                    // 复制数据
                    CopyStockData(destStock, sourceStock, ref rowHandle);
                    // Stops once the next target would be past the last displayed row, so extra
                    // buffered rows are dropped.
                    if (rowHandle >= maxRows)
                        break;
                }                
            }
            else
            {
                // Here rowHandle is reused as an index into the buffer rather than a grid handle.
                rowHandle = 0; // 初始值        
                int copyRows = stocks.Count; // 复制数据的总行数
                // An empty buffer returns early, which also keeps stocks[0] from being read out of
                // range.
                if (copyRows == 0)
                    return;

                foreach (int row in gridView.GetSelectedRows())
                {
                    BaseStock destStock = gridView.GetRow(row) as BaseStock;
                    if (destStock == null)
                        continue;

                    CopyStockData(destStock, stocks[rowHandle], ref rowHandle);
                    // The index wraps to the start of the buffer. Example: 5 selected rows and 2
                    // buffered rows receive buffer items 0,1,0,1,0.
                    if (rowHandle >= copyRows)
                        rowHandle = 0;
                }
            }
            // The values were changed directly on the row objects, so the grid must re-read them
            // to show the change.
            gridView.RefreshData();
        }

        // 复制数据
        void CopyStockData(BaseStock destStock, BaseStock sourceStock, ref int rowHandle)
        {
            // The caller's counter is advanced before copying. Only the four stock fields are
            // overwritten; the target row keeps its own FID and its other fields.
            ++rowHandle;
            destStock.FNumber = sourceStock.FNumber;
            destStock.FStockName = sourceStock.FStockName;
            destStock.FStockID = sourceStock.FStockID;
            destStock.FSPID = sourceStock.FSPID;
        }

        // 复制快捷键
        void CopyStockData(GridView gridView, List<BaseStock> stocks, KeyEventArgs e)
        {
            // Modifiers must equal Control exactly, so Ctrl+Shift+C or Ctrl+Shift+V is ignored.
            if (e.Modifiers != Keys.Control)  //Control键 
                return;

            if (e.KeyCode == Keys.V) // 粘贴
            {
                CopyStockData(gridView, stocks);
                return;
            }

            if (e.KeyCode == Keys.C) // 复制
            {
                // The buffer is replaced, not extended. It holds references to the selected row
                // objects, so a later edit to those rows changes what the next paste writes.
                stocks.Clear();
                foreach (int row in gridView.GetSelectedRows())
                {
                    BaseStock stock = gridView.GetRow(row) as BaseStock;
                    if (stock != null)
                        stocks.Add(stock);
                }
            }
        }

        /// <summary>
        /// Gives a label for the current mode. In area mode, tab 0 of xtraTabArea gives one label
        /// and any other tab gives a different one; an unmatched mode gives an empty string.
        /// </summary>
        string TacticsDescription
        {
            get
            {
                switch (_tacticsType)
                {
                    case TacticsType.WebShop:
                        return "网店";
                    case TacticsType.Area:
                        return xtraTabArea.SelectedTabPageIndex == 0 ? "地区" : "分仓仓位";
                    case TacticsType.Goods:
                        return "商品";
                    default:
                        return "";
                }
            }
        }

        /// <summary>
        /// 保存数据
        /// </summary>
        /// <returns></returns>
        bool SaveData()
        {
            try
            {
                // Area mode saves the area rows first. It saves warehouse items only when that
                // succeeds and either checkbox is checked, and then returns the warehouse result.
                // A mode that matches no case falls through and returns true.
                switch (_tacticsType)
                {
                    case TacticsType.Area:
                        {
                            if (SaveArea())
                            {
                                if (chkWarehouse.Checked || chkStock.Checked)
                                    return SaveWarehouse();
                                return true;
                            }
                            return false;
                        }
                    case TacticsType.Goods:
                        return SaveGoods();
                    case TacticsType.WebShop:
                        return SaveWebshop();
                }
            }
            catch (Exception e)
            {
                // Exceptions from validation, data lookups or saving end up here. The user sees
                // the message and the save reports false.
                MessageBox.Show(e.Message, "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }

            return true;
        }

        bool SaveWebshop()
        {
            // Maps each shop key to the 1-based row where it first appeared, so a duplicate
            // message can name both rows.
            Dictionary<string, int> recordNums = new Dictionary<string, int>();
            List<WebShopToStock> stocks = new List<WebShopToStock>();
            for (int rowIndex = 0; rowIndex < viewWebShop.RowCount; ++rowIndex)
            {
                WebShopToStock stock = viewWebShop.GetRow(rowIndex) as WebShopToStock;
                // A row with no stock and no shop counts as blank and is skipped instead of being
                // reported.
                if (stock == null || (stock.FStockID < 1 && string.IsNullOrEmpty(stock.FWebShopID)))
                    continue;

                // The checks run in this order: shop present, stock set, bin required, no
                // duplicate. The first failure selects the row, focuses the column to fix and
                // returns before anything is saved, so a partial save never happens.
                string tacticsData = stock.FWebShopID;
                if (string.IsNullOrEmpty(tacticsData))
                {
                    MessageBox.Show(string.Format("第【{0}】行记录网店为空，请填写！", rowIndex+1), "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    SetGridViewSelectRow(viewWebShop, rowIndex);
                    viewWebShop.FocusedColumn = colWebShopID;
                    return false;
                }

                if (stock.FStockID == 0)
                {
                    MessageBox.Show(string.Format("第【{0}】行记录仓库为空，请填写！", rowIndex + 1), "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    SetGridViewSelectRow(viewWebShop, rowIndex);
                    viewWebShop.FocusedColumn = colWDStorage;
                    return false;
                }

                // Asks the business layer once per row whether the stock uses bin management; if
                // it does, FSPID must be filled.
                if (_tacticsBll.GetIsStockMgr(stock.FStockID) && string.IsNullOrEmpty(stock.FSPID))
                {
                    MessageBox.Show(string.Format("第【{0}】行记录仓库启用了仓位管理，仓位不能为空，请填写！", rowIndex + 1), "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    SetGridViewSelectRow(viewWebShop, rowIndex);
                    viewWebShop.FocusedColumn = colWDStorage;
                    return false;
                }

                if (recordNums.ContainsKey(tacticsData))
                {
                    int index = recordNums[tacticsData];
                    MessageBox.Show(string.Format("第【{0}】行记录和第【{1}】记录网店重复，请重新填写！", rowIndex + 1, index), "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    SetGridViewSelectRow(viewWebShop, rowIndex);
                    viewWebShop.FocusedColumn = colWebShopID;
                    return false;
                }
                else
                    recordNums[tacticsData] = System.Convert.ToInt32(rowIndex + 1);

                stocks.Add(stock);
            }

            // Only the validated, non-blank rows are passed on, in grid order.
            _tacticsBll.SaveSetting(stocks);

            return true;
        }

        /// <summary>
        /// Uses the same validation pattern as the shop save. Here a blank row has both the stock
        /// and the item below 1, and a missing item is reported before a missing stock.
        /// </summary>
        bool SaveGoods()
        {
            Dictionary<string, int> recordNums = new Dictionary<string, int>();
            List<GoodsToStock> stocks = new List<GoodsToStock>();
            for (int rowIndex = 0; rowIndex < viewGoods.RowCount; ++rowIndex)
            {
                GoodsToStock stock = viewGoods.GetRow(rowIndex) as GoodsToStock;
                if (stock == null || (stock.FStockID < 1 && stock.FItemID < 1))
                    continue;

                if (stock.FItemID < 1)
                {
                    MessageBox.Show(string.Format("第【{0}】行记录商品为空，请填写！", rowIndex + 1), "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    SetGridViewSelectRow(viewGoods, rowIndex);
                    viewGoods.FocusedColumn = colTitle;
                    return false;
                }

                if (stock.FStockID == 0)
                {
                    MessageBox.Show(string.Format("第【{0}】行记录仓库为空，请填写！", rowIndex + 1), "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    SetGridViewSelectRow(viewGoods, rowIndex);
                    viewGoods.FocusedColumn = colGoodsStorage;
                    return false;
                }

                if (_tacticsBll.GetIsStockMgr(stock.FStockID) && string.IsNullOrEmpty(stock.FSPID))
                {
                    MessageBox.Show(string.Format("第【{0}】行记录仓库启用了仓位管理，仓位不能为空，请填写！", rowIndex + 1), "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    SetGridViewSelectRow(viewGoods, rowIndex);
                    viewGoods.FocusedColumn = colGoodsStorage;
                    return false;
                }

                // The duplicate check keys on the FGoods string, while the presence check uses
                // FItemID.
                if (recordNums.ContainsKey(stock.FGoods))
                {
                    int index = recordNums[stock.FGoods];
                    MessageBox.Show(string.Format("第【{0}】行记录和第【{1}】记录商品重复，请重新填写！", rowIndex + 1, index), "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    SetGridViewSelectRow(viewGoods, rowIndex);
                    viewGoods.FocusedColumn = colTitle;
                    return false;
                }
                else
                    recordNums[stock.FGoods] = System.Convert.ToInt32(rowIndex + 1);

                stocks.Add(stock);
            }

            _tacticsBll.SaveSetting(stocks);

            return true;
        }

        /// <summary>
        /// Validates area rows like the other saves, then rewrites each row's province, city and
        /// county from the business layer's standard area before saving. With bRefresh false, as
        /// SaveData calls it, the in-memory list and the grid are left as they were.
        /// </summary>
        bool SaveArea(bool bRefresh = false)
        {
            Dictionary<string, int> recordNums = new Dictionary<string, int>();
            List<AreaToStock> stocks = new List<AreaToStock>();
            for (int rowIndex = 0; rowIndex < viewArea.RowCount; ++rowIndex)
            {
                AreaToStock stock = viewArea.GetRow(rowIndex) as AreaToStock;
                if (stock == null)
                    continue;

                string tacticsData = stock.FAddress;
                if (stock.FStockID < 1 && string.IsNullOrEmpty(tacticsData))
                    continue;

                if (string.IsNullOrEmpty(tacticsData))
                {
                    MessageBox.Show(string.Format("第【{0}】行记录地区为空，请填写！", rowIndex + 1), "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    SetGridViewSelectRow(viewArea, rowIndex);
                    viewArea.FocusedColumn = colArea;
                    return false;
                }

                if (stock.FStockID == 0)
                {
                    MessageBox.Show(string.Format("第【{0}】行记录仓库为空，请填写！", rowIndex + 1), "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    SetGridViewSelectRow(viewArea, rowIndex);
                    viewArea.FocusedColumn = colAreaStorage;
                    return false;
                }

                if (_tacticsBll.GetIsStockMgr(stock.FStockID) && string.IsNullOrEmpty(stock.FSPID))
                {
                    MessageBox.Show(string.Format("第【{0}】行记录仓库启用了仓位管理，仓位不能为空，请填写！", rowIndex + 1), "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    SetGridViewSelectRow(viewArea, rowIndex);
                    viewArea.FocusedColumn = colAreaStorage;
                    return false;
                }

                if (recordNums.ContainsKey(tacticsData))
                {
                    int index = recordNums[tacticsData];
                    MessageBox.Show(string.Format("第【{0}】行记录和第【{1}】记录地区重复，请重新填写！", rowIndex + 1, index), "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    SetGridViewSelectRow(viewArea, rowIndex);
                    viewArea.FocusedColumn = colArea;
                    return false;
                }
                else
                    recordNums[tacticsData] = System.Convert.ToInt32(rowIndex + 1);

                #region 修正数据
                // 为防止手动输入错误，将输入修该成标准地区
                string strArea = string.Empty;
                // A row with a picked AreaID is looked up by id; otherwise the typed address text
                // is matched by name.
                if(stock.AreaID > 0)
                    strArea = _tacticsBll.GetFullAreaIDByID(stock.AreaID);
                else
                    strArea = _tacticsBll.GetFullAreaIDByName(tacticsData);
                
                // Example: "P|C|D" sets province P, city C and county D, while "P|C" leaves the
                // county empty. Splitting an empty result yields a single empty part, so the
                // province becomes empty and city and county are cleared.
                string[] areaArr = strArea.Split('|');

                // Always true for a split result. City and county are reset here so that values
                // from an earlier lookup do not linger.
                if (areaArr.Length >= 1)
                {
                    stock.FProvince = areaArr[0];
                    stock.FCity = "";
                    stock.FCounty = "";
                }

                if (areaArr.Length >= 2)
                    stock.FCity = areaArr[1];

                // Only exactly three parts fill the county; four or more parts leave it empty and
                // drop the extras.
                if (areaArr.Length == 3)
                    stock.FCounty = areaArr[2];

                #endregion

                stocks.Add(stock);
            }

            // The mode flag passed with the rows is 1 when chkWarehouse is checked, otherwise 2
            // when chkStock is checked, otherwise 0.
            if (chkWarehouse.Checked)
                _tacticsBll.SaveSetting(stocks, 1);
            else
                _tacticsBll.SaveSetting(stocks, chkStock.Checked ? 2 : 0);

            // On refresh, the list is replaced with only the saved rows, so blank rows disappear
            // from the grid.
            if (bRefresh)
            {
                SetButtonEnabled(stocks.Count > 0, colAreaStorage, colAreaStockPlace);
                _areaSetting.Clear();
                _areaSetting.AddRange(stocks);
                viewArea.RefreshData();
            }
            return true;
        }

        /// <summary>
        /// Collects the warehouse items to save. When chkWarehouse is checked, it takes them from
        /// every entry in _dctWarehouses together with the main stock picked in lookUpMainStock;
        /// otherwise it takes them from _stockItems. Errors are not caught here and reach SaveData
        /// as exceptions, so the method itself always returns true.
        /// </summary>
        bool SaveWarehouse()
        {

            int mainStockId = 0;
            List<WarehouseItem> warehouseSetting = new List<WarehouseItem>();
        
            if (chkWarehouse.Checked)
            {
                object editValue = lookUpMainStock.EditValue;
                // With nothing picked, the main stock id stays 0.
                if (editValue != null)
                    mainStockId = Convert.ToInt32(editValue);

                foreach (WarehouseItems whItems in _dctWarehouses.Values)
                {
                    warehouseSetting.AddRange(whItems.GetStocks(0));
                }
            }
            else
            {
                warehouseSetting.AddRange(_stockItems.GetStocks(0));
            }

            _tacticsBll.SaveWarehouseItems(warehouseSetting, mainStockId, chkStock.Checked);
            return true;
        }

        #region 网店策略

        // 加载数据
        void LoadWebShopStockSetting()
        {
            // Replaces the list contents rather than the list object, then refreshes the grid and
            // focuses the first row if there is one.
            _webShopSetting.Clear();
            List<WebShopToStock> records = _tacticsBll.GetWebShopSetting();
            _webShopSetting.AddRange(records);
            gridWebShop.RefreshDataSource();
            if(records.Count > 0)
                SetGridViewSelectRow(viewWebShop, 0);
        }

        /// <summary>
        /// Applies the same validation order as SaveWebshop but stops with a return instead of a
        /// result. After saving, it resets the list to only the saved rows and confirms with a
        /// message. Exceptions are not caught here.
        /// </summary>
        void SaveWebShopStockSetting()
        {
            Dictionary<string, int> recordNums = new Dictionary<string, int>();
            List<WebShopToStock> stocks = new List<WebShopToStock>();
            for (int rowIndex = 0; rowIndex < viewWebShop.RowCount; ++rowIndex)
            {
                WebShopToStock stock = viewWebShop.GetRow(rowIndex) as WebShopToStock;
                if (stock == null || (stock.FStockID < 1 && string.IsNullOrEmpty(stock.FWebShopID)))
                    continue;

                string tacticsData = stock.FWebShopID;
                if (string.IsNullOrEmpty(tacticsData))
                {
                    MessageBox.Show(string.Format("第【{0}】行记录网店为空，请填写！", rowIndex + 1), "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    SetGridViewSelectRow(viewWebShop, rowIndex);
                    viewWebShop.FocusedColumn = colWebShopID;
                    return;
                }

                if (stock.FStockID == 0)
                {
                    MessageBox.Show(string.Format("第【{0}】行记录仓库为空，请填写！", rowIndex + 1), "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    SetGridViewSelectRow(viewWebShop, rowIndex);
                    viewWebShop.FocusedColumn = colWDStorage;
                    return;
                }

                if (_tacticsBll.GetIsStockMgr(stock.FStockID) && string.IsNullOrEmpty(stock.FSPID))
                {
                    MessageBox.Show(string.Format("第【{0}】行记录仓库启用了仓位管理，仓位不能为空，请填写！", rowIndex + 1), "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    SetGridViewSelectRow(viewWebShop, rowIndex);
                    viewWebShop.FocusedColumn = colWDStorage;
                    return;
                }

                if (recordNums.ContainsKey(tacticsData))
                {
                    int index = recordNums[tacticsData];
                    MessageBox.Show(string.Format("第【{0}】行记录和第【{1}】记录网店重复，请重新填写！", rowIndex + 1, index), "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    SetGridViewSelectRow(viewWebShop, rowIndex);
                    viewWebShop.FocusedColumn = colWebShopID;
                    return;
                }
                else
                    recordNums[tacticsData] = System.Convert.ToInt32(rowIndex + 1);
               
                stocks.Add(stock);
            }

            _tacticsBll.SaveSetting(stocks);

            SetButtonEnabled(stocks.Count > 0, colWDStorage, colWDStockPlace);

            _webShopSetting.Clear();
            _webShopSetting.AddRange(stocks);
            viewWebShop.RefreshData();

            MessageBox.Show("保存成功！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Does nothing when the list is empty or IsCanDelete returns false.
        /// </summary>
        void DeleteWebShopStockSetting()
        {
            if (_webShopSetting.Count == 0 || !IsCanDelete())
                return;
            
            List<int> deleteIds = new List<int>();
            List<WebShopToStock> records = new List<WebShopToStock>();
            int[] rows = viewWebShop.GetSelectedRows();
            // Row objects are gathered before any removal, because removing from the list while
            // walking row handles would shift the handles still to be read.
            foreach (int row in rows)
            {
                WebShopToStock shopStock = viewWebShop.GetRow(row) as WebShopToStock;
                if (shopStock == null)
                    continue;

                // Unsaved rows (FID 0) are only dropped from the list; only stored ids are sent
                // for deletion.
                if (shopStock.FID > 0)
                    deleteIds.Add(shopStock.FID);

                records.Add(shopStock);
            }

            foreach (WebShopToStock record in records)
            {
                _webShopSetting.Remove(record);
            }
            
            if (deleteIds.Count > 0)
                _tacticsBll.DeleteWebShopSetting(deleteIds);

            viewWebShop.RefreshData();

            // When rows remain, focus moves to the first row, so no handle to a removed row stays
            // focused.
            if (_webShopSetting.Count == 0)
                SetButtonEnabled(false, colWDStorage, colWDStockPlace);
            else
                SetGridViewSelectRow(viewWebShop, 0);
        }

        private void lueWDStock_EditValueChanged(object sender, EventArgs e)
        {
            try
            {
                // A failure while reacting to a stock change is shown to the user instead of
                // escaping the event handler.
                StockChanged(viewWebShop, lueWDStock);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void viewWebShop_CustomDrawRowIndicator(object sender, DevExpress.XtraGrid.Views.Grid.RowIndicatorCustomDrawEventArgs e)
        {
            DrawRowIndicator(e);
        }

        private void viewWebShop_RowCellClick(object sender, DevExpress.XtraGrid.Views.Grid.RowCellClickEventArgs e)
        {
            // Only a left double-click continues.
            if (e.Button != MouseButtons.Left || e.Clicks < 2)
                return;

            // In editable mode, double-clicking the shop cell opens frmWebShop over the whole
            // list; the grid re-reads its data source when the dialog returns OK.
            if (e.Column.FieldName == "FWebShopID" && _dctControlArgs[_tacticsType].IsEdit)
            {
                if (_webShopSetting.Count == 0)
                    return;

                frmWebShop frm = new frmWebShop(_webShopSetting);
                if (frm.ShowDialog(this) == DialogResult.OK)
                {
                    gridWebShop.RefreshDataSource();
                }
            }
        }

        private void viewWebShop_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // The web-shop grid has its own copy buffer, so Ctrl+C there does not overwrite
                // the area grid's buffer.
                CopyStockData(viewWebShop, _copyShopSettings, e);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
        private void viewWebShop_CustomRowCellEdit(object sender, CustomRowCellEditEventArgs e)
        {
            try
            {
                // Only the FSPID column gets a per-row editor chosen by BindStockPlace; other
                // columns keep their default editors.
                if (e.Column.FieldName == "FSPID")
                    BindStockPlace(viewWebShop, e);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void viewWebShop_ShowingEditor(object sender, CancelEventArgs e)
        {
            try
            {
                // SetStockPlaceColumnEdit receives the cancel args, so it can stop the editor from
                // opening.
                SetStockPlaceColumnEdit(viewWebShop, e);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        #endregion

        #region 地区策略

        // 加载数据
        void LoadAreaStockSetting()
        {
            // Same load sequence as the web-shop grid, reading the area settings instead.
            _areaSetting.Clear();
            List<AreaToStock> records = _tacticsBll.GetAreaSetting();
            _areaSetting.AddRange(records);
            gridRegion.RefreshDataSource();
            if (records.Count > 0)
                SetGridViewSelectRow(viewArea, 0);
        }

        /// <summary>
        /// Does the same validation and area rewriting as SaveArea with a refresh, then confirms
        /// with a message. It saves the area rows but never the warehouse items that SaveData adds.
        /// </summary>
        void SaveAreaStockSetting()
        {
            Dictionary<string, int> recordNums = new Dictionary<string, int>();
            List<AreaToStock> stocks = new List<AreaToStock>();
            for (int rowIndex = 0; rowIndex < viewArea.RowCount; ++rowIndex)
            {
                AreaToStock stock = viewArea.GetRow(rowIndex) as AreaToStock;
                if (stock == null)
                    continue;

                string tacticsData = stock.FAddress;
                if (stock.FStockID < 1 && string.IsNullOrEmpty(tacticsData))
                    continue;

                if (string.IsNullOrEmpty(tacticsData))
                {
                    MessageBox.Show(string.Format("第【{0}】行记录地区为空，请填写！", rowIndex + 1), "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    SetGridViewSelectRow(viewArea, rowIndex);
                    viewArea.FocusedColumn = colArea;
                    return;
                }

                if (stock.FStockID == 0)
                {
                    MessageBox.Show(string.Format("第【{0}】行记录仓库为空，请填写！", rowIndex + 1), "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    SetGridViewSelectRow(viewArea, rowIndex);
                    viewArea.FocusedColumn = colAreaStorage;
                    return;
                }

                if (_tacticsBll.GetIsStockMgr(stock.FStockID) && string.IsNullOrEmpty(stock.FSPID))
                {
                    MessageBox.Show(string.Format("第【{0}】行记录仓库启用了仓位管理，仓位不能为空，请填写！", rowIndex + 1), "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    SetGridViewSelectRow(viewArea, rowIndex);
                    viewArea.FocusedColumn = colAreaStorage;
                    return;
                }

                if (recordNums.ContainsKey(tacticsData))
                {
                    int index = recordNums[tacticsData];
                    MessageBox.Show(string.Format("第【{0}】行记录和第【{1}】记录地区重复，请重新填写！", rowIndex + 1, index), "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    SetGridViewSelectRow(viewArea, rowIndex);
                    viewArea.FocusedColumn = colArea;
                    return;
                }
                else
                    recordNums[tacticsData] = System.Convert.ToInt32(rowIndex + 1);

                #region 修正数据
                // 为防止手动输入错误，将输入修该成标准地区
                string strArea = string.Empty;
                if (stock.AreaID > 0)
                    strArea = _tacticsBll.GetFullAreaIDByID(stock.AreaID);
                else
                    strArea = _tacticsBll.GetFullAreaIDByName(tacticsData);
                // Splits the looked-up area on '|' as SaveArea does: the first part is the
                // province, the second the city and a third the county.
                string[] areaArr = strArea.Split('|');

                if (areaArr.Length >= 1)
                {
                    stock.FProvince = areaArr[0];
                    stock.FCity = "";
                    stock.FCounty = "";
                }

                if (areaArr.Length >= 2)
                    stock.FCity = areaArr[1];

                if (areaArr.Length == 3)
                    stock.FCounty = areaArr[2];

                #endregion

                stocks.Add(stock);
            }

            // Uses the same mode flag as SaveArea: 1 when chkWarehouse is checked, otherwise 2
            // when chkStock is checked, otherwise 0.
            if (chkWarehouse.Checked)
                _tacticsBll.SaveSetting(stocks, 1);
            else
                _tacticsBll.SaveSetting(stocks, chkStock.Checked ? 2 : 0);

            SetButtonEnabled(stocks.Count > 0, colAreaStorage, colAreaStockPlace);

            _areaSetting.Clear();
            _areaSetting.AddRange(stocks);
            viewArea.RefreshData();

            MessageBox.Show("保存成功！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Follows the same steps as the web-shop delete, and also updates _bChangeArea.
        /// </summary>
        void DeleteAreaStockSetting()
        {
            if (_areaSetting.Count == 0 || !IsCanDelete())
                return;

            List<int> deleteIds = new List<int>();
            List<AreaToStock> records = new List<AreaToStock>();
            int[] rows = viewArea.GetSelectedRows();
            foreach (int row in rows)
            {
                AreaToStock shopStock = viewArea.GetRow(row) as AreaToStock;
                if (shopStock == null)
                    continue;

                if (shopStock.FID > 0)
                    deleteIds.Add(shopStock.FID);

                records.Add(shopStock);
            }

            foreach (AreaToStock record in records)
            {
                _areaSetting.Remove(record);
            }

            if (deleteIds.Count > 0)
                _tacticsBll.DeleteAreaSetting(deleteIds);

            viewArea.RefreshData();

            // The flag is only ever lowered here: if it was set and no area rows remain, it
            // becomes false; it is never raised here.
            if (_bChangeArea)
                _bChangeArea = _areaSetting.Count > 0;    

            if (_areaSetting.Count == 0)
                SetButtonEnabled(false, colAreaStorage, colAreaStockPlace);
            else
                SetGridViewSelectRow(viewArea, 0);
        }

        private void lueAreaStock_EditValueChanged(object sender, EventArgs e)
        {
            try
            {
                StockChanged(viewArea, lueAreaStock);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

    
        #endregion

        private void viewArea_CustomDrawRowIndicator(object sender, DevExpress.XtraGrid.Views.Grid.RowIndicatorCustomDrawEventArgs e)
        {
            DrawRowIndicator(e);
        }

        private void viewArea_RowCellClick(object sender, DevExpress.XtraGrid.Views.Grid.RowCellClickEventArgs e)
        {
            if (e.Button != MouseButtons.Left || e.Clicks < 2)
                return;

            // In editable mode, double-clicking the address cell opens frmArea with the business
            // layer and the full list; the grid re-reads its data source on OK.
            if (e.Column.FieldName == "FAddress" && _dctControlArgs[_tacticsType].IsEdit)
            {
                if (_areaSetting.Count == 0)
                    return;

                frmArea frm = new frmArea(_tacticsBll, _areaSetting);
                if (frm.ShowDialog(this) == DialogResult.OK)
                {
                    gridRegion.RefreshDataSource();
                }
            }
        }

        private void viewArea_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Ctrl+C and Ctrl+V on the area grid use the area buffer only.
                CopyStockData(viewArea, _copyAreaSettings, e);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
    }
}
