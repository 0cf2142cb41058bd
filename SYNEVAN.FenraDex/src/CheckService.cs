/*
 * Wraps the check web service and the check-point data view for check items, the spec, plate and
 * type dictionaries, check points, submits and logs. Dictionary lists and check item lists are
 * cached as XML files in an "_eCheck" folder under the design directory. The file names are built
 * from the current user and organization ids. A cached list is downloaded again when its file is
 * missing, empty, unreadable, forced, or older than four hours. Check point rows are read and
 * written through DataService under one fixed view id, and everything else goes to the asmx
 * service at CheckServiceUrl. CheckAndSubmitECheckRows ties these together: it compares drawing
 * check points with stored rows, creates the missing ones, and saves changed texts; each creation
 * also queues a submit status check and a log entry on the thread pool.
 */
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;

namespace SYNEVAN.FenraDex
{
    public class CheckService
    {
        internal const string c_ECheckPoint_DataID = "600459f0-d2cb-4991-a375-883932f56ffb";
        internal const string c_ECheckPoint_Plate_DataID = "2e507b62-d884-4637-b7a0-91e6f33601e0";
        /// <summary>
        /// Holds -1 until CheckIsSysAdmin first asks the server. After that it holds the server's
        /// integer and is never queried again for the life of the process. Only the value 1 counts
        /// as admin.
        /// </summary>
        internal static int s_IsSysAdmin = -1;
        /// <summary>
        /// Serializes LoadDicList so two threads never read and download-and-rewrite the same
        /// dictionary file at the same time.
        /// </summary>
        private static object s_DicListLock = new object();
        /// <summary>
        /// Taken while GetECheckItems filters the cached item set, and while InitLocalItems writes
        /// the item cache file.
        /// </summary>
        private static object s_LocalItemsLock = new object();

        /// <summary>
        /// Recomputed from WebService.Url on every access, so a changed base URL is used by the
        /// next call without restarting.
        /// </summary>
        internal static string CheckServiceUrl { get { return WebService.Url + "/Check/CheckService.asmx"; } }

        /// <summary>
        /// Calls the named service method with no arguments and overwrites the per-user dictionary
        /// file with the result. The schema is written too, so a later ReadXml restores column
        /// types. It runs only inside LoadDicList while s_DicListLock is held. If the call or the
        /// write throws, the exception reaches the caller.
        /// </summary>
        private static DataSet DownloadDicList(string dicName, string methodName)
        {
            ParameterBuilder parameters = new ParameterBuilder();
            string localPath = GetLocalDicPath(dicName);
            DataSet result = WebService.CallDataSet(CheckServiceUrl, methodName, parameters);
            result.WriteXml(localPath, System.Data.XmlWriteMode.WriteSchema);
            return result;
        }

