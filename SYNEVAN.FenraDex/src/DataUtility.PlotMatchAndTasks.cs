/*
 * Wraps remote service calls for plot output, match drawings, plot seals, archive borrowing, task
 * lookups and drawing templates as static members of DataUtility. Most methods pack their
 * arguments, plus session values such as WebService.s_Proj_id and WebService.s_UserID where
 * needed, into a Dictionary or ParameterBuilder. They call one named operation through a
 * WebService Call method and return or unpack the reply. Lists are flattened through Join and
 * tables through JsonUtil.SerializeObject before sending. Two results are cached in static state:
 * per-user main-spec strings, guarded by s_CacheLock2 and emptied by ClearCache, and the
 * current-user checker flag, which ClearCache leaves alone.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SYNEVAN.FenraDex;
using DevExpress.XtraEditors;
using DevExpress.Data;
using System.Data;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;

namespace SYNEVAN.FenraDex
{
    /// <summary>
    /// 数据接口访问工具
    /// </summary>
    static partial class DataUtility
    {
        /// <summary>
        /// 读取最新文件名
        /// </summary>
        /// <param name="filepath"></param>
        /// <param name="newFileName"></param>
        /// <returns></returns>
        internal static string GetUpgradedFileName(string filepath, out string newFileName, out string newFileFlag)
        {
            // The local path is converted with BIMHelper.GetFtpPath before sending, so the service
            // receives the FTP form; the folder below is derived from that converted value, not
            // from the local path.
            string ftpPath = BIMHelper.GetFtpPath(filepath);
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic["proj_id"] = WebService.s_Proj_id;
            dic["ftpPath"] = ftpPath;

            // Path.GetDirectoryName drops the file name and a trailing backslash is added back, so
            // an FTP path of proj\plots\A.dwg gives proj\plots\ here. A path with no directory
            // part yields an empty string, so the folder becomes a lone backslash.
            string folder = Path.GetDirectoryName(ftpPath) + "\\";
            dic["folder"] = folder;

            DataSet ds = WebService.CallDataSet(FileService.FileServiceUrl, "FileService.GetUpgradedFileName", dic);
            // All three results come from the first row of the first table, which the service is
            // expected to return; the two out values are filled before the src column is returned.
            DataRow row = ds.Tables[0].Rows[0];

            newFileName = row["newFileName"].ToString();
            newFileFlag = row["newFileFlag"].ToString();

            return row["src"].ToString();
        }

        #region 出图文件重构

        /// <summary>
        /// 创建/获取当前出图文件类型归档目录-自定义功能不可用
        /// </summary>
        /// <param name="printType"></param>
        /// <param name="plotFullPath"></param>
        /// <returns></returns>
        internal static void CreateBuiltCatalogPath(string printType, string plotFullPath, out int catalogId, out string catalogpath)
        {            
            // Defaults are set first, so when the service returns no rows the caller sees
            // catalogId -1 and a null path instead of values left over from any earlier call.
            catalogId = -1;
            catalogpath = null;

            ParameterBuilder pb = new ParameterBuilder();
            pb.AddParameter("printType", printType);
            pb.AddParameter("proj_id", WebService.s_Proj_id);
            pb.AddParameter("ownerid", WebService.s_UserID);
            // The plot path is converted to FTP form before sending, in the same way as in
            // GetUpgradedFileName.
            pb.AddParameter("plotFullPath", BIMHelper.GetFtpPath(plotFullPath));
            DataSet ds = WebService.CallDataSet(DataService.DataServiceUrl, "DataService.CreateBuiltCatalogPath", pb);

            if (ds.Tables[0].Rows.Count > 0)
            {
                DataRow row = ds.Tables[0].Rows[0];
                catalogpath = row["catalogpath"].ToString();
                catalogId = Convert.ToInt32(row["catalogid"]);
            }
        }

        /// <summary>
        /// 设置模型文件状态为已删除（覆盖原先的pdms图）
        /// </summary>
        /// <param name="fileID"></param>
        internal static void SetFileDeleted(int fileID)
        {
            // Only the modifying user and the file id are handed to UpdateFileInfo; this method
            // adds no other field to the update.
            ParameterBuilder pb = new ParameterBuilder();
            pb.AddParameter("mod_user_id", WebService.s_UserID);
            pb.AddParameter("FileId", fileID);
            UpdateFileInfo(pb);
        }

        /// <summary>
        /// 添加出图匹配图
        /// </summary>
        /// <param name="dataEntity"></param>
        /// <param name="matchAffixid"></param>
        /// <param name="matchFullPath"></param>
        /// <param name="matchRemark"></param>
        /// <param name="objectCatalogPath"></param>
        /// <param name="objectFileId"></param>
        /// <param name="objectVersionNo"></param>
        /// <returns></returns>
        internal static bool AddMatchPlotFile(string dataEntity, string matchAffixid, string matchFullPath, string matchRemark,
            string objectCatalogPath, int objectFileId, int objectVersionNo)
        {
            // Sends the match record under the current project. Unlike CreatePlotMatchFile, it
            // carries dataEntity rather than the user id, which is the same key that
            // DeleteMatchPlotFiles takes.
            ParameterBuilder pb = new ParameterBuilder();
            pb.AddParameter("proj_id", WebService.s_Proj_id);
            pb.AddParameter("dataEntity", dataEntity);
            pb.AddParameter("matchAffixid", matchAffixid);
            // The full path is split three ways. For D:\out\A-01.pdf the name is A-01.pdf, the
            // path is D:\out and the type is .pdf, with Path.GetExtension keeping the leading dot.
            pb.AddParameter("matchFileName", Path.GetFileName(matchFullPath));
            pb.AddParameter("matchFilePath", Path.GetDirectoryName(matchFullPath));
            pb.AddParameter("matchFileType", Path.GetExtension(matchFullPath));
            pb.AddParameter("matchCatalogPath", objectCatalogPath);
            // The remark is sent only when non-empty, so both null and an empty string leave the
            // parameter out rather than sending a blank value.
            if (!string.IsNullOrEmpty(matchRemark))
            {
                pb.AddParameter("matchRemark", matchRemark);
            }
            // A file id of zero or below means there is no linked object file. In that case
            // objectVersionNo is ignored and neither link parameter is sent.
            if (objectFileId > 0)//关联对象文件
            {
                pb.AddParameter("matchLinkFileId", objectFileId);
                pb.AddParameter("matchLinkVersionNo", objectVersionNo);
            }
            return WebService.CallBool(DataService.DataServiceUrl, "DataService.AddMatchPlotFile", pb);
        }

        /// <summary>
        /// 创建出图匹配图文件
        /// </summary>
        /// <param name="matchFullPath"></param>
        /// <param name="objectCatalogPath"></param>
        /// <param name="objectFileId"></param>
        /// <param name="objectVersionNo"></param>
        internal static bool CreatePlotMatchFile(string matchAffixid, string matchFullPath, string matchRemark,
            string objectCatalogPath, int objectFileId, int objectVersionNo)
        {
            // Builds the same parameters as AddMatchPlotFile, with the same optional remark and
            // link rules. It sends the current user id instead of a dataEntity and calls the
            // CreatePlotMatchFile operation.
            ParameterBuilder pb = new ParameterBuilder();
            pb.AddParameter("userid", WebService.s_UserID);
            pb.AddParameter("proj_id", WebService.s_Proj_id);
            pb.AddParameter("matchAffixid", matchAffixid);
            pb.AddParameter("matchFileType", Path.GetExtension(matchFullPath));
            pb.AddParameter("matchFileName", Path.GetFileName(matchFullPath));
            pb.AddParameter("matchFilePath", Path.GetDirectoryName(matchFullPath));
            pb.AddParameter("matchCatalogPath", objectCatalogPath);
            if (!string.IsNullOrEmpty(matchRemark))
            {
                pb.AddParameter("matchRemark", matchRemark);
            }
            if (objectFileId > 0)//关联对象文件
            {
                pb.AddParameter("matchLinkFileId", objectFileId);
                pb.AddParameter("matchLinkVersionNo", objectVersionNo);
            }
            return WebService.CallBool(DataService.DataServiceUrl, "DataService.CreatePlotMatchFile", pb);
        }

        /// <summary>
        /// 批量删除匹配图文件
        /// </summary>
        /// <param name="dataEntity"></param>
        /// <returns></returns>
        internal static bool DeleteMatchPlotFiles(string dataEntity)
        {
            ParameterBuilder pb = new ParameterBuilder();
            // Only dataEntity is sent here; no project id or user id is added to the request.
            pb.AddParameter("dataEntity", dataEntity);
            return WebService.CallBool(DataService.DataServiceUrl, "DataService.DeleteMatchPlotFiles", pb);
        }
        #endregion

        #region 出图归档

        /// <summary>
        /// 添加出图印章数据
        /// </summary>
        /// <param name="plotStatus"></param>
        /// <returns></returns>
        internal static bool AddPlotStatus(DataTable plotStatus)
        {
            // The outgoing table has four fixed columns. fid and asigntime are typed as long, so
            // source values copied into them must be convertible to long.
            DataTable dt = new DataTable();
            dt.Columns.Add("fid", typeof(long));
            dt.Columns.Add("sealtype", typeof(string));
            dt.Columns.Add("operid", typeof(string));
            dt.Columns.Add("asigntime", typeof(long));

            // Source columns are renamed on copy: identify becomes sealtype, userid becomes operid
            // and modifydate becomes asigntime, while fid keeps its name. Any other source columns
            // are dropped, and an empty input still sends an empty table.
            foreach (DataRow row in plotStatus.Rows)
            {
                DataRow newrow = dt.NewRow();
                newrow["fid"] = row["fid"];
                newrow["sealtype"] = row["identify"];
                newrow["operid"] = row["userid"];
                newrow["asigntime"] = row["modifydate"];
                dt.Rows.Add(newrow);
            }
            Dictionary<string, object> dic = new Dictionary<string, object>();
            // The table travels as a JSON string produced by JsonUtil.SerializeObject, together
            // with the current project id.
            dic["ds"] = JsonUtil.SerializeObject(dt);
            dic["proj_id"] = WebService.s_Proj_id;
            return WebService.CallBool(SYNEVAN.FenraDex.FileService.FileServiceUrl, "FileService.AddPlotStatus", dic);
        }

        /// <summary>
        /// 获取出图印章数据
        /// </summary>
        /// <param name="fileid"></param>
        /// <returns></returns>
        internal static DataSet GetPlotStatus(int fileid)
        {
            ParameterBuilder pb = new ParameterBuilder();
            // Only the file id is sent. Unlike AddPlotStatus and SetArchsAfterPlotStatus, no
            // project id is added.
            pb.AddParameter("fileId", fileid);
            return WebService.CallDataSet(SYNEVAN.FenraDex.FileService.FileServiceUrl, "FileService.GetPlotStatus", pb);
        }

        /// <summary>
        /// 出图归档后补偿出图印章数据
        /// </summary>
        /// <param name="fileid"></param>
        /// <param name="remark"></param>
        /// <returns></returns>
        internal static bool SetArchsAfterPlotStatus(int fileid, string remark)
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic["fileId"] = fileid;
            // The remark is passed as given, null included, along with the file id and the current
            // project id.
            dic["remark"] = remark;
            dic["proj_id"] = WebService.s_Proj_id;
            return WebService.CallBool(SYNEVAN.FenraDex.FileService.FileServiceUrl, "FileService.SetArchsAfterPlotStatus", dic);
        }

        /// <summary>
        /// 检查出图印章是否发生过变更
        /// </summary>
        /// <param name="fileid"></param>
        /// <returns></returns>
        internal static int CheckPlotStatusChanged(int fileid)
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic["fileId"] = fileid;
            // The integer from the service is returned unchanged; this method gives no meaning to
            // particular values.
            return WebService.CallInt(SYNEVAN.FenraDex.FileService.FileServiceUrl, "FileService.CheckPlotStatusChanged", dic);
        }
        #endregion

        #region 归档文件借用流程

        /// <summary>
        /// 创建归档文件借用流程
        /// </summary>
        /// <param name="bim_pfids"></param>
        /// <param name="eps_fileids"></param>
        /// <returns></returns>
        internal static int CreateArchBorrowFlow(string dataid,List<string> bim_pfids, List<string> eps_fileids)
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic["dataid"] = dataid;
            // The bim_pfids list is sent under the key pdms_pfids, and both id lists are flattened
            // through Join. The returned integer comes straight from the service.
            dic["pdms_pfids"] = Join(bim_pfids);
            dic["eps_fileids"] = Join(eps_fileids);
            return WebService.CallInt(DataService.DataServiceUrl, "DataService.CreateArchBorrowFlow", dic);
        }
        #endregion

        /// <summary>
        /// 获取打印文件印章信息
        /// </summary>
        /// <param name="catalogid">目录id</param>
        /// <param name="taskid">任务id</param>
        /// <returns></returns>
        internal static DataSet GetPrintDwgCheckSeals(int catalogid, int taskid)
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic["taskid"] = taskid;
            dic["catalogid"] = catalogid;
            // The current project id is added to the catalog and task ids, so the seals returned
            // are scoped to the active project.
            dic["proj_id"] = WebService.s_Proj_id;
            return WebService.CallDataSet(DataService.DataServiceUrl, "DataService.GetPrintDwgCheckSeals", dic);
        }


        //获取用户专业
        internal static string GetUserMainSpec(string userid)
        {
            // Every read and fill of the per-user discipline cache happens under the lock on s_CacheLock2,
            // so concurrent callers for the same user trigger at most one remote call. Whatever
            // the service returns, including null or empty, is stored, and that user is not
            // queried again until ClearCache runs.
            lock (s_CacheLock2)
            {
                if (!s_StringMap3.ContainsKey(userid))
                {
                    Dictionary<string, object> dic = new Dictionary<string, object>();
                    dic["userid"] = userid;
                    s_StringMap3[userid] = WebService.CallString(DataService.DataServiceUrl, "DataService.GetUserMainSpec", dic);
                }

                return s_StringMap3.ContainsKey(userid) ? s_StringMap3[userid] : null;
            }
        }
        //获取当前用户专业
        internal static string GetCurrUserMainSpec()
        {
            // The current user id is used as the cache key, so this shares entries with
            // GetUserMainSpec calls for the same id.
            return GetUserMainSpec(WebService.s_UserID);
        }
        //清除缓存
        internal static void ClearCache()
        {
            // Only the main-spec map is emptied. s_CurrUserIsChecker is not touched, so a cached
            // checker result outlives this call.
            s_StringMap3.Clear();
        }


        //根据任务id获取任务路径
        internal static string GetGanttTaskPath(int taskid)
        {
            // A task id of zero or below returns null without making any remote call.
            if (taskid > 0)
            {
                Dictionary<string, object> dic = new Dictionary<string, object>();
                dic["taskid"] = taskid;
                // The request goes to the Gantt service URL, while the operation itself is named
                // DataService.GetGanttTaskPath.
                return WebService.CallString(DataService.GanttServiceUrl, "DataService.GetGanttTaskPath", dic);
            }
            return null;
        }


        /// <summary>
        /// 添加目录附图下关联图档记录
        /// </summary>
        /// <param name="fileid"></param>
        /// <param name="specname"></param>
        /// <param name="drawingdata"></param>
        internal static void AddDwgDirDrawingList(int fileid,string specname,DataTable drawingdata)
        {
            // The whole drawing table is serialized to JSON. The boolean returned by the service
            // is not passed back, so this method reports no outcome to its caller.
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic["fileId"] = fileid;
            dic["specName"] = specname;
            dic["drawingEntitys"] = JsonUtil.SerializeObject(drawingdata);
            WebService.CallBool(DataService.DataServiceUrl, "DataService.AddDwgDirDrawingList", dic);
        }

        /// <summary>
        /// 获取目录附图下关联图档记录
        /// </summary>
        /// <param name="fileids"></param>
        /// <returns></returns>
        internal static DataSet GetDwgDirDrawingList(List<string> fileids)
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            // The file ids are flattened through Join into one parameter, and the service's
            // DataSet is returned as is.
            dic["fileIds"] = Join(fileids);
            return WebService.CallDataSet(DataService.DataServiceUrl, "DataService.GetDwgDirDrawingList", dic);
        }

        #region 块的模板方式
        /// <summary>
        /// The template id, template name, new block name and addLeng are forwarded as given, and
        /// the service's DataSet is returned without inspection.
        /// </summary>
        internal static DataSet CopyBlockTemplate(int templateid, string templateName, string newBlockName,string addLeng)
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic["templateid"] = templateid;
            dic["templateName"] = templateName;
            dic["blockName"] = newBlockName;
            dic["addLeng"] = addLeng;
            return WebService.CallDataSet(DataService.DataServiceUrl, "DataService.CopyBlockTemplate", dic);
        }
        #endregion

        #region 目录模板方式
        internal static Dictionary<string, object> GetPlanningData(int catalogid)
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic["catalogId"] = catalogid;
            string result = WebService.CallString(DataService.DataServiceUrl, "DataService.GetPlanningData", dic);
            // A null or empty reply returns null, so callers must handle null as well as a
            // dictionary. Any other reply is parsed as a JSON object into a string-keyed
            // dictionary.
            if (string.IsNullOrEmpty(result))
            {
                return null;
            }
            return JsonUtil.DeserializeObject<Dictionary<string, object>>(result);
        }

        internal static DataSet FilterMainDrawingTemplates(int catalogid, string specName,string filterValues)
        {
            ParameterBuilder pb = new ParameterBuilder();
            pb.AddParameter("catalogid", catalogid);
            pb.AddParameter("specName", specName);
            pb.AddParameter("userid", WebService.s_UserID);
            pb.AddParameter("filterValues", filterValues);
            // roleId is read from ProjectMenu.CurrentNavGuid at call time, so the result depends
            // on which navigation entry is current when this runs.
            pb.AddParameter("roleId", ProjectMenu.CurrentNavGuid);
            return WebService.CallDataSet(DataService.DataServiceUrl, "DataService.FilterMainDrawingTemplates", pb);
        }

        #endregion


        /// <summary>
        /// 获取用户最新数据下载地址
        /// </summary>
        /// <param name="bimVersion"></param>
        /// <returns></returns>
        internal static string GetUserShowUpgradeDataUrl(long bimVersion)
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic["bimVersion"] = bimVersion;
            // bimVersion is sent as a long, and the URL string is returned exactly as the service
            // gives it.
            return WebService.CallString(DataService.DataServiceUrl, "DataService.GetUserShowUpgradeDataUrl", dic);
        }


        /// <summary>
        /// 是否包含重名
        /// </summary>
        /// <param name="catalogid"></param>
        /// <param name="filename"></param>
        /// <returns></returns>
        internal static bool ExistsFileName(int catalogid, string filename)
        {
            // Deleted files are excluded by default, so a name used only by a deleted file does
            // not count as taken.
            return ExistsFileName(catalogid, filename, false);
        }


        /// <summary>
        /// 是否存在重名
        /// </summary>
        /// <param name="catalogid"></param>
        /// <param name="filename"></param>
        /// <param name="includeDeleted"></param>
        /// <returns></returns>
        internal static bool ExistsFileName(int catalogid, string filename, bool includeDeleted)
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            // The flag travels as 1 or 0 rather than as a bool.
            dic["includeDeleted"] = includeDeleted ? 1 : 0;
            dic["catalogId"] = catalogid;
            dic["fileName"] = filename;
            // Any positive count from the service means a clash; zero or a negative count means
            // the name is free.
            return WebService.CallInt(FileService.FileServiceUrl, "FileService.ExistsFileName", dic) > 0;
        }

        //校验前置任务
        internal static bool CheckDepTasks(List<string> taskids)
        {
            // Null and empty ids are dropped first. For example, ["12", "", "15"] leaves ["12",
            // "15"].
            List<string> validIds = new List<string>();
            foreach (string k in taskids)
            {
                if (!string.IsNullOrEmpty(k))
                {
                    validIds.Add(k);
                }
            }

            // When nothing remains, including for an empty input list, the check passes without
            // calling the service.
            if (validIds.Count == 0)
            {
                return true;
            }

            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic["taskids"] = Join(validIds);
            bool r = true;
            // A null or empty reply means the dependent tasks raise no objection. A non-empty
            // reply is a message that is shown to the user.
            string message = WebService.CallString(DataService.DataServiceUrl, "DataService.CheckDepTasks", dic);
            if (!string.IsNullOrEmpty(message))
            {
                r = false;
                // The user can override the service: Yes returns true and No returns false, so the
                // result follows the user's answer whenever a message appears.
                DialogResult result = BIMHelper.ShowQuestion(message, MessageBoxButtons.YesNo);
                if (result == DialogResult.Yes)
                {
                    r = true;
                }
            }

            return r;
        }

        #region MainProjectPropertys

        /// <summary>
        /// 添加工程图动态属性
        /// </summary>
        /// <param name="fileid"></param>
        /// <param name="dsPropertys"></param>
        /// <returns></returns>
        internal static bool AddMainDrawingPropertys(int fileid, DataSet dsPropertys)
        {
            // Columns added without a type are string-typed, so both name and value are held as
            // strings in the outgoing table.
            DataTable dt = new DataTable();
            dt.Columns.Add("propertyName");
            dt.Columns.Add("propertyValue");

            // Only propertyName and propertyValue are copied from the first table of dsPropertys;
            // other columns and other tables are ignored.
            foreach (DataRow row in dsPropertys.Tables[0].Rows)
            {
                DataRow newrow = dt.NewRow();
                newrow["propertyName"] = row["propertyName"];
                newrow["propertyValue"] = row["propertyValue"];
                dt.Rows.Add(newrow);
            }


            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic["fileId"] = fileid;
            dic["dsValues"] = JsonUtil.SerializeObject(dt);
            return WebService.CallBool(DataService.DataServiceUrl, "DataService.AddMainDrawingPropertys", dic);
        }

        /// <summary>
        /// 获取MainProject动态属性
        /// </summary>
        /// <param name="catalogid"></param>
        /// <returns></returns>
        internal static DataSet GetMainDrawingPropertys(int catalogid)
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic["catalogId"] = catalogid;
            // Properties are fetched per catalog id, whereas AddMainDrawingPropertys writes them
            // per file id.
            return WebService.CallDataSet(DataService.DataServiceUrl, "DataService.GetMainDrawingPropertys", dic);
        }
        #endregion

        internal static bool CurrentUserIsChecker()
        {
            // A negative value means the check has not run yet. The first call asks the service
            // and stores 1 or 0, and later calls reuse that value because ClearCache does not
            // reset it.
            if (s_CurrUserIsChecker < 0)
            {
                s_CurrUserIsChecker = CheckUserIsChecker(WebService.s_Proj_id, WebService.s_UserID) ? 1 : 0;
            }
            return s_CurrUserIsChecker == 1;
        }

        /// <summary>
        /// 校验当前用户是否是是校审人
        /// </summary>
        /// <param name="proj_id">标识db</param>
        /// <param name="userid">用户id</param>
        /// <returns></returns>
        internal static bool CheckUserIsChecker(string proj_id, string userid)
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic["proj_id"] = proj_id;
            dic["userid"] = userid;
            // Only a service result of exactly 1 counts as true; any other integer, such as 0 or
            // 2, gives false.
            return WebService.CallInt(SYNEVAN.FenraDex.CheckService.CheckServiceUrl, "CheckService.CheckUserIsChecker", dic) == 1;
        }


        internal static void GetTaskAndTeamUserRow(string proj_id, int taskid, out DataRow taskRow, out DataRow teamUserRow)
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic["taskid"] = taskid;
            dic["proj_id"] = proj_id;

            // The reply is a JSON object whose task and teamuser entries each hold a
            // JSON-serialized table, so the reply is decoded in two stages.
            string result = WebService.CallString(DataService.DataServiceUrl, "DataService.GetTaskAndTeamUserRow", dic);
            Dictionary<string, string> dt = JsonUtil.DeserializeObject<Dictionary<string, string>>(result);

            // If either key is missing from the reply, the dictionary indexer throws
            // KeyNotFoundException.
            DataTable taskDT = JsonUtil.DeserializeObject<DataTable>(dt["task"]);
            DataTable teamUserDT = JsonUtil.DeserializeObject<DataTable>(dt["teamuser"]);

            // Only the first row of each table is used. An empty table yields a null out row, so
            // callers must check both rows for null.
            taskRow = taskDT.Rows.Count > 0 ? taskDT.Rows[0] : null;
            teamUserRow = teamUserDT.Rows.Count > 0 ? teamUserDT.Rows[0] : null;
        }

        internal static bool PublishTeamUsers(string proj_id, int taskid)
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic["taskid"] = taskid;
            dic["proj_id"] = proj_id;
            // The project id and task id are passed explicitly rather than taken from the session,
            // and the service's boolean is returned.
            return WebService.CallBool(DataService.DataServiceUrl, "DataService.PublishTeamUsers", dic);
        }

        internal static DataTable GetProjModelObsRoles(int linkid,string roletype)
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic["linkid"] = linkid;
            dic["roletype"] = roletype;
            // This is the only call here that gets a DataTable directly, through CallDataTable.
            return WebService.CallDataTable(DataService.DataServiceUrl, "DataService.GetProjModelObsRoles", dic);
        }
        //判断是否是项目创建，作为项目管理员
        internal static bool CheckIsProjectAuthor()
        {
            // This is ordinal, case-sensitive string equality against s_Proj_author, so a
            // difference in case counts as not the author, and two null values compare as true.
            return WebService.s_UserID == WebService.s_Proj_author;
        }
    }
}
