extern alias plugin;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Newtonsoft.Json.Linq;
using Xunit;
using BIMDesignPanel = plugin::SYNEVAN.FenraDex.Forms.BIMDesignPanel;

namespace FenraDex.Tests
{
    /// <summary>
    /// Drawing tools started as their menu rows start them, through ProjectMenu.ExecuteCmd.
    /// </summary>
    [Collection("host")]
    public class DrawingToolsTests
    {
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
        private readonly HostFixture host;

        public DrawingToolsTests(HostFixture host)
        {
            this.host = host;
        }

        /// <summary>
        /// 制作图块 with the palette open: the library tree from the server; a new template with no title is refused; then one saved
        /// from a block picked in the open drawing, with one parameter row, and the block cache reloaded (com.bim.cad.render); then
        /// deleted with its rows.
        /// </summary>
        [Fact]
        public void ABlockTemplatePickedFromTheDrawingIsSavedAndDeleted()
        {
            host.SignIn();
            string dwg = Drawing("F1");
            Form frm = null;
            Autodesk.AutoCAD.Windows.PaletteSet palette = null;
            try
            {
                host.OnUi(() => { Palette.Open(out palette); return PlugIn("BIMConfig").GetMethod("InitConfigCache").Invoke(null, null); });
                Run("制作图块", "CreateBlock");
                frm = HostFixture.WaitFor(() => HostFixture.OpenForm(f => f.GetType().Name == "FrmCreateBlock"), "the make-block window");
                TreeView tree = Field<TreeView>(frm, "tsv_Template");
                Assert.Equal("SYNEVAN/1/标准图签", host.OnUi(() => tree.Nodes[0].Text + "/" + tree.Nodes[0].Nodes[0].Text + "/" + tree.Nodes[0].Nodes[0].Nodes[0].Text));

                Click(frm, "tsbAddBlock");
                Click(frm, "tsbSave", post: true);
                Assert.Equal("显示名称为空,不能保存.", host.CloseMessageBox());

                // The block picked in the drawing (by its handle on the host's prompt) gives its name and extents.
                Click(frm, "btnSelectBlock", post: true);
                Answer(Handle(dwg));
                HostFixture.WaitFor(() => host.OnUi(() => Field<Control>(frm, "txtBlockName").Text) == "TK-F1", "the picked block");
                Assert.Equal("10,20,430,317", host.OnUi(() => Field<Control>(frm, "txtBlockLocation").Text));
                host.OnUi(() =>
                {
                    foreach (var f in new[] { "txtBlockTitle|A3图框", "cmbProductCorp|SYNEVAN", "txtCADFileName|TK-F1.dwg" })
                    {
                        Field<Control>(frm, f.Split('|')[0]).Text = f.Split('|')[1];
                    }
                    Field<ComboBox>(frm, "cmbAddWidthFontName").SelectedIndex = 0;
                    Field<ComboBox>(frm, "cmbProductLine").SelectedIndex = 1;
                    return 0;
                });
                Click(frm, "tsbAddRow");
                // The template's drawing, as the browse button (btnSelectCADDocument) takes it from its file window.
                host.OnUi(() => Field<Control>(frm, "btnSelectCADDocument").Tag = dwg);
                // The parameter row's spacing area, left of the origin (the lengthening's source).
                host.OnUi(() => ((System.Data.DataView)Field<object>(frm, "gridControl1").GetType().GetProperty("DataSource").GetValue(Field<object>(frm, "gridControl1"))).Table.Rows[0]["spaceHeight"] = "-300,0,0,-100,297,0");
                Click(frm, "tsbSave", post: true);
                Assert.Equal("保存成功", host.CloseMessageBox());
                JObject saved = Rows("blocktemplates").Single(r => (string)r["blockName"] == "TK-F1");
                Assert.Equal("A3图框|2|10,20,430,317", saved["blockTitle"] + "|" + saved["productLine"] + "|" + saved["AddWidthBlockValue"]);
                Assert.Single(Rows("blocktemplateuses"), r => (string)r["useBlockTemplateID"] == (string)saved["rownumber"]);
                Func<int, TreeNode> node = i => tree.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == "2").Nodes[i];
                Assert.Equal("【A3图框】_-", host.OnUi(() => node(0).Text));
                Assert.Single(host.OnUi(() => ((System.Data.DataTable)PlugIn("CADExt.CadUtility").GetProperty("AllBlockPropertys", Any).GetValue(null)).Select("ExtraKey=" + saved["rownumber"])));

                // 生成加长块 on the new template: copied on the server under the longer name, its drawing's block widened.
                host.OnUi(() => tree.SelectedNode = node(0));
                Click(frm, "tsbAddLength", post: true);
                Form len = HostFixture.WaitFor(() => HostFixture.OpenForm(f => f.GetType().Name == "FrmAddLenBlock"), "the length window");
                host.OnUi(() => { Field<NumericUpDown>(len, "numLeng").Value = 2; Field<Button>(len, "btnOK").PerformClick(); return 0; });
                Assert.Equal("保存成功", host.CloseMessageBox());
                JObject copy = Rows("blocktemplates").Single(r => (string)r["blockName"] == "TK-F1_2");
                Assert.Equal("A3图框_2|TK-F1.dwg_2|-410,20,430,317", copy["blockTitle"] + "|" + copy["fileName"] + "|" + copy["AddWidthBlockValue"]);
                Assert.Single(Rows("blocktemplateuses"), r => (string)r["useBlockTemplateID"] == (string)copy["rownumber"]);

                // 删除块 on the templates picked in the tree: asked, then gone with their parameter rows.
                foreach (int i in new[] { 1, 0 })
                {
                    host.OnUi(() => tree.SelectedNode = node(i));
                    Click(frm, "tsbDelete", post: true);
                    // The question, not the saved message that closes meanwhile.
                    Answer(HostFixture.WaitFor(() => HostFixture.OpenForm(f => f.GetType().Name == "MessageBoxForm" && ((string)f.GetType().GetField("msgbox_text", Any).GetValue(f)).Contains("删除")), "the question"), "确定要删除吗?");
                }
                HostFixture.WaitFor(() => !Rows("blocktemplates").Any(r => ((string)r["blockName"]).StartsWith("TK-F1")), "the deleted templates");
                Assert.Empty(Rows("blocktemplateuses"));
            }
            finally
            {
                Tidy(frm);
                host.OnUi(() => { plugin::SYNEVAN.FenraDex.Forms.BIMProjectPanel.Close(); palette?.Dispose(); return 0; });
                host.OnUi(() => { Close(dwg); return PlugIn("CADExt.CadUtility").GetMethod("Close", new[] { typeof(string) }).Invoke(null, new object[]
                    { Path.Combine((string)PlugIn("BIMHelper").GetProperty("TempDirectory").GetValue(null), "TK-F1.dwg_2.dwg") }); });
            }
        }

