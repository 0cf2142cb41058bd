/*
 * Starts sheet signing through AutoCADKit for SelectedNode, passing its catalog id, the node and
 * the clicked item's text as the window title; with no node it returns.
 */
using System.Windows.Forms;
using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Commands
{
    public class SignSheetFile : BaseCommand
    {

        public override void Run(object sender)
        {
            ToolStripItem btn = sender as ToolStripItem;
            if (SelectedNode == null)
            {
                return;
            }

            SYNEVAN.FenraDex.Forms.BIMDesignPanel.DesignNodeTag dnt = SelectedNode.Tag as SYNEVAN.FenraDex.Forms.BIMDesignPanel.DesignNodeTag;

            AutoCADKit ck = new AutoCADKit();

            ck.CatalogID = dnt.GetCatalogID();
            ck.CurrentNode = SelectedNode;
            ck.FormTitle = btn.Text;
            ck.DoSignSheetFile();

            return;
        }
    }
}
