/*
 * Wraps remote data and file service calls for the CAD client, plus a little local shaping of
 * their results. Most methods put their arguments into a ParameterBuilder under "@"-prefixed
 * names, then call WebService.CallDataSet, CallBool or CallObject with either
 * DataService.DataServiceUrl or FileService.FileServiceUrl and a server operation name. Several
 * methods also read shared static state at call time, such as the WebService user, app and org
 * fields, ProjectMenu.CurrentNavGuid, BIMProjectPanel.Instance and the block tables cached in
 * CadUtility, so that state must be filled in first. A few methods chain steps:
 * UpdateCadStandardFile looks up an existing record before it chooses between adding and updating,
 * and GetTemplateTextProperty serves cached block data before it falls back to the server.
 */
using System;
using System.Collections.Generic;

using System.Data;
using System.IO;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex
{
    internal static partial class DataUtility
    {
        #region 公共成员
        //利用DataService中的函数
        private static string ManualExecFunc(string funcName)
        {
            // Sends the given function name as "@cmdText" to the "BIMDataService" operation. The
            // object that comes back is turned into its string form, and a null reply yields null.
            ParameterBuilder pb = new ParameterBuilder();
            pb.AddParameter("@cmdText", funcName);
            object retVal = WebService.CallObject(DataService.DataServiceUrl, "BIMDataService", pb);
            if (retVal == null) return null;
            return retVal.ToString();
        }
        #endregion

        #region CAD标准库
        internal static DataSet GetCadStandardDic(string cadVersion, ref string errorMessage)
        {
            // The server is asked for the standard dictionary entries that match this CAD version
            // string.
            ParameterBuilder pb = new ParameterBuilder();
            pb.AddParameter("@cadVersion", cadVersion);
            return WebService.CallDataSet(DataService.DataServiceUrl, "getCadStandardDic", pb);
        }

        internal static DataSet GetCadStandardFile(int standarddicid, ref string errorMessage)
        {
            // Looks up files by dictionary id; the overload below looks them up by CAD version
            // through a different server operation.
            ParameterBuilder pb = new ParameterBuilder();
            pb.AddParameter("@tagStandardDicId", standarddicid);
            return WebService.CallDataSet(DataService.DataServiceUrl, "getCadStandardFile", pb);
        }

        internal static DataSet GetCadStandardFile(string cadVersion, ref string errorMessage)
        {
            ParameterBuilder pb = new ParameterBuilder();
            pb.AddParameter("@cadVersion", cadVersion);
            return WebService.CallDataSet(DataService.DataServiceUrl, "getCadStandardFileByCadVersion", pb);
        }

        internal static bool DeleteCadStandardFile(int sid, ref string errorMessage)
        {
            // The boolean comes straight from the service reply for deleting the record with this
            // sid.
            ParameterBuilder pb = new ParameterBuilder();
            pb.AddParameter("@sid", sid);
            return WebService.CallBool(DataService.DataServiceUrl, "delCadStandardFile", pb);
        }

        internal static bool UpdateCadStandardFile(string affixid, int standarddicid, string uploaduser, string fileFullName, ref string errorMessage)
        {
            ParameterBuilder pb;

            // The record is keyed by the bare file name, so two paths with the same file name
            // under one dictionary id match the same record.
            string fileName = Path.GetFileName(fileFullName);
            // The abstract is computed locally from the file at the full path, so that file must
            // be readable here.
            string attaObject = FileService.ComputeFileAbstract(fileFullName);

            // A result of -1 means that no record exists yet for this file name under this
            // dictionary id.
            int sid = GetStandardFileSid(standarddicid, fileName);

            pb = new ParameterBuilder();
            pb.AddParameter("@attaObject", attaObject);
            pb.AddParameter("@attaUploadUser", uploaduser);
            pb.AddParameter("@attaAffixID", affixid);

            // New records also need the file name and dictionary id. Existing ones are addressed
            // by sid alone. Example: if "a.dwg" under dictionary 5 has no row, sid is -1 and
            // addCadStandardFile runs; if the lookup finds sid 12, updateCadStandardFile runs with
            // "@sid" = 12.
            if (sid < 0)
            {
                pb.AddParameter("@attaFilename", fileName);
                pb.AddParameter("@tagStandardDicId", standarddicid);
                return WebService.CallBool(DataService.DataServiceUrl, "addCadStandardFile", pb);
            }
        
            pb.AddParameter("@sid", sid);
            return WebService.CallBool(DataService.DataServiceUrl, "updateCadStandardFile", pb);
        }

        private static int GetStandardFileSid(int tagstandarddicid, string filename)
        {
            ParameterBuilder pb = new ParameterBuilder();
            pb.AddParameter("@cad_tag_standarddic_id", tagstandarddicid);
            pb.AddParameter("@file_name", filename);

            // The DataSet is disposed once the sid has been read from it.
            using (DataSet ds = WebService.CallDataSet(DataService.DataServiceUrl, "getCadStandardFileSid", pb))
            {
                // An empty first table maps to -1, which UpdateCadStandardFile takes as "add new".
                // Otherwise the first row's "sid" column is the result.
                if (ds.Tables[0].Rows.Count == 0) return -1;
                return Convert.ToInt32(ds.Tables[0].Rows[0]["sid"]);
            }
        }
        #endregion

        #region 图框选题
        internal static string[] GetEndProductCategory()
        {
            // The category list is held as one comma-separated configuration value.
            string value = BIMConfig.GetBIMValue("EndProductCategory");
            // A missing or empty setting gives null rather than an empty array, so callers must
            // check for null.
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }
            // Only the whole string is trimmed, not each piece: "A, B " becomes ["A", " B"], with
            // a leading space kept on the second entry.
            return value.ToString().Trim().Split(new char[] { ',' });
        }
        #endregion

        #region 出图模块
        internal static DataSet GetPrintType()
        {
            // No parameters are sent; the server returns every print type it has.
            ParameterBuilder pb = new ParameterBuilder();
            return WebService.CallDataSet(DataService.DataServiceUrl, "getPrintType", pb);
        }

        //获取出图文件路径
        internal static string GetAutoDirectoryName(string printaffixid)
        {
            // Both the affix id and the resolved name are checked, and either one being null or
            // empty gives null.
            if (string.IsNullOrEmpty(printaffixid))
                return null;

            string fileAbstract = FileService.GetFileName(printaffixid);

            if (string.IsNullOrEmpty(fileAbstract))
            {
                return null;
            }

            // The directory is the text before the first "@$@" separator. For example,
            // "dirX@$@file.plt" gives "dirX", and a name with no separator gives null.
            int index = fileAbstract.IndexOf("@$@");
            return index > -1 ? fileAbstract.Substring(0, index) : null;
        }
        #endregion

        #region 业务属性编辑
        internal static DataSet GetDwgUpdateFrameProperties(int catalogid, string fileids, string userID, string specName, ref string strMessage)
        {
            ParameterBuilder pb = new ParameterBuilder();
            pb.AddParameter("@catalogid", catalogid);
            pb.AddParameter("@fileids", fileids);
            pb.AddParameter("@userID", userID);
            // The project guid comes from the current navigation state rather than from a
            // parameter, so results follow whichever project is selected in ProjectMenu.
            pb.AddParameter("@prjguid", ProjectMenu.CurrentNavGuid);
            pb.AddParameter("@specName", specName);

            return WebService.CallDataSet(DataService.DataServiceUrl, "getDwgUpdateFrameProperties", pb);
        }
        #endregion

        #region 目录批量属性编辑
        internal static DataSet GetDwgUpdateFrameProperties2(string proj_id, string userID, string specName, ref string strMessage)
        {
            ParameterBuilder pb = new ParameterBuilder();
            pb.AddParameter("@proj_id", proj_id);
            pb.AddParameter("@userID", userID);
            // This batch variant scopes by project id and the current navigation guid instead of a
            // catalog and file list.
            pb.AddParameter("@prjguid", ProjectMenu.CurrentNavGuid);
            pb.AddParameter("@specName", specName);

            return WebService.CallDataSet(DataService.DataServiceUrl, "getDwgUpdateFrameProperties2", pb);
        }
        #endregion

        #region 图框批量编辑
        internal static DataSet GetDrawingsCatalog(int catalogid, string allFiles, string templateName, ref string errorMessage)
        {
            ParameterBuilder pb = new ParameterBuilder();
            // The file list travels as a single string, in whatever format the server operation
            // expects.
            pb.AddParameter("@catalogid", catalogid);
            pb.AddParameter("@allFiles", allFiles);
            pb.AddParameter("@templateName", templateName);

            return WebService.CallDataSet(DataService.DataServiceUrl, "GetDrawings4EditFrameProperties", pb);
        } 

        internal static string GetDwgCatalogName(int catalogid, ref string errorMessage)
        {
            ParameterBuilder pb = new ParameterBuilder();
            pb.AddParameter("@catalogid", catalogid);
            // A null reply becomes null; any other object is turned into its string form.
            object retVal = WebService.CallObject(DataService.DataServiceUrl, "getDwgCatalogName", pb);
            if (retVal == null) return null;
            return retVal.ToString();
        }
        #endregion

        #region 通用函数
        internal static int GetFromFileID(int fileID)
        {
            ParameterBuilder pb = new ParameterBuilder();
            pb.AddParameter("@fileID", fileID);
            // This call goes to the file service, not the data service. A database null reply maps
            // to -1.
            object val = WebService.CallObject(FileService.FileServiceUrl, "getFromFileID", pb);
            return val == DBNull.Value ? -1 : Convert.ToInt32(val);
        }

        /// <summary>
        /// 根据fileID查找具体的文件路径(服务器虚拟路径--）用户前端展示
        /// </summary>
        internal static string GetFileFullPath(int fileID)
        {
            ParameterBuilder pb = new ParameterBuilder();
            pb.AddParameter("@fileID", fileID);

            // A null reply becomes a null path before it is passed to BIMHelper.TrimFilePath.
            object retVal = WebService.CallObject(FileService.FileServiceUrl, "getFileFullPath", pb);
            string fullPath = retVal == null ? null : retVal.ToString();

            return BIMHelper.TrimFilePath(fullPath);
        }

        internal static string GetCatalogFullPath(int catalogID)
        {
            ParameterBuilder pb = new ParameterBuilder();
            pb.AddParameter("@catalogId", catalogID);

            // The reply's string form is returned without a null check.
            object fullPath = WebService.CallObject(DataService.DataServiceUrl, "getCatalogFullPath", pb);
            return fullPath.ToString();
        }
        #endregion

        #region 快捷文件夹
        internal static DataSet GetShortcutCatalog(string prjGuid, string userID, int catalogType, ref string errorMessage)
        {
            ParameterBuilder pb = new ParameterBuilder();
            pb.AddParameter("@fldrUserID", userID);
            // An empty project guid is sent as null, so the server sees no project filter rather
            // than an empty string.
            pb.AddParameter("@prjGuid", string.IsNullOrEmpty(prjGuid) ? null : prjGuid);
            pb.AddParameter("@catalogType", catalogType);
            return WebService.CallDataSet(DataService.DataServiceUrl, "GetShortcutCatalog", pb);
        }
        internal static bool AddToShortcut(string userID, int catalogid, string shortcutName, ref string errorMessage)
        {
            ParameterBuilder pb = new ParameterBuilder();
            // The user id is sent under "@catalogID" and the target catalog under
            // "@fileviewCatalogID", matching the InsertFldr operation's parameter names.
            pb.AddParameter("@catalogID", userID);
            pb.AddParameter("@fileviewCatalogID", catalogid);
            pb.AddParameter("@folderName", shortcutName);

            return WebService.CallBool(DataService.DataServiceUrl, "InsertFldr", pb);
        }
        internal static bool AddShortcut(string shortcutName, System.Windows.Forms.TreeNode node, ref string errorMessage)
        {
            // Only design tree nodes carry the tag that supplies the catalog id.
            SYNEVAN.FenraDex.Forms.BIMDesignPanel.DesignNodeTag tag = node.Tag as SYNEVAN.FenraDex.Forms.BIMDesignPanel.DesignNodeTag;
            // A node with no tag, or with a different tag type, returns false without any server
            // call.
            if (tag == null)
            {
                return false;
            }
            // The shortcut is created for the current logged-in user.
            return AddToShortcut(WebService.s_UserID, tag.GetCatalogID(), shortcutName, ref errorMessage);
        }
        internal static bool DeleteShortcut(string userID, int catalogid, ref string errorMessage)
        {
            ParameterBuilder pb = new ParameterBuilder();
            // The user id is sent under the "@prjGuid" name that the delFldr operation expects.
            pb.AddParameter("@prjGuid", userID);
            pb.AddParameter("@catalogid", catalogid);
            return WebService.CallBool(DataService.DataServiceUrl, "delFldr", pb);
        }
        #endregion

        internal static DataSet GetTemplateTextProperty(string blockName, ref string errorMessage)
        {
            // Block names are cached in upper case, so the lookup uppercases the name. The server
            // fallback, however, sends the name as given.
            if (!SYNEVAN.FenraDex.CADExt.CadUtility.AllBlockList.ContainsKey(blockName.ToUpper()))
            {
                ParameterBuilder pb2 = new ParameterBuilder();
                pb2.AddParameter("@tableName", blockName);
                return WebService.CallDataSet(DataService.DataServiceUrl, "getPropertyByTableName", pb2);
            }
            // Clone copies only the columns, so the new table starts empty with the cached schema.
            System.Data.DataTable dt = CADExt.CadUtility.AllBlockPropertys.Clone();
            System.Data.DataRow row = SYNEVAN.FenraDex.CADExt.CadUtility.AllBlockList[blockName.ToUpper()];
            // The filter puts the block row's ExtraKey value directly into the expression without
            // quotes, so it is compared as a number or expression rather than as a string literal.
            DataRow[] dtRows = SYNEVAN.FenraDex.CADExt.CadUtility.AllBlockPropertys.Select("ExtraKey=" + row["ExtraKey"] + "");
            foreach (DataRow dr in dtRows)
            {
                // ImportRow copies each matching row into the new table, keeping its values and
                // row state.
                dt.ImportRow(dr);
            }
            // The result is wrapped in a new DataSet so that callers get the same shape as from
            // the server path.
            DataSet ds = new DataSet();
            ds.Tables.Add(dt);
            return ds;
        }

        #region 项目管理
        internal static DataSet GetProjects(ref string errorMessage)
        {
            // Passing a null filter sends no filter string to GetProjects.
            return GetProjects(null, ref errorMessage);
        }

        internal static DataSet GetProjects(string filterstring, ref string errorMessage)
        {
            ParameterBuilder pb = new ParameterBuilder();
            // User, app and org ids are read from WebService's static fields at call time, so they
            // must already be set.
            pb.AddParameter("@userid", WebService.s_UserID);
            pb.AddParameter("@appid", WebService.s_AppID);
            pb.AddParameter("@orguid", WebService.s_Orguid);
            pb.AddParameter("@filterstring", filterstring);

            return WebService.CallDataSet(DataService.DataServiceUrl, "GetProjects", pb);
        }
        #endregion

        #region 工程/项目共享商务
        internal static DataSet GetMultiTabFileMenus(string prjguid, int catalogid, int fileid, ref string errorMessage)
        {
            ParameterBuilder pb = new ParameterBuilder();
            // The file-level menus are requested for this project, catalog and file under the
            // current user and app.
            pb.AddParameter("@prjguid", prjguid);
            pb.AddParameter("@catalogid", catalogid);
            pb.AddParameter("@fileid", fileid);
            pb.AddParameter("@userID", WebService.s_UserID);
            pb.AddParameter("@appID", WebService.s_AppID);
            return WebService.CallDataSet(DataService.DataServiceUrl, "GetMultiTabFileMenus", pb);
        }

        internal static DataSet GetMultiTabCatalogMenus(string prjguid, int catalogid, ref string errorMessage)
        {
            // The catalog-level variant is the same as the file-level one without the file id.
            ParameterBuilder pb = new ParameterBuilder();
            pb.AddParameter("@prjguid", prjguid);
            pb.AddParameter("@catalogid", catalogid);
            pb.AddParameter("@userID", WebService.s_UserID);
            pb.AddParameter("@appID", WebService.s_AppID);
            return WebService.CallDataSet(DataService.DataServiceUrl, "GetMultiTabCatalogMenus", pb);
        }
        #endregion

        #region 项目文件/文件夹级菜单
        internal static DataSet GetProjectFileMenus(string prjguid, int catalogid, int fileid, ref string errorMessage)
        {
            // Uses the same parameter set as GetMultiTabFileMenus but a different server
            // operation, with project-level menus instead of shared ones.
            ParameterBuilder pb = new ParameterBuilder();
            pb.AddParameter("@prjguid", prjguid);
            pb.AddParameter("@catalogid", catalogid);
            pb.AddParameter("@fileid", fileid);
            pb.AddParameter("@userID", WebService.s_UserID);
            pb.AddParameter("@appID", WebService.s_AppID);
            return WebService.CallDataSet(DataService.DataServiceUrl, "GetProjectFileMenus", pb);
        }

        internal static DataSet GetProjectCatalogMenus(string prjguid, int catalogid, ref string errorMessage)
        {
            ParameterBuilder pb = new ParameterBuilder();
            pb.AddParameter("@prjguid", prjguid);
            pb.AddParameter("@catalogid", catalogid);
            pb.AddParameter("@userID", WebService.s_UserID);
            pb.AddParameter("@appID", WebService.s_AppID);
            return WebService.CallDataSet(DataService.DataServiceUrl, "GetProjectCatalogMenus", pb);
        }
        #endregion

        #region 应用图标
        internal static DataSet GetToolMenus(string prjguid, ref string errorMessage)
        {
            ParameterBuilder pb = new ParameterBuilder();
            // Tool menus are filtered by project, current user and app.
            pb.AddParameter("@prjguid", prjguid);
            pb.AddParameter("@userID", WebService.s_UserID);
            pb.AddParameter("@appID", WebService.s_AppID);
            return WebService.CallDataSet(DataService.DataServiceUrl, "GetToolMenus", pb);
        }

        internal static DataSet GetCadMenus(ref string errorMessage)
        {
            // CAD menus depend only on the current user and app, not on a project.
            ParameterBuilder pb = new ParameterBuilder();
            pb.AddParameter("@userID", WebService.s_UserID);
            pb.AddParameter("@appID", WebService.s_AppID);
            return WebService.CallDataSet(DataService.DataServiceUrl, "GetCadMenus", pb);
        }
        #endregion

        #region 工区文件上传
        internal static int SubmitWithLinkFile(string destFullPath, int destCatalogID, int linkFileID, int linkFileVersionNo, string linkFileAbstract, string dataEntity, ref string errorMessage)
        {
            // Stays -1 when the service returns no DataSet.
            int fileID = -1;
            // The project guid is taken from the project panel singleton, so that panel must have
            // been initialised with project info first.
            string prjGuid = BIMProjectPanel.Instance.PrjInitInfo.PrjGuid;
            string userID = WebService.s_UserID;
            ParameterBuilder pb = new ParameterBuilder();
            pb.AddParameter("@userid", userID);
            pb.AddParameter("@prjguid", prjGuid);
            pb.AddParameter("@newfilename", destFullPath);
            pb.AddParameter("@newcatalogid", destCatalogID);
            pb.AddParameter("@fromFileId", linkFileID);
            pb.AddParameter("@fromFileVersionNo", linkFileVersionNo);
            pb.AddParameter("@sourceFileAbstract", linkFileAbstract);
            pb.AddParameter("@callerDataEntity", dataEntity);
            // This submission goes to the file service. The new file's id is read from the first
            // row of the first table.
            DataSet ds = WebService.CallDataSet(FileService.FileServiceUrl, "submitWithLinkFile", pb);
            if (ds != null)
            {
                DataRow row = ds.Tables[0].Rows[0];
                fileID = Convert.ToInt32(row["fileid"]);
            }
            return fileID;
        }

        #endregion

        internal static int AddWfProcessFiles(string dataEntity, string destFullPath, int destCatalogID, int linkFileID, int linkFileVersionNo, string linkFileAbstract, string zipAffixID, string specName, string pltaffixid, string viewpic, string blockname, string filename, int catalogid, ref string errorMessage)
        {
            // Forwards to the most complete overload, passing null for the disabled file ids, the
            // disabled versions and the extra field values.
            return AddWfProcessFiles(dataEntity,  destFullPath,  destCatalogID,  linkFileID,  linkFileVersionNo,  linkFileAbstract,  zipAffixID,  specName,  pltaffixid,  viewpic,  blockname,  filename,  catalogid,  null, null,null, ref errorMessage);
        }

        internal static int AddWfProcessFiles(string dataEntity, string destFullPath, int destCatalogID, int linkFileID, int linkFileVersionNo, string linkFileAbstract, string zipAffixID, string specName, string pltaffixid, string viewpic, string blockname, string filename, int catalogid,Dictionary<string, object> extFieldValues, ref string errorMessage)
        {
            // Keeps the extra field values and passes null for both disabled lists.
            return AddWfProcessFiles(dataEntity, destFullPath, destCatalogID, linkFileID, linkFileVersionNo, linkFileAbstract, zipAffixID, specName, pltaffixid, viewpic, blockname, filename, catalogid, null, null, extFieldValues, ref errorMessage);
        }

        internal static int AddWfProcessFiles(string dataEntity, string destFullPath, int destCatalogID, int linkFileID, int linkFileVersionNo, string linkFileAbstract, string zipAffixID, string specName, string pltaffixid, string viewpic, string blockname, string filename, int catalogid, List<string> disabledFileIds, List<string> disabledVersions, ref string errorMessage)
        {
            // Keeps the disabled file id and version lists and passes null for the extra field
            // values.
            return AddWfProcessFiles(dataEntity, destFullPath, destCatalogID, linkFileID, linkFileVersionNo, linkFileAbstract, zipAffixID, specName, pltaffixid, viewpic, blockname, filename, catalogid, disabledFileIds, disabledVersions, null, ref errorMessage);
        }
    }
}