        /// <summary>
        /// Returns a dictionary DataSet either from its cache file or from the server; the whole
        /// decision runs under s_DicListLock. Passing fromDB true forces a download. A download
        /// also rewrites the file, so the next cached read sees the new data.
        /// </summary>
        private static DataSet LoadDicList(bool fromDB, string dicName, string methodName)
        {
            DataSet result = null;
            lock (s_DicListLock)
            {
                // In the base version the cache file is never read, and every call goes to the
                // server.
                if (BIMConfig.IsFenraDexBaseVersion)
                {
                    fromDB = true;
                }
                string localPath = GetLocalDicPath(dicName);
                FileInfo localFile = new FileInfo(localPath);
                // A zero-length file is treated exactly like a missing one.
                if (fromDB || !localFile.Exists || localFile.Length == 0L)
                {
                    result = DownloadDicList(dicName, methodName);
                }
                else
                {
                    try
                    {
                        DataSet localData = new DataSet();
                        localData.ReadXml(localPath);
                        result = localData.Copy();
                    }
                    catch
                    {
                        // A cache file that fails to parse is replaced by a fresh download. If
                        // that download fails as well, its exception escapes the lock and the
                        // method.
                        result = DownloadDicList(dicName, methodName);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Uses the cached spec list when one exists; see LoadDicList for when the server is
        /// contacted.
        /// </summary>
        public static DataSet GetSpecList()
        {
            return CheckAndGetSpecList(false);
        }

        /// <summary>
        /// Each dictionary has its own cache name and service method; this one pairs "spec1.xml"
        /// with GetSpecList.
        /// </summary>
        public static DataSet CheckAndGetSpecList(bool fromDB)
        {
            return LoadDicList(fromDB, "spec1.xml", "GetSpecList");
        }

        /// <summary>
        /// With createEmpty, returns a copy with an extra row at index 0 whose DicID and DicName
        /// are DBNull. The cached set is left unchanged. Table 0 must have DicID and DicName
        /// columns, or the row assignment throws.
        /// </summary>
        public static DataSet GetPlateList(bool createEmpty)
        {
            DataSet plates = CheckAndGetPlateList(false);
            if (createEmpty)
            {
                DataSet result = plates.Copy();
                DataRow emptyRow = result.Tables[0].NewRow();
                emptyRow["DicID"] = System.DBNull.Value;
                emptyRow["DicName"] = System.DBNull.Value;
                result.Tables[0].Rows.InsertAt(emptyRow, 0);
                return result;
            }
            else
            {
                return plates;
            }
        }

        public static DataSet GetPlateList()
        {
            return CheckAndGetPlateList(false);
        }

        /// <summary>
        /// Plate dictionary: cache name "spec2.xml". AutoUpdateDicList uses this same file to
        /// decide when all three dictionaries are stale.
        /// </summary>
        public static DataSet CheckAndGetPlateList(bool fromDB)
        {
            return LoadDicList(fromDB, "spec2.xml", "GetPlateList");
        }

        public static DataSet GetTypeList()
        {
            return CheckAndGetTypeList(false);
        }

        /// <summary>
        /// Type dictionary, cached as "spec3.xml" and fetched with GetTypeList.
        /// </summary>
        public static DataSet CheckAndGetTypeList(bool fromDB)
        {
            return LoadDicList(fromDB, "spec3.xml", "GetTypeList");
        }

        /// <summary>
        /// With loadLocal, filters the cached item set in memory with a DataTable.Select
        /// expression; otherwise the server does the filtering. Each condition is added only when
        /// its input is set: specid &gt; 0, plateid &gt; 0, a non-empty searchkey. For example,
        /// specid 5, plateid 3 and key "ab" give "SpecID in (-1,5) and (PlateID is null or PlateID
        /// = 0 or PlateID = 3) and ( ErrorText like '%ab%' or ECheckCode like '%ab%')". Rows with
        /// SpecID -1, or with a null or 0 PlateID, match any spec or plate.
        /// </summary>
        public static DataSet GetECheckItems(bool loadLocal, bool isUserItem, int specid, int plateid, string searchkey)
        {
            if (loadLocal)
            {
                DataSet result = null;
                // Called before taking the lock, because InitLocalItems may download and takes
                // s_LocalItemsLock itself when it writes the file.
                DataSet localItems = CheckService.InitLocalItems(isUserItem, false);
                lock (s_LocalItemsLock)
                {
                    StringBuilder filter = new StringBuilder();
                    if (specid > 0)
                    {
                        filter.Append("SpecID in (-1," + specid.ToString() + ")");
                    }
                    if (plateid > 0)
                    {
                        if (filter.Length > 0)
                        {
                            filter.Append(" and ");
                        }
                        filter.Append("(PlateID is null or PlateID = 0 or PlateID = " + plateid.ToString() + ")");
                    }
                    if (!string.IsNullOrEmpty(searchkey))
                    {
                        // Single quotes are removed and the key is trimmed before it is placed
                        // inside the quoted LIKE pattern; '%', '*', '[' and ']' are bracketed so
                        // they match literally.
                        searchkey = System.Text.RegularExpressions.Regex.Replace(searchkey.Replace("'", "").Trim(), @"[\[\]%*]", "[$0]");
                        if (filter.Length > 0)
                        {
                            filter.Append(" and ");
                        }
                        filter.Append("( ErrorText like '%" + searchkey + "%' or ECheckCode like '%" + searchkey + "%')");
                    }
                    if (filter.Length > 0)
                    {
                        // Clone copies only the schema. The matching rows are imported one by one,
                        // so the result is detached from the cached set and can be edited freely.
                        result = localItems.Clone();
                        DataRow[] rows = localItems.Tables[0].Select(filter.ToString());
                        foreach (DataRow row in rows)
                        {
                            result.Tables[0].ImportRow(row);
                        }
                    }
                    else
                    {
                        // With no conditions, the entire cached set is returned as a full copy.
                        result = localItems.Copy();
                    }
                }
                return result;
            }
            else
            {
                // Server path: the ids and key are sent as given, without the quote stripping done
                // locally. _userid is null for shared items and the current user id for user
                // items.
                ParameterBuilder parameters = new ParameterBuilder();
                parameters.AddParameter("_specid", specid);
                parameters.AddParameter("_plateid", plateid);
                parameters.AddParameter("_searchkey", searchkey);
                parameters.AddParameter("_userid", isUserItem ? WebService.s_UserID : null);
                return WebService.CallDataSet(CheckService.CheckServiceUrl, "GetECheckItems", parameters);
            }
        }

        /// <summary>
        /// Fetches one check item by id from the server.
        /// </summary>
        public static DataSet GetECheckItem(int checkitemid)
        {
            ParameterBuilder parameters = new ParameterBuilder();
            parameters.AddParameter("_checkitemid", checkitemid);
            return WebService.CallDataSet(CheckServiceUrl, "GetECheckItem", parameters);
        }

        /// <summary>
        /// Creates a check item on the server. _userid is the current user only for user items.
        /// </summary>
        public static void AddECheckItem(bool isUserItem, int specid, int typeid, string code, string text, int sortnum, int plateid)
        {
            ParameterBuilder parameters = new ParameterBuilder();
            parameters.AddParameter("_specid", specid);
            parameters.AddParameter("_code", code);
            parameters.AddParameter("_text", text);
            parameters.AddParameter("_sortnum", sortnum);
            parameters.AddParameter("_typeid", typeid);
            // The plate is sent only when positive, so a plate of 0 or less creates the item
            // without one.
            if (plateid > 0)
            {
                parameters.AddParameter("_plateid", plateid);
            }
            parameters.AddParameter("_userid", isUserItem ? WebService.s_UserID : null);
            WebService.CallObject(CheckServiceUrl, "AddECheckItem", parameters);
        }

        /// <summary>
        /// Unlike AddECheckItem, the plate id is always sent here, even when it is 0.
        /// </summary>
        public static void UpdateECheckItem(int id, int specid, int typeid, string code, string text, int plateid)
        {
            ParameterBuilder parameters = new ParameterBuilder();
            parameters.AddParameter("_id", id);
            parameters.AddParameter("_specid", specid);
            parameters.AddParameter("_typeid", typeid);
            parameters.AddParameter("_code", code);
            parameters.AddParameter("_text", text);
            parameters.AddParameter("_plateid", plateid);
            WebService.CallObject(CheckServiceUrl, "UpdateECheckItem", parameters);
        }

        /// <summary>
        /// Deletes a check item by id on the server.
        /// </summary>
        public static void DeleteECheckItem(int id)
        {
            ParameterBuilder parameters = new ParameterBuilder();
            parameters.AddParameter("_id", id);
            WebService.CallObject(CheckServiceUrl, "DeleteECheckItem", parameters);
        }

        /// <summary>
        /// Asks the server for a new check code. The two ids are sent as strings, not as numbers.
        /// </summary>
        public static string NewECheckCode(int specid, string speccode, int typeid)
        {
            ParameterBuilder parameters = new ParameterBuilder();
            parameters.AddParameter("_specid", specid.ToString());
            parameters.AddParameter("_speccode", speccode);
            parameters.AddParameter("_typeid", typeid.ToString());
            return WebService.CallString(CheckServiceUrl, "NewECheckCode", parameters);
        }

        /// <summary>
        /// Returns the check points that are not deleted (IsDelete null or 0) for one row guid,
        /// linked file id and name. The newest are listed first.
        /// </summary>
        public static DataSet GetECheckPoints(string to_row_guid, int fileid, string filename)
        {
            string sql = "select * from fw_echeck_points where (IsDelete is null or IsDelete=0) and to_row_guid=@to_row_guid and LinkFileID = @LinkFileID and LinkFileName = @LinkFileName order by AddTime desc";
            ParameterBuilder parameters = new ParameterBuilder();
            parameters.AddParameter("to_row_guid", to_row_guid);
            parameters.AddParameter("LinkFileID", fileid);
            parameters.AddParameter("LinkFileName", filename);
            return DataService.OpenDataView("1501826481221", sql, parameters.GlobalParams, true);
        }

        /// <summary>
        /// Goes through the web service instead of a data view. The layer names are passed as one
        /// joined string in the SubmitLayers parameter.
        /// </summary>
        public static DataSet GetECheckPoints(System.Collections.Generic.List<string> submitLayers, int checkfileid, string checkfilename)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["CheckFileID"] = checkfileid;
            parameters["CheckFileName"] = checkfilename;
            parameters["SubmitLayers"] = DataUtility.Join(submitLayers);
            return WebService.CallDataSet(CheckServiceUrl, "GetECheckPoints", parameters);
        }

        /// <summary>
        /// Same deleted-row filter as the row-guid overload, but keyed by submit and check file,
        /// listed oldest first by AddTime.
        /// </summary>
        public static DataSet GetECheckPoints(int submitId, int checkfileid, string checkfilename)
        {
            string sql = "select * from fw_echeck_points where (IsDelete is null or IsDelete=0) and SubmitId=@SubmitId and CheckFileID = @CheckFileID and CheckFileName = @CheckFileName order by AddTime";
            ParameterBuilder parameters = new ParameterBuilder();
            parameters.AddParameter("SubmitId", submitId);
            parameters.AddParameter("CheckFileID", checkfileid);
            parameters.AddParameter("CheckFileName", checkfilename);
            return DataService.OpenDataView("1501826481221", sql, parameters.GlobalParams, true);
        }

        /// <summary>
        /// Matches by block name within a check file. The result can hold several rows if the same
        /// block name was stored more than once.
        /// </summary>
        public static DataSet GetECheckPoint(int checkfileid, string checkfilename, string blockName)
        {
            string sql = "select * from fw_echeck_points where (IsDelete is null or IsDelete=0) and LinkBlockName = @LinkBlockName and CheckFileID = @CheckFileID and CheckFileName = @CheckFileName";
            ParameterBuilder parameters = new ParameterBuilder();
            parameters.AddParameter("CheckFileID", checkfileid);
            parameters.AddParameter("LinkBlockName", blockName);
            parameters.AddParameter("CheckFileName", checkfilename);
            return DataService.OpenDataView("1501826481221", sql, parameters.GlobalParams, true);
        }

        /// <summary>
        /// 获取审计点关联数据
        /// </summary>
        /// <param name="dbCheckPoints"></param>
        /// <param name="blockName"></param>
        /// <param name="checkitemid"></param>
        /// <param name="typeid"></param>
        /// <param name="plateid"></param>
        public static void GetECheckPoint(DataSet dbCheckPoints, string blockName, out int checkitemid, out int typeid, out int plateid, out string activityName, out string drawingName, out string drawingNo)
        {
            // All outputs start at 0 or null, so an unknown block name returns these defaults
            // rather than failing.
            typeid = 0;
            plateid = 0;
            checkitemid = 0;
            activityName = null;
            drawingName = null;
            drawingNo = null;
            // The filter is built by text concatenation, and only the first matching row is used.
            DataRow[] rows = dbCheckPoints.Tables[0].Select("LinkBlockName='" + blockName + "'");
            if (rows.Length != 0)
            {
                DataRow row = rows[0];
                // Convert.ToInt32 throws on DBNull, so a matched row must hold numbers in
                // CheckItemID, TypeID and PlateID.
                checkitemid = Convert.ToInt32(row["CheckItemID"]);
                typeid = Convert.ToInt32(row["TypeID"]);
                plateid = Convert.ToInt32(row["PlateID"]);
                activityName = row["ActivityName"].ToString();
                drawingName = row["DrawingName"].ToString();
                drawingNo = row["DrawingNo"].ToString();
            }
        }

        /// <summary>
        /// No IsDelete condition is added, so deleted points of the submit are returned too. Only
        /// the requiredfields columns are requested.
        /// </summary>
        public static DataSet GetAllECheckPoints(int submitid, string requiredfields)
        {
            StringBuilder sql = new StringBuilder("select * from fw_echeck_points where SubmitId=@SubmitId");
            ParameterBuilder parameters = new ParameterBuilder();
            parameters.AddParameter("SubmitId", submitid);
            return DataService.OpenDataView("1501826481221", sql.ToString(), parameters.GlobalParams, requiredfields,true);
        }

        /// <summary>
        /// Shorthand for the full overload: all creators' rows, deleted rows excluded, and no
        /// block-name restriction.
        /// </summary>
        public static DataSet GetAllECheckPoints(string to_row_guid, int fileid, string filename, string dataFilter, string requiredfields)
        {
            return GetAllECheckPoints(to_row_guid, fileid, filename, dataFilter, requiredfields, false, false, null);
        }

        /// <summary>
        /// Builds the query clause by clause. Each optional clause is appended only when its input
        /// is set. The fixed parameters are added whether or not their clause is present.
        /// </summary>
        public static DataSet GetAllECheckPoints(string to_row_guid, int fileid, string filename, string dataFilter, string requiredfields, bool currUserRows, bool includeDelFlag, System.Collections.Generic.List<string> blockNames)
        {
            StringBuilder sql = new StringBuilder("select * from fw_echeck_points where LinkFileID = @LinkFileID and LinkFileName = @LinkFileName");
            if (!string.IsNullOrEmpty(to_row_guid))
            {
                // A guid also matches rows whose to_row_guid is null or empty, so unbound points
                // are returned along with the bound ones.
                sql.Append(" and (to_row_guid = @to_row_guid or to_row_guid is null or to_row_guid = '')");
            }
            if (currUserRows)
            {
                // Limits the rows to those created by WebService.s_UserID.
                sql.Append(" and CreateUserID =@CreateUserID");
            }
            if (!includeDelFlag)
            {
                sql.Append(" and (IsDelete is null or IsDelete=0) ");
            }
            // dataFilter is inserted into the SQL as given, so it must be a complete condition on
            // fw_echeck_points columns.
            if (!string.IsNullOrEmpty(dataFilter))
            {
                sql.Append(" and ");
                sql.Append(dataFilter);
            }
            // Each block name gets its own numbered parameter. For example, two names yield
            // "LinkBlockName in (@LinkBlockName0,@LinkBlockName1)", bound below to blockNames[0]
            // and blockNames[1].
            if (blockNames != null && blockNames.Count > 0)
            {
                List<string> blockParams = new List<string>();
                for (int i = 0; i < blockNames.Count; i++)
                {
                    blockParams.Add("@LinkBlockName" + i.ToString());
                }
                sql.Append(" and LinkBlockName in (" + DataUtility.Join(blockParams, ",") + ")");
            }
            else
            {
                // Ordering is added only when there is no block list, so a filtered result comes
                // back in whatever order the database returns.
                sql.Append(" order by LinkBlockName");
            }
            ParameterBuilder parameters = new ParameterBuilder();
            parameters.AddParameter("LinkFileID", fileid);
            parameters.AddParameter("LinkFileName", filename);
            // CreateUserID and to_row_guid are always bound; when their clause is absent, they are
            // simply not referenced.
            parameters.AddParameter("CreateUserID", WebService.s_UserID);
            parameters.AddParameter("to_row_guid", to_row_guid);
            if (blockNames != null)
            {
                for (int i = 0; i < blockNames.Count; i++)
                {
                    parameters.AddParameter("LinkBlockName" + i.ToString(), blockNames[i]);
                }
            }
            return DataService.OpenDataView("1501826481221", sql.ToString(), parameters.GlobalParams, requiredfields, true);
        }

        /// <summary>
        /// 获取流程关联数据
        /// </summary>
        /// <returns></returns>
        public static string GetFlowDataEntity(string check_blockname)
        {
            // Returns the to_row_guid of the first point with this check block name. It returns
            // null for an empty name or when nothing matches. This query uses a different data
            // view id from the other check point queries.
            if (string.IsNullOrEmpty(check_blockname)) return null;
            ParameterBuilder parameters = new ParameterBuilder();
            parameters.AddParameter("check_blockname", check_blockname);
            DataSet data = DataService.OpenDataView("1512445110073", "select to_row_guid from fw_echeck_points where check_blockname = @check_blockname",
                        parameters.GlobalParams, true);
            string rowGuid = data.Tables[0].Rows.Count > 0 ? data.Tables[0].Rows[0]["to_row_guid"].ToString() : null;
            return rowGuid;
        }

        /// <summary>
        /// Creates one check point row through CreateDataViewRow, bound to to_row_guid and always
        /// stored with IsDelete 0. It returns true when the row was created.
        /// </summary>
        public static bool AddECheckPoint(string to_row_guid, int checkitemid, string text,
            int typeid, int plateid,
            int fileid, int colorIndex, string blockName, string filename,
            string activityName, string drawingName, string drawingNo, string eCheckJSON, string checkScreenAffixid,
            int submitid)
        {
            string message = null;
            ParameterBuilder parameters = new ParameterBuilder();
            parameters.AddParameter("typeid", typeid, true);
            parameters.AddParameter("plateid", plateid, true);
            parameters.AddParameter("text", text, true);
            parameters.AddParameter("checkitemid", checkitemid, true);
            parameters.AddParameter("LinkFileID", fileid, true);
            parameters.AddParameter("ColorIndex", colorIndex, true);
            parameters.AddParameter("IsDelete", 0, true);
            parameters.AddParameter("LinkBlockName", blockName, true);
            parameters.AddParameter("LinkFileName", filename, true);
            parameters.AddParameter("eCheckJSON", eCheckJSON, true);
            parameters.AddParameter("ActivityName", activityName, true);
            parameters.AddParameter("DrawingName", drawingName, true);
            parameters.AddParameter("DrawingNo", drawingNo, true);
            parameters.AddParameter("CheckScreenAffixid", checkScreenAffixid, true);
            // When ECheckPoint.IsPassECheckPoint accepts the text, three status columns are preset
            // to fixed values when the row is created.
            if(SYNEVAN.FenraDex.CADExt.ECheckPoint.IsPassECheckPoint(text))
            {
                parameters.AddParameter("yzBIM_CheckStatus", 90, true);
                parameters.AddParameter("yzBIM_SubmitStatus", 1, true);
                parameters.AddParameter("yzBIM_proof_isAgree", 1, true);
            }
            // A submit id of 0 or less leaves SubmitId unset on the new row.
            if (submitid > 0)
            {
                parameters.AddParameter("SubmitId", submitid, true);
            }
            DataSet created = DataService.CreateDataViewRow("1501826481221", "to_row_guid", to_row_guid, 1, true, parameters.GlobalParams, out message);
            // The status check and the log entry run only when the row was really created. The
            // method returns false when creation failed.
            if (created != null)
            {
                CheckECheckSubmitStatus(submitid);
                // The log is built from the row returned by the server, so its columns are the
                // stored values.
                AddECheckLog(created.Tables[0].Rows[0], "新增");
            }
            return created != null;
        }

        /// <summary>
        /// Marks the point deleted rather than removing it: IsDelete is set to 1 on the caller's
        /// row and the row is written back. Queries that exclude deleted rows stop returning it,
        /// while GetAllECheckPoints with includeDelFlag still sees it. A delete log entry is then
        /// queued.
        /// </summary>
        public static bool DeleteECheckPoint(DataRow checkRow)
        {
            string message = null;
            string id = checkRow["id"].ToString();
            checkRow["IsDelete"] = 1;
            DataService.UpdateDataView("1501826481221", checkRow, out message);
            AddECheckLog(checkRow, "删除");
            return true;
        }

        /// <summary>
        /// Asks the server only while the cached flag is negative. Any later call returns the
        /// stored answer, even if the user's rights change.
        /// </summary>
        public static bool CheckIsSysAdmin()
        {
            if (s_IsSysAdmin < 0)
            {
                ParameterBuilder parameters = new ParameterBuilder();
                s_IsSysAdmin = WebService.CallInt(CheckServiceUrl, "CheckIsSysAdmin", parameters);
            }
            return s_IsSysAdmin == 1;
        }

        /// <summary>
        /// 批号排序
        /// </summary>
        /// <param name="ids"></param>
        public static void SortECheckItems(List<int> ids)
        {
            if (ids.Count == 0) return;
            StringBuilder idList = new StringBuilder();
            foreach (int id in ids)
            {
                if (idList.Length > 0)
                {
                    idList.Append(",");
                }
                idList.Append(id);
            }
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["Ids"] = idList.ToString();
            WebService.CallObject(CheckServiceUrl, "SortECheckItems", parameters);
        }

        /// <summary>
        /// Guards s_FileSpecNames. The lock is held across the server call, so concurrent requests
        /// for the same file id produce a single call.
        /// </summary>
        private static object s_FileSpecLock = new object();
        /// <summary>
        /// Caches spec names per file id for the life of the process, with no expiry. A null
        /// returned by the server is cached as well.
        /// </summary>
        private static Dictionary<int, string> s_FileSpecNames = new Dictionary<int, string>();

        public static string GetFileSpecName(int fileid)
        {
            lock (s_FileSpecLock)
            {
                if (!s_FileSpecNames.ContainsKey(fileid))
                {
                    ParameterBuilder parameters = new ParameterBuilder();
                    parameters.AddParameter("fileid", fileid);
                    s_FileSpecNames[fileid] = WebService.CallString(CheckServiceUrl, "GetFileSpecName", parameters);
                }
                return s_FileSpecNames[fileid];
            }
        }

        /// <summary>
        /// Creates the "_eCheck" folder on first use, so callers can write into the returned path
        /// directly.
        /// </summary>
        public static string GetECheckPath()
        {
            string path = System.IO.Path.Combine(BIMHelper.DesignDirectory, "_eCheck");
            if (!System.IO.Directory.Exists(path))
            {
                FileService.CreateDirectory(path);
            }
            return path;
        }

        /// <summary>
        /// Builds "&lt;userId&gt;_&lt;orgGuid&gt;_&lt;dicName&gt;.xml". For example, user "u1", org
        /// "o1" and "spec1.xml" give "u1_o1_spec1.xml.xml", because dicName already carries an
        /// extension.
        /// </summary>
        public static string GetLocalDicPath(string dicName)
        {
            string userId = WebService.s_UserID;
            string orgGuid = WebService.s_Orguid;
            string fileName = userId + "_" + orgGuid + "_" + dicName;
            return Path.Combine(GetECheckPath(), fileName + ".xml");
        }

        /// <summary>
        /// Shared items go to "&lt;userId&gt;_&lt;orgGuid&gt;.xml", and user items to
        /// "&lt;userId&gt;_&lt;orgGuid&gt;_&lt;userId&gt;.xml". With user "u1" and org "o1", these
        /// are "u1_o1.xml" and "u1_o1_u1.xml".
        /// </summary>
        public static string GetLocalFilePath(bool isUserItem)
        {
            string userId = WebService.s_UserID;
            string orgGuid = WebService.s_Orguid;
            string fileName = userId + "_" + orgGuid + (isUserItem ? "_" + userId : "");
            return Path.Combine(GetECheckPath(), fileName + ".xml");
        }

        /// <summary>
        /// Returns the cached item set, or downloads it when forceUpdate is set or the file is
        /// missing, empty, unreadable, or holds no table. The file is read without
        /// s_LocalItemsLock; only the write takes it.
        /// </summary>
        public static DataSet InitLocalItems(bool isUserItem, bool forceUpdate)
        {
            DataSet items = null;
            bool download = true;
            string localPath = GetLocalFilePath(isUserItem);
            FileInfo localFile = new FileInfo(localPath);
            if (forceUpdate)
            {
                download = true;
            }
            else if (localFile.Exists && localFile.Length > 0L)
            {
                try
                {
                    items = new DataSet();
                    items.ReadXml(localPath);
                    // A file that parses but contains no table counts as missing.
                    download = items.Tables.Count == 0;
                }
                catch (Exception ex)
                {
                    download = true;
                    Log.Write(ex);
                }
            }
            if (download)
            {
                // The loadLocal false path goes straight to the server, so this cannot loop back
                // into InitLocalItems. The -1 ids and null key fetch the unfiltered list.
                items = GetECheckItems(false, isUserItem, -1, -1, null);
                lock (s_LocalItemsLock)
                {
                    items.WriteXml(localPath, System.Data.XmlWriteMode.WriteSchema);
                }
            }
            return items;
        }

        /// <summary>
        /// True only for a file that exists and was last written more than 14400 seconds (four
        /// hours) ago, by local time. A missing file is reported as not expired.
        /// </summary>
        private static bool IsExpired(string path)
        {
            FileInfo file = new FileInfo(path);
            if (!file.Exists)
            {
                return false;
            }
            return (DateTime.Now - file.LastWriteTime).TotalSeconds > 14400.0;
        }

        /// <summary>
        /// Refreshes one item cache only when a user id and an organization id are both set and the
        /// file has expired. Because a missing file is not expired, nothing is downloaded here for
        /// a missing file; InitLocalItems covers that case on first use. Errors are logged and
        /// swallowed.
        /// </summary>
        private static void UpdateLocalItems(bool isUserItem)
        {
            try
            {
                string userId = WebService.s_UserID;
                string orgGuid = WebService.s_Orguid;
                if (string.IsNullOrEmpty(userId))
                {
                    return;
                }
                if (string.IsNullOrEmpty(orgGuid))
                {
                    return;
                }
                string localPath = GetLocalFilePath(isUserItem);
                if (IsExpired(localPath))
                {
                    InitLocalItems(isUserItem, true);
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }

        /// <summary>
        /// 每4小时更新
        /// </summary>
        public static void AutoUpdateDicList()
        {
            // The plate dictionary file stands in for all three dictionaries. They are refreshed
            // when it has expired, or when the shared item cache exists but this file does not. If
            // neither file exists, nothing is downloaded, and any download error reaches the
            // caller.
            string itemsPath = GetLocalFilePath(false);
            string dicPath = GetLocalDicPath("spec2.xml");
            if (IsExpired(dicPath) || File.Exists(itemsPath) && !File.Exists(dicPath))
            {
                UpdateDicList();
            }
        }

        public static void UpdateDicList()
        {
            // Forces all three dictionaries from the server in turn; each download rewrites its
            // cache file.
            CheckAndGetSpecList(true);
            CheckAndGetPlateList(true);
            CheckAndGetTypeList(true);
        }

        /// <summary>
        /// 每4小时更新
        /// </summary>
        public static void AutoUpdateLocal()
        {
            // Dictionaries are refreshed first, then the shared items, then the user items. Only
            // the item refreshes swallow their own errors.
            AutoUpdateDicList();
            UpdateLocalItems(false);
            UpdateLocalItems(true);
        }

        /// <summary>
        /// Compares the drawing's check points (columns TextContents, BlockName, ColorIndex) with
        /// the stored rows for the given block names. Drawing rows with empty text are skipped. A
        /// block with no stored row becomes a new check point. A block whose stored text differs
        /// only has ErrorText changed in memory. All text changes are then saved in one update at
        /// the end.
        /// </summary>
        public static void CheckAndSubmitECheckRows(System.Data.DataTable dwgCheckPoints, string to_row_guid, int linkfileid, string linkfilename, List<string> blockNames, int checkVersionNo, int workitemId)
        {
            int submitId = 0;
            string message = null;
            string dbFields = "CheckItemID,TypeID,PlateID,ColorIndex,ErrorText,LinkBlockName,LinkFileName,eCheckJSON";
            // Deleted rows are included, so a block whose stored point was deleted counts as
            // existing and is not created again.
            DataSet dbPoints = CheckService.GetAllECheckPoints(null, linkfileid, linkfilename, null, dbFields, false, true, blockNames);
            foreach (DataRow row in dwgCheckPoints.Rows)
            {
                string errorText = row["TextContents"].ToString();
                string blockName = row["BlockName"].ToString();
                if(string.IsNullOrEmpty(errorText))
                {
                    continue;
                }
                DataRow[] dbRows = dbPoints.Tables[0].Select("LinkBlockName = '" + blockName + "'");
                if (dbRows.Length == 0)
                {
                    int checkitemid;
                    int typeid;
                    int plateid;
                    string activityName;
                    string drawingName;
                    string drawingNo;

                    DataRow newRow = dbPoints.Tables[0].NewRow();
                    string eCheckJSON = SYNEVAN.FenraDex.CADExt.ECheckPoint.GetECheckJSON(row);
                    int colorIndex = Convert.ToInt32(row["ColorIndex"]);
                    // The stored row found under the block's original name supplies the check
                    // item, type, plate, drawing name and number. If no such row exists, these
                    // stay at 0 or null.
                    string dicname = SYNEVAN.FenraDex.CADExt.ECheckPoint.GetOriginalName(blockName);
                    CheckService.GetECheckPoint(dbPoints, dicname, out checkitemid, out typeid, out plateid, out activityName, out drawingName, out drawingNo);
                    activityName = null;
                    // The submit id is fetched on the first new point only. If the lookup returns
                    // -1, it is tried again for the next new point, and AddECheckPoint leaves
                    // SubmitId unset in the meantime.
                    if (submitId < 1)
                    {
                        submitId = CheckService.GetCurrSubmitID(linkfilename, linkfileid, checkVersionNo, workitemId);
                    }
                    // New points are created on the server directly, not added to dbPoints, so the
                    // changes collected below contain only the text edits.
                    CheckService.AddECheckPoint(to_row_guid, checkitemid, errorText, typeid, plateid, linkfileid, colorIndex, blockName, linkfilename, activityName, drawingName, drawingNo, eCheckJSON, null, submitId);
                }
                else if (!IsSameErrorText(errorText, dbRows[0]["ErrorText"].ToString()))
                {
                    dbRows[0]["ErrorText"] = errorText;
                }
            }
            // GetChanges returns null when no row was modified, hence the null check before
            // updating.
            DataSet changes = dbPoints.GetChanges(DataRowState.Modified);
            if (changes != null && changes.Tables[0].Rows.Count > 0)
            {
                DataService.UpdateDataView("1501826481221", changes, out message);
            }
        }

        /// <summary>
        /// Removes every "{tag}" token (built from ECheckPoint.CurrBlockNameTag) from both texts,
        /// then compares them ignoring case. For example, with tag T, "Wall{T}" and "WALL" are
        /// equal, so no update is made.
        /// </summary>
        private static bool IsSameErrorText(string text1, string text2)
        {
            text1 = text1.Replace("{" + SYNEVAN.FenraDex.CADExt.ECheckPoint.CurrBlockNameTag + "}", "");
            text2 = text2.Replace("{" + SYNEVAN.FenraDex.CADExt.ECheckPoint.CurrBlockNameTag + "}", "");
            return text1.Equals(text2, System.StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Requests only the id column, and returns true as soon as at least one point that is not
        /// deleted exists for the file and block.
        /// </summary>
        public static bool ExistsECheckPoints(int fileid, string blockName)
        {
            string sql = "SELECT id from fw_echeck_points where (IsDelete is null or IsDelete=0) and LinkFileID = @LinkFileID and LinkBlockName = @LinkBlockName";
            ParameterBuilder parameters = new ParameterBuilder();
            parameters.AddParameter("LinkFileID", fileid);
            parameters.AddParameter("LinkBlockName", blockName);
            DataSet data = DataService.OpenDataView("1501826481221", sql, parameters.GlobalParams, "id", true);
            return data.Tables[0].Rows.Count > 0;
        }

        /// <summary>
        /// 获取设计文档流程绑定直听意见名称列表
        /// </summary>
        /// <param name="to_row_guid"></param>
        /// <param name="checkFileId"></param>
        /// <param name="unWfSubmitNames"></param>
        /// <returns></returns>
        public static int GetECheckCount(string to_row_guid, int checkFileId, out List<string> unWfSubmitNames)
        {
            // The query groups by SubmitId, so the method counts submit groups, not points. Groups
            // with an empty SubmitId add their workflow_name to the list. For example, points in
            // submits 4 and 9 plus some with no submit return 3, and one name is listed.
            unWfSubmitNames = new List<string>();
            string sql = "SELECT workflow_name,SubmitId,count(*) from fw_echeck_points where (IsDelete is null or IsDelete=0) and CheckFileID = @CheckFileID and to_row_guid = @to_row_guid group by SubmitId";
            ParameterBuilder parameters = new ParameterBuilder();
            parameters.AddParameter("CheckFileID", checkFileId);
            parameters.AddParameter("to_row_guid", to_row_guid);
            DataSet data = DataService.OpenDataView("1501826481221", sql, parameters.GlobalParams, "workflow_name");
            foreach (DataRow row in data.Tables[0].Rows)
            {
                if (row["SubmitId"].ToString().Length == 0)
                {
                    unWfSubmitNames.Add(row["workflow_name"].ToString());
                }
            }
            return data.Tables[0].Rows.Count;
        }

        public static bool ExistsECheckPoints(DataSet wfDataEntity)
        {
            List<string> unWfSubmitNames = null;
            // Passes -1 as the check file id and drops the name list.
            return ExistsECheckPoints(wfDataEntity, -1, out unWfSubmitNames);
        }

        /// <summary>
        /// 是否存在未提交的点
        /// </summary>
        /// <param name="wfDataEntity"></param>
        /// <returns></returns>
        public static bool ExistsECheckPoints(DataSet wfDataEntity, int checkFileId, out List<string> unWfSubmitNames)
        {
            // The list stays null on the early returns, so callers must allow for null as well as
            // for an empty list.
            unWfSubmitNames = null;
            // A missing or empty entity, or one without an id column, returns true without
            // querying the server.
            if (wfDataEntity == null || wfDataEntity.Tables[0].Rows.Count == 0 || !wfDataEntity.Tables[0].Columns.Contains("id"))
            {
                return true;
            }
            string rowGuid = wfDataEntity.Tables[0].Rows[0]["id"].ToString();
            if (string.IsNullOrEmpty(rowGuid))
            {
                return true;
            }
            else
            {
                int count = CheckService.GetECheckCount(rowGuid, checkFileId, out unWfSubmitNames);
                return count > 0;
            }
        }

        /// <summary>
        /// Same encoding as SortECheckItems, sent to SortTypeItems: ids joined with commas in list
        /// order, and nothing is sent for an empty list.
        /// </summary>
        public static void SortTypeItems(List<int> ids)
        {
            if (ids.Count == 0) return;
            StringBuilder idList = new StringBuilder();
            foreach (int id in ids)
            {
                if (idList.Length > 0)
                {
                    idList.Append(",");
                }
                idList.Append(id);
            }
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["Ids"] = idList.ToString();
            WebService.CallObject(CheckServiceUrl, "SortTypeItems", parameters);
        }

        /// <summary>
        /// Same encoding again, for plate dictionary order.
        /// </summary>
        public static void SortPlateItems(List<int> ids)
        {
            if (ids.Count == 0) return;
            StringBuilder idList = new StringBuilder();
            foreach (int id in ids)
            {
                if (idList.Length > 0)
                {
                    idList.Append(",");
                }
                idList.Append(id);
            }
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["Ids"] = idList.ToString();
            WebService.CallObject(CheckServiceUrl, "SortPlateItems", parameters);
        }

        /// <summary>
        /// These dictionary edits do not touch the local cache files. The cached lists change only
        /// on a forced load or on the four-hour refresh.
        /// </summary>
        public static bool AddTypeItem(string dicname)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["DicName"] = dicname;
            return WebService.CallBool(CheckServiceUrl, "AddTypeItem", parameters);
        }

        public static bool UpdateTypeItem(int dicid, string dicname)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["DicID"] = dicid;
            parameters["DicName"] = dicname;
            return WebService.CallBool(CheckServiceUrl, "UpdateTypeItem", parameters);
        }

        public static bool AddPlateItem(string dicname)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["DicName"] = dicname;
            return WebService.CallBool(CheckServiceUrl, "AddPlateItem", parameters);
        }

        /// <summary>
        /// Each of these calls returns the server's boolean answer unchanged.
        /// </summary>
        public static bool UpdatePlateItem(int dicid, string dicname)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["DicID"] = dicid;
            parameters["DicName"] = dicname;
            return WebService.CallBool(CheckServiceUrl, "UpdatePlateItem", parameters);
        }

        public static bool DeleteTypeItem(int dicid)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["DicID"] = dicid;
            return WebService.CallBool(CheckServiceUrl, "DeleteTypeItem", parameters);
        }

        public static bool DeletePlateItem(int dicid)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["DicID"] = dicid;
            return WebService.CallBool(CheckServiceUrl, "DeletePlateItem", parameters);
        }

        /// <summary>
        /// Optional filters are sent only when set: an item id above 0, and statuses above -1, so 0
        /// is a real status filter.
        /// </summary>
        public static DataSet GetECheckSubmits(int workFileId, int workitemid, int modifyStatus, int verifyStatus)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["WorkFileId"] = workFileId;
            if (workitemid > 0)
            {
                parameters["Id"] = workitemid;
            }
            if (modifyStatus > -1)
            {
                parameters["ModifyStatus"] = modifyStatus;
            }
            if (verifyStatus > -1)
            {
                parameters["VerifyStatus"] = verifyStatus;
            }
            return WebService.CallDataSet(CheckServiceUrl, "GetECheckSubmits", parameters);
        }

