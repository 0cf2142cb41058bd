/*
 * Lists the missing font files a drawing uses and, on OK, has the stored BIMOperator open the
 * drawing with its CheckTextStyle flag cleared.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 打开图纸前提示缺少的字体文件
    /// </summary>
    public partial class FrmTextStyleMsg : BaseForm
    {
        private readonly BIMOperator m_Operator;

        public FrmTextStyleMsg(BIMOperator op, List<string> resFiles)
        {
            InitializeComponent();
            m_Operator = op;
            foreach (string file in resFiles)
                lstFiles.Items.Add(file);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // The dialog result is set and Close is called before the flag is cleared and Open
            // runs, so the drawing opens while this form is closing.
            this.DialogResult = DialogResult.OK;
            this.Close();
            // 不再检查字体，打开图纸
            m_Operator.CheckTextStyle = false;
            m_Operator.Open();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
    }
}
