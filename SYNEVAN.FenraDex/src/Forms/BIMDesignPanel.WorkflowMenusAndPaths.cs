/*
 * Drives the catalog tree's context menus, node paths and reloads, data-page forms and the
 * workflow check flow. PrepareDataNodeMenu rebuilds the data-node menu each time:
 * RemoveWorkflowMenuItems clears the previous workflow entries before AddWorkflowMenuItems appends
 * new ones, so the two must run in that order. Path helpers chain GetFilePath → GetDirectoryPath →
 * GetTreeNodePath → GetFtpPath, choosing between project-tab and share-disk modes. Check items are
 * submitted through an OnlineCheck whose SaveCompleted event, or a direct call, reaches a callback
 * such as OnWorkflowCheckSubmitted or OnFileCheckItemsSubmitted, with the OnlineCheck as sender.
 * The shared state is contextMenuStrip1, the single reused page form m_PageForm and the selection
 * of CatalogTreeView.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms
{
    public partial class BIMDesignPanel : UserControl
    {
        /// <summary>
        /// Every item of contextMenuStrip1 is reset to visible and enabled, then Modify and Delete
        /// are narrowed by the parent page's ViewPermission and the row check, and one item per
        /// workflow of the page's table is appended. The selected node is expected to be a data
        /// node whose parent is a page node, since the parent's tag must supply PageDataRow and the
        /// node's tag PrjDataViewRow.
        /// </summary>
        private void PrepareDataNodeMenu()
        {
            TreeNode selectedNode = CatalogTreeView.SelectedNode;
            if (selectedNode == null) return;
            ContextMenuStrip nodeMenu = selectedNode.ContextMenuStrip;
            // Only the menu held in contextMenuStrip1 is prepared here. A node carrying any other menu returns
            // without changes.
            if (nodeMenu != contextMenuStrip1) return;
            // Without this removal each opening would append another separator and a duplicate set
            // of workflow items to the same menu.
            RemoveWorkflowMenuItems();
            // The reset is needed because earlier openings may have disabled items, and the
            // permission steps below only ever turn items off.
            foreach (ToolStripItem item in contextMenuStrip1.Items)
            {
                item.Visible = true;
                item.Enabled = true;
            }
            DesignNodeTag dataTag = selectedNode.Tag as DesignNodeTag;
            // The table name comes from the parent page's row; the data node's own tag only
            // supplies the row checked for permission.
            DesignNodeTag pageTag = selectedNode.Parent.Tag as DesignNodeTag;
            string tableName = pageTag.PageDataRow["TableName"].ToString();
            ModifyDataMenuItem.Enabled = pageTag.ViewPermission.ModifyEnabled;
            DeleteDataMenuItem.Enabled = pageTag.ViewPermission.DeleteEnabled;
            // A failed row check overrides page permission: Modify and Delete both end disabled
            // even when ViewPermission allows them, and the same flag disables every workflow item
            // added below.
            bool hasRowPermission = Permission.CheckRowPermission(dataTag.PrjDataViewRow);
            if (!hasRowPermission)
            {
                DeleteDataMenuItem.Enabled = false;
                ModifyDataMenuItem.Enabled = false;
            }
            DataSet workflows = DataService.GetDataWorkflow(tableName);
            AddWorkflowMenuItems(workflows, hasRowPermission);
        }

        /// <summary>
        /// Walks upward from the given node, the node itself included, and returns the first node
        /// whose tag has a PageDataRow, or null once the root is passed with no match. Example: for
        /// a data node under a page node, the data node's tag has no PageDataRow, so the parent is
        /// returned. Each node visited must carry a DesignNodeTag, since its tag is read without a
        /// null check.
        /// </summary>
        private TreeNode GetPageNode(TreeNode treeNode)
        {
            for (TreeNode node = treeNode; node != null; node = node.Parent)
            {
                DesignNodeTag tag = node.Tag as DesignNodeTag;
                if (tag.PageDataRow != null)
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// Nothing is added when workflows is null or its first table has no rows; otherwise one
        /// separator, then one item per row. Each name starts with "WorkflowMenu_", the prefix
        /// RemoveWorkflowMenuItems matches, so all of them are cleared on the next preparation.
        /// Example: a row with flow_id 7 and flow_name "Review" gives an item named WorkflowMenu_7,
        /// with text Review and Tag "7".
        /// </summary>
        private void AddWorkflowMenuItems(DataSet workflows, bool enabled)
        {
            if (workflows != null && workflows.Tables[0].Rows.Count > 0)
            {
                ToolStripSeparator separator = new ToolStripSeparator();
                separator.Name = "WorkflowMenu_Separator";
                contextMenuStrip1.Items.Add(separator);
                foreach (DataRow row in workflows.Tables[0].Rows)
                {
                    ToolStripMenuItem menuItem = new ToolStripMenuItem();
                    menuItem.Name = string.Format("WorkflowMenu_{0}", row["flow_id"]);
                    menuItem.Text = string.Format("{0}", row["flow_name"]);
                    // The flow id is kept as a string in Tag; WorkflowMenuItem_Click reads it back
                    // to create the workflow instance.
                    menuItem.Tag = Convert.ToString(row["flow_id"]);
                    menuItem.Click += new EventHandler(WorkflowMenuItem_Click);
                    menuItem.Enabled = enabled;
                    contextMenuStrip1.Items.Add(menuItem);
                }
            }
        }

        /// <summary>
        /// Starts a workflow for the selected data node: the flow id comes from the clicked item's
        /// Tag and the DataID from the node's PrjDataViewRow. On success the new instance is opened
        /// by the name and id CreateWfInstance returns; on failure the error text it returns is
        /// shown.
        /// </summary>
        private void WorkflowMenuItem_Click(object sender, EventArgs e)
        {
            string error = null;
            ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
            string workflowID = menuItem.Tag.ToString();
            DesignNodeTag dataTag = CatalogTreeView.SelectedNode.Tag as DesignNodeTag;
            string dataID = dataTag.PrjDataViewRow["DataID"].ToString();
            // The log entry is written before the instance is created, so it is recorded whether
            // or not creation succeeds.
            DataUtility.AddCadLog(menuItem.Text, "", ref error);
            int instanceID = -1;
            string instanceName = null;
            bool created = FlowService.CreateWfInstance(workflowID, dataID, out instanceID, out instanceName, out error);
            if (created)
            {
                FlowService.OpenWorkflowItem(instanceName, instanceID, false, true, null);
            }
            else
            {
                BIMHelper.ShowMessage(error);
            }
        }

        private void RemoveWorkflowMenuItems()
        {
            // Matches are collected first and removed afterwards, because removing from contextMenuStrip1.Items
            // while enumerating it would break the foreach.
            List<ToolStripItem> workflowItems = new List<ToolStripItem>();
            foreach (ToolStripItem item in contextMenuStrip1.Items)
            {
                // The match ignores case, so the separator named WorkflowMenu_Separator is removed
                // along with the flow items.
                if (item.Name.StartsWith("WorkflowMenu_", StringComparison.OrdinalIgnoreCase))
                {
                    workflowItems.Add(item);
                }
            }
            foreach (ToolStripItem item in workflowItems)
            {
                contextMenuStrip1.Items.Remove(item);
            }
        }

        /// <summary>
        /// A null node gives false; otherwise the result is whether the node's tag carries a
        /// FileDataRow, so the tag must be a DesignNodeTag.
        /// </summary>
        public static bool CheckIsFileNode(TreeNode node)
        {
            if (node == null)
            {
                return false;
            }
            DesignNodeTag tag = node.Tag as DesignNodeTag;
            return tag.FileDataRow != null;
        }

        /// <summary>
        /// File nodes resolve through the same tree path as catalog nodes, so this returns exactly
        /// what GetDirectoryPath returns.
        /// </summary>
        public string GetFilePath(TreeNode fileTreeNode)
        {
            return GetDirectoryPath(fileTreeNode);
        }

        /// <summary>
        /// Joins the project directory from BIMProjectPanel.Instance.PrjInitInfo with the relative
        /// path from GetTreeNodePath. Example: directory D:\Proj and tree path P1\Design\a.dwg give
        /// D:\Proj\P1\Design\a.dwg. Path.Combine returns the second part alone if it is rooted.
        /// </summary>
        public string GetDirectoryPath(TreeNode catalogTreeNode)
        {
            if (catalogTreeNode == null)
            {
                return null;
            }
            string treeNodePath = GetTreeNodePath(catalogTreeNode);
            return Path.Combine(BIMProjectPanel.Instance.PrjInitInfo.Directory, treeNodePath);
        }

        public string GetFtpPath(string filepath)
        {
            return BIMHelper.GetFtpPath(filepath);
        }

        /// <summary>
        /// In project-tab mode a backslash-separated path is built; in share-disk mode the
        /// directory part of the node's Name is returned; in neither mode the result is null.
        /// Project-tab mode is tested first, so it wins when both flags are set.
        /// </summary>
        public string GetFtpPath(TreeNode treeNode)
        {
            if (treeNode == null)
            {
                return null;
            }
            if (BIMHelper.ShowProjectTab)
            {
                string fullPath = null;
                // The TreeView check comes first because TreeNode.FullPath throws when the node
                // belongs to no tree. FullPath holds a backslash when the node has a parent under
                // the default separator or its text holds one, so nested and detached nodes are
                // resolved from their database rows.
                if (treeNode.TreeView == null || treeNode.FullPath.Contains("\\"))
                {
                    DesignNodeTag tag = treeNode.Tag as DesignNodeTag;
                    if (tag.FileDataRow != null)
                    {
                        int fileID = tag.GetFileID();
                        fullPath = DataUtility.GetFileFullPath(fileID);
                    }
                    else if (tag.CatalogDataRow != null)
                    {
                        int catalogID = tag.GetCatalogID();
                        fullPath = DataUtility.GetCatalogFullPath(catalogID);
                    }
                    else
                    {
                        // Nodes with neither a file nor a catalog row fall back to their text. A
                        // detached node cannot use FullPath, so BIMHelper.GetText supplies it.
                        fullPath = treeNode.TreeView == null ? BIMHelper.GetText(treeNode) : treeNode.FullPath;
                    }
                    return BIMHelper.CheckFileFullPath(fullPath);
                }
                // The path is built by prepending ancestor by ancestor, so it reads from the
                // outermost non-virtual node down. A virtual node adds neither its text nor a
                // separator.
                StringBuilder pathBuilder = new StringBuilder();
                if (!BIMHelper.IsVirtualNode(treeNode))
                {
                    pathBuilder.Append(BIMHelper.GetText(treeNode));
                }
                for (TreeNode parent = treeNode.Parent; parent != null; parent = parent.Parent)
                {
                    if (!BIMHelper.IsVirtualNode(parent))
                    {
                        pathBuilder.Insert(0, "\\");
                        pathBuilder.Insert(0, BIMHelper.GetText(parent));
                    }
                }
                string path = pathBuilder.ToString();
                return BIMHelper.CheckFileFullPath(path);
            }
            if (BIMHelper.IsShareDiskMode)
            {
                // The node's Name is treated as a path, and Path.GetDirectoryName drops its last
                // segment. Example: Name \\srv\p\A\b.dwg gives \\srv\p\A.
                return Path.GetDirectoryName(treeNode.Name);
            }
            return null;
        }

        /// <summary>
        /// In project-tab mode PrjNameForDirectory is prefixed to the FTP path with a backslash.
        /// Example: P1 and Design\a.dwg give P1\Design\a.dwg, and a null FTP path gives just P1\.
        /// In share-disk mode the node's Name is returned unchanged; in neither mode, null.
        /// </summary>
        public string GetTreeNodePath(TreeNode treeNode)
        {
            if (BIMHelper.ShowProjectTab)
            {
                StringBuilder pathBuilder = new StringBuilder();
                string ftpPath = GetFtpPath(treeNode);
                pathBuilder.Append(ftpPath);
                pathBuilder.Insert(0, "\\");
                pathBuilder.Insert(0, PrjNameForDirectory);
                return pathBuilder.ToString();
            }
            if (BIMHelper.IsShareDiskMode)
            {
                return treeNode.Name;
            }
            return null;
        }

        /// <summary>
        /// Walks upward from the given node, itself included, and reloads the first node whose
        /// catalog node type is "SpecCatalog". Nothing is reloaded when no such node is found.
        /// </summary>
        public void ReflashSpecNode(TreeNode reflashNode)
        {
            for (TreeNode node = reflashNode; node != null; node = node.Parent)
            {
                DesignNodeTag tag = node.Tag as DesignNodeTag;
                if (tag.GetCatalogNodeType() == "SpecCatalog")
                {
                    ReflashNode(node);
                    return;
                }
            }
        }

        public void ReflashNode(string treepath)
        {
            ReflashNode(treepath, false, false);
        }

        /// <summary>
        /// loadWhileNull is passed through to GetTreeNodeByPath. The reload goes through Instance
        /// rather than this control, and a path that finds no node does nothing.
        /// </summary>
        public void ReflashNode(string treepath, bool loadWhileNull, bool expend)
        {
            TreeNode node = GetTreeNodeByPath(treepath, loadWhileNull);
            if (node != null)
            {
                Instance.ReflashNode(node, expend);
            }
        }

        /// <summary>
        /// This one-argument form expands after reloading, while the string-path form passes false.
        /// </summary>
        public void ReflashNode(TreeNode reflashNode)
        {
            ReflashNode(reflashNode, true);
        }

        /// <summary>
        /// Spec catalog nodes refresh their team users first. Non-file nodes are collapsed and
        /// their children rebuilt by CreateChildCatalogTreeView, using a synthesized single left
        /// click at 0,0 as the click arguments it takes. File nodes go to ReflashFileNode instead.
        /// </summary>
        public void ReflashNode(TreeNode reflashNode, bool expend)
        {
            if (reflashNode != null)
            {
                DesignNodeTag tag = reflashNode.Tag as DesignNodeTag;
                if (tag != null && tag.IsSpecCatalog)
                {
                    tag.RefreshTeamUsers();
                }
                if (tag.FileDataRow == null)
                {
                    reflashNode.Collapse();
                    TreeNodeMouseClickEventArgs args = new TreeNodeMouseClickEventArgs(reflashNode, MouseButtons.Left, 1, 0, 0);
                    CreateChildCatalogTreeView(args.Node, args, true, true, false, expend);
                }
                else
                {
                    ReflashFileNode(reflashNode);
                }
            }
        }

        /// <summary>
        /// Rebuilds the selected node the way ReflashNode does for a catalog node, always
        /// expanding. Unlike ReflashNode it skips the team-user refresh and the file-node branch,
        /// and any exception is swallowed with no message or log.
        /// </summary>
        public void ReflashSelectedNode()
        {
            try
            {
                TreeNode selectedNode = CatalogTreeView.SelectedNode;
                if (selectedNode == null) return;
                selectedNode.Collapse();
                TreeNodeMouseClickEventArgs args = new TreeNodeMouseClickEventArgs(selectedNode, MouseButtons.Left, 1, 0, 0);
                CreateChildCatalogTreeView(args.Node, args, true, true, false, true);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reloads the work-area root found by GetWorkAreaRootNode; ReflashNode does nothing if
        /// that is null.
        /// </summary>
        public void ReflashWorkAreaNode(TreeNode treeNode)
        {
            TreeNode workAreaRootNode = GetWorkAreaRootNode(treeNode);
            ReflashNode(workAreaRootNode);
        }

        private void ShowPageNode(TreeNode node)
        {
            DesignNodeTag tag = node.Tag as DesignNodeTag;
            if (tag.PageDataRow != null)
            {
                ShowPageForm(true, node);
            }
        }

        /// <summary>
        /// One shared form, m_PageForm, is reused for every page. With createForm true a new one is
        /// made only when none exists or it was disposed; a reused form keeps its earlier title.
        /// Tag records the node shown, so showing the same node again returns without calling Show,
        /// and a different node replaces Tag and shows the form. With createForm false nothing is
        /// created, so the call acts only on an existing form.
        /// </summary>
        private void ShowPageForm(bool createForm, TreeNode pageNode)
        {
            DesignNodeTag tag = pageNode.Tag as DesignNodeTag;
            if (tag.PageDataRow == null)
            {
                return;
            }
            if (createForm)
            {
                if (m_PageForm == null || m_PageForm.IsDisposed)
                {
                    m_PageForm = new BaseForm();
                    m_PageForm.Text = pageNode.Text;
                    // The FormClosed handler is attached only when a form is created, so each form
                    // instance gets it once.
                    m_PageForm.FormClosed += new FormClosedEventHandler(_vbForm_FormClosed);
                }
            }
            if (m_PageForm == null)
            {
                return;
            }
            if (m_PageForm.Tag == pageNode)
            {
                return;
            }
            m_PageForm.Tag = pageNode;
            m_PageForm.Show();
        }

        /// <summary>
        /// A page form opens only when dcx is set and the selection came from the mouse or
        /// keyboard. Selections made in code arrive as TreeViewAction.Unknown and open nothing.
        /// </summary>
        private void CatalogTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (dcx)
            {
                if (e.Action == TreeViewAction.ByMouse || e.Action == TreeViewAction.ByKeyboard)
                {
                    ShowPageNode(e.Node);
                }
            }
        }

        private void ViewPageMenuItem_Click(object sender, EventArgs e)
        {
            TreeNode selectedNode = CatalogTreeView.SelectedNode;
            ShowPageNode(selectedNode);
        }

        /// <summary>
        /// Both refresh items end in ReflashSelectedNode through RefreshSelectedMenuItem_Click.
        /// </summary>
        private void RefreshMenuItem_Click(object sender, EventArgs e)
        {
            RefreshSelectedMenuItem_Click(sender, e);
        }

        /// <summary>
        /// The selected node is the page node. GetForeignKey relates the master data id to the
        /// page's table: keyColumn names the page-row column whose value fills foreignKey in the
        /// new record. After an add, OnPageDataAdded reloads the page node.
        /// </summary>
        private void AddDataMenuItem_Click(object sender, EventArgs e)
        {
            TreeNode pageNode = CatalogTreeView.SelectedNode;
            if (pageNode == null) return;
            DesignNodeTag pageTag = pageNode.Tag as DesignNodeTag;
            string tableName = pageTag.PageDataRow["TableName"].ToString();
            string masterDataID = BIMHelper.MasterDataID;
            string keyColumn = null;
            string foreignKey = null;
            DataService.GetForeignKey(masterDataID, tableName, out keyColumn, out foreignKey);
            string keyValue = pageTag.PageDataRow[keyColumn].ToString();
            DataService.OpenAddForm(pageNode.Text, tableName, foreignKey, keyValue, null, (s, args) => OnPageDataAdded(pageNode));
        }

        /// <summary>
        /// The parent page node supplies the table name and the form title. The primary-key column
        /// is looked up per table and its value read from the data node's row. Opening and
        /// modifying differ only in editMode, and closing the form reloads the parent page through
        /// OnDataFormClosed.
        /// </summary>
        private void OpenDataForm(TreeNode dataNode, bool editMode)
        {
            if (dataNode == null) return;
            DesignNodeTag pageTag = dataNode.Parent.Tag as DesignNodeTag;
            string tableName = pageTag.PageDataRow["TableName"].ToString();
            string primaryKey = DataService.GetPrimaryKey(tableName);
            DesignNodeTag dataTag = dataNode.Tag as DesignNodeTag;
            string dataID = dataTag.PrjDataViewRow[primaryKey].ToString();
            DataService.OpenDataForm(dataNode.Parent.Text, tableName, dataID, editMode, null, (s, args) => OnDataFormClosed(dataNode));
        }

        private void OpenDataMenuItem_Click(object sender, EventArgs e)
        {
            TreeNode selectedNode = CatalogTreeView.SelectedNode;
            if (selectedNode == null) return;
            OpenDataForm(selectedNode, false);
        }

        private void ModifyDataMenuItem_Click(object sender, EventArgs e)
        {
            TreeNode selectedNode = CatalogTreeView.SelectedNode;
            if (selectedNode == null) return;
            OpenDataForm(selectedNode, true);
        }

        private void RefreshSelectedMenuItem_Click(object sender, EventArgs e)
        {
            ReflashSelectedNode();
        }

        /// <summary>
        /// The key is found the same way as in OpenDataForm. After a Yes answer and a successful
        /// DeleteDataView, only the node is removed from the tree, with no reload. A failure shows
        /// the returned error, and a No answer changes nothing.
        /// </summary>
        private void DeleteDataMenuItem_Click(object sender, EventArgs e)
        {
            TreeNode selectedNode = CatalogTreeView.SelectedNode;
            if (selectedNode == null) return;
            DesignNodeTag pageTag = selectedNode.Parent.Tag as DesignNodeTag;
            string tableName = pageTag.PageDataRow["TableName"].ToString();
            string primaryKey = DataService.GetPrimaryKey(tableName);
            DesignNodeTag dataTag = selectedNode.Tag as DesignNodeTag;
            string dataID = dataTag.PrjDataViewRow[primaryKey].ToString();
            DialogResult result = BIMHelper.ShowQuestion("Delete the selected data?");
            if (result == DialogResult.Yes)
            {
                string error = null;
                bool deleted = DataService.DeleteDataView(tableName, dataID, out error);
                if (deleted)
                {
                    selectedNode.Remove();
                }
                else
                {
                    BIMHelper.ShowMessage(error);
                }
            }
        }

        /// <summary>
        /// Works whether sender is the menu itself or one of its items, reached through the item's
        /// Owner. A menu named CatalogContextMenu with no SourceControl maps to CatalogTreeView;
        /// otherwise the SourceControl is used if it is a TreeView, else null. A sender of any
        /// other type gives null, which callers here dereference at once.
        /// </summary>
        private TreeView GetSourceTreeView(object sender)
        {
            TreeView treeView = null;
            if (sender is ContextMenuStrip)
            {
                ContextMenuStrip menu = sender as ContextMenuStrip;
                if (menu.SourceControl == null && menu.Name.Equals("CatalogContextMenu", StringComparison.OrdinalIgnoreCase))
                {
                    treeView = CatalogTreeView;
                }
                else
                {
                    treeView = menu.SourceControl as TreeView;
                }
            }
            else if (sender is ToolStripItem)
            {
                ToolStripItem item = sender as ToolStripItem;
                ContextMenuStrip menu = item.Owner as ContextMenuStrip;
                if (menu.SourceControl == null && menu.Name.Equals("CatalogContextMenu", StringComparison.OrdinalIgnoreCase))
                {
                    treeView = CatalogTreeView;
                }
                else
                {
                    treeView = menu.SourceControl as TreeView;
                }
            }
            return treeView;
        }

        /// <summary>
        /// Same as the five-argument form, with no completion callback.
        /// </summary>
        public void OpenWorkflowItem(string menutext, TreeNode taskNode, bool isOpenForm, int direction)
        {
            OpenWorkflowItem(menutext, taskNode, isOpenForm, direction, null);
        }

        /// <summary>
        /// When DataUtility reports the task completed, the OnlineCheck's own TaskNode, not the
        /// taskNode argument, is removed if it is still in a tree, and wfCompleted then runs.
        /// Exceptions are only logged; one thrown before wfCompleted keeps it from running.
        /// </summary>
        private void RemoveCompletedWfTask(TreeNode taskNode, int wfTaskID, OnlineCheck onlineCheck, MethodInvoker wfCompleted)
        {
            try
            {
                bool completed = DataUtility.CheckWfTaskCompleted(wfTaskID);
                if (completed)
                {
                    // The TreeView check skips a node that is already detached from its tree.
                    if (onlineCheck.TaskNode != null && onlineCheck.TaskNode.TreeView != null)
                    {
                        onlineCheck.TaskNode.Remove();
                    }
                    if (wfCompleted != null)
                    {
                        wfCompleted();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }

        /// <summary>
        /// Check items are submitted first; OnWorkflowCheckSubmitted then either opens the task
        /// form or checks completion at once. A null task node does nothing.
        /// </summary>
        public void OpenWorkflowItem(string menutext, TreeNode taskNode, bool isOpenForm, int direction, MethodInvoker wfCompleted)
        {
            if (taskNode == null) return;
            SubmitWfCheckItems(menutext, taskNode, (s, args) => OnWorkflowCheckSubmitted(s, taskNode, isOpenForm, direction, wfCompleted));
        }

        public void SubmitWfCheckItems(string menutext, TreeNode taskNode, EventHandler callback)
        {
            SubmitWfCheckItems(menutext, taskNode, null, callback);
        }

        /// <summary>
        /// There are three routes. With no task node and a real-time check file, the info is saved
        /// and the callback runs on SaveCompleted. A design task, or no task without real-time
        /// checking, calls the callback at once. Any other task saves first and calls back on
        /// SaveCompleted. The callback's sender is always the OnlineCheck.
        /// </summary>
        public void SubmitWfCheckItems(string menutext, TreeNode taskNode, TreeNode fileNode, EventHandler callback)
        {
            try
            {
                bool isRealTimeCheck = false;
                OnlineCheck onlineCheck = new OnlineCheck(taskNode, fileNode);
                if (taskNode == null)
                {
                    string filePath = GetFilePath(fileNode);
                    isRealTimeCheck = CADExt.ECheckPoint.IsRealTimeCheckFile(filePath);
                }
                // The handler is subscribed before SaveOnlineCheckInfo is called, so a
                // SaveCompleted raised during that call still reaches the callback.
                onlineCheck.SaveCompleted += (s, args) => OnOnlineCheckSaved(onlineCheck, callback);
                if (isRealTimeCheck)
                {
                    onlineCheck.SaveOnlineCheckInfo();
                }
                else
                {
                    DesignNodeTag taskTag = taskNode == null ? null : taskNode.Tag as DesignNodeTag;
                    // When taskNode is null, taskTag is null too, but the short-circuit keeps it
                    // from being dereferenced.
                    bool isDesignTask = taskNode == null || BIMHelper.IsDeignWfTask(taskTag.WFTaskDataRow);
                    if (isDesignTask)
                    {
                        if (callback != null)
                        {
                            // Design tasks, and a file with no task that is no real-time check,
                            // skip saving check items and go straight to the callback, passing
                            // the OnlineCheck as sender.
                            callback(onlineCheck, EventArgs.Empty);
                        }
                    }
                    else
                    {
                        onlineCheck.SaveOnlineCheckInfo();
                    }
                }
            }
            catch (Exception ex)
            {
                // Cancellation is recognised only by message text: an exception whose message is
                // exactly "Cancelled", in any casing, ends silently without a log.
                if (string.Equals(ex.Message, "Cancelled", StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }
                BIMHelper.ShowMessage(string.Format("{0} failed: {1}", menutext, ex.Message));
                Log.Write(ex);
            }
        }

        /// <summary>
        /// A node is returned only when, if asked, the file has changed, both the task row and the
        /// file node are found, and the task is unfinished, not a design task and an ECheck flow
        /// task; otherwise null. A TaskState above 20 sets isFinished, and a missing TaskState
        /// column leaves it false. Example: TaskState 30 gives null.
        /// </summary>
        public TreeNode GetChangedWfFileNode(string dwgFilePath, bool checkChanged)
        {
            if (checkChanged)
            {
                bool changed = GetWfFileChanged(dwgFilePath);
                if (!changed)
                {
                    return null;
                }
            }
            DataRow wfTaskRow = GetWfTaskRow(dwgFilePath);
            TreeNode wfFileNode = GetWfFileNode(dwgFilePath);
            if (wfFileNode == null || wfTaskRow == null)
            {
                return null;
            }
            bool isDesignTask = BIMHelper.IsDeignWfTask(wfTaskRow);
            bool isFinished = wfTaskRow.Table.Columns.Contains("TaskState") ? Convert.ToInt32(wfTaskRow["TaskState"]) > 20 : false;
            if (isFinished || isDesignTask || !BIMHelper.IsECheckFlowTask(wfTaskRow))
            {
                return null;
            }
            return wfFileNode;
        }

        public void SubmitWfCheckItems(TreeNode fileNode)
        {
            SubmitWfCheckItems(fileNode, false);
        }

        /// <summary>
        /// For a file in CatalogTreeView the task node stays null and the path comes from
        /// GetFilePath; that null task node sends the core method down the real-time check test.
        /// Files in other trees take their task node and task file path instead. The submit item's
        /// text prefixes any error, and OnFileCheckItemsSubmitted saves the drawing when
        /// saveAfterSubmit is true.
        /// </summary>
        public void SubmitWfCheckItems(TreeNode fileNode, bool saveAfterSubmit)
        {
            string wfFilePath = null;
            TreeNode taskNode = null;
            if (fileNode.TreeView == CatalogTreeView)
            {
                wfFilePath = GetFilePath(fileNode);
            }
            else
            {
                taskNode = BIMHelper.GetWfTaskNode(fileNode);
                wfFilePath = GetWfTaskFilePath(fileNode);
            }
            SubmitWfCheckItems(SubmitCheckItemsMenuItem.Text, taskNode, fileNode, (s, args) => OnFileCheckItemsSubmitted(s, wfFilePath, saveAfterSubmit));
        }

        /// <summary>
        /// The file is shown first; its check items are then shown through OnWorkflowFileShown
        /// using the task tag captured here.
        /// </summary>
        private void ShowWorkflowFileMenuItem_Click(object sender, EventArgs e)
        {
            TreeNode fileNode = GetSourceTreeView(sender).SelectedNode;
            TreeNode taskNode = BIMHelper.GetWfTaskNode(fileNode);
            DesignNodeTag taskTag = taskNode.Tag as DesignNodeTag;
            ShowWorkflowFile(fileNode, () => OnWorkflowFileShown(fileNode, taskTag));
        }

        /// <summary>
        /// In project-tab mode the file id comes from WFFileDataRow, with DBNull read as 0, and an
        /// empty full path throws. Roots are tested by text prefix, in the order work, built, xref,
        /// check. Work and built paths return unchanged. An xref path is replaced by its source
        /// file's path when GetFromFileID is positive, and kept otherwise. A check path has its
        /// prefix swapped for the work root's text: roots Check and Work turn Check\A\b.dwg into
        /// Work\A\b.dwg. Share-disk mode asks FileService, and neither mode gives null.
        /// </summary>
        private string GetWfFileSourcePath(TreeNode fileNode)
        {
            string filePath = null;
            DesignNodeTag fileTag = fileNode.Tag as DesignNodeTag;
            if (BIMHelper.ShowProjectTab)
            {
                TreeNode workRootNode = GetWorkRootNode();
                TreeNode checkRootNode = GetCheckRootNode();
                TreeNode builtRootNode = GetBuiltRootNode();
                TreeNode xrefRootNode = GetXRefRootNode();
                int fileID = Convert.ToInt32(fileTag.WFFileDataRow["FileID"] == DBNull.Value ? (object)0 : fileTag.WFFileDataRow["FileID"]);
                filePath = DataUtility.GetFileFullPath(fileID);
                if (string.IsNullOrEmpty(filePath))
                {
                    throw new Exception(string.Format("The path of file {0} was not found.", fileID));
                }
                if (workRootNode != null && filePath.StartsWith(workRootNode.Text))
                {
                    return filePath;
                }
                if (builtRootNode != null && filePath.StartsWith(builtRootNode.Text))
                {
                    return filePath;
                }
                if (xrefRootNode != null && filePath.StartsWith(xrefRootNode.Text))
                {
                    int fromFileID = DataUtility.GetFromFileID(fileID);
                    if (fromFileID > 0)
                    {
                        filePath = DataUtility.GetFileFullPath(fromFileID);
                        if (string.IsNullOrEmpty(filePath))
                        {
                            throw new Exception(string.Format("The path of source file {0} was not found.", fromFileID));
                        }
                    }
                }
                else if (checkRootNode != null && filePath.StartsWith(checkRootNode.Text))
                {
                    if (workRootNode != null)
                    {
                        filePath = workRootNode.Text + filePath.Substring(checkRootNode.Text.Length);
                    }
                }
            }
            else if (BIMHelper.IsShareDiskMode)
            {
                filePath = FileService.GetShareDiskFilePath(fileNode);
            }
            return filePath;
        }

        private void SubmitCheckItemsMenuItem_Click(object sender, EventArgs e)
        {
            TreeNode fileNode = GetSourceTreeView(sender).SelectedNode;
            SubmitWfCheckItems(fileNode);
        }

        /// <summary>
        /// The design item shows for design tasks. Check shows for non-design ECheck tasks when the
        /// tree allows it, and submit for ECheck tasks that are non-design, unfinished and verify
        /// tasks. Design lock shows for unfinished ECheck design tasks outside share-disk mode.
        /// Example: in local-disk mode with the file locked by someone else, lock hides, design
        /// shows and toolStripSeparator1 is left as it was.
        /// </summary>
        private void WfFileMenu_Opening(object sender, CancelEventArgs e)
        {
            TreeNode fileNode = GetSourceTreeView(sender).SelectedNode;
            TreeNode taskNode = BIMHelper.GetWfTaskNode(fileNode);
            DesignNodeTag fileTag = fileNode.Tag as DesignNodeTag;
            DesignNodeTag taskTag = taskNode.Tag as DesignNodeTag;
            bool checkEnabled = true;
            // The tree's Tag counts only when its exact type is bool; any other Tag leaves
            // checking enabled.
            if (fileNode.TreeView.Tag != null && fileNode.TreeView.Tag.GetType() == typeof(bool))
            {
                checkEnabled = Convert.ToBoolean(fileNode.TreeView.Tag);
            }
            bool isDesignTask = BIMHelper.IsDeignWfTask(taskTag.WFTaskDataRow);
            bool isFinished = taskTag.WFTaskDataRow.Table.Columns.Contains("TaskState") ? Convert.ToInt32(taskTag.WFTaskDataRow["TaskState"]) > 20 : false;
            bool isECheckTask = BIMHelper.IsECheckFlowTask(taskTag.WFTaskDataRow);
            bool isVerifyTask = BIMHelper.IsVerifyWfTask(taskTag.WFTaskDataRow);
            bool designVisible = isDesignTask;
            bool checkVisible = isECheckTask && checkEnabled && !isDesignTask;
            bool submitVisible = isECheckTask && !isDesignTask && !isFinished && isVerifyTask;
            bool designLockVisible = isECheckTask && isDesignTask && !isFinished && !BIMHelper.IsShareDiskMode;
            // The lock query runs only when the lock item would already show and the row has a
            // non-DBNull FileID; its answer then replaces the flag.
            if (BIMHelper.IsLocalDiskMode && designLockVisible && fileTag.WFFileDataRow.Table.Columns.Contains("FileID") && fileTag.WFFileDataRow["FileID"] != DBNull.Value)
            {
                designLockVisible = DataUtility.CheckIsFileLockedByCurrentUser(Convert.ToInt32(fileTag.WFFileDataRow["FileID"]));
            }
            ShowWorkflowFileMenuItem.Visible = designVisible;
            DesignLockMenuItem.Visible = designLockVisible;
            // toolStripSeparator1 is hidden when neither design item shows. It is never made visible again here.
            if (!designVisible && !designLockVisible)
            {
                toolStripSeparator1.Visible = false;
            }
            RevCheckMenuItem.Visible = checkVisible;
            SubmitCheckItemsMenuItem.Visible = submitVisible;
            // toolStripSeparator2 is hidden when neither check nor submit shows, following the same one-way rule.
            if (!checkVisible && !submitVisible)
            {
                toolStripSeparator2.Visible = false;
            }
            // The locate item is added after all visibility is settled.
            AddLocateMenuItem(sender);
        }

        /// <summary>
        /// An existing local file is returned as is, with downloaded left false. Otherwise it is
        /// downloaded by its task file id under a progress dialog: success sets downloaded to true,
        /// and failure shows the error and returns null. The using block disposes the progress
        /// dialog before the message appears.
        /// </summary>
        private string DownloadWfTaskFile(TreeNode fileNode, out bool downloaded)
        {
            downloaded = false;
            string error = null;
            string filePath = GetWfTaskFilePath(fileNode);
            if (!File.Exists(filePath))
            {
                bool success = false;
                BIMFile bimFile = new BIMFile("WfTaskFile");
                DesignNodeTag fileTag = fileNode.Tag as DesignNodeTag;
                string fileID = BIMHelper.GetWfTaskFileID(fileTag.WFFileDataRow);
                using (Progress progress = new Progress(bimFile.DownloadStep, "Downloading " + fileNode.Text + "..."))
                {
                    success = bimFile.Download(progress, fileID, filePath, ref error);
                }
                if (success)
                {
                    downloaded = true;
                }
                else
                {
                    BIMHelper.ShowMessage("Download failed: " + error);
                    return null;
                }
            }
            return filePath;
        }
            #region 数据页与校审的回调
        /// <summary>
        /// 新增数据后刷新页节点
        /// </summary>
        private void OnPageDataAdded(TreeNode pageNode)
        {
            // The one-argument ReflashNode expands the page after reloading.
            ReflashNode(pageNode);
        }

        /// <summary>
        /// 数据窗口关闭后刷新所在的页节点
        /// </summary>
        private void OnDataFormClosed(TreeNode dataNode)
        {
            // A node no longer under a parent gets no reload.
            if (dataNode.Parent != null)
            {
                ReflashNode(dataNode.Parent);
            }
        }

        /// <summary>
        /// 校审意见提交后：需要时打开流程任务，任务完成后移除任务节点
        /// </summary>
        private void OnWorkflowCheckSubmitted(object sender, TreeNode taskNode, bool isOpenForm, int direction, MethodInvoker wfCompleted)
        {
            // The sender is the OnlineCheck passed on by SubmitWfCheckItems, and it is forwarded
            // so RemoveCompletedWfTask can remove its TaskNode. With isOpenForm the completion
            // check runs through the callback given to FlowService.OpenWorkflowItem; otherwise it
            // runs at once.
            OnlineCheck onlineCheck = sender as OnlineCheck;
            DesignNodeTag taskTag = taskNode.Tag as DesignNodeTag;
            int wfTaskID = taskTag.GetWorkItemID();
            if (isOpenForm)
            {
                FlowService.OpenWorkflowItem(taskNode.Text, wfTaskID, false, false, (s, e) => RemoveCompletedWfTask(taskNode, wfTaskID, onlineCheck, wfCompleted));
            }
            else
            {
                RemoveCompletedWfTask(taskNode, wfTaskID, onlineCheck, wfCompleted);
            }
        }

        /// <summary>
        /// 在线校审信息保存后继续
        /// </summary>
        private void OnOnlineCheckSaved(OnlineCheck onlineCheck, EventHandler callback)
        {
            // Passes the OnlineCheck as sender, matching the direct call in SubmitWfCheckItems, so
            // callbacks see the same sender type on every route.
            if (callback != null)
            {
                callback(onlineCheck, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 校审点提交后，按需保存图纸
        /// </summary>
        private void OnFileCheckItemsSubmitted(object sender, string wfFilePath, bool saveAfterSubmit)
        {
            // Saves only when asked and the path captured at submit time is not empty.
            if (saveAfterSubmit && !string.IsNullOrEmpty(wfFilePath))
            {
                CADExt.CadUtility.Save(wfFilePath);
            }
        }
        /// <summary>
        /// 流程文件打开后显示其校审点
        /// </summary>
        private void OnWorkflowFileShown(TreeNode fileNode, DesignNodeTag taskTag)
        {
            // Uses the work item id from the task tag captured when the menu item was clicked.
            ShowWfCheckItems(fileNode, taskTag.GetWorkItemID(), false);
        }
        #endregion
    }
}
