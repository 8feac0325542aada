/*
 * Shows the priority order of promotion types in an editable grid and saves it. On load the
 * strategy table comes from StrategySetDal, or a five-row default table is built if none comes
 * back. The user changes priorities by typing in a cell, where duplicates are rejected, or with
 * the move buttons, which swap priorities with the nearest neighbour. dtSet is the live table
 * bound to the grid, and dtOld is a snapshot refreshed after every accepted change. Save first
 * checks access, then hands dtSet to StrategySetDal.SaveStrategySet.
 */
using DevExpress.Data;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;
using Kingdee.Store.PromotionBussiness;
using Kingdee.Store.PromotionBussiness.DAL;
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace Kingdee.Store.SalePromotion
{
	public class frm_Setting : XtraForm
	{
		/// <summary>
		/// Live table bound to gridControl1, with columns FTypeID, FType, FPriority and FRemark.
		/// </summary>
		private DataTable dtSet;

		/// <summary>
		/// Copy of dtSet taken at load and after each accepted edit or move; a rejected priority
		/// edit reads its previous value back from here by FTypeID.
		/// </summary>
		private DataTable dtOld;

		private IContainer components = null;

		private DevExpress.XtraGrid.GridControl gridControl1;

		private DevExpress.XtraGrid.Views.Grid.GridView gridView1;

		private BarManager barManager1;

		private Bar bar2;

		private BarLargeButtonItem buttonItem_Save;

		private BarLargeButtonItem buttonItem_Exit;

		private BarDockControl barDockControlTop;

		private BarDockControl barDockControlBottom;

		private BarDockControl barDockControlLeft;

		private BarDockControl barDockControlRight;

		private BarLargeButtonItem buttonItem_MoveUp;

		private BarLargeButtonItem buttonItem_MoveDown;

		private DefaultLookAndFeel defaultLookAndFeel1;

		/// <summary>
		/// The connection string is set before InitializeComponent, so it is in place before the
		/// Load handler queries StrategySetDal.
		/// </summary>
		public frm_Setting(long lType, string propsString)
		{
			SQLConnection.SetConectionStr(propsString);
			SkinManager.EnableFormSkins();
			this.InitializeComponent();
		}

		/// <summary>
		/// Dispatches every toolbar button by its upper-cased Name, so these strings must match the
		/// names set in InitializeComponent; any exception is shown in a message box rather than
		/// thrown.
		/// </summary>
		private void Bar_Click(object sender, ItemClickEventArgs e)
		{
			try
			{
				string text;
				if ((text = e.Item.Name.ToUpper()) != null)
				{
					if (!(text == "BUTTONITEM_SAVE"))
					{
						if (!(text == "BUTTONITEM_MOVEUP"))
						{
							if (!(text == "BUTTONITEM_MOVEDOWN"))
							{
								if (text == "BUTTONITEM_EXIT")
								{
									base.Close();
								}
							}
							else
							{
								this.MoveUpAndDown(this.gridView1.FocusedRowHandle, false);
							}
						}
						else
						{
							this.MoveUpAndDown(this.gridView1.FocusedRowHandle, true);
						}
					}
					else
					{
						try
						{
							// If the access check throws, its message is shown and nothing is
							// saved.
							VBServiceHelper.CheckAccess(Enum_FActivityType.FACTIVITYTYPE_WEB, Enum_Operation.OPERATION_ALLOT);
						}
						catch (Exception ex)
						{
							XtraMessageBox.Show(ex.Message, "系统提示", MessageBoxButtons.OK);
							return;
						}
						// Moves focus one row away from the current row, so any open cell edit is
						// ended before the table is saved.
						if (this.gridView1.IsFirstRow)
						{
							DevExpress.XtraGrid.Views.Grid.GridView view = this.gridView1;
							view.FocusedRowHandle = view.FocusedRowHandle + 1;
						}
						else
						{
							DevExpress.XtraGrid.Views.Grid.GridView view2 = this.gridView1;
							view2.FocusedRowHandle = view2.FocusedRowHandle - 1;
						}
						StrategySetDal.SaveStrategySet(this.dtSet);
						XtraMessageBox.Show("保存成功！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					}
				}
			}
			catch (Exception ex)
			{
				XtraMessageBox.Show(ex.Message, "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		private void frm_Setting_Load(object sender, EventArgs e)
		{
			this.dtSet = StrategySetDal.GetStrategySet();
			// A null or empty result is replaced by default types with priorities 1 to 5 in this
			// order.
			if (this.dtSet == null || this.dtSet.Rows.Count == 0)
			{
				this.dtSet = new DataTable();
				this.dtSet.Columns.Add("FTypeID", typeof(int));
				this.dtSet.Columns.Add("FType", typeof(string));
				this.dtSet.Columns.Add("FPriority", typeof(int));
				this.dtSet.Columns.Add("FRemark", typeof(string));
				DataRow comboRow = this.dtSet.NewRow();
				comboRow["FTypeID"] = 30;
				comboRow["FType"] = "组合促销";
				comboRow["FPriority"] = 1;
				comboRow["FRemark"] = "";
				this.dtSet.Rows.Add(comboRow);
				DataRow giftRow = this.dtSet.NewRow();
				giftRow["FTypeID"] = 11;
				giftRow["FType"] = "赠品促销";
				giftRow["FPriority"] = 2;
				giftRow["FRemark"] = "";
				this.dtSet.Rows.Add(giftRow);
				DataRow discountRow = this.dtSet.NewRow();
				discountRow["FTypeID"] = 12;
				discountRow["FType"] = "折扣促销";
				discountRow["FPriority"] = 3;
				discountRow["FRemark"] = "";
				this.dtSet.Rows.Add(discountRow);
				DataRow salePriceRow = this.dtSet.NewRow();
				salePriceRow["FTypeID"] = 1005350;
				salePriceRow["FType"] = "商品调售价单-促销调售价";
				salePriceRow["FPriority"] = 4;
				salePriceRow["FRemark"] = "";
				this.dtSet.Rows.Add(salePriceRow);
				DataRow vipPriceRow = this.dtSet.NewRow();
				vipPriceRow["FTypeID"] = 1005354;
				vipPriceRow["FType"] = "会员价调价单-促销调会员价";
				vipPriceRow["FPriority"] = 5;
				vipPriceRow["FRemark"] = "";
				this.dtSet.Rows.Add(vipPriceRow);
			}
			this.dtOld = this.dtSet.Copy();
			this.dtSet.Columns["FType"].Caption = "促销类型";
			this.dtSet.Columns["FPriority"].Caption = "优先级";
			this.dtSet.Columns["FRemark"].Caption = "备注";
			this.gridControl1.DataSource = this.dtSet;
			this.gridControl1.ForceInitialize();
			this.gridView1.PopulateColumns(this.dtSet);
			this.gridView1.OptionsView.ShowGroupPanel = false;
			this.gridView1.OptionsView.ShowIndicator = false;
			this.gridView1.Columns["FType"].Width = 150;
			this.gridView1.Columns["FPriority"].Width = 50;
			this.gridView1.Columns["FType"].OptionsColumn.AllowEdit = false;
			// FTypeID stays in the table for the dtOld lookup but is hidden from the grid.
			this.gridView1.Columns["FTypeID"].VisibleIndex = -1;
			this.gridView1.OptionsCustomization.AllowSort = false;
			this.gridView1.OptionsCustomization.AllowColumnMoving = false;
			this.gridView1.OptionsCustomization.AllowFilter = false;
			// The grid is sorted by priority, so a move or edit changes where the row appears;
			// user sorting is turned off so this order holds.
			this.gridView1.Columns["FPriority"].SortOrder = ColumnSortOrder.Ascending;
			RepositoryItemTextEdit repositoryItemTextEdit = new RepositoryItemTextEdit();
			repositoryItemTextEdit.ParseEditValue += new ConvertEditValueEventHandler(this.dtQty_ParseEditValue);
			repositoryItemTextEdit.KeyPress += new KeyPressEventHandler(this.dtText_KeyPress);
			repositoryItemTextEdit.MouseUp += new MouseEventHandler(this.textBox_MouseUp);
			repositoryItemTextEdit.Mask.MaskType = MaskType.Numeric;
			// Whole-number mask; together with dtText_KeyPress blocking '-', a negative priority
			// cannot be typed.
			repositoryItemTextEdit.Mask.EditMask = "N0";
			this.gridView1.Columns["FPriority"].ColumnEdit = repositoryItemTextEdit;
			RepositoryItemTextEdit repositoryItemTextEdit2 = new RepositoryItemTextEdit();
			repositoryItemTextEdit2.KeyPress += new KeyPressEventHandler(this.dtText_KeyPress);
			repositoryItemTextEdit2.MouseUp += new MouseEventHandler(this.textBox_MouseUp);
			this.gridView1.Columns["FRemark"].ColumnEdit = repositoryItemTextEdit2;
		}

		/// <summary>
		/// A cleared priority cell parses to 0 rather than an empty value, so FPriority keeps an
		/// int and the (int) casts in gridView1_CellValueChanged keep working.
		/// </summary>
		private void dtQty_ParseEditValue(object sender, ConvertEditValueEventArgs e)
		{
			TextEdit textEdit = sender as TextEdit;
			object value = e.Value;
			if (textEdit.Text == string.Empty && (textEdit.EditValue == null || textEdit.EditValue.ToString() == ""))
			{
				e.Value = 0;
				return;
			}
			e.Value = value;
		}

		private void dtText_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (e.KeyChar == '-')
			{
				e.Handled = true;
			}
		}

		/// <summary>
		/// Selecting all text on a left click lets a typed value replace the old one.
		/// </summary>
		private void textBox_MouseUp(object sender, MouseEventArgs e)
		{
			TextEdit textEdit = (TextEdit)sender;
			if (e.Button == MouseButtons.Left)
			{
				textEdit.SelectAll();
			}
		}

		/// <summary>
		/// bBigger true moves the row up by taking the next lower priority; false takes the next
		/// higher one. For example, with priorities 1, 2, 3 and row 2 focused, moving up finds 1,
		/// so the focused row gets 1 and the other row gets 2. At either end no neighbour is found
		/// and nothing changes.
		/// </summary>
		private void MoveUpAndDown(int iFocusedRowHandle, bool bBigger)
		{
			DataRow focusedRow = this.gridView1.GetDataRow(iFocusedRowHandle);
			int priority = (int)focusedRow["FPriority"];
			if (!bBigger)
			{
				// The filter string is built from the focused row's int priority.
				DataRow nextRow = this.dtSet.Select(" FPriority >" + priority).AsEnumerable<DataRow>().OrderBy((DataRow dr) => dr["FPriority"]).FirstOrDefault<DataRow>();
				if (nextRow != null)
				{
					focusedRow["FPriority"] = nextRow["FPriority"];
					nextRow["FPriority"] = priority;
				}
			}
			else
			{
				DataRow previousRow = this.dtSet.Select(" FPriority <" + priority).AsEnumerable<DataRow>().OrderBy((DataRow dr) => dr["FPriority"]).LastOrDefault<DataRow>();
				if (previousRow != null)
				{
					focusedRow["FPriority"] = previousRow["FPriority"];
					previousRow["FPriority"] = priority;
				}
			}
			// Commits the swap and refreshes the snapshot so a later rejected edit restores the
			// new values.
			this.dtSet.AcceptChanges();
			this.dtOld = this.dtSet.Copy();
		}

		/// <summary>
		/// A priority edit is checked against every other row. On a match the user is warned and
		/// the row's value is put back from dtOld; otherwise the change is committed and
		/// snapshotted.
		/// </summary>
		private void gridView1_CellValueChanged(object sender, CellValueChangedEventArgs e)
		{
			if (e.Column.Name.ToUpper() == "COLFPRIORITY")
			{
				for (int i = 0; i < this.dtSet.Rows.Count; i++)
				{
					// Row handles 0 to Rows.Count-1 are read through the view, so the comparison
					// covers every row whatever its sorted position.
					if (i != e.RowHandle && (int)this.gridView1.GetDataRow(i)["FPriority"] == (int)e.Value)
					{
						XtraMessageBox.Show("不同促销类型优先级不能相同！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
						DataRow dataRow = this.gridView1.GetDataRow(e.RowHandle);
						object value = this.dtOld.Select("FTypeID=" + dataRow["FTypeID"]).FirstOrDefault<DataRow>()["FPriority"];
						dataRow["FPriority"] = value;
						return;
					}
				}
				this.dtSet.AcceptChanges();
				this.dtOld = this.dtSet.Copy();
				return;
			}
			// Remark edits need no check and are committed straight away.
			if (e.Column.Name.ToUpper() == "COLFREMARK")
			{
				this.dtSet.AcceptChanges();
				this.dtOld = this.dtSet.Copy();
			}
		}

		private void frm_Setting_KeyDown(object sender, KeyEventArgs e)
		{
			// KeyPreview is enabled in InitializeComponent, so F1 reaches the form even while the
			// grid has focus.
			if (e.KeyCode == Keys.F1)
			{
				VBServiceHelper.ShowHELP(Enum_FActivityType.FACTIVITYTYPE_WEB);
			}
		}

		/// <summary>
		/// Disposes the components container, which holds barManager1 and defaultLookAndFeel1.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the layout, sets the button Name values that Bar_Click matches on, and connects
		/// the Load, KeyDown, CellValueChanged and ItemClick handlers.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(frm_Setting));
			this.gridControl1 = new DevExpress.XtraGrid.GridControl();
			this.gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.barManager1 = new BarManager(this.components);
			this.bar2 = new Bar();
			this.buttonItem_Save = new BarLargeButtonItem();
			this.buttonItem_MoveUp = new BarLargeButtonItem();
			this.buttonItem_MoveDown = new BarLargeButtonItem();
			this.buttonItem_Exit = new BarLargeButtonItem();
			this.barDockControlTop = new BarDockControl();
			this.barDockControlBottom = new BarDockControl();
			this.barDockControlLeft = new BarDockControl();
			this.barDockControlRight = new BarDockControl();
			this.defaultLookAndFeel1 = new DefaultLookAndFeel(this.components);
			((ISupportInitialize)this.gridControl1).BeginInit();
			((ISupportInitialize)this.gridView1).BeginInit();
			((ISupportInitialize)this.barManager1).BeginInit();
			base.SuspendLayout();
			this.gridControl1.Dock = DockStyle.Fill;
			this.gridControl1.Location = new System.Drawing.Point(0, 44);
			this.gridControl1.MainView = this.gridView1;
			this.gridControl1.Name = "gridControl1";
			this.gridControl1.Size = new System.Drawing.Size(471, 388);
			this.gridControl1.TabIndex = 0;
			this.gridControl1.ViewCollection.AddRange(new BaseView[]
			{
				this.gridView1
			});
			this.gridView1.GridControl = this.gridControl1;
			this.gridView1.Name = "gridView1";
			this.gridView1.CellValueChanged += new CellValueChangedEventHandler(this.gridView1_CellValueChanged);
			this.barManager1.Bars.AddRange(new Bar[]
			{
				this.bar2
			});
			this.barManager1.DockControls.Add(this.barDockControlTop);
			this.barManager1.DockControls.Add(this.barDockControlBottom);
			this.barManager1.DockControls.Add(this.barDockControlLeft);
			this.barManager1.DockControls.Add(this.barDockControlRight);
			this.barManager1.Form = this;
			this.barManager1.Items.AddRange(new BarItem[]
			{
				this.buttonItem_Save,
				this.buttonItem_Exit,
				this.buttonItem_MoveUp,
				this.buttonItem_MoveDown
			});
			this.barManager1.MainMenu = this.bar2;
			this.barManager1.MaxItemId = 5;
			this.bar2.BarName = "Main menu";
			this.bar2.DockCol = 0;
			this.bar2.DockRow = 0;
			this.bar2.DockStyle = BarDockStyle.Top;
			this.bar2.LinksPersistInfo.AddRange(new LinkPersistInfo[]
			{
				new LinkPersistInfo(BarLinkUserDefines.PaintStyle, this.buttonItem_Save, BarItemPaintStyle.CaptionGlyph),
				new LinkPersistInfo(BarLinkUserDefines.PaintStyle, this.buttonItem_MoveUp, BarItemPaintStyle.CaptionGlyph),
				new LinkPersistInfo(BarLinkUserDefines.PaintStyle, this.buttonItem_MoveDown, BarItemPaintStyle.CaptionGlyph),
				new LinkPersistInfo(BarLinkUserDefines.PaintStyle, this.buttonItem_Exit, BarItemPaintStyle.CaptionGlyph)
			});
			this.bar2.OptionsBar.AllowQuickCustomization = false;
			this.bar2.OptionsBar.DrawDragBorder = false;
			this.bar2.OptionsBar.MultiLine = true;
			this.bar2.OptionsBar.UseWholeRow = true;
			this.bar2.Text = "Main menu";
			this.buttonItem_Save.Caption = "保存";
			this.buttonItem_Save.Glyph = (System.Drawing.Image)resources.GetObject("buttonItem_Save.Glyph");
			this.buttonItem_Save.Id = 0;
			this.buttonItem_Save.Name = "buttonItem_Save";
			SuperToolTip superToolTip = new SuperToolTip();
			ToolTipTitleItem toolTipTitleItem = new ToolTipTitleItem();
			toolTipTitleItem.Text = "保存";
			superToolTip.Items.Add(toolTipTitleItem);
			this.buttonItem_Save.SuperTip = superToolTip;
			this.buttonItem_Save.ItemClick += new ItemClickEventHandler(this.Bar_Click);
			this.buttonItem_MoveUp.Caption = "上移";
			this.buttonItem_MoveUp.Glyph = (System.Drawing.Image)resources.GetObject("buttonItem_MoveUp.Glyph");
			this.buttonItem_MoveUp.Id = 2;
			this.buttonItem_MoveUp.Name = "buttonItem_MoveUp";
			SuperToolTip superToolTip2 = new SuperToolTip();
			ToolTipTitleItem toolTipTitleItem2 = new ToolTipTitleItem();
			toolTipTitleItem2.Text = "上移";
			superToolTip2.Items.Add(toolTipTitleItem2);
			this.buttonItem_MoveUp.SuperTip = superToolTip2;
			this.buttonItem_MoveUp.ItemClick += new ItemClickEventHandler(this.Bar_Click);
			this.buttonItem_MoveDown.Caption = "下移";
			this.buttonItem_MoveDown.Glyph = (System.Drawing.Image)resources.GetObject("buttonItem_MoveDown.Glyph");
			this.buttonItem_MoveDown.Id = 4;
			this.buttonItem_MoveDown.Name = "buttonItem_MoveDown";
			SuperToolTip superToolTip3 = new SuperToolTip();
			ToolTipTitleItem toolTipTitleItem3 = new ToolTipTitleItem();
			toolTipTitleItem3.Text = "下移";
			superToolTip3.Items.Add(toolTipTitleItem3);
			this.buttonItem_MoveDown.SuperTip = superToolTip3;
			this.buttonItem_MoveDown.ItemClick += new ItemClickEventHandler(this.Bar_Click);
			this.buttonItem_Exit.Caption = "退出";
			this.buttonItem_Exit.Glyph = (System.Drawing.Image)resources.GetObject("buttonItem_Exit.Glyph");
			this.buttonItem_Exit.Id = 1;
			this.buttonItem_Exit.Name = "buttonItem_Exit";
			SuperToolTip superToolTip4 = new SuperToolTip();
			ToolTipTitleItem toolTipTitleItem4 = new ToolTipTitleItem();
			toolTipTitleItem4.Text = "退出";
			superToolTip4.Items.Add(toolTipTitleItem4);
			this.buttonItem_Exit.SuperTip = superToolTip4;
			this.buttonItem_Exit.ItemClick += new ItemClickEventHandler(this.Bar_Click);
			this.barDockControlTop.CausesValidation = false;
			this.barDockControlTop.Dock = DockStyle.Top;
			this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
			this.barDockControlTop.Size = new System.Drawing.Size(471, 44);
			this.barDockControlBottom.CausesValidation = false;
			this.barDockControlBottom.Dock = DockStyle.Bottom;
			this.barDockControlBottom.Location = new System.Drawing.Point(0, 432);
			this.barDockControlBottom.Size = new System.Drawing.Size(471, 0);
			this.barDockControlLeft.CausesValidation = false;
			this.barDockControlLeft.Dock = DockStyle.Left;
			this.barDockControlLeft.Location = new System.Drawing.Point(0, 44);
			this.barDockControlLeft.Size = new System.Drawing.Size(0, 388);
			this.barDockControlRight.CausesValidation = false;
			this.barDockControlRight.Dock = DockStyle.Right;
			this.barDockControlRight.Location = new System.Drawing.Point(471, 44);
			this.barDockControlRight.Size = new System.Drawing.Size(0, 388);
			this.defaultLookAndFeel1.LookAndFeel.SkinName = "Office 2010 Blue";
			base.AutoScaleDimensions = new System.Drawing.SizeF(7f, 14f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.ClientSize = new System.Drawing.Size(471, 432);
			base.Controls.Add(this.gridControl1);
			base.Controls.Add(this.barDockControlLeft);
			base.Controls.Add(this.barDockControlRight);
			base.Controls.Add(this.barDockControlBottom);
			base.Controls.Add(this.barDockControlTop);
			base.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
			base.KeyPreview = true;
			base.Name = "frm_Setting";
			base.ShowInTaskbar = false;
			base.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "促销策略设置";
			base.Load += new EventHandler(this.frm_Setting_Load);
			base.KeyDown += new KeyEventHandler(this.frm_Setting_KeyDown);
			((ISupportInitialize)this.gridControl1).EndInit();
			((ISupportInitialize)this.gridView1).EndInit();
			((ISupportInitialize)this.barManager1).EndInit();
			base.ResumeLayout(false);
		}
	}
}
