/*
 * Shows the check records of one drawing, identified by the file ID passed to the constructor, in
 * a read-only grid.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 查看图纸的校验信息
    /// </summary>
    public partial class FrmDwgCheckList : BaseForm
    {
        private readonly int m_FileID;

        public FrmDwgCheckList(int fileID)
        {
            InitializeComponent();
            m_FileID = fileID;
        }

        /// <summary>
        /// 加载校验记录，返回记录数
        /// </summary>
        public int LoadData()
        {
            DataSet ds = DataUtility.GetDwgCheckList(m_FileID);
            // A null set, or one without tables, returns 0 and leaves the grid unbound. Otherwise
            // the count is that of the first table.
            if (ds == null || ds.Tables.Count == 0)
                return 0;
            dgvCheckList.DataSource = ds.Tables[0];
            return ds.Tables[0].Rows.Count;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
    }
}
