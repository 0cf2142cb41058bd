/*
 * Static helpers that read and write project data through remote service calls: seal records, file
 * logs and ids, catalogs and file lists, signature-conflict checks and configuration values.
 * Almost every method fills a ParameterBuilder or a dictionary with named values and passes it,
 * with a service URL and a procedure name, to one of the WebService Call methods. The DataSet
 * results come back unchanged or are reduced to a first row, an id, a count or a list. Most write
 * methods first check DsnConfig.DSNBIMConfig and do nothing when it is set. The current user and
 * project come from WebService.s_UserID and WebService.s_Proj_id, so those must be set before the
 * calls that use them.
 */
using System;
using System.Windows.Forms;
using AcGe = Autodesk.AutoCAD.Geometry;
using AcAp = Autodesk.AutoCAD.ApplicationServices;
using AcDb = Autodesk.AutoCAD.DatabaseServices;
using AcCm = Autodesk.AutoCAD.Colors;
using AcGi = Autodesk.AutoCAD.GraphicsInterface;
using AcEd = Autodesk.AutoCAD.EditorInput;
using AcBr = Autodesk.AutoCAD.BoundaryRepresentation;
using System.Collections.Generic;
using System.Text;
using System.Data;
using SYNEVAN.FenraDex;

namespace SYNEVAN.FenraDex
{
    internal static partial class DataUtility
    {
        //更新印章字典数据
        internal static void SaveSealDic(string sealid, string sealname, string affixid, bool checkflag,string certAffixid,string certPwd,string purpose)
        {
            // When DSNBIMConfig is set nothing is written, so no seal record is created or
            // changed.
            if(DsnConfig.DSNBIMConfig)
                return;
            ParameterBuilder param = new ParameterBuilder();
            param.AddParameter("Sealid", sealid);
            param.AddParameter("Sealname", sealname);
            param.AddParameter("Affixid", affixid);
            // The flag is sent as 1 or 0 rather than as a bool.
            param.AddParameter("Checkflag", checkflag ? 1 : 0);
            param.AddParameter("User_id", WebService.s_UserID);
            param.AddParameter("Certaffixid", certAffixid);
            param.AddParameter("Certpwd", certPwd);
            // A null or empty purpose is replaced by a fixed default text, so the stored purpose
            // is never empty.
            param.AddParameter("Purpose", string.IsNullOrEmpty(purpose) ? "文件盖章" : purpose);

            // ExistSealDic is queried first, so every save costs two remote calls, and the result
            // picks the update or the insert procedure with the same parameter set.
            if (ExistSealDic(sealid))  //更新条件中并未包含secret_key，用于控制谁有权利修改印章信息
            {
                WebService.CallBool(DataService.DataServiceUrl, "CDExistsSealUpdate", param);
            }
            else
            {
                WebService.CallBool(DataService.DataServiceUrl, "CDExistsSealInsert", param);
            }
        }

        /// <summary>
        /// Stores only the certificate attachment id for a seal, choosing update or insert by
        /// whether the seal record already exists, like SaveSealDic.
        /// </summary>
        internal static void SaveSealPfx(string sealid, string certAffixid)
        {
            ParameterBuilder param = new ParameterBuilder();
            param.AddParameter("Sealid", sealid);
            param.AddParameter("Certaffixid", certAffixid);


            if (ExistSealDic(sealid))
            {
                WebService.CallBool(DataService.DataServiceUrl, "CDExistsSealUpdateCert", param);
            }
            else
            {
                WebService.CallBool(DataService.DataServiceUrl, "CDExistsSealInsertCert", param);
            }
        }

