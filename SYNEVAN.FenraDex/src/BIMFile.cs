using System;
using System.IO;
using System.Web;
using System.Data;
using System.Windows.Forms;
using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.Forms;
using System.Collections.Generic;

using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;

namespace SYNEVAN.FenraDex
{   
    //根据施工图工程文档目录结构的特点，做了一些优化
    internal class BIMFile : FileService
    {
        #region 上传/下载

        /// <summary>
        /// When true, which is the default, the full upload resolves catalog paths, file IDs and
        /// catalog IDs through the project panel; when false that block is skipped and only the
        /// caller's fileID is used, with catalogID -1 and no catalog tree node.
        /// </summary>
        private bool m_IsBIMCatalogFile = true;
        /// <summary>
        /// Every instance starts in catalog mode with its queue settings filled in from actionText
        /// by SetQueueInfo.
        /// </summary>
        public BIMFile(string actionText)
        {
            this.m_IsBIMCatalogFile = true;
            m_ActionText = null;
            this.SetQueueInfo(actionText);
        }

        /// <summary>
        /// Switching this off before an upload makes UploadDwgFile skip all project-tab lookups and
        /// the shared-disk copy.
        /// </summary>
        public bool IsBIMCatalogFile
        {
            get { return m_IsBIMCatalogFile; } 
            set { m_IsBIMCatalogFile = value; }
        }
        
        /// <summary>
        /// In the shown code the action text only becomes part of the queue group name.
        /// </summary>
        private string m_ActionText = null;
        public string ActionText
        {
            get { return m_ActionText; }
            set { m_ActionText = value; }
        }
        /// <summary>
        /// Resets the queue settings: uploads run in the background, downloads do not, and the
        /// group name is the creation time in the pattern yyyy-MM-dd HH:mm:ss, followed by " - "
        /// and the action text when that text is not empty.
        /// </summary>
        public void SetQueueInfo(string actionText)
        {
            m_ActionText = actionText;
            BackgroundUpload = true;
            // BackgroundDownload being false lets DownloadDwgFile2 refresh the panel's file node
            // after a successful download.
            BackgroundDownload = false;
            QueueCreateTime = DateTime.Now;
            if(String.IsNullOrEmpty(actionText))
                QueueGroupName = QueueCreateTime.ToString("yyyy-MM-dd HH:mm:ss");
            else
                QueueGroupName = QueueCreateTime.ToString("yyyy-MM-dd HH:mm:ss") + " - " + actionText;
        }
        
        #endregion        

        #region 上传DWG
        /// <summary>
        /// Passes no catalog FTP path and no base directory, and drops the version number that the
        /// full overload returns.
        /// </summary>
        public bool UploadDwgFile(string fileFullName,
            bool includeDeleted, 
            string virtualCatalogPath,
            string propStr, string barCode, string pltFilePath, string eViewFilePath,
            bool openFile,
            ref int fileID, ref string affixid, 
            ref string errorMessage)
        {
            // Receives the new version number, which this overload does not pass back to the
            // caller.
            int latetVersionNo = -1;
            return UploadDwgFile(fileFullName, includeDeleted, null, virtualCatalogPath,
                propStr, barCode, pltFilePath, eViewFilePath, openFile, null, ref fileID, ref affixid, ref latetVersionNo, 
                ref errorMessage);
        }
        /// <summary>
        /// Uses includeDeleted true and leaves every optional path, bar code and property string
        /// null, so the catalog is derived from the file's own location.
        /// </summary>
        public bool UploadDwgFile(string fileFullName, ref int fileid, ref string affixid, ref int latetVersionNo, ref string errorMessage)
        {
            return UploadDwgFile(fileFullName, true, null, null, null, null, null, null, false, null, 
                ref fileid, ref affixid, ref latetVersionNo, 
                ref errorMessage);
        }
        //静默上传
        public bool UploadDwgFile(string fileFullName, ref int fileid, ref int latetVersionNo, ref string errorMessage)
        {
            // The affix ID of the uploaded drawing is discarded by this overload.
            string affixid = null;
            return UploadDwgFile(fileFullName, true, null, null, null, null, null, null, false, null, 
                ref fileid, ref affixid, ref latetVersionNo, 
                ref errorMessage);
        }

        /// <summary>
        /// Same as the silent overloads, but lets the caller choose a virtual catalog for the tree
        /// lookup and pass a property string.
        /// </summary>
        public bool UploadDwgFile(string fileFullName, string virtualCatalogPath,
            string propStr,
            ref int fileID, ref string affixid, ref int latestVersionNo, ref string errorMessage)
        {
            return UploadDwgFile(fileFullName, true, null, 
                virtualCatalogPath, propStr, 
                null, null, null, false, null, 
                ref fileID, ref affixid, ref latestVersionNo, 
                ref errorMessage);
        }
        
