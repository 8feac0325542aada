// Stands in for DevExpress (DevExpress.XtraGrid, .Columns, .Views.Base, .Views.Grid, .Views.Grid.ViewInfo): a GridControl is
// a DataGridView in virtual mode over the rows of its DataSource (DataTable/DataView/list); the GridView holds columns,
// options, row handles (= index of the shown row) and raises the events the first-commit screens handle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security;
using System.Text;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid
{
    public class GridControl : UserControl, ISupportInitialize
    {
        internal readonly DataGridView Table;
        object dataSource;
        BaseView mainView;

        public GridControl()
        {
            Table = new DataGridView
            {
                Dock = DockStyle.Fill, VirtualMode = true, AllowUserToAddRows = false, AllowUserToDeleteRows = false,
                AutoGenerateColumns = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect, MultiSelect = false,
                EditMode = DataGridViewEditMode.EditOnKeystrokeOrF2, BackgroundColor = SystemColors.Window,
                RowHeadersWidth = 24, AllowUserToResizeRows = false
            };
            Table.RowTemplate.Height = 22;
            Controls.Add(Table);
            Table.DataError += (s, e) => e.ThrowException = false;
            Table.KeyDown += (s, e) =>
            {
                ProcessGridKey?.Invoke(this, e);
                if (!e.Handled) OnKeyDown(e);
            };
            Table.Click += (s, e) => OnClick(e);
            Table.HandleCreated += (s, e) => View?.Sync();
        }

        internal GridView View { get { return mainView as GridView; } }

        public object DataSource
        {
            get { return dataSource; }
            set
            {
                // as the real grid: a new data source closes the open in-place editor without posting its value
                View?.HideEditor();
                dataSource = value;
                View?.Bind();
            }
        }

        public BaseView MainView
        {
            get { return mainView; }
            set
            {
                mainView = value;
                if (value == null) return;
                value.GridControl = this;
                if (!ViewCollection.Contains(value)) ViewCollection.Add(value);
                View?.Attach();
            }
        }

        public List<BaseView> ViewCollection { get; } = new List<BaseView>();
        public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();
        public object MenuManager { get; set; }
        /// <summary>
        /// Kept but never read, so skins and styles set through this object leave the
        /// DataGridView's look unchanged, unlike the real grid, which paints itself with them.
        /// </summary>
        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
        public GridLevelTree LevelTree { get; } = new GridLevelTree();
        public event KeyEventHandler ProcessGridKey;

        public void ForceInitialize() { View?.Bind(); }
        public void RefreshDataSource() { View?.RefreshData(); }
        /// <summary>Printing is not available here; nothing happens.</summary>
        public void PrintDialog() { }
        public void ExportToXlsx(string path) { View?.ExportToXlsx(path); }
        public void BeginInit() { }
        public void EndInit() { View?.Bind(); }
    }

    public class GridLevelNode
    {
        public string RelationName { get; set; }
        public BaseView LevelTemplate { get; set; }
        public GridLevelNodeCollection Nodes { get; } = new GridLevelNodeCollection();
    }

    public class GridLevelNodeCollection : List<GridLevelNode>
    {
        public GridLevelNode Add(string relationName, BaseView template)
        {
            var n = new GridLevelNode { RelationName = relationName, LevelTemplate = template };
            Add(n);
            return n;
        }
    }

    /// <summary>Detail levels: kept, not shown (only the main view is drawn).</summary>
    public class GridLevelTree
    {
        public GridLevelNodeCollection Nodes { get; } = new GridLevelNodeCollection();
    }

    public class GridSummaryItem
    {
        public GridSummaryItem(SummaryItemType type, string fieldName, string displayFormat)
        { SummaryType = type; FieldName = fieldName; DisplayFormat = displayFormat; }
        public SummaryItemType SummaryType { get; set; }
        public string FieldName { get; set; }
        public string DisplayFormat { get; set; }
    }

    public class GridColumnSummaryItem : GridSummaryItem
    {
        public GridColumnSummaryItem(SummaryItemType type, string fieldName, string displayFormat) : base(type, fieldName, displayFormat) { }
    }

    public class GridGroupSummaryItem : GridSummaryItem
    {
        public GridGroupSummaryItem(SummaryItemType type, string fieldName, GridColumn showInGroupColumnFooter, string displayFormat)
            : base(type, fieldName, displayFormat) { ShowInGroupColumnFooter = showInGroupColumnFooter; }
        public GridColumn ShowInGroupColumnFooter { get; set; }
    }

    public class GridSummaryItemCollection : List<GridSummaryItem> { }
}

namespace DevExpress.XtraGrid.Columns
{
    public enum FixedStyle { None, Left, Right }

    public class OptionsColumn
    {
        public bool AllowEdit { get; set; } = true;
        public bool AllowMove { get; set; } = true;
        public bool AllowSize { get; set; } = true;
        public bool FixedWidth { get; set; }
        public bool ReadOnly { get; set; }
        public DefaultBoolean AllowSort { get; set; }
        public DefaultBoolean AllowGroup { get; set; }
    }

    public class GridColumn
    {
        string caption, fieldName = "";
        int visibleIndex = -1, width = 75;
        internal GridView View;

        void Changed() { View?.ColumnsChanged(); }

