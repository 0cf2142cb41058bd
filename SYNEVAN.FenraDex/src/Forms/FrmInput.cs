/*
 * One-line text prompt whose labText and Input are internal, so the prompt and the entered text
 * live in those controls. OK blocks empty or whitespace-only text only when IsRequired is true.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 输入一行文字的对话框
    /// </summary>
    public partial class FrmInput : BaseForm
    {
        /// <summary>
        /// 是否必须输入
        /// </summary>
        public bool IsRequired { get; set; }

        public FrmInput()
        {
            InitializeComponent();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (IsRequired && Input.Text.Trim().Length == 0)
            {
                // The message is built from the label text: for example, the label "名称：" gives
                // "请输入名称". Both the full-width and the ASCII colon are trimmed.
                BIMHelper.ShowMessage(this, "请输入" + labText.Text.TrimEnd('：', ':'));
                Input.Focus();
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
