/*
 * Lets the user pick a .dwg or .dwt file and register it as a CAD template for the current
 * project. The browse button only fills the path box. The OK handler checks the path and rejects a
 * name already in TemplateList. It then uploads the file and records the template with the
 * returned attachment id, spec, remark, project and user. Only when both steps succeed does it
 * raise AfterAdd and close with OK.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.IO;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 上传CAD模板
    /// </summary>
    public partial class FrmAddTemplate : BaseForm
    {
        /// <summary>
        /// 已有模板列表（用于检查重名）
        /// </summary>
        public ListView TemplateList { get; set; }

        /// <summary>
        /// 模板上传完成
        /// </summary>
        public event EventHandler AfterAdd;

        public FrmAddTemplate()
        {
            InitializeComponent();
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Filter = "CAD模板(*.dwg;*.dwt)|*.dwg;*.dwt|所有文件|*.*";
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    txtFile.Text = dlg.FileName;
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            string file = txtFile.Text;
            // An empty path, or one no longer on disk, stops here before any upload.
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
            {
                BIMHelper.ShowMessage(this, "请选择模板文件！");
                return;
            }
            // The name keeps its extension, e.g. C:\cad\A3.dwt gives A3.dwt, and that full name is
            // compared case-insensitively with each list item's text.
            string templateName = Path.GetFileName(file);
            // With no TemplateList assigned the duplicate-name check is skipped.
            if (TemplateList != null)
            {
                foreach (ListViewItem item in TemplateList.Items)
                {
                    if (string.Equals(item.Text, templateName, StringComparison.OrdinalIgnoreCase))
                    {
                        BIMHelper.ShowMessage(this, "已存在同名模板：" + templateName);
                        return;
                    }
                }
            }
            string affixid = null;
            string message = null;
            BIMFile bimFile = new BIMFile(this.Text);
            using (new Progress("正在上传模板..."))
            {
                // Because of the short-circuit ||, the template record is added only after the
                // upload succeeded and set affixid; if the upload fails, message is still null and
                // the prefix shows alone.
                if (!bimFile.Upload3(file, "CADTemplate", ref affixid) ||
                    !DataUtility.AddCADTemplate(templateName, affixid, txtSpec.Text.Trim(), WebService.s_Proj_id, txtRemark.Text.Trim(), WebService.s_UserName, ref message))
                {
                    BIMHelper.ShowMessage(this, "上传模板失败！" + message);
                    return;
                }
            }
            if (AfterAdd != null)
                AfterAdd(this, EventArgs.Empty);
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