        public string Caption { get { return caption ?? fieldName; } set { caption = value; Changed(); } }
        public string FieldName { get { return fieldName; } set { fieldName = value ?? ""; Changed(); } }
        public string Name { get; set; }
        public bool Visible
        {
            get { return visibleIndex >= 0; }
            // Showing a column parks its VisibleIndex at int.MaxValue, so it sorts after the
            // others. The real grid gives it its actual next position, so VisibleIndex reads
            // differently here after Visible is set to true.
            set { if (value != Visible) { visibleIndex = value ? int.MaxValue : -1; Changed(); } }
        }
        public int VisibleIndex { get { return visibleIndex; } set { visibleIndex = value < 0 ? -1 : value; Changed(); } }
        public int Width { get { return width; } set { width = value; Changed(); } }
        /// <summary>
        /// Stored only. In the real grid, a GroupIndex of zero or more groups the rows by this
        /// column and adds group rows with negative handles. Here no grouping takes place, and
        /// every handle is a data row.
        /// </summary>
        public int GroupIndex { get; set; } = -1;
        /// <summary>
        /// Only Left freezes the column, because DataGridView frozen columns stay at the left.
        /// Right is drawn as an ordinary scrolling column, while the real grid pins such a column
        /// to the right edge.
        /// </summary>
        public FixedStyle Fixed { get; set; }
        public ColumnSortOrder SortOrder { get; set; }
        public DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum ShowButtonMode { get; set; }
        RepositoryItem edit;
        public RepositoryItem ColumnEdit { get { return edit; } set { edit = value; Changed(); } }
        public int AbsoluteIndex { get { return View == null ? -1 : View.Columns.IndexOf(this); } }
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
        public AppearanceObject AppearanceCell { get; } = new AppearanceObject();
        public AppearanceObject AppearanceHeader { get; } = new AppearanceObject();
        public OptionsColumn OptionsColumn { get; } = new OptionsColumn();
        /// <summary>
        /// Column and group summaries, and OptionsView.ShowFooter, are kept but never computed or
        /// drawn in this stub. The real grid shows their results in its footer.
        /// </summary>
        public GridSummaryItemCollection Summary { get; } = new GridSummaryItemCollection();
        public void BestFit() { View?.BestFit(this); }
        public override string ToString() { return Caption; }
    }

    public class GridColumnCollection : Collection<GridColumn>
    {
        readonly GridView view;
        internal GridColumnCollection(GridView view) { this.view = view; }
        public GridColumn this[string fieldName] { get { return ColumnByFieldName(fieldName); } }
        public GridColumn ColumnByFieldName(string fieldName)
        {
            return this.FirstOrDefault(c => string.Equals(c.FieldName, fieldName, StringComparison.OrdinalIgnoreCase));
        }
        public GridColumn AddField(string fieldName) { var c = new GridColumn { FieldName = fieldName }; Add(c); return c; }
        public void AddRange(GridColumn[] columns) { foreach (var c in columns) Add(c); }
        protected override void InsertItem(int index, GridColumn item) { base.InsertItem(index, item); item.View = view; view.ColumnsChanged(); }
        protected override void RemoveItem(int index) { this[index].View = null; base.RemoveItem(index); view.ColumnsChanged(); }
        protected override void ClearItems() { foreach (var c in this) c.View = null; base.ClearItems(); view.ColumnsChanged(); }
    }

    public class GridColumnSortInfo
    {
        public GridColumnSortInfo(GridColumn column, ColumnSortOrder sortOrder) { Column = column; SortOrder = sortOrder; }
        public GridColumn Column { get; }
        public ColumnSortOrder SortOrder { get; }
    }

    public class GridColumnSortInfoCollection : List<GridColumnSortInfo>
    {
        public new void AddRange(IEnumerable<GridColumnSortInfo> items)
        {
            // Only sets each column's SortOrder and adds the entry; no refresh follows.
            // RefreshData sorts by the first column in Columns that has a SortOrder, so only one
            // sort column takes effect. The real grid sorts by all entries in order.
            foreach (var i in items) { i.Column.SortOrder = i.SortOrder; Add(i); }
        }
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public enum ShowButtonModeEnum { Default, ShowAlways, ShowForFocusedRow, ShowForFocusedCell, ShowOnlyInEditor }
    public enum ShowFilterPanelMode { Default, ShowAlways, Never }

    public abstract class BaseView : Component, ISupportInitialize
    {
        public GridControl GridControl { get; set; }
        public string Name { get; set; } = "";
        public virtual void BeginInit() { }
        public virtual void EndInit() { }
    }

