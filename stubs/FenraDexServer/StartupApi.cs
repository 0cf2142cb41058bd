// Small working replacement of the product's document server: what the plug-in's start-up reads after
// sign-in (config rows, the module table, menus, projects, counters, server time, notifications, the
// plug-in service config) and the stored data views that OpenDataView/GetDataCount query by dataId.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FenraDexServer
{
    static class StartupApi
    {
        static Tbl Config { get { return Store.T("config"); } }
        static Tbl Projects { get { return Store.T("projects"); } }
        static readonly string[] MenuCols = { "ID", "Name", "Text", "Tag", "Sep", "TreeSystemID", "catalogmenu", "CommandID", "NavGuid", "MenuText", "Params", "group_id" };

        public static void Register()
        {
            Api.On("CDBIMConfigGet", r => Api.Rows(Config.Rows, new[] { "MODULE_NAME", "PARAM_CODE", "PARAM_VALUE" }));
            Api.On("CDBIMConfigInsert", SaveConfig);
            Api.On("CDBIMConfigUpdate", SaveConfig);
            Api.On("GetDataView1", r => Api.Rows(Store.T("modules").Rows.OrderBy(m => Store.Int(m["OrderBy"])), Api.Cols(Store.T("modules"))));
            Api.On("GetModuleInfo", r => Api.Rows(Store.T("modules").Where(m => Store.Same(m["ModuleID"], r["moduleid"])), Api.Cols(Store.T("modules"))));
            Api.On("CDBIMFileMenuGet", r => Api.Rows(Store.T("filemenus").Rows, Api.Cols(Store.T("filemenus"))));
            foreach (string kind in new[] { "GetProjectCatalogMenus", "GetProjectFileMenus", "GetMultiTabCatalogMenus", "GetMultiTabFileMenus", "GetToolMenus", "GetCadMenus" })
            {
                string k = kind;
                Api.On(k, r => Api.Rows(Store.T("menus").Where(m => Store.Same(m["Kind"], k)).OrderBy(m => Store.Int(m["OrderBy"])), MenuCols));
            }

            Api.On("GetProjects", r => Api.Rows(OrgProjects(r).Where(p => string.IsNullOrEmpty(r["filterstring"])
                || (Store.Str(p["PrjName"]) + " " + Store.Str(p["PrjCode"])).IndexOf(r["filterstring"], StringComparison.OrdinalIgnoreCase) >= 0)
                // The collaboration updater (BIMXrefsUpdator) reads the project under cProj_id/iproid, its code as iTeamPath, and itypeid.
                .Select(p => new JObject(p) { ["cProj_id"] = p["PrjGuid"], ["iproid"] = p["PrjGuid"], ["iTeamPath"] = p["PrjCode"], ["itypeid"] = "" }),
                Api.Cols(Projects).Concat(new[] { "cProj_id", "iproid", "iTeamPath", "itypeid" }).ToArray()));
            Api.On("GetProjectsByProId", r =>
            {
                JObject p = OrgProjects(r).FirstOrDefault(x => Store.Same(x["PrjGuid"], r["proj_id"]));
                return p == null ? Api.Fail("项目不存在: " + r["proj_id"]) : Api.Rows(new[] { p }, Api.Cols(Projects));
            });
            Api.On("GetProjectName", r => Api.Rows(Projects.Where(p => Store.Same(p["PrjGuid"], r["prjguid"]))
                .Select(p => new JObject { ["pjtname"] = p["PrjName"] }), new[] { "pjtname" }));
            // One name, two questions: with fileid the file's version, with proj_id the project code.
            Api.On("DataModelHandler.ashx|GetWorkItem", r =>
            {
                if (r["fileid"] != null)
                {
                    JObject f = Store.T("files").Find("ID", r["fileid"]);
                    return Api.Ok(f == null ? null : f["VersionNo"]);
                }
                JObject p = Projects.Find("PrjGuid", r["proj_id"]);
                return Api.Ok(p == null ? null : p["PrjCode"]);
            });

            Api.On("GetServerTime", r => Api.Ok(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
            Api.On("GetWfNotifyItems", r =>
            {
                DateTime since;
                bool hasSince = DateTime.TryParse(r["latest_time"], CultureInfo.CurrentCulture, DateTimeStyles.None, out since);
                return Api.Rows(Store.T("notify").Where(n => Store.Same(n["OpiUserID"], r["username"])
                    && (!hasSince || Date(n["OpiDate"]) > since)), new[] { "OpiID", "OpiUserID", "OpiType", "OpiDate", "OpiHisID" });
            });
            Api.On("GetNewXrefsCount", r => Api.Ok(Store.T("xrefs").Where(x => Store.Same(x["proj_id"], r["proj_id"]) && Store.Int(x["IsNew"]) == 1).Count()));
            Api.On("GetBIMServiceConfig", r =>
            {
                JObject cfg = new JObject();
                foreach (JObject c in Config.Where(c => Store.Same(c["MODULE_NAME"], "PLUGIN"))) cfg[Store.Str(c["PARAM_CODE"])] = Store.Str(c["PARAM_VALUE"]);
                // Without plug-in rows the monitor stays off: a failure with no message.
                if (!cfg.HasValues) return Reply.Json(new JObject { ["ok"] = false });
                return Reply.Json(new JObject { ["ok"] = true, ["results"] = JValue.CreateNull(), ["DataResult"] = cfg.ToString(Formatting.None) });
            });

            Api.On("OpenDataView", r => View(r, (rows, cols) => Api.Rows(rows, cols)));
            Api.On("GetDataCount", r => View(r, (rows, cols) => Api.Ok(rows.Count())));
        }

        static IEnumerable<JObject> OrgProjects(Req r)
        {
            return Projects.Where(p => Store.Same(p["orguid"], r.User["orguid"]));
        }

        static DateTime Date(JToken t)
        {
            DateTime d;
            return DateTime.TryParse(Store.Str(t), CultureInfo.InvariantCulture, DateTimeStyles.None, out d) ? d : DateTime.MinValue;
        }

        /// <summary>Writes one setting (Catalog = module name, Parament = code), adding the row when it is new.</summary>
        static Reply SaveConfig(Req r)
        {
            string module = r["Catalog"] ?? "COMMON", code = r["Parament"];
            if (string.IsNullOrEmpty(code)) return Api.Fail("缺少参数 Parament");
            JObject row = Config.Where(c => Store.Same(c["MODULE_NAME"], module) && Store.Same(c["PARAM_CODE"], code)).FirstOrDefault();
            if (row == null) row = Config.Add(new JObject { ["MODULE_NAME"] = module, ["PARAM_CODE"] = code });
            row["PARAM_VALUE"] = r["ValueOfParam"] ?? "";
            Config.Save();
            return Api.Ok(1);
        }

        /// <summary>
        /// A stored view named by dataId (the table dv_<dataId> in the data folder), else the data model's table, narrowed by the filter: a WHERE
        /// fragment ("and UserID={UserID}", "name='x'") with {name}/@name bound from params, or a sort ("X ASC").
        /// </summary>
        static Reply View(Req r, Func<IEnumerable<JObject>, string[], Reply> answer)
        {
            string dataId = r["dataId"];
            if (string.IsNullOrEmpty(dataId)) return Api.Fail("缺少参数 dataId");
            // Else a data model's rows (table datamodels: its table, narrowed by its query, in its order), e.g. an advanced search's.
            JObject model = Store.Exists("dv_" + dataId) ? null : DataModelApi.Model(dataId);
            if (model == null && !Store.Exists("dv_" + dataId)) return Api.Fail("数据模型不存在: " + dataId);
            if (r["ReplaceWhere"] == "1" && model == null) return Api.Fail("数据模型 " + dataId + " 不支持整句查询");
            Tbl t = Store.T(model == null ? "dv_" + dataId : Store.Str(model["Table"]));
            // The model's Names: columns that the client reads under another name than the one they are stored under.
            JObject names = model == null ? new JObject() : model["Names"] as JObject ?? new JObject();
            string[] cols = Api.Cols(t).Concat(names.Properties().Select(n => n.Name)).ToArray();
            Func<JObject, JObject> named = x => { JObject v = (JObject)x.DeepClone(); foreach (JProperty n in names.Properties()) v[n.Name] = x[Store.Str(n.Value)]; return v; };
            string where = model == null ? "" : Store.Str(model["Where"]) ?? "", order = model == null ? "" : Store.Str(model["OrderBy"]) ?? "";
            string filter = (r["filter"] ?? "").Trim();
            // ReplaceWhere: the filter is the model's whole condition, or its whole query (select * from its table where … order by …).
            if (r["ReplaceWhere"] == "1") filter = ECheckPointApi.Where(model, filter, ref order, out where);
            if (filter.Length == 0 && where.Length == 0) return answer(t.Rows.Select(named), cols);

            Dictionary<string, string> ps = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (!string.IsNullOrEmpty(r["params"]) && r["params"] != "null")
            {
                foreach (JObject p in JArray.Parse(r["params"]).Children<JObject>())
                {
                    string name = Store.Str(p["name"] ?? p["Name"]);
                    if (name != null) ps[name.TrimStart('@')] = Store.Str(p["value"] ?? p["OldValue"]);
                }
            }
            bool sort = Regex.IsMatch(filter, @"^([\w\[\]]+\s+(asc|desc)\s*,?\s*)+$", RegexOptions.IgnoreCase);
            filter = Regex.Replace(filter, @"^and\s+", "", RegexOptions.IgnoreCase);
            filter = sort || filter.Length == 0 ? where : where.Length == 0 ? filter : "(" + where + ") AND (" + filter + ")";
            order = sort ? (r["filter"] ?? "").Trim() : order;
            filter = Regex.Replace(filter, @"\{(\w+)\}|@(\w+)", m =>
            {
                string v;
                string key = m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value;
                return ps.TryGetValue(key, out v) ? "'" + (v ?? "").Replace("'", "''") + "'" : m.Value;
            });

            DataTable dt = ToDataTable(t);
            DataRow[] found;
            try
            {
                found = dt.Select(filter, order);
            }
            catch (Exception ex)
            {
                return Api.Fail("数据模型 " + dataId + " 的条件无法执行: " + ex.Message);
            }
            return answer(found.Select(d => named(t.Rows[dt.Rows.IndexOf(d)])), cols);
        }

        /// <summary>The table as a DataTable, each column typed by its first value.</summary>
        internal static DataTable ToDataTable(Tbl t)
        {
            DataTable dt = new DataTable();
            foreach (string c in t.Columns)
            {
                JToken v = t.Rows.Select(x => x[c]).FirstOrDefault(x => x != null && x.Type != JTokenType.Null);
                Type type = v == null ? typeof(string) : v.Type == JTokenType.Integer ? typeof(long) : v.Type == JTokenType.Float ? typeof(double)
                    : v.Type == JTokenType.Boolean ? typeof(bool) : v.Type == JTokenType.Date ? typeof(DateTime) : typeof(string);
                dt.Columns.Add(c, type);
            }
            foreach (JObject row in t.Rows)
            {
                DataRow d = dt.NewRow();
                foreach (DataColumn c in dt.Columns)
                {
                    JToken v = row[c.ColumnName];
                    d[c] = v == null || v.Type == JTokenType.Null ? DBNull.Value : v.ToObject(c.DataType);
                }
                dt.Rows.Add(d);
            }
            return dt;
        }
    }
}
