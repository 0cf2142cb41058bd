/*
 * A modal dialog for entering a remark: the caller may preset the text through Remark, then after
 * OK read Remark back, trimmed of surrounding whitespace.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 填写备注
    /// </summary>
    public partial class FrmRemark : BaseForm
    {
        public FrmRemark()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 输入的备注
        /// </summary>
        public string Remark
        {
            // Only reads are trimmed; the setter stores the text as given, so a preset value with
            // padding reads back shorter.
            get { return txtRemark.Text.Trim(); }
            set { txtRemark.Text = value; }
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
