// Stand-in for the CAD host's managed API (Autodesk.AutoCAD.EditorInput, BoundaryRepresentation): the editor of a document. Prompts
// are answered on the host's command line (Core.CommandLine): points as "x,y[,z]", entities by handle (hex),
// selections as handles, "ALL", or "W x1,y1 x2,y2"/"C x1,y1 x2,y2" windows; Esc cancels. Selections search
// the drawing's current space.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Internal;

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus
    {
        None = 5000,
        OK = 5100,
        Keyword = -5005,
        Error = -5001,
        Cancel = -5002,
        Other = 5028
    }

    [Flags]
    public enum UserInputControls
    {
        Accept3dCoordinates = 0x80,
        NoZeroResponseAccepted = 0x02,
        NoNegativeResponseAccepted = 0x04,
        NullResponseAccepted = 0x01
    }

    public enum SamplerStatus
    {
        OK = 0,
        NoChange = 1,
        Cancel = 2
    }

    public class PromptResult
    {
        internal PromptResult(PromptStatus status, string text)
        {
            Status = status;
            StringResult = text;
        }

        public PromptStatus Status { get; private set; }
        public string StringResult { get; private set; }
    }

    public class PromptPointResult : PromptResult
    {
        internal PromptPointResult(PromptStatus status, Point3d value) : base(status, null) { Value = value; }

        public Point3d Value { get; private set; }
    }

    public class PromptEntityResult : PromptResult
    {
        internal PromptEntityResult(PromptStatus status, ObjectId id) : base(status, null) { ObjectId = id; }

        public ObjectId ObjectId { get; private set; }
    }

    public class SelectedObject
    {
        internal SelectedObject(ObjectId id) { ObjectId = id; }

        public ObjectId ObjectId { get; private set; }
    }

    public class SelectionSet : IEnumerable
    {
        private readonly List<ObjectId> m_ids;

        internal SelectionSet(IEnumerable<ObjectId> ids) { m_ids = ids.ToList(); }

        public int Count { get { return m_ids.Count; } }

        public SelectedObject this[int index] { get { return new SelectedObject(m_ids[index]); } }

        public ObjectId[] GetObjectIds() { return m_ids.ToArray(); }

        public IEnumerator GetEnumerator() { return m_ids.Select(id => new SelectedObject(id)).ToList().GetEnumerator(); }
    }

    public class PromptSelectionResult
    {
        internal PromptSelectionResult(IEnumerable<ObjectId> ids)
        {
            var list = ids == null ? null : ids.ToList();
            Status = list == null ? PromptStatus.Cancel : list.Count == 0 ? PromptStatus.Error : PromptStatus.OK;
            Value = list == null || list.Count == 0 ? null : new SelectionSet(list);
        }

        public PromptStatus Status { get; private set; }
        public SelectionSet Value { get; private set; }
    }

    public abstract class PromptOptions
    {
        protected PromptOptions(string message) { Message = message; }

        public string Message { get; set; }
    }

    public class PromptPointOptions : PromptOptions
    {
        public PromptPointOptions(string message) : base(message) { }
    }

    public class PromptEntityOptions : PromptOptions
    {
        public PromptEntityOptions(string message) : base(message) { }
    }

    public abstract class JigPromptOptions
    {
        public string Message { get; set; }
        public UserInputControls UserInputControls { get; set; }
    }

    public class JigPromptPointOptions : JigPromptOptions { }

    public class JigPrompts
    {
        private readonly Editor m_editor;

        internal JigPrompts(Editor editor) { m_editor = editor; }

        internal bool Cancelled { get; private set; }

        public PromptPointResult AcquirePoint(JigPromptPointOptions options)
        {
            var r = m_editor.AskPoint(options.Message);
            if (r.Status != PromptStatus.OK) Cancelled = true;
            return r;
        }
    }

    public abstract class Jig
    {
        protected abstract SamplerStatus Sampler(JigPrompts prompts);

        internal SamplerStatus RunSampler(JigPrompts prompts) { return Sampler(prompts); }

        internal virtual bool RunUpdate() { return true; }
    }

    /// <summary>Drags one entity: each acquired input is applied through Update.</summary>
    public abstract class EntityJig : Jig
    {
        private readonly Entity m_entity;

        protected EntityJig(Entity entity) { m_entity = entity; }

        protected Entity Entity { get { return m_entity; } }

        protected abstract bool Update();

        internal override bool RunUpdate() { return Update(); }
    }

    public sealed class Editor
    {
        private readonly Document m_doc;

        internal Editor(Document doc) { m_doc = doc; }

        /// <summary>
        /// Always the identity matrix in this stub, so points pass through unchanged. In AutoCAD
        /// this returns the matrix of the drawing's current UCS, which may be moved or rotated.
        /// </summary>
        public Matrix3d CurrentUserCoordinateSystem { get { return Matrix3d.Identity; } }

        public void WriteMessage(string message, params object[] parameter)
        {
            HostServices.Write(parameter != null && parameter.Length > 0 ? string.Format(message, parameter) : message);
        }

        public PromptResult GetString(string message)
        {
            string s = CommandLine.Ask(message, true);
            return s == null ? new PromptResult(PromptStatus.Cancel, null) : new PromptResult(PromptStatus.OK, s);
        }

        internal PromptPointResult AskPoint(string message)
        {
            while (true)
            {
                string s = CommandLine.Ask(message, false);
                if (s == null) return new PromptPointResult(PromptStatus.Cancel, Point3d.Origin);
                Point3d p;
                if (TryParsePoint(s, out p)) return new PromptPointResult(PromptStatus.OK, p);
                if (s.Length == 0) return new PromptPointResult(PromptStatus.None, Point3d.Origin);
                WriteMessage("Point or option keyword required (x,y or x,y,z).\n");
            }
        }

        internal static bool TryParsePoint(string s, out Point3d p)
        {
            p = Point3d.Origin;
            var parts = s.Split(',');
            if (parts.Length < 2 || parts.Length > 3) return false;
            var v = new double[3];
            for (int i = 0; i < parts.Length; i++)
                if (!double.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out v[i])) return false;
            p = new Point3d(v);
            return true;
        }

        public PromptPointResult GetPoint(PromptPointOptions options) { return AskPoint(options.Message); }

        public PromptEntityResult GetEntity(PromptEntityOptions options)
        {
            while (true)
            {
                string s = CommandLine.Ask(options.Message, false);
                if (s == null) return new PromptEntityResult(PromptStatus.Cancel, ObjectId.Null);
                if (s.Length == 0) return new PromptEntityResult(PromptStatus.None, ObjectId.Null);
                var id = ByHandle(s);
                if (!id.IsNull) return new PromptEntityResult(PromptStatus.OK, id);
                WriteMessage("No entity with handle " + s + ".\n");
            }
        }

        /// <summary>The entity of the drawing with this (hex) handle, or Null.</summary>
        internal ObjectId ByHandle(string hex)
        {
            long h;
            if (!long.TryParse(hex.Trim().TrimStart('[').TrimEnd(']'), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out h)) return ObjectId.Null;
            DBObject o;
            if (m_doc.Database.m_objects.TryGetValue(h, out o) && o is Entity && !o.IsErased) return o.Id;
            return ObjectId.Null;
        }

        private IEnumerable<Entity> SpaceEntities
        {
            get
            {
                var btr = m_doc.Database.CurrentSpaceId.Target as BlockTableRecord;
                return btr == null ? Enumerable.Empty<Entity>() : btr.Entities;
            }
        }

        public PromptSelectionResult GetSelection()
        {
            var ids = new List<ObjectId>();
            while (true)
            {
                string s = CommandLine.Ask("Select objects (handles, ALL, W/C x1,y1 x2,y2; Enter ends): ", false);
                if (s == null) return new PromptSelectionResult(null);
                if (s.Length == 0) break;
                if (s.Equals("ALL", StringComparison.OrdinalIgnoreCase)) { ids.AddRange(SpaceEntities.Select(e => e.Id)); continue; }
                if (s.Equals("W", StringComparison.OrdinalIgnoreCase) || s.Equals("C", StringComparison.OrdinalIgnoreCase))
                {
                    var p1 = AskPoint("First corner: ");
                    if (p1.Status != PromptStatus.OK) continue;
                    var p2 = AskPoint("Other corner: ");
                    if (p2.Status != PromptStatus.OK) continue;
                    var win = new Extents3d(p1.Value, p2.Value);
                    bool inside = s.Equals("W", StringComparison.OrdinalIgnoreCase);
                    ids.AddRange(InWindow(win, inside));
                    continue;
                }
                var id = ByHandle(s);
                if (id.IsNull) WriteMessage("No entity with handle " + s + ".\n"); else ids.Add(id);
            }
            var result = ids.Distinct().ToList();
            WriteMessage(result.Count + " found\n");
            return new PromptSelectionResult(result);
        }

        private IEnumerable<ObjectId> InWindow(Extents3d win, bool inside)
        {
            foreach (var e in SpaceEntities)
            {
                Extents3d x;
                try { x = e.GeometricExtents; } catch (System.Exception) { continue; }
                bool hit = inside
                    ? x.MinPoint.X >= win.MinPoint.X && x.MinPoint.Y >= win.MinPoint.Y && x.MaxPoint.X <= win.MaxPoint.X && x.MaxPoint.Y <= win.MaxPoint.Y
                    : x.Intersects(win);
                if (hit) yield return e.Id;
            }
        }

        public PromptSelectionResult SelectAll() { return new PromptSelectionResult(SpaceEntities.Select(e => e.Id)); }

        /// <summary>The objects picked before the command (set with the host's SELECT command).</summary>
        public PromptSelectionResult SelectImplied()
        {
            return new PromptSelectionResult(m_doc.m_implied.Where(id => !id.IsErased));
        }

        internal void SetImpliedSelection(IEnumerable<ObjectId> ids)
        {
            m_doc.m_implied = ids.ToList();
        }

        public PromptSelectionResult SelectCrossingWindow(Point3d pt1, Point3d pt2)
        {
            // Tests each entity's extents against the window across the whole current space.
            // AutoCAD's crossing selection finds only objects that are visible in the current
            // view.
            return new PromptSelectionResult(InWindow(new Extents3d(pt1, pt2), false));
        }

        /// <summary>Entities whose extents cross the polygon (a corner inside it, or a polygon vertex inside them).</summary>
        public PromptSelectionResult SelectCrossingPolygon(Point3dCollection polygon)
        {
            var pts = polygon.ToList();
            var hits = new List<ObjectId>();
            foreach (var e in SpaceEntities)
            {
                Extents3d x;
                try { x = e.GeometricExtents; } catch (System.Exception) { continue; }
                bool hit = x.Corners().Any(c => BoundaryRepresentation.Polygon.Contains(pts, c))
                    || pts.Any(p => p.X >= x.MinPoint.X && p.X <= x.MaxPoint.X && p.Y >= x.MinPoint.Y && p.Y <= x.MaxPoint.Y);
                if (hit) hits.Add(e.Id);
            }
            return new PromptSelectionResult(hits);
        }

        /// <summary>The shown area: set by SetCurrentView, else the drawing's extents.</summary>
        public ViewTableRecord GetCurrentView()
        {
            var v = new ViewTableRecord();
            if (m_doc.m_viewHeight > 0)
            {
                v.CenterPoint = m_doc.m_viewCenter;
                v.Height = m_doc.m_viewHeight;
                v.Width = m_doc.m_viewWidth;
                return v;
            }
            var min = m_doc.Database.Extmin;
            var max = m_doc.Database.Extmax;
            if (min.X > max.X) { v.CenterPoint = new Point2d(0, 0); v.Height = 297; v.Width = 420; return v; }
            v.CenterPoint = new Point2d((min.X + max.X) / 2, (min.Y + max.Y) / 2);
            v.Height = Math.Max(max.Y - min.Y, 1);
            v.Width = Math.Max(max.X - min.X, 1);
            return v;
        }

        public void SetCurrentView(ViewTableRecord value)
        {
            m_doc.m_viewCenter = value.CenterPoint;
            m_doc.m_viewHeight = value.Height;
            m_doc.m_viewWidth = value.Width;
            Application.UpdateScreen();
        }

        public void Regen() { Application.UpdateScreen(); }

        /// <summary>Runs the jig once: its sampler acquires the input, Update applies it.</summary>
        public PromptResult Drag(Jig jig)
        {
            var prompts = new JigPrompts(this);
            var status = jig.RunSampler(prompts);
            if (prompts.Cancelled || status == SamplerStatus.Cancel) return new PromptResult(PromptStatus.Cancel, null);
            // A NoChange sample skips Update and still returns OK, after a single round. In
            // AutoCAD the drag keeps sampling until the user accepts or cancels, and calls Update
            // after each changed sample.
            if (status == SamplerStatus.OK) jig.RunUpdate();
            return new PromptResult(PromptStatus.OK, null);
        }
    }
}

namespace Autodesk.AutoCAD.BoundaryRepresentation
{
    /// <summary>Point-in-polygon test (XY plane) for crossing-polygon selection.</summary>
    internal static class Polygon
    {
        internal static bool Contains(List<Point3d> poly, Point3d p)
        {
            bool inside = false;
            for (int i = 0, j = poly.Count - 1; i < poly.Count; j = i++)
            {
                if ((poly[i].Y > p.Y) != (poly[j].Y > p.Y) &&
                    p.X < (poly[j].X - poly[i].X) * (p.Y - poly[i].Y) / (poly[j].Y - poly[i].Y) + poly[i].X)
                    inside = !inside;
            }
            return inside;
        }
    }
}
