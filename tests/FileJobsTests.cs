/*
 * Runs the design tree's file jobs end to end inside the CAD host, one test per job. Each test
 * calls CheckInTests' set-up, starts a job through ci.Run with its menu text and tag, and drives
 * the dialogs that follow by reading their private fields through reflection. It then checks the
 * result on the server (through Post, or the server's JSON data files), in the tree and in the
 * local folders. host.OnUi runs code on the UI thread and returns its value, while host.Post
 * queues code there without waiting, for steps that open a modal box. Each test tears down in
 * finally and closes any window it may have left open, since every test shares the one host
 * fixture.
 */
extern alias plugin;
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Newtonsoft.Json.Linq;
using Xunit;
using CadApplication = Autodesk.AutoCAD.ApplicationServices.Application;
using FrmCopyFiles = plugin::SYNEVAN.FenraDex.Forms.FrmCopyFiles;
using FrmExportFile = plugin::SYNEVAN.FenraDex.Forms.FrmExportFile;
using FrmFile = plugin::SYNEVAN.FenraDex.Forms.FrmFile;
using FrmFileAttribute = plugin::SYNEVAN.FenraDex.Forms.FrmFileAttribute;
using FrmRenameFiles = plugin::SYNEVAN.FenraDex.Forms.RNRule.FrmRenameFiles;
using FrmUserSelectFiles = plugin::SYNEVAN.FenraDex.Forms.FrmUserSelectFiles;

namespace FenraDex.Tests
{
    /// <summary>
    /// File jobs of the design tree: run as their menu rows run them, on a drawing that CheckInTests' set-up
    /// puts on the server and in the tree.
    /// </summary>
    [Collection("host")]
    public class FileJobsTests
    {
        /// <summary>
        /// Public, non-public, static and instance together, so GetField and GetMethod also find
        /// designer fields such as txtName and btnOK and protected methods such as
        /// OnNodeMouseDoubleClick.
        /// </summary>
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
        private readonly HostFixture host;
        private readonly CheckInTests ci;
        /// <summary>
        /// Returns the open message box, or null when none is open. Waits use the pattern box() ??
        /// OpenForm(...), so they end on whichever appears first. The assertion that follows,
        /// Assert.True(box() == null, ...), then fails with an unexpected message's text instead of
        /// timing out.
        /// </summary>
        private readonly Func<Form> box = () => HostFixture.OpenForm(f => f.GetType().Name == "MessageBoxForm");

        /// <summary>
        /// xUnit passes in the shared HostFixture because of the "host" collection. Each test
        /// instance gets its own CheckInTests, whose SetUp supplies the drawing, its node, the tree
        /// and the helpers Run, Answer, Row, Call and Texts.
        /// </summary>
        public FileJobsTests(HostFixture host)
        {
            this.host = host;
            ci = new CheckInTests(host);
        }

        [Fact]
        public void ALockedDrawingIsRenamedThenDeletedOnTheServerInTheTreeAndLocally()
        {
            // SetUp runs before try, so TearDown in finally only undoes a set-up that completed.
            ci.SetUp();
            try
            {
                // Taken before the rename, so it is the drawing's old path. It is used later to
                // check that the file moved rather than was copied.
                string local = host.OnUi(() => ci.projects.DesignPanel.GetFilePath(ci.node));
                // 删除 of a drawing not locked to the user is refused.
                host.OnUi(() => ci.tree.SelectedNode = ci.node);
                // At this point the drawing has not yet been locked, so the job is refused. Lock()
                // then locks and downloads it, which the rename and the delete both need.
                ci.Run("删除", "DeleteFile", ci.node);
                Assert.EndsWith("，不允许删除！", host.CloseMessageBox());
                Lock();

                // 重命名: the unchanged name is refused by the dialog, then a new name is taken.
                ci.Run("重命名", "ModifyFile", ci.node);
                // The wait returns either the message box or the FrmFile dialog, whichever shows
                // first.
                var frm = (FrmFile)HostFixture.WaitFor(() => box() ?? HostFixture.OpenForm(f => f is FrmFile), "the rename dialog");
                Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
                // Posted, because the click opens a modal message box that would block a waiting
                // OnUi call. CloseMessageBox reads that box's text and closes it.
                host.Post(() => ((Button)frm.AcceptButton).PerformClick());
                Assert.Equal("文件名称没有改变！", host.CloseMessageBox());
                string renamed = "R-" + ci.name;
                // The text box takes the name without extension. For a name such as A.dwg it gets
                // "R-A", and the server row and the tree node are expected to read "R-A.dwg".
                host.Post(() => { ((TextBox)typeof(FrmFile).GetField("txtName", Any).GetValue(frm)).Text = Path.GetFileNameWithoutExtension(renamed); ((Button)frm.AcceptButton).PerformClick(); });
                Assert.Equal("文件重命名成功！", host.CloseMessageBox());
                Assert.Equal(renamed, ci.Row(ci.fileID)["FileName"].ToString());
                Assert.Equal(renamed, host.OnUi(() => ci.node.Text));
                // The rename keeps the folder, so the renamed file must sit beside the old path,
                // and the old path must be gone.
                string moved = Path.Combine(Path.GetDirectoryName(local), renamed);
                Assert.True(File.Exists(moved) && !File.Exists(local));

                // 删除, answered Yes: gone from the server, the tree and the folder.
                ci.Run("删除", "DeleteFile", ci.node);
                // Answer confirms the box whose text contains this phrase, which sends the delete
                // on.
                ci.Answer(box, "删除之后不可恢复");
                // Once the node is removed from the tree, its TreeView property becomes null. A
                // message box appearing first also ends the wait.
                HostFixture.WaitFor(() => box() != null || host.OnUi(() => ci.node.TreeView == null), "the file gone from the tree");
                Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
                // The test takes a version reply of -1 as the file no longer being on the server.
                Assert.Contains("\"results\":-1", Post("GetLatestVersionNo", new NameValueCollection { { "fileID", ci.fileID.ToString() } }));
                Assert.False(File.Exists(moved));
            }
            finally
            {
                // Closes the dialog if a failed step left it open. The lambda returns 0 because
                // OnUi needs a function with a result.
                host.OnUi(() => { HostFixture.OpenForm(f => f is FrmFile)?.Close(); return 0; });
                ci.TearDown();
            }
        }

