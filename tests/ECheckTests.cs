/*
 * Drives the check-item dictionary command by reflection into the plug-in assembly, as the project
 * menu would run it. It waits for the dictionary window and compares its grid with the two items
 * the test server serves. It then adds an item through the grid's menu and editor, and reads the
 * server's JSON data file to confirm the stored fields. Every control access goes through the
 * host's UI thread. Forms are closed in a finally block so that a failure does not leave windows
 * open for later tests that share the "host" fixture.
 */
extern alias plugin;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Xunit;
using FrmCheckItems = plugin::SYNEVAN.FenraDex.Forms.ECheck.FrmCheckItems;
using FrmItemEditor = plugin::SYNEVAN.FenraDex.Forms.ECheck.FrmItemEditor;
using UCCheckItems = plugin::SYNEVAN.FenraDex.Forms.ECheck.UCCheckItems;

namespace FenraDex.Tests
{
    /// <summary>
    /// The check-item dictionary job (审查条目定制, EIC / InitECheckItems): the server's items in the window, an item added through it.
    /// </summary>
    [Collection("host")]
    public class ECheckTests
    {
        /// <summary>
        /// Covers public and non-public, static and instance members, so one set of flags reaches
        /// both the forms' private control fields and the plug-in's static methods.
        /// </summary>
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
        private readonly HostFixture host;

        public ECheckTests(HostFixture host)
        {
            this.host = host;
        }

        [Fact]
        public void TheDictionaryWindowShowsTheServersItemsAndAnItemAddedThroughItIsStoredOnTheServer()
        {
            // Signed in as FrmLogin does; the dictionaries cached from an earlier server refreshed as the notify timer does.
            host.SignIn();
            // Static method, so it is invoked with a null target and no arguments; it must come
            // after SignIn.
            PlugIn("CheckService").GetMethod("UpdateDicList", Any).Invoke(null, null);

            // A menu item with the command's tag, run as ProjectMenu runs its items (EIC reaches the tag only through a hidden string).
            host.Post(() => PlugIn("ProjectMenu").GetMethods(Any).First(m => m.Name == "ExecuteCmd" && m.GetParameters().Length == 5)
                .Invoke(null, new object[] { new ToolStripMenuItem("审查条目定制"), "InitECheckItems", "InitECheckItems", null, null }));
            // Matched by type name because the message box type is not referenced here; each call
            // searches the open forms again, so it reflects the current state.
            Func<Form> box = () => HostFixture.OpenForm(f => f.GetType().Name == "MessageBoxForm");
            Func<Form> window = () => HostFixture.OpenForm(f => f is FrmCheckItems && f.Visible);
            HostFixture.WaitFor(() => box() ?? window(), "the dictionary window");
            // A message box in place of the window means the command failed; its text, returned by
            // CloseMessageBox, becomes the failure message, and the box is closed.
            Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
            var frm = (FrmCheckItems)window();
            try
            {
                var items = (UCCheckItems)Field(frm, "uC_DT1");
                DataGridView grid = items.DgvCheckItems;
                // RowCount is read on the UI thread; a message box ends the wait early so the next
                // assert can report it instead of timing out.
                HostFixture.WaitFor(() => box() != null || host.OnUi(() => grid.RowCount == 2), "the items in the grid");
                Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
                Assert.Equal(new[] { "疏散宽度不满足规范要求", "尺寸标注缺失" }, Column(grid, "内容项"));
                // The first item has no 板块, and Column turns a null formatted value into "".
                Assert.Equal(new[] { "", "平面图" }, Column(grid, "板块"));

                // 新增企业标准内容项 (the grid's menu): the editor's text and type, then OK.
                host.Post(() => ((ToolStripMenuItem)Field(items, "_menuNew")).PerformClick());
                var editor = (FrmItemEditor)HostFixture.WaitFor(() => HostFixture.OpenForm(f => f is FrmItemEditor), "the item editor");
                host.OnUi(() =>
                {
                    ((TextBox)Field(editor, "txtText")).Text = "防火分区面积超限";
                    ((ComboBox)Field(editor, "cmbType")).SelectedIndex = 1;
                    ((Button)Field(editor, "btnOK")).PerformClick();
                    // OnUi needs a result; 0 only gives the lambda one.
                    return 0;
                });
                // The editor must have closed and a third row appeared before the new row is read.
                HostFixture.WaitFor(() => HostFixture.OpenForm(f => f is FrmItemEditor) == null && host.OnUi(() => grid.RowCount == 3), "the new item in the grid");
                Assert.Equal("防火分区面积超限", Column(grid, "内容项")[2]);

                // Single throws if no stored row, or more than one, has this ErrorText.
                JObject stored = JObject.Parse(File.ReadAllText(Path.Combine(host.Server.DataDir, "echeck_items.json")))["rows"]
                    .Children<JObject>().Single(i => (string)i["ErrorText"] == "防火分区面积超限");
                Assert.Equal("JZ-003", (string)stored["ECheckCode"]);
                // Boxed into object arrays so one assert compares all three integer fields at
                // once.
                Assert.Equal(new object[] { 1, 2, 3 }, new object[] { (int)stored["SpecID"], (int)stored["TypeID"], (int)stored["SortNum"] });
            }
            finally
            {
                host.OnUi(() => { HostFixture.OpenForm(f => f is FrmItemEditor)?.Close(); frm.Close(); return 0; });
            }
        }

        private string[] Column(DataGridView grid, string header)
        {
            return host.OnUi(() =>
            {
                // First throws if no visible column has this header; hidden columns with the same
                // header are skipped.
                int i = grid.Columns.Cast<DataGridViewColumn>().First(c => c.Visible && c.HeaderText == header).Index;
                return grid.Rows.Cast<DataGridViewRow>().Select(r => Convert.ToString(r.Cells[i].FormattedValue)).ToArray();
            });
        }

        private static object Field(object o, string name)
        {
            return o.GetType().GetField(name, Any).GetValue(o);
        }

        private static Type PlugIn(string name)
        {
            // Passing true to GetType throws when the type is missing, rather than returning null.
            return typeof(FrmCheckItems).Assembly.GetType("SYNEVAN.FenraDex." + name, true);
        }
    }
}
