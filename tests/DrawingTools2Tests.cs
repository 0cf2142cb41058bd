extern alias plugin;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using Autodesk.AutoCAD.DatabaseServices;
using Newtonsoft.Json.Linq;
using FrmCreateBuiltDrawing = plugin::SYNEVAN.FenraDex.Forms.FrmCreateBuiltDrawing;
using FrmCreateComponent = plugin::SYNEVAN.FenraDex.Forms.FrmCreateComponent;
using FrmUserSelectFiles = plugin::SYNEVAN.FenraDex.Forms.FrmUserSelectFiles;
using FrmUpdateDrawingNames = plugin::SYNEVAN.FenraDex.Forms.FrmUpdateDrawingNames;
using FrmUpdateDrawingNos = plugin::SYNEVAN.FenraDex.Forms.FrmUpdateDrawingNos;
using FrmSelectSubFiles = plugin::SYNEVAN.FenraDex.Forms.FrmSelectSubFiles;
using FrmSubmitComponent = plugin::SYNEVAN.FenraDex.Forms.FrmSubmitComponent;
using FrmOneKeyBringup = plugin::SYNEVAN.FenraDex.Forms.FrmOneKeyBringup;
using FrmSubmitEndProduct = plugin::SYNEVAN.FenraDex.Forms.FrmSubmitEndProduct;
using FrmExportEndProduct = plugin::SYNEVAN.FenraDex.Forms.FrmExportEndProduct;

namespace FenraDex.Tests
{
    /// <summary>
    /// Drawing tools: run as their menu rows run them, on a drawing that CheckInTests' set-up puts on the
    /// server and in the tree.
    /// </summary>
    [Collection("host")]
    public class DrawingTools2Tests
    {
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
        private readonly HostFixture host;
        private readonly CheckInTests ci;
        private readonly Func<Form> box = () => HostFixture.OpenForm(f => f.GetType().Name == "MessageBoxForm");

        public DrawingTools2Tests(HostFixture host)
        {
            this.host = host;
            ci = new CheckInTests(host);
        }

        [Fact]
        public void ABuiltDrawingIsCopiedFromTheCheckedDrawingAndUploaded()
        {
            ci.SetUp();
            try
            {
                // The check area's root stands in the tree beside the work area, as the project's roots are loaded.
                host.OnUi(() => { ci.tree.Nodes.Add(Palette.CatalogNode(ci.projects, 6)); ci.tree.SelectedNode = ci.node; return 0; });
                ci.Run("生成构造柱图", "CreateBuiltDrawing", ci.node);
                var frm = (FrmCreateBuiltDrawing)HostFixture.WaitFor(() => box() ?? HostFixture.OpenForm(f => f is FrmCreateBuiltDrawing), "the built-drawing window");
                Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
                Func<string, object> field = n => typeof(FrmCreateBuiltDrawing).GetField(n, Any).GetValue(frm);
                // The selected drawing comes ticked; an empty name is refused.
                host.Post(() => ((Button)field("btnOK")).PerformClick());
                Assert.Equal("没有输入图纸名称！", host.CloseMessageBox());
                host.Post(() => { ((TextBox)field("txtDrawingType")).Text = "构造柱"; ((Button)field("btnOK")).PerformClick(); });
                Assert.Equal("生成构造柱图已完成！", host.CloseMessageBox());
                string files = host.Server.Post("FileService.asmx", new NameValueCollection { { "m", "GetFileData2" }, { "catalogID", "1" }, { "BIMToken", ci.token } });
                // The copy, under the server's next modified name, is on the server beside the drawing and in the local folder.
                string built = System.IO.Path.GetFileNameWithoutExtension(ci.name) + "-修改1.dwg";
                Assert.Contains(built, files);
                Assert.Contains("A-101", ci.Texts(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(host.OnUi(() => ci.projects.DesignPanel.GetFilePath(ci.node))), built)));
            }
            finally
            {
                host.OnUi(() => { HostFixture.OpenForm(f => f is FrmCreateBuiltDrawing)?.Close(); return 0; });
                ci.TearDown();
            }
        }