        [Fact]
        public void LockedDrawingsCheckedInTheBatchDeleteWindowAreDeleted()
        {
            ci.SetUp();
            try
            {
                // Read before the batch delete, which removes this file.
                string local = host.OnUi(() => ci.projects.DesignPanel.GetFilePath(ci.node));
                Lock();

                // 批量删除 on the catalog: OK with nothing checked is refused; then the locked drawing checked, OK, Yes.
                SelectFiles("批量删除", "BatchDeleteFile", "没有选择可以删除的文件！");
                ci.Answer(box, "确定要删除吗？");
                Assert.Equal("已删除选择的文件！", host.CloseMessageBox());
                Assert.Contains("\"results\":-1", Post("GetLatestVersionNo", new NameValueCollection { { "fileID", ci.fileID.ToString() } }));
                Assert.False(File.Exists(local));
                Assert.True(host.OnUi(() => ci.node.TreeView == null));
            }
            finally
            {
                host.OnUi(() => { HostFixture.OpenForm(f => f is FrmUserSelectFiles)?.Close(); return 0; });
                ci.TearDown();
            }
        }

        [Fact]
        public void TheAreaItemsLocateTheDrawingThatStandsForItInTheOtherArea()
        {
            ci.SetUp();
            try
            {
                // 更新为设计参考区 on the work drawing before the reference area holds its copy.
                TreeNode refRoot = host.OnUi(() =>
                {
                    // Builds the root for catalog 5 and adds it to the tree, so that
                    // LocateCheckOrXrefAreaFile has nodes to search.
                    TreeNode root = Palette.CatalogNode(ci.projects, 5);
                    ci.tree.Nodes.Add(root);
                    return root;
                });
                // Posted: with no copy in that area yet, the job shows a modal message.
                host.Post(() => ci.projects.DesignPanel.LocateCheckOrXrefAreaFile(ci.node, 1));
                Assert.Equal("设计参考区  中不存在对应文件图纸。", host.CloseMessageBox());

                // Its copy in 设计参考区, linked by XrefDataID: located (selected, its folder expanded).
                string refName = "REF-" + ci.name;
                // AddFile2 returns the new file's ID. The second file gets no link and serves
                // later as the unlinked case.
                int refID = (int)ci.Call("EnterpriseServices.AddFile2", new JObject { ["@CatalogID"] = 5, ["@FileName"] = refName });
                ci.Call("EnterpriseServices.AddFile2", new JObject { ["@CatalogID"] = 5, ["@FileName"] = "NOLINK-" + ci.name });
                // Setting XrefDataID on the copy to the work drawing's ID is the link that both
                // locate jobs follow, from the work drawing to the copy and back.
                ci.Call("UpdateFileInfo", new JObject { ["@fileid"] = refID, ["@XrefDataID"] = ci.fileID });
                // Run through OnUi instead of Post, since a successful locate shows no box and
                // only changes the selection.
                host.OnUi(() => { ci.projects.DesignPanel.LocateCheckOrXrefAreaFile(ci.node, 1); return 0; });
                Assert.Equal(refName, host.OnUi(() => ci.tree.SelectedNode?.Text));
                Assert.True(host.OnUi(() => refRoot.IsExpanded));

                // 更新为当前项目设计图纸 on the copy: back to the work drawing.
                TreeNode refNode = host.OnUi(() => ci.tree.SelectedNode);
                // Read the selection first, so that this step starts from the copy the previous
                // step located.
                host.OnUi(() => { ci.projects.DesignPanel.LocateWorkAreaFile(refNode); return 0; });
                // Assert.Same checks that the very node object from the set-up is selected, not
                // merely a node with the same text.
                Assert.Same(ci.node, host.OnUi(() => ci.tree.SelectedNode));

                // On a reference drawing linked to none: the code's own message.
                TreeNode unlinked = host.OnUi(() => refNode.Parent.Nodes.Cast<TreeNode>().First(n => n.Text == "NOLINK-" + ci.name));
                host.Post(() => ci.projects.DesignPanel.LocateWorkAreaFile(unlinked));
                Assert.EndsWith("  中不存在对应的文件图纸。", host.CloseMessageBox());
            }
            finally
            {
                ci.TearDown();
            }
        }

