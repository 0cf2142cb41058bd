/*
 * Exercises the catalog tree's commands on a catalog imported from a local folder tree, all driven
 * by reflection on the UI thread. Each test calls SetUp first and TearDown in finally. SetUp and
 * TearDown bracket the shared state: the static project id, the plugin's init path, a fresh
 * project folder and the palette with its root node. Import writes three drawings with the AutoCAD
 * database API and brings them in through the folder picker. Commands run through Run, which posts
 * ProjectMenu.ExecuteCmd as the menu does; dialogs are driven through their private fields.
 * Results are checked three ways: against tree nodes, against local files, and against the
 * server's JSON tables, which are re-read on every call.
 */
extern alias plugin;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Windows;
using Newtonsoft.Json.Linq;
using Xunit;
using BIMDesignPanel = plugin::SYNEVAN.FenraDex.Forms.BIMDesignPanel;
using BIMProjectPanel = plugin::SYNEVAN.FenraDex.Forms.BIMProjectPanel;
using FrmDicGridView = plugin::SYNEVAN.FenraDex.Forms.FrmDicGridView;
using PrjInitInfo = plugin::SYNEVAN.FenraDex.PrjInitInfo;

namespace FenraDex.Tests
{
    /// <summary>
    /// The catalog tree's tools on a catalog imported from a local folder tree (导入图集, ImportCatalog): sort, attributes,
    /// history, lock/unlock, submit, export, the shortcut area and the view filters.
    /// </summary>
    [Collection("host")]
    public class CatalogToolsTests
    {
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
        private readonly HostFixture host;
        /// <summary>
        /// The plugin's BIMConfig type, set in SetUp and used by TearDown to undo the init path.
        /// </summary>
        private Type config;
        /// <summary>
        /// The project id in effect before SetUp, restored by TearDown.
        /// </summary>
        private object projID;
        /// <summary>
        /// The project folder, the source folder for imported drawings, and a random catalog name.
        /// The name is random so rows left from earlier runs cannot match.
        /// </summary>
        private string prjDir, srcDir, name;
        private PaletteSet palette;
        private BIMProjectPanel projects;
        private TreeView tree;
        private TreeNode root;

        public CatalogToolsTests(HostFixture host)
        {
            this.host = host;
        }

        /// <summary>
        /// A new delegate on each get; each call looks for an open message box and returns null if
        /// there is none.
        /// </summary>
        private Func<Form> Box { get { return () => HostFixture.OpenForm(f => f.GetType().Name == "MessageBoxForm"); } }

        [Fact]
        public void ALocalFolderTreeIsImportedAsCatalogsWithTheirFiles()
        {
            SetUp();
            try
            {
                // The sibling path also checks how the picker lists a second folder whose name
                // starts with this one.
                TreeNode node = Import(sibling: true);
                // Catalogs only yields active rows (Status 1), so rows deleted by earlier tests
                // are skipped.
                JObject cat = Catalogs().First(c => (string)c["CatalogName"] == name);
                // The 详图 sub-catalog must hang under the imported catalog's ID, not merely exist.
                JObject sub = Catalogs().First(c => (string)c["CatalogName"] == "详图" && (int)c["P_ID"] == (int)cat["ID"]);
                // FilesOf sorts by name, so the expected arrays can be written in a fixed order.
                Assert.Equal(new[] { "A-1.dwg", "B-2.dwg" }, FilesOf((int)cat["ID"]));
                Assert.Equal(new[] { "C-3.dwg" }, FilesOf((int)sub["ID"]));
                string local = host.OnUi(() => projects.DesignPanel.GetDirectoryPath(node));
                Assert.True(File.Exists(Path.Combine(local, "A-1.dwg")) && File.Exists(Path.Combine(local, "详图", "C-3.dwg")));
            }
            finally
            {
                TearDown();
            }
        }

