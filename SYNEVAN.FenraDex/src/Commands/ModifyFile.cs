/*
 * Renames the CAD file behind the selected catalog tree node. It refuses when the drawing is open
 * in the CAD application or is not locked by the current user. Otherwise it reuses the file dialog
 * in rename mode with the extension and template fixed. The rename itself runs in the dialog's
 * FormClosing handler, and only on OK: it renames on the server, logs the operation, moves the
 * local copy and its backup file to the new name, and updates the node text.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using SYNEVAN.FenraDex.CAD;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Commands
{
    /// <summary>
    /// 修改文件
    /// </summary>
    public class ModifyFile : BaseCommand
    {
        public override string GroupMenuText
        {
            get { return "修改文件"; }
        }

        public override void Run(object sender)
        {
            // The clicked menu item: its Text becomes the dialog title and appears in the failure
            // message.
            ToolStripItem toolStripItem = sender as ToolStripItem;

            try
            {
                string errorMessage = null;
                // Falls back to the tree's current selection when no node was assigned to the
                // command.
                if (SelectedNode == null)
                {
                    SelectedNode = BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;
                }
                BIMDesignPanel.DesignNodeTag nodeTag = SelectedNode.Tag as BIMDesignPanel.DesignNodeTag;
                int fileID = nodeTag.GetFileID();
                // The local path of the drawing, used both for the open-in-CAD check and later as
                // the source of the local rename.
                string fileFullName = BIMDesignPanel.Instance.GetFilePath(SelectedNode);

                //如果已经被Cad编辑，界面上还没有更新，那么此时文件实际上已经被锁定
                bool isOpenInCad = BIMHelper.IsOpenInCadApp(fileFullName);
                if (isOpenInCad)
                {
                    BIMHelper.ShowMessage(string.Format("\"{0}\" 已经被AutoCad打开，请先关闭这个图纸！", SelectedNode.Text));
                    return;
                }

                //检查是否被锁定
                String wfTaskGuid;
                // Besides the lock flag, the check fills errorMessage, which is shown with a
                // suffix when the file is not locked by this user; wfTaskGuid is not used further
                // here.
                bool isLock = DataUtility.CheckIsFileLockedByCurrentUser(fileID, SelectedNode, out wfTaskGuid, ref errorMessage);
                if (!isLock)
                {
                    BIMHelper.ShowMessage(errorMessage + "，不能修改文件！");
                    return;
                }

                // Stays null until the dialog closes with OK; it is assigned inside the closing
                // handler.
                string renameTo = null;
                FrmFile frm = new FrmFile(SelectedNode.Parent);
                frm.Text = toolStripItem.Text;
                //禁用文件类型和模板选择控件
                string ext = Path.GetExtension(SelectedNode.Text);
                // The extension of the node text, e.g. ".dwg" for "A-01.dwg", fills the disabled
                // file-type box; ext, taken the same way just above, is re-appended to the edited
                // name on OK.
                frm.cmbFileType.Text = Path.GetExtension(SelectedNode.Text);
                frm.cmbFileType.Enabled = false;
                //修改名称时，不需要选择模板
                frm.cmbTemplateList.Enabled = frm.cbNotUseTemplate.Enabled = false;

                // The name box starts with the name without its extension, "A-01" in that example,
                // while OldName keeps the full old text.
                frm.txtName.Text = Path.GetFileNameWithoutExtension(SelectedNode.Text);
                frm.OldName = SelectedNode.Text;
                frm.Rename = true;
                // This handler runs when the dialog closes, after Run has returned, so it works on
                // the captured fileID, fileFullName, ext and SelectedNode; any result other than
                // OK leaves the file untouched.
                frm.FormClosing += (ss, ee) =>
                {
                    if (frm.DialogResult == DialogResult.OK)
                    {
                        // Surrounding spaces are trimmed before ext is appended, e.g. " B-02 "
                        // becomes "B-02.dwg", so the emptiness check below only stops the case
                        // where both the trimmed name and ext are empty.
                        renameTo = frm.txtName.Text.Trim() + ext;

                        if (!string.IsNullOrEmpty(renameTo))
                        {
                            //重命名在云端和本地的备份
                            bool result = false;
                            // The progress scope covers only the server call and is disposed
                            // before any message is shown.
                            using (new Progress("修改图纸名称"))
                            {
                                result = DataUtility.RenameCadFile(fileID, renameTo, ref errorMessage);
                            }

                            if (result)
                            {
                                //添加操作日志
                                DataUtility.AddCadLog(CADOperationType.Rename, fileID.ToString(), ref errorMessage);

                                //更新节点、本地备份文件及数据库表中的名称
                                try
                                {
                                    //本地备份
                                    string newFullName = Path.Combine(Path.GetDirectoryName(fileFullName), renameTo);
                                    // newFullName stays in the old directory; the local file is
                                    // copied with overwrite and then the original is deleted, and
                                    // this step is skipped when no local copy exists.
                                    if (File.Exists(fileFullName))
                                    {
                                        FileService.CopyFile(fileFullName, newFullName, true);

                                        FileService.DeleteFile(fileFullName);
                                    }

                                    //备份的ABK
                                    string oldAbkFullName = fileFullName + "." + BIMConfig.DiskPostFix;
                                    // The backup sits beside the drawing as its full name plus "."
                                    // plus BIMConfig.DiskPostFix, and it is moved to the new name
                                    // in the same copy-then-delete way.
                                    if (File.Exists(oldAbkFullName))
                                    {
                                        string abkFullName = newFullName + "." + BIMConfig.DiskPostFix;
                                        FileService.CopyToAbk(oldAbkFullName, abkFullName);

                                        FileService.DeleteFile(oldAbkFullName);
                                    }

                                    //更新界面上的显示
                                    SelectedNode.Text = renameTo;
                                    BIMHelper.ShowMessage(string.Format("文件重命名成功！", SelectedNode.Text));
                                }
                                catch (Exception)
                                {
                                    // A local copy or delete failure lands here after the server
                                    // rename already succeeded, so server and local names can
                                    // differ; the node text is still the old name, since it is set
                                    // only after both local moves.
                                    BIMHelper.ShowMessage(string.Format("\"{0}\" 重命名成功，但是本地文件重命名失败：{1}！", SelectedNode.Text, errorMessage));
                                }
                            }
                            else
                            {
                                // Server rename failed: nothing local is touched, and the
                                // errorMessage from RenameCadFile is shown.
                                BIMHelper.ShowMessage(string.Format("\"{0}\" 重命名失败：{1}！", SelectedNode.Text, errorMessage));
                            }
                        }
                    }
                };

                // The dialog is shown without waiting; the rename happens later in the FormClosing
                // handler.
                frm.Show();
            }
            catch (Exception ex)
            {
                // Catches failures while preparing and opening the dialog; the closing handler
                // runs later, outside this try.
                Log.Write(ex);
                BIMHelper.ShowMessage(string.Format("\"{0}\" 操作失败：{1}！", toolStripItem.Text, ex.Message));
            }
        }
    }
}
