/*
 * Opens, closes, downloads and tracks project files for a CAD session, driven by the path and
 * optional server file ID given to the constructor. Open asks the session whether the document is
 * already open. DoOpen then makes sure a local copy exists, fetching it from the server by ID when
 * needed, and decides whether to open read-only. It can also refresh an outdated copy and unzip
 * archives before opening. DWG files are opened through BIMSession between the BeforeOpen and
 * AfterOpen events, and other files are handed to the shell. After a successful open with a
 * positive ID, the lower-cased path is mapped to its ID and work task type in static dictionaries,
 * which GetOpendFileID, GetOpendWorkType and AddFileLog read later.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Data;
using System.Diagnostics;
using System.Windows.Forms;
using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.Forms;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;
namespace SYNEVAN.FenraDex
{
    /// <summary>
    /// BIM文件的操作
    /// 时间：2011年2月11日
    /// </summary>
    public partial class BIMOperator
    {
        #region 字段&属性

        /// <summary>
        /// Server ID of the file, or -1 when none is known; DoOpen downloads a missing file only
        /// when this is greater than -1, and Open records the file only when it is positive.
        /// </summary>
        private int m_FileID = -1;

        private string m_FileName;
        private string m_FileFullName;

        /// <summary>
        /// Read by DoOpen only for files outside the check area, and only when FileNode is also
        /// set.
        /// </summary>
        private bool m_CheckFileState = false;
        /// <summary>
        /// Set by DoOpen only on the DWG path: true when the document was already open in the
        /// session.
        /// </summary>
        private bool m_IsActiveFile = false;
        /// <summary>
        /// Stored with the path in dicTaskType after a successful open; the two-argument
        /// constructor passes 0, so -1 survives only until a constructor runs.
        /// </summary>
        private int m_WorkTaskType = -1;

        public int FileID
        {
            get
            {
                return m_FileID;
            }
        }
        public string FileFullName
        {
            get
            {
                return m_FileFullName;
            }
        }

        /// <summary>
        /// 是否对文件进行检入检出校验
        /// </summary>
        public bool CheckFileState
        {
            get
            {
                return m_CheckFileState;
            }
            set
            {
                m_CheckFileState = value;
            }
        }

        public bool IsActiveFile
        {
            get
            {
                return m_IsActiveFile;
            }
        }

        #endregion

        #region 回调函数

        /// <summary>
        /// Raised in DoOpen just before the DWG is opened, whether or not the open then succeeds.
        /// </summary>
        public event EventHandler<CallBackEventArgs> BeforeOpen;

        /// <summary>
        /// Raised only after BIMSession reports a successful DWG open; the static close chain uses
        /// it to close a file once it has been activated.
        /// </summary>
        public event EventHandler<CallBackEventArgs> AfterOpen;

        public event EventHandler<CallBackEventArgs> AfterSave;
        public event EventHandler AfterClose;

        public enum CallbackActionType
        {
            Open,
            Active,
            Save
        }

        /// <summary>
        /// Carries the file ID, path, callback key and owning operator to the open events;
        /// CatalogID stays -1 because only the constructor assigns it.
        /// </summary>
        public class CallBackEventArgs : EventArgs
        {
            private int m_CatalogID;
            private int m_FileID;
            private string m_FileFullName;
            private string m_backKey;
            private BIMOperator m_operator;

            /// <summary>
            /// 用来标识是否为回调，正常建立都填0，为回调时填Callback枚举
            /// </summary>
            private CallbackActionType m_actionType;

            public CallBackEventArgs(int fileID, string fileFullName, string callBackKey, BIMOperator cadOperator)
            {
                m_CatalogID = -1;
                m_FileID = (-1);
                m_FileID = fileID;
                m_FileFullName = fileFullName;
                m_backKey = callBackKey;
                m_operator = cadOperator;
            }
            public string FileFullName
            {
                get
                {
                    return m_FileFullName;
                }
            }

            public int CatalogID
            {
                get
                {
                    return m_CatalogID;
                }
            }

            public int FileID
            {
                get
                {
                    return m_FileID;
                }
            }

            public string CallBackKey
            {
                get
                {
                    return m_backKey;
                }
            }

            public BIMOperator Operator
            {
                get
                {
                    return m_operator;
                }
            }

            /// <summary>
            /// DoOpen sets this to Active when the document was already open and to Open otherwise.
            /// </summary>
            public CallbackActionType ActionType
            {
                get
                {
                    return m_actionType;
                }
                set
                {
                    m_actionType = value;
                }
            }
        }

        #endregion



        #region 初始化

        /// <summary>
        /// With no ID, DoOpen throws FileNotFoundException if the file is missing locally, and Open
        /// does not record the file as opened.
        /// </summary>
        public BIMOperator(string fileFullName)
            : this(-1, fileFullName)
        {
        }
        public BIMOperator(int fileID, string fileFullName)
            : this(fileID, fileFullName, 0)
        {
        }
        public BIMOperator(int fileID, string fileFullName, int workTaskType)
        {
            m_FileID = fileID;
            m_FileFullName = fileFullName;
            m_WorkTaskType = workTaskType;
        }

        #endregion

        #region 关闭

        /// <summary>
        /// Stores the caller's list in the shared static field and empties it one entry at a time,
        /// so the caller's own list object is changed.
        /// </summary>
        public static void Close(List<string> autoOpenfiles)
        {
            m_AutoOpenfiles = autoOpenfiles;
            _Close();
        }
        /// <summary>
        /// Handles the head of the list: a file still open in CAD is opened again so that
        /// c_AfterClose can close it and continue the chain, and any other file is dropped before
        /// recursing. For ["a.dwg","b.dwg"] with only b open, a is removed, b is opened, its
        /// handler closes it and removes it, and the next call sees an empty list and stops. If
        /// that open fails, AfterOpen never fires and the remaining entries stay in the list.
        /// </summary>
        private static void _Close()
        {
            if (m_AutoOpenfiles.Count > 0)
            {
                string strFile = m_AutoOpenfiles[0];
                if (BIMHelper.IsOpenInCadApp(strFile))
                {
                    BIMOperator c = new BIMOperator(strFile);
                    c.AfterOpen += new EventHandler<BIMOperator.CallBackEventArgs>(c_AfterClose);
                    c.Open();
                }
                else
                {
                    m_AutoOpenfiles.RemoveAt(0);
                    _Close();
                }
            }
        }
        /// <summary>
        /// 关闭文件
        /// </summary>
        public void Close()
        {
            // Does nothing for an empty path or for a file that is not open, and AfterClose is
            // raised only after the session has closed the file.
            if (!string.IsNullOrEmpty(m_FileFullName))
            {
                if (BIMHelper.IsOpenInCadApp(m_FileFullName))
                {
                    BIMSession se = BIMSession.Create();
                    se.Close(m_FileFullName);
                    if (AfterClose != null)
                    {
                        AfterClose(this, EventArgs.Empty);
                    }
                }
            }
        }
        /// <summary>
        /// Continues the static close chain. It removes the entry by value rather than by position.
        /// If an exception occurs, it is logged and shown, and no later entries are processed.
        /// </summary>
        static void c_AfterClose(object sender, BIMOperator.CallBackEventArgs e)
        {
            try
            {
                BIMSession session = BIMSession.Create();
                session.Close(e.FileFullName);
                m_AutoOpenfiles.Remove(e.FileFullName);
                _Close();
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage("无法关闭" + ex.Message);
            }

        }

        #endregion

        #region 打开

        /// <summary>
        /// 使用当前指定的路径和ID打开文件
        /// </summary>
        public void Open()
        {
            // Uses an empty callback key, which reaches the event args unchanged.
            this.Open(string.Empty);
        }

        /// <summary>
        /// 打开文件,如果所在路径不存在，则首先从服务器上下载再打开,客户端控制只能是一个实例
        /// </summary>
        /// <param name="callBackKey">回调参数</param>
        public void Open(string callBackKey)
        {
            // An empty path returns quietly, with no download and no events.
            if (string.IsNullOrEmpty(m_FileFullName)) return ;
            BIMSession session = BIMSession.Create();
            // Whether the document is already open is passed on as isActiveCADProcess, which
            // decides if DoOpen skips its pre-open checks.
            bool bIsOpen = session.IsDocumentOpen(m_FileFullName);
            bool isOpenSucess = DoOpen(callBackKey, bIsOpen);
            if (isOpenSucess)
            {
                // Only positive IDs are recorded, so files opened with ID 0 or -1 fall back to a
                // server lookup in GetOpendFileID.
                if (m_FileID > 0)
                {
                    AddOpendFile(m_FileFullName, m_FileID, m_WorkTaskType);
                }
            }
            return ;
        }

        /// <summary>
        /// 单个AutoCAD文件进程时，将打开所有的辅助文件
        /// </summary>
        private static List<string> m_AutoOpenfiles = null;
        /// <summary>
        /// Receives a new GUID string each time DoOpen opens a DWG.
        /// </summary>
        private string m_WorkdirID;
        private bool m_firstOpen;
        public bool FirstOpen
        {
            get { return m_firstOpen; }
            set { m_firstOpen = value; }
        }

        /// <summary>
        /// 是否检测文件体积
        /// </summary>
        private bool m_CheckDownload = false;

        /// <summary>
        /// 是否检测文件体积
        /// </summary>
        public bool CheckDownload
        {
            get
            {
                return m_CheckDownload;
            }
            set
            {
                m_CheckDownload = value;
            }
        }

        /// <summary>
        /// 是否检测字样平台
        /// </summary>
        private bool m_CheckTextStyle = false;

        /// <summary>
        /// 是否检测字样平台
        /// </summary>
        public bool CheckTextStyle
        {
            get
            {
                return m_CheckTextStyle;
            }
            set
            {
                m_CheckTextStyle = value;
            }
        }

        /// <summary>
        /// 关联的文件行数据
        /// </summary>
        private DataRow m_FileRow;

        /// <summary>
        /// The getter reloads the row from DataUtility on every read when FileID is positive, which
        /// replaces the cached field; otherwise it returns null even if a row was assigned. The
        /// setter takes FileID from the row's ID column, and a null row leaves the ID unchanged.
        /// DoOpen reads the field directly, so it sees whichever row was last assigned or loaded.
        /// </summary>
        public DataRow FileRow
        {
            get
            {
                if (FileID > 0)
                {
                    m_FileRow = DataUtility.GetFileRow(m_FileID);
                    return m_FileRow;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                m_FileRow = value;
                if (value != null)
                {
                    m_FileID = Convert.ToInt32(m_FileRow[DataUtility.FW_ColumnName_ID]);
                }
            }
        }

        /// <summary>
        /// DoOpen reads its StateImageKey to decide whether the file opens read-only.
        /// </summary>
        private TreeNode m_Node;

        public TreeNode FileNode
        {
            get { return m_Node; }
            set { m_Node = value; }
        }

        /// <summary>
        /// 请求下载最新文件
        /// </summary>
        /// <param name="fileid"></param>
        /// <param name="fileFullName"></param>
        public static bool DownloadFile(int fileid, string fileFullName)
        {
            int vno = -1;
            return DownloadFile(fileid, fileFullName, out vno);
        }

        /// <summary>
        /// Returns true at once when the local copy is already the latest version. Otherwise it
        /// closes the file in CAD and downloads it under a progress display. For files in the
        /// project directory, it then refreshes the tree node and stores the local version. A
        /// failed download shows the file name and the server's reason, then returns false.
        /// </summary>
        public static bool DownloadFile(int fileid, string fileFullName, out int versionNo)
        {
            versionNo = -1;
            bool bIsDownloadSucess = false;
            string msg = null;
            //1 判断文件是否为最新版本
            bool isLatest = BIMHelper.CheckIsLatestVersion(fileid, fileFullName, ref versionNo, false);
            if (isLatest)
            {
                return true;
            }
            else
            {
                BIMFile bimFile = new BIMFile(CadApp.BusTrl_LocalPath);
                BIMDesignPanel panel = BIMDesignPanel.Instance;
                // Work-area files are left open in CAD; other files are closed before the download
                // overwrites them.
                if (panel != null && !panel.IsWorkAreaFile(fileFullName))
                {
                    CadUtility.Close(fileFullName);
                }
                // The project-directory test is a case-insensitive prefix match, and it is false
                // whenever there is no design panel.
                bool isPrjFile = panel != null && fileFullName.StartsWith(panel.PrjNameDirectory,
                    StringComparison.OrdinalIgnoreCase);
                using (Progress progress = new Progress(bimFile.DownloadStep, string.Format("正在更新{0}...请稍后", Path.GetFileName(fileFullName))))
                {
                    //2 下载最新文件，并覆盖本地旧文件
                    if (versionNo < 0)
                    {
                        // The latest version number is asked for only when the check above left
                        // versionNo negative.
                        versionNo = DataUtility.GetLatestVersionNo(fileid, false);
                    }
                    bIsDownloadSucess = bimFile.DownloadCADProjectFile(progress, fileid,
                        versionNo, fileFullName, 2,
                        ref msg);
                    if (bIsDownloadSucess && isPrjFile)
                    {
                        //2-1 如果是本项目目录，则刷新文件树视图表示为最新文件--实际上只有工作区存在版本的问题。
                        if (panel != null)
                        {
                            panel.ReflashFileNode(fileFullName);
                        }
                        //更新最新文件的版本
                        BIMHelper.SetFileLocalVersion(fileid, versionNo);
                    }
                }
                // The message appears after the progress display has been disposed.
                if (!bIsDownloadSucess)
                {

                    BIMHelper.ShowMessage(string.Format("{0}下载失败！" + "失败原因：{1}",
                        Path.GetFileName(fileFullName), msg));
                }
                return bIsDownloadSucess;
            }
        }

        /// <summary>
        /// 打开当前指定的路径和ID的文件。
        /// </summary>
        /// <param name="callBackKey"></param>
        /// <param name="isActiveCADProcess"></param>
        private bool DoOpen(string callBackKey, bool isActiveCADProcess)
        {
            bool bOpenSucess = false;
            bool isOpenReadOnly = false;
            bool isDownloadInOpen = false;

            //1。1 校验是否文件存在，否则首先从服务器下载
            if (!System.IO.File.Exists(m_FileFullName))
            {
                // Any ID of 0 or more triggers a download, and a failed download returns before
                // any event is raised.
                if (m_FileID > -1)
                {
                    bool bSuccess = BIMOperator.DownloadFile(this.m_FileID, m_FileFullName);
                    if (bSuccess)
                    {
                        // Marks the copy as fresh so that step 1.3 does not check its version a
                        // second time.
                        isDownloadInOpen = true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    throw new FileNotFoundException(string.Format("指定的文件不存在!\r\n{0}", m_FileFullName));
                }
            }

            //1。2 判断是否为只读文件
            isOpenReadOnly = false;

            BIMDesignPanel panel = BIMDesignPanel.Instance;
            if (panel != null)
            {
                // Check-area files follow the configured read-only setting. Otherwise, with
                // CheckFileState on and a node set, the file is read-only unless its node shows it
                // checked out by the current user. A work-area file is made editable again when
                // the current user is the checker.
                if (panel.IsCheckAreaFile(m_FileFullName))
                {
                    isOpenReadOnly = BIMConfig.IsOpenCheckFileReadonly;
                }
                else if (CheckFileState && FileNode != null)
                {
                    isOpenReadOnly = FileNode.StateImageKey != DataUtility.FW_StateImageKey_CheckOutByMe;
                    //如果检入所属者为自己则置为可编辑状态
                    if (isOpenReadOnly && panel.IsWorkAreaFile(m_FileFullName) && DataUtility.CurrentUserIsChecker())
                    {
                        isOpenReadOnly = false;
                    }
                }
            }
            //1。3 若本地文件不是最新版本，则下载
            if (m_FileRow != null)
            {
                // The version check runs only in local-disk mode with CheckDownload on, and only
                // when the FileRow field already holds a row.
                if (BIMHelper.IsLocalDiskMode && CheckDownload)
                {
                    bool bNeddChkFileVersion = CheckDownload;
                    int id = Convert.ToInt32(m_FileRow[DataUtility.FW_ColumnName_MAINFILEID]);
                    // Compares the server version of the row's main file ID against the companion
                    // path with ".gpa" appended; if that is current, no download is made.
                    if (id > 0 && BIMHelper.CheckIsLatestVersion(id, m_FileFullName + ".gpa", false))
                    {
                        bNeddChkFileVersion = false;
                    }

                    // The download helper uses the row's own ID column, while this test uses the
                    // main file ID.
                    if (id > 0 && bNeddChkFileVersion && !isDownloadInOpen)
                    {
                        bool isDown = BIMOperator.CheckAndDownloadFile(m_FileFullName, m_FileRow);
                        if (!isDown)
                        {
                            return false;
                        }
                    }
                }
            }

            //1。4 判断文件类型,如果是压缩包则解压缩，如果是DWG/DGN文件调用COM接口打开，否则用本地程序打开
            string fileSpec = Path.GetExtension(m_FileFullName);
            // UnZip replaces m_FileFullName through ref, so the DWG test, the events and the
            // recorded path all use the extracted file.
            if (fileSpec.Equals(CadApp.s_Ext_Zip, StringComparison.OrdinalIgnoreCase))
            {
                BIMHelper.UnZip(m_FileFullName, ref m_FileFullName);
                fileSpec = Path.GetExtension(m_FileFullName);
            }

            if (BIMHelper.IsDWGFile(m_FileFullName))
            {
                // The in-use, readability and text-style checks run only for documents that are
                // not yet open in the session.
                if (!isActiveCADProcess)
                {
                    bool bIsOKToOpen = true;
                    //首先判断是否被占用
                    if (FileService.IsFileInUse(m_FileFullName))
                    {
                        // Answering No aborts the open. Answering Yes opens the file anyway and
                        // skips the readability and text-style checks below.
                        DialogResult result = BIMHelper.ShowQuestion("文件已经被" + FileService.GetOpenUser(m_FileFullName) + "打开,是否还要打开", MessageBoxButtons.YesNo);
                        if (result == DialogResult.No) return false;
                        bIsOKToOpen = false;
                    }

                    if (bIsOKToOpen && !DwgHelper.CheckReadDwgFile(m_FileFullName, true))
                    {
                        return false;
                    }

                    if (bIsOKToOpen && CheckTextStyle)
                    {
                        bool isContains2DRes = false;
                        bool isContains3DRes = false;
                        // Any text-style files that are found are shown in a non-modal form that
                        // holds this operator, and this call returns false without opening the
                        // file.
                        List<string> resFiles = DwgHelper.CheckTextStyleFiles(m_FileFullName, out isContains2DRes, out isContains3DRes);
                        if (resFiles.Count > 0)
                        {
                            FrmTextStyleMsg frm = new FrmTextStyleMsg(this, resFiles);
                            frm.Show();
                            return false;
                        }
                    }
                }
                BIMSession session = BIMSession.Create();
                string id = Guid.NewGuid().ToString();
                m_WorkdirID = id;
                this.m_IsActiveFile = isActiveCADProcess;

                // The same args instance goes to BeforeOpen and AfterOpen, so a change made by one
                // handler is visible to the next.
                CallBackEventArgs e = new CallBackEventArgs(m_FileID,
                    m_FileFullName,
                    callBackKey,
                    this);
                e.ActionType = isActiveCADProcess ? CallbackActionType.Active : CallbackActionType.Open;
                if (BeforeOpen != null)
                {
                    BeforeOpen(this, e);
                }
                bOpenSucess = session.OpenDocument(m_FileFullName, isOpenReadOnly);

                if (bOpenSucess)
                {
                    if (AfterOpen != null)
                    {
                        //3 调用回调函数
                        AfterOpen(this, e);
                    }
                }
            }
            else
            {
                // Non-DWG files are started by the shell and treated as opened; an exception from
                // Process.Start propagates to the caller of Open.
                Process.Start(m_FileFullName);
                bOpenSucess = true;
            }

            return bOpenSucess;
        }
        /// <summary>
        /// Asks the CAD application on every read; nothing is cached.
        /// </summary>
        public bool Opening
        {
            get
            {
                return BIMHelper.IsOpenInCadApp(m_FileFullName);
            }
        }
        #endregion

        /// <summary>
        /// Guards both dictionaries, so each path's ID and task type are written and read together.
        /// </summary>
        private static object s_LockOpenFileID = new object();
        /// <summary>
        /// Keys are lower-cased paths, so lookups ignore case; opening the same path again
        /// overwrites its ID and task type.
        /// </summary>
        private static Dictionary<string, int> dicFiles = new Dictionary<string, int>();
        private static Dictionary<string, int> dicTaskType = new Dictionary<string, int>();

        private static void AddOpendFile(string filepath, int fileId, int workd)
        {
            if (string.IsNullOrEmpty(filepath)) return;
            lock (s_LockOpenFileID)
            {
                string path = filepath.ToLower();
                dicFiles[path] = fileId;
                dicTaskType[path] = workd;
            }
        }
        /// <summary>
        /// filepath must not be null. When no positive ID is stored, there is a design panel and
        /// the path contains the local root (a case-sensitive match), the ID is looked up on the
        /// server from the FTP path and the current project. That result is not cached, and the
        /// lookup runs while the lock is held.
        /// </summary>
        public static int GetOpendFileID(string filepath)
        {
            lock (s_LockOpenFileID)
            {
                string path = filepath.ToLower();
                int ret = dicFiles.ContainsKey(path) ? dicFiles[path] : -1;
                if (ret < 1 && BIMDesignPanel.Instance != null && filepath.Contains(CadApp.BusTrl_LocalPath))
                {
                    string sFtpPath = BIMHelper.GetFtpPath(filepath);
                    ret = DataUtility.GetFileID(sFtpPath, WebService.s_Proj_id);
                }
                return ret;
            }
        }
        /// <summary>
        /// Has no server fallback: an untracked path returns -1.
        /// </summary>
        public static int GetOpendWorkType(string filepath)
        {
            lock (s_LockOpenFileID)
            {
                string path = filepath.ToLower();
                int ret = dicTaskType.ContainsKey(path) ? dicTaskType[path] : -1;
                return ret;
            }
        }
        /// <summary>
        /// Runs on a worker item, so the caller is not blocked. Tracked files are logged with their
        /// ID and task type. Untracked files whose name contains "CircumSupervision" are logged
        /// with ID -1 and type 3. Any exception is only logged.
        /// </summary>
        public static void AddFileLog(string filename)
        {
            CadApp.QueueUserWorkItem((state) =>
            {
                    try
                    {
                        int fileId = BIMOperator.GetOpendFileID(filename);
                        if (fileId > 0)
                        {
                            DataUtility.AddFileLog(fileId, BIMOperator.GetOpendWorkType(filename), filename);
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(filename) && filename.Contains("CircumSupervision"))
                                DataUtility.AddFileLog(-1, 3, filename);
                        }
                    }
                    catch(Exception ex)
                    {
                        Log.Write(ex);
                    }
               
            });
        }

        /// <summary>
        /// Failures are logged and shown as a generic message rather than thrown.
        /// </summary>
        public static void OpenFile(string fileName)
        {
            try
            {
                System.Diagnostics.Process.Start(fileName);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage("无法打开文件");
            }
        }

        #region 下载指定文件

        /// <summary>
        /// 对比本地如果文件，如果本地没有则【下载服务器文件】；
        /// 如果本地存在版本号小于最新版本号 则【下载服务器文件】
        /// </summary>
        /// <param name="fileFullName"></param>
        /// <param name="fileRow"></param>
        public static bool CheckAndDownloadFile(string fileFullName, DataRow fileRow)
        {
            if (fileRow == null) return false;
            if (string.IsNullOrEmpty(fileFullName)) return false;

            int fileid = Convert.ToInt32(fileRow[DataUtility.FW_ColumnName_ID]);
            if (fileid > 0)
            {
                BIMDesignPanel panel = BIMDesignPanel.Instance;
                bool isWorkArea = panel != null && panel.IsWorkAreaFile(fileFullName);
                bool isCheckOut = fileRow[DataUtility.ColumnName_FileState].ToString() == BIMStateManager.S_CheckOuted;
                // The file counts as checked out by the current user only when its checker column
                // equals the logged-in user ID.
                bool isCheckor = isCheckOut && fileRow[DataUtility.ColumnName_FileChecker].ToString() == WebService.s_UserID;

                if (!isWorkArea || (isCheckOut && !isCheckor) || !File.Exists(fileFullName))
                {
                    int vno = -1;
                    bool isOKDownload = BIMOperator.DownloadFile(fileid, fileFullName, out vno);
                    if (isOKDownload)
                    {
                        fileRow[DataUtility.ColumnName_FileLocalVersion] = vno;
                    }
                    return isOKDownload;
                }
                else return true;
            }

            return false;
        }


        #endregion

        #region shell 打开

        /// <summary>
        /// Reads the default value of the "*" class key to find the type name. It points that
        /// type's shell\open\command at the CAD executable with "%1", then starts the file. Any
        /// exception opens the containing folder instead, logs the error and returns false.
        /// </summary>
        public static bool ShellOpen(String dwgFilePath)
        {
            try
            {
                string dktypecmd = @"*";
                // 此应用程序在注册表中的路径
                string cmdPath = CadApp.s_EXEPath + " \"%1\"";
                // 程序路径

                Microsoft.Win32.RegistryKey root = Microsoft.Win32.Registry.ClassesRoot;
                Microsoft.Win32.RegistryKey keyNod = root.OpenSubKey(dktypecmd, true);
                if (keyNod == null)
                {
                    keyNod = root.CreateSubKey(dktypecmd);
                }
                string lastkeyname = keyNod.GetValue(null) as string;
                //修改DWG文件拥有者**************************************************
                string dwgtypecmd = lastkeyname + @"\shell\open\command";
                Microsoft.Win32.RegistryKey key2 = root.OpenSubKey(dwgtypecmd, true);
                if (key2 == null)
                {
                    key2 = root.CreateSubKey(dwgtypecmd);
                }
                object o = key2.GetValue(null);
                string str = o as string;

                // The registry is written only when the stored command differs from the wanted
                // one.
                if (str != cmdPath)
                    key2.SetValue(null, cmdPath);
                //******************************************************

                // 打开文件
                Process.Start(dwgFilePath);
                return true;
            }
            catch (Exception e)
            {
                // If opening the folder also throws, that exception leaves this method before the
                // original error is logged.
                Process.Start(Path.GetDirectoryName(dwgFilePath));
                Log.Write(e);
                return false;
            }
        }

        #endregion
    }

}
