/*
 * Drives the tree's catalog commands (AddCatalog, ModifyCatalog, DeleteCatalog) by reflection into
 * the plug-in's ProjectMenu.ExecuteCmd. Each FrmCatalog dialog is answered with a typed name and
 * its accept button. Each result is checked in three places: the server's catalog list from
 * DataUtility.GetCatalogList, the children of the work-area root node, and the local directory
 * under the root's path. The second test changes the tree selection while a dialog is open, and
 * checks that the dialog still acts on the node it was opened on. Commands that open modal dialogs
 * are posted to the UI thread and never run synchronously, so the test thread can find and answer
 * those dialogs.
 */
extern alias plugin;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.AutoCAD.Windows;
using Xunit;
using BIMDesignPanel = plugin::SYNEVAN.FenraDex.Forms.BIMDesignPanel;
using BIMProjectPanel = plugin::SYNEVAN.FenraDex.Forms.BIMProjectPanel;
using FrmCatalog = plugin::SYNEVAN.FenraDex.Forms.FrmCatalog;
using PrjInitInfo = plugin::SYNEVAN.FenraDex.PrjInitInfo;

namespace FenraDex.Tests
{
    /// <summary>
    /// A catalog folder made (新建目录, AddCatalog), renamed (重命名目录, ModifyCatalog) and deleted (删除目录, DeleteCatalog)
    /// through the tree's commands: on the server, in the tree and as the local folder.
    /// </summary>
    [Collection("host")]
    public class FolderTests
    {
        /// <summary>
        /// Public and non-public, static and instance, so private form fields and static plug-in
        /// members are found with the same flags.
        /// </summary>
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
        private readonly HostFixture host;

        public FolderTests(HostFixture host)
        {
            this.host = host;
        }

        [Fact]
        public void AFolderIsMadeRenamedAndDeletedOnTheServerInTheTreeAndLocally()
        {
            // Signed in as FrmLogin does, in the seed's project; the palette and its 设计工作区 root as CatalogTests builds them.
            Type ws = PlugIn("WebService");
            host.SignIn();
            // The seed project is made current after sign-in, so the catalog calls below target
            // it.
            ws.GetProperty("s_Proj_id", Any).SetValue(null, Palette.Project);
            // Declared outside the UI lambda so that it can assign them and the finally block can
            // dispose the palette even if opening failed part way.
            PaletteSet palette = null;
            BIMProjectPanel projects = null;
            TreeView tree = null;
            TreeNode root = null;
            host.OnUi(() =>
            {
                projects = Palette.OpenInProject(out palette);
                // The root is the catalog node for id 1; it is added to the tree and selected, as
                // the commands act on the selected node.
                root = Palette.CatalogNode(projects, 1);
                tree = Palette.Tree(projects);
                tree.Nodes.Add(root);
                tree.SelectedNode = root;
                return 0;
            });
            // Uses the one-parameter overload with the same id 1 as the root and returns the
            // CatalogName of each row in the first table; it queries the server again on every
            // call.
            Func<string[]> onServer = () => host.OnUi(() => ((DataSet)PlugIn("DataUtility").GetMethods(Any).First(m => m.Name == "GetCatalogList" && m.GetParameters().Length == 1)
                .Invoke(null, new object[] { 1 })).Tables[0].Rows.Cast<DataRow>().Select(r => r["CatalogName"].ToString()).ToArray());
            // Searches only the root's direct children and returns null when the name is absent.
            Func<string, TreeNode> inTree = name => host.OnUi(() => root.Nodes.Cast<TreeNode>().FirstOrDefault(n => n.Text == name));
            // The root's local directory is taken once; each folder is expected directly beneath
            // it.
            string parentDir = host.OnUi(() => projects.DesignPanel.GetDirectoryPath(root));
            try
            {
                // 新建目录 under the root: the name typed in the dialog, OK.
                Run("新建目录", "AddCatalog", root, "图纸目录");
                // Matched by type name; every call looks at the currently open forms.
                Func<Form> box = () => HostFixture.OpenForm(f => f.GetType().Name == "MessageBoxForm");
                // A message box ends the wait early, since it means the command reported an error
                // instead of adding the node.
                HostFixture.WaitFor(() => box() != null || inTree("图纸目录") != null, "the new folder in the tree");
                Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
                TreeNode node = inTree("图纸目录");
                Assert.Contains("图纸目录", onServer());
                Assert.True(Directory.Exists(Path.Combine(parentDir, "图纸目录")));

                // 重命名目录 on it.
                host.OnUi(() => tree.SelectedNode = node);
                Run("重命名目录", "ModifyCatalog", node, "施工图纸");
                // CloseMessageBox returns the box's text, so the rename's success message is
                // checked and the box dismissed together.
                Assert.Equal("修改目录成功！", host.CloseMessageBox());
                Assert.Equal("施工图纸", host.OnUi(() => node.Text));
                Assert.Contains("施工图纸", onServer());
                Assert.DoesNotContain("图纸目录", onServer());
                // The old directory must be gone and the new one present, which shows a rename
                // rather than a copy.
                Assert.False(Directory.Exists(Path.Combine(parentDir, "图纸目录")));
                Assert.True(Directory.Exists(Path.Combine(parentDir, "施工图纸")));

                // 删除目录 on it, answered Yes.
                host.Post(() => Execute("删除目录", "DeleteCatalog", node));
                // The delete is posted because its Yes/No question is modal; WaitFor returns the
                // question form itself.
                Form question = HostFixture.WaitFor(box, "the delete question");
                // The "&" is stripped because a mnemonic marker may be part of the button text.
                host.Post(() => All(question).OfType<Button>().First(b => b.Text.Replace("&", "") == "Yes").PerformClick());
                // Ends when the node is detached from the tree, or when a different message box
                // (an error) appears after the question.
                HostFixture.WaitFor(() => host.OnUi(() => node.TreeView == null) || (box() != null && box() != question), "the folder gone from the tree");
                // If the node is still attached, the other box's text is the failure message.
                Assert.True(host.OnUi(() => node.TreeView == null), host.OnUi(() => node.TreeView == null) ? null : host.CloseMessageBox());
                Assert.DoesNotContain("施工图纸", onServer());
                Assert.False(Directory.Exists(Path.Combine(parentDir, "施工图纸")));
                string logs = Path.Combine(host.Server.DataDir, "cadlogs.json");
                // The server may be writing the log while it is read, so an IOException counts as
                // not yet; the closing quote makes the name match a whole JSON string value.
                HostFixture.WaitFor(() => { try { return File.ReadAllText(logs).Contains("施工图纸\""); } catch (IOException) { return false; } }, "the delete in the server's log");
            }
            finally
            {
                // Closes any dialog left open, then the panel and the palette, so later tests in
                // the "host" collection start clean.
                host.OnUi(() => { HostFixture.OpenForm(f => f is FrmCatalog)?.Close(); BIMProjectPanel.Close(); palette?.Dispose(); return 0; });
            }
        }

