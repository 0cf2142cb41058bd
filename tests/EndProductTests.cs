extern alias plugin;
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using Newtonsoft.Json.Linq;
using FrmSubmitEndProduct = plugin::SYNEVAN.FenraDex.Forms.FrmSubmitEndProduct;
using FrmExportEndProduct = plugin::SYNEVAN.FenraDex.Forms.FrmExportEndProduct;

namespace FenraDex.Tests
{
    /// <summary>
    /// End products: 提交成果 (SubmitEndProduct) and 导出成果 (ExportEndProduct), run as their menu rows run them on
    /// a drawing that CheckInTests' set-up puts on the server and in the tree.
    /// </summary>
    [Collection("host")]
    public class EndProductTests
    {
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
        private readonly HostFixture host;
        private readonly CheckInTests ci;
        private readonly Func<Form> box = () => HostFixture.OpenForm(f => f.GetType().Name == "MessageBoxForm");

        public EndProductTests(HostFixture host)
        {
            this.host = host;
            ci = new CheckInTests(host);
        }

        [Fact]
        public void EndProductWindowsRefuseAnEmptyChoice()
        {
            ci.SetUp();
            try
            {
                host.OnUi(() => ci.tree.SelectedNode = ci.node);
                // In the base version, the submit is refused while the drawing's work item has no reviewer.
                CheckInTests.PlugIn("WebService").GetField("s_isBaseVersion", Any).SetValue(null, true);
                ci.Run("提交成果", "SubmitEndProduct", ci.node);
                Assert.Equal("未设置参与提交成果的人员！", host.CloseMessageBox());
                CheckInTests.PlugIn("WebService").GetField("s_isBaseVersion", Any).SetValue(null, false);
                // Each window opens on the drawing; nothing chosen is refused.
                foreach (var job in new[] { new[] { "提交成果", "SubmitEndProduct", "treeView2", "btnSubmit", "请选择上传的文件。" },
                    new[] { "导出成果", "ExportEndProduct", "treeView", "btnOk", "请选择要导出的CAD文件！" } })
                {
                    ci.Run(job[0], job[1], ci.node);
                    Form frm = HostFixture.WaitFor(() => box() ?? HostFixture.OpenForm(f => f is FrmSubmitEndProduct || f is FrmExportEndProduct), "the " + job[1] + " window");
                    Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
                    Func<string, object> field = n => frm.GetType().GetField(n, Any).GetValue(frm);
                    if (frm is FrmExportEndProduct)
                    {
                        host.Post(() =>
                        {
                            foreach (string c in new[] { "chkBaseFile", "chkProjectFile", "chkCfgCol", "chkConfig" }) ((CheckBox)field(c)).Checked = false;
                            ((Button)field(job[3])).PerformClick();
                        });
                        Assert.Equal("请选择导出的类型！", host.CloseMessageBox());
                        host.OnUi(() => ((CheckBox)field("chkBaseFile")).Checked = true);
                    }
                    host.Post(() =>
                    {
                        foreach (TreeNode n in All(((TreeView)field(job[2])).Nodes)) n.Checked = false;
                        ((Button)field(job[3])).PerformClick();
                    });
                    Assert.Equal(job[4], host.CloseMessageBox());
                    host.OnUi(() => { frm.Close(); return 0; });
                }
            }
            finally
            {
                CheckInTests.PlugIn("WebService").GetField("s_isBaseVersion", Any).SetValue(null, false);
                host.OnUi(() => { HostFixture.OpenForm(f => f is FrmSubmitEndProduct || f is FrmExportEndProduct)?.Close(); return 0; });
                ci.TearDown();
            }
        }

        [Fact]
        public void ATickedDrawingIsSubmittedAsAnEndProduct()
        {
            ci.SetUp();
            try
            {
                Func<string, object> field = OpenSubmitWindow();
                host.Post(() =>
                {
                    foreach (TreeNode n in All(((TreeView)field("treeView2")).Nodes)) n.Checked = n.Text == ci.name;
                    ((CheckBox)field("cbSubmitFile")).Checked = false;
                    ((Button)field("btnSubmit")).PerformClick();
                });
                Assert.Equal("提交成功。", host.CloseMessageBox());
                // The drawing's new version is an end product; its copy in the check area is linked to that version.
                Func<string, JToken[]> rows = t => JObject.Parse(File.ReadAllText(Path.Combine(host.Server.DataDir, t + ".json")))["rows"].ToArray();
                JToken drawing = rows("files").Single(f => (int)f["ID"] == ci.fileID);
                JToken copy = rows("files").Single(f => f["LinkFileID"]?.ToString() == ci.fileID.ToString());
                Assert.Equal("1", drawing["VersionNo"].ToString());
                Assert.Equal(new[] { "6", ci.name, "1", drawing["AffixID"].ToString() },
                    new[] { "CatalogID", "FileName", "LinkVersionNo", "AffixID" }.Select(c => copy[c].ToString()));
                Assert.Contains(rows("epversions"), v => (int)v["FileID"] == ci.fileID && (int)v["VersionNo"] == 1);
            }
            finally
            {
                host.OnUi(() => { HostFixture.OpenForm(f => f is FrmSubmitEndProduct)?.Close(); return 0; });
                ci.TearDown();
            }
        }

