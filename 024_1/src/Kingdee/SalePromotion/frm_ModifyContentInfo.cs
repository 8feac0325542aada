/*
 * A dialog that refreshes order gift information after a promotion activity has been edited, using
 * the owning activity form's edited activity (ThisActivity) and pre-edit activity (OldActivity).
 * Confirming with the first option cancels and re-adds gifts for the edited activity over its
 * whole period. Confirming with the second option splits the period at a chosen time: the old
 * activity is saved ending there and a copy of the edited activity is saved starting there. Gifts
 * are cancelled and re-added around those saves. The caller reads Result after the dialog closes.
 */
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraSplashScreen;
using Kingdee.Store.PromotionBussiness.DAL;
using Kingdee.Store.PromotionBussiness.Model;
using Kingdee.Store.SalePromotion;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Kingdee.Store.PromotionBussiness
{
	public class frm_ModifyContentInfo : XtraForm
	{
		/// <summary>
		/// Supplies ThisActivity, OldActivity and the ActivityType used for every log entry.
		/// </summary>
		private frm_Activity _owner;

		/// <summary>
		/// Stays false when validation returns early or an exception is caught; only the completed
		/// confirm path sets it.
		/// </summary>
		private bool _result;

		private IContainer components = null;

		private Label label1;

		private Label label2;

		private SimpleButton simpleButton1;

		private System.Windows.Forms.RadioButton radioButton1;

		private System.Windows.Forms.RadioButton radioButton2;

		private Label label3;

		private PictureEdit pictureEdit1;

		private DateEdit dateEdit1;

		public bool Result
		{
			get
			{
				return this._result;
			}
		}

		public frm_ModifyContentInfo(frm_Activity owner)
		{
			this.InitializeComponent();
			this.radioButton1.Select();
			((RepositoryItemTextEdit)this.dateEdit1.Properties).Mask.EditMask = "yyyy-MM-dd HH:mm:ss";
			((RepositoryItemTextEdit)this.dateEdit1.Properties).Mask.UseMaskAsDisplayFormat = true;
			this._owner = owner;
		}

		/// <summary>
		/// Gifts are cancelled before each save and re-added after it, so the gift refresh follows
		/// the saved activity data; a wait form covers the server calls.
		/// </summary>
		private void simpleButton1_Click(object sender, EventArgs e)
		{
			string message = string.Empty;
			try
			{
				if (this.radioButton1.Checked)
				{
					SplashScreenManager.ShowForm(this, typeof(frm_Waiter), true, true, false);
					SplashScreenManager.Default.SetWaitFormCaption("正在保存方案,请稍候...");
					message = PromotionServerHelper.CancelGift(this._owner.ThisActivity, this);
					ActivityDal.Save(this._owner.ThisActivity);
					VBServiceHelper.WriteLog(this._owner.ActivityType, string.Concat(new object[] { "对促销活动[名称：", this._owner.ThisActivity.FActivityName, ";编号：", this._owner.ThisActivity.FActivityID, "]执行操作[修改]成功！" }), "", "");
					message = PromotionServerHelper.AddGiftForWebShop(this._owner.ThisActivity, this);
					if (((message != null) && (message != "")))
					{
						VBServiceHelper.WriteLog(this._owner.ActivityType, string.Concat(new object[] { "对促销活动[名称:", this._owner.ThisActivity.FActivityName, ";编号:", this._owner.ThisActivity.FActivityID, "]执行操作[修改]时,", message }), "", "");
					}
					SplashScreenManager.CloseForm(false, 0, this);
				}
				else
				{
					// A blank editor stops the split path before any server call, so nothing is
					// cancelled or saved.
					if (((this.dateEdit1.EditValue == null) || (this.dateEdit1.EditValue.ToString().Length == 0)))
					{
						XtraMessageBox.Show("刷新赠品时间不能为空！", "海川提示", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
						return;
					}
					DateTime refreshTime = Convert.ToDateTime(this.dateEdit1.EditValue);
					DateTime? oldEndTime = this._owner.OldActivity.FEndTime;
					// The time must lie within OldActivity's start and end; a null end removes the
					// upper bound, and a null start makes the lifted comparison false, removing
					// the lower bound. Example: old period 1 to 31 January with 5 February chosen
					// is rejected.
					if (((oldEndTime.HasValue ? (refreshTime > oldEndTime.GetValueOrDefault()) : false) || (Convert.ToDateTime(this.dateEdit1.EditValue) < this._owner.OldActivity.FStartTime)))
					{
						XtraMessageBox.Show("刷新时间点只能在活动的开始时间和结束时间段之间", "海川提示！", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
						return;
					}
					SplashScreenManager.ShowForm(this, typeof(frm_Waiter), true, true, false);
					SplashScreenManager.Default.SetWaitFormCaption("正在保存方案,请稍候...");
					// Gifts are cancelled on the old activity's terms, because both halves of the
					// split re-add their own gifts afterwards.
					message = PromotionServerHelper.CancelGift(this._owner.OldActivity, this);
					if ((message != null && (message != "")))
					{
						VBServiceHelper.WriteLog(this._owner.ActivityType, string.Concat(new object[] { "对促销活动[名称:", this._owner.OldActivity.FActivityName, ";编号:", this._owner.OldActivity.FActivityID, "]执行操作[修改]时,", message }), "", "");
					}
					// First half: a clone of the old activity, keeping its FActivityID, with its
					// end moved to the refresh time.
					ActivityModel activity = this._owner.OldActivity.Clone();
					activity.FEndTime = new DateTime?(Convert.ToDateTime(this.dateEdit1.EditValue));
					ActivityDal.Save(activity);
					VBServiceHelper.WriteLog(this._owner.ActivityType, string.Concat(new object[] { "对促销活动[名称：", activity.FActivityName, ";编号：", activity.FActivityID, "]执行操作[修改]时，拆分的第一个活动[名称：", activity.FActivityName, ";编号：", activity.FActivityID, "保存成功！" }), "", "");
					message = PromotionServerHelper.AddGiftForWebShop(activity, this);
					if ((message != null && (message != "")))
					{
						VBServiceHelper.WriteLog(this._owner.ActivityType, string.Concat(new object[] { "对促销活动[名称:", activity.FActivityName, ";编号:", activity.FActivityID, "]执行操作[修改]时,", message }), "", "");
					}
					// Second half: a clone of the edited activity that starts at the refresh time.
					// Its activity ID is zeroed and its promotion IDs are replaced with -1, -2, -3
					// and so on in list order, so it carries none of the edited activity's IDs.
					ActivityModel thisActivity = this._owner.ThisActivity.Clone();
					thisActivity.FStartTime = new DateTime?(Convert.ToDateTime(this.dateEdit1.EditValue));
					thisActivity.FActivityID = 0;
					int tempId = 1;
					foreach (PromotionModel model in thisActivity.Promotions)
					{
						model.FPromotionID = -tempId;
						tempId++;
					}
					ActivityDal.Save(thisActivity);
					VBServiceHelper.WriteLog(this._owner.ActivityType, "对促销活动[名称：" + this._owner.ThisActivity.FActivityName + ";编号：" + this._owner.ThisActivity.FActivityID.ToString() + "]执行操作[修改]时，拆分的第二个活动[名称：" + thisActivity.FActivityName + ";编号：" + thisActivity.FActivityID.ToString() + "保存成功！", "", "");
					message = PromotionServerHelper.AddGiftForWebShop(thisActivity, this);
					if ((message != null && (message != "")))
					{
						VBServiceHelper.WriteLog(this._owner.ActivityType, string.Concat(new object[] { "对促销活动[名称:", thisActivity.FActivityName, ";编号:", thisActivity.FActivityID, "]执行操作[修改]时,", message }), "", "");
					}
					SplashScreenManager.CloseForm(false, 0, this);
				}
				// Reached only after every save and gift call in the chosen branch has returned.
				this._result = true;
				base.Close();
			}
			catch (NetControlException exception)
			{
				// The wait form is closed in both handlers so the dialog stays usable for another
				// attempt.
				SplashScreenManager.CloseForm(false, 0, this);
				XtraMessageBox.Show(exception.Message, "海川提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
			catch (Exception exception)
			{
				SplashScreenManager.CloseForm(false, 0, this);
				XtraMessageBox.Show(exception.Message, "海川提示", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		/// <summary>
		/// The two handlers clear each other's button and enable the date editor only for the split
		/// option.
		/// </summary>
		public void radioButton1_CheckedChanged(object sender, EventArgs e)
		{
			if (this.radioButton1.Checked)
			{
				this.radioButton2.Checked = false;
				this.dateEdit1.Enabled = false;
			}
		}

		private void radioButton2_CheckedChanged(object sender, EventArgs e)
		{
			if (this.radioButton2.Checked)
			{
				this.radioButton1.Checked = false;
				this.dateEdit1.Enabled = true;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout; the confirm Click handler and both CheckedChanged handlers are attached
		/// here.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(frm_ModifyContentInfo));
			this.label1 = new Label();
			this.label2 = new Label();
			this.simpleButton1 = new SimpleButton();
			this.radioButton1 = new System.Windows.Forms.RadioButton();
			this.radioButton2 = new System.Windows.Forms.RadioButton();
			this.label3 = new Label();
			this.pictureEdit1 = new PictureEdit();
			this.dateEdit1 = new DateEdit();
			((ISupportInitialize)this.pictureEdit1.Properties).BeginInit();
			((ISupportInitialize)this.dateEdit1.Properties.CalendarTimeProperties).BeginInit();
			((ISupportInitialize)this.dateEdit1.Properties).BeginInit();
			base.SuspendLayout();
			this.label1.AutoSize = true;
			this.label1.Location = new Point(12, 19);
			this.label1.Name = "label1";
			this.label1.Size = new Size(487, 14);
			this.label1.TabIndex = 0;
			this.label1.Text = "修改的活动已在进行中或已结束，确认后系统会刷新订单赠品信息，请设置生效的时间段：";
			this.label2.AutoSize = true;
			this.label2.Location = new Point(51, 121);
			this.label2.Name = "label2";
			this.label2.Size = new Size(355, 14);
			this.label2.TabIndex = 9;
			this.label2.Text = "已配货订单不会刷新赠品，如果要刷新请将订单转至待配货页面！";
			this.simpleButton1.Location = new Point(203, 152);
			this.simpleButton1.Name = "simpleButton1";
			this.simpleButton1.Size = new Size(110, 23);
			this.simpleButton1.TabIndex = 10;
			this.simpleButton1.Text = "确认";
			this.simpleButton1.Click += new EventHandler(this.simpleButton1_Click);
			this.radioButton1.AutoSize = true;
			this.radioButton1.Location = new Point(28, 52);
			this.radioButton1.Name = "radioButton1";
			this.radioButton1.Size = new Size(217, 18);
			this.radioButton1.TabIndex = 11;
			this.radioButton1.TabStop = true;
			this.radioButton1.Text = "刷新活动整个时间段的订单赠品信息";
			this.radioButton1.UseVisualStyleBackColor = true;
			this.radioButton1.CheckedChanged += new EventHandler(this.radioButton1_CheckedChanged);
			this.radioButton2.AutoSize = true;
			this.radioButton2.Location = new Point(28, 84);
			this.radioButton2.Name = "radioButton2";
			this.radioButton2.Size = new Size(49, 18);
			this.radioButton2.TabIndex = 12;
			this.radioButton2.TabStop = true;
			this.radioButton2.Text = "刷新";
			this.radioButton2.UseVisualStyleBackColor = true;
			this.radioButton2.CheckedChanged += new EventHandler(this.radioButton2_CheckedChanged);
			this.label3.AutoSize = true;
			this.label3.Location = new Point(243, 86);
			this.label3.Name = "label3";
			this.label3.Size = new Size(115, 14);
			this.label3.TabIndex = 13;
			this.label3.Text = "之后的订单赠品信息";
			this.pictureEdit1.EditValue = resources.GetObject("pictureEdit1.EditValue");
			this.pictureEdit1.Location = new Point(15, 108);
			this.pictureEdit1.Name = "pictureEdit1";
			this.pictureEdit1.Properties.Appearance.BackColor = Color.Transparent;
			this.pictureEdit1.Properties.Appearance.Options.UseBackColor = true;
			this.pictureEdit1.Properties.BorderStyle = BorderStyles.NoBorder;
			this.pictureEdit1.Size = new Size(35, 41);
			this.pictureEdit1.TabIndex = 14;
			this.dateEdit1.EditValue = null;
			this.dateEdit1.Location = new Point(73, 83);
			this.dateEdit1.Name = "dateEdit1";
			this.dateEdit1.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
			this.dateEdit1.Properties.CalendarTimeProperties.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
			this.dateEdit1.Properties.CalendarTimeProperties.CloseUpKey = new KeyShortcut(Keys.F4);
			this.dateEdit1.Properties.CalendarTimeProperties.PopupBorderStyle = PopupBorderStyles.Default;
			this.dateEdit1.Size = new Size(172, 20);
			this.dateEdit1.TabIndex = 15;
			base.AutoScaleDimensions = new SizeF(7f, 14f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.ClientSize = new Size(549, 181);
			base.Controls.Add(this.dateEdit1);
			base.Controls.Add(this.pictureEdit1);
			base.Controls.Add(this.label3);
			base.Controls.Add(this.radioButton2);
			base.Controls.Add(this.radioButton1);
			base.Controls.Add(this.simpleButton1);
			base.Controls.Add(this.label2);
			base.Controls.Add(this.label1);
			base.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			base.Name = "frm_ModifyContentInfo";
			base.ShowInTaskbar = false;
			base.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "海川提示";
			((ISupportInitialize)this.pictureEdit1.Properties).EndInit();
			((ISupportInitialize)this.dateEdit1.Properties.CalendarTimeProperties).EndInit();
			((ISupportInitialize)this.dateEdit1.Properties).EndInit();
			base.ResumeLayout(false);
			base.PerformLayout();
		}
	}
}
