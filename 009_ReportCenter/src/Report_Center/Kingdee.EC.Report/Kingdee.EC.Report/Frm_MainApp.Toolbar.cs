/*
 * Toolbar handlers for the main report grid. Modify unlocks three columns, Save writes the
 * selected rows and locks them again, Balance reconciles or reverses them, and the combo update
 * applies a difference-handling choice. blbiSave.Enabled acts as the edit-mode flag that the other
 * actions and form closing test. Save and Balance collect rows through getSelected, which returns
 * only changed rows with Fstatus=1, and afterwards reload the grid with Init2Grid.
 */
using System;
using System.Data;
using System.Windows.Forms;

using DevExpress.XtraEditors;

namespace Kingdee.EC.Report
{
    public partial class Frm_MainApp
    {
        //修改：选中行的物流公司重量、金额、备注可编辑
        private void blbiModify_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // A new edit is refused while one is still open.
            if (blbiSave.Enabled)
            {
                XtraMessageBox.Show("当前界面处于修改状态,请先保存修改后再试！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            if (getSelected() == null)
            {
                XtraMessageBox.Show("请先选中一行或多行,再操作！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            gridColumn11.OptionsColumn.AllowEdit = true;
            gridColumn9.OptionsColumn.AllowEdit = true;
            gridColumn17.OptionsColumn.AllowEdit = true;
            // Swapping the two buttons enters edit mode; the other handlers check
            // blbiSave.Enabled.
            blbiModify.Enabled = false;
            blbiSave.Enabled = true;
        }

        //保存：新增或更新选中行的物流费用
        private void blbiSave_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            DataTable t = getSelected();
            // With nothing selected the write is skipped, but the columns are still locked and the
            // buttons reset below.
            if (t != null)
            {
                ExcelData ExcelA = new ExcelData();
                // The rows go through the temp table with the combined strModify and strData text;
                // the progress callback does nothing.
                ExcelA.SqlCopySave(t, strTemptable, strModify + strData, strTableName, ac => { });
                updateMyGridView(CommandStatus.Modified, 0, string.Empty);
            }
            gridColumn11.OptionsColumn.AllowEdit = false;
            gridColumn9.OptionsColumn.AllowEdit = false;
            gridColumn17.OptionsColumn.AllowEdit = false;
            blbiSave.Enabled = false;
            blbiModify.Enabled = true;
            XtraMessageBox.Show(" 保存成功！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.None);
            Init2Grid();
        }

        //对账：未对账的选中行对账，已对账的选中行反对账
        private void blbiBalance_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (blbiSave.Enabled)
            {
                XtraMessageBox.Show("当前界面处于修改状态,请先保存修改后再试！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            DataTable t = getSelected();
            if (t == null)
            {
                XtraMessageBox.Show("请先选中一行或多行,再操作！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            ExcelData ExcelA = new ExcelData();
            // Rows with an empty FLogisticsbalance go to tBalance to be reconciled, and rows
            // marked 'Y' go to tUnBalance to be reversed; any other value falls into neither.
            t.DefaultView.RowFilter = "ISNULL(FLogisticsbalance,'') = '' ";
            // ToTable copies the filtered rows, so changing the same DefaultView's filter
            // afterwards leaves tBalance as it is.
            DataTable tBalance = t.DefaultView.ToTable();
            t.DefaultView.RowFilter = "FLogisticsbalance = 'Y' ";
            DataTable tUnBalance = t.DefaultView.ToTable();
            if (tBalance.Rows.Count > 0)
                ExcelA.SqlCopySave(tBalance, strTemptable, strBalance, strTableName, ac => { });
            if (tUnBalance.Rows.Count > 0)
                ExcelA.SqlCopySave(tUnBalance, strTemptable, strUnBalance, strTableName, ac => { });
            // The flag is 1 when any row was reconciled and 0 otherwise, even when some rows were
            // reversed.
            updateMyGridView(CommandStatus.Balanced, tBalance.Rows.Count > 0 ? 1 : 0, string.Empty);
            XtraMessageBox.Show(" 对账成功！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.None);
            Init2Grid();
        }

        //更新：选中行的差异处理标准
        private void cmbupdate_Click(object sender, EventArgs e)
        {
            if (blbiSave.Enabled)
            {
                XtraMessageBox.Show("当前界面处于修改状态,请先保存修改后再试！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            // The combo's index and text go straight to updateMyGridView, and no selection check
            // is made here.
            updateMyGridView(CommandStatus.Updated, cboTypeDo.SelectedIndex, cboTypeDo.Text);
        }

        //退出
        private void blbiout_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            this.Close();
        }

        private void Frm_MainApp_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing in edit mode asks first; any answer but Yes cancels the close and skips
            // saving the profile.
            if (blbiSave.Enabled && XtraMessageBox.Show("当前界面处于修改状态,确定不保存退出吗？", "系统提示", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) != DialogResult.Yes)
            {
                e.Cancel = true;
                return;
            }
            // The view profile is saved on every close that goes ahead.
            saveProfile();
        }

        //选中的行（Fstatus=1），没有时返回 null
        private DataTable getSelected()
        {
            // Moving focus off the grid and calling PostEditor push an open cell edit into the
            // DataTable; otherwise GetChanges would miss it.
            dockPanel2.Focus();
            MyGridView.PostEditor();
            DataTable dtt = (DataTable)gridControl.DataSource;
            // GetChanges returns null when no row changed, so rows never ticked or edited since
            // the last AcceptChanges are never returned.
            DataTable dt = dtt == null ? null : dtt.GetChanges();
            if (dt == null)
                return null;
            dt.DefaultView.RowFilter = "Fstatus=1   ";
            DataTable t = dt.DefaultView.ToTable();
            // An empty result also becomes null, so callers test a single condition.
            return t.Rows.Count == 0 ? null : t;
        }
    }
}
