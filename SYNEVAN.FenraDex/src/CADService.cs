/*
 * Exposes CAD file operations to other local processes through .NET remoting over an IPC channel
 * named after the current process ID, and serves each remote call with a fresh CADService
 * instance. RegisterChannel must run before any client can call in, and it first tears down the
 * channel held in the shared static field. CompareFile downloads two stored versions of a drawing,
 * unpacks zipped ones and hands the pair to the CAD comparison on the project panel's UI thread.
 * UploadSheetFile fetches a sheet into the temp directory and then either opens it locally or
 * copies it into the project folder and uploads it, checking each path it builds from request data
 * with IsInsideDirectory. Both entry points first minimise CAD windows and require a logged-in
 * user, and their error messages also bring the host application's windows forward.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Windows.Forms;
using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex
{
    /// <summary>
    /// Remote clients reach this type as a SingleCall well-known object, so no instance field
    /// survives between calls and shared state lives only in statics.
    /// </summary>
    public class CADService : MarshalByRefObject
    {
        internal const string ALIAS_D_COL_TER_CAD_VIEW = "ALIAS_D_COL_TER_CAD_VIEW";
        internal const string ALIAS_D_COL_TER_CAD_VIEW_SPEC = "ALIAS_D_COL_TER_CAD_VIEW_SPEC";
        internal const string ALIAS_D_COL_TER_CAD_VIEW_SPEC_TZML = "ALIAS_D_COL_TER_CAD_VIEW_SPEC_TZML";

        /// <summary>
        /// Holds the channel registered by RegisterChannel, or null when none is registered, so
        /// UnRegisterChannel knows what to release.
        /// </summary>
        private static IpcServerChannel channel;

        public static void RegisterChannel(string orguid)
        {
            try
            {
                // Clearing any earlier channel first lets repeated registration replace it; if
                // unregistering throws, the catch there logs it, the field stays set and the check
                // below then skips creating a new channel.
                UnRegisterChannel();
                if (channel == null)
                {
                    int id = Process.GetCurrentProcess().Id;

                    var type = typeof(CADService);
                    // The port name is "DC_Proxy" followed by this process's ID, so a client must
                    // know the host's process ID to connect, and two hosts on one machine get
                    // distinct ports.
                    var c = new IpcServerChannel("DC_Proxy" + id);
                    ChannelServices.RegisterChannel(c, false);
                    // The object URI is the type's name, and SingleCall makes remoting build a new
                    // instance for every incoming call.
                    RemotingConfiguration.RegisterWellKnownServiceType(type, type.Name, WellKnownObjectMode.SingleCall);
                    // The field is set only after both registrations succeed, so a failure above
                    // leaves it null and a later call tries again.
                    channel = c;
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }

        public static void UnRegisterChannel()
        {
            try
            {
                if (channel != null)
                {
                    // Setting the field to null only after a successful unregister keeps it
                    // pointing at the live channel if unregistering throws.
                    ChannelServices.UnregisterChannel(channel);
                    channel = null;
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }

        public override object InitializeLifetimeService()
        {
            return base.InitializeLifetimeService();
        }

        private bool CheckLogin()
        {
            // CAD activation is switched on before the login check, so it happens even when the
            // check then fails.
            CadApp.Active(true);

            // An empty user ID is treated as not logged in; the message also raises the host
            // application, and callers stop on a false result.
            if (string.IsNullOrEmpty(WebService.s_UserID))
            {
                ShowMessage("请先登录后再进行操作. ", true);
                return false;
            }

            return true;
        }

        #region "文件比较"


        /// <summary>
        /// 比较文件
        /// </summary>
        /// <param name="fileJSON"></param>
        public void CompareFile(string fileJSON)
        {
            try
            {
                // Minimising CAD windows first keeps later message boxes and progress dialogs from
                // being hidden behind them.
                CloseOtherWindow();

                if (!CheckLogin())
                {
                    return;
                }

                string filePath1 = null, filePath2 = null;
                string errMsg = null;//下载出错信息
                string errMsgV2 = null;

                // The JSON is expected to hold a table with exactly two file rows; any other row
                // count returns quietly without a message.
                DataTable dtFile = JsonUtil.DeserializeObject<DataTable>(fileJSON);
                if (dtFile.Rows.Count != 2) return;

                // The file name is taken from the first row as given, before sorting, and both
                // versions are assumed to share it.
                string fileName = dtFile.Rows[0]["fileName"].ToString();//文件名, CAD文件名 / ZIP文件内CAD文件名

                string errMsg2 = "要比较的文件必须是DWG文件. ";
                if (BIMHelper.IsDWGFile(fileName) || BIMHelper.IsZipFile(fileName))
                {
                    //是CAD文件
                }
                else
                {
                    ShowMessage(errMsg2, true);
                    return;
                }

                // Sorting the view by upload time makes view row 0 the older upload, labelled
                // version 1, and row 1 the newer one.
                dtFile.DefaultView.Sort = "sysTimestamp";//按时间排序
                string format1 = "yyyyMMddHHmm";
                string format2 = "yyyy-MM-dd HH:mm";

                //取得存储文件名，上传时间，上传用户
                string fileExtName = Path.GetExtension(fileName);
                string fileNameWithoutExt = Path.GetFileNameWithoutExtension(fileName);

                string filefullpath_v1 = dtFile.DefaultView[0]["fileSavePath"].ToString();
                string filefullpath_v2 = dtFile.DefaultView[1]["fileSavePath"].ToString();

                DateTime sysTimestamp_v1 = DateTime.Parse(dtFile.DefaultView[0]["sysTimestamp"].ToString());
                DateTime sysTimestamp_v2 = DateTime.Parse(dtFile.DefaultView[1]["sysTimestamp"].ToString());

                // Both temp names carry the same minute stamp and differ by the _v1_ or _v2_ tag,
                // so plan.dwg becomes plan_v1_<stamp>_tmp.dwg and plan_v2_<stamp>_tmp.dwg under
                // the temp directory.
                filePath1 = Path.Combine(BIMHelper.TempDirectory, fileNameWithoutExt + "_v1_" + DateTime.Now.ToString(format1) + "_tmp" + fileExtName);
                filePath2 = Path.Combine(BIMHelper.TempDirectory, fileNameWithoutExt + "_v2_" + DateTime.Now.ToString(format1) + "_tmp" + fileExtName);

                BIMFile bf = new BIMFile(WebService.s_APIUrl);//初始化上传路径
                // The progress window is sized for two steps and closes when the using block ends,
                // before either download error is reported.
                using (Progress pro = new Progress(2, "正在下载 " + fileName + " 到本地..."))
                {
                    pro.Next();
                    bf.Download(null, filefullpath_v1, filePath1, ref errMsg);
                    pro.Next();
                    bf.Download(null, filefullpath_v2, filePath2, ref errMsgV2);
                }

                // Both downloads run before either error is checked; the version 1 error is
                // reported first and stops the method.
                if (!string.IsNullOrEmpty(errMsg))
                {
                    string msg = "下载版本1 " + fileName + "  (" + sysTimestamp_v1.ToString(format2) + ") 时出错: " + errMsg;
                    Log.Write2(msg);
                    ShowMessage(msg, true);
                    return;
                }
                if (!string.IsNullOrEmpty(errMsgV2))
                {
                    string msg = "下载版本2 " + fileName + "  (" + sysTimestamp_v2.ToString(format2) + ") 时出错: " + errMsgV2;
                    Log.Write2(msg);
                    ShowMessage(msg, true);
                    return;
                }

                // If a download gives no error message but its file is absent, this block is
                // skipped and the method ends without a message.
                if (File.Exists(filePath1) && File.Exists(filePath2))
                {
                    //解压缩文件
                    if (DwgHelper.IsZipFile(filePath1))
                    {
                        // UnZip rewrites the path through ref, so afterwards the variable points
                        // at the extracted file rather than the archive.
                        BIMHelper.UnZip(filePath1, ref filePath1);
                    }
                    if (DwgHelper.IsZipFile(filePath2))
                    {
                        BIMHelper.UnZip(filePath2, ref filePath2);
                    }

                    // The DWG check is repeated on the actual files because a zip may have
                    // extracted to something other than a drawing.
                    if (File.Exists(filePath1) && File.Exists(filePath2) && BIMHelper.IsDWGFile(filePath1) && BIMHelper.IsDWGFile(filePath2))
                    {
                        // When the project panel exists with a window handle, the comparison is
                        // marshalled to that panel's UI thread; otherwise it runs on the calling
                        // remoting thread.
                        if (BIMProjectPanel.Instance != null && BIMProjectPanel.Instance.IsHandleCreated)
                        {
                            BIMProjectPanel.Instance.Invoke(new MethodInvoker(delegate
                            {
                                //启动CAD, 并比较文件
                                BIMHelper.CompareCadFile(filePath1, filePath2, false, false);
                            }));
                        }
                        else
                        {
                            //启动CAD, 并比较文件
                            BIMHelper.CompareCadFile(filePath1, filePath2, false, false);
                        }
                    }
                    else
                    {
                        ShowMessage(errMsg2, true);
                    }
                }

            }
            catch (Exception e)
            {
                Log.Write(e);
                ShowMessage("文件比较时错误. 详细信息: " + e.Message, true);
            }
        }
        #endregion

        #region "上传文件到工程"
        /// <summary>
        /// SheetOfInformation模块 部分图纸上传 模块特定方法
        /// </summary>
        /// <param name="fileJSON"></param>
        public void UploadSheetFile(string fileJSON)
        {
            try
            {
                CloseOtherWindow();

                if (!CheckLogin())
                {
                    return;
                }

                BIMDesignPanel bimDesignPanel = BIMDesignPanel.Instance;

                // The request is a flat JSON object, and every key read below is optional, with a
                // null or default value when it is absent.
                Dictionary<string, Object> fileInfo = JsonUtil.DeserializeObject<Dictionary<string, Object>>(fileJSON);
                //图像文件路径(指向本地服务器, 加密的dwg文件)
                string filePath = fileInfo.ContainsKey("filePath") ? fileInfo["filePath"].ToString() : null;
                //图纸标题块上的图号
                string sheetNumber = fileInfo.ContainsKey("sheetNumber") ? fileInfo["sheetNumber"].ToString() : null;
                //下载图纸要上传到的分类ID
                string sheetCatalogID = fileInfo.ContainsKey("data-catalogId") ? fileInfo["data-catalogId"].ToString() : null;
                string sheetdataid = fileInfo.ContainsKey("sheetdataid") ? fileInfo["sheetdataid"].ToString() : null;
                string sheetkeyvalue = fileInfo.ContainsKey("sheetkeyvalue") ? fileInfo["sheetkeyvalue"].ToString() : null;
                // printtext defaults to the completion message, and sheetcatalogtype defaults to
                // "sheetdocument", so the later catalog update only needs bimsavepath1 to be
                // present.
                string printtext = fileInfo.ContainsKey("printtext") ? fileInfo["printtext"].ToString() : "完成图纸下载. ";
                string bimsavepath1 = fileInfo.ContainsKey("bimsavepath1") ? fileInfo["bimsavepath1"].ToString() : null;
                string sheetcatalogtype = fileInfo.ContainsKey("sheetcatalogtype") ? fileInfo["sheetcatalogtype"].ToString() : "sheetdocument";

                if (string.IsNullOrEmpty(sheetNumber))
                {
                    ShowMessage("无法获取图号. 请保持工程文件标准, 设置图号标签且取值. ", true);
                    return;
                }

                string fileExtName = Path.GetExtension(filePath);
                // When the sheet number has no extension of its own, the source file's extension
                // is appended, so A-101 with a .dwg source becomes A-101.dwg; a number such as
                // A-1.01 already counts as having the extension .01 and is left unchanged.
                if (string.IsNullOrEmpty(Path.GetExtension(sheetNumber)) && !string.IsNullOrEmpty(fileExtName))
                {
                    sheetNumber += fileExtName;
                }

                // A null filePath makes Path.Combine throw, which the outer catch reports; a
                // rooted filePath replaces the temp directory and is rejected by the containment
                // check.
                string tempFilePath = Path.Combine(BIMHelper.TempDirectory, filePath);
                if (!IsInsideDirectory(BIMHelper.TempDirectory, tempFilePath))
                {
                    ShowMessage("图纸下载错误. ", true);
                    return;
                }

                bool isDone = FileService.DownloadTempFile(filePath, tempFilePath);

                if (isDone)
                {
                    // The sheet number is normalised only after the download, and the normalised
                    // form names every copy made below.
                    sheetNumber = BIMHelper.ResetFileName(sheetNumber);

                    // Without a catalog ID, the sheet is copied under its sheet number in the temp
                    // directory and opened through the shell's file association; a failure to
                    // launch is ignored.
                    if (string.IsNullOrEmpty(sheetCatalogID))//桌面模式
                    {
                        string tempFilePath2 = Path.Combine(BIMHelper.TempDirectory, sheetNumber);
                        if (!IsInsideDirectory(BIMHelper.TempDirectory, tempFilePath2))
                        {
                            FileService.DeleteFile(tempFilePath);
                            ShowMessage("图纸下载错误. ", true);
                            return;
                        }
                        FileService.CopyFile(tempFilePath, tempFilePath2);

                        try
                        {
                            //启动CAD软件打开文件
                            System.Diagnostics.Process.Start(tempFilePath2);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    else
                    {
                        string errorMessage = null;
                        // A non-numeric catalog ID throws here, and the outer catch reports it as
                        // a download error.
                        int sheetCatalogID2 = Convert.ToInt32(sheetCatalogID);

                        string workRootNode = bimDesignPanel.GetWorkRootNode().Text;

                        string filePath1 = bimsavepath1;
                        if (string.IsNullOrEmpty(filePath1))
                        {
                            filePath1 = DataUtility.GetCatalogFullPath(Convert.ToInt32(sheetCatalogID));
                        }
                        else
                        {
                            // A save path not already starting with the work root node's text is
                            // placed under that node, so both forms resolve to the same folder.
                            if (!filePath1.StartsWith(workRootNode))
                            {
                                filePath1 = Path.Combine(workRootNode, filePath1);
                            }
                        }

                        string dirRoot = Path.Combine(bimDesignPanel.PrjNameDirectory, filePath1);
                        var filefullpath = Path.Combine(dirRoot, sheetNumber);
                        // Containment is checked against the project directory because the save
                        // path and sheet number come from the request.
                        if (!IsInsideDirectory(bimDesignPanel.PrjNameDirectory, filefullpath))
                        {
                            FileService.DeleteFile(tempFilePath);
                            ShowMessage("图纸下载错误. ", true);
                            return;
                        }

                        DataRow dr = DataUtility.GetFileRow(WebService.s_Proj_id, filefullpath, false);
                        // A file already recorded for the project but owned by another user blocks
                        // the overwrite.
                        if (dr != null && dr["fileOwner"].ToString() != WebService.s_UserID)
                        {
                            ShowMessage(sheetNumber + " 被其他用户锁定, 无法进行版本遍历. ", true);
                            return;
                        }

                        if (dr != null)//文件已经存在
                        {
                            // Answering No restores the host window and leaves the existing file
                            // untouched.
                            DialogResult result = ShowQuestion(sheetNumber + " 文件已经存在, 是否覆盖? ");
                            if (result == DialogResult.No)
                            {
                                HideHostSoft();
                                return;
                            }
                        }
                        FileService.CopyFile(tempFilePath, filefullpath);
                        // Invoke blocks until the upload finishes on the panel's UI thread, so the
                        // temp file is deleted only after the upload has used the copied file.
                        BIMProjectPanel.Instance.Invoke(new MethodInvoker(delegate
                        {
                            int newFileID = -1;
                            BIMFile bf = new BIMFile(WebService.s_APIUrl);//初始化上传路径
                            // newFileID and errorMessage are filled through ref by the upload and
                            // read by this delegate.
                            bool isDone2 = bf.UploadDwgFile(filefullpath, ref newFileID, ref errorMessage);
                            if (isDone2)
                            {
                                //更新 图纸列表与 工程WEB的对应关联关系
                                DataUtility.UpdateSheetDataInfo(newFileID, sheetdataid, sheetkeyvalue, sheetCatalogID2);
                                // The catalog type is updated only for uploads with an explicit
                                // save path, using the catalog of the newly created file row.
                                if (!string.IsNullOrEmpty(bimsavepath1) && !string.IsNullOrEmpty(sheetcatalogtype))
                                {
                                    DataRow drFile = DataUtility.GetFileRow(newFileID);

                                    //更新对应文件文件夹信息
                                    ParameterBuilder pb = new ParameterBuilder();
                                    pb.AddParameter("@in_catalogID", drFile["catalogID"]);
                                    pb.AddParameter("@in_catalogType", sheetcatalogtype);
                                    DataUtility.UpdateCatalogInfo(pb);
                                }
                                ShowMessage(printtext + "  \r\n", false);
                            }
                            else
                            {
                                ShowMessage(printtext + "  \r\n" + errorMessage, true);
                            }
                        }));
                    }

                    // The temp download is removed after both the desktop and project branches.
                    FileService.DeleteFile(tempFilePath);
                }
                else
                {
                    ShowMessage("图纸下载错误. ", true);
                }
            }
            catch (Exception e)
            {
                Log.Write(e);
                ShowMessage("图纸下载时错误. 详细信息: " + e.Message, true);
            }
        }

        #endregion

        #region

        private void CloseOtherWindow()
        {
            // CAD activation is switched off and then every running process named acad is
            // minimised, so dialogs shown next are not covered.
            CadApp.Active(false);

            //最小化CAD窗口
            Process[] procs = Process.GetProcessesByName("acad");//启动运作中的进程
            foreach (Process p in procs)
            {
                try
                {
                    const int WM_SYSCOMMAND = 0x112;
                    const int SC_MINIMIZE = 0xF020;

                    // A process that exits or refuses the message only skips itself, because each
                    // send is wrapped separately.
                    BIMHelper.SendMessage(p.MainWindowHandle, WM_SYSCOMMAND, SC_MINIMIZE, null);
                }
                catch
                {
                }
            }
        }

        private void HideHostSoft()
        {
            // Every process whose name matches BIMHelper.hostSoft gets the same system-command
            // message code as the minimise above, with a different command value, and is then
            // switched to and made the foreground window.
            Process[] procs = Process.GetProcessesByName(BIMHelper.hostSoft);//启动运作中的进程
            foreach (Process p in procs)
            {
                try
                {
                    BIMHelper.SendMessage(p.MainWindowHandle, 0x112, 0xF030, null);

                    ModuleHelper.SwitchToThisWindow(p.MainWindowHandle, true);
                    BIMHelper.SetForegroundWindow(p.MainWindowHandle);
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Messages always minimise CAD first; with maxSize true the host application is also
        /// brought forward after the user dismisses the box.
        /// </summary>
        private void ShowMessage(string msg, bool maxSize)
        {
            CloseOtherWindow();

            BIMHelper.ShowMessage(msg);

            if (maxSize)
            {
                HideHostSoft();
            }
        }

        private static bool IsInsideDirectory(string baseDir, string path)
        {
            // Both paths are made absolute and the root gets a single trailing separator, so
            // C:\Temp\..\x.dwg resolves to C:\x.dwg and fails, and C:\TempOther fails as well
            // because it lacks the separator after Temp.
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(path);
            // The comparison ignores case, and a path equal to the base directory itself fails
            // because it has no trailing separator.
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        private DialogResult ShowQuestion(string msg)
        {
            // CAD windows are minimised first so the question box is not hidden behind them.
            CloseOtherWindow();
            DialogResult result = BIMHelper.ShowQuestion(msg);
            return result;
        }

        #endregion
    }
}
