/*
 * Lists the files under a catalog in a grid and opens a separate history window for the row the
 * user double-clicks. The constructor binds the second table of the catalog query result. When
 * that table is missing, the query's error message replaces the tip text. A double-click reads
 * ObjectId and FileRelativePath from the bound row and resolves the path against the current
 * project directory.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 目录下各文件的历史版本
    /// </summary>
    public partial class FrmHistoryVersion2 : BaseForm
    {
        private readonly string m_DataSource;

        public FrmHistoryVersion2(string dataSource, int catalogID)
        {
            InitializeComponent();
            m_DataSource = dataSource;
            string errorMessage = null;
            DataSet ds = DataUtility.GetDwgAllSubCatalogAndFile(catalogID, ref errorMessage);
            // Fewer than two tables with no error message leaves the grid empty and the tip
            // unchanged.
            if (ds != null && ds.Tables.Count > 1)
                dgvFiles.DataSource = ds.Tables[1];
            else if (!string.IsNullOrEmpty(errorMessage))
                labTip.Text = errorMessage;
        }

        private void dgvFiles_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // A row index of -1 is the column header row.
            if (e.RowIndex < 0)
                return;
            DataRowView view = dgvFiles.Rows[e.RowIndex].DataBoundItem as DataRowView;
            if (view == null)
                return;
            int fileID = Convert.ToInt32(view["ObjectId"]);
            FrmHistoryVersion frm = new FrmHistoryVersion(m_DataSource, fileID, System.IO.Path.Combine(BIMDesignPanel.Instance.ProjectDirectoryPath, view["FileRelativePath"].ToString()));
            frm.Text = System.IO.Path.GetFileName(view["FileRelativePath"].ToString());
            // Show rather than ShowDialog, so several history windows can stay open while this
            // grid remains usable.
            frm.Show();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
    }
}
