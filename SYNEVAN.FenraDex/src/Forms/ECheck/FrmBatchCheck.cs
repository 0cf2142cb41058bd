/*
 * A dialog that applies one pass or fail verdict, an opinion and an optional screenshot to a batch
 * of check points. After it closes with DialogResult.OK, the caller reads the verdict through
 * GetPassCheck or GetUnPassCheck, the trimmed text through GetOpinion and the attachment through
 * ScreenAffixID.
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
    /// 批量填写校审点的检查意见
    /// </summary>
    public partial class FrmBatchCheck : BaseForm
    {
        private readonly bool m_IsInFlow;

        /// <summary>
        /// 截图的附件ID
        /// </summary>
        public string ScreenAffixID { get; private set; }

        /// <param name="owner">校审窗口</param>
        /// <param name="isInFlow">校审点在流程中（不通过时须填写意见）</param>
        public FrmBatchCheck(Form owner, bool isInFlow)
        {
            InitializeComponent();
            this.Owner = owner;
            m_IsInFlow = isInFlow;
            btnScreenshot.Visible = ECheckPoint.UseScreenshot;
        }

        public string GetOpinion() { return txtOpinion.Text.Trim(); }
        public bool GetPassCheck() { return rdoPass.Checked; }
        public bool GetUnPassCheck() { return rdoUnPass.Checked; }

        private void btnScreenshot_Click(object sender, EventArgs e)
        {
            ScreenAffixID = ECheckPoint.GetScreenshotAffixID("批量检查");
            // Each click replaces the earlier ID; an empty result puts back the caption 截图, so the
            // button shows that no screenshot is held.
            btnScreenshot.Text = string.IsNullOrEmpty(ScreenAffixID) ? "截图" : "已截图";
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Whitespace-only text counts as empty because GetOpinion trims it; a pass verdict, or
            // any verdict outside a flow, needs no opinion.
            if (m_IsInFlow && rdoUnPass.Checked && GetOpinion().Length == 0)
            {
                BIMHelper.ShowMessage(this, "请填写检查意见！");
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
