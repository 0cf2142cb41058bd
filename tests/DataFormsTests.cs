extern alias plugin;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.AutoCAD.Windows;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using Newtonsoft.Json.Linq;
using Xunit;
using BIMDesignPanel = plugin::SYNEVAN.FenraDex.Forms.BIMDesignPanel;
using BIMProjectPanel = plugin::SYNEVAN.FenraDex.Forms.BIMProjectPanel;
using EZGridViewPanel = plugin::SYNEVAN.FenraDex.Forms.EZGridViewPanel;
using FrmDicGridView = plugin::SYNEVAN.FenraDex.Forms.FrmDicGridView;
using FrmDicTreeView = plugin::SYNEVAN.FenraDex.Forms.FrmDicTreeView;
using FrmTeamUsers = plugin::SYNEVAN.FenraDex.Forms.FrmTeamUsers;

namespace FenraDex.Tests
{
    /// <summary>
    /// Data-model jobs of the design tree and the module grids: a catalog's page node with its detail rows, the grid's dictionary
    /// pickers of the team window's grid.
    /// </summary>
    [Collection("host")]
    public class DataFormsTests
    {
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
        private const string AtlasFilesDataID = "9c4d2e71-5a3b-4c8d-b1e6-2f7a8d9c0e31";
        private readonly HostFixture host;

        public DataFormsTests(HostFixture host)
        {
            this.host = host;
        }

        [Fact]
        public void ACatalogsPageNodeListsTheDetailRowsOfItsMasterRowByTheirTitles()
        {
            host.SignIn();
            // The settings that sign-in reads: the master model (MasterDataID).
            host.OnUi(() => PlugIn("BIMConfig").GetMethod("InitConfigCache", Any).Invoke(null, null));
            PaletteSet palette = null;
            Process browser = null;
            string added = null;
            try
            {
                // 设计工作区 expanded, then 结构: its entity row (the seed's 门窗图集, a row of the master model 标准图集) is a page node.
                TreeNode root = host.OnUi(() =>
                {
                    BIMProjectPanel projects = Palette.OpenInProject(out palette);
                    return Palette.Tree(projects).Nodes[Palette.Tree(projects).Nodes.Add(Palette.CatalogNode(projects, 1))];
                });
                Func<string, TreeNode> node = path => host.OnUi(() =>
                {
                    TreeNode n = root;
                    foreach (string name in path.Split('/')) n = n?.Nodes.Cast<TreeNode>().FirstOrDefault(c => c.Text == name);
                    return n;
                });
                Func<Form> box = () => HostFixture.OpenForm(f => f.GetType().Name == "MessageBoxForm");
                host.Post(() => root.Expand());
                host.Post(() => node("结构").Expand());
                TreeNode page = HostFixture.WaitFor(() => box() != null ? root : node("结构/门窗图集"), "the page node");
                Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
                // Expanded: the detail model's rows under that master row (GetForeignKey, OpenDataView1), named by the title column (GetTitleField).
                host.Post(() => page.Expand());
                HostFixture.WaitFor(() => box() != null || host.OnUi(() => page.Nodes.Count > 0 && page.Nodes[0].Text != ""), "the page's rows");
                Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
                Assert.Equal(new[] { "12J609-防火门窗.pdf", "16J607-建筑节能门窗.pdf" }, host.OnUi(() => page.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray()));
                // 查看 (the menu item of a page node without an archive file) shows the page's window, titled by the page.
                Form view = host.OnUi(() =>
                {
                    page.TreeView.SelectedNode = page;
                    ((ToolStripItem)typeof(BIMDesignPanel).GetField("ViewPageMenuItem", Any).GetValue(BIMDesignPanel.Instance)).PerformClick();
                    return HostFixture.OpenForm(f => f.Visible && f.Text == "门窗图集");
                });
                Assert.NotNull(view);
                host.OnUi(() => { view.Close(); return 0; });

                // Its menu's 新增 opens the detail model's add form in the browser program, linked to the master row (GetForeignKey);
                // the form stores a row (CreateDataViewRow) and closes: the page node is loaded again with it.
                host.Post(() =>
                {
                    page.TreeView.SelectedNode = page;
                    page.ContextMenuStrip.Items.Cast<ToolStripItem>().First(i => i.Text == "新增").PerformClick();
                });
                HostFixture.WaitFor(() => box() != null || Browsers("mode=add&fkfld=atlas_pk&fkval=3&").Any(), "the add form");
                Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
                browser = Browsers("mode=add&fkfld=atlas_pk&fkval=3&").First();
                Assert.Contains("dataform.aspx?dataid=" + AtlasFilesDataID + "&", ModuleTests.CommandLine(browser));
                JObject made = JObject.Parse(host.Server.Post("bimsystem/DataModelHandler.ashx", new NameValueCollection { { "m", "CreateDataViewRow" },
                    { "dataId", AtlasFilesDataID }, { "fkfld", "atlas_pk" }, { "fkval", "3" }, { "autoSave", "1" }, { "BIMToken", host.Server.Login() },
                    { "params", new JArray(new JObject { ["Name"] = "file_name", ["OldValue"] = "13J602-门窗节点.pdf", ["AutoSet"] = "1" }).ToString() } }));
                added = (string)made["results"]["Table"][0]["id"];
                browser.Kill();
                HostFixture.WaitFor(() => host.OnUi(() => page.Nodes.Cast<TreeNode>().Any(n => n.Text == "13J602-门窗节点.pdf")), "the new row under the page");
            }
            finally
            {
                try { browser?.Kill(); } catch (InvalidOperationException) { } // already ended
                if (added != null) host.Server.Post("bimsystem/DataModelHandler.ashx", new NameValueCollection { { "m", "DeleteDataView" },
                    { "dataId", AtlasFilesDataID }, { "keyValue", added }, { "BIMToken", host.Server.Login() } });
                host.OnUi(() => { BIMProjectPanel.Close(); palette?.Dispose(); return 0; });
            }
        }

