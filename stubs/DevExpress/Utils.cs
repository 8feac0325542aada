// Stands in for DevExpress (DevExpress.Utils, .Data, .LookAndFeel, .Skins, .UserSkins, .Sparkline): only the members the
// first-commit screens call; appearance and skin settings are kept, applied to plain WinForms controls where it is cheap.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public enum DefaultBoolean { True, False, Default }
    public enum HorzAlignment { Default, Near, Center, Far }
    public enum FormatType { None, Numeric, DateTime, Custom }

    public class FormatInfo
    {
        public string FormatString { get; set; } = "";
        public FormatType FormatType { get; set; }

        public string Format(object value)
        {
            if (value == null || value is DBNull) return "";
            if (string.IsNullOrEmpty(FormatString)) return Convert.ToString(value);
            try
            {
                if (FormatString.Contains("{0")) return string.Format(FormatString, value);
                var f = value as IFormattable;
                if (f == null && value is string && FormatType == FormatType.Numeric)
                {
                    decimal d;
                    if (decimal.TryParse((string)value, out d)) f = d;
                }
                return f != null ? f.ToString(FormatString, null) : Convert.ToString(value);
            }
            catch (FormatException) { return Convert.ToString(value); }
        }
    }

    public class TextOptions
    {
        public HorzAlignment HAlignment { get; set; }
    }

    public class AppearanceOptions
    {
        public bool UseFont { get; set; }
        public bool UseBackColor { get; set; }
        public bool UseBorderColor { get; set; }
        public bool UseForeColor { get; set; }
        public bool UseTextOptions { get; set; }
    }

    /// <summary>Colours and font of a DevExpress element; a bound control takes them over when they are set.</summary>
    public class AppearanceObject
    {
        Font font; Color back, fore;
        Control bound;
        public AppearanceObject() { }
        public AppearanceObject(Control bound) { this.bound = bound; }
        /// <summary>
        /// Setting a font or colour here leaves the matching Options flag, such as UseBackColor,
        /// unchanged, whereas DevExpress sets that flag to true when the appearance value is
        /// assigned.
        /// </summary>
        public Font Font { get { return font; } set { font = value; if (bound != null && value != null) bound.Font = value; } }
        public Color BackColor { get { return back; } set { back = value; if (bound != null && !value.IsEmpty) bound.BackColor = value; } }
        public Color BackColor2 { get; set; }
        public Color BorderColor { get; set; }
        public Color ForeColor { get { return fore; } set { fore = value; if (bound != null && !value.IsEmpty) bound.ForeColor = value; } }
        public TextOptions TextOptions { get; } = new TextOptions();
        public AppearanceOptions Options { get; } = new AppearanceOptions();
    }

    public class KeyShortcut
    {
        public KeyShortcut(Keys key) { Key = key; }
        public Keys Key { get; }
    }

    public class ToolTipControlInfo
    {
        public ToolTipControlInfo(object obj, string text) { Object = obj; Text = text; }
        public object Object { get; }
        public string Text { get; }
    }

    public class ToolTipControllerGetActiveObjectInfoEventArgs : EventArgs
    {
        public ToolTipControllerGetActiveObjectInfoEventArgs(Control control, Point position)
        { SelectedControl = control; ControlMousePosition = position; }
        public Control SelectedControl { get; }
        public Point ControlMousePosition { get; }
        public ToolTipControlInfo Info { get; set; }
    }

    public delegate void ToolTipControllerGetActiveObjectInfoEventHandler(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e);

    /// <summary>Shows a tool tip over a control whose text the GetActiveObjectInfo handler gives.</summary>
    public class ToolTipController : Component
    {
        readonly ToolTip tip = new ToolTip();
        string shown;
        public event ToolTipControllerGetActiveObjectInfoEventHandler GetActiveObjectInfo;

        internal void Attach(Control c)
        {
            c.MouseMove += (s, e) =>
            {
                var a = new ToolTipControllerGetActiveObjectInfoEventArgs(c, e.Location);
                GetActiveObjectInfo?.Invoke(this, a);
                string text = a.Info == null ? null : a.Info.Text;
                if (text == shown) return;
                shown = text;
                if (text == null) tip.Hide(c); else tip.Show(text, c, e.X + 12, e.Y + 16);
            };
            c.MouseLeave += (s, e) => { shown = null; tip.Hide(c); };
        }
    }

    public class ToolTipTitleItem
    {
        public string Text { get; set; }
    }

    public class SuperToolTip
    {
        public System.Collections.Generic.List<ToolTipTitleItem> Items { get; } = new System.Collections.Generic.List<ToolTipTitleItem>();
        internal string Text
        {
            get { var s = new System.Collections.Generic.List<string>(); foreach (var i in Items) s.Add(i.Text); return string.Join("\n", s); }
        }
    }
}

namespace DevExpress.Utils.Drawing
{
    using DevExpress.Utils;

    public class IndicatorObjectInfoArgs
    {
        internal IndicatorObjectInfoArgs(bool isRowIndicator, bool isTopMost)
        { IsRowIndicator = isRowIndicator; IsTopMost = isTopMost; }
        public bool IsRowIndicator { get; }
        public bool IsTopMost { get; }
        public string DisplayText { get; set; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
    }
}

namespace DevExpress.Data
{
    public enum SummaryItemType { Sum, Min, Max, Count, Average, Custom, None }
    public enum ColumnSortOrder { None, Ascending, Descending }
}

namespace DevExpress.LookAndFeel
{
    /// <summary>Skin settings: kept, not drawn (WinForms' own look is used).</summary>
    public class UserLookAndFeel
    {
        public static UserLookAndFeel Default { get; } = new UserLookAndFeel();
        public string SkinName { get; set; } = "DevExpress Style";
        public bool UseDefaultLookAndFeel { get; set; } = true;
        public bool UseWindowsXPTheme { get; set; }
        /// <summary>
        /// Only the name is stored and no control is repainted, whereas DevExpress applies the
        /// named skin to controls that follow the default look and feel.
        /// </summary>
        public void SetSkinStyle(string skinName) { SkinName = skinName; }
    }

    public class DefaultLookAndFeel : System.ComponentModel.Component
    {
        public DefaultLookAndFeel() { }
        public DefaultLookAndFeel(System.ComponentModel.IContainer container) { container?.Add(this); }
        public UserLookAndFeel LookAndFeel { get { return UserLookAndFeel.Default; } }
    }
}

namespace DevExpress.Skins
{
    public static class SkinManager
    {
        /// <summary>
        /// Does nothing here, whereas DevExpress turns on skinned title bars and borders for its
        /// forms.
        /// </summary>
        public static void EnableFormSkins() { }
    }
}

namespace DevExpress.UserSkins
{
    public static class BonusSkins
    {
        /// <summary>
        /// Does nothing here, whereas DevExpress registers its extra skins so that their names can
        /// be chosen.
        /// </summary>
        public static void Register() { }
    }
}

namespace DevExpress.Sparkline
{
    public class LineSparklineView { }
}
