extern alias plugin;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Newtonsoft.Json.Linq;
using Xunit;
using CadApplication = Autodesk.AutoCAD.ApplicationServices.Application;
using BIMDesignPanel = plugin::SYNEVAN.FenraDex.Forms.BIMDesignPanel;
using FrmInsertExternalRef = plugin::SYNEVAN.FenraDex.Forms.FrmInsertExternalRef;

namespace FenraDex.Tests
{
    /// <summary>
    /// Xref jobs (E1–E4): run as their menu rows run them, on a drawing that CheckInTests' set-up puts on the server and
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
        public void TheXrefEditorUnloadsReloadsAndDetachesTheDrawingsXref()
        {
            ci.SetUp();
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
                    using (var db = new Database(true, true)) { CheckInTests.AddText(db, "XREF"); db.SaveAs(xref, DwgVersion.Current); }
                    Document doc = CadApplication.DocumentManager.MdiActiveDocument;
                    using (doc.LockDocument()) doc.Database.AttachXref(xref, "XR");
                    return 0;
                });
                ci.Run("编辑参照", "EditFileXrefs", ci.node);
                Form frm = HostFixture.WaitFor(() => box() ?? HostFixture.OpenForm(f => f.GetType().Name == "FrmEditFileXrefs"), "the xref editor");
                Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
                Assert.Equal("XR-" + Path.GetFileNameWithoutExtension(ci.name), host.OnUi(() => ((TreeView)frm.GetType().GetField("treeView1", Any).GetValue(frm)).Nodes[0].Text));
                foreach (var step in new[] { new[] { "btnUnloadFile", "卸载", "XR|Unloaded" }, new[] { "btnReloadFile", "重载", "XR|Resolved" }, new[] { "btnDetachFile", "拆离", null } })
                {
                    host.Post(((Button)frm.GetType().GetField(step[0], Any).GetValue(frm)).PerformClick);
                    Assert.Equal(step[1] + "完成", host.CloseMessageBox());
                    Assert.Equal(step[2] == null ? new string[0] : new[] { step[2] }, XrefStates());
                }
            }
            finally
            {
                host.OnUi(() => { HostFixture.OpenForm(f => f.GetType().Name == "FrmEditFileXrefs")?.Close(); CloseDocuments(); return 0; });
                ci.TearDown();
            }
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
