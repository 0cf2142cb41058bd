/*
 * Command that refreshes the catalog tree by asking the design panel's single instance to reload
 * the currently selected node.
 */
using System.Windows.Forms;
using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Commands
{
    /// <summary>
    /// 刷新目录
    /// </summary>
    public class ReflashCatalog : BaseCommand
    {
        public override void Run(object sender)
        {
            BIMDesignPanel.Instance.ReflashSelectedNode();
        }
    }
}
