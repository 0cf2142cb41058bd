/*
 * Creates a new file inside the catalog folder chosen in the design tree. Run validates the
 * selection, creates the local directory and opens the FrmFile dialog modelessly. A FormClosing
 * handler then does the work when the user confirms. It downloads the chosen template if one
 * applies, then either creates or copies a drawing through the CAD session, or copies an external
 * file. It uploads the result, opens it, refreshes the tree and reports collected errors.
 */
using System;
using System.Windows.Forms;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using System.IO;
using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Commands
{
    public class AddFile : BaseCommand
    {
        /// <summary>
        /// Holds the caption of the invoking menu item until the dialog closes, where it is passed
        /// to the BIMFile constructor.
        /// </summary>
        string FileExt = null;
        /// <summary>
        /// The command is offered only for non-null nodes that have a parent, so root nodes never
        /// show it.
        /// </summary>
        public override bool CheckVisible(TreeNode treeNode)
        {
            return treeNode != null && treeNode.Parent != null;
        }

        public override void Run(object sender)
        {
            if (Global.PreVersion6)
            {
                return;
            }
            string errorMessage = null;
            ToolStripItem btn = sender as ToolStripItem;
            FileExt = btn.Text;
            TreeNode node = BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;
            if (node == null)
            {
                BIMHelper.ShowMessage("请选择文件添加位置");
                return;
            }
            // A direct cast expects a DesignNodeTag on every tree node. A selection without a
            // catalog row, such as a file node, is rejected next.
            BIMDesignPanel.DesignNodeTag tag = (BIMDesignPanel.DesignNodeTag)node.Tag;
            if (tag.CatalogDataRow == null)
            {
                BIMHelper.ShowMessage("先选择目录，如从“当前项目”下的节点");
                return;
            }
            string fileName = null;
            string path = null;
            path = BIMDesignPanel.Instance.GetDirectoryPath(node);//在当前选中目录下添加文件

            // Ensures the catalog records and the local folder exist first, so the later file
            // creation has a directory to write into.
            BIMDesignPanel.Instance.CheckAndCreateShareDiskEmptyRowCatalogs(node);
            BIMHelper.CreateDirectory(path);
            Forms.FrmFile frm = new Forms.FrmFile(node);//Forms/FrmFile.cs
            // Runs after the modeless dialog closes. By then Run has already returned, so node,
            // path and errorMessage are the values captured here.
            frm.FormClosing += delegate(object ss, FormClosingEventArgs ee)
            {
                if (Global.PreVersion6)
                {
                    return;
                }
                if (frm.DialogResult == DialogResult.OK)
                {
                    string tempFile = null;
                    fileName = Path.Combine(path, frm.FileName);

                    BIMFile bimFile = new BIMFile(this.FileExt);
                    // The template id counts only when the template list is visible. Null, DBNull
                    // or a ticked no-template box all mean no template.
                    object templateFileName = frm.cmbTemplateList.Visible ? frm.cmbTemplateList.SelectedValue : null;
                    bool usetemplate = !frm.cbNotUseTemplate.Checked;

                    if (usetemplate && templateFileName != null && templateFileName != DBNull.Value)
                    {
                        string tfileName = templateFileName.ToString();
                        // For example, selected value "123" and list text "A1.dwg" produce
                        // TempDirectory\123.dwg.
                        tempFile = Path.Combine(BIMHelper.TempDirectory, string.Format("{0}{1}", tfileName, Path.GetExtension(frm.cmbTemplateList.Text)));
                        using (Progress progress = new Progress(bimFile.DownloadStep, "下载模板"))
                        {
                            bool ret = bimFile.DownloadCadTemplate(progress, tfileName, tempFile, ref errorMessage);
                            if (!ret)
                            {
                                BIMHelper.ShowMessage(string.Format("下载模板 '{0}' 失败。\r\n错误信息：{1}", frm.cmbTemplateList.Text, errorMessage));
                                // Stops before creating the file or refreshing the tree when the
                                // template cannot be fetched.
                                return;
                            }
                        }
                    }
                    // Decided by the dialog's Ext: ".dwg", case-insensitive, goes through the CAD
                    // session, and anything else is handled as an external file.
                    if (frm.Ext.Equals(".dwg", StringComparison.OrdinalIgnoreCase))
                    {
                        bool ret = false;
                        BIMSession session = BIMSession.Create();
                        // No template was downloaded, so NewDocument gets the null tempFile.
                        if (string.IsNullOrEmpty(tempFile))
                        {
                            ret = session.NewDocument(fileName, tempFile);
                        }
                        else
                        {
                            string ext = Path.GetExtension(tempFile);
                            if (string.Equals(ext, ".cle", StringComparison.OrdinalIgnoreCase))
                            {
                                ret = session.NewDocument(fileName, tempFile);
                            }
                            else if (string.Equals(ext, ".dwg", StringComparison.OrdinalIgnoreCase))
                            {
                                //检查是否是高版本，防止打开新建CAD时崩溃
                                string tempver = SYNEVAN.FenraDex.CADExt.DwgHelper.GetDwgFileVersion(tempFile);
                                // string.Compare orders the version texts character by character.
                                // A template whose version sorts after CurrVersion ends the
                                // handler.
                                if (string.Compare(tempver, SYNEVAN.FenraDex.CADExt.DwgHelper.CurrVersion) > 0)
                                {
                                    BIMHelper.ShowMessage("下载模板 '" + frm.cmbTemplateList.Text + "' 失败。\r\n该模板过高无法打开！\r\n请重新下载模板或者登陆CAD客户端！");
                                    return;
                                }
                                // A .dwg template becomes the new file by copying, then it is
                                // opened. ret is forced to true.
                                FileService.CopyFile(tempFile, fileName);
                                CadUtility.OpenDocument(fileName);
                                ret = true;
                            }
                            else
                            {
                                ret = session.NewDocument(fileName, tempFile);
                            }
                        }
                        if (ret)
                        {
                            int olddocid = -1;
                            BIMDesignPanel.SetOpenFile(fileName);
                            // The upload result is not checked. Failures reach the user only
                            // through errorMessage at the end.
                            bimFile.UploadDwgFile(fileName, ref olddocid, ref errorMessage);
                        }
                    }
                    else
                    {
                        //创建xls、doc、ppt等外部文件时创建模板文件
                        try
                        {
                            int olddocid = -1;
                            // Copies with overwrite from the downloaded template, which is null if
                            // no template was selected.
                            FileService.CopyFile(tempFile, fileName, true);
                            bool ret = bimFile.UploadDwgFile(fileName, ref olddocid, ref errorMessage);
                            if (ret)
                            {
                                // The document id returned by the upload registers a shared-disk
                                // lock for the current user, and the file is then opened.
                                DataUtility.AddPubShareDiskLocker(olddocid, WebService.s_UserID);
                                BIMSession session = BIMSession.Create();
                                session.OpenDocument(fileName);
                            }
                        }
                        catch (System.Exception ee0)
                        {
                            // Any exception from copy, upload, lock or open is shown as a message;
                            // the tree refresh below still runs.
                            BIMHelper.ShowMessage(ee0.Message);
                        }
                    }
                    TreeNode rootNode = BIMDesignPanel.Instance.GetRootNode(node);
                    // A folder reached through the shortcut root causes that root to reload. Any
                    // other folder reloads only itself.
                    if (rootNode == BIMDesignPanel.Instance.ShortcutNode)
                    {
                        BIMDesignPanel.Instance.ReflashNode(rootNode);
                    }
                    else
                    {
                        BIMDesignPanel.Instance.ReflashNode(node);
                    }
                    // Reports any text left in errorMessage by the upload, after the refresh.
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        BIMHelper.ShowMessage(errorMessage);
                    }
                }
            };
            frm.Show();
        }

    }
}
