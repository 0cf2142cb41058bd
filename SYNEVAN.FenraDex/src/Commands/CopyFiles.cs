/*
 * Opens a file copy for the selected tree node through a new BIMSession, titled with the clicked
 * menu item's text.
 */
using System.Windows.Forms;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Commands
{
    /// <summary>
    /// 拷贝文件
    /// </summary>
    public class CopyFiles : BaseCommand
    {
        public override void Run(object sender)
        {
            ToolStripItem menu = sender as ToolStripItem;
            var currentNode = BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;
            if (currentNode == null)
            {
                return;
            }
            BIMDesignPanel.DesignNodeTag tag = currentNode.Tag as BIMDesignPanel.DesignNodeTag;

            // Stays -1 when the selected node has no catalog row, such as a file node, so the
            // session receives -1 instead of a real catalog ID.
            int catalogid = -1;
            if (tag.CatalogDataRow != null)
            {
                catalogid = tag.GetCatalogID();
            }
            var session = BIMSession.Create();
            session.CatalogID = catalogid;
            session.FormTitle = menu.Text;
            session.CurrentNode = currentNode;
            session.DoCopyFiles();
        }
    }
}
