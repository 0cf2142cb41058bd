/*
 * Opens a non-modal attribute window for the selected catalog node's drawing record.
 */
using System.Windows.Forms;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Commands
{
	public class FileAttribute : BaseCommand
	{
		public override string GroupMenuText
		{
			get
			{
				return "查看图纸属性(&A)";
			}
		}

		public override void Run(object sender)
		{
			ToolStripItem item = sender as ToolStripItem;
			if (SelectedNode == null)
			{
				SelectedNode = BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;
			}
			if (SelectedNode == null) return;
			BIMDesignPanel.DesignNodeTag tag = SelectedNode.Tag as BIMDesignPanel.DesignNodeTag;
			// Nodes without a file data row (for example folders) open nothing.
			if (tag.FileDataRow == null) return;

			int fileID = tag.GetFileID(); ;

			FrmFileAttribute frm = new FrmFileAttribute(fileID,SelectedNode);
			frm.ShowInTaskbar = true;
			frm.Show();
		}
	}
}
