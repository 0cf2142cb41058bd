/*
 * Renames a catalog folder of the project tree, on disk and on the server. Run checks that nothing
 * under the folder is open, then shows a modeless name form. When that form closes with OK,
 * UpdateDirectory renames the folder on disk. Only if that succeeds does DataUtility.UpdateCatalog
 * store the new name and the node's title change. CheckVisible and CheckEnable decide whether the
 * command is offered for a node.
 */
using System;
using System.Windows.Forms;
using System.IO;

using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Commands
{
    /// <summary>
    /// 修改目录
    /// </summary>
    public class ModifyCatalog : BaseCommand
    {
        public override void Run(object sender)
        {
            ToolStripItem btn = sender as ToolStripItem;
            try
            {
                //获取当前焦点所在目录
                TreeNode catalogNode = BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;
                // With no selection there is nothing to rename, so the command ends silently.
                if (catalogNode == null)
                    return;

                //检查并创建共享盘空目录
                BIMDesignPanel.Instance.CheckAndCreateShareDiskEmptyRowCatalogs(catalogNode);

                //目录节点Tag
                BIMDesignPanel.DesignNodeTag treeNodeTag = catalogNode.Tag as BIMDesignPanel.DesignNodeTag;

                string currentDirectory = BIMDesignPanel.Instance.GetFilePath(catalogNode);

                //检查当前打开的文件，若有子文件打开，则不能修改目录
                if (DwgHelper.CheckIsOpenSubFiles(currentDirectory))
                {
                    BIMHelper.ShowMessage(string.Format("当前目录（含子目录）下存在打开的文件，不能修改目录！"));
                    return;
                }

                FrmCatalog frm = new FrmCatalog();
                frm.Text = btn.Text;
                frm.txtName.Text = treeNodeTag.Title;

                // The rename happens in FormClosing because Show does not wait; the handler runs
                // when the user closes the form, using the trimmed name, e.g. " B " becomes "B".
                frm.FormClosing += (ss, ee) =>
                {
                    if (frm.DialogResult == DialogResult.OK)
                    {
                        // The node captured when the form opened is used, since the user may
                        // have clicked another node while the modeless form was open.
                        TreeNode _catalogNode = catalogNode;
                        string newDirectory = BIMDesignPanel.Instance.GetDirectoryPath(_catalogNode);
                        // The local newDirectory holds the folder's present path and is passed as
                        // UpdateDirectory's oldDirectory; the trimmed text is the new folder name.
                        bool success = UpdateDirectory(btn.Text, newDirectory, frm.txtName.Text.Trim());

                        if (success)
                        {
                            string error = null;
                            // The server record is updated only after the disk step reports
                            // success, so a refused or failed rename leaves the catalog record and
                            // node title unchanged.
                            success = DataUtility.UpdateCatalog(treeNodeTag.GetCatalogID(), frm.txtName.Text.Trim(), ref error);
                            if (success)
                            {
                                treeNodeTag.Title = frm.txtName.Text.Trim();
                                BIMHelper.ShowMessage("修改目录成功！");
                            }
                            else
                            {
                                BIMHelper.ShowMessage(string.Format("{0}失败！{1}", btn.Text, error));
                            }
                        }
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
        /// 修改目录
        /// </summary>
        private bool UpdateDirectory(string actionText, string oldDirectory, string newDirectory)
        {
            // Renames oldDirectory to a sibling named newDirectory. It refuses when
            // AddCatalog.CheckExistDirectory reports the name exists or when the target folder
            // already exists on disk. If oldDirectory is missing on disk, nothing is moved but
            // true is returned, so only the server record changes.
            try
            {
                if (AddCatalog.CheckExistDirectory(newDirectory, true))
                {
                    BIMHelper.ShowMessage(string.Format("已存在名为 {0} 的目录！", newDirectory));
                    return false;
                }

                // Example: oldDirectory "D:\Prj\A" with newDirectory "B" gives the target
                // "D:\Prj\B".
                string directoryName = Path.Combine(Path.GetDirectoryName(oldDirectory), newDirectory);
                if (Directory.Exists(directoryName))
                {
                    BIMHelper.ShowMessage(string.Format("已存在名为 {0} 的目录！", newDirectory));
                    return false;
                }

                if (Directory.Exists(oldDirectory))
                {
                    Directory.Move(oldDirectory, directoryName);
                }

                return true;
            }
            catch (Exception exc)
            {
                Log.Write(exc);
                BIMHelper.ShowMessage(string.Format("{0}失败！{1}", actionText, exc.Message));
                return false;
            }
        }

        /// <summary>
        /// A null node and the project root, which has no parent, never show the command.
        /// </summary>
        public override bool CheckVisible(TreeNode catalogNode)
        {
            //“项目”根不允许修改
            if (catalogNode == null || catalogNode.Parent == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The command is disabled wherever it is hidden. In the base version it is enabled only
        /// when the catalog's creator ID equals the logged-in user ID; in other versions the base
        /// class decides.
        /// </summary>
        public override bool CheckEnable(TreeNode catalogNode, ToolStripMenuItem menuitem)
        {
            if (!CheckVisible(catalogNode))
            {
                return false;
            }

            //基础版本
            if (BIMConfig.IsFenraDexBaseVersion)
            {
                BIMDesignPanel.DesignNodeTag treeNodeTag = catalogNode.Tag as BIMDesignPanel.DesignNodeTag;
                //只有该目录创建人员才可以修改

                return treeNodeTag.GetCatalogCreator() == WebService.s_UserID;
            }
            else
            {
                return base.CheckEnable(catalogNode, menuitem);
            }
        }
    }
}
