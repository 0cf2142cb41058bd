/*
 * Opens the catalog attribute form, modelessly, for the selected tree node's catalog. It returns
 * silently when nothing is selected or the node has no catalog row.
 */
using System.Windows.Forms;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Commands
{
    public class CatalogAttribute : BaseCommand
    {

        public override void Run(object sender)
        {
            ToolStripItem btn = sender as ToolStripItem;
            TreeNode node = BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;
            if (node == null) return;
            BIMDesignPanel.DesignNodeTag tag = (BIMDesignPanel.DesignNodeTag)node.Tag;
            if (tag.CatalogDataRow == null) return;
            int catalogid = tag.GetCatalogID();
            Forms.FrmCatalogAttribute frm = new Forms.FrmCatalogAttribute(catalogid, node);
            frm.Text = btn.Text;
            frm.Show();
        }

    }
}
