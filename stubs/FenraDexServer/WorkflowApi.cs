// Small working replacement of the product's document server: the workflow jobs' data calls on DataModelHandler.ashx (the
// flow set for a catalog, for a collaboration menu and for a check menu, a drawing's workflow tasks and its process files
// with their re-uploaded attachments). The flow service itself (FlowService) is not here: its address and method names are
// hidden strings.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace FenraDexServer
{
    static class WorkflowApi
    {
        static Tbl ProcessFiles { get { return Store.T("wfprocessfiles"); } }
        static readonly string[] OtherCols = { "DataID", "WorkFlowID", "IsCreateFlow", "CanEditCreateFlowOption", "CREATE_FLOW_CHECKED", "SOP_CHECKED",
            "IsCoopLevel", "CanEditCoopFileLevel", "MY_NODE_TYPE", "EZ_MODULEID", "EZ_FORMID", "BIZTYPE" };
        static readonly string[] LastVersionCols = { "IsCreateFlow", "CanEditCreateFlowOption", "IsCreatePlt", "CanEditCreatePlt", "IsCreateview", "CanEditCreateview",
            "DATAID", "FLOW_ID", "WORK_FLOW_ID", "WF_NAME", "CREATE_PLT_CHECKED", "CREATE_VIEW_CHECKED", "CREATE_FLOW_CHECKED", "SOP_CHECKED", "MY_NODE_TYPE",
            "EZ_MODULEID", "EZ_FORMID", "BIZTYPE" };

        public static void Register()
        {
            // The flow of a catalog (table catalogflows, by catalog id).
            Api.On("GetCatalogFlowInfo", r => Api.Rows(Store.T("catalogflows").Where(f => Store.Same(f["CatalogID"], r["p_catalogid"])), new[] { "agk_flow_id",
                "agk_flow_name", "agk_flow_state", "agk_instance_name", "agk_relation_tablename", "agk_relation_keyvalue", "agk_relation_tablemenu_guid" }));
            // The collaboration and check flows of a menu: table flowsettings, kinds OtherSet and LastVersion.
            Api.On("GetToOrtherSetWorkFlowGuid", r => FormsApi.Flow("OtherSet", r["MenuID"], OtherCols));
            Api.On("GetToLastVersionSetFlow", r => FormsApi.Flow("LastVersion", r["MenuID"], LastVersionCols));
            // The general collaboration and component flows (no menu): their data ids mark a work item's flow.
            Api.On("GetToOrtherSetWorkFlow", r => FormsApi.Flow("OtherSet", null, new[] { "DATAID", "FLOW_ID" }));
            Api.On("GetToComponentSetFlow", r => FormsApi.Flow("ComponentSet", null, new[] { "DataID", "FlowID" }));
            // A drawing's workflow tasks: its process files (table wfprocessfiles, by the drawing's file id).
            Api.On("GetWorkflowTaskListToView", r => Api.Rows(ProcessFiles.Where(p => Store.Same(p["LinkFileID"], r["FileID"])),
                new[] { "workitemid", "FlowName", "TaskName", "SendUser", "SendTime", "FILE_STATE" }));
            // DataProcessFilesRunningWfTask: only those of running workflows (FILE_STATE 运行中).
            Api.On("GetProcessFiles", r => Api.Rows(ProcessFiles.Where(p => Store.Same(p["LinkFileID"], r["LinkFileID"])
                && (r["DataEntity"] != "DataProcessFilesRunningWfTask" || Store.Same(p["FILE_STATE"], "运行中"))), Api.Cols(ProcessFiles)));
            // A drawing's work items in the flows named (DataIDs: the check, collaboration and component flows' data ids).
            Api.On("GetFileWorkItems", r =>
            {
                string[] ids = (r["DataIDs"] ?? "").ToLowerInvariant().Split(',');
                return Api.Rows(ProcessFiles.Where(p => Store.Same(p["LinkFileID"], r["FromFileID"]) && ids.Contains((Store.Str(p["DATA_ID"]) ?? "").ToLowerInvariant()))
                    .Select(p => new JObject { ["workitemid"] = p["workitemid"], ["FlowName"] = p["FlowName"], ["TaskName"] = p["TaskName"],
                        ["col_business_data_dataid"] = p["DATA_ID"], ["flow_dataid"] = p["DATA_ID"], ["sub_proj_id"] = "", ["sub_proj_name"] = "" }),
                    new[] { "workitemid", "FlowName", "TaskName", "col_business_data_dataid", "flow_dataid", "sub_proj_id", "sub_proj_name" });
            });
            Api.On("UpdateZipAffixID", r =>
            {
                JObject p = ProcessFiles.Find("ID", r["ProcessFilesID"]) ?? ProcessFiles.Find("workitemid", r["ProcessFilesID"]);
                if (p == null) return Api.Fail("流程文件不存在: " + r["ProcessFilesID"]);
                foreach (string c in new[] { "AffixID", "PltAffixID", "VersionNo", "FileAbstract", "FileName" }) ProcessFiles.Set(p, c, r[c] ?? "");
                ProcessFiles.Set(p, "zip_affix_id", r["AffixID"] ?? "");
                ProcessFiles.Save();
                return Api.Ok(1);
            });
        }
    }
}
