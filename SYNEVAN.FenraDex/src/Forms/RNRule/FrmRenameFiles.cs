/*
 * Import dialog that lists source files and lets the user choose a rename rule, whose results fill
 * the editable RenameTo column. Callers construct the form, call LoadData before showing it, and
 * read GetFiles after OK. m_Files is shared by the grid, the rule handler and the caller. m_Rules
 * holds the rules fetched with type 0, which are passed to RenameHelper for each file name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Forms.RNRule
{
    /// <summary>
    /// 导入文件前按规则重命名
    /// </summary>
    public partial class FrmRenameFiles : BaseForm
    {
        private DataTable m_Files;
        private DataSet m_Rules;

        public FrmRenameFiles()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 列出要导入的文件
        /// </summary>
        /// <param name="files">源文件</param>
        /// <param name="copySetTextStyle">复制时设置图纸类别</param>
        /// <param name="setTextStyle">设置图纸类别</param>
        public void LoadData(string[] files, bool copySetTextStyle, bool setTextStyle)
        {
            // A new table is built on every call, so earlier edits are discarded.
            m_Files = new DataTable();
            m_Files.Columns.Add("SourceFile", typeof(string));
            m_Files.Columns.Add("RenameTo", typeof(string));
            m_Files.Columns.Add("drawType", typeof(int));
            m_Files.Columns.Add("drawRemark", typeof(string));
            foreach (string file in files)
                m_Files.Rows.Add(file, System.IO.Path.GetFileName(file), 0, "");
            dgvFiles.DataSource = m_Files;
            dgvFiles.Columns["SourceFile"].HeaderText = "源文件";
            dgvFiles.Columns["SourceFile"].ReadOnly = true;
            dgvFiles.Columns["RenameTo"].HeaderText = "导入后名称";
            dgvFiles.Columns["drawType"].HeaderText = "图纸类别";
            dgvFiles.Columns["drawRemark"].HeaderText = "说明";
            // Both category columns exist in every case; they are visible only when either flag is
            // true.
            dgvFiles.Columns["drawType"].Visible = dgvFiles.Columns["drawRemark"].Visible = copySetTextStyle || setTextStyle;

            m_Rules = DataUtility.GetFileRenameRules(0);
            // The placeholder at index 0 is a plain string, so the handler maps it to rule id -1.
            cmbRules.Items.Add("（不重命名）");
            if (m_Rules != null && m_Rules.Tables.Count > 0)
            {
                foreach (DataRow row in m_Rules.Tables[0].Rows)
                    cmbRules.Items.Add(new KeyValuePair<int, string>(Convert.ToInt32(row["规则编号"]), row["规则名称"].ToString()));
            }
            cmbRules.DisplayMember = "Value";
            // Setting the index raises SelectedIndexChanged, and the handler walks m_Files, so the
            // table must already exist at this point.
            cmbRules.SelectedIndex = 0;
        }

        /// <summary>
        /// 文件表：SourceFile, RenameTo, drawType, drawRemark
        /// </summary>
        public DataTable GetFiles()
        {
            // Returns the same table the grid edits, including the user's changes; it is null
            // before LoadData runs.
            return m_Files;
        }

        private void cmbRules_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Any item that is not a rule pair, such as the placeholder, gives -1.
            int ruleid = cmbRules.SelectedItem is KeyValuePair<int, string> ? ((KeyValuePair<int, string>)cmbRules.SelectedItem).Key : -1;
            foreach (DataRow row in m_Files.Rows)
            {
                string fileName = System.IO.Path.GetFileName(row["SourceFile"].ToString());
                // Choosing a rule recomputes every row, overwriting any names the user typed by
                // hand.
                row["RenameTo"] = RenameHelper.CreateNewName(m_Rules, ruleid, fileName);
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Commits a pending cell edit so the typed name is checked.
            dgvFiles.EndEdit();
            foreach (DataRow row in m_Files.Rows)
            {
                string name = row["RenameTo"].ToString().Trim();
                // The first name that is blank after trimming or that contains a character invalid
                // in file names stops the loop; the message names its source file and the dialog
                // stays open.
                if (name.Length == 0 || name.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0)
                {
                    BIMHelper.ShowMessage(this, "文件名称无效：" + row["SourceFile"]);
                    return;
                }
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
