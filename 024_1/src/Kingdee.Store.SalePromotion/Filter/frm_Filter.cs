/*
 * Builds an activity filter dialog in code. The constructor seeds each control from the filter
 * passed in; when no filter is given, it uses one that shows only in-progress activities. It then
 * stacks labelled rows with AddLine. On OK, the controls are read back into a new filter model,
 * which is handed to the owning main form together with the picked goods IDs, and the dialog
 * closes with OK. Cancel just closes the dialog. The two goods pickers fill private ID lists and
 * show the picked names, and an empty list is shown as (全部).
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Kingdee.Store.PromotionBussiness;
using Kingdee.Store.PromotionBussiness.Model;
using Kingdee.Store.VBService;

namespace Kingdee.Store.SalePromotion
{
    /// <summary>
    /// 促销活动过滤：活动状态、名称、开始/结束时间范围、购买商品、赠送商品
    /// </summary>
    public class frm_Filter : XtraForm
    {
        private readonly frm_MainApp _owner;
        private readonly CheckEdit chkBefore = new CheckEdit();
        private readonly CheckEdit chkIn = new CheckEdit();
        private readonly CheckEdit chkDone = new CheckEdit();
        private readonly CheckEdit chkAdvanceStop = new CheckEdit();
        private readonly TextEdit txtName = new TextEdit();
        private readonly DateEdit dateStartBeg = new DateEdit();
        private readonly DateEdit dateStartEnd = new DateEdit();
        private readonly DateEdit dateEndBeg = new DateEdit();
        private readonly DateEdit dateEndEnd = new DateEdit();
        private readonly LabelControl lblBuys = new LabelControl();
        private readonly LabelControl lblGifts = new LabelControl();
        /// <summary>
        /// Item IDs picked for bought goods and gift goods; each pick replaces the list's contents.
        /// </summary>
        private readonly List<int> _buyids = new List<int>();
        private readonly List<int> _giftids = new List<int>();
        /// <summary>
        /// Layout cursor: the y of the next row, advanced 32 pixels per AddLine and finally used as
        /// the client height.
        /// </summary>
        private int _top = 12;

        public frm_Filter(DataSet ds, frm_MainApp owner, ActivityFilterModel filter)
        {
            _owner = owner;
            Text = "过滤";
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;

            //没有过滤条件时只显示进行中的活动
            if (filter == null)
            {
                filter = new ActivityFilterModel { bIn = true };
            }
            // The index spaces the checkboxes 90 pixels apart within the row; for example, index 3
            // gets offset 270, and AddLine adds 96 to place it at x 366.
            AddLine("活动状态", Check(chkBefore, "未开始", filter.bBefore, 0), Check(chkIn, "进行中", filter.bIn, 1),
                Check(chkDone, "已结束", filter.bDone, 2), Check(chkAdvanceStop, "提前结束", filter.bAdvanceStop, 3));
            txtName.Text = filter.sActivityName;
            txtName.Size = new Size(300, 22);
            AddLine("活动名称", txtName);
            AddLine("开始时间", Date(dateStartBeg, filter.dStartBeg, 0), Date(dateStartEnd, filter.dStartEnd, 1));
            AddLine("结束时间", Date(dateEndBeg, filter.dEndBeg, 0), Date(dateEndEnd, filter.dEndEnd, 1));
            // Goods picks are not taken from the filter passed in, so both pickers start empty and
            // show (全部).
            AddLine("购买商品", Button("选择...", (s, e) => Pick(_buyids, lblBuys), 0), Label(lblBuys));
            AddLine("赠送商品", Button("选择...", (s, e) => Pick(_giftids, lblGifts), 0), Label(lblGifts));
            // Indexes 2 and 3 put OK and Cancel at x 276 and 366, toward the right of the
            // 470-pixel-wide dialog.
            SimpleButton ok = Button("确定", btnOK_Click, 2);
            SimpleButton cancel = Button("取消", (s, e) => Close(), 3);
            AddLine("", ok, cancel);
            AcceptButton = ok;
            CancelButton = cancel;
            // _top now sits 32 pixels below the last row, so the height fits all seven rows: 12 +
            // 7 × 32 = 236.
            ClientSize = new Size(470, _top);
        }

        /// <summary>
        /// Left set here is only an offset within the row; AddLine turns it into the final
        /// position.
        /// </summary>
        private Control Check(CheckEdit edit, string text, bool value, int index)
        {
            edit.Text = text;
            edit.Properties.Caption = text;
            edit.Checked = value;
            edit.Size = new Size(80, 22);
            edit.Left = 90 * index;
            return edit;
        }

        /// <summary>
        /// A null value leaves the editor empty, and Value later reads an empty editor back as
        /// null.
        /// </summary>
        private Control Date(DateEdit edit, DateTime? value, int index)
        {
            if (value.HasValue) edit.EditValue = value.Value;
            edit.Size = new Size(150, 22);
            edit.Left = 170 * index;
            return edit;
        }

        private SimpleButton Button(string text, EventHandler click, int index)
        {
            SimpleButton button = new SimpleButton();
            button.Text = text;
            button.Size = new Size(80, 24);
            button.Left = 90 * index;
            button.Click += click;
            return button;
        }

        private Control Label(LabelControl label)
        {
            label.Text = "(全部)";
            label.Size = new Size(270, 20);
            label.Left = 90;
            return label;
        }

        /// <summary>
        /// Puts the caption at x 12, drawn 3 pixels lower to line up with the editors' text, and
        /// puts each control at 96 plus its own Left offset on the current row.
        /// </summary>
        private void AddLine(string caption, params Control[] controls)
        {
            LabelControl label = new LabelControl();
            label.Text = caption;
            label.Location = new Point(12, _top + 3);
            label.Size = new Size(80, 20);
            Controls.Add(label);
            foreach (Control c in controls)
            {
                c.Location = new Point(96 + c.Left, _top);
                Controls.Add(c);
            }
            _top += 32;
        }

        /// <summary>
        /// An editor with no value, or with empty text, gives null rather than a date, so a cleared
        /// bound is stored as null in the model.
        /// </summary>
        private static DateTime? Value(DateEdit edit)
        {
            return edit.EditValue == null || edit.EditValue.ToString() == "" ? (DateTime?)null : Convert.ToDateTime(edit.EditValue);
        }

        //调用商品选择
        private void Pick(List<int> ids, LabelControl label)
        {
            // Clears the list first so that a new pick replaces the previous one. Each returned
            // entry is split at '|' into the ID and the shown name; for example, "1001|Pen" adds
            // 1001 and shows Pen. If nothing comes back, the label returns to (全部).
            List<string> names = new List<string>();
            ids.Clear();
            foreach (string str in new GLView().callGLView(SQLConnection.PropsString))
            {
                string[] values = str.Split('|');
                ids.Add(Convert.ToInt32(values[0]));
                names.Add(values[1]);
            }
            label.Text = ids.Count == 0 ? "(全部)" : string.Join(",", names);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            ActivityFilterModel model = new ActivityFilterModel();
            model.bBefore = chkBefore.Checked;
            model.bIn = chkIn.Checked;
            model.bDone = chkDone.Checked;
            model.bAdvanceStop = chkAdvanceStop.Checked;
            // Blank or whitespace-only names become null; other names are stored trimmed.
            model.sActivityName = txtName.Text.Trim().Length > 0 ? txtName.Text.Trim() : null;
            model.dStartBeg = Value(dateStartBeg);
            model.dStartEnd = Value(dateStartEnd);
            model.dEndBeg = Value(dateEndBeg);
            model.dEndEnd = Value(dateEndEnd);
            // AddRange adds these IDs to whatever the owner's lists already hold.
            _owner.buyids.AddRange(_buyids);
            _owner.giftids.AddRange(_giftids);
            _owner.ActiveFilter = model;
            // An OK result lets the caller of ShowDialog tell a confirmed filter from a cancelled
            // dialog; Cancel closes without touching the owner.
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
