/*
 * Wraps remote data and file service calls for projects, drawing versions, external-reference
 * (xref) links, workflow status, users and catalog updates, plus string and DataTable helpers.
 * Each call packs its arguments into a ParameterBuilder or a name-to-value Dictionary and passes
 * them, with a service URL and a remote method name, to a WebService.Call helper. The CallObject
 * readers map a null reply to null, -1 or false. Project codes and rows are cached per project id
 * in s_StringMap2 and s_RowMap. GetXrefReferences fetches a drawing's flat xref table, and
 * DigXRefs walks it recursively into a name table, using SelectTable to match rows by path.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using SYNEVAN.FenraDex.CADExt;
using System.IO;

namespace SYNEVAN.FenraDex
{
    /// <summary>数据服务通用方法汇总类。
    /// 方法基于本地化方式调用数据服务的webservice
    /// DataUtility.cs
    /// </summary>
    internal static partial class DataUtility
    {
        /// <summary>获取项目的项目负责人
        /// </summary>
        /// <param name="proj_id">项目编号</param>
        /// <returns>项目负责人</returns>
        internal static string GetProjectAuthor(string proj_id)
        {
            ParameterBuilder pb = new ParameterBuilder();
            //以项目ID为参数值
            pb.AddParameter("proj_id", proj_id);

            // Sends only the project id to the data service's GetWorkItem method. A null reply
            // yields null; otherwise the reply's ToString text is returned.
            object obj_result = WebService.CallObject(
                DataService.DataServiceUrl,
                "GetWorkItem", //方法名称
                pb);

            return obj_result == null ? null : obj_result.ToString();//项目负责人
        }

        /// <summary>获取指定项目的编码
        /// </summary>
        /// <param name="proj_id">项目ID</param>
        /// <returns>项目编号</returns>
        internal static string GetProjectCode(string proj_id)
        {
            // Checks the cache first. Once a project id has been asked, its code, even a null one,
            // is served from s_StringMap2 without another service call, so a null result is never
            // asked for again.
            if (s_StringMap2.ContainsKey(proj_id)) return s_StringMap2[proj_id];

            ParameterBuilder pb = new ParameterBuilder();

            pb.AddParameter("proj_id", proj_id);

            object obj_result = WebService.CallObject(
                DataService.DataServiceUrl, //GetProjectCode
                "GetWorkItem",
                pb);

            string projCode = obj_result == null ? null : obj_result.ToString();//项目编号

            // Stores the result, including null, before returning, so later calls for the same id
            // hit the cache check above.
            s_StringMap2[proj_id] = projCode;
            return projCode;
        }

        /// <summary>获取当前项目记录
        /// </summary>
        /// <param name="proj_id">项目编号</param>
        /// <returns>项目记录行</returns>
        internal static DataRow GetProjectRow(string proj_id)
        {
            // Rows already fetched for this project id come straight from s_RowMap.
            if (s_RowMap.ContainsKey(proj_id)) return s_RowMap[proj_id];

            ParameterBuilder pb = new ParameterBuilder();
            pb.AddParameter("proj_id", proj_id);

            DataSet ds = WebService.CallDataSet(
                DataService.DataServiceUrl,//GetProjectRow
                "GetProjectRow",
                pb);

            // Only the first row of the first table is kept. When the reply is null or the table
            // is empty, nothing is cached: this call returns null and the next call for that id
            // asks the service again.
            if (ds != null && ds.Tables[0].Rows.Count > 0)
            {
                s_RowMap[proj_id] = ds.Tables[0].Rows[0];
            }

            return s_RowMap.ContainsKey(proj_id) ? s_RowMap[proj_id] : null;
        }

        /// <summary>获取文件当前版本
        /// </summary>
        /// <param name="fileid">文件ID</param>
        /// <returns>文件版本</returns>
        internal static int GetFileVersion(int fileid)
        {
            ParameterBuilder pb = new ParameterBuilder();
            pb.AddParameter("fileid", fileid);

            object obj_result = WebService.CallObject(
                DataService.DataServiceUrl,//GetFileVersion
                "GetWorkItem",
                pb);

            // A null reply becomes -1, which AddProcessXRefs passes on as the version. Any other
            // reply goes through Convert.ToInt32.
            return obj_result == null ? -1 : Convert.ToInt32(obj_result);//文件版本号
        }

        /// <summary>添加参照图打开的进程记录
        /// </summary>
        /// <param name="fileid">文件 ID</param>
        /// <param name="dataEntity">数据实体</param>
        /// <param name="xRefs"></param>
        internal static void AddProcessXRefs(int fileid, string dataEntity, Dictionary<int, string> xRefs)
        {
            // A null map sends nothing at all, whereas AddFileXRefs still sends an empty reference
            // table in that case.
            if (xRefs == null) return;

            //组装参照表
            DataTable tableref = new DataTable();
            // The two columns are untyped, with one row per map entry holding the referenced file
            // id and its path. The table is serialized to JSON below as the statement parameter.
            tableref.Columns.Add("xreffileid");
            tableref.Columns.Add("refpath");

            foreach (KeyValuePair<int, string> keyValue in xRefs)
            {
                DataRow row = tableref.NewRow();
                row["xreffileid"] = keyValue.Key;
                row["refpath"] = keyValue.Value;

                tableref.Rows.Add(row);
            }

            Dictionary<string, object> pms = new Dictionary<string, object>();
            pms["fileid"] = fileid;
            // Fetches the current version with a separate service call before the insert, so each
            // AddProcessXRefs makes two round trips. A missing version is sent as -1.
            pms["version"] = GetFileVersion(fileid);
            pms["entity"] = dataEntity;
            pms["statement"] = JsonUtil.SerializeObject(tableref);

            // The boolean returned by InsertXRef is not used here.
            WebService.CallBool(
                DataService.DataServiceUrl, //AddProcessXRefs
                "InsertXRef",
                pms);
        }

        /// <summary>记录文件的所有参照对应关系,以便在工作流中进行应用
        /// </summary>
        /// <param name="fileid">图纸文件ID</param>
        /// <param name="xRefs">Key=参照图ID,Value=参照路径</param>
        internal static void AddFileXRefs(int fileid, Dictionary<int, string> xRefs)
        {
            DataTable tableref = new DataTable();
            tableref.Columns.Add("xreffileid");
            tableref.Columns.Add("refpath");

            // The table is sent even when xRefs is null or empty, so the service receives an empty
            // reference list for this file rather than no call at all.
            if (xRefs != null)
            {
                foreach (KeyValuePair<int, string> keyValue in xRefs)
                {
                    DataRow row = tableref.NewRow();
                    row["xreffileid"] = keyValue.Key;
                    row["refpath"] = keyValue.Value;

                    tableref.Rows.Add(row);
                }
            }

            Dictionary<string, object> pms = new Dictionary<string, object>();
            pms["fileid"] = fileid;
            // Only the file id and the JSON table are sent. Unlike AddProcessXRefs, there is no
            // version or entity parameter.
            pms["xreffiles"] = JsonUtil.SerializeObject(tableref);

            WebService.CallBool(
                DataService.DataServiceUrl,//AddFileXRefs
                "InsertXRefFiles",
                pms);
        }

        /// <summary>递归获取中心点图纸的参照图信息
        /// </summary>
        /// <param name="centerDwgPath"></param>
        /// <param name="prjNameDirectory"></param>
        /// <param name="ds"></param>
        /// <param name="fileid"></param>
        /// <param name="depth"></param>
        /// <param name="parentRefFileName"></param>
        /// <param name="xRefNameTable"></param>
        /// <param name="existsIds"></param>
        private static void DigXRefs(string centerDwgPath, string prjNameDirectory, DataSet ds, int fileid, int depth, string parentRefFileName, DataSet xRefNameTable, List<int> existsIds)
        {
            // existsIds records every file id already expanded in this walk. A reference cycle
            // such as A to B to A therefore stops at the second visit instead of recursing
            // forever.
            if (existsIds.Contains(fileid)) return;
            existsIds.Add(fileid);

            // Rows of the flat reference table whose parentreffileid equals this file id are its
            // direct references. For fileid 10 the filter text is parentreffileid=10.
            foreach (DataRow row in ds.Tables[0].Select("parentreffileid=" + fileid.ToString()))
            {
                int reffileid = Convert.ToInt32(row["xreffileid"]);
                // Stored paths are joined to the project directory, so a stored path a\b.dwg under
                // D:\Prj becomes D:\Prj\a\b.dwg, the form that is matched against the fullpath
                // column.
                string refpath = Path.Combine(prjNameDirectory, row["refpath"].ToString());

                // SelectTable compares the whole path text ignoring case, so a reference reached
                // by a second route is found here instead of being added again.
                DataRow[] rowFound = SelectTable(xRefNameTable, "fullpath", refpath);

                // 如果参照图不在点击中图纸的参照中，作为新的记录加入
                if (rowFound.Length > 0)
                {
                    // For a path that is already listed, only its parent, depth and layered name
                    // are overwritten with the current route's values. Its own references are not
                    // walked again from this branch.
                    rowFound[0]["parentrefid"] = parentRefFileName;//其父参照图名称
                    rowFound[0]["depth"] = depth;//从始参照图开始的层次号1、2、3...

                    //参照名称(带层级) 
                    rowFound[0]["xrefname"] = CadUtility.GetXrefName2(xRefNameTable, parentRefFileName, Path.GetFileNameWithoutExtension(refpath), depth);
                }
                else
                {
                    // A new GUID string becomes this reference's name and is also the parent name
                    // passed to its children. Rows are therefore linked by these generated names,
                    // not by file ids.
                    string reffilename = Guid.NewGuid().ToString();

                    DataRow newRefRow2 = xRefNameTable.Tables[0].NewRow();
                    newRefRow2["reffilename"] = reffilename;//参照名称(无层次)
                    newRefRow2["parentrefid"] = parentRefFileName;//其父参照图名称
                    newRefRow2["depth"] = depth;//从始参照图开始的层次号1、2、3...

                    // 从路径去掉项目目录剩下为相对路径
                    newRefRow2["relativepath"] = CadUtility.GetXrefRelativePath(centerDwgPath, ref refpath, prjNameDirectory);
                    // refpath was passed by ref to GetXrefRelativePath on the line above and may
                    // have been changed there. That is why fullpath and filename are assigned
                    // after relativepath, from the path that call leaves.
                    newRefRow2["fullpath"] = refpath;
                    newRefRow2["filename"] = Path.GetFileName(refpath);

                    //参照名称(带层级) 
                    newRefRow2["xrefname"] = CadUtility.GetXrefName2(xRefNameTable, parentRefFileName, Path.GetFileNameWithoutExtension(refpath), depth);

                    //以下清空正式标识列
                    newRefRow2[ParameterNames.IS_PURGED] = 0;
                    newRefRow2[ParameterNames.IS_ERASED] = 0;
                    newRefRow2[ParameterNames.IS_ADJUSTED] = 0;
                    newRefRow2[ParameterNames.IS_INDEXED] = 0;

                    // exists is set to 1 only on new rows; rows found by path keep whatever exists
                    // value they already had.
                    newRefRow2["exists"] = 1;

                    // The row is added before recursing, so deeper references to the same path
                    // find it through SelectTable and are not added twice.
                    xRefNameTable.Tables[0].Rows.Add(newRefRow2);

                    // Children are walked at depth + 1 with this row's GUID as their parent. For
                    // example, a drawing's direct references get depth 1 and a null parent, and
                    // their references get depth 2 with the GUID of the depth-1 row as parent.
                    DigXRefs(centerDwgPath, prjNameDirectory, ds, reffileid, depth + 1, reffilename, xRefNameTable, existsIds);//继续递归
                }
            }
        }

        /// <summary>获取文件的参照深度
        /// </summary>
        /// <param name="fileid"></param>
        /// <returns></returns>
        internal static DataSet GetXrefReferences(int fileid, string dwgFilePath, string prjNameDirectory)
        {
            // A file id below 1 is treated as unknown and resolved from the drawing path and the
            // current project id in WebService.s_Proj_id.
            if (fileid < 1) fileid = GetFileID(dwgFilePath, WebService.s_Proj_id);

            ParameterBuilder pb = new ParameterBuilder();
            pb.AddParameter("fileid", fileid);

            // GetXRefs returns the flat reference table whose xreffileid, refpath and
            // parentreffileid columns DigXRefs reads and filters.
            DataSet ds = WebService.CallDataSet(
                DataService.DataServiceUrl, //GetXrefReferences
                "GetXRefs",
                pb);

            // DigXRefs fills this empty name table. Its first table must have the columns DigXRefs
            // writes, such as fullpath, reffilename, xrefname, depth, exists and the four status
            // flags.
            DataSet dsXrefName = CadUtility.CreateEmptyXrefDataSet();

            // A fresh visited list per call means each GetXrefReferences walk starts with no files
            // marked.
            DigXRefs(dwgFilePath, prjNameDirectory, ds, fileid, 1, null, dsXrefName, new List<int>());//从深度=1开始递归调用

            return dsXrefName;
        }

        /// <summary>获取文件参照记录，只包括该图参照的图号
        /// </summary>
        /// <param name="fileid">图纸 ID</param>
        /// <returns>参照列表</returns>
        internal static DataSet GetFileXRefs(int fileid)
        {
            ParameterBuilder pb = new ParameterBuilder();
            pb.AddParameter("fileid", fileid);

            DataSet ds = WebService.CallDataSet(
                DataService.DataServiceUrl, //GetFileXRefs
                "GetXRefFiles",
                pb);

            return ds;
        }

        /// <summary>获取图纸记录的参照图纸记录
        /// </summary>
        /// <param name="xreffileid"></param>
        /// <returns></returns>
        internal static DataSet GetXRefFiles(int xreffileid)
        {
            ParameterBuilder pb = new ParameterBuilder();
            pb.AddParameter("xreffileid", xreffileid);

            // Sends the id under the parameter name xreffileid, where GetFileXRefs sends fileid.
            // The DataSet reply is returned unchanged and may be null.
            DataSet ds = WebService.CallDataSet(
                DataService.DataServiceUrl,//GetXrefFiles
                "GetXRefFileRef",
                pb);

            return ds;
        }

        /// <summary>检查文件是否在流程中,只要流程启动后未结束
        /// </summary>
        /// <param name="linkFileID">图号ID</param>
        /// <returns>是否在工作流中</returns>
        internal static bool CheckIsInWfProcess(int linkFileID)
        {
            ParameterBuilder pb = new ParameterBuilder();
            pb.AddParameter("fileid", linkFileID);

            object obj_result = WebService.CallObject(
                DataService.DataServiceUrl, //CheckIsInWfProcess
                "CheckUsingInWorkflow",
                pb);

            // Any positive count means the file is in a running process. A null reply, or a value
            // of zero or less, gives false.
            return obj_result != null && Convert.ToInt32(obj_result) > 0;//同一文件存在运行未完成的流程实例
        }

        /// <summary>
        /// Follows the same pattern as CheckIsInWfProcess(int) but asks CheckIsInWfHasCompeted. It
        /// returns true only for a non-null reply greater than zero.
        /// </summary>
        internal static bool CheckIsInWfCompleted(int linkFileID)
        {
            ParameterBuilder pb = new ParameterBuilder();
            pb.AddParameter("fileid", linkFileID);

            object obj_result = WebService.CallObject(
                DataService.DataServiceUrl, //CheckIsInWfProcess
                "CheckIsInWfHasCompeted",
                pb);

            return obj_result != null && Convert.ToInt32(obj_result) > 0;//存在流程有未完成的流程实例
        }

        /// <summary>检查文件是否在流程中,只要流程启动后未结束
        /// </summary>
        /// <param name="prjGuid">项目编号</param>
        /// <param name="destFullPath">完整路径</param>
        /// <returns>文件在流程中</returns>
        internal static bool CheckIsInWfProcess(string prjGuid, string destFullPath)
        {
            ParameterBuilder pb = new ParameterBuilder();
            pb.AddParameter("proj_id", prjGuid);
            pb.AddParameter("destpath", destFullPath);

            // Looks up by project id and destination path rather than by file id. The reply is
            // read the same way: a positive value means true.
            object obj_result = WebService.CallObject(
                DataService.DataServiceUrl, //CheckIsInWfProcess2
                "CheckIsExistsWfProc",
                pb);

            return obj_result != null && Convert.ToInt32(obj_result) > 0;//同一文件存在运行未完成的流程实例
        }

        /// <summary>检查文件是否存在流程,包括已结束的
        /// </summary>
        /// <param name="linkFileID">图号ID</param>
        /// <returns>是否存在流程</returns>
        internal static bool CheckIsExistsFlow(int linkFileID)
        {
            ParameterBuilder pb = new ParameterBuilder();
            pb.AddParameter("fileid", linkFileID);

            object obj_result = WebService.CallObject(
                DataService.DataServiceUrl, //CheckIsExistsFlow
                "FlowIsExits",
                pb);

            return obj_result != null && Convert.ToInt32(obj_result) > 0;//存在流程
        }

        /// <summary>获取指定块名的图档指定关联
        /// </summary>
        /// <param name="blockName">块名</param>
        /// <returns>测试用</returns>
        internal static int GetBlockTemplateID(string blockName)
        {
            ParameterBuilder pb = new ParameterBuilder();
            pb.AddParameter("block_name", blockName);

            object obj_result = WebService.CallObject(
                DataService.DataServiceUrl, //GetBlockTemplateID
                "GetBlockName",
                pb);

            // -1 stands for a null reply.
            return obj_result == null ? -1 : Convert.ToInt32(obj_result);
        }

        internal static string Join(List<int> values)
        {
            // Each integer is turned into a string and the strings are joined with commas. A null
            // list gives null.
            if (values == null) return null;

            List<string> list = new List<string>();
            foreach (int value in values) list.Add(value.ToString());

            return Join(list.ToArray());
        }

        /// <summary>
        /// A null list gives null rather than an empty string.
        /// </summary>
        internal static string Join(List<string> strs)
        {
            if (strs == null) return null;

            return Join(strs.ToArray());
        }

        internal static string Join(List<string> strs, string split_char)
        {
            if (strs == null) return null;

            return Join(strs.ToArray(), split_char);
        }

        /// <summary>串联字符串数组
        /// </summary>
        /// <param name="strs">字符串数组</param>
        /// <param name="split_char">分隔符</param>
        /// <returns>串联字符串</returns>
        internal static string Join(string[] strs, string split_char)
        {
            // sb stays null for a null or empty array, so the result is null, not an empty string.
            // Callers that send id lists therefore send null for an empty list.
            StringBuilder sb = null;

            if (strs != null && strs.Length > 0)
            {
                sb = new StringBuilder();

                foreach (string str in strs)
                {
                    // The separator is added only after text has been written, so leading empty
                    // strings produce no separator: {"", "b", "c"} gives b,c, while {"a", "", "c"}
                    // gives a,,c.
                    if (sb.Length > 0) sb.Append(split_char);
                    sb.Append(str);
                }
            }

            return sb == null ? null : sb.ToString();
        }

        /// <summary>串联字符串数组
        /// </summary>
        /// <param name="strs">字符串数组</param>
        /// <returns>串联字符串</returns>
        internal static string Join(string[] strs)
        {
            return Join(strs, ",");
        }

        internal static List<string> Split(string str)
        {
            return Split(str, ',');
        }

        /// <summary>析分字符串
        /// </summary>
        /// <param name="str">字符串</param>
        /// <param name="split_char">分隔符</param>
        /// <returns>字符串数组</returns>
        internal static List<string> Split(string str, char split_char)
        {
            List<string> list = new List<string>();

            // Null or empty input yields an empty list, never null.
            if (!string.IsNullOrEmpty(str))
            {
                foreach (string ele in str.Split(split_char))
                {
                    // Pieces are trimmed and blank ones dropped, so " a, ,b " becomes [a, b].
                    string v = ele.Trim();

                    if (!string.IsNullOrEmpty(v)) list.Add(v);
                }
            }

            return list;
        }

        /// <summary>检查指定的计划是否存在
        /// </summary>
        /// <param name="taskid">计划ID</param>
        /// <returns>计划是否存在</returns>
        internal static bool ExistGanttTask(int taskid)
        {
            Dictionary<string, object> pms = new Dictionary<string, object>();
            pms["taskid"] = taskid;

            // Any positive reply means the task record exists; a null reply gives false.
            object obj_result = WebService.CallObject(
                DataService.DataServiceUrl, //ExistGanttTask
                "GetGanttTask",
                pms);

            return obj_result != null && Convert.ToInt32(obj_result) > 0;//存在计划记录
        }

        /// <summary>更新文件禁用信息
        /// </summary>
        /// <param name="fileid">文件ID,无效文件ID秘密更新所有文件</param>
        /// <param name="disabled">是否禁用</param>
        internal static void UpdateFileDisabled(int fileid, bool disabled)
        {
            Dictionary<string, object> pms = new Dictionary<string, object>();
            pms["fileid"] = fileid;
            pms["disabled"] = disabled ? 1 : 0;

            // The reply is not read, so this overload returns nothing to the caller.
            WebService.CallObject(
                DataService.DataServiceUrl,//UpdateFileDisabled
                "ModifyDwgStatus",
                pms);
        }

        /// <summary>更新文件禁用信息
        /// </summary>
        /// <param name="fileid">文件ID,无效文件ID秘密更新所有文件</param>
        /// <param name="disabled">是否禁用</param>
        /// <param name="isHidden">是否隐藏</param>
        internal static void UpdateFileDisabled(int fileid, bool disabled, bool isHidden)
        {
            ParameterBuilder pb = new ParameterBuilder();
            pb.AddParameter("fileid", fileid);
            // catalogid is sent as 0 alongside the file id, and both flags are sent as 1 or 0.
            pb.AddParameter("catalogid", 0);
            pb.AddParameter("disabled", disabled ? 1 : 0);
            pb.AddParameter("is_hidden", isHidden ? 1 : 0);

            UpdateFileInfo(pb);
        }

        /// <summary>获取指定图号或目录下的图纸或图号个数
        /// </summary>
        /// <param name="catalogids">图号或目录下</param>
        /// <returns>图纸或图号的个数</returns>
        internal static int GetFileCount(List<int> catalogids)
        {
            List<string> list = new List<string>();

            // The ids are turned into a comma list such as 3,7,9. An empty list makes Join return
            // null, so ids is then sent as null.
            foreach (int catalogid in catalogids)
            {
                list.Add(catalogid.ToString());
            }

            Dictionary<string, object> pms = new Dictionary<string, object>();
            pms["ids"] = Join(list.ToArray(), ",");

            // This call goes to the file service URL, not the data service.
            return WebService.CallInt(
                FileService.FileServiceUrl,//GetFileCount
                "GetFileCount1",
                pms);
        }

        /// <summary>获取文件对应的图号ID
        /// </summary>
        /// <param name="fileid"></param>
        /// <returns></returns>
        internal static int GetLinkFileID(int fileid)
        {
            Dictionary<string, object> pms = new Dictionary<string, object>();
            pms["fileid"] = fileid;

            return WebService.CallInt(
                FileService.FileServiceUrl,//GetLinkFileID
                "GetLinkFileID",
                pms);
        }

        /// <summary>从附件记录中获取关联的图号ID
        /// </summary>
        /// <param name="affixRow"></param>
        /// <returns></returns>
        internal static int GetLinkFileID(DataRow affixRow)
        {
            // -1 is returned when none of the three columns holds a value.
            int linkFileID = -1;

            // The columns are tried in the order matchfileid, xreffileids, fileid, and the first
            // one present and not DBNull wins. A row with matchfileid DBNull and xreffileids 42
            // gives 42.
            if (affixRow.Table.Columns.Contains("matchfileid") && affixRow["matchfileid"] != DBNull.Value && affixRow["matchfileid"] != null)
            {
                linkFileID = Convert.ToInt32(affixRow["matchfileid"]);
            }
            else if (affixRow.Table.Columns.Contains("xreffileids") && affixRow["xreffileids"] != DBNull.Value && affixRow["xreffileids"] != null)
            {
                linkFileID = Convert.ToInt32(affixRow["xreffileids"]);
            }
            else if (affixRow.Table.Columns.Contains("fileid") && affixRow["fileid"] != DBNull.Value && affixRow["fileid"] != null)
            {
                linkFileID = Convert.ToInt32(affixRow["fileid"]);
            }

            return linkFileID;
        }

        /// <summary>从附件记录中获取关联的图号ID
        /// </summary>
        /// <param name="affixRow"></param>
        /// <returns></returns>
        internal static int GetLinkFileID2(DataRow affixRow)
        {
            int linkFileID = GetLinkFileID(affixRow);

            // Falls back to a service lookup only when the row gave no id of 1 or more and a
            // refarferfileid column exists. That value is converted with Convert.ToInt32 and sent
            // to GetLinkFileID(int).
            if (linkFileID < 1 && affixRow.Table.Columns.Contains("refarferfileid"))
            {
                linkFileID = GetLinkFileID(Convert.ToInt32(affixRow["refarferfileid"]));
            }

            return linkFileID;
        }

        /// <summary>从附件记录中获取关联的图号ID
        /// </summary>
        /// <param name="affixRow"></param>
        /// <returns></returns>
        internal static int GetLinkFileVersionNo(DataRow affixRow)
        {
            // -1 is returned when the Version column is missing or holds DBNull.
            int versionNo = -1;

            if (affixRow.Table.Columns.Contains("Version") && affixRow["Version"] != DBNull.Value && affixRow["Version"] != null)
            {
                versionNo = Convert.ToInt32(affixRow["Version"]);
            }

            return versionNo;
        }

        /// <summary>获取启动流程记录集
        /// </summary>
        /// <param name="dataid">参照图纸文件名称</param>
        /// <returns>启动流程记录集</returns>
        internal static DataSet GetStartWorkItemFlows(string dataid)
        {
            // A null or empty data id returns null without any service call.
            if (string.IsNullOrEmpty(dataid)) return null;

            Dictionary<string, object> pms = new Dictionary<string, object>();
            pms["dataid"] = dataid;

            return WebService.CallDataSet(
                DataService.DataServiceUrl,//GetStartWorkItemFlows
                "GetXrefDataIDInWF",
                pms);
        }

        /// <summary>获取参照图的人员记录集
        /// </summary>
        /// <param name="xreffileids">参照图ID</param>
        /// <param name="xrefUserIds">参照图人员信息</param>
        /// <returns>人员记录集</returns>
        internal static DataSet GetXrefFileRefUsers(List<string> xreffileids, ref Dictionary<string, List<string>> xrefUserIds)
        {
            // A null map is replaced by a new one, which reaches the caller through ref.
            if (xrefUserIds == null) xrefUserIds = new Dictionary<string, List<string>>();

            DataSet ds = GetXrefFileRefUsers(xreffileids);

            // On a null reply or an empty first table, the map gets no new entries and the reply
            // is returned as it is.
            if (ds == null || ds.Tables[0].Rows.Count == 0) return ds;

            foreach (string xrefFileID in xreffileids)
            {
                List<string> userIds = new List<string>();

                // Each id goes into a filter text such as xreffileid=15, and the Contains check
                // below keeps each user id once. An id with no matching rows still gets an empty
                // list, which replaces any earlier entry for it.
                foreach (DataRow row in ds.Tables[0].Select("xreffileid=" + xrefFileID))
                {
                    string user_id = row["user_id"].ToString();
                    if (!userIds.Contains(user_id)) userIds.Add(user_id);
                }

                xrefUserIds[xrefFileID] = userIds;
            }

            return ds;
        }

        /// <summary>获取参照文件人员编码
        /// </summary>
        /// <param name="xreffileid">参照文件ID</param>
        /// <returns>参照文件人员编码</returns>
        internal static List<string> GetXrefFileRefUsers2(int xreffileid)
        {
            List<string> xreffileids = new List<string>();
            xreffileids.Add(xreffileid.ToString());

            return GetXrefFileRefUsers2(xreffileids);
        }

        /// <summary>获取参照文件人员编码
        /// </summary>
        /// <param name="xreffileids">参照文件ID列表</param>
        /// <returns>参照文件人员编码</returns>
        internal static List<string> GetXrefFileRefUsers2(List<string> xreffileids)
        {
            List<string> users = new List<string>();

            // Unlike the ref overload, user ids are collected from every row without removing
            // duplicates, so a user linked to two ids appears twice.
            DataSet ds = GetXrefFileRefUsers(xreffileids);

            foreach (DataRow row in ds.Tables[0].Rows)
            {
                users.Add(row["user_id"].ToString());
            }

            return users;
        }

        /// <summary>获取指定参照图关联的人员列表
        /// </summary>
        /// <param name="xreffileids">参照图ID</param>
        /// <returns>人员列表</returns>
        internal static DataSet GetXrefFileRefUsers(List<string> xreffileids)
        {
            //获取工作流中图纸编号对应的参照图纸集合（有些图图纸名称不是图号DWG）
            Dictionary<string, object> pms = new Dictionary<string, object>();
            // The ids go as one comma-separated string through Join; a null list sends null.
            pms["xreffileids"] = Join(xreffileids);

            return WebService.CallDataSet(
                DataService.DataServiceUrl,//GetXrefFileRefUsers
                "GetXRefFileRefUsers",
                pms);
        }

        internal static bool DeleteFileXRefs(int xreffileid)
        {
            ParameterBuilder pb = new ParameterBuilder();
            pb.AddParameter("xreffileid", xreffileid);

            // Returns the service's boolean reply directly.
            return WebService.CallBool(
                DataService.DataServiceUrl,//DeleteFileXRefs
                "DeleteFileReferences",
                pb);
        }

        /// <summary>按图号ID更新图号记录
        /// </summary>
        /// <param name="pb">参数集</param>
        /// <returns>是否成功</returns>
        internal static bool UpdateCatalogInfo(ParameterBuilder pb)
        {
            // Sends the caller's parameter set to the file service unchanged.
            // UpdateCatalogNodeType, for example, fills it with catalogid and nodetype.
            return WebService.CallBool(
                    FileService.FileServiceUrl, //UpdateCatalogInfo
                    "UpdateCatalogInfo",
                    pb);
        }

        /// <summary>更改图号类型
        /// </summary>
        /// <param name="catalogid">图号ID</param>
        /// <param name="nodetype">数据类型</param>
        /// <returns>是否成功</returns>
        internal static bool UpdateCatalogNodeType(int catalogid, string nodetype)
        {
            ParameterBuilder pb = new ParameterBuilder();
            pb.AddParameter("catalogid", catalogid);
            pb.AddParameter("nodetype", nodetype);

            return UpdateCatalogInfo(pb);
        }

        /// <summary>
        /// Defaults to exact, case-insensitive matching on the first table.
        /// </summary>
        internal static DataRow[] SelectTable(DataSet ds, string selectField, string selectValue)
        {
            return SelectTable(ds, selectField, selectValue, false);
        }

        internal static DataRow[] SelectTable(DataTable dt, string selectField, string selectValue)
        {
            return SelectTable(dt, selectField, selectValue, false);
        }

        /// <summary>
        /// Only the first table of the DataSet is searched.
        /// </summary>
        internal static DataRow[] SelectTable(DataSet ds, string selectField, string selectValue, bool isContains)
        {
            return SelectTable(ds.Tables[0], selectField, selectValue, isContains);
        }

        internal static DataRow[] SelectTable(DataTable dt, string selectField, string selectValue, bool isContains)
        {
            List<DataRow> rows = new List<DataRow>();

            // An empty table or a missing column gives an empty array, not null.
            if (dt.Rows.Count > 0 && dt.Columns.Contains(selectField))
            {
                foreach (DataRow row in dt.Rows)
                {
                    // Each cell is compared as text, so DBNull becomes an empty string. In
                    // contains mode an empty search value matches every row, because IndexOf of an
                    // empty string returns 0.
                    string value = row[selectField].ToString();

                    if (isContains)
                    {
                        if (value.IndexOf(selectValue, StringComparison.OrdinalIgnoreCase) > -1) rows.Add(row);
                    }
                    else
                    {
                        // Exact mode ignores case, so D:\Prj\A.dwg matches d:\prj\a.dwg; contains
                        // mode with a.dwg matches that row too.
                        if (value.Equals(selectValue, StringComparison.OrdinalIgnoreCase)) rows.Add(row);
                    }
                }
            }

            return rows.ToArray();
        }

        /// <summary>
        /// The casts to string and object pick the five-argument SelectDrawings overload, with both
        /// extra arguments null.
        /// </summary>
        internal static List<DataRow> SelectDrawings(DataTable dt, string drawingName, string drawingNo)
        {
            return SelectDrawings(dt, drawingName, drawingNo, (string)null, (object)null);
        }
    }
}
