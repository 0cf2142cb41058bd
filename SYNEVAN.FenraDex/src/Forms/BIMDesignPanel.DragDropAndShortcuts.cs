/*
 * Finds nodes in the catalog tree by directory name, catalog ID or file path, manages the per-user
 * shortcut nodes, and inserts a dragged or chosen drawing as an external reference into the open
 * CAD drawing. Path and name lookups can load unexpanded levels through ReflashNode or
 * CreateChildCatalogTreeView before comparing children, so a lookup may add nodes to the tree.
 * Shortcut changes go to the server through DataUtility first, and the local tree is changed only
 * when that call succeeds. The panel shares state through m_CommandClickTreeNode and
 * m_ShortcutNode. Most user-facing entry points return at once while
 * WebService.s_NotFreshUtilTimerTicked is set.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.Commands;
using System.Drawing;
using System.IO;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Interop;
using System.Data;
using ICSharpCode.SharpZipLib.Zip;
using SYNEVAN.FenraDex.CADExt.Forms;
using Autodesk.AutoCAD.Interop.Common;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Exception = System.Exception;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 档案目录树控件
    /// </summary>
    public partial class BIMDesignPanel : UserControl
    {
        /// <summary>
        /// 递归查找存在的目录名节点
        /// </summary>
        private TreeNode FindDirNode(TreeNodeCollection tnCol, string dirName)
        {
            // Searches only the given level first and compares names after CheckDirectoryName and
            // GetText, ignoring case.
            TreeNode dirNode = null;
            foreach (TreeNode tempNode in tnCol)
            {
                if (string.Equals(BIMHelper.CheckDirectoryName(BIMHelper.GetText(tempNode)), dirName,
                    StringComparison.OrdinalIgnoreCase))
                {
                    // The loop does not break, so when several siblings match, the last one in the
                    // collection is returned.
                    dirNode = tempNode;
                }
            }
            // The search descends only when no sibling matched, and only into nodes whose tag
            // marks a virtual catalog.
            if (dirNode == null)
            {
                foreach (TreeNode tempVirtualNode in tnCol)
                {
                    if (tempVirtualNode == null)
                    {
                        continue;
                    }

                    // Nodes with empty text are skipped before their tag is read.
                    if (tempVirtualNode.Text == string.Empty)
                    {
                        continue;
                    }
                    // The tag is used without a null check, so every non-empty node at this level
                    // must carry a DesignNodeTag.
                    var virtualNodeTag = tempVirtualNode.Tag as DesignNodeTag;
                    //将目录载入下一界别的目录
                    if (virtualNodeTag.IsVirtualCatalog)
                    {
                        //判断没展开的目录是否虚节点
                        bool isExpand = WasBeenExpand(tempVirtualNode);
                        // An unexpanded virtual catalog is loaded first, so its Nodes collection
                        // holds real children before the recursive search reads it.
                        if (!isExpand)
                        {
                            //载入虚目录
                            ReflashNode(tempVirtualNode, false);
                        }

                        //在该下级界别目录中查找目录名节点
                        dirNode = FindDirNode(tempVirtualNode.Nodes, dirName);
                        // The search is depth-first and stops at the first virtual catalog whose
                        // subtree contains the name.
                        if (dirNode != null)
                        {
                            break;
                        }
                    }
                    else
                    {
                        continue;
                    }
                }
            }
            return dirNode;
        }

        /// <summary>
        /// 通过目录ID，获取对应的树节点
        /// </summary>
        public TreeNode GetTreeNodeByCatalogID(int catalogid)
        {
            // A null parent makes the search start at the top-level nodes of CatalogTreeView.
            return GetTreeNodeByCatalogID(null, catalogid);
        }

        /// <summary>
        /// 通过目录ID，获取对应的树节点
        /// </summary>
        public TreeNode GetTreeNodeByCatalogID(TreeNode parentNode, int catalogid)
        {

            int cId = -1;
            TreeNode returnNode = null;

            TreeNodeCollection tnCol = parentNode == null ? CatalogTreeView.Nodes : parentNode.Nodes;

            foreach (TreeNode tn in tnCol)
            {
                // Nodes without a tag are neither compared nor descended into.
                if (tn.Tag == null)
                {
                    continue;
                }
                DesignNodeTag tag = tn.Tag as DesignNodeTag;
                // A node with a catalog row is compared by its CATALOG_ID, and its children are
                // not searched. A node without a row is searched recursively, and the first hit
                // ends the loop.
                if (tag.CatalogDataRow != null)
                {
                    // Convert.ToInt32 throws if the column holds DBNull or a non-numeric value.
                    cId = Convert.ToInt32(tag.CatalogDataRow[BIMConst.TableCatalogKeys.CATALOG_ID]);
                    if (cId == catalogid)
                    {
                        returnNode = tn;
                        break;
                    }
                }
                else
                {
                    returnNode = GetTreeNodeByCatalogID(tn, catalogid);
                    if (returnNode != null)
                    {
                        break;
                    }
                }
            }
            return returnNode;
        }

        /// <summary>
        /// 触发点击事件的节点
        /// </summary>
        public TreeNode CommandClickTreeNode
        {
            // Holds whatever the last SetCommandClickTreeNode overload stored.
            get { return m_CommandClickTreeNode; }
        }

        /// <summary>
        /// 选择指令点击的树状结构目录。
        /// </summary>
        internal void SetCommandClickTreeNode()
        {
            // Stores the current selection, which may be null.
            SetCommandClickTreeNode(CatalogTreeView.SelectedNode);
        }


        /// <summary>
        /// 选择指令点击的树状结构目录。
        /// </summary>
        internal void SetCommandClickTreeNode(TreeNode tn)
        {
            m_CommandClickTreeNode = tn;
        }

        /// <summary>
        /// 选择指定路径的节点作为指令点击的树状结构目录节点。
        /// </summary>
        internal void SetCommandClickTreeNode(string tnPath)
        {
            // Unlike the TreeNode overload, a path that finds no node keeps the previously stored
            // node instead of clearing it.
            TreeNode tnode = GetTreeNode(tnPath);
            if (tnode != null) m_CommandClickTreeNode = tnode;
        }

        /// <summary>
        /// 获取指定树状结构节点所处的设计条件根目录
        /// </summary>
        public TreeNode GetSpecNode(TreeNode tnode)
        {
            // Walks from the node itself up the Parent chain and returns the nearest node of type
            // Spec, or null if there is none. Each node on the way must carry a DesignNodeTag, or
            // GetCatalogNodeType is called on null.
            while (tnode != null)
            {
                DesignNodeTag designTag = (DesignNodeTag)tnode.Tag;
                if (designTag.GetCatalogNodeType() == BIMConst.CatalogNodeType.Spec)
                {
                    return tnode;
                }
                tnode = tnode.Parent;
            }
            return null;
        }

        /// <summary>
        /// 获取指定树状结构节点的阶段节点
        /// </summary>
        public TreeNode GetPhaseNode(TreeNode tnode)
        {
            // Same upward walk as GetSpecNode, but it stops at the nearest node of type Phase.
            while (tnode != null)
            {
                DesignNodeTag designTag = (DesignNodeTag)tnode.Tag;
                if (designTag.GetCatalogNodeType() == BIMConst.CatalogNodeType.Phase)
                {
                    return tnode;
                }
                tnode = tnode.Parent;
            }
            return null;
        }

        /// <summary>
        /// 根据档案绝对路径获取档案对应的类型，0:不存在，1:参考档案，2:工作区档案，3:工作流档案，4：校审档案
        /// </summary>
        public int GetFileCatalogType(string fileFullPath)
        {
            // The result starts at 0 so that the check-area and reference checks below run; a
            // null, empty or unmatched path still yields 2, the work area.
            int type = 0;
            // A null or empty path is treated as a work-area file.
            if (string.IsNullOrEmpty(fileFullPath))
            {
                return 2;
            }
            //没有路径的文件，默认推入到工作区
            if (fileFullPath.Split('\\').Length == 1)
            {
                // A name without a backslash gets BIMConst.TempWFX appended before it is matched
                // against root names.
                fileFullPath += BIMConst.TempWFX;
            }
            // Work-area roots are tried first. A path matches a root when it starts with the root
            // text plus the separator, or contains that text with a separator on both sides. The
            // check area (4) is tried next and the reference root (1) last, so this method only
            // ever returns 1, 2 or 4.
            List<TreeNode> roots = GetRootNode(2);
            foreach (TreeNode root in roots)
            {
                if (root != null && (fileFullPath.StartsWith(root.Text + BIMConst.PathSeperatorStr) || fileFullPath.Contains(BIMConst.PathSeperatorStr + root.Text + BIMConst.PathSeperatorStr)))
                    return 2;
            }

            if (type <= 0)
            {
                TreeNode root = GetCheckAreaRootNode();
                if (root != null && (fileFullPath.StartsWith(root.Text + BIMConst.PathSeperatorStr) || fileFullPath.Contains(BIMConst.PathSeperatorStr + root.Text + BIMConst.PathSeperatorStr)))
                    return 4;
            }
            if (type <= 0)
            {
                TreeNode root = GetXRefRootNode();
                if (root != null && (fileFullPath.StartsWith(root.Text + BIMConst.PathSeperatorStr) || fileFullPath.Contains(BIMConst.PathSeperatorStr + root.Text + BIMConst.PathSeperatorStr)))
                    return 1;
            }
            // Nothing assigns type after its initial value, so this line yields 2.
            return type > 0 ? type : 2;
        }

        /// <summary>
        /// 通过档案路径查找对应的树节点
        /// </summary>
        public TreeNode GetTreeNode(string fileFullPath)
        {
            // A catalog type of -1 makes the other overload derive the type from the path.
            return GetTreeNode(fileFullPath, -1);
        }

        /// <summary>
        /// 通过档案路径查找对应的树节点
        /// </summary>
        public TreeNode GetTreeNode(string fullPath, int catalogType)
        {
            if (string.IsNullOrEmpty(fullPath))
            {
                return null;
            }

            TreeNode tNode = null;
            // The tree is walked only when the project tab is shown. Share-disk mode delegates to
            // GetShareDiskFileNode, and any other mode returns null.
            if (BIMHelper.ShowProjectTab)
            {
                // The path is normalised before any comparison, including the shortcut check
                // against the selected node.
                fullPath = BIMHelper.CheckFileFullPath(fullPath);

                // Shortcut: if the selected node's file path equals the argument, ignoring case,
                // it is returned without walking the tree.
                TreeNode selectNode = CatalogTreeView.SelectedNode;
                if (selectNode != null)
                {
                    string selectNodePath = GetFilePath(selectNode);
                    if (fullPath.Equals(selectNodePath, StringComparison.OrdinalIgnoreCase))
                    {
                        return selectNode;
                    }
                }
                // Zero or a negative value means the caller gave no type, so the roots to search
                // come from the path itself.
                if (catalogType <= 0)
                {
                    catalogType = GetFileCatalogType(fullPath);
                }
                List<TreeNode> rootNodeList = GetRootNode(catalogType);

                //工作流定义了，与之关联的工作区没有，会返回空，工作区目前是所有的工作区，今后会按组定义
                if (rootNodeList.Count == 0)
                {
                    // No roots of that type gives null.
                    return tNode;
                }
                foreach (TreeNode rootNode in rootNodeList)
                {
                    // Builds the root segment with Seperator_Backslash on both sides, so that only
                    // a whole path segment matches the root name.
                    string rootPathName = BIMConst.Seperator_Backslash + rootNode.Text + BIMConst.Seperator_Backslash;
                    //为了兼容原来没有根目录的状况
                    if (!fullPath.Contains(BIMConst.Seperator_Backslash) && (!fullPath.StartsWith(BIMConst.Seperator_Backslash)))
                    {
                        // A path with no separator gets one prepended. After that it contains a
                        // separator, so this runs at most once across the root loop.
                        fullPath = BIMConst.Seperator_Backslash + fullPath;
                    }
                    // A path naming exactly the wrapped root returns the root node.
                    if (fullPath == rootPathName)
                    {
                        return rootNode;
                    }
                    // Both strings are upper-cased, so the root segment is found regardless of
                    // case.
                    int index = fullPath.ToUpper().IndexOf(rootPathName.ToUpper());
                    // If this root is not in the path, the result of GetTreeNodeByPath is returned
                    // at once, and later roots in the list are not tried.
                    if (index < 0)
                    {
                        //增加非树中的查找过程
                        return GetTreeNodeByPath(fullPath, true);
                    }
                    // Example: with path "\Work\A\b.dwg" and root "Work", fragTemp is "A\b.dwg"
                    // and dirs is ["A", "b.dwg"]. Child "A" is found under the root, then "b.dwg"
                    // under A, and that node is the result.
                    string fragTemp = fullPath.Substring(index + rootPathName.Length);
                    string[] dirs = fragTemp.Split('\\');
                    TreeNode tnTemp = rootNode;
                    for (int i = 0; i < dirs.Length; i++)
                    {
                        TreeNode nodeTemp = null;
                        string sDirName = dirs[i].Trim();
                        bool isExpand = WasBeenExpand(tnTemp);
                        // A level that was never expanded is loaded with an Expand action before
                        // its children are compared, so the walk can add nodes to the tree.
                        if (!isExpand)
                        {
                            CreateChildCatalogTreeView(tnTemp, EventArgs.Empty, false, false, false, false, TreeViewAction.Expand);
                        }
                        foreach (TreeNode tn in tnTemp.Nodes)
                        {
                            if (string.Equals(BIMHelper.CheckDirectoryName(BIMHelper.GetText(tn)), sDirName, StringComparison.OrdinalIgnoreCase))
                            {
                                nodeTemp = tn;
                                break;
                            }
                        }
                        // A missing segment stops the walk. tNode is set only on the last segment,
                        // so a partial match never returns an intermediate directory node.
                        if (nodeTemp == null)
                            break;
                        tnTemp = nodeTemp;
                        //也不知道当时怎么写的，会把映射到目录的文件都返回了，导致在工作流中，打开ture目录中doc类型档案时当做图纸打开
                        if (i == dirs.Length - 1)
                        {
                            tNode = nodeTemp;
                        }
                    }
                }
            }
            else if (BIMHelper.IsShareDiskMode)
            {
                // In share-disk mode the lookup is delegated and catalogType is ignored.
                tNode = GetShareDiskFileNode(fullPath);
            }
            return tNode;
        }
        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
        }

        private void BIMDesignPanel_ParentChanged(object sender, EventArgs e)
        {

        }


        /// <summary>
        /// 展开节点的所有上级节点
        /// </summary>
        /// <param name="tn"></param>
        private void SelectedParentNodes(TreeNode tn)
        {
            // Expands every ancestor but not tn itself, which makes tn visible. The selection is
            // not changed.
            if (tn == null) return;
            for (TreeNode parentNode = tn.Parent; parentNode != null; parentNode = parentNode.Parent)
            {
                parentNode.Expand();
            }
        }

        private void ReflashTreeNodeImageKey()
        {
            SetTreeViewMenus();
            // Copies each image in CheckBoxImageList into TreeImageList under the same key, so
            // tree nodes can refer to the check-box images by key.
            foreach (string key in CheckBoxImageList.Images.Keys)
            {
                Image image = CheckBoxImageList.Images[key];
                BIMHelper.AddImage(TreeImageList, key, image);
            }
        }

        private void SetTreeViewMenus()
        {
        }

        private void mmiOpenFile_Click(object sender, EventArgs e)
        {
            // Returns before touching the menu item while the timer flag is set.
            if (WebService.s_NotFreshUtilTimerTicked) return;
            ToolStripItem menu = sender as ToolStripItem;
            // The sender must be a ToolStripItem whose Tag is a DataRow. The linked file ID
            // identifies the file for the operator, while the download uses the workflow task file
            // ID.
            DataRow dr = menu.Tag as DataRow;
            int fileId = DataUtility.GetLinkFileID(dr);
            //下载文件
            string wfTaskFileId = BIMHelper.GetWfTaskFileID(dr);
            string tempPath = null;
            bool ret = false;
            string message = null;
            //下载文件
            BIMFile f = new BIMFile(BIMConst.FileHandleTxt.Download);
            // The progress window is disposed as soon as the download call returns, whether or not
            // it succeeded.
            using (Progress p = new Progress(f.DownloadStep, "下载文件..."))
            {
                ret = f.Download(p, wfTaskFileId, BIMHelper.TempDirectory, ref tempPath, ref message);
            }
            // On failure the reason filled in by Download is shown, and nothing is opened.
            if (!ret)
            {
                BIMHelper.ShowMessage("文件下载失败：" + message);
                return;
            }
            //实例化一个操作类
            BIMOperator op = new BIMOperator(fileId, tempPath, 2);
            // The downloaded temporary copy is opened, not a work-area file.
            op.Open();
        }


        /// <summary>
        /// 删除工作区快捷方式的文件
        /// </summary>
        /// <param name="fileid"></param>
        internal void DeleteShortcutFile(int fileid)
        {
            // Only the subtree under m_ShortcutNode is searched. The local node is removed and the
            // server is not called.
            TreeNode node = GetTreeNodeByFileID(m_ShortcutNode, fileid);
            if (node != null)
            {
                node.Remove();
            }
        }

        /// <summary>
        /// 重设工作区快捷方式目录
        /// </summary>
        private void ReflashShortcutNode()
        {
            // The default shortcut root is reloaded with catalog type -1.
            ReflashShortcutNode(m_ShortcutNode, -1);
        }

        /// <summary>
        /// 重设工作区或校审区快捷方式目录
        /// </summary>
        private void ReflashShortcutNode(TreeNode parentNode, int catalogType)
        {
            if (WebService.s_NotFreshUtilTimerTicked) return;
            string s = null;
            string userId = WebService.s_UserID;
            string projID = BIMProjectPanel.Instance.PrjInitInfo.PrjGuid;
            // Shortcut rows are requested for the current project GUID and the current user, and
            // the error text comes back through s.
            DataSet ds = DataUtility.GetShortcutCatalog(projID, userId, catalogType, ref s);
            // On failure the existing children are left in place, and only a message is shown.
            if (ds == null)
            {
                BIMHelper.ShowMessage("获取快捷方式:" + s);
                return;
            }
            else
            {
                // Children are cleared and rebuilt from the first table. Rows for which
                // CreateCatalogTreeNode returns null are dropped.
                parentNode.Nodes.Clear();
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    TreeNode tn = CreateCatalogTreeNode(dr);
                    if (tn != null)
                    {
                        parentNode.Nodes.Add(tn);
                    }
                }
            }
        }

        /// <summary>
        /// 创建树状结构快捷方式根节点
        /// </summary>
        public void CreateShortcutNode(TreeView tv, int catalogType)
        {
            TreeNode shortcutNode = new TreeNode();
            shortcutNode.Text = BIMConst.WorkAreaList.Shortcut;
            shortcutNode.ImageKey = BIMConst.ImageIndex.Folder;
            shortcutNode.SelectedImageKey = BIMConst.ImageIndex.OpenFolder;
            // The root gets a DesignNodeTag built from a null row, so catalog-ID searches treat it
            // as a container and descend into it.
            shortcutNode.Tag = new DesignNodeTag(null);
            tv.Nodes.Add(shortcutNode);
            tv.BeforeExpand += new TreeViewCancelEventHandler(CatalogTreeView_BeforeExpand);
            // The new root is filled straight away from the server.
            ReflashShortcutNode(shortcutNode, catalogType);
        }

        /// <summary>
        /// 获取节点对应的根节点
        /// </summary>
        internal TreeNode GetRootNode(TreeNode node)
        {
            // By default, a node under the shortcut root resolves to the work-area root.
            return GetRootNode(node, true);
        }

        /// <summary>
        /// 获取节点对应的根节点
        /// </summary>
        internal TreeNode GetRootNode(TreeNode node, bool ignoreShortcut)
        {
            TreeNode root;
            // Returns null while the timer flag is set, so callers must handle null even for a
            // non-null node.
            if (WebService.s_NotFreshUtilTimerTicked) return null;
            if (node == null)
            {
                return null;
            }
            // Shortcut nodes are detected by their FullPath containing the separator followed by
            // the shortcut root text. They map to the work-area root instead of their own
            // top-level node.
            if (ignoreShortcut && node.FullPath.Contains(BIMConst.PathSeperatorStr + BIMConst.WorkAreaList.Shortcut))
            {
                root = GetWorkAreaRootNode();
            }
            else
            {
                // Otherwise the loop climbs to the top-level node, and that node is the result.
                for (root = node; root.Parent != null; root = root.Parent)
                {
                }
            }
            return root;
        }



        /// <summary>
        /// 根据目录返回工作流快捷对应的树节点。
        /// </summary>
        /// <param name="treeNode">目录</param>
        private TreeNode GetWfShortcutNode1(TreeNode treeNode)
        {
            if (m_ShortcutNode == null)
                return null;
            // Matches a shortcut to a catalog node by equal catalog ID and returns the first such
            // child. Every shortcut child must carry a DesignNodeTag.
            DesignNodeTag tag = (DesignNodeTag)treeNode.Tag;
            foreach (TreeNode tnWfShortcut in m_ShortcutNode.Nodes)
            {
                DesignNodeTag itemTag = tnWfShortcut.Tag as DesignNodeTag;
                if (tag.GetCatalogID() == itemTag.GetCatalogID()) // 映射到工作面职业的节点，ID相同
                {
                    return tnWfShortcut;
                }
            }
            return null;
        }

        /// <summary>
        /// 添加快捷方式
        /// </summary>
        private void mmiAddShortcut_Click(object sender, EventArgs e)
        {
            if (WebService.s_NotFreshUtilTimerTicked) return;
            if (m_ShortcutNode == null)
                return;
            // The selected node is captured now, and the closing handler uses this node even if
            // the selection changes while the form is open.
            TreeNode node = CatalogTreeView.SelectedNode;
            FrmInput fmNew = new FrmInput();
            fmNew.TopMost = true;
            fmNew.Text = mmiDeleteAll.Text;
            // The input box is pre-filled with the node's display text, and a value is required.
            fmNew.Input.Text = BIMHelper.GetText(node);
            fmNew.IsRequired = true;
            // The work happens when the form closes. Closes not started by the user, such as an
            // application shutdown, add nothing.
            fmNew.FormClosing += delegate(Object sender1, FormClosingEventArgs e1)
            {
                if (e1.CloseReason != CloseReason.UserClosing)
                {
                    return;
                }
                string code = fmNew.Input.Text.Trim();
                // 添加快捷方式
                string resultMsg = null;
                // The server is updated first. Only on success is a new node built from the
                // original's catalog row, renamed to the entered text and appended under
                // m_ShortcutNode.
                bool ok = DataUtility.AddShortcut(code, node, ref resultMsg);
                if (ok)
                {
                    //从XML中获取Image索引时不能使用目录结构，容易出错
                    TreeNode tn = CreateCatalogTreeNode(((DesignNodeTag)node.Tag).CatalogDataRow);
                    if (tn != null)
                    {
                        tn.Text = code;
                        m_ShortcutNode.Nodes.Add(tn);
                    }
                }
                else
                {
                    BIMHelper.ShowMessage(resultMsg);
                }
            };
            // The form is shown modelessly, so this method returns before the user types anything.
            fmNew.Show();
        }

        /// <summary>
        /// 删除快捷方式
        /// </summary>
        private void mmiDeleteShortcut_Click(object sender, EventArgs e)
        {
            if (WebService.s_NotFreshUtilTimerTicked) return;
            TreeNode tn = CatalogTreeView.SelectedNode;
            if (tn == null)
            {
                return;
            }
            // A node that is not a direct child of a shortcut root is mapped to its shortcut by
            // catalog ID. The selected node must have a parent, because tn.Parent is read without
            // a check.
            if (!tn.Parent.Text.Contains(BIMConst.WorkAreaList.Shortcut))
            {
                tn = GetWfShortcutNode1(tn);
            }
            if (tn == null)
            {
                return;
            }
            // Nothing is deleted unless the user answers Yes.
            DialogResult result = BIMHelper.ShowQuestion(BIMConst.Confirm.DeleteShortcut);
            if (result == DialogResult.Yes)
            {
                string resultMsg = null;
                DesignNodeTag tag = (DesignNodeTag)tn.Tag;
                int catalogid = tag.GetCatalogID();
                string userId = WebService.s_UserID;
                //在服务器端删除快捷方式
                bool ret = DataUtility.DeleteShortcut(userId, catalogid, ref resultMsg);
                if (ret)
                {
                    tn.Remove();
                }
                else
                {
                    BIMHelper.ShowMessage("删除快捷方式失败：" + resultMsg);
                }
            }
        }

        /// <summary>
        /// 获取快捷方式节点
        /// </summary>
        /// <param name="catalogid"></param>
        public TreeNode GetShortcutNode(int catalogid)
        {
            TreeNode node = null;
            // Unlike GetWfShortcutNode1, this assumes m_ShortcutNode is not null. Children without
            // a DesignNodeTag or without a catalog row are skipped.
            foreach (TreeNode tempnode in m_ShortcutNode.Nodes)
            {
                if (tempnode.Tag is DesignNodeTag)
                {
                    DesignNodeTag tag = tempnode.Tag as DesignNodeTag;
                    if (tag.CatalogDataRow != null && tag.GetCatalogID() == catalogid)
                    {
                        node = tempnode;
                        break;
                    }
                }
            }
            return node;
        }

        /// <summary>
        /// 删除快捷方式
        /// </summary>
        public void DeleteShortcut(int catalogid)
        {
            string resultMsg = null;
            string userId = WebService.s_UserID;

            //在服务器端删除快捷方式
            bool ret = DataUtility.DeleteShortcut(userId, catalogid, ref resultMsg);
            if (ret)
            {
                //删除本节点
                TreeNode node = GetTreeNodeByCatalogID(m_ShortcutNode, catalogid);
                if (node != null)
                {
                    node.Remove();
                }
            }
            else
            {
                BIMHelper.ShowMessage("删除快捷方式失败：" + resultMsg);
            }
        }


        /// <summary>
        /// 检查是否提交成果，和获取最新成果
        /// </summary>
        internal bool CheckSubmitAndGetLatestFiles(BIMFile bimFile, List<TreeNode> checkedFiles)
        {
            // Starts at Yes, so the method returns true when no outdated files are found.
            DialogResult isGetLatestVersion = DialogResult.Yes;

            List<TreeNode> localLockFiles = new List<TreeNode>();
            List<string> localLockFilesTitle = new List<string>();

            List<TreeNode> localOldFiles = new List<TreeNode>();
            List<string> localOldFilesTitle = new List<string>();

            // Files are classified only in local-disk mode. In other modes both lists stay empty
            // and the method returns true without any upload or download.
            if (BIMHelper.IsLocalDiskMode)
            {
                using (Progress progress = new Progress(checkedFiles.Count, "检查文件状态..."))
                {
                    foreach (TreeNode tn in checkedFiles)
                    {
                        progress.Next();
                        string fullPath = GetDirectoryPath(tn);
                        DesignNodeTag tag = tn.Tag as DesignNodeTag;
                        //检查是否已提交的成果
                        if (BIMHelper.CheckLockFileChanged(tn))
                        {
                            // A file whose lock changed goes only to the upload list. Only
                            // unchanged files are checked against the latest server version.
                            localLockFiles.Add(tn);
                            localLockFilesTitle.Add(tn.Text);
                        }
                        else if (!BIMHelper.CheckIsLatestVersion(tag.GetFileID(), fullPath, true))
                        {
                            localOldFiles.Add(tn);
                            localOldFilesTitle.Add(tn.Text);
                        }
                    }
                }
            }

            //检查是否已提交的成果
            if (localLockFiles.Count > 0)
            {
                foreach (TreeNode tn in localLockFiles)
                {
                    string message = null;
                    // Each changed file is uploaded in turn. The first failure shows its message
                    // and returns false, which skips the remaining uploads and the latest-version
                    // step.
                    bool result = bimFile.UploadDwgFile(tn, ref message);
                    if (!result)
                    {
                        BIMHelper.ShowMessage("上传文件失败：" + message);
                        return false;
                    }
                }
            }
            //检查是否非最新文件
            if (localOldFiles.Count > 0)
            {
                // One question lists the names of all outdated files together.
                isGetLatestVersion = BIMHelper.ShowQuestion(DataUtility.Join(localOldFilesTitle) + "查看前需要获取最新档案，是否获取最新档案");
                if (isGetLatestVersion == DialogResult.Yes)
                {
                    //获取最新文件
                    foreach (TreeNode tn in localOldFiles)
                    {
                        string path = GetDirectoryPath(tn);
                        BIMSession bimSession = BIMSession.Create();
                        //打开状态不能执行重新确认
                        bimSession.Close(path);
                        GetLatestVersion(bimFile, tn, false);
                    }
                }
            }
            // False means the user declined to fetch the latest files.
            return isGetLatestVersion == DialogResult.Yes;
        }

        /// <summary>
        /// 检查插入的是否合法
        /// </summary>
        private bool CheckXrefInsert(TreeNode fileNode, ref string tip)
        {
            // While the timer flag is set, the result is false and tip stays null, so the caller
            // shows nothing.
            if (WebService.s_NotFreshUtilTimerTicked) return false;
            DesignNodeTag tag = (DesignNodeTag)fileNode.Tag;
            // Checks run in this order, and the first failure sets tip: the node has a file row, a
            // drawing is open, the node is a DWG, the open drawing is a work-area file, and it is
            // not read-only.
            if (tag.FileDataRow == null)
            {
                tip = "插入的档案不存在!";
                return false;
            }
            string localFile = CadUtility.GetCurrentDwgPath();
            if (string.IsNullOrEmpty(localFile))
            {
                tip = "没有当期打开的图纸，不允许插入档!";
                return false;
            }
            if (!BIMHelper.IsDWGFile(fileNode.Text))
            {
                tip = "只允许插入CAD图纸档!";
                return false;

            }
            if (this.IsWorkAreaFile(localFile))
            {
                //..检查是否是当前打开文件
                if (CadUtility.IsReadOnly(localFile))
                {
                    tip = "只读状态的文件不能插入参考档。";
                    return false;
                }
            }
            else
            {
                tip = "[" + GetWorkAreaRootName() + "]目录下的档案才能接收插入的档。";
                return false;
            }
            return true;
        }

        /// <summary>
        /// 拖动插参考档到当前打开文档
        /// </summary>
        private void CatalogTreeView_ItemDrag(object sender, ItemDragEventArgs e)
        {
            // The insert runs as soon as a tagged node starts dragging; this handler does not wait
            // for a drop target.
            TreeNode nodeCur = e.Item as TreeNode;
            DesignNodeTag designNodeTagCur = nodeCur.Tag as DesignNodeTag;
            if (designNodeTagCur == null) return;
            InsertXrefToCurrentFile(nodeCur, true, null);
        }

        /// <summary>
        /// 插参考档入当前打开文件
        /// </summary>
        /// <param name="xrefFileNode">参考档点</param>
        /// <param name="isDrag">拖动插入参考档</param>
        /// <param name="formTitle">插入参考档的窗体标题</param>
        public void InsertXrefToCurrentFile(TreeNode xrefFileNode, bool isDrag, string formTitle)
        {
            if (WebService.s_NotFreshUtilTimerTicked) return;
            string tip = null;
            if (!CheckXrefInsert(xrefFileNode, ref tip))
            {
                if (!string.IsNullOrEmpty(tip))
                    BIMHelper.ShowMessage(tip);
                return;
            }
            DesignNodeTag designNodeTag = (DesignNodeTag)xrefFileNode.Tag;
            // Only nodes with a positive file ID or an empty file row are inserted. Anything else
            // returns silently.
            if (designNodeTag.GetFileID() > 0 || designNodeTag.IsEmptyFileRow)
            {
                BIMDesignPanel panel = BIMDesignPanel.Instance;
                //在当前专业的工作区中获取本地图档
                //...在项目专业或阶段中获取同名文件的路径

                string xrefFilePath = this.GetFilePath(xrefFileNode);

                string path = CadUtility.GetCurrentDwgPath();
                // A drawing is never inserted into itself. The paths are compared ignoring case.
                if (string.Equals(path, xrefFilePath, StringComparison.OrdinalIgnoreCase)) return;
                string curDrawPath = path; //此工作区中打开的图档

                BIMSession session = BIMSession.Create();
                //20150125增加对当前TreeView的编辑，避免对参考档目录的编辑
                CatalogTreeView.SelectedNode = xrefFileNode;
                TreeNode hostTreeNode = null;
                // A drag always uses a fixed title. Otherwise the title is cut at its first dot,
                // so "Plan.A.dwg" becomes "Plan". When isDrag is false, formTitle must not be
                // null.
                if (isDrag)
                {
                    formTitle = "CLBIMPE";
                }
                else if (formTitle.Contains("."))
                {
                    formTitle = formTitle.Substring(0, formTitle.IndexOf("."));
                }
                // If the host drawing has a tree node, its file ID goes to the session. Otherwise
                // the session's FileID is left as Create set it.
                hostTreeNode = panel.GetTreeNodeByPath(path, false);
                if (hostTreeNode != null)
                {
                    DesignNodeTag tabTag = hostTreeNode.Tag as DesignNodeTag;
                    session.FileID = tabTag.GetFileID();
                }
                session.FormTitle = formTitle;
                session.DoInsertExternalRef(curDrawPath,xrefFileNode);
            }
        }

        private void CatalogTreeView_DragEnter(object sender, DragEventArgs e)
        {
            // Every drag entering the tree gets the Copy effect, whatever data it carries.
            e.Effect = DragDropEffects.Copy;
        }


        private void CatalogTreeView_QueryContinueDrag(object sender, DragEventArgs e)
        {
            // CadUtility.Cancel(true) is called on every query during a drag.
            CadUtility.Cancel(true);
        }

        /// <summary>
        /// 工作区文件右击菜单控制
        /// </summary>
        private void TreeViewMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ContextMenuStrip contextMenuStrip = sender as ContextMenuStrip;
            // The selected node comes from the tree that opened FileContextMenu. Permissions are
            // checked only when GetDeletedNodes returns null for that node.
            TreeNode workAreaFileSelectedNode = GetSourceTreeView(FileContextMenu).SelectedNode;
            TreeNode deletedNodes = GetDeletedNodes(workAreaFileSelectedNode, false, true);
            if (deletedNodes == null)
            {
                CheckCatalogAndFileMenuPermision();
            }

            // The leading separator is removed after items are enabled or disabled.
            // contextMenuStrip is used here without a null check.
            ProjectMenu.RemoveFirstSeparator(contextMenuStrip);
        }

        /// <summary>
        /// 检查菜单可见性
        /// </summary>
        /// <param name="tn"></param>
        private void CheckDelShortcutMenuVisible(TreeNode tn)
        {
            foreach (ToolStripItem item in CatalogNodeContextMenu.Items)
            {
                // Items are found by their Tag string. Only their Enabled state changes, not their
                // visibility.
                if (item.Tag != null && item.Tag.ToString() == CommandItems.Tag.DeleteShortcut)
                {
                    item.Enabled = BIMHelper.CheckEnableDeleteCatalogMenu(tn);
                }
            }
        }

        /// <summary>
        /// 校审区右键菜单控制
        /// </summary>
        private void WorkAreaContextMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (WebService.s_NotFreshUtilTimerTicked) return;
            ContextMenuStrip contextMenuStrip = sender as ContextMenuStrip;
            // With no selected node, both the shortcut check and the permission check are skipped.
            TreeNode selectedNode = GetSourceTreeView(CatalogNodeContextMenu).SelectedNode;
            if (selectedNode != null)
            {
                CheckDelShortcutMenuVisible(selectedNode);

                // Unlike the file menu, this call passes true as its second argument.
                TreeNode deletedNodes = GetDeletedNodes(selectedNode, true, true);
                if (deletedNodes == null)
                {
                    CheckCatalogAndFileMenuPermision();
                }
            }

            if (contextMenuStrip != null && contextMenuStrip.Items.Count > 0)
            {
                ProjectMenu.RemoveFirstSeparator(contextMenuStrip);
            }
        }

        /// <summary>
        /// 显示工作流设计文件
        /// </summary>
        /// <param name="waFileNode">工作区文件节点</param>
        /// <param name="wfFileNode">工作流文件节点</param>
        public void ShowWfDesignFile(TreeNode waFileNode, TreeNode wfFileNode, bool isOpenFileWhileNoESubmits)
        {
            if (WebService.s_NotFreshUtilTimerTicked) return;
            BIMFile f = new BIMFile(BIMConst.FileHandleTxt.LockMineFile);
            string waDesignFilePath = GetFilePath(waFileNode);
            // A missing local copy is downloaded. If the file is still missing afterwards, the
            // method returns without a message.
            if (!File.Exists(waDesignFilePath))
            {
                f.DownloadDwgFile(waDesignFilePath);
                if (!File.Exists(waDesignFilePath))
                {
                    return;
                }
            }
            // The work item ID comes from the workflow task node above the workflow file node, and
            // its tag must be a DesignNodeTag.
            TreeNode workTaskNode = BIMHelper.GetWfTaskNode(wfFileNode);
            DesignNodeTag tag = (DesignNodeTag)workTaskNode.Tag;

            //在文件节点上记录映射信息，供工作面检查使用
            SetWfFileInfo(waDesignFilePath, wfFileNode);

            // Runs after SetWfFileInfo has recorded the workflow mapping on the file, which the
            // check-item display depends on.
            ShowWfCheckItems(waFileNode, tag.GetWorkItemID(), isOpenFileWhileNoESubmits);
        }

        /// <summary>
        /// 检查是否存在
        /// </summary>
        /// <param name="proj_id"></param>
        public bool CheckAndShowProject(string proj_id)
        {
            if (WebService.s_NotFreshUtilTimerTicked) return false;
            // Without the project tab, every project is accepted.
            if (BIMHelper.ShowProjectTab)
            {
                string code, name;
                string projTitle = BIMProjectPanel.Instance.DesignPage.Text;

                // The current project returns true without a server call.
                if (proj_id != WebService.s_Proj_id)
                {
                    // An unknown project shows a message naming the current design page and
                    // returns false.
                    DataRow dr = DataUtility.CheckExistProject(proj_id);
                    if (dr != null)
                    {
                        // Code and name are read only if the row has those columns. A missing or
                        // empty code is fetched separately.
                        code = dr.Table.Columns.Contains(BIMConst.FileDataColumns.proj_code) ? dr[BIMConst.FileDataColumns.proj_code].ToString() : null;
                        name = dr.Table.Columns.Contains(BIMConst.FileDataColumns.proj_name) ? dr[BIMConst.FileDataColumns.proj_name].ToString() : null;
                        //获取失败才重新获取，要不浪费时间
                        if (string.IsNullOrEmpty(code))
                            code = DataUtility.GetProjectCode(proj_id);
                    }
                    else
                    {
                        BIMHelper.ShowMessage("用户在该专业[" + projTitle + "]中无此项目档!");
                        return false;
                    }
                }
                else
                {
                    return true;
                }
                // name is always assigned by this point, because the only other branches return.
                // An empty name is fetched from the server.
                if (string.IsNullOrEmpty(name))
                    name = DataUtility.GetProjectName(proj_id);
                // OK switches the panel through ProjectSelect and returns true. Cancel leaves the
                // project unchanged and returns false.
                DialogResult dr1 = BIMHelper.ShowQuestion("切换至 [" + name + "] 工程吗？", MessageBoxButtons.OKCancel);
                if (dr1 == DialogResult.OK)
                {
                    ProjectSelect projectSelect = new ProjectSelect();
                    projectSelect.ShowProject(proj_id, name, code);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return true;
            }
        }
    }
}
