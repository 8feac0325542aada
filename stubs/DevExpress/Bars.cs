// Stands in for DevExpress (DevExpress.XtraBars, .Docking, .Docking2010, DevExpress.XtraTab, DevExpress.XtraSplashScreen):
// bars become a WinForms ToolStrip, dock panels plain panels, tab controls a header strip over page panels, the splash
// screen a small modeless "please wait" form; only the members the first-commit screens call.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraBars
{
    public enum BarItemVisibility { Always, Never, OnlyInCustomizing, OnlyInRuntime }
    public enum BarDockStyle { None, Left, Top, Right, Bottom, Standalone }
    [Flags] public enum BarCanDockStyle { Floating = 1, Left = 2, Top = 4, Right = 8, Bottom = 16, Standalone = 32, All = 63 }
    public enum BarItemPaintStyle { Standard, Caption, CaptionInMenu, CaptionGlyph }
    [Flags] public enum BarLinkUserDefines { None = 0, Caption = 1, Glyph = 2, PaintStyle = 4, Width = 8 }

    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item, object link) { Item = item; Link = link; }
        public BarItem Item { get; }
        public object Link { get; }
    }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    /// <summary>A toolbar command, shown as a ToolStripButton that follows Caption, Glyph, Enabled and Visibility.</summary>
    public class BarItem : Component
    {
        string caption;
        bool enabled = true;
        BarItemVisibility visibility;
        Image glyph, largeGlyph;
        internal readonly List<ToolStripItem> Shown = new List<ToolStripItem>();

        public string Caption { get { return caption; } set { caption = value; Update(); } }
        public int Id { get; set; }
        public string Name { get; set; }
        public bool Enabled { get { return enabled; } set { enabled = value; Update(); } }
        public BarItemVisibility Visibility { get { return visibility; } set { visibility = value; Update(); } }
        public Image Glyph { get { return glyph; } set { glyph = value; Update(); } }
        public Image LargeGlyph { get { return largeGlyph; } set { largeGlyph = value; Update(); } }
        public SuperToolTip SuperTip { get; set; }
        public string Hint { get; set; }
        public event ItemClickEventHandler ItemClick;

        public void PerformClick() { ItemClick?.Invoke(this, new ItemClickEventArgs(this, null)); }

        internal ToolStripItem Create()
        {
            var b = new ToolStripButton();
            if (this is BarLargeButtonItem) b.TextImageRelation = TextImageRelation.ImageAboveText;
            b.Click += (s, e) => PerformClick();
            Shown.Add(b);
            Update();
            return b;
        }

        void Update()
        {
            foreach (var b in Shown)
            {
                b.Text = caption;
                b.Image = this is BarLargeButtonItem ? largeGlyph ?? glyph : glyph ?? largeGlyph;
                b.Enabled = enabled;
                b.Visible = visibility != BarItemVisibility.Never && visibility != BarItemVisibility.OnlyInCustomizing;
                b.ToolTipText = SuperTip != null ? SuperTip.Text : Hint;
            }
        }
    }

    public class BarButtonItem : BarItem { }
    public class BarLargeButtonItem : BarButtonItem { }
    /// <summary>
    /// Checked is only stored here. A click neither toggles it nor draws the button checked,
    /// whereas DevExpress's BarCheckItem flips Checked on each click.
    /// </summary>
    public class BarCheckItem : BarItem { public bool Checked { get; set; } }
    public class BarStaticItem : BarItem { }

    public class LinkPersistInfo
    {
        public LinkPersistInfo(BarItem item) { Item = item; }
        public LinkPersistInfo(BarItem item, bool beginGroup) { Item = item; BeginGroup = beginGroup; }
        /// <summary>
        /// The userDefine argument is dropped and only the item and paint style are kept.
        /// DevExpress's LinkPersistInfo keeps it as UserDefine.
        /// </summary>
        public LinkPersistInfo(BarLinkUserDefines userDefine, BarItem item, BarItemPaintStyle paintStyle) { Item = item; PaintStyle = paintStyle; }
        public BarItem Item { get; }
        public bool BeginGroup { get; }
        public BarItemPaintStyle PaintStyle { get; }
    }

    public class BarOptions
    {
        public bool AllowQuickCustomization { get; set; } = true;
        public bool DrawBorder { get; set; } = true;
        public bool DrawDragBorder { get; set; } = true;
        public bool MultiLine { get; set; }
        public bool UseWholeRow { get; set; }
    }

    public class Bar
    {
        public string BarName { get; set; }
        public string Text { get; set; }
        public int DockCol { get; set; }
        public int DockRow { get; set; }
        public BarDockStyle DockStyle { get; set; } = BarDockStyle.Top;
        public BarCanDockStyle CanDockStyle { get; set; } = BarCanDockStyle.All;
        public Point FloatLocation { get; set; }
        public List<LinkPersistInfo> LinksPersistInfo { get; } = new List<LinkPersistInfo>();
        public BarOptions OptionsBar { get; } = new BarOptions();
        /// <summary>
        /// Read only once, when Build runs. Setting it later neither shows nor hides the strip,
        /// unlike DevExpress, where a bar hides as soon as Visible turns false.
        /// </summary>
        public bool Visible { get; set; } = true;
        internal ToolStrip Strip;

        public void AddItem(BarItem item) { LinksPersistInfo.Add(new LinkPersistInfo(item)); }
    }

    /// <summary>Area of the form where bars dock; the top one holds the toolbars.</summary>
    public class BarDockControl : Control
    {
        public BarDockControl() { TabStop = false; }
    }

    /// <summary>Builds a ToolStrip per bar (on EndInit, or when the form loads).</summary>
    public class BarManager : Component, ISupportInitialize
    {
        Control form;
        bool built;

        public BarManager() { }
        public BarManager(IContainer container) { container?.Add(this); }

        public List<Bar> Bars { get; } = new List<Bar>();
        public List<BarDockControl> DockControls { get; } = new List<BarDockControl>();
        public List<BarItem> Items { get; } = new List<BarItem>();
        public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();
        public Bar MainMenu { get; set; }
        public Bar StatusBar { get; set; }
        public int MaxItemId { get; set; }
        public DockManager DockManager { get; set; }
        /// <summary>
        /// These Allow flags are only stored. This stub has no customization menu and no bar
        /// dragging, unlike DevExpress.
        /// </summary>
        public bool AllowCustomization { get; set; }
        public bool AllowMoveBarOnToolbar { get; set; }
        public bool AllowQuickCustomization { get; set; }
        public bool AllowShowToolbarsPopup { get; set; }

        public Control Form
        {
            get { return form; }
            set
            {
                form = value;
                var f = value as Form;
                if (f != null) f.Load += (s, e) => Build();
            }
        }

        public void BeginInit() { }
        public void EndInit() { Build(); }

        void Build()
        {
            // Build runs once per manager, so bars, links or items added after EndInit or the
            // form's Load never appear. DevExpress shows links that are added at runtime.
            if (built || form == null) return;
            built = true;
            var top = DockControls.FirstOrDefault(d => d.Dock == DockStyle.Top);
            // Strips docked Top stack with the last one added outermost, so sorting by falling
            // DockRow puts row 0 on top. With rows 1 and 0, row 1 is added first and row 0 last,
            // so row 0 lands above row 1.
            foreach (var bar in Bars.Where(b => b.Visible).OrderByDescending(b => b.DockRow))
            {
                // Every bar becomes a strip at the top, because DockStyle, DockCol, FloatLocation,
                // MainMenu and StatusBar are not read. A status bar that DevExpress keeps at the
                // bottom of the form shows at the top here.
                var strip = new ToolStrip { GripStyle = ToolStripGripStyle.Hidden, Dock = DockStyle.Top, Text = bar.Text, Name = bar.BarName };
                foreach (var link in bar.LinksPersistInfo)
                {
                    if (link.BeginGroup && strip.Items.Count > 0) strip.Items.Add(new ToolStripSeparator());
                    var item = link.Item.Create();
                    if (link.PaintStyle == BarItemPaintStyle.Caption) item.DisplayStyle = ToolStripItemDisplayStyle.Text;
                    strip.Items.Add(item);
                }
                bar.Strip = strip;
                if (top != null) top.Controls.Add(strip); else form.Controls.Add(strip);
            }
            if (top != null) top.Height = top.Controls.Cast<Control>().Sum(c => c.PreferredSize.Height);
        }
    }
}

