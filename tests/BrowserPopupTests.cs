extern alias plugin;
using System;
using System.Collections;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Autodesk.AutoCAD.Windows;
using ezbrowser;
using ezbrowser.JsExt;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SYNEVAN.FenraDex;
using Xilium.CefGlue;
using Xilium.CefGlue.WindowsForms;
using Xunit;
using BIMHelper = plugin::SYNEVAN.FenraDex.BIMHelper;
using BIMProjectPanel = plugin::SYNEVAN.FenraDex.Forms.BIMProjectPanel;
using FrmUploadQueue = plugin::SYNEVAN.FenraDex.Forms.FrmUploadQueue;
using PlugInCADService = plugin::SYNEVAN.FenraDex.CADService;

namespace FenraDex.Tests
{
    /// <summary>
    /// The browser program (ezbrowser): a pop-up that a page opens, a download of the window's own address, the plot preview.
    /// </summary>
    public class BrowserPopupTests : IClassFixture<ServerFixture>
    {
        private readonly ServerFixture server;

        public BrowserPopupTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public void WindowOpenGivesAPopupWhoseOpenerEvalRunsInTheOpener()
        {
            BrowserTests.StartCef();
            using (FrmBrowser opener = new FrmBrowser("about:blank", "opener"))
            {
                opener.Show();
                CefFrame frame = Pump(() => MainFrame(opener), "the opener's V8 context");
                frame.GetV8Context().GetGlobal().SetValue("answer", CefV8Value.CreateString("来自打开者"), CefV8PropertyAttribute.None);

                // The page opens a window, as the plug-in's pushed script does through ExecuteJavaScript.
                frame.ExecuteJavaScript("window.open(\"about:blank\", \"\")", null, 0);
                FrmBrowser popup = Pump(() => Application.OpenForms.OfType<FrmBrowser>().FirstOrDefault(f => f != opener), "the popup window");
                try
                {
                    Assert.Equal(frame.Identifier.ToString(), popup.OpenerIdentifier);
                    Pump(() => MainFrame(popup), "the popup's V8 context");
                    Assert.Equal("来自打开者", BrowserTests.Call(new ezbrowser_opener_eval(), "answer", popup.OpenerIdentifier).GetStringValue());
                }
                finally
                {
                    popup.Close();
                }
            }
        }

