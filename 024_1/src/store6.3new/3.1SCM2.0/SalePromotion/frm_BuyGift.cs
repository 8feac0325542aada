/*
 * Edits a single gift promotion of one of three kinds, chosen by the gift type passed to the
 * constructor: gifts for items on a buy list, gifts for the whole store, and gifts for reaching a
 * spend amount. On load the form shows only the group and panels for that kind, builds two
 * DataTables (_dtBuy and _dtGift) from the promotion's item lists, binds them to DevExpress grids,
 * and then sets the option controls from the promotion's numeric fields. Items enter the grids
 * only through an external picker, opened with F7 or a double-click on a name cell, which rebuilds
 * the affected table. On confirm, CheckValid validates and prunes the tables, SetPromotion writes
 * the options, the description and the item lists back into the promotion, and Confirm replaces
 * the owner's entry that has the same FPromotionID. The checkbox and radio handlers keep the
 * "double" and "addition" options mutually exclusive and keep their dependent inputs enabled,
 * reset or hidden to match.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Mask;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using Kingdee.Store.PromotionBussiness;
using Kingdee.Store.PromotionBussiness.DAL;
using Kingdee.Store.PromotionBussiness.Model;
using Kingdee.Store.VBService;

namespace Kingdee.Store.SalePromotion
{
    public partial class frm_BuyGift : DevExpress.XtraEditors.XtraForm
    {
        /// <summary>
        /// Kind of rule being edited; it decides which group and panels are shown, which grid
        /// _dtBuy is bound to, which validation branch runs and which promotion fields SetPromotion
        /// writes.
        /// </summary>
        Enum_GiftType _giftType;
        /// <summary>
        /// Only used to add a "new" or "modify" suffix to the window title.
        /// </summary>
        Enum_Operation _operationType;
        /// <summary>
        /// Owning activity form: its Enabled state makes this dialog read-only, HasStoreInActivity
        /// gates the picker and the store warning, and its Promotions list receives the confirmed
        /// result.
        /// </summary>
        frm_Activity _owner;
        /// <summary>
        /// Buy list, bound to gridControlBuy for buy rules or to gridCtrlReach for amount rules,
        /// never both; stays null for whole-store rules. Every object array passed to Rows.Add
        /// depends on its column order FItemID, FItemName, FModel, FItemNumber, FQty.
        /// </summary>
        DataTable _dtBuy;
        /// <summary>
        /// Gift list with ten columns; the object arrays passed to Rows.Add depend on the order:
        /// FQty at index 4, FUnit 5, FSum 6, FTotality 7, FIndex 8 and FAdditionBase 9.
        /// </summary>
        DataTable _dtGift;
        /// <summary>
        /// Set once the warning about total and sequence has been shown, so it appears at most once
        /// for each dialog instance.
        /// </summary>
        bool _bFlag = false;
        /// <summary>
        /// Starts as the promotion's own buy list and is rebuilt from _dtBuy by SetPromotionDetail
        /// before being assigned back.
        /// </summary>
        List<BuyItemModel> _buyItems;
        /// <summary>
        /// Starts as the promotion's own gift list and is rebuilt from _dtGift by
        /// SetPromotionDetail before being assigned back.
        /// </summary>
        List<GiftItemModel> _giftItems;
        /// <summary>
        /// Promotion being edited; Load replaces a null value with a new model whose FPromotionID
        /// is 0.
        /// </summary>
        PromotionModel _promotion;
        /// <summary>
        /// Clone taken at the start of SetPromotion; the confirm button copies it back into
        /// _promotion when Confirm returns false, undoing writes made during that attempt.
        /// </summary>
        PromotionModel _oldpromotion;
        /// <summary>
        /// Must be assigned before the form loads, because Load reads it to fill the grids and
        /// options; after a successful confirm it holds the edited model.
        /// </summary>
        public PromotionModel Promotion
        {
            set { _promotion = value; }
            get { return _promotion; }
        }

        /// <summary>
        /// Only stores the arguments; all data loading waits for the Load event, after the caller
        /// has had a chance to set Promotion.
        /// </summary>
        public frm_BuyGift(Enum_GiftType GiftType,Enum_Operation lOperationType, frm_Activity Owner)
        {
            InitializeComponent();
            _giftType = GiftType;
            _operationType = lOperationType;
            _owner = Owner;
        }

        /// <summary>
        /// Order matters here: layout first, then the promotion default, then both tables, then
        /// InitialOtherOptions, because setting the radio groups and checkboxes fires handlers that
        /// touch _dtBuy and the FAdditionBase column of the gift grid, which exist only after the
        /// tables are built.
        /// </summary>
        private void frm_BuyGift_Load(object sender, EventArgs e)
        {
            this.Text = ActivityDal.TransferGiftType(_giftType);
            Group_Full.Visible = false;
            Group_Buy.Visible = false;
            Group_Reach.Visible = false;
            Panel_Reach.Visible = false;
            Panel_Buy.Visible = false;
            Panel_MutilOption.Visible = false;
            // By default the Panel_WMD options move up into the slot of the hidden multi-option
            // panel and the form is 500 high; the buy case below moves it down again and enlarges
            // the form.
            Panel_WMD.Top = Panel_MutilOption.Top;
            this.Height = 500;

            // Buy rules show the buy grid, its count panel and the multi-option panel; whole-store
            // rules show only their own group; amount rules show the amount group and the
            // double-gift panel. The points panel moves up for the latter two because the
            // multi-option panel is hidden.
            switch (_giftType)
            {
                case Enum_GiftType.M_Buy:
                    Group_Buy.Visible = true;
                    Panel_Buy.Visible = true;
                    Panel_MutilOption.Visible = true;
                    Panel_WMD.Top = 450;
                    this.Height = 550;
                    break;
                case Enum_GiftType.M_WhllyFull:
                    Group_Full.Visible = true;
                    Panel_Points.Top = Panel_MutilOption.Top;
                    break;
                case Enum_GiftType.M_ReachAmount:
                    Group_Reach.Visible = true;
                    Panel_Reach.Visible = true;
                    Panel_WMD.Top = 430;
                    Panel_Points.Top = Panel_MutilOption.Top;
                    break;
            }
            // Only the title depends on the operation; any other value leaves the title as the
            // gift type name.
            if (_operationType == Enum_Operation.N_New)
                this.Text = this.Text + "-新增";
            else if (_operationType == Enum_Operation.N_Modify)
                this.Text = this.Text + "-修改";

            // A new model gets FPromotionID 0, and Confirm matches the owner's list on that ID.
            if (_promotion == null)
            {
                _promotion = new PromotionModel();
                _promotion.FPromotionID = 0;
            }
            // Both buy and amount rules share InitialBuyDataSource and _dtBuy, each with its own
            // grid and view; whole-store rules build no buy table.
            if (_giftType == Enum_GiftType.M_Buy)
                InitialBuyDataSource(gridControlBuy, gridViewBuy);
            else if (_giftType == Enum_GiftType.M_ReachAmount)
                InitialBuyDataSource(gridCtrlReach, gridViewReach);
            // The gift table is built before the other options because SetGiftColumns and the
            // option handlers both use the gift grid's columns.
            InitialGiftDataSource();
            InitialOtherOptions();
            // With the owner disabled the dialog becomes view-only: grids stop editing and all
            // inputs and buttons, including confirm, are disabled, so the only way out is closing
            // the window.
            if (!_owner.Enabled)
            {
                gridViewBuy.OptionsBehavior.Editable = false;
                gridViewReach.OptionsBehavior.Editable = false;
                gridViewGift.OptionsBehavior.Editable = false;
                txt_ReachAmount.Enabled = false;
                Panel_Buy.Enabled = false;
                radioGroup_Reach1.Enabled = false;
                checkEdit_GiftDouble_Buy.Enabled = false; checkEdit_GiftPackage.Enabled = false;
                checkEdit_GiftAny.Enabled = false; txt_GiftMuch.Enabled = false;
                simpleButton_AddRow.Enabled = false; simpleButton_DeleteRow.Enabled = false;
                simpleButton_Confirm.Enabled = false; btnAddRow.Enabled = false;
                simpleButton2_DeleteRow.Enabled = false; btnAddRow_Reach.Enabled = false;
                btnDelRow_Reach.Enabled = false;
            }
            // These handlers select the whole amount text when the box gets focus or is
            // left-clicked, so typing replaces the old value.
            txt_ReachAmount.GotFocus += textBox_GotFocus;
            txt_ReachAmount.MouseUp += textBox_MouseUp;
        }

        /// <summary>
        /// 初始化买
        /// </summary>
        private void InitialBuyDataSource(GridControl gc, GridView gv)
        {
            // A fresh table is built on every call; SetBuyColumns and DoRowDouble look columns up
            // by these names.
            _dtBuy = new DataTable();
            _dtBuy.Columns.Add("FItemID", typeof(Int32));               //物料Id 内码
            _dtBuy.Columns.Add("FItemName", typeof(string));            //物料名称  
            _dtBuy.Columns.Add("FModel", typeof(string));               //物料FModel 
            _dtBuy.Columns.Add("FItemNumber", typeof(string));          //物料代码 
            _dtBuy.Columns.Add("FQty", typeof(decimal));                //购买数量
            _dtBuy.Columns["FItemID"].Caption = "物料ID";
            _dtBuy.Columns["FItemName"].Caption = "购买商品";
            _dtBuy.Columns["FModel"].Caption = "规格型号";
            _dtBuy.Columns["FItemNumber"].Caption = "商品代码";
            _dtBuy.Columns["FQty"].Caption = "购买数量";

            // One row per stored buy item; FQty is cast to int, so a stored 2.5 shows as 2. With
            // no stored list a single blank row with quantity 1 is added, giving the picker a row
            // to fill.
            if (_promotion.BuyItems != null)
            {
                _buyItems = _promotion.BuyItems; //List<BuyItemModel>
                DataRow dr;
                foreach (BuyItemModel item in _buyItems)
                {
                    dr = _dtBuy.NewRow();
                    dr["FItemID"] = item.FItemID;
                    dr["FItemName"] = item.FItemName;
                    dr["FModel"] = item.FModel;
                    dr["FItemNumber"] = item.FItemNumber;
                    dr["FQty"] = (int)item.FQty;
                    _dtBuy.Rows.Add(dr);
                }
            }
            else
                _dtBuy.Rows.Add(new object[] { null, null, null, null, 1 });

            // ForceInitialize makes the grid create its view for the new source before
            // PopulateColumns builds columns from the table, and SetBuyColumns needs those columns
            // to exist by field name.
            gc.DataSource = _dtBuy;
            gc.ForceInitialize();
            gv.PopulateColumns();
            SetBuyColumns(gv);
        }

        /// <summary>
        /// 初始化赠送
        /// </summary>
        private void InitialGiftDataSource()
        {
            // Same pattern as the buy table, with extra columns for unit, total, remaining
            // quantity, sequence and addition base.
            _dtGift = new DataTable();
            _dtGift.Columns.Add("FItemID", typeof(Int32));               //物料Id 内码
            _dtGift.Columns.Add("FItemName", typeof(string));            //物料名称  
            _dtGift.Columns.Add("FModel", typeof(string));               //物料FModel 
            _dtGift.Columns.Add("FItemNumber", typeof(string));          //物料代码 
            _dtGift.Columns.Add("FQty", typeof(decimal));                //赠送物料数量
            _dtGift.Columns.Add("FUnit", typeof(string));                //单位
            _dtGift.Columns.Add("FSum", typeof(decimal));                //赠送物料总量
            _dtGift.Columns.Add("FTotality", typeof(decimal));           //赠送物料剩余数量
            _dtGift.Columns.Add("FIndex", typeof(decimal));              //序号
            _dtGift.Columns.Add("FAdditionBase", typeof(decimal));       //加送基数
            _dtGift.Columns["FItemID"].Caption = "物料ID";
            _dtGift.Columns["FItemName"].Caption = "赠送商品";
            _dtGift.Columns["FModel"].Caption = "规格型号";
            _dtGift.Columns["FItemNumber"].Caption = "商品代码";
            _dtGift.Columns["FQty"].Caption = "购买数量";
            _dtGift.Columns["FUnit"].Caption = "单位";
            _dtGift.Columns["FSum"].Caption = "赠送总量";
            _dtGift.Columns["FTotality"].Caption = "剩余数量";
            _dtGift.Columns["FIndex"].Caption = "赠送序号";
            _dtGift.Columns["FAdditionBase"].Caption = "加送基数";

            // One row per stored gift. The remaining quantity is looked up through
            // GiftItemDal.GetQty with the promotion ID and item ID, and only for gifts that have a
            // total; gifts without a total leave both cells blank.
            if (_promotion.GiftItems != null)
            {
                _giftItems = _promotion.GiftItems; //List<GiftItemModel>
                DataRow dr;
                foreach (GiftItemModel item in _giftItems)
                {
                    dr = _dtGift.NewRow();
                    dr["FItemID"] = item.FItemID;
                    dr["FItemName"] = item.FItemName;
                    dr["FModel"] = item.FModel;
                    dr["FItemNumber"] = item.FItemNumber;
                    dr["FUnit"] = item.FUnit;
                    dr["FQty"] = item.FQty;
                    if(item.FAdditionBase!=null)
                        dr["FAdditionBase"] = item.FAdditionBase;

                    if (item.FSum != null)
                    {
                        dr["FSum"] = item.FSum.Value;
                        dr["FTotality"] = GiftItemDal.GetQty(_promotion.FPromotionID,item.FItemID);
                    }
                    if (item.FIndex != null)
                        dr["FIndex"] = item.FIndex;
                    _dtGift.Rows.Add(dr);
                }
            }
            else
                _dtGift.Rows.Add(new object[] { null, null, null, null, 1, null, null, null, null, 0 });

            // Same binding order as for the buy grid: bind, force initialisation, populate
            // columns, then configure them.
            gridControlGift.DataSource = _dtGift;
            gridControlGift.ForceInitialize();
            gridViewGift.PopulateColumns();
            SetGiftColumns();
        }


        /// <summary>
        /// 初使化其它选项配置
        /// </summary>
        private void InitialOtherOptions()
        {
            // Stored FGiftModeID values map to radio indexes: 1 to index 0, 2 to index 1 with
            // FBuyTypeCount in the first count box, 7 to index 2 with FBuyTypeCount in the second
            // box. Any other value leaves the radio at its default 0. Changing SelectedIndex fires
            // the radio handler, which enables or resets the dependent boxes before the texts are
            // written here.
            switch (_giftType)
            {
                case Enum_GiftType.M_Buy:
                    // Setting index 0 when it is already 0 fires no change event, so the dependent
                    // boxes keep their designer state.
                    if (_promotion.FGiftModeID == 1)
                        radioGroup_Buy.SelectedIndex = 0;
                    else if (_promotion.FGiftModeID == 2)
                    {
                        radioGroup_Buy.SelectedIndex = 1;
                        txt_ReachCount1_Buy.Text = _promotion.FBuyTypeCount.ToString();
                        // The compound combo gets its stored index here, but it only becomes
                        // enabled when the double checkbox is checked below, whose handler enables
                        // it for mode index 1.
                        cbBE_GiftCompound_Buy.SelectedIndex = _promotion.FCompoundMode;
                    }
                    else if (_promotion.FGiftModeID == 7)
                    {
                        // The radio handler already enables the addition checkbox for index 2; the
                        // two lines that follow enable the addition checkbox and count box
                        // directly.
                        radioGroup_Buy.SelectedIndex = 2;
                        checkEdit_GiftAddition_Buy.Enabled = true;
                        txt_AdditionCount_Buy.Enabled = true;
                        txt_ReachCount2_Buy.Text = _promotion.FBuyTypeCount.ToString();
                    }
                    // FGiftDouble encodes 1 as double gifts and 2 as addition gifts, the same
                    // encoding SetPromotion writes. Checking either box fires its handler, which
                    // unchecks the other box.
                    if (_promotion.FGiftDouble == 1)
                        checkEdit_GiftDouble_Buy.Checked = true;
                    else if (_promotion.FGiftDouble == 2)
                    {
                        checkEdit_GiftAddition_Buy.Checked = true;
                        // The addition count is written after Checked is set, because the addition
                        // handler resets the text to "1" only when the box is unchecked.
                        txt_AdditionCount_Buy.Text = _promotion.FGiftAdditionCount.ToString();
                    }
                    
                    break;
                // Mirrors the buy case on the whole-store controls.
                case Enum_GiftType.M_WhllyFull:
                    if (_promotion.FGiftModeID == 1)
                        radioGroup_Full.SelectedIndex = 0;
                    else if (_promotion.FGiftModeID == 2)
                    {
                        radioGroup_Full.SelectedIndex = 1;
                        txt_ReachCount1_Full.Text =  _promotion.FBuyTypeCount.ToString();
                        cbBE_GiftCompound_Full.SelectedIndex = _promotion.FCompoundMode;
                    }
                    else if (_promotion.FGiftModeID == 7)
                    {
                        radioGroup_Full.SelectedIndex = 2;
                        checkEdit_GiftAddition_Full.Enabled = true;
                        txt_ReachCount2_Full.Enabled = true;
                        txt_ReachCount2_Full.Text = _promotion.FBuyTypeCount.ToString();
                    }
                    if (_promotion.FGiftDouble == 1)
                        checkEdit_GiftDouble_Full.Checked = true;
                    else if (_promotion.FGiftDouble == 2)
                    {
                        checkEdit_GiftAddition_Full.Checked = true;
                        txt_AdditionCount_Full.Text = _promotion.FGiftAdditionCount.ToString();
                    }
                    break;
                // Amount rules: mode 8 means the whole store (radio index 0) and also checks the
                // exclusion box when the promotion has buy items, which shows the buy grid; mode 9
                // means listed items only (radio index 1), whose handler shows the grid without
                // clearing it.
                case Enum_GiftType.M_ReachAmount:
                    txt_ReachAmount.Text = _promotion.FAmount.ToString();
                    if (_promotion.FGiftModeID == 8)
                    {
                        radioGroup_Reach1.SelectedIndex = 0;
                        if (_promotion.BuyItems.Count() > 0)
                            checkEdit_NotAdapt_Reach.Checked = true;
                    }
                    else if (_promotion.FGiftModeID == 9)
                        radioGroup_Reach1.SelectedIndex = 1;
                    if (_promotion.FGiftDouble == 1)
                        checkEdit_GiftDouble_Reach.Checked = true;
                    break;
            }

            // Shared by all kinds: the count of freely chosen gifts is shown, and any count above
            // zero checks the box that enables it.
            txt_GiftMuch.Text = _promotion.FGiftTypeCount.ToString();
            if (_promotion.FGiftPackage == 1)
                checkEdit_GiftPackage.Checked = true;
            if (_promotion.FGiftTypeCount > 0)
                checkEdit_GiftAny.Checked = true;
            // Points settings appear only when PromotionDal.GetBPoints returns true and the rule
            // is not whole-store; the combo index is FPointType minus one, the inverse of the plus
            // one in SetPromotion.
            bool bPoints = PromotionDal.GetBPoints();
            if (bPoints)
            {
                if (_giftType == Enum_GiftType.M_WhllyFull)
                {
                    Panel_Points.Visible = false;
                    cbBE_PointType.Visible = false;
                    lblPoints.Visible = false;
                    txtPoints.Visible = false;
                }
                else
                {
                    Panel_Points.Visible = true;
                    cbBE_PointType.Visible = true;
                    lblPoints.Visible = true;
                    txtPoints.Visible = true;
                    cbBE_PointType.SelectedIndex = _promotion.FPointType - 1;
                    txtPoints.Text = _promotion.FPoints.ToString();
                }
            }
        }

        /// <summary>
        /// Called after every PopulateColumns, because repopulating replaces the columns and their
        /// editors. Quantity uses a numeric N0 mask, blocks the minus key and turns an empty edit
        /// into 0; the name cell opens the picker on double-click.
        /// </summary>
        private void SetBuyColumns(GridView gv)
        {
            
            RepositoryItemTextEdit rDecQty = new RepositoryItemTextEdit();
            rDecQty.ParseEditValue += dtQty_ParseEditValue;
            rDecQty.KeyPress += dtText_KeyPress;
            rDecQty.MouseUp += textBox_MouseUp;
            rDecQty.Mask.MaskType = MaskType.Numeric;
            rDecQty.Mask.EditMask = "N0";
            

            // Double-clicking the name cell calls buy_DoubleClick, which picks the grid by gift
            // type.
            RepositoryItemTextEdit itemText = new RepositoryItemTextEdit();//物料
            itemText.DoubleClick += buy_DoubleClick;

            // A VisibleIndex of -1 hides the ID column while keeping it in the view for lookups.
            gv.Columns["FItemID"].VisibleIndex = -1;
            gv.Columns["FItemID"].AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            gv.Columns["FItemID"].AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            gv.Columns["FItemID"].OptionsColumn.AllowEdit = false;
            gv.Columns["FItemID"].Caption = "物料ID";

            gv.Columns["FItemName"].AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            gv.Columns["FItemName"].AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            gv.Columns["FItemName"].OptionsColumn.AllowEdit = true;
            gv.Columns["FItemName"].Caption = "购买商品";
            gv.Columns["FItemName"].ColumnEdit = itemText;

            gv.Columns["FModel"].AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            gv.Columns["FModel"].AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            gv.Columns["FModel"].OptionsColumn.AllowEdit = false;
            gv.Columns["FModel"].Caption = "规格型号";

            gv.Columns["FItemNumber"].AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            gv.Columns["FItemNumber"].AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            gv.Columns["FItemNumber"].OptionsColumn.AllowEdit = false;
            gv.Columns["FItemNumber"].Caption = "商品代码";

            gv.Columns["FQty"].AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            gv.Columns["FQty"].AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            gv.Columns["FQty"].DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            gv.Columns["FQty"].DisplayFormat.FormatString = "N0";
            gv.Columns["FQty"].Caption = "购买数量";
            gv.Columns["FQty"].ColumnEdit = rDecQty;
            // Amount rules only need the item identities, so the quantity column is hidden there;
            // the rows still carry quantity 1 from the default row arrays.
            if (_giftType == Enum_GiftType.M_ReachAmount)
                gv.Columns["FQty"].Visible = false;
        }

        /// <summary>
        /// Rebuilds the gift column editors after each PopulateColumns. The name cell swallows key
        /// presses, so names come only from the picker. Total and sequence use a parser that leaves
        /// an empty cell null, while quantity and addition base turn an empty cell into 0.
        /// </summary>
        private void SetGiftColumns()
        {
            // Quantity editor: numeric N0 mask, minus key blocked, empty parsed to 0 so a cleared
            // cell fails the positive-quantity check.
            RepositoryItemTextEdit rDecQty = new RepositoryItemTextEdit();
            rDecQty.ParseEditValue += dtQty_ParseEditValue;
            rDecQty.KeyPress += dtText_KeyPress;
            rDecQty.MouseUp += textBox_MouseUp;
            rDecQty.Mask.MaskType = MaskType.Numeric;
            rDecQty.Mask.EditMask = "N0";

            // The ID column is hidden like in the buy grid; the picker and the validation read it
            // by name.
            gridViewGift.Columns["FItemID"].VisibleIndex = -1;
            gridViewGift.Columns["FItemID"].AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            gridViewGift.Columns["FItemID"].AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            gridViewGift.Columns["FItemID"].OptionsColumn.AllowEdit = true;
            gridViewGift.Columns["FItemID"].Caption = "物料ID";

            // gift_KeyPress marks every key handled, so typing into the gift name does nothing and
            // double-click is the way to choose an item.
            RepositoryItemTextEdit itemText = new RepositoryItemTextEdit();//物料
            itemText.KeyPress += gift_KeyPress;
            itemText.DoubleClick += gift_DoubleClick;
            gridViewGift.Columns["FItemName"].OptionsColumn.AllowEdit = true;
            gridViewGift.Columns["FItemName"].AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            gridViewGift.Columns["FItemName"].AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            gridViewGift.Columns["FItemName"].Caption = "赠送商品";
            gridViewGift.Columns["FItemName"].ColumnEdit = itemText;

            gridViewGift.Columns["FItemNumber"].OptionsColumn.AllowEdit = false;
            gridViewGift.Columns["FItemNumber"].AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            gridViewGift.Columns["FItemNumber"].AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            gridViewGift.Columns["FItemNumber"].Caption = "商品代码";

            gridViewGift.Columns["FModel"].OptionsColumn.AllowEdit = false;
            gridViewGift.Columns["FModel"].AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            gridViewGift.Columns["FModel"].AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            gridViewGift.Columns["FModel"].Caption = "规格型号";

            gridViewGift.Columns["FQty"].AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            gridViewGift.Columns["FQty"].AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            gridViewGift.Columns["FQty"].DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            gridViewGift.Columns["FQty"].DisplayFormat.FormatString = "N0";
            gridViewGift.Columns["FQty"].Caption = "赠送数量";
            gridViewGift.Columns["FQty"].ColumnEdit = rDecQty;

            // This placeholder combo has no items; gridViewGift_LoadUnits replaces the column
            // editor with a per-item unit list when the unit cell is focused.
            RepositoryItemComboBox rComboUnit = new RepositoryItemComboBox();//单位
            gridViewGift.Columns["FUnit"].AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            gridViewGift.Columns["FUnit"].AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            gridViewGift.Columns["FUnit"].Caption = "单位";
            gridViewGift.Columns["FUnit"].ColumnEdit = rComboUnit;

            // Total editor: an emptied cell stays null, which ValidateDataTable and
            // SetPromotionDetail treat as "no total".
            RepositoryItemTextEdit rDecText = new RepositoryItemTextEdit();
            rDecText.ParseEditValue += dtText_ParseEditValue;
            rDecText.KeyPress += dtText_KeyPress;
            rDecText.MouseUp += textBox_MouseUp;
            rDecText.Mask.MaskType = MaskType.Numeric;
            rDecText.Mask.EditMask = "N0";
            gridViewGift.Columns["FSum"].AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            gridViewGift.Columns["FSum"].AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            gridViewGift.Columns["FSum"].DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            gridViewGift.Columns["FSum"].DisplayFormat.FormatString = "N0";
            gridViewGift.Columns["FSum"].Caption = "赠送总量";
            gridViewGift.Columns["FSum"].ColumnEdit = rDecText;

            // Remaining quantity is read-only and only filled when the table is loaded from a
            // stored promotion.
            RepositoryItemTextEdit rDecQtyEdit = new RepositoryItemTextEdit();
            rDecQtyEdit.ParseEditValue += dtQty_ParseEditValue;
            rDecQtyEdit.Mask.MaskType = MaskType.Numeric;
            rDecQtyEdit.Mask.EditMask = "N0";
            gridViewGift.Columns["FTotality"].OptionsColumn.AllowEdit = false;
            gridViewGift.Columns["FTotality"].AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            gridViewGift.Columns["FTotality"].AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            gridViewGift.Columns["FTotality"].DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            gridViewGift.Columns["FTotality"].DisplayFormat.FormatString = "N0";
            gridViewGift.Columns["FTotality"].Caption = "剩余数量";
            gridViewGift.Columns["FTotality"].ColumnEdit = rDecQtyEdit;

            // Sequence editor: an empty cell stays null, so only some gifts may carry a sequence
            // until validation requires all of them.
            RepositoryItemTextEdit rDecText1 = new RepositoryItemTextEdit();
            rDecText1.ParseEditValue += dtText_ParseEditValue;
            rDecText1.KeyPress += dtText_KeyPress;
            rDecText1.MouseUp += textBox_MouseUp;
            rDecText1.Mask.MaskType = MaskType.Numeric;
            rDecText1.Mask.EditMask = "N0"; 
            gridViewGift.Columns["FIndex"].AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            gridViewGift.Columns["FIndex"].AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            gridViewGift.Columns["FIndex"].DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            gridViewGift.Columns["FIndex"].DisplayFormat.FormatString = "N0";
            gridViewGift.Columns["FIndex"].Caption = "赠送序号";
            gridViewGift.Columns["FIndex"].ColumnEdit = rDecText1;

            // Addition base editor: empty becomes 0, which validation rejects while an addition
            // box is checked.
            RepositoryItemTextEdit rDecText2 = new RepositoryItemTextEdit();
            rDecText2.ParseEditValue += dtQty_ParseEditValue;
            rDecText2.KeyPress += dtText_KeyPress;
            rDecText2.MouseUp += textBox_MouseUp;
            rDecText2.Mask.MaskType = MaskType.Numeric;
            rDecText2.Mask.EditMask = "N0";
            gridViewGift.Columns["FAdditionBase"].AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            gridViewGift.Columns["FAdditionBase"].AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            gridViewGift.Columns["FAdditionBase"].DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            gridViewGift.Columns["FAdditionBase"].DisplayFormat.FormatString = "N0";
            gridViewGift.Columns["FAdditionBase"].Caption = "加送基数";
            gridViewGift.Columns["FAdditionBase"].ColumnEdit = rDecText2;

            // On the first call from Load the addition boxes are not yet set, so the stored mode 7
            // with FGiftDouble 2 also makes the column visible; later calls follow the checkboxes.
            if (checkEdit_GiftAddition_Buy.Checked || checkEdit_GiftAddition_Full.Checked)
                gridViewGift.Columns["FAdditionBase"].Visible = true;
            else if(_promotion.FGiftModeID==7&&_promotion.FGiftDouble==2)
                gridViewGift.Columns["FAdditionBase"].Visible = true;
            else
                gridViewGift.Columns["FAdditionBase"].Visible = false;
        }

        //下拉钩选物料
        private void DoRowDouble(GridView gridView)
        {
            // Works on a copy of the table behind the given view so the bound table stays
            // untouched until every picked item passes the duplicate check. On success the copy
            // replaces the field, gets a fresh blank row and is rebound.
            try
            {
                // The picker is blocked only when the owner both has stores in the activity and is
                // disabled.
                if (_owner.HasStoreInActivity() && !_owner.Enabled)
                    return;
               

                DataTable ds = null;
                StringBuilder strbulider = new StringBuilder();
                if (gridView.Name.ToLower() == "gridviewbuy" || gridView.Name.ToLower() == "gridviewreach")
                    ds = _dtBuy.Copy();
                else if (gridView.Name.ToLower() == "gridviewgift")
                    ds = _dtGift.Copy();

                // EditingValue is the text of the cell being edited and is used to find the row to
                // overwrite; with no active editor ToString throws and the method returns without
                // opening the picker.
                string strValue = string.Empty;
                try
                {
                    strValue = gridView.EditingValue.ToString();
                }
                catch
                {
                    return;
                }

                // GLView.callGLView returns one string per chosen item with fields split on '|':
                // ID, name, model and item number in that order.
                GLView glService = new GLView();
                List<string> strIDs = glService.callGLView(SQLConnection.PropsString);
                foreach (string str in strIDs)
                {

                    string[] strArray = str.Split('|');
                    int iId = Convert.ToInt32(strArray[0]);
                    string strName = strArray[1];
                    string strModel = strArray[2];
                    string strItemNumber = strArray[3];
                    // The default unit is fetched for every picked item but only written into gift
                    // rows.
                    string strUnit = GiftItemDal.GetDefaultUnit(iId);

                    // An item whose ID is already in the list is collected for the duplicate
                    // message instead of being added.
                    DataRow[] drs = ds.Select("FItemID=" + iId);
                    if (drs.Length > 0)
                        strbulider.Append("[" + strItemNumber + "：" + strName + "]");  //若在列表中已经存在“某商品”！
                    else
                    {//若存在值为空或存在空行
                        // When the edited cell held a name, the first row with that name is
                        // overwritten by the first picked item; later picked items no longer match
                        // that name and are appended. Example: editing row "A" and picking B and C
                        // leaves B in A's row and appends C with quantity 1.
                        if (strValue.Length > 0)
                        {
                            // Single quotes are doubled so a name containing one still forms a
                            // valid DataTable.Select filter.
                            DataRow dr = ds.Select(string.Format("FItemName='{0}'", strValue.Replace("'", "''"))).FirstOrDefault();
                            if (dr != null)
                            {
                                dr["FItemID"] = iId;
                                dr["FItemName"] = strName;
                                dr["FModel"] = strModel;
                                dr["FItemNumber"] = strItemNumber;
                                // Overwriting a gift row resets its addition base to 0 and sets
                                // the default unit, but keeps its quantity, total and sequence.
                                if (gridView.Name.ToLower() == "gridviewgift")
                                {
                                    dr["FAdditionBase"] = 0;
                                    dr["FUnit"] = strUnit;
                                }
                            }
                            else
                            {
                                if (gridView.Name.ToLower() == "gridviewbuy" || gridView.Name.ToLower() == "gridviewreach")
                                    ds.Rows.Add(new object[] { iId, strName, strModel, strItemNumber, 1 });
                                else if (gridView.Name.ToLower() == "gridviewgift")
                                    ds.Rows.Add(new object[] { iId, strName, strModel, strItemNumber, 1, strUnit, null, null, null, 0 });
                            }
                        }
                        else
                        {
                            // With an empty edited cell every picked item is appended as a new row
                            // with quantity 1, and gift rows also get the default unit and
                            // addition base 0.
                            if (gridView.Name.ToLower() == "gridviewbuy" || gridView.Name.ToLower() == "gridviewreach")
                                ds.Rows.Add(new object[] { iId, strName, strModel, strItemNumber, 1 });
                            else if (gridView.Name.ToLower() == "gridviewgift")
                                ds.Rows.Add(new object[] { iId, strName, strModel, strItemNumber, 1, strUnit, null, null, null, 0 });
                        }
                    }
                }
                // Any duplicate cancels the whole pick: the copy is dropped, so the grid keeps its
                // earlier rows.
                if (strbulider.Length > 0)
                {
                    XtraMessageBox.Show(new StringBuilder("商品" + strbulider.ToString() + "在列表中已经存在！").ToString(), "Lorvane提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }
                else
                {
                    // Walks backwards so RemoveAt does not shift rows not yet visited; rows marked
                    // deleted and rows without an item ID are dropped before the single fresh
                    // blank row is appended.
                    for (int i = ds.Rows.Count - 1; i >= 0; i--)
                    {
                        if (ds.Rows[i].RowState == DataRowState.Deleted || ds.Rows[i]["FItemID"].ToString() == "")
                            ds.Rows.RemoveAt(i);
                    }
                    // The copy becomes the new table and the view is rebuilt, which is why
                    // SetBuyColumns and SetGiftColumns must be safe to call repeatedly.
                    if (gridView.Name.ToLower() == "gridviewbuy")
                    {
                        _dtBuy = ds;
                        _dtBuy.Rows.Add(new object[] { null, null, null, null, 1 });
                        gridControlBuy.DataSource = _dtBuy;
                        gridControlBuy.ForceInitialize();
                        gridViewBuy.PopulateColumns();
                        SetBuyColumns(gridViewBuy);
                    }
                    else if (gridView.Name.ToLower() == "gridviewreach")
                    {
                        _dtBuy = ds;
                        _dtBuy.Rows.Add(new object[] { null, null, null, null, 1 });
                        gridCtrlReach.DataSource = _dtBuy;
                        gridCtrlReach.ForceInitialize();
                        gridViewReach.PopulateColumns();
                        SetBuyColumns(gridViewReach);
                    }
                    else if (gridView.Name.ToLower() == "gridviewgift")
                    {
                        _dtGift = ds;
                        _dtGift.Rows.Add(new object[] { null, null, null, null, 1, null, null, null, null, 0 });
                        gridControlGift.DataSource = _dtGift;
                        gridControlGift.ForceInitialize();
                        gridViewGift.PopulateColumns();
                        SetGiftColumns();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in the picker or the lookups is shown as a message and leaves the
                // tables as they were, unless it happens after the rebind.
                XtraMessageBox.Show(ex.Message, "Lorvane提示", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }

        }

        //为gridview赋相应的单位下拉值
        private void gridViewGift_LoadUnits(object sender, DevExpress.XtraGrid.Views.Grid.CustomRowCellEditEventArgs e)
        {
            // CustomRowCellEdit fires for cells as they are drawn or edited; only while the unit
            // column is focused does it build a new combo filled with the units of the focused
            // row's item and set it as the column editor. A failing lookup, such as a blank row
            // without an ID, leaves the list empty.
            if (gridViewGift.FocusedColumn != null && gridViewGift.FocusedColumn.FieldName == "FUnit")
            {
                RepositoryItemComboBox rCombUnit = new RepositoryItemComboBox();
                try
                {
                    rCombUnit.Items.AddRange(GiftItemDal.GetUnitByGiftItemID(gridViewGift.GetDataRow(gridViewGift.FocusedRowHandle)["FItemID"].ToString()));
                }
                catch { }
                // Disabling the text editor limits the unit cell to values from the list.
                rCombUnit.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
                gridViewGift.Columns["FUnit"].ColumnEdit = rCombUnit;
            }
        }

        //修改赠送总量或赠送序号时提示对门店无效
        private void gridViewGift_CellValueChanged(object sender, DevExpress.XtraGrid.Views.Base.CellValueChangedEventArgs e)
        {
            // Editing a total or sequence in an activity that includes stores shows the warning
            // once; _bFlag stops it from repeating.
            if (gridViewGift.FocusedColumn.FieldName == "FSum" || gridViewGift.FocusedColumn.FieldName == "FIndex")
            {
                if (!_bFlag && _owner.HasStoreInActivity())
                {
                    XtraMessageBox.Show("赠送总量和赠送序号对门店没有作用。", "Lorvane提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    _bFlag = true;
                }
            }
        }

        /// <summary>
        /// F7 on the name column opens the picker for whichever of the three grids raised the key;
        /// the grid is recognised by its control name, so renaming a control in the designer breaks
        /// this.
        /// </summary>
        private void gridControl_ProcessGridKey(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F7)
            {
                DevExpress.XtraGrid.GridControl gc = (DevExpress.XtraGrid.GridControl)sender;
                if (gc.Name == "gridControlBuy")
                {
                    if (gridViewBuy.FocusedColumn.FieldName == "FItemName")
                        DoRowDouble(gridViewBuy);
                    return;
                }
                else if (gc.Name == "gridCtrlReach")
                {
                    if (gridViewReach.FocusedColumn.FieldName == "FItemName")
                        DoRowDouble(gridViewReach);
                    return;
                }
                else if (gc.Name == "gridControlGift")
                {
                    if (gridViewGift.FocusedColumn.FieldName == "FItemName")
                        DoRowDouble(gridViewGift);
                }
            }
        }

        private void frm_BuyGift_FormClosing(object sender, FormClosingEventArgs e)
        {
            this.Dispose();
        }

        /// <summary>
        /// The dialog closes only after Confirm succeeds; on failure the clone made by SetPromotion
        /// is copied back, undoing its writes to _promotion.
        /// </summary>
        private void simpleButton_Confirm_Click(object sender, EventArgs e)
        {
            if (Confirm())
                this.Close();
            else
            {
                if(_oldpromotion!=null)
                    _promotion = _oldpromotion.Clone();
            }
        }

        /// <summary>
        /// A nonzero iFlag skips SetPromotion and only validates and publishes the current model.
        /// Publishing happens when HasChanged is true after the writes: any owner entry with the
        /// same FPromotionID is removed, the model is added, and the owner's description for that
        /// ID is updated.
        /// </summary>
        private bool Confirm(int iFlag = 0)
        {
            string checkvalidmsg;
            try
            {
                if (CheckValid(out checkvalidmsg))
                {
                    if (iFlag == 0) SetPromotion();
                    // SetPromotion clears HasChanged before writing, so the owner list is touched
                    // only when HasChanged is true again after the writes.
                    if (_promotion.HasChanged)//是否修改过
                    {
                        if (_owner.Promotions.Exists(p => p.FPromotionID == _promotion.FPromotionID))
                            _owner.Promotions.RemoveAll(p => p.FPromotionID == _promotion.FPromotionID);
                        _owner.Promotions.Add(_promotion);
                        _owner.SetPromotionDes(_promotion.FDescription, Promotion.FPromotionID);

                    }
                    
                    return true;
                }
                else
                {
                    XtraMessageBox.Show(checkvalidmsg, "Lorvane提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
            catch (Exception ex)
            {
                 // Exceptions, for example from parsing in SetPromotion, are shown as a message
                 // and make Confirm return false.
                 XtraMessageBox.Show(ex.Message, "Lorvane提示", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
            return false;
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, leaving a message and usually
        /// focusing the control at fault. They also change the tables: AcceptChanges removes rows
        /// marked deleted, and ValidateDataTable removes blank rows, even if a later check fails.
        /// </summary>
        private bool CheckValid(out string checkvalidmsg)
        {
            int ivalue = 0;
           
            checkvalidmsg = string.Empty;
            //判断赠送列表合法性
            _dtGift.AcceptChanges();
            // After pruning, an empty gift table fails the next check; the list name is put in
            // front of the detail message.
            if (!ValidateDataTable(_dtGift, out checkvalidmsg, false))
            {
                checkvalidmsg = "赠送商品列表" + checkvalidmsg;
                return false;
            }
            if (_dtGift.Rows.Count == 0)
            {
                checkvalidmsg = "赠送商品列表不能为空！";
                gridControlGift.Focus();
                return false;
            }
            // The number of freely chosen gifts must be a whole number from 1 up to the number of
            // gift rows; with 3 gifts a value of 4 is rejected.
            if(checkEdit_GiftAny.Checked)
            {
                if (!int.TryParse(txt_GiftMuch.Text, out ivalue))
                {
                    checkvalidmsg = "任意赠送几种赠品的输入值超出了允许范围！";
                    txt_GiftMuch.Focus();
                    return false;
                }
                if (ivalue <= 0)
                {
                    checkvalidmsg = "不能可选赠送任意0种赠品！";
                    txt_GiftMuch.Focus();
                    return false;
                }
                else if (ivalue > _dtGift.Rows.Count)
                {
                    checkvalidmsg = "所填赠品种数不能大于\"赠\"列表中的赠品种数！";
                    txt_GiftMuch.Focus();
                    return false;
                }
            }

            bool bPoints = PromotionDal.GetBPoints();
            // When shown, the points value must be a whole number above zero.
            if (bPoints && _giftType != Enum_GiftType.M_WhllyFull)
            {
                if (!int.TryParse(txtPoints.Text, out ivalue))
                {
                    checkvalidmsg = "输入的积分数值超出了允许范围！";
                    txtPoints.Focus();
                    return false;
                }
                if (ivalue <= 0)
                {
                    checkvalidmsg = "积分数值必须大于0！！";
                    txtPoints.Focus();
                    return false;
                }
            }
            switch (_giftType)
            {
                // Buy rules validate the buy table with flag true, which adds the package check.
                // Mode index 1 needs a kind count from 1 to the number of buy rows; mode index 2
                // needs a positive total and a positive addition count, which defaults to "1"
                // while addition is off.
                case Enum_GiftType.M_Buy:
                    //判断买列表合法性
                    _dtBuy.AcceptChanges();
                    if (!ValidateDataTable(_dtBuy, out checkvalidmsg, true))
                    {
                        checkvalidmsg = "购买商品列表" + checkvalidmsg;
                        return false;
                    }
                    if (_dtBuy.Rows.Count == 0)
                    {
                        checkvalidmsg = "购买商品列表不能为空！";
                        gridControlBuy.Focus();
                        return false;
                    }
                    if (radioGroup_Buy.SelectedIndex == 1)
                    {
                        if (!int.TryParse(txt_ReachCount1_Buy.Text, out ivalue))
                        {
                            checkvalidmsg = "购买商品种类数的输入值超出了允许范围！";
                            txt_ReachCount1_Buy.Focus();
                            return false;
                        }
                        if (ivalue <= 0)
                        {
                            checkvalidmsg = "购买商品种类必须大于0！";
                            txt_ReachCount1_Buy.Focus();
                            return false;
                        }
                        else if (ivalue > _dtBuy.Rows.Count)
                        {
                            checkvalidmsg = "所填商品种数不能大于\"买\"列表中的商品种数！";
                            txt_ReachCount1_Buy.Focus();
                            return false;
                        }
                    }
                    else if (radioGroup_Buy.SelectedIndex == 2)
                    {
                        if (!int.TryParse(txt_ReachCount2_Buy.Text, out ivalue))
                        {
                            checkvalidmsg = "购买商品总量的输入值超出了允许范围！";
                            txt_ReachCount2_Buy.Focus();
                            return false;
                        }
                        if (ivalue <= 0)
                        {
                            checkvalidmsg = "购买商品总量必须大于0！！";
                            txt_ReachCount2_Buy.Focus();
                            return false;
                        }
                        if (!int.TryParse(txt_AdditionCount_Buy.Text, out ivalue))
                        {
                            checkvalidmsg = "商品递增数量的输入值超出了允许范围！";
                            txt_AdditionCount_Buy.Focus();
                            return false;
                        }
                        if (ivalue <= 0)
                        {
                            checkvalidmsg = "商品递增数量必须大于0！";
                            txt_AdditionCount_Buy.Focus();
                            return false;
                        }
                        // With addition on, every named gift row must carry an addition base that
                        // parses as an int above zero.
                        if (checkEdit_GiftAddition_Buy.Checked)
                        {
                            foreach (DataRow dr in _dtGift.Rows)
                            {
                                if (dr["FItemID"].ToString() != "" && dr["FItemName"].ToString() != "")
                                {
                                    if(!int.TryParse(dr["FAdditionBase"].ToString(),out ivalue))
                                    {
                                        checkvalidmsg ="赠品的加送基数超出了允许值范围";
                                        return false;
                                    }
                                    if (ivalue <= 0)
                                    {
                                        checkvalidmsg = "所有赠品的加送基数必须大于0";
                                        return false;
                                    }
                                }
                            }
                        }
                    }
                    break;
                // Whole-store rules have no buy list, so the kind count only needs to be positive
                // with no upper bound.
                case Enum_GiftType.M_WhllyFull:
                    if (radioGroup_Full.SelectedIndex == 1)
                    {
                        if (!int.TryParse(txt_ReachCount1_Full.Text, out ivalue))
                        {
                            checkvalidmsg = "购买商品种类的输入值超出了允许范围！";
                            txt_ReachCount1_Full.Focus();
                            return false;
                        }
                        if (ivalue <= 0)
                        {
                            checkvalidmsg = "购买商品种类必须大于0！";
                            txt_ReachCount1_Full.Focus();
                            return false;
                        }
                    }
                    else if (radioGroup_Full.SelectedIndex == 2)
                    {
                        if (!int.TryParse(txt_ReachCount2_Full.Text, out ivalue))
                        {
                            checkvalidmsg = "购买商品总量的输入值超出了允许范围！";
                            txt_ReachCount2_Full.Focus();
                            return false;
                        }
                        if (ivalue <= 0)
                        {
                            checkvalidmsg = "购买商品总量必须大于0！";
                            txt_ReachCount2_Full.Focus();
                            return false;
                        }

                        if (!int.TryParse(txt_AdditionCount_Full.Text, out ivalue))
                        {
                            checkvalidmsg = "商品递增数量的输入值超出了允许范围！";
                            txt_AdditionCount_Full.Focus();
                            return false;
                        }
                        if (ivalue <= 0)
                        {
                            checkvalidmsg = "商品递增数量必须大于0！";
                            txt_AdditionCount_Full.Focus();
                            return false;
                        }
                        if (checkEdit_GiftAddition_Full.Checked)
                        {
                            foreach (DataRow dr in _dtGift.Rows)
                            {
                                if (dr["FItemID"].ToString() != "" && dr["FItemName"].ToString() != "")
                                {
                                    if (!int.TryParse(dr["FAdditionBase"].ToString(), out ivalue))
                                    {
                                        checkvalidmsg = "赠品的加送基数超出了允许值范围";
                                        return false;
                                    }
                                    if (ivalue <= 0)
                                    {
                                        checkvalidmsg = "所有赠品的加送基数必须大于0";
                                        return false;
                                    }
                                }
                            }
                        }
                    }
                    break;
                // The buy list is required only when the rule targets listed items or excludes
                // listed items. The row count is checked before pruning, so a single blank row
                // passes this check and is then rejected by ValidateDataTable.
                case Enum_GiftType.M_ReachAmount:
                    //判断买列表合法性
                    _dtBuy.AcceptChanges();
                    if (radioGroup_Reach1.SelectedIndex == 1||checkEdit_NotAdapt_Reach.Checked)
                    {
                        if(_dtBuy.Rows.Count<1)
                        {
                            checkvalidmsg = "购买商品（仅针对商品）列表不能为空！";
                            gridControlBuy.Focus();
                            return false;
                        }
                    }
                    if (radioGroup_Reach1.SelectedIndex == 1 || checkEdit_NotAdapt_Reach.Checked)
                    {
                        if (!ValidateDataTable(_dtBuy, out checkvalidmsg, true))
                        {
                            checkvalidmsg = "购买商品列表" + checkvalidmsg;
                            return false;
                        }
                    }
                    // The amount must parse as a decimal above zero and at most 99,999,999.
                    decimal dAmount = 0;
                    if (!decimal.TryParse(txt_ReachAmount.Text, out dAmount)||dAmount>99999999M)
                    {
                        checkvalidmsg = "买满金额的输入值超出了允许范围！";
                        txt_ReachAmount.Focus();
                        return false;
                    }
                    if (dAmount <= 0)
                    {
                        checkvalidmsg = "买满金额必须大于零！";
                        txt_ReachAmount.Focus();
                        return false;
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        ///DataTable初步校验,过滤为null的行
        /// </summary>
        /// <param name="dt">DataTable</param>
        /// <param name="errMessage">错误消息</param>
        /// <returns>过滤为null的行，初步校验结果</returns>
        private bool ValidateDataTable(DataTable dt, out string errMessage, bool flag)
        {
            // For each row not marked deleted: quantity must parse as an int above zero, a total
            // when present must too, rows missing an ID or name are set aside for removal, and the
            // sequence of named rows is collected. A quantity stored as 1.5 fails int.TryParse and
            // reports the out-of-range message.
            errMessage = string.Empty;
            // Sequence numbers of named gift rows; only the gift table has an FIndex column.
            List<int> indexs = new List<int>();//了设置序号不从1开始,所以强制必须为1
            List<DataRow> drs = new List<DataRow>();
            int iQty = 0;
            bool bWithIndex = false;
            //校验赠送数量
            foreach (DataRow dr in dt.Rows)
            {
                if (dr.RowState != DataRowState.Deleted)
                {
                    if (!int.TryParse(dr["FQty"].ToString(), out iQty))
                    {
                        if (flag)
                            errMessage = "商品的购买数量超出了允许值范围";
                        else
                            errMessage = "赠品的赠送数量超出了允许值范围";
                        return false;
                    }
                    if (iQty <= 0)
                    {
                        if (flag)
                            errMessage = "所有商品的购买数量必须大于0";
                        else
                            errMessage = "所有赠品的赠送数量必须大于0";
                        return false;
                    }
                    if (dt.Columns["FSum"] != null && dr["FSum"].ToString() != "")//赠品的赠送总量不等于空的情况下
                    {
                        if (!int.TryParse(dr["FSum"].ToString(), out iQty))
                        {
                            errMessage = "赠品的赠送总量超出了允许值范围";
                            return false;
                        }
                        if (iQty <= 0)
                        {
                            errMessage = "所有赠品的赠送总量必须大于0";
                            return false;
                        }
                    }
                    if (dr["FItemID"].ToString() == "" || dr["FItemName"].ToString() == "")
                        drs.Add(dr);
                    else if (dt.Columns["FIndex"] != null && dr["FIndex"].ToString() != "")//赠品的赠送序号不等于空的情况下
                    {
                        if (!int.TryParse(dr["FIndex"].ToString(), out iQty))
                        {
                            errMessage = "赠品的序号超出了允许值范围";
                            return false;
                        }
                        indexs.Add(iQty);
                    }
                }
            }

            //将物料（赠送列）为空的行去掉
            if (indexs.Count > 0)
            {
                // Only the smallest sequence is checked: 2,3 is rejected, while 1,3 passes.
                indexs.Sort();
                if (indexs[0] != 1)
                {
                    errMessage = "赠送序号必须是从1开始的正整数序列";
                    return false;
                }
                bWithIndex = true;
            }
            // A table holding only one blank row is an error; with more rows, blank ones are
            // dropped quietly, and if all are blank the caller's empty-list check reports it.
            if (dt.Rows.Count == 1 && drs.Count > 0)
            {
                errMessage = "存在商品为空的分录,不允许保存!";
                return false;
            }

            // Removing the blank rows changes the bound table, so the grid shrinks even when a
            // later check fails.
            for (int i = 0; i < drs.Count; i++)
            {
                dt.Rows.Remove(drs[i]);
            }

                //判断序号，除去为空的情况
             
            if (bWithIndex)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    if (dr["FIndex"] == null || dr["FIndex"].ToString() == "")
                    {
                        errMessage = "，存在序号控制的赠品，请维护所有赠品的赠送序号";
                        return false;
                    }
                    if (dr["FSum"] == null || dr["FSum"].ToString() == "")
                    {
                        errMessage = "，序号控制的赠品都必须输入赠送总量";
                        return false;
                    }
                }
            }

            // By now every row has an ID, so int.Parse succeeds. BuyItemDal.GetAllIDinPackage
            // returns IDs linked to the listed items; if any returned ID is also in the list the
            // buy table is rejected.
            if (flag)//flag等于true表示此过程为买传入,相应买列表中是否存在套装商品和套装商品内的其它商品同时再列表中,存在则提示修改
            {
                List<int> items = new List<int>();
                foreach (DataRow dr in dt.Rows)
                    items.Add(int.Parse(dr["FItemID"].ToString()));
                // 查出所有包含这些商品的套装商品
                List<int> items2 = BuyItemDal.GetAllIDinPackage(items);
                foreach (int item in items2)
                {
                    if (items.Contains(item))
                    {
                        errMessage = "购买商品列表中，同时包含套装商品和套装的明细，请分开方案建立!";
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Expects CheckValid to have passed, since the Int32.Parse calls below throw on text that
        /// is not a number. First clones the model for rollback and clears HasChanged, then builds
        /// the gift part of the description from the gift rows not marked deleted, joined with "+".
        /// </summary>
        private void SetPromotion()
        {
            _oldpromotion = _promotion.Clone();
            _promotion.HasChanged = false;

            string suffix = " 赠送: ";
            int i = 0;
            foreach (DataRow dr in _dtGift.Rows)
            {
                if (dr.RowState != DataRowState.Deleted)
                {
                    if (i == 0)
                    {
                        if (dr["FModel"].ToString() != "")
                            suffix += dr["FItemName"].ToString() + ",规格:" + dr["FModel"].ToString() + ",数量x" + string.Format("{0:N2}", Convert.ToDecimal(dr["FQty"]) + dr["FUnit"].ToString());
                        else
                            suffix += dr["FItemName"].ToString() + ",数量x" + string.Format("{0:N2}", Convert.ToDecimal(dr["FQty"]) + dr["FUnit"].ToString());
                        // Total and sequence are added to a gift's description only when the cell
                        // is not blank.
                        if (dr["FSum"].ToString() != "")
                            suffix += ",赠送总量:" + string.Format("{0:N2}", Convert.ToDecimal(dr["FSum"]));
                        if (dr["FIndex"].ToString() != "")
                            suffix += ",赠送序号:" + string.Format("{0:n0}", Convert.ToInt32(dr["FIndex"]));
                        i++;
                    }
                    else
                    {
                        if (dr["FModel"].ToString() != "")
                            suffix += "+" + dr["FItemName"].ToString() + ",规格:" + dr["FModel"].ToString() + ",数量x" + string.Format("{0:N2}", Convert.ToDecimal(dr["FQty"]) + dr["FUnit"].ToString());
                        else
                            suffix += "+" + dr["FItemName"].ToString() + ",数量x" + string.Format("{0:N2}", Convert.ToDecimal(dr["FQty"]) + dr["FUnit"].ToString());

                        if (dr["FSum"].ToString() != "")
                            suffix += ",赠送总量:" + string.Format("{0:N2}", Convert.ToDecimal(dr["FSum"]));
                        if (dr["FIndex"].ToString() != "")
                            suffix += ",赠送序号:" + string.Format("{0:n0}", Convert.ToInt32(dr["FIndex"]));
                    }
                }
            }

            string prefixbody = string.Empty;
            string suffixbody = string.Empty;
            // Radio index 0 stores mode 1 with count 0, index 1 stores mode 2 with the first count
            // box, and index 2 stores mode 7 with the second box. The reset handlers keep the
            // unused boxes at "0" and "1", so every Parse here gets a number.
            switch (_giftType)
            {
                case Enum_GiftType.M_WhllyFull:
                    if (radioGroup_Full.SelectedIndex == 0)
                    {
                        _promotion.FGiftModeID = 1;
                        _promotion.FBuyTypeCount = 0;
                    }
                    else if (radioGroup_Full.SelectedIndex == 1)
                    {
                        _promotion.FGiftModeID = 2;
                        _promotion.FBuyTypeCount = Int32.Parse(txt_ReachCount1_Full.Text);
                    }
                    else
                    {
                        _promotion.FGiftModeID = 7;
                        _promotion.FBuyTypeCount = Int32.Parse(txt_ReachCount2_Full.Text);
                    }
                    // FGiftDouble is 1 for double, 2 for addition and 0 for neither; double is
                    // checked first, and the handlers keep the two boxes from both being checked.
                    _promotion.FCompoundMode = cbBE_GiftCompound_Full.SelectedIndex;
                    _promotion.FGiftAdditionCount = int.Parse(txt_AdditionCount_Full.Text);
                    // Whole-store rules always store FGiftPackage 0; only buy rules read the
                    // package checkbox.
                    _promotion.FGiftPackage = 0;
                    if(checkEdit_GiftDouble_Full.Checked)
                        _promotion.FGiftDouble = 1;
                    else if(checkEdit_GiftAddition_Full.Checked)
                        _promotion.FGiftDouble = 2;
                    else
                        _promotion.FGiftDouble = 0;
                    GetFullDesc(out prefixbody, out suffixbody);
                    break;
                case Enum_GiftType.M_Buy:
                    if (radioGroup_Buy.SelectedIndex == 0)
                    {
                        _promotion.FGiftModeID = 1;
                        _promotion.FBuyTypeCount = 0;
                    }
                    else if (radioGroup_Buy.SelectedIndex == 1)
                    {
                        _promotion.FGiftModeID = 2;
                        _promotion.FBuyTypeCount = Int32.Parse(txt_ReachCount1_Buy.Text);
                    }
                    else
                    {
                        _promotion.FGiftModeID = 7;
                        _promotion.FBuyTypeCount = Int32.Parse(txt_ReachCount2_Buy.Text);
                    }
                    _promotion.FCompoundMode = cbBE_GiftCompound_Buy.SelectedIndex;
                    _promotion.FGiftAdditionCount = int.Parse(txt_AdditionCount_Buy.Text);
                    if (checkEdit_GiftPackage.Checked)
                        _promotion.FGiftPackage = 1;
                    else
                        _promotion.FGiftPackage = 0;
                    if (checkEdit_GiftDouble_Buy.Checked)
                        _promotion.FGiftDouble = 1;
                    else if(checkEdit_GiftAddition_Buy.Checked)
                        _promotion.FGiftDouble = 2;
                    else
                        _promotion.FGiftDouble = 0;

                    GetBuyDesc(out prefixbody, out suffixbody);
                    break;
                case Enum_GiftType.M_ReachAmount:
                    // Amount rules store the spend amount, mode 8 for whole store or 9 for listed
                    // items, and FGiftDouble as 1 or 0 since they have no addition option.
                    _promotion.FAmount = Decimal.Parse(txt_ReachAmount.Text);
                    _promotion.FGiftPackage = 0;
                    if (radioGroup_Reach1.SelectedIndex == 0)
                        _promotion.FGiftModeID = 8;
                    else if(radioGroup_Reach1.SelectedIndex==1)
                        _promotion.FGiftModeID = 9;

                    if(checkEdit_GiftDouble_Reach.Checked)
                        _promotion.FGiftDouble = 1;
                    else
                        _promotion.FGiftDouble = 0;

                    GetReachDesc(out prefixbody, out suffixbody);
                    break;
            }
            // The free-choice count is written only while its box is checked and holds text;
            // otherwise FGiftTypeCount is not written here.
            if (txt_GiftMuch.Text != "" && checkEdit_GiftAny.Checked)
                _promotion.FGiftTypeCount = Int32.Parse(txt_GiftMuch.Text);

            // The description is the kind-specific prefix, then the gift list, then the option
            // tags; for a buy rule it reads as the buy items, the gifts, and tags for mode, double
            // or addition, and packages.
            _promotion.FDescription = prefixbody + suffix + suffixbody;
            // The rule kind is stored as the enum's numeric value.
            _promotion.FGiftTypeID = (int)_giftType;

            // With points enabled, the combo index plus one and the parsed points are stored, even
            // for whole-store rules whose points panel is hidden; otherwise both fields are set to
            // 1.
            bool bPoints = Kingdee.Store.PromotionBussiness.DAL.PromotionDal.GetBPoints();
            if (bPoints)
            {
                _promotion.FPointType = cbBE_PointType.SelectedIndex+1;
                _promotion.FPoints = int.Parse(txtPoints.Text);
            }
            else
            {
                _promotion.FPointType = 1;
                _promotion.FPoints = 1;
            }
            // Item lists are written last, after all option fields.
            SetPromotionDetail();
        }

        private void SetPromotionDetail()
        {
            // Whole-store rules skip the buy list. For the other kinds a parse error stops the
            // loop silently, keeping the items added before it; an amount rule whose list was
            // cleared by its handlers stores an empty list.
            if (_giftType == Enum_GiftType.M_Buy || _giftType==Enum_GiftType.M_ReachAmount)
            {
                _buyItems = new List<BuyItemModel>();
                try
                {
                    BuyItemModel buyItem;
                    foreach (DataRow dr in _dtBuy.Rows)
                    {
                        buyItem = new BuyItemModel();
                        buyItem.FItemID = Int32.Parse(dr["FItemID"].ToString());
                        buyItem.FQty = (decimal)Int32.Parse(dr["FQty"].ToString());
                        buyItem.FItemName = dr["FItemName"].ToString();
                        buyItem.FItemNumber = dr["FItemNumber"].ToString();
                        buyItem.FModel = dr["FModel"].ToString();
                        buyItem.FDeleted = 0;
                        _buyItems.Add(buyItem);
                    }
                }
                catch { }
                _promotion.BuyItems = _buyItems;
            }

            _giftItems = new List<GiftItemModel>();
            GiftItemModel giftItem;
            // After CheckValid every gift row has an ID, so Int32.Parse succeeds; total and
            // sequence are set only when the cell is not DBNull.
            foreach (DataRow dr in _dtGift.Rows)
            {
                giftItem = new GiftItemModel();
                giftItem.FItemID = Int32.Parse(dr["FItemID"].ToString());
                giftItem.FQty = Convert.ToInt32(dr["FQty"].ToString());
                if (dr["FIndex"] != System.DBNull.Value)
                    giftItem.FIndex = Int32.Parse(dr["FIndex"].ToString());
                if (dr["FSum"] != System.DBNull.Value)
                    giftItem.FSum = Int32.Parse(dr["FSum"].ToString());
                giftItem.FItemName = dr["FItemName"].ToString();
                giftItem.FUnit = dr["FUnit"].ToString();

                giftItem.FItemNumber = dr["FItemNumber"].ToString();
                giftItem.FModel = dr["FModel"].ToString(); 
                // int.TryParse sets its out value to 0 on failure, so a blank addition base gives
                // 0 despite the initial 1; with both addition boxes unchecked every base is 0.
                if(checkEdit_GiftAddition_Buy.Checked||checkEdit_GiftAddition_Full.Checked)
                {
                    int iAdditionBase=1;
                    int.TryParse(dr["FAdditionBase"].ToString(), out iAdditionBase);
                    giftItem.FAdditionBase = iAdditionBase;
                }
                else
                {
                    giftItem.FAdditionBase = 0; 
                }
                _giftItems.Add(giftItem);
            }
            _promotion.GiftItems = _giftItems;
        }

        ///<summary>
        ///全场
        ///</summary>
        private void GetFullDesc(out string prefix, out string suffix)
        {
            // Whole-store rules add nothing around the gift list, so their description is only the
            // gift part.
            prefix = "";
            suffix = "";
        }

        ///<summary>
        ///买组成描述 买 赠 添加相应的描述
        ///</summary>
        private void GetBuyDesc(out string prefix, out string suffix)
        {
            // Lists each buy row not marked deleted with model and quantity, then adds tags: a tag
            // for mode index 0 or 1 and none for index 2, then one for double or addition, then
            // the package tag.
            prefix = "购买: ";
            suffix = "";

            int i = 0;
            foreach (DataRow dr in _dtBuy.Rows)
            {
                if (dr.RowState != DataRowState.Deleted)
                {
                    if (i == 0)
                    {
                        if (dr["FModel"].ToString() != "")
                            prefix += dr["FItemName"].ToString() + ",规格:" + dr["FModel"].ToString() + ",数量×" + string.Format("{0:N2}", Convert.ToDecimal(dr["FQty"]));
                        else
                            prefix += dr["FItemName"].ToString() + ",数量×" + string.Format("{0:N2}", Convert.ToDecimal(dr["FQty"]));
                        i++;
                    }
                    else
                    {
                        if (dr["FModel"].ToString() != "")
                            prefix += "+" + dr["FItemName"].ToString() + ",规格:" + dr["FModel"].ToString() + ",数量x" + string.Format("{0:N2}", Convert.ToDecimal(dr["FQty"]));
                        else
                            prefix += "+" + dr["FItemName"].ToString() + ",数量x" + string.Format("{0:N2}", Convert.ToDecimal(dr["FQty"]));

                    }
                }
            }
            if (radioGroup_Buy.SelectedIndex == 0)
                suffix += ";购买所有商品赠送";
            else if (radioGroup_Buy.SelectedIndex == 1)
                suffix += ";购买任意" + txt_ReachCount1_Buy.Text + "种商品赠送";

            if (checkEdit_GiftDouble_Buy.Checked)
                suffix += ";赠品倍送";
            else if(checkEdit_GiftAddition_Buy.Checked)
                suffix += ";赠品加送";

            if (checkEdit_GiftPackage.Checked)
                suffix += ";套装商品类不送赠品";
        }

        ///<summary>
        ///满
        ///</summary>
        private void GetReachDesc(out string prefix, out string suffix)
        {
            // Uses the amount text as typed plus an optional double tag.
            prefix = "买满金额: " + txt_ReachAmount.Text;
            suffix = "";

            if (checkEdit_GiftDouble_Reach.Checked)
                suffix += ";赠品倍送";
        }

        /// <summary>
        /// Used for total and sequence cells: when the text and the edit value are both empty the
        /// parsed value becomes null, so the cell stays blank; otherwise the value passes through
        /// unchanged.
        /// </summary>
        private void dtText_ParseEditValue(object sender, DevExpress.XtraEditors.Controls.ConvertEditValueEventArgs e)
        {
            DevExpress.XtraEditors.TextEdit txt = sender as DevExpress.XtraEditors.TextEdit;
            object value = e.Value;
            if (txt.Text == string.Empty)
            {
                //如果文本为空，并且是否允空为true 那允许值为空
                if (txt.EditValue == null || txt.EditValue.ToString() == "")
                {
                    e.Value = null;//没有设置NullValuePrompt
                }
            }
            else
                e.Value = value;
        }

        /// <summary>
        /// Used for quantity and addition base cells: when the text and the edit value are both
        /// empty the value becomes 0, so clearing a quantity leads to the positive-quantity error
        /// at confirm.
        /// </summary>
        private void dtQty_ParseEditValue(object sender, DevExpress.XtraEditors.Controls.ConvertEditValueEventArgs e)
        {
            DevExpress.XtraEditors.TextEdit txt = sender as DevExpress.XtraEditors.TextEdit;
            object value = e.Value;
            if (txt.Text == string.Empty)
            {
                //如果文本为空，并且是否允空为true 那允许值为空
                if (txt.EditValue == null || txt.EditValue.ToString() == "")
                {
                    e.Value = 0;
                }
            }
            else
                e.Value = value;
        }

        /// <summary>
        /// Blocks the minus key so negative numbers cannot be typed into quantity, total, sequence
        /// and amount boxes.
        /// </summary>
        private void dtText_KeyPress(object sender, KeyPressEventArgs e)
        {

            if (e.KeyChar == '-')
                e.Handled = true;

        }

        private void buy_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// The same handler serves both buy grids, so it picks the view by gift type.
        /// </summary>
        private void buy_DoubleClick(object sender, EventArgs e)
        {
            if (_giftType == Enum_GiftType.M_Buy)
                DoRowDouble(gridViewBuy);
            else if (_giftType == Enum_GiftType.M_ReachAmount)
                DoRowDouble(gridViewReach);
        }

        /// <summary>
        /// Swallows every key so gift names can only come from the picker.
        /// </summary>
        private void gift_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = true;
        }

        private void gift_DoubleClick(object sender, EventArgs e)
        {
            DoRowDouble(gridViewGift);
        }

        /// <summary>
        /// Index 1 enables the kind count and enables the compound combo only while double is
        /// checked; otherwise the count resets to "0" and the combo resets to its first item. Index
        /// 2 enables the total and the addition checkbox; otherwise the texts reset to "0" and "1"
        /// and addition is unchecked and hidden. These resets keep SetPromotion's parses valid.
        /// </summary>
        private void radioGroup_Buy_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (radioGroup_Buy.SelectedIndex == 1)
            {
                txt_ReachCount1_Buy.Enabled = true;
                cbBE_GiftCompound_Buy.Enabled =  checkEdit_GiftDouble_Buy.Checked;
            }
            else
            {
                txt_ReachCount1_Buy.Text = "0";
                txt_ReachCount1_Buy.Enabled = false;
                cbBE_GiftCompound_Buy.SelectedIndex = 0;
                cbBE_GiftCompound_Buy.Enabled = false;
            }

            if (radioGroup_Buy.SelectedIndex == 2)
            {
                txt_ReachCount2_Buy.Enabled = true;
                checkEdit_GiftAddition_Buy.Enabled = true;
                txt_AdditionCount_Buy.Enabled = checkEdit_GiftAddition_Buy.Checked;
                gridViewGift.Columns["FAdditionBase"].Visible = checkEdit_GiftAddition_Buy.Checked;
            }
            else
            {
                txt_ReachCount2_Buy.Text = "0";
                txt_AdditionCount_Buy.Text = "1";
                txt_ReachCount2_Buy.Enabled = false;
                checkEdit_GiftAddition_Buy.Enabled = false;
                // Unchecking here fires the addition handler only when the box was checked, which
                // resets the addition count to "1".
                checkEdit_GiftAddition_Buy.Checked = false;
                txt_AdditionCount_Buy.Enabled = false;
                gridViewGift.Columns["FAdditionBase"].Visible = false;
            }

            
        }

        /// <summary>
        /// Index 1 shows the buy grid and clears the exclusion box; if that box was checked its
        /// handler first hides the grid and clears _dtBuy, so the listed-items grid starts empty.
        /// Index 0 hides the grid and clears all buy rows, leaving no blank row until "add row" is
        /// pressed.
        /// </summary>
        private void radioGroup_Reach1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (radioGroup_Reach1.SelectedIndex == 1)
            {
                checkEdit_NotAdapt_Reach.Enabled = false;
                checkEdit_NotAdapt_Reach.Checked = false;
                gridCtrlReach.Visible = true;
                btnAddRow_Reach.Visible = true;
                btnDelRow_Reach.Visible = true;
            }
            else
            {
                checkEdit_NotAdapt_Reach.Enabled = true;
                gridCtrlReach.Visible = false;
                btnAddRow_Reach.Visible = false;
                btnDelRow_Reach.Visible = false;
                _dtBuy.Rows.Clear();
            }
        }

        /// <summary>
        /// The grid and its buttons follow the exclusion box, and unchecking it clears the buy rows
        /// so nothing stale is saved.
        /// </summary>
        private void checkEdit_NotAdapt_Reach_CheckedChanged(object sender, EventArgs e)
        {
            gridCtrlReach.Visible = checkEdit_NotAdapt_Reach.Checked;
            btnAddRow_Reach.Visible = checkEdit_NotAdapt_Reach.Checked;
            btnDelRow_Reach.Visible = checkEdit_NotAdapt_Reach.Checked;
            if (!gridCtrlReach.Visible)
                _dtBuy.Rows.Clear();
        }

        /// <summary>
        /// Mirrors the buy radio handler on the whole-store controls: the kind count and compound
        /// combo for index 1, and the total, addition box, addition count and FAdditionBase column
        /// for index 2, with the same resets to "0" and "1".
        /// </summary>
        private void radioGroup_Full_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (radioGroup_Full.SelectedIndex == 1)  
            {
                txt_ReachCount1_Full.Enabled = true;
                cbBE_GiftCompound_Full.Enabled = checkEdit_GiftDouble_Full.Checked;
            }
            else
            {
                txt_ReachCount1_Full.Text = "0";
                txt_ReachCount1_Full.Enabled = false;
                cbBE_GiftCompound_Full.SelectedIndex = 0;
                cbBE_GiftCompound_Full.Enabled = false;
            }

            if (radioGroup_Full.SelectedIndex == 2)
            {
                checkEdit_GiftAddition_Full.Enabled = true;
                txt_AdditionCount_Full.Enabled = checkEdit_GiftAddition_Full.Checked;
                txt_ReachCount2_Full.Enabled = true; 
                gridViewGift.Columns["FAdditionBase"].Visible =  checkEdit_GiftAddition_Full.Checked;
            }
            else
            {
                checkEdit_GiftAddition_Full.Enabled = false;
                checkEdit_GiftAddition_Full.Checked = false;
                txt_AdditionCount_Full.Enabled = false;
                txt_AdditionCount_Full.Text = "1";
                txt_ReachCount2_Full.Enabled = false;
                txt_ReachCount2_Full.Text = "0";   
                gridViewGift.Columns["FAdditionBase"].Visible = false;
            }
        }

        /// <summary>
        /// The addition count box and the FAdditionBase column follow this box. Checking it
        /// unchecks double and resets the compound combo; unchecking resets the count to "1", the
        /// value the validation and Parse calls expect while it is unused.
        /// </summary>
        private void checkEdit_GiftAddition_Full_CheckedChanged(object sender, EventArgs e)
        {
            txt_AdditionCount_Full.Enabled = checkEdit_GiftAddition_Full.Checked;
            gridViewGift.Columns["FAdditionBase"].Visible = checkEdit_GiftAddition_Full.Checked;
            if (checkEdit_GiftAddition_Full.Checked)
            {
                checkEdit_GiftDouble_Full.Checked = false;
                cbBE_GiftCompound_Full.SelectedIndex = 0;
            }
            else
            {
                txt_AdditionCount_Full.Text = "1";   
            }
        }

        /// <summary>
        /// Checking double unchecks addition and resets its count; unchecking resets the compound
        /// combo. The combo is enabled only when mode index 1 is selected and double is checked.
        /// Each handler sets the other box only to false, so the pair fires each other at most
        /// once.
        /// </summary>
        private void checkEdit_GiftDouble_Full_CheckedChanged(object sender, EventArgs e)
        {
            if (checkEdit_GiftDouble_Full.Checked)
            {
                checkEdit_GiftAddition_Full.Checked = false;   
                txt_AdditionCount_Full.Text = "1";
            }
            else
            {
                cbBE_GiftCompound_Full.SelectedIndex = 0;
            }

            if (radioGroup_Full.SelectedIndex == 1)
            {
                cbBE_GiftCompound_Full.Enabled = checkEdit_GiftDouble_Full.Checked;
            }
        }

        /// <summary>
        /// Buy counterpart of the whole-store double handler, with the same reset and enabling
        /// rules.
        /// </summary>
        private void checkEdit_GiftDouble_Buy_CheckedChanged(object sender, EventArgs e)
        {
            if (checkEdit_GiftDouble_Buy.Checked)
            {
                checkEdit_GiftAddition_Buy.Checked = false; 
                txt_AdditionCount_Buy.Text = "1";
            }
            else
            {
                cbBE_GiftCompound_Buy.SelectedIndex = 0;
            }

            if (radioGroup_Buy.SelectedIndex == 1)
            {
                cbBE_GiftCompound_Buy.Enabled = checkEdit_GiftDouble_Buy.Checked;
            }
        }

        /// <summary>
        /// Buy counterpart of the whole-store addition handler; it also shows or hides the shared
        /// FAdditionBase column of the gift grid.
        /// </summary>
        private void checkEdit_GiftAddition_Buy_CheckedChanged(object sender, EventArgs e)
        {
            txt_AdditionCount_Buy.Enabled = checkEdit_GiftAddition_Buy.Checked;
            gridViewGift.Columns["FAdditionBase"].Visible = checkEdit_GiftAddition_Buy.Checked;
            if (checkEdit_GiftAddition_Buy.Checked)
            {
                checkEdit_GiftDouble_Buy.Checked = false;
                cbBE_GiftCompound_Buy.SelectedIndex = 0;
            }
            else
            {
                txt_AdditionCount_Buy.Text = "1";
            }
        }

        /// <summary>
        /// A left click selects the whole text so the next keystrokes replace it.
        /// </summary>
        private void textBox_MouseUp(object sender, MouseEventArgs e)
        {
            DevExpress.XtraEditors.TextEdit txt = (DevExpress.XtraEditors.TextEdit)sender;
            if (e.Button == MouseButtons.Left)
                txt.SelectAll();
            txt.Tag = false;
        }

        /// <summary>
        /// Selects the whole text when the box gets focus.
        /// </summary>
        private void textBox_GotFocus(object sender, EventArgs e)
        {
            DevExpress.XtraEditors.TextEdit txt = (DevExpress.XtraEditors.TextEdit)sender;
            txt.Tag = true;
            txt.SelectAll();
        }

        /// <summary>
        /// F1 opens help for this activity type; the designer sets KeyPreview, so the form sees the
        /// key before its controls.
        /// </summary>
        private void frm_BuyGift_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F1)
            {
                VBServiceHelper.ShowHELP(Enum_FActivityType.M_BuyGift);
            }
        }

        private void checkEdit_GiftAny_CheckedChanged(object sender, EventArgs e)
        {
            txt_GiftMuch.Enabled = checkEdit_GiftAny.Checked;
        }

        /// <summary>
        /// Adds a blank row with quantity 1 to _dtBuy, which the amount grid is bound to.
        /// </summary>
        private void btnAddRow_Reach_Click(object sender, EventArgs e)
        {
            _dtBuy.Rows.Add(new object[] { null, null, null, null, 1 });
        }

        /// <summary>
        /// DataRow.Delete removes a row added since the last AcceptChanges at once and otherwise
        /// marks it deleted; CheckValid's AcceptChanges then removes the marked rows.
        /// </summary>
        private void btnDelRow_Reach_Click(object sender, EventArgs e)
        {
            if (gridViewReach.FocusedRowHandle >= 0)
                gridViewReach.GetDataRow(gridViewReach.FocusedRowHandle).Delete();
        }

        /// <summary>
        /// Adds a blank row with quantity 1 to _dtBuy for the buy grid.
        /// </summary>
        private void simpleButton1_AddRow_Click(object sender, EventArgs e)
        {
            _dtBuy.Rows.Add(new object[] { null, null, null, null, 1 });
        }

        /// <summary>
        /// Deletes the focused buy row; a negative handle means no data row is focused, so nothing
        /// happens.
        /// </summary>
        private void simpleButton2_DeleteRow_Click(object sender, EventArgs e)
        {
            if (gridViewBuy.FocusedRowHandle >= 0)
                gridViewBuy.GetDataRow(gridViewBuy.FocusedRowHandle).Delete();
        }

        /// <summary>
        /// Adds a blank gift row with quantity 1 and a null addition base, which SetPromotionDetail
        /// turns into 0 and which fails the base check while an addition box is checked.
        /// </summary>
        private void simpleButton_AddRow_Click(object sender, EventArgs e)
        {
            _dtGift.Rows.Add(new object[] { null, null, null, null, 1, null, null, null, null, null });
        }

        /// <summary>
        /// Deletes the focused gift row, with the same delete behaviour as the buy grids.
        /// </summary>
        private void simpleButton_DeleteRow_Click(object sender, EventArgs e)
        {
            if (gridViewGift.FocusedRowHandle >= 0)
                gridViewGift.GetDataRow(gridViewGift.FocusedRowHandle).Delete();
        }
    }
}
