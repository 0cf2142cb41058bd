/*
 * Serves the plugin's configuration from a cache and manages where the local init directory lives.
 * InitConfigCache loads rows of MODULE_NAME, PARAM_CODE and PARAM_VALUE through
 * DataUtility.GetBIMConfigs and flattens them into a dictionary keyed by upper-cased
 * "MODULE|CODE". GetBIMValue, GetClientValue and GetValue read that dictionary under one shared
 * lock, and AutoUpdateCache reloads it once more than four hours have passed. Most properties turn
 * one setting string into a bool, int, double or Color with a default, so before InitConfigCache
 * has run they all fall back to those defaults. The init-path methods combine a registry value
 * under HKCU, a legacy HKLM value and the DefaultInitPath setting.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using SYNEVAN.FenraDex.Commands;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.ApplicationServices;
using System.Windows.Forms;
using System.Drawing;


namespace SYNEVAN.FenraDex
{
    /// <summary>
    /// 系统配置参数
    /// </summary>
    public class BIMConfig
    {
        /// <summary>
        /// Shared lock taken by the cache readers, by InitConfigCache and by the DataSet queries
        /// below, so no reader sees the dictionary while a reload is filling it.
        /// </summary>
        private static Object s_lockObj = new Object();
        /// <summary>
        /// DataSet from the last InitConfigCache call; only its first table is read.
        /// </summary>
        private static DataSet s_dsBIMConfigs = new DataSet();
        /// <summary>
        /// Flattened cache whose keys are upper-cased "MODULE_NAME|PARAM_CODE" and whose values are
        /// raw PARAM_VALUE strings; if two rows give the same key, the later row wins.
        /// </summary>
        private static Dictionary <String, String> s_dicConfigCaches = new Dictionary<String, String>();
        /// <summary>
        /// Set when the type is first used, so AutoUpdateCache counts its first four hours from
        /// that moment unless InitConfigCache runs earlier.
        /// </summary>
        private static DateTime s_lastUpdateTime = DateTime.Now;

        #region 缓存配置信息数据
        /// <summary>
        /// Fallback share root, used only when the ShareDiskPath setting is empty.
        /// </summary>
        internal static String s_ShareDiskPath = @"\\share.example\Users\Public\Database_Backup\基础大师V3.0二部\软件\CAD图纸发行"; 
        /// <summary>
        /// Prefers the COMMON ShareDiskPath setting, which GetBIMValue has already trimmed, and
        /// otherwise returns the built-in root.
        /// </summary>
        public static String GetShareDiskNetPath() { 
            String dir = GetBIMValue("ShareDiskPath");
            if (String.IsNullOrEmpty(dir)) {
                dir = s_ShareDiskPath;
            }
            return dir;
        }
        /// <summary>
        /// True when path is the share root or one of its ancestors: leading backslashes are
        /// stripped from both and the root must start with path, ignoring case. Example: root
        /// "\\srv\a\b" and path "\\srv\a" become "srv\a\b" and "srv\a", so the result is true. A
        /// path longer than the root, local disk mode or an empty root gives false before any
        /// comparison.
        /// </summary>
        public static bool IsShareDiskNetPart(String path) {
            if (BIMHelper.IsLocalDiskMode) {
                return false;
            }
            String dir = GetShareDiskNetPath();
            if (String.IsNullOrEmpty(dir)) {
                return false;
            }
            if (path.Length > dir.Length) {
                return false;
            }
            return dir.TrimStart(new Char[] { '\\' }).StartsWith(path.TrimStart(new Char[] { '\\' }), System.StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// The reverse test: true when path is at or under the share root. Example: root "\\srv\a"
        /// and path "\\srv\a\x.dwg" give true, while a path shorter than the root returns false
        /// early. It is always false in local disk mode.
        /// </summary>
        public static bool IsShareDiskPath(String path) {
            if (BIMHelper.IsLocalDiskMode) {
                return false;
            }
            String dir = GetShareDiskNetPath();
            if (String.IsNullOrEmpty(dir)) {
                return false;
            }
            if (path.Length < dir.Length) {
                return false;
            }
            return path.TrimStart(new Char[] { '\\' }).StartsWith(dir.TrimStart(new Char[] { '\\' }), System.StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Checks only in share disk mode 2 that the share directory exists, showing a message only
        /// when showMsg is set; every other mode passes without touching the disk.
        /// </summary>
        public static bool CheckShareDiskNetPath(bool showMsg) {
            if (BIMHelper.IsShareDiskMode2) {
                string dir = GetShareDiskNetPath();
                bool existsFolder = System.IO.Directory.Exists(dir);
                if (!existsFolder) {
                    if (showMsg) {
                        BIMHelper.ShowMessage("共享网盘路径：" + dir + "不存在,无法执行本次操作。");
                    }                    
                }
                return existsFolder;
            } else {
                return true;
            }
        }

        /// <summary>
        /// Looks up "COMMON|" plus the upper-cased name, so "ShareDiskPath" finds key
        /// "COMMON|SHAREDISKPATH". A missing key gives null, and a found value is trimmed after the
        /// lock is released. Only the key is case-folded, so the properties below that compare the
        /// value to "yes" or "YES" are case-sensitive on the value.
        /// </summary>
        public static String GetBIMValue(String PARAMENT) {
             String _retVal = null;
            lock (s_lockObj) 
            {
                String key = "COMMON|" + PARAMENT.ToUpper();
                if(s_dicConfigCaches.ContainsKey(key))
                {
                    _retVal = s_dicConfigCaches[key];
                }
            }
            if (!String.IsNullOrEmpty(_retVal)) {
                _retVal = _retVal.Trim();
            }
            return _retVal;
        }
        /// <summary>
        /// Same lookup under the "CLIENT|" prefix, except that the value is returned untrimmed.
        /// </summary>
        public static String GetClientValue(String PARAMENT) {
            String val = null;
            lock (s_lockObj) 
            {
                String key = "CLIENT|"+PARAMENT.ToUpper();
                if (s_dicConfigCaches.ContainsKey(key)) {
                    val = s_dicConfigCaches[key];
                }
            }
            return val;
        }

        /// <summary>
        /// The caller passes the whole "MODULE|CODE" key, which is upper-cased here; the value is
        /// returned untrimmed.
        /// </summary>
        public static String GetValue(String PARAMENT) {
            String val = null;
            lock (s_lockObj) {
                String key = PARAMENT.ToUpper();
                if (s_dicConfigCaches.ContainsKey(key)) {
                    val = s_dicConfigCaches[key];
                }
            }
            return val;
        }

        public static void AutoUpdateCache() {
            double seconds =(DateTime.Now - s_lastUpdateTime).TotalSeconds;
            // Elapsed hours; for example, 16200 seconds / 3600 = 4.5, which is above 4 and
            // triggers a reload, while exactly four hours does not.
            double h = seconds / (3600);
            if (h > 4) {
                InitConfigCache();
            }
        }

        /// <summary>
        /// Rebuilds the whole cache while holding the lock, so readers wait instead of seeing a
        /// half-filled dictionary.
        /// </summary>
        public static void InitConfigCache() {
            lock (s_lockObj)
            {
                //TXXTPZ,表：U_H_ZDNRB
                s_dsBIMConfigs = DataUtility.GetBIMConfigs();
                // A fresh dictionary replaces the old one, so settings deleted at the source
                // disappear after the reload instead of lingering.
                s_dicConfigCaches = new Dictionary<String, String>();
                foreach (DataRow row in s_dsBIMConfigs.Tables[0].Rows) {
                    // Example: MODULE_NAME "Common" and PARAM_CODE "ShareDiskPath" become
                    // "COMMON|SHAREDISKPATH", which GetBIMValue("ShareDiskPath") finds.
                    String key = (row["MODULE_NAME"].ToString() + "|" + row["PARAM_CODE"].ToString()).ToUpper();
                    s_dicConfigCaches[key] = row["PARAM_VALUE"].ToString();
                }
                // Stamped only after the loop finishes; if loading throws, the old timestamp stays
                // and a later AutoUpdateCache call tries again.
                s_lastUpdateTime = DateTime.Now; 
            }
        }
        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted DataTable.Select literal; "a'b"
        /// becomes "a''b". Null passes through as null.
        /// </summary>
        private static String EscapeFilterValue(String value) {
            return value == null ? null : value.Replace("'", "''");
        }
        /// <summary>
        /// Matches on PARAM_CODE alone, without a module name.
        /// </summary>
        internal static String GetConfigValue(DataSet dsConfigs, String parament) {
            return GetConfigValue(dsConfigs,null,parament);
        }
        /// <summary>
        /// Queries the DataSet the caller supplies, not the cache. It matches PARAM_CODE and, when
        /// catlog is non-empty, MODULE_NAME too, then returns the first matching row's PARAM_VALUE.
        /// It returns null when dsConfigs is null or no row matches.
        /// </summary>
        internal static String GetConfigValue(DataSet dsConfigs, String catlog,String parament)
        {
            lock (s_lockObj) 
            {
                if (dsConfigs == null) {
                    return null;
                }            
                DataRow[] rows = null;
                if (String.IsNullOrEmpty(catlog)) {
                    rows = dsConfigs.Tables[0].Select("PARAM_CODE='" + EscapeFilterValue(parament) + "'");
                } else {
                    rows = dsConfigs.Tables[0].Select("PARAM_CODE='" + EscapeFilterValue(parament) + "' and MODULE_NAME='" + EscapeFilterValue(catlog) + "'");
                }
                return rows.Length == 0 ? null : rows[0]["PARAM_VALUE"].ToString();
            }
        }
        /// <summary>
        /// Same filter as GetConfigValue but returns whether any row matches; dsConfigs must not be
        /// null because it is dereferenced without a check.
        /// </summary>
        internal static bool ExistConfigValue(DataSet dsConfigs, String catlog,String parament) {
            lock (s_lockObj) 
            {
                DataRow[] rows = null;
                if (String.IsNullOrEmpty(catlog)) {
                    rows = dsConfigs.Tables[0].Select("PARAM_CODE='" + EscapeFilterValue(parament) + "'");
                } else {
                    rows = dsConfigs.Tables[0].Select("PARAM_CODE='" + EscapeFilterValue(parament) + "' and MODULE_NAME='" + EscapeFilterValue(catlog) + "'");
                }
                return rows.Length != 0;
            }
        }
        #endregion

        #region 列设配置相关 
        /// <summary>
        /// 获取注册表配置
        /// </summary>
        /// <returns></returns>
        public static Microsoft.Win32.RegistryKey GetFenraDexRegistryKey(bool writable) {
            // Opens the HKCU subkey named after BIMHelper.FenraDexame, or creates it when missing,
            // so callers always get a key back. A newly created key is writable even when writable
            // is false.
            string aKey = @"Software\Colddesign\" + BIMHelper.FenraDexame;
            Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.CurrentUser;
            Microsoft.Win32.RegistryKey retVal = regKey.OpenSubKey(aKey, writable);
            if (retVal == null) {
                retVal = regKey.CreateSubKey(aKey);
            }
            return retVal;
        }
        //为兼容以前
        public static Microsoft.Win32.RegistryKey GetFenraDexRegistryKey_Old() {
            // Reads the same subkey path from HKLM, read-only, and returns null when it is absent
            // instead of creating it; GetFenraDexInitPath checks for that null.
            String aKey = @"Software\Colddesign\" + BIMHelper.FenraDexame;
            Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.LocalMachine;
            return regKey.OpenSubKey(aKey, false);
        }
        public static String GetDefaultInitPath() {
            //DefaultInitPath //t1ssl.col_100-110，用来兼容UNC共享驱动器 共享网盘模式
            String path = GetBIMValue("DefaultInitPath");
            if (!String.IsNullOrEmpty(path)) {
                path = path.Trim();
            }
            return path;
        }
        //是否使用了默认的共享网盘初始化目录，为兼容：共享网盘 网盘盘符名称不一致情况,兼容
        //IsUseDefaultInitPath=true, 则不用配置初始目录弹出框了
        public static bool IsUseDefaultInitPath(String currPath) {
            // No default init path configured means the default is never considered in use.
            String defPath = GetDefaultInitPath();
            if (String.IsNullOrEmpty(defPath)) {
                return false;
            }
            // An empty current path counts as using the default.
            if (String.IsNullOrEmpty(currPath)) {
                return true;
            }
            // Compares currPath from its ":\" onward with defPath from its first backslash,
            // ignoring case; both positions must be above zero, so a currPath with no ":\" or a
            // defPath that starts with a backslash never matches here.
            int spos = currPath.IndexOf(":\\");
            int spos2 = defPath.IndexOf("\\");
            if (spos > 0 && spos2 > 0 && String.Equals(currPath.Substring(spos), defPath.Substring(spos2), StringComparison.OrdinalIgnoreCase)) {
                return true;
            }
            return false;
        }
        public static bool ShowInitPathForm() {
            // The checks run in order: no path means the form is needed, then the base version
            // skips it, then a path matching DefaultInitPath skips it, and anything else shows it.
            String path = GetFenraDexInitPath();
            if (String.IsNullOrEmpty(path)) {
                return true;
            } else if(IsFenraDexBaseVersion) {
                return false;
            } else if (IsUseDefaultInitPath(path)) {
                return false;
            } else {
                return true;
            }
        }

        /// <summary>
        /// 校验和设置本地盘的初始化目录
        /// </summary>
        public static bool CheckAndInitPath(bool showMsgBox) {
            // Only local disk mode needs a local init directory; every other mode passes.
            if (!BIMHelper.IsLocalDiskMode) {
                return true;
            }
            // An init path already set, whether from the registry or from DefaultInitPath, ends
            // the check successfully.
            String path = GetFenraDexInitPath();
            if (!String.IsNullOrEmpty(path)) {
                return true;
            }
            //特殊处理，进入本地盘模式，设置初始化目录
            if (showMsgBox) {
                BIMHelper.ShowMessage(@"进入本地盘模式，需要设置本地盘的初始化目录！");
            }
            // Each retry is a recursive call with showMsgBox false, made while this dialog is
            // still open, so the dialogs are disposed as the calls unwind. Cancelling any dialog
            // returns false to the caller.
            using (FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog()) {
                folderBrowserDialog.Description = @"进入本地盘模式，请选择一个的本地磁盘空间目录。
注意：初始化目录不能为共享网盘路径。";
                if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                    // The folder must pass ProjectInit.CheckIsLocalDisk; otherwise a message is
                    // shown and selection restarts.
                    if (ProjectInit.CheckIsLocalDisk(folderBrowserDialog.SelectedPath)) {
                        if (ProjectInit.CheckDirPathLevel(folderBrowserDialog.SelectedPath)) {//是固定盘,检测路径层次深度
                            // When the path-level check flags the folder, answering Yes restarts
                            // the selection, while answering No falls through and accepts the
                            // folder anyway.
                            DialogResult res = BIMHelper.ShowQuestion(ProjectInit.s_checkLevel2Msg, MessageBoxButtons.YesNo);
                            if (res == DialogResult.Yes) {
                                return CheckAndInitPath(false);
                            }
                        }
                        // Stores the choice both in s_initPath and in HKCU, so later reads in this
                        // process skip the registry.
                        SetFenraDexInitPath(folderBrowserDialog.SelectedPath);
                        return true;
                    }
                    BIMHelper.ShowMessage(@"请选择一个固定磁盘，或USB3.0移动硬盘的目录。");
                    return CheckAndInitPath(false);
                }            
            }      
            return false;
        }
        /// <summary>
        /// Init path last read from the registry or set by SetFenraDexInitPath, used as a shortcut
        /// only when no DefaultInitPath is configured.
        /// </summary>
        static String s_initPath = null;
        /// <summary>
        /// 获取：列设的默认目录
        ///优先读取：DefaultInitPath //t1ssl.col_100-110，，如果没有设置，则用客户端自己的设置
        /// </summary>
        public static String GetFenraDexInitPath() {
            String initpath = null;
            String defaultInitPath = GetDefaultInitPath();
            // The shortcut is skipped whenever DefaultInitPath is set, because the returned path
            // must then be merged with the default again.
            if (String.IsNullOrEmpty(defaultInitPath) && !String.IsNullOrEmpty(s_initPath)) {
                return s_initPath;
            }
            // Opening the key with writable false can still create the HKCU subkey when it is
            // missing.
            Microsoft.Win32.RegistryKey regKey = GetFenraDexRegistryKey(false);
            Object val = regKey.GetValue(@"initpath");
            initpath = val == null ? null : val.ToString();
            // Falls back to the legacy HKLM value and copies any value found into HKCU, so later
            // reads find it there.
            if(String.IsNullOrEmpty(initpath)) {
                regKey = GetFenraDexRegistryKey_Old();
                if (regKey != null) {
                    val = regKey.GetValue(@"initpath");
                    initpath = val == null ? null : val.ToString();
                    if (!String.IsNullOrEmpty(initpath)) {
                        SetFenraDexInitPath(initpath);
                    }
                }
            }
            if (!String.IsNullOrEmpty(initpath)) {
                // Caches the registry value itself, not the merged path built below.
                s_initPath = initpath;
            }

            // Without a default, the registry value is returned as is, after its directory is
            // created; it may be null.
            if (String.IsNullOrEmpty(defaultInitPath)) {
                if (!String.IsNullOrEmpty(initpath)) {
                    FileService.CreateDirectory(initpath);
                }
                return initpath;
            }

            //如果磁盘配置了默认的初始化目录，需要强制替代替换:如果两个路径有交集，而强制替换了
            if (String.IsNullOrEmpty(initpath)) {
                if (!String.IsNullOrEmpty(defaultInitPath)) {
                    FileService.CreateDirectory(defaultInitPath);
                }
                return defaultInitPath;
            } else {
                // Keeps the user's first character, the drive letter, and appends the default from
                // its second character on. Example: initpath "E:\Work" and default "Z:\BIM\Col"
                // give "E" + ":\BIM\Col" = "E:\BIM\Col".
                String driver = initpath.Substring(0,1);
                string suffix1 = defaultInitPath.Substring(1);
                initpath = driver + suffix1;
                if (!String.IsNullOrEmpty(initpath)) {
                    FileService.CreateDirectory(initpath);
                }
                return initpath;
            }
        }

        /// <summary>
        /// Updates the in-memory copy before the registry write; a null initpath makes
        /// RegistryKey.SetValue throw ArgumentNullException.
        /// </summary>
        public static void SetFenraDexInitPath(String initpath) {
            s_initPath = initpath;
            Microsoft.Win32.RegistryKey regKey = GetFenraDexRegistryKey(true);
            regKey.SetValue("initpath", initpath);
        }

        public static String GetFenraDexMode() { 
            String cluType = GetBIMValue("CLUTYPE");
            // A missing CLUTYPE or "NORMAL" in any case maps to "2cld"; any other value is only
            // lower-cased, so "ABC" becomes "abc".
            if (String.IsNullOrEmpty(cluType) || String.Equals(cluType, "NORMAL", StringComparison.OrdinalIgnoreCase)) {
                cluType = "2cld";
            }
            return cluType.ToLower();

        }
        #endregion

        #region 原有逻辑转移
        //是否必须设置SOP字段
        public static bool SopRequired {
            get {
                // Exact, case-sensitive match: a stored "YES" gives false. Many boolean properties
                // below follow this pattern, defaulting to false when the setting is missing.
                return GetBIMValue("SopIsRequired") == "yes";
            }
        }

       //消息层的图名标注模式：IMAGENAME_LAYERS
        public static List<String> GetDrawingNameLayers() {
            String val = GetBIMValue("IMAGENAME_LAYERS");
            // The comma-separated IMAGENAME_LAYERS value is split by DataUtility.Split.
            List<String> list = DataUtility.Split(val, ',');
            return list;
        }

        //自动编码规则生成图号:目录模式
        public static bool IsDwgDirAutoDrawingNo {
            get {
                // Directory-based numbering applies only when AUTO_NO_GENERATE is exactly "BYDIR"
                // and no TZMLDrawingNoFormat rule is configured.
                return GetBIMValue("AUTO_NO_GENERATE") == "BYDIR" && String.IsNullOrEmpty(TZMLDrawingNoFormat);
            }
        }
        //重复图名图号自动修改
        public static int DrawingNoRepeatMode {
            get {
                // A missing value means mode 0; a non-numeric value makes Convert.ToInt32 throw
                // FormatException.
                String val = GetBIMValue("DUPLICATED_AUTO_DRAWINGNO");
                if (String.IsNullOrEmpty(val)) {
                    val = "0";
                }
                return Convert.ToInt32(val);
            }
        }
        //是否图号统一取图框MTEXT
        public static bool IsDrawingNoMText {
            get {
                return GetBIMValue("DRAWINGNO_READBY_MTEXT") == "yes";
            }
        }
        //以  只读模式  打开用印底图
        public static bool IsOpenCheckFileReadonly
        {
            get
            {
                return GetBIMValue("QZ_OPEN_READONLY") == "yes";
            }
        }
        //打印选项选择表：YES：允许打印选择表里任意我有权限的文件 NO:只能打印当前工序的文件 
        public static bool IsPrintSelectOtherFiles {
            get {
                return GetBIMValue("OWN_ANY_PLOT_CFILE_ST") == "yes";
            }
        }
        //是否校审环节发行时，必须选流程号和序列号 
        public static bool IsCheckFlowNoShowForm {
            get {
                return GetBIMValue("CHECK_FLOW_FILENO_IN_FLOW") == "yes";
            }
        }
        //是否构件环节发行 必须选流程和序列号 
        public static bool IsComponentFlowNoShowForm {
            get {
                return GetBIMValue("CHECK_FLOW_FILENO_IN_COMPONENT") == "yes";
            }
        }
        //是否配合环节 必须选流程和序列号 
        public static bool IsCoopFlowNoShowForm {
            get {
                return GetBIMValue("CHECK_FLOW_FILENO_IN_COORDINATION") == "yes";
            }
        }
        //允许打开的用印底图的最大层级
        public static int AllowXrefsLevel {
            get {
                String val = GetBIMValue("QZ_OPEN_ALLOW_MAX_LEVEL");
                // A missing value gives 0; a non-numeric value throws FormatException.
                return String.IsNullOrEmpty(val) ? 0 : Convert.ToInt32(val);
            }
        }

        public static List<String> WBoxGroupFields1 {//WBK_FIELDS1,WBK_FIELDS2,WBK_SIGN_TYPE   WBK_SET_BUTTON 
            get {
                // Splits on commas, skips blank entries, and stores each entry trimmed and
                // lower-cased. Example: " a, B ,," gives ["a", "b"].
                List<String> retVal = new List<string>();
                String val = GetBIMValue("WBK_FIELDS1");
                if (!String.IsNullOrEmpty(val)) {
                    String[] vals = val.Split(new Char[] { ',' });
                    foreach (String s in vals) {
                        if (s.Trim().Length > 0 && !retVal.Contains(s.Trim())) {
                            retVal.Add(s.Trim().ToLower());
                        }
                    }
                }
                return retVal;
            }
        }
        public static List<String> WBoxGroupFields2 {//WBK_FIELDS1,WBK_FIELDS2,WBK_SIGN_TYPE   WBK_SET_BUTTON 
            get {
                // Same parsing as WBoxGroupFields1, applied to WBK_FIELDS2.
                List<String> retVal = new List<string>();
                String val = GetBIMValue("WBK_FIELDS2");
                if (!String.IsNullOrEmpty(val)) {
                    String[] vals = val.Split(new Char[] { ',' });
                    foreach (String s in vals) {
                        if (s.Trim().Length > 0 && !retVal.Contains(s.Trim())) {
                            retVal.Add(s.Trim().ToLower());
                        }
                    }
                }
                return retVal;
            }
        }

        //当前环节信息框 不再是只显示最后一条批注，支持显示所有批注
        public static bool CurrWorkItemShowAllOpinions {
            get {
                String val = GetBIMValue("WItemBox_LookOverLastOpinion");
                // True only for exactly "NO"; a missing or lower-case value gives false.
                return (val == "NO");
            }
        }
        //发送供电所的 时候选择文件 版本 0-最新大版本 1-最新修订版-
        public static int SubmitFileVersion {
            get {
                String val = GetBIMValue("SendToDownFile_FileVer");
                // A missing value selects 0; any other value must parse as an int or
                // Convert.ToInt32 throws.
                return String.IsNullOrEmpty(val) ? 0 : Convert.ToInt32(val);
            }
        }
        //是否快捷按钮条树形表格显示在前面
        public static bool ShortcutNodeDisplayTop {
            get {
                String val = GetBIMValue("BUTTONARRAY_SHOW_FRONT");
                // True only when the value parses to 1; a missing value gives false, and text that
                // is not a number throws.
                return !String.IsNullOrEmpty(val) && Convert.ToInt32(val) == 1;
            }
        }

        //是否隐藏 只读Pc属性字段 
        public static bool HideReadonlyProperty {
            get {
                String val = GetBIMValue("HIDE_READONLY_PROPERTY");
                // Same rule as ShortcutNodeDisplayTop: true only for a value that parses to 1.
                return !String.IsNullOrEmpty(val) && Convert.ToInt32(val) == 1;
            }
        }
        //BIM系统界面背景色
        public static Color BIMPanelBackColor {
            get {
                String val = GetBIMValue("BIMSYSTEMBACKCOLOR");
                if (String.IsNullOrEmpty(val)) {
                    return Color.White;
                } else {
                    try {
                        val = val.Trim();
                        // ColorConverter accepts named colors such as "LightGray" or hex such as
                        // "#F0F0F0"; anything it rejects falls to White through the catch.
                        ColorConverter cc = new ColorConverter();
                        return (Color)cc.ConvertFromString(val);
                    } catch (Exception) {
                        return Color.White;
                    }
                }
            }             
        }
        /// <summary>
        /// PDF签名是否为自动方式
        /// </summary>
        public static bool IsPdfSign_Auto {
            get {
                String val = GetBIMValue("PDFSIGN_TYPE");
                // PDFSIGN_TYPE is compared ignoring case; when it is "auto", the mode counts as
                // automatic if PDFSIGN_AUTO_MODE is empty or exactly "ZDBH".
                if (String.Equals(val, "auto", StringComparison.OrdinalIgnoreCase)) {
                    String val2 = GetBIMValue("PDFSIGN_AUTO_MODE");
                    return String.IsNullOrEmpty(val2) || val2 == "ZDBH";
                }
                return false;
            }
        }
        /// <summary>
        /// 是否增量更新图纸
        /// </summary>
        public static bool IncrementalUploadDwg {
            get {
                String val = GetBIMValue("UPDATE_FILE_BYINCREMENT");
                // Defaults to true when the setting is missing; any value other than exactly "yes"
                // turns it off.
                return String.IsNullOrEmpty(val) || val == "yes";
            }
        }
        /// <summary>
        /// 根据配置创建目录时,是否默认只加载最新版本文件
        /// </summary>
        public static bool CreateDwgDirCheckRepetition
        {
            get
            {
                String val = GetBIMValue("CREATEDWGDIR_CHECKREPETITION");
                // Defaults to true; only an exact "no" turns it off.
                return val != "no";
            }
        }
        /// <summary>
        /// 是否不允许删除流程完成的发行内容
        /// </summary>
        public static bool NotAllowDeleteComplatedFlowFile {
            get {
                String val = GetBIMValue("NOT_ALLOW_DELETE_COMPLATED_FLOWFILE");
                return val == "yes";
            }
        }
        /// <summary>
        /// 是否允许多布局打印
        /// </summary>
        public static bool AllowMultiLayoutPrint
        {
            get
            {
                String val = GetBIMValue("ALLOW_MULTILAYOUT_PRINT");
                return val == "yes";
            }
        }
        /// <summary>
        /// 是否是加密文件,如果是加密文件,那么在提交时需先生成审核的正式文件,然后在提交该文件,同时在协同提交时不能提交在线编辑的文件
        /// </summary>
        public static bool BIMFileEncrypted
        {
            get
            {
                String val = GetBIMValue("FENRADEX_FILE_ENCRYPTED");
                return val == "yes";
            }
        }
        /// <summary>
        /// 是否允许用户坐标系操作    
        /// </summary>
        public static bool AllowUCS
        {
            get
            {
                String val = GetBIMValue("ALLOW_UCS");
                return val == "yes";
            }
        }
        /// <summary>
        /// 是否设置允许选择是否替换属性
        /// </summary>
        public static bool UserSelectUpdateProperties
        {
            get
            {
                String val = GetBIMValue("USER_SELECT_UPDATE_PROPERTIES");
                // Enabled only by the exact value "ALLOW".
                return val == "ALLOW";
            }
        }
        /// <summary>
        /// 是否固定分割目录不允许增删改操作,默认运行
        /// </summary>
        public static bool SplitCatalogNotAllModify
        {
            get
            {
                String val = GetBIMValue("SPLIT_CATALOG_NOT_ALL_MODIFY");
                // Compared against upper-case "YES", unlike the lower-case "yes" used by most
                // flags.
                return val == "YES";
            }
        }

        /// <summary>
        /// 打印签字透明度
        /// </summary>
        public static bool IsPlotSignImgTransparency
        {
            get
            {
                String val = GetBIMValue("PLOT_IMG_TRANSPARENCY");
                return val == "yes";
            }
        }

        /// <summary>
        /// 是否允许更新属性
        /// </summary>
        public static bool EnableChangeUpdateProperties {
            get {
                return GetBIMValue("ENABLE_UPDATE_PROPERTIES") == "yes";
            }
        }

        /// <summary>
        /// 使用校审提资配合流程
        /// </summary>
        public static bool EnableCheckFlowCooperate {
            get {
                return GetBIMValue("ENABLE_CHECKFLOW_COOPERATE") == "yes";
            }
        }

        /// <summary>
        /// 使用校审提资配合流程,指定配合环节
        /// </summary>
        public static String CheckFlowCoopSpecDataID {
            get {
                return GetBIMValue("CHECKFLOW_COOPERATE_SPECDATAID");
            }
        }

        /// <summary>
        /// 是否为基础版本
        /// </summary>
        public static bool IsFenraDexBaseVersion
        {
            get
            {
                // Comes from WebService.s_isBaseVersion rather than from the config cache, so a
                // cache reload does not change it.
                return WebService.s_isBaseVersion;
            }
        }
        /// <summary>
        /// 基础版本指定的入口EZPROJECT模块ID
        /// </summary>
        public static String BaseVersionEZProjectModuleID
        {
            get
            {
                return GetBIMValue("BASE_VERSION_EZPROJECT_MODULEID");
            }
        }
        public static bool IsNewProjectEnabled
        {
            get {
                // Requires both the base version and a configured module ID.
                return IsFenraDexBaseVersion && !String.IsNullOrEmpty(BaseVersionEZProjectModuleID);
            }
        }

        //是否不提示其他专业内容的错误
        public static bool NotAlertOtherTaskEmptyError {
            get {
                return GetBIMValue("NOT_REMIND_WHEN_CO_FILE_NOT_EXIST") == "yes";
            }
        }
        /// <summary>
        /// 是否隐藏打印序列表
        /// </summary>
        public static bool IsHidePrintSealList
        {
            get
            {
                // True when SHOW_PRINTSEALLIST_BUTTON is exactly "YES".
                return GetBIMValue("SHOW_PRINTSEALLIST_BUTTON") == "YES";
            }
        }
        /// <summary>
        /// 是否隐藏打印介质表
        /// </summary>
        public static bool IsHidePrintMediaList
        {
            get
            {
                // True when SHOW_PRINTMEDIALIST_BUTTON is exactly "YES".
                return GetBIMValue("SHOW_PRINTMEDIALIST_BUTTON") == "YES";
            }
        }

        public static bool IsCheckFlowSetFrameType {
            get {
                return GetBIMValue("NO_FRAMETYPE_MODIFY_IN_CHECKFLOW") == "yes";
            }
        }

        /// <summary>
        /// 图纸管理流程根据图框信息设置图纸的图号图名字段的规则
        /// </summary>
        public static String TZMLDrawingNoFormat {
            get {
                return GetBIMValue("TZML_AUTO_MATCH_DRAWNO");
            }
        }

        /// <summary>
        /// 新建图纸目录目录下创建图框时默认比例
        /// </summary>
        public static double CreateDwgDirectoryDefaultScale {
            get {
                String val = GetBIMValue("SET_CREATEDWGDIRECTORY_DEFAULTSCALE");
                // A missing value gives 1.0; Double.Parse uses the current culture, and a
                // non-numeric value throws.
                return String.IsNullOrEmpty(val) ? 1.0 : Double.Parse(val);
            }
        }

        /// <summary>
        /// 检查图纸目录名称是否允许多行
        /// </summary>
        public static bool CheckDwgDirectoryNameMultiLine {
            get {
                // True when the setting is exactly "no".
                return GetBIMValue("TZML_CHECK_NAME_MULTILINE") == "no";
            }
        }
        public static bool IsUseCustomPropertyValues {//USE_CUSTOM_PROPERTYVALUES
            get {
                String val = GetBIMValue("USE_CUSTOM_PROPERTYVALUES");
                return val == "YES";
            }
        }

        //详勘报告编卷模块:需要自动递增编卷号的块属性数据主键,用";"号隔开
        public static String AutoIncrementBlockPropertys {
            get {
                String retVal = GetBIMValue("AUTOINCREMENT_BLOCKPROP_DATAIDS");
                // With no setting, the default ID depends on whether WebService.s_Orguid equals
                // one fixed value.
                if (String.IsNullOrEmpty(retVal)) {
                    if (String.Equals(WebService.s_Orguid, "c23060c2-2cc9-4a78-8874-72fb443fa44a")) {
                        retVal = "0424a01d-014c-4e23-aff6-3ae704d00319";
                    } else if(String.IsNullOrEmpty(retVal)) {
                        retVal = "1ad85cf0-cf91-41c1-9309-a65b2b5dfdb1";//编卷号
                    }                    
                }
                if (!String.IsNullOrEmpty(retVal)) {
                    // Whatever list results, the fixed ID on the next line is appended with a ";"
                    // separator unless the lower-cased list split by DataUtility.Split already
                    // contains it.
                    List<String> ss = DataUtility.Split(retVal.ToLower());
                    if (!ss.Contains("b287b2d4-8368-44f0-8cab-5c6e6d2d6611".ToLower())) {
                        retVal += ";b287b2d4-8368-44f0-8cab-5c6e6d2d6611";//内分柜编卷号
                    }
                }
                return retVal;
            }
        }
        /// <summary>
        /// 对匹配指定规格型号文件,允许分卷次数
        /// </summary>
        public static int CreateDwgDirectorySpecSplitCount {
            get {
                //CD_DWGDIR_SPEC_SPLIT_COUNT， //同一规格文件可分
                String val = GetBIMValue("CD_DWGDIR_SPEC_SPLIT_COUNT");
                // A missing value gives 0; a non-numeric value throws FormatException.
                return String.IsNullOrEmpty(val) ? 0 : Convert.ToInt32(val);
            }
        }

        //模板属性校验:字段名前缀
        public static String TemplatePropertyCheckRequiredPrefix {
            get {
                return GetBIMValue("TEMPLATE_CHECKREQUIRED_PREFIX");
               
            }
        }

        public static bool isSOPValueRequired {
            get {
                // Reads the same cache entry as SopRequired, because keys are upper-cased, but
                // compares the value against "YES" instead of "yes".
                return GetBIMValue("SOPISREQUIRED") == "YES";
            }
        }
        #endregion

        #region 配置项名称
        /// <summary>
        /// Lower-case "yes", the literal that most boolean properties above compare against.
        /// </summary>
        internal const string STRING_YES = "yes";
        internal const string ConfigName_DefValue_Editor = "ConfigName_DefValue_Editor";
        internal const string ConfigName_DefValue_EditDate = "ConfigName_DefValue_EditDate";
        internal const string BIM_CONFIG_TITLE_CZZT_KEY = "BIM_CONFIG_TITLE_CZZT";
        internal const string BIM_CONFIG_TITLE_CZZT_VALUE = "yes";
        internal const string DISABLE_OUTPUT_SEALRECORD_NOISSUE = "DISABLE_OUTPUT_SEALRECORD_NOISSUE";
        internal const string DISABLE_OUTPUT_SEALRECORD_NOISSUE_YES = "yes";
        internal const string INT_EnabledUpdateSpecTree = "INT_EnabledUpdateSpecTree";
        internal const string ITEM_DRAWING_LEGEND_FORM = "ITEM_DRAWING_LEGEND_FORM";
        internal const string Hide_WF_KEY = "Hide_WF";
        internal const string Hide_WF_TRUE = "true";
        internal const string PlotSettings_RememberLastExpand = "PlotSettings_RememberLastExpand";
        internal const string PlotSettings_RememberLastExpand_True = "true";
        internal const string BIM_Project_View_CommonProjects_SpecOwner_Condition = "'";
        /// <summary>
        /// The UNC prefix, two backslashes.
        /// </summary>
        internal const string SHARE_DISK_CODE = @"\\";
        internal const string WModify_State_Exist = "1";
        internal const string DiskPostFix = "abk";
        internal const string DwgExtname = ".dwg";
        internal const string RarZipExtname = ".zip";
        internal const string s_MoboPanel = "MoboPanel";

        /// <summary>
        /// 用户界面配置项
        /// </summary>
        internal static class ConfigKeyName
        {
            internal const string DefModule = "DefModule";
            internal const string SelTheme = "SelTheme";
            internal const string BimFileView = "BimFileView";
        }

        /// <summary>
        /// 成果提交流程配置项
        /// </summary>
        internal static class ProjectBIMWorkFlowSetting
        {
            internal const string AllowPrintStamp = "AllowPrintStamp";
            internal const string AllowSetFrameType = "AllowSetFrameType";
            internal const string CreatePrintFile = "CreatePrintFile";
            internal const string FileNameHandlerFlag = "FileNameHandlerFlag";
            internal const string KeyProcFc = "KeyProcFc";
            internal const string PrintStampIsFrmPrint = "PrintStampIsFrmPrint";
            internal const string SOPBaseDataDescription = "SOPBaseDataDescription";
        }

        /// <summary>
        /// 成果批量提交流程配置项
        /// </summary>
        internal static class ProjectBIMBatchWorkFlowSetting
        {
            internal const string DWGProcessCategory = "DWGProcessCategory";
            internal const string ProcessType = "ProcessType";
        }
        #endregion

        #region 配置开关
        //常用工程视图
        public static String BIM_Project_View_CommonProjects {
            get {
                return GetBIMValue("BIM_Project_View_CommonProjects");
            }
        }
        //提交前校验修改
        public static bool EnableModifyVerification {
            get {
                return GetBIMValue("ENABLE_MODIFY_VERIFICATION") == "yes";
            }
        }
        //界面按旧版CAD显示
        public static bool IsUIDisplayAsOldCAD {
            get {
                return GetBIMValue("UI_DISPLAY_AS_OLDCAD") == "yes";
            }
        }
        //禁止创建网盘目录
        public static bool DisabledDiskDirectoryCreation {
            get {
                return GetBIMValue("DISABLED_DISK_DIRECTORY_CREATION") == "yes";
            }
        }
        //禁止图纸比对
        public static bool DisabledCompareFile {
            get {
                return GetBIMValue("DISABLED_COMPARE_FILE") == "yes";
            }
        }

        /// <summary>
        /// 当前用户的模块中是否有指定模块
        /// </summary>
        public static bool CanDoCommand(string moduleGuid) {
            // Fetches the module list through DataService.GetCadModules on each call; nothing is
            // cached here.
            DataSet ds = DataService.GetCadModules();
            // A null DataSet, a DataSet with no tables, or a first table without a ModuleID column
            // means no modules, so the result is false.
            if (ds == null || ds.Tables.Count == 0 || !ds.Tables[0].Columns.Contains("ModuleID")) {
                return false;
            }
            foreach (DataRow dr in ds.Tables[0].Rows) {
                // Module IDs are compared ignoring case, so GUID strings that differ only in
                // letter case still match.
                if (String.Equals(dr["ModuleID"].ToString(), moduleGuid, StringComparison.OrdinalIgnoreCase)) {
                    return true;
                }
            }
            return false;
        }
        #endregion
    }
}
