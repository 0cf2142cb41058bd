/*
 * Wraps remote calls for file records, locks, user names, printer settings, bar codes, signatures,
 * CAD templates and audit logs as static helpers on DataUtility. Each helper packs its arguments
 * into a ParameterBuilder or a dictionary and calls WebService with either the FileService or the
 * DataService URL. It then reads the first row of the first returned table or passes the result
 * straight back. Field updates go through UpdateFileInfo with the fileid entry added after the
 * fields to change, and lock changes also call AddPubShareDiskLocker once the update succeeds.
 * User names are cached in s_StringMap1 under s_CacheLock1. Audit logging first creates a log row
 * to get its LogID, then links each file to that ID.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Windows.Forms;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;

namespace SYNEVAN.FenraDex
{
    /// <summary>
    /// 数据工具类
    /// </summary>
    internal static partial class DataUtility
    {
        /// <summary>
        /// Shortcut that discards the catalog ID and the rollback flag. versionNo is written only
        /// when the service returns a row, so the caller's value survives a null result.
        /// </summary>
        internal static string GetFileAbstract(int fileID, ref int versionNo)
        {
            int catalogId = 0;
            int rollBackFlag = 0;
            return GetFileAbstract(fileID, ref versionNo, ref catalogId, ref rollBackFlag);
        }

        /// <summary>
        /// Same lookup as the four-argument overload, exposing the catalog ID but throwing away the
        /// rollback flag.
        /// </summary>
        internal static string GetFileAbstract(int fileID, ref int versionNo, ref int catalogId)
        {
            int rollBackFlag = 0;
            return GetFileAbstract(fileID, ref versionNo, ref catalogId, ref rollBackFlag);
        }

        /// <summary>
        /// Returns the FileAbstract column, or null when no row comes back, in which case none of
        /// the ref arguments are touched.
        /// </summary>
        internal static string GetFileAbstract(int fileID, ref int versionNo, ref int catalogId, ref int rollBackFlag)
        {
            ParameterBuilder parameters = new ParameterBuilder();
            parameters.AddParameter("fileid", fileID);
            using (DataSet ds = WebService.CallDataSet(FileService.FileServiceUrl, "GetFileAbstractByFileIDNew", parameters))
            {
                if (ds.Tables[0].Rows.Count == 0)
                    return null;
                else
                {
                    // Only the first row of the first table is read; any further rows are ignored.
                    DataRow dr = ds.Tables[0].Rows[0];
                    versionNo = Convert.ToInt32(dr["VersionNo"]);
                    // CatalogID and RollBackFlag are optional columns, so their ref arguments keep
                    // the caller's value when a column is absent.
                    if (dr.Table.Columns.Contains("CatalogID"))
                    {
                        catalogId = Convert.ToInt32(dr["CatalogID"]);
                    }
                    // RollBackFlag is converted only when its column exists and both it and FileID
                    // have non-empty text. A DBNull value turns into empty text, so it is skipped
                    // rather than passed to Convert.ToInt32.
                    if (dr.Table.Columns.Contains("RollBackFlag")
                        && dr["RollBackFlag"].ToString().Length > 0
                        && dr["FileID"].ToString().Length > 0)
                    {
                        rollBackFlag = Convert.ToInt32(dr["RollBackFlag"]);
                    }
                    return dr["FileAbstract"].ToString();
                }
            }
        }

        /// <summary>
        /// 获取文件版本号。
        /// </summary>
        /// <param name="fileID">文件ID。</param>
        /// <returns>文件版本号。</returns>
        internal static int GetFileVersionNo(int fileID)
        {
            // Starts at 0, so a file with no abstract row reports version 0.
            int versionNo = 0;
            int catalogId = 0;
            int rollBackFlag = 0;
            GetFileAbstract(fileID, ref versionNo, ref catalogId, ref rollBackFlag);
            return versionNo;
        }

        /// <summary>
        /// 获取最新的文件版本号
        /// </summary>
        /// <param name="fileID"></param>
        /// <param name="includeDeleted">如果包含删除，标题栏上的修改位置就不起作用。</param>
        /// <returns></returns>
        internal static int GetLatestVersionNo(int fileID, bool includeDeleted)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["fileID"] = fileID;
            // The service takes the flag as an integer: 1 for true and 0 for false.
            parameters["includeDeleted"] = includeDeleted ? 1 : 0;
            return WebService.CallInt(FileService.FileServiceUrl, "GetLatestVersionNo", parameters);
        }

        /// <summary>
        /// 更新文件预览图信息
        /// </summary>
        /// <param name="fileID"></param>
        /// <param name="viewpic"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        internal static bool UpdateViewPic(int fileID, string viewpic, ref string errorMessage)
        {
            ParameterBuilder parameters = new ParameterBuilder();
            parameters.AddParameter("viewpic", viewpic);
            // fileid is added after the fields being changed, the same order used by every
            // UpdateFileInfo caller in this class.
            parameters.AddParameter("fileid", fileID);
            return UpdateFileInfo(parameters);
        }

        /// <summary>
        /// 更新文件描述
        /// </summary>
        /// <param name="fileID"></param>
        /// <param name="description"></param>
        /// <returns></returns>
        internal static bool UpdateFileDesc(int fileID, string description)
        {
            ParameterBuilder parameters = new ParameterBuilder();
            parameters.AddParameter("Description", description);
            parameters.AddParameter("fileid", fileID);
            return UpdateFileInfo(parameters);
        }

        /// <summary>
        /// 获取图纸设计信息
        /// </summary>
        /// <param name="fileid"></param>
        /// <returns></returns>
        internal static DataSet GetFileDesignInfo(int fileid)
        {
            ParameterBuilder parameters = new ParameterBuilder();
            parameters.AddParameter("fileid", fileid);
            // The returned DataSet is passed straight to the caller, who owns and disposes it.
            return WebService.CallDataSet(FileService.FileServiceUrl, "GetFileDesignInfo", parameters);
        }

        /// <summary>
        /// 调用方调用前必须执行刷新版本操作。该方法用于刷新版本后，更新图纸信息。
        /// </summary>
        /// <param name="fileID"></param>
        /// <param name="affixid"></param>
        /// <param name="VersionNo"></param>
        internal static bool UpdateCadFileAfterSaveVersion(int fileID, string affixid, int VersionNo
            , string FileAbstract, string designer, string barCode, string description, string pltAffixID
            , string eViewaffixid, string propertyInfo, string viewpic, long filesize, ref string errorMessage)
        {
            ParameterBuilder parameters;

            parameters = new ParameterBuilder();
            parameters.AddParameter("AffixID", affixid);
            parameters.AddParameter("VersionNo", VersionNo);
            parameters.AddParameter("FileAbstract", FileAbstract);
            parameters.AddParameter("DataTag", designer);
            // BarCode is sent only when a plot attachment ID is present; otherwise null is sent in
            // its place, whatever barCode holds.
            parameters.AddParameter("BarCode", !string.IsNullOrEmpty(pltAffixID) ? barCode : null);
            parameters.AddParameter("Description", description);
            parameters.AddParameter("eViewAffixID", eViewaffixid);
            parameters.AddParameter("DwgAffixID", pltAffixID);
            // PropertyInfo is left out of the parameter set entirely when empty, unlike the fields
            // above, which are sent even when null.
            if (!string.IsNullOrEmpty(propertyInfo))
            {
                parameters.AddParameter("PropertyInfo", propertyInfo);
            }

            parameters.AddParameter("ViewPic", viewpic);
            // FileSize goes out as string text with an explicit type, so a size of 5368709120 is
            // sent as "5368709120" rather than as an integer parameter.
            parameters.AddParameter("FileSize", typeof(string), filesize.ToString());

            // These fields carry fixed values on every call: LockUser and GetEPtnVerifyUser as 0,
            // and EPtnVerifyUser, AppVerifyUser and BIMAffixID as null.
            parameters.AddParameter("LockUser", 0);
            parameters.AddParameter("GetEPtnVerifyUser", 0);
            parameters.AddParameter("EPtnVerifyUser", null);

            parameters.AddParameter("AppVerifyUser", null);
            parameters.AddParameter("BIMAffixID", null);
            parameters.AddParameter("fileid", fileID);
            return UpdateFileInfo(parameters);
        }

        internal static bool UpdateCadFileSize(int fileID, long FileSize, ref string errorMessage)
        {
            ParameterBuilder parameters;
            parameters = new ParameterBuilder();
            // Uses the same string encoding of the size as UpdateCadFileAfterSaveVersion.
            parameters.AddParameter("FileSize", typeof(string), FileSize.ToString());
            parameters.AddParameter("fileid", fileID);
            return UpdateFileInfo(parameters);
        }

        internal static bool UpdateCadFile(int fileID, int printcopies, string printbatch
            , string endProductCategory
            , string printtype, string printerName, string printStyle, string printSize
            , int isPrearch, string description, ref string errorMessage)
        {
            ParameterBuilder parameters;
            parameters = new ParameterBuilder();
            // The print settings and the description are sent together in a single UpdateFileInfo
            // call.
            parameters.AddParameter("EndProductCategory", endProductCategory);
            parameters.AddParameter("PrintType", printtype);
            parameters.AddParameter("PrinterName", printerName);
            parameters.AddParameter("PrintStyle", printStyle);
            parameters.AddParameter("PrintSize", printSize);
            parameters.AddParameter("IsPrearch", isPrearch);

            parameters.AddParameter("Description", description);
            parameters.AddParameter("fileid", fileID);
            return UpdateFileInfo(parameters);
        }

        internal static bool UpdateEndProductCategory(int fileID, string endProductCategory, ref string errorMessage)
        {
            ParameterBuilder parameters = new ParameterBuilder();
            parameters.AddParameter("EndProductCategory", endProductCategory);
            parameters.AddParameter("fileid", fileID);
            return UpdateFileInfo(parameters);
        }

        /// <summary>
        /// 获取用户名，如果未找到，返回用户ID。返回用户ID的原因是数据出现异常时，不应影响用户看数据。
        /// </summary>
        /// <param name="userID"></param>
        /// <returns></returns>
        internal static string GetUserName(string userID)
        {
            // A null or empty ID returns null without a service call or a cache entry.
            if (string.IsNullOrEmpty(userID))
                return null;
            else
            {
                // The whole lookup, including the remote call, runs under s_CacheLock1. Concurrent
                // callers therefore wait for each other, and the same ID is never fetched twice at
                // once.
                lock (s_CacheLock1)
                {
                    // The cache key is the untrimmed ID, while the service receives the trimmed
                    // one. As a result, " 12" and "12" are cached as separate entries.
                    if (s_StringMap1.ContainsKey(userID))
                    {
                        return s_StringMap1[userID];
                    }

                    ParameterBuilder parameters = new ParameterBuilder();
                    parameters.AddParameter("userid", userID.Trim());
                    object v = WebService.CallObject(DataService.DataServiceUrl, "GetUserName", parameters);
                    string userName = v == null ? null : v.ToString();
                    // Only non-empty names are cached. A null or empty reply is returned as it is,
                    // and the next call for that ID asks the service again.
                    if (!string.IsNullOrEmpty(userName))
                    {
                        userName = userName.Trim();
                        s_StringMap1[userID] = userName;
                    }
                    return userName;
                }
            }
        }

        /// <summary>
        /// 获取用户名的集合，返回分分号的字符串
        /// </summary>
        /// <param name="userids"></param>
        /// <returns></returns>
        internal static string GetUserNames(string userids)
        {
            StringBuilder sb = new StringBuilder();
            // IDs are split on commas and the names joined with semicolons. A null userids throws
            // here before any lookup.
            string[] ids = userids.Split(',');
            for (int i = 0; i < ids.Length; i++)
            {
                string id = ids[i];
                string name = GetUserName(id);
                // IDs whose name comes back null or empty are dropped, including empty segments,
                // so "u1,,u2" yields "Name1;Name2".
                if (!string.IsNullOrEmpty(name))
                {
                    // The separator goes before every name except the first, so no trailing
                    // semicolon appears.
                    if (sb.Length > 0)
                    {
                        sb.Append(";");
                    }
                    sb.Append(name);
                }
            }
            return sb.ToString();
        }

        internal static bool UpdateCadFile(int fileID, string description, ref string errorMessage)
        {
            // This overload updates only the description.
            ParameterBuilder parameters = new ParameterBuilder();
            parameters.AddParameter("Description", description);
            parameters.AddParameter("fileid", fileID);
            return UpdateFileInfo(parameters);
        }

        /// <summary>
        /// 保存CAD图纸(该操作适合递交、审核、会签、批准动作)。
        /// </summary>
        /// <param name="fileID">文件ID。</param>
        /// <param name="errorMessage">异常消息。</param>
        /// <returns></returns>
        internal static bool SaveVersionFromCadFile(int fileID, ref string errorMessage)
        {
            ParameterBuilder parameters = new ParameterBuilder();
            parameters.AddParameter("fileid", fileID);
            return WebService.CallBool(FileService.FileServiceUrl, "SaveVersionFromCadFile", parameters);
        }

        internal static DataSet GetFileLockInfo(int fileID)
        {
            ParameterBuilder parameters = new ParameterBuilder();
            parameters.AddParameter("fileid", fileID);
            return WebService.CallDataSet(FileService.FileServiceUrl, "GetFileLockInfo", parameters);
        }

        internal static DataRow GetFileLockInfo2(int fileID)
        {
            DataSet ds = GetFileLockInfo(fileID);
            // Returns the first lock row, or null when the first table has no rows.
            return ds.Tables[0].Rows.Count > 0 ? ds.Tables[0].Rows[0] : null;
        }

        internal static bool CheckIsFileLockedByCurrentUser(int fileID)
        {
            DataRow dr = GetFileRow(fileID);

            // Compares the row's LockUser text with the session's WebService.s_UserID; a missing
            // row counts as not locked by this user.
            return dr != null && dr["LockUser"].ToString() == WebService.s_UserID;
        }

        /// <summary>
        /// 检验文件是否由本用户锁定
        /// </summary>
        /// <param name="fileID"></param>
        /// <returns>是否由本用户锁定</returns>
        internal static bool CheckIsFileLockedByCurrentUser(int fileID, TreeNode fileNode
            , out string locker, ref string strMessage)
        {
            // Returns true only when ILockref is "1" and LockerName equals the current user ID.
            // locker receives LockerName whenever ILockref is "1", and strMessage is set for every
            // false result that gets past the revision check.
            locker = null;
            string locked = null;
            string lockerName = null;
            string cIdentifying = null;
            bool bResult = false;
            string lockuser = WebService.s_UserID;
            // The needed values are copied into locals before the DataSet is disposed at the end
            // of this block.
            using (DataSet ds = DataUtility.GetFileLockInfo(fileID))
            {
                // With no lock row, the method returns false with locker null and strMessage
                // untouched.
                if (ds.Tables[0].Rows.Count == 0)
                {
                    return false;
                }
                DataRow dr = ds.Tables[0].Rows[0];
                cIdentifying = dr["FileIdentifying"].ToString();
                locked = dr["ILockref"].ToString();
                lockerName = dr["LockerName"].ToString();
                // When ProjectMenu.CheckCanSubmitFile rejects the DesignRevision value, the node
                // is marked lock_user and false is returned without a message.
                bool boolIsfile = ProjectMenu.CheckCanSubmitFile(Convert.ToInt32(dr["DesignRevision"]));
                if (!boolIsfile)
                {
                    if (fileNode != null)
                    {
                        fileNode.StateImageKey = "lock_user";
                    }
                    return false;
                }
            }

            if (locked == "1")
            {
                locker = lockerName.ToString();
                // The current user ID is compared with LockerName, the same column that was copied
                // into locker.
                bResult = (lockuser.ToString() == lockerName);
                if (fileNode != null)
                {
                    // lock_me means the current user holds the lock, and locked means someone else
                    // does. On the else branch below, the node keeps its previous key.
                    fileNode.StateImageKey = bResult ? "lock_me" : "locked";
                }
                if (!bResult)
                {
                    // locker is resolved to a display name through the cached GetUserName. A null
                    // name formats as empty text in the message.
                    string strUserName = DataUtility.GetUserName(locker);
                    strMessage = string.Format("{0}该图纸已被{1}锁定！", cIdentifying, strUserName);
                }
            }
            else
            {
                // Any ILockref value other than "1", including the empty text from DBNull, ends
                // here with false and the locked-by-others message.
                bResult = false;
                strMessage = string.Format("{0}该图纸已被其他人锁定！", cIdentifying);
            }
            return bResult;
        }

        internal static DataSet GetPrinterSettings(ref string errorMessage)
        {
            ParameterBuilder parameters = new ParameterBuilder();
            return WebService.CallDataSet(DataService.DataServiceUrl, "GetPrinterSettings", parameters);
        }

        internal static string GetNewBarCode(int catalogID, int fileID, ref string errorMessage)
        {
            ParameterBuilder parameters = new ParameterBuilder();
            parameters.AddParameter("CatalogID", catalogID);
            parameters.AddParameter("FileID", fileID);
            using (DataSet ds = WebService.CallDataSet(DataService.DataServiceUrl, "GetNewBarCode", parameters))
            {
                // Only a null DataSet counts as having no bar code; otherwise the first row's
                // BarCode column is returned as text.
                if (ds == null)
                    return null;

                DataRow dr = ds.Tables[0].Rows[0];

                return dr["BarCode"].ToString();
            }
        }

        /// <summary>
        /// 创建13位条码的校验位
        /// </summary>
        /// <param name="barCode"></param>
        internal static void CreateEAN13CheckBit(ref string barCode, ref string errorMessage)
        {
            try
            {
                // Only a 12-character input is changed; any other length leaves barCode as it is,
                // with no message.
                if (barCode.Length == 12)
                {
                    int oddTotal = 0;
                    int evenTotal = 0;
                    for (int i = 0; i < barCode.Length; i++)
                    {
                        // Index 0 is the first digit, so even indexes are the odd positions
                        // (weight 1) and odd indexes are the even positions (weight 3).
                        if (i % 2 == 0)
                        {
                            oddTotal += Convert.ToInt32(barCode[i].ToString());
                        }
                        else
                        {
                            evenTotal += Convert.ToInt32(barCode[i].ToString());
                        }
                    }
                    // Example: for 123456789012 the odd-position sum is 1+3+5+7+9+1=26 and the
                    // even-position sum is 2+4+6+8+0+2=22. Then 26+66=92, the remainder is 2, the
                    // check digit is 8, and the result is 1234567890128.
                    int remainder = (oddTotal + evenTotal * 3) % 10;
                    // A remainder of 0 gives check digit 0 rather than 10, which keeps the result
                    // at 13 characters.
                    int checkBit = remainder > 0 ? 10 - remainder : 0;
                    barCode = barCode + checkBit.ToString();
                }
            }
            catch (Exception err)
            {
                // A non-digit character makes Convert.ToInt32 throw, and its message is stored
                // here. barCode stays unchanged because it is reassigned only after the loop.
                errorMessage = err.Message;
            }
        }

        internal static string GetWfInstanceDataEntity(int wfInstanceID)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["wfInstanceID"] = wfInstanceID;
            object v = WebService.CallObject(DataService.DataServiceUrl, "GetWfInstanceDataEntity", parameters);
            // A null reply becomes null; anything else is returned through ToString.
            return v == null ? null : v.ToString();
        }

        internal static bool UpdateToLock(int fileid, string locker)
        {
            ParameterBuilder parameters;

            bool bRet;
            // A null or empty locker is treated as an unlock request.
            if (string.IsNullOrEmpty(locker))
            {
                bRet = UpdateToUnlock(fileid);
            }
            else
            {
                parameters = new ParameterBuilder();
                // Locking writes AppVerifying "1" and stores the locker in both LockUser and
                // DataTag.
                parameters.AddParameter("AppVerifying", "1");
                parameters.AddParameter("LockUser", locker);
                parameters.AddParameter("DataTag", locker);

                parameters.AddParameter("fileid", fileid);
                bRet = UpdateFileInfo(parameters);
            }
            // On the unlock path, UpdateToUnlock has already called AddPubShareDiskLocker with
            // null, so it runs a second time here with the empty or null locker. After a failed
            // update it is not called at all.
            if (bRet)
            {
                AddPubShareDiskLocker(fileid, locker);
            }
            return bRet;
        }

        internal static bool UpdateToLock(DataRow dr)
        {
            // Locks the row's file for the session user WebService.s_UserID.
            return UpdateToLock(Convert.ToInt32(dr["FileID"]), WebService.s_UserID);
        }

        internal static bool UpdateToUnlock(DataRow dr)
        {
            return UpdateToUnlock(Convert.ToInt32(dr["FileID"]));
        }

        internal static bool UpdateToUnlock(int fileID)
        {
            ParameterBuilder parameters;

            parameters = new ParameterBuilder();
            // Unlocking writes AppVerifying "0" and a null LockUser; DataTag is not sent.
            parameters.AddParameter("AppVerifying", "0");
            parameters.AddParameter("LockUser", null);

            parameters.AddParameter("fileid", fileID);
            bool bRet = UpdateFileInfo(parameters);
            // AddPubShareDiskLocker runs only after UpdateFileInfo reports success.
            if (bRet)
            {
                AddPubShareDiskLocker(fileID, null);
            }
            return bRet;
        }

        internal static DataSet GetDeptData(ref string errorMessage)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            return WebService.CallDataSet(DataService.DataServiceUrl, "GetDeptData", parameters);
        }

        internal static DataSet GetDeptUsers(ref string errorMessage)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            return WebService.CallDataSet(DataService.DataServiceUrl, "GetDeptUsers", parameters);
        }

        internal static DataSet GetUserSignData(string userID, ref string errorMessage)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["userID"] = userID;
            return WebService.CallDataSet(DataService.DataServiceUrl, "GetUserSignData", parameters);
        }

        internal static bool SetSignFileToDefault(string userID, int signID, string signtype, string specname, ref string errorMessage)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["userID"] = userID;
            parameters["signID"] = signID;
            parameters["signtype"] = signtype;
            parameters["specname"] = specname;
            return WebService.CallBool(DataService.DataServiceUrl, "SetSignFileToDefault", parameters);
        }

        internal static DataSet GetCADTemplates(ref string errorMessage)
        {
            ParameterBuilder parameters = new ParameterBuilder();
            return WebService.CallDataSet(DataService.DataServiceUrl, "GetCADTemplates", parameters);
        }

        internal static DataSet GetCADTemplates(int catalogID, ref string errorMessage)
        {
            ParameterBuilder parameters = new ParameterBuilder();
            // Calls the same service method as the parameterless overload, with a catalogID filter
            // added.
            parameters.AddParameter("catalogID", catalogID);
            return WebService.CallDataSet(DataService.DataServiceUrl, "GetCADTemplates", parameters);
        }

        internal static bool AddCADTemplate(string templateName, string affixid
            , string specialty, string prjGuid, string remarks, string uploadUser, ref string errorMessage)
        {
            ParameterBuilder parameters;
            parameters = new ParameterBuilder();
            parameters.AddParameter("templateName", templateName);
            parameters.AddParameter("affixid", affixid);
            parameters.AddParameter("remarks", remarks);
            parameters.AddParameter("uploadUser", uploadUser);
            parameters.AddParameter("Specialty", specialty);
            // An empty project GUID is sent as null.
            parameters.AddParameter("PrjGuid", string.IsNullOrEmpty(prjGuid) ? null : prjGuid);
            return WebService.CallBool(DataService.DataServiceUrl, "AddCADTemplate", parameters);
        }

        internal static bool DeleteCADTemplate(int templateID, string deleteUser, ref string errorMessage)
        {
            ParameterBuilder parameters = new ParameterBuilder();
            parameters.AddParameter("templateID", templateID);
            parameters.AddParameter("deleteUser", deleteUser);
            return WebService.CallBool(DataService.DataServiceUrl, "DeleteCADTemplate", parameters);
        }
        /// <summary>
        /// 添加审计操作。
        /// </summary>
        /// <param name="action">读操作：read，编辑操作：edit，新建操作：new。</param>
        /// <param name="fileIDs">审计文件ID,用逗号连接。</param>
        /// <param name="errorMessage">异常消息</param>
        internal static void AddCadLog(string action, string fileIDs, ref string errorMessage)
        {
            // When auditing is disabled, no service call is made; the out overload below checks
            // the same setting again.
            if (!GeneralData.GeneralSettings.AuditEnabled)
                return;

            int logID = -1;
            AddCadLog(action, out logID, ref errorMessage);
            // logID stays -1 unless the service returned a log row, so no file links are written
            // when no log row was created.
            if (logID > 0 && !string.IsNullOrEmpty(fileIDs))
            {
                string[] arrayFileids = fileIDs.Split(',');
                foreach (string id in arrayFileids)
                {
                    if (id == null)
                        continue;
                    // Blank entries, such as the one between the commas in "3,,7", are skipped. A
                    // non-numeric entry makes Convert.ToInt32 throw out of this method.
                    if (string.IsNullOrEmpty(id.Trim()))
                        continue;
                    AddCadLogRefFile(logID, Convert.ToInt32(id), ref errorMessage);
                }
            }
        }

        internal static void AddCadLog(string action, int[] fileIDs, ref string errorMessage)
        {
            int logID = -1;
            // This overload has no setting check of its own. The out overload returns -1 when
            // auditing is disabled, so nothing is linked in that case either.
            AddCadLog(action, out logID, ref errorMessage);
            if (logID > 0 && fileIDs != null)
            {
                foreach (int fileid in fileIDs)
                {
                    AddCadLogRefFile(logID, fileid, ref errorMessage);
                }
            }
        }

        internal static void AddCadLog(string action, out int logID, ref string errorMessage)
        {
            logID = -1;
            if (!GeneralData.GeneralSettings.AuditEnabled)
                return;

            string userid = WebService.s_UserID;
            ParameterBuilder parameters = new ParameterBuilder();
            parameters.AddParameter("UserID", userid);
            parameters.AddParameter("Action", action);
            // A null DataSet leaves logID at -1. Otherwise the LogID in the first row becomes the
            // ID that AddCadLogRefFile links files to.
            using (DataSet ds = WebService.CallDataSet(DataService.DataServiceUrl, "AddCadLog", parameters))
            {
                if (ds != null)
                {
                    DataRow dr = ds.Tables[0].Rows[0];
                    logID = Convert.ToInt32(dr["LogID"]);
                }
            }
        }

        internal static void AddCadLogRefFile(int logID, int fileID, ref string errorMessage)
        {
            ParameterBuilder parameters = new ParameterBuilder();
            parameters.AddParameter("LogID", logID);
            parameters.AddParameter("FileID", fileID);
            // The service's boolean reply is not kept.
            WebService.CallBool(DataService.DataServiceUrl, "AddCadLogRefFile", parameters);
        }

        internal static string GetProjectName(string prjGuid)
        {
            // Any exception from the call falls back to DataUtility.PrjGuid2Name.
            try
            {
                ParameterBuilder parameters = new ParameterBuilder();
                parameters.AddParameter("prjguid", prjGuid);

                using (DataSet ds = WebService.CallDataSet(DataService.DataServiceUrl, "GetProjectName", parameters))
                {
                    // A null DataSet also falls back to PrjGuid2Name, while an empty first table
                    // returns null without the fallback.
                    if (ds == null)
                        return DataUtility.PrjGuid2Name(prjGuid);
                    if (ds.Tables[0].Rows.Count == 0)
                        return null;
                    else
                    {
                        // The project name is returned with surrounding whitespace removed.
                        return ds.Tables[0].Rows[0]["pjtname"].ToString().Trim();
                    }
                }
            }
            catch (Exception)
            {
                return DataUtility.PrjGuid2Name(prjGuid);
            }
        }
    }
}
