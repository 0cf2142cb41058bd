/*
 * Drives the plugin's standards windows end to end through the shared host fixture. Each test
 * signs in and opens a window by calling the plugin's menu dispatcher through reflection. It then
 * clicks controls, answers message boxes and file dialogs, and checks the JSON tables and stored
 * files the test server writes. Clicks that may open a modal window go through host.Post so the
 * test thread stays free to wait for and answer it, while reads and clicks that return at once go
 * through host.OnUi. Controls are reached by private field name, and each test's finally block
 * closes its window and removes what it created.
 */
extern alias plugin;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Xunit;
using BIMDesignPanel = plugin::SYNEVAN.FenraDex.Forms.BIMDesignPanel;
using FrmUploadQueue = plugin::SYNEVAN.FenraDex.Forms.FrmUploadQueue;

namespace FenraDex.Tests
{
    /// <summary>
    /// The standards jobs run as their menu rows run them (ProjectMenu.ExecuteCmd with the command's tag): CAD template upkeep
    /// (TemplateMaintain), rename rules (CreateRenameRules), signatures (UploadSignFile) and CAD standards.
    /// </summary>
    [Collection("host")]
    public class StandardsTests
    {
        /// <summary>
        /// Matches fields and methods of any visibility, static or instance; Field, Open and
        /// ChooseFile all look members up with it.
        /// </summary>
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
        private readonly HostFixture host;

        /// <summary>
        /// xUnit hands every test class in the "host" collection the same fixture instance, and
        /// tests in one collection do not run in parallel, so they share one UI thread and one test
        /// server.
        /// </summary>
        public StandardsTests(HostFixture host)
        {
            this.host = host;
        }

        [Fact]
        public void ATemplateIsUploadedListedAndDeleted()
        {
            host.SignIn();
            Form frm = Open("源文件维护", "TemplateMaintain", "FrmTemplateMaintain");
            // A six-character random suffix makes the file name unique per run, so the server row
            // and list item can be found by name alone.
            string dwg = Path.Combine(Path.GetTempPath(), "模板-" + Guid.NewGuid().ToString("N").Substring(0, 6) + ".dwt");
            File.WriteAllText(dwg, "template");
            string saved = Path.Combine(Path.GetTempPath(), "下载-" + Guid.NewGuid().ToString("N").Substring(0, 6) + ".dwg");
            try
            {
                // 上传 with no file chosen, then with one.
                host.Post(() => Field<Button>(frm, "btnAdd").PerformClick());
                // The click was posted rather than run with OnUi because it opens a modal window
                // that would block the UI call until closed.
                Form add = HostFixture.WaitFor(() => HostFixture.OpenForm(f => f.GetType().Name == "FrmAddTemplate" && f.Visible), "the upload window");
                host.Post(() => Field<Button>(add, "btnOK").PerformClick());
                // With txtFile still empty, the first OK must only prompt and must not upload.
                Assert.Equal("请选择模板文件！", host.CloseMessageBox());
                host.Post(() => { Field<TextBox>(add, "txtFile").Text = dwg; Field<Button>(add, "btnOK").PerformClick(); });
                var list = Field<ListView>(frm, "templateList");
                // The list fills after the upload returns, so it is polled rather than read once.
                HostFixture.WaitFor(() => host.OnUi(() => list.Items.Cast<ListViewItem>().Any(i => i.Text == Path.GetFileName(dwg))), "the template in the list");
                // The template's row in the server table gives the GUID under which its bytes are
                // stored and later downloaded.
                JObject row = Table("cadtemplates").First(t => (string)t["FileName"] == Path.GetFileName(dwg));
                Assert.Equal("管理员", (string)row["UserName"]);
                // Its bytes wait in the background upload queue (the queue's own test runs a queued upload).
                Assert.Contains(host.OnUi(() => FrmUploadQueue.GetFileSet().Select("filepath = '" + dwg + "'")), q => (string)q["params"] == "" || ((string)q["params"]).Contains((string)row["GUID"]));

                // 下载 with it selected, its bytes on the server as the queue would send them: they are saved where the save dialog
                // says (the folder not opened).
                File.WriteAllText(Path.Combine(host.Server.DataDir, "files", (string)row["GUID"]), "template");
                // Selecting and clicking in one posted call puts the selection in place before the
                // download handler reads it.
                host.Post(() => { list.Items.Cast<ListViewItem>().First(i => i.Text == Path.GetFileName(dwg)).Selected = true; Field<Button>(frm, "btnDownload").PerformClick(); });
                ChooseFile(saved);
                // This second box comes after the save dialog, so it is answered only after
                // ChooseFile.
                Answer("No");
                // The text written under the GUID on the server must come back unchanged in the
                // chosen file.
                Assert.Equal("template", File.ReadAllText(saved));

                // 删除 from the list's menu, answered Yes.
                host.Post(() => { list.Items.Cast<ListViewItem>().First(i => i.Text == Path.GetFileName(dwg)).Selected = true; Field<ToolStripMenuItem>(frm, "删除ToolStripMenuItem").PerformClick(); });
                Answer("Yes");
                Assert.Equal("所有的文件都已经被删除了", host.CloseMessageBox());
                // The row stays in the table with IsDeleted set to 1, so deletion is checked on
                // the flag rather than on the row's absence.
                Assert.Equal(1, (int)Table("cadtemplates").First(t => (string)t["FileName"] == Path.GetFileName(dwg))["IsDeleted"]);
                HostFixture.WaitFor(() => !host.OnUi(() => list.Items.Cast<ListViewItem>().Any(i => i.Text == Path.GetFileName(dwg))), "the template gone from the list");
            }
            finally
            {
                // Forms and the queue's data set are used on the UI thread; OnUi needs a value
                // back, hence the return 0.
                host.OnUi(() =>
                {
                    // The null check covers both a successful upload, which closes the add window,
                    // and a failure before it opened.
                    HostFixture.OpenForm(f => f.GetType().Name == "FrmAddTemplate")?.Close();
                    frm.Close();
                    // The queued upload leaves, so that other tests find the queue empty (sign-out waits for it).
                    foreach (System.Data.DataRow q in FrmUploadQueue.GetFileSet().Select("filepath = '" + dwg + "'")) q.Table.Rows.Remove(q);
                    FrmUploadQueue.SaveFileSet();
                    return 0;
                });
                // File.Delete does not throw for a missing file, so this also holds when the
                // download never happened.
                File.Delete(dwg);
                File.Delete(saved);
            }
        }

