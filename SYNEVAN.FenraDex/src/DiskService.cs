/*
 * Wraps the client's cloud-disk and archive operations: folder and file listings, folder creation,
 * uploads and downloads, deletion, previews and file-borrowing records. Many methods pack their
 * arguments into a name-to-value dictionary and send it to a named method of the DiskService
 * endpoint through WebService. They hand back its table, its boolean or its dictionary of out
 * values. Others work on DataService data views keyed by fixed data ids. Folder uploads walk a
 * local directory tree depth first: each level finds or creates the matching remote folder or
 * catalog, uploads its files after the allowed-extension filter, and then recurses into
 * subdirectories with a growing list of folder ids passed as log_folder_ids. All members are
 * static, and the class holds no mutable state.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Data;
using System.Web;
using Autodesk.AutoCAD.Runtime;
using SYNEVAN.FenraDex.Model;
using SYNEVAN.FenraDex.Commands;

namespace SYNEVAN.FenraDex
{
    /// <summary>
    /// 云图服务类
    /// </summary>
    class DiskService
    {
        /// <summary>
        /// Data id of the folder tree table. UploadOtherArchFolder passes it to CreateArchFolder
        /// when a local folder has no remote folder of the same name.
        /// </summary>
        internal const string c_arch_dataid = "9792ad55-2368-4ae0-9da0-2c0538d7a727";
        internal const string c_file_dataid = "cacc9778-3d70-4ca1-857d-0f902ef293c6";
        /// <summary>
        /// Data id of the borrow-box view used by every method in the borrowing region. The queries
        /// there filter by the current WebService.s_UserID, while DeleteBorrowFile deletes by row
        /// key alone.
        /// </summary>
        internal const string c_borrowbox_dataid = "f0047432-2c75-4e48-aefb-12ed6f47504d";

        /// <summary>
        /// Rebuilt from WebService.Url on every read, so a change of server address takes effect on
        /// the next call.
        /// </summary>
        internal static string DiskServiceUrl
        {
            get { return WebService.Url + "/Service/DiskService.asmx"; }
        }

        /// <summary>
        /// Lists folders through the service method GetCloudDiskFolders. parchive is sent as the
        /// text "true" or "false", and null category, nodetype or search_key values go through as
        /// null entries. UploadOtherArchFolder calls it with category "other" to look for a child
        /// folder by name.
        /// </summary>
        public static DataTable GetCloudDiskFolders(int proj_id, string category, string nodetype, string folderid, bool parchive, string search_key)
        {
            Dictionary<string, object> ps = new Dictionary<string, object>();
            ps["category"] = category;
            ps["nodetype"] = nodetype;
            ps["folderid"] = folderid;
            ps["parchive"] = parchive ? "true" : "false";
            ps["search_key"] = search_key;
            ps["proj_id"] = proj_id;
            return WebService.CallDataTable(DiskServiceUrl, "GetCloudDiskFolders", ps);
        }

        /// <summary>
        /// Lists a folder's files by category through the disk service. The four-argument overload
        /// below reads them from a data view instead.
        /// </summary>
        public static DataTable GetCloudDiskFiles(int proj_id, string category, string folderid)
        {
            Dictionary<string, object> ps = new Dictionary<string, object>();
            ps["proj_id"] = proj_id;
            ps["category"] = category;
            ps["folderid"] = folderid;
            return WebService.CallDataTable(DiskServiceUrl, "GetCloudDiskFiles", ps);
        }

        /// <summary>
        /// Lists the files attached to one folder row through a master-detail data view: pdataid
        /// names the master model and dataid its detail. Returns null when either model is unknown,
        /// when no foreign-key value can be taken from folderRow, or when the view returns no
        /// table. The foreign-key field and value from GetAffixFKInfo are added as a named
        /// parameter next to proj_id, and the key value is also passed as the parent key to
        /// OpenDataView1.
        /// </summary>
        public static DataTable GetCloudDiskFiles(int proj_id, string pdataid, string dataid, DataRow folderRow)
        {
            DataModel model = DataService.GetDataModel(pdataid);
            if (model == null)
                return null;

            DataDetailModel detailModel = model.getDetailModel(dataid);
            if (detailModel == null)
                return null;

            //归档文件 卷册ID、图号
            string fkField = null;
            object pKeyValue = null;
            GetAffixFKInfo(pdataid, dataid, folderRow, out fkField, out pKeyValue);
            if (pKeyValue == null)
                return null;

            ParameterBuilder pb = new ParameterBuilder();
            pb.AddParameter("proj_id", proj_id);
            pb.AddParameter(fkField, pKeyValue);
            DataSet ds = DataService.OpenDataView1(false, dataid, pdataid, pKeyValue, pb.GlobalParams);

            if (ds != null && ds.Tables.Count > 0)
                return ds.Tables[0];

            return null;
        }

        /// <summary>
        /// Pass-through to DataService.GetDetialFKInfo, through which callers get the same
        /// foreign-key field and value that GetCloudDiskFiles filters on.
        /// </summary>
        public static void GetAffixFKInfo(string pdataid, string dataid, DataRow folderRow, out string fkField, out object pKeyValue)
        {
            DataService.GetDetialFKInfo(pdataid, dataid, folderRow, out fkField, out pKeyValue);
        }

        //获取归档树权限
        public static DataTable GetArtTreePermission_old(int proj_id, string category, string folderid)
        {
            bool returnValue = false;
            object result = null;
            string text = null;
            Type resultType = null;
            Dictionary<string, object> ps = new Dictionary<string, object>();
            ps["category"] = category;
            ps["folderid"] = folderid;
            ps["proj_id"] = proj_id;

            Dictionary<string, object> outs = null;
            // The call's return value and result are not used. The table arrives as a JSON string
            // in the out value named "dt", and a missing dictionary, a missing key or an empty
            // string each yields null rather than an empty table.
            WebService.Call(DiskServiceUrl, "GetArtTreePermission", ps, resultType, out returnValue, out text, out result, out outs);
            if (outs == null || !outs.ContainsKey("dt"))
                return null;

            string nameDT = outs["dt"].ToString();
            if (string.IsNullOrEmpty(nameDT))
                return null;

            return JsonUtil.DeserializeObject<DataTable>(nameDT);
        }

        //arch权限配置
        public static void GetArchGlobalPermission(ref string bimPlotPerm, ref string bimPublicPerm, ref string app_config_103_old)
        {
            bool result = false;
            object callResult = null;
            string reason = null;
            Type resultType = null;
            Dictionary<string, object> ps = null, outs = null;
            // The call takes no parameters. Each ref argument is overwritten only when the out
            // dictionary holds its key, so the caller's incoming values stand as defaults for any
            // setting the server omits.
            WebService.Call(DiskServiceUrl, "GetArchGlobalPermission", ps, resultType, out result, out reason, out callResult, out outs);

            if (outs.ContainsKey("app_config_103_old"))
                app_config_103_old = outs["app_config_103_old"].ToString();

            if (outs.ContainsKey("bimPlotPerm"))
                bimPlotPerm = outs["bimPlotPerm"].ToString();

            if (outs.ContainsKey("bimPublicPerm"))
                bimPublicPerm = outs["bimPublicPerm"].ToString();
        }

       

        /// <summary>
        /// 创建归档目录
        /// </summary>
        /// <param name="dataid">树表ID：用于获取归档目录新行</param>
        /// <param name="pid">父目录ID</param>
        /// <param name="proj_id">工程ID</param>
        /// <param name="treename">目录名称</param>
        /// <returns>新建后的目录ROW</returns>
        public static DataRow CreateArchFolder(string dataid, string pid, int proj_id, string treename)
        {
            string message;
            // CreateDataViewRow returns a DataSet whose first table holds the new, unsaved row.
            // This overload passes true as its flag, while the overload that takes proj_id as a
            // string passes false.
            DataSet ds = DataService.CreateDataViewRow(dataid, true, out message);//构造新行
            bool result = ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0;
            if (result)
            {
                DataRow row = ds.Tables[0].Rows[0];
                row["pid"] = pid;
                row["name"] = treename;
                row["proj_id"] = proj_id;
                // The row is returned once it has been built; the outcome of UpdateDataView does
                // not change the return value.
                DataService.UpdateDataView(dataid, row, out message); //保存新行
            }
            return result ? ds.Tables[0].Rows[0] : null;
        }

       

        /// <summary>
        /// Asks the server to create a new Office document in a disk folder from a template
        /// attachment, and returns the server's boolean.
        /// </summary>
        public static bool CreateDiskOfficeFile(int diskid, int proj_id, int folderid, string category, string newfilename, string template_affixid)
        {
            Dictionary<string, object> ps = new Dictionary<string, object>();
            ps["diskid"] = diskid;
            ps["proj_id"] = proj_id;
            ps["folderid"] = folderid;
            ps["category"] = category;
            ps["newfilename"] = newfilename;
            ps["template_affixid"] = template_affixid;
            return WebService.CallBool(DiskServiceUrl, "CreateDiskOfficeFile", ps);
        }

        
        

        /// <summary>
        /// Template files for a BIM catalog come from the disk service, while GetPubTemplateFiles
        /// below reads project templates from a data view.
        /// </summary>
        public static DataTable GetBIMTemplateFiles(int catalogid)
        {
            Dictionary<string, object> ps = new Dictionary<string, object>();
            ps["catalogid"] = catalogid;
            return WebService.CallDataTable(DiskServiceUrl, "GetBIMTemplateFiles", ps);
        }

        /// <summary>
        /// Reads public templates straight from a data view. proj_id is an int, so the IN clause is
        /// built by concatenation; 42 gives "and proj_id in (42)". Returns the first table, or null
        /// when there is none.
        /// </summary>
        public static DataTable GetPubTemplateFiles(int proj_id)
        {
            string dataid = "8b51a3dd-58cc-469c-9267-0223ff7a3328";
            string strWhere = "and proj_id in (" + proj_id.ToString() + ")";
            DataSet ds = DataService.OpenDataView(false, dataid, strWhere);
            if (ds != null && ds.Tables.Count > 0)
                return ds.Tables[0];

            return null;
        }

        /// <summary>
        /// Does nothing for a null or empty fn. Otherwise it sets download_from to "doc_load" and
        /// AppType to "client", joins log_folder_ids into one value, and hands the dictionary to
        /// the overload that does the transfer.
        /// </summary>
        public static void DownloadArchFiles(string fn, int catalogID, string disk_category, List<string> log_folder_ids, string saveFilePath)
        {
            if (string.IsNullOrEmpty(fn))
                return;
            Dictionary<string, object> ps = new Dictionary<string, object>();
            ps["fn"] = fn;
            ps["catalogID"] = catalogID;
            ps["disk_category"] = disk_category;
            ps["log_folder_ids"] = DataUtility.Join(log_folder_ids);
            ps["download_from"] = "doc_load";
            ps["AppType"] = "client";
            DownloadArchFiles(ps, saveFilePath);
        }
        public static void DownloadArchFiles(Dictionary<string, object> ps, string saveFilePath)
        {
            // The parameters are put on the client by SetWebClientHeader for the
            // "app/net/file/docload" route. The response from UserAPIServiceUrl is then saved to
            // saveFilePath.
            using (EZWebClient wc = new EZWebClient())
            {
                WebService.SetWebClientHeader(wc, "app/net/file/docload", ps, true);
                wc.DownloadFile(DataService.UserAPIServiceUrl, saveFilePath);
                FileInfo fi = new FileInfo(saveFilePath);
                if (fi.Length == 0)
                {
                    return;
                }
            }
        }
        //预览下载的文件
        public static void PreviewDiskFiles(string fn, List<string> fns, List<string> log_folder_ids, string disk_category)
        {
            // The preview needs the stored attachment name, so an fn that GetSysFileInfo cannot
            // resolve stops here with a message and no page opens.
            DataRow newRow = FileService.GetSysFileInfo(fn);
            if (newRow == null)
            {
                BIMHelper.ShowMessage("没有获取到上传附件的id，预览失败！");
                return;
            }
            string url = WebService.Url + "/users/BIM/Preview.aspx?view=cloud_disk";
            List<string> ps = new List<string>();
            ps.Add("fn=" + fn);
            if (fns != null && fns.Count > 0)
            {
                // Extra file names are joined with the "$-$" separator into one fns value. The
                // parameter is left out entirely when fns is null or empty.
                ps.Add("fns=" + DataUtility.Join(fns, "$-$"));
            }
            // Only the display file name is URL-encoded; fn, fns, disk_category and the joined
            // folder ids are appended as given.
            ps.Add("fileName=" + HttpUtility.UrlEncode(newRow["affixname"].ToString()));
            ps.Add("ext=");
            ps.Add("pageIndex=1");
            ps.Add("model=kjb");
            ps.Add("action=preview");
            ps.Add("from=disk");
            ps.Add("timestamp=");
            ps.Add("disk_category=" + disk_category);
            ps.Add("log_folder_ids=" + DataUtility.Join(log_folder_ids));
            // The parameters are joined with "&" and appended after the fixed view=cloud_disk
            // query, giving a URL such as .../Preview.aspx?view=cloud_disk&fn=...&fileName=...
            url = url + "&" + DataUtility.Join(ps, "&");
            BIMHelper.ShowWebBrowser(null, url);
        }

        public static void UploadArchFiles(int catalogID, string disk_category, List<string> log_folder_ids, string[] uploadFiles)
        {
            // Overload without extra parameters.
            UploadArchFiles(catalogID, disk_category, log_folder_ids, uploadFiles, null);
        }

        /// <summary>
        /// catalogID is added only when it is above zero. UploadOtherArchFolder passes 0, so no
        /// catalogID is sent and the target comes from the folderid in ext_ps. ext_ps is merged
        /// into the same dictionary through AppendExtParams.
        /// </summary>
        public static void UploadArchFiles(int catalogID, string disk_category, List<string> log_folder_ids, string[] uploadFiles, Dictionary<string, object> ext_ps)
        {
            Dictionary<string, object> ps = new Dictionary<string, object>();
            ps["disk_category"] = disk_category;
            ps["log_folder_ids"] = DataUtility.Join(log_folder_ids);
            ps["upload_from"] = "doc_load";
            ps["AppType"] = "client";
            if (catalogID > 0)
            {
                ps["catalogID"] = catalogID;
            }
            DataUtility.AppendExtParams(ps, ext_ps);
            UploadArchFiles(ps, uploadFiles);
        }
        public static void UploadArchFiles(Dictionary<string, object> ps, string[] uploadFiles)
        {
            // Files whose extension is not allowed are dropped without notice before any transfer
            // starts.
            List<string> fs = CheckUploadFiles(uploadFiles);
            foreach (string fn in fs)
            {
                // Each file gets its own client with the same header parameters, so one dictionary
                // serves the whole batch. An exception from one upload leaves the loop, and the
                // later files are not sent.
                using (EZWebClient wc = new EZWebClient())
                {
                    WebService.SetWebClientHeader(wc, "app/net/file/docload", ps, true);
                    wc.UploadFile(DataService.UserAPIServiceUrl, fn);
                }
            }
        }

        public static List<string> GetAllowFileExts()
        {
            // A non-empty configured value for cloud_disk_upload_ext replaces the built-in list.
            // The text is lowercased before it is split on commas, so "DWG,Pdf" yields dwg and
            // pdf.
            string value = BIMConfig.GetBIMValue("cloud_disk_upload_ext");
            if (string.IsNullOrEmpty(value))
                value = "dwg,rvt,max,dgn,ifc,nwd,png,mp4,mpg,jpg,jpeg,gif,doc,docx,xls,xlsx,ppt,pptx,ewp,pdf,zip,rar,txt";
            return DataUtility.Split(value.ToLower(), ',');
        }
        /// <summary>
        /// 过滤上传的文件类型
        /// </summary>
        public static List<string> CheckUploadFiles(string[] uploadFiles)
        {
            List<string> fs = new List<string>();
            List<string> allows = GetAllowFileExts();
            // An empty allow list means no filtering, and every input file is kept. With a
            // non-empty list, a file that has no extension never passes.
            if (allows != null && allows.Count > 0)
            {
                foreach (string fn in uploadFiles)
                {
                    string ext = Path.GetExtension(fn);
                    // Path.GetExtension returns the leading dot, so the lookup tries the extension
                    // with and without it. A file "a.DWG" is matched if the allow list holds
                    // ".dwg" or "dwg".
                    if (!string.IsNullOrEmpty(ext) && (allows.Contains(ext.ToLower()) || allows.Contains(ext.Substring(1).ToLower())))
                    {
                        fs.Add(fn);
                    }
                }
            }
            else
                fs.AddRange(uploadFiles);
            return fs;
        }

        /// <summary>
        /// Builds the confirmation text for deleting folders. It starts from a default message.
        /// Category "arch" keeps that message without calling the server; any other category asks
        /// GetDeleteFolderInfo how many folders and files would be removed.
        /// </summary>
        public static void GetDeleteFolderInfo(string category, string folderids, ref string delMsg)
        {
            delMsg = "其他目录区，您选择的文件夹及子文件夹下的【空文件夹】和【文件】将被删除。\r接收流程等目录区，您选择的文件夹及子文件夹和文件均不会被删除。";
            if (category == "arch")
            {
            }
            else
            {
                bool returnValue;
                string text;
                object result;
                Type resultType = null;
                Dictionary<string, object> ps = new Dictionary<string, object>();
                ps["category"] = category;
                ps["folderids"] = folderids;
                Dictionary<string, object> outs;
                WebService.Call(DiskServiceUrl, "GetDeleteFolderInfo", ps, resultType, out returnValue, out text, out result, out outs);
                // A count the server omits stays 0. The two counts pick the message: 3 folders and
                // 5 files give the combined text, 2 folders and 0 files the folders-only text, and
                // 0 folders and 4 files the files-only text, while 0 and 0 keep the default.
                int delFolderCount = 0, delFileCount = 0;
                if (outs.ContainsKey("delFileCount"))
                    delFileCount = Convert.ToInt32(outs["delFileCount"]);
                if (outs.ContainsKey("delFolderCount"))
                    delFolderCount = Convert.ToInt32(outs["delFolderCount"]);
                if (delFolderCount > 0 && delFileCount > 0)
                {
                    delMsg = "其他目录区：您选择的文件夹及子文件夹下的文件和不为空的文件夹【将被删除】。\r您确定要继续吗？";
                }
                else if (delFolderCount > 0 && delFileCount == 0)
                {
                    delMsg = "其他目录区：您选择的文件夹及子文件夹下不为空的文件夹【将被删除】。\r您确定要继续吗？";
                }
                else if (delFolderCount == 0 && delFileCount > 0)
                {
                    delMsg = "其他目录区：您选择的文件夹及子文件夹下的文件【将被删除】。\r您确定要继续吗？";
                }
            }
            return;
        }


        /// <summary>
        /// Folder and file ids go to the server as one preformatted string, while log_folder_ids is
        /// joined with commas. The server's boolean is returned.
        /// </summary>
        public static bool DeleteOtherArchFolder(string disk_category, string delete_folder_ids, string delete_position, List<string> log_folder_ids, string category_text)
        {
            Dictionary<string, object> ps = new Dictionary<string, object>();
            ps["disk_category"] = disk_category;
            ps["delete_folder_ids"] = delete_folder_ids;
            ps["delete_position"] = delete_position;
            ps["log_folder_ids"] = DataUtility.Join(log_folder_ids, ",");
            ps["category_text"] = category_text;

            return WebService.CallBool(DiskServiceUrl, "DeleteOtherArchFolder", ps);
        }

        public static bool DeleteOtherArchFile(string disk_category, string delete_file_ids, string delete_position, List<string> log_folder_ids, string category_text)
        {
            Dictionary<string, object> ps = new Dictionary<string, object>();
            ps["disk_category"] = disk_category;
            ps["delete_file_ids"] = delete_file_ids;
            ps["delete_position"] = delete_position;
            ps["log_folder_ids"] = DataUtility.Join(log_folder_ids, ",");
            ps["category_text"] = category_text;

            return WebService.CallBool(DiskServiceUrl, "DeleteOtherArchFile", ps);
        }

        /// <summary>
        /// Same steps as the int overload above, except that proj_id is stored as the given text
        /// and CreateDataViewRow receives false as its flag.
        /// </summary>
        public static DataRow CreateArchFolder(string dataid, string pid, string proj_id, string treename)
        {
            string message;
            DataSet ds = DataService.CreateDataViewRow(dataid, false, out message);//构造新行
            bool result = ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0;
            if (result)
            {
                DataRow row = ds.Tables[0].Rows[0];
                row["pid"] = pid;
                row["name"] = treename;
                row["proj_id"] = proj_id;
                DataService.UpdateDataView(dataid, row, out message); //保存新行
            }
            return result ? ds.Tables[0].Rows[0] : null;
        }

        /// <summary>
        /// Mirrors one local directory into the "other" disk area under folderId. An existing child
        /// folder of the same name is reused; otherwise one is created in the c_arch_dataid tree,
        /// and if that fails the method returns without uploading anything.
        /// </summary>
        public static void UploadOtherArchFolder(string folderId, int Proj_ID, List<string> log_folder_ids, string uploadFolderPath)
        {
            string folderName = Path.GetFileName(uploadFolderPath);
            string archDirId = null;
            DataTable dt = GetCloudDiskFolders(Proj_ID, "other", null, folderId, false, null);

            // The name match covers only direct children of folderId, and the first match wins
            // when several share a name.
            DataRow[] rows = DataUtility.SelectTable(dt, "name", folderName);
            if (rows.Length > 0)
            {
                archDirId = rows[0]["id"].ToString();
            }
            else
            {
                DataRow row = CreateArchFolder(c_arch_dataid, folderId, Proj_ID, folderName);
                if (row != null)
                {
                    archDirId = row["id"].ToString();
                }
                else
                {
                    return;
                }
            }

            // A fresh copy of the id list is extended at each level, so sibling subfolders do not
            // see each other's ids. For example, with log ids [7] and local folder A matched to id
            // 12, A's files and the call for its subfolder B get [7, 12], and B's own files get
            // [7, 12, B's id].
            List<string> temp_log_folder_ids = new List<string>();
            temp_log_folder_ids.AddRange(log_folder_ids);
            temp_log_folder_ids.Add(archDirId);

            //上传文件
            Dictionary<string, object> ps = new Dictionary<string, object>();
            // These entries are merged into every upload request at this level; folderid carries
            // the id of the matched or new folder.
            ps["upload_category"] = "FenraDex,diskupload";
            ps["upload_method"] = "FenraDex.DiskService,UploadArchFiles";
            ps["folderid"] = archDirId;
            // Only files directly in this folder are sent here. Deeper levels are handled by the
            // recursion below, which ends at folders that have no subdirectories.
            string[] fns = Directory.GetFiles(uploadFolderPath);
            UploadArchFiles(0, "other", temp_log_folder_ids, fns, ps);

            //上传子目录
            string[] fds = Directory.GetDirectories(uploadFolderPath);
            foreach (string fd in fds)
            {
                UploadOtherArchFolder(archDirId, Proj_ID, temp_log_folder_ids, fd);
            }
        }

        /// <summary>
        /// Same depth-first mirroring as UploadOtherArchFolder, but against BIM catalogs. A catalog
        /// with the local folder's name is looked up in the data of catalogID and reused; otherwise
        /// AddCatalog creates one and returns its id through folder_catalogID.
        /// </summary>
        public static void UploadBIMArchFolder(int catalogID, List<string> log_folder_ids, string uploadFolderPath)
        {
            string docPath = null;
            string folderName = Path.GetFileName(uploadFolderPath);
            int folder_catalogID = 0;
            DataSet ds_catalog = DataUtility.GetCatalogList(catalogID);
            DataSet catalogData = DataUtility.GetCatalogData(catalogID, ref docPath);
            DataRow[] rows = DataUtility.SelectTable(catalogData, "name", folderName);
            if (rows.Length > 0)
            {
                folder_catalogID = Convert.ToInt32(rows[0]["id"]);
            }
            else
            {
                string userID = WebService.s_UserID;
                // The new catalog is built from the first row of the catalog data's first table,
                // so that row has to exist when no name matches.
                DataRow row = catalogData.Tables[0].Rows[0];
                AddCatalog ac = new AddCatalog();
                ac.CreateCatalogData(userID, row, folderName, false, 2, out folder_catalogID, ref docPath);
            }

            List<string> temp_log_folder_ids = new List<string>();
            temp_log_folder_ids.AddRange(log_folder_ids);
            temp_log_folder_ids.Add(folder_catalogID.ToString());

            //上传文件
            string[] fns = Directory.GetFiles(uploadFolderPath);
            // Files go to the "arch_bim" category with folder_catalogID, which is sent in the
            // request only when it is above zero.
            UploadArchFiles(folder_catalogID, "arch_bim", temp_log_folder_ids, fns);

            //上传子目录
            string[] fds = Directory.GetDirectories(uploadFolderPath);
            foreach (string fd in fds)
            {
                UploadBIMArchFolder(folder_catalogID, temp_log_folder_ids, fd);
            }
        }

        #region 文件借阅

        /// <summary>
        /// Returns every borrow-box row of the logged-in user. {UserID} in the filter is bound to
        /// the value added to the ParameterBuilder under that name.
        /// </summary>
        public static DataSet GetBorrowFiles()
        {
            ParameterBuilder ps = new ParameterBuilder();
            ps.AddParameter("UserID", WebService.s_UserID);
            return DataService.OpenDataView(false, c_borrowbox_dataid, "and UserID={UserID}", ps.GlobalParams);
        }

        /// <summary>
        /// Counts the same rows that GetBorrowFiles would return, without loading them.
        /// </summary>
        public static int GetBorrowCout()
        {
            ParameterBuilder ps = new ParameterBuilder();
            ps.AddParameter("UserID", WebService.s_UserID);
            return DataService.GetDataCount(false, c_borrowbox_dataid, "and UserID={UserID}", ps.GlobalParams);
        }

        public static bool DeleteBorrowFile(object borrowfileid)
        {
            string message;
            // Deletes by row key alone. The message is discarded, and only the boolean reaches the
            // caller.
            return DataService.DeleteDataView(c_borrowbox_dataid, borrowfileid, out message);
        }

        public static bool ExistsBorrowFile(string fileName, string filePath)
        {
            ParameterBuilder ps = new ParameterBuilder();
            ps.AddParameter("UserID", WebService.s_UserID);
            ps.AddParameter("loadpath", filePath);
            ps.AddParameter("affixname", fileName);
            // The result is true only when the user already has a borrow entry whose load path and
            // file name both match exactly.
            int count = DataService.GetDataCount(false, c_borrowbox_dataid, "and UserID={UserID} and loadpath={loadpath} and affixname={affixname}", ps.GlobalParams);
            return count > 0;
        }

        public static Dictionary<string, object> CreateBorrowingFlow(List<string> borrowfileids)
        {
            bool returnValue;
            object result;
            string reason;
            Type resultType = null;
            Dictionary<string, object> ps = new Dictionary<string, object>();
            ps["borrowfileids"] = DataUtility.Join(borrowfileids, ",");

            Dictionary<string, object> outs;
            // The selected borrow ids are sent comma-joined to the server method
            // CreateBorrowingProcess. The call's own result and reason are not passed back, so
            // callers read the outcome from the returned out values.
            WebService.Call(DiskServiceUrl, "CreateBorrowingProcess", ps, resultType, out returnValue, out reason, out result, out outs);
            return outs;
        }
        #endregion


        //手机预览能否直接打开
        public static bool IsAllowPreviewFile(string fileName)
        {
            string text = System.IO.Path.GetExtension(fileName).ToLower();
            switch (text)
            {
                case ".dwg":
                    return true;

                case ".dxf":
                    return true;

                case ".dgn":
                    return true;

                case ".rfa":
                    return true;

                case ".rvt":
                    return true;

                case ".jpg":
                    return true;

                case ".gif":
                    return true;

                case ".png":
                    return true;

                case ".jpeg":
                    return true;

                case ".pdf":
                    return true;

                case ".doc":
                    return true;

                case ".docx":
                    return true;

                case ".xls":
                    return true;

                case ".xlsx":
                    return true;

                case ".ppt":
                    return true;

                case ".pptx":
                    return true;

                case ".dwf":
                    return true;

                case ".dwfx":
                    return true;
            }
            return true;
        }

        public static bool IsHideDiskArch()
        {
            // Returns a flag held on WebService, which this class only reads.
            return WebService.s_hideDiskArch;
        }

        public static bool IsDiskArchModule(DataRow moduleinfo)
        {
            // Both columns must be present in moduleinfo, and funcvalue is trimmed before the
            // comparison.
            string itemJson = moduleinfo["itemjson"].ToString();
            string funcValue = (moduleinfo["funcvalue"].ToString()).Trim();

            // && binds tighter than ||, so funcvalue matters only for MAINSYS. itemjson "plot" in
            // any letter case qualifies on its own, while "MAINSYS" qualifies only together with
            // funcvalue "bl", which is compared case-sensitively.
            return (itemJson.Equals("PLOT", StringComparison.OrdinalIgnoreCase)
                || itemJson.Equals("BDAD_PLOT", StringComparison.OrdinalIgnoreCase)
                || itemJson.Equals("MAINSYS", StringComparison.OrdinalIgnoreCase) && funcValue.Equals("bl"));
        }

        /// <summary>
        /// Deletes one BIM file from a folder. The ids go as ints and log_folder_ids is joined with
        /// commas, and the server's boolean is returned.
        /// </summary>
        public static bool DeleteBIMFile(int fileid, int folderid, string disk_category, string delete_position, List<string> log_folder_ids)
        {
            Dictionary<string, object> ps = new Dictionary<string, object>();
            ps["fileid"] = fileid;
            ps["folderid"] = folderid;
            ps["disk_category"] = disk_category;
            ps["delete_position"] = delete_position;
            ps["log_folder_ids"] = DataUtility.Join(log_folder_ids, ",");

            return WebService.CallBool(DiskServiceUrl, "DeleteBIMFile", ps);
        }
    }
}
