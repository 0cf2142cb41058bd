/*
 * Dialog that shows the first table of a supplied DataSet in a grid, with OK and Cancel buttons
 * whose captions callers may replace.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 列出参照了某文件的其他文件
    /// </summary>
    public partial class FrmXRefFiles : BaseForm
    {
        public FrmXRefFiles(DataSet ds)
        {
            InitializeComponent();
            // A null DataSet or one with no tables leaves the grid unbound and empty rather than
            // throwing.
            if (ds != null && ds.Tables.Count > 0)
                dgvFiles.DataSource = ds.Tables[0];
        }

        /// <summary>
        /// 确定按钮文字
        /// </summary>
        public string OKText
        {
            get { return btnOK.Text; }
            set { btnOK.Text = value; }
        }

        /// <summary>
        /// 取消按钮文字
        /// </summary>
        public string CancelText
        {
            get { return btnCancel.Text; }
            set { btnCancel.Text = value; }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // DialogResult is set before Close so a caller of ShowDialog receives OK; Cancel
            // mirrors this below.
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
