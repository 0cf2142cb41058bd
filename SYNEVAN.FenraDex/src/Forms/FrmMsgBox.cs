/*
 * Yes/no prompt that takes its title and message from the caller. The yes button reads 提交 plus the
 * item text and widens to fit that text. Yes closes the form with OK and no closes it with Cancel.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 带标题的是/否询问框
    /// </summary>
    public partial class FrmMsgBox : BaseForm
    {
        /// <param name="message">询问内容</param>
        /// <param name="title">窗口标题</param>
        /// <param name="itemText">所问的对象（显示在“是”按钮上）</param>
        public FrmMsgBox(string message, string title, string itemText)
        {
            InitializeComponent();
            this.Text = title;
            labMessage.Text = message;
            btnOK.Text = "提交" + itemText;
            // Keeps the designer width of 80 unless the text needs more, e.g. text measuring 100
            // gives 100 + 16 = 116.
            btnOK.Width = Math.Max(btnOK.Width, TextRenderer.MeasureText(btnOK.Text, btnOK.Font).Width + 16);
            // Moves the widened button left so it stays 6 px from Cancel, e.g. Cancel at 328 and
            // width 116 put it at 206.
            btnOK.Left = btnCancel.Left - btnOK.Width - 6;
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
