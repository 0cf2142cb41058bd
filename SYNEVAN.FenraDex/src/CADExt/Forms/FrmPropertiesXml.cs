/*
 * Shows property rows parsed from a DataSet XML string in an editable grid. After DialogResult.OK
 * the caller reads the edited rows back as XML from GetNewProperties.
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
    /// 批量更新图纸属性前确认、修改属性值
    /// </summary>
    public partial class FrmPropertiesXml : BaseForm
    {
        private readonly DataSet m_Properties = new DataSet();

        public FrmPropertiesXml(string propertiesXml)
        {
            InitializeComponent();
            try
            {
                using (StringReader reader = new StringReader(propertiesXml))
                {
                    // A parse failure is only logged, and whatever tables were read, if any, are
                    // still used below.
                    m_Properties.ReadXml(reader);
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
            // Only the first table is shown and counted; any other tables still come back
            // unchanged in GetNewProperties.
            if (m_Properties.Tables.Count > 0)
                dgvProperties.DataSource = m_Properties.Tables[0];
        }

        /// <summary>
        /// 需要确认的属性条数
        /// </summary>
        public int GetUserCount()
        {
            return m_Properties.Tables.Count > 0 ? m_Properties.Tables[0].Rows.Count : 0;
        }

        /// <summary>
        /// 修改后的属性（DataSet XML）
        /// </summary>
        public string GetNewProperties()
        {
            return m_Properties.GetXml();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Commits a cell that is still being edited, so its value reaches the bound table
            // before the caller reads the XML.
            dgvProperties.EndEdit();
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