        [Fact]
        public void ElementTextsOfTheTickedDrawingAreCountedIntoTheDataModelAndItsCopyUploaded()
        {
            ci.SetUp();
            System.Diagnostics.Process browser = null;
            try
            {
                // The settings' cache as FrmLogin fills it after sign-in (org_table, org_tablemenu: the seed's element-count models).
                CheckInTests.PlugIn("BIMConfig").GetMethod("InitConfigCache", Any).Invoke(null, null);
                // The local drawing holds the element text KM1 twice (prefix KM of the seed) and one other text.
                Local("KM1", "KM1", "B-2");
                host.OnUi(() => ci.tree.SelectedNode = ci.node.Parent);
                ci.Run("元器件统计", "DWAmount", host.OnUi(() => ci.node.Parent));
                var frm = (FrmUserSelectFiles)HostFixture.WaitFor(() => box() ?? HostFixture.OpenForm(f => f is FrmUserSelectFiles), "the file picker");
                Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
                Func<string, object> field = n => typeof(FrmUserSelectFiles).GetField(n, Any).GetValue(frm);
                host.Post(() => ((Button)field("btnOK")).PerformClick());
                Assert.Equal("请勾选文件或文件件。", host.CloseMessageBox());
                host.Post(() =>
                {
                    foreach (TreeNode n in ((TreeView)field("treeView")).Nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(n.Nodes.Cast<TreeNode>()))) n.Checked = n.Text == ci.name;
                    ((Button)field("btnOK")).PerformClick();
                });
                // The counts go to the server as the run's row and its item rows, and the run's data form opens in the browser program.
                string items = System.IO.Path.Combine(host.Server.DataDir, "dv_eps_amount_items.json");
                // KM1 has no element drawing on the server (its matrixptr is empty), so no element block is placed beside the copy.
                Assert.Equal("文件下载失败。", host.CloseMessageBox());
                HostFixture.WaitFor(() => box() != null || System.IO.File.Exists(items) && System.IO.File.ReadAllText(items).Contains(ci.name), "the counted items");
                Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
                JObject item = (JObject)JObject.Parse(System.IO.File.ReadAllText(items))["rows"].Last;
                Assert.Equal(new[] { ci.name, "KM1", "2" }, new[] { "file", "name", "amount" }.Select(c => item[c].ToString()));
                JObject run = (JObject)JObject.Parse(System.IO.File.ReadAllText(System.IO.Path.Combine(host.Server.DataDir, "dv_eps_amount.json")))["rows"].Last;
                Assert.Equal(run["amount_id"].ToString(), item["amount_id"].ToString());
                HostFixture.WaitFor(() => (browser = System.Diagnostics.Process.GetProcesses().FirstOrDefault(p => ModuleTests.CommandLine(p).Contains("keyval=" + run["amount_id"]))) != null, "the browser program");
                // The counted drawing's copy (<name>_hhmmss.dwg) is on the server beside it.
                string files = host.Server.Post("FileService.asmx", new NameValueCollection { { "m", "GetFileData2" }, { "catalogID", "1" }, { "BIMToken", ci.token } });
                Assert.Contains(System.IO.Path.GetFileNameWithoutExtension(ci.name) + "_", files);
            }
            finally
            {
                browser?.Kill();
                host.OnUi(() => { HostFixture.OpenForm(f => f is FrmUserSelectFiles)?.Close(); return 0; });
                ci.TearDown();
            }
        }

        [Fact]
        public void AComponentExtractedFromTheDrawingIsUploadedAndRecordedAsItsSubFile()
        {
            ci.SetUp();
            try
            {
                // The drawing's local copy, as the user keeps it.
                Local("A-101");
                host.OnUi(() => ci.tree.SelectedNode = ci.node);
                ci.Run("提取构件", "CreateComponent", ci.node);
                var frm = (FrmCreateComponent)HostFixture.WaitFor(() => box() ?? HostFixture.OpenForm(f => f is FrmCreateComponent), "the component window");
                Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
                Func<string, Control> field = n => (Control)typeof(FrmCreateComponent).GetField(n, Any).GetValue(frm);
                // All layers kept; an empty component name is refused.
                host.Post(() => { ((RadioButton)field("Rb_IgnoreLayers")).Checked = true; field("cbox_SaveFilePath").Text = ""; ((Button)field("btn_Confirm")).PerformClick(); });
                Assert.Equal("请输入构件名称。", host.CloseMessageBox());
                string comp = "C-" + ci.name;
                host.Post(() => { field("cbox_SaveFilePath").Text = System.IO.Path.GetFileNameWithoutExtension(comp); ((Button)field("btn_Confirm")).PerformClick(); });
                string subfiles = System.IO.Path.Combine(host.Server.DataDir, "subfiles.json");
                HostFixture.WaitFor(() => box() != null || JObject.Parse(System.IO.File.ReadAllText(subfiles))["rows"].Any(x => x["FileID"].ToString() == ci.fileID.ToString()), "the component's sub-file row");
                Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
                JObject sub = (JObject)JObject.Parse(System.IO.File.ReadAllText(subfiles))["rows"].Last;
                Assert.Equal(ci.fileID.ToString(), sub["FileID"].ToString());
                // The component is a new drawing on the server, a copy of the drawing.
                System.Data.DataRow row = ci.Row((int)sub["SubFileID"]);
                Assert.Equal(comp, row["FileName"].ToString());
                string stored = System.IO.Path.Combine(host.Server.DataDir, "files", row["AffixID"].ToString());
                HostFixture.WaitFor(() => System.IO.File.Exists(stored), "the queued upload");
                Assert.Contains("A-101", ci.Texts(stored));

                // The settings as sign-in loads them (UPDATE_FILE_BYINCREMENT: whole uploads, the incremental upload's helper program
                // is not in the tree).
                CheckInTests.PlugIn("BIMConfig").GetMethod("InitConfigCache", Any).Invoke(null, null);
                // UpdateComponent lists the drawing's components; one not checked out by the user is refused, one checked out is
                // made again from the drawing as it is now.
                Local("A-101", "A-102");
                foreach (string locker in new[] { "", "10001" })
                {
                    ci.Call("UpdateFileInfo", new JObject { ["@fileid"] = sub["SubFileID"], ["@locker"] = locker });
                    ci.Run("更新构件", "UpdateComponent", ci.node);
                    HostFixture.WaitFor(() => box() ?? HostFixture.OpenForm(f => f is FrmSelectSubFiles), "the components list");
                    Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
                    var list = (FrmSelectSubFiles)HostFixture.OpenForm(f => f is FrmSelectSubFiles);
                    Func<string, object> item = n => typeof(FrmSelectSubFiles).GetField(n, Any).GetValue(list);
                    Assert.Equal(comp, host.OnUi(() => ((DataGridView)item("dgvFiles")).Rows[0].Cells["filename"].Value.ToString()));
                    host.Post(() =>
                    {
                        ((DataGridView)item("dgvFiles")).Rows[0].Cells[((DataGridViewColumn)item("colCheck")).Index].Value = true;
                        ((Button)item("btnOK")).PerformClick();
                    });
                    if (locker != "") break;
                    Assert.StartsWith("文件: 【" + comp + "】\n 未经登记借出与更新", host.CloseMessageBox());
                    host.OnUi(() => { list.Close(); return 0; });
                }
                // The component is made again from the drawing in the local folder and uploaded as its next version; the list closes.
                HostFixture.WaitFor(() => box() != null || ci.Row((int)sub["SubFileID"])["VersionNo"].ToString() == "1", "the component's next version");
                Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
                HostFixture.WaitFor(() => HostFixture.OpenForm(f => f is FrmSelectSubFiles) == null, "the components list to close");
                stored = System.IO.Path.Combine(host.Server.DataDir, "files", ci.Row((int)sub["SubFileID"])["AffixID"].ToString());
                HostFixture.WaitFor(() => System.IO.File.Exists(stored), "the queued upload");
                Assert.Contains("A-102", ci.Texts(stored));
            }
            finally
            {
                host.OnUi(() => { HostFixture.OpenForm(f => f is FrmCreateComponent)?.Close(); HostFixture.OpenForm(f => f is FrmSelectSubFiles)?.Close(); return 0; });
                ci.TearDown();
            }
        }

        [Fact]
        public void DrawingNamesAndNumbersAreReadFromTheTickedDrawingsFrames()
        {
            ci.SetUp();
            try
            {
                Local("A-101");
                host.OnUi(() => ci.tree.SelectedNode = ci.node.Parent);
                // Each window lists the folder's drawings; nothing ticked is refused; the ticked drawing's frames are read
                // (a drawing without a frame: the frames' columns are hidden keys, CadUtility.ExtractDrawingBlocks.cs:162, so no frame is read).
                foreach (var job in new[] { new[] { "发送图纸名称", "UpdateDrawingName", "_treeView", "_btnDownloadCsv", "请选择至少一个图纸文件！", "没有发现名称需要修改的图纸！" },
                    new[] { "更新图号", "UpdateDrawingNo", "treeView1", "showNextPageBtn", "没有选择设计专业，请选择！", "没有图框可更新！" } })
                {
                    ci.Run(job[0], job[1], host.OnUi(() => ci.node.Parent));
                    Form frm = HostFixture.WaitFor(() => box() ?? HostFixture.OpenForm(f => f is FrmUpdateDrawingNames || f is FrmUpdateDrawingNos), "the " + job[1] + " window");
                    Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
                    Func<string, object> field = n => frm.GetType().GetField(n, Any).GetValue(frm);
                    foreach (string tick in new[] { null, ci.name })
                    {
                        host.Post(() =>
                        {
                            foreach (TreeNode n in All(((TreeView)field(job[2])).Nodes)) n.Checked = n.Text == tick;
                            ((Button)field(job[3])).PerformClick();
                        });
                        Assert.Equal(job[tick == null ? 4 : 5], host.CloseMessageBox());
                    }
                    host.OnUi(() => { frm.Close(); return 0; });
                }
            }
            finally
            {
                host.OnUi(() => { HostFixture.OpenForm(f => f is FrmUpdateDrawingNames || f is FrmUpdateDrawingNos)?.Close(); return 0; });
                ci.TearDown();
            }
        }

        [Fact]
        public void SyncDwgPropertiesAsksTheServerForTheDrawingsFramePropertiesAndReachesItsFrames()
        {
            ci.SetUp();
            try
            {
                // The drawing checked out by the user (the picker lists those), its local copy.
                Local("A-101");
                ci.Call("UpdateFileInfo", new JObject { ["@fileid"] = ci.fileID, ["@locker"] = "10001" });
                // On the drawing, then on its catalog with the drawing ticked in the picker; the warning answered OK. The server's
                // frame properties (getDwgUpdateFrameProperties, asked by the file row's filedataname) name the drawing, which is
                // opened; its frames are read by hidden column keys (CadUtility.ExtractDrawingBlocks.cs:162), so none is found and none is written.
                foreach (TreeNode on in new[] { ci.node, ci.node.Parent })
                {
                    host.OnUi(() => ci.tree.SelectedNode = on);
                    ci.Run("同步图纸属性", "SyncDwgProperties", on);
                    if (on != ci.node)
                    {
                        var frm = (FrmUserSelectFiles)HostFixture.WaitFor(() => box() ?? HostFixture.OpenForm(f => f is FrmUserSelectFiles), "the file picker");
                        host.Post(() =>
                        {
                            foreach (TreeNode n in All(((TreeView)typeof(FrmUserSelectFiles).GetField("treeView", Any).GetValue(frm)).Nodes)) n.Checked = n.Text == ci.name;
                            ((Button)typeof(FrmUserSelectFiles).GetField("btnOK", Any).GetValue(frm)).PerformClick();
                        });
                    }
                    Form q = HostFixture.WaitFor(box, "the warning");
                    Assert.Contains("是否继续检查", host.OnUi(() => (string)q.GetType().GetField("msgbox_text", Any).GetValue(q)));
                    host.OnUi(() => { q.Controls.OfType<Button>().First(b => b.Text == "OK").PerformClick(); return 0; });
                    Assert.Equal("修改的图纸属性为空或该图纸内部字段存在重复定义！", host.CloseMessageBox());
                    Assert.Equal("执行完成。注：填充设计人信息后，要进行图章管理操作。", host.CloseMessageBox());
                }
            }
            finally
            {
                while (box() != null) host.CloseMessageBox();
                host.OnUi(() => { HostFixture.OpenForm(f => f is FrmUserSelectFiles)?.Close(); return 0; });
                ci.TearDown();
            }
        }

        [Fact]
        public void BatchAndConditionBringupsRefuseAnEmptyChoiceAndPublishTheCopyWithoutAFlow()
        {
            ci.SetUp();
            FieldInfo navRow = CheckInTests.PlugIn("CADExt.CadApp").GetField("s_CurrentNavRow", Any);
            string local = null, wf = System.IO.Path.Combine(host.Server.DataDir, "wfprocessfiles.json");
            try
            {
                // The drawing checked out by the user (the batch lists those), its local copy; the settings as sign-in loads them
                // (whole uploads); the menu's row naming the flow setting wf-bringup.
                local = Local("A-101");
                ci.Call("UpdateFileInfo", new JObject { ["@fileid"] = ci.fileID, ["@locker"] = "10001" });
                CheckInTests.PlugIn("BIMConfig").GetMethod("InitConfigCache", Any).Invoke(null, null);
                var menus = new System.Data.DataTable();
                menus.Columns.Add("CommandID");
                menus.Rows.Add("wf-bringup");
                navRow.SetValue(null, menus.Rows[0]);
                // 批量提资 on the catalog, with the conditions (一键带条件) on the drawing, which it opens first.
                foreach (TreeNode on in new[] { ci.node.Parent, ci.node })
                {
                    host.OnUi(() => ci.tree.SelectedNode = on);
                    ci.Run("提资", on == ci.node ? "AkeyCarryConditions" : "BatchDwgCarryInfo", on);
                    var frm = (FrmOneKeyBringup)HostFixture.WaitFor(() => box() ?? HostFixture.OpenForm(f => f is FrmOneKeyBringup), "the bring-up window");
                    Func<string, object> field = n => typeof(FrmOneKeyBringup).GetField(n, Any).GetValue(frm);
                    var specs = HostFixture.WaitFor(() => box() != null ? new System.Data.DataView() : (System.Data.DataView)host.OnUi(() => ((Control)field("gridControl1")).GetType().GetProperty("DataSource").GetValue(field("gridControl1"))), "the specs");
                    Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
                    Action<bool> tick = files => host.Post(() =>
                    {
                        foreach (TreeNode n in All(((TreeView)field("treeViewPanel1")).Nodes)) n.Checked = files && n.Text == ci.name;
                        Press((Button)field("buttonOk"));
                    });
                    host.OnUi(() => { foreach (System.Data.DataRowView v in specs) v["flag"] = false; return 0; });
                    tick(true);
                    Assert.Equal("请至少选中一张图纸。", host.CloseMessageBox());
                    host.OnUi(() => specs[0]["flag"] = true);
                    if (on != ci.node)
                    {
                        tick(false);
                        Assert.Equal("请至少勾选一个图纸文件。", host.CloseMessageBox());
                    }
                    // Without a flow (创建流程 unticked) the copy is published: uploaded under the spec's catalog, no flow entity.
                    int before = JObject.Parse(System.IO.File.ReadAllText(wf))["rows"].Count();
                    host.OnUi(() => ((CheckBox)field("chkCreateWF")).Checked = false);
                    tick(true);
                    Assert.Equal("开图成功。", host.CloseMessageBox());
                    Assert.Equal(before, JObject.Parse(System.IO.File.ReadAllText(wf))["rows"].Count());
                    Assert.Contains("\"JZ_" + System.IO.Path.GetFileNameWithoutExtension(ci.name) + "JZ.dwg\"", System.IO.File.ReadAllText(System.IO.Path.Combine(host.Server.DataDir, "files.json")));
                    HostFixture.WaitFor(() => HostFixture.OpenForm(f => f == frm) == null, "the bring-up window to close");
                    CheckInTests.PlugIn("Progress").GetField("s_Disable").SetValue(null, true);
                }
            }
            finally
            {
                navRow.SetValue(null, null);
                host.OnUi(() => { HostFixture.OpenForm(f => f is FrmOneKeyBringup)?.Close(); return 0; });
                EndBringup();
                if (local != null) host.OnUi(() => CheckInTests.PlugIn("CADExt.CadUtility").GetMethod("Close", new[] { typeof(string) }).Invoke(null, new object[] { local }));
                ci.TearDown();
            }
        }

        [Fact]
        public void AComponentIsSubmittedIntoTheReferenceArea()
        {
            ci.SetUp();
            try
            {
                // The drawing in 建筑, checked out by the user (on the server and in its node's row, as 锁定 leaves them), its local
                // copy; the reference area's root stands in the tree beside the work area, as the project's roots are loaded.
                ci.Call("UpdateFileInfo", new JObject { ["@fileid"] = ci.fileID, ["@CatalogID"] = 2, ["@locker"] = "10001" });
                ci.node = host.OnUi(() =>
                {
                    TreeNode building = ci.node.Parent.Nodes.Cast<TreeNode>().First(n => n.Text == "建筑");
                    typeof(plugin::SYNEVAN.FenraDex.Forms.BIMDesignPanel).GetMethods(Any).First(m => m.Name == "CreateChildCatalogTreeView" && m.GetParameters().Length == 5)
                        .Invoke(ci.projects.DesignPanel, new object[] { building, EventArgs.Empty, false, true, false });
                    return building.Nodes.Cast<TreeNode>().First(n => n.Text == ci.name);
                });
                string local = Local("A-101");
                host.OnUi(() => ((System.Data.DataRow)ci.node.Tag.GetType().GetField("FileDataRow").GetValue(ci.node.Tag))["Locker"] = "10001");
                host.OnUi(() => { ci.tree.Nodes.Add(Palette.CatalogNode(ci.projects, 5)); ci.tree.SelectedNode = ci.node; return 0; });
                ci.Run("提交构件", "SubmitComponent", ci.node);
                // The window comes with the selected drawing ticked; a ticked drawing's references are listed by columns
                // (PrjFolderName…) that GetXrefReferences doesn't give (FrmSubmitComponent.cs:970), before the window shows.
                const string refs = "获取引用文件出错：Cannot find column PrjFolderName.";
                if (HostFixture.WaitFor(() => box() ?? HostFixture.OpenForm(f => f is FrmSubmitComponent), "the component submit window") == box()) Assert.Equal(refs, host.CloseMessageBox());
                var frm = (FrmSubmitComponent)HostFixture.WaitFor(() => HostFixture.OpenForm(f => f is FrmSubmitComponent), "the component submit window");
                Func<string, object> field = n => typeof(FrmSubmitComponent).GetField(n, Any).GetValue(frm);
                // No component flow is set (no data id): no flow can be made, so the create-flow box is hidden.
                HostFixture.WaitFor(() => host.OnUi(() => frm.Visible), "the window shown");
                Assert.False(host.OnUi(() => ((CheckBox)field("chkCreateFlow")).Visible));
                // Nothing ticked is refused; the ticked drawing is submitted (ticking it lists its references: the message again).
                foreach (string tick in new[] { null, ci.name })
                {
                    host.Post(() =>
                    {
                        foreach (TreeNode n in All(((TreeView)field("gvFilesTree")).Nodes)) n.Checked = n.Text == tick;
                        Press((Button)field("btnOk"));
                    });
                    if (tick != null) Assert.Equal(refs, host.CloseMessageBox());
                    Assert.Equal(tick == null ? "还没有检出图纸" : "图纸提交成功", host.CloseMessageBox());
                }
                // Its copy is in the local 设计参考区\建筑 and on the server in 建筑 under that root, recorded as made from the drawing,
                // shown and enabled (no flow).
                Assert.Contains("A-101", ci.Texts(local.Replace(@"\设计工作区\", @"\设计参考区\")));
                JObject copy = (JObject)JObject.Parse(System.IO.File.ReadAllText(System.IO.Path.Combine(host.Server.DataDir, "files.json")))["rows"].Last;
                Assert.Equal(new[] { ci.name, ci.fileID.ToString(), "提交构件", "0", "1" },
                    new[] { "FileName", "FromFileID", "FileAbstract", "isHidden", "Status" }.Select(c => copy[c].ToString()));
                Assert.Equal(@"设计参考区\建筑", host.Server.Call(ci.token, "getCatalogFullPath", new JObject { ["@catalogId"] = copy["CatalogID"] }).ToString());
            }
            finally
            {
                host.OnUi(() => { HostFixture.OpenForm(f => f is FrmSubmitComponent)?.Close(); return 0; });
                while (box() != null) host.CloseMessageBox();
                EndBringup();
                ci.TearDown();
            }
        }

        [Fact]
        public void OneKeyBringupListsTheOtherSpecsOfTheDrawing()
        {
            ci.SetUp();
            try
            {
                Local("A-101");
                // The settings as sign-in loads them (whole uploads), whatever test ran before.
                CheckInTests.PlugIn("BIMConfig").GetMethod("InitConfigCache", Any).Invoke(null, null);
                host.OnUi(() => ci.tree.SelectedNode = ci.node);
                ci.Run("一键提资", "OneKeyBringup", ci.node);
                var frm = (FrmOneKeyBringup)HostFixture.WaitFor(() => box() ?? HostFixture.OpenForm(f => f is FrmOneKeyBringup), "the bring-up window");
                Func<string, object> field = n => typeof(FrmOneKeyBringup).GetField(n, Any).GetValue(frm);
                var specs = HostFixture.WaitFor(() => box() != null ? new System.Data.DataView() : (System.Data.DataView)host.OnUi(() => ((Control)field("gridControl1")).GetType().GetProperty("DataSource").GetValue(field("gridControl1"))), "the specs");
                Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
                Assert.Equal(new[] { "建筑", "结构" }, specs.Cast<System.Data.DataRowView>().Select(v => v["FROM_FILE_DATASET_NAME"].ToString()));
                host.Post(() => { foreach (System.Data.DataRowView v in specs) v["flag"] = false; Press((Button)field("buttonOk")); });
                Assert.Equal("请至少选中一张图纸。", host.CloseMessageBox());
                // One spec ticked, without a flow (创建流程 unticked; with a flow the flow's progress window can stall Mono's host,
                // README): the drawing's copy for the spec is published, uploaded under the spec's catalog.
                host.Post(() => { ((CheckBox)field("chkCreateWF")).Checked = false; specs[0]["flag"] = true; Press((Button)field("buttonOk")); });
                Assert.Equal("开图成功。", host.CloseMessageBox());
                JObject copy = (JObject)JObject.Parse(System.IO.File.ReadAllText(System.IO.Path.Combine(host.Server.DataDir, "files.json")))["rows"].Last;
                Assert.Equal("JZ_" + System.IO.Path.GetFileNameWithoutExtension(ci.name) + "JZ.dwg", copy["FileName"].ToString());
                Assert.NotEqual("1", copy["CatalogID"].ToString());
            }
            finally
            {
                host.OnUi(() => { HostFixture.OpenForm(f => f is FrmOneKeyBringup)?.Close(); return 0; });
                EndBringup();
                ci.TearDown();
            }
        }

        /// <summary>The bring-up turned the progress windows back on: off again, the flow's window closed and the host's window enabled
        /// again (Mono's progress threads leave it disabled, and the next test's windows with it).</summary>
        private void EndBringup()
        {
            host.OnUi(() => host.MainForm.Enabled = true);
            Type progress = CheckInTests.PlugIn("Progress");
            progress.GetField("s_Disable").SetValue(null, true);
            object last = progress.GetField("Instance").GetValue(null);
            if (last != null) ((System.Threading.Thread)progress.GetField("m_Thread", Any).GetValue(last))?.Join(5000);
        }

        /// <summary>Runs the button's click: under Mono a window can stay disabled after a message box or the progress windows'
        /// own threads, and PerformClick then does nothing.</summary>
        private static void Press(Button button)
        {
            typeof(Button).GetMethod("OnClick", Any).Invoke(button, new object[] { EventArgs.Empty });
        }

        private static System.Collections.Generic.IEnumerable<TreeNode> All(TreeNodeCollection nodes)
        {
            return nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(All(n.Nodes)));
        }

        /// <summary>Writes the drawing's local copy with the texts.</summary>
        private string Local(params string[] texts)
        {
            string local = host.OnUi(() => ci.projects.DesignPanel.GetFilePath(ci.node));
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(local));
            host.OnUi(() => { using (var db = new Database(true, true)) { foreach (string t in texts) CheckInTests.AddText(db, t); db.SaveAs(local, DwgVersion.Current); } return 0; });
            return local;
        }
    }
}