    public class CellValueChangedEventArgs : EventArgs
    {
        public CellValueChangedEventArgs(int rowHandle, GridColumn column, object value) { RowHandle = rowHandle; Column = column; Value = value; }
        public GridColumn Column { get; }
        public int RowHandle { get; }
        public object Value { get; }
    }

    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);
}

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
    /// <summary>Only imported by the screens.</summary>
    public class GridHitInfo
    {
        public int RowHandle { get; set; }
        public GridColumn Column { get; set; }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public enum GroupFooterShowMode { Hidden, VisibleIfExpanded, VisibleAlways }

    public class GridOptionsBehavior
    {
        public bool Editable { get; set; } = true;
        public bool AutoExpandAllGroups { get; set; }
        public bool CopyToClipboardWithColumnHeaders { get; set; }
    }

    public class GridOptionsCustomization
    {
        public bool AllowColumnMoving { get; set; } = true;
        public bool AllowFilter { get; set; } = true;
        public bool AllowGroup { get; set; } = true;
        public bool AllowSort { get; set; } = true;
    }

    public class GridOptionsSelection
    {
        public bool MultiSelect { get; set; }
        /// <summary>
        /// Not read here, so turning it off changes nothing. In the real grid it controls the
        /// separate highlight of the focused cell.
        /// </summary>
        public bool EnableAppearanceFocusedCell { get; set; } = true;
    }

    public class GridOptionsDetail
    {
        public bool ShowDetailTabs { get; set; } = true;
    }

    public class GridOptionsView
    {
        public bool ColumnAutoWidth { get; set; } = true;
        public bool ShowColumnHeaders { get; set; } = true;
        public bool ShowFooter { get; set; }
        /// <summary>
        /// ShowGroupPanel, ShowGroupedColumns, the line options and the filter-panel and
        /// group-footer modes are stored only. The real grid draws a group panel above the headers
        /// while ShowGroupPanel is true, and that panel never appears here.
        /// </summary>
        public bool ShowGroupPanel { get; set; } = true;
        public bool ShowGroupedColumns { get; set; }
        public bool ShowIndicator { get; set; } = true;
        public DefaultBoolean ShowHorizontalLines { get; set; }
        public DefaultBoolean ShowVerticalLines { get; set; }
        public ShowFilterPanelMode ShowFilterPanelMode { get; set; }
        public GroupFooterShowMode GroupFooterShowMode { get; set; }
    }

    public class GridViewAppearances
    {
        public AppearanceObject EvenRow { get; } = new AppearanceObject();
        public AppearanceObject FixedLine { get; } = new AppearanceObject();
        public AppearanceObject FocusedCell { get; } = new AppearanceObject();
        public AppearanceObject GroupButton { get; } = new AppearanceObject();
        public AppearanceObject GroupFooter { get; } = new AppearanceObject();
        public AppearanceObject GroupRow { get; } = new AppearanceObject();
        public AppearanceObject Row { get; } = new AppearanceObject();
    }

    public class RowIndicatorCustomDrawEventArgs : EventArgs
    {
        internal RowIndicatorCustomDrawEventArgs(int rowHandle, IndicatorObjectInfoArgs info) { RowHandle = rowHandle; Info = info; }
        public int RowHandle { get; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public IndicatorObjectInfoArgs Info { get; }
        public bool Handled { get; set; }
    }

    public class RowCellStyleEventArgs : EventArgs
    {
        internal RowCellStyleEventArgs(int rowHandle, GridColumn column) { RowHandle = rowHandle; Column = column; }
        public GridColumn Column { get; }
        public int RowHandle { get; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
    }

    public class RowCellClickEventArgs : MouseEventArgs
    {
        internal RowCellClickEventArgs(MouseEventArgs e, int clicks, int rowHandle, GridColumn column)
            : base(e.Button, clicks, e.X, e.Y, e.Delta) { RowHandle = rowHandle; Column = column; }
        public GridColumn Column { get; }
        public int RowHandle { get; }
    }

    public class CustomRowCellEditEventArgs : EventArgs
    {
        internal CustomRowCellEditEventArgs(int rowHandle, GridColumn column, RepositoryItem item) { RowHandle = rowHandle; Column = column; RepositoryItem = item; }
        public GridColumn Column { get; }
        public int RowHandle { get; }
        public RepositoryItem RepositoryItem { get; set; }
    }

    public delegate void RowIndicatorCustomDrawEventHandler(object sender, RowIndicatorCustomDrawEventArgs e);
    public delegate void RowCellStyleEventHandler(object sender, RowCellStyleEventArgs e);
    public delegate void RowCellClickEventHandler(object sender, RowCellClickEventArgs e);
    public delegate void CustomRowCellEditEventHandler(object sender, CustomRowCellEditEventArgs e);

    /// <summary>Rows of the data source shown in the GridControl's DataGridView (row handle = shown row index).</summary>
    public class GridView : BaseView
    {
        public const int InvalidRowHandle = -2147483648;
        List<object> rows = new List<object>();
        IBindingList watched;
        DataView ownView;
        bool columnsDirty = true, syncPending, syncing, discarding;
        int focused = InvalidRowHandle;
        readonly RepositoryItemTextEdit plainText = new RepositoryItemTextEdit();

        public GridView() { Columns = new GridColumnCollection(this); }
        public GridView(GridControl grid) : this() { GridControl = grid; }

        public GridColumnCollection Columns { get; }
        public GridColumnSortInfoCollection SortInfo { get; } = new GridColumnSortInfoCollection();
        public GridSummaryItemCollection GroupSummary { get; } = new GridSummaryItemCollection();
        public GridOptionsBehavior OptionsBehavior { get; } = new GridOptionsBehavior();
        public GridOptionsCustomization OptionsCustomization { get; } = new GridOptionsCustomization();
        public GridOptionsSelection OptionsSelection { get; } = new GridOptionsSelection();
        public GridOptionsDetail OptionsDetail { get; } = new GridOptionsDetail();
        public GridOptionsView OptionsView { get; } = new GridOptionsView();
        public GridViewAppearances Appearance { get; } = new GridViewAppearances();
        public int IndicatorWidth { get; set; } = -1;
        public int RowHeight { get; set; } = -1;
        public int DetailHeight { get; set; }
        public int FixedLineWidth { get; set; }
        public int LevelIndent { get; set; }
        public DevExpress.XtraEditors.Controls.BorderStyles BorderStyle { get; set; }
        string filter;
        /// <summary>
        /// The string is applied as a DataView RowFilter. It therefore filters only DataTable or
        /// DataView sources, and only in the syntax DataView accepts. A string it rejects shows all
        /// rows, and list sources are never filtered. The real grid parses its own criteria
        /// language for any source.
        /// </summary>
        public string ActiveFilterString { get { return filter; } set { filter = value; RefreshData(); } }

        public event RowIndicatorCustomDrawEventHandler CustomDrawRowIndicator;
        public event RowCellStyleEventHandler RowCellStyle;
        public event RowCellClickEventHandler RowCellClick;
        public event CustomRowCellEditEventHandler CustomRowCellEdit;
        public event CellValueChangedEventHandler CellValueChanged;
        public event CancelEventHandler ShowingEditor;
        public event KeyEventHandler KeyDown;
        public event EventHandler Click;

        DataGridView Table { get { return GridControl != null && GridControl.MainView == this ? GridControl.Table : null; } }
        object Source { get { return GridControl == null ? null : GridControl.DataSource; } }

        public override void EndInit() { ColumnsChanged(); }

        // ---- data ----

        internal void Bind()
        {
            if (watched != null) watched.ListChanged -= SourceChanged;
            watched = null;
            ownView = null;
            var list = DataAccess.List(Source);
            var dv = list as DataView;
            if (dv != null) list = ownView = new DataView(dv.Table, dv.RowFilter, dv.Sort, dv.RowStateFilter);
            watched = list as IBindingList;
            if (watched != null) watched.ListChanged += SourceChanged;
            if (Columns.Count == 0 && list != null) PopulateColumns();
            RefreshData();
        }

        void SourceChanged(object sender, ListChangedEventArgs e)
        {
            if (e.ListChangedType == ListChangedType.ItemChanged) { Table?.Invalidate(); return; }
            if (e.ListChangedType != ListChangedType.PropertyDescriptorChanged) RefreshData();
        }

        public void RefreshData()
        {
            if (ownView == null && Source != null && DataAccess.List(Source) is DataView) { Bind(); return; }
            var sortCol = Columns.FirstOrDefault(c => c.SortOrder != ColumnSortOrder.None);
            var list = ownView ?? DataAccess.List(Source);
            if (ownView != null)
            {
                try { ownView.RowFilter = string.IsNullOrWhiteSpace(filter) ? "" : filter; }
                catch (Exception) { ownView.RowFilter = ""; }
                ownView.Sort = sortCol == null || !ownView.Table.Columns.Contains(sortCol.FieldName) ? "" :
                    "[" + sortCol.FieldName + "]" + (sortCol.SortOrder == ColumnSortOrder.Descending ? " DESC" : "");
            }
            rows = list == null ? new List<object>() : list.Cast<object>().ToList();
            if (ownView == null && sortCol != null)
            {
                var keyed = rows.Select((r, i) => new { r, i, k = DataAccess.Get(r, sortCol.FieldName) }).ToList();
                keyed.Sort((a, b) =>
                {
                    int c;
                    try { c = Comparer.Default.Compare(a.k is DBNull ? null : a.k, b.k is DBNull ? null : b.k); } catch (ArgumentException) { c = 0; }
                    if (sortCol.SortOrder == ColumnSortOrder.Descending) c = -c;
                    return c != 0 ? c : a.i.CompareTo(b.i);
                });
                rows = keyed.Select(x => x.r).ToList();
            }
            if (focused >= rows.Count || focused < 0) focused = rows.Count > 0 ? Math.Max(0, Math.Min(focused, rows.Count - 1)) : InvalidRowHandle;
            ScheduleSync();
        }

        public void PopulateColumns() { PopulateColumns(Source); }

        public void PopulateColumns(object dataSource)
        {
            var table = dataSource as DataTable ?? (dataSource as DataView)?.Table;
            var fields = DataAccess.Fields(dataSource);
            Columns.Clear();
            int i = 0;
            foreach (PropertyDescriptor pd in fields)
            {
                if (typeof(IList).IsAssignableFrom(pd.PropertyType) && pd.PropertyType != typeof(byte[])) continue;
                var dc = table?.Columns[pd.Name];
                Columns.Add(new GridColumn { FieldName = pd.Name, Caption = dc != null ? dc.Caption : pd.DisplayName, Name = "col" + pd.Name, VisibleIndex = i++ });
            }
        }

        Type FieldType(string field)
        {
            var pd = DataAccess.Fields(Source).Find(field, true);
            return pd == null ? typeof(object) : pd.PropertyType;
        }

        bool Valid(int rowHandle) { return rowHandle >= 0 && rowHandle < rows.Count; }

        public int RowCount { get { return rows.Count; } }
        /// <summary>
        /// Same as RowCount here because there are no group rows. In the real grid, RowCount also
        /// counts group rows.
        /// </summary>
        public int DataRowCount { get { return rows.Count; } }
        public object GetRow(int rowHandle) { return Valid(rowHandle) ? rows[rowHandle] : null; }
        public DataRow GetDataRow(int rowHandle) { var r = GetRow(rowHandle); return r is DataRowView ? ((DataRowView)r).Row : r as DataRow; }
        public object GetRowCellValue(int rowHandle, string fieldName) { return DataAccess.Get(GetRow(rowHandle), fieldName); }
        public object GetRowCellValue(int rowHandle, GridColumn column) { return column == null ? null : GetRowCellValue(rowHandle, column.FieldName); }
        public object GetFocusedRowCellValue(GridColumn column) { return GetRowCellValue(FocusedRowHandle, column); }
        public object GetFocusedRowCellValue(string fieldName) { return GetRowCellValue(FocusedRowHandle, fieldName); }
        public string GetRowCellDisplayText(int rowHandle, GridColumn column) { return Display(rowHandle, column, GetRowCellValue(rowHandle, column)); }
        public string GetRowCellDisplayText(int rowHandle, string fieldName) { return GetRowCellDisplayText(rowHandle, Columns[fieldName]); }

        public void SetRowCellValue(int rowHandle, string fieldName, object value)
        {
            SetRowCellValue(rowHandle, Columns[fieldName] ?? new GridColumn { FieldName = fieldName }, value);
        }

        public void SetRowCellValue(int rowHandle, GridColumn column, object value)
        {
            var row = GetRow(rowHandle);
            if (row == null || column == null) return;
            if (DataAccess.Same(DataAccess.Get(row, column.FieldName), value)) return;
            DataAccess.Set(row, column.FieldName, value);
            Table?.InvalidateRow(rowHandle);
            CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(rowHandle, column, value));
        }

        public int GetRowHandle(int dataSourceIndex)
        {
            var list = DataAccess.List(Source);
            if (list == null || dataSourceIndex < 0 || dataSourceIndex >= list.Count) return InvalidRowHandle;
            object item = list[dataSourceIndex];
            var drv = item as DataRowView;
            int h = rows.FindIndex(r => drv != null ? r is DataRowView && ((DataRowView)r).Row == drv.Row : ReferenceEquals(r, item));
            return h < 0 ? InvalidRowHandle : h;
        }

        // ---- focus and selection ----

        public int FocusedRowHandle
        {
            get { return focused; }
            set
            {
                if (!Valid(value)) return;
                focused = value;
                var t = Table;
                if (t == null || value >= t.RowCount) return;
                int c = t.CurrentCell != null ? t.CurrentCell.ColumnIndex : FirstShownColumn(t);
                if (c >= 0) try { t.CurrentCell = t[c, value]; } catch (InvalidOperationException) { }
            }
        }

        int FirstShownColumn(DataGridView t)
        {
            var c = t.Columns.GetFirstColumn(DataGridViewElementStates.Visible);
            return c == null ? -1 : c.Index;
        }

        public GridColumn FocusedColumn
        {
            get
            {
                var t = Table;
                return t != null && t.CurrentCell != null ? t.Columns[t.CurrentCell.ColumnIndex].Tag as GridColumn : null;
            }
            set
            {
                var t = Table;
                if (t == null || value == null || !Valid(focused)) return;
                Sync();
                var dc = t.Columns.Cast<DataGridViewColumn>().FirstOrDefault(x => x.Tag == value);
                if (dc != null && focused < t.RowCount) t.CurrentCell = t[dc.Index, focused];
            }
        }

        public bool IsFirstRow { get { return focused == 0; } }
        public BaseEdit ActiveEditor { get { return Table == null || !Table.IsCurrentCellInEditMode ? null : Table.EditingControl as BaseEdit; } }
        public object EditingValue { get { return ActiveEditor == null ? null : ActiveEditor.EditValue; } }
        public void PostEditor() { Table?.CommitEdit(DataGridViewDataErrorContexts.Commit); }

        /// <summary>Closes the in-place editor and drops what was typed into it (the cell keeps its value).</summary>
        public void HideEditor()
        {
            var t = Table;
            if (t == null || !t.IsCurrentCellInEditMode) return;
            discarding = true;
            try { t.EndEdit(); }   // the value it pushes is dropped (CellValuePushed); Mono's CancelEdit would leave the editor drawn
            finally { discarding = false; }
        }

        public void ClearSorting() { foreach (var c in Columns) c.SortOrder = ColumnSortOrder.None; RefreshData(); }

        public int[] GetSelectedRows()
        {
            var t = Table;
            if (t != null)
            {
                Sync();
                var sel = t.SelectedRows.Cast<DataGridViewRow>().Select(r => r.Index).OrderBy(i => i).ToArray();
                if (sel.Length > 0) return sel;
            }
            return Valid(focused) ? new[] { focused } : new int[0];
        }

        public int SelectedRowsCount { get { return GetSelectedRows().Length; } }
        public void SelectRow(int rowHandle) { Sync(); if (Table != null && rowHandle >= 0 && rowHandle < Table.RowCount) Table.Rows[rowHandle].Selected = true; }
        public void ClearSelection() { Table?.ClearSelection(); }

        // ---- showing ----

        internal void ColumnsChanged() { columnsDirty = true; ScheduleSync(); }

        void ScheduleSync()
        {
            var t = Table;
            if (t == null || syncPending) return;
            if (!t.IsHandleCreated) return;
            syncPending = true;
            t.BeginInvoke((Action)(() => { syncPending = false; Sync(); }));
        }

        /// <summary>Brings the DataGridView's columns and row count in line with this view.</summary>
        internal void Sync()
        {
            var t = Table;
            if (t == null || syncing) return;
            syncing = true;
            try
            {
                if (t.IsCurrentCellInEditMode) t.EndEdit();
                t.MultiSelect = OptionsSelection.MultiSelect;
                t.RowHeadersVisible = OptionsView.ShowIndicator;
                if (IndicatorWidth > 4) t.RowHeadersWidth = IndicatorWidth;
                t.ColumnHeadersVisible = OptionsView.ShowColumnHeaders;
                t.AutoSizeColumnsMode = OptionsView.ColumnAutoWidth ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None;
                if (RowHeight > 0) t.RowTemplate.Height = RowHeight;
                if (Appearance.Row.Font != null) t.DefaultCellStyle.Font = Appearance.Row.Font;
                if (!Appearance.EvenRow.BackColor.IsEmpty) t.AlternatingRowsDefaultCellStyle.BackColor = Appearance.EvenRow.BackColor;
                if (columnsDirty) BuildColumns(t);
                int count = t.ColumnCount > 0 ? rows.Count : 0;
                if (t.RowCount != count) { t.RowCount = 0; t.RowCount = count; }
                t.Invalidate();
                if (Valid(focused) && t.ColumnCount > 0 && (t.CurrentCell == null || t.CurrentCell.RowIndex != focused)) FocusedRowHandle = focused;
            }
            finally { syncing = false; }
        }

        void BuildColumns(DataGridView t)
        {
            columnsDirty = false;
            t.Columns.Clear();
            var shown = Columns.Select((c, i) => new { c, i }).Where(x => x.c.Visible)
                .OrderBy(x => x.c.VisibleIndex).ThenBy(x => x.i).Select(x => x.c).ToList();
            foreach (var c in shown)
            {
                DataGridViewColumn dc;
                if (c.ColumnEdit is RepositoryItemCheckEdit || c.ColumnEdit == null && FieldType(c.FieldName) == typeof(bool))
                    dc = new DataGridViewCheckBoxColumn { TrueValue = true, FalseValue = false };
                else
                    dc = new DataGridViewColumn(new RepoCell());
                dc.Tag = c;
                dc.Name = c.Name ?? c.FieldName;
                dc.HeaderText = c.Caption;
                dc.Width = Math.Max(c.Width, 20);
                dc.FillWeight = Math.Max(c.Width, 20);
                dc.SortMode = DataGridViewColumnSortMode.Programmatic;
                dc.Frozen = c.Fixed == FixedStyle.Left;
                dc.ReadOnly = !Editable(c, c.ColumnEdit);
                if (c.SortOrder != ColumnSortOrder.None)
                    dc.HeaderCell.SortGlyphDirection = c.SortOrder == ColumnSortOrder.Ascending ? SortOrder.Ascending : SortOrder.Descending;
                if (!c.AppearanceCell.ForeColor.IsEmpty) dc.DefaultCellStyle.ForeColor = c.AppearanceCell.ForeColor;
                if (!c.AppearanceCell.BackColor.IsEmpty) dc.DefaultCellStyle.BackColor = c.AppearanceCell.BackColor;
                if (c.AppearanceCell.Font != null) dc.DefaultCellStyle.Font = c.AppearanceCell.Font;
                dc.DefaultCellStyle.Alignment = Align(c.AppearanceCell.TextOptions.HAlignment);
                dc.HeaderCell.Style.Alignment = Align(c.AppearanceHeader.TextOptions.HAlignment);
                t.Columns.Add(dc);
            }
        }

        static DataGridViewContentAlignment Align(HorzAlignment a)
        {
            return a == HorzAlignment.Center ? DataGridViewContentAlignment.MiddleCenter :
                a == HorzAlignment.Far ? DataGridViewContentAlignment.MiddleRight : DataGridViewContentAlignment.MiddleLeft;
        }

        bool Editable(GridColumn c, RepositoryItem item)
        {
            return OptionsBehavior.Editable && c.OptionsColumn.AllowEdit && !c.OptionsColumn.ReadOnly
                && !(item != null && item.ReadOnly) && !(item is RepositoryItemHyperLinkEdit);
        }

        internal RepositoryItem CellRepository(int rowHandle, GridColumn c)
        {
            if (CustomRowCellEdit == null) return c.ColumnEdit;
            var e = new CustomRowCellEditEventArgs(rowHandle, c, c.ColumnEdit);
            CustomRowCellEdit(this, e);
            return e.RepositoryItem;
        }

        string Display(int rowHandle, GridColumn c, object v)
        {
            if (c == null) return "";
            var item = CellRepository(rowHandle, c);
            if (item is RepositoryItemHyperLinkEdit && ((RepositoryItemHyperLinkEdit)item).Caption != null) return ((RepositoryItemHyperLinkEdit)item).Caption;
            if (c.DisplayFormat.FormatString != "") return c.DisplayFormat.Format(v);
            return (item ?? plainText).Display(v);
        }

        internal void BestFit(GridColumn c)
        {
            var t = Table;
            if (t == null) return;
            Sync();
            var dc = t.Columns.Cast<DataGridViewColumn>().FirstOrDefault(x => x.Tag == c);
            if (dc != null) c.Width = dc.GetPreferredWidth(DataGridViewAutoSizeColumnMode.AllCells, true);
        }

        /// <summary>Hooks the GridControl's DataGridView events to this (main) view.</summary>
        internal void Attach()
        {
            var t = Table;
            if (t == null || t.Tag == this) return;
            t.Tag = this;
            t.CellValueNeeded += (s, e) =>
            {
                if (!Is(t)) return;
                var c = Col(t, e.ColumnIndex);
                object v = GetRowCellValue(e.RowIndex, c);
                e.Value = t.Columns[e.ColumnIndex] is DataGridViewCheckBoxColumn ? DataAccess.To(v, typeof(bool)) ?? false : v;
            };
            t.CellValuePushed += (s, e) =>
            {
                if (Is(t) && !discarding) SetRowCellValue(e.RowIndex, Col(t, e.ColumnIndex), e.Value);
            };
            t.CellFormatting += (s, e) =>
            {
                if (!Is(t) || e.RowIndex < 0 || e.ColumnIndex < 0) return;
                var c = Col(t, e.ColumnIndex);
                if (!(t.Columns[e.ColumnIndex] is DataGridViewCheckBoxColumn))
                {
                    e.Value = Display(e.RowIndex, c, GetRowCellValue(e.RowIndex, c));
                    e.FormattingApplied = true;
                    var link = CellRepository(e.RowIndex, c) as RepositoryItemHyperLinkEdit;
                    if (link != null)
                    {
                        e.CellStyle.ForeColor = link.LinkColor;
                        e.CellStyle.Font = new Font(e.CellStyle.Font ?? t.Font, FontStyle.Underline);
                    }
                }
                if (RowCellStyle != null)
                {
                    var a = new RowCellStyleEventArgs(e.RowIndex, c);
                    RowCellStyle(this, a);
                    if (!a.Appearance.ForeColor.IsEmpty) e.CellStyle.ForeColor = a.Appearance.ForeColor;
                    if (!a.Appearance.BackColor.IsEmpty) e.CellStyle.BackColor = a.Appearance.BackColor;
                    if (a.Appearance.Font != null) e.CellStyle.Font = a.Appearance.Font;
                }
            };
            t.CellPainting += (s, e) =>
            {
                if (!Is(t) || e.ColumnIndex != -1 || e.RowIndex < 0 || CustomDrawRowIndicator == null) return;
                var a = new RowIndicatorCustomDrawEventArgs(e.RowIndex, new IndicatorObjectInfoArgs(true, false));
                CustomDrawRowIndicator(this, a);
                if (a.Info.DisplayText == null) return;
                if (!a.Info.Appearance.BackColor.IsEmpty) e.CellStyle.BackColor = a.Info.Appearance.BackColor;
                e.Paint(e.ClipBounds, DataGridViewPaintParts.Background | DataGridViewPaintParts.Border);
                TextRenderer.DrawText(e.Graphics, a.Info.DisplayText, e.CellStyle.Font ?? t.Font, e.CellBounds, e.CellStyle.ForeColor,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                e.Handled = true;
            };
            t.CellBeginEdit += (s, e) =>
            {
                if (!Is(t)) return;
                var c = Col(t, e.ColumnIndex);
                var item = CellRepository(e.RowIndex, c);
                if (!Editable(c, item)) { e.Cancel = true; return; }
                var a = new CancelEventArgs();
                ShowingEditor?.Invoke(this, a);
                e.Cancel = a.Cancel;
            };
            t.CurrentCellDirtyStateChanged += (s, e) =>
            {
                if (t.IsCurrentCellDirty && t.CurrentCell is DataGridViewCheckBoxCell) t.CommitEdit(DataGridViewDataErrorContexts.Commit);
            };
            t.CurrentCellChanged += (s, e) => { if (Is(t) && t.CurrentCell != null && !syncing) focused = t.CurrentCell.RowIndex; };
            t.CellClick += (s, e) =>
            {
                if (!Is(t) || e.RowIndex < 0 || e.ColumnIndex < 0) return;
                var c = Col(t, e.ColumnIndex);
                t.Columns[e.ColumnIndex].ReadOnly = !Editable(c, c.ColumnEdit);   // OptionsColumn.AllowEdit may have changed since
                if (!t.Columns[e.ColumnIndex].ReadOnly && t.Columns[e.ColumnIndex].CellTemplate is RepoCell)
                    t.BeginEdit(true);
            };
            t.CellMouseClick += (s, e) => RaiseCellClick(t, e, e.Clicks);
            t.CellMouseDoubleClick += (s, e) => RaiseCellClick(t, e, 2);
            t.ColumnHeaderMouseClick += (s, e) =>
            {
                var c = Col(t, e.ColumnIndex);
                if (!Is(t) || e.Button != MouseButtons.Left || !OptionsCustomization.AllowSort || c.OptionsColumn.AllowSort == DefaultBoolean.False) return;
                var order = c.SortOrder == ColumnSortOrder.Ascending ? ColumnSortOrder.Descending : ColumnSortOrder.Ascending;
                foreach (var x in Columns) x.SortOrder = ColumnSortOrder.None;
                c.SortOrder = order;
                foreach (DataGridViewColumn dc in t.Columns)
                    dc.HeaderCell.SortGlyphDirection = dc.Index != e.ColumnIndex ? SortOrder.None : order == ColumnSortOrder.Ascending ? SortOrder.Ascending : SortOrder.Descending;
                RefreshData();
            };
            t.KeyDown += (s, e) => { if (Is(t)) KeyDown?.Invoke(this, e); };
            t.Click += (s, e) => { if (Is(t)) Click?.Invoke(this, e); };
            ColumnsChanged();
            Bind();
        }

        bool Is(DataGridView t) { return t.Tag == this && GridControl != null && GridControl.MainView == this; }
        static GridColumn Col(DataGridView t, int index) { return index < 0 ? null : t.Columns[index].Tag as GridColumn; }

        void RaiseCellClick(DataGridView t, DataGridViewCellMouseEventArgs e, int clicks)
        {
            if (Is(t) && e.RowIndex >= 0 && e.ColumnIndex >= 0)
                RowCellClick?.Invoke(this, new RowCellClickEventArgs(e, clicks, e.RowIndex, Col(t, e.ColumnIndex)));
        }

        /// <summary>Writes the shown rows and columns as display text into a one-sheet .xlsx file.</summary>
        internal void ExportToXlsx(string path)
        {
            var cols = Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex).ToList();
            var sheet = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?><worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><sheetData>");
            for (int r = -1; r < rows.Count; r++)
            {
                sheet.Append("<row>");
                foreach (var c in cols)
                {
                    object v = r < 0 ? null : GetRowCellValue(r, c);
                    string text = r < 0 ? c.Caption : Display(r, c, v);
                    if (r >= 0 && (v is int || v is long || v is decimal || v is double || v is float || v is short) && c.DisplayFormat.FormatString == "")
                        sheet.Append("<c><v>").Append(Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture)).Append("</v></c>");
                    else
                        sheet.Append("<c t=\"inlineStr\"><is><t>").Append(SecurityElement.Escape(text ?? "")).Append("</t></is></c>");
                }
                sheet.Append("</row>");
            }
            sheet.Append("</sheetData></worksheet>");
            if (File.Exists(path)) File.Delete(path);
            using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                const string ns = "http://schemas.openxmlformats.org/";
                Part(zip, "[Content_Types].xml", "<Types xmlns=\"" + ns + "package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/><Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/></Types>");
                Part(zip, "_rels/.rels", "<Relationships xmlns=\"" + ns + "package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"" + ns + "officeDocument/2006/relationships/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>");
                Part(zip, "xl/workbook.xml", "<workbook xmlns=\"" + ns + "spreadsheetml/2006/main\" xmlns:r=\"" + ns + "officeDocument/2006/relationships\"><sheets><sheet name=\"Sheet1\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>");
                Part(zip, "xl/_rels/workbook.xml.rels", "<Relationships xmlns=\"" + ns + "package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"" + ns + "officeDocument/2006/relationships/worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships>");
                Part(zip, "xl/worksheets/sheet1.xml", sheet.ToString());
            }
        }

        static void Part(ZipArchive zip, string name, string xml)
        {
            using (var w = new StreamWriter(zip.CreateEntry(name).Open(), new UTF8Encoding(false))) w.Write(xml);
        }
    }

    /// <summary>A grid cell edited through the editor of its (per-cell) repository item.</summary>
    class RepoCell : DataGridViewCell
    {
        public override Type FormattedValueType { get { return typeof(string); } }
        public override Type ValueType { get { return typeof(object); } }

        public override bool KeyEntersEditMode(KeyEventArgs e)
        {
            return !e.Control && !e.Alt && (e.KeyCode >= Keys.A && e.KeyCode <= Keys.Z || e.KeyCode >= Keys.D0 && e.KeyCode <= Keys.D9
                || e.KeyCode >= Keys.NumPad0 && e.KeyCode <= Keys.Divide || e.KeyCode >= Keys.OemSemicolon || e.KeyCode == Keys.Space);
        }

        protected override void Paint(Graphics g, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates state,
            object value, object formattedValue, string errorText, DataGridViewCellStyle style, DataGridViewAdvancedBorderStyle border, DataGridViewPaintParts parts)
        {
            bool selected = (state & DataGridViewElementStates.Selected) != 0;
            using (var b = new SolidBrush(selected ? style.SelectionBackColor : style.BackColor)) g.FillRectangle(b, cellBounds);
            PaintBorder(g, clipBounds, cellBounds, style, border);
            var flags = TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine;
            var a = style.Alignment;
            if (a == DataGridViewContentAlignment.MiddleCenter || a == DataGridViewContentAlignment.TopCenter || a == DataGridViewContentAlignment.BottomCenter) flags |= TextFormatFlags.HorizontalCenter;
            if (a == DataGridViewContentAlignment.MiddleRight || a == DataGridViewContentAlignment.TopRight || a == DataGridViewContentAlignment.BottomRight) flags |= TextFormatFlags.Right;
            TextRenderer.DrawText(g, Convert.ToString(formattedValue), style.Font, Rectangle.Inflate(cellBounds, -3, 0), selected ? style.SelectionForeColor : style.ForeColor, flags);
        }

        GridView View { get { return DataGridView == null ? null : DataGridView.Tag as GridView; } }
        GridColumn Column { get { return DataGridView == null ? null : DataGridView.Columns[ColumnIndex].Tag as GridColumn; } }

        RepositoryItem Item
        {
            get
            {
                int row = RowIndex >= 0 ? RowIndex : DataGridView?.CurrentCell?.RowIndex ?? -1;
                return View == null || Column == null ? null : View.CellRepository(row, Column);
            }
        }

        public override Type EditType
        {
            get
            {
                var i = Item;
                if (i is RepositoryItemLookUpEdit) return typeof(LookUpEdit);
                if (i is RepositoryItemComboBox) return typeof(ComboBoxEdit);
                if (i is RepositoryItemDateEdit) return typeof(DateEdit);
                if (i is RepositoryItemTimeEdit) return typeof(TimeEdit);
                if (i is RepositoryItemSpinEdit) return typeof(SpinEdit);
                return typeof(TextEdit);
            }
        }

        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle style)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, style);
            var editor = DataGridView.EditingControl as BaseEdit;
            if (editor == null) return;
            var item = Item;
            editor.Loading = true;
            try
            {
                editor.SetProperties(Fits(editor, item) ? item : new RepositoryItemTextEdit());
                editor.EditValue = View.GetRowCellValue(rowIndex, Column);
            }
            finally { editor.Loading = false; }
        }

        static bool Fits(BaseEdit e, RepositoryItem i)
        {
            return e is LookUpEdit ? i is RepositoryItemLookUpEdit : e is ComboBoxEdit ? i is RepositoryItemComboBox :
                e is DateEdit ? i is RepositoryItemDateEdit : e is TimeEdit ? i is RepositoryItemTimeEdit :
                e is SpinEdit ? i is RepositoryItemSpinEdit : i is RepositoryItemTextEdit;
        }

        /// <summary>Hides the editor when editing ends (Mono's base cell leaves it drawn over the cell; BeginEdit shows it again).</summary>
        public override void DetachEditingControl()
        {
            base.DetachEditingControl();
            var editor = DataGridView == null ? null : DataGridView.EditingControl;
            if (editor != null) editor.Visible = false;
        }

        public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle, TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter)
        {
            var editor = DataGridView == null ? null : DataGridView.EditingControl as BaseEdit;
            return editor != null ? editor.EditValue : formattedValue;
        }
    }
}
