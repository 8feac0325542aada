/*
 * A dialog that lists every grid column except the first and lets the user show or hide, reorder,
 * resize and realign them; on OK the choices go to the GridView and replace the user's saved
 * column profile. The constructor fills dtCol in current display order and binds it to gridCol,
 * and the up and down buttons reorder rows in dtCol. applyCol and saveCol both walk dtCol in that
 * order, so row order becomes column order. saveCol reads Width and VisibleIndex back from the
 * grid columns, so it must run after applyCol.
 */
using System;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;

using Kingdee.ECP.SQLServerDAL;

namespace Kingdee.EC.Report
{
    /// <summary>
    /// 列设置：列的显示、顺序、宽度、对齐方式，应用到表格并保存到 t_UserNetReportProfile（Frm_MainApp.getViewProfile 读取）
    /// </summary>
    public class FrmSetCol : XtraForm
    {
        /// <summary>
        /// The grid being configured; applyCol changes its columns in place.
        /// </summary>
        private readonly GridView view;
        private readonly int iUserid;
        /// <summary>
        /// One row per configurable column, in the order that is applied and saved; FHAlignment
        /// holds one of the four labels produced by getAlignment.
        /// </summary>
        private readonly DataTable dtCol = new DataTable("ColSet");
        private readonly DataGridView gridCol = new DataGridView();

