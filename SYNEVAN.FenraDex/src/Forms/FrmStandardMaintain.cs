/*
 * Hosts the standard dictionary editor in a panel under a header that shows the CAD version, menu
 * group, add-in path and registry key. The dictionary is loaded for the given CAD version in the
 * constructor, and the form offers only a Close button.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 图纸标准（数据字典）维护
    /// </summary>
    public partial class FrmStandardMaintain : BaseForm
    {
        private readonly UCStandardDic ucStandardDic = new UCStandardDic();

        public FrmStandardMaintain(string cadVersion, string addinPath, string registryKeyName, string menuGroupName)
        {
            InitializeComponent();
            labCad.Text = string.Format("CAD版本：{0}    菜单组：{1}\r\n插件路径：{2}    注册表项：{3}", cadVersion, menuGroupName, addinPath, registryKeyName);
            // Fill docking makes the editor resize with the panel, which is anchored on all four
            // sides.
            ucStandardDic.Dock = DockStyle.Fill;
            pnlDic.Controls.Add(ucStandardDic);
            ucStandardDic.LoadData(cadVersion);
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
    }
}