        /// <summary>
        /// 插入图框 on a locked drawing of the tree: the title-block templates and their attribute rows with the server's default
        /// values and its serial number (GetDrawingCustomPropertyValues), one picked from its dictionary; an empty scale is refused; with scale and rotation given
        /// the template file is downloaded and imported, where the session's first product check reads the host's registry key
        /// under a name cut at a hidden separator (CadUtility.Seals.cs:403): no key, the insert stops with the exception's message
        /// (README). The check's answer is kept, so the next insert goes on: the block placed at the picked point, its texts
        /// the window's values (one of them edited) and the serial.
        /// </summary>
        [Fact]
        public void ATitleBlockIsInsertedWithTheServersValuesAfterTheFirstRegistryStop()
        {
            var ci = new CheckInTests(host);
            ci.SetUp();
            Form frm = null;
            string tk = Drawing("A3", open: false);
            string local = null, dir = null;
            FieldInfo state = null;
            object before = null;
            try
            {
                Lock(ci);
                // The settings as sign-in loads them (the seed numbers drawings: USE_CUSTOM_PROPERTYVALUES).
                host.OnUi(() => PlugIn("BIMConfig").GetMethod("InitConfigCache").Invoke(null, null));
                local = host.OnUi(() => ci.projects.DesignPanel.GetFilePath(ci.node));
                ci.Upload("TK-A3.dwg", File.ReadAllBytes(tk));
                ci.Run("插入图框", "InsertBlock", ci.node);
                frm = HostFixture.WaitFor(() => HostFixture.OpenForm(f => f.GetType().Name == "FrmInsertBlock" || f.GetType().Name == "MessageBoxForm"), "the insert-block window");
                dir = host.OnUi(() => (string)frm.GetType().GetProperty("BlocksParentDir", Any).GetValue(frm));
                TreeView tv = Field<TreeView>(frm, "tvCadTemplate");
                // A template without a design phase is listed under its category, by its title and number.
                Assert.Equal("B//其它图框12", host.OnUi(() => tv.Nodes[1].Text + "/" + tv.Nodes[1].Nodes[0].Text + "/" + tv.Nodes[1].Nodes[0].Nodes[0].Text));
                // Picked in the base version (as sign-in may set it), with no signature picture folder beside the host: no signature is taken.
                FieldInfo baseVersion = PlugIn("WebService").GetField("s_isBaseVersion", Any);
                baseVersion.SetValue(null, true);
                try { host.OnUi(() => tv.SelectedNode = tv.Nodes[0].Nodes[0].Nodes[0]); } finally { baseVersion.SetValue(null, false); }
                DataGridView grid = Field<DataGridView>(frm, "dgvProperty");
                Func<int, System.Data.DataRow> row = i => host.OnUi(() => ((System.Data.DataRowView)grid.Rows[i].DataBoundItem).Row);
                Assert.Equal("图名=一层平面图;专业=;图号=JS-001", host.OnUi(() => string.Join(";", Enumerable.Range(0, grid.Rows.Count).Select(row)
                    .Select(r => r["PropertyName"] + "=" + r["PropertyValue"]))));
                // 专业 is picked from its dictionary (the server's disciplines, OpenDicDataView) in the cell's drop-down list.
                host.OnUi(() => { grid.CurrentCell = grid.Rows[1].Cells[1]; return grid.BeginEdit(false); });
                host.OnUi(() =>
                {
                    ComboBox list = grid.Controls.OfType<ComboBox>().Single();
                    return list.SelectedIndex = list.Items.Cast<System.Data.DataRowView>().ToList().FindIndex(v => (string)v["cfg_spec"] == "结构");
                });
                Assert.Equal("结构", host.OnUi(() => row(1)["PropertyValue"]));
                // A project picked from a dictionary fills a linked user row as a direct pick does: the name shown, the code its sign.
                var rows = new System.Data.DataTable();
                var pick = new System.Data.DataTable();
                foreach (string c in new[] { "PropertyEN", "IsUser", "PropertyValue", "Sign1" }) rows.Columns.Add(c);
                foreach (string c in new[] { "Prj_Name", "designer", "designer_code" }) pick.Columns.Add(c);
                rows.Rows.Add("Prj_Name", "0", "", "");
                rows.Rows.Add("designer", "1", "", "");
                pick.Rows.Add("P1", "张三", "U01");
                host.OnUi(() => frm.GetType().GetMethod("ApplyDicSelection", Any).Invoke(null, new object[] { new DataGridView(), pick.Rows[0], "Prj_Name", "0",
                    "PropertyValue", "Sign1", "Sign2", "Prj_Name", "Prj_Name", rows.DefaultView[0], new DataGridViewCellCancelEventArgs(0, 0), null }));
                Assert.Equal("张三|U01", rows.Rows[1]["PropertyValue"] + "|" + rows.Rows[1]["Sign1"]);
                // The project picker (cboProjNames) as ShowProjectEditor lays it over a project-name cell, for a drawing outside the
                // current project: the edit's end writes the picked project to the row, before the grid's editors are cleared.
                host.OnUi(() =>
                {
                    grid.CurrentCell = grid.Rows[0].Cells[1];
                    grid.BeginEdit(false);
                    grid.Controls.Add(new ComboBox { Name = "cboProjNames", Text = "二层平面图" });
                    return grid.EndEdit();
                });
                Assert.Equal("二层平面图", host.OnUi(() => row(0)["PropertyValue"]));
                Click(frm, "btnPickPoint", post: true);
                Assert.Equal("比例必须为数字！", host.CloseMessageBox());
                host.OnUi(() => { Field<Control>(frm, "cboScaleDenominator").Text = "100"; return Field<Control>(frm, "cboRotation").Text = "0"; });
                // The product check as the plug-in starts it (CadUtility's static set-up), not yet read in this session.
                state = PlugIn("CADExt.CadUtility").GetField("s_stateCount", Any);
                before = state.GetValue(null);
                state.SetValue(null, -1);
                Click(frm, "btnPickPoint", post: true);
                Assert.Equal("Object reference not set to an instance of an object", host.CloseMessageBox());

                host.OnUi(() => row(0)["PropertyValue"] = "二层平面图");
                Click(frm, "btnPickPoint", post: true);
                Answer("100,50");
                HostFixture.WaitFor(() => host.OnUi(() => frm.IsDisposed), "the insert");
                Assert.Equal("TK-A3@(100,50,0)/baselayer:二层平面图,结构,JS-001", host.OnUi(() =>
                {
                    Database db = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database;
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        var model = (BlockTableRecord)tr.GetObject(((BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead))[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                        BlockReference br = model.Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<BlockReference>().Single();
                        var texts = ((BlockTableRecord)tr.GetObject(br.BlockTableRecord, OpenMode.ForRead)).Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<MText>();
                        return br.Name + "@" + br.Position + "/" + br.Layer + ":" + string.Join(",", texts.Select(t => t.Contents));
                    }
                }));
            }
            finally
            {
                state?.SetValue(null, before);
                Tidy(frm);
                if (local != null) host.OnUi(() => PlugIn("CADExt.CadUtility").GetMethod("Close", new[] { typeof(string) }).Invoke(null, new object[] { local }));
                if (dir != null && Directory.Exists(dir)) Directory.Delete(dir, true);
                Directory.Delete(Path.GetDirectoryName(tk), true);
                TearDown(ci);
            }
        }

        /// <summary>
        /// 拆图框 on a drawing of the tree only opens it. 拆图 on it: with no frame, the code asks for one; with a frame of the block library inserted
        /// in it, reading the frames stops where their columns are named by hidden strings (CadUtility.ExtractDrawingBlocks.cs:162, logged), so the
        /// code finds no frame and asks again (README).
        /// </summary>
        [Fact]
        public void SplittingADrawingStopsAtTheFramesHiddenColumnNames()
        {
            var ci = new CheckInTests(host);
            ci.SetUp();
            string local = null;
            try
            {
                Lock(ci);
                local = host.OnUi(() => ci.projects.DesignPanel.GetFilePath(ci.node));
                // 拆图框 (SplitFigure) opens the drawing, and its after-open step is empty: that is all it does.
                Func<string> active = () => host.OnUi(() => Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument?.Name);
                Assert.NotEqual(local, active());
                ci.Run("拆图框", "SplitFigure", ci.node);
                HostFixture.WaitFor(() => active() == local, "the opened drawing");
                Assert.Null(HostFixture.OpenForm(f => f.GetType().Name == "MessageBoxForm"));
                ci.Run("拆图", "SplitDrawing", ci.node);
                Assert.Equal("请在DWG文件中插入布局（Tab页），然后在拆图功能中选取布局。", host.CloseMessageBox());
                Assert.Equal(local, active());
                host.OnUi(() =>
                {
                    Database db = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database;
                    using (Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.LockDocument()) AddFrame(db, "TK-A3");
                    return 0;
                });
                ci.Run("拆图", "SplitDrawing", ci.node);
                Assert.Equal("请在DWG文件中插入布局（Tab页），然后在拆图功能中选取布局。", host.CloseMessageBox());
            }
            finally
            {
                Tidy(null);
                if (local != null) host.OnUi(() => PlugIn("CADExt.CadUtility").GetMethod("Close", new[] { typeof(string) }).Invoke(null, new object[] { local }));
                TearDown(ci);
            }
        }

        /// <summary>
        /// 生成主图 on a catalog: its filter window selects the block list by a hidden string (FrmFilterMainDrawing.cs:30), so the
        /// selection fails before any template is listed (README).
        /// </summary>
        [Fact]
        public void CreatingAMainDrawingStopsAtTheFilterWindowsHiddenBlockFilter()
        {
            var ci = new CheckInTests(host);
            ci.SetUp();
            try
            {
                ci.Run("生成主图", "CreateMainDrawing", ci.node.Parent);
                Assert.Equal("Filter expression '1801847' does not evaluate to a Boolean term.", host.CloseMessageBox());
                Assert.Null(HostFixture.OpenForm(f => f.GetType().Name == "FrmCreateMainDrawing"));
            }
            finally
            {
                Tidy(null);
                TearDown(ci);
            }
        }

        /// <summary>
        /// 图纸目录 on a catalog: the directory templates from the server; 重新加载 with no drawing chosen is refused; with the
        /// catalog's drawing (a frame added to its local copy) chosen, the server's rows come back and reading its frames stops
        /// at their hidden column names (CadUtility.ExtractDrawingBlocks.cs:162, logged, README): no frame is found.
        /// </summary>
        [Fact]
        public void TheDrawingDirectoryListsTemplatesAndStopsAtTheFramesHiddenColumnNames()
        {
            var ci = new CheckInTests(host);
            ci.SetUp();
            Form frm = null;
            try
            {
                LockWithFrame(ci);
                ci.Run("图纸目录", "CreateDwgDirectory", ci.node.Parent);
                frm = HostFixture.WaitFor(() => HostFixture.OpenForm(f => f.GetType().Name == "FrmCreateDwgDirectory"), "the directory window");
                Assert.Equal("图纸目录A4", host.OnUi(() => Field<Control>(frm, "comboBoxType").Text));
                Click(frm, "buttonFind", post: true);
                Assert.Equal("请选择图纸", host.CloseMessageBox());
                TreeView files = Field<TreeView>(frm, "treeViewFileNodes");
                host.OnUi(() => files.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>()).Concat(files.Nodes.Cast<TreeNode>()).First(n => n.Text == ci.name).Checked = true);
                Click(frm, "buttonFind", post: true);
                Assert.Equal("选中的图纸中没有图框信息", host.CloseMessageBox());
            }
            finally
            {
                Tidy(frm);
                TearDown(ci);
            }
        }

