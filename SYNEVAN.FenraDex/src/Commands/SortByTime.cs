/*
 * Sorts the children of the selected catalog node by time, flipping direction on each run. The
 * direction is kept in SortByNameOrder, the same tag field the name sort flips, so running one
 * command after the other continues from the other's last direction.
 */
using System;
using System.Windows.Forms;


using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Commands
{
    /// <summary>
    /// 按时间排序
    /// </summary>
    public class SortByTime : BaseCommand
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

                // Example: a tag left at "DESC" by a name sort turns to "ASC" here and gives the
                // sort text "time ASC".
                treeNodeTag.SortByNameOrder = treeNodeTag.SortByNameOrder == "ASC" ? "DESC" : "ASC";
                treeNodeTag.LastSortType = UserSortHelper.SortType.ByTime;
                // SortChildTreeNodes keeps folders and files apart, then orders by time in the
                // flipped direction.
                UserSortHelper.SortChildTreeNodes(catalogNode, string.Format("time {0}", treeNodeTag.SortByNameOrder), true);
            }
            catch (Exception exc)
            {
                Log.Write(exc);
                BIMHelper.ShowMessage(string.Format("{0}失败！{1}", btn.Text, exc.Message));
            }
        }
    }
}
