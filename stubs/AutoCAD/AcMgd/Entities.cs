// Stand-in for the CAD host's managed API (Autodesk.AutoCAD.DatabaseServices): the drawing entities the
// plug-in reads and writes (lines, polylines, circles, arcs, ellipses, texts, mtexts, block references with
// attributes, hatches, raster images, ...), their extents, transformation and explosion, and the
// spatial clip filter (Autodesk.AutoCAD.DatabaseServices.Filters).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public struct Extents3d
    {
        private Point3d m_min, m_max;

        public Extents3d(Point3d min, Point3d max)
        {
            m_min = new Point3d(Math.Min(min.X, max.X), Math.Min(min.Y, max.Y), Math.Min(min.Z, max.Z));
            m_max = new Point3d(Math.Max(min.X, max.X), Math.Max(min.Y, max.Y), Math.Max(min.Z, max.Z));
        }

        public Point3d MinPoint { get { return m_min; } }
        public Point3d MaxPoint { get { return m_max; } }

        public void TransformBy(Matrix3d m)
        {
            var pts = Corners().Select(p => p.TransformBy(m)).ToList();
            this = Of(pts);
        }

        internal IEnumerable<Point3d> Corners()
        {
            yield return m_min;
            yield return new Point3d(m_max.X, m_min.Y, m_min.Z);
            yield return new Point3d(m_max.X, m_max.Y, m_min.Z);
            yield return new Point3d(m_min.X, m_max.Y, m_min.Z);
            if (m_min.Z != m_max.Z)
            {
                yield return new Point3d(m_min.X, m_min.Y, m_max.Z);
                yield return m_max;
            }
        }

        internal static Extents3d Of(IEnumerable<Point3d> points)
        {
            bool any = false;
            double x0 = 0, y0 = 0, z0 = 0, x1 = 0, y1 = 0, z1 = 0;
            foreach (var p in points)
            {
                if (!any) { x0 = x1 = p.X; y0 = y1 = p.Y; z0 = z1 = p.Z; any = true; continue; }
                x0 = Math.Min(x0, p.X); y0 = Math.Min(y0, p.Y); z0 = Math.Min(z0, p.Z);
                x1 = Math.Max(x1, p.X); y1 = Math.Max(y1, p.Y); z1 = Math.Max(z1, p.Z);
            }
            return new Extents3d(new Point3d(x0, y0, z0), new Point3d(x1, y1, z1));
        }

        internal bool Intersects(Extents3d o)
        {
            return m_min.X <= o.m_max.X && o.m_min.X <= m_max.X && m_min.Y <= o.m_max.Y && o.m_min.Y <= m_max.Y;
        }

        public static bool operator ==(Extents3d a, Extents3d b) { return a.m_min == b.m_min && a.m_max == b.m_max; }
        public static bool operator !=(Extents3d a, Extents3d b) { return !(a == b); }
        public override bool Equals(object obj) { return obj is Extents3d && (Extents3d)obj == this; }
        public override int GetHashCode() { return m_min.GetHashCode() ^ m_max.GetHashCode(); }
        public override string ToString() { return "(" + m_min + "," + m_max + ")"; }
    }

    public struct Extents2d
    {
        public Extents2d(double minX, double minY, double maxX, double maxY) : this()
        {
            MinPoint = new Point2d(Math.Min(minX, maxX), Math.Min(minY, maxY));
            MaxPoint = new Point2d(Math.Max(minX, maxX), Math.Max(minY, maxY));
        }

        public Point2d MinPoint { get; private set; }
        public Point2d MaxPoint { get; private set; }
    }

    public enum AttachmentPoint
    {
        TopLeft = 1, TopCenter = 2, TopRight = 3,
        MiddleLeft = 4, MiddleCenter = 5, MiddleRight = 6,
        BottomLeft = 7, BottomCenter = 8, BottomRight = 9,
        BaseLeft = 10, BaseCenter = 11, BaseRight = 12,
        BaseAlign = 13, BottomAlign = 14, MiddleAlign = 15, TopAlign = 16,
        BaseFit = 17, BottomFit = 18, MiddleFit = 19, TopFit = 20,
        BaseMid = 21, BottomMid = 22, MiddleMid = 23, TopMid = 24
    }

    public enum TextHorizontalMode
    {
        TextLeft = 0, TextCenter = 1, TextRight = 2, TextAlign = 3, TextMid = 4, TextFit = 5
    }

    public abstract class Entity : DBObject
    {
        internal string m_layer = "0";
        internal int m_colorIndex = 256;
        internal bool m_visible = true;

        public string Layer
        {
            get { return m_layer; }
            // Any name is stored here, and null becomes "0". AutoCAD instead throws when a
            // database-resident entity is given a layer name that its layer table lacks.
            set { m_layer = value ?? "0"; if (m_db != null) m_db.OnModified(); }
        }

        public ObjectId LayerId
        {
            get
            {
                if (m_db == null) return ObjectId.Null;
                var r = m_db.LayerTable.Find(m_layer);
                return r == null ? ObjectId.Null : r.Id;
            }
        }

        public void SetLayerId(ObjectId layerId, bool doSubents)
        {
            // The doSubents argument is ignored in this stub.
            var r = layerId.Target as LayerTableRecord;
            if (r == null) throw new Runtime.Exception(ErrorStatus.InvalidInput, "not a layer");
            Layer = r.Name;
        }

        /// <summary>1-255 a colour index, 256 by layer, 0 by block.</summary>
        public int ColorIndex
        {
            get { return m_colorIndex; }
            set { m_colorIndex = value; }
        }

        public bool Visible { get { return m_visible; } set { m_visible = value; } }

        public ObjectId BlockId { get { return OwnerId; } }

        public string BlockName
        {
            get { var b = OwnerId.Target as BlockTableRecord; return b == null ? string.Empty : b.Name; }
        }

        /// <summary>
        /// Types that keep no points of their own here (DBPoint, MLeader, Viewport, Polyline2d,
        /// Polyline3d) get a zero-size box at the origin from this property. AutoCAD reports their
        /// real geometry.
        /// </summary>
        public virtual Extents3d GeometricExtents
        {
            get { return Extents3d.Of(Points); }
        }

        /// <summary>Points that bound the entity.</summary>
        internal virtual IEnumerable<Point3d> Points { get { yield break; } }

        /// <summary>
        /// This base body does nothing, so DBPoint, MLeader, Viewport, Polyline2d and Polyline3d
        /// are left unmoved by a transformation here. AutoCAD transforms them.
        /// </summary>
        public virtual void TransformBy(Matrix3d transform) { }

        /// <summary>
        /// Every type except Polyline and BlockReference throws here. AutoCAD explodes further
        /// types, for example an MText into single-line texts.
        /// </summary>
        public virtual void Explode(DBObjectCollection entitySet)
        {
            throw new Runtime.Exception(ErrorStatus.NotApplicable, GetType().Name + " does not explode");
        }

        internal override string Describe()
        {
            string s = GetType().Name + " layer=" + m_layer;
            try
            {
                var e = GeometricExtents;
                s += " extents=" + e;
            }
            catch (System.Exception) { }
            return s;
        }

        /// <summary>
        /// Text extents in this stub are an estimate: each character counts as 0.7 of the height,
        /// or the full height when its code is above 0x2E80. AutoCAD measures text with the font of
        /// its text style.
        /// </summary>
        internal static double TextWidth(string s, double height)
        {
            double w = 0;
            foreach (char c in s ?? string.Empty) w += c > 0x2E80 ? height : height * 0.7;
            return w;
        }
    }

    public abstract class Curve : Entity
    {
        public virtual Point3d StartPoint { get { return Point3d.Origin; } set { } }

        public virtual Point3d EndPoint { get { return Point3d.Origin; } set { } }

        public virtual bool Closed { get { return false; } set { } }

        public virtual Point3d GetPointAtDist(double dist)
        {
            throw new Runtime.Exception(ErrorStatus.NotApplicable, GetType().Name);
        }
    }

    public class Line : Curve
    {
        internal Point3d m_start, m_end;

        public Line() { }

        public Line(Point3d start, Point3d end) { m_start = start; m_end = end; }

        public override Point3d StartPoint { get { return m_start; } set { m_start = value; } }
        public override Point3d EndPoint { get { return m_end; } set { m_end = value; } }

        public double Length { get { return m_start.DistanceTo(m_end); } }

        internal override IEnumerable<Point3d> Points { get { yield return m_start; yield return m_end; } }

        public override void TransformBy(Matrix3d m) { m_start = m_start.TransformBy(m); m_end = m_end.TransformBy(m); }

        public override Point3d GetPointAtDist(double dist)
        {
            double l = Length;
            if (dist < 0 || dist > l + 1e-9) throw new Runtime.Exception(ErrorStatus.InvalidInput, "distance out of range");
            return l == 0 ? m_start : m_start + (m_end - m_start) * (dist / l);
        }

        internal override string Describe() { return "Line " + m_start + "-" + m_end + " layer=" + m_layer; }
    }

    public class Polyline : Curve
    {
        internal List<double> m_vertices = new List<double>(); // x, y, bulge, startWidth, endWidth per vertex
        internal bool m_closed;
        internal double m_elevation;

        public int NumberOfVertices { get { return m_vertices.Count / 5; } }

        public override bool Closed { get { return m_closed; } set { m_closed = value; } }

        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth)
        {
            m_vertices.InsertRange(Math.Min(index, NumberOfVertices) * 5, new[] { pt.X, pt.Y, bulge, startWidth, endWidth });
        }

        public Point3d GetPoint3dAt(int index) { return new Point3d(m_vertices[index * 5], m_vertices[index * 5 + 1], m_elevation); }
        public double GetBulgeAt(int index) { return m_vertices[index * 5 + 2]; }
        public double GetStartWidthAt(int index) { return m_vertices[index * 5 + 3]; }
        public double GetEndWidthAt(int index) { return m_vertices[index * 5 + 4]; }

        private void SetPointAt(int index, Point3d p)
        {
            m_vertices[index * 5] = p.X;
            m_vertices[index * 5 + 1] = p.Y;
        }

        public override Point3d StartPoint
        {
            get { return NumberOfVertices == 0 ? Point3d.Origin : GetPoint3dAt(0); }
            set { if (NumberOfVertices > 0) SetPointAt(0, value); }
        }

        public override Point3d EndPoint
        {
            get { return NumberOfVertices == 0 ? Point3d.Origin : (m_closed ? GetPoint3dAt(0) : GetPoint3dAt(NumberOfVertices - 1)); }
            set { if (NumberOfVertices > 0) SetPointAt(m_closed ? 0 : NumberOfVertices - 1, value); }
        }

        internal override IEnumerable<Point3d> Points
        {
            get { for (int i = 0; i < NumberOfVertices; i++) yield return GetPoint3dAt(i); }
        }

        private IEnumerable<Tuple<Point3d, Point3d>> Segments
        {
            get
            {
                int n = NumberOfVertices;
                for (int i = 0; i + 1 < n; i++) yield return Tuple.Create(GetPoint3dAt(i), GetPoint3dAt(i + 1));
                if (m_closed && n > 1) yield return Tuple.Create(GetPoint3dAt(n - 1), GetPoint3dAt(0));
            }
        }

        public override void TransformBy(Matrix3d m)
        {
            // Only vertex X and Y move here; bulges, widths and elevation stay as they were.
            // AutoCAD also negates bulges under a mirroring transformation.
            for (int i = 0; i < NumberOfVertices; i++) SetPointAt(i, GetPoint3dAt(i).TransformBy(m));
        }

        /// <summary>Point at a distance along the polyline (segments taken as straight).</summary>
        public override Point3d GetPointAtDist(double dist)
        {
            double left = dist;
            foreach (var s in Segments)
            {
                double l = s.Item1.DistanceTo(s.Item2);
                if (left <= l) return l == 0 ? s.Item1 : s.Item1 + (s.Item2 - s.Item1) * (left / l);
                left -= l;
            }
            throw new Runtime.Exception(ErrorStatus.InvalidInput, "distance out of range");
        }

        /// <summary>Straight segments become lines; bulged ones arcs.</summary>
        public override void Explode(DBObjectCollection entitySet)
        {
            int i = 0;
            foreach (var s in Segments)
            {
                double bulge = GetBulgeAt(i++);
                Entity piece;
                if (bulge == 0)
                {
                    piece = new Line(s.Item1, s.Item2);
                }
                else
                {
                    double chord = s.Item1.DistanceTo(s.Item2);
                    double theta = 4 * Math.Atan(bulge);
                    double r = chord / (2 * Math.Sin(Math.Abs(theta) / 2));
                    double mx = (s.Item1.X + s.Item2.X) / 2, my = (s.Item1.Y + s.Item2.Y) / 2;
                    double d = r * Math.Cos(theta / 2) * Math.Sign(bulge);
                    double ux = -(s.Item2.Y - s.Item1.Y) / chord, uy = (s.Item2.X - s.Item1.X) / chord;
                    var c = new Point3d(mx + ux * d, my + uy * d, m_elevation);
                    double a1 = Math.Atan2(s.Item1.Y - c.Y, s.Item1.X - c.X), a2 = Math.Atan2(s.Item2.Y - c.Y, s.Item2.X - c.X);
                    var arc = new Arc { Center = c, Radius = Math.Abs(r) };
                    if (bulge > 0) { arc.StartAngle = a1; arc.EndAngle = a2; } else { arc.StartAngle = a2; arc.EndAngle = a1; }
                    piece = arc;
                }
                piece.m_layer = m_layer;
                piece.m_colorIndex = m_colorIndex;
                entitySet.Add(piece);
            }
        }

        internal override void CopyLists() { m_vertices = new List<double>(m_vertices); }

        internal override string Describe()
        {
            return "Polyline " + string.Join(" ", Points.Select(p => p.ToString())) + (m_closed ? " closed" : "") + " layer=" + m_layer;
        }
    }

    public class Polyline2d : Curve { }

    public class Polyline3d : Curve { }

    public class Circle : Curve
    {
        internal Point3d m_center;
        internal double m_radius;

        public Point3d Center { get { return m_center; } set { m_center = value; } }
        public double Radius { get { return m_radius; } set { m_radius = value; } }

        public override Point3d StartPoint { get { return m_center + new Vector3d(m_radius, 0, 0); } set { } }
        public override Point3d EndPoint { get { return StartPoint; } set { } }
        public override bool Closed { get { return true; } set { } }

        internal override IEnumerable<Point3d> Points
        {
            get
            {
                yield return m_center + new Vector3d(-m_radius, -m_radius, 0);
                yield return m_center + new Vector3d(m_radius, m_radius, 0);
            }
        }

        public override void TransformBy(Matrix3d m) { m_center = m_center.TransformBy(m); m_radius *= m.ScaleFactor; }

        public override Point3d GetPointAtDist(double dist)
        {
            double a = m_radius == 0 ? 0 : dist / m_radius;
            return m_center + new Vector3d(m_radius * Math.Cos(a), m_radius * Math.Sin(a), 0);
        }

        internal override string Describe() { return "Circle center=" + m_center + " r=" + m_radius + " layer=" + m_layer; }
    }

    public class Arc : Curve
    {
        internal Point3d m_center;
        internal double m_radius, m_startAngle, m_endAngle;

        public Point3d Center { get { return m_center; } set { m_center = value; } }
        public double Radius { get { return m_radius; } set { m_radius = value; } }
        public double StartAngle { get { return m_startAngle; } set { m_startAngle = value; } }
        public double EndAngle { get { return m_endAngle; } set { m_endAngle = value; } }

        private double Sweep
        {
            get { double s = m_endAngle - m_startAngle; while (s < 0) s += 2 * Math.PI; return s; }
        }

        private Point3d At(double a) { return m_center + new Vector3d(m_radius * Math.Cos(a), m_radius * Math.Sin(a), 0); }

        public override Point3d StartPoint { get { return At(m_startAngle); } set { } }
        public override Point3d EndPoint { get { return At(m_endAngle); } set { } }

        internal override IEnumerable<Point3d> Points
        {
            get { for (int i = 0; i <= 32; i++) yield return At(m_startAngle + Sweep * i / 32); }
        }

        public override void TransformBy(Matrix3d m)
        {
            double rot = m.RotationZ;
            m_center = m_center.TransformBy(m);
            m_radius *= m.ScaleFactor;
            m_startAngle += rot;
            m_endAngle += rot;
        }

        public override Point3d GetPointAtDist(double dist)
        {
            return At(m_startAngle + (m_radius == 0 ? 0 : dist / m_radius));
        }

        internal override string Describe() { return "Arc center=" + m_center + " r=" + m_radius + " angles=" + m_startAngle + ".." + m_endAngle + " layer=" + m_layer; }
    }

    /// <summary>
    /// Ellipse does not override StartPoint, EndPoint or Closed here, so they give the origin and
    /// false. AutoCAD returns points on the ellipse and reports a full ellipse as closed.
    /// </summary>
    public class Ellipse : Curve
    {
        internal Point3d m_center;
        internal Vector3d m_normal = Vector3d.ZAxis, m_majorAxis = Vector3d.XAxis;
        internal double m_ratio = 1, m_startParam, m_endParam = 2 * Math.PI;

        public void Set(Point3d center, Vector3d unitNormal, Vector3d majorAxis, double radiusRatio, double startAngle, double endAngle)
        {
            m_center = center;
            m_normal = unitNormal;
            m_majorAxis = majorAxis;
            m_ratio = radiusRatio;
            m_startParam = startAngle;
            m_endParam = endAngle;
        }

        internal override IEnumerable<Point3d> Points
        {
            get
            {
                double a = m_majorAxis.Length, b = a * m_ratio, rot = Math.Atan2(m_majorAxis.Y, m_majorAxis.X);
                double sweep = m_endParam - m_startParam;
                if (sweep <= 0) sweep += 2 * Math.PI;
                for (int i = 0; i <= 32; i++)
                {
                    double t = m_startParam + sweep * i / 32;
                    double x = a * Math.Cos(t), y = b * Math.Sin(t);
                    yield return m_center + new Vector3d(x * Math.Cos(rot) - y * Math.Sin(rot), x * Math.Sin(rot) + y * Math.Cos(rot), 0);
                }
            }
        }

        public override void TransformBy(Matrix3d m) { m_center = m_center.TransformBy(m); m_majorAxis = m_majorAxis.TransformBy(m); }
    }

    public class DBText : Entity
    {
        internal Point3d m_position, m_alignmentPoint;
        internal double m_height = 2.5, m_rotation, m_widthFactor = 1;
        internal TextHorizontalMode m_horizontalMode;
        internal string m_text = string.Empty;
        internal long m_textStyleId;

        public Point3d Position { get { return m_position; } set { m_position = value; } }
        public Point3d AlignmentPoint { get { return m_alignmentPoint; } set { m_alignmentPoint = value; } }
        public double Height { get { return m_height; } set { m_height = value; } }
        public double Rotation { get { return m_rotation; } set { m_rotation = value; } }
        public TextHorizontalMode HorizontalMode { get { return m_horizontalMode; } set { m_horizontalMode = value; } }
        public string TextString { get { return m_text; } set { m_text = value ?? string.Empty; } }

        public ObjectId TextStyle
        {
            get { return new ObjectId(m_textStyleId); }
            set { m_textStyleId = value.OldId; }
        }

        internal override IEnumerable<long> ReferencedIds { get { if (m_textStyleId != 0) yield return m_textStyleId; } }

        internal override void RemapIds(Func<long, long> refs, Func<long, long> owned) { base.RemapIds(refs, owned); m_textStyleId = refs(m_textStyleId); }

        internal override IEnumerable<Point3d> Points
        {
            get
            {
                double w = TextWidth(m_text, m_height) * m_widthFactor;
                Point3d basePt = m_position;
                if (m_horizontalMode == TextHorizontalMode.TextCenter || m_horizontalMode == TextHorizontalMode.TextMid)
                    basePt = m_alignmentPoint + new Vector3d(-w / 2, m_horizontalMode == TextHorizontalMode.TextMid ? -m_height / 2 : 0, 0);
                else if (m_horizontalMode == TextHorizontalMode.TextRight)
                    basePt = m_alignmentPoint + new Vector3d(-w, 0, 0);
                var rot = Matrix3d.Rotation(m_rotation, Vector3d.ZAxis, basePt);
                yield return basePt;
                yield return (basePt + new Vector3d(w, 0, 0)).TransformBy(rot);
                yield return (basePt + new Vector3d(w, m_height, 0)).TransformBy(rot);
                yield return (basePt + new Vector3d(0, m_height, 0)).TransformBy(rot);
            }
        }

        public override void TransformBy(Matrix3d m)
        {
            m_position = m_position.TransformBy(m);
            m_alignmentPoint = m_alignmentPoint.TransformBy(m);
            m_height *= m.ScaleFactor;
            m_rotation += m.RotationZ;
        }

        internal override string Describe() { return GetType().Name + " \"" + m_text + "\" at " + m_position + " h=" + m_height + " layer=" + m_layer; }
    }

    public class AttributeReference : DBText
    {
        internal string m_tag = string.Empty;

        public string Tag { get { return m_tag; } set { m_tag = value ?? string.Empty; } }

        internal override string Describe() { return "Attribute " + m_tag + "=\"" + m_text + "\""; }
    }

    public class MText : Entity
    {
        internal Point3d m_location;
        internal AttachmentPoint m_attachment = AttachmentPoint.TopLeft;
        internal string m_contents = string.Empty;
        internal double m_textHeight = 2.5, m_width, m_rotation;
        internal long m_textStyleId;

        public Point3d Location { get { return m_location; } set { m_location = value; } }
        public AttachmentPoint Attachment { get { return m_attachment; } set { m_attachment = value; } }
        public string Contents { get { return m_contents; } set { m_contents = value ?? string.Empty; } }
        public double TextHeight { get { return m_textHeight; } set { m_textHeight = value; } }
        public double Width { get { return m_width; } set { m_width = value; } }
        public double Rotation { get { return m_rotation; } set { m_rotation = value; } }

        public ObjectId TextStyle
        {
            get { return new ObjectId(m_textStyleId); }
            set { m_textStyleId = value.OldId; }
        }

        /// <summary>The contents without formatting codes; paragraphs (\P) become line breaks.</summary>
        public string Text
        {
            get
            {
                string s = m_contents.Replace("\\P", "\n");
                s = Regex.Replace(s, @"\\[A-Za-z][^;\\{}]*;", "");
                return s.Replace("{", "").Replace("}", "");
            }
        }

        private string[] Lines { get { return Text.Split('\n'); } }

        public double ActualHeight
        {
            get { int n = Lines.Length; return n * m_textHeight + (n - 1) * m_textHeight * 2.0 / 3.0; }
        }

        public double ActualWidth
        {
            get
            {
                double w = Lines.Max(l => TextWidth(l, m_textHeight));
                return m_width > 0 ? Math.Min(w, m_width) : w;
            }
        }

        internal override IEnumerable<long> ReferencedIds { get { if (m_textStyleId != 0) yield return m_textStyleId; } }

        internal override void RemapIds(Func<long, long> refs, Func<long, long> owned) { base.RemapIds(refs, owned); m_textStyleId = refs(m_textStyleId); }

        internal override IEnumerable<Point3d> Points
        {
            get
            {
                double w = m_width > 0 ? m_width : ActualWidth, h = ActualHeight;
                int a = (int)m_attachment;
                int col = a <= 9 ? (a - 1) % 3 : 0, row = a <= 9 ? (a - 1) / 3 : 2;
                var topLeft = m_location + new Vector3d(-w * col / 2.0, h * row / 2.0, 0);
                var rot = Matrix3d.Rotation(m_rotation, Vector3d.ZAxis, m_location);
                yield return topLeft.TransformBy(rot);
                yield return (topLeft + new Vector3d(w, 0, 0)).TransformBy(rot);
                yield return (topLeft + new Vector3d(w, -h, 0)).TransformBy(rot);
                yield return (topLeft + new Vector3d(0, -h, 0)).TransformBy(rot);
            }
        }

        public override void TransformBy(Matrix3d m)
        {
            double s = m.ScaleFactor;
            m_location = m_location.TransformBy(m);
            m_textHeight *= s;
            m_width *= s;
            m_rotation += m.RotationZ;
        }

        internal override string Describe() { return "MText \"" + Text.Replace("\n", "\\n") + "\" at " + m_location + " h=" + m_textHeight + " layer=" + m_layer; }
    }

    /// <summary>The attribute references of a block reference.</summary>
    public class AttributeCollection : IEnumerable
    {
        private readonly BlockReference m_owner;

        internal AttributeCollection(BlockReference owner) { m_owner = owner; }

        public int Count { get { return m_owner.m_attributes.Count; } }

        public IEnumerator GetEnumerator()
        {
            return m_owner.m_attributes.Select(id => new ObjectId(id)).ToList().GetEnumerator();
        }
    }

    public class BlockReference : Entity
    {
        internal Point3d m_position;
        internal long m_blockId;
        internal double m_rotation;
        internal Scale3d m_scale = new Scale3d(1);
        internal List<long> m_attributes = new List<long>();

        public BlockReference(Point3d position, ObjectId blockTableRecord)
        {
            m_position = position;
            m_blockId = blockTableRecord.OldId;
        }

        public Point3d Position { get { return m_position; } set { m_position = value; } }
        public double Rotation { get { return m_rotation; } set { m_rotation = value; } }
        public Scale3d ScaleFactors { get { return m_scale; } set { m_scale = value; } }

        public ObjectId BlockTableRecord
        {
            get { return new ObjectId(m_blockId); }
            set { m_blockId = value.OldId; }
        }

        /// <summary>The stand-in keeps no dynamic block variants: the block itself.</summary>
        public ObjectId DynamicBlockTableRecord { get { return BlockTableRecord; } }

        /// <summary>
        /// This stub always gives Null. AutoCAD returns the anonymous block that a dynamic block
        /// reference displays.
        /// </summary>
        public ObjectId AnonymousBlockTableRecord { get { return ObjectId.Null; } }

        public string Name
        {
            get { var b = DBObject.Lookup(m_blockId) as BlockTableRecord; return b == null ? string.Empty : b.Name; }
        }

        public AttributeCollection AttributeCollection { get { return new AttributeCollection(this); } }

        public override bool IsFromExternalReference
        {
            get { var b = DBObject.Lookup(m_blockId) as BlockTableRecord; return b != null && b.IsFromExternalReference; }
        }

        /// <summary>Block coordinates to world: move the block origin to Position, scale, rotate.</summary>
        public Matrix3d BlockTransform
        {
            get
            {
                var b = DBObject.Lookup(m_blockId) as BlockTableRecord;
                var origin = b == null ? Point3d.Origin : b.Origin;
                return Matrix3d.Displacement(m_position - Point3d.Origin)
                    * Matrix3d.Rotation(m_rotation, Vector3d.ZAxis, Point3d.Origin)
                    * Scaling(m_scale)
                    * Matrix3d.Displacement(Point3d.Origin - origin);
            }
        }

        private static Matrix3d Scaling(Scale3d s)
        {
            return Matrix3d.AxisScaling(s.X, s.Y, s.Z);
        }

        private IEnumerable<Entity> BlockEntities
        {
            get
            {
                var b = DBObject.Lookup(m_blockId) as BlockTableRecord;
                if (b == null) return Enumerable.Empty<Entity>();
                if (b.m_xrefDb != null) return b.m_xrefDb.ModelSpaceRecord.Entities;
                return b.Entities;
            }
        }

        public override Extents3d GeometricExtents
        {
            get
            {
                var m = BlockTransform;
                var pts = new List<Point3d>();
                foreach (var e in BlockEntities)
                {
                    if (e == this) continue;
                    var x = e.GeometricExtents;
                    x.TransformBy(m);
                    pts.Add(x.MinPoint);
                    pts.Add(x.MaxPoint);
                }
                foreach (var id in m_attributes)
                {
                    var a = DBObject.Lookup(id) as Entity;
                    if (a != null && !a.IsErased) { var x = a.GeometricExtents; pts.Add(x.MinPoint); pts.Add(x.MaxPoint); }
                }
                if (pts.Count == 0) pts.Add(m_position);
                return Extents3d.Of(pts);
            }
        }

        /// <summary>
        /// Same as GeometricExtents here. AutoCAD fits this box in the block's own coordinate
        /// system, so for a rotated reference it can be tighter than the world-aligned extents.
        /// </summary>
        public Extents3d GeometryExtentsBestFit() { return GeometricExtents; }

        public override void TransformBy(Matrix3d m)
        {
            var x = Vector3d.XAxis.TransformBy(m);
            var y = Vector3d.YAxis.TransformBy(m);
            bool mirrored = x.X * y.Y - x.Y * y.X < 0;
            // The block's own X axis after the transformation; a mirrored reference keeps it as a negative X scale.
            var bx = new Vector3d(Math.Cos(m_rotation), Math.Sin(m_rotation), 0).TransformBy(m);
            m_position = m_position.TransformBy(m);
            double s = m.ScaleFactor;
            m_rotation = mirrored ? Math.Atan2(-bx.Y, -bx.X) : Math.Atan2(bx.Y, bx.X);
            m_scale = new Scale3d(m_scale.X * s * (mirrored ? -1 : 1), m_scale.Y * s, m_scale.Z * s);
            foreach (var id in m_attributes)
            {
                var a = DBObject.Lookup(id) as Entity;
                if (a != null) a.TransformBy(m);
            }
        }

        /// <summary>Copies of the block's entities placed where the reference shows them.</summary>
        public override void Explode(DBObjectCollection entitySet)
        {
            var m = BlockTransform;
            foreach (var e in BlockEntities)
            {
                var c = (Entity)e.CloneObject();
                c.TransformBy(m);
                if (c.m_layer == "0") c.m_layer = m_layer;
                entitySet.Add(c);
            }
        }

        internal override IEnumerable<long> OwnedIds { get { return base.OwnedIds.Concat(m_attributes); } }

        internal override IEnumerable<long> ReferencedIds { get { yield return m_blockId; } }

        internal override void CopyLists() { m_attributes = new List<long>(m_attributes); }

        internal override void RemapIds(Func<long, long> refs, Func<long, long> owned)
        {
            base.RemapIds(refs, owned);
            m_attributes = RemapList(m_attributes, owned);
            m_blockId = refs(m_blockId);
        }

        internal override string Describe()
        {
            return "BlockReference \"" + Name + "\" at " + m_position + " scale=" + m_scale + " rot=" + m_rotation + " layer=" + m_layer
                + (m_attributes.Count > 0 ? " attrs=" + m_attributes.Count : "");
        }
    }

    public class Hatch : Entity
    {
        internal Point2d m_origin;

        public Point2d Origin { get { return m_origin; } set { m_origin = value; } }

        /// <summary>
        /// Hatch extents here come only from the pattern origin, and a transformation moves only
        /// that origin. AutoCAD measures and transforms the hatch boundary.
        /// </summary>
        internal override IEnumerable<Point3d> Points { get { yield return new Point3d(m_origin.X, m_origin.Y, 0); } }

        public override void TransformBy(Matrix3d m)
        {
            var p = new Point3d(m_origin.X, m_origin.Y, 0).TransformBy(m);
            m_origin = new Point2d(p.X, p.Y);
        }
    }

    public class MLeader : Entity { }

    public class DBPoint : Entity { }

    public class Viewport : Entity { }

    /// <summary>An image placed in the drawing: its definition, origin and the two edge vectors.</summary>
    public class RasterImage : Entity
    {
        internal long m_imageDefId;
        internal Point3d m_origin;
        internal Vector3d m_u = Vector3d.XAxis, m_v = Vector3d.YAxis;

        public ObjectId ImageDefId
        {
            get { return new ObjectId(m_imageDefId); }
            set { m_imageDefId = value.OldId; }
        }

        /// <summary>The image file (its definition's source file).</summary>
        public string Path
        {
            get { var d = DBObject.Lookup(m_imageDefId) as RasterImageDef; return d == null ? string.Empty : d.SourceFileName; }
        }

        internal override IEnumerable<Point3d> Points
        {
            get { yield return m_origin; yield return m_origin + m_u; yield return m_origin + m_v; yield return m_origin + m_u + new Vector3d(m_v.X, m_v.Y, m_v.Z); }
        }

        public override void TransformBy(Matrix3d m)
        {
            m_origin = m_origin.TransformBy(m);
            m_u = m_u.TransformBy(m);
            m_v = m_v.TransformBy(m);
        }

        internal override IEnumerable<long> ReferencedIds { get { yield return m_imageDefId; } }

        internal override void RemapIds(Func<long, long> refs, Func<long, long> owned) { base.RemapIds(refs, owned); m_imageDefId = refs(m_imageDefId); }

        internal override string Describe() { return "RasterImage " + Path + " at " + m_origin + " layer=" + m_layer; }
    }
}

