namespace Kingdee.Store.SalePromotion
{
    partial class frm_BuyGift
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frm_BuyGift));
            this.Group_Buy = new DevExpress.XtraEditors.GroupControl();
            this.simpleButton2_DeleteRow = new DevExpress.XtraEditors.SimpleButton();
            this.btnAddRow = new DevExpress.XtraEditors.SimpleButton();
            this.gridControlBuy = new DevExpress.XtraGrid.GridControl();
            this.gridViewBuy = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.Group_Give = new DevExpress.XtraEditors.GroupControl();
            this.gridControlGift = new DevExpress.XtraGrid.GridControl();
            this.gridViewGift = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.simpleButton_DeleteRow = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButton_AddRow = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButton_Confirm = new DevExpress.XtraEditors.SimpleButton();
            this.Group_Reach = new DevExpress.XtraEditors.GroupControl();
            this.btnDelRow_Reach = new DevExpress.XtraEditors.SimpleButton();
            this.btnAddRow_Reach = new DevExpress.XtraEditors.SimpleButton();
            this.gridCtrlReach = new DevExpress.XtraGrid.GridControl();
            this.gridViewReach = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.radioGroup_Reach1 = new DevExpress.XtraEditors.RadioGroup();
            this.checkEdit_NotAdapt_Reach = new DevExpress.XtraEditors.CheckEdit();
            this.txt_ReachAmount = new DevExpress.XtraEditors.TextEdit();
            this.label1 = new System.Windows.Forms.Label();
            this.Group_Full = new DevExpress.XtraEditors.GroupControl();
            this.cbBE_GiftCompound_Full = new DevExpress.XtraEditors.ComboBoxEdit();
            this.txt_ReachCount2_Full = new DevExpress.XtraEditors.TextEdit();
            this.txt_ReachCount1_Full = new DevExpress.XtraEditors.TextEdit();
            this.txt_AdditionCount_Full = new DevExpress.XtraEditors.TextEdit();
            this.checkEdit_GiftDouble_Full = new DevExpress.XtraEditors.CheckEdit();
            this.checkEdit_GiftAddition_Full = new DevExpress.XtraEditors.CheckEdit();
            this.radioGroup_Full = new DevExpress.XtraEditors.RadioGroup();
            this.label2 = new System.Windows.Forms.Label();
            this.Panel_MutilOption = new DevExpress.XtraEditors.PanelControl();
            this.checkEdit_GiftAddition_Buy = new DevExpress.XtraEditors.CheckEdit();
            this.checkEdit_GiftPackage = new DevExpress.XtraEditors.CheckEdit();
            this.checkEdit_GiftDouble_Buy = new DevExpress.XtraEditors.CheckEdit();
            this.txt_AdditionCount_Buy = new DevExpress.XtraEditors.TextEdit();
            this.Panel_Reach = new DevExpress.XtraEditors.PanelControl();
            this.checkEdit_GiftDouble_Reach = new DevExpress.XtraEditors.CheckEdit();
            this.Panel_Buy = new DevExpress.XtraEditors.PanelControl();
            this.txt_ReachCount2_Buy = new DevExpress.XtraEditors.TextEdit();
            this.txt_ReachCount1_Buy = new DevExpress.XtraEditors.TextEdit();
            this.cbBE_GiftCompound_Buy = new DevExpress.XtraEditors.ComboBoxEdit();
            this.radioGroup_Buy = new DevExpress.XtraEditors.RadioGroup();
            this.Panel_WMD = new DevExpress.XtraEditors.PanelControl();
            this.txt_GiftMuch = new DevExpress.XtraEditors.SpinEdit();
            this.checkEdit_GiftAny = new DevExpress.XtraEditors.CheckEdit();
            this.Panel_Points = new DevExpress.XtraEditors.PanelControl();
            this.cbBE_PointType = new DevExpress.XtraEditors.ComboBoxEdit();
            this.lblPoints = new DevExpress.XtraEditors.LabelControl();
            this.txtPoints = new DevExpress.XtraEditors.SpinEdit();
            ((System.ComponentModel.ISupportInitialize)(this.Group_Buy)).BeginInit();
            this.Group_Buy.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridControlBuy)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewBuy)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Group_Give)).BeginInit();
            this.Group_Give.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridControlGift)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewGift)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Group_Reach)).BeginInit();
            this.Group_Reach.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridCtrlReach)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewReach)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radioGroup_Reach1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEdit_NotAdapt_Reach.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txt_ReachAmount.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Group_Full)).BeginInit();
            this.Group_Full.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbBE_GiftCompound_Full.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txt_ReachCount2_Full.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txt_ReachCount1_Full.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txt_AdditionCount_Full.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEdit_GiftDouble_Full.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEdit_GiftAddition_Full.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radioGroup_Full.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Panel_MutilOption)).BeginInit();
            this.Panel_MutilOption.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.checkEdit_GiftAddition_Buy.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEdit_GiftPackage.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEdit_GiftDouble_Buy.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txt_AdditionCount_Buy.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Panel_Reach)).BeginInit();
            this.Panel_Reach.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.checkEdit_GiftDouble_Reach.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Panel_Buy)).BeginInit();
            this.Panel_Buy.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txt_ReachCount2_Buy.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txt_ReachCount1_Buy.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbBE_GiftCompound_Buy.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radioGroup_Buy.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Panel_WMD)).BeginInit();
            this.Panel_WMD.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txt_GiftMuch.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEdit_GiftAny.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Panel_Points)).BeginInit();
            this.Panel_Points.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbBE_PointType.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtPoints.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // Group_Buy
            // 
            this.Group_Buy.AppearanceCaption.Font = new System.Drawing.Font("Tahoma", 21.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Group_Buy.AppearanceCaption.Options.UseFont = true;
            this.Group_Buy.Controls.Add(this.simpleButton2_DeleteRow);
            this.Group_Buy.Controls.Add(this.btnAddRow);
            this.Group_Buy.Controls.Add(this.gridControlBuy);
            this.Group_Buy.Location = new System.Drawing.Point(12, 12);
            this.Group_Buy.Name = "Group_Buy";
            this.Group_Buy.Size = new System.Drawing.Size(391, 380);
            this.Group_Buy.TabIndex = 8;
            this.Group_Buy.Text = "买";
            // 
            // simpleButton2_DeleteRow
            // 
            this.simpleButton2_DeleteRow.Image = ((System.Drawing.Image)(resources.GetObject("simpleButton2_DeleteRow.Image")));
            this.simpleButton2_DeleteRow.Location = new System.Drawing.Point(86, 51);
            this.simpleButton2_DeleteRow.Name = "simpleButton2_DeleteRow";
            this.simpleButton2_DeleteRow.Size = new System.Drawing.Size(75, 23);
            this.simpleButton2_DeleteRow.TabIndex = 3;
            this.simpleButton2_DeleteRow.Text = "删除行";
            this.simpleButton2_DeleteRow.Click += new System.EventHandler(this.simpleButton2_DeleteRow_Click);
            // 
            // btnAddRow
            // 
            this.btnAddRow.Location = new System.Drawing.Point(5, 51);
            this.btnAddRow.Name = "btnAddRow";
            this.btnAddRow.Size = new System.Drawing.Size(75, 23);
            this.btnAddRow.TabIndex = 2;
            this.btnAddRow.Text = "添加行";
            this.btnAddRow.Click += new System.EventHandler(this.simpleButton1_AddRow_Click);
            // 
            // gridControlBuy
            // 
            this.gridControlBuy.Location = new System.Drawing.Point(5, 80);
            this.gridControlBuy.MainView = this.gridViewBuy;
            this.gridControlBuy.Name = "gridControlBuy";
            this.gridControlBuy.Size = new System.Drawing.Size(381, 295);
            this.gridControlBuy.TabIndex = 0;
            this.gridControlBuy.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridViewBuy});
            this.gridControlBuy.ProcessGridKey += new System.Windows.Forms.KeyEventHandler(this.gridControl_ProcessGridKey);
            // 
            // gridViewBuy
            // 
            this.gridViewBuy.GridControl = this.gridControlBuy;
            this.gridViewBuy.Name = "gridViewBuy";
            this.gridViewBuy.OptionsView.ShowGroupPanel = false;
            // 
            // Group_Give
            // 
            this.Group_Give.AppearanceCaption.Font = new System.Drawing.Font("Tahoma", 21.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Group_Give.AppearanceCaption.Options.UseFont = true;
            this.Group_Give.Controls.Add(this.gridControlGift);
            this.Group_Give.Controls.Add(this.simpleButton_DeleteRow);
            this.Group_Give.Controls.Add(this.simpleButton_AddRow);
            this.Group_Give.Location = new System.Drawing.Point(409, 12);
            this.Group_Give.Name = "Group_Give";
            this.Group_Give.Size = new System.Drawing.Size(648, 380);
            this.Group_Give.TabIndex = 9;
            this.Group_Give.Text = "赠";
            // 
            // gridControlGift
            // 
            this.gridControlGift.Location = new System.Drawing.Point(5, 80);
            this.gridControlGift.MainView = this.gridViewGift;
            this.gridControlGift.Name = "gridControlGift";
            this.gridControlGift.Size = new System.Drawing.Size(638, 295);
            this.gridControlGift.TabIndex = 3;
            this.gridControlGift.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridViewGift});
            this.gridControlGift.ProcessGridKey += new System.Windows.Forms.KeyEventHandler(this.gridControl_ProcessGridKey);
            // 
            // gridViewGift
            // 
            this.gridViewGift.GridControl = this.gridControlGift;
            this.gridViewGift.Name = "gridViewGift";
            this.gridViewGift.OptionsView.ShowGroupPanel = false;
            this.gridViewGift.CustomRowCellEdit += new DevExpress.XtraGrid.Views.Grid.CustomRowCellEditEventHandler(this.gridViewGift_LoadUnits);
            this.gridViewGift.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.gridViewGift_CellValueChanged);
            // 
            // simpleButton_DeleteRow
            // 
            this.simpleButton_DeleteRow.Image = ((System.Drawing.Image)(resources.GetObject("simpleButton_DeleteRow.Image")));
            this.simpleButton_DeleteRow.Location = new System.Drawing.Point(86, 51);
            this.simpleButton_DeleteRow.Name = "simpleButton_DeleteRow";
            this.simpleButton_DeleteRow.Size = new System.Drawing.Size(75, 23);
            this.simpleButton_DeleteRow.TabIndex = 2;
            this.simpleButton_DeleteRow.Text = "删除行";
            this.simpleButton_DeleteRow.Click += new System.EventHandler(this.simpleButton_DeleteRow_Click);
            // 
            // simpleButton_AddRow
            // 
            this.simpleButton_AddRow.Image = ((System.Drawing.Image)(resources.GetObject("simpleButton_AddRow.Image")));
            this.simpleButton_AddRow.Location = new System.Drawing.Point(5, 51);
            this.simpleButton_AddRow.Name = "simpleButton_AddRow";
            this.simpleButton_AddRow.Size = new System.Drawing.Size(75, 23);
            this.simpleButton_AddRow.TabIndex = 1;
            this.simpleButton_AddRow.Text = "添加行";
            this.simpleButton_AddRow.Click += new System.EventHandler(this.simpleButton_AddRow_Click);
            // 
            // simpleButton_Confirm
            // 
            this.simpleButton_Confirm.Image = ((System.Drawing.Image)(resources.GetObject("simpleButton_Confirm.Image")));
            this.simpleButton_Confirm.Location = new System.Drawing.Point(982, 432);
            this.simpleButton_Confirm.Name = "simpleButton_Confirm";
            this.simpleButton_Confirm.Size = new System.Drawing.Size(75, 23);
            this.simpleButton_Confirm.TabIndex = 10;
            this.simpleButton_Confirm.Text = "确定";
            this.simpleButton_Confirm.Click += new System.EventHandler(this.simpleButton_Confirm_Click);
            // 
            // Group_Reach
            // 
            this.Group_Reach.AppearanceCaption.Font = new System.Drawing.Font("Tahoma", 21.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Group_Reach.AppearanceCaption.Options.UseFont = true;
            this.Group_Reach.Controls.Add(this.btnDelRow_Reach);
            this.Group_Reach.Controls.Add(this.btnAddRow_Reach);
            this.Group_Reach.Controls.Add(this.gridCtrlReach);
            this.Group_Reach.Controls.Add(this.radioGroup_Reach1);
            this.Group_Reach.Controls.Add(this.checkEdit_NotAdapt_Reach);
            this.Group_Reach.Controls.Add(this.txt_ReachAmount);
            this.Group_Reach.Controls.Add(this.label1);
            this.Group_Reach.Location = new System.Drawing.Point(12, 12);
            this.Group_Reach.Name = "Group_Reach";
            this.Group_Reach.Size = new System.Drawing.Size(391, 380);
            this.Group_Reach.TabIndex = 22;
            this.Group_Reach.Text = "满";
            // 
            // btnDelRow_Reach
            // 
            this.btnDelRow_Reach.Image = ((System.Drawing.Image)(resources.GetObject("btnDelRow_Reach.Image")));
            this.btnDelRow_Reach.Location = new System.Drawing.Point(123, 162);
            this.btnDelRow_Reach.Name = "btnDelRow_Reach";
            this.btnDelRow_Reach.Size = new System.Drawing.Size(75, 23);
            this.btnDelRow_Reach.TabIndex = 26;
            this.btnDelRow_Reach.Text = "删除行";
            this.btnDelRow_Reach.Visible = false;
            this.btnDelRow_Reach.Click += new System.EventHandler(this.btnDelRow_Reach_Click);
            // 
            // btnAddRow_Reach
            // 
            this.btnAddRow_Reach.Image = ((System.Drawing.Image)(resources.GetObject("btnAddRow_Reach.Image")));
            this.btnAddRow_Reach.Location = new System.Drawing.Point(42, 162);
            this.btnAddRow_Reach.Name = "btnAddRow_Reach";
            this.btnAddRow_Reach.Size = new System.Drawing.Size(75, 23);
            this.btnAddRow_Reach.TabIndex = 25;
            this.btnAddRow_Reach.Text = "添加行";
            this.btnAddRow_Reach.Visible = false;
            this.btnAddRow_Reach.Click += new System.EventHandler(this.btnAddRow_Reach_Click);
            // 
            // gridCtrlReach
            // 
            this.gridCtrlReach.Location = new System.Drawing.Point(42, 184);
            this.gridCtrlReach.MainView = this.gridViewReach;
            this.gridCtrlReach.Name = "gridCtrlReach";
            this.gridCtrlReach.Size = new System.Drawing.Size(306, 178);
            this.gridCtrlReach.TabIndex = 24;
            this.gridCtrlReach.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridViewReach});
            this.gridCtrlReach.Visible = false;
            this.gridCtrlReach.ProcessGridKey += new System.Windows.Forms.KeyEventHandler(this.gridControl_ProcessGridKey);
            // 
            // gridViewReach
            // 
            this.gridViewReach.GridControl = this.gridCtrlReach;
            this.gridViewReach.Name = "gridViewReach";
            this.gridViewReach.OptionsView.ShowGroupPanel = false;
            // 
            // radioGroup_Reach1
            // 
            this.radioGroup_Reach1.EditValue = ((short)(0));
            this.radioGroup_Reach1.Location = new System.Drawing.Point(34, 94);
            this.radioGroup_Reach1.Name = "radioGroup_Reach1";
            this.radioGroup_Reach1.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.radioGroup_Reach1.Properties.Appearance.Options.UseBackColor = true;
            this.radioGroup_Reach1.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.radioGroup_Reach1.Properties.Items.AddRange(new DevExpress.XtraEditors.Controls.RadioGroupItem[] {
            new DevExpress.XtraEditors.Controls.RadioGroupItem(((short)(0)), "针对全场所有商品"),
            new DevExpress.XtraEditors.Controls.RadioGroupItem(((short)(1)), "针对以下买列表中商品")});
            this.radioGroup_Reach1.Size = new System.Drawing.Size(157, 50);
            this.radioGroup_Reach1.TabIndex = 23;
            this.radioGroup_Reach1.SelectedIndexChanged += new System.EventHandler(this.radioGroup_Reach1_SelectedIndexChanged);
            // 
            // checkEdit_NotAdapt_Reach
            // 
            this.checkEdit_NotAdapt_Reach.Location = new System.Drawing.Point(194, 101);
            this.checkEdit_NotAdapt_Reach.Name = "checkEdit_NotAdapt_Reach";
            this.checkEdit_NotAdapt_Reach.Properties.Caption = "仅购买以下商品不赠送";
            this.checkEdit_NotAdapt_Reach.Size = new System.Drawing.Size(154, 19);
            this.checkEdit_NotAdapt_Reach.TabIndex = 14;
            this.checkEdit_NotAdapt_Reach.Tag = "购买以下商品不赠送";
            this.checkEdit_NotAdapt_Reach.CheckedChanged += new System.EventHandler(this.checkEdit_NotAdapt_Reach_CheckedChanged);
            // 
            // txt_ReachAmount
            // 
            this.txt_ReachAmount.EditValue = "0.00";
            this.txt_ReachAmount.Location = new System.Drawing.Point(113, 60);
            this.txt_ReachAmount.Name = "txt_ReachAmount";
            this.txt_ReachAmount.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txt_ReachAmount.Properties.Appearance.Options.UseFont = true;
            this.txt_ReachAmount.Properties.DisplayFormat.FormatString = "{0:#.##}";
            this.txt_ReachAmount.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txt_ReachAmount.Properties.EditFormat.FormatString = "{0:#.##}";
            this.txt_ReachAmount.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txt_ReachAmount.Properties.Mask.EditMask = "n";
            this.txt_ReachAmount.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
            this.txt_ReachAmount.Properties.NullText = "0.00";
            this.txt_ReachAmount.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.txt_ReachAmount.Size = new System.Drawing.Size(114, 24);
            this.txt_ReachAmount.TabIndex = 17;
            this.txt_ReachAmount.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.dtText_KeyPress);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Tahoma", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(29, 59);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(78, 25);
            this.label1.TabIndex = 0;
            this.label1.Text = "金额满";
            // 
            // Group_Full
            // 
            this.Group_Full.AppearanceCaption.Font = new System.Drawing.Font("Tahoma", 21.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Group_Full.AppearanceCaption.Options.UseFont = true;
            this.Group_Full.Controls.Add(this.cbBE_GiftCompound_Full);
            this.Group_Full.Controls.Add(this.txt_ReachCount2_Full);
            this.Group_Full.Controls.Add(this.txt_ReachCount1_Full);
            this.Group_Full.Controls.Add(this.txt_AdditionCount_Full);
            this.Group_Full.Controls.Add(this.checkEdit_GiftDouble_Full);
            this.Group_Full.Controls.Add(this.checkEdit_GiftAddition_Full);
            this.Group_Full.Controls.Add(this.radioGroup_Full);
            this.Group_Full.Location = new System.Drawing.Point(12, 12);
            this.Group_Full.Name = "Group_Full";
            this.Group_Full.Size = new System.Drawing.Size(391, 380);
            this.Group_Full.TabIndex = 23;
            this.Group_Full.Text = "全场";
            // 
            // cbBE_GiftCompound_Full
            // 
            this.cbBE_GiftCompound_Full.EditValue = "组合叠加";
            this.cbBE_GiftCompound_Full.Enabled = false;
            this.cbBE_GiftCompound_Full.Location = new System.Drawing.Point(236, 154);
            this.cbBE_GiftCompound_Full.Name = "cbBE_GiftCompound_Full";
            this.cbBE_GiftCompound_Full.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.DropDown)});
            this.cbBE_GiftCompound_Full.Properties.Items.AddRange(new object[] {
            "组合叠加",
            "最大组合"});
            this.cbBE_GiftCompound_Full.Size = new System.Drawing.Size(96, 20);
            this.cbBE_GiftCompound_Full.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cbBE_GiftCompound_Full.TabIndex = 38;
            // 
            // txt_ReachCount2_Full
            // 
            this.txt_ReachCount2_Full.Enabled = false;
            this.txt_ReachCount2_Full.Location = new System.Drawing.Point(174, 185);
            this.txt_ReachCount2_Full.Name = "txt_ReachCount2_Full";
            this.txt_ReachCount2_Full.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txt_ReachCount2_Full.Properties.Appearance.Options.UseFont = true;
            this.txt_ReachCount2_Full.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txt_ReachCount2_Full.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txt_ReachCount2_Full.Properties.Mask.EditMask = "d";
            this.txt_ReachCount2_Full.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
            this.txt_ReachCount2_Full.Properties.NullText = "0";
            this.txt_ReachCount2_Full.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.txt_ReachCount2_Full.Size = new System.Drawing.Size(40, 24);
            this.txt_ReachCount2_Full.TabIndex = 17;
            this.txt_ReachCount2_Full.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.dtText_KeyPress);
            // 
            // txt_ReachCount1_Full
            // 
            this.txt_ReachCount1_Full.Enabled = false;
            this.txt_ReachCount1_Full.Location = new System.Drawing.Point(161, 152);
            this.txt_ReachCount1_Full.Name = "txt_ReachCount1_Full";
            this.txt_ReachCount1_Full.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txt_ReachCount1_Full.Properties.Appearance.Options.UseFont = true;
            this.txt_ReachCount1_Full.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txt_ReachCount1_Full.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txt_ReachCount1_Full.Properties.Mask.EditMask = "d";
            this.txt_ReachCount1_Full.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
            this.txt_ReachCount1_Full.Properties.NullText = "0";
            this.txt_ReachCount1_Full.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.txt_ReachCount1_Full.Size = new System.Drawing.Size(40, 24);
            this.txt_ReachCount1_Full.TabIndex = 17;
            this.txt_ReachCount1_Full.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.dtText_KeyPress);
            // 
            // txt_AdditionCount_Full
            // 
            this.txt_AdditionCount_Full.Enabled = false;
            this.txt_AdditionCount_Full.Location = new System.Drawing.Point(269, 256);
            this.txt_AdditionCount_Full.Name = "txt_AdditionCount_Full";
            this.txt_AdditionCount_Full.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txt_AdditionCount_Full.Properties.Appearance.Options.UseFont = true;
            this.txt_AdditionCount_Full.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txt_AdditionCount_Full.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txt_AdditionCount_Full.Properties.Mask.EditMask = "n0";
            this.txt_AdditionCount_Full.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
            this.txt_AdditionCount_Full.Properties.NullText = "1";
            this.txt_AdditionCount_Full.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.txt_AdditionCount_Full.Size = new System.Drawing.Size(40, 24);
            this.txt_AdditionCount_Full.TabIndex = 17;
            this.txt_AdditionCount_Full.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.dtText_KeyPress);
            // 
            // checkEdit_GiftDouble_Full
            // 
            this.checkEdit_GiftDouble_Full.Location = new System.Drawing.Point(39, 256);
            this.checkEdit_GiftDouble_Full.Name = "checkEdit_GiftDouble_Full";
            this.checkEdit_GiftDouble_Full.Properties.Caption = "倍送";
            this.checkEdit_GiftDouble_Full.Size = new System.Drawing.Size(70, 19);
            this.checkEdit_GiftDouble_Full.TabIndex = 33;
            this.checkEdit_GiftDouble_Full.CheckedChanged += new System.EventHandler(this.checkEdit_GiftDouble_Full_CheckedChanged);
            // 
            // checkEdit_GiftAddition_Full
            // 
            this.checkEdit_GiftAddition_Full.Enabled = false;
            this.checkEdit_GiftAddition_Full.Location = new System.Drawing.Point(114, 257);
            this.checkEdit_GiftAddition_Full.Name = "checkEdit_GiftAddition_Full";
            this.checkEdit_GiftAddition_Full.Properties.Caption = "加送，购买商品递增数量";
            this.checkEdit_GiftAddition_Full.Size = new System.Drawing.Size(189, 19);
            this.checkEdit_GiftAddition_Full.TabIndex = 34;
            this.checkEdit_GiftAddition_Full.CheckedChanged += new System.EventHandler(this.checkEdit_GiftAddition_Full_CheckedChanged);
            // 
            // radioGroup_Full
            // 
            this.radioGroup_Full.EditValue = ((short)(0));
            this.radioGroup_Full.Location = new System.Drawing.Point(38, 108);
            this.radioGroup_Full.Name = "radioGroup_Full";
            this.radioGroup_Full.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.radioGroup_Full.Properties.Appearance.Options.UseBackColor = true;
            this.radioGroup_Full.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.radioGroup_Full.Properties.Items.AddRange(new DevExpress.XtraEditors.Controls.RadioGroupItem[] {
            new DevExpress.XtraEditors.Controls.RadioGroupItem(((short)(0)), "购买任意商品赠送"),
            new DevExpress.XtraEditors.Controls.RadioGroupItem(((short)(1)), "购买商品种类满足             赠送             "),
            new DevExpress.XtraEditors.Controls.RadioGroupItem(((short)(2)), "购买商品总数量满足             赠送")});
            this.radioGroup_Full.Size = new System.Drawing.Size(324, 109);
            this.radioGroup_Full.TabIndex = 24;
            this.radioGroup_Full.SelectedIndexChanged += new System.EventHandler(this.radioGroup_Full_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Tahoma", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(111, 173);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(144, 25);
            this.label2.TabIndex = 0;
            this.label2.Text = "购买任意商品";
            // 
            // Panel_MutilOption
            // 
            this.Panel_MutilOption.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.Panel_MutilOption.Appearance.Options.UseBackColor = true;
            this.Panel_MutilOption.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.Panel_MutilOption.Controls.Add(this.checkEdit_GiftAddition_Buy);
            this.Panel_MutilOption.Controls.Add(this.checkEdit_GiftPackage);
            this.Panel_MutilOption.Controls.Add(this.checkEdit_GiftDouble_Buy);
            this.Panel_MutilOption.Controls.Add(this.txt_AdditionCount_Buy);
            this.Panel_MutilOption.Location = new System.Drawing.Point(423, 402);
            this.Panel_MutilOption.Name = "Panel_MutilOption";
            this.Panel_MutilOption.Size = new System.Drawing.Size(437, 55);
            this.Panel_MutilOption.TabIndex = 24;
            // 
            // checkEdit_GiftAddition_Buy
            // 
            this.checkEdit_GiftAddition_Buy.Enabled = false;
            this.checkEdit_GiftAddition_Buy.Location = new System.Drawing.Point(72, 4);
            this.checkEdit_GiftAddition_Buy.Name = "checkEdit_GiftAddition_Buy";
            this.checkEdit_GiftAddition_Buy.Properties.Caption = "加送，购买商品递增数量";
            this.checkEdit_GiftAddition_Buy.Size = new System.Drawing.Size(163, 19);
            this.checkEdit_GiftAddition_Buy.TabIndex = 16;
            this.checkEdit_GiftAddition_Buy.Tag = "赠品加送";
            this.checkEdit_GiftAddition_Buy.CheckedChanged += new System.EventHandler(this.checkEdit_GiftAddition_Buy_CheckedChanged);
            // 
            // checkEdit_GiftPackage
            // 
            this.checkEdit_GiftPackage.Location = new System.Drawing.Point(5, 29);
            this.checkEdit_GiftPackage.Name = "checkEdit_GiftPackage";
            this.checkEdit_GiftPackage.Properties.Caption = "套餐/套装商品类不送赠品（仅适用于网店）";
            this.checkEdit_GiftPackage.Size = new System.Drawing.Size(259, 19);
            this.checkEdit_GiftPackage.TabIndex = 15;
            this.checkEdit_GiftPackage.Tag = "赠品倍送";
            // 
            // checkEdit_GiftDouble_Buy
            // 
            this.checkEdit_GiftDouble_Buy.Location = new System.Drawing.Point(5, 4);
            this.checkEdit_GiftDouble_Buy.Name = "checkEdit_GiftDouble_Buy";
            this.checkEdit_GiftDouble_Buy.Properties.Caption = "倍送";
            this.checkEdit_GiftDouble_Buy.Size = new System.Drawing.Size(61, 19);
            this.checkEdit_GiftDouble_Buy.TabIndex = 14;
            this.checkEdit_GiftDouble_Buy.Tag = "赠品倍送";
            this.checkEdit_GiftDouble_Buy.CheckedChanged += new System.EventHandler(this.checkEdit_GiftDouble_Buy_CheckedChanged);
            // 
            // txt_AdditionCount_Buy
            // 
            this.txt_AdditionCount_Buy.Enabled = false;
            this.txt_AdditionCount_Buy.Location = new System.Drawing.Point(235, 3);
            this.txt_AdditionCount_Buy.Name = "txt_AdditionCount_Buy";
            this.txt_AdditionCount_Buy.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txt_AdditionCount_Buy.Properties.Appearance.Options.UseFont = true;
            this.txt_AdditionCount_Buy.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txt_AdditionCount_Buy.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txt_AdditionCount_Buy.Properties.Mask.EditMask = "n0";
            this.txt_AdditionCount_Buy.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
            this.txt_AdditionCount_Buy.Properties.NullText = "1";
            this.txt_AdditionCount_Buy.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.txt_AdditionCount_Buy.Size = new System.Drawing.Size(51, 24);
            this.txt_AdditionCount_Buy.TabIndex = 32;
            // 
            // Panel_Reach
            // 
            this.Panel_Reach.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.Panel_Reach.Controls.Add(this.checkEdit_GiftDouble_Reach);
            this.Panel_Reach.Location = new System.Drawing.Point(423, 407);
            this.Panel_Reach.Name = "Panel_Reach";
            this.Panel_Reach.Size = new System.Drawing.Size(264, 23);
            this.Panel_Reach.TabIndex = 27;
            // 
            // checkEdit_GiftDouble_Reach
            // 
            this.checkEdit_GiftDouble_Reach.Location = new System.Drawing.Point(5, 0);
            this.checkEdit_GiftDouble_Reach.Name = "checkEdit_GiftDouble_Reach";
            this.checkEdit_GiftDouble_Reach.Properties.Caption = "赠品倍送（购买金额翻倍，赠品数量翻倍）";
            this.checkEdit_GiftDouble_Reach.Size = new System.Drawing.Size(259, 19);
            this.checkEdit_GiftDouble_Reach.TabIndex = 33;
            this.checkEdit_GiftDouble_Reach.Tag = "";
            // 
            // Panel_Buy
            // 
            this.Panel_Buy.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.Panel_Buy.Controls.Add(this.txt_ReachCount2_Buy);
            this.Panel_Buy.Controls.Add(this.txt_ReachCount1_Buy);
            this.Panel_Buy.Controls.Add(this.cbBE_GiftCompound_Buy);
            this.Panel_Buy.Controls.Add(this.radioGroup_Buy);
            this.Panel_Buy.Location = new System.Drawing.Point(12, 407);
            this.Panel_Buy.Name = "Panel_Buy";
            this.Panel_Buy.Size = new System.Drawing.Size(391, 74);
            this.Panel_Buy.TabIndex = 25;
            // 
            // txt_ReachCount2_Buy
            // 
            this.txt_ReachCount2_Buy.Enabled = false;
            this.txt_ReachCount2_Buy.Location = new System.Drawing.Point(132, 46);
            this.txt_ReachCount2_Buy.Name = "txt_ReachCount2_Buy";
            this.txt_ReachCount2_Buy.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txt_ReachCount2_Buy.Properties.Appearance.Options.UseFont = true;
            this.txt_ReachCount2_Buy.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txt_ReachCount2_Buy.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txt_ReachCount2_Buy.Properties.Mask.EditMask = "D";
            this.txt_ReachCount2_Buy.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
            this.txt_ReachCount2_Buy.Properties.NullText = "0";
            this.txt_ReachCount2_Buy.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.txt_ReachCount2_Buy.Size = new System.Drawing.Size(51, 24);
            this.txt_ReachCount2_Buy.TabIndex = 31;
            // 
            // txt_ReachCount1_Buy
            // 
            this.txt_ReachCount1_Buy.Enabled = false;
            this.txt_ReachCount1_Buy.Location = new System.Drawing.Point(157, 20);
            this.txt_ReachCount1_Buy.Name = "txt_ReachCount1_Buy";
            this.txt_ReachCount1_Buy.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txt_ReachCount1_Buy.Properties.Appearance.Options.UseFont = true;
            this.txt_ReachCount1_Buy.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txt_ReachCount1_Buy.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txt_ReachCount1_Buy.Properties.Mask.EditMask = "d";
            this.txt_ReachCount1_Buy.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
            this.txt_ReachCount1_Buy.Properties.NullText = "0";
            this.txt_ReachCount1_Buy.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.txt_ReachCount1_Buy.Size = new System.Drawing.Size(51, 24);
            this.txt_ReachCount1_Buy.TabIndex = 18;
            // 
            // cbBE_GiftCompound_Buy
            // 
            this.cbBE_GiftCompound_Buy.EditValue = "组合叠加";
            this.cbBE_GiftCompound_Buy.Enabled = false;
            this.cbBE_GiftCompound_Buy.Location = new System.Drawing.Point(256, 23);
            this.cbBE_GiftCompound_Buy.Name = "cbBE_GiftCompound_Buy";
            this.cbBE_GiftCompound_Buy.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.DropDown)});
            this.cbBE_GiftCompound_Buy.Properties.Items.AddRange(new object[] {
            "组合叠加",
            "最大组合"});
            this.cbBE_GiftCompound_Buy.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cbBE_GiftCompound_Buy.Size = new System.Drawing.Size(70, 20);
            this.cbBE_GiftCompound_Buy.TabIndex = 30;
            // 
            // radioGroup_Buy
            // 
            this.radioGroup_Buy.EditValue = ((short)(0));
            this.radioGroup_Buy.Location = new System.Drawing.Point(3, -8);
            this.radioGroup_Buy.Name = "radioGroup_Buy";
            this.radioGroup_Buy.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.radioGroup_Buy.Properties.Appearance.Options.UseBackColor = true;
            this.radioGroup_Buy.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.radioGroup_Buy.Properties.Items.AddRange(new DevExpress.XtraEditors.Controls.RadioGroupItem[] {
            new DevExpress.XtraEditors.Controls.RadioGroupItem(((short)(0)), "购买\"买\"商品列表中所有商品赠送"),
            new DevExpress.XtraEditors.Controls.RadioGroupItem(((short)(1)), "购买\"买\"商品列表中任意               种商品"),
            new DevExpress.XtraEditors.Controls.RadioGroupItem(((short)(2)), "购买商品总数量满足              赠送")});
            this.radioGroup_Buy.Size = new System.Drawing.Size(383, 82);
            this.radioGroup_Buy.TabIndex = 27;
            this.radioGroup_Buy.SelectedIndexChanged += new System.EventHandler(this.radioGroup_Buy_SelectedIndexChanged);
            // 
            // Panel_WMD
            // 
            this.Panel_WMD.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.Panel_WMD.Controls.Add(this.txt_GiftMuch);
            this.Panel_WMD.Controls.Add(this.checkEdit_GiftAny);
            this.Panel_WMD.Location = new System.Drawing.Point(423, 462);
            this.Panel_WMD.Name = "Panel_WMD";
            this.Panel_WMD.Size = new System.Drawing.Size(437, 28);
            this.Panel_WMD.TabIndex = 31;
            // 
            // txt_GiftMuch
            // 
            this.txt_GiftMuch.EditValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.txt_GiftMuch.Enabled = false;
            this.txt_GiftMuch.Location = new System.Drawing.Point(107, 5);
            this.txt_GiftMuch.Name = "txt_GiftMuch";
            this.txt_GiftMuch.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.txt_GiftMuch.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txt_GiftMuch.Properties.IsFloatValue = false;
            this.txt_GiftMuch.Properties.Mask.EditMask = "d";
            this.txt_GiftMuch.Properties.MaxValue = new decimal(new int[] {
            1410065407,
            2,
            0,
            0});
            this.txt_GiftMuch.Size = new System.Drawing.Size(52, 20);
            this.txt_GiftMuch.TabIndex = 32;
            // 
            // checkEdit_GiftAny
            // 
            this.checkEdit_GiftAny.Location = new System.Drawing.Point(6, 5);
            this.checkEdit_GiftAny.Name = "checkEdit_GiftAny";
            this.checkEdit_GiftAny.Properties.Caption = "可选赠送任意                种赠品（仅适用于微门店）";
            this.checkEdit_GiftAny.Size = new System.Drawing.Size(297, 19);
            this.checkEdit_GiftAny.TabIndex = 31;
            this.checkEdit_GiftAny.Tag = "";
            this.checkEdit_GiftAny.CheckedChanged += new System.EventHandler(this.checkEdit_GiftAny_CheckedChanged);
            // 
            // Panel_Points
            // 
            this.Panel_Points.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.Panel_Points.Controls.Add(this.cbBE_PointType);
            this.Panel_Points.Controls.Add(this.lblPoints);
            this.Panel_Points.Controls.Add(this.txtPoints);
            this.Panel_Points.Location = new System.Drawing.Point(12, 483);
            this.Panel_Points.Name = "Panel_Points";
            this.Panel_Points.Size = new System.Drawing.Size(391, 25);
            this.Panel_Points.TabIndex = 32;
            this.Panel_Points.Visible = false;
            // 
            // cbBE_PointType
            // 
            this.cbBE_PointType.Location = new System.Drawing.Point(157, 2);
            this.cbBE_PointType.Name = "cbBE_PointType";
            this.cbBE_PointType.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbBE_PointType.Properties.Items.AddRange(new object[] {
            "倍数",
            "积分"});
            this.cbBE_PointType.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cbBE_PointType.Size = new System.Drawing.Size(57, 20);
            this.cbBE_PointType.TabIndex = 34;
            this.cbBE_PointType.Visible = false;
            // 
            // lblPoints
            // 
            this.lblPoints.Location = new System.Drawing.Point(11, 4);
            this.lblPoints.Name = "lblPoints";
            this.lblPoints.Size = new System.Drawing.Size(144, 14);
            this.lblPoints.TabIndex = 33;
            this.lblPoints.Text = "促销活动消费金额赠送积分";
            this.lblPoints.Visible = false;
            // 
            // txtPoints
            // 
            this.txtPoints.EditValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.txtPoints.Location = new System.Drawing.Point(217, 2);
            this.txtPoints.Name = "txtPoints";
            this.txtPoints.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.txtPoints.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtPoints.Properties.IsFloatValue = false;
            this.txtPoints.Properties.Mask.EditMask = "d";
            this.txtPoints.Properties.MaxValue = new decimal(new int[] {
            1410065407,
            2,
            0,
            0});
            this.txtPoints.Size = new System.Drawing.Size(92, 20);
            this.txtPoints.TabIndex = 32;
            this.txtPoints.Visible = false;
            // 
            // frm_BuyGift
            // 
            this.AcceptButton = this.simpleButton_Confirm;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1069, 527);
            this.Controls.Add(this.Panel_Buy);
            this.Controls.Add(this.Group_Buy);
            this.Controls.Add(this.Panel_Points);
            this.Controls.Add(this.Group_Reach);
            this.Controls.Add(this.Panel_Reach);
            this.Controls.Add(this.Group_Give);
            this.Controls.Add(this.Group_Full);
            this.Controls.Add(this.Panel_MutilOption);
            this.Controls.Add(this.Panel_WMD);
            this.Controls.Add(this.simpleButton_Confirm);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frm_BuyGift";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "买就送赠品";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frm_BuyGift_FormClosing);
            this.Load += new System.EventHandler(this.frm_BuyGift_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frm_BuyGift_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.Group_Buy)).EndInit();
            this.Group_Buy.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridControlBuy)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewBuy)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Group_Give)).EndInit();
            this.Group_Give.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridControlGift)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewGift)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Group_Reach)).EndInit();
            this.Group_Reach.ResumeLayout(false);
            this.Group_Reach.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridCtrlReach)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewReach)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radioGroup_Reach1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEdit_NotAdapt_Reach.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txt_ReachAmount.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Group_Full)).EndInit();
            this.Group_Full.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.cbBE_GiftCompound_Full.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txt_ReachCount2_Full.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txt_ReachCount1_Full.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txt_AdditionCount_Full.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEdit_GiftDouble_Full.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEdit_GiftAddition_Full.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radioGroup_Full.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Panel_MutilOption)).EndInit();
            this.Panel_MutilOption.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.checkEdit_GiftAddition_Buy.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEdit_GiftPackage.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEdit_GiftDouble_Buy.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txt_AdditionCount_Buy.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Panel_Reach)).EndInit();
            this.Panel_Reach.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.checkEdit_GiftDouble_Reach.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Panel_Buy)).EndInit();
            this.Panel_Buy.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.txt_ReachCount2_Buy.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txt_ReachCount1_Buy.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbBE_GiftCompound_Buy.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radioGroup_Buy.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Panel_WMD)).EndInit();
            this.Panel_WMD.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.txt_GiftMuch.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEdit_GiftAny.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Panel_Points)).EndInit();
            this.Panel_Points.ResumeLayout(false);
            this.Panel_Points.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbBE_PointType.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtPoints.Properties)).EndInit();
            this.ResumeLayout(false);

        }

        private DevExpress.XtraEditors.GroupControl Group_Buy;
        private DevExpress.XtraEditors.SimpleButton simpleButton2_DeleteRow;
        private DevExpress.XtraEditors.SimpleButton btnAddRow;
        private DevExpress.XtraGrid.GridControl gridControlBuy;
        private DevExpress.XtraGrid.Views.Grid.GridView gridViewBuy;
        private DevExpress.XtraEditors.GroupControl Group_Give;
        private DevExpress.XtraGrid.GridControl gridControlGift;
        private DevExpress.XtraGrid.Views.Grid.GridView gridViewGift;
        private DevExpress.XtraEditors.SimpleButton simpleButton_DeleteRow;
        private DevExpress.XtraEditors.SimpleButton simpleButton_AddRow;
        private DevExpress.XtraEditors.SimpleButton simpleButton_Confirm;
        private DevExpress.XtraEditors.GroupControl Group_Reach;
        private DevExpress.XtraEditors.TextEdit txt_ReachAmount;
        private System.Windows.Forms.Label label1;
        private DevExpress.XtraEditors.GroupControl Group_Full;
        private DevExpress.XtraEditors.RadioGroup radioGroup_Full;
        private DevExpress.XtraEditors.TextEdit txt_ReachCount1_Full;
        private DevExpress.XtraEditors.TextEdit txt_ReachCount2_Full;
        private DevExpress.XtraEditors.TextEdit txt_AdditionCount_Full;
        private DevExpress.XtraEditors.CheckEdit checkEdit_GiftDouble_Full;
        private DevExpress.XtraEditors.CheckEdit checkEdit_GiftAddition_Full;
        private DevExpress.XtraEditors.ComboBoxEdit cbBE_GiftCompound_Full;
        private System.Windows.Forms.Label label2;
        private DevExpress.XtraEditors.PanelControl Panel_MutilOption;
        private DevExpress.XtraEditors.CheckEdit checkEdit_GiftPackage;
        private DevExpress.XtraEditors.CheckEdit checkEdit_GiftDouble_Buy;
        private DevExpress.XtraEditors.PanelControl Panel_Buy;
        private DevExpress.XtraEditors.PanelControl Panel_Reach;
        private DevExpress.XtraEditors.CheckEdit checkEdit_NotAdapt_Reach;
        private DevExpress.XtraEditors.RadioGroup radioGroup_Reach1;
        private DevExpress.XtraEditors.RadioGroup radioGroup_Buy;
        private DevExpress.XtraEditors.ComboBoxEdit cbBE_GiftCompound_Buy;
        private DevExpress.XtraEditors.PanelControl Panel_WMD;
        private DevExpress.XtraEditors.SpinEdit txt_GiftMuch;
        private DevExpress.XtraEditors.CheckEdit checkEdit_GiftAny;
        private DevExpress.XtraEditors.CheckEdit checkEdit_GiftAddition_Buy;
        private DevExpress.XtraEditors.TextEdit txt_ReachCount1_Buy;
        private DevExpress.XtraEditors.TextEdit txt_AdditionCount_Buy;
        private DevExpress.XtraEditors.TextEdit txt_ReachCount2_Buy;
        private DevExpress.XtraGrid.GridControl gridCtrlReach;
        private DevExpress.XtraGrid.Views.Grid.GridView gridViewReach;
        private DevExpress.XtraEditors.SimpleButton btnDelRow_Reach;
        private DevExpress.XtraEditors.SimpleButton btnAddRow_Reach;
        private DevExpress.XtraEditors.CheckEdit checkEdit_GiftDouble_Reach;
        private DevExpress.XtraEditors.PanelControl Panel_Points;
        private DevExpress.XtraEditors.ComboBoxEdit cbBE_PointType;
        private DevExpress.XtraEditors.LabelControl lblPoints;
        private DevExpress.XtraEditors.SpinEdit txtPoints;
    }
}
