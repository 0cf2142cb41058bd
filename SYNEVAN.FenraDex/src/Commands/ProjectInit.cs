/*
 * Initializes a project on disk from the server's catalog tree, optionally downloading each
 * catalog's CAD files. The string-only DoInit may first ask through a form, then calls the DoInit
 * taking a GUID and directory. That method confirms overwriting an existing folder, loads the
 * catalog rows, rejects names with invalid characters, and starts the recursive private DoInit at
 * parent "0". The recursive pass walks the tree depth first, creating folders, downloading files
 * and gathering errors in one StringBuilder and locally edited rows in one list. Afterwards the
 * rows are batch-submitted in import mode, or the project tree is refreshed.
 */
using System;
using System.Windows.Forms;
using SYNEVAN.FenraDex.Forms;
using System.IO;


using System.Data;
using System.Collections.Generic;
using System.Text;

namespace SYNEVAN.FenraDex.Commands
{
    public class ProjectInit : BaseCommand
    {
        private const string CheckLevel2Message = "发现同名目录，是否继续下载文件？\r\n确认下载将覆盖本地文件！";

        /// <summary>
        /// Any exception from the dialog is logged and reported with the button caption; btnText
        /// falls back to sender's ToString, or to empty for a null sender.
        /// </summary>
        public override void Run(object sender)
        {
            ToolStripItem item = sender as ToolStripItem;
            string btnText = item != null ? item.Text : sender == null ? "" : sender.ToString();
            try
            {
                FrmInitPrj frm = new FrmInitPrj();
                frm.ShowDialog();
            }
            catch (Exception err)
            {
                Log.Write(err);
                BIMHelper.ShowMessage(string.Format("“{0}”功能执行错误！", btnText) + err.Message);
            }
        }

        /// <summary>
        /// 发现同名目录，是否继续下载文件？\r\n确认下载将覆盖本地文件！
        /// </summary>
        public static string s_checkLevel2Msg = "发现同名目录，是否继续下载文件？\r\n确认下载将覆盖本地文件！";

        /// <summary>
        /// Drops the first two characters (drive letter and colon), trims backslashes and counts
        /// the segments; the result is true above two. Example: "D:\A\B\C" gives "A\B\C", three
        /// segments, true; "D:\A\B" gives two, false. A string shorter than two characters makes
        /// Substring throw.
        /// </summary>
        public static bool CheckDirPathLevel(string dirPath)
        {
            return dirPath.Substring(2).Trim('\\').Split('\\').Length > 2;
        }

        /// <summary>
        /// True when the path starts, ignoring case, with the root name of a fixed drive such as
        /// "C:\"; a bare "C:" does not match "C:\" and counts as not local.
        /// </summary>
        public static bool CheckIsLocalDisk(string dirPath)
        {
            bool isLocalDisk = false;
            foreach (var item in DriveInfo.GetDrives())
            {
                if (item.DriveType == DriveType.Fixed && dirPath.StartsWith(item.Name, System.StringComparison.OrdinalIgnoreCase))
                {
                    isLocalDisk = true;
                    break;
                }
            }
            return isLocalDisk;
        }

