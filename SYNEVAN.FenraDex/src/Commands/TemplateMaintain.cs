/*
 * Opens the template maintenance form modelessly, so Run returns while the form stays open.
 */
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Commands {
    public class TemplateMaintain : BaseCommand {

        public override void Run(object sender) {
            FrmTemplateMaintain frm = new FrmTemplateMaintain();
            frm.Show();
        }
    }
}
