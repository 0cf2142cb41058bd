/*
 * Collects one opinion, a resolution choice and an optional screenshot to apply to several check
 * points at once. After the dialog returns OK, the caller reads the result through the getters and
 * ScreenAffixID. When the points are in a workflow, OK is refused until an opinion is entered.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.IO;
using SYNEVAN.FenraDex.CADExt;

namespace SYNEVAN.FenraDex.Forms.ECheck
{
    /// <summary>
    /// 批量填写校审点的修改意见
    /// </summary>
    public partial class FrmBatchUpdate : BaseForm
    {
        /// <summary>
        /// 截图的附件ID
        /// </summary>
        public string ScreenAffixID { get; private set; }

        /// <param name="owner">校审窗口</param>
        /// <param name="isInFlow">校审点在流程中（须填写意见）</param>
        public FrmBatchUpdate(Form owner, bool isInFlow)
        {
            InitializeComponent();
            this.Owner = owner;
            m_IsInFlow = isInFlow;
            btnScreenshot.Visible = ECheckPoint.UseScreenshot;
        }

        /// <summary>
        /// When true, OK is blocked while the trimmed opinion is empty.
        /// </summary>
        private readonly bool m_IsInFlow;

        /// <summary>
        /// Trimmed, so text made only of spaces or line breaks counts as empty.
        /// </summary>
        public string GetOpinion() { return txtOpinion.Text.Trim(); }
        public bool GetResolveCheck() { return rdoResolve.Checked; }
        public bool GetUnResolveCheck() { return rdoUnResolve.Checked; }
        public bool GetNotModifyCheck() { return rdoNotModify.Checked; }

        private void btnScreenshot_Click(object sender, EventArgs e)
        {
            // Each click replaces any earlier attachment ID, and a null or empty ID shows the
            // button as not yet captured.
            ScreenAffixID = ECheckPoint.GetScreenshotAffixID("批量修改");
            btnScreenshot.Text = string.IsNullOrEmpty(ScreenAffixID) ? "截图" : "已截图";
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // An opinion is only required in the workflow case; otherwise an empty opinion is
            // accepted.
            if (m_IsInFlow && GetOpinion().Length == 0)
            {
                BIMHelper.ShowMessage(this, "请填写修改意见！");
                return;
            }
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
    }
}
