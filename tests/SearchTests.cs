/*
 * Xunit tests drive the plug-in's search, disk-archive, tree-module and data-grid windows inside
 * the shared host fixture, against the server replacement, and reach private fields and methods
 * through reflection. Each test signs in, opens a palette or runs a menu row, acts on the UI
 * thread through host.OnUi or host.Post, and polls with HostFixture.WaitFor. It then checks both
 * the controls and the JSON files the server writes under its DataDir. Each finally block closes
 * windows, palettes and browser processes and undoes server changes, so later tests in the "host"
 * collection start from the same state. The helpers below the tests find plug-in types, fields,
 * nested controls and browser processes.
 */
extern alias plugin;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.AutoCAD.Windows;
using DevExpress.XtraEditors;
using Newtonsoft.Json.Linq;
using Xunit;
using BIMProjectPanel = plugin::SYNEVAN.FenraDex.Forms.BIMProjectPanel;
using EZDiskArchPanel = plugin::SYNEVAN.FenraDex.Forms.EZDiskArchPanel;
using EZGridViewPanel = plugin::SYNEVAN.FenraDex.Forms.EZGridViewPanel;
using EZTreeViewPanel = plugin::SYNEVAN.FenraDex.Forms.EZTreeViewPanel;
using FrmSearch = plugin::SYNEVAN.FenraDex.Forms.FrmSearch;
using FrmSearchResult = plugin::SYNEVAN.FenraDex.Forms.FrmSearchResult;
using FrmAdvResult = plugin::SYNEVAN.FenraDex.Forms.FrmAdvResult;
using FrmDiskArchBorrowFile = plugin::SYNEVAN.FenraDex.Forms.FrmDiskArchBorrowFile;
using FrmArchBorrow2 = plugin::SYNEVAN.FenraDex.Forms.FrmArchBorrow2;
using UCAdvItem = plugin::SYNEVAN.FenraDex.Forms.UCAdvItem;

namespace FenraDex.Tests
{
    /// <summary>
    /// Search and data-module jobs, started as the CAD menu's module rows start them (CadApp.ExecuteMenuCommand: the module row
    /// becomes the current navigation row, its tag runs through ProjectMenu.ExecuteCmd2).
    /// </summary>
    [Collection("host")]
    public class SearchTests
    {
        /// <summary>
        /// Lets reflection reach public and non-public, static and instance members alike, because
        /// most plug-in fields and handlers the tests touch are private.
        /// </summary>
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
        /// <summary>
        /// The dataId the server holds for the 规范 model; TopAdvSearch opens it and SaveTitle writes
        /// its rows.
        /// </summary>
        private const string StandardsDataID = "6e2c9a41-3b7d-4f05-8a1e-5d9c0b7f2a63";
        /// <summary>
        /// Shared by every class in the "host" collection, and Xunit runs tests of one collection
        /// one at a time, so the tests may leave and restore global UI state.
        /// </summary>
        private readonly HostFixture host;

        /// <summary>
        /// Xunit passes in the collection's single fixture instance.
        /// </summary>
        public SearchTests(HostFixture host)
        {
            this.host = host;
        }

