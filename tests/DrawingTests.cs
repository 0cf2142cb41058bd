/*
 * Runs the plug-in's drawing helpers (DwgHelper, BlockHelper, CadUtility, DwgTransaction) against
 * real drawing databases and checks what they return. Each test builds a drawing, either in memory
 * or saved under a fresh temp folder. It then calls the helper inside host.OnUi, which returns the
 * lambda's value, and asserts on the resulting table, extents, block names, handles or layers.
 * Shared static state is changed only for the length of a test and put back afterwards. That state
 * is CadUtility's private s_stateCount (set by reflection), HostServices.Prompt, and registry keys
 * under HKCU Software\Autodesk. The "host" collection makes xUnit run these tests one at a time,
 * never in parallel with each other.
 */
extern alias plugin;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Xunit;
using DwgHelper = plugin::SYNEVAN.FenraDex.CADExt.DwgHelper;
using BlockHelper = plugin::SYNEVAN.FenraDex.CADExt.BlockHelper;
using CadUtility = plugin::SYNEVAN.FenraDex.CADExt.CadUtility;
using DwgTransaction = plugin::SYNEVAN.FenraDex.CADExt.DwgTransaction;

namespace FenraDex.Tests
{
    /// <summary>
    /// The plug-in's drawing jobs, run through its code on the CAD host stand-in's drawing database.
    /// </summary>
    [Collection("host")]
    public class DrawingTests
    {
        /// <summary>
        /// The fixture that xUnit hands to every test of the "host" collection; every call into the
        /// CAD host goes through its OnUi.
        /// </summary>
        private readonly HostFixture host;

        /// <summary>
        /// No state of its own besides the fixture, so the tests don't depend on each other's
        /// order.
        /// </summary>
        public DrawingTests(HostFixture host)
        {
            this.host = host;
        }

        /// <summary>
        /// Counting BIM elements (DWAmount) reads every text of a drawing file with DwgHelper.GetDWGAllText:
        /// texts and mtexts of the layouts and the texts inside block references (with the reference's layer),
        /// nothing of other entities.
        /// </summary>
        [Fact]
        public void GetDWGAllTextReadsTheTextsOfASavedDrawingIncludingThoseInBlocks()
        {
            // The "N" format gives a GUID without hyphens, so each run writes into its own folder;
            // the whole folder is removed at the end.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "E-201.dwg");

            DataTable texts = host.OnUi(() =>
            {
                // The arguments ask for a default drawing (model space, layer 0 and the standard
                // tables) that is not tied to an open document.
                using (var db = new Database(true, true))
                {
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        // The layers must exist before entities below name them; the table is
                        // opened ForWrite so records can be added.
                        var layers = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForWrite);
                        layers.Add(new LayerTableRecord { Name = "E-TEXT" });
                        layers.Add(new LayerTableRecord { Name = "TK" });
                        var blocks = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForWrite);
                        var tk = new BlockTableRecord { Name = "TK-A3" };
                        // The record is added to the block table and registered with the
                        // transaction before entities are appended, so that the reference at 61
                        // can point to tkId.
                        ObjectId tkId = blocks.Add(tk);
                        tr.AddNewlyCreatedDBObject(tk, true);
                        tk.AppendEntity(new DBText { TextString = "TB-7", Position = new Point3d(5, 5, 0) });
                        tk.AppendEntity(new MText { Contents = @"{图号\P说明}", Location = new Point3d(5, 15, 0) });

                        var model = (BlockTableRecord)tr.GetObject(blocks[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                        model.AppendEntity(new DBText { TextString = "KZ1", Layer = "E-TEXT" });
                        model.AppendEntity(new MText { Contents = "GL1", Layer = "E-TEXT", Location = new Point3d(0, 10, 0) });
                        // A non-text entity on a text layer: the exact list at 76 shows it yields
                        // no row.
                        model.AppendEntity(new Line(new Point3d(0, 0, 0), new Point3d(100, 0, 0)) { Layer = "E-TEXT" });
                        // The texts inside TK-A3 were made without a layer; putting the reference
                        // on TK lets 73 and 75 check that their rows take the reference's layer.
                        model.AppendEntity(new BlockReference(new Point3d(200, 0, 0), tkId) { Layer = "TK" });
                        tr.Commit();
                    }
                    // The save follows the commit, and the database is disposed before
                    // GetDWGAllText, so the helper reads the file from disk rather than this
                    // object.
                    db.SaveAs(file, DwgVersion.Current);
                }
                return DwgHelper.GetDWGAllText(file);
            });