        [Fact]
        public void ARenameRuleIsAddedSavedMovedAndDeleted()
        {
            host.SignIn();
            Form frm = Open("重命名规则", "CreateRenameRules", "FrmRNRuleList");
            var rules = Field<DataGridView>(frm, "dgvRules");
            try
            {
                // 新增 with an empty name, then named.
                host.Post(() => Field<Button>(frm, "btnAdd").PerformClick());
                // The name prompt is answered through its AcceptButton, the same button Enter
                // would press.
                Form input = HostFixture.WaitFor(() => HostFixture.OpenForm(f => f.GetType().Name == "FrmInput" && f.Visible), "the name window");
                host.Post(() => ((Button)input.AcceptButton).PerformClick());
                Assert.Equal("请输入规则名称", host.CloseMessageBox());
                host.Post(() => { Field<TextBox>(input, "Input").Text = "专业-序号"; ((Button)input.AcceptButton).PerformClick(); });
                HostFixture.WaitFor(() => Table("renamerules").Any(r => (string)r["Name"] == "专业-序号"), "the rule on the server");
                // The new rule is taken to be the last row, and its index is kept for the steps
                // below.
                int count = host.OnUi(() => rules.Rows.Count);
                Assert.Equal("专业-序号", host.OnUi(() => rules.Rows[count - 1].Cells["规则名称"].Value.ToString()));

                // Its items edited and saved, moved up, deleted.
                host.OnUi(() =>
                {
                    // Making the rule current comes first, so the item added and the save apply to
                    // this rule.
                    rules.CurrentCell = rules.Rows[count - 1].Cells["规则名称"];
                    var items = Field<DataGridView>(frm, "dgvItems");
                    ((System.Data.DataTable)items.DataSource).Rows.Add();
                    ((System.Data.DataTable)items.DataSource).Rows[0]["名称规则"] = "专业";
                    Field<Button>(frm, "btnSave").PerformClick();
                    return 0;
                });
                // The saved rule body on the server must now carry the item text typed into the
                // first item row.
                Assert.Contains("专业", (string)Table("renamerules").First(r => (string)r["Name"] == "专业-序号")["Body"]);
                // Moving up needs a rule above it; with only one row, count is 1 and this step is
                // skipped.
                if (count > 1)
                {
                    host.OnUi(() => { rules.CurrentCell = rules.Rows[count - 1].Cells["规则名称"]; Field<Button>(frm, "btnUp").PerformClick(); return 0; });
                    // After one move up the rule sits one row higher, at count - 2.
                    Assert.Equal("专业-序号", host.OnUi(() => rules.Rows[count - 2].Cells["规则名称"].Value.ToString()));
                }
                // Delete acts on the current rule, which is still the new one from the steps
                // above.
                host.Post(() => Field<Button>(frm, "btnDelete").PerformClick());
                Answer("Yes");
                HostFixture.WaitFor(() => !Table("renamerules").Any(r => (string)r["Name"] == "专业-序号"), "the rule gone from the server");
            }
            finally
            {
                host.OnUi(() => { frm.Close(); return 0; });
            }
        }

