/*
 * A dialog around a multiline, resizable TextArea box, which is internal so code in the same
 * assembly can set and read its text; OK and Cancel only set DialogResult and close.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 编辑多行文本
    /// </summary>
    public partial class FrmTextArea : BaseForm
    {
        public FrmTextArea()
        {
            InitializeComponent();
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
