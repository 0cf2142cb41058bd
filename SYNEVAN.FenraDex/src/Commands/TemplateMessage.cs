/*
 * Declares a command whose Run override takes no action when invoked.
 */
using Autodesk.AutoCAD.Runtime;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Commands {
    public class TemplateMessage : BaseCommand {
        public override void Run(object sender) {
        }
    }
}
