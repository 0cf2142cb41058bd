/*
 * Runs the plugin's add-phase command end to end on the UI thread, reaching its private members
 * through reflection. The test signs in and sets the static project id. It builds the palette with
 * root catalog 1 selected and posts ExecuteCmd with the AddPhase tag. It then waits for the phase
 * picker, checks the three phases listed, ticks one with a simulated click and presses OK. Finally
 * it checks three results: the new tree node, the server's child catalogs and the local folder.
 * The finally block closes the picker, the project panel and the palette, so later tests in the
 * "host" collection start without them.
 */
extern alias plugin;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.AutoCAD.Windows;
using Xunit;
using BIMDesignPanel = plugin::SYNEVAN.FenraDex.Forms.BIMDesignPanel;
using BIMProjectPanel = plugin::SYNEVAN.FenraDex.Forms.BIMProjectPanel;
using FrmDicGridView = plugin::SYNEVAN.FenraDex.Forms.FrmDicGridView;
using PrjInitInfo = plugin::SYNEVAN.FenraDex.PrjInitInfo;

namespace FenraDex.Tests
{
    /// <summary>
    /// Adding a phase to a catalog (添加阶段, AddPhase): the phases the catalog lacks in the picker, the checked one created on the server.
    /// </summary>
    [Collection("host")]
    public class CatalogTests
    {
        /// <summary>
        /// Covers public, private, static and instance members, so one flag set reaches any plugin
        /// member by name.
        /// </summary>
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
        private readonly HostFixture host;

        public CatalogTests(HostFixture host)
        {
            this.host = host;
        }

