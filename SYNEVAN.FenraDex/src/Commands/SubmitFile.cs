/*
 * Submits the drawing of a catalog node through a new BIMSession. Run resolves the node and calls
 * DoSubmitFile, which can also be called directly with show_dialog. DoSubmitFile trims the menu
 * text into a title, selects the node in its tree and stops if the local file is missing. It then
 * checks external references, fills the session and calls the session's DoSubmitFile.
 */
using System.IO;
using System.Windows.Forms;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Commands
{
    /// <summary>
    /// Cad提交图纸
    /// </summary>
    public class SubmitFile : BaseCommand
    {
        public override string ShortcutKey
        {
            get { return "Ctrl+S"; }
        }

        public override void Run(object sender)
        {
            ToolStripItem toolStripItem = sender as ToolStripItem;

            if (SelectedNode == null)
            {
                SelectedNode = BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;
            }
            DoSubmitFile(toolStripItem.Text, SelectedNode, false);
        }

        public static void DoSubmitFile(string formText, TreeNode fileNode, bool show_dialog)
        {
            if (true)
            {
                // The title is cut before "(F)" when that mark is past the start, e.g. "Submit(F)"
                // gives "Submit"; when the mark is at index 0 or absent, the text stays whole.
                int index = formText.IndexOf("(F)");
                // Makes fileNode the selected node of the tree it belongs to, so the node must
                // already be in a TreeView.
                fileNode.TreeView.SelectedNode = fileNode;
                formText = index > 0 ? formText.Substring(0, index) : formText;
                BIMDesignPanel.DesignNodeTag nodeTag = fileNode.Tag as BIMDesignPanel.DesignNodeTag;
                int fileID = nodeTag.GetFileID();
                int catalogID = nodeTag.GetCatalogID();
                string filePath = BIMDesignPanel.Instance.GetFilePath(fileNode);
                // Nothing is checked or submitted without the local file.
                if (!File.Exists(filePath))
                {
                    BIMHelper.ShowMessage("本地文件不存在！");
                    return;
                }

                //提交图纸并下发
                //在线提交时检查图框中引用的外部参照
                BIMHelper.CheckExtRefFiles2(fileID, filePath, 2, true);

                BIMSession bimSession = BIMSession.Create();
                bimSession.FileID = fileID;
                bimSession.CatalogID = catalogID;
                bimSession.FormTitle = formText;
                bimSession.CurrentNode = fileNode;
                bimSession.DoSubmitFile(show_dialog);
            }
        }
    }
}