        [Fact]
        public void WithTheSubmitBoxTickedTheDrawingStopsAtItsDataEntity()
        {
            ci.SetUp();
            try
            {
                Func<string, object> field = OpenSubmitWindow();
                // The box (提交成果) stands ticked: the flow setting has no data model, so the file counts as completed.
                Assert.True(host.OnUi(() => ((CheckBox)field("cbSubmitFile")).Visible && ((CheckBox)field("cbSubmitFile")).Checked));
                host.Post(() =>
                {
                    foreach (TreeNode n in All(((TreeView)field("treeView2")).Nodes)) n.Checked = n.Text == ci.name;
                    ((Button)field("btnSubmit")).PerformClick();
                });
                // The drawing's new version is uploaded; then its workflow data entity is asked for with the data model that
                // InitWf clears for a completed file, and the server knows no such model: no entity, no process file, no copy.
                Assert.Equal("上传失败。数据模型不存在: ", host.CloseMessageBox());
                Func<string, JToken[]> rows = t => File.Exists(Path.Combine(host.Server.DataDir, t + ".json"))
                    ? JObject.Parse(File.ReadAllText(Path.Combine(host.Server.DataDir, t + ".json")))["rows"].ToArray() : new JToken[0];
                Assert.Equal("1", rows("files").Single(f => (int)f["ID"] == ci.fileID)["VersionNo"].ToString());
                Assert.DoesNotContain(rows("files"), f => f["LinkFileID"]?.ToString() == ci.fileID.ToString());
                Assert.DoesNotContain(rows("wfprocessfiles"), p => p["LinkFileID"]?.ToString() == ci.fileID.ToString());
            }
            finally
            {
                host.OnUi(() => { HostFixture.OpenForm(f => f is FrmSubmitEndProduct)?.Close(); return 0; });
                ci.TearDown();
            }
        }

        [Fact]
        public void ATickedDrawingIsExportedToTheChosenFolder()
        {
            ci.SetUp();
            string folder = ServerFixture.ProjectFolder("FenraDex-Export-");
            Exception shown = null;
            try
            {
                // Run on the work area's root, whose drawings the window lists.
                TreeNode root = host.OnUi(() => ci.tree.SelectedNode = ci.node.Parent);
                ci.Run("导出成果", "ExportEndProduct", root);
                var frm = (FrmExportEndProduct)HostFixture.WaitFor(() => box() ?? HostFixture.OpenForm(f => f is FrmExportEndProduct), "the export window");
                Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
                Func<string, object> field = n => typeof(FrmExportEndProduct).GetField(n, Any).GetValue(frm);
                host.Post(() =>
                {
                    foreach (TreeNode n in All(((TreeView)field("treeView")).Nodes)) n.Checked = n.Text == ci.name;
                    try { ((Button)field("btnOk")).PerformClick(); } catch (Exception ex) { shown = ex; }
                });
                // The folder is chosen in the picker; the drawing, not in the local folder yet, is downloaded and copied there under
                // the root's name. Then the folder is opened in a file manager, which Mono finds none of here (README).
                Form picker = HostFixture.WaitFor(() => HostFixture.OpenForm(f => f.Text == "Browse For Folder" && f.Visible), "the folder picker");
                host.OnUi(() =>
                {
                    typeof(FolderBrowserDialog).GetField("selectedPath", Any).SetValue(picker.GetType().GetField("owner", Any).GetValue(picker), folder);
                    return picker.DialogResult = DialogResult.OK;
                });
                HostFixture.WaitFor(() => shown != null || HostFixture.OpenForm(f => f is FrmExportEndProduct) == null, "the export");
                Assert.True(shown == null || shown.StackTrace.Contains("Process.Start"), shown?.ToString());
                Assert.Equal(File.ReadAllBytes(Path.Combine(Path.GetTempPath(), ci.name)), File.ReadAllBytes(Path.Combine(folder, root.Text, ci.name)));
            }
            finally
            {
                host.OnUi(() => { HostFixture.OpenForm(f => f is FrmExportEndProduct)?.Close(); return 0; });
                ci.TearDown();
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
            }
        }

        /// <summary>Opens 提交成果 on the drawing, its local copy the server's latest (the set-up's seed drawing), with the check area's
        /// root in the tree beside the work area, as the project's roots are loaded; the window's fields.</summary>
        private Func<string, object> OpenSubmitWindow()
        {
            host.OnUi(() => { ci.tree.Nodes.Add(Palette.CatalogNode(ci.projects, 6)); ci.tree.SelectedNode = ci.node; return 0; });
            string local = host.OnUi(() => ci.projects.DesignPanel.GetFilePath(ci.node));
            Directory.CreateDirectory(Path.GetDirectoryName(local));
            File.Copy(Path.Combine(Path.GetTempPath(), ci.name), local);
            ci.Run("提交成果", "SubmitEndProduct", ci.node);
            var frm = (FrmSubmitEndProduct)HostFixture.WaitFor(() => box() ?? HostFixture.OpenForm(f => f is FrmSubmitEndProduct), "the submit window");
            Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
            return n => typeof(FrmSubmitEndProduct).GetField(n, Any).GetValue(frm);
        }

        private static System.Collections.Generic.IEnumerable<TreeNode> All(TreeNodeCollection nodes)
        {
            return nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(All(n.Nodes)));
        }
    }
}
