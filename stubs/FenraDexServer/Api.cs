// Small working replacement of the product's document server: the method table and the reply shapes the
// client decodes ({ok, message, results, hasFieldListFieldName}; DataSet = {"Table":[...]}, DataTable = [...]).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace FenraDexServer
{
    static class Api
    {
        /// <summary>Handlers by "Method" or, where a name means another thing on one endpoint, by "Endpoint|Method".</summary>
        static readonly Dictionary<string, Func<Req, Reply>> s_Methods = new Dictionary<string, Func<Req, Reply>>(StringComparer.Ordinal);
        /// <summary>Methods answered without a signed-in token.</summary>
        static readonly HashSet<string> s_Open = new HashSet<string>(StringComparer.Ordinal);

        public static void On(string name, Func<Req, Reply> handler) { s_Methods[name] = handler; }

        public static void Open(string name, Func<Req, Reply> handler) { s_Methods[name] = handler; s_Open.Add(name); }

        public static void Register()
        {
            AccountApi.Register();
            StartupApi.Register();
            CatalogApi.Register();
            FileApi.Register();
            FileToolsApi.Register();
            TransferApi.Register();
            DataModelApi.Register();
            BaseVersionApi.Register();
            CheckApi.Register();
            ECheckPointApi.Register();
            FormsApi.Register();
            BlockApi.Register();
            SignApi.Register();
            SheetApi.Register();
            ProjectApi.Register();
            SessionApi.Register();
            PrintApi.Register();
            WorkflowApi.Register();
            DiskApi.Register();
            DrawingTools2Api.Register();
            DataEntityApi.Register();
            XrefApi.Register();
            DrawingToolsApi.Register();
            InsertBlockApi.Register();
            EndProductApi.Register();
            BatchPrintApi.Register();
            SyncPropsApi.Register();
        }

        public static Reply Dispatch(Req r)
        {
            // The org portal speaks serviceType and plain replies; EZBlobService speaks eService and {success, value}.
            // The client's URL <YZUrl>C#/YZServiceHelper.ashx loses "#/YZServiceHelper.ashx" as a URI fragment, so the
            // portal's requests arrive as <YZUrl path>C and are known by their serviceType field.
            if (r.Endpoint == "YZServiceHelper.ashx" || (r.Form.ContainsKey("serviceType") && !r.Form.ContainsKey("m")))
            {
                return Call("YZ|" + (r.Form.ContainsKey("serviceType") ? r.Form["serviceType"] : "GetOrg"), r,
                    () => Reply.Text("error: unknown serviceType " + r.Form["serviceType"]));
            }
            if (r.Form.ContainsKey("eService"))
            {
                return Call("EZ|" + r.Form["eService"], r, () => EzFail("未知的服务: " + r.Form["eService"]));
            }
            string m = r.M ?? "";
            string key = s_Methods.ContainsKey(r.Endpoint + "|" + m) ? r.Endpoint + "|" + m : m;
            return Call(key, r, () => Fail("FenraDexServer 不支持的方法: " + (m.Length == 0 ? "(空)" : m) + " (" + r.Path + ")"));
        }

        static Reply Call(string key, Req r, Func<Reply> unknown)
        {
            Func<Req, Reply> h;
            if (!s_Methods.TryGetValue(key, out h)) return unknown();
            if (!s_Open.Contains(key))
            {
                r.User = AccountApi.UserOfToken(r.Get("BIMToken", "BIMngoauth"));
                // The client recognises this text as an ended session and signs out. A header-driven file transfer
                // gets an error status instead, so that the refusal is not taken for file bytes.
                if (r.User == null)
                {
                    Reply refused = Fail("会话连接超时，请重新登录");
                    if (!r.Form.ContainsKey("m")) refused.Status = 403;
                    return refused;
                }
            }
            return h(r);
        }

        #region replies
        public static Reply Ok(JToken results) { return Reply.Json(new JObject { ["ok"] = true, ["results"] = results ?? JValue.CreateNull() }); }

        public static Reply Ok() { return Reply.Json(new JObject { ["ok"] = true }); }

        public static Reply Fail(string message) { return Reply.Json(new JObject { ["ok"] = false, ["message"] = message }); }

        public static Reply EzOk(JToken value) { return Reply.Json(new JObject { ["success"] = true, ["value"] = value ?? JValue.CreateNull() }); }

        public static Reply EzFail(string message) { return Reply.Json(new JObject { ["success"] = false, ["message"] = message }); }

        /// <summary>A DataSet of one table; the column list also gives an empty result its schema.</summary>
        public static Reply Rows(IEnumerable<JObject> rows, string[] cols)
        {
            return Reply.Json(new JObject
            {
                ["ok"] = true,
                ["results"] = new JObject { ["Table"] = Pick(rows, cols) },
                ["hasFieldListFieldName"] = new JArray(cols)
            });
        }

        /// <summary>A DataTable (a bare array) for the CallDataTable wrappers.</summary>
        public static Reply RowsT(IEnumerable<JObject> rows, string[] cols)
        {
            return Reply.Json(new JObject { ["ok"] = true, ["results"] = Pick(rows, cols), ["hasFieldListFieldName"] = new JArray(cols) });
        }

        /// <summary>Rows cut to the named columns, in that order.</summary>
        public static JArray Pick(IEnumerable<JObject> rows, string[] cols)
        {
            JArray a = new JArray();
            foreach (JObject r in rows)
            {
                JObject o = new JObject();
                foreach (string c in cols) o[c] = r[c] == null ? JValue.CreateNull() : r[c].DeepClone();
                a.Add(o);
            }
            return a;
        }

        public static string[] Cols(Tbl t) { return t.Columns.ToArray(); }
        #endregion
    }
}
