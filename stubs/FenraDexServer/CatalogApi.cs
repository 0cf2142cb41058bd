// Small working replacement of the product's document server: the project's catalog tree (roots, children,
// catalog rows under the several column names the client reads, add/rename/delete, paths, shortcuts).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace FenraDexServer
{
    static class CatalogApi
    {
        public static Tbl Catalogs { get { return Store.T("catalogs"); } }

        /// <summary>Columns of a catalog row as the tree, its tags and the catalog helpers read them.</summary>
        public static readonly string[] CatCols = { "ID", "CatalogID", "CatlogNodeID", "CATALOG_ID", "Catalog_ID", "P_ID", "PARENT_ID", "Pcatalog_ID",
            "CatalogName", "CATALOG_NAME", "Catalog_Name", "目录名", "CatlogTitle", "Title", "CatalogType", "CATALOG_TYPE", "TYPE_ID",
            "NodeType", "KeyValue", "Virtual", "FileCount", "Creator", "Owner", "UpdateTime", "DataId", "FullSeqNo", "SeqNo", "Catalog_FullCode",
            "Catalog_WUsers", "CategoryID", "FolderTypeID", "SERVER_DIR", "LOCAL_FILE", "SCHEME", "ORGNAME", "PERIODNAME", "DEP", "CHECK_STATUS",
            "RowGuid", "proj_id", "TaskId", "Gtt_TskID", "LEVEL_STAR_PHASE", "CatalogGuid", "ParentGuid", "FullPath", "IsPrjDir", "CadFileType" };
        /// <summary>Multi-tab roots carry CatalogType1 as well; its presence is what marks such a row.</summary>
        static readonly string[] MultiTabCols = CatCols.Concat(new[] { "CatalogType1" }).ToArray();

        public static void Register()
        {
            Api.On("GetProjectDwgCatalog", r => Api.Rows(Roots(r.Get("PrjGuid")).Select(View), CatCols));
            Api.On("GetMultiTabRootCatalogNodes", r => Api.Rows(Roots(r["prjguid"])
                .Where(c => r.Int("catalogtype") < 0 || Store.Int(c["CatalogType"]) == r.Int("catalogtype")).Select(View), MultiTabCols));
            Api.On("GetDwgChildrenCatalog", r => Children(r["CatalogID"], r.Int("PageID")));
            Api.On("GetMultiTabChildrenCatalogNodes", r => Children(r["catalogid"]));
            Api.On("CDBIMGetCatalogList3", r => Children(r["Pcatalog_ID"]));
            Api.On("CDBIMGetCatalogList", r => Children(r["Pcatalog_ID"]));
            Api.On("CDBIMFileCatalogGetList", r => Children(r["Pcatalog_ID"]));
            Api.On("CDBIMCatalogGetInfo", r => One(r["Catalog_id"]));
            Api.On("GetCatalogData2", r => One(r["catalogID"]));
            Api.On("CDBIMCatalogGetInfo2", r => Api.Rows(Live().Where(c => Store.Same(c["proj_id"], r["ProjectGuid"])
                && Store.Same(c["CatalogName"], r["Cata_name"])).Select(View), CatCols));
            Api.On("GetCatalogData", r =>
            {
                string prefix = (r["fullPathPrefix"] ?? "").Trim('\\');
                return Api.Rows(Live().Where(c => Store.Same(c["proj_id"], r["prjGuid"])).Select(View)
                    .Where(v => prefix.Length == 0 || Store.Str(v["FullPath"]).StartsWith(prefix, StringComparison.OrdinalIgnoreCase)), CatCols);
            });
            Api.On("CDBIMCatalogGetCount", r => Api.Ok(Live().Count(c => Store.Same(c["P_ID"], r["Catalog_id"]) && Store.Same(c["CatalogName"], r["Catalog_name"]))));
            Api.On("CDBIMCatalogGetDeletedID", r => Api.Rows((r["catalogids"] ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Where(id => Find(id.Trim()) == null).Select(id => new JObject { ["Catalog_id"] = Store.Int(id.Trim()) }), new[] { "Catalog_id" }));
            Api.On("CDBIMCatalogGetAllChildrenID", r => Api.Rows(Descendants(Store.Int(r["catalog_id"], -1)).Select(View), CatCols));
            Api.On("GetPathByCatalogID", r => PathOf(r["CatalogID"]));
            Api.On("getCatalogFullPath", r => PathOf(r["catalogId"]));
            Api.On("getDwgCatalogName", r => { JObject c = Find(r["catalogid"]); return Api.Ok(c == null ? null : c["CatalogName"]); });
            Api.On("InsertCatalogData", Insert);
            Api.On("UpdateCatalog", Rename);
            Api.On("DeleteCatalog", Delete);

            Api.On("GetShortcutCatalog", r => Api.Rows(Store.T("shortcuts").Where(s => Store.Same(s["UserID"], r["fldrUserID"])).Select(s =>
            {
                JObject c = Find(Store.Str(s["CatalogID"]));
                if (c == null || (r["prjGuid"] != null && !Store.Same(c["proj_id"], r["prjGuid"]))) return null;
                JObject v = View(c);
                v["CatlogTitle"] = v["Title"] = v["CatalogType"] = s["FolderName"];
                return v;
            }).Where(v => v != null), CatCols));
            // The client sends the user under @catalogID (InsertFldr) and @prjGuid (delFldr).
            Api.On("InsertFldr", r =>
            {
                if (Find(r["fileviewCatalogID"]) == null) return Api.Fail("目录不存在: " + r["fileviewCatalogID"]);
                Tbl s = Store.T("shortcuts");
                s.Rows.RemoveAll(x => Store.Same(x["UserID"], r["catalogID"]) && Store.Same(x["CatalogID"], r["fileviewCatalogID"]));
                s.Add(new JObject { ["UserID"] = r["catalogID"], ["CatalogID"] = Store.Int(r["fileviewCatalogID"]), ["FolderName"] = r["folderName"] ?? "" });
                s.Save();
                return Api.Ok(1);
            });
            Api.On("delFldr", r =>
            {
                Tbl s = Store.T("shortcuts");
                int n = s.Rows.RemoveAll(x => Store.Same(x["UserID"], r["prjGuid"]) && Store.Same(x["CatalogID"], r["catalogid"]));
                s.Save();
                return Api.Ok(n);
            });
        }

        static IEnumerable<JObject> Live() { return Catalogs.Where(c => Store.Int(c["Status"], 1) == 1); }

        public static JObject Find(string id) { return id == null ? null : Live().FirstOrDefault(c => Store.Same(c["ID"], id)); }

        static IEnumerable<JObject> Roots(string prjGuid)
        {
            return Live().Where(c => Store.Int(c["P_ID"]) == 0 && Store.Same(c["proj_id"], prjGuid)).OrderBy(c => Store.Int(c["SeqNo"])).ThenBy(c => Store.Int(c["ID"]));
        }

        /// <summary>
        /// The catalog's sub-catalogs; with its entity rows (table catalogentities: a data model's page node, filed under the catalog or
        /// under one of its pages, PageID) as a second table. A page (PageID &gt;= 0) holds only its entity rows.
        /// </summary>
        static Reply Children(string pid, int page = -1)
        {
            if (Find(pid) == null) return Api.Fail("目录不存在: " + pid);
            IEnumerable<JObject> cats = Live().Where(c => page < 0 && Store.Same(c["P_ID"], pid)).OrderBy(c => Store.Int(c["SeqNo"])).ThenBy(c => Store.Int(c["ID"])).Select(View);
            Tbl ents = Store.T("catalogentities");
            List<JObject> es = ents.Where(e => Store.Same(e["CatalogID"], pid) && Store.Int(e["PageID"], -1) == page).ToList();
            if (es.Count == 0) return Api.Rows(cats, CatCols);
            return Reply.Json(new JObject { ["ok"] = true, ["results"] = new JObject { ["Table"] = Api.Pick(cats, CatCols), ["Table1"] = Api.Pick(es, Api.Cols(ents)) } });
        }

        static Reply One(string id)
        {
            JObject c = Find(id);
            return Api.Rows(c == null ? new JObject[0] : new[] { View(c) }, CatCols);
        }

        public static IEnumerable<JObject> Descendants(int id)
        {
            foreach (JObject c in Live().Where(x => Store.Int(x["P_ID"]) == id).ToList())
            {
                yield return c;
                foreach (JObject d in Descendants(Store.Int(c["ID"]))) yield return d;
            }
        }

        /// <summary>The catalog's path below the project, e.g. 设计工作区\建筑.</summary>
        public static string PathOf(JObject c)
        {
            List<string> names = new List<string>();
            for (int guard = 0; c != null && guard < 100; guard++)
            {
                names.Insert(0, Store.Str(c["CatalogName"]));
                int pid = Store.Int(c["P_ID"]);
                c = pid == 0 ? null : Catalogs.Find("ID", pid);
            }
            return string.Join("\\", names);
        }

        static Reply PathOf(string id)
        {
            JObject c = Find(id);
            return c == null ? Api.Fail("目录不存在: " + id) : Api.Ok(PathOf(c));
        }

        public static JObject RootOf(JObject c)
        {
            for (int guard = 0; guard < 100 && Store.Int(c["P_ID"]) != 0; guard++)
            {
                JObject p = Catalogs.Find("ID", Store.Int(c["P_ID"]));
                if (p == null) break;
                c = p;
            }
            return c;
        }

        /// <summary>One catalog row with every name the client reads it under.</summary>
        public static JObject View(JObject c)
        {
            int id = Store.Int(c["ID"]), pid = Store.Int(c["P_ID"]);
            string name = Store.Str(c["CatalogName"]), path = PathOf(c), area = Store.Str(RootOf(c)["AreaName"]);
            JObject v = new JObject
            {
                ["ID"] = id, ["CatalogID"] = id, ["CatlogNodeID"] = id, ["CATALOG_ID"] = id, ["Catalog_ID"] = id,
                ["P_ID"] = pid, ["PARENT_ID"] = pid, ["Pcatalog_ID"] = pid,
                ["CatalogName"] = name, ["CATALOG_NAME"] = name, ["Catalog_Name"] = name, ["目录名"] = name, ["CatlogTitle"] = name, ["Title"] = name,
                ["CatalogType"] = area, ["CatalogType1"] = area, ["CATALOG_TYPE"] = area, ["TYPE_ID"] = Store.Int(c["CatalogType"]),
                ["NodeType"] = Store.Str(c["NodeType"]) ?? "", ["KeyValue"] = Store.Str(c["KeyValue"]) ?? "", ["Virtual"] = Store.Int(c["Virtual"]),
                ["FileCount"] = FileApi.Live().Count(f => Store.Int(f["CatalogID"]) == id),
                ["Creator"] = Store.Str(c["Creator"]) ?? "", ["Owner"] = Store.Str(c["Owner"]) ?? "", ["UpdateTime"] = c["UpdateTime"],
                ["DataId"] = "", ["FullSeqNo"] = Store.Int(c["SeqNo"]).ToString(), ["SeqNo"] = Store.Int(c["SeqNo"]), ["Catalog_FullCode"] = path,
                ["Catalog_WUsers"] = "", ["CategoryID"] = Store.Int(c["CatalogType"]), ["FolderTypeID"] = Store.Int(c["CatalogType"]),
                ["SERVER_DIR"] = "BIM\\" + Store.Str(c["proj_id"]) + "\\" + path, ["LOCAL_FILE"] = Store.Int(c["Local"]),
                ["SCHEME"] = Store.Str(c["SCHEME"]) ?? "", ["ORGNAME"] = Store.Str(c["ORGNAME"]) ?? "", ["PERIODNAME"] = Store.Str(c["PERIODNAME"]) ?? "",
                ["DEP"] = path.Split('\\').Length - 1, ["CHECK_STATUS"] = "", ["RowGuid"] = Store.Str(c["RowGuid"]) ?? "",
                ["proj_id"] = Store.Str(c["proj_id"]), ["TaskId"] = Store.Str(c["TaskId"]) ?? "", ["Gtt_TskID"] = Store.Str(c["TaskId"]) ?? "",
                // The level (area type) that a folder made under the catalog takes as its type.
                ["LEVEL_STAR_PHASE"] = Store.Int(c["CatalogType"]),
                ["CatalogGuid"] = id, ["ParentGuid"] = pid.ToString(), ["FullPath"] = path, ["IsPrjDir"] = "0", ["CadFileType"] = "0"
            };
            return v;
        }

        static int Flag(Req r, string name) { return r.Flag(name) ? 1 : 0; }

        static Reply Insert(Req r)
        {
            int pid = r.Int("pCatalogID", 0);
            string name = (r["catalogName"] ?? "").Trim(), prj = r["prjGuid"];
            if (name.Length == 0) return Api.Fail("目录名称不能为空");
            if (pid > 0 && Find(pid.ToString()) == null) return Api.Fail("上级目录不存在: " + pid);
            if (Live().Any(c => Store.Int(c["P_ID"]) == pid && Store.Same(c["proj_id"], prj) && Store.Same(c["CatalogName"], name)))
            {
                return Api.Fail("目录已存在: " + name);
            }
            int id = Catalogs.NextId("ID");
            Catalogs.Add(new JObject
            {
                ["ID"] = id, ["P_ID"] = pid, ["proj_id"] = prj, ["CatalogName"] = name, ["AreaName"] = name,
                ["CatalogType"] = r.Int("catalogType", 0), ["NodeType"] = r["nodeType"] ?? r.Int("catalogType", 0).ToString(),
                ["Creator"] = r["userID"] ?? r.UserID, ["Owner"] = r["owner"] ?? "", ["RowGuid"] = r["rowGuid"] ?? Guid.NewGuid().ToString(),
                ["Virtual"] = Flag(r, "isVirtual"), ["Hidden"] = Flag(r, "isHidden"), ["Local"] = Flag(r, "isLocal"), ["KeyValue"] = r["keyValue"] ?? "",
                ["SeqNo"] = Live().Count(c => Store.Int(c["P_ID"]) == pid), ["Status"] = 1, ["CreateTime"] = Store.Now(), ["UpdateTime"] = Store.Now()
            });
            Catalogs.Save();
            return Api.Ok(id);
        }

        static Reply Rename(Req r)
        {
            JObject c = Find(r["catalogID"]);
            string name = (r["catalogName"] ?? "").Trim();
            if (c == null) return Api.Fail("目录不存在: " + r["catalogID"]);
            if (name.Length == 0) return Api.Fail("目录名称不能为空");
            if (Live().Any(x => x != c && Store.Same(x["P_ID"], Store.Str(c["P_ID"])) && Store.Same(x["proj_id"], Store.Str(c["proj_id"])) && Store.Same(x["CatalogName"], name)))
            {
                return Api.Fail("目录已存在: " + name);
            }
            c["CatalogName"] = name;
            c["UpdateTime"] = Store.Now();
            Catalogs.Save();
            return Api.Ok(1);
        }

        /// <summary>Marks the catalog, its sub-catalogs and their files deleted.</summary>
        static Reply Delete(Req r)
        {
            JObject c = Find(r["catalogID"]);
            if (c == null) return Api.Fail("目录不存在: " + r["catalogID"]);
            List<JObject> all = Descendants(Store.Int(c["ID"])).ToList();
            all.Add(c);
            HashSet<int> ids = new HashSet<int>(all.Select(x => Store.Int(x["ID"])));
            foreach (JObject x in all) { x["Status"] = 0; x["UpdateTime"] = Store.Now(); }
            foreach (JObject f in FileApi.Live().Where(f => ids.Contains(Store.Int(f["CatalogID"]))).ToList()) f["Status"] = 0;
            Catalogs.Save();
            FileApi.Files.Save();
            return Api.Ok(all.Count);
        }
    }
}
