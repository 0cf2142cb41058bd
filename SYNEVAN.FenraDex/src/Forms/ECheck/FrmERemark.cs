/*
 * Modal prompt for a free-text remark; GetRemark shows it and reports through cancel whether the
 * user confirmed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms.ECheck
{
    /// <summary>
    /// 提交校审意见时填写说明
    /// </summary>
    public partial class FrmERemark : BaseForm
    {
        public FrmERemark()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 显示对话框并返回填写的说明；取消时 cancel 为 true
        /// </summary>
        public static string GetRemark(IWin32Window owner, ref bool cancel)
        {
            using (FrmERemark frm = new FrmERemark())
            {
                // Any result other than OK counts as cancel, including closing the window.
                cancel = (owner == null ? frm.ShowDialog() : frm.ShowDialog(owner)) != DialogResult.OK;
                // The text is read before the using block disposes the form, and a confirmed
                // remark may be an empty string.
                return cancel ? null : frm.txtRemark.Text.Trim();
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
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