        [Fact]
        public void AFolderIsMadeAndRenamedUnderTheNodeItsDialogWasOpenedOnWhenAnotherNodeIsClickedMeanwhile()
        {
            Type ws = PlugIn("WebService");
            host.SignIn();
            ws.GetProperty("s_Proj_id", Any).SetValue(null, Palette.Project);
            PaletteSet palette = null;
            BIMProjectPanel projects = null;
            TreeView tree = null;
            TreeNode root = null;
            // Same palette and root set-up as the first test.
            host.OnUi(() =>
            {
                projects = Palette.OpenInProject(out palette);
                root = Palette.CatalogNode(projects, 1);
                tree = Palette.Tree(projects);
                tree.Nodes.Add(root);
                tree.SelectedNode = root;
                return 0;
            });
            Func<string, TreeNode> inTree = name => host.OnUi(() => root.Nodes.Cast<TreeNode>().FirstOrDefault(n => n.Text == name));
            Func<Form> box = () => HostFixture.OpenForm(f => f.GetType().Name == "MessageBoxForm");
            string parentDir = host.OnUi(() => projects.DesignPanel.GetDirectoryPath(root));
            // Kept outside the try so the finally block can delete whichever folders were created
            // before a failure.
            TreeNode other = null, node = null;
            try
            {
                // A folder 其他目录 under the root, to be clicked while the next dialogs are open.
                Run("新建目录", "AddCatalog", root, "其他目录");
                // This first folder only gives the tree a second node to click.
                HostFixture.WaitFor(() => box() != null || inTree("其他目录") != null, "the first folder in the tree");
                Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
                other = inTree("其他目录");

                // 新建目录 on the root; 其他目录 clicked before OK: the folder is made under the root, in the tree and locally.
                host.OnUi(() => tree.SelectedNode = root);
                // The click selects 其他目录 after the dialog opens and before OK.
                Run("新建目录", "AddCatalog", root, "图纸目录", () => tree.SelectedNode = other);
                HostFixture.WaitFor(() => box() != null || inTree("图纸目录") != null, "the new folder in the tree");
                Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
                node = inTree("图纸目录");
                Assert.True(Directory.Exists(Path.Combine(parentDir, "图纸目录")));
                // No child named 图纸目录 under 其他目录, in the tree or on disk, shows the new folder
                // went to the root where the dialog was opened.
                Assert.Equal(0, host.OnUi(() => other.Nodes.Cast<TreeNode>().Count(n => n.Text == "图纸目录")));
                Assert.False(Directory.Exists(Path.Combine(parentDir, "其他目录", "图纸目录")));

                // 重命名目录 on it; 其他目录 clicked before OK: its own folder is renamed, 其他目录's stays.
                host.OnUi(() => tree.SelectedNode = node);
                // Rename with 其他目录 selected before OK; the dialog's own node must still be the one
                // renamed.
                Run("重命名目录", "ModifyCatalog", node, "施工图纸", () => tree.SelectedNode = other);
                Assert.Equal("修改目录成功！", host.CloseMessageBox());
                Assert.Equal("施工图纸", host.OnUi(() => node.Text));
                Assert.True(Directory.Exists(Path.Combine(parentDir, "施工图纸")));
                // 其他目录's directory keeps its name, so the selection change did not redirect the
                // rename.
                Assert.True(Directory.Exists(Path.Combine(parentDir, "其他目录")));
            }
            finally
            {
                // Both folders deleted again (删除目录, answered Yes).
                foreach (TreeNode n in new[] { node, other }.Where(n => n != null && host.OnUi(() => n.TreeView != null)))
                {
                    while (box() != null) host.CloseMessageBox();
                    // Each remaining node is selected before its delete runs, and any leftover
                    // boxes are closed first so the next box found is this delete's question.
                    host.OnUi(() => tree.SelectedNode = n);
                    host.Post(() => Execute("删除目录", "DeleteCatalog", n));
                    Form question = HostFixture.WaitFor(box, "the delete question");
                    host.Post(() => All(question).OfType<Button>().First(b => b.Text.Replace("&", "") == "Yes").PerformClick());
                    // Same wait as in the first test: the node leaves the tree, or another box
                    // reports an error.
                    HostFixture.WaitFor(() => host.OnUi(() => n.TreeView == null) || (box() != null && box() != question), "the folder gone from the tree");
                }
                host.OnUi(() => { HostFixture.OpenForm(f => f is FrmCatalog)?.Close(); BIMProjectPanel.Close(); palette?.Dispose(); return 0; });
            }
        }

