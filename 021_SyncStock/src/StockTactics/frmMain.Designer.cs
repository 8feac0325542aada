namespace Kingdee.StockTactics
{
    partial class frmMain
    {
        /// <summary>
        /// Windows 窗体设计器生成的代码
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
            this.bar1 = new DevExpress.XtraBars.Bar();
            this.barMain = new DevExpress.XtraBars.BarManager();
            this.barMenu = new DevExpress.XtraBars.Bar();
            this.btnAdd = new DevExpress.XtraBars.BarLargeButtonItem();
            this.btnEdit = new DevExpress.XtraBars.BarLargeButtonItem();
            this.btnDelete = new DevExpress.XtraBars.BarLargeButtonItem();
            this.btnSave = new DevExpress.XtraBars.BarLargeButtonItem();
            this.btnCancel = new DevExpress.XtraBars.BarLargeButtonItem();
            this.btnPrint = new DevExpress.XtraBars.BarLargeButtonItem();
            this.btnExport = new DevExpress.XtraBars.BarLargeButtonItem();
            this.btnExit = new DevExpress.XtraBars.BarLargeButtonItem();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.defaultLookSkin = new DevExpress.LookAndFeel.DefaultLookAndFeel();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.groupDeliveryType = new DevExpress.XtraEditors.GroupControl();
            this.chkStock = new System.Windows.Forms.CheckBox();
            this.chkWarehouse = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.lblNotice = new System.Windows.Forms.Label();
            this.radioRegion = new System.Windows.Forms.RadioButton();
            this.radioGoods = new System.Windows.Forms.RadioButton();
            this.radioWebShop = new System.Windows.Forms.RadioButton();
            this.tabMain = new DevExpress.XtraTab.XtraTabControl();
            this.tabPageWebShop = new DevExpress.XtraTab.XtraTabPage();
            this.gridWebShop = new DevExpress.XtraGrid.GridControl();
            this.viewWebShop = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colWebShopID = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colWebShopName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colWDStorage = new DevExpress.XtraGrid.Columns.GridColumn();
            this.lueWDStock = new DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit();
            this.colWDStockName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colWDStockPlace = new DevExpress.XtraGrid.Columns.GridColumn();
            this.tabPageRegion = new DevExpress.XtraTab.XtraTabPage();
            this.xtraTabArea = new DevExpress.XtraTab.XtraTabControl();
            this.tabPageArea = new DevExpress.XtraTab.XtraTabPage();
            this.gridRegion = new DevExpress.XtraGrid.GridControl();
            this.viewArea = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colArea = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colAreaStorage = new DevExpress.XtraGrid.Columns.GridColumn();
            this.lueAreaStock = new DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit();
            this.colAreaStockName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colAreaStockPlace = new DevExpress.XtraGrid.Columns.GridColumn();
            this.tabPageWarehouse = new DevExpress.XtraTab.XtraTabPage();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.treeWarehouse = new DevExpress.XtraTreeList.TreeList();
            this.treeColStock = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.imageList1 = new System.Windows.Forms.ImageList();
            this.splitContainer3 = new System.Windows.Forms.SplitContainer();
            this.lookUpMainStock = new DevExpress.XtraEditors.LookUpEdit();
            this.lookUpFields = new DevExpress.XtraEditors.LookUpEdit();
            this.txtValue = new DevExpress.XtraEditors.TextEdit();
            this.btnQuery = new DevExpress.XtraEditors.SimpleButton();
            this.lblMainStock = new DevExpress.XtraEditors.LabelControl();
            this.lblFields = new DevExpress.XtraEditors.LabelControl();
            this.gridWarehouse = new DevExpress.XtraGrid.GridControl();
            this.viewWarehouse = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colSPItemNumber = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colSPItemName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colSPItemModel = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colSPBarcode = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colSPStockNumber = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colSPStockName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colSPSPNumber = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colSPSPName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.tabPageGoods = new DevExpress.XtraTab.XtraTabPage();
            this.gridGoods = new DevExpress.XtraGrid.GridControl();
            this.viewGoods = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colTitle = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colSKU = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colOuterID = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colItemName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colItemNumber = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colGoodsStorage = new DevExpress.XtraGrid.Columns.GridColumn();
            this.lueGoodsStock = new DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit();
            this.colGoodsStockName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colGoodsStockPlace = new DevExpress.XtraGrid.Columns.GridColumn();
            this.splashMain = new DevExpress.XtraSplashScreen.SplashScreenManager(this, typeof(WaitForm1), true, true);
            ((System.ComponentModel.ISupportInitialize)(this.barMain)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.groupDeliveryType)).BeginInit();
            this.groupDeliveryType.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tabMain)).BeginInit();
            this.tabMain.SuspendLayout();
            this.tabPageWebShop.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridWebShop)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewWebShop)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lueWDStock)).BeginInit();
            this.tabPageRegion.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.xtraTabArea)).BeginInit();
            this.xtraTabArea.SuspendLayout();
            this.tabPageArea.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridRegion)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewArea)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lueAreaStock)).BeginInit();
            this.tabPageWarehouse.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.treeWarehouse)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer3)).BeginInit();
            this.splitContainer3.Panel1.SuspendLayout();
            this.splitContainer3.Panel2.SuspendLayout();
            this.splitContainer3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lookUpMainStock.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lookUpFields.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtValue.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridWarehouse)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewWarehouse)).BeginInit();
            this.tabPageGoods.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridGoods)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewGoods)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lueGoodsStock)).BeginInit();
            this.SuspendLayout();
            // 
            // bar1
            // 
            this.bar1.BarName = "Tools";
            this.bar1.DockCol = 0;
            this.bar1.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.bar1.Text = "Tools";
            // 
            // barMain
            // 
            this.barMain.AllowCustomization = false;
            this.barMain.AllowMoveBarOnToolbar = false;
            this.barMain.AllowQuickCustomization = false;
            this.barMain.AllowShowToolbarsPopup = false;
            this.barMain.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.barMenu});
            this.barMain.DockControls.Add(this.barDockControlTop);
            this.barMain.DockControls.Add(this.barDockControlBottom);
            this.barMain.DockControls.Add(this.barDockControlLeft);
            this.barMain.DockControls.Add(this.barDockControlRight);
            this.barMain.Form = this;
            this.barMain.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.btnAdd,
            this.btnEdit,
            this.btnDelete,
            this.btnSave,
            this.btnCancel,
            this.btnPrint,
            this.btnExport,
            this.btnExit});
            this.barMain.MainMenu = this.barMenu;
            this.barMain.MaxItemId = 17;
            // 
            // barMenu
            // 
            this.barMenu.BarName = "菜单栏";
            this.barMenu.DockCol = 0;
            this.barMenu.DockRow = 0;
            this.barMenu.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.barMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.btnAdd, DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph),
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.btnEdit, DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph),
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.btnDelete, DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnSave),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnCancel),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnPrint, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnExport),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnExit, true)});
            this.barMenu.OptionsBar.AllowQuickCustomization = false;
            this.barMenu.OptionsBar.DrawDragBorder = false;
            this.barMenu.OptionsBar.MultiLine = true;
            this.barMenu.OptionsBar.UseWholeRow = true;
            this.barMenu.Text = "Custom 3";
            // 
            // btnAdd
            // 
            this.btnAdd.Caption = "新增";
            this.btnAdd.Id = 9;
            this.btnAdd.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("btnAdd.LargeGlyph")));
            this.btnAdd.Name = "btnAdd";
            // 
            // btnEdit
            // 
            this.btnEdit.Caption = "修改";
            this.btnEdit.Id = 10;
            this.btnEdit.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("btnEdit.LargeGlyph")));
            this.btnEdit.Name = "btnEdit";
            // 
            // btnDelete
            // 
            this.btnDelete.Caption = "删除";
            this.btnDelete.Id = 11;
            this.btnDelete.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("btnDelete.LargeGlyph")));
            this.btnDelete.Name = "btnDelete";
            // 
            // btnSave
            // 
            this.btnSave.Caption = "保存";
            this.btnSave.Id = 12;
            this.btnSave.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("btnSave.LargeGlyph")));
            this.btnSave.Name = "btnSave";
            // 
            // btnCancel
            // 
            this.btnCancel.Caption = "取消";
            this.btnCancel.Id = 13;
            this.btnCancel.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("btnCancel.LargeGlyph")));
            this.btnCancel.Name = "btnCancel";
            // 
            // btnPrint
            // 
            this.btnPrint.Caption = "打印";
            this.btnPrint.Id = 14;
            this.btnPrint.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("btnPrint.LargeGlyph")));
            this.btnPrint.Name = "btnPrint";
            // 
            // btnExport
            // 
            this.btnExport.Caption = "引出";
            this.btnExport.Id = 15;
            this.btnExport.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("btnExport.LargeGlyph")));
            this.btnExport.Name = "btnExport";
            // 
            // btnExit
            // 
            this.btnExit.Caption = "退出";
            this.btnExit.Id = 16;
            this.btnExit.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("btnExit.LargeGlyph")));
            this.btnExit.Name = "btnExit";
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
            this.barDockControlTop.Size = new System.Drawing.Size(910, 44);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 656);
            this.barDockControlBottom.Size = new System.Drawing.Size(910, 0);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 44);
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 612);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(910, 44);
            this.barDockControlRight.Size = new System.Drawing.Size(0, 612);
            // 
            // defaultLookSkin
            // 
            this.defaultLookSkin.LookAndFeel.SkinName = "Office 2010 Blue";
            // 
            // splitContainer1
            // 
            this.splitContainer1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(207)))), ((int)(((byte)(221)))), ((int)(((byte)(238)))));
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.IsSplitterFixed = true;
            this.splitContainer1.Location = new System.Drawing.Point(0, 44);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.groupDeliveryType);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.tabMain);
            this.splitContainer1.Size = new System.Drawing.Size(910, 612);
            this.splitContainer1.SplitterDistance = 71;
            this.splitContainer1.TabIndex = 10;
            // 
            // groupDeliveryType
            // 
            this.groupDeliveryType.Controls.Add(this.chkStock);
            this.groupDeliveryType.Controls.Add(this.chkWarehouse);
            this.groupDeliveryType.Controls.Add(this.label1);
            this.groupDeliveryType.Controls.Add(this.lblNotice);
            this.groupDeliveryType.Controls.Add(this.radioRegion);
            this.groupDeliveryType.Controls.Add(this.radioGoods);
            this.groupDeliveryType.Controls.Add(this.radioWebShop);
            this.groupDeliveryType.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupDeliveryType.Location = new System.Drawing.Point(0, 0);
            this.groupDeliveryType.Name = "groupDeliveryType";
            this.groupDeliveryType.Size = new System.Drawing.Size(910, 71);
            this.groupDeliveryType.TabIndex = 1;
            this.groupDeliveryType.Text = "智能选仓";
            // 
            // chkStock
            // 
            this.chkStock.AutoSize = true;
            this.chkStock.Location = new System.Drawing.Point(391, 37);
            this.chkStock.Name = "chkStock";
            this.chkStock.Size = new System.Drawing.Size(108, 16);
            this.chkStock.TabIndex = 2;
            this.chkStock.Text = "按分仓仓库设置";
            this.chkStock.UseVisualStyleBackColor = true;
            // 
            // chkWarehouse
            // 
            this.chkWarehouse.AutoSize = true;
            this.chkWarehouse.Location = new System.Drawing.Point(279, 37);
            this.chkWarehouse.Name = "chkWarehouse";
            this.chkWarehouse.Size = new System.Drawing.Size(108, 16);
            this.chkWarehouse.TabIndex = 2;
            this.chkWarehouse.Text = "按分仓仓位设置";
            this.chkWarehouse.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label1.ForeColor = System.Drawing.Color.Blue;
            this.label1.Location = new System.Drawing.Point(538, 50);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(305, 12);
            this.label1.TabIndex = 1;
            this.label1.Text = "2.勾选分仓仓位或分仓仓库设置时，请先维护按地区设置";
            // 
            // lblNotice
            // 
            this.lblNotice.AutoSize = true;
            this.lblNotice.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lblNotice.ForeColor = System.Drawing.Color.Blue;
            this.lblNotice.Location = new System.Drawing.Point(513, 30);
            this.lblNotice.Name = "lblNotice";
            this.lblNotice.Size = new System.Drawing.Size(377, 12);
            this.lblNotice.TabIndex = 1;
            this.lblNotice.Text = "注：1.如未设置仓库，订单下载会自动携带物料属性的默认仓库和仓位";
            // 
            // radioRegion
            // 
            this.radioRegion.AutoSize = true;
            this.radioRegion.Location = new System.Drawing.Point(101, 37);
            this.radioRegion.Name = "radioRegion";
            this.radioRegion.Size = new System.Drawing.Size(83, 16);
            this.radioRegion.TabIndex = 0;
            this.radioRegion.Text = "按地区设置";
            this.radioRegion.UseVisualStyleBackColor = true;
            // 
            // radioGoods
            // 
            this.radioGoods.AutoSize = true;
            this.radioGoods.Location = new System.Drawing.Point(190, 37);
            this.radioGoods.Name = "radioGoods";
            this.radioGoods.Size = new System.Drawing.Size(83, 16);
            this.radioGoods.TabIndex = 0;
            this.radioGoods.Text = "按商品设置";
            this.radioGoods.UseVisualStyleBackColor = true;
            // 
            // radioWebShop
            // 
            this.radioWebShop.AutoSize = true;
            this.radioWebShop.Location = new System.Drawing.Point(12, 37);
            this.radioWebShop.Name = "radioWebShop";
            this.radioWebShop.Size = new System.Drawing.Size(83, 16);
            this.radioWebShop.TabIndex = 0;
            this.radioWebShop.Text = "按网店设置";
            this.radioWebShop.UseVisualStyleBackColor = true;
            // 
            // tabMain
            // 
            this.tabMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabMain.Location = new System.Drawing.Point(0, 0);
            this.tabMain.Name = "tabMain";
            this.tabMain.SelectedTabPage = this.tabPageWebShop;
            this.tabMain.Size = new System.Drawing.Size(910, 537);
            this.tabMain.TabIndex = 3;
            this.tabMain.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.tabPageWebShop,
            this.tabPageRegion,
            this.tabPageGoods});
            // 
            // tabPageWebShop
            // 
            this.tabPageWebShop.Controls.Add(this.gridWebShop);
            this.tabPageWebShop.Name = "tabPageWebShop";
            this.tabPageWebShop.Size = new System.Drawing.Size(904, 508);
            this.tabPageWebShop.Text = "网店";
            // 
            // gridWebShop
            // 
            this.gridWebShop.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridWebShop.Location = new System.Drawing.Point(0, 0);
            this.gridWebShop.MainView = this.viewWebShop;
            this.gridWebShop.MenuManager = this.barMain;
            this.gridWebShop.Name = "gridWebShop";
            this.gridWebShop.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.lueWDStock});
            this.gridWebShop.Size = new System.Drawing.Size(904, 508);
            this.gridWebShop.TabIndex = 1;
            this.gridWebShop.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.viewWebShop});
            // 
            // viewWebShop
            // 
            this.viewWebShop.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colWebShopID,
            this.colWebShopName,
            this.colWDStorage,
            this.colWDStockName,
            this.colWDStockPlace});
            this.viewWebShop.GridControl = this.gridWebShop;
            this.viewWebShop.Name = "viewWebShop";
            this.viewWebShop.OptionsBehavior.CopyToClipboardWithColumnHeaders = false;
            this.viewWebShop.OptionsCustomization.AllowColumnMoving = false;
            this.viewWebShop.OptionsCustomization.AllowFilter = false;
            this.viewWebShop.OptionsCustomization.AllowSort = false;
            this.viewWebShop.OptionsSelection.MultiSelect = true;
            this.viewWebShop.OptionsView.ShowGroupPanel = false;
            // 
            // colWebShopID
            // 
            this.colWebShopID.AppearanceHeader.Options.UseTextOptions = true;
            this.colWebShopID.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colWebShopID.Caption = "网店ID";
            this.colWebShopID.FieldName = "FWebShopID";
            this.colWebShopID.Name = "colWebShopID";
            this.colWebShopID.OptionsColumn.AllowEdit = false;
            this.colWebShopID.Visible = true;
            this.colWebShopID.VisibleIndex = 0;
            this.colWebShopID.Width = 177;
            // 
            // colWebShopName
            // 
            this.colWebShopName.AppearanceHeader.Options.UseTextOptions = true;
            this.colWebShopName.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colWebShopName.Caption = "网店名称";
            this.colWebShopName.FieldName = "FWebShopName";
            this.colWebShopName.Name = "colWebShopName";
            this.colWebShopName.OptionsColumn.AllowEdit = false;
            this.colWebShopName.Visible = true;
            this.colWebShopName.VisibleIndex = 1;
            this.colWebShopName.Width = 177;
            // 
            // colWDStorage
            // 
            this.colWDStorage.AppearanceHeader.Options.UseTextOptions = true;
            this.colWDStorage.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colWDStorage.Caption = "仓库代码";
            this.colWDStorage.ColumnEdit = this.lueWDStock;
            this.colWDStorage.FieldName = "FNumber";
            this.colWDStorage.Name = "colWDStorage";
            this.colWDStorage.OptionsColumn.AllowEdit = false;
            this.colWDStorage.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            this.colWDStorage.Visible = true;
            this.colWDStorage.VisibleIndex = 2;
            this.colWDStorage.Width = 177;
            // 
            // lueWDStock
            // 
            this.lueWDStock.AutoHeight = false;
            this.lueWDStock.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.lueWDStock.Name = "lueWDStock";
            this.lueWDStock.NullText = "";
            // 
            // colWDStockName
            // 
            this.colWDStockName.AppearanceHeader.Options.UseTextOptions = true;
            this.colWDStockName.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colWDStockName.Caption = "仓库名称";
            this.colWDStockName.FieldName = "FStockName";
            this.colWDStockName.Name = "colWDStockName";
            this.colWDStockName.OptionsColumn.AllowEdit = false;
            this.colWDStockName.Visible = true;
            this.colWDStockName.VisibleIndex = 3;
            this.colWDStockName.Width = 177;
            // 
            // colWDStockPlace
            // 
            this.colWDStockPlace.AppearanceCell.Options.UseTextOptions = true;
            this.colWDStockPlace.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.colWDStockPlace.AppearanceHeader.Options.UseTextOptions = true;
            this.colWDStockPlace.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colWDStockPlace.Caption = "仓位";
            this.colWDStockPlace.FieldName = "FSPID";
            this.colWDStockPlace.Name = "colWDStockPlace";
            this.colWDStockPlace.OptionsColumn.AllowEdit = false;
            this.colWDStockPlace.OptionsColumn.AllowMove = false;
            this.colWDStockPlace.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            this.colWDStockPlace.Visible = true;
            this.colWDStockPlace.VisibleIndex = 4;
            this.colWDStockPlace.Width = 100;
            // 
            // tabPageRegion
            // 
            this.tabPageRegion.Controls.Add(this.xtraTabArea);
            this.tabPageRegion.Name = "tabPageRegion";
            this.tabPageRegion.Size = new System.Drawing.Size(904, 508);
            this.tabPageRegion.Text = "地区";
            // 
            // xtraTabArea
            // 
            this.xtraTabArea.Dock = System.Windows.Forms.DockStyle.Fill;
            this.xtraTabArea.Location = new System.Drawing.Point(0, 0);
            this.xtraTabArea.Name = "xtraTabArea";
            this.xtraTabArea.SelectedTabPage = this.tabPageArea;
            this.xtraTabArea.Size = new System.Drawing.Size(904, 508);
            this.xtraTabArea.TabIndex = 0;
            this.xtraTabArea.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.tabPageArea,
            this.tabPageWarehouse});
            // 
            // tabPageArea
            // 
            this.tabPageArea.Controls.Add(this.gridRegion);
            this.tabPageArea.Name = "tabPageArea";
            this.tabPageArea.Size = new System.Drawing.Size(898, 479);
            this.tabPageArea.Text = "地区设置";
            // 
            // gridRegion
            // 
            this.gridRegion.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridRegion.Location = new System.Drawing.Point(0, 0);
            this.gridRegion.MainView = this.viewArea;
            this.gridRegion.MenuManager = this.barMain;
            this.gridRegion.Name = "gridRegion";
            this.gridRegion.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.lueAreaStock});
            this.gridRegion.Size = new System.Drawing.Size(898, 479);
            this.gridRegion.TabIndex = 1;
            this.gridRegion.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.viewArea});
            // 
            // viewArea
            // 
            this.viewArea.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colArea,
            this.colAreaStorage,
            this.colAreaStockName,
            this.colAreaStockPlace});
            this.viewArea.GridControl = this.gridRegion;
            this.viewArea.Name = "viewArea";
            this.viewArea.OptionsBehavior.CopyToClipboardWithColumnHeaders = false;
            this.viewArea.OptionsCustomization.AllowColumnMoving = false;
            this.viewArea.OptionsCustomization.AllowFilter = false;
            this.viewArea.OptionsCustomization.AllowGroup = false;
            this.viewArea.OptionsCustomization.AllowSort = false;
            this.viewArea.OptionsSelection.MultiSelect = true;
            this.viewArea.OptionsView.ShowGroupPanel = false;
            // 
            // colArea
            // 
            this.colArea.AppearanceHeader.Options.UseTextOptions = true;
            this.colArea.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colArea.Caption = "地区";
            this.colArea.FieldName = "FAddress";
            this.colArea.Name = "colArea";
            this.colArea.OptionsColumn.AllowEdit = false;
            this.colArea.Visible = true;
            this.colArea.VisibleIndex = 0;
            // 
            // colAreaStorage
            // 
            this.colAreaStorage.AppearanceHeader.Options.UseTextOptions = true;
            this.colAreaStorage.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colAreaStorage.Caption = "仓库代码";
            this.colAreaStorage.ColumnEdit = this.lueAreaStock;
            this.colAreaStorage.FieldName = "FNumber";
            this.colAreaStorage.Name = "colAreaStorage";
            this.colAreaStorage.OptionsColumn.AllowEdit = false;
            this.colAreaStorage.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            this.colAreaStorage.Visible = true;
            this.colAreaStorage.VisibleIndex = 1;
            // 
            // lueAreaStock
            // 
            this.lueAreaStock.AutoHeight = false;
            this.lueAreaStock.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.lueAreaStock.Name = "lueAreaStock";
            this.lueAreaStock.NullText = "";
            // 
            // colAreaStockName
            // 
            this.colAreaStockName.AppearanceHeader.Options.UseTextOptions = true;
            this.colAreaStockName.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colAreaStockName.Caption = "仓库名称";
            this.colAreaStockName.FieldName = "FStockName";
            this.colAreaStockName.Name = "colAreaStockName";
            this.colAreaStockName.OptionsColumn.AllowEdit = false;
            this.colAreaStockName.Visible = true;
            this.colAreaStockName.VisibleIndex = 2;
            // 
            // colAreaStockPlace
            // 
            this.colAreaStockPlace.AppearanceHeader.Options.UseTextOptions = true;
            this.colAreaStockPlace.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colAreaStockPlace.Caption = "仓位";
            this.colAreaStockPlace.FieldName = "FSPID";
            this.colAreaStockPlace.Name = "colAreaStockPlace";
            this.colAreaStockPlace.OptionsColumn.AllowEdit = false;
            this.colAreaStockPlace.OptionsColumn.AllowMove = false;
            this.colAreaStockPlace.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            this.colAreaStockPlace.Visible = true;
            this.colAreaStockPlace.VisibleIndex = 3;
            // 
            // tabPageWarehouse
            // 
            this.tabPageWarehouse.Controls.Add(this.splitContainer2);
            this.tabPageWarehouse.Name = "tabPageWarehouse";
            this.tabPageWarehouse.Size = new System.Drawing.Size(898, 479);
            this.tabPageWarehouse.Text = "分仓仓位设置";
            // 
            // splitContainer2
            // 
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer2.IsSplitterFixed = true;
            this.splitContainer2.Location = new System.Drawing.Point(0, 0);
            this.splitContainer2.Name = "splitContainer2";
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.Controls.Add(this.treeWarehouse);
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.Controls.Add(this.splitContainer3);
            this.splitContainer2.Size = new System.Drawing.Size(898, 479);
            this.splitContainer2.SplitterDistance = 206;
            this.splitContainer2.SplitterWidth = 1;
            this.splitContainer2.TabIndex = 0;
            // 
            // treeWarehouse
            // 
            this.treeWarehouse.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.treeColStock});
            this.treeWarehouse.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeWarehouse.Location = new System.Drawing.Point(0, 0);
            this.treeWarehouse.Name = "treeWarehouse";
            this.treeWarehouse.OptionsView.ShowIndicator = false;
            this.treeWarehouse.SelectImageList = this.imageList1;
            this.treeWarehouse.Size = new System.Drawing.Size(206, 479);
            this.treeWarehouse.StateImageList = this.imageList1;
            this.treeWarehouse.TabIndex = 0;
            // 
            // treeColStock
            // 
            this.treeColStock.AppearanceHeader.Options.UseTextOptions = true;
            this.treeColStock.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.treeColStock.Caption = "仓库";
            this.treeColStock.FieldName = "仓库";
            this.treeColStock.MinWidth = 49;
            this.treeColStock.Name = "treeColStock";
            this.treeColStock.OptionsColumn.AllowEdit = false;
            this.treeColStock.OptionsColumn.AllowSort = false;
            this.treeColStock.OptionsColumn.ReadOnly = true;
            this.treeColStock.Visible = true;
            this.treeColStock.VisibleIndex = 0;
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "stock.ico");
            this.imageList1.Images.SetKeyName(1, "stockplace.ico");
            // 
            // splitContainer3
            // 
            this.splitContainer3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer3.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer3.IsSplitterFixed = true;
            this.splitContainer3.Location = new System.Drawing.Point(0, 0);
            this.splitContainer3.Name = "splitContainer3";
            this.splitContainer3.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer3.Panel1
            // 
            this.splitContainer3.Panel1.Controls.Add(this.lookUpMainStock);
            this.splitContainer3.Panel1.Controls.Add(this.lookUpFields);
            this.splitContainer3.Panel1.Controls.Add(this.txtValue);
            this.splitContainer3.Panel1.Controls.Add(this.btnQuery);
            this.splitContainer3.Panel1.Controls.Add(this.lblMainStock);
            this.splitContainer3.Panel1.Controls.Add(this.lblFields);
            // 
            // splitContainer3.Panel2
            // 
            this.splitContainer3.Panel2.Controls.Add(this.gridWarehouse);
            this.splitContainer3.Size = new System.Drawing.Size(691, 479);
            this.splitContainer3.SplitterDistance = 39;
            this.splitContainer3.SplitterWidth = 1;
            this.splitContainer3.TabIndex = 0;
            // 
            // lookUpMainStock
            // 
            this.lookUpMainStock.Location = new System.Drawing.Point(87, 10);
            this.lookUpMainStock.MenuManager = this.barMain;
            this.lookUpMainStock.Name = "lookUpMainStock";
            this.lookUpMainStock.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.lookUpMainStock.Properties.NullText = "";
            this.lookUpMainStock.Size = new System.Drawing.Size(142, 20);
            this.lookUpMainStock.TabIndex = 5;
            // 
            // lookUpFields
            // 
            this.lookUpFields.Location = new System.Drawing.Point(298, 10);
            this.lookUpFields.MenuManager = this.barMain;
            this.lookUpFields.Name = "lookUpFields";
            this.lookUpFields.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.lookUpFields.Properties.NullText = "";
            this.lookUpFields.Size = new System.Drawing.Size(100, 20);
            this.lookUpFields.TabIndex = 4;
            // 
            // txtValue
            // 
            this.txtValue.Location = new System.Drawing.Point(404, 10);
            this.txtValue.MenuManager = this.barMain;
            this.txtValue.Name = "txtValue";
            this.txtValue.Size = new System.Drawing.Size(159, 20);
            this.txtValue.TabIndex = 3;
            // 
            // btnQuery
            // 
            this.btnQuery.Location = new System.Drawing.Point(568, 10);
            this.btnQuery.Name = "btnQuery";
            this.btnQuery.Size = new System.Drawing.Size(81, 20);
            this.btnQuery.TabIndex = 2;
            this.btnQuery.Text = "查询";
            // 
            // lblMainStock
            // 
            this.lblMainStock.Location = new System.Drawing.Point(20, 13);
            this.lblMainStock.Name = "lblMainStock";
            this.lblMainStock.Size = new System.Drawing.Size(60, 14);
            this.lblMainStock.TabIndex = 1;
            this.lblMainStock.Text = "设置主仓库";
            // 
            // lblFields
            // 
            this.lblFields.Location = new System.Drawing.Point(244, 12);
            this.lblFields.Name = "lblFields";
            this.lblFields.Size = new System.Drawing.Size(48, 14);
            this.lblFields.TabIndex = 1;
            this.lblFields.Text = "查询条件";
            // 
            // gridWarehouse
            // 
            this.gridWarehouse.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridWarehouse.Location = new System.Drawing.Point(0, 0);
            this.gridWarehouse.MainView = this.viewWarehouse;
            this.gridWarehouse.MenuManager = this.barMain;
            this.gridWarehouse.Name = "gridWarehouse";
            this.gridWarehouse.Size = new System.Drawing.Size(691, 439);
            this.gridWarehouse.TabIndex = 3;
            this.gridWarehouse.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.viewWarehouse});
            // 
            // viewWarehouse
            // 
            this.viewWarehouse.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colSPItemNumber,
            this.colSPItemName,
            this.colSPItemModel,
            this.colSPBarcode,
            this.colSPStockNumber,
            this.colSPStockName,
            this.colSPSPNumber,
            this.colSPSPName});
            this.viewWarehouse.GridControl = this.gridWarehouse;
            this.viewWarehouse.Name = "viewWarehouse";
            this.viewWarehouse.OptionsBehavior.CopyToClipboardWithColumnHeaders = false;
            this.viewWarehouse.OptionsCustomization.AllowColumnMoving = false;
            this.viewWarehouse.OptionsCustomization.AllowFilter = false;
            this.viewWarehouse.OptionsCustomization.AllowGroup = false;
            this.viewWarehouse.OptionsCustomization.AllowSort = false;
            this.viewWarehouse.OptionsSelection.MultiSelect = true;
            this.viewWarehouse.OptionsView.ColumnAutoWidth = false;
            this.viewWarehouse.OptionsView.ShowGroupPanel = false;
            // 
            // colSPItemNumber
            // 
            this.colSPItemNumber.AppearanceHeader.Options.UseTextOptions = true;
            this.colSPItemNumber.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colSPItemNumber.Caption = "物料编码";
            this.colSPItemNumber.FieldName = "FItemNumber";
            this.colSPItemNumber.Name = "colSPItemNumber";
            this.colSPItemNumber.OptionsColumn.AllowEdit = false;
            this.colSPItemNumber.OptionsColumn.AllowMove = false;
            this.colSPItemNumber.Visible = true;
            this.colSPItemNumber.VisibleIndex = 0;
            this.colSPItemNumber.Width = 120;
            // 
            // colSPItemName
            // 
            this.colSPItemName.AppearanceHeader.Options.UseTextOptions = true;
            this.colSPItemName.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colSPItemName.Caption = "物料名称";
            this.colSPItemName.FieldName = "FItemName";
            this.colSPItemName.Name = "colSPItemName";
            this.colSPItemName.OptionsColumn.AllowEdit = false;
            this.colSPItemName.OptionsColumn.AllowMove = false;
            this.colSPItemName.Visible = true;
            this.colSPItemName.VisibleIndex = 1;
            this.colSPItemName.Width = 300;
            // 
            // colSPItemModel
            // 
            this.colSPItemModel.AppearanceHeader.Options.UseTextOptions = true;
            this.colSPItemModel.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colSPItemModel.Caption = "规格型号";
            this.colSPItemModel.FieldName = "FModel";
            this.colSPItemModel.Name = "colSPItemModel";
            this.colSPItemModel.OptionsColumn.AllowEdit = false;
            this.colSPItemModel.OptionsColumn.AllowMove = false;
            this.colSPItemModel.Visible = true;
            this.colSPItemModel.VisibleIndex = 2;
            this.colSPItemModel.Width = 100;
            // 
            // colSPBarcode
            // 
            this.colSPBarcode.AppearanceHeader.Options.UseTextOptions = true;
            this.colSPBarcode.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colSPBarcode.Caption = "条形码";
            this.colSPBarcode.FieldName = "FBarCode";
            this.colSPBarcode.Name = "colSPBarcode";
            this.colSPBarcode.OptionsColumn.AllowEdit = false;
            this.colSPBarcode.OptionsColumn.AllowMove = false;
            this.colSPBarcode.Visible = true;
            this.colSPBarcode.VisibleIndex = 3;
            this.colSPBarcode.Width = 100;
            // 
            // colSPStockNumber
            // 
            this.colSPStockNumber.AppearanceHeader.Options.UseTextOptions = true;
            this.colSPStockNumber.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colSPStockNumber.Caption = "仓库代码";
            this.colSPStockNumber.FieldName = "FNumber";
            this.colSPStockNumber.Name = "colSPStockNumber";
            this.colSPStockNumber.OptionsColumn.AllowEdit = false;
            this.colSPStockNumber.OptionsColumn.AllowMove = false;
            this.colSPStockNumber.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            this.colSPStockNumber.Visible = true;
            this.colSPStockNumber.VisibleIndex = 4;
            this.colSPStockNumber.Width = 90;
            // 
            // colSPStockName
            // 
            this.colSPStockName.AppearanceHeader.Options.UseTextOptions = true;
            this.colSPStockName.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colSPStockName.Caption = "仓库名称";
            this.colSPStockName.FieldName = "FStockName";
            this.colSPStockName.Name = "colSPStockName";
            this.colSPStockName.OptionsColumn.AllowEdit = false;
            this.colSPStockName.OptionsColumn.AllowMove = false;
            this.colSPStockName.Visible = true;
            this.colSPStockName.VisibleIndex = 5;
            this.colSPStockName.Width = 160;
            // 
            // colSPSPNumber
            // 
            this.colSPSPNumber.Caption = "仓位代码";
            this.colSPSPNumber.FieldName = "FSPNumber";
            this.colSPSPNumber.Name = "colSPSPNumber";
            this.colSPSPNumber.OptionsColumn.AllowEdit = false;
            this.colSPSPNumber.OptionsColumn.AllowMove = false;
            this.colSPSPNumber.OptionsColumn.ReadOnly = true;
            this.colSPSPNumber.Visible = true;
            this.colSPSPNumber.VisibleIndex = 6;
            // 
            // colSPSPName
            // 
            this.colSPSPName.AppearanceCell.Options.UseTextOptions = true;
            this.colSPSPName.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.colSPSPName.AppearanceHeader.Options.UseTextOptions = true;
            this.colSPSPName.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colSPSPName.Caption = "仓位名称";
            this.colSPSPName.FieldName = "FSPName";
            this.colSPSPName.Name = "colSPSPName";
            this.colSPSPName.OptionsColumn.AllowEdit = false;
            this.colSPSPName.OptionsColumn.AllowMove = false;
            this.colSPSPName.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            this.colSPSPName.Visible = true;
            this.colSPSPName.VisibleIndex = 7;
            this.colSPSPName.Width = 90;
            // 
            // tabPageGoods
            // 
            this.tabPageGoods.Controls.Add(this.gridGoods);
            this.tabPageGoods.Name = "tabPageGoods";
            this.tabPageGoods.Size = new System.Drawing.Size(904, 508);
            this.tabPageGoods.Text = "商品";
            // 
            // gridGoods
            // 
            this.gridGoods.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridGoods.Location = new System.Drawing.Point(0, 0);
            this.gridGoods.MainView = this.viewGoods;
            this.gridGoods.MenuManager = this.barMain;
            this.gridGoods.Name = "gridGoods";
            this.gridGoods.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.lueGoodsStock});
            this.gridGoods.Size = new System.Drawing.Size(904, 508);
            this.gridGoods.TabIndex = 0;
            this.gridGoods.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.viewGoods});
            // 
            // viewGoods
            // 
            this.viewGoods.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colTitle,
            this.colSKU,
            this.colOuterID,
            this.colItemName,
            this.colItemNumber,
            this.colGoodsStorage,
            this.colGoodsStockName,
            this.colGoodsStockPlace});
            this.viewGoods.GridControl = this.gridGoods;
            this.viewGoods.Name = "viewGoods";
            this.viewGoods.OptionsBehavior.CopyToClipboardWithColumnHeaders = false;
            this.viewGoods.OptionsCustomization.AllowColumnMoving = false;
            this.viewGoods.OptionsCustomization.AllowFilter = false;
            this.viewGoods.OptionsCustomization.AllowGroup = false;
            this.viewGoods.OptionsCustomization.AllowSort = false;
            this.viewGoods.OptionsSelection.MultiSelect = true;
            this.viewGoods.OptionsView.ColumnAutoWidth = false;
            this.viewGoods.OptionsView.ShowGroupPanel = false;
            // 
            // colTitle
            // 
            this.colTitle.AppearanceHeader.Options.UseTextOptions = true;
            this.colTitle.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colTitle.Caption = "商品名称";
            this.colTitle.FieldName = "FTitle";
            this.colTitle.Name = "colTitle";
            this.colTitle.OptionsColumn.AllowEdit = false;
            this.colTitle.Visible = true;
            this.colTitle.VisibleIndex = 0;
            this.colTitle.Width = 400;
            // 
            // colSKU
            // 
            this.colSKU.AppearanceHeader.Options.UseTextOptions = true;
            this.colSKU.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colSKU.Caption = "商品SKU";
            this.colSKU.FieldName = "FSkuName";
            this.colSKU.Name = "colSKU";
            this.colSKU.OptionsColumn.AllowEdit = false;
            this.colSKU.Visible = true;
            this.colSKU.VisibleIndex = 1;
            this.colSKU.Width = 80;
            // 
            // colOuterID
            // 
            this.colOuterID.AppearanceHeader.Options.UseTextOptions = true;
            this.colOuterID.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colOuterID.Caption = "商家编码";
            this.colOuterID.FieldName = "FOuterID";
            this.colOuterID.Name = "colOuterID";
            this.colOuterID.OptionsColumn.AllowEdit = false;
            this.colOuterID.OptionsColumn.AllowMove = false;
            this.colOuterID.Visible = true;
            this.colOuterID.VisibleIndex = 2;
            this.colOuterID.Width = 100;
            // 
            // colItemName
            // 
            this.colItemName.AppearanceHeader.Options.UseTextOptions = true;
            this.colItemName.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colItemName.Caption = "物料名称";
            this.colItemName.FieldName = "FItemName";
            this.colItemName.Name = "colItemName";
            this.colItemName.OptionsColumn.AllowEdit = false;
            this.colItemName.Visible = true;
            this.colItemName.VisibleIndex = 3;
            this.colItemName.Width = 200;
            // 
            // colItemNumber
            // 
            this.colItemNumber.AppearanceHeader.Options.UseTextOptions = true;
            this.colItemNumber.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colItemNumber.Caption = "物料编码";
            this.colItemNumber.FieldName = "FItemNumber";
            this.colItemNumber.Name = "colItemNumber";
            this.colItemNumber.OptionsColumn.AllowEdit = false;
            this.colItemNumber.OptionsColumn.AllowMove = false;
            this.colItemNumber.Visible = true;
            this.colItemNumber.VisibleIndex = 4;
            this.colItemNumber.Width = 90;
            // 
            // colGoodsStorage
            // 
            this.colGoodsStorage.AppearanceHeader.Options.UseTextOptions = true;
            this.colGoodsStorage.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colGoodsStorage.Caption = "仓库代码";
            this.colGoodsStorage.ColumnEdit = this.lueGoodsStock;
            this.colGoodsStorage.FieldName = "FNumber";
            this.colGoodsStorage.Name = "colGoodsStorage";
            this.colGoodsStorage.OptionsColumn.AllowEdit = false;
            this.colGoodsStorage.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            this.colGoodsStorage.Visible = true;
            this.colGoodsStorage.VisibleIndex = 5;
            this.colGoodsStorage.Width = 90;
            // 
            // lueGoodsStock
            // 
            this.lueGoodsStock.AutoHeight = false;
            this.lueGoodsStock.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.lueGoodsStock.Name = "lueGoodsStock";
            this.lueGoodsStock.NullText = "";
            // 
            // colGoodsStockName
            // 
            this.colGoodsStockName.AppearanceHeader.Options.UseTextOptions = true;
            this.colGoodsStockName.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colGoodsStockName.Caption = "仓库名称";
            this.colGoodsStockName.FieldName = "FStockName";
            this.colGoodsStockName.Name = "colGoodsStockName";
            this.colGoodsStockName.OptionsColumn.AllowEdit = false;
            this.colGoodsStockName.Visible = true;
            this.colGoodsStockName.VisibleIndex = 6;
            this.colGoodsStockName.Width = 160;
            // 
            // colGoodsStockPlace
            // 
            this.colGoodsStockPlace.AppearanceCell.Options.UseTextOptions = true;
            this.colGoodsStockPlace.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.colGoodsStockPlace.AppearanceHeader.Options.UseTextOptions = true;
            this.colGoodsStockPlace.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colGoodsStockPlace.Caption = "仓位";
            this.colGoodsStockPlace.FieldName = "FSPID";
            this.colGoodsStockPlace.Name = "colGoodsStockPlace";
            this.colGoodsStockPlace.OptionsColumn.AllowEdit = false;
            this.colGoodsStockPlace.OptionsColumn.AllowMove = false;
            this.colGoodsStockPlace.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            this.colGoodsStockPlace.Visible = true;
            this.colGoodsStockPlace.VisibleIndex = 7;
            this.colGoodsStockPlace.Width = 90;
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(910, 656);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "智能选仓设置";
            ((System.ComponentModel.ISupportInitialize)(this.barMain)).EndInit();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.groupDeliveryType)).EndInit();
            this.groupDeliveryType.ResumeLayout(false);
            this.groupDeliveryType.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tabMain)).EndInit();
            this.tabMain.ResumeLayout(false);
            this.tabPageWebShop.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridWebShop)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewWebShop)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lueWDStock)).EndInit();
            this.tabPageRegion.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.xtraTabArea)).EndInit();
            this.xtraTabArea.ResumeLayout(false);
            this.tabPageArea.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridRegion)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewArea)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lueAreaStock)).EndInit();
            this.tabPageWarehouse.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
            this.splitContainer2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.treeWarehouse)).EndInit();
            this.splitContainer3.Panel1.ResumeLayout(false);
            this.splitContainer3.Panel1.PerformLayout();
            this.splitContainer3.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer3)).EndInit();
            this.splitContainer3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.lookUpMainStock.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lookUpFields.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtValue.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridWarehouse)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewWarehouse)).EndInit();
            this.tabPageGoods.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridGoods)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewGoods)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lueGoodsStock)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
