/*
 * Closes the form whenever this click handler runs.
 */
using System;
using System.Windows.Forms;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.CADExt.Forms
{
    public partial class FrmSysConfig : BaseForm
    {
        void BtnClose_Click(object sender, EventArgs e) {
            // Close raises FormClosing, where a handler can cancel closing.
            this.Close();
        }
    }
}
