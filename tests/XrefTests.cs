extern alias plugin;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Data;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Newtonsoft.Json.Linq;
using Xunit;
using CadApplication = Autodesk.AutoCAD.ApplicationServices.Application;
using BIMDesignPanel = plugin::SYNEVAN.FenraDex.Forms.BIMDesignPanel;
using BIMProjectPanel = plugin::SYNEVAN.FenraDex.Forms.BIMProjectPanel;
using PrjInitInfo = plugin::SYNEVAN.FenraDex.PrjInitInfo;
using FrmInsertExternalRef = plugin::SYNEVAN.FenraDex.Forms.FrmInsertExternalRef;
using BIMHelper = plugin::SYNEVAN.FenraDex.BIMHelper;

namespace FenraDex.Tests
{
    /// <summary>
    /// Xref jobs: run as their menu rows run them, on a drawing that CheckInTests' set-up puts on the server and
    /// in the tree, and a reference drawing on the server in 设计参考区.
    /// </summary>
    [Collection("host")]
    public class XrefTests
    {
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
        private readonly HostFixture host;
        private readonly CheckInTests ci;
        private readonly Func<Form> box = () => HostFixture.OpenForm(f => f.GetType().Name == "MessageBoxForm");
        private string refName;
        private int refID;
        private TreeNode refNode;

        public XrefTests(HostFixture host)
        {
            this.host = host;
            ci = new CheckInTests(host);
        }

        [Fact]
        public void AReferenceDrawingPickedInTheInsertWindowIsDownloadedAndAttached()
        {
            SetUp();
            try
            {
                string local = host.OnUi(() => ci.projects.DesignPanel.GetFilePath(ci.node));
                ci.Run("插入外部参照(&R)", "InsertExternalRef", ci.node);
                var frm = (FrmInsertExternalRef)HostFixture.WaitFor(() => box() ?? HostFixture.OpenForm(f => f is FrmInsertExternalRef), "the insert window");
                Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
                Assert.Equal(local, host.OnUi(() => CadApplication.DocumentManager.MdiActiveDocument?.Name));
                TreeView files = host.OnUi(() => (TreeView)typeof(FrmInsertExternalRef).GetField("treeViewFile", Any).GetValue(frm));
                Button ok = host.OnUi(() => (Button)typeof(FrmInsertExternalRef).GetField("btnOK", Any).GetValue(frm));
                // Nothing picked: refused; the reference drawing picked: downloaded and attached.
                host.Post(() => { files.SelectedNode = null; ok.PerformClick(); });
                Assert.Equal("请选择要挂接的图纸！", host.CloseMessageBox());
                host.Post(() => { files.SelectedNode = Find(files.Nodes, refName); ok.PerformClick(); });
                HostFixture.WaitFor(() => box() != null || host.OnUi(() => frm.IsDisposed), "the insert");
                Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
                Assert.Contains(Path.GetFileNameWithoutExtension(refName) + "|" + refName, Xrefs());
                string refLocal = host.OnUi(() => ci.projects.DesignPanel.GetFilePath(refNode));
                HostFixture.WaitFor(() => File.Exists(refLocal), "the reference drawing downloaded");
                Assert.Contains("XREF", ci.Texts(refLocal));
            }
            finally
            {
                host.OnUi(() => { HostFixture.OpenForm(f => f is FrmInsertExternalRef)?.Close(); CloseDocuments(); return 0; });
                ci.TearDown();
            }
        }