        /// <summary>
        /// Does nothing without the design-initialization permission. btnText labels the progress
        /// and errors and also decides import mode, which selects submission instead of a tree
        /// refresh at the end.
        /// </summary>
        internal void DoInit(string prjGuid, string prjdirectory, bool autoDownload = false, string btnText = null)
        {
            if (BIMConfig.CanDoCommand(ModuleGuid.ProjectInitializeDesign) == false)
            {
                return;
            }

            //常规项目初始化，不需要输入题名号
            string drawingno = null;
            int checkLevel2 = -1;
            string allpath = null;
            string username = WebService.s_UserID;

            List<DataRow> localEditedFiles = new List<DataRow>();

            // checkLevel2 starts at -1, so an existing project folder always prompts; cancelling
            // sets 0 and returns before anything is cleared or downloaded.
            if (checkLevel2 < 0)
            {
                if (Directory.Exists(prjdirectory))
                {
                    DialogResult dr = BIMHelper.ShowQuestion(s_checkLevel2Msg, "提示", MessageBoxButtons.OKCancel);
                    checkLevel2 = dr == DialogResult.OK ? 1 : 0;

                    if (checkLevel2 == 0)
                    {
                        return;
                    }
                }
            }

            DataSet ds = null;

            // The catalog tree is cleared before loading, so it stays empty if the loading or
            // validation below fails.
            BIMDesignPanel.Instance.CatalogTreeView.Nodes.Clear();
            using (new Progress ("读取项目文件信息", false))
            {
                ds = DataUtility.GetProjectDwgAllCatalog(prjGuid, username, drawingno, ref allpath);
            }
            // On failure the ref allpath carries the text appended to the error message.
            if (ds == null)
            {
                BIMHelper.ShowMessage("下载项目目录临时数据失败！" + allpath);
                return;
            }

            // All catalog names are checked before any folder is created, so one invalid name
            // aborts the whole initialization.
            foreach (DataRow item in ds.Tables[0].Rows)
            {
                List<string> invalidchars = BIMHelper.GetInvalidChars(item["CatalogName"].ToString());
                if (invalidchars != null && invalidchars.Count > 0)
                {
                    BIMHelper.ShowMessage("当前目录包含非法字符。\r" + item["FullPath"].ToString().Trim('\\') + "\r非法字符为：" + DataUtility.Join(invalidchars.ToArray(), ""));
                    return;
                }
            }

            // The progress range is one step per catalog row plus one; the recursive pass advances
            // it once for each row it visits.
            using (Progress progress = new Progress(ds.Tables[0].Rows.Count + 1, string.Format("按照设置，将创建项目“{0}”的临时数据...", btnText), false))
            {
                BIMHelper.CreateDirectory(prjdirectory);
                BIMFile file = new BIMFile(btnText);
                file.BackgroundDownload = true;
                StringBuilder errMsg = new StringBuilder ();
                // The root call starts at parent GUID "0" with the project name as root name;
                // errors from every level collect in errMsg.
                DoInit(file, autoDownload, IsWorkDesignSetImport(btnText), progress, ds, prjdirectory, "0", BIMDesignPanel.Instance.PrjNameForDirectory, ref localEditedFiles, ref errMsg, ref checkLevel2);
                if (checkLevel2 == 0)
                {
                    return;
                }

                // Any collected error is logged and reported, and the submit or refresh below is
                // skipped; folders and files already written stay on disk.
                if (errMsg.Length > 0)
                {
                    Log.Write (errMsg.ToString ());
                    progress.Dispose();
                    BIMHelper.ShowMessage(string.Format("{0}失败，{1}", btnText, errMsg.ToString ()));
                    return;
                }
            }

            // In import mode the locally changed rows gathered during the pass are submitted
            // together; otherwise the project tree is reloaded.
            if (IsWorkDesignSetImport(btnText))
            {
                CatalogSubmit cs = new CatalogSubmit();
                cs.BatchSubmitFiles(localEditedFiles);
            }
            else
            {
                //刷新
                BIMDesignPanel.Instance.ReflashProjectTree();
            }
        }

        /// <summary>
        /// Reads the project GUID and directory from the panels; if PrjInitInfo is null the
        /// resulting exception is caught, logged and reported.
        /// </summary>
        internal void DoInit(string btnText)
        {
            if (BIMConfig.CanDoCommand(ModuleGuid.ProjectInitializeDesign) == false)
            {
                return;
            }

            try
            {
                string prjGuid = BIMProjectPanel.Instance.PrjInitInfo.PrjGuid;
                string prjdirectory = BIMDesignPanel.Instance.PrjNameDirectory; 

                if (BIMConfig.ShowInitPathForm ())
                {
                    FrmInitPrj frm = new FrmInitPrj(false);
                    frm.Text = btnText;
                    frm.AutoDownload.Visible = true;

                    frm.btnSelectPath.Visible = false;

                    if (BIMHelper.IsShareDiskMode2)
                    {
                        frm.btnSelectPath.Enabled = false;
                        frm.txtInitPath.Text = BIMConfig.GetShareDiskNetPath();
                    }

                    // Initialization runs inside FormClosing, only when the form closed with OK,
                    // using the auto-download checkbox state at that moment.
                    frm.FormClosing += (s, e) =>
                    {
                        if (frm.DialogResult == System.Windows.Forms.DialogResult.OK)
                        {
                            this.DoInit(prjGuid, prjdirectory, frm.AutoDownload.Checked, btnText);
                        }                        
                    };
                    frm.ShowDialog();
                }
                else
                {
                    // Without the path form, files are always downloaded.
                    DoInit(prjGuid, prjdirectory, true, btnText);
                }
            }
            catch (Exception err)
            {
                Log.Write(err);
                BIMHelper.ShowMessage(string.Format("初始化项目执行错误！{0}", err.Message));
            }
        }