        public FrmSetCol(GridView view, int userId)
        {
            this.view = view;
            this.iUserid = userId;

            dtCol.Columns.Add("FShow", typeof(bool));
            dtCol.Columns.Add("FCaption", typeof(string));
            dtCol.Columns.Add("FKey", typeof(string));
            dtCol.Columns.Add("FWidth", typeof(int));
            dtCol.Columns.Add("FHAlignment", typeof(string));
            //第一列（选择）固定不设置
            ColSet[] cols = new ColSet[view.Columns.Count - 1];
            for (int j = 1; j < view.Columns.Count; j++)
            {
                GridColumn col = view.Columns[j];
                // As the sort key, visible columns use their VisibleIndex and hidden ones use
                // int.MaxValue, so hidden columns sort after every visible one.
                cols[j - 1] = new ColSet(col.Caption, col.FieldName, view.Name, col.Visible ? col.VisibleIndex : int.MaxValue);
            }
            // Sorts ascending; Array.Sort is not stable, so hidden columns, which tie at
            // int.MaxValue, may come out in any order among themselves.
            Array.Sort(cols, (a, b) => a.colstatus.CompareTo(b.colstatus));
            foreach (ColSet c in cols)
            {
                // Visibility, width and alignment are read live from the column found by field
                // name.
                GridColumn col = view.Columns.ColumnByFieldName(c.colField);
                dtCol.Rows.Add(col.Visible, c.colName, c.colField, col.Width, getAlignment(col.AppearanceCell.TextOptions.HAlignment));
            }

            this.Text = "列设置";
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new Size(430, 420);

            // Columns are declared by hand and bound through DataPropertyName, so FKey stays in
            // the table but is never shown.
            gridCol.AutoGenerateColumns = false;
            gridCol.AllowUserToAddRows = false;
            gridCol.AllowUserToDeleteRows = false;
            gridCol.RowHeadersVisible = false;
            gridCol.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            gridCol.MultiSelect = false;
            gridCol.Location = new Point(8, 8);
            gridCol.Size = new Size(330, 404);
            gridCol.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            gridCol.Columns.Add(new DataGridViewCheckBoxColumn { HeaderText = "显示", DataPropertyName = "FShow", Width = 45 });
            gridCol.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "列名", DataPropertyName = "FCaption", ReadOnly = true, Width = 120 });
            gridCol.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "宽度", DataPropertyName = "FWidth", Width = 60 });
            DataGridViewComboBoxColumn cboAlign = new DataGridViewComboBoxColumn { HeaderText = "对齐", DataPropertyName = "FHAlignment", Width = 80 };
            // These items must match the labels from getAlignment, because a bound cell value
            // missing from the combo list raises DataGridView's DataError.
            cboAlign.Items.AddRange("默认", "靠左", "居中", "靠右");
            gridCol.Columns.Add(cboAlign);
            gridCol.DataSource = dtCol;
            this.Controls.Add(gridCol);

            addButton("上移", 8, (s, e) => moveRow(-1));
            addButton("下移", 40, (s, e) => moveRow(1));
            // EndEdit commits a checkbox or width still being edited. applyCol must come before
            // saveCol, because saveCol stores the column's new Width and VisibleIndex.
            addButton("确定", 348, (s, e) => { gridCol.EndEdit(); applyCol(); saveCol(); this.DialogResult = DialogResult.OK; });
            addButton("取消", 380, (s, e) => this.DialogResult = DialogResult.Cancel);
        }

        /// <summary>
        /// Buttons sit in one right-hand column at x=346, and top picks the vertical slot.
        /// </summary>
        private void addButton(string text, int top, EventHandler click)
        {
            SimpleButton btn = new SimpleButton();
            btn.Text = text;
            btn.Location = new Point(346, top);
            btn.Size = new Size(76, 26);
            btn.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btn.Click += click;
            this.Controls.Add(btn);
        }

        //上移、下移当前列
        private void moveRow(int step)
        {
            if (gridCol.CurrentRow == null)
                return;
            // Commits any open cell edit so ItemArray copies the edited values.
            gridCol.EndEdit();
            int i = gridCol.CurrentRow.Index;
            int k = i + step;
            // Moving the first row up or the last row down does nothing.
            if (k < 0 || k >= dtCol.Rows.Count)
                return;
            // DataRow has no move operation, so the row is copied, removed and re-inserted; e.g.
            // step -1 on row 3 gives k=2, and the copy lands at index 2.
            object[] values = dtCol.Rows[i].ItemArray;
            dtCol.Rows.RemoveAt(i);
            DataRow dr = dtCol.NewRow();
            dr.ItemArray = values;
            dtCol.Rows.InsertAt(dr, k);
            // Keeps the moved row current so repeated clicks keep moving the same row.
            gridCol.CurrentCell = gridCol.Rows[k].Cells[1];
        }

        //应用到表格：显示的列按顺序排在选择列之后，不显示的列 VisibleIndex=-1
        private void applyCol()
        {
            int order = 1;
            foreach (DataRow dr in dtCol.Rows)
            {
                GridColumn col = view.Columns.ColumnByFieldName(dr["FKey"].ToString());
                // Takes the column out of the visible sequence before it gets its new slot.
                col.VisibleIndex = -1;
                // order starts at 1 so shown columns follow the fixed first column; e.g. rows
                // shown, hidden, shown get 1, -1, 2.
                col.VisibleIndex = Convert.ToBoolean(dr["FShow"]) ? order++ : -1;
                // Convert.ToInt32 throws if the width cell was cleared to DBNull.
                col.Width = Convert.ToInt32(dr["FWidth"]);
                col.AppearanceCell.TextOptions.HAlignment = getHorzAlignment(dr["FHAlignment"].ToString());
            }
        }

        //保存到 t_UserNetReportProfile 的默认方案
        private void saveCol()
        {
            StringBuilder sql = new StringBuilder();
            // Removes the user's whole default-plan profile for this report, then inserts one row
            // per dtCol row, so the saved set mirrors the dialog.
            sql.AppendFormat(" DELETE FROM t_UserNetReportProfile WHERE FRptID='930202' AND FUserID={0} AND FPlan='默认方案' ", iUserid);
            foreach (DataRow dr in dtCol.Rows)
            {
                GridColumn col = view.Columns.ColumnByFieldName(dr["FKey"].ToString());
                // Width and display order come from the grid column after applyCol, so hidden
                // columns are saved with order -1, and FHAlignment is stored as the label text,
                // not the enum.
                sql.AppendFormat(@"
                 INSERT INTO t_UserNetReportProfile (FRptID,FUserID,FPlan,FKey,FWidth,FHAlignment,FFieldDisplayOrder)
                 VALUES ('930202',{0},'默认方案','{1}',{2},'{3}',{4}) ", iUserid, col.FieldName.Replace("'", "''"), col.Width, dr["FHAlignment"], col.VisibleIndex);
            }
            // The delete and all inserts go to the database as one batch string.
            MidData.ExecuteSql(sql.ToString());
        }

        /// <summary>
        /// Anything other than Near, Far or Center, including Default, maps to the 默认 label.
        /// </summary>
        private static string getAlignment(HorzAlignment alignment)
        {
            switch (alignment)
            {
                case HorzAlignment.Near:
                    return "靠左";
                case HorzAlignment.Far:
                    return "靠右";
                case HorzAlignment.Center:
                    return "居中";
                default:
                    return "默认";
            }
        }

        /// <summary>
        /// The inverse of getAlignment; an unknown or empty label falls back to
        /// HorzAlignment.Default.
        /// </summary>
        private static HorzAlignment getHorzAlignment(string alignment)
        {
            switch (alignment)
            {
                case "靠左":
                    return HorzAlignment.Near;
                case "靠右":
                    return HorzAlignment.Far;
                case "居中":
                    return HorzAlignment.Center;
                default:
                    return HorzAlignment.Default;
            }
        }
    }
}
