extern alias plugin;
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using CadApplication = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.Windows;
using Newtonsoft.Json.Linq;
using Xunit;
using BIMDesignPanel = plugin::SYNEVAN.FenraDex.Forms.BIMDesignPanel;
using BIMProjectPanel = plugin::SYNEVAN.FenraDex.Forms.BIMProjectPanel;
using FrmUploadQueue = plugin::SYNEVAN.FenraDex.Forms.FrmUploadQueue;

namespace FenraDex.Tests
{
    /// <summary>
    /// Review points (校审点) on a drawing of another designer (张伟) that the reviewer holds locked in the work area:
    /// adding one (AddECheckPoint), removing the review layers (RemoveEChecks2), the drawing's check list (ViewDwgCheckList), submitting (SubmitECheckPoints) and the submissions (ShowWfCheckItems);
    /// the designer and the reviewer answering a point on its marker block (EditECheckPoint); a check-area drawing opened with its layers locked.
    /// </summary>
    [Collection("host")]
    public class ECheckPointTests
    {
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
        private readonly HostFixture host;
        private readonly Func<Form> box = () => HostFixture.OpenForm(f => f.GetType().Name == "MessageBoxForm");

        public ECheckPointTests(HostFixture host)
        {
            this.host = host;
        }

        [Fact]
        public void ReviewPointsAreAddedUpToTheHiddenVersionRemovedListedAndSubmitted()
        {
            Type ws = PlugIn("WebService"), config = PlugIn("BIMConfig");
            host.SignIn();
            ws.GetProperty("s_Proj_id", Any).SetValue(null, Palette.Project);
            string prjDir = ServerFixture.ProjectFolder("FenraDex-ECheck-");
            config.GetMethod("SetFenraDexInitPath", Any).Invoke(null, new object[] { prjDir });
            string token = host.Server.Login(), name = "EC-" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".dwg", seed = Path.Combine(Path.GetTempPath(), name);
            host.OnUi(() => { using (var db = new Database(true, true)) db.SaveAs(seed, DwgVersion.Current); return 0; });
            int fileID = (int)host.Server.Call(token, "EnterpriseServices.AddFile2", new JObject { ["@CatalogID"] = 1, ["@FileName"] = name, ["@CreateUser"] = "10002", ["@ThumbAffixID"] = host.Server.Upload(token, name, File.ReadAllBytes(seed)) });
            PaletteSet palette = null;
            BIMProjectPanel projects = null;
            TreeNode node = null;
            host.OnUi(() =>
            {
                projects = Palette.OpenInProject(out palette);
                var root = Palette.CatalogNode(projects, 1);
                Palette.Tree(projects).Nodes.Add(root);
                typeof(BIMDesignPanel).GetMethods(Any).First(m => m.Name == "CreateChildCatalogTreeView" && m.GetParameters().Length == 5)
                    .Invoke(projects.DesignPanel, new object[] { root, EventArgs.Empty, false, true, false });
                node = root.Nodes.Cast<TreeNode>().First(n => n.Text == name);
                PlugIn("Forms.FrmUploadQueue").GetMethod("StartQueue", Any).Invoke(null, null);
                return 0;
            });
            string local = host.OnUi(() => projects.DesignPanel.GetFilePath(node));
            try
            {
                // 锁定: the drawing downloaded and held by the reviewer.
                Run("锁定", "LockFile", node);
                host.OnUi(() => { HostFixture.WaitFor(box, "the lock question").Controls.OfType<Button>().First(b => b.Text.Contains("Yes")).PerformClick(); return 0; });
                HostFixture.WaitFor(() => box() != null || File.Exists(local) && host.Server.Post("FileService.asmx", new NameValueCollection { { "m", "GetFileLockInfo" }, { "fileid", fileID.ToString() }, { "BIMToken", token } }).Contains("10001"), "the lock and the download");
                Assert.True(box() == null, box() == null ? null : Message());

                // 查看CAD图纸校验 (ViewDwgCheckList): none yet; then a point stored as the add step stores it, listed in the window.
                Run("查看CAD图纸校验", "ViewDwgCheckList", node);
                Assert.Equal("指定的图纸没有校验信息！", Message());
                host.OnUi(() => PlugIn("CheckService").GetMethod("AddECheckPoint", Any).Invoke(null, new object[] { null, 1, "尺寸标注缺失", 1, 2, fileID, 1, "管理员_ECheck_1", name, null, null, null, "{}", null, -1 }));
                Run("查看CAD图纸校验", "ViewDwgCheckList", node);
                Form list = HostFixture.WaitFor(() => box() ?? HostFixture.OpenForm(f => f.GetType().Name == "FrmDwgCheckList"), "the check list");
                Assert.True(box() == null, box() == null ? null : Message());
                var grid = (DataGridView)list.GetType().GetField("dgvCheckList", Any).GetValue(list);
                Assert.Equal("尺寸标注缺失", host.OnUi(() => grid.Rows[0].Cells["text"].Value.ToString()));
                Assert.Equal("管理员", host.OnUi(() => grid.Rows[0].Cells["Check_UserName"].Value.ToString()));
                host.OnUi(() => { list.Close(); return 0; });

                // 删除校审点 (RemoveEChecks2) on the drawing open in the host: nothing to remove yet; then with a review layer (made as the
                // add step makes it), asked and answered; the layers stay, as their deletion asks for the CAD version (CheckIsInTangent).
                Open(local);
                Run("删除校审点", "RemoveEChecks2", node);
                Assert.Equal("当前文件未发现检测点，无需删除！", Message());
                host.OnUi(() => PlugIn("CADExt.ECheckPoint").GetMethod("CheckAndCreateLayer").Invoke(null, new object[] { local, "管理员_ECheck", true }));
                Assert.Contains("管理员_ECheck", Layers());
                Run("删除校审点", "RemoveEChecks2", node);
                Click(HostFixture.WaitFor(box, "the remove question"), "OK");
                Assert.Equal("校核点已删除！", Message());

                // 发起校审 on it once its designer 张伟 holds it: a rectangle and the text point picked, the review layer made; the job stops where the CAD version is cut
                // at a hidden separator (the font folders' registry key, CadUtility.Seals.cs:403).
                host.OnUi(() => PlugIn("DataUtility").GetMethod("UpdateToLock", Any, null, new[] { typeof(int), typeof(string) }, null).Invoke(null, new object[] { fileID, "10002" }));
                Run("发起校审", "AddECheckPoint", node);
                Answer("0,0");
                Answer("100,50");
                Answer("120,60");
                Assert.StartsWith("规划指标检查出错。", Message());

                // 提交校审点 (SubmitECheckPoints) of 张伟's drawing: the reviewer's marker on their layer, asked for a remark, its layer's drawing uploaded
                // (into a blank drawing as the product ships it, 2007new.dwg) and submitted: the point joins the new round. Before it, 查看校审 finds none.
                host.OnUi(() =>
                {
                    Database db = CadApplication.DocumentManager.MdiActiveDocument.Database;
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        var marker = new BlockTableRecord { Name = "管理员_ECheck_1" };
                        ObjectId id = ((BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForWrite)).Add(marker);
                        marker.AppendEntity(new DBText { TextString = "尺寸标注缺失" });
                        ((BlockTableRecord)tr.GetObject(((BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead))[BlockTableRecord.ModelSpace], OpenMode.ForWrite))
                            .AppendEntity(new BlockReference(new Autodesk.AutoCAD.Geometry.Point3d(50, 25, 0), id) { Layer = "管理员_ECheck" });
                        tr.Commit();
                    }
                    return 0;
                });
                Run("查看校审", "ShowWfCheckItems", node);
                Assert.Equal("没有校审提资条目。", Message());
                Run("提交校审点", "SubmitECheckPoints", node);
                Form remark = HostFixture.WaitFor(() => box() ?? HostFixture.OpenForm(f => f.GetType().Name == "FrmERemark" && f.Visible), "the remark");
                Assert.True(box() == null, box() == null ? null : Message());
                host.Post(() => { remark.Controls.Find("txtRemark", true)[0].Text = "第一轮"; ((Button)remark.Controls.Find("btnOK", true)[0]).PerformClick(); });
                Func<JToken> point = () => JObject.Parse(host.Server.Post("DataModelHandler.ashx", new NameValueCollection { { "m", "OpenDataView" }, { "dataId", "1501826481221" },
                    { "filter", "LinkBlockName='管理员_ECheck_1'" }, { "BIMToken", token } }))["results"]["Table"][0];
                int round = 0;
                HostFixture.WaitFor(() => box() != null || int.TryParse((string)point()["SubmitId"], out round) && round > 0, "the submission");
                Assert.True(box() == null, box() == null ? null : Message());

                // 查看校审 (ShowWfCheckItems) once the queue has sent the layer drawing: the file's submissions listed by layer and remark; OK with none
                // chosen, the code's message; the round chosen, its layer drawing is brought into the drawing, up to the text styles' check, which stops
                // at the CAD version's registry key (ECheckPoint.CheckTextStyle → DwgHelper.GetCadFontDirPaths).
                HostFixture.WaitFor(() => host.OnUi(() => FrmUploadQueue.GetFileSet().Select("uploadtype = '上传' AND state IN ('等待', '上传中')").Length == 0), "the queued uploads");
                Run("查看校审", "ShowWfCheckItems", node);
                Form submits = HostFixture.WaitFor(() => box() ?? HostFixture.OpenForm(f => f.GetType().Name == "FrmESubmits" && f.Visible), "the submissions");
                Assert.True(box() == null, box() == null ? null : Message());
                var rounds = (TreeView)submits.GetType().GetField("treeView1", Any).GetValue(submits);
                Assert.Matches("^管理员_ECheck_Copy__\\d+\\(管理员\\) .+ 第一轮$", host.OnUi(() => rounds.Nodes[0].Nodes[0].Text));
                Button ok = (Button)submits.GetType().GetField("okBtn", Any).GetValue(submits);
                host.Post(ok.PerformClick);
                Assert.Equal("没有选择数据", Message());
                host.OnUi(() => { rounds.Nodes[0].Checked = true; return 0; });
                host.Post(ok.PerformClick);
                Assert.Equal("Object reference not set to an instance of an object", Message());
            }
            finally
            {
                // The submission's layer drawing that the upload queue took is sent; the queue's list cleared as 删除全部 clears it.
                HostFixture.WaitFor(() => host.OnUi(() => FrmUploadQueue.GetFileSet().Select("uploadtype = '上传' AND state IN ('等待', '上传中')").Length == 0), "the queued uploads");
                host.OnUi(() =>
                {
                    foreach (System.Data.DataRow row in FrmUploadQueue.GetFileSet().Select("state <> '上传中'")) typeof(FrmUploadQueue).GetMethod("DeleteQueueFile", Any).Invoke(null, new object[] { row });
                    FrmUploadQueue.SaveFileSet();
                    return 0;
                });
                host.OnUi(() =>
                {
                    foreach (string form in new[] { "FrmDwgCheckList", "FrmERemark", "FrmESubmits" }) HostFixture.OpenForm(f => f.GetType().Name == form)?.Close();
                    BIMProjectPanel.Close();
                    palette?.Dispose();
                    return 0;
                });
                ((Microsoft.Win32.RegistryKey)config.GetMethod("GetFenraDexRegistryKey", Any).Invoke(null, new object[] { true })).DeleteValue("initpath", false);
                config.GetField("s_initPath", Any).SetValue(null, null);
                if (Directory.Exists(prjDir)) Directory.Delete(prjDir, true);
            }
        }

