// Small working replacement of the product's document server: the cloud / archive disk of Service/DiskService.asmx over tables
// diskfolders (the projects and their folders: id, pid, proj_id, name, type), diskfiles (the files in them), diskperms (the global
// permissions: name, action, users) and diskborrows (the borrow requests made from the user's borrow box, the stored view
// dv_f0047432-2c75-4e48-aefb-12ed6f47504d), the files uploaded into a folder (UserAPI.ashx app/net/file/docload, kept as stored files too); and the tree modules' archive-borrow modules (GetArchBorrowModule, table archborrowmodules).
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FenraDexServer
{
    static class DiskApi
    {
        const string BorrowBox = "dv_f0047432-2c75-4e48-aefb-12ed6f47504d";
        /// <summary>The folder columns that the disk tab's nodes read (EZDiskArchPanel, ArchNodeTag; OpsData names them).</summary>
        static readonly string[] FolderCols = { "catalog_id", "catalog_type", "upload_id", "Field_Folder_ID", "Field_PFolder_ID", "Field_Folder_Name", "Field_Folder_Type", "Field_Proj_ID" };
        static readonly string[] FileCols = { "Field_File_ID", "file_id", "Field_File_Name", "Field_File_Creator_Name", "upload_id" };

        public static void Register()
        {
            Api.On("GetArchBorrowModule", r => Api.Rows(Store.T("archborrowmodules").Where(m => Store.Same(m["pmoduleid"], r["pmoduleid"])), Api.Cols(Store.T("archborrowmodules"))));
            // The global permissions: {"action":["userid",...]} per permission name.
            Api.On("DiskService.asmx|GetArchGlobalPermission", r =>
            {
                JObject reply = new JObject { ["ok"] = true };
                foreach (IGrouping<string, JObject> perm in Store.T("diskperms").Rows.GroupBy(p => Store.Str(p["name"])))
                {
                    reply[perm.Key] = new JObject(perm.Select(p => new JProperty(Store.Str(p["action"]),
                        new JArray((Store.Str(p["users"]) ?? "").Split(',').Where(u => u.Length > 0))))).ToString(Formatting.None);
                }
                return Reply.Json(reply);
            });
            // The folders under folderid (the projects at the root), or those whose name holds search_key.
            Api.On("DiskService.asmx|GetCloudDiskFolders", r =>
            {
                string key = r["search_key"];
                IEnumerable<JObject> rows = string.IsNullOrEmpty(key)
                    ? Store.T("diskfolders").Where(f => Store.Same(f["pid"], r["folderid"] ?? ""))
                    : Store.T("diskfolders").Where(f => (Store.Str(f["name"]) ?? "").Contains(key));
                return Api.RowsT(rows.Select(f => new JObject
                {
                    ["catalog_id"] = f["id"], ["catalog_type"] = f["pid"], ["upload_id"] = f["pid"], ["Field_Folder_ID"] = f["id"], ["Field_PFolder_ID"] = f["pid"],
                    ["Field_Folder_Name"] = f["name"], ["Field_Folder_Type"] = f["type"], ["Field_Proj_ID"] = f["proj_id"]
                }), FolderCols);
            });
            // Field_File_ID is the stored file's id (ArchNodeTag.AffixID: the download reads it), file_id the row's.
            Api.On("DiskService.asmx|GetCloudDiskFiles", r => Api.RowsT(Store.T("diskfiles")
                .Where(f => Store.Same(f["folder_id"], r["folderid"]) && Store.Same(f["proj_id"], r["proj_id"]))
                .Select(f => new JObject
                {
                    ["Field_File_ID"] = f["affix_id"], ["file_id"] = f["file_id"], ["Field_File_Name"] = f["file_name"], ["Field_File_Creator_Name"] = f["creator"], ["upload_id"] = f["affix_id"]
                }), FileCols));
            // A file uploaded into the folder catalogID: stored under a new affix id, listed among the folder's files; with fn: the stored file.
            Api.On("app/net/file/docload", r =>
            {
                if (r.FileBytes == null && r["fn"] != null) return new Reply { Body = System.IO.File.ReadAllBytes(Store.BlobPath(r["fn"])) };
                JObject folder = Store.T("diskfolders").Find("id", r["catalogID"]);
                if (folder == null || r.FileBytes == null) return Api.Fail("没有上传的文件或文件夹: " + r["catalogID"]);
                string affixid = System.Guid.NewGuid().ToString();
                System.IO.File.WriteAllBytes(Store.BlobPath(affixid), r.FileBytes);
                TransferApi.Register(affixid, System.IO.Path.GetFileName(r.FileName), null, r.FileBytes.LongLength, TransferApi.Md5(r.FileBytes), r.UserID);
                Store.T("sysfiles").Save();
                Tbl files = Store.T("diskfiles");
                files.Add(new JObject
                {
                    ["file_id"] = files.NextId("file_id"), ["folder_id"] = r["catalogID"], ["proj_id"] = folder["proj_id"], ["file_name"] = System.IO.Path.GetFileName(r.FileName),
                    ["affix_id"] = affixid, ["creator"] = r.User == null ? "" : r.User["UserName"]
                });
                files.Save();
                return Api.Ok(affixid);
            });
            // The project's tree permissions, none stored: the project file menu shows its borrow item only.
            Api.On("DiskService.asmx|GetArtTreePermission", r => Reply.Json(new JObject { ["ok"] = true }));
            // A borrow request of the user's borrow-box rows: stored as a flow, the rows leave the box.
            Api.On("DiskService.asmx|CreateBorrowingProcess", r =>
            {
                Tbl box = Store.T(BorrowBox), borrows = Store.T("diskborrows");
                string[] ids = (r["borrowfileids"] ?? "").Split(',');
                List<JObject> rows = box.Where(b => Store.Same(b["UserID"], r.UserID) && ids.Contains(Store.Str(b["archfileid"]))).ToList();
                if (rows.Count == 0) return Api.Fail("没有需要借用的文档");
                int id = borrows.NextId("id");
                borrows.Add(new JObject { ["id"] = id, ["UserID"] = r.UserID, ["archfileids"] = string.Join(",", rows.Select(b => Store.Str(b["archfileid"]))), ["CreateTime"] = Store.Now() });
                foreach (JObject b in rows) box.Rows.Remove(b);
                borrows.Save();
                box.Save();
                return Reply.Json(new JObject { ["ok"] = true, ["flowchartTaskRelationID"] = id, ["projectID"] = rows[0]["proj_id"] });
            });
        }
    }
}
