/*
 * Asks what to do with unfinished uploads on exit and exposes the choice as a code in MsgResult.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.CADExt.Forms
{
    /// <summary>
    /// 退出时上传队列未完成的选择
    /// </summary>
    public partial class FrmQueueMsg : BaseForm
    {
        /// <summary>
        /// 0 停止上传并退出，1 上传完成后关机，2 立即退出，3 不退出
        /// </summary>
        public int MsgResult { get; private set; }

        public FrmQueueMsg()
        {
            InitializeComponent();
            // 3 is the default, so closing the window without either button reports "do not exit".
            MsgResult = 3;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // rbStop starts checked, so pressing OK without changing anything yields 0.
            MsgResult = rbStop.Checked ? 0 : rbShutdown.Checked ? 1 : rbNextLogin.Checked ? 2 : 3;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            MsgResult = 3;
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
    }
}
