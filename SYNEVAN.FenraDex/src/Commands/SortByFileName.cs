/*
 * Sorts the children of the selected catalog node by name, switching between ascending and
 * descending on each run. The direction is kept in the node tag's SortByNameOrder and the sort
 * kind in LastSortType before UserSortHelper reorders the children.
 */
using System;
using System.Windows.Forms;


using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Commands
{
    /// <summary>
    /// 按文件名排序
    /// </summary>
    public class SortByFileName : BaseCommand
    {
        public override void Run(object sender)
        {
            ToolStripItem btn = sender as ToolStripItem;
            try
            {
                TreeNode catalogNode = BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;
                if (catalogNode == null)
                    return;

                BIMDesignPanel.DesignNodeTag treeNodeTag = catalogNode.Tag as BIMDesignPanel.DesignNodeTag;
                if (treeNodeTag == null)
                    return;

                // "ASC" becomes "DESC" and any other value becomes "ASC". Example: a tag holding
                // "ASC" yields the sort text "nodeName DESC".
                treeNodeTag.SortByNameOrder = treeNodeTag.SortByNameOrder == "ASC" ? "DESC" : "ASC";
                treeNodeTag.LastSortType = UserSortHelper.SortType.ByFileName;
                // SortChildTreeNodes keeps folders and files apart; only the name order flips.
                UserSortHelper.SortChildTreeNodes(catalogNode, string.Format("nodeName {0}", treeNodeTag.SortByNameOrder), true);
            }
            catch (Exception exc)
            {
                Log.Write(exc);
                BIMHelper.ShowMessage(string.Format("{0}失败！{1}", btn.Text, exc.Message));
            }
        }
    }
}
