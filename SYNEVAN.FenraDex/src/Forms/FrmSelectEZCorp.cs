/*
 * Shows a caller-supplied table in a read-only, single-row grid and, after OK, gives the ezcorpid
 * value of the current row through GetEZCrpID; OK will not close while no row is current.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 选择单位
    /// </summary>
    public partial class FrmSelectEZCorp : BaseForm
    {
        public FrmSelectEZCorp(DataTable corpTable)
        {
            InitializeComponent();
            dgvCorps.DataSource = corpTable;
        }

        /// <summary>
        /// 选中单位的ID
        /// </summary>
        public string GetEZCrpID()
        {
            if (dgvCorps.CurrentRow == null)
                return null;
            DataRowView view = dgvCorps.CurrentRow.DataBoundItem as DataRowView;
            // A table without an ezcorpid column throws here, and a DBNull value yields an empty
            // string rather than null.
            return view == null ? null : view.Row["ezcorpid"].ToString();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (GetEZCrpID() == null)
            {
                BIMHelper.ShowMessage(this, "请选择单位！");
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
