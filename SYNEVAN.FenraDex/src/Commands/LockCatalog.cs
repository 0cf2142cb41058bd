/*
 * Locks the files of the selected catalog. GetFileNodes gathers the catalog's direct file children
 * that the lock check reports as free. Run then locks each one through LockFile and stops at the
 * first refused lock, while an error thrown for one file is shown and the loop goes on.
 */
using System;
using System.Windows.Forms;
using SYNEVAN.FenraDex.Forms;
using System.Collections.Generic;

namespace SYNEVAN.FenraDex.Commands
{
    /// <summary>
    /// 锁定图集
    /// </summary>
    public class LockCatalog : BaseCommand
    {
        #region Overrides of BaseCommand

        public override void Run(object sender)
        {
            ToolStripItem menu = sender as ToolStripItem;
            try
            {
                BIMFile bimFile = new BIMFile(menu.Text);
                TreeNode currentNode = BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;
                if (currentNode == null) return;
              

                BIMDesignPanel.DesignNodeTag tag = currentNode.Tag as BIMDesignPanel.DesignNodeTag;
                if (tag.CatalogDataRow == null) return;
                int catalogId = tag.GetCatalogID();

                List<TreeNode> Nodes = null;
                GetFileNodes(currentNode,ref Nodes);
                // An empty list covers both a catalog with no file children and one whose files
                // all fail the free check.
                if (Nodes.Count == 0)
                {
                    BIMHelper.ShowMessage("此图集中没有文件或文件都已被锁定！");
                    return;
                }
                LockFile lockService = new LockFile();
                foreach (TreeNode node in Nodes)
                {
                    try
                    {
                        BIMDesignPanel.DesignNodeTag tag2 = node.Tag as BIMDesignPanel.DesignNodeTag;
                        if (tag2.FileDataRow == null)
                        {
                            continue;
                        }
                        // A false result ends the whole command and leaves later files unlocked;
                        // an exception only skips the current file.
                        if (!lockService.LockCadFile(bimFile, node, false, true))//锁定
                        {
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Write(ex);
                        BIMHelper.ShowMessage(String.Format("锁定文件:{0}失败。错误信息:{1}！", node.Text, ex.Message));
                    }
                }

            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage(String.Format("锁定图集失败。错误信息:{0}！", ex.Message));
            }
        }

        /// <summary>
        /// Collects only immediate children, not the files of nested catalogs, and creates the list
        /// when the caller passes null. A file node is added only when
        /// CheckIsFileLockedByCurrentUser returns false and reports no previous locker; when the
        /// check returns true or names a locker, the node is left out.
        /// </summary>
        private void GetFileNodes(TreeNode parentNode,ref List<TreeNode> Nodes)
        {
            bool locked = false;
            int fileid = -1;
            string oldLocker = null;
            string oldLockDate = null;
            if(Nodes ==null)
                 Nodes = new List<TreeNode>();
            foreach (TreeNode node in parentNode.Nodes)
            { 
                BIMDesignPanel.DesignNodeTag tag = node.Tag as BIMDesignPanel.DesignNodeTag;
                if (tag.FileDataRow == null)
                {
                    continue;
                }
                fileid = tag.GetFileID();
                locked = DataUtility.CheckIsFileLockedByCurrentUser(fileid, node, out oldLocker,ref oldLockDate);
                if ((!locked) && string.IsNullOrEmpty(oldLocker))
                {
                    Nodes.Add(node);
                
                }
            }
            
        }

        #endregion

    }
}
