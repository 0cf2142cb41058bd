/*
 * Passes the work-item id and view-only flag straight to FlowService.OpenWorkflowItem, with null
 * as its first argument.
 */
using System;

namespace SYNEVAN.FenraDex.Forms.ECheck
{
    /// <summary>
    /// 工作流显示：打开指定的工作流任务项
    /// </summary>
    public class FrmWfDisplay : BaseForm
    {
        /// <summary>
        /// 打开工作流任务项
        /// </summary>
        public void JumpToWorkflowItem(int workitemId, bool viewOnly)
        {
            FlowService.OpenWorkflowItem(null, workitemId, viewOnly);
        }
    }
}