        [Fact]
        public void ACatalogsChildrenAreSortedByNameTypeAndTimeAndTheOrderIsKept()
        {
            SetUp();
            // The plugin keeps the user's sort choice in this XML file; the test reads it and
            // deletes it afterwards.
            string saved = Path.Combine(ServerFixture.RepoRoot, "bin", "ColDesig", "UserSortOrder.xml");
            try
            {
                TreeNode node = Import();
                // The children are loaded first; otherwise the sort commands would have no nodes
                // to order.
                host.OnUi(() => { tree.SelectedNode = node; Reload(node); return 0; });
                Func<string> order = () => host.OnUi(() => string.Join(",", node.Nodes.Cast<TreeNode>().Select(n => n.Text)));
                Run("按文件名排序", "SortByFileName", node);
                // The folder stays ahead of the files; the names come ascending on the first run.
                HostFixture.WaitFor(() => order() == "详图,A-1.dwg,B-2.dwg", "the names in ascending order");
                Run("按文件名排序", "SortByFileName", node);
                // A second name sort on the same node flips the files to descending; the folder
                // still leads.
                HostFixture.WaitFor(() => order() == "详图,B-2.dwg,A-1.dwg", "the names in descending order");
                Run("按文件类型排序", "SortByFileType", node);
                // Type and time sorts are checked only through the saved LastSortType value (2 and
                // 3).
                HostFixture.WaitFor(() => File.ReadAllText(saved).Contains("<LastSortType>2</LastSortType>"), "the type sort kept");
                Run("按时间排序", "SortByTime", node);
                HostFixture.WaitFor(() => File.ReadAllText(saved).Contains("<LastSortType>3</LastSortType>"), "the time sort kept");
                // The right side moves nodes without a Tag to the end and keeps the rest in order,
                // since OrderBy is stable. Equality shows the time sort already puts every tagged
                // node ahead of the untagged ones.
                Assert.Equal(order(), host.OnUi(() => string.Join(",", node.Nodes.Cast<TreeNode>().OrderBy(n => n.Tag is null ? 1 : 0)
                    .Select(n => n.Text).ToArray())));
                Assert.Contains("<SortByNameOrder>ASC</SortByNameOrder>", File.ReadAllText(saved));
            }
            finally
            {
                TearDown();
                // The file and the cached data set in UserSortHelper's static ds are both cleared.
                // Otherwise a later test would start with this test's sort choice.
                File.Delete(saved);
                PlugIn("UserSortHelper").GetField("ds", Any).SetValue(null, null);
            }
        }

        [Fact]
        public void ACatalogsFilesAreSubmittedLockedAndUnlockedTogether()
        {
            SetUp();
            try
            {
                TreeNode node = Import();
                host.OnUi(() => { tree.SelectedNode = node; Reload(node); return 0; });
                // Each active file of the catalog shown as LockUser:VersionNo. CatalogID finds the
                // catalog by its random name.
                Func<string> lockers = () => string.Join(",", Table("files").Where(f => (int)f["CatalogID"] == CatalogID(name) && (int)f["Status"] == 1).Select(f => (string)f["LockUser"] + ":" + f["VersionNo"]));
                // Imported files are locked to the importer: nothing left to lock.
                Assert.Equal("10001:0,10001:0", lockers());
                Run("锁定图集", "LockCatalog", node);
                Assert.Equal("此图集中没有文件或文件都已被锁定！", host.CloseMessageBox());

                // 提交图集: the submit window lists the catalog's locked files; submitted (unchanged: no new version), unlocked.
                Run("提交图集", "CatalogSubmit", node);
                Form frm = HostFixture.WaitFor(() => Box() ?? HostFixture.OpenForm(f => f.GetType().Name == "FrmSubmitFile"), "the submit window");
                Assert.True(Box() == null, Box() == null ? null : host.CloseMessageBox());
                // These options are turned off so the submit only unlocks; a closure over the
                // foreach variable captures each option in turn.
                foreach (string option in new[] { "checkXlock", "cbCreatePrintFile", "cbCreatePreviewFile" }) host.OnUi(() => Field<CheckBox>(frm, option).Checked = false);
                host.OnUi(() => Field<CheckBox>(frm, "chkIncrementalDwg").Checked = true);
                // Posted, because the click shows a message box that would otherwise block the
                // test.
                host.Post(() => Field<Button>(frm, "btnOk").PerformClick());
                Assert.Equal("308504", host.CloseMessageBox());
                // An empty LockUser and an unchanged version 0 mean each file was unlocked without
                // a new version.
                HostFixture.WaitFor(() => lockers() == ":0,:0", "the files submitted unchanged and unlocked");

                // 锁定图集, then 解锁图集 with every file checked, confirmed.
                host.OnUi(() => { Reload(node); return 0; });
                Run("锁定图集", "LockCatalog", node);
                HostFixture.WaitFor(() => Box() != null || lockers() == "10001:0,10001:0", "the files locked");
                Assert.True(Box() == null, Box() == null ? null : host.CloseMessageBox());
                host.OnUi(() => { Reload(node); return 0; });
                Run("解锁图集", "UnlockCatalog", node);
                // Only a visible FrmUserSelectFiles counts, so a hidden instance left open does
                // not match.
                Form pick = HostFixture.WaitFor(() => Box() ?? HostFixture.OpenForm(f => f.GetType().Name == "FrmUserSelectFiles" && f.Visible), "the files to unlock");
                Assert.True(Box() == null, Box() == null ? null : host.CloseMessageBox());
                // The OK handler is private and is invoked directly with a null sender.
                host.Post(() => pick.GetType().GetMethod("btnOK_Click", Any).Invoke(pick, new object[] { null, EventArgs.Empty }));
                Answer("是否确定解锁所选中的文件");
                Assert.Equal("解锁完成！", host.CloseMessageBox());
                // Read at once, since the unlock finished before its message was closed.
                Assert.Equal(":0,:0", lockers());
            }
            finally
            {
                TearDown();
            }
        }

