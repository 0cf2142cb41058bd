// Small working replacement of the product's document server: one request as the client sends it (form post
// with `m` and the `datatable` JSON row, header-driven file transfers, multipart or raw uploads) and one reply.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FenraDexServer
{
    class Req
    {
        public string Verb, Path, Endpoint, M;
        public readonly Dictionary<string, string> Form = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public NameValueCollection Headers = new NameValueCollection();
        /// <summary>The one row of the `datatable` field (ParameterBuilder), or null.</summary>
        public JObject Dt;
        /// <summary>Raw body when it is neither a form nor multipart (upload chunks).</summary>
        public byte[] Body;
        /// <summary>The file part of a multipart upload.</summary>
        public byte[] FileBytes;
        public string FileName;
        /// <summary>The signed-in user of the request's token (set by the dispatcher).</summary>
        public JObject User;

        public static readonly string[] Endpoints = { "DataModelHandler.ashx", "UserAPI.ashx", "DataFormHandler.ashx", "GanttService.ashx",
            "FileService.asmx", "CheckService.asmx", "DiskService.asmx", "YZServiceHelper.ashx" };

        public static Req Read(HttpListenerRequest hr)
        {
            Req r = new Req { Verb = hr.HttpMethod, Path = hr.Url.AbsolutePath, Headers = hr.Headers };
            r.Endpoint = Endpoints.FirstOrDefault(e => r.Path.EndsWith(e, StringComparison.OrdinalIgnoreCase)) ?? "";
            ParseForm(hr.Url.Query.TrimStart('?'), r.Form);
            byte[] body;
            using (MemoryStream ms = new MemoryStream())
            {
                hr.InputStream.CopyTo(ms);
                body = ms.ToArray();
            }
            string type = hr.ContentType ?? "";
            if (type.StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase))
            {
                ParseForm(Encoding.UTF8.GetString(body), r.Form);
            }
            else if (type.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
            {
                r.ParseMultipart(body, type);
            }
            else if (body.Length > 0)
            {
                r.Body = body;
            }
            string dt;
            if (r.Form.TryGetValue("datatable", out dt) && !string.IsNullOrEmpty(dt))
            {
                JToken t = JsonConvert.DeserializeObject<JToken>(dt);
                r.Dt = (t is JArray && ((JArray)t).Count > 0 ? t[0] : t) as JObject;
            }
            r.M = r.Form.ContainsKey("m") ? r.Form["m"] : Decode(hr.Headers["m"]);
            return r;
        }

        static void ParseForm(string text, Dictionary<string, string> form)
        {
            foreach (string pair in text.Split('&'))
            {
                if (pair.Length == 0) continue;
                int i = pair.IndexOf('=');
                string k = Decode(i < 0 ? pair : pair.Substring(0, i)), v = i < 0 ? "" : Decode(pair.Substring(i + 1));
                // A repeated key keeps only its last value here, whereas ASP.NET's Request.Form
                // returns all values of a repeated key joined with commas.
                form[k] = v;
            }
        }

        static string Decode(string s) { return s == null ? null : Uri.UnescapeDataString(s.Replace('+', ' ')); }

        void ParseMultipart(byte[] body, string type)
        {
            string boundary = type.Split(';').Select(p => p.Trim()).Where(p => p.StartsWith("boundary=", StringComparison.OrdinalIgnoreCase))
                .Select(p => p.Substring(9).Trim('"')).FirstOrDefault();
            if (boundary == null) return;
            byte[] mark = Encoding.ASCII.GetBytes("--" + boundary);
            int pos = IndexOf(body, mark, 0);
            while (pos >= 0)
            {
                int start = pos + mark.Length;
                if (start + 1 < body.Length && body[start] == '-' && body[start + 1] == '-') break;
                int next = IndexOf(body, mark, start);
                if (next < 0) break;
                int headEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
                if (headEnd < 0 || headEnd > next) break;
                string head = Encoding.UTF8.GetString(body, start, headEnd - start);
                int dataStart = headEnd + 4, dataLen = next - 2 - dataStart; // the part ends with CRLF before the boundary
                string name = HeadValue(head, "name"), file = HeadValue(head, "filename");
                // Only the first file part of a post is kept and any later file parts are dropped,
                // unlike ASP.NET's Request.Files, which holds every file part.
                if (file != null && FileBytes == null)
                {
                    FileName = file;
                    FileBytes = new byte[Math.Max(0, dataLen)];
                    Buffer.BlockCopy(body, dataStart, FileBytes, 0, FileBytes.Length);
                }
                else if (name != null)
                {
                    Form[name] = Encoding.UTF8.GetString(body, dataStart, Math.Max(0, dataLen));
                }
                pos = next;
            }
        }

        static string HeadValue(string head, string key)
        {
            foreach (string p in head.Split(';', '\r', '\n'))
            {
                string s = p.Trim();
                if (s.StartsWith(key + "=", StringComparison.OrdinalIgnoreCase)) return s.Substring(key.Length + 1).Trim('"');
            }
            return null;
        }

        static int IndexOf(byte[] data, byte[] pat, int from)
        {
            for (int i = from; i <= data.Length - pat.Length; i++)
            {
                int j = 0;
                while (j < pat.Length && data[i + j] == pat[j]) j++;
                if (j == pat.Length) return i;
            }
            return -1;
        }

        /// <summary>
        /// A parameter by name: first the `datatable` row (names compared without a leading @ or a trailing $!,
        /// ignoring case), then the form fields, then the headers (URL-decoded). Null when absent.
        /// </summary>
        public string this[string name]
        {
            get
            {
                string key = name.TrimStart('@');
                if (Dt != null)
                {
                    foreach (JProperty p in Dt.Properties())
                    {
                        string pn = p.Name.TrimStart('@');
                        if (pn.EndsWith("$!")) pn = pn.Substring(0, pn.Length - 2);
                        if (string.Equals(pn, key, StringComparison.OrdinalIgnoreCase)) return Store.Str(p.Value);
                    }
                }
                string v;
                if (Form.TryGetValue(key, out v)) return v;
                return Decode(Headers[key]);
            }
        }

        /// <summary>The first of the names that is present.</summary>
        public string Get(params string[] names) { return names.Select(n => this[n]).FirstOrDefault(v => v != null); }

        public int Int(string name, int def = -1) { int v; return int.TryParse(this[name], out v) ? v : def; }

        /// <summary>A flag sent as True/False, true/false or 1/0.</summary>
        public bool Flag(string name) { string v = this[name]; return v == "1" || string.Equals(v, "true", StringComparison.OrdinalIgnoreCase); }

        public string UserID { get { return User == null ? null : Store.Str(User["UserID"]); } }
    }

    class Reply
    {
        public int Status = 200;
        public string Type = "application/json; charset=utf-8";
        public byte[] Body = new byte[0];
        public string File;

        public static Reply Json(JToken j) { return new Reply { Body = Encoding.UTF8.GetBytes(j.ToString(Formatting.None)) }; }

        public static Reply Text(string s) { return new Reply { Type = "text/plain; charset=utf-8", Body = Encoding.UTF8.GetBytes(s ?? "") }; }

        public static Reply FromFile(string path) { return new Reply { Type = "application/octet-stream", File = path }; }

        public void Write(HttpListenerResponse resp)
        {
            resp.StatusCode = Status;
            resp.ContentType = Type;
            if (File != null)
            {
                using (FileStream fs = System.IO.File.OpenRead(File))
                {
                    resp.ContentLength64 = fs.Length;
                    fs.CopyTo(resp.OutputStream);
                }
            }
            else
            {
                resp.ContentLength64 = Body.Length;
                resp.OutputStream.Write(Body, 0, Body.Length);
            }
            resp.OutputStream.Close();
        }
    }
}
