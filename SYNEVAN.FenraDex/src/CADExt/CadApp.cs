/*
 * Hooks a plugin into the CAD host and drives its menu, docked panel, document events and workflow
 * uploads. Initialize takes the COM application object, subscribes to document, system-variable
 * and quit events, and starts a 10-second monitor timer; OnInitialized builds the menu and starts
 * a 10-second timer that rebuilds it if it disappears. DoLogin builds a menu table from server
 * modules, loads it into m_MenuRows, m_MenuItems, a popup menu and a toolbar, and shows a docked
 * palette; DoLogout and Terminate tear these down. Most handlers do nothing until CheckIsLogined
 * sees a token. Deferred work goes through SetTimeout, which runs callbacks on the panel's UI
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Autodesk.AutoCAD.Runtime;

using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;

using System.Windows.Forms;
using SD = System.Drawing;
using System.IO;
using System.Data;
using System.Reflection;
using System.Threading;
using SYNEVAN.FenraDex.Forms;
using SYNEVAN.FenraDex.CADExt.Forms;

using SYNEVAN.FenraDex.CADExt;

using System.Diagnostics;

using AcadApp = Autodesk.AutoCAD.Interop.AcadApplication;
using Exception = System.Exception;
using DataTable = System.Data.DataTable;
using System.Configuration;
using System.Web;

namespace SYNEVAN.FenraDex.CADExt
{
    /// <summary>
    /// CAD应用程序扩展接口实现类
    /// </summary>
    public partial class CadApp : IExtensionApplication
    {
        #region CadApp

        private short m_State = 0;
        /// <summary>
        /// Set once by Terminate so that later calls return at once; IsValid also reads it.
        /// </summary>
        private bool m_IsTerminated = false;

        /// <summary>
        /// The last table passed to LoadMenuTable. CheckMainMenu and the system-variable handler
        /// rebuild the menu from it, so they need no new server query.
        /// </summary>
        internal static DataTable s_MenuTable = null;
        /// <summary>
        /// Set by DoLogin only when the table built at login has at least one row.
        /// </summary>
        internal static DataTable s_TopMenus = null;
        /// <summary>
        /// Recomputed from a config value at each login. It decides whether the palette and toolbar
        /// are created, and it is passed on to CreateMenuTable.
        /// </summary>
        internal static bool s_ShowBimPanel = true;

        /// <summary>
        /// DLL配置文件
        /// </summary>
        private static System.Configuration.Configuration m_DllConfig = null;
        /// <summary>
        /// Filled by the static constructor. GetDLLConfigValue and LoadExtCommands depend on it
        /// being set.
        /// </summary>
        internal static string s_DllPath = null;
        /// <summary>
        /// CAD程序路径
        /// </summary>
        internal static string s_EXEPath = null;
        /// <summary>
        /// CAD程序名
        /// </summary>
        internal static string s_EXEName = StringTable.Get(384742);

        /// <summary>
        /// Only ever incremented, under m_ThreadLock, so each thread started by QueueUserWorkItem
        /// gets a distinct number at the end of its name.
        /// </summary>
        private static int m_ThreadCount = 0;
        private static object m_ThreadLock = new object();

        internal static string s_BIMCadMenuName = StringTable.Get(384762);

        /// <summary>
        /// 当前正在打开的模块
        /// </summary>
        internal static DataRow s_CurrentNavRow = null;

        /// <summary>
        /// 当前登录的CAD对象
        /// </summary>
        internal static AcadApp s_CadApp = null;

        /// <summary>
        /// Set in Initialize from the host's Path. ClearTempDirectory combines it, so Initialize
        /// must set it before that call.
        /// </summary>
        private static string m_CadPath = null;
        /// <summary>
        /// 进程激活的时间
        /// </summary>
        internal static DateTime s_ActiveTime = DateTime.Now;
        internal static CadApp s_Instance = null;

        /// <summary>
        /// Both timers are Windows Forms timers with a 10000 ms interval, so their Tick handlers
        /// run on the thread that started them, in Initialize and OnInitialized.
        /// </summary>
        private System.Windows.Forms.Timer m_MonitorTimer = null;
        private System.Windows.Forms.Timer m_MenuTimer = null;

        private static string m_LoginCaption = StringTable.Get(384774);
        private static object m_MenuCheckLock = new object();

        /// <summary>
        /// Serializes the work-area checks in Document_Created and Document_BeginClose, so an open
        /// and a close of project files do not interleave.
        /// </summary>
        internal static object s_WorkAreaOpenLock = new object();
        /// <summary>
        /// Paths for which Document_BeginClose skips its checks. They are compared with the
        /// lower-cased document name, so an entry matches only if it is stored in lower case.
        /// </summary>
        internal static List<string> s_NotCheckClose = new List<string>();

        internal static object s_MainMenuLock = new object();

        /// <summary>
        /// Guards m_Watchers and m_ChangedFiles. Watcher events arrive on pool threads while the
        /// command handlers run on the CAD thread.
        /// </summary>
        internal static object s_WatcherLock = new object();
        private List<string> m_ChangedFiles = new List<string>();
        private List<FileSystemWatcher> m_Watchers = new List<FileSystemWatcher>();

        private static string m_CadCaption = null;
        private static object m_CaptionLock = new object();

        /// <summary>
        /// Filled by a copy command and read by a later paste. It is not cleared after a paste, so
        /// a second paste adds the same points again.
        /// </summary>
        private List<BlockReference> m_CopiedECheckPoints = null;
        /// <summary>
        /// True after ShowBimPanel finishes all its steps. CloseBimPanel resets it only when a
        /// palette set existed.
        /// </summary>
        static bool m_BimPanelInited = false;


        static BIMProjectPanel m_BimPanel = null;
        static PaletteSet m_PaletteSet = null;

        private const string c_SplitFlag = "split_";
        /// <summary>
        /// Maps a key to a popup item. Each separator is stored under a fixed prefix plus a new
        /// Guid, so every separator gets its own key and can be deleted by ClearMenus or DoLogout.
        /// </summary>
        private static Dictionary<string, AcadPopupMenuItem> m_MenuItems = new Dictionary<string, AcadPopupMenuItem>();
        private static Dictionary<string, AcadToolbarItem> m_ToolbarItems = new Dictionary<string, AcadToolbarItem>();
        /// <summary>
        /// Null means this instance has not added its popup yet. AddMenuToBar creates the popup
        /// only while this is null, and RemoveBimMenu sets it back to null.
        /// </summary>
        private static AcadPopupMenu m_BimMenu = null;
        private static AcadToolbar m_BimToolbar = null;
        /// <summary>
        /// Maps a menu key to its menu-table row. ExecuteMenuCommand and the command methods look
        /// keys up here to find the row to run and to set s_CurrentNavRow.
        /// </summary>
        private static Dictionary<string, DataRow> m_MenuRows = new Dictionary<string, DataRow>();
        private const string c_TabId = "MY_TAB_ID";

        /// <summary>
        /// 图块数据表名
        /// </summary>
        internal const string c_BlockTableName = "BlockTable";
        /// <summary>
        /// 压缩包扩展名
        /// </summary>
        internal const string s_Ext_Zip = ".zip";
        /// <summary>
        /// CAD正在退出
        /// </summary>
        internal static bool s_isExitApplication = false;
        /// <summary>
        /// 命令执行中逐个对象回调
        /// </summary>
        internal static DwgHelper.AfterGetEntityRecord EventHandler = null;

        #endregion

        #region this method

        /// <summary>
        /// Runs once, before any member of the class is used. It records the assembly location and
        /// sets up certificate validation for file transfers. A failure is reported in message
        /// boxes, with the stack trace when there is one, and is not rethrown, so the class still
        /// loads, possibly with s_DllPath null.
        /// </summary>
        static CadApp()
        {
            try {
                s_DllPath = Assembly.GetExecutingAssembly().Location;
                FileService.InitServerCertificateValidation();
            } catch (Exception ex) {
                BIMHelper.ShowMessage(string.Format(StringTable.Get(384782), Path.GetFileName(s_DllPath), ex.Message));

                if(!string.IsNullOrEmpty(ex.StackTrace)) {
                    BIMHelper.ShowMessage(string.Format(StringTable.Get(384814),
                        Path.GetFileName(s_DllPath), ex.StackTrace));
                }
            }
        }

        /// <summary>
        /// 当前打开文档的编辑器对象
        /// </summary>
        internal static Autodesk.AutoCAD.EditorInput.Editor Editor
        {
            get
            {
                // Holds the global lock from DwgLocker only while the active document is read.
                // Returns null when there is no document manager or no active document, so callers
                // such as WriteMessage must check for null.
                object myLocker = DwgLocker.GetGlobalLocker();
                Monitor.Enter(myLocker);
                try {
                    if (Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager == null) {
                        return null;
                    }
                    if (Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument == null) {
                        return null;
                    }

                    return Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.
                         MdiActiveDocument.Editor;
                } finally {
                    Monitor.Exit(myLocker);
                }
            }
        }
        /// <summary>
        /// CAD工作目录
        /// </summary>
        internal static string CadPath
        {
            get { return m_CadPath; }
        }
        internal static CadApp Instance
        {
            get { return s_Instance; }
        }

        /// <summary>
        /// CAD主窗口的标题名
        /// </summary>
        internal static string CadCaption
        {
            get { return m_CadCaption; }
        }

        /// <summary>
        /// 本地工作目录
        /// </summary>
        internal static string BusTrl_LocalPath
        {
            get { return BIMConfig.GetFenraDexInitPath(); }
        }

        /// <summary>
        /// CAD主窗口
        /// </summary>
        internal static IWin32Window AcadMainWindow
        {
            get { return Control.FromHandle(CadUtility.GetMainWindowHandle()); }
        }

        /// <summary>
        /// 插件已加载且未卸载
        /// </summary>
        internal bool IsValid
        {
            // True only between a successful Initialize, which sets s_CadApp, and the first
            // Terminate.
            get { return s_CadApp != null && !m_IsTerminated; }
        }

        /// <summary>
        /// 当前文档的属性值
        /// </summary>
        internal static string GetProperty(string name)
        {
            // Only the name FilePath is recognised, and it returns the active document's full
            // path. Any other name, or having no host object or active document, returns null.
            AcadDocument doc = s_CadApp != null ? s_CadApp.ActiveDocument : null;
            if(doc != null && name == "FilePath") {
                return doc.FullName;
            }
            return null;
        }

        private static void ClearTempDirectory()
        {
            try {
                // Deletes the plugin's temporary folder under the host directory recursively. Any
                // failure, such as a locked file or a null m_CadPath, is swallowed so that
                // start-up goes on.
                string path = Path.Combine(m_CadPath, BIMHelper.FenraDexame + StringTable.Get(384840));
                if (Directory.Exists(path)) {
                    Directory.Delete(path, true);
                }
            } catch (Exception) {

            }
        }

        private void OnQuit(object sender, EventArgs e)
        {
            // The flag is set before Terminate, so code that runs during teardown can tell that
            // the host is exiting.
            s_isExitApplication = true;
            Terminate();
        }

        /// <summary>
        /// Leaves checkResult untouched when the user is not logged in, the queue is idle, the
        /// dialog returns an unknown code, or an exception is thrown; the caller passes true, so in
        /// those cases quitting goes ahead.
        /// </summary>
        private void CheckUploadQueue(ref bool checkResult)
        {
            try {
                if(!CheckIsLogined(false)) {
                    return;
                }
                //检查上传队列是否结束
                if(FrmUploadQueue.CheckIsRunning()) {
                    FrmQueueMsg dlg = new FrmQueueMsg();
                    dlg.ShowDialog();
                    FrmUploadQueue.s_QuitMsgResult = dlg.MsgResult;
                    // Dialog codes: 0 allows quitting and stops the queue; 1 or 2 allow quitting
                    // and keep the files for the next login; 3 cancels quitting but still stops
                    // the queue. The code is also stored in s_QuitMsgResult.
                    if(dlg.MsgResult == 0) {
                        checkResult = true;
                        FrmUploadQueue.StopQueue(2);
                    } else if(dlg.MsgResult == 1 || dlg.MsgResult == 2) {
                        //立即退出,文件在下次登录时上传
                        checkResult = true;
                    } else if(dlg.MsgResult == 3) {
                        checkResult = false;
                        FrmUploadQueue.StopQueue(2);
                    }
                }
            } catch (Exception ex) {
            	Log.Write(ex);
            }
        }

        private void MenuTimer_Tick(object sender, EventArgs e)
        {
            try {
                // Runs every 10 s whether or not a user is logged in, so a menu removed by the
                // host or by a workspace change comes back within one tick.
                CheckMainMenu();
            } catch(Exception ex) {
                Log.Write(ex);
            }
        }

        private void MonitorTimer_Tick(object sender, EventArgs e)
        {
            if(!CheckIsLogined(false)) {
                return;
            }
            // Shares the lock with the project panel's timers, so a monitor tick never overlaps
            // them. The 10000 ms interval is passed to the service.
            lock(BIMProjectPanel.s_TimerLock) {
                MonitorService.Tick(m_MonitorTimer.Interval);
            }
        }

        /// <summary>
        /// 置顶窗口
        /// </summary>
        /// <param name="maxSize"></param>
        internal static void Active(bool maxSize)
        {
            // Brings this process's main window to the front.
            IntPtr hWnd = Process.GetCurrentProcess().MainWindowHandle;
            ModuleHelper.SwitchToThisWindow(hWnd, true);
            //设置为foreGround窗口
            BIMHelper.SetForegroundWindow(hWnd);
            if(maxSize) {
                // Sends WM_SYSCOMMAND with SC_MAXIMIZE, which maximizes the window.
                BIMHelper.SendMessage(hWnd, 0x112, 0xF030, null);
            }
        }

        /// <summary>
        /// 添加文件操作日志
        /// </summary>
        /// <param name="filePath"></param>
        private void AddFileLog(string filePath)
        {
            try {
                if(!CheckIsLogined(false)) {
                    return;
                }
                BIMOperator.AddFileLog(filePath);
            }catch(Exception ex) {
                Log.Write(ex);
            }
        }

        /// <summary>
        /// 记录操作日志
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Document_Destroyed(object sender, DocumentDestroyedEventArgs e)
        {
            try {
                if(!CheckIsLogined(false)) {
                    return;
                }
                // Uses the full path of the drawing that was closed. Logging happens only while
                // logged in.
                AddFileLog(e.FileName);

            } catch(Exception ex) {
                Log.Write(ex);
            }
        }
        private void Document_Created(object sender, DocumentCollectionEventArgs e)
        {
            try {
                // Unnamed documents are ignored. Otherwise the path is marked open here, and
                // Document_BeginClose clears the mark in its finally block.
                if(string.IsNullOrEmpty(e.Document.Name)) {
                    return;
                }
                CadUtility.SetDocumentOpen2(e.Document.Name);
                e.Document.BeginDocumentClose += Document_BeginClose;
                // The command handlers are attached after a 3000 ms delay, so commands run in the
                // first three seconds after the document is created are not seen by
                // Document_CommandWillStart or Document_CommandEnded.
                SetTimeout(3000, () => {
                    e.Document.CommandWillStart += Document_CommandWillStart;
                    e.Document.CommandEnded += Document_CommandEnded;
                });

                lock(s_WorkAreaOpenLock) {
                    if(!CheckIsLogined(false)) {
                        return;
                    }

                    string filepath = e.Document.Name;
                    BIMDesignPanel bdp = BIMDesignPanel.Instance;
                    if(bdp != null) {
                        string directory = bdp.PrjNameDirectory;
                        bool isWfFileTask = bdp.IsWfTaskFile(filepath);
                        // Only drawings under the panel's project directory that are not workflow
                        // task files get the delayed check. The prefix test ignores case: a
                        // directory "D:\Prj" matches the file "d:\prj\a.dwg".
                        if(!isWfFileTask &&
                            !string.IsNullOrEmpty(directory) &&
                            filepath.ToLower().StartsWith(directory.ToLower())) {
                            if(!string.IsNullOrEmpty(filepath)) {
                                // After 2000 ms, a check-area file has all its layers locked, and
                                // then its external references are checked.
                                SetTimeout(2000, () => {
                                    if(bdp.IsCheckAreaFile(filepath)) {
                                        DwgHelper.SetAllLayersLocked(filepath, true);
                                    }
                                    BIMHelper.CheckExtRefFiles(-1, filepath, 1, false);
                                });
                            }
                        }
                    }
                }
                //记录操作日志
                AddFileLog(e.Document.Name);
            } catch(Exception ex) {
                Log.Write(ex);
            }
        }
        private void Document_LockModeChanged(object sender, DocumentLockModeChangedEventArgs e)
        {
            try {
                if(!CheckIsLogined(false)) {
                    return;
                }
                if(e.Document != null) {
                    // The lock-mode change comes before the command's work, which lets the handler
                    // see the global command name and veto it. Only the first object of the
                    // pre-picked selection is examined.
                    bool isEraseCommand = IsEraseCommand(e.GlobalCommandName);
                    bool isBlockEditCommand = IsBlockEditCommand(e.GlobalCommandName);

                    if(isBlockEditCommand || isEraseCommand) {
                        PromptSelectionResult psr = e.Document.Editor.SelectImplied();
                        if(psr != null && psr.Value != null && psr.Value.Count > 0) {
                            BlockReference blockRef = DwgHelper.GetDBObject(e.Document.
                                Database, psr.Value[0].ObjectId, OpenMode.ForRead) as BlockReference;
                            if(blockRef != null && !blockRef.IsErased && !string.IsNullOrEmpty(blockRef.Name)) {
                                // Only block references whose layer name contains a fixed text are
                                // handled. A block-edit command is vetoed and replaced by the
                                // check-point editor. An erase goes ahead, and the matching check
                                // row is deleted.
                                if(blockRef.Layer.Contains(StringTable.Get(384966))) {
                                    if(isBlockEditCommand) {
                                        e.Veto();
                                        // The editor is opened after 200 ms through SetTimeout
                                        // rather than directly inside the lock-mode event.
                                        SetTimeout(200, () => {
                                            e.Document.Editor.GetSelection();
                                            SYNEVAN.FenraDex.Commands.EditECheckPoint.Show(e.Document.Name, blockRef.Name, blockRef.Layer);
                                        });
                                    } else if(isEraseCommand) {
                                        SetTimeout(200, () => {
                                            SYNEVAN.FenraDex.Commands.EditECheckPoint.DeleteCheckRow(e.Document.Name, blockRef.Name, blockRef.Layer);
                                        });
                                    }
                                }
                            }
                        }
                    }
                }
            } catch (Exception ex) {
            	Log.Write(ex);
            }
        }

        /// <summary>
        /// 命令名是否等于指定命令或其带前缀的形式
        /// </summary>
        /// <param name="commandName"></param>
        /// <returns></returns>
        private static bool IsCommand(string commandName, string constvalue)
        {
            if(string.IsNullOrEmpty(commandName)) {
                return false;
            }
            // Matches case-insensitively either the exact name or the name with a fixed prefix, so
            // both forms of the same command are recognised. Null or empty names return false.
            return string.Equals(commandName, constvalue, StringComparison.OrdinalIgnoreCase) ||
                string.Equals(commandName, StringTable.Get(384984) + constvalue, StringComparison.OrdinalIgnoreCase);
        }

        internal static bool IsEraseCommand(string commandName)
        {
            return IsCommand(commandName, StringTable.Get(384990));
        }

        /// <summary>
        /// 是否保存命令
        /// </summary>
        /// <param name="commandName"></param>
        /// <returns></returns>
        internal static bool IsSaveCommand(string commandName)
        {
            return IsCommand(commandName, StringTable.Get(385004));
        }

        internal static bool IsCopyCommand(string commandName)
        {
            return IsCommand(commandName, StringTable.Get(385018));
        }

        internal static bool IsPasteCommand(string commandName)
        {
            return IsCommand(commandName, StringTable.Get(385038));

        }

        internal static bool IsBlockEditCommand(string commandName)
        {
            if(string.IsNullOrEmpty(commandName)) {
                return false;
            }
            // True for any of three block-editing command names.
            return IsCommand(commandName, StringTable.Get(385060)) ||
                IsCommand(commandName, StringTable.Get(385074)) ||
                IsCommand(commandName, StringTable.Get(385092));
        }

        internal static bool IsMoveCommand(string commandName)
        {
            // True for any of six command names. Document_CommandEnded uses it to update
            // check-point positions after one of them ends.
            return IsCommand(commandName, StringTable.Get(385114)) ||
                IsCommand(commandName, StringTable.Get(385142)) ||
                IsCommand(commandName, StringTable.Get(385162)) ||
                IsCommand(commandName, StringTable.Get(385174)) ||
                IsCommand(commandName, StringTable.Get(385186)) ||
                IsCommand(commandName, StringTable.Get(385192));
        }

        private void SubmitWfFile(bool bSubmited, TreeNode wfFileNode)
        {
            // With bSubmited true the permission check is skipped. Otherwise the node must pass
            // the menu permission check. In both cases a message is shown before the items are
            // submitted.
            if(bSubmited || ToolbarItems.CheckFileMenuPermision(wfFileNode, StringTable.Get(385206))) {
                BIMHelper.ShowMessage(StringTable.Get(385246));
                BIMDesignPanel.Instance.SubmitWfCheckItems(wfFileNode, true);
            }
        }
        private void Document_BeginClose(object sender, DocumentBeginCloseEventArgs e)
        {
            Document doc = sender as Document;
            try {
                if(doc == null) {
                    return;
                }
                //do not check in or out while auto cloing
                if(!CheckIsLogined(false) || CadUtility.IsAutoClosing) {
                    return;
                }

                lock(s_WorkAreaOpenLock) {
                    var myPanel = BIMDesignPanel.Instance;
                    if(doc != null && !string.IsNullOrEmpty(doc.Name)) {
                        // The path is lower-cased once. Every panel query below and the
                        // s_NotCheckClose lookup use this form.
                        string filepath = doc.Name.ToLower();
                        try {
                            // The whole branch chain, including the shared-disk branch at its end,
                            // runs only in local disk mode, with a design panel, and when the path
                            // is not in s_NotCheckClose.
                            if(BIMHelper.IsLocalDiskMode && myPanel != null &&
                                !s_NotCheckClose.Contains(filepath)) {
                                bool isWorkAreaFile = myPanel.IsWorkAreaFile(filepath) || myPanel.IsBuiltAreaFile(filepath);
                                if(isWorkAreaFile) {
                                    TreeNode wfFileNode = myPanel.SelectWorkAreaFileNode(filepath);
                                    if(wfFileNode == null) {
                                        BIMHelper.ShowMessage(StringTable.Get(385294));
                                    } else {
                                        bool isLockedByCurrUser = BIMHelper.CheckIsFileLockedByCurrentUser(wfFileNode);
                                        // If the current user holds the file lock, the check
                                        // layers are removed and, when a newer server version
                                        // exists, the user is offered an update. Otherwise a
                                        // changed file is submitted.
                                        if(isLockedByCurrUser) {
                                            //删除疑问签
                                            ECheckPoint.RemoveECheckLayers(filepath, true);
                                            bool checkNewVer = !BIMHelper.CheckIsLatestVersion(wfFileNode, true);
                                            if(checkNewVer) {
                                                //有新版本时，更新一下
                                                DialogResult dresult = BIMHelper.ShowQuestion(StringTable.Get(385392));
                                                if(dresult == DialogResult.Yes) {
                                                    wfFileNode.TreeView.SelectedNode = wfFileNode;
                                                    ProjectMenu.ExecuteCmd(null, StringTable.Get(385422), null);
                                                }
                                            }
                                        } else {
                                            if(myPanel.GetWfFileChanged(filepath)) {
                                                SubmitWfFile(false, wfFileNode);
                                            }
                                        }
                                    }
                                } else if(myPanel.IsCheckAreaFile(filepath) ||
                                    myPanel.IsXrefAreaFile(filepath)) {
                                    // Check-area and xref-area files are submitted only if they
                                    // changed and a tree node is found for them.
                                    if(myPanel.GetWfFileChanged(filepath)) {
                                        TreeNode wfFileNode = myPanel.SelectWorkAreaFileNode(filepath);
                                        if(wfFileNode != null) {
                                            SubmitWfFile(false, wfFileNode);
                                        }
                                    }
                                } else if(BIMHelper.IsWfTaskFile(filepath)) {
                                    // A null node means there is nothing to submit. Otherwise
                                    // bSubmited true skips the permission check in SubmitWfFile.
                                    TreeNode wfFileNode = BIMDesignPanel.Instance.GetChangedWfFileNode(filepath, true);
                                    if(wfFileNode == null) {
                                        return;
                                    }
                                    SubmitWfFile(true, wfFileNode);
                                }//共享目录是在关闭文档时调用
                                else if(BIMHelper.IsShareDiskMode) {
                                    // Offers to delete the check layers found in the drawing
                                    // before it closes.
                                    List<string> ecItems = ECheckPoint.GetECheckLayers(filepath, true);
                                    if(ecItems.Count > 0) {
                                        DialogResult dresult = BIMHelper.ShowQuestion(StringTable.Get(385446));
                                        if(dresult == DialogResult.Yes) {
                                            CadUtility.DeleteLayers(filepath, ecItems, true);
                                        }
                                    }
                                }
                            }
                        } catch (Exception ex) {
                        	Log.Write(ex);
                        }
                    }
                }
            } catch (Exception ex) {
            	Log.Write(ex);
            } finally {
                // Runs even after the early returns and exceptions above, so the open mark set in
                // Document_Created is always cleared for a document that is not null.
                if(doc != null) {
                    CadUtility.RemoveDocumentOpen2(doc.Name);
                }
            }
        }

        /// <summary>
        /// 是否需要监视输出签名文件的命令
        /// </summary>
        /// <param name="globalCommandName"></param>
        /// <returns></returns>
        private bool IsSignCommand(string globalCommandName)
        {
            // True only when logged in, the command matches one fixed name, the sign type is PDF,
            // and no FrmPrint job is printing. The same test runs at command start and end to
            // start and stop the watchers.
            if(!CheckIsLogined(false)) {
                return false;
            }
            if(!string.Equals(globalCommandName, StringTable.Get(385464), StringComparison.OrdinalIgnoreCase)) {
                return false;
            }
            if(!BIMHelper.IsPdfSignType) {
                return false;
            }
            if(FrmPrint.Instance != null && FrmPrint.Instance.IsPrinting) {
                return false;
            }
            return true;
        }

        private void StopFileWatchers()
        {
            lock(s_WatcherLock) {
                // Disposes every watcher and empties the list, so the next StartFileWatchers
                // creates new ones.
                foreach(FileSystemWatcher watcher in m_Watchers) {
                    watcher.Dispose();
                }
                m_Watchers.Clear();
            }
        }

        private void StartFileWatchers()
        {
            lock(s_WatcherLock) {
                // Creates watchers only when none exist, so repeated starts do not add duplicates.
                if(m_Watchers.Count == 0) {
                    foreach(DriveInfo drive in DriveInfo.GetDrives()) {
                        try {
                            // Watches the root of every fixed and removable drive, subdirectories
                            // included, for created and changed files. A drive that throws, for
                            // example one that is not ready, is logged and skipped.
                            if(drive.DriveType == DriveType.Fixed || drive.DriveType == DriveType.Removable) {
                                FileSystemWatcher watcher = new FileSystemWatcher();
                                watcher.Path = drive.Name;
                                watcher.EnableRaisingEvents = true;
                                watcher.IncludeSubdirectories = true;
                                watcher.Created += new FileSystemEventHandler(Watcher_Changed);
                                watcher.Changed += new FileSystemEventHandler(Watcher_Changed);
                                m_Watchers.Add(watcher);
                            }
                        } catch(Exception ex) {
                            Log.Write(ex);
                        }
                    }
                }
            }
        }

        private void Watcher_Changed(object sender, FileSystemEventArgs e)
        {
            lock(s_WatcherLock) {
                // Runs on watcher threads. Keeps a path only if its lower-cased extension is one
                // of three fixed values, and each path is recorded once.
                string extension = Path.GetExtension(e.FullPath);
                if(string.IsNullOrEmpty(extension)) {
                    return;
                }
                extension = extension.ToLower();
                if((extension == StringTable.Get(385476) ||
                    extension == StringTable.Get(385488) ||
                    extension == StringTable.Get(385500)) &&
                    !m_ChangedFiles.Contains(e.FullPath)) {
                    m_ChangedFiles.Add(e.FullPath);
                }
            }
        }

        private List<string> GetChangedFiles()
        {
            List<string> files = new List<string>();
            lock(s_WatcherLock) {
                foreach(string item in m_ChangedFiles) {
                    FileInfo fi = new FileInfo(item);
                    // Keeps files that exist, are not empty, and were last written no earlier than
                    // they were created. Duplicates are dropped.
                    if(fi.Exists && fi.Length > 0 &&
                        (fi.LastWriteTime - fi.CreationTime).TotalMilliseconds >= 0 &&
                        !files.Contains(item)) {
                        files.Add(item);
                    }
                }
                // The pending list is emptied whatever was kept, so each batch of changes is
                // consumed once.
                m_ChangedFiles.Clear();
            }
            return files;
        }

        private void Document_CommandWillStart(object sender, CommandEventArgs e)
        {
            try {
                if(!CheckIsLogined(false)) {
                    return;
                }
                if(IsSignCommand(e.GlobalCommandName)) {
                    // Watchers start just before the sign command runs, so only files written
                    // while it runs are collected.
                    StartFileWatchers();
                }
            } catch(Exception ex) {
                Log.Write(ex);
            }
        }

        private void Document_CommandEnded(object sender, CommandEventArgs e)
        {
            try {
                if(!CheckIsLogined(false)) {
                    return;
                }
                Document doc = sender as Document;
                if(doc == null) {
                    return;
                }
                string dwgFilePath = doc.Name;
                if(IsSignCommand(e.GlobalCommandName)) {
                    // Watchers are stopped before the files are read. No qualifying file means
                    // nothing further happens.
                    StopFileWatchers();
                    List<string> files = GetChangedFiles();
                    if(files.Count == 0) {
                        return;
                    }
                    // Defaults are fileID -1, catalogID -1, the signed-drawing type and its flow
                    // ids. For a current-project file whose catalog has a column value other than
                    // 4, the sketch type and flow ids are used instead; a catalog value of 4 keeps
                    // the defaults.
                    int fileID = -1;
                    int catalogID = -1;
                    string fileTypeName = StringTable.Get(385512);
                    List<string> flowDataIds = DataUtility.GetSignDwgFileFlowDataIds();
                    if(BIMHelper.IsCurrProjectFile) {
                        fileID = BIMOperator.GetOpendFileID(dwgFilePath);
                        DataRow fileRow = DataUtility.GetFileRow(fileID);
                        if(fileRow != null) {
                            catalogID = Convert.ToInt32(fileRow[StringTable.Get(385520)]);
                            DataRow catalogRow = DataUtility.GetCatalogRow(catalogID);
                            if(catalogRow != null && Convert.ToInt32(catalogRow[StringTable.Get(385542)]) != 4) {
                                fileTypeName = StringTable.Get(385568);
                                flowDataIds = DataUtility.GetSketchFileFlowDataIds();
                            }
                        }
                    }
                    if(flowDataIds.Count == 0) {
                        return;
                    }
                    // Only the first flow id is used. If it has no start work-item flows, nothing
                    // happens.
                    string flowDataId = flowDataIds[0];
                    DataSet flows = DataUtility.GetStartWorkItemFlows(flowDataId);
                    if(flows == null || flows.Tables[0].Rows.Count == 0) {
                        return;
                    }
                    string selFile = files[0];
                    // With several output files the user picks one; cancelling stops the upload.
                    if(files.Count > 1) {
                        using(FrmSelectFiles2 frm = new FrmSelectFiles2(files)) {
                            frm.Text = StringTable.Get(385576);
                            if(frm.ShowDialog() == DialogResult.OK) {
                                selFile = frm.GetSelectFile();
                            } else {
                                return;
                            }
                        }
                    }
                    DataRow flowRow = flows.Tables[0].Rows[0];
                    if(flows.Tables[0].Rows.Count > 0) {
                        // The user picks the workflow instance; cancelling stops the upload.
                        using(FrmSelectWfInstance frm = new FrmSelectWfInstance(flows)) {
                            frm.Text = StringTable.Get(385592);
                            if(frm.ShowDialog() == DialogResult.OK) {
                                flowRow = frm.GetSelectedRow();
                            } else {
                                return;
                            }
                        }
                    }
                    StringBuilder sbMsg = new StringBuilder();
                    string wfInstanceId = flowRow[StringTable.Get(385644)].ToString();
                    string fileName = Path.GetFileName(selFile);
                    string pureName = Path.GetFileNameWithoutExtension(fileName);
                    // Whether a process file with this name already exists only chooses the
                    // wording of the confirmation. Answering No stops here.
                    bool exists = DataUtility.ExistsWfProcessFile(wfInstanceId, fileName);
                    if(exists) {
                        sbMsg.Append(StringTable.Get(385668) + fileTypeName + StringTable.Get(385678) + pureName + StringTable.Get(385692));
                    } else {
                        sbMsg.Append(StringTable.Get(385732) + pureName + StringTable.Get(385750) + fileTypeName + StringTable.Get(385766));
                    }
                    sbMsg.Append(StringTable.Get(385798));
                    DialogResult dresult = BIMHelper.ShowQuestion(sbMsg.ToString(), MessageBoxButtons.YesNo);
                    if(dresult == DialogResult.No) {
                        return;
                    }
                    string fileMd5 = null;
                    string pdfFileKey = null;
                    string dwgFileKey = null;
                    string errMsg = null;
                    string serverPath = null;
                    // The open drawing is copied to the temp directory under the chosen output's
                    // base name plus a fixed suffix, so the uploaded drawing is named after that
                    // file.
                    string dwgFileName = Path.GetFileNameWithoutExtension(selFile) + StringTable.Get(385838);
                    string tempDwgFile = Path.Combine(BIMHelper.TempDirectory, dwgFileName);
                    FileService.CopyFile(dwgFilePath, tempDwgFile, true);
                    BIMFile bimFile = new BIMFile(StringTable.Get(385850));
                    // The output file is uploaded first. An error message or an empty key stops
                    // before the drawing is uploaded.
                    using(Progress progress = new Progress(bimFile.UploadStep, StringTable.Get(385866))) {
                        bimFile.Upload(progress, selFile, serverPath, ref pdfFileKey, ref errMsg);
                    }
                    if(!string.IsNullOrEmpty(errMsg) || string.IsNullOrEmpty(pdfFileKey)) {
                        if(!string.IsNullOrEmpty(errMsg)) {
                            BIMHelper.ShowMessage(errMsg);
                        }
                        return;
                    }
                    using(Progress progress = new Progress(bimFile.UploadStep, StringTable.Get(385892))) {
                        // The drawing copy is either zipped and uploaded, which also replaces
                        // dwgFileName, or uploaded as is. Either way an error or an empty key
                        // stops before any record is changed.
                        if(BIMHelper.CheckWillZIPFiles(tempDwgFile, null)) {
                            dwgFileKey = BIMHelper.ExportAndUploadZipFile(bimFile, progress, tempDwgFile, serverPath, out dwgFileName);
                        } else {
                            bimFile.Upload(progress, tempDwgFile, serverPath, ref dwgFileKey, ref errMsg);
                        }
                    }
                    if(!string.IsNullOrEmpty(errMsg) || string.IsNullOrEmpty(dwgFileKey)) {
                        if(!string.IsNullOrEmpty(errMsg)) {
                            BIMHelper.ShowMessage(errMsg);
                        }
                        return;
                    }
                    // The old process file is deleted only after the user agrees and both uploads
                    // have succeeded.
                    if(exists) {
                        DataUtility.DeleteWfProcessFile(wfInstanceId, fileName);
                    }
                    // Registers one process file that carries both uploaded keys and the catalog
                    // id; fileMd5 is still null here. The new id links the signed file to the
                    // flow, then the process-file list is reloaded.
                    int processFileId = DataUtility.AddWfProcessFiles(wfInstanceId, null, -1, -1, 0, null, dwgFileKey, null, pdfFileKey, null, fileMd5, dwgFileName, catalogID, ref errMsg);
                    SignService.AddSignPdfFile(flowDataId, processFileId, -1, null, null, fileID);
                    BIMHelper.ExecuteReloadProcessFiles();
                } else if(BIMDesignPanel.Instance != null) {
                    BIMDesignPanel myPanel = BIMDesignPanel.Instance;
                    // Copy, paste and move tracking applies only to workflow task files and
                    // real-time check files. Copy remembers the selected check points, paste
                    // re-adds them and marks the file changed, and move updates the stored
                    // positions.
                    if(BIMHelper.IsWfTaskFile(dwgFilePath) || ECheckPoint.IsRealTimeCheckFile(dwgFilePath)) {
                        if(IsCopyCommand(e.GlobalCommandName)) {
                            m_CopiedECheckPoints = ECheckPoint.GetSelectECheckPoints(doc);
                        } else if(IsPasteCommand(e.GlobalCommandName)) {
                            if(m_CopiedECheckPoints != null && m_CopiedECheckPoints.Count > 0) {
                                BIMDesignPanel.Instance.SetWfFileChanged(dwgFilePath, true);
                                ECheckPoint.AddCopyECheckPoints(doc, m_CopiedECheckPoints);
                            }
                        } else if(IsMoveCommand(e.GlobalCommandName)) {
                            ECheckPoint.UpdateEChecksPosition(doc);
                        }
                    }
                    if(IsSaveCommand(e.GlobalCommandName)) {
                        TreeNode fileNode = null;
                        // After a save, work-area and built-area files get their tree node
                        // recoloured. In either shared-disk mode the node is looked up even
                        // outside those areas.
                        bool isShareDisk = BIMHelper.IsShareDiskMode2 || BIMHelper.IsShareDiskMode;
                        if(myPanel.IsWorkAreaFile(dwgFilePath) || myPanel.IsBuiltAreaFile(dwgFilePath)) {
                            fileNode = myPanel.GetTreeNodeByPath(dwgFilePath, isShareDisk);
                            if(fileNode != null) {
                                BIMHelper.SetFileNodeColor(fileNode);
                            }
                        }
                        if(isShareDisk) {
                            try {
                                if(fileNode == null) {
                                    fileNode = myPanel.GetTreeNodeByPath(dwgFilePath, isShareDisk);
                                }
                                // The node tag is read now, before the delay, and is null when no
                                // node was found. The save log is written after 2000 ms on a
                                // thread-pool thread, off the UI thread.
                                BIMDesignPanel.DesignNodeTag nodeTag = fileNode == null ? null : fileNode.Tag as BIMDesignPanel.DesignNodeTag;
                                SetTimeout(2000, () => {
                                    ThreadPool.QueueUserWorkItem(state => {
                                        DataUtility.AddShareDiskFileSaveLog(nodeTag, dwgFilePath);
                                    });
                                });
                            } catch(Exception ex) {
                                Log.Write(ex);
                            }
                        }
                    }
                }
            } catch(Exception ex) {
                Log.Write(ex);
            }
        }

        private static bool IsBimMenuName(string topMenu)
        {
            // Accepts the base menu name or that name plus the suffix SetNewXrefStatus appends, so
            // the menu is still found while it is marked.
            return topMenu == s_BIMCadMenuName || topMenu == s_BIMCadMenuName + StringTable.Get(385916);
        }

        private bool IsActiveDropMenu(string topMenu)
        {
            return false;
        }

        /// <summary>
        /// Finds the first menu-bar popup whose name matches. If one exists while this instance has
        /// created none (m_BimMenu null) and it sits right after the standard menu, it is removed
        /// and the method returns false, so CheckMainMenu builds a new one. COM failures propagate
        /// to the caller.
        /// </summary>
        private bool ExistsBimMenu()
        {
            int indexAtBarBIM = -1;
            int index = 0;
            AcadPopupMenu bim_popupMenu = null;
            while(index < s_CadApp.MenuBar.Count) {
                AcadPopupMenu item = s_CadApp.MenuBar.Item(index);
                if(IsBimMenuName(item.Name)) {
                    bim_popupMenu = item;
                    indexAtBarBIM = index;
                    break;
                }
                index++;
            }
            if(bim_popupMenu != null && m_BimMenu == null) {
                bool isCmdIndex = (indexAtBarBIM == GetStandardMenuIndex() + 1);
                if(isCmdIndex) {
                    bim_popupMenu.RemoveFromMenuBar();
                    bim_popupMenu = null;
                }
            }
            return bim_popupMenu != null;
        }


        private static void RemoveBimMenu()
        {
            // Errors are ignored. If removal throws, m_BimMenu stays set, and AddMenuToBar then
            // does not create another popup.
            if(m_BimMenu != null) {
                try {
                    m_BimMenu.RemoveFromMenuBar();
                    m_BimMenu = null;
                } catch (Exception) {

                }
            }
        }

        private static void RemoveBimToolbar()
        {
            if(m_BimToolbar != null) {
                try {
                    // Same pattern as RemoveBimMenu: m_BimToolbar is cleared only when Delete
                    // succeeds.
                    m_BimToolbar.Delete();
                    m_BimToolbar = null;
                } catch (Exception) {

                }
            }
        }

        private static void RemoveBimMenuAndToolbar()
        {
            // The toolbar is removed before the menu.
            RemoveBimToolbar();
            RemoveBimMenu();
        }

        private void CheckXdelta3()
        {
            // Shows at most one message: a missing executable takes precedence over a missing
            // library.
            if(!Xdelta3Service.ExistsXdelta3) {
                BIMHelper.ShowMessage(StringTable.Get(385922));
            } else if(!Xdelta3Service.ExistsXdelta3DLL) {
                BIMHelper.ShowMessage(StringTable.Get(385994));
            }
        }

        private void CheckMainMenu()
        {
            // The lock serializes the timer tick with other calls. If the menu lookup throws, the
            // method schedules itself again after 3000 ms and returns.
            lock(m_MenuCheckLock) {
                bool exists = false;
                try {
                    exists = ExistsBimMenu();
                } catch {
                    SetTimeout(3000, () => {
                        CheckMainMenu();
                    });
                    return;
                }
                try {
                    if(!exists) {
                        // When no menu is found, leftovers are removed and the menu is rebuilt
                        // from the cached table. Without a cached table, CreateMenuTable(null,
                        // ..., false) yields only the login row.
                        RemoveBimMenuAndToolbar();
                        DataTable menuTable = null;
                        if(s_MenuTable == null) {
                            //获取工作站菜单
                            menuTable = CreateMenuTable(null, s_ShowBimPanel, false);
                        } else {
                            menuTable = s_MenuTable;
                        }
                        LoadMenuTable(menuTable, this, false);
                    }
                } catch (Exception ex) {
                	Log.Write(ex);
                }
            }
        }

        private void CheckMainMenuIfLogined()
        {
            try {
                // Same as CheckMainMenu, but does nothing while logged out.
                if(!CheckIsLogined(false)) {
                    return;
                }
                CheckMainMenu();
            } catch(Exception ex) {
                Log.Write(ex);
            }
        }

        /// <summary>
        /// BIM面板是否已初始化
        /// </summary>
        internal static bool BIMPanelInited
        {
            get { return m_BimPanelInited; }

        }
        /// <summary>
        /// 关闭BIM面板
        /// </summary>
        private void CloseBimPanel()
        {
            // Closes the project panel and disposes the palette set. m_BimPanelInited is reset
            // only when a palette set existed. Errors are logged.
            try {
                BIMProjectPanel.Close();
                m_BimPanel = null;
                if(m_PaletteSet != null) {
                    m_PaletteSet.Dispose();
                    m_PaletteSet = null;
                    m_BimPanelInited = false;
                }
            } catch (Exception ex) {
            	Log.Write(ex);
            }
        }

        private void BeforeShowBimPanel()
        {
        }

        private void AfterShowBimPanel()
        {
        }

        /// <summary>
        /// 显示BIM面板
        /// </summary>
        private void ShowBimPanel()
        {
            try {
                BeforeShowBimPanel();
                // Any existing panel is closed first, so calling this again replaces the panel
                // instead of adding a second one.
                CloseBimPanel();
                DataSet modules = DataService.GetCadModules();
                // The palette title uses one format for the base version and another, which also
                // carries the user id, for the full version. Both are prefixed with the menu name.
                string palettename = BIMConfig.IsFenraDexBaseVersion ?
                    string.Format(StringTable.Get(386068), WebService.s_UserName) :
                    string.Format(StringTable.Get(386046), WebService.s_UserName, WebService.s_UserID);
                palettename = s_BIMCadMenuName + palettename;
                m_BimPanel = new BIMProjectPanel();
                m_PaletteSet = new PaletteSet(palettename);
                // The palette is made 320 wide when the module table has no row matching a fixed
                // filter.
                if(modules != null && modules.Tables[0].Select(StringTable.Get(386082)).Length == 0) {
                    m_PaletteSet.Size = new System.Drawing.Size(320, 0);
                }
                m_PaletteSet.KeepFocus = true;
                m_PaletteSet.Visible = true;
                m_PaletteSet.DockEnabled = DockSides.Left | DockSides.Right;
                m_PaletteSet.Dock = DockSides.Right;
                m_PaletteSet.Style = PaletteSetStyles.Snappable;
                m_PaletteSet.Add(palettename, m_BimPanel);
                m_BimPanel.InitMultiTabs(modules);
                m_BimPanel.ShowWfDataCount();
                m_BimPanel.CheckXrefButton();
                m_BimPanel.Refresh();//不加不刷新，界面不显示菜单
                // The upload queue starts and the inited flag is set only if every step above
                // succeeded. Exceptions reach the caller; DoLogin catches them.
                FrmUploadQueue.StartQueue();
                m_BimPanelInited = true;
            } finally {
                AfterShowBimPanel();
            }
        }

        /// <summary>
        /// 输出信息到CAD命令行
        /// </summary>
        /// <param name="msg"></param>
        internal static void WriteMessage(string msg)
        {
            try {
                if(Editor != null) {
                    // Does nothing without an editor or with an empty message. It writes a newline
                    // first so the text starts on its own line, then adds one at the end if
                    // missing. Any exception is swallowed.
                    if(string.IsNullOrEmpty(msg)) {
                        return;
                    }
                    string newLine = StringTable.Get(386120);
                    Editor.WriteMessage(newLine);
                    if(!msg.EndsWith(newLine)) {
                        msg += newLine;
                    }
                    Editor.WriteMessage(msg);

                }
            } catch {
            }
        }

        /// <summary>
        /// 写日志到文件
        /// </summary>
        /// <param name="title"></param>
        /// <param name="ex"></param>
        internal static void WriteLog(string title, Exception ex)
        {
            try {
                // Writes the title and the exception to the log file, then both to the command
                // line. Errors here are swallowed.
                Log.Write(title);
                Log.Write(ex);
                WriteMessage(BIMHelper.FenraDexame + StringTable.Get(386128) + title);
                WriteMessage(ex.Message);
            } catch {
            }
        }

        /// <summary>
        /// 卸载旧菜单
        /// </summary>
        private static void ClearMenus()
        {
            try {
                // Three separate try blocks: a failure while deleting menu items does not stop the
                // toolbar items from being deleted, and both dictionaries are still cleared.
                // m_MenuRows is cleared first.
                m_MenuRows.Clear();
                foreach(AcadPopupMenuItem item in m_MenuItems.Values) {
                    item.Delete();
                }
            } catch {
            }
            try {
                foreach(AcadToolbarItem toolbar in m_ToolbarItems.Values) {
                    toolbar.Delete();
                }
            } catch {
            }
            try {
                m_MenuItems.Clear();
                m_ToolbarItems.Clear();
            } catch (Exception) {
            }
        }

        /// <summary>
        /// 获取菜单表中工作站信息构建CAD菜单
        /// </summary>
        private static void LoadMenuTable(DataTable menuTable, CadApp cadapp, bool
            isLogin)
        {
            try {
                // The table is cached before the menu is built, so CheckMainMenu reuses it even if
                // building fails. forceLogin is always false here, so AddMenuToBar always tries to
                // add the popup.
                s_MenuTable = menuTable;
                bool forceLogin = false;
                bool menuHasAdded = AddMenuToBar(menuTable, forceLogin, isLogin);
                if(menuHasAdded) {
                    WriteMessage(BIMHelper.FenraDexame + StringTable.Get(386134));
                }
            } catch (Exception ex) {
                WriteLog(BIMHelper.FenraDexame + StringTable.Get(386156), ex);
            }
        }

        /// <summary>
        /// 返回BIM菜单在CAD菜单栏中的位置
        /// </summary>
        /// <returns></returns>
        private static int GetBimMenuIndex()
        {
            // Returns 0 both when the menu is missing and when it is first on the bar.
            // AddMenuToBar therefore treats only an index above 0 as found.
            int indexAtBarBIM = 0;
            for(int index = 0; index < s_CadApp.MenuBar.Count; index++) {
                AcadPopupMenu item = s_CadApp.MenuBar.Item(index);
                if(item.Name == s_BIMCadMenuName) {
                    indexAtBarBIM = index;
                    break;
                }
            }
            return indexAtBarBIM;
        }

        /// <summary>
        /// 返回标准CAD菜单的位置
        /// </summary>
        /// <returns></returns>
        private static int GetStandardMenuIndex()
        {
            // Returns the index of the first menu whose name contains a fixed text, or 0. The
            // plugin's popup is inserted right after it.
            int indexAtBarBIM = 0;//插入BIM在CAD菜单栏后面
            for(int index = 0; index < s_CadApp.MenuBar.Count; index++) {
                AcadPopupMenu item = s_CadApp.MenuBar.Item(index);
                string popname = item.Name;
                if(popname.Contains(StringTable.Get(386174))) {
                    indexAtBarBIM = index;
                    break;
                }
            }
            return indexAtBarBIM;
        }

        /// <summary>
        /// 将当前账号有权限的菜单添加到BIM菜单底下
        /// </summary>
        /// <param name="menuTable"></param>
        /// <param name="forceLogin"></param>
        /// <param name="isLogin"></param>
        private static bool AddMenuToBar(DataTable menuTable, bool forceLogin, bool isLogin)
        {
            // Returns the AddTopMenuItem result of the last top-level row only, because each row
            // overwrites menuAdded. With rows A that succeeds and B that fails, the result is
            // false. An empty table returns false.
            bool menuAdded = false;
            AcadMenuGroup mainMenugroup = null;
            try {
                try {
                    //1,得到CAD菜单组
                    mainMenugroup = s_CadApp.MenuGroups.Item(0);

                } catch (Exception ex) {
                	Log.Write(ex);
                }

                if(!forceLogin) {
                    #region 2,添加[EZ.BIM]菜单项

                    if(m_BimMenu == null && mainMenugroup != null) {
                        try {
                            int indexAtBarBIM = GetBimMenuIndex();
                            // A popup with the same name found after position 0 is removed from
                            // the bar before the new one is added, so the bar does not show two
                            // copies.
                            if(indexAtBarBIM > 0) {
                                mainMenugroup.Menus.RemoveMenuFromMenuBar(indexAtBarBIM);
                            }

                            m_BimMenu = mainMenugroup.Menus.Add(s_BIMCadMenuName);

                            m_BimMenu.InsertInMenuBar(GetStandardMenuIndex()
                             + 1);
                        } catch (Exception ex) {
                        	Log.Write(ex);
                        }
                    }

                    #endregion
                }
                #region 3,添加[EZ.BIM]工具栏
                if(m_BimToolbar == null && mainMenugroup != null) {
                    try {
                        m_BimToolbar = mainMenugroup.Toolbars.Add(s_BIMCadMenuName);
                        // Created once, while m_BimToolbar is null, and docked on the right.
                        m_BimToolbar.Dock(AcToolbarDockStatus.acToolbarDockRight);
                    } catch (Exception ex) {
                    	Log.Write(ex);
                    }
                }
                #endregion
                //附加到EZ.BIM菜单底下
                if(menuTable != null) {
                    foreach(DataRow topMenuRow in menuTable.Rows) {
                        // Top-level rows have an empty parent column. AddTopMenuItem attaches
                        // their child rows itself.
                        if(topMenuRow[StringTable.Get(386182)].ToString() == string.Empty) {
                            menuAdded = AddTopMenuItem(m_BimMenu, topMenuRow, isLogin);
                        }
                    }
                }
            } catch (Exception ex) {
                menuAdded = false;
                WriteLog(StringTable.Get(386200), ex);
            }
            return menuAdded;
        }

        /// <summary>
        /// 添加子菜单行
        /// </summary>
        /// <param name="parentMenuItem"></param>
        /// <param name="row"></param>
        private static void AddSubMenuItem(AcadPopupMenuItem parentMenuItem, DataRow row)
        {
            // The key is regionCaption, a fixed separator and region when both are set; otherwise
            // it is regionCaption alone. The row is recorded in m_MenuRows even when there is no
            // parent item.
            string region = row[StringTable.Get(386218)].ToString().Trim();
            string regionCaption = row[StringTable.Get(386234)].ToString().Trim();
            string caption = row[StringTable.Get(386258)].ToString().Trim();
            bool insertBreak2 = (row[StringTable.Get(386278)].ToString() == StringTable.Get(386302));
            if(!string.IsNullOrEmpty(regionCaption) && !string.IsNullOrEmpty(region)) {
                regionCaption = regionCaption + StringTable.Get(386308) + region;
            }
            m_MenuRows[regionCaption] = row;
            if(parentMenuItem != null) {
                int insertIndex = parentMenuItem.SubMenu.Count;
                if(insertBreak2) {

                    // When the row's break flag matches, a separator goes in at the end first, and
                    // the item goes after it.
                    AcadPopupMenuItem seperator = parentMenuItem.SubMenu.AddSeparator(insertIndex);
                    //添加分隔符
                    m_MenuItems[StringTable.Get(386314) + Guid.NewGuid().ToString()] = seperator;
                    insertIndex++;
                }

                // AddMenuItem takes the index, the visible caption and the macro. The macro here
                // is built from a format string around the row's key.
                string label = string.Format(BIMHelper.FenraDexame + StringTable.Get(386330), regionCaption);
                AcadPopupMenuItem menuItem = parentMenuItem.SubMenu.AddMenuItem(insertIndex,
                    caption, label);
                m_MenuItems[regionCaption] = parentMenuItem;
            }
        }

        private static string GetUserMenuCaption()
        {
            return StringTable.Get(386344) + WebService.s_UserName + StringTable.Get(386354);
        }

        private static bool AddTopMenuItem(AcadPopupMenu cmdMenu, DataRow row, bool forceLogin)
        {
            bool result = false;
            try {
                AcadPopupMenuItem menuItem = null;
                // The key is the region, a fixed separator and the function name when both are
                // set. One fixed key marks the top menu, whose caption is replaced by the user
                // caption when the caller passes true.
                string functionName = row[StringTable.Get(386360)].ToString().Trim();
                string caption = row[StringTable.Get(386376)].ToString().Trim();
                bool insertBreak2 = (row[StringTable.Get(386396)].ToString() == StringTable.Get(386420));
                string region = row[StringTable.Get(386426)].ToString().Trim();
                if(!string.IsNullOrEmpty(region) && !string.IsNullOrEmpty(functionName)) {
                    region = region + StringTable.Get(386450) + functionName;
                }
                m_MenuRows[region] = row;
                if(cmdMenu != null) {
                    int insertIndex = cmdMenu.Count;
                    if(insertBreak2) {
                        AcadPopupMenuItem seperator = cmdMenu.AddSeparator(insertIndex);
                        //添加分隔符
                        m_MenuItems[StringTable.Get(386456) + Guid.NewGuid().ToString()] = seperator;
                        insertIndex++;
                    }
                    bool topMenu = string.Equals(region, StringTable.Get(386472));
                    string label = String.Format(BIMHelper.FenraDexame + StringTable.Get(386486), region);
                    //获取用户名
                    if(forceLogin && topMenu) {
                        caption = GetUserMenuCaption();
                    }
                    menuItem = cmdMenu.AddMenuItem(insertIndex,
                         caption, label);
                    m_MenuItems[region] = menuItem;
                }
                // Except for two fixed keys, child rows are selected with a filter built around
                // the function name and added as a sub-menu. EndSubMenuLevel is set to 2 when a
                // menu item exists.
                if(!string.Equals(region, StringTable.Get(386500)) &&
                    !string.Equals(region, StringTable.Get(386514))) {
                    DataRow[] rows = row.Table.Select(StringTable.Get(386532) + functionName + StringTable.Get(386554));
                    if(rows.Length != 0) {
                        if(menuItem != null) {
                            menuItem.EndSubMenuLevel = 2;
                        }
                        foreach(DataRow dr in rows) {
                            AddSubMenuItem(menuItem, dr);
                        }
                    }
                }
                result = true;
            } catch (Exception ex) {
                result = false;
                // Failures are logged and return false. Rows recorded in m_MenuRows before the
                // failure stay there.
                Log.Write2(StringTable.Get(386560));
                Log.Write(ex);
            }
            return result;
        }


        /// <summary>
        /// 递归添加菜单行
        /// </summary>
        private void AddMenuRows(DataTable newTable, DataSet ds, string parentFunctionName, bool isTopMenu)
        {
            // Walks the module table depth-first. Each row whose parent matches is copied, then
            // its own children are added right after it, so each subtree stays together. The
            // recursion stops at rows with no children.
            DataRow[] findRows = ds.Tables[0].Select(StringTable.Get(386578) + parentFunctionName + StringTable.Get(386604));
            foreach(DataRow item in findRows) {
                DataRow newRow = newTable.NewRow();

                newRow[StringTable.Get(386622)] = item[StringTable.Get(386638)];
                // In the top-level call the parent column is left empty, which is how AddMenuToBar
                // later recognises top-level rows.
                newRow[StringTable.Get(386658)] = isTopMenu ? string.Empty : item[StringTable.Get(386676)];
                newRow[StringTable.Get(386698)] = item[StringTable.Get(386718)];
                newRow[StringTable.Get(386742)] = item[StringTable.Get(386766)];

                // The very first row added to the table always gets a flag column set to 1. Later
                // rows get it only when a column contains a fixed text, compared in lower case.
                if(newTable.Rows.Count == 0) {
                    newRow[StringTable.Get(386778)] = 1;
                } else if(item[StringTable.Get(386802)].ToString().ToLower().Contains(StringTable.Get(386818))) {
                    newRow[StringTable.Get(386842)] = 1;
                }

                // The source row is kept in a DataRow-typed column, which ExecuteMenuCommand reads
                // back as the module row.
                newRow[StringTable.Get(386866)] = item;
                newTable.Rows.Add(newRow);

                AddMenuRows(newTable, ds, item[StringTable.Get(386888)].ToString(), false); //递归
            }
        }


        private DataTable CreateMenuTable(DataSet ds, bool showBimPanel, bool isLoginExcute)
        {
            // Seven columns; the last holds the source module row.
            DataTable newTable = new DataTable();
            newTable.Columns.Add(StringTable.Get(386908));
            newTable.Columns.Add(StringTable.Get(386924));
            newTable.Columns.Add(StringTable.Get(386942));
            newTable.Columns.Add(StringTable.Get(386962));
            newTable.Columns.Add(StringTable.Get(386986));
            newTable.Columns.Add(StringTable.Get(387010));
            newTable.Columns.Add(StringTable.Get(387032), typeof(DataRow));
            DataRow myRow;
            // With a dataset, rows are built from each root row matched by a fixed filter. An
            // admin row is added only in the full version and only for a system administrator.
            if(ds != null) {
                DataRow[] customFunctionRows = ds.Tables[0].Select(StringTable.Get(387054));
                foreach(DataRow customFunction in customFunctionRows) {
                    this.AddMenuRows(newTable, ds, customFunction[StringTable.Get(387096)].ToString(), true);
                }
                //如果是完全版本且有管理员权限
                if(!BIMConfig.IsFenraDexBaseVersion) {
                    bool isAdmin = CheckService.CheckIsSysAdmin();
                    if(isAdmin) {
                        myRow = newTable.NewRow();
                        myRow[StringTable.Get(387116)] = StringTable.Get(387132);
                        myRow[StringTable.Get(387154)] = StringTable.Get(387174);
                        myRow[StringTable.Get(387186)] = StringTable.Get(387210);
                        myRow[StringTable.Get(387232)] = StringTable.Get(387256);
                        newTable.Rows.Add(myRow);
                    }
                }
            }
            // When no row matches the login filter, a login row is put at index 0. With ds null,
            // as in CheckMainMenu, it is the only row.
            DataRow[] itemRow = newTable.Select(StringTable.Get(387262));
            if(itemRow.Length == 0) {
                myRow = newTable.NewRow();
                myRow[StringTable.Get(387302)] = m_LoginCaption;
                myRow[StringTable.Get(387322)] = StringTable.Get(387346);
                myRow[StringTable.Get(387360)] = StringTable.Get(387382);
                newTable.Rows.InsertAt(myRow, 0);
            }
            // Only at login and when the panel is shown, a further row is ensured at index 1.
            if(showBimPanel && isLoginExcute) {
                itemRow = newTable.Select(StringTable.Get(387404));
                if(itemRow.Length == 0) {
                    myRow = newTable.NewRow();
                    myRow[StringTable.Get(387448)] = StringTable.Get(387468);
                    myRow[StringTable.Get(387476)] = StringTable.Get(387500);
                    myRow[StringTable.Get(387518)] = StringTable.Get(387540);
                    newTable.Rows.InsertAt(myRow, 1);
                }
            }
            return newTable;
        }

        [CommandMethod("ELG")]
        public void DoLogin()
        {
            // The command toggles: while a palette exists it logs out with flag 1, which refuses
            // while uploads are running.
            if (m_PaletteSet == null) {
                try {
                    using(FrmLogin frm = new FrmLogin()) {
                        if(frm.ShowDialog() == DialogResult.OK) {
                            int corpid = BIMHelper.SelectEZCorpID();
                            // A corp id of 2 ends the command here, after the dialog has already
                            // returned OK.
                            if(corpid == 2) {
                                return;//未登录
                            }
                            //绿色版需要启动服务
                            frm.StartBlobService();
                            // Resets caches and flags from the previous session before the server
                            // is asked for modules.
                            BIMHelper.s_HasTopPrintMenus = -1;
                            s_ShowBimPanel = (BIMConfig.GetBIMValue(StringTable.Get(387566)) != StringTable.Get(387594));
                            SYNEVAN.FenraDex.Commands.CopyFile.s_CopyFileNode = null;
                            CadUtility.s_PrintMsg_Ignore = false;
                            CADService.RegisterChannel(WebService.s_Orguid);

                            DataSet ds = DataService.GetCadModules(true);
                            // The old menus are cleared, and the new table is loaded with isLogin
                            // true, so the top item shows the user caption. The block cache is
                            // cleared too. An empty table leaves the old menus in place.
                            DataTable dt = CreateMenuTable(ds, s_ShowBimPanel, true);
                            if(dt != null && dt.Rows.Count > 0) {
                                s_TopMenus = dt;
                                ClearMenus();
                                LoadMenuTable(dt, this, true);
                                CadUtility.ClearBlockCache();
                            }
                            if(s_ShowBimPanel) {
                                ShowBimPanel();
                            }
                            // Enables every item except separators, whose keys start with a fixed
                            // prefix, and one fixed key.
                            if(m_BimMenu != null && m_BimMenu.Count > 0) {
                                foreach(KeyValuePair<string, AcadPopupMenuItem> menu in m_MenuItems) {
                                    if(string.IsNullOrEmpty(menu.Key)) {
                                        continue;
                                    }
                                    if(menu.Key.StartsWith(StringTable.Get(387600))) {
                                        continue;
                                    }
                                    if(menu.Key != StringTable.Get(387616)) {
                                        menu.Value.Enable = true;
                                    }
                                }
                            }
                            // A fixed config value runs the standard synchronisation command right
                            // after login.
                            string value = BIMConfig.GetBIMValue(StringTable.Get(387630));
                            if(value == StringTable.Get(387678)) {
                                SYNEVAN.FenraDex.Commands.CadStandardSynchro cmd = new SYNEVAN.FenraDex.Commands.CadStandardSynchro();
                                cmd.Run(null);
                            }
                            // The toolbar is filled only when the panel is shown and the toolbar
                            // was created.
                            if(s_ShowBimPanel && m_BimToolbar != null) {
                                ToolbarItems.Create(m_BimToolbar, this);
                            }
                        }
                    }
                } catch (Exception ex) {
                    Log.Write(ex);
                }
            } else {
                DoLogout(1);
            }
        }

        /// <summary>
        /// 注销登录
        /// </summary>
        /// <param name="logoutFlag"></param>
        internal void DoLogout(int logoutFlag)
        {
            bool doLogouted = true;
            try {
                //如果在上传文件则不注销
                if(logoutFlag == 1 && FrmUploadQueue.CheckIsRunning()) {
                    doLogouted = false;
                    BIMHelper.ShowMessage(StringTable.Get(387684));
                    return;
                } else {
                    doLogouted = true;
                }
                MonitorService.ClearCache();
                BaseVersionUtility.ClearCache();

                List<string> keys = new List<string>();
                if(m_BimMenu != null && m_BimMenu.Count > 0) {
                    // Clears the menu marker and sets the login item's label back to the login
                    // caption.
                    SetNewXrefStatus(0);
                    if (m_MenuItems.ContainsKey(StringTable.Get(387728)) &&
                        m_MenuItems[StringTable.Get(387742)] != null) {
                        if (m_MenuItems[StringTable.Get(387756)].Label != m_LoginCaption) {
                            m_MenuItems[StringTable.Get(387770)].Label = m_LoginCaption;
                        }
                    }
                    // Deletes every item except the login item. Keys are collected during the loop
                    // and removed afterwards, because changing a Dictionary while enumerating it
                    // throws. An item whose Delete throws keeps its entry.
                    foreach(KeyValuePair<string, AcadPopupMenuItem> menu in m_MenuItems) {
                        if (menu.Key != StringTable.Get(387784)) {
                            try {
                                menu.Value.Delete();
                                keys.Add(menu.Key);
                            } catch {
                            }
                        }
                    }
                    foreach(string key in keys) {
                        m_MenuItems.Remove(key);
                    }
                }
            } catch (Exception ex) {
                Log.Write(ex);
            }
            try {
                // Closes the browsers, stops the queue, then disposes the palette, the toolbar and
                // both panels. The first exception skips the remaining steps of this block.
                KillEZBrowsers();
                FrmUploadQueue.StopQueue(2);
                m_PaletteSet.Close();
                m_PaletteSet.Visible = false;
                m_PaletteSet.Dispose();
                m_PaletteSet = null;
                if(m_BimToolbar != null) {
                    m_BimToolbar.Delete();
                    m_BimToolbar = null;
                }
                FrmNotify.Clear();
                FileService.ClearCache();
                if(BIMProjectPanel.Instance != null) {
                    BIMProjectPanel.Instance.StopWfNotifyTimer();
                    BIMProjectPanel.Instance.Dispose();
                }
                if(BIMDesignPanel.Instance != null) {
                    BIMDesignPanel.Instance.Dispose();
                }
            } catch (Exception ex) {
                Log.Write(ex);
            } finally {
                // The session fields are cleared even if teardown failed, so CheckIsLogined
                // returns false afterwards.
                if(doLogouted) {
                    WebService.Logout();
                    WebService.s_Token = null;
                    WebService.s_UserID = null;
                    WebService.s_UserName = null;
                    BIMHelper.s_fileTypes = null;
                    CheckService.s_IsSysAdmin = -1;
                    FlowService.s_WorkItemIsClosed.Clear();
                    LoginInfo.s_Instance = null;//退出登录,这样不会在启动时显示会话过期对话框
                }
            }
        }

        /// <summary>
        /// 设置BIM菜单的状态:1新关联参考0无
        /// </summary>
        /// <param name="new_xref_count"></param>
        internal static void SetNewXrefStatus(int new_xref_count)
        {
            // Does nothing until the popup exists. A count above 0 appends the suffix once; 0
            // removes it. Example: count 2 on an unmarked menu sets the name to the base name plus
            // the suffix.
            if(m_BimMenu == null) {
                return;
            }
            try {
                lock(s_MainMenuLock) {
                    for(int index = 0; index < s_CadApp.MenuBar.Count; index++) {
                        AcadPopupMenu item = s_CadApp.MenuBar.Item(index);

                        if(IsBimMenuName(item.Name)) {
                            if(new_xref_count > 0) {
                                if(!item.Name.EndsWith(StringTable.Get(387798))) {
                                    item.Name = s_BIMCadMenuName + StringTable.Get(387804);
                                }
                            } else {
                                if(item.Name.EndsWith(StringTable.Get(387810))) {
                                    item.Name = s_BIMCadMenuName;
                                }
                            }
                        }
                    }
                }
            } catch (Exception ex) {

            	Log.Write(ex);
            }
        }

        [CommandMethod("ZKTKDY")]
        public void ZKTKDY()
        {
            string region = StringTable.Get(387816);
            // s_CurrentNavRow is null when the key was never loaded into m_MenuRows. The command
            // runs either way.
            s_CurrentNavRow = m_MenuRows.ContainsKey(region) ? m_MenuRows[region] : null;

            ProjectMenu.ExecuteCmd(null, region, null);
        }

        /// <summary>
        /// 执行CAD菜单中外挂命令
        /// </summary>
        /// <param name="cmd"></param>
        private void ExecuteMenuCommand(string cmd)
        {
            // Unknown keys do nothing. For a known key, the name is replaced by the row's command
            // column. Three built-in commands run directly, web modules open by key, and any other
            // command is recorded in ProjectMenu.s_MenuRows and run after 300 ms through a
            // ToolStripMenuItem that carries its tag, name and text.
            if(m_MenuRows.ContainsKey(cmd)) {
                DataRow menuRow = m_MenuRows[cmd];
                DataRow moduleRow = menuRow[StringTable.Get(387842)] as DataRow;
                cmd = menuRow[StringTable.Get(387864)].ToString();
                if(string.Equals(cmd, StringTable.Get(387888), StringComparison.OrdinalIgnoreCase)) {
                    DoLogin();
                } else if(string.Equals(cmd, StringTable.Get(387902), StringComparison.OrdinalIgnoreCase)) {
                    DoVisible();
                } else if(string.Equals(cmd, StringTable.Get(387920), StringComparison.OrdinalIgnoreCase)) {
                    ShowSysConfig();
                } else if(ModuleHelper.IsWebModule(cmd)) {
                    s_CurrentNavRow = moduleRow;
                    string key =moduleRow[StringTable.Get(387942)].ToString();
                    ModuleHelper.openModule(key);
                } else {
                    s_CurrentNavRow = moduleRow;
                    string moduleKey =moduleRow[StringTable.Get(387962)].ToString();
                    ProjectMenu.s_MenuRows[moduleKey] = moduleRow;
                    ToolStripMenuItem menuItem = new ToolStripMenuItem() { Tag = cmd, Name = moduleKey, Text = moduleRow[StringTable.Get(387982)].ToString() };
                    SetTimeout(300, () => {
                        ProjectMenu.ExecuteCmd2(menuItem, cmd, moduleRow);
                    });
                }
            }
        }

        [CommandMethod("FenraDex")]
        public void FenraDex()
        {
            string cmdKeyName = null;
            try {
                AcadDocument doc = s_CadApp.ActiveDocument;
                if(doc == null) {
                    return;
                }
                // Reads a key from the command line and hands it to ExecuteMenuCommand. Errors are
                // logged with the key and shown on the command line.
                PromptResult pr = Editor.GetString(StringTable.Get(388024));
                if((int)PromptStatus.OK == (int)pr.Status) {
                    cmdKeyName = pr.StringResult;
                    ExecuteMenuCommand(cmdKeyName);
                }
            } catch(Exception ex) {
                WriteLog(StringTable.Get(388006) + cmdKeyName + StringTable.Get(388024), ex);
            }
        }

        private void Application_SystemVariableChanged(object sender, SystemVariableChangedEventArgs e)
        {
            try {
                if(!CheckIsLogined(false)) {
                    return;
                }
                // Only changes made while logged in, with a variable name, are handled. One
                // variable rebuilds the menus from the cached table; another puts the popup back
                // after the standard menu if it has left the menu bar.
                if(string.IsNullOrEmpty(e.Name) || !e.Changed) {
                    return;
                }
                if(e.Name.Equals(StringTable.Get(388030), StringComparison.OrdinalIgnoreCase)) {
                    if(m_MenuRows.Count > 0) {
                        ClearMenus();
                        LoadMenuTable(s_MenuTable, this, true);
                    }
                } else if(e.Name.Equals(StringTable.Get(388052), StringComparison.OrdinalIgnoreCase)) {
                    if(m_BimMenu != null && !m_BimMenu.OnMenuBar) {
                        m_BimMenu.InsertInMenuBar(GetStandardMenuIndex() + 1);
                    }
                }
            } catch (Exception ex) {
            	Log.Write(ex);
            }
        }

        public void Terminate()
        {
            // Runs once. Each teardown step is in its own try block, so a failure in one step does
            // not skip the others. The upload queue is stopped only while logged in.
            if(m_IsTerminated) {
                return;
            }
            m_IsTerminated = true;
            try {
                if(CheckIsLogined(false)) {
                    FrmUploadQueue.StopQueue(2);
                }
            } catch {
            }
            try {
                Xdelta3Service.KillXdelta3Service();
                NetipcService.KillNetipcService();
            } catch {
            }
            try {
                WebService.Logout();
                CloseBimPanel();
            } catch {
            }
            try {
                KillEZBrowsers();
            } catch {
            }
            try {
                BIMHelper.RemoveTempFiles();
            } catch {
            }
            try {
                CADService.UnRegisterChannel();
            } catch {
            }
        }

        /// <summary>
        /// 关闭浏览器
        /// </summary>
        internal static void KillEZBrowsers()
        {
            try {
                // Kills every process with one fixed name. Any failure ends the loop silently.
                Process[] ezBrowsers = Process.GetProcessesByName(StringTable.Get(388068));
                foreach(Process item in ezBrowsers) {
                    item.Kill();
                }
            } catch {
            }
        }

        private static object m_ZtkLock = new object();
        [CommandMethod("ZTK")]
        public void ZTK()
        {
            // The lock covers only creating the form and showing it modelessly, which returns at
            // once, so repeated commands can open several windows.
            lock(m_ZtkLock) {
                FrmZTK frm = new FrmZTK();
                Autodesk.AutoCAD.ApplicationServices.Application.ShowModelessDialog(frm);
            }
        }

        internal static void TryInvoke(MethodInvoker callback)
        {
            Control ctr = BIMProjectPanel.Instance;
            TryInvoke(ctr, callback);
        }
        internal static void TryInvoke(Control invokeCtr, MethodInvoker callback)
        {
            // When the control has a handle and is not disposed, the callback is queued to its
            // thread with BeginInvoke and this returns before it runs. Otherwise the callback runs
            // at once on the calling thread.
            if(invokeCtr != null && invokeCtr.IsHandleCreated && !invokeCtr.IsDisposed) {
                invokeCtr.BeginInvoke(new MethodInvoker(() => {
                    callback();
                }));
            } else {
                callback();
            }
        }

        internal static void SetTimeout(Control invokeCtr, int interval, MethodInvoker callback)
        {
            // A one-shot timer: on its first tick it stops and disposes itself, then invokes the
            // callback. SetTimeout(3000, f) runs f once, about 3 s later. The timer needs a
            // message loop on the thread that creates it.
            System.Windows.Forms.Timer tt = new System.Windows.Forms.Timer();
            tt.Interval = interval;
            tt.Tick += delegate(object sender, EventArgs e) {
                tt.Stop();
                tt.Dispose();
                TryInvoke(invokeCtr, callback);
            };
            tt.Start();
        }
        internal static void SetTimeout(int interval, MethodInvoker callback)
        {
            // Uses the project panel as the target. Before login it is null, so the callback runs
            // directly in the timer tick.
            Control ctr = BIMProjectPanel.Instance;

            SetTimeout(ctr, interval, callback);
        }
        #region 统一线程处理
        internal static Thread QueueUserWorkItem(ParameterizedThreadStart start)
        {
            return QueueUserWorkItem(null, start);

        }
        internal static Thread QueueUserWorkItem(object parameter, ParameterizedThreadStart start)
        {
            return QueueUserWorkItem(parameter, ThreadPriority.Lowest, start);
        }
        internal static Thread QueueUserWorkItem(ThreadPriority threadPriority, ParameterizedThreadStart start)
        {
            return QueueUserWorkItem(null, threadPriority, start);
        }
        internal static Thread QueueUserWorkItem(object parameter, ThreadPriority threadPriority, ParameterizedThreadStart start)
        {
            // Starts a dedicated background thread rather than using the pool. Background threads
            // do not keep the process alive. The default priority is Lowest, and the name ends
            // with the running count, so the third thread ends in 3.
            lock(m_ThreadLock) {
                ++m_ThreadCount;
                Thread tt = new Thread(start);
                tt.IsBackground = true;
                tt.Name = StringTable.Get(388090) + m_ThreadCount.ToString();
                tt.Priority = threadPriority;
                tt.Start(parameter);
                return tt;
            }
        }
        #endregion
        /// <summary>
        /// 获取选中对象的属性,键入getattrs命令可获取，属性放到Temp目录下，以对象编号建立文件名
        /// </summary>
        [CommandMethod("getattrs")]
        public void getObjectAttrs()
        {
            try {
                AcadDocument doc = s_CadApp.ActiveDocument;
                if(doc == null) {
                    BIMHelper.ShowMessage(StringTable.Get(388114));
                    return;
                }
                StringBuilder sbText = new StringBuilder();
                object objPicked;
                object objClick;

                // Prompts the user to pick an entity, opens it read-only through the managed API,
                // and writes the value of each readable public instance property. Getters that
                // throw are skipped.
                doc.Utility.GetEntity(out objPicked, out objClick, StringTable.Get(388130));
                AcadEntity selEntity = objPicked as AcadEntity;
                if(selEntity != null) {
                    Document arxDoc = DwgHelper.GetArxDocument(doc.FullName);
                    DBObject obj = DwgHelper.GetDBObject(arxDoc.Database, selEntity.ObjectID, OpenMode.ForRead);
                    if(obj != null) {
                        Type t = obj.GetType();
                        sbText.AppendLine(string.Format(StringTable.Get(388146), t.Name));
                        PropertyInfo[] properties = t.GetProperties(BindingFlags.Public | BindingFlags.Instance);
                        foreach(PropertyInfo pt in properties) {
                            if(pt.CanRead) {
                                try {
                                    object val = pt.GetValue(obj, null);
                                    sbText.AppendLine(string.Format(StringTable.Get(388166), pt.Name, val == null ? StringTable.Get(388184) : val.ToString()));
                                } catch(Exception) {

                                }
                            }
                        }
                    }
                }
                if(sbText.Length > 0) {
                    // The file is named after the object id in the temp directory and opened with
                    // its default program.
                    string txtFile = Path.Combine(BIMHelper.TempDirectory, string.Format(StringTable.Get(388196), selEntity.ObjectID));
                    File.WriteAllText(txtFile, sbText.ToString());
                    System.Diagnostics.Process.Start(txtFile);
                } else {
                    BIMHelper.ShowMessage(StringTable.Get(388232));
                }
            } catch (Exception) {
                BIMHelper.ShowMessage(StringTable.Get(388250));
            }
        }

        [CommandMethod("getyj")]
        public void GetWFOnlineCheck()
        {
            try {
                AcadDocument doc = s_CadApp.ActiveDocument;
                if(doc == null) {
                    BIMHelper.ShowMessage(StringTable.Get(388266));
                    return;
                }
                // Only drawings whose path contains the workflow panel name are handled. The
                // non-empty check texts are written as a text file and the full table as XML
                // without a schema, both next to the drawing.
                if(doc.FullName.Contains(BIMProjectPanel.s_WorkflowPanelName)) {
                    bool isOpenLast = false;
                    StringBuilder sbText = new StringBuilder();
                    DataSet onlineTexts = CadUtility.GetOnlineCheckText(doc.FullName, false, ref isOpenLast);
                    foreach(DataRow dr in onlineTexts.Tables[0].Rows) {
                        string value = dr[StringTable.Get(388282)].ToString();
                        if(!string.IsNullOrEmpty(value)) {
                            sbText.AppendLine(value);
                        }
                    }
                    if(sbText.Length > 0) {
                        string directory = Path.GetDirectoryName(doc.FullName);
                        string pureName = Path.GetFileName(doc.FullName);
                        string txtFile = Path.Combine(directory, string.Format(StringTable.Get(388294), pureName));
                        string xmlFile = Path.Combine(directory, string.Format(StringTable.Get(388324), pureName));
                        onlineTexts.WriteXml(xmlFile, XmlWriteMode.IgnoreSchema);
                        File.WriteAllText(txtFile, sbText.ToString());
                        System.Diagnostics.Process.Start(txtFile);
                    } else {
                        BIMHelper.ShowMessage(StringTable.Get(388354));
                    }
                } else {
                    BIMHelper.ShowMessage(string.Format(StringTable.Get(388376), BIMProjectPanel.s_WorkflowPanelName));

                }
            } catch (Exception ex) {
            	BIMHelper.ShowMessage(StringTable.Get(388416) + ex.Message);
            }
        }
        #region Helper
        /// <summary>
        /// DLL配置项中获取key的值
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string GetDLLConfigValue(string key)
        {
            // Both the DLL and its config file must exist. The configuration is opened once and
            // cached. A missing file or key returns null.
            if(File.Exists(s_DllPath) && File.Exists(s_DllPath + StringTable.Get(388430))) {
                if(m_DllConfig == null) {
                    m_DllConfig = ConfigurationManager.OpenExeConfiguration(s_DllPath);
                }
                if(m_DllConfig != null &&
                    m_DllConfig.AppSettings != null &&
                    m_DllConfig.AppSettings.Settings[key] != null) {
                    return m_DllConfig.AppSettings.Settings[key].Value;
                }
            }
            return null;
        }
        /// <summary>
        /// 根据类型名称得到资源的全名
        /// </summary>
        public static string GetManifestResourceFullName(string typeName)
        {
            // Matches the resource-name suffix ignoring case and drops the last extension, so a
            // match named "A.B.Res.ext" gives "A.B.Res". Returns null when nothing matches.
            string pureName = typeName + StringTable.Get(388448);
            foreach(var item in Assembly.GetExecutingAssembly().GetManifestResourceNames()) {
                if(item.EndsWith(pureName, StringComparison.OrdinalIgnoreCase)) {
                    return Path.GetFileNameWithoutExtension(item);
                }
            }
            return null;
        }

        /// <summary>
        /// 获取资源管理器
        /// </summary>
        /// <param name="typeName"></param>
        /// <returns></returns>
        public static System.Resources.ResourceManager GetManifestResource(string typeName)
        {
            System.Resources.ResourceManager rm = null;
            string fullName = GetManifestResourceFullName(typeName);
            // Returns null when no resource matches, so callers must check.
            if(!string.IsNullOrEmpty(fullName)) {
                rm = new System.Resources.ResourceManager(fullName, Assembly.GetExecutingAssembly());
            }
            return rm;
        }

        /// <summary>
        /// 检查用户是否登录
        /// </summary>
        public static bool CheckIsLogined(bool showMsg)
        {
            // Logged in means a non-empty token. A command-line message is written only when asked
            // for, when not logged in, and when no upgrade is running.
            bool isLogined = !string.IsNullOrEmpty(WebService.s_Token);
            if(showMsg && !isLogined && !UpgradeService.IsUpgrating) {
                CadUtility.WriteMessage(StringTable.Get(388472));
            }
            return isLogined;
        }


        /// <summary>
        /// 系统配置
        /// </summary>
        private void ShowSysConfig()
        {
            using(FrmSysConfig frm = new FrmSysConfig()) {
                frm.ShowDialog();
            }
        }

        /// <summary>
        /// 加载外置启动模块
        /// </summary>
        private void LoadExtCommands()
        {
            string directoryPath = Path.GetDirectoryName(s_DllPath);
            // Each file matching a fixed pattern in the DLL folder is turned into a command type
            // name and run. A failure in one file is reported and logged, and the loop goes on.
            string[] cmdFiles = Directory.GetFiles(directoryPath, StringTable.Get(388488));
            foreach(string item in cmdFiles) {
                try {
                    string pureName = Path.GetFileNameWithoutExtension(item);
                    string commandName = StringTable.Get(388536) + pureName +StringTable.Get(388546);
                    Type classType = ProjectMenu.GetCommandType(commandName);
                    if(classType != null) {
                        SYNEVAN.FenraDex.Commands.BaseCommand bcom = Activator.CreateInstance(classType) as SYNEVAN.FenraDex.Commands.BaseCommand;
                        bcom.Run(null);
                        if(bcom is IExtensionApplication) {
                            WriteMessage(StringTable.Get(388584) + pureName + StringTable.Get(388628));
                        }
                    }
                } catch (Exception ex) {
                    WriteMessage(Path.GetFileName(item) + StringTable.Get(388644));
                    Log.Write(ex);
                }
            }
        }

        /// <summary>
        /// 显示/隐藏面板
        /// </summary>
        [CommandMethod("EVP")]
        public void DoVisible()
        {
            // Does nothing without a palette. Otherwise it toggles the palette and sets a menu
            // item's label and the toolbar's visibility to match.
            if(m_PaletteSet != null) {
                try {
                    m_PaletteSet.Visible = !m_PaletteSet.Visible;
                    string newCaption = m_PaletteSet.Visible ? StringTable.Get(388668) : StringTable.Get(388660);
                    if(m_MenuItems.ContainsKey(StringTable.Get(388676)) &&
                        m_MenuItems[StringTable.Get(388694)] != null) {
                        m_MenuItems[StringTable.Get(388712)].Label = newCaption;
                    }
                    if(m_BimToolbar != null) {
                        m_BimToolbar.Visible = m_PaletteSet.Visible;
                    }
                } catch(Exception ex) {
                    Log.Write(ex);
                }
            }
        }


        [CommandMethod("ECL")]
        public void DoCreateComponent()
        {
            // Like the commands below, it needs a login and reports on the command line otherwise.
            // It sets s_CurrentNavRow from a fixed key and runs the project-menu command with that
            // key.
            if(!CheckIsLogined(true)) {
                return;
            }
            string region = StringTable.Get(388730);

            s_CurrentNavRow = m_MenuRows.ContainsKey(region) ? m_MenuRows[region] : null;
            ProjectMenu.ExecuteCmd(null, region, null);
        }

        [CommandMethod("EIL")]
        public void DoInsertComponent()
        {
            if(!CheckIsLogined(true)) {
                return;
            }
            string region =StringTable.Get(388764);
            s_CurrentNavRow = m_MenuRows.ContainsKey(region) ? m_MenuRows[region] : null;

            ProjectMenu.ExecuteCmd(null, region, null);
        }

        /// <summary>
        /// 外部引用目录及附属文件检查
        /// </summary>
        [CommandMethod("ECR")]
        public void DoCheckExtRefFile()
        {
            if(!CheckIsLogined(true)) {
                return;
            }

            string region = StringTable.Get(388798);

            s_CurrentNavRow = m_MenuRows.ContainsKey(region) ? m_MenuRows[region] : null;
            ProjectMenu.ExecuteCmd(null, region, null);
        }

        [CommandMethod("EIC")]
        public void DoInitECheckItems()
        {
            if(!CheckIsLogined(true)) {
                return;
            }
            string region = StringTable.Get(388832);

            s_CurrentNavRow = m_MenuRows.ContainsKey(region) ? m_MenuRows[region] : null;
            ProjectMenu.ExecuteCmd(null, region, null);
        }

        [CommandMethod("ESC")]
        public void DoSetECheckConfig()
        {
            if(!CheckIsLogined(true)) {
                return;
            }
            string region = StringTable.Get(388866);
            s_CurrentNavRow = m_MenuRows.ContainsKey(region) ? m_MenuRows[region] : null;
            ProjectMenu.ExecuteCmd(null, region, null);
        }

        /// <summary>
        /// 创建疑问签
        /// </summary>
        [CommandMethod("EAC")]
        public void DoAddECheckPoint()
        {
            if(!CheckIsLogined(true)) {
                return;
            }
            // The action runs 500 ms later through SetTimeout, after this command method has
            // returned. The key is resolved only when the timer fires.
            SetTimeout(500, () => {
                string region = StringTable.Get(478074);

                s_CurrentNavRow = m_MenuRows.ContainsKey(region) ? m_MenuRows[region] : null;

                ProjectMenu.ExecuteCmd(null, region, null);
            });
        }

        /// <summary>创建疑问签</summary>
        [CommandMethod("EACD")]
        public void DoAddECheckPoint2()
        {
            if(!CheckIsLogined(true)) {
                return;
            }
            SetTimeout(500, () => {
                string region =StringTable.Get(478106);

                s_CurrentNavRow = m_MenuRows.ContainsKey(region) ? m_MenuRows[region] : null;

                ProjectMenu.ExecuteCmd(null, region, null);
            });
        }

        /// <summary>
        /// 编辑疑问签
        /// </summary>
        [CommandMethod("EEC")]
        public void DoEditECheckPoint()
        {
            if(!CheckIsLogined(true)) {
                return;
            }
            SetTimeout(500, () => {
                string region = StringTable.Get(478140);

                s_CurrentNavRow = m_MenuRows.ContainsKey(region) ? m_MenuRows[region] : null;
                ProjectMenu.ExecuteCmd(null, region, null);
            });
        }

        /// <summary>
        /// 批量删除疑问签
        /// </summary>
        [CommandMethod("ERC")]
        public void DoRemoveEChecks2()
        {
            if(!CheckIsLogined(true)) {
                return;
            }

            SetTimeout(500, () => {
                string region = StringTable.Get(478174);

                s_CurrentNavRow = m_MenuRows.ContainsKey(region) ? m_MenuRows[region] : null;
                ProjectMenu.ExecuteCmd(null, region, null);
            });
        }

        public void doTestUpload()
        {
            if(!CheckIsLogined(true)) {
                return;
            }

            SetTimeout(500, () => {
            });
        }

        /// <summary>
        /// 插入图块
        /// </summary>
        [CommandMethod("EIB")]
        public void DoInsertBlock2()
        {
            if(!CheckIsLogined(true)) {
                return;
            }

            SetTimeout(500, () => {
                string region = StringTable.Get(478206);
                string txPath = CadUtility.GetCurrentDwgPath();
                if(!string.IsNullOrEmpty(txPath)) {
                    // Runs only when the current drawing lies under a work-area root whose text
                    // appears in its path and has a tree node. The command then goes ahead only if
                    // the current user holds the file lock.
                    TreeNode projRoot = BIMDesignPanel.Instance.GetWorkAreaRootNode(txPath);
                    if(projRoot == null || !txPath.Contains(projRoot.Text)) {
                        return;
                    }
                    TreeNode node = BIMDesignPanel.Instance.SelectWorkAreaFileNode(txPath);
                    if(node == null) {
                        return;
                    }
                    bool isLockedByCurrUser = BIMHelper.CheckIsFileLockedByCurrentUser(node);
                    if(!isLockedByCurrUser) {
                        BIMHelper.ShowMessage(StringTable.Get(478232));
                    } else {
                        s_CurrentNavRow = m_MenuRows.ContainsKey(region) ? m_MenuRows[region] : null;
                        ProjectMenu.ExecuteCmd(null, region, null);
                    }
                }
            });
        }

        [CommandMethod("ETB")]
        public void DoEToolBar()
        {
            try {
                if(!CheckIsLogined(true)) {
                    return;
                }
                AcadDocument doc = s_CadApp.ActiveDocument;
                if(doc == null) {
                    return;
                }
                // Reads a toolbar key from the command line and runs it. An empty key does
                // nothing, and errors are logged.
                PromptResult pr = Editor.GetString(StringTable.Get(389614));
                if((int)PromptStatus.OK == (int)pr.Status) {
                    string region = pr.StringResult;
                    if(string.IsNullOrEmpty(region)) {
                        return;
                    }
                    ToolbarItems.Execute(region, this);
                }
            } catch (Exception ex) {
            	Log.Write(ex);
            }
        }
        /// <summary>
        /// 提交文件
        /// </summary>
        [CommandMethod("ESF")]
        public void DoSubmitFile()
        {
            if(!CheckIsLogined(true)) {
                return;
            }

            // Runs a fixed toolbar key through the same path that toolbar buttons use.
            string region = StringTable.Get(388900);
            ToolbarItems.Execute(region, this);
        }

        [CommandMethod("EXF")]
        public void DoEditFileXrefs()
        {
            if(!CheckIsLogined(true)) {
                return;
            }

            string region = StringTable.Get(388924);
            ToolbarItems.Execute(region, this);
        }

        [CommandMethod("MCC_BEDIT")]
        public void DO_MCC_BEDIT()
        {
        }
        #endregion

        /// <summary>
        /// The host creates this instance; Initialize does the actual setup.
        /// </summary>
        public CadApp() :
            base()
        {
            m_State = 0;
            m_IsTerminated = false;
            m_MonitorTimer = null;
            m_MenuTimer = null;
            m_ChangedFiles = new List<string>();
            m_Watchers = new List<FileSystemWatcher>();
            m_CopiedECheckPoints = null;
        }

        /// <summary>
        /// CAD加载插件时执行
        /// </summary>
        public void Initialize()
        {
            // The instance is published first, so static helpers can reach it. When the COM
            // application object is available, its path, executable and caption are recorded.
            s_Instance = this;
            s_CadApp = Autodesk.AutoCAD.ApplicationServices.Application.AcadApplication as AcadApp;
            if(s_CadApp != null) {
                m_CadPath = s_CadApp.Path;
                s_EXEPath = s_CadApp.FullName;
                m_CadCaption = s_CadApp.Caption;
                // The COM quit event can cancel quitting: cancel is the inverse of checkResult.
                // Choosing code 3 in the queue dialog sets checkResult false, so the quit is
                // cancelled.
                s_CadApp.BeginQuit += delegate(ref bool cancel) {
                    // 上传队列未结束时询问用户，checkResult为false时取消退出
                    bool checkResult = true;
                    CheckUploadQueue(ref checkResult);
                    cancel = !checkResult;
                };
            }
            // Runs after m_CadPath is set. If the host object was missing, the path is null and
            // the resulting error is swallowed.
            ClearTempDirectory();
            DocumentCollection docs = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager;
            docs.DocumentCreated += Document_Created;
            docs.DocumentDestroyed += Document_Destroyed;
            docs.DocumentLockModeChanged += Document_LockModeChanged;
            Autodesk.AutoCAD.ApplicationServices.Application.SystemVariableChanged += Application_SystemVariableChanged;
            // The managed quit event always reaches OnQuit, which runs Terminate.
            Autodesk.AutoCAD.ApplicationServices.Application.BeginQuit += OnQuit;
            m_MonitorTimer = new System.Windows.Forms.Timer();
            m_MonitorTimer.Interval = 10000;//10秒
            m_MonitorTimer.Tick += new EventHandler(MonitorTimer_Tick);
            m_MonitorTimer.Start();
            OnInitialized();
        }

        /// <summary>
        /// 系统初始化之后执行
        /// </summary>
        private void OnInitialized()
        {
            try {
                // A failure while loading external commands is ignored, so the menu and its timer
                // are still set up.
                LoadExtCommands();
            } catch {
            }
            CheckXdelta3();//检查常用软件
            // The menu is built right away instead of waiting 10 s for the first timer tick.
            CheckMainMenu();
            m_MenuTimer = new System.Windows.Forms.Timer();
            m_MenuTimer.Interval = 10000;//10秒
            m_MenuTimer.Tick += new EventHandler(MenuTimer_Tick);
            m_MenuTimer.Start();
            try {
                // Any other running instances of the service are stopped before this one starts,
                // and errors are ignored.
                Xdelta3Service.KillOtherXdelta3Service();
                Xdelta3Service.StartXdelta3Service(false);
            } catch {
            }
        }

        #endregion
    }
}