        [Fact]
        public void AReferenceDrawingDraggedFromTheTreeIsAttachedToTheOpenDrawing()
        {
            SetUp();
            try
            {
                // 插入当前参照 with no drawing open: refused.
                ci.Run("插入当前参照", "InsertCurrentRef", refNode);
                Assert.Equal("没有当期打开的图纸，不允许插入档!", host.CloseMessageBox());
                // The locked drawing open; the reference drawing dragged from the tree, placed at 10,20.
                ci.LockAndOpen(box);
                host.Post(() => typeof(TreeView).GetMethod("OnItemDrag", Any).Invoke(ci.tree, new object[] { new ItemDragEventArgs(MouseButtons.Left, refNode) }));
                var frm = (FrmInsertExternalRef)HostFixture.WaitFor(() => box() ?? HostFixture.OpenForm(f => f is FrmInsertExternalRef), "the insert window");
                Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
                host.Post(() =>
                {
                    ((NumericUpDown)typeof(FrmInsertExternalRef).GetField("numX", Any).GetValue(frm)).Value = 10;
                    ((NumericUpDown)typeof(FrmInsertExternalRef).GetField("numY", Any).GetValue(frm)).Value = 20;
                    ((Button)typeof(FrmInsertExternalRef).GetField("btnOK", Any).GetValue(frm)).PerformClick();
                });
                HostFixture.WaitFor(() => box() != null || host.OnUi(() => frm.IsDisposed), "the insert");
                Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
                Assert.Contains(Path.GetFileNameWithoutExtension(refName) + "|" + refName, Xrefs());
                Assert.Equal("10,20", host.OnUi(() =>
                {
                    Database db = CadApplication.DocumentManager.MdiActiveDocument.Database;
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        var model = (BlockTableRecord)tr.GetObject(((BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead))[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                        var r = model.Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<BlockReference>().Single();
                        return r.Position.X + "," + r.Position.Y;
                    }
                }));
            }
            finally
            {
                host.OnUi(() => { HostFixture.OpenForm(f => f is FrmInsertExternalRef)?.Close(); CloseDocuments(); return 0; });
                ci.TearDown();
            }
        }

        [Fact]
        public void TheXrefEditorUnloadsReloadsReplacesAndDetachesTheXref()
        {
            SetUp();
            try
            {
                // 编辑参照 on a drawing without xrefs: refused.
                string local = ci.LockAndOpen(box);
                ci.Run("编辑参照", "EditFileXrefs", ci.node);
                Assert.Equal("该文件没有参照关系！", host.CloseMessageBox());

                // A drawing beside it attached as an xref of the open drawing.
                string xref = Path.Combine(Path.GetDirectoryName(local), "XR-" + ci.name);
                host.OnUi(() =>
                {
                    using (var db = new Database(true, true))
                    {
                        CheckInTests.AddText(db, "XREF");
                        // A layer besides 0, which the layer lists leave out.
                        using (Transaction tr = db.TransactionManager.StartTransaction()) { ((LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForWrite)).Add(new LayerTableRecord { Name = "WALL" }); tr.Commit(); }
                        db.SaveAs(xref, DwgVersion.Current);
                    }
                    Document doc = CadApplication.DocumentManager.MdiActiveDocument;
                    using (doc.LockDocument())
                    using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
                    {
                        // Placed at 10,20 in model space, as an insert places it.
                        ObjectId id = doc.Database.AttachXref(xref, "XR");
                        ((BlockTableRecord)tr.GetObject(((BlockTable)tr.GetObject(doc.Database.BlockTableId, OpenMode.ForRead))[BlockTableRecord.ModelSpace], OpenMode.ForWrite))
                            .AppendEntity(new BlockReference(new Autodesk.AutoCAD.Geometry.Point3d(10, 20, 0), id));
                        tr.Commit();
                    }
                    return 0;
                });
                ci.Run("编辑参照", "EditFileXrefs", ci.node);
                Form frm = HostFixture.WaitFor(() => box() ?? HostFixture.OpenForm(f => f.GetType().Name == "FrmEditFileXrefs"), "the xref editor");
                Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
                Assert.Equal("XR-" + Path.GetFileNameWithoutExtension(ci.name), host.OnUi(() => ((TreeView)frm.GetType().GetField("treeView1", Any).GetValue(frm)).Nodes[0].Text));
                // 按图层设置颜色 reads the selected reference's own layers, tagged by name, and closes the editor; it is opened again.
                host.Post(((Button)frm.GetType().GetField("btnSetLayerColorByLayer", Any).GetValue(frm)).PerformClick);
                Assert.Equal("修改颜色完成", host.CloseMessageBox());
                Form first = frm;
                ci.Run("编辑参照", "EditFileXrefs", ci.node);
                frm = HostFixture.WaitFor(() => box() ?? HostFixture.OpenForm(f => f.GetType().Name == "FrmEditFileXrefs" && f != first), "the xref editor");
                foreach (var step in new[] { new[] { "btnUnloadFile", "卸载", "XR|Unloaded" }, new[] { "btnReloadFile", "重载", "XR|Resolved" }, new[] { "btnEditPath", null, Path.GetFileNameWithoutExtension(refName) + "|Resolved" }, new[] { "btnDetachFile", "拆离", null } })
                {
                    host.Post(((Button)frm.GetType().GetField(step[0], Any).GetValue(frm)).PerformClick);
                    if (step[1] == null)
                    {
                        // 替换: the pick window lists the reference area's drawings and refuses no choice; the picked drawing replaces XR.
                        Form pick = HostFixture.WaitFor(() => box() ?? HostFixture.OpenForm(f => f.GetType().Name == "FrmSelectXrefs"), "the pick window");
                        Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
                        Func<string, object> field = n => host.OnUi(() => pick.GetType().GetField(n, Any).GetValue(pick));
                        host.Post(((Button)field("btnOK")).PerformClick);
                        Assert.Equal("请选择文件.", host.CloseMessageBox());
                        host.OnUi(() => ((RadioButton)field("btn_xref")).Checked = true);
                        TreeView files = (TreeView)field("tvFiles");
                        Assert.Equal("设计参考区", host.OnUi(() => Find(files.Nodes, refName)?.Parent.Text));
                        host.Post(() => { files.SelectedNode = Find(files.Nodes, refName); ((Button)field("btnOK")).PerformClick(); });
                        Assert.Equal("替换完成", host.CloseMessageBox());
                        // XR's placement now refers to the picked drawing, by its path relative to the drawing, as an overlay.
                        Assert.Equal(new[] { "../设计参考区/" + refName + "|True|10,20" }, Placed());
                    }
                    else Assert.Equal(step[1] + "完成", host.CloseMessageBox());
                    Assert.Equal(step[2] == null ? new string[0] : new[] { step[2] }, XrefStates());
                }
                // The last reference detached, the tree is empty and its buttons are off (they act on the selected node).
                Assert.Equal(new[] { 0, 0, 0, 0, 0 }, host.OnUi(() => new[] { "treeView1", "btnUnloadFile", "btnReloadFile", "btnEditPath", "btnDetachFile" }
                    .Select(n => frm.GetType().GetField(n, Any).GetValue(frm)).Select(c => c is TreeView t ? t.Nodes.Count : ((Button)c).Enabled ? 1 : 0).ToArray()));
            }
            finally
            {
                host.OnUi(() => { HostFixture.OpenForm(f => f.GetType().Name == "FrmSelectXrefs")?.Close(); HostFixture.OpenForm(f => f.GetType().Name == "FrmEditFileXrefs")?.Close(); CloseDocuments(); return 0; });
                ci.TearDown();
            }
        }

        [Fact]
        public void AReferencePathIsMadeRelativeToTheDrawingsFolderThroughTheProjectFolder()
        {
            // The drawing's folder lies beneath the project folder: the way up to it has no name after "../".
            Assert.Equal("../", BIMHelper.GetRelativePath(@"C:\P\A\x.dwg", @"C:\P"));
            Assert.Equal("../../C/d.dwg", BIMHelper.GetRelativePath(@"C:\P", @"C:\P\A\B\x.dwg", @"C:\P\C\d.dwg"));
            // Two sibling folders under the project folder.
            Assert.Equal("../C/d.dwg", BIMHelper.GetRelativePath(@"C:\P\A", @"C:\P\A\x.dwg", @"C:\P\C\d.dwg"));
        }

        [Fact]
        public void TheReferenceCheckListsTheOpenDrawingsMissingReference()
        {
            SetUp();
            try
            {
                // 检查参照 on a drawing without xrefs: none.
                ci.LockAndOpen(box);
                // The reference check that the plug-in runs 2 s after a project drawing opens (CadApp.Document_Created) passes, off.
                System.Threading.Thread.Sleep(2500);
                // The check is off until a batch job turns it on again (BIMHelper.mm: README); on as they turn it on.
                CheckInTests.PlugIn("BIMHelper").GetMethod("EnableCheckExtRefFiles").Invoke(null, new object[] { true });
                ci.Run("检查参照", "CheckExtRefFile", ci.node);
                Assert.Equal("无外部参照", host.CloseMessageBox());
                // The reference drawing (not downloaded) attached and recorded on the server as the drawing's xref.
                string refLocal = host.OnUi(() => ci.projects.DesignPanel.GetFilePath(refNode));
                host.OnUi(() => { Document doc = CadApplication.DocumentManager.MdiActiveDocument; using (doc.LockDocument()) doc.Database.AttachXref(refLocal, "XR"); return 0; });
                ci.Call("InsertXRefFiles", new JObject { ["fileid"] = ci.fileID, ["xreffiles"] = new JArray(new JObject { ["xreffileid"] = refID }).ToString() });
                ci.Run("检查参照", "CheckExtRefFile", ci.node);
                Assert.Equal(refName + "|1", Listed());
                // Here the command stops: it reads a column FILEID, or the list's handler CATALOG, that the check's table (the drawing's xref table) lacks.
                HostFixture.WaitFor(() => box() != null || host.Output.Contains("CATALOG is neither"), "the command's stop");
                if (box() != null) Assert.Equal("Cannot find column [FILEID].", host.CloseMessageBox());
                // Saved, closed and opened again from the tree: the plug-in checks the drawing's references by itself.
                host.Command("QSAVE");
                host.OnUi(() => { CloseReferenceLists(); CloseDocuments(); return 0; });
                host.Post(() => typeof(TreeView).GetMethod("OnNodeMouseDoubleClick", Any).Invoke(ci.tree, new object[] { new TreeNodeMouseClickEventArgs(ci.node, MouseButtons.Left, 2, 0, 0) }));
                Assert.Equal(refName + "|1", Listed());
            }
            finally
            {
                CheckInTests.PlugIn("BIMHelper").GetMethod("EnableCheckExtRefFiles").Invoke(null, new object[] { false });
                host.OnUi(() => { CloseReferenceLists(); CloseDocuments(); return 0; });
                ci.TearDown();
            }
        }

        [Fact]
        public void TheCollaborationUpdaterShowsAndDownloadsTheNewReferenceDrawing()
        {
            SetUp();
            try
            {
                // The drawing checked out to the user on the server, and its new xref link.
                ci.Call("UpdateFileInfo", new JObject { ["fileid"] = ci.fileID, ["LockUser"] = "10001" });
                ci.Call("InsertXRefFiles", new JObject { ["fileid"] = ci.fileID, ["xreffiles"] = new JArray(new JObject { ["xreffileid"] = refID }).ToString() });
                // 协同管理 stands among the design module's side buttons: the palette again with one (a row under it), in the project.
                host.OnUi(() =>
                {
                    BIMProjectPanel.Close();
                    ci.palette.Dispose();
                    ci.projects = Palette.Open(out ci.palette, t => { DataRow m = t.Rows.Add(); m["ModuleID"] = m["ModuleType"] = "myfiles"; m["ParentModuleID"] = m["PMID"] = "M01"; m["CaptionCN"] = "我的文件"; m["ModuleUIType"] = m["DataType"] = "list"; });
                    ((Control)typeof(BIMDesignPanel).GetField("PrjName", Any).GetValue(ci.projects.DesignPanel)).Text = "示例项目";
                    ci.projects.PrjInitInfo = new PrjInitInfo(Palette.Project) { PrjName = "示例项目", PrjCode = "P2026-001" };
                    return 0;
                });
                // The palette's check (ShowBimPanel) turns it red; its click shows the updater: the project, its two branches.
                Button btn = host.OnUi(() => Controls(ci.projects).OfType<Button>().First(b => b.Text == "协同管理"));
                host.OnUi(() => { ci.projects.CheckXrefButton(); return 0; });
                HostFixture.WaitFor(() => host.OnUi(() => btn.ForeColor == System.Drawing.Color.Red), "the red button");
                host.OnUi(() => typeof(Control).GetMethod("OnClick", Any).Invoke(btn, new object[] { EventArgs.Empty }));
                TreeView tv = host.OnUi(() => Controls(ci.projects).OfType<TreeView>().First(t => t.Name == "tvXrefFiles"));
                Assert.Equal("[P2026-001]示例项目:待处理参照更新,全部参照更新", host.OnUi(() => tv.Nodes[0].Text + ":" + string.Join(",", tv.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text))));
                // 全部参照更新 lists the reference drawing by its area, missing here; its users: the checked-out drawing.
                TreeNode all = host.OnUi(() => tv.Nodes[0].Nodes[1]);
                TreeNode xref = host.OnUi(() => { all.Expand(); all.Nodes[0].Expand(); return all.Nodes[0].Nodes.Cast<TreeNode>().FirstOrDefault(n => n.Text == refName); });
                Assert.True(xref != null, host.OnUi(() => string.Join(";", all.Nodes.Cast<TreeNode>().Select(n => n.Text + ":" + string.Join(",", n.Nodes.Cast<TreeNode>().Select(c => c.Text))))));
                Assert.Equal("设计参考区|" + refName + "|本地文件不存在", host.OnUi(() => all.Nodes[0].Text + "|" + xref.Text + "|" + xref.ToolTipText));
                Assert.Equal(new[] { "设计工作区\\" + ci.name }, host.OnUi(() => { xref.Expand(); return xref.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray(); }));
                // A double click downloads it and opens it.
                host.Post(() => typeof(TreeView).GetMethod("OnNodeMouseDoubleClick", Any).Invoke(tv, new object[] { new TreeNodeMouseClickEventArgs(xref, MouseButtons.Left, 2, 0, 0) }));
                HostFixture.WaitFor(() => box() != null || host.OnUi(() => Path.GetFileName(CadApplication.DocumentManager.MdiActiveDocument?.Name ?? "") == refName), "the reference drawing open");
                Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
                Assert.Contains("XREF", ci.Texts(host.OnUi(() => CadApplication.DocumentManager.MdiActiveDocument.Name)));
                Assert.EndsWith("状态：同步", host.OnUi(() => xref.ToolTipText));
            }
            finally
            {
                host.OnUi(() => { CloseDocuments(); return 0; });
                ci.TearDown();
            }
        }

