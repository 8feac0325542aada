// Stands in for DevExpress (DevExpress.XtraEditors.Repository, .Controls, .Mask, .ViewInfo, .Container): the settings
// objects behind every editor's Properties and the in-grid editors; only the members the first-commit screens call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;

namespace DevExpress.XtraEditors.Controls
{
    public enum ButtonPredefines { Glyph, Close, Right, Left, Up, Down, Ellipsis, Combo, DropDown, OK, Plus, Minus, Delete, Search, Clear }
    public enum BorderStyles { Default, NoBorder, Simple, Flat, HotFlat, UltraFlat, Style3D, Office2003 }
    public enum TextEditStyles { Standard, DisableTextEditor, HideTextEditor }
    public enum PopupBorderStyles { Default, Simple, Flat, Style3D, NoBorder }

    public class EditorButton
    {
        public EditorButton() { }
        public EditorButton(ButtonPredefines kind) { Kind = kind; }
        public ButtonPredefines Kind { get; set; }
    }

    public class EditorButtonCollection : List<EditorButton> { }

    public class LookUpColumnInfo
    {
        public LookUpColumnInfo(string fieldName, string caption) { FieldName = fieldName; Caption = caption; }
        public string FieldName { get; set; }
        public string Caption { get; set; }
    }

    public class LookUpColumnInfoCollection : List<LookUpColumnInfo> { }

    public class RadioGroupItem
    {
        public RadioGroupItem(object value, string description) { Value = value; Description = description; }
        public object Value { get; set; }
        public string Description { get; set; }
    }

    /// <summary>A list that tells its owner when it changes.</summary>
    public class NotifyList<T> : Collection<T>
    {
        internal event Action Changed;
        protected void Notify() { Changed?.Invoke(); }
        public void AddRange(IEnumerable<T> items) { foreach (var i in items) Items.Add(i); Notify(); }
        protected override void InsertItem(int index, T item) { base.InsertItem(index, item); Changed?.Invoke(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); Changed?.Invoke(); }
        protected override void SetItem(int index, T item) { base.SetItem(index, item); Changed?.Invoke(); }
        protected override void ClearItems() { base.ClearItems(); Changed?.Invoke(); }
    }

    public class RadioGroupItemCollection : NotifyList<RadioGroupItem> { }

    public class ComboBoxItemCollection : NotifyList<object>
    {
        public void AddRange(ICollection items) { foreach (var i in items) Items.Add(i); Notify(); }
    }

    public class ConvertEditValueEventArgs : EventArgs
    {
        public ConvertEditValueEventArgs(object value) { Value = value; }
        public object Value { get; set; }
        public bool Handled { get; set; }
    }

    public delegate void ConvertEditValueEventHandler(object sender, ConvertEditValueEventArgs e);
}

namespace DevExpress.XtraEditors.Mask
{
    public enum MaskType { None, DateTime, DateTimeAdvancingCaret, Numeric, RegEx, Regular, Simple, Custom }

    public class MaskProperties
    {
        /// <summary>
        /// This stub only stores the mask and never checks typed input against it. DevExpress
        /// editors restrict what can be typed to the mask set by EditMask and MaskType.
        /// </summary>
        public string EditMask { get; set; } = "";
        public MaskType MaskType { get; set; }
        public bool UseMaskAsDisplayFormat { get; set; }
    }
}

namespace DevExpress.XtraEditors.ViewInfo
{
    public enum EditHitTest { None, EditValue, Button, Image }

    public class EditHitInfo
    {
        public EditHitTest HitTest { get; internal set; }
    }

    public class BaseEditViewInfo
    {
        public BaseEditViewInfo(Rectangle contentRect) { ContentRect = contentRect; }
        public Rectangle ContentRect { get; }
        /// <summary>
        /// Returns EditValue for any point inside ContentRect and None for any point outside it, so
        /// this stub never reports Button or Image. In DevExpress, a button editor's view info
        /// reports Button when the point is over one of its buttons.
        /// </summary>
        public EditHitInfo CalcHitInfo(Point p)
        { return new EditHitInfo { HitTest = ContentRect.Contains(p) ? EditHitTest.EditValue : EditHitTest.None }; }
    }
}

