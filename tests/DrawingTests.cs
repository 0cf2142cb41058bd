extern alias plugin;
using System;
using System.Data;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Xunit;
using DwgHelper = plugin::SYNEVAN.FenraDex.CADExt.DwgHelper;

namespace FenraDex.Tests
{
    /// <summary>
    /// The plug-in's drawing jobs, run through its code on the CAD host stand-in's drawing database.
    /// </summary>
    [Collection("host")]
    public class DrawingTests
    {
        private readonly HostFixture host;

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
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "E-201.dwg");

            DataTable texts = host.OnUi(() =>
            {
                using (var db = new Database(true, true))
                {
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        var layers = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForWrite);
                        layers.Add(new LayerTableRecord { Name = "E-TEXT" });
                        layers.Add(new LayerTableRecord { Name = "TK" });
                        var blocks = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForWrite);
                        var tk = new BlockTableRecord { Name = "TK-A3" };
                        ObjectId tkId = blocks.Add(tk);
                        tr.AddNewlyCreatedDBObject(tk, true);
                        tk.AppendEntity(new DBText { TextString = "TB-7", Position = new Point3d(5, 5, 0) });
                        tk.AppendEntity(new MText { Contents = @"{图号\P说明}", Location = new Point3d(5, 15, 0) });

                        var model = (BlockTableRecord)tr.GetObject(blocks[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                        model.AppendEntity(new DBText { TextString = "KZ1", Layer = "E-TEXT" });
                        model.AppendEntity(new MText { Contents = "GL1", Layer = "E-TEXT", Location = new Point3d(0, 10, 0) });
                        model.AppendEntity(new Line(new Point3d(0, 0, 0), new Point3d(100, 0, 0)) { Layer = "E-TEXT" });
                        model.AppendEntity(new BlockReference(new Point3d(200, 0, 0), tkId) { Layer = "TK" });
                        tr.Commit();
                    }
                    db.SaveAs(file, DwgVersion.Current);
                }
                return DwgHelper.GetDWGAllText(file);
            });

            Assert.NotNull(texts);
            var rows = texts.Rows.Cast<DataRow>().Select(r => r["words"] + "|" + r["layer"]).ToList();
            Assert.Contains("KZ1|E-TEXT", rows);
            Assert.Contains("GL1|E-TEXT", rows);
            Assert.Contains("TB-7|TK", rows);
            // An mtext's paragraph code (\P) becomes a line break, its braces go.
            Assert.Contains("图号\n说明|TK", rows);
            Assert.Equal(new[] { "GL1", "KZ1", "TB-7", "图号\n说明" }, texts.Rows.Cast<DataRow>().Select(r => (string)r["words"]).Distinct().OrderBy(w => w));
            Directory.Delete(Path.GetDirectoryName(file), true);
        }
    }
}
