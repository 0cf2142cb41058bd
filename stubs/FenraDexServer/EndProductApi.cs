// Small working replacement of the product's document server: the end products' methods (提交成果, FrmSubmitEndProduct):
// a drawing's version marked as an end product, its submitted copy in the check area, linked to that version, and in the
// base version whether the work item has reviewers.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace FenraDexServer
{
    static class EndProductApi
    {
        public static void Register()
        {
            // The members of the project's work item (table worktask_user) in a review role (校对, 审核, 审定: a role naming 校 or 审).
            Api.On("ExistsCheckRoleUsers", r => Api.Ok(Store.T("worktask_user").Rows.Count(u => Store.Same(u["Proj_id"], r["proj_id"])
                && Store.Same(u["Workitem_id"], r["taskid"]) && !string.IsNullOrEmpty(Store.Str(u["User_ID"])) && (Store.Str(u["User_Role"]) ?? "").IndexOfAny(new[] { '校', '审' }) >= 0)));
            // The version is an end product of the category (table epversions: one row a file and version).
            Api.On("SetFileIsEPVersion", r =>
            {
                if (FileApi.Files.Find("ID", r["fileid"]) == null) return Api.Fail("文件不存在: " + r["fileid"]);
                Tbl eps = Store.T("epversions");
                JObject ep = eps.Where(x => Store.Same(x["FileID"], r["fileid"]) && Store.Same(x["VersionNo"], r["versionNo"])).FirstOrDefault()
                    ?? eps.Add(new JObject { ["FileID"] = Store.Int(r["fileid"]), ["VersionNo"] = Store.Int(r["versionNo"]) });
                ep["EndProductCategory"] = r["endProductCategory"] ?? "";
                ep["UserID"] = r.UserID;
                ep["UpdateTime"] = Store.Now();
                eps.Save();
                return Api.Ok(1);
            });
            // The drawing's version as a file of the check area's catalog (its name: the path's last part), linked to the drawing
            // (LinkFileID, LinkVersionNo); a copy of that name already there takes the new content.
            Api.On("submitWithLinkFile", r =>
            {
                JObject from = FileApi.Files.Find("ID", r["fromFileId"]), cat = CatalogApi.Find(r["newcatalogid"]);
                if (from == null) return Api.Fail("文件不存在: " + r["fromFileId"]);
                if (cat == null) return Api.Fail("目录不存在: " + r["newcatalogid"]);
                if (!Store.Same(from["VersionNo"], r["fromFileVersionNo"])) return Api.Fail("版本不存在: " + r["fromFileVersionNo"]);
                string name = (r["newfilename"] ?? "").Split('\\', '/').Last();
                JObject copy = FileApi.Live().FirstOrDefault(f => Store.Same(f["CatalogID"], cat["ID"]) && Store.Same(f["FileName"], name));
                if (copy == null)
                {
                    copy = FileApi.Files.Add(new JObject(from) { ["ID"] = FileApi.Files.NextId("ID"), ["CatalogID"] = cat["ID"], ["FileName"] = name,
                        ["VersionNo"] = 0, ["LockUser"] = "", ["CreateUser"] = r.UserID, ["CreateTime"] = Store.Now() });
                }
                else
                {
                    foreach (string c in new[] { "AffixID", "FileAbstract", "FileSize" }) copy[c] = from[c];
                    copy["VersionNo"] = Store.Int(copy["VersionNo"]) + 1;
                }
                FileApi.Files.Set(copy, "LinkFileID", from["ID"]);
                FileApi.Files.Set(copy, "LinkVersionNo", Store.Int(r["fromFileVersionNo"]));
                copy["UploadUser"] = r.UserID;
                copy["UpdateTime"] = Store.Now();
                FileApi.Files.Save();
                return Api.Rows(new[] { new JObject { ["fileid"] = copy["ID"] } }, new[] { "fileid" });
            });
        }
    }
}
