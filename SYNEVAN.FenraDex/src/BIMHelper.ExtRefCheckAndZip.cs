/*
 * Checks the external references of a DWG drawing against the project's version records, keeps a
 * local XML map of downloaded file versions, opens history and preview windows, and packs a
 * drawing with its references into a zip for upload. CheckExtRefFiles reads the drawing's
 * references and classifies each one, using either a cached reference table or per-file server
 * lookups together with the local version map, and may then show FrmExternalRefs.
 * CheckExtRefFiles2 reduces that result to a yes or no. The local version map is read and written
 * only under the lock on s_syncObject, so reads and updates from different threads do not
 * interleave. ExportAndUploadZipFile builds a temporary zip through ExportAndZipFile, uploads it,
 * then deletes the temporary files.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Autodesk.AutoCAD.Interop.Common;
using DevExpress.Utils;
using DevExpress.XtraGrid.Views.Grid;
using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.Commands;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex {
    public partial class BIMHelper
    {
        /// <summary>
        /// Returns the drawing's reference table with added status columns. It returns null when
        /// the checks are switched off, the path is not a DWG, share-disk mode 2 is on, the drawing
        /// has no references, or anything throws (the error is then logged and shown). showFormFlag
        /// chooses what happens when at least one row needs attention: 1 shows the reference form
        /// modelessly, 2 shows it modally and fills blNeedUpdate, and 3 runs the form's update
        /// without showing it. Any other value only returns the data.
        /// </summary>
        public static DataSet CheckExtRefFiles(int currDwgFileid, string currDwgFilePath, int showFormFlag, bool showLoading, bool useRefsCache) {
            try {
                #region -- 检查是否满足进行外部参照检查的基本条件 --


                if (!BIMHelper.ShowProjectTab) {
                    return null;
                }

                if (!BIMHelper.DoCheckExtRefFiles) {
                    return null;
                }

                if (!BIMHelper.IsDWGFile(currDwgFilePath)) {
                    return null;
                }


                if (BIMHelper.IsShareDiskMode2) {
                    return null;
                }


                #endregion

                #region -- 声明变量 --

                // Set only inside the branch for files that are not checked in and exist locally,
                // and always written there before it is read.
                bool localVersionWillCurrent = false;
                // Becomes true as soon as any row is given refState 1 or 2; only then is the form
                // considered.
                bool anyOne = false;
                int bimCatalogID = -1;
                Progress pp = null;

                DataSet ds = null;
                #endregion

                #region -- 查询文件引用列表并以表格方式显示 --


                if (showLoading) {
                    // The progress window is disposed in the finally block below, even when an
                    // early return leaves the inner try.
                    pp = new Progress(EditorResource.TryToGetXrefRows);
                }

               


                // With no file id, the path is looked up, and the parent catalog id found there
                // becomes the id used for the cached reference list, the reference query and the
                // form.
                if (currDwgFileid < 1) {
                    //没有指定文件,则认为当前文件尚未加入进度管理.需要首先查找parent
                    int parentCatalogID = -1;
                    BIMHelper.GetCatalogAndFileID(currDwgFilePath, ref bimCatalogID, ref parentCatalogID);
                    currDwgFileid = parentCatalogID;
                }

               
                var toCheckRows = new List<DataRow>();

                
                try {

                  
                    string proj_id = WebService.s_Proj_id;
                    string bimPrjNameDirectory = BIMDesignPanel.Instance.PrjNameDirectory;


                    #region --从本地的XML文件中加载此dwg文件的引用文件列表--

                    // Cached reference rows for this drawing, or null when no usable id exists; a
                    // null here also keeps the in-project branch below from being taken.
                    var checkedXrefs = (currDwgFileid < 1)
                        ? null
                        : DataUtility.GetFileXRefs(currDwgFileid);

                    var checkedXrefTable = (checkedXrefs == null)
                        ? null
                        : checkedXrefs.Tables[0];


                    // True only when the cache has rows and a fileid column. In that case every
                    // reference is matched against the cache by path instead of asking the server
                    // one file at a time.
                    bool dbstyle0 = ((checkedXrefTable != null) &&
                                     (checkedXrefTable.Rows.Count > 0) && checkedXrefTable.Columns.Contains("fileid"));

                    #endregion

                    BIMSession cad = BIMSession.Create();

                   
                    //读取当前dwg文件的所有引用
                    ds = BIMHelper.GetXrefReferences(currDwgFileid, currDwgFilePath, useRefsCache);

                    if (ds == null) {
                        return null;
                    }

                    if (ds.Tables[0].Rows.Count == 0) {
                        return null;
                    }

                    // These columns are filled by the loop below and read by the form and by
                    // CheckExtRefFiles2.
                    ds.Tables[0].Columns.Add("ColumnUpdate", typeof(bool));
                    ds.Tables[0].Columns.Add("StateStr", typeof(string));
                    ds.Tables[0].Columns.Add("StateStr2", typeof(string));
                    ds.Tables[0].Columns.Add("ParentFileID", typeof(string));
                    ds.Tables[0].Columns.Add("ColumnLocalVersion", typeof(int));
                    ds.Tables[0].Columns.Add("refState", typeof(int));//1缺少文件 2现场有新文件


                    #region -- 检查每个文件是否需要更新 --


                    // Each row ends in one of three groups: known to the project (catalogid above
                    // zero), inside the project directory but unresolved, or neither. The defaults
                    // set first mean that a row no branch touches reports no update and refState
                    // 0.
                    foreach (DataRow row in ds.Tables[0].Rows) {
                        #region -- 在服务器获取文件编号 --

                        row["ColumnUpdate"] = false;//先设置此文件不需要更新
                       
                        row["refState"] = 0;

                        int fileid = 0;
                        int catalogid = 0;
                        int currVersion = 0;

                        DataRow rowsv = null;

                        bool rowcheckIn = false;
                        bool isInWf = false;

                        string fullpath = row["fullpath"].ToString();

                        // The FTP-style path is the key used both for cache matching and for
                        // server lookups.
                        string path = GetFtpPath(fullpath);


                        // Example: a reference whose path matches a cached row with catalogid 8,
                        // fileid 31, currVersion 4 and checkIn "1" gets those values without any
                        // server call.
                        if (dbstyle0) {
                            var rows = DataUtility.SelectTable(checkedXrefTable, "path", path);
                            if (rows.Length != 0) {
                                rowsv = rows[0];

                                catalogid = System.Convert.ToInt32(rowsv["catalogid"]);
                                fileid = System.Convert.ToInt32(rowsv["fileid"]);
                                currVersion = System.Convert.ToInt32(rowsv["currVersion"]);
                                rowcheckIn = (rowsv["checkIn"].ToString() == "1");
                            }
                        }
                        else {
                            rowsv = BIMHelper.GetCatalogAndFileID(fullpath, true, ref fileid, ref catalogid, ref currVersion);

                            if (rowsv != null) {
                                rowcheckIn = (rowsv["checkIn"].ToString() == "1");
                            }
                        }
                        #endregion


                        // The workflow check is made only for checked-in files and only when a
                        // record was found.
                        if ((rowsv != null) && rowcheckIn) {
                            isInWf = DataUtility.CheckIsInWfProcess(catalogid);
                        }

                        if (catalogid > 0) {
                            #region -- 如果此文件已在项目内 --

                            //文件已经加入进度管理
                            if (BIMHelper.CheckIsFileHidden(rowsv)) {

                                string bimUID = rowsv["createBy"].ToString();

                                row["refState"] = 2;
                                row["StateStr2"] = string.Format(EditorResource.DbXrefHiddenByOther, DataUtility.GetUserName(bimUID), EditorResource.ImActor);
                                anyOne = true;
                            }
                            else if (isInWf) {//如果在流程中
                                // A file in a workflow is reported but left at refState 0, so it
                                // does not open the form by itself.
                                row["StateStr2"] = EditorResource.ThisExtRefIsInEditedWorkFlow;
                                row["StateStr"] = EditorResource.YouCanNotModifyIt;
                            }
                            else if (rowcheckIn) {

                                row["StateStr2"] = EditorResource.ThisExtRefIsInCurrentEdited;
                                row["StateStr"] = EditorResource.YouCanNotModifyIt;
                                row["refState"] = 1;
                                anyOne = true;

                            }
                            else if (System.IO.File.Exists(fullpath)) {//非签出状态,且文件存在
                                // Returns -1 when the local map has no entry, so a file never
                                // recorded in the map always counts as out of date. Example:
                                // server currVersion 5 against local -1 differs, so the row is
                                // marked for update with refState 1.
                                var localVersion = BIMHelper.GetFileLocalVersion(catalogid);

                                localVersionWillCurrent = (currVersion != localVersion);

                                row["StateStr"] = (localVersionWillCurrent) ? EditorResource.ItIsOldFileVersion : null;


                                row["StateStr2"] = (localVersionWillCurrent) ? EditorResource.Click2Update : "";

                                //设置是否需要更新
                                row["ColumnUpdate"] = localVersionWillCurrent;

                                // ColumnLocalVersion is set to 1 whenever the row was compared or
                                // flagged for download or upload; rows in other states leave it
                                // empty.
                                row["ColumnLocalVersion"] = 1;


                                if (localVersionWillCurrent) {
                                    row["refState"] = 1;
                                    anyOne = true;
                                }
                                else {
                                    row["StateStr2"] = EditorResource.ThisExtRefIsNewest;
                                }
                            }
                            else {//非签出状态,本地文件丢失
                                row["refState"] = 1;
                                row["StateStr"] = EditorResource.LocalFileLost;
                                row["StateStr2"] = EditorResource.Click2Update;
                                row["ColumnUpdate"] = true;

                                row["ColumnLocalVersion"] = 1;

                                anyOne = true;
                            }

                            #endregion
                        }
                        else if (checkedXrefs != null && (fullpath.IndexOf(bimPrjNameDirectory, StringComparison.OrdinalIgnoreCase) > -1)) {
                            #region -- 如果此引用文件不在项目内--
                            // With an empty cache nothing can be matched locally, so the server is
                            // asked whether the path is known. A null result means the file is not
                            // in the project, and a row means the server copy is missing. Neither
                            // case sets refState, so these rows alone do not show the form.
                            if (checkedXrefTable.Rows.Count == 0) {//如果此文件的缓存是空文件：

                                var waitOpenedfile = DataUtility.GetFileRow(proj_id, path, true);
                                row["StateStr2"] = (waitOpenedfile == null) ? EditorResource.ItIsNotInProject : EditorResource.ServerFileLost;
                            }
                            else {
                                var checkedfile = DataUtility.SelectTable(checkedXrefTable, "path", path);
                                bool is_in_bim = (checkedfile.Length != 0);
                                if (is_in_bim) {//如果能在已经检查过的缓存中找到：
                                    #region -- 源文件在进度管理 --

                                    string bimLocalFilename = null;
                                    // The local filename comes from the cached file_abs column
                                    // when the cache has the fileid layout, and otherwise from a
                                    // database lookup by id.
                                    int bimfileid = Convert.ToInt32(checkedfile[0]["fileid"]);

                                    if (dbstyle0) {
                                        bimLocalFilename = checkedfile[0]["file_abs"].ToString();
                                    }
                                    else {
                                        bimLocalFilename = DataUtility.GetFileFullPath(bimfileid);
                                    }
                                    // An empty filename leaves the row with its defaults.
                                    if (string.IsNullOrEmpty(bimLocalFilename)) {

                                    }
                                    else {
                                        anyOne = true;
                                        row["refState"] = 1;
                                        row["ColumnUpdate"] = true;//必须上传
                                        row["StateStr"] = EditorResource.ItIsNotLinkedToLocalMachine;
                                        var s = string.Format(EditorResource.Recommend2UploadToFolder, Path.GetDirectoryName(bimLocalFilename));
                                        row["StateStr2"] = s;
                                        // ParentFileID holds the target path for the suggested
                                        // upload; Path.Combine returns the second argument
                                        // unchanged when it is rooted.
                                        row["ParentFileID"] = Path.Combine(bimPrjNameDirectory, bimLocalFilename);

                                        row["ColumnLocalVersion"] = 1;//建议上传
                                    }
                                    #endregion
                                }
                                else {
                                    // For a path not in the cache, a null server row means the
                                    // file must be uploaded as new. Otherwise the file is on the
                                    // server, and only the local copy or the parent's reference
                                    // may need work.
                                    var waitOpenedfile = DataUtility.GetFileRow(proj_id, path, true);
                                    if (waitOpenedfile == null) {
                                        anyOne = true;
                                        row["refState"] = 1;
                                        row["StateStr"] = EditorResource.NeedUploadNewFile;
                                        row["StateStr2"] = EditorResource.NeedUploadNewFile2;
                                    }
                                    else {
                                        if (!File.Exists(fullpath)) {
                                            anyOne = true;
                                            row["refState"] = 1;
                                            row["StateStr"] = EditorResource.LocalFileIsMissing;
                                            row["StateStr2"] = EditorResource.Click2Update;
                                            row["ColumnUpdate"] = true;
                                            row["ColumnLocalVersion"] = 1;
                                        }
                                        else {
                                            row["StateStr2"] = EditorResource.LocalFileIsOkButNeedUpdateParentRef;
                                        }
                                    }
                                }
                            }

                            #endregion
                        }
                        else {
                            // Unresolved references outside the project directory, or any
                            // unresolved reference when no cache was loaded, only get advice to
                            // unlink the reference.
                            row["StateStr"] = "";
                            row["StateStr2"] = EditorResource.UnLinkTheXRef;
                        }

                    }


                    #endregion
                    #region -- 获取文件列表结束--
                }
                finally {
                    if (pp != null) {
                        pp.Dispose();
                    }
                }
                #endregion
                #endregion


                // The data set is returned whether or not a form was shown.
                if (anyOne && (ds != null) && (ds.Tables[0].Rows.Count > 0)) {
                    if (showFormFlag > 0) {
                        var ok = new FrmExternalRefs(currDwgFileid, currDwgFilePath, ds);
                        if (showFormFlag == 1) {
                            ok.Show();
                        }
                        else if (showFormFlag == 2) {
                            ok.ShowDialog();
                            // Rows are marked as still needing an update unless the user closed
                            // the dialog with OK; CheckExtRefFiles2 reads this column.
                            foreach (DataRow dr in ds.Tables[0].Rows) {
                                dr["blNeedUpdate"] = (ok.DialogResult != DialogResult.OK);
                            }
                        }
                        else if (showFormFlag == 3) {
                            // Runs the form's update directly, then disposes the form without ever
                            // showing it.
                            ok.CheckAndUpdate(false);
                            ok.Dispose();
                        }
                    }
                }
                return ds;
            }
            catch (Exception exception) {
                Log.Write(exception);
                BIMHelper.ShowMessage(EditorResource.GetRefFilesFailMessageBox + exception.Message);
                return null;
            }
        }

        /// <summary>
        /// Returns true when nothing needs attention: no data, no rows, or no row with blNeedUpdate
        /// true or refState 1. Example: a single row with refState 2 and blNeedUpdate false gives
        /// true; adding a row with refState 1 gives false.
        /// </summary>
        public static bool CheckExtRefFiles2(int fileid, string currDwgFilePath, int showFormFlag, bool showLoading) {
            DataSet ds = CheckExtRefFiles(fileid, currDwgFilePath,
                                                    showFormFlag, showLoading);

            if (ds == null || ds.Tables[0].Rows.Count == 0) {
                return true;
            }
            DataRow[] rows = ds.Tables[0].Select("blNeedUpdate = 1 or refState = 1");
            return rows.Length == 0;
        }

        /// <summary>
        /// Uses the project's local directory, and passes the path of the version XML back through
        /// fileVersionPath.
        /// </summary>
        public static DataSet GetFileLocalVersion(out string fileVersionPath) {
            string basedir = BIMDesignPanel.Instance.LocalPrjNameDirectory;
            return GetFileLocalVersion(basedir, out fileVersionPath);
        }


        /// <summary>
        /// Loads the local file-version map under the lock on s_syncObject. If the main XML cannot be read,
        /// it falls back to the .backup copy. If that also fails, it returns an empty
        /// fileid/version table, so Tables[0] always exists when the result is not null.
        /// </summary>
        public static DataSet GetFileLocalVersion(string localPrjNameDirectory, out string fileVersionPath) {
            lock (s_syncObject) {
                fileVersionPath = null;

                if (IsShareDiskMode2) {
                    return null;
                }

                if (!ShowProjectTab) {
                    return null;
                }

                // fileVersionPath stays null when a guard above returns, so callers check the data
                // set for null before they write.
                fileVersionPath = Path.Combine(localPrjNameDirectory, @"FenraDexLocalFileVersion.xml");

                var backfile = fileVersionPath + @".backup";
                var f = new FileInfo(fileVersionPath);

                var ds = new DataSet();

                // An empty file is skipped just like a missing one. After a successful read, the
                // file is copied over the backup, so the backup holds the last version that
                // loaded. A failed read or copy is ignored.
                if (f.Exists && f.Length > 0L) {
                    try {
                        ds.ReadXml(fileVersionPath);
                        FileService.CopyFile(fileVersionPath, backfile, true);

                    }
                    catch {
                    }

                }

                if (ds.Tables.Count == 0) {
                    var f2 = new FileInfo(backfile);
                    if (f2.Exists && f2.Length > 0L) {
                        try {
                            ds.ReadXml(backfile);
                        }
                        catch {
                        }
                    }

                    if (ds.Tables.Count == 0) {
                        var dt = new DataTable();
                        dt.Columns.Add("fileid", typeof(int));
                        dt.Columns.Add("version", typeof(int));
                        ds.Tables.Add(dt);
                    }
                }
                return ds;
            }
        }

        /// <summary>
        /// Returns -1 when the map is unavailable or has no entry for the file. s_syncObject is locked again
        /// inside the nested call; this works because Monitor locks are reentrant on the same
        /// thread.
        /// </summary>
        public static int GetFileLocalVersion(int fileID) {
            int val = -1;
            lock (s_syncObject) {
                string str;

                // The data set is disposed once the lookup is done. Example: a row with fileid 12
                // and version 3 makes a request for 12 return 3.
                using (DataSet ds = BIMHelper.GetFileLocalVersion(out str)) {
                    if (ds != null) {
                        // fileID is an int, so the concatenated filter is always a plain numeric
                        // comparison.
                        DataRow[] rows = ds.Tables[0].Select("fileid=" + fileID);
                        if (rows.Length != 0) {
                            val = Convert.ToInt32(rows[0]["version"]);
                        }
                    }
                }
            }
            return val;
        }

        /// <summary>
        /// Records which version of a file is present locally, and only in the client
        /// configuration. Negative versions are ignored, and nothing is written when the stored
        /// version already matches.
        /// </summary>
        public static void SetFileLocalVersion(int fileID, int version) {
            if (SYNEVAN.FenraDex.ServiceConfig.FenraDexClient) {
                if (version < 0) {
                    return;
                }
                // Reading, changing and writing happen under one lock, so two updates cannot both
                // read the old map and overwrite each other's change.
                lock (s_syncObject) {
                    DataRow row = null;
                    string fileVersionPath;


                    using (DataSet ds = GetFileLocalVersion(out fileVersionPath)) {
                        // A null map means share-disk mode 2 is on or the project tab is hidden;
                        // nothing is written then.
                        if (ds == null) {
                            return;
                        }
                        DataRow[] rows = ds.Tables[0].Select("fileid=" + fileID);
                        if (rows.Length != 0) {
                            row = rows[0];
                            int localVersion = Convert.ToInt32(rows[0]["version"]);
                            if (localVersion == version) {
                                return;
                            }
                        }
                        else {
                            // A missing entry adds a new row. When both XML files were unusable,
                            // this row goes into the empty fallback table, and writing then
                            // creates the map afresh.
                            row = ds.Tables[0].NewRow();
                            ds.Tables[0].Rows.Add(row);
                        }

                        row["fileid"] = fileID;
                        row["version"] = version;

                        ds.AcceptChanges();
                        // The schema is written along with the data, so the fileid and version
                        // columns read back as int rather than as strings.
                        ds.WriteXml(fileVersionPath, XmlWriteMode.WriteSchema);
                    }
                }
            }
        }

        /// <summary>
        /// Clearing and then restoring the focused column makes the grid leave any cell editor that
        /// is open, and puts focus back on the same column.
        /// </summary>
        public static void EndEdit(GridView gv) {
            var column = gv.FocusedColumn;
            gv.FocusedColumn = null;
            gv.FocusedColumn = column;
        }


        /// <summary>
        /// Opens the file's version history in a modeless window that appears in the taskbar. Only
        /// negative ids are rejected, so 0 is passed through.
        /// </summary>
        public static void ShowFileHistory(int fileID, string currentFilePath, string formTitle) {
            if (fileID < 0) {
                ShowMessage("请指定文件编号 ");
                return;
            }
            var dataSource = DataUtility.DataSourceGuid;
            FrmHistoryVersion half = new FrmHistoryVersion(dataSource, fileID, currentFilePath);
            half.ShowInTaskbar = true;
            half.Text = formTitle;
            half.Show();
        }

        /// <summary>
        /// Follows the same pattern as ShowFileHistory, but for a catalog, using
        /// FrmHistoryVersion2.
        /// </summary>
        public static void ShowCatalogHistory(int catalogID, string formTitle) {
            if (catalogID < 0) {
                ShowMessage("请指定目录编号 ");
                return;
            }
            var dataSource = DataUtility.DataSourceGuid;
            var the = new SYNEVAN.FenraDex.Forms.FrmHistoryVersion2(dataSource, catalogID);
            the.ShowInTaskbar = true;
            the.Text = formTitle;
            the.Show();
        }



        /// <summary>
        /// Modal variant with no current file path; the form is disposed when the dialog closes.
        /// </summary>
        public static void ShowHistoryVersion(int fileID) {
            if (fileID < 0) {
                ShowMessage("请指定文件编号 ");
                return;
            }
            var dataSource = DataUtility.DataSourceGuid;
            string formTitle = EditorResource.FileHistoryButMaybeNotAllFileName;
            using (var half = new FrmHistoryVersion(dataSource, fileID, null)) {
                half.Text = formTitle;
                half.Text = formTitle;
                half.ShowDialog();
            }
        }

        /// <summary>
        /// Downloads one version of a file into the application folder and previews it, only in the
        /// client configuration. Example: fileID 42 and versionNo 3 give the file 远程审查42V3.dwg
        /// under Application.StartupPath.
        /// </summary>
        public static void ShowPreview(int fileID, int versionNo) {
            if (SYNEVAN.FenraDex.ServiceConfig.FenraDexClient) {
                string message = null;

                string filepath = Path.Combine(Application.StartupPath, string.Format("远程审查{0}V{1}.dwg", fileID, versionNo));
                bool b = false;

                var bimFile = new BIMFile("远程审查");

                // The progress window is disposed before the download result is checked.
                using (var p = new Progress(bimFile.DownloadStep, BIMHelper.EditorResource.CommunicationWithServer))
                {
                    b = bimFile.DownloadCADProjectFile(p, fileID, versionNo, filepath, 1, ref message);
                }


                if (!b) {
                    ShowMessage(EditorResource.DownloadingFail + message);
                    return;
                }

                var ext = Path.GetExtension(filepath);
                // UnZip receives the path by ref and replaces it with the path that is then
                // previewed.
                if (ext.Equals(".zip", StringComparison.OrdinalIgnoreCase)) {
                    UnZip(filepath, ref filepath);
                }

                PreviewDwgFile(filepath);
            }
        }

      

        public static bool ExistCN(string strIn) {
            if (string.IsNullOrEmpty(strIn))
                return false;
            foreach (char t in strIn) {
                if (Regex.IsMatch(t.ToString(), @"[A-Za-z\u4e00-\u9fa5]"))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// True when the drawing has at least one external reference, counted from the file itself.
        /// </summary>
        public static bool CheckWillZIPFiles(string dwgFilePath, BIMSession cad) {
            int refcount = DwgHelper.GetXRefCount(dwgFilePath);
            return (refcount > 0);
        }

        /// <summary>
        /// Convenience overload with no base directory for the upload.
        /// </summary>
        internal static string ExportAndUploadZipFile(BIMFile bimFile, Progress p, string dwgFilePath, out string zipName) {
            return ExportAndUploadZipFile(bimFile, p, dwgFilePath, null, out zipName);
        }

        internal static string ExportAndUploadZipFile(BIMFile bimFile, Progress p, string dwgFilePath, string basefullpath_dir, out string zipName) {

            string filename = Path.GetFileName(dwgFilePath);
            // The loop removes repeated .dwg endings, ignoring case. Example: "Plan.DWG.dwg"
            // becomes "Plan". zipName is then "Plan.zip", while the bare name without .zip is what
            // gets passed on.
            while (filename.EndsWith(".dwg", StringComparison.OrdinalIgnoreCase)) {
                filename = Path.GetFileNameWithoutExtension(filename);
            }

            zipName = filename + @".zip";

            // The last argument is a string here, so this call goes to the overload that builds
            // the temporary zip path itself.
            return ExportAndUploadZipFile(bimFile, p, dwgFilePath, basefullpath_dir, filename);
        }

        /// <summary>
        /// Returns the upload message, or null when no file existed to upload. A DWG is first
        /// packed into TempDirectory\&lt;zipName&gt;.zip. Any other path is taken as an already
        /// packed file, uploaded as it is, and not deleted afterwards.
        /// </summary>
        internal static string ExportAndUploadZipFile(BIMFile bimFile, Progress p, string dwgFilePath, string basefullpath_dir, string zipName) {
            bool willZipFile = false;
            string message = null;

            string zipPath = null;
            string versionGuid = null;

            string ext2 = Path.GetExtension(dwgFilePath);

            if (ext2.Equals(@".dwg", StringComparison.OrdinalIgnoreCase)) {//如果是DWG文件
                willZipFile = true;
                zipPath = Path.Combine(TempDirectory, string.Format(@"{0}.zip", zipName));
                ExportAndZipFile(bimFile, dwgFilePath, zipPath);
                //上传ZIP文件
            }
            else {
                zipPath = dwgFilePath;
            }

            if (File.Exists(zipPath)) {

                // Only the project id and the queue group and queue time are copied from the
                // caller's BIMFile into the fresh one used for the upload.
                BIMFile bimFile2 = null;
                if (bimFile != null) {
                    bimFile2 = new BIMFile(bimFile.ActionText);
                    bimFile2.proj_id = bimFile.proj_id;
                    bimFile2.QueueGroupName = bimFile.QueueGroupName;
                    bimFile2.QueueCreateTime = bimFile.QueueCreateTime;
                }
                else {
                    bimFile2 = new BIMFile(null);
                }

                bimFile2.Upload(p, zipPath, basefullpath_dir, ref message, ref versionGuid);

            }

            // Temporary output is removed only when it was built here. Delete failures are
            // ignored, so they do not replace the upload message.
            if (willZipFile) {

                //以ZIP文件的名称打开文件夹
                string zipDirPath = GetTempZipDir(zipPath);
                try {
                    FileService.DeleteDirectory(zipDirPath);
                }
                catch {
                }
                //删除ZIP文件

                try {
                    FileService.DeleteFile(zipPath);
                }
                catch {
                }
            }
            return message;
        }

        static string GetZipFilename(string dwgname) {
            string zipFilename = Path.GetFileNameWithoutExtension(dwgname);

            if (zipFilename.Contains("@"))
            {
                zipFilename = Path.GetFileNameWithoutExtension(zipFilename);
            }

            return zipFilename;
        }

        /// <summary>
        /// The export folder sits next to the zip and carries its base name, so ExportAndZipFile
        /// and the cleanup in ExportAndUploadZipFile both arrive at the same folder.
        /// </summary>
        static string GetTempZipDir(string zipPath) {
            string zipFilename = GetZipFilename(zipPath);
            return Path.Combine(Path.GetDirectoryName(zipPath), zipFilename);
        }

        /// <summary>
        /// Works only in the client configuration and only for DWG paths. It exports the drawing
        /// and its references into the temporary folder, zips that folder to zipFilePath and
        /// deletes the folder. Errors are logged rather than thrown, so callers detect a failure by
        /// checking whether the zip exists.
        /// </summary>
        internal static void ExportAndZipFile(BIMFile bimFile, string dwgFilePath,  string zipFilePath) {
            if (SYNEVAN.FenraDex.ServiceConfig.FenraDexClient) {
                try {
                    string ext = Path.GetExtension(dwgFilePath);


                    if (!ext.Equals(@".dwg", StringComparison.OrdinalIgnoreCase)) {
                        return;
                    }

                    string zipDir = GetTempZipDir(zipFilePath);
                    ExportFile.DoExportFile(bimFile, dwgFilePath, zipDir, true);
                    ZipUtility.ZipDirectory(zipDir, zipFilePath, 3);

                    try {
                        System.IO.Directory.Delete(zipDir, true);
                    }
                    catch {

                    }
                }
                catch (Exception ex) {
                    Log.Write(ex);
                }

            }
        }
    }
}
