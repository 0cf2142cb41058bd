/*
 * Opens the sign-file upload form modelessly; Run returns without waiting for it to close.
 */
using Autodesk.AutoCAD.Runtime;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Commands {
    public class UploadSignFile : BaseCommand {
        public override void Run(object sender) {
            FrmUploadSign frm = new FrmUploadSign();
            frm.Show();
        }
    }
}
