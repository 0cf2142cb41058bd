/*
 * Replaces a locked catalog drawing with an external DWG of the same name, and can then upload it.
 * The replacement requires that the drawing is not open in CAD and that the current user holds its
 * lock. The user must confirm, and the chosen file must be a different path with the same file
 * name. It must also pass AddExternalFile.CheckImportFile. Only after all of these checks is the
 * old file backed up, overwritten, logged, and optionally uploaded.
 */
using System;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Commands
{
	public class ImportFile : BaseCommand
	{
		public override void Run(object sender)
		{
			ToolStripItem item = sender as ToolStripItem;
			if (SelectedNode == null)
			{
				SelectedNode = BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;
			}
			string filePath = BIMDesignPanel.Instance.GetFilePath(SelectedNode);
			bool isOpenInCadApp = BIMHelper.IsOpenInCadApp(filePath);
			if (isOpenInCadApp)
			{
				BIMHelper.ShowMessage(string.Format("{0}已打开，不能执行此操作", SelectedNode.Text));
				return;
			}
			BIMDesignPanel.DesignNodeTag tag = SelectedNode.Tag as BIMDesignPanel.DesignNodeTag;
			int fileID = tag.GetFileID();
			string lockUserID;
			string message = null;
			// isLock is true only when the current user holds the lock; otherwise message explains
			// why, and the import stops.
			bool isLock = DataUtility.CheckIsFileLockedByCurrentUser( fileID, SelectedNode, out lockUserID, ref message);
			if (!isLock)
			{
				BIMHelper.ShowMessage(message + " 不能导入图纸");
				return;
			}

			DialogResult result = BIMHelper.ShowQuestion(string.Format("您确定要用外部文件覆盖[{0}]吗？（强烈建议备份原图纸!）", SelectedNode.Text));
			if (result != DialogResult.Yes) return;

			//改成可手动选择文件
			string settingKey = "CoffImportFilePath";
			// The dialog opens in the folder of the last successful import, when that folder still
			// exists.
			string lastPath = BIMSetting.GetSetting(settingKey);
			using (OpenFileDialog openFileDlg = new OpenFileDialog())
			{
				openFileDlg.Title = item.Text;
				openFileDlg.FileName = SelectedNode.Text;
				openFileDlg.Filter = "图形文件(*.dwg)|*.dwg";
				if (!string.IsNullOrEmpty(lastPath) && Directory.Exists(lastPath))
				{
					openFileDlg.InitialDirectory = lastPath;
				}

				if (openFileDlg.ShowDialog() == DialogResult.OK)
				{
					string extFilePath = openFileDlg.FileName;
					string extFileName = Path.GetFileName(extFilePath);
					//源文件不能和目标文件相同
					if (extFilePath.Equals(filePath, StringComparison.OrdinalIgnoreCase))
					{
						BIMHelper.ShowMessage("不能选择当前文件。");
						return;
					}
					//文件名必须相同
					if (!extFileName.Equals(Path.GetFileName(filePath), StringComparison.OrdinalIgnoreCase))
					{
						BIMHelper.ShowMessage("文件名必须相同。");
						return;
					}
					//本地文件已存在，提示用户
					if(File.Exists(filePath))
					{
						var resultReplaceFile = BIMHelper.ShowQuestion("当前文件[" + extFileName + "]已存在，是否用外部文件替换？");
						// Only an explicit No cancels; any other answer goes ahead with the
						// replacement.
						if (resultReplaceFile == DialogResult.No)
						{
							return;
						}
					}

					bool success = AddExternalFile.CheckImportFile("导入", extFilePath);
					if (!success) return;

					BIMFile bimFile = new BIMFile(item.Text);
					//记住上次从哪里打开文件
					BIMSetting.SetSetting(settingKey, Path.GetDirectoryName(extFilePath));

					// The backup is taken before the copy overwrites the project file, so the
					// previous content stays recoverable.
					FileService.BackupFile(filePath);
					FileService.CopyFile(openFileDlg.FileName, filePath, true);
					DataUtility.AddCadLog("导入图纸", fileID.ToString(), ref message);

					result = BIMHelper.ShowQuestion(string.Format("文件[{0}]替换成功，是否需要上传到服务器？", SelectedNode.Text));
					if (result == DialogResult.Yes)
					{
						bimFile.UploadDwgFile(SelectedNode, ref message);
					}
				}
			}
		}
	}
}
