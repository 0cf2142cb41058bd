// Small working replacement of the product's document server: the file jobs of the design tree (delete with its
// workflow and xref checks, new drawings from templates, attributes, copies and exports), over the files, xrefs and
// workflow-file tables.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace FenraDexServer
{
    static class FileToolsApi
    {
        public static void Register()
        {
            // A file takes part in a running workflow while a wfprocessfiles row holds it (LinkFileID) in a running flow.
            Api.On("CheckUsingInWorkflow", r => Api.Ok(Store.T("wfprocessfiles").Rows.Count(w => Store.Same(w["LinkFileID"], r["fileid"]) && Store.Same(w["FILE_STATE"], "运行中"))));
            // A drawing's xrefs as the plug-in read them from the open drawing (xreffiles: rows of xreffileid, refpath) replace its rows.
            Api.On("InsertXRefFiles", r =>
            {
                Tbl xrefs = Store.T("xrefs");
                JObject f = FileApi.Live().FirstOrDefault(x => Store.Same(x["ID"], r["fileid"]));
                xrefs.Rows.RemoveAll(x => Store.Same(x["FileID"], r["fileid"]));
                foreach (JObject x in JArray.Parse(r["xreffiles"] ?? "[]"))
                    xrefs.Add(new JObject { ["ID"] = xrefs.NextId("ID"), ["proj_id"] = f == null ? null : f["proj_id"], ["FileID"] = r.Int("fileid", 0), ["XrefFileID"] = Store.Int(x["xreffileid"]), ["IsNew"] = 1 });
                xrefs.Save();
                return Api.Ok(true);
            });
            // The drawings that reference the given ones as xrefs, with their path and their designer.
            Api.On("GetXRefFileRefUsers", r =>
            {
                HashSet<string> ids = new HashSet<string>((r["xreffileids"] ?? "").Split(',').Select(s => s.Trim()).Where(s => s.Length > 0));
                return Api.Rows(Store.T("xrefs").Where(x => ids.Contains(Store.Str(x["XrefFileID"]))).Select(x => new { x, f = FileApi.Live().FirstOrDefault(f => Store.Same(f["ID"], Store.Str(x["FileID"]))) })
                    .Where(p => p.f != null).Select(p => new JObject { ["File_Id"] = p.f["ID"], ["file_path"] = FileApi.PathOf(p.f), ["xreffileid"] = p.x["XrefFileID"], ["user_id"] = p.f["CreateUser"] }),
                    new[] { "File_Id", "file_path", "xreffileid", "user_id" });
            });
            Api.On("GetFileAttributes", Attributes);
            // The drawings of an area (1 设计参考区: XrefDataID, 4: CheckDataID) that stand for the given work-area drawing.
            Api.On("GetWorkFileToFiles", r => Api.Rows(FileApi.Live().Where(f => Store.Same(f[r.Int("catalogType", 0) == 1 ? "XrefDataID" : "CheckDataID"], r["fileid"])
                && Store.Int(CatalogApi.RootOf(CatalogApi.Catalogs.Find("ID", Store.Int(f["CatalogID"])))["CatalogType"]) == r.Int("catalogType", 0)).Select(FileApi.View), new[] { "FileID", "FileName", "filepath" }));
        }

        /// <summary>The file's attributes as name/value rows, with its drawing type and remark.</summary>
        static Reply Attributes(Req r)
        {
            JObject f = FileApi.Live().FirstOrDefault(x => Store.Same(x["ID"], r["fileID"]));
            if (f == null) return Api.Fail("文件不存在: " + r["fileID"]);
            Func<string, string> user = id => { JObject u = Store.T("users").Find("UserID", id ?? ""); return u != null ? Store.Str(u["UserName"]) : id; };
            var props = new[]
            {
                new[] { "文件名称", Store.Str(f["FileName"]) }, new[] { "文件路径", FileApi.PathOf(f) }, new[] { "版本号", Store.Str(f["VersionNo"]) },
                new[] { "文件大小", Store.Str(f["FileSize"]) }, new[] { "创建人", user(Store.Str(f["CreateUser"])) }, new[] { "锁定人", user(Store.Str(f["LockUser"])) },
                new[] { "创建时间", Store.Str(f["CreateTime"]) }, new[] { "修改时间", Store.Str(f["UpdateTime"]) }, new[] { "备注", Store.Str(f["Description"]) }
            };
            return Api.Rows(props.Select(p => new JObject { ["ATTR_NAME"] = p[0], ["ATTR_VALUE"] = p[1] ?? "", ["__DrawType"] = f["DrawType"], ["__DrawRemark"] = "" }),
                new[] { "ATTR_NAME", "ATTR_VALUE", "__DrawType", "__DrawRemark" });
        }
    }
}
