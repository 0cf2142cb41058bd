/*
 * Static helpers that drive a running AutoCAD mainly through its COM automation objects: they
 * open, create, save and close drawings, send commands, and prompt the user for points, rectangles
 * and entities. Most calls are serialized by locking objects from DwgLocker, and many first run
 * DoCancel, which posts Escape keystrokes into the AutoCAD window so a pending command is dropped
 * before the next operation. Wait adds at most one short pause for AutoCAD to become idle. Shared
 * state tracks in-flight opens (s_opening, s_openFilePath), a lower-cased path registry kept by
 * the *2 methods (sl_DocumentOpen), and the s_isAutoClosing flag raised while Close runs.
 * Documents are located by path through DwgHelper.GetAcadDocument, and the single point and entity
 * pickers fall back to the active document when the path is not open.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Interop.Common;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using System.Data;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace SYNEVAN.FenraDex.CADExt
{
    public static partial class CadUtility
    {
        #region CAD控制函数
        /// <summary>
        /// Win32 keyboard message codes; Cancel posts a key-down and key-up pair for Escape, the
        /// second with the literal 0x0101, which has the same value as WM_KEYUP.
        /// </summary>
        private const int WM_KEYDOWN = 256;
        private const int WM_KEYUP = 257;

        /// <summary>
        /// Standard nCmdShow values for the ShowWindow import declared further down.
        /// </summary>
        private const int SW_HIDE = 0;
        private const int SW_SHOWNORMAL = 1;
        private const int SW_SHOWMINIMIZED = 2;
        private const int SW_SHOWMAXIMIZED = 3;
        private const int SW_MAXIMIZE = 3;
        private const int SW_SHOWNOACTIVATE = 4;
        private const int SW_SHOW = 5;
        private const int SW_MINIMIZE = 6;
        private const int SW_SHOWMINNOACTIVE = 7;
        private const int SW_SHOWNA = 8;
        private const int SW_RESTORE = 9;

        /// <summary>
        /// Filter expression in ADO.NET DataColumn expression syntax, as used by DataTable.Select
        /// or DataView.RowFilter, matching rows whose XrefStatus column is 1 or 5.
        /// </summary>
        internal const string c_LoadedXrefFilter = "(XrefStatus=1 or XrefStatus=5)";

        internal static Dictionary<int, IntPtr> s_currentThread = new Dictionary<int, IntPtr>();

        private const string c_FieldSeparator = "€#€$€#€$";
        private static DataSet s_cacheSet;
        private static DataTable s_cacheTable1;
        private static DataTable s_cacheTable2;
        private static DataTable s_cacheTable3;
        private static object s_cacheLocker = new object();
        internal static Dictionary<string, DataRow> s_AllBlockList;
        /// <summary>
        /// Relative-path prefixes for the current folder and the parent folder in Windows path
        /// notation.
        /// </summary>
        internal const string c_PathSplit1 = ".\\";
        internal const string c_PathSplit2 = "..\\";
        internal static Dictionary<string, DataSet> s_file_refs;
        internal const string c_NonPlottableLayer = "NonPlottable";
        internal static string s_NonPlottablePropertys;
        private static ViewTableRecord s_savedView;
        internal static int s_PrintMsg_Flag;
        internal static bool s_PrintMsg_Ignore;

        private const string c_DrawingName = "DrawingName";
        private const string c_DrawingNo = "DrawingNo";
        private const string c_DrawingSize = "DrawingSize";
        private const string c_ZhangShu = "ZhangShu";
        private const string c_ZhangHao = "ZhangHao";
        private const string c_BarCode = "BarCode";
        private const string c_PrjName = "PrjName";

        private static bool s_stateFlag;
        private static int s_stateCount;
        private static string s_stateText;
        internal static object c_ArxDialogLock = new object();
        private static bool s_stateFlag2;
        internal const string c_UserCodeAttriTag = "UserCodeAttriTag";
        internal const string s_LastProductFirstKey = "xTangent-Current-G";

        /// <summary>
        /// 命令行提示文字
        /// </summary>
        internal static class wToolBar
        {
            /// <summary>
            /// These fragments are joined into prompts: SeleteMultiExtents shows "区域的第一个角点:" for
            /// the first rectangle and "选择区域的第一个角点 (回车结束):" afterwards, while SelectEntitys adds
            /// BUTTON_TEXT_SEL and BUTTON_TEXT_FINISH only on its first pick.
            /// </summary>
            internal const string BUTTON_TEXT_SEL = "选择";
            internal const string BUTTON_TEXT_REGION_FIRST_POINT = "区域的第一个角点";
            internal const string BUTTON_TEXT_REGION_SECOND_POINT = "指定区域的第二个角点:";
            internal const string BUTTON_TEXT_FINISH = "(回车结束)";
            internal const string BUTTON_TEXT_REGION_END = ":";
        }

        /// <summary>
        /// 外部引用表的列
        /// </summary>
        internal enum xrefTableFields
        {
            /// <summary>
            /// Members take values in declaration order, so xref_guid is 0 and col_docstate_id is
            /// 16 when cast to int.
            /// </summary>
            xref_guid,
            parent_xref_name,
            xref_level,
            xref_name,
            filename,
            fullpath,
            relativepath,
            loaded_status,
            xref_blockrecord_handle,
            xref_blockrecord_objectid,
            refblock_object_id,
            HostDwg_XrefBlockReference_Handle,
            XYOffsetChanged,
            ZOffsetChanged,
            side_id,
            col_designstate_id,
            col_docstate_id
        }

        /// <summary>
        /// 取消命令调用
        /// </summary>
        public static void Cancel()
        {
            // Non-forcible cancel: Escape is posted only while AutoCAD reports that it is not
            // quiescent.
            Cancel(false);
        }
        /// <summary>
        /// 取消命令调用
        /// </summary>
        public static void Cancel(bool forcible)
        {
            // Does nothing while the application is exiting, so no window lookup or keystroke is
            // aimed at a closing host.
            if (CadApp.s_isExitApplication) return;
            // Monitor locks are re-entrant for the owning thread, so a caller that already holds
            // this same object on the same thread does not block here.
            lock (DwgLocker.GetGlobalLocker())
            {
                try
                {
                    // IsQuiescent is true when AutoCAD is idle with no active command; passing
                    // forcible posts Escape regardless of that state.
                    AcadState state = CadApp.s_CadApp.GetAcadState();
                    if (!state.IsQuiescent || forcible)
                    {
                        // The walk down from the main frame is fixed: first the child titled
                        // "AfxFrameOrView4210s", then the first child at each of four further
                        // levels; the deepest handle found receives the keystrokes.
                        IntPtr ptMainWindow = GetMainWindowHandle();
                        IntPtr ptMidWindow = IntPtr.Zero;

                        //根据主窗口的句柄，查到AfxFrameOrView42d句柄，其是个isChild属性
                        ptMidWindow = FindWindowEx(ptMainWindow, IntPtr.Zero, null, "AfxFrameOrView4210s");

                        //根据该子窗口的句柄，向下查到AfxWndD子窗口，焦点在此
                        IntPtr ptChild_1 = FindWindowEx(ptMidWindow, IntPtr.Zero, null, null);

                        // Each step passes IntPtr.Zero as childAfter and null for both class and
                        // title, so FindWindowEx returns the first child of the previous handle.
                        IntPtr ptChild_2 = FindWindowEx(ptChild_1, IntPtr.Zero, null, null);

                        IntPtr ptChild_3 = FindWindowEx(ptChild_2, IntPtr.Zero, null, null);

                        IntPtr ptChild_4 = FindWindowEx(ptChild_3, IntPtr.Zero, null, null);

                        // Send the Escape key.
                        PostMessage(ptChild_4, WM_KEYDOWN, (int)Keys.Escape, 0);
                        // Posting both key-down and key-up delivers one complete Escape press to
                        // the target window.
                        PostMessage(ptChild_4, 0x0101, (int)Keys.Escape, 0);
                        // PostMessage only queues the messages, so this short sleep gives AutoCAD
                        // time to process the Escape before the caller continues.
                        Thread.Sleep(30);
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Two passes because backing out of a nested command or prompt in AutoCAD can take more
        /// than one Escape; each pass still fires only while AutoCAD is busy.
        /// </summary>
        public static void DoCancel()
        {
            Cancel();
            Cancel();
        }

        /// <summary>
        /// 等待队列完成
        /// </summary>
        public static void Wait()
        {
            // Cancels, then waits for AutoCAD to become idle and cancels again; the break inside
            // the loop means it sleeps at most one 500 ms interval, even if AutoCAD is still busy
            // afterwards.
            Cancel();
            lock (DwgLocker.GetGlobalLocker())
            {
                // With no documents open, the state is not polled at all.
                if (CadApp.s_CadApp.Documents.Count > 0)
                {
                    while (!CadApp.s_CadApp.GetAcadState().IsQuiescent)
                    {
                        Thread.Sleep(500);
                        break;
                    }
                }
            }

            Cancel();
        }

        public static void SwitchToThisWindow()
        {
        }

        /// <summary>
        /// A null className or windowTitle matches any class or title.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "FindWindowEx")]
        public static extern IntPtr FindWindowEx(IntPtr parentHandle, IntPtr childAfter, string className, string windowTitle);

        /// <summary>
        /// PostMessage returns immediately without waiting for the target window; a nonzero result
        /// means the message was queued.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "PostMessage")]
        public static extern int PostMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

        [DllImport("user32.dll", EntryPoint = "ShowWindow")]
        private static extern bool ShowWindow(IntPtr hWnd, uint nCmdShow);

        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
        private static extern int SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "SwitchToThisWindow")]
        private static extern void SwitchToThisWindow(IntPtr hWnd, bool fAltTab);

        public const string c_CheckedFlag = "√";

        #endregion

        #region CAD操作函数

        /// <summary>
        /// Raised only while Close is closing a document and cleared in its finally block; other
        /// code reads it through IsAutoClosing.
        /// </summary>
        static volatile bool s_isAutoClosing = false;
        public static bool IsAutoClosing { get { return s_isAutoClosing; } }

        /// <summary>
        /// s_locker2 guards s_opening; s_openFilePath is written under it but read without it,
        /// relying on the volatile field.
        /// </summary>
        static object s_locker2 = new object();
        /// <summary>
        /// Paths of OpenDocument calls still in progress; each call adds its path before the lookup
        /// and removes it in finally, so a path appears once per concurrent call.
        /// </summary>
        static volatile List<string> s_opening = new List<string>();
        /// <summary>
        /// Last path passed to OpenDocument; it is not cleared when the open finishes, so
        /// OpenDwgFilePath keeps returning the latest request.
        /// </summary>
        static volatile string s_openFilePath = "";
        /// <summary>
        /// 正在打开的文件个数
        /// </summary>
        public static int OpeningCount { get { lock (s_locker2) { return s_opening.Count; } } }
        /// <summary>
        /// 打开文件中的一个文件，用于CloseDwg时状态重置
        /// </summary>
        public static string OpenDwgFilePath { get { return s_openFilePath; } }

        /// <summary>
        /// 激活指定文档，有切换操作，需要锁和Wait
        /// </summary>
        /// <param name="acadDoc"></param>
        public static void SetActivate(AcadDocument acadDoc)
        {
            // A null document is ignored.
            if (acadDoc != null)
            {
                lock (DwgLocker.GetGlobalLocker())
                {
                    // Switching the active document happens under the global lock so it does not
                    // interleave with other document operations.
                    acadDoc.Activate();
                }
            }
        }

        /// <summary>
        /// 激活指定文档，有切换操作，需要锁和Wait
        /// </summary>
        /// <param name="dwgFilePath"></param>
        public static void ActivateDocument(string dwgFilePath)
        {
            // Only already-open documents are activated; when the lookup returns null, nothing is
            // opened.
            var acadDoc = DwgHelper.GetAcadDocument(dwgFilePath);
            if (acadDoc != null)
            {
                SetActivate(acadDoc);
            }
        }


        /// <summary>
        /// 正在打开的文件列表
        /// 容纳第一次加载文件列表,用于避免第一个dwg未打开完成,第二、三、四...dwg请求打开等待;
        /// </summary>
        static List<string> sl_DocumentOpen = new List<string>();

        /// <summary>
        /// Guards sl_DocumentOpen for the *2 methods; entries are stored lower-cased, so "A.DWG"
        /// and "a.dwg" count as one path.
        /// </summary>
        static object sl_locker = new object();

        public static bool OpenDocument(string dwgFilePath)
        {
            // Opens read-write by default.
            return OpenDocument(dwgFilePath, false);
        }
        /// <summary>
        /// 打开DWG文件
        /// </summary>
        /// <param name="dwgFilePath">文件名</param>
        /// <returns>是否打开成功</returns>
        /// <remarks>
        /// bool isReadOnly，打开dwgfiledwgconverter.dwg时用，dwg版本大于AC1027、2013版时，有弹出对话框选择Read Only；
        /// </remarks>
        public static bool OpenDocument(string dwgFilePath, bool isReadOnly)
        {
            // Both checks run before any cancel or lock; either failure returns false without
            // touching AutoCAD.
            if (!File.Exists(dwgFilePath)) return false;
            if (!DwgHelper.IsDWGFile(dwgFilePath)) return false;
            // Drop any pending command and let AutoCAD settle before the open starts.
            DoCancel();
            Wait();
            try
            {
                // Register the path as in flight; OpeningCount stays raised for the whole call and
                // drops in finally on every outcome, including exceptions.
                lock (s_locker2)
                {
                    s_openFilePath = dwgFilePath;
                    s_opening.Add(dwgFilePath);
                }

                // An already-open document is only activated; it is not reopened, and isReadOnly
                // has no effect in that case.
                var doc = DwgHelper.GetAcadDocument(dwgFilePath);
                if (doc == null)
                {
                    lock (DwgLocker.GetGlobalLocker())
                    {
                        // The third argument of Documents.Open is the password; null supplies
                        // none.
                        doc = CadApp.s_CadApp.Documents.Open(dwgFilePath, isReadOnly, null);
                    }
                    if (doc != null)
                    {
                        // Give AutoCAD time to finish loading the new document before returning.
                        Wait();
                    }
                }
                else
                {
                    SetActivate(doc);
                }

                // Returns true whenever no exception occurred, including when the document was
                // only activated.
                return true;
            }
            catch (System.Exception error)
            {
                // Every failure is logged first; the message shown depends on whether
                // DwgHelper.CheckIsEducation recognizes the file.
                Log.Write(error);

                try
                {
                    bool isEducationReadOnly = false;
                    if (DwgHelper.CheckIsEducation(dwgFilePath, out isEducationReadOnly))
                    {
                        BIMHelper.ShowMessage("\n\n该文件为教育样本轮廓文件；\n\nAutoCAD不能加载该类型的文件。");
                    }
                    else
                    {
                        BIMHelper.ShowMessage("\n\n文件可能打开发生错误！\n\n打开AutoCAD获取真正错误提示！");
                        // For other errors, the folder containing the drawing is opened in Windows
                        // Explorer so the user can open the file in AutoCAD directly.
                        Process.Start(Path.GetDirectoryName(dwgFilePath));
                    }
                }
                catch { }
                // False for any exception raised by the lookup or the open.
                return false;
            }
            finally
            {
                lock (s_locker2)
                {
                    // List.Remove takes out one occurrence, so concurrent opens of the same path
                    // each remove only their own entry.
                    s_opening.Remove(dwgFilePath);
                }
            }
        }
        /// <summary>
        /// Checks only the registry filled by SetDocumentOpen2; it is independent of which
        /// documents AutoCAD actually has open.
        /// </summary>
        public static bool IsDocumentOpen2(string dwgFilePath)
        {
            lock (sl_locker)
            {
                dwgFilePath = dwgFilePath.ToLower();
                return (sl_DocumentOpen.Contains(dwgFilePath));
            }
        }
        public static void SetDocumentOpen2(string dwgFilePath)
        {
            lock (sl_locker)
            {
                dwgFilePath = dwgFilePath.ToLower();
                // A path already registered is not added twice.
                if (!sl_DocumentOpen.Contains(dwgFilePath))
                {
                    sl_DocumentOpen.Add(dwgFilePath);
                }
            }
        }
        public static void RemoveDocumentOpen2(string dwgFilePath)
        {
            lock (sl_locker)
            {
                dwgFilePath = dwgFilePath.ToLower();
                // Removing a path that was never registered does nothing.
                if (sl_DocumentOpen.Contains(dwgFilePath))
                {
                    sl_DocumentOpen.Remove(dwgFilePath);
                }
            }
        }

        /// <summary>
        /// 文档是否已经打开
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <returns></returns>
        public static bool IsDocumentOpen(string dwgFilePath)
        {
            // Unlike IsDocumentOpen2, this asks AutoCAD itself whether a document with this path
            // is loaded.
            lock (DwgLocker.GetGlobalLocker())
            {
                return (DwgHelper.GetAcadDocument(dwgFilePath) != null);
            }
        }

        /// <summary>
        /// CAD中文档的个数
        /// </summary>
        public static int DocumentCount
        {
            get
            {
                lock (DwgLocker.GetGlobalLocker())
                {
                    // Returns the number of paths registered through SetDocumentOpen2, not the
                    // size of AutoCAD's Documents collection.
                    return sl_DocumentOpen.Count;
                }
            }
        }

        public static bool NewDocument(string dwgNewFilePath)
        {
            // A null template sends NewDocument into its default acad.dwt lookup.
            return NewDocument(dwgNewFilePath, null);
        }
        /// <summary>
        /// 通过 dwt 文件创建新的 dwg 文件 
        /// </summary>
        public static bool NewDocument(string dwgNewFilePath, string dwtFilePath)
        {
            DoCancel();
            lock (DwgLocker.GetGlobalLocker())
            {
                // An empty target path returns false before anything is created.
                if (string.IsNullOrEmpty(dwgNewFilePath)) return false;
                if (File.Exists(dwgNewFilePath))
                {
                    // Only an explicit No stops here; any other answer continues to the save.
                    DialogResult o_ds = BIMHelper.ShowQuestion("\n\n 该文件已存在;\n\n是否替换该文件？");
                    if (o_ds == DialogResult.No) return false;
                }

                // If the target path is already open in AutoCAD, the else branch shows a message
                // and returns false.
                var doc = DwgHelper.GetAcadDocument(dwgNewFilePath);
                if (doc == null)
                {
                    // Template lookup order: the caller's dwt, then acad.dwt under CadApp.CadPath,
                    // then acad.dwt under the folder that BIMHelper.GetCadPathFromRegedit stores
                    // in s_localRootFolder; if none of these exists, dwtFilePath is passed to
                    // Documents.Add unchanged.
                    if (string.IsNullOrEmpty(dwtFilePath))
                    {
                        string path = Path.Combine(CadApp.CadPath, "acad.dwt");
                        if (File.Exists(path))
                        {
                            dwtFilePath = path;
                        }
                    }

                    {
                        if (string.IsNullOrEmpty(dwtFilePath))
                        {
                            BIMHelper.GetCadPathFromRegedit();
                            if (!string.IsNullOrEmpty(BIMHelper.s_localRootFolder))
                            {
                                string path = Path.Combine(BIMHelper.s_localRootFolder, "acad.dwt");
                                if (File.Exists(path))
                                {
                                    dwtFilePath = path;
                                }
                            }
                        }

                        {
                            // A new drawing is created from the template and written to the target
                            // path with SaveAs; the new document is not closed here.
                            doc = CadApp.s_CadApp.Documents.Add(dwtFilePath);
                            doc.SaveAs(dwgNewFilePath, Type.Missing, Type.Missing);
                        }
                        // True after the save; exceptions from Add or SaveAs reach the caller
                        // because nothing here catches them.
                        return true;
                    }
                }
                else
                {
                    BIMHelper.ShowMessage("\n\n 该文件已经打开; \n\n尝试关闭后，请用程序打开!");
                    return false;
                }
            }
        }

        /// <summary>
        /// Writes a new DWG file without opening a document in the editor: a side database
        /// optionally reads a template, then is saved in the version returned by
        /// DwgHelper.GetFileSaveVersion; the using block disposes it even if SaveAs throws.
        /// </summary>
        public static void NewDatabase(string saveFilePath, string dwtFilePath)
        {
            using (var db = new Database())
            {
                // With an empty or missing template path, the database is saved as constructed.
                if (!string.IsNullOrEmpty(dwtFilePath) && File.Exists(dwtFilePath))
                {
                    // FileShare.Read lets others read the template while it is open, true allows
                    // code-page conversion, and null means no password.
                    db.ReadDwgFile(dwtFilePath, FileShare.Read, true, null);
                }
                var saveVersion = DwgHelper.GetFileSaveVersion();
                db.SaveAs(saveFilePath, saveVersion);
            }
        }

        /// <summary>
        /// 发送命令
        /// </summary>
        /// <param name="cmd"></param>
        public static void SendCommand(string cmd)
        {
            // Returns at once during exit; an empty cmd returns inside the lock, but only after
            // DoCancel has already run.
            if (CadApp.s_isExitApplication) return;
            DoCancel();
            lock (DwgLocker.GetGlobalLocker())
            {
                if (string.IsNullOrEmpty(cmd)) return;

                // With no document open, Documents.Add(null) creates a new drawing so the command
                // has a target; otherwise the active document receives it.
                var doc = CadApp.s_CadApp.Documents.Count == 0 ? CadApp.s_CadApp.Documents.Add(null) : CadApp.s_CadApp.ActiveDocument;
                if (doc != null)
                {
                    // One more cancel right before sending, so the command is not typed into a
                    // prompt that is still active.
                    Cancel();
                    string protectString = "\n";
                    // The trailing newline acts as Enter so AutoCAD runs the command; for example
                    // "REGEN" is sent as "REGEN\n", while "ZOOM E\n" is sent unchanged.
                    if (!cmd.EndsWith(protectString)) cmd += protectString;
                    doc.SendCommand(cmd);
                }
            }
        }
        /// <summary>
        /// Per-file variant: locks the file's own locker, and sends nothing when that document is
        /// not open, with no fallback to the active document.
        /// </summary>
        public static void SendCommand(string dwgFilePath, string cmd)
        {
            if (CadApp.s_isExitApplication) return;
            DoCancel();
            lock (DwgLocker.GetGlobalLocker(dwgFilePath))
            {
                if (string.IsNullOrEmpty(cmd)) return;

                var doc = DwgHelper.GetAcadDocument(dwgFilePath);
                if (doc != null)
                {
                    Cancel();
                    string protectString = "\n";
                    if (!cmd.EndsWith(protectString)) cmd += protectString;
                    doc.SendCommand(cmd);
                }
            }
        }

        /// <summary>
        /// 判断已打开文件是否被修改过
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <returns></returns>
        public static bool CheckIsChanged(string dwgFilePath)
        {
            // A document that is not open is reported as changed.
            var doc = DwgHelper.GetAcadDocument(dwgFilePath);
            if (doc != null)
            {
                return DwgHelper.CheckIsChanged(doc);
            }
            return true;
        }

        /// <summary>
        /// 保存AutoCAD打开文件，如果文档有更改则返回True，同时清除更改标记，否则返回False 
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <returns></returns>
        public static bool Save(string dwgFilePath)
        {
            // Returns true only after DwgHelper.Save completes; unchanged or unopened documents
            // return false without saving, and if the save throws, the error is logged and the
            // result stays false because the flag is set after the save.
            bool hasChanged = false;
            lock (DwgLocker.GetGlobalLocker(dwgFilePath))
            {
                try
                {
                    var doc = DwgHelper.GetAcadDocument(dwgFilePath);
                    if (doc != null && DwgHelper.CheckIsChanged(doc))
                    {
                        DwgHelper.Save(doc);
                        hasChanged = true;
                    }
                }
                catch (System.Exception error)
                {
                    Log.Write(error);

                }
            }

            return hasChanged;
        }

        /// <summary>
        /// 得到当前文档的路径
        /// </summary>
        /// <returns></returns>
        public static string GetCurrentDwgPath()
        {
            // Null when no document is open or there is no active document; otherwise the active
            // document's full path.
            lock (DwgLocker.GetGlobalLocker())
            {
                string dwgPath = null;
                if (CadApp.s_CadApp.Documents.Count > 0)
                {
                    AcadDocument doc = CadApp.s_CadApp.ActiveDocument;
                    if (doc != null)
                    {
                        dwgPath = doc.FullName;
                    }
                }
                return dwgPath;
            }
        }

        public static List<string> GetCurrentDwgPaths()
        {
            List<string> fnList = new List<string>();
            lock (DwgLocker.GetGlobalLocker())
            {
                // Documents whose FullName is empty are skipped, so the list holds only named
                // paths.
                foreach (AcadDocument doc in CadApp.s_CadApp.Documents)
                {
                    if (!string.IsNullOrEmpty(doc.FullName))
                    {
                        fnList.Add(doc.FullName);
                    }
                }
            }
            return fnList;
        }

        /// <summary>
        /// 关闭文档
        /// </summary>
        /// <param name="dwgFilePath"></param>
        public static void Close(string dwgFilePath)
        {
            // Does nothing during exit or when the document is not open.
            if (CadApp.s_isExitApplication) return;
            lock (DwgLocker.GetGlobalLocker(dwgFilePath))
            {
                var doc = DwgHelper.GetAcadDocument(dwgFilePath);
                if (doc != null)
                {
                    try
                    {
                        DoCancel();
                        // The path is added to CadApp.s_NotCheckClose before closing and removed
                        // only if Close throws, so after a successful close the entry remains for
                        // whatever code reads that set.
                        CadApp.s_NotCheckClose.Add(dwgFilePath);
                        s_isAutoClosing = true;
                        // The first argument is SaveChanges: false, so unsaved changes are
                        // discarded.
                        doc.Close(false, null);
                        // Let AutoCAD settle after the document closes.
                        Wait();
                    }
                    catch (Exception)
                    {
                        CadApp.s_NotCheckClose.Remove(dwgFilePath);
                    }
                    finally
                    {
                        // The flag is cleared whether or not the close succeeded.
                        s_isAutoClosing = false;
                    }
                }
            }
        }

        /// <summary>
        /// 显示提示信息
        /// </summary>
        /// <param name="msg"></param>
        public static void WriteMessage(string msg)
        {
            lock (DwgLocker.GetGlobalLocker())
            {
                // Output to AutoCAD is serialized with the other calls under the global lock.
                CadApp.WriteMessage(msg);
            }
        }

        /// <summary>
        /// 判断DWG文件是否为只读，文档未打开时返回True
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <returns></returns>
        public static bool IsReadOnly(string dwgFilePath)
        {
            lock (DwgLocker.GetGlobalLocker(dwgFilePath))
            {
                // Defaults to true, so a document that is not open is reported as read-only.
                bool isReadOnly = true;
                var doc = DwgHelper.GetAcadDocument(dwgFilePath);
                if (doc != null)
                {
                    isReadOnly = doc.ReadOnly;
                }
                return isReadOnly;
            }
        }

        /// <summary>
        /// 要操作、保证串行
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <returns></returns>
        public static object SelectPoint(string dwgFilePath)
        {
            // Uses the default prompt "选择第一点".
            return SelectPoint(dwgFilePath, "选择第一点");
        }
        public static object SelectPoint(string dwgFilePath, string text)
        {
            DoCancel();
            lock (DwgLocker.GetGlobalLocker(dwgFilePath))
            {
                var doc = DwgHelper.GetAcadDocument(dwgFilePath);
                if (doc == null)
                {
                    // If the path is not open, the user picks in the active document instead.
                    doc = CadApp.s_CadApp.ActiveDocument;
                }
                SwitchToThisWindow();
                object missing = Type.Missing;
                try
                {
                    // Type.Missing as the base point means no rubber-band line from a previous
                    // point; on success the picked point, an array of three doubles, replaces
                    // missing, while on failure (for example the user pressing Escape) the method
                    // returns Type.Missing, which callers can test for.
                    missing = doc.Utility.GetPoint(missing, text);

                    // Cancel runs only after a successful pick; a throwing prompt skips it.
                    Cancel();
                }
                catch { }

                return missing;
            }
        }
        /// <summary>
        /// 要操作、保证串行
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <param name="startPoint"></param>
        /// <param name="endPoint"></param>
        /// <returns></returns>
        public static bool SelectCornerPoint(string dwgFilePath, out object startPoint, out object endPoint)
        {
            return SelectCornerPoint(dwgFilePath, "选择第一点", "选择对角点", out startPoint, out endPoint);
        }
        /// <summary>
        /// 要操作、保证串行
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <param name="startPoint"></param>
        /// <param name="endPoint"></param>
        /// <returns></returns>
        public static bool SelectCornerPoint(string dwgFilePath, string text1, string text2, out object startPoint, out object endPoint)
        {
            // The result becomes false only when a prompt throws; a missing document returns false
            // earlier.
            bool result = true;
            DoCancel();
            startPoint = null;
            endPoint = null;
            lock (DwgLocker.GetGlobalLocker(dwgFilePath))
            {
                var doc = CadApp.s_CadApp.ActiveDocument;
                // With a path, OpenDocument opens or activates it inside this lock, which also
                // runs its DoCancel and Wait; if that fails the lookup gives null and the method
                // returns false. Without a path, the active document is used.
                if (!string.IsNullOrEmpty(dwgFilePath))
                {
                    OpenDocument(dwgFilePath);
                    doc = DwgHelper.GetAcadDocument(dwgFilePath);
                }
                if (doc == null)
                {
                    return false;
                }
                SwitchToThisWindow();
                startPoint = Type.Missing;
                try
                {
                    // GetCorner draws a rectangle from startPoint; if the first prompt succeeds
                    // but the second throws, startPoint keeps the picked point, endPoint stays
                    // null, and the result is false.
                    startPoint = doc.Utility.GetPoint(startPoint, text1);
                    endPoint = doc.Utility.GetCorner(startPoint, text2);
                }
                catch
                {
                    result = false;
                }

                // Cancels after both success and failure so no prompt is left pending.
                Cancel();
            }

            return result;
        }

        /// <summary>
        /// 要操作、保证串行
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <param name="selExtents"></param>
        /// <returns></returns>
        public static bool SeleteMultiExtents(string dwgFilePath, ref List<DwgExtents> selExtents)
        {
            // The method always returns true; the rectangles collected in selExtents are the real
            // output, and the caller's list is replaced, not appended to.
            bool result = true;
            DoCancel();
            lock (DwgLocker.GetGlobalLocker(dwgFilePath))
            {
                if (!string.IsNullOrEmpty(dwgFilePath))
                {
                    OpenDocument(dwgFilePath);
                }

                int index = 0;
                object startPoint = null;
                object endPoint = null;
                selExtents = new List<DwgExtents>();
                // Each SelectCornerPoint call collects one rectangle; the loop ends as soon as a
                // call returns false, which happens when either prompt throws, for example on
                // Enter or Escape.
                while (
                    SelectCornerPoint(dwgFilePath,
                    (index > 0 ? wToolBar.BUTTON_TEXT_SEL : "") + wToolBar.BUTTON_TEXT_REGION_FIRST_POINT +
                    (index > 0 ? " " + wToolBar.BUTTON_TEXT_FINISH : "") + wToolBar.BUTTON_TEXT_REGION_END, wToolBar.BUTTON_TEXT_REGION_SECOND_POINT,
                    out startPoint, out endPoint))
                {
                    if (startPoint != null && endPoint != null)
                    {
                        index++;
                        DwgExtents extents = new DwgExtents();
                        // The `as` casts store null in StartPoint or EndPoint if AutoCAD returns
                        // something other than a double[].
                        extents.StartPoint = startPoint as double[];
                        extents.EndPoint = endPoint as double[];
                        selExtents.Add(extents);
                    }
                    else break;
                }
            }

            return result;
        }

        /// <summary>
        /// Handle is a hexadecimal string, so "2A3" becomes 2*256 + 10*16 + 3 = 675; a non-text
        /// pick or no pick returns 0.
        /// </summary>
        public static long SelectTextHandle(string dwgFilePath, string text)
        {
            AcadEntity res = SelectEntity(dwgFilePath, text);
            if (res is AcadMText || res is AcadText)
            {
                return Convert.ToInt64(res.Handle, 16);
            }
            return 0;
        }

        public static long GetSelectedHandle(string dwgFilePath)
        {
            // Same handle conversion, but based on the existing pickfirst selection rather than a
            // new prompt.
            AcadEntity res = GetSelectedEntity(dwgFilePath);
            if (res is AcadMText || res is AcadText)
            {
                return Convert.ToInt64(res.Handle, 16);
            }
            return 0;
        }

        /// <summary>
        /// 得到被选中的一个元素，不能同时选择多个
        /// </summary>
        /// <returns></returns>
        public static AcadEntity GetSelectedEntity(string dwgFilePath)
        {
            // Uses the managed Document from DwgHelper.GetArxDocument and reads the current
            // selection without DoCancel or a lock, so the user is never prompted.
            Document doc;

            ObjectId[] ds;
            if (CadApp.s_isExitApplication) return null;

            doc = DwgHelper.GetArxDocument(dwgFilePath);
            if (doc == null)
            {
                return null;
            }

            // SelectImplied returns the pickfirst set; Value is null when nothing is selected.
            var selRes = doc.Editor.SelectImplied();
            if (selRes.Value != null)
            {
                ds = selRes.Value.GetObjectIds();
            }
            else return null;
            // Only a selection of exactly one object counts; zero or several objects give null.
            if (ds != null && ds.Length == 1)
            {
                DBObject dBObject = DwgHelper.GetDBObject(doc.Database, ds[0]);
                // Erased objects are rejected, and the remaining object is converted back into a
                // COM entity.
                if (dBObject != null && !dBObject.IsErased)
                {
                    return DwgHelper.GetAcadEntity(dBObject);
                }
            }
            return null;
        }

        public static AcadEntity SelectEntity(string dwgFilePath, string text)
        {
            // entRes stays null when the prompt fails, so the final cast returns null.
            object entRes = null;
            object objPtRes = null;
            DoCancel();

            lock (DwgLocker.GetGlobalLocker(dwgFilePath))
            {
                var doc = DwgHelper.GetAcadDocument(dwgFilePath);
                if (doc == null)
                {
                    doc = CadApp.s_CadApp.ActiveDocument;
                }
                SwitchToThisWindow();
                try
                {
                    // The target is activated before prompting; GetEntity outputs both the picked
                    // entity and the pick point, and only the entity is used. Errors such as a
                    // cancelled prompt are logged.
                    SetActivate(doc);
                    doc.Utility.GetEntity(out entRes, out objPtRes, text);
                }
                catch (Exception error) { Log.Write(error); }
                // Runs after both success and failure so the prompt does not stay active.
                Cancel();
            }
            return entRes as AcadEntity;
        }

        /// <summary>
        /// 选择单\多个实体
        /// </summary>
        /// <returns></returns>
        public static List<AcadEntity> SelectEntitys(string dwgFilePath, string selText)
        {
            List<AcadEntity> entitys = new List<AcadEntity>();
            AcadEntity entity;

            if (!string.IsNullOrEmpty(dwgFilePath))
            {
                // The document is opened or activated once, before the loop starts.
                OpenDocument(dwgFilePath);
            }

            while (true)
            {
                // With selText "实体", the first pick shows "选择实体(回车结束):" and later picks show
                // "\n实体:".
                string msg = entitys.Count > 0 ? ("\n" + selText) : (wToolBar.BUTTON_TEXT_SEL +
                    selText + wToolBar.BUTTON_TEXT_FINISH);
                entity = SelectEntity(dwgFilePath, msg + wToolBar.BUTTON_TEXT_REGION_END);

                // A null result, meaning nothing was picked or the prompt failed, ends the
                // selection.
                if (entity == null) break;

                // Picking an entity already in the list also ends the loop, and it is not added a
                // second time.
                if (entitys.Contains(entity))
                {
                    break;
                }
                else
                {
                    entitys.Add(entity);
                }
            }
            // May be empty if the first pick returns nothing.
            return entitys;
        }
        #endregion
    }
}
