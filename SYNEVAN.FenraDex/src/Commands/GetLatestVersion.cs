/*
 * Brings the local copy of a catalog drawing up to the server's latest version. A drawing open in
 * CAD is refused. For catalog type 2 with an existing local file, the versions are compared. If
 * the local file is already the latest, only its xrefs are checked and downloaded. Otherwise,
 * after the user confirms, the old file is backed up and the newer version is downloaded. In every
 * other case the file is downloaded directly.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Commands
{
	public class GetLatestVersion : BaseCommand
	{
		public override void Run(object sender)
		{
			ToolStripItem item = sender as ToolStripItem;
			if (SelectedNode == null)
			{
				SelectedNode = BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;
			}
			if (SelectedNode == null) return;
			string filePath = BIMDesignPanel.Instance.GetFilePath(SelectedNode);

			//验证是否已打开文件
			//防止由于文件没保存，导致版本已经更新，文件在CAD打开，采集Xref的时候会卡死
			bool isOpen = CADExt.CadUtility.IsDocumentOpen(filePath);
			if (isOpen)
			{
				BIMHelper.ShowMessage("CAD文件已被打开，无法更新");
				return;
			}

			bool isSuccess = false;
			BIMFile bimFile = new BIMFile(item.Text);
			BIMDesignPanel.DesignNodeTag tag = SelectedNode.Tag as BIMDesignPanel.DesignNodeTag;
			int fileID = tag.GetFileID();

			if (tag.GetCatalogType() == 2)
			{
				if (File.Exists(filePath))
				{
					int versionNoInDB = -1;
					// versionNoInDB receives the server version number, and the overwrite download
					// below uses it.
					bool isLatestVersion = BIMHelper.CheckIsLatestVersion(fileID, filePath,  ref versionNoInDB, false);
					if (isLatestVersion)
					{
						List<string> xrefFiles = new List<string>();
						// An up-to-date drawing still has its xref files fetched, and isSuccess
						// stays false, so only the "already latest" message is shown.
						bimFile.CheckAndDownloadXrefFiles(fileID, filePath, true, xrefFiles);
						BIMHelper.ShowMessage("您的本地图纸已经是最新版本!");
					}
					else
					{
						var dr = BIMHelper.ShowQuestion(string.Format("[{0}]需要更新版本，您确定要覆盖本地图纸"
							+ "吗？（本地文件将被覆盖！）", SelectedNode.Text));
						if (dr == DialogResult.Yes)
						{
							FileService.BackupFile(filePath);
							isSuccess = bimFile.DownloadDwgFile(filePath, fileID, versionNoInDB);
						}
					}
				}
				else
				{					
					// With no local file, the download uses the file ID by ref, so the call can
					// change it.
					isSuccess = bimFile.DownloadDwgFile(filePath, ref fileID);
				}
			}
			else
			{
				isSuccess = bimFile.DownloadDwgFile(filePath, ref fileID);
			}
			if (isSuccess)
			{
				BIMHelper.ShowMessage("更新图纸成功!");
			}
		}
	}
}