        [Fact]
        public void TopAdvSearchShowsTheModelsRowsThatMatchTheTypedCondition()
        {
            // Every test signs in first, so a test can run alone or in any order.
            host.SignIn();
            // Null until the window opens, so the finally block disposes it only when it exists.
            FrmAdvResult frm = null;
            try
            {
                // A menu row naming a model the server doesn't have: the command's own message.
                host.Post(() => RunMenuRow("TopAdvSearch", "no-such-model", "规范查询"));
                // LastBox skips a box a failed server call may show first and returns the
                // command's own text.
                Assert.Equal("未找到数据实体 no-such-model,请检查服务器数据库", LastBox());

                // The 规范 model: the window shows its search column; 防火 typed, 查询: the matching row.
                host.Post(() => RunMenuRow("TopAdvSearch", StandardsDataID, "规范查询"));
                // Polls until a visible FrmAdvResult exists, because the command opens it
                // asynchronously on the UI thread.
                frm = (FrmAdvResult)HostFixture.WaitFor(() => HostFixture.OpenForm(f => f is FrmAdvResult && f.Visible), "the search window");
                Assert.Equal("规范查询", host.OnUi(() => frm.Text));
                // All walks every nested control, so UCAdvItem rows inside panels are found too.
                var items = host.OnUi(() => All(frm).OfType<UCAdvItem>().ToArray());
                // One condition row is expected, labelled by the model's single search column.
                Assert.Equal(new[] { "名称：" }, host.OnUi(() => items.Select(i => Field<Label>(i, "labName").Text).ToArray()));
                // The text box is a private field, so it is set through Field and not through the
                // designer's public surface.
                host.OnUi(() => Field<TextBox>(items[0], "txtValue").Text = "防火");
                // OnUi needs a value, hence the returned 0.
                host.OnUi(() => { Field<Button>(frm, "btnSearch").PerformClick(); return 0; });
                // Waits for the first grid that has any row, since the search result fills in
                // after the click.
                var view = HostFixture.WaitFor(() => host.OnUi(() => All(frm).OfType<DataGridView>().FirstOrDefault(g => g.RowCount > 0)), "the result rows");
                Assert.Equal(new[] { "建筑设计防火规范" }, host.OnUi(() =>
                {
                    // Takes the visible column headed 名称, so the check reads what a user sees and
                    // not a hidden copy of the column.
                    int i = view.Columns.Cast<DataGridViewColumn>().First(c => c.Visible && c.HeaderText == "名称").Index;
                    // Skips the grid's placeholder new row, so the array holds only result rows.
                    return view.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => Convert.ToString(r.Cells[i].FormattedValue)).ToArray();
                }));
            }
            finally
            {
                // Runs even when an assertion failed, so the next test does not find this window
                // or its state.
                host.OnUi(() =>
                {
                    frm?.Dispose();
                    ((System.Collections.IDictionary)PlugIn("Commands.TopAdvSearch").GetField("frms", Any).GetValue(null)).Clear();
                    // Drops the navigation row RunMenuRow set, returning CadApp to no current row.
                    PlugIn("CADExt.CadApp").GetField("s_CurrentNavRow", Any).SetValue(null, null);
                    return 0;
                });
            }
        }

        /// <summary>
        /// The disk tab's folder tree, its borrow box and the borrow window, through to the
        /// server's borrow request.
        /// </summary>
        [Fact]
        public void TheDiskTabListsTheProjectsFoldersAndFilesAndTheBorrowBoxBecomesABorrowRequest()
        {
            host.SignIn();
            // Both stay null until opened, so the finally block can pass them to null-tolerant
            // cleanup.
            PaletteSet palette = null;
            Process browser = null;
            try
            {
                // A disk-archive module (itemjson PLOT) among the server's modules: its tab in the palette.
                var disk = OpenDisk(out palette);
                // The folder tree is a private field of the disk panel.
                var tree = Field<TreeView>(disk, "tvFolder");
                Assert.Equal(new[] { "示例项目" }, host.OnUi(() => tree.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray()));

                // The project and its folder opened: the folders and the folder's files.
                TreeNode folder = host.OnUi(() => { tree.Nodes[0].Expand(); return tree.Nodes[0].Nodes[0]; });
                Assert.Equal("设计成果", host.OnUi(() => folder.Text));
                host.OnUi(() => { folder.Expand(); return 0; });
                // Only the first three entries are compared, so further children cannot break the
                // check.
                Assert.Equal(new[] { "施工图", "A-101.dwg", "设计说明.docx" }, host.OnUi(() => folder.Nodes.Cast<TreeNode>().Select(n => n.Text).Take(3).ToArray()));

                // The borrow box's button shows its two files; the borrow window lists them.
                var search = Field<ButtonEdit>(disk, "txtSearch");
                // The second button of the search box shows the borrow box as 借用N件; the server's
                // seed holds two files.
                Assert.Equal("借用2件", host.OnUi(() => search.Properties.Buttons[1].Caption));
                // The button edit draws each of its buttons as a child control whose Tag is that
                // button, so the child for Buttons[1] is found by Tag and its protected OnClick is
                // invoked.
                host.OnUi(() => typeof(Control).GetMethod("OnClick", Any).Invoke(All(search).First(b => b.Tag == search.Properties.Buttons[1]), new object[] { EventArgs.Empty }));
                var frm = (FrmDiskArchBorrowFile)HostFixture.WaitFor(() => HostFixture.OpenForm(f => f is FrmDiskArchBorrowFile && f.Visible), "the borrow window");
                // One grid row per file in the borrow box.
                Assert.Equal(2, host.OnUi(() => Field<DataGridView>(frm, "dgvList").RowCount));

                // Nothing ticked, 借用档案: the window's own message; all ticked: the request reaches the server, the box is empty.
                host.OnUi(() =>
                {
                    // A cell in the file-name column is made current before the select-all box is
                    // unticked; the assignment's value, false, is OnUi's result.
                    var list = Field<DataGridView>(frm, "dgvList");
                    list.CurrentCell = list.Rows[0].Cells[Field<DataGridViewColumn>(frm, "colFileName").Index];
                    return Field<CheckBox>(frm, "chkSelected").Checked = false;
                });
                // Posted, because the click shows a modal message box that CloseMessageBox then
                // closes.
                host.Post(() => Field<Button>(frm, "btnAppendFile").PerformClick());
                Assert.Equal("没有需要借用的文档", host.CloseMessageBox());
                host.OnUi(() => Field<CheckBox>(frm, "chkSelected").Checked = true);
                host.Post(() => Field<Button>(frm, "btnAppendFile").PerformClick());
                // The request's page opens in the browser program; the server holds the request and the box is empty.
                browser = HostFixture.WaitFor(() => Browsers("DiskArchBorrow.aspx").FirstOrDefault(), "the borrow request's page");
                Assert.Contains(host.Server.BaseUrl + "/BecauseApp/DiskArch/DiskArchBorrow.aspx?", CommandLine(browser));
                // The newest row of the server's borrow requests is the one this click made.
                JObject request = (JObject)JObject.Parse(File.ReadAllText(Path.Combine(host.Server.DataDir, "diskborrows.json")))["rows"].Last;
                // The request names both files of the box by their ids, comma-joined.
                Assert.Equal("1,2", (string)request["archfileids"]);
                // Polled, because the box's caption changes only after the request's reply
                // arrives.
                HostFixture.WaitFor(() => host.OnUi(() => search.Properties.Buttons[1].Caption) == "暂无", "the emptied borrow box");
            }
            finally
            {
                // Kill tolerates null and an already ended process, so this runs even if no
                // browser was found.
                Kill(browser);
                // The borrow window is closed only if still open, then the project panel and the
                // palette go.
                host.OnUi(() => { HostFixture.OpenForm(f => f is FrmDiskArchBorrowFile)?.Close(); BIMProjectPanel.Close(); palette?.Dispose(); return 0; });
            }
        }

