// Stands in for DevExpress (DevExpress.XtraTreeList, .Columns, .Nodes, .Nodes.Operations, .ViewInfo): a TreeList is a
// WinForms TreeView whose nodes carry column values, either added unbound or built from a DataSource through
// KeyFieldName/ParentFieldName; only the members the first-commit screens call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.ViewInfo;

namespace DevExpress.XtraTreeList
{
    public enum HitInfoType { None, Empty, Cell, Column, Button, StateImage, SelectImage, Indicator, Row }

    public class TreeListHitInfo
    {
        public HitInfoType HitInfoType { get; internal set; }
        public TreeListColumn Column { get; internal set; }
        public TreeListNode Node { get; internal set; }
    }

    public class NodeEventArgs : EventArgs
    {
        public NodeEventArgs(TreeListNode node) { Node = node; }
        public TreeListNode Node { get; }
    }

    public delegate void NodeEventHandler(object sender, NodeEventArgs e);

    public class CustomDrawNodeCellEventArgs : EventArgs
    {
        internal CustomDrawNodeCellEventArgs(TreeListNode node, Graphics g, Rectangle bounds, string text)
        { Node = node; Graphics = g; Bounds = bounds; CellText = text; EditViewInfo = new BaseEditViewInfo(bounds); }
        public TreeListNode Node { get; }
        public Graphics Graphics { get; }
        public Rectangle Bounds { get; }
        public string CellText { get; }
        public BaseEditViewInfo EditViewInfo { get; }
        public bool Handled { get; set; }
    }

    public delegate void CustomDrawNodeCellEventHandler(object sender, CustomDrawNodeCellEventArgs e);

    public class TreeListOptionsView
    {
        readonly TreeList tree;
        internal TreeListOptionsView(TreeList tree) { this.tree = tree; }
        public bool ShowCheckBoxes { get { return tree.CheckBoxes; } set { tree.CheckBoxes = value; tree.ShowChecks(); } }
        /// <summary>
        /// In this stub, ShowIndicator, ShowColumns and the two grid-line options are stored but
        /// change nothing, since there is no indicator, no header row and no grid lines. In
        /// DevExpress they show or hide those parts of the tree list.
        /// </summary>
        public bool ShowIndicator { get; set; } = true;
        public bool ShowColumns { get; set; } = true;
        public bool ShowHorzLines { get; set; } = true;
        public bool ShowVertLines { get; set; } = true;
    }

    public class TreeListOptionsBehavior
    {
        public bool AllowRecursiveNodeChecking { get; set; }
        /// <summary>
        /// No in-place editor ever opens here, whatever Editable, a column's AllowEdit or its
        /// ColumnEdit say. DevExpress opens the column's editor inside a cell when editing is
        /// allowed.
        /// </summary>
        public bool Editable { get; set; } = true;
    }

    /// <summary>Tree of nodes with column values; the first visible column's value is the node's text.</summary>
    public class TreeList : TreeView, ISupportInitialize
    {
        object dataSource;
        IBindingList watched;
        int nextId;
        bool checking;
        ToolTipController toolTips;
        CustomDrawNodeCellEventHandler customDraw;

        public TreeList()
        {
            Columns = new TreeListColumnCollection(this);
            Nodes = new TreeListNodes(this, null);
            OptionsView = new TreeListOptionsView(this);
            HideSelection = false;
            FullRowSelect = true;
        }

        public TreeListColumnCollection Columns { get; }
        public new TreeListNodes Nodes { get; }
        public TreeListOptionsView OptionsView { get; }
        public TreeListOptionsBehavior OptionsBehavior { get; } = new TreeListOptionsBehavior();
        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
        public string KeyFieldName { get; set; } = "ID";
        public string ParentFieldName { get; set; } = "ParentID";
        /// <summary>
        /// This stub stores the state image list but never draws from it. DevExpress shows the
        /// StateImageList image beside each node.
        /// </summary>
        public object StateImageList { get; set; }
        public object SelectImageList { get { return ImageList; } set { ImageList = value as ImageList; } }
        public event NodeEventHandler AfterFocusNode;

