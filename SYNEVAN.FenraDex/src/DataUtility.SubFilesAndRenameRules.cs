/*
 * Wraps calls to remote file and data services for drawings, sub-files, external references, frame
 * data, sign records and file-rename rules, plus two in-memory filters over a DataTable of drawing
 * rows. Most methods pack their arguments into a ParameterBuilder or a string-keyed dictionary and
 * pass them, with an operation name, to WebService against either the file service URL or the data
 * service URL. The DataSet, bool or int that comes back is usually returned as is. Several methods
 * also send shared static state (the current user id, project id and navigation guid) or check the
 * local-disk mode flag, so that state must be set before these calls are made. File-attribute
 * changes such as draw type, locking, hidden flag and frame data are all sent through
 * UpdateFileInfo with different parameter sets.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;


namespace SYNEVAN.FenraDex
{
    /// <summary>
    /// 数据工具类
    /// </summary>
    internal static partial class DataUtility
    {
        /// <summary>
        /// 图名，图号查询图纸
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="drawingName"></param>
        /// <param name="drawingNo"></param>
        /// <returns></returns>
        internal static List<DataRow> SelectDrawings(DataTable dt, string drawingName, string drawingNo, string otherField, object otherValue)
        {
            // Scans every row in order and matches drawsubname and resolve_no case-insensitively
            // on their string forms; a DBNull cell becomes an empty string. For example,
            // drawingName "a1" matches a cell "A1". A null drawingName or drawingNo matches
            // nothing, because Equals with a null argument returns false.
            List<DataRow> drawings = new List<DataRow>();
            foreach (DataRow row in dt.Rows)
            {
                if (row["drawsubname"].ToString().Equals(drawingName, StringComparison.OrdinalIgnoreCase)
                    && row["resolve_no"].ToString().Equals(drawingNo, StringComparison.OrdinalIgnoreCase))
                {
                    // The extra filter applies only when otherField is non-empty and otherValue is
                    // non-null. It then compares string forms exactly and case-sensitively:
                    // otherValue 5 matches a cell "5" but not "05". If otherField names a missing
                    // column, the row indexer throws.
                    if (!string.IsNullOrEmpty(otherField) && otherValue != null && row[otherField].ToString() != otherValue.ToString())
                    {
                        continue;
                    }
                    drawings.Add(row);
                }
            }
            return drawings;
        }

        internal static List<DataRow> SelectTZMLDrawings(DataTable dt, string drawingName, string drawingNo)
        {
         
            // Same case-insensitive name match as SelectDrawings, but the number is compared
            // against the fullname column and there is no extra field filter. The result is an
            // empty list when nothing matches.
            List<DataRow> drawings = new List<DataRow>();
            foreach (DataRow row in dt.Rows)
            {
                if (row["drawsubname"].ToString().Equals(drawingName, StringComparison.OrdinalIgnoreCase)
                    && row["fullname"].ToString().Equals(drawingNo, StringComparison.OrdinalIgnoreCase))
                {
                  
                    drawings.Add(row);
                }
            }
            return drawings;
        }
        /// <summary>
        /// 归档文件到局域盘共享目录
        /// </summary>
        internal static void AddPubShareDiskFile(int fileid, int versionNo)
        {
            // In local disk mode the method returns before any service call, so nothing is
            // archived and the caller gets no signal of the skip.
            if (BIMHelper.IsLocalDiskMode) return;
            ParameterBuilder builder = new ParameterBuilder();
            builder.AddParameter("fileid", fileid);
            builder.AddParameter("versionNo", versionNo);
            WebService.CallObject(FileService.FileServiceUrl, "AddPubShareDiskFile", builder);
        }

        /// <summary>
        /// 局域盘共享目录文件锁定处理
        /// </summary>
        internal static void AddPubShareDiskLocker(int fileid, string locker)
        {
            // Has the same local-disk early exit as the archive call; otherwise it sends the file
            // id and locker name to the file service.
            if (BIMHelper.IsLocalDiskMode) return;
            ParameterBuilder builder = new ParameterBuilder();
            builder.AddParameter("fileid", fileid);
            builder.AddParameter("locker", locker);
            WebService.CallObject(FileService.FileServiceUrl, "SubPubShareDiskLocker", builder);
        }
        /// <summary>
        /// 设置图纸到IPD文件管理中心
        /// </summary>
        /// <param name="fileid"></param>
        /// <param name="versionNo"></param>
        /// <param name="endProductCategory"></param>
        internal static void SetFileIsEPVersion(int fileid, int versionNo, string endProductCategory)
        {
            // Unlike the share-disk calls, this one has no local-disk check, so it always reaches
            // the file service.
            ParameterBuilder builder = new ParameterBuilder();
            builder.AddParameter("fileid", fileid);
            builder.AddParameter("versionNo", versionNo);
            builder.AddParameter("endProductCategory", endProductCategory);
            WebService.CallObject(FileService.FileServiceUrl, "SetFileIsEPVersion", builder);
        }

        /// <summary>
        /// 获取工作目录下的图纸列表
        /// </summary>
        /// <param name="fileid"></param>
        /// <param name="catalogType"></param>
        /// <returns></returns>
        internal static DataSet GetWorkFileToFiles(int fileid, int catalogType)
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic["fileid"] = fileid;
            dic["catalogType"] = catalogType;
            return WebService.CallDataSet(FileService.FileServiceUrl, "GetWorkFileToFiles", dic);
        }

        /// <summary>
        /// 获取工作目录图纸
        /// </summary>
        /// <param name="linkfileid"></param>
        /// <returns></returns>
        internal static DataRow GetWorkFileRow(int linkfileid)
        {
            // Follows at most one link. If the fetched row has a non-empty linkfileid, the row for
            // that id replaces it, and any link on the second row is not followed. For example,
            // file 10 with linkfileid 7 yields the lookup result for 7. A non-numeric linkfileid
            // makes Convert.ToInt32 throw.
            DataRow frow = GetFileRow(linkfileid);
            if (frow != null)
            {
                if (frow["linkfileid"].ToString().Length > 0)
                {
                    frow = GetFileRow(Convert.ToInt32(frow["linkfileid"]));
                }
            }
            return frow;
        }

        /// <summary>
        /// 获取目录流程信息
        /// </summary>
        /// <param name="catalogid"></param>
        /// <returns></returns>
        internal static DataSet GetCatalogFlowInfo(int catalogid)
        {
            // Besides the catalog id, the current user id and navigation guid are sent, so the
            // same catalog can give different results for different users or views.
            ParameterBuilder builder = new ParameterBuilder();
            builder.AddParameter("p_catalogid", catalogid);
            builder.AddParameter("p_user", WebService.s_UserID);
            builder.AddParameter("p_guid", ProjectMenu.CurrentNavGuid);
            return WebService.CallDataSet(DataService.DataServiceUrl, "GetCatalogFlowInfo", builder);
        }


        /// <summary>
        /// 更新图纸类型
        /// </summary>
        /// <param name="fileID"></param>
        /// <param name="drawType"></param>
        /// <param name="drawRemark"></param>
        internal static void UpdateFileDrawType(int fileID, int drawType, string drawRemark)
        {
            // A drawType of -1 means no type was chosen, and the method returns without sending
            // any update. Other values, including other negative numbers, are passed through.
            if (drawType == -1) return;

            ParameterBuilder builder = new ParameterBuilder();
            builder.AddParameter("fileid", fileID);
            builder.AddParameter("draw_type", drawType);
            builder.AddParameter("draw_remark", drawRemark);
            UpdateFileInfo(builder);
        }

        /// <summary>
        /// 设置导入文件为锁定状态
        /// </summary>
        /// <param name="fileID"></param>
        internal static void SetImportFileLocker(int fileID, string locker)
        {
            // Sets locker, orig_locker and creator to the same name with locker_type 1, all in a
            // single UpdateFileInfo call.
            ParameterBuilder builder = new ParameterBuilder();
            builder.AddParameter("fileid", fileID);
            builder.AddParameter("locker_type", 1);
            builder.AddParameter("locker", locker);
            builder.AddParameter("orig_locker", locker);
            builder.AddParameter("creator", locker);
            UpdateFileInfo(builder);
        }

        /// <summary>
        /// 获取电气图纸重命名规则 ruleType: 1=系统模式  2=自定义模式
        /// </summary>
        /// <param name="ruleType"></param>
        /// <returns></returns>
        internal static DataSet GetFileRenameRules(int ruleType)
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            // A ruleType of 0 or below leaves the key out, so the service receives no type filter.
            // The key spelling rulettype matches the one AddFileRenameRule sends.
            if (ruleType > 0)
            {
                dic["rulettype"] = ruleType;
            }
            return WebService.CallDataSet(DataService.DataServiceUrl, "GetFileRenameRules", dic);
        }

        /// <summary>
        /// 设置重命名规则排序
        /// </summary>
        /// <param name="ruleIds"></param>
        /// <returns></returns>
        internal static bool SortFileRenameRules(List<string> ruleIds)
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            // The ids are joined in list order, so the order of ruleIds is the order the service
            // receives.
            dic["rules"] = Join(ruleIds);
            return WebService.CallBool(DataService.DataServiceUrl, "SortFileRenameRules", dic);
        }

        /// <summary>
        /// 删除文件重命名规则
        /// </summary>
        /// <param name="ruleId"></param>
        /// <returns></returns>
        internal static bool DeleteFileRenameRule(int ruleId)
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            // Returns the service's bool result directly; no local state is touched.
            dic["rulesid"] = ruleId;
            return WebService.CallBool(DataService.DataServiceUrl, "DeleteFileRenameRule", dic);
        }

        /// <summary>
        /// 修改重命名规则项
        /// </summary>
        /// <param name="ruleId"></param>
        /// <param name="ruleName"></param>
        /// <param name="rules"></param>
        /// <returns></returns>
        internal static bool UpdateFileRenameRule(int ruleId, string ruleName, DataTable rules)
        {
            ParameterBuilder builder = new ParameterBuilder();
            builder.AddParameter("rulesid", ruleId);
            builder.AddParameter("rulesname", ruleName);
            // The rule items DataTable is serialized to JSON and sent as a single body parameter,
            // replacing whatever the service stored for this rule id.
            builder.AddParameter("body", JsonUtil.SerializeObject(rules));
            return WebService.CallBool(DataService.DataServiceUrl, "UpdateFileRenameRule", builder);
        }

        /// <summary>
        /// 添加重命名规则
        /// </summary>
        /// <param name="ruleName"></param>
        /// <param name="ruleType"></param>
        /// <param name="rules"></param>
        /// <param name="sortNum"></param>
        /// <returns></returns>
        internal static int AddFileRenameRule(string ruleName, int ruleType, DataTable rules, int sortNum)
        {
            ParameterBuilder builder = new ParameterBuilder();
            // The sort number, type, name and JSON body are sent together, and the method returns
            // whatever integer the service reports.
            builder.AddParameter("sortnumber", sortNum);
            builder.AddParameter("rulettype", ruleType);
            builder.AddParameter("rulesname", ruleName);
            builder.AddParameter("body", JsonUtil.SerializeObject(rules));
            return WebService.CallInt(DataService.DataServiceUrl, "AddFileRenameRule", builder);
        }

        /// <summary>
        /// 判断选择的工程是否在云端已存在
        /// </summary>
        /// <param name="proj_id"></param>
        /// <returns></returns>
        internal static DataRow CheckExistProject(string proj_id)
        {
            // Queries the cloud first. Any exception, including a dataset with no tables, switches
            // to the local project list.
            try
            {
                // 尝试从云端获取项目根目录
                Dictionary<string, object> dic = new Dictionary<string, object>();
                dic["proj_id"] = proj_id;
                DataSet ds = WebService.CallDataSet(DataService.DataServiceUrl, "GetProjectsByProId", dic);
                // A null dataset or an empty first table gives null; otherwise only the first
                // matching row is returned.
                return ds != null && ds.Tables[0].Rows.Count > 0 ? ds.Tables[0].Rows[0] : null;
            }
            catch (Exception)
            {
                // 在本地数据库查询
                string errMsg = null;
                DataSet ds = GetProjects(ref errMsg);
                // The filter text is built by concatenation without quotes, so "42" becomes
                // PROJECTID=42. Exceptions raised in this fallback are not caught here.
                DataRow[] selectRows = ds.Tables[0].Select("PROJECTID=" + proj_id + "");
                return selectRows.Length > 0 ? selectRows[0] : null;
            }
        }

        /// <summary>
        /// 获取有新外参的文件个数
        /// </summary>
        /// <param name="proj_id"></param>
        /// <returns></returns>
        internal static int GetNewXrefsCount(string proj_id)
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic["proj_id"] = proj_id;
            return WebService.CallInt(FileService.FileServiceUrl, "GetNewXrefsCount", dic);
        }

        /// <summary>
        /// 获取有新外参或有更新外参的图纸列表
        /// </summary>
        /// <param name="proj_id"></param>
        /// <param name="isNewXrefs"></param>
        /// <param name="isLocked"></param>
        /// <returns></returns>
        internal static DataSet GetNewXrefFiles(string proj_id, bool isNewXrefs, bool isLocked)
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic["proj_id"] = proj_id;
            // Booleans are sent as 1 or 0 rather than true or false.
            dic["isLocked"] = isLocked ? 1 : 0;
            dic["isNewXrefs"] = isNewXrefs ? 1 : 0;
            return WebService.CallDataSet(FileService.FileServiceUrl, "GetNewXrefFiles", dic);
        }

        /// <summary>
        /// 获取有新外参的工程列表
        /// </summary>
        /// <returns></returns>
        internal static DataSet GetXrefProjects()
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            // Sends an empty parameter set; the result depends only on the service side.
            return WebService.CallDataSet(FileService.FileServiceUrl, "GetXrefProjects", dic);
        }

        /// <summary>
        /// 根据外参使用图纸文件总数
        /// </summary>
        /// <returns></returns>
        internal static DataSet GetXrefUseFiles(int xrefFileId, bool isNewXrefs, bool isLocked)
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic["xrefFileId"] = xrefFileId;
            // Uses the same 1/0 encoding of the two flags as GetNewXrefFiles, but keys the query
            // by the xref file id instead of the project.
            dic["isLocked"] = isLocked ? 1 : 0;
            dic["isNewXrefs"] = isNewXrefs ? 1 : 0;
            return WebService.CallDataSet(FileService.FileServiceUrl, "GetXrefUseFiles", dic);
        }

        /// <summary>
        /// 拷贝文件类型
        /// </summary>
        /// <returns></returns>
        internal static bool CopyFileDrawType(int fromFileID, int toFileID)
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic["fromFileID"] = fromFileID;
            dic["toFileID"] = toFileID;
            return WebService.CallBool(FileService.FileServiceUrl, "CopyFileDrawType", dic);
        }

        /// <summary>
        /// 更新文件为隐藏文件
        /// </summary>
        /// <param name="fileid"></param>
        /// <param name="isHidden"></param>
        /// <returns></returns>
        internal static bool UpdateFileHidden(int fileid, bool isHidden)
        {
            // Passes a null locker, so only the hidden flag is sent.
            return UpdateFileHidden(fileid, isHidden, null);
        }

        /// <summary>
        /// 更新文件为隐藏文件
        /// </summary>
        /// <param name="fileid"></param>
        /// <param name="isHidden"></param>
        /// <returns></returns>
        internal static bool UpdateFileHidden(int fileid, bool isHidden, string locker)
        {
            ParameterBuilder builder = new ParameterBuilder();
            builder.AddParameter("fileid", fileid);
            builder.AddParameter("isHidden", isHidden ? 1 : 0);
            // Locker fields are added only for a non-empty locker; otherwise the update carries
            // just the file id and the hidden flag.
            if (!string.IsNullOrEmpty(locker))
            {
                builder.AddParameter("locker_type", 1);
                builder.AddParameter("locker", locker);
                builder.AddParameter("orig_locker", locker);
            }
            return UpdateFileInfo(builder);
        }

        /// <summary>
        /// 获取子图纸列表（subType: 0=外参 1=嵌套)
        /// </summary>
        /// <returns></returns>
        internal static DataSet GetSubFiles(int fileid, int subType)
        {
            ParameterBuilder builder = new ParameterBuilder();
            builder.AddParameter("fileid", fileid);
            builder.AddParameter("subType", subType);
            // Both the no-tables case and the no-filepath-column case leave the dataset as
            // returned.
            DataSet dataset = WebService.CallDataSet(FileService.FileServiceUrl, "GetSubFiles", builder);
            // When a filepath column exists, each row's path is rewritten in place through
            // CheckFileFullPath before the dataset is returned, so callers see the converted
            // paths. A non-null dataset with no tables makes Tables[0] throw.
            if (dataset != null && dataset.Tables[0].Columns.Contains("filepath"))
            {
                foreach (DataRow row in dataset.Tables[0].Rows)
                {
                    row["filepath"] = BIMHelper.CheckFileFullPath(row["filepath"].ToString());
                }
            }
            return dataset;
        }

        /// <summary>
        /// 添加子文件信息
        /// </summary>
        /// <returns></returns>
        internal static bool AddSubFileInfo(int fileid, int subFileId, int subType, int subLevel, string selExtents, bool keepXRefs, List<string> keepLayers, bool purgeLayer)
        {
            ParameterBuilder builder = new ParameterBuilder();
            builder.AddParameter("fileid", fileid);
            builder.AddParameter("subFileId", subFileId);
            builder.AddParameter("subType", subType);
            builder.AddParameter("subLevel", subLevel);
            builder.AddParameter("selExtents", selExtents);
            // Both flags are sent as 1 or 0.
            builder.AddParameter("keepXRefs", keepXRefs ? 1 : 0);
            builder.AddParameter("purgeLayer", purgeLayer ? 1 : 0);
            // keepLayers is joined and sent only when the list is non-empty, so null and an empty
            // list produce the same request.
            if (keepLayers != null && keepLayers.Count > 0)
            {
                builder.AddParameter("keepLayers", Join(keepLayers));
            }
            return WebService.CallBool(FileService.FileServiceUrl, "AddSubFileInfo", builder);
        }

        /// <summary>
        /// 图框文件被直接删除时引起的相关文件资助记录的处理
        /// </summary>
        /// <param name="fileid"></param>
        /// <returns></returns>
        internal static bool SetArchsAfterPlotFileDeleted(int fileid)
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic["fileid"] = fileid;
            // The current project id comes from shared state rather than from a parameter.
            dic["projid"] = WebService.s_Proj_id;
            return WebService.CallBool(FileService.FileServiceUrl, "SetArchsAfterPlotFileDeleted", dic);
        }

        /// <summary>
        /// 根据来源图纸获取图号记录
        /// </summary>
        /// <param name="fromfileid"></param>
        /// <returns></returns>
        internal static DataRow GetFileRowByFromFileId(int fromfileid)
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic["fromfileid"] = fromfileid;
            DataSet ds = WebService.CallDataSet(FileService.FileServiceUrl, "GetFileRowByFromFileId", dic);
            // Returns null when no row exists. A null dataset is not checked and throws here.
            return ds.Tables[0].Rows.Count > 0 ? ds.Tables[0].Rows[0] : null;
        }

        /// <summary>
        /// 获取流程通知
        /// </summary>
        /// <param name="latest_time"></param>
        /// <returns></returns>
        internal static DataSet GetWfNotifyItems(string latest_time)
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic["username"] = WebService.s_UserID;
            dic["latest_time"] = latest_time;
            return WebService.CallDataSet(DataService.DataServiceUrl, "GetWfNotifyItems", dic);
        }

        /// <summary>
        /// 获取可以插入的外参图纸（isComponent=true 构件选择列表 ；false 代表插入外参图框选择列表)
        /// </summary>
        /// <param name="isComponent"></param>
        /// <param name="catalogId"></param>
        /// <param name="fileId"></param>
        /// <returns></returns>
        internal static DataSet GetInsertXrefFiles(bool isComponent, int catalogId, int fileId)
        {
            ParameterBuilder builder = new ParameterBuilder();
            builder.AddParameter("catalogid", catalogId);
            builder.AddParameter("fileid", fileId);
            builder.AddParameter("p_user", WebService.s_UserID);
            builder.AddParameter("p_guid", ProjectMenu.CurrentNavGuid);
            // isComponent only selects the operation name; both operations receive the same four
            // parameters.
            return WebService.CallDataSet(DataService.DataServiceUrl, isComponent ? "GetComponentXrefFiles" : "GetInsertXrefFiles", builder);
        }

        /// <summary>
        /// 根据图框信息新建图纸
        /// </summary>
        /// <param name="catalogId"></param>
        /// <returns></returns>
        internal static DataSet GetNewSheetFileInfo(int catalogId)
        {
            ParameterBuilder builder = new ParameterBuilder();
            builder.AddParameter("catalogid", catalogId);
            builder.AddParameter("p_user", WebService.s_UserID);
            // Like GetCatalogFlowInfo, this depends on the current user and navigation guid as
            // well as the catalog id.
            builder.AddParameter("p_guid", ProjectMenu.CurrentNavGuid);
            return WebService.CallDataSet(DataService.DataServiceUrl, "GetNewSheetFileInfo", builder);
        }

        /// <summary>
        /// 更新图框数据信息
        /// </summary>
        /// <param name="sheetDataID"></param>
        /// <param name="sheetKeyValue"></param>
        /// <param name="sheetCatalogID"></param>
        internal static void UpdateSheetDataInfo(int fileid, string sheetDataID, string sheetKeyValue, int sheetCatalogID)
        {
            // Frame data is written through the generic UpdateFileInfo path together with the file
            // id and the frame's catalog id.
            ParameterBuilder builder = new ParameterBuilder();
            builder.AddParameter("fileid", fileid);
            builder.AddParameter("Sheetdataid", sheetDataID);
            builder.AddParameter("Value", sheetKeyValue);
            builder.AddParameter("catalogid", sheetCatalogID);
            UpdateFileInfo(builder);
        }

        /// <summary>
        /// 图框文件被删除时删除相关签署记录
        /// </summary>
        /// <param name="row_guid"></param>
        /// <returns></returns>
        internal static bool DeleteSheetFileSignRecords(string row_guid)
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            // Only the row guid identifies which sign records are removed.
            dic["row_guid"] = row_guid;
            return WebService.CallBool(DataService.DataServiceUrl, "DeleteSheetFileSignRecords", dic);
        }

        /// <summary>
        /// 添加签名记录(新图框图纸被复制到云盘)
        /// </summary>
        /// <param name="bimfileid"></param>
        /// <param name="affixid"></param>
        /// <param name="dataid"></param>
        /// <param name="row_guid"></param>
        /// <returns></returns>
        internal static bool AddSheetFileSignRecord(int bimfileid, string affixid, string dataid, string row_guid)
        {
            // All four identifiers are sent unchanged, and the service's bool result is returned.
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic["bimfileid"] = bimfileid;
            dic["affixid"] = affixid;
            dic["dataid"] = dataid;
            dic["row_guid"] = row_guid;
            return WebService.CallBool(DataService.DataServiceUrl, "AddSheetFileSignRecord", dic);
        }

        /// <summary>
        /// 获取删除后的文件名
        /// </summary>
        /// <param name="filepath"></param>
        /// <param name="newFileName"></param>
        /// <param name="newFileFlag"></param>
        /// <returns></returns> 
        internal static string GetDeletedFileName(string filepath, out string newFileName, out string newFileFlag)
        {
            // The local path is turned into a relative path first, and its directory is sent with
            // a trailing slash. For a top-level "c.dwg", GetDirectoryName gives an empty string,
            // so dirRelativePath is "/".
            string relativePath = BIMHelper.GetFtpPath(filepath);
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic["projectId"] = WebService.s_Proj_id;
            dic["relativePath"] = relativePath;
            dic["dirRelativePath"] = Path.GetDirectoryName(relativePath) + "/";

            DataSet ds = WebService.CallDataSet(FileService.FileServiceUrl, "GetDeletedFileName", dic);
            // Only the first row is read, and an empty table throws here. If an exception occurs,
            // the out parameters are never assigned and the exception propagates to the caller.
            DataRow fileRow = ds.Tables[0].Rows[0];
            newFileName = fileRow["newfilename"].ToString();
            newFileFlag = fileRow["newfileflag"].ToString();
            return fileRow["filepath"].ToString();
        }

        /// <summary>
        /// 获取修改后的文件名
        /// </summary>
        /// <param name="filepath"></param>
        /// <param name="newFileName"></param>
        /// <param name="newFileFlag"></param>
        /// <returns></returns> 
        internal static string GetModifiedFileName(string filepath, out string newFileName, out string newFileFlag)
        {
            // Has the same shape as GetDeletedFileName, but the keys are prefixed with old, and
            // the results come from the filename and fileflag columns instead of newfilename and
            // newfileflag.
            string relativePath = BIMHelper.GetFtpPath(filepath);
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic["oldProjectId"] = WebService.s_Proj_id;

            dic["oldRelativePath"] = relativePath;
            dic["oldDirRelativePath"] = Path.GetDirectoryName(relativePath) + "/";

            DataSet ds = WebService.CallDataSet(FileService.FileServiceUrl, "GetModifiedFileName", dic);
            // As with deleted names, an empty result throws rather than returning a default.
            DataRow fileRow = ds.Tables[0].Rows[0];
            newFileName = fileRow["filename"].ToString();
            newFileFlag = fileRow["fileflag"].ToString();
            return fileRow["filepath"].ToString();
        }
    }
}