        /// <summary>
        /// Returns -1 when the server finds no current submit row.
        /// </summary>
        public static int GetCurrSubmitID(string checkFileName, int checkFileId, int checkVersionNo, int workitemId)
        {
            DataRow submitRow = GetCurrSubmitRow(checkFileName, checkFileId, checkVersionNo, workitemId);
            return (submitRow == null) ? -1 : Convert.ToInt32(submitRow["Id"]);
        }

        /// <summary>
        /// Adds the current check layer from ECheckPoint to the lookup. Only the first row of the
        /// server's table is used, and null is returned when the table is null or empty.
        /// </summary>
        public static DataRow GetCurrSubmitRow(string checkFileName, int checkFileId, int checkVersionNo, int workitemId)
        {
            string checkLayer = SYNEVAN.FenraDex.CADExt.ECheckPoint.GetCurrentCheckLayer();
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["CheckFileName"] = checkFileName;
            parameters["CheckFileID"] = checkFileId;
            parameters["CheckLayer"] = checkLayer;
            parameters["CheckVersionNo"] = checkVersionNo;
            parameters["workitemId"] = workitemId;
            DataTable table = WebService.CallDataTable(CheckServiceUrl, "GetCurrSubmitID", parameters);
            return (table != null && table.Rows.Count > 0) ? table.Rows[0] : null;
        }

