/*
 * Builds and refreshes the design panel's catalog tree: on expansion or refresh,
 * CreateChildCatalogTreeView queries child catalogs, entity rows, files and page rows for a node
 * and turns each row into a TreeNode through the CreateXxxTreeNode helpers. Workflow list nodes
 * instead get one node per workflow task, and expanding a task node loads its drawing files
 * through CreateWFBoxTaskFile. Child-bearing nodes get an empty placeholder child so the expand
 * glyph appears, and the first real child added removes it. In share-disk mode the tree is also
 * synced with the local directory: missing folders and files are added with ID 0 rows, vanished
 * ones are pruned, and CheckAndCreateShareDiskEmptyRowCatalogs later creates server records for
 * them, root first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms
{
    public partial class BIMDesignPanel : UserControl
    {
        /// <summary>
        /// Re-reads the WFSubject setting on every get and stores it in the static
        /// s_WfTaskNodeField, falling back to the CPName column when the setting is empty;
        /// CreateWorkflowTaskNode reads this column of each task row as the node text.
        /// </summary>
        public static string WfTaskNodeField
        {
            get
            {
                s_WfTaskNodeField = BIMConfig.GetBIMValue("WFSubject");
                if (string.IsNullOrEmpty(s_WfTaskNodeField))
                {
                    s_WfTaskNodeField = "CPName";
                }
                return s_WfTaskNodeField;
            }
        }


        /// <summary>
        /// Data view ID of the workflow task list; when empty, OpenWorkFlowList returns null and
        /// LoadWFBoxTask leaves the workflow list node with no children.
        /// </summary>
        public static string WFBoxDataID
        {
            get
            {
                return BIMConfig.GetBIMValue("EWAPDWFTaskList");
            }
        }
        public static string WFBoxDataID2
        {
            get
            {
                return BIMConfig.GetBIMValue("EWAPDWFTaskList2");
            }
        }

        /// <summary>
        /// Returns null when no workflow view is configured; otherwise sorts the first table's
        /// default view by IssueTime, newest first, so LoadWFBoxTask adds task nodes in that order.
        /// </summary>
        public static DataSet OpenWorkFlowList()
        {
            if (string.IsNullOrEmpty(WFBoxDataID))
            {
                return null;
            }
            DataSet ds = DataService.OpenDataView(WFBoxDataID);
            if (ds.Tables.Count > 0)
            {
                ds.Tables[0].DefaultView.Sort = "IssueTime desc";
            }
            return ds;
        }

        /// <summary>
        /// The empty placeholder child gives the task node an expand glyph; expanding it reaches
        /// CreateChildCatalogTreeView, which sees WFTaskDataRow and calls CreateWFBoxTaskFile. With
        /// NotShowWfFiles set no placeholder is added, which matches CreateWFBoxTaskFile showing no
        /// files in that case.
        /// </summary>
        public TreeNode CreateWorkflowTaskNode(DataRow workitemrow)
        {
            TreeNode wfnode = new TreeNode();
            if (!NotShowWfFiles)
            {
                wfnode.Nodes.Add("");
            }
            wfnode.Text = workitemrow[WfTaskNodeField].ToString();
            wfnode.ImageKey = "WFTask";
            wfnode.SelectedImageKey = wfnode.ImageKey;
            DesignNodeTag tag = new DesignNodeTag(wfnode);
            tag.WFTaskDataRow = workitemrow;
            return wfnode;
        }

        /// <summary>
        /// Clears the node's children first, so each reload replaces the task list instead of
        /// appending to it; rows are taken from the sorted default view, not the raw row order.
        /// </summary>
        private void LoadWFBoxTask(TreeNode node)
        {
            node.Nodes.Clear();
            DataSet ds = OpenWorkFlowList();
            if (ds != null)
            {
                foreach (DataRowView dr in ds.Tables[0].DefaultView)
                {
                    TreeNode wfnode = CreateWorkflowTaskNode(dr.Row);
                    node.Nodes.Add(wfnode);
                }
            }
        }

        //加载共享平台文件夹下的子项目
        internal void CreateChildCatalogTreeView(TreeNode node, EventArgs e, bool checkPermission, bool userReflash, bool searching, bool expend, TreeViewAction action)
        {
            // Captures the node text before loading because the loading steps may change it; the
            // finally block puts it back if it differs.
            string oldText = BIMHelper.GetText(node);
            bool isBeginUpdate = false;
            TreeView tv = node.TreeView;
            // When expanding, the node is selected first, so the SelectedNode-based work in
            // ResetMenuPermision acts on this node.
            if (expend)
            {
                tv.SelectedNode = node;
            }
            DesignNodeTag dnt = node.Tag as DesignNodeTag;
            if (dnt == null)
            {
                return;
            }
            Point p = tv.PointToClient(System.Windows.Forms.Cursor.Position);
            TreeNode nodea = tv.GetNodeAt(p);
            bool isCurrentNode = (nodea == node);
            try
            {
                // Server data is fetched only on the first expansion or on a user refresh;
                // LoadShareDiskCatalogAndFiles below still runs on every call, so local share-disk
                // items are merged in each time.
                bool bBeenExpand = WasBeenExpand(node);
                if (!bBeenExpand || userReflash)
                {
                    // These early returns skip all loading but still run the finally block, which
                    // restores text and may reset menus.
                    if (BIMProjectPanel.Instance.PrjInitInfo == null)
                    {
                        return;
                    }
                    string projectGuid = BIMProjectPanel.Instance.PrjInitInfo.PrjGuid;
                    if (string.IsNullOrEmpty(projectGuid))
                    {
                        return;
                    }
                    string userID = UserID;
                    if (dnt.CatalogDataRow != null || dnt.PageDataRow != null)
                    {
                        // A page node has no catalog row, so its catalog ID comes from the nearest
                        // ancestor with one, or -1 when none is found.
                        int iCatlogID = dnt.CatalogDataRow != null ? Convert.ToInt32(dnt.CatalogDataRow["CatlogNodeID"].ToString()) : FindParentCatlogIDOfAllowEmptyRow(node);
                        // A catalog of type WorkFlowListView lists workflow tasks instead of
                        // sub-catalogs and files.
                        if (dnt.CatalogDataRow != null && dnt.CatalogDataRow["NodeType"].ToString() == "WorkFlowListView")
                        {
                            LoadWFBoxTask(node);
                        }
                        else
                        {
                            // Tab is -1 unless the node carries a page row with a TabID.
                            int tab = dnt.PageDataRow != null ? Convert.ToInt32(dnt.PageDataRow["TabID"].ToString()) : -1;
                            string errorMsg = null;
                            DataSet ds = null;
                            // Share-disk mode and the plot, built and user-archive areas read the
                            // catalog list by ID only; multi-tab nodes and all other nodes use
                            // project, user and business scoped queries, the latter also passing
                            // m_ReflashType.
                            if (BIMHelper.IsShareDiskMode2 || dnt.IsPlotArea || dnt.IsBuiltArea || dnt.IsUserArcArea)
                            {
                                ds = DataUtility.GetCatalogList3(iCatlogID);
                            }
                            else if (CheckIsMultiTabNode(node))
                            {
                                ds = DataUtility.GetMultiTabChildrenCatalogNodes(projectGuid, userID, BizGuid, iCatlogID, tab, ref errorMsg);
                            }
                            else
                            {
                                ds = DataUtility.GetDwgChildrenCatalog(projectGuid, userID, m_ReflashType, BizGuid, iCatlogID, tab, ref errorMsg);
                            }
                            if (ds == null)
                            {
                                TreeNode rootnode = GetRootNode(node);
                                // No message is shown when the query fails for a node under the
                                // m_ShortcutNode root; the load just stops.
                                if (!(rootnode == m_ShortcutNode))
                                {
                                    BIMHelper.ShowMessage("查询子目录失败，空指针。错误信息:" + errorMsg);
                                }
                                return;
                            }
                            // The flag is set just before BeginUpdate so the finally block calls
                            // EndUpdate exactly when BeginUpdate ran, including after the early
                            // returns further down.
                            isBeginUpdate = true;
                            tv.BeginUpdate();
                            node.Nodes.Clear();
                            DataTable dt = null; DataTable dt1 = null;
                            // Tables are recognised by their columns, not by position: the catalog
                            // table has CatlogTitle, CatlogNodeID and FullSeqNo, the entity table
                            // has EntityMainField, EntityCode and FullSeqNo; when several tables
                            // match, the last one wins.
                            foreach (DataTable table in ds.Tables)
                            {
                                if (table.Columns.Contains("CatlogTitle") && table.Columns.Contains("CatlogNodeID") && table.Columns.Contains("FullSeqNo"))
                                {
                                    dt = table;
                                }
                                if (table.Columns.Contains("EntityMainField") && table.Columns.Contains("EntityCode") && table.Columns.Contains("FullSeqNo"))
                                {
                                    dt1 = table;
                                }
                            }
                            if (dt != null)
                            {
                                // The catalog table is kept on the tag as SubCatalogs before the
                                // rows are turned into nodes.
                                dnt.SubCatalogs = dt;
                                foreach (DataRow dr in dt.Rows)
                                {
                                    // Rows whose SeqNo is -1 get no tree node.
                                    if (dr["SeqNo"].ToString() == "-1")
                                    {
                                    }
                                    else
                                    {
                                        TreeNode catalogNode = null;
                                        // An existing direct child with the same title is reused
                                        // and only gets the new data row, so a refresh keeps
                                        // expanded sub-nodes.
                                        CreateCatalogTreeNode(node, dr, out catalogNode);
                                    }
                                }
                            }//构造目录树。 
                            if (dt1 != null)
                            {
                                foreach (DataRow dr in dt1.Rows)
                                {
                                    CreateEntityCatalogTreeNode(node, dr);
                                }
                            }//构造目录树。 
                            // Files are loaded only under catalog nodes; in ownfile mode the query
                            // is scoped to the current user and business, otherwise it is by
                            // catalog ID only.
                            if (dnt.CatalogDataRow != null)
                            {
                                DataSet dsFile = null;
                                if (m_ReflashType == "ownfile")
                                {
                                    dsFile = DataUtility.GetFileData2(projectGuid, userID, iCatlogID, userID, BizGuid, ref errorMsg);
                                }
                                else
                                {
                                    dsFile = DataUtility.GetFileData2(iCatlogID);
                                }
                                // On failure the catalogs added above stay in the tree; EndUpdate
                                // still runs in the finally block.
                                if (dsFile == null)
                                {
                                    BIMHelper.ShowMessage("查询子图纸失败，空指针。错误信息:" + errorMsg);
                                    return;
                                }
                                // SubFiles holds the file table so share-disk loading can later
                                // build rows with the same schema.
                                dnt.SubFiles = dsFile.Tables[0];
                                // File nodes are added by WorkID then FileDate, both descending,
                                // and SortByUserLastSort may then reorder the node's children.
                                dsFile.Tables[0].DefaultView.Sort = "WorkID desc,FileDate desc";
                                foreach (DataRowView drv in dsFile.Tables[0].DefaultView)
                                {
                                    CreateFileTreeNode(node, drv.Row);
                                }
                                UserSortHelper.SortByUserLastSort(node);
                            }
                            // Page rows come from BIMHelper.GetPageData, which also returns the
                            // column holding each page's display text.
                            if (dnt.PageDataRow != null)
                            {
                                LoadColDwgFileData(dnt.PageDataRow);
                                string pageColumn = null;
                                DataSet dsPage = BIMHelper.GetPageData(dnt.PageDataRow, BizGuid, out pageColumn);
                                if (dsPage != null && dsPage.Tables.Count > 0)
                                {
                                    foreach (DataRow pageRow in dsPage.Tables[0].Rows)
                                    {
                                        CreateNewProjectPageNode(node, pageRow, pageColumn);
                                    }
                                }
                            }
                        }
                        if (expend && !node.IsExpanded)
                        {
                            node.Expand();
                        }
                    }
                    else if (dnt.WFTaskDataRow != null)
                    {
                        CreateWFBoxTaskFile(node);
                    }
                }
                // Merges local share-disk folders and files not yet in the tree; it does nothing
                // outside share-disk mode or for nodes without a catalog row.
                LoadShareDiskCatalogAndFiles(node);
            }
            catch (Exception exception)
            {
                // When called from a cancellable expand event, the expansion is cancelled so a
                // node that failed to load does not open.
                if (e is TreeViewCancelEventArgs)
                {
                    (e as TreeViewCancelEventArgs).Cancel = true;
                }
                Log.Write(exception);
                BIMHelper.ShowMessage("创建子节点时发生异常:" + exception.Message);
            }
            finally
            {
                // Skipped when the panel has been disposed during loading, so its controls and the
                // tree are not touched.
                if (!IsDisposed)
                {
                    if (oldText != BIMHelper.GetText(node))
                    {
                        node.Text = oldText;
                    }
                    if (isBeginUpdate)
                    {
                        tv.EndUpdate();
                    }
                    if (dnt != null && dnt.PrjDataViewRow != null)
                    {
                        LoadColDwgFileData(node.Parent);
                    }
                    if (dnt != null && dnt.PageDataRow != null)
                    {
                        LoadColDwgFileData(node);
                    }
                    // A page node's view permission is computed once and cached on its tag.
                    if (dnt != null && dnt.PageDataRow != null && dnt.ViewPermission == null)
                    {//记录自身单元格的权限。
                        dnt.ViewPermission = Permission.GetPermission(dnt.PageDataRow);
                    }
                    if (checkPermission)
                    {
                        ResetMenuPermision(node);
                    }
                }
                GC.Collect();
            }
        }

        /// <summary>
        /// Share-disk pruning runs first, so nodes whose local folder or file is gone are removed
        /// before the menu states are set and before file project IDs are recorded from the
        /// remaining nodes.
        /// </summary>
        private void ResetMenuPermision(TreeNode node)
        {
            CheckShareDiskNodeEmptyRows(node, false);

            CheckPrjMenuPermision();

            LoadSelectedOrAllFileData();

            CheckCatalogAndFileMenuPermision();
        }

        /// <summary>
        /// 区域菜单（“···”）的筛选项只在树中有对应根目录时可用
        /// </summary>
        private void CheckPrjMenuPermision()
        {
            // Each filter item's enabled state follows a flag set elsewhere, per the summary above
            // when the matching root exists in the tree.
            CollabOnlyMenuItem.Enabled = m_bFlag1;
            HideXrefRootMenuItem.Enabled = m_bFlag2;
            HideCheckRootsMenuItem.Enabled = m_bFlag3;
        }

        /// <summary>
        /// 记录文件所属项目：选中文件时记录该文件，选中目录时记录其下所有文件
        /// </summary>
        private void LoadSelectedOrAllFileData()
        {
            // Nothing happens when no node is selected.
            TreeNode selectedNode = CatalogTreeView.SelectedNode;
            if (selectedNode == null) return;
            DesignNodeTag tag = selectedNode.Tag as DesignNodeTag;
            if (tag != null && tag.FileDataRow != null)
            {
                SetFileProjID(GetDirectoryPath(selectedNode));
                return;
            }
            // Only direct children are visited; files in deeper sub-catalogs are not recorded.
            foreach (TreeNode fileNode in selectedNode.Nodes)
            {
                DesignNodeTag fileTag = fileNode.Tag as DesignNodeTag;
                if (fileTag != null && fileTag.FileDataRow != null)
                {
                    SetFileProjID(GetDirectoryPath(fileNode));
                }
            }
        }
        /// <summary>
        /// These overloads default createEmptyChild to true and insertIndex to -1, which means
        /// append at the end.
        /// </summary>
        public void CreateCatalogTreeNode(TreeNode parentNode, DataRow dr)
        {
            TreeNode node = null;
            CreateCatalogTreeNode(parentNode, dr, out node, true, -1);
        }
        public void CreateCatalogTreeNode(TreeNode parentNode, DataRow dr, out TreeNode catalogNode)
        {
            CreateCatalogTreeNode(parentNode, dr, out catalogNode, true, -1);
        }
        public void CreateCatalogTreeNode(TreeNode parentNode, DataRow dr, out TreeNode catalogNode, bool createEmptyChild)
        {
            CreateCatalogTreeNode(parentNode, dr, out catalogNode, createEmptyChild, -1);
        }
        public
          void CreateCatalogTreeNode(TreeNode parentNode, DataRow dr, out TreeNode catalogNode, bool createEmptyChild, int insertIndex)
        {
            // A lone child with empty text and no tag is the expand placeholder; it is removed
            // before real children are added.
            if (parentNode.Nodes.Count == 1 && parentNode.Nodes[0].Tag == null && parentNode.Nodes[0].Text == string.Empty)
            {
                parentNode.Nodes.Clear();
            }

            catalogNode = null;
            string catalogText = null;
            // The title comes from CatlogTitle, else EntityMainField, and stays null when the row
            // has neither column.
            if (dr.Table.Columns.Contains("CatlogTitle"))
            {
                catalogText = dr["CatlogTitle"].ToString();
            }
            else if (dr.Table.Columns.Contains("EntityMainField"))
            {
                catalogText = dr["EntityMainField"].ToString();
            }
            // In share-disk mode a catalog with this fixed title gets no tree node; its local
            // folder under the parent path is deleted and catalogNode stays null.
            if (string.Equals(catalogText, "共享平台数据", StringComparison.OrdinalIgnoreCase) && BIMHelper.IsShareDiskMode2)
            {
                try
                {
                    string path = GetFilePath(parentNode);
                    string dir = Path.Combine(path, "共享平台数据");
                    FileService.DeleteDirectory(dir);
                }
                catch
                {
                }
            }
            else
            {
                // The parent check keeps only a direct child; a match elsewhere in the tree leads
                // to a new node.
                catalogNode = GetChildTreeNode(parentNode, catalogText);
                if (catalogNode != null && catalogNode.Parent == parentNode)
                {
                    DesignNodeTag tag1 = catalogNode.Tag as DesignNodeTag;
                    if (tag1 != null)
                    {
                        // The existing node keeps its children and state; only its data row is
                        // replaced, so later reads see the refreshed values.
                        tag1.CatalogDataRow = dr;
                    }
                }
                else
                {
                    catalogNode = new TreeNode();
                    catalogNode.Text = catalogText;
                    DesignNodeTag tag = null;

                    // Catalog rows get a DesignNodeTag; entity rows (EntityCode) store the raw
                    // DataRow as the tag, so DesignNodeTag casts on such nodes give null.
                    if (dr.Table.Columns.Contains("CatlogNodeID"))
                    { 
                        tag = new DesignNodeTag(catalogNode);
                        tag.CatalogDataRow = dr;
                        catalogNode.Tag = tag;
                    }
                    else if (dr.Table.Columns.Contains("EntityCode"))
                    {
                        catalogNode.Tag = dr;
                    }

                    string imageKey = GetImageKey(dr, "catalog");
                    catalogNode.ImageKey = imageKey;
                    catalogNode.SelectedImageKey = imageKey; 

                    // The placeholder lets the new catalog be expanded, which triggers its own
                    // lazy load.
                    if (createEmptyChild)
                    {
                        catalogNode.Nodes.Add("");
                    }
                    if (insertIndex > -1)
                    {
                        parentNode.Nodes.Insert(insertIndex, catalogNode);
                    }
                    else
                    {
                        parentNode.Nodes.Add(catalogNode);
                    }
                    // Context menus are attached only to nodes in the main catalog tree, not to
                    // nodes built in other tree views.
                    if (parentNode.TreeView == CatalogTreeView)
                    {
                        catalogNode.ContextMenuStrip = CatalogNodeContextMenu;
                    }
                    if (tag != null)
                    {
                        tag.ShowTeamUsers();
                    }
                }
            }
        }

        //取节点的图片索引
        private string GetImageKey(DataRow dr, string defKey)
        {
            // A non-empty NodeIco value, upper-cased, replaces the default key; a row with an
            // empty NodeIco keeps the default.
            string imageKey = defKey;
            if (dr.Table.Columns.Contains("NodeIco"))
            {
                string imageKey2 = dr["NodeIco"].ToString().ToUpper();
                if (!string.IsNullOrEmpty(imageKey2))
                {
                    imageKey = imageKey2;
                }
            }
            else if (dr.Table.Columns.Contains("FullSeqNo") || dr.Table.Columns.Contains("FullPath"))
            {
                string seq = null;
                if (dr.Table.Columns.Contains("FullSeqNo"))
                {
                    seq = dr["FullSeqNo"].ToString();
                }
                string path = dr.Table.Columns.Contains("FullPath") ? (dr["FullPath"].ToString()) : null;
                int a = 0; int b = 0; int.TryParse(seq, out a); int.TryParse(seq, out b); imageKey = (a + b).ToString();
            }
            return imageKey;
        }

        /// <summary>
        /// Entity nodes always get a placeholder and store the entity row as PageDataRow, so
        /// expanding one takes the page branch of CreateChildCatalogTreeView, reading its TabID and
        /// loading page nodes.
        /// </summary>
        private void CreateEntityCatalogTreeNode(TreeNode parentNode, DataRow dr)
        {
            string imageKey = GetImageKey(dr, "catalog");
            TreeNode entityNode = new TreeNode();
            entityNode.Nodes.Add("");
            entityNode.Text = dr["DwgName"].ToString();
            entityNode.ImageKey = imageKey;
            entityNode.SelectedImageKey = imageKey;
            string attachFileID = dr["ArcAttachFileID"].ToString();
            // Entities with an attached archive file get the ArchiveEntityContextMenu menu; all others get EntityContextMenu.
            if (!string.IsNullOrEmpty(attachFileID))
            {
                entityNode.ContextMenuStrip = ArchiveEntityContextMenu;
            }
            else
            {
                entityNode.ContextMenuStrip = EntityContextMenu;
            }
            DesignNodeTag tag = new DesignNodeTag(entityNode);
            tag.PageDataRow = dr;
            entityNode.Tag = tag;
            parentNode.Nodes.Add(entityNode);
        }


        /// <summary>
        /// Under catalogs of type 2 or 8, ownfile mode keeps only files created by the current user
        /// and othersfile mode drops them; any other mode keeps all. Example: in ownfile mode, a
        /// row with CreatedBy of another user adds no node.
        /// </summary>
        public void CreateFileTreeNode(TreeNode parentNode, DataRow dr)
        {
            TreeNode fileNode = null;
            string type = dr["CreatedBy"].ToString();
            DesignNodeTag tag = parentNode.Tag as DesignNodeTag;
            if (tag.GetCatalogType() == 2 || tag.GetCatalogType() == 8)
            {
                if (string.Equals(m_ReflashType, "ownfile", StringComparison.OrdinalIgnoreCase))
                {
                    if (type != WebService.s_UserID)
                    {
                        return;
                    }
                }
                else if (string.Equals(m_ReflashType, "othersfile", StringComparison.OrdinalIgnoreCase))
                {
                    if (type == WebService.s_UserID)
                    {
                        return;
                    }
                }
            }
            CreateFileTreeNode(parentNode, dr, out fileNode);
        }
        /// <summary>
        /// Hidden files are skipped and fileNode is returned as null.
        /// </summary>
        public void CreateFileTreeNode(TreeNode parentNode, DataRow dr, out TreeNode fileNode)
        {
            fileNode = null;
            string filename = null;
            if (BIMHelper.CheckIsFileHidden(dr))
            {
                return;
            }
            if (dr.Table.Columns.Contains("FileName"))
            {
                filename = dr["FileName"].ToString();
            }
            else if (dr.Table.Columns.Contains("FileAttName"))
            {
                filename = dr["FileAttName"].ToString();
            }

            // A same-name child is reused and only its data row is replaced; a reused node whose
            // tag is a raw DataRow is left unchanged.
            fileNode = GetChildTreeNode(parentNode, filename);
            if (fileNode != null)
            {
                if (fileNode.Tag is DesignNodeTag)
                {
                    (fileNode.Tag as DesignNodeTag).FileDataRow = dr;
                }
            }
            else
            {
                fileNode = new TreeNode();

                // Rows with FileID get a DesignNodeTag marked as view data; attachment rows (AID)
                // store the raw row as the tag.
                if (dr.Table.Columns.Contains("FileID"))
                {
                    filename = dr["FileName"].ToString();
                    DesignNodeTag tag = new DesignNodeTag(fileNode);
                    tag.FileDataRow = dr;
                    tag.IsViewDataRow = true;
                    fileNode.Tag = tag;
                }
                else if (dr.Table.Columns.Contains("AID"))
                {
                    filename = dr["FileAttName"].ToString();
                    fileNode.Tag = dr;
                }

                // Removes the expand placeholder before the first real file is added.
                if (parentNode.Nodes.Count == 1 && parentNode.Nodes[0].Tag == null && parentNode.Nodes[0].Text == string.Empty)
                {
                    parentNode.Nodes.Clear();
                }

                string imageKey = BIMHelper.GetFileImageKey(filename);
                // The icon for the file's type is added to the tree's image list when missing, so
                // the image key below resolves.
                BIMHelper.AppendIconWhenNoExist(parentNode.TreeView.ImageList, imageKey);
                fileNode.Text = filename;
                fileNode.ImageKey = imageKey;
                fileNode.SelectedImageKey = imageKey;

                parentNode.Nodes.Add(fileNode);
                // Color is set for every file node, while menus and state are set only in the main
                // catalog tree.
                BIMHelper.SetFileNodeColor(fileNode);
                if (parentNode.TreeView == CatalogTreeView)
                {
                    fileNode.ContextMenuStrip = FileContextMenu;
                    BIMHelper.SetFileNodeState(fileNode);
                }
            }
        }

        // 查找最近的具有CatlogNodeID 标签的父节点的目录ID
        private int FindParentCatlogIDOfAllowEmptyRow(TreeNode node)
        {
            // Walks up from the parent and returns the CatlogNodeID of the first ancestor with a
            // catalog row, or -1 when the walk reaches the root without one.
            for (TreeNode p = node.Parent; p != null; p = p.Parent)
            {
                DesignNodeTag tag = p.Tag as DesignNodeTag;
                if (tag.CatalogDataRow != null)
                {
                    return Convert.ToInt32(tag.CatalogDataRow["CatlogNodeID"].ToString());
                }
            }
            return -1;
        }

        /// <summary>
        /// The page text comes from pageColumn when the row has it; otherwise the text stays empty,
        /// but the node still has a tag, so the placeholder checks elsewhere do not treat it as a
        /// placeholder.
        /// </summary>
        private void CreateNewProjectPageNode(TreeNode node, DataRow dr, string pageColumn)
        {
            TreeNode viewNode = new TreeNode();
            if (dr.Table.Columns.Contains(pageColumn))
            {
                viewNode.Text = dr[pageColumn].ToString();
            }
            viewNode.ImageKey = "Pg";
            viewNode.SelectedImageKey = viewNode.ImageKey;
            viewNode.ContextMenuStrip = contextMenuStrip1;
            DesignNodeTag tag = new DesignNodeTag(viewNode);
            tag.PrjDataViewRow = dr;
            tag.IsViewDataRow = true;
            viewNode.Tag = tag;
            node.Nodes.Add(viewNode);
        }

        /// <summary>
        /// Nodes without a page row are ignored; page rows are passed to the DataRow overload.
        /// </summary>
        private void LoadColDwgFileData(TreeNode node)
        {
            DesignNodeTag tag = node.Tag as DesignNodeTag;
            if (tag.PageDataRow == null) return;
            LoadColDwgFileData(tag.PageDataRow);
        }

        private void LoadColDwgFileData(DataRow pageRow)
        {
        }

    /// <summary>
    /// 显示工作流任务节点的图纸文件。
    /// </summary>
    public void CreateWFBoxTaskFile(TreeNode wfTaskNode)
        {
            // Children are cleared first so repeated expansion does not duplicate file nodes; with
            // NotShowWfFiles the node is left empty and not expanded.
            wfTaskNode.Nodes.Clear();
            if (NotShowWfFiles) return;
            string field = "TaskInstanceID";
            DesignNodeTag tag = wfTaskNode.Tag as DesignNodeTag;
            // Without a TaskInstanceID column no files are loaded, but the node is still expanded.
            if (tag.WFTaskDataRow.Table.Columns.Contains(field))
            {
                string dataid = BIMHelper.GetWFFileDataID(wfTaskNode);
                if (string.IsNullOrEmpty(dataid))
                {
                    return;
                }

                string field1 = "WorkItemInstanceID";
                // The work item instance ID selects the entity class of the task's data, which
                // filters the file view; no class means no files.
                int wfTaskInstanceID = Convert.ToInt32(tag.WFTaskDataRow[field1]);
                string entityClass = DataUtility.GetWfInstanceDataEntity(wfTaskInstanceID);
                if (string.IsNullOrEmpty(entityClass)) return;

                // Single quotes in the class name are doubled so the value stays one quoted
                // literal in the filter.
                string filter = string.Format("EntityClass='{0}'", entityClass.Replace("'", "''"));
                DataSet setList = DataService.OpenDataView(dataid, filter);
                if (setList == null)
                {
                    filter = string.Format("EntityClass='{0}'", entityClass.Replace("'", "''"));
                    setList = DataService.OpenDataView(dataid, filter);
                }

                LoadWFBoxTaskFiles(wfTaskNode, setList);
            }
            wfTaskNode.Expand();
        }
        /// <summary>
        /// 加载工作流任务关联的图纸文件节点。
        /// </summary>
        private void LoadWFBoxTaskFiles(TreeNode node, DataSet ds)
        {
            if (ds == null || ds.Tables.Count == 0)
            {
                return;
            }

            // Rows are sorted by ModifyTime, newest first, only when the first row has a positive
            // EntityID; otherwise the view's own order is used.
            if (ds.Tables[0].Columns.Contains("ModifyTime") && ds.Tables[0].Columns.Contains("EntityID")
                   && ds.Tables[0].Rows.Count > 0 && Convert.ToInt32(ds.Tables[0].Rows[0]["EntityID"]) > 0)
            {
                ds.Tables[0].DefaultView.Sort = "ModifyTime desc";
            }
            // Files are de-duplicated by lower-cased name, falling back to SubFileID when the name
            // is empty, and the first row in view order wins. Example: rows A.dwg then a.DWG give
            // one node, built from the A.dwg row.
            List<string> filenames = new List<string>();

            foreach (DataRowView drv in ds.Tables[0].DefaultView)
            {
                string file = drv.Row["FileName"].ToString().ToLower();
                if (string.IsNullOrEmpty(file))
                {
                    file = drv.Row["SubFileID"].ToString().ToLower();
                }
                if (!filenames.Contains(file))
                {
                    AddWfFileNode(node, drv.Row);
                    filenames.Add(file);
                }
            }
        }
            #region 共享盘模式：本地目录与目录树
        /// <summary>
        /// 共享盘模式下，把本地存在而目录树中还没有的子目录和图纸加到节点下。
        /// 新节点的数据行没有服务器记录（ID 为 0），需要时由 CheckAndCreateShareDiskEmptyRowCatalogs 建立。
        /// </summary>
        public void LoadShareDiskCatalogAndFiles(TreeNode node)
        {
            // Loads both sub-folders and files, and gives new catalog nodes a placeholder child.
            LoadShareDiskCatalogAndFiles(node, true, true, true);
        }

        public void LoadShareDiskCatalogAndFiles(TreeNode node, bool loadCatalogs, bool loadFiles, bool createEmptyChild)
        {
            // Works only in share-disk mode, on nodes with a catalog row, and when the node's
            // local directory exists.
            if (!BIMHelper.IsShareDiskMode2 || node == null)
            {
                return;
            }
            DesignNodeTag tag = node.Tag as DesignNodeTag;
            if (tag == null || tag.CatalogDataRow == null)
            {
                return;
            }
            string dir = GetDirectoryPath(node);
            if (!Directory.Exists(dir))
            {
                return;
            }
            if (loadCatalogs)
            {
                // Each local sub-folder without a same-name child gets a row copied from the
                // parent's catalog row, with ID and FileCount set to 0 and the title columns set
                // to the folder name. Example: a local folder Sub under a catalog with ID 42 gives
                // a node Sub whose row has ID 0, marking it as having no server record yet.
                foreach (string subDir in Directory.GetDirectories(dir))
                {
                    string name = Path.GetFileName(subDir);
                    if (GetChildTreeNode(node, name) != null)
                    {
                        continue;
                    }
                    DataRow row = tag.CatalogDataRow.Table.NewRow();
                    row.ItemArray = tag.CatalogDataRow.ItemArray;
                    SetShareDiskRowValue(row, "ID", 0);
                    SetShareDiskRowValue(row, "FileCount", 0);
                    SetShareDiskRowValue(row, "Title", name);
                    SetShareDiskRowValue(row, "CatlogTitle", name);
                    SetShareDiskRowValue(row, "Catalog_Name", name);
                    TreeNode catalogNode;
                    CreateCatalogTreeNode(node, row, out catalogNode, createEmptyChild);
                }
            }
            // Files are added only after the server file list set SubFiles, since its schema is
            // used for the new rows.
            if (loadFiles && tag.SubFiles != null)
            {
                foreach (string file in Directory.GetFiles(dir))
                {
                    string name = Path.GetFileName(file);
                    if (GetChildTreeNode(node, name) != null)
                    {
                        continue;
                    }
                    // NewRow only creates a row with the table's schema; the row is not added to
                    // SubFiles.
                    DataRow row = tag.SubFiles.NewRow();
                    SetShareDiskRowValue(row, "ID", 0);
                    SetShareDiskRowValue(row, "CatalogID", tag.GetCatalogID());
                    SetShareDiskRowValue(row, "FileName", name);
                    SetShareDiskRowValue(row, "FileAttName", name);
                    SetShareDiskRowValue(row, "FileCountInPage", 0);
                    // CreatedBy is the current user, so under ownfile mode these local files pass
                    // the creator filter in CreateFileTreeNode and under othersfile mode they are
                    // dropped.
                    SetShareDiskRowValue(row, "CreatedBy", WebService.s_UserID);
                    CreateFileTreeNode(node, row);
                }
            }
        }

        /// <summary>
        /// Columns missing from the row's table are skipped, so one routine serves catalog and file
        /// tables with different schemas.
        /// </summary>
        private static void SetShareDiskRowValue(DataRow row, string column, object value)
        {
            if (row.Table.Columns.Contains(column))
            {
                row[column] = value;
            }
        }

        /// <summary>
        /// 共享盘模式下，移除本地已不存在的子目录和图纸节点
        /// </summary>
        internal void CheckShareDiskNodeEmptyRows(TreeNode node, bool showMsg)
        {
            if (!BIMHelper.IsShareDiskMode2 || node == null)
            {
                return;
            }
            // The children are copied first because ExistsShareDiskNode may remove nodes, and
            // changing node.Nodes while iterating it directly would throw.
            List<TreeNode> children = new List<TreeNode>();
            foreach (TreeNode child in node.Nodes)
            {
                children.Add(child);
            }
            foreach (TreeNode child in children)
            {
                ExistsShareDiskNode(child, showMsg, true);
            }
        }

        /// <summary>
        /// 共享盘模式下，为节点及其上级中还没有服务器记录的目录建立目录记录
        /// </summary>
        public void CheckAndCreateShareDiskEmptyRowCatalogs(TreeNode node)
        {
            if (!BIMHelper.IsShareDiskMode2 || node == null)
            {
                return;
            }
            // Inserting at index 0 while walking up orders the path root first, so an ancestor
            // receives its server ID before its descendants are processed.
            List<TreeNode> nodes = new List<TreeNode>();
            for (TreeNode n = node; n != null; n = n.Parent)
            {
                nodes.Insert(0, n);
            }
            foreach (TreeNode n in nodes)
            {
                DesignNodeTag tag = n.Tag as DesignNodeTag;
                // Skips nodes without a catalog row and catalogs that already have a positive
                // server ID.
                if (tag == null || tag.CatalogDataRow == null || tag.GetCatalogID(true) > 0)
                {
                    continue;
                }
                int catalogID;
                if (BIMHelper.CheckAndCreateDwgCatalog(GetDirectoryPath(n), GetFtpPath(n), false, true, out catalogID) && catalogID > 0)
                {
                    // The new server ID is written back to the row, so the next pass or a later
                    // call skips this catalog.
                    tag.CatalogDataRow["ID"] = catalogID;
                }
            }
        }
        #endregion
    }
}
