// Small working replacement of the product's document server: batch print and batch archive: the archive
// workflow's settings (table flowsettings, kind Arc), a file's disabled mark and the drawings handed to a workflow's data entity (table wfprocessfiles).
using System.Linq;
using Newtonsoft.Json.Linq;

namespace FenraDexServer
{
    static class BatchPrintApi
    {
        public static void Register()
        {
            Api.On("GetToArcSetFlow", r => FormsApi.Flow("Arc", r["navGuid"], new[] { "is_create_cloud_workflow", "can_edit_createflow_option",
                "workflowguid", "workflowid", "createflow_checked", "sop_checked", "my_node_type", "EZ_MODULEID", "EZ_FORMID", "BIZTYPE" }));
            // A file marked disabled (Status 0) or live again (Status 1), as an upload does before it.
            Api.On("ModifyDwgStatus", r =>
            {
                Tbl files = Store.T("files");
                JObject f = files.Find("ID", r["fileid"]);
                if (f == null) return Api.Fail("文件不存在: " + r["fileid"]);
                files.Set(f, "Status", r.Int("disabled") == 1 ? 0 : 1);
                files.Save();
                return Api.Ok();
            });
            // A drawing (file and version) handed to a data entity: its uploaded attachments and its path in the project; the new row's ID.
            Api.On("AddWfProcessFiles", r =>
            {
                if (string.IsNullOrEmpty(r["dataEntity"])) return Api.Fail("缺少资料实例");
                if (FileApi.Files.Find("ID", r["linkfileid"]) == null) return Api.Fail("文件不存在: " + r["linkfileid"]);
                Tbl files = Store.T("wfprocessfiles");
                var row = new JObject { ["ID"] = files.NextId("ID"), ["LinkFileID"] = r.Int("linkfileid"), ["DATA_ID"] = r["dataEntity"],
                    ["VersionNo"] = r["linkfileversionno"] ?? "", ["FileAbstract"] = r["linkfileabstract"] ?? "", ["FileName"] = r["filename"] ?? "",
                    ["AffixID"] = r["zipaffixid"] ?? "", ["zip_affix_id"] = r["zipaffixid"] ?? "", ["PltAffixID"] = r["pltaffixid"] ?? "", ["FILE_STATE"] = "" };
                foreach (string c in new[] { "prjguid", "destpath", "destcatalogid", "specname", "viewpic", "blockname", "ext" }) row[c] = r[c] ?? "";
                row["userid"] = r["userid"] ?? r.UserID;
                files.Add(row);
                files.Save();
                return Api.Ok(row["ID"]);
            });
        }
    }
}
