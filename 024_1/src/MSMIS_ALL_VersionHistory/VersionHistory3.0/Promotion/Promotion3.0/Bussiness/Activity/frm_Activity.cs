/*
 * Lets a user create, copy or edit one promotion activity: its name, validity window, optional
 * weekday or month-day and time-of-day limits, VIP levels, participating web shops and stores, and
 * a grid of promotion rows whose content is edited in child dialogs. For ADD, the Load handler
 * builds the controls, repository items and tables. For every other operation only LoadData builds
 * them, then fills them from an ActivityModel. Child dialogs share the _promotions list and write
 * their row's text back through SetPromotionDes at FocusedRowHandle. Saving runs CheckValid,
 * copies the controls into _ThisActivity with SetActivity, then calls ActivityDal.Save, and
 * closing repeats SetActivity to detect unsaved changes.
 */
namespace Kingdee.Store.SalePromotion
{
    using DevExpress.Utils;
    using DevExpress.XtraEditors;
    using DevExpress.XtraEditors.Controls;
    using DevExpress.XtraEditors.Repository;
    using DevExpress.XtraGrid.Columns;
    using DevExpress.XtraGrid.Views.Base;
    using DevExpress.XtraGrid.Views.Grid;
    using DevExpress.XtraSplashScreen;
    using DevExpress.XtraTreeList;
    using DevExpress.XtraTreeList.Nodes;
    using Kingdee.Store.PromotionBussiness;
    using Kingdee.Store.PromotionBussiness.DAL;
    using Kingdee.Store.PromotionBussiness.Model;
    using Kingdee.Store.VBService;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Linq;
    using System.Windows.Forms;

    public class frm_Activity : XtraForm
    {
        /// <summary>
        /// Backing table of the promotion grid, with columns FSelect, FGiftType, FSetting,
        /// FDescription and a hidden FPromotionID; each row is linked to a PromotionModel in
        /// _promotions only through that ID.
        /// </summary>
        private DataTable _dt;
        /// <summary>
        /// Shared gift-type editor filled in InitialRepository; CustomRowCellEdit uses it only for
        /// rows whose content is not yet set.
        /// </summary>
        private RepositoryItemComboBox _comboBox;
        /// <summary>
        /// Hyperlink editor placed in the FSetting column; clicking that column opens the content
        /// dialog.
        /// </summary>
        private RepositoryItemHyperLinkEdit _link;
        private RepositoryItemCheckEdit _check;
        /// <summary>
        /// Calling form; its RefreshData runs on close when a save succeeded during this session.
        /// </summary>
        private frm_MainApp _owner;
        /// <summary>
        /// Held from the constructor or created in Save, and released in FormClosing whenever it is
        /// not null.
        /// </summary>
        private NetControl _NCTRL;
        /// <summary>
        /// Set only after a successful save and read only in FormClosing, to decide whether the
        /// owner is refreshed.
        /// </summary>
        private bool _isvalidsaved = false;
        /// <summary>
        /// Counter behind GetTempSoloPromotionID; it only moves downward from zero, so temporary
        /// promotion IDs are negative.
        /// </summary>
        private int iMaxTempPromotionID = 0;
        /// <summary>
        /// Web shops currently offered in the left list; rebuilt by the keyword filter and reduced
        /// when shops are chosen.
        /// </summary>
        private DataTable _dtWebShopWait;
        /// <summary>
        /// Full copy of the web shop list taken once at load; the keyword filter always searches
        /// this copy.
        /// </summary>
        private DataTable _dtWebShopWait_All;
        /// <summary>
        /// Chosen web shops; SetActivity joins their FWebShopID values into FWebShopInActivity.
        /// </summary>
        private DataTable _dtWebShopVerify;
        /// <summary>
        /// Store tree rows offered on the left, keyed by ID, with ParentID links that MoveDtList
        /// keeps consistent.
        /// </summary>
        private DataTable _dtRealShopWait;
        /// <summary>
        /// Full copy of the store tree taken once at load; the keyword filter searches it and uses
        /// it to count children.
        /// </summary>
        private DataTable _dtRealShopWait_All;
        /// <summary>
        /// Chosen store tree rows; rows with FDetail equal to 1 supply the FItemID values saved as
        /// FStoreInActivity.
        /// </summary>
        private DataTable _dtRealShopVerify;
        /// <summary>
        /// Maps a VIP level's display name to its level value; loaded once per form in
        /// InitialDataSource.
        /// </summary>
        private Dictionary<string, int> _dictLevels;
        /// <summary>
        /// Model being edited; LoadData replaces it and SetActivity overwrites it from the
        /// controls.
        /// </summary>
        private ActivityModel _ThisActivity;
        /// <summary>
        /// Snapshot used to put _ThisActivity back after a failed save or a cancelled close.
        /// </summary>
        private ActivityModel _OldActivity;
        /// <summary>
        /// Promotions shared with the child dialogs; stays null until an activity is loaded or a
        /// setting cell is clicked.
        /// </summary>
        private List<PromotionModel> _promotions;
        private Enum_Operation _operationType;
        /// <summary>
        /// Grid row handle recorded when a setting cell is clicked; SetPromotionDes writes to this
        /// row.
        /// </summary>
        private int _focusedRowHandle;
        private Enum_FActivityType _activityType;
        private IContainer components;
        private DateEdit dateEdit_EndTime;
        private LabelControl labelControl3;
        private DateEdit dateEdit_StartTime;
        private LabelControl labelControl2;
        private TextEdit textEdit_ActivityName;
        private LabelControl labelControl1;
        private CheckEdit checkEdit1;
        private CheckEdit checkEdit2;
        private LabelControl labelControl4;
        private CheckEdit checkEdit_VipLevel;
        private DevExpress.XtraTab.XtraTabControl xtraTabControl1;
        private DevExpress.XtraTab.XtraTabPage xtraTabPage1;
        private DevExpress.XtraTab.XtraTabPage xtraTabPage2;
        private SimpleButton btn_RealWait;
        private SimpleButton btn_WebWait;
        private SimpleButton btn_WebVerify;
        private SimpleButton btn_RealVerify;
        private CheckedListBoxControl CBox_WebShopVerify;
        private CheckedListBoxControl CBox_WebShopWait;
        private DevExpress.XtraTreeList.TreeList Tree_RealShopVerify;
        private DevExpress.XtraTreeList.TreeList Tree_RealShopWait;
        private PanelControl panelControl2;
        private RichTextBox richTextBox_Description;
        private LabelControl labelControl5;
        private PanelControl panelControl1;
        private DevExpress.XtraGrid.GridControl gridControl1;
        private GridView gridView1;
        private SimpleButton simpleButton_DeleteRow;
        private SimpleButton simpleButton_AddRow;
        private SimpleButton simpleButton_Save;
        private DevExpress.XtraEditors.TimeEdit timeEdit_LimitTimeStart;
        private DevExpress.XtraEditors.TimeEdit timeEdit_LimitTimeEnd;
        private ComboBoxEdit cbBE_EffictiveRange;
        private SimpleButton btn_ActivityRangeClear;
        private SimpleButton btn_ActivityRangeFull;
        private CheckedListBox cKLB_ActivityRange;
        private SimpleButton btn_WebVerifyClear;
        private SimpleButton btn_WebVerifyFull;
        private SimpleButton btn_WebWaitClear;
        private SimpleButton btn_WebWaitFull;
        private SimpleButton btn_RealVerifyClear;
        private SimpleButton btn_RealVerifyFull;
        private SimpleButton btn_RealWaitClear;
        private SimpleButton btn_RealWaitFull;
        private CheckedListBox cKLB_VIPType;
        private PanelControl panelCtrl_Rule_Buy;
        private LabelControl lbl_Rule_Buy;
        private PanelControl panelCtrl_Rule_Reach;
        private LabelControl lbl_Rule_Reach;
        private RadioGroup radioGroup_Rule_Buy;
        private RadioGroup radioGroup_Rule_Reach;
        private TextEdit txtWebShopKeyWord;
        private TextEdit txtRealShopKey;
        /// <summary>
        /// Last value given to SetControlEnable; exposed read-only through the Enabled property.
        /// </summary>
        private bool _enabled = true;

        /// <summary>
        /// Only stores the arguments; controls and data are filled later by the Load handler or by
        /// LoadData. Activity types other than BuyGiving have no repeat rules, so both rule panels
        /// are hidden and the form is shortened with the bottom panel moved up into the freed
        /// space.
        /// </summary>
        public frm_Activity(Enum_FActivityType activityType, frm_MainApp owner, NetControl NCTRL, Enum_Operation operation = Enum_Operation.ADD)
        {
            this.InitializeComponent();
            this._activityType = activityType;
            this._operationType = operation;
            this._owner = owner;
            this._isvalidsaved = false;
            this._NCTRL = NCTRL;
            if (activityType != Enum_FActivityType.BuyGiving)
            {
                this.panelCtrl_Rule_Buy.Visible = false;
                this.panelCtrl_Rule_Reach.Visible = false;
                base.Height = 673;
                this.panelControl2.Top = 353;
            }
        }

        /// <summary>
        /// Checks the inputs in a fixed order and stops at the first failure, returning its message
        /// and focusing the control at fault. It also changes data: for a BuyDiscount activity
        /// limited to VIP levels, it removes from each promotion the discount rules whose level is
        /// not selected. On success the message is a single space.
        /// </summary>
        private bool CheckValid(out string unvalidmsg)
        {
            if (this.textEdit_ActivityName.Text.Length == 0)
            {
                unvalidmsg = "活动名称不能为空！";
                this.textEdit_ActivityName.Focus();
                return false;
            }
            // Only new and copied activities are checked against existing names; MODIFY skips the
            // lookup.
            if ((this._operationType == Enum_Operation.ADD) || (this._operationType == Enum_Operation.COPY))
            {
                if (ActivityDal.ActivityExist(this.textEdit_ActivityName.Text))
                {
                    unvalidmsg = "活动名称已存在，请更换名称！";
                    this.textEdit_ActivityName.Focus();
                    return false;
                }
            }
            if ((this.dateEdit_StartTime.EditValue == null) || (this.dateEdit_StartTime.EditValue.ToString().Length == 0))
            {
                unvalidmsg = "请指定活动生效开始时间！";
                this.dateEdit_StartTime.Focus();
                return false;
            }
            if ((this.dateEdit_EndTime.EditValue == null) || (this.dateEdit_EndTime.EditValue.ToString().Length == 0))
            {
                unvalidmsg = "请指定活动生效结束时间！";
                this.dateEdit_EndTime.Focus();
                return false;
            }
            // Both values are parsed from their text form; equal times fail too, so a start and
            // end of the same second are rejected.
            DateTime startTime = Convert.ToDateTime(this.dateEdit_StartTime.EditValue.ToString());
            DateTime endTime = Convert.ToDateTime(this.dateEdit_EndTime.EditValue.ToString());
            if (startTime >= endTime)
            {
                unvalidmsg = "指定的活动生效结束时间必须大于开始时间！";
                this.dateEdit_EndTime.Focus();
                return false;
            }
            // A weekday or month-day range is required only while the range check box is on.
            if (this.checkEdit1.Checked && (this.cKLB_ActivityRange.CheckedItemCount == 0))
            {
                unvalidmsg = "请指定活动生效范围！";
                this.cKLB_ActivityRange.Focus();
                return false;
            }
            if (this.checkEdit2.Checked)
            {
                // Both time-of-day values are parsed as full DateTime values from the editors'
                // text; an end equal to the start is rejected.
                DateTime limitStart = Convert.ToDateTime(this.timeEdit_LimitTimeStart.EditValue.ToString());
                DateTime limitEnd = Convert.ToDateTime(this.timeEdit_LimitTimeEnd.EditValue.ToString());
                if (limitStart >= limitEnd)
                {
                    unvalidmsg = "指定活动期限内生效时点结束时点必须大于开始时点！";
                    this.timeEdit_LimitTimeEnd.Focus();
                    return false;
                }
            }
            if (this.checkEdit_VipLevel.Checked && (this.cKLB_VIPType.CheckedItemCount == 0))
            {
                unvalidmsg = "请指定参加活动会员等级！";
                this.cKLB_VIPType.Focus();
                return false;
            }
            // With VIP levels on a discount activity, every discount rule needs a nonzero
            // FGiftValue; no promotions at all fails with the same message.
            if (this.checkEdit_VipLevel.Checked && (this._activityType == Enum_FActivityType.BuyDiscount))
            {
                if (this._promotions == null)
                {
                    unvalidmsg = "当前活动指定了参与活动的等级，不允许存在折扣率或折扣额为零的详细折扣信息！";
                    this.gridControl1.Focus();
                    return false;
                }
                // At least one level is checked here, because the check above already returned on
                // zero checked items, so GetSelectedLevels does not throw.
                Dictionary<string, int> selectedLevels = this.GetSelectedLevels();
                foreach (PromotionModel model in this._promotions)
                {
                    List<DiscountGiftRuleModel> list = new List<DiscountGiftRuleModel>();
                    foreach (DiscountGiftRuleModel rule in model.Discounts)
                    {
                        if (rule.FGiftValue == 0M)
                        {
                            unvalidmsg = "当前活动指定了参与活动的等级，不允许存在折扣率或折扣额为零的详细折扣信息！";
                            this.gridControl1.Focus();
                            return false;
                        }
                        // Rules for unselected levels are gathered and removed after the loop,
                        // because a list cannot change while foreach walks it. Example: with only
                        // level 2 selected, a promotion with rules for levels 1 and 2 keeps only
                        // the level 2 rule. The removal stays in effect even if a later check
                        // fails.
                        if (!selectedLevels.ContainsValue(rule.FVIPLevel))
                        {
                            list.Add(rule);
                        }
                    }
                    foreach (DiscountGiftRuleModel rule in list)
                    {
                        model.Discounts.Remove(rule);
                    }
                }
            }
            // At least one web shop or one store must have been moved into a chosen list.
            if ((this.CBox_WebShopVerify.ItemCount == 0) && (this.Tree_RealShopVerify.Nodes.Count == 0))
            {
                unvalidmsg = "请指定参加活动的网店或门店！";
                return false;
            }
            if (this._dt.Rows.Count == 0)
            {
                unvalidmsg = "请设置详细活动内容！";
                this.gridControl1.Focus();
                return false;
            }
            // A row still holding the single-space description written by simpleButton_AddRow has
            // never had its content set.
            foreach (DataRow row in this._dt.Rows)
            {
                if (row["FDescription"].ToString() == " ")
                {
                    unvalidmsg = "请设置详细活动内容！";
                    this.gridControl1.Focus();
                    return false;
                }
            }
            unvalidmsg = " ";
            return true;
        }

        /// <summary>
        /// Rebuilds the range list and drops any previous checks. Index 0 adds the seven weekdays,
        /// with values 1 to 6 for Monday to Saturday and 0 for Sunday; index 1 adds month days 1 to
        /// 31. SetActivity and LoadData match saved ranges against these values.
        /// </summary>
        private void cbBE_EffictiveRange_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.cKLB_ActivityRange.Items.Clear();
            if (this.cbBE_EffictiveRange.SelectedIndex == 0)
            {
                this.cKLB_ActivityRange.Items.Add(1, "星期一", CheckState.Unchecked);
                this.cKLB_ActivityRange.Items.Add(2, "星期二", CheckState.Unchecked);
                this.cKLB_ActivityRange.Items.Add(3, "星期三", CheckState.Unchecked);
                this.cKLB_ActivityRange.Items.Add(4, "星期四", CheckState.Unchecked);
                this.cKLB_ActivityRange.Items.Add(5, "星期五", CheckState.Unchecked);
                this.cKLB_ActivityRange.Items.Add(6, "星期六", CheckState.Unchecked);
                this.cKLB_ActivityRange.Items.Add(0, "星期日", CheckState.Unchecked);
                this.cKLB_ActivityRange.FireInitialize(80, 20);
            }
            else if (this.cbBE_EffictiveRange.SelectedIndex == 1)
            {
                int num = 0x1f;
                for (int i = 1; i <= num; i++)
                {
                    this.cKLB_ActivityRange.Items.Add(i, i.ToString(), CheckState.Unchecked);
                }
                this.cKLB_ActivityRange.FireInitialize(0x23, 20);
            }
        }

