/*
 * Gathers the selected catalog node's local file path, file ID and catalog ID, copies them and the
 * menu item's text into a new BIMSession, and passes the path to that session's one-key routine.
 */
using System.Windows.Forms;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Commands
{
    /// <summary>
    /// Cad一键绘图请图纸文字
    /// </summary>
    public class OneKeyBringup : BaseCommand
    {
        /// <summary>
        /// These fields hold the values of the latest Run, are overwritten on each call and are
        /// read only inside Run.
        /// </summary>
        private string filePath;
        private string formTitle;
        private int fileID;
        private int catalogID;
        public override void Run(object sender)
        {
            ToolStripItem toolStripItem = sender as ToolStripItem;
            formTitle = toolStripItem.Text;
            // Falls back to the tree's current selection when the command has no node assigned.
            if (SelectedNode == null)
            {
                SelectedNode = BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;
            }
            filePath = BIMDesignPanel.Instance.GetFilePath(SelectedNode);
            BIMDesignPanel.DesignNodeTag nodeTag = SelectedNode.Tag as BIMDesignPanel.DesignNodeTag;
            fileID = nodeTag.GetFileID();
            catalogID = nodeTag.GetCatalogID();

            // A new session is created on each run, and all four properties are set before
            // DoOneKeyBringup receives the path.
            BIMSession bimSession = BIMSession.Create();
            bimSession.FileID = fileID;
            bimSession.CatalogID = catalogID;
            bimSession.CurrentNode = SelectedNode;
            bimSession.FormTitle = formTitle;
            bimSession.DoOneKeyBringup(filePath);
        }
    }
}
