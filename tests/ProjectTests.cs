extern alias plugin;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Autodesk.AutoCAD.Windows;
using Newtonsoft.Json.Linq;
using Xunit;
using BIMDesignPanel = plugin::SYNEVAN.FenraDex.Forms.BIMDesignPanel;
using BIMProjectPanel = plugin::SYNEVAN.FenraDex.Forms.BIMProjectPanel;
using FrmInitPrj = plugin::SYNEVAN.FenraDex.Forms.FrmInitPrj;
using FrmUploadQueue = plugin::SYNEVAN.FenraDex.Forms.FrmUploadQueue;
using FrmSelectProject = plugin::SYNEVAN.FenraDex.Forms.FrmSelectProject;

namespace FenraDex.Tests
{
    /// <summary>
    /// Project jobs: select a project (ProjectSelect), initialise its local folder (ProjectInit), the palette's tabs
    /// and modules, planning pages and web modules, started as their menu rows start them.
    /// </summary>
    [Collection("host")]
    public class ProjectTests
    {
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
        /// <summary>The seed's second project.</summary>
        private const string Second = "9c41e7d2-5b3a-4f68-8e1d-2a7b6c0f3d95";
        private readonly HostFixture host;

        public ProjectTests(HostFixture host)
        {
            this.host = host;
        }

        [Fact]
        public void TheChosenProjectBecomesTheDesignTabsProjectAndIsShownAgainAtTheNextPaletteStart()
        {
            host.SignIn();
            string initDir = InitDir();
            Directory.CreateDirectory(Path.Combine(initDir, "滨江办公楼"));
            PaletteSet palette = null;
            try
            {
                BIMProjectPanel projects = host.OnUi(() => Palette.Open(out palette));

                // 选择项目: a filter that finds nothing, OK: the form's own message; then the second project, OK.
                host.Post(() => Execute("ProjectSelect"));
                var frm = (FrmSelectProject)HostFixture.WaitFor(() => HostFixture.OpenForm(f => f is FrmSelectProject && f.Visible), "the project list");
                var grid = Field<DataGridView>(frm, "dgvProjects");
                Assert.Equal(new[] { "示例项目", "滨江办公楼" }, host.OnUi(() => grid.Rows.Cast<DataGridViewRow>().Select(r => ((DataRowView)r.DataBoundItem)["PrjName"].ToString()).ToArray()));
                host.OnUi(() => Field<TextBox>(frm, "txtFilter").Text = "不存在的项目");
                host.Post(() => Field<Button>(frm, "btnOK").PerformClick());
                Assert.Equal("请选择项目！", host.CloseMessageBox());
                host.OnUi(() => { Field<TextBox>(frm, "txtFilter").Text = "滨江"; return 0; });
                host.Post(() => Field<Button>(frm, "btnOK").PerformClick());
                HostFixture.WaitFor(() => host.OnUi(() => PrjName(projects) == "滨江办公楼"), "the project on the design tab");
                Assert.Equal(Second, PlugIn("WebService").GetProperty("s_Proj_id", Any).GetValue(null));
                string settings = File.ReadAllText(Path.Combine(ServerFixture.RepoRoot, "bin", "ColDesig", "YZACADPlus_Settings.xml"));
                Assert.Contains(Second, settings);

                // The next palette start shows it again.
                host.OnUi(() => { BIMProjectPanel.Close(); palette.Dispose(); return 0; });
                projects = host.OnUi(() => Palette.Open(out palette));
                Assert.Equal("滨江办公楼", host.OnUi(() => PrjName(projects)));
            }
            finally
            {
                host.OnUi(() => { HostFixture.OpenForm(f => f is FrmSelectProject)?.Close(); BIMProjectPanel.Close(); palette?.Dispose(); return 0; });
                Forget(initDir);
            }
        }