        /// <summary>
        /// 新建表格文件 on the root is refused with the code's message; on 建筑 its report sheet's data form opens in the browser
        /// program, with the progress-report page as its destination.
        /// </summary>
        [Fact]
        public void AReportSheetOpensItsDataFormInTheBrowser()
        {
            var ci = new CheckInTests(host);
            ci.SetUp();
            System.Diagnostics.Process browser = null;
            try
            {
                ci.Run("新建表格文件", "CreateSheetFile", ci.node.Parent);
                Assert.Equal("此节点不能新建表格文件\n请在“子项”或“工业设计”上新建", host.CloseMessageBox());
                TreeNode building = host.OnUi(() => Palette.CatalogNode(ci.projects, 2));
                ci.Run("新建表格文件", "CreateSheetFile", building);
                string token = (string)PlugIn("WebService").GetField("s_Token", Any).GetValue(null);
                HostFixture.WaitFor(() => (browser = System.Diagnostics.Process.GetProcesses().FirstOrDefault(p => CommandLine(p).Contains("token=" + token))) != null, "the browser program");
                Assert.Contains("/bimsystem/dataform.aspx?dataid=9d3e5b2a-7c41-4f8e-a0b6-3e2f1c5d7a90&userid=10001&mode=add&", CommandLine(browser));
                Assert.Contains("AutoCAD_ProgressReportManagement.aspx&catalogId=2&nextUrl=/bimsystem/report/progressreport.aspx", CommandLine(browser));
            }
            finally
            {
                browser?.Kill();
                Tidy(null);
                TearDown(ci);
            }
        }

