// Small working replacement of the product's document server: the base-version service (/bimsystem/ColBaseHandler.ashx)
// that adding phases and disciplines to a catalog calls: the names the picker leaves out (those already under the
// catalog) and the creation of the picked catalogs under it.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace FenraDexServer
{
    static class BaseVersionApi
    {
        public static void Register()
        {
            // The client reads a JSON object of comma-joined names: the names already under the catalog are not offered again.
            Api.On("GetIgnoredPhases", r => Ignored(r, "ignoredPhases"));
            Api.On("GetIgnoredSpecs", r => Ignored(r, "ignoredSpecs"));
            Api.On("CreateBIMCatalogs", Create);
        }

        static IEnumerable<JObject> Children(int pid)
        {
            return CatalogApi.Catalogs.Where(c => Store.Int(c["Status"], 1) == 1 && Store.Int(c["P_ID"]) == pid);
        }

        static Reply Ignored(Req r, string key)
        {
            JObject p = CatalogApi.Find(r["pcatalogid"]);
            if (p == null) return Api.Fail("目录不存在: " + r["pcatalogid"]);
            return Api.Ok(new JObject { [key] = string.Join(",", Children(Store.Int(p["ID"])).Select(c => Store.Str(c["CatalogName"]))) });
        }

        /// <summary>Creates each named catalog that the parent does not hold yet; the reply is the created names, comma-joined.</summary>
        static Reply Create(Req r)
        {
            JObject p = CatalogApi.Find(r["pcatalogid"]);
            if (p == null) return Api.Fail("上级目录不存在: " + r["pcatalogid"]);
            int pid = Store.Int(p["ID"]);
            List<string> created = new List<string>();
            foreach (string n in (r["catalognames"] ?? "").Split(','))
            {
                string name = n.Trim();
                if (name.Length == 0 || Children(pid).Any(c => Store.Same(c["CatalogName"], name))) continue;
                CatalogApi.Catalogs.Add(new JObject
                {
                    ["ID"] = CatalogApi.Catalogs.NextId("ID"), ["P_ID"] = pid, ["proj_id"] = p["proj_id"], ["CatalogName"] = name, ["AreaName"] = p["AreaName"],
                    ["CatalogType"] = p["CatalogType"], ["NodeType"] = r["nodetype"] ?? "", ["Creator"] = r.UserID, ["Owner"] = r.UserID,
                    ["RowGuid"] = Guid.NewGuid().ToString(), ["Virtual"] = 0, ["Hidden"] = 0, ["Local"] = 0, ["KeyValue"] = "",
                    ["SeqNo"] = Children(pid).Count(), ["Status"] = 1, ["CreateTime"] = Store.Now(), ["UpdateTime"] = Store.Now()
                });
                created.Add(name);
            }
            CatalogApi.Catalogs.Save();
            return Api.Ok(string.Join(",", created));
        }
    }
}
