/*
 * Wraps calls to the remote file and data web services. Each method packs named values into a
 * ParameterBuilder and passes them to WebService.CallInt, CallBool or CallDataSet against the
 * FileService or DataService URL, then either returns the DataSet as is or reads columns from the
 * first row of its first table. The catalog methods insert, rename, delete and read tree nodes.
 * The file methods read file records and can copy fresh values into a row the caller already
 * holds. The workflow methods fill their out parameters only for columns the reply contains, and
 * fall back to DataService.GetWorkFlowID when a workflow ID is missing; the parameterless
 * print-flow lookup keeps its result in static fields so later calls skip the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

using System.Windows.Forms;
using System.Security.Cryptography;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;


namespace SYNEVAN.FenraDex
{
    internal static partial class DataUtility
    {
        /// <summary>
        /// Plain static get/set over s_DataSourceGuid with no checks, so one value is shared by the
        /// whole process; it reads null until something assigns it.
        /// </summary>
        internal static string DataSourceGuid
        {
            get { return s_DataSourceGuid; }
            set { s_DataSourceGuid = value; }
        }
        private static string s_DataSourceGuid = null;

        /// <summary>
        /// These three fields cache the result of the parameterless GetToPrintSetFlow; once
        /// s_DataID holds a non-empty string, that method returns the cached trio without calling
        /// the service.
        /// </summary>
        private static string s_DataID;
        private static string s_FlowID;
        private static string s_FlowNmae;
        private static string s_CachedValue1;
        private static string s_CachedValue2;
        private static string s_CachedValue3;
        private static string s_CachedValue4;
        private static string s_CachedValue5;
        private static string s_CachedValue6;
        private static string s_CachedValue7;
        private static string s_CachedValue8;
        private static string s_CachedValue9;
        private static string s_CachedValue10;
        private static string s_CachedValue11;
        private static string s_CachedValue12;
        private static string s_CachedValue13;
        private static string s_CachedValue14;
        private static string s_CachedValue15;
        private static string s_CachedValue16;
        private static string s_CachedValue17;
        private static string tb;
        private static object s_CacheLock1 = new object();
        private static Dictionary<string, string> s_StringMap1 = new Dictionary<string, string>();
        internal static DataSet s_BlockPrintSettings;
        private static Dictionary<string, string> s_StringMap2 = new Dictionary<string, string>();
        private static Dictionary<string, DataRow> s_RowMap = new Dictionary<string, DataRow>();
        /// <summary>
        /// Draw-type codes are the integers 0 through 6, each used once; stored or compared codes
        /// map to a state only through these exact numbers, so renumbering one changes what
        /// existing values mean.
        /// </summary>
        internal const int c_drawType_New = 0;
        internal const int c_drawType_Modified = 1;
        internal const int c_drawType_Deleted = 2;
        internal const int c_drawType_Upgraded = 3;
        internal const int c_drawType_Built = 4;
        internal const int c_drawType_Match = 5;
        internal const int c_drawType_Modified2 = 6;
        private static object s_CacheLock2 = new object();
        private static Dictionary<string, string> s_StringMap3 = new Dictionary<string, string>();
        internal static int s_CurrUserIsChecker = -1;

        #region 列名
        /// <summary>
        /// Name constants for DataRow and DataTable lookups; indexing a DataRow by a name its table
        /// lacks throws ArgumentException, so each string must match the column name exactly, case
        /// included.
        /// </summary>
        internal const string FW_ColumnName_ID = "FileID";
        internal const string FW_ColumnName_MAINFILEID = "MainFileID";
        internal const string FW_StateImageKey_CheckOutByMe = "CheckOutByMe";
        internal const string ColumnName_FileState = "File_State";
        internal const string ColumnName_FileChecker = "File_Checker";
        internal const string ColumnName_FileLocalVersion = "LocalVersion";
        internal const string FieldName_ID = "ID";
        internal const string FieldName_IsDeleted = "IsDeleted";
        internal const string FieldName_RealName = "RealName";
        internal const string FieldName_FileType = "FileType";
        internal const string FieldName_FatherID = "FatherID";
        internal const string s_WFPreID = "PreID";
        internal const string s_WFNextID = "NextID";
        internal const string col_task_id = "task_id";
        internal const string col_workflow_id = "workflow_id";
        internal const string col_file_ext = "file_ext";
        /// <summary>
        /// 图块属性表的列名
        /// </summary>
        internal const string PropertyText = "PropertyText";
        internal const string PropertyFieldName = "PropertyFieldName";
        internal const string PropertyFontSize = "PropertyFontSize";
        internal const string PropertyTextStyle = "PropertyTextStyle";
        internal const string PropertyFangkuai = "PropertyFangkuai";
        internal const string PropertySignName_Col = "PropertySignName";
        internal const string PropertyGarrayValue = "PropertyGarrayValue";
        internal const string PropertyGarrayBlock = "PropertyGarrayBlock";
        internal const string Define30 = "Define30";
        internal const string Define40 = "Define40";
        internal const string Define50 = "Define50";
        // The first position's text is the property's value, the column that the insert window edits (PropertyName.PropertyValue).
        internal const string ValueField30 = "PropertyValue";
        internal const string ValueField40 = "ValueField40";
        internal const string ValueField50 = "ValueField50";
        internal const string Proerty30Width = "Proerty30Width";
        internal const string Proerty40Width = "Proerty40Width";
        #endregion

        /// <summary>
        /// 本地缓存的项目名称
        /// </summary>
        internal static string PrjGuid2Name(string prjGuid)
        {
            // Reads the name from local settings under the "PrjName" section keyed by the project
            // GUID; no service is called, so a project whose name was never stored locally gets
            // whatever GetSetting returns for a missing key.
            return BIMSetting.GetSetting("PrjName", prjGuid);
        }

        /// <summary>
        /// 是否DWG文件名
        /// </summary>
        internal static bool IsDwgFileName(string fileName)
        {
            // The null/empty check runs first so EndsWith is never called on null; the ordinal
            // ignore-case test accepts "PLAN.DWG" and "a.Dwg" but rejects "plan.dwg.bak".
            return !string.IsNullOrEmpty(fileName) && fileName.EndsWith(".dwg", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 工作项的校审提资记录中的文件ID
        /// </summary>
        internal static List<int> GetECheckSubmitDocumentids(string workitemid)
        {
            // Returns an empty list when the service gives null, no tables, or a first table
            // without a CheckFileID column. Convert.ToInt32 turns a null workitemid into 0 and
            // throws FormatException on non-numeric text; a DBNull CheckFileID cell throws
            // InvalidCastException inside the loop.
            List<int> ids = new List<int>();
            // The using block disposes the returned DataSet once the IDs are copied, so only the
            // plain int list leaves this method.
            using (DataSet ds = CheckService.GetECheckSubmits(-1, Convert.ToInt32(workitemid), -1, -1))
            {
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Columns.Contains("CheckFileID"))
                {
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        ids.Add(Convert.ToInt32(dr["CheckFileID"]));
                    }
                }
            }
            return ids;
        }

        #region 插入节点数据
        /// <summary>
        /// 插入节点数据（无备注的情况，方法保留）
        /// </summary>
        /// <param name="owner">当前节点属主人ID</param>
        /// <param name="prjGuid">当前节点所属项目GUID</param>
        /// <param name="pCatalogID">节点所属父节点ID</param>
        /// <param name="catalogType">节点类型</param>
        /// <param name="nodeType">树节点类型</param>
        /// <param name="catalogName">节点名称</param>
        /// <param name="rowGuid">节点GUID</param>
        /// <param name="isVirtual">是否虚拟节点</param>
        /// <param name="isLocal">是否本地节点</param>
        /// <param name="catalogID">返回的节点ID</param>
        /// <param name="strMessage">返回错误消息</param>
        /// <returns></returns>
        internal static bool InsertCatalogData(string owner, string prjGuid, int pCatalogID, int catalogType, string nodeType, string catalogName, string rowGuid, bool isVirtual, int isLocal, out int catalogID, ref string strMessage)
        {
            // Forwards with isHidden false, which is then sent as 0.
            return InsertCatalogData(owner, prjGuid, pCatalogID, catalogType, nodeType, catalogName, rowGuid, isVirtual, false, isLocal, out catalogID, ref strMessage);

        }

        internal static bool InsertCatalogData(string owner, string prjGuid, int pCatalogID, int catalogType, string nodeType, string catalogName, string rowGuid, bool isVirtual, bool isHidden, int isLocal, out int catalogID, ref string strMessage)
        {
            // Forwards with a null keyValue, which the full overload sends as null.
            return InsertCatalogData(owner, prjGuid, pCatalogID, catalogType, nodeType, catalogName, rowGuid, isVirtual, isHidden, null, isLocal, out catalogID, ref strMessage);
        }

        /// <summary>
        /// 插入节点数据
        /// </summary>
        /// <param name="owner">当前节点属主人ID</param>
        /// <param name="prjGuid">当前节点所属项目GUID</param>
        /// <param name="pCatalogID">节点所属父节点ID</param>
        /// <param name="catalogType">节点类型</param>
        /// <param name="nodeType">树节点类型</param>
        /// <param name="catalogName">节点名称</param>
        /// <param name="rowGuid">节点GUID</param>
        /// <param name="isVirtual">是否虚拟节点</param>
        /// <param name="keyValue">备注属性值</param>
        /// <param name="isLocal">是否本地节点</param>
        /// <param name="catalogID">返回的节点ID</param>
        /// <param name="strMessage">返回错误消息</param>
        /// <returns></returns>
        internal static bool InsertCatalogData(string owner, string prjGuid, int pCatalogID, int catalogType, string nodeType, string catalogName, string rowGuid, bool isVirtual, bool isHidden, string keyValue, int isLocal, out int catalogID, ref string strMessage)
        {
            // An empty or null rowGuid is replaced by a fresh GUID, so every insert sends one;
            // rowGuid is passed by value, so the caller does not see the generated GUID.
            if (string.IsNullOrEmpty(rowGuid))
            {
                rowGuid = Guid.NewGuid().ToString();
            }
            // userID is the signed-in session user and is sent next to owner, so the requester and
            // the node owner travel as separate values.
            string userID = WebService.s_UserID;
            ParameterBuilder paraBuilder = new ParameterBuilder();
            paraBuilder.AddParameter("pCatalogID", pCatalogID);
            paraBuilder.AddParameter("prjGuid", prjGuid);
            paraBuilder.AddParameter("catalogName", catalogName);
            paraBuilder.AddParameter("catalogType", catalogType);
            paraBuilder.AddParameter("userID", userID);
            paraBuilder.AddParameter("owner", owner);
            paraBuilder.AddParameter("rowGuid", rowGuid);
            // Empty strings are sent as null, so the service sees no difference between "" and
            // null for nodeType and keyValue.
            paraBuilder.AddParameter("nodeType", string.IsNullOrEmpty(nodeType) ? null : nodeType);
            paraBuilder.AddParameter("keyValue", string.IsNullOrEmpty(keyValue) ? null : keyValue);
            // Booleans are sent as integers, true as 1 and false as 0.
            paraBuilder.AddParameter("isVirtual", isVirtual ? 1 : 0);
            paraBuilder.AddParameter("isHidden", isHidden ? 1 : 0);
            // Math.Max lifts anything below 1 up to 1: isLocal 0 or -5 is sent as 1, while 2 is
            // sent as 2.
            paraBuilder.AddParameter("isLocal", Math.Max(isLocal, 1));
            // The service's integer reply becomes catalogID as is; success means a positive ID, so
            // a reply of 0 or below returns false and leaves that value in catalogID. strMessage
            // is not assigned here, so callers keep whatever text they passed in.
            catalogID = WebService.CallInt(FileService.FileServiceUrl, "InsertCatalogData", paraBuilder);
            return catalogID > 0;
        }
        #endregion

        #region 删除节点数据
        /// <summary>
        /// 删除节点数据
        /// </summary>
        /// <param name="catalogID">待删除的节点ID</param>
        /// <param name="strMessage">返回错误消息</param>
        /// <returns></returns>
        internal static bool DeleteCatalog(int catalogID, ref string strMessage)
        {
            // Sends only the catalog ID and returns the service's boolean reply directly; no local
            // tree or cache is touched.
            ParameterBuilder paraBuilder = new ParameterBuilder();
            paraBuilder.AddParameter("catalogID", catalogID);
            return WebService.CallBool(FileService.FileServiceUrl, "DeleteCatalog", paraBuilder);
        }
        #endregion

        #region 更新目录数据
        internal static bool UpdateCatalog(int catalogID, string catalogName, ref string strMessage)
        {
            // Sends the new name together with the catalog ID, and the service's boolean reply is
            // the result.
            ParameterBuilder paraBuilder = new ParameterBuilder();
            paraBuilder.AddParameter("catalogName", catalogName);
            paraBuilder.AddParameter("catalogID", catalogID);
            return WebService.CallBool(FileService.FileServiceUrl, "UpdateCatalog", paraBuilder);
        }
        #endregion

        #region 获取节点数据
        /// <summary>
        /// 获取节点数据
        /// </summary>
        /// <param name="prjGuid">节点所属的项目GUID</param>
        /// <param name="fullPathPrefix">节点路径前缀</param>
        /// <returns>返回含此节点数据的DataSet</returns>
        internal static DataSet GetCatalogData(string prjGuid, string fullPathPrefix)
        {
            // Returns the service DataSet without disposing it, so the caller owns it; a null
            // reply passes through unchanged.
            ParameterBuilder paraBuilder = new ParameterBuilder();
            paraBuilder.AddParameter("prjGuid", prjGuid); 
            paraBuilder.AddParameter("fullPathPrefix", fullPathPrefix);
            return WebService.CallDataSet(FileService.FileServiceUrl, "GetCatalogData", paraBuilder);
        }

        /// <summary>
        /// 获取节点数据
        /// </summary>
        /// <param name="catalogID">获取节点数据的ID</param>
        /// <param name="strMessage">返回错误消息</param>
        /// <returns>返回含此节点数据的DataSet</returns>
        internal static DataSet GetCatalogData(int catalogID, ref string strMessage)
        {
            // The lookup by ID goes to the service method GetCatalogData2, not GetCatalogData;
            // strMessage is left as passed in.
            ParameterBuilder paraBuilder = new ParameterBuilder();
            paraBuilder.AddParameter("catalogID", catalogID); 
            return WebService.CallDataSet(FileService.FileServiceUrl, "GetCatalogData2", paraBuilder);
        }
        #endregion

        #region 获取dwg数据
        /// <summary>
        /// 获取dwg时间
        /// </summary>
        /// <param name="fileID">dwg文件ID</param>
        /// <returns>返回更新时间</returns>
        internal static DateTime GetFileUpdateTime(int fileID)
        {
            // A null DataSet or an empty first table gives DateTime.MinValue, so callers can test
            // for "no record" by comparing against MinValue.
            ParameterBuilder paraBuilder = new ParameterBuilder();
            paraBuilder.AddParameter("fileID", fileID); 
            using (DataSet dataSet = WebService.CallDataSet(FileService.FileServiceUrl, "GetFileUpdateTime", paraBuilder))
            {
                if (dataSet == null) return DateTime.MinValue;
                if (dataSet.Tables[0].Rows.Count == 0) return DateTime.MinValue;

                DataRow dataRow = dataSet.Tables[0].Rows[0];

                // The cell is turned into text and then parsed with the current culture; a DBNull
                // cell becomes "" and makes Convert.ToDateTime throw FormatException.
                return Convert.ToDateTime(dataRow["UpdateTime"].ToString());
            }
        }

        /// <summary>
        /// 获取节点数据
        /// </summary>
        /// <param name="fileID">dwg文件ID</param>
        /// <returns>返回含此节点数据的DataSet</returns>
        internal static DataSet GetFileData(int fileID)
        {
            // Each of the GetFileData variants below maps to the service method of the same name
            // and returns its DataSet undisposed.
            ParameterBuilder paraBuilder = new ParameterBuilder();
            paraBuilder.AddParameter("fileID", fileID);
            return WebService.CallDataSet(FileService.FileServiceUrl, "GetFileData", paraBuilder);
        }

        /// <summary>
        /// 获取节点数据
        /// </summary>
        /// <param name="catalogID">获取节点数据的ID</param>
        /// <returns>返回含此节点数据的DataSet</returns>
        internal static DataSet GetFileData2(int catalogID)
        {
            // This overload queries by catalog ID on the FileService; the six-argument
            // GetFileData2 further down targets the DataService instead.
            ParameterBuilder paraBuilder = new ParameterBuilder();
            paraBuilder.AddParameter("catalogID", catalogID);
            return WebService.CallDataSet(FileService.FileServiceUrl, "GetFileData2", paraBuilder);
        }


        /// <summary>
        /// 获取节点数据
        /// </summary>
        /// <param name="fileID">dwg文件ID</param>
        /// <returns>返回含此节点数据的DataSet</returns>
        internal static DataSet GetFileData3(int fileID)
        {
            // ReflashFileDataRow uses this variant to pull the current record for one file.
            ParameterBuilder paraBuilder = new ParameterBuilder();
            paraBuilder.AddParameter("fileID", fileID);
            return WebService.CallDataSet(FileService.FileServiceUrl, "GetFileData3", paraBuilder);
        }

        internal static DataSet GetFileData4(int fileID)
        {
            ParameterBuilder paraBuilder = new ParameterBuilder();
            paraBuilder.AddParameter("fileID", fileID);
            return WebService.CallDataSet(FileService.FileServiceUrl, "GetFileData4", paraBuilder);
        }

        internal static DataSet GetFileData5(string prjguid, string fullpath, bool includeDisabled)
        {
            // includeDisabled goes in a separate dictionary given to CallDataSet beside the
            // ParameterBuilder, encoded as 1 or 0.
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["includeDisabled"] = includeDisabled ? 1 : 0;

            ParameterBuilder paraBuilder = new ParameterBuilder();
            // The path is converted by BIMHelper.GetFtpPath before sending, so callers pass the
            // path in their own form, not the service's.
            paraBuilder.AddParameter("fullpath", BIMHelper.GetFtpPath(fullpath));
            paraBuilder.AddParameter("prjguid", prjguid);

            return WebService.CallDataSet(FileService.FileServiceUrl, "GetFileData5", parameters, paraBuilder);
        }

        internal static DataSet GetFileData6(string prjguid, string fullPathPrefix)
        {
            // Queries files by project GUID and a full-path prefix, and returns the DataSet to the
            // caller undisposed.
            ParameterBuilder paraBuilder = new ParameterBuilder();
            paraBuilder.AddParameter("prjguid", prjguid);
            paraBuilder.AddParameter("fullPathPrefix", fullPathPrefix);
            return WebService.CallDataSet(FileService.FileServiceUrl, "GetFileData6", paraBuilder);
        }

        /// <summary>
        /// 更新最新版dwg数据
        /// </summary>
        /// <param name="fileID">dwg文件ID</param>
        /// <param name="fileDataRow">待更新的数据行</param>
        /// <param name="fileExist">返回文件是否存在</param>
        /// <param name="errorMessage">返回错误信息</param>
        /// <returns>是否获取到数据</returns>
        internal static bool ReflashFileDataRow(int fileID, DataRow fileDataRow, out bool fileExist, ref string errorMessage)
        {
            // fileExist starts true, so if the service returns null the method reports false (no
            // data) while fileExist stays true.
            fileExist = true;
            using (DataSet dataSet = DataUtility.GetFileData3(fileID))
            {
                if (dataSet == null) return false;
                // An empty first table means the service answered but the file is gone; the method
                // still returns true with fileExist false, and the target row is left untouched.
                fileExist = dataSet.Tables[0].Rows.Count > 0;
                if (fileExist)
                {
                    DataRow dataRow = dataSet.Tables[0].Rows[0];
                    // Only columns present in both tables are copied, and the target keeps its
                    // other columns. For example, a server row with ID, Name and UpdateTime copied
                    // into a row with ID, Name and State overwrites ID and Name and leaves State
                    // unchanged.
                    foreach (DataColumn dataColumn in dataRow.Table.Columns)
                    {
                        if (fileDataRow.Table.Columns.Contains(dataColumn.ColumnName))
                        {
                            fileDataRow[dataColumn.ColumnName] = dataRow[dataColumn.ColumnName];
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 获取dag数据
        /// </summary>
        /// <param name="prjGuid">节点所属的项目GUID</param>
        /// <param name="userID">用户ID</param>
        /// <param name="catalogID">目录ID</param>
        /// <param name="pageID">工序</param>
        /// <param name="bizGuid">外部业务标识</param>
        /// <param name="errorMessage">返回错误信息</param>
        /// <returns>返回含此节点数据的DataSet</returns>
        internal static DataSet GetFileData2(string prjGuid, string userID, int catalogID, string pageID, string bizGuid, ref string errorMessage)
        {
            // Sends prjGuid, catalogID, userID and bizGuid to the DataService, not the
            // FileService.
            ParameterBuilder paraBuilder = new ParameterBuilder();
            paraBuilder.AddParameter("prjGuid", prjGuid);
            paraBuilder.AddParameter("catalogID", catalogID);
            paraBuilder.AddParameter("userID", userID);
            paraBuilder.AddParameter("bizGuid", bizGuid);
            return WebService.CallDataSet(DataService.DataServiceUrl, "GetFileData2", paraBuilder);
        }

        /// <summary>
        /// 获取dwg扩展属性数据
        /// </summary>
        /// <param name="fileID">dwg文件ID</param>
        /// <param name="errorMessage">返回错误信息</param>
        /// <returns>返回含此节点数据的DataSet</returns>
        internal static DataSet GetFileAttributes(int fileID, ref string errorMessage)
        {
            // Returns the file's extended attributes as the service's DataSet; errorMessage is
            // left as passed in.
            ParameterBuilder paraBuilder = new ParameterBuilder();
            paraBuilder.AddParameter("fileID", fileID);
            return WebService.CallDataSet(FileService.FileServiceUrl, "GetFileAttributes", paraBuilder);
        }

        #endregion

        #region 获取dwg所有的子目录信息
        /// <summary>
        /// 获取dag下所有的子文件，和子目录
        /// </summary>
        /// <param name="catalogID">目录ID</param>
        /// <param name="errorMessage">返回错误信息值</param>
        /// <returns>返回含此节点数据的DataSet</returns>
        internal static DataSet GetDwgAllSubCatalogAndFile(int catalogID, ref string errorMessage)
        {
            // Goes to the DataService; the returned DataSet is the caller's to dispose.
            ParameterBuilder paraBuilder = new ParameterBuilder();
            paraBuilder.AddParameter("catalogID", catalogID);
            return WebService.CallDataSet(DataService.DataServiceUrl, "GetDwgAllSubCatalogAndFile", paraBuilder);
        }

        #endregion
 
        #region 获取转换流程信息
        /// <summary>
        /// 获取转换流程信息
        /// </summary>
        /// <param name="navGuid">节点GUID</param>
        /// <param name="isCreateFlow">is_create_workflow的值</param>
        /// <param name="canEditCreateFlowOption">can_edit_createflow_option</param>
        /// <param name="dataid">workflowid</param>
        /// <param name="workflowid">workflowid</param>
        /// <param name="createFlowChecked">该值是否选中</param>
        /// <param name="sopChecked">该值是否选中</param>
        /// <param name="errorMessage">错误信息</param>
        internal static void GetToArcSetFlow(string navGuid, out string isCreateFlow, out string canEditCreateFlowOption, out string dataid, out string workflowid, out string createFlowChecked, out string sopChecked, out string myNodeType, out string ez_moduleid, out string ez_formid, out string biztype, ref string errorMessage)
        {
            // Every out value starts as null, so any column missing from the reply, or a reply
            // with no rows at all, leaves its output null.
            isCreateFlow = null;
            canEditCreateFlowOption = null;
            dataid = null;
            workflowid = null;
            createFlowChecked = null;
            sopChecked = null;
            myNodeType = null;
            ez_moduleid = null;
            ez_formid = null;
            biztype = null;

            DataSet dataSet = null;
            ParameterBuilder paraBuilder = new ParameterBuilder();
            paraBuilder.AddParameter("navGuid", navGuid);
            paraBuilder.AddParameter("userID", WebService.s_UserID);
            // First tries GetToArcSetFlow with navGuid and userID; any exception is logged and the
            // call is retried once against GetToArcSetFlow2.
            try
            {
                dataSet = WebService.CallDataSet(DataService.DataServiceUrl, "GetToArcSetFlow", paraBuilder);
            }
            //兼容不同的数据库以及旧的接口
            catch (Exception ex)
            {
                Log.Write(ex);
                // When the configured s_DataSource differs from the one fixed value checked here,
                // the parameters are cleared and the fallback is called with none; otherwise it
                // gets the same navGuid and userID. An exception from the fallback is not caught
                // and reaches the caller.
                string strTemp = BIMConfig.GetBIMValue("s_DataSource");//根据这个配置来判断
                if (strTemp != "http://bim.example/BIM.WebService/DataService.asmx")//如果不是该数据源，则处理兼容性问题
                {
                    paraBuilder.Parameters.Clear();
                }
                //旧接口不需要此参数，兼容处理不受影响
                dataSet = WebService.CallDataSet(DataService.DataServiceUrl, "GetToArcSetFlow2", paraBuilder);
            }

            // Only the first row of the first table is read; any further rows are ignored.
            if (dataSet != null && dataSet.Tables.Count > 0 && dataSet.Tables[0].Rows.Count > 0)
            {
                DataRow dataRow = dataSet.Tables[0].Rows[0];
                if (dataRow.Table.Columns.Contains("is_create_cloud_workflow"))
                {
                    // Cells are read with ToString, so a column that exists but holds DBNull
                    // yields "" rather than null.
                    isCreateFlow = dataRow["is_create_cloud_workflow"].ToString();
                }
                if (dataRow.Table.Columns.Contains("can_edit_createflow_option"))
                {
                    canEditCreateFlowOption = dataRow["can_edit_createflow_option"].ToString();
                }
                if (dataRow.Table.Columns.Contains("workflowguid"))
                {
                    dataid = dataRow["workflowguid"].ToString();
                }
                if (dataRow.Table.Columns.Contains("workflowid"))
                {
                    workflowid = dataRow["workflowid"].ToString();
                }
                if (dataRow.Table.Columns.Contains("createflow_checked"))
                {
                    createFlowChecked = dataRow["createflow_checked"].ToString();
                }
                if (dataRow.Table.Columns.Contains("sop_checked"))
                {
                    sopChecked = dataRow["sop_checked"].ToString();
                }
                if (dataRow.Table.Columns.Contains("my_node_type"))
                {
                    myNodeType = dataRow["my_node_type"].ToString();
                }
                if (dataRow.Table.Columns.Contains("EZ_MODULEID"))
                {   //返回模块ID及表单ID
                    ez_moduleid = dataRow["EZ_MODULEID"].ToString();
                }
                if (dataRow.Table.Columns.Contains("EZ_FORMID"))
                {   //返回模块ID及表单ID
                    ez_formid = dataRow["EZ_FORMID"].ToString();
                }
                if (dataRow.Table.Columns.Contains("BIZTYPE"))
                {
                    biztype = dataRow["BIZTYPE"].ToString();
                }
                // A missing workflow ID is resolved from the workflow GUID unless that GUID
                // contains "error". For example, dataid "a1" with workflowid "" calls
                // GetWorkFlowID("a1"), but dataid "error: timeout" skips the lookup.
                if (string.IsNullOrEmpty(workflowid) && !string.IsNullOrEmpty(dataid) && !dataid.Contains("error"))
                {
                    try
                    {
                        workflowid = DataService.GetWorkFlowID(dataid);
                    }
                    catch (Exception ex)
                    {
                        // On failure the exception is logged, errorMessage gets text naming the
                        // GUID, and workflowid keeps its earlier value (null or "").
                        Log.Write(ex);
                        errorMessage = "负责人为空，且未找到此节点的流程ID：" + dataid + "，请查看网络及配置";
                    }
                }
            }
        }
        #endregion

        #region 获取打印流程信息     
        /// <summary>
        /// 返回流程号和流程名
        /// </summary>
        /// <param name="dataid">返回流程号</param>
        /// <param name="flowid">返回流程ID值</param>
        /// <param name="flowname">返回流程名</param>
        internal static void GetToPrintSetFlow(out string dataid, out string flowid, out string flowname)
        {
            // Serves from the static cache first; any non-empty cached s_DataID ends the method
            // here, with flowid and flowname as cached.
            dataid = s_DataID;
            flowid = s_FlowID;
            flowname = s_FlowNmae;
            if (!string.IsNullOrEmpty(dataid)) return;

            // No parameters are sent, so the reply depends only on the service and the session.
            ParameterBuilder paraBuilder = new ParameterBuilder();

            using (DataSet dataSet = WebService.CallDataSet(DataService.DataServiceUrl, "GetToPrintSetFlow", paraBuilder))
            {
                if (dataSet != null && dataSet.Tables.Count > 0 && dataSet.Tables[0].Rows.Count > 0)
                {
                    DataRow dataRow = dataSet.Tables[0].Rows[0];
                    if (dataRow.Table.Columns.Contains("workflowguid"))
                    {
                        // The chained assignment fills the output and the cache together; if the
                        // column is present but empty, s_DataID becomes "" and the next call
                        // queries the service again.
                        dataid = s_DataID = dataRow["workflowguid"].ToString();
                    }
                    if (dataRow.Table.Columns.Contains("workflowid"))
                    {
                        flowid = s_FlowID = dataRow["workflowid"].ToString();
                    }
                    //如果流程号为空，且可以连接到服务器，则需要自动创建，若不能连接只好显示客户端ID
                    if (string.IsNullOrEmpty(flowid) && !string.IsNullOrEmpty(dataid) && !dataid.Contains("error"))
                    {
                        // This GetWorkFlowID overload writes the flow name straight into
                        // s_FlowNmae; it is not wrapped in try, so its exceptions reach the
                        // caller. When this branch is skipped, flowname keeps the cached value,
                        // null on first use.
                        flowid = s_FlowID = DataService.GetWorkFlowID(dataid, out s_FlowNmae);
                        flowname = s_FlowNmae;
                    }
                }
            }
        }
        #endregion

        #region 获取打印流程信息
        /// <summary>
        /// 获取打印流程信息
        /// </summary>
        /// <param name="navGuid">节点GUID</param>
        /// <param name="isCreateFlow">is_create_workflow的值</param>
        /// <param name="canEditCreateFlowOption">can_edit_createflow_option</param>
        /// <param name="isCreatePlt">is_create_plt</param>
        /// <param name="canEditCreatePlt">can_edit_createplt</param>
        /// <param name="isCreateview">is_createview</param>
        /// <param name="canEditCreateview">can_edit_createview</param>
        /// <param name="createPltChecked">该状态是否选中</param>
        /// <param name="createViewChecked">该状态是否选中</param>
        /// <param name="dataid"></param>
        /// <param name="workflowid"></param>
        /// <param name="printOpts"></param>
        /// <param name="printtype">printtype为1，则表示处理为列车模型</param>
        /// <param name="createFlowChecked">该值是否选中</param>
        /// <param name="sopChecked">该值是否选中</param>
        /// <param name="errorMessage">错误信息</param>
        internal static void GetToPrintSetFlow(string navGuid, out string isCreateFlow, out string canEditCreateFlowOption, out string isCreatePlt, out string canEditCreatePlt, out string isCreateview, out string canEditCreateview, out string createPltChecked, out string createViewChecked, out string dataid, out string workflowid, out string printOpts, out string printtype, out string createFlowChecked, out string sopChecked, out string myNodeType, out string ez_moduleid, out string ez_formid, out string biztype, ref string errorMessage)
        {
            // Each out value starts as null except printOpts, which defaults to all three options
            // so a reply without that column still enables them.
            isCreateFlow = null;
            canEditCreateFlowOption = null;
            isCreatePlt = null;
            canEditCreatePlt = null;
            isCreateview = null;
            canEditCreateview = null;
            createPltChecked = null;
            createViewChecked = null;
            dataid = null;
            workflowid = null;
            printtype = null;
            //默认都选上
            printOpts = "APP,PDF,PRINTERQUEUE";
            createFlowChecked = null;
            sopChecked = null;
            myNodeType = null;
            ez_moduleid = null;
            ez_formid = null;
            biztype = null;

            ParameterBuilder paraBuilder = new ParameterBuilder();
            // navGuid and userID are added only when s_DataSource equals the one fixed value;
            // otherwise GetToPrintSetFlow2 is called with no parameters, matching the fallback in
            // GetToArcSetFlow.
            string s_DataSource = BIMConfig.GetBIMValue("s_DataSource");
            if (s_DataSource == "http://bim.example/BIM.WebService/DataService.asmx")
            {
                paraBuilder.AddParameter("navGuid", navGuid);
                paraBuilder.AddParameter("userID", WebService.s_UserID);
            }
            using (DataSet dataSet = WebService.CallDataSet(DataService.DataServiceUrl, "GetToPrintSetFlow2", paraBuilder))
            {
                // With no rows every output stays null and printOpts keeps its default;
                // isCreatePlt gets its "0" default only when a row exists.
                if (dataSet != null && dataSet.Tables.Count > 0 && dataSet.Tables[0].Rows.Count > 0)
                {
                    DataRow dataRow = dataSet.Tables[0].Rows[0];
                    if (dataRow.Table.Columns.Contains("is_create_cloud_workflow"))
                    {
                        isCreateFlow = dataRow["is_create_cloud_workflow"].ToString();
                    }
                    if (dataRow.Table.Columns.Contains("can_edit_createflow_option"))
                    {
                        canEditCreateFlowOption = dataRow["can_edit_createflow_option"].ToString();
                    }
                    if (dataRow.Table.Columns.Contains("is_create_plt"))
                    {
                        isCreatePlt = dataRow["is_create_plt"].ToString();
                    }
                    else
                    {
                        // Inside a returned row, a missing is_create_plt column is reported as "0"
                        // rather than null; no other flag here gets that default.
                        isCreatePlt = "0";
                    }
                    if (dataRow.Table.Columns.Contains("can_edit_createplt"))
                    {
                        canEditCreatePlt = dataRow["can_edit_createplt"].ToString();
                    }
                    if (dataRow.Table.Columns.Contains("is_createview"))
                    {
                        isCreateview = dataRow["is_createview"].ToString();
                    }
                    if (dataRow.Table.Columns.Contains("can_edit_createview"))
                    {
                        canEditCreateview = dataRow["can_edit_createview"].ToString();
                    }
                    if (dataRow.Table.Columns.Contains("workflowguid"))
                    {
                        dataid = dataRow["workflowguid"].ToString();
                    }
                    if (dataRow.Table.Columns.Contains("workflowid"))
                    {
                        workflowid = dataRow["workflowid"].ToString();
                    }
                    if (dataRow.Table.Columns.Contains("printopts"))
                    {
                        // The server value replaces the default in full; an empty cell yields "",
                        // which enables no option.
                        printOpts = dataRow["printopts"].ToString();
                    }
                    if (dataRow.Table.Columns.Contains("createplt_checked"))
                    {
                        createPltChecked = dataRow["createplt_checked"].ToString();
                    }
                    if (dataRow.Table.Columns.Contains("createview_checked"))
                    {
                        createViewChecked = dataRow["createview_checked"].ToString();
                    }
                    if (dataRow.Table.Columns.Contains("printtype"))
                    {
                        printtype = dataRow["printtype"].ToString();
                    }
                    if (dataRow.Table.Columns.Contains("createflow_checked"))
                    {
                        createFlowChecked = dataRow["createflow_checked"].ToString();
                    }
                    if (dataRow.Table.Columns.Contains("sop_checked"))
                    {
                        sopChecked = dataRow["sop_checked"].ToString();
                    }
                    if (dataRow.Table.Columns.Contains("my_node_type"))
                    {
                        myNodeType = dataRow["my_node_type"].ToString();
                    }
                    if (dataRow.Table.Columns.Contains("EZ_MODULEID"))
                    {   //返回模块ID及表单ID
                        ez_moduleid = dataRow["EZ_MODULEID"].ToString();
                    }
                    if (dataRow.Table.Columns.Contains("EZ_FORMID"))
                    {   //返回模块ID及表单ID
                        ez_formid = dataRow["EZ_FORMID"].ToString();
                    }
                    if (dataRow.Table.Columns.Contains("BIZTYPE"))
                    {
                        biztype = dataRow["BIZTYPE"].ToString();
                    }
                    //如果流程号为空，且可以连接到服务器，则需要自动创建，若不能连接只好显示客户端ID
                    if (string.IsNullOrEmpty(workflowid) && !string.IsNullOrEmpty(dataid) && !dataid.Contains("error"))
                    {
                        try
                        {
                            workflowid = DataService.GetWorkFlowID(dataid);
                        }
                        catch (Exception ex)
                        {
                            Log.Write(ex);
                            errorMessage = "负责人为空，且未找到此节点的流程ID：" + dataid + "，请查看网络及配置";
                        }
                    }
                }
            }
        }
        #endregion
    }
}