        [Fact]
        public void ALockedDrawingsContentIsReplacedFromAFileOnDiskAndUploaded()
        {
            ci.SetUp();
            // A folder under the project directory that is not a catalog folder, used as the
            // source for the import.
            string outside = Path.Combine(ci.prjDir, "outside");
            // UPDATE_FILE_BYINCREMENT: whole uploads, as the incremental upload's helper program FenraDexService is not in the tree.
            LoadSettings();
            try
            {
                // Import needs the drawing locked to the user, as the refusals elsewhere show for
                // other jobs.
                Lock();
                // A drawing of the same name outside the project, and one of another name.
                Directory.CreateDirectory(outside);
                host.OnUi(() =>
                {
                    // new Database(true, true) builds an empty default drawing with no open
                    // document. One file gets the set-up's name and an "IMPORTED" text; the other
                    // gets a different name and no text.
                    using (var db = new Database(true, true)) { CheckInTests.AddText(db, "IMPORTED"); db.SaveAs(Path.Combine(outside, ci.name), DwgVersion.Current); }
                    using (var db = new Database(true, true)) { db.SaveAs(Path.Combine(outside, "other.dwg"), DwgVersion.Current); }
                    return 0;
                });
                // Makes the import's file dialog open in the outside folder, as it would after an
                // earlier import from there.
                LastFolder("CoffImportFilePath", outside);

                // 导入图纸 with a file of another name: refused.
                ci.Run("导入图纸", "ImportFile", ci.node);
                // The import first asks whether to overwrite, and only then opens the file dialog.
                ci.Answer(box, "覆盖");
                ChooseFile("导入图纸", Path.Combine(outside, "other.dwg"));
                Assert.Equal("文件名必须相同。", host.CloseMessageBox());

                // With the file of the same name: the local copy replaced, then uploaded as the next version.
                ci.Run("导入图纸", "ImportFile", ci.node);
                ci.Answer(box, "覆盖");
                ChooseFile("导入图纸", Path.Combine(outside, ci.name));
                // Two confirmations follow a matching file: replace the local copy, then upload
                // it.
                ci.Answer(box, "是否用外部文件替换");
                ci.Answer(box, "是否需要上传到服务器");
                string local = host.OnUi(() => ci.projects.DesignPanel.GetFilePath(ci.node));
                Assert.Contains("IMPORTED", ci.Texts(local));
                // The set-up's drawing starts at version 0, as the attributes test shows, so "1"
                // marks the upload as the next version.
                HostFixture.WaitFor(() => box() != null || ci.Row(ci.fileID)["VersionNo"].ToString() == "1", "the next version on the server");
                Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
                // The server keeps each upload under files/ named by its AffixID. The upload is
                // queued, so the test waits for the file to exist before reading it.
                string stored = Path.Combine(host.Server.DataDir, "files", ci.Row(ci.fileID)["AffixID"].ToString());
                HostFixture.WaitFor(() => File.Exists(stored), "the queued upload");
                Assert.Contains("IMPORTED", ci.Texts(stored));
            }
            finally
            {
                ci.TearDown();
            }
        }

        /// <summary>The server's settings, as FrmLogin loads them at sign-in.</summary>
        private void LoadSettings()
        {
            // The type is found by name in the plugin's assembly. InitConfigCache is static, so it
            // is invoked with no target and no arguments.
            host.OnUi(() => typeof(FrmFile).Assembly.GetType("SYNEVAN.FenraDex.BIMConfig").GetMethod("InitConfigCache").Invoke(null, null));
        }

        /// <summary>The folder that the job's file dialog remembers (its setting), as after an earlier use.</summary>
        private void LastFolder(string setting, string dir)
        {
            // Passing the parameter types selects the SetSetting overload that takes two strings.
            // It is static, invoked with the setting's name and the folder.
            host.OnUi(() => typeof(FrmFile).Assembly.GetType("SYNEVAN.FenraDex.BIMSetting").GetMethod("SetSetting", new[] { typeof(string), typeof(string) }).Invoke(null, new object[] { setting, dir }));
        }

        /// <summary>Picks a file in the open-file dialog titled so, as a user types its path and clicks Open.</summary>
        private void ChooseFile(string title, string path)
        {
            // The dialog is matched by its caption and by a form type whose full name contains
            // "DialogForm".
            Form dlg = HostFixture.WaitFor(() => box() ?? HostFixture.OpenForm(f => f.Text == title && f.GetType().FullName.Contains("DialogForm")), "the " + title + " file dialog");
            Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
            // Posted, because accepting the file hands control back to the job, which may open
            // modal boxes. The dialog's owner field holds the FileDialog, whose private name box
            // and Open button are set and clicked as a user would.
            host.Post(() =>
            {
                object owner = dlg.GetType().GetField("owner", Any).GetValue(dlg);
                ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", Any).GetValue(owner)).Text = path;
                ((Button)typeof(FileDialog).GetField("openSaveButton", Any).GetValue(owner)).PerformClick();
            });
        }

