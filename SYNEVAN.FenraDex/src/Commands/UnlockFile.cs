/*
 * Unlocks the file of the selected catalog node after a Yes confirmation. If the drawing is open
 * in CAD, a second confirmation closes it through BIMOperator and the unlock runs in the
 * AfterClose handler; otherwise it runs at once. UnlockCadFile first reconciles the local copy. An
 * outdated copy held by this user is either uploaded or replaced by the server version, while an
 * up-to-date copy is saved as the backup file. Then the row is marked unlocked and the node icon
 * set.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Commands
{
    /// <summary>
    /// 解锁文件
    /// </summary>
    public class UnlockFile : BaseCommand
    {
        public override void Run(object sender)
        {
            ToolStripItem toolStripItem = sender as ToolStripItem;
            if (SelectedNode == null)
            {
                SelectedNode = BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;
            }
            // Without a node there is nothing to unlock.
            if (SelectedNode == null)
                return;
            DialogResult dr = BIMHelper.ShowQuestion(string.Format("是否要解锁\"{0}\"文件？", SelectedNode.Text));
            if (dr != DialogResult.Yes)
                return;

            // file is kept in a field because the AfterClose handler only gets (sender, e) and
            // reads file and SelectedNode from the instance.
            fileText = toolStripItem.Text;
            file = new BIMFile(toolStripItem.Text);
            string filePath = BIMDesignPanel.Instance.GetFilePath(SelectedNode);
            bool isOpenInCad = BIMHelper.IsOpenInCadApp(filePath);
            if (!isOpenInCad)
            {
                UnlockCadFile(file, SelectedNode, true);
            }
            else
            {
                dr = BIMHelper.ShowQuestion(string.Format("文件\"{0}\"已被Cad打开，是否要强行解锁该文件？", SelectedNode.Text, toolStripItem.Text));
                if (dr == DialogResult.Yes)
                {
                    isForceUnlock = true;
                    // UnlockCadFile is wired to AfterClose rather than called after Close, so it
                    // runs on the close event with the field values at that time.
                    BIMOperator helper = new BIMOperator(filePath);
                    helper.AfterClose += UnlockCadFile;
                    helper.Close();
                }
            }
        }
        bool isForceUnlock = false;
        string fileText;
        BIMFile file;
        /// <summary>
        /// Adapter for the AfterClose event; failures are shown because showMessage is true, and
        /// the bool result is dropped.
        /// </summary>
        private void UnlockCadFile(object sender, EventArgs e)
        {
            UnlockCadFile(file, SelectedNode, true);
        }

        /// <summary>
        /// Returns true once the row is marked unlocked, and false when an exception is caught,
        /// showing it only when showMessage is set.
        /// </summary>
        internal bool UnlockCadFile(BIMFile bimFile, TreeNode node, bool showMessage)
        {
            string wfTaskGuid = null;
            string errorMessage = null;
            try
            {
                BIMDesignPanel.DesignNodeTag nodeTag = node.Tag as BIMDesignPanel.DesignNodeTag;
                DialogResult dr = DialogResult.No;

                int fileID = nodeTag.GetFileID();
                string userID = WebService.s_UserID;
                // The path used below as the local drawing; the backup path appends "." and
                // DiskPostFix to it.
                string diskPath = BIMDesignPanel.Instance.GetDirectoryPath(node);
                string oldAbkFullName = diskPath + "." + BIMConfig.DiskPostFix;
                //检查文件是否被当前用户锁定
                bool isLock = DataUtility.CheckIsFileLockedByCurrentUser(fileID, node, out wfTaskGuid, ref errorMessage);
                // In share-disk mode the row is unlocked straight away, skipping the local file
                // check; isLock is not consulted.
                if (BIMHelper.IsShareDiskMode2)
                {
                    DataUtility.UpdateToUnlock(nodeTag.FileDataRow);
                    node.StateImageKey = "unlock";
                    return true;
                }
                // Reconciliation runs only when the local file exists; with no local file the
                // unlock goes ahead directly.
                if (File.Exists(diskPath))
                {
                    //检查本地图纸是否与云端最新的图纸相同，不相同则提示用户是否要提交
                    int serverVersion = 0;
                    // serverVersion is filled by this check and later tells RestoreServerVersion
                    // which version to download.
                    bool isLatestFile = BIMHelper.CheckIsLatestVersion(fileID, diskPath, ref serverVersion, true);
                    if (!isLatestFile)
                    {
                        //只有当文件在当前用户手中时才进行离线提交
                        if (isLock)
                        {
                            // Yes uploads the local copy offline, and No overwrites it with the
                            // server version; when the file is not locked by this user, an
                            // outdated copy is left as it is.
                            dr = BIMHelper.ShowQuestion(string.Format("本地图纸文件与云端的不一致，是否要离线提交“{0}”？", node.Text));
                            if (dr == DialogResult.Yes)
                            {
                                bimFile.UploadDwgFile(node, ref errorMessage);
                            }
                            else
                            {
                                RestoreServerVersion(bimFile, fileID, serverVersion, node, diskPath, oldAbkFullName);
                            }
                        }
                    }
                    else
                    {
                        // A copy that matches the server is saved as the backup, which
                        // RestoreServerVersion can later copy back instead of downloading.
                        FileService.CopyToAbk(diskPath, oldAbkFullName);
                    }
                }

                // Reached by every path above that does not throw, including after an upload or a
                // restore.
                DataUtility.UpdateToUnlock(nodeTag.FileDataRow);
                node.StateImageKey = "unlock";

                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                errorMessage = ex.Message;
                // Sharing violations are recognised by their English or Chinese system message
                // text and replaced with a shorter message.
                if (ex is IOException)
                {
                    if (errorMessage.Contains("being used by another process")
                        || errorMessage.Contains("正由另一进程使用"))
                    {
                        errorMessage = "本地图纸已经被其他进程锁定";
                    }
                }

                if (showMessage)
                {
                    BIMHelper.ShowMessage(string.Format("文件解锁失败：{0}！", errorMessage));
                }
                return false;
            }
        }

        /// <summary>
        /// When the backup already matches the server, it is copied over the local drawing with
        /// overwrite and passed to ShowFile; otherwise the overload downloads the server version
        /// with checkoutVersionInAbk false.
        /// </summary>
        private static void RestoreServerVersion(BIMFile bimFile, int fileID, int serverVersion, TreeNode node, string diskPath, string oldAbkFullName)
        {
            if (BIMHelper.CheckIsLatestVersion(fileID, oldAbkFullName, false))
            {
                //如果本地图纸与备份的图纸的版本一致，则直接复制备份图纸
                FileService.CopyFile(oldAbkFullName, diskPath, true);
                FileService.ShowFile(diskPath);
            }
            else
            {
                RestoreServerVersion(bimFile, fileID, serverVersion, node, diskPath, oldAbkFullName, false);
            }
        }
        /// <summary>
        /// Downloads serverVersion to diskPath. With checkoutVersionInAbk true, it first returns
        /// early when the backup already matches the server. The flag also picks the download's
        /// mode argument: 0 when true, 2 when false.
        /// </summary>
        private static void RestoreServerVersion(BIMFile bimFile, int fileID, int serverVersion, TreeNode node, string diskPath, string oldAbkFullName, bool checkoutVersionInAbk)
        {
            if (true)
            {
                //如果指定abk与云端图纸的版本一致，则直接复制abk图纸，否则从服务器重新下载图纸
                if (checkoutVersionInAbk)
                {
                    if (BIMHelper.CheckIsLatestVersion(fileID, oldAbkFullName, false))
                    {
                        return;
                    }
                }

                bool downloadResult = false;
                string outError = null;

                string bonzGuid = BIMDesignPanel.Instance.BizGuid;
                string dataSourceGuid = DataUtility.DataSourceGuid;
                // Case-insensitive prefix test, so a path differing from PrjNameDirectory only in
                // letter case still counts as inside; only such files get their local version
                // recorded after a successful download.
                bool isInPrjDir = diskPath.StartsWith(BIMDesignPanel.Instance.PrjNameDirectory, StringComparison.OrdinalIgnoreCase);

                using (Progress progress = new Progress(bimFile.DownloadStep, "从服务器下载图纸“" + Path.GetFileName(diskPath) + "”"))
                {
                    downloadResult = bimFile.DownloadCADProjectFile(progress, fileID, serverVersion, diskPath, checkoutVersionInAbk ? 0 : 2, ref outError);
                }

                //成功下载文件之后，缓存该图纸的项目版本
                if (downloadResult && isInPrjDir)
                {
                    BIMHelper.SetFileLocalVersion(fileID, serverVersion);
                }

                // A failed download is only reported; UnlockCadFile still goes on to unlock the
                // row.
                if (!downloadResult)
                {
                    BIMHelper.ShowMessage(string.Format("无法取回云端“{0}”的最新图纸：{1}！", node.Text, outError));
                }
            }
        }
    }
}