        [Fact]
        public void ProjectInitSetsTheInitFolderAndTheProjectsCatalogsAreMadeThereWithTheirFiles()
        {
            host.SignIn();
            string token = host.Server.Login();
            string affixid = Guid.NewGuid().ToString();
            using (var client = new WebClient())
            {
                client.Headers["m"] = "UploadFile";
                client.Headers["affixid"] = affixid;
                client.Headers["BIMToken"] = token;
                client.UploadData(host.Server.BaseUrl + "/FileService.asmx", Encoding.UTF8.GetBytes("给排水总图"));
            }
            host.Server.Post("FileService.asmx", new NameValueCollection { { "m", "EnterpriseServices.AddFile2" }, { "BIMToken", token },
                { "datatable", new JArray(new JObject { ["@CatalogID"] = 1602, ["@FileName"] = "WS-01.dwg", ["@ThumbAffixID"] = affixid }).ToString() } });
            string initDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "FenraDex-Init-" + Guid.NewGuid().ToString("N"));
            PaletteSet palette = null;
            try
            {
                host.OnUi(() => Palette.Open(out palette));

                // 项目初始化: OK with no folder: the form's own message; then a folder, OK: it becomes the init folder.
                host.Post(() => Execute("ProjectInit"));
                var frm = (FrmInitPrj)HostFixture.WaitFor(() => HostFixture.OpenForm(f => f is FrmInitPrj && f.Visible), "the init folder form");
                host.Post(() => Field<Button>(frm, "btnOK").PerformClick());
                Assert.Equal("请选择初始化目录！", host.CloseMessageBox());
                host.OnUi(() => Field<TextBox>(frm, "txtInitPath").Text = initDir);
                host.Post(() => Field<Button>(frm, "btnOK").PerformClick());
                HostFixture.WaitFor(() => !host.OnUi(() => frm.Visible), "the form closed");
                Assert.Equal(initDir, PlugIn("BIMConfig").GetMethod("GetFenraDexInitPath", Any).Invoke(null, null));

                // The second project chosen: its folder is missing, so it is made, its files downloaded when asked.
                host.Post(() => Execute("ProjectSelect"));
                var select = (FrmSelectProject)HostFixture.WaitFor(() => HostFixture.OpenForm(f => f is FrmSelectProject && f.Visible), "the project list");
                host.OnUi(() => { Field<TextBox>(select, "txtFilter").Text = "滨江"; return 0; });
                host.Post(() => Field<Button>(select, "btnOK").PerformClick());
                Assert.Contains("还未下载", host.CloseMessageBox());
                var init = (FrmInitPrj)HostFixture.WaitFor(() => HostFixture.OpenForm(f => f is FrmInitPrj && f.Visible), "the download form");
                host.Post(() => { Field<CheckBox>(init, "AutoDownload").Checked = true; Field<Button>(init, "btnOK").PerformClick(); });
                string file = Path.Combine(initDir, "[P2026-002]滨江办公楼", "设计工作区", "给排水", "WS-01.dwg");
                // The download is queued; the queue runs as ShowBimPanel starts it.
                host.OnUi(() => { FrmUploadQueue.StartQueue(); return 0; });
                HostFixture.WaitFor(() => File.Exists(file) || HostFixture.OpenForm(f => f.GetType().Name == "MessageBoxForm") != null, "the downloaded file");
                Assert.Equal("给排水总图", File.ReadAllText(file));
            }
            finally
            {
                host.OnUi(() =>
                {
                    HostFixture.OpenForm(f => f is FrmInitPrj || f is FrmSelectProject)?.Close();
                    BIMProjectPanel.Close();
                    palette?.Dispose();
                    // The done download leaves the saved queue, so that other tests find it empty.
                    foreach (DataRow row in FrmUploadQueue.GetFileSet().Select("local_projectid = '" + Second + "'")) row.Table.Rows.Remove(row);
                    FrmUploadQueue.SaveFileSet();
                    return 0;
                });
                Forget(initDir);
            }
        }

        /// <summary>A local init folder outside the temp folders, set as FrmInitPrj sets it.</summary>
        private static string InitDir()
        {
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "FenraDex-Prj-" + Guid.NewGuid().ToString("N"));
            PlugIn("BIMConfig").GetMethod("SetFenraDexInitPath", Any).Invoke(null, new object[] { dir });
            return dir;
        }

        /// <summary>Forgets the init folder and the last project, so that other tests' palettes start without them.</summary>
        private void Forget(string initDir)
        {
            Type config = PlugIn("BIMConfig");
            ((Microsoft.Win32.RegistryKey)config.GetMethod("GetFenraDexRegistryKey", Any).Invoke(null, new object[] { true })).DeleteValue("initpath", false);
            config.GetField("s_initPath", Any).SetValue(null, null);
            PlugIn("Commands.ProjectSelect").GetMethod("SaveLastShowPrjectInfo", Any).Invoke(null, new object[] { "", "", "" });
            if (Directory.Exists(initDir)) Directory.Delete(initDir, true);
        }

        private static string PrjName(BIMProjectPanel projects)
        {
            return Field<Control>(projects.DesignPanel, "PrjName").Text;
        }

        private static void Execute(string tag)
        {
            PlugIn("ProjectMenu").GetMethods(Any).First(m => m.Name == "ExecuteCmd" && m.GetParameters().Length == 5)
                .Invoke(null, new object[] { new ToolStripMenuItem(tag), tag, tag, null, null });
        }

        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, Any).GetValue(owner);
        }

        private static IEnumerable<Control> All(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        private static Type PlugIn(string name)
        {
            return typeof(BIMDesignPanel).Assembly.GetType("SYNEVAN.FenraDex." + name, true);
        }
    }
}
