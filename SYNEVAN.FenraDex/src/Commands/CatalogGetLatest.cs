/*
 * Brings the files of a selected catalog up to their latest server versions. Run refreshes the
 * node and opens a checkable file list. When the list closes with OK, the command may ask for
 * confirmation if any chosen file is checked out by the current user. It then calls GetLatest on
 * each file behind a progress bar, collecting error messages by node path. Without background
 * download, the errors are summarised in one message.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using System.IO;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Commands
{
    public class CatalogGetLatest : BaseCommand
    {
        public override void Run(object sender)
        {
            if (Global.PreVersion6)
            {
                return;
            }
            ToolStripItem btn = sender as ToolStripItem;
            
            try
            {
                TreeNode node = BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;
                if (node == null)
                {
                    return;
                }
                BIMFile bimFile = new BIMFile(btn.Text);
                // With background download on, the progress caption uses the background text and
                // the summary message below is skipped.
                bimFile.BackgroundDownload = true;

                BIMDesignPanel.DesignNodeTag tag =
                 (BIMDesignPanel.DesignNodeTag)node.Tag;
                if (tag.CatalogDataRow == null) return;

                List<TreeNode> selectedNodes = null;
                // The node is reloaded before the selection form is built from it.
                BIMDesignPanel.Instance.ReflashNode(node);
                Forms.FrmUserSelectFiles frm = new Forms.FrmUserSelectFiles(node, false, false, null);
                frm.NoCheckedMessage = "没有选择可更新的文件！";
                frm.Text = btn.Text;
                frm.IsUpdateFiles = true;
                // Runs after the modeless form closes. The surrounding try/catch covers only
                // building and showing the form.
                frm.FormClosing += delegate(object ss, FormClosingEventArgs ee)
                {
                    if (Global.PreVersion6)
                    {
                        return;
                    }
                    if (frm.DialogResult == DialogResult.OK)
                    {
                        selectedNodes = frm.GetCheckedNodes();
                        if (selectedNodes != null && selectedNodes.Count > 0)
                        {
                           
                            TreeNode rootNode = BIMDesignPanel.Instance.GetWorkAreaRootNode(selectedNodes[0]);
                            // Confirmation is asked only when the first file has a work-area root
                            // and at least one chosen file is locked by the current user and
                            // exists locally. Declining aborts the whole update.
                            if (rootNode != null && ExitFileCheckoutByCurrUser(selectedNodes))
                            {
                                DialogResult dr = BIMHelper.ShowQuestion("点击<确定(OK)>按钮进行“" + rootNode.Text + "”项目中文件的升版！"
                                    , MessageBoxButtons.OKCancel);
                                if (dr != DialogResult.OK)
                                {
                                    return;
                                }
                            }
                            // Keyed by the node's FullPath. A second error for the same path
                            // replaces the first.
                            Dictionary<string, string> errors = new Dictionary<string, string>();
                            using (Progress progress = new Progress(selectedNodes.Count,bimFile.BackgroundDownload ? "获取最新图形-后台" : "获取最新图形"))
                            {
                                foreach (TreeNode selnode in selectedNodes)
                                {
                                    progress.Next();
                                    GetLatest(bimFile, selnode, errors);
                                }
                            }
                            if (bimFile.BackgroundDownload)
                            {
                                //后台下载
                            }
                            else
                            {
                                StringBuilder sb = new StringBuilder();
                                if (errors.Count == 0)
                                {
                                    sb.Append("更新完成！");
                                }
                                else
                                {
                                    // A single error is shown on its own. Two or more get a
                                    // header, and each line is formatted as path：message.
                                    if (errors.Count == 1)
                                    {
                                        foreach (string key in errors.Keys)
                                        {
                                            sb.AppendLine(errors[key]);
                                        }
                                    }
                                    else
                                    {
                                        sb.AppendLine("更新后发现下列问题：");
                                        sb.AppendLine("\r\n\r\n和服务器上最新的图纸不同步，或者使用的指定版本。这可能是由于使用的网络源码控制项目中具有相同名称的图纸，建议您向管理员报告该问题。");
                                        foreach (string key in errors.Keys)
                                        {
                                            sb.AppendLine(string.Format("{0}：{1}", key, errors[key]));
                                        }
                                    }
                                }
                                BIMHelper.ShowMessage(sb.ToString());
                            }
                        }
                    }
                };
                frm.Show();
            }
            catch (System.Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage(string.Format("执行 {0} 失败。\r\n出错信息：{1}", btn.Text, ex.Message));
            }
        }
        /// <summary>
        /// True only when the node's file is locked by the current user, lies in the work area and
        /// exists on disk.
        /// </summary>
        private bool FileIsCheckinnByCurrentUser(TreeNode selnode)
        {
            BIMDesignPanel.DesignNodeTag tag = selnode.Tag as BIMDesignPanel.DesignNodeTag;
            bool lockerIsCurUser = tag.IsLocked() && tag.GetLocker() == WebService.s_UserID;
            string path = BIMDesignPanel.Instance.GetFilePath(selnode);
            bool workAreaFile = BIMDesignPanel.Instance.IsWorkAreaFile(path);
            return workAreaFile && lockerIsCurUser && File.Exists(path);
        }
        /// <summary>
        /// Stops at the first node that passes FileIsCheckinnByCurrentUser; an empty list gives
        /// false.
        /// </summary>
        private bool ExitFileCheckoutByCurrUser(List<TreeNode> selectedNodes)
        {
            foreach (TreeNode selnode in selectedNodes)
            {
                if (FileIsCheckinnByCurrentUser(selnode))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Backs up the local file before downloading the latest version over it, passing the
        /// node's file id and version number. Any error text is recorded under the node's full
        /// path.
        /// </summary>
        private void GetLatest(BIMFile bimFile, TreeNode selnode, Dictionary<string, string> errors)
        {
            int latestFileID = -1;
            string errorMessage = null;
            //该文件的属性
            BIMDesignPanel.DesignNodeTag cTag = selnode.Tag as BIMDesignPanel.DesignNodeTag;//获取该节点对应的记录属性信息
            string srcPath = BIMDesignPanel.Instance.GetFilePath(selnode); //获取文件工作区域路径
            int selectedFileID = cTag.GetFileID();
            int vNo = cTag.GetFileVersionNo();
            FileService.BackupFile(srcPath);
            bimFile.DownloadDwgFile(srcPath, ref selectedFileID, vNo, out latestFileID, false, out errorMessage);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                errors[selnode.FullPath] = errorMessage;
            }
        }
        /// <summary>
        /// Recursively collects the file nodes under node: file rows are added, and catalog rows
        /// are descended into. A null list is created on first use. Every child is expected to
        /// carry a DesignNodeTag.
        /// </summary>
        private void GetFileNode(TreeNode node, ref List<TreeNode> nodes)
        {
            if (Global.PreVersion6)
            {
                return;
            }
            if (nodes == null) nodes = new List<TreeNode>();
            foreach (TreeNode itemnode in node.Nodes)
            {
                BIMDesignPanel.DesignNodeTag tag = itemnode.Tag as BIMDesignPanel.DesignNodeTag;
                if (tag.FileDataRow != null)
                {
                    nodes.Add(itemnode);
                }
                if (tag.CatalogDataRow != null)
                {
                    GetFileNode(itemnode, ref nodes);
                }
            }
        }
    }
}
