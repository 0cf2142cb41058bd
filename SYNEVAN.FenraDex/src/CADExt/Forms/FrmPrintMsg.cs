/*
 * Asks whether drawing frames are printed one at a time or consecutive frames merged. OK stores
 * the choice in PrintFlag and in static CadUtility fields; Cancel changes neither.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.CADExt.Forms
{
    /// <summary>
    /// 打印方式提示
    /// </summary>
    public partial class FrmPrintMsg : BaseForm
    {
        /// <summary>
        /// 打印方式
        /// </summary>
        public enum PrintMsgType
        {
            Continuity = 1,
            Single = 2
        }

        /// <summary>
        /// 选择的打印方式（PrintMsgType）
        /// </summary>
        public int PrintFlag { get; private set; }

        public FrmPrintMsg()
        {
            InitializeComponent();
            // Matches the Single button the designer checks by default, so PrintFlag reads 2 even
            // after Cancel.
            PrintFlag = (int)PrintMsgType.Single;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            PrintFlag = (int)(rbContinuity.Checked ? PrintMsgType.Continuity : PrintMsgType.Single);
            CadUtility.s_PrintMsg_Flag = PrintFlag;
            // Stored whether ticked or not, so an unticked box replaces an earlier true.
            CadUtility.s_PrintMsg_Ignore = cbRemember.Checked;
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