        /// <summary>锁定 on the set-up's drawing, answered Yes: it is checked out and downloaded; its local path.</summary>
        private string Lock(CheckInTests ci)
        {
            string local = host.OnUi(() => ci.projects.DesignPanel.GetFilePath(ci.node));
            Run("锁定", "LockFile", ci.node);
            host.OnUi(() => { HostFixture.WaitFor(box, "the lock question").Controls.OfType<Button>().First(b => b.Text.Contains("Yes")).PerformClick(); return 0; });
            HostFixture.WaitFor(() => box() != null || File.Exists(local), "the download");
            Assert.True(box() == null, box() == null ? null : Message());
            return local;
        }

        [Fact]
        public void ADesignerAnswersTheReviewPointOfAMarkerBlock()
        {
            var ci = new CheckInTests(host);
            Form designer = null;
            try
            {
                // The designer's own drawing, held by them; a reviewer's (张伟) marker block in it and its point on the server (bim_echeckrecords).
                ci.SetUp();
                string local = Lock(ci);
                Open(local);
                string handle = Marker("张伟_ECheck_1");
                var point = new JObject { ["linkfileid"] = ci.fileID, ["linkfilename"] = ci.name, ["colname"] = "张伟_ECheck_1", ["oper_checkname"] = "张伟_ECheck_1", ["oper_whopass"] = "10002",
                    ["oper_state"] = 1, ["colprops"] = 2, ["colvalues"] = "尺寸标注缺失", ["colprops_new"] = "", ["colvalues_new"] = "", ["datarowstate"] = 4 };
                Records("UpdateDataView", new NameValueCollection { { "updateXML", new JObject { ["Table"] = new JArray(point) }.ToString() } });

                // 提交校审点 (SubmitECheckPoints) on their own drawing (no real-time check, no task): nothing to submit and no message (the next step sees none).
                Run("提交校审点", "SubmitECheckPoints", ci.node);

                // 修改校审点 (EditECheckPoint): the marker picked, the designer's window on its point; saved without an answer, the code's own message.
                Run("修改校审点", "EditECheckPoint", ci.node);
                Answer(handle);
                designer = HostFixture.WaitFor(() => box() ?? HostFixture.OpenForm(f => f.GetType().Name == "FrmDesigner" && f.Visible), "the designer's window");
                Assert.True(box() == null, box() == null ? null : Message());
                Control panel = designer.Controls.Find("pnlCheckPoint", true)[0].Controls[0];
                Func<string, Control> control = n => (Control)panel.GetType().GetField(n, Any).GetValue(panel);
                host.Post(((Button)control("btn_save")).PerformClick);
                Assert.Contains("必须填写意见说明", Message());

                // Answered 问题点已修改 with a note: stored on the point.
                host.OnUi(() => { ((RadioButton)control("rdo_revised")).Checked = true; control("txt_commit").Text = "已补尺寸"; return 0; });
                host.Post(((Button)control("btn_save")).PerformClick);
                Assert.Equal("校审数据已成功保存!", Message());
                JObject stored = (JObject)JObject.Parse(Records("OpenDataView", new NameValueCollection { { "filter", "linkfileid=" + ci.fileID } }))["results"]["Table"].Single();
                Assert.Equal("1", (string)stored["colprops_new"]);
                Assert.Equal("已补尺寸", (string)stored["colvalues_new"]);
            }
            finally
            {
                host.OnUi(() => { designer?.Dispose(); return 0; });
                ci.TearDown();
            }
        }