        /// <summary>
        /// Saves every row of the first table as a seal record and then calls SaveSealInPropertyDic
        /// with the row's cell_id and seal code, so each row costs several remote calls.
        /// </summary>
        internal static void SaveSealsDic(DataSet ds)
        {
            if (DsnConfig.DSNBIMConfig)
                return;

            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                // A DBNull IsDefault counts as unchecked instead of failing the conversion.
                bool checkflag = (dr["IsDefault"] != DBNull.Value && Convert.ToBoolean(dr["IsDefault"]));
                // The purpose column is optional in the incoming table; when it is absent, null is
                // passed and SaveSealDic substitutes its default purpose.
                string purpose=dr.Table.Columns.Contains("purpose")?dr["purpose"].ToString():null;
                SaveSealDic(dr["SealCode"].ToString(), dr["SealFileName"].ToString(), dr["signaffixid"].ToString(), checkflag, dr["CertFile"].ToString(), dr["CertPwd"].ToString(),purpose);
                SaveSealInPropertyDic(dr["cell_id"].ToString(), dr["SealCode"].ToString());
            }
        }
        /// <summary>
        /// Writes one file log entry; any exception is written to Log and swallowed, so logging
        /// never stops the caller's operation.
        /// </summary>
        internal static void AddFileLog(int fileid, int worktype,string fullname)
        {
            if (DsnConfig.DSNBIMConfig)
                return;

            try
            {
                ParameterBuilder param = new ParameterBuilder();
                // File and project ids are sent only for a real file id; with fileid 0 or less,
                // only worktype, name and user are logged.
                if (fileid > 0)
                {
                    // For a real file, a worktype below 1 is raised to 1, e.g. fileid 12 with
                    // worktype 0 logs worktype 1, while fileid 0 with worktype 0 keeps 0.
                    if (worktype < 1)
                    {
                        worktype = 1;
                    }
                    param.AddParameter("File_ID", fileid);
                    param.AddParameter("Proj_id", WebService.s_Proj_id);
                }
                param.AddParameter("Worktype", worktype);
                param.AddParameter("Fullname", fullname);
                param.AddParameter("User_Id", WebService.s_UserID);
                WebService.CallBool(DataService.DataServiceUrl, "CDBIMFileLogInsert", param);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }

        /// <summary>
        /// Returns -1 when DSNBIMConfig is set, when either argument is null or empty, or when the
        /// service returns null; otherwise the service value converted to int.
        /// </summary>
        internal static int GetFileID(string ftppath, string prjguid)
        {
            if (DsnConfig.DSNBIMConfig)
                return -1;

            if (string.IsNullOrEmpty(ftppath))
            {
                return -1;
            }
            if (string.IsNullOrEmpty(prjguid))
            {
                //无ProjectGuid则不允许保存到BIM库，返回-1
                return -1;
            }
            int procResult = -1;
            // The path is normalized by BIMHelper.GetFtpPath before lookup, so callers may pass it
            // in the form that method accepts rather than the stored form.
            ftppath = BIMHelper.GetFtpPath(ftppath);
            ParameterBuilder param = new ParameterBuilder();
            param.AddParameter("full_name", ftppath);
            param.AddParameter("project_guid", prjguid);
            object val = WebService.CallObject(FileService.FileServiceUrl, "CDBIMFileGetIDByFullName", param);
            if (val != null)
            {
                procResult = Convert.ToInt32(val);
            }
            return procResult;

        }

        /// <summary>
        /// GetCatalogList, GetCatalogList2 and GetCatalogList3 send the same parent id but to three
        /// different procedures, so their result columns can differ.
        /// </summary>
        internal static DataSet GetCatalogList(int pcatalogID)
        {
            ParameterBuilder param = new ParameterBuilder();
            param.AddParameter("Pcatalog_ID", pcatalogID);
            return WebService.CallDataSet(DataService.DataServiceUrl, "CDBIMFileCatalogGetList", param);
        }
        internal static DataSet GetCatalogList2(int pcatalogID)
        {
            ParameterBuilder param = new ParameterBuilder();
            param.AddParameter("Pcatalog_ID", pcatalogID);
            return WebService.CallDataSet(DataService.DataServiceUrl, "CDBIMGetCatalogList", param);
        }

        internal static DataSet GetCatalogList3(int pcatalogID)
        {
            ParameterBuilder param = new ParameterBuilder();
            param.AddParameter("Pcatalog_ID", pcatalogID);
            return WebService.CallDataSet(DataService.DataServiceUrl, "CDBIMGetCatalogList3", param);
        }

        internal static DataSet GetCatalogInfo(int catalogID)
        {
            ParameterBuilder param = new ParameterBuilder();
            param.AddParameter("Catalog_id", catalogID);
            return WebService.CallDataSet(DataService.DataServiceUrl, "CDBIMCatalogGetInfo", param);
        }
        /// <summary>
        /// The catalog name is looked up with a trailing backslash, e.g. "Design\Sheets" is sent as
        /// "Design\Sheets\"; a path that already ends in one is sent unchanged.
        /// </summary>
        internal static DataSet GetCatalogInfo(string prjGuid, string fullPath)
        {
            if (!fullPath.EndsWith("\\"))
            {
                fullPath += "\\";
            }
            ParameterBuilder param = new ParameterBuilder();
            param.AddParameter("ProjectGuid", prjGuid);
            param.AddParameter("Cata_name", fullPath);
            return WebService.CallDataSet(DataService.DataServiceUrl, "CDBIMCatalogGetInfo2", param);
        }
        /// <summary>
        /// Each GetCatalogRow and GetFileRow overload returns the first row of the first table, or
        /// null when the DataSet is null or that table has no rows.
        /// </summary>
        internal static DataRow GetCatalogRow(int catalogID)
        {
            DataSet ds = GetCatalogInfo(catalogID);
            return ds == null || ds.Tables[0].Rows.Count <= 0 ? null : ds.Tables[0].Rows[0];
        }
        internal static DataRow GetCatalogRow(string prjGuid, string fullPath)
        {
            DataSet ds = GetCatalogInfo(prjGuid, fullPath);
            return ds == null || ds.Tables[0].Rows.Count <= 0 ? null : ds.Tables[0].Rows[0];
        }
        internal static DataRow GetFileRow(int fileID)
        {
            DataSet ds = GetFileData4(fileID);
            return ds == null || ds.Tables[0].Rows.Count <= 0 ? null : ds.Tables[0].Rows[0];
        }
        internal static DataRow GetFileRow(string prjguid, string fullpath, bool includeDisabled)
        {
            DataSet ds = GetFileData5(prjguid, fullpath, includeDisabled);
            return ds == null || ds.Tables[0].Rows.Count <= 0 ? null : ds.Tables[0].Rows[0];
        }

        /// <summary>
        /// Returns -1 when no file row is found, otherwise the Vers column as int, so -1 cannot be
        /// confused with a real version read from the row.
        /// </summary>
        internal static int GetFileVersion(string prjguid, string fullpath, bool includeDisabled)
        {
            DataRow dr = GetFileRow(prjguid, fullpath, includeDisabled);
            return dr == null ? -1 : Convert.ToInt32(dr["Vers"]);
        }

        internal static string GetCadFileName(int fileid)
        {
            ParameterBuilder param = new ParameterBuilder();
            param.AddParameter("File_id", fileid);
            object val = WebService.CallObject(FileService.FileServiceUrl, "CDBIMFileGetName", param);
            // A null service result gives null rather than an empty string.
            return val == null ? null : val.ToString();
        }

        /// <summary>
        /// True when the service counts at least one file with this name in the catalog.
        /// </summary>
        internal static bool ExitsCadFile(int catalogID, string fileName)
        {
            ParameterBuilder param = new ParameterBuilder();
            param.AddParameter("Catalog_id", catalogID);
            param.AddParameter("File_name", fileName);
            return WebService.CallInt(FileService.FileServiceUrl, "CDBIMFileExitsCount", param) > 0;
        }
        internal static void UpdateTemplateCorpNameSortNum(string corpName,int sortnumber)
        {
            ParameterBuilder param = new ParameterBuilder();
            param.AddParameter("sortnumber", sortnumber);
            param.AddParameter("Corp_name", corpName);
            WebService.CallBool(DataService.DataServiceUrl, "CDCATTemplateCorpNameUpdate", param);
        }

        /// <summary>
        /// 获取节点构件
        /// </summary>
        /// <param name="prjguid">ProjectGuid</param>
        /// <param name="catalog_ftp_path">catalog_FTP_path</param>
        internal static DataSet GetFileList(string prjguid, string catalog_ftp_path, string creator)
        {
            ParameterBuilder param = new ParameterBuilder();
            param.AddParameter("Catalog_FTP_path", catalog_ftp_path);
            param.AddParameter("ProjectGuid", prjguid);
            param.AddParameter("Creator", creator);
            return WebService.CallDataSet(DataService.DataServiceUrl, "CDBIMFileGetListByName2", param);
        }

        /// <summary>
        /// Copies values only for columns whose names exist in both tables; columns only in the
        /// target keep their values and columns only in the source are ignored.
        /// </summary>
        internal static void CopyDataRow(DataRow fromRow, DataRow toRow)
        {
            foreach (DataColumn dc in fromRow.Table.Columns)
            {
                if (toRow.Table.Columns.Contains(dc.ColumnName))
                {
                    toRow[dc.ColumnName] = fromRow[dc.ColumnName];
                }
            }
        }

        internal static DataSet GetFileMenuDefs()
        {
            ParameterBuilder param = new ParameterBuilder();
            return WebService.CallDataSet(DataService.DataServiceUrl, "CDBIMFileMenuGet", param);
        }

        /// <summary>
        /// 校验目录名称是否存在
        /// </summary>
        internal static bool CheckIsExistsCatalogName(int catalogid, string catalogName)
        {
            ParameterBuilder param = new ParameterBuilder();
            param.AddParameter("Catalog_id", catalogid);
            param.AddParameter("Catalog_name", catalogName);
            object val = WebService.CallObject(DataService.DataServiceUrl, "CDBIMCatalogGetCount", param);
            // Convert.ToInt32 turns a null result into 0, so a missing count is read as no such
            // catalog name.
            return Convert.ToInt32(val) > 0;
        }

        /// <summary>
        /// 已经被上传签名的文件不允许被修改(用于文件有修改时，判断该用户在上传文件时是否存在有签名的记录)
        /// </summary>
        internal static bool CheckExistSignFile1(List<string> userids, out string strMessage)
        {
            strMessage = null;
            StringBuilder sb = new StringBuilder();
            List<string> useridsExist = new List<string>();
            foreach (string userid in userids)
            {
                // Duplicate ids are skipped, so a user appears at most once in the message and is
                // queried at most once.
                if (!useridsExist.Contains(userid))
                {
                    useridsExist.Add(userid);
                    bool result = CheckExistSignFile1(userid);
                    if (!result)
                    {
                        string username = GetUserName(userid);
                        // Names are comma-joined, e.g. two failing users A and B give "A,B" inside
                        // the message.
                        if (sb.Length > 0)
                        {
                            sb.Append(",");
                        }
                        sb.Append(username);
                    }
                }
            }
            // strMessage stays null when the result is true and holds the conflict text when it is
            // false.
            if (sb.Length > 0)
            {
                strMessage = "您对文件的修改与" + sb.ToString() + "使用印章的文件存在冲突不允许上传修改";
            }
            return sb.Length == 0;
        }


        /// <summary>
        /// 已经被上传签名的文件不允许被修改 (用于文件有修改时，判断该用户在上传文件时是否存在有签名的记录)
        /// </summary>
        internal static bool CheckExistSignFile1(string userid)
        {
            // True when the service count is above zero; a null result converts to 0 and gives
            // false.
            ParameterBuilder param = new ParameterBuilder();
            param.AddParameter("userID", userid);
            object val = WebService.CallObject(DataService.DataServiceUrl, "CDBIMSignConflict", param);
            return Convert.ToInt32(val) > 0;
        }

        /// <summary>
        /// Same flow as the list overload of CheckExistSignFile1, but uses the CheckExistSignFile2
        /// single-user check and a message about deleting files.
        /// </summary>
        internal static bool CheckExistSignFile2(List<string> userids, out string strMessage)
        {
            strMessage = null;
            StringBuilder sb = new StringBuilder();
            List<string> useridsExist = new List<string>();
            foreach (string userid in userids)
            {
                if (!useridsExist.Contains(userid))
                {
                    useridsExist.Add(userid);
                    bool result = CheckExistSignFile2(userid);
                    if (!result)
                    {
                        string username = GetUserName(userid);
                        if (sb.Length > 0)
                        {
                            sb.Append(",");
                        }
                        sb.Append(username);
                    }
                }
            }
            if (sb.Length > 0)
            {
                strMessage = sb.ToString() + "已经使用过印章的文件不允许被删除，您的操作不被允许";
            }
            return sb.Length == 0;
        }


        internal static bool CheckExistSignFile2(string userid)
        {
            ParameterBuilder param = new ParameterBuilder();
            param.AddParameter("userID", userid);
            // Queries a separate procedure from CheckExistSignFile1; a null result converts to 0
            // and gives false.
            object val = WebService.CallObject(DataService.DataServiceUrl, "CDBIMSignConflict2", param);
            return Convert.ToInt32(val) > 0;
        }

        internal static string GetUserSignAffixID(string userID)
        {
            ParameterBuilder param = new ParameterBuilder();
            param.AddParameter("user_id", userID);
            DataSet ds = WebService.CallDataSet(DataService.DataServiceUrl, "CDEXISTSSealGetList", param);
            // Returns the affixid of the first seal row for the user, or null when the list is
            // empty.
            return ds.Tables[0].Rows.Count > 0 ? ds.Tables[0].Rows[0]["affixid"].ToString() : null;
        }


        /// <summary>
        /// Picks the user's signature attachment for a given spec name, falling back to the row for
        /// a fixed general spec name, and returns null when neither row exists.
        /// </summary>
        internal static string GetUserSignAffixID(string userID, string specName)
        {
            string affixid = null;
            ParameterBuilder param = new ParameterBuilder();
            param.AddParameter("user_id", userID);
            using (DataSet ds = WebService.CallDataSet(DataService.DataServiceUrl, "CDEXISTSSealGetList2", param))
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    // Single quotes are doubled for the DataTable.Select filter, e.g. O'Brien
                    // becomes 'O''Brien'; a null spec name is matched as an empty string.
                    DataRow[] rows = ds.Tables[0].Select(string.Format("spec_name='{0}'", (specName ?? string.Empty).Replace("'", "''")));
                    if (rows.Length > 0)
                    {
                        affixid = rows[0]["affix_id"].ToString();
                    }
                    // The fallback also applies when a matching row exists but its affix_id is
                    // empty.
                    if (string.IsNullOrEmpty(affixid))
                    {
                        rows = ds.Tables[0].Select("spec_name='非注册师通用签字'");
                        if (rows.Length > 0)
                        {
                            affixid = rows[0]["affix_id"].ToString();
                        }
                    }
                }
            }
            return affixid;
        }

        internal static DataSet GetFileAffixids(int fileid)
        {
            ParameterBuilder param = new ParameterBuilder();
            param.AddParameter("file_id", fileid);
            return WebService.CallDataSet(FileService.FileServiceUrl, "CDBIMFileGetAllAffixID", param);
        }

        internal static DataSet GetAllCatalogs(int catalogID)
        {
            ParameterBuilder param = new ParameterBuilder();
            param.AddParameter("catalog_id", catalogID);
            return WebService.CallDataSet(FileService.FileServiceUrl, "CDBIMCatalogGetAllChildrenID", param);
        }

        internal static DataSet GetCadFiles(int catalogid)
        {
            ParameterBuilder param = new ParameterBuilder();
            param.AddParameter("catalog_id", catalogid);
            return WebService.CallDataSet(FileService.FileServiceUrl, "CDBIMGetFileIDListByCatalogID", param);
        }

        /// <summary>
        /// Merges the file lists of several catalogs: the first catalog's DataSet becomes the
        /// result and the rows of each later one are imported into its first table; an empty list
        /// returns null.
        /// </summary>
        internal static DataSet GetCadFiles(List<int> catalogids)
        {
            DataSet ds = null;
            foreach (int catalogid in catalogids)
            {
                DataSet dsChild = GetCadFiles(catalogid);
                if (ds == null)
                {
                    ds = dsChild;
                }
                else
                {
                    foreach (DataRow dr in dsChild.Tables[0].Rows)
                    {
                        ds.Tables[0].ImportRow(dr);
                    }
                }
            }
            return ds;
        }

        /// <summary>
        /// Callers must pass at least one catalog id, because the merged DataSet is used without a
        /// null check.
        /// </summary>
        internal static List<string> GetCadFileIds(List<int> catalogids)
        {
            List<string> fileids = new List<string>();
            var ds = GetCadFiles(catalogids);
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                fileids.Add(dr["File_ID"].ToString());
            }
            return fileids;
        }

        /// <summary>
        /// Deletion is done by setting Status to 0 through UpdateFileInfo rather than by removing
        /// the record, and the result comes from UpdateFileInfo.
        /// </summary>
        internal static bool DeleteCadFile(int fileID, ref string errorMessage)
        {
            ParameterBuilder param = new ParameterBuilder();
            param.AddParameter("Status", 0);
            param.AddParameter("File_id", fileID);
            return UpdateFileInfo(param);
        }

        /// <summary>
        /// Sends the new name through a plain dictionary instead of a ParameterBuilder and returns
        /// true regardless of the service call's result.
        /// </summary>
        internal static bool RenameCadFile(int fileID, string fileName, ref string errorMessage)
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic["File_id"] = fileID;
            dic["File_name"] = fileName;
            WebService.CallBool(FileService.FileServiceUrl, "CDBIMFileUpdateName", dic);
            return true;
        }
        /// <summary>
        /// Returns distinct create_user_id values in the order first seen; on any exception it logs
        /// it and returns the ids collected so far, possibly an empty list.
        /// </summary>
        internal static List<string> GetSendMessageUserId(string proj_id, string taskid, string spec_name)
        {
            List<string> ids = new List<string>();
            try
            {
                ParameterBuilder param = new ParameterBuilder();
                param.AddParameter("TaskID", taskid);
                param.AddParameter("proj_id", proj_id);
                param.AddParameter("spec_name", spec_name);
                DataSet ds = WebService.CallDataSet(DataService.DataServiceUrl, "CDStateLogGetGroupUserIDBySpecName", param);
                // A null DataSet or one with no tables yields an empty list rather than an
                // exception.
                if (ds != null && ds.Tables.Count > 0)
                {
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        string userID = dr["create_user_id"].ToString();
                        if (!ids.Contains(userID))
                        {
                            ids.Add(userID);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
            return ids;
        }


        internal static DataSet GetTeamNodeUsers(string proj_id, string taskid)
        {
            ParameterBuilder param = new ParameterBuilder();
            param.AddParameter("TaskID", taskid);
            param.AddParameter("proj_id", proj_id);
            return WebService.CallDataSet(DataService.DataServiceUrl, "CDStateLogTaskTeamNodeUserGet", param);
        }

        internal static DataSet GetBIMConfigs()
        {
            // An empty dictionary is sent because this procedure takes no parameters.
            Dictionary<string, object> dic = new Dictionary<string, object>();
            return WebService.CallDataSet(DataService.DataServiceUrl, "CDBIMConfigGet", dic);
        }

        internal static void SaveBIMConfigValue(DataSet dsAllSysConfig, string parament, string valofparam)
        {
            // Passes a null catalog, so the value is stored under the parameter name alone.
            SaveBIMConfigValue(dsAllSysConfig, null, parament, valofparam);
        }

        internal static void SaveBIMConfigValue(DataSet dsAllSysConfig,string catlog, string parament, string valofparam)
        {
            if (DsnConfig.DSNBIMConfig)
                return;

            ParameterBuilder param = new ParameterBuilder();
            param.AddParameter("Catalog", catlog);
            param.AddParameter("Parament", parament);
            param.AddParameter("ValueOfParam", valofparam);
            // Existence and the current value are read from the DataSet the caller already holds,
            // not fetched again, so that DataSet must be current for insert versus update to be
            // chosen correctly.
            bool isExists = BIMConfig.ExistConfigValue(dsAllSysConfig, catlog, parament);
            if (isExists)//存在关键字则更新
            {
                string val = BIMConfig.GetConfigValue(dsAllSysConfig, catlog, parament);
                // An unchanged value skips the remote call; the comparison ignores case, so
                // changing "True" to "true" writes nothing.
                if (string.Equals(valofparam, val, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }
                WebService.CallBool(DataService.DataServiceUrl, "CDBIMConfigUpdate", param);
            }
            else
            {
                WebService.CallBool(DataService.DataServiceUrl, "CDBIMConfigInsert", param);
            }
        }

        /// <summary>
        /// 目录是构件的目录，这时需要更新目录的task_id属性,给下载工程提供可靠数据：
        /// </summary>
        internal static void UpdateCatalogTaskID(int catalogid,string keyValue,string nodeType,string row_Guid)
        {
            // Catalog_id is always added, so Count above 1 means at least one of the three
            // optional values was supplied, and only then is the update sent.
            if (!DsnConfig.DSNBIMConfig)
            {
                ParameterBuilder param = new ParameterBuilder();
                param.AddParameter("Catalog_id", catalogid);
                if (!string.IsNullOrEmpty(keyValue))
                {
                    param.AddParameter("TaskId", keyValue);
                }
                if (!string.IsNullOrEmpty(nodeType))
                {
                    param.AddParameter("NodeType", nodeType);
                }
                if (!string.IsNullOrEmpty(row_Guid))
                {
                    param.AddParameter("row_guid", row_Guid);
                }
                if (param.Parameters.Count > 1)
                {
                    WebService.CallBool(DataService.DataServiceUrl, "CDBIMCatalogSubUpdate", param);
                }
            }
        }

        /// <summary>
        /// Returns the input ids, sorted, minus every id that the service lists in its Catalog_id
        /// column.
        /// </summary>
        internal static List<int> GetDeletedCatalogs(List<int> catalogids)
        {
            List<int> deletedids = new List<int>();
            if (catalogids.Count > 0)
            {
                // The result starts as a copy of all input ids, and ids returned by the service
                // are removed from it.
                deletedids.AddRange(catalogids);
                StringBuilder sbCatalogs = new StringBuilder();
                foreach (int i in catalogids)
                {
                    if (sbCatalogs.Length > 0)
                    {
                        sbCatalogs.Append(",");
                    }
                    // Ids are sent as one comma-separated string, e.g. [9, 3, 7] is sent as
                    // "9,3,7".
                    sbCatalogs.Append(i);
                }
                Dictionary<string, object> dic = new Dictionary<string, object>();
                dic["catalogids"] = sbCatalogs.ToString();
                var ds = WebService.CallDataSet(DataService.DataServiceUrl, "CDBIMCatalogGetDeletedID", dic);

                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    int id = Convert.ToInt32(dr["Catalog_id"]);
                    if (deletedids.Contains(id))
                    {
                        // List.Remove drops only the first occurrence, so an id given twice in the
                        // input and returned once is still in the result once.
                        deletedids.Remove(id);
                    }
                }
            }
            // Sorted ascending before returning, e.g. input [9, 3, 7] with 3 returned gives [7,
            // 9]; an empty input gives an empty list with no service call.
            deletedids.Sort();
            return deletedids;
        }
    }
}