        public static void CheckECheckSubmitStatus(int submitId)
        {
            // Runs on the thread pool and returns at once. Server errors are only logged, never
            // reported to the caller. AddECheckPoint calls this even when the submit id is 0 or
            // less.
            System.Threading.ThreadPool.QueueUserWorkItem((state1) =>
            {
                try
                {
                    string checkLayer = SYNEVAN.FenraDex.CADExt.ECheckPoint.GetCurrentCheckLayer();
                    Dictionary<string, object> parameters = new Dictionary<string, object>();
                    parameters["SubmitId"] = submitId;
                    WebService.CallObject(CheckServiceUrl, "CheckECheckSubmitStatus", parameters);
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                }
            });
        }

        /// <summary>
        /// The flag is sent as 1 or 0, and the check names as one joined string. Returns the
        /// server's answer.
        /// </summary>
        public static bool AddECheckSubmit(string checkFileName, int checkFileId, int checkVersionNo,
            int workitemId, string submitLayer, string submitAffixid, string submitRemark, System.Collections.Generic.List<string> eCheckNames, bool sendNotifyMsg)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["CheckVersionNo"] = checkVersionNo;
            parameters["CheckFileName"] = checkFileName;
            parameters["CheckFileID"] = checkFileId;
            parameters["workitemId"] = workitemId;
            parameters["SubmitLayer"] = submitLayer;
            parameters["SubmitRemark"] = submitRemark;
            parameters["SubmitAffixid"] = submitAffixid;
            parameters["SendNotifyMsg"] = sendNotifyMsg ? 1 : 0;

