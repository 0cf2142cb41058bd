/*
 * Shows the rows of a caller-supplied DataView in a grid with an extra checkbox column, preset to
 * ticked, so the user can untick entries. The caller calls LoadData before showing the form, then
 * after OK reads GetUnCheckedRows for the unticked DataRows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.IO;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.CADExt.Forms
{
    /// <summary>
    /// 勾选要导入的图元（校审点）
    /// </summary>
    public partial class FrmImpEntities : BaseForm
    {
        private readonly DataGridViewCheckBoxColumn colCheck = new DataGridViewCheckBoxColumn();

        public FrmImpEntities()
        {
            InitializeComponent();
            colCheck.HeaderText = "导入";
            colCheck.Width = 50;
            dgvEntities.Columns.Add(colCheck);
            // Runs after each data binding and sets only cells that are still null to true, so new
            // rows start ticked and existing values are left alone.
            dgvEntities.DataBindingComplete += delegate(object sender, DataGridViewBindingCompleteEventArgs e)
            {
                foreach (DataGridViewRow row in dgvEntities.Rows)
                {
                    if (row.Cells[colCheck.Index].Value == null)
                        row.Cells[colCheck.Index].Value = true;
                }
            };
        }

        public void LoadData(DataView dv)
        {
            dgvEntities.DataSource = dv;
            // Every bound column becomes read-only except the checkbox column, so only the tick
            // can be edited.
            foreach (DataGridViewColumn col in dgvEntities.Columns)
                col.ReadOnly = col != colCheck;
        }

        /// <summary>
        /// 没有勾选的行
        /// </summary>
        public IEnumerable<DataRow> GetUnCheckedRows()
        {
            List<DataRow> rows = new List<DataRow>();
            foreach (DataGridViewRow row in dgvEntities.Rows)
            {
                // Convert.ToBoolean(null) returns false, so a cell that was never set counts as
                // unchecked.
                if (!Convert.ToBoolean(row.Cells[colCheck.Index].Value))
                    rows.Add(((DataRowView)row.DataBoundItem).Row);
            }
            return rows;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Commits a checkbox edit still in progress so that GetUnCheckedRows sees the last
            // click.
            dgvEntities.EndEdit();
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
