// Stand-in for the CAD host's managed API (Autodesk.AutoCAD.Geometry): points, vectors, scales and
// 4x4 transformation matrices with the arithmetic the plug-in uses.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Geometry
{
    public struct Point2d
    {
        private readonly double m_x, m_y;

        public Point2d(double x, double y) { m_x = x; m_y = y; }

        public double X { get { return m_x; } }
        public double Y { get { return m_y; } }

        public double[] ToArray() { return new[] { m_x, m_y }; }

        public Vector2d GetVectorTo(Point2d p) { return new Vector2d(p.m_x - m_x, p.m_y - m_y); }

        public override string ToString() { return string.Format("({0},{1})", m_x, m_y); }
    }

    public struct Vector2d
    {
        private readonly double m_x, m_y;

        public Vector2d(double x, double y) { m_x = x; m_y = y; }

        public double X { get { return m_x; } }
        public double Y { get { return m_y; } }

        /// <summary>Angle from the X axis, 0..2π.</summary>
        public double Angle
        {
            get
            {
                double a = Math.Atan2(m_y, m_x);
                return a < 0 ? a + 2 * Math.PI : a;
            }
        }

        /// <summary>Unsigned angle between the two vectors, 0..π.</summary>
        public double GetAngleTo(Vector2d v)
        {
            double l = Math.Sqrt((m_x * m_x + m_y * m_y) * (v.m_x * v.m_x + v.m_y * v.m_y));
            if (l == 0) return 0;
            return Math.Acos(Math.Max(-1, Math.Min(1, (m_x * v.m_x + m_y * v.m_y) / l)));
        }
    }

    public struct Point3d
    {
        private readonly double m_x, m_y, m_z;

        public Point3d(double x, double y, double z) { m_x = x; m_y = y; m_z = z; }

        public Point3d(double[] xyz)
        {
            m_x = xyz.Length > 0 ? xyz[0] : 0;
            m_y = xyz.Length > 1 ? xyz[1] : 0;
            m_z = xyz.Length > 2 ? xyz[2] : 0;
        }

        public static Point3d Origin { get { return new Point3d(0, 0, 0); } }

        public double X { get { return m_x; } }
        public double Y { get { return m_y; } }
        public double Z { get { return m_z; } }

        public double DistanceTo(Point3d p) { return (p - this).Length; }

        public double[] ToArray() { return new[] { m_x, m_y, m_z }; }

        public Point3d TransformBy(Matrix3d m) { return m.Apply(this); }

        public static Vector3d operator -(Point3d a, Point3d b) { return new Vector3d(a.m_x - b.m_x, a.m_y - b.m_y, a.m_z - b.m_z); }
        public static Point3d operator +(Point3d a, Vector3d v) { return new Point3d(a.m_x + v.X, a.m_y + v.Y, a.m_z + v.Z); }
        public static Point3d operator -(Point3d a, Vector3d v) { return new Point3d(a.m_x - v.X, a.m_y - v.Y, a.m_z - v.Z); }
        public static bool operator ==(Point3d a, Point3d b) { return a.m_x == b.m_x && a.m_y == b.m_y && a.m_z == b.m_z; }
        public static bool operator !=(Point3d a, Point3d b) { return !(a == b); }

        public override bool Equals(object obj) { return obj is Point3d && (Point3d)obj == this; }
        public override int GetHashCode() { return m_x.GetHashCode() ^ (m_y.GetHashCode() * 397) ^ (m_z.GetHashCode() * 17); }
        public override string ToString() { return string.Format("({0},{1},{2})", m_x, m_y, m_z); }
    }

    public struct Vector3d
    {
        private readonly double m_x, m_y, m_z;

        public Vector3d(double x, double y, double z) { m_x = x; m_y = y; m_z = z; }

        public static Vector3d XAxis { get { return new Vector3d(1, 0, 0); } }
        public static Vector3d YAxis { get { return new Vector3d(0, 1, 0); } }
        public static Vector3d ZAxis { get { return new Vector3d(0, 0, 1); } }

        public double X { get { return m_x; } }
        public double Y { get { return m_y; } }
        public double Z { get { return m_z; } }

        public double Length { get { return Math.Sqrt(m_x * m_x + m_y * m_y + m_z * m_z); } }

        /// <summary>Unsigned angle between the two vectors, 0..π.</summary>
        public double GetAngleTo(Vector3d v)
        {
            double l = Length * v.Length;
            if (l == 0) return 0;
            double c = (m_x * v.m_x + m_y * v.m_y + m_z * v.m_z) / l;
            return Math.Acos(Math.Max(-1, Math.Min(1, c)));
        }

        public Vector3d TransformBy(Matrix3d m) { return m.ApplyVector(this); }

        public static Vector3d operator *(Vector3d v, double s) { return new Vector3d(v.m_x * s, v.m_y * s, v.m_z * s); }
        public static Vector3d operator -(Vector3d v) { return new Vector3d(-v.m_x, -v.m_y, -v.m_z); }
    }

    public struct Scale3d
    {
        private readonly double m_x, m_y, m_z;

        public Scale3d(double s) : this(s, s, s) { }
        public Scale3d(double x, double y, double z) { m_x = x; m_y = y; m_z = z; }

        public Scale3d(double[] factors) : this(factors[0], factors[1], factors[2]) { }

        public double X { get { return m_x; } }
        public double Y { get { return m_y; } }
        public double Z { get { return m_z; } }

        public double[] ToArray() { return new[] { m_x, m_y, m_z }; }

        public override string ToString() { return string.Format("({0},{1},{2})", m_x, m_y, m_z); }
    }

    public class Line3d
    {
        public Line3d(Point3d p1, Point3d p2) { StartPoint = p1; EndPoint = p2; }

        public Point3d StartPoint { get; private set; }
        public Point3d EndPoint { get; private set; }
    }

    /// <summary>
    /// Row-major 4x4 matrix. The default value (new Matrix3d()) is the identity.
    /// </summary>
    public struct Matrix3d
    {
        private readonly double[] m;

        private Matrix3d(double[] e) { m = e; }

        private double this[int r, int c] { get { return m == null ? (r == c ? 1 : 0) : m[r * 4 + c]; } }

        public static Matrix3d Identity { get { return new Matrix3d(null); } }

        public static Matrix3d Displacement(Vector3d v)
        {
            return new Matrix3d(new double[] { 1, 0, 0, v.X, 0, 1, 0, v.Y, 0, 0, 1, v.Z, 0, 0, 0, 1 });
        }

        public static Matrix3d Scaling(double s, Point3d center)
        {
            return new Matrix3d(new double[] { s, 0, 0, center.X * (1 - s), 0, s, 0, center.Y * (1 - s), 0, 0, s, center.Z * (1 - s), 0, 0, 0, 1 });
        }

        internal static Matrix3d AxisScaling(double sx, double sy, double sz)
        {
            return new Matrix3d(new double[] { sx, 0, 0, 0, 0, sy, 0, 0, 0, 0, sz, 0, 0, 0, 0, 1 });
        }

        /// <summary>Rotation by angle (radians) about an axis through center.</summary>
        public static Matrix3d Rotation(double angle, Vector3d axis, Point3d center)
        {
            double l = axis.Length;
            double x = axis.X / l, y = axis.Y / l, z = axis.Z / l;
            double c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c;
            var r = new double[]
            {
                t * x * x + c,     t * x * y - s * z, t * x * z + s * y, 0,
                t * x * y + s * z, t * y * y + c,     t * y * z - s * x, 0,
                t * x * z - s * y, t * y * z + s * x, t * z * z + c,     0,
                0, 0, 0, 1
            };
            var rot = new Matrix3d(r);
            return Displacement(center - Point3d.Origin) * rot * Displacement(Point3d.Origin - center);
        }

        /// <summary>Mirroring in the plane through the line, perpendicular to the XY plane.</summary>
        public static Matrix3d Mirroring(Line3d line)
        {
            Vector3d d = line.EndPoint - line.StartPoint;
            double l = Math.Sqrt(d.X * d.X + d.Y * d.Y);
            double nx = -d.Y / l, ny = d.X / l;
            var r = new double[]
            {
                1 - 2 * nx * nx, -2 * nx * ny, 0, 0,
                -2 * nx * ny, 1 - 2 * ny * ny, 0, 0,
                0, 0, 1, 0,
                0, 0, 0, 1
            };
            Point3d p = line.StartPoint;
            return Displacement(p - Point3d.Origin) * new Matrix3d(r) * Displacement(Point3d.Origin - p);
        }

        public static Matrix3d operator *(Matrix3d a, Matrix3d b)
        {
            var r = new double[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                {
                    double s = 0;
                    for (int k = 0; k < 4; k++) s += a[i, k] * b[k, j];
                    r[i * 4 + j] = s;
                }
            return new Matrix3d(r);
        }

        public Matrix3d Inverse()
        {
            // Gauss-Jordan on [A|I].
            var a = new double[4, 8];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++) { a[i, j] = this[i, j]; a[i, j + 4] = i == j ? 1 : 0; }
            for (int c = 0; c < 4; c++)
            {
                int p = c;
                for (int r = c + 1; r < 4; r++) if (Math.Abs(a[r, c]) > Math.Abs(a[p, c])) p = r;
                if (Math.Abs(a[p, c]) < 1e-300) throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput);
                for (int j = 0; j < 8; j++) { double t = a[c, j]; a[c, j] = a[p, j]; a[p, j] = t; }
                double d = a[c, c];
                for (int j = 0; j < 8; j++) a[c, j] /= d;
                for (int r = 0; r < 4; r++)
                {
                    if (r == c) continue;
                    double f = a[r, c];
                    for (int j = 0; j < 8; j++) a[r, j] -= f * a[c, j];
                }
            }
            var res = new double[16];
            for (int i = 0; i < 4; i++) for (int j = 0; j < 4; j++) res[i * 4 + j] = a[i, j + 4];
            return new Matrix3d(res);
        }

        internal Point3d Apply(Point3d p)
        {
            if (m == null) return p;
            return new Point3d(
                this[0, 0] * p.X + this[0, 1] * p.Y + this[0, 2] * p.Z + this[0, 3],
                this[1, 0] * p.X + this[1, 1] * p.Y + this[1, 2] * p.Z + this[1, 3],
                this[2, 0] * p.X + this[2, 1] * p.Y + this[2, 2] * p.Z + this[2, 3]);
        }

        internal Vector3d ApplyVector(Vector3d v)
        {
            if (m == null) return v;
            return new Vector3d(
                this[0, 0] * v.X + this[0, 1] * v.Y + this[0, 2] * v.Z,
                this[1, 0] * v.X + this[1, 1] * v.Y + this[1, 2] * v.Z,
                this[2, 0] * v.X + this[2, 1] * v.Y + this[2, 2] * v.Z);
        }

        /// <summary>Uniform scale factor of the matrix (length of the transformed X axis).</summary>
        internal double ScaleFactor { get { return ApplyVector(Vector3d.XAxis).Length; } }

        /// <summary>Rotation in the XY plane that the matrix gives the X axis.</summary>
        internal double RotationZ
        {
            get { Vector3d x = ApplyVector(Vector3d.XAxis); return Math.Atan2(x.Y, x.X); }
        }
    }

    public class Point2dCollection : IEnumerable<Point2d>
    {
        private readonly List<Point2d> m_items;

        public Point2dCollection() { m_items = new List<Point2d>(); }
        public Point2dCollection(int capacity) { m_items = new List<Point2d>(capacity); }

        public int Count { get { return m_items.Count; } }
        public Point2d this[int index] { get { return m_items[index]; } }

        public int Add(Point2d p) { m_items.Add(p); return m_items.Count - 1; }

        public IEnumerator<Point2d> GetEnumerator() { return m_items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return m_items.GetEnumerator(); }
    }

    public class Point3dCollection : IEnumerable<Point3d>
    {
        private readonly List<Point3d> m_items = new List<Point3d>();

        public int Count { get { return m_items.Count; } }
        public Point3d this[int index] { get { return m_items[index]; } }

        public int Add(Point3d p) { m_items.Add(p); return m_items.Count - 1; }

        public IEnumerator<Point3d> GetEnumerator() { return m_items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return m_items.GetEnumerator(); }
    }
}
