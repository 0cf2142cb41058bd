/*
 * Starts a file submission for the catalog selected in the design panel tree, handing a new
 * BIMSession the node, its catalog ID and the clicked menu item's text as the form title.
 */
using System.Collections.Generic;
using System.Data;

using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Commands
{
    public class CatalogSubmit : BaseCommand
    {
        #region 重载方法
        public override void Run(object sender)
        {
            var menu = sender as System.Windows.Forms.ToolStripItem;
            var currentNode = BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;
            if (currentNode == null)
                return;
            var tag = currentNode.Tag as BIMDesignPanel.DesignNodeTag;
            int catalogID = tag.GetCatalogID();

            // Every field is set before DoSubmitFile, which takes its context from the session.
            var session = BIMSession.Create();
            session.CatalogID = catalogID;
            session.FormTitle = menu.Text;
            session.CurrentNode = currentNode;
            session.DoSubmitFile(false);
        }


        #endregion

        public void BatchSubmitFiles(List<DataRow> files)
        {

        }
    }
}
