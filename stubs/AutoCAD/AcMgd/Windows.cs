// Stand-in for the CAD host's managed API (Autodesk.AutoCAD.Windows): windows of the host and palette sets.
// A palette set is a panel holding the plug-in's controls (one tab per palette when there are several);
// the host window docks it at the side it asks for (Internal.HostServices.DockPaletteSet).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.AutoCAD.Internal;

namespace Autodesk.AutoCAD.Windows
{
    [Flags]
    public enum DockSides
    {
        None = 0,
        Left = 0x1000,
        Right = 0x2000,
        Top = 0x4000,
        Bottom = 0x8000
    }

    [Flags]
    public enum PaletteSetStyles
    {
        ShowPropertiesMenu = 0x2,
        ShowAutoHideButton = 0x4,
        ShowCloseButton = 0x8,
        NameEditable = 0x10,
        Snappable = 0x20,
        ShowTabForSingle = 0x40,
        UsePaletteNameAsTitleForSingle = 0x80
    }

    /// <summary>A window of the host: its control's handle, size and visibility.</summary>
    public class Window
    {
        internal readonly Control m_control;

        internal Window(Control control) { m_control = control; }

        public IntPtr Handle { get { return m_control.Handle; } }

        public Size Size
        {
            get { return m_control.Size; }
            set { m_control.Size = new Size(value.Width, value.Height > 0 ? value.Height : m_control.Height); }
        }

        public bool Visible
        {
            get { return m_control.Visible; }
            set { m_control.Visible = value; }
        }
    }

    public class Palette
    {
        internal Palette() { }
    }

    public class PaletteSet : Window, IDisposable
    {
        private readonly Label m_title;
        private readonly List<KeyValuePair<string, Control>> m_palettes = new List<KeyValuePair<string, Control>>();
        private DockSides m_dock = DockSides.Right;
        private bool m_docked;

        public PaletteSet(string name) : base(new Panel { Width = 300, Visible = false, BorderStyle = BorderStyle.FixedSingle })
        {
            m_title = new Label { Text = name, Dock = DockStyle.Top, Height = 20, BackColor = SystemColors.ActiveCaption, ForeColor = SystemColors.ActiveCaptionText };
            m_control.Controls.Add(m_title);
        }

        public bool KeepFocus { get; set; }
        public DockSides DockEnabled { get; set; }
        /// <summary>
        /// Style, DockEnabled and KeepFocus are only stored in this stub and change nothing, unlike
        /// AutoCAD, where Style sets the title-bar buttons.
        /// </summary>
        public PaletteSetStyles Style { get; set; }

        public DockSides Dock
        {
            get { return m_dock; }
            set
            {
                m_dock = value;
                // None, or any mix of sides, docks at the right in this stub; in AutoCAD, None
                // leaves the palette set floating.
                m_control.Dock = value == DockSides.Left ? DockStyle.Left : value == DockSides.Top ? DockStyle.Top
                    : value == DockSides.Bottom ? DockStyle.Bottom : DockStyle.Right;
            }
        }

        /// <summary>The panel the host docks.</summary>
        internal Control Container { get { return m_control; } }

        public new bool Visible
        {
            get { return m_control.Visible; }
            set
            {
                if (value && !m_docked)
                {
                    m_docked = true;
                    Dock = m_dock;
                    var dock = HostServices.DockPaletteSet;
                    if (dock != null) dock(this);
                }
                m_control.Visible = value;
            }
        }

        public Palette Add(string name, Control control)
        {
            m_palettes.Add(new KeyValuePair<string, Control>(name, control));
            foreach (Control c in m_control.Controls) if (c != m_title) { m_control.Controls.Remove(c); break; }
            Control content;
            if (m_palettes.Count == 1)
            {
                content = control;
            }
            else
            {
                var tabs = new TabControl();
                foreach (var p in m_palettes)
                {
                    var page = new TabPage(p.Key);
                    p.Value.Dock = DockStyle.Fill;
                    page.Controls.Add(p.Value);
                    tabs.TabPages.Add(page);
                }
                content = tabs;
            }
            content.Dock = DockStyle.Fill;
            m_control.Controls.Add(content);
            content.BringToFront();
            return new Palette();
        }

        public void Close() { Visible = false; }

        public void Dispose()
        {
            if (m_control.Parent != null) m_control.Parent.Controls.Remove(m_control);
            m_control.Dispose();
        }
    }
}
