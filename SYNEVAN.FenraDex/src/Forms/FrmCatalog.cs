/*
 * Collects a catalog name and shows the current user as read-only owner. On OK it only validates
 * the name and returns OK; the caller reads txtName and txtOwner, whose Tag holds the user id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 新建/修改目录
    /// </summary>
    public partial class FrmCatalog : BaseForm
    {
        public FrmCatalog() : this(false)
        {
        }

        /// <param name="hideOwner">只输入名称，不显示负责人</param>
        public FrmCatalog(bool hideOwner)
        {
            InitializeComponent();
            txtOwner.Text = WebService.s_UserName;
            txtOwner.Tag = WebService.s_UserID;
            // Hiding the owner fields keeps their text and Tag filled.
            labOwner.Visible = txtOwner.Visible = !hideOwner;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            string name = txtName.Text.Trim();
            if (name.Length == 0)
            {
                BIMHelper.ShowMessage(this, "请输入目录名称！");
                txtName.Focus();
                return;
            }
            // Any character invalid in a file name is rejected, e.g. "A:B" fails here.
            if (name.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0)
            {
                BIMHelper.ShowMessage(this, "目录名称不能包含特殊字符！");
                txtName.Focus();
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
