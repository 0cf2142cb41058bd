/*
 * Shows the workflow tasks in a read-only grid that has only a close button.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 查看图纸关联的工作流任务
    /// </summary>
    public partial class FrmViewWorkflow : BaseForm
    {
        public FrmViewWorkflow(DataSet dataSet)
        {
            InitializeComponent();
            // Only the first table is shown, with the grid's columns generated from it.
            dgvWorkflow.DataSource = dataSet.Tables[0];
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
    }
}
