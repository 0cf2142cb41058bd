/*
 * Looks up the CAD version, resolves an add-in path, registry key name and menu group name for it,
 * and opens a standard-maintenance form built from those four values. A failed lookup or any
 * exception ends with a message instead of the form.
 */
using System;
using System.Windows.Forms;
using SYNEVAN.FenraDex.CAD;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Commands
{
    /// <summary>
    /// 显示CAD图标准维护
    /// </summary>
    public class CadStandardMaintain : BaseCommand
    {
        public override void Run(object sender)
        {
            if (true)
            {
                base.Run(sender);

                try
                {
                    string cadVersion = BIMHelper.GetCADVersion();
                    string addinPath;
                    string registryKeyName;
                    string menuGroupName;
                    string errorMessage = null;
                    // The lookup reports failure through its return value and errorMessage rather
                    // than by throwing, so the false branch shows that message and stops before
                    // the form is built.
                    bool result = BIMHelper.GetCadPathFromRegedit(cadVersion, out addinPath, out registryKeyName, out menuGroupName, ref errorMessage);
                    if (!result)
                    {
                        BIMHelper.ShowMessage(errorMessage);
                        return;
                    }

                    FrmStandardMaintain frm = new FrmStandardMaintain(cadVersion, addinPath, registryKeyName, menuGroupName);
                    frm.Show();
                }
                catch (Exception ex)
                {
                    // Exceptions from the lookup or from building the form are logged and also
                    // shown with their message text.
                    Log.Write(ex);
                    BIMHelper.ShowMessage("在CAD中打开图纸标准维护对话框失败：" + ex.Message);
                }
            }
        }
    }
}