            parameters["ECheckNames"] = DataUtility.Join(eCheckNames);
            return WebService.CallBool(CheckServiceUrl, "AddECheckSubmit", parameters);
        }


        public static void AddECheckLog(DataRow checkRow, string logType)
        {
            // Runs on the thread pool, so the row is read after the caller has moved on, and any
            // later edits the caller makes to it may be included. Labels are added only when their
            // commit column is non-empty. Proof statuses 1 to 3 and verify statuses 1 and 2 map to
            // fixed labels; other values add nothing. A missing column throws inside the work
            // item, which is caught and logged, so no log entry is written.
            System.Threading.ThreadPool.QueueUserWorkItem((state1) =>
            {
                try
                {
                    List<string> logTexts = new List<string>();
                    string checkFileName;
                    int checkFileId;
                    string linkFileName, linkBlockName;

                    if (checkRow["yzBIM_ProofCommit"].ToString().Length > 0)
                    {
                        int proofStatus = Convert.ToInt32(checkRow["yzBIM_ProofStatus"]);
                        if (proofStatus == 1) logTexts.Add("已改正");
                        else if (proofStatus == 2) logTexts.Add("已说明");
                        else if (proofStatus == 3) logTexts.Add("已省略");
                    }
                    if(checkRow["yzBIM_proof_remark"].ToString().Length > 0)
                    {
                        logTexts.Add(checkRow["yzBIM_proof_remark"].ToString());
                    }
                    if (checkRow["yzBIM_VerifyCommit"].ToString().Length > 0)
                    {
                        int verifyStatus = Convert.ToInt32(checkRow["yzBIM_VerifyStatus"]);
                        if (verifyStatus == 1) logTexts.Add("通过");
                        else if (verifyStatus == 2) logTexts.Add("补充");
                    }
                    if (checkRow["yzBIM_verify_remark"].ToString().Length > 0)
                    {
                        logTexts.Add(checkRow["yzBIM_verify_remark"].ToString());
                    }
                    checkFileName = checkRow["CheckFileName"].ToString();
                    checkFileId = Convert.ToInt32(checkRow["CheckFileID"]);
                    linkFileName = checkRow["LinkFileName"].ToString();
                    linkBlockName = checkRow["LinkBlockName"].ToString();

                    CheckService.AddECheckLog(checkFileName, checkFileId, linkFileName, linkBlockName, logTexts, logType);
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                }
            });
        }

