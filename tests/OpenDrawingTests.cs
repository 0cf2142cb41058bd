extern alias plugin;
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CadApplication = Autodesk.AutoCAD.ApplicationServices.Application;
using Xunit;
using FrmSubmitFile = plugin::SYNEVAN.FenraDex.Forms.FrmSubmitFile;

namespace FenraDex.Tests
{
    /// <summary>
    /// A drawing open in the host is found open by the path the plug-in opened it with (获取最新版本 leaves it), and 提交 with the
    /// submit window's PDF options as it opens and a plot device picked from the host's list stops where the sizes are hidden.
    /// </summary>
    public partial class CheckInTests
    {
        [Fact]
        public void GetLatestOnTheOpenDrawingSaysItIsOpenAndLeavesTheFile()
        {
            SetUp();
            Func<Form> box = () => HostFixture.OpenForm(f => f.GetType().Name == "MessageBoxForm");
            string local = null;
            try
            {
                local = LockAndOpen(box);
                byte[] before = File.ReadAllBytes(local);
                Run("获取最新版本", "GetLatestVersion", node);
                Assert.Equal("CAD文件已被打开，无法更新", host.CloseMessageBox());
                Assert.Equal(before, File.ReadAllBytes(local));
            }
            finally
            {
                CloseDrawing(local);
                TearDown();
            }
        }

        [Fact]
        public void TheSubmitWindowAsItOpensWithAHostDevicePickedStopsAtTheEmptySizeListAndSendsNothing()
        {
            SetUp();
            Func<Form> box = () => HostFixture.OpenForm(f => f.GetType().Name == "MessageBoxForm");
            string local = null;
            try
            {
                local = LockAndOpen(box);
                Run("提交(F)", "SubmitFile", node);
                var frm = (FrmSubmitFile)HostFixture.WaitFor(() => box() != null ? box() : HostFixture.OpenForm(f => f is FrmSubmitFile), "the submit window");
                Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
                // The plot devices are the host's; one is picked for the print and the preview PDF. The size lists are filled
                // only behind a hidden predicate (FrmSubmitFile.cs:314, :286), so the submit stops at the size's message.
                Func<string, ComboBox> combo = n => (ComboBox)frm.GetType().GetField(n, Any).GetValue(frm);
                host.OnUi(() =>
                {
                    Assert.Contains("DWG To PDF.pc3", combo("combPublishName").Items.Cast<string>());
                    combo("combPublishName").SelectedItem = combo("combPublishBlue").SelectedItem = "DWG To PDF.pc3";
                    return 0;
                });
                host.Post(() => ((Button)frm.GetType().GetField("btnOk", Any).GetValue(frm)).PerformClick());
                Assert.Equal("307748", host.CloseMessageBox());
                Assert.Equal("0", Row(fileID)["VersionNo"].ToString());
            }
            finally
            {
                CloseDrawing(local);
                TearDown();
            }
        }

        /// <summary>Locks the drawing (downloaded) and opens it from the tree; returns its local path, the open drawing's name.</summary>
        internal string LockAndOpen(Func<Form> box)
        {
            string local = host.OnUi(() => projects.DesignPanel.GetFilePath(node));
            Run("锁定", "LockFile", node);
            Answer(box, "锁定");
            HostFixture.WaitFor(() => box() != null || Row(fileID)["LockUser"].ToString() == "10001" && File.Exists(local), "the lock and the download");
            Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
            host.Post(() => typeof(TreeView).GetMethod("OnNodeMouseDoubleClick", Any).Invoke(tree, new object[] { new TreeNodeMouseClickEventArgs(node, MouseButtons.Left, 2, 0, 0) }));
            HostFixture.WaitFor(() => box() != null || host.OnUi(() => CadApplication.DocumentManager.MdiActiveDocument?.Name == local), "the drawing open in the host");
            Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
            return local;
        }

        /// <summary>Closes the drawing as the plug-in closes its own drawings (CadUtility.Close, without its close checks).</summary>
        private void CloseDrawing(string local)
        {
            if (local != null) host.OnUi(() => PlugIn("CADExt.CadUtility").GetMethod("Close", new[] { typeof(string) }).Invoke(null, new object[] { local }));
        }
    }
}