        private static string CommandLine(System.Diagnostics.Process p)
        {
            try { return File.ReadAllText("/proc/" + p.Id + "/cmdline").Replace('\0', ' '); }
            catch (IOException) { return ""; }
        }

        /// <summary>
        /// 批量更新图块 on a catalog: its window opens on the list of the catalog's drawings; with the drawing (a frame added to its
        /// local copy) ticked, 下一步 opens it and reads its frames, which stops at their hidden column names (CadUtility.ExtractDrawingBlocks.cs:162,
        /// logged): no frame's attributes are read; it shows the info panel, whose grid stays empty, and the request of its template
        /// properties, whose parameter names are blank strings (FrmBatchUpdateDwg.cs:125, README), ends in the catch's blank message;
        /// 确定 writes nothing.
        /// </summary>
        [Fact]
        public void BatchUpdatingBlocksListsTheDrawingsAndShowsNoFrameAttributes()
        {
            var ci = new CheckInTests(host);
            ci.SetUp();
            Form frm = null;
            try
            {
                LockWithFrame(ci);
                host.OnUi(() => PlugIn("BIMConfig").GetMethod("InitConfigCache").Invoke(null, null));
                host.OnUi(() => ci.tree.SelectedNode = ci.node.Parent);
                ci.Run("批量更新图块", "BatchUpdateDwgBlock", ci.node.Parent);
                frm = HostFixture.WaitFor(() => HostFixture.OpenForm(f => f.GetType().Name == "FrmBatchUpdateDwg"), "the batch window");
                Func<string> shown = () => host.OnUi(() => Field<Control>(frm, "grpFiles").Visible + "/" + Field<Control>(frm, "pnlDwgInfo").Visible);
                Assert.Equal("True/False", shown());
                TreeView files = Field<TreeView>(frm, "tvFiles");
                // The window ticks every drawing of the catalog (FrmBatchUpdateDwg.cs:609); only the test's own stays ticked.
                host.OnUi(() =>
                {
                    Action<TreeNodeCollection> tick = null;
                    tick = nodes => { foreach (TreeNode n in nodes) { n.Checked = n.Text == ci.name; tick(n.Nodes); } };
                    tick(files.Nodes);
                    return 0;
                });
                Click(frm, "btnNext", post: true);
                Assert.Equal("", host.CloseMessageBox());
                Assert.Equal(host.OnUi(() => ci.projects.DesignPanel.GetFilePath(ci.node)), host.OnUi(() => Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Name));
                Assert.Equal("False/True", shown());
                Assert.Equal(0, host.OnUi(() => Field<DataGridView>(frm, "dgvDwgInfo").Rows.Count));
                // 确定 finds no frame's rows to write (FrmBatchUpdateDwg.cs:307) and refuses with its blank message.
                Click(frm, "btnOK", post: true);
                Assert.Equal("", host.CloseMessageBox());
                Assert.False(host.OnUi(() => frm.IsDisposed));
            }
            finally
            {
                Tidy(frm);
                host.OnUi(() => { PlugIn("CADExt.CadUtility").GetMethod("Close", new[] { typeof(string) }).Invoke(null, new object[] { ci.projects.DesignPanel.GetFilePath(ci.node) }); return 0; });
                // The reference check that the job turned on (FrmBatchUpdateDwg.cs:477) off again, as a session starts.
                PlugIn("BIMHelper").GetMethod("EnableCheckExtRefFiles").Invoke(null, new object[] { false });
                TearDown(ci);
            }
        }

