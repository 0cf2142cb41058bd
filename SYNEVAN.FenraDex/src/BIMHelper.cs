/*
 * Static helper for the CAD-hosted design client. It holds shared constants (config keys, column
 * names, prompt texts, Win32 message ids), folder paths and config-backed switches that are
 * computed on first use, user32 interop declarations, and message-box wrappers. Most switches read
 * BIMConfig.GetBIMValue on every access; a few cache their first non-empty value in static fields
 * for the life of the process. The version checks chain through overloads to a few methods that
 * hash the local file with FileService.ComputeFileAbstract and compare it, ignoring case, with the
 * server abstract from DataUtility or a file DataRow. Barcode creation gets a code from
 * DataUtility, renders it as a bmp under TempDirectory and records it per file ID in
 * s_BarCodeList.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace SYNEVAN.FenraDex
{
    public partial class BIMHelper
    {
        public const string c_tmpFtpPath = "临时文件夹";
        public const string c_SubmitFile = "提交更新";
        const string c_Catalog = "Catalog";

        /// <summary>
        /// Caches for the lazily computed properties below. Each getter treats null or empty as not
        /// yet loaded and keeps the first non-empty value until the process ends, so later config
        /// edits are not seen.
        /// </summary>
        static string s_dllDirectory;
        static string s_designDirectory;
        static string s_designCoreVersion;
        static string s_signLayer;
        static string s_printSignLayer;

        /// <summary>
        /// Standard user32 message and system-command ids, passed as Msg to the SendMessage and
        /// PostMessage declarations below. The receiving window reads these exact numbers, so they
        /// must not change.
        /// </summary>
        public const int WM_SETICON = 128;
        public const int WM_SYSCOMMAND = 274;
        public const int SC_MINIMIZE = 61472;
        public const int SC_MAXIMIZE = 61488;
        public const int SC_NEXTWINDOW = 61504;
        public const int SC_PREVWINDOW = 61520;
        public const int BM_GETCHECK = 240;
        public const int BM_SETCHECK = 241;
        public const int CB_SETCURSEL = 334;
        public const int CB_GETCOUNT = 326;
        public const int CB_GETCURSEL = 327;
        public const int WM_SETTEXT = 12;
        public const int WM_GETTEXT = 13;
        public const int WM_CLICK = 245;
        public const int WM_CLOSE = 16;
        public const int WM_USER = 1024;
        /// <summary>
        /// Equals WM_USER + 10 (1024 + 10), which places it in the range Windows leaves for
        /// application-defined messages.
        /// </summary>
        public const int WM_ExecuteJavaScript = 1034;
        /// <summary>
        /// Shared index and lock object. Code that changes the index from more than one thread
        /// should hold s_ezbrowser_wm_lock while it does so.
        /// </summary>
        public static int s_ezbrowser_wm_js_index;
        public static object s_ezbrowser_wm_lock = new object();
        const string c_MessageCaption = "协同提示";
        /// <summary>
        /// Maps a file ID to the last barcode CreateNewBarCode made for it; a later call for the
        /// same file replaces the entry. It is a plain Dictionary with no locking here.
        /// </summary>
        public static Dictionary<int, string> s_BarCodeList = new Dictionary<int, string>();
        static object s_syncObject = new object();
        static bool mm;
        const string c_CompareDwgTitle = "图纸比对";
        const string c_CompareDwgPrompt = "选择要比对的DWG文件";
        internal static string s_cadAppFolder;
        internal static string s_localRootFolder;
        internal static string s_roamableRootFolder;
        /// <summary>
        /// Characters Windows does not allow in file names. s_InvalidChars holds the same
        /// characters as an array, for use with calls such as IndexOfAny.
        /// </summary>
        private const string c_InvalidChars = "/\\:*?\"<>|";
        private static bool s_compressedFile;
        private static object s_gzipLock;
        public const int c_CompressLevel = 3;
        internal static char[] s_InvalidChars = c_InvalidChars.ToCharArray();
        internal const string s_FenraDexServiceName = "FenraDex.Service.exe";
        internal static string s_fileTypes;
        private static string s_dataDictionaryDirectory;
        internal const string BIM_LAST_PROJECT_GUID = "BIM_LAST_PROJECT_GUID";
        internal const string BIM_LAST_PROJECT_NAME = "BIM_LAST_PROJECT_NAME";
        internal const string BIM_LAST_PROJECT_CODE = "BIM_LAST_PROJECT_CODE";
        /// <summary>
        /// Bound at compile time to DataUtility.PropertySignName_Col, so both names always refer to
        /// the same column text.
        /// </summary>
        internal const string ColumnName_LayerFilePath = DataUtility.PropertySignName_Col;
        internal const string ColumnName_DataSource = "DataSource";
        internal const string REF_PATH_OLD_PREFIX = "REF_PATH_OLD_PREFIX";
        internal const string RemarkStr = "备注";
        internal const string SignDrawerBlockName = "SignDrawerBlockName";
        internal const string SignFontName = "宋体";
        internal const string LB_KEY = "LB_KEY";
        internal const string ShouDongXingExtName = ".sdx";
        internal const string FileExtension_zip = ".zip";
        internal const string fieldname_id = "FileID";
        /// <summary>
        /// CAD宿主进程名
        /// </summary>
        internal const string hostSoft = "acad";
        /// <summary>
        /// 为真时不切换项目
        /// </summary>
        internal static bool IsParsell;

        /// <summary>
        /// 提示文字
        /// </summary>
        internal static class EditorResource
        {
            internal const string CommunicationWithServer = "正在与服务器通讯...";
            internal const string TryToGetXrefRows = "正在获取外部引用...";
            /// <summary>
            /// Format string with two placeholders, so string.Format needs two arguments for it.
            /// </summary>
            internal const string DbXrefHiddenByOther = "此外部引用已被{0}隐藏，{1}";
            internal const string ImActor = "请与其联系";
            internal const string ThisExtRefIsInEditedWorkFlow = "此外部引用正在编辑流程中";
            internal const string ThisExtRefIsInCurrentEdited = "此外部引用正在被编辑";
            internal const string YouCanNotModifyIt = "不能修改";
            internal const string ItIsOldFileVersion = "本地文件不是最新版本";
            internal const string Click2Update = "点击更新";
            internal const string ThisExtRefIsNewest = "此外部引用已是最新版本";
            internal const string LocalFileLost = "本地文件丢失";
            internal const string ItIsNotInProject = "此文件不在项目中";
            internal const string ServerFileLost = "服务器文件丢失";
            internal const string ItIsNotLinkedToLocalMachine = "此文件未关联到本机";
            /// <summary>
            /// Needs one string.Format argument, the folder shown in the prompt.
            /// </summary>
            internal const string Recommend2UploadToFolder = "建议上传到目录：{0}";
            internal const string NeedUploadNewFile = "需要上传新文件";
            internal const string NeedUploadNewFile2 = "请先上传此文件";
            internal const string LocalFileIsMissing = "本地文件缺失";
            internal const string LocalFileIsOkButNeedUpdateParentRef = "本地文件正常，需要更新主图的引用";
            internal const string UnLinkTheXRef = "解除此外部引用";
            internal const string GetRefFilesFailMessageBox = "获取外部引用文件失败：";
            internal const string FileHistoryButMaybeNotAllFileName = "文件历史版本（可能不包含全部文件名）";
            internal const string DownloadingFail = "下载失败：";
        }

        /// <summary>
        /// 文件附加信息表的列名
        /// </summary>
        internal static class FileAdditional
        {
            internal const string ConfigFilePath = "ConfigFilePath";
            internal const string ProjectFilePath = "ProjectFilePath";
        }

        /// <summary>
        /// 文件表的列名
        /// </summary>
        internal static class FileTable
        {
            internal const string FilePath = "FilePath";
        }

        /// <summary>
        /// 是否在窗体设计器中
        /// </summary>
        public static bool IsDesignMode
        {
            // LicenseManager reports Designtime only while the WinForms designer hosts the form or
            // control, so code can skip runtime-only work such as CAD or service calls there.
            get { return System.ComponentModel.LicenseManager.UsageMode == System.ComponentModel.LicenseUsageMode.Designtime; }
        }

        /// <summary>
        /// 当前用户ID
        /// </summary>
        public static string USER_ID
        {
            // Returns the same WebService field as UserID below; both names give one value.
            get { return WebService.s_UserID; }
        }

        /// <summary>
        /// 当前项目ID
        /// </summary>
        public static string PROJECT_ID
        {
            get { return WebService.s_Proj_id; }
        }

        /// <summary>
        /// 当前项目GUID
        /// </summary>
        public static string GetCurrentProjectGuid()
        {
            // Returns null, not an empty string, when the project panel has not been created or
            // has no init info yet, so callers must handle null.
            return SYNEVAN.FenraDex.Forms.BIMProjectPanel.Instance != null && SYNEVAN.FenraDex.Forms.BIMProjectPanel.Instance.PrjInitInfo != null ? SYNEVAN.FenraDex.Forms.BIMProjectPanel.Instance.PrjInitInfo.PrjGuid : null;
        }

        public static void Sleep(int millisecondsTimeout)
        {
            // Blocks the calling thread; on the UI thread the window stops responding for the
            // whole timeout.
            System.Threading.Thread.Sleep(millisecondsTimeout);
        }

        /// <summary>
        /// 图纸是只有模型空间还是带有布局
        /// </summary>
        public static CADExt.SaveType GetModelAndPaperSpaceType(string dwgFilePath)
        {
            // Decides by count alone. Zero or one layout spaces give ModelOnly; two or more give
            // ModelSpaceAndLayouts.
            List<string> layouts = CADExt.DwgHelper.GetLayoutSpaces(dwgFilePath);
            return layouts.Count > 1 ? CADExt.SaveType.ModelSpaceAndLayouts : CADExt.SaveType.ModelOnly;
        }

        [DllImport("user32.dll", EntryPoint = "EnableWindow")]
        public static extern bool EnableWindow(IntPtr hWnd, bool bEnable);

        [DllImport("user32.dll", EntryPoint = "ShowWindow")]
        public static extern bool ShowWindow(IntPtr hWnd, uint nCmdShow);

        [DllImport("user32.dll", EntryPoint = "SetFocus")]
        public static extern IntPtr SetFocus(IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "FindWindow")]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll", EntryPoint = "FindWindowEx")]
        public static extern IntPtr FindWindowEx(IntPtr parentHandle, IntPtr childAfter, string className, string windowTitle);

        /// <summary>
        /// This overload and the next bind to the same SendMessage export and differ only in
        /// whether Msg is int or uint. For WM_GETTEXT the StringBuilder must already have enough
        /// capacity to take the text.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, StringBuilder lParam);
        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        public static extern int SendMessage(IntPtr hWnd, uint Msg, int wParam, StringBuilder lParam);

        [DllImport("user32.dll", EntryPoint = "PostMessage")]
        public static extern int PostMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

        /// <summary>
        /// Binds the ANSI SendMessageA entry point explicitly and passes lParam as a raw pointer.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessageA")]
        public static extern int SendMessageA(IntPtr hWnd, int Msg, int wParam, IntPtr lParam);

        public static string UserID
        {
            get
            {
                return WebService.s_UserID;
            }
        }

        /// <summary>
        /// DLL文件的文件夹
        /// </summary>
        public static string DllDirectory
        {
            get
            {
                // On first access this takes the folder of the loaded assembly file from
                // Assembly.Location and keeps it.
                if (string.IsNullOrEmpty(s_dllDirectory))
                {
                    Assembly assembly = Assembly.GetExecutingAssembly();
                    s_dllDirectory = Path.GetDirectoryName(assembly.Location);
                }
                return s_dllDirectory;
            }
        }

        /// <summary>
        /// 设计系统文件夹
        /// </summary>
        public static string DesignDirectory
        {
            get
            {
                if (string.IsNullOrEmpty(s_designDirectory))
                {
                    // Built on DllDirectory, so the design folder is always a subfolder of the
                    // folder that holds the DLL.
                    s_designDirectory = Path.Combine(DllDirectory, FenraDexame);
                }
                return s_designDirectory;
            }
        }
        public static string TempDirectory
        {
            get
            {
                // Not cached. Every access checks for the folder and creates it, so the path
                // exists on return unless Directory.CreateDirectory throws, for example when write
                // access is denied.
                string dirPath = Path.Combine(DesignDirectory, "temp");
                if (!Directory.Exists(dirPath))
                {
                    Directory.CreateDirectory(dirPath);
                }
                return dirPath;
            }
        }
        public static string TempDirectory2
        {
            get
            {
                // A second temp root. RemoveTempFiles clears only TempDirectory, so anything under
                // temp2, including subfolders from CreateTempSubDirectory, is left in place.
                string dirPath = Path.Combine(DesignDirectory, "temp2");
                if (!Directory.Exists(dirPath))
                {
                    Directory.CreateDirectory(dirPath);
                }
                return dirPath;
            }
        }
        public static string CreateTempSubDirectory()
        {
            // A new GUID for each call gives every caller its own empty folder, so parallel
            // operations cannot overwrite each other's files.
            string tempPath = Path.Combine(TempDirectory2, Guid.NewGuid().ToString());
            FileService.CreateDirectory(tempPath);
            return tempPath;
        }
        public static string GetTempFileName()
        {
            // Path.GetTempFileName creates an empty file in the system temp folder. Only its name
            // is reused here, under TempDirectory, so no file exists yet at the returned path.
            return Path.Combine(TempDirectory, Path.GetFileName(Path.GetTempFileName()));            
        }
        public static string ExistPrintingMsg
        {
            // Ends with CRLF so that a list of file names can be appended after it.
            get { return "已有正在打印的文件，请先完成：\r\n"; }
        }
        public static bool ExistPrintingForm
        {
            get
            {
                // The print form exposes a static Instance. A non-null value means a print window
                // is open.
                return SYNEVAN.FenraDex.CADExt.Forms.FrmPrint.Instance != null;
            }
        }

        /// <summary>
        /// PDF格式签名
        /// </summary>
        public static bool IsPdfSignUserTextInCad
        {
            get
            {
                // True only when the config value is exactly "1"; null, empty or any other text
                // gives false.
                return string.Equals(
                    BIMConfig.GetBIMValue("PdfSignUserTextInCad"), "1");
            }
        }

        /// <summary>
        /// Dwg格式签名
        /// </summary>
        public static bool IsDwgSignType
        {
            // The negation of IsPdfSignType, so an unset SignType counts as DWG signing.
            get { return !IsPdfSignType; }
        }

        /// <summary>
        /// PDF格式签名
        /// </summary>
        public static bool IsPdfSignType
        {
            get {
                // string.Equals compares ordinally, so only lowercase "pdf" matches; "PDF" or an
                // unset key gives false.
                return string.Equals(BIMConfig.GetBIMValue("SignType"), "pdf");
            }
        }
        /// <summary>
        /// 检查是否是PDF格式签名
        /// </summary>        
        public static bool CheckIsPdfSignType(string print_device_name)
        {
            // With no print device the answer is false whatever SignType says; otherwise the
            // config decides.
            if (string.IsNullOrEmpty(print_device_name))
            {
                return false;
            }
            else
            {
                return IsPdfSignType;
            }
        }

        /// <summary>
        /// 是否是本地备份(脱网点)模式
        /// </summary>        
        public static bool IsLocalDiskMode
        {
            get
            {
                // Any mode other than the net-disk constant, including a missing setting, counts
                // as local disk mode.
                return !string.Equals(BIMConfig.GetFenraDexMode(),
                        BIMConstant.FenraDexMode_NetDisk);
            }
        }
        /// <summary>
        /// 是否为共享磁盘(协同设计)模式
        /// </summary>        
        public static bool IsShareDiskMode
        {
            get
            {
                // Needs the project tab to be hidden, while IsShareDiskMode2 needs it shown, so
                // the two can never both be true.
                return !ShowProjectTab && string.Equals(BIMConfig.GetFenraDexMode(),
                        BIMConstant.FenraDexMode_ShareDisk);

            }
        }
        /// <summary>
        /// 是否为共享磁盘(脱网备份)模式(脱网-归档管理)
        /// </summary>        
        public static bool IsShareDiskMode2
        {
            get
            {
                return ShowProjectTab && string.Equals(
                    BIMConfig.GetFenraDexMode(), "shareDisk");
            }
        }
        public static void RemoveTempFiles()
        {
            // Any file or folder whose full path contains this text is skipped (case-insensitive).
            // Files under an open print job therefore survive the cleanup.
            string srtTips = "已有正在打印的文件";
            string dir = TempDirectory;
            if (Directory.Exists(dir))
            {
                // First pass covers files at every depth. The read-only flag is cleared before
                // each delete, and every delete sits in its own try, so a file that is locked or
                // in use does not stop the rest.
                string[] files = Directory.GetFiles(dir, "*.*", SearchOption.AllDirectories);
                foreach (string file in files)
                {
                    try
                    {
                        if ((file.IndexOf(srtTips, StringComparison.OrdinalIgnoreCase) > -1))
                        {
                            continue;
                        }
                        FileService.SetFileReadOnly(file, false);
                        FileService.DeleteFile(file);
                    }
                    catch
                    {
                        //do nothing
                    }
                }
                // Second pass deletes top-level subfolders recursively. The Exists check covers a
                // folder that disappears between listing and deletion.
                string[] dirs = Directory.GetDirectories(dir);
                foreach (string dir2 in dirs)
                {
                    try
                    {
                        if ((dir2.IndexOf(srtTips, StringComparison.OrdinalIgnoreCase) > -1))
                        {
                            continue;
                        }

                        if (Directory.Exists(dir2))
                        {
                            Directory.Delete(dir2, true);
                        }
                    }
                    catch
                    {
                        //do nothing
                    }
                }
            }
        }
        /// <summary>
        /// 简单校审机签 
        /// </summary>
        public static bool IsSimpleDcore
        {
            get
            {
                // Cached after the first read. A missing config value defaults to Version2, so
                // this is true unless config names another version.
                if (string.IsNullOrEmpty(s_designCoreVersion))
                {
                    s_designCoreVersion = BIMConfig.GetBIMValue("DesignCoreVersion");
                    if (string.IsNullOrEmpty(s_designCoreVersion))
                    {
                        s_designCoreVersion = BIMValueString.Version2;
                    }
                }
                return s_designCoreVersion == BIMValueString.Version2;
            }
        }

        /// <summary>
        /// 电子签名图层
        /// </summary>
        public static string SignLayer
        {
            get
            {
                if (string.IsNullOrEmpty(s_signLayer))
                {
                    // The config value wins. When it is unset, the built-in layer name is used and
                    // cached.
                    s_signLayer = BIMConfig.GetBIMValue("SignLayer");
                    if (string.IsNullOrEmpty(s_signLayer))
                    {
                        s_signLayer = "签署区";
                    }
                }
                return s_signLayer;
            }
        }
        /// <summary>
        /// 电子签字打印图层
        /// </summary>
        public static string PrintSignLayer
        {
            get
            {
                if (string.IsNullOrEmpty(s_printSignLayer))
                {
                    s_printSignLayer = BIMConfig.GetBIMValue("PrintSignLayer");
                    if (string.IsNullOrEmpty(s_printSignLayer))
                    {
                        // The default is the signature layer text followed by the "_打印" suffix,
                        // used when config gives no PrintSignLayer.
                        s_printSignLayer = "电子签字" + "_打印";
                    }
                }
                return s_printSignLayer;
            }
        }
        public static bool ShowProjectTab
        {
            get
            {
                // True only once the project panel exists and has its design page. Several mode
                // and project checks in this class depend on it.
                return
                     SYNEVAN.FenraDex.Forms.BIMProjectPanel.Instance != null
                && SYNEVAN.FenraDex.Forms.BIMProjectPanel.Instance.DesignPage != null;
            }
        }
        /// <summary>
        /// 是否是当前项目
        /// </summary>
        public static bool IsCurrProjectFile
        {
            get
            {
                // Uses the path of the drawing now active in CAD. See CheckIsCurrProjectFile for
                // how an empty path is treated.
                string dwgFilePath = CADExt.CadUtility.GetCurrentDwgPath();
                return CheckIsCurrProjectFile(dwgFilePath);
            }
        }
        public static bool isEmptyProjectFile
        {
            get {

                string dwgFilePath = CADExt.CadUtility.GetCurrentDwgPath();
                // True when CAD reports no current drawing path (null or empty).
                return string.IsNullOrEmpty(dwgFilePath);
            }
        }
        /// <summary>
        /// 检查是否是当前项目
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <returns></returns>
        public static bool CheckIsCurrProjectFile(string dwgFilePath)
        {
            // s_HasTopPrintMenus has three states: -1 not yet known, 0 none, 1 found. It is set
            // once, and only when the top-menu table is loaded and has a ui_text column; otherwise
            // it stays -1 and the next call tries again. Example: tab shown and flag 0 returns
            // true for any path, even null. Tab shown and flag 1 returns false for an empty path
            // and otherwise asks the design panel.
            bool ret = ShowProjectTab;
            if ((s_HasTopPrintMenus == -1)
                && (CADExt.CadApp.s_TopMenus != null)
                && (CADExt.CadApp.s_TopMenus.Columns.Contains("ui_text")))
            {
                // DataTable.Select with an OR filter on two menu captions; one or more matching
                // rows sets the flag to 1.
                s_HasTopPrintMenus
                    = (CADExt.CadApp.s_TopMenus.Select(" ui_text ='绘图章_图框' or ui_text ='成品校核章' ").Length > 0) ? 1 : 0;
            }
            if (ret && s_HasTopPrintMenus == 1)
            {
                if (string.IsNullOrEmpty(dwgFilePath))
                {
                    ret = false;
                }
                else
                {
                    ret = Forms.BIMDesignPanel.Instance.IsCurrProjectFile(dwgFilePath);
                }
            }
            return ret;
        }


        /// <summary>
        /// 检查菜单是否属于当前项目
        /// </summary>
        /// <param name="btn"></param>
        /// <returns></returns>
        public static bool IsCurrProjectMenu(ToolStripItem btn)
        {
            // Any item still attached to a ToolStrip counts; a null item or one with no owner
            // gives false.
            return btn != null && btn.Owner != null;
        }

        public static bool CheckIsDigitalPlotMenu()
        {
            // When the organization id still equals this literal placeholder text, the digital
            // plot menus count as unavailable, whatever the menu flags say.
            if (string.Equals(WebService.s_Orguid, "{ORG_UID}", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            else
            {
                return ProjectMenu.IsTopInsertBlockMenu || ProjectMenu.IsTopSignatureMenu;
            }
        }

        public static bool CheckIsDigitalPlotFile(string dwgFilePath)
        {
            // A drawing counts as a digital-plot file when those menus are available and the
            // drawing is not a file of the current project.
            return CheckIsDigitalPlotMenu() && !CheckIsCurrProjectFile(dwgFilePath);
        }

        public static bool ShowWorkflowTab
        {
            get
            {
                // Same pattern as ShowProjectTab, but checks the workflow panel.
                return
                     SYNEVAN.FenraDex.Forms.BIMProjectPanel.Instance != null
                && SYNEVAN.FenraDex.Forms.BIMProjectPanel.Instance.WorkflowPanel != null;
            }
        }

        /// <summary>
        /// 是否弹出绘图对话框
        /// </summary>
        public static bool ShowDwgPrintDialog
        {
            get
            {
                // Only the exact value "off" hides the dialog; an unset key leaves it shown.
                return BIMConfig.GetBIMValue("DwgPlotMenu") != "off";
            }
        }

        public static string ProjectDicDataID
        {
            get
            {
                return BIMConfig.GetBIMValue("PrintSignatureProjectDataIDList");
            }
        }
        public static string UserDicDataID
        {
            get
            {
                // The default list ends with a comma, so splitting it on ',' gives an empty last
                // entry.
                string value = BIMConfig.GetBIMValue("PrintSignatureUserDataIDList");
                if (string.IsNullOrEmpty(value))
                {
                    value = "G00006,G00007,";
                }
                return value;
            }
        }
        public static bool ShowSignValueLayerAlways
        {
            get
            {
                // True only for the exact value "1".
                return BIMConfig.GetBIMValue("ShowSignValueLayerAlways") == "1";
            }
        }
        public static bool IsDWGFile(string dwgFilePath)
        {
            return SYNEVAN.FenraDex.CADExt.DwgHelper.IsDWGFile(dwgFilePath);
        }
        public static bool IsZipFile(string dwgFilePath)
        {
            return SYNEVAN.FenraDex.CADExt.DwgHelper.IsZipFile(dwgFilePath);
        }
        public static bool IsInEPCatalog(TreeNode node)
        {
            bool ret = false;
            // A file node's own tag carries FileDataRow, so the check moves to its parent's tag,
            // which holds the catalog row. A file node is assumed to have a parent; Parent being
            // null would throw here.
            Forms.BIMDesignPanel.DesignNodeTag tag = node.Tag as Forms.BIMDesignPanel.DesignNodeTag;
            if (tag == null)
            {
                return false;
            }
            if (tag.FileDataRow != null)
            {
                tag = node.Parent.Tag as Forms.BIMDesignPanel.DesignNodeTag;
            }
            if (tag == null)
            {
                return false;
            }
            if (tag.CatalogDataRow != null)
            {
                // FolderTypeID is compared as text, so a value stored as "11" or as the number 11
                // both match after ToString.
                ret = tag.CatalogDataRow["FolderTypeID"].ToString() == "11";//EP的项目卷册
            }
            return ret;
        }
        public static void ShowMessage(string text)
        {
            ShowMessage(null, text, false);
        }
        public static void ShowMessage(IWin32Window owner, string text)
        {
            ShowMessage(owner, text, false);
        }
        public static void ShowMessage(IWin32Window owner, string text, bool toCadCmdLine)
        {
            // Text that contains WebRequestHelper.CreateDocId is dropped with no output at all.
            // Null or empty text still passes this test and shows an empty box. Text that starts
            // with Msg4 is swapped for the Msg4c text first.
            if (string.IsNullOrEmpty(text)
            || text.IndexOf(WebRequestHelper.CreateDocId) == -1)
            {
                if (!string.IsNullOrEmpty(text) && text.StartsWith(WebRequestHelper.Msg4, StringComparison.OrdinalIgnoreCase))
                {
                    text = WebRequestHelper.Msg4c;
                }

                // The command-line path writes through a BIMSession and opens no dialog. The
                // dialog path first closes the progress display and calls CadApp.Active(false)
                // before MessageBox.Show.
                if (toCadCmdLine)
                {
                    BIMSession session = BIMSession.Create();
                    session.WriteMessage(null, text);
                }
                else
                {
                    Progress.Close();
                    CADExt.CadApp.Active(false);
                    owner = GetOwner(owner);
                    MessageBox.Show(owner, text, "协同提示",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }
        /// <summary>
        /// 是否有打印菜单
        /// </summary>
        public static int s_HasTopPrintMenus = -1;
        public static DialogResult ShowQuestion(string text)
        {
            // Uses the default "询问" caption with Yes and No buttons.
            return ShowQuestion(text, "询问", MessageBoxButtons.YesNo);
        }
        public static DialogResult ShowQuestion(string text, string actionText, MessageBoxButtons bts)
        {
            // Every ShowQuestion overload follows the same order as ShowMessage: close progress,
            // call CadApp.Active(false), pick the owner, then show the modal box. DialogResult.No
            // is only a starting value and is overwritten by the user's choice.
            Progress.Close();
            CADExt.CadApp.Active(false);
            DialogResult ret = DialogResult.No;
            IWin32Window owner = GetOwner(null);
            ret = MessageBox.Show(owner, text, actionText,
                bts, MessageBoxIcon.Question);
            return ret;
        }
        public static DialogResult ShowQuestion(IWin32Window owner, string text)
        {
            Progress.Close();
            CADExt.CadApp.Active(false);
            owner = GetOwner(owner);
            return MessageBox.Show(owner, text, "询问",
                 MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        }
        public static DialogResult ShowQuestion(string text, MessageBoxButtons btns)
        {
            Progress.Close();
            CADExt.CadApp.Active(false);
            IWin32Window owner = GetOwner(null);
            return MessageBox.Show(owner, text, "询问", btns, MessageBoxIcon.Question);
        }
        public static DialogResult ShowQuestion(IWin32Window owner, string text, MessageBoxButtons btns)
        {
            Progress.Close();
            CADExt.CadApp.Active(false);
            owner = GetOwner(owner);
            return MessageBox.Show(owner, text, "询问", btns, MessageBoxIcon.Question);
        }
        static IWin32Window GetOwner(IWin32Window owner)
        {
            if (owner == null)
            {
                // With no owner given, a visible form from BaseForm becomes the parent, so the
                // dialog is tied to the client's window instead of having no parent.
                owner = Forms.BaseForm.GetVisibleForm(null);
            }
            return owner;
        }

        /// <summary>
        /// 检查文件是否在CAD中打开
        /// </summary>
        /// <param name="fileFullName"></param>
        /// <returns></returns>
        public static bool IsOpenInCadApp(string fileFullName)
        {
            bool ret = false;
            BIMSession session = BIMSession.Create();
            // Asks the CAD session whether a document with this full path is currently open.
            ret = session.IsDocumentOpen(fileFullName);
            return ret;
        }
        /// <summary>
        /// 检查文件是否是最新版本
        /// </summary>
        /// <param name="fileID"></param>
        /// <param name="fileAbstract"></param>
        /// <param name="localFileFullName"></param>
        /// <returns></returns>
        public static bool CheckIsLatestVersion(int fileID, string fileAbstract, string localFileFullName)
        {
            // A missing local file always counts as not latest. Otherwise the local hash is
            // compared with the given abstract, ignoring case, so a null abstract gives false.
            if (!File.Exists(localFileFullName)) return false;

            string abstractValue = FileService.ComputeFileAbstract(localFileFullName);
            string serverFileAbstract = fileAbstract;
            return (abstractValue.Equals(serverFileAbstract, StringComparison.OrdinalIgnoreCase));
        }
        public static bool CheckIsLatestVersion(int fileID, string localFileFullName, bool checkForUpload)
        {
            // This overload and the next fill in defaults (a discarded version number,
            // includeDeleted false) and pass everything to the five-argument overload.
            int versionNo = 0;
            return CheckIsLatestVersion(fileID, localFileFullName, ref versionNo, checkForUpload);
        }
        public static bool CheckIsLatestVersion(int fileID, string localFileFullName, ref int versionNo, bool checkForUpload)
        {
            return CheckIsLatestVersion(fileID, localFileFullName, false, ref versionNo, checkForUpload);
        }
        public static bool CheckIsLatestVersion(int fileID, string localFileFullName, bool includeDeleted, ref int versionNo, bool checkForUpload)
        {
            // versionNo is reset on entry. When the local file is missing it still receives the
            // latest server version number, and the method returns false.
            versionNo = 0;
            if (!File.Exists(localFileFullName))
            {
                versionNo = DataUtility.GetLatestVersionNo(fileID, includeDeleted);
                return false;
            }
            int estimate = 0;
            int uploadState = 0;

            // One call returns the server abstract, version number, estimate and upload state.
            // Example: checkForUpload true and uploadState 1 gives false without hashing the local
            // file.
            string fileAbstract = DataUtility.GetFileAbstract(Convert.ToInt32(fileID), ref versionNo, ref estimate, ref uploadState);
            if (checkForUpload && uploadState == 1)
            {
                //EP正归档的暂不检查
                return false;
            }
            string abstractValue = FileService.ComputeFileAbstract(localFileFullName);
            return abstractValue.Equals(fileAbstract, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 检查文件是否是最新版本
        /// </summary>
        /// <param name="fileNode"></param>
        /// <returns></returns>
        public static bool CheckIsLatestVersion(TreeNode fileNode, bool checkForUpload)
        {
            // The node's tag must be a DesignNodeTag; the local path is resolved by the design
            // panel, and the file ID is read from the tag.
            Forms.BIMDesignPanel.DesignNodeTag fileTag = fileNode.Tag as Forms.BIMDesignPanel.DesignNodeTag;
            string localFileFullName = Forms.BIMDesignPanel.Instance.GetFilePath(fileNode);
            int fileID = fileTag.GetFileID();
            return CheckIsLatestVersion(fileID, localFileFullName, checkForUpload);
        }
        /// <summary>
        /// 检查文件是否是最新版本
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <param name="fileRow"></param>
        /// <returns></returns>
        public static bool CheckIsLatestVersion(string dwgFilePath, DataRow fileRow, bool checkForUpload)
        {
            // Hashes the file at dwgFilePath and compares it, ignoring case, with the FileAbstract
            // column of the given row.
            string serverFileAbstract = FileService.ComputeFileAbstract(dwgFilePath);
            return string.Equals(serverFileAbstract, fileRow[DataDictionary.FileFields.FileAbstract].ToString(), StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// 检查文件是否是最新版本(检查前几行的状态锁定)
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <param name="fileRow"></param>
        /// <returns></returns>
        public static bool CheckIsLatestVersion2(string dwgFilePath, DataRow fileRow, bool checkForUpload)
        {
            // Missing file gives false. When the current user holds the lock, the sibling
            // "<path>.latest.dwg" is checked against the server by file ID instead; for example
            // C:\p\a.dwg is checked as C:\p\a.dwg.latest.dwg.
            if (!File.Exists(dwgFilePath))
            {
                return false;
            }
            else if (CheckIsFileLockedByCurrentUser(fileRow)) //另存为后并未重新启动软件
            {
                return CheckIsLatestVersion(Convert.ToInt32(fileRow["FileID"]), dwgFilePath + ".latest.dwg", checkForUpload);
            }
            else
            {
                return CheckIsLatestVersion(dwgFilePath, fileRow, checkForUpload);
            }
        }
        /// <summary>
        /// 检查文件是否是最新版本(检查前几行的状态锁定)
        /// </summary>
        /// <param name="fileNode"></param>
        /// <returns></returns>
        public static bool CheckIsLatestVersion2(TreeNode fileNode, bool checkForUpload)
        {
            // Same three-way decision as the DataRow form, but the path, lock state and file ID
            // all come from the tree node.
            string dwgFilePath = Forms.BIMDesignPanel.Instance.GetFilePath(fileNode);
            if (!File.Exists(dwgFilePath))
            {
                return false;
            }
            else if (CheckIsFileLockedByCurrentUser(fileNode)) //另存为后并未重新启动软件
            {
                Forms.BIMDesignPanel.DesignNodeTag fileTag = fileNode.Tag as Forms.BIMDesignPanel.DesignNodeTag;
                return CheckIsLatestVersion(fileTag.GetFileID(), dwgFilePath + ".latest.dwg", checkForUpload);
            }
            else
            {
                return CheckIsLatestVersion(fileNode, checkForUpload);
            }

        }
        public static bool CreateQRCode(string qrCodeContent, string filepath, ref string strMessage)
        {
            try
            {
                // int.TryParse sets its out value to 0 when parsing fails, so an unset or
                // non-numeric size reaches QRCodeHelper as 0, not -1.
                string qrCodeWidth = BIMConfig.GetBIMValue("BarCodeImageWidth");
                string qrCodeHeight = BIMConfig.GetBIMValue("BarCodeImageHeight");
                int width = -1;
                int height = -1;
                int.TryParse(qrCodeWidth, out width);
                int.TryParse(qrCodeHeight, out height);
                System.Drawing.Bitmap codeImage = SYNEVAN.FenraDex.QRCode.QRCodeHelper.CreateQRCode(qrCodeContent, width, height);
                // The image is written as bmp only when the helper returns a bitmap; a null bitmap
                // writes nothing and the method still returns true.
                if (codeImage != null)
                {
                    codeImage.Save(filepath, System.Drawing.Imaging.ImageFormat.Bmp);
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any exception is logged, its message goes back through strMessage, and the
                // method returns false.
                Log.Write(ex);
                strMessage = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// 新建条码
        /// </summary>
        /// <param name="catalogID"></param>
        /// <param name="fileID"></param>
        /// <param name="barCode"></param>
        /// <param name="imgFilePath"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public static bool CreateNewBarCode(
            int catalogID, int fileID,
            ref string barCode, ref string imgFilePath, ref string errorMessage)
        {
            string message = null;
            // The server issues the code. An empty result is logged and shown with the
            // "CreateNewBarCode::" prefix, and the method returns false before any image is drawn.
            barCode = DataUtility.GetNewBarCode(catalogID, fileID, ref errorMessage);
            if (string.IsNullOrEmpty(barCode))
            {
                message = "CreateNewBarCode::" + errorMessage;
                Log.Write(message);
                BIMHelper.ShowMessage(message);
                return false;
            }
            bool ret = false;
            string barCodeType = BIMConfig.GetBIMValue("BarCodeType");
            // Image type comes from config. QrCode gives a GUID-named bmp; otherwise the bmp is
            // named after the code. Then the Code128 font, or any BarCodeBump other than "strong",
            // gives Code128; "strong" gives EAN-13.
            if (barCodeType == BIMValueString.QrCode)
            {
                imgFilePath = Path.Combine(TempDirectory,
                     string.Format("{0}.bmp", Guid.NewGuid().ToString()));
                ret = CreateQRCode(barCode, imgFilePath, ref errorMessage);
            }
            else
            {
                // Named after the code, so creating the same code again overwrites the same bmp in
                // TempDirectory.
                imgFilePath = Path.Combine(TempDirectory,
                    string.Format("{0}.bmp", barCode));
                string barCodeFont = BIMConfig.GetBIMValue("BarCodeFont");
                if (barCodeFont == "Code128")
                {
                    ret = BarCode.BarCodeUtility.CreateBarCode128AsFile(barCode, imgFilePath, ref errorMessage);
                }
                else
                {
                    string bump = BIMConfig.GetBIMValue("BarCodeBump");
                    if (bump == "strong")
                    {
                        // A 12-digit code is passed by ref to CreateEAN13CheckBit to get its
                        // EAN-13 check digit (13 digits in total) before rendering. Codes of any
                        // other length are rendered as they came.
                        if (barCode.Length == 12)
                        {
                            DataUtility.CreateEAN13CheckBit(ref barCode, ref errorMessage);
                        }
                        ret = BarCode.BarCodeUtility.CreateBarEan13AsFile(barCode, imgFilePath, ref errorMessage);
                    }
                    else
                    {
                        ret = BarCode.BarCodeUtility.CreateBarCode128AsFile(barCode, imgFilePath, ref errorMessage);
                    }
                }

            }
            // On failure the path is cleared so callers do not pick up the name of a bmp that was
            // never written.
            if (!ret)
                imgFilePath = null;
            if (ret)
            {
                // Records the newest code for this file; a second success for the same file
                // replaces the earlier one.
                if (s_BarCodeList.ContainsKey(fileID))
                {
                    s_BarCodeList[fileID] = barCode;
                }
                else
                {
                    s_BarCodeList.Add(fileID, barCode);
                }
            }
            else
            {
                // The "CreateNewBarCode2::" prefix marks an image failure, to tell it apart from a
                // failure to get the code.
                message = "CreateNewBarCode2::" + errorMessage;
                Log.Write(message);
                BIMHelper.ShowMessage(message);
                return false;
            }
            return ret;
        }

        public static bool CreateNewBarCode(
            TreeNode fileNode,
            ref string barCode, ref string imgFilePath, ref string errorMessage)
        {
            // The file node's parent must be its catalog node. The catalog ID comes from the
            // parent's tag and the file ID from the node's own tag.
            Forms.BIMDesignPanel.DesignNodeTag fileTag = fileNode.Tag as Forms.BIMDesignPanel.DesignNodeTag;
            Forms.BIMDesignPanel.DesignNodeTag catalogTag = fileNode.Parent.Tag as Forms.BIMDesignPanel.DesignNodeTag;
            int catalogID = catalogTag.GetCatalogID();
            int fileID = fileTag.GetFileID();
            return CreateNewBarCode(catalogID, fileID, ref barCode, ref imgFilePath, ref errorMessage);
        }
        public static DataRow GetCatalogAndFileID(string filePath,
            ref int catalogID, ref int fileID)
        {
            // These overloads supply throwaway locals for the outputs they do not return and pass
            // includeDeleted false, then forward to the seven-argument overload.
            string parentCatalogCode = null;
            int versionNo = 0;
            string catalogPath = null;
            return GetCatalogAndFileID(filePath, false,
                ref catalogID, ref fileID, ref parentCatalogCode, ref catalogPath, ref versionNo);
        }


        public static DataRow GetCatalogAndFileID(string filePath,
            ref int catalogID, ref int fileID, ref int versionNo)
        {
            string parentCatalogCode = null;
            string catalogPath = null;
            return GetCatalogAndFileID(filePath, false,
                ref catalogID, ref fileID, ref parentCatalogCode,  ref catalogPath, ref versionNo);
        }


        public static DataRow GetCatalogAndFileID(string filePath,
            bool includeDeleted, ref int catalogID, ref int fileID, ref int versionNo)
        {
            // Same as above, except that includeDeleted comes from the caller.
            string parentCatalogCode = null;
            string catalogPath = null;
            return GetCatalogAndFileID(filePath, includeDeleted,
                ref catalogID, ref fileID, ref parentCatalogCode, ref catalogPath, ref versionNo);
        }
    }
}
