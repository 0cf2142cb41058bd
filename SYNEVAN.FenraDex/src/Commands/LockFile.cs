/*
 * Locks a catalog drawing for editing and makes sure the local copy is current. LockCadFile can
 * also be called with getLastestOnly to refresh the file without locking it. It checks the lock
 * owner, then compares local and server versions and downloads when needed. It locks the database
 * row and keeps a ".abk" copy of the server version next to the file. DownloadFileFromServer
 * either restores the file from that copy or calls DownloadServerFile. Both lead to
 * DownloadFileFromServerFinish, which marks the node or reports that it is current. The finally
 * block always refreshes the node's icon.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Commands
{
	public class LockFile : BaseCommand
	{
		public override void Run(object sender)
		{
			ToolStripItem item = sender as ToolStripItem;
			try
			{
				if (SelectedNode == null)
				{
					SelectedNode = BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;
				}
				if (SelectedNode == null) return;

				var result = BIMHelper.ShowQuestion(string.Format("您确定要锁定[{0}]同时下载到本地编辑吗？", SelectedNode.Text));
				if (result == DialogResult.Yes)
				{
					BIMFile bimFile = new BIMFile(item.Text);
					// Called with showMsgBox true, so errors are shown and a failed lock is
					// undone.
					LockCadFile(bimFile, SelectedNode, false, true);
				}
			}
			catch (Exception ex)
			{
				Log.Write(ex);
				BIMHelper.ShowMessage(string.Format("发生错误，原因为：{0}", ex.Message));
			}
		}

		/// <summary>
		/// 锁定文件
		/// </summary>
		/// <param name="bimFile"></param>
		/// <param name="node"></param>
		/// <param name="getLastestOnly">只更新不锁定</param>
		/// <param name="showMsgBox"></param>
		/// <returns></returns>
		internal bool LockCadFile(BIMFile bimFile, TreeNode node, bool getLastestOnly, bool showMsgBox)
		{
			string remark = null;
			BIMDesignPanel.DesignNodeTag tag = node.Tag as BIMDesignPanel.DesignNodeTag;
			try
			{
				//共享盘模式不用下载文件
				if (BIMHelper.IsShareDiskMode2)
				{
					//共享模式，直接锁定数据库行
					DataUtility.UpdateToLock(tag.FileDataRow);
					// In share-disk mode no version check or download happens; only the row is
					// locked.
					return true;
				}

				int fileID = tag.GetFileID();
				string userID = WebService.s_UserID;
				string filePath = BIMDesignPanel.Instance.GetDirectoryPath(node);
				// The .abk file sits beside the drawing. For example, "x.dwg" gives "x.dwg.abk",
				// which holds the last server copy.
				string abkFile = filePath + ".abk";
				bool isWorkAreaFile = BIMDesignPanel.Instance.IsWorkAreaFile(filePath);

				// 非只获取最新时，才需要判断文件是否被别人锁定了
				if (!getLastestOnly)
				{
					string lockUserID;
					bool isLock = DataUtility.CheckIsFileLockedByCurrentUser(fileID, node, out lockUserID, ref remark);
					// If the current user already holds the lock, nothing is downloaded and the
					// local file is left untouched.
					if (isLock)
						return true;
					else if (!string.IsNullOrEmpty(lockUserID) && lockUserID != userID)
					{
						if (showMsgBox) BIMHelper.ShowMessage(remark);
						return true;
					}
				}

				//判断本地是否有文件
				var versionNoInDB = 0;
				bool isLatestVersion = false;
				if (File.Exists(filePath))
				{
					//不存在直接上传
					if (fileID < 0 || tag.IsEmptyCatalogRow)
					{
						bimFile.UploadDwgFile(filePath, ref fileID, ref remark);
						isLatestVersion = true;
						versionNoInDB = 0;
					}
					else
					{
						//存在判断本地版本
						isLatestVersion = BIMHelper.CheckIsLatestVersion(fileID, filePath, ref versionNoInDB, false);
					}
				}
				else
				{
					//获得当前版本
					versionNoInDB = DataUtility.GetLatestVersionNo(fileID, false);
					// A missing local file is downloaded before the row is locked. A failed
					// download unlocks the row again inside DownloadServerFile, and the lock stops here.
					DownloadFileFromServer(fileID, versionNoInDB, node, filePath, abkFile, false, getLastestOnly, showMsgBox, ref remark);
					// The file counts as latest only if the download actually produced it.
					isLatestVersion = File.Exists(filePath);
					if (!isLatestVersion)
						return false;
				}

				//只获取最新，不锁定
				if (!getLastestOnly)
				{
					DataUtility.UpdateToLock(tag.FileDataRow);
				}

				//工作区文件
				if (isWorkAreaFile)
				{
					if (isLatestVersion)
					{
						FileService.CopyToAbk(filePath, abkFile);
						DownloadFileFromServerFinish(node, getLastestOnly, showMsgBox);
					}
					else
					{
						int latestVersionNO = -1;
						// The existing .ABK copy is checked against the server version. If it is
						// current, the Yes path below restores from it instead of downloading.
						bool checkTempABK = BIMHelper.CheckIsLatestVersion(fileID, filePath + ".ABK", ref latestVersionNO, false);
						string msg = checkTempABK ? @"工作区文件[{0}]已锁定，本地备份是最新版本，是否更新？" : @"工作区文件[{0}]已锁定，但不是最新版本，是否更新到最新版？";
						// Without a message box, the update is always applied.
						var result = !showMsgBox ? DialogResult.Yes : BIMHelper.ShowQuestion(string.Format(msg, node.Text));
						if (result == DialogResult.Yes)
						{
							FileService.BackupFile(filePath);
							DownloadFileFromServer(fileID, versionNoInDB, node, filePath, abkFile, checkTempABK, getLastestOnly, showMsgBox, ref remark);
						}
						else
						{
							showMsgBox = false; // 不替换，abk下载不替换，abk下载失败不提示 -- 极小概率情形，不易发生，忽略
							// On No, checkTempABK is true, so it returns early if the .abk is
							// current; otherwise it calls the server with mode 0 and skips the
							// .abk copy.
							DownloadServerFile(fileID, versionNoInDB, node, filePath, abkFile, true, getLastestOnly, showMsgBox, ref remark);
						}
					}
				}
				else
				{
					if (!isLatestVersion)
					{
						DownloadFileFromServer(fileID, versionNoInDB, node, filePath, abkFile, false, getLastestOnly, showMsgBox, ref remark);
					}

				}

				return true;
			}
			catch (Exception ex)
			{
				Log.Write(ex);

				remark = ex.Message;
				//The process cannot access the file because it is being used by another process
				//The process cannot access the file ... because it is being used by another process
				if (ex is IOException)
				{
					// Both the one-line and the wrapped form of the sharing-violation text map to
					// the same message.
					if (remark.Contains("is being used by another process")
						|| remark.Contains("being used by another process"))
					{
						remark = "此文件已打开，不能执行此操作。";
					}
				}

				// The row is unlocked here only when showMsgBox is true; a silent failure leaves
				// the lock state as it was.
				if (showMsgBox)
				{
					//锁定失败时解锁库
					if (!getLastestOnly)
						DataUtility.UpdateToUnlock(tag.FileDataRow);

					if (getLastestOnly)
					{
						BIMHelper.ShowMessage(string.Format(@"自动获取[{0}]版本时，{1}", node.Text, remark));
					}
					else
					{
						BIMHelper.ShowMessage(string.Format(@"无法获取文件，原因：{0}", remark));
					}
				}

				return false;
			}
			finally
			{
				//更换图标
				BIMDesignPanel.Instance.ReflashFileNode(node);
			}
		}


		private static void DownloadFileFromServer(int fileID, int versionNoInDB, TreeNode node, string filePath, string abkFile, bool isLocalFile, bool getLastestOnly, bool showMsgBox, ref string remark)
		{
			// isLocalFile means the .abk backup is already current, so it is copied over the
			// drawing and no server call is made.
			if (isLocalFile)
			{
				FileService.CopyFile(abkFile, filePath, true);
				FileService.ShowFile(filePath);

				DownloadFileFromServerFinish(node, getLastestOnly, showMsgBox);
			}
			else
			{ 
				DownloadServerFile(fileID, versionNoInDB, node, filePath, abkFile, false, getLastestOnly, showMsgBox, ref remark);
			}
		}

		private static void DownloadServerFile(int fileID, int versionNoInDB,  TreeNode node, string filePath, string abkFile,
			bool checkTempABK, bool getLastestOnly, bool showMsgBox, ref string remark)
		{
			//检查是否需要下载
			if (checkTempABK)
			{
				// This overload of CheckIsLatestVersion takes no version output; a current .abk
				// ends the method as a success.
				if (BIMHelper.CheckIsLatestVersion(fileID, abkFile, false))
				{
					DownloadFileFromServerFinish(node, getLastestOnly, showMsgBox);

					return;
				}
			}

			bool success = false;
			var tag = node.Tag as BIMDesignPanel.DesignNodeTag;
			System.Data.DataRow scrDataRow = tag.FileDataRow;
			string msg = checkTempABK ? "正在查找最新图纸{0}" : "正在从服务器下载{0}"; //先进进度窗体再进行操作
			msg = string.Format(msg, Path.GetFileName(filePath));
			// The local version number is recorded only for files under the project's
			// PrjNameDirectory.
			bool isLocalDirectory = filePath.StartsWith(BIMDesignPanel.Instance.PrjNameDirectory, StringComparison.OrdinalIgnoreCase);
			BIMFile descFile = new BIMFile(@"下载");
			using (Progress p = new Progress(descFile.DownloadStep, msg, false))
			{
				// The mode argument is 0 when checking against the .abk and 2 for a plain
				// download.
				success = descFile.DownloadCADProjectFile(p, fileID, versionNoInDB, filePath, checkTempABK ? 0 : 2, ref remark);
			}
			if (success)
			{
				if (isLocalDirectory)
				{
					//更新最新设置
					BIMHelper.SetFileLocalVersion(fileID, versionNoInDB);//图纸下载的时候设置最新版本号
				}
				//保存为服务器上的abk文件
				if (!checkTempABK && File.Exists(filePath))
				{
					FileService.CopyToAbk(filePath, abkFile);
				}

				DownloadFileFromServerFinish(node, getLastestOnly, showMsgBox);
			}
			else
			{
				//解锁库
				if (!getLastestOnly)
				{
					DataUtility.UpdateToUnlock(scrDataRow);
				}
				//提示信息
				if (showMsgBox)
				{
					BIMHelper.ShowMessage(string.Format(@"无法获取文件[{0}]，原因为{1}。", node.Text, remark));
				}
			}
		}


		private static void DownloadFileFromServerFinish(TreeNode node, bool getLastestOnly, bool showMsgBox)
		{
			// In refresh-only mode the node keeps its icon; in lock mode it is given the "lock"
			// state image.
			if (getLastestOnly)
			{
				if (showMsgBox)
				{
					BIMHelper.ShowMessage(string.Format(@"[{0}]已是最新版本！", node.Text));
				}
			}
			else
			{
				node.StateImageKey = "lock";
			}
		}
	}
}
