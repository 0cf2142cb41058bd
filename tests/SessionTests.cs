extern alias plugin;
using System;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Interop;
using CadApplication = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.Windows;
using Xunit;
using BIMDesignPanel = plugin::SYNEVAN.FenraDex.Forms.BIMDesignPanel;
using BIMProjectPanel = plugin::SYNEVAN.FenraDex.Forms.BIMProjectPanel;
using FrmHistoryVersion = plugin::SYNEVAN.FenraDex.Forms.FrmHistoryVersion;
using ToolbarItems = plugin::SYNEVAN.FenraDex.CADExt.ToolbarItems;
using CadApp = plugin::SYNEVAN.FenraDex.CADExt.CadApp;
using FrmLogin = plugin::SYNEVAN.FenraDex.Forms.FrmLogin;
using FrmUploadQueue = plugin::SYNEVAN.FenraDex.Forms.FrmUploadQueue;
using FrmProjSearchItem = plugin::SYNEVAN.FenraDex.CADExt.Forms.FrmProjSearchItem;
using FrmSysConfig = plugin::SYNEVAN.FenraDex.CADExt.Forms.FrmSysConfig;

namespace FenraDex.Tests
{
    /// <summary>
    /// The session's own commands in the host: EVP (palette and toolbar shown and hidden), ELG again (sign-out).
    /// The palette and the toolbar stand as DoLogin leaves them: the palette as ShowBimPanel joins it (Palette.Open),
    /// the toolbar made by AddMenuToBar (the menu rows' table is built with hidden strings, so it is empty here).
    /// </summary>
    [Collection("host")]
    public class SessionTests
    {
        /// <summary>
        /// Reaches the plug-in's private and static members through reflection.
        /// </summary>
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
        private readonly HostFixture host;
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own project folder.
        /// </summary>
        private readonly string prjDir = ServerFixture.ProjectFolder("FenraDex-Session-");

        public SessionTests(HostFixture host)
        {
            this.host = host;
        }

        [Fact]
        public void EvpHidesAndShowsThePaletteAndTheToolbar()
        {
            PaletteSet palette = SignedIn();
            try
            {
                var toolbar = (AcadToolbar)Field("m_BimToolbar");
                host.Command("EVP");
                // Visibility is read on the UI thread, and the wait covers the command running
                // after Command returns.
                HostFixture.WaitFor(() => host.OnUi(() => !palette.Visible && !toolbar.Visible), "the palette and the toolbar hidden");
                host.Command("EVP");
                HostFixture.WaitFor(() => host.OnUi(() => palette.Visible && toolbar.Visible), "the palette and the toolbar shown");
            }
            finally
            {
                Close(palette);
            }
        }

        [Fact]
        public void ElgSignsOutWhenNoUploadWaitsAndTheServerThenRefusesTheToken()
        {
            PaletteSet palette = SignedIn();
            Type ws = typeof(CadApp).Assembly.GetType("SYNEVAN.FenraDex.WebService", true);
            // Read before signing out, because sign-out clears the field and the later checks need
            // the old token.
            string token = (string)ws.GetField("s_Token", Any).GetValue(null);
            string tokens = Path.Combine(host.Server.DataDir, "tokens.json");
            DataRow waiting = null;
            try
            {
                // A queued upload waits: the sign-out is refused (its message is a hidden string's key) and nothing changes.
                host.OnUi(() => { DataTable queue = FrmUploadQueue.GetFileSet(); waiting = queue.NewRow(); waiting["state"] = "等待"; queue.Rows.Add(waiting); return 0; });
                host.Command("ELG");
                Assert.Equal("387684", host.CloseMessageBox());
                Assert.Same(palette, Field("m_PaletteSet"));
                Assert.Contains(token, File.ReadAllText(tokens));

                host.OnUi(() => { waiting.Table.Rows.Remove(waiting); return 0; });
                host.Command("ELG");
                // Sign-out finishes in the host after the command returns, so the field is polled.
                HostFixture.WaitFor(() => Field("m_PaletteSet") == null, "the palette gone");
                Assert.Null(Field("m_BimToolbar"));
                Assert.False(host.OnUi(() => palette.Visible));
                Assert.Null(ws.GetField("s_Token", Any).GetValue(null));
                Assert.DoesNotContain(token, File.ReadAllText(tokens));
                // The server no longer accepts the old token.
                Assert.Contains("会话连接超时", host.Server.Post("bimsystem/DataModelHandler.ashx", new NameValueCollection { { "m", "GetDataView1" }, { "BIMToken", token } }));
            }
            finally
            {
                host.OnUi(() => { if (waiting != null && waiting.RowState != DataRowState.Detached) waiting.Table.Rows.Remove(waiting); return 0; });
                Close(palette);
            }
        }