        /// <summary>
        /// In project mode this derives the catalog path when none is given, may copy the file into
        /// the local project directory, and looks up IDs. With no file ID it finds or creates the
        /// catalog and uploads a new drawing. With a file ID it returns early when the drawing is
        /// already the latest, and otherwise uploads a new version. On success it records the local
        /// version, refreshes the panel node and adds external reference pictures. Exceptions end
        /// in errorMessage and false.
        /// </summary>
        public bool UploadDwgFile(string fileFullName,
            bool includeDeleted, 
            string catalogFtpPath, string virtualCatalogPath,
            string propStr, string barCode, string pltFilePath, string eViewFilePath, 
            bool openFile, string basefullpath_dir,
            ref int fileID, ref string affixid, 
            ref int latestVersionNo, ref string errorMessage)
        {
            // The outer catch turns any exception from the main body into errorMessage and false;
            // the inner finally swallows its own errors, so cleanup cannot replace that result.
            try
            {
                bool flag = false;
                //----------------------------------------
                int catalogID = -1;

                string ftpAbsPath = null;
                string catalogNodeFullPath = null;
                string ftpLogicFilePath = null;
                string currentSharedDir = null;
                string sharedPath = null;

                // For a name with no extension fileExt is empty, so the DWG check below is false.
                string fileName = Path.GetFileName(fileFullName);
                string fileExt = Path.GetExtension(fileFullName);

                var panel = BIMDesignPanel.Instance;

                // True only for the DWG extension. It is cleared after a new upload, so external
                // reference pictures are added only after an existing drawing gets a new version.
                bool haveXref = fileExt.Equals(ClsGlobal.FILEEXT_DWG, StringComparison.OrdinalIgnoreCase);
            
                string nLocalPrjNameDirectory = null;
                try
                {
                    // Catalog paths and IDs are resolved only when catalog mode is on and the
                    // project tab is shown; otherwise ftpAbsPath, catalogNodeFullPath and
                    // ftpLogicFilePath stay null.
                    if (IsBIMCatalogFile && BIMHelper.ShowProjectTab)
                    {
                        //----------------------------------------
                        ftpAbsPath = BIMProjectPanel.Instance.PrjInitInfo.PrjGuid;
                        // The shared directory is used only for the prefix test of the second
                        // shared-disk mode below; copies are placed under nLocalPrjNameDirectory.
                        currentSharedDir = BIMDesignPanel.Instance.PrjNameDirectory;
                        nLocalPrjNameDirectory = BIMDesignPanel.Instance.LocalPrjNameDirectory;
                        //----------------------------------------

                        if (String.IsNullOrEmpty(catalogFtpPath))
                        {
                            // Without an explicit catalog path, a file for which IsTempPath is
                            // true is refused with errorMessage set and false returned; the
                            // finally block still runs, but sharedPath is null so it deletes
                            // nothing.
                            if (FileService.IsTempPath(fileFullName))
                            {
                                errorMessage = Globals.GetTransText("上传到之外图方式，目录不能有负数的编号");
                                return false;
                            }
                            // The catalog path is the directory of the file's FTP path with any
                            // '/' made '\'; for example "A/B/x.dwg" gives "A\B".
                            ftpLogicFilePath = BIMHelper.GetFtpPath(fileFullName);
                            catalogFtpPath = Path.GetDirectoryName(ftpLogicFilePath).Replace('/', '\\');
                        }
                        //----------------------------------------
                        catalogNodeFullPath = Path.Combine(nLocalPrjNameDirectory, catalogFtpPath);
                        // The logic path is rebuilt from the catalog path, so an explicit
                        // catalogFtpPath overrides the file's real location: catalog "A\B" and
                        // file "x.dwg" give "A\B\x.dwg".
                        ftpLogicFilePath = catalogFtpPath + "\\" + fileName;

                        // In the second shared-disk mode, a file under the shared project
                        // directory (compared in lower case) is copied to the same logic path
                        // under the local project directory. fileFullName then points at the copy,
                        // so the upload, size update, panel refresh and reference check all use
                        // it; the finally block may delete it again.
                        if (BIMHelper.IsShareDiskMode2 && 
                            fileFullName.ToLower().StartsWith(currentSharedDir.ToLower()))
                        {
                            sharedPath = Path.Combine(nLocalPrjNameDirectory, ftpLogicFilePath);
                            CreateDirectory(Path.GetDirectoryName(sharedPath));
                            CopyFile(fileFullName, sharedPath, true);
                            fileFullName = sharedPath;
                        }

                        // IDs are looked up only when the caller passed none. Giving a virtual
                        // catalog path forces deleted entries to be included, and the locker value
                        // is discarded.
                        if (fileID < 1)
                        {
                            int locker = -1;
                            if (!String.IsNullOrEmpty(virtualCatalogPath))
                                includeDeleted = true;
                            BIMHelper.GetCatalogAndFileID(ftpLogicFilePath, includeDeleted,
                                ref catalogID, ref fileID, ref locker);
                        }
                    }
                    // A file ID still below 1 means the server has no record, so the drawing is
                    // registered as new.
                    if (fileID < 1)
                    {
                        TreeNode fileCatalog = null;
                        if (IsBIMCatalogFile && BIMHelper.ShowProjectTab)
                        {
                            // The virtual catalog path, when given, takes the place of the real
                            // catalog path for the tree lookup.
                            string path = String.IsNullOrEmpty(virtualCatalogPath) ? 
                                catalogFtpPath : virtualCatalogPath;
                            fileCatalog = BIMDesignPanel.Instance.GetTreeNodeByPath(path);

                            // A missing or empty catalog node makes CheckAndCreateDwgCatalog
                            // supply the catalog ID; otherwise the ID comes from the node's tag.
                            if (fileCatalog == null || BIMHelper.IsEmptyCatalogNode(fileCatalog))
                            {
                                BIMHelper.CheckAndCreateDwgCatalog(catalogNodeFullPath, virtualCatalogPath, true, false, out catalogID);
                            }
                            else
                            {
                                // The node's tag is taken to be a DesignNodeTag holding the
                                // catalog ID.
                                var fcToad = fileCatalog.Tag as BIMDesignPanel.DesignNodeTag;
                                catalogID = fcToad.GetCatalogID();
                            }
                        }
                        //..............................................
                        flag = UploadNewDwgFile(ftpAbsPath, catalogFtpPath,
                            fileFullName, catalogID,
                            propStr, openFile, fileCatalog, barCode, pltFilePath, eViewFilePath, basefullpath_dir, 
                            ref fileID, out affixid);
                        haveXref = false;
                        //..............................................
                        if (flag)
                        {
                            // A new drawing starts at version 0, the same number UploadNewDwgFile
                            // passes to UploadCadProjectFile.
                            latestVersionNo = 0;
                            //..............................................
                            FileInfo fi = new FileInfo(fileFullName);
                            // The size is that of the file actually uploaded (the shared copy when
                            // one was made). A failure here only writes errorMessage and does not
                            // change flag, so a successful upload can still return a message.
                            DataUtility.UpdateCadFileSize(fileID, fi.Length, ref errorMessage);
                            //----------------------------------------
                            if (BIMHelper.IsShareDiskMode2)
                            {
                                // In the second shared-disk mode, an existing but empty tree node
                                // for the logic path gets its FileDataRow filled from the new file
                                // ID.
                                TreeNode FileNode = BIMDesignPanel.Instance.GetTreeNodeByPath(ftpLogicFilePath, false);
                                if (FileNode != null && 
                                    BIMHelper.IsEmptyFileNode(FileNode))
                                {
                                    var toad = FileNode.Tag as BIMDesignPanel.DesignNodeTag;
                                    toad.FileDataRow = DataUtility.GetFileRow(fileID);
                                }
                            }
                            //----------------------------------------------------
                        }
                    }
                    else
                    {
                        // The "already latest" shortcut applies only when no PLT or EView file is
                        // given and no QueueMethod is set; any of these forces a new version.
                        if (String.IsNullOrEmpty(pltFilePath) && 
                            String.IsNullOrEmpty(eViewFilePath) && 
                            QueueMethod == null)
                        {
                            // When the drawing is unchanged, the file is marked not disabled and
                            // true is returned, without recording the local version or refreshing
                            // the panel.
                            bool isLatest = BIMHelper.CheckIsLatestVersion(fileID, fileFullName, true);
                            if (isLatest)
                            {
                                Log.WriteSubmitLog("本地或服务器的图纸没有更新，忽略上传请求", fileID, "");
                                DataUtility.UpdateFileDisabled(fileID, false);
                                return true;
                            }                                                        
                        }
                        Log.WriteSubmitLog("开始搜集上传项目", fileID, "UploadLatestDwgFile");
                        //-----------------------------------
                        flag = UploadLatestDwgFile(ftpAbsPath, fileID, catalogFtpPath,
                            fileFullName, barCode, pltFilePath, eViewFilePath,
                            propStr, basefullpath_dir, true, out affixid, out latestVersionNo);
                    }
                    //-----------------------------------
                    if (flag)
                    {
                        // Runs for both paths; a new drawing records version 0.
                        BIMHelper.SetFileLocalVersion(fileID, latestVersionNo);
                        if (panel != null)
                        {
                            // Only files inside the panel's work area or built area have nodes to
                            // refresh.
                            if (panel.IsWorkAreaFile(fileFullName) || 
                                panel.IsBuiltAreaFile(fileFullName))
                            {
                                panel.ReflashFileNode(fileFullName);
                            }                            
                        }

                        // Reached only after an existing DWG got a new version on a local disk;
                        // its external reference files are then added with a progress window.
                        if (haveXref && BIMHelper.IsLocalDiskMode)
                        {
                            using (Progress wait = new Progress(String.Format("正在添加图元参照图片 {0}，请稍等...", fileName)))
                            {
                                BIMHelper.AddExtRefFiles(fileID, fileFullName, true);
                            }
                        }
                    }                    
                    //-----------------------------------
                    return flag;
                }
                finally
                {
                    // Errors during cleanup are swallowed, so they can never replace the upload
                    // result or the exception being handled.
                    try
                    {
                        // Only the temporary copy made for the second shared-disk mode is deleted,
                        // and only when backups are off. Then the directories it leaves empty are
                        // removed, up to and including the local directory of its root catalog.
                        if (!String.IsNullOrEmpty(sharedPath) &&
                            BIMHelper.IsShareDiskMode2 && NoBackupFiles)
                        {
                            // Example of the loop below: with sharedPath "L\A\B\x.dwg" and root
                            // catalog "A", fullpath is "L\A". The loop removes "L\A\B" if it is
                            // empty, then "L\A" if it is empty, and stops at "L" because "L" no
                            // longer starts with "L\A".
                            DeleteFile(sharedPath);

                            //然后删除可能的空目录
                            TreeNode root = BIMDesignPanel.Instance.GetRootNode(sharedPath);
                            if (root != null)
                            {
                                string rootCatPath = BIMHelper.GetText(root);
                                string fullpath = Path.Combine(nLocalPrjNameDirectory, rootCatPath);
                                string dir = Path.GetDirectoryName(sharedPath);
                                while (!String.IsNullOrEmpty(dir) &&
                                    dir.StartsWith(fullpath, StringComparison.OrdinalIgnoreCase) &&
                                    Directory.Exists(dir) &&
                                    Directory.GetFileSystemEntries(dir).Length == 0)
                                {
                                    // A non-recursive delete, so a directory that gains an entry
                                    // meanwhile throws; the surrounding catch absorbs that.
                                    Directory.Delete(dir, false);
                                    dir = Path.GetDirectoryName(dir);
                                }
                            }
                        }
                    }catch{}
                }
            }
            catch (Exception error)
            {
                // errorMessage is overwritten with the exception text, even when an earlier step
                // had already set it.
                errorMessage = error.Message;
                Log.Write(error);
                return false;
            }
        }

