/*
 * Lets the user pick one workflow instance from the first table of the given DataSet in a
 * read-only grid. OK, or a double-click on a data row, closes with DialogResult.OK only when a
 * current row exists, and the caller then reads GetSelectedRow.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 从多个流程（实例）中选择一个
    /// </summary>
    public partial class FrmSelectWfInstance : BaseForm
    {
        public FrmSelectWfInstance(DataSet ds)
        {
            InitializeComponent();
            // A null or table-less DataSet leaves the grid empty, so GetSelectedRow returns null
            // and OK prompts instead of closing.
            if (ds != null && ds.Tables.Count > 0)
            {
                dgvInstances.DataSource = ds.Tables[0];
            }
        }

        /// <summary>
        /// 选中的流程行
        /// </summary>
        public DataRow GetSelectedRow()
        {
            if (dgvInstances.CurrentRow == null)
                return null;
            DataRowView view = dgvInstances.CurrentRow.DataBoundItem as DataRowView;
            return view == null ? null : view.Row;
        }

        private void dgvInstances_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // RowIndex is -1 for the column header, so double-clicking a header does nothing.
            if (e.RowIndex >= 0)
                btnOK_Click(sender, e);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (GetSelectedRow() == null)
            {
                BIMHelper.ShowMessage(this, "请选择一条记录！");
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
