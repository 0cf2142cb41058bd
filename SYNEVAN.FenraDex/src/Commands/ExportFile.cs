/*
 * Exports a catalog drawing and its external references into a chosen folder. Run first strips
 * check layers from the source DWG, saving it when RemoveECheckLayers returns false. It then asks
 * the user for a target folder and name, and exports through DoExportFile. If the user asked for
 * it, it binds the xrefs into the exported copy, then writes a log entry. DoExportFile looks up
 * the file's xref rows through a BIMSession and hands them to ExportDwgFileWithXrefReferences,
 * which copies the main file and each reference. For zip packaging, DoExportFile also writes two
 * index files that describe what was copied.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Interop.Common;
using ICSharpCode.SharpZipLib.Core;
using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Commands
{
	public class ExportFile : BaseCommand
	{
		public override string GroupMenuText
		{
			get
			{
				return "文件导出(&E)";
			}
		}

		public override void Run(object sender)
		{
			try
			{
				ToolStripItem item = sender as ToolStripItem;
				// When the command is launched without a preset node, the tree's current selection
				// is used.
				if (SelectedNode == null)
				{
					SelectedNode = BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;
				}
				string filePath = BIMDesignPanel.Instance.GetFilePath(SelectedNode);
				// Nothing is exported, and no dialog opens, when the local copy of the drawing is
				// missing.
				if (!File.Exists(filePath))
				{
					BIMHelper.ShowMessage(string.Format("{0}文件不存在", SelectedNode.Text));
					return;
				}

				var noECheckLayers = false;
				try
				{
					// A failure here ends the command before any export dialog appears, so the
					// export never runs on a drawing that could not be processed.
					noECheckLayers = ECheckPoint.RemoveECheckLayers(filePath, true);
					if (noECheckLayers == false)
					{
						CadUtility.Save(filePath);
					}
				}
				catch(Exception ex)
				{
					BIMHelper.ShowMessage("打开CAD文件获取数据出错=" + ex.Message);
					return;
				}

				//导出记录
				string logID = null;

				// The menu item's text becomes the caption that BIMFile is created with.
				BIMFile bimFile = new BIMFile(item.Text);
				BIMDesignPanel.DesignNodeTag tag = SelectedNode.Tag as BIMDesignPanel.DesignNodeTag;
				// The file ID is read before the dialog opens and is only used for the export log
				// entry.
				int fileID = tag.GetFileID();

				Form mainForm = BIMDesignPanel.Instance.FindForm();
				if (mainForm != null)
				{
					mainForm.Activate();
				}
				using (FrmExportFile frm = new FrmExportFile())
				{
					var tempMsg = "导出成功";
					frm.FileName = SelectedNode.Text;
					if (frm.ShowDialog() == DialogResult.OK)
					{
						// A "bind" folder beside the export, when there is one, is deleted
						// only when binding succeeds, so on failure the files stay for a manual
						// bind.
						string bindDir = Path.Combine(frm.SelectedPath, "bind");
						string dwgFilePath = Path.Combine(frm.SelectedPath, frm.FileName);
						// A menu export passes the user's chosen name, so the copy can be renamed,
						// and it always shows a progress window when there are references.
						DoExportFile(bimFile, filePath, frm.SelectedPath, false, frm.FileName, showProcessing: true);
						// 绑定
						if (frm.BindXrefs)
						{
							// Binding works on the exported copy at SelectedPath plus FileName,
							// never on the project file.
							bool bindOK = CadUtility.BindXrefReferences(dwgFilePath, frm.InsertBind, true);
							if (bindOK)
							{
								if (Directory.Exists(bindDir))
									FileService.DeleteDirectory(bindDir);
							}
							else
							{
								tempMsg = "绑定时有错误,请手动绑定";
							}
						}

						//记录
						DataUtility.AddCadLog("导出", fileID.ToString(), ref logID);
						BIMHelper.ShowMessage(tempMsg);
					}
				}
			}
			catch (Exception ex)
			{
				BIMHelper.ShowMessage("出错了，原因是：" + ex.Message);
			}
		}

		/// <summary>
		/// Zip export uses this overload: it passes no new name, so the source file name is kept,
		/// and it shows no progress window.
		/// </summary>
		internal static void DoExportFile(BIMFile bimFile, string dwgFilePath, string savePath, bool forZip)
		{
			DoExportFile(bimFile, dwgFilePath, savePath, forZip, null, false);
		}

		/// <summary>
		/// 文件导出
		/// </summary>
		/// <param name="bimFile"></param>
		/// <param name="dwgFilePath"></param>
		/// <param name="savePath"></param>
		/// <param name="showProcessing"></param>
		/// <param name="newFileName">菜单导出：起个新的文件名，压缩包导出：不起新名字</param>
		internal static void DoExportFile(BIMFile bimFile, string dwgFilePath, string savePath, bool forZip, string newFileName, bool showProcessing)
		{
			string filePathInZip = null;
			List<string> newXrefReferences = null;

			// The xref rows are looked up by the file's database ID in the current project,
			// together with its path.
			var s = BIMSession.Create();
			var fileID = DataUtility.GetFileID(dwgFilePath, WebService.s_Proj_id);
			var dsXrefReferences = s.GetXrefReferences(fileID, dwgFilePath, false);

			ExportDwgFileWithXrefReferences(bimFile, showProcessing, s, dwgFilePath, savePath, dsXrefReferences, newFileName, out filePathInZip, out newXrefReferences);

			if (forZip)
			{
				// mainfile.txt holds only the bare name of the exported main drawing, so a reader
				// can find it inside the package.
				string mainfile = Path.Combine(savePath, "mainfile.txt");
				File.WriteAllText(mainfile, Path.GetFileName(filePathInZip));
			
				if (newXrefReferences.Count > 0)
				{
					// xref.json is written only when at least one reference was copied, and it
					// holds the recorded paths joined with ";".
					string xrefJsonFile = Path.Combine(savePath, "xref.json");
					File.WriteAllText(xrefJsonFile, DataUtility.Join(newXrefReferences, ";"));
				}
			}
		}

		/// <summary>
		/// Copies the main drawing into savePath and then copies every reachable reference into a
		/// "Dwgs in Project" subfolder. It returns the copied main path and the list of recorded
		/// reference paths. If the source is missing, it returns a null path and an empty list
		/// without creating anything.
		/// </summary>
		private static void ExportDwgFileWithXrefReferences(BIMFile bimFile, bool showProcessing,
			BIMSession s, string dwgFilePath, string savePath, DataSet dsXrefReferences, string newFileName,
			out string dwgFilePathInZip, out List<string> newXrefReferences)
		{
			dwgFilePathInZip = null;
			newXrefReferences = new List<string>();
			if (!File.Exists(dwgFilePath)) return;

			BIMHelper.CreateDirectory(savePath);

			if (string.IsNullOrEmpty(newFileName))
			{
				newFileName = Path.GetFileName(dwgFilePath);
			}
			//确保有.后缀
			if (string.IsNullOrEmpty(Path.GetExtension(newFileName)))
			{
				newFileName += Path.GetExtension(dwgFilePath);
			}

			//复制到导出路径
			dwgFilePathInZip = Path.Combine(savePath, newFileName);
			FileService.CopyFile(dwgFilePath, dwgFilePathInZip, true);

			// Without reference rows, the export ends after the main file has been copied.
			var haveXrefFiles = (dsXrefReferences != null && dsXrefReferences.Tables[0].Rows.Count > 0);
			if (!haveXrefFiles) return;

			// The progress window has one step per reference plus one for the main file. When
			// showProcessing is false, p is null and every p.Next call is skipped.
			using (Progress p = showProcessing ? new Progress(dsXrefReferences.Tables[0].Rows.Count + 1, string.Format("正在导出{0}...", Path.GetFileName(dwgFilePath))) : null)
			{
				if (p != null) p.Next(); //显示第1步

				const string CAD_REFERENCES_FOLDER = @"Dwgs in Project";
				string referFilePath = null; //外链文件路径(打包目录里的路径）--Json记录
				string oldReferFilePath = null; //开发环境或CAD打开的路径
				var bdp = BIMDesignPanel.Instance;
				var prjRootDirectory = bdp.LocalPrjNameDirectory;
				string exportDwgDir = Path.Combine(savePath, CAD_REFERENCES_FOLDER);
				BIMHelper.CreateDirectory(exportDwgDir);

				// The copied main drawing is rewritten to point at the references folder before
				// any reference is copied.
				s.UpdateXrefPathsAfterExport(dwgFilePathInZip, CAD_REFERENCES_FOLDER, true);

				//复制参考文件到导出目录
				foreach (DataRow dr in dsXrefReferences.Tables[0].Rows)
				{
					if (p != null) p.Next();

					// Rows with an empty path are skipped and do not appear in the recorded list.
					oldReferFilePath = dr["fullpath"].ToString();
					if (string.IsNullOrEmpty(oldReferFilePath))
					{
						continue;
					}

					//有时当前文件的Xref是错误的，是工作区的路径，错误的原因不明，暂没找到原因，但这里要兼容
					if (BIMHelper.CheckIsShareDiskCheckOrXrefPath(oldReferFilePath)
						&& dwgFilePath.StartsWith(bdp.LocalPrjNameDirectory, StringComparison.OrdinalIgnoreCase))
					{
						oldReferFilePath = BIMHelper.CheckAndResetToLocalPrjNameDirectoryPath(oldReferFilePath);
					}

					//兼容本地磁盘，Xref从服务器下载（多一步判断）
					if (!File.Exists(oldReferFilePath) && BIMHelper.IsLocalDiskMode)
					{
						// In local-disk mode, a reference missing from disk is fetched from the
						// server; if it is still missing afterwards, the row is silently dropped.
						bimFile.DownloadDwgFile2(oldReferFilePath, false, false);
					}

					if (File.Exists(oldReferFilePath))
					{
						//参考文件是否内部，如果内部，则在Json记录里不是从项目根路径开始的
						string referFileFullPath = dr["fullpath"].ToString();
						if (referFileFullPath.StartsWith(prjRootDirectory, StringComparison.OrdinalIgnoreCase))
						{
							// The recorded path comes from the row's original fullpath, not from
							// the remapped one. Example: with root "D:\Proj", "D:\Proj\Arch\x.dwg"
							// becomes "\Arch\x.dwg" and then "Arch\x.dwg"; an outside path
							// "E:\lib\x.dwg" becomes "Elib\x.dwg".
							referFileFullPath = referFileFullPath.Substring(prjRootDirectory.Length);
						}
						newXrefReferences.Add(referFileFullPath.Replace(@":\", "").Trim('\\'));

						var fileName = Path.GetFileName(oldReferFilePath);
						referFilePath = Path.Combine(exportDwgDir, fileName);
						// References are copied flat into the folder by file name, with overwrite
						// on. If two references share a name, the later copy replaces the earlier
						// one.
						FileService.CopyFile(oldReferFilePath, referFilePath, true);
						// 处理完一个外链
						s.UpdateXrefPathsAfterExport(referFilePath, null, false);
					}
				}
			}

		}

	}
}
