/*
 * Shows a web page for the selected file's task in a browser window. The query string is built
 * from the task ID returned by BIMHelper.GetTaskId and from the session values held in WebService.
 * Any exception is logged and shown as a message.
 */
using System;
using System.Windows.Forms;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using SYNEVAN.FenraDex.Forms;
using SYNEVAN.FenraDex.CADExt;


namespace SYNEVAN.FenraDex.Commands
{
    /// <summary>
    /// 批后管理
    /// </summary>
    public class ViewPlanning : BaseCommand
    {
        public override void Run(object sender)
        {
            ToolStripItem tsi = sender as ToolStripItem;

            TreeNode selectedFile = SelectedNode2;
            if (selectedFile == null)
                return;
            BIMDesignPanel.DesignNodeTag designTag = selectedFile.Tag as BIMDesignPanel.DesignNodeTag;

            try
            {
                string proj_id = WebService.s_Proj_id;

                //获取设计文件的TaskId
                int taskId = BIMHelper.GetTaskId(selectedFile);

                // A task ID of zero or less opens nothing and shows no message.
                if (taskId > 0)
                {
                    // The query string has four parameters after the page path; for a task ID of
                    // 42, task_id=42 appears between the project ID and the session values.
                    string surl = string.Format("{0}/htmv1/Checks/apb.aspx?proj_id={1}&task_id={2}&guid={3}&oguid={4}", WebService.Url, proj_id, taskId, WebService.s_Token, WebService.s_Orguid);

                    BIMHelper.ShowWebBrowser(tsi.Text, surl);
                }
            }
            catch (System.Exception exp)
            {
                Log.Write(exp);
                BIMHelper.ShowMessage(exp.Message);
            }
        }
    }
}