        [Fact]
        public void AReviewerAnswersTheirPointOnTheMarkerOfADrawingItsDesignerHolds()
        {
            var ci = new CheckInTests(host);
            Form checker = null;
            try
            {
                // The reviewer's (管理员) copy of a drawing that its designer 张伟 holds (a real-time check); the reviewer's marker in it, not yet among
                // the server's points (fw_echeck_points), and its record for the windows (bim_echeckrecords) with the reviewer's text (colprops 2).
                ci.SetUp();
                string local = Lock(ci);
                host.OnUi(() => PlugIn("DataUtility").GetMethod("UpdateToLock", Any, null, new[] { typeof(int), typeof(string) }, null).Invoke(null, new object[] { ci.fileID, "10002" }));
                Open(local);
                string handle = Marker("管理员_ECheck_2");
                var point = new JObject { ["linkfileid"] = ci.fileID, ["linkfilename"] = ci.name, ["colname"] = "管理员_ECheck_2", ["oper_checkname"] = "管理员_ECheck_2", ["oper_whopass"] = "10001",
                    ["oper_wftaskprop"] = 2111, ["oper_state"] = 1, ["colprops"] = 2, ["colvalues"] = "尺寸标注缺失", ["datarowstate"] = 4 };
                Records("UpdateDataView", new NameValueCollection { { "updateXML", new JObject { ["Table"] = new JArray(point) }.ToString() } });

                // 修改校审点 (EditECheckPoint): the marker picked, its point stored from the drawing, the checker's window on it; 不通过 without a note, the code's own message.
                Run("修改校审点", "EditECheckPoint", ci.node);
                Answer(handle);
                checker = HostFixture.WaitFor(() => box() ?? HostFixture.OpenForm(f => f.GetType().Name == "FrmChecker" && f.Visible), "the checker's window");
                Assert.True(box() == null, box() == null ? null : Message());
                JToken stored = JObject.Parse(host.Server.Post("DataModelHandler.ashx", new NameValueCollection { { "m", "OpenDataView" }, { "dataId", "1501826481221" },
                    { "filter", "LinkFileID=" + ci.fileID }, { "BIMToken", ci.token } }))["results"]["Table"].Single();
                Assert.Equal("管理员_ECheck_2 尺寸标注缺失", stored["LinkBlockName"] + " " + stored["text"]);
                Control panel = checker.Controls.Find("pnlCheckPoint", true)[0].Controls[0];
                Func<string, Control> control = n => (Control)panel.GetType().GetField(n, Any).GetValue(panel);
                host.OnUi(() => { ((RadioButton)control("rdo_uapss")).Checked = true; control("txt_check_value").Text = ""; return 0; });
                host.Post(((Button)control("btn_save")).PerformClick);
                Assert.Equal("您选择的意见类型为\"不通过\"，必须填写意见说明！", Message());

                // With the note: stored on the record.
                host.OnUi(() => { control("txt_check_value").Text = "标注仍缺"; return 0; });
                host.Post(((Button)control("btn_save")).PerformClick);
                Assert.Equal("校审数据已成功保存!", Message());
                stored = JObject.Parse(Records("OpenDataView", new NameValueCollection { { "filter", "linkfileid=" + ci.fileID } }))["results"]["Table"].Single();
                Assert.Equal("2", (string)stored["oper_colprop"]);
                Assert.Equal("标注仍缺", (string)stored["colvalues"]);
            }
            finally
            {
                host.OnUi(() => { checker?.Dispose(); return 0; });
                ci.TearDown();
            }
        }