        [Fact]
        public void ACatalogsAttributesAndFileHistoryAreShownAndItsFilesExported()
        {
            SetUp();
            // A unique folder under the temp path; TearDown does not remove it, the finally block
            // does.
            string target = Path.Combine(Path.GetTempPath(), "FenraDex-Export-" + Guid.NewGuid().ToString("N"));
            try
            {
                TreeNode node = Import();
                host.OnUi(() => { tree.SelectedNode = node; Reload(node); return 0; });
                Run("目录属性", "CatalogAttribute", node);
                Form frm = HostFixture.WaitFor(() => HostFixture.OpenForm(f => f.GetType().Name == "FrmCatalogAttribute"), "the attributes");
                // Cells gives a "first cell=last cell" entry per row, which matches a name/value
                // row of the attribute grid.
                Assert.Contains("目录名称=" + name, Cells(Field<DataGridView>(frm, "dgvAttributes")));
                // Only the two drawings directly in the catalog are expected; C-3 is in 详图.
                Assert.Contains("文件数=2", Cells(Field<DataGridView>(frm, "dgvAttributes")));
                Run("目录历史", "CatalogHistory", node);
                frm = HostFixture.WaitFor(() => HostFixture.OpenForm(f => f.GetType().Name == "FrmHistoryVersion2"), "the history");
                // The history lists C-3 from the sub-catalog as well.
                Assert.Contains("FileName=C-3.dwg", Cells(Field<DataGridView>(frm, "dgvFiles")));

                // 导出图集 of the drawings the tree holds (详图's loaded too): OK with no folder (its own message), then into the folder.
                host.OnUi(() => { Reload(node.Nodes.Cast<TreeNode>().First(n => n.Text == "详图")); return 0; });
                Run("导出图集", "ExportCatalog", node);
                frm = HostFixture.WaitFor(() => HostFixture.OpenForm(f => f.GetType().Name == "FrmExportCatalog"), "the export window");
                // An OK with the path still empty has to give its own message rather than export.
                host.Post(() => Field<Button>(frm, "btnOK").PerformClick());
                Assert.Equal("请选择导出目录！", host.CloseMessageBox());
                host.OnUi(() => Field<TextBox>(frm, "txtPath").Text = target);
                host.Post(() => Field<Button>(frm, "btnOK").PerformClick());
                Assert.Equal("文件导出成功!", host.CloseMessageBox());
                // On failure the message lists every file that did land under the target.
                Assert.True(File.Exists(Path.Combine(target, "A-1.dwg")) && File.Exists(Path.Combine(target, "详图", "C-3.dwg")), string.Join(",", Directory.Exists(target) ? Directory.GetFiles(target, "*", SearchOption.AllDirectories) : new string[0]));
            }
            finally
            {
                TearDown();
                if (Directory.Exists(target)) Directory.Delete(target, true);
            }
        }

        [Fact]
        public void AllOfACatalogsDrawingsAreDeleted()
        {
            SetUp();
            try
            {
                TreeNode node = Import();
                host.OnUi(() => { tree.SelectedNode = node; Reload(node); return 0; });
                // 删除所有图纸: OK with nothing checked (its own message), then all checked, confirmed.
                Run("删除所有图纸(&A)", "BatchDeleteFile", node);
                Form pick = HostFixture.WaitFor(() => Box() ?? HostFixture.OpenForm(f => f.GetType().Name == "FrmUserSelectFiles" && f.Visible), "the files to delete");
                Assert.True(Box() == null, Box() == null ? null : host.CloseMessageBox());
                // Posted, because the handler shows a message box that blocks until the test
                // closes it.
                Action ok = () => host.Post(() => pick.GetType().GetMethod("btnOK_Click", Any).Invoke(pick, new object[] { null, EventArgs.Empty }));
                ok();
                Assert.Equal("没有选择可以删除的文件！", host.CloseMessageBox());
                // chkAll checks every file in the list at once.
                host.OnUi(() => Field<CheckBox>(pick, "chkAll").Checked = true);
                ok();
                Answer("确定要删除吗");
                Assert.Equal("已删除选择的文件！", host.CloseMessageBox());
                // Neither the server nor the tree keeps a drawing after the delete; folder nodes
                // may stay.
                Assert.Empty(FilesOf(CatalogID(name)));
                Assert.Empty(host.OnUi(() => node.Nodes.Cast<TreeNode>().Where(n => n.Text.EndsWith(".dwg")).ToArray()));
            }
            finally
            {
                TearDown();
            }
        }

