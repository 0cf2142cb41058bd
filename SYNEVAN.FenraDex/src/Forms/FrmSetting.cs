/*
 * Settings dialog for an organisation identifier and the garbled-text option. The caller fills it
 * with ShowOrgids, shows it, and after OK reads ORGUID and GarbledChecked. OK will not close while
 * the trimmed identifier is empty.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 登录设置：组织标识等
    /// </summary>
    public partial class FrmSetting : BaseForm
    {
        public FrmSetting()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 列出可选的组织标识；orguids 为空时手工输入
        /// </summary>
        public void ShowOrgids(string[] orguids, bool garbledChecked)
        {
            // The combo uses the DropDown style, so with a null or empty list the user types the
            // identifier; otherwise the first entry is preselected and can still be edited.
            cmbOrguid.Items.Clear();
            if (orguids != null)
            {
                cmbOrguid.Items.AddRange(orguids);
                if (orguids.Length > 0)
                    cmbOrguid.SelectedIndex = 0;
            }
            cbGarbled.Checked = garbledChecked;
        }

        /// <summary>
        /// 选择的组织标识
        /// </summary>
        public string ORGUID
        {
            // Trimming makes whitespace-only input count as empty in the OK check.
            get { return cmbOrguid.Text.Trim(); }
        }

        /// <summary>
        /// 是否修正乱码
        /// </summary>
        public bool GarbledChecked
        {
            get { return cbGarbled.Checked; }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (ORGUID.Length == 0)
            {
                BIMHelper.ShowMessage(this, "请输入组织标识！");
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
