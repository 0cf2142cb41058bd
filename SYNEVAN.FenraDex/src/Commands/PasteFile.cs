/*
 * Copies the source node held in the static CopyFile.s_CopyFileNode into the catalog tree's
 * selected node through FrmCopyFiles.CopyFile.
 */
using System.Windows.Forms;
using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Commands
{
    public class PasteFile : BaseCommand
    {

        public override void Run(object sender)
        {
            // Without a stored source a message is shown and nothing is copied.
            if (CopyFile.s_CopyFileNode == null)
            {
                BIMHelper.ShowMessage("未检测到源目录对象。");
                return;
            }

            bool soft = false;
    
            ToolStripItem btn = sender as ToolStripItem;
            BIMFile bimFile = new BIMFile(btn.Text);

            TreeNode treeNode = BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;

            bool success = FrmCopyFiles.CopyFile(bimFile, CopyFile.s_CopyFileNode, treeNode, ref soft, true);
            if (success)
            {
                // Clearing the source after success means the next paste needs a new copy; after a
                // failure it stays for a retry.
                CopyFile.s_CopyFileNode = null;
                BIMHelper.ShowMessage("复制完成。");
            }
            return;
        }


    }
}