        /// <summary>The reference list's first row, once it shows: path and state (1: to download or upload).</summary>
        private string Listed()
        {
            Form frm = HostFixture.WaitFor(() => HostFixture.OpenForm(f => f.GetType().Name == "FrmExternalRefs") ?? box(), "the reference list");
            Assert.True(box() == null || frm != box(), box() == null ? null : host.CloseMessageBox());
            return host.OnUi(() =>
            {
                DataRow row = ((DataSet)frm.GetType().GetField("_dsExtRefs", Any).GetValue(frm)).Tables[0].Rows[0];
                return Path.GetFileName(row["fullpath"].ToString()) + "|" + row["refState"];
            });
        }

        private static void CloseReferenceLists()
        {
            Form f;
            while ((f = HostFixture.OpenForm(x => x.GetType().Name == "FrmExternalRefs")) != null) f.Dispose();
        }

        private static System.Collections.Generic.IEnumerable<Control> Controls(Control c)
        {
            return c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(Controls(x)));
        }

        /// <summary>CheckInTests' set-up, and a reference drawing on the server in 设计参考区, whose root is in the tree.</summary>
        private void SetUp()
        {
            ci.SetUp();
            refName = "XR-" + ci.name;
            string seed = Path.Combine(Path.GetTempPath(), refName);
            host.OnUi(() => { using (var db = new Database(true, true)) { CheckInTests.AddText(db, "XREF"); db.SaveAs(seed, DwgVersion.Current); } return 0; });
            refID = (int)ci.Call("EnterpriseServices.AddFile2", new JObject { ["@CatalogID"] = 5, ["@FileName"] = refName, ["@ThumbAffixID"] = ci.Upload(refName, File.ReadAllBytes(seed)) });
            refNode = host.OnUi(() =>
            {
                var root = Palette.CatalogNode(ci.projects, 5);
                ci.tree.Nodes.Add(root);
                typeof(BIMDesignPanel).GetMethods(Any).First(m => m.Name == "CreateChildCatalogTreeView" && m.GetParameters().Length == 5)
                    .Invoke(ci.projects.DesignPanel, new object[] { root, EventArgs.Empty, false, true, false });
                return root.Nodes.Cast<TreeNode>().FirstOrDefault(n => n.Text == refName);
            });
            Assert.NotNull(refNode);
        }