namespace DevExpress.XtraBars.Docking
{
    public enum DockingStyle { Float, Top, Bottom, Left, Right, Fill }
    public enum DockVisibility { Visible, Hidden, AutoHide }

    public class DockPanelOptions
    {
        public bool AllowDockAsTabbedDocument { get; set; } = true;
        public bool AllowDockBottom { get; set; } = true;
        public bool AllowDockFill { get; set; } = true;
        public bool AllowDockLeft { get; set; } = true;
        public bool AllowDockRight { get; set; } = true;
        public bool AllowDockTop { get; set; } = true;
        public bool AllowFloating { get; set; } = true;
        public bool FloatOnDblClick { get; set; } = true;
        public bool ShowAutoHideButton { get; set; } = true;
        public bool ShowCloseButton { get; set; } = true;
        public bool ShowMaximizeButton { get; set; } = true;
    }

    /// <summary>A panel docked to a side of the form (or filling it).</summary>
    public class DockPanel : Panel
    {
        DockingStyle dock;
        DockVisibility visibility;

        public new DockingStyle Dock
        {
            get { return dock; }
            set
            {
                dock = value;
                // Float maps to DockStyle.None, which leaves the panel where it is on its parent.
                // DevExpress moves a floating panel into its own window.
                base.Dock = value == DockingStyle.Top ? DockStyle.Top : value == DockingStyle.Bottom ? DockStyle.Bottom :
                    value == DockingStyle.Left ? DockStyle.Left : value == DockingStyle.Right ? DockStyle.Right :
                    value == DockingStyle.Fill ? DockStyle.Fill : DockStyle.None;
            }
        }

