/*
 * Opens the plot file download window for the second selected node with all file types, titled
 * with the clicked menu item's text; without that node nothing happens.
 */
using System.Windows.Forms;
using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Commands
{
    public class DownloadPlotFiles : BaseCommand
    {

        public override void Run(object sender)
        {
            if (SelectedNode2 == null)
            {
                return;
            }

            ToolStripItem btn = sender as ToolStripItem;
            FrmDownloadPlotFiles f = new FrmDownloadPlotFiles(SelectedNode2, FrmDownloadPlotFiles.DownloadFileType.All);
            f.Text = btn.Text;
            f.Show();
            return;
        }
    }
}