        private static TreeNode Find(TreeNodeCollection nodes, string text)
        {
            foreach (TreeNode n in nodes)
            {
                if (n.Text == text) return n;
                TreeNode found = Find(n.Nodes, text);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>The xref blocks of the active drawing: name and path.</summary>
        private string[] Xrefs()
        {
            return host.OnUi(() =>
            {
                Database db = CadApplication.DocumentManager.MdiActiveDocument.Database;
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    var blocks = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                    return blocks.Cast<ObjectId>().Select(id => (BlockTableRecord)tr.GetObject(id, OpenMode.ForRead))
                        .Where(b => b.IsFromExternalReference || b.IsFromOverlayReference).Select(b => b.Name + "|" + Path.GetFileName(b.PathName)).ToArray();
                }
            });
        }

        /// <summary>The active drawing's placed xrefs: path as stored, overlay, position.</summary>
        private string[] Placed()
        {
            return host.OnUi(() =>
            {
                Database db = CadApplication.DocumentManager.MdiActiveDocument.Database;
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    var model = (BlockTableRecord)tr.GetObject(((BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead))[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                    return model.Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<BlockReference>()
                        .Select(r => new { r, b = (BlockTableRecord)tr.GetObject(r.BlockTableRecord, OpenMode.ForRead) })
                        .Select(x => x.b.PathName + "|" + x.b.IsFromOverlayReference + "|" + x.r.Position.X + "," + x.r.Position.Y).ToArray();
                }
            });
        }

        /// <summary>The xref blocks of the active drawing: name and status.</summary>
        private string[] XrefStates()
        {
            return host.OnUi(() =>
            {
                Database db = CadApplication.DocumentManager.MdiActiveDocument.Database;
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    var blocks = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                    return blocks.Cast<ObjectId>().Select(id => (BlockTableRecord)tr.GetObject(id, OpenMode.ForRead))
                        .Where(b => b.XrefStatus != XrefStatus.NotAnXref).Select(b => b.Name + "|" + b.XrefStatus).ToArray();
                }
            });
        }

        /// <summary>Closes the host's drawings as the plug-in closes its own (CadUtility.Close, without its close checks; UI thread).</summary>
        private static void CloseDocuments()
        {
            foreach (Document d in CadApplication.DocumentManager.Cast<Document>().ToArray())
            {
                CheckInTests.PlugIn("CADExt.CadUtility").GetMethod("Close", new[] { typeof(string) }).Invoke(null, new object[] { d.Name });
            }
        }
    }
}
