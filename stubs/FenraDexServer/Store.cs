// Small working replacement of the product's document server: its store. Every table is one JSON file
// {"columns":[...],"rows":[{...}]} in the data folder; uploaded files are kept by affixid under files/.
// What one call writes is saved at once, so the next call (and the next start) reads it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FenraDexServer
{
    /// <summary>One stored table: column names and rows.</summary>
    class Tbl
    {
        public string Name, About;
        public List<string> Columns = new List<string>();
        public List<JObject> Rows = new List<JObject>();

        public IEnumerable<JObject> Where(Func<JObject, bool> f) { return Rows.Where(f); }

        /// <summary>First row whose column equals the value (compared as text, case-insensitive).</summary>
        public JObject Find(string col, object value) { return Rows.FirstOrDefault(r => Store.Same(r[col], value)); }

        public int NextId(string col)
        {
            int max = 0;
            foreach (JObject r in Rows) { int v; if (int.TryParse(Store.Str(r[col]), out v) && v > max) max = v; }
            return max + 1;
        }

        /// <summary>Adds a row; a column the row lacks gets 0 when the column holds numbers, else "".</summary>
        public JObject Add(JObject row)
        {
            foreach (string c in Columns)
            {
                if (row[c] != null) continue;
                JObject sample = Rows.FirstOrDefault(r => r[c] != null && r[c].Type != JTokenType.Null);
                row[c] = sample != null && sample[c].Type == JTokenType.Integer ? (JToken)0 : "";
            }
            foreach (JProperty p in row.Properties()) if (!Columns.Contains(p.Name)) Columns.Add(p.Name);
            Rows.Add(row);
            return row;
        }

        /// <summary>Sets a column, matching an existing column name case-insensitively or adding it.</summary>
        public void Set(JObject row, string col, JToken value)
        {
            string name = Columns.FirstOrDefault(c => string.Equals(c, col, StringComparison.OrdinalIgnoreCase)) ?? col;
            if (!Columns.Contains(name)) Columns.Add(name);
            row[name] = value ?? JValue.CreateNull();
        }

        public void Save() { Store.Save(this); }
    }

    static class Store
    {
        public static string Dir;
        /// <summary>Every request runs under this lock, so reads and writes of the tables never overlap.</summary>
        public static readonly object Sync = new object();
        static readonly Dictionary<string, Tbl> s_Tables = new Dictionary<string, Tbl>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Opens the data folder; an empty one first gets the seed tables.</summary>
        public static void Open(string dir, string seedDir)
        {
            Dir = Path.GetFullPath(dir);
            Directory.CreateDirectory(Dir);
            if (!Directory.EnumerateFiles(Dir, "*.json").Any() && Directory.Exists(seedDir))
            {
                foreach (string f in Directory.GetFiles(seedDir, "*.json"))
                {
                    File.Copy(f, Path.Combine(Dir, Path.GetFileName(f)));
                }
                Console.WriteLine("seeded " + Dir + " from " + seedDir);
            }
            Directory.CreateDirectory(Path.Combine(Dir, "files"));
            Directory.CreateDirectory(Path.Combine(Dir, "chunks"));
        }

        public static bool Exists(string name)
        {
            return s_Tables.ContainsKey(name) || File.Exists(TablePath(name));
        }

        public static Tbl T(string name)
        {
            Tbl t;
            if (s_Tables.TryGetValue(name, out t)) return t;
            t = new Tbl { Name = name };
            string path = TablePath(name);
            if (File.Exists(path))
            {
                JObject o = JObject.Parse(File.ReadAllText(path, Encoding.UTF8));
                t.About = (string)o["about"];
                if (o["columns"] != null) t.Columns = o["columns"].Select(c => c.ToString()).ToList();
                if (o["rows"] != null) t.Rows = o["rows"].Children<JObject>().ToList();
            }
            s_Tables[name] = t;
            return t;
        }

        public static void Save(Tbl t)
        {
            JObject o = new JObject { ["columns"] = new JArray(t.Columns), ["rows"] = new JArray(t.Rows) };
            if (t.About != null) o.AddFirst(new JProperty("about", t.About));
            string path = TablePath(t.Name), tmp = path + ".tmp";
            File.WriteAllText(tmp, o.ToString(Formatting.Indented), new UTF8Encoding(false));
            // Replaced in one step (a rename), so a reader never finds the table's file missing.
            if (File.Exists(path)) File.Replace(tmp, path, null);
            else File.Move(tmp, path);
        }

        static string TablePath(string name) { return Path.Combine(Dir, Safe(name) + ".json"); }

        /// <summary>Path of a stored file by its affixid.</summary>
        public static string BlobPath(string affixid) { return Path.Combine(Dir, "files", Safe(affixid)); }

        public static string ChunkPath(string name) { return Path.Combine(Dir, "chunks", Safe(name)); }

        /// <summary>Keeps a name to letters, digits and -_. so that it stays inside the data folder.</summary>
        public static string Safe(string name)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in name ?? "") sb.Append(char.IsLetterOrDigit(c) || c == '-' || c == '_' || c == '.' ? c : '_');
            string s = sb.ToString().TrimStart('.');
            return s.Length == 0 ? "_" : s;
        }

        public static string Str(JToken t) { return t == null || t.Type == JTokenType.Null ? null : t.Type == JTokenType.Date ? ((DateTime)t).ToString("yyyy-MM-ddTHH:mm:ss") : t.ToString(); }

        public static int Int(JToken t, int def = 0) { int v; return int.TryParse(Str(t), out v) ? v : def; }

        public static bool Same(JToken t, object v) { return string.Equals(Str(t), v == null ? null : Convert.ToString(v), StringComparison.OrdinalIgnoreCase); }

        public static string Now() { return DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"); }
    }
}