        /// <summary>
        /// Sends the collected texts joined into one LogText value, together with the check file
        /// id, link file, block name and log type.
        /// </summary>
        private static void AddECheckLog(string checkFileName, int checkFileId,
            string linkFileName, string linkBlockName, List<string> logText, string logType)
        {
            ParameterBuilder parameters = new ParameterBuilder();
            parameters.AddParameter("CheckFileID", checkFileId);
            parameters.AddParameter("LinkFileName", linkFileName);
            parameters.AddParameter("LinkBlockName", linkBlockName);
            parameters.AddParameter("LogText", DataUtility.Join(logText));
            parameters.AddParameter("LogType", logType);
            WebService.CallBool(CheckService.CheckServiceUrl, "AddECheckLog", parameters);
        }

        public static int GetECheckPointWfState(int checkFileId, string checkFileName, string to_row_guid, string blockName, bool isDeigner)
        {
            // With neither a row guid nor a block name, returns -1 without calling the server.
            if (string.IsNullOrEmpty(to_row_guid) && string.IsNullOrEmpty(blockName))
            {
                return -1;
            }
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["CheckFileID"] = checkFileId;
            parameters["CheckFileName"] = checkFileName;
            parameters["to_row_guid"] = to_row_guid;
            parameters["check_blockname"] = blockName;
            // Sent as 1 or 0 under the parameter name IsDeigner, spelled exactly as the service
            // expects it.
            parameters["IsDeigner"] = isDeigner ? 1 : 0;
            return WebService.CallInt(CheckServiceUrl, "GetECheckPointWfState", parameters);
        }

