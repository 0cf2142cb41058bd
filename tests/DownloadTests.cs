/*
 * Checks that running the download command on the 建筑 node copies a newly added drawing from the
 * server into a chosen folder. The test uploads known bytes as a drawing in catalog 4 and opens
 * the dialog from the menu command. Through the form's private fields, it ticks only that drawing,
 * sets the folder and clicks OK. It then checks the completion message and compares the file's
 * bytes with the upload.
 */
extern alias plugin;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Xunit;
using FrmDownloadPlotFiles = plugin::SYNEVAN.FenraDex.Forms.FrmDownloadPlotFiles;

namespace FenraDex.Tests
{
    /// <summary>
    /// 下载文件 (DownloadPlotFiles) on 建筑 downloads a drawing of its sub-catalog 平面图 that has no local copy into the chosen folder.
    /// </summary>
    public partial class CheckInTests
    {
        [Fact]
        public void TheDownloadDialogDownloadsASubCatalogsDrawingWithNoLocalCopyIntoTheChosenFolder()
        {
            SetUp();
            // The random suffix keeps the name unique, so ticking by node text matches only this
            // drawing.
            string pm = "PM-" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".dwg", folder = Path.Combine(prjDir, "下载");
            byte[] content = Encoding.UTF8.GetBytes("平面图 " + pm);
            Call("EnterpriseServices.AddFile2", new JObject { ["@CatalogID"] = 4, ["@FileName"] = pm, ["@ThumbAffixID"] = Upload(pm, content) });
            Directory.CreateDirectory(folder);
            Func<Form> box = () => HostFixture.OpenForm(f => f.GetType().Name == "MessageBoxForm");
            try
            {
                // 下载文件 on 建筑 as the catalog menu runs it; in the dialog only the new drawing stays ticked, the folder is chosen.
                TreeNode building = host.OnUi(() => node.Parent.Nodes.Cast<TreeNode>().First(n => n.Text == "建筑"));
                Run("下载文件", "DownloadPlotFiles", building);
                var frm = (FrmDownloadPlotFiles)HostFixture.WaitFor(() => box() != null ? box() : HostFixture.OpenForm(f => f is FrmDownloadPlotFiles), "the download dialog");
                // The failure text is built only when a box is open, and building it closes that
                // box.
                Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
                host.OnUi(() =>
                {
                    var files = (TreeView)frm.GetType().GetField("treeViewFile", Any).GetValue(frm);
                    // Flatten reaches nodes at every depth, and every node other than the new
                    // drawing is unticked.
                    foreach (TreeNode n in Flatten(files.Nodes)) n.Checked = n.Text == pm;
                    ((TextBox)frm.GetType().GetField("txtPath", Any).GetValue(frm)).Text = folder;
                    return 0;
                });
                // Post queues the click without waiting, so the next line can read and close the
                // message box that the click raises.
                host.Post(() => ((Button)frm.GetType().GetField("btnOK", Any).GetValue(frm)).PerformClick());
                Assert.Equal("下载文件已完成！", host.CloseMessageBox());
                Assert.Equal(content, File.ReadAllBytes(Path.Combine(folder, pm)));
            }
            finally
            {
                host.OnUi(() => { HostFixture.OpenForm(f => f is FrmDownloadPlotFiles)?.Close(); return 0; });
                TearDown();
            }
        }

        private static System.Collections.Generic.IEnumerable<TreeNode> Flatten(TreeNodeCollection nodes)
        {
            return nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Flatten(n.Nodes)));
        }
    }
}