        /// <summary>
        /// The tree module's borrow list: adding a node's files, the borrow form and the request it
        /// sends.
        /// </summary>
        [Fact]
        public void TheTreeModulesFilesAddedToTheBorrowListBecomeAnArchiveBorrowRequest()
        {
            host.SignIn();
            PaletteSet palette = null;
            // Snapshot of the browser processes running before the test; Browsers("") matches
            // every browser of this tree, since any command line contains the empty string.
            int[] browsers = Browsers("").Select(p => p.Id).ToArray();
            try
            {
                // The model 图集借阅 (the 标准图集 tree) has an archive borrow module (mode 2) on the server.
                var treePanel = OpenTreeModule(out palette, "5a8c1e93-2b7d-4f60-9e14-6d3b8a0c7f52");
                var tree = Field<TreeView>(treePanel, "trvSolution");
                var add = Field<ToolStripMenuItem>(treePanel, "mtgArchBorrow");
                var borrow = Field<ToolStripButton>(treePanel, "btnArchBorrow");
                HostFixture.WaitFor(() => host.OnUi(() => tree.Nodes.Count) > 0, "the tree's nodes");

                // 添加到 with no node chosen: the panel's own message; with 建筑图集 chosen: its folders' files join the borrow list.
                host.OnUi(() => tree.SelectedNode = null);
                host.Post(() => add.PerformClick());
                Assert.Equal("请先选择节点！", host.CloseMessageBox());
                // Selecting and clicking in one UI call shows no message, because a node is
                // chosen.
                host.OnUi(() => { tree.SelectedNode = tree.Nodes[0]; add.PerformClick(); return 0; });
                // The button's caption counts the files on the borrow list: two files under 建筑图集.
                Assert.Equal("(+2)", host.OnUi(() => borrow.Text));

                // The borrow form lists the two files; 确定: the request reaches the server (the flow's page then opens), the list is empty.
                host.Post(() => borrow.PerformClick());
                var frm = (FrmArchBorrow2)HostFixture.WaitFor(() => HostFixture.OpenForm(f => f is FrmArchBorrow2 && f.Visible), "the borrow form");
                // Each expected path is built with Path.Combine, so the separator before the file
                // name is the platform's while the folder part keeps its backslash.
                Assert.Equal(new[] { "12J609-防火门窗.pdf " + Path.Combine("建筑图集\\门窗", "12J609-防火门窗.pdf"), "16J607-建筑节能门窗.pdf " + Path.Combine("建筑图集\\门窗", "16J607-建筑节能门窗.pdf") },
                    host.OnUi(() => Field<DataGridView>(frm, "dgv_arch_borrow").Rows.Cast<DataGridViewRow>().Select(r => r.Cells["col_name"].FormattedValue + " " + r.Cells["col_path"].FormattedValue).ToArray()));
                // Posted, because 确定 leads to a page opening and the test must keep polling
                // meanwhile.
                host.Post(() => Field<Button>(frm, "btn_ok").PerformClick());
                // The list empties only once the server has taken the request.
                HostFixture.WaitFor(() => host.OnUi(() => borrow.Text) == "(+0)", "the emptied borrow list");
                JObject request = (JObject)JObject.Parse(File.ReadAllText(Path.Combine(host.Server.DataDir, "archborrowflows.json")))["rows"].Last;
                // The request is for the flow's data row and carries the two files' ids,
                // comma-joined.
                Assert.Equal(new[] { "d3f1a7c2-8e4b-4a9d-b5c6-7e2f0a1b9c84", "501,502" }, new[] { (string)request["dataid"], (string)request["pdms_pfids"] });
            }
            finally
            {
                // Kills only browsers started during this test, leaving any that ran before.
                foreach (Process p in Browsers("").Where(p => !browsers.Contains(p.Id))) Kill(p);
                host.OnUi(() =>
                {
                    HostFixture.OpenForm(f => f is FrmArchBorrow2)?.Dispose();
                    BIMProjectPanel.Close();
                    palette?.Dispose();
                    return 0;
                });
            }
        }

