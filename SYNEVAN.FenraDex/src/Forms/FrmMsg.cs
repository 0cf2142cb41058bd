/*
 * Shows a message in a topmost window that does not block the caller. Each Show call builds a new
 * form, and its OK button closes it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 消息提示框（非模式）
    /// </summary>
    public partial class FrmMsg : BaseForm
    {
        public FrmMsg()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 显示一条消息，不阻塞调用者
        /// </summary>
        public static void Show(string message)
        {
            FrmMsg frm = new FrmMsg();
            frm.labMessage.Text = message;
            frm.TopMost = true;
            // Show, unlike ShowDialog, returns at once, so the caller carries on while the message
            // stays up.
            frm.Show();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
