// Stand-in for the CAD host's own commands (acad.exe): drawings (NEW, OPEN, QSAVE/SAVE, SAVEAS, CLOSE, QUIT),
// selection (SELECT sets the pick-first set, LIST, ERASE), a few drawing commands (LINE, CIRCLE, TEXT) to have
// something to work on, PLOT (current layout to a file), REGEN and HELP. System variables are set by typing
// their name (see Core.CommandLine).
using System;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsSystem;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.PlottingServices;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;

namespace AcadHost
{
    internal static class BuiltinCommands
    {
        private static Document Doc { get { return AcApp.DocumentManager.MdiActiveDocument; } }

        internal static void Register(MainForm form)
        {
            CommandLine.Register("NEW", () =>
            {
                string template = Ask("Template file <none>: ");
                if (template != null) AcApp.DocumentManager.New(template.Length == 0 ? null : template);
            });
            CommandLine.Register("OPEN", () =>
            {
                string file = Ask("Drawing file to open: ");
                if (!string.IsNullOrEmpty(file)) Program.OpenOrCreate(file);
            });
            Action save = () => { Doc.Save(null); form.Write("Saved " + Doc.Name + "\n"); };
            OnDoc("QSAVE", save);
            OnDoc("SAVE", save);
            OnDoc("SAVEAS", () =>
            {
                string file = Ask("Save drawing as: ");
                if (!string.IsNullOrEmpty(file)) { Doc.Save(file); form.Write("Saved " + Doc.Name + "\n"); }
            });
            OnDoc("CLOSE", () =>
            {
                var doc = Doc;
                bool keep = false;
                if (doc.IsModified && !doc.IsReadOnly)
                {
                    string a = Ask("Save changes to " + doc.Name + "? [Yes/No] <Yes>: ");
                    if (a == null) return;
                    keep = !a.StartsWith("N", StringComparison.OrdinalIgnoreCase);
                }
                if (!AcApp.DocumentManager.Close(doc, keep, null)) form.Write("Close was vetoed.\n");
            });
            CommandLine.Register("QUIT", () => form.BeginInvoke((Action)form.Close));
            CommandLine.Register("EXIT", () => form.BeginInvoke((Action)form.Close));
            CommandLine.Register("REGEN", () => AcApp.UpdateScreen());
            CommandLine.Register("HELP", () => form.Write("Commands: " + string.Join(" ", CommandLine.CommandNames) + "\n"));

            OnDoc("SELECT", () =>
            {
                var r = Doc.Editor.GetSelection();
                Doc.Editor.SetImpliedSelection(r.Value == null ? new ObjectId[0] : r.Value.GetObjectIds());
            });
            OnDoc("LIST", () =>
            {
                foreach (var id in Selection()) form.Write(EntityText.Of(id.GetObject(OpenMode.ForRead)) + "\n");
            });
            OnDoc("ERASE", () =>
            {
                int n = 0;
                foreach (var id in Selection()) { id.GetObject(OpenMode.ForWrite).Erase(); n++; }
                Doc.Editor.SetImpliedSelection(new ObjectId[0]);
                form.Write(n + " erased\n");
            });

            // This LINE draws one segment and ends, unlike AutoCAD's LINE, which keeps asking for
            // next points until Enter.
            OnDoc("LINE", () =>
            {
                var p1 = Doc.Editor.GetPoint(new PromptPointOptions("Specify first point: "));
                if (p1.Status != PromptStatus.OK) return;
                var p2 = Doc.Editor.GetPoint(new PromptPointOptions("Specify next point: "));
                if (p2.Status != PromptStatus.OK) return;
                Append(new Line(p1.Value, p2.Value));
            });
            OnDoc("CIRCLE", () =>
            {
                var c = Doc.Editor.GetPoint(new PromptPointOptions("Specify center point: "));
                if (c.Status != PromptStatus.OK) return;
                double r;
                // The radius is only read as typed text in invariant culture; AutoCAD also takes a
                // picked point as the radius.
                if (!Number("Specify radius: ", out r)) return;
                Append(new Circle { Center = c.Value, Radius = r });
            });
            OnDoc("TEXT", () =>
            {
                var p = Doc.Editor.GetPoint(new PromptPointOptions("Specify start point of text: "));
                if (p.Status != PromptStatus.OK) return;
                double h;
                if (!Number("Specify height: ", out h)) return;
                // No rotation angle is asked here, unlike AutoCAD's TEXT, which prompts for one
                // before the text.
                var t = Doc.Editor.GetString("Enter text: ");
                if (t.Status != PromptStatus.OK) return;
                Append(new DBText { Position = p.Value, Height = h, TextString = t.StringResult });
            });

            OnDoc("PLOT", () =>
            {
                string file = Ask("Plot to file: ");
                if (string.IsNullOrEmpty(file)) return;
                var db = Doc.Database;
                var layout = db.FindLayout(db.CurrentLayoutName);
                var info = new PlotInfo { Layout = layout.Id };
                new PlotInfoValidator { MediaMatchingPolicy = MatchingPolicy.MatchEnabled }.Validate(info);
                var engine = PlotFactory.CreatePublishEngine();
                engine.BeginPlot(null, null);
                engine.BeginDocument(info, Doc.Name, null, 1, true, file);
                engine.BeginPage(new PlotPageInfo(), info, true, null);
                engine.BeginGenerateGraphics(null);
                engine.EndGenerateGraphics(null);
                engine.EndPage(null);
                engine.EndDocument(null);
                engine.EndPlot(null);
                engine.Destroy();
                form.Write("Plotted " + layout.LayoutName + " to " + engine.LastFile + "\n");
            });
        }

        private static string Ask(string message)
        {
            string r = CommandLine.Ask(message, true);
            return r == null ? null : r.Trim().Trim('"');
        }

        /// <summary>Registers a command that works on the active drawing.</summary>
        private static void OnDoc(string name, Action action)
        {
            CommandLine.Register(name, () =>
            {
                if (Doc == null) HostServices.Message("No drawing is open.\n"); else action();
            });
        }

        private static bool Number(string message, out double value)
        {
            value = 0;
            var r = Doc.Editor.GetString(message);
            return r.Status == PromptStatus.OK && double.TryParse(r.StringResult.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        /// <summary>The pick-first set, else a new selection.</summary>
        private static ObjectId[] Selection()
        {
            var r = Doc.Editor.SelectImplied();
            if (r.Status != PromptStatus.OK) r = Doc.Editor.GetSelection();
            return r.Value == null ? new ObjectId[0] : r.Value.GetObjectIds();
        }

        private static void Append(Entity e)
        {
            var db = Doc.Database;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var space = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                var layer = db.Clayer.IsNull ? null : tr.GetObject(db.Clayer, OpenMode.ForRead) as LayerTableRecord;
                if (layer != null) e.Layer = layer.Name;
                space.AppendEntity(e);
                tr.AddNewlyCreatedDBObject(e, true);
                tr.Commit();
            }
        }
    }
}
