// Small working replacement of the product's document server: the plot-area methods of printing: the names of
// a drawing's modified, upgraded and voided copies, free in the drawing's folder of the project; the files that printing
// hands to workflows (table wfprocessfiles); the print workflow's settings; the title blocks' plot statuses (table plotstatus);
// the plot files matched to drawings (table matchplotfiles), the work item's plan path and the SOP entries' predecessors.
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace FenraDexServer
{
    static class PrintApi
    {
        public static void Register()
        {
            Api.On("GetDeletedFileName", r => Named(r["projectId"], r["relativePath"], "-作废", "newfilename", "newfileflag", "filepath"));
            Api.On("GetModifiedFileName", r => Named(r["oldProjectId"], r["oldRelativePath"], "-修改{0}", "filename", "fileflag", "filepath"));
            Api.On("FileService.GetUpgradedFileName", r => Named(r["proj_id"], r["ftpPath"], "-升版{0}", "newFileName", "newFileFlag", "src"));
            // A drawing path (below the project) with a workflow's file: > 0.
            Api.On("CheckIsExistsWfProc", r => Api.Ok(WfFiles.Where(f => Store.Same(f["prjguid"], r["proj_id"])
                && string.Equals(Store.Str(f["destpath"]).Trim('\\'), (r["destpath"] ?? "").Trim('\\'), StringComparison.OrdinalIgnoreCase)).Count()));
            // The print workflow's settings (table flowsettings, kind Print).
            Api.On("GetToPrintSetFlow2", r => FormsApi.Flow("Print", r["navGuid"], new[] { "is_create_cloud_workflow", "can_edit_createflow_option", "is_create_plt",
                "can_edit_createplt", "is_createview", "can_edit_createview", "workflowguid", "workflowid", "printopts", "createplt_checked", "createview_checked",
                "printtype", "createflow_checked", "sop_checked", "my_node_type", "EZ_MODULEID", "EZ_FORMID", "BIZTYPE" }));
            // The print workflow's guid and id (the same rows); the menu only from a green server's client.
            Api.On("GetToPrintSetFlow", r => FormsApi.Flow("Print", r["NavGuid"], new[] { "workflowguid", "workflowid" }));
            // The title blocks' plot statuses stored for a file (table plotstatus).
            Api.On("FileService.GetPlotStatus", r => Api.Rows(Store.T("plotstatus").Where(p => Store.Same(p["fileId"], r["fileId"])),
                new[] { "drawingName", "drawingNo", "drawingStatus", "plotStatus" }));
            Api.On("DataService.CreatePlotMatchFile", r => AddMatch(r, null));
            Api.On("DataService.AddMatchPlotFile", r => string.IsNullOrEmpty(r["dataEntity"]) ? Api.Fail("缺少资料实例") : AddMatch(r, r["dataEntity"]));
            Api.On("DataService.DeleteMatchPlotFiles", r =>
            {
                if (string.IsNullOrEmpty(r["dataEntity"])) return Api.Fail("缺少资料实例");
                MatchFiles.Rows.RemoveAll(m => Store.Same(m["dataEntity"], r["dataEntity"]));
                MatchFiles.Save();
                return Api.Ok();
            });
            // The work item's path in its project's plan (a match-plot flow's data entity keeps it): the project, then the task.
            Api.On("DataService.GetGanttTaskPath", r =>
            {
                JObject task = Store.T("tasks").Find("taskid", r["taskid"]);
                if (task == null) return Api.Fail("任务不存在: " + r["taskid"]);
                JObject prj = Store.T("projects").Find("PrjGuid", Store.Str(task["proj_id"]));
                return Api.Ok((prj == null ? "" : Store.Str(prj["PrjName"]) + "\\") + Store.Str(task["Workitem_name"]));
            });
            // The SOP entries' unfinished predecessors (table sops, DepGuids): a question, or empty when none.
            Api.On("DataService.CheckDepTasks", r =>
            {
                Tbl sops = Store.T("sops");
                var open = (r["taskids"] ?? "").Split(',').Select(id => sops.Find("row_guid", id.Trim())).Where(s => s != null)
                    .SelectMany(s => (Store.Str(s["DepGuids"]) ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    .Select(id => sops.Find("row_guid", id.Trim())).Where(d => d != null && Store.Int(d["Finished"]) != 1).Select(d => Store.Str(d["sop_name"])).Distinct();
                return Api.Ok(open.Any() ? "前置任务未完成：" + string.Join("、", open) + "，是否继续？" : "");
            });
        }

        static Tbl WfFiles { get { return Store.T("wfprocessfiles"); } }
        static Tbl MatchFiles { get { return Store.T("matchplotfiles"); } }

        /// <summary>A plot file matched to a drawing (table matchplotfiles): its file posted for upload, its name and path, the drawing's catalog
        /// path and file/version; under a workflow's data entity, or standalone (empty entity).</summary>
        static Reply AddMatch(Req r, string entity)
        {
            if (string.IsNullOrEmpty(r["matchAffixid"]) || Store.T("sysfiles").Find("affixid", r["matchAffixid"]) == null) return Api.Fail("出图文件未上传: " + r["matchAffixid"]);
            if (r.Int("matchLinkFileId") > 0 && !FileApi.Live().Any(f => Store.Same(f["ID"], r["matchLinkFileId"]))) return Api.Fail("文件不存在: " + r["matchLinkFileId"]);
            var row = new JObject { ["ID"] = MatchFiles.NextId("ID"), ["dataEntity"] = entity ?? "", ["proj_id"] = r["proj_id"], ["userid"] = r["userid"] ?? r.UserID };
            foreach (string c in new[] { "matchAffixid", "matchFileName", "matchFilePath", "matchFileType", "matchCatalogPath", "matchRemark" }) row[c] = r[c] ?? "";
            row["matchLinkFileId"] = r.Int("matchLinkFileId");
            row["matchLinkVersionNo"] = r.Int("matchLinkVersionNo");
            row["CreateTime"] = Store.Now();
            MatchFiles.Add(row);
            MatchFiles.Save();
            return Api.Ok();
        }

        /// <summary>
        /// The file's name with the flag before its extension ({0}: the first number giving a name no live file of the
        /// project's folder has), as one row under the reader's column names: name, flag, path below the project.
        /// </summary>
        static Reply Named(string project, string relativePath, string flag, string nameCol, string flagCol, string pathCol)
        {
            if (string.IsNullOrEmpty(relativePath)) return Api.Fail("缺少文件路径");
            string dir = Path.GetDirectoryName(relativePath.Replace('\\', '/')).Replace('/', '\\');
            string name = Path.GetFileName(relativePath.Replace('\\', '/'));
            string stem = Path.GetFileNameWithoutExtension(name), ext = Path.GetExtension(name);
            var taken = FileApi.Live().Where(f => Store.Same(f["proj_id"], project)).Select(FileApi.PathOf).ToList();
            for (int n = 1; ; n++)
            {
                string f = string.Format(flag, n), newName = stem + f + ext, path = dir.Length == 0 ? newName : dir + "\\" + newName;
                if (!flag.Contains("{0}") || !taken.Any(t => string.Equals(t.Trim('\\'), path, StringComparison.OrdinalIgnoreCase)))
                {
                    return Api.Rows(new[] { new JObject { [nameCol] = newName, [flagCol] = f, [pathCol] = path } }, new[] { nameCol, flagCol, pathCol });
                }
            }
        }
    }
}