        public static System.Data.DataSet GetECheckSubmits2(string requiredfields, List<int> submitIds)
        {
            // An empty id list returns null rather than an empty set, with no server call.
            if (submitIds.Count == 0) { return null; }
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["requiredfields"] = requiredfields;
            parameters["submitIds"] = DataUtility.Join(submitIds);
            return WebService.CallDataSet(CheckService.CheckServiceUrl, "GetECheckSubmits2", parameters);
        }

        public static string GetTeamSpecUserID(string proj_id, string spec_name)
        {
            string sql = "select * from fw_team where proj_id = @proj_id and spec_name = @spec_name";
            ParameterBuilder parameters = new ParameterBuilder();
            parameters.AddParameter("proj_id", proj_id);
            parameters.AddParameter("spec_name", spec_name);
            // This data view overload takes its arguments in a different order: a flag first, then
            // the SQL, then the view id.
            DataSet data = DataService.OpenDataView(false, sql, "1480992108691", parameters.GlobalParams);
            // Returns the user_id of the first team row only. It returns null when there is no
            // table, no row, or no user_id column.
            if (data != null && data.Tables.Count > 0 && data.Tables[0].Rows.Count > 0 && data.Tables[0].Columns.Contains("user_id"))
            {
                return data.Tables[0].Rows[0]["user_id"].ToString();
            }
            else
            {
                return null;
            }
        }
    }
}