            Assert.NotNull(texts);
            // Words and layer are joined as "words|layer", so each Contains below checks a text
            // and its layer together.
            var rows = texts.Rows.Cast<DataRow>().Select(r => r["words"] + "|" + r["layer"]).ToList();
            Assert.Contains("KZ1|E-TEXT", rows);
            Assert.Contains("GL1|E-TEXT", rows);
            Assert.Contains("TB-7|TK", rows);
            // An mtext's paragraph code (\P) becomes a line break, its braces go.
            Assert.Contains("图号\n说明|TK", rows);
            // Distinct allows a word to appear in several rows; the comparison then demands
            // exactly these four words, in this sorted order, and nothing from the Line.
            Assert.Equal(new[] { "GL1", "KZ1", "TB-7", "图号\n说明" }, texts.Rows.Cast<DataRow>().Select(r => (string)r["words"]).Distinct().OrderBy(w => w));
            // Recursive delete of the GUID folder; it is reached only when every assert above has
            // passed.
            Directory.Delete(Path.GetDirectoryName(file), true);
        }

        /// <summary>
        /// BlockHelper.GetBlockExtents of a drawing that is not open reads the file and measures the block reference
        /// by its block's contents, before that database is let go; so does GetBlockByHandle, with the block's name.
        /// </summary>
        [Fact]
        public void GetBlockExtentsMeasuresABlockOfADrawingThatIsNotOpen()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "E-202.dwg");

            // Declared outside the lambda so the table from GetBlockByHandle can leave OnUi
            // alongside the extents it returns.
            DataTable byHandle = null;
            Extents3d ext = host.OnUi(() =>
            {
                // Kept as a long because both BlockHelper calls take the handle's numeric value
                // rather than an ObjectId.
                long handle;
                using (var db = new Database(true, true))
                {
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        var blocks = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForWrite);
                        var tk = new BlockTableRecord { Name = "TK-A4" };
                        ObjectId tkId = blocks.Add(tk);
                        tr.AddNewlyCreatedDBObject(tk, true);
                        // The block's only content runs from (0,0) to (10,5), so the block spans
                        // 10 by 5 units.
                        tk.AppendEntity(new Line(new Point3d(0, 0, 0), new Point3d(10, 5, 0)));
                        var model = (BlockTableRecord)tr.GetObject(blocks[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                        var br = new BlockReference(new Point3d(100, 100, 0), tkId);
                        model.AppendEntity(br);
                        // Read after AppendEntity: an object gets its handle only once it is in a
                        // database.
                        handle = br.Handle.Value;
                        tr.Commit();
                    }
                    db.SaveAs(file, DwgVersion.Current);
                }
                // Both calls get the path, not the database. The using block has already disposed
                // that database, so the file must be opened again.
                byHandle = BlockHelper.GetBlockByHandle(file, new List<long> { handle });
                return BlockHelper.GetBlockExtents(file, handle);
            });

            // Worked numbers: the reference sits at (100,100) with scale 1 and no rotation, so the
            // line maps to (100,100)-(110,105).
            Assert.Equal(new Point3d(100, 100, 0), ext.MinPoint);
            Assert.Equal(new Point3d(110, 105, 0), ext.MaxPoint);
            Assert.Equal("TK-A4", byHandle.Rows[0]["BlockName"]);
            Assert.Equal(new[] { 110.0, 105.0, 0.0 }, (double[])byHandle.Rows[0]["MaxPoint"]);
            Directory.Delete(Path.GetDirectoryName(file), true);
        }

        /// <summary>
        /// BlockHelper.InsertBlocks (the element count's placing of element drawings into the counted drawing's copy)
        /// writes the references into a drawing that is not open.
        /// </summary>
        [Fact]
        public void InsertBlocksKeepsTheReferencesInADrawingThatIsNotOpen()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            // The target drawing and the element drawing sit in the same temp folder, so one
            // recursive delete removes both.
            string file = Path.Combine(dir, "E-203.dwg"), element = Path.Combine(dir, "KM1.dwg");
            // The save reads the host's profile (its default save format) from the registry, as the host has it.
            bool hadAutodesk;
            // Records whether the Autodesk key existed, so the cleanup at 159 removes only what
            // this test adds.
            using (var autodesk = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Autodesk")) hadAutodesk = autodesk != null;
            // The version subkey is named after whatever CadUtility.GetCadVersion reports.
            string versionKey = @"Software\Autodesk\" + host.OnUi(() => CadUtility.GetCadVersion());
            using (var version = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(versionKey))
            {
                // CurVer names the release subkey R1; under it, the Profiles default value names
                // profile P1, which gets an empty General subkey.
                version.SetValue("CurVer", "R1");
                using (var profiles = version.CreateSubKey(@"R1\Profiles"))
                {
                    profiles.SetValue("", "P1");
                    // CreateSubKey returns an open key; disposing it at once leaves just the key
                    // in the registry.
                    profiles.CreateSubKey(@"P1\General").Dispose();
                }
            }

            int refs = host.OnUi(() =>
            {
                // Both drawings are written by the same helper, so each holds one Line and no
                // block reference.
                foreach (string f in new[] { file, element }) SaveDrawingWithALine(f);
                // The element list, insertion points and scale lists are matched by index: one
                // element, placed at (50,0,0) with scale 1 on every axis.
                BlockHelper.InsertBlocks(file, new List<string> { element }, new List<double[]> { new double[] { 50, 0, 0 } }, new List<double[]> { new double[] { 1, 1, 1 } });
                // An empty database (no default drawing), filled from the file by ReadDwgFile.
                using (var db = new Database(false, true))
                {
                    // Reads the saved target back from disk, to see what InsertBlocks left in the
                    // file.
                    db.ReadDwgFile(file, FileShare.Read, true, null);
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        var blocks = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                        var model = (BlockTableRecord)tr.GetObject(blocks[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                        // Only block references are counted. The target's own Line is not one, so
                        // 1 means the single element was inserted and kept.
                        return model.Cast<ObjectId>().Count(id => tr.GetObject(id, OpenMode.ForRead) is BlockReference);
                    }
                }
            });
            // The false flag tolerates a missing key. If Autodesk existed beforehand only the
            // version key goes; otherwise the whole Autodesk key is removed.
            Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(hadAutodesk ? versionKey : @"Software\Autodesk", false);

            Assert.Equal(1, refs);
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Writes a fresh default drawing holding only a Line from (0,0) to (10,5) in model space.
        /// The block table is opened ForRead because model space already exists.
        /// </summary>
        private static void SaveDrawingWithALine(string file)
        {
            using (var db = new Database(true, true))
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    var blocks = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                    var model = (BlockTableRecord)tr.GetObject(blocks[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                    model.AppendEntity(new Line(new Point3d(0, 0, 0), new Point3d(10, 5, 0)));
                    tr.Commit();
                }
                db.SaveAs(file, DwgVersion.Current);
            }
        }

        /// <summary>
        /// BlockHelper.InsertBlock of a symbol drawing into an open drawing, and ImportAndInsertBlockWithJig at a picked point,
        /// with reverse: the symbol is imported as the definition name_mirror, and the reference takes it; the jig places the
        /// reference at the given scale and rotation.
        /// </summary>
        [Fact]
        public void InsertBlockWithReverseTakesTheMirroredDefinition()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string file = Path.Combine(dir, "E-204.dwg"), symbol = Path.Combine(dir, "SYM.dwg");
            // CadUtility's private static counter, reached by reflection; this test sets it to 0
            // and the finally at 215 puts the old value back.
            var state = typeof(CadUtility).GetField("s_stateCount", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
            object before = state.GetValue(null);
            state.SetValue(null, 0);
            var prompt = Autodesk.AutoCAD.Internal.HostServices.Prompt;
            try
            {
                string[] refs = host.OnUi(() =>
                {
                    foreach (string f in new[] { file, symbol }) SaveDrawingWithALine(f);
                    // The drawing is opened as a document so GetArxDocument(file) can find it for
                    // InsertBlock.
                    CadUtility.OpenDocument(file);
                    // Reverse is true here with scale 1 and rotation 0; the returned reference's
                    // name is checked at 208.
                    BlockReference br = BlockHelper.InsertBlock(DwgHelper.GetArxDocument(file), symbol, new double[] { 100, 100, 0 }, "SYM", 1, 0, true);
                    // From here on every prompt answers "200,100", which the jig calls take as the
                    // picked point.
                    Autodesk.AutoCAD.Internal.HostServices.Prompt = m => "200,100";
                    string msg = null;
                    BlockReference jig = BlockHelper.ImportAndInsertBlockWithJig(file, symbol, "SYM", 2, 0.5, false, ref msg);
                    BlockReference mirrored = BlockHelper.ImportAndInsertBlockWithJig(file, symbol, "SYM", 1, 0, true, ref msg);
                    return new[] { br.Name, jig.Name + "@" + jig.Position + "x" + jig.ScaleFactors.X + "r" + jig.Rotation, mirrored.Name };
                });

                Assert.Equal("SYM_mirror", refs[0]);
                Assert.Equal("SYM@(200,100,0)x2r0.5", refs[1]);
                Assert.Equal("SYM_mirror", refs[2]);
            }
            finally
            {
                // Runs in the finally on OnUi, so the prompt is restored and the document closed
                // even when an assert fails.
                host.OnUi(() => { Autodesk.AutoCAD.Internal.HostServices.Prompt = prompt; CadUtility.Close(file); return 0; });
                state.SetValue(null, before);
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// BlockHelper.GetReplaceInsertPoints (插入图框's 替换图框): of the picked entities, one inside another (here a line in
        /// the frame) is removed with the frame, and the frame gives the new title block's insert point.
        /// </summary>
        [Fact]
        public void GetReplaceInsertPointsTakesAFrameWithALineInIt()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string file = Path.Combine(dir, "E-205.dwg");
            var prompt = Autodesk.AutoCAD.Internal.HostServices.Prompt;
            try
            {
                List<long> removed = null;
                List<double[]> points = host.OnUi(() =>
                {
                    // Answers handed out in order, one for each prompt the helper raises.
                    var picks = new Queue<string>();
                    using (var db = new Database(true, true))
                    {
                        using (Transaction tr = db.TransactionManager.StartTransaction())
                        {
                            var blocks = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                            var model = (BlockTableRecord)tr.GetObject(blocks[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                            var frame = new Polyline { Closed = true };
                            // The corners of a 420 by 297 rectangle starting at the origin.
                            var c = new[] { new Point2d(0, 0), new Point2d(420, 0), new Point2d(420, 297), new Point2d(0, 297) };
                            for (int i = 0; i < 4; i++) frame.AddVertexAt(i, c[i], 0, 0, 0);
                            model.AppendEntity(frame);
                            // This line lies wholly inside the frame, so it is the entity "inside
                            // another" that the test needs.
                            model.AppendEntity(new Line(new Point3d(300, 10, 0), new Point3d(410, 10, 0)));
                            // Handle.ToString gives the handle as text; the model's entities are
                            // queued in their model-space order, frame then line.
                            foreach (ObjectId id in model) picks.Enqueue(id.Handle.ToString());
                            tr.Commit();
                        }
                        db.SaveAs(file, DwgVersion.Current);
                    }
                    CadUtility.OpenDocument(file);
                    // Queued after both handles, so once they are used up the next prompt gets an
                    // empty answer.
                    picks.Enqueue("");
                    Autodesk.AutoCAD.Internal.HostServices.Prompt = m => picks.Dequeue();
                    // removed is a ref parameter, filled by the helper with the handles it takes
                    // out.
                    return BlockHelper.GetReplaceInsertPoints(file, ref removed);
                });

                // Single requires exactly one insert-point entry, for the one frame, made of six
                // numbers.
                Assert.Equal(new[] { 420.0, 0, 0, 0, 420, 297 }, points.Single());
                // Distinct ignores repeats, so the frame and the line must both be among the
                // removed handles.
                Assert.Equal(2, removed.Distinct().Count());
            }
            finally
            {
                host.OnUi(() => { Autodesk.AutoCAD.Internal.HostServices.Prompt = prompt; CadUtility.Close(file); return 0; });
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// DwgHelper.DeleteEntities, which the title-block text writer (CreateMText) calls for the texts it replaces,
        /// erases them when the setting Prohibition is not 1 (the only case in which CreateMText writes at all).
        /// </summary>
        [Fact]
        public void DeleteEntitiesErasesTheReplacedTexts()
        {
            bool erased = host.OnUi(() =>
            {
                using (var db = new Database(true, true))
                {
                    // Created outside the transaction and kept in a local, so IsErased can be read
                    // after the helper's transaction.
                    DBText text = new DBText { TextString = "KZ1" };
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        var blocks = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                        var model = (BlockTableRecord)tr.GetObject(blocks[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                        model.AppendEntity(text);
                        tr.Commit();
                    }
                    // The plug-in's own transaction wrapper over db; the helper takes both the
                    // database and that transaction.
                    using (var trans = new DwgTransaction(db))
                    {
                        // The text is named by the long that DwgHelper.GetObjectId derives from
                        // its ObjectId, the form DeleteEntities takes.
                        DwgHelper.DeleteEntities(db, trans, new List<long> { DwgHelper.GetObjectId(text.ObjectId) });
                        trans.Commit();
                    }
                    // Read after the commit while db is still alive; true only if the erase was
                    // committed.
                    return text.IsErased;
                }
            });

            Assert.True(erased);
        }

        /// <summary>
        /// DwgHelper.DeleteLayer (the print jobs' removal of the sign layer) and DeleteLayers erase the named layers with
        /// their entities and leave the drawing's other layers, used or not.
        /// </summary>
        [Fact]
        public void DeleteLayerLeavesTheOtherLayers()
        {
            // The host's profile is taken as read already (no xTangent), as the stand-in has no CAD registry keys.
            var state = typeof(CadUtility).GetField("s_stateCount", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
            // Same counter as in the mirror test: its value is kept and it is zeroed for this run.
            object before = state.GetValue(null);
            state.SetValue(null, 0);
            string[] left = host.OnUi(() =>
            {
                using (var db = new Database(true, true))
                {
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        var layers = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForWrite);
                        // SIGN and DECO each get one entity below; A-EMPTY stays empty, so the
                        // test can show an unused layer survives.
                        foreach (string name in new[] { "SIGN", "DECO", "A-EMPTY" }) layers.Add(new LayerTableRecord { Name = name });
                        var blocks = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                        var model = (BlockTableRecord)tr.GetObject(blocks[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                        model.AppendEntity(new DBText { TextString = "签名", Layer = "SIGN" });
                        model.AppendEntity(new Line(new Point3d(0, 0, 0), new Point3d(10, 0, 0)) { Layer = "DECO" });
                        tr.Commit();
                    }
                    using (var trans = new DwgTransaction(db))
                    {
                        // One layer is removed through each helper, DeleteLayer and DeleteLayers;
                        // both are expected to report true.
                        Assert.True(DwgHelper.DeleteLayer(db, trans, "SIGN"));
                        Assert.True(DwgHelper.DeleteLayers(db, trans, new List<string> { "DECO" }));
                        trans.Commit();
                    }
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        var layers = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);
                        // After the commit, a fresh transaction lists the names of every layer
                        // left in the table.
                        return layers.Cast<ObjectId>().Select(id => ((LayerTableRecord)tr.GetObject(id, OpenMode.ForRead)).Name).ToArray();
                    }
                }
            });
            // Puts the counter back once the lambda has returned.
            state.SetValue(null, before);

            Assert.Contains("A-EMPTY", left);
            Assert.DoesNotContain("SIGN", left);
            Assert.DoesNotContain("DECO", left);
        }

        /// <summary>
        /// CadUtility.CheckIsInTangent: when the profile's last product names no xTangent product, the name of the
        /// current profile is checked next (an xFit profile counts).
        /// </summary>
        [Fact]
        public void CheckIsInTangentFallsBackToTheProfileName()
        {
            var state = typeof(CadUtility).GetField("s_stateCount", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
            object before = state.GetValue(null);
            bool hadAutodesk;
            using (var autodesk = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Autodesk")) hadAutodesk = autodesk != null;
            // Same version key scheme as the insertion test; cleanup is in the finally at 375.
            string versionKey = @"Software\Autodesk\" + host.OnUi(() => CadUtility.GetCadVersion());
            try
            {
                using (var version = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(versionKey))
                {
                    version.SetValue("CurVer", "R1");
                    using (var profiles = version.CreateSubKey(@"R1\Profiles"))
                    {
                        // The Profiles default value names the current profile, and its
                        // General\LastProduct names a product that is not xTangent.
                        profiles.SetValue("", "xFit-Current-G");
                        using (var general = profiles.CreateSubKey(@"xFit-Current-G\General"))
                            general.SetValue("LastProduct", "CAD Host 2017");
                    }
                }
                // Here the counter is set to -1 rather than the 0 used by the other tests, and
                // restored at 376.
                state.SetValue(null, -1);
                Assert.True(host.OnUi(() => CadUtility.CheckIsInTangent()));
                // The result is kept: the registry is read once.
                Assert.True(host.OnUi(() => CadUtility.CheckIsInTangent()));
            }
            finally
            {
                Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(hadAutodesk ? versionKey : @"Software\Autodesk", false);
                state.SetValue(null, before);
            }
        }
    }
}
