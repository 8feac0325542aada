/*
 * Code-behind for a stock-selection settings form with three tactics: web shop, area and goods.
 * Toolbar actions branch on _tacticsType, and the area tactic also branches on which sub-tab of
 * xtraTabArea is showing. On the second area tab a warehouse tree drives per-warehouse item lists.
 * These lists are kept in _dctWarehouses, one WarehouseItems bucket per stock ID, or in the single
 * _stockItems bucket. _warehouseSettings holds the rows the grid currently shows. The flags
 * _syncTypeCheck and _syncStockCheck make handlers return early while code is changing check
 * states itself, so one change does not set off a chain of other handlers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraTab;
using DevExpress.XtraEditors;
using DevExpress.XtraBars;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.Utils;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.ViewInfo;

using Kingdee.SyncStock.VBAdapter;
using Kingdee.SyncStock.Common;
using Kingdee.StockTactics.Properties;

namespace Kingdee.StockTactics
{
    /// <summary>
    /// 高级仓存设置
    /// </summary>
    public partial class frmMain : Form
    {
        #region 仓库方法

        /// <summary>
        /// 获到仓库的所有货品
        /// </summary>
        /// <param name="hashStocks"></param>
        /// <param name="node"></param>
        private void GetWarehouseItems(HashSet<int> hashStocks, TreeListNode node)
        {
            foreach (TreeListNode n in node.Nodes)
            {
                // A parent node is expected to carry a Stock. A parent with any other tag is
                // skipped, and its subtree is not visited.
                if (n.HasChildren)
                {
                    Stock stock = n.Tag as Stock;
                    if (stock != null)
                    {
                        // A detail warehouse is recorded and its child nodes are not walked. A
                        // non-detail warehouse is a grouping, so the walk goes down into it.
                        if (stock.FDetail)
                        {
                            int stockID = stock.FItemID;
                            if (!_dctWarehouses.ContainsKey(stockID))
                            {
                                _dctWarehouses[stockID] = new WarehouseItems();
                            }

                            hashStocks.Add(stockID);
                        }
                        else
                        {
                            GetWarehouseItems(hashStocks, n);
                        }
                    }
                }
                else
                {
                    // A leaf node carries a DataRow, and its FItemID column is taken as the stock
                    // ID. A leaf with any other tag is ignored.
                    DataRow spRow = n.Tag as DataRow;
                    if (spRow != null)
                    {
                        int stockID = Convert.ToInt32(spRow["FItemID"]);
                        if (!_dctWarehouses.ContainsKey(stockID))
                        {
                            _dctWarehouses[stockID] = new WarehouseItems();
                        }

                        hashStocks.Add(stockID);
                    }
                }
            }
        }

        /// <summary>
        /// 保存仓库
        /// </summary>
        /// <returns></returns>
        private bool SaveWarehouseItems()
        {
            // This stays 0 unless location mode is on and the main-stock lookup has a value. For
            // example, an EditValue of 15 gives mainStockID 15.
            int mainStockID = 0;
            List<WarehouseItem> stocks = new List<WarehouseItem>();
            if (chkWarehouse.Checked)
            {
                object editValue = lookUpMainStock.EditValue;
                if (editValue != null)
                {
                    mainStockID = Convert.ToInt32(editValue);
                }

                foreach (WarehouseItems wItems in _dctWarehouses.Values)
                {
                    stocks.AddRange(wItems.GetStocks());
                }
            }
            else
            {
                stocks.AddRange(_stockItems.GetStocks());
            }

            // chkStock.Checked is passed along so the save knows whether the rows are keyed by
            // warehouse or by storage location.
            _tacticsBll.SaveWarehouseItems(stocks, mainStockID, chkStock.Checked);

            //再次加载仓库数据，避免没有保存设置的仓位数据被清空了
            LoadWarehouseItems(true);

            MessageBox.Show(@"保存成功！", @"系统提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return true;
        }

        /// <summary>
        /// Removes the selected grid rows from the shown list and from their bucket. Only rows that
        /// already have a positive FID are deleted in the database. It returns false, and does
        /// nothing, when the focused tree node is not a leaf, when the grid is empty, or when
        /// IsCanDelete refuses. btnDelete_ItemClick uses that false result to skip the log entry.
        /// </summary>
        private bool DeleteWarehouseItems()
        {
            TreeListNode focusedNode = treeWarehouse.FocusedNode;
            if (focusedNode == null || focusedNode.HasChildren)
            {
                return false;
            }

            if (_warehouseSettings.Count == 0)
            {
                return false;
            }
            
            if (!IsCanDelete())
            {
                return false;
            }

            // ids collects only persisted rows. Selected rows with FID 12, 0 and 7 give ids [12,
            // 7], yet all three rows are removed locally.
            List<int> ids = new List<int>();
            List<WarehouseItem> rowDatas = new List<WarehouseItem>();
            int[] selectHandls = viewWarehouse.GetSelectedRows();
            foreach (int handle in selectHandls)
            {
                WarehouseItem rowData = viewWarehouse.GetRow(handle) as WarehouseItem;
                if (rowData != null)
                {
                    if (rowData.FID > 0)
                    {
                        ids.Add(rowData.FID);
                    }
                    rowDatas.Add(rowData);
                }
            }

            bool bByStock = chkStock.Checked;
            // Each row is taken out of the grid's list first. It is then taken out of the bucket
            // that AddWarehouseItems put it in: keyed by stock ID in _stockItems in warehouse
            // mode, or by the location ID parsed from FSPID inside that warehouse's bucket
            // otherwise.
            foreach (WarehouseItem rowData in rowDatas)
            {
                _warehouseSettings.Remove(rowData);

                int stockID = rowData.FStockID;
                if (bByStock)
                {
                    _stockItems.Remove(stockID, rowData);
                }
                else
                {
                    if (_dctWarehouses.ContainsKey(stockID))
                    {
                        int id = Convert.ToInt32(rowData.FSPID);
                        _dctWarehouses[stockID].Remove(id, rowData);
                    }
                }
            }

            if (ids.Count > 0)
            {
                _tacticsBll.DeleteWarehouseItems(ids);
            }

            viewWarehouse.RefreshData();

            // After the delete, the first remaining row is selected so the grid keeps a focused
            // row.
            if (_warehouseSettings.Count > 0)
            {
                SetGridViewSelectRow(viewWarehouse, 0);
            }

            bool bHasItem = _warehouseSettings.Count > 0;
            // Save stays enabled while any bucket still holds unsaved rows or the main stock was
            // changed. Otherwise deleting the last new row would also turn Save off.
            bool bSave = _dctWarehouses.Any(p => p.Value.HasNew()) || _stockItems.HasNew() || _bChangeStock;
            SetWarehouseEnabled(true, bHasItem, bSave, bSave);

            return true;
        }

        /// <summary>
        /// 新增仓航设置
        /// </summary>
        private void AddWarehouseItems()
        {
            TreeListNode focusedNode = treeWarehouse.FocusedNode;
            if (focusedNode == null || focusedNode.HasChildren)
            {
                return;
            }

            int stockID = 0, SPID = 0;
            string strSPID = null, strSPName = null, strSPNumber = null;
            bool bByStock = chkStock.Checked;
            Stock stock = null;
            WarehouseItems items = null;

            //勾选了分仓显示的情况
            if (chkWarehouse.Checked)
            {
                // In location mode the leaf's parent node must hold the Stock, and the leaf itself
                // must hold the location row with its FSPID, FName and FNumber columns.
                stock = focusedNode.ParentNode.Tag as Stock;
                if (stock == null)
                {
                    return;
                }

                DataRow drSP = focusedNode.Tag as DataRow;
                if (drSP == null)
                {
                    return;
                }

                stockID = stock.FItemID;
                SPID = Convert.ToInt32(drSP["FSPID"]);
                strSPID = SPID.ToString();
                strSPName = Convert.ToString(drSP["FName"]);
                strSPNumber = Convert.ToString(drSP["FNumber"]);

                // If GetWarehouseItems never created a bucket for this warehouse, nothing is
                // added.
                if (!_dctWarehouses.ContainsKey(stockID))
                {
                    return;
                }

                // When neither check box is ticked, SPID stays 0. That makes id 0, so every row
                // lands under key 0 of _stockItems.
                items = _dctWarehouses[stockID];
            }
            else//未勾选了分仓显示的情况
            {
                stock = focusedNode.Tag as Stock;
                if (stock == null)
                {
                    return;
                }

                stockID = stock.FItemID;
                items = _stockItems;
            }

            //本次选择的ID(或者码位ID)
            int id = bByStock ? stockID : SPID;

            //添加码位时，选择已存在的货品需要屏蔽
            IEnumerable<int> selectedItemsID = items.GetStocks().Select(p => p.FItemID);
            // In warehouse mode the lookup gets null in place of the list of item IDs already in
            // the bucket. In location mode it gets those IDs, with duplicates removed by Distinct.
            List<Item> itemResults = _kdEBCGLView.ItemLookUpBase(_propsString, bByStock ? null : selectedItemsID.Distinct().ToList());
            // An empty result returns before the grid list is cleared, so the current rows stay on
            // screen.
            if (itemResults.Count == 0)
            {
                return;
            }

            // The grid shows only one key's rows at a time. The list is cleared and then refilled
            // from the bucket, which includes earlier rows under the same key.
            _warehouseSettings.Clear();

            foreach (Item itemResult in itemResults)
            {
                WarehouseItem rowData = new WarehouseItem();
                rowData.FID = 0;
                rowData.FItemID = itemResult.FItemID;
                rowData.FItemName = itemResult.FName;
                rowData.FItemNumber = itemResult.FNumber;
                rowData.FModel = itemResult.FModel;
                rowData.FNumber = stock.FNumber;
                rowData.FSPID = strSPID;
                rowData.FSPName = strSPName;
                rowData.FSPNumber = strSPNumber;
                rowData.FStockID = stockID;
                rowData.FStockName = stock.FName;
                rowData.SPID = SPID;
                rowData.FIsByStock = bByStock;

                items.Add(id, rowData);
            }

            _warehouseSettings.AddRange(items.GetStocks(id));

            gridWarehouse.RefreshDataSource();

            if (_warehouseSettings.Count > 0)
            {
                // Focus goes to the last row, which is where the rows just added sit.
                SetGridViewSelectRow(viewWarehouse, _warehouseSettings.Count - 1);
            }

            bool bHasItem = _warehouseSettings.Count > 0;
            SetWarehouseEnabled(true, bHasItem, bHasItem, bHasItem);
        }

        /// <summary>
        /// 设置工具栏按钮状态
        /// </summary>
        /// <param name="bAdd">新增</param>
        /// <param name="bDelete">删除</param>
        /// <param name="bSave">保存</param>
        /// <param name="bCancel">取消</param>
        private void SetWarehouseEnabled(bool bAdd, bool bDelete, bool bSave, bool bCancel)
        {
            btnAdd.Enabled = bAdd;
            btnDelete.Enabled = bDelete;
            btnSave.Enabled = bSave;
            btnCancel.Enabled = bCancel;
        }

        #endregion 仓库方法

        #region 界面事件

        /// <summary>
        /// When the user switches between the area rules tab (index 0) and the warehouse tab, this
        /// toggles the Edit button. On the warehouse tab it also builds the tree and loads its
        /// rows, but only while _isFillTreeNode is false. The check-box handlers set that flag to
        /// false when the mode differs from the last one. For example, with _lastWareType at 1,
        /// ticking chkStock gives (1 == 2), which is false, so the next visit rebuilds the tree.
        /// </summary>
        private void xtraTabArea_SelectedPageChanged(object sender, TabPageChangedEventArgs e)
        {
            //是否已经切换同步方式
            if (_syncTypeCheck)
            {
                return;
            }

            try
            {
                splashMain.ShowWaitForm();
                splashMain.SetWaitFormCaption(@"正在加载数据，请稍候......");

                if (xtraTabArea.SelectedTabPageIndex == 0) //暂存区
                {
                    btnEdit.Visibility = BarItemVisibility.Always;
                    SetButtonEnabled();
                }
                else
                {
                    btnEdit.Visibility = BarItemVisibility.Never;

                    if (!_isFillTreeNode)
                    {
                        FillStockTree();
                        LoadWarehouseItems(true);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, @"系统提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            finally
            {
                // The wait form is closed only if it is visible, because an exception can happen
                // before ShowWaitForm finishes.
                if (splashMain.IsSplashFormVisible)
                {
                    splashMain.CloseWaitForm();
                }
            }
        }

        /// <summary>
        /// Every change of focused tree node reloads the grid for that node by calling
        /// LoadWarehouseItems(false). Saving and the first tab visit call LoadWarehouseItems(true)
        /// instead.
        /// </summary>
        private void treeWarehouse_AfterFocusNode(object sender, NodeEventArgs e)
        {
            //是否已经切换同步方式
            if (_syncTypeCheck)
            {
                return;
            }

            try
            {
                splashMain.ShowWaitForm();
                splashMain.SetWaitFormCaption(@"正在加载数据，请稍候......");

                LoadWarehouseItems(false);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, @"系统提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            finally
            {
                if (splashMain.IsSplashFormVisible)
                {
                    splashMain.CloseWaitForm();
                }
            }
        }

        /// <summary>
        /// While focus is elsewhere the tree's focused node would not look selected, so its
        /// background is painted by hand. This keeps the chosen warehouse visible.
        /// </summary>
        private void treeWarehouse_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e)
        {
            if (!treeWarehouse.Focused && e.Node.Id == treeWarehouse.FocusedNode.Id)
            {
                Utility.SetTreeNodeBackground(treeWarehouse, e);
            }
        }

        private void viewWarehouse_CustomDrawRowIndicator(object sender, RowIndicatorCustomDrawEventArgs e)
        {
            DrawRowIndicator(e);
        }

        /// <summary>
        /// 货品查询
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnQuery_Click(object sender, EventArgs e)
        {
            try
            {
                splashMain.ShowWaitForm();
                splashMain.SetWaitFormCaption(@"正在加载数据，请稍候......");

                QueryWarehouseItems();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, @"系统提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            finally
            {
                if (splashMain.IsSplashFormVisible)
                {
                    splashMain.CloseWaitForm();
                }
            }
        }

        /// <summary>
        /// “分仓显示”勾选状态发送更改
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChkWarehouse_CheckedChanged(object sender, EventArgs e)
        {
            //是否已经切换同步方式或切换“按仓库设置”
            if (_syncTypeCheck || _syncStockCheck)
            {
                return;
            }

            if (chkWarehouse.Checked)
            {
                // Records whether the previous mode was also location mode (type 1). If it was
                // not, the tree must be rebuilt on the next visit to the warehouse tab.
                _isFillTreeNode = (_lastWareType == 1);
                _lastWareType = 1;

                // _syncStockCheck is raised around the assignment, so ChkStock_CheckedChanged
                // returns at once when it fires. The two boxes exclude each other, but both can be
                // off.
                _syncStockCheck = true;
                chkStock.Checked = false;
                _syncStockCheck = false;

                //列表的相关设置
                colSPSPNumber.Visible = true;
                colSPSPName.Visible = true;

                //工具栏相关的设置
                lblMainStock.Visible = true;
                lookUpMainStock.Visible = true;

                // The query controls are placed left to right: 15 pixels after the main-stock
                // lookup, then 6-pixel gaps between each label, editor and button.
                lblFields.Left = lookUpMainStock.Left + lookUpMainStock.Width + 15;
                lookUpFields.Left = lblFields.Left + lblFields.Width + 6;
                txtValue.Left = lookUpFields.Left + lookUpFields.Width + 6;
                btnQuery.Left = txtValue.Left + txtValue.Width + 6;

                tabPageWarehouse.Text = @"分仓仓位设置";
                xtraTabArea.ShowTabHeader = DefaultBoolean.True;
            }
            else
            {
                xtraTabArea.ShowTabHeader = DefaultBoolean.False;
            }

            _dctControlArgs[_tacticsType].SaveEnabled = true;
            SetButtonEnabled();

            xtraTabArea.SelectedTabPageIndex = 0;
        }

        /// <summary>
        /// “按仓库设置”勾选状态发生更改
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChkStock_CheckedChanged(object sender, EventArgs e)
        {
            //是否已经切换同步方式或切换“仓库分仓”
            if (_syncTypeCheck || _syncStockCheck)
            {
                return;
            }

            if (chkStock.Checked)
            {
                _isFillTreeNode = (_lastWareType == 2);
                _lastWareType = 2;

                _syncStockCheck = true;
                chkWarehouse.Checked = false;
                _syncStockCheck = false;
                
                //列表的相关设置
                colSPSPNumber.Visible = false;
                colSPSPName.Visible = false;

                //工具栏相关的设置
                lblMainStock.Visible = false;
                lookUpMainStock.Visible = false;

                lblFields.Left = lblMainStock.Left;
                lookUpFields.Left = lblFields.Left + lblFields.Width + 6;
                txtValue.Left = lookUpFields.Left + lookUpFields.Width + 6;
                btnQuery.Left = txtValue.Left + txtValue.Width + 6;

                tabPageWarehouse.Text = @"分仓仓库设置";
                xtraTabArea.ShowTabHeader = DefaultBoolean.True;
            }
            else
            {
                xtraTabArea.ShowTabHeader = DefaultBoolean.False;
            }

            _dctControlArgs[_tacticsType].SaveEnabled = true;
            SetButtonEnabled();

            xtraTabArea.SelectedTabPageIndex = 0;
        }

        /// <summary>
        /// _bChangeStock keeps Save enabled in DeleteWarehouseItems even when no bucket has new
        /// rows.
        /// </summary>
        private void lookUpMainStock_EditValueChanged(object sender, EventArgs e)
        {
            _bChangeStock = true;
            btnSave.Enabled = true;
            btnCancel.Enabled = true;
        }

        /// <summary>
        /// Tree tooltips use the stock column's display text. For parent nodes tagged with a Stock
        /// they use its FFullName instead, so a warehouse's full name appears on hover.
        /// </summary>
        private void ToolTipController_GetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
        {
            CustomNodeTooltip(e, delegate(TreeListNode node)
            {
                string displayText = node.GetDisplayText(treeColStock); //仓库列的显示内容
                if (node.HasChildren)
                {
                    Stock stock = node.Tag as Stock;
                    if (stock != null)
                    {
                        displayText = stock.FFullName; //显示完整名称
                    }
                }

                return displayText;
            });
        }

        /// <summary>
        /// 自定义TreeList的节点鼠标移动上去的提示信息
        /// </summary>
        /// <param name="e"></param>
        /// <param name="builderNodeTooltipHandler">返回鼠标位置节点所要显示的提示信息</param>
        private void CustomNodeTooltip(ToolTipControllerGetActiveObjectInfoEventArgs e, Func<TreeListNode, string> builderNodeTooltipHandler)
        {
            if (e.SelectedControl is TreeList)
            {
                TreeList tree = (TreeList)e.SelectedControl;
                TreeListHitInfo info = tree.CalcHitInfo(e.ControlMousePosition);
                if (info.HitInfoType == DevExpress.XtraTreeList.HitInfoType.Cell)
                {
                    TreeListViewInfo ti = tree.ViewInfo as TreeListViewInfo;

                    RowInfo ri = ti.GetRowInfoByPoint(e.ControlMousePosition);
                    // Cells is indexed by the column's visible index, which is the position of the
                    // cell within the row under the mouse.
                    CellInfo ci = ri.Cells[info.Column.VisibleIndex] as CellInfo; //当前鼠标移入的单元格
                    EditHitInfo chi = ci.EditorViewInfo.CalcHitInfo(e.ControlMousePosition); //获取当前鼠标的位置相对于控件的位置
                    if (chi.HitTest == EditHitTest.EditValue) //当前鼠标位置在为编辑的位置上
                    {
                        //自定义提示信息
                        string tooltip = builderNodeTooltipHandler(info.Node);
                        e.Info = new ToolTipControlInfo(ci, tooltip);
                    }
                }
            }
        }
        #endregion

        #region 设置界面方法

        /// <summary>
        /// 选择库位
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void repStockPlace_EditValueChanged(object sender, EventArgs e)
        {
            GridView gridView = null;
            switch (_tacticsType)
            {
                case TacticsType.Area:
                    gridView = viewArea;
                    break;

                case TacticsType.Goods:
                    gridView = viewGoods;
                    break;

                case TacticsType.WebShop:
                    gridView = viewWebShop;
                    break;
            }

            if (gridView == null)
            {
                return;
            }

            BaseEdit be = gridView.ActiveEditor;
            // A cleared editor (null EditValue) leaves the row's FSPID as it is.
            if (be.EditValue == null)
            {
                return;
            }

            if (gridView.FocusedColumn.FieldName == "FSPID")
            {
                BaseStock row = gridView.GetRow(gridView.FocusedRowHandle) as BaseStock;
                if (row == null)
                {
                    return;
                }

                row.FSPID = be.EditValue.ToString();
            }
        }
        #endregion

        #region 窗体事件

        /// <summary>
        /// 窗体加载时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void frmMain_Load(object sender, EventArgs e)
        {
            try
            {
                splashMain.ShowWaitForm();
                splashMain.SetWaitFormCaption(@"正在加载数据，请稍候......");

                _licenseManager.GetTerminalIP();
                _kdEBCGLView.Writelog(_propsString, "EC00022", 5, @"进入智能选仓设置", _machineName, _ip);

                //加载数据
                LoadDatas();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, @"系统提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            finally
            {
                if (splashMain.IsSplashFormVisible)
                {
                    splashMain.CloseWaitForm();
                }
            }
        }

        private void frmMain_KeyDown(object sender, KeyEventArgs e)
        {
            // Only F1 is handled. The key value and a fixed help ID are passed to the help call.
            if (e.KeyCode != Keys.F1)
            {
                return;
            }

            try
            {
                _kdEBCGLView.ShowHELP(e.KeyValue, 3110109);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, @"系统提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // The user is prompted only when Save is enabled or the area grid is in add or
                // edit mode. Yes closes only if SaveData returns true, No closes without saving,
                // and Cancel keeps the form open.
                if (btnSave.Enabled || _bChangeArea)
                {
                    string message = string.Empty;
                    switch (_tacticsType)
                    {
                        case TacticsType.WebShop:
                            message = @"是否按网店设置保存？";
                            break;

                        case TacticsType.Area:
                            message = @"是否按地区设置保存？";
                            break;

                        case TacticsType.Goods:
                            message = @"是否按商品设置保存？";
                            break;

                        default:
                            e.Cancel = false;
                            return;
                    }

                    DialogResult dr = MessageBox.Show(message, @"系统提示", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                    switch (dr)
                    {
                        case DialogResult.Yes:
                            e.Cancel = !SaveData();
                            break;

                        case DialogResult.Cancel:
                            e.Cancel = true;
                            break;
                    }
                }

                // The exit log and the license release run only when the close goes ahead, so a
                // cancelled close keeps the license.
                if (!e.Cancel)
                {
                    _kdEBCGLView.Writelog(_propsString, "EC00022", 5, @"退出智能选仓设置", _machineName, _ip);
                    _licenseManager.ReleaseLicense(@"wd");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, @"系统提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }

            // This sits outside the try, so a wait form left open by SaveData is closed even after
            // an exception.
            if (splashMain.IsSplashFormVisible)
            {
                splashMain.CloseWaitForm();
            }
        }

        /// <summary>
        /// 切换到按网店设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radioWebShop_CheckedChanged(object sender, EventArgs e)
        {
            if (radioWebShop.Checked)
            {
                _bChangeArea = false;
                btnEdit.Visibility = BarItemVisibility.Always;

                _tacticsType = TacticsType.WebShop;

                _dctControlArgs[_tacticsType].SaveEnabled = true;
                SetButtonEnabled();

                tabMain.SelectedTabPageIndex = 0;
            }
        }

        /// <summary>
        /// 切换到按地区设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radioRegion_CheckedChanged(object sender, EventArgs e)
        {
            //是否已经切换同步方式
            if (_syncTypeCheck)
            {
                return;
            }

            if (radioRegion.Checked)
            {
                _bChangeArea = false;

                // On the area page, Edit is offered only on the rules tab.
                // xtraTabArea_SelectedPageChanged applies the same rule.
                btnEdit.Visibility = xtraTabArea.SelectedTabPageIndex == 0 ? BarItemVisibility.Always : BarItemVisibility.Never;

                _tacticsType = TacticsType.Area;

                _dctControlArgs[_tacticsType].SaveEnabled = true;
                SetButtonEnabled();

                tabMain.SelectedTabPageIndex = 1;
            }
        }

        /// <summary>
        /// 切换到按商品设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radioGoods_CheckedChanged(object sender, EventArgs e)
        {
            //是否已经切换同步方式
            if (_syncTypeCheck)
            {
                return;
            }

            if (radioGoods.Checked)
            {
                _bChangeArea = false;

                btnEdit.Visibility = BarItemVisibility.Always;

                _tacticsType = TacticsType.Goods;

                _dctControlArgs[_tacticsType].SaveEnabled = true;
                SetButtonEnabled();

                tabMain.SelectedTabPageIndex = 2;
            }
        }

        #endregion 窗体事件

        #region 界面工具栏事件

        /// <summary>
        /// 打印
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnPrint_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                // Each toolbar action checks its own access right with fixed arguments. On refusal
                // it returns before doing anything or writing a log.
                if (!_kdEBCGLView.CheckAccess(_propsString, 5112, 22, 32768))
                {
                    MessageBox.Show(@"对不起，您没有相应的权限！", @"系统提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return; //没有打印的权限
                }

                switch (_tacticsType)
                {
                    case TacticsType.WebShop:
                        gridWebShop.PrintDialog();
                        break;

                    case TacticsType.Area:
                        // For the area tactic, the grid that is printed or exported is the one on
                        // the visible sub-tab: the area rules or the warehouse items.
                        if (xtraTabArea.SelectedTabPageIndex == 0)
                        {
                            gridRegion.PrintDialog();
                        }
                        else
                        {
                            gridWarehouse.PrintDialog();
                        }
                        break;

                    case TacticsType.Goods:
                        gridGoods.PrintDialog();
                        break;
                }

                _kdEBCGLView.Writelog(_propsString, "EC00022", 5, string.Format("打印按{0}设置", TacticsDescription), _machineName, _ip);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, @"系统提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// 引出EXCEL
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnExport_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                if (!_kdEBCGLView.CheckAccess(_propsString, 5112, 22, 4))
                {
                    MessageBox.Show(@"对不起，您没有相应的权限！", @"系统提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return; //没有导出的权限
                }

                SaveFileDialog saveFile = new SaveFileDialog();
                saveFile.Filter = @"Excel文件(*.xlsx)|*.xlsx";
                // The grid is exported and the log is written only when the user confirms a file
                // name.
                if (saveFile.ShowDialog() == DialogResult.OK)
                {
                    string filePath = saveFile.FileName;
                    switch (_tacticsType)
                    {
                        case TacticsType.WebShop:
                            gridWebShop.ExportToXlsx(filePath);
                            break;

                        case TacticsType.Area:
                            if (xtraTabArea.SelectedTabPageIndex == 0)
                            {
                                gridRegion.ExportToXlsx(filePath);
                            }
                            else
                            {
                                gridWarehouse.ExportToXlsx(filePath);
                            }
                            break;

                        case TacticsType.Goods:
                            gridGoods.ExportToXlsx(filePath);
                            break;
                    }

                    _kdEBCGLView.Writelog(_propsString, "EC00022", 5, string.Format("引出按{0}设置", TacticsDescription), _machineName, _ip);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, @"系统提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// 退出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnExit_ItemClick(object sender, ItemClickEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 新增
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAdd_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                if (!_kdEBCGLView.CheckAccess(_propsString, 5112, 22, 131072))
                {
                    MessageBox.Show(@"对不起，您没有相应的权限！", @"系统提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return; //没有新增的权限
                }

                bool bSetColSPNumsEdit = true; //标识是否需要设置列列表的编辑状态
                switch (_tacticsType)
                {
                    case TacticsType.WebShop:
                        colWDStorage.OptionsColumn.AllowEdit = true;
                        colWDStockPlace.OptionsColumn.AllowEdit = true;
                        _webShopSetting.Add(new WebShopToStock() { FID = -1 });
                        // The new row is selected before RefreshDataSource runs, using the list
                        // count after the Add.
                        SetGridViewSelectRow(viewWebShop, _webShopSetting.Count - 1);

                        gridWebShop.RefreshDataSource();
                        break;

                    case TacticsType.Area:
                        if (xtraTabArea.SelectedTabPageIndex == 0)
                        {
                            _bChangeArea = true;

                            colAreaStorage.OptionsColumn.AllowEdit = true;
                            colAreaStockPlace.OptionsColumn.AllowEdit = true;
                            _areaSetting.Add(new AreaToStock() { FID = -1 });
                            SetGridViewSelectRow(viewArea, _areaSetting.Count - 1);

                            gridRegion.RefreshDataSource();
                        }
                        else
                        {
                            AddWarehouseItems();
                            bSetColSPNumsEdit = false;
                        }
                        break;

                    case TacticsType.Goods:
                        colGoodsStorage.OptionsColumn.AllowEdit = true;
                        colGoodsStockPlace.OptionsColumn.AllowEdit = true;
                        _goodsSetting.Add(new GoodsToStock() { FID = -1 });
                        SetGridViewSelectRow(viewGoods, _goodsSetting.Count - 1);

                        gridGoods.RefreshDataSource();
                        break;

                    default:
                        return;
                }

                // Add keeps AddEnabled true so several rows can be added in a row. Edit turns it
                // off.
                if (bSetColSPNumsEdit)
                {
                    _dctControlArgs[_tacticsType].AddEnabled = true;
                    _dctControlArgs[_tacticsType].SaveEnabled = true;
                    _dctControlArgs[_tacticsType].DeleteEnabled = true;
                    _dctControlArgs[_tacticsType].EditEnabled = false;
                    _dctControlArgs[_tacticsType].IsEdit = true;
                    SetButtonEnabled();
                }

                _kdEBCGLView.Writelog(_propsString, "EC00022", 5, string.Format("新增按{0}设置", TacticsDescription), _machineName, _ip);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, @"系统提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnEdit_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                if (!_kdEBCGLView.CheckAccess(_propsString, 5112, 22, 4194304))
                {
                    MessageBox.Show(@"对不起，您没有相应的权限！", @"系统提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return; //没有修改的权限
                }

                //如果行数为0，不允许修改
                switch (_tacticsType)
                {
                    case TacticsType.WebShop:
                        if (_webShopSetting.Count == 0)
                        {
                            return;
                        }
                        colWDStorage.OptionsColumn.AllowEdit = true;
                        colWDStockPlace.OptionsColumn.AllowEdit = true;
                        break;

                    case TacticsType.Area:
                        if (_areaSetting.Count == 0)
                        {
                            return;
                        }
                        // _bChangeArea marks the area grid as being edited, so closing the form
                        // will prompt to save even if Save is disabled.
                        _bChangeArea = true;
                        colAreaStorage.OptionsColumn.AllowEdit = true;
                        colAreaStockPlace.OptionsColumn.AllowEdit = true;
                        break;

                    case TacticsType.Goods:
                        if (_goodsSetting.Count == 0)
                        {
                            return;
                        }
                        colGoodsStorage.OptionsColumn.AllowEdit = true;
                        colGoodsStockPlace.OptionsColumn.AllowEdit = true;
                        break;

                    default:
                        return;
                }
                _dctControlArgs[_tacticsType].AddEnabled = false;
                _dctControlArgs[_tacticsType].SaveEnabled = true;
                _dctControlArgs[_tacticsType].DeleteEnabled = true;
                _dctControlArgs[_tacticsType].EditEnabled = false;
                _dctControlArgs[_tacticsType].IsEdit = true;
                SetButtonEnabled();

                _kdEBCGLView.Writelog(_propsString, "EC00022", 5, string.Format("修改按{0}设置", TacticsDescription), _machineName, _ip);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, @"系统提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDelete_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                if (!_kdEBCGLView.CheckAccess(_propsString, 5112, 22, 65536))
                {
                    MessageBox.Show(@"对不起，您没有相应的权限！", @"系统提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return; //没有删除的权限
                }

                //删除行
                switch (_tacticsType)
                {
                    case TacticsType.WebShop:
                        DeleteWebShopStockSetting();
                        break;

                    case TacticsType.Area:
                        if (xtraTabArea.SelectedTabPageIndex == 0)
                        {
                            DeleteAreaStockSetting();
                        }
                        else
                        {
                            if (!DeleteWarehouseItems())
                            {
                                return;
                            }
                        }
                        break;

                    case TacticsType.Goods:
                        DeleteGoodsStockSetting();
                        break;

                    default:
                        return;
                }

                _kdEBCGLView.Writelog(_propsString, "EC00022", 5, string.Format("删除按{0}设置", TacticsDescription), _machineName, _ip);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, @"系统提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        #endregion 界面工具栏事件
    }
}
