extern alias plugin;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Document = Autodesk.AutoCAD.ApplicationServices.Document;
using DocumentCollection = Autodesk.AutoCAD.ApplicationServices.DocumentCollection;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Windows;
using Newtonsoft.Json.Linq;
using Xunit;
using CadApplication = Autodesk.AutoCAD.ApplicationServices.Application;
using BIMDesignPanel = plugin::SYNEVAN.FenraDex.Forms.BIMDesignPanel;
using BIMProjectPanel = plugin::SYNEVAN.FenraDex.Forms.BIMProjectPanel;
using FrmDownloadPlotFiles = plugin::SYNEVAN.FenraDex.Forms.FrmDownloadPlotFiles;
using EZSopGridView = plugin::SYNEVAN.FenraDex.Forms.EZSopGridView;

namespace FenraDex.Tests
{
    /// <summary>
    /// The printing and plot-area jobs, each run as its menu row runs it through ProjectMenu.ExecuteCmd
    /// on the design tree's node, against files that the test puts on the server.
    /// </summary>
    [Collection("host")]
    public class PrintTests
    {
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
        private readonly HostFixture host;
        private string token, prjDir;
        private PaletteSet palette;
        private List<Form> forms;
        private List<Document> drawings;
        private TreeView tree;

        public PrintTests(HostFixture host)
        {
            this.host = host;
        }

        /// <summary>下载打印文件 (DownloadPlotPrintFiles): only the catalog's print files are listed; without a folder the dialog asks for one; with one they land there.</summary>
        [Fact]
        public void DownloadPlotPrintFilesCopiesTheCatalogsPrintFilesToTheChosenFolder()
        {
            string tag = Start(), folder = Path.Combine(Path.GetTempPath(), "plot-" + tag);
            Directory.CreateDirectory(folder);
            try
            {
                AddFile(2, "JZ-" + tag + ".pdf", Encoding.UTF8.GetBytes("%PDF " + tag));
                AddFile(2, "JZ-" + tag + ".dwg", Drawing("JZ"));
                TreeNode catalog = Catalogs(1, 2);
                var frm = (FrmDownloadPlotFiles)Open("下载打印文件", "DownloadPlotPrintFiles", catalog, f => f is FrmDownloadPlotFiles);
                var files = (TreeView)Field(frm, "treeViewFile");
                string[] paths = host.OnUi(() => Flatten(files.Nodes).Where(n => n.Checked && n.Nodes.Count == 0).Select(n => n.Text).ToArray());
                Assert.Contains("JZ-" + tag + ".pdf", paths);
                Assert.DoesNotContain("JZ-" + tag + ".dwg", paths);
                host.Post(() => ((Button)Field(frm, "btnOK")).PerformClick());
                Assert.Equal("请选择下载目录！", host.CloseMessageBox());
                host.Post(() => { ((TextBox)Field(frm, "txtPath")).Text = folder; ((Button)Field(frm, "btnOK")).PerformClick(); });
                Assert.Equal("下载打印文件已完成！", host.CloseMessageBox());
                Assert.Equal("%PDF " + tag, File.ReadAllText(Path.Combine(folder, "JZ-" + tag + ".pdf")));
                Assert.False(File.Exists(Path.Combine(folder, "JZ-" + tag + ".dwg")));
            }
            finally
            {
                Finish();
                Directory.Delete(folder, true);
            }
        }

        /// <summary>合并图纸 (MergeDrawings) on a drawing: without a ticked drawing the window asks for one; with one it is merged into the drawing, downloaded first.</summary>
        [Fact]
        public void MergeDrawingsMergesTheTickedDrawingIntoTheSelectedOne()
        {
            string tag = Start();
            try
            {
                AddFile(2, "A-" + tag + ".dwg", Drawing("A-" + tag));
                AddFile(2, "B-" + tag + ".dwg", Drawing("B-" + tag));
                TreeNode catalog = WithFiles(Catalogs(1, 2));
                TreeNode a = host.OnUi(() => catalog.Nodes.Cast<TreeNode>().First(n => n.Text == "A-" + tag + ".dwg"));
                var frm = Open("合并图纸", "MergeDrawings", a, f => f.GetType().Name == "FrmMergeDrawings");
                var files = (CheckedListBox)Field(frm, "clbFiles");
                host.Post(() => ((Button)Field(frm, "btnOK")).PerformClick());
                Assert.Equal("请勾选要合并的图纸！", host.CloseMessageBox());
                host.Post(() => { files.SetItemChecked(files.Items.IndexOf("B-" + tag + ".dwg"), true); ((Button)Field(frm, "btnOK")).PerformClick(); });
                // Merged (the message tells so); the save stops at the host's registry key (README).
                Assert.Equal("合并图纸已完成！", host.CloseMessageBox());
                Assert.True(File.Exists(host.OnUi(() => BIMDesignPanel.Instance.GetFilePath(a))));
            }
            finally
            {
                Finish();
            }
        }

