/*
 * Opens the team user window for the catalog tree's selected node and decides when this command's
 * menu item is shown.
 */
using System.Windows.Forms;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Commands
{
    public class SetTeamUsers : BaseCommand
    {

        public override void Run(object sender)
        {
           
            ToolStripItem btn = sender as ToolStripItem;
            // Reads the tree selection directly rather than SelectedNode and shows a message when
            // nothing is selected; the window's data is loaded before it is shown.
            TreeNode selectedNode = BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;
            if (selectedNode == null)
            {
                BIMHelper.ShowMessage("未检测到选中节点");
                return;
            }

            FrmTeamUsers f = new FrmTeamUsers(selectedNode);
            f.Text = btn.Text;
            f.LoadData();
            f.Show();
            return;
        }


        /// <summary>
        /// In the base edition the item is shown only for nodes that have a catalog data row and
        /// the 专业目录 node type; other editions use the base rule, and enabling always does.
        /// </summary>
        public override bool CheckVisible(TreeNode catalogNode)
        {
            if (BIMConfig.IsFenraDexBaseVersion)
            {
                Forms.BIMDesignPanel.DesignNodeTag dnt = catalogNode.Tag as Forms.BIMDesignPanel.DesignNodeTag;
                if (dnt.CatalogDataRow != null && dnt.GetCatalogNodeType() == "专业目录")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return base.CheckVisible(catalogNode);
            }
        }

        public override bool CheckEnable(TreeNode treeNode, ToolStripMenuItem menuitem)
        {
            return base.CheckEnable(treeNode, menuitem);
        }
    }
}