        /// <summary>
        /// An exact caption match of "创建专业项目" or "导入他人成果" turns on import mode, which forces
        /// downloads and leads to batch submission.
        /// </summary>
        private bool IsWorkDesignSetImport(string btnText)
        {
            return btnText == "创建专业项目" || btnText == "导入他人成果";
        }

        /// <summary>
        /// Resolves both paths to full form and requires path to start with the base plus one
        /// trailing separator. So "C:\Prj2\x" is not under "C:\Prj", and "C:\Prj\..\Other" resolves
        /// outside it. An empty base means the current directory, and case is ignored.
        /// </summary>
        private static bool IsUnderDirectory(string baseDir, string path)
        {
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Processes the children of parentDirGuid and recurses into each one kept, so the tree is
        /// walked depth first. Errors are appended to errMsg rather than thrown, and rows for files
        /// eligible for submission go to localEditedFiles.
        /// </summary>
        private void DoInit(BIMFile file, bool autoDown, bool WorkDesignSetImport, Progress db, DataSet ds, string prjdirectory, string parentDirGuid, string prjRootDirectory, ref List<DataRow> localEditedFiles, ref StringBuilder errMsg, ref int result)
        {
            if (BIMConfig.CanDoCommand(ModuleGuid.ProjectInitializeDesign) == false)
            {
                return;
            }

            string filename;
            string fileguid;
            string fullpath;
            int catalogguid;
            bool initedFile;
            bool isUpdate = false;
            bool isLatest = false;
            int localVersion;
            int serverVersion;
            string localLast = null;
            string localLastDir = null;
            string backupFile;
            string username = WebService.s_UserID;            
            string CompanyGuid = DataUtility.DataSourceGuid;

            if (localEditedFiles == null)
            {
                localEditedFiles = new List<DataRow>();
            }      

            // An empty root name falls back to the panel's project name.
            if (string.IsNullOrEmpty (prjRootDirectory))
            {
                prjRootDirectory = BIMDesignPanel.Instance.PrjNameForDirectory;
            }
            string prjRootName;
            // Select sorts the matching rows by Title, which fixes the order of downloads and
            // recursion.
            string select = string.Format("ParentGuid ='{0}'", parentDirGuid);                        
            DataRow[] drs = ds.Tables[0].Select(select, "Title");

            foreach (DataRow row in drs)
            {
                
                // The progress step is taken before the skip checks, so skipped rows still advance
                // it.
                db.Next ();

                fileguid = row["CatalogGuid"].ToString();

                filename = row["CatalogName"].ToString();
                catalogguid = System.Convert.ToInt32 (row["CatalogGuid"]);
                prjRootName = Path.Combine(prjRootDirectory, filename);

                // Rows flagged as project directories or titled "开办文件" are skipped along with
                // their whole subtree, because the recursive call comes after these checks.
                if (row.Table.Columns.Contains("IsPrjDir"))
                {
                    if (row["IsPrjDir"].ToString() == "1")
                    {
                        continue;
                    }
                }

                if (row.Table.Columns.Contains("Title"))
                {
                    if (row["Title"].ToString() == "开办文件")
                    {
                        continue;
                    }
                }
                
                // A row with CadFileType "1" gets no folder of its own and no downloads; its
                // children are placed in the current directory.
                initedFile = row["CadFileType"].ToString() == "1";
                if (initedFile)
                {
                    fullpath = prjdirectory;
                }
                else
                {
                    fullpath = Path.Combine(prjdirectory, filename);
                    // A name such as "..\x" would leave the project folder; such a catalog is
                    // reported and skipped along with its subtree.
                    if (!IsUnderDirectory(prjdirectory, fullpath))
                    {
                        errMsg.AppendLine(string.Format("目录“{0}”名称无效。", filename));
                        continue;
                    }
                    if (!Directory.Exists(fullpath))
                    {                       
                        BIMHelper.CreateDirectory(fullpath);
                    }

                    // Files are fetched when auto-download is on or in import mode, so import mode
                    // forces downloading.
                    if (autoDown || WorkDesignSetImport)
                    {
                        string downMessage = null;
                        DataSet fileds = DataUtility.GetFileData2(Convert.ToInt32 (fileguid));
                        using (fileds)
                        {
                            // A null file list appends downMessage, which is still null, so only a
                            // line break is added; errMsg is still non-empty. break then ends the
                            // remaining sibling catalogs at this level.
                            if (fileds == null)
                            {
                                errMsg.AppendLine(downMessage);
                                break;
                            }
                            if (fileds != null)
                            {
                                bool flag;
                                bool downloadResult;
                                bool isOpened;
                                int fileId;
                                string localCatalogDir;
                                foreach (System.Data.DataRow fileRow in fileds.Tables[0].Rows)
                                {
                                    flag = false;

                                    filename = fileRow["FileName"].ToString();
                                    fileId = System.Convert.ToInt32(fileRow["FileGuid"]);
                                    localVersion = System.Convert.ToInt32(fileRow["LocalVersion"]);
                                    serverVersion = System.Convert.ToInt32(fileRow["ServerVersion"]);
                                    localCatalogDir = fileRow["LocalCatalogDir"].ToString();
                                    localLastDir = fileRow["SaveFileFolder"].ToString();

                                    localLast = Path.Combine(fullpath, filename);
                                    // Each file name is checked the same way against its catalog
                                    // folder.
                                    if (!IsUnderDirectory(fullpath, localLast))
                                    {
                                        errMsg.AppendLine(string.Format("文件“{0}”名称无效。", filename));
                                        continue;
                                    }
                                    // The backup copy sits beside the file with ".abk" appended,
                                    // e.g. "W1.dwg.abk".
                                    backupFile = localLast + ".abk";

                                    //1.本地存在同名文件的判断
                                    if (System.IO.File.Exists(localLast))
                                    {
                                        // An existing file is kept only when serverVersion is 1
                                        // and LocalCatalogDir equals the current user ID; any
                                        // other existing file is overwritten by download.
                                        if (serverVersion == 1 && username == localCatalogDir)
                                        {
                                            isUpdate = ProjectMenu.CheckCanSubmitFile(catalogguid);

                                            // The column is added on first use and holds the local
                                            // file path for the later submission.
                                            if (!fileRow.Table.Columns.Contains("BakLocalFile_Guid"))
                                            {
                                                fileRow.Table.Columns.Add("BakLocalFile_Guid");
                                            }

                                            fileRow["BakLocalFile_Guid"] = localLast;

                                            // Only files the catalog allows submitting join
                                            // localEditedFiles; in import mode these are
                                            // batch-submitted after the pass.
                                            if (isUpdate)
                                            {                                                
                                                localEditedFiles.Add (fileRow);
                                            }

                                            //检测本地文件版本号是否发生改变
                                            isLatest = BIMHelper.CheckIsLatestVersion(fileId, localLastDir, localLast);
                                            // flag stays false whether or not the file is latest,
                                            // so a kept file is never downloaded; only a latest
                                            // file is copied to the .abk backup.
                                            if (!isLatest)
                                            {
                                                flag = false;
                                            }
                                            else
                                            {
                                                FileService.CopyToAbk(localLast, backupFile);
                                            }
                                        }
                                        else
                                        {
                                            flag = true;
                                        }
                                    }
                                    else
                                    {
                                        flag = true;
                                    }

                                    if (flag)
                                    {
                                        string lastFile = Path.GetFileName(localLast);
                                        // A file open in the CAD application is reported and left
                                        // untouched rather than overwritten.
                                        isOpened = BIMHelper.IsOpenInCadApp(localLast);
                                        if (isOpened)
                                        {                                          
                                            errMsg.AppendLine(string.Format("{0}在cad中已打开，不能下载覆盖本地文件。", lastFile)); 
                                        }
                                        else
                                        {
                                            using (Progress proFile = new Progress(file.DownloadStep, "创建文件“" + lastFile + "”到临时目录磁盘..."))
                                            {
                                                downloadResult = file.DownloadCADProjectFile(proFile, fileId, localVersion, localLast, 2, ref downMessage);
                                            }
                                            // A failed download adds its reason, and the loop
                                            // continues with the next file.
                                            if (!downloadResult)
                                            {
                                                errMsg.AppendLine(string.Format("{0}下载失败，{1}", filename, downMessage));
                                            }
                                        }
                                    }                                   
                                }                                
                            }                           
                        }
                    }
                }                
                //递归调用
                DoInit(file, autoDown, WorkDesignSetImport, db, ds, fullpath, fileguid, prjRootName, ref localEditedFiles, ref errMsg, ref result);
            }
        }
    }
}