        [Fact]
        public void ADownloadOfTheWindowsOwnAddressIsSavedAndClosesTheWindow()
        {
            string token = server.Login();
            byte[] content = new byte[5000];
            new Random(27).NextBytes(content);
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            string source = Path.Combine(dir, "图纸.dwg"), saved = Path.Combine(dir, "下载.dwg");
            File.WriteAllBytes(source, content);
            using (WebClient client = new WebClient())
            {
                client.Headers["m"] = "UploadFile";
                client.Headers["affixid"] = "a27";
                client.Headers["BIMToken"] = token;
                client.UploadFile(server.BaseUrl + "/FileService.asmx", source);
            }
            BrowserTests.StartCef();
            // Mono's save dialog opens in its last folder, else on the desktop, and stops at a message box where that is missing.
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
            // The save dialog that DownloadHandler asks for is modal: a timer in its loop answers it with the path.
            System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer { Interval = 100 };
            answer.Tick += delegate
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && !(f is FrmBrowser));
                if (dialog != null)
                {
                    answer.Stop();
                    FileName(dialog).Text = saved;
                    ((Button)dialog.AcceptButton).PerformClick();
                }
            };
            answer.Start();
            FrmBrowser browser = new FrmBrowser(server.BaseUrl + "/FileService.asmx?m=Download&affixid=a27&BIMToken=" + token, "下载");
            try
            {
                browser.Show();
                Pump(() => browser.IsDisposed ? "" : null, "the window to close after the download");

                Assert.Equal(content, File.ReadAllBytes(saved));
            }
            finally
            {
                answer.Dispose();
                browser.Dispose();
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void PlotPreviewSavesThePagesPlotInTheTempFolderToOpenAfterRefusingAMissingArgument()
        {
            Assert.Equal("参数不全,预览文件失败", ClosedMessage(() => BrowserTests.Call(new ezbrowser_bim_preview_plt(), "{\"bim_plt_source_file_name\":\"图纸27.plt\"}")));

            byte[] plot = Encoding.ASCII.GetBytes("IN;SP1;PU0,0;PD1000,0,1000,1000;");
            MemoryStream zlib = new MemoryStream();
            using (DeflaterOutputStream deflater = new DeflaterOutputStream(zlib))
            {
                deflater.Write(plot, 0, plot.Length);
            }
            string path = Path.Combine(Path.GetTempPath(), "图纸27.plt");
            string ps = JsonConvert.SerializeObject(new { bim_plt_source_file_name = "图纸27.plt", bim_plt_zlib_bs64data = Convert.ToBase64String(zlib.ToArray()) });
            try
            {
                string message = ClosedMessage(() => BrowserTests.Call(new ezbrowser_bim_preview_plt(), ps));
                Assert.Equal(plot, File.ReadAllBytes(path));
                // No program here opens a plot file (no xdg-open): the code says so.
                Assert.Equal("没有“.plt”类型的应用可以打开此类型文件(.plt)", message);
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>Runs a command on its own thread and closes the message box that it shows; returns the box's text ("" if none).</summary>
        internal static string ClosedMessage(Action command)
        {
            Thread thread = new Thread(() => command());
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Form box = HostFixture.WaitFor(() => HostFixture.OpenForm(f => f.GetType().Name == "MessageBoxForm") ?? (thread.Join(0) ? new Form() : null), "a message box");
            if (!box.IsHandleCreated)
            {
                return "";
            }
            string text = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
            box.BeginInvoke((Action)box.Close);
            Assert.True(thread.Join(10000), "the command did not end");
            return text;
        }

        private static CefFrame MainFrame(FrmBrowser form)
        {
            CefWebBrowser control = form.Controls.OfType<CefWebBrowser>().FirstOrDefault();
            CefFrame frame = control == null || control.Browser == null ? null : control.Browser.GetMainFrame();
            return frame != null && frame.GetV8Context() != null ? frame : null;
        }

        /// <summary>The file name box of the save dialog (the editable one of its combo boxes).</summary>
        private static ComboBox FileName(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                ComboBox box = c as ComboBox ?? FileName(c);
                if (box != null && box.DropDownStyle == ComboBoxStyle.DropDown)
                {
                    return box;
                }
            }
            return null;
        }

        /// <summary>Runs this thread's window messages until the probe finds something.</summary>
        private static T Pump<T>(Func<T> probe, string what) where T : class
        {
            Stopwatch watch = Stopwatch.StartNew();
            T found;
            while ((found = probe()) == null)
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(20), "waited in vain for " + what);
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return found;
        }
    }

    /// <summary>
    /// The browser's sheet upload (ezbrowser_upload_sheet_file), which asks the plug-in over IPC (CADService) in the CAD host.
    /// </summary>
    [Collection("host")]
    public class BrowserSheetTests
    {
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
        private readonly HostFixture host;

        public BrowserSheetTests(HostFixture host)
        {
            this.host = host;
        }

