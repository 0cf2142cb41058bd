/*
 * Shows the page at the given address and asks the user to confirm the upgrade; the buttons only
 * set DialogResult and close.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 升级确认：显示本次更新的说明页
    /// </summary>
    public partial class FrmUpgradeData : BaseForm
    {
        public FrmUpgradeData(string url)
        {
            InitializeComponent();
            // Set before Navigate so that script errors on the page show no error dialogs.
            browser.ScriptErrorsSuppressed = true;
            browser.Navigate(url);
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
