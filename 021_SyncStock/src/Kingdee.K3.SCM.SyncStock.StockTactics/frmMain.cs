/*
 * A Windows Forms screen for editing the rules that map web shops, areas or goods to a warehouse
 * and, optionally, a storage place. Three grids are bound to in-memory lists of those settings,
 * and a fourth grid and a tree show warehouse data. The constructor creates the business object
 * and the lists, binds the grids and wires the events. LoadDatas then reads the stored tactic
 * type, the stocks and the settings, and works out the toolbar state for each tactic type.
 * SetButtonEnabled pushes the current type's state to the toolbar, and the shared helpers build
 * the stock and storage-place lookups used by all three grids.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Container;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraTab;
using DevExpress.XtraSplashScreen;
using Kingdee.SyncStock.Common;
using Kingdee.SyncStock.VBAdapter;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.ViewInfo;
using System.Data;

namespace Kingdee.StockTactics
{
	public partial class frmMain : Form
	{
		/// <summary>
		/// Set to true only while LoadTacticsType changes the radio buttons and checkboxes from
		/// stored data, and set back to false when it finishes.
		/// </summary>
		private bool _syncTypeCheck;
		private bool _syncStockCheck;
		/// <summary>
		/// Warehouse mode read from TacticsBLL: 1 shows the storage-place columns, 2 hides them,
		/// and any positive value shows the warehouse tab header.
		/// </summary>
		private int _lastWareType;

		private string _propsString;
		private string _ip;
		private string _machineName;
		/// <summary>
		/// The current tactic, used as the key into _dctControlArgs whenever toolbar state is read
		/// or changed.
		/// </summary>
		private TacticsType _tacticsType;

		private readonly KdEBCGLView _kdEBCGLView;
		private readonly KISLicenseManager _licenseManager;
		private readonly TacticsBLL _tacticsBll;
		private readonly List<WebShopToStock> _webShopSetting;
		private readonly List<AreaToStock> _areaSetting;
		private readonly List<GoodsToStock> _goodsSetting;
		/// <summary>
		/// Holds one ControlArgs per TacticsType value, filled by InitControlArgs, so lookups by
		/// _tacticsType always find an entry.
		/// </summary>
		private readonly Dictionary<TacticsType, ControlArgs> _dctControlArgs;
		private readonly List<BaseStock> _copyShopSettings;
		private readonly List<BaseStock> _copyAreaSettings;
		private readonly List<BaseStock> _copyGoodsSettings;
		private bool _bChangeArea;
		private bool _bChangeStock;
		private bool _isFillTreeNode;

		/// <summary>
		/// Collects every stock returned by GetAllStocks, including those filtered out of the
		/// lookups; LoadDatas appends to it and does not clear it.
		/// </summary>
		private readonly List<Stock> _allStocks;
		//仓储仓位设置数据
		private readonly List<WarehouseItem> _warehouseSettings;
		private readonly Dictionary<int, WarehouseItems> _dctWarehouses;
		private readonly WarehouseItems _stockItems;

		private System.ComponentModel.IContainer components;
		private Bar bar1;
		private BarManager barMain;
		private BarDockControl barDockControlTop;
		private BarDockControl barDockControlBottom;
		private BarDockControl barDockControlLeft;
		private BarDockControl barDockControlRight;
		private Bar barMenu;
		private BarLargeButtonItem btnAdd;
		private BarLargeButtonItem btnEdit;
		private BarLargeButtonItem btnDelete;
		private BarLargeButtonItem btnSave;
		private BarLargeButtonItem btnCancel;
		private BarLargeButtonItem btnPrint;
		private BarLargeButtonItem btnExport;
		private BarLargeButtonItem btnExit;
		private DefaultLookAndFeel defaultLookSkin;
		private SplitContainer splitContainer1;
		private GroupControl groupDeliveryType;
		private RadioButton radioRegion;
		private RadioButton radioGoods;
		private RadioButton radioWebShop;
		private XtraTabControl tabMain;
		private XtraTabPage tabPageWebShop;
		private GridControl gridWebShop;
		private GridView viewWebShop;
		private GridColumn colWebShopID;
		private GridColumn colWebShopName;
		private GridColumn colWDStorage;
		private RepositoryItemLookUpEdit lueWDStock;
		private GridColumn colWDStockName;
		private XtraTabPage tabPageRegion;
		private XtraTabPage tabPageGoods;
		private GridControl gridGoods;
		private GridView viewGoods;
		private GridColumn colTitle;
		private GridColumn colSKU;
		private GridColumn colItemName;
		private GridColumn colGoodsStorage;
		private GridColumn colGoodsStockName;
		private RepositoryItemLookUpEdit lueGoodsStock;
		private GridColumn colOuterID;
		private GridColumn colItemNumber;
		private GridColumn colWDStockPlace;
		private GridColumn colGoodsStockPlace;
		private Label lblNotice;
		private XtraTabControl xtraTabArea;
		private XtraTabPage tabPageArea;
		private GridControl gridRegion;
		private GridView viewArea;
		private GridColumn colArea;
		private GridColumn colAreaStorage;
		private RepositoryItemLookUpEdit lueAreaStock;
		private GridColumn colAreaStockName;
		private GridColumn colAreaStockPlace;
		private XtraTabPage tabPageWarehouse;
		private CheckBox chkWarehouse;
		private Label label1;
		private SplitContainer splitContainer2;
		private ImageList imageList1;
		private SplitContainer splitContainer3;
		private GridControl gridWarehouse;
		private GridView viewWarehouse;
		private GridColumn colSPItemNumber;
		private GridColumn colSPItemName;
		private GridColumn colSPItemModel;
		private GridColumn colSPBarcode;
		private GridColumn colSPStockNumber;
		private GridColumn colSPStockName;
		private GridColumn colSPSPName;
		private LabelControl lblFields;
		private SimpleButton btnQuery;
		private TextEdit txtValue;
		private LookUpEdit lookUpFields;
		private LookUpEdit lookUpMainStock;
		private LabelControl lblMainStock;
		private GridColumn colSPSPNumber;
		private TreeList treeWarehouse;
		private TreeListColumn treeColStock;
		private CheckBox chkStock;
		private SplashScreenManager splashMain;

        /// <summary>
        /// The lists are created before the grids are bound to them, and InitControlArgs runs
        /// before any SetButtonEnabled call, because that method indexes _dctControlArgs directly.
        /// </summary>
        public frmMain()
		{
			InitializeComponent();
			KeyPreview = true;
			WindowState = FormWindowState.Maximized;

			_tacticsBll = new TacticsBLL();
			_kdEBCGLView = new KdEBCGLView();
			_licenseManager = new KISLicenseManager();
			_webShopSetting = new List<WebShopToStock>();
			_areaSetting = new List<AreaToStock>();
			_goodsSetting = new List<GoodsToStock>();
			_dctControlArgs = new Dictionary<TacticsType, ControlArgs>();
			_copyShopSettings = new List<BaseStock>();
			_copyAreaSettings = new List<BaseStock>();
			_copyGoodsSettings = new List<BaseStock>();

			_allStocks = new List<Stock>();
			_warehouseSettings = new List<WarehouseItem>();
			_dctWarehouses = new Dictionary<int, WarehouseItems>();
			_stockItems = new WarehouseItems();
            
            // Each grid is bound to the same readonly list instance that the Load methods fill
            // later, so filling the list fills the grid without rebinding.
            gridWebShop.DataSource = _webShopSetting;
			gridRegion.DataSource = _areaSetting;
			gridGoods.DataSource = _goodsSetting;
			//仓储仓位设置数据绑定
			gridWarehouse.DataSource = _warehouseSettings;

			// The 40-pixel indicator column leaves room for the row numbers drawn by
			// DrawRowIndicator.
			viewWebShop.IndicatorWidth = 40;
			viewArea.IndicatorWidth = 40;
			viewGoods.IndicatorWidth = 40;
			viewWarehouse.IndicatorWidth = 40;

			// 仓位树提示
			treeWarehouse.ToolTipController = new DevExpress.Utils.ToolTipController();
			treeWarehouse.ToolTipController.GetActiveObjectInfo += new DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventHandler(ToolTipController_GetActiveObjectInfo);
			// Tab headers are hidden, so the page is chosen only in code through
			// SelectedTabPageIndex in LoadTacticsType.
			tabMain.ShowTabHeader = DefaultBoolean.False;
            
            InitControlArgs();
			RegisterEvent();
		}

		/// <summary>
		/// Keeps the raw property string and writes to MidData.strConnection the text inside the
		/// first pair of braces, minus the provider part. Example: "{Data Source=S;Provider=P;User
		/// ID=u}" gives providerIdx 14 and userIdx 25, so the 11 characters "Provider=P;" are
		/// removed, leaving "Data Source=S;User ID=u".
		/// </summary>
		public void ParseConnectionString(string propsString)
		{
			_propsString = propsString;

            // The IP and machine name are kept in fields alongside the raw string.
            _ip = Utility.GetConnProperty(propsString, "IP");
            _machineName = Utility.GetConnProperty(propsString, "MachineName");

			// 去掉大括号
			string tmpPropString = Regex.Match(propsString, @"(?<={)[^}]+", RegexOptions.IgnoreCase).Value;
			// 去掉 Provider | User | Integrated Security 格式数据
			int providerIdx = tmpPropString.IndexOf("Provider");
			if (providerIdx >= 0)
			{
				int userIdx = tmpPropString.IndexOf("User");
				// When no "User" key is present, the removal stops at "Integrated Security"
				// instead.
				if (userIdx < 0)
				{
					userIdx = tmpPropString.IndexOf("Integrated Security");
				}
				MidData.strConnection = tmpPropString.Remove(providerIdx, userIdx - providerIdx);
			}
			else
			{
				MidData.strConnection = tmpPropString;
			}
		}

		/// <summary>
		/// Every enum value gets an entry; only None starts with Add disabled, and the other flags
		/// keep ControlArgs' defaults until LoadDatas sets them.
		/// </summary>
		private void InitControlArgs()
		{
			Array types = Enum.GetValues(typeof (TacticsType));
			foreach (TacticsType type in types)
			{
				_dctControlArgs[type] = new ControlArgs();
				_dctControlArgs[type].AddEnabled = type != TacticsType.None;
			}
		}

		/// <summary>
		/// Each of the three setting grids gets the same five view events plus a change handler on
		/// its stock lookup.
		/// </summary>
		private void RegisterEvent()
		{
			btnAdd.ItemClick += btnAdd_ItemClick;
			btnDelete.ItemClick += btnDelete_ItemClick;
			btnEdit.ItemClick += btnEdit_ItemClick;
			btnExit.ItemClick += btnExit_ItemClick;
			btnExport.ItemClick += btnExport_ItemClick;
			btnPrint.ItemClick += btnPrint_ItemClick;
			btnSave.ItemClick += btnSave_ItemClick;
			btnCancel.ItemClick += btnCancel_ItemClick;

			radioGoods.CheckedChanged += radioGoods_CheckedChanged;
			radioRegion.CheckedChanged += radioRegion_CheckedChanged;
			radioWebShop.CheckedChanged += radioWebShop_CheckedChanged;

			viewWebShop.RowCellClick += viewWebShop_RowCellClick;
			viewWebShop.CustomDrawRowIndicator += viewWebShop_CustomDrawRowIndicator;
			viewWebShop.KeyDown += viewWebShop_KeyDown;
			viewWebShop.ShowingEditor += viewWebShop_ShowingEditor;
			viewWebShop.CustomRowCellEdit += viewWebShop_CustomRowCellEdit;
			lueWDStock.EditValueChanged += lueWDStock_EditValueChanged;

			viewArea.RowCellClick += viewArea_RowCellClick;
			viewArea.CustomDrawRowIndicator += viewArea_CustomDrawRowIndicator;
			viewArea.KeyDown += viewArea_KeyDown;
			viewArea.ShowingEditor += viewArea_ShowingEditor;
			viewArea.CustomRowCellEdit += viewArea_CustomRowCellEdit;
			lueAreaStock.EditValueChanged += lueAreaStock_EditValueChanged;

			viewGoods.RowCellClick += viewGoods_RowCellClick;
			viewGoods.CustomDrawRowIndicator += viewGoods_CustomDrawRowIndicator;
			viewGoods.KeyDown += viewGoods_KeyDown;
			viewGoods.ShowingEditor += viewGoods_ShowingEditor;
			viewGoods.CustomRowCellEdit += viewGoods_CustomRowCellEdit;
			lueGoodsStock.EditValueChanged += lueGoodsStock_EditValueChanged;

			treeWarehouse.CustomDrawNodeCell += treeWarehouse_CustomDrawNodeCell;
			treeWarehouse.AfterFocusNode += treeWarehouse_AfterFocusNode;
			chkWarehouse.CheckedChanged += ChkWarehouse_CheckedChanged;

			xtraTabArea.SelectedPageChanged += xtraTabArea_SelectedPageChanged;
			viewWarehouse.CustomDrawRowIndicator += viewWarehouse_CustomDrawRowIndicator;

			btnQuery.Click += btnQuery_Click;
			lookUpMainStock.EditValueChanged += lookUpMainStock_EditValueChanged;
			chkStock.CheckedChanged += ChkStock_CheckedChanged;

			Load += frmMain_Load;
			KeyDown += frmMain_KeyDown;
			FormClosing += frmMain_FormClosing;
		}

		#region 加载界面数据
		/// <summary>
		/// Maps the stored tactic to a radio button and tab page: WebShop 0, Area 1, Goods 2. Any
		/// other value shows page 0 without checking a radio. It then applies the warehouse mode.
		/// </summary>
		private void LoadTacticsType()
		{
			_tacticsType = _tacticsBll.GetTacticsType();
			_syncTypeCheck = true;
			switch (_tacticsType)
			{
				case TacticsType.WebShop:
					radioWebShop.Checked = true;
					tabMain.SelectedTabPageIndex = 0;
					break;
				case TacticsType.Area:
					radioRegion.Checked = true;
					tabMain.SelectedTabPageIndex = 1;
					break;
				case TacticsType.Goods:
					radioGoods.Checked = true;
					tabMain.SelectedTabPageIndex = 2;
					break;
				default:
					tabMain.SelectedTabPageIndex = 0;
					break;
			}

			// 分仓模式
			_lastWareType = _tacticsBll.GetWarehouseType();
			// Mode 1 works at storage-place level: the place columns are shown and the checkbox
			// can only be used when the tactic is Area.
			if (_lastWareType == 1)
			{
				chkWarehouse.Enabled = _tacticsType == TacticsType.Area;
				chkWarehouse.Checked = true;
				colSPSPNumber.Visible = true;
				colSPSPName.Visible = true;
				tabPageWarehouse.Text = "分仓仓位设置";
			}
			else if (_lastWareType == 2)
			{
				// Mode 2 works at warehouse level: the place columns and the main-stock filter are
				// hidden.
				chkStock.Enabled = _tacticsType == TacticsType.Area;
				chkStock.Checked = true;
				colSPSPNumber.Visible = false;
				colSPSPName.Visible = false;
				lblMainStock.Visible = false;
				lookUpMainStock.Visible = false;
				//调整位置
				lblFields.Left = lblMainStock.Left;
				// The query controls move left into the space of the hidden main-stock filter.
				// Each control starts 6 pixels after the right edge of the one before it.
				lookUpFields.Left = lblFields.Left + lblFields.Width + 6;
				txtValue.Left = lookUpFields.Left + lookUpFields.Width + 6;
				btnQuery.Left = txtValue.Left + txtValue.Width + 6;
				tabPageWarehouse.Text = "分仓仓库设置";
			}

			// For mode 0 the tab header stays hidden; modes other than 1 and 2 leave both
			// checkboxes unchecked.
			xtraTabArea.ShowTabHeader = _lastWareType > 0 ? DefaultBoolean.True : DefaultBoolean.False;

			_syncTypeCheck = false;
		}

		/// <summary>
		/// Cancel follows SaveEnabled, so it is available exactly when there is something to save.
		/// chkStock copies chkWarehouse's enabled state, which is true only for the Area tactic.
		/// </summary>
		private void SetButtonEnabled()
		{
			ControlArgs args = _dctControlArgs[_tacticsType];
			btnAdd.Enabled = args.AddEnabled;
			btnCancel.Enabled = args.SaveEnabled;
			btnDelete.Enabled = args.DeleteEnabled;
			btnEdit.Enabled = args.EditEnabled;
			btnSave.Enabled = args.SaveEnabled;
			chkWarehouse.Enabled = _tacticsType == TacticsType.Area;
			chkStock.Enabled = chkWarehouse.Enabled;
		}

		/// <summary>
		/// Returns the current tactic to a browse state: the stock and place columns become
		/// read-only, Add is on, Save, Cancel and edit mode are off, and Edit and Delete follow the
		/// enabled argument.
		/// </summary>
		private void SetButtonEnabled(bool enabled, GridColumn colStock, GridColumn colStockPlace)
		{
			colStock.OptionsColumn.AllowEdit = false;
			colStockPlace.OptionsColumn.AllowEdit = false;
			_dctControlArgs[_tacticsType].AddEnabled = true;
			_dctControlArgs[_tacticsType].EditEnabled = enabled;
			_dctControlArgs[_tacticsType].SaveEnabled = false;
			_dctControlArgs[_tacticsType].DeleteEnabled = enabled;
			_dctControlArgs[_tacticsType].IsEdit = false;

			SetButtonEnabled();
		}

		/// <summary>
		/// LoadTacticsType runs first so _tacticsType is set before the closing SetButtonEnabled
		/// reads it.
		/// </summary>
		private void LoadDatas()
		{
			LoadTacticsType();

			List<Stock> stocks = _tacticsBll.GetAllStocks();
			_allStocks.AddRange(stocks);
			// Only stocks with FDetail true and FTypeID 1 are offered, and the same filtered list
			// serves all three lookups.
			List<Stock> warehouses = stocks.FindAll(s => s.FDetail && s.FTypeID == 1);
			BindStock(lueWDStock, warehouses);
			LoadWebShopStockSetting();

			BindStock(lueAreaStock, warehouses);
			LoadAreaStockSetting();
            
			BindStock(lueGoodsStock, warehouses);
			LoadGoodsStockSetting();

			// Recomputes every tactic's flags, not just the current one. Edit and Delete are on
			// only when that tactic's list has rows, and None has everything off.
			foreach (KeyValuePair<TacticsType, ControlArgs> control in _dctControlArgs)
			{
				ControlArgs control1 = control.Value;
				control1.IsEdit = false;
				switch (control.Key)
				{
					case TacticsType.None:
						control1.AddEnabled = false;
						control1.DeleteEnabled = false;
						control1.EditEnabled = false;
						control1.SaveEnabled = false;
						break;
					case TacticsType.WebShop:
						control1.AddEnabled = true;
						control1.DeleteEnabled = _webShopSetting.Count > 0;
						control1.EditEnabled = control1.DeleteEnabled;
						control1.SaveEnabled = false;
						break;
					case TacticsType.Area:
						control1.AddEnabled = true;
						control1.DeleteEnabled = _areaSetting.Count > 0;
						control1.EditEnabled = control1.DeleteEnabled;
						control1.SaveEnabled = false;
						break;
					case TacticsType.Goods:
						control1.AddEnabled = true;
						control1.DeleteEnabled = _goodsSetting.Count > 0;
						control1.EditEnabled = control1.DeleteEnabled;
						control1.SaveEnabled = false;
						break;
				}
			}

			SetButtonEnabled();
		}
		#endregion

		/// <summary>
		/// Returns true only when the user answers Yes to the delete prompt.
		/// </summary>
		private bool IsCanDelete()
		{
			return MessageBox.Show("是否删除当前所选信息？", "云帆提示", MessageBoxButtons.YesNo,
				MessageBoxIcon.Question) == DialogResult.Yes;
		}

		/// <summary>
		/// Meant for ShowingEditor, and acts only on the FSPID column. A row whose stock is unset
		/// (FStockID 0) cannot edit the place, nor can a stock for which GetIsStockMgr is false. A
		/// row that is not a BaseStock leaves the editor allowed.
		/// </summary>
		private void SetStockPlaceColumnEdit(GridView gridView, System.ComponentModel.CancelEventArgs e)
		{
			if (gridView.FocusedColumn.FieldName == "FSPID")
			{
				BaseStock baseStock = gridView.GetRow(gridView.FocusedRowHandle) as BaseStock;
				if (baseStock == null)
				{
					return;
				}
				if (baseStock.FStockID == 0)
				{
					e.Cancel = true;
					return;
				}
				e.Cancel = !_tacticsBll.GetIsStockMgr(baseStock.FStockID);
			}
		}

		/// <summary>
		/// Both display and value use FNumber, so the cell's EditValue is the stock number, which
		/// StockChanged uses to find the row. The drop-down shows at most 10 rows: 25 stocks give
		/// 10, and 4 give 4. Columns are added on every call, and LoadDatas calls this once per
		/// lookup.
		/// </summary>
		private void BindStock(RepositoryItemLookUpEdit repLookUp, List<Stock> stockList)
		{
			repLookUp.DataSource = stockList;
			repLookUp.DisplayMember = "FNumber";
			repLookUp.ValueMember = "FNumber";
			repLookUp.NullText = "";
			repLookUp.ShowFooter = false;
			if (stockList != null)
			{
				repLookUp.DropDownRows = stockList.Count > 10 ? 10 : stockList.Count;
			}
			repLookUp.Columns.Add(new LookUpColumnInfo("FNumber", "仓库代码"));
			repLookUp.Columns.Add(new LookUpColumnInfo("FName", "仓库名称"));
		}

		/// <summary>
		/// Meant for CustomRowCellEdit: each row gets its own new lookup over the place table of
		/// its stock, showing FFullName and storing FSPID. For stocks without place management the
		/// item is set to null, and the column's own editor is used.
		/// </summary>
		private void BindStockPlace(GridView gridView, CustomRowCellEditEventArgs e)
		{
			BaseStock baseStock = gridView.GetRow(e.RowHandle) as BaseStock;
			if (baseStock == null)
			{
				return;
			}
			if (_tacticsBll.GetIsStockMgr(baseStock.FStockID))
			{
				DataTable table = _tacticsBll.GetStockPlace(baseStock.FStockID);
				RepositoryItemLookUpEdit repStockPlace = new RepositoryItemLookUpEdit();
				repStockPlace.Columns.Clear();
				repStockPlace.DataSource = table;
				repStockPlace.DisplayMember = "FFullName";
				repStockPlace.ValueMember = "FSPID";
				repStockPlace.NullText = "";
				repStockPlace.ShowFooter = false;
				if (table != null)
				{
					repStockPlace.DropDownRows = table.Rows.Count > 10 ? 10 : table.Rows.Count;
				}
				repStockPlace.Columns.Add(new LookUpColumnInfo("FNumber", "仓位代码"));
				repStockPlace.Columns.Add(new LookUpColumnInfo("FFullName", "仓位名称"));
				repStockPlace.EditValueChanged += repStockPlace_EditValueChanged;
				e.RepositoryItem = repStockPlace;
			}
			else
			{
				e.RepositoryItem = null;
			}
		}

		/// <summary>
		/// Runs only for the FNumber column. It copies the chosen number into the row, then looks
		/// the number up in the lookup's data source to fill the name and FStockID (from FItemID).
		/// If the number is not found, only FNumber changes and the old name, id and place stay.
		/// </summary>
		private void StockChanged(GridView gridView, RepositoryItemLookUpEdit repStock)
		{
			BaseEdit editor = gridView.ActiveEditor;
			if (gridView.FocusedColumn.FieldName == "FNumber")
			{
				BaseStock stock = gridView.GetRow(gridView.FocusedRowHandle) as BaseStock;
				if (stock != null)
				{
					stock.FNumber = editor.Text;
					int index = repStock.GetDataSourceRowIndex("FNumber", editor.EditValue);
					if (index > -1)
					{
						stock.FStockName = repStock.GetDataSourceValue("FName", index).ToString();
						stock.FStockID = Convert.ToInt32(repStock.GetDataSourceValue("FItemID", index));
						DataTable dtStockPlace = _tacticsBll.GetStockPlace(stock.FStockID);
						if (dtStockPlace != null)
						{
							// Picks the place whose FSPID equals the stock's FDefaultSPID column;
							// without such a row, or without a place table, the place is cleared.
							DataRow[] rows = dtStockPlace.Select("FSPID = FDefaultSPID");
							if (rows.Length > 0)
							{
								stock.FSPID = Convert.ToString(rows[0]["FSPID"]);
							}
							else
							{
								stock.FSPID = "";
							}
						}
						else
						{
							stock.FSPID = "";
						}
					}
					// RefreshData makes the grid show the values written straight into the bound
					// object.
					gridView.RefreshData();
				}
			}
		}

		/// <summary>
		/// Data rows are numbered from 1, so handle 0 shows "1". Group rows, with handles from -1
		/// to -999, get an AntiqueWhite background and "G" plus the handle, so handle -1 shows
		/// "G-1". Handles at or below -1000 keep their default text.
		/// </summary>
		private void DrawRowIndicator(RowIndicatorCustomDrawEventArgs e)
		{
			e.Appearance.TextOptions.HAlignment = HorzAlignment.Far;
			if (e.Info.IsRowIndicator)
			{
				if (e.RowHandle >= 0)
				{
					e.Info.DisplayText = (e.RowHandle + 1).ToString();
				}
				else if (e.RowHandle < 0 && e.RowHandle > -1000)
				{
					e.Info.Appearance.BackColor = Color.AntiqueWhite;
					e.Info.DisplayText = "G" + e.RowHandle.ToString();
				}
			}
		}
	}
}