        [Fact]
        public void AnOutsideDrawingIsAddedToTheCatalogUnderTheNameGivenInTheRenameWindow()
        {
            ci.SetUp();
            LoadSettings();
            // rule starts as null, so that finally deletes the server's rename rule only if this
            // test created it.
            string outside = Path.Combine(ci.prjDir, "outside"), name = "EXT-" + ci.name, renamed = "RN-" + ci.name, rule = null;
            try
            {
                Directory.CreateDirectory(outside);
                host.OnUi(() => { using (var db = new Database(true, true)) { CheckInTests.AddText(db, "OUTSIDE"); db.SaveAs(Path.Combine(outside, name), DwgVersion.Current); } return 0; });
                LastFolder("LastAddExternalFileDir", outside);
                // The rule's body has two parts: the keyword "ext" and 剩余字符. The reply's "results"
                // holds the new rule's ID as a string, which is later matched against the combo
                // box's keys and used for deletion.
                rule = (string)JObject.Parse(Post("AddFileRenameRule", new NameValueCollection { { "rulesname", "前缀-其余" }, { "rulettype", "2" },
                    { "body", "[{\"名称规则\":\"ext\"},{\"名称规则\":\"剩余字符\"}]" } }))["results"];
                // The set-up's drawing sits in this catalog, so the outside drawing is added
                // beside it.
                TreeNode catalog = host.OnUi(() => ci.node.Parent);
                host.OnUi(() => ci.tree.SelectedNode = catalog);

                // 添加外部文件: the outside drawing chosen; the rename window (SetTextStyleOption) refuses an empty name.
                ci.Run("添加外部文件", "AddExternalFile", catalog);
                ChooseFile("添加外部文件", Path.Combine(outside, name));
                // Matched only once it is visible, so the wait does not stop early on an instance
                // that is not yet shown.
                var frm = (FrmRenameFiles)HostFixture.WaitFor(() => box() ?? HostFixture.OpenForm(f => f is FrmRenameFiles && f.Visible), "the rename window");
                Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
                Button ok = host.OnUi(() => (Button)typeof(FrmRenameFiles).GetField("btnOK", Any).GetValue(frm));
                // A rule of a keyword and 剩余字符 (the rest kept): the keyword takes the rule's case, the rest stays as it was.
                ComboBox rules = host.OnUi(() => (ComboBox)typeof(FrmRenameFiles).GetField("cmbRules", Any).GetValue(frm));
                // The combo box's items are KeyValuePair<int, string>. The rule is chosen by its
                // key, compared as text with the ID the server returned.
                host.OnUi(() => rules.SelectedItem = rules.Items.OfType<System.Collections.Generic.KeyValuePair<int, string>>().First(i => i.Key.ToString() == rule));
                // The file "EXT-" + name becomes "ext-" + name. The keyword part takes the rule's
                // lower case, and the rest, "-" plus the set-up's name, is kept as it was.
                Assert.Equal("ext-" + ci.name, host.OnUi(() => frm.GetFiles().Rows[0]["RenameTo"].ToString()));
                // An empty target name is refused, and the message names the outside file's full
                // path.
                host.Post(() => { frm.GetFiles().Rows[0]["RenameTo"] = ""; ok.PerformClick(); });
                Assert.Equal("文件名称无效：" + Path.Combine(outside, name), host.CloseMessageBox());

                // Under the new name: copied into the catalog's folder, uploaded locked to the user, shown in the tree.
                host.Post(() => { frm.GetFiles().Rows[0]["RenameTo"] = renamed; ok.PerformClick(); });
                // Ends when the node with the new name appears under the catalog, or when a
                // message box shows first.
                HostFixture.WaitFor(() => box() != null || host.OnUi(() => catalog.Nodes.Cast<TreeNode>().Any(n => n.Text == renamed)), "the added drawing in the tree");
                Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
                // The added drawing's server row, found by its new name among catalog 1's rows.
                JObject added = (JObject)JObject.Parse(Post("GetFileData2", new NameValueCollection { { "catalogID", "1" } }))["results"]["Table"].First(r => (string)r["FileName"] == renamed);
                // The same LockUser value that Lock() waits for, so the added drawing is locked to
                // the signed-in user.
                Assert.Equal("10001", (string)added["LockUser"]);
                // The copy lands in the catalog's local folder under the new name and still holds
                // the outside drawing's "OUTSIDE" text.
                Assert.Contains("OUTSIDE", ci.Texts(Path.Combine(host.OnUi(() => ci.projects.DesignPanel.GetDirectoryPath(catalog)), renamed)));
            }
            finally
            {
                host.OnUi(() => { HostFixture.OpenForm(f => f is FrmRenameFiles)?.Close(); return 0; });
                // Deletes the rename rule on the server, so that the rule list is as it was before
                // this test.
                if (rule != null) Post("DeleteFileRenameRule", new NameValueCollection { { "rulesid", rule } });
                ci.TearDown();
            }
        }

        [Fact]
        public void DrawingsCheckedInTheCopyWindowAreCopiedToTheCheckedCatalog()
        {
            ci.SetUp();
            try
            {
                // 复制文档 on the catalog, whose drawings come ticked: OK with none ticked, then without a target, is refused;
                // then the drawing ticked and 结构 gets a copy.
                TreeNode catalog = host.OnUi(() => ci.node.Parent);
                // Selected first, so the job starts on the catalog as it would from its menu row.
                host.OnUi(() => ci.tree.SelectedNode = catalog);
                ci.Run("复制文档", "CopyFiles", catalog);
                var frm = (FrmCopyFiles)HostFixture.WaitFor(() => box() ?? HostFixture.OpenForm(f => f is FrmCopyFiles && f.Visible), "the copy window");
                Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
                Button ok = host.OnUi(() => (Button)typeof(FrmCopyFiles).GetField("btnOK", Any).GetValue(frm));
                // The drawings come ticked, so every box in the source tree is cleared first to
                // get the "nothing chosen" refusal.
                host.OnUi(() => Check(frm, "treeFromProject", null));
                host.Post(ok.PerformClick);
                Assert.Equal("请选择要复制的文档。", host.CloseMessageBox());
                host.OnUi(() => Check(frm, "treeFromProject", ci.name));
                host.Post(ok.PerformClick);
                Assert.Equal("请选择复制的目标位置。", host.CloseMessageBox());
                // The target catalog is ticked by its node text in the target tree.
                host.OnUi(() => Check(frm, "treeToProject", "结构"));
                host.Post(ok.PerformClick);
                Assert.Equal("复制完成。", host.CloseMessageBox());
                // The copy must appear in the target catalog's rows, and the original must still
                // be in the source catalog's rows.
                Assert.Contains(ci.name, Post("GetFileData2", new NameValueCollection { { "catalogID", "3" } }));
                Assert.Contains(ci.name, Post("GetFileData2", new NameValueCollection { { "catalogID", "1" } }));
            }
            finally
            {
                host.OnUi(() => { HostFixture.OpenForm(f => f is FrmCopyFiles)?.Close(); return 0; });
                ci.TearDown();
            }
        }

        /// <summary>Ticks the node of that text in the window's tree, or with none unticks all (call on the UI thread).</summary>
        private static int Check(Form frm, string treeField, string text)
        {
            // Declared as null first so that the lambda can call itself. It flattens a tree depth
            // first, each node followed by all of its descendants.
            Func<TreeNodeCollection, System.Collections.Generic.IEnumerable<TreeNode>> all = null;
            all = nodes => nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(all(n.Nodes)));
            // With text null every node matches and is unticked. Otherwise only nodes with that
            // exact text are ticked, and the rest are left as they were.
            foreach (TreeNode n in all(((TreeView)frm.GetType().GetField(treeField, Any).GetValue(frm)).Nodes).Where(n => text == null || n.Text == text).ToList()) n.Checked = text != null;
            // Returns 0 so the call fits OnUi, which needs a function with a result.
            return 0;
        }

