/*
 * Deletes a drawing file from the project tree, on the server and optionally from the local disk
 * as well. Run takes the tree's selected node and calls Delete with confirmation, local deletion
 * and the referencing-user dialog all switched on. It collects the IDs of files the server
 * actually removed. Delete runs a fixed chain of guards (lock workflow, completed flow, open in
 * CAD, lock owner, user confirmation, referencing users) and returns false at the first one that
 * refuses. The public static helpers fit together: GetFileIds turns tree nodes into the string IDs
 * that ShowXRefFileUsers expects.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Data;


using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Commands
{
    /// <summary>
    /// 删除
    /// </summary>
    public class DeleteFile : BaseCommand
    {
        public const string c_XrefMsg = "当前文件被其他文件参照引用，确定要删除当前文件吗？";

        /// <summary>
        /// Both overrides below return an empty string in place of the base class's shortcut key
        /// and group menu text.
        /// </summary>
        public override string ShortcutKey
        {
            get
            {
                return "";
            }
        }

        public override string GroupMenuText
        {
            get
            {
                return "";
            }
        }

        public override void Run(object sender)
        {
            // sender is expected to be a menu item; its Text becomes the action name shown when
            // Delete fails with an exception.
            ToolStripItem btn = sender as ToolStripItem;
            //通知参照用户列表，用于发送通知消息
            List<string> deleteFileIds = new List<string>();
            TreeNode node = BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;
            // deleteFileIds gains this file's ID only if the server delete succeeds, so it stays
            // empty when a check, the confirmation or the reference dialog stops the delete.
            Delete(btn.Text, node, true, true, true, deleteFileIds);

            SendDeleteFileNotifyMsg(deleteFileIds);
        }

        /// <summary>
        /// Returns true to let a delete go ahead in three cases: at once for an empty list (no
        /// server call), when the server returns no referencing rows, or when the user accepts the
        /// dialog. It returns false only when the dialog closes with anything other than OK.
        /// </summary>
        public static bool ShowXRefFileUsers(List<string> fileIds, string formTitle)
        {
            if (fileIds.Count == 0)
            {
                return true;
            }

            //服务端根据 fileId 查找是否被引用，获取引用用户列表
            DataSet ds = DataUtility.GetXrefFileRefUsers(fileIds);
            if (ds.Tables[0].Rows.Count > 0)
            {
                FrmXRefFiles frmXRefFiles = new FrmXRefFiles(ds);
                frmXRefFiles.Text = formTitle;
                // The button wording is plural when more than one ID is passed, e.g. two IDs give
                // the "delete selected files" text and one ID gives plain "delete".
                frmXRefFiles.OKText = fileIds.Count > 1 ? "删除选中的文件" : "删除";
                frmXRefFiles.CancelText = "放弃删除";
                if (frmXRefFiles.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Collects file IDs as strings, in node order, skipping nodes whose tag has no file row
        /// such as catalog folders; the list is in the form ShowXRefFileUsers takes.
        /// </summary>
        public static List<string> GetFileIds(List<TreeNode> subFiles)
        {
            List<string> fileIds = new List<string>();
            foreach (TreeNode child in subFiles)
            {
                BIMDesignPanel.DesignNodeTag treeNodeTag = child.Tag as BIMDesignPanel.DesignNodeTag;
                //非图纸
                if (treeNodeTag.FileDataRow != null)
                {
                    fileIds.Add(treeNodeTag.GetFileID().ToString());
                }
            }

            return fileIds;
        }

        /// <summary>
        /// Returns true only when the server delete succeeded; every refusal, failed server call or
        /// exception shows a message and returns false. All refusal checks run before the
        /// confirmation prompt, so a refused delete ends without asking the user anything.
        /// </summary>
        public static bool Delete(string actionText, TreeNode node, bool showOkMsg, bool deleteLocal, bool notifyXrefUsers, List<string> deleteFileIds)
        {
            try
            {
                string error = null;
                BIMDesignPanel.DesignNodeTag treeNodeTag = node.Tag as BIMDesignPanel.DesignNodeTag;
                // fileId drives every server check below; the completed-flow check applies only
                // while BIMConfig.NotAllowDeleteComplatedFlowFile is on.
                int fileId = treeNodeTag.GetFileID();

                //正在参与锁定工作流的文件，不允许删除
                if (DataUtility.CheckIsInWfProcess(fileId))
                {
                    BIMHelper.ShowMessage(string.Format("文件【{0}】正在参与锁定工作流，不允许删除，请先从工作流中删除该文件！", node.Text));
                    return false;
                }

                //存在已经完成的工作流，则不允许删除
                if (BIMConfig.NotAllowDeleteComplatedFlowFile && DataUtility.CheckIsExistsFlow(fileId))
                {
                    BIMHelper.ShowMessage(string.Format("文件【{0}】存在已完成的工作流，不允许删除！", node.Text));
                    return false;
                }

                string filepath = BIMDesignPanel.Instance.GetFilePath(node);
                bool isOpenIncadApp = BIMHelper.IsOpenInCadApp(filepath);
                // A drawing open in CAD blocks the delete only when the local copy is to be
                // removed too; with deleteLocal false the server-side delete continues.
                if (isOpenIncadApp && deleteLocal)
                {
                    BIMHelper.ShowMessage(string.Format("文件【{0}】被打开不允许删除，若删除，则只能删除服务器上的数据！", node.Text));
                    return false;
                }

                // Paths containing the end-product folder name skip the lock-owner check; for any
                // other file the current user must hold the lock, otherwise the error text from
                // the check is shown.
                if (filepath.IndexOf(BIMData.EndProductFolderName) < 0)
                {
                    string ret = null;
                    bool lockedbyme = DataUtility.CheckIsFileLockedByCurrentUser(fileId, node, out ret, ref error);
                    if (!lockedbyme)
                    {
                        BIMHelper.ShowMessage(error + "，不允许删除！");
                        return false;
                    }
                }

                //是否确认删除
                if (showOkMsg)
                {
                    DialogResult result = BIMHelper.ShowQuestion(string.Format("文件【{0}】删除之后不可恢复，是否确认删除？", node.Text));
                    if (!(result == DialogResult.Yes))
                    {
                        return false;
                    }

                }

                //引用“当前文件”的用户
                if (notifyXrefUsers)
                {
                    List<string> fileIds = new List<string>();
                    fileIds.Add(fileId.ToString());

                    //通知参照用户
                    if (!ShowXRefFileUsers(fileIds, "当前文件被其它文件参照引用。"))
                    {
                        return false;
                    }
                }

                bool success = false;
                // The server delete runs while a progress window titled with the node text exists;
                // the using block disposes it even if the call throws.
                using (Progress p = new Progress(string.Format("正在删除[{0}]……", node.Text)))
                {
                    success = FileService.DeleteCadFile(DataUtility.DataSourceGuid, fileId, ref error);
                }

                if (success)
                {
                    // Only after a successful server delete is the ID recorded, shortcut data
                    // cleared, a log entry written and the node removed from the tree.
                    deleteFileIds.Add(fileId.ToString());
                    
                    //当删除过快捷方式文件, 同时删除快捷方式数据
                    BIMDesignPanel.Instance.DeleteShortcutFile(fileId);

                    DataUtility.AddCadLog("FTP删除", fileId.ToString(), ref error);

                    // filepath was resolved from the node earlier, so removing the node here does
                    // not affect the local clean-up below.
                    node.Remove();

                    //删除本地文件
                    if (deleteLocal)
                    {
                        //备份并删除文件
                        if (File.Exists(filepath))
                        {
                            // The local file is backed up before it is sent to the recycle bin; a
                            // missing local file skips both steps.
                            FileService.BackupFile(filepath);
                            FileService.DeleteToRecycle(filepath);
                        }

                        // The companion file is the drawing path with ".gwr" appended, e.g.
                        // "a.dwg" becomes "a.dwg.gwr"; it is recycled without a backup.
                        string gwfilepath = filepath + ".gwr";
                        if (File.Exists(gwfilepath))
                        {
                            FileService.DeleteToRecycle(gwfilepath);
                        }
                    }
                }
                else
                {
                    // A failed server call leaves the tree node, the local files and deleteFileIds
                    // untouched.
                    BIMHelper.ShowMessage(string.Format("删除文件【{0}】发生错误！" + error, node.Text));
                    return false;
                }

                return true;
            }
            catch (Exception exc)
            {
                // Any exception from the checks or deletes is logged and reported as the action
                // text followed by the failure wording and the exception message.
                Log.Write(exc);
                BIMHelper.ShowMessage(string.Format("{0}失败！{1}", actionText, exc.Message));
                return false;
            }
        }

        /// <summary>
        /// 发送删除通知消息
        /// </summary>
        public static void SendDeleteFileNotifyMsg(List<string> deleteFileIds)
        {
            //不发送
            return;

            try
            {
                if (deleteFileIds == null || deleteFileIds.Count == 0)
                {
                    return;
                }

                //key - 待删除文件FileId
                //value -  引用这些文件的用户
                Dictionary<string, List<string>> FileIdUsers = new Dictionary<string, List<string>>();

                //发送删除通知消息
                DataSet ds = DataUtility.GetXrefFileRefUsers(deleteFileIds, ref FileIdUsers);

                Dictionary<string, List<string>> userFileNames = new Dictionary<string, List<string>>();

                foreach (string fileId in FileIdUsers.Keys)
                {
                    DataRow[] rows = ds.Tables[0].Select("File_Id = " + fileId);
                    if (rows.Length == 0)
                    {
                        continue;
                    }

                    List<string> users = FileIdUsers[fileId];

                    //删除文件消息
                    string msg = string.Format("在“{0}-{1}”项目中，删除了一个您参照引用的文件。", BIMDesignPanel.Instance.PrjName.Text, rows[0]["file_path"]);

                    foreach (string userId in users)
                    {
                        if (!userFileNames.ContainsKey(userId))
                            userFileNames[userId] = new List<string>();
                        userFileNames[userId].Add(msg);
                    }
                }

                foreach (string userId in userFileNames.Keys)
                {
                    List<string> msgs = userFileNames[userId];
                    //发送的消息内容
                    if (msgs.Count == 1)
                    {
                        IMService.SendEZXaiMessage(userId, WebService.s_UserName + " 执行了删除操作, " + msgs[0] + "， 该文件不可用，请从“我的项目”中移除。");
                    }
                    else
                    {
                        List<string> list = new List<string>();
                        list.Add(WebService.s_UserName + " 执行了删除操作, 有如下参照文件被删除，引用此文件的文件，不可用，请从“我的项目”中移除。");
                        list.AddRange(msgs);
                        list.Add("请从“我的项目”中移除这些打开文件");
                        IMService.SendEZXaiMessage(userId, DataUtility.Join(list, "\r\n"));
                    }
                }
            }
            catch (Exception exc)
            {
                Log.Write(exc);
            }
        }
    }
}
