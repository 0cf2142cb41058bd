/*
 * Opens the end-product export window for a tree node. The tree's current selection is used if no
 * node was preset in SelectedNode. The modeless form is titled with the menu item's text, and Run
 * returns as soon as it is shown.
 */
using System.Collections.Generic;
using System.Windows.Forms;


using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Commands
{
    /// <summary>
    /// 导出成品文件管理器
    /// </summary>
    public class ExportEndProduct : BaseCommand
    {
        string _ActionText = null;

        public override void Run(object sender)
        {
            ToolStripItem btn = sender as ToolStripItem;
            _ActionText = btn.Text;
            //存储待导出的文件
            List<TreeNode> exportFiles = new List<TreeNode>();

            if (SelectedNode == null)
            {
                SelectedNode = BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;
            }

            FrmExportEndProduct f = new FrmExportEndProduct(SelectedNode);
            f.Text = _ActionText;
            f.Show();
        }
    }
}
