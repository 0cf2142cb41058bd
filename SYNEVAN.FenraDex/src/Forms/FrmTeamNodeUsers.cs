/*
 * Shows the members loaded for a project and task as a checklist, ticking those whose ID is in the
 * given list; GetSelectedUsers then maps each ticked position back to the table row with the same
 * index.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 从任务节点的项目组成员中选择人员
    /// </summary>
    public partial class FrmTeamNodeUsers : BaseForm
    {
        private DataTable m_Users;
        private string m_IDColumn;
        private string m_NameColumn;

        public FrmTeamNodeUsers(string projID, string taskID, List<string> selectedIDs)
        {
            InitializeComponent();
            DataSet ds = DataUtility.GetTeamNodeUsers(projID, taskID);
            // With no data the list stays empty and m_Users stays null, so GetSelectedUsers has no
            // checked indices and returns two empty lists.
            if (ds == null || ds.Tables.Count == 0)
                return;
            m_Users = ds.Tables[0];
            // Without a UserID column the first column is used; without a UserName column, column
            // 1 is used, or column 0 in a one-column table.
            m_IDColumn = m_Users.Columns.Contains("UserID") ? "UserID" : m_Users.Columns[0].ColumnName;
            m_NameColumn = m_Users.Columns.Contains("UserName") ? "UserName" : m_Users.Columns[Math.Min(1, m_Users.Columns.Count - 1)].ColumnName;
            foreach (DataRow row in m_Users.Rows)
            {
                // IDs are compared as exact strings.
                bool check = selectedIDs != null && selectedIDs.Contains(row[m_IDColumn].ToString());
                clbUsers.Items.Add(row[m_NameColumn].ToString(), check);
            }
        }

        /// <summary>
        /// 勾选人员的ID和姓名
        /// </summary>
        public void GetSelectedUsers(out List<string> userIDs, out List<string> userNames)
        {
            userIDs = new List<string>();
            userNames = new List<string>();
            foreach (int index in clbUsers.CheckedIndices)
            {
                userIDs.Add(m_Users.Rows[index][m_IDColumn].ToString());
                userNames.Add(m_Users.Rows[index][m_NameColumn].ToString());
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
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
