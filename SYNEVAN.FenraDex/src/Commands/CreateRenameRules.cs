/*
 * Opens the rename-rule list dialog modally, titled with the text of the menu item that ran the
 * command, and disposes it when it closes.
 */
using System.Windows.Forms;
using SYNEVAN.FenraDex.Forms.RNRule;

namespace SYNEVAN.FenraDex.Commands
{
    public class CreateRenameRules : BaseCommand
    {
        public override void Run (object sender)
        {
            ToolStripItem toolStrip = sender as ToolStripItem;
            using (FrmRNRuleList frm_rnList = new FrmRNRuleList())
            {
                frm_rnList.Text = toolStrip.Text;
                frm_rnList.ShowDialog();
            }
        }
    }
}
