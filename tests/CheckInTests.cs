extern alias plugin;
using System;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using CadApplication = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Windows;
using Newtonsoft.Json.Linq;
using Xunit;
using BIMDesignPanel = plugin::SYNEVAN.FenraDex.Forms.BIMDesignPanel;
using BIMProjectPanel = plugin::SYNEVAN.FenraDex.Forms.BIMProjectPanel;
using FrmSubmitFile = plugin::SYNEVAN.FenraDex.Forms.FrmSubmitFile;
using FrmUploadQueue = plugin::SYNEVAN.FenraDex.Forms.FrmUploadQueue;
using PrjInitInfo = plugin::SYNEVAN.FenraDex.PrjInitInfo;

namespace FenraDex.Tests
{
    /// <summary>
    /// Check-out / check-in of a drawing (锁定, 提交): locked from the design tree, opened in the host, changed and saved,
    /// submitted; the server then holds the next version with the change and the file is unlocked.
    /// </summary>
    [Collection("host")]
    public partial class CheckInTests
    {
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
        private readonly HostFixture host;
        internal string token;
        internal Type config;
        internal string prjDir, name;
        internal int fileID;
        internal PaletteSet palette;
        internal BIMProjectPanel projects;
        internal TreeView tree;
        internal TreeNode node;

        public CheckInTests(HostFixture host)
        {
            this.host = host;
        }

        [Fact]
        public void ALockedDrawingChangedInTheHostIsSubmittedAsTheNextVersionAndUnlocked()
        {
            SetUp();
            Func<Form> box = () => HostFixture.OpenForm(f => f.GetType().Name == "MessageBoxForm");
            try
            {
                Assert.NotNull(node);
                // 锁定 (asked; the row locked to the user, the drawing downloaded), opened from the tree; a text added and saved in the host.
                string local = LockAndOpen(box);
                host.OnUi(() =>
                {
                    Document doc = CadApplication.DocumentManager.MdiActiveDocument;
                    using (doc.LockDocument()) AddText(doc.Database, "CHECKED-IN");
                    return 0;
                });
                host.Command("QSAVE");
                HostFixture.WaitFor(() => Texts(local).Contains("CHECKED-IN"), "the saved drawing");

                // 提交 with 提交后锁定 cleared and a full upload.
                Run("提交(F)", "SubmitFile", node);
                var frm = (FrmSubmitFile)HostFixture.WaitFor(() => box() != null ? box() : HostFixture.OpenForm(f => f is FrmSubmitFile), "the submit window");
                Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
                foreach (string option in new[] { "checkXlock", "cbCreatePrintFile", "cbCreatePreviewFile" })
                {
                    host.OnUi(() => ((CheckBox)frm.GetType().GetField(option, Any).GetValue(frm)).Checked = false);
                }
                // 全量上传DWG文件: the incremental upload's helper program (FenraDexService) is not in the tree.
                host.OnUi(() => ((CheckBox)frm.GetType().GetField("chkIncrementalDwg", Any).GetValue(frm)).Checked = true);
                host.Post(() => ((Button)frm.GetType().GetField("btnOk", Any).GetValue(frm)).PerformClick());
                Assert.Equal("308504", host.CloseMessageBox());

                // The server's row: version 1, whose bytes hold the change, and no lock.
                DataRow row = Row(fileID);
                Assert.Equal("1", row["VersionNo"].ToString());
                Assert.Equal("", row["LockUser"].ToString());
                // The bytes go up through the background upload queue, whose timer the palette starts.
                string stored = Path.Combine(host.Server.DataDir, "files", row["AffixID"].ToString());
                HostFixture.WaitFor(() => File.Exists(stored), "the queued upload");
                Assert.Contains("CHECKED-IN", Texts(stored));
            }
            finally
            {
                TearDown();
            }
        }