        [Fact]
        public void ANewDrawingFromAServerTemplateIsUploadedToTheCatalogAndOpenedInTheHost()
        {
            ci.SetUp();
            string tpl = null;
            try
            {
                // A CAD template on the server (as TemplateMaintain adds it): a drawing with one text.
                string seed = Path.Combine(Path.GetTempPath(), "TPL-" + ci.name);
                host.OnUi(() => { using (var db = new Database(true, true)) { CheckInTests.AddText(db, "TEMPLATE"); db.SaveAs(seed, DwgVersion.Current); } return 0; });
                // The reply is kept whole. Its "results" field holds the template's ID, which
                // finally uses for deletion.
                tpl = Post("AddCADTemplate", new NameValueCollection { { "templateName", "A3图框.dwg" }, { "affixid", ci.Upload("A3图框.dwg", File.ReadAllBytes(seed)) } });

                // 新建图纸 on the catalog: an empty name is refused, then a name with the template.
                TreeNode catalog = host.OnUi(() => ci.node.Parent);
                host.OnUi(() => ci.tree.SelectedNode = catalog);
                ci.Run("新建图纸", "AddFile", catalog);
                var frm = (FrmFile)HostFixture.WaitFor(() => box() ?? HostFixture.OpenForm(f => f is FrmFile), "the new-drawing dialog");
                Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
                // OK with the name box still empty is refused.
                host.Post(() => ((Button)frm.AcceptButton).PerformClick());
                Assert.Equal("请输入文件名称！", host.CloseMessageBox());
                string name = "N-" + ci.name;
                host.Post(() =>
                {
                    ((TextBox)typeof(FrmFile).GetField("txtName", Any).GetValue(frm)).Text = Path.GetFileNameWithoutExtension(name);
                    var list = (ComboBox)typeof(FrmFile).GetField("cmbTemplateList", Any).GetValue(frm);
                    // FindStringExact returns the index of the entry named exactly "A3图框.dwg".
                    list.SelectedIndex = list.FindStringExact("A3图框.dwg");
                    ((Button)frm.AcceptButton).PerformClick();
                });
                // The new drawing is expected in the catalog's local folder under the typed name
                // plus its extension.
                string local = Path.Combine(host.OnUi(() => ci.projects.DesignPanel.GetDirectoryPath(catalog)), name);
                HostFixture.WaitFor(() => box() != null || host.OnUi(() => catalog.Nodes.Cast<TreeNode>().Any(n => n.Text == name)), "the new drawing in the tree");
                Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
                // Both paths are normalised with GetFullPath so that they compare equal. The new
                // drawing must be the host's active document.
                Assert.Equal(Path.GetFullPath(local), host.OnUi(() => Path.GetFullPath(CadApplication.DocumentManager.MdiActiveDocument?.Name ?? "")));
                // The new drawing must hold the "TEMPLATE" text, which shows it was made from the
                // uploaded template.
                Assert.Contains("TEMPLATE", ci.Texts(local));
                Assert.Contains(name, Post("GetFileData2", new NameValueCollection { { "catalogID", "1" } }));
            }
            finally
            {
                // Closes the dialog and any open drawings before TearDown, so no document keeps
                // the new file open.
                host.OnUi(() => { HostFixture.OpenForm(f => f is FrmFile)?.Close(); CloseDocuments(); return 0; });
                // Deletes the template by the ID from the reply, only if the upload and
                // registration got that far.
                if (tpl != null) Post("DeleteCADTemplate", new NameValueCollection { { "templateID", JObject.Parse(tpl)["results"].ToString() } });
                ci.TearDown();
            }
        }

        [Fact]
        public void TheAttributesWindowShowsTheServersRowOfTheDrawing()
        {
            ci.SetUp();
            try
            {
                // 查看图纸属性 on the catalog shows nothing (folders have no attributes); on the drawing its window.
                ci.Run("查看图纸属性(&A)", "FileAttribute", host.OnUi(() => ci.node.Parent));
                ci.Run("查看图纸属性(&A)", "FileAttribute", ci.node);
                var frm = (FrmFileAttribute)HostFixture.WaitFor(() => box() ?? HostFixture.OpenForm(f => f is FrmFileAttribute), "the attributes window");
                Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
                Assert.Single(System.Windows.Forms.Application.OpenForms.OfType<FrmFileAttribute>());
                // Each row of the list is joined as "name=value" from its first two cells, so rows
                // can be checked as single strings.
                string[] items = host.OnUi(() => ((ListView)typeof(FrmFileAttribute).GetField("listViewResult", Any).GetValue(frm)).Items.Cast<ListViewItem>()
                    .Select(i => i.SubItems[0].Text + "=" + i.SubItems[1].Text).ToArray());
                Assert.Contains("文件名称=" + ci.name, items);
                Assert.Contains("版本号=0", items);
                // The label named lbLoadDate is checked to hold the drawing's file name.
                Assert.Equal(ci.name, host.OnUi(() => ((Label)typeof(FrmFileAttribute).GetField("lbLoadDate", Any).GetValue(frm)).Text));
            }
            finally
            {
                host.OnUi(() => { HostFixture.OpenForm(f => f is FrmFileAttribute)?.Close(); return 0; });
                ci.TearDown();
            }
        }