        [Fact]
        public void ASignatureImageIsCheckedUploadedAndListedAsTheUsersDefault()
        {
            host.SignIn();
            Form frm = Open("上传签名", "UploadSignFile", "FrmUploadSign");
            string jpg = Path.Combine(Path.GetTempPath(), "签名-" + Guid.NewGuid().ToString("N").Substring(0, 6) + ".jpg");
            // A real 200 by 80 JPEG is written because the form checks the picked image before
            // taking its path.
            using (var bmp = new System.Drawing.Bitmap(200, 80)) bmp.Save(jpg, System.Drawing.Imaging.ImageFormat.Jpeg);
            try
            {
                // 确定 with a department, not a user, selected.
                host.Post(() => Field<Button>(frm, "btnOk").PerformClick());
                Assert.Equal("请选择用户！", host.CloseMessageBox());

                // The user 管理员 chosen in the department tree, the image picked through the browse button, 确定.
                var users = Field<TreeView>(Field<Control>(frm, "ucUserDept1"), "gv_user");
                // Nodes flattens the whole tree so the user node is found at any depth by its tag.
                host.OnUi(() => users.SelectedNode = Nodes(users.Nodes).First(n => "admin".Equals(n.Tag)));
                host.Post(() => Field<Button>(frm, "btnBrowse").PerformClick());
                ChooseFile(jpg);
                // The path box is filled only once the picked image has passed the form's check,
                // so waiting on it confirms the check.
                HostFixture.WaitFor(() => host.OnUi(() => Field<TextBox>(frm, "t_FilePath").Text) == jpg, "the checked image in the path box");
                host.Post(() => Field<Button>(frm, "btnOk").PerformClick());
                Assert.StartsWith("操作成功！", host.CloseMessageBox());
                JObject sign = Table("signfiles").Single(s => (string)s["UserID"] == "admin");
                // Both values are compared as strings, so the stored flag reads "True" and the
                // type reads "1".
                Assert.Equal(new[] { "True", "1" }, new[] { (string)sign["IsDefault"], (string)sign["Type"] });
                // The bytes stored under DocId must equal the local image byte for byte.
                Assert.Equal(File.ReadAllBytes(jpg), File.ReadAllBytes(Path.Combine(host.Server.DataDir, "files", (string)sign["DocId"])));
                var list = Field<ListView>(frm, "listView1");
                HostFixture.WaitFor(() => host.OnUi(() => list.Items.Count) == 1, "the uploaded signature in the list");
                // Columns 0, 2 and 3 are read; column 1 is not checked.
                Assert.Equal(new[] { "管理员", "签名", "是" }, host.OnUi(() => new[] { list.Items[0].SubItems[0].Text, list.Items[0].SubItems[2].Text, list.Items[0].SubItems[3].Text }));
            }
            finally
            {
                host.OnUi(() => { frm.Close(); return 0; });
                File.Delete(jpg);
            }
        }

