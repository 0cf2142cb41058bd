/*
 * Lets the user tick drawing frames of one drawing file in a grid and pick a status for each, then
 * passes the result to CadUtility.CheckAndSetPlotStatus. The UpdatePlotStatus helpers do the data
 * work: they build the status choices, fill the grid once the form is shown, toggle every tick
 * from the select-all box and collect the ticked rows. Those rows are then split into one handle
 * list to modify and one to delete.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.IO;
using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.Commands;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 修改图纸中各图框的出图状态
    /// </summary>
    public partial class FrmUpdatePlotStatus : BaseForm
    {
        private readonly TreeNode m_FileNode;
        /// <summary>
        /// Kept as a field because both the status choices built in the constructor and the grid
        /// load in OnShown work on this column.
        /// </summary>
        private readonly DataGridViewComboBoxColumn columnStatus = new DataGridViewComboBoxColumn();

        public FrmUpdatePlotStatus(TreeNode fileNode)
        {
            InitializeComponent();
            m_FileNode = fileNode;
            // DataPropertyName ties each column to a field of the bound data, in order: tick,
            // number, name, status.
            DataGridViewCheckBoxColumn columnValid = new DataGridViewCheckBoxColumn();
            columnValid.DataPropertyName = "validDraw";
            columnValid.HeaderText = "选择";
            DataGridViewTextBoxColumn columnNo = new DataGridViewTextBoxColumn();
            columnNo.DataPropertyName = "drawingNo";
            columnNo.HeaderText = "图号";
            columnNo.ReadOnly = true;
            DataGridViewTextBoxColumn columnName = new DataGridViewTextBoxColumn();
            columnName.DataPropertyName = "drawingName";
            columnName.HeaderText = "图名";
            columnName.ReadOnly = true;
            columnStatus.DataPropertyName = "drawingStatus";
            columnStatus.HeaderText = "状态";
            dgvPlotStatus.Columns.AddRange(new DataGridViewColumn[] { columnValid, columnNo, columnName, columnStatus });
            UpdatePlotStatus.CreatePlotStatusDic(columnStatus);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            UpdatePlotStatus.LoadPlotStatus(dgvPlotStatus, columnStatus, m_FileNode, true);
        }

        private void cbAll_CheckedChanged(object sender, EventArgs e)
        {
            UpdatePlotStatus.SetAllCheck(dgvPlotStatus, cbAll.Checked);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Commits a pending cell edit, such as a tick just clicked, so that GetCheckedRows
            // sees it.
            dgvPlotStatus.EndEdit();
            List<DataRow> rows = UpdatePlotStatus.GetCheckedRows(dgvPlotStatus);
            if (rows.Count == 0)
            {
                BIMHelper.ShowMessage(this, "没有选中的图框！");
                return;
            }
            // Both lists start null and GetBlockHandles fills them through ref.
            List<long> blockHandles_modify = null;
            List<long> blockHandles_delete = null;
            List<DataRow> blockRows_remove = new List<DataRow>();
            UpdatePlotStatus.GetBlockHandles(rows, ref blockHandles_modify, ref blockHandles_delete, ref blockRows_remove);
            string dwgFilePath = BIMDesignPanel.Instance.GetFilePath(m_FileNode);
            CadUtility.CheckAndSetPlotStatus(dwgFilePath, blockHandles_modify, blockHandles_delete, true);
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