        /// <summary>CheckInTests' tear-down; the set-up's drawing then deleted on the server (Status 0), so that the tree grows no further.</summary>
        private static void TearDown(CheckInTests ci)
        {
            ci.TearDown();
            ci.Call("UpdateFileInfo", new JObject { ["@fileid"] = ci.fileID, ["@Status"] = 0 });
        }

        /// <summary>Locks the tree's drawing (downloaded) and adds a frame of the block library to its local copy.</summary>
        private void LockWithFrame(CheckInTests ci)
        {
            Lock(ci);
            string local = host.OnUi(() => ci.projects.DesignPanel.GetFilePath(ci.node));
            host.OnUi(() =>
            {
                using (var db = new Database(false, true))
                {
                    db.ReadDwgFile(local, FileShare.ReadWrite, true, null);
                    AddFrame(db, "TK-A3");
                    db.SaveAs(local, DwgVersion.Current);
                }
                return 0;
            });
        }

        private void Lock(CheckInTests ci)
        {
            Func<Form> box = () => HostFixture.OpenForm(f => f.GetType().Name == "MessageBoxForm");
            string local = host.OnUi(() => ci.projects.DesignPanel.GetFilePath(ci.node));
            ci.Run("锁定", "LockFile", ci.node);
            ci.Answer(box, "锁定");
            HostFixture.WaitFor(() => box() != null || ci.Row(ci.fileID)["LockUser"].ToString() == "10001" && File.Exists(local), "the lock and the download");
            Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
        }