        /// <summary>
        /// Handlers run once per node, for the label area only, and CellText is the node's whole
        /// text. DevExpress raises this event for every visible cell of each node, with that cell's
        /// own bounds and text.
        /// </summary>
        public event CustomDrawNodeCellEventHandler CustomDrawNodeCell
        {
            add { customDraw += value; DrawMode = TreeViewDrawMode.OwnerDrawText; }
            remove { customDraw -= value; if (customDraw == null) DrawMode = TreeViewDrawMode.Normal; }
        }

        public ToolTipController ToolTipController
        {
            get { return toolTips; }
            set { toolTips = value; value?.Attach(this); }
        }

        internal int NewId() { return nextId++; }

        public TreeListNode FocusedNode
        {
            get { return SelectedNode == null ? null : (TreeListNode)SelectedNode.Tag; }
            set { SelectedNode = value == null ? null : value.TreeNode; }
        }

        public object DataSource
        {
            get { return dataSource; }
            set
            {
                if (watched != null) watched.ListChanged -= SourceChanged;
                dataSource = value;
                watched = DataAccess.List(value) as IBindingList;
                if (watched != null) watched.ListChanged += SourceChanged;
                if (Columns.Count == 0) PopulateColumns();
                LoadData();
            }
        }

        void SourceChanged(object sender, ListChangedEventArgs e) { LoadData(); }

        void PopulateColumns()
        {
            int i = 0;
            foreach (PropertyDescriptor pd in DataAccess.Fields(dataSource))
            {
                bool key = pd.Name.Equals(KeyFieldName, StringComparison.OrdinalIgnoreCase) || pd.Name.Equals(ParentFieldName, StringComparison.OrdinalIgnoreCase);
                Columns.Add(new TreeListColumn { FieldName = pd.Name, Caption = pd.DisplayName, Name = "col" + pd.Name, VisibleIndex = key ? -1 : i++ });
            }
        }

        /// <summary>Builds the nodes from the rows: a row whose parent key is not found is a root.</summary>
        void LoadData()
        {
            BeginUpdate();
            try
            {
                Nodes.Clear();
                var list = DataAccess.List(dataSource);
                if (list == null) return;
                var byKey = new Dictionary<string, TreeListNode>();
                var pending = new List<KeyValuePair<TreeListNode, string>>();
                foreach (var row in list)
                {
                    var node = new TreeListNode(this, row, null);
                    string key = Convert.ToString(DataAccess.Get(row, KeyFieldName));
                    if (!byKey.ContainsKey(key)) byKey[key] = node;
                    pending.Add(new KeyValuePair<TreeListNode, string>(node, Convert.ToString(DataAccess.Get(row, ParentFieldName))));
                }
                foreach (var p in pending)
                {
                    TreeListNode parent;
                    if (byKey.TryGetValue(p.Value, out parent) && parent != p.Key && !parent.IsUnder(p.Key)) parent.Nodes.Attach(p.Key);
                    else Nodes.Attach(p.Key);
                }
            }
            finally { EndUpdate(); }
        }

        /// <summary>
        /// Each node shows only one value: that of the visible column with the lowest VisibleIndex,
        /// or the value at index 0 when no column is visible. DevExpress draws a cell for every
        /// visible column, so here column Width, MinWidth, captions and headers have no visible
        /// effect.
        /// </summary>
        internal string TextOf(TreeListNode node)
        {
            var col = Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex).FirstOrDefault();
            return Convert.ToString(col != null ? node.GetValue(col) : node.GetValue(0));
        }

        internal void RefreshTexts() { foreach (var n in AllNodes()) n.TreeNode.Text = TextOf(n); }

        internal void ShowChecks() { foreach (var n in AllNodes()) n.TreeNode.Checked = n.CheckState == CheckState.Checked; }

        IEnumerable<TreeListNode> AllNodes()
        {
            var stack = new Stack<TreeListNode>(Nodes);
            while (stack.Count > 0)
            {
                var n = stack.Pop();
                yield return n;
                foreach (var c in n.Nodes) stack.Push(c);
            }
        }

