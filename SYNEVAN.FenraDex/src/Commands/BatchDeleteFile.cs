/*
 * Deletes several files that the user ticks in a selection dialog opened on the chosen tree node.
 * After the dialog closes with OK, the user confirms the deletion. The selected files are checked
 * for drawings that reference them, and then each node is deleted in turn behind a progress bar.
 * Successfully deleted nodes and their matching FTP nodes are removed from the tree. A delete
 * notification is sent for the collected file names, and a summary reports full, partial or no
 * success.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Commands
{
    public class BatchDeleteFile : BaseCommand
    {
        public override void Run(object sender)
        {
            if (Global.PreVersion6)
            {
                return;
            }

            else
            {
                ToolStripItem btn = sender as ToolStripItem;

                try
                {
                    TreeNode node = BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;
                    if (node == null)
                    {
                        return;
                    }
                    List<TreeNode> selectedNodes = null;
                    // The flags make the tree checkable and allow checking several files.
                    Forms.FrmUserSelectFiles frm = new Forms.FrmUserSelectFiles(node, true, false, null);//是否可选、是否单选（多选）
                    frm.NoCheckedMessage = "没有选择可以删除的文件！";
                    frm.Text = btn.Text;
                    // The form is modeless, so this handler runs after Run has returned. The catch
                    // block below covers only building and showing the form, not this handler.
                    frm.FormClosing += delegate(object ss, FormClosingEventArgs ee)
                    {
                        if (Global.PreVersion6)
                        {
                            return;
                        }
                        if (frm.DialogResult == DialogResult.OK)
                        {
                            selectedNodes = frm.GetCheckedNodes();

                            List<string> deletedFileNames = new List<string>();

                            // A non-null but empty list still asks for confirmation and then ends
                            // with the "nothing could be deleted" message.
                            if (selectedNodes != null)
                            {
                                DialogResult dr = BIMHelper.ShowQuestion("确定要删除吗？");
                                if (dr != DialogResult.Yes)
                                {
                                    return;
                                }

                                bool res = false;
                                bool deleteFailed = false;
                                List<string> fileID = DeleteFile.GetFileIds(selectedNodes);//从节点列表获取所有节点的FileID列表
                                //检查删除项是否被图纸引用
                                if (!DeleteFile.ShowXRefFileUsers(fileID, "节点"))
                                {
                                    return;
                                }
                                using (Progress progress = new Progress(selectedNodes.Count, "删除选择的文件"))
                                {
                                    foreach (TreeNode selnode in selectedNodes)
                                    {
                                        progress.Next();

                                        // The FTP path is taken before Delete and Remove, while
                                        // the node is still attached to its tree.
                                        string ftpDir = BIMDesignPanel.Instance.GetFtpPath(selnode);
                                        selnode.TreeView.SelectedNode=selnode;

                                        //+要删除的文件名
                                        bool r = DeleteFile.Delete("删除文件节点", selnode, false, true, false, deletedFileNames);
                                        if (r)
                                        {
                                            //nA.增在UI界面删除文件结点
                                            selnode.Remove();
                                            // res records that at least one file went, and
                                            // deleteFailed that at least one did not. Together
                                            // they pick one of three final messages.
                                            res = true;

                                            TreeNode ftpNode = BIMDesignPanel.Instance.GetTreeNodeByPath(ftpDir);
                                            // The matching FTP node may not be loaded in the tree,
                                            // so it is removed only when found.
                                            if (ftpNode != null)
                                            {
                                                ftpNode.Remove();
                                            }
                                        }
                                        else
                                        {
                                            deleteFailed = true;
                                        }
                                    }
                                }
                                if (res)
                                {
                                    //－6.0以后登陆后台为批处理,使用通知
                                    DeleteFile.SendDeleteFileNotifyMsg(deletedFileNames);

                                    if (deleteFailed)
                                    {
                                        BIMHelper.ShowMessage("已删除选择的文件，但其中有些文件不能删除\r\n可能是被占用或是没有权限");
                                    }
                                    else
                                    {
                                        BIMHelper.ShowMessage("已删除选择的文件！");
                                    }
                                }
                                else
                                {
                                    BIMHelper.ShowMessage("没有能删除的文件！");
                                }
                            }
                        }
                    };
                    frm.Show();
                }
                catch (System.Exception ex)
                {
                    Log.Write(ex);
                    BIMHelper.ShowMessage(string.Format("执行 {0} 失败。\r\n出错信息：{1}", btn.Text, ex.Message));
                }
            }
        }

    }

}
