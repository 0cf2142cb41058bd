/*
 * Inserts a block into a drawing through an AutoCADKit session that the constructor creates once
 * and each run reuses. Run decides which drawing is used and stores its ID, catalog and path in
 * fields. It then opens the drawing with BIMOperator, whose AfterOpen callback copies those fields
 * into the session and starts the insert.
 */
using System;
using System.Windows.Forms;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Commands
{
	public class InsertBlock : BaseCommand
	{
		/// <summary>
		/// These fields carry state from Run into OnAfterOpenFile, so Run must set them before Open
		/// raises AfterOpen.
		/// </summary>
		private string m_menuText;
		private int m_fileID = -1;
		private int m_catalogID = -1;
		private string m_filePath;

		private BIMSession m_bimExt;

		public override string ShortcutKey
		{
			get
			{
				return "F4";
			}
		}

		public override string GroupMenuText
		{
			get
			{
				return "插入块(&I)";
			}
		}

		public InsertBlock()
		{
			m_bimExt = new AutoCADKit();
		}

		public override void Run(object sender)
		{
			ToolStripItem item = sender as ToolStripItem;
			m_menuText = item.Text;

			if (BIMHelper.IsCurrProjectFile)
			{
				if (SelectedNode == null)
				{
					SelectedNode = BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;
				}
				m_filePath = BIMDesignPanel.Instance.GetFilePath(SelectedNode);
				BIMDesignPanel.DesignNodeTag tag = SelectedNode.Tag as BIMDesignPanel.DesignNodeTag;
				if (tag.FileDataRow == null)
				{
					return;
				}
				m_fileID = tag.GetFileID();
				m_catalogID = tag.GetCatalogID();
			}
			else
			{
				// A drawing opened outside the catalog gets -1 for both IDs, and its path comes
				// from whatever DWG is currently active.
				m_fileID = -1; //外部打开的CAD文件，文件可能不来自图档系统
				m_catalogID = -1;
				m_filePath = m_bimExt.GetCurrentDwgPath();
				if (string.IsNullOrEmpty(m_filePath))
				{
					BIMHelper.ShowMessage("当前没有CAD文件打开。");
					return;
				}
			}

			// A new operator is created on every run, so the handler is attached exactly once per
			// open.
			BIMOperator op = new BIMOperator(m_fileID, m_filePath);
			op.AfterOpen += new EventHandler<BIMOperator.CallBackEventArgs>(OnAfterOpenFile);
			op.Open();
		}

		private void OnAfterOpenFile(object sender, BIMOperator.CallBackEventArgs e)
		{
			m_bimExt.FileID = m_fileID;
			m_bimExt.CatalogID = m_catalogID;
			m_bimExt.FormTitle = m_menuText;
			// The node given to the session is SelectedNode2, not the SelectedNode read in Run.
			m_bimExt.CurrentNode = SelectedNode2;
			m_bimExt.DoInsertBlock(m_filePath);
		}
	}
}