        [Fact]
        public void TheSealDictionaryListsAddsEditsAndDeletesSeals()
        {
            host.SignIn();
            // The token comes from a direct server login, separate from the window's session, and
            // is used to seed and clean up seals; added stays null until a seal is created.
            string token = host.Server.Login(), code = "Seal_" + Guid.NewGuid().ToString("N").Substring(0, 6), added = null;
            // The seed seal has Checkflag 0, so it starts out as a non-default seal.
            host.Server.Call(token, "CDExistsSealInsert", new JObject { ["Sealid"] = code, ["Sealname"] = "png", ["Checkflag"] = 0 });
            Form frm = Open("上传签名", "UploadSignFile", "FrmUploadSign");
            var grid = Field<DataGridView>(frm, "dataGridView1");
            // Each call rereads the SealCode column, so it reflects rows added or removed since
            // the last call.
            Func<string[]> codes = () => host.OnUi(() => grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["SealCode"].Value.ToString()).ToArray());
            // The certificate shares the image's base name with a .pfx extension.
            string png = Path.Combine(Path.GetTempPath(), "印章-" + Guid.NewGuid().ToString("N").Substring(0, 6) + ".png"), pfx = Path.ChangeExtension(png, ".pfx");
            using (var bmp = new System.Drawing.Bitmap(60, 60)) bmp.Save(png, System.Drawing.Imaging.ImageFormat.Png);
            File.WriteAllText(pfx, "certificate");
            try
            {
                // 印章管理: the seal listed with its allowed type.
                host.OnUi(() => Field<TabControl>(frm, "tabControl1").SelectedTab = Field<TabPage>(frm, "tabPage2"));
                // The seed seal's Sealname shows in the grid's SealFileName column.
                Assert.Equal("png", host.OnUi(() => grid.Rows[Array.IndexOf(codes(), code)].Cells["SealFileName"].Value.ToString()));

                // 创建: a new code, its type typed; its image and certificate cells' 编辑 buttons upload the files and store the row.
                host.OnUi(() => { Field<ToolStripButton>(frm, "btnCreate").PerformClick(); return 0; });
                // The created row is taken to be the last one; its code and index are read before
                // any upload.
                added = codes().Last();
                int row = codes().Length - 1;
                host.OnUi(() => grid.Rows[row].Cells["SealFileName"].Value = "png");
                // Each step gives the grid column, the file to pick and the start of the expected
                // success message.
                foreach (var step in new[] { new[] { "SealFile", png, "上传成功" }, new[] { "SealCertFile", pfx, "上传证书成功" } })
                {
                    // Making the cell current brings up the grid's edit button; the last button
                    // named btn_Edit is taken as the one for this cell.
                    Button edit = host.OnUi(() => { grid.CurrentCell = grid.Rows[row].Cells[step[0]]; return grid.Controls.OfType<Button>().LastOrDefault(b => b.Name == "btn_Edit"); });
                    host.Post(() => edit.PerformClick());
                    ChooseFile(step[1]);
                    Assert.StartsWith(step[2], host.CloseMessageBox());
                    // Esc, as a user leaves the cell: Mono's grid would write the editor's unchanged text back on leaving.
                    host.OnUi(() => grid.CancelEdit());
                }
                // The two uploads must have stored the row on the server with the type typed
                // earlier.
                JObject seal = Table("seals").Single(s => (string)s["Sealid"] == added);
                Assert.Equal("png", (string)seal["Sealname"]);
                Assert.Equal(File.ReadAllBytes(png), File.ReadAllBytes(Path.Combine(host.Server.DataDir, "files", (string)seal["Affixid"])));
                Assert.Equal(File.ReadAllBytes(pfx), File.ReadAllBytes(Path.Combine(host.Server.DataDir, "files", (string)seal["Certaffixid"])));

                // Edited: made the default without a certificate password, then with one, 保存.
                host.OnUi(() => { grid.CurrentCell = grid.Rows[row].Cells["SealCode"]; grid.Rows[row].Cells["IsDefault"].Value = true; return 0; });
                host.Post(() => Field<ToolStripButton>(frm, "btnSubmit").PerformClick());
                // A default seal with no certificate password must be refused on save.
                Assert.Equal("默认印章的证书密码不能为空", host.CloseMessageBox());
                host.OnUi(() => grid.Rows[row].Cells["SealCertPasswd"].Value = "secret");
                host.Post(() => Field<ToolStripButton>(frm, "btnSubmit").PerformClick());
                Assert.StartsWith("保存成功", host.CloseMessageBox());
                seal = Table("seals").Single(s => (string)s["Sealid"] == added);
                // After the save the seal is the default, which the server stores as Checkflag
                // "1", with the password and type kept.
                Assert.Equal(new[] { "1", "secret", "png" }, new[] { (string)seal["Checkflag"], (string)seal["Certpwd"], (string)seal["Sealname"] });
                Assert.False(string.IsNullOrEmpty((string)seal["Affixid"]) || string.IsNullOrEmpty((string)seal["Certaffixid"]));

                // The first seal selected, 删除 answered Yes: gone from the server and the grid.
                host.OnUi(() => grid.Rows[Array.IndexOf(codes(), code)].Selected = true);
                host.Post(() => Field<ToolStripButton>(frm, "btnDelete").PerformClick());
                Answer("Yes");
                HostFixture.WaitFor(() => !Table("seals").Any(s => (string)s["Sealid"] == code), "the seal gone from the server");
                Assert.DoesNotContain(code, codes());
            }
            finally
            {
                host.OnUi(() => { frm.Close(); return 0; });
                // Both the seed and the created seal are removed through the server directly,
                // whatever the window managed to do.
                foreach (string c in new[] { code, added }) host.Server.Call(token, "DeleteSealDic", new JObject { ["sealid"] = c });
                File.Delete(png);
                File.Delete(pfx);
            }
        }

