/*
 * Loads the workflow tasks linked to the selected file for the current user under a progress
 * display, then opens a view form on the returned DataSet. It stops with a message when the load
 * fails, when the first table has no rows, or when that table lacks a FILE_STATE column.
 */
using System.Data;

namespace SYNEVAN.FenraDex.Commands
{
    /// <summary>
    /// 查看当前文件的工作流任务
    /// </summary>
    public class ViewWorkflow : BaseCommand
    {
        public override void Run(object sender)
        {
            if (true)
            {
                if (SelectedNode == null)
                {
                    SelectedNode = SYNEVAN.FenraDex.Forms.BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;
                }
                if (SelectedNode == null)
                    return;

                SYNEVAN.FenraDex.Forms.BIMDesignPanel.DesignNodeTag nodeTag = SelectedNode.Tag as SYNEVAN.FenraDex.Forms.BIMDesignPanel.DesignNodeTag;
                // Nodes without a file row are skipped silently.
                if (nodeTag.FileDataRow == null)
                    return;

                int fileID = nodeTag.GetFileID();
                string errorMessage = null;
                DataSet dataSet = null;
                using (new Progress("正在查看该图纸的工作流任务"))
                {
                    dataSet = DataUtility.GetWorkflowTaskListToView(fileID, WebService.s_UserID, ref errorMessage);
                }
                // A null DataSet signals failure, and the reason is in errorMessage.
                if (dataSet == null)
                {
                    BIMHelper.ShowMessage("查看图纸的任务工作流失败：" + errorMessage);
                    return;
                }
                else if (dataSet.Tables[0].Rows.Count == 0)
                {
                    BIMHelper.ShowMessage("该图纸没有关联的工作流任务！");
                    return;
                }
                else if (!dataSet.Tables[0].Columns.Contains("FILE_STATE"))
                {
                    // The message gives the required empty value per database type: NULL for
                    // Oracle, '' for any other type.
                    string nullString = DataService.DatabaseType == DatabaseType.Oracle ? "NULL" : "''";
                    BIMHelper.ShowMessage(string.Format("tb_0052_condition_const表缺少FILE_STATE字段，请在该表中加入FILE_STATE字段,并且所有的记录的这个字段值都为{0}！", nullString));
                    return;
                }

                // After the checks above, the form receives a DataSet whose first table has rows
                // and a FILE_STATE column.
                SYNEVAN.FenraDex.Forms.FrmViewWorkflow frm = new SYNEVAN.FenraDex.Forms.FrmViewWorkflow(dataSet);
                frm.Show();
            }
        }
    }
}
