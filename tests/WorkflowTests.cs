extern alias plugin;
using System;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.AutoCAD.Windows;
using Newtonsoft.Json.Linq;
using Xunit;
using BIMDesignPanel = plugin::SYNEVAN.FenraDex.Forms.BIMDesignPanel;
using BIMProjectPanel = plugin::SYNEVAN.FenraDex.Forms.BIMProjectPanel;
using FrmViewWorkflow = plugin::SYNEVAN.FenraDex.Forms.FrmViewWorkflow;

namespace FenraDex.Tests
{
    /// <summary>
    /// Workflow jobs: starting a catalog / collaboration / check flow (up to the flow service, whose address and method names are
    /// hidden strings), a drawing's workflow tasks (ViewWorkflow) and the replacement of a drawing in a running check flow.
    /// </summary>
    [Collection("host")]
    public class WorkflowTests
    {
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
        private readonly HostFixture host;

        public WorkflowTests(HostFixture host)
        {
            this.host = host;
        }

        [Fact]
        public void FlowsWithoutSettingsAreRefusedAndTheCollaborationFlowCreatesItsDataBeforeTheFlowService()
        {
            host.SignIn();
            PlugIn("WebService").GetProperty("s_Proj_id", Any).SetValue(null, Palette.Project);
            PaletteSet palette = null;
            TreeNode root = null;
            host.OnUi(() =>
            {
                BIMProjectPanel projects = Palette.OpenInProject(out palette);
                root = Palette.CatalogNode(projects, 1);
                Palette.Tree(projects).Nodes.Add(root);
                return 0;
            });
            string wfdata = Path.Combine(host.Server.DataDir, "wfdata.json");
            Func<int> entities = () => File.Exists(wfdata) ? ((JArray)JObject.Parse(File.ReadAllText(wfdata))["rows"]).Count : 0;
            // The CAD menu's row of the command (CadApp.ExecuteMenuCommand sets it), whose CommandID names the flow setting.
            FieldInfo navRow = PlugIn("CADExt.CadApp").GetField("s_CurrentNavRow", Any);
            try
            {
                // No flow set for the catalog, for a menu without a row, for a check menu.
                Run("发起流程", "CreateWfInstance", root);
                Assert.Equal("未找到目录对应的流程", host.CloseMessageBox());
                Run("发起协同提资", "CreateCoopFileFlow", root);
                Assert.Equal("未配置工作流程", host.CloseMessageBox());
                Run("发起校审", "CreateCheckFileFlow", root);
                Assert.Equal("未配置校审流程", host.CloseMessageBox());

                // The menu wf-coop's collaboration flow: its data entity is made on the server, then the flow service is asked.
                int before = entities();
                var menus = new DataTable();
                menus.Columns.Add("CommandID");
                menus.Rows.Add("wf-coop");
                navRow.SetValue(null, menus.Rows[0]);
                Run("发起协同提资", "CreateCoopFileFlow", root);
                Assert.Contains("不支持的方法", host.CloseMessageBox());
                Assert.Equal(before + 1, entities());
            }
            finally
            {
                navRow.SetValue(null, null);
                host.OnUi(() => { BIMProjectPanel.Close(); palette?.Dispose(); return 0; });
            }
        }