        /// <summary>作废 (DeletePlotFile): refused on a PDF; on a drawing, without a reason the window asks for one; with one the server's row
        /// carries the deleted draw type and the reason and the drawing is renamed with the void suffix, on the server and locally.</summary>
        [Fact]
        public void DeletePlotFileVoidsTheDrawingOnTheServerAndRenamesIt()
        {
            string tag = Start();
            try
            {
                AddFile(2, "D-" + tag + ".pdf", Encoding.UTF8.GetBytes("%PDF"));
                int id = AddFile(2, "D-" + tag + ".dwg", Drawing("D"));
                TreeNode catalog = WithFiles(Catalogs(1, 2));
                Func<string, TreeNode> file = name => host.OnUi(() => catalog.Nodes.Cast<TreeNode>().First(n => n.Text == name));
                host.Post(() => Execute("作废", "DeletePlotFile", file("D-" + tag + ".pdf")));
                Assert.Equal("PDF文件不允许作废。", host.CloseMessageBox());
                string local = host.OnUi(() => BIMDesignPanel.Instance.GetFilePath(file("D-" + tag + ".dwg")));
                Directory.CreateDirectory(Path.GetDirectoryName(local));
                File.WriteAllBytes(local, Drawing("D"));
                Form frm = Open("作废", "DeletePlotFile", file("D-" + tag + ".dwg"), f => f.GetType().Name == "FrmDeletePlotFile");
                host.Post(() => ((Button)Field(frm, "btnOK")).PerformClick());
                Assert.Equal("没有输入作废原因！", host.CloseMessageBox());
                host.Post(() => { ((TextBox)Field(frm, "txtRemark")).Text = "方案取消"; ((Button)Field(frm, "btnOK")).PerformClick(); });
                Assert.Equal("作废已完成！", host.CloseMessageBox());
                JObject row = Row(id);
                Assert.Equal("D-" + tag + "-作废.dwg", (string)row["FileName"]);
                Assert.Equal(new[] { "2", "方案取消" }, new[] { (string)row["draw_type"], (string)row["draw_remark"] });
                Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(local), "D-" + tag + "-作废.dwg")));
                Assert.False(File.Exists(local));
            }
            finally
            {
                Finish();
            }
        }

        /// <summary>生成修改稿 (CreateModifiedDwg) on a drawing: without a drawing name the window asks for one; with one, a copy under the
        /// server's next modified name is uploaded beside it, its row linked to the drawing with the modified draw type and the name.</summary>
        [Fact]
        public void CreateModifiedDwgUploadsALinkedModifiedCopy()
        {
            string tag = Start();
            try
            {
                int id = AddFile(2202, "M-" + tag + ".dwg", Drawing("M-" + tag));
                Catalogs(1, 2);
                TreeNode catalog = WithFiles(Catalogs(6, 2202));
                TreeNode node = host.OnUi(() => catalog.Nodes.Cast<TreeNode>().First(n => n.Text == "M-" + tag + ".dwg"));
                Form frm = Open("生成修改稿", "CreateModifiedDwg", node, f => f.GetType().Name == "FrmCreateModifiedDwg");
                host.Post(() => ((Button)Field(frm, "btnOk")).PerformClick());
                Assert.Equal("没有输入图纸名称！", host.CloseMessageBox());
                host.Post(() => { ((TextBox)Field(frm, "txtDrawingType")).Text = "改了轴网"; ((Button)Field(frm, "btnOk")).PerformClick(); });
                Assert.Equal("生成修改稿已完成！", host.CloseMessageBox());
                JObject copy = Rows().Single(f => (string)f["FileName"] == "M-" + tag + "-修改1.dwg");
                // Its catalog: not 设计工作区\建筑 under Mono (README).
                Assert.Equal(new[] { id.ToString(), "1", "改了轴网" }, new[] { "FromFileID", "DrawType", "DrawRemark" }.Select(c => (string)copy[c]));
                // The copy's bytes go up through the background upload queue.
                host.OnUi(() => { Queue.GetMethod("StartQueue").Invoke(null, null); return 0; });
                string stored = Path.Combine(host.Server.DataDir, "files", (string)copy["AffixID"]);
                HostFixture.WaitFor(() => File.Exists(stored), "the queued upload");
                Assert.Contains("M-" + tag, Texts(stored));
            }
            finally
            {
                Unqueue("生成修改稿");
                Finish();
            }
        }

        /// <summary>升版 (CreateUpgradedDwg) on a drawing: without a drawing name the window asks for one; with one, a copy under the
        /// server's next upgraded name is uploaded, the drawing voided (renamed with the void suffix, draw type 2 and the name).</summary>
        [Fact]
        public void CreateUpgradedDwgUploadsTheUpgradeAndVoidsTheDrawing()
        {
            string tag = Start();
            try
            {
                int id = AddFile(2202, "U-" + tag + ".dwg", Drawing("U-" + tag));
                Catalogs(1, 2);
                TreeNode catalog = WithFiles(Catalogs(6, 2202));
                TreeNode node = host.OnUi(() => catalog.Nodes.Cast<TreeNode>().First(n => n.Text == "U-" + tag + ".dwg"));
                Form frm = Open("升版", "CreateUpgradedDwg", node, f => f.GetType().Name == "FrmCreateUpgradedDwg");
                host.Post(() => ((Button)Field(frm, "btnOk")).PerformClick());
                Assert.Equal("没有输入图纸名称！", host.CloseMessageBox());
                // Collapsed first: under Mono, the job's collapse of an expanded node waits forever for an X event while the progress
                // window's own thread reads the events (README).
                host.OnUi(() => { catalog.Collapse(); return 0; });
                host.Post(() => { ((TextBox)Field(frm, "txtDrawingType")).Text = "改了轴网"; ((Button)Field(frm, "btnOk")).PerformClick(); });
                Assert.Equal("升版已完成！", host.CloseMessageBox());
                JObject row = Row(id);
                Assert.Equal(new[] { "U-" + tag + "-作废.dwg", "2", "改了轴网" }, new[] { "FileName", "draw_type", "draw_remark" }.Select(c => (string)row[c]));
                Assert.Contains(Rows(), f => (string)f["FileName"] == "U-" + tag + "-升版1.dwg");
            }
            finally
            {
                Unqueue("升版");
                Finish();
            }
        }

        /// <summary>打印 (DrawingsPrintDialog) on a drawing: the question answered OK, the drawing is opened and the print window shows; its
        /// frames are title blocks, read under hidden column names (README), so it finds no layout to print and says so.</summary>
        [Fact]
        public void DrawingsPrintDialogOpensThePrintWindowAndAsksForALayout()
        {
            string tag = Start();
            try
            {
                string local;
                TreeNode node = LocalDrawing("P-" + tag, out local);
                Form msg = Open("打印", "DrawingsPrintDialog", node, f => f.GetType().Name == "FrmPrintMsg");
                host.Post(() => ((Button)Field(msg, "btnOK")).PerformClick());
                Form frm = Await("the print window", f => f.GetType().Name == "FrmPrint");
                Assert.True(host.OnUi(() => CadApplication.DocumentManager.Cast<Document>().Any(d => d.Name == local)));
                Assert.Contains("DWG To PDF.pc3", host.OnUi(() => ((ComboBox)Field(frm, "comboBoxDeviceName")).Items.Cast<object>().Select(o => o.ToString()).ToArray()));
                // A device picked (the window enabled: under Mono it can stay disabled) fills the paper box with the device's sizes.
                ComboBox device = (ComboBox)Field(frm, "comboBoxDeviceName"), media = (ComboBox)Field(frm, "comboBoxMedia");
                host.OnUi(() => { frm.Enabled = true; return device.SelectedItem = "DWG To PDF.pc3"; });
                string[] sizes = host.OnUi(() => media.Items.Cast<object>().Select(o => o.ToString()).ToArray());
                Assert.Contains("ISO full bleed A4 (297.00 x 210.00 MM)", sizes);
                Assert.DoesNotContain("Letter", sizes);
                Click(frm, "btOk_Click");
                Assert.Equal("请选择布局!", host.CloseMessageBox());
            }
            finally
            {
                Finish();
            }
        }

        /// <summary>批量打印 (BatchDwgPrint) and 批量归档 (BatchDwgToArc) on a drawing, in a tree with its check area. Print: the printer box
        /// lists the host's plot devices; OK without a printer asks for one; with a printer, its paper and a style, OK keeps them as the next
        /// defaults, downloads and opens the drawing, finds no frame (README) and closes, plotting nothing. Archive (the seed's archive flow
        /// ticked): OK without a ticked drawing asks for one; with it, the drawing is uploaded, the flow's data entity made, the drawing (its
        /// upload) handed to it, and the job stops at the flow service (README).</summary>
        [Fact]
        public void BatchDwgPrintAndToArcRunToTheFramesAndTheFlowService()
        {
            string tag = Start();
            Type setting = PlugIn("BIMSetting");
            try
            {
                int id = AddFile(2, "B-" + tag + ".dwg", Drawing("B"));
                Catalogs(6);
                TreeNode catalog = WithFiles(Catalogs(1, 2));
                TreeNode node = host.OnUi(() => catalog.Nodes.Cast<TreeNode>().First(n => n.Text == "B-" + tag + ".dwg"));
                string local = host.OnUi(() => BIMDesignPanel.Instance.GetFilePath(node));
                Form frm = Open("批量打印", "BatchDwgPrint", node, f => f.GetType().Name == "FrmBatchDwgPrint");
                Func<string, ComboBox> box = n => (ComboBox)Field(frm, n);
                Assert.Equal(new[] { "None", "DWG To PDF.pc3", "PublishToWeb PNG.pc3", "Text Plotter.pc3" }, host.OnUi(() => box("cboPrinter").Items.Cast<string>().ToArray()));
                Click(frm, "btnOK_Click");
                Assert.Equal("请选择打印机！", host.CloseMessageBox());
                host.OnUi(() => box("cboPrinter").Text = "DWG To PDF.pc3");
                host.OnUi(() => box("cboPrintStyle").Text = "monochrome.ctb");
                Assert.Equal("ISO full bleed A4 (297.00 x 210.00 MM)|ISO_full_bleed_A4_(297.00_x_210.00_MM)", host.OnUi(() => box("cboPaperSize").Text));
                Click(frm, "btnOK_Click");
                HostFixture.WaitFor(() => !host.OnUi(() => frm.Visible), "the batch window closed");
                Close(frm);
                Assert.Equal("DWG To PDF.pc3", host.OnUi(() => setting.GetMethod("GetSetting", new[] { typeof(string), typeof(string) }).Invoke(null, new object[] { "Print", "DefaultPrinter" })));
                Assert.True(File.Exists(local));
                Assert.False(host.OnUi(() => CadApplication.DocumentManager.Cast<Document>().Any(d => d.Name == local)));
                Assert.Equal("", (string)Row(id)["PlotAffixID"]);

                frm = Open("批量归档", "BatchDwgToArc", node, f => f.GetType().Name == "FrmBatchDwgPrint");
                Action<bool> tick = on => host.OnUi(() => Flatten(((TreeView)Field(frm, "dgvDwgs")).Nodes).All(n => (n.Checked = on) == on));
                tick(false);
                Click(frm, "btnOK_Click");
                Assert.Equal("请选择图纸！", host.CloseMessageBox());
                tick(true);
                Exception stop = null;
                host.Post(() => { try { frm.GetType().GetMethod("btnOK_Click", Any).Invoke(frm, new object[] { null, EventArgs.Empty }); } catch (TargetInvocationException e) { stop = e.InnerException; } });
                HostFixture.WaitFor(() => stop != null, "the flow service");
                Assert.Contains("不支持的方法", stop.Message);
                Close(frm);
                Func<string, IEnumerable<JObject>> table = t => ((JArray)JObject.Parse(File.ReadAllText(Path.Combine(host.Server.DataDir, t + ".json")))["rows"]).Cast<JObject>();
                JObject handed = table("wfprocessfiles").Single(r => (int)r["LinkFileID"] == id);
                Assert.Equal(new[] { "B-" + tag + ".dwg", "设计工作区/建筑/B-" + tag + ".dwg", (string)Row(id)["AffixID"] }, new[] { "FileName", "destpath", "AffixID" }.Select(c => ((string)handed[c]).Replace('\\', '/')));
                Assert.Contains(table("wfdata"), r => (string)r["dataid"] == (string)handed["DATA_ID"]);
            }
            finally
            {
                // The window's choices kept as the next defaults (BIMSetting names Print, ShowView) are dropped.
                host.OnUi(() =>
                {
                    var kept = (System.Data.DataTable)setting.GetField("dt", Any).GetValue(null);
                    foreach (System.Data.DataRow r in kept.Select("name='Print' OR name='ShowView'")) r.Delete();
                    kept.AcceptChanges();
                    return setting.GetMethod("SaveSettings", Any).Invoke(null, null);
                });
                Finish();
            }
        }

        /// <summary>签名流程 (CreateSignFileFlow): on the host's new drawing, never saved, the print workflow's settings are read and the
        /// drawing is refused as no file.</summary>
        [Fact]
        public void CreateSignFileFlowRefusesAnUnsavedDrawing()
        {
            Start();
            try
            {
                TreeNode catalog = Catalogs(1, 2);
                host.Post(() => Execute("签名流程", "CreateSignFileFlow", catalog));
                Assert.StartsWith("指定的文件不存在!", host.CloseMessageBox());
            }
            finally
            {
                Finish();
            }
        }

        /// <summary>A drawing of 建筑 on the server, its node in the tree and its local copy.</summary>
        private TreeNode LocalDrawing(string name, out string local)
        {
            AddFile(2, name + ".dwg", Drawing(name.Substring(0, 1)));
            TreeNode catalog = WithFiles(Catalogs(1, 2));
            TreeNode node = host.OnUi(() => catalog.Nodes.Cast<TreeNode>().First(n => n.Text == name + ".dwg"));
            local = host.OnUi(() => BIMDesignPanel.Instance.GetFilePath(node));
            Directory.CreateDirectory(Path.GetDirectoryName(local));
            File.WriteAllBytes(local, Drawing(name.Substring(0, 1)));
            return node;
        }

        /// <summary>签名流程 (CreateSignFileFlow) on a saved project drawing open in the host: the print workflow's settings are read, the
        /// drawing opened and printed through the print window.</summary>
        [Fact]
        public void CreateSignFileFlowPrintsTheOpenDrawing()
        {
            string tag = Start();
            try
            {
                string local;
                TreeNode node = LocalDrawing("F-" + tag, out local);
                host.OnUi(() => PlugIn("CADExt.CadUtility").GetMethod("OpenDocument", new[] { typeof(string) }).Invoke(null, new object[] { local }));
                Form msg = Open("签名流程", "CreateSignFileFlow", node, f => f.GetType().Name == "FrmPrintMsg");
                host.Post(() => ((Button)Field(msg, "btnOK")).PerformClick());
                Form frm = Await("the print window", f => f.GetType().Name == "FrmPrint");
                Assert.Equal("签名流程", host.OnUi(() => frm.Text));
                var flow = (System.Data.DataSet)((System.Collections.Hashtable)Field(frm, "printParams"))["DataReaderType"];
                Assert.True(flow.Tables[0].Columns.Contains("workflowguid"));
                Click(frm, "btOk_Click");
                Assert.Equal("请选择布局!", host.CloseMessageBox());
            }
            finally
            {
                Finish();
            }
        }

        /// <summary>匹配打印文件 (MatchPlotFiles) on a catalog: the folder picker's plot files are listed beside the catalog's drawings;
        /// Finish without a pair asks for one; same-name matching pairs the PDF with its drawing; Finish, confirmed, uploads the PDF and
        /// records it on the server with the spec and the drawing's path, linked to the drawing (no workflow in the seed's settings).
        /// Under the menu whose flow setting creates the match-plot flow, Finish asks for the SOP entry, makes the flow's data entity
        /// with the entry and the catalog's work-item path, records the PDF under it and stops at the flow service (README).</summary>
        [Fact]
        public void MatchPlotFilesPairsThePlotFileWithItsDrawing()
        {
            string tag = Start();
            FieldInfo navRow = PlugIn("CADExt.CadApp").GetField("s_CurrentNavRow", Any);
            try
            {
                int id = AddFile(4, "JZ-" + tag + ".dwg", Drawing("JZ"));
                TreeNode catalog = WithFiles(Catalogs(1, 2, 4));
                string folder = Directory.CreateDirectory(Path.Combine(prjDir, "plot")).FullName;
                File.WriteAllText(Path.Combine(folder, "JZ-" + tag + ".pdf"), "%PDF");
                File.WriteAllText(Path.Combine(folder, "Q-" + tag + ".plt"), "PLT");
                Func<Form> open = () =>
                {
                    host.Post(() => Execute("匹配打印文件", "MatchPlotFiles", catalog));
                    Form picker = HostFixture.WaitFor(() => HostFixture.OpenForm(f => f.Text == "Browse For Folder" && f.Visible), "the folder picker");
                    host.OnUi(() =>
                    {
                        object dialog = picker.GetType().GetField("owner", Any).GetValue(picker);
                        typeof(FolderBrowserDialog).GetField("selectedPath", Any).SetValue(dialog, folder);
                        return picker.DialogResult = DialogResult.OK;
                    });
                    return Await("the match window", f => f.GetType().Name == "FrmMatchPlotFiles" && f.Visible);
                };
                Action<Form> finish = frm =>
                {
                    Click(frm, "SameFileNameMatch");
                    Assert.Equal("匹配数量：1！", host.CloseMessageBox());
                    Click(frm, "btnFinish_Click");
                    Form q = HostFixture.WaitFor(() => HostFixture.OpenForm(f => f.GetType().Name == "MessageBoxForm"), "the question");
                    host.OnUi(() =>
                    {
                        Assert.Equal("政务上传确定如此目录关联关系吗？", Field(q, "msgbox_text"));
                        q.Controls.OfType<Button>().First(b => b.Text.Contains("Yes")).PerformClick();
                        return 0;
                    });
                };
                Form match = open();
                Func<string, string[]> files = t => host.OnUi(() => Flatten(((TreeView)Field(match, t)).Nodes).Where(n => n.Nodes.Count == 0).Select(n => n.Text).OrderBy(n => n).ToArray());
                Assert.Equal(new[] { "JZ-" + tag + ".pdf", "Q-" + tag + ".plt" }, files("treeView1"));
                Assert.Equal(new[] { "JZ-" + tag + ".dwg" }, files("treeView3"));
                Click(match, "btnFinish_Click");
                Assert.Equal("请添加出图文件关联关系！", host.CloseMessageBox());
                finish(match);
                HostFixture.WaitFor(() => HostFixture.OpenForm(f => f.GetType().Name == "MessageBoxForm") != null || host.OnUi(() => !match.Visible), "the match window closed");
                Assert.Null(HostFixture.OpenForm(f => f.GetType().Name == "MessageBoxForm") == null ? null : host.CloseMessageBox());
                Func<string, IEnumerable<JObject>> table = t => ((JArray)JObject.Parse(File.ReadAllText(Path.Combine(host.Server.DataDir, t + ".json")))["rows"]).Cast<JObject>();
                JObject m = table("matchplotfiles").Single(r => (int)r["matchLinkFileId"] == id);
                Assert.Equal(new[] { "JZ-" + tag + ".pdf", "WGYL/设计工作区/建筑/平面图", "" }, new[] { "matchFileName", "matchFilePath", "dataEntity" }.Select(c => ((string)m[c]).Replace('\\', '/')));
                // The PDF's bytes go up through the background upload queue.
                host.OnUi(() => { Queue.GetMethod("StartQueue").Invoke(null, null); return 0; });
                string stored = Path.Combine(host.Server.DataDir, "files", (string)m["matchAffixid"]);
                HostFixture.WaitFor(() => File.Exists(stored), "the queued upload");
                Assert.Equal("%PDF", File.ReadAllText(stored));

                // The CAD menu's row (CadApp.ExecuteMenuCommand sets it): the seed's menu wf-matchplot creates the flow, its box ticked.
                var menus = new System.Data.DataTable();
                menus.Columns.Add("CommandID");
                menus.Rows.Add("wf-matchplot");
                navRow.SetValue(null, menus.Rows[0]);
                match = open();
                finish(match);
                Form sop = Await("the SOP window", f => f.GetType().Name == "FrmSelectSop");
                host.Post(() =>
                {
                    ((EZSopGridView)((Control)Field(sop, "pnl_content")).Controls[0]).SOPGridCtr.DataSource.Tables[0].Rows[0]["checkcolumn"] = "true";
                    ((Button)Field(sop, "btn_ok")).PerformClick();
                });
                Assert.Contains("不支持的方法", host.CloseMessageBox());
                JObject entity = table("matchplotdata").Last();
                Assert.Equal(new[] { "sop-101-1", "4", "示例项目/建筑专业设计" }, new[] { "sopvalues", "catalogid", "gantt_path" }.Select(c => ((string)entity[c]).Replace('\\', '/')));
                Assert.Equal("JZ-" + tag + ".pdf", (string)table("matchplotfiles").Single(r => (string)r["dataEntity"] == (string)entity["dataid"])["matchFileName"]);
            }
            finally
            {
                navRow.SetValue(null, null);
                Unqueue("匹配打印文件");
                Finish();
            }
        }

        /// <summary>出图状态 (UpdatePlotStatus) on a drawing: the drawing is opened in the host and its stored statuses read; its title
        /// blocks are not listed (hidden column names, README), so OK says none is selected.</summary>
        [Fact]
        public void UpdatePlotStatusOpensTheDrawingAndAsksForATitleBlock()
        {
            string tag = Start();
            try
            {
                AddFile(2, "S-" + tag + ".dwg", Drawing("S"));
                TreeNode catalog = WithFiles(Catalogs(1, 2));
                TreeNode node = host.OnUi(() => catalog.Nodes.Cast<TreeNode>().First(n => n.Text == "S-" + tag + ".dwg"));
                string local = host.OnUi(() => BIMDesignPanel.Instance.GetFilePath(node));
                Directory.CreateDirectory(Path.GetDirectoryName(local));
                File.WriteAllBytes(local, Drawing("S"));
                Form frm = Open("出图状态", "UpdatePlotStatus", node, f => f.GetType().Name == "FrmUpdatePlotStatus");
                HostFixture.WaitFor(() => host.OnUi(() => CadApplication.DocumentManager.Cast<Document>().Any(d => d.Name == local)
                    && ((DataGridView)Field(frm, "dgvPlotStatus")).DataSource != null), "the drawing open in the host and its list");
                Click(frm, "btnOK_Click");
                Assert.Equal("没有选中的图框！", host.CloseMessageBox());
                // A title block set to be removed is crossed out; set back, the next run (empty delete list) takes the cross off (CadUtility.CheckAndSetPlotStatus).
                long frame = host.OnUi(() =>
                {
                    Database db = CadApplication.DocumentManager.Cast<Document>().First(d => d.Name == local).Database;
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        var def = new BlockTableRecord { Name = "TK-" + tag };
                        ObjectId id = ((BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForWrite)).Add(def);
                        def.AppendEntity(new Line(new Point3d(0, 0, 0), new Point3d(420, 297, 0)));
                        var br = new BlockReference(new Point3d(0, 0, 0), id);
                        ((BlockTableRecord)tr.GetObject(((BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead))[BlockTableRecord.ModelSpace], OpenMode.ForWrite)).AppendEntity(br);
                        tr.Commit();
                        return br.Handle.Value;
                    }
                });
                MethodInfo plot = PlugIn("CADExt.CadUtility").GetMethod("CheckAndSetPlotStatus");
                Func<List<long>, bool> run = delete => host.OnUi(() => (bool)plot.Invoke(null, new object[] { local, new List<long>(), delete, false }));
                Func<int> crosses = () => host.OnUi(() =>
                {
                    Database db = CadApplication.DocumentManager.Cast<Document>().First(d => d.Name == local).Database;
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                        return ((BlockTableRecord)tr.GetObject(((BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead))[BlockTableRecord.ModelSpace], OpenMode.ForRead)).Cast<ObjectId>()
                            .Select(id => (Entity)tr.GetObject(id, OpenMode.ForRead)).Count(e => !e.IsErased && e.Layer == "_Col_PLOT_REMOVE");
                });
                Assert.True(run(new List<long> { frame }));
                Assert.Equal(2, crosses());
                Assert.True(run(new List<long>()));
                Assert.Equal(0, crosses());
            }
            finally
            {
                Finish();
            }
        }

        /// <summary>Signs in, in the seed's project; returns a tag for unique names.</summary>
        private string Start()
        {
            forms = Application.OpenForms.Cast<Form>().ToList();
            drawings = host.OnUi(() => CadApplication.DocumentManager.Cast<Document>().ToList());
            host.SignIn();
            PlugIn("WebService").GetProperty("s_Proj_id", Any).SetValue(null, Palette.Project);
            token = host.Server.Login();
            // The local folder chosen as FrmInitPrj sets it, outside the temp folders (files there are not uploaded).
            prjDir = ServerFixture.ProjectFolder("FenraDex-Print-");
            PlugIn("BIMConfig").GetMethod("SetFenraDexInitPath", Any).Invoke(null, new object[] { prjDir });
            return Guid.NewGuid().ToString("N").Substring(0, 6);
        }

        /// <summary>Closes the job's window; a closed window that closed itself stays among the open forms under Mono until disposed (the next test looks for its own).</summary>
        private void Close(Form frm)
        {
            host.OnUi(() => { frm.Close(); frm.Dispose(); return 0; });
            Assert.Null(HostFixture.OpenForm(f => f == frm));
        }

        /// <summary>Removes the job's rows (by the queue's group name) from the upload queue's list.</summary>
        private void Unqueue(string job)
        {
            host.OnUi(() =>
            {
                var queued = (System.Data.DataTable)Queue.GetMethod("GetFileSet", Type.EmptyTypes).Invoke(null, null);
                foreach (System.Data.DataRow r in queued.Select("groupname LIKE '%" + job + "'")) r.Delete();
                queued.AcceptChanges();
                Queue.GetMethod("SaveFileSet", Type.EmptyTypes).Invoke(null, null);
                return 0;
            });
        }

        /// <summary>Closes what the job left open: its message boxes and windows, newest first (each on its own thread), then the drawings
        /// it opened, unsaved, and the palette.</summary>
        private void Finish()
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().Reverse().Except(forms).ToList())
            {
                try { f.Invoke((Action)(() => { f.Close(); f.Dispose(); })); } catch (Exception) { }
            }
            host.OnUi(() =>
            {
                foreach (Document d in CadApplication.DocumentManager.Cast<Document>().Except(drawings).ToList())
                    typeof(DocumentCollection).GetMethod("Close", Any).Invoke(CadApplication.DocumentManager, new object[] { d, false, null });
                // Under Mono the progress windows' own threads can leave the host's window disabled (the next test's windows then
                // stay disabled).
                host.MainForm.Enabled = true;
                BIMProjectPanel.Close();
                palette?.Dispose();
                tree = null;
                return 0;
            });
            Type config = PlugIn("BIMConfig");
            ((Microsoft.Win32.RegistryKey)config.GetMethod("GetFenraDexRegistryKey", Any).Invoke(null, new object[] { true })).DeleteValue("initpath", false);
            config.GetField("s_initPath", Any).SetValue(null, null);
            if (Directory.Exists(prjDir)) Directory.Delete(prjDir, true);
        }

        /// <summary>The palette in the seed's project (opened at the first call), with the catalogs of the ids made as the design tree makes
        /// them, the first a root, each under the one before; returns the last.</summary>
        private TreeNode Catalogs(params int[] ids)
        {
            return host.OnUi(() =>
            {
                if (tree == null)
                {
                    tree = Palette.Tree(Palette.OpenInProject(out palette));
                }
                TreeNode parent = null;
                foreach (int id in ids)
                {
                    TreeNode node = Palette.CatalogNode(BIMProjectPanel.Instance, id);
                    (parent == null ? tree.Nodes : parent.Nodes).Add(node);
                    parent = node;
                }
                tree.SelectedNode = parent;
                return parent;
            });
        }

        /// <summary>The catalog's files loaded under its node, as the tree's expand loads them.</summary>
        private TreeNode WithFiles(TreeNode catalog)
        {
            return host.OnUi(() =>
            {
                typeof(BIMDesignPanel).GetMethods(Any).First(m => m.Name == "CreateChildCatalogTreeView" && m.GetParameters().Length == 5)
                    .Invoke(BIMDesignPanel.Instance, new object[] { catalog, EventArgs.Empty, false, true, false });
                return catalog;
            });
        }

        /// <summary>A drawing, in the host's file format, holding one text.</summary>
        private byte[] Drawing(string text)
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".dwg");
            host.OnUi(() =>
            {
                using (var db = new Database(true, true))
                {
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        var model = (BlockTableRecord)tr.GetObject(((BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead))[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                        var t = new DBText { TextString = text, Position = new Point3d(0, 0, 0) };
                        model.AppendEntity(t);
                        tr.AddNewlyCreatedDBObject(t, true);
                        tr.Commit();
                    }
                    db.SaveAs(file, DwgVersion.Current);
                }
                return 0;
            });
            byte[] bytes = File.ReadAllBytes(file);
            File.Delete(file);
            return bytes;
        }

        /// <summary>The server's stored file rows (its table in the data folder).</summary>
        private IEnumerable<JObject> Rows()
        {
            return ((JArray)JObject.Parse(File.ReadAllText(Path.Combine(host.Server.DataDir, "files.json")))["rows"]).Cast<JObject>();
        }

        private JObject Row(int id)
        {
            return Rows().First(f => (int)f["ID"] == id);
        }

        private static void Execute(string caption, string tag, TreeNode node)
        {
            PlugIn("ProjectMenu").GetMethods(Any).First(m => m.Name == "ExecuteCmd" && m.GetParameters().Length == 5)
                .Invoke(null, new object[] { new ToolStripMenuItem(caption), tag, tag, node, null });
        }

        /// <summary>The texts of a drawing file, as the host reads it.</summary>
        private string[] Texts(string file)
        {
            return host.OnUi(() =>
            {
                using (var db = new Database(false, true))
                {
                    db.ReadDwgFile(file, FileShare.ReadWrite, true, null);
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        var model = (BlockTableRecord)tr.GetObject(((BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead))[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                        return model.Cast<ObjectId>().Select(i => tr.GetObject(i, OpenMode.ForRead)).OfType<DBText>().Select(t => t.TextString).ToArray();
                    }
                }
            });
        }

        /// <summary>Runs the job as the tree's menu runs it and returns its window (a message box instead fails).</summary>
        private Form Open(string caption, string tag, TreeNode node, Func<Form, bool> match)
        {
            host.Post(() => Execute(caption, tag, node));
            return Await("the " + caption + " window", match);
        }

        /// <summary>The window once it shows (a message box instead fails).</summary>
        private Form Await(string what, Func<Form, bool> match)
        {
            Func<Form> box = () => HostFixture.OpenForm(f => f.GetType().Name == "MessageBoxForm");
            Form frm = HostFixture.WaitFor(() => box() ?? HostFixture.OpenForm(f => match(f) && f.Visible), what);
            Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
            return frm;
        }

        /// <summary>Puts a file with its content in a catalog on the server, as the plug-in's uploads do; returns its id.</summary>
        private int AddFile(int catalog, string name, byte[] content)
        {
            string affixid = Guid.NewGuid().ToString();
            using (var client = new WebClient())
            {
                client.Headers["m"] = "UploadFile";
                client.Headers["affixid"] = affixid;
                client.Headers["SrcFileName"] = name;
                client.Headers["BIMToken"] = token;
                Assert.Contains("\"Result\":true", Encoding.UTF8.GetString(client.UploadData(host.Server.BaseUrl + "/FileService.asmx", content)));
            }
            return (int)Call("FileService.asmx", "EnterpriseServices.AddFile2", new JObject { ["@CatalogID"] = catalog, ["@FileName"] = name, ["@ThumbAffixID"] = affixid });
        }

        /// <summary>A form post with the `datatable` row, as ParameterBuilder sends it; returns results.</summary>
        private JToken Call(string service, string m, JObject row)
        {
            JObject reply = JObject.Parse(host.Server.Post(service, new NameValueCollection { { "m", m }, { "datatable", new JArray(row).ToString() }, { "BIMToken", token } }));
            Assert.True((bool)reply["ok"], m + ": " + reply["message"]);
            return reply["results"];
        }

        private static IEnumerable<TreeNode> Flatten(TreeNodeCollection nodes)
        {
            return nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Flatten(n.Nodes)));
        }

        private static Type Queue { get { return PlugIn("Forms.FrmUploadQueue"); } }

        /// <summary>Runs a button's click handler: under Mono a window can stay disabled after the progress windows' own threads end.</summary>
        private void Click(Form frm, string handler)
        {
            host.Post(() => frm.GetType().GetMethod(handler, Any).Invoke(frm, new object[] { null, EventArgs.Empty }));
        }

        private static object Field(object o, string name)
        {
            return o.GetType().GetField(name, Any).GetValue(o);
        }

        private static Type PlugIn(string name)
        {
            return typeof(BIMDesignPanel).Assembly.GetType("SYNEVAN.FenraDex." + name, true);
        }
    }
}