        [Fact]
        public void ADrawingIsExportedWithItsXrefToAChosenFolder()
        {
            ci.SetUp();
            string export = Path.Combine(ci.prjDir, "export");
            try
            {
                // 文件导出 before the drawing is on this computer: refused.
                string local = host.OnUi(() => ci.projects.DesignPanel.GetFilePath(ci.node));
                ci.Run("文件导出(&E)", "ExportFile", ci.node);
                Assert.Equal(ci.name + "文件不存在", host.CloseMessageBox());

                // The local drawing references a drawing beside it.
                string xref = Path.Combine(Path.GetDirectoryName(local), "XR-" + ci.name);
                host.OnUi(() =>
                {
                    using (var db = new Database(true, true)) { CheckInTests.AddText(db, "XREF"); db.SaveAs(xref, DwgVersion.Current); }
                    // The main drawing is written to the local path with a "MAIN" text and an xref
                    // to the drawing beside it, block named "XR". That makes it exist locally for
                    // the export.
                    using (var db = new Database(true, true)) { CheckInTests.AddText(db, "MAIN"); db.AttachXref(xref, "XR"); db.SaveAs(local, DwgVersion.Current); }
                    return 0;
                });

                // The dialog without a folder refuses, then exports to the folder.
                ci.Run("文件导出(&E)", "ExportFile", ci.node);
                var frm = (FrmExportFile)HostFixture.WaitFor(() => box() ?? HostFixture.OpenForm(f => f is FrmExportFile), "the export dialog");
                Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
                // The folder is cleared so the first click is refused. The 导出 button is found by
                // its text among all nested controls through All.
                Button ok = host.OnUi(() => { frm.SelectedPath = ""; return All(frm).OfType<Button>().First(b => b.Text == "导出"); });
                host.Post(ok.PerformClick);
                Assert.Equal("未设置导出路径", host.CloseMessageBox());
                // With 绑定到当前文件 ticked, as by default: exported, bound and logged.
                Assert.True(host.OnUi(() => ((CheckBox)typeof(FrmExportFile).GetField("checkBox1", Any).GetValue(frm)).Checked));
                host.Post(() => { frm.SelectedPath = export; ok.PerformClick(); });
                Assert.Equal("导出成功", host.CloseMessageBox());
                // Takes the server's last log row with the Action 导出. cadlogfiles.json must link
                // that log's LogID to this drawing's file ID.
                int logID = JObject.Parse(File.ReadAllText(Path.Combine(host.Server.DataDir, "cadlogs.json")))["rows"].Last(r => (string)r["Action"] == "导出").Value<int>("LogID");
                Assert.Contains(JObject.Parse(File.ReadAllText(Path.Combine(host.Server.DataDir, "cadlogfiles.json")))["rows"], r => (int)r["LogID"] == logID && (int)r["FileID"] == ci.fileID);
                Assert.Contains("MAIN", ci.Texts(Path.Combine(export, ci.name)));
                // The export puts referenced drawings into a "Dwgs in Project" subfolder of the
                // chosen folder.
                Assert.Contains("XREF", ci.Texts(Path.Combine(export, "Dwgs in Project", "XR-" + ci.name)));
                // The export's xref paths are re-pointed to Dwgs in Project but not saved: DwgHelper.SaveAs needs the host's save
                // version from its registry key, whose name is cut at a hidden separator (README).
            }
            finally
            {
                host.OnUi(() => { HostFixture.OpenForm(f => f is FrmExportFile)?.Close(); return 0; });
                ci.TearDown();
            }
        }

        /// <summary>
        /// Returns every control under the parent, depth first, each followed by its own children.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<Control> All(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        [Fact]
        public void ADrawingOpenedFromTheTreeIsDownloadedOpenedInTheHostAndLogged()
        {
            ci.SetUp();
            try
            {
                // Double click on the drawing, which is not yet on this computer.
                string local = host.OnUi(() => ci.projects.DesignPanel.GetFilePath(ci.node));
                // Confirms the drawing is not yet local, so the double click must download it.
                Assert.False(File.Exists(local));
                // Calls TreeView's protected OnNodeMouseDoubleClick with a left-button, two-click
                // event on the node, as a user's double click raises it. It is posted, because the
                // download and open may show boxes.
                host.Post(() => typeof(TreeView).GetMethod("OnNodeMouseDoubleClick", Any).Invoke(ci.tree, new object[] { new TreeNodeMouseClickEventArgs(ci.node, MouseButtons.Left, 2, 0, 0) }));
                HostFixture.WaitFor(() => box() != null || host.OnUi(() => Path.GetFullPath(CadApplication.DocumentManager.MdiActiveDocument?.Name ?? "") == Path.GetFullPath(local)), "the drawing open in the host");
                Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
                Assert.Contains("A-101", ci.Texts(local));
                // The server may be writing the log file while it is read. An IOException counts
                // as "not yet", and the wait tries again.
                string logs = Path.Combine(host.Server.DataDir, "filelogs.json");
                // The open's own row (CDBIMFileLogInsert names the document), not the download's.
                HostFixture.WaitFor(() => { try { return JObject.Parse(File.ReadAllText(logs))["rows"].Any(r => (int)r["FileID"] == ci.fileID && ((string)r["Fullname"]).EndsWith(ci.name)); } catch (IOException) { return false; } }, "the open in the server's file log");
            }
            finally
            {
                // Closes the opened drawing so TearDown can remove its file.
                host.OnUi(() => { CloseDocuments(); return 0; });
                ci.TearDown();
            }
        }

        [Fact]
        public void ACopiedDrawingIsPastedIntoAnotherCatalog()
        {
            ci.SetUp();
            try
            {
                // 粘贴 before 复制: refused.
                TreeNode target = host.OnUi(() => ci.node.Parent.Nodes.Cast<TreeNode>().First(n => n.Text == "建筑"));
                host.OnUi(() => ci.tree.SelectedNode = target);
                ci.Run("粘贴", "PasteFile", target);
                // Nothing has been copied yet, so there is no source to paste.
                Assert.Equal("未检测到源目录对象。", host.CloseMessageBox());

                // 复制 on the drawing, 粘贴 on 建筑.
                host.OnUi(() => ci.tree.SelectedNode = ci.node);
                ci.Run("复制", "CopyFile", ci.node);
                host.OnUi(() => ci.tree.SelectedNode = target);
                ci.Run("粘贴", "PasteFile", target);
                Assert.Equal("复制完成。", host.CloseMessageBox());
                // The pasted drawing must appear in catalog 2's rows, in its local folder with the
                // set-up's "A-101" text, and as a node under the target.
                Assert.Contains(ci.name, Post("GetFileData2", new NameValueCollection { { "catalogID", "2" } }));
                Assert.Contains("A-101", ci.Texts(Path.Combine(host.OnUi(() => ci.projects.DesignPanel.GetDirectoryPath(target)), ci.name)));
                Assert.True(host.OnUi(() => target.Nodes.Cast<TreeNode>().Any(n => n.Text == ci.name)));
            }
            finally
            {
                ci.TearDown();
            }
        }

