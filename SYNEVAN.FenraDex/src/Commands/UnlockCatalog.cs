/*
 * Unlocks drawing files under a selected catalog of the project tree. Run shows a modeless file
 * picker for the catalog. When it closes with OK, the checked nodes go to UnlockFilesOfCatalog,
 * which unlocks them one by one through UnlockFile and then refreshes the catalog node. The menu
 * text is kept in _ActionText between those two steps, because the unlock happens later in the
 * form's closing handler.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;


using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Commands
{
    /// <summary>
    /// 解锁目录
    /// </summary>
    public class UnlockCatalog : BaseCommand
    {
        string _ActionText;

        public override void Run(object sender)
        {
            ToolStripItem btn = sender as ToolStripItem;
            try
            {
                //取得当前焦点所在目录
                TreeNode catalogNode = BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;
                if (catalogNode == null)
                    return;

                BIMDesignPanel.DesignNodeTag treeNodeTag = catalogNode.Tag as BIMDesignPanel.DesignNodeTag;
                // Only catalog nodes, those with a catalog row, open the picker; other nodes end
                // the command silently.
                if (treeNodeTag.CatalogDataRow == null)
                    return;

                _ActionText = btn.Text;

                // Both flags start true and turn false only for the project author or the author
                // of the node's spec task; they go to the picker as its two flag arguments.
                bool notCheckFileLockState = true;
                bool notCheckFileTaskCompleted = true;

                if (DataUtility.CheckIsProjectAuthor() ||
                   DataUtility.CheckIsSpecAuthor(treeNodeTag.GetSpecTaskID()))
                {
                    notCheckFileLockState = false;
                    notCheckFileTaskCompleted = false;
                }

                //打开文件列表
                FrmUserSelectFiles frm = new FrmUserSelectFiles(catalogNode, notCheckFileLockState, notCheckFileTaskCompleted, null);

                frm.Text = btn.Text;
                frm.Tag = this;

                // The unlock runs when the modeless form closes with OK; closing it any other way
                // does nothing.
                frm.FormClosing += (ss, ee) =>
                {
                    if (frm.DialogResult == DialogResult.OK)
                    {
                        UnlockFilesOfCatalog(catalogNode, frm.GetCheckedNodes());
                    }
                };

                frm.Show();
            }
            catch (Exception exc)
            {
                Log.Write(exc);
                BIMHelper.ShowMessage(string.Format("{0}失败！{1}", btn.Text, exc.Message));
            }
        }

        /// <summary>
        /// 解锁指定目录下的文件
        /// </summary>
        private void UnlockFilesOfCatalog(TreeNode catalogNode, List<TreeNode> fileNodes)
        {
            // An empty selection only shows a message; otherwise the user must answer OK to a
            // confirmation before anything is unlocked.
            string error = null;
            if (fileNodes.Count == 0)
            {
                BIMHelper.ShowMessage("当前焦点目录下没有选中需要解锁的文件！");
            }
            else
            {
                //解锁
                DialogResult result = BIMHelper.ShowQuestion("是否确定解锁所选中的文件？", MessageBoxButtons.OKCancel);
                if (!(result == DialogResult.OK))
                {
                    return;
                }
                // One UnlockFile and one BIMFile, built from the stored action text, serve every
                // file in the loop.
                UnlockFile Unload = new UnlockFile();
                BIMFile bimfile = new BIMFile(_ActionText);

                foreach (TreeNode fileNode in fileNodes)
                {
                    try
                    {
                        BIMDesignPanel.DesignNodeTag treeNodeTag = fileNode.Tag as BIMDesignPanel.DesignNodeTag;
                        //非图纸无须解锁
                        if (treeNodeTag.FileDataRow == null)
                        {
                            continue;
                        }

                        // A false result stops the whole run at once, skipping the remaining
                        // files, the catalog refresh and the completion message. An exception on
                        // one file is logged and reported, and the loop continues with the next
                        // file.
                        if (!Unload.UnlockCadFile(bimfile, fileNode, true))
                        {
                            return;
                        }
                    }
                    catch (Exception exc)
                    {
                        Log.Write(exc);
                        BIMHelper.ShowMessage(string.Format("{0}失败！{1}", fileNode.Text, exc.Message));
                    }
                }
                BIMDesignPanel.Instance.ReflashNode(catalogNode);
                BIMHelper.ShowMessage("解锁完成！");
            }
        }
    }
}
