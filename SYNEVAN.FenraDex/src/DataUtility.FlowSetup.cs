/*
 * Reads workflow setup data for check-and-sign sheets, last versions and sketch printing from a
 * remote data service, and reads or writes a file's property text through the file service. Every
 * flow lookup follows the same path: build a ParameterBuilder, call WebService.CallDataSet with a
 * method name, take only the first row of the first table, and copy each column that exists into
 * an out string. When the row has no flow id but a single dataid (no comma),
 * DataService.GetWorkFlowID is asked for it. The parameterless overloads keep their answers in
 * static s_CachedValue fields shared across the whole process, and each overload decides in its
 * own way when that cache counts as filled.
 */
using System;
using System.Data;


namespace SYNEVAN.FenraDex
{
    internal static partial class DataUtility
    {
        /// <summary>
        /// 获取校审签署信息
        /// </summary>
        /// <param name="menuID"></param>
        /// <param name="catalogID"></param>
        /// <param name="dataid"></param>
        /// <param name="flowid"></param>
        /// <param name="flowname"></param>
        /// <param name="isCreateFlow">是否创建流程</param>
        /// <param name="canEditCreateFlowOption">
        /// 是否可以编辑生成流程选项： ff ff-表示不可编辑；
        /// 如果 1为FMSSettingService读取的配置需要检测=（本地或者资源管理器），0为系统配置=（生成或者不生成）
        /// </param>
        /// <param name="createFlowChecked">生成流程是否勾选</param>
        /// <param name="sopChecked">是否生成sop</param>
        /// <param name="myNodeType">节点类型</param>
        /// <param name="ez_moduleid">ez模块id</param>
        /// <param name="ez_formid">ez表单id</param>
        internal static void GetToSignSheetFileFlow(string menuID, int catalogID, out string dataid, out string flowid, out string flowname, out string isCreateFlow, out string canEditCreateFlowOption, out string createFlowChecked, out string sopChecked, out string myNodeType,out string ez_moduleid,out string ez_formid,out string biztype, ref string errorMessage)
        {
            // Every out value starts as null, so an empty reply, a missing row or a missing column
            // leaves it null. A column that is present but holds DBNull gives an empty string
            // instead, because DBNull.ToString() returns "". Callers that test only for null will
            // miss that second case.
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

            // The request sends the menu, the catalog and the current user id from
            // WebService.s_UserID. GetToOrtherSetWorkFlowGuid sends no user id.
            ParameterBuilder pb = new ParameterBuilder();
            pb.AddParameter(SignSheetField.MENU_ID, menuID);
            pb.AddParameter(SignSheetField.CATALOG_ID, catalogID);
            pb.AddParameter(SignSheetField._USERID, WebService.s_UserID);

            // The DataSet is disposed when the using block ends, so every value is copied out as a
            // string inside the block. Rows after the first, and tables after the first, are
            // ignored.
            using (DataSet ds = WebService.CallDataSet(DataService.DataServiceUrl, "GetToSignSheetFileFlow", pb))
            {
                // A null DataSet, a DataSet with no tables and a table with no rows are all
                // handled the same way. The method returns with every output null and errorMessage
                // unchanged, so callers cannot tell "no data" from "not configured".
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    DataRow dr = ds.Tables[0].Rows[0];
                    // Checking Columns.Contains before each read lets a reply that lacks a column
                    // leave that output null. Without the check, the row indexer would throw for
                    // an unknown column name.
                    if (dr.Table.Columns.Contains(SignSheetField.DATAID))
                    {
                        dataid = dr[SignSheetField.DATAID].ToString();
                    }
                    if (dr.Table.Columns.Contains(SignSheetField.FLOWID))
                    {
                        flowid = dr[SignSheetField.FLOWID].ToString();
                    }
                    if (dr.Table.Columns.Contains(SignSheetField.ISWorkFLOW))
                    {
                        isCreateFlow = dr[SignSheetField.ISWorkFLOW].ToString();
                    }
                    if (dr.Table.Columns.Contains(SignSheetField.CAN_EDIT_FLOW_OPTION))
                    {
                        canEditCreateFlowOption = dr[SignSheetField.CAN_EDIT_FLOW_OPTION].ToString();
                    }
                    if (dr.Table.Columns.Contains(SignSheetField.CREATE_FLOW_CHECKED))
                    {
                        createFlowChecked = dr[SignSheetField.CREATE_FLOW_CHECKED].ToString();
                    }
                    if (dr.Table.Columns.Contains(SignSheetField.SOP_CHECKED))
                    {
                        sopChecked = dr[SignSheetField.SOP_CHECKED].ToString();
                    }
                    if (dr.Table.Columns.Contains(SignSheetField.MY_NODE_TYPE))
                    {
                        myNodeType = dr[SignSheetField.MY_NODE_TYPE].ToString();
                    }

                    if (dr.Table.Columns.Contains(SignSheetField.EZ_MODULEID))
                    {
                        ez_moduleid = dr[SignSheetField.EZ_MODULEID].ToString();
                    }
                    if (dr.Table.Columns.Contains(SignSheetField.EZ_FORMID))
                    {
                        ez_formid = dr[SignSheetField.EZ_FORMID].ToString();
                    }
                    if (dr.Table.Columns.Contains(SignSheetField.BIZTYPE))
                    {
                        biztype = dr[SignSheetField.BIZTYPE].ToString();
                    }

                    // The fallback runs only when the row gave no flow id and dataid names a
                    // single item. For example, dataid "A,B" skips the lookup and flowid stays
                    // null or "". A non-empty flowid from the row is kept as it is. flowname is
                    // not read from the row, so it stays null unless this branch runs.
                    if (string.IsNullOrEmpty(flowid) && !string.IsNullOrEmpty(dataid) && !dataid.Contains(","))
                    {
                        try
                        {
                            // This call is the only place flowname gets a value in this method.
                            // The GetWorkFlowID overload used here returns the id and gives the
                            // name through its out argument.
                            flowid = DataService.GetWorkFlowID(dataid, out flowname);
                        }
                        catch (Exception)
                        {
                            // A failed lookup is reported through errorMessage, not thrown. flowid
                            // keeps the null or "" it had before the call, so callers must check
                            // errorMessage as well as flowid.
                            errorMessage = "获取dataid为" + dataid + "的支线流失败，请查看链接地址是否正确！";
                        }
                    }
                }
            }

        }

