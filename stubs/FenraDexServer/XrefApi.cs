// Small working replacement of the product's document server: the xref jobs' methods (the drawings that may be picked as a
// drawing's xref, a drawing's recorded xrefs, and the collaboration updater's projects, xref files and their users) over the
// files, catalogs and xrefs tables. A link of table xrefs is new while its IsNew is 1 (as GetNewXrefsCount counts it).
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace FenraDexServer
{
    static class XrefApi
    {
        static readonly string[] PickCols = { "CatalogId", "ParentCatalogId", "FileID", "FileName", "CATALOG_NAME", "FileType", "is_delete" };
        static readonly string[] RefCols = { "path", "catalogid", "fileid", "currVersion", "checkIn", "file_abs", "createBy", "is_delete" };
        static readonly string[] NewCols = { "ID", "ifileid", "AppRevitID", "lVersion", "FileState", "iLockStatus", "File_State", "User_ID", "FileName",
            "vcFileName", "vcRelativePath", "rdbFileId", "FileAbstract", "dcTime", "is_delete" };
        static readonly string[] UseCols = { "ifileid", "vcRelativePath", "dcTime", "iLockUserID", "vcLockUserName" };

        public static void Register()
        {
            // The drawings that may replace an xref (FrmSelectXrefs): the reference area's (GetInsertXrefFiles) or the work
            // area's (GetComponentXrefFiles) catalogs and drawings of the catalog's project, under a project root row
            // (ParentCatalogId -1), the drawing itself left out.
            Api.On("GetInsertXrefFiles", r => Pick(r, 1));
            Api.On("GetComponentXrefFiles", r => Pick(r, 2));
            // A drawing's recorded xrefs (BIMHelper.CheckExtRefFiles): the referenced drawing's project path, ids, version,
            // whether it is checked out, its digest and its creator.
            Api.On("GetXRefFiles", r => Api.Rows(Links().Where(l => Store.Same(l.x["FileID"], r["fileid"])).Select(l =>
            {
                JObject v = FileApi.View(l.xf);
                return new JObject { ["path"] = v["filepath"], ["catalogid"] = v["CatalogID"], ["fileid"] = v["FileID"], ["currVersion"] = v["VersionNo"],
                    ["checkIn"] = v["File_State"], ["file_abs"] = v["FileAbstract"], ["createBy"] = v["CreatedBy"], ["is_delete"] = v["is_delete"] };
            }), RefCols));
            // The projects of the user's org that have xref links.
            Api.On("GetXrefProjects", r => Api.Rows(Links().Select(l => Store.Str(l.f["proj_id"])).Distinct()
                .Where(p => Store.T("projects").Where(x => Store.Same(x["PrjGuid"], p) && Store.Same(x["orguid"], r.User["orguid"])).Any())
                .Select(p => new JObject { ["iProj_id"] = p }), new[] { "iProj_id" }));
            // A project's referenced drawings, each once: isNewXrefs only those of new links, isLocked 0 only those of drawings
            // the user has checked out.
            Api.On("GetNewXrefFiles", r => Api.Rows(Links(r).Where(l => Store.Same(l.f["proj_id"], r["proj_id"]))
                .GroupBy(l => Store.Str(l.xf["ID"])).Select(g => New(g.First().xf)), NewCols));
            // The drawings that use a referenced drawing, under the same two choices.
            Api.On("GetXrefUseFiles", r => Api.Rows(Links(r).Where(l => Store.Same(l.xf["ID"], r["xrefFileId"])).Select(l =>
            {
                JObject v = FileApi.View(l.f), u = Store.T("users").Find("UserID", Store.Str(v["LockUser"]));
                return new JObject { ["ifileid"] = v["FileID"], ["vcRelativePath"] = v["filepath"], ["dcTime"] = v["UpdateTime"], ["iLockUserID"] = v["LockUser"],
                    ["vcLockUserName"] = u == null ? v["LockUser"] : u["UserName"] };
            }), UseCols));
        }

        class Link { public JObject x, f, xf; }

        /// <summary>The xref links whose drawing and referenced drawing are both live.</summary>
        static IEnumerable<Link> Links()
        {
            return Store.T("xrefs").Rows.Select(x => new Link { x = x, f = File(x["FileID"]), xf = File(x["XrefFileID"]) }).Where(l => l.f != null && l.xf != null);
        }

        static IEnumerable<Link> Links(Req r)
        {
            return Links().Where(l => (!r.Flag("isNewXrefs") || Store.Int(l.x["IsNew"]) == 1)
                && (r.Flag("isLocked") || Store.Same(FileApi.View(l.f)["LockUser"], r.UserID)));
        }

        static JObject File(JToken id) { return FileApi.Live().FirstOrDefault(f => Store.Same(f["ID"], Store.Str(id))); }

        static JObject New(JObject f)
        {
            JObject v = FileApi.View(f);
            int state = Store.Int(v["IsLocked"]) == 1 ? 2 : 0;
            return new JObject { ["ID"] = v["FileID"], ["ifileid"] = v["FileID"], ["AppRevitID"] = v["VersionNo"], ["lVersion"] = v["VersionNo"], ["FileState"] = state,
                ["iLockStatus"] = state, ["File_State"] = v["File_State"], ["User_ID"] = v["User_ID"], ["FileName"] = v["filepath"], ["vcFileName"] = v["FileName"],
                ["vcRelativePath"] = v["filepath"], ["rdbFileId"] = v["FileAbstract"], ["FileAbstract"] = v["FileAbstract"], ["dcTime"] = v["UpdateTime"], ["is_delete"] = v["is_delete"] };
        }

        static Reply Pick(Req r, int area)
        {
            JObject cat = CatalogApi.Find(r["catalogid"]);
            if (cat == null) return Api.Fail("目录不存在: " + r["catalogid"]);
            string prj = Store.Str(cat["proj_id"]);
            List<JObject> rows = new List<JObject> { new JObject { ["CatalogId"] = 0, ["ParentCatalogId"] = -1, ["FileID"] = 0, ["FileName"] = Store.Str(Store.T("projects").Find("PrjGuid", prj)?["PrjName"]) ?? prj, ["CATALOG_NAME"] = "", ["FileType"] = "CATA", ["is_delete"] = 0 } };
            List<int> ids = new List<int>();
            foreach (JObject root in CatalogApi.Catalogs.Where(c => Store.Int(c["P_ID"]) == 0 && Store.Same(c["proj_id"], prj) && Store.Int(c["CatalogType"]) == area && CatalogApi.Find(Store.Str(c["ID"])) != null).ToList())
            {
                foreach (JObject c in new[] { root }.Concat(CatalogApi.Descendants(Store.Int(root["ID"]))))
                {
                    ids.Add(Store.Int(c["ID"]));
                    rows.Add(new JObject { ["CatalogId"] = c["ID"], ["ParentCatalogId"] = Store.Int(c["P_ID"]), ["FileID"] = 0, ["FileName"] = c["CatalogName"], ["CATALOG_NAME"] = c["CatalogName"], ["FileType"] = "CATA", ["is_delete"] = 0 });
                }
            }
            rows.AddRange(FileApi.Live().Where(f => ids.Contains(Store.Int(f["CatalogID"])) && !Store.Same(f["ID"], r["fileid"])).Select(f => new JObject
                { ["CatalogId"] = -Store.Int(f["ID"]), ["ParentCatalogId"] = f["CatalogID"], ["FileID"] = f["ID"], ["FileName"] = f["FileName"], ["CATALOG_NAME"] = "", ["FileType"] = "DesignFile", ["is_delete"] = 0 }));
            return Api.Rows(rows, PickCols);
        }
    }
}