        [Fact]
        public void APhasesDrawingsAreCopiedToTheCatalogChosenInTheSelectWindow()
        {
            ci.SetUp();
            // root is the drawing's parent catalog, and phase is its child named 建筑, which the job
            // runs on later.
            TreeNode root = host.OnUi(() => ci.node.Parent), phase = host.OnUi(() => root.Nodes.Cast<TreeNode>().First(n => n.Text == "建筑"));
            // Resolves the local folder of root's child catalog with the given text.
            Func<string, string> dir = t => host.OnUi(() => ci.projects.DesignPanel.GetDirectoryPath(root.Nodes.Cast<TreeNode>().First(n => n.Text == t)));
            // The phase catalog's DataRow, reached through the node's tag. Its NodeType is changed
            // in place below and restored in finally.
            System.Data.DataRow row = host.OnUi(() => ((plugin::SYNEVAN.FenraDex.Forms.BIMDesignPanel.DesignNodeTag)phase.Tag).CatalogDataRow);
            string name = "PH-" + ci.name;
            // Returns the server rows of the given catalog whose FileName is this test's name, so
            // a repeated copy would show as more than one row.
            Func<int, JToken[]> rows = c => JObject.Parse(Post("GetFileData2", new NameValueCollection { { "catalogID", c.ToString() } }))["results"]["Table"].Where(f => (string)f["FileName"] == name).ToArray();
            try
            {
                // 复制分期 on a drawing under no 子项 folder: refused; then 建筑, as a 子项 with a drawing, to 结构 as the select window offers it.
                ci.Run("复制分期", "CopyPhaseFiles", ci.node);
                // The set-up's drawing is not under a 子项 folder, so the job is refused.
                Assert.Equal("请选择“子项”目录", host.CloseMessageBox());
                // The phase's drawing is held by another user and has a drawing type.
                JToken src = host.Server.Call(ci.token, "EnterpriseServices.AddFile2", new JObject { ["@CatalogID"] = 2, ["@FileName"] = name, ["@ThumbAffixID"] = host.Server.Upload(ci.token, name, File.ReadAllBytes(Path.Combine(Path.GetTempPath(), ci.name))) });
                // The source is locked to "10002" and given a drawing type, so the copy can be
                // checked for both.
                ci.Call("UpdateFileInfo", new JObject { ["@fileid"] = src, ["@LockUser"] = "10002", ["@DrawType"] = "平面图" });
                // Marking the row as 子项 in place makes the phase folder qualify. A further catalog
                // root is added to the tree before the job runs.
                host.OnUi(() => { row["NodeType"] = "子项"; ci.tree.Nodes.Add(Palette.CatalogNode(ci.projects, 5)); return 0; });
                ci.Run("复制分期", "CopyPhaseFiles", phase);
                Form frm = HostFixture.WaitFor(() => box() ?? HostFixture.OpenForm(f => f.GetType().Name == "FrmSelectCatalog" && f.Visible), "the catalog window");
                Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
                host.OnUi(() =>
                {
                    var tv = (TreeView)frm.GetType().GetField("tvCatalogs", Any).GetValue(frm);
                    // 结构 is picked among the children of the window tree's first root.
                    tv.SelectedNode = tv.Nodes[0].Nodes.Cast<TreeNode>().First(n => n.Text == "结构");
                    return 0;
                });
                host.Post(((Button)frm.GetType().GetField("btnOK", Any).GetValue(frm)).PerformClick);
                // Confirms copying into the chosen catalog.
                ci.Answer(box, "复制到这个目录下");
                // The phase's drawing is downloaded at its version, copied into 结构's folder and uploaded into 结构, where the copy
                // is locked to the source's holder and takes its drawing type.
                Assert.Equal("拷贝成功", host.CloseMessageBox());
                Assert.Contains("A-101", ci.Texts(Path.Combine(dir("建筑"), name)));
                Assert.Contains("A-101", ci.Texts(Path.Combine(dir("结构"), name)));
                // Joining every matching row must give exactly this string. That means one copy in
                // catalog 3, locked to the source's holder and carrying its drawing type.
                Assert.Equal("10002|平面图", string.Join(";", rows(3).Select(f => f["LockUser"] + "|" + f["DrawType"])));
            }
            finally
            {
                // Clears LockUser on every row this test made in both catalogs. rows() asks the
                // server again, so it finds what exists now.
                foreach (JToken f in rows(2).Concat(rows(3))) ci.Call("UpdateFileInfo", new JObject { ["@fileid"] = f["FileID"], ["@LockUser"] = "" });
                // Restores the phase row's NodeType to "2" and closes the select window if a
                // failed step left it open.
                host.OnUi(() => { row["NodeType"] = "2"; HostFixture.OpenForm(f => f.GetType().Name == "FrmSelectCatalog")?.Close(); return 0; });
                ci.TearDown();
            }
        }

        [Fact]
        public void KeepAllLatestDownloadsTheDrawingsCheckedInTheSelectWindow()
        {
            ci.SetUp();
            try
            {
                // 保留所有最新版本图纸 (die's tag) on the catalog: OK with none checked is refused; then the drawing checked comes down.
                string local = host.OnUi(() => ci.projects.DesignPanel.GetFilePath(ci.node));
                // Runs the refusal and the second OK. After that second OK the checked drawing
                // should be downloaded.
                SelectFiles("保留所有最新版本图纸", "CatalogGetLatest", "没有选择可更新的文件！");
                // The download ends the wait once the local file exists, unless a message box
                // shows first.
                HostFixture.WaitFor(() => box() != null || File.Exists(local), "the download");
                Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
                Assert.Contains("A-101", ci.Texts(local));
            }
            finally
            {
                host.OnUi(() => { HostFixture.OpenForm(f => f is FrmUserSelectFiles)?.Close(); return 0; });
                ci.TearDown();
            }
        }

