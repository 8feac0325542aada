/*
 * Save and Cancel toolbar handlers for the stock-tactics main form. Both dispatch on _tacticsType,
 * and for the Area tactic also on the selected xtraTabArea tab, to the matching save or reload
 * routine. Save then writes a log entry. Any exception from either handler is shown in a message
 * box rather than propagated.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraBars;

namespace Kingdee.StockTactics
{
    public partial class frmMain : Form
    {
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSave_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                switch (_tacticsType)
                {
                    case TacticsType.WebShop:
                        SaveWebShopStockSetting();
                        break;

                    case TacticsType.Area:
                        // Tab 0 holds the area settings; any other tab saves the warehouse items
                        // instead.
                        if (xtraTabArea.SelectedTabPageIndex == 0)
                        {
                            SaveAreaStockSetting();
                        }
                        else
                        {
                            SaveWarehouseItems();
                        }
                        break;

                    case TacticsType.Goods:
                        SaveGoodsStockSetting();
                        break;

                    default:
                        // An unrecognised tactic type returns before the flag reset and before any
                        // log entry is written.
                        return;
                }

                //保存成功后保存按钮不可用
                if (!btnSave.Enabled)
                {
                    // _bChangeArea is cleared only if btnSave is disabled after the save call. If
                    // the button is still enabled, the flag stays as it was.
                    _bChangeArea = false;
                }

                // Reached only when the save call returned without throwing. The log text names
                // the current tactic through TacticsDescription.
                _kdEBCGLView.Writelog(_propsString, "EC00022", 5, string.Format("保存按{0}设置", TacticsDescription), _machineName, _ip);
            }
            catch (Exception ex)
            {
                // Failures in saving or in logging both land here, so a logging failure after a
                // completed save still shows an error.
                MessageBox.Show(ex.Message, @"系统提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// 取消：重新加载当前策略已保存的设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                // Cancel has no default case, so an unrecognised tactic type does nothing.
                switch (_tacticsType)
                {
                    case TacticsType.WebShop:
                        LoadWebShopStockSetting();
                        // After reloading, SetButtonEnabled gets whether the reloaded list has any
                        // rows, together with this tactic's storage and stock-place columns.
                        SetButtonEnabled(_webShopSetting.Count > 0, colWDStorage, colWDStockPlace);
                        break;

                    case TacticsType.Area:
                        if (xtraTabArea.SelectedTabPageIndex == 0)
                        {
                            // The area-change flag is reset before reloading the area settings.
                            _bChangeArea = false;
                            LoadAreaStockSetting();
                            SetButtonEnabled(_areaSetting.Count > 0, colAreaStorage, colAreaStockPlace);
                        }
                        else
                        {
                            // The warehouse-items tab reloads with true rather than sharing the
                            // area reload path.
                            LoadWarehouseItems(true);
                        }
                        break;

                    case TacticsType.Goods:
                        LoadGoodsStockSetting();
                        SetButtonEnabled(_goodsSetting.Count > 0, colGoodsStorage, colGoodsStockPlace);
                        break;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, @"系统提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }
    }
}