        [Fact]
        public void ASubProjectFolderOpensAndItsDrawingsAreCopiedIntoWorkAreaFolders()
        {
            SetUp();
            // A 子项 folder and a target folder of our own in 设计工作区, put on the server.
            string token = host.Server.Login(), sub = "子项" + name, target = "目标" + name;
            // Adds a catalog under catalog 1 with catalogType 2 and the given nodeType. The
            // "results" field of the reply holds the new catalog's ID, used later to find and
            // delete it.
            Func<string, string, string> insert = (folder, nodeType) => (string)JObject.Parse(host.Server.Post("DataModelHandler.ashx", new NameValueCollection
                { { "m", "InsertCatalogData" }, { "BIMToken", token }, { "pCatalogID", "1" }, { "catalogName", folder }, { "prjGuid", Palette.Project }, { "catalogType", "2" }, { "nodeType", nodeType } }))["results"];
            // The target folder is added with a null nodeType; added[1] is its ID.
            var added = new[] { insert(sub, "子项"), insert(target, null) };
            // Finds a root child by text each time, so it also works after the tree has been
            // reloaded.
            Func<string, TreeNode> child = t => host.OnUi(() => root.Nodes.Cast<TreeNode>().First(n => n.Text == t));
            try
            {
                // 导入图集 into the 子项 folder; the folder opened again (its drawings' catalog listed, no message).
                host.OnUi(() => { Reload(root); tree.Nodes.Add(Palette.CatalogNode(projects, 5)); return 0; });
                Import(child(sub));
                // Open returns null when reopening the folder shows no message.
                Assert.Null(Open(child(sub)));
                Assert.Equal(name, host.OnUi(() => string.Join(",", child(sub).Nodes.Cast<TreeNode>().Select(n => n.Text))));

                // 复制分期 on it into the target folder: the tree refreshed, the copies' folders of the work area's type.
                Run("复制分期", "CopyPhaseFiles", child(sub));
                Form frm = HostFixture.WaitFor(() => Box() ?? HostFixture.OpenForm(f => f.GetType().Name == "FrmSelectCatalog" && f.Visible), "the catalog window");
                Assert.True(Box() == null, Box() == null ? null : host.CloseMessageBox());
                // The target is picked under the first node of the window's catalog tree.
                host.OnUi(() => Field<TreeView>(frm, "tvCatalogs").SelectedNode = Field<TreeView>(frm, "tvCatalogs").Nodes[0].Nodes.Cast<TreeNode>().First(n => n.Text == target));
                host.Post(Field<Button>(frm, "btnOK").PerformClick);
                Answer("复制到这个目录下");
                Assert.Equal("拷贝成功", host.CloseMessageBox());
                // The copy is found by its name under the target folder's ID. This tells it apart
                // from the catalog imported into the sub-project folder.
                JObject copy = Catalogs().First(c => (string)c["CatalogName"] == name && (int)c["P_ID"] == int.Parse(added[1]));
                JObject detail = Catalogs().First(c => (string)c["CatalogName"] == "详图" && (int)c["P_ID"] == (int)copy["ID"]);
                // Both copied catalogs have type 2, the type the target folder was given.
                Assert.Equal("2,2", copy["CatalogType"] + "," + detail["CatalogType"]);
                // The copy holds the two top-level drawings and its 详图 the third.
                Assert.Equal(new[] { "A-1.dwg", "B-2.dwg", "C-3.dwg" }, FilesOf((int)copy["ID"]).Concat(FilesOf((int)detail["ID"])));

                // 添加阶段 on the target folder: the phase folder made opens.
                host.OnUi(() => tree.SelectedNode = child(target));
                Run("添加阶段", "AddPhase", child(target));
                Form pick = HostFixture.WaitFor(() => Box() ?? HostFixture.OpenForm(f => f.GetType().Name == "FrmDicGridView" && f.Visible), "the phase picker");
                Assert.True(Box() == null, Box() == null ? null : host.CloseMessageBox());
                // The first phase row is ticked straight in its data row rather than by a click.
                DataRow row = host.OnUi(() => ((FrmDicGridView)pick).EZGridView.DevGridView.GetDataRow(0));
                host.OnUi(() => { row["checkcolumn"] = "true"; Field<Button>(pick, "OkBtn").PerformClick(); return 0; });
                // When a message box shows, the wait ends with root, so the next line can report
                // the message instead of timing out.
                TreeNode phase = HostFixture.WaitFor(() => Box() != null ? root : host.OnUi(() => child(target).Nodes.Cast<TreeNode>().FirstOrDefault(n => n.Text == (string)row["cfg_phase"])), "the phase folder");
                Assert.True(Box() == null, Box() == null ? null : host.CloseMessageBox());
                // The new phase catalog is stored under the target folder with NodeType "ZhuanYe".
                Assert.Equal("ZhuanYe", (string)Catalogs().First(c => (string)c["CatalogName"] == (string)row["cfg_phase"] && (int)c["P_ID"] == int.Parse(added[1]))["NodeType"]);
                Assert.Null(Open(phase));
            }
            finally
            {
                // Deletes the server folders this test added, even after a failure.
                foreach (string id in added) host.Server.Post("DataModelHandler.ashx", new NameValueCollection { { "m", "DeleteCatalog" }, { "BIMToken", token }, { "catalogID", id } });
                TearDown();
            }
        }

