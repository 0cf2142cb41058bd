/*
 * Shows one catalog's attributes, fetched from DataUtility by catalog id, in a read-only grid.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 查看目录属性
    /// </summary>
    public partial class FrmCatalogAttribute : BaseForm
    {
        private readonly TreeNode m_Node;

        public FrmCatalogAttribute(int catalogID, TreeNode node)
        {
            InitializeComponent();
            m_Node = node;
            string errorMessage = null;
            DataSet ds = DataUtility.GetCatalogIDAttributes(catalogID, ref errorMessage);
            // The first returned table is bound; with no table, an error is shown only when text
            // came back, otherwise the grid stays empty.
            if (ds != null && ds.Tables.Count > 0)
                dgvAttributes.DataSource = ds.Tables[0];
            else if (!string.IsNullOrEmpty(errorMessage))
                BIMHelper.ShowMessage(errorMessage);
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
    }
}