        [Fact]
        public void SignInWithANewerServerVersionDownloadsTheUpgradeFilesAndLogsTheUpgrade()
        {
            // The server holds version 20261213 (the plug-in has no DesignVer.txt: version 0) and one upgrade file.
            string token = host.Server.Login();
            Action<string> version = v => host.Server.Post("bimsystem/DataModelHandler.ashx", new NameValueCollection { { "m", "CDBIMConfigInsert" },
                { "Catalog", "COMMON" }, { "Parament", "BIMVersion" }, { "ValueOfParam", v }, { "BIMToken", token } });
            string upgrades = Directory.CreateDirectory(Path.Combine(host.Server.DataDir, "upgrade", "ezupgrade")).FullName;
            File.WriteAllText(Path.Combine(upgrades, "FenraDex.upgrade.txt"), "version 20261213");
            string logs = Path.Combine(host.Server.DataDir, "upgradelogs.json");
            string downloaded = Path.Combine(ServerFixture.RepoRoot, "bin", "ColDesig", "temp", "61e1ec953ac14a32844fd4b6d5da719e");
            version("20261213");
            try
            {
                // The upgrade question answered with Cancel: the sign-in window closes, nothing is downloaded.
                FrmLogin login = Login();
                // The message box is matched by type name.
                Form question = HostFixture.WaitFor(() => HostFixture.OpenForm(f => f.GetType().Name == "MessageBoxForm"), "the upgrade question");
                host.OnUi(() => { question.Close(); return 0; });
                HostFixture.WaitFor(() => HostFixture.OpenForm(f => f is FrmLogin) == null, "the sign-in window closed");
                // Neither the log nor the download folder may exist after Cancel.
                Assert.False(File.Exists(logs) || Directory.Exists(downloaded));

                // Answered with OK: the file is downloaded and the upgrade logged; the upgrade program (not in the tree) doesn't start.
                login = Login();
                question = HostFixture.WaitFor(() => HostFixture.OpenForm(f => f.GetType().Name == "MessageBoxForm"), "the upgrade question");
                // Posted, since the click carries on into the download and the sign-in window's
                // close, which the test then polls for. The button is matched by its DialogResult
                // or its text.
                host.Post(() => question.Controls.OfType<Button>().First(b => b.DialogResult == DialogResult.OK || b.Text.Contains("OK")).PerformClick());
                HostFixture.WaitFor(() => HostFixture.OpenForm(f => f is FrmLogin) == null, "the sign-in window closed");
                Assert.Equal("version 20261213", File.ReadAllText(Path.Combine(downloaded, "FenraDex.upgrade.txt")));
                string log = File.ReadAllText(logs);
                // The log holds both the start and the failure because the upgrade program never
                // starts.
                Assert.Contains("start升级", log);
                Assert.Contains("升级失败", log);
                Assert.Contains("\"newVersion\": \"20261213\"", log);
            }
            finally
            {
                // Setting the version back to 0 keeps later sign-ins from raising the upgrade
                // question.
                version("0");
                // Closes a sign-in window left open when an assertion failed.
                host.OnUi(() => { HostFixture.OpenForm(f => f is FrmLogin)?.Close(); return 0; });
                if (Directory.Exists(downloaded)) Directory.Delete(downloaded, true);
            }
        }

        /// <summary>ELG's sign-in window, answered with the seed's account.</summary>
        private FrmLogin Login()
        {
            host.Command("ELG");
            // Waits until the window is shown, not merely created.
            var login = (FrmLogin)HostFixture.WaitFor(() => HostFixture.OpenForm(f => f is FrmLogin && f.Visible), "the sign-in form");
            // Posted rather than run through OnUi, because the click can open the upgrade
            // question, and the test thread has to be free to wait for it.
            host.Post(() =>
            {
                Control<TextBox>(login, "tbx_Account").Text = "admin";
                Control<TextBox>(login, "tbx_Pwd").Text = "admin123";
                Control<Button>(login, "btn_OK").PerformClick();
            });
            return login;
        }