        /// <summary>
        /// 获取设置流程数据
        /// </summary>
        /// <param name="dataid"></param>
        /// <param name="flowid"></param>
        /// <param name="flowname"></param>
        internal static void GetToOrtherSetWorkFlow(out string dataid, out string flowid, out string flowname)
        {
            // The three static fields s_CachedValue10, s_CachedValue11 and s_CachedValue12 act as a process-wide cache. The cache counts
            // as filled only when the flow name is non-empty, so a result whose name stayed empty
            // triggers another service call on every request.
            dataid = DataUtility.s_CachedValue10;
            flowid = DataUtility.s_CachedValue11;
            flowname = DataUtility.s_CachedValue12;
            if (!string.IsNullOrEmpty(flowname))
            {
                return;
            }

            // No parameters are sent, so every call asks the service the same question. That is
            // why one process-wide set of cached fields can answer every caller.
            ParameterBuilder pb = new ParameterBuilder();

            using (DataSet ds = WebService.CallDataSet(DataService.DataServiceUrl, "GetToOrtherSetWorkFlow", pb))
            {
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    DataRow dr = ds.Tables[0].Rows[0];
                    if (dr.Table.Columns.Contains(OtherSetWorkFlowField.DATAID))
                    {
                        // The chained assignment updates the out value and the cache at the same
                        // time. If the column is absent, dataid keeps the value loaded from
                        // s_CachedValue10 at the top, so an earlier cached id can still feed the
                        // fallback below.
                        dataid = DataUtility.s_CachedValue10 = dr[OtherSetWorkFlowField.DATAID].ToString();
                    }
                    if (dr.Table.Columns.Contains(OtherSetWorkFlowField.FLOW_ID))
                    {
                        // flowid is cached here even when it is empty. The cache guard looks only
                        // at the flow name, so an empty cached id does not stop the next call from
                        // querying again.
                        flowid = DataUtility.s_CachedValue11 = dr[OtherSetWorkFlowField.FLOW_ID].ToString();
                    }
                    // Unlike the other lookups, this fallback has no try/catch, so a failure in
                    // GetWorkFlowID reaches the caller. Any dataid and flowid already stored in s_CachedValue10
                    // and s_CachedValue11 stay cached.
                    if (string.IsNullOrEmpty(flowid) && !String.IsNullOrEmpty(dataid) && !dataid.Contains(","))
                    {
                        // Passing s_CachedValue12 as the out argument writes the flow name straight into the
                        // cache, which makes the guard at the top return early on later calls.
                        flowid = DataUtility.s_CachedValue11 = DataService.GetWorkFlowID(dataid, out DataUtility.s_CachedValue12);
                    }
                }
            }
            return;
        }

        /// <summary>
        /// Reads flow options for one menu, catalog and file, with no caching. Besides the
        /// sign-sheet style flags, it reads the IsCoopLevel and CanEditCoopFileLevel columns. It
        /// returns no flow name, and its fallback uses the GetWorkFlowID overload that gives only
        /// the id. Column names here mix string literals with SignSheetField constants, and both
        /// must match the names the service returns.
        /// </summary>
        internal static void GetToOrtherSetWorkFlowGuid(string menuID, bool getCondition, int fileID, int catalogID, out string dataid, out string workflowid, out string isCreateFlow,
            out string canEditCreateFlowOption, out string createFlowChecked, out string sopChecked,
            out string isCoopLevel, out string canEditCoopFileLevel, out string myNodeType,out string ez_moduleid,out string ez_formid,out string biztype, ref string errorMessage)
        {
            dataid = null;
            workflowid = null;
            isCreateFlow = null;
            createFlowChecked = null;
            canEditCreateFlowOption = null;
            sopChecked = null;
            isCoopLevel = null;
            canEditCoopFileLevel = null;
            myNodeType = null;
            ez_moduleid = null;
            ez_formid = null;
            biztype = null;

            ParameterBuilder pb = new ParameterBuilder();
            // The parameter names are plain literals and must match what the
            // GetToOrtherSetWorkFlowGuid service method expects. No user id is added here.
            pb.AddParameter("MenuID", menuID);
            pb.AddParameter("CatalogID", catalogID);
            pb.AddParameter("FileID", fileID);

            using (DataSet ds = WebService.CallDataSet(DataService.DataServiceUrl, "GetToOrtherSetWorkFlowGuid", pb))
            {
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    DataRow dr = ds.Tables[0].Rows[0];
                    if (dr.Table.Columns.Contains("DataID"))
                    {
                        dataid = dr["DataID"].ToString();
                    }
                    if (dr.Table.Columns.Contains("WorkFlowID"))
                    {
                        workflowid = dr["WorkFlowID"].ToString();
                    }
                    if (dr.Table.Columns.Contains("IsCreateFlow"))
                    {
                        isCreateFlow = dr["IsCreateFlow"].ToString();
                    }
                    if (dr.Table.Columns.Contains("CanEditCreateFlowOption"))
                    {
                        canEditCreateFlowOption = dr["CanEditCreateFlowOption"].ToString();
                    }
                    // Some flags are read through SignSheetField constants and others through
                    // literals. This overload and the sign-sheet and last-version lookups share
                    // the SignSheetField names for the checked, SOP, node-type and ez columns.
                    if (dr.Table.Columns.Contains(SignSheetField.CREATE_FLOW_CHECKED))
                    {
                        createFlowChecked = dr[SignSheetField.CREATE_FLOW_CHECKED].ToString();
                    }
                    if (dr.Table.Columns.Contains(SignSheetField.SOP_CHECKED))
                    {
                        sopChecked = dr[SignSheetField.SOP_CHECKED].ToString();
                    }
                    if (dr.Table.Columns.Contains("IsCoopLevel"))
                    {
                        isCoopLevel = dr["IsCoopLevel"].ToString();
                    }
                    if (dr.Table.Columns.Contains("CanEditCoopFileLevel"))
                    {
                        canEditCoopFileLevel = dr["CanEditCoopFileLevel"].ToString();
                    }
                    if (dr.Table.Columns.Contains(SignSheetField.MY_NODE_TYPE))
                    {
                        myNodeType = dr[SignSheetField.MY_NODE_TYPE].ToString();
                    }
                    if (dr.Table.Columns.Contains(SignSheetField.EZ_MODULEID))
                    {
                        ez_moduleid = dr[SignSheetField.EZ_MODULEID].ToString();
                    }
                    if (dr.Table.Columns.Contains(SignSheetField.EZ_FORMID))
                    {
                        ez_formid = dr[SignSheetField.EZ_FORMID].ToString();
                    }
                    if (dr.Table.Columns.Contains(SignSheetField.BIZTYPE))
                    {
                        biztype = dr[SignSheetField.BIZTYPE].ToString();
                    }
                    // This uses the same single-dataid rule as the other lookups: a dataid that
                    // contains a comma never triggers the GetWorkFlowID fallback.
                    if (string.IsNullOrEmpty(workflowid) && !String.IsNullOrEmpty(dataid) && !dataid.Contains(","))
                    {
                        try
                        {
                            // Only the id is needed here, because this method has no flow-name
                            // output.
                            workflowid = DataService.GetWorkFlowID(dataid);
                        }
                        catch (Exception ex)
                        {
                            // The exception is logged before the message is set, and workflowid
                            // keeps its earlier null or "". Processing then continues normally, so
                            // the other outputs read from the row are still returned.
                            Log.Write(ex);

                            errorMessage = "获取dataid为" + dataid + "的支线流失败，请查看链接地址是否正确！";
                        }
                    }
                }
            }
            return;
        }

        /// <summary>
        /// A short form that sends only the catalog and the file and returns just the workflow id.
        /// It returns null when the reply has no row or no WorkFlowID column. Neither the service
        /// call nor the GetWorkFlowID fallback is wrapped in try/catch, so their exceptions reach
        /// the caller.
        /// </summary>
        internal static string GetToOrtherSetWorkFlowGuid(bool getCondition, int fileID, int catalogID)
        {
            string dataid = null;
            string workflowid = null;

            ParameterBuilder pb = new ParameterBuilder();
            pb.AddParameter("CatalogID", catalogID);
            pb.AddParameter("FileID", fileID);

            using (DataSet ds = WebService.CallDataSet(DataService.DataServiceUrl, "GetToOrtherSetWorkFlowGuid", pb))
            {
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    DataRow dr = ds.Tables[0].Rows[0];
                    if (dr.Table.Columns.Contains("DataID"))
                    {
                        dataid = dr["DataID"].ToString();
                    }
                    if (dr.Table.Columns.Contains("WorkFlowID"))
                    {
                        workflowid = dr["WorkFlowID"].ToString();
                    }

                    if (string.IsNullOrEmpty(workflowid) && !String.IsNullOrEmpty(dataid) && !dataid.Contains(","))
                    {
                        workflowid = DataService.GetWorkFlowID(dataid);
                    }
                }
                // The return sits inside the using block. workflowid is a string that has already
                // been copied out, so disposing the DataSet afterwards does not affect the result.
                return workflowid;
            }
        }

        /// <summary>
        /// This parameterless overload caches in s_CachedValue13, s_CachedValue14 and s_CachedValue15, separate from the
        /// menu/file-specific overload below, which caches nothing.
        /// </summary>
        internal static void GetToLastVersionSetFlow(out string dataid, out string flowid, out string flowname)
        {
            // Here the cache key is dataid, not the flow name as in GetToOrtherSetWorkFlow. Once
            // s_CachedValue13 is non-empty, the cached values are returned even if s_CachedValue14 or s_CachedValue15 are still null.
            dataid = s_CachedValue13;
            flowid = s_CachedValue14;
            flowname = s_CachedValue15;
            if (!string.IsNullOrEmpty(dataid))
            {
                return;
            }
            // As in GetToOrtherSetWorkFlow, the request has no parameters, so the cached result
            // answers every caller in the process.
            ParameterBuilder pb = new ParameterBuilder();

            using (DataSet ds = WebService.CallDataSet(DataService.DataServiceUrl, "GetToLastVersionSetFlow", pb))
            {
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    DataRow dr = ds.Tables[0].Rows[0];
                    if (dr.Table.Columns.Contains(LastVersionField.DATAID))
                    {
                        // dataid is only held locally here. It is written to s_CachedValue13 after
                        // the fallback, so the cache guard is not set until a flow id has been
                        // resolved or was not needed.
                        dataid = dr[LastVersionField.DATAID].ToString();
                    }
                    if (dr.Table.Columns.Contains(LastVersionField.FLOW_ID))
                    {
                        // s_CachedValue14 is updated as soon as the column is read. If the row
                        // already has a flow id, the fallback is skipped and s_CachedValue15 keeps
                        // whatever it held before, possibly null.
                        flowid = s_CachedValue14 = dr[LastVersionField.FLOW_ID].ToString();
                    }
                    if (string.IsNullOrEmpty(flowid) && !String.IsNullOrEmpty(dataid) && !dataid.Contains(","))
                    {
                        // This fallback is also unguarded, so an exception from GetWorkFlowID
                        // propagates before s_CachedValue13 is cached, and a later call asks again.
                        flowid = s_CachedValue14 = DataService.GetWorkFlowID(dataid, out s_CachedValue15);
                    }
                    // This runs even when dataid is empty. For example, if the DataID column is
                    // missing, dataid is still the empty value loaded at the top. The same holds
                    // for a DBNull column, which gives "". In both cases the guard stays unset and
                    // the next call queries the service again.
                    s_CachedValue13 = dataid;
                }
            }
        }

        /// <summary>
        /// 获取最新版本
        /// </summary>
        /// <param name="menuid"></param>
        /// <param name="catalogID"></param>
        /// <param name="fileID"></param>
        /// <param name="isCreateFlow">供配置生成不生成流程的值</param>
        /// <param name="isCreatePlt">供配置生成不生成打印的值</param>
        /// <param name="isCreateview">供配置生成不生成预览的值</param>
        /// <param name="canEditCreateFlowOption">是否可以编辑生成流程选项： ff ff-表示不可编辑；如果 1为FMSSettingService读取的配置需要检测=（本地或者资源管理器），0为系统配置=（生成或者不生成）</param>
        /// <param name="canEditCreatePlt">是否可以编辑生成打印选项： ff ff-表示不可编辑；如果 1为FMSSettingService读取的配置需要检测=（本地或者资源管理器），0为系统配置=（生成或者不生成）</param>
        /// <param name="canEditCreateview">是否可以编辑生成预览选项： ff ff-表示不可编辑；如果 1为FMSSettingService读取的配置需要检测=（本地或者资源管理器），0为系统配置=（生成或者不生成）</param>
        /// <param name="dataid">设置流程链接中拼接的GUID字符串</param>
        /// <param name="workflowid">文件流程的流程id</param>
        /// <param name="wfName">流程名称</param>
        internal static void GetToLastVersionSetFlow(string menuid, int catalogID, int fileID, out string isCreateFlow, out string canEditCreateFlowOption,
            out string isCreatePlt, out string canEditCreatePlt, out string isCreateview, out string canEditCreateview, out string dataid, out string workflowid,
            out string wfName, out string endProductDwgSubPath, out string createPltChecked, out string createViewChecked, out string createFlowChecked, out string sopChecked,
            out string myNodeType, out string ez_moduleid, out string ez_formid, out string biztype, ref string errorMessage)
        {
            isCreateFlow = null;
            canEditCreateFlowOption = null;
            isCreatePlt = null;
            canEditCreatePlt = null;
            isCreateview = null;
            canEditCreateview = null;
            dataid = null;
            workflowid = null;
            wfName = null;
            endProductDwgSubPath = null;
            createPltChecked = null;
            createViewChecked = null;
            createFlowChecked = null;
            sopChecked = null;
            myNodeType = null;
            ez_moduleid = null;
            ez_formid = null;
            biztype = null;

            ParameterBuilder pb = new ParameterBuilder();
            pb.AddParameter("CatalogID", catalogID);
            pb.AddParameter("FileID", fileID);
            pb.AddParameter("MenuID", menuid);

            // The OpUser parameter is added only when the IS_CODECHANGEUSER setting is exactly
            // "1". A value of "0", null or anything else sends the request without the current
            // user.
            string codeChangeUser = BIMConfig.GetBIMValue("IS_CODECHANGEUSER");
            if (codeChangeUser == "1")
            {
                pb.AddParameter("OpUser", WebService.s_UserID);
            }


            // Unlike the parameterless overload of the same service method, this call sends menu,
            // catalog and file, and nothing is cached. Every call reaches the service.
            using (DataSet ds = WebService.CallDataSet(DataService.DataServiceUrl, "GetToLastVersionSetFlow", pb))
            {
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    DataRow dr = ds.Tables[0].Rows[0];
                    // The create, plot and view flags and their "can edit" partners are read in
                    // pairs. Each one is null independently if its column is missing.
                    if (dr.Table.Columns.Contains("IsCreateFlow"))
                    {
                        isCreateFlow = dr["IsCreateFlow"].ToString();
                    }
                    if (dr.Table.Columns.Contains("CanEditCreateFlowOption"))
                    {
                        canEditCreateFlowOption = dr["CanEditCreateFlowOption"].ToString();
                    }
                    if (dr.Table.Columns.Contains("IsCreatePlt"))
                    {
                        isCreatePlt = dr["IsCreatePlt"].ToString();
                    }
                    if (dr.Table.Columns.Contains("CanEditCreatePlt"))
                    {
                        canEditCreatePlt = dr["CanEditCreatePlt"].ToString();
                    }
                    if (dr.Table.Columns.Contains("IsCreateview"))
                    {
                        isCreateview = dr["IsCreateview"].ToString();
                    }
                    if (dr.Table.Columns.Contains("CanEditCreateview"))
                    {
                        canEditCreateview = dr["CanEditCreateview"].ToString();
                    }

                    if (dr.Table.Columns.Contains(LastVersionField.DATAID))
                    {
                        dataid = dr[LastVersionField.DATAID].ToString();
                    }
                    if (dr.Table.Columns.Contains(LastVersionField.WORK_FLOW_ID))
                    {
                        workflowid = dr[LastVersionField.WORK_FLOW_ID].ToString();
                    }
                    // wfName can come straight from the row. It is replaced only when the fallback
                    // below runs, which happens when the row gave no workflow id.
                    if (dr.Table.Columns.Contains(LastVersionField.WF_NAME))
                    {
                        wfName = dr[LastVersionField.WF_NAME].ToString();
                    }
                    // The end-product drawing sub-path is read with a CompareNode constant, not a
                    // LastVersionField constant. Its column name is therefore defined with the
                    // compare fields.
                    if (dr.Table.Columns.Contains(CompareNode.END_PRODUCT_DWG_SUB_PATH))
                    {
                        endProductDwgSubPath = dr[CompareNode.END_PRODUCT_DWG_SUB_PATH].ToString();
                    }
                    if (dr.Table.Columns.Contains(LastVersionField.CREATE_PLT_CHECKED))
                    {
                        createPltChecked = dr[LastVersionField.CREATE_PLT_CHECKED].ToString();
                    }
                    if (dr.Table.Columns.Contains(LastVersionField.CREATE_VIEW_CHECKED))
                    {
                        createViewChecked = dr[LastVersionField.CREATE_VIEW_CHECKED].ToString();
                    }
                    if (dr.Table.Columns.Contains(SignSheetField.CREATE_FLOW_CHECKED))
                    {
                        createFlowChecked = dr[SignSheetField.CREATE_FLOW_CHECKED].ToString();
                    }
                    if (dr.Table.Columns.Contains(SignSheetField.SOP_CHECKED))
                    {
                        sopChecked = dr[SignSheetField.SOP_CHECKED].ToString();
                    }
                    if (dr.Table.Columns.Contains(SignSheetField.MY_NODE_TYPE))
                    {
                        myNodeType = dr[SignSheetField.MY_NODE_TYPE].ToString();
                    }

                    if (dr.Table.Columns.Contains(SignSheetField.EZ_MODULEID))
                    {
                        ez_moduleid = dr[SignSheetField.EZ_MODULEID].ToString();
                    }
                    if (dr.Table.Columns.Contains(SignSheetField.EZ_FORMID))
                    {
                        ez_formid = dr[SignSheetField.EZ_FORMID].ToString();
                    }
                    if (dr.Table.Columns.Contains(SignSheetField.BIZTYPE))
                    {
                        biztype = dr[SignSheetField.BIZTYPE].ToString();
                    }

                    // The fallback is the same as in the other lookups. A dataid containing a
                    // comma, or an empty dataid, leaves workflowid as the row gave it.
                    if (string.IsNullOrEmpty(workflowid) && !String.IsNullOrEmpty(dataid) && !dataid.Contains(","))
                    {
                        try
                        {
                            // When this succeeds, the name read from the row is replaced by the
                            // name GetWorkFlowID returns, so the flow id and name always come from
                            // the same source.
                            workflowid = DataService.GetWorkFlowID(dataid, out wfName);
                        }
                        catch (Exception ex)
                        {
                            // Logging then setting errorMessage keeps the method from throwing.
                            // The caller gets the row's other values plus an empty workflowid and
                            // must check errorMessage.
                            Log.Write(ex);

                            errorMessage = "获取dataid为" + dataid + "的支线流失败，请查看链接地址是否正确！";
                        }
                    }
                }
            }
            return;
        }

        /// <summary>
        /// 获取设置打印流程数据
        /// </summary>
        /// <param name="dataid">流程dataid</param>
        /// <param name="flowid">支线流流程ID</param>
        /// <param name="flowname">流程名称</param>
        internal static void GetToSketchPrintSetFlow(out string dataid, out string flowid, out string flowname, ref string errorMessage)
        {
            // The cache key is dataid held in s_CachedValue16. On a failed fallback s_CachedValue16 is cleared so the next
            // call queries the service again instead of returning a dataid with no flow.
            dataid = s_CachedValue16;
            flowid = s_CachedValue17;
            flowname = tb;
            if (!string.IsNullOrEmpty(dataid))
            {
                return;
            }
            // The request has no parameters, so one cached answer serves every caller, as in the
            // other parameterless lookups.
            ParameterBuilder pb = new ParameterBuilder();

            using (DataSet ds = WebService.CallDataSet(DataService.DataServiceUrl, "GetToSketchPrintSetFlow", pb))
            {
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    DataRow dr = ds.Tables[0].Rows[0];
                    if (dr.Table.Columns.Contains(SketchPrintField.DATAID))
                    {
                        // Unlike GetToLastVersionSetFlow, dataid is cached as soon as it is read,
                        // before the fallback runs. That is why the catch below has to clear
                        // s_CachedValue16 again.
                        dataid = s_CachedValue16 = dr[SketchPrintField.DATAID].ToString();
                    }
                    if (dr.Table.Columns.Contains(SketchPrintField.FLOW_ID))
                    {
                        // s_CachedValue17 gets the row's flow id, even an empty one. A later
                        // successful fallback overwrites it.
                        flowid = s_CachedValue17 = dr[SketchPrintField.FLOW_ID].ToString();
                    }
                    if (string.IsNullOrEmpty(flowid) && !String.IsNullOrEmpty(dataid) && !dataid.Contains(","))
                    {
                        try
                        {
                            // The flow name from GetWorkFlowID is written to static storage, not
                            // to the flowname out argument. flowname was already assigned from
                            // static storage before the service was called.
                            flowid = s_CachedValue17 = DataService.GetWorkFlowID(dataid, out tb);
                        }catch(Exception ex)
                        {
                            Log.Write(ex);
                            errorMessage = "获取dataid为" + dataid + "的支线流失败，请查看链接地址是否正确！";
                            // Only s_CachedValue16 is reset here; s_CachedValue17 keeps whatever the service row supplied,
                            // which may be empty. Clearing s_CachedValue16 alone is enough to defeat the early
                            // return at the top.
                            s_CachedValue16 = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends the current user and the navigation guid, and returns the service's DataSet
        /// without disposing it, so the caller owns it. If the call throws, the exception is logged
        /// and GetToPrintSetFlow is asked with the same guid and message reference. Its result, or
        /// its exception, then reaches the caller.
        /// </summary>
        internal static DataSet GetToSketchPrintSetFlow(string navGuid, ref string strMessage)
        {
            ParameterBuilder pb = new ParameterBuilder();
            pb.AddParameter("userId", WebService.s_UserID);
            pb.AddParameter("navGuid", navGuid);
            try
            {
                return WebService.CallDataSet(DataService.DataServiceUrl, "GetToSketchPrintSetFlow", pb);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return GetToPrintSetFlow(navGuid, ref strMessage);
            }
        }

        /// <summary>
        /// 获取工作流流程引擎的创建人，为了使用人员选择器的角色功能
        /// </summary>
        /// <param name="workItemID">工作项ID</param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        internal static string GetWorkflowProcessCreator(int workItemID, ref string errorMessage)
        {
            // Only the work item id is sent. A null reply gives null, and any other reply is
            // turned into text with ToString, so a numeric creator id also comes back as a string.
            ParameterBuilder pb = new ParameterBuilder();
            pb.AddParameter(CompareNode.WORK_ITEM_ID, workItemID);
            object obj = WebService.CallObject(DataService.DataServiceUrl, "GetWorkflowProcessCreator", pb);
            if (obj == null)
                return null;
            else
                return obj.ToString();
        }

        /// <summary>
        /// Returns whatever GetWfInstance returns for the work item. No extra service call is made
        /// here, and the caller owns the DataSet it gets.
        /// </summary>
        internal static DataSet GetWorkflowProcessInfo(int workItemID, ref string errorMessage)
        {
            return GetWfInstance(workItemID);
        }

        #region 图纸属性

        /// <summary>
        /// 获取文件属性
        /// </summary>
        /// <param name="fileid">文件ID</param>
        /// <returns>图纸属性值</returns>
        internal static string GetPropertyInfo(int fileid, ref string strMessage)
        {
            // Property info is requested from the file service URL, not from the data service that
            // every flow lookup in this file uses.
            ParameterBuilder pb = new ParameterBuilder();
            pb.AddParameter(SketchPropertyField.FILE_ID, fileid);

            object obj = WebService.CallObject(FileService.FileServiceUrl, "GetPropertyInfo", pb);

            // A null reply is passed on as null rather than "", so callers can tell "no property
            // info" from an empty value.
            if (obj == null)
                return null;
            else
                return obj.ToString();
        }
        /// <summary>
        /// 更新文件属性
        /// </summary>
        /// <param name="fileid">文件ID</param>
        /// <param name="propertyInfo">文件属性值</param>
        internal static void UpdatePropertyInfo(int fileid, string propertyInfo)
        {
            // The two parameters go through the general UpdateFileInfo path. The file id is sent
            // under the same SketchPropertyField name that GetPropertyInfo uses, so a read and a
            // write address the same file.
            ParameterBuilder pb = new ParameterBuilder();
            pb.AddParameter(SketchPropertyField.FILE_ID, fileid);
            pb.AddParameter(SketchPropertyField.PROPERTY_INFO, propertyInfo);

            UpdateFileInfo(pb);
        }
        #endregion
    }
}
