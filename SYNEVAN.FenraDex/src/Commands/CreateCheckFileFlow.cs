/*
 * Starts the review workflow for the current navigation node. It fetches the latest-version flow
 * settings and stops with a message when no flow is configured. Otherwise it hands the flow and
 * node settings to CreateCoopFileFlow.CreateWfInstance.
 */
using SYNEVAN.FenraDex.Forms;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Commands
{
    public class CreateCheckFileFlow : BaseCommand
    {
        /// <summary>
        /// The out parameters fill these fields on each Run, and they keep the last values between
        /// runs on the same instance.
        /// </summary>
        string datareader;
        string logintype;
        string entityname;
        string taskguid;
        string catalogmapguid;
        string userguid;
        string wfmode;
        string wfitemtitle;
        string wfitemurl;
        string wfguid;
        string nodename;
        string myflowversion;
        string myflowname;
        string myflowurl;
        string myflowguid;

        string ez_moduleid;
        string ez_formid;
        string biztype;

        public override void Run(object sender)
        {
           string errorMessage = null;

            ToolStripItem tsi = sender as ToolStripItem;

            DataUtility.GetToLastVersionSetFlow(ProjectMenu.CurrentNavGuid, -1, -1,
                        out wfmode, out wfitemurl, out datareader, out logintype, out entityname, out wfitemtitle, out wfguid, out myflowguid, out myflowname, out myflowurl,
                        out myflowversion, out taskguid, out catalogmapguid, out userguid, out nodename,
                        out ez_moduleid, out ez_formid, out biztype, ref errorMessage);

            // An empty wfguid means no review flow is set up for this node.
            if (string.IsNullOrEmpty(wfguid))
            {
                BIMHelper.ShowMessage("未配置校审流程");
                return;
            }

            // myflowguid is passed as the flow id and wfguid as the data id.
            CreateCoopFileFlow.CreateWfInstance(myflowguid, wfguid, nodename, ez_moduleid, ez_formid, biztype);
        }
    }
}
