/*
 * Opens the main-drawing creation form for the selected catalog node: an AutoCADKit carries the
 * node's catalog ID, the node and the menu text as title into FrmCreateMainDrawing.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using System.Windows.Forms;
using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.Forms;
using DesignNodeTag = SYNEVAN.FenraDex.Forms.BIMDesignPanel.DesignNodeTag;

namespace SYNEVAN.FenraDex.Commands
{
    /// <summary>
    /// 创建主图
    /// </summary>
    public class CreateMainDrawing : BaseCommand
    {
        public override void Run(object sender)
        {
            ToolStripItem item = sender as ToolStripItem;

            // Does nothing when no node was set on the command; there is no fallback to the tree
            // selection.
            if (this.SelectedNode == null) return;

            DesignNodeTag tag = this.SelectedNode.Tag as DesignNodeTag;
            AutoCADKit autocad = new AutoCADKit();
            autocad.CatalogID = tag.GetCatalogID();
            autocad.CurrentNode = this.SelectedNode;
            autocad.FormTitle = item.Text;
            FrmCreateMainDrawing frm = new FrmCreateMainDrawing(autocad);
            frm.Text = item.Text;

            // The form is shown, modeless, only when LoadTemplates returns true.
            if (frm.LoadTemplates())
            {
                frm.Show();
            }
        }
    }
}
