/*
 * Edits one query field as a dialog: the caller sets ParamLabel, ParamName and ParamType, shows
 * the form, and after DialogResult.OK reads them back as trimmed strings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.CADExt.Forms
{
    /// <summary>
    /// 项目查询字段的编辑
    /// </summary>
    public partial class FrmProjSearchItem : BaseForm
    {
        public FrmProjSearchItem()
        {
            InitializeComponent();
            // These are fixed suggestions only; the combo uses DropDown style, so a typed value
            // outside these three is still returned by ParamType.
            cmbType.Items.AddRange(new object[] { "string", "int", "date" });
        }

        /// <summary>
        /// 显示名称
        /// </summary>
        public object ParamLabel
        {
            get { return txtLabel.Text.Trim(); }
            // Convert.ToString turns null into an empty string, so setting null clears the box.
            set { txtLabel.Text = Convert.ToString(value); }
        }

        /// <summary>
        /// 字段名称
        /// </summary>
        public object ParamName
        {
            get { return txtName.Text.Trim(); }
            set { txtName.Text = Convert.ToString(value); }
        }

        /// <summary>
        /// 字段类型
        /// </summary>
        public object ParamType
        {
            get { return cmbType.Text.Trim(); }
            set { cmbType.Text = Convert.ToString(value); }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // The check uses trimmed text, so a name of only spaces counts as empty and the form
            // stays open; the type is not checked at all.
            if (txtLabel.Text.Trim().Length == 0 || txtName.Text.Trim().Length == 0)
            {
                BIMHelper.ShowMessage(this, "请输入显示名称和字段名称！");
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