        [Fact]
        public void TheMarkerOfAStoredPointIsSubmittedWithItsLayerDrawing()
        {
            var ci = new CheckInTests(host);
            try
            {
                // 张伟's drawing, held by him, open at the reviewer (管理员) with their marker in it whose point is stored as the add step stores it (an earlier text).
                ci.SetUp();
                string local = Lock(ci);
                host.OnUi(() => PlugIn("DataUtility").GetMethod("UpdateToLock", Any, null, new[] { typeof(int), typeof(string) }, null).Invoke(null, new object[] { ci.fileID, "10002" }));
                Open(local);
                Marker("管理员_ECheck_3");
                host.OnUi(() => PlugIn("CheckService").GetMethod("AddECheckPoint", Any).Invoke(null, new object[] { null, 1, "标注缺失", 1, 2, ci.fileID, 1, "管理员_ECheck_3", ci.name, null, null, null, "{}", null, -1 }));

                // 提交校审点 (SubmitECheckPoints) with a remark: a new round on the server, the stored point joins it with the marker's text, its layer drawing uploaded;
                // the marker's copy layer in the drawing is the round's layer.
                Run("提交校审点", "SubmitECheckPoints", ci.node);
                Form remark = HostFixture.WaitFor(() => box() ?? HostFixture.OpenForm(f => f.GetType().Name == "FrmERemark" && f.Visible), "the remark");
                Assert.True(box() == null, box() == null ? null : Message());
                host.Post(() => { remark.Controls.Find("txtRemark", true)[0].Text = "复核"; ((Button)remark.Controls.Find("btnOK", true)[0]).PerformClick(); });
                Func<JObject> submit = () => (JObject)((JArray)JObject.Parse(File.ReadAllText(Path.Combine(host.Server.DataDir, "echeck_submits.json")))["rows"])
                    .LastOrDefault(s => (int)s["CheckFileID"] == ci.fileID);
                HostFixture.WaitFor(() => box() != null || submit() != null, "the submission");
                Assert.True(box() == null, box() == null ? null : Message());
                Assert.Equal("复核 管理员_ECheck_3", submit()["SubmitRemark"] + " " + submit()["ECheckNames"]);
                JToken point = JObject.Parse(host.Server.Post("DataModelHandler.ashx", new NameValueCollection { { "m", "OpenDataView" }, { "dataId", "1501826481221" },
                    { "filter", "LinkFileID=" + ci.fileID }, { "BIMToken", ci.token } }))["results"]["Table"].Single();
                Assert.Equal(submit()["Id"] + " 尺寸标注缺失", point["SubmitId"] + " " + point["text"]);
                Assert.Equal(new[] { (string)submit()["SubmitLayer"] }, Layers().Where(l => l.StartsWith("管理员_ECheck_Copy__")));
                HostFixture.WaitFor(() => File.Exists(Path.Combine(host.Server.DataDir, "files", (string)submit()["SubmitAffixid"])), "the uploaded layer drawing");
            }
            finally
            {
                ci.TearDown();
            }
        }

