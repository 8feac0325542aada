/*
 * A dialog that edits one discount promotion and builds all its controls in code when it loads,
 * stacking them downward through _top. A buy-item grid appears only for buy types and an amount
 * box only for reach types, while the grid of member levels and their discounts is always shown.
 * On confirm it posts pending grid edits, validates, copies the screen into the PromotionModel,
 * and replaces the promotion with the same id in the owning frm_Activity list before closing with
 * OK. Subclasses can extend it through AddOtherControls, CheckValid and SetPromotion, using the
 * protected layout helpers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using Kingdee.Store.PromotionBussiness;
using Kingdee.Store.PromotionBussiness.DAL;
using Kingdee.Store.PromotionBussiness.Model;
using Kingdee.Store.VBService;

namespace Kingdee.Store.SalePromotion
{
    /// <summary>
    /// 折扣方案设置（全场折、买就折、满就折）：购买商品/满足金额 + 各会员等级的折扣
    /// </summary>
    public class frm_Discount : XtraForm
    {
        protected Enum_GiftType _giftType;
        protected Enum_Operation _operationType;
        protected frm_Activity _owner;
        /// <summary>
        /// Maps member level name to level id. Null means no level restriction and produces a
        /// single all-customers row with id 0.
        /// </summary>
        protected Dictionary<string, int> _levels;
        protected PromotionModel _promotion;
        /// <summary>
        /// Bound to gridControlBuy. Rows deleted in the grid stay in the table marked Deleted, and
        /// Select() with no arguments skips them.
        /// </summary>
        protected DataTable _dtBuy;
        protected DataTable _dtDiscount;
        protected RadioGroup radioGroup_Mode;
        protected TextEdit txt_Count;
        protected TextEdit txt_Amount;
        protected GridControl gridControlBuy;
        protected GridView gridViewBuy;
        protected GridControl gridControlDiscount;
        protected GridView gridViewDiscount;
        protected SimpleButton btnAddBuy;
        protected SimpleButton btnDelBuy;
        protected SimpleButton btnConfirm;
        protected SimpleButton btnCancel;
        /// <summary>
        /// The next free y position; each Add helper places its controls there and then moves it
        /// down.
        /// </summary>
        protected int _top = 12;

        public PromotionModel Promotion
        {
            set { _promotion = value; }
            get { return _promotion; }
        }

        /// <param name="selectedLevels">参加活动的会员等级（名称-等级ID），null 表示不限会员</param>
        public frm_Discount(Enum_GiftType giftType, Enum_Operation operationType, frm_Activity owner, Dictionary<string, int> selectedLevels)
        {
            _giftType = giftType;
            _operationType = operationType;
            _owner = owner;
            _levels = selectedLevels;
            Text = ActivityDal.TransferGiftType(giftType) + (operationType == Enum_Operation.N_Modify ? "-修改" : "-新增");
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            // A temporary size; the load handler sets the final height from _top.
            ClientSize = new Size(620, 200);
            Load += frm_Discount_Load;
        }

        protected bool IsBuy
        {
            get { return _giftType == Enum_GiftType.GiftType_DiscountByBuy || _giftType == Enum_GiftType.GiftType_PortfolioByBuy; }
        }

        protected bool IsReach
        {
            get { return _giftType == Enum_GiftType.GiftType_DiscountByReach || _giftType == Enum_GiftType.GiftType_PortfolioByReach; }
        }

        private void frm_Discount_Load(object sender, EventArgs e)
        {
            // A new promotion gets an empty model so later reads and writes of its fields have an
            // object to work on.
            if (_promotion == null)
            {
                _promotion = new PromotionModel();
            }
            if (IsBuy)
            {
                radioGroup_Mode = new RadioGroup();
                radioGroup_Mode.Properties.Items.Add(new RadioGroupItem(Enum_GiftModel.GiftModel_DicountByAll, "购买所有商品"));
                radioGroup_Mode.Properties.Items.Add(new RadioGroupItem(Enum_GiftModel.GiftModel_DicountByAny, "购买任意N种商品"));
                radioGroup_Mode.Properties.Items.Add(new RadioGroupItem(Enum_GiftModel.GiftModel_DicountByQty, "购买商品满N件"));
                // FGiftModeID 6 selects the second option, 10 the third, and any other value the
                // first.
                radioGroup_Mode.SelectedIndex = _promotion.FGiftModeID == 6 ? 1 : (_promotion.FGiftModeID == 10 ? 2 : 0);
                AddRow(radioGroup_Mode, 420, 28, "享受方式");
                txt_Count = new TextEdit();
                txt_Count.Text = _promotion.FBuyTypeCount.ToString();
                AddRow(txt_Count, 80, 22, "N=");

                _dtBuy = new DataTable();
                _dtBuy.Columns.Add("FItemID", typeof(int));
                _dtBuy.Columns.Add("FItemNumber", typeof(string));
                _dtBuy.Columns.Add("FItemName", typeof(string));
                _dtBuy.Columns.Add("FModel", typeof(string));
                _dtBuy.Columns.Add("FQty", typeof(decimal));
                if (_promotion.BuyItems != null)
                {
                    foreach (BuyItemModel item in _promotion.BuyItems)
                    {
                        _dtBuy.Rows.Add(item.FItemID, item.FItemNumber, item.FItemName, item.FModel, item.FQty);
                    }
                }
                // Captions match the columns added above by position. AddGrid hides the first
                // column, FItemID.
                AddGrid(out gridControlBuy, out gridViewBuy, _dtBuy, "购买商品", new[] { "物料ID", "商品代码", "购买商品", "规格型号", "购买数量" });
                btnAddBuy = AddButton("添加商品", 12, (s, a) => PickItems(_dtBuy));
                btnDelBuy = AddButton("删除商品", 110, (s, a) => DeleteRow(gridViewBuy));
                // Leaves room below the two buttons, which were both placed at the current _top.
                _top += 32;
            }
            if (IsReach)
            {
                txt_Amount = new TextEdit();
                // No amount shows as empty text; otherwise at most two decimals are shown, so
                // 100.50 shows as 100.5.
                txt_Amount.Text = _promotion.FAmount.HasValue ? _promotion.FAmount.Value.ToString("0.##") : "";
                AddRow(txt_Amount, 120, 22, "买满金额");
            }

            _dtDiscount = new DataTable();
            _dtDiscount.Columns.Add("FVIPLevel", typeof(int));
            _dtDiscount.Columns.Add("FLevelName", typeof(string));
            _dtDiscount.Columns.Add("FGiftDiscountType", typeof(string));
            _dtDiscount.Columns.Add("FGiftValue", typeof(decimal));
            // Without selected levels, a single row for all customers at level 0 is shown.
            Dictionary<string, int> levels = _levels ?? new Dictionary<string, int> { { "所有顾客", 0 } };
            foreach (KeyValuePair<string, int> pair in levels)
            {
                DiscountGiftRuleModel rule = _promotion.Discounts == null ? null : _promotion.Discounts.Find(d => d.FVIPLevel == pair.Value);
                // The rule type is shown as text: only the amount type shows as 折扣金额, and anything
                // else, including a level with no rule, shows as 折扣率. A level with no rule starts
                // at 0.
                _dtDiscount.Rows.Add(pair.Value, pair.Key, rule != null && rule.FGiftDiscountType == (int)Enum_Discount.Discount_Amount ? "折扣金额" : "折扣率",
                    rule == null ? 0m : rule.FGiftValue);
            }
            AddGrid(out gridControlDiscount, out gridViewDiscount, _dtDiscount, "折扣", new[] { "等级ID", "会员等级", "折扣方式", "折扣值" });
            RepositoryItemComboBox discountType = new RepositoryItemComboBox();
            discountType.Items.Add("折扣率");
            discountType.Items.Add("折扣金额");
            // The type column is edited through a combo holding the two display strings, which
            // SetPromotion maps back to enum values.
            gridViewDiscount.Columns["FGiftDiscountType"].ColumnEdit = discountType;
            gridViewDiscount.Columns["FLevelName"].OptionsColumn.AllowEdit = false;

            AddOtherControls();

            btnConfirm = AddButton("确定", 420, btnConfirm_Click);
            btnCancel = AddButton("取消", 516, (s, a) => Close());
            _top += 36;
            ClientSize = new Size(620, _top);
            // When the owner form is disabled, the dialog is read-only: every top-level control
            // except Cancel and the labels is disabled.
            if (!_owner.Enabled)
            {
                foreach (Control c in Controls)
                {
                    if (c != btnCancel && !(c is LabelControl)) c.Enabled = false;
                }
            }
        }

        /// <summary>
        /// 组合促销在折扣之后加赠品
        /// </summary>
        protected virtual void AddOtherControls()
        {
        }

        /// <summary>
        /// The label goes at x 12 and the control at x 104, then _top moves down by the control
        /// height plus 8.
        /// </summary>
        protected void AddRow(Control control, int width, int height, string caption)
        {
            LabelControl label = new LabelControl();
            label.Text = caption;
            label.Location = new Point(12, _top + 3);
            label.Size = new Size(90, 20);
            control.Location = new Point(104, _top);
            control.Size = new Size(width, height);
            Controls.Add(label);
            Controls.Add(control);
            _top += height + 8;
        }

        protected void AddGrid(out GridControl gc, out GridView gv, DataTable dt, string caption, string[] captions)
        {
            LabelControl label = new LabelControl();
            label.Text = caption;
            label.Location = new Point(12, _top);
            label.Size = new Size(200, 20);
            Controls.Add(label);
            _top += 22;
            gc = new GridControl();
            gv = new GridView(gc);
            gc.MainView = gv;
            gc.Location = new Point(12, _top);
            gc.Size = new Size(596, 130);
            Controls.Add(gc);
            gc.DataSource = dt;
            // ForceInitialize runs before PopulateColumns so the grid columns are created from the
            // bound table.
            gc.ForceInitialize();
            gv.PopulateColumns();
            for (int i = 0; i < captions.Length; i++)
            {
                // Caption i labels the table's column i, so captions must not be longer than the
                // column list.
                gv.Columns[dt.Columns[i].ColumnName].Caption = captions[i];
            }
            // The first table column is hidden.
            gv.Columns[dt.Columns[0].ColumnName].VisibleIndex = -1;
            foreach (string name in new[] { "FItemNumber", "FItemName", "FModel" })
            {
                // Item number, name and model are read-only wherever those columns exist, so only
                // the remaining columns are editable.
                if (dt.Columns.Contains(name)) gv.Columns[name].OptionsColumn.AllowEdit = false;
            }
            _top += 136;
        }

        protected SimpleButton AddButton(string caption, int left, EventHandler click)
        {
            SimpleButton button = new SimpleButton();
            button.Text = caption;
            // All buttons added before _top moves share one row; callers move _top down after
            // placing them.
            button.Location = new Point(left, _top);
            button.Size = new Size(90, 26);
            button.Click += click;
            Controls.Add(button);
            return button;
        }

        /// <summary>
        /// 调用商品选择（F7）把选中的商品加入列表，已存在的商品不重复加入
        /// </summary>
        protected void PickItems(DataTable dt)
        {
            // Each selected item arrives as one string split on '|' into id, name, model and
            // number, in that order.
            foreach (string str in new GLView().callGLView(SQLConnection.PropsString))
            {
                string[] values = str.Split('|');
                int itemId = Convert.ToInt32(values[0]);
                // An id already present in a current row is skipped, so picking it again keeps its
                // existing quantity.
                if (dt.Select("FItemID=" + itemId).Length > 0)
                {
                    continue;
                }
                DataRow dr = dt.NewRow();
                dr["FItemID"] = itemId;
                dr["FItemName"] = values[1];
                dr["FModel"] = values[2];
                dr["FItemNumber"] = values[3];
                // New rows start with quantity 1.
                dr["FQty"] = 1;
                // Only tables that have an FUnit column get the item's default unit.
                if (dt.Columns.Contains("FUnit"))
                {
                    dr["FUnit"] = GiftItemDal.GetDefaultUnit(itemId);
                }
                dt.Rows.Add(dr);
            }
        }

        protected void DeleteRow(GridView gv)
        {
            // With no focused row, dr is null and nothing happens. Otherwise the row is only
            // marked Deleted, which Select() then ignores.
            DataRow dr = gv.GetDataRow(gv.FocusedRowHandle);
            if (dr != null)
            {
                dr.Delete();
            }
        }

        protected virtual bool CheckValid(out string message)
        {
            message = string.Empty;
            decimal amount;
            int count;
            // Checks stop at the first failure, so message reports one problem. N is checked only
            // when the second or third mode is selected. When levels were given, a single level
            // left at discount value 0 fails validation.
            if (IsBuy && _dtBuy.Select().Length == 0)
                message = "请添加购买商品！";
            else if (IsBuy && radioGroup_Mode.SelectedIndex > 0 && (!int.TryParse(txt_Count.Text, out count) || count <= 0))
                message = "请输入N的值！";
            else if (IsReach && (!decimal.TryParse(txt_Amount.Text, out amount) || amount <= 0))
                message = "请输入买满金额！";
            else if (_levels != null && _dtDiscount.Select("FGiftValue = 0").Length > 0)
                message = "请设置各会员等级的折扣值！";
            // Valid when none of the checks set a message.
            return message.Length == 0;
        }

        /// <summary>
        /// 把界面内容写入方案并生成方案描述
        /// </summary>
        protected virtual string SetPromotion()
        {
            string desc = "";
            _promotion.FGiftTypeID = (int)_giftType;
            // Resets the mode to buy-all and N to 0 first, so a type that is not a buy type does
            // not keep buy settings from earlier.
            _promotion.FGiftModeID = (int)Enum_GiftModel.GiftModel_DicountByAll;
            _promotion.FBuyTypeCount = 0;
            if (IsBuy)
            {
                _promotion.FGiftModeID = (int)radioGroup_Mode.EditValue;
                // N is stored only for the second and third modes. CheckValid has already
                // confirmed it parses as a positive integer.
                _promotion.FBuyTypeCount = radioGroup_Mode.SelectedIndex > 0 ? int.Parse(txt_Count.Text) : 0;
                // The buy items are rebuilt from the grid's current rows, replacing any earlier
                // list.
                _promotion.BuyItems = new List<BuyItemModel>();
                foreach (DataRow dr in _dtBuy.Select())
                {
                    _promotion.BuyItems.Add(new BuyItemModel { FPromotionID = _promotion.FPromotionID, FItemID = (int)dr["FItemID"], FItemName = dr["FItemName"].ToString(),
                        FItemNumber = dr["FItemNumber"].ToString(), FModel = dr["FModel"].ToString(), FQty = Convert.ToDecimal(dr["FQty"]) });
                    // Two rows A with quantity 1 and B with quantity 2 give "购买:
                    // A,数量x1.00+B,数量x2.00".
                    desc += (desc == "" ? "购买: " : "+") + dr["FItemName"] + ",数量x" + string.Format("{0:N2}", dr["FQty"]);
                }
                // Appends the selected mode's caption with N replaced by the typed count, so
                // 购买任意N种商品 with 3 becomes 购买任意3种商品.
                desc += ";" + radioGroup_Mode.Properties.Items[radioGroup_Mode.SelectedIndex].Description.Replace("N", txt_Count.Text);
            }
            if (IsReach)
            {
                _promotion.FAmount = decimal.Parse(txt_Amount.Text);
                desc += "买满金额: " + txt_Amount.Text;
            }
            _promotion.Discounts = new List<DiscountGiftRuleModel>();
            foreach (DataRow dr in _dtDiscount.Select())
            {
                // Maps the display text back: 折扣金额 becomes the amount type, and any other text
                // becomes the rate type.
                int type = dr["FGiftDiscountType"].ToString() == "折扣金额" ? (int)Enum_Discount.Discount_Amount : (int)Enum_Discount.Discount_Rate;
                _promotion.Discounts.Add(new DiscountGiftRuleModel { FPromotionID = _promotion.FPromotionID, FVIPLevel = (int)dr["FVIPLevel"],
                    FGiftDiscountType = type, FGiftValue = Convert.ToDecimal(dr["FGiftValue"]) });
                // Each level adds "name type:value" after a semicolon, for example 所有顾客 折扣率:0.85.
                desc += (desc == "" ? "" : ";") + dr["FLevelName"] + " " + dr["FGiftDiscountType"] + ":" + string.Format("{0:0.##}", dr["FGiftValue"]);
            }
            return desc;
        }

        private void btnConfirm_Click(object sender, EventArgs e)
        {
            string message;
            // Commits any cell still being edited, so validation and SetPromotion read the values
            // just typed.
            gridViewDiscount.PostEditor();
            if (gridViewBuy != null) gridViewBuy.PostEditor();
            if (!CheckValid(out message))
            {
                XtraMessageBox.Show(message, "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            _promotion.FDescription = SetPromotion();
            _promotion.HasChanged = true;
            // Removing the entry with the same FPromotionID first means editing an existing
            // promotion does not add a duplicate to the owner's list.
            _owner.Promotions.RemoveAll(p => p.FPromotionID == _promotion.FPromotionID);
            _owner.Promotions.Add(_promotion);
            _owner.SetPromotionDes(_promotion.FDescription, _promotion.FPromotionID);
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