        /// <summary>
        /// The disk tab's file menu: upload into a folder, download the stored file, and borrow it
        /// twice.
        /// </summary>
        [Fact]
        public void AFileUploadedIntoADiskFolderIsListedDownloadedAndBorrowed()
        {
            // Signs in before anything else.
            host.SignIn();
            PaletteSet palette = null;
            // A fresh folder holds the file to upload and the downloaded copy; the finally block
            // deletes it with both.
            string dir = Directory.CreateDirectory(ServerFixture.ProjectFolder("disk")).FullName, file = Path.Combine(dir, "会议纪要.txt");
            File.WriteAllText(file, "第一次设计协调会");
            // Set only once the borrow is made, so the finally block undoes the borrow only then.
            JObject borrow = null;
            try
            {
                var disk = OpenDisk(out palette);
                var tree = Field<TreeView>(disk, "tvFolder");
                // Expands the project and 设计成果 and selects that folder in one UI call, since the
                // upload menu acts on the selected node.
                TreeNode folder = host.OnUi(() => { tree.Nodes[0].Expand(); tree.Nodes[0].Nodes[0].Expand(); return tree.SelectedNode = tree.Nodes[0].Nodes[0]; });

                // 上传文件 on 设计成果, the file chosen in the file dialog: the server stores it in the folder, the folder lists it.
                host.Post(() => Field<ToolStripMenuItem>(disk, "Menu_AppendArch_CliViz").PerformClick());
                ChooseFile(file);
                // Polled until the folder lists the new file, which happens after the upload
                // finishes.
                TreeNode added = HostFixture.WaitFor(() => host.OnUi(() => folder.Nodes.Cast<TreeNode>().FirstOrDefault(n => n.Text == "会议纪要.txt")), "the uploaded file in the folder");
                // The newest row of the server's disk files is the uploaded file, stored under
                // folder 11.
                JObject row = (JObject)JObject.Parse(File.ReadAllText(Path.Combine(host.Server.DataDir, "diskfiles.json")))["rows"].Last;
                Assert.Equal(new[] { "会议纪要.txt", "11" }, new[] { (string)row["file_name"], (string)row["folder_id"] });
                // The server keeps the content under its affix id in the files directory.
                Assert.Equal("第一次设计协调会", File.ReadAllText(Path.Combine(host.Server.DataDir, "files", (string)row["affix_id"])));

                // Its menu opened: 下载原始文件 shown; saved as 下载.txt: the stored file there.
                host.OnUi(() =>
                {
                    tree.SelectedNode = added;
                    typeof(ToolStripDropDown).GetMethod("OnOpening", Any).Invoke(added.ContextMenuStrip, new object[] { new System.ComponentModel.CancelEventArgs() });
                    return 0;
                });
                // 下载原始文件 must be offered for this file before it is clicked.
                Assert.True(host.OnUi(() => Field<ToolStripMenuItem>(disk, "Menu_FileDownloadOrig").Available));
                host.Post(() => Field<ToolStripMenuItem>(disk, "Menu_FileDownloadOrig").PerformClick());
                // The save dialog receives the target path, which the download then writes.
                ChooseFile(Path.Combine(dir, "下载.txt"));
                Assert.Equal("下载完成！", host.CloseMessageBox());
                Assert.Equal("第一次设计协调会", File.ReadAllText(Path.Combine(dir, "下载.txt")));

                // 借用 from its menu: the borrow box holds it (借用N件, N its rows) and the server stores the borrow; 借用 again: already borrowed.
                host.Post(() => Field<ToolStripMenuItem>(disk, "Menu_FileBorrow").PerformClick());
                Assert.Equal("借用成功.", host.CloseMessageBox());
                // The borrow box's server file; the caption counts all its rows, seed rows
                // included.
                var box = (JArray)JObject.Parse(File.ReadAllText(Path.Combine(host.Server.DataDir, "dv_f0047432-2c75-4e48-aefb-12ed6f47504d.json")))["rows"];
                Assert.Equal("借用" + box.Count + "件", host.OnUi(() => Field<ButtonEdit>(disk, "txtSearch").Properties.Buttons[1].Caption));
                // The newest row of the box is this file's borrow.
                borrow = (JObject)box.Last;
                Assert.Equal(new[] { "会议纪要.txt", (string)row["affix_id"] }, new[] { (string)borrow["filename"], (string)borrow["archfileid"] });
                // The server also records who borrowed it, the project#folder path and the
                // original file name.
                JObject stored = (JObject)JObject.Parse(File.ReadAllText(Path.Combine(host.Server.DataDir, "bim_model_file.json")))["rows"].Last;
                Assert.Equal(new[] { "10001", "示例项目#设计成果", "会议纪要.txt" }, new[] { (string)stored["user_no"], (string)stored["borrow_path"], (string)stored["fileold"] });
                // A second borrow of the same file must be refused.
                host.Post(() => Field<ToolStripMenuItem>(disk, "Menu_FileBorrow").PerformClick());
                Assert.Equal("该文件已经借用.", host.CloseMessageBox());
            }
            finally
            {
                // The borrow leaves the box (as a request of it), so the box holds its seed rows again.
                if (borrow != null) host.Server.Post("Service/DiskService.asmx", new NameValueCollection
                    { { "m", "CreateBorrowingProcess" }, { "borrowfileids", (string)borrow["archfileid"] }, { "BIMToken", host.Server.Login() } });
                // Recursive delete, since the folder now also holds 下载.txt.
                Directory.Delete(dir, true);
                host.OnUi(() => { BIMProjectPanel.Close(); palette?.Dispose(); return 0; });
            }
        }