        /// <summary>
        /// The gift type stays editable only while the row's description is blank; the single-space
        /// placeholder trims to empty. Once content exists, the cell gets a new read-only combo
        /// holding just the current type, so the type cannot change under existing content.
        /// </summary>
        private void gridView1_CustomRowCellEdit(object sender, CustomRowCellEditEventArgs e)
        {
            if (e.Column.FieldName == "FGiftType")
            {
                GridView view = (GridView) sender;
                DataRow row = view.GetDataRow(e.RowHandle);
                if (row["FDescription"].ToString().Trim() != string.Empty)
                {
                    RepositoryItemComboBox box = new RepositoryItemComboBox();
                    box.Items.Add(row["FGiftType"]);
                    box.ReadOnly = true;
                    e.RepositoryItem = box;
                }
                else
                {
                    e.RepositoryItem = this._comboBox;
                }
            }
            else if (e.Column.FieldName == "FSetting")
            {
                e.RepositoryItem = this._link;
            }
        }

        /// <summary>
        /// The combo, the range list and both of its buttons follow the check box together.
        /// </summary>
        private void checkEdit1_CheckedChanged(object sender, EventArgs e)
        {
            if (this.checkEdit1.Checked)
            {
                this.cbBE_EffictiveRange.Enabled = true;
                this.cKLB_ActivityRange.Enabled = true;
                this.btn_ActivityRangeFull.Enabled = true;
                this.btn_ActivityRangeClear.Enabled = true;
            }
            else
            {
                this.cbBE_EffictiveRange.Enabled = false;
                this.cKLB_ActivityRange.Enabled = false;
                this.btn_ActivityRangeFull.Enabled = false;
                this.btn_ActivityRangeClear.Enabled = false;
            }
        }

        /// <summary>
        /// Both time-of-day editors follow the check box; CheckValid reads them only while it is
        /// checked.
        /// </summary>
        private void checkEdit2_CheckedChanged(object sender, EventArgs e)
        {
            if (this.checkEdit2.Checked)
            {
                this.timeEdit_LimitTimeStart.Enabled = true;
                this.timeEdit_LimitTimeEnd.Enabled = true;
            }
            else
            {
                this.timeEdit_LimitTimeStart.Enabled = false;
                this.timeEdit_LimitTimeEnd.Enabled = false;
            }
        }

        /// <summary>
        /// The VIP level list can be checked only while the VIP restriction is on.
        /// </summary>
        private void checkEdit_VipLevel_CheckedChanged(object sender, EventArgs e)
        {
            if (this.checkEdit_VipLevel.Checked)
            {
                this.cKLB_VIPType.Enabled = true;
            }
            else
            {
                this.cKLB_VIPType.Enabled = false;
            }
        }

