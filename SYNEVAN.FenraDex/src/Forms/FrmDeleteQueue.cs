/*
 * Shows queued rows as a checked list with every item ticked at first. On OK it deletes the ticked
 * rows from their DataTable, commits the change and saves the queue through
 * FrmUploadQueue.SaveFileSet.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 从上传队列中清除图纸
    /// </summary>
    public partial class FrmDeleteQueue : BaseForm
    {
        private DataRow[] m_Rows;

        public FrmDeleteQueue()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 列出队列中的图纸
        /// </summary>
        public void LoadData(DataRow[] rows)
        {
            m_Rows = rows;
            clbFiles.Items.Clear();
            foreach (DataRow row in rows)
            {
                // Items are added in row order, so list index i always refers to m_Rows[i], and
                // btnOK_Click relies on this.
                clbFiles.Items.Add(row["filepath"].ToString(), true);
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Returning here also keeps m_Rows[0] from being read when the list is empty.
            if (clbFiles.CheckedIndices.Count == 0)
            {
                BIMHelper.ShowMessage(this, "请勾选要清除的图纸！");
                return;
            }
            DataTable table = m_Rows[0].Table;
            foreach (int index in clbFiles.CheckedIndices)
            {
                m_Rows[index].Delete();
            }
            table.AcceptChanges();
            FrmUploadQueue.SaveFileSet();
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
