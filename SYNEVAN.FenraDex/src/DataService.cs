/*
 * Static client-side access layer that turns calls from the plugin into requests to the server
 * handlers under WebService.Url: each method packs its arguments into a formData dictionary, posts
 * it through WebService.Call to a named action, and reads the reply as a DataSet, string or
 * number, returning null when a DataSet or string reply is not of that type. The many overloads
 * only supply defaults and funnel into a few full versions, chiefly OpenDataView, which builds the
 * real request. Data models, dictionaries, table metadata, foreign keys, permissions, workflows
 * and the CAD module list are kept in static dictionaries keyed by data id, shared by all callers
 * for the life of the process, and ClearCache empties most of them. Saves send a copy of the
 * DataSet with an extra column holding each row's state. The form methods build dataform.aspx URLs
 * from the session values in WebService, add workflow parameters from the cached workflow data and
 * open them in a browser window.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using SYNEVAN.FenraDex.Model;

namespace SYNEVAN.FenraDex
{
    /// <summary>
    /// All members are static, so the caches below live for the whole process and are shared by
    /// every caller; they are reset only through ClearCache and, for the CAD module list,
    /// GetCadModules(true).
    /// </summary>
    internal class DataService
    {
        #region 服务名与方法名
        internal const string ServiceTitle = "/Service/PluginService.asmx";
        internal const string SignServiceTitle = "/Service/SignService.asmx";
        internal const string FUNCODE_CADMENU_CADJTWORKFLOWDIC_SEL = "FUNCODE_CADMENU_CADJTWORKFLOWDIC_SEL";
        internal const string FUNCODE_CADMENU_CADJTTEMPLATE_SEL = "FUNCODE_CADMENU_CADJTTEMPLATE_SEL";
        internal const string FUNCODE_CADMENU_CADJTTEMPLATEDETAIL_SEL = "FUNCODE_CADMENU_CADJTTEMPLATEDETAIL_SEL";
        internal const string FUNCODE_CADMENU_CADJTTEMPLATEDETAILDEFAULTVALUE_SEL = "FUNCODE_CADMENU_CADJTTEMPLATEDETAILDEFAULTVALUE_SEL";
        internal const string Svr_SelectTemplateList = "SelectTemplateList";
        /// <summary>
        /// 字典列显示值的列名后缀
        /// </summary>
        internal const string DicSuffix = "_TextDICitem";
        internal const string IsCheckedFiled = "IsChecked";
        internal const string UploadFile_RichText_ID_Prex = "UploadFile_RichText_ID_";
        #endregion

        /// <summary>
        /// Unlike the c_ constants, these two ids are mutable static fields, so other code can
        /// replace them at run time and later readers see the new value.
        /// </summary>
        internal static string s_spec_dataid = "bc7e212d-5cc3-4048-90a8-8f442cd13aaf";
        internal static string s_phase_dataid = "6f4cf057-4599-468b-a1f3-25817d69de7c";
        /// <summary>
        /// IsUserDataID accepts either of these two ids; c_user_dataid alone is the one handed to
        /// the tree dialog in ShowDeptUsersModal.
        /// </summary>
        internal const string c_user_dataid = "5b73b8f9-4056-4240-96e7-be1c84d66d2d";
        internal const string c_user_dataid2 = "c281be8b-f113-4ea7-87a0-878e53fc88ed";
        /// <summary>
        /// Checked by IsDeptDataID and used by ShowDeptsModal both to load the rows and as the tree
        /// dialog's data id.
        /// </summary>
        internal const string c_dept_dataid = "34f77447-2f9c-46f4-9082-952c2a13fb33";

        /// <summary>
        /// Name of the column UpdateDataView adds to the first table of the outgoing copy to carry
        /// each row's DataRowState as an integer.
        /// </summary>
        internal const string c_dataRowState = "datarowstate";

        /// <summary>
        /// Each URL property is rebuilt from WebService.Url on every read rather than stored, so a
        /// change of server address applies to the next call; with a base B, DataServiceUrl is B +
        /// "/bimsystem/DataModelHandler.ashx".
        /// </summary>
        internal static string DataServiceUrl
        {
            get { return WebService.Url + "/bimsystem/DataModelHandler.ashx"; }
        }
        internal static string UserAPIServiceUrl
        {
            get { return WebService.Url + "/bimsystem/UserAPI.ashx"; }
        }
        internal static string DataFormServiceUrl
        {
            get { return WebService.Url + "/bimsystem/DataFormHandler.ashx"; }
        }

        internal static string GanttServiceUrl
        {
            get { return WebService.Url + "/bimsystem/GanttService.ashx"; }
        }

        public static DatabaseType DatabaseType
        {
            get
            {
                // Reading this throws a NullReferenceException while SysProvider is still null, so
                // SysProvider must be assigned first. Only the suffix counts, without regard to
                // case: a provider string ending in "Oracle" or "ORACLE" gives ORACLE, and every
                // other value, including an empty string, gives SQLSERVER.
                if (SysProvider.EndsWith("oracle", StringComparison.OrdinalIgnoreCase))
                    return DatabaseType.ORACLE;
                else
                    return DatabaseType.SQLSERVER;
            }
        }

        /// <summary>
        /// Only OpenDicDataView takes this lock; the other caches in this class are read and
        /// written without it.
        /// </summary>
        private static object s_dicLock = new object();

        /// <summary>
        /// Dictionary results from OpenDicDataView, keyed by the lowercased concatenation of
        /// dictionary data id and filter; the cached DataSet instance itself is handed to each
        /// caller.
        /// </summary>
        private static Dictionary<string, DataSet> s_dicDataCache = new Dictionary<string, DataSet>();
        /// <summary>
        /// Filled by GetDataModel(string) and consulted by ExistsDataModel; the stored DataModel
        /// objects are returned by reference, so changes made through one caller are seen by all.
        /// </summary>
        private static Dictionary<string, DataModel> s_dataModelCache = new Dictionary<string, DataModel>();

        /// <summary>
        /// Provider name read by DatabaseType; nothing in this class assigns it.
        /// </summary>
        public static string SysProvider;

        /// <summary>
        /// Per-data-id name caches for GetTitleField, GetTableName and GetPrimaryKey. The server
        /// result is stored even when it is null, so a lookup that came back empty is not repeated
        /// until the cache is cleared.
        /// </summary>
        private static Dictionary<string, string> s_titleFieldCache =
            new Dictionary<string, string>();
        private static Dictionary<string, string> s_tableNameCache =
            new Dictionary<string, string>();
        private static Dictionary<string, string> s_primaryKeyCache =
            new Dictionary<string, string>();
        /// <summary>
        /// Filled together by GetForeignKey under the key "pdataID|dataID", so an entry in the
        /// master cache has a matching entry in the detail cache.
        /// </summary>
        private static Dictionary<string, string> s_masterFieldCache =
            new Dictionary<string, string>();
        private static Dictionary<string, string> s_detailFieldCache =
            new Dictionary<string, string>();
        /// <summary>
        /// GetDataPermission and GetDataWorkflow store the returned DataSet here, null included,
        /// and return the same instance on later calls.
        /// </summary>
        private static Dictionary<string, DataSet> s_permissionCache = new Dictionary<string, DataSet>();
        private static Dictionary<string, DataSet> s_workflowCache = new Dictionary<string, DataSet>();

        /// <summary>
        /// Null until GetCadModules first loads it; GetCadModule returns null while it is still
        /// unloaded instead of triggering a load.
        /// </summary>
        internal static DataSet s_CadModules = null;

        /// <summary>
        /// ExistsOtherTaskModel passes this fixed id to ExistsDataModel, so each read of that
        /// property may make a server request.
        /// </summary>
        public static string OtherTaskDataID { get { return "91fc07de-56c3-45c6-add0-1240b53d4466"; } }

        /// <summary>
        /// 是否存在其他工作任务监控模型
        /// </summary>
        public static bool ExistsOtherTaskModel { get { return ExistsDataModel(OtherTaskDataID); } }

        /// <summary>
        /// Empties the caches so later lookups go back to the server; s_primaryKeyCache and
        /// s_CadModules are left as they are, the latter being reloaded through
        /// GetCadModules(true).
        /// </summary>
        public static void ClearCache()
        {
            s_dicDataCache.Clear();
            s_dataModelCache.Clear();
            s_detailFieldCache.Clear();
            s_masterFieldCache.Clear();
            s_permissionCache.Clear();
            s_tableNameCache.Clear();
            s_titleFieldCache.Clear();
            s_workflowCache.Clear();
        }
        /// <summary>
        /// Plain ordinal comparison against both user ids; a null or differently cased id gives
        /// false.
        /// </summary>
        public static bool IsUserDataID(string dataid)
        {
            return string.Equals(c_user_dataid, dataid) ||
                string.Equals(c_user_dataid2, dataid);
        }
        /// <summary>
        /// Same ordinal check against the single department id.
        /// </summary>
        public static bool IsDeptDataID(string dataid)
        {
            return string.Equals(c_dept_dataid, dataid);
        }

        /// <summary>
        /// 获取默认的数据源Guid
        /// </summary>
        /// <param name="modelid"></param>
        /// <returns></returns>
        public static string GetDataSourceGuid(string modelid)
        {
            return null;
        }
        /// <summary>
        /// 判断是否存在指定的数据模型ID
        /// </summary>
        /// <param name="dataID"></param>
        /// <returns></returns>
        public static bool ExistsDataModel(string dataID)
        {
            // A cached model counts as existing without asking the server. Otherwise the
            // ExistsPermModel action is called and only the exact reply "1" means true; a positive
            // reply is not cached, so the next call asks again.
            if (s_dataModelCache.ContainsKey(dataID)) return true;
            Dictionary<string, object> formData = new Dictionary<string, object>();
            formData["dataId"] = dataID;
            string strRet = WebService.CallString(DataServiceUrl, "ExistsPermModel", formData);
            return strRet == "1";
        }
        /// <summary>
        /// Cache-or-fetch wrapper: on a miss it calls the full overload without permission roles
        /// and without a work item, throws away the roles, page size and user roles it gets back,
        /// and keeps only the model.
        /// </summary>
        public static DataModel GetDataModel(string dataID)
        {
            int pagesize = 50;
            // The test is on the stored value, so an id whose cached entry is null is fetched
            // again instead of returning the cached null.
            DataModel dm = s_dataModelCache.ContainsKey(dataID) ? s_dataModelCache[dataID] : null;
            if (dm == null)
            {
                DataTable userroles = null;
                Dictionary<string, object> columnRoles, tableRoles;
                dm = GetDataModel(dataID, false, null, out columnRoles, out tableRoles, out pagesize, out userroles);
                // The result is stored even when the server returned no model.
                s_dataModelCache[dataID] = dm;
            }
            return dm;
        }
        /// <summary>
        /// Posts dataId, workitemid and getRoles (1 or 0) to the GetDataModel action and expects a
        /// dictionary whose dataModel, userRoles, pageSize, columnRoles and tableRoles entries each
        /// hold a JSON string. Each part is decoded only when its entry is present and non-empty,
        /// so callers must allow for null roles and a default page size.
        /// </summary>
        public static DataModel GetDataModel(string dataID,
            bool getPermRoles, string workitemid,
            out Dictionary<string, object> columnRoles,
            out Dictionary<string, object> tableRoles,
            out int pageSize, out DataTable userRoles)
        { 
            // Defaults are set before the request so every out parameter is assigned on every
            // return path, including the early return when the reply is not a dictionary: pageSize
            // 50, everything else null.
            pageSize = 50;
            userRoles = null;
            columnRoles = null;
            tableRoles = null;
            bool b;
            object o;
            string msg;
            DataModel dm = null;
            Dictionary<string, object> formData = new Dictionary<string, object>();
            formData["dataId"] = dataID;
            formData["workitemid"] = workitemid;
            formData["getRoles"] = getPermRoles ? 1 : 0;
            // This literal URL is the same address DataServiceUrl produces.
            WebService.Call(WebService.Url + "/bimsystem/DataModelHandler.ashx",
                    "GetDataModel", formData, typeof(string), out b, out msg, out o);
            // Any reply that is not a Dictionary<string, object>, including a null one, ends the
            // method with a null model and the defaults above.
            Dictionary<string, object> hs = o as Dictionary<string, object>;
            if (hs == null) return dm;
            // Each value is turned to text with ToString before decoding, so the server entries
            // are expected to be JSON strings rather than nested objects.
            string dataModel1 = hs.ContainsKey("dataModel") ? hs["dataModel"].ToString() : null;
            string userRoles1 = hs.ContainsKey("userRoles") ? hs["userRoles"].ToString() : null;
            string pageSize1 = hs.ContainsKey("pageSize") ? hs["pageSize"].ToString() : null;
            string columnRoles1 = hs.ContainsKey("columnRoles") ? hs["columnRoles"].ToString() : null;
            string tableRoles1 = hs.ContainsKey("tableRoles") ? hs["tableRoles"].ToString() : null;
            if (!string.IsNullOrEmpty(dataModel1))
                dm = JsonUtil.DeserializeObject<DataModel>(dataModel1);
            if (!string.IsNullOrEmpty(userRoles1))
                userRoles = JsonUtil.DeserializeObject<DataTable>(userRoles1);
            // Convert.ToInt32 on the text: "20" gives 20, while text that is not a whole number
            // throws a FormatException out of this method.
            if (!string.IsNullOrEmpty(pageSize1))
                pageSize = Convert.ToInt32(pageSize1);
            if (!string.IsNullOrEmpty(columnRoles1))
                columnRoles = JsonUtil.DeserializeObject<Dictionary<string, object>>(columnRoles1);
            if (!string.IsNullOrEmpty(tableRoles1))
                tableRoles = JsonUtil.DeserializeObject<Dictionary<string, object>>(tableRoles1);
            return dm;
        }

        /// <summary>
        /// The GetDataCount overloads fill in setprjvalues true and a null filter or null params
        /// before reaching the four-argument version.
        /// </summary>
        public static int GetDataCount(string dataid)
        {
            return GetDataCount(true, dataid, null, null);
        }
        public static int GetDataCount(string dataid, string dataFilter, DataTable globalparams)
        {
            return GetDataCount(true, dataid, dataFilter, globalparams);
        }
        public static int GetDataCount(bool setprjvalues, string dataid, string dataFilter)
        {
            return GetDataCount(setprjvalues, dataid, dataFilter, null);
        }
        public static int GetDataCount(bool setprjvalues, string dataid, string dataFilter,
            DataTable globalparams)
        {
            bool b;
            object o;
            string msg;
            Dictionary<string, object> formData = new Dictionary<string, object>();
            formData["dataId"] = dataid;
            formData["filter"] = dataFilter;
            // Parameters are sent only when the table has rows; an empty table is treated the same
            // as null.
            if (globalparams != null && globalparams.Rows.Count > 0)
                formData["params"] = JsonUtil.SerializeObject(globalparams);
            WebService.Call(DataServiceUrl, "GetDataCount", setprjvalues, formData, null,
                out b, out msg, out o);
            // Convert.ToInt32 turns a null reply into 0, so such a reply reads as zero rows rather
            // than an error; a numeric string reply such as "7" gives 7.
            return Convert.ToInt32(o);
        }
        /// <summary>
        /// Simplest list query: it goes on to OpenDataView(true, dataid, null, true, null) and from
        /// there to the full overload with no filter, all fields and paging values of -1.
        /// </summary>
        public static DataSet OpenDataView(string dataid)
        {
            return OpenDataView(true, dataid);
        }
        public static DataSet OpenDataView(bool setprjvalues, string dataid)
        {
            return OpenDataView(setprjvalues, dataid, null, true, null);
        }

        /// <summary>
        /// The OpenDataView1 overloads default to setprjvalue true, no work item, all fields and no
        /// required fields.
        /// </summary>
        public static DataSet OpenDataView1(string dataID, string pdataid, object pkeyValue)
        {
            return OpenDataView1(true, dataID, pdataid, pkeyValue, null, true, null, null);
        }
        public static DataSet OpenDataView1(bool setprjvalue, string dataID, string pdataid, object pkeyValue,
            DataTable globalparams)
        {
            return OpenDataView1(setprjvalue, dataID, pdataid, pkeyValue, null, true, globalparams, null);
        }
        public static DataSet OpenDataView1(bool setprjvalue, string dataid, string pdataid,
            object pkeyValue, string workitemid, bool allfields, DataTable globalparams)
        {
            return OpenDataView1(setprjvalue, dataid, pdataid, pkeyValue, workitemid, allfields, globalparams, null);

        }
        /// <summary>
        /// 根据外键关系，获取明细数据
        /// </summary>
        /// <param name="setprjvalue"></param>
        /// <param name="dataid"></param>
        /// <param name="workitemid"></param>
        /// <param name="allfields"></param>
        /// <param name="globalparams"></param>
        /// <param name="requiredfields">多个字段间用,隔开
        /// 返回数据中,必须包括的字段
        /// </param>
        /// <returns></returns>
        public static DataSet OpenDataView1(bool setprjvalue, string dataid, string pdataid,
            object pkeyValue, string workitemid, bool allfields, DataTable globalparams, string requiredfields)
        {
            // The server is given the parent data id and the parent key value and works out the
            // link to the detail rows itself; the client does not call GetForeignKey here.
            bool b;
            object o;
            string msg;
            Dictionary<string, object> formData = new Dictionary<string, object>();
            formData["dataId"] = dataid;
            formData["pdataId"] = pdataid;
            formData["pkeyValue"] = pkeyValue;
            formData["workitemid"] = workitemid;
            // Flags travel as the integers 1 or 0 in this request.
            formData["allfields"] = allfields ? 1 : 0;
            formData["requiredfields"] = requiredfields;
            if (globalparams != null && globalparams.Rows.Count > 0)
                formData["params"] = JsonUtil.SerializeObject(globalparams);
            WebService.Call(DataServiceUrl, "OpenDataView1", setprjvalue, formData,
                typeof(DataSet), out b, out msg, out o);
            // A reply that is not a DataSet comes back as null, so callers must check for null.
            return o as DataSet;
        }

        public static DataSet OpenDataView2(string dataID, string fkField, object fkValue)
        {
            // Defaults: setprjvalue true, no work item, all fields, no global parameters.
            return OpenDataView2(true, dataID, fkField, fkValue, null, true, null);
        }

        /// <summary>
        /// 根据明细数据id查询主表数据，适合两级结构
        /// </summary>
        /// <param name="setprjvalue"></param>
        /// <param name="dataid"></param>
        /// <param name="workitemid"></param>
        /// <param name="allfields"></param>
        /// <param name="globalparams"></param>
        public static DataSet OpenDataView2(bool setprjvalue, string dataid, string fkField, object fkValue,
            string workitemid, bool allfields, DataTable globalparams)
        {
            // Unlike OpenDataView1, the caller names the foreign-key field and its value directly,
            // and the server filters on that pair.
            bool b;
            object o;
            string msg;
            Dictionary<string, object> formData = new Dictionary<string, object>();
            formData["dataId"] = dataid;
            formData["fkField"] = fkField;
            formData["fkValue"] = fkValue;
            formData["workitemid"] = workitemid;
            formData["allfields"] = allfields ? 1 : 0;
            if (globalparams != null && globalparams.Rows.Count > 0)
                formData["params"] = JsonUtil.SerializeObject(globalparams);
            WebService.Call(DataServiceUrl, "OpenDataView2", setprjvalue, formData,
                typeof(DataSet), out b, out msg, out o);
            return o as DataSet;
        }

        /// <summary>
        /// Loads one record by its key value from the OpenDataEntity1 action; nothing is cached and
        /// a non-DataSet reply gives null.
        /// </summary>
        public static DataSet OpenDataEntity1(string dataID, object keyValue)
        {
            bool b;
            object o;
            string msg;
            Dictionary<string, object> formData = new Dictionary<string, object>();
            formData["dataId"] = dataID;
            formData["keyValue"] = keyValue;
            WebService.Call(DataServiceUrl, "OpenDataEntity1",
                formData, typeof(DataSet), out b, out msg, out o);
            return o as DataSet;
        }
        /// <summary>
        /// Same as OpenDataEntity1, but the record is identified by its row_guid value and sent to
        /// OpenDataEntity2.
        /// </summary>
        public static DataSet OpenDataEntity2(string dataID, string row_guid)
        {
            bool b;
            object o;
            string msg;
            Dictionary<string, object> formData = new Dictionary<string, object>();
            formData["dataId"] = dataID;
            formData["row_guid"] = row_guid;
            WebService.Call(DataServiceUrl, "OpenDataEntity2", formData,
                typeof(DataSet), out b, out msg, out o);
            return o as DataSet;
        }

        /// <summary>
        /// 加载字典数据
        /// </summary>
        /// <param name="dcm"></param>
        /// <param name="dicFilter"></param>
        /// <returns></returns>
        public static DataSet OpenDicDataView(DataColumnModel dcm,
            string dicFilter, bool autoEmptyRow)
        {
            // Delegates with no ParameterBuilder, so no global parameters reach the dictionary
            // query.
            return OpenDicDataView(dcm, dicFilter, null, autoEmptyRow);
        }

        /// <summary>
        /// 加载字典数据
        /// </summary>
        /// <param name="dcm"></param>
        /// <param name="dicFilter"></param>
        /// <returns></returns>
        public static DataSet OpenDicDataView(DataColumnModel dcm,
            string dicFilter, ParameterBuilder pb, bool autoEmptyRow)
        {
            DataSet ds = null;
            // The whole lookup, including any server request, runs inside s_dicLock, so two
            // threads asking for the same uncached dictionary produce one request: the second
            // waits, then finds the entry the first stored (the CAD-module case below excepted).
            lock (s_dicLock)
            {
                // With no DicDataID the dictionary rows come inline as JSON in DicDataRows; these
                // are decoded on every call and never cached.
                string dataid = dcm.DicDataID;
                if (string.IsNullOrEmpty(dataid))
                {
                    if (!string.IsNullOrEmpty(dcm.DicDataRows))
                    {
                        // Missing member names are written back onto dcm itself, so after this
                        // call the column model reports row_guid and name as its value and display
                        // members.
                        if (string.IsNullOrEmpty(dcm.DicValueMember))
                        {
                            dcm.DicValueMember = "row_guid";
                        }
                        if (string.IsNullOrEmpty(dcm.DicDisplayMember))
                        {
                            dcm.DicDisplayMember = "name";
                        }
                        DataTable dataRows = JsonUtil.DeserializeObject<DataTable>(dcm.DicDataRows);
                        ds = new DataSet();
                        ds.Tables.Add(dataRows);
                    }
                    // Returns null when the column has neither a dictionary data id nor inline
                    // rows.
                    return ds;
                }
                // The filter is appended with no separator and the whole key is lowercased: id
                // "AbC" with filter "x=1" gives "abcx=1", and a null filter leaves just the
                // lowercased id.
                string key = (dataid + dicFilter).ToLower();
                // Keys that contain the CAD-module schema data id skip the cache in both
                // directions, so those dictionaries are fetched from the server on every call.
                bool iscadmodules = key.Contains(DFCadModules.Schema.DataId);
                if ((!iscadmodules) && s_dicDataCache.ContainsKey(key))
                    ds = s_dicDataCache[key];
                else
                {
                    // Only the GlobalParams table of the ParameterBuilder is passed on.
                    DataTable globalparams = pb == null ? null : pb.GlobalParams;
                    // This overload sends setprjvalues true and all fields, without paging.
                    ds = OpenDataView(dataid, dicFilter, globalparams);
                    if (autoEmptyRow && ds != null && ds.Tables.Count > 0)
                    {
                        // Counts the rows whose display member is neither null nor empty, and the
                        // blank row is added only when there are none: a table with zero rows
                        // gains one blank row at index 0, while a table with three named rows is
                        // left alone.
                        DataRow[] drs = ds.Tables[0].Select(string.Format("not({0} is null or {0}='')", dcm.DicDisplayMember));
                        if (drs.Length == 0)
                        {
                            // The new row is filled in only for the display member; its other
                            // columns keep their defaults.
                            DataRow newdr = ds.Tables[0].NewRow();
                            newdr[dcm.DicDisplayMember] = string.Empty;
                            ds.Tables[0].Rows.InsertAt(newdr, 0);
                        }
                    }
                    // Null results are not cached, so a failed load is retried on the next call;
                    // cached DataSets are shared and any change a caller makes to one is seen by
                    // later callers.
                    if (!iscadmodules && ds != null)
                        s_dicDataCache[key] = ds;
                }
            }
            return ds;
        }

        /// <summary>
        /// 打开列表
        /// </summary>
        /// <param name="dataID"></param>
        /// <param name="dataFilter"></param>
        /// <returns></returns>
        public static DataSet OpenDataView(string dataID, string dataFilter)
        {
            // These OpenDataView overloads only fill in defaults (setprjvalues true, all fields,
            // paging -1 and -1, no search text) and end at the full version that posts the
            // request.
            return OpenDataView(true, dataID, dataFilter, true, null);
        }
        public static DataSet OpenDataView(string dataID, DataTable globalparams)
        {
            return OpenDataView(true, dataID, null, true, globalparams);
        }
        public static DataSet OpenDataView(string dataID, string dataFilter, DataTable globalparams)
        {
            return OpenDataView(true, dataID, dataFilter, true, globalparams);
        }
        /// <summary>
        /// Routes through the overload with requiredfields null so that replaceWhere is kept.
        /// </summary>
        public static DataSet OpenDataView(string dataID, string dataFilter, DataTable globalparams, bool replaceWhere)
        {
            return OpenDataView(dataID, dataFilter, globalparams, null, replaceWhere);
        }
        public static DataSet OpenDataView(string dataID, string dataFilter, DataTable globalparams,
            string requiredfields, bool replaceWhere)
        {
            return OpenDataView(true, dataID, dataFilter, true, -1, -1, globalparams, requiredfields, null, replaceWhere);
        }
        /// <summary>
        /// 查询数据，支持按照一个或多个关联字段连接，支持全文检索
        /// </summary>
        /// <param name="dataID"></param>
        /// <param name="dataFilter"></param>
        /// <param name="globalparams"></param>
        /// <param name="requiredfields"></param>
        /// <returns></returns>
        public static DataSet OpenDataView(string dataID, string dataFilter, DataTable globalparams,
            string requiredfields)
        {
            // Passes no search text; replaceWhere becomes false at the next step.
            return OpenDataView(true, dataID, dataFilter, true, -1, -1, globalparams, requiredfields, null);
        }

        public static DataSet OpenDataView(bool setprjvalues, string dataID, string dataFilter)
        {
            return OpenDataView(setprjvalues, dataID, dataFilter, true, null);
        }
        public static DataSet OpenDataView(bool setprjvalues, string dataID, string dataFilter,
            DataTable globalparams)
        {
            return OpenDataView(setprjvalues, dataID, dataFilter, true, globalparams);
        }
        public static DataSet OpenDataView(string dataID, string dataFilter, bool allfields, DataTable globalparams)
        {
            return OpenDataView(true, dataID, dataFilter, allfields, globalparams);
        }
        public static DataSet OpenDataView(bool setprjvalues, string dataID, string dataFilter, 
            bool allfields, DataTable globalparams)
        {
            return OpenDataView(setprjvalues, dataID, dataFilter, allfields, -1, -1, globalparams, null);
        }
        public static DataSet OpenDataView(bool setprjvalues, string dataID, string dataFilter,
            bool allfields, DataTable globalparams, bool replaceWhere)
        {
            return OpenDataView(setprjvalues, dataID, dataFilter, allfields, -1, -1, globalparams, null, null, replaceWhere);
        }
        /// <summary>
        /// Passes requiredfields null.
        /// </summary>
        public static DataSet OpenDataView(bool setprjvalues, string dataID, string dataFilter, 
            bool allfields, int pageSize, int pageIndex, DataTable globalparams,
            string searchtext)
        {
            return OpenDataView(setprjvalues, dataID, dataFilter, allfields, pageSize, pageIndex,
                globalparams, null, searchtext);
        }

        /// <summary>
        /// replaceWhere is fixed to false here.
        /// </summary>
        public static DataSet OpenDataView(bool setprjvalues, string dataID, string dataFilter,
            bool allfields, int pageSize, int pageIndex, DataTable globalparams,
            string requiredfields, string searchtext)
        {
            return OpenDataView(setprjvalues, dataID, dataFilter, allfields, pageSize, pageIndex,
                globalparams, requiredfields, searchtext, false);
        }
        /// <summary>
        /// 打开列表，支持按字段自动连接，支持指定返回字段页码
        /// </summary>
        /// <param name="setprjvalues"></param>
        /// <param name="dataID"></param>
        /// <param name="dataFilter"></param>
        /// <param name="allfields"></param>
        /// <param name="pageSize"></param>
        /// <param name="pageIndex"></param>
        /// <param name="globalparams"></param>
        /// <param name="requiredfields">多个字段间用,隔开
        /// 返回数据中,必须包括的字段
        /// 当ColumnModel的QueryColumn=1时，会自动添加到查询数据中
        /// </param>
        /// <returns></returns>
        public static DataSet OpenDataView(bool setprjvalues, string dataID, string dataFilter, 
            bool allfields, int pageSize, int pageIndex, DataTable globalparams,
            string requiredfields, string searchtext, bool replaceWhere)
        {
            // No grouped values and no next-level grouping fields are sent.
            return OpenDataView(setprjvalues, dataID, dataFilter, allfields, pageSize,
                pageIndex, globalparams, requiredfields, searchtext,
                replaceWhere, null, null, null);
        }

        /// <summary>
        /// 返回数据库中取得的数据，一并在后台形成分组统计
        /// </summary>
        /// <param name="setprjvalues"></param>
        /// <param name="dataID"></param>
        /// <param name="dataFilter"></param>
        /// <param name="allfields"></param>
        /// <param name="pageSize"></param>
        /// <param name="pageIndex"></param>
        /// <param name="globalparams"></param>
        /// <param name="requiredfields"></param>
        /// <param name="searchtext"></param>
        /// <param name="replaceWhere"></param>
        /// <param name="groupedValues">指定哪些portal内更新的分组统计值有效</param>
        /// <param name="nextGroupField">检索完成后，返回的分组统计时，计算的下一级分组字段</param>
        /// <param name="nextGroupOrderBy">检索完成后，返回的分组统计时，下一级分组按此字段排序</param>
        /// <returns></returns>
        public static DataSet OpenDataView(bool setprjvalues, string dataID, string dataFilter,
            bool allfields, int pageSize, int pageIndex, DataTable globalparams,
            string requiredfields, string searchtext, bool replaceWhere,
            DataTable groupedValues, string nextGroupField,
            string nextGroupOrderBy)
        {
            // Builds the full request for the OpenDataView action on DataServiceUrl; every
            // overload above ends here, as do the dictionary loads from OpenDicDataView.
            bool b;
            object o;
            string msg;
            Dictionary<string, object> formData = new Dictionary<string, object>();
            formData["dataId"] = dataID;
            formData["filter"] = dataFilter;
            formData["allfields"] = allfields ? 1 : 0;
            // ReplaceWhere is sent as the strings "1" or "0", while allfields goes as the integers
            // 1 or 0.
            formData["ReplaceWhere"] = replaceWhere ? "1" : "0";
            // Paging values are sent only when pageIndex and pageSize are both at least 0.
            // The overloads that pass -1 and -1 therefore never send paging. AdvSearchData sends
            // pageIndex "-2" on its own, a value that would not pass this
            // check.
            if (pageIndex > -1 && pageSize > -1)
            {
                formData["pageSize"] = pageSize;
                formData["pageIndex"] = pageIndex;
            }
            if (globalparams != null && globalparams.Rows.Count > 0)
                formData["params"] = JsonUtil.SerializeObject(globalparams);
            // searchtext, requiredfields and the grouping values are always present in the
            // request, null when the caller gave none.
            formData["searchtext"] = searchtext;
            formData["requiredfields"] = requiredfields;
            // groupedValues is serialized even when it is null.
            formData["grouped"] = JsonUtil.SerializeObject(groupedValues);
            formData["nextGroupField"] = nextGroupField;
            formData["nextGroupOrderBy"] = nextGroupOrderBy;
            WebService.Call(DataServiceUrl, "OpenDataView", setprjvalues, formData,
                typeof(DataSet), out b, out msg, out o);
            // A reply that is not a DataSet becomes null.
            return o as DataSet;
        }
        /// <summary>
        /// 高级查询窗口
        /// </summary>
        /// <param name="setprjvalues"></param>
        /// <param name="dataID"></param>
        /// <param name="advfilterparams"></param>
        /// <returns></returns>
        public static DataSet AdvSearchData(bool setprjvalues, string dataID,
            DataTable advfilterparams)
        {
            // Uses the same OpenDataView action but builds its own request: pageSize 1, pageIndex
            // as the string "-2", and the advanced filter table serialized without the row-count
            // check the other methods apply. No filter, allfields or ReplaceWhere values are sent.
            bool b;
            object o;
            string msg;
            Dictionary<string, object> formData = new Dictionary<string, object>();
            formData["dataId"] = dataID;
            formData["pageSize"] = 1;
            formData["pageIndex"] = "-2";
            formData["params"] = JsonUtil.SerializeObject(advfilterparams);
            WebService.Call(DataServiceUrl, "OpenDataView", setprjvalues, formData,
                typeof(DataSet),
                out b, out msg, out o);
            return o as DataSet;
        }

        /// <summary>
        /// The CreateDataViewRow overloads default to one new row, no foreign key and no global
        /// parameters.
        /// </summary>
        public static DataSet CreateDataViewRow(string dataID, bool autoSave, out string strMessage)
        {
            return CreateDataViewRow(dataID, null, null, 1, autoSave, null, out strMessage);
        }
        public static DataSet CreateDataViewRow(string dataID, string fkfield, object fkvalue,
            int newcount, bool autoSave, out string strMessage)
        {
            return CreateDataViewRow(dataID, fkfield, fkvalue, newcount, autoSave, null, out strMessage);
        }
        public static DataSet CreateDataViewRow(string dataID, bool autoSave,
            DataTable globalparams, out string strMessage)
        {
            return CreateDataViewRow(dataID, null, null, 1, autoSave, globalparams, out strMessage);

        }
        /// <summary>
        /// Asks the CreateDataViewRow action for newcount new rows, optionally bound to a
        /// foreign-key field and value. autoSave is sent as 1 or 0, and the server's message is
        /// passed straight back through strMessage.
        /// </summary>
        public static DataSet CreateDataViewRow(string dataID, string fkfield, object fkvalue,
            int newcount, bool autoSave, DataTable globalparams, out string strMessage)
        {
            bool b;
            object o;
            Dictionary<string, object> formData = new Dictionary<string, object>();
            formData["dataId"] = dataID;
            formData["fkfld"] = fkfield;
            formData["fkval"] = fkvalue;
            formData["newcount"] = newcount;
            formData["autoSave"] = autoSave ? 1 : 0;
            if (globalparams != null && globalparams.Rows.Count > 0)
            {
                formData["params"] = JsonUtil.SerializeObject(globalparams);
                // Looks for a parameter row named '目录'; when its stringval is non-empty it is also
                // sent on its own as filepath. This Select needs the params table to have name and
                // stringval columns.
                DataRow[] drs = globalparams.Select("name='目录'");
                if (drs.Length > 0 && drs[0]["stringval"].ToString().Length > 0)
                    formData["filepath"] = drs[0]["stringval"].ToString();
            }
            WebService.Call(DataServiceUrl, "CreateDataViewRow", formData,
                typeof(DataSet), out b, out strMessage, out o);
            return o as DataSet;
        }
        /// <summary>
        /// Returns the server's success flag; no cache in this class is touched by a delete.
        /// </summary>
        public static bool DeleteDataView(string dataID, object keyValue, out string strMessage)
        {
            bool b;
            object o;
            Dictionary<string, object> formData = new Dictionary<string, object>();
            formData["dataId"] = dataID;
            formData["keyValue"] = keyValue;
            WebService.Call(DataServiceUrl, "DeleteDataView",
                formData, null, out b, out strMessage, out o);
            return b;
        }

        /// <summary>
        /// 将DataRow转换成新的DataSet，再提交
        /// 注意：子节点修改发生后，父节点必须先同步到DataSet，再对子节点操作
        /// </summary>
        /// <param name="dataID"></param>
        /// <param name="dr"></param>
        /// <param name="strMessage"></param>
        /// <returns></returns>
        public static bool UpdateDataView(string dataID, DataRow dr, out string strMessage)
        {
            // A row whose table belongs to no DataSet is copied into a new DataSet holding a
            // schema clone of that table.
            if (dr.Table.DataSet == null)
            {
                using (DataSet tmp1 = new DataSet())
                {
                    tmp1.Tables.Add(dr.Table.Clone());
                    tmp1.Tables[0].ImportRow(dr);
                    return UpdateDataView(dataID, tmp1, out strMessage);
                }
            }
            // Otherwise the whole DataSet schema is cloned without rows and the row is imported
            // into the first table, so the row must come from a table with that first table's
            // schema. ImportRow keeps the row's state, so an edited row still reads Modified in
            // the copy.
            using (DataSet ds = dr.Table.DataSet.Clone())
            {
                ds.Tables[0].ImportRow(dr);
                return UpdateDataView(dataID, ds, out strMessage);
            }
        }

        public static bool UpdateDataView(string dataID, DataSet dataSet, out string strMessage)
        {
            return UpdateDataView(dataID, dataSet, out strMessage, null);
        }
        /// <summary>
        /// Sends a copy of the DataSet, so the caller's DataSet keeps its row states and does not
        /// gain the extra column; a null DataSet counts as success without a server call.
        /// </summary>
        public static bool UpdateDataView(string dataID, DataSet dataSet, out string strMessage, WaitCallback beforeSave)
        {
            strMessage = null;
            bool b = false;
            object reto = null;
            if (dataSet == null) return true;
            using (DataSet ds = dataSet.Copy())
            {
                // Only the first table gets the row-state column; any other tables are serialized
                // without it.
                if (!ds.Tables[0].Columns.Contains(c_dataRowState))
                    ds.Tables[0].Columns.Add(c_dataRowState);
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    // Deleted rows cannot be read, so their changes are rejected to bring back the
                    // values and the column records Deleted instead. By the DataRowState numbers
                    // such a row is sent as 8, an Added row as 4, Modified as 16 and Unchanged as
                    // 2.
                    if (row.RowState == DataRowState.Deleted)
                    {
                        row.RejectChanges();
                        row[c_dataRowState] = (int)DataRowState.Deleted;
                    }
                    else
                    {
                        // The state is read before the write, so an Unchanged row is recorded as 2
                        // even though writing the column then marks it Modified.
                        row[c_dataRowState] = (int)row.RowState;
                    }
                }
                if (beforeSave != null)
                {
                    // The callback runs on the calling thread with an object array holding only
                    // the prepared copy, after the state column is filled and before
                    // serialization, so it can still change what is sent.
                    beforeSave(new object[] { ds });
                }
                Dictionary<string, object> formData = new Dictionary<string, object>();
                formData["dataId"] = dataID;
                // The DataSet goes as JSON under the key updateXML.
                formData["updateXML"] = JsonUtil.SerializeObject(ds);
                WebService.Call(DataServiceUrl, "UpdateDataView", formData, null, out b, out strMessage, out reto);
                // A failed save leaves a message for the caller, using this text when the server
                // gave none.
                if (!b && string.IsNullOrEmpty(strMessage))
                    strMessage = "Failed to save data.";
            }
            return b;
        }

        /// <summary>
        /// Saves a whole form DataSet to the form handler in one request, with an empty action
        /// name. act is always "edit", and type is add or edit as isaddform says. Unlike
        /// UpdateDataView, no row-state column is added and the caller's DataSet is serialized
        /// directly.
        /// </summary>
        public static bool SaveFormDataSet(bool isaddform, string master_dataid, string master_keyvalue,
            DataSet formDataSet, string workitemid, out string strMessage)
        {
            bool b = false;
            object reto = null;
            Dictionary<string, object> formData = new Dictionary<string, object>();
            formData["act"] = "edit";
            formData["type"] = isaddform ? "add" : "edit";
            formData["master_dataid"] = master_dataid;
            formData["master_key"] = master_keyvalue;
            formData["xml"] = JsonUtil.SerializeObject(formDataSet);
            formData["workitemid"] = workitemid;  
            WebService.Call(DataFormServiceUrl, "", formData, null, out b, out strMessage, out reto);
            return b;
        }

        /// <summary>
        /// Cache-or-fetch: the first call for an id asks the GetTitleField action and stores the
        /// reply; later calls return the stored value, null included, with no request.
        /// </summary>
        public static string GetTitleField(string dataID)
        {
            string titlefield = null;
            if (s_titleFieldCache.ContainsKey(dataID))
                titlefield = s_titleFieldCache[dataID];
            else
            {
                bool b;
                object o;
                string msg;
                Dictionary<string, object> formData = new Dictionary<string, object>();
                formData["dataId"] = dataID;
                WebService.Call(DataServiceUrl, "GetTitleField", formData, null, out b, out msg, out o);
                titlefield = o as string;
                s_titleFieldCache[dataID] = titlefield;
            }
            return titlefield;
        }
        /// <summary>
        /// Same caching pattern as GetTitleField, for the GetTableName action.
        /// </summary>
        public static string GetTableName(string dataID)
        {
            string tbname = null;
            if (s_tableNameCache.ContainsKey(dataID))
                tbname = s_tableNameCache[dataID];
            else
            {
                bool b;
                object o;
                string msg;
                Dictionary<string, object> formData = new Dictionary<string, object>();
                formData["dataId"] = dataID;
                WebService.Call(DataServiceUrl, "GetTableName", formData, null, out b, out msg, out o);
                tbname = o as string;
                s_tableNameCache[dataID] = tbname;
            }
            return tbname;
        }
        /// <summary>
        /// Same caching pattern, for the GetPrimaryKey action.
        /// </summary>
        public static string GetPrimaryKey(string dataID)
        {
            string pkname = null;
            if (s_primaryKeyCache.ContainsKey(dataID))
                pkname = s_primaryKeyCache[dataID];
            else
            {
                bool b;
                object o;
                string msg;
                Dictionary<string, object> formData = new Dictionary<string, object>();
                formData["dataId"] = dataID;
                WebService.Call(DataServiceUrl, "GetPrimaryKey", formData, null, out b, out msg, out o);
                pkname = o as string;
                s_primaryKeyCache[dataID] = pkname;
            }
            return pkname;
        }
        /// <summary>
        /// 获取关联字段
        /// </summary>
        /// <param name="dataID"></param>
        /// <param name="masterField"></param>
        /// <param name="detailField"></param>
        public static void GetForeignKey(string pdataID, string dataID, out string masterField, out string detailField)
        {
            masterField = null; detailField = null;
            // Both caches are keyed by the parent and detail data ids together, so each parent
            // keeps its own link fields. The fields are cached only when the call succeeds. On
            // failure both out values stay null and the next call asks the server again.
            string cacheKey = pdataID + "|" + dataID;
            // A hit in the master cache is enough, since both caches are written together below.
            if (s_masterFieldCache.ContainsKey(cacheKey))
            {
                masterField = s_masterFieldCache[cacheKey];
                detailField = s_detailFieldCache[cacheKey];
            }
            else
            {
                bool b;
                object o;
                string msg;
                Dictionary<string, object> formData = new Dictionary<string, object>();
                formData["pdataId"] = pdataID;
                formData["dataId"] = dataID;
                Dictionary<string, object> os;
                // This WebService.Call overload also returns named values in os, from which the
                // two field names are read.
                WebService.Call(DataServiceUrl, "GetForeignKey", formData, null,
                    out b, out msg, out o, out os);

                if (b)
                {
                    // Success is taken to mean both names are present in os; a missing one throws
                    // KeyNotFoundException.
                    masterField = os["masterField"].ToString();
                    detailField = os["detailField"].ToString();
                    s_masterFieldCache[cacheKey] = masterField;
                    s_detailFieldCache[cacheKey] = detailField;
                }
            }
        }

        /// <summary>
        /// Cache-or-fetch of the permission DataSet for a data id; the stored instance, or null, is
        /// returned on every later call.
        /// </summary>
        public static DataSet GetDataPermission(string dataID)
        {
            DataSet ds = null;
            if (s_permissionCache.ContainsKey(dataID))
                ds = s_permissionCache[dataID];
            else
            {
                bool b;
                object o;
                string msg;
                Dictionary<string, object> formData = new Dictionary<string, object>();
                formData["dataId"] = dataID;
                WebService.Call(DataServiceUrl, "GetDataPermission", formData,
                    typeof(DataSet), out b, out msg, out o);
                ds = o as DataSet;
                s_permissionCache[dataID] = ds;
            }
            return ds;
        }

        /// <summary>
        /// Same pattern for the workflow DataSet; each form-opening method below reads it to decide
        /// whether to add workflow parameters.
        /// </summary>
        public static DataSet GetDataWorkflow(string dataID)
        {
            DataSet ds = null;
            if (s_workflowCache.ContainsKey(dataID))
                ds = s_workflowCache[dataID];
            else
            {
                bool b;
                object o;
                string msg;
                Dictionary<string, object> formData = new Dictionary<string, object>();
                formData["dataId"] = dataID;
                WebService.Call(DataServiceUrl, "GetDataWorkflow", formData,
                    typeof(DataSet), out b, out msg, out o);
                ds = o as DataSet;
                s_workflowCache[dataID] = ds;
            }
            return ds;
        }

        public static string GetWorkFlowID(string dataid)
        {
            string flowname = null;
            return GetWorkFlowID(dataid, out flowname);
        }

        /// <summary>
        /// Reads flow_id and flow_name from the first row of the first workflow table. With no
        /// workflow DataSet or no rows both results are null; a row whose columns hold DBNull gives
        /// empty strings.
        /// </summary>
        public static string GetWorkFlowID(string dataid, out string flowname)
        {
            flowname = null;
            string r = null;
            DataSet ds = GetDataWorkflow(dataid);
            if (ds != null && ds.Tables[0].Rows.Count > 0)
            {
                r = ds.Tables[0].Rows[0]["flow_id"].ToString();
                flowname = ds.Tables[0].Rows[0]["flow_name"].ToString();
            }
            return r;
        }

        #region Forms
        /// <summary>
        /// Builds the add-mode dataform.aspx URL from WebService's current user, token and project
        /// values, passing fkfld and fkval for a detail record. Workflow parameters are appended
        /// when the data id's first workflow row has a non-empty flow_id. Any exception is logged
        /// and shown to the user, not rethrown, so the caller cannot tell that the form did not
        /// open.
        /// </summary>
        public static void OpenAddForm(string title, string dataid,
            string fkfield, string pkeyvalue,
            EventHandler documentCompleted, EventHandler formClosed)
        {
            try
            {
                string url = string.Format("{0}/bimsystem/dataform.aspx?dataid={1}&userid={2}&mode=add&fkfld={3}&fkval={4}&token={5}&root_guid={6}&proj_id={7}&plugin_id={8}",
                    WebService.Url, dataid, WebService.s_UserID, fkfield, pkeyvalue,
                    WebService.s_Token, WebService.s_Orguid, WebService.s_Proj_id, WebService.s_Plugin_id);
                DataSet ds = GetDataWorkflow(dataid);
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    string wfId = ds.Tables[0].Rows[0]["flow_id"].ToString();
                    // Same check as in GetWorkFlowID, done inline: only a non-empty flow_id adds
                    // workflow=1 and the id.
                    if (!string.IsNullOrEmpty(wfId))
                    {
                        url += "&workflow=1&flow_id=" + wfId;
                    }
                }
                BIMHelper.ShowWebBrowser(title,
                    url, documentCompleted, formClosed);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage("Failed to open the data entry form: " + ex.Message);
            }
        }
        public static void OpenDataForm(string title, string dataid, string keyvalue, bool isview)
        {
            OpenDataForm(title, dataid, keyvalue, isview, null, null);
        }
        /// <summary>
        /// Edit-mode form keyed by keyval; isview is sent as 1 for a read-only view and 0 for
        /// editing. Workflow handling and error reporting match OpenAddForm.
        /// </summary>
        public static void OpenDataForm(string title, string dataid, string keyvalue, bool isview,
            EventHandler documentCompleted, EventHandler formClosed)
        {
            try
            {
                int iview = isview ? 1 : 0;
                string url = string.Format("{0}/bimsystem/dataform.aspx?dataid={1}&userid={2}&mode=edit&keyval={3}&isview={4}&token={5}&root_guid={6}&proj_id={7}&plugin_id={8}",
                    WebService.Url, dataid, WebService.s_UserID,
                    keyvalue, iview, WebService.s_Token, WebService.s_Orguid,
                    WebService.s_Proj_id, WebService.s_Plugin_id);

                DataSet ds = GetDataWorkflow(dataid);
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    string wfId = ds.Tables[0].Rows[0]["flow_id"].ToString();
                    if (!string.IsNullOrEmpty(wfId))
                    {
                        url += "&workflow=1&flow_id=" + wfId;
                    }
                }
                BIMHelper.ShowWebBrowser(title, url,
                    documentCompleted, formClosed);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage("Failed to open the data entry form: " + ex.Message);
            }
        }
        public static void OpenDataForm2(string title, string dataid, string row_guid, bool isview)
        {
            OpenDataForm2(title, dataid, row_guid, isview, null, null);
        }
        /// <summary>
        /// Same as OpenDataForm, but the record is named by row_guid through the keyguid parameter.
        /// </summary>
        public static void OpenDataForm2(string title, string dataid, string row_guid, bool isview,
            EventHandler documentCompleted, EventHandler formClosed)
        {
            try
            {
                int iview = isview ? 1 : 0;
                string url = string.Format("{0}/bimsystem/dataform.aspx?dataid={1}&userid={2}&mode=edit&keyguid={3}&isview={4}&token={5}&root_guid={6}&proj_id={7}&plugin_id={8}",
                    WebService.Url, dataid, WebService.s_UserID,
                    row_guid, iview, WebService.s_Token, WebService.s_Orguid,
                    WebService.s_Proj_id, WebService.s_Plugin_id);

                DataSet ds = GetDataWorkflow(dataid);
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    string wfId = ds.Tables[0].Rows[0]["flow_id"].ToString();
                    if (!string.IsNullOrEmpty(wfId))
                    {
                        url += "&workflow=1&flow_id=" + wfId;
                    }
                }
                BIMHelper.ShowWebBrowser(title, url,
                    documentCompleted, formClosed);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage("Failed to open the data entry form: " + ex.Message);
            }
        }
        /// <summary>
        /// Add-mode form without a foreign key and without callbacks. A non-empty queryString is
        /// appended after the workflow parameters as the value of querystring, exactly as given.
        /// </summary>
        public static void OpenAddForm(string title, string dataid,
            string queryString)
        {
            try
            {
                string url = string.Format("{0}/bimsystem/dataform.aspx?dataid={1}&userid={2}&mode=add&token={3}&root_guid={4}&proj_id={5}&plugin_id={6}",
                    WebService.Url, dataid, WebService.s_UserID, WebService.s_Token, WebService.s_Orguid,
                    WebService.s_Proj_id, WebService.s_Plugin_id);
                DataSet ds = GetDataWorkflow(dataid);
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    string wfId = ds.Tables[0].Rows[0]["flow_id"].ToString();
                    if (!string.IsNullOrEmpty(wfId))
                    {
                        url += "&workflow=1&flow_id=" + wfId;
                    }
                }
                if (!string.IsNullOrEmpty(queryString))
                {
                    url += "&querystring=" + queryString;
                }
                BIMHelper.ShowWebBrowser(title,
                    url, null, null);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage("Failed to open the data entry form: " + ex.Message);
            }
        }
        /// <summary>
        /// Resolves the data id from the workflow task node; a node without one gives false without
        /// a server call. Otherwise the result is true only when the reply converts to 1, and a
        /// null reply converts to 0 and so gives false.
        /// </summary>
        public static bool CheckUploadPermission(
            TreeNode wfTaskNode)
        {
            bool b;
            object o;
            string msg;
            string dataid = BIMHelper.GetWFFileDataID(wfTaskNode);
            if (string.IsNullOrEmpty(dataid)) return false;
            Dictionary<string, object> formData = new Dictionary<string, object>();
            formData["dataId"] = dataid;
            formData["workitemid"] = BIMHelper.GetWorkItemID(wfTaskNode);
            WebService.Call(DataServiceUrl, "CheckUploadPermission", formData, null, out b, out msg, out o);
            return Convert.ToInt32(o) == 1;
        }
        #endregion

        /// <summary>
        /// Returns the cached CAD module list, loading it on first use.
        /// </summary>
        public static DataSet GetCadModules()
        {
            return GetCadModules(false);
        }
        /// <summary>
        /// Finds the first row whose schemaType equals type in the cached module list. It never
        /// loads the list, so GetCadModules must have run first or null is returned.
        /// </summary>
        public static DataRow GetCadModule(string type)
        {
            if (s_CadModules == null) return null;
            // type is placed inside single quotes in the filter expression.
            DataRow[] drs = s_CadModules.Tables[0].Select("schemaType='" + type + "'");
            return drs.Length > 0 ? drs[0] : null;
        }
        public static DataSet GetCadModules(bool refresh)
        {
            // refresh drops the cached list so the request below runs again.
            if (refresh)
            {
                s_CadModules = null;
            }
            if (s_CadModules == null)
            {
                bool b;
                object o;
                string msg;
                Dictionary<string, object> formData = new Dictionary<string, object>();
                // The GetDataView1 action is called with no form values; a non-DataSet reply
                // leaves s_CadModules null, so the next call tries again.
                WebService.Call(DataServiceUrl, "GetDataView1",
                    formData, typeof(DataSet), out b, out msg, out o);
                s_CadModules = o as DataSet;
            }
            return s_CadModules;
        }
        /// <summary>
        /// 将网格中的数据列类型修改回数据模型中定义的类型
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="dm"></param>
        public static void ResetColumnDataType(DataSet ds, DataModel dm)
        {
            // Returns quietly for a null DataSet or model, or a DataSet with no tables; only the
            // first table is changed.
            if (ds == null || dm == null) return;
            if (ds.Tables.Count == 0) return;
            // For each model column that is an integer column but holds strings in the table, the
            // values are moved through a temporary int column, because a DataColumn's type cannot
            // be changed once the column holds data.
            foreach (DataColumnModel dcm in dm.Columns)
            {
                //如果数据模型指定为整数类型，而数据列类型为字符串，则需转换
                if (dcm.IsIntColumn() &&
                    ds.Tables[0].Columns.Contains(dcm.ColumnName) &&
                    ds.Tables[0].Columns[dcm.ColumnName].DataType == typeof(string))
                {
                    // The temporary column is named after the original plus "_tmp".
                    string fldtemp = dcm.ColumnName + "_tmp";
                    ds.Tables[0].Columns.Add(fldtemp, typeof(int));
                    foreach (DataRow temprow in ds.Tables[0].Rows)
                    {
                        try
                        {
                            // Assigning text to the int column converts it: "12" becomes 12, and
                            // text that fails conversion lands in the catch below.
                            temprow[fldtemp] = temprow[dcm.ColumnName];
                        }
                        catch
                        {
                            // Values that cannot become an int are stored as DBNull, so such data
                            // is dropped rather than stopping the conversion.
                            temprow[fldtemp] = DBNull.Value;
                        }
                    }
                    ds.Tables[0].Columns.Remove(dcm.ColumnName);
                    // The column is re-added under the same name but at the end of the column
                    // list, so its ordinal changes and other settings of the old column are not
                    // carried over.
                    ds.Tables[0].Columns.Add(dcm.ColumnName, typeof(int));
                    foreach (DataRow row in ds.Tables[0].Rows)
                    {
                        row[dcm.ColumnName] = row[fldtemp];
                    }
                    ds.Tables[0].Columns.Remove(fldtemp);
                }
            }
        }
        /// <summary>
        /// True only when the main model has a detail model for detial_dataid whose Properties
        /// equal exactly "attachmentlist"; an empty id on either side gives false. The main model
        /// comes from the model cache, so a repeated check costs no request.
        /// </summary>
        public static bool CheckIsAttachmentDetial(string main_dataid, string detial_dataid)
        {
            if (!string.IsNullOrEmpty(main_dataid) &&
                !string.IsNullOrEmpty(detial_dataid))
            {
                DataModel main_dm = DataService.GetDataModel(main_dataid);
                DataDetailModel ddm = main_dm.getDetailModel(detial_dataid);
                return ddm != null && ddm.Properties == "attachmentlist";
            }
            return false;
        }

        /// <summary>
        /// 弹出部门选择框
        /// </summary>
        /// <param name="formSize"></param>
        /// <param name="formTitle"></param>
        /// <param name="multiSelect"></param>
        /// <param name="checkedIds"></param>
        /// <returns></returns>
        public static DataRow[] ShowDeptsModal(Size formSize, string formTitle, bool multiSelect, string checkedIds)
        {
            // Loads every department row with no filter and shows them as a tree built from the
            // name, parent_id and row_guid columns.
            DataRow[] r = null;
            DataSet ds = DataService.OpenDataView(DataService.c_dept_dataid);
            using (SYNEVAN.FenraDex.Forms.FrmDicTreeView frm = new Forms.FrmDicTreeView(
                ds.Tables[0], "name", "parent_id", "row_guid", c_dept_dataid,
                multiSelect, checkedIds))
            {
                frm.Text = formTitle;
                // A given size is used only when it is wider than the dialog's own size.
                if (!formSize.IsEmpty && formSize.Width > frm.Size.Width)
                    frm.Size = formSize;
                // The checked rows are returned only when the dialog closes with OK; any other
                // close gives null.
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    r = frm.GetCheckedRows();
                }
            }
            return r;
        }

        /// <summary>
        /// 同时返回一级部门和人员
        /// </summary>
        /// <returns></returns>
        public static DataTable GetDeptsAndUsers()
        {
            // Calls the oftenContact action on the user API with an empty ParameterBuilder and
            // returns its table as is.
            ParameterBuilder pb = new ParameterBuilder();
            return WebService.CallDataTable(DataService.UserAPIServiceUrl,
                "oftenContact", pb);
        }
        /// <summary>
        /// 部门人员混合
        /// </summary>
        /// <param name="formSize"></param>
        /// <param name="formTitle"></param>
        /// <param name="multiSelect"></param>
        /// <param name="checkedIds"></param>
        /// <returns></returns>
        public static DataRow[] ShowDeptUsersModal(Size formSize, string formTitle,
            bool multiSelect, string checkedIds)
        {
            // Same dialog flow as ShowDeptsModal, but over the mixed department and user table
            // from GetDeptsAndUsers, shown by usershname and tagged with c_user_dataid.
            DataRow[] r = null;
            DataTable dt;
            dt = GetDeptsAndUsers();
            using (SYNEVAN.FenraDex.Forms.FrmDicTreeView frm = new Forms.FrmDicTreeView(
                dt, "usershname", "parent_id", "row_guid", c_user_dataid,
                multiSelect, checkedIds))
            {
                frm.Text = formTitle;
                if (!formSize.IsEmpty && formSize.Width > frm.Size.Width)
                    frm.Size = formSize;
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    r = frm.GetCheckedRows();
                }
            }
            return r;
        }
        /// <summary>
        /// 获取明细数据指定关联字段
        /// </summary>
        /// <param name="pdataid"></param>
        /// <param name="dataid"></param>
        /// <param name="pRow"></param>
        /// <param name="fkField"></param>
        /// <param name="pKeyValue"></param>
        public static void GetDetialFKInfo(string pdataid, string dataid,
            DataRow pRow, out string fkField, out object pKeyValue)
        {
            // Both outputs start null and stay null when the parent model or its detail model for
            // dataid cannot be found; the parent model comes from the model cache.
            fkField = null;
            pKeyValue = null;
            DataModel dm = DataService.GetDataModel(pdataid);
            if (dm == null) return;
            DataDetailModel ddm = dm.getDetailModel(dataid);
            if (ddm == null) return;
            //明细关联字段
            fkField = ddm.DetailColumns;
            // The key value is taken from the parent row's master column when the row's table has
            // it; otherwise it is null while fkField is still set.
            pKeyValue = pRow.Table.Columns.Contains(ddm.MasterColumns) ?
                pRow[ddm.MasterColumns] : null;
        }
    }
}
