/*
 * Reads BaseURL from the BIM configuration and, when it is missing or empty, shows the user how to
 * add that key; when a value is present, Run shows nothing.
 */
using System.Web;
using Autodesk.AutoCAD.Runtime;
namespace SYNEVAN.FenraDex.Commands {
    public class ViewSystemMsg : BaseCommand {
        public override void Run(object sender) {
            string baseURL = BIMConfig.GetBIMValue("BaseURL");
            if (string.IsNullOrEmpty(baseURL)) {
                BIMHelper.ShowMessage(@"请在BIM.config中添加一个节点，如下
<add key=""BaseURL"" value=""http://portal.example/04Kind/system/msg/business/ProjMsgBus.aspx"" />");
            }
        }
    }
}
