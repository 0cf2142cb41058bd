/*
 * Thin client wrappers that build named parameters and call remote services to read and update
 * drawing catalogs, file version links, workflow task state, plot attachment IDs and process-file
 * records. Each method builds either a ParameterBuilder or a string-to-object dictionary, sends it
 * by name to the data, file or check service URL through WebService, and returns the resulting
 * DataSet, object, bool or nothing. Several methods then unpack the first row of the first table
 * into ref or out arguments. The three UpdateFromFileInfo overloads share GetFromFileParameters to
 * describe the source file before adding target fields, and the GetCadFileAffixid overloads funnel
 * into the widest one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;



namespace SYNEVAN.FenraDex
{
    /// <summary>
    /// 引用版数据工具类
    /// </summary>
    internal static partial class DataUtility
    {



		/// <summary>
		/// 获取送印DataSet，用于配合送印返图实现
		/// </summary>
		/// <param name="navGuid"></param>
		/// <param name="strMessage"></param>
		/// <returns></returns>
		internal static DataSet GetToPrintSetFlow(string navGuid, ref string strMessage)
		{

			// UserID comes from WebService's shared s_UserID rather than from an argument.
			ParameterBuilder pb = new ParameterBuilder();
			pb.AddParameter("UserID", WebService.s_UserID);
			pb.AddParameter("NavGuid", navGuid);
			string serverVersion = BIMConfig.GetBIMValue("ServerVersion");

			// Unless the ServerVersion config value is exactly "green", both parameters are
			// cleared and the service is called with an empty parameter set.
			if (serverVersion != "green")
			{
				pb.Parameters.Clear();
			}

			DataSet ds = WebService.CallDataSet(DataService.DataServiceUrl, "GetToPrintSetFlow", pb);
			return ds;
		}
		internal static DataSet GetCatalogIDAttributes(int catalogID, ref string errorMessage)
		{

			// The catalog ID is sent under the name CurCatalogID, not CatalogID as in the other
			// catalog calls.
			ParameterBuilder pb = new ParameterBuilder();
			pb.AddParameter("CurCatalogID", catalogID);
			return WebService.CallDataSet(DataService.DataServiceUrl, "GetCatalogIDAttributes", pb);
		}


		/// <summary>
		/// 获取树目录菜单
		/// </summary>
		/// <param name="prjGuid">工程GUID</param>
		/// <param name="userID">查看用户标识</param>
		/// <param name="reflashType">查看类型.[branch（查看车间或专业所有图纸）][owner(查看我负责的图纸)][my(查看我的所有目录）][all（完整所有树目录菜单）]</param>
		/// <param name="bizGuid">专业GUID</param>
		/// <param name="old_expandPaths">扩展目录路径，用于扩展</param>
		/// <param name="expandIds">扩展展开目录标识，用于扩展</param>
		/// <param name="errorMessage">返回值信息</param>
		/// <returns></returns>
		internal static DataSet GetProjectDwgCatalog(string prjGuid, string userID, string reflashType, string bizGuid, string old_expandPaths, string expandIds, ref string errorMessage)
		{
			Dictionary<string, object> pbFormValues1 = null;
			ParameterBuilder pb = null;
			// Expansion state and view type go in a separate dictionary while identity values go
			// in the ParameterBuilder; both are handed to the CallDataSet overload that takes the
			// two collections together.
			pbFormValues1 = new Dictionary<string, object>();
			pbFormValues1["Cens_ExpandPaths"] = old_expandPaths;
			pbFormValues1["Cens_ExpandIds"] = expandIds;
			pbFormValues1["ReflashType"] = reflashType;
			pb = new ParameterBuilder();
			pb.AddParameter("PrjGuid", prjGuid);
			pb.AddParameter("UserID", userID);
			pb.AddParameter("BranchID", bizGuid);  // BranchID参数是实际上是用于指定与用户相关的专业ID，上下文目录的工序实例所属专业
			return WebService.CallDataSet(DataService.DataServiceUrl, "GetProjectDwgCatalog", pbFormValues1, pb);
		}


		/// <summary>
		/// 获取子节点目录
		/// </summary>
		/// <param name="prjGuid">工程GUID</param>
		/// <param name="userID">查看用户标识</param>
		/// <param name="reflashType">查看类型.[branch（查看车间或专业所有图纸）][owner(查看我负责的图纸)][my(查看我的所有目录）][all（完整所有树目录菜单）]</param>
		/// <param name="bizGuid">专业GUID</param>
		/// <param name="catalogID">树节点目录标识</param>
		/// <param name="pageID">图纸分页序号</param>
		/// <param name="errorMessage">返回值信息</param>
		/// <returns></returns>
		internal static DataSet GetDwgChildrenCatalog(string prjGuid, string userID, string reflashType, string bizGuid, int catalogID, int pageID, ref string errorMessage)
		{

			// Unlike GetProjectDwgCatalog, ReflashType travels as an ordinary parameter here,
			// together with the page number for paged child listings.
			ParameterBuilder pb = new ParameterBuilder();
			pb.AddParameter("PrjGuid", prjGuid);
			pb.AddParameter("CatalogID", catalogID);
			pb.AddParameter("UserID", userID);
			pb.AddParameter("PageID", pageID);
			pb.AddParameter("BranchID", bizGuid);  // BranchID参数是实际上是用于指定与用户相关的专业ID，上下文目录的工序实例所属专业
			pb.AddParameter("ReflashType", reflashType);
			return WebService.CallDataSet(DataService.DataServiceUrl, "GetDwgChildrenCatalog", pb);
		}


		/// <summary>
		/// 获取责任列表
		/// </summary>
		/// <param name="prjGuid">工程GUID</param>
		/// <param name="userID">查看用户标识</param>
		/// <param name="bizGuid">专业GUID</param>
		/// <param name="catalogDataRow">图纸目录信息</param>
		/// <param name="errorMessage">返回值信息</param>
		/// <returns></returns>
		internal static DataSet GetDwgProjectOwner(string prjGuid, string userID, string bizGuid, DataRow catalogDataRow, ref string errorMessage)
		{
			string systemID, printType;
			ParameterBuilder pb;
			// Missing columns throw ArgumentException; a DBNull value becomes an empty string
			// through ToString, so the service receives "" rather than null.
			systemID = catalogDataRow["SystemID"].ToString();
			printType = catalogDataRow["PrintType"].ToString();
			pb = new ParameterBuilder();
			pb.AddParameter("PrjGuid", prjGuid);
			pb.AddParameter("SystemID", systemID);

			pb.AddParameter("PrintType", printType);
			pb.AddParameter("UserID", userID);    //用于获取用户对文件的操作权限
			pb.AddParameter("BranchID", bizGuid); // BranchID参数是实际上是用于指定与用户相关的专业ID
			return WebService.CallDataSet(DataService.DataServiceUrl, "GetDwgProjectOwner", pb);
		}


		/// <summary>
		/// 获取工程图目录
		/// </summary>
		/// <param name="prjGuid"></param>
		/// <param name="userID"></param>
		/// <param name="bizGuid"></param>
		/// <param name="errorMessage"></param>
		/// <returns></returns>
		internal static DataSet GetProjectDwgAllCatalog(string prjGuid, string userID, string bizGuid, ref string errorMessage)
		{
			// Delegates to GetCatalogData with the project GUID and a null second argument.
			return GetCatalogData(prjGuid, null);
		}



		#region 工作流

		/// <summary>
		/// 获取工作流任务列简表以便查看最后有操作权限的节点
		/// </summary>
		/// <param name="fileID"></param>
		/// <param name="userID"></param>
		/// <param name="errorMessage"></param>
		internal static DataSet GetWorkflowTaskListToView(int fileID, string userID, ref string errorMessage)
		{

			// Returns the service's DataSet as is; no row checks are done here.
			ParameterBuilder pb = new ParameterBuilder();
			pb.AddParameter("FileID", fileID);
			pb.AddParameter("UserID", userID);
			return WebService.CallDataSet(DataService.DataServiceUrl, "GetWorkflowTaskListToView", pb);

		}
		#endregion



		#region 文件目录操作
		/// <summary>
		/// 获取CadFile文件所在目录的路径
		/// </summary>
		/// <returns></returns>
		internal static string GetPathByCatalogID(int catalogID, ref string errorMessage)
		{
			ParameterBuilder pb = new ParameterBuilder();
			pb.AddParameter("CatalogID", catalogID);
			// The service result is untyped; null is passed through and any other object is turned
			// into its string form.
			object strPath = WebService.CallObject(DataService.DataServiceUrl, "GetPathByCatalogID", pb);
			return strPath == null ? null : strPath.ToString();
		}
		#endregion





		/// <summary>
		/// 根据文件路径名称查找目录ID和图纸标题
		/// </summary>
		/// <param name="prjGuid"></param>
		/// <param name="fullPathInDB"></param>
		/// <param name="includeDeleted"></param>
		/// <param name="catalogID"></param>
		/// <param name="fileID"></param>
		/// <param name="fileAbstract"></param>
		/// <param name="versionNo"></param>
		/// <param name="errorMessage"></param>
		/// <returns></returns>
		internal static DataRow GetCatalogAndFileID(string prjGuid, string fullPathInDB, bool includeDeleted, ref int catalogID, ref int fileID, ref string fileAbstract, ref int versionNo, ref string errorMessage)
		{
			//获取参数
			Dictionary<string, object> paramDic;
			paramDic = new Dictionary<string, object>();
			// The boolean is sent as the text "1" or "0".
			paramDic["IncludeDeleted"] = includeDeleted ? "1" : "0";
			paramDic["FullPath"] = fullPathInDB;
			paramDic["PrjGuid"] = prjGuid;
			// Unlike the catalog methods, this lookup goes to the file service and passes a plain
			// dictionary.
			DataSet pcCadTitle = WebService.CallDataSet(FileService.FileServiceUrl, "GetProcessFileDataSet", paramDic);
			// On a null DataSet or an empty first table the method returns null and leaves every
			// ref argument as the caller set it, so callers must test the return value before
			// trusting them.
			if (pcCadTitle == null)
			{
				return null;
			}

			//表
			if (pcCadTitle.Tables[0].Rows.Count == 0)
			{
				return null;
			}
			DataRow row = pcCadTitle.Tables[0].Rows[0];
			// Only the first row is used; Convert.ToInt32 throws if CatalogID, FileID or VersionNo
			// is DBNull, which happens after catalogID may already have been assigned.
			catalogID = Convert.ToInt32(row["CatalogID"]);
			fileID = Convert.ToInt32(row["FileID"]);
			versionNo = Convert.ToInt32(row["VersionNo"]);
			fileAbstract = row["FileAbstract"].ToString();

			//返回
			return row;
		}




		#region 图纸校审信息表
		/// <summary>
		/// 获取图纸校审信息表
		/// </summary>
		/// <param name="fileID"></param>
		/// <returns></returns>
		internal static DataSet GetDwgCheckList(int fileID)
		{
			Dictionary<string, object> pb = new Dictionary<string, object>();
			pb["FileID"] = fileID;
			// Check-list data comes from the check service, not the data service.
			return WebService.CallDataSet(CheckService.CheckServiceUrl, "GetDwgCheckList", pb);
		}

		#endregion


		#region 工作流


		/// <summary>
		/// 获取工序实例的活动节点ID和节点名称
		/// </summary>
		/// <param name="taskid"></param>
		/// <param name="activityID"></param>
		/// <param name="activityName"></param>
		internal static void GetWfNodeInfo(int taskid, out string activityID, out string activityName)
		{
			// The out values are cleared first so they are defined on the early return when the
			// task has no row.
			activityID = null;
			activityName = null;
			Dictionary<string, object> pb = new Dictionary<string, object>();
			pb["TaskID"] = taskid;
			DataSet ds = WebService.CallDataSet(CheckService.CheckServiceUrl, "GetWfTask", pb);
			// Assumes the call returned a DataSet with at least one table; a null result would
			// throw here.
			if (ds.Tables[0].Rows.Count == 0) return;
			DataRow row = ds.Tables[0].Rows[0];
			activityID = row["ActivityID"].ToString();
			activityName = row["ActivityName"].ToString();
		}

		#endregion

		#region 升版操作

		internal static ParameterBuilder GetFromFileParameters(DataRow fileRow)
		{
			ParameterBuilder pb = new ParameterBuilder();
			// Values are passed as raw column objects, so DBNull or numeric types reach the
			// service unconverted; the callers add the matching To* fields.
			pb.AddParameter("FromPrjGuid", fileRow["PrjGuid"]);
			pb.AddParameter("FromFileID", fileRow["FileID"]);	//参考文件ID
			pb.AddParameter("FromVersionNo", fileRow["VersionNo"]);		//更新版本
			return pb;

		}

		internal static bool UpdateFromFileInfo(int toFileID, int fromFileID, string desc, bool isHidden, ref string errorMessage)
		{
			ParameterBuilder pb;
			bool ret;
			ret = false;
			// Reads the source file's row through GetFileData4; with no rows the method returns
			// false without calling the server.
			DataSet ds = GetFileData4(fromFileID);
			
			if (ds.Tables[0].Rows.Count <= 0)
			{
				return ret;
			}
			DataRow row = ds.Tables[0].Rows[0];
			pb = GetFromFileParameters(row);
			pb.AddParameter("ToFileID", toFileID);		//克隆文件ID                       
			pb.AddParameter("FileAbstract", desc);		//克隆文件描述  
			
			// The flag is sent as 1 or 0.
			pb.AddParameter("IsHidden", isHidden ? 1 : 0);      //是否静态
			ret = UpdateFileInfo(pb);

			// Draw-type data is copied from source to target only when the server reports the
			// update succeeded.
			if (ret)
			{
				CopyFileDrawType(fromFileID, toFileID);
			}
			return ret;
		}

		internal static bool UpdateFromFileInfo(int toFileID, int fromFileID, int drawType, string drawRemark, string upgradedFlag, ref string errorMessage)
		{
			ParameterBuilder pb;
			bool ret;
			ret = false;
			DataSet ds = GetFileData4(fromFileID);

			if (ds.Tables[0].Rows.Count <= 0)
			{
				return ret;
			}
			DataRow row = ds.Tables[0].Rows[0];
			// This overload sends DrawType explicitly and does not call CopyFileDrawType
			// afterwards.
			pb = GetFromFileParameters(row);
			pb.AddParameter("ToFileID", toFileID);		//克隆文件ID                       
			pb.AddParameter("DrawType", drawType);		//图纸图类型   

			pb.AddParameter("DrawRemark", drawRemark);      //备注
			pb.AddParameter("UpgradedFlag", upgradedFlag);      //是否已与原始图纸内容、和正式的汇签/出图申请单关联
			ret = UpdateFileInfo(pb);

			return ret;
		}


		internal static bool UpdateFromFileInfo(int toFileID, int fromFileID, string desc, ref string errorMessage)
		{
			ParameterBuilder pb;
			bool ret;
			ret = false;
			DataSet ds = GetFileData4(fromFileID);
			
			if (ds.Tables[0].Rows.Count <= 0)
			{
				return ret;
			}
			DataRow row = ds.Tables[0].Rows[0];
			// Same as the first overload but without IsHidden; draw type is still copied on
			// success.
			pb = GetFromFileParameters(row);
			pb.AddParameter("ToFileID", toFileID);		//克隆文件ID   

			pb.AddParameter("FileAbstract", desc);		//克隆文件描述  
			ret = UpdateFileInfo(pb);

			if (ret)
			{
				CopyFileDrawType(fromFileID, toFileID);
			}
			return ret;
		}

		/// <summary>
		/// 升版、克隆时，更新被克隆文件的信息
		/// </summary>
		/// <param name="pb"></param>
		internal static bool UpdateFileInfo(ParameterBuilder pb)
		{
            // The service's boolean answer is returned unchanged to the UpdateFromFileInfo
            // overloads.
            return WebService.CallBool(FileService.FileServiceUrl, "UpdateFileInfo", pb);
        }
        #endregion


        #region 整合送印操作


        internal static string GetPlotAffixid(int fileID, ref string errorMessage)
		{
			string fileName = null, splitAffixid = null, plotAffixid = null, eViewAffixid = null;
			// Wrapper that discards every output except the plot attachment ID, which is null when
			// the file has no CfType 1 row.
			GetCadFileAffixid(fileID, out fileName, out splitAffixid, out plotAffixid, out eViewAffixid, ref errorMessage);
			return plotAffixid;
		}

		internal static DataSet GetPlotAffixid(int fileID, out string plotaffixid, out string viewpic, ref string errorMessage)
		{
			string filename = null, eViewAffixid = null, splitaffixid = null;
			// Keeps the plot ID and preview value and returns the full DataSet for callers that
			// need the other rows.
			return GetCadFileAffixid(fileID, out filename, out splitaffixid, out plotaffixid, out eViewAffixid, out viewpic, ref errorMessage);
		}


		internal static DataSet GetCadFileAffixid(int fileID, out string fileName, out string splitaffixid, out string plotaffixid, out string eViewaffixid, ref string errorMessage)
		{
			string viewpic = null;
			// Forwards to the widest overload and drops the preview value.
			return GetCadFileAffixid(fileID, out fileName, out splitaffixid, out plotaffixid, out eViewaffixid, out viewpic, ref errorMessage);
		}



		internal static DataSet GetCadFileAffixid(int fileID, out string fileName, out string splitaffixid, out string plotaffixid, out string eViewaffixid, out string viewpic, ref string errorMessage)
		{
			DataSet dataSet;
			DataRow fileRow;
			ParameterBuilder pb;
			// All outputs start as null so they are defined when the table is empty; in that case
			// the empty DataSet is still returned.
			fileName = null;
			plotaffixid = null;
			eViewaffixid = null;
			splitaffixid = null;
			viewpic = null;
			pb = new ParameterBuilder();
			pb.AddParameter("FileID", fileID);
			dataSet = WebService.CallDataSet(FileService.FileServiceUrl, "GetCadFileAffixid", pb);
			if (dataSet.Tables[0].Rows.Count <= 0)
			{
				return dataSet;
			}
			fileRow = dataSet.Tables[0].Rows[0];
			// FileName and ViewPic always come from the first row, whatever its CfType.
			fileName = fileRow["FileName"].ToString();
			viewpic = fileRow["ViewPic"].ToString();
			// DataTable.Select filters by row type; the attachment IDs come from the first CfType
			// 1 row. Example: rows typed 0 then 1 give fileName from the type 0 row and the three
			// IDs from the type 1 row; with no type 1 row those three stay null while fileName is
			// set.
			DataRow[] pltRows = dataSet.Tables[0].Select(" CfType = 1 ");                   //获取送印文件信息
			if (pltRows.Length > 0)
			{
				DataRow pltRow = pltRows[0];
				plotaffixid = pltRow["AffixID"].ToString();
				eViewaffixid = pltRow["BIMAffixid"].ToString();
				splitaffixid = pltRow["SplitAffixID"].ToString();
			}
			return dataSet;
		}
		/// <summary>
		/// 检查节点流程是否已完成  业务世先-1-草稿-2-流转中-3消审-21-完成
		/// </summary>
		/// <param name="workItemID"></param>
		/// <returns></returns>
		internal static bool CheckWfTaskCompleted(int workItemID)
		{
			// Compares against the completed state code 21; any other state, including the 0 used
			// for a missing result, counts as not completed.
			return GetWfTaskState(workItemID) == 21;
		}
		internal static int GetWfTaskState(int workItemID)
		{
			ParameterBuilder pb = new ParameterBuilder();
			pb.AddParameter("WorkItemID", workItemID);
			object wfVersion = WebService.CallObject(DataService.DataServiceUrl, "GetWfTaskStateByWorkItemID", pb);
			// A null service result is treated as state 0; a non-numeric string would make
			// Convert.ToInt32 throw FormatException.
			string stateString = wfVersion == null ? "0" : wfVersion.ToString();
			return Convert.ToInt32(stateString);
		}
		#endregion
		/// <summary>
		/// 生成ProcessFiles表数据
		/// </summary>
		internal static void UpdateZipAffixID(int processFilesID, string zipAffixID,string pltaffixid, int linkFileVersionNo, string linkFileAbstract, string viewpic, string specName, string blockname, string filename)
		{
			// Passes null for both disabled lists, so neither DisabledFileIds nor DisabledVersions
			// is sent.
			UpdateZipAffixID(processFilesID, zipAffixID, pltaffixid, linkFileVersionNo, linkFileAbstract, viewpic, specName, blockname, filename, null, null);
		}

		internal static void UpdateZipAffixID(int processFilesID, string zipAffixID, string pltaffixid, int linkFileVersionNo, string linkFileAbstract, string viewpic, string specName, string blockname, string filename, List<string> disabledFileIds, List<string> disabledVersions)
		{
			ParameterBuilder pb = new ParameterBuilder();
			pb.AddParameter("ProcessFilesID", processFilesID);
			pb.AddParameter("AffixID", zipAffixID);
			pb.AddParameter("PltAffixID", pltaffixid);
			pb.AddParameter("VersionNo", linkFileVersionNo);
			pb.AddParameter("FileAbstract", linkFileAbstract);
			pb.AddParameter("SpecName", specName);
			pb.AddParameter("BlockName", blockname);
			pb.AddParameter("FileName", filename);
			// Path.GetExtension keeps the dot, so "A01.dwg" sends ".dwg"; a null or empty file
			// name sends null.
			pb.AddParameter("FileType", string.IsNullOrEmpty(filename) ? null : Path.GetExtension(filename));
			// The disabled lists are joined into single values by Join and only sent when
			// non-empty; null and empty lists are treated the same.
			if (disabledFileIds != null && disabledFileIds.Count > 0)
			{
				pb.AddParameter("DisabledFileIds", Join(disabledFileIds.ToArray()));
			}
			if (disabledVersions != null && disabledVersions.Count > 0)
			{
				pb.AddParameter("DisabledVersions", Join(disabledVersions.ToArray()));
			}
			WebService.CallObject(DataService.DataServiceUrl, "UpdateZipAffixID", pb);
		}


		internal static DataSet GetProcessFiles(int linkFileID, bool isRunningWfFiles)
		{
			Dictionary<string, object> dic = new Dictionary<string, object>();
			dic["LinkFileID"] = linkFileID;
			// The flag only chooses which data entity the service reads: running-workflow records
			// or the plain table.
			dic["DataEntity"] = isRunningWfFiles ? "DataProcessFilesRunningWfTask" : "DataProcessFiles";
			return WebService.CallDataSet(DataService.DataServiceUrl, "GetProcessFiles", dic);
		}
		internal static DataSet GetProcessFiles(int linkFileID, string dataEntity)
		{
			Dictionary<string, object> dic = new Dictionary<string, object>();
			dic["LinkFileID"] = linkFileID;
			dic["DataEntity"] = dataEntity;
			return WebService.CallDataSet(DataService.DataServiceUrl, "GetProcessFiles", dic);
		}
		internal static DataSet GetProcessFiles(string dataEntity)
		{
			Dictionary<string, object> dic = new Dictionary<string, object>();
			dic["DataEntity"] = dataEntity;
			return WebService.CallDataSet(DataService.DataServiceUrl, "GetProcessFiles", dic);
		}
		/// <summary>
		/// Looks up process files by workflow instance through a separate service method.
		/// </summary>
		internal static DataSet GetProcessFiles4(int wfInstanceID)
		{
			Dictionary<string, object> dic = new Dictionary<string, object>();
			dic["WfInstanceID"] = wfInstanceID;
			return WebService.CallDataSet(DataService.DataServiceUrl, "GetProcessFiles4", dic);
		}
		internal static void DeleteProcessFiles(string dataEntity, int fromfileid)
		{
			Dictionary<string, object> dic = new Dictionary<string, object>();
			dic["DataEntity"] = dataEntity;
			// FromFileID is added only when positive, so 0 or a negative ID sends the request
			// scoped by data entity alone.
			if (fromfileid > 0)
			{
				dic["FromFileID"] = fromfileid;
			}
			WebService.CallObject(DataService.DataServiceUrl, "DeleteProcessFiles", dic);
		}

		internal static void SaveProcessVersions(string dataEntity)
		{
			Dictionary<string, object> dic = new Dictionary<string, object>();
			dic["DataEntity"] = dataEntity;
			// Only the data entity name is sent; no file or version filter is applied here.
			WebService.CallObject(DataService.DataServiceUrl, "SaveProcessVersions", dic);
		}

		internal static bool SaveCadTaskFiles_Old(int taskID, int FileID, string affixid, int fromFileID, int fromVersionNo, string fromFileName, DataSet dsOpinions, int VersionNo, ref string strMessage)
		{
			string UserID = WebService.s_UserID;
			 
			// One server call is made per row of the first opinions table; if a row fails, earlier
			// rows have already been sent.
			foreach (DataRow dr1 in dsOpinions.Tables[0].Rows)
			{
				string Opinion = dr1["PosItem"].ToString();
				// Convert.ToInt64 throws on DBNull or non-numeric text, which stops the loop at
				// that row.
				long newFileaffixid = Convert.ToInt64(dr1["PltaffixID"]);

				ParameterBuilder pb = new ParameterBuilder();
				pb.AddParameter("TaskID", taskID);
				pb.AddParameter("FileID", FileID);
				pb.AddParameter("Opinion", Opinion);
				// The same affixid argument is sent as PltAffixID for every row, while each row's
				// own PltaffixID goes out as NewFileAffixID.
				pb.AddParameter("PltAffixID", affixid);
				pb.AddParameter("UserID", UserID);
				pb.AddParameter("VersionNo", VersionNo);		//此处用于兼容分层发图的操作,
				pb.AddParameter("FromFileID", fromFileID);		//此处用于兼容分层发图的操作,
				pb.AddParameter("FromVersionNo", fromVersionNo);		//此处用于兼容分层发图的操作,
				pb.AddParameter("NewFileAffixID", newFileaffixid.ToString());
				pb.AddParameter("FromFileName", fromFileName);
				WebService.CallObject(DataService.DataServiceUrl, "SaveCadTaskFilesToServer", pb);
			}
			// Returns true once the loop ends, including when the table has no rows; failures
			// surface as exceptions, not false.
			return true;
		}

		/// <summary>
		/// 删除 designTaskFiles
		/// </summary>
		/// <param name="taskID"></param>
		internal static void DeleteCadTaskFiles(int taskID)
		{
			Dictionary<string, object> dic = new Dictionary<string, object>();
			dic["TaskID"] = taskID;
			// Deletion is keyed by task ID alone.
			WebService.CallObject(DataService.DataServiceUrl, "DeleteCadTaskFilesToServer", dic);
		}
		#region 接口快捷方法
		internal static DataSet GetLastCheckWfAffixIds1(int workitemid, int fromfileid, string fromFileName)
		{
			Dictionary<string, object> dic = new Dictionary<string, object>();
			// Sends source file ID, work item and source file name to the check service and
			// returns its DataSet as is.
			dic["FromFileID"] = fromfileid;
			dic["WorkItemID"] = workitemid;
			dic["FromFileName"] = fromFileName;
			return WebService.CallDataSet(CheckService.CheckServiceUrl, "GetLastCheckWfAffixIds", dic);
		}

	}
	#endregion
}
