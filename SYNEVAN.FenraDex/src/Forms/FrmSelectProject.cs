/*
 * Lists projects from ProjectSelect.GetProjects through a DataView, so typing in the search box
 * filters rows in place, and returns the row behind the current grid row via GetSelectedProject.
 * OK and a double-click on a data row close the dialog only when a row is current.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 选择项目
    /// </summary>
    public partial class FrmSelectProject : BaseForm
    {
        private DataView m_View;

        public FrmSelectProject()
        {
            InitializeComponent();
            DataSet ds = SYNEVAN.FenraDex.Commands.ProjectSelect.GetProjects();
            // Without project data, m_View stays null and the search handler does nothing.
            if (ds != null && ds.Tables.Count > 0)
            {
                m_View = new DataView(ds.Tables[0]);
                dgvProjects.DataSource = m_View;
            }
        }

        /// <summary>
        /// 选中的项目行
        /// </summary>
        public DataRow GetSelectedProject()
        {
            if (dgvProjects.CurrentRow == null)
                return null;
            DataRowView view = dgvProjects.CurrentRow.DataBoundItem as DataRowView;
            // Returns the underlying table row, which stays correct while the view is filtered.
            return view == null ? null : view.Row;
        }

        private void txtFilter_TextChanged(object sender, EventArgs e)
        {
            if (m_View == null)
                return;
            // Doubling single quotes keeps the typed text inside the quoted LIKE literal; for
            // example O'Neil becomes 'O''Neil'.
            string text = txtFilter.Text.Trim().Replace("'", "''");
            List<string> filters = new List<string>();
            if (text.Length > 0)
            {
                foreach (DataColumn col in m_View.Table.Columns)
                {
                    // Only string columns are searched, and a match in any one keeps the row:
                    // typing ab with columns Name and Code gives [Name] LIKE '%ab%' OR [Code] LIKE
                    // '%ab%'.
                    if (col.DataType == typeof(string))
                        filters.Add(string.Format("[{0}] LIKE '%{1}%'", col.ColumnName, text));
                }
            }
            // Empty text, or a table with no string columns, joins to an empty filter, which shows
            // every row.
            m_View.RowFilter = string.Join(" OR ", filters.ToArray());
        }

        private void dgvProjects_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0)
                btnOK_Click(sender, e);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (GetSelectedProject() == null)
            {
                BIMHelper.ShowMessage(this, "请选择项目！");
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
