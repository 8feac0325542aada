/*
 * A Panel that holds a list of CheckEdit controls and lays them out left to right, starting a new
 * row when the next item would pass the panel's client width. Items added to the Items collection
 * become child controls only when FireInitialize runs, so it has to be called after the collection
 * is filled. Checked state is read and set through the collection, and SetChecked finds items by
 * comparing their Tag with object.Equals.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Kingdee.Store.SalePromotion
{
    /// <summary>
    /// 由 CheckEdit 组成的复选列表（星期/日期、会员等级）：每项的 Tag 为值，Text 为显示名
    /// </summary>
    public class CheckedListBox : Panel, ISupportInitialize
    {
        /// <summary>
        /// Created in the constructor with this panel as owner, which lets Items.Clear remove the
        /// child controls as well.
        /// </summary>
        private readonly CheckEditCollection _items;

        public CheckedListBox()
        {
            _items = new CheckEditCollection(this);
        }

        /// <summary>
        /// 复选项集合
        /// </summary>
        public CheckEditCollection Items
        {
            get { return _items; }
        }

        /// <summary>
        /// 勾选的项数
        /// </summary>
        public int CheckedItemCount
        {
            // Only Checked items are counted; Indeterminate ones are not.
            get { return _items.FindAll(c => c.CheckState == CheckState.Checked).Count; }
        }

        /// <summary>
        /// 按项宽、项高排列各项（为 0 时按文字自动）
        /// </summary>
        public void FireInitialize(int itemWidth, int itemHeight)
        {
            // The child controls are rebuilt from scratch on every call, so calling it twice does
            // not duplicate items.
            SuspendLayout();
            Controls.Clear();
            int x = 0, y = 0;
            foreach (CheckEdit edit in _items)
            {
                // A width of zero or less falls back to the caption width measured in the panel's
                // font plus 24. A height of zero or less falls back to 20.
                int w = itemWidth > 0 ? itemWidth : TextRenderer.MeasureText(edit.Text, Font).Width + 24;
                int h = itemHeight > 0 ? itemHeight : 20;
                // Wraps when an item would pass the right edge, unless it is first in its row, so
                // an item wider than the panel still gets a row of its own. For example, with
                // width 300 and items 120 wide, items go at x 0 and 120, and the third wraps
                // because 240+120>300.
                if (x > 0 && x + w > ClientSize.Width)
                {
                    x = 0;
                    y += h;
                }
                edit.Location = new Point(x, y);
                edit.Size = new Size(w, h);
                Controls.Add(edit);
                x += w;
            }
            ResumeLayout();
        }

        public void CheckAll()
        {
            _items.ForEach(c => c.CheckState = CheckState.Checked);
        }

        public void UnCheckAll()
        {
            _items.ForEach(c => c.CheckState = CheckState.Unchecked);
        }

        /// <summary>
        /// 设置值为 tag 的项的勾选状态
        /// </summary>
        public void SetChecked(object tag, CheckState state)
        {
            // Every item whose Tag is equal gets the state, not only the first, and a tag with no
            // match changes nothing. Boxed ints compare by value through object.Equals.
            foreach (CheckEdit edit in _items)
            {
                if (object.Equals(edit.Tag, tag))
                {
                    edit.CheckState = state;
                }
            }
        }

        /// <summary>
        /// BeginInit and EndInit do nothing, so designer initialisation calls have no effect.
        /// </summary>
        public void BeginInit() { }

        public void EndInit() { }

        public class CheckEditCollection : List<CheckEdit>
        {
            private readonly CheckedListBox _owner;

            internal CheckEditCollection(CheckedListBox owner)
            {
                _owner = owner;
            }

            /// <summary>
            /// The new CheckEdit is only stored in the list; it appears on the panel only after
            /// FireInitialize runs.
            /// </summary>
            public CheckEdit Add(object tag, string text, CheckState state)
            {
                CheckEdit edit = new CheckEdit();
                edit.Tag = tag;
                edit.Text = text;
                edit.Properties.Caption = text;
                edit.CheckState = state;
                Add(edit);
                return edit;
            }

            /// <summary>
            /// Hides List.Clear so that both the list and the panel's child controls are emptied.
            /// The hiding works only when the call goes through a CheckEditCollection reference.
            /// </summary>
            public new void Clear()
            {
                base.Clear();
                _owner.Controls.Clear();
            }
        }
    }
}
