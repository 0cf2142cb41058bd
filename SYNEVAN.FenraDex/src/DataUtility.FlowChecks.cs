/*
 * Decides which kind of workflow an instance belongs to by fetching its data id from the data
 * service and testing it against a list of data ids for each kind, and wraps a few related remote
 * queries. Each kind's list comes from a GetTo…Flow lookup and, when that yields nothing, from a
 * BIMConfig key, then is split on commas, trimmed, lowercased and deduplicated. Three of the
 * lookups shown keep data id, flow id and flow name in static fields and skip the remote call once
 * a flow name is cached. Their overloads taking a menu id are never cached and return extra row
 * options.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace SYNEVAN.FenraDex {
    internal static partial class DataUtility {
        /// <summary>
        /// Asks the data service for one instance's data id under the parameter ID; a null reply
        /// yields null, which makes every data id check below return false.
        /// </summary>
        internal static string GetWfInstanceDataID(int wfInstanceID) {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["ID"] = wfInstanceID;
            object obj = WebService.CallObject(DataService.DataServiceUrl, "GetWfInstanceDataID", parameters);
            return obj == null ? null : obj.ToString();
        }

        /// <summary>
        /// Resolves the instance's data id remotely, then tests it against the check-file list,
        /// which is rebuilt on every call.
        /// </summary>
        internal static bool CheckIsCheckFileFlow(int wfInstanceID) {
            string dataid = GetWfInstanceDataID(wfInstanceID);
            return CheckIsCheckFlowDataID(dataid);
        }

        internal static bool CheckIsCheckFlowDataID(string dataid) {
            List<string> ids = GetCheckFileFlowDataIds();
            // True only when the list is non-empty, the id is non-empty and its lowercased form is
            // an entry. The non-empty test also keeps an empty entry, as "a,,b" produces, from
            // ever matching. The id is lowercased but not trimmed, so " A1" does not match "a1".
            return ids.Count > 0 && !string.IsNullOrEmpty(dataid) && ids.Contains(dataid.ToLower());
        }

        internal static bool CheckIsBIMFileFlow(int wfInstanceID) {
            // Short-circuits in the order check file, component, coop, sign drawing. Each test
            // fetches the data id again, so an instance matching none costs four data id lookups
            // plus four list builds. Sketch, match-plot and sign-sheet flows are not part of this
            // test.
            return CheckIsCheckFileFlow(wfInstanceID) || CheckIsComponentFlow(wfInstanceID) || CheckIsCoopFileFlow(wfInstanceID) || CheckIsSignDwgFileFlow(wfInstanceID);
        }

        internal static List<string> GetCheckFileFlowDataIds() {
            string dataids = null;
            List<string> ids = new List<string>();
            string id, name;
            // Only the first output, the comma list of data ids, is used; the flow id and name are
            // discarded.
            GetToLastVersionSetFlow(out dataids, out id, out name);
            if (string.IsNullOrEmpty(dataids))
                dataids = BIMConfig.GetValue("CheckFileFlowDataIDs");
            if (string.IsNullOrEmpty(dataids))
                return ids;
            // Entries are lowercased so that they match the lowercased data id in the checks.
            // Entries are trimmed, so "a, b" yields "b".
            foreach (string _dataid in dataids.Split(',')) {
                // Example: "A1, a1 ,B2" gives ["a1", "b2"]; the second entry also reduces to "a1"
                // and is skipped.
                if (!ids.Contains(_dataid.Trim().ToLower()))
                    ids.Add(_dataid.Trim().ToLower());
            }
            return ids;
        }

        internal static bool CheckIsCoopFileFlow(int wfInstanceID) {
            // Same two-step path as the check-file test, against the coop list.
            string dataid = GetWfInstanceDataID(wfInstanceID);
            return CheckIsCoopFlowDataID(dataid);
        }

        internal static bool CheckIsCoopFlowDataID(string dataid) {
            List<string> ids = GetCoopFileFlowDataIds();
            // Same matching rule as the check-file test: a non-empty list, a non-empty id and
            // case-insensitive equality.
            return ids.Count > 0 && !string.IsNullOrEmpty(dataid) && ids.Contains(dataid.ToLower());
        }

        internal static List<string> GetCoopFileFlowDataIds() {
            string dataids = null;
            List<string> ids = new List<string>();
            string id, name;
            // Only the data id list from GetToOrtherSetWorkFlow is used; CoopFileFlowDataIDs is
            // the fallback.
            GetToOrtherSetWorkFlow(out dataids, out id, out name);
            if (string.IsNullOrEmpty(dataids))
                dataids = BIMConfig.GetValue("CoopFileFlowDataIDs");
            if (string.IsNullOrEmpty(dataids))
                return ids;
            foreach (string _dataid in dataids.Split(',')) {
                if (!ids.Contains(_dataid.Trim().ToLower()))
                    ids.Add(_dataid.Trim().ToLower());
            }
            return ids;
        }

        internal static bool CheckIsSignDwgFileFlow(int wfInstanceID) {
            // Resolves the data id, then tests it against the sign drawing list.
            string dataid = GetWfInstanceDataID(wfInstanceID);
            return CheckIsSignDwgFileFlowDataID(dataid);
        }

        internal static bool CheckIsSignDwgFileFlowDataID(string dataid) {
            List<string> ids = GetSignDwgFileFlowDataIds();
            return ids.Count > 0 && !string.IsNullOrEmpty(dataid) && ids.Contains(dataid.ToLower());
        }

        internal static List<string> GetSignDwgFileFlowDataIds() {
            string dataids = null;
            List<string> ids = new List<string>();
            string id, name;
            // The list comes from GetToPrintSetFlow, falling back to the SignDwgFileFlowDataIDs
            // key.
            GetToPrintSetFlow(out dataids, out id, out name);
            if (string.IsNullOrEmpty(dataids))
                dataids = BIMConfig.GetValue("SignDwgFileFlowDataIDs");
            if (string.IsNullOrEmpty(dataids))
                return ids;
            foreach (string _dataid in dataids.Split(',')) {
                if (!ids.Contains(_dataid.Trim().ToLower()))
                    ids.Add(_dataid.Trim().ToLower());
            }
            return ids;
        }

        internal static bool CheckIsSketchFileFlow(int wfInstanceID) {
            // Resolves the data id, then tests it against the sketch list; CheckIsBIMFileFlow does
            // not include this kind.
            string dataid = GetWfInstanceDataID(wfInstanceID);
            return CheckIsSketchFlowDataID(dataid);
        }

        internal static bool CheckIsSketchFlowDataID(string dataid) {
            List<string> ids = GetSketchFileFlowDataIds();
            return ids.Count > 0 && !string.IsNullOrEmpty(dataid) && ids.Contains(dataid.ToLower());
        }

        internal static List<string> GetSketchFileFlowDataIds() {
            string dataids = null;
            List<string> ids = new List<string>();
            string id, name, isSign = null;
            // isSign goes in by ref as null and is not read afterwards; only the data id list
            // feeds this builder.
            GetToSketchPrintSetFlow(out dataids, out id, out name, ref isSign);
            if (string.IsNullOrEmpty(dataids))
                dataids = BIMConfig.GetValue("SketchFileFlowDataIDs");
            if (string.IsNullOrEmpty(dataids))
                return ids;
            foreach (string _dataid in dataids.Split(',')) {
                if (!ids.Contains(_dataid.Trim().ToLower()))
                    ids.Add(_dataid.Trim().ToLower());
            }
            return ids;
        }

        internal static bool CheckIsComponentFlow(int wfInstanceID) {
            // Resolves the data id, then tests it against the component list; this is the second
            // test in CheckIsBIMFileFlow.
            string dataid = GetWfInstanceDataID(wfInstanceID);
            return CheckIsComponentDataID(dataid);
        }

        internal static bool CheckIsComponentDataID(string dataid) {
            List<string> ids = GetComponentSetFlowDataIds();
            return ids.Count > 0 && !string.IsNullOrEmpty(dataid) && ids.Contains(dataid.ToLower());
        }

        internal static List<string> GetComponentSetFlowDataIds() {
            string dataids = null;
            List<string> ids = new List<string>();
            string id, name;
            // This lookup keeps its result in s_CachedValue1 to s_CachedValue3. Once a flow name
            // is cached, the list is rebuilt from that cache without a remote call.
            GetToComponentSetFlow(out dataids, out id, out name);
            if (string.IsNullOrEmpty(dataids))
                dataids = BIMConfig.GetValue("ComponentSetFlowDataIDs");
            if (string.IsNullOrEmpty(dataids))
                return ids;
            foreach (string _dataid in dataids.Split(',')) {
                if (!ids.Contains(_dataid.Trim().ToLower()))
                    ids.Add(_dataid.Trim().ToLower());
            }
            return ids;
        }

        internal static bool CheckIsMatchPlotFlow(int wfInstanceID) {
            // Resolves the data id, then tests it against the match-plot list.
            string dataid = GetWfInstanceDataID(wfInstanceID);
            return CheckIsMatchPlotDataID(dataid);
        }

        internal static bool CheckIsMatchPlotDataID(string dataid) {
            List<string> ids = GetMatchPlotDataIds();
            return ids.Count > 0 && !string.IsNullOrEmpty(dataid) && ids.Contains(dataid.ToLower());
        }

        internal static List<string> GetMatchPlotDataIds() {
            string dataids = null;
            List<string> ids = new List<string>();
            string id, name;
            // The parameterless lookup reads its cache in s_CachedValue4 to s_CachedValue6, so
            // repeated builds may not reach the service.
            GetToMatchPlotFlow(out dataids, out id, out name);
            if (string.IsNullOrEmpty(dataids))
                dataids = BIMConfig.GetValue("MatchPlotDataIDs");
            if (string.IsNullOrEmpty(dataids))
                return ids;
            foreach (string _dataid in dataids.Split(',')) {
                if (!ids.Contains(_dataid.Trim().ToLower()))
                    ids.Add(_dataid.Trim().ToLower());
            }
            return ids;
        }

        internal static bool CheckIsSignSheetFileFlow(int wfInstanceID) {
            // Resolves the data id, then tests it against the sign-sheet list.
            string dataid = GetWfInstanceDataID(wfInstanceID);
            return CheckIsSignSheetFileDataID(dataid);
        }

        internal static bool CheckIsSignSheetFileDataID(string dataid) {
            List<string> ids = GetSignSheetFileFlowDataIds();
            return ids.Count > 0 && !string.IsNullOrEmpty(dataid) && ids.Contains(dataid.ToLower());
        }

        internal static List<string> GetSignSheetFileFlowDataIds() {
            string dataids = null;
            List<string> ids = new List<string>();
            string id, name;
            GetToSignSheetFileFlow(out dataids, out id, out name);
            if (string.IsNullOrEmpty(dataids))
                dataids = BIMConfig.GetValue("SignSheetFlowDataIDs");
            if (string.IsNullOrEmpty(dataids))
                return ids;
            foreach (string _dataid in dataids.Split(',')) {
                if (!ids.Contains(_dataid.Trim().ToLower()))
                    ids.Add(_dataid.Trim().ToLower());
            }
            return ids;
        }

        /// <summary>
        /// Returns the check service's DataSet of workflow instances for one source file id as
        /// received, without filtering.
        /// </summary>
        internal static DataSet GetAllWfInstances(int fromfileid) {
            Dictionary<string, object> para = new Dictionary<string, object>();
            para["FromFileID"] = fromfileid;
            return WebService.CallDataSet(CheckService.CheckServiceUrl, "GetAllWfInstances", para);
        }
        
        internal static DataSet GetFileWorkItems(int fromfileid, List<string> dataid) {
            // Passes null for the activity ids, so that filter is whatever Join makes of null.
            return GetFileWorkItems(fromfileid, dataid, null);
        }

        internal static DataSet GetFileWorkItems(int fromfileid, List<string> dataid, List<string> activityid) {
            Dictionary<string, object> para = new Dictionary<string, object>();
            para["FromFileID"] = fromfileid;
            // Both lists are joined into single strings before being sent as DataIDs and
            // ActivityIDs.
            para["DataIDs"] = Join(dataid);
            para["ActivityIDs"] = Join(activityid);
            return WebService.CallDataSet(CheckService.CheckServiceUrl, "GetFileWorkItems", para);
        }

        internal static void GetToComponentSetFlow(out string dataid, out string flowid, out string flowname) {
            // Outputs start from the cache in s_CachedValue1 to s_CachedValue3; a non-empty cached
            // flow name counts as a hit and skips the remote call.
            dataid = s_CachedValue1;
            flowid = s_CachedValue2;
            flowname = s_CachedValue3;
            // The hit test looks only at the flow name, which is filled only through
            // GetWorkFlowID. When the row already carries a FlowID, or the data id is a comma
            // list, no name is cached and every call queries the service again.
            if (!string.IsNullOrEmpty(flowname))
                return;
            ParameterBuilder param = new ParameterBuilder();
            using (DataSet ds = WebService.CallDataSet(DataService.DataServiceUrl, "GetToComponentSetFlow", param)) {
                // With no data set, no table or no row, the outputs keep whatever the cache held.
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0) {
                    DataRow drow = ds.Tables[0].Rows[0];
                    // Each column is read only if present, and a database null reads as an empty
                    // string. Each value goes to both the output and the cache.
                    if (drow.Table.Columns.Contains("DataID"))
                        dataid = s_CachedValue1 = drow["DataID"].ToString();
                    if (drow.Table.Columns.Contains("FlowID"))
                        flowid = s_CachedValue2 = drow["FlowID"].ToString();
                    // A flow id is derived only when none came back and the data id names a single
                    // id; a comma list, as the list builders split, is left unresolved.
                    if (string.IsNullOrEmpty(flowid) && !string.IsNullOrEmpty(dataid) && !dataid.Contains(",")) {
                        // The resolved flow name is stored straight into s_CachedValue3, which
                        // makes later calls cache hits.
                        flowid = s_CachedValue2 = DataService.GetWorkFlowID(dataid, out s_CachedValue3);
                    }
                }
            }
        }

        /// <summary>
        /// Uncached variant keyed by menu, file and catalog. Every output starts null, so columns
        /// absent from the GetToComponentSetFlowAll reply stay null.
        /// </summary>
        internal static void GetToComponentSetFlow(string menuID, int fileID, int catalogID, out string dataid, out string flowid, out string flowname, out string isCreateFlow, out string canEditCreateFlowOption, out string createFlowChecked, out string sopChecked, out string myNodeType, out string ez_moduleid, out string ez_formid, out string biztype, ref string errorMessage) {
            dataid = null;
            flowid = null;
            flowname = null;
            isCreateFlow = null;
            canEditCreateFlowOption = null;
            createFlowChecked = null;
            sopChecked = null;
            myNodeType = null;
            ez_moduleid = null;
            ez_formid = null;
            biztype = null;
            ParameterBuilder param = new ParameterBuilder();
            param.AddParameter("MenuID", menuID);
            param.AddParameter("CatalogID", catalogID);
            param.AddParameter("FileID", fileID);
            using (DataSet ds = WebService.CallDataSet(DataService.DataServiceUrl, "GetToComponentSetFlowAll", param)) {
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0) {
                    DataRow drow = ds.Tables[0].Rows[0];
                    if (drow.Table.Columns.Contains("DataID"))
                        dataid = drow["DataID"].ToString();
                    if (drow.Table.Columns.Contains("FlowID"))
                        flowid = drow["FlowID"].ToString();
                    if (drow.Table.Columns.Contains("IsCreateFlow"))
                        isCreateFlow = drow["IsCreateFlow"].ToString();
                    if (drow.Table.Columns.Contains("CanEditCreateFlowOption"))
                        canEditCreateFlowOption = drow["CanEditCreateFlowOption"].ToString();
                    if (drow.Table.Columns.Contains("CreateFlowChecked"))
                        createFlowChecked = drow["CreateFlowChecked"].ToString();
                    if (drow.Table.Columns.Contains("SopChecked"))
                        sopChecked = drow["SopChecked"].ToString();
                    if (drow.Table.Columns.Contains("MyNodeType"))
                        myNodeType = drow["MyNodeType"].ToString();
                    if (drow.Table.Columns.Contains("ez_moduleid"))
                        ez_moduleid = drow["ez_moduleid"].ToString();
                    if (drow.Table.Columns.Contains("ez_formid"))
                        ez_formid = drow["ez_formid"].ToString();
                    if (drow.Table.Columns.Contains("biztype"))
                        biztype = drow["biztype"].ToString();
                    // Same single-id rule as the cached lookup; flowname is set only on this path,
                    // so it stays null whenever the row supplied a FlowID.
                    if (string.IsNullOrEmpty(flowid) && !string.IsNullOrEmpty(dataid) && !dataid.Contains(",")) {
                        // A failing resolution is logged and becomes a user-facing message saying
                        // the chosen data id is not a valid workflow data id. errorMessage is left
                        // untouched when nothing fails.
                        try {
                            flowid = DataService.GetWorkFlowID(dataid, out flowname);
                        } catch (Exception ex) {
                            Log.Write(ex);
                            errorMessage = "您选择的图纸会签专业（" + dataid + "）不是有效的工作流DATAID，请联系管理员！";
                        }
                    }
                }
            }
        }

        internal static void GetToMatchPlotFlow(out string dataid, out string flowid, out string flowname) {
            // Same cache pattern as the component lookup, held in s_CachedValue4 to s_CachedValue6
            // and apart from the menu-keyed overload.
            dataid = s_CachedValue4;
            flowid = s_CachedValue5;
            flowname = s_CachedValue6;
            if (!string.IsNullOrEmpty(flowname))
                return;
            ParameterBuilder param = new ParameterBuilder();
            using (DataSet ds = WebService.CallDataSet(DataService.DataServiceUrl, "GetToMatchPlotFlow", param)) {
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0) {
                    DataRow drow = ds.Tables[0].Rows[0];
                    if (drow.Table.Columns.Contains("DataID"))
                        dataid = s_CachedValue4 = drow["DataID"].ToString();
                    if (drow.Table.Columns.Contains("FlowID"))
                        flowid = s_CachedValue5 = drow["FlowID"].ToString();
                    // Resolution follows the same single-id rule, and the flow name goes into
                    // s_CachedValue6.
                    if (string.IsNullOrEmpty(flowid) && !string.IsNullOrEmpty(dataid) && !dataid.Contains(",")) {
                        flowid = s_CachedValue5 = DataService.GetWorkFlowID(dataid, out s_CachedValue6);
                    }
                }
            }
        }

        /// <summary>
        /// Uncached and menu-keyed like the component overload. It sends MenuID, CatalogID and the
        /// session's WebService.s_UserID to the same GetToMatchPlotFlow method the cached lookup
        /// calls with no parameters, and takes no file id or error message.
        /// </summary>
        internal static void GetToMatchPlotFlow(string menuID, int catalogID, out string dataid, out string flowid, out string flowname, out string isCreateFlow, out string canEditCreateFlowOption, out string createFlowChecked, out string sopChecked, out string myNodeType, out string ez_moduleid, out string ez_formid, out string biztype) {
            dataid = null;
            flowid = null;
            flowname = null;
            isCreateFlow = null;
            canEditCreateFlowOption = null;
            createFlowChecked = null;
            sopChecked = null;
            myNodeType = null;
            ez_moduleid = null;
            ez_formid = null;
            biztype = null;
            ParameterBuilder param = new ParameterBuilder();
            param.AddParameter("MenuID", menuID);
            param.AddParameter("CatalogID", catalogID);
            param.AddParameter("UserID", WebService.s_UserID);
            // Only the first row is read; columns missing from it leave their outputs null.
            using (DataSet ds = WebService.CallDataSet(DataService.DataServiceUrl, "GetToMatchPlotFlow", param)) {
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0) {
                    DataRow drow = ds.Tables[0].Rows[0];
                    if (drow.Table.Columns.Contains("DataID"))
                        dataid = drow["DataID"].ToString();
                    if (drow.Table.Columns.Contains("FlowID"))
                        flowid = drow["FlowID"].ToString();
                    if (drow.Table.Columns.Contains("IsCreateFlow"))
                        isCreateFlow = drow["IsCreateFlow"].ToString();
                    if (drow.Table.Columns.Contains("CanEditCreateFlowOption"))
                        canEditCreateFlowOption = drow["CanEditCreateFlowOption"].ToString();
                    if (drow.Table.Columns.Contains("CreateFlowChecked"))
                        createFlowChecked = drow["CreateFlowChecked"].ToString();
                    if (drow.Table.Columns.Contains("SopChecked"))
                        sopChecked = drow["SopChecked"].ToString();
                    if (drow.Table.Columns.Contains("MyNodeType"))
                        myNodeType = drow["MyNodeType"].ToString();
                    if (drow.Table.Columns.Contains("ez_moduleid"))
                        ez_moduleid = drow["ez_moduleid"].ToString();
                    if (drow.Table.Columns.Contains("ez_formid"))
                        ez_formid = drow["ez_formid"].ToString();
                    if (drow.Table.Columns.Contains("biztype"))
                        biztype = drow["biztype"].ToString();
                    if (string.IsNullOrEmpty(flowid) && !string.IsNullOrEmpty(dataid) && !dataid.Contains(",")) {
                        // No try block here: an exception from GetWorkFlowID reaches the caller,
                        // whereas the component overload logs it and sets a message.
                        flowid = DataService.GetWorkFlowID(dataid, out flowname);
                    }
                }
            }
        }

        internal static void GetToSignSheetFileFlow(out string dataid, out string flowid, out string flowname) {
            // A third cache set, s_CachedValue7 to s_CachedValue9, with the same flow-name hit
            // test; it feeds GetSignSheetFileFlowDataIds.
            dataid = s_CachedValue7;
            flowid = s_CachedValue8;
            flowname = s_CachedValue9;
            if (!string.IsNullOrEmpty(flowname))
                return;
            ParameterBuilder param = new ParameterBuilder();
            using (DataSet ds = WebService.CallDataSet(DataService.DataServiceUrl, "GetToSignSheetFileFlow", param)) {
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0) {
                    DataRow drow = ds.Tables[0].Rows[0];
                    if (drow.Table.Columns.Contains("DataID"))
                        dataid = s_CachedValue7 = drow["DataID"].ToString();
                    if (drow.Table.Columns.Contains("FlowID"))
                        flowid = s_CachedValue8 = drow["FlowID"].ToString();
                    // A flow id is looked up only for a single data id with no FlowID in the row;
                    // the name lands in s_CachedValue9 for later hits.
                    if (string.IsNullOrEmpty(flowid) && !string.IsNullOrEmpty(dataid) && !dataid.Contains(",")) {
                        flowid = s_CachedValue8 = DataService.GetWorkFlowID(dataid, out s_CachedValue9);
                    }
                }
            }
        }
    }
}
