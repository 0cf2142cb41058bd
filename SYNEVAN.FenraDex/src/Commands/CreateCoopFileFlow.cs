/*
 * Starts a cooperation workflow for the current navigation node. It also holds the shared routine
 * that both this command and CreateCheckFileFlow use to launch a workflow instance. Run looks up
 * the flow settings and stops with a message when no data guid comes back. Otherwise it calls
 * CreateWfInstance, which creates a data entity, creates the instance against it and opens the new
 * work item.
 */
using System;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Commands
{
    public class CreateCoopFileFlow : BaseCommand
    { 
        string dataguid;
        string userguid;
        string wfmode;
        string wfitemtitle;
        string wfitemurl;
        string wfguid;
        string nodename;
        string myflowname;
        string myflowguid;
        string myflowtype; 
        string ez_moduleid;
        string ez_formid;
        string biztype;

        public override void Run(object sender)
        {
            ToolStripItem tsi = sender as ToolStripItem;

            // myflowtype is passed by ref, so the lookup receives its current value: null from the
            // constructor, or whatever the previous run on this instance left.
            DataUtility.GetToOrtherSetWorkFlowGuid(ProjectMenu.CurrentNavGuid, false, -1, -1,
                    out dataguid, out userguid, out wfmode, out wfitemurl, out wfguid, out wfitemtitle, out myflowguid, out myflowname, out nodename,
                    out ez_moduleid, out ez_formid, out biztype, ref myflowtype);

            if (string.IsNullOrEmpty(dataguid))
            {
                BIMHelper.ShowMessage("未配置工作流程");
                return;
            }

            // userguid is passed as the flow id and dataguid as the data id.
            CreateWfInstance(userguid, dataguid, nodename, ez_moduleid, ez_formid, biztype);
        }
        
        public static void CreateWfInstance(string flowid, string dataid, string myNodeType, string ez_moduleid, string ez_formid, string biztype)
        {
            int instanceid = -1;
            string instanceguid;
            string messsage;

            using (Progress progress = new Progress("正在发起工作流..."))
            {
                // The data entity is created first because its returned id is what the workflow
                // instance is created against.
                string entityId = BIMHelper.CreateDataEntity(dataid, null, -1, -1, myNodeType, null, ez_moduleid, ez_formid , biztype);
                bool res = FlowService.CreateWfInstance(flowid, entityId, out instanceid, out instanceguid, out messsage);

                if (res)
                {
                    FlowService.OpenWorkflowItem(instanceguid, instanceid, false, true);
                } 
                else
                {
                    // The progress object is disposed before the failure message is shown, instead
                    // of waiting for the end of the using block.
                    progress.Dispose();

                    BIMHelper.ShowMessage(messsage);
                }
            }
        }

        public CreateCoopFileFlow()
        {
            dataguid = null;
            userguid = null;
            wfmode = null;
            wfitemtitle = null;
            wfitemurl = null;
            wfguid = null;
            nodename = null;
            myflowname = null;
            myflowguid = null;
            myflowtype = null;
            ez_moduleid = null;
            ez_formid = null;
            biztype = null;
        }
    }
}