        [Fact]
        public void TheViewFiltersHideAndShowTheirRoots()
        {
            SetUp();
            // In the seed's second project (one work area), with check, finished, plot and built roots put on the server.
            const string second = "9c41e7d2-5b3a-4f68-8e1d-2a7b6c0f3d95";
            string token = host.Server.Login();
            Func<string, NameValueCollection> call = m => new NameValueCollection { { "m", m }, { "BIMToken", token } };
            var added = new List<string>();
            Func<string, ToolStripMenuItem> item = f => host.OnUi(() => Field<ToolStripMenuItem>(projects.DesignPanel, f));
            try
            {
                // Each "name:type" pair becomes a root catalog (parent 0) in the second project;
                // its ID is kept for deletion.
                foreach (var r in new[] { "校审区:4", "设计参考区:1", "图纸发布:9", "竣工图:8" }.Select(r => r.Split(':')))
                    added.Add((string)JObject.Parse(host.Server.Post("DataModelHandler.ashx", new NameValueCollection(call("InsertCatalogData"))
                        { { "pCatalogID", "0" }, { "catalogName", r[0] }, { "prjGuid", second }, { "catalogType", r[1] } }))["results"]);
                // Switches the static project id to the second project before the tree is loaded.
                PlugIn("WebService").GetProperty("s_Proj_id", Any).SetValue(null, second);
                host.OnUi(() =>
                {
                    Field<Control>(projects.DesignPanel, "PrjName").Text = "滨江办公楼";
                    // The panel's name label and project info are set by hand to match the
                    // project.
                    return projects.PrjInitInfo = new PrjInitInfo(second) { PrjName = "滨江办公楼", PrjCode = "P2026-002" };
                });
                // The whole tree; then the "···" menu opened.
                Func<string> roots = () => host.OnUi(() => string.Join(",", tree.Nodes.Cast<TreeNode>().Select(n => n.Text)));
                LoadTree();
                // Invokes the private Opening handler with null arguments to set up the filter
                // items as the "···" menu does.
                Action open = () => host.OnUi(() => typeof(BIMDesignPanel).GetMethod("FilterMenu_Opening", Any).Invoke(projects.DesignPanel, new object[] { null, null }));
                open();
                Assert.Equal("设计工作区,校审区,设计参考区,图纸发布,竣工图,快捷区", roots());
                // The two hide items' texts name the roots they hide.
                Assert.Equal("校审 校审区,完成图 设计参考区", item("HideCheckRootsMenuItem").Text + "," + item("HideXrefRootMenuItem").Text);
                foreach (string f in new[] { "HideCheckRootsMenuItem", "HideXrefRootMenuItem" }) host.OnUi(() => { item(f).PerformClick(); return 0; });
                Assert.Equal("设计工作区,快捷区", roots());
                // The menu opened again (twice) with the roots hidden: unticking brings each back.
                open();
                open();
                foreach (string f in new[] { "HideCheckRootsMenuItem", "HideXrefRootMenuItem" }) host.OnUi(() => { item(f).PerformClick(); return 0; });
                // The unhidden roots come back ahead of 设计工作区, so the order differs from the first
                // load.
                Assert.Equal("校审区,设计参考区,设计工作区,图纸发布,竣工图,快捷区", roots());
                // 只显示协同: the tree reloaded for the collaboration catalogs, then for all again.
                host.OnUi(() => { item("CollabOnlyMenuItem").PerformClick(); return 0; });
                // m_ReflashType is "2" while only collaboration catalogs are shown and null once
                // all are shown again.
                Assert.Equal("2", Field<string>(projects.DesignPanel, "m_ReflashType"));
                host.OnUi(() => { item("CollabOnlyMenuItem").PerformClick(); return 0; });
                Assert.Null(Field<string>(projects.DesignPanel, "m_ReflashType"));
                Assert.Equal("设计工作区,校审区,设计参考区,图纸发布,竣工图,快捷区", roots());
            }
            finally
            {
                // Setting Checked does not run the click handlers; it only clears the ticks on the
                // panel's items for later tests.
                foreach (string f in new[] { "CollabOnlyMenuItem", "HideXrefRootMenuItem", "HideCheckRootsMenuItem" }) host.OnUi(() => item(f).Checked = false);
                foreach (string id in added) host.Server.Post("DataModelHandler.ashx", new NameValueCollection(call("DeleteCatalog")) { { "catalogID", id } });
                TearDown();
            }
        }

