/*
 * Sends the navigation parameters currently held by ProjectMenu to the CAD window through a new
 * BIMSession, after the base Run. An empty value sends nothing, and a failure is logged and shown
 * along with the command text.
 */
using System;
using Autodesk.AutoCAD.Runtime;
using System.Web;
namespace SYNEVAN.FenraDex.Commands {
    public class SendCommand : BaseCommand {
        public override void Run(object sender) {
            base.Run(sender);
            string navParams = ProjectMenu.CurrentNavParams;
            try {
                if (!string.IsNullOrEmpty(navParams)) {

                    BIMSession bs = BIMSession.Create();
                    bs.SendCommand(navParams);
                }
            }
            catch (System.Exception ex) {
                Log.Write(ex);
                BIMHelper.ShowMessage(string.Format("向CAD窗体发送命令{0}失败：{1}", navParams, ex.Message));
            }
        }
    }
}
