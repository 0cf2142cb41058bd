/*
 * Compares the locally recorded design version with the version configured on the server side and,
 * when the local one is older, runs an upgrade. It fetches the upgrade file list from the file
 * service and asks the user to confirm. It then downloads the entries that match the process's bit
 * width into a freshly recreated temp folder, launches the updater executable, and ends processes
 * whose executables were among the downloads. LocalVersion reads DesignVer.txt and caches the
 * value in a static field. IsUpgrating is reset at the start of every CheckAndUpgrate and set only
 * once the downloads are done. Both the list request and each download carry the product name and
 * CAD type.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;
using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex
{
    /// <summary>
    /// 升级服务
    /// </summary>
    internal static class UpgradeService
    {
        /// <summary>
        /// Bit-width markers. The Chinese forms are sent to the server as BIM86, and on 64-bit
        /// processes file paths are rewritten to use them. The ASCII forms below are what paths are
        /// rewritten to on 32-bit processes.
        /// </summary>
        private const string Is64BitStr = "64位";
        private const string Is32BitStr = "32位";
        //路径中，文件名中
        private const string Is64BitStr2 = "64bit";
        private const string Is32BitStr2 = "32bit";
        
        /// <summary>
        /// False from the start of each CheckAndUpgrate until all upgrade files have been
        /// downloaded and the updater is about to be launched.
        /// </summary>
        private static bool isUpgrating = false;
        internal static bool IsUpgrating { get { return isUpgrating; } }
        
        /// <summary>
        /// Sent as ProductName in both the list request and every download request. Inside
        /// CheckAndUpgrate a local long of the same name hides this constant.
        /// </summary>
        private const string downloadVersion = "ezupgrade";
        /// <summary>
        /// Zero means not loaded yet. A missing or empty DesignVer.txt also yields 0, so in those
        /// cases the file is read again on every access.
        /// </summary>
        private static long localVersion = 0;
        /// <summary>
        /// 获取本地记录的版本
        /// </summary>
        public static long LocalVersion 
        {
            get
            {
                if (localVersion > 0) { return localVersion; }
                long result = 0;
                string designVersion = null;
                string filename = Path.Combine(BIMHelper.DesignDirectory, "DesignVer.txt");
                if (File.Exists(filename))
                {
                    designVersion = File.ReadAllText(filename);
                    Log.Write2("DesignVer.txt file exists,content is " + designVersion + ". " + filename);

                    if (!string.IsNullOrEmpty(designVersion))
                    {
                        // Convert.ToInt64 throws for non-numeric or out-of-range text.
                        // CheckAndUpgrate reads this property before its try block, so such an
                        // exception reaches its caller.
                        result = Convert.ToInt64(designVersion);
                        Log.Write2("convert " + result.ToString() + ". " + filename);
                    }
                }
                else
                {
                    Log.Write2("DesignVer.txt file is not exists. " + filename);
                }
                localVersion = result;
                return result;
            }
        }

        /// <summary>
        /// Returns the target version from the BIMVersion config value, or 0 when that value is
        /// empty. Like LocalVersion, it throws on non-numeric text, and this call also sits outside
        /// CheckAndUpgrate's try block.
        /// </summary>
        public static long GetBIMVersion()
        {
            long result = 0;
            string designVersion = BIMConfig.GetBIMValue("BIMVersion");
            if (!string.IsNullOrEmpty(designVersion))
            {
                result = Convert.ToInt64(designVersion);
            }
            return result;
        }

        /// <summary>
        /// 是否64位操作系统
        /// </summary>
        public static bool Is64Bit { get { return IntPtr.Size == 8; } }
        /// <summary>
        /// 是否32位操作系统
        /// </summary>
        public static bool Is32Bit { get { return !Is64Bit; } }
        /// <summary>
        /// CAD版本
        /// </summary>
        public static int CadVersion
        {
            get
            {
                // Fixed at 2008. The value is sent as CADVersion and passed as the updater's first
                // argument.
                int result = 2008;
                return result;
            }
        }
        /// <summary>
        /// 获取升级文件列表
        /// </summary>
        /// <param name="bimVersion"></param>
        /// <param name="strMessage"></param>
        /// <returns></returns>
        public static JArray GetUpgrateFileList(long bimVersion, out string strMessage)
        {
            bool isOK = false;
            Object resultObject = null;

            // The server receives the current local version, the target version, the process
            // bitness as a Chinese marker, the CAD version, the product name and the CAD type.
            Dictionary<string, object> postStrs = new Dictionary<string, object>();
            postStrs["LocalVersion"] = LocalVersion;
            postStrs["DownloadVersion"] = bimVersion;
            postStrs["BIM86"] = Is64Bit ? Is64BitStr : Is32BitStr;
            postStrs["CADVersion"] = CadVersion;
            postStrs["ProductName"] = downloadVersion;
            postStrs["CadType"] = CadUtility.GetCadType();
            
            // If the call's result is not a JArray, the method returns null and CheckAndUpgrate
            // treats that as "no upgrade files".
            WebService.Call(FileService.FileServiceUrl, "GetUpgrateFileList", postStrs, null, out isOK, out strMessage, out resultObject);
            return resultObject as JArray;
        }
        /// <summary>
        /// 下载升级文件  
        /// </summary>  
        /// <param name="fileName">文件路径</param>  
        public static void GetUpgrateFileData(string fileName, string fileSavePath)
        {
            // The folder that will hold the download must exist before the file can be written to
            // it.
            FileService.CreateDirectory(Path.GetDirectoryName(fileSavePath));

            using (EZWebClient client = new EZWebClient())
            {
                Dictionary<string, object> requestXmlParms = new Dictionary<string, object>();
                requestXmlParms["FileName"] = fileName;
                requestXmlParms["ProductName"] = downloadVersion;
                requestXmlParms["CadType"] = CadUtility.GetCadType();

                // The requested file is identified by the method name and parameters that
                // SetWebClientHeader places on the client, so every download goes to the same
                // FileServiceUrl.
                WebService.SetWebClientHeader(client, "GetUpgrateFileData", requestXmlParms, true);
                client.DownloadFile(FileService.FileServiceUrl, fileSavePath);
            }
        }

        /// <summary>
        /// Plain substring test, case-sensitive, against either marker form. For example,
        /// "lib_64bit.dll" counts as 64-bit. A name with no marker counts as neither.
        /// </summary>
        private static bool FileIs64Bit(string file) { return file.Contains(Is64BitStr2) || file.Contains(Is64BitStr); }

        private static bool FileIs32Bit(string file) { return file.Contains(Is32BitStr2) || file.Contains(Is32BitStr); }

        private static bool IsInsideDirectory(string baseDir, string path)
        {
            string fullBase = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Works on the whole path, folders included. On a 64-bit process "a_64bit.dll" becomes
        /// "a_64位.dll"; on a 32-bit process the Chinese markers go back to ASCII.
        /// </summary>
        private static string ConvertFileName(string filename)
        {
            if (Is64Bit)
            {
                filename = filename.Replace(Is64BitStr2, Is64BitStr);
                filename = filename.Replace(Is32BitStr2, Is32BitStr);
            }
            if (Is32Bit)
            {
                filename = filename.Replace(Is64BitStr, Is64BitStr2);
                filename = filename.Replace(Is32BitStr, Is32BitStr2);
            }
            return filename;
        }

        /// <summary>
        /// 返回值，=0没有待升级文件，=1提示有升级文件，=-1提示有升级文件但用户选择了【取消】
        /// </summary>
        /// <param name="owner"></param>
        /// <returns></returns>
        public static int CheckAndUpgrate(IWin32Window owner)
        {
            int hasUpgradeFile = 0;
            isUpgrating = false;
            long localVersion = LocalVersion;

            long downloadVersion = GetBIMVersion();

            // The upgrade runs only when the target version is strictly greater. For example,
            // local 5 and target 7 proceeds; equal versions return 0 at once.
            if (localVersion < downloadVersion)
            {
                string strMessage = null;
                const string mainFileName = "colupgrade";
                string mainFile = Path.Combine(BIMHelper.DllDirectory, mainFileName);
                // A fixed folder under the temp directory. It is deleted and recreated before each
                // download pass, so files from an earlier run are never reused.
                string tempDirName = Path.Combine(BIMHelper.TempDirectory, "61e1ec953ac14a32844fd4b6d5da719e");
                try
                {
                    JArray upgrateFileList = GetUpgrateFileList(downloadVersion, out strMessage);

                    if (upgrateFileList != null && upgrateFileList.Count > 0)
                    {
                        hasUpgradeFile = 1;

                        #region 用户确认
                        DialogResult result = DialogResult.Cancel;
                        // With no URL, a message box asks the user. Otherwise FrmUpgradeData shows
                        // the URL. Any result other than Cancel continues the upgrade.
                        string url = DataUtility.GetUserShowUpgradeDataUrl(downloadVersion);
                        if (string.IsNullOrEmpty(url))
                        {
                            result = MessageBox.Show(owner, "检查到了有更新的文件，是否升级？\n\n升级前请先保存好自己的文件并关闭打开的CAD文档。\n默认情况下此更新操作是静默更新，不会有任何提示，如果不进行手动更新，该软件将在下次启动时自动更新。", "更新确认", MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
                        }
                        else
                        {
                            FrmUpgradeData f = new FrmUpgradeData(url);
                            result = f.ShowDialog();
                        }
                        #endregion

                        // Returns -1 before the temp folder is touched or any file is downloaded.
                        if (result == DialogResult.Cancel) { return -1; }

                        if (hasUpgradeFile == 1)
                        {
                            if (Directory.Exists(tempDirName))
                            {
                                Directory.Delete(tempDirName, true);
                            }
                            Directory.CreateDirectory(tempDirName);

                            List<string> fileNames = new List<string>();
                            using (Progress p = new Progress(upgrateFileList.Count, "正在升级, 请稍候..."))
                            {
                                foreach (JToken file in upgrateFileList)
                                {
                                    // The progress bar advances for every entry, skipped ones
                                    // included, so it ends at the list count.
                                    p.Next();

                                    string file2 = (string)file;

                                    // Entries marked for the other bitness are skipped. Entries
                                    // with no marker are downloaded on either bitness.
                                    if (Is64Bit && FileIs32Bit(file2)) { continue; }
                                    if (Is32Bit && FileIs64Bit(file2)) { continue; }

                                    string FileSavePath = Path.Combine(tempDirName, file2);
                                    // Entries that resolve outside the temp folder are neither
                                    // downloaded nor recorded.
                                    if (!IsInsideDirectory(tempDirName, FileSavePath)) { continue; }
                                    // The lowercase file name is recorded before bit-marker
                                    // conversion. KillProcess matches these names against fixed
                                    // executable names.
                                    fileNames.Add(Path.GetFileName(FileSavePath).ToLower());
                                    FileSavePath = ConvertFileName(FileSavePath);

                                    GetUpgrateFileData(file2, FileSavePath);

                                    // When the downloaded entry ends in the updater's name, the
                                    // updater in DllDirectory is overwritten, so the Process.Start
                                    // below runs the new copy.
                                    if (File.Exists(FileSavePath) && file2.EndsWith(mainFileName, StringComparison.OrdinalIgnoreCase))
                                    {
                                        FileService.CopyFile(FileSavePath, Path.Combine(BIMHelper.DllDirectory, mainFileName), true);
                                    }
                                }
                            }

                            isUpgrating = true;


                            isUpgrating = true;
                            DataUtility.AddUpgradeLog(localVersion, downloadVersion, "start升级");
                            // The updater gets the CAD version and the target version, for example
                            // "2008 7". It must already be running before KillProcess ends the
                            // processes whose executables were downloaded.
                            Process.Start(mainFile, string.Format("{0} {1}", CadVersion, downloadVersion));

                            KillProcess(fileNames);
                        }
                        else
                        {
                            BIMHelper.ShowMessage(string.Format("检查到有升级文件但没有适合你的系统的更新文件，请联系管理员。原因：{0}。", strMessage));
                        }
                    }
                }
                catch (Exception e)
                {
                    DataUtility.AddUpgradeLog(localVersion, downloadVersion, "升级失败" + e.Message);
                }
            }

            return hasUpgradeFile;
        }

        /// <summary>
        /// Always calls CadApp.KillEZBrowsers first. For each of three fixed executables, it then
        /// kills every process of that name, but only when that executable was among the downloaded
        /// file names. Each group has its own try, so a failure in one group does not stop the
        /// others, and all errors are ignored.
        /// </summary>
        private static void KillProcess(List<string> fileNames)
        {
            CadApp.KillEZBrowsers();

            #region 杀进程
            try
            {
                if (fileNames.Contains("acad.exe".ToLower()))
                {
                    Process[] processes = Process.GetProcessesByName("acad"); //按照进程名称杀死，不带后缀
                    foreach (Process process in processes)
                    {
                        // An exception here (for example, a process that has already exited or
                        // cannot be accessed) skips the remaining processes of the same name only.
                        process.Kill();
                    }
                }
            }
            catch { }

            try
            {
                if (fileNames.Contains("phantomjs.exe".ToLower()))
                {
                    Process[] processes = Process.GetProcessesByName("phantomjs");
                    foreach (Process process in processes)
                    {
                        process.Kill();
                    }
                }
            }
            catch { }

            try
            {
                if (fileNames.Contains("chrome.exe".ToLower()))
                {
                    Process[] processes = Process.GetProcessesByName("chrome");
                    foreach (Process process in processes)
                    {
                        process.Kill();
                    }
                }
            }
            catch { }

            #endregion
        }
    }
}