        public void CheckAll() { foreach (var n in AllNodes()) n.CheckState = CheckState.Checked; }
        public void UncheckAll() { foreach (var n in AllNodes()) n.CheckState = CheckState.Unchecked; }
        public new void ExpandAll() { base.ExpandAll(); }
        public List<TreeListNode> GetAllCheckedNodes() { return AllNodes().Where(n => n.CheckState == CheckState.Checked).ToList(); }

        public TreeListHitInfo CalcHitInfo(Point p)
        {
            var h = HitTest(p);
            var node = h.Node == null ? null : (TreeListNode)h.Node.Tag;
            var type = node == null ? HitInfoType.None : h.Location == TreeViewHitTestLocations.Label ? HitInfoType.Cell :
                h.Location == TreeViewHitTestLocations.StateImage ? HitInfoType.StateImage : HitInfoType.Row;
            // For a label hit, Column is always the first visible column, whatever the point's x
            // position. A click on the expand button gives Row, and header hits never occur.
            // DevExpress reports the column under the point, Button for the expand button and
            // Column for headers.
            return new TreeListHitInfo { Node = node, HitInfoType = type, Column = type == HitInfoType.Cell ? FirstColumn() : null };
        }

        TreeListColumn FirstColumn()
        {
            var c = Columns.Where(x => x.Visible).OrderBy(x => x.VisibleIndex).FirstOrDefault();
            return c ?? new TreeListColumn { VisibleIndex = 0 };
        }

        public object ViewInfo { get { return new TreeListViewInfo(this); } }

        public void BeginInit() { }
        public void EndInit() { }

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            base.OnAfterSelect(e);
            if (e.Node != null) AfterFocusNode?.Invoke(this, new NodeEventArgs((TreeListNode)e.Node.Tag));
        }

        protected override void OnBeforeCheck(TreeViewCancelEventArgs e)
        {
            base.OnBeforeCheck(e);
            if (!checking && e.Action != TreeViewAction.Unknown && !CheckBoxes) e.Cancel = true;
        }

        protected override void OnAfterCheck(TreeViewEventArgs e)
        {
            base.OnAfterCheck(e);
            if (checking || e.Node == null) return;
            var node = (TreeListNode)e.Node.Tag;
            node.CheckState = e.Node.Checked ? CheckState.Checked : CheckState.Unchecked;
            if (OptionsBehavior.AllowRecursiveNodeChecking && e.Action != TreeViewAction.Unknown) node.CheckRecursive();
        }

        internal void SetChecked(TreeNode n, bool value)
        {
            checking = true;
            try { if (n.Checked != value) n.Checked = value; } finally { checking = false; }
        }

        protected override void OnDrawNode(DrawTreeNodeEventArgs e)
        {
            base.OnDrawNode(e);
            if (customDraw == null || e.Node == null || e.Bounds.IsEmpty) { e.DrawDefault = true; return; }
            var a = new CustomDrawNodeCellEventArgs((TreeListNode)e.Node.Tag, e.Graphics, e.Bounds, e.Node.Text);
            customDraw(this, a);
            e.DrawDefault = !a.Handled;
        }
    }
}

namespace DevExpress.XtraTreeList.Columns
{
    public class TreeListOptionsColumn
    {
        public bool AllowEdit { get; set; } = true;
        public bool AllowSort { get; set; } = true;
        public bool ReadOnly { get; set; }
    }

    public class TreeListColumn
    {
        int visibleIndex = -1;
        internal TreeList Tree;
        public string Caption { get; set; }
        public string FieldName { get; set; } = "";
        public string Name { get; set; }
        public int MinWidth { get; set; }
        public int Width { get; set; }
        public bool Visible
        {
            get { return visibleIndex >= 0; }
            set { if (value != Visible) VisibleIndex = value ? int.MaxValue : -1; }
        }
        public int VisibleIndex
        {
            get { return visibleIndex; }
            set { visibleIndex = value < 0 ? -1 : value; Tree?.RefreshTexts(); }
        }
        public int AbsoluteIndex { get { return Tree == null ? -1 : Tree.Columns.IndexOf(this); } }
        public AppearanceObject AppearanceHeader { get; } = new AppearanceObject();
        public AppearanceObject AppearanceCell { get; } = new AppearanceObject();
        public TreeListOptionsColumn OptionsColumn { get; } = new TreeListOptionsColumn();
        public RepositoryItem ColumnEdit { get; set; }
    }

