/*
 * Tests that drive the plugin's project jobs inside a shared host: they sign in, open the palette,
 * start menu jobs through ProjectMenu by reflection, fill in and click the forms that open, and
 * then check controls, the plugin's static state, the settings file, the server's data and the
 * browser program's command line. Work on controls runs on the UI thread through host.OnUi. Clicks
 * that open forms or message boxes are sent with host.Post, which does not wait, so the test can
 * find those windows with WaitFor and drive them. The finally blocks close what was opened and
 * clear the init folder, the last project and server settings, so later tests in the "host"
 * collection start clean. Field, PlugIn and All use reflection to reach private members, plugin
 * types and nested controls.
 */
extern alias plugin;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Diagnostics;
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
        /// <summary>
        /// Covers public and non-public, static and instance members, so Field and the GetMethod
        /// calls find private fields and static methods with the same flags.
        /// </summary>
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
        /// <summary>The seed's second project.</summary>
        private const string Second = "9c41e7d2-5b3a-4f68-8e1d-2a7b6c0f3d95";
        /// <summary>
        /// The collection's shared fixture, which provides sign-in, UI-thread dispatch, message-box
        /// handling and the test server.
        /// </summary>
        private readonly HostFixture host;

        /// <summary>
        /// xUnit passes in the single fixture shared by every class in the "host" collection.
        /// </summary>
        public ProjectTests(HostFixture host)
        {
            this.host = host;
        }

        [Fact]
        public void TheChosenProjectBecomesTheDesignTabsProjectAndIsShownAgainAtTheNextPaletteStart()
        {
            // Signing in comes first, because the project list and the palette's modules are read
            // after it.
            host.SignIn();
            // A subfolder named like the second project is made under the init folder, so choosing
            // that project finds its local folder and shows no download prompt; the init test
            // below shows the prompt when the folder is missing.
            string initDir = InitDir();
            Directory.CreateDirectory(Path.Combine(initDir, "滨江办公楼"));
            PaletteSet palette = null;
            try
            {
                // The palette is assigned inside the UI call, so the finally block can dispose it
                // even if a later step fails.
                BIMProjectPanel projects = host.OnUi(() => Palette.Open(out palette));

                // The project box's button (ProjectSelect): a filter that finds nothing, OK: the form's own message; then the second project, OK.
                Control button = host.OnUi(() => All(Field<Control>(projects.DesignPanel, "PrjName")).First(c => c.GetType().Name == "EditorButtonControl"));
                // OnClick is protected, so it is invoked by reflection to raise the editor
                // button's click as a user would. The call is posted so the test can go on to the
                // form it opens.
                host.Post(() => typeof(Control).GetMethod("OnClick", Any).Invoke(button, new object[] { EventArgs.Empty }));
                // WaitFor keeps polling until the lookup returns a visible select form; the text
                // names what it waited for.
                var frm = (FrmSelectProject)HostFixture.WaitFor(() => HostFixture.OpenForm(f => f is FrmSelectProject && f.Visible), "the project list");
                var grid = Field<DataGridView>(frm, "dgvProjects");
                // The grid is bound to a data view, so each row's DataBoundItem is a DataRowView
                // whose PrjName column is read. Both seed projects are listed, in this order.
                Assert.Equal(new[] { "示例项目", "滨江办公楼" }, host.OnUi(() => grid.Rows.Cast<DataGridViewRow>().Select(r => ((DataRowView)r.DataBoundItem)["PrjName"].ToString()).ToArray()));
                // A filter that matches no project leaves nothing selected, so OK shows the form's
                // own check message instead of closing.
                host.OnUi(() => Field<TextBox>(frm, "txtFilter").Text = "不存在的项目");
                host.Post(() => Field<Button>(frm, "btnOK").PerformClick());
                Assert.Equal("请选择项目！", host.CloseMessageBox());
                // The block returns 0 so that OnUi has a result to hand back, as the other
                // statement blocks here do.
                host.OnUi(() => { Field<TextBox>(frm, "txtFilter").Text = "滨江"; return 0; });
                host.Post(() => Field<Button>(frm, "btnOK").PerformClick());
                // The design tab's name box is polled on the UI thread until the chosen project
                // appears, because the form closes and the panel updates after the posted click
                // returns.
                HostFixture.WaitFor(() => host.OnUi(() => PrjName(projects) == "滨江办公楼"), "the project on the design tab");
                // The static s_Proj_id on WebService now holds the second project's id.
                Assert.Equal(Second, PlugIn("WebService").GetProperty("s_Proj_id", Any).GetValue(null));
                // The settings file under bin/ColDesig in the repository root must also contain
                // the id, because that is the state the next palette start reads.
                string settings = File.ReadAllText(Path.Combine(ServerFixture.RepoRoot, "bin", "ColDesig", "YZACADPlus_Settings.xml"));
                Assert.Contains(Second, settings);

                // The next palette start shows it again.
                host.OnUi(() => { BIMProjectPanel.Close(); palette.Dispose(); return 0; });
                // The palette is rebuilt from scratch after Close and Dispose, so the name shown
                // can only come from the saved state, not from the old panel.
                projects = host.OnUi(() => Palette.Open(out palette));
                Assert.Equal("滨江办公楼", host.OnUi(() => PrjName(projects)));
            }
            finally
            {
                // The select form is closed if a failed assert left it open. palette is still null
                // if Open failed, hence the null checks.
                host.OnUi(() => { HostFixture.OpenForm(f => f is FrmSelectProject)?.Close(); BIMProjectPanel.Close(); palette?.Dispose(); return 0; });
                Forget(initDir);
            }
        }

        [Fact]
        public void ProjectInitSetsTheInitFolderAndTheProjectsCatalogsAreMadeThereWithTheirFiles()
        {
            host.SignIn();
            // A token of its own, used for the direct server calls below that do not go through
            // the plugin.
            string token = host.Server.Login();
            // A fresh affix id keys the uploaded content, so earlier runs cannot collide with it.
            string affixid = Guid.NewGuid().ToString();
            using (var client = new WebClient())
            {
                // The headers name the service method, the affix to store under and the token; the
                // body is the file's content as UTF-8 bytes.
                client.Headers["m"] = "UploadFile";
                client.Headers["affixid"] = affixid;
                client.Headers["BIMToken"] = token;
                client.UploadData(host.Server.BaseUrl + "/FileService.asmx", Encoding.UTF8.GetBytes("给排水总图"));
            }
            // AddFile2 registers WS-01.dwg in catalog 1602 with the affix just uploaded, so
            // downloading that file must yield the uploaded text.
            host.Server.Post("FileService.asmx", new NameValueCollection { { "m", "EnterpriseServices.AddFile2" }, { "BIMToken", token },
                { "datatable", new JArray(new JObject { ["@CatalogID"] = 1602, ["@FileName"] = "WS-01.dwg", ["@ThumbAffixID"] = affixid }).ToString() } });
            // A fresh folder that is not yet set as the init folder, because the test sets it
            // through the form.
            string initDir = ServerFixture.ProjectFolder("FenraDex-Init-");
            PaletteSet palette = null;
            try
            {
                host.OnUi(() => Palette.Open(out palette));

                // 项目初始化: OK with no folder: the form's own message; then a folder, OK: it becomes the init folder.
                host.Post(() => Execute("ProjectInit"));
                var frm = (FrmInitPrj)HostFixture.WaitFor(() => HostFixture.OpenForm(f => f is FrmInitPrj && f.Visible), "the init folder form");
                // OK with an empty path is refused with the form's own message, and the form stays
                // open.
                host.Post(() => Field<Button>(frm, "btnOK").PerformClick());
                Assert.Equal("请选择初始化目录！", host.CloseMessageBox());
                host.OnUi(() => Field<TextBox>(frm, "txtInitPath").Text = initDir);
                host.Post(() => Field<Button>(frm, "btnOK").PerformClick());
                // The form only closes after it has accepted the path, so the config is read only
                // after that.
                HostFixture.WaitFor(() => !host.OnUi(() => frm.Visible), "the form closed");
                // GetFenraDexInitPath must return exactly the path typed into the form.
                Assert.Equal(initDir, PlugIn("BIMConfig").GetMethod("GetFenraDexInitPath", Any).Invoke(null, null));

                // The second project chosen: its folder is missing, so it is made, its files downloaded when asked.
                host.Post(() => Execute("ProjectSelect"));
                var select = (FrmSelectProject)HostFixture.WaitFor(() => HostFixture.OpenForm(f => f is FrmSelectProject && f.Visible), "the project list");
                host.OnUi(() => { Field<TextBox>(select, "txtFilter").Text = "滨江"; return 0; });
                host.Post(() => Field<Button>(select, "btnOK").PerformClick());
                // The init folder has no folder for the second project, so choosing it shows a
                // message that contains this text, and the download form follows.
                Assert.Contains("还未下载", host.CloseMessageBox());
                var init = (FrmInitPrj)HostFixture.WaitFor(() => HostFixture.OpenForm(f => f is FrmInitPrj && f.Visible), "the download form");
                // Ticking AutoDownload and clicking OK run in one posted block, so the box is
                // already checked when OK handles the click.
                host.Post(() => { Field<CheckBox>(init, "AutoDownload").Checked = true; Field<Button>(init, "btnOK").PerformClick(); });
                string file = Path.Combine(initDir, "[P2026-002]滨江办公楼", "设计工作区", "给排水", "WS-01.dwg");
                // The download is queued; the queue runs as ShowBimPanel starts it.
                host.OnUi(() => { FrmUploadQueue.StartQueue(); return 0; });
                // The wait also ends when a message box appears, so a failed download makes the
                // next assert fail at once instead of waiting until the time runs out.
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
                // Forget also deletes the init folder, and the downloaded project folder with it.
                Forget(initDir);
            }
        }

        [Fact]
        public void AnInitFolderSetOnTheServerIsUsedOverTheUsersOwnOneWhenTheInitFormOpens()
        {
            host.SignIn();
            string token = host.Server.Login();
            // Writes COMMON/DefaultInitPath on the server through CDBIMConfigUpdate; an empty
            // value clears it again in the finally block.
            Action<string> defaultInit = v => host.Server.Post("DataModelHandler.ashx", new NameValueCollection
                { { "m", "CDBIMConfigUpdate" }, { "Catalog", "COMMON" }, { "Parament", "DefaultInitPath" }, { "ValueOfParam", v }, { "BIMToken", token } });
            // InitDir sets the user's own init folder; defaultDir is a different folder, so the
            // assert can tell which of the two the form uses.
            string initDir = InitDir(), defaultDir = ServerFixture.ProjectFolder("FenraDex-Default-");
            PaletteSet palette = null;
            try
            {
                host.OnUi(() => Palette.Open(out palette));
                // The user's own folder is set (and kept in memory); then the server's default folder (t1ssl DefaultInitPath).
                defaultInit(defaultDir);
                // The config cache is reloaded so the default just written to the server is read;
                // without the reload the earlier values would stay cached.
                host.OnUi(() => PlugIn("BIMConfig").GetMethod("InitConfigCache", Any).Invoke(null, null));

                // 项目初始化: the form shows the default folder (its drive joined with the user's), not the user's own one.
                host.Post(() => Execute("ProjectInit"));
                var frm = (FrmInitPrj)HostFixture.WaitFor(() => HostFixture.OpenForm(f => f is FrmInitPrj && f.Visible), "the init folder form");
                // The form's path box holds the server's default folder, not the folder that
                // InitDir set.
                Assert.Equal(defaultDir, host.OnUi(() => Field<TextBox>(frm, "txtInitPath").Text));
            }
            finally
            {
                // The server value is cleared before the cache is reloaded, so the reload leaves
                // no default in memory for other tests.
                defaultInit("");
                host.OnUi(() =>
                {
                    PlugIn("BIMConfig").GetMethod("InitConfigCache", Any).Invoke(null, null);
                    HostFixture.OpenForm(f => f is FrmInitPrj)?.Close();
                    BIMProjectPanel.Close();
                    palette?.Dispose();
                    return 0;
                });
                Forget(initDir);
                // Forget only removes the user's folder; the server default's folder is deleted
                // here.
                if (Directory.Exists(defaultDir)) Directory.Delete(defaultDir, true);
            }
        }

        [Fact]
        public void ThePalettesTabsAndSideButtonsOpenWithTheServersModuleRows()
        {
            host.SignIn();
            // The init folder gets a folder for the seed's project, and that project is saved as
            // the last one shown (id, name, code), so the palette opens in it.
            string initDir = InitDir();
            Directory.CreateDirectory(Path.Combine(initDir, "示例项目"));
            PlugIn("Commands.ProjectSelect").GetMethod("SaveLastShowPrjectInfo", Any).Invoke(null, new object[] { Palette.Project, "示例项目", "P2026-001" });
            PaletteSet palette = null;
            try
            {
                // The design module's side buttons are rows under it (PMID). They are not in the seed, as every palette would start
                // in their default practical_design, which needs a last project.
                BIMProjectPanel projects = host.OnUi(() => Palette.Open(out palette, modules =>
                {
                    // The callback adds four module rows before the palette is built. Each row is
                    // given its ID, parent, type, caption and UI type.
                    foreach (string[] m in new[] { new[] { "practical_design", "设计作业" }, new[] { "myfiles", "我的文件" }, new[] { "select_proj", "参与项目" }, new[] { "earth_library", "资料库" } })
                    {
                        DataRow row = modules.Rows.Add();
                        row["ModuleID"] = "m16-" + m[0];
                        // ParentModuleID and PMID are both M01, which makes these rows side
                        // buttons under the design module.
                        row["ParentModuleID"] = row["PMID"] = "M01";
                        row["ModuleType"] = m[0];
                        row["CaptionCN"] = m[1];
                        row["ModuleUIType"] = row["DataType"] = "list";
                    }
                }));
                TabControl tabs = projects.TabCtr;
                // The tab captions, in this order, as built from the module rows.
                Assert.Equal(new[] { "设计", "工作流", "待办", "通知", "规范", "项目任务", "事务提醒", "协同门户" }, host.OnUi(() => tabs.TabPages.Cast<TabPage>().Select(p => p.Text).ToArray()));
                Assert.Equal("示例项目", host.OnUi(() => PrjName(projects)));
                Button[] side = host.OnUi(() => All(tabs.TabPages[0]).OfType<Button>().ToArray());
                // The controls collection lists the buttons in the opposite order, so the texts
                // are reversed before comparing. 协同管理 is not among the added rows, so it is
                // present without them.
                Assert.Equal(new[] { "设计作业", "我的文件", "参与项目", "资料库", "协同管理" }, host.OnUi(() => side.Select(b => b.Text).Reverse().ToArray()));
                // 我的文件 shows the design tree again, refreshed with its filter: the project's areas.
                host.OnUi(() => { side.First(b => b.Text == "我的文件").PerformClick(); return 0; });
                // After 我的文件, the tree's top nodes include the project's area 设计工作区.
                Assert.Contains("设计工作区", host.OnUi(() => Palette.Tree(projects).Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray()));

                // The lazy tabs are filled when picked.
                Func<string, TabPage> pick = text =>
                {
                    // Tabs are looked up by caption and selected on the UI thread; selecting a
                    // lazy tab is what fills it.
                    TabPage page = host.OnUi(() => tabs.TabPages.Cast<TabPage>().First(p => p.Text == text));
                    host.OnUi(() => tabs.SelectedTab = page);
                    return page;
                };
                // The first grid anywhere inside the notifications tab, found through the
                // recursive control walk.
                DataGridView notes = host.OnUi(() => All(pick("通知")).OfType<DataGridView>().First());
                Assert.Equal("建筑平面图待审批", host.OnUi(() => ((DataRowView)notes.Rows[0].DataBoundItem)["DataMessage"]));
                // 显示已处理 lists the approved notifications.
                host.OnUi(() => { Field<ToolStripMenuItem>(notes.Parent, "menuHandledItem").PerformClick(); return 0; });
                Assert.Equal("结构平面图已审批", host.OnUi(() => ((DataRowView)notes.Rows[0].DataBoundItem)["DataMessage"]));
                // 显示已发送: the user has sent none, so the list is empty.
                host.OnUi(() => { Field<ToolStripMenuItem>(notes.Parent, "menuSentItem").PerformClick(); return 0; });
                // The grid's DataSource is a DataView, and its Count is 0 when the list is empty.
                Assert.Equal(0, host.OnUi(() => ((DataView)notes.DataSource).Count));
                // The links in control order, including a last link whose text is empty.
                Assert.Equal(new[] { "设计变更单", "打开窗口", "设计事务", "" }, host.OnUi(() => All(pick("事务提醒")).OfType<LinkLabel>().Select(l => l.Text).ToArray()));
                // The task box is matched by its type name, because its type is not referenced
                // here.
                Assert.NotEmpty(host.OnUi(() => All(pick("项目任务")).Where(c => c.GetType().Name == "EZProjTaskBox").ToArray()));

                // The count of the user's workflow tasks (in the view that the settings read at sign-in name), as ShowBimPanel starts it, pops up.
                host.OnUi(() => PlugIn("BIMConfig").GetMethod("InitConfigCache", Any).Invoke(null, null));
                // ShowWfDataCount is a private instance method of the panel, so it is invoked by
                // reflection with no arguments.
                host.OnUi(() => typeof(BIMProjectPanel).GetMethod("ShowWfDataCount", Any).Invoke(projects, null));
                Form count = HostFixture.WaitFor(() => HostFixture.OpenForm(f => f.GetType().Name == "FrmNotify"), "the task count");
                // The label's text is read and the popup is closed in one UI call, so it does not
                // stay open for later tests.
                Assert.Equal("您有1条事务需要处理，请及时处理", host.OnUi(() => { string text = Field<LinkLabel>(count, "Label").Text; count.Close(); return text; }));
            }
            finally
            {
                host.OnUi(() => { BIMProjectPanel.Close(); palette?.Dispose(); return 0; });
                Forget(initDir);
            }
        }

        [Fact]
        public void PlanningPagesOpenInTheBrowserProgramWithTheirAddresses()
        {
            PaletteSet palette = null;
            string url;
            try
            {
                BIMProjectPanel projects = OpenInProject(out palette, out url);
                // 建筑 and 结构 under 设计工作区 in the design tree.
                TreeNode arch = null, structure = null;
                // A root catalog node (1) with two children (2 and 3) is built and put in the
                // design tree on the UI thread, so the menu jobs below can act on real nodes.
                host.OnUi(() =>
                {
                    TreeNode root = Palette.CatalogNode(projects, 1);
                    Palette.Tree(projects).Nodes.Add(root);
                    root.Nodes.Add(arch = Palette.CatalogNode(projects, 2));
                    return root.Nodes.Add(structure = Palette.CatalogNode(projects, 3));
                });

                // 规划 on a catalog that has no planning page: the code's message; then on 建筑, whose page the server names.
                host.Post(() => Execute("规划", "ShowPlanning", structure));
                Assert.StartsWith("Object reference not set to an instance of an object", host.CloseMessageBox());
                // Each page opens a browser process. Browser finds it by title, ends it and
                // returns the address it was started with, with the server's root before the page
                // path.
                host.Post(() => Execute("规划", "ShowPlanning", arch));
                Assert.StartsWith(url + "?moduleid=m16-plan&mainfunctionid=3&token=", Browser("规划"));
                // 查看计划 on 建筑, which carries task 101; 工作台.
                host.Post(() => Execute("查看计划", "ViewPlanning", arch));
                Assert.StartsWith(url + "/htmv1/Checks/apb.aspx?proj_id=" + Palette.Project + "&task_id=101&guid=", Browser("查看计划"));
                // The workboard needs no node, so null is passed.
                host.Post(() => Execute("工作台", "ShowWorkboard", null));
                Assert.StartsWith(url + "/UIFrame/Workspace/UserIndex.aspx?token=", Browser("工作台"));
            }
            finally
            {
                host.OnUi(() => { BIMProjectPanel.Close(); palette?.Dispose(); return 0; });
            }
        }

        [Fact]
        public void WebModulesOpenInTheBrowserProgramWithTheAddressTheCodeBuilds()
        {
            PaletteSet palette = null;
            string url;
            try
            {
                BIMProjectPanel projects = OpenInProject(out palette, out url);
                TabControl tabs = projects.TabCtr;

                // The OpenUrl menu row of a module without an address: the code's message.
                DataRow todo = host.OnUi(() => Field<DataSet>(projects, "dsCadModules").Tables[0].Select("ModuleID='M03'")[0]);
                host.Post(() => PlugIn("ProjectMenu").GetMethod("ExecuteCmd2", Any).Invoke(null, new object[] { new ToolStripMenuItem("待办"), "OpenUrl", todo }));
                Assert.Equal("没有设置访问URL", host.CloseMessageBox());

                // The system module's tab opens its page with the project, through the server's short address, and stays unselected.
                host.OnUi(() => tabs.SelectedTab = tabs.TabPages.Cast<TabPage>().First(p => p.Text == "协同门户"));
                // Selecting the portal tab starts its browser process. The address it gets is a
                // short one under /s/ on the server.
                string shortUrl = Browser("协同门户");
                Assert.StartsWith(url + "/s/", shortUrl);
                // The code is matched by finding the stored row whose code, joined with the server
                // root, starts the short address just before ?access_token=.
                JObject stored = (JObject)JObject.Parse(File.ReadAllText(Path.Combine(host.Server.DataDir, "shorturls.json")))["rows"]
                    .First(r => shortUrl.StartsWith(url + "/s/" + r["code"] + "?access_token="));
                Assert.StartsWith("/UIFrame/Portal/Index.aspx?__=", (string)stored["url"]);
                Assert.Contains(Palette.Project, (string)stored["url"]);
                // Selecting the portal tab only opens its page, and the tab control switches back
                // to another tab.
                Assert.NotEqual("协同门户", host.OnUi(() => tabs.SelectedTab.Text));

                // A notify link opens its module's page.
                TabPage notify = host.OnUi(() => tabs.TabPages.Cast<TabPage>().First(p => p.Text == "事务提醒"));
                host.OnUi(() => tabs.SelectedTab = notify);
                LinkLabel link = host.OnUi(() => All(notify).OfType<LinkLabel>().First(l => l.Text == "设计变更单"));
                // OnClick is protected, so it is invoked by reflection, posted so the test does
                // not wait for the link's work to finish.
                host.Post(() => typeof(Control).GetMethod("OnClick", Any).Invoke(link, new object[] { EventArgs.Empty }));
                Assert.StartsWith(url + "/?url=" + url + "&moduleid=m16-nitem&userGuid=", Browser("设计变更单"));
            }
            finally
            {
                host.OnUi(() => { BIMProjectPanel.Close(); palette?.Dispose(); return 0; });
            }
        }

        /// <summary>Signed in, the palette in the seed's project; the server's address, at which the code roots its pages.</summary>
        private BIMProjectPanel OpenInProject(out PaletteSet palette, out string url)
        {
            // Signs in, then sets the current project id before the palette opens, so the pages
            // are built for the seed's project.
            host.SignIn();
            PlugIn("WebService").GetProperty("s_Proj_id", Any).SetValue(null, Palette.Project);
            // The trailing slash is cut off, so that joining it with paths that start with "/"
            // gives exactly one slash.
            url = host.Server.BaseUrl.TrimEnd('/');
            PaletteSet set = null;
            // A lambda cannot capture an out parameter, so the palette comes back through a local
            // and is copied out afterwards.
            BIMProjectPanel projects = host.OnUi(() => Palette.OpenInProject(out set));
            palette = set;
            return projects;
        }

        /// <summary>The address that the browser program was started with for the title; the program is ended.</summary>
        private static string Browser(string title)
        {
            // Walks /proc until a process's command line shows EzBrowser.exe with this exact
            // title, then ends that process and returns its url argument.
            string cmdline = null;
            int pid = 0;
            HostFixture.WaitFor(() =>
            {
                foreach (string dir in Directory.GetDirectories("/proc"))
                {
                    try
                    {
                        string cmd = File.ReadAllText(Path.Combine(dir, "cmdline"));
                        // Command-line arguments in /proc are separated by NUL bytes. Matching the
                        // title with a NUL on both sides keeps a title from matching a longer
                        // title that contains it. The folder name is the process id.
                        if (cmd.Contains("EzBrowser.exe\0") && cmd.Contains("\0chrome.title=" + title + "\0") && int.TryParse(Path.GetFileName(dir), out pid))
                        {
                            cmdline = cmd;
                            return true;
                        }
                    }
                    catch (IOException) { }
                    catch (UnauthorizedAccessException) { }
                }
                return false;
            }, "the browser program for " + title);
            // Ending the process means a later call with the same title cannot find this one
            // again.
            Process.GetProcessById(pid).Kill();
            // The argument that starts with "url=" is picked and its first four characters are
            // dropped, so an argument url=X gives X.
            return cmdline.Split('\0').First(a => a.StartsWith("url=")).Substring(4);
        }

        /// <summary>A local init folder outside the temp folders, set as FrmInitPrj sets it.</summary>
        private static string InitDir()
        {
            // Makes a fresh folder and stores it as the init folder through BIMConfig, as the init
            // form does.
            string dir = ServerFixture.ProjectFolder("FenraDex-Prj-");
            PlugIn("BIMConfig").GetMethod("SetFenraDexInitPath", Any).Invoke(null, new object[] { dir });
            return dir;
        }

        /// <summary>Forgets the init folder and the last project, so that other tests' palettes start without them.</summary>
        private void Forget(string initDir)
        {
            // The init folder is cleared both in the registry and in the static s_initPath cache,
            // so neither a new read nor the value in memory brings it back.
            Type config = PlugIn("BIMConfig");
            ((Microsoft.Win32.RegistryKey)config.GetMethod("GetFenraDexRegistryKey", Any).Invoke(null, new object[] { true })).DeleteValue("initpath", false);
            config.GetField("s_initPath", Any).SetValue(null, null);
            // Empty id, name and code are saved as the last project, so the next palette starts
            // without one.
            PlugIn("Commands.ProjectSelect").GetMethod("SaveLastShowPrjectInfo", Any).Invoke(null, new object[] { "", "", "" });
            if (Directory.Exists(initDir)) Directory.Delete(initDir, true);
        }

        private static string PrjName(BIMProjectPanel projects)
        {
            // The design panel's private PrjName control holds the name of the project shown.
            return Field<Control>(projects.DesignPanel, "PrjName").Text;
        }

        private static void Execute(string tag)
        {
            // The tag is also used as the menu item's caption, and no node is passed.
            Execute(tag, tag, null);
        }

        private static void Execute(string caption, string tag, TreeNode node)
        {
            // ExecuteCmd is overloaded, so the version with five parameters is picked. It gets the
            // menu item, the tag twice, the node and null.
            PlugIn("ProjectMenu").GetMethods(Any).First(m => m.Name == "ExecuteCmd" && m.GetParameters().Length == 5)
                .Invoke(null, new object[] { new ToolStripMenuItem(caption), tag, tag, node, null });
        }

        private static T Field<T>(object owner, string name)
        {
            // GetField returns null for an unknown name, so a wrong name ends in a
            // NullReferenceException; a wrong T ends in an InvalidCastException.
            return (T)owner.GetType().GetField(name, Any).GetValue(owner);
        }

        private static IEnumerable<Control> All(Control parent)
        {
            // Depth-first, each control followed by all of its descendants, so the first match is
            // the outermost and earliest in order.
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        private static Type PlugIn(string name)
        {
            // Plugin types are looked up by full name in the assembly that holds BIMDesignPanel;
            // with throwOnError true, an unknown name throws instead of returning null.
            return typeof(BIMDesignPanel).Assembly.GetType("SYNEVAN.FenraDex." + name, true);
        }
    }
}