        [Fact]
        public void OpeningAndClosingAProjectDrawingIsLoggedOnTheServer()
        {
            PaletteSet palette = SignedIn();
            try
            {
                int fileID = OpenDrawing(out string local);
                // The open and the close each log the file with its local path (CDBIMFileLogInsert); the download logs it without one.
                Func<int> logs = () => Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Path.Combine(host.Server.DataDir, "filelogs.json")))["rows"]
                    .Count(r => (int)r["FileID"] == fileID && (string)r["Fullname"] != "");
                // The open's log is written on a worker that may look the file's id up before the open has recorded it (then none).
                System.Threading.Thread.Sleep(1000);
                // The count before the close; the close must add exactly one more.
                int opened = logs();
                CloseDrawing(local);
                HostFixture.WaitFor(() => logs() == opened + 1, "the close in the server's file log");
            }
            finally
            {
                Close(palette);
            }
        }

        [Fact]
        public void TheToolbarGetsItsServerBoundButtonAndEtbRunsItsTagOnTheOpenDrawing()
        {
            PaletteSet palette = SignedIn();
            // 天创 is bound by the server's file menu row (CDBIMFileMenuGet) to ViewHistoryVersion; its icon lies in ColDesig\interface.
            string icons = Path.Combine(ServerFixture.RepoRoot, "bin", "ColDesig", "interface");
            // Records whether the test created the folder, so the finally deletes only a folder it
            // made.
            bool made = !Directory.Exists(icons);
            Directory.CreateDirectory(icons);
            // The icon only has to exist; its contents stay empty.
            File.WriteAllText(Path.Combine(icons, "天创.png"), "");
            try
            {
                var toolbar = (AcadToolbar)Field("m_BimToolbar");
                host.OnUi(() => { ToolbarItems.Create(toolbar, (CadApp)Field("s_Instance")); return 0; });
                Assert.Contains(toolbar.Cast<AcadToolbarItem>(), i => i.Name == "天创:打开天创电子施工图" && i.Macro == "RunAppCommand (\"天创\")");

                OpenDrawing(out string local);
                host.Command("ETB 天创");
                Form history = HostFixture.WaitFor(() => HostFixture.OpenForm(f => f is FrmHistoryVersion || f.GetType().Name == "MessageBoxForm"), "the history window; the host wrote: " + host.Output);
                Assert.True(history is FrmHistoryVersion, history is FrmHistoryVersion ? null : host.CloseMessageBox());
                host.OnUi(() => { history.Close(); return 0; });
                CloseDrawing(local);
            }
            finally
            {
                File.Delete(Path.Combine(icons, "天创.png"));
                if (made) Directory.Delete(icons);
                Close(palette);
            }
        }

        private void CloseDrawing(string local)
        {
            // N answers the save prompt, so the drawing closes without saving.
            host.Command("CLOSE N");
            // The close is queued in the host, so the test waits until no open drawing has the
            // local path.
            HostFixture.WaitFor(() => host.OnUi(() => CadApplication.DocumentManager.Cast<Document>().All(d => d.Name != local)), "the drawing closed");
        }

        /// <summary>
        /// A drawing put on the server in the seed's 设计工作区, shown in the palette's tree, brought to the local project folder by
        /// 获取最新版本 and opened from the tree (double click) in the host; returns its file id and local path.
        /// </summary>
        private int OpenDrawing(out string local)
        {
            Type ws = typeof(CadApp).Assembly.GetType("SYNEVAN.FenraDex.WebService", true);
            ws.GetProperty("s_Proj_id", Any).SetValue(null, Palette.Project);
            Type config = typeof(CadApp).Assembly.GetType("SYNEVAN.FenraDex.BIMConfig", true);
            // The local project folder is this test's own prjDir, so the download lands where
            // Close can delete it.
            config.GetMethod("SetFenraDexInitPath", Any).Invoke(null, new object[] { prjDir });
            string name = "S-" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".dwg", seed = Path.Combine(Path.GetTempPath(), name), token = host.Server.Login();
            // An empty drawing saved to the temp folder is the file that gets uploaded.
            host.OnUi(() => { using (var db = new Database(true, true)) db.SaveAs(seed, DwgVersion.Current); return 0; });
            string affixid = Guid.NewGuid().ToString();
            using (var client = new System.Net.WebClient())
            {
                client.Headers["m"] = "UploadFile";
                client.Headers["affixid"] = affixid;
                client.Headers["SrcFileName"] = name;
                client.Headers["BIMToken"] = token;
                // The raw bytes go up under affixid, and AddFile2 links them to the file record
                // through @ThumbAffixID.
                client.UploadData(host.Server.BaseUrl + "/FileService.asmx", File.ReadAllBytes(seed));
            }
            string added = host.Server.Post("FileService.asmx", new NameValueCollection { { "m", "EnterpriseServices.AddFile2" }, { "BIMToken", token },
                { "datatable", new Newtonsoft.Json.Linq.JArray(new Newtonsoft.Json.Linq.JObject { ["@CatalogID"] = 1, ["@FileName"] = name, ["@ThumbAffixID"] = affixid }).ToString() } });
            int fileID = (int)Newtonsoft.Json.Linq.JObject.Parse(added)["results"];
            TreeNode node = host.OnUi(() =>
            {
                BIMProjectPanel projects = BIMProjectPanel.Instance;
                ((Control)typeof(BIMDesignPanel).GetField("PrjName", Any).GetValue(projects.DesignPanel)).Text = "示例项目";
                projects.PrjInitInfo = new plugin::SYNEVAN.FenraDex.PrjInitInfo(Palette.Project) { PrjName = "示例项目", PrjCode = "P2026-001" };
                TreeNode root = Palette.CatalogNode(projects, 1);
                Palette.Tree(projects).Nodes.Add(root);
                // Chosen by name and parameter count to pick the five-parameter overload.
                typeof(BIMDesignPanel).GetMethods(Any).First(m => m.Name == "CreateChildCatalogTreeView" && m.GetParameters().Length == 5)
                    .Invoke(projects.DesignPanel, new object[] { root, EventArgs.Empty, false, true, false });
                return root.Nodes.Cast<TreeNode>().First(n => n.Text == name);
            });
            host.Post(() => typeof(CadApp).Assembly.GetType("SYNEVAN.FenraDex.ProjectMenu", true).GetMethods(Any).First(m => m.Name == "ExecuteCmd" && m.GetParameters().Length == 5)
                .Invoke(null, new object[] { new ToolStripMenuItem("获取最新版本"), "GetLatestVersion", "GetLatestVersion", node, null }));
            Assert.Equal("更新图纸成功!", host.CloseMessageBox());
            string path = local = host.OnUi(() => BIMProjectPanel.Instance.DesignPanel.GetFilePath(node));
            // The node is selected first, as a real double click would leave it.
            host.OnUi(() => node.TreeView.SelectedNode = node);
            // OnNodeMouseDoubleClick is protected, so it is invoked by reflection to raise the
            // tree's double-click as a user's would.
            host.Post(() => typeof(TreeView).GetMethod("OnNodeMouseDoubleClick", Any).Invoke(node.TreeView, new object[] { new TreeNodeMouseClickEventArgs(node, MouseButtons.Left, 2, 0, 0) }));
            HostFixture.WaitFor(() => host.OnUi(() => CadApplication.DocumentManager.MdiActiveDocument?.Name == path), "the drawing open in the host; the host wrote: " + host.Output);
            return fileID;
        }

        [Fact]
        public void GetyjRefusesADrawingThatIsNoWorkflowFile()
        {
            // Its message names the palette's workflow tab (工作流) in a hidden string's format, which stays its key.
            PaletteSet palette = SignedIn();
            try
            {
                // getyj needs an active drawing; a new one is added from the default template when
                // none is open.
                host.OnUi(() => { if (CadApplication.DocumentManager.MdiActiveDocument == null) ((AcadApplication)CadApplication.AcadApplication).Documents.Add(null); return 0; });
                host.Command("getyj");
                Assert.Equal("388376", host.CloseMessageBox());
            }
            finally
            {
                Close(palette);
            }
        }

        [Fact]
        public void SystemSettingsOpenWithTheServersValuesAndSaveAQueryFieldThere()
        {
            host.SignIn();
            string config = Path.Combine(host.Server.DataDir, "config.json");
            try
            {
                // 添加 a query field: first without its names, then with them; 确定 inserts the setting.
                FrmSysConfig frm = OpenSettings();
                host.Post(() =>
                {
                    // The query fields' tab is selected before its add button is clicked.
                    Control<TabControl>(frm, "tabControl1").SelectedTab = Control<TabPage>(frm, "tabPage2");
                    Control<Button>(frm, "button3").PerformClick();
                });
                var item = (FrmProjSearchItem)HostFixture.WaitFor(() => HostFixture.OpenForm(f => f is FrmProjSearchItem && f.Visible), "the query field window");
                host.Post(() => Control<Button>(item, "btnOK").PerformClick());
                // OK with both names empty is refused and leaves the window open.
                Assert.Equal("请输入显示名称和字段名称！", host.CloseMessageBox());
                host.Post(() =>
                {
                    Control<TextBox>(item, "txtLabel").Text = "项目编号";
                    Control<TextBox>(item, "txtName").Text = "PrjCode";
                    Control<Button>(item, "btnOK").PerformClick();
                });
                HostFixture.WaitFor(() => host.OnUi(() => Control<DataGridView>(frm, "dataGridView1").Rows.Count > 0), "the field in the grid");
                host.Post(() => Control<Button>(frm, "button1").PerformClick());
                HostFixture.WaitFor(() => HostFixture.OpenForm(f => f is FrmSysConfig) == null, "the settings closed");
                // The setting is stored as a JSON string inside config.json, so its quotes appear
                // escaped in the file.
                Assert.Contains("\\\"ParamName\\\":\\\"PrjCode\\\"", File.ReadAllText(config));

                // Opened again, the grid reads it back from the server; a second field updates the setting.
                frm = OpenSettings();
                Assert.Equal("项目编号", host.OnUi(() => Control<DataGridView>(frm, "dataGridView1").Rows[0].Cells[0].Value));
                host.Post(() =>
                {
                    ((DataView)Control<DataGridView>(frm, "dataGridView1").DataSource).Table.Rows.Add("设计阶段", "Phase", "string");
                    Control<Button>(frm, "button1").PerformClick();
                });
                HostFixture.WaitFor(() => HostFixture.OpenForm(f => f is FrmSysConfig) == null, "the settings closed");
                Assert.Contains("\\\"ParamName\\\":\\\"Phase\\\"", File.ReadAllText(config));
            }
            finally
            {
                host.OnUi(() => { HostFixture.OpenForm(f => f is FrmSysConfig)?.Close(); return 0; });
            }
        }

        [Fact]
        public void SendCommandRunsItsMenuRowsParamsOnTheHostsCommandLine()
        {
            // The catalog menu of the seed's 设计工作区 root, built from the server's rows; its 画定位圆 row (SendCommand) has Params "CIRCLE 0,0 5".
            host.SignIn();
            PaletteSet palette = null;
            // A snapshot of the open drawings, so the finally closes only a drawing this test
            // made.
            Document[] before = host.OnUi(() => CadApplication.DocumentManager.Cast<Document>().ToArray());
            try
            {
                ToolStripItem item = host.OnUi(() =>
                {
                    BIMProjectPanel projects = Palette.OpenInProject(out palette);
                    TreeNode root = Palette.CatalogNode(projects, 1);
                    TreeView tree = Palette.Tree(projects);
                    tree.Nodes.Add(root);
                    tree.SelectedNode = root;
                    var menu = new ContextMenuStrip();
                    typeof(CadApp).Assembly.GetType("SYNEVAN.FenraDex.ProjectMenu", true).GetMethod("CreateProjectCatalogMenus", Any)
                        .Invoke(null, new object[] { root, menu, Palette.Project, 1, null });
                    // The menu row is found by its Tag.
                    return menu.Items.Cast<ToolStripItem>().First(i => (string)i.Tag == "SendCommand");
                });
                host.Post(item.PerformClick);
                // Any drawing is searched because SendCommand may have opened a new one.
                HostFixture.WaitFor(() => host.OnUi(() => CadApplication.DocumentManager.Cast<Document>().Any(HasCircle)), "the circle in the drawing; the host wrote: " + host.Output);
            }
            finally
            {
                host.OnUi(() =>
                {
                    // SendCommand ran in a new drawing when none was open.
                    if (!before.Contains(CadApplication.DocumentManager.MdiActiveDocument)) ((AcadApplication)CadApplication.AcadApplication).ActiveDocument.Close(false);
                    BIMProjectPanel.Close();
                    // Null when the UI call failed before OpenInProject set it.
                    palette?.Dispose();
                    return 0;
                });
            }
        }

        private static bool HasCircle(Document doc)
        {
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                var blocks = (BlockTable)tr.GetObject(doc.Database.BlockTableId, OpenMode.ForRead);
                var model = (BlockTableRecord)tr.GetObject(blocks[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                // Exact matches for radius 5 at the origin, as given by "CIRCLE 0,0 5".
                return model.Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<Circle>().Any(c => c.Radius == 5 && c.Center == Point3d.Origin);
            }
        }

        [Fact]
        public void TheUsageMonitorSendsTheActiveMinutesToTheServer()
        {
            host.SignIn();
            string token = host.Server.Login();
            Action<string, string> config = (code, value) => host.Server.Post("DataModelHandler.ashx", new NameValueCollection
                { { "m", "CDBIMConfigUpdate" }, { "Catalog", "PLUGIN" }, { "Parament", code }, { "ValueOfParam", value }, { "BIMToken", token } });
            Type monitor = typeof(CadApp).Assembly.GetType("SYNEVAN.FenraDex.MonitorService", true);
            string records = Path.Combine(host.Server.DataDir, "centerrecords.json");
            try
            {
                // Monitoring on, a report after one active minute: the host's 10-second timer ticks six times with the user active.
                config("cadActiveFile", "1");
                config("cadActiveFileInterval", "1");
                // Clears the monitor's cache so it reads the settings just written.
                monitor.GetMethod("ClearCache").Invoke(null, null);
                // Each tick stands for 10 seconds, so 6 ticks make 60 seconds, the one-minute
                // interval set above.
                for (int i = 0; i < 6; i++)
                    host.OnUi(() => typeof(CadApp).GetMethod("MonitorTimer_Tick", Any).Invoke(Field("s_Instance"), new object[] { null, EventArgs.Empty }));
                HostFixture.WaitFor(() => File.Exists(records) && File.ReadAllText(records).Contains("\"Seconds\": 60"), "the monitor's report on the server");
            }
            finally
            {
                // Restores monitoring off and a 10-minute interval, then clears the cache again so
                // no stale values remain.
                config("cadActiveFile", "0");
                config("cadActiveFileInterval", "10");
                monitor.GetMethod("ClearCache").Invoke(null, null);
            }
        }

        /// <summary>Opens the settings as the menu's settings row does (CadApp.ShowSysConfig).</summary>
        private FrmSysConfig OpenSettings()
        {
            host.Post(() => typeof(CadApp).GetMethod("ShowSysConfig", Any).Invoke(Field("s_Instance"), null));
            return (FrmSysConfig)HostFixture.WaitFor(() => HostFixture.OpenForm(f => f is FrmSysConfig && f.Visible), "the settings");
        }

        private static T Control<T>(Form form, string name)
        {
            // Reads the form's control field by its designer name.
            return (T)form.GetType().GetField(name, Any).GetValue(form);
        }

        /// <summary>Signed in, with the palette and the toolbar standing as DoLogin leaves them.</summary>
        private PaletteSet SignedIn()
        {
            host.SignIn();
            return host.OnUi(() =>
            {
                PaletteSet palette;
                Palette.Open(out palette);
                // EVP and ELG read the palette from this field, so it must hold the palette that
                // was opened.
                typeof(CadApp).GetField("m_PaletteSet", Any).SetValue(null, palette);
                typeof(CadApp).GetMethod("AddMenuToBar", Any).Invoke(null, new object[] { null, false, true });
                return palette;
            });
        }

        private void Close(PaletteSet palette)
        {
            host.OnUi(() =>
            {
                BIMProjectPanel.Close();
                palette.Dispose();
                // Cleared before RemoveBimMenuAndToolbar runs, so the plug-in no longer holds the
                // disposed palette.
                typeof(CadApp).GetField("m_PaletteSet", Any).SetValue(null, null);
                typeof(CadApp).GetMethod("RemoveBimMenuAndToolbar", Any).Invoke(null, null);
                return 0;
            });
            // Only when a test set up the project folder: the registry value and the cached path
            // are cleared, so no later run points at a deleted folder.
            if (Directory.Exists(prjDir))
            {
                Type config = typeof(CadApp).Assembly.GetType("SYNEVAN.FenraDex.BIMConfig", true);
                ((Microsoft.Win32.RegistryKey)config.GetMethod("GetFenraDexRegistryKey", Any).Invoke(null, new object[] { true })).DeleteValue("initpath", false);
                config.GetField("s_initPath", Any).SetValue(null, null);
                Directory.Delete(prjDir, true);
            }
        }

        private static object Field(string name)
        {
            // Reads static fields of CadApp only.
            return typeof(CadApp).GetField(name, Any).GetValue(null);
        }
    }
}
