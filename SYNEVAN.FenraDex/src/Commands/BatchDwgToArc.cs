/*
 * Starts batch DWG output for a tree node. It fills a new BIMSession with the node's file and
 * catalog IDs, the menu text as title and the node itself, then calls DoBatchDwgPrint_Old(true);
 * in local-disk mode the node's file is checked and downloaded first.
 */
using Newtonsoft.Json.Linq;
using System.Windows.Forms;
using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.Commands;
using SYNEVAN.FenraDex.Forms;
using DesignNodeTag = SYNEVAN.FenraDex.Forms.BIMDesignPanel.DesignNodeTag;

namespace SYNEVAN.FenraDex.Commands
{
    /// <summary>
    /// 批量生成Dwg压缩包
    /// </summary>
    public class BatchDwgToArc : BaseCommand
    {
        public override void Run(object sender)
        {
            ToolStripItem item = sender as ToolStripItem;

            // Falls back to the tree's current selection when no node was set on the command.
            if (this.SelectedNode == null)
            {
                this.SelectedNode = BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;
            }
            DesignNodeTag tag = this.SelectedNode.Tag as DesignNodeTag;
            // Null when the node has no file row; the path is used only by the local-disk download
            // below.
            string filePath = tag.FileDataRow == null ? null : BIMDesignPanel.Instance.GetFilePath(this.SelectedNode);
            formTitle = item.Text;
            this.session = BIMSession.Create();
            this.session.FileID = tag.GetFileID();
            this.session.CatalogID = tag.GetCatalogID();
            this.session.FormTitle = item.Text;
            this.session.CurrentNode = this.SelectedNode;

            if (BIMHelper.IsLocalDiskMode)
            {
                BIMOperator.CheckAndDownloadFile(filePath, tag.FileDataRow);
            }
            this.session.DoBatchDwgPrint_Old(true);
        }

        private string formTitle;
        private BIMSession session;
    }
}
