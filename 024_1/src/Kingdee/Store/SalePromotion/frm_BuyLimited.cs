/*
 * A DevExpress dialog edits a purchase-limit promotion: a per-item cap, an overall cap, a limit
 * rule, and a grid of the items the limits cover. The constructor sets the connection string,
 * builds the grid's DataTable, then loads the saved model and items from BuyLimitedDal into the
 * controls; the table must exist first, because the load adds rows to it. Items are chosen through
 * GLView, opened by double-clicking the item-name cell or pressing F7, and merged into a copy of
 * the table that then replaces _dtBuy. OK rebuilds the model and item list from the controls and
 * the rows that have an item ID, saves them through BuyLimitedDal.Save and closes with
 * DialogResult.OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Grid;
using Kingdee.Store.VBService;
using Kingdee.Store.PromotionBussiness.Model;
using Kingdee.Store.PromotionBussiness;
using Kingdee.Store.PromotionBussiness.DAL;
using DevExpress.XtraGrid;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.Mask;

namespace Kingdee.Store.SalePromotion
{
    public class frm_BuyLimited : DevExpress.XtraEditors.XtraForm
    {
        /// <summary>
        /// 购买项目表
        /// </summary>
        private DataTable _dtBuy;
        /// <summary>
        /// The promotion settings being edited: loaded when the form opens and replaced by a fresh
        /// instance built from the controls on OK.
        /// </summary>
        private Kingdee.Store.PromotionBussiness.Model.PromotionLimited _pro;
        /// <summary>
        /// Items read from BuyLimitedDal at load; rebuilt from the grid rows on OK and passed to
        /// Save.
        /// </summary>
        private List<BuyItemLimited> _lstBuy;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraEditors.SimpleButton btnOK;
        private DevExpress.XtraEditors.SpinEdit txt_EachLimited;
        private DevExpress.XtraEditors.CheckEdit cEdit_EachLimited;
        private DevExpress.XtraEditors.CheckEdit cEdit_AllLimited;
        private DevExpress.XtraEditors.SpinEdit txt_AllLimited;
        private DevExpress.XtraEditors.RadioGroup rGroup_LimitedDetail;
        private GridControl gControlBuy;
        private GridView gViewBuy;
        private GridView gridView1;
        private DevExpress.XtraEditors.SimpleButton btnAddRow;
        private DevExpress.XtraEditors.SimpleButton btnDelRow;
        private DevExpress.XtraEditors.GroupControl Group_Buy;

        public frm_BuyLimited(string propsString )
        {

            InitializeComponent();
            // Runs before InitialOtherOptions, whose DAL reads come next.
            SQLConnection.SetConectionStr(propsString);

            InitialBuyDataSource();
            InitialOtherOptions();
        }
        /// <summary>
        /// 初始化其它控件设置
        /// </summary>
        private void InitialOtherOptions()
        {
            // A null result falls back to a new PromotionLimited, so the reads below always have
            // an object.
            _pro = BuyLimitedDal.GetModel() ?? new PromotionLimited();
            _lstBuy = BuyLimitedDal.GetItems();

            // A limit of zero or less counts as off: the box stays unchecked and the spin edit
            // keeps its designer value of 1. Checking the box fires CheckedChanged, which enables
            // the spin edit.
            this.cEdit_EachLimited.Checked = _pro.FEachLimited > 0;
            if (_pro.FEachLimited > 0)
                this.txt_EachLimited.EditValue = _pro.FEachLimited;
            this.cEdit_AllLimited.Checked = _pro.FAllLimited > 0;
            if (_pro.FAllLimited > 0)
                this.txt_AllLimited.EditValue = _pro.FAllLimited;
            // The radio items carry short values 0, 1 and 2, so the int rule is cast to short to
            // compare equal to one of them.
            this.rGroup_LimitedDetail.EditValue = (short)_pro.FRule;

            foreach (BuyItemLimited item in _lstBuy)
            {
                // Values follow the column order set in InitialBuyDataSource.
                _dtBuy.Rows.Add(new object[] { 
                        item.FItemID,
                        item.FItemName,
                        item.FModel,
                        item.FItemNumber,
                        item.FQty 
                        });
            }
        }

        #region 初始化购买数据集
        /// <summary>
        /// 初始化购买数据集
        /// </summary>
        private void InitialBuyDataSource()
        {
            // Every Rows.Add object array in this class relies on this column order: ID, name,
            // model, number, quantity.
            _dtBuy = new DataTable();
            _dtBuy.Columns.Add("FItemID", typeof(int));
            _dtBuy.Columns.Add("FItemName", typeof(string));
            _dtBuy.Columns.Add("FModel", typeof(string));
            _dtBuy.Columns.Add("FItemNumber", typeof(string));
            _dtBuy.Columns.Add("FQty", typeof(decimal));

            _dtBuy.Columns["FItemID"].Caption = "物料ID";
            _dtBuy.Columns["FItemName"].Caption = "购买商品";
            _dtBuy.Columns["FModel"].Caption = "规格型号";
            _dtBuy.Columns["FItemNumber"].Caption = "商品代码";
            _dtBuy.Columns["FQty"].Caption = "购买数量";

            // Binding and PopulateColumns create grid columns named after the table columns, which
            // SetBuyColumns then looks up by field name.
            this.gControlBuy.DataSource = _dtBuy;
            this.gControlBuy.ForceInitialize();
            this.gViewBuy.PopulateColumns();
            SetBuyColumns();
        }

        /// <summary>
        /// 设置购买列表列格式
        /// </summary>
        private void SetBuyColumns()
        {
            // Quantity editor: numeric mask with no decimals, minus key blocked, a left click
            // selects all the text, and empty text is parsed as 0.
            RepositoryItemTextEdit repositoryItemTextQty = new RepositoryItemTextEdit();
            repositoryItemTextQty.ParseEditValue += new ConvertEditValueEventHandler(dtQty_ParseEditValue);
            repositoryItemTextQty.KeyPress += new System.Windows.Forms.KeyPressEventHandler(dtText_KeyPress);
            repositoryItemTextQty.MouseUp += new MouseEventHandler(textBox_MouseUp);
            repositoryItemTextQty.Mask.MaskType = MaskType.Numeric;
            repositoryItemTextQty.Mask.EditMask = "N0";
            // Item-name editor whose double-click opens the item picker through DoRowDouble.
            RepositoryItemTextEdit repositoryItemTextItemName = new RepositoryItemTextEdit();
            repositoryItemTextItemName.DoubleClick += new EventHandler(buy_DoubleClick);

            // A VisibleIndex of -1 hides the ID column; its values stay in the table and decide
            // which rows are saved.
            this.gViewBuy.Columns["FItemID"].VisibleIndex = -1;
            this.gViewBuy.Columns["FItemID"].AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gViewBuy.Columns["FItemID"].AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gViewBuy.Columns["FItemID"].OptionsColumn.AllowEdit = false;
            this.gViewBuy.Columns["FItemID"].Caption = "物料ID";


            this.gViewBuy.Columns["FItemName"].AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gViewBuy.Columns["FItemName"].AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gViewBuy.Columns["FItemName"].OptionsColumn.AllowEdit = true;
            this.gViewBuy.Columns["FItemName"].Caption = "购买商品";
            this.gViewBuy.Columns["FItemName"].ColumnEdit = repositoryItemTextItemName;

            this.gViewBuy.Columns["FModel"].AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gViewBuy.Columns["FModel"].AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gViewBuy.Columns["FModel"].OptionsColumn.AllowEdit = false;
            this.gViewBuy.Columns["FModel"].Caption = "规格型号";

            this.gViewBuy.Columns["FItemNumber"].AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gViewBuy.Columns["FItemNumber"].AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gViewBuy.Columns["FItemNumber"].OptionsColumn.AllowEdit = false;
            this.gViewBuy.Columns["FItemNumber"].Caption = "商品代码";


            this.gViewBuy.Columns["FQty"].AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gViewBuy.Columns["FQty"].AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gViewBuy.Columns["FQty"].DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.gViewBuy.Columns["FQty"].DisplayFormat.FormatString = "N0";
            this.gViewBuy.Columns["FQty"].Caption = "购买数量";
            this.gViewBuy.Columns["FQty"].ColumnEdit = repositoryItemTextQty;
        }

        /// <summary>
        /// When both the text and the edit value are empty, 0 is committed instead of an empty
        /// cell. Non-empty text passes e.Value through unchanged.
        /// </summary>
        private void dtQty_ParseEditValue(object sender, DevExpress.XtraEditors.Controls.ConvertEditValueEventArgs e)
        {
            TextEdit textEdit = sender as TextEdit;
            object v = e.Value;
            if (textEdit.Text == string.Empty)
            {
                if (textEdit.EditValue == null || textEdit.EditValue.ToString() == "")
                {
                    e.Value = 0;
                    return;
                }
            }
            else
            {
                e.Value = v;
            }
        }

        private void dtText_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Blocks typing a minus sign, so a negative quantity cannot be entered from the
            // keyboard.
            if (e.KeyChar == '-') e.Handled = true;
        }

        private void buy_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = true;
        }

        private void textBox_MouseUp(object sender, MouseEventArgs e)
        {
            TextEdit txt = (TextEdit)sender;
            // A left click selects the whole text, so typing replaces the old quantity.
            if (e.Button == MouseButtons.Left)
            {
                txt.SelectAll();
            }
            txt.Tag = false;
        }

        private void buy_DoubleClick(object sender, EventArgs e)
        {
            DoRowDouble();
        }

        /// <summary>
        /// Picks items and merges them into the list. All work is done on a copy, so when a
        /// duplicate is found the message is shown and _dtBuy is left exactly as it was.
        /// </summary>
        private void DoRowDouble()
        {
            try
            {
                DataTable dt = null;
                StringBuilder strMsg = new StringBuilder();
                dt = _dtBuy.Copy();
                // The text of the cell being edited; a non-empty value picks the row whose name it
                // matches, and that row takes the chosen item.
                string filter = Convert.ToString(this.gViewBuy.EditingValue);
                #region 多选

                GLView _glView = new GLView();
                // Each returned string is split on '|' into ID, name, model and number; for
                // example "12|Pen|A4|P01" gives ID 12.
                List<string> _list = _glView.callGLView(SQLConnection.PropsString);

                foreach (string itemList in _list)
                {
                    string[] arrItems = itemList.Split(new char[] { '|' });
                    int itemID = Convert.ToInt32(arrItems[0]);
                    string itemName = arrItems[1];
                    string itemModel = arrItems[2];
                    string itemNumber = arrItems[3];
                    DataRow[] drsBuy = dt.Select("FItemID=" + itemID);
                    #region 新增判断
                    // Duplicates are only gathered here; after the loop, one duplicate cancels the
                    // whole pick.
                    if (drsBuy.Length > 0)//如果已存在
                    {
                        strMsg.Append("[" + itemNumber + "：" + itemName + "]");
                        continue;
                    }
                    else if (filter.Length > 0)
                    {
                        // Quotes are doubled for the filter expression. The first row whose name
                        // matches gets the item's fields and keeps its quantity. If two items are
                        // picked while editing "Pen", the first replaces the Pen row; the row's
                        // name then changes, so the second is appended with quantity 1.
                        DataRow dr = dt.Select(string.Format("FItemName='{0}'", filter.Replace("'", "''"))).FirstOrDefault();
                        if (dr != null)//如果不存在且选择行存在
                        {

                            dr["FItemID"] = itemID;
                            dr["FItemName"] = itemName;
                            dr["FModel"] = itemModel;
                            dr["FItemNumber"] = itemNumber;
                            continue;
                        }
                        else//如果不存在且选择行不存在
                        {
                            // No row has the typed name, so the item is appended with quantity 1.
                            dt.Rows.Add(new object[] { 
                        itemID,
                        itemName,
                        itemModel,
                        itemNumber,
                        1 
                        });
                            continue;
                        }
                    }
                    else//如果不存在且未选择行
                    {
                        dt.Rows.Add(new object[] { 
                        itemID,
                        itemName,
                        itemModel,
                        itemNumber,
                        1 
                        });
                        continue;
                    }
                    #endregion
                }
                if (strMsg.Length > 0)
                {
                    XtraMessageBox.Show("商品" + strMsg.ToString() + "在列表中已经存在！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                #endregion

                //删除空行
                for (int j = dt.Rows.Count - 1; j >= 0; j--)
                {
                    // DBNull IDs print as "", so rows with no item, including the blank entry row,
                    // are removed before a new blank row is added below.
                    if (dt.Rows[j]["FItemID"].ToString() == "")
                    {
                        dt.Rows.RemoveAt(j);
                    }
                }
                // The merged copy becomes the grid's table, with one blank row (quantity 1) at the
                // end for the next entry.
                _dtBuy = dt;
                _dtBuy.Rows.Add(new object[] { 
                        null,
                        null,
                        null,
                        null,
                        1 
                        });
                // The new table needs a fresh binding and column setup, so the
                // InitialBuyDataSource steps run again.
                this.gControlBuy.DataSource = _dtBuy;
                this.gControlBuy.ForceInitialize();
                this.gViewBuy.PopulateColumns();
                this.SetBuyColumns();
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show(ex.Message, "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #endregion

        #region 按钮事件

        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                // Commits the cell still being edited, so its value is in _dtBuy before the rows
                // are read.
                this.gViewBuy.PostEditor();

                _pro = new PromotionLimited();
                // An unchecked box saves 0, the same value the load treats as off.
                _pro.FEachLimited = cEdit_EachLimited.Checked ? Convert.ToInt32(txt_EachLimited.EditValue) : 0;
                _pro.FAllLimited = cEdit_AllLimited.Checked ? Convert.ToInt32(txt_AllLimited.EditValue) : 0;
                _pro.FRule = Convert.ToInt32(rGroup_LimitedDetail.EditValue);

                //空行不保存
                _lstBuy = new List<BuyItemLimited>();
                // Rows without an item ID are left out. Select returns only current rows, so rows
                // removed with Delete are not saved.
                foreach (DataRow dr in _dtBuy.Select("FItemID IS NOT NULL"))
                {
                    BuyItemLimited item = new BuyItemLimited();
                    item.FItemID = Convert.ToInt32(dr["FItemID"]);
                    item.FItemName = dr["FItemName"].ToString();
                    item.FModel = dr["FModel"].ToString();
                    item.FItemNumber = dr["FItemNumber"].ToString();
                    // An empty quantity is saved as 0.
                    item.FQty = dr.IsNull("FQty") ? 0 : Convert.ToDecimal(dr["FQty"]);
                    _lstBuy.Add(item);
                }

                // If Save throws, the catch shows the message and the form stays open with its
                // edits.
                BuyLimitedDal.Save(_pro, _lstBuy);
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show(ex.Message, "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void btnAddRow_Click(object sender, EventArgs e)
        {
            // A blank row with a null ID and quantity 1; it is not saved until an item is picked
            // into it.
            _dtBuy.Rows.Add(new object[] { 
                        null,
                        null,
                        null,
                        null,
                        1 
                        });
        }

        private void btnDelRow_Click(object sender, EventArgs e)
        {
            // A negative handle means no data row is focused, so nothing is deleted.
            if (this.gViewBuy.FocusedRowHandle >= 0)
            {
                // Delete marks the row deleted; the save query skips it.
                this.gViewBuy.GetDataRow(this.gViewBuy.FocusedRowHandle).Delete();
            }
        }

        #endregion

        private void gridControl_ProcessGridKey(object sender, KeyEventArgs e)
        {
            // F7 opens the same item picker as double-clicking the name cell.
            if (e.KeyCode == Keys.F7)
            {
                DoRowDouble();
            }
        }

        private void cEdit_EachLimited_CheckedChanged(object sender, EventArgs e)
        {
            // The spin edit can be edited only while its box is checked; this also runs when the
            // load sets Checked.
            this.txt_EachLimited.Enabled = cEdit_EachLimited.Checked;
        }

        private void cEdit_AllLimited_CheckedChanged(object sender, EventArgs e)
        {
            this.txt_AllLimited.Enabled = cEdit_AllLimited.Checked;
        }
        #region Component Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only an explicit Dispose call releases the designer's component container;
            // base.Dispose runs in both cases.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frm_BuyLimited));
            this.btnOK = new DevExpress.XtraEditors.SimpleButton();
            this.txt_EachLimited = new DevExpress.XtraEditors.SpinEdit();
            this.cEdit_EachLimited = new DevExpress.XtraEditors.CheckEdit();
            this.cEdit_AllLimited = new DevExpress.XtraEditors.CheckEdit();
            this.txt_AllLimited = new DevExpress.XtraEditors.SpinEdit();
            this.rGroup_LimitedDetail = new DevExpress.XtraEditors.RadioGroup();
            this.gControlBuy = new DevExpress.XtraGrid.GridControl();
            this.gViewBuy = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.btnAddRow = new DevExpress.XtraEditors.SimpleButton();
            this.btnDelRow = new DevExpress.XtraEditors.SimpleButton();
            this.Group_Buy = new DevExpress.XtraEditors.GroupControl();
            ((System.ComponentModel.ISupportInitialize)(this.txt_EachLimited.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cEdit_EachLimited.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cEdit_AllLimited.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txt_AllLimited.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rGroup_LimitedDetail.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gControlBuy)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gViewBuy)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Group_Buy)).BeginInit();
            this.Group_Buy.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.Image = ((System.Drawing.Image)(resources.GetObject("btnOK.Image")));
            this.btnOK.Location = new System.Drawing.Point(371, 488);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 9;
            this.btnOK.Text = "确定";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // txt_EachLimited
            // 
            this.txt_EachLimited.EditValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.txt_EachLimited.Enabled = false;
            this.txt_EachLimited.Location = new System.Drawing.Point(115, 416);
            this.txt_EachLimited.Name = "txt_EachLimited";
            this.txt_EachLimited.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.txt_EachLimited.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txt_EachLimited.Properties.IsFloatValue = false;
            this.txt_EachLimited.Properties.Mask.EditMask = "d";
            this.txt_EachLimited.Properties.MaxValue = new decimal(new int[] {
            1410065407,
            2,
            0,
            0});
            this.txt_EachLimited.Size = new System.Drawing.Size(52, 20);
            this.txt_EachLimited.TabIndex = 5;
            // 
            // cEdit_EachLimited
            // 
            this.cEdit_EachLimited.Location = new System.Drawing.Point(17, 416);
            this.cEdit_EachLimited.Name = "cEdit_EachLimited";
            this.cEdit_EachLimited.Properties.Caption = "每种商品限购                件";
            this.cEdit_EachLimited.Size = new System.Drawing.Size(181, 19);
            this.cEdit_EachLimited.TabIndex = 4;
            this.cEdit_EachLimited.Tag = "";
            this.cEdit_EachLimited.CheckedChanged += new System.EventHandler(this.cEdit_EachLimited_CheckedChanged);
            // 
            // cEdit_AllLimited
            // 
            this.cEdit_AllLimited.Location = new System.Drawing.Point(221, 416);
            this.cEdit_AllLimited.Name = "cEdit_AllLimited";
            this.cEdit_AllLimited.Properties.Caption = "所有商品共限购                件";
            this.cEdit_AllLimited.Size = new System.Drawing.Size(202, 19);
            this.cEdit_AllLimited.TabIndex = 6;
            this.cEdit_AllLimited.Tag = "";
            this.cEdit_AllLimited.CheckedChanged += new System.EventHandler(this.cEdit_AllLimited_CheckedChanged);
            // 
            // txt_AllLimited
            // 
            this.txt_AllLimited.EditValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.txt_AllLimited.Enabled = false;
            this.txt_AllLimited.Location = new System.Drawing.Point(330, 416);
            this.txt_AllLimited.Name = "txt_AllLimited";
            this.txt_AllLimited.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.txt_AllLimited.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txt_AllLimited.Properties.IsFloatValue = false;
            this.txt_AllLimited.Properties.Mask.EditMask = "d";
            this.txt_AllLimited.Properties.MaxValue = new decimal(new int[] {
            1410065407,
            2,
            0,
            0});
            this.txt_AllLimited.Size = new System.Drawing.Size(52, 20);
            this.txt_AllLimited.TabIndex = 7;
            // 
            // rGroup_LimitedDetail
            // 
            this.rGroup_LimitedDetail.EditValue = ((short)(0));
            this.rGroup_LimitedDetail.Location = new System.Drawing.Point(15, 446);
            this.rGroup_LimitedDetail.Name = "rGroup_LimitedDetail";
            this.rGroup_LimitedDetail.Properties.AllowMouseWheel = false;
            this.rGroup_LimitedDetail.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.rGroup_LimitedDetail.Properties.Appearance.Options.UseBackColor = true;
            this.rGroup_LimitedDetail.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.rGroup_LimitedDetail.Properties.Items.AddRange(new DevExpress.XtraEditors.Controls.RadioGroupItem[] {
            new DevExpress.XtraEditors.Controls.RadioGroupItem((short)(0), "每单限量"),
            new DevExpress.XtraEditors.Controls.RadioGroupItem((short)(1), "每日限量"),
            new DevExpress.XtraEditors.Controls.RadioGroupItem((short)(2), "促销期间内限量")});
            this.rGroup_LimitedDetail.Size = new System.Drawing.Size(399, 25);
            this.rGroup_LimitedDetail.TabIndex = 8;
            // 
            // gControlBuy
            // 
            this.gControlBuy.Location = new System.Drawing.Point(11, 40);
            this.gControlBuy.MainView = this.gViewBuy;
            this.gControlBuy.Name = "gControlBuy";
            this.gControlBuy.Size = new System.Drawing.Size(381, 341);
            this.gControlBuy.TabIndex = 3;
            this.gControlBuy.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gViewBuy,
            this.gridView1});
            this.gControlBuy.ProcessGridKey += new System.Windows.Forms.KeyEventHandler(this.gridControl_ProcessGridKey);
            // 
            // gViewBuy
            // 
            this.gViewBuy.GridControl = this.gControlBuy;
            this.gViewBuy.Name = "gViewBuy";
            this.gViewBuy.OptionsView.ShowGroupPanel = false;
            // 
            // gridView1
            // 
            this.gridView1.GridControl = this.gControlBuy;
            this.gridView1.Name = "gridView1";
            // 
            // btnAddRow
            // 
            this.btnAddRow.Image = ((System.Drawing.Image)(resources.GetObject("btnAddRow.Image")));
            this.btnAddRow.Location = new System.Drawing.Point(11, 11);
            this.btnAddRow.Name = "btnAddRow";
            this.btnAddRow.Size = new System.Drawing.Size(75, 23);
            this.btnAddRow.TabIndex = 1;
            this.btnAddRow.Text = "添加行";
            this.btnAddRow.Click += new System.EventHandler(this.btnAddRow_Click);
            // 
            // btnDelRow
            // 
            this.btnDelRow.Image = ((System.Drawing.Image)(resources.GetObject("btnDelRow.Image")));
            this.btnDelRow.Location = new System.Drawing.Point(105, 11);
            this.btnDelRow.Name = "btnDelRow";
            this.btnDelRow.Size = new System.Drawing.Size(75, 23);
            this.btnDelRow.TabIndex = 2;
            this.btnDelRow.Text = "删除行";
            this.btnDelRow.Click += new System.EventHandler(this.btnDelRow_Click);
            // 
            // Group_Buy
            // 
            this.Group_Buy.AppearanceCaption.Font = new System.Drawing.Font("Tahoma", 21.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Group_Buy.AppearanceCaption.Options.UseFont = true;
            this.Group_Buy.Controls.Add(this.btnDelRow);
            this.Group_Buy.Controls.Add(this.btnAddRow);
            this.Group_Buy.Controls.Add(this.gControlBuy);
            this.Group_Buy.Location = new System.Drawing.Point(10, 10);
            this.Group_Buy.Name = "Group_Buy";
            this.Group_Buy.Size = new System.Drawing.Size(436, 397);
            this.Group_Buy.TabIndex = 9;
            // 
            // frm_BuyLimited
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(458, 514);
            this.Controls.Add(this.rGroup_LimitedDetail);
            this.Controls.Add(this.txt_AllLimited);
            this.Controls.Add(this.cEdit_AllLimited);
            this.Controls.Add(this.txt_EachLimited);
            this.Controls.Add(this.cEdit_EachLimited);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.Group_Buy);
            this.Name = "frm_BuyLimited";
            this.Text = "限购促销";
            ((System.ComponentModel.ISupportInitialize)(this.txt_EachLimited.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cEdit_EachLimited.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cEdit_AllLimited.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txt_AllLimited.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rGroup_LimitedDetail.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gControlBuy)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gViewBuy)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Group_Buy)).EndInit();
            this.Group_Buy.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
        #endregion
    }
}
