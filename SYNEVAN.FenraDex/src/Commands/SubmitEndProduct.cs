/*
 * Submits final deliverables for a catalog tree node. The node is resolved from the command or the
 * tree's selection, base-version projects are checked for submitting users, and file ID, catalog
 * ID, menu text and node go to a new session whose DoSubmitEndProduct does the work.
 */
using System.Windows.Forms;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Commands
{
    /// <summary>
    /// Cad提交最终成果文件
    /// </summary>
    public class SubmitEndProduct : BaseCommand
    {
        public override void Run(object sender)
        {
            if (true)
            {
                ToolStripItem toolStripItem = sender as ToolStripItem;

                // Falls back to the tree's current selection when no node was supplied; a null
                // node, or a Tag that is not a DesignNodeTag, fails further down.
                if (SelectedNode == null)
                {
                    SelectedNode = BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;
                }
                BIMDesignPanel.DesignNodeTag nodeTag = SelectedNode.Tag as BIMDesignPanel.DesignNodeTag;

                //当将项目设为交付版本之后，成果文件才能提交
                if (BIMConfig.IsFenraDexBaseVersion)
                {
                    // In base-version mode submission stops with a message unless users in the
                    // check role exist for this node's task.
                    int taskID = BIMHelper.GetTaskId(SelectedNode);
                    bool existsCheckRoleUser = BaseVersionUtility.ExistsCheckRoleUsers(WebService.s_Proj_id, taskID);
                    if (!existsCheckRoleUser)
                    {
                        BIMHelper.ShowMessage("未设置参与提交成果的人员！");
                        return;
                    }
                }
                // A node without a file row (such as a catalog node) submits with no path and file
                // ID -1; both branches give the same catalog ID.
                string filePath = nodeTag.FileDataRow == null ? null : BIMDesignPanel.Instance.GetFilePath(SelectedNode);
                int fileID = nodeTag.FileDataRow == null ? -1 : nodeTag.GetFileID();
                int catalogID = nodeTag.FileDataRow == null ? nodeTag.GetCatalogID() : nodeTag.GetCatalogID();

                // Every session property is set first, since DoSubmitEndProduct takes no arguments
                // and works from them.
                BIMSession bimSession = BIMSession.Create();
                bimSession.FileID = fileID;
                bimSession.CatalogID = catalogID;
                bimSession.FormTitle = toolStripItem.Text;
                bimSession.CurrentNode = SelectedNode;
                bimSession.DoSubmitEndProduct();
            }
        }
    }
}
