/*
 * Opens the non-modal FrmUpdateDrawingNos window for the selected tree node. An AutoCADKit passes
 * it the menu text as the title, the node, the node's catalog ID and the current navigation GUID.
 */
using System.Windows.Forms;
using SYNEVAN.FenraDex.Forms;
using SYNEVAN.FenraDex.CADExt;

namespace SYNEVAN.FenraDex.Commands
{
    public class UpdateDrawingNo : BaseCommand
    {
        public override string GroupMenuText
        {
            get
            {
                return "图章管理(&I)";
            }

        }
        public override void Run(object sender)
        {

            // Without a selected node the command does nothing.
            if (SelectedNode2 == null)
                return;

            BIMDesignPanel.DesignNodeTag designTag = SelectedNode2.Tag as BIMDesignPanel.DesignNodeTag;

            ToolStripItem tsi = sender as ToolStripItem;

            // The kit carries all the context the form needs; Activate brings the new window to
            // the front.
            AutoCADKit kit = new AutoCADKit();
            kit.FormTitle = tsi.Text;
            kit.CurrentNode = SelectedNode2;
            kit.CatalogID = designTag.GetCatalogID();
            kit.MenuID = ProjectMenu.CurrentNavGuid;
            FrmUpdateDrawingNos f = new FrmUpdateDrawingNos(kit);
            f.Show();
            f.Activate();
        }
    }
}