    public class TreeListColumnCollection : Collection<TreeListColumn>
    {
        readonly TreeList tree;
        internal TreeListColumnCollection(TreeList tree) { this.tree = tree; }
        public TreeListColumn this[string fieldName]
        {
            get { return this.FirstOrDefault(c => string.Equals(c.FieldName, fieldName, StringComparison.OrdinalIgnoreCase)); }
        }
        public void AddRange(TreeListColumn[] columns) { foreach (var c in columns) Add(c); }
        protected override void InsertItem(int index, TreeListColumn item) { item.Tree = tree; base.InsertItem(index, item); tree.RefreshTexts(); }
    }
}

namespace DevExpress.XtraTreeList.Nodes
{
    public class TreeListNode
    {
        readonly TreeList tree;
        readonly object row;
        readonly object[] values;
        CheckState state;

        internal TreeListNode(TreeList tree, object row, object[] values)
        {
            this.tree = tree;
            this.row = row;
            this.values = values;
            Id = tree.NewId();
            TreeNode = new TreeNode { Tag = this };
            Nodes = new TreeListNodes(tree, this);
        }

        internal TreeNode TreeNode { get; }
        public int Id { get; }
        public TreeList TreeList { get { return tree; } }
        public TreeListNodes Nodes { get; }
        public TreeListNode ParentNode { get; internal set; }
        public bool HasChildren { get { return Nodes.Count > 0; } }
        public object Tag { get; set; }
        public int Level { get { return ParentNode == null ? 0 : ParentNode.Level + 1; } }
        public bool Expanded { get { return TreeNode.IsExpanded; } set { if (value) TreeNode.Expand(); else TreeNode.Collapse(); } }
        public bool Checked { get { return state == CheckState.Checked; } set { CheckState = value ? CheckState.Checked : CheckState.Unchecked; } }
        public int ImageIndex { get { return TreeNode.ImageIndex; } set { TreeNode.ImageIndex = value; } }
        public int SelectImageIndex { get { return TreeNode.SelectedImageIndex; } set { TreeNode.SelectedImageIndex = value; } }

        public CheckState CheckState
        {
            get { return state; }
            set { state = value; tree.SetChecked(TreeNode, value == CheckState.Checked); }
        }

        internal bool IsUnder(TreeListNode other)
        {
            for (var p = ParentNode; p != null; p = p.ParentNode) if (p == other) return true;
            return false;
        }

        /// <summary>After a click: children take this node's state, parents become checked, unchecked or mixed.</summary>
        internal void CheckRecursive()
        {
            foreach (var c in Nodes) { c.CheckState = state; c.CheckRecursive(); }
            for (var p = ParentNode; p != null; p = p.ParentNode)
            {
                var states = p.Nodes.Select(n => n.CheckState).Distinct().ToList();
                p.CheckState = states.Count == 1 ? states[0] : CheckState.Indeterminate;
            }
        }

        int Index(object column)
        {
            if (column is int) return (int)column;
            var c = column as TreeListColumn ?? tree.Columns[Convert.ToString(column)];
            return c == null ? -1 : tree.Columns.IndexOf(c);
        }

        string Field(object column)
        {
            var c = column as TreeListColumn;
            if (c != null) return c.FieldName;
            if (column is int) return (int)column < tree.Columns.Count ? tree.Columns[(int)column].FieldName : null;
            return Convert.ToString(column);
        }

        public object GetValue(object column)
        {
            if (row != null) return DataAccess.Get(row, Field(column));
            int i = Index(column);
            return i >= 0 && i < values.Length ? values[i] : null;
        }