        [Fact]
        public void TheTeamGridsDictionaryButtonsPickARoleAndADepartmentIntoTheRow()
        {
            host.SignIn();
            PlugIn("WebService").GetProperty("s_Proj_id", Any).SetValue(null, Palette.Project);
            Func<Form> box = () => HostFixture.OpenForm(f => f.GetType().Name == "MessageBoxForm");
            // The team window of 建筑 (task 101) as SetTeamUsers.Run opens it; its 角色 and 部门 columns are dictionary columns (DicPopup).
            host.Post(() =>
            {
                var info = (DataSet)PlugIn("DataUtility").GetMethod("GetCatalogInfo", Any, null, new[] { typeof(int) }, null).Invoke(null, new object[] { 2 });
                var node = new TreeNode("建筑");
                new BIMDesignPanel.DesignNodeTag(node) { CatalogDataRow = info.Tables[0].Rows[0] };
                var f = new FrmTeamUsers(node) { Text = "设置项目成员" };
                f.LoadData();
                f.Show();
            });
            var frm = (FrmTeamUsers)HostFixture.WaitFor(() => box() ?? HostFixture.OpenForm(f => f is FrmTeamUsers), "the team window");
            Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
            var grid = (EZGridViewPanel)Field(frm, "gridView");
            try
            {
                var view = (DataGridView)All(grid.DevGridControl).First(c => c is DataGridView);
                HostFixture.WaitFor(() => host.OnUi(() => view.RowCount == 2), "the members");

                // The first member's 角色: its button opens the list of the model 角色 (FrmDicGridView); 校对人 ticked, OK.
                Button(view, "角色");
                var list = (FrmDicGridView)HostFixture.WaitFor(() => box() ?? HostFixture.OpenForm(f => f is FrmDicGridView), "the role list");
                Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
                var rows = (DataGridView)All(list.EZGridView.DevGridControl).First(c => c is DataGridView);
                HostFixture.WaitFor(() => host.OnUi(() => rows.RowCount == 3), "the roles");
                Click(rows, Array.IndexOf(Column(rows, "角色"), "校对人"), host.OnUi(() => rows.Columns.Cast<DataGridViewColumn>().First(c => c.Name == "checkcolumn").Index));
                host.OnUi(() => { ((Button)Field(list, "OkBtn")).PerformClick(); return 0; });
                HostFixture.WaitFor(() => HostFixture.OpenForm(f => f is FrmDicGridView) == null && Column(view, "角色")[0] == "校对人", "校对人 in the row");

                // Opened again and closed with 关闭: the role stays (the close button cancels, it does not clear).
                Button(view, "角色");
                list = (FrmDicGridView)HostFixture.WaitFor(() => box() ?? HostFixture.OpenForm(f => f is FrmDicGridView), "the role list");
                host.OnUi(() => { ((Button)Field(list, "CancelBtn")).PerformClick(); return 0; });
                HostFixture.WaitFor(() => HostFixture.OpenForm(f => f is FrmDicGridView) == null, "the closed role list");
                Assert.Equal("校对人", Column(view, "角色")[0]);

                // Its 部门: the department tree (FrmDicTreeView); OK with none checked is refused, 结构所 checked is taken.
                Button(view, "部门");
                var dic = (FrmDicTreeView)HostFixture.WaitFor(() => box() ?? HostFixture.OpenForm(f => f is FrmDicTreeView), "the department tree");
                Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
                var tree = (TreeView)((TreeList)Field(dic, "treeListView")).Controls[0];
                Assert.Equal(new[] { "建筑所", "结构所" }, host.OnUi(() => tree.Nodes.Cast<TreeNode>().Select(n => n.Text.Trim()).ToArray()));
                host.Post(() => ((Button)Field(dic, "buttonOK")).PerformClick());
                Assert.Equal("请至少选择一个行", host.CloseMessageBox());
                host.OnUi(() =>
                {
                    var at = new MouseEventArgs(MouseButtons.Left, 1, tree.Nodes[1].Bounds.X + 5, tree.Nodes[1].Bounds.Y + 5, 0);
                    typeof(Control).GetMethod("OnMouseDown", Any).Invoke(tree, new object[] { at });
                    typeof(Control).GetMethod("OnMouseClick", Any).Invoke(tree, new object[] { at });
                    ((Button)Field(dic, "buttonOK")).PerformClick();
                    return 0;
                });
                HostFixture.WaitFor(() => HostFixture.OpenForm(f => f is FrmDicTreeView) == null && Column(view, "部门")[0] == "结构所", "结构所 in the row");

                // The row holds both values (its 保存 is the team job's, TeamUsersTests).
                Assert.Equal(new[] { "校对人", "结构所" }, host.OnUi(() => new[] { grid.DevGridView.GetDataRow(0)["User_Role"].ToString(), grid.DevGridView.GetDataRow(0)["User_dept"].ToString() }));

                // 工作量 given a formula over two columns, one name ending the other: an edit of the row's 说明 computes it (102 - 101).
                host.OnUi(() => grid.DataModel.Columns.First(c => c.ColumnName == "User_Workload").DataFormula = "Nextworkitem_id-Workitem_id");
                Click(view, 0, host.OnUi(() => view.Columns.Cast<DataGridViewColumn>().First(c => c.Visible && c.HeaderText == "说明").Index));
                host.OnUi(() => view.Controls.OfType<TextEdit>().First(e => e.Visible).Text = "按公式");
                Assert.Equal("1", host.OnUi(() => grid.DevGridView.GetDataRow(0)["User_Workload"].ToString()));

                // 角色 again, 清空: the role is cleared.
                Button(view, "角色");
                list = (FrmDicGridView)HostFixture.WaitFor(() => box() ?? HostFixture.OpenForm(f => f is FrmDicGridView), "the role list");
                host.OnUi(() => { ((Button)Field(list, "ClearBtn")).PerformClick(); return 0; });
                HostFixture.WaitFor(() => HostFixture.OpenForm(f => f is FrmDicGridView) == null && Column(view, "角色")[0] == "", "the cleared role");
            }
            finally
            {
                host.OnUi(() =>
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f is FrmDicGridView || f is FrmDicTreeView).ToArray()) f.Close();
                    // The cell's editor closed first (it would take the focus back while the window goes).
                    grid.DevGridView.GetType().GetMethod("CloseEditor", Any).Invoke(grid.DevGridView, new object[] { false });
                    frm.Close();
                    return 0;
                });
            }
        }

        /// <summary>A click on the first row's cell under the header opens its editor; its button is clicked (the picker may open modal).</summary>
        private void Button(DataGridView view, string header)
        {
            int col = host.OnUi(() => view.Columns.Cast<DataGridViewColumn>().First(c => c.Visible && c.HeaderText == header).Index);
            Click(view, 0, col);
            var edit = HostFixture.WaitFor(() => host.OnUi(() => view.Controls.OfType<ButtonEdit>().FirstOrDefault(e => e.Visible && e.Bounds.IntersectsWith(view.GetCellDisplayRectangle(col, 0, false)))), "the cell's editor");
            Control button = host.OnUi(() => All(edit).First(c => c.GetType().Name == "EditorButtonControl"));
            host.Post(() => typeof(Control).GetMethod("OnClick", Any).Invoke(button, new object[] { EventArgs.Empty }));
        }

        private void Click(DataGridView view, int row, int col)
        {
            host.OnUi(() =>
            {
                view.CurrentCell = view.Rows[row].Cells[col];
                typeof(DataGridView).GetMethod("OnCellMouseClick", Any).Invoke(view, new object[]
                    { new DataGridViewCellMouseEventArgs(col, row, 5, 5, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)) });
                return 0;
            });
        }

        private string[] Column(DataGridView grid, string header)
        {
            return host.OnUi(() =>
            {
                int i = grid.Columns.Cast<DataGridViewColumn>().First(c => c.Visible && c.HeaderText == header).Index;
                return grid.Rows.Cast<DataGridViewRow>().Select(r => Convert.ToString(r.Cells[i].FormattedValue)).ToArray();
            });
        }

        private static object Field(object o, string name)
        {
            return o.GetType().GetField(name, Any).GetValue(o);
        }

        /// <summary>This tree's browser programs whose command line holds part.</summary>
        private static Process[] Browsers(string part)
        {
            string bin = Path.Combine(ServerFixture.RepoRoot, "bin") + "/";
            return Process.GetProcesses().Where(p => { string c = ModuleTests.CommandLine(p); return c.Contains(bin) && c.Contains("EzBrowser.exe") && c.Contains(part); }).ToArray();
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