        [Fact]
        public void ADrawingReferencedAsXrefOrInARunningWorkflowIsNotDeleted()
        {
            ci.SetUp();
            try
            {
                // Another drawing references the set-up's one, as AddFileXRefs records it: 删除 shows the referencing drawing and 放弃删除 keeps it.
                host.OnUi(() => ci.tree.SelectedNode = ci.node);
                // Locked so the delete gets past the lock check and reaches the reference and
                // workflow checks.
                Lock();
                // A second drawing that will record the set-up drawing as its xref.
                int other = (int)host.Server.Call(ci.token, "EnterpriseServices.AddFile2", new JObject { ["@CatalogID"] = 2, ["@FileName"] = "X-" + ci.name, ["@ThumbAffixID"] = "" });
                // AddFileXRefs is a static method in the plugin's DataUtility. It records that the
                // other drawing references the set-up drawing's ID under its name.
                CheckInTests.PlugIn("DataUtility").GetMethod("AddFileXRefs", Any).Invoke(null, new object[] { other, new System.Collections.Generic.Dictionary<int, string> { { ci.fileID, ci.name } } });
                ci.Run("删除", "DeleteFile", ci.node);
                ci.Answer(box, "删除之后不可恢复");
                Form refs = HostFixture.WaitFor(() => box() ?? HostFixture.OpenForm(f => f.GetType().Name == "FrmXRefFiles" && f.Visible), "the referencing drawings");
                Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
                // btnCancel is the window's 放弃删除. It closes the window without a message box, so
                // OnUi is enough.
                host.OnUi(() => { ((Button)refs.GetType().GetField("btnCancel", Any).GetValue(refs)).PerformClick(); return 0; });
                // Waits until that same window is no longer open and visible.
                HostFixture.WaitFor(() => HostFixture.OpenForm(f => f == refs && f.Visible) == null, "the window closed");
                // The server still has a version for the drawing, so it was not deleted.
                Assert.DoesNotContain("\"results\":-1", Post("GetLatestVersionNo", new NameValueCollection { { "fileID", ci.fileID.ToString() } }));

                // The drawing in a running flow's task (a process-file row of the data model 流程文件): 删除 is refused.
                var ps = new JArray(new[] { new[] { "LinkFileID", ci.fileID.ToString() }, new[] { "FILE_STATE", "运行中" } }.Select(p => new JObject { ["Name"] = p[0], ["OldValue"] = p[1], ["AutoSet"] = "1" }));
                // Creates, with automatic saving, a row in the data model identified by this
                // dataId. The row links the drawing's ID with FILE_STATE 运行中, each field marked
                // AutoSet.
                host.Server.Post("DataModelHandler.ashx", new NameValueCollection { { "m", "CreateDataViewRow" }, { "dataId", "c2a94e61-3f0d-4b7a-8e15-6d9b2f4a7c30" }, { "autoSave", "1" }, { "params", ps.ToString() }, { "BIMToken", ci.token } });
                ci.Run("删除", "DeleteFile", ci.node);
                // The refusal names the drawing in 【】. The next assertion shows the server still
                // has it.
                Assert.Equal("文件【" + ci.name + "】正在参与锁定工作流，不允许删除，请先从工作流中删除该文件！", host.CloseMessageBox());
                Assert.DoesNotContain("\"results\":-1", Post("GetLatestVersionNo", new NameValueCollection { { "fileID", ci.fileID.ToString() } }));
            }
            finally
            {
                ci.TearDown();
            }
        }

        /// <summary>The job on the set-up's catalog: its file window's OK with none checked gives the refusal; then OK with the drawing checked.</summary>
        private void SelectFiles(string text, string tag, string refusal)
        {
            // The job runs on the set-up drawing's catalog, selected first as a menu row would
            // have it.
            TreeNode catalog = host.OnUi(() => ci.node.Parent);
            host.OnUi(() => ci.tree.SelectedNode = catalog);
            ci.Run(text, tag, catalog);
            var frm = (FrmUserSelectFiles)HostFixture.WaitFor(() => box() ?? HostFixture.OpenForm(f => f is FrmUserSelectFiles && f.Visible), "the file window");
            Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
            Button ok = host.OnUi(() => (Button)typeof(FrmUserSelectFiles).GetField("btnOK", Any).GetValue(frm));
            // Posted, since the refusal is a modal box that CloseMessageBox reads and closes.
            host.Post(ok.PerformClick);
            Assert.Equal(refusal, host.CloseMessageBox());
            host.OnUi(() => Check(frm, "treeView", ci.name));
            // The second OK is posted without waiting. Each caller handles the confirmations,
            // messages or downloads that follow.
            host.Post(ok.PerformClick);
        }

        /// <summary>A form post to the file service; returns the reply.</summary>
        private string Post(string m, NameValueCollection form)
        {
            // Adds the method name and the user's token to the caller's collection. Each call
            // passes a new collection, so the keys are not added twice.
            form.Add("m", m);
            form.Add("BIMToken", ci.token);
            return host.Server.Post("FileService.asmx", form);
        }

        /// <summary>Closes the host's drawings without saving (call on the UI thread).</summary>
        private static void CloseDocuments()
        {
            // Each open drawing is closed through DocumentCollection's Close, found by reflection
            // and invoked with the document, false and null.
            foreach (Document d in CadApplication.DocumentManager)
            {
                typeof(DocumentCollection).GetMethod("Close", Any).Invoke(CadApplication.DocumentManager, new object[] { d, false, null });
            }
        }

        /// <summary>锁定 on the set-up's drawing, answered Yes: locked to the user and downloaded.</summary>
        private void Lock()
        {
            // The local path is read first, so the wait can see the download arrive.
            string local = host.OnUi(() => ci.projects.DesignPanel.GetFilePath(ci.node));
            ci.Run("锁定", "LockFile", ci.node);
            ci.Answer(box, "锁定");
            // Done when the server row's LockUser is "10001" and the drawing exists locally, or
            // when a message box shows first.
            HostFixture.WaitFor(() => box() != null || ci.Row(ci.fileID)["LockUser"].ToString() == "10001" && File.Exists(local), "the lock and the download");
            Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
        }
    }
}
