/*
 * Checks that the catalog menu's 下载文件 command lists a catalog's drawings and its sub-catalog's
 * drawings in the download dialog. The test signs in and adds one uniquely named drawing to each
 * catalog directly on the server. On the host's UI thread it then builds a two-level catalog tree
 * in the palette and selects the lower node. It posts the menu command and waits for the dialog or
 * a message box, whichever appears first. Finally it reads the full paths of the dialog's checked
 * nodes.
 */
extern alias plugin;
using System;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.AutoCAD.Windows;
using Newtonsoft.Json.Linq;
using Xunit;
using BIMDesignPanel = plugin::SYNEVAN.FenraDex.Forms.BIMDesignPanel;
using BIMProjectPanel = plugin::SYNEVAN.FenraDex.Forms.BIMProjectPanel;
using FrmDownloadPlotFiles = plugin::SYNEVAN.FenraDex.Forms.FrmDownloadPlotFiles;
using PrjInitInfo = plugin::SYNEVAN.FenraDex.PrjInitInfo;

namespace FenraDex.Tests
{
    /// <summary>
    /// Downloading a catalog's files (下载文件, DownloadPlotFiles): the catalog's drawings and those of its sub-catalogs, as the server
    /// lists the catalog's subtree, in the download dialog's tree.
    /// </summary>
    [Collection("host")]
    public class FormsTests
    {
        /// <summary>
        /// One flag set finds public and non-public, static and instance members, so the same
        /// constant reaches private fields such as treeViewFile and static properties such as
        /// s_Proj_id.
        /// </summary>
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
        private readonly HostFixture host;

        public FormsTests(HostFixture host)
        {
            this.host = host;
        }

        [Fact]
        public void TheDownloadDialogListsTheCatalogsDrawingsAndThoseOfItsSubCatalogs()
        {
            // Signed in as FrmLogin does, in the seed's project; a drawing in 建筑 and one in its sub-catalog 平面图.
            Type ws = PlugIn("WebService");
            host.SignIn();
            // The property is static, so the target is null.
            ws.GetProperty("s_Proj_id", Any).SetValue(null, Palette.Project);
            // The token is used for the test's own server calls. The six-character tag makes the
            // file names unique, so the path assertions cannot match drawings added on other runs.
            string token = host.Server.Login(), tag = Guid.NewGuid().ToString("N").Substring(0, 6);
            foreach (var file in new[] { new { Catalog = 2, Name = "JZ-" + tag + ".dwg" }, new { Catalog = 4, Name = "PM-" + tag + ".dwg" } })
            {
                // The datatable argument is a JSON array holding one row, with keys named after
                // the service's parameters; the thumbnail affix is left empty.
                JObject reply = JObject.Parse(host.Server.Post("FileService.asmx", new NameValueCollection { { "m", "EnterpriseServices.AddFile2" }, { "BIMToken", token },
                    { "datatable", new JArray(new JObject { ["@CatalogID"] = file.Catalog, ["@FileName"] = file.Name, ["@ThumbAffixID"] = "" }).ToString() } }));
                // The server's message becomes the failure text when ok is false.
                Assert.True((bool)reply["ok"], (string)reply["message"]);
            }

            // The palette as ShowBimPanel joins it; 设计工作区 and 建筑 made from their server rows as the design tree makes them,
            // 建筑 selected; 下载文件 run as the catalog menu runs it.
            PaletteSet palette = null;
            TreeNode catalog = null;
            // OnUi needs a return value, hence the dummy 0.
            host.OnUi(() =>
            {
                var projects = Palette.OpenInProject(out palette);
                var tree = Palette.Tree(projects);
                TreeNode parent = null;
                // Id 1 goes under the tree's root, then id 2 goes under it, so after the loop
                // catalog holds the id 2 node, and that node is selected.
                foreach (int id in new[] { 1, 2 })
                {
                    catalog = Palette.CatalogNode(projects, id);
                    (parent == null ? tree.Nodes : parent.Nodes).Add(catalog);
                    parent = catalog;
                }
                tree.SelectedNode = catalog;
                return 0;
            });
            // Post, not OnUi, because the command may open a modal dialog that would block the
            // call. ExecuteCmd is picked by name and by having five parameters.
            host.Post(() => PlugIn("ProjectMenu").GetMethods(Any).First(m => m.Name == "ExecuteCmd" && m.GetParameters().Length == 5)
                .Invoke(null, new object[] { new ToolStripMenuItem("下载文件"), "DownloadPlotFiles", "DownloadPlotFiles", catalog, null }));
            Func<Form> box = () => HostFixture.OpenForm(f => f.GetType().Name == "MessageBoxForm");
            // A message box also ends the wait, so a failed command fails the test with the box's
            // text rather than a timeout.
            var frm = (FrmDownloadPlotFiles)HostFixture.WaitFor(() => box() != null ? (Form)box() : HostFixture.OpenForm(f => f is FrmDownloadPlotFiles), "the download dialog");
            // The message is only built when a box is open; building it closes the box and returns
            // its text.
            Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
            try
            {
                var files = (TreeView)frm.GetType().GetField("treeViewFile", Any).GetValue(frm);
                // Only checked nodes count. FullPath joins node texts with the tree's path
                // separator, which the expected backslash paths assume.
                string[] paths = host.OnUi(() => Flatten(files.Nodes).Where(n => n.Checked).Select(n => n.FullPath).ToArray());
                Assert.Contains(@"设计工作区\建筑\JZ-" + tag + ".dwg", paths);
                Assert.Contains(@"设计工作区\建筑\平面图\PM-" + tag + ".dwg", paths);
                Assert.Equal("下载文件", host.OnUi(() => frm.Text));
            }
            finally
            {
                // The palette may still be null if the UI block threw before OpenInProject
                // assigned it.
                host.OnUi(() => { frm.Close(); BIMProjectPanel.Close(); palette?.Dispose(); return 0; });
            }
        }

        private static System.Collections.Generic.IEnumerable<TreeNode> Flatten(TreeNodeCollection nodes)
        {
            // Yields each node before its descendants, covering the whole tree.
            return nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Flatten(n.Nodes)));
        }

        private static Type PlugIn(string name)
        {
            // Passing true makes a wrong name throw instead of returning null.
            return typeof(BIMDesignPanel).Assembly.GetType("SYNEVAN.FenraDex." + name, true);
        }
    }
}
