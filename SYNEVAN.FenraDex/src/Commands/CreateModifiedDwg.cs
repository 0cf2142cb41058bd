/*
 * Menu commands for drawing-file nodes in the design panel's catalog tree. The create-modified,
 * upgrade and void commands first reject rows whose format is PDF, then open a form titled with
 * the clicked menu item's text. The static helpers rebuild target paths by swapping the check-area
 * or print-type folder for the work-area root, and produce a modified copy by downloading the
 * drawing, unzipping it when needed, checking that it opens, copying it, applying area-specific
 * edits, uploading it and linking the new record to its source. The other commands edit
 * cross-references, insert references, show workflow check items or submit components.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data;
using System.Windows.Forms;
using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.Forms;
using DesignNodeTag = SYNEVAN.FenraDex.Forms.BIMDesignPanel.DesignNodeTag;

namespace SYNEVAN.FenraDex.Commands
{
    /// <summary>
    /// Opens the modified-copy form for the selected node; its static members compute the target
    /// path and carry out the creation.
    /// </summary>
    public class CreateModifiedDwg : BaseCommand
    {
        public override void Run(object sender)
        {
            if (this.SelectedNode2 == null)
            {
                return;
            }

            DesignNodeTag fileTag = this.SelectedNode2.Tag as DesignNodeTag;
            // The format cell is compared as text with the integer value of DwFormat.Pdf, so it
            // must hold that plain number; a node without a FileDataRow skips this check and
            // reaches the form.
            if (fileTag.FileDataRow != null
                && fileTag.FileDataRow[SharedString.PlotFileField_DWFormat].ToString() == ((int)DwFormat.Pdf).ToString())
            {
                //错误提示：PDF文件不允许创建修改稿。
                BIMHelper.ShowMessage("PDF文件不允许创建修改稿。");
                return;
            }

            // The sender is expected to be a ToolStripItem, and its menu text becomes the form
            // title.
            ToolStripItem toolItem = sender as ToolStripItem;
            FrmCreateModifiedDwg frmCreate = new FrmCreateModifiedDwg(this.SelectedNode2);
            frmCreate.Text = toolItem.Text;
            frmCreate.Show();
        }

        /// <summary>
        /// Returns external-reference paths for zip-type plot files and an empty list for any other
        /// extension. It reads references from the local file first; only when that yields none
        /// does it find the zip source record, download it into the project directory and read the
        /// reference rows for that catalog.
        /// </summary>
        internal static List<string> GetZipXrefPaths(BIMFile bimFile, string dwgFilePath, DataRow plotFileRow)
        {
            //zip定位文件的依赖文件不在客户端文件夹中出图，需要创建zip修改文件时，要求把zip依赖文件下载下来，生成修改文件后再上传
            List<string> references = new List<string>();
            string extName = plotFileRow[SharedString.FileField_extName].ToString();
            string drawType = plotFileRow[SharedString.PlotFileField_drawType].ToString();
            if (BIMHelper.IsZipFile(extName))
            {
                references = BIMHelper.GetZipXrefPaths(dwgFilePath) ?? new List<string>();
                if (references == null || references.Count == 0)
                {
                    // In the check-area branch zipFileID stays -1, so the download below is called
                    // with -1 and the catalog taken from the row itself.
                    int toCatalogID = 0, zipFileID = -1;
                    DataRow zipFileRow = null;
                    BIMDesignPanel panel = BIMDesignPanel.Instance;
                    // A check-area row is itself the zip record; a plot-area row either carries
                    // its own zipFileId column or points to a source file that does.
                    if (panel.IsCheckAreaFile(drawType))
                    {
                        zipFileRow = plotFileRow;
                        toCatalogID = Convert.ToInt32(plotFileRow[SharedString.PlotFileField_catalogID]);
                    }
                    else
                    {
                        //if plot row has no zipfileid field, it is a modified/upgraded file
                        if (plotFileRow.Table.Columns.Contains(SharedString.PlotFileField_zipFileId))
                        {
                            toCatalogID = Convert.ToInt32(plotFileRow[SharedString.PlotFileField_catalogID]);
                            zipFileID = Convert.ToInt32(plotFileRow[SharedString.PlotFileField_zipFileId]);
                        }
                        else
                        {
                            // A row without the zipFileId column belongs to a modified or upgraded
                            // file, so catalog and zip IDs are read from the source row one level
                            // up.
                            int sourceFileID = Convert.ToInt32(plotFileRow[SharedString.PlotFileField_sourceFileId]);
                            DataRow sourceRow = DataUtility.GetFileRow(sourceFileID);
                            toCatalogID = Convert.ToInt32(sourceRow[SharedString.PlotFileField_catalogID]);
                            zipFileID = Convert.ToInt32(sourceRow[SharedString.PlotFileField_zipFileId]);
                        }

                        zipFileRow = DataUtility.GetFileRow(zipFileID);
                    }

                    // The local download target is the project directory joined with the zip row's
                    // extName field value.
                    string toFilePath = Path.Combine(panel.LocalPrjNameDirectory, zipFileRow[SharedString.FileField_extName].ToString());
                    bool bRet = bimFile.DownloadDwgFile(toFilePath, toCatalogID, zipFileID);
                    if (bRet)
                    {
                        //load references
                        DataSet data = BIMHelper.GetXrefReferences(toCatalogID, toFilePath, false);
                        if (data != null)
                        {
                            // Only the first table is read and each row's refPath is appended; a
                            // failed download or null data set leaves the list empty.
                            foreach (DataRow row in data.Tables[0].Rows)
                            {
                                references.Add(row[SharedString.XrefField_refPath].ToString());
                            }
                        }
                    }
                }
            }

            return references;
        }

        /// <summary>
        /// Maps a check-area or print-type path back into the work area and asks DataUtility for
        /// the modified file name and flag. For example, "D:\P\Check\A\x.dwg" with check root
        /// "Check" and work root "Work" maps to "D:\P\Work\A\x.dwg", and the new file name is
        /// joined to "D:\P\Work\A".
        /// </summary>
        public static void GetToFilePath(string dwgFilePath, out string newModifiedPath, out string newModifiedFlag)
        {
            string newFileName = null;
            string oldFilePath = null;
            BIMDesignPanel panel = BIMDesignPanel.Instance;
            TreeNode workAreaRoot = panel.GetWorkAreaRootNode();
            TreeNode checkAreaRoot = panel.GetCheckAreaRootNode();
            TreeNode printNode = panel.GetPlotPrintTypeNode(dwgFilePath);
            // Contains is a plain substring test, but Replace only matches the name enclosed by
            // backslashes, so text found only inside a file name leaves the path unchanged;
            // Replace also rewrites every such segment.
            if (printNode != null && dwgFilePath.Contains(BIMHelper.GetText(printNode)))
            {
                oldFilePath = dwgFilePath.Replace(@"\" + BIMHelper.GetText(printNode) + @"\", @"\" + BIMHelper.GetText(workAreaRoot) + @"\");
            }
            else
            {
                oldFilePath = dwgFilePath.Replace(@"\" + BIMHelper.GetText(checkAreaRoot) + @"\", @"\" + BIMHelper.GetText(workAreaRoot) + @"\");
            }

            string dirPath = Path.GetDirectoryName(oldFilePath);
            string newVersionName = DataUtility.GetModifiedFileName(oldFilePath, out newFileName, out newModifiedFlag);
            newModifiedPath = Path.Combine(dirPath, newFileName);
        }

        /// <summary>
        /// Returns false when the download fails, leaving errorMessage null, or when the drawing
        /// cannot be read, with a message; otherwise it returns the upload result.
        /// </summary>
        internal static bool Create(BIMFile bimFile, TreeNode fileNode, string drawRemark, List<DataRow> blockRows_remove, out string errorMessage)
        {
            errorMessage = null;
            int newPlotFileId = 0;
            string dwgFilePath = null;
            string newFilePath = null;
            BIMDesignPanel panel = BIMDesignPanel.Instance;
            string localRootPath = panel.LocalPrjNameDirectory;
            string drawType = panel.GetFilePath(fileNode);
            DesignNodeTag fileTag = fileNode.Tag as DesignNodeTag;
            int fileID = fileTag.GetFileID();
            // The target path is computed from the file's tree path before the download.
            GetToFilePath(drawType, out newFilePath, out dwgFilePath);

            // fileID is passed by ref, so the download may change it; the later record update
            // reads the ID from fileTag again instead.
            bool bRet = bimFile.DownloadDwgFile(drawType, ref fileID);
            if (!bRet)
            {
                return false;
            }

            // For a zip, the archive is extracted and drawType becomes the extracted drawing; the
            // target becomes a folder named after the zip's base name that holds that drawing,
            // e.g. "D:\W\New.zip" with "a.dwg" gives "D:\W\New\a.dwg".
            if (BIMHelper.IsZipFile(drawType))
            {
                BIMHelper.UnZip(drawType, ref drawType);
                //次数文件将从图纸集修改文件.zip解压缩到图纸集修改文件中，然后将.zip的依赖文件及.zip本身拷贝到新目录
                //注意：newFilePath为.zip，因为打包上传时要用到，这是为了简单示，故采取这种方式
                newFilePath = Path.Combine(Path.GetDirectoryName(newFilePath), Path.GetFileNameWithoutExtension(newFilePath) + @"\" + Path.GetFileName(drawType));
            }

            // The readability check runs before copying, so a drawing that cannot be opened never
            // produces an uploaded copy.
            bool ret = DwgHelper.CheckReadDwgFile(drawType, false);
            if (!ret)
            {
                errorMessage = @"文件打开失败。";
                return false;
            }

            // Any document open at the target is closed before the copy overwrites it.
            CadUtility.Close(newFilePath);
            FileService.CopyFile(drawType, newFilePath);
            // The area test uses the source path, not the target; check-area copies have the
            // listed blocks removed, and only when the list is non-empty.
            if (panel.IsCheckAreaFile(drawType))
            {
                //删除块后，块的关联数据不会移除，这些关联数据可能会产生一定的干扰
                if (blockRows_remove != null && blockRows_remove.Count > 0)
                {
                    CadUtility.OpenDocument(newFilePath);
                    CadUtility.CreateModifiedDwg(newFilePath, blockRows_remove, true);
                }
            }
            else if (panel.IsPlotAreaFile(drawType))
            {
                //更新修改文件中的依赖关联路径
                List<string> zipXrefPaths = GetZipXrefPaths(bimFile, drawType, fileTag.FileDataRow);
                // Reference paths in the copy are rewritten against the local project root, with
                // the zip reference list added for zip plot files.
                CadUtility.UpdatePlotFileXrefPath(newFilePath, localRootPath, zipXrefPaths, true);
            }

            // Upload returns the new record ID; on success the new file is linked to the source ID
            // as a ModifiedFile with the remark, and its parent node is refreshed when found. The
            // record update's outcome does not change the return value.
            bool value = bimFile.UploadDwgFile(newFilePath, ref newPlotFileId, ref errorMessage);
            if (value)
            {
                DataUtility.UpdateFromFileInfo(newPlotFileId, fileTag.GetFileID(), (int)DrawType.ModifiedFile, drawRemark, (string)null, ref errorMessage);
                TreeNode parentNode = panel.GetTreeNodeByPath(Path.GetDirectoryName(newFilePath));
                if (parentNode != null)
                {
                    panel.ReflashNode(parentNode);
                }
            }

            return value;
        }
    }

    /// <summary>
    /// Opens the upgrade form, but only for non-PDF files that are not in a workflow process, since
    /// upgrading a file already sent for approval would fail.
    /// </summary>
    public class CreateUpgradedDwg : BaseCommand
    {
        public override void Run(object sender)
        {
            if (this.SelectedNode2 == null)
            {
                return;
            }

            DesignNodeTag fileTag = this.SelectedNode2.Tag as DesignNodeTag;
            if (fileTag.FileDataRow != null
                && fileTag.FileDataRow[SharedString.PlotFileField_DWFormat].ToString() == ((int)DwFormat.Pdf).ToString())
            {
                //错误提示：PDF文件不允许升版。
                BIMHelper.ShowMessage("PDF文件不允许升版。");
                return;
            }

            //图纸集更新版本审核通过后就开始送审该升级了，这时再想把文件升级就不可以了，会出错的
            if (UpdatePlotStatus.CheckIsInWfProcess(this.SelectedNode2, true))
            {
                return;
            }

            ToolStripItem toolItem = sender as ToolStripItem;
            FrmCreateUpgradedDwg frmCreate = new FrmCreateUpgradedDwg(this.SelectedNode2);
            frmCreate.Text = toolItem.Text;
            frmCreate.Show();
        }

        /// <summary>
        /// Same work-area mapping as the modified variant, except the Contains test uses
        /// printNode.Text directly and the new name comes from GetUpgradedFileName.
        /// </summary>
        public static void GetToFilePath(string dwgFilePath, out string newUpgradedPath, out string newUpgradedFlag)
        {
            string newFileName = null;
            string oldFilePath = null;
            BIMDesignPanel panel = BIMDesignPanel.Instance;
            TreeNode workAreaRoot = panel.GetWorkAreaRootNode();
            TreeNode checkAreaRoot = panel.GetCheckAreaRootNode();
            TreeNode printNode = panel.GetPlotPrintTypeNode(dwgFilePath);
            if (printNode != null && dwgFilePath.Contains(printNode.Text))
            {
                oldFilePath = dwgFilePath.Replace(@"\" + BIMHelper.GetText(printNode) + @"\", @"\" + BIMHelper.GetText(workAreaRoot) + @"\");
            }
            else
            {
                oldFilePath = dwgFilePath.Replace(@"\" + BIMHelper.GetText(checkAreaRoot) + @"\", @"\" + BIMHelper.GetText(workAreaRoot) + @"\");
            }

            string dirPath = Path.GetDirectoryName(oldFilePath);
            DataUtility.GetUpgradedFileName(oldFilePath, out newFileName, out newUpgradedFlag);
            newUpgradedPath = Path.Combine(dirPath, newFileName);
        }
    }

    /// <summary>
    /// Voids a plot file: opens a form for the remark, and its static helpers mark the record
    /// deleted and rename the file.
    /// </summary>
    public class DeletePlotFile : BaseCommand
    {
        public const string c_DeleteFlag = "-作废";
        public override void Run(object sender)
        {
            if (this.SelectedNode2 == null)
            {
                return;
            }

            DesignNodeTag fileTag = this.SelectedNode2.Tag as DesignNodeTag;
            if (fileTag.FileDataRow != null
                && fileTag.FileDataRow[SharedString.PlotFileField_DWFormat].ToString() == ((int)DwFormat.Pdf).ToString())
            {
                //错误提示：PDF文件不允许作废。
                BIMHelper.ShowMessage("PDF文件不允许作废。");
                return;
            }

            ToolStripItem toolItem = sender as ToolStripItem;
            FrmDeletePlotFile frmCreate = new FrmDeletePlotFile(this.SelectedNode2);
            //需要加上此句，否则标题栏显示了该功能名称是“[[.00.03.图签A3标准样式.dwg] - 删除图纸”，信息冗余了
            frmCreate.Text = toolItem.Text;
            frmCreate.Show();
        }

        /// <summary>
        /// Records the deleted draw type with the remark first, then renames only when the node
        /// text lacks the void suffix, so voiding twice does not add the suffix again. It returns
        /// true even when the rename fails.
        /// </summary>
        public static bool SetFileDeleted(TreeNode fileNode, string drawRemark)
        {
            string newFileName = null;
            string newFilePath = null;
            BIMDesignPanel panel = BIMDesignPanel.Instance;
            string localFilePath = panel.GetFilePath(fileNode);
            DesignNodeTag fileTag = fileNode.Tag as DesignNodeTag;

            //输入的删除原因，如“不需要修改此文件”等
            DataUtility.UpdateFileDrawType(fileTag.GetFileID(), (int)DrawType.DeletedFile, drawRemark);
            if (!fileNode.Text.Contains(FrmDeletePlotFile.c_DeleteFlag))
            {
                //对文件名进行重命名:名称添加“-作废”后缀
                DataUtility.GetDeletedFileName(localFilePath, out newFileName, out newFilePath);
                RenamePath(fileTag.GetFileID(), localFilePath, newFileName);
            }

            return true;
        }

        /// <summary>
        /// Renames on the server and moves the local file and its backup to the new name in the
        /// same folder, e.g. "D:\W\a.dwg" with "b.dwg" becomes "D:\W\b.dwg". A case-insensitive
        /// match of the old and new paths returns true without doing anything. The result is the
        /// server rename's; the local files are moved whatever it returns.
        /// </summary>
        public static bool RenamePath(int plotfileid, string oldFilePath, string newFileName)
        {
            string newFilePath = Path.Combine(Path.GetDirectoryName(oldFilePath), newFileName);
            if (string.Equals(oldFilePath, newFilePath, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            string errorMessage = null;
            CadUtility.Close(newFilePath);
            bool bRet = DataUtility.RenameCadFile(plotfileid, newFileName, ref errorMessage);

            //备份文件是为了在做其它不可预知的操作时，将出错的影响降低到最小
            //oldFilePath为修改文件
            string backupFilePath = oldFilePath + BIMDesignPanel.ExBackup;
            // Files are copied and then deleted rather than moved, and a missing old file or
            // backup is simply skipped.
            if (File.Exists(oldFilePath))
            {
                FileService.CopyFile(oldFilePath, newFilePath);
            }

            if (File.Exists(backupFilePath))
            {
                FileService.CopyFile(backupFilePath, newFilePath + BIMDesignPanel.ExBackup);
            }

            // The old document is closed before deletion so CAD does not keep the file open.
            CadUtility.Close(oldFilePath);
            FileService.DeleteFile(oldFilePath);
            FileService.DeleteFile(backupFilePath);
            return bRet;
        }
    }

    /// <summary>
    /// The values are stored in fields during Run because the AfterOpen callback, which fires
    /// later, reads them; the constructor resets the IDs to -1 and the text and path to null.
    /// </summary>
    public class EditFileXrefs : BaseCommand
    {
        private string xrefText;
        private int fileID;
        private int catalogID;
        private string localFilePath;

        public EditFileXrefs()
        {
            this.xrefText = null;
            this.fileID = -1;
            this.catalogID = -1;
            this.localFilePath = null;
        }

        public override void Run(object sender)
        {
            if (this.SelectedNode2 == null)
            {
                return;
            }

            this.localFilePath = BIMDesignPanel.Instance.GetFilePath(this.SelectedNode2);
            ToolStripItem toolItem = sender as ToolStripItem;
            this.xrefText = toolItem.Text;
            // The file and catalog IDs come from SelectedNode's tag, while the path comes from
            // SelectedNode2.
            DesignNodeTag nodeTag = SelectedNode.Tag as DesignNodeTag;
            this.fileID = nodeTag.GetFileID();
            this.catalogID = nodeTag.GetCatalogID();

            BIMOperator op = new BIMOperator(this.fileID, this.localFilePath);
            // The handler is attached before Open so it is in place when opening raises AfterOpen.
            op.AfterOpen += new EventHandler<BIMOperator.CallBackEventArgs>(BIMOperator_AfterOpen);
            op.Open();
        }

        /// <summary>
        /// Builds the CAD context from the stored fields; constructing the form yields its
        /// reference count, and a count of zero shows a message and disposes of the form instead of
        /// showing an empty dialog.
        /// </summary>
        private void BIMOperator_AfterOpen(object sender, BIMOperator.CallBackEventArgs e)
        {
            AutoCADKit autoCAD = new AutoCADKit();
            autoCAD.FileID = this.fileID;
            autoCAD.CatalogID = this.catalogID;
            autoCAD.FormTitle = this.xrefText;//加载弹出窗体的标题
            autoCAD.CurrentNode = this.SelectedNode2;
            FrmEditFileXrefs frmEdit = new FrmEditFileXrefs(autoCAD, this.localFilePath);

            //文件没有参照的情况下不弹出空的参照对话框
            if (frmEdit.xref_count == 0)
            {
                //该文件没有参照关系！
                BIMHelper.ShowMessage("该文件没有参照关系！");
                frmEdit.Dispose();
                return;
            }

            // Falls back to a fixed editor title when the menu item had no text.
            frmEdit.Text = string.IsNullOrEmpty(this.xrefText) ? "图纸关系编辑器" : this.xrefText;
            frmEdit.Show();
        }
    }

    /// <summary>
    /// Inherits the reference-insertion behaviour unchanged, adding only its own group text and no
    /// shortcut key.
    /// </summary>
    public class InsertComponent : InsertExternalRef
    {
        public override string ShortcutKey
        {
            get
            {
                return null;
            }
        }

        public override string GroupMenuText
        {
            get
            {
                return "专业工程师图签单位工程与专业显示图签";
            }
        }

        public override void Run(object sender)
        {
            base.Run(sender);
        }
    }

    /// <summary>
    /// Inserts the selected node into the current file as an external reference, passing false and
    /// the menu text, and exposes the shortcut "IF".
    /// </summary>
    public class InsertCurrentRef : BaseCommand
    {
        public override string ShortcutKey
        {
            get
            {
                return "IF";
            }
        }

        public override string GroupMenuText
        {
            get
            {
                return "天正建筑图纸";
            }
        }

        public override void Run(object sender)
        {
            ToolStripItem toolItem = sender as ToolStripItem;
            BIMDesignPanel.Instance.InsertXrefToCurrentFile(this.SelectedNode, false, toolItem.Text);
        }
    }

    /// <summary>
    /// Falls back to the tree's current selection and shows check items only when some node is
    /// selected; -1 and false are passed through unchanged.
    /// </summary>
    public class ShowWfCheckItems : BaseCommand
    {
        public override void Run(object sender)
        {
            if (SelectedNode == null)
            {
                SelectedNode = BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;
            }

            if (SelectedNode != null)
            {
                BIMDesignPanel.Instance.ShowWfCheckItems(SelectedNode, -1, false);
            }
        }
    }

    /// <summary>
    /// Submits the selected component through a new session that carries the node's file and
    /// catalog IDs, the node itself and the menu text as the form title.
    /// </summary>
    public class SubmitComponent : BaseCommand
    {
        private string menuItemText;

        public SubmitComponent()
        {
            this.menuItemText = null;
        }

        public override string GroupMenuText
        {
            get
            {
                return "送审专业图签";
            }
        }

        public override void Run(object sender)
        {
            ToolStripItem toolItem = sender as ToolStripItem;
            // The menu text is captured before the selection checks, so the sender must be a
            // ToolStripItem even when the command returns early.
            this.menuItemText = toolItem.Text;

            // Falls back to the tree selection. With no selection anywhere, the command returns
            // quietly.
            if (SelectedNode == null)
            {
                SelectedNode = BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;
            }

            if (SelectedNode == null)
            {
                return;
            }

            DesignNodeTag nodeTag = SelectedNode.Tag as DesignNodeTag;

            BIMSession session = BIMSession.Create();
            session.FileID = nodeTag.GetFileID();
            session.CatalogID = nodeTag.GetCatalogID();
            session.CurrentNode = this.SelectedNode;
            session.FormTitle = this.menuItemText;
            session.DoSubmitComponent();
        }
    }
}
