// Stands in for DevExpress (DevExpress.XtraEditors): each editor is a plain WinForms control wrapped in a BaseEdit that
// keeps EditValue and raises the events of its Properties; only the members the first-commit screens call.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class XtraForm : Form { }

    public class XtraUserControl : UserControl { }

    public static class XtraMessageBox
    {
        /// <summary>
        /// These overloads forward to the plain WinForms MessageBox, so the box has the system look
        /// rather than DevExpress's skinned dialog.
        /// </summary>
        public static DialogResult Show(string text) { return MessageBox.Show(text); }
        public static DialogResult Show(string text, string caption) { return MessageBox.Show(text, caption); }
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons) { return MessageBox.Show(text, caption, buttons); }
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) { return MessageBox.Show(text, caption, buttons, icon); }
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) { return MessageBox.Show(owner, text, caption, buttons, icon); }
    }

    /// <summary>An editor: a WinForms control inside, EditValue outside. Also serves as the grid's in-cell editor.</summary>
    public class BaseEdit : Control, IDataGridViewEditingControl
    {
        protected readonly Control Inner;
        RepositoryItem props;
        object value;
        protected bool Showing;
        internal bool Loading;

        protected BaseEdit(Control inner, RepositoryItem properties)
        {
            Inner = inner;
            inner.Dock = DockStyle.Fill;
            Controls.Add(inner);
            Size = new Size(100, 20);
            inner.KeyDown += (s, e) => OnKeyDown(e);
            inner.KeyUp += (s, e) => OnKeyUp(e);
            inner.KeyPress += (s, e) => { OnKeyPress(e); props.RaiseKeyPress(this, e); };
            inner.MouseDown += (s, e) => OnMouseDown(e);
            inner.MouseUp += (s, e) => { OnMouseUp(e); props.RaiseMouseUp(this, e); };
            inner.Click += (s, e) => OnClick(e);
            inner.DoubleClick += (s, e) => { OnDoubleClick(e); props.RaiseDoubleClick(this); };
            inner.GotFocus += (s, e) => OnGotFocus(e);
            SetProperties(properties);
        }

        public RepositoryItem Properties { get { return props; } }
        public object MenuManager { get; set; }
        public event EventHandler EditValueChanged;

        /// <summary>The grid gives its column's repository item to the cached in-cell editor.</summary>
        internal void SetProperties(RepositoryItem p)
        {
            if (props != null) props.Changed -= ApplyProperties;
            props = p;
            p.Changed += ApplyProperties;
            ApplyProperties();
        }

        protected virtual void ApplyProperties() { }

        public virtual object EditValue
        {
            get { return value; }
            set
            {
                object old = this.value;
                this.value = value;
                Showing = true;
                try { ShowValue(value); } finally { Showing = false; }
                if (!DataAccess.Same(old, value) && !Loading) OnEditValueChanged();
            }
        }

        public override string Text { get { return Inner.Text; } set { Inner.Text = value; } }

        protected virtual void ShowValue(object v) { Inner.Text = props.Display(v); }

        /// <summary>The user changed the inner control: take its value.</summary>
        protected void UserChanged(object v)
        {
            if (Showing) return;
            object old = value;
            value = v;
            if (!DataAccess.Same(old, v)) OnEditValueChanged();
        }

        protected virtual void OnEditValueChanged()
        {
            EditValueChanged?.Invoke(this, EventArgs.Empty);
            props.RaiseEditValueChanged(this);
            if (EditingControlDataGridView != null && !Showing)
            {
                EditingControlValueChanged = true;
                EditingControlDataGridView.NotifyCurrentCellDirty(true);
            }
        }

        protected override void OnGotFocus(EventArgs e)
        {
            if (Inner.CanFocus && !Inner.Focused) { Inner.Focus(); return; }
            base.OnGotFocus(e);
        }

        protected override void OnFontChanged(EventArgs e) { base.OnFontChanged(e); Inner.Font = Font; }

        // in-cell editor of the grid
        public DataGridView EditingControlDataGridView { get; set; }
        public object EditingControlFormattedValue { get { return Text; } set { } }
        public int EditingControlRowIndex { get; set; }
        public bool EditingControlValueChanged { get; set; }
        public Cursor EditingPanelCursor { get { return Cursors.Default; } }
        public bool RepositionEditingControlOnValueChange { get { return false; } }
        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle style) { Font = style.Font; }
        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context) { return Text; }
        public virtual bool EditingControlWantsInputKey(Keys key, bool dataGridViewWantsInputKey)
        {
            switch (key & Keys.KeyCode)
            {
                case Keys.Left: case Keys.Right: case Keys.Home: case Keys.End: case Keys.Delete: return true;
            }
            return !dataGridViewWantsInputKey;
        }
        public virtual void PrepareEditingControlForEdit(bool selectAll) { }
    }

    public class TextEdit : BaseEdit
    {
        public TextEdit() : this(new RepositoryItemTextEdit()) { }
        protected TextEdit(RepositoryItem p) : base(new TextBox(), p)
        {
            Inner.TextChanged += (s, e) => { if (!Showing) UserChanged(Parse(Inner.Text)); };
            Inner.Leave += (s, e) => { Showing = true; try { ShowValue(EditValue); } finally { Showing = false; } };
        }
        public new RepositoryItemTextEdit Properties { get { return (RepositoryItemTextEdit)base.Properties; } }
        protected TextBox Box { get { return (TextBox)Inner; } }
        public void SelectAll() { Box.SelectAll(); }
        protected override void ApplyProperties()
        {
            Box.ReadOnly = Properties.ReadOnly;
            if (EditValue == null && !Box.Focused) { Showing = true; try { ShowValue(null); } finally { Showing = false; } }   // NullText
        }
        protected virtual object Parse(string text) { return Properties.RaiseParse(this, text); }
        public override void PrepareEditingControlForEdit(bool selectAll) { if (selectAll) Box.SelectAll(); }
    }

    /// <summary>Date/time text box; EditValue is a DateTime (or null), shown in the mask's pattern.</summary>
    public abstract class DateTimeEditBase : TextEdit
    {
        protected DateTimeEditBase(RepositoryItem p) : base(p) { }

        public DateTime DateTime
        {
            get { return EditValue is DateTime ? (DateTime)EditValue : DateTime.MinValue; }
            set { EditValue = value; }
        }

        public override object EditValue
        {
            get { return base.EditValue; }
            set { base.EditValue = ToDate(value); }
        }

        internal static object ToDate(object v)
        {
            if (v is DateTime || v == null) return v;
            DateTime d;
            return DateTime.TryParse(Convert.ToString(v), out d) ? (object)d : null;
        }

        protected abstract string Pattern { get; }

        protected override void ShowValue(object v)
        {
            Inner.Text = v is DateTime && (DateTime)v != DateTime.MinValue ? ((DateTime)v).ToString(Pattern) : "";
        }

        protected override object Parse(string text)
        {
            DateTime d;
            if (DateTime.TryParseExact(text, Pattern, null, DateTimeStyles.None, out d) || DateTime.TryParse(text, out d)) return base.Properties.RaiseParse(this, d);
            return text.Trim() == "" ? base.Properties.RaiseParse(this, null) : EditValue;
        }
    }

    /// <summary>Date text box with a calendar drop-down.</summary>
    public class DateEdit : DateTimeEditBase
    {
        public DateEdit() : base(new RepositoryItemDateEdit())
        {
            var drop = new Button { Text = "▾", Dock = DockStyle.Right, Width = 18, TabStop = false, FlatStyle = FlatStyle.Flat };
            drop.Click += (s, e) => DropDown();
            Controls.Add(drop);
        }

        public new RepositoryItemDateEdit Properties { get { return (RepositoryItemDateEdit)base.Properties; } }

        protected override string Pattern
        {
            get
            {
                var p = Properties;
                if (p.Mask.EditMask != "" && (p.Mask.UseMaskAsDisplayFormat || p.DisplayFormat.FormatString == "")) return p.Mask.EditMask;
                // With neither a mask nor a display format, dates show as yyyy-MM-dd whatever the
                // culture. DevExpress falls back to the culture's short date pattern.
                return p.DisplayFormat.FormatString != "" ? p.DisplayFormat.FormatString : "yyyy-MM-dd";
            }
        }

        void DropDown()
        {
            var cal = new MonthCalendar { MaxSelectionCount = 1 };
            if (DateTime != DateTime.MinValue) cal.SetDate(DateTime);
            var host = new ToolStripDropDown { Padding = Padding.Empty };
            host.Items.Add(new ToolStripControlHost(cal) { Margin = Padding.Empty, Padding = Padding.Empty });
            cal.DateSelected += (s, e) =>
            {
                var old = DateTime != DateTime.MinValue ? DateTime : DateTime.Now.Date;
                EditValue = e.Start.Date + old.TimeOfDay;
                host.Close();
            };
            host.Show(this, new Point(0, Height));
        }
    }

    public class TimeEdit : DateTimeEditBase
    {
        public TimeEdit() : base(new RepositoryItemTimeEdit()) { }
        public new RepositoryItemTimeEdit Properties { get { return (RepositoryItemTimeEdit)base.Properties; } }
        protected override string Pattern { get { return Properties.Mask.EditMask != "" ? Properties.Mask.EditMask : "HH:mm:ss"; } }
    }

    public class SpinEdit : BaseEdit
    {
        public SpinEdit() : base(new NumericUpDown { Minimum = -1000000000, Maximum = 1000000000 }, new RepositoryItemSpinEdit())
        {
            // the typed text, parsed here: reading Spin.Value while typing reformats the text (caret back to the start, Mono)
            Inner.TextChanged += (s, e) => { if (decimal.TryParse(Inner.Text, out decimal d)) UserChanged(d); };
            Spin.ValueChanged += (s, e) => UserChanged(Spin.Value);
        }
        NumericUpDown Spin { get { return (NumericUpDown)Inner; } }
        public new RepositoryItemSpinEdit Properties { get { return (RepositoryItemSpinEdit)base.Properties; } }
        protected override void ApplyProperties()
        {
            // A MaxValue of zero or below leaves the fixed limit of 1000000000. MinValue is never
            // read, so the lower limit stays -1000000000. In DevExpress, a MinValue and MaxValue
            // that are both zero mean no limits at all.
            Spin.Maximum = Properties.MaxValue > 0 ? Properties.MaxValue : 1000000000;
            Spin.DecimalPlaces = Properties.IsFloatValue ? 2 : 0;
        }
        protected override void ShowValue(object v)
        {
            decimal d = v == null || v is DBNull ? 0 : Convert.ToDecimal(v);
            Spin.Value = Math.Max(Spin.Minimum, Math.Min(Spin.Maximum, d));
        }
        public override object EditValue
        {
            get { return base.EditValue ?? Spin.Value; }
            set { base.EditValue = value == null || value is DBNull ? value : (object)Convert.ToDecimal(value); }
        }
    }

    public class ComboBoxEdit : BaseEdit
    {
        public ComboBoxEdit() : this(new RepositoryItemComboBox()) { }
        protected ComboBoxEdit(RepositoryItem p) : base(new ComboBox(), p)
        {
            Combo.SelectedIndexChanged += (s, e) =>
            {
                UserChanged(Combo.SelectedItem ?? Combo.Text);
                SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
            };
            Combo.TextChanged += (s, e) => { if (Combo.DropDownStyle == ComboBoxStyle.DropDown) UserChanged(Combo.Text); };
        }
        protected ComboBox Combo { get { return (ComboBox)Inner; } }
        public new RepositoryItemComboBox Properties { get { return (RepositoryItemComboBox)base.Properties; } }
        public event EventHandler SelectedIndexChanged;

        protected override void ApplyProperties()
        {
            var p = base.Properties as RepositoryItemComboBox;
            if (p == null) return;
            Combo.DropDownStyle = p.TextEditStyle == TextEditStyles.Standard && !p.ReadOnly ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
            Combo.Items.Clear();
            foreach (var i in p.Items) Combo.Items.Add(i);
            Showing = true;
            try { ShowValue(EditValue); } finally { Showing = false; }
        }

        public int SelectedIndex
        {
            get { return Combo.SelectedIndex; }
            set { Combo.SelectedIndex = value; }
        }

        public override string Text
        {
            get { return Combo.Text; }
            set { EditValue = value; }
        }

        protected override void ShowValue(object v)
        {
            string s = v == null || v is DBNull ? "" : Convert.ToString(v);
            int i = Combo.FindStringExact(s);
            if (Combo.SelectedIndex != i) Combo.SelectedIndex = i;
            if (Combo.DropDownStyle == ComboBoxStyle.DropDown) Combo.Text = s;
        }

        public override bool EditingControlWantsInputKey(Keys key, bool dataGridViewWantsInputKey)
        {
            var k = key & Keys.KeyCode;
            return k == Keys.Up || k == Keys.Down || base.EditingControlWantsInputKey(key, dataGridViewWantsInputKey);
        }
    }

    /// <summary>Drop-down list over a data source; EditValue is the ValueMember value of the chosen row.</summary>
    public class LookUpEdit : BaseEdit
    {
        readonly List<object> values = new List<object>();
        /// <summary>
        /// The drop-down is a plain list of display texts from Entries and takes no typed text.
        /// DevExpress's LookUpEdit shows a popup grid of columns instead.
        /// </summary>
        public LookUpEdit() : base(new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }, new RepositoryItemLookUpEdit())
        {
            Combo.SelectedIndexChanged += (s, e) =>
            {
                if (!Showing && Combo.SelectedIndex >= 0) UserChanged(values[Combo.SelectedIndex]);
            };
        }
        ComboBox Combo { get { return (ComboBox)Inner; } }
        public new RepositoryItemLookUpEdit Properties { get { return (RepositoryItemLookUpEdit)base.Properties; } }

        protected override void ApplyProperties()
        {
            var p = base.Properties as RepositoryItemLookUpEdit;
            if (p == null) return;
            Showing = true;
            try
            {
                values.Clear();
                Combo.Items.Clear();
                foreach (var e in p.Entries()) { values.Add(e.Key); Combo.Items.Add(e.Value); }
                ShowValue(EditValue);
            }
            finally { Showing = false; }
        }

        protected override void ShowValue(object v)
        {
            Combo.SelectedIndex = values.FindIndex(x => DataAccess.Same(x, v));
        }

        public override string Text { get { return Combo.Text; } set { } }

        public override bool EditingControlWantsInputKey(Keys key, bool dataGridViewWantsInputKey)
        {
            var k = key & Keys.KeyCode;
            return k == Keys.Up || k == Keys.Down || base.EditingControlWantsInputKey(key, dataGridViewWantsInputKey);
        }
    }

    public class CheckEdit : BaseEdit
    {
        public CheckEdit() : base(new CheckBox(), new RepositoryItemCheckEdit())
        {
            Box.CheckedChanged += (s, e) =>
            {
                UserChanged(Box.Checked);
                CheckedChanged?.Invoke(this, EventArgs.Empty);
            };
            Box.CheckStateChanged += (s, e) => CheckStateChanged?.Invoke(this, EventArgs.Empty);
            EditValue = false;
        }
        CheckBox Box { get { return (CheckBox)Inner; } }
        public new RepositoryItemCheckEdit Properties { get { return (RepositoryItemCheckEdit)base.Properties; } }
        public event EventHandler CheckedChanged;
        public event EventHandler CheckStateChanged;
        public bool Checked { get { return Box.Checked; } set { Box.Checked = value; } }
        public CheckState CheckState { get { return Box.CheckState; } set { Box.CheckState = value; } }
        protected override void ApplyProperties()
        {
            var p = base.Properties as RepositoryItemCheckEdit;
            if (p != null && p.Caption != null) Box.Text = p.Caption;
            Box.AutoCheck = !base.Properties.ReadOnly;
        }
        /// <summary>
        /// EditValue is always a bool read from the check box, so null and any ValueChecked or
        /// ValueUnchecked value never come back out. DevExpress's CheckEdit can hold null for the
        /// grey state.
        /// </summary>
        public override object EditValue
        {
            get { return Box.Checked; }
            set { base.EditValue = DataAccess.To(value, typeof(bool)) ?? false; }
        }
        protected override void ShowValue(object v) { Box.Checked = (bool)v; }
    }

    /// <summary>A row of radio buttons, one per Properties.Items entry.</summary>
    public class RadioGroup : BaseEdit
    {
        int selected = -1;
        public RadioGroup() : base(new Panel(), new RepositoryItemRadioGroup()) { Inner.Layout += (s, e) => Arrange(); }
        public new RepositoryItemRadioGroup Properties { get { return (RepositoryItemRadioGroup)base.Properties; } }
        public event EventHandler SelectedIndexChanged;

        protected override void ApplyProperties()
        {
            var p = base.Properties as RepositoryItemRadioGroup;
            if (p == null) return;
            ((Panel)Inner).BorderStyle = p.BorderStyle == BorderStyles.NoBorder ? BorderStyle.None : BorderStyle.FixedSingle;
            if (!p.Appearance.BackColor.IsEmpty) Inner.BackColor = p.Appearance.BackColor;
            // The buttons are rebuilt only when the item count changes, so new descriptions with
            // the same count keep the old captions. DevExpress redraws the captions when its items
            // change.
            if (Inner.Controls.Count == p.Items.Count) return;
            Inner.Controls.Clear();
            for (int i = 0; i < p.Items.Count; i++)
            {
                int index = i;
                var rb = new RadioButton { Text = p.Items[i].Description, Checked = i == selected, AutoCheck = true };
                rb.CheckedChanged += (s, e) => { if (rb.Checked) SelectedIndex = index; };
                Inner.Controls.Add(rb);
            }
            if (selected < 0 && EditValue != null) { Showing = true; try { ShowValue(EditValue); } finally { Showing = false; } }   // value set before the items
            Arrange();
        }

        void Arrange()
        {
            int n = Inner.Controls.Count;
            for (int i = 0; i < n; i++)
                Inner.Controls[i].Bounds = new Rectangle(4 + i * (Inner.ClientSize.Width - 4) / n, 0, (Inner.ClientSize.Width - 4) / n, Inner.ClientSize.Height);
        }

        public int SelectedIndex
        {
            get { return selected; }
            set
            {
                if (selected == value) return;
                selected = value;
                for (int i = 0; i < Inner.Controls.Count; i++) ((RadioButton)Inner.Controls[i]).Checked = i == value;
                UserChanged(value >= 0 && value < Properties.Items.Count ? Properties.Items[value].Value : null);
                SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        protected override void ShowValue(object v)
        {
            int i = 0;
            while (i < Properties.Items.Count && !DataAccess.Same(Properties.Items[i].Value, v)) i++;
            SelectedIndex = i < Properties.Items.Count ? i : -1;
        }
    }

    public class PictureEdit : BaseEdit
    {
        public PictureEdit() : base(new PictureBox { SizeMode = PictureBoxSizeMode.Zoom }, new RepositoryItemPictureEdit()) { }
        public new RepositoryItemPictureEdit Properties { get { return (RepositoryItemPictureEdit)base.Properties; } }
        public Image Image { get { return ((PictureBox)Inner).Image; } set { EditValue = value; } }
        protected override void ShowValue(object v)
        {
            var bytes = v as byte[];
            ((PictureBox)Inner).Image = bytes != null ? Image.FromStream(new MemoryStream(bytes)) : v as Image;
        }
    }

    /// <summary>
    /// A WinForms button whose caption is drawn as the real SimpleButton draws it: one line centred in the whole button,
    /// clipped at its edges (Mono's button leaves out a line that does not fit between its inner margins, so a low button
    /// such as 68x18 in 宋体 9pt would show none).
    /// </summary>
    public class SimpleButton : Button
    {
        bool paintingFace;
        public SimpleButton() { Appearance = new AppearanceObject(this); }
        public new AppearanceObject Appearance { get; }
        /// <summary>
        /// ButtonStyle is only stored and does not change how the button is drawn, unlike
        /// DevExpress, where it sets the button's border.
        /// </summary>
        public BorderStyles ButtonStyle { get; set; }

        public override string Text { get { return paintingFace ? "" : base.Text; } set { base.Text = value; } }

        protected override void OnPaint(PaintEventArgs e)
        {
            paintingFace = true;
            try { base.OnPaint(e); }
            finally { paintingFace = false; }
            var flags = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine;
            if (!ShowKeyboardCues) flags |= TextFormatFlags.HidePrefix;
            TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, Enabled ? ForeColor : SystemColors.GrayText, flags);
        }
    }

    public class LabelControl : Label
    {
        public LabelControl() { AutoSize = true; Appearance = new AppearanceObject(this); }
        public AppearanceObject Appearance { get; }
    }

    public class GroupControl : GroupBox, ISupportInitialize
    {
        /// <summary>
        /// AppearanceCaption is only stored. GroupBox draws the caption in the control's own font
        /// and colour, while DevExpress draws it from this appearance.
        /// </summary>
        public AppearanceObject AppearanceCaption { get; } = new AppearanceObject();
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class PanelControl : Panel, ISupportInitialize
    {
        BorderStyles border;
        public PanelControl() { Appearance = new AppearanceObject(this); BorderStyle = BorderStyles.Default; }
        public AppearanceObject Appearance { get; }
        public new BorderStyles BorderStyle
        {
            get { return border; }
            set { border = value; base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle; }
        }
        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>Check list over a data source (DataSource/DisplayMember/ValueMember).</summary>
    public class CheckedListBoxControl : CheckedListBox, ISupportInitialize
    {
        public CheckedListBoxControl() { BindingContext = new BindingContext(); CheckOnClick = true; }
        public int ItemCount { get { return Items.Count; } }
        public void CheckAll() { for (int i = 0; i < Items.Count; i++) SetItemChecked(i, true); }
        public void UnCheckAll() { for (int i = 0; i < Items.Count; i++) SetItemChecked(i, false); }
        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.XtraWaitForm
{
    /// <summary>Base of the screens' "please wait" forms.</summary>
    public class WaitForm : DevExpress.XtraEditors.XtraForm
    {
        public virtual void SetCaption(string caption) { Text = caption; }
        public virtual void SetDescription(string description) { }
    }

    public class ProgressPanel : Control
    {
        /// <summary>
        /// Caption and Description are only stored, and the control paints nothing. DevExpress's
        /// ProgressPanel draws an animated indicator with the caption and the description.
        /// </summary>
        public string Caption { get; set; }
        public string Description { get; set; }
    }
}
