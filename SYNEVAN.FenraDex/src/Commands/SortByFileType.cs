/*
 * Sorts the children of the selected catalog node by file type, flipping SortByTypeOrder on each
 * run and recording the sort kind in LastSortType. The secondary time key reads SortByNameOrder,
 * the field the name and time sorts flip, without changing it.
 */
using System;
using System.Windows.Forms;


using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Commands
{
    /// <summary>
    /// 按文件类型排序
    /// </summary>
    public class SortByFileType : BaseCommand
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

                // Example: SortByTypeOrder "ASC" and SortByNameOrder "DESC" give the sort text
                // "fileExt DESC,time DESC".
                treeNodeTag.SortByTypeOrder = treeNodeTag.SortByTypeOrder == "ASC" ? "DESC" : "ASC";
                treeNodeTag.LastSortType = UserSortHelper.SortType.ByFileType;
                // The type key is the extension, e.g. ".dwg"; time breaks ties.
                UserSortHelper.SortChildTreeNodes(catalogNode, string.Format("fileExt {0},time {1}", treeNodeTag.SortByTypeOrder, treeNodeTag.SortByNameOrder), true);
            }
            catch (Exception exc)
            {
                Log.Write(exc);
                BIMHelper.ShowMessage(string.Format("{0}失败！{1}", btn.Text, exc.Message));
            }
        }
    }
}
