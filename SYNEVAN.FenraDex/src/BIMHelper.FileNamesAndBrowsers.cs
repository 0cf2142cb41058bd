/*
 * Helpers on the partial BIMHelper class that print a drawing through a BIMSession, build output
 * file names from drawing properties, run selection dialogs and open web pages in an external
 * browser. Printing passes its inputs and reads its results through one Hashtable that goes to
 * session.Print by ref. The PLT and WB name builders call CreateFileName, which fills ${NAME}
 * placeholders from property rows, and then RemoveEmptyPropertyPart drops <...> segments and
 * tidies separators. ShowWebBrowser completes a URL with session values, picks EzBrowser.exe or
 * Chrome by OS version and file presence, and starts it through ShowEZBrowser. When a project
 * panel exists, browser callbacks are posted to it.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Data;
using System.Drawing;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Diagnostics;
using Microsoft.Win32;

using SYNEVAN.FenraDex.Forms;
using SYNEVAN.FenraDex.Model;

using Form = System.Windows.Forms.Form;
using Control = System.Windows.Forms.Control;
using ICSharpCode.SharpZipLib.Zip;
using SYNEVAN.FenraDex.CADExt;
using Autodesk.AutoCAD.Interop;

namespace SYNEVAN.FenraDex {
    ///<summary>
    ///</summary>
    public partial class BIMHelper {
        ///<summary>
        ///</summary>
        ///<param name="fileid"></param>
        ///<param name="catalogid"></param>
        ///<param name="dwgFilePath"></param>
        ///<param name="isBarCode"></param>
        ///<param name="unplotlayer"></param>
        ///<param name="deviceName"></param>
        ///<param name="mediaName"></param>
        ///<param name="styleSheet"></param>
        ///<param name="toFile"></param>
        ///<param name="extent"></param>
        ///<param name="minPoint"></param>
        ///<param name="maxPoint"></param>
        ///<param name="blockCount"></param>
        ///<param name="sealids"></param>
        ///<param name="barCode"></param>
        ///<param name="pltFile"></param>
        ///<param name="errorMessage"></param>
        ///<returns></returns>
        public static bool DoPrintFile(int fileid, int catalogid, string dwgFilePath, bool isBarCode, string unplotlayer, string deviceName, string mediaName, string styleSheet, bool toFile, bool extent, double[] minPoint, double[] maxPoint, int blockCount, string[] sealids, out string barCode, out string pltFile, out string errorMessage) {
            // Forwards with a null output directory and handle -1; every other argument passes
            // through unchanged.
            return DoPrintFile(fileid, catalogid, dwgFilePath, isBarCode, unplotlayer, deviceName, mediaName, styleSheet, toFile, extent, null, minPoint, maxPoint, -1, blockCount, sealids, out barCode, out pltFile, out errorMessage);
        }
        ///<summary>
        ///</summary>
        ///<param name="fileid"></param>
        ///<param name="catalogid"></param>
        ///<param name="dwgFilePath"></param>
        ///<param name="isBarCode"></param>
        ///<param name="unplotlayer"></param>
        ///<param name="deviceName"></param>
        ///<param name="mediaName"></param>
        ///<param name="styleSheet"></param>
        ///<param name="toFile"></param>
        ///<param name="extent"></param>
        ///<param name="minPoint"></param>
        ///<param name="maxPoint"></param>
        ///<param name="handle"></param>
        ///<param name="blockCount"></param>
        ///<param name="sealids"></param>
        ///<param name="barCode"></param>
        ///<param name="pltFile"></param>
        ///<param name="errorMessage"></param>
        ///<returns></returns>

        public static bool DoPrintFile(int fileid, int catalogid, string dwgFilePath, bool isBarCode, string unplotlayer, string deviceName, string mediaName, string styleSheet, bool toFile, bool extent, string toDirPath, double[] minPoint, double[] maxPoint, long handle, int blockCount, string[] sealids, out string barCode, out string pltFile, out string errorMessage) {
            #region 0
            // Outputs are cleared first so each early return leaves barCode, pltFile and
            // errorMessage null.
            pltFile = null;
            barCode = null;
            errorMessage = null;
            // An empty path fails, but a path without the .dwg extension (compared ignoring case)
            // returns true below without printing, so callers see non-drawing files as handled.
            if (string.IsNullOrEmpty(dwgFilePath)) {
                return false;
            }
            var fileExt = Path.GetExtension(dwgFilePath);
            if (!fileExt.Equals(".dwg", StringComparison.OrdinalIgnoreCase)) {
                return true;
            }

            #endregion
            var result = false;
            // The table carries plot settings into session.Print and comes back, by ref, holding
            // the results read below: m_result, m_returnDataSet, m_printedFiles and, on failure,
            // errormessage.
            Hashtable htParams = new Hashtable();
            htParams["deviceName"] = deviceName;
            htParams["styleSheet"] = styleSheet;
            htParams["mediaName"] = mediaName;
            htParams["minPoint"] = minPoint;
            htParams["maxPoint"] = maxPoint;
            htParams["blockCount"] = blockCount;

            BIMSession session = BIMSession.Create();
            session.Print(fileid, catalogid, dwgFilePath, isBarCode, unplotlayer, false, extent, toFile, toDirPath, handle, sealids, ref htParams, null);
            // Convert.ToBoolean gives false for a missing (null) m_result, so an absent entry
            // reads as failure.
            result = Convert.ToBoolean(htParams["m_result"]);
            if (result) {
                var s = htParams["m_returnDataSet"] as DataSet;
                // The barcode is the propvalue of the first row in the first table whose propname
                // is Barcode; with no such row barCode stays null even on success.
                var rowss = s.Tables[0].Select("propname='Barcode'");
                barCode = rowss.Length == 0 ? null : rowss[0]["propvalue"].ToString();
                var files = htParams["m_printedFiles"] as string[];
                // Only the first printed file is reported.
                pltFile = files[0];
            } else {
                // errorMessage stays null when the table has no errormessage key.
                errorMessage = htParams.Contains("errormessage") ? htParams["errormessage"].ToString() : null;
            }
            return result;
        }


        ///<summary>
        ///</summary>
        ///<param name="path"></param>
        ///<returns></returns>
        public static int DeleteToRecycle(string path) {

            // Passes the result of FileService.DeleteToRecycle straight back.
            return FileService.DeleteToRecycle(path);
        }
        ///<summary>
        ///</summary>
        ///<param name="fileName"></param>
        ///<returns></returns>
        public static string RemoveEmptyPropertyPart(string fileName) {
            string first;
            string second;
            if (!string.IsNullOrEmpty(fileName)) {
                // Each pass cuts from the first '<' through the first '>' after it, so unfilled
                // <...> segments vanish; a '<' with no later '>' ends the loop and stays in the
                // name. Example: "A-<REV>-B" becomes "A--B".
                while (fileName.IndexOf("<") >= 0 && fileName.IndexOf(">", fileName.IndexOf("<")) > 0) {
                    int i = fileName.IndexOf("<");
                    int j = fileName.IndexOf(">", i);
                    first = i > 0 ? fileName.Substring(0, i) : "";
                    second = j < fileName.Length - 1 ? fileName.Substring(j + 1) : "";
                    fileName = first + second;
                }
                // Doubled separators are collapsed in one left-to-right pass, then leading and
                // trailing '-' and '_' are trimmed: "A--B" becomes "A-B" and "-A_" becomes "A".
                fileName = fileName.Replace("--", "-").Replace("__", "_").Trim('-').Trim('_');

            }
            // Null or empty input comes back as it was.
            return fileName;
        }
        ///<summary>
        ///</summary>
        ///<param name="nameFormat"></param>
        ///<param name="drPropertys"></param>
        ///<param name="drawingName"></param>
        ///<param name="drawingNo"></param>
        ///<returns></returns>
        public static string CreateFileName(string nameFormat, DataRow[] drPropertys, string drawingName, string drawingNo) {
            string result;
            #region

            if (string.IsNullOrEmpty(nameFormat)) {
                return null;
            }
            // Upper-casing the whole format makes placeholder names match case-insensitively, but
            // it also upper-cases any literal text in the format; property values inserted
            // afterwards keep their own case.
            result = nameFormat.ToString().ToUpper();
            // Each row replaces ${NAME} with its Value, using the row's Name upper-cased. Example:
            // format "${dwgno}-${rev}" with a row Name "rev", Value "B" and drawingNo "D01"
            // becomes "${DWGNO}-${REV}", then "${DWGNO}-B", then "D01-B" at the next step.
            foreach (var dr in drPropertys)
                result = result.Replace("${" + dr["Name"].ToString().ToUpper() + "}", dr["Value"].ToString());
            #endregion

            // Built-in placeholders are filled after the property rows, so a property named DWGNO
            // or TITLE takes precedence; a null drawingNo removes the ${DWGNO} token.
            result = result.Replace("${DWGNO}".ToUpper(), drawingNo);
            result = result.Replace("${TITLE}".ToUpper(), string.IsNullOrEmpty(drawingName) ? string.Empty : drawingName);
            // The ProcessMenuName setting is read only when the placeholder is present;
            // placeholders with no matching row or built-in value stay in the text as ${...}.
            if (result.IndexOf("${PROCESSNAME}") > -1) {
                string pName_formName = BIMConfig.GetBIMValue("ProcessMenuName");
                result = result.Replace("${PROCESSNAME}".ToUpper(), string.IsNullOrEmpty(pName_formName) ? string.Empty : pName_formName);
            }
            return RemoveEmptyPropertyPart(result);
        }

        ///<summary>
        ///</summary>
        ///<param name="propertys"></param>
        ///<param name="drawingName"></param>
        ///<param name="drawingNo"></param>
        ///<param name="blockid"></param>
        ///<param name="blockName"></param>
        ///<returns></returns>
        public static string CreatePLTFileName(DataSet propertys, string drawingName, string drawingNo, string blockid, string blockName) {
            #region
            #endregion
            string result = null;
            // Property rows are chosen by a LIKE match of blockid anywhere in guidpath, so any row
            // whose path contains that id is used.
            var drPropertys = propertys.Tables[0].Select(string.Format("guidpath LIKE '%{0}%'", blockid));
            if (drPropertys.Length != 0) {
                // With matching rows but no plt_filenameformat setting, the drawing number alone
                // is the base name.
                var fileNameFormat = BIMConfig.GetBIMValue("plt_filenameformat");
                if (string.IsNullOrEmpty(fileNameFormat)) {
                    result = drawingNo;
                } else {
                    result = CreateFileName(fileNameFormat, drPropertys, drawingName, drawingNo);
                }
            }
            // No matching rows, or a format that produced nothing, falls back to drawingName
            // followed directly by drawingNo with no separator.
            if (string.IsNullOrEmpty(result)) {
                result = drawingName + drawingNo;
            }
            result = ResetFileName(result);
            // Unless selectplotname is exactly "customized", a yyyyMMddHHmmss timestamp is
            // appended, joined by '-' unless the name already ends with one: "D01" becomes "D01-"
            // plus 14 digits. The customized path only trims separators, so repeated runs can give
            // the same name.
            bool isUseCustomizeFilename = BIMConfig.GetBIMValue("selectplotname") == "customized";
            if (isUseCustomizeFilename) {
                result = result.Trim('-').Trim('_');
            } else {
                string resultFormat = result.EndsWith("-") ? "{0}{1}" : "{0}-{1}";
                result = string.Format(resultFormat, result, DateTime.Now.ToString("yyyyMMddHHmmss"));
            }
            // ResetFileName runs again because the timestamp step changed the text, and
            // RemoveEmptyPropertyPart then strips <...> segments and tidies separators.
            result = ResetFileName(result);
            return RemoveEmptyPropertyPart(result);
        }

        ///<summary>
        ///</summary>
        ///<param name="propertys"></param>
        ///<param name="drawingName"></param>
        ///<param name="drawingNo"></param>
        ///<param name="blockid"></param>
        ///<param name="blockName"></param>
        ///<returns></returns>
        public static string CreateWBFileName(DataSet propertys, string drawingName, string drawingNo, string blockid, string blockName) {
            #region
            #endregion
            // Same steps as CreatePLTFileName, but driven by the wb_filenameformat and
            // selectwbname settings, with ".zip" added at the end.
            string result = null;
            var drPropertys = propertys.Tables[0].Select(string.Format("guidpath LIKE '%{0}%'", blockid));
            if (drPropertys.Length != 0) {
                var fileNameFormat = BIMConfig.GetBIMValue("wb_filenameformat");
                if (string.IsNullOrEmpty(fileNameFormat)) {
                    result = drawingNo;
                } else {
                    result = CreateFileName(fileNameFormat, drPropertys, drawingName, drawingNo);
                }
            }
            if (string.IsNullOrEmpty(result)) {
                result = drawingName + drawingNo;
            }
            result = ResetFileName(result);
            bool isUseCustomizeFilename = BIMConfig.GetBIMValue("selectwbname") == "customized";
            if (isUseCustomizeFilename) {
                result = result.Trim('-').Trim('_');
            } else {
                string resultFormat = result.EndsWith("-") ? "{0}{1}" : "{0}-{1}";
                result = string.Format(resultFormat, result, DateTime.Now.ToString("yyyyMMddHHmmss"));
            }
            // The extension is added before RemoveEmptyPropertyPart, whose final trim leaves
            // ".zip" alone because it ends in neither '-' nor '_'.
            result = ResetFileName(result) + ".zip";
            return RemoveEmptyPropertyPart(result);
        }

        ///<summary>
        ///</summary>
        ///<param name="dwgFilePath"></param>
        public static void PreviewDwgFile(string dwgFilePath) {
            #region
            #endregion
            try {
                // A failure to open the drawing is logged and shown to the user instead of being
                // thrown, so callers get no sign of it.
                CadUtility.OpenDocument(dwgFilePath);
            } catch (Exception ex) {
                Log.Write(ex);
                ShowMessage("预览图纸失败，" + ex.Message);
            }
        }
        ///<summary>
        ///</summary>
        ///<param name="formTitle"></param>
        ///<param name="catalogid"></param>
        ///<param name="fileid"></param>
        public static void GetBatchUpdateDwgBlockInfo(string formTitle, int catalogid, int fileid) {
            #region
            #endregion
            try {

            } catch (Exception ex) {
                Log.Write(ex);
                ShowMessage("批量设置属性失败，" + ex.Message);
            }
        }
        ///<summary>
        ///</summary>
        ///<param name="name"></param>
        ///<returns></returns>
        public static DataRow SelectProject(string name) {
            #region
            #endregion
            DataRow result = null;
            // The dialog is modal, owned by the design panel and disposed by the using block;
            // anything but OK returns null.
            using (FrmSelectProject f = new FrmSelectProject()) {
                if (f.ShowDialog(BIMDesignPanel.Instance) == DialogResult.OK) {
                    result = f.GetSelectedProject();
                }
            }
            return result;
        }
        ///<summary>
        ///</summary>
        ///<param name="setPrjValues"></param>
        ///<returns></returns>
        public static DataRow SelectProject2(bool setPrjValues) {
            #region
            #endregion
            DataRow result = null;
            using (FrmDicGridView f = new FrmDicGridView()) {
                // The grid is bound to ProjectDicDataID; unlike SelectProject it is shown with no
                // owner window, and null is returned unless the user confirms.
                f.Text = "选择项目";
                f.SetPrjValues = setPrjValues;
                f.DataID = ProjectDicDataID;
                if (f.ShowDialog() == DialogResult.OK) {
                    result = f.GetSelectedRow();
                }
            }
            return result;
        }
        ///<summary>
        ///</summary>
        public static string MasterDataID {
            // Read from BIMConfig on every access; nothing is cached.
            get {
                return BIMConfig.GetBIMValue("MasterDataID");
            }
        }
        ///<summary>
        ///</summary>
        ///<param name="pageRow"></param>
        ///<param name="bizGuid"></param>
        ///<param name="titleField"></param>
        ///<returns></returns>
        public static DataSet GetPageData(DataRow pageRow, string bizGuid, out string titleField) {
            #region
            #endregion
            DataSet result = null;
            titleField = null;
            // masterDataid is the configured master data id, while masterDataID below is the key
            // value read from pageRow; the two names differ only in case.
            var masterDataid = MasterDataID;
            var thisDataID = pageRow["DataID"].ToString();
            // An empty DataID returns null with titleField null.
            if (!string.IsNullOrEmpty(thisDataID)) {
                string masterIdFieldName = null;
                string nameFieldName = null;
                // The foreign-key lookup supplies the name of the pageRow column that holds the
                // master key; nameFieldName is filled but not used here.
                DataService.GetForeignKey(masterDataid, thisDataID, out masterIdFieldName, out nameFieldName);
                var masterDataID = pageRow[masterIdFieldName].ToString();
                // The view gets the page's DataID, the configured master id and the master key
                // value taken from pageRow.
                result = DataService.OpenDataView1(thisDataID, masterDataid, masterDataID);
                if (result != null && result.Tables.Count > 0 && result.Tables[0].Rows.Count > 0) {
                    // titleField is set only when the first table has rows: the configured title
                    // field, or else the first column's name.
                    titleField = DataService.GetTitleField(thisDataID);
                    if (string.IsNullOrEmpty(titleField)) {
                        titleField = result.Tables[0].Columns[0].ColumnName;
                    }
                }
            }
            return result;

        }

        #region 运行环境
        ///<summary>
        ///</summary>
        ///<returns></returns>
        public static bool CheckIsXP() {
            // Environment.OSVersion reports NT major version 5 for Windows 2000, XP and Server
            // 2003, so all of these count as XP here.
            var version = Environment.OSVersion;
            Log.Write("NT:" + version.Version.Major.ToString());
            return version.Version.Major == 5;
        }
        ///<summary>
        ///</summary>
        ///<returns></returns>
        static int AppIEMaxVersion() {
            #region
            #endregion
            // The default applies when no version value is present or the major version isn't one
            // of those listed. A missing Internet Explorer key makes regkey null, and the
            // exception is caught in WriteRegistry.
            int ieVersion = 9999;
            string regpath = @"SOFTWARE\Microsoft\Internet Explorer";
            RegistryKey regkey = Registry.LocalMachine.OpenSubKey(regpath);
            // svcVersion is preferred over Version when both exist.
            object ieVer = regkey.GetValue("svcVersion") ?? regkey.GetValue("Version");
            if (ieVer != null) {
                // Only the major part is used: a version string "11.0.9600.1" splits to "11" and
                // maps to 11001. A non-numeric major part makes Convert.ToInt32 throw, which
                // WriteRegistry catches and logs.
                int intVer = Convert.ToInt32(ieVer.ToString().Split('.')[0]);
                if (intVer == 8) {
                    ieVersion = 8888;
                } else if (intVer == 9) {
                    ieVersion = 9999;
                } else if (intVer == 10) {
                    ieVersion = 10001;
                } else if (intVer == 11) {
                    ieVersion = 11001;
                }
            }
            return ieVersion;
        }
        private static void WriteRegistry() {
            try {
                int ieVersion = AppIEMaxVersion();
                string regpath = @"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION";
                // The value is named after the running executable, so the setting applies only to
                // this process name.
                string exename = Process.GetCurrentProcess().ProcessName + ".exe";
                // The key sits under HKEY_CURRENT_USER and is opened writable, or created when it
                // is missing.
                RegistryKey key = Registry.CurrentUser.OpenSubKey(regpath, RegistryKeyPermissionCheck.ReadWriteSubTree) ??
                                  Registry.CurrentUser.CreateSubKey(regpath);
                if (key != null) {
                    // Written as a DWORD on each call, replacing any earlier value.
                    key.SetValue(exename, ieVersion, RegistryValueKind.DWord);
                    key.Close();
                }
            } catch (Exception ex) {
                // Registry failures are only logged; the browser is still shown with whatever
                // setting already exists.
                Log.Write(ex);
            }
        }

        #endregion
        private static void ShowIEBrowser(string title, string url, EventHandler documentCompleted, EventHandler formClosed) {
            #region
            // The project panel is captured once. When it exists, callbacks are posted to its UI
            // thread with BeginInvoke and run asynchronously; otherwise they run directly on the
            // raising thread.
            BIMProjectPanel bpp = BIMProjectPanel.Instance;
            WriteRegistry();//ie 本身设置没有变化
            FrmWebBrowser f = new FrmWebBrowser();
            f.Text = title;
            f.Browser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler((s, e) => {
                if (documentCompleted != null) {
                    if (bpp == null) {
                        documentCompleted(s, e);
                    } else {
                        bpp.BeginInvoke((MethodInvoker)delegate {
                            documentCompleted(s, e);
                        });
                    }
                }
            });
            if (formClosed != null) {
                // The try covers formClosed only when it runs inline; a posted call runs later on
                // the panel's thread, outside this handler.
                f.FormClosed += new FormClosedEventHandler((s, e) => {
                    try {
                        if (bpp == null) {
                            formClosed(s, e);
                        } else {
                            bpp.BeginInvoke((MethodInvoker)delegate {
                                formClosed(s, e);
                            });
                        }
                    } catch (Exception ex) {
                        Log.Write(ex);
                    }
                });
            }
            // Navigation waits until the form is first shown, so the url loads into a browser
            // control that is already on screen.
            f.Shown += delegate(object sender, EventArgs e) {
                f.Browser.Navigate(url);
            };
            // The form is modeless: the method returns at once and the callbacks fire later.
            f.Show();
            #endregion
        }

        ///<summary>
        ///</summary>
        ///<param name="ezbrowserpath"></param>
        ///<param name="title"></param>
        ///<param name="url"></param>
        ///<param name="documentCompleted"></param>
        ///<param name="formClosed"></param>
        ///<returns></returns>
        public static Process ShowEZBrowser(string ezbrowserpath, string title, string url, EventHandler documentCompleted, EventHandler formClosed) {
            #region 调用指定浏览器
            BIMProjectPanel bpp = BIMProjectPanel.Instance;
            // The current process id, not a window handle, is passed as parent.hwnd.
            int nHwnd = Process.GetCurrentProcess().Id;
            StringBuilder cmdLine = new StringBuilder();
            // The command line reads url="<url>" chrome.title="<title>" parent.hwnd=<id>, with
            // each value wrapped in double quotes as given.
            cmdLine.Append(string.Format("url=\"{0}\" ", url));
            cmdLine.Append(string.Format("chrome.title=\"{0}\" ", title));
            cmdLine.Append(string.Format("parent.hwnd={0}", nHwnd));
            Process p = Process.Start(ezbrowserpath, cmdLine.ToString());
            // EnableRaisingEvents must be set for the Exited event to fire.
            p.EnableRaisingEvents = true;
            // On exit, formClosed runs when supplied. Otherwise documentCompleted runs a second
            // time, directly on the thread that raises Exited, with no marshalling or exception
            // handling.
            p.Exited += new EventHandler((s, e) => {
                if (formClosed == null) {
                    if (documentCompleted != null) {
                        documentCompleted(s, e);
                    }
                } else {
                    try {
                        if (bpp == null) {
                            formClosed(s, e);
                        } else {
                            bpp.BeginInvoke((MethodInvoker)delegate {
                                formClosed(s, e);
                            });
                        }
                    } catch (Exception ex) {
                        Log.Write(ex);
                    }
                }
            });
            // documentCompleted is raised right after the process starts, with null sender and
            // args, not after any page has loaded.
            if (documentCompleted != null) {
                try {
                    if (bpp == null) {
                        documentCompleted(null, null);
                    } else {
                        bpp.BeginInvoke((MethodInvoker)delegate {
                            documentCompleted(null, null);
                        });
                    }
                } catch (Exception ex) {
                    Log.Write(ex);
                }
            }

            return p;
            #endregion
        }
        ///<summary>
        ///</summary>
        ///<returns></returns>
        public static string GetChromePath() {
            // A saved ChromePath setting is used as it is; the standard install folders are
            // searched only when no setting exists.
            string chromePath = BIMSetting.GetSetting("ChromePath");
            if (string.IsNullOrEmpty(chromePath)) {
                // In a 32-bit process ProgramFiles already points to the x86 folder, so both
                // checks may look in the same place.
                chromePath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + @"\Google\Chrome\Application\chrome.exe";
                if (!File.Exists(chromePath)) {
                    chromePath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + @"\Google\Chrome\Application\chrome.exe";
                }
            }
            // A saved path whose file no longer exists also reaches this prompt.
            if (string.IsNullOrEmpty(chromePath) || !File.Exists(chromePath)) {
                ShowMessage("未找到google浏览器，请手工指定浏览器chome.exe。");
                // The dialog repeats until a file named chrome.exe is chosen, which is saved for
                // later calls, or until the user cancels, which returns null. Only the file name
                // is checked.
                while (true) {
                    using (System.Windows.Forms.OpenFileDialog file = new System.Windows.Forms.OpenFileDialog()) {
                        file.Filter = "谷歌浏览器|chrome.exe";
                        file.Title = "选择浏览器chrome.exe";
                        if (file.ShowDialog() == DialogResult.OK) {
                            chromePath = file.FileName;
                            if (Path.GetFileName(chromePath).Equals("chrome.exe", StringComparison.OrdinalIgnoreCase)) {
                                BIMSetting.SetSetting("ChromePath", chromePath);
                                break;
                            }
                            chromePath = null;
                            MessageBox.Show("该文件不是谷歌浏览器。");
                            continue;
                        }
                        chromePath = null;
                        break;
                    }
                }
            }
            return chromePath;
        }

        ///<summary>
        ///</summary>
        ///<param name="title"></param>
        ///<param name="url"></param>
        public static Process ShowWebBrowser(string title, string url) {
            // Opens the page with no callbacks.
            return ShowWebBrowser(title, url, null, null);
        }

        ///<summary>
        ///</summary>
        ///<param name="title"></param>
        ///<param name="url"></param>
        ///<param name="documentCompleted"></param>
        ///<param name="formClosed"></param>
        public static Process ShowWebBrowser(string title, string url, EventHandler documentCompleted, EventHandler formClosed) {
            try {
                #region 统一加上访问令牌
                #region hook
                // A url that doesn't start with http is treated as relative to WebService.Url,
                // with a '/' added when missing: "page" becomes WebService.Url + "/page".
                if (!url.StartsWith("http", StringComparison.OrdinalIgnoreCase)) {
                    url = WebService.Url + (url.StartsWith("/") ? url : "/" + url);
                }
                #endregion
                Process p = null;
                // Each session parameter is appended only when the url lacks it, so values already
                // present are kept.
                if (url.IndexOf("access_token=") < 0) {
                    url = url + (url.Contains("?") ? "&" : "?") + "access_token=" + WebService.s_Token;
                }
                // orguid and NetType are joined with '&', relying on the '?' added above or
                // already in the url.
                if (url.IndexOf("orguid=") < 0) {
                    url = url + "&orguid=" + WebService.s_Orguid;
                }
                if (url.IndexOf("NetType=") < 0) {
                    url = url + "&NetType=" + WebService.s_NetType.ToString();
                }
                string selectedOpenType = BIMConfig.GetBIMValue("openezbrowser");
                if (selectedOpenType == "blockframe") {
                    // This is appended whenever openezbrowser is set to blockframe, even if the
                    // url already carries it.
                    url += "&blockframe=blockframe";
                }
                string mycorpid = WebService.getEZCorpid();
                if (!string.IsNullOrEmpty(mycorpid)) {
                    url = url + "&mycorpid=" + mycorpid;
                }
                // A timestamp down to ten-thousandths of a second makes each generated url differ.
                url = url + (url.Contains("?") ? "&" : "?") + "rnd=" + DateTime.Now.ToString("yyyyMMddHHmmssffff");
                // The logged copy hides the token value.
                Log.Write(Regex.Replace(url, "access_token=[^&]*", "access_token=***"));
                string defaultEzPath = Path.Combine(DesignDirectory, "EzBrowser.exe");
                // On NT 5 systems Chrome is used and both callbacks are dropped, so neither fires.
                // Elsewhere EzBrowser.exe from DesignDirectory gets the callbacks, and Chrome
                // without callbacks is the fallback when that file is missing.
                if (CheckIsXP()) {
                    string chromePath = GetChromePath();
                    Log.Write(chromePath);
                    if (!string.IsNullOrEmpty(chromePath) && File.Exists(chromePath)) {
                        formClosed = null;
                        documentCompleted = null;
                        p = ShowEZBrowser(chromePath, title, url, documentCompleted, formClosed);
                    }
                } else {
                    if (File.Exists(defaultEzPath)) {
                        p = ShowEZBrowser(defaultEzPath, title, url, documentCompleted, formClosed);
                    } else {
                        formClosed = null;
                        documentCompleted = null;
                        string chromePath = GetChromePath();
                        if (!string.IsNullOrEmpty(chromePath) && File.Exists(chromePath)) {
                            p = ShowEZBrowser(chromePath, title, url, documentCompleted, formClosed);
                        }
                    }
                }
                // p is null when no browser was found or the user cancelled the Chrome prompt.
                return p;
            } catch (Exception ex) {
                // Any exception, including one from starting the process, is logged and turns into
                // a null result.
                Log.Write(ex);
                return null;
            }
            #endregion
        }

        ///<summary>
        ///</summary>
        ///<param name="cmd"></param>
        ///<returns></returns>
        public static string GetSOPDataID(string cmd) {
            #region 规定目录设置优先
            #region
            #endregion
            // A command-specific key takes priority over the general WorkTicketSOP setting: for
            // cmd "Sign" the key "Sign_SOPDataID" is read first.
            var result = BIMConfig.GetBIMValue(string.Format("{0}_SOPDataID", cmd));
            if (string.IsNullOrEmpty(result)) {
                result = BIMConfig.GetBIMValue("WorkTicketSOP");
            }
            return result;
            #endregion
        }
        ///<summary>
        ///</summary>
        ///<param name="sopDataid"></param>
        ///<param name="catalogid"></param>
        ///<param name="txtSOPValue"></param>
        ///<returns></returns>
        public static DataRow[] SelectSOPValue(string sopDataid, int catalogid, TextBox txtSOPValue) {
            DataRow[] result = null;
            #region
            // The form holding the text box sets the dialog's size and is its owner.
            Form f = txtSOPValue.FindForm() as Form;
            string selectedOpenType = BIMConfig.GetBIMValue("selectsoptable");
            using (FrmDicGridView fg = new FrmDicGridView()) {
                GlobalParams gp = new GlobalParams();
                gp.Add("CatalogID", catalogid);
                fg.SetPrjValues = true;
                fg.Size = f.Size;
                fg.DataID = sopDataid;
                fg.Text = "SOP选择";
                // Multi-select is on only when selectsoptable is "grid".
                fg.MultiSelect = selectedOpenType == "grid";
                fg.GlobalParams = gp.Table;
                // Tag holds the comma-joined keys of the last choice and is passed back so the
                // grid can show them as checked.
                fg.CheckValues = txtSOPValue.Tag == null ? null : txtSOPValue.Tag.ToString();
                if (fg.ShowDialog(f) == DialogResult.OK) {
                    // Checked rows take priority; with none checked, the single selected row is
                    // used.
                    result = fg.GetCheckedRows();
                    if (result.Length == 0) {
                        DataRow dr = fg.GetSelectedRow();
                        if (dr != null) {
                            result = new DataRow[] { dr };
                        }
                    }
                    // Confirming with nothing chosen clears both Text and Tag; cancelling leaves
                    // the text box unchanged and returns null.
                    if (result.Length == 0) {
                        txtSOPValue.Text = string.Empty;
                        txtSOPValue.Tag = null;
                    } else {
                        // Text gets the values of the column named by GetColumnName(2) and Tag the
                        // primary-key values, in the same order: keys A and B with names X and Y
                        // give Text "X,Y" and Tag "A,B".
                        var columnName = fg.GetColumnName(2);
                        var columnText = fg.GetPrimaryKey();
                        StringBuilder guids = new StringBuilder();
                        StringBuilder sb = new StringBuilder();
                        foreach (DataRow drEmp in result) {
                            if (guids.Length > 0) {
                                guids.Append(",");
                                sb.Append(",");
                            }
                            guids.Append(drEmp[columnText]);
                            sb.Append(drEmp[columnName]);
                        }
                        txtSOPValue.Text = sb.ToString();
                        txtSOPValue.Tag = guids.ToString();
                    }
                }
            }
            #endregion
            #region
            #endregion
            return result;
        }

        ///<summary>
        ///</summary>
        ///<param name="sopDataid"></param>
        ///<param name="catalogid"></param>
        ///<param name="panelSOP"></param>
        ///<param name="taskid"></param>
        ///<param name="mynodetype"></param>
        ///<param name="sopMustChecked"></param>
        ///<param name="flow_dataid"></param>
        ///<returns></returns>

        public static int InitSOPVGrid(string sopDataid, int catalogid, Control panelSOP, int taskid, string mynodetype, bool sopMustChecked, string flow_dataid) {
            // Uses autoSize true, throwOtherTaskEmpty true and null for the last argument.
            return InitSOPVGrid(sopDataid, catalogid, panelSOP, taskid, true, mynodetype, sopMustChecked, flow_dataid, true, null);
        }

        ///<summary>
        ///</summary>
        ///<param name="sopDataid"></param>
        ///<param name="catalogid"></param>
        ///<param name="panelSOP"></param>
        ///<param name="taskid"></param>
        ///<param name="autoSize"></param>
        ///<param name="mynodetype"></param>
        ///<param name="sopMustChecked"></param>
        ///<param name="flow_dataid"></param>
        ///<returns></returns>
        public static int InitSOPVGrid(string sopDataid, int catalogid, Control panelSOP, int taskid, bool autoSize, string mynodetype, bool sopMustChecked, string flow_dataid) {
            // Keeps the caller's autoSize; throwOtherTaskEmpty defaults to true and the last
            // argument to null.
            return InitSOPVGrid(sopDataid, catalogid, panelSOP, taskid, autoSize, mynodetype, sopMustChecked, flow_dataid, true, null);
        }

        ///<summary>
        ///</summary>
        ///<param name="sopDataid"></param>
        ///<param name="catalogid"></param>
        ///<param name="panelSOP"></param>
        ///<param name="taskid"></param>
        ///<param name="autoSize"></param>
        ///<param name="mynodetype"></param>
        ///<param name="sopMustChecked"></param>
        ///<param name="flow_dataid"></param>
        ///<param name="throwOtherTaskEmpty"></param>
        ///<returns></returns>
        public static int InitSOPVGrid(string sopDataid, int catalogid, Control panelSOP, int taskid, bool autoSize, string mynodetype, bool sopMustChecked, string flow_dataid, bool throwOtherTaskEmpty) {
            // Passes null as the final argument of the full overload.
            return InitSOPVGrid(sopDataid, catalogid, panelSOP, taskid, autoSize, mynodetype, sopMustChecked, flow_dataid, throwOtherTaskEmpty, null);
        }
    }
}
