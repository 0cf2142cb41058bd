// Stand-in for the CAD host's main window (acad.exe): the menu bar and toolbars that the plug-in builds through
// the COM menu API (a click runs the item's macro), docked palette sets, the open drawings with their entities
// listed as text, and the command line (typing a command name runs it; while a command prompts, the typed line
// answers it; Esc cancels).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsSystem;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Interop;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;

namespace AcadHost
{
    internal class MainForm : Form
    {
        private readonly MenuStrip m_menu = new MenuStrip();
        private readonly List<ToolStrip> m_toolStrips = new List<ToolStrip>();
        private readonly ComboBox m_docs = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly TextBox m_listing = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Font = new Font(FontFamily.GenericMonospace, 9) };
        private readonly Panel m_work = new Panel { Dock = DockStyle.Fill };
        private readonly Panel m_bottom = new Panel { Dock = DockStyle.Bottom, Height = 150 };
        private readonly TextBox m_history = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Font = new Font(FontFamily.GenericMonospace, 9) };
        private readonly Label m_prompt = new Label { Dock = DockStyle.Left, Width = 260, Text = "Command:", TextAlign = ContentAlignment.MiddleLeft };
        private readonly TextBox m_input = new TextBox { Dock = DockStyle.Fill };
        private readonly List<Control> m_palettes = new List<Control>();
        private readonly HashSet<Database> m_watched = new HashSet<Database>();

        private bool m_promptActive, m_answered, m_refreshPending, m_menusPending;
        private string m_answer;

        public MainForm()
        {
            Text = "acad (CAD host stand-in)";
            Width = 1200;
            Height = 800;

            var line = new Panel { Dock = DockStyle.Bottom, Height = 24 };
            line.Controls.Add(m_input);
            line.Controls.Add(m_prompt);
            m_bottom.Controls.Add(m_history);
            m_bottom.Controls.Add(line);
            m_work.Controls.Add(m_listing);
            m_work.Controls.Add(m_docs);
            Controls.Add(m_work);
            Controls.Add(m_bottom);
            Controls.Add(m_menu);
            MainMenuStrip = m_menu;

            m_input.KeyDown += Input_KeyDown;
            m_docs.SelectedIndexChanged += (s, e) =>
            {
                var doc = m_docs.SelectedItem as DocItem;
                if (doc != null) AcApp.DocumentManager.MdiActiveDocument = doc.Doc;
            };

            HostServices.MainForm = this;
            HostServices.Prompt = Prompt;
            HostServices.Message = Write;
            HostServices.DockPaletteSet = ps => DockPalette(ps.Container);
            HostServices.MenusChanged = ScheduleMenus;
            AcApp.DocumentManager.Changed += (s, e) => ScheduleRefresh();

            m_listing.TabStop = false;
            Shown += (s, e) => m_input.Focus();
            BuiltinCommands.Register(this);
            AddStandardMenu();
        }

        /// <summary>Refreshes the listing once, after the current event, however often it was asked for.</summary>
        private void ScheduleRefresh()
        {
            if (m_refreshPending || IsDisposed) return;
            m_refreshPending = true;
            if (IsHandleCreated) BeginInvoke((Action)RefreshListing); else RefreshListing();
        }

        private void ScheduleMenus()
        {
            if (m_menusPending || IsDisposed) return;
            m_menusPending = true;
            if (IsHandleCreated) BeginInvoke((Action)RebuildMenus); else RebuildMenus();
        }

        private void AddStandardMenu()
        {
            var app = (AcadApplication)AcApp.AcadApplication;
            var file = app.MenuGroups.Item(0).Menus.Add("File");
            file.AddMenuItem(file.Count, "New", "NEW ");
            file.AddMenuItem(file.Count, "Open...", "OPEN ");
            file.AddMenuItem(file.Count, "Save", "QSAVE ");
            file.AddMenuItem(file.Count, "Save As...", "SAVEAS ");
            file.AddMenuItem(file.Count, "Close", "CLOSE ");
            file.AddSeparator(file.Count);
            file.AddMenuItem(file.Count, "Plot...", "PLOT ");
            file.AddMenuItem(file.Count, "Exit", "QUIT ");
            file.InsertInMenuBar(0);
        }

        #region command line

        internal void Write(string text)
        {
            Console.Write(text);
            if (IsDisposed) return;
            if (InvokeRequired) { BeginInvoke((Action<string>)AppendHistory, text); return; }
            AppendHistory(text);
        }

        private void AppendHistory(string text)
        {
            m_history.AppendText(text.Replace("\r\n", "\n").Replace("\n", Environment.NewLine));
        }

        private string Prompt(string message)
        {
            m_prompt.Text = message.Trim();
            Write(message.TrimStart('\n'));
            m_promptActive = true;
            m_answered = false;
            m_answer = null;
            m_input.Focus();
            while (!m_answered && !IsDisposed)
            {
                System.Windows.Forms.Application.DoEvents();
                Thread.Sleep(10);
            }
            m_promptActive = false;
            if (!IsDisposed) m_prompt.Text = "Command:";
            Write((m_answer ?? "*Cancel*") + "\n");
            return m_answer;
        }

        private void Input_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                e.SuppressKeyPress = true;
                m_input.Clear();
                if (m_promptActive) { m_answer = null; m_answered = true; }
                return;
            }
            // Only Enter submits here; at AutoCAD's Command prompt a space also ends the input.
            if (e.KeyCode != Keys.Enter) return;
            e.SuppressKeyPress = true;
            string text = m_input.Text;
            m_input.Clear();
            if (m_promptActive)
            {
                m_answer = text;
                m_answered = true;
                return;
            }
            // An empty line does nothing here, unlike AutoCAD, where Enter at the Command prompt
            // repeats the last command.
            if (text.Trim().Length == 0) return;
            RunCommand(text);
        }

        /// <summary>Runs typed or clicked input on the active drawing.</summary>
        internal void RunCommand(string text)
        {
            // While a command prompts, typed or clicked commands are refused here. In AutoCAD a
            // menu macro's text goes to the waiting prompt as input, which is why macros often
            // begin with ^C^C.
            if (m_promptActive) { Write("A command is waiting for input; press Esc first.\n"); return; }
            Write("Command: " + text.Trim() + "\n");
            CommandLine.Execute(AcApp.DocumentManager.MdiActiveDocument, text + "\n");
        }

        #endregion

        #region palettes, menus, toolbars

        private void DockPalette(Control container)
        {
            if (!m_palettes.Contains(container)) m_palettes.Add(container);
            if (container.Parent != this) Controls.Add(container);
            Arrange();
        }

        /// <summary>Docking order: menu and toolbars outermost, command line below, palettes at the sides, listing in the middle.</summary>
        private void Arrange()
        {
            m_work.BringToFront();
            m_bottom.SendToBack();
            foreach (var t in m_toolStrips) t.SendToBack();
            m_menu.SendToBack();
        }

        private void RebuildMenus()
        {
            m_menusPending = false;
            var app = (ComApplication)AcApp.AcadApplication;
            m_menu.Items.Clear();
            foreach (var menu in app.m_group.Bar.Menus) m_menu.Items.Add(MenuItemFor(menu.Name, menu));

            foreach (var t in m_toolStrips) { Controls.Remove(t); t.Dispose(); }
            m_toolStrips.Clear();
            foreach (var bar in app.m_group.m_toolbars.Bars.Where(b => b.Visible))
            {
                var strip = new ToolStrip { Text = bar.Name };
                strip.Dock = bar.DockStatus == AcToolbarDockStatus.acToolbarDockRight ? DockStyle.Right
                    : bar.DockStatus == AcToolbarDockStatus.acToolbarDockLeft ? DockStyle.Left
                    : bar.DockStatus == AcToolbarDockStatus.acToolbarDockBottom ? DockStyle.Bottom : DockStyle.Top;
                if (strip.Dock == DockStyle.Left || strip.Dock == DockStyle.Right) strip.LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow;
                foreach (var item in bar.Items)
                {
                    if (string.IsNullOrEmpty(item.Name) && item.Macro == null) { strip.Items.Add(new ToolStripSeparator()); continue; }
                    var button = new ToolStripButton(item.Name) { ToolTipText = item.HelpString };
                    if (!string.IsNullOrEmpty(item.SmallIcon) && File.Exists(item.SmallIcon))
                    {
                        try { button.Image = Image.FromFile(item.SmallIcon); button.DisplayStyle = ToolStripItemDisplayStyle.Image; }
                        catch (System.Exception) { }
                    }
                    string macro = item.Macro;
                    button.Click += (s, e) => RunCommand(macro);
                    strip.Items.Add(button);
                }
                m_toolStrips.Add(strip);
                Controls.Add(strip);
            }
            Arrange();
        }

        private ToolStripMenuItem MenuItemFor(string text, ComPopupMenu menu)
        {
            var top = new ToolStripMenuItem(text);
            foreach (var item in menu.Items)
            {
                if (item.Macro == null && string.IsNullOrEmpty(item.Label)) { top.DropDownItems.Add(new ToolStripSeparator()); continue; }
                var sub = item.SubMenuIfAny;
                ToolStripMenuItem mi;
                if (sub != null && sub.Count > 0)
                {
                    mi = MenuItemFor(item.Label, sub);
                }
                else
                {
                    mi = new ToolStripMenuItem(item.Label);
                    string macro = item.Macro;
                    mi.Click += (s, e) => RunCommand(macro);
                }
                mi.Enabled = item.Enable;
                top.DropDownItems.Add(mi);
            }
            return top;
        }

        #endregion

        #region drawings

        private class DocItem
        {
            public Document Doc;

            public override string ToString()
            {
                return Path.GetFileName(Doc.Name) + (Doc.IsModified ? " *" : "") + (Doc.IsReadOnly ? " (read-only)" : "") + "  —  " + Doc.Name;
            }
        }

        private void RefreshListing()
        {
            m_refreshPending = false;
            if (IsDisposed) return;
            var dm = AcApp.DocumentManager;
            foreach (Document d in dm)
            {
                if (m_watched.Add(d.Database)) d.Database.Modified += (s, e) => ScheduleRefresh();
            }
            m_docs.BeginUpdate();
            m_docs.Items.Clear();
            foreach (Document d in dm)
            {
                var item = new DocItem { Doc = d };
                m_docs.Items.Add(item);
                if (d == dm.MdiActiveDocument) m_docs.SelectedItem = item;
            }
            m_docs.EndUpdate();
            var doc = dm.MdiActiveDocument;
            m_listing.Text = doc == null ? "No drawing open." : Describe(doc);
            m_listing.SelectionLength = 0;
        }

        private static string Describe(Document doc)
        {
            var db = doc.Database;
            var sb = new StringBuilder();
            sb.AppendLine("Drawing " + doc.Name + (doc.IsModified ? " (modified)" : "") + "   layout: " + db.CurrentLayoutName);
            sb.AppendLine("Layers: " + string.Join(", ", db.LayerTable.Records.Select(r => r.Name)));
            sb.AppendLine("Layouts: " + string.Join(", ", db.Layouts.OrderBy(l => l.TabOrder).Select(l => l.LayoutName)));
            var blocks = db.BlockRecords.Where(b => !b.IsLayout).ToList();
            if (blocks.Count > 0) sb.AppendLine("Blocks: " + string.Join(", ", blocks.Select(b => b.Name + (b.m_isXref ? " [xref " + b.XrefStatus + "]" : "") + "(" + b.Entities.Count() + ")")));
            var space = db.CurrentSpaceId.Target as BlockTableRecord;
            var entities = space == null ? new List<Entity>() : space.Entities.ToList();
            sb.AppendLine();
            sb.AppendLine("Entities in " + (space == null ? "?" : space.Name) + " (" + entities.Count + "):");
            foreach (var e in entities.Take(2000)) sb.AppendLine("  " + EntityText.Of(e));
            if (entities.Count > 2000) sb.AppendLine("  ...");
            return sb.ToString().Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
        }

        #endregion

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (e.Cancel) return;
            if (m_promptActive) { m_answer = null; m_answered = true; }
            var app = (ComApplication)AcApp.AcadApplication;
            if (!app.RaiseBeginQuit()) { e.Cancel = true; return; }
            AcApp.RaiseBeginQuit();
            foreach (var doc in AcApp.DocumentManager.Documents.ToList())
            {
                bool save = false;
                if (doc.IsModified && !doc.IsReadOnly)
                {
                    var r = MessageBox.Show(this, "Save changes to " + doc.Name + "?", Text, MessageBoxButtons.YesNoCancel);
                    if (r == DialogResult.Cancel) { e.Cancel = true; return; }
                    save = r == DialogResult.Yes;
                }
                if (!AcApp.DocumentManager.Close(doc, save, null)) { e.Cancel = true; return; }
            }
            Program.Terminate();
        }
    }
}
