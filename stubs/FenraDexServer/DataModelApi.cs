// Small working replacement of the product's document server: the data-model layer that the plug-in's grids call on
// DataModelHandler.ashx (GetDataModel, OpenDataView2, CreateDataViewRow, UpdateDataView, DeleteDataView) over the models of table
// datamodels (each names its stored table, its query with @params, its sort and the display texts of its dictionary
// columns) and their workflows (GetDataWorkflow, table dataflows), the team-users job (DataService.GetTaskAndTeamUserRow,
// DataService.PublishTeamUsers, GetProjectRow) and UserAPI.ashx's oftenContact (the departments with their users under them).
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FenraDexServer
{
    static class DataModelApi
    {
        static Tbl Models { get { return Store.T("datamodels"); } }
        /// <summary>The departments' model (DataService.c_dept_dataid); its rows are the stored view dv_&lt;id&gt;.</summary>
        const string DeptDataID = "34f77447-2f9c-46f4-9082-952c2a13fb33";
        const string TeamUsersDataID = "1a0aafd3-2212-4e4b-9d7f-c53177fc1887";

        public static void Register()
        {
            // The client takes the reply's top-level keys (no "results"): dataModel is the model's JSON text.
            Api.On("GetDataModel", r =>
            {
                JObject m = Model(r["dataId"]);
                if (m == null) return Api.Fail("数据模型不存在: " + r["dataId"]);
                return Reply.Json(new JObject { ["ok"] = true, ["dataModel"] = m["Model"].ToString(Formatting.None), ["pageSize"] = 50 });
            });
            Api.On("OpenDataView2", r => Query(r, r["fkField"], r["fkValue"]));
            Api.On("CreateDataViewRow", Create);
            Api.On("UpdateDataView", Update);
            Api.On("DeleteDataView", Delete);
            // The model's workflows (DataService.GetDataWorkflow; the data form opens in the first one's workflow): table dataflows.
            Api.On("GetDataWorkflow", r => Api.Rows(Store.T("dataflows").Where(f => Store.Same(f["DataID"], r["dataId"])), new[] { "flow_id", "flow_name" }));
            Api.On("ExistsPermModel", r => Api.Ok(Model(r["dataId"]) == null ? "0" : "1"));

            Api.On("DataService.GetTaskAndTeamUserRow", r =>
            {
                Tbl tasks = Store.T("tasks"), teams = Store.T("teams");
                IEnumerable<JObject> task = tasks.Where(t => Store.Same(t["taskid"], r["taskid"]) && Store.Same(t["proj_id"], r["proj_id"]));
                IEnumerable<JObject> team = teams.Where(t => Store.Same(t["taskid"], r["taskid"]) && Store.Same(t["Proj_id"], r["proj_id"]));
                return Api.Ok(new JObject
                {
                    ["task"] = Api.Pick(task, Api.Cols(tasks)).ToString(Formatting.None),
                    ["teamuser"] = Api.Pick(team, Api.Cols(teams)).ToString(Formatting.None)
                });
            });
            Api.On("DataService.PublishTeamUsers", Publish);
            Api.On("GetProjectRow", r => Api.Rows(Store.T("projects").Where(p => Store.Same(p["PrjGuid"], r["proj_id"])
                && Store.Same(p["orguid"], r.User["orguid"])), Api.Cols(Store.T("projects"))));

            Api.On("oftenContact", r =>
            {
                Tbl depts = Store.T("dv_" + DeptDataID);
                List<JObject> rows = depts.Rows.Select(d => new JObject
                {
                    ["row_guid"] = d["row_guid"], ["parent_id"] = Store.Str(d["parent_id"]) ?? "", ["usershname"] = d["name"], ["ezchoose_login_name"] = ""
                }).ToList();
                foreach (JObject u in Store.T("users").Where(u => Store.Same(u["orguid"], r.User["orguid"])))
                {
                    string dept = Store.Str(u["DeptGuid"]) ?? "";
                    rows.Add(new JObject
                    {
                        ["row_guid"] = Store.Str(u["UserID"]), ["parent_id"] = depts.Find("row_guid", dept) == null ? "" : dept,
                        ["usershname"] = u["UserName"], ["ezchoose_login_name"] = u["account"]
                    });
                }
                return Api.RowsT(rows, new[] { "row_guid", "parent_id", "usershname", "ezchoose_login_name" });
            });
        }

        /// <summary>The model row by its DataID or by its table name (DeleteDataView is also called with "Worktask_User").</summary>
        internal static JObject Model(string dataId)
        {
            return dataId == null ? null : Models.Rows.FirstOrDefault(m => Store.Same(m["DataID"], dataId) || Store.Same(m["Model"]["TableName"], dataId));
        }

        static string Key(JObject m) { return Store.Str(m["Model"]["PrimaryKey"]); }

        /// <summary>The global parameters: [{name,value,autoset}] or [{Name,OldValue,AutoSet}].</summary>
        static Dictionary<string, string> Params(Req r)
        {
            Dictionary<string, string> ps = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (string.IsNullOrEmpty(r["params"]) || r["params"] == "null") return ps;
            foreach (JObject p in JArray.Parse(r["params"]).Children<JObject>())
            {
                string name = Store.Str(p["name"] ?? p["Name"]);
                if (name != null) ps[name] = Store.Str(p["value"] ?? p["OldValue"]);
            }
            return ps;
        }

        /// <summary>The global parameters marked autoset: the new row's column values.</summary>
        static IEnumerable<KeyValuePair<string, string>> AutoSet(Req r)
        {
            if (string.IsNullOrEmpty(r["params"]) || r["params"] == "null") yield break;
            foreach (JObject p in JArray.Parse(r["params"]).Children<JObject>())
            {
                string set = Store.Str(p["autoset"] ?? p["AutoSet"]);
                if (set == "1" || set == "是") yield return new KeyValuePair<string, string>(Store.Str(p["name"] ?? p["Name"]), Store.Str(p["value"] ?? p["OldValue"]));
            }
        }

        /// <summary>The model's rows: its query with @params bound, narrowed to fkField = fkValue when given, in its order.</summary>
        static IEnumerable<JObject> Rows(JObject m, Dictionary<string, string> ps, string fkField, string fkValue, out string error)
        {
            error = null;
            Tbl t = Store.T(Store.Str(m["Table"]));
            string missing = null;
            string where = Regex.Replace(Store.Str(m["Where"]) ?? "", @"@(\w+)", x =>
            {
                string v;
                if (ps.TryGetValue(x.Groups[1].Value, out v)) return "'" + (v ?? "").Replace("'", "''") + "'";
                missing = x.Groups[1].Value;
                return x.Value;
            });
            if (missing != null)
            {
                error = "缺少参数 " + missing;
                return null;
            }
            DataTable dt = StartupApi.ToDataTable(t);
            IEnumerable<JObject> rows = dt.Select(where, Store.Str(m["OrderBy"]) ?? "").Select(d => t.Rows[dt.Rows.IndexOf(d)]);
            if (!string.IsNullOrEmpty(fkField)) rows = rows.Where(x => Store.Same(x[fkField], fkValue));
            return rows.ToList();
        }

        static Reply Query(Req r, string fkField, string fkValue)
        {
            JObject m = Model(r["dataId"]);
            if (m == null) return Api.Fail("数据模型不存在: " + r["dataId"]);
            string error;
            IEnumerable<JObject> rows = Rows(m, Params(r), fkField, fkValue, out error);
            if (rows == null) return Api.Fail("数据模型 " + r["dataId"] + ": " + error);
            JObject texts = m["Texts"] as JObject ?? new JObject();
            string[] cols = Api.Cols(Store.T(Store.Str(m["Table"]))).Concat(texts.Properties().Select(p => p.Name + ".Text")).ToArray();
            return Api.Rows(rows.Select(x => WithTexts(x, texts)), cols);
        }

        /// <summary>
        /// The row with "&lt;column&gt;.Text" for each dictionary column: the texts of its (comma-separated) values, looked up in the
        /// dictionary's table ({"User_ID": {"table":"users","key":"UserID","text":"UserName"}}).
        /// </summary>
        static JObject WithTexts(JObject row, JObject texts)
        {
            JObject v = (JObject)row.DeepClone();
            foreach (JProperty p in texts.Properties())
            {
                Tbl dic = Store.T(Store.Str(p.Value["table"]));
                IEnumerable<string> names = (Store.Str(row[p.Name]) ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(id => Store.Str((dic.Find(Store.Str(p.Value["key"]), id.Trim()) ?? new JObject())[Store.Str(p.Value["text"])]) ?? id.Trim());
                v[p.Name + ".Text"] = string.Join(",", names);
            }
            return v;
        }

        /// <summary>
        /// Saves the rows of the first table of updateXML by their datarowstate (4 added, 16 modified, 8 deleted, 2 unchanged):
        /// only the stored table's columns are written (a column of the model's Names under its stored name); an added or modified row not yet stored is added, without a key with the next one.
        /// </summary>
        static Reply Update(Req r)
        {
            JObject m = Model(r["dataId"]);
            if (m == null) return Api.Fail("数据模型不存在: " + r["dataId"]);
            if (string.IsNullOrEmpty(r["updateXML"])) return Api.Fail("缺少参数 updateXML");
            Tbl t = Store.T(Store.Str(m["Table"]));
            string pk = Key(m);
            JArray rows = JObject.Parse(r["updateXML"]).Properties().Select(p => p.Value).OfType<JArray>().FirstOrDefault() ?? new JArray();
            int n = 0;
            foreach (JObject row in rows.Children<JObject>())
            {
                int state = Store.Int(row["datarowstate"]);
                string key = Store.Str(row[pk]);
                JObject stored = string.IsNullOrEmpty(key) ? null : t.Find(pk, key);
                if (state == 8)
                {
                    if (stored != null) t.Rows.Remove(stored);
                }
                else if (state == 4 || state == 16)
                {
                    // The rows of CreateDataViewRow reach the client unchanged, so a new row comes back modified.
                    bool added = stored == null;
                    if (added)
                    {
                        stored = t.Add(new JObject { [pk] = string.IsNullOrEmpty(key) ? t.NextId(pk) : row[pk] });
                    }
                    foreach (string c in t.Columns.Where(c => c != pk))
                    {
                        JProperty p = row.Property(c, StringComparison.OrdinalIgnoreCase);
                        if (p != null) stored[c] = p.Value;
                    }
                    foreach (JProperty a in (m["Names"] as JObject ?? new JObject()).Properties())
                    {
                        JProperty p = row.Property(a.Name, StringComparison.OrdinalIgnoreCase);
                        if (p != null) stored[Store.Str(a.Value)] = p.Value;
                    }
                    if (added && m["View"] is JObject view) AddToView(view, stored);
                }
                else continue;
                n++;
            }
            t.Save();
            return Api.Ok(n);
        }

        /// <summary>
        /// newcount new rows of the model's table with their keys (the next numbers, or new GUIDs for a text key), fkfld = fkval,
        /// the autoset global parameters, the a.&lt;column&gt; ones and the model's Fill columns, other columns 0 or ""; autoSave=1 stores them, else the client
        /// saves them with UpdateDataView.
        /// </summary>
        static Reply Create(Req r)
        {
            JObject m = Model(r["dataId"]);
            if (m == null) return Api.Fail("数据模型不存在: " + r["dataId"]);
            Tbl t = Store.T(Store.Str(m["Table"]));
            string pk = Key(m);
            bool intKey = t.Rows.Any(x => x[pk] != null && x[pk].Type == JTokenType.Integer);
            List<JObject> rows = new List<JObject>();
            for (int i = 0, next = t.NextId(pk); i < Math.Max(1, r.Int("newcount", 1)); i++)
            {
                JObject row = new JObject();
                foreach (string c in t.Columns)
                {
                    JObject sample = t.Rows.FirstOrDefault(x => x[c] != null && x[c].Type != JTokenType.Null);
                    row[c] = sample != null && sample[c].Type == JTokenType.Integer ? (JToken)0 : "";
                }
                row[pk] = intKey ? (JToken)(next + i) : Guid.NewGuid().ToString();
                if (!string.IsNullOrEmpty(r["fkfld"]) && t.Columns.Contains(r["fkfld"])) row[r["fkfld"]] = r["fkval"] ?? "";
                foreach (KeyValuePair<string, string> p in AutoSet(r)) if (t.Columns.Contains(p.Key)) row[p.Key] = p.Value;
                // a.<column>: a column of the model's table (alias a), as the data entities' parameters name them.
                foreach (KeyValuePair<string, string> p in Params(r)) if (p.Key.StartsWith("a.") && t.Columns.Contains(p.Key.Substring(2))) row[p.Key.Substring(2)] = p.Value ?? "";
                foreach (JProperty f in (m["Fill"] as JObject ?? new JObject()).Properties())
                {
                    string from = Store.Str(f.Value);
                    row[f.Name] = from == "@UserID" ? r.UserID : from == "@UserName" ? Store.Str(r.User["UserName"]) : from == "@Now" ? Store.Now() : row[from];
                }
                rows.Add(row);
            }
            if (r.Flag("autoSave"))
            {
                foreach (JObject row in rows) t.Add((JObject)row.DeepClone());
                t.Save();
            }
            return Api.Rows(rows, Api.Cols(t));
        }

        /// <summary>
        /// The model's View ({"table","key","columns":{"viewColumn":"rowColumn" or a value}}): a stored view over the model's table that
        /// also holds each added row, its columns under the view's names (e.g. the borrow box over the disk tab's borrowed files).
        /// </summary>
        static void AddToView(JObject view, JObject stored)
        {
            Tbl v = Store.T(Store.Str(view["table"]));
            JObject row = new JObject { [Store.Str(view["key"])] = v.NextId(Store.Str(view["key"])) };
            foreach (JProperty c in ((JObject)view["columns"]).Properties()) row[c.Name] = c.Value.Type == JTokenType.String ? stored[Store.Str(c.Value)] : c.Value;
            v.Add(row);
            v.Save();
        }

        static Reply Delete(Req r)
        {
            JObject m = Model(r["dataId"]);
            if (m == null) return Api.Fail("数据模型不存在: " + r["dataId"]);
            Tbl t = Store.T(Store.Str(m["Table"]));
            JObject stored = t.Find(Key(m), r["keyValue"]);
            if (stored == null) return Api.Fail("记录不存在: " + r["keyValue"]);
            t.Rows.Remove(stored);
            t.Save();
            return Api.Ok(1);
        }

        /// <summary>Writes the task's current members (the team-users model's rows with a user, in their order) onto its team row.</summary>
        static Reply Publish(Req r)
        {
            Tbl teams = Store.T("teams");
            JObject team = teams.Where(t => Store.Same(t["taskid"], r["taskid"]) && Store.Same(t["Proj_id"], r["proj_id"])).FirstOrDefault();
            if (team == null) return Api.Fail("任务没有项目组: " + r["taskid"]);
            JObject m = Model(TeamUsersDataID);
            string error;
            List<JObject> members = Rows(m, new Dictionary<string, string> { { "Workitem_id", r["taskid"] } }, null, null, out error)
                .Select(x => WithTexts(x, (JObject)m["Texts"])).Where(x => !string.IsNullOrEmpty(Store.Str(x["User_ID"]))).ToList();
            team["TeamUsers"] = string.Join(",", members.Select(x => Store.Str(x["User_ID"])));
            team["TeamUserNames"] = string.Join(",", members.Select(x => Store.Str(x["User_ID.Text"])));
            team["PublishTime"] = Store.Now();
            teams.Save();
            return Api.Ok(members.Count);
        }
    }
}
