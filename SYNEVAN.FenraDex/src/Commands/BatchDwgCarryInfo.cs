/*
 * Starts the CAD session's batch bring-up for the catalog of the selected tree node, passing the
 * node, its catalog id and the menu caption as the window title.
 */
using System.Windows.Forms;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Commands
{
    public class BatchDwgCarryInfo : BaseCommand
    {
        public override void Run(object sender)
        {
            ToolStripItem btn = sender as ToolStripItem;
            TreeNode node = BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;
            // The selected node is used without a null check, and its tag is cast directly to
            // DesignNodeTag.
            BIMDesignPanel.DesignNodeTag tag = (BIMDesignPanel.DesignNodeTag)node.Tag;
            int catalogid = tag.GetCatalogID();
            
            BIMSession session = BIMSession.Create();
            session.CatalogID = catalogid;
            session.FormTitle = btn.Text;
            session.CurrentNode = node;
            session.DoBatchBringup();
        }
    }
}
