/*
 * Shared dialog scaffolding for the picker forms. Layout docks the given content above a 40-pixel
 * bottom bar holding OK/Cancel and wires Enter and Escape to those buttons. Grid builds the
 * read-only, multi-select grid that the goods and web-shop pickers pass in as their content.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;

namespace Kingdee.StockTactics
{
    /// <summary>
    /// 选择窗体（frmWebShop、frmArea、frmGoods）的布局
    /// </summary>
    internal static class PickerLayout
    {
        /// <summary>
        /// 内容控件充满窗体，底部右侧为确定/取消
        /// </summary>
        public static void Layout(Form form, string title, Size clientSize, Control content, EventHandler okClick)
        {
            // Buttons are placed from the right edge of clientSize: OK at width−180 and Cancel at
            // width−90. A 580-wide form puts them at x = 400 and 490.
            SimpleButton btnOK = new SimpleButton { Text = "确定", Location = new Point(clientSize.Width - 180, 8) };
            // Cancel's DialogResult closes the modal form by itself. OK has none, so okClick must
            // set DialogResult to close, which lets it keep the dialog open after a failed check.
            SimpleButton btnCancel = new SimpleButton { Text = "取消", Location = new Point(clientSize.Width - 90, 8), DialogResult = DialogResult.Cancel };
            btnOK.Click += okClick;
            Panel panelBottom = new Panel { Dock = DockStyle.Bottom, Height = 40 };
            panelBottom.Controls.Add(btnOK);
            panelBottom.Controls.Add(btnCancel);

            form.Text = title;
            form.StartPosition = FormStartPosition.CenterParent;
            form.ClientSize = clientSize;
            // Content is added before the bottom panel. WinForms docks the later-added panel
            // first, so the Bottom bar takes its 40 pixels and the Fill content gets the remaining
            // space.
            form.Controls.Add(content);
            form.Controls.Add(panelBottom);
            form.AcceptButton = btnOK;
            form.CancelButton = btnCancel;
        }

        /// <summary>
        /// 只读、可多选的列表
        /// </summary>
        public static GridView Grid(object dataSource, out GridControl grid, params GridColumn[] columns)
        {
            grid = new GridControl { Dock = DockStyle.Fill };
            GridView view = new GridView(grid);
            view.OptionsBehavior.Editable = false;
            view.OptionsSelection.MultiSelect = true;
            view.OptionsView.ShowGroupPanel = false;
            view.Columns.AddRange(columns);
            // Columns are added to the view before it becomes MainView and before DataSource is
            // set. They bind to the data's fields by their FieldName.
            grid.MainView = view;
            grid.DataSource = dataSource;
            return view;
        }
    }
}