        [Fact]
        public void ACatalogIsAddedToTheShortcutAreaAndRemoved()
        {
            SetUp();
            try
            {
                LoadTree();
                // The catalog context menu is kept in a private field of the design panel.
                var catalogMenu = Field<ContextMenuStrip>(projects.DesignPanel, "CatalogNodeContextMenu");
                // The catalog menu's local items, as built for the selected node; one of them clicked.
                Action<TreeNode, string> click = (node, text) => host.Post(() =>
                {
                    tree.SelectedNode = node;
                    catalogMenu.Items.Clear();
                    typeof(BIMDesignPanel).GetMethod("AppendCatalogExtraMenuItems", Any).Invoke(projects.DesignPanel, new object[] { node });
                    catalogMenu.Items.Cast<ToolStripItem>().First(i => i.Text == text).PerformClick();
                });
                // The 快捷区 root node, kept in a private field of the panel.
                TreeNode shortcuts = Field<TreeNode>(projects.DesignPanel, "m_ShortcutNode");
                TreeNode work = host.OnUi(() => tree.Nodes.Cast<TreeNode>().First(n => n.Text == "设计工作区"));
                // Reloads the work area only when its children are not yet there, so they are not
                // added twice.
                host.OnUi(() => { if (work.Nodes.Cast<TreeNode>().All(n => n.Text != "建筑")) Reload(work); return 0; });
                click(host.OnUi(() => work.Nodes.Cast<TreeNode>().First(n => n.Text == "结构")), "添加快捷方式");
                Form input = HostFixture.WaitFor(() => HostFixture.OpenForm(f => f.GetType().Name == "FrmInput" && f.Visible), "the shortcut's name");
                // A blank name is refused with a message that starts with 请输入.
                host.OnUi(() => Field<TextBox>(input, "Input").Text = " ");
                host.Post(() => Field<Button>(input, "btnOK").PerformClick());
                Assert.StartsWith("请输入", host.CloseMessageBox());
                host.OnUi(() => Field<TextBox>(input, "Input").Text = "结构常用图纸");
                host.Post(() => Field<Button>(input, "btnOK").PerformClick());
                HostFixture.WaitFor(() => host.OnUi(() => shortcuts.Nodes.Count) == 1, "the shortcut in the tree");
                // The server keeps exactly one row for the shortcut, for user 10001 and catalog 3
                // (结构), under the given name.
                Assert.Equal(new[] { "10001:3:结构常用图纸" }, Table("shortcuts").Select(r => r["UserID"] + ":" + r["CatalogID"] + ":" + r["FolderName"]).ToArray());
                Assert.Equal("结构常用图纸", host.OnUi(() => shortcuts.Nodes[0].Text));

                // The area opened (which reloads it from the server): the shortcut under its name; 删除快捷方式 from the node's own menu, confirmed.
                TreeNode shortcut = host.OnUi(() => { shortcuts.Expand(); return shortcuts.Nodes[0]; });
                Assert.Equal("结构常用图纸", host.OnUi(() => shortcut.Text));
                // (Mono's Show(control, ...) leaves SourceControl unset, which Windows sets: set as there.)
                host.Post(() =>
                {
                    tree.SelectedNode = shortcut;
                    typeof(ContextMenuStrip).GetMethod("SetSourceControl", Any).Invoke(shortcut.ContextMenuStrip, new object[] { tree });
                    shortcut.ContextMenuStrip.Show(tree, 0, 0);
                });
                // Waits until the node's menu holds the delete item, since it is shown posted.
                ToolStripItem delete = HostFixture.WaitFor(() => host.OnUi(() => shortcut.ContextMenuStrip.Items.Cast<ToolStripItem>().FirstOrDefault(i => i.Text == "删除快捷方式")), "删除快捷方式 in the node's menu");
                host.Post(delete.PerformClick);
                Answer("确定要删除该快捷方式吗");
                HostFixture.WaitFor(() => host.OnUi(() => shortcuts.Nodes.Count) == 0, "the shortcut removed from the tree");
                Assert.Empty(Table("shortcuts"));
            }
            finally
            {
                // A shortcut left by a failed step would show in every later tree's 快捷区.
                host.Server.Post("DataModelHandler.ashx", new NameValueCollection { { "m", "delFldr" }, { "prjGuid", "10001" }, { "catalogid", "3" }, { "BIMToken", host.Server.Login() } });
                TearDown();
            }
        }

        /// <summary>The whole tree, as the project's refresh loads it into the project's local folder.</summary>
        private void LoadTree()
        {
            host.OnUi(() =>
            {
                // The project folder is made first because the refresh loads into it;
                // CreateDirectory does nothing if the folder exists.
                Directory.CreateDirectory((string)typeof(BIMDesignPanel).GetProperty("ProjectDirectoryPath").GetValue(projects.DesignPanel));
                projects.DesignPanel.ReflashProjectTree();
                return 0;
            });
        }

        /// <summary>Signed in in the seed's project with a local project folder, the palette and its 设计工作区 root loaded.</summary>
        private void SetUp()
        {
            host.SignIn();
            // The current id is saved so TearDown can restore it for later tests.
            projID = PlugIn("WebService").GetProperty("s_Proj_id", Any).GetValue(null);
            PlugIn("WebService").GetProperty("s_Proj_id", Any).SetValue(null, Palette.Project);
            config = PlugIn("BIMConfig");
            // Outside the temp folders, whose files are not uploaded.
            prjDir = ServerFixture.ProjectFolder("FenraDex-Tools-");
            // Points the plugin's init path at the fresh project folder.
            config.GetMethod("SetFenraDexInitPath", Any).Invoke(null, new object[] { prjDir });
            // A six-character random suffix keeps each test's catalog name unique.
            name = "图集" + Guid.NewGuid().ToString("N").Substring(0, 6);
            srcDir = Path.Combine(Path.GetTempPath(), "FenraDex-Src-" + Guid.NewGuid().ToString("N"));
            host.OnUi(() =>
            {
                projects = Palette.OpenInProject(out palette);
                root = Palette.CatalogNode(projects, 1);
                tree = Palette.Tree(projects);
                tree.Nodes.Add(root);
                // The root's children are loaded before any command runs on them.
                Reload(root);
                tree.SelectedNode = root;
                // Under Mono, a tree that scrolls on expand while the progress window's thread reads the X events can wait for
                // ever for its scroll's expose event.
                tree.BeginUpdate();
                return 0;
            });
        }

