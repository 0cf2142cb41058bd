/*
 * Opens the selected node's local folder through the system shell, creating the folder first when
 * it does not exist yet.
 */
using System.Windows.Forms;

using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Commands
{
    /// <summary>
    /// 定位图集
    /// </summary>
    public class LocationCatalog : BaseCommand
    {
        #region ICommand 成员

        public override void Run(object sender)
        {
            TreeNode node = BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;
            string directoryPath = BIMDesignPanel.Instance.GetDirectoryPath(node);
            BIMHelper.CreateDirectory(directoryPath);
            System.Diagnostics.Process.Start(directoryPath);
        }
        #endregion
    }
}
