/*
 * Deletes the selected catalog from the tree, the local disk and the database. Run inspects the
 * node's direct children. If any are sub-catalogs, it hands the work to FrmDeleteCatalog.
 * Otherwise it refuses while a drawing under the catalog folder is open, confirms with the user
 * and checks external-reference users. It then backs up and recycles the local folder through
 * RemoveLocalDirectory, deletes each file node through DeleteFile and finally deletes the catalog
 * record. CheckVisible and CheckEnable decide when the menu item is shown and enabled.
 */
using System;
using System.Windows.Forms;
using System.IO;
using SYNEVAN.FenraDex.Forms;
using System.Collections.Generic;
using System.Data.OleDb;

using SYNEVAN.FenraDex.CADExt;

namespace SYNEVAN.FenraDex.Commands
{
    /// <summary>
    /// 删除图集
    /// </summary>
    public class DeleteCatalog : BaseCommand
    {
        #region BaseCommand Members

        public override string ShortcutKey
        {
            get { return "CTRL+D"; }
        }
        #endregion

        public override void Run(object sender)
        {
            ToolStripItem menu = sender as ToolStripItem;
            try
            {
                TreeNode currentNode = BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;
                if (currentNode == null) return;
              

                // 获取是否含有图集节点
                int catalogNodeCount = 0;
                BIMDesignPanel.DesignNodeTag tag = currentNode.Tag as BIMDesignPanel.DesignNodeTag;
                //增加刷新操作
                BIMDesignPanel.Instance.ReflashNode(currentNode);
                int catalogId = tag.GetCatalogID();


                List<TreeNode> Nodes = new List<TreeNode>();
                // Only direct children are scanned: file children are collected for deletion,
                // catalog children are only counted, and nodes without a design tag are ignored.
                foreach (TreeNode childNode in currentNode.Nodes)
                {
                    BIMDesignPanel.DesignNodeTag tag2 = childNode.Tag as BIMDesignPanel.DesignNodeTag;
                    if (tag2 == null)
                    {
                        continue;
                    }
                    else if (tag2.FileDataRow != null)
                    {
                        Nodes.Add(childNode);
                    }
                    else if (tag2.CatalogDataRow != null)
                    {
                        catalogNodeCount++;
                    }
                }

                string txt="确定要删除选定的图集吗？\n\n该操作将会删除选定图集，包括该图集中的所有文件。";
                // Any sub-catalog sends the whole deletion to FrmDeleteCatalog, and Run returns
                // afterwards. On OK the dialog reports whether the root node itself was deleted:
                // if so the node is removed, otherwise it is refreshed.
                if (catalogNodeCount > 0)
                {
                    using (FrmDeleteCatalog deleteCatalogForm = new FrmDeleteCatalog(catalogId))
                    {
                        if (deleteCatalogForm.ShowDialog() == DialogResult.OK)
                        {
                            if (deleteCatalogForm.DeleteRootNode)
                            {
                                currentNode.Remove();
                            }
                            else
                            {
                                //增加刷新操作
                                BIMDesignPanel.Instance.ReflashNode(currentNode);
                            }
                        }
                    }
                    return;
                }
                else {
                    // With no sub-catalogs, the confirmation wording only changes when the catalog
                    // holds files.
                    if (Nodes.Count > 0)
                    {
                        txt = "确定要删除选定的图集吗？\n\n该操作将会删除选定图集，包括该图集中的文件。";
                    }
                }

               List<string> filePaths = new List<string>();

                var node = BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;
                string directoryPath = BIMDesignPanel.Instance.GetDirectoryPath(node);
                string  treeNodePath= BIMDesignPanel.Instance.GetTreeNodePath(node);

                // Deletion is refused when any open drawing path starts with the catalog folder,
                // compared case-insensitively; for example an open Lib\A\plan.dwg blocks deleting
                // folder Lib\A.
                string[] currentDwgPaths = CadUtility.GetCurrentDwgPaths().ToArray();
                foreach (var path in currentDwgPaths)
                {
                    if (path.ToLower().StartsWith(directoryPath.ToLower()))
                    {
                        BIMHelper.ShowMessage("此CAD图纸正在被使用,不能删除");
                        return;
                    }
                }

                DialogResult result = BIMHelper.ShowQuestion(txt);
                if (result == DialogResult.Yes)
                {
                    List<string> FileIds = DeleteFile.GetFileIds(Nodes);
                  
                    // A false result from the external-reference check cancels the deletion before
                    // anything on disk or in the database is touched.
                    if (!DeleteFile.ShowXRefFileUsers(FileIds, "图集"))
                    {
                        return;
                    }

                    // The local folder is recycled before any database record is removed. If that
                    // fails, nothing else is deleted, and RemoveLocalDirectory has already shown
                    // the error.
                    bool isSuccessfully = RemoveLocalDirectory(menu.Text, directoryPath);
                    if (isSuccessfully)
                    {
                        string errMessage = null;
                        using (Progress progress = new Progress(Nodes.Count, "正在删除文件"))
                        {
                            foreach (TreeNode node1 in Nodes)
                            {
                                progress.Next();
                                // Each file is deleted on its own and its path is added to
                                // filePaths. The first failure stops the loop and leaves the
                                // catalog record and the remaining nodes in place.
                                bool isSuccessful = DeleteFile.Delete("图集", node1, false, false, false, filePaths);
                                if (isSuccessful)
                                {
                                    node1.Remove();
                                }
                                else
                                {
                                    return;
                                }
                            }
                            //现在是100%了
                            progress.Next();
                            // The notification for all collected paths is sent once, after every
                            // file is deleted, and only then is the catalog record removed.
                            DeleteFile.SendDeleteFileNotifyMsg(filePaths);
                            isSuccessfully = DataUtility.DeleteCatalog(catalogId, ref errMessage);
                        }
                        // The tree node, the shortcut and the log entry are only touched after the
                        // database deletion succeeds.
                        if (isSuccessfully)
                        {
                            currentNode.Remove();
                            BIMDesignPanel.Instance.DeleteShortcut(catalogId);
                            DataUtility.AddCadLog("删除" + treeNodePath, "", ref errMessage);
                        }
                        else
                        {
                            BIMHelper.ShowMessage("删除过程中发生错误：" + errMessage);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage("删除图集过程中发生错误：" + ex.Message);
            }
        }

        /// <summary>
        /// Backs up each .dwg file anywhere under the folder, then moves the folder to the recycle
        /// bin. A missing folder counts as success. A failed backup of one file is ignored so it
        /// cannot block the deletion. Any other failure is logged, shown with the button text, and
        /// returns false.
        /// </summary>
        public static bool RemoveLocalDirectory(string btnText, string directoryPath)
        {
            try
            {
                if (Directory.Exists(directoryPath))
                {
                    string[] files = Directory.GetFiles(directoryPath, "*.dwg", SearchOption.AllDirectories);
                    foreach (string path in files)
                    {
                        try
                        {
                            FileService.BackupFile(path);
                        }
                        catch
                        {
                        }
                    }
                    BIMHelper.DeleteToRecycle(directoryPath);
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage(String.Format("{0}过程中发生错误：删除文件出现错误！\r\n{1}", btnText, ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Hidden for a null node and for root nodes, which have no parent, so a top-level node
        /// cannot be deleted through this command.
        /// </summary>
        public override bool CheckVisible(TreeNode catalogNode)
        {
            if (catalogNode == null || catalogNode.Parent == null)
            {
                return false;
            }
            else
                return true;
        }
        public override bool CheckEnable(TreeNode catalogNode, ToolStripMenuItem menuitem)
        {
            BIMDesignPanel.DesignNodeTag tag;
            if (!CheckVisible(catalogNode)) {
                return false;
            }
            // In the base edition the passed menu item is relabelled for IsPhaseCatalog and
            // IsSpecCatalog nodes, and it is enabled only when the catalog's creator is the
            // current user; other editions use the base rule.
            if (BIMConfig.IsFenraDexBaseVersion) {
                tag = catalogNode.Tag as BIMDesignPanel.DesignNodeTag;
                if (tag.IsPhaseCatalog) {
                    menuitem.Text = "删除阶段 D";
                } else {
                    if (tag.IsSpecCatalog) {
                        menuitem.Text = "删除类别 D";
                    }
                }
                return tag.GetCatalogCreator() == WebService.s_UserID;
            }
            return base.CheckEnable(catalogNode, menuitem);
        }


    }
}