        /// <summary>Types the path into the open/save file dialog that opens now and presses its button.</summary>
        private void ChooseFile(string path)
        {
            // Waits for either a file dialog or a message box; a message box here means the menu
            // failed instead of asking for a file.
            Form dialog = HostFixture.WaitFor(() => HostFixture.OpenForm(f => f.GetType().Name == "DialogForm" || f.GetType().Name == "MessageBoxForm"), "the file dialog");
            // If a message box came, the assertion fails with the box's text, which
            // CloseMessageBox returns while closing it.
            Assert.True(dialog.GetType().Name == "DialogForm", dialog.GetType().Name == "DialogForm" ? null : host.CloseMessageBox());
            host.OnUi(() =>
            {
                // The dialog form's owner field holds the FileDialog, whose private file-name box
                // and open/save button are filled in and pressed as a user would.
                object owner = dialog.GetType().GetField("owner", Any).GetValue(dialog);
                ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", Any).GetValue(owner)).Text = path;
                ((Button)typeof(FileDialog).GetField("openSaveButton", Any).GetValue(owner)).PerformClick();
                // OnUi needs a value, hence the returned 0.
                return 0;
            });
        }

        /// <summary>
        /// A tree module's folder tree and its keyword search across folders and files.
        /// </summary>
        [Fact]
        public void TheTreeModuleShowsTheModelsTreeAndItsSearchListsTheMatchingNodes()
        {
            host.SignIn();
            // Null until opened, so the finally block disposes it only when it exists.
            PaletteSet palette = null;
            try
            {
                // A tree module (DisplayMode TreeView) over the model 标准图集 among the server's modules: its tab shows the model's tree.
                var treePanel = OpenTreeModule(out palette);
                var tree = Field<TreeView>(treePanel, "trvSolution");
                // Polled, because the module's nodes load after the tab opens.
                HostFixture.WaitFor(() => host.OnUi(() => tree.Nodes.Count) > 0, "the tree's nodes");
                Assert.Equal(new[] { "建筑图集", "结构图集" }, host.OnUi(() => tree.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray()));
                Assert.Equal(new[] { "楼梯", "门窗" }, host.OnUi(() => tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray()));

                // 查找 with no keyword: the window's own message; then 门: the result lists the matching folder and its folder's files with their paths.
                host.OnUi(() => { Field<ToolStripButton>(treePanel, "btnSearch").PerformClick(); return 0; });
                var search = (FrmSearch)HostFixture.WaitFor(() => HostFixture.OpenForm(f => f is FrmSearch && f.Visible), "the search window");
                // Posted, because an empty keyword shows a modal message box.
                host.Post(() => Field<Button>(search, "btnSearch").PerformClick());
                Assert.Equal("请先输入查找的关键字。", host.CloseMessageBox());
                host.OnUi(() => Field<TextBox>(search, "txtInput").Text = "门");
                host.Post(() => Field<Button>(search, "btnSearch").PerformClick());
                // Either the result window or a message box may open, so the test waits for
                // whichever comes first.
                var result = HostFixture.WaitFor(() => HostFixture.OpenForm(f => f is FrmSearchResult && f.Visible || f.GetType().Name == "MessageBoxForm"), "the search result");
                // A message box in place of the results fails the test with that box's text.
                Assert.True(result is FrmSearchResult, result is FrmSearchResult ? null : host.CloseMessageBox());
                // Paths in the result list use backslashes whatever the platform, unlike the
                // borrow form's paths.
                Assert.Equal(new[] { "门窗 建筑图集\\门窗", "12J609-防火门窗.pdf 建筑图集\\门窗\\12J609-防火门窗.pdf", "16J607-建筑节能门窗.pdf 建筑图集\\门窗\\16J607-建筑节能门窗.pdf" }, host.OnUi(() => Field<ListView>((FrmSearchResult)result, "_lvResult").Items.Cast<ListViewItem>()
                    .Select(i => i.SubItems[0].Text + " " + i.SubItems[1].Text).ToArray()));
            }
            finally
            {
                host.OnUi(() =>
                {
                    // OpenForms is copied with ToArray first, since disposing forms removes them
                    // from that collection during the loop.
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f is FrmSearch || f is FrmSearchResult).ToArray()) f.Dispose();
                    BIMProjectPanel.Close();
                    palette?.Dispose();
                    return 0;
                });
            }
        }

        /// <summary>
        /// A grid row's data form opened from its link, saved, and closed, after which the row
        /// shows the saved value.
        /// </summary>
        [Fact]
        public void TheRowsDataFormSavedAndClosedRefreshesTheRowFromTheServer()
        {
            host.SignIn();
            PaletteSet palette = null;
            BIMProjectPanel panel = null;
            // Null until found, so Kill in the finally block has nothing to do if the form never
            // opened.
            Process browser = null;
            try
            {
                // A palette with only the server's own modules; 规范 is one of them.
                panel = host.OnUi(() => Palette.Open(out palette));
                TabPage page = host.OnUi(() => panel.TabCtr.TabPages.Cast<TabPage>().First(p => p.Text == "规范"));
                // Posted, because choosing the tab makes the module's grid asynchronously.
                host.Post(() => panel.TabCtr.SelectedTab = page);
                var grid = HostFixture.WaitFor(() => host.OnUi(() => All(page).OfType<EZGridViewPanel>().FirstOrDefault()), "the module's grid");
                // The grid control wraps a plain DataGridView, which holds the rows and the link
                // editor.
                var view = (DataGridView)All(grid.DevGridControl).First(c => c is DataGridView);
                // The 规范 model's seed holds two rows.
                HostFixture.WaitFor(() => host.OnUi(() => view.RowCount == 2), "the rows in the grid");

                // The second row's link opens its data form in the browser program; the form saves a new 名称 and closes.
                host.Post(() =>
                {
                    // The second row's first cell is made current and clicked through the
                    // protected OnCellMouseClick, which shows the link editor; its inner control
                    // is then clicked.
                    view.CurrentCell = view.Rows[1].Cells[0];
                    typeof(DataGridView).GetMethod("OnCellMouseClick", Any).Invoke(view, new object[]
                        { new DataGridViewCellMouseEventArgs(0, 1, 5, 5, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)) });
                    typeof(Control).GetMethod("OnClick", Any).Invoke(view.Controls.OfType<HyperLinkEdit>().First().Controls[0], new object[] { EventArgs.Empty });
                });
                // The form's page is recognised by its edit mode and row key in a browser command
                // line.
                browser = HostFixture.WaitFor(() => Browsers("mode=edit&keyval=2&").FirstOrDefault(), "the data form");
                // Stores the new name as the form's save would, since the browser program itself
                // is not driven.
                SaveTitle(2, "混凝土结构设计规范(2015年版)");
                // Ending the browser stands for the user closing the form.
                Kill(browser);

                // The closed form's row is read again from the server (OpenDataEntity1): the grid shows the saved name.
                int col = host.OnUi(() => view.Columns.Cast<DataGridViewColumn>().First(c => c.Visible && c.HeaderText == "名称").Index);
                // Polled, because the row is reread from the server only after the form has
                // closed.
                HostFixture.WaitFor(() => host.OnUi(() => Convert.ToString(view.Rows[1].Cells[col].FormattedValue)) == "混凝土结构设计规范(2015年版)", "the refreshed row");
            }
            finally
            {
                Kill(browser);
                // Restores the seed name even when the test failed, so other tests see the two
                // rows as seeded.
                SaveTitle(2, "混凝土结构设计规范");
                host.OnUi(() => { BIMProjectPanel.Close(); palette?.Dispose(); return 0; });
            }
        }

        /// <summary>Stores a 规范 row's 名称 as the data form's save does (UpdateDataView).</summary>
        private void SaveTitle(int id, string title)
        {
            // A fresh token for the direct server call.
            string token = host.Server.Login();
            // Sends UpdateDataView with a one-row Table holding the row's id, its new title and a
            // row-state value.
            string reply = host.Server.Post("bimsystem/DataModelHandler.ashx", new NameValueCollection
            {
                { "m", "UpdateDataView" }, { "dataId", StandardsDataID }, { "BIMToken", token },
                { "updateXML", new JObject { ["Table"] = new JArray(new JObject { ["id"] = id, ["title"] = title, ["datarowstate"] = 16 }) }.ToString() }
            });
            // The server's reply must report success, or the name was not stored.
            Assert.Contains("\"ok\":true", reply);
        }

        /// <summary>The palette with a disk-archive module (itemjson PLOT) among the server's modules, its tab chosen.</summary>
        private EZDiskArchPanel OpenDisk(out PaletteSet palette)
        {
            // A local is needed because C# lambdas cannot use the out parameter.
            PaletteSet set = null;
            // Palette.Open calls the callback with the modules table, so the disk module is added
            // to the server's modules before the palette builds its tabs.
            BIMProjectPanel panel = host.OnUi(() => Palette.Open(out set, t =>
            {
                DataRow m = t.NewRow();
                // itemjson PLOT makes the module a disk archive; its caption names the tab found
                // below.
                m["ModuleID"] = "M90"; m["CaptionCN"] = "档案云盘"; m["ModuleType"] = "module_list"; m["ModuleUIType"] = "tab"; m["OrderBy"] = 9; m["itemjson"] = "PLOT";
                t.Rows.Add(m);
            }));
            palette = set;
            // The tab is found by the caption given to the module row.
            TabPage page = host.OnUi(() => panel.TabCtr.TabPages.Cast<TabPage>().First(p => p.Text == "档案云盘"));
            host.Post(() => panel.TabCtr.SelectedTab = page);
            // Polled, because the panel is created only once its tab is shown.
            return HostFixture.WaitFor(() => host.OnUi(() => All(page).OfType<EZDiskArchPanel>().FirstOrDefault()), "the disk panel");
        }

        /// <summary>The palette with a tree module (DisplayMode TreeView) over the model 标准图集 (or dataID) among the server's modules, its tab chosen.</summary>
        private EZTreeViewPanel OpenTreeModule(out PaletteSet palette, string dataID = "7b3e5c10-4d2a-4e8f-9a61-3c5d7e9f1b20")
        {
            // A local is needed because C# lambdas cannot use the out parameter.
            PaletteSet set = null;
            BIMProjectPanel panel = host.OnUi(() => Palette.Open(out set, t =>
            {
                // The modules table gets these three columns before the row is filled;
                // DataTable.Add throws if a column already exists.
                foreach (string c in new[] { "DATA_TAG", "DATA_OPTIONS", "DATA_NAME" }) t.Columns.Add(c);
                DataRow m = t.NewRow();
                // DisplayMode TreeView makes the module a tree module; its caption names the tab
                // found below.
                m["ModuleID"] = "M91"; m["CaptionCN"] = "标准图集"; m["ModuleType"] = "module_list"; m["ModuleUIType"] = "tab"; m["OrderBy"] = 9; m["DisplayMode"] = "TreeView";
                // DATA_TAG carries the model's dataID, so callers can open the tree over another
                // model.
                m["DATA_TAG"] = dataID; m["DATA_OPTIONS"] = ""; m["DATA_NAME"] = "标准图集";
                t.Rows.Add(m);
            }));
            // Hands the palette out so the caller can dispose it.
            palette = set;
            TabPage page = host.OnUi(() => panel.TabCtr.TabPages.Cast<TabPage>().First(p => p.Text == "标准图集"));
            host.Post(() => panel.TabCtr.SelectedTab = page);
            // Polled, because the tree panel is created only once its tab is shown.
            return HostFixture.WaitFor(() => host.OnUi(() => All(page).OfType<EZTreeViewPanel>().FirstOrDefault()), "the tree module");
        }

        /// <summary>This tree's browser programs whose command line holds part (other trees' tests may run theirs meanwhile).</summary>
        private static Process[] Browsers(string part)
        {
            // Only programs started from this repository's bin folder count, with "/" as the
            // separator the command lines use.
            string bin = Path.Combine(ServerFixture.RepoRoot, "bin") + "/";
            // Each process's command line must name the browser program and contain part.
            return Process.GetProcesses().Where(p => { string c = CommandLine(p); return c.Contains(bin) && c.Contains("EzBrowser.exe") && c.Contains(part); }).ToArray();
        }

        private static void Kill(Process p)
        {
            // A null process is skipped; an ended one throws InvalidOperationException, which is
            // ignored.
            try { p?.Kill(); }
            catch (InvalidOperationException) { } // already ended
        }

        private static string CommandLine(Process p)
        {
            // Reads the Linux /proc command line, whose arguments are separated by NUL characters,
            // and joins them with spaces; an ended process yields an empty string.
            try { return File.ReadAllText("/proc/" + p.Id + "/cmdline").Replace('\0', ' '); }
            catch (IOException) { return ""; }
        }

        /// <summary>Runs a module row of the CAD menu as CadApp.ExecuteMenuCommand does; the row is one of the server's modules with the menu's columns.</summary>
        internal static void RunMenuRow(string tag, string moduleData, string caption)
        {
            // Fetches the server's CAD modules and copies the first table, so the added columns do
            // not change the plug-in's own data.
            var modules = (DataSet)PlugIn("DataService").GetMethod("GetCadModules", new[] { typeof(bool) }).Invoke(null, new object[] { false });
            DataTable table = modules.Tables[0].Copy();
            table.Columns.Add("EZ_MODULEID");
            table.Columns.Add("CATALOG_MAP_NAME_FIELD");
            // The 規范 module row is the template; the lookup throws if the server has no such row.
            DataRow row = table.Select("CaptionCN='规范'")[0];
            // The menu's columns carry the module data (a model id) and the window's caption.
            row["EZ_MODULEID"] = moduleData;
            row["CATALOG_MAP_NAME_FIELD"] = caption;
            // The row becomes the current navigation row before the command runs, as the menu
            // does.
            PlugIn("CADExt.CadApp").GetField("s_CurrentNavRow", Any).SetValue(null, row);
            // The menu item carries the command tag and the module's id as its name, and
            // ExecuteCmd2 gets the tag and the row as well.
            PlugIn("ProjectMenu").GetMethod("ExecuteCmd2", Any).Invoke(null, new object[] { new ToolStripMenuItem(caption) { Tag = tag, Name = row["ModuleID"].ToString() }, tag, row });
        }

        /// <summary>The text of the last of the message boxes that open now (a failed server call shows its own first).</summary>
        private string LastBox()
        {
            // Closes the first box, waits half a second for any following box, then closes each
            // one in turn, keeping the last text; for a failed call's box followed by the
            // command's box, the second text is returned.
            string text = host.CloseMessageBox();
            System.Threading.Thread.Sleep(500);
            while (HostFixture.OpenForm(f => f.GetType().Name == "MessageBoxForm") != null) text = host.CloseMessageBox();
            return text;
        }

        private static T Field<T>(object owner, string name)
        {
            // GetField returns null for an unknown name, and GetValue on it throws, so a
            // misspelled name fails the test at once.
            return (T)owner.GetType().GetField(name, Any).GetValue(owner);
        }

        private static IEnumerable<Control> All(Control parent)
        {
            // Yields each child followed by all of its descendants, depth first.
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        private static Type PlugIn(string name)
        {
            // Resolves a type in the plug-in's namespace; passing true makes GetType throw rather
            // than return null for a wrong name.
            return typeof(BIMProjectPanel).Assembly.GetType("SYNEVAN.FenraDex." + name, true);
        }
    }
}