        //返回true则成功，false表示上传失败
        private bool UploadNewDwgFile(string locationGuid, string nFtpAbsPath,
            string fileFullName, int catalogID, 
            string propstr, bool openFile, 
            TreeNode fileCatalog, string barCode, string pltFilePath, string eViewFilePath, string basefullpath_dir,
            ref int fileID, out string affixid)
        {
            // Uploads any PLT file and any EView file, then the drawing as version 0, then its
            // preview. It then inserts the file's database row, which assigns fileID. After that
            // it adds a shared-disk locker when needed, writes the upload log, and creates the
            // tree node if a catalog node was given. affixid returns the drawing's affix ID.
            affixid = null;
            string errMsg = null;
            bool flag = false;

            string eViewAffixID = null;
            string pltAffixid = null;
            string destPltDirectory = null;
            string cooperationGuid = DataUtility.DataSourceGuid;

            var panel = BIMDesignPanel.Instance;
            string userid = WebService.s_UserID;
         
            //---------------------------------------------------------
            if (!String.IsNullOrEmpty(pltFilePath) && File.Exists(pltFilePath))
            {
                using (Progress wait = new Progress(UploadStep, "正在上传PLT文件", false))
                {
                    // The fourth argument receives a value from Upload that is not used later in
                    // this method.
                    flag = Upload(wait, pltFilePath, basefullpath_dir, ref pltAffixid, ref destPltDirectory);
                }
            }

            // The EView file is handled like the PLT file and shares destPltDirectory as its
            // fourth argument.
            if (!String.IsNullOrEmpty(eViewFilePath) && File.Exists(eViewFilePath))
            {
                using (Progress wait = new Progress(UploadStep, "正在上传EView文件", false))
                {
                    flag = Upload(wait, eViewFilePath, basefullpath_dir, ref eViewAffixID, ref destPltDirectory);
                }
            }
            //---------------------------------------------------------
            //先上传其他附件，后上传CAD图纸附件，避免多进程并发压缩文件时出现文件锁死问题
            string filename = Path.GetFileName(fileFullName);
            using (Progress wait = new Progress(UploadStep, string.Format("正在上传CAD文件{0}", filename)))
            {
                // The drawing goes up as version 0; errMsg collects the reason for a failure,
                // which is shown below.
                flag = UploadCadProjectFile(wait, locationGuid, fileFullName, nFtpAbsPath, 0, ref affixid, ref errMsg);
            }

            if (flag)
            {
                //---------------------------------------------------------
                string uploadUserID = WebService.s_UserID;
                //---------------------------------------------------------
                string fileAbstract = UploadDWGViewPic(fileFullName);
                //---------------------------------------------------------
                //
                using (Progress wait = new Progress(string.Format("正在更新数据库 {0}", filename)))
                {
                    // fileAbstract here is the preview's affix ID returned by UploadDWGViewPic, or
                    // null when no preview image exists. fileID is set through the ref argument.
                    flag = BIMHelper.InsertFileData(uploadUserID, fileFullName, 
                        Path.GetExtension(fileFullName), propstr, 
                        affixid, catalogID, 
                        barCode, pltAffixid, eViewAffixID, fileAbstract, ref fileID);
                    if (flag)
                    {                        
                        // In the second shared-disk mode, a new drawing inside the external
                        // reference area is locked for the uploading user through
                        // AddPubShareDiskLocker.
                        if(panel != null && 
                            BIMHelper.IsShareDiskMode2 &&
                            panel.IsXrefAreaFile(fileFullName))
                        {
                            DataUtility.AddPubShareDiskLocker(fileID, uploadUserID);
                        }
                        // The upload log is written only after the database insert succeeded.
                        FileService.AddFileUploadLog(fileID);
                    }
                }                
                //-------------------------------------------------------------------
                if (flag && fileCatalog != null)
                {
                    // The new node is added under the given catalog node; openFile decides whether
                    // CreateFileTreeNode is asked to open the drawing.
                    BIMHelper.CreateFileTreeNode(fileID, fileCatalog, openFile, false);
                }
                else
                {
                    // Reached after a failed insert (false) or when no catalog node was given
                    // (true after a successful insert).
                    return flag;
                }
            }            
            else
            {
                // On a failed drawing upload the user sees errMsg and false is returned; no
                // database row is written and fileID is left unchanged.
                BIMHelper.ShowMessage(string.Format("上传 {0} 文件时出错：{1}", filename, errMsg));
                return false;
            }
            return true;
        }

        
        
