/*
 * Modal dialog asking for a positive length. The designer limits input to 0 through 1000000 with
 * two decimals, and AddLeng reads it back as a float after OK.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 输入图块加长的长度
    /// </summary>
    public partial class FrmAddLenBlock : BaseForm
    {
        public FrmAddLenBlock()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 加长的长度
        /// </summary>
        public float AddLeng
        {
            // The decimal-to-float cast can drop precision on large values with two decimals.
            get { return (float)numLeng.Value; }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Zero is rejected with a message, and the dialog stays open because DialogResult is
            // left unset.
            if (numLeng.Value <= 0)
            {
                BIMHelper.ShowMessage(this, "请输入大于0的长度！");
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
