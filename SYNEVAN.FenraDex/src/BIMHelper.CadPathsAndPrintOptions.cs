/*
 * Launches a drawing comparison, reads CAD folders from the registry, cleans file and folder
 * names, applies server print settings to dialog controls, and builds tree images and tree nodes
 * for an AutoCAD add-in. A comparison starts in CompareTZFile and moves to a pool thread. There
 * TryRegCompareOcx registers a control through a hidden batch file and later sends the compare
 * command to the CAD command line. Print settings come from GetDcoreConfig, which prefers a key
 * scoped by the current navigation guid and falls back to the plain key, and then set the Enabled,
 * Visible, Checked and Text of the given controls. The parameterless GetCadPathFromRegedit fills
 * static folder fields and skips the lookup while s_localRootFolder is set. The
 * CreateBySelectedNode overloads only supply default arguments and forward to one fuller overload.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Win32;
using Autodesk.AutoCAD.GraphicsSystem;

using AcAp = Autodesk.AutoCAD.ApplicationServices.Application;
using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.Helper;
using SYNEVAN.FenraDex.Forms;
using DevExpress.XtraEditors;

namespace SYNEVAN.FenraDex
{
    public partial class BIMHelper
    {
        /// <summary>
        /// Errors raised on the pool thread are logged there; this handler only covers the
        /// window lookup, the close message and queuing the work item.
        /// </summary>
        public static void CompareTZFile(string baseVersionFile, string compareVersionFile)
        {
            try
            {
                // Looks up a top-level window by its exact title; a zero handle means no such
                // window is open, and the close request is skipped.
                IntPtr hWnd = FindWindow(null, "比图精灵");
                if (hWnd != IntPtr.Zero)
                {
                    // Asks the found window to close before the new comparison command is queued.
                    SendMessage(hWnd, WM_CLOSE, 0, null);
                }

                // Registration and the command are queued on a pool thread, so this method returns
                // before either has run, and the empty command below is sent first.
                ThreadPool.QueueUserWorkItem(delegate
                {
                    try
                    {
                        // The compare command is sent only from the exited callback, so if the
                        // CADFunc folder is missing no comparison command is sent at all.
                        TryRegCompareOcx(delegate
                        {
                            // Builds cmp followed by both paths, each wrapped in caret-prefixed
                            // quotes, and ends with a newline; for a.dwg and b.dwg this gives cmp
                            // ^"a.dwg^" ^"b.dwg^" and a newline.
                            string cmdtext = string.Format("cmp ^\"{0}^\" ^\"{1}^\"\n", baseVersionFile, compareVersionFile);
                            CadUtility.SendCommand(cmdtext);
                        });
                    }
                    catch (System.Exception poolEx)
                    {
                        Log.Write(poolEx);
                    }
                });
                // Sent on the calling thread right after queuing, ahead of the comparison command.
                CadUtility.SendCommand("");
            }
            catch (System.Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage(ex.Message);
            }
        }

        /// <summary>
        /// Polls on a pool thread until dwfFilePath is no longer locked and then runs callback
        /// there; each round sleeps first, so the first check comes after one sleep_milliseconds.
        /// </summary>
        private static void TryOpenUntilSuccessful(string dwfFilePath, int sleep_milliseconds, int max_loop, MethodInvoker callback)
        {
            ThreadPool.QueueUserWorkItem(delegate 
            {
                try
                {
                    int loop = 0; bool locked = false;
                    do
                    {
                        Thread.Sleep(sleep_milliseconds);
                        loop++;
                        // With max_loop 3 the file is checked after the first, second and third
                        // sleeps, and the fourth sleep ends the loop with locked still holding the
                        // third result, so a file locked throughout never reaches the callback.
                        if (loop > max_loop)
                        {
                            break;
                        }
                        locked = FileHelper.IsFileLocked(dwfFilePath);
                    } while (locked);

                    // When max_loop is 0 or less, the loop breaks before any check while locked
                    // still holds its initial false, so the callback runs without the file being
                    // tested.
                    if (!locked)
                    {
                        if (callback != null)
                        {
                            // The callback runs on the pool thread, not on the thread that called
                            // this method.
                            callback();
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // Exceptions from the polling or from the callback are logged and shown from
                    // the pool thread.
                    Log.Write(ex);
                    ShowMessage(ex.Message);
                }
            });
        }

        public static bool Is64Bit
        {
            get
            {
                return (IntPtr.Size == 8); // 不同的平台IntPtr的大小不同
            }
        }

        /// <summary>
        /// Joins the running assembly's folder with FenraDexService\compare.ocx and returns that
        /// path whether or not the file exists.
        /// </summary>
        internal static string GetFenraDexServicePath()
        {
            string navFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string cmpocxPath = Path.Combine(navFolder, @"FenraDexService\compare.ocx");
            return cmpocxPath;
        }

        /// <summary>
        /// Registers the compare control by writing and starting a one-line batch file; it does not
        /// wait for regsvr32 to finish and instead hands exited to CadApp.SetTimeout with 1000.
        /// </summary>
        public static void TryRegCompareOcx(MethodInvoker exited)
        {
            string cmpocxPath = Path.Combine(DesignDirectory, @"CADFunc");
            // Without DesignDirectory\CADFunc nothing is written or started, and exited is never
            // invoked.
            if (Directory.Exists(cmpocxPath))
            {
                // Pointer size picks the Register-AMD64 subfolder in a 64-bit process and Register
                // otherwise.
                string file_path = Path.Combine(cmpocxPath, Is64Bit? "Register-AMD64" : "Register");
                string file_fullpath = Path.Combine(file_path, Is64Bit? "compare.ocx" : "compare.ocx");
                string run_bat = Path.Combine(file_path, "run.bat");
                // The control path is quoted so folders with spaces stay one argument, and /s
                // keeps regsvr32 silent.
                string run_bat_text = string.Format("regsvr32 \"{0}\" /s", file_fullpath);
                // Overwrites any run.bat from an earlier call; if the subfolder is missing this
                // throws, and the exception goes to the caller.
                File.WriteAllText(run_bat, run_bat_text);
                if (File.Exists(run_bat))
                {
                    Process proc = new Process();
                    proc.StartInfo.FileName = run_bat;
                    // Hidden window style and CreateNoWindow together keep a console window from
                    // appearing.
                    proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    proc.StartInfo.CreateNoWindow = true;
                    proc.Start();
                    if (exited != null)
                    {
                        CadApp.SetTimeout(1000, exited);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the FullPath value under HKCU
        /// Software\Autodesk\ObjectDBX\{tangentPath}\{version}, for example ObjectDBX\T\1.0 for T
        /// and 1.0, or null when either argument is empty or the key or value is absent.
        /// </summary>
        public static string GetTangentFullPath(string tangentPath, string version)
        {
            object o1;

            if (string.IsNullOrEmpty(tangentPath))
            {
                return null;
            }

            if (string.IsNullOrEmpty(version))
            {
                return null;
            }

            o1 = null;

            string tangent_key = string.Format(@"Software\Autodesk\ObjectDBX\{0}\{1}", tangentPath, version);

            RegistryKey rk = Registry.CurrentUser.OpenSubKey(tangent_key);
            if (rk != null)
            {
                o1 = rk.GetValue("FullPath");
            }
            // A non-string registry value is returned through its ToString.
            return (o1 == null) ? null : o1.ToString();
        }

        /// <summary>
        /// Each out folder starts as null, so every return, including the failure paths, leaves
        /// them defined; errorMessage is written only when false is returned.
        /// </summary>
        public static bool GetCadPathFromRegedit(string cadVersion, out string cadAppFolder,
                                                 out string localRootFolder, out string roamableRootFolder, ref string errorMessage)
        {
            cadAppFolder = null;
            localRootFolder = null;
            roamableRootFolder = null;
            try
            {
                if (string.IsNullOrEmpty(cadVersion))
                {
                    errorMessage = "没有传参cadVersion - 未明确CAD平台版本";
                    return false;
                }

                BIMSession bimSession = BIMSession.Create();
                // The install folder is assigned before the registry check, so on the missing-key
                // failure cadAppFolder may already hold a value while the other two stay null.
                cadAppFolder = bimSession.GetCadInstallPath();
                RegistryKey rk = DwgHelper.GetCurrVersionRegistryKey();
                if (rk == null)
                {
                    errorMessage = "注册表里没有当前版本的信息";
                    return false;
                }
                // Each root folder is read on its own; a missing value leaves that out parameter
                // null, but the method still returns true.
                object obj_rk2 = rk.GetValue(@"LocalRootFolder");
                if (obj_rk2 != null)
                {
                    localRootFolder = obj_rk2.ToString();
                }
                object obj_rk3 = rk.GetValue(@"RoamableRootFolder");
                if (obj_rk3 != null)
                {
                    roamableRootFolder = obj_rk3.ToString();
                }
                return true;
            }
            catch (System.Exception exmsg)
            {
                Log.Write(exmsg);
                // Exceptions are logged and returned as the message text behind a fixed prefix.
                errorMessage = "发生异常: " + exmsg.Message;
                return false;
            }
        }

        /// <summary>
        /// Fills s_cadAppFolder, s_localRootFolder and s_roamableRootFolder, skipping the lookup
        /// while s_localRootFolder is non-null; a registry without LocalRootFolder therefore
        /// triggers a fresh lookup, and possibly a message, on every call.
        /// </summary>
        public static void GetCadPathFromRegedit()
        {
            if (s_localRootFolder == null)
            {
                BIMSession bimSession = BIMSession.Create();
                string cadVersion = bimSession.GetCADVersion(null);
                string errorMessage = null;
                // The out arguments write straight into the static fields, so even a failed lookup
                // may leave s_cadAppFolder set.
                bool success = GetCadPathFromRegedit(cadVersion, out s_cadAppFolder, out s_localRootFolder, out s_roamableRootFolder, ref errorMessage);
                if (!success)
                {
                    ShowMessage(errorMessage);
                }
            }
        }

        /// <summary>
        /// Creates a new session on every call; nothing is cached.
        /// </summary>
        public static string GetCADVersion()
        {
            BIMSession bimSession = BIMSession.Create();
            string cadVersion = bimSession.GetCADVersion(null);
            return cadVersion;
        }

        /// <summary>
        /// Lists each of : / \ * ? &lt; &gt; | found in the trimmed name, once per character and in
        /// that order, so a:b*c: gives ":" and "*"; the double quote is not among them, unlike
        /// CheckDirectoryName.
        /// </summary>
        public static List<string> GetInvalidChars(string dirName)
        {
            List<string> list = new List<string>();
            if (string.IsNullOrEmpty(dirName))
            {
                return list;
            }
            dirName = dirName.Trim();
            string chars = (@":/\*?<>|");
            for (int i = 0; i < chars.Length; i++)
            {
                char c = chars[i];
                if (dirName.Contains(c.ToString()))
                {
                    list.Add(c.ToString());
                }
            }
            return list;
        }

        /// <summary>
        /// Removes every double quote, colon, slash, backslash, asterisk, question mark, angle
        /// bracket and pipe from the trimmed name, so a:b*c with surrounding spaces becomes abc,
        /// and a name made only of those characters becomes empty; null or empty input returns
        /// null.
        /// </summary>
        public static string CheckDirectoryName(string dirName)
        {
            if (string.IsNullOrEmpty(dirName))
            {
                return null;
            }
            dirName = dirName.Trim();
            string chars = (@""":/\*?<>|");
            for (int i = 0; i < chars.Length; i++)
            {
                char c = chars[i];
                dirName = dirName.Replace(c.ToString(), "");
            }
            return dirName;
        }

        /// <summary>
        /// Returns false for null or empty input or when any of \ / : * ? " &lt; &gt; | appears;
        /// the name is not trimmed, so whitespace alone passes, a.dwg gives true and a?.dwg gives
        /// false.
        /// </summary>
        public static bool CheckFileName(string dirName)
        {
            if (string.IsNullOrEmpty(dirName))
            {
                return false;
            }
            string chars = (@"\/:*?""<>|");
            for (int i = 0; i < chars.Length; i++)
            {
                char c = chars[i];
                if (dirName.Contains(c.ToString()))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Cleans each backslash-separated segment with CheckDirectoryName and joins the segments
        /// again with backslashes, so a\b*c becomes a\bc; share-disk paths are returned unchanged
        /// before any cleaning.
        /// </summary>
        public static string CheckFileFullPath(string dirPath)
        {
            if (string.IsNullOrEmpty(dirPath))
            {
                return null;
            }
            if (BIMConfig.IsShareDiskPath(dirPath))
            {
                return dirPath;
            }
            string sdir = null;
            StringBuilder sb = new StringBuilder();
            // A colon at index 1 is taken as a drive: the letter is kept and the first three
            // characters, taken to be the letter, colon and backslash, are dropped before
            // splitting.
            int colon = dirPath.IndexOf(':');
            if (colon == 1)
            {
                sdir = dirPath.Substring(0, 1);
                dirPath = dirPath.Substring(3);
            }
            List<string> list = new List<string>();
            // Only backslash separates segments; a forward slash inside a segment is removed by
            // CheckDirectoryName rather than treated as a separator.
            foreach (string dir in dirPath.Split(new char[] { '\\' }))
            {
                list.Add(CheckDirectoryName(dir));
            }
            if (!string.IsNullOrEmpty(sdir))
            {
                sb = sb.Append(sdir + ":\\");
            }
            foreach (string dir in list)
            {
                // A separator goes before every segment once the builder holds any text.
                if (sb.Length > 0)
                {
                    sb.Append(@"\");
                }
                sb.Append(dir);
            }
            return sb.ToString();
        }

        public static string GetPrjNameForDirectory(string prjName)
        {
            return CheckDirectoryName(prjName);
        }

        /// <summary>
        /// Tests a name by creating it as a folder under the temp directory and deleting it again;
        /// returns true if the folder already exists or both steps succeed, and false on any
        /// exception, including Path.Combine rejecting a null name.
        /// </summary>
        public static bool CheckIllegalCharacter(string dirName)
        {
            try
            {
                string tmppath = System.IO.Path.GetTempPath();
                string path = System.IO.Path.Combine(tmppath, dirName);
                if (System.IO.Directory.Exists(path))
                {
                    return true;
                }
                System.IO.Directory.CreateDirectory(path);
                // The delete is recursive so the probe folder is removed even if something was
                // placed in it.
                System.IO.Directory.Delete(path, true);
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Tries the key name:navGuid first and falls back to the plain name when navGuid or the
        /// scoped value is empty; for print_printsize and guid g1 it tries print_printsize:g1, then
        /// print_printsize.
        /// </summary>
        public static string GetDcoreConfig(string name, string navGuid)
        {
            string value = null;
            if (!string.IsNullOrEmpty(navGuid))
            {
                value = BIMConfig.GetBIMValue(string.Format("{0}:{1}", name, navGuid));
            }
            if (string.IsNullOrEmpty(value))
            {
                value = BIMConfig.GetBIMValue(name);
            }
            return value;
        }

        /// <summary>
        /// Sets the drop-down width to the widest item text in the combo's font plus 15 pixels, so
        /// a widest width of 120 gives 135; null items are skipped, and if no item measures wider
        /// than zero the width is unchanged.
        /// </summary>
        public static void SetComboboxDropDownWidth(ComboBox comb)
        {
            int nNewWidth = 0;
            foreach (var tmp in comb.Items)
            {
                if (tmp != null)
                {
                    string txt = tmp.ToString();
                    int nl = TextRenderer.MeasureText(txt, comb.Font).Width;
                    if (nl > nNewWidth)
                        nNewWidth = nl;
                }
            }
            if (nNewWidth > 0)
            {
                nNewWidth += 15;
                comb.DropDownWidth = nNewWidth;
            }
        }

        /// <summary>
        /// Only commands of type JianZhuTuZhi read keys scoped by the current navigation guid; all
        /// others read the plain keys. Keys are prefixed preview_ or print_ by the preview flag. A
        /// value of 1 enables the combo, any other non-empty value disables it, and an empty value
        /// or a null control leaves it unchanged.
        /// </summary>
        public static void SetPrintOptionsFromServer(Type cmdType, bool preview, ComboBox printname, ComboBox printsize, ComboBox printstyle)
        {
            string navGuid = null;
            if (cmdType == typeof(JianZhuTuZhi))
            {
                navGuid = ProjectMenu.CurrentNavGuid;
            }

            if (printname != null)
            {
                string t_printname = GetDcoreConfig(preview ? "preview_printname" : "print_printname", navGuid);
                if (!string.IsNullOrEmpty(t_printname))
                {
                    printname.Enabled = (t_printname == "1");
                }
            }
            if (printsize != null)
            {
                string t_printsize = GetDcoreConfig(preview ? "preview_printsize" : "print_printsize", navGuid);
                if (!string.IsNullOrEmpty(t_printsize))
                {
                    printsize.Enabled = (t_printsize == "1");
                }
            }
            if (printstyle != null)
            {
                string t_printstyle = GetDcoreConfig(preview ? "preview_printstyle" : "print_printstyle", navGuid);
                if (!string.IsNullOrEmpty(t_printstyle))
                {
                    printstyle.Enabled = (t_printstyle == "1");
                }
            }
        }

        /// <summary>
        /// Applies the shorter overload's enabling rules, then the *_db values as combo texts, then
        /// the browse_ settings for printToFile, printType, epType and isprearch; unlike the inner
        /// call, these lookups always use the current navigation guid whatever cmdType is.
        /// </summary>
        public static void SetPrintOptionsFromServer(Type cmdType, bool preview, ComboBox printname, ComboBox printsize, ComboBox printstyle,
                                                    CheckBox printToFile, Label labprinttype, ComboBox printType, Label labepType,
                                                    ComboBox epType, CheckBox isprearch, CheckBox cbFullfigure)
        {
            SetPrintOptionsFromServer(cmdType, preview, printname, printsize, printstyle);
            string navGuid = ProjectMenu.CurrentNavGuid;

            string db_printname = GetDcoreConfig(preview ? "preview_printname_db" : "print_printname_db", navGuid);
            string db_printsize = GetDcoreConfig(preview ? "preview_printsize_db" : "print_printsize_db", navGuid);
            string db_printstyle = GetDcoreConfig(preview ? "preview_printstyle_db" : "print_printstyle_db", navGuid);
            if (printname != null && !string.IsNullOrEmpty(db_printname))
            {
                printname.Text = db_printname;
            }
            if (printsize != null && !string.IsNullOrEmpty(db_printsize))
            {
                printsize.Text = db_printsize;
            }
            if (printstyle != null && !string.IsNullOrEmpty(db_printstyle))
            {
                printstyle.Text = db_printstyle;
            }
            if (printToFile != null)
            {
                string t_printToFile = GetDcoreConfig("browse_printToFile", navGuid);
                string t_printToFile_enabled = GetDcoreConfig("browse_printToFile_enabled", navGuid);
                string t_printToFile_check = GetDcoreConfig("browse_printToFile_check", navGuid);
                string t_printToFile_full = GetDcoreConfig("browse_printToFile_full", navGuid);
                // browse_printToFile chooses which check box shows: 1 shows printToFile and hides
                // cbFullfigure, 2 does the reverse, and any other value hides both.
                if (!string.IsNullOrEmpty(t_printToFile))
                {
                    printToFile.Visible = (t_printToFile == "1");
                    if (cbFullfigure != null)
                    {
                        cbFullfigure.Visible = (t_printToFile == "2");
                    }
                }
                // The enabled key splits the same way: 1 enables only printToFile, 2 only
                // cbFullfigure.
                if (!string.IsNullOrEmpty(t_printToFile_enabled))
                {
                    printToFile.Enabled = (t_printToFile_enabled == "1");
                    if (cbFullfigure != null)
                    {
                        cbFullfigure.Enabled = (t_printToFile_enabled == "2");
                    }
                }
                // When the check key is set, cbFullfigure is first checked only for full equal to
                // 1, and the block below overrides that whenever full is non-empty; check 1 with
                // full 2 leaves both boxes checked, while check 1 with an empty full leaves
                // cbFullfigure unchecked.
                if (!string.IsNullOrEmpty(t_printToFile_check))
                {
                    printToFile.Checked = (t_printToFile_check == "1");
                    if (cbFullfigure != null)
                    {
                        cbFullfigure.Checked = (t_printToFile_full == "1");
                    }
                }
                if (!string.IsNullOrEmpty(t_printToFile_full))
                {
                    if (cbFullfigure != null)
                    {
                        cbFullfigure.Checked = (t_printToFile_full == "2");
                    }
                }
            }
            if (printType != null)
            {
                string t_printtype = GetDcoreConfig("browse_printtype", navGuid);
                string t_printtype_enabled = GetDcoreConfig("browse_printtype_enabled", navGuid);
                string t_printtype_db = GetDcoreConfig("browse_printtype_db", navGuid);
                // The same 1 or 2 split applies between printType and its label; labprinttype is
                // used without a null check, so it must be passed whenever printType is passed and
                // this key is set.
                if (!string.IsNullOrEmpty(t_printtype))
                {
                    printType.Visible = (t_printtype == "1");
                    labprinttype.Visible = (t_printtype == "2");
                }
                if (!string.IsNullOrEmpty(t_printtype_enabled))
                {
                    printType.Enabled = (t_printtype_enabled == "1");
                }
                if (!string.IsNullOrEmpty(t_printtype_db))
                {
                    printType.Text = t_printtype_db;
                }
            }
            if (epType != null)
            {
                string t_epType = GetDcoreConfig("browse_eptype", navGuid);
                string t_epType_enabled = GetDcoreConfig("browse_eptype_enabled", navGuid);
                string t_epType_db = GetDcoreConfig("browse_eptype_db", navGuid);
                // epType and labepType follow the same rule, so labepType must be non-null
                // whenever epType is passed and browse_eptype is set.
                if (!string.IsNullOrEmpty(t_epType))
                {
                    epType.Visible = (t_epType == "1");
                    labepType.Visible = (t_epType == "2");
                }
                if (!string.IsNullOrEmpty(t_epType_enabled))
                {
                    epType.Enabled = (t_epType_enabled == "1");
                }
                if (!string.IsNullOrEmpty(t_epType_db))
                {
                    epType.Text = t_epType_db;
                }
            }
            if (isprearch != null)
            {
                string t_isprearch = GetDcoreConfig("browse_isprearch", navGuid);
                string t_isprearch_enabled = GetDcoreConfig("browse_isprearch_enabled", navGuid);
                string t_isprearch_check = GetDcoreConfig("browse_isprearch_check", navGuid);
                // Each isprearch key sets its property to true only for the value 1; an empty
                // value leaves the property unchanged.
                if (!string.IsNullOrEmpty(t_isprearch))
                {
                    isprearch.Visible = (t_isprearch == "1");
                }
                if (!string.IsNullOrEmpty(t_isprearch_enabled))
                {
                    isprearch.Enabled = (t_isprearch_enabled == "1");
                }
                if (!string.IsNullOrEmpty(t_isprearch_check))
                {
                    isprearch.Checked = (t_isprearch_check == "1");
                }
            }
        }

        /// <summary>
        /// Checks one typed character against the same nine characters as CheckFileName; tipMsg is
        /// set only when false is returned.
        /// </summary>
        public static bool CheckLegalFileAndFolderChar(char c, out string tipMsg)
        {
            tipMsg = null;

            char[] filenameIllegalChars = new char[] { '\\', '/', ':', '*', '?', '\"', '<', '>', '|' };
            foreach (char illegalchar in filenameIllegalChars)
            {
                if (illegalchar == c)
                {
                    tipMsg = "名称中不能含特殊字符!\r\n不能包含 \\/:*?\"<>|";
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Builds a new list with copies of the design panel's tree images and then its state
        /// images; because AddImage skips keys already present, a tree image wins over a state
        /// image with the same key.
        /// </summary>
        public static System.Windows.Forms.ImageList CreateTreeImages()
        {
            System.Windows.Forms.ImageList bmImgs = new System.Windows.Forms.ImageList();
            if (BIMDesignPanel.Instance.TreeImages != null)
            {
                foreach (string key in BIMDesignPanel.Instance.TreeImages.Images.Keys)
                {
                    AddImage(bmImgs, key, BIMDesignPanel.Instance.TreeImages.Images[key]);
                }
            }
            if (BIMDesignPanel.Instance.StateImages != null)
            {
                foreach (string key in BIMDesignPanel.Instance.StateImages.Images.Keys)
                {
                    AddImage(bmImgs, key, BIMDesignPanel.Instance.StateImages.Images[key]);
                }
            }
            return bmImgs;
        }

        /// <summary>
        /// Adds a clone of img under key unless that key is already present; only Image and Icon
        /// objects are added, other objects are ignored, and any failure while cloning or adding is
        /// swallowed, leaving that image out.
        /// </summary>
        public static void AddImage(System.Windows.Forms.ImageList imgList, string key, object img)
        {
            if (!imgList.Images.ContainsKey(key))
            {
                try
                {
                    object tmpimg = null;
                    if (img is Image)
                    {
                        tmpimg = (img as Image).Clone() as Image;
                    }
                    else if (img is Icon)
                    {
                        tmpimg = (img as Icon).Clone() as Icon;
                    }
                    if (tmpimg != null)
                    {
                        if (tmpimg is Image)
                        {
                            imgList.Images.Add(key, tmpimg as Image);
                        }
                        else if (tmpimg is Icon)
                        {
                            imgList.Images.Add(key, tmpimg as Icon);
                        }
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Forwards with defaultChecked and checkNeedUpdateFile false, fileExts null, and the
        /// resulting node discarded.
        /// </summary>
        public static int CreateBySelectedNode(System.Windows.Forms.TreeView tv, System.Windows.Forms.TreeNode selectedNode,
                                               bool lockByCurrentUser)
        {
            System.Windows.Forms.TreeNode newSelectedNode = null;
            return CreateBySelectedNode(tv, selectedNode, lockByCurrentUser, false, false, null, out newSelectedNode);
        }

        /// <summary>
        /// Same defaults as the overload above, but hands the resulting node back to the caller.
        /// </summary>
        public static int CreateBySelectedNode(System.Windows.Forms.TreeView tv, System.Windows.Forms.TreeNode selectedNode,
                                               bool lockByCurrentUser, out System.Windows.Forms.TreeNode newSelectedNode)
        {
            return CreateBySelectedNode(tv, selectedNode, lockByCurrentUser, false, false, null, out newSelectedNode);
        }

        /// <summary>
        /// Adds catalogNodeOnly false, checkEvents true and no ignored file ids.
        /// </summary>
        public static int CreateBySelectedNode(System.Windows.Forms.TreeView tv, System.Windows.Forms.TreeNode selectedNode,
                                               bool lockByCurrentUser, bool defaultChecked, bool checkNeedUpdateFile, string fileExts,
                                               out System.Windows.Forms.TreeNode newSelectedNode)
        {
            return CreateBySelectedNode(tv, selectedNode, lockByCurrentUser, defaultChecked, checkNeedUpdateFile, fileExts, false, true, null, out newSelectedNode);
        }



        /// <summary>
        /// Requests catalog nodes only, with the lock flag off, checkEvents on, and no extensions
        /// or ignore list.
        /// </summary>
        public static int CreateCatalogBySelectedNode(System.Windows.Forms.TreeView tv, System.Windows.Forms.TreeNode selectedNode,
                                                      out System.Windows.Forms.TreeNode newSelectedNode)
        {
            return CreateBySelectedNode(tv, selectedNode, false, false, false, null, true, true, null, out newSelectedNode);
        }

        /// <summary>
        /// Keeps the caller's catalogNodeOnly and fills in checkEvents true and no ignored file
        /// ids.
        /// </summary>
        public static int CreateBySelectedNode(System.Windows.Forms.TreeView tv, System.Windows.Forms.TreeNode selectedNode,
                                               bool lockByCurrentUser, bool defaultChecked, bool checkNeedUpdateFile, string fileExts,
                                               bool catalogNodeOnly, out System.Windows.Forms.TreeNode newSelectedNode)
        {
            return CreateBySelectedNode(tv, selectedNode, lockByCurrentUser, defaultChecked, checkNeedUpdateFile, fileExts, catalogNodeOnly, true, null, out newSelectedNode);
        }

        /// <summary>
        /// Forwards to the fullest overload with no show_fileids, a null in the slot after it, and
        /// two null node lists passed by ref whose results the caller never sees.
        /// </summary>
        public static int CreateBySelectedNode(System.Windows.Forms.TreeView tv, System.Windows.Forms.TreeNode selectedNode,
                                               bool lockByCurrentUser, bool defaultChecked, bool checkNeedUpdateFile, string fileExts,
                                               bool catalogNodeOnly, bool checkEvents, List<int> ignore_fileids,
                                               out System.Windows.Forms.TreeNode newSelectedNode)
        {
            List<System.Windows.Forms.TreeNode> allSelectedNodes = null;
            List<System.Windows.Forms.TreeNode> allVaildSelectedNodes = null;
            return CreateBySelectedNode(tv, selectedNode, lockByCurrentUser, defaultChecked, checkNeedUpdateFile, fileExts, catalogNodeOnly, checkEvents,
                                        ignore_fileids, null, null, out newSelectedNode, ref allSelectedNodes, ref allVaildSelectedNodes);
        }

        /// <summary>
        /// Passes show_fileids through with catalogNodeOnly false and checkEvents true.
        /// </summary>
        public static int CreateBySelectedNode(System.Windows.Forms.TreeView tv, System.Windows.Forms.TreeNode selectedNode,
                                               bool lockByCurrentUser, bool defaultChecked, bool checkNeedUpdateFile, string fileExts,
                                               List<int> ignore_fileids, List<int> show_fileids, out System.Windows.Forms.TreeNode newSelectedNode)
        {
            List<System.Windows.Forms.TreeNode> allSelectedNodes = null;
            List<System.Windows.Forms.TreeNode> allVaildSelectedNodes = null;
            return CreateBySelectedNode(tv, selectedNode, lockByCurrentUser, defaultChecked, checkNeedUpdateFile, fileExts, false, true,
                                        ignore_fileids, show_fileids, null, out newSelectedNode, ref allSelectedNodes, ref allVaildSelectedNodes);
        }

        /// <summary>
        /// Passes every option through and discards the two node lists, as the overload at 640
        /// does.
        /// </summary>
        public static int CreateBySelectedNode(System.Windows.Forms.TreeView tv, System.Windows.Forms.TreeNode selectedNode,
                                               bool lockByCurrentUser, bool defaultChecked, bool checkNeedUpdateFile, string fileExts,
                                               bool catalogNodeOnly, bool checkEvents, List<int> ignore_fileids, List<int> show_fileids,
                                               out System.Windows.Forms.TreeNode newSelectedNode)
        {
            List<System.Windows.Forms.TreeNode> allSelectedNodes = null;
            List<System.Windows.Forms.TreeNode> allVaildSelectedNodes = null;
            return CreateBySelectedNode(tv, selectedNode, lockByCurrentUser, defaultChecked, checkNeedUpdateFile, fileExts, catalogNodeOnly, checkEvents,
                                        ignore_fileids, show_fileids, null, out newSelectedNode, ref allSelectedNodes, ref allVaildSelectedNodes);
        }
    }
}
