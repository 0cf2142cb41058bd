/*
 * Drives the plug-in's team-members window through reflection on its private fields and protected
 * event methods, with every UI access routed through the shared host fixture. OnUi runs a step and
 * returns its value. Post is used where a click opens another window, which HostFixture.WaitFor
 * then finds. The test signs in, sets the static project id, wraps a server catalog row in a tree
 * node and opens FrmTeamUsers. It then checks the grid, a role deny rule, picking a user in the
 * department tree, and the saved team. Helpers read a column's shown text, walk nested controls,
 * read private fields and load plug-in types by name.
 */
extern alias plugin;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using Xunit;
using BIMDesignPanel = plugin::SYNEVAN.FenraDex.Forms.BIMDesignPanel;
using EZGridViewPanel = plugin::SYNEVAN.FenraDex.Forms.EZGridViewPanel;
using FrmDicTreeView = plugin::SYNEVAN.FenraDex.Forms.FrmDicTreeView;
using FrmTeamUsers = plugin::SYNEVAN.FenraDex.Forms.FrmTeamUsers;

namespace FenraDex.Tests
{
    /// <summary>
    /// The team-users job (设置项目成员): the task's members in the data-model grid, a member's user picked in the department tree, saved and published.
    /// </summary>
    [Collection("host")]
    public class TeamUsersTests
    {
        /// <summary>
        /// Reflection needs these flags to reach private and protected members and statics of the
        /// plug-in's types.
        /// </summary>
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
        /// <summary>
        /// Written into WebService.s_Proj_id, then passed to GetTaskAndTeamUserRow to read back the
        /// saved team.
        /// </summary>
        private const string Project = "3f6d2b8a-1c4e-4a57-9b2d-6e0f8c1a2b34";
        private readonly HostFixture host;

        public TeamUsersTests(HostFixture host)
        {
            this.host = host;
        }

        [Fact]
        public void TheTeamWindowShowsTheTasksMembersAndAUserPickedInTheDepartmentTreeIsSavedAndPublished()
        {
            // Signed in as FrmLogin does, in the seed's project.
            Type ws = PlugIn("WebService");
            host.SignIn();
            ws.GetProperty("s_Proj_id", Any).SetValue(null, Project);

            // The catalog node 建筑 (task 101) with its server row, as the design tree holds it; then as SetTeamUsers.Run opens the window.
            host.Post(() =>
            {
                var info = (DataSet)PlugIn("DataUtility").GetMethod("GetCatalogInfo", Any, null, new[] { typeof(int) }, null).Invoke(null, new object[] { 2 });
                var node = new TreeNode("建筑");
                // The tag object is not kept; only its construction with the node is used.
                new BIMDesignPanel.DesignNodeTag(node) { CatalogDataRow = info.Tables[0].Rows[0] };
                var f = new FrmTeamUsers(node) { Text = "设置项目成员" };
                f.LoadData();
                f.Show();
            });
            Func<Form> box = () => HostFixture.OpenForm(f => f.GetType().Name == "MessageBoxForm");
            // Stops waiting as soon as either a message box or the team window is open, so an
            // early error box ends the wait.
            var frm = (FrmTeamUsers)HostFixture.WaitFor(() => box() != null ? (Form)box() : HostFixture.OpenForm(f => f is FrmTeamUsers), "the team window");
            // If a box is open, CloseMessageBox closes it and its text becomes the failure
            // message.
            Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
            try
            {
                var panel = (EZGridViewPanel)Field(frm, "gridView");
                var grid = (DataGridView)All(panel.DevGridControl).First(c => c is DataGridView);
                HostFixture.WaitFor(() => host.OnUi(() => grid.RowCount == 2 && grid.ColumnCount > 0), "the members in the grid");
                // The second member has no user yet, so its shown text is empty.
                Assert.Equal(new[] { "管理员", "" }, Column(grid, "人员"));
                Assert.Equal(new[] { "专业负责人", "设计人" }, Column(grid, "角色"));

                // A deny list for delete (delete.deny) keeps a user who holds one of its roles from deleting; add, with no list, stays allowed.
                host.OnUi(() =>
                {
                    var roles = new DataTable();
                    roles.Columns.Add("name");
                    roles.Rows.Add("设计人");
                    // A one-row role table for the user; since delete.deny names the same role,
                    // delete is refused while add, having no list, is allowed.
                    typeof(EZGridViewPanel).GetField("userRoleTable", Any).SetValue(panel, roles);
                    panel.TableRoles = new System.Collections.Generic.Dictionary<string, object> { { "delete.deny", "设计人" } };
                    return 0;
                });
                Assert.False(host.OnUi(() => panel.CheckTablePermission("delete")));
                Assert.True(host.OnUi(() => panel.CheckTablePermission("add")));
                host.OnUi(() =>
                {
                    // All three are cleared so the editing steps below are not limited by the
                    // injected roles.
                    panel.TableRoles = null;
                    typeof(EZGridViewPanel).GetField("userRoleTable", Any).SetValue(panel, null);
                    typeof(EZGridViewPanel).GetField("userRoles", Any).SetValue(panel, null);
                    return 0;
                });

                // The 设计人's 人员 cell: a click opens its editor, whose button opens the department tree.
                int userCol = host.OnUi(() => grid.Columns.Cast<DataGridViewColumn>().First(c => c.HeaderText == "人员").Index);
                host.OnUi(() =>
                {
                    grid.CurrentCell = grid.Rows[1].Cells[userCol];
                    // The protected handler is invoked directly for row 1 at the user column, as a
                    // real click would raise it.
                    typeof(DataGridView).GetMethod("OnCellMouseClick", Any).Invoke(grid, new object[]
                        { new DataGridViewCellMouseEventArgs(userCol, 1, 5, 5, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)) });
                    return 0;
                });
                var edit = HostFixture.WaitFor(() => host.OnUi(() => grid.Controls.OfType<ButtonEdit>().FirstOrDefault()), "the user cell's editor");
                Control button = host.OnUi(() => All(edit).First(c => c.GetType().Name == "EditorButtonControl"));
                // Posted because the click opens the tree window, which the test must then
                // inspect.
                host.Post(() => typeof(Control).GetMethod("OnClick", Any).Invoke(button, new object[] { EventArgs.Empty }));
                var dic = (FrmDicTreeView)HostFixture.WaitFor(() => HostFixture.OpenForm(f => f is FrmDicTreeView), "the department tree");

                var list = (TreeList)Field(dic, "treeListView");
                // The tree nodes are read from the TreeList's first child control.
                var tree = (TreeView)list.Controls[0];
                Assert.Equal(new[] { "建筑所", "结构所" }, host.OnUi(() => tree.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray()));
                Assert.Equal(new[] { "管理员  |  admin", "张伟  |  zhangwei" }, host.OnUi(() => tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text.Trim()).ToArray()));