        [Fact]
        public void ADrawingOfTheCheckAreaOpensWithItsLayersLocked()
        {
            // 设计校审区 (catalog type 4) in the design tree; a drawing of it opened in the host: the opening hook (CadApp.Document_Created) locks its layers.
            Type config = PlugIn("BIMConfig");
            host.SignIn();
            PlugIn("WebService").GetProperty("s_Proj_id", Any).SetValue(null, Palette.Project);
            string prjDir = ServerFixture.ProjectFolder("FenraDex-ECheckArea-");
            config.GetMethod("SetFenraDexInitPath", Any).Invoke(null, new object[] { prjDir });
            PaletteSet palette = null;
            try
            {
                string file = host.OnUi(() =>
                {
                    BIMProjectPanel projects = Palette.OpenInProject(out palette);
                    TreeNode root = Palette.CatalogNode(projects, 6);
                    Palette.Tree(projects).Nodes.Add(root);
                    return projects.DesignPanel.PrjNameDirectory + "\\" + root.Text + "\\EC-" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".dwg";
                });
                host.OnUi(() =>
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(file.Replace('\\', '/')));
                    using (var db = new Database(true, true))
                    {
                        using (Transaction tr = db.TransactionManager.StartTransaction())
                        {
                            ((LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForWrite)).Add(new LayerTableRecord { Name = "A-WALL" });
                            tr.Commit();
                        }
                        db.SaveAs(file, DwgVersion.Current);
                    }
                    return 0;
                });
                Open(file);
                Func<bool[]> locks = () => host.OnUi(() =>
                {
                    Database db = CadApplication.DocumentManager.MdiActiveDocument.Database;
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                        return ((LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead)).Cast<ObjectId>().Select(id => ((LayerTableRecord)tr.GetObject(id, OpenMode.ForRead)).IsLocked).ToArray();
                });
                HostFixture.WaitFor(() => locks().All(l => l), "the layers locked; " + string.Join(",", locks()));
                Assert.Equal(2, locks().Length);
                // A server review row not yet a block in the drawing gets its marker (ECheckPoint.CheckAndAppendCurrUserEChecks): the user's name before its text.
                var points = new System.Data.DataSet();
                points.Tables.Add();
                foreach (string c in new[] { "BlockName", "TextContents", "PlacePointsStr", "TextPointStr", "file_id", "check_file_id" }) points.Tables[0].Columns.Add(c);
                string mark = "EC-" + Guid.NewGuid().ToString("N").Substring(0, 8), user = (string)PlugIn("WebService").GetField("s_UserName", Any).GetValue(null);
                points.Tables[0].Rows.Add(mark, "尺寸标注缺失", "10,10,0;60,40,0", "80,50,0", "", "");
                // Its review layer made first, as the job's layer import does (CheckAndCreateWfCheckLayers).
                host.OnUi(() =>
                {
                    Database db = CadApplication.DocumentManager.MdiActiveDocument.Database;
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        ((LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForWrite)).Add(new LayerTableRecord { Name = user + "_ECheck" });
                        tr.Commit();
                    }
                    return PlugIn("CADExt.ECheckPoint").GetMethod("CheckAndAppendCurrUserEChecks").Invoke(null, new object[] { points, null, file, user, true });
                });
                string contents = host.OnUi(() =>
                {
                    Database db = CadApplication.DocumentManager.MdiActiveDocument.Database;
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        var bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                        return bt.Has(mark) ? ((BlockTableRecord)tr.GetObject(bt[mark], OpenMode.ForRead)).Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<MText>().Single().Contents : null;
                    }
                });
                Assert.Equal(user + "：尺寸标注缺失", contents);
            }
            finally
            {
                host.OnUi(() => { BIMProjectPanel.Close(); palette?.Dispose(); return 0; });
                ((Microsoft.Win32.RegistryKey)config.GetMethod("GetFenraDexRegistryKey", Any).Invoke(null, new object[] { true })).DeleteValue("initpath", false);
                config.GetField("s_initPath", Any).SetValue(null, null);
                if (Directory.Exists(prjDir)) Directory.Delete(prjDir, true);
            }
        }

        /// <summary>A call of the data model of the review points that the designer's and checker's windows list (_ECHECKRECORD_).</summary>
        private string Records(string m, NameValueCollection form)
        {
            form.Add("m", m);
            form.Add("dataId", "_ECHECKRECORD_");
            form.Add("BIMToken", host.Server.Login());
            return host.Server.Post("DataModelHandler.ashx", form);
        }

        /// <summary>A reviewer's marker block (&lt;layer&gt;_&lt;n&gt;, its point's text in it) on their review layer in the active drawing; its handle.</summary>
        private string Marker(string name)
        {
            string layer = name.Remove(name.LastIndexOf('_'));
            return host.OnUi(() =>
            {
                Database db = CadApplication.DocumentManager.MdiActiveDocument.Database;
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    ((LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForWrite)).Add(new LayerTableRecord { Name = layer });
                    var marker = new BlockTableRecord { Name = name };
                    ObjectId id = ((BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForWrite)).Add(marker);
                    marker.AppendEntity(new MText { Contents = "尺寸标注缺失" });
                    var br = new BlockReference(new Autodesk.AutoCAD.Geometry.Point3d(50, 25, 0), id) { Layer = layer };
                    ((BlockTableRecord)tr.GetObject(((BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead))[BlockTableRecord.ModelSpace], OpenMode.ForWrite)).AppendEntity(br);
                    tr.Commit();
                    return br.Handle.ToString();
                }
            });
        }

        private void Open(string file)
        {
            host.OnUi(() => PlugIn("CADExt.CadUtility").GetMethod("OpenDocument", new[] { typeof(string) }).Invoke(null, new object[] { file }));
        }

        /// <summary>The layers of the active drawing.</summary>
        private string[] Layers()
        {
            return host.OnUi(() =>
            {
                Database db = CadApplication.DocumentManager.MdiActiveDocument.Database;
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    return ((LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead)).Cast<ObjectId>().Select(id => (LayerTableRecord)tr.GetObject(id, OpenMode.ForRead))
                        .Where(l => !l.IsErased).Select(l => l.Name).ToArray();
                }
            });
        }

        /// <summary>Closes the next message box and returns its text (read without waiting on the host's thread).</summary>
        private string Message()
        {
            Form b = HostFixture.WaitFor(box, "a message box");
            string text = (string)b.GetType().GetField("msgbox_text", Any).GetValue(b);
            host.Post(b.Close);
            HostFixture.WaitFor(() => box() != b, "the message box closed");
            return text;
        }

        private void Click(Form question, string button)
        {
            host.Post(() => question.Controls.OfType<Button>().First(b => b.Text.Contains(button)).PerformClick());
            HostFixture.WaitFor(() => box() != question, "the question answered");
        }

        /// <summary>Types the answer to the host's next prompt.</summary>
        private void Answer(string text)
        {
            Form main = host.MainForm;
            Func<bool> waiting = () => host.OnUi(() => (bool)main.GetType().GetField("m_promptActive", Any).GetValue(main) && !(bool)main.GetType().GetField("m_answered", Any).GetValue(main));
            HostFixture.WaitFor(() => waiting() || box() != null, "the prompt for " + text + "; the host wrote: " + host.Output);
            Assert.True(box() == null, box() == null ? null : Message());
            host.OnUi(() =>
            {
                var input = (TextBox)main.GetType().GetField("m_input", Any).GetValue(main);
                input.Text = text;
                main.GetType().GetMethod("Input_KeyDown", Any).Invoke(main, new object[] { input, new KeyEventArgs(Keys.Enter) });
                return 0;
            });
        }

        private void Run(string text, string tag, TreeNode node)
        {
            host.Post(() => PlugIn("ProjectMenu").GetMethods(Any).First(m => m.Name == "ExecuteCmd" && m.GetParameters().Length == 5)
                .Invoke(null, new object[] { new ToolStripMenuItem(text), tag, tag, node, null }));
        }

        private static Type PlugIn(string name)
        {
            return typeof(BIMDesignPanel).Assembly.GetType("SYNEVAN.FenraDex." + name, true);
        }
    }
}