        /// <summary>A drawing (2007 format, as block templates must be) opened in the host with a block TK-&lt;tag&gt; (a 420×297 frame) inserted at 10,20.</summary>
        private string Drawing(string tag, bool open = true)
        {
            string file = Path.Combine(ServerFixture.RepoRoot, "bin", "DrawingTools-" + Guid.NewGuid().ToString("N"), tag + ".dwg");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            host.OnUi(() =>
            {
                using (var db = new Database(true, true))
                {
                    AddFrame(db, "TK-" + tag);
                    db.SaveAs(file, DwgVersion.AC1021);
                }
                if (open) PlugIn("CADExt.CadUtility").GetMethod("OpenDocument", new[] { typeof(string) }).Invoke(null, new object[] { file });
                return 0;
            });
            return file;
        }

        /// <summary>Adds a block (a 420×297 frame of four lines) to the drawing and inserts it at 10,20.</summary>
        private static void AddFrame(Database db, string name)
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var blocks = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForWrite);
                var tk = new BlockTableRecord { Name = name };
                ObjectId id = blocks.Add(tk);
                tr.AddNewlyCreatedDBObject(tk, true);
                var c = new[] { new Point3d(0, 0, 0), new Point3d(420, 0, 0), new Point3d(420, 297, 0), new Point3d(0, 297, 0) };
                for (int i = 0; i < 4; i++) tk.AppendEntity(new Line(c[i], c[(i + 1) % 4]));
                var model = (BlockTableRecord)tr.GetObject(blocks[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                model.AppendEntity(new BlockReference(new Point3d(10, 20, 0), id));
                tr.Commit();
            }
        }

        /// <summary>The hex handle of the drawing's first block reference.</summary>
        private string Handle(string dwg)
        {
            return host.OnUi(() =>
            {
                Database db = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database;
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    var model = (BlockTableRecord)tr.GetObject(((BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead))[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                    return model.Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<BlockReference>().First().Handle.ToString();
                }
            });
        }

        /// <summary>A table of the server's data folder.</summary>
        private JObject[] Rows(string table)
        {
            return JObject.Parse(File.ReadAllText(Path.Combine(host.Server.DataDir, table + ".json")))["rows"].Children<JObject>().ToArray();
        }

        /// <summary>Answers Yes to the question box, which must say the words.</summary>
        private void Answer(Form q, string words)
        {
            host.OnUi(() =>
            {
                Assert.Contains(words, (string)q.GetType().GetField("msgbox_text", Any).GetValue(q));
                q.Controls.OfType<Button>().First(b => b.DialogResult == DialogResult.Yes || b.Text.Contains("Yes")).PerformClick();
                return 0;
            });
        }

        private void Close(string dwg)
        {
            PlugIn("CADExt.CadUtility").GetMethod("Close", new[] { typeof(string) }).Invoke(null, new object[] { dwg });
            Directory.Delete(Path.GetDirectoryName(dwg), true);
        }

        /// <summary>Answers the host's command-line prompt as a typed line and Enter do.</summary>
        private void Answer(string text)
        {
            Form main = host.MainForm;
            Func<Form> box = () => HostFixture.OpenForm(f => f.GetType().Name == "MessageBoxForm");
            HostFixture.WaitFor(() => box() != null || (bool)main.GetType().GetField("m_promptActive", Any).GetValue(main), "the host's prompt");
            Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
            host.OnUi(() => { main.GetType().GetField("m_answer", Any).SetValue(main, text); main.GetType().GetField("m_answered", Any).SetValue(main, true); return 0; });
        }

        /// <summary>What a failed step leaves: a prompt waiting on the host's command line (cancelled as Esc does), message boxes, the window.</summary>
        private void Tidy(Form frm)
        {
            Form main = host.MainForm;
            host.OnUi(() => { if ((bool)main.GetType().GetField("m_promptActive", Any).GetValue(main)) main.GetType().GetField("m_answered", Any).SetValue(main, true); return 0; });
            Form box;
            for (int i = 0; i < 5 && (box = HostFixture.OpenForm(f => f.GetType().Name == "MessageBoxForm")) != null; i++)
            {
                host.OnUi(() => { box.Close(); return 0; });
                System.Threading.Thread.Sleep(100);
            }
            host.OnUi(() => { frm?.Close(); return 0; });
        }

        private void Run(string text, string tag)
        {
            host.Post(() => PlugIn("ProjectMenu").GetMethods(Any).First(m => m.Name == "ExecuteCmd" && m.GetParameters().Length == 5)
                .Invoke(null, new object[] { new ToolStripMenuItem(text), tag, tag, null, null }));
        }

        private void Click(Form frm, string name, bool post = false)
        {
            object c = frm.GetType().GetField(name, Any).GetValue(frm);
            Action a = () => { if (c is ToolStripItem) ((ToolStripItem)c).PerformClick(); else ((Button)c).PerformClick(); };
            if (post) host.Post(a); else host.OnUi(() => { a(); return 0; });
        }

        private static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, Any).GetValue(o);
        }

        private static Type PlugIn(string name)
        {
            return typeof(BIMDesignPanel).Assembly.GetType("SYNEVAN.FenraDex." + name, true);
        }
    }
}