        public void SetValue(object column, object value)
        {
            if (row != null) DataAccess.Set(row, Field(column), value);
            else
            {
                int i = Index(column);
                if (i >= 0 && i < values.Length) values[i] = value;
            }
            TreeNode.Text = tree.TextOf(this);
        }

        /// <summary>
        /// This stub returns the raw value converted to text. DevExpress returns the text the cell
        /// displays, formatted through the column's editor, for example a lookup's display member.
        /// </summary>
        public string GetDisplayText(object column) { return Convert.ToString(GetValue(column)); }
        public void ExpandAll() { TreeNode.ExpandAll(); }
    }

    public class TreeListNodes : IEnumerable<TreeListNode>
    {
        readonly TreeList tree;
        readonly TreeListNode owner;
        readonly List<TreeListNode> list = new List<TreeListNode>();

        internal TreeListNodes(TreeList tree, TreeListNode owner) { this.tree = tree; this.owner = owner; }

        TreeNodeCollection Target { get { return owner == null ? ((TreeView)tree).Nodes : owner.TreeNode.Nodes; } }

        public int Count { get { return list.Count; } }
        public TreeListNode this[int index] { get { return list[index]; } }
        public TreeListNode FirstNode { get { return list.FirstOrDefault(); } }
        public TreeListNode LastNode { get { return list.LastOrDefault(); } }

        /// <summary>Adds an unbound node with one value per column.</summary>
        public TreeListNode Add(params object[] nodeData)
        {
            var n = new TreeListNode(tree, null, nodeData ?? new object[0]);
            Attach(n);
            return n;
        }

        internal void Attach(TreeListNode n)
        {
            n.ParentNode = owner;
            list.Add(n);
            n.TreeNode.Text = tree.TextOf(n);
            Target.Add(n.TreeNode);
            if (n.CheckState == CheckState.Checked) tree.SetChecked(n.TreeNode, true);
            // as the real tree list: a tree that has nodes has a focused one; the first node added gets the focus (AfterFocusNode)
            if (owner == null && tree.FocusedNode == null) tree.FocusedNode = n;
        }

        public void Remove(TreeListNode n) { list.Remove(n); n.TreeNode.Remove(); }

        public void Clear()
        {
            list.Clear();
            Target.Clear();
            if (owner == null) tree.FocusedNode = null;
        }
        public IEnumerator<TreeListNode> GetEnumerator() { return list.ToList().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}

namespace DevExpress.XtraTreeList.Nodes.Operations
{
    public abstract class TreeListOperation
    {
        public abstract void Execute(TreeListNode node);
    }
}

namespace DevExpress.XtraTreeList.ViewInfo
{
    public class CellInfo
    {
        internal CellInfo(Rectangle bounds) { EditorViewInfo = new BaseEditViewInfo(bounds); }
        public BaseEditViewInfo EditorViewInfo { get; }
    }

    public class RowInfo
    {
        internal RowInfo(Rectangle bounds) { Cells = new CellInfoCollection(new CellInfo(bounds)); }
        public CellInfoCollection Cells { get; }
    }

    /// <summary>Cells of a row; every column's cell covers the node's text.</summary>
    public class CellInfoCollection
    {
        readonly CellInfo cell;
        internal CellInfoCollection(CellInfo cell) { this.cell = cell; }
        /// <summary>
        /// Any index gives the same cell, which covers the node's label. In DevExpress, each
        /// visible column has its own cell with its own bounds.
        /// </summary>
        public object this[int index] { get { return cell; } }
    }

    /// <summary>Geometry of the shown rows: one cell per visible column, all over the node's text.</summary>
    public class TreeListViewInfo
    {
        readonly TreeList tree;
        internal TreeListViewInfo(TreeList tree) { this.tree = tree; }

        public RowInfo GetRowInfoByPoint(Point p)
        {
            var n = tree.GetNodeAt(p);
            return new RowInfo(n == null ? Rectangle.Empty : n.Bounds);
        }
    }
}
