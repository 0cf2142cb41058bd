// Small working replacement of the DevExpress WinForms controls, built on WinForms: the shared look settings
// (DevExpress.Utils appearances, text options, formats, tool tips; DevExpress.LookAndFeel; DevExpress.Data enums).
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DevExpress.Data
{
    public enum ColumnSortOrder { None, Ascending, Descending }

    public enum SummaryItemType { Sum, Min, Max, Count, Average, None }
}

namespace DevExpress.Utils
{
    public enum DefaultBoolean { True, False, Default }

    public enum HorzAlignment { Default, Near, Center, Far }

    public enum FormatType { None, Numeric, Custom }

    /// <summary>Which of an appearance's values are in force.</summary>
    public class AppearanceOptions
    {
        public bool UseBackColor { get; set; }
        public bool UseBorderColor { get; set; }
        public bool UseForeColor { get; set; }
        public bool UseTextOptions { get; set; }
    }

    public class TextOptions
    {
        public HorzAlignment HAlignment { get; set; }
    }

    /// <summary>Colours and alignment of a part of a control; a value is applied when its Options.UseXxx is set (setting a colour sets it).</summary>
    public class AppearanceObject
    {
        private Color backColor = Color.Empty, foreColor = Color.Empty;

        public AppearanceObject()
        {
            Options = new AppearanceOptions();
            TextOptions = new TextOptions();
        }

        public Color BackColor { get { return backColor; } set { backColor = value; Options.UseBackColor = !value.IsEmpty; } }
        public Color BackColor2 { get; set; }
        public Color ForeColor { get { return foreColor; } set { foreColor = value; Options.UseForeColor = !value.IsEmpty; } }
        public LinearGradientMode GradientMode { get; set; }
        public AppearanceOptions Options { get; private set; }
        public TextOptions TextOptions { get; private set; }

        /// <summary>Writes the values in force onto a DataGridView/TreeView cell style.</summary>
        public void ApplyTo(DataGridViewCellStyle style)
        {
            if (Options.UseBackColor && !backColor.IsEmpty) style.BackColor = backColor;
            if (Options.UseForeColor && !foreColor.IsEmpty) style.ForeColor = foreColor;
            if (Options.UseTextOptions && TextOptions.HAlignment != HorzAlignment.Default) style.Alignment = ToAlignment(TextOptions.HAlignment);
        }

        public static DataGridViewContentAlignment ToAlignment(HorzAlignment h)
        {
            switch (h)
            {
                case HorzAlignment.Center: return DataGridViewContentAlignment.MiddleCenter;
                case HorzAlignment.Far: return DataGridViewContentAlignment.MiddleRight;
                default: return DataGridViewContentAlignment.MiddleLeft;
            }
        }
    }

    public class AppearanceObjectEx : AppearanceObject { }

    public class SerializableAppearanceObject : AppearanceObject { }

    public class FormatInfo
    {
        public string FormatString { get; set; }
        public FormatType FormatType { get; set; }

        /// <summary>The value as text in this format (DataGridViewCellStyle.Format takes the same strings).</summary>
        public string Format(object value)
        {
            if (value == null || value == DBNull.Value) return string.Empty;
            IFormattable f = value as IFormattable;
            if (FormatType != FormatType.None && !string.IsNullOrEmpty(FormatString) && f != null)
                return f.ToString(FormatString, null);
            return value.ToString();
        }
    }

    public class KeyShortcut
    {
        public KeyShortcut(Keys key) { }
    }

    /// <summary>The tip for the object under the mouse: what is shown and the object it belongs to.</summary>
    public class ToolTipControlInfo
    {
        public ToolTipControlInfo(object obj, string text) { Object = obj; Text = text; }
        public object Object { get; private set; }
        public string Text { get; private set; }
    }

    public class ToolTipControllerGetActiveObjectInfoEventArgs : EventArgs
    {
        public ToolTipControllerGetActiveObjectInfoEventArgs(Point position) { ControlMousePosition = position; }
        public Point ControlMousePosition { get; private set; }
        public ToolTipControlInfo Info { get; set; }
    }

    public delegate void ToolTipControllerGetActiveObjectInfoEventHandler(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e);

    /// <summary>Shows a tool tip over a control: while the mouse moves, asks GetActiveObjectInfo what to show there.</summary>
    public class ToolTipController : Component
    {
        private readonly ToolTip toolTip = new ToolTip();
        private object shownObject;

        public event ToolTipControllerGetActiveObjectInfoEventHandler GetActiveObjectInfo;

        /// <summary>Called by the owning control with the mouse position in its client coordinates.</summary>
        public void ProcessMouseMove(Control control, Point position)
        {
            var e = new ToolTipControllerGetActiveObjectInfoEventArgs(position);
            GetActiveObjectInfo?.Invoke(this, e);
            if (e.Info == null || string.IsNullOrEmpty(e.Info.Text))
            {
                if (shownObject != null) toolTip.Hide(control);
                shownObject = null;
            }
            else if (!Equals(shownObject, e.Info.Object))
            {
                shownObject = e.Info.Object;
                toolTip.Show(e.Info.Text, control, position.X + 12, position.Y + 18, 5000);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) toolTip.Dispose();
            base.Dispose(disposing);
        }
    }
}

namespace DevExpress.LookAndFeel
{
    public enum LookAndFeelStyle { Flat, WindowsXP }

    /// <summary>Look settings of a control; held as given (WinForms draws its own look).</summary>
    public class UserLookAndFeel
    {
        public UserLookAndFeel() { UseDefaultLookAndFeel = true; }
        public LookAndFeelStyle Style { get; set; }
        public bool UseDefaultLookAndFeel { get; set; }
        public bool UseWindowsXPTheme { get; set; }

        public void SetWindowsXPStyle()
        {
            UseDefaultLookAndFeel = false;
            UseWindowsXPTheme = true;
            Style = LookAndFeelStyle.WindowsXP;
        }
    }

    /// <summary>The application's default look settings, placed on a form by the designer.</summary>
    public class DefaultLookAndFeel : Component
    {
        private static readonly UserLookAndFeel s_Default = new UserLookAndFeel();

        public DefaultLookAndFeel(IContainer container) { container?.Add(this); }

        public UserLookAndFeel LookAndFeel { get { return s_Default; } }
    }
}