namespace Autodesk.AutoCAD.DatabaseServices.Filters
{
    public struct SpatialFilterDefinition
    {
        public SpatialFilterDefinition(Point2dCollection points, Vector3d normal, double elevation, double frontClip, double backClip, bool enabled) : this()
        {
            Points = points;
            Normal = normal;
            Elevation = elevation;
            FrontClip = frontClip;
            BackClip = backClip;
            Enabled = enabled;
        }

        public Point2dCollection Points { get; private set; }
        public Vector3d Normal { get; private set; }
        public double Elevation { get; private set; }
        public double FrontClip { get; private set; }
        public double BackClip { get; private set; }
        public bool Enabled { get; private set; }
    }

    /// <summary>The clip boundary of a block reference, kept in its extension dictionary.</summary>
    public class SpatialFilter : DBObject
    {
        internal List<Point2d> m_points = new List<Point2d>();
        internal Vector3d m_normal = Vector3d.ZAxis;
        internal double m_elevation, m_frontClip, m_backClip;
        internal bool m_enabled;

        public SpatialFilterDefinition Definition
        {
            get
            {
                var pts = new Point2dCollection();
                foreach (var p in m_points) pts.Add(p);
                return new SpatialFilterDefinition(pts, m_normal, m_elevation, m_frontClip, m_backClip, m_enabled);
            }
            set
            {
                m_points = value.Points == null ? new List<Point2d>() : value.Points.ToList();
                m_normal = value.Normal;
                m_elevation = value.Elevation;
                m_frontClip = value.FrontClip;
                m_backClip = value.BackClip;
                m_enabled = value.Enabled;
            }
        }

        internal override void CopyLists() { m_points = new List<Point2d>(m_points); }

        internal override string Describe() { return "SpatialFilter " + string.Join(" ", m_points.Select(p => p.ToString())); }
    }
}