        public bool DockedAsTabbedDocument { get; set; }
        public Point FloatLocation { get; set; }
        public Size FloatSize { get; set; }
        public bool FloatVertical { get; set; }
        public Guid ID { get; set; }
        public Size OriginalSize { get; set; }
        public DockingStyle SavedDock { get; set; }
        public int SavedIndex { get; set; }
        public bool SavedMdiDocument { get; set; }
        public DockPanelOptions Options { get; } = new DockPanelOptions();

        public DockVisibility Visibility
        {
            get { return visibility; }
            // AutoHide counts as visible, so the panel stays fully shown. DevExpress collapses an
            // auto-hidden panel to a tab on the form's edge.
            set { visibility = value; Visible = value != DockVisibility.Hidden; }
        }
    }

    public class ControlContainer : Panel
    {
        public ControlContainer() { Dock = DockStyle.Fill; }
    }

    /// <summary>Puts its root panels on the form (the designer may leave them without a parent).</summary>
    public class DockManager : Component, ISupportInitialize
    {
        public DockManager() { }
        public DockManager(IContainer container) { container?.Add(this); }
        public Control Form { get; set; }
        public object MenuManager { get; set; }
        public List<DockPanel> RootPanels { get; } = new List<DockPanel>();
        public List<string> TopZIndexControls { get; } = new List<string>();
        public void BeginInit() { }

        public void EndInit()
        {
            if (Form == null) return;
            foreach (var p in RootPanels.Where(p => p.Parent == null))
            {
                if (p.DockedAsTabbedDocument) p.Dock = DockingStyle.Fill;
                Form.Controls.Add(p);
                if (p.DockedAsTabbedDocument) p.BringToFront(); else p.SendToBack();   // the document fills what the bars leave
            }
        }
    }
}

namespace DevExpress.XtraBars.Docking2010
{
    /// <summary>Kept, not shown: the dock panels it would host are put on the form by DockManager.</summary>
    public class DocumentManager : Component, ISupportInitialize
    {
        public DocumentManager() { }
        public DocumentManager(IContainer container) { container?.Add(this); }
        public ContainerControl ContainerControl { get; set; }
        public Views.BaseView View { get; set; }
        public List<Views.BaseView> ViewCollection { get; } = new List<Views.BaseView>();
        public object MenuManager { get; set; }
        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.XtraBars.Docking2010.Views
{
    public abstract class BaseView : Component, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
    }

