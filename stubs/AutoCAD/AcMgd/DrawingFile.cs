// Stand-in for the CAD host's drawing file reader/writer. The stand-in saves drawings in its own text format:
//
//   ACAD-STANDIN-DRAWING 1                      first line (after the version code of an older-format SaveAs); any other file (a real .dwg) is not read
//   H <name>=<value>                            header values of the Database (fields m_...)
//   O <handle> <type>                           starts an object: its handle and class (Autodesk.AutoCAD.DatabaseServices...)
//   F <name>=<value>                            one field of that object
//   END
//
// Values: numbers in invariant culture; bool True/False; enums by name; points/vectors/scales "x,y,z"; 2D points
// "x,y"; strings with \\, \n, \r escaped; object ids as the handle of the object in the same drawing (0 = none);
// id lists "h1,h2,..."; id dictionaries "key\th1\tkey\th2..." (tab-separated, keys escaped); number lists "a,b,...";
// 2D point lists "x,y;x,y;...". Fields marked [NonSerialized] (open state, loaded xref drawings) are not saved.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD
{
    public static class DrawingFile
    {
        public const string Magic = "ACAD-STANDIN-DRAWING 1";

        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        private static IEnumerable<FieldInfo> Fields(Type t)
        {
            var list = new List<FieldInfo>();
            for (; t != null && t != typeof(object) && t != typeof(DisposableWrapper); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || f.Name == "m_id" || f.Name == "m_handle") continue;
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType) || f.FieldType == typeof(Database)) continue;
                    list.Add(f);
                }
            }
            return list;
        }

        private static bool IsIdField(FieldInfo f)
        {
            return f.FieldType == typeof(long) && f.Name.EndsWith("Id", StringComparison.Ordinal);
        }

        internal static void Write(Database db, string fileName)
        {
            Func<long, long> handleOf = id =>
            {
                var o = id == 0 ? null : DBObject.Lookup(id);
                return o != null && o.Database == db ? o.Handle.Value : 0;
            };
            var sb = new StringBuilder();
            sb.AppendLine(string.IsNullOrEmpty(db.m_version) ? Magic : db.m_version + " " + Magic);
            foreach (var f in typeof(Database).GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.Name.StartsWith("m_") && !f.IsInitOnly))
            {
                if (f.FieldType == typeof(string) && f.Name == "m_filename") continue;
                string v = Format(f, f.GetValue(db), handleOf);
                if (v != null) sb.Append("H ").Append(f.Name).Append('=').AppendLine(v);
            }
            foreach (var o in db.Objects.OrderBy(o => o.Handle.Value))
            {
                if (o.IsErased) continue;
                sb.Append("O ").Append(o.Handle.Value.ToString(Inv)).Append(' ').AppendLine(o.GetType().FullName);
                foreach (var f in Fields(o.GetType()))
                {
                    string v = Format(f, f.GetValue(o), handleOf);
                    if (v != null) sb.Append("F ").Append(f.Name).Append('=').AppendLine(v);
                }
            }
            sb.AppendLine("END");
            File.WriteAllText(fileName, sb.ToString(), new UTF8Encoding(false));
        }

        /// <summary>Fills an empty database from the file; false when the file is not a stand-in drawing.</summary>
        internal static bool Read(Database db, string fileName)
        {
            string[] lines;
            try { lines = File.ReadAllLines(fileName, Encoding.UTF8); }
            catch (IOException) { return false; }
            if (lines.Length == 0 || !lines[0].EndsWith(Magic)) return false;

            // Pass 1: create the objects so that handles can be turned into ids.
            var objects = new List<KeyValuePair<DBObject, List<string>>>();
            var header = new List<string>();
            var byHandle = new Dictionary<long, DBObject>();
            List<string> current = null;
            var asm = typeof(Database).Assembly;
            foreach (var line in lines.Skip(1))
            {
                if (line.StartsWith("H ")) header.Add(line.Substring(2));
                else if (line.StartsWith("O "))
                {
                    var parts = line.Substring(2).Split(' ');
                    var type = asm.GetType(parts[1]);
                    if (type == null) { current = null; continue; }
                    var o = (DBObject)FormatterServices.GetUninitializedObject(type);
                    long handle = long.Parse(parts[0], Inv);
                    o.m_handle = handle;
                    DBObject.Register(o);
                    byHandle[handle] = o;
                    current = new List<string>();
                    objects.Add(new KeyValuePair<DBObject, List<string>>(o, current));
                }
                else if (line.StartsWith("F ") && current != null) current.Add(line.Substring(2));
            }
            Func<long, long> idOf = h => { DBObject o; return h != 0 && byHandle.TryGetValue(h, out o) ? o.ObjectId.OldId : 0; };

            // Pass 2: fields.
            foreach (var kv in objects)
            {
                var fields = Fields(kv.Key.GetType()).ToDictionary(f => f.Name);
                foreach (var entry in kv.Value)
                {
                    int eq = entry.IndexOf('=');
                    FieldInfo f;
                    if (eq < 0 || !fields.TryGetValue(entry.Substring(0, eq), out f)) continue;
                    f.SetValue(kv.Key, Parse(f, entry.Substring(eq + 1), idOf));
                }
                foreach (var f in fields.Values.Where(f => f.GetValue(kv.Key) == null && !f.FieldType.IsValueType))
                {
                    if (f.FieldType == typeof(string)) f.SetValue(kv.Key, string.Empty);
                    else if (f.FieldType.GetConstructor(Type.EmptyTypes) != null) f.SetValue(kv.Key, Activator.CreateInstance(f.FieldType));
                }
            }
            foreach (var entry in header)
            {
                int eq = entry.IndexOf('=');
                var f = typeof(Database).GetField(entry.Substring(0, eq), BindingFlags.Instance | BindingFlags.NonPublic);
                if (f != null && !f.IsInitOnly) f.SetValue(db, Parse(f, entry.Substring(eq + 1), idOf));
            }
            foreach (var kv in objects) db.Attach(kv.Key);
            return true;
        }

        private static string Esc(string s)
        {
            return (s ?? string.Empty).Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r").Replace("\t", "\\t");
        }

        private static string Unesc(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    char n = s[++i];
                    sb.Append(n == 'n' ? '\n' : n == 'r' ? '\r' : n == 't' ? '\t' : n);
                }
                else sb.Append(c);
            }
            return sb.ToString();
        }

        private static string D(double d) { return d.ToString("R", Inv); }

        private static string Format(FieldInfo f, object v, Func<long, long> handleOf)
        {
            var t = f.FieldType;
            if (v == null) return t == typeof(string) ? string.Empty : null;
            if (t == typeof(string)) return Esc((string)v);
            if (IsIdField(f)) return handleOf((long)v).ToString(Inv);
            if (t == typeof(double)) return D((double)v);
            if (t.IsPrimitive || t.IsEnum) return Convert.ToString(v, Inv);
            if (t == typeof(Point3d)) { var p = (Point3d)v; return D(p.X) + "," + D(p.Y) + "," + D(p.Z); }
            if (t == typeof(Vector3d)) { var p = (Vector3d)v; return D(p.X) + "," + D(p.Y) + "," + D(p.Z); }
            if (t == typeof(Scale3d)) { var p = (Scale3d)v; return D(p.X) + "," + D(p.Y) + "," + D(p.Z); }
            if (t == typeof(Point2d)) { var p = (Point2d)v; return D(p.X) + "," + D(p.Y); }
            if (t == typeof(List<long>)) return string.Join(",", ((List<long>)v).Select(id => handleOf(id).ToString(Inv)));
            if (t == typeof(List<double>)) return string.Join(",", ((List<double>)v).Select(D));
            if (t == typeof(List<Point2d>)) return string.Join(";", ((List<Point2d>)v).Select(p => D(p.X) + "," + D(p.Y)));
            if (t == typeof(SortedDictionary<string, long>))
                return string.Join("\t", ((SortedDictionary<string, long>)v).Select(kv => Esc(kv.Key) + "\t" + handleOf(kv.Value).ToString(Inv)));
            return null;
        }

        private static double[] Nums(string s)
        {
            return s.Length == 0 ? new double[0] : s.Split(',').Select(x => double.Parse(x, Inv)).ToArray();
        }

        private static object Parse(FieldInfo f, string s, Func<long, long> idOf)
        {
            var t = f.FieldType;
            if (t == typeof(string)) return Unesc(s);
            if (IsIdField(f)) return idOf(long.Parse(s, Inv));
            if (t.IsEnum) return Enum.Parse(t, s);
            if (t == typeof(bool)) return bool.Parse(s);
            if (t.IsPrimitive) return Convert.ChangeType(s, t, Inv);
            if (t == typeof(Point3d)) { var n = Nums(s); return new Point3d(n); }
            if (t == typeof(Vector3d)) { var n = Nums(s); return new Vector3d(n[0], n[1], n[2]); }
            if (t == typeof(Scale3d)) { var n = Nums(s); return new Scale3d(n[0], n[1], n[2]); }
            if (t == typeof(Point2d)) { var n = Nums(s); return new Point2d(n[0], n[1]); }
            if (t == typeof(List<long>)) return s.Length == 0 ? new List<long>() : s.Split(',').Select(x => idOf(long.Parse(x, Inv))).Where(x => x != 0).ToList();
            if (t == typeof(List<double>)) return Nums(s).ToList();
            if (t == typeof(List<Point2d>)) return s.Length == 0 ? new List<Point2d>() : s.Split(';').Select(x => { var n = Nums(x); return new Point2d(n[0], n[1]); }).ToList();
            if (t == typeof(SortedDictionary<string, long>))
            {
                var d = new SortedDictionary<string, long>(StringComparer.OrdinalIgnoreCase);
                var parts = s.Length == 0 ? new string[0] : s.Split('\t');
                for (int i = 0; i + 1 < parts.Length; i += 2)
                {
                    long id = idOf(long.Parse(parts[i + 1], Inv));
                    if (id != 0) d[Unesc(parts[i])] = id;
                }
                return d;
            }
            return null;
        }
    }
}
