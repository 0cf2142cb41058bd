extern alias plugin;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.AutoCAD.Windows;
using DevExpress.XtraEditors;
using Xunit;
using BIMProjectPanel = plugin::SYNEVAN.FenraDex.Forms.BIMProjectPanel;
using EZGridViewPanel = plugin::SYNEVAN.FenraDex.Forms.EZGridViewPanel;

namespace FenraDex.Tests
{
    /// <summary>
    /// The palette's data-module tab (规范): built as ShowBimPanel builds the palette, it shows the module's rows from the
    /// server, a cell edited in the grid and saved with the panel's 编辑 button is stored on the server, and the first column's
    /// link opens the row's data form in the browser program.
    /// </summary>
    [Collection("host")]
    public class ModuleTests
    {
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
        private const string StandardsDataID = "6e2c9a41-3b7d-4f05-8a1e-5d9c0b7f2a63";
        private readonly HostFixture host;

        public ModuleTests(HostFixture host)
        {
            this.host = host;
        }

        [Fact]
        public void TheModuleTabShowsTheServersRowsAndAnEditSavedWithThePanelsButtonReachesTheServer()
        {
            // Signed in as FrmLogin does.
            host.SignIn();

            // The palette as ShowBimPanel joins it: the server's modules, the panel docked in a palette set, its tabs.
            PaletteSet palette = null;
            BIMProjectPanel panel = null;
            Process browser = null;
            try
            {
                host.OnUi(() =>
                {
                    panel = Palette.Open(out palette);
                    return 0;
                });
                Assert.Contains("规范", host.OnUi(() => panel.TabCtr.TabPages.Cast<TabPage>().Select(p => p.Text).ToArray()));

                // The user picks the 规范 tab: its grid shows the model's rows.
                TabPage page = host.OnUi(() => panel.TabCtr.TabPages.Cast<TabPage>().First(p => p.Text == "规范"));
                host.Post(() => panel.TabCtr.SelectedTab = page);
                var grid = HostFixture.WaitFor(() => host.OnUi(() => All(page).OfType<EZGridViewPanel>().FirstOrDefault()), "the module's grid");
                var view = (DataGridView)All(grid.DevGridControl).First(c => c is DataGridView);
                HostFixture.WaitFor(() => host.OnUi(() => view.RowCount == 2), "the rows in the grid");
                Assert.Equal(new[] { "建筑设计防火规范", "混凝土结构设计规范" }, Column(view, "名称"));

                // The user types a new 名称 into the first row and saves with 编辑.
                int col = host.OnUi(() => view.Columns.Cast<DataGridViewColumn>().First(c => c.HeaderText == "名称").Index);
                host.OnUi(() =>
                {
                    view.CurrentCell = view.Rows[0].Cells[col];
                    typeof(DataGridView).GetMethod("OnCellMouseClick", Any).Invoke(view, new object[]
                        { new DataGridViewCellMouseEventArgs(col, 0, 5, 5, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)) });
                    var edit = view.Controls.OfType<TextEdit>().First();
                    edit.Text = "建筑设计防火规范(2018年版)";
                    typeof(Control).GetMethod("OnKeyDown", Any).Invoke(edit.Controls[0], new object[] { new KeyEventArgs(Keys.Enter) });
                    return 0;
                });
                host.Post(() => All(grid).OfType<ToolStrip>().First().Items.Cast<ToolStripItem>().First(i => i.Text.Trim() == "编  辑").PerformClick());
                Assert.Equal("数据修改保存成功！", host.CloseMessageBox());

                // The server holds the new name.
                var stored = host.OnUi(() => (DataSet)PlugIn("DataService").GetMethod("OpenDataView2", new[] { typeof(string), typeof(string), typeof(object) })
                    .Invoke(null, new object[] { StandardsDataID, null, null }));
                Assert.Equal("建筑设计防火规范(2018年版)", stored.Tables[0].Select("id=1")[0]["title"]);

                // The first column's link (ResetFirstColumnLink) opens the row's data form: its address reaches the browser program's start.
                host.Post(() =>
                {
                    view.CurrentCell = view.Rows[1].Cells[0];
                    typeof(DataGridView).GetMethod("OnCellMouseClick", Any).Invoke(view, new object[]
                        { new DataGridViewCellMouseEventArgs(0, 1, 5, 5, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)) });
                    typeof(Control).GetMethod("OnClick", Any).Invoke(view.Controls.OfType<HyperLinkEdit>().First().Controls[0], new object[] { EventArgs.Empty });
                });
                string token = (string)PlugIn("WebService").GetField("s_Token", Any).GetValue(null);
                Func<Form> box = () => HostFixture.OpenForm(f => f.GetType().Name == "MessageBoxForm");
                HostFixture.WaitFor(() => box() != null || (browser = Process.GetProcesses().FirstOrDefault(p => CommandLine(p).Contains("token=" + token))) != null, "the browser program");
                Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
                Assert.Contains("EzBrowser.exe url=" + host.Server.BaseUrl + "/bimsystem/dataform.aspx?dataid=" + StandardsDataID + "&userid=10001&mode=edit&keyval=2&", CommandLine(browser));

                // A load that the server refuses is told, and the grid shows the next load's rows.
                host.Post(() => { grid.DataFilter = "nosuchcolumn = 1"; grid.LoadData(); });
                Assert.Contains("条件无法执行", host.CloseMessageBox());
                host.Post(() => { grid.DataFilter = "id = 1"; grid.LoadData(); });
                HostFixture.WaitFor(() => host.OnUi(() => view.RowCount == 1), "the one row in the grid");
            }
            finally
            {
                browser?.Kill();
                host.OnUi(() => { BIMProjectPanel.Close(); palette?.Dispose(); return 0; });
            }
        }

        private string[] Column(DataGridView grid, string header)
        {
            return host.OnUi(() =>
            {
                int i = grid.Columns.Cast<DataGridViewColumn>().First(c => c.Visible && c.HeaderText == header).Index;
                return grid.Rows.Cast<DataGridViewRow>().Select(r => Convert.ToString(r.Cells[i].FormattedValue)).ToArray();
            });
        }

        internal static string CommandLine(Process p)
        {
            try { return File.ReadAllText("/proc/" + p.Id + "/cmdline").Replace('\0', ' '); }
            catch (IOException) { return ""; }
        }

        private static IEnumerable<Control> All(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        private static Type PlugIn(string name)
        {
            return typeof(BIMProjectPanel).Assembly.GetType("SYNEVAN.FenraDex." + name, true);
        }
    }
}
