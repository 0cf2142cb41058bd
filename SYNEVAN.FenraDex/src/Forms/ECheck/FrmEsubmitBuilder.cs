/*
 * Shows a file's existing check points in a read-only grid and, when confirmed, starts a new check
 * submission through CheckService that carries those points and a remark. The constructor copies
 * the rows into a table of its own for the grid. OK sends the first-column value of each point.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms.ECheck
{
    /// <summary>
    /// 根据所选文件重新发起校审（带入原有校审点）
    /// </summary>
    public partial class FrmEsubmitBuilder : BaseForm
    {
        private readonly string m_FileName;
        private readonly int m_FileID;
        private readonly List<DataRow> m_Checks;

        /// <summary>
        /// 发起后需清理的临时文件
        /// </summary>
        public string msg_CatchErrReStr1;

        /// <summary>
        /// 校审所在的工作流任务项
        /// </summary>
        public int WorkflowItemID { get; private set; }

        public FrmEsubmitBuilder(string fileName, int fileRecordId, int fileId, int workitemId, string wfFileText, List<DataRow> checks)
        {
            InitializeComponent();
            m_FileName = fileName;
            // Filled from fileRecordId, and this is the ID that OK passes to AddECheckSubmit.
            m_FileID = fileRecordId;
            m_Checks = checks;
            WorkflowItemID = workitemId;
            labFile.Text = string.Format("文件：{0}（{1}）", fileName, wfFileText);
            if (checks.Count > 0)
            {
                // Clone copies only the schema of the first row's table, and ImportRow copies each
                // row's values into it, so the grid is bound to its own table. When checks is
                // empty the grid stays unbound.
                DataTable dt = checks[0].Table.Clone();
                foreach (DataRow row in checks)
                    dt.ImportRow(row);
                dgvChecks.DataSource = dt;
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            List<string> names = new List<string>();
            foreach (DataRow row in m_Checks)
                names.Add(row[0].ToString());
            if (!CheckService.AddECheckSubmit(m_FileName, m_FileID, 0, WorkflowItemID, null, null, txtRemark.Text.Trim(), names, true))
            {
                BIMHelper.ShowMessage(this, "发起校审失败！");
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
