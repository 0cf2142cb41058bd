/*
 * Starts block creation in the CAD session, titling its form with the clicked item's text; sender
 * must be a ToolStripItem, or reading Text throws.
 */
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Commands
{
    public class CreateBlock : BaseCommand
    {
        public override void Run(object sender)
        {
            ToolStripItem item = sender as ToolStripItem;
            BIMSession session = BIMSession.Create();
            session.FormTitle = item.Text;
            session.DoCreateBlock();
        }
    }
}
