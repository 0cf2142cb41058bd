/*
 * Opens the user workspace page in the embedded browser, titled with the clicked menu item's text,
 * and passes the session token and s_Orguid in the query string.
 */
using Autodesk.AutoCAD.DatabaseServices;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Commands
{
    //工作看板 
    public class ShowWorkboard : BaseCommand
    {
        public override void Run(object sender)
        {
            ToolStripItem tsi = sender as ToolStripItem;
            string title = tsi.Text;

            string url = string.Format("{0}/UIFrame/Workspace/UserIndex.aspx?token={1}&groupguid={2}", WebService.Url, WebService.s_Token, WebService.s_Orguid);
            BIMHelper.ShowWebBrowser(title, url);
        }
    }
}