        /// <summary>Runs the command as its menu row runs it and waits for its window.</summary>
        private Form Open(string caption, string tag, string form)
        {
            // ExecuteCmd is found by name among the five-parameter overloads and invoked with no
            // target object. It gets a menu item carrying the caption, the tag as both of the next
            // two arguments, and two nulls.
            host.Post(() => PlugIn("ProjectMenu").GetMethods(Any).First(m => m.Name == "ExecuteCmd" && m.GetParameters().Length == 5)
                .Invoke(null, new object[] { new ToolStripMenuItem(caption), tag, tag, null, null }));
            Func<Form> box = () => HostFixture.OpenForm(f => f.GetType().Name == "MessageBoxForm");
            // Either the window or a message box ends the wait, so a command that fails with a box
            // does not wait out the timeout.
            Form frm = HostFixture.WaitFor(() => box() ?? HostFixture.OpenForm(f => f.GetType().Name == form && f.Visible), "the " + caption + " window");
            // A box in place of the window fails the test with the box's text as the message, and
            // the box is closed on the way.
            Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
            return frm;
        }

        /// <summary>Answers the next question box with the button of that text.</summary>
        private void Answer(string button)
        {
            Form question = HostFixture.WaitFor(() => HostFixture.OpenForm(f => f.GetType().Name == "MessageBoxForm"), "the question");
            // Mnemonic ampersands are stripped, so a button shown as "&Yes" matches "Yes".
            host.OnUi(() => { All(question).OfType<Button>().First(b => b.Text.Replace("&", "") == button).PerformClick(); return 0; });
            // Waiting for this box to close keeps the next step from finding the same box again.
            HostFixture.WaitFor(() => HostFixture.OpenForm(f => f == question) == null, "the question closed");
        }

        /// <summary>Answers the next file dialog with the file, as a user types its name and presses Open.</summary>
        private void ChooseFile(string path)
        {
            Form dialog = HostFixture.WaitFor(() => HostFixture.OpenForm(f => f.GetType().Name == "DialogForm"), "the file dialog");
            host.OnUi(() =>
            {
                // The dialog form does not hold the file name box and Open button itself; it keeps
                // them in the object in its owner field.
                object owner = dialog.GetType().GetField("owner", Any).GetValue(dialog);
                Field<ComboBox>(owner, "fileNameComboBox").Text = path;
                Field<Button>(owner, "openSaveButton").PerformClick();
                return 0;
            });
        }

        private static System.Collections.Generic.IEnumerable<TreeNode> Nodes(TreeNodeCollection nodes)
        {
            // Lists each node before its children, depth first, across every level.
            return nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Nodes(n.Nodes)));
        }

        private JObject[] Table(string name)
        {
            // Each server table is one JSON file whose rows array holds the records.
            string path = Path.Combine(host.Server.DataDir, name + ".json");
            for (int i = 0; ; i++)
            {
                // A read can clash with the server writing the file, so an IOException is retried.
                // Attempts 0 to 19 each sleep 50 ms, about one second in all, and the exception of
                // attempt 20 propagates.
                try { return ((JArray)JObject.Parse(File.ReadAllText(path))["rows"]).Cast<JObject>().ToArray(); }
                catch (IOException) when (i < 20) { System.Threading.Thread.Sleep(50); }
            }
        }

        private static T Field<T>(object owner, string name)
        {
            Type type = owner.GetType();
            while (type.GetField(name, Any) == null) type = type.BaseType;
            return (T)type.GetField(name, Any).GetValue(owner);
        }

        private static System.Collections.Generic.IEnumerable<Control> All(Control parent)
        {
            // Yields each control and then its descendants, so buttons nested in panels are found
            // too.
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        private static Type PlugIn(string name)
        {
            // The plugin type is found in the same assembly as BIMDesignPanel; the true argument
            // makes a missing name throw instead of returning null.
            return typeof(BIMDesignPanel).Assembly.GetType("SYNEVAN.FenraDex." + name, true);
        }
    }
}