        [Fact]
        public void ADrawingsWorkflowTasksAreShownAndItsFileIsReplacedInTheRunningCheckFlow()
        {
            var ci = new CheckInTests(host);
            ci.SetUp();
            Func<Form> box = () => HostFixture.OpenForm(f => f.GetType().Name == "MessageBoxForm");
            try
            {
                // Not yet in a workflow.
                Run("查看工作流", "ViewWorkflow", ci.node);
                Assert.Equal("该图纸没有关联的工作流任务！", host.CloseMessageBox());
                Run("替换批注文件", "UpdateWfCheckFile", ci.node);
                ci.Answer(box, "替换");
                Assert.Equal("当前文件未存在于校审流程中，无法进行替换操作。", host.CloseMessageBox());

                // 补传发起流程数据: no work item of the drawing in the check, collaboration or component flows; OK with none chosen.
                Run("补传发起流程数据", "UpdateWTaskFile", ci.node);
                Form pick = HostFixture.WaitFor(() => box() ?? HostFixture.OpenForm(f => f.GetType().Name == "FrmSelectWfInstance"), "the work item list");
                Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
                host.Post(() => ((Button)pick.GetType().GetField("btnOK", Any).GetValue(pick)).PerformClick());
                Assert.Equal("请选择一条记录！", host.CloseMessageBox());
                host.OnUi(() => { pick.Close(); return 0; });

                // The drawing in a running check flow's task, as a process-file row of the data model 流程文件.
                var ps = new JArray();
                foreach (var p in new[] { new[] { "LinkFileID", ci.fileID.ToString() }, new[] { "workitemid", "501" }, new[] { "FlowName", "图纸校审流程" },
                    new[] { "TaskName", "校对" }, new[] { "FILE_STATE", "运行中" }, new[] { "FileName", ci.name } })
                {
                    ps.Add(new JObject { ["Name"] = p[0], ["OldValue"] = p[1], ["AutoSet"] = "1" });
                }
                JObject made = JObject.Parse(host.Server.Post("DataModelHandler.ashx", new NameValueCollection { { "m", "CreateDataViewRow" },
                    { "dataId", "c2a94e61-3f0d-4b7a-8e15-6d9b2f4a7c30" }, { "autoSave", "1" }, { "params", ps.ToString() }, { "BIMToken", ci.token } }));
                Assert.True((bool)made["ok"], (string)made["message"]);

                Run("查看工作流", "ViewWorkflow", ci.node);
                var frm = (FrmViewWorkflow)HostFixture.WaitFor(() => box() ?? HostFixture.OpenForm(f => f is FrmViewWorkflow), "the workflow window");
                Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
                var grid = (DataGridView)typeof(FrmViewWorkflow).GetField("dgvWorkflow", Any).GetValue(frm);
                Assert.Equal("校对", host.OnUi(() => ((DataTable)grid.DataSource).Rows[0]["TaskName"].ToString()));
                host.OnUi(() => { frm.Close(); return 0; });

                // 替换批注文件 on the drawing fetched to its local path: uploaded again, and the task's attachment is the new one.
                ci.Run("获取最新版本", "GetLatestVersion", ci.node);
                Assert.Equal("更新图纸成功!", host.CloseMessageBox());
                Run("替换批注文件", "UpdateWfCheckFile", ci.node);
                ci.Answer(box, "替换");
                Assert.Equal("替换文件操作成功。", host.CloseMessageBox());
                JObject row = (JObject)((JArray)JObject.Parse(File.ReadAllText(Path.Combine(host.Server.DataDir, "wfprocessfiles.json")))["rows"])
                    .First(r => (string)r["LinkFileID"] == ci.fileID.ToString());
                Assert.Equal(ci.name, (string)row["FileName"]);
                HostFixture.WaitFor(() => File.Exists(Path.Combine(host.Server.DataDir, "files", (string)row["AffixID"])), "the uploaded drawing");
            }
            finally
            {
                host.OnUi(() => { HostFixture.OpenForm(f => f is FrmViewWorkflow)?.Close(); return 0; });
                ci.TearDown();
            }
        }

        [Fact]
        public void AWorkflowOperationNewerThanTheUsersLastTimeIsAnnouncedAndTheTimeIsKept()
        {
            host.SignIn();
            Type setting = PlugIn("BIMSetting");
            Action<string> set = v => host.OnUi(() => setting.GetMethod("SetSetting", new[] { typeof(string), typeof(string) }).Invoke(null, new object[] { "DSNOTIFY_10001", v }));
            PaletteSet palette = null;
            BIMProjectPanel projects = host.OnUi(() => Palette.Open(out palette));
            try
            {
                // The user last looked before the seed's operation 7001; the notification timer ticks.
                set("2026-03-01 00:00:00");
                host.OnUi(() => typeof(BIMProjectPanel).GetMethod("timWfNotify_Tick", Any).Invoke(projects, new object[] { null, EventArgs.Empty }));
                Form note = HostFixture.WaitFor(() => HostFixture.OpenForm(f => f.GetType().Name == "FrmNotify"), "the notification");
                Assert.Equal("管理员 于 2026-03-02 10:00:00 发送提资提请", host.OnUi(() => ((LinkLabel)note.GetType().GetField("Label", Any).GetValue(note)).Text.Trim()));
                host.OnUi(() => { note.Close(); return 0; });
                string kept = host.OnUi(() => (string)setting.GetMethod("GetSetting", new[] { typeof(string) }).Invoke(null, new object[] { "DSNOTIFY_10001" }));
                Assert.True(DateTime.Parse(kept) > new DateTime(2026, 3, 2, 10, 0, 0), kept);
            }
            finally
            {
                host.OnUi(() => { HostFixture.OpenForm(f => f.GetType().Name == "FrmNotify")?.Close(); BIMProjectPanel.Close(); palette?.Dispose(); return 0; });
            }
        }