        /// <summary>
        /// Applies only to BuyDiscount activities: a start earlier than the server time from
        /// ActivityDal.GetNowTime is replaced by that time after a message. e.Cancel is never set
        /// and any exception is swallowed, so this handler never keeps focus in the editor.
        /// </summary>
        private void dateEdit_StartTime_Validating(object sender, CancelEventArgs e)
        {
            try
            {
                if ((this.dateEdit_StartTime.EditValue != null) && (this.dateEdit_StartTime.EditValue.ToString().Length != 0))
                {
                    if (this._activityType == Enum_FActivityType.BuyDiscount)
                    {
                        DateTime nowTime = ActivityDal.GetNowTime();
                        if (Convert.ToDateTime(this.dateEdit_StartTime.EditValue) < nowTime)
                        {
                            XtraMessageBox.Show("参加折扣促销的开始时间不能在当前时间之前！", "云帆提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            this.dateEdit_StartTime.EditValue = nowTime;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Disposes the designer's component container before the base form's own cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. Besides placing controls, it wires every event handler in this class
        /// and sets the Save button as AcceptButton and KeyPreview, which lets frm_Activity_KeyDown
        /// see F1 first.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager manager = new ComponentResourceManager(typeof(frm_Activity));
            this.dateEdit_EndTime = new DateEdit();
            this.labelControl3 = new LabelControl();
            this.dateEdit_StartTime = new DateEdit();
            this.labelControl2 = new LabelControl();
            this.textEdit_ActivityName = new TextEdit();
            this.labelControl1 = new LabelControl();
            this.checkEdit1 = new CheckEdit();
            this.checkEdit2 = new CheckEdit();
            this.labelControl4 = new LabelControl();
            this.checkEdit_VipLevel = new CheckEdit();
            this.xtraTabControl1 = new DevExpress.XtraTab.XtraTabControl();
            this.xtraTabPage1 = new DevExpress.XtraTab.XtraTabPage();
            this.txtWebShopKeyWord = new TextEdit();
            this.btn_WebVerifyClear = new SimpleButton();
            this.btn_WebVerifyFull = new SimpleButton();
            this.btn_WebWaitClear = new SimpleButton();
            this.btn_WebWaitFull = new SimpleButton();
            this.btn_WebWait = new SimpleButton();
            this.btn_WebVerify = new SimpleButton();
            this.CBox_WebShopVerify = new CheckedListBoxControl();
            this.CBox_WebShopWait = new CheckedListBoxControl();
            this.xtraTabPage2 = new DevExpress.XtraTab.XtraTabPage();
            this.btn_RealVerifyClear = new SimpleButton();
            this.btn_RealVerifyFull = new SimpleButton();
            this.btn_RealWaitClear = new SimpleButton();
            this.btn_RealWaitFull = new SimpleButton();
            this.Tree_RealShopVerify = new DevExpress.XtraTreeList.TreeList();
            this.Tree_RealShopWait = new DevExpress.XtraTreeList.TreeList();
            this.btn_RealVerify = new SimpleButton();
            this.btn_RealWait = new SimpleButton();
            this.panelControl2 = new PanelControl();
            this.simpleButton_Save = new SimpleButton();
            this.labelControl5 = new LabelControl();
            this.panelControl1 = new PanelControl();
            this.gridControl1 = new DevExpress.XtraGrid.GridControl();
            this.gridView1 = new GridView();
            this.simpleButton_DeleteRow = new SimpleButton();
            this.simpleButton_AddRow = new SimpleButton();
            this.richTextBox_Description = new RichTextBox();
            this.timeEdit_LimitTimeStart = new DevExpress.XtraEditors.TimeEdit();
            this.timeEdit_LimitTimeEnd = new DevExpress.XtraEditors.TimeEdit();
            this.cbBE_EffictiveRange = new ComboBoxEdit();
            this.btn_ActivityRangeClear = new SimpleButton();
            this.btn_ActivityRangeFull = new SimpleButton();
            this.cKLB_ActivityRange = new CheckedListBox();
            this.cKLB_VIPType = new CheckedListBox();
            this.panelCtrl_Rule_Buy = new PanelControl();
            this.radioGroup_Rule_Buy = new RadioGroup();
            this.lbl_Rule_Buy = new LabelControl();
            this.panelCtrl_Rule_Reach = new PanelControl();
            this.radioGroup_Rule_Reach = new RadioGroup();
            this.lbl_Rule_Reach = new LabelControl();
            this.txtRealShopKey = new TextEdit();
            this.dateEdit_EndTime.Properties.CalendarTimeProperties.BeginInit();
            this.dateEdit_EndTime.Properties.BeginInit();
            this.dateEdit_StartTime.Properties.CalendarTimeProperties.BeginInit();
            this.dateEdit_StartTime.Properties.BeginInit();
            this.textEdit_ActivityName.Properties.BeginInit();
            this.checkEdit1.Properties.BeginInit();
            this.checkEdit2.Properties.BeginInit();
            this.checkEdit_VipLevel.Properties.BeginInit();
            this.xtraTabControl1.BeginInit();
            this.xtraTabControl1.SuspendLayout();
            this.xtraTabPage1.SuspendLayout();
            this.txtWebShopKeyWord.Properties.BeginInit();
            this.CBox_WebShopVerify.BeginInit();
            this.CBox_WebShopWait.BeginInit();
            this.xtraTabPage2.SuspendLayout();
            this.Tree_RealShopVerify.BeginInit();
            this.Tree_RealShopWait.BeginInit();
            this.panelControl2.BeginInit();
            this.panelControl2.SuspendLayout();
            this.panelControl1.BeginInit();
            this.panelControl1.SuspendLayout();
            this.gridControl1.BeginInit();
            this.gridView1.BeginInit();
            this.timeEdit_LimitTimeStart.Properties.BeginInit();
            this.timeEdit_LimitTimeEnd.Properties.BeginInit();
            this.cbBE_EffictiveRange.Properties.BeginInit();
            this.cKLB_ActivityRange.BeginInit();
            this.cKLB_VIPType.BeginInit();
            this.panelCtrl_Rule_Buy.BeginInit();
            this.panelCtrl_Rule_Buy.SuspendLayout();
            this.radioGroup_Rule_Buy.Properties.BeginInit();
            this.panelCtrl_Rule_Reach.BeginInit();
            this.panelCtrl_Rule_Reach.SuspendLayout();
            this.radioGroup_Rule_Reach.Properties.BeginInit();
            this.txtRealShopKey.Properties.BeginInit();
            base.SuspendLayout();
            this.dateEdit_EndTime.EditValue = null;
            this.dateEdit_EndTime.Location = new Point(0x1c1, 0x2a);
            this.dateEdit_EndTime.Name = "dateEdit_EndTime";
            this.dateEdit_EndTime.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
            this.dateEdit_EndTime.Properties.CalendarTimeProperties.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
            this.dateEdit_EndTime.Properties.CalendarTimeProperties.CloseUpKey = new KeyShortcut(Keys.F4);
            this.dateEdit_EndTime.Properties.CalendarTimeProperties.PopupBorderStyle = PopupBorderStyles.Default;
            this.dateEdit_EndTime.Size = new Size(210, 0x14);
            this.dateEdit_EndTime.TabIndex = 11;
            this.labelControl3.Location = new Point(0x169, 0x2d);
            this.labelControl3.Name = "labelControl3";
            this.labelControl3.Size = new Size(0x30, 14);
            this.labelControl3.TabIndex = 10;
            this.labelControl3.Text = "结束时间";
            this.dateEdit_StartTime.EditValue = null;
            this.dateEdit_StartTime.Location = new Point(120, 0x27);
            this.dateEdit_StartTime.Name = "dateEdit_StartTime";
            this.dateEdit_StartTime.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
            this.dateEdit_StartTime.Properties.CalendarTimeProperties.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
            this.dateEdit_StartTime.Properties.CalendarTimeProperties.CloseUpKey = new KeyShortcut(Keys.F4);
            this.dateEdit_StartTime.Properties.CalendarTimeProperties.PopupBorderStyle = PopupBorderStyles.Default;
            this.dateEdit_StartTime.Size = new Size(0xb7, 0x14);
            this.dateEdit_StartTime.TabIndex = 9;
            this.dateEdit_StartTime.Validating += new CancelEventHandler(this.dateEdit_StartTime_Validating);
            this.labelControl2.Location = new Point(0x15, 0x2d);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Size = new Size(0x30, 14);
            this.labelControl2.TabIndex = 8;
            this.labelControl2.Text = "开始时间";
            this.textEdit_ActivityName.Location = new Point(120, 9);
            this.textEdit_ActivityName.Name = "textEdit_ActivityName";
            this.textEdit_ActivityName.Size = new Size(0x21b, 20);
            this.textEdit_ActivityName.TabIndex = 7;
            this.labelControl1.Location = new Point(0x15, 12);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new Size(0x30, 14);
            this.labelControl1.TabIndex = 6;
            this.labelControl1.Text = "活动名称";
            this.checkEdit1.Location = new Point(0x12, 0x48);
            this.checkEdit1.Name = "checkEdit1";
            this.checkEdit1.Properties.Caption = "活动期限内指定星期/日期生效";
            this.checkEdit1.Size = new Size(200, 0x13);
            this.checkEdit1.TabIndex = 13;
            this.checkEdit1.CheckedChanged += new EventHandler(this.checkEdit1_CheckedChanged);
            this.checkEdit2.Location = new Point(0x13, 0x98);
            this.checkEdit2.Name = "checkEdit2";
            this.checkEdit2.Properties.Caption = "活动期限内指定时点生效";
            this.checkEdit2.Size = new Size(0x9c, 0x13);
            this.checkEdit2.TabIndex = 15;
            this.checkEdit2.CheckedChanged += new EventHandler(this.checkEdit2_CheckedChanged);
            this.labelControl4.Location = new Point(0x148, 0x9b);
            this.labelControl4.Name = "labelControl4";
            this.labelControl4.Size = new Size(12, 14);
            this.labelControl4.TabIndex = 0x11;
            this.labelControl4.Text = "至";
            this.checkEdit_VipLevel.Location = new Point(20, 0xb1);
            this.checkEdit_VipLevel.Name = "checkEdit_VipLevel";
            this.checkEdit_VipLevel.Properties.Caption = "仅限会员参加";
            this.checkEdit_VipLevel.Size = new Size(0x9b, 0x13);
            this.checkEdit_VipLevel.TabIndex = 20;
            this.checkEdit_VipLevel.CheckedChanged += new EventHandler(this.checkEdit_VipLevel_CheckedChanged);
            this.xtraTabControl1.Appearance.BackColor = Color.Transparent;
            this.xtraTabControl1.Appearance.Options.UseBackColor = true;
            this.xtraTabControl1.AppearancePage.PageClient.BackColor = Color.Transparent;
            this.xtraTabControl1.AppearancePage.PageClient.BackColor2 = Color.Transparent;
            this.xtraTabControl1.AppearancePage.PageClient.BorderColor = Color.Transparent;
            this.xtraTabControl1.AppearancePage.PageClient.ForeColor = Color.Transparent;
            this.xtraTabControl1.AppearancePage.PageClient.Options.UseBackColor = true;
            this.xtraTabControl1.AppearancePage.PageClient.Options.UseBorderColor = true;
            this.xtraTabControl1.AppearancePage.PageClient.Options.UseForeColor = true;
            this.xtraTabControl1.Location = new Point(13, 0xcd);
            this.xtraTabControl1.Name = "xtraTabControl1";
            this.xtraTabControl1.SelectedTabPage = this.xtraTabPage1;
            this.xtraTabControl1.Size = new Size(0x28c, 0x8d);
            this.xtraTabControl1.TabIndex = 30;
            this.xtraTabControl1.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] { this.xtraTabPage1, this.xtraTabPage2 });
            this.xtraTabPage1.Appearance.Header.BackColor = Color.Transparent;
            this.xtraTabPage1.Appearance.Header.BackColor2 = Color.Transparent;
            this.xtraTabPage1.Appearance.Header.BorderColor = Color.Transparent;
            this.xtraTabPage1.Appearance.Header.Options.UseBackColor = true;
            this.xtraTabPage1.Appearance.Header.Options.UseBorderColor = true;
            this.xtraTabPage1.Appearance.PageClient.BackColor = Color.Turquoise;
            this.xtraTabPage1.Appearance.PageClient.BackColor2 = Color.Transparent;
            this.xtraTabPage1.Appearance.PageClient.BorderColor = Color.Transparent;
            this.xtraTabPage1.Appearance.PageClient.ForeColor = Color.Transparent;
            this.xtraTabPage1.Appearance.PageClient.Options.UseBackColor = true;
            this.xtraTabPage1.Appearance.PageClient.Options.UseBorderColor = true;
            this.xtraTabPage1.Appearance.PageClient.Options.UseForeColor = true;
            this.xtraTabPage1.Controls.Add(this.txtWebShopKeyWord);
            this.xtraTabPage1.Controls.Add(this.btn_WebVerifyClear);
            this.xtraTabPage1.Controls.Add(this.btn_WebVerifyFull);
            this.xtraTabPage1.Controls.Add(this.btn_WebWaitClear);
            this.xtraTabPage1.Controls.Add(this.btn_WebWaitFull);
            this.xtraTabPage1.Controls.Add(this.btn_WebWait);
            this.xtraTabPage1.Controls.Add(this.btn_WebVerify);
            this.xtraTabPage1.Controls.Add(this.CBox_WebShopVerify);
            this.xtraTabPage1.Controls.Add(this.CBox_WebShopWait);
            this.xtraTabPage1.Name = "xtraTabPage1";
            this.xtraTabPage1.Size = new Size(0x286, 0x70);
            this.xtraTabPage1.Text = "选择参加活动的网店";
            this.txtWebShopKeyWord.Location = new Point(9, 0x19);
            this.txtWebShopKeyWord.Name = "txtWebShopKeyWord";
            this.txtWebShopKeyWord.Size = new Size(0x10c, 20);
            this.txtWebShopKeyWord.TabIndex = 0x31;
            this.txtWebShopKeyWord.EditValueChanged += new EventHandler(this.txtWebShopKeyWord_EditValueChanged);
            this.btn_WebVerifyClear.ButtonStyle = BorderStyles.UltraFlat;
            this.btn_WebVerifyClear.Image = (System.Drawing.Image) manager.GetObject("btn_WebVerifyClear.Image");
            this.btn_WebVerifyClear.Location = new Point(0x249, 3);
            this.btn_WebVerifyClear.Name = "btn_WebVerifyClear";
            this.btn_WebVerifyClear.Size = new Size(0x3a, 0x18);
            this.btn_WebVerifyClear.TabIndex = 0x2e;
            this.btn_WebVerifyClear.Text = "全清";
            this.btn_WebVerifyClear.Click += new EventHandler(this.btn_WebVerifyClear_Click);
            this.btn_WebVerifyFull.ButtonStyle = BorderStyles.UltraFlat;
            this.btn_WebVerifyFull.Image = (System.Drawing.Image) manager.GetObject("btn_WebVerifyFull.Image");
            this.btn_WebVerifyFull.Location = new Point(0x209, 3);
            this.btn_WebVerifyFull.Name = "btn_WebVerifyFull";
            this.btn_WebVerifyFull.Size = new Size(0x3a, 0x18);
            this.btn_WebVerifyFull.TabIndex = 0x2d;
            this.btn_WebVerifyFull.Text = "全选";
            this.btn_WebVerifyFull.Click += new EventHandler(this.btn_WebVerifyFull_Click);
            this.btn_WebWaitClear.ButtonStyle = BorderStyles.UltraFlat;
            this.btn_WebWaitClear.Image = (System.Drawing.Image) manager.GetObject("btn_WebWaitClear.Image");
            this.btn_WebWaitClear.Location = new Point(0xdb, 3);
            this.btn_WebWaitClear.Name = "btn_WebWaitClear";
            this.btn_WebWaitClear.Size = new Size(0x3a, 0x18);
            this.btn_WebWaitClear.TabIndex = 0x2c;
            this.btn_WebWaitClear.Text = "全清";
            this.btn_WebWaitClear.Click += new EventHandler(this.btn_WebWaitClear_Click);
            this.btn_WebWaitFull.ButtonStyle = BorderStyles.UltraFlat;
            this.btn_WebWaitFull.Image = (System.Drawing.Image) manager.GetObject("btn_WebWaitFull.Image");
            this.btn_WebWaitFull.Location = new Point(0x9b, 3);
            this.btn_WebWaitFull.Name = "btn_WebWaitFull";
            this.btn_WebWaitFull.Size = new Size(0x3a, 0x18);
            this.btn_WebWaitFull.TabIndex = 0x2b;
            this.btn_WebWaitFull.Text = "全选";
            this.btn_WebWaitFull.Click += new EventHandler(this.btn_WebWaitFull_Click);
            this.btn_WebWait.Location = new Point(0x128, 0x25);
            this.btn_WebWait.Name = "btn_WebWait";
            this.btn_WebWait.Size = new Size(0x29, 0x17);
            this.btn_WebWait.TabIndex = 10;
            this.btn_WebWait.Text = ">>";
            this.btn_WebWait.Click += new EventHandler(this.btn_WebWait_Click);
            this.btn_WebVerify.Location = new Point(0x128, 0x42);
            this.btn_WebVerify.Name = "btn_WebVerify";
            this.btn_WebVerify.Size = new Size(0x29, 0x17);
            this.btn_WebVerify.TabIndex = 9;
            this.btn_WebVerify.Text = "<<";
            this.btn_WebVerify.Click += new EventHandler(this.btn_WebVerify_Click);
            this.CBox_WebShopVerify.CheckOnClick = true;
            this.CBox_WebShopVerify.Location = new Point(0x169, 0x1c);
            this.CBox_WebShopVerify.Name = "CBox_WebShopVerify";
            this.CBox_WebShopVerify.Size = new Size(0x11a, 0x4d);
            this.CBox_WebShopVerify.TabIndex = 3;
            this.CBox_WebShopWait.CheckOnClick = true;
            this.CBox_WebShopWait.Location = new Point(9, 0x2d);
            this.CBox_WebShopWait.Name = "CBox_WebShopWait";
            this.CBox_WebShopWait.Size = new Size(0x10c, 60);
            this.CBox_WebShopWait.TabIndex = 0;
            this.xtraTabPage2.Appearance.PageClient.BackColor = SystemColors.ButtonShadow;
            this.xtraTabPage2.Appearance.PageClient.Options.UseBackColor = true;
            this.xtraTabPage2.Controls.Add(this.txtRealShopKey);
            this.xtraTabPage2.Controls.Add(this.btn_RealVerifyClear);
            this.xtraTabPage2.Controls.Add(this.btn_RealVerifyFull);
            this.xtraTabPage2.Controls.Add(this.btn_RealWaitClear);
            this.xtraTabPage2.Controls.Add(this.btn_RealWaitFull);
            this.xtraTabPage2.Controls.Add(this.Tree_RealShopVerify);
            this.xtraTabPage2.Controls.Add(this.Tree_RealShopWait);
            this.xtraTabPage2.Controls.Add(this.btn_RealVerify);
            this.xtraTabPage2.Controls.Add(this.btn_RealWait);
            this.xtraTabPage2.Name = "xtraTabPage2";
            this.xtraTabPage2.Size = new Size(0x286, 0x70);
            this.xtraTabPage2.Text = "选择参加活动的门店";
            this.btn_RealVerifyClear.ButtonStyle = BorderStyles.UltraFlat;
            this.btn_RealVerifyClear.Image = (System.Drawing.Image) manager.GetObject("btn_RealVerifyClear.Image");
            this.btn_RealVerifyClear.Location = new Point(0x249, 3);
            this.btn_RealVerifyClear.Name = "btn_RealVerifyClear";
            this.btn_RealVerifyClear.Size = new Size(0x3a, 0x18);
            this.btn_RealVerifyClear.TabIndex = 0x2e;
            this.btn_RealVerifyClear.Text = "全清";
            this.btn_RealVerifyClear.Click += new EventHandler(this.btn_RealVerifyClear_Click);
            this.btn_RealVerifyFull.ButtonStyle = BorderStyles.UltraFlat;
            this.btn_RealVerifyFull.Image = (System.Drawing.Image) manager.GetObject("btn_RealVerifyFull.Image");
            this.btn_RealVerifyFull.Location = new Point(0x209, 3);
            this.btn_RealVerifyFull.Name = "btn_RealVerifyFull";
            this.btn_RealVerifyFull.Size = new Size(0x3a, 0x18);
            this.btn_RealVerifyFull.TabIndex = 0x2d;
            this.btn_RealVerifyFull.Text = "全选";
            this.btn_RealVerifyFull.Click += new EventHandler(this.btn_RealVerifyFull_Click);
            this.btn_RealWaitClear.ButtonStyle = BorderStyles.UltraFlat;
            this.btn_RealWaitClear.Image = (System.Drawing.Image) manager.GetObject("btn_RealWaitClear.Image");
            this.btn_RealWaitClear.Location = new Point(0xd9, 2);
            this.btn_RealWaitClear.Name = "btn_RealWaitClear";
            this.btn_RealWaitClear.Size = new Size(0x3a, 0x18);
            this.btn_RealWaitClear.TabIndex = 0x2c;
            this.btn_RealWaitClear.Text = "全清";
            this.btn_RealWaitClear.Click += new EventHandler(this.btn_RealWaitClear_Click);
            this.btn_RealWaitFull.ButtonStyle = BorderStyles.UltraFlat;
            this.btn_RealWaitFull.Image = (System.Drawing.Image) manager.GetObject("btn_RealWaitFull.Image");
            this.btn_RealWaitFull.Location = new Point(0x99, 2);
            this.btn_RealWaitFull.Name = "btn_RealWaitFull";
            this.btn_RealWaitFull.Size = new Size(0x3a, 0x18);
            this.btn_RealWaitFull.TabIndex = 0x2b;
            this.btn_RealWaitFull.Text = "全选";
            this.btn_RealWaitFull.Click += new EventHandler(this.btn_RealWaitFull_Click);
            this.Tree_RealShopVerify.Location = new Point(0x169, 0x1c);
            this.Tree_RealShopVerify.LookAndFeel.UseDefaultLookAndFeel = false;
            this.Tree_RealShopVerify.LookAndFeel.UseWindowsXPTheme = true;
            this.Tree_RealShopVerify.Name = "Tree_RealShopVerify";
            this.Tree_RealShopVerify.OptionsBehavior.AllowRecursiveNodeChecking = true;
            this.Tree_RealShopVerify.OptionsBehavior.Editable = false;
            this.Tree_RealShopVerify.OptionsView.ShowCheckBoxes = true;
            this.Tree_RealShopVerify.OptionsView.ShowColumns = false;
            this.Tree_RealShopVerify.OptionsView.ShowHorzLines = false;
            this.Tree_RealShopVerify.OptionsView.ShowIndicator = false;
            this.Tree_RealShopVerify.OptionsView.ShowVertLines = false;
            this.Tree_RealShopVerify.Size = new Size(0x11a, 0x4f);
            this.Tree_RealShopVerify.TabIndex = 0x22;
            this.Tree_RealShopWait.Location = new Point(9, 0x2c);
            this.Tree_RealShopWait.LookAndFeel.UseDefaultLookAndFeel = false;
            this.Tree_RealShopWait.LookAndFeel.UseWindowsXPTheme = true;
            this.Tree_RealShopWait.Name = "Tree_RealShopWait";
            this.Tree_RealShopWait.OptionsBehavior.AllowRecursiveNodeChecking = true;
            this.Tree_RealShopWait.OptionsBehavior.Editable = false;
            this.Tree_RealShopWait.OptionsView.ShowCheckBoxes = true;
            this.Tree_RealShopWait.OptionsView.ShowColumns = false;
            this.Tree_RealShopWait.OptionsView.ShowHorzLines = false;
            this.Tree_RealShopWait.OptionsView.ShowIndicator = false;
            this.Tree_RealShopWait.OptionsView.ShowVertLines = false;
            this.Tree_RealShopWait.Size = new Size(0x10a, 0x3f);
            this.Tree_RealShopWait.TabIndex = 0x21;
            this.btn_RealVerify.Location = new Point(0x12b, 0x4b);
            this.btn_RealVerify.Name = "btn_RealVerify";
            this.btn_RealVerify.Size = new Size(0x29, 0x17);
            this.btn_RealVerify.TabIndex = 0x12;
            this.btn_RealVerify.Text = "<<";
            this.btn_RealVerify.Click += new EventHandler(this.btn_RealVerify_Click);
            this.btn_RealWait.Location = new Point(0x12b, 0x2e);
            this.btn_RealWait.Name = "btn_RealWait";
            this.btn_RealWait.Size = new Size(0x29, 0x17);
            this.btn_RealWait.TabIndex = 11;
            this.btn_RealWait.Text = ">>";
            this.btn_RealWait.Click += new EventHandler(this.btn_RealWait_Click);
            this.panelControl2.BorderStyle = BorderStyles.NoBorder;
            this.panelControl2.Controls.Add(this.simpleButton_Save);
            this.panelControl2.Controls.Add(this.labelControl5);
            this.panelControl2.Controls.Add(this.panelControl1);
            this.panelControl2.Controls.Add(this.richTextBox_Description);
            this.panelControl2.Location = new Point(13, 0x1a6);
            this.panelControl2.Name = "panelControl2";
            this.panelControl2.Size = new Size(0x28f, 0x11a);
            this.panelControl2.TabIndex = 0x22;
            this.simpleButton_Save.Image = (System.Drawing.Image) manager.GetObject("simpleButton_Save.Image");
            this.simpleButton_Save.Location = new Point(0x23d, 0xfb);
            this.simpleButton_Save.Name = "simpleButton_Save";
            this.simpleButton_Save.Size = new Size(0x4b, 0x17);
            this.simpleButton_Save.TabIndex = 0x20;
            this.simpleButton_Save.Text = "保存";
            this.simpleButton_Save.Click += new EventHandler(this.simpleButton_Save_Click);
            this.labelControl5.Location = new Point(7, 3);
            this.labelControl5.Name = "labelControl5";
            this.labelControl5.Size = new Size(0x30, 14);
            this.labelControl5.TabIndex = 30;
            this.labelControl5.Text = "活动描述";
            this.panelControl1.Appearance.BackColor = Color.FromArgb(0xcf, 0xdd, 0xee);
            this.panelControl1.Appearance.Options.UseBackColor = true;
            this.panelControl1.Controls.Add(this.gridControl1);
            this.panelControl1.Controls.Add(this.simpleButton_DeleteRow);
            this.panelControl1.Controls.Add(this.simpleButton_AddRow);
            this.panelControl1.Location = new Point(9, 0x41);
            this.panelControl1.Name = "panelControl1";
            this.panelControl1.Size = new Size(0x286, 0xb3);
            this.panelControl1.TabIndex = 0x1d;
            this.gridControl1.Location = new Point(5, 0x22);
            this.gridControl1.MainView = this.gridView1;
            this.gridControl1.Name = "gridControl1";
            this.gridControl1.Size = new Size(0x27c, 0x91);
            this.gridControl1.TabIndex = 12;
            this.gridControl1.ViewCollection.AddRange(new BaseView[] { this.gridView1 });
            this.gridView1.GridControl = this.gridControl1;
            this.gridView1.Name = "gridView1";
            this.gridView1.OptionsView.ShowGroupPanel = false;
            this.gridView1.RowCellClick += new RowCellClickEventHandler(this.gridView1_RowCellClick);
            this.gridView1.CustomRowCellEdit += new CustomRowCellEditEventHandler(this.gridView1_CustomRowCellEdit);
            this.simpleButton_DeleteRow.Image = (System.Drawing.Image) manager.GetObject("simpleButton_DeleteRow.Image");
            this.simpleButton_DeleteRow.Location = new Point(0x56, 5);
            this.simpleButton_DeleteRow.Name = "simpleButton_DeleteRow";
            this.simpleButton_DeleteRow.Size = new Size(0x4b, 0x17);
            this.simpleButton_DeleteRow.TabIndex = 11;
            this.simpleButton_DeleteRow.Text = "删除行";
            this.simpleButton_DeleteRow.Click += new EventHandler(this.simpleButton_DeleteRow_Click);
            this.simpleButton_AddRow.Image = (System.Drawing.Image) manager.GetObject("simpleButton_AddRow.Image");
            this.simpleButton_AddRow.Location = new Point(5, 5);
            this.simpleButton_AddRow.Name = "simpleButton_AddRow";
            this.simpleButton_AddRow.Size = new Size(0x4b, 0x17);
            this.simpleButton_AddRow.TabIndex = 10;
            this.simpleButton_AddRow.Text = "新增行";
            this.simpleButton_AddRow.Click += new EventHandler(this.simpleButton_AddRow_Click);
            this.richTextBox_Description.BorderStyle = BorderStyle.None;
            this.richTextBox_Description.Location = new Point(8, 0x17);
            this.richTextBox_Description.MaxLength = 100;
            this.richTextBox_Description.Name = "richTextBox_Description";
            this.richTextBox_Description.Size = new Size(0x282, 0x24);
            this.richTextBox_Description.TabIndex = 0x1f;
            this.richTextBox_Description.Text = "";
            this.timeEdit_LimitTimeStart.EditValue = new DateTime(0x7df, 5, 6, 0, 0, 0, 0);
            this.timeEdit_LimitTimeStart.Location = new Point(0xb7, 0x98);
            this.timeEdit_LimitTimeStart.Name = "timeEdit_LimitTimeStart";
            this.timeEdit_LimitTimeStart.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
            this.timeEdit_LimitTimeStart.Properties.CloseUpKey = new KeyShortcut(Keys.F4);
            this.timeEdit_LimitTimeStart.Properties.PopupBorderStyle = PopupBorderStyles.Default;
            this.timeEdit_LimitTimeStart.Size = new Size(0x79, 20);
            this.timeEdit_LimitTimeStart.TabIndex = 0x23;
            this.timeEdit_LimitTimeEnd.EditValue = new DateTime(0x7df, 5, 6, 0, 0, 0, 0);
            this.timeEdit_LimitTimeEnd.Location = new Point(0x16a, 0x98);
            this.timeEdit_LimitTimeEnd.Name = "timeEdit_LimitTimeEnd";
            this.timeEdit_LimitTimeEnd.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
            this.timeEdit_LimitTimeEnd.Properties.CloseUpKey = new KeyShortcut(Keys.F4);
            this.timeEdit_LimitTimeEnd.Properties.PopupBorderStyle = PopupBorderStyles.Default;
            this.timeEdit_LimitTimeEnd.Size = new Size(0x79, 20);
            this.timeEdit_LimitTimeEnd.TabIndex = 0x24;
            this.cbBE_EffictiveRange.Location = new Point(0xcf, 0x48);
            this.cbBE_EffictiveRange.Name = "cbBE_EffictiveRange";
            this.cbBE_EffictiveRange.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.DropDown) });
            this.cbBE_EffictiveRange.Properties.Items.AddRange(new object[] { "指定星期", "指定日期" });
            this.cbBE_EffictiveRange.Size = new Size(0x60, 20);
            this.cbBE_EffictiveRange.TabIndex = 0x26;
            this.cbBE_EffictiveRange.SelectedIndexChanged += new EventHandler(this.cbBE_EffictiveRange_SelectedIndexChanged);
            this.btn_ActivityRangeClear.ButtonStyle = BorderStyles.UltraFlat;
            this.btn_ActivityRangeClear.Image = (System.Drawing.Image) manager.GetObject("btn_ActivityRangeClear.Image");
            this.btn_ActivityRangeClear.Location = new Point(0x259, 0x44);
            this.btn_ActivityRangeClear.Name = "btn_ActivityRangeClear";
            this.btn_ActivityRangeClear.Size = new Size(0x3a, 0x18);
            this.btn_ActivityRangeClear.TabIndex = 0x2a;
            this.btn_ActivityRangeClear.Text = "全清";
            this.btn_ActivityRangeClear.Click += new EventHandler(this.btn_ActivityRangeClear_Click);
            this.btn_ActivityRangeFull.ButtonStyle = BorderStyles.UltraFlat;
            this.btn_ActivityRangeFull.Image = (System.Drawing.Image) manager.GetObject("btn_ActivityRangeFull.Image");
            this.btn_ActivityRangeFull.Location = new Point(0x219, 0x44);
            this.btn_ActivityRangeFull.Name = "btn_ActivityRangeFull";
            this.btn_ActivityRangeFull.Size = new Size(0x3a, 0x18);
            this.btn_ActivityRangeFull.TabIndex = 0x29;
            this.btn_ActivityRangeFull.Text = "全选";
            this.btn_ActivityRangeFull.Click += new EventHandler(this.btn_ActivityRangeFull_Click);
            this.cKLB_ActivityRange.AutoScroll = true;
            this.cKLB_ActivityRange.BackColor = Color.White;
            this.cKLB_ActivityRange.Location = new Point(0x24, 0x62);
            this.cKLB_ActivityRange.Name = "cKLB_ActivityRange";
            this.cKLB_ActivityRange.Size = new Size(0x272, 0x30);
            this.cKLB_ActivityRange.TabIndex = 0x2b;
            this.cKLB_VIPType.AutoScroll = true;
            this.cKLB_VIPType.BackColor = Color.Transparent;
            this.cKLB_VIPType.Location = new Point(0xb5, 0xb4);
            this.cKLB_VIPType.Name = "cKLB_VIPType";
            this.cKLB_VIPType.Size = new Size(0x1de, 0x18);
            this.cKLB_VIPType.TabIndex = 0x2e;
            this.panelCtrl_Rule_Buy.Controls.Add(this.radioGroup_Rule_Buy);
            this.panelCtrl_Rule_Buy.Controls.Add(this.lbl_Rule_Buy);
            this.panelCtrl_Rule_Buy.Location = new Point(14, 0x161);
            this.panelCtrl_Rule_Buy.Name = "panelCtrl_Rule_Buy";
            this.panelCtrl_Rule_Buy.Size = new Size(0x115, 0x3f);
            this.panelCtrl_Rule_Buy.TabIndex = 0x2f;
            this.radioGroup_Rule_Buy.EditValue = (short) 0;
            this.radioGroup_Rule_Buy.Location = new Point(20, 0x19);
            this.radioGroup_Rule_Buy.Name = "radioGroup_Rule_Buy";
            this.radioGroup_Rule_Buy.Properties.Appearance.BackColor = Color.Transparent;
            this.radioGroup_Rule_Buy.Properties.Appearance.Options.UseBackColor = true;
            this.radioGroup_Rule_Buy.Properties.BorderStyle = BorderStyles.NoBorder;
            this.radioGroup_Rule_Buy.Properties.Items.AddRange(new RadioGroupItem[] { new RadioGroupItem((short) 0, "叠加送"), new RadioGroupItem((short) 1, "最优送"), new RadioGroupItem((short) 2, "全部送") });
            this.radioGroup_Rule_Buy.Size = new Size(200, 0x21);
            this.radioGroup_Rule_Buy.TabIndex = 0x2f;
            this.lbl_Rule_Buy.Location = new Point(8, 5);
            this.lbl_Rule_Buy.Name = "lbl_Rule_Buy";
            this.lbl_Rule_Buy.Size = new Size(0x90, 14);
            this.lbl_Rule_Buy.TabIndex = 0x31;
            this.lbl_Rule_Buy.Text = "买就送方案重复时处理规则";
            this.panelCtrl_Rule_Reach.Controls.Add(this.radioGroup_Rule_Reach);
            this.panelCtrl_Rule_Reach.Controls.Add(this.lbl_Rule_Reach);
            this.panelCtrl_Rule_Reach.Location = new Point(0x177, 0x161);
            this.panelCtrl_Rule_Reach.Name = "panelCtrl_Rule_Reach";
            this.panelCtrl_Rule_Reach.Size = new Size(0x11d, 0x3f);
            this.panelCtrl_Rule_Reach.TabIndex = 0x30;
            this.radioGroup_Rule_Reach.EditValue = (short) 0;
            this.radioGroup_Rule_Reach.Location = new Point(20, 0x19);
            this.radioGroup_Rule_Reach.Name = "radioGroup_Rule_Reach";
            this.radioGroup_Rule_Reach.Properties.Appearance.BackColor = Color.Transparent;
            this.radioGroup_Rule_Reach.Properties.Appearance.Options.UseBackColor = true;
            this.radioGroup_Rule_Reach.Properties.BorderStyle = BorderStyles.NoBorder;
            this.radioGroup_Rule_Reach.Properties.Items.AddRange(new RadioGroupItem[] { new RadioGroupItem((short) 0, "满足金额叠加赠送"), new RadioGroupItem((short) 1, "最高金额赠送") });
            this.radioGroup_Rule_Reach.Size = new Size(0x106, 0x21);
            this.radioGroup_Rule_Reach.TabIndex = 0x33;
            this.lbl_Rule_Reach.Location = new Point(6, 5);
            this.lbl_Rule_Reach.Name = "lbl_Rule_Reach";
            this.lbl_Rule_Reach.Size = new Size(0x90, 14);
            this.lbl_Rule_Reach.TabIndex = 0x32;
            this.lbl_Rule_Reach.Text = "满就送方案重复时处理规则";
            this.txtRealShopKey.Location = new Point(9, 0x18);
            this.txtRealShopKey.Name = "txtRealShopKey";
            this.txtRealShopKey.Size = new Size(0x10b, 20);
            this.txtRealShopKey.TabIndex = 0x2f;
            this.txtRealShopKey.EditValueChanged += new EventHandler(this.txtRealShopKey_EditValueChanged);
            base.AcceptButton = this.simpleButton_Save;
            base.AutoScaleDimensions = new SizeF(7f, 14f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(0x2a4, 0x2c0);
            base.Controls.Add(this.panelCtrl_Rule_Reach);
            base.Controls.Add(this.panelCtrl_Rule_Buy);
            base.Controls.Add(this.cKLB_VIPType);
            base.Controls.Add(this.cKLB_ActivityRange);
            base.Controls.Add(this.btn_ActivityRangeClear);
            base.Controls.Add(this.btn_ActivityRangeFull);
            base.Controls.Add(this.cbBE_EffictiveRange);
            base.Controls.Add(this.timeEdit_LimitTimeEnd);
            base.Controls.Add(this.timeEdit_LimitTimeStart);
            base.Controls.Add(this.panelControl2);
            base.Controls.Add(this.xtraTabControl1);
            base.Controls.Add(this.checkEdit_VipLevel);
            base.Controls.Add(this.labelControl4);
            base.Controls.Add(this.checkEdit2);
            base.Controls.Add(this.checkEdit1);
            base.Controls.Add(this.dateEdit_EndTime);
            base.Controls.Add(this.labelControl3);
            base.Controls.Add(this.dateEdit_StartTime);
            base.Controls.Add(this.labelControl2);
            base.Controls.Add(this.textEdit_ActivityName);
            base.Controls.Add(this.labelControl1);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.Icon = (Icon) manager.GetObject("$this.Icon");
            base.KeyPreview = true;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "frm_Activity";
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "活动设置";
            base.FormClosing += new FormClosingEventHandler(this.frm_Activity_FormClosing);
            base.Load += new EventHandler(this.frm_Activity_Load);
            base.KeyDown += new KeyEventHandler(this.frm_Activity_KeyDown);
            this.dateEdit_EndTime.Properties.CalendarTimeProperties.EndInit();
            this.dateEdit_EndTime.Properties.EndInit();
            this.dateEdit_StartTime.Properties.CalendarTimeProperties.EndInit();
            this.dateEdit_StartTime.Properties.EndInit();
            this.textEdit_ActivityName.Properties.EndInit();
            this.checkEdit1.Properties.EndInit();
            this.checkEdit2.Properties.EndInit();
            this.checkEdit_VipLevel.Properties.EndInit();
            this.xtraTabControl1.EndInit();
            this.xtraTabControl1.ResumeLayout(false);
            this.xtraTabPage1.ResumeLayout(false);
            this.txtWebShopKeyWord.Properties.EndInit();
            this.CBox_WebShopVerify.EndInit();
            this.CBox_WebShopWait.EndInit();
            this.xtraTabPage2.ResumeLayout(false);
            this.Tree_RealShopVerify.EndInit();
            this.Tree_RealShopWait.EndInit();
            this.panelControl2.EndInit();
            this.panelControl2.ResumeLayout(false);
            this.panelControl2.PerformLayout();
            this.panelControl1.EndInit();
            this.panelControl1.ResumeLayout(false);
            this.gridControl1.EndInit();
            this.gridView1.EndInit();
            this.timeEdit_LimitTimeStart.Properties.EndInit();
            this.timeEdit_LimitTimeEnd.Properties.EndInit();
            this.cbBE_EffictiveRange.Properties.EndInit();
            this.cKLB_ActivityRange.EndInit();
            this.cKLB_VIPType.EndInit();
            this.panelCtrl_Rule_Buy.EndInit();
            this.panelCtrl_Rule_Buy.ResumeLayout(false);
            this.panelCtrl_Rule_Buy.PerformLayout();
            this.radioGroup_Rule_Buy.Properties.EndInit();
            this.panelCtrl_Rule_Reach.EndInit();
            this.panelCtrl_Rule_Reach.ResumeLayout(false);
            this.panelCtrl_Rule_Reach.PerformLayout();
            this.radioGroup_Rule_Reach.Properties.EndInit();
            this.txtRealShopKey.Properties.EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        /// <summary>
        /// Resets the editors to their defaults: start now, end at 23:59:59 today, both limit times
        /// now, and every optional section off. The web shop tab is hidden for BuyDiscount and
        /// BuyDisAndGifting, which leaves only stores selectable.
        /// </summary>
        private void InitialControl()
        {
            // Re-enables the main controls; the second group inside SetControlEnable changes only
            // when the depth-control profile is on.
            this.SetControlEnable(true, false);
            this.dateEdit_StartTime.Properties.Mask.EditMask = "yyyy-MM-dd HH:mm:ss";
            this.dateEdit_EndTime.Properties.Mask.EditMask = "yyyy-MM-dd HH:mm:ss";
            this.timeEdit_LimitTimeStart.Properties.Mask.EditMask = "HH:mm:ss";
            this.timeEdit_LimitTimeEnd.Properties.Mask.EditMask = "HH:mm:ss";
            this.dateEdit_StartTime.Properties.Mask.UseMaskAsDisplayFormat = true;
            this.dateEdit_EndTime.Properties.Mask.UseMaskAsDisplayFormat = true;
            this.timeEdit_LimitTimeStart.Properties.Mask.UseMaskAsDisplayFormat = true;
            this.timeEdit_LimitTimeEnd.Properties.Mask.UseMaskAsDisplayFormat = true;
            // The values are stored as strings; CheckValid and SetActivity turn them back into
            // DateTime with Convert.ToDateTime.
            this.dateEdit_StartTime.EditValue = DateTime.Now.ToString();
            this.dateEdit_EndTime.EditValue = DateTime.Now.ToShortDateString() + " 23:59:59";
            this.timeEdit_LimitTimeStart.EditValue = DateTime.Now.ToShortTimeString();
            this.timeEdit_LimitTimeEnd.EditValue = DateTime.Now.ToShortTimeString();
            if ((this._activityType == Enum_FActivityType.BuyDiscount) || (this._activityType == Enum_FActivityType.BuyDisAndGifting))
            {
                this.xtraTabControl1.TabPages[0].PageVisible = false;
            }
            this.checkEdit1.Checked = false;
            this.checkEdit2.Checked = false;
            this.checkEdit_VipLevel.Checked = false;
            this.cKLB_VIPType.Enabled = false;
            this.cbBE_EffictiveRange.Enabled = false;
            // Selecting the weekday mode lets its SelectedIndexChanged handler fill the range list
            // before that list is disabled below.
            this.cbBE_EffictiveRange.SelectedIndex = 0;
            this.cKLB_ActivityRange.Enabled = false;
            this.btn_ActivityRangeFull.Enabled = false;
            this.btn_ActivityRangeClear.Enabled = false;
            this.timeEdit_LimitTimeStart.Enabled = false;
            this.timeEdit_LimitTimeEnd.Enabled = false;
        }

        /// <summary>
        /// Builds every table the form edits and binds it. The grid table gets its columns and
        /// captions. Shop lists are loaded from ActivityDal together with their full snapshots and
        /// empty chosen tables. One blank promotion row is added, the inputs are cleared, and the
        /// VIP level map is loaded on the first call only.
        /// </summary>
        private void InitialDataSource()
        {
            this._dt = new DataTable();
            this._dt.Columns.Add("FSelect", typeof(bool));
            this._dt.Columns.Add("FGiftType", typeof(string));
            this._dt.Columns.Add("FSetting", typeof(string));
            this._dt.Columns.Add("FDescription", typeof(string));
            this._dt.Columns.Add("FPromotionID", typeof(int));
            this.gridControl1.DataSource = this._dt;
            // ForceInitialize and PopulateColumns must run before SetColumns, which looks columns
            // up by field name.
            this.gridControl1.ForceInitialize();
            this.gridView1.PopulateColumns();
            this.SetColumns();
            this._dtWebShopWait = ActivityDal.GetAllWebShopList();
            // Copy keeps the rows for keyword filtering; Clone gives an empty table with the same
            // columns for chosen shops.
            this._dtWebShopWait_All = this._dtWebShopWait.Copy();
            this._dtWebShopVerify = this._dtWebShopWait.Clone();
            this.RefreshWebShopList();
            this._dtRealShopWait = ActivityDal.GetAllRealShopList().Tables[0];
            this._dtRealShopWait_All = this._dtRealShopWait.Copy();
            // The ID key is what MoveDtList's Select calls and the tree moves rely on to find
            // store rows.
            this._dtRealShopWait.PrimaryKey = new DataColumn[] { this._dtRealShopWait.Columns["ID"] };
            // The chosen-store table is built by hand with the same ID, FName, ParentID, FDetail
            // and FItemID columns as the source; MoveDtList writes each ID explicitly even though
            // the column auto-increments.
            this._dtRealShopVerify = new DataTable();
            DataColumn idColumn = new DataColumn {
                DataType = Type.GetType("System.Int32"),
                ColumnName = "ID",
                AutoIncrement = true
            };
            this._dtRealShopVerify.Columns.Add(idColumn);
            DataColumn nameColumn = new DataColumn {
                DataType = Type.GetType("System.String"),
                ColumnName = "FName"
            };
            this._dtRealShopVerify.Columns.Add(nameColumn);
            DataColumn parentIDColumn = new DataColumn {
                DataType = Type.GetType("System.Int32"),
                ColumnName = "ParentID"
            };
            this._dtRealShopVerify.Columns.Add(parentIDColumn);
            DataColumn detailColumn = new DataColumn {
                DataType = Type.GetType("System.Int32"),
                ColumnName = "FDetail"
            };
            this._dtRealShopVerify.Columns.Add(detailColumn);
            DataColumn itemIDColumn = new DataColumn {
                DataType = Type.GetType("System.Int32"),
                ColumnName = "FItemID"
            };
            this._dtRealShopVerify.Columns.Add(itemIDColumn);
            this._dtRealShopVerify.PrimaryKey = new DataColumn[] { idColumn };
            this.RefreshRealShopList();
            // Calls the click handler directly to seed one empty row; the handler does not read
            // its arguments.
            this.simpleButton_AddRow_Click(null, null);
            this.textEdit_ActivityName.Text = "";
            this.richTextBox_Description.Text = "";
            this.checkEdit1.Checked = false;
            this.checkEdit2.Checked = false;
            this.checkEdit_VipLevel.Checked = false;
            this.cbBE_EffictiveRange.SelectedIndex = 0;
            this.cKLB_ActivityRange.UnCheckAll();
            this.cKLB_VIPType.UnCheckAll();
            this.CBox_WebShopWait.UnCheckAll();
            this.CBox_WebShopVerify.UnCheckAll();
            this.Tree_RealShopWait.UncheckAll();
            this.Tree_RealShopVerify.UncheckAll();
            // Once the map exists it is kept, so calling this again from LoadData does not reload
            // levels.
            if (this._dictLevels == null)
            {
                this._dictLevels = ActivityDal.GetVIPType();
            }
        }

        /// <summary>
        /// Creates the grid editors and fills the VIP list. The gift-type combo lists what
        /// ActivityDal.GetActivityTypeList returns for this activity type. Each VIP item pairs the
        /// level value with its display name. With no levels at all, the VIP check box is disabled.
        /// </summary>
        private void InitialRepository()
        {
            this._check = new RepositoryItemCheckEdit();
            this._comboBox = new RepositoryItemComboBox();
            foreach (string str in ActivityDal.GetActivityTypeList(this._activityType))
            {
                this._comboBox.Items.Add(str);
            }
            this._link = new RepositoryItemHyperLinkEdit();
            this._link.Caption = "设置活动内容";
            this._link.LinkColor = Color.Blue;
            this.cKLB_VIPType.Items.Clear();
            this.xtraTabControl1.Visible = true;
            this.checkEdit_VipLevel.Text = "仅限会员参加";
            foreach (KeyValuePair<string, int> pair in ActivityDal.GetVIPType())
            {
                this.cKLB_VIPType.Items.Add(pair.Value, pair.Key, CheckState.Unchecked);
            }
            if (this.cKLB_VIPType.Items.Count == 0)
            {
                this.checkEdit_VipLevel.Enabled = false;
            }
            else
            {
                this.cKLB_VIPType.FireInitialize(0, 0);
            }
        }

        /// <summary>
        /// Sets widths, captions and alignment. FSetting and FDescription cannot be typed into;
        /// they change only through the link and SetPromotionDes. FPromotionID is hidden but kept,
        /// because it links rows to promotions.
        /// </summary>
        private void SetColumns()
        {
            this.gridView1.Columns["FSelect"].Width = 20;
            this.gridView1.Columns["FSelect"].AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
            this.gridView1.Columns["FSelect"].AppearanceCell.TextOptions.HAlignment = HorzAlignment.Center;
            this.gridView1.Columns["FSelect"].Caption = " ";
            this.gridView1.Columns["FGiftType"].Width = 40;
            this.gridView1.Columns["FGiftType"].AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
            this.gridView1.Columns["FGiftType"].AppearanceCell.TextOptions.HAlignment = HorzAlignment.Center;
            this.gridView1.Columns["FGiftType"].Caption = "活动类型";
            this.gridView1.Columns["FSetting"].Width = 100;
            this.gridView1.Columns["FSetting"].OptionsColumn.AllowEdit = false;
            this.gridView1.Columns["FSetting"].AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
            this.gridView1.Columns["FSetting"].AppearanceCell.TextOptions.HAlignment = HorzAlignment.Center;
            this.gridView1.Columns["FSetting"].Caption = "设置";
            this.gridView1.Columns["FDescription"].Width = 100;
            this.gridView1.Columns["FDescription"].OptionsColumn.AllowEdit = false;
            this.gridView1.Columns["FDescription"].AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
            this.gridView1.Columns["FDescription"].AppearanceCell.TextOptions.HAlignment = HorzAlignment.Near;
            this.gridView1.Columns["FDescription"].Caption = "活动内容";
            this.gridView1.Columns["FPromotionID"].Visible = false;
        }

        /// <summary>
        /// New rows start unselected, with this activity type's default gift type, the link
        /// caption, the single-space marker that CheckValid treats as unset, and a fresh negative
        /// temporary ID. Activity types other than these three add no row.
        /// </summary>
        private void simpleButton_AddRow_Click(object sender, EventArgs e)
        {
            if (this._activityType == Enum_FActivityType.BuyGiving)
            {
                this._dt.Rows.Add(new object[] { false, "买就送赠品", "设置活动内容", " ", this.GetTempSoloPromotionID() });
            }
            else if (this._activityType == Enum_FActivityType.BuyDiscount)
            {
                this._dt.Rows.Add(new object[] { false, "买就折", "设置活动内容", " ", this.GetTempSoloPromotionID() });
            }
            else if (this._activityType == Enum_FActivityType.BuyDisAndGifting)
            {
                this._dt.Rows.Add(new object[] { false, "买就折赠", "设置活动内容", " ", this.GetTempSoloPromotionID() });
            }
        }

        /// <summary>
        /// Removes every row whose FSelect box is checked, walking from the last row down. A linked
        /// promotion with a positive ID is only flagged FDeleted and HasChanged, so it stays in the
        /// list for the save. One with a temporary ID of zero or below is taken out of _promotions
        /// once the loop is done. Errors are shown in a message box.
        /// </summary>
        private void simpleButton_DeleteRow_Click(object sender, EventArgs e)
        {
            try
            {
                List<PromotionModel> list = new List<PromotionModel>();
                for (int i = this._dt.Rows.Count - 1; i >= 0; i--)
                {
                    if (Convert.ToBoolean(this._dt.Rows[i]["FSelect"]))
                    {
                        if (this._promotions != null)
                        {
                            IEnumerable<PromotionModel> enumerable = from p in this._promotions.Cast<PromotionModel>()
                                where p.FPromotionID == Convert.ToInt32(this._dt.Rows[i]["FPromotionID"])
                                select p;
                            foreach (PromotionModel model in enumerable)
                            {
                                if (model.FPromotionID > 0)
                                {
                                    model.FDeleted = 1;
                                    model.HasChanged = true;
                                }
                                else
                                {
                                    list.Add(model);
                                }
                            }
                        }
                        // Delete only marks the row; the AcceptChanges call after the loop removes
                        // all marked rows at once.
                        this._dt.Rows[i].Delete();
                    }
                }
                this._dt.AcceptChanges();
                // Removal waits until here because the LINQ query above enumerates _promotions
                // lazily, and changing the list inside that loop would break the enumeration.
                foreach (PromotionModel promotion in list)
                {
                    this._promotions.Remove(promotion);
                }
            }
            catch (Exception exception)
            {
                XtraMessageBox.Show(exception.Message, "云帆提示", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Disables the button while saving. A positive ID switches the form to MODIFY, retitles it
        /// and reloads the saved activity with LoadData without showing the dialog again. A failed
        /// save puts back the snapshot held in _OldActivity.
        /// </summary>
        private void simpleButton_Save_Click(object sender, EventArgs e)
        {
            this.simpleButton_Save.Enabled = false;
            int activityID = this.Save(0);
            if (activityID > 0)
            {
                this._operationType = Enum_Operation.MODIFY;
                this.Text = ActivityDal.TransferActivityType(this._activityType) + "-修改";
                this.LoadData(activityID, false);
            }
            else if (this._OldActivity != null)
            {
                this._ThisActivity = this._OldActivity.Clone();
            }
            this.simpleButton_Save.Enabled = true;
        }

        /// <summary>
        /// Handles only clicks on the FSetting column: it records the row handle and maps the row's
        /// gift-type text to an Enum_GiftType, then opens the gift, discount or combined dialog for
        /// it. A promotion already in the list is passed as a clone, so cancelling the dialog
        /// leaves the shared list untouched. A missing one gets a new model with the row's ID. When
        /// no list exists yet, an empty one is created and no Promotion is assigned.
        /// </summary>
        private void gridView1_RowCellClick(object sender, RowCellClickEventArgs e)
        {
            if (e.Column.FieldName == "FSetting")
            {
                try
                {
                    DataRow dr = this.gridView1.GetDataRow(e.RowHandle);
                    this._focusedRowHandle = e.RowHandle;
                    Enum_GiftType giftType = ActivityDal.TransferGiftType(dr["FGiftType"].ToString());
                    if (((giftType == Enum_GiftType.GiftOfBuy) || (giftType == Enum_GiftType.FullBuyGifting)) || (giftType == Enum_GiftType.RepeatBuyGifting))
                    {
                        frm_BuyGift gift = new frm_BuyGift(giftType, this._operationType, this);
                        if (this._promotions != null)
                        {
                            if (this._promotions.Exists(id => id.FPromotionID == ((int) dr["FPromotionID"])))
                            {
                                gift.Promotion = this._promotions.Find(id => id.FPromotionID == ((int) dr["FPromotionID"])).Clone();
                            }
                            else
                            {
                                PromotionModel promotion = new PromotionModel {
                                    FPromotionID = (int) dr["FPromotionID"]
                                };
                                gift.Promotion = promotion;
                                dr["FPromotionID"] = promotion.FPromotionID;
                            }
                        }
                        else
                        {
                            this._promotions = new List<PromotionModel>();
                        }
                        gift.ShowDialog();
                    }
                    else if ((((giftType == Enum_GiftType.DiscountOfBuy) || (giftType == Enum_GiftType.FullBuyDiscount)) || (giftType == Enum_GiftType.RepeatBuyDiscount)))
                    {
                        // GetSelectedLevels throws when the VIP restriction is on with no level
                        // checked; the catch below shows that message.
                        frm_Discount discount = new frm_Discount(giftType, this._operationType, this, this.GetSelectedLevels());
                        if (this._promotions != null)
                        {
                            if (this._promotions.Exists(id => id.FPromotionID == ((int) dr["FPromotionID"])))
                            {
                                discount.Promotion = this._promotions.Find(id => id.FPromotionID == ((int) dr["FPromotionID"])).Clone();
                            }
                            else
                            {
                                PromotionModel promotion = new PromotionModel {
                                    FPromotionID = (int) dr["FPromotionID"]
                                };
                                discount.Promotion = promotion;
                                dr["FPromotionID"] = promotion.FPromotionID;
                            }
                        }
                        else
                        {
                            this._promotions = new List<PromotionModel>();
                        }
                        discount.ShowDialog();
                    }
                    else if (((giftType == Enum_GiftType.DisAndGiftingOfBuy) || (giftType == Enum_GiftType.FullBuyDisAndGifting)) || (giftType == Enum_GiftType.RepeatBuyDisAndGifting))
                    {
                        frm_Portfolio portfolio = new frm_Portfolio(giftType, this._operationType, this, this.GetSelectedLevels());
                        if (this._promotions != null)
                        {
                            if (this._promotions.Exists(id => id.FPromotionID == ((int) dr["FPromotionID"])))
                            {
                                portfolio.Promotion = this._promotions.Find(id => id.FPromotionID == ((int) dr["FPromotionID"])).Clone();
                            }
                            else
                            {
                                PromotionModel promotion = new PromotionModel {
                                    FPromotionID = (int) dr["FPromotionID"]
                                };
                                portfolio.Promotion = promotion;
                                dr["FPromotionID"] = promotion.FPromotionID;
                            }
                        }
                        else
                        {
                            this._promotions = new List<PromotionModel>();
                        }
                        portfolio.ShowDialog();
                    }
                }
                catch (Exception exception)
                {
                    XtraMessageBox.Show(exception.Message, "云帆提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
        }

        /// <summary>
        /// iFlag 0 re-reads the controls with SetActivity; FormClosing passes 1 because it has just
        /// done that itself. AcceptChanges first commits pending grid edits. The result is the
        /// activity ID on success and 0 on failure or abort, and the wait form is closed in both
        /// exception handlers.
        /// </summary>
        private int Save(int iFlag = 0)
        {
            try
            {
                this._dt.AcceptChanges();
                string message;
                if (!this.CheckValid(out message))
                {
                    XtraMessageBox.Show(message, "云帆提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return 0;
                }
                if (iFlag == 0)
                {
                    this.SetActivity();
                }
                // Only a BuyGiving activity being modified, with date or content changes and a
                // start time already reached on the server clock, goes through
                // SaveHandleWhenTimeRangeChanged. That method returns only -1 or 0, so any result
                // other than abort ends the save here with a success message, without reaching
                // ActivityDal.Save below.
                if ((this._ThisActivity.HasDateTimeChanged || this._ThisActivity.HasContentChanged) && ((this._operationType == Enum_Operation.MODIFY) && (this._activityType == Enum_FActivityType.BuyGiving)))
                {
                    int handleResult;
                    DateTime now = ActivityDal.GetNowTime();
                    DateTime? fStartTime = this._ThisActivity.FStartTime;
                    // When FStartTime is null, the lifted comparison is false and this branch is
                    // skipped.
                    if (now >= fStartTime)
                    {
                        handleResult = this.SaveHandleWhenTimeRangeChanged(this._ThisActivity, true);
                        if (handleResult == -1)
                        {
                            return 0;
                        }
                        if (handleResult == 0)
                        {
                            XtraMessageBox.Show("保存成功！", "云帆提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            this._isvalidsaved = true;
                            return this._ThisActivity.FActivityID;
                        }
                    }
                }
                // A copy is marked as changed in both date and content before it is saved.
                if (this._operationType == Enum_Operation.COPY)
                {
                    this._ThisActivity.HasDateTimeChanged = true;
                    this._ThisActivity.HasContentChanged = true;
                }
                // A network control is created and registered only when none was given and the
                // activity already has an ID; FormClosing releases it.
                if ((this._NCTRL == null) && (this._ThisActivity.FActivityID != 0))
                {
                    this._NCTRL = new NetControl();
                    VBServiceHelper.SetNetControl(this._NCTRL, this._activityType, this._ThisActivity.FActivityID);
                }
                SplashScreenManager.ShowForm(this, typeof(frm_Waiter), true, true, false);
                SplashScreenManager.Default.SetWaitFormCaption("正在保存方案,请稍候...");
                int saveResult = ActivityDal.Save(this._ThisActivity);
                // Result 0 marks the form as saved and writes a log entry, with apostrophes in the
                // name replaced by a full-width mark. Result 1 only reports success, without
                // logging or setting _isvalidsaved.
                if (saveResult == 0)
                {
                    this._isvalidsaved = true;
                    VBServiceHelper.WriteLog(this._activityType, "对促销活动[名称：" + this._ThisActivity.FActivityName.Replace("'", "＇") + ";编号：" + this._ThisActivity.FActivityID.ToString() + "]执行操作[" + ((this._operationType == Enum_Operation.MODIFY) ? "修改" : "保存") + "]成功！", "", "");
                    SplashScreenManager.CloseForm(false, 0, this);
                    XtraMessageBox.Show("保存成功！", "云帆提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                else if (saveResult == 1)
                {
                    SplashScreenManager.CloseForm(false, 0, this);
                    XtraMessageBox.Show("保存成功！", "云帆提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                // Returns whatever FActivityID the model holds after the save;
                // simpleButton_Save_Click treats any value above zero as saved.
                return this._ThisActivity.FActivityID;
            }
            catch (NetControlException exception)
            {
                SplashScreenManager.CloseForm(false, 0, this);
                XtraMessageBox.Show("保存失败！" + exception.Message, "云帆提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return 0;
            }
            catch (Exception exception)
            {
                SplashScreenManager.CloseForm(false, 0, this);
                XtraMessageBox.Show("保存失败！" + exception.Message, "云帆提示", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                VBServiceHelper.WriteLog(this._activityType, "对促销活动[名称：" + this._ThisActivity.FActivityName + ";编号：" + this._ThisActivity.FActivityID.ToString() + "]执行操作[保存]失败！" + exception.Message, "", "");
                return 0;
            }
        }

        /// <summary>
        /// Used only for a running BuyGiving activity. A content change takes precedence and opens
        /// frm_ModifyContentInfo, whose negative Result aborts with -1. A date-only change, once
        /// confirmed when isRefrehGift is true, cancels the issued gifts and saves the model. It
        /// then adds gifts for web shops again, logging any message the helpers return. Every other
        /// path returns 0.
        /// </summary>
        private int SaveHandleWhenTimeRangeChanged(ActivityModel model, bool isRefrehGift)
        {
            string message = string.Empty;
            frm_ModifyContentInfo info = new frm_ModifyContentInfo(this);
            if (model.HasContentChanged)
            {
                info.ShowDialog();
                if (!info.Result)
                {
                    return -1;
                }
            }
            else if (model.HasDateTimeChanged)
            {
                if (isRefrehGift && (XtraMessageBox.Show("修改了活动开始或者结束时间，系统会刷新赠品，是否继续？", "云帆提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No))
                {
                    return -1;
                }
                SplashScreenManager.ShowForm(this, typeof(frm_Waiter), true, true, false);
                SplashScreenManager.Default.SetWaitFormCaption("正在保存方案,请稍候...");
                message = PromotionServerHelper.CancelGift(model, this);
                if ((message != null) && (message != ""))
                {
                    VBServiceHelper.WriteLog(this._activityType, "对促销活动[名称:" + model.FActivityName + ";编号:" + model.FActivityID, "", "");
                }
                ActivityDal.Save(model);
                VBServiceHelper.WriteLog(this._activityType, "对促销活动[名称：" + this._ThisActivity.FActivityName + ";编号：" + this._ThisActivity.FActivityID.ToString() + "]执行操作[修改]保存方案成功！", "", "");
                message = PromotionServerHelper.AddGiftForWebShop(model, this);
                if ((message != null) && (message != ""))
                {
                    VBServiceHelper.WriteLog(this._activityType, "对促销活动[名称:" + model.FActivityName + ";编号:" + model.FActivityID + "]执行操作[修改]时," + message, "", "");
                }
                SplashScreenManager.CloseForm(false, 0, this);
            }
            return 0;
        }

        /// <summary>
        /// Copies every control into _ThisActivity, creating it on the first call along with an
        /// _OldActivity snapshot. The three change flags are cleared first; within this method,
        /// only HasContentChanged is set again, when any promotion reports HasChanged.
        /// </summary>
        private void SetActivity()
        {
            if (this._ThisActivity == null)
            {
                this._ThisActivity = new ActivityModel();
                this._OldActivity = this._ThisActivity.Clone();
            }
            this._ThisActivity.HasContentChanged = false;
            this._ThisActivity.HasDateTimeChanged = false;
            this._ThisActivity.HasDescChanged = false;
            this._ThisActivity.Operation = this._operationType;
            this._ThisActivity.FActivityType = (int) this._activityType;
            this._ThisActivity.FDeleted = 0;
            this._ThisActivity.FActivityName = this.textEdit_ActivityName.Text;
            // A blank editor leaves the previous start or end value in the model.
            if ((this.dateEdit_StartTime.EditValue != null) && (this.dateEdit_StartTime.EditValue.ToString().Length > 0))
            {
                this._ThisActivity.FStartTime = new DateTime?(Convert.ToDateTime(this.dateEdit_StartTime.EditValue));
            }
            if ((this.dateEdit_EndTime.EditValue != null) && (this.dateEdit_EndTime.EditValue.ToString().Length > 0))
            {
                this._ThisActivity.FEndTime = new DateTime?(Convert.ToDateTime(this.dateEdit_EndTime.EditValue));
            }
            this._ThisActivity.FDescription = this.richTextBox_Description.Text;
            // The radio items' values run from 0, so the selected index matches the stored rule
            // code.
            this._ThisActivity.FRuleBuy = this.radioGroup_Rule_Buy.SelectedIndex;
            this._ThisActivity.FRuleReach = this.radioGroup_Rule_Reach.SelectedIndex;
            // Checked range values are joined with '|' in list order. Example: Monday, Wednesday
            // and Sunday checked in weekday mode gives "1|3|0" in FEffictiveRangeByWeekDay and an
            // empty month-day field. Only one of the two fields is ever non-empty.
            if (this.checkEdit1.Checked)
            {
                string rangeDays = "";
                foreach (CheckEdit edit in this.cKLB_ActivityRange.Items)
                {
                    if (edit.CheckState == CheckState.Checked)
                    {
                        if (rangeDays == "")
                        {
                            rangeDays = edit.Tag.ToString();
                        }
                        else
                        {
                            rangeDays = rangeDays + "|" + edit.Tag.ToString();
                        }
                    }
                }
                if (this.cbBE_EffictiveRange.SelectedIndex == 0)
                {
                    this._ThisActivity.FEffictiveRangeByWeekDay = rangeDays;
                    this._ThisActivity.FEffictiveRangeByMonthDay = "";
                }
                else if (this.cbBE_EffictiveRange.SelectedIndex == 1)
                {
                    this._ThisActivity.FEffictiveRangeByMonthDay = rangeDays;
                    this._ThisActivity.FEffictiveRangeByWeekDay = "";
                }
            }
            else
            {
                this._ThisActivity.FEffictiveRangeByWeekDay = "";
                this._ThisActivity.FEffictiveRangeByMonthDay = "";
            }
            // With the time limit off, both limits are cleared; with it on, a blank editor keeps
            // the old value.
            if (this.checkEdit2.Checked)
            {
                if ((this.timeEdit_LimitTimeStart.EditValue != null) && (this.timeEdit_LimitTimeStart.EditValue.ToString().Length > 0))
                {
                    this._ThisActivity.FLimitTimeStart = new DateTime?(Convert.ToDateTime(this.timeEdit_LimitTimeStart.EditValue.ToString()));
                }
                if ((this.timeEdit_LimitTimeEnd.EditValue != null) && (this.timeEdit_LimitTimeEnd.EditValue.ToString().Length > 0))
                {
                    this._ThisActivity.FLimitTimeEnd = new DateTime?(Convert.ToDateTime(this.timeEdit_LimitTimeEnd.EditValue.ToString()));
                }
            }
            else
            {
                this._ThisActivity.FLimitTimeStart = null;
                this._ThisActivity.FLimitTimeEnd = null;
            }
            // Each checked level's name is mapped to its value through _dictLevels. Example: names
            // mapped to 2 and 3 give "2|3". The result is an empty string when the restriction is
            // off.
            string fVIPLevels = string.Empty;
            if (this.checkEdit_VipLevel.Checked)
            {
                foreach (CheckEdit levelEdit in this.cKLB_VIPType.Items)
                {
                    if (levelEdit.CheckState == CheckState.Checked)
                    {
                        if (fVIPLevels == "")
                        {
                            fVIPLevels = this._dictLevels[levelEdit.Text.ToString()].ToString();
                        }
                        else
                        {
                            fVIPLevels = fVIPLevels + "|" + this._dictLevels[levelEdit.Text.ToString()].ToString();
                        }
                    }
                }
            }
            this._ThisActivity.FVIPLevels = fVIPLevels;
            // Web shop IDs are each followed by '|' and the last one is cut off, so "5|9|" becomes
            // "5|9". For stores, only chosen rows with FDetail equal to 1 contribute their
            // FItemID.
            if ((((this._activityType == Enum_FActivityType.BuyGiving) || (this._activityType == Enum_FActivityType.BuyDiscount)) || (this._activityType == Enum_FActivityType.BuyDisAndGifting)))
            {
                int i;
                string webShopIds = "";
                for (i = 0; i < this._dtWebShopVerify.Rows.Count; i++)
                {
                    webShopIds = webShopIds + this._dtWebShopVerify.Rows[i]["FWebShopID"].ToString() + "|";
                }
                this._ThisActivity.FWebShopInActivity = (webShopIds.Length > 0) ? webShopIds.Substring(0, webShopIds.Length - 1) : "";
                string storeIds = "";
                foreach (DataRow row in this._dtRealShopVerify.Select("FDetail=1"))
                {
                    if (storeIds == "")
                    {
                        storeIds = row["FItemID"].ToString();
                    }
                    else
                    {
                        storeIds = storeIds + "|" + row["FItemID"].ToString();
                    }
                }
                this._ThisActivity.FStoreInActivity = storeIds;
            }
            // The model receives the same list object, so later edits to _promotions also show in
            // _ThisActivity.Promotions.
            if (this._promotions != null)
            {
                this._ThisActivity.Promotions = this._promotions;
                foreach (PromotionModel model in this._promotions)
                {
                    if (model.HasChanged)
                    {
                        this._ThisActivity.HasContentChanged = true;
                        break;
                    }
                }
                // Under repeat rule 0, a promotion of gift type 1 with FGiftDouble equal to 1 gets
                // FCompoundMode 0.
                if (this._ThisActivity.FRuleBuy == 0)
                {
                    foreach (PromotionModel promotion in this._promotions)
                    {
                        if ((promotion.FGiftTypeID == 1) && (promotion.FGiftDouble == 1))
                        {
                            promotion.FGiftDouble = 1;
                            promotion.FCompoundMode = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called back by the content dialogs. It writes into the row whose handle was recorded on
        /// the last setting click, so that row must not move while the dialog is open.
        /// </summary>
        public void SetPromotionDes(string description, int promotionid)
        {
            this.gridView1.SetRowCellValue(this.FocusedRowHandle, this.gridView1.Columns["FDescription"], description);
            this.gridView1.SetRowCellValue(this.FocusedRowHandle, this.gridView1.Columns["FPromotionID"], promotionid);
        }

        /// <summary>
        /// Loads one activity by ID and rebuilds the whole form from it: the same three init calls
        /// used for ADD, then the fields, ranges, limits, levels, shops and promotion rows. Copies
        /// and modifications get the extra handling at the end. With IsShow false, as after a save,
        /// the data is only refreshed. Errors close the wait form and are rethrown with a prefixed
        /// message.
        /// </summary>
        public void LoadData(int ActivityID, bool IsShow = true)
        {
            try
            {
                SplashScreenManager.ShowForm(this, typeof(frm_Waiter), true, true, false);
                SplashScreenManager.Default.SetWaitFormCaption("正在加载活动信息,请稍候...");
                this._ThisActivity = ActivityDal.GetModel(ActivityID);
                // An unknown ID only shows a message; the dialog is not shown.
                if (this._ThisActivity == null)
                {
                    SplashScreenManager.CloseForm(false, 0, this);
                    XtraMessageBox.Show("没有找到该活动信息！", "云帆提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                else
                {
                    this.InitialControl();
                    this.InitialRepository();
                    this.InitialDataSource();
                    this.textEdit_ActivityName.Text = this._ThisActivity.FActivityName;
                    this.radioGroup_Rule_Buy.SelectedIndex = this._ThisActivity.FRuleBuy;
                    this.radioGroup_Rule_Reach.SelectedIndex = this._ThisActivity.FRuleReach;
                    if (this._ThisActivity.FStartTime.HasValue)
                    {
                        this.dateEdit_StartTime.EditValue = this._ThisActivity.FStartTime.ToString();
                    }
                    if (this._ThisActivity.FEndTime.HasValue)
                    {
                        this.dateEdit_EndTime.EditValue = this._ThisActivity.FEndTime.ToString();
                    }
                    this.richTextBox_Description.Text = this._ThisActivity.FDescription;
                    if ((this._ThisActivity.FEffictiveRangeByWeekDay.Length > 0) || (this._ThisActivity.FEffictiveRangeByMonthDay.Length > 0))
                    {
                        string[] rangeDays;
                        this.checkEdit1.Checked = true;
                        if (this._ThisActivity.FEffictiveRangeByWeekDay.Length > 0)
                        {
                            this.cbBE_EffictiveRange.SelectedIndex = 0;
                            // Example: "1|3|0" checks the items for Monday, Wednesday and Sunday.
                            // The mode is set first, so the range list has been rebuilt before
                            // these checks are applied.
                            rangeDays = this._ThisActivity.FEffictiveRangeByWeekDay.Split(new char[] { '|' });
                        }
                        else
                        {
                            this.cbBE_EffictiveRange.SelectedIndex = 1;
                            rangeDays = this._ThisActivity.FEffictiveRangeByMonthDay.Split(new char[] { '|' });
                        }
                        this.cKLB_ActivityRange.UnCheckAll();
                        foreach (string day in rangeDays)
                        {
                            foreach (CheckEdit edit in this.cKLB_ActivityRange.Items)
                            {
                                if (edit.Tag.ToString() == day)
                                {
                                    edit.CheckState = CheckState.Checked;
                                }
                            }
                        }
                    }
                    // The time limit is switched on only when both ends were saved.
                    if (this._ThisActivity.FLimitTimeStart.HasValue && this._ThisActivity.FLimitTimeEnd.HasValue)
                    {
                        this.checkEdit2.Checked = true;
                        this.timeEdit_LimitTimeStart.EditValue = this._ThisActivity.FLimitTimeStart.ToString();
                        this.timeEdit_LimitTimeEnd.EditValue = this._ThisActivity.FLimitTimeEnd.ToString();
                    }
                    // Each saved level value goes straight to SetChecked; the inner loop breaks
                    // after its first pass, so the map's contents do not choose the item.
                    if (this._ThisActivity.FVIPLevels.Length > 0)
                    {
                        this.checkEdit_VipLevel.Checked = true;
                        string[] vipLevels = this._ThisActivity.FVIPLevels.Split(new char[] { '|' });
                        this.cKLB_VIPType.UnCheckAll();
                        foreach (string vipLevel in vipLevels)
                        {
                            foreach (KeyValuePair<string, int> pair in this._dictLevels)
                            {
                                this.cKLB_VIPType.SetChecked(Convert.ToInt32(vipLevel), CheckState.Checked);
                                break;
                            }
                        }
                    }
                    if ((((this._activityType == Enum_FActivityType.BuyGiving) || (this._activityType == Enum_FActivityType.BuyDiscount)) || (this._activityType == Enum_FActivityType.BuyDisAndGifting)))
                    {
                        // Each saved web shop is found in the offered table by ID, copied into the
                        // chosen table and removed from the offered one. Any failure while moving
                        // a row, such as an ID no longer offered, is ignored.
                        string[] shopIds = this._ThisActivity.FWebShopInActivity.Split(new char[] { '|' });
                        this._dtWebShopVerify.Clear();
                        foreach (string webShopId in shopIds)
                        {
                            if (webShopId.Length > 0)
                            {
                                DataRow row = (from dr in this._dtWebShopWait.AsEnumerable() where dr["FWebShopID"].ToString() == webShopId select dr).FirstOrDefault<DataRow>();
                                try
                                {
                                    this._dtWebShopVerify.ImportRow(row);
                                    this._dtWebShopWait.Rows.Remove(row);
                                }
                                catch
                                {
                                }
                            }
                        }
                        this.RefreshWebShopList();
                        // The saved store values are passed as the checked list to MoveDtList,
                        // which matches them against the ID column and brings their ancestors
                        // along.
                        shopIds = this._ThisActivity.FStoreInActivity.Split(new char[] { '|' });
                        List<string> checkedIDList = new List<string>(shopIds);
                        this.MoveDtList(this._dtRealShopWait, this._dtRealShopVerify, checkedIDList);
                        this.RefreshRealShopList();
                    }
                    this._dt.Clear();
                    // In a copy, each promotion gets a new negative temporary ID, like a row added
                    // in this form, and the grid row uses that ID.
                    foreach (PromotionModel model in this._ThisActivity.Promotions)
                    {
                        if (this._operationType == Enum_Operation.COPY)
                        {
                            model.FPromotionID = this.GetTempSoloPromotionID();
                        }
                        // Grid rows are rebuilt from the saved promotions: unselected, the gift
                        // type turned back into text, and the saved description, which makes the
                        // gift type read-only.
                        this._dt.Rows.Add(new object[] { 0, ActivityDal.TransferGiftType((Enum_GiftType) model.FGiftTypeID), "设置活动内容", model.FDescription, model.FPromotionID });
                    }
                    this.gridView1.RefreshData();
                    // Loaded promotions start unchanged, so only later edits set HasContentChanged
                    // in SetActivity.
                    this._promotions = this._ThisActivity.Promotions;
                    foreach (PromotionModel promotion in this._promotions)
                    {
                        promotion.HasChanged = false;
                    }
                    // The copy drops the source's activity ID and its advance-stop date and flag.
                    if (this._operationType == Enum_Operation.COPY)
                    {
                        this._ThisActivity.FActivityID = 0;
                        this._ThisActivity.FAdvaceStopDate = null;
                        this._ThisActivity.FAdvanceStop = 0;
                    }
                    // While modifying, a start or end time already passed on the server clock can
                    // no longer be edited. When the authority profile is "1" and someone other
                    // than the current user created the activity, with a nonzero creator ID, every
                    // control is locked, including the depth group. Otherwise, an activity with
                    // stores that has already started locks only the main controls. The snapshot
                    // is taken last.
                    if ((this._ThisActivity != null) && (this._operationType == Enum_Operation.MODIFY))
                    {
                        DateTime now = ActivityDal.GetNowTime();
                        if (this._ThisActivity.FStartTime.HasValue)
                        {
                            this.dateEdit_StartTime.EditValue = this._ThisActivity.FStartTime.ToString();
                            if (now > this._ThisActivity.FStartTime.GetValueOrDefault())
                            {
                                this.dateEdit_StartTime.Enabled = false;
                            }
                        }
                        if (this._ThisActivity.FEndTime.HasValue)
                        {
                            this.dateEdit_EndTime.EditValue = this._ThisActivity.FEndTime.ToString();
                            if (now > this._ThisActivity.FEndTime.GetValueOrDefault())
                            {
                                this.dateEdit_EndTime.Enabled = false;
                            }
                        }
                        if (((ActivityDal.GetSystemProfile("PromotionAuthorityControl", "0") == "1") && (this._ThisActivity.FCreaterID != SQLConnection.UserID)) && (this._ThisActivity.FCreaterID != 0L))
                        {
                            this.SetControlEnable(false, true);
                        }
                        else if (this.HasStoreInActivity() && (now > this._ThisActivity.FStartTime))
                        {
                            this.SetControlEnable(false, false);
                        }
                        this._OldActivity = this._ThisActivity.Clone();
                    }
                    SplashScreenManager.CloseForm(false, 0, this);
                    if (IsShow)
                    {
                        base.ShowDialog();
                    }
                }
            }
            catch (Exception exception)
            {
                SplashScreenManager.CloseForm(false, 0, this);
                throw new Exception("加载活动信息出错！" + exception.Message);
            }
        }

        /// <summary>
        /// Returns -1, -2, -3 and so on, one per call, so temporary IDs stay apart from each other
        /// and from positive saved IDs.
        /// </summary>
        private int GetTempSoloPromotionID()
        {
            this.iMaxTempPromotionID--;
            return this.iMaxTempPromotionID;
        }

        /// <summary>
        /// Always sets the main editors and the grid. The second group, covering the name, both
        /// shop selections, the description and the Save button, changes only when the
        /// "PromotionDepthControl" profile is "1" or depthControl is true. The store trees hide
        /// their check boxes instead of being disabled.
        /// </summary>
        private void SetControlEnable(bool enabled, bool depthControl = false)
        {
            this._enabled = enabled;
            this.dateEdit_StartTime.Enabled = enabled;
            this.dateEdit_EndTime.Enabled = enabled;
            this.checkEdit1.Enabled = enabled;
            this.cbBE_EffictiveRange.Enabled = enabled;
            this.cKLB_ActivityRange.Enabled = enabled;
            this.checkEdit2.Enabled = enabled;
            this.timeEdit_LimitTimeStart.Enabled = enabled;
            this.timeEdit_LimitTimeEnd.Enabled = enabled;
            this.checkEdit_VipLevel.Enabled = enabled;
            this.cKLB_VIPType.Enabled = enabled;
            this.simpleButton_AddRow.Enabled = enabled;
            this.simpleButton_DeleteRow.Enabled = enabled;
            this.gridView1.OptionsBehavior.Editable = enabled;
            if ((ActivityDal.GetSystemProfile("PromotionDepthControl", "0") == "1") || depthControl)
            {
                this.textEdit_ActivityName.Enabled = enabled;
                this.btn_WebWaitFull.Enabled = enabled;
                this.btn_WebWaitClear.Enabled = enabled;
                this.btn_WebVerifyFull.Enabled = enabled;
                this.btn_WebVerifyClear.Enabled = enabled;
                this.btn_WebWait.Enabled = enabled;
                this.btn_WebVerify.Enabled = enabled;
                this.CBox_WebShopWait.Enabled = enabled;
                this.CBox_WebShopVerify.Enabled = enabled;
                this.btn_RealWaitFull.Enabled = enabled;
                this.btn_RealWaitClear.Enabled = enabled;
                this.btn_RealVerifyFull.Enabled = enabled;
                this.btn_RealVerifyClear.Enabled = enabled;
                this.btn_RealWait.Enabled = enabled;
                this.btn_RealVerify.Enabled = enabled;
                this.Tree_RealShopWait.OptionsView.ShowCheckBoxes = enabled;
                this.Tree_RealShopVerify.OptionsView.ShowCheckBoxes = enabled;
                this.richTextBox_Description.Enabled = enabled;
                this.simpleButton_Save.Enabled = enabled;
            }
        }

        /// <summary>
        /// True only when an activity is loaded and has a non-empty store list.
        /// </summary>
        public bool HasStoreInActivity()
        {
            return ((this._ThisActivity != null) && (this._ThisActivity.FStoreInActivity.Length > 0));
        }

        /// <summary>
        /// Looks for another promotion of gift type 2 or 11 whose gift mode differs from the given
        /// one. On the first match it returns true and gives that mode back through the ref
        /// parameter; otherwise giftmodel is left as it was.
        /// </summary>
        public bool HasFullBuyPromotionChanged(int promotionid, ref Enum_GiftModel giftmodel)
        {
            if (this._promotions != null)
            {
                foreach (PromotionModel model in this._promotions)
                {
                    if (((model.FGiftTypeID == 2) || (model.FGiftTypeID == 11)) && ((model.FPromotionID != promotionid) && (model.FGiftModeID != ((int) giftmodel))))
                    {
                        giftmodel = (Enum_GiftModel) model.FGiftModeID;
                        promotionid = model.FPromotionID;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Gives every type-2 promotion the new mode and rebuilds its description: the text after
        /// the last ';' is cut, and modes 3 and 4 each append their own suffix. Example: "A;old"
        /// with mode 4 becomes "A" plus the suffix for mode 4.
        /// </summary>
        public void SetFullBuyPromotion(Enum_GiftModel giftmodel)
        {
            if (this._promotions != null)
            {
                foreach (PromotionModel model in this._promotions)
                {
                    if (model.FGiftTypeID == 2)
                    {
                        model.FGiftModeID = (int) giftmodel;
                        model.FDescription = model.FDescription.Substring(0, model.FDescription.LastIndexOf(';'));
                        if (model.FGiftModeID == 3)
                        {
                            model.FDescription = model.FDescription + ";以最高金额赠送";
                        }
                        else if (model.FGiftModeID == 4)
                        {
                            model.FDescription = model.FDescription + ";满足金额叠加赠送";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the offered web shops from the full snapshot, keeping names that contain the
        /// typed text and skipping shops already chosen. Single quotes are doubled for the filter
        /// expression; empty text matches every shop.
        /// </summary>
        private void txtWebShopKeyWord_EditValueChanged(object sender, EventArgs e)
        {
            DataRow[] rowArray = this._dtWebShopWait_All.Select(string.Format("FWebshopName like '%{0}%' ", this.txtWebShopKeyWord.Text.Replace("'", "''")));
            this._dtWebShopWait.Rows.Clear();
            foreach (DataRow matchRow in rowArray)
            {
                bool found = false;
                foreach (DataRow verifiedRow in this._dtWebShopVerify.Rows)
                {
                    if (verifiedRow["FWebShopID"].ToString() == matchRow["FWebShopID"].ToString())
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    DataRow waitRow = this._dtWebShopWait.NewRow();
                    waitRow["FWebShopName"] = matchRow["FWebShopName"];
                    waitRow["FWebShopID"] = matchRow["FWebShopID"];
                    this._dtWebShopWait.Rows.Add(waitRow);
                }
            }
            this.RefreshWebShopList();
        }

        /// <summary>
        /// Rebuilds the offered store tree in four passes over the full snapshot. It adds matching
        /// rows that are not chosen, plus matching top-level rows even if chosen. It then adds
        /// unchosen children of matches and the parents of matches, and finally prunes empty
        /// top-level nodes. Quotes are doubled as in the web shop filter.
        /// </summary>
        private void txtRealShopKey_EditValueChanged(object sender, EventArgs e)
        {
            DataRow[] rowArray = this._dtRealShopWait_All.Select(string.Format("FName like '%{0}%' ", this.txtRealShopKey.Text.Replace("'", "''")));
            this._dtRealShopWait.Rows.Clear();
            foreach (DataRow matchRow in rowArray)
            {
                bool found = false;
                foreach (DataRow verifiedRow in this._dtRealShopVerify.Rows)
                {
                    if (verifiedRow["ID"].ToString() == matchRow["ID"].ToString())
                    {
                        found = true;
                        break;
                    }
                }
                // Top-level rows, those whose parentID is "0", are kept even when already chosen,
                // so matching children still have a root to hang from.
                if (!found || (matchRow["parentID"].ToString() == "0"))
                {
                    DataRow waitRow = this._dtRealShopWait.NewRow();
                    waitRow["ID"] = matchRow["ID"];
                    waitRow["FName"] = matchRow["FName"];
                    waitRow["parentID"] = matchRow["parentID"];
                    waitRow["FDetail"] = matchRow["FDetail"];
                    waitRow["FItemID"] = matchRow["FItemID"];
                    this._dtRealShopWait.Rows.Add(waitRow);
                }
            }
            // Brings in children of matched rows that did not match on their own, unless already
            // chosen; for example, typing a group's name lists the stores under it.
            foreach (DataRow matchRow in rowArray)
            {
                foreach (DataRow childRow in this._dtRealShopWait_All.Rows)
                {
                    if ((!matchRow["ID"].ToString().Equals(childRow["ID"].ToString()) && matchRow["ID"].ToString().Equals(childRow["parentID"].ToString())) && !rowArray.Contains<DataRow>(childRow))
                    {
                        bool found = false;
                        foreach (DataRow verifiedRow in this._dtRealShopVerify.Rows)
                        {
                            if (verifiedRow["ID"].ToString() == childRow["ID"].ToString())
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            DataRow waitRow = this._dtRealShopWait.NewRow();
                            waitRow["ID"] = childRow["ID"];
                            waitRow["FName"] = childRow["FName"];
                            waitRow["parentID"] = childRow["parentID"];
                            waitRow["FDetail"] = childRow["FDetail"];
                            waitRow["FItemID"] = childRow["FItemID"];
                            this._dtRealShopWait.Rows.Add(waitRow);
                        }
                    }
                }
            }
            // Brings in the parent of each matched row so a matching store appears under its
            // group.
            foreach (DataRow matchRow in rowArray)
            {
                foreach (DataRow parentRow in this._dtRealShopWait_All.Rows)
                {
                    if ((!matchRow["ID"].ToString().Equals(parentRow["ID"].ToString()) && matchRow["parentID"].ToString().Equals(parentRow["ID"].ToString())) && !rowArray.Contains<DataRow>(parentRow))
                    {
                        DataRow waitRow = this._dtRealShopWait.NewRow();
                        waitRow["ID"] = parentRow["ID"];
                        waitRow["FName"] = parentRow["FName"];
                        waitRow["parentID"] = parentRow["parentID"];
                        waitRow["FDetail"] = parentRow["FDetail"];
                        waitRow["FItemID"] = parentRow["FItemID"];
                        this._dtRealShopWait.Rows.Add(waitRow);
                    }
                }
            }
            // Works on a copy because rows are removed from _dtRealShopWait inside the loop. A
            // top-level node with no offered children is removed when it has children in the full
            // list, since all of them were filtered out or chosen. A childless top-level node is
            // removed when it is already chosen.
            DataTable table = this._dtRealShopWait.Copy();
            foreach (DataRow topRow in table.Rows)
            {
                if (topRow["parentID"].ToString() == "0")
                {
                    int waitChildCount = 0;
                    int allChildCount = 0;
                    foreach (DataRow childRow in table.Rows)
                    {
                        if (childRow["parentID"].ToString() == topRow["ID"].ToString())
                        {
                            waitChildCount++;
                        }
                    }
                    foreach (DataRow childRow in this._dtRealShopWait_All.Rows)
                    {
                        if (childRow["parentID"].ToString() == topRow["ID"].ToString())
                        {
                            allChildCount++;
                        }
                    }
                    if (waitChildCount == 0)
                    {
                        if (allChildCount != 0)
                        {
                            int index = -1;
                            for (int i = 0; i < this._dtRealShopWait.Rows.Count; i++)
                            {
                                if (this._dtRealShopWait.Rows[i]["ID"].ToString() == topRow["ID"].ToString())
                                {
                                    index = i;
                                }
                            }
                            if (index >= 0)
                            {
                                this._dtRealShopWait.Rows.RemoveAt(index);
                            }
                        }
                        else
                        {
                            int index = -1;
                            foreach (DataRow verifiedRow in this._dtRealShopVerify.Rows)
                            {
                                if (verifiedRow["ID"].ToString() == topRow["ID"].ToString())
                                {
                                    for (int j = 0; j < this._dtRealShopWait.Rows.Count; j++)
                                    {
                                        if (this._dtRealShopWait.Rows[j]["ID"].ToString() == topRow["ID"].ToString())
                                        {
                                            index = j;
                                        }
                                    }
                                    if (index >= 0)
                                    {
                                        this._dtRealShopWait.Rows.RemoveAt(index);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            this.RefreshRealShopList();
        }

        private void btn_WebWaitFull_Click(object sender, EventArgs e)
        {
            this.CBox_WebShopWait.CheckAll();
        }

        private void btn_WebWaitClear_Click(object sender, EventArgs e)
        {
            this.CBox_WebShopWait.UnCheckAll();
        }

        private void btn_WebVerifyFull_Click(object sender, EventArgs e)
        {
            this.CBox_WebShopVerify.CheckAll();
        }

        private void btn_WebVerifyClear_Click(object sender, EventArgs e)
        {
            this.CBox_WebShopVerify.UnCheckAll();
        }

        /// <summary>
        /// Copies each checked offered shop into the chosen table and collects it. The rows are
        /// removed from the offered table after the loop, because removing them while CheckedItems
        /// is enumerated would change that collection. The refresh rebinds both lists and clears
        /// the checks.
        /// </summary>
        private void btn_WebWait_Click(object sender, EventArgs e)
        {
            List<DataRow> list = new List<DataRow>();
            foreach (DataRowView view in this.CBox_WebShopWait.CheckedItems)
            {
                this._dtWebShopVerify.ImportRow(view.Row);
                list.Add(view.Row);
            }
            for (int i = 0; i < list.Count; i++)
            {
                this._dtWebShopWait.Rows.Remove(list[i]);
            }
            this.RefreshWebShopList();
        }

        /// <summary>
        /// Same move as btn_WebWait_Click, from chosen back to offered.
        /// </summary>
        private void btn_WebVerify_Click(object sender, EventArgs e)
        {
            List<DataRow> list = new List<DataRow>();
            foreach (DataRowView view in this.CBox_WebShopVerify.CheckedItems)
            {
                this._dtWebShopWait.ImportRow(view.Row);
                list.Add(view.Row);
            }
            for (int i = 0; i < list.Count; i++)
            {
                this._dtWebShopVerify.Rows.Remove(list[i]);
            }
            this.RefreshWebShopList();
        }

        /// <summary>
        /// Rebinds both lists to their current tables with name as display and ID as value, and
        /// clears every check so a following move acts only on new selections.
        /// </summary>
        private void RefreshWebShopList()
        {
            this.CBox_WebShopWait.DataSource = this._dtWebShopWait;
            this.CBox_WebShopWait.DisplayMember = "FWebShopName";
            this.CBox_WebShopWait.ValueMember = "FWebShopID";
            this.CBox_WebShopVerify.DataSource = this._dtWebShopVerify;
            this.CBox_WebShopVerify.DisplayMember = "FWebShopName";
            this.CBox_WebShopVerify.ValueMember = "FWebShopID";
            this.CBox_WebShopWait.UnCheckAll();
            this.CBox_WebShopVerify.UnCheckAll();
        }

        private void btn_RealWaitFull_Click(object sender, EventArgs e)
        {
            this.Tree_RealShopWait.CheckAll();
        }

        private void btn_RealWaitClear_Click(object sender, EventArgs e)
        {
            this.Tree_RealShopWait.UncheckAll();
        }

        private void btn_RealVerifyFull_Click(object sender, EventArgs e)
        {
            this.Tree_RealShopVerify.CheckAll();
        }

        private void btn_RealVerifyClear_Click(object sender, EventArgs e)
        {
            this.Tree_RealShopVerify.UncheckAll();
        }

        /// <summary>
        /// Moves the checked offered stores, with their ancestors, into the chosen tree, then
        /// rebinds both trees.
        /// </summary>
        private void btn_RealWait_Click(object sender, EventArgs e)
        {
            this.MoveTreeChecked(this.Tree_RealShopWait, this.Tree_RealShopVerify, this._dtRealShopWait, this._dtRealShopVerify);
            this.RefreshRealShopList();
        }

        /// <summary>
        /// Reverse move from chosen to offered; MoveDtList again brings ancestors along and drops
        /// emptied parents from the source.
        /// </summary>
        private void btn_RealVerify_Click(object sender, EventArgs e)
        {
            this.MoveTreeChecked(this.Tree_RealShopVerify, this.Tree_RealShopWait, this._dtRealShopVerify, this._dtRealShopWait);
            this.RefreshRealShopList();
        }

        /// <summary>
        /// Binds both trees to ID-sorted views of their tables and clears the checks. The FDetail
        /// and FItemID columns are hidden once the binding has created them. Only the chosen tree
        /// is expanded.
        /// </summary>
        private void RefreshRealShopList()
        {
            DataView waitView = this._dtRealShopWait.DefaultView;
            DataView verifyView = this._dtRealShopVerify.DefaultView;
            waitView.Sort = "ID";
            verifyView.Sort = "ID";
            this.Tree_RealShopWait.DataSource = waitView;
            this.Tree_RealShopVerify.DataSource = verifyView;
            this.Tree_RealShopWait.UncheckAll();
            this.Tree_RealShopVerify.UncheckAll();
            this.Tree_RealShopWait.Columns["FDetail"].Visible = false;
            this.Tree_RealShopVerify.Columns["FDetail"].Visible = false;
            this.Tree_RealShopWait.Columns["FItemID"].Visible = false;
            this.Tree_RealShopVerify.Columns["FItemID"].Visible = false;
            this.Tree_RealShopVerify.ExpandAll();
        }

        /// <summary>
        /// Collects the distinct IDs of all checked nodes and hands them to MoveDtList. Recursive
        /// checking is on, so checking a group also checks its children. Errors are shown in a
        /// message box.
        /// </summary>
        private void MoveTreeChecked(TreeList tlSource, TreeList tlTarget, DataTable dtSource, DataTable dtTarget)
        {
            try
            {
                List<string> checkedIDList = new List<string>();
                foreach (TreeListNode node in tlSource.GetAllCheckedNodes())
                {
                    string id = node.GetValue("ID").ToString();
                    if (!checkedIDList.Exists(x => x == id))
                    {
                        checkedIDList.Add(id);
                    }
                }
                this.MoveDtList(dtSource, dtTarget, checkedIDList);
            }
            catch (Exception exception)
            {
                XtraMessageBox.Show(exception.Message, "云帆提示", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Walks up the ParentID chain of every given ID and adds each ancestor that is neither in
        /// the start list nor already gathered, stopping at ParentID 0. Example: store 12 under
        /// group 5, which sits under group 1 with parent 0, gives [5, 1] from [12]. Null arguments
        /// throw.
        /// </summary>
        private void GetParentID(DataTable dtSource, List<string> detailIDList, List<string> parentIDList)
        {
            if (dtSource == null)
            {
                throw new Exception("dtSource is null!");
            }
            if (detailIDList == null)
            {
                throw new Exception("detailIDList is null!");
            }
            if (parentIDList == null)
            {
                throw new Exception("parentIDList is null!");
            }
            foreach (string id in detailIDList)
            {
                IEnumerable<DataRow> enumerable = from p in dtSource.Rows.Cast<DataRow>()
                    where p["ID"].ToString() == id
                    select p;
                foreach (DataRow row in enumerable)
                {
                    if (Convert.ToInt32(row["ParentID"]) != 0)
                    {
                        if ((detailIDList.Find(p => p == row["ParentID"].ToString()) == null) && (parentIDList.Find(p => p == row["ParentID"].ToString()) == null))
                        {
                            parentIDList.Add(row["ParentID"].ToString());
                            List<string> list = new List<string> {
                                row["ParentID"].ToString()
                            };
                            this.GetParentID(dtSource, list, parentIDList);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves rows by ID between two tree tables while keeping every moved row's ancestor chain
        /// in both. Example: group 5 holds stores 12 and 13. Moving 12 copies 5 and 12 into the
        /// target, deletes 12 from the source and keeps 5 there for 13. Moving 13 later finds 5
        /// already present, copies 13, and deletes 5 from the source once no children remain.
        /// </summary>
        private void MoveDtList(DataTable dtSource, DataTable dtTarget, List<string> checkedIDList)
        {
            List<string> parentIDList = new List<string>();
            this.GetParentID(dtSource, checkedIDList, parentIDList);
            // Ancestors that were themselves checked are dropped from the parent list, since the
            // checked-row steps below move them.
            foreach (string checkedID in checkedIDList)
            {
                if (checkedID.Length > 0)
                {
                    if (parentIDList.Exists(x => x == checkedID))
                    {
                        parentIDList.Remove(checkedID);
                    }
                }
            }
            // Ancestors are added first and only when missing, so the target tree has each parent
            // before its children and no duplicate IDs.
            foreach (string parentID in parentIDList)
            {
                if (parentID.Length > 0)
                {
                    // IDs are spliced into the filter as numbers, so every ID here must be numeric
                    // text.
                    foreach (DataRow sourceRow in dtSource.Select("ID =" + parentID.ToString()))
                    {
                        DataRow[] targetRows = dtTarget.Select("ID=" + parentID.ToString());
                        if (targetRows.Length == 0)
                        {
                            DataRow targetRow = dtTarget.NewRow();
                            // The DataRow indexer resolves "Id" and "ParentId" to the "ID" and
                            // "ParentID" columns because the lookup falls back to a
                            // case-insensitive match.
                            targetRow["Id"] = parentID;
                            targetRow["ParentId"] = sourceRow["ParentID"];
                            targetRow["FName"] = sourceRow["FName"];
                            targetRow["FDetail"] = sourceRow["FDetail"];
                            targetRow["FItemID"] = sourceRow["FItemID"];
                            dtTarget.Rows.Add(targetRow);
                        }
                    }
                }
            }
            foreach (string checkedID in checkedIDList)
            {
                if (checkedID.Length > 0)
                {
                    foreach (DataRow sourceRow in dtSource.Select("ID =" + checkedID.ToString()))
                    {
                        DataRow[] targetRows = dtTarget.Select("ID=" + checkedID.ToString());
                        if (targetRows.Length == 0)
                        {
                            DataRow targetRow = dtTarget.NewRow();
                            targetRow["Id"] = checkedID;
                            targetRow["ParentId"] = sourceRow["ParentID"];
                            targetRow["FName"] = sourceRow["FName"];
                            targetRow["FDetail"] = sourceRow["FDetail"];
                            targetRow["FItemID"] = sourceRow["FItemID"];
                            dtTarget.Rows.Add(targetRow);
                        }
                    }
                }
            }
            // Checked rows are only marked deleted; Select skips deleted rows, so the child count
            // below already ignores them.
            foreach (string checkedID in checkedIDList)
            {
                if (checkedID.Length > 0)
                {
                    foreach (DataRow sourceRow in dtSource.Select("ID =" + checkedID.ToString()))
                    {
                        sourceRow.Delete();
                    }
                }
            }
            foreach (string parentID in parentIDList)
            {
                if (parentID.Length > 0)
                {
                    DataRow[] childRows = dtSource.Select("ParentID =" + parentID.ToString());
                    if (childRows.Length == 0)
                    {
                        foreach (DataRow sourceRow in dtSource.Select("ID =" + parentID.ToString()))
                        {
                            sourceRow.Delete();
                        }
                    }
                }
            }
            // Commits the deletions so the marked rows leave the source table before it is
            // rebound.
            dtSource.AcceptChanges();
        }

        /// <summary>
        /// Returns null when the VIP restriction is off; otherwise it maps each checked level name
        /// to its value through _dictLevels. It throws when the restriction is on but no level is
        /// checked.
        /// </summary>
        private Dictionary<string, int> GetSelectedLevels()
        {
            if (this.checkEdit_VipLevel.Checked)
            {
                Dictionary<string, int> dictionary = new Dictionary<string, int>();
                foreach (CheckEdit edit in this.cKLB_VIPType.Items)
                {
                    if (edit.CheckState == CheckState.Checked)
                    {
                        dictionary.Add(edit.Text.ToString(), this._dictLevels[edit.Text.ToString()]);
                    }
                }
                if (dictionary.Count == 0)
                {
                    string str = "会员";
                    throw new Exception(string.Format("请选择参加活动的{0}等级！", str));
                }
                return dictionary;
            }
            return null;
        }

        /// <summary>
        /// Reads the controls with SetActivity and asks to save when any change flag is set. Yes
        /// saves with flag 1, and a failed save cancels the close and restores the snapshot. No
        /// closes without saving. Cancel, like any answer other than Yes or No, keeps the form open
        /// and also restores the snapshot. A form that closes refreshes its owner after a
        /// successful save and releases its network control.
        /// </summary>
        private void frm_Activity_FormClosing(object sender, FormClosingEventArgs e)
        {
            this.SetActivity();
            if ((this._ThisActivity.HasContentChanged || this._ThisActivity.HasDateTimeChanged) || this._ThisActivity.HasDescChanged)
            {
                DialogResult result = XtraMessageBox.Show("活动信息已改变，是否进行保存？", "云帆提示", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                if (result == DialogResult.Yes)
                {
                    int num = this.Save(1);
                    if (num == 0)
                    {
                        e.Cancel = true;
                        if (this._OldActivity != null)
                        {
                            this._ThisActivity = this._OldActivity.Clone();
                        }
                        return;
                    }
                }
                else if (result != DialogResult.No)
                {
                    e.Cancel = true;
                    if (this._OldActivity != null)
                    {
                        this._ThisActivity = this._OldActivity.Clone();
                    }
                    return;
                }
            }
            if (this._isvalidsaved)
            {
                this._owner.RefreshData();
            }
            if (this._NCTRL != null)
            {
                VBServiceHelper.ReleaseNetControl(this._NCTRL);
            }
        }

        private void btn_ActivityRangeFull_Click(object sender, EventArgs e)
        {
            this.cKLB_ActivityRange.CheckAll();
        }

        private void btn_ActivityRangeClear_Click(object sender, EventArgs e)
        {
            this.cKLB_ActivityRange.UnCheckAll();
        }

        /// <summary>
        /// Only ADD builds the form here; every other operation relies on LoadData. The title gets
        /// the modify suffix for MODIFY and the new suffix otherwise, COPY included.
        /// </summary>
        private void frm_Activity_Load(object sender, EventArgs e)
        {
            if (this._operationType == Enum_Operation.ADD)
            {
                this.InitialControl();
                this.InitialRepository();
                this.InitialDataSource();
            }
            if (this._operationType == Enum_Operation.MODIFY)
            {
                this.Text = ActivityDal.TransferActivityType(this._activityType) + "-修改";
            }
            else
            {
                this.Text = ActivityDal.TransferActivityType(this._activityType) + "-新增";
            }
        }

        /// <summary>
        /// F1 opens the help for this activity type; KeyPreview lets the form see the key before
        /// the focused control.
        /// </summary>
        private void frm_Activity_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F1)
            {
                VBServiceHelper.ShowHELP(this._activityType);
            }
        }

        /// <summary>
        /// Reports the state set by SetControlEnable, not the form's own enabled flag.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return this._enabled;
            }
        }

        /// <summary>
        /// Gives access to the shared promotion list; assigning it replaces the list SetActivity
        /// copies into the model.
        /// </summary>
        public List<PromotionModel> Promotions
        {
            set
            {
                this._promotions = value;
            }
            get
            {
                return this._promotions;
            }
        }

        public Enum_Operation OprationType
        {
            get
            {
                return this._operationType;
            }
        }

        /// <summary>
        /// Row handle recorded by the last setting click; SetPromotionDes writes its results into
        /// this row.
        /// </summary>
        public int FocusedRowHandle
        {
            get
            {
                return this._focusedRowHandle;
            }
        }

        public Enum_FActivityType ActivityType
        {
            get
            {
                return this._activityType;
            }
        }

        /// <summary>
        /// Current model as last loaded or filled by SetActivity; null before either runs.
        /// </summary>
        public ActivityModel ThisActivity
        {
            get
            {
                return this._ThisActivity;
            }
        }

        /// <summary>
        /// Snapshot taken when the model was created or loaded for modification; used to undo
        /// failed saves and cancelled closes.
        /// </summary>
        public ActivityModel OldActivity
        {
            get
            {
                return this._OldActivity;
            }
        }
    }
}