                // A click on 李娜 (结构所, opened) checks her; OK brings her into the row.
                host.OnUi(() =>
                {
                    tree.Nodes[1].Expand();
                    // Expanded first, so the first child node has bounds; the point lies 5 px
                    // inside them.
                    var at = new MouseEventArgs(MouseButtons.Left, 1, tree.Nodes[1].Nodes[0].Bounds.X + 5, tree.Nodes[1].Nodes[0].Bounds.Y + 5, 0);
                    // Mouse down, then click, in the order a real click sends them.
                    typeof(Control).GetMethod("OnMouseDown", Any).Invoke(tree, new object[] { at });
                    typeof(Control).GetMethod("OnMouseClick", Any).Invoke(tree, new object[] { at });
                    return 0;
                });
                Assert.True(host.OnUi(() => tree.Nodes[1].Nodes[0].Checked));
                host.OnUi(() => { ((Button)Field(dic, "buttonOK")).PerformClick(); return 0; });
                // Done once the tree window has closed and row 1 shows the picked user.
                HostFixture.WaitFor(() => HostFixture.OpenForm(f => f is FrmDicTreeView) == null && Column(grid, "人员")[1] == "李娜", "李娜 in the grid");
                Assert.Equal("10003", host.OnUi(() => panel.DevGridView.GetDataRow(1)["User_ID"]));

                // 保存: the member is stored and the team published.
                host.Post(() => ((Button)Field(frm, "bt_edit")).PerformClick());
                Assert.Equal("你已保存项目成员的信息", host.CloseMessageBox());
                // The last two slots are out parameters; Invoke writes their values back into this
                // array, so rows[3] holds the team row.
                var rows = new object[] { Project, 101, null, null };
                host.OnUi(() => PlugIn("DataUtility").GetMethod("GetTaskAndTeamUserRow", Any).Invoke(null, rows));
                // The ids follow the grid's row order: the existing member, then the picked one.
                Assert.Equal("10001,10003", ((DataRow)rows[3])["TeamUsers"]);
                Assert.Equal("管理员,李娜", ((DataRow)rows[3])["TeamUserNames"]);
            }
            finally
            {
                // Closes the tree window if a failure left it open, then the team window.
                host.OnUi(() => { HostFixture.OpenForm(f => f is FrmDicTreeView)?.Close(); frm.Close(); return 0; });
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

        private static IEnumerable<Control> All(Control parent)
        {
            // Pre-order: each child, then all of its descendants.
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        private static object Field(object o, string name)
        {
            // Looks only at the runtime type, so a private field declared in a base class is not
            // found and GetValue would be called on null.
            return o.GetType().GetField(name, Any).GetValue(o);
        }

        private static Type PlugIn(string name)
        {
            // throwOnError is true, so an unknown name throws instead of returning null.
            return typeof(FrmTeamUsers).Assembly.GetType("SYNEVAN.FenraDex." + name, true);
        }
    }
}
