/*
 * Lets the user tick plot files in a tree, pick a target folder and copy the files there, with the
 * tree filtered by the extensions of the chosen file type. For each ticked file the local path
 * comes from BIMDesignPanel. A file missing locally is first looked up on the server by its
 * project path and downloaded, and a failed download is counted and skipped. Every file then
 * present is copied into the chosen folder, overwriting any file of the same name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.IO;
using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.Commands;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 下载目录下勾选的出图文件
    /// </summary>
    public partial class FrmDownloadPlotFiles : BaseForm
    {
        /// <summary>
        /// 下载的文件类别
        /// </summary>
        public enum DownloadFileType
        {
            /// <summary>全部文件</summary>
            All,
            /// <summary>源文件（图纸）</summary>
            SrcFile,
            /// <summary>打印文件</summary>
            PrintFile,
            /// <summary>签名文件</summary>
            SignFile,
            /// <summary>校审文件</summary>
            ReviewFile
        }

        private readonly DownloadFileType m_FileType;

        public FrmDownloadPlotFiles(TreeNode selectedNode, DownloadFileType fileType)
        {
            InitializeComponent();
            m_FileType = fileType;
            TreeNode newSelectedNode;
            BIMHelper.CreateBySelectedNode(this.treeViewFile, selectedNode, false, true, false, GetFileExts(fileType), out newSelectedNode);
        }

        /// <summary>
        /// 各类别对应的文件扩展名，null 为全部
        /// </summary>
        private static string GetFileExts(DownloadFileType fileType)
        {
            // Extensions are separated by semicolons. SignFile and ReviewFile share ".pdf", and
            // All falls to the default and returns null, which stands for all files.
            switch (fileType)
            {
                case DownloadFileType.SrcFile:
                    return ".dwg;.dxf";
                case DownloadFileType.PrintFile:
                    return ".plt;.pdf";
                case DownloadFileType.SignFile:
                case DownloadFileType.ReviewFile:
                    return ".pdf";
                default:
                    return null;
            }
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dlg = new FolderBrowserDialog())
            {
                // The path box is read-only, so only this dialog sets the target, and cancelling
                // keeps the previous value.
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    txtPath.Text = dlg.SelectedPath;
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            List<TreeNode> fileNodes = new List<TreeNode>();
            BIMHelper.GetCheckedFiles(this.treeViewFile, null, ref fileNodes);
            if (fileNodes.Count == 0)
            {
                BIMHelper.ShowMessage(this, "没有选中的文件！");
                return;
            }
            // Files are checked before the folder, so with nothing ticked the folder prompt never
            // appears.
            if (string.IsNullOrEmpty(txtPath.Text))
            {
                BIMHelper.ShowMessage(this, "请选择下载目录！");
                return;
            }
            BIMFile bimFile = new BIMFile(this.Text);
            int failed = 0;
            using (Progress progress = new Progress(fileNodes.Count, "正在下载，请稍候..."))
            {
                foreach (TreeNode node in fileNodes)
                {
                    progress.Next();
                    string filePath = BIMDesignPanel.Instance.GetFilePath(node);
                    // The server knows the file by its project path (BIMHelper.GetFtpPath), as BIMFile's upload looks it up.
                    int catalogID = -1, fileID = -1;
                    // Both IDs start at -1 and are only looked up when the file is not on disk, so
                    // a file already present skips the server entirely.
                    if (!File.Exists(filePath)) BIMHelper.GetCatalogAndFileID(BIMHelper.GetFtpPath(filePath), ref catalogID, ref fileID);
                    // DownloadDwgFile receives fileID by ref. A false result counts the file as
                    // failed, and the file is then not copied.
                    if (!File.Exists(filePath) && !bimFile.DownloadDwgFile(filePath, ref fileID))
                    {
                        failed++;
                        continue;
                    }
                    File.Copy(filePath, Path.Combine(txtPath.Text, Path.GetFileName(filePath)), true);
                }
            }
            this.Activate();
            // For example, 5 ticked files with 2 failed downloads report the count 2. With no
            // failures only the completion text is shown.
            BIMHelper.ShowMessage(this, failed == 0 ? this.Text + "已完成！" : string.Format("{0}已完成，{1}个文件下载失败。", this.Text, failed));
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
    }
}