        [Fact]
        public void TheWorkflowTabShowsTheNewestTaskWithItsOpinionsAndTakesATaskFromTheFlowList()
        {
            host.SignIn();
            PaletteSet palette = null;
            BIMProjectPanel projects = host.OnUi(() => Palette.Open(out palette));
            try
            {
                // The task view that the settings read at sign-in name; the 工作流 tab picked.
                host.OnUi(() => PlugIn("BIMConfig").GetMethod("InitConfigCache", Any).Invoke(null, null));
                host.OnUi(() => projects.TabCtr.SelectedTab = projects.TabCtr.TabPages.Cast<TabPage>().First(p => p.Text == "工作流"));
                object panel = projects.WorkflowPanel;
                var tree = (TreeView)panel.GetType().GetField("_TreeView", Any).GetValue(panel);
                Assert.Equal(new[] { "建筑平面图校审 - 校对" }, host.OnUi(() => tree.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray()));
                Assert.Equal("校对 张工: 请核对轴网尺寸", host.OnUi(() => ((TextBox)panel.GetType().GetField("_AdviceText", Any).GetValue(panel)).Text));

                // The list button's flow list (FrmWfList): the task in 在办箱 by its number, flow, step, sender, time and project, taken with OK; the tab shows it again under that caption.
                host.Post(() => panel.GetType().GetMethod("ShowWfList").Invoke(panel, null));
                Form list = HostFixture.WaitFor(() => HostFixture.OpenForm(f => f.GetType().Name == "FrmWfList" && f.Visible), "the flow list");
                var grid = (DataGridView)HostFixture.WaitFor(() => host.OnUi(() => All(list).OfType<DataGridView>().FirstOrDefault(g => g.RowCount == 1)), "the task in the list");
                Assert.Equal("1 建筑平面图校审 校对 张工 2026/03/02 09:30:00 示例项目", host.OnUi(() => string.Join(" ", grid.Rows[0].Cells.Cast<DataGridViewCell>().Select(c => c.FormattedValue))));
                host.Post(() => ((Button)list.GetType().GetField("m_btOK", Any).GetValue(list)).PerformClick());
                HostFixture.WaitFor(() => host.OnUi(() => (string)panel.GetType().GetProperty("WfButtonText").GetValue(panel)) == "我发起的流程", "the list's task on the tab");
                Assert.Equal(new[] { "建筑平面图校审 - 校对" }, host.OnUi(() => tree.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray()));
            }
            finally
            {
                host.OnUi(() => { HostFixture.OpenForm(f => f.GetType().Name == "FrmWfList")?.Close(); BIMProjectPanel.Close(); palette?.Dispose(); return 0; });
            }
        }

