/*
 * Hides this catalog-add command on a null node and anywhere inside a "专业" catalog subtree;
 * everywhere else it stays visible.
 */
using SYNEVAN.FenraDex.Forms;
using DesignNodeTag = SYNEVAN.FenraDex.Forms.BIMDesignPanel.DesignNodeTag;

namespace SYNEVAN.FenraDex.Commands
{
    public class AddSpec : AddCatalog
    {
        public override bool CheckVisible(System.Windows.Forms.TreeNode catalogNode)
        {
            if (catalogNode == null)
            {
                return false;
            }

            // Walks from the node itself up through each parent. Tags without a catalog row are
            // passed over, so only real catalog nodes can hide the command.
            while (catalogNode != null)
            {
                DesignNodeTag tag = catalogNode.Tag as DesignNodeTag;

                if (tag.CatalogDataRow != null && tag.GetCatalogNodeType() == "专业")
                {
                    return false;
                }

                catalogNode = catalogNode.Parent;
            }

            return true;
        }
    }
}