namespace DevExpress.XtraEditors.Container
{
    /// <summary>Only imported by the screens.</summary>
    public class EditorContainer : Control { }
}

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>Settings of an editor; in a grid column, the editor kind of its cells.</summary>
    public class RepositoryItem : Component, ISupportInitialize
    {
        public string Name { get; set; }
        public bool AutoHeight { get; set; } = true;
        public bool ReadOnly { get; set; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public event EventHandler EditValueChanged;
        public event KeyPressEventHandler KeyPress;
        public event MouseEventHandler MouseUp;
        public event EventHandler DoubleClick;
        public event ConvertEditValueEventHandler ParseEditValue;
        public void BeginInit() { }
        public void EndInit() { OnChanged(); }
        internal event Action Changed;
        internal void OnChanged() { Changed?.Invoke(); }
        internal void RaiseEditValueChanged(object editor) { EditValueChanged?.Invoke(editor, EventArgs.Empty); }
        internal void RaiseKeyPress(object editor, KeyPressEventArgs e) { KeyPress?.Invoke(editor, e); }
        internal void RaiseMouseUp(object editor, MouseEventArgs e) { MouseUp?.Invoke(editor, e); }
        internal void RaiseDoubleClick(object editor) { DoubleClick?.Invoke(editor, EventArgs.Empty); }
        internal object RaiseParse(object editor, object value)
        {
            if (ParseEditValue == null) return value;
            var a = new ConvertEditValueEventArgs(value);
            ParseEditValue(editor, a);
            return a.Value;
        }
        /// <summary>Text shown for a value (grid cells and the editors).</summary>
        internal virtual string Display(object value) { return value == null || value is DBNull ? "" : Convert.ToString(value); }
    }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        public MaskProperties Mask { get; } = new MaskProperties();
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
        public FormatInfo EditFormat { get; } = new FormatInfo();
        public string NullText { get; set; } = "";

        internal override string Display(object value)
        {
            if (value == null || value is DBNull) return NullText;
            if (!string.IsNullOrEmpty(DisplayFormat.FormatString)) return DisplayFormat.Format(value);
            // This stub uses the edit mask as a display format string for any IFormattable value,
            // whether or not UseMaskAsDisplayFormat is set. DevExpress formats display text with
            // the mask only when UseMaskAsDisplayFormat is true.
            if (Mask.EditMask != "" && (value is IFormattable)) return new FormatInfo { FormatString = Mask.EditMask }.Format(value);
            return Convert.ToString(value);
        }
    }

    public class RepositoryItemButtonEdit : RepositoryItemTextEdit
    {
        TextEditStyles style;
        public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();
        public TextEditStyles TextEditStyle { get { return style; } set { style = value; OnChanged(); } }
    }

    public class RepositoryItemTimeEdit : RepositoryItemButtonEdit
    {
        public KeyShortcut CloseUpKey { get; set; }
        public PopupBorderStyles PopupBorderStyle { get; set; }
    }

    public class RepositoryItemDateEdit : RepositoryItemButtonEdit
    {
        public RepositoryItemTimeEdit CalendarTimeProperties { get; } = new RepositoryItemTimeEdit();
        public DefaultBoolean VistaDisplayMode { get; set; }
        public DefaultBoolean VistaEditTime { get; set; }
    }

    public class RepositoryItemSpinEdit : RepositoryItemButtonEdit
    {
        decimal max;
        public bool IsFloatValue { get; set; } = true;
        /// <summary>
        /// MaxValue is only stored here, and setting it raises Changed; no value is ever held to
        /// it. The DevExpress spin editor keeps entered values within MinValue and MaxValue once
        /// limits are set.
        /// </summary>
        public decimal MaxValue { get { return max; } set { max = value; OnChanged(); } }
    }

    public class RepositoryItemComboBox : RepositoryItemButtonEdit
    {
        public RepositoryItemComboBox() { Items.Changed += OnChanged; }
        public ComboBoxItemCollection Items { get; } = new ComboBoxItemCollection();
    }

    public class RepositoryItemLookUpEdit : RepositoryItemButtonEdit
    {
        object source; string display, valueMember;
        public object DataSource { get { return source; } set { source = value; OnChanged(); } }
        public string DisplayMember { get { return display; } set { display = value; OnChanged(); } }
        public string ValueMember { get { return valueMember; } set { valueMember = value; OnChanged(); } }
        public bool ShowFooter { get; set; }
        public bool ShowHeader { get; set; }
        public int DropDownRows { get; set; }
        public Size PopupFormMinSize { get; set; }
        public LookUpColumnInfoCollection Columns { get; } = new LookUpColumnInfoCollection();

        public int GetDataSourceRowIndex(string fieldName, object value)
        {
            var list = DataAccess.List(source);
            for (int i = 0; list != null && i < list.Count; i++)
                if (DataAccess.Same(DataAccess.Get(list[i], fieldName), value)) return i;
            return -1;
        }

        public object GetDataSourceValue(string fieldName, int rowIndex)
        {
            var list = DataAccess.List(source);
            return list == null || rowIndex < 0 || rowIndex >= list.Count ? null : DataAccess.Get(list[rowIndex], fieldName);
        }

        /// <summary>(value, text) of each row of the data source.</summary>
        internal List<KeyValuePair<object, string>> Entries()
        {
            var r = new List<KeyValuePair<object, string>>();
            var list = DataAccess.List(source);
            if (list == null) return r;
            foreach (var row in list)
            {
                object v = string.IsNullOrEmpty(valueMember) ? row : DataAccess.Get(row, valueMember);
                object d = string.IsNullOrEmpty(display) ? v : DataAccess.Get(row, display);
                r.Add(new KeyValuePair<object, string>(v, Convert.ToString(d)));
            }
            return r;
        }

        internal override string Display(object value)
        {
            foreach (var e in Entries()) if (DataAccess.Same(e.Key, value)) return e.Value;
            return value == null || value is DBNull ? NullText : Convert.ToString(value);
        }
    }

    public class RepositoryItemCheckEdit : RepositoryItem
    {
        string caption;
        public string Caption { get { return caption; } set { caption = value; OnChanged(); } }
    }

    public class RepositoryItemRadioGroup : RepositoryItem
    {
        public RepositoryItemRadioGroup() { Items.Changed += OnChanged; }
        public RadioGroupItemCollection Items { get; } = new RadioGroupItemCollection();
        public bool AllowMouseWheel { get; set; }
        public BorderStyles BorderStyle { get; set; }
    }

    public class RepositoryItemPictureEdit : RepositoryItem
    {
        public BorderStyles BorderStyle { get; set; }
    }

    public class RepositoryItemHyperLinkEdit : RepositoryItem
    {
        public string Caption { get; set; }
        public Color LinkColor { get; set; } = Color.Blue;
    }

    public class RepositoryItemSparklineEdit : RepositoryItem
    {
        public object View { get; set; }
    }

    public class RepositoryItemCollection : List<RepositoryItem> { }

    /// <summary>Reads and writes fields of bound rows (DataRowView or plain objects).</summary>
    internal static class DataAccess
    {
        public static IList List(object source)
        {
            if (source == null) return null;
            return ListBindingHelper.GetList(source) as IList;
        }

        public static PropertyDescriptorCollection Fields(object source)
        {
            return ListBindingHelper.GetListItemProperties(source);
        }

        public static object Get(object row, string field)
        {
            if (row == null || string.IsNullOrEmpty(field)) return null;
            var drv = row as DataRowView;
            if (drv != null)
            {
                var c = drv.Row.Table.Columns[field];
                if (c == null) return null;
                return drv.Row.RowState == DataRowState.Deleted ? null : drv[c.Ordinal];
            }
            var dr = row as DataRow;
            if (dr != null) return dr.Table.Columns.Contains(field) ? dr[field] : null;
            var pd = TypeDescriptor.GetProperties(row).Find(field, true);
            return pd == null ? null : pd.GetValue(row);
        }

        public static void Set(object row, string field, object value)
        {
            var drv = row as DataRowView;
            if (drv != null)
            {
                var c = drv.Row.Table.Columns[field];
                if (c == null) return;
                drv.Row[c] = To(value, c.DataType) ?? DBNull.Value;
                return;
            }
            var pd = TypeDescriptor.GetProperties(row).Find(field, true);
            if (pd != null && !pd.IsReadOnly) pd.SetValue(row, To(value, pd.PropertyType));
        }

        /// <summary>Converts a value (often text) to a field's type; null when it is empty.</summary>
        public static object To(object value, Type t)
        {
            if (value == null || value is DBNull) return null;
            t = Nullable.GetUnderlyingType(t) ?? t;
            if (t.IsInstanceOfType(value) || t == typeof(object)) return value;
            var s = value as string;
            if (s != null && s.Trim() == "") return t == typeof(string) ? s : null;
            if (t == typeof(bool) && s != null) return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase);
            if (t == typeof(bool)) return Convert.ToDecimal(value) != 0;
            if (t == typeof(string)) return Convert.ToString(value);
            if (t.IsEnum) return Enum.ToObject(t, Convert.ToInt32(value));
            if (t == typeof(Guid)) return new Guid(s ?? value.ToString());
            if (value is bool && t != typeof(bool)) value = (bool)value ? 1 : 0;
            return Convert.ChangeType(value, t);
        }

        public static bool Same(object a, object b)
        {
            if (a is DBNull) a = null;
            if (b is DBNull) b = null;
            if (a == null || b == null) return a == null && b == null;
            return Equals(a, b) || Convert.ToString(a) == Convert.ToString(b);
        }
    }
}