        [Fact]
        public void ADataNodesMenuOffersItsModelsWorkflowsAndStartsOneUpToTheFlowService()
        {
            host.SignIn();
            PaletteSet palette = null;
            BIMProjectPanel projects = null;
            TreeNode pageNode = null;
            Func<string, ToolStripMenuItem> menu = title => host.OnUi(() =>
            {
                // The tree's right click on the data node: the menu prepared with the workflows of the page's model (wfdata's: seed).
                TreeNode data = pageNode.Nodes.Cast<TreeNode>().First(n => n.Text == title);
                Palette.Tree(projects).SelectedNode = data;
                typeof(BIMDesignPanel).GetMethod("PrepareDataNodeMenu", Any).Invoke(projects.DesignPanel, null);
                return data.ContextMenuStrip.Items.OfType<ToolStripMenuItem>().Single(i => i.Name.StartsWith("WorkflowMenu_"));
            });
            try
            {
                host.OnUi(() =>
                {
                    projects = Palette.OpenInProject(out palette);
                    TreeNode root = Palette.CatalogNode(projects, 1);
                    Palette.Tree(projects).Nodes.Add(root);
                    root.Expand();
                    // A page node of the model (an entity row of the catalog) with two data rows: its placeholder cleared and the rows
                    // added as its load adds them; expanded, it keeps its view permission.
                    var page = new DataTable();
                    foreach (string c in new[] { "DwgName", "ArcAttachFileID", "TableName" }) page.Columns.Add(c);
                    page.Rows.Add("协同提资", "", "5d0e7c1a-8b24-4f3e-9a61-2c7f0b9e4d18");
                    typeof(BIMDesignPanel).GetMethod("CreateEntityCatalogTreeNode", Any).Invoke(projects.DesignPanel, new object[] { root, page.Rows[0] });
                    pageNode = root.Nodes.Cast<TreeNode>().Last();
                    pageNode.Nodes.Clear();
                    var rows = new DataTable();
                    foreach (string c in new[] { "Title", "DataID", "DATA_PERM" }) rows.Columns.Add(c);
                    rows.Rows.Add("提资单1", "1", "all");
                    rows.Rows.Add("提资单2", "2", "add");
                    foreach (DataRow r in rows.Rows)
                    {
                        typeof(BIMDesignPanel).GetMethod("CreateNewProjectPageNode", Any).Invoke(projects.DesignPanel, new object[] { pageNode, r, "Title" });
                    }
                    pageNode.Expand();
                    return 0;
                });
                // A row the user may not modify: the item is there, disabled; one he may: enabled, once, and its click asks the flow
                // service to start the flow (the handler has no catch: the exception reaches the host's loop).
                Assert.False(host.OnUi(() => menu("提资单2").Enabled));
                ToolStripMenuItem item = menu("提资单1");
                Assert.Equal(new object[] { "协同提资流程", "coop-flow-1", true }, host.OnUi(() => new object[] { item.Text, item.Tag, item.Enabled }));
                Exception stop = host.OnUi(() => { try { item.PerformClick(); return null; } catch (Exception e) { return e; } });
                Assert.Contains("不支持的方法", stop?.Message);
            }
            finally
            {
                host.OnUi(() => { BIMProjectPanel.Close(); palette?.Dispose(); return 0; });
            }
        }

        [Fact]
        public void ADispatchThatBansBackupsChecksOnlyTheSelectedRootsNotAnUnselectedStartUserRoot()
        {
            // The send window of a dispatch (FrmSendWorkItem) whose activity bans backups (BanBackup "0"): its tree holds the
            // start-user root 发起人 and the root 建筑所; only 建筑所 is selected.
            Type form = PlugIn("Forms.FrmSendWorkItem");
            Form frm = null;
            var start = new TreeNode("发起人") { Tag = new System.Collections.Generic.Dictionary<string, object> { { "Name", "发起人" }, { "StartUser", "1" } } };
            var dept = new TreeNode("建筑所") { Tag = new System.Collections.Generic.Dictionary<string, object> { { "Name", "建筑所" } } };
            object verified = null;
            try
            {
                host.Post(() =>
                {
                    frm = (Form)Activator.CreateInstance(form, 1, (int)Enum.Parse(PlugIn("Forms.TaskType"), "Dispatch"));
                    form.GetField("wfActivityInfoTable", Any).SetValue(frm, new System.Collections.Generic.Dictionary<string, object> { { "BanBackup", "0" } });
                    var roots = (System.Collections.Generic.List<TreeNode>)form.GetField("rootNodes", Any).GetValue(frm);
                    roots.Add(start);
                    roots.Add(dept);
                    verified = form.GetMethod("VerifyData", Any).Invoke(frm, new object[] { new System.Collections.Generic.List<TreeNode> { dept } });
                });
                Func<Form> box = () => HostFixture.OpenForm(f => f.GetType().Name == "MessageBoxForm");
                HostFixture.WaitFor(() => verified != null || box() != null, "the check");
                Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
                Assert.Equal(true, verified);
            }
            finally
            {
                host.OnUi(() => { frm?.Dispose(); return 0; });
            }
        }

        /// <summary>Runs the command as a menu row runs it, on the node.</summary>
        private void Run(string text, string tag, TreeNode node)
        {
            host.Post(() => PlugIn("ProjectMenu").GetMethods(Any).First(m => m.Name == "ExecuteCmd" && m.GetParameters().Length == 5)
                .Invoke(null, new object[] { new ToolStripMenuItem(text), tag, tag, node, null }));
        }

        private static System.Collections.Generic.IEnumerable<Control> All(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        private static Type PlugIn(string name)
        {
            return typeof(BIMDesignPanel).Assembly.GetType("SYNEVAN.FenraDex." + name, true);
        }
    }
}