    public abstract class BaseDocument : Component, ISupportInitialize
    {
        public string Caption { get; set; }
        public string ControlName { get; set; }
        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.XtraBars.Docking2010.Views.Tabbed
{
    using DevExpress.XtraBars.Docking2010.Views;

    public class TabbedView : BaseView
    {
        public TabbedView() { }
        public TabbedView(IContainer container) { container?.Add(this); }
        public List<DocumentGroup> DocumentGroups { get; } = new List<DocumentGroup>();
        public List<BaseDocument> Documents { get; } = new List<BaseDocument>();
    }

    public class DocumentGroup : Component, ISupportInitialize
    {
        public DocumentGroup() { }
        public DocumentGroup(IContainer container) { container?.Add(this); }
        public List<Document> Items { get; } = new List<Document>();
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class DocumentProperties
    {
        public DefaultBoolean AllowClose { get; set; }
        public DefaultBoolean AllowFloat { get; set; }
        public DefaultBoolean ShowPinButton { get; set; }
    }

    public class Document : BaseDocument
    {
        public Document() { }
        public Document(IContainer container) { container?.Add(this); }
        public Point FloatLocation { get; set; }
        public Size FloatSize { get; set; }
        public DocumentProperties Properties { get; } = new DocumentProperties();
    }
}

namespace DevExpress.XtraTab
{
    public class TabPageChangedEventArgs : EventArgs
    {
        public TabPageChangedEventArgs(XtraTabPage prevPage, XtraTabPage page) { PrevPage = prevPage; Page = page; }
        public XtraTabPage PrevPage { get; }
        public XtraTabPage Page { get; }
    }

    public delegate void TabPageChangedEventHandler(object sender, TabPageChangedEventArgs e);

    public class PageAppearance
    {
        public AppearanceObject Header { get; } = new AppearanceObject();
        public AppearanceObject PageClient { get; } = new AppearanceObject();
    }

    /// <summary>A page: a panel filling the tab control while it is selected.</summary>
    public class XtraTabPage : Panel
    {
        bool pageVisible = true;
        internal XtraTabControl Owner;
        internal ToolStripButton Header;

        public XtraTabPage() { Dock = DockStyle.Fill; Visible = false; }
        public PageAppearance Appearance { get; } = new PageAppearance();
        public bool PageVisible { get { return pageVisible; } set { pageVisible = value; Owner?.VisibilityChanged(this); } }
        /// <summary>
        /// PageEnabled is only stored, so the page and its header stay usable. DevExpress greys out
        /// and blocks a disabled page.
        /// </summary>
        public bool PageEnabled { get; set; } = true;
        public override string Text { get { return base.Text; } set { base.Text = value; if (Header != null) Header.Text = value; } }
    }

    public class XtraTabPageCollection : IEnumerable<XtraTabPage>
    {
        readonly XtraTabControl owner;
        readonly List<XtraTabPage> pages = new List<XtraTabPage>();
        internal XtraTabPageCollection(XtraTabControl owner) { this.owner = owner; }
        public int Count { get { return pages.Count; } }
        public XtraTabPage this[int index] { get { return pages[index]; } }
        public int IndexOf(XtraTabPage page) { return pages.IndexOf(page); }
        public void Add(XtraTabPage page) { pages.Add(page); owner.Added(page); }
        public void AddRange(XtraTabPage[] items) { foreach (var p in items) Add(p); }
        public IEnumerator<XtraTabPage> GetEnumerator() { return pages.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>A strip of page headers over the selected page; ShowTabHeader=False hides the strip.</summary>
    public class XtraTabControl : Panel, ISupportInitialize
    {
        readonly ToolStrip headers = new ToolStrip { GripStyle = ToolStripGripStyle.Hidden, Dock = DockStyle.Top, RenderMode = ToolStripRenderMode.System };
        XtraTabPage selected;
        DefaultBoolean showHeader = DefaultBoolean.Default;

        public XtraTabControl()
        {
            TabPages = new XtraTabPageCollection(this);
            Controls.Add(headers);
        }

        public XtraTabPageCollection TabPages { get; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public PageAppearance AppearancePage { get; } = new PageAppearance();
        public event TabPageChangedEventHandler SelectedPageChanged;

        public DefaultBoolean ShowTabHeader
        {
            get { return showHeader; }
            set { showHeader = value; headers.Visible = value != DefaultBoolean.False; }
        }

        internal void Added(XtraTabPage page)
        {
            page.Owner = this;
            page.Header = new ToolStripButton(page.Text);
            page.Header.Click += (s, e) => SelectedTabPage = page;
            headers.Items.Add(page.Header);
            Controls.Add(page);
            page.BringToFront();
            if (selected == null && page.PageVisible) SelectedTabPage = page;
            Arrange();
        }

        /// <summary>As the real control: hiding the selected page selects the next visible page (else the one before it).</summary>
        internal void VisibilityChanged(XtraTabPage page)
        {
            if (page == selected && !page.PageVisible)
            {
                int i = TabPages.IndexOf(page);
                var other = TabPages.Skip(i + 1).FirstOrDefault(p => p.PageVisible) ?? TabPages.Take(i).Reverse().FirstOrDefault(p => p.PageVisible);
                if (other != null) { SelectedTabPage = other; return; }
            }
            Arrange();
        }

        internal void Arrange()
        {
            foreach (var p in TabPages)
            {
                p.Header.Visible = p.PageVisible;
                p.Header.Checked = p == selected;
                p.Visible = p == selected && p.PageVisible;
            }
        }

        public XtraTabPage SelectedTabPage
        {
            get { return selected; }
            set
            {
                if (value == selected || value == null) return;
                var prev = selected;
                selected = value;
                Arrange();
                SelectedPageChanged?.Invoke(this, new TabPageChangedEventArgs(prev, value));
            }
        }

        public int SelectedTabPageIndex
        {
            get { return selected == null ? -1 : TabPages.IndexOf(selected); }
            set { if (value >= 0 && value < TabPages.Count) SelectedTabPage = TabPages[value]; }
        }

        public void BeginInit() { }
        public void EndInit() { Arrange(); }
    }
}

namespace DevExpress.XtraSplashScreen
{
    /// <summary>Shows a small modeless "please wait" form with a caption and a description.</summary>
    public class SplashScreenManager
    {
        static SplashScreenManager current;
        readonly Form parent;
        Form form;
        Label caption, description;

        /// <summary>
        /// The splash form type and both fade flags are ignored, so the built-in form is always
        /// used.
        /// </summary>
        public SplashScreenManager(Form parentForm, Type splashFormType, bool useFadeIn, bool useFadeOut) { parent = parentForm; }

        public static SplashScreenManager Default { get { return current; } }
        public bool IsSplashFormVisible { get { return form != null && form.Visible; } }

        public void ShowWaitForm()
        {
            if (IsSplashFormVisible) return;
            caption = new Label { Text = "请稍候", Dock = DockStyle.Top, Height = 28, TextAlign = ContentAlignment.MiddleCenter, Font = new Font(Control.DefaultFont, FontStyle.Bold) };
            description = new Label { Text = "正在加载...", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };
            form = new Form
            {
                FormBorderStyle = FormBorderStyle.FixedSingle, ControlBox = false, ShowInTaskbar = false, Size = new Size(260, 90),
                StartPosition = parent != null ? FormStartPosition.CenterParent : FormStartPosition.CenterScreen, TopMost = true
            };
            form.Controls.Add(description);
            form.Controls.Add(caption);
            if (parent != null && parent.IsHandleCreated)
            {
                form.StartPosition = FormStartPosition.Manual;
                form.Location = new Point(parent.Left + (parent.Width - form.Width) / 2, parent.Top + (parent.Height - form.Height) / 2);
            }
            // The form is shown modeless on the calling thread and repaints only when that thread
            // pumps messages, as Application.DoEvents does here. DevExpress runs its wait form on
            // a thread of its own.
            form.Show();
            Application.DoEvents();
        }

        public void CloseWaitForm()
        {
            if (form == null) return;
            form.Close();
            form.Dispose();
            form = null;
        }

        public void SetWaitFormCaption(string text) { if (caption != null) caption.Text = text; Application.DoEvents(); }
        public void SetWaitFormDescription(string text) { if (description != null) description.Text = text; Application.DoEvents(); }

        public static void ShowForm(Form parentForm, Type splashFormType, bool useFadeIn, bool useFadeOut, bool throwExceptionIfAlreadyOpened)
        {
            if (current != null && current.IsSplashFormVisible)
            {
                if (throwExceptionIfAlreadyOpened) throw new InvalidOperationException("The splash form is already shown.");
                return;
            }
            current = new SplashScreenManager(parentForm, splashFormType, useFadeIn, useFadeOut);
            current.ShowWaitForm();
        }

        public static void ShowForm(Form parentForm, Type splashFormType, bool useFadeIn, bool useFadeOut)
        { ShowForm(parentForm, splashFormType, useFadeIn, useFadeOut, false); }

        /// <summary>
        /// closingDelay and parentForm are ignored, and the form closes at once.
        /// </summary>
        public static void CloseForm(bool throwExceptionIfAlreadyClosed, int closingDelay, Form parentForm)
        {
            if (current == null || !current.IsSplashFormVisible)
            {
                if (throwExceptionIfAlreadyClosed) throw new InvalidOperationException("The splash form is not shown.");
                return;
            }
            current.CloseWaitForm();
        }

        public static void CloseForm(bool throwExceptionIfAlreadyClosed) { CloseForm(throwExceptionIfAlreadyClosed, 0, null); }
        public static void CloseForm() { CloseForm(false, 0, null); }
    }
}
