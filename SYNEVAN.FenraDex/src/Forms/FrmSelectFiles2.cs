/*
 * Single-choice picker over a grid, fed either by a list of paths turned into a one-column table
 * or by the first table of a DataSet with a custom prompt. GetSelectRow returns the row behind the
 * current grid row, GetSelectFile reads its first column, and OK or a double-click on a data row
 * closes the dialog only when a row is current.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 从多个文件中选择一个
    /// </summary>
    public partial class FrmSelectFiles2 : BaseForm
    {
        public FrmSelectFiles2(List<string> files)
        {
            InitializeComponent();
            DataTable dt = new DataTable();
            dt.Columns.Add("文件", typeof(string));
            // A null list throws here, and duplicate paths become separate rows.
            foreach (string file in files)
                dt.Rows.Add(file);
            dgvFiles.DataSource = dt;
        }

        public FrmSelectFiles2(DataSet ds, string message)
        {
            InitializeComponent();
            labMessage.Text = message;
            // With no DataSet or no tables the grid stays unbound, so OK keeps reporting that
            // nothing is chosen.
            if (ds != null && ds.Tables.Count > 0)
                dgvFiles.DataSource = ds.Tables[0];
        }

        /// <summary>
        /// 选中的行
        /// </summary>
        public DataRow GetSelectRow()
        {
            if (dgvFiles.CurrentRow == null)
                return null;
            DataRowView view = dgvFiles.CurrentRow.DataBoundItem as DataRowView;
            return view == null ? null : view.Row;
        }

        /// <summary>
        /// 选中的文件（第一列）
        /// </summary>
        public string GetSelectFile()
        {
            DataRow row = GetSelectRow();
            // Column 0 is the path in the list-based form, but whatever column comes first in a
            // DataSet-based one.
            return row == null ? null : row[0].ToString();
        }

        private void dgvFiles_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // The header row reports RowIndex -1, so double-clicking a column header does not
            // confirm.
            if (e.RowIndex >= 0)
                btnOK_Click(sender, e);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (GetSelectRow() == null)
            {
                BIMHelper.ShowMessage(this, "请选择一个文件！");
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
