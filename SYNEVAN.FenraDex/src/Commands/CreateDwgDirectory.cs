/*
 * Starts directory creation for the selected catalog or file node through a new BIMSession,
 * resolving a catalog ID from whichever data row the node's tag holds.
 */
using System.Windows.Forms;

using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Commands
{
   public class CreateDwgDirectory : BaseCommand
    {
        #region BaseCommand Members
        /// <summary>
        /// Menu group text reported to the base command.
        /// </summary>
        public override string GroupMenuText
        {
            get { return "添加图集nn"; }
        }
        #endregion
        #region Overrides of BaseCommand

        public override void Run(object sender)
        {
            ToolStripItem menu = sender as ToolStripItem;
             System.Windows.Forms.TreeNode currentNode = BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;
              BIMDesignPanel.DesignNodeTag tag = currentNode.Tag as BIMDesignPanel.DesignNodeTag;

            // Both IDs start at -1 and keep that value when the tag has neither a catalog row nor
            // a file row; a file node still yields the catalog ID it belongs to.
            int catalogid = -1;
            int fileid = -1;
            if (tag.CatalogDataRow != null)
            {
                fileid = -1;
                catalogid = tag.GetCatalogID();
            }
            else if (tag.FileDataRow != null)
            {
                fileid = tag.GetFileID();
                catalogid = tag.GetCatalogID();
            }

            BIMSession session = BIMSession.Create();
            session.CatalogID = catalogid;
            session.FormTitle = menu.Text;
            session.CurrentNode = currentNode;
            session.DoCreateDwgDirectory();

          
        }
        #endregion
    }
}