        [Fact]
        public void UploadSheetFileHasThePlugInFetchTheSheetAndUploadItIntoTheProjectAfterRefusingAMissingSheetNumber()
        {
            // The plug-in serves CADService from its sign-in (ELG) on; the browser gets DC_Proxy<pid> on its command line.
            host.SignIn();
            if (typeof(PlugInCADService).GetField("channel", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null) == null)
            {
                host.OnUi(() => { PlugInCADService.RegisterChannel(null); return 0; });
            }
            // Both ends are in this process, where Mono names every IPC channel "unix", which the plug-in's end holds.
            IpcClientChannel browserEnd = new IpcClientChannel(new Hashtable { { "name", "ezbrowser" } }, null);
            ChannelServices.RegisterChannel(browserEnd, false);
            typeof(CADService).GetField("ServiceId", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, "DC_Proxy" + Process.GetCurrentProcess().Id);
            // The sheet drawing that the server's page prepared in its temp folder.
            File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(host.Server.DataDir, "temp")).FullName, "sheet27.dwg"), "图纸 27");
            string saved = Path.Combine(BIMHelper.TempDirectory, "S-27.dwg");
            // The palette in the seed's project with its root 设计工作区, and the project's local folder, as CheckInTests sets them.
            typeof(BIMHelper).Assembly.GetType("SYNEVAN.FenraDex.WebService").GetProperty("s_Proj_id", Any).SetValue(null, Palette.Project);
            Type config = typeof(BIMHelper).Assembly.GetType("SYNEVAN.FenraDex.BIMConfig");
            // Outside the temp folders (/tmp), whose files the plug-in does not upload.
            string prjDir = ServerFixture.ProjectFolder("FenraDex-Sheet-");
            config.GetMethod("SetFenraDexInitPath", Any).Invoke(null, new object[] { prjDir });
            PaletteSet palette = null;
            host.OnUi(() => Palette.Tree(Palette.OpenInProject(out palette)).Nodes.Add(Palette.CatalogNode(BIMProjectPanel.Instance, 1)));
            // The upload queue, which ShowBimPanel starts with the palette, sends the bytes.
            host.OnUi(() => { FrmUploadQueue.StartQueue(); return 0; });
            try
            {
                Assert.Equal("无法获取图号. 请保持工程文件标准, 设置图号标签且取值. ",
                    BrowserPopupTests.ClosedMessage(() => BrowserTests.Call(new ezbrowser_upload_sheet_file(), "orguid", "{\"filePath\":\"sheet27.dwg\"}")));

                // Without a catalog (desktop mode) the sheet is saved under its number in the plug-in's temp folder.
                Assert.Equal("", BrowserPopupTests.ClosedMessage(() => BrowserTests.Call(new ezbrowser_upload_sheet_file(), "orguid", "{\"filePath\":\"sheet27.dwg\",\"sheetNumber\":\"S-27\"}")));
                Assert.Equal("图纸 27", File.ReadAllText(saved));

                // Into 建筑 (catalog 2): saved in the project's folder, uploaded, and the file row tied to the sheet's data row.
                Assert.Equal("完成图纸下载.   \r\n", BrowserPopupTests.ClosedMessage(() => BrowserTests.Call(new ezbrowser_upload_sheet_file(), "orguid",
                    "{\"filePath\":\"sheet27.dwg\",\"sheetNumber\":\"S-27\",\"data-catalogId\":\"2\",\"sheetdataid\":\"sd-27\",\"sheetkeyvalue\":\"kv-27\"}")));
                JObject row = JObject.Parse(File.ReadAllText(Path.Combine(host.Server.DataDir, "files.json")))["rows"].Children<JObject>().Single(r => (string)r["FileName"] == "S-27.dwg");
                Assert.Equal(new[] { "2", "sd-27", "kv-27" }, new[] { (string)row["CatalogID"], (string)row["Sheetdataid"], (string)row["Value"] });
                string stored = Path.Combine(host.Server.DataDir, "files", (string)row["AffixID"]);
                HostFixture.WaitFor(() => File.Exists(stored), "the sheet's bytes on the server " + row);
                Assert.Equal("图纸 27", File.ReadAllText(stored));
            }
            finally
            {
                File.Delete(saved);
                ChannelServices.UnregisterChannel(browserEnd);
                host.OnUi(() =>
                {
                    // The queue keeps its rows in a file: the sheet's upload leaves it.
                    DataTable queue = FrmUploadQueue.GetFileSet();
                    foreach (DataRow r in queue.Select().Where(r => r["filepath"].ToString().StartsWith(prjDir)))
                    {
                        queue.Rows.Remove(r);
                    }
                    FrmUploadQueue.SaveFileSet();
                    BIMProjectPanel.Close();
                    palette.Dispose();
                    return 0;
                });
                ((Microsoft.Win32.RegistryKey)config.GetMethod("GetFenraDexRegistryKey", Any).Invoke(null, new object[] { true })).DeleteValue("initpath", false);
                config.GetField("s_initPath", Any).SetValue(null, null);
                if (Directory.Exists(prjDir)) Directory.Delete(prjDir, true);
            }
        }
    }
}
