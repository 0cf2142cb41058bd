/*
 * Dialog for naming a file under a catalog node: the user types a base name, picks an extension
 * from a fixed list, and may pick a template of that type. The constructor loads all CAD templates
 * once into m_Templates. Selecting index 0 then fires SelectedIndexChanged, which filters the
 * templates by extension and hides the template controls when none match. OK validates the trimmed
 * name, rejects an unchanged name in rename mode, and rejects names already used among the
 * parent's child nodes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 新建/重命名文件
    /// </summary>
    public partial class FrmFile : BaseForm
    {
        /// <summary>
        /// The catalog node whose child node texts count as existing file names; when null,
        /// ExistFile reports no duplicates.
        /// </summary>
        private readonly TreeNode m_ParentNode;
        /// <summary>
        /// Stays null when the template query returns no tables, and the filtered template list is
        /// then empty.
        /// </summary>
        private DataTable m_Templates;

        /// <summary>
        /// 重命名前的文件名
        /// </summary>
        public string OldName { get; set; }

        /// <summary>
        /// 是否为重命名
        /// </summary>
        public bool Rename { get; set; }

        /// <param name="parentNode">文件所在的目录节点</param>
        public FrmFile(TreeNode parentNode)
        {
            InitializeComponent();
            m_ParentNode = parentNode;
            cmbFileType.Items.AddRange(new object[] { ".dwg", ".doc", ".docx", ".xls", ".xlsx", ".txt" });
            string message = null;
            DataSet ds = DataUtility.GetCADTemplates(ref message);
            if (ds != null && ds.Tables.Count > 0)
                m_Templates = ds.Tables[0];
            // Set only after m_Templates is loaded, because this assignment raises
            // SelectedIndexChanged, which reads m_Templates.
            cmbFileType.SelectedIndex = 0;
        }

        /// <summary>
        /// 文件扩展名（含“.”）
        /// </summary>
        public string Ext
        {
            get { return cmbFileType.Text.Trim(); }
        }

        /// <summary>
        /// 文件名（含扩展名）
        /// </summary>
        public string FileName
        {
            // For example, " plan " with ".dwg" selected gives "plan.dwg".
            get { return txtName.Text.Trim() + Ext; }
        }

        /// <summary>
        /// 目录节点下是否已有同名文件
        /// </summary>
        public static bool ExistFile(TreeNode parentNode, string fileName)
        {
            if (parentNode == null)
                return false;
            foreach (TreeNode node in parentNode.Nodes)
            {
                // The match ignores case, so "Plan.DWG" counts as a duplicate of "plan.dwg".
                if (string.Equals(node.Text, fileName, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }

        private void cmbFileType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // 只列出与文件类型相同的模板
            DataTable dt = new DataTable();
            dt.Columns.Add("GUID", typeof(string));
            dt.Columns.Add("FileName", typeof(string));
            if (m_Templates != null)
            {
                foreach (DataRow row in m_Templates.Rows)
                {
                    string name = row["FileName"].ToString();
                    // GetExtension keeps the dot, so "a.DWG" yields ".DWG", which matches ".dwg"
                    // when case is ignored.
                    if (string.Equals(System.IO.Path.GetExtension(name), Ext, StringComparison.OrdinalIgnoreCase))
                        dt.Rows.Add(row["GUID"].ToString(), name);
                }
            }
            // The DataSource is cleared first so the new DisplayMember and ValueMember are applied
            // to the fresh table and not to the previous binding.
            cmbTemplateList.DataSource = null;
            cmbTemplateList.DisplayMember = "FileName";
            cmbTemplateList.ValueMember = "GUID";
            cmbTemplateList.DataSource = dt;
            bool hasTemplate = dt.Rows.Count > 0;
            // The label, list and checkbox are hidden together when no template has the chosen
            // extension.
            labTemplate.Visible = cmbTemplateList.Visible = cbNotUseTemplate.Visible = hasTemplate;
        }

        private void cbNotUseTemplate_CheckedChanged(object sender, EventArgs e)
        {
            cmbTemplateList.Enabled = !cbNotUseTemplate.Checked;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            string name = txtName.Text.Trim();
            if (name.Length == 0)
            {
                BIMHelper.ShowMessage(this, "请输入文件名称！");
                txtName.Focus();
                return;
            }
            // A name containing any character Path.GetInvalidFileNameChars returns, such as '/' or
            // '?', is rejected.
            if (name.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0)
            {
                BIMHelper.ShowMessage(this, "文件名称不能包含特殊字符！");
                txtName.Focus();
                return;
            }
            // The whole name, extension included, is compared while ignoring case. Changing only
            // the extension counts as a change, but a change of case alone, like "Plan.dwg" to
            // "plan.dwg", is reported as unchanged.
            if (Rename && string.Equals(FileName, OldName, StringComparison.OrdinalIgnoreCase))
            {
                BIMHelper.ShowMessage(this, "文件名称没有改变！");
                return;
            }
            if (ExistFile(m_ParentNode, FileName))
            {
                BIMHelper.ShowMessage(this, string.Format("已存在文件“{0}”！", FileName));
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