        #region 更新DWG
        /// <summary>
        /// Stores a new version of an existing drawing. It may force a full upload, uploads any PLT
        /// or EView file, and hands over to RollBackAndUploadFile when a rollback is flagged.
        /// Otherwise it sets the base version from the server and, for non-ABK files, may download
        /// the latest copy first. It then uploads latest+1, saves the history version and updates
        /// the file row. Errors are shown to the user, not returned as text.
        /// </summary>
        public bool UploadLatestDwgFile(string prjGuid, int fileID, string ftpPath,
            string fileFullName,
            string barCode, string pltFilePath, string eViewFilePath,
            string propStr, string basefullpath_dir, bool autoDownloadAbk,
            out string affixid, out int latestVersionNo)
        {
            // The out values are set first, so every early return gives a null affix ID and
            // version -1 unless a later step has already overwritten them.
            affixid = null; latestVersionNo = -1;
            bool flag = false;
            // The inherited FullUploadDwg setting is saved here. Each branch that sets it to true
            // also sets flag, so the finally block restores it exactly when this method changed
            // it.
            bool fullUploadDwg = FullUploadDwg;

            try
            {                
                bool bClear = false;
                bool updateFileSuccess = false;
                string affixErr = null;

                string fileExt = Path.GetExtension(fileFullName);
                string uploadUserID = WebService.s_UserID;
                string fileName = Path.GetFileName(fileFullName);
                // The local ABK path is the drawing path with Globals.FILEEXT_ABK appended, and is
                // used for the version comparison.
                string localAbkFileName = fileFullName + Globals.FILEEXT_ABK;

                string newEViewAffixID = null;
                string newPltAffixID = null;
                string cooperationGuid = DataUtility.DataSourceGuid;


                //----------------------------------------------------
                if (FileService.IsIncrementalUploadDwg(fileFullName) &&
                    DataUtility.CheckLatestIsUploading(fileID))
                {
                    //对于其他模块上传的，是在DataUtility.UploadCadProjectFile已根据状态做了判断，
                    //这里缺省是全部上传
                    flag = true;
                    // An incremental upload is switched to a full upload when the server reports
                    // the latest version of this file as still uploading.
                    FullUploadDwg = true;
                    Log.WriteSubmitLog("使用破坏上传方式", fileID, fileFullName);
                }

                if (!String.IsNullOrEmpty(pltFilePath) &&
                    File.Exists(pltFilePath))
                {
                    using (Progress wait = new Progress(UploadStep, string.Format("正在上传PLT文件"), false))
                    {
                        // bClear and affixErr receive the PLT result, but neither stops the
                        // drawing upload.
                        bClear = Upload(wait, pltFilePath, basefullpath_dir, ref newPltAffixID, ref affixErr);
                    }
                }

                if (!String.IsNullOrEmpty(eViewFilePath) &&
                    File.Exists(eViewFilePath))
                {
                    using (Progress wait = new Progress(UploadStep, string.Format("正在上传EView文件"), false))
                    {
                        bClear = Upload(wait, eViewFilePath, basefullpath_dir, ref newEViewAffixID, ref affixErr);
                    }
                }                

                //----------------------------------------------------
                int roolBackFlag = FileService.GetRoleBackFlag(fileID);
                // A rollback flag of 1 hands the whole upload to RollBackAndUploadFile, whose
                // result is returned at once.
                if (roolBackFlag == 1)
                {
                    //执行回滚操作之前，先保存当前图纸的版本
                    using(Progress wait = new Progress(UploadStep, string.Format("正在保存图纸{0}的版本", fileName)))
                    return RollBackAndUploadFile(wait, fileID, prjGuid, fileFullName,
                        ftpPath, out affixid, out latestVersionNo, ref affixErr);

                }

                //----------------------------------------------------
                if (fileExt.Equals(ClsGlobal.FILEEXT_ABK, StringComparison.OrdinalIgnoreCase))
                {
                    // When the file's own extension matches ClsGlobal.FILEEXT_ABK, the version is
                    // read from the server with no comparison and no forced full upload.
                    latestVersionNo = DataUtility.GetLatestVersionNo(fileID, true);                    
                }
                else
                {
                    //根据配置autoDownloadAbk，下载最新版本进行比对
                    if (autoDownloadAbk && !FullUploadDwg)
                    {
                        // CheckIsLatestVersion compares the local ABK file with the server and
                        // fills latestVersionNo; only a stale copy triggers the download of that
                        // version.
                        if (!BIMHelper.CheckIsLatestVersion(fileID, localAbkFileName, true, ref latestVersionNo, true))
                        {
                            bool downloadOK = false;
                            bool downloadFromDesignFile = false;
                            using (Progress wait = new Progress(UploadStep, "正在下载图纸...", false))
                            {
                                downloadOK = DownloadCADProjectFile(wait,
                                    fileID, latestVersionNo, fileFullName, 
                                    0, downloadFromDesignFile,
                                    ref affixErr);
                            }
                            // If the download fails, the user chooses. Yes checks the rollback
                            // flag again and otherwise forces a full upload; No returns false with
                            // nothing uploaded.
                            if (!downloadOK)
                            {
                                string error = "CAD图纸的最新版本下载失败，是否立刻进行全部上传操作？";
                                Log.WriteSubmitLog(error, fileID, fileFullName);
                                DialogResult result = BIMHelper.ShowQuestion(error, MessageBoxButtons.YesNo);
                                if (result == DialogResult.Yes)
                                {
                                    using (Progress wait = new Progress(UploadStep, string.Format("正在上传图纸{0}", fileName), false))
                                    {
                                        //执行回滚操作之前，先保存当前图纸的版本
                                        roolBackFlag = FileService.GetRoleBackFlag(fileID);
                                        if (roolBackFlag == 1)
                                        {
                                            return RollBackAndUploadFile(wait, fileID, prjGuid, fileFullName,
                                                ftpPath, out affixid, out latestVersionNo, ref affixErr);

                                        }

                                        flag = true;
                                        FullUploadDwg = true;
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                            }
                        }
                    }
                    else
                    {
                        // With no automatic ABK download, or with a full upload already set, the
                        // base version comes from the server and a full upload is forced.
                        latestVersionNo = DataUtility.GetLatestVersionNo(fileID, true);
                        flag = true;
                        FullUploadDwg = true;
                    }
                }
                // The uploaded version is one above the base: a server latest of 3 is stored as 4.
                using(Progress wait = new Progress(UploadStep, string.Format("正在上传图纸{0}", fileName), false))
                {
                    //生成新的版本号
                    latestVersionNo += 1;
                    //上传
                    string dwgPriFromNo = null;
                    
                    Log.WriteSubmitLog("正在搜集上传项目", fileID, fileFullName);
                    // dwgPriFromNo is filled by the upload and written only to the submit logs.
                    updateFileSuccess = UploadCadProjectFile(wait, fileID, prjGuid, fileFullName, ftpPath,
                        latestVersionNo, ref affixid, ref dwgPriFromNo, ref affixErr);
                    if (updateFileSuccess)
                    {
                        Log.WriteSubmitLog("成功搜集上传项目", fileID, fileFullName, affixid, -1, dwgPriFromNo);
                        //---------------------------------------------------------
                        string fileAbstract = UploadDWGViewPic(fileFullName);
                        //---------------------------------------------------------
                        //当图区分云端还是本地路径的时候，brcode需要特殊处理。
                        if (string.IsNullOrEmpty(barCode) &&
                            (!string.IsNullOrEmpty(newPltAffixID) || !string.IsNullOrEmpty(newEViewAffixID)) &&
                            BIMHelper.s_BarCodeList.ContainsKey(fileID))
                        {
                            // When no bar code is given but a new PLT or EView affix was uploaded,
                            // the bar code cached for this file in s_BarCodeList is used.
                            barCode = BIMHelper.s_BarCodeList[fileID];
                        }
                        //---------------------------------------------------------
                        updateFileSuccess = DataUtility.SaveVersionFromCadFile(fileID, ref affixErr);
                        if (!updateFileSuccess)
                        {
                            // The progress window is disposed before the message box is shown, and
                            // false is returned.
                            wait.Dispose();
                            Log.WriteSubmitLog("保存图纸文件的历史版本出错", fileID, affixErr);
                            BIMHelper.ShowMessage("上传失败！" + affixErr);
                            return false;
                        }
                        Log.WriteSubmitLog("保存图纸文件的历史版本", fileID, fileFullName, affixid, latestVersionNo, dwgPriFromNo);
                    
                        //---------------------------------------------------------
                        FileInfo fi = new FileInfo(fileFullName);
                        
                        //计算文件摘要
                        string fileAbstract2 = ComputeFileAbstract(fileFullName);

                        //更新服务器数据
                        updateFileSuccess = DataUtility.UpdateCadFileAfterSaveVersion(fileID, affixid, latestVersionNo, fileAbstract2,
                            uploadUserID, barCode, null, newPltAffixID, newEViewAffixID, propStr, fileAbstract, fi.Length, ref affixErr);
                        // The file row is updated with the new affix, version, computed abstract,
                        // preview affix ID and size. A failure here is only logged, and the method
                        // still returns true.
                        if (updateFileSuccess)
                        {
                            Log.WriteSubmitLog("完成了上传",  fileID, fileFullName, affixid, latestVersionNo, dwgPriFromNo);
                            //记录上传日志
                            DataUtility.AddCadLog("更新并上传", new int[] { fileID }, ref affixErr);
                            FileService.AddFileUploadLog(fileID);
                        }
                        else
                        {
                            Log.WriteSubmitLog("修改服务器上的数据失败", fileID, affixErr);
                        }
                    }
                    else
                    {
                        // A failed drawing upload closes the progress window, logs, shows the
                        // error and returns false before any version is saved.
                        wait.Dispose();
                        Log.WriteSubmitLog("上传失败", fileID, affixErr);
                        BIMHelper.ShowMessage(string.Format("上传 {0} 文件时出错：{1}", System.IO.Path.GetFileName(fileFullName), affixErr));
                        return false;
                    }
                }
                //-------------------------------------------------------------------
                return true;
            }
            catch (Exception error)
            {
                // Exceptions are shown to the user and logged, and false is returned; unlike
                // UploadDwgFile, no error text is passed back.
                BIMHelper.ShowMessage(string.Format("上传 {0} 文件时出错：{1}", System.IO.Path.GetFileName(fileFullName), error.Message));
                Log.Write(error);
                return false;
            }
            finally
            {
                // Restores the FullUploadDwg value saved on entry, but only when this method had
                // set it.
                if (flag)
                    FullUploadDwg = fullUploadDwg;
            }
        }

        /// <summary>
        /// Uses includeDeleted false and a fileID of -1, so the file is looked up by path without
        /// deleted entries.
        /// </summary>
        public bool UploadDwgFile(string fileFullName, ref string errorMessage)
        {
            int fileID = -1;
            string affixid = null;
            string propStr = null;
            return UploadDwgFile(fileFullName, false, null, propStr, null, null, null, false, ref fileID, ref affixid, ref errorMessage);
        }

        /// <summary>
        /// Like the previous overload, but deleted entries are included in the lookup and a
        /// property string is passed.
        /// </summary>
        public bool UploadDwgFile(string fileFullName, string propStr, ref string errorMessage)
        {
            int fileID = -1;
            string affixid = null;
            return UploadDwgFile(fileFullName, true, null, propStr, null, null, null, false, ref fileID, ref affixid, ref errorMessage);
        }
        /// <summary>
        /// The caller may pass a known fileID, which skips the lookup, and gets back the affix ID.
        /// </summary>
        public bool UploadDwgFile(string fileFullName, ref int fileid, ref string affixid, string propStr, ref string errorMessage)
        {
            return UploadDwgFile(fileFullName, true, null, propStr, null, null, null, false, ref fileid, ref affixid, ref errorMessage);
        }

        /// <summary>
        /// Silent upload that keeps the caller's fileID and drops the affix ID.
        /// </summary>
        public bool UploadDwgFile(string fileFullName, ref int fileid, ref string errorMessage)
        {
            string propStr = null;
            string affixid = null;
            return UploadDwgFile(fileFullName, true, null, propStr, null, null, null, false, ref fileid, ref affixid, ref errorMessage);
        }
        /// <summary>
        /// Same as the previous overload, with a property string.
        /// </summary>
        public bool UploadDwgFile(string fileFullName, ref int fileid, string propStr, ref string errorMessage)
        {
            string affixid = null;
            return UploadDwgFile(fileFullName, true, null, propStr, null, null, null, false, ref fileid, ref affixid, ref errorMessage);
        }


        /// <summary>
        /// Gives no catalog path, so the catalog is derived from the file's location; the version
        /// number is discarded.
        /// </summary>
        public bool UploadDwgFile(string fileFullName, string propStr,string barCode, string pltFilePath, string eViewFilePath,ref int fileID, ref string affixid, ref string errorMessage)
        {
            int latetVersionNo = -1;
            return UploadDwgFile(fileFullName, true, null, null, propStr, barCode, pltFilePath, eViewFilePath, false,  null, ref fileID, ref affixid, ref latetVersionNo, ref errorMessage);
        }

        /// <summary>
        /// An explicit catalogFtpPath skips the temporary-path check and the derivation from the
        /// file path, and sets the catalog the drawing is stored under.
        /// </summary>
        public bool UploadDwgFile(string fileFullName, string catalogFtpPath, string propStr, string barCode, string pltFilePath, string eViewFilePath, ref int fileID, ref string affixid, ref int latestVersionNo, ref string errorMessage)
        {
            return UploadDwgFile(fileFullName, true, catalogFtpPath, null, propStr, barCode, pltFilePath, eViewFilePath, false, null, ref fileID, ref affixid, ref latestVersionNo, ref errorMessage);
        }

        /// <summary>
        /// 上传操作工作区图纸文档，只能用在上传工作/项目区的文档
        /// </summary>
        public bool UploadDwgFile(TreeNode fileNode, ref string errorMessage)
        {
            // The file ID comes from the node's DesignNodeTag, so a node that already has an ID (1
            // or more) skips the server lookup; the path comes from the panel.
            BIMDesignPanel.DesignNodeTag toad = fileNode.Tag as BIMDesignPanel.DesignNodeTag;
            int fileID = toad.GetFileID();
            string fileFullName = BIMDesignPanel.Instance.GetFilePath(fileNode);
            return UploadDwgFile(fileFullName, ref fileID, ref errorMessage);
        }

        //返回DWG预览图文件的附件ID
        public string UploadDWGViewPic(string dwgfilepath)
        {
            // Returns null with nothing uploaded when ViewPic gives no image. Otherwise, for
            // "D\a.dwg", the image is written to "a.dwg__preview.bmp" in the temp directory while
            // QueueFilePath is set to "D\a_preview.bmp". The temp file is deleted after the
            // upload.
            string affixid = null, destination = null;
            byte[] image = null;
            ViewPic pc = new ViewPic();
            image = pc.GetDwgImage(dwgfilepath);
            if (image != null)
            {
                string oldsrcfile = QueueFilePath;
                using (Progress wait1 = new Progress(UploadStep, "正在上传DWG预览图...", false))
                {
                    try
                    {
                        QueueFilePath = Path.GetDirectoryName(dwgfilepath) + "\\" + Path.GetFileNameWithoutExtension(dwgfilepath) + "_preview.bmp";
                        string srcfile = System.IO.Path.Combine(BIMHelper.TempDirectory, string.Format("{0}__preview.bmp", Path.GetFileName(dwgfilepath)));
                        System.IO.File.WriteAllBytes(srcfile, image);
                        // The Upload result is not checked; the affix ID returned is whatever
                        // Upload left in affixid.
                        Upload(wait1, srcfile, ref affixid, ref destination);
                        if (File.Exists(srcfile))
                        {
                            FileService.DeleteFile(srcfile);
                        }
                    }
                    finally
                    {
                        // QueueFilePath is restored even when writing or uploading throws, so
                        // later uploads keep their own queue path.
                        QueueFilePath = oldsrcfile;
                    }
                }
            }
            return affixid;
        }
        #endregion
        #endregion

        #region 下载
        /// <summary>
        /// Runs only on a local disk with reference checking on, and only for DWG files. For each
        /// referenced file it calls DownloadDwgFile, which can come back here for that file's own
        /// references, so references of references are fetched as well.
        /// </summary>
        public void CheckAndDownloadXrefFiles(int dwgFileID, string dwgFileName, bool showProgress, List<string> checkedXrefList)
        {
            if (!BIMHelper.IsLocalDiskMode)
                return;
            
            if(!BIMHelper.DoCheckExtRefFiles)
                return;

            //非DWG文档不需要下载网络参照文件
            if (!BIMHelper.IsDWGFile(dwgFileName))
                return;

            string flower = dwgFileName.ToLower();
            if (checkedXrefList.Contains(flower))
                return;

            // The path is recorded before its references are fetched, so a cycle of references
            // ends at the Contains check above.
            checkedXrefList.Add(flower);

            var panel = BIMDesignPanel.Instance;

            DataSet xrefDS = BIMHelper.GetXrefReferences(dwgFileID, dwgFileName, false);
            if (xrefDS == null)
                return;

            // Only the first table of the result is read; its row count sets the length of the
            // progress bar.
            int xrefCount = xrefDS.Tables[0].Rows.Count;            
            // With showProgress false the progress object is null; a using block accepts null, and
            // the Next call below is skipped.
            using (Progress wait = showProgress ? new Progress(xrefCount, "正在下载图元参照文件,请稍候！") : null)
            {
                foreach (DataRow row in xrefDS.Tables[0].Rows)
                {
                    // A fresh xrefID of -1 for each row makes the download look the file up by its
                    // path.
                    int xrefID = -1;
                    int ver;
                    string xrefErr = null;
                    // The RealFtpAbsPath column is used as the local path of the referenced
                    // drawing.
                    string xrefFtpPath = row["RealFtpAbsPath"].ToString();
                    if(wait != null)
                        wait.Next();
                    // A reference that exists locally, lies in the work area and is locked by the
                    // current user is skipped, so the local copy is not overwritten.
                    if (File.Exists(xrefFtpPath) &&
                        panel.IsWorkAreaFile(xrefFtpPath) &&
                        BIMHelper.CheckIsFileLockedByCurrentUser(xrefFtpPath))
                    {
                        //锁定的图纸在本地有存档
                        continue;
                    }
                    // Downloads the latest version with no messages and with references enabled,
                    // passing the same checked list on.
                    DownloadDwgFile(xrefFtpPath, ref xrefID, -1, out ver, false, true, checkedXrefList, out xrefErr);
                }
            }
        }
        
        /// <summary>
        /// A drawing outside the work area is closed in the CAD application first; the latest
        /// version is then downloaded without messages.
        /// </summary>
        public bool DownloadDwgFile(string dwgFileName, bool downloadXRefs)
        {
            int fileID = -1;
            int latestVersionNo = -1;
            int currentVersionNo;
            string errorMessage;

            var panel = BIMDesignPanel.Instance;
            if (panel != null && !panel.IsWorkAreaFile(dwgFileName))
            {
                CadUtility.Close(dwgFileName);
            }
            return DownloadDwgFile(dwgFileName, ref fileID, latestVersionNo, out currentVersionNo, false, downloadXRefs, out errorMessage);
        }

        /// <summary>
        /// Same as the previous overload, with message display chosen by the caller and the error
        /// text returned.
        /// </summary>
        public bool DownloadDwgFile(string dwgFileName, bool downloadXRefs, bool showMsg, out string errorMessage)
        {
            int fileID = -1;
            int latestVersionNo = -1;
            int currentVersionNo;
            var panel = BIMDesignPanel.Instance;
            if (panel != null && !panel.IsWorkAreaFile(dwgFileName))
            {
                CadUtility.Close(dwgFileName);
            }
            return DownloadDwgFile(dwgFileName, ref fileID, latestVersionNo, out currentVersionNo, showMsg, downloadXRefs, out errorMessage);
        }

        /// <summary>
        /// Goes through the overloads below, which show messages and also download external
        /// references.
        /// </summary>
        public bool DownloadDwgFile(string fileFullName)
        {
            int fileID = -1;
            int latestVersionNo = -1;
            return DownloadDwgFile(fileFullName, ref fileID, out latestVersionNo);
        }
        /// <summary>
        /// The only public path that can set ignore_disabled_version to false; it always shows
        /// messages and starts a new checked list.
        /// </summary>
        public bool DownloadDwgFile2(string fileFullName, bool downloadXRefs, bool ignore_disabled_version)
        {
            int fileID = -1;
            int latestVersionNo = -1;
            int currentVersionNo;
            string errorMessage;
            List<string> checkedXrefList = new List<string>();
            return DownloadDwgFile2(fileFullName, ref fileID, latestVersionNo, out currentVersionNo,
                showMsg:true, downloadXRefs:downloadXRefs, checkedXrefList:checkedXrefList, ignore_disabled_version:ignore_disabled_version,
                errorMessage:out errorMessage);
        }
        /// <summary>
        /// Downloads the latest version, with messages, and returns the resolved file ID.
        /// </summary>
        public bool DownloadDwgFile(string fileFullName, ref int fileID)
        {
            int latestVersion;
            return DownloadDwgFile(fileFullName, ref fileID, -1, out latestVersion, true);
        }
        /// <summary>
        /// Like the previous overload, but also returns the latest version number.
        /// </summary>
        public bool DownloadDwgFile(string fileFullName, ref int fileID, out int latestVersion)
        {
            return DownloadDwgFile(fileFullName, ref fileID, -1, out latestVersion, true);
        }
        /// <summary>
        /// A version number of 0 or more downloads that version and skips the latest-version
        /// shortcut, as long as fileID is known.
        /// </summary>
        public bool DownloadDwgFile(string fileFullName, int fileID, int versionNo)
        {
            int latestVersion;
            return DownloadDwgFile(fileFullName, ref fileID, versionNo, out latestVersion, true);
        }


        /// <summary>
        /// External references are downloaded as well.
        /// </summary>
        public bool DownloadDwgFile(string fileFullName, ref int fileID, int versionNo, out int latestVersion, bool showMsg)
        {
            string errorMessage;
            return DownloadDwgFile(fileFullName, ref fileID, versionNo, out latestVersion, showMsg, true, out errorMessage);
        }
        /// <summary>
        /// Same as the previous overload, but also returns the error text.
        /// </summary>
        public bool DownloadDwgFile(string fileFullName, ref int fileID, int versionNo, out int latestVersion, bool showMsg, out string errorMessage)
        {
            return DownloadDwgFile(fileFullName, ref fileID, versionNo, out latestVersion, showMsg, true, out errorMessage);
        }
        /// <summary>
        /// Each call from outside starts a new checked list, so reference de-duplication lasts only
        /// for this download.
        /// </summary>
        public bool DownloadDwgFile(string fileFullName, ref int fileID, int versionNo, out int latestVersion, bool showMsg, bool downloadXRefs, out string errorMessage)
        {
            List<string> checkedXrefList = new List<string>();
            return DownloadDwgFile(fileFullName, ref fileID, versionNo, out latestVersion, showMsg, downloadXRefs, checkedXrefList, out errorMessage);
        }

        /// <summary>
        /// Always ignores disabled versions, which turns on the latest-version shortcut in
        /// DownloadDwgFile2.
        /// </summary>
        private bool DownloadDwgFile(string fileFullName, ref int fileID, int versionNo, out int latestVersion, bool showMsg, bool downloadXRefs, List<string> checkedXrefList, out string errorMessage)
        {
            return DownloadDwgFile2(fileFullName, ref fileID, versionNo, out latestVersion, showMsg, downloadXRefs, checkedXrefList, true, out errorMessage);
        }

        /// <summary>
        /// Finds the path or file ID, returns early when the drawing is open in CAD or already the
        /// latest, and otherwise closes the drawing and downloads it. For project files it then
        /// refreshes the panel node, records the local version and fetches references.
        /// </summary>
        private bool DownloadDwgFile2(string fileFullName, ref int fileID, int versionNo, out int latestVersion,
            bool showMsg, bool downloadXRefs, List<string> checkedXrefList, bool ignore_disabled_version,
            out string errorMessage)
        {
            latestVersion = -1;
            errorMessage = null;
            string prjNameDirectory = BIMDesignPanel.Instance.PrjNameDirectory;
            // With no path but a known ID, the path is taken from the server, and versionNo may be
            // changed through the ref argument.
            if (String.IsNullOrEmpty(fileFullName) && fileID > 0)
            {
                fileFullName = BIMHelper.GetFileFullPath(fileID, ref versionNo);
                if (String.IsNullOrEmpty(fileFullName))
                    return false;
            }
            // Only files under the project directory (case-insensitive) get the local version
            // recorded, the node refreshed and references fetched.
            bool isProjectFile = fileFullName.StartsWith(prjNameDirectory, StringComparison.OrdinalIgnoreCase);

            // A drawing open in the CAD application is never overwritten; true is returned and
            // latestVersion stays -1.
            if (BIMHelper.IsOpenInCadApp(fileFullName))
                return true;

            int catalogID = -1;
            // A negative version number means the latest version is wanted.
            bool checkLatest = versionNo < 0;
            bool includeDeleted = false;
            // Disabled versions are included in lookups only when the caller does not ignore them.
            if (!ignore_disabled_version)
                includeDeleted = true;

            // With no known ID, the path is looked up; the latest version found becomes the one to
            // download. If no ID is found, false is returned.
            if (fileID < 0)
            {
                BIMHelper.GetCatalogAndFileID(fileFullName, includeDeleted, ref catalogID, ref fileID, ref latestVersion);
                versionNo = latestVersion;
                checkLatest = true;
                if (fileID < 0)
                    return false;
            }

            // The latest check runs only when disabled versions are ignored, so a call with
            // ignore_disabled_version false always downloads.
            if (checkLatest && ignore_disabled_version)
            {
                // versionNo is refreshed from the server through the ref argument. A local copy
                // that is already the latest and part of the project ends the call here; a latest
                // copy outside the project is still downloaded.
                bool isLatest = BIMHelper.CheckIsLatestVersion(fileID, fileFullName, includeDeleted, ref versionNo, false);
                latestVersion = versionNo;
                if (isLatest && isProjectFile)
                {
                    BIMHelper.SetFileLocalVersion(fileID, latestVersion);
                    if (downloadXRefs)
                        CheckAndDownloadXrefFiles(fileID, fileFullName, false, checkedXrefList);
                    return true;
                }
            }

            // The drawing is closed in the CAD application before its file is replaced.
            CadUtility.Close(fileFullName);
            var panel = BIMDesignPanel.Instance;
            bool downloadOK = false;
            // The progress window exists only when messages are shown.
            using (Progress wait = showMsg ? new Progress(DownloadStep, string.Format("正在下载图纸 {0}，请稍候...", Path.GetFileName(fileFullName))) : null)
            {
                downloadOK = DownloadCADProjectFile(wait, fileID, versionNo, fileFullName, 2, ignore_disabled_version, ref errorMessage);
            }

            if (downloadOK && isProjectFile)
            {
                // The node is refreshed only for foreground downloads inside the work or built
                // area; SetQueueInfo sets BackgroundDownload to false.
                if (!BackgroundDownload && panel != null &&
                    (panel.IsWorkAreaFile(fileFullName) || panel.IsBuiltAreaFile(fileFullName)))
                {
                    panel.ReflashFileNode(fileFullName);
                }
                // Records the version that was downloaded, which may be the latest version found
                // by the lookup or the check above.
                BIMHelper.SetFileLocalVersion(fileID, versionNo);
                if (downloadXRefs)
                    CheckAndDownloadXrefFiles(fileID, fileFullName, false, checkedXrefList);
            }

            // errorMessage is returned either way; it is shown to the user only when showMsg is
            // true.
            if (!downloadOK && showMsg)
            {
                BIMHelper.ShowMessage(string.Format("下载 {0} 文件时出错：{1}", Path.GetFileName(fileFullName), errorMessage));
            }
            return downloadOK;
        }
        #endregion
    }
}
