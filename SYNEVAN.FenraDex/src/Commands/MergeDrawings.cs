/*
 * Opens the drawing merge window for the second selected node, titled with the clicked menu item's
 * text, and returns right after Show; without that node nothing happens.
 */
using System.Windows.Forms;
using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Commands
{
    public class MergeDrawings : BaseCommand
    {

        public override void Run(object sender)
        {
            if (SelectedNode2 == null)
            {
                return;
            }

            ToolStripItem btn = sender as ToolStripItem;
            FrmMergeDrawings f = new FrmMergeDrawings(SelectedNode2);
            f.Text = btn.Text;
            f.Show();
            return;
        }
    }
}