        private void TearDown()
        {
            host.OnUi(() =>
            {
                // The plugin's forms are copied with ToArray first, because closing them changes
                // OpenForms.
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Namespace.StartsWith("SYNEVAN")).ToArray()) f.Close();
                // EndUpdate pairs with SetUp's BeginUpdate.
                tree.EndUpdate();
                BIMProjectPanel.Close();
                palette?.Dispose();
                return 0;
            });
            ((Microsoft.Win32.RegistryKey)config.GetMethod("GetFenraDexRegistryKey", Any).Invoke(null, new object[] { true })).DeleteValue("initpath", false);
            // Clears the cached init path, so the plugin does not keep using the deleted folder.
            config.GetField("s_initPath", Any).SetValue(null, null);
            PlugIn("WebService").GetProperty("s_Proj_id", Any).SetValue(null, projID);
            // Removes both folders this test made, together with their contents.
            foreach (string d in new[] { prjDir, srcDir }) if (Directory.Exists(d)) Directory.Delete(d, true);
        }

        /// <summary>
        /// 导入图集 on the root (or the node given): the folder picker's OK with nothing chosen (its own message), then the local folder
        /// name\{A-1,B-2}.dwg, name\详图\C-3.dwg clicked in the picker (with sibling, after a sibling name-b that is checked and taken
        /// off again) and OK. Returns the new catalog's node.
        /// </summary>
        private TreeNode Import(TreeNode at = null, bool sibling = false)
        {
            // Without a node, the import goes under the 设计工作区 root.
            at = at ?? root;
            // Creates the catalog folder and its 详图 subfolder in one call.
            Directory.CreateDirectory(Path.Combine(srcDir, name, "详图"));
            host.OnUi(() =>
            {
                foreach (string f in new[] { "A-1.dwg", "B-2.dwg", "详图/C-3.dwg" })
                {
                    // A new drawing in memory, not opened as a document. Each file gets one text
                    // entity with its base name and is then saved to the source folder.
                    using (var db = new Database(true, true))
                    {
                        using (Transaction tr = db.TransactionManager.StartTransaction())
                        {
                            var model = (BlockTableRecord)tr.GetObject(((BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead))[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                            var t = new DBText { TextString = Path.GetFileNameWithoutExtension(f), Position = new Point3d(0, 0, 0) };
                            model.AppendEntity(t);
                            tr.AddNewlyCreatedDBObject(t, true);
                            tr.Commit();
                        }
                        // "详图/C-3.dwg" is combined as given, so C-3 is saved in the 详图 subfolder.
                        db.SaveAs(Path.Combine(srcDir, name, f), DwgVersion.Current);
                    }
                }
                return 0;
            });
            host.OnUi(() => tree.SelectedNode = at);
            Run("导入图集", "ImportCatalog", at);
            Form frm = HostFixture.WaitFor(() => Box() ?? HostFixture.OpenForm(f => f.GetType().Name == "FrmSelectFolders" && f.Visible), "the folder picker");
            Assert.True(Box() == null, Box() == null ? null : host.CloseMessageBox());
            // An OK with no folder chosen has to give its own message.
            host.Post(() => Field<Button>(frm, "btn_ok").PerformClick());
            Assert.Equal("请至少选择一个目录！", host.CloseMessageBox());
            host.OnUi(() =>
            {
                var picker = Field<TreeView>(frm, "tv_pathtree");
                // The node's Name carries the folder's full path; its Text is only the folder
                // name.
                var folder = new TreeNode(name) { Name = Path.Combine(srcDir, name) };
                picker.Nodes.Add(folder);
                if (sibling)
                {
                    // A sibling whose name starts with the folder's, clicked first: both stay listed; a double click takes it off.
                    var other = new TreeNode(name + "-b") { Name = Path.Combine(srcDir, name + "-b") };
                    picker.Nodes.Add(other);
                    // OnNodeMouseClick is protected, so the click is raised by reflection.
                    typeof(TreeView).GetMethod("OnNodeMouseClick", Any).Invoke(picker, new object[] { new TreeNodeMouseClickEventArgs(other, MouseButtons.Left, 1, 0, 0) });
                }
                typeof(TreeView).GetMethod("OnNodeMouseClick", Any).Invoke(picker, new object[] { new TreeNodeMouseClickEventArgs(folder, MouseButtons.Left, 1, 0, 0) });
                if (sibling)
                {
                    var paths = Field<ListView>(frm, "lv_paths");
                    // Both folders are listed, the sibling first, even though one name starts with
                    // the other.
                    Assert.Equal(new[] { name + "-b", name }, paths.Items.Cast<ListViewItem>().Select(i => i.Text));
                    paths.Items[0].Selected = true;
                    // The double-click handler removes the selected path, the sibling, from the
                    // list.
                    frm.GetType().GetMethod("lv_paths_DoubleClick", Any).Invoke(frm, new object[] { paths, EventArgs.Empty });
                }
                return 0;
            });
            host.Post(() => Field<Button>(frm, "btn_ok").PerformClick());
            Assert.Equal("图集导入成功!", host.CloseMessageBox());
            // Throws if the new catalog's node did not appear under the node it was imported into.
            return host.OnUi(() => at.Nodes.Cast<TreeNode>().First(n => n.Text == name));
        }

        /// <summary>Loads the node's children from the server as the tree's refresh does.</summary>
        private void Reload(TreeNode node)
        {
            // The five-parameter overload is picked and called with the node, empty event args and
            // three flags.
            typeof(BIMDesignPanel).GetMethods(Any).First(m => m.Name == "CreateChildCatalogTreeView" && m.GetParameters().Length == 5)
                .Invoke(projects.DesignPanel, new object[] { node, EventArgs.Empty, false, true, false });
        }

        /// <summary>Reloads the node as Reload does, posted; returns the message it shows, or null.</summary>
        private string Open(TreeNode node)
        {
            // Posted so a message box the reload shows does not block the test.
            host.Post(() => Reload(node));
            // This empty call returns only after the UI thread has handled the posted reload
            // queued ahead of it.
            host.OnUi(() => 0);
            return Box() == null ? null : host.CloseMessageBox();
        }

        /// <summary>Answers Yes/OK to the next question, which must contain the words.</summary>
        private void Answer(string words)
        {
            // Fails with the words in its message if no box appears in time.
            Form q = HostFixture.WaitFor(Box, "the question " + words);
            host.OnUi(() =>
            {
                string text = Field<string>(q, "msgbox_text");
                Assert.True(text.Contains(words), text);
                // The recursive lambda has to be declared as null first, so its body can call
                // itself.
                Func<Control, IEnumerable<Control>> all = null;
                all = c => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(all(x)));
                // The "&" is stripped because button texts may carry a mnemonic.
                all(q).OfType<Button>().First(b => new[] { "OK", "Yes" }.Contains(b.Text.Replace("&", ""))).PerformClick();
                return 0;
            });
        }

        /// <summary>The grid's cells as column=value.</summary>
        private string[] Cells(DataGridView grid)
        {
            // Two entries per row: each cell as "column name=value", then "first cell=last cell".
            return host.OnUi(() => grid.Rows.Cast<DataGridViewRow>().SelectMany(r => r.Cells.Cast<DataGridViewCell>()
                .Select(c => grid.Columns[c.ColumnIndex].Name + "=" + c.FormattedValue)).Concat(grid.Rows.Cast<DataGridViewRow>()
                .Select(r => r.Cells[0].FormattedValue + "=" + r.Cells[grid.ColumnCount - 1].FormattedValue)).ToArray());
        }

        private int CatalogID(string catalog)
        {
            // Throws if no active catalog has that name.
            return (int)Catalogs().First(c => (string)c["CatalogName"] == catalog)["ID"];
        }

        private T Field<T>(object o, string field)
        {
            // Reads any field of the object's type by reflection, non-public fields included.
            return (T)o.GetType().GetField(field, Any).GetValue(o);
        }

        /// <summary>Runs a tree command as the menu runs it, on the node.</summary>
        private void Run(string text, string tag, TreeNode node)
        {
            // Posted, because commands often open modal windows; the five-parameter ExecuteCmd is
            // picked, as the menu calls it.
            host.Post(() => PlugIn("ProjectMenu").GetMethods(Any).First(m => m.Name == "ExecuteCmd" && m.GetParameters().Length == 5)
                .Invoke(null, new object[] { new ToolStripMenuItem(text), tag, tag, node, null }));
        }

        private IEnumerable<JObject> Catalogs()
        {
            // Only rows with Status 1 count as existing catalogs.
            return Table("catalogs").Where(c => (int)c["Status"] == 1);
        }

        private string[] FilesOf(int catalogID)
        {
            // Only active files of the catalog, their names sorted.
            return Table("files").Where(f => (int)f["CatalogID"] == catalogID && (int)f["Status"] == 1).Select(f => (string)f["FileName"]).OrderBy(n => n).ToArray();
        }

        /// <summary>A table of the server's data folder.</summary>
        private IEnumerable<JObject> Table(string table)
        {
            // Re-reads the table file on each call, so the server's latest writes are seen.
            return JObject.Parse(File.ReadAllText(Path.Combine(host.Server.DataDir, table + ".json")))["rows"].Children<JObject>();
        }

        private static Type PlugIn(string name)
        {
            // throwOnError is true, so a wrong type name fails at once.
            return typeof(BIMDesignPanel).Assembly.GetType("SYNEVAN.FenraDex." + name, true);
        }
    }
}