        [Fact]
        public void APhaseCheckedInThePickerIsCreatedUnderTheCatalog()
        {
            // Signed in as FrmLogin does, in the seed's project.
            Type ws = PlugIn("WebService");
            host.SignIn();
            // The property is read and set through reflection with Any, so a non-public or static
            // setter still works; null is the target because the property is static.
            ws.GetProperty("s_Proj_id", Any).SetValue(null, Palette.Project);

            // The palette as ShowBimPanel joins it, with the project as ProjectSelect.ShowProject sets it; the root 设计工作区 made
            // from its server row as UpdateRootNode0 makes it, selected; 添加阶段 run as the menu runs it.
            PaletteSet palette = null;
            BIMProjectPanel projects = null;
            TreeNode root = null;
            // OnUi runs the lambda on the UI thread and returns its value; the lambda returns 0
            // only because OnUi takes a function.
            host.OnUi(() =>
            {
                projects = Palette.OpenInProject(out palette);
                root = Palette.CatalogNode(projects, 1);
                var tree = Palette.Tree(projects);
                tree.Nodes.Add(root);
                tree.SelectedNode = root;
                return 0;
            });
            // Posted rather than run through OnUi, because the command opens the picker and the
            // test has to keep going while it is open. ExecuteCmd has overloads, so the
            // five-parameter one is picked, called with the menu item, the tag twice, the node and
            // null.
            host.Post(() => PlugIn("ProjectMenu").GetMethods(Any).First(m => m.Name == "ExecuteCmd" && m.GetParameters().Length == 5)
                .Invoke(null, new object[] { new ToolStripMenuItem("添加阶段"), "AddPhase", "AddPhase", root, null }));
            Func<Form> box = () => HostFixture.OpenForm(f => f.GetType().Name == "MessageBoxForm");
            // Whichever comes first ends the wait: an error message box or the picker. A failure
            // shows as a message instead of a timeout.
            var frm = (FrmDicGridView)HostFixture.WaitFor(() => box() != null ? (Form)box() : HostFixture.OpenForm(f => f is FrmDicGridView), "the phase picker");
            // The failure text is built before the assert runs. If a box is open, CloseMessageBox
            // closes it and its text becomes the assert message.
            Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
            try
            {
                // The DataGridView sits somewhere inside the DevGridControl, so every descendant
                // is searched.
                var grid = (DataGridView)All(frm.EZGridView.DevGridControl).First(c => c is DataGridView);
                // Waits until the grid holds three rows, one for each phase the catalog lacks.
                HostFixture.WaitFor(() => host.OnUi(() => grid.RowCount == 3), "the phases in the grid");
                // Both sides are sorted, so the check ignores the order in which the grid lists
                // the phases.
                Assert.Equal(new[] { "方案设计", "初步设计", "施工图设计" }.OrderBy(n => n), Column(grid, "阶段").OrderBy(n => n));
                // The row index follows the grid's own order, which the click and the data-row
                // read below both use.
                int row = Array.IndexOf(Column(grid, "阶段"), "施工图设计");

                // A click on 施工图设计's check box ticks it; OK.
                int check = host.OnUi(() => grid.Columns.Cast<DataGridViewColumn>().First(c => c.Name == "checkcolumn").Index);
                host.OnUi(() =>
                {
                    // CurrentCell is set first so the handler acts on that cell. OnCellMouseClick
                    // is protected, so it is invoked by reflection with a single left click at (5,
                    // 5) inside the cell.
                    grid.CurrentCell = grid.Rows[row].Cells[check];
                    typeof(DataGridView).GetMethod("OnCellMouseClick", Any).Invoke(grid, new object[]
                        { new DataGridViewCellMouseEventArgs(check, row, 5, 5, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)) });
                    return 0;
                });
                // The tick is read from the bound data row, where the check column holds the
                // string "true".
                Assert.Equal("true", host.OnUi(() => frm.EZGridView.DevGridView.GetDataRow(row)["checkcolumn"]));
                // OkBtn is a private field, so it is fetched by reflection and clicked on the UI
                // thread.
                host.OnUi(() => { ((Button)frm.GetType().GetField("OkBtn", Any).GetValue(frm)).PerformClick(); return 0; });

                // The node in the refreshed tree, the catalog on the server, its folder under the project's.
                Func<bool> added = () => host.OnUi(() => root.Nodes.Cast<TreeNode>().Any(n => n.Text == "施工图设计"));
                // Ends on either a message box or the new child node, so an error does not wait
                // out the timeout.
                HostFixture.WaitFor(() => box() != null || added(), "the new phase in the tree");
                Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
                // Lists catalog 1's children straight from the server, the same id the root node
                // was built from.
                var children = host.OnUi(() => (DataSet)PlugIn("DataUtility").GetMethods(Any).First(m => m.Name == "GetCatalogList" && m.GetParameters().Length == 1).Invoke(null, new object[] { 1 }));
                Assert.Contains("施工图设计", children.Tables[0].Rows.Cast<DataRow>().Select(r => r["CatalogName"].ToString()));
                // The expected folder is the root's local directory, as the panel computes it,
                // plus the phase name.
                Assert.True(Directory.Exists(host.OnUi(() => Path.Combine(projects.DesignPanel.GetDirectoryPath(root), "施工图设计"))));
            }
            finally
            {
                // The picker may still be open if an assert failed. The ?. calls skip cleanup the
                // test never got to create.
                host.OnUi(() => { HostFixture.OpenForm(f => f is FrmDicGridView)?.Close(); BIMProjectPanel.Close(); palette?.Dispose(); return 0; });
            }
        }

        /// <summary>
        /// Uses the first visible column with this header text. FormattedValue gives the shown
        /// text, and Convert.ToString turns a null value into "".
        /// </summary>
        private string[] Column(DataGridView grid, string header)
        {
            return host.OnUi(() =>
            {
                int i = grid.Columns.Cast<DataGridViewColumn>().First(c => c.Visible && c.HeaderText == header).Index;
                return grid.Rows.Cast<DataGridViewRow>().Select(r => Convert.ToString(r.Cells[i].FormattedValue)).ToArray();
            });
        }

        /// <summary>
        /// Lazily yields every descendant, depth first, each control before its own children.
        /// </summary>
        private static IEnumerable<Control> All(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        /// <summary>
        /// throwOnError is true, so a misspelt type name fails at once with an exception rather
        /// than returning null.
        /// </summary>
        private static Type PlugIn(string name)
        {
            return typeof(BIMDesignPanel).Assembly.GetType("SYNEVAN.FenraDex." + name, true);
        }
    }
}
