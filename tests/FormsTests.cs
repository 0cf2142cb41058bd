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
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
        private const string Project = "3f6d2b8a-1c4e-4a57-9b2d-6e0f8c1a2b34";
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
            ws.GetProperty("s_Proj_id", Any).SetValue(null, Project);
            string token = host.Server.Login(), tag = Guid.NewGuid().ToString("N").Substring(0, 6);
            foreach (var file in new[] { new { Catalog = 2, Name = "JZ-" + tag + ".dwg" }, new { Catalog = 4, Name = "PM-" + tag + ".dwg" } })
            {
                JObject reply = JObject.Parse(host.Server.Post("FileService.asmx", new NameValueCollection { { "m", "EnterpriseServices.AddFile2" }, { "BIMToken", token },
                    { "datatable", new JArray(new JObject { ["@CatalogID"] = file.Catalog, ["@FileName"] = file.Name, ["@ThumbAffixID"] = "" }).ToString() } }));
                Assert.True((bool)reply["ok"], (string)reply["message"]);
            }

            // The palette as ShowBimPanel joins it; 设计工作区 and 建筑 made from their server rows as the design tree makes them,
            // 建筑 selected; 下载文件 run as the catalog menu runs it.
            PaletteSet palette = null;
            TreeNode catalog = null;
            host.OnUi(() =>
            {
                var modules = (DataSet)PlugIn("DataService").GetMethod("GetCadModules", new[] { typeof(bool) }).Invoke(null, new object[] { true });
                var projects = new BIMProjectPanel();
                palette = new PaletteSet("FenraDex") { Visible = true, Dock = DockSides.Right };
                palette.Add("FenraDex", projects);
                projects.InitMultiTabs(modules);
                ((Control)typeof(BIMDesignPanel).GetField("PrjName", Any).GetValue(projects.DesignPanel)).Text = "示例项目";
                projects.PrjInitInfo = new PrjInitInfo(Project) { PrjName = "示例项目", PrjCode = "P2026-001" };
                var tree = (TreeView)typeof(BIMDesignPanel).GetField("CatalogTreeView", Any).GetValue(projects.DesignPanel);
                TreeNode parent = null;
                foreach (int id in new[] { 1, 2 })
                {
                    var info = (DataSet)PlugIn("DataUtility").GetMethod("GetCatalogInfo", Any, null, new[] { typeof(int) }, null).Invoke(null, new object[] { id });
                    catalog = (TreeNode)typeof(BIMDesignPanel).GetMethod("CreateCatalogTreeNode", Any, null, new[] { typeof(DataRow) }, null).Invoke(projects.DesignPanel, new object[] { info.Tables[0].Rows[0] });
                    (parent == null ? tree.Nodes : parent.Nodes).Add(catalog);
                    parent = catalog;
                }
                tree.SelectedNode = catalog;
                return 0;
            });
            host.Post(() => PlugIn("ProjectMenu").GetMethods(Any).First(m => m.Name == "ExecuteCmd" && m.GetParameters().Length == 5)
                .Invoke(null, new object[] { new ToolStripMenuItem("下载文件"), "DownloadPlotFiles", "DownloadPlotFiles", catalog, null }));
            Func<Form> box = () => HostFixture.OpenForm(f => f.GetType().Name == "MessageBoxForm");
            var frm = (FrmDownloadPlotFiles)HostFixture.WaitFor(() => box() != null ? (Form)box() : HostFixture.OpenForm(f => f is FrmDownloadPlotFiles), "the download dialog");
            Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
            try
            {
                var files = (TreeView)frm.GetType().GetField("treeViewFile", Any).GetValue(frm);
                string[] paths = host.OnUi(() => Flatten(files.Nodes).Where(n => n.Checked).Select(n => n.FullPath).ToArray());
                Assert.Contains(@"设计工作区\建筑\JZ-" + tag + ".dwg", paths);
                Assert.Contains(@"设计工作区\建筑\平面图\PM-" + tag + ".dwg", paths);
                Assert.Equal("下载文件", host.OnUi(() => frm.Text));
            }
            finally
            {
                host.OnUi(() => { frm.Close(); BIMProjectPanel.Close(); palette?.Dispose(); return 0; });
            }
        }

        private static System.Collections.Generic.IEnumerable<TreeNode> Flatten(TreeNodeCollection nodes)
        {
            return nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Flatten(n.Nodes)));
        }

        private static Type PlugIn(string name)
        {
            return typeof(BIMDesignPanel).Assembly.GetType("SYNEVAN.FenraDex." + name, true);
        }
    }
}