        /// <summary>Runs the command as the menu runs it and answers its FrmCatalog with the name.</summary>
        private void Run(string caption, string tag, TreeNode node, string name)
        {
            // A null click leaves the selection alone while the dialog is open.
            Run(caption, tag, node, name, null);
        }

        /// <summary>The same; meanwhile, before OK, the user's click on the tree (a new selection) when given.</summary>
        private void Run(string caption, string tag, TreeNode node, string name, Func<TreeNode> click)
        {
            // Posted, not run with OnUi, because the dialog is modal and would block until
            // answered.
            host.Post(() => Execute(caption, tag, node));
            Func<Form> box = () => HostFixture.OpenForm(f => f.GetType().Name == "MessageBoxForm");
            // Waits for the visible dialog or for a message box that the command may show in its
            // place.
            var frm = (FrmCatalog)HostFixture.WaitFor(() => box() ?? HostFixture.OpenForm(f => f is FrmCatalog && f.Visible), "the " + caption + " dialog");
            Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
            // The click runs on the UI thread between the dialog opening and OK.
            if (click != null) host.OnUi(click);
            // Posted because OK may open a modal message box, which callers then read with
            // CloseMessageBox.
            host.Post(() => { ((TextBox)typeof(FrmCatalog).GetField("txtName", Any).GetValue(frm)).Text = name; ((Button)frm.AcceptButton).PerformClick(); });
        }

        private static void Execute(string caption, string tag, TreeNode node)
        {
            // Picks the five-parameter overload and passes a menu item with the caption, the tag
            // twice, the node and null.
            PlugIn("ProjectMenu").GetMethods(Any).First(m => m.Name == "ExecuteCmd" && m.GetParameters().Length == 5)
                .Invoke(null, new object[] { new ToolStripMenuItem(caption), tag, tag, node, null });
        }

        private static System.Collections.Generic.IEnumerable<Control> All(Control parent)
        {
            // Recurses depth-first over child controls; the parent itself is not included.
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        private static Type PlugIn(string name)
        {
            // Throws if the named type is not in the plug-in assembly.
            return typeof(BIMDesignPanel).Assembly.GetType("SYNEVAN.FenraDex." + name, true);
        }
    }
}
