/*
 * Adds child catalogs under the node selected in the design panel's catalog tree, as database
 * records and as folders on disk. Run branches on the runtime type of the command. For AddPhase
 * and AddSpec it lets the user pick names in a selection window, creates them in bulk through the
 * task-based CreateCatalogData overload, which also makes a local folder per name, and then
 * reloads the selected node. Any other instance opens FrmCatalog; when that form closes with OK,
 * it creates one folder, inserts one record and appends one tree node. Folder creation rejects a
 * name already shown by a child of the selected node, compared case-insensitively. Most helpers
 * read the tree's SelectedNode at call time, so they act on whatever node is selected when they
 * run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Commands
{
    public class AddCatalog : BaseCommand
    {
        /// <summary>
        /// 根目录类型
        /// </summary>
        internal static class CatalogType
        {
            internal const int Local = 5;
            internal const int ShareDisk2 = 6;
        }

        public override void Run(object sender)
        {
            // The clicked menu item's text is the action name: it becomes the form title and the
            // prefix of every failure message.
            ToolStripItem btn = sender as ToolStripItem;
            try
            {
                // The selected node is both the parent of the new catalog and the node refreshed
                // afterwards; with nothing selected the command does nothing.
                TreeNode seledNode = Forms.BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;
                if (seledNode == null) return;

                // The task id read from the selected node goes to the bulk phase/spec creation,
                // which creates the catalogs under that task.
                int taskID = BIMHelper.GetTaskId(seledNode);

                // Called before the node's tag is read, so any record this check creates is in
                // place before CatalogDataRow is used as the parent row.
                BIMDesignPanel.Instance.CheckAndCreateShareDiskEmptyRowCatalogs(seledNode);

                //获取目录对应的记录
                BIMDesignPanel.DesignNodeTag tag = seledNode.Tag as SYNEVAN.FenraDex.Forms.BIMDesignPanel.DesignNodeTag;

                #region 建立阶段 建立专业
                //建立阶段 建立专业
                if (this is AddPhase)
                {
                    //根据阶段 获取设计企业的规则

                    /////判断 是否忽略了规则
                    List<string> IgnoredPerm = null;
                    List<string> IgnoredPhases = null;
                    List<string> IgnoredSpecs = null;
                    // The three lists start null, are filled by reference for the selected catalog
                    // id, and are then handed unchanged to the selection window.
                    BaseVersionUtility.GetIgnoredPhases(tag.GetCatalogID(), ref IgnoredPerm, ref IgnoredPhases, ref IgnoredSpecs);
                    // The returned list holds the names the user picked; an empty list skips
                    // creation entirely.
                    List<string> catalogNames = BaseVersionUtility.ShowSelectPhases("请在窗口中选择需要添加的阶段", Size.Empty, false, true, IgnoredPerm, IgnoredPhases, IgnoredSpecs);
                    if (catalogNames.Count > 0)
                    {
                        //根据设计配置规则 初始化 阶段 专业
                        string strMessage = null;
                        List<int> catalogIds = new List<int>();
                        // On success the whole selected node is reloaded rather than adding nodes
                        // one by one, since several catalogs may have been created at once.
                        bool retval = CreateCatalogData(tag.CatalogDataRow, taskID, catalogNames, btn.Text, "ZhuanYe", ref catalogIds, ref strMessage);

                        if (retval)
                        {
                            this.RefreshCatalogTreeNodes();
                        }
                        else
                        {
                            // A false result with an empty message shows nothing;
                            // CreateCatalogData sets the message only when it catches an
                            // exception.
                            if (!string.IsNullOrEmpty(strMessage))
                            {
                                BIMHelper.ShowMessage(btn.Text + "失败；原因是" + strMessage);
                            }
                        }

                    }
                }
                #endregion
                #region 建立专业 建立专业
                //建立专业 建立专业
                else if (this is AddSpec)
                {
                    /////判断 是否忽略了规则
                    List<string> IgnoredPerm = null;
                    List<string> IgnoredPhases = null;
                    List<string> IgnoredSpecs = null;
                    // Same flow as the phase branch, but the ignore lists and the selection window
                    // are for specialities.
                    BaseVersionUtility.GetIgnoredSpecs(tag.GetCatalogID(), ref IgnoredPerm, ref IgnoredPhases, ref IgnoredSpecs);
                    List<string> catalogNames = BaseVersionUtility.ShowSelectSpecs("请在窗口中选择需要添加的专业", Size.Empty, false, true, IgnoredPerm, IgnoredPhases, IgnoredSpecs);
                    if (catalogNames.Count > 0)
                    {
                        //根据阶段 获取设计企业的规则
                        //根据设计配置规则 初始化 阶段 专业
                        string strMessage = null;
                        List<int> catalogIds = new List<int>();
                        // Created under the selected row and task in the same way as phases, with
                        // the same node type and the same refresh on success.
                        bool retval = CreateCatalogData(tag.CatalogDataRow, taskID, catalogNames, btn.Text, "ZhuanYe", ref catalogIds, ref strMessage);

                        if (retval)
                        {
                            this.RefreshCatalogTreeNodes();
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(strMessage))
                            {
                                BIMHelper.ShowMessage(btn.Text + "失败；原因是" + strMessage);
                            }
                        }
                    }
                }
                #endregion
                else
                {
                    // The form is shown non-modally and the work runs in its FormClosing handler,
                    // so Run has already returned, and the handler runs outside this try block.
                    Forms.FrmCatalog frm = new Forms.FrmCatalog();
                    frm.Text = btn.Text;
                    frm.FormClosing += (ss, ee) =>
                    {
                        if (frm.DialogResult == DialogResult.OK)
                        {
                            // The folder is created first; if its name clashes with an existing
                            // child or creation throws, no database record is inserted.
                            bool retval = CreateLocalDirectory(btn.Text, frm.txtName.Text.Trim(), seledNode);
                            if (retval)
                            {
                                int catalogID = -1;
                                string strMessage = null;
                                // The owner comes from the owner box's Tag, not its text, so the
                                // form must have stored the chosen owner there.
                                string owner = frm.txtOwner.Tag.ToString();
                                // One record is inserted under the selected row, and its new id,
                                // returned through catalogID, is used to build just that one tree
                                // node.
                                retval = CreateCatalogData(owner, tag.CatalogDataRow, frm.txtName.Text.Trim(), false, 2, out catalogID, ref strMessage);
                                if (retval)
                                {
                                    this.CreateCatalogTreeNode(catalogID, seledNode);
                                }
                                else
                                {
                                    BIMHelper.ShowMessage(btn.Text + "失败；原因是" + strMessage);
                                }
                            }
                        }
                    };
                    frm.Show();
                }
            }
            catch (Exception exp)
            {
                // Any exception in the synchronous part is logged and reported with the action
                // name; btn.Text is used here too.
                Log.Write(exp);
                BIMHelper.ShowMessage(string.Format("{0}失败；原因是{1}", btn.Text, exp.Message));
            }

        }

        /// <summary>
        /// 创建目录
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="pRow"></param>
        /// <param name="catalogName"></param>
        /// <param name="catalogID"></param>
        /// <param name="strMessage"></param>
        /// <returns></returns>
        public bool CreateCatalogData(string owner, DataRow pRow, string catalogName, bool isVirtual, int isLocal, out int catalogID, ref string strMessage)
        {
            // The selected row supplies the parent id and phase level that the new child inherits.
            int parent_id = Convert.ToInt32(pRow["CATALOG_ID"]);
            // Nothing is caught in this overload, so exceptions from the insert reach the caller;
            // the bool result, the new id and any message come back exactly as
            // DataUtility.InsertCatalogData sets them.
            int level_star_phase = Convert.ToInt32(pRow["LEVEL_STAR_PHASE"]);

            //获取是否存在记录   区分阶段 专业 使用 node_type 区分
            string considitionStr = null;
            bool retval = DataUtility.InsertCatalogData(owner, WebService.s_Proj_id, parent_id, level_star_phase, considitionStr, catalogName, null, isVirtual, isLocal, out catalogID, ref strMessage);
            return retval;
        }

        /// <summary>
        /// 专门创建阶段专业
        /// </summary>
        /// <param name="pRow"></param>
        /// <param name="pTaskID"></param>
        /// <param name="catalogNames"></param>
        /// <param name="actionName"></param>
        /// <param name="strMessage"></param>
        /// <returns></returns>
        public bool CreateCatalogData(DataRow pRow, int pTaskID, List<string> catalogNames, string actionName, string nodeType, ref List<int> catalogIds, ref string strMessage)
        {
            try
            {
                int pcatalogid = Convert.ToInt32(pRow["CATALOG_ID"]);
                // BaseVersionUtility.CreateBIMCatalogs creates the records under the parent
                // catalog and task; its returned list only decides whether folders are made.
                List<string> newDirs = BaseVersionUtility.CreateBIMCatalogs(pcatalogid, pTaskID, nodeType, catalogNames);
                // Once at least one catalog was created, a folder is made for every requested
                // name, not just the entries in newDirs. Each folder goes under the currently
                // selected node, and a name clash only shows a message and does not make this
                // method fail.
                if (newDirs.Count > 0)
                {
                    ////创建专业的本地目录
                    foreach (string catalog in catalogNames)
                    {
                        this.CreateLocalDirectory(actionName, catalog);
                    }
                }
                // Returns true even when no catalog was created, so Run still refreshes the node.
                return true;
            }
            catch (Exception exp)
            {
                Log.Write(exp);
                // Only this path sets strMessage, which Run uses to decide whether to show a
                // failure.
                strMessage = exp.Message;
                return false;
            }

        }
        /// <summary>
        /// 创建目录-安全生产补充专用
        /// </summary>
        /// <param name="pRow"></param>
        /// <param name="catalogName"></param>
        /// <param name="catalogID"></param>
        /// <param name="strMessage"></param>
        /// <returns></returns>
        public bool CreateCatalogData(string owner, DataRow pRow, string catalogName, bool isVirtual, int isLocal, string nodeType, string taskRowGuid, string taskId, out int catalogID, ref string strMessage)
        {
            // Unlike the project-based overload, the parent id is passed as a string and the task
            // id comes from the parent row's TASK_ID column.
            string parent_id = pRow["CATALOG_ID"].ToString();
            int task_id = Convert.ToInt32(pRow["TASK_ID"]);
            int level_star_phase = Convert.ToInt32(pRow["LEVEL_STAR_PHASE"]);

            ///用于安全生产  重名可以接受
            bool retval = DataUtility.InsertCatalogData(owner, parent_id, task_id, level_star_phase, nodeType, catalogName, taskRowGuid, isVirtual, false, taskId, isLocal, out catalogID, ref strMessage);

            return retval;
        }
        /// <summary>
        /// 创建目录节点 创建完目录先调用本方法进行目录关联的相关操作
        /// </summary>
        /// <param name="catalogID"></param>
        public void CreateCatalogTreeNode(int catalogID)
        {
            // Uses whichever node is selected at call time; the two-argument overload does the
            // work.
            TreeNode pCatalogNode = Forms.BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;
            this.CreateCatalogTreeNode(catalogID, pCatalogNode);

        }

        /// <summary>
        /// 刷新节点
        /// </summary>
        public void RefreshCatalogTreeNodes()
        {
            TreeNode pCatalogNode = Forms.BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;
            // Reloading the selected node's children and expanding it makes newly created catalogs
            // visible in the tree.
            Forms.BIMDesignPanel.Instance.ReflashNode(pCatalogNode);
            pCatalogNode.Expand();
        }
        public void CreateCatalogTreeNode(int catalogID, TreeNode pCatalogNode)
        {
            string strMessage = null;
            // The new catalog is read back by id; if the query returns a null set or no rows, no
            // tree node is added and no message is shown.
            DataSet dset = DataUtility.GetCatalogData(catalogID, ref strMessage);
            if (dset != null && dset.Tables[0].Rows.Count > 0)
            {
                //获取CATALOG的值
                BIMDesignPanel.Instance.CreateCatalogTreeNode(pCatalogNode, dset.Tables[0].Rows[0]);
            }
        }

        /// <summary>
        /// 创建本地目录文件夹
        /// </summary>
        public bool CreateLocalDirectory(string btnText, string directoryName)
        {
            // Resolves the parent as the tree's current selection.
            TreeNode pCatalogNode = Forms.BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;
            return this.CreateLocalDirectory(btnText, directoryName, pCatalogNode);
        }
        /// <summary>
        /// 创建本地目录文件夹
        /// </summary>
        public bool CreateLocalDirectory(string btnText, string directoryName, TreeNode pCatalogNode)
        {
            try
            {
                // The folder path is the node's directory joined with the new name.
                string dir_path = BIMDesignPanel.Instance.GetDirectoryPath(pCatalogNode);
                string localPath = System.IO.Path.Combine(dir_path, directoryName);
                // The duplicate test looks at the tree's current selection rather than
                // pCatalogNode and compares display names case-insensitively, so 'Arch' clashes
                // with an existing 'ARCH'.
                if (CheckExistDirectory(directoryName, false))
                {
                    BIMHelper.ShowMessage(string.Format("{0}文件夹重名了，请更换文件夹名称", directoryName));
                    return false;
                }
                // Directory.CreateDirectory also succeeds when the folder already exists on disk,
                // so only names in the tree block creation.
                System.IO.Directory.CreateDirectory(localPath);
                return true;
            }
            catch (Exception exp)
            {
                Log.Write(exp);
                // Errors are shown here and turned into false, so callers only ever see the
                // boolean.
                BIMHelper.ShowMessage(string.Format("{0}失败；原因是{1}", btnText, exp.Message));
                return false;
            }
        }

        /// <summary>
        /// 检测重名的文件夹
        /// </summary>
        /// <param name="directoryName"></param>
        /// <param name="useParent"></param>
        /// <returns></returns>
        public static bool CheckExistDirectory(string directoryName, bool useParent)
        {
            TreeNode pCatalogNode = Forms.BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;
            // With useParent, the siblings of the selected node are searched, or the tree's root
            // nodes when it has no parent; otherwise its children are searched.
            if (useParent)
            {
                if (pCatalogNode.Parent != null)
                {
                    foreach (TreeNode node in pCatalogNode.Parent.Nodes)
                    {
                        // Names come from BIMHelper.GetText, and the first case-insensitive match
                        // ends the search with true.
                        if (BIMHelper.GetText(node).Equals(directoryName, StringComparison.OrdinalIgnoreCase))
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    foreach (TreeNode node in pCatalogNode.TreeView.Nodes)
                    {
                        if (BIMHelper.GetText(node).Equals(directoryName, StringComparison.OrdinalIgnoreCase))
                        {
                            return true;
                        }
                    }
                }

            }
            else
            {
                foreach (TreeNode node in pCatalogNode.Nodes)
                {
                    if (BIMHelper.GetText(node).Equals(directoryName, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
            }
            // False when no node matched, including when the searched collection is empty.
            return false;
        }
    }
}
