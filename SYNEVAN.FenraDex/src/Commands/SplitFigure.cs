/*
 * Takes the tree's current selection, resolves its local path and file ID, and opens that drawing
 * through BIMOperator; the AfterOpen handler is empty, so nothing further happens after the open.
 */
using System.Windows.Forms;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Commands
{
    /// <summary>
    /// Cad拆图框
    /// </summary>
    public class SplitFigure : BaseCommand
    {
        public override void Run(object sender)
        {
            // Reads the tree selection directly, so any SelectedNode assigned to the command is
            // not used here.
            TreeNode selectedNode = BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;
            string filePath = BIMDesignPanel.Instance.GetFilePath(selectedNode);
            BIMDesignPanel.DesignNodeTag nodeTag = selectedNode.Tag as BIMDesignPanel.DesignNodeTag;
            int fileID = nodeTag.GetFileID();

            BIMOperator cadControlHelper = new BIMOperator(fileID, filePath);

            cadControlHelper.AfterOpen += (a, b) =>
            {
            };
            cadControlHelper.Open();
        }
    }
}
