/*
 * Inserts the selected catalog drawing as an external reference into the drawing that BIMOperator
 * opens. Run captures the path, IDs and node in fields. The AfterOpen callback then builds a fresh
 * BIMSession from those fields and performs the insert.
 */
using System;
using System.Windows.Forms;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Commands
{
	public class InsertExternalRef : BaseCommand
	{
		private string m_menuText;
		private int m_fileID = -1;
		private int m_catalogID = -1;
		private string m_filePath;
		private TreeNode m_selNode;

		public override string ShortcutKey
		{
			get
			{
				return "F10";
			}
		}

		public override string GroupMenuText
		{
			get
			{
				return "插入外部参照(&R)";
			}
		}

		public override void Run(object sender)
		{
			if (SelectedNode == null)
			{
				// SelectedNode2 is the fallback source; with neither set, nothing happens.
				SelectedNode = SelectedNode2;
			}
			if (SelectedNode == null)
			{
				return;
			}
			m_filePath = BIMDesignPanel.Instance.GetFilePath(SelectedNode);
			ToolStripItem item = sender as ToolStripItem;
			m_menuText = item.Text;
			// The node is copied into a field because the callback runs after Open and must not
			// depend on SelectedNode later.
			m_selNode = SelectedNode;
			//获得父目录ID
			BIMDesignPanel.DesignNodeTag tag = SelectedNode.Tag as BIMDesignPanel.DesignNodeTag;
			m_fileID = tag.GetFileID();
			m_catalogID = tag.GetCatalogID();

			BIMOperator op = new BIMOperator(m_fileID, m_filePath);
			op.AfterOpen += new EventHandler<BIMOperator.CallBackEventArgs>(OnAfterOpenFile);
			op.Open();
		}

		private void OnAfterOpenFile(object sender, BIMOperator.CallBackEventArgs e)
		{
			BIMSession s = BIMSession.Create();
			s.FileID = m_fileID;
			s.CatalogID = m_catalogID;
			s.FormTitle = m_menuText;
			s.CurrentNode = m_selNode;
			//首先判断当前是什么类型的CAD的程序，目前外部参照区分不开AutoCAD和浩辰的CAD，故这个做临时限制
			bool autocadOrZRCad = GetType() == typeof(InsertXRef);
			s.DoInsertExternalRef(m_filePath, autocadOrZRCad);
		}

	}
}