        [Fact]
        public void AnUnlockedDrawingWhoseLocalCopyIsDeletedIsBroughtBackByGetLatestVersion()
        {
            SetUp();
            Func<Form> box = () => HostFixture.OpenForm(f => f.GetType().Name == "MessageBoxForm");
            try
            {
                Assert.NotNull(node);
                string local = host.OnUi(() => projects.DesignPanel.GetFilePath(node));
                Run("锁定", "LockFile", node);
                Answer(box, "锁定");
                HostFixture.WaitFor(() => box() != null || Row(fileID)["LockUser"].ToString() == "10001" && File.Exists(local), "the lock and the download");
                Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());

                // 解锁: asked, then the server's lock is released.
                Run("解锁", "UnlockFile", node);
                Answer(box, "解锁");
                HostFixture.WaitFor(() => box() != null || Row(fileID)["LockUser"].ToString() == "", "the unlock");
                Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());

                // 获取最新版本 with no local copy: the server's bytes come back to the local path.
                File.Delete(local);
                Run("获取最新版本", "GetLatestVersion", node);
                Assert.Equal("更新图纸成功!", host.CloseMessageBox());
                Assert.Contains("A-101", Texts(local));
            }
            finally
            {
                TearDown();
            }
        }

        [Fact]
        public void ALockWhoseDownloadFailsLeavesTheDrawingUnlockedAndAsksNothingMore()
        {
            SetUp();
            Func<Form> box = () => HostFixture.OpenForm(f => f.GetType().Name == "MessageBoxForm");
            try
            {
                Assert.NotNull(node);
                string local = host.OnUi(() => projects.DesignPanel.GetFilePath(node));
                // No local copy, and the server has lost the drawing's bytes: the download fails.
                File.Delete(Path.Combine(host.Server.DataDir, "files", Row(fileID)["AffixID"].ToString()));
                Run("锁定", "LockFile", node);
                Answer(box, "锁定");
                Assert.StartsWith("无法获取文件[" + name + "]", host.CloseMessageBox());
                // The failure is told once; no second download or question follows, and the row is not locked.
                System.Threading.Thread.Sleep(1000);
                Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
                Assert.False(File.Exists(local));
                Assert.Equal("", Row(fileID)["LockUser"].ToString());
            }
            finally
            {
                while (HostFixture.OpenForm(f => f.GetType().Name == "MessageBoxForm") != null) host.CloseMessageBox();
                TearDown();
            }
        }

        /// <summary>Signed in as FrmLogin does, a drawing on the server and the palette's design tree as ShowBimPanel joins them.</summary>
        internal void SetUp()
        {
            // Signed in as FrmLogin does, in the seed's project; a drawing with one text is on the server in 设计工作区.
            Type ws = PlugIn("WebService");
            host.SignIn();
            ws.GetProperty("s_Proj_id", Any).SetValue(null, Palette.Project);
            // The local folder chosen as FrmInitPrj sets it, outside the temp folders (files there are not uploaded).
            config = PlugIn("BIMConfig");
            prjDir = ServerFixture.ProjectFolder("FenraDex-CheckIn-");
            config.GetMethod("SetFenraDexInitPath", Any).Invoke(null, new object[] { prjDir });
            token = host.Server.Login();
            name = "CI-" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".dwg";
            string seed = Path.Combine(Path.GetTempPath(), name);
            host.OnUi(() =>
            {
                using (var db = new Database(true, true))
                {
                    AddText(db, "A-101");
                    db.SaveAs(seed, DwgVersion.Current);
                }
                return 0;
            });
            fileID = (int)host.Server.Call(token, "EnterpriseServices.AddFile2", new JObject { ["@CatalogID"] = 1, ["@FileName"] = name, ["@ThumbAffixID"] = host.Server.Upload(token, name, File.ReadAllBytes(seed)) });

            // The palette and upload queue as ShowBimPanel joins them; the root 设计工作区 from its server row, refreshed as ReflashCatalog does.
            host.OnUi(() =>
            {
                projects = Palette.OpenInProject(out palette);
                var root = Palette.CatalogNode(projects, 1);
                tree = Palette.Tree(projects);
                tree.Nodes.Add(root);
                typeof(BIMDesignPanel).GetMethods(Any).First(m => m.Name == "CreateChildCatalogTreeView" && m.GetParameters().Length == 5)
                    .Invoke(projects.DesignPanel, new object[] { root, EventArgs.Empty, false, true, false });
                node = root.Nodes.Cast<TreeNode>().FirstOrDefault(n => n.Text == name);
                PlugIn("Forms.FrmUploadQueue").GetMethod("StartQueue", Any).Invoke(null, null);
                return 0;
            });
        }

        internal void TearDown()
        {
            // The background uploads that the job queued finish; then the queue's list is cleared as 删除全部 clears it.
            HostFixture.WaitFor(() => host.OnUi(() => FrmUploadQueue.GetFileSet().Select("uploadtype = '上传' AND state IN ('等待', '上传中')").Length == 0), "the queued uploads");
            host.OnUi(() =>
            {
                foreach (DataRow row in FrmUploadQueue.GetFileSet().Select("state <> '上传中'")) typeof(FrmUploadQueue).GetMethod("DeleteQueueFile", Any).Invoke(null, new object[] { row });
                FrmUploadQueue.SaveFileSet();
                return 0;
            });
            host.OnUi(() => { HostFixture.OpenForm(f => f is FrmSubmitFile)?.Close(); BIMProjectPanel.Close(); palette?.Dispose(); return 0; });
            ((Microsoft.Win32.RegistryKey)config.GetMethod("GetFenraDexRegistryKey", Any).Invoke(null, new object[] { true })).DeleteValue("initpath", false);
            config.GetField("s_initPath", Any).SetValue(null, null);
            if (Directory.Exists(prjDir)) Directory.Delete(prjDir, true);
        }

        internal static void AddText(Database db, string text)
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var blocks = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                var model = (BlockTableRecord)tr.GetObject(blocks[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                var t = new DBText { TextString = text, Position = new Point3d(0, 0, 0) };
                model.AppendEntity(t);
                tr.AddNewlyCreatedDBObject(t, true);
                tr.Commit();
            }
        }

        /// <summary>The texts of a drawing file, as the host reads it.</summary>
        internal string[] Texts(string file)
        {
            return host.OnUi(() =>
            {
                using (var db = new Database(false, true))
                {
                    db.ReadDwgFile(file, FileShare.ReadWrite, true, null);
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        var blocks = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                        var model = (BlockTableRecord)tr.GetObject(blocks[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                        return model.Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<DBText>().Select(t => t.TextString).ToArray();
                    }
                }
            });
        }

        /// <summary>Runs a file-menu command as the menu runs it, on the node.</summary>
        internal void Run(string text, string tag, TreeNode node)
        {
            host.Post(() => PlugIn("ProjectMenu").GetMethods(Any).First(m => m.Name == "ExecuteCmd" && m.GetParameters().Length == 5)
                .Invoke(null, new object[] { new ToolStripMenuItem(text), tag, tag, node, null }));
        }

        /// <summary>Answers Yes to the next question, which must contain the words.</summary>
        internal void Answer(Func<Form> box, string words)
        {
            Form q = HostFixture.WaitFor(box, "the question " + words);
            host.OnUi(() =>
            {
                string text = (string)q.GetType().GetField("msgbox_text", Any).GetValue(q);
                Assert.True(text.Contains(words), text);
                q.Controls.OfType<Button>().First(b => b.DialogResult == DialogResult.Yes || b.Text.Contains("Yes")).PerformClick();
                return 0;
            });
        }

        /// <summary>The server's file row (GetFileData3).</summary>
        internal DataRow Row(int fileID)
        {
            var rows = (JArray)JObject.Parse(host.Server.Post("FileService.asmx", new NameValueCollection { { "m", "GetFileData3" }, { "fileID", fileID.ToString() }, { "BIMToken", token } }))["results"]["Table"];
            var table = new DataTable();
            foreach (var p in ((JObject)rows[0]).Properties()) table.Columns.Add(p.Name);
            table.Rows.Add(((JObject)rows[0]).Properties().Select(p => (object)p.Value.ToString()).ToArray());
            return table.Rows[0];
        }

        internal JToken Call(string m, JObject row)
        {
            return host.Server.Call(token, m, row);
        }

        internal string Upload(string name, byte[] content)
        {
            return host.Server.Upload(token, name, content);
        }

        internal static Type PlugIn(string name)
        {
            return typeof(BIMDesignPanel).Assembly.GetType("SYNEVAN.FenraDex." + name, true);
        }
    }
}
