/*
 * Shows a lazily loaded tree of cloud-disk projects, folders and files with a search box, and runs
 * upload, download, preview, borrow, create, rename and delete through DiskService and related
 * services. LoadData must run first: it reads the global add and edit permission maps, builds the
 * root level and updates the borrow counter. Expanding a folder calls LoadFolders, which swaps a
 * blank placeholder child for folder rows and then file rows fetched from the server. Each node
 * gets a context menu chosen by its ancestry, and each menu's Opening handler sets item visibility
 * from the global maps or from per-project tables cached in _archPermDict.
 */
using System;
using System.IO;
using System.Data;
using System.Text;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.XtraEditors.Controls;
using SYNEVAN.FenraDex.CADExt;

namespace SYNEVAN.FenraDex.Forms
{
    public class EZDiskArchPanel : UserControl
    {
        /// <summary>
        /// Passed unchanged to DiskService.GetCloudDiskFolders on every folder load.
        /// </summary>
        bool _online;
        /// <summary>
        /// Catalog type for ordinary loads. LoadFolders sends it unless the parent is under a
        /// special folder ("other") or a root search is active ("search"), and GetNodeData sends it
        /// for folders outside the special folders.
        /// </summary>
        string _defaultCatalog;
        /// <summary>
        /// Trimmed search text stored by SearchFolders. LoadFolders applies it only to root-level
        /// loads, so a node expanded later fetches its children unfiltered even while a keyword is
        /// set.
        /// </summary>
        string _filterCatalog;
        DataRow _moduleinfo;
        /// <summary>
        /// Per-project permission tables keyed by Proj_ID. LoadFolders adds a project's table the
        /// first time the project's children are loaded with at least one project-scoped folder,
        /// and IsControlType reads its first row. Entries are never removed, so a project's table
        /// is fetched at most once per panel. A null reply is not stored and is asked for again on
        /// a later load.
        /// </summary>
        Dictionary<int, DataTable> _archPermDict;
        /// <summary>
        /// Maps an action name to the user IDs allowed to perform it, parsed from the add JSON in
        /// LoadData. It drives the borrow-folder and borrow-file menus and the Permission helpers.
        /// While it is null, HasGlobalPermission denies every action.
        /// </summary>
        Dictionary<string, List<string>> _AddPermission;
        /// <summary>
        /// Same shape as _AddPermission but parsed from the edit JSON. It drives the other-folder
        /// and other-file menus.
        /// </summary>
        Dictionary<string, List<string>> _EditPermission;

        /// <summary>
        /// Owns the image list and the six context menus created in InitializeComponent, and is
        /// disposed in Dispose.
        /// </summary>
        private IContainer components;
        private ImageList imgList;
        private TreeView tvFolder;
        internal DevExpress.XtraEditors.ButtonEdit txtSearch;
        private ContextMenuStrip cmBorrowFolder;
        private ContextMenuStrip cmBorrowFile;
        private ContextMenuStrip cmOtherFolder;
        private ContextMenuStrip cmOtherFile;
        private ToolStripMenuItem Menu_CreateFolder;
        private ToolStripMenuItem Menu_AppendArch_CliDir;
        private ToolStripMenuItem Menu_AppendArch_CliViz;
        private ToolStripSeparator sepBorrowFolder1;
        private ToolStripMenuItem Menu_DeleteCatalog;
        private ToolStripMenuItem Menu_AppendFile_CliViz;
        private ToolStripMenuItem Menu_AppendFile_PubViz;
        private ToolStripSeparator sepBorrowFolder2;
        private ToolStripMenuItem Menu_DownFolder;
        private ToolStripMenuItem Menu_FileDownload;
        private ToolStripMenuItem Menu_FilePreview;
        private ToolStripMenuItem Menu_FileBorrow;
        private ToolStripMenuItem Menu_FileDownloadOrig;
        private ToolStripMenuItem Menu_FileDownloadPrint;
        private ToolStripMenuItem Menu_FileDownloadSign;
        private ToolStripMenuItem Menu_FilePreviewOrig;
        private ToolStripMenuItem Menu_FilePreviewPrint;
        private ToolStripMenuItem Menu_FilePreviewSign;
        private ToolStripMenuItem Menu_OtherCreateFolder;
        private ToolStripMenuItem Menu_OtherAppendDir;
        private ToolStripMenuItem Menu_OtherAppendFile;
        private ToolStripMenuItem Menu_OtherAppendPub;
        private ToolStripMenuItem Menu_OtherDeleteCatalog;
        private ToolStripSeparator sepOtherFolder1;
        private ToolStripSeparator sepOtherFolder2;
        private ToolStripMenuItem Menu_OtherFileDownload;
        private ToolStripMenuItem Menu_OtherFilePreview;
        private ToolStripMenuItem Menu_OtherFileBorrow;
        private ToolStripMenuItem Menu_FileDelete;
        private ToolStripMenuItem Menu_OtherFileDelete;
        private ContextMenuStrip cmFile;
        private ToolStripMenuItem Menu_ProjFileBorrow;
        private ToolStripMenuItem Menu_DownFolderOrig;
        private ToolStripMenuItem Menu_DownFolderPrint;
        private ToolStripMenuItem Menu_DownFolderSign;
        private ToolStripMenuItem Menu_PreFolder;
        private ToolStripMenuItem Menu_PreFolderOrig;
        private ToolStripMenuItem Menu_PreFolderPrint;
        private ToolStripMenuItem Menu_PreFolderSign;
        private ToolStripMenuItem Menu_ProjFileDownload;
        private ToolStripMenuItem Menu_ProjFilePreview;
        private ToolStripMenuItem Menu_ProjFileDelete;
        private ToolStripMenuItem Menu_OtherDownFolder;
        private ToolStripMenuItem Menu_OtherPreFolder;
        private ContextMenuStrip cmProjFolder;
        private ToolStripMenuItem Menu_ProjDownFolder;
        private ToolStripMenuItem Menu_ProjPreFolder;
        private ToolStripMenuItem Menu_ProjCreateFolder;
        private ToolStripMenuItem Menu_ProjDeleteFolder;
        private ToolStripSeparator sepProjFolder1;
        private ToolStripMenuItem Menu_ProjAppendFile;
        private ToolStripMenuItem Menu_ProjAppendDir;
        private ToolStripSeparator sepProjFolder2;
        private ToolStripMenuItem Menu_ProjRenameFolder;
        private ToolStripMenuItem Menu_ProjBorrowFolder;
        private ToolStripMenuItem Menu_BorrowFolder;
        private ToolStripMenuItem Menu_OtherBorrowFolder;

        /// <summary>
        /// Gates the borrow-file menu's original-file download item. The column check comes first
        /// so that rows from tables without upload_id return false instead of throwing on the
        /// indexer. The value must also be non-empty, and the user must be listed under "Upload" in
        /// the add map. The node must be a file node because FileRow is read without a null check,
        /// and cmBorrowFile is only attached to file nodes.
        /// </summary>
        bool PermissionUploadFile(TreeNode node)
        {
            ArchNodeTag tag = GetTag(node);
            return tag.FileRow.Table.Columns.Contains("upload_id")
                && tag.FileRow["upload_id"].ToString().Length > 0
                && HasGlobalPermission(_AddPermission, "Upload");
        }
        /// <summary>
        /// Same upload_id test as PermissionUploadFile, but with the "Download" action. It gates
        /// the borrow-file menu's print download item.
        /// </summary>
        bool PermissionDownloadFile(TreeNode node)
        {
            ArchNodeTag tag = GetTag(node);
            return tag.FileRow.Table.Columns.Contains("upload_id")
                && tag.FileRow["upload_id"].ToString().Length > 0
                && HasGlobalPermission(_AddPermission, "Download");
        }
        /// <summary>
        /// Same upload_id test with the "PreviewOnlineFile" action. It gates the borrow-file menu's
        /// sign download item.
        /// </summary>
        bool PermissionPreviewFile(TreeNode node)
        {
            ArchNodeTag tag = GetTag(node);
            return tag.FileRow.Table.Columns.Contains("upload_id")
                && tag.FileRow["upload_id"].ToString().Length > 0
                && HasGlobalPermission(_AddPermission, "PreviewOnlineFile");
        }
        /// <summary>
        /// Requires a non-empty bim_model_file_id and the "BorrowFile" action. Before showing the
        /// original-file preview item, cmBorrowFile_Opening also requires
        /// DiskService.IsAllowPreviewFile to pass on the node text.
        /// </summary>
        bool PermissionBorrowFile(TreeNode node)
        {
            ArchNodeTag tag = GetTag(node);
            return tag.FileRow.Table.Columns.Contains("bim_model_file_id")
                && tag.FileRow["bim_model_file_id"].ToString().Length > 0
                && HasGlobalPermission(_AddPermission, "BorrowFile");
        }
        /// <summary>
        /// Requires a non-empty edit_affix_id and the "BorrowFileEdit" action. It gates the
        /// borrow-file menu's print preview item.
        /// </summary>
        bool PermissionBorrowFileEdit(TreeNode node)
        {
            ArchNodeTag tag = GetTag(node);
            return tag.FileRow.Table.Columns.Contains("edit_affix_id")
                && tag.FileRow["edit_affix_id"].ToString().Length > 0
                && HasGlobalPermission(_AddPermission, "BorrowFileEdit");
        }
        /// <summary>
        /// Requires a non-empty publish_affix_id and the "BorrowFilePublish" action. It gates the
        /// borrow-file menu's sign preview item.
        /// </summary>
        bool PermissionBorrowFilePublish(TreeNode node)
        {
            ArchNodeTag tag = GetTag(node);
            return tag.FileRow.Table.Columns.Contains("publish_affix_id")
                && tag.FileRow["publish_affix_id"].ToString().Length > 0
                && HasGlobalPermission(_AddPermission, "BorrowFilePublish");
        }

        /// <summary>
        /// Per-project right used by cmFile_Opening and cmProjFolder_Opening with the control_all,
        /// control_edit, control_download and control_preview columns. It depends on LoadFolders
        /// having cached the project's table, and until then every right reads as not granted. tag
        /// must be non-null because its Proj_ID is read directly.
        /// </summary>
        bool IsControlType(ArchNodeTag tag, string colName)
        {
            DataTable tab =  _archPermDict.ContainsKey(tag.Proj_ID) ? _archPermDict[tag.Proj_ID] : null;
            if (tab != null && tab.Columns.Contains(colName) && tab.Rows.Count > 0)
            {
                // Only the first row of the cached permission table is read, and only the exact
                // text "1" grants the right. A project with no cached table, or a table without
                // the column or without rows, is treated as not granted.
                return tab.Rows[0][colName].ToString() == "1";
            }
            return false;
        }

        /// <summary>
        /// 判断用户是否有权限
        /// </summary>
        bool HasGlobalPermission(Dictionary<string, List<string>> perms, string action)
        {
            // A map that LoadData never set, because the server sent no JSON, denies every action.
            if (perms == null) return false;

            // An action missing from the map, or present with a null list, is also denied.
            List<string> users = perms.ContainsKey(action)
                ? perms[action] : null;
            if (users == null) return false;

            // Membership is tested with List.Contains, an exact case-sensitive match on the
            // current user ID. Example: with {"Add":["u1","u2"]}, user "u2" passes for "Add" while
            // "U2" does not.
            return users.Contains(WebService.s_UserID);
        }

        /// <summary>
        /// 装载数据
        /// </summary>
        public void LoadData(DataRow moduleinfo)
        {
            // Entry point for the panel. The constructor only builds the controls and the
            // permission cache, so the tree stays empty until this runs.
            _moduleinfo = moduleinfo;

            string add = null, edit = null, fci = null;
            // Fills three JSON strings by reference. Only the add and edit strings are used here.
            DiskService.GetArchGlobalPermission(ref add, ref edit, ref fci);
            // An empty reply leaves the existing map as it is. Calling LoadData again after a
            // successful load therefore keeps the earlier permissions instead of clearing them.
            if (!string.IsNullOrEmpty(add))
            {
                _AddPermission = JsonUtil.DeserializeObject<Dictionary<string, List<string>>>(add);
            }
            if (!string.IsNullOrEmpty(edit))
            {
                _EditPermission = JsonUtil.DeserializeObject<Dictionary<string, List<string>>>(edit);
            }

            // A null parent makes LoadFolders clear the whole tree and build the root level. The
            // borrow counter is then read separately.
            LoadFolders(null);
            RefreshBorrowFile();
        }

        //鼠标右击单击节点
        private void tvFolder_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Selects the node on any mouse button. The node's ContextMenuStrip opens on a
            // right-click, and every Opening handler and menu action reads tvFolder.SelectedNode.
            // Without this line they would act on whichever node was selected before.
            tvFolder.SelectedNode = e.Node;
        }

        //展开节点
        private void tvFolder_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            // Runs before every expand. LoadFolders returns early once real children exist, so
            // only the first expand, or one after RefreshSelectNode, reaches the server.
            LoadFolders(e.Node);
        }

        //双击节点
        private void tvFolder_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Double-clicking a folder expands it, which fires BeforeExpand and loads its
            // children. File nodes ignore double-clicks.
            ArchNodeTag tag = GetTag(e.Node);
            if (tag.FolderRow != null)
            {
                e.Node.Expand();
            }
        }

        /// <summary>
        /// 刷新节点
        /// </summary>
        void RefreshSelectNode(TreeNode node)
        {
            // Clearing the children is what forces a reload, because LoadFolders treats a node
            // with children as loaded and returns. This runs after create, upload and delete so
            // the server's current contents replace the old nodes.
            node.Nodes.Clear();

            LoadFolders(node);
        }

        //预览节点文件
        void ViewFile(TreeNode node)
        {
            // Null nodes, untagged nodes and folder nodes do nothing. Only file nodes reach the
            // download below.
            if (node == null) return;

            ArchNodeTag tag = GetTag(node);
            if (tag == null) return;

            if (tag.FileRow == null) return;
            ViewFile(tag.AffixID);
        }

        //预览文件
        void ViewFile(string affixID)
        {
            // Saves one stored file locally. It looks up file_name and file_type for the ID and
            // asks for a save path with a filter built from the type. It then downloads with
            // BIMFile under a progress window and opens the target folder. Example: file_type
            // "pdf" gives the filter "文件|*.pdf".
            DataRow dr = FileService.GetSysFileInfo(affixID);
            using (SaveFileDialog sdlg = new SaveFileDialog())
            {
                sdlg.Title = "文件保存路径";
                sdlg.FileName = dr["file_name"].ToString();
                sdlg.Filter = string.Format("文件|*.{0}", dr["file_type"].ToString());
                // Cancelling the dialog ends the method before any download starts.
                if (sdlg.ShowDialog() != DialogResult.OK) return;

                if (string.IsNullOrEmpty(sdlg.FileName))
                {
                    BIMHelper.ShowMessage("无效的保存路径！");
                    return;
                }

                bool success = false;
                string info = null;
                BIMFile file = new BIMFile("BIMFileDownload");

                // The using block closes the progress window even if Download throws.
                using (Progress progress = new Progress(file.DownloadStep, Progress.s_FileDownloading, true))
                {
                    success = file.Download(progress, affixID, sdlg.FileName, ref info);
                }

                if (success)
                {
                    BIMHelper.ShowMessage("下载正常完成.");
                    try
                    {
                        // Opens the folder that holds the saved file. Any failure here is
                        // swallowed, so a completed download is not followed by an error.
                        Process.Start(Path.GetDirectoryName(sdlg.FileName));
                    }
                    catch (Exception) { }
                }
                else
                {
                    // Download fills info through ref, and it carries the failure text.
                    BIMHelper.ShowMessage(info);
                }
            }
        }
        #region 加载数据
        /// <summary>
        /// 创建节点
        /// </summary>
        TreeNode CreateNode(ArchNodeTag tag)
        {
            // Picks the node's image key. Folders start as "folder". File nodes use their
            // extension as the key and add an icon to imgList when that key is missing, so all
            // "pdf" files share one icon. A folder whose DataID is non-empty gets "Image08"
            // instead.
            string key = "folder";
            if (tag.FileRow != null)
            {
                key = tag.FileExt;
                BIMHelper.AppendIconWhenNoExist(imgList, key);
            }
            if (tag.FolderRow != null && !string.IsNullOrEmpty(tag.DataID))
            {
                key = "Image08";
            }

            TreeNode node = new TreeNode();
            node.Text = tag.NodeName;
            node.ImageKey = key;
            // The same key is used for the selected image, so the icon does not change when the
            // node is selected.
            node.SelectedImageKey = node.ImageKey;

            // Every real node carries its ArchNodeTag. GetTag, the Is* checks and the menus all
            // depend on it.
            node.Tag = tag;
            if (tag.FolderRow != null)
            {
                // Folders get one child with empty text and no tag, so the tree draws an expand
                // glyph before any children are fetched. RemoveNullNode removes exactly this shape
                // on the first load.
                node.Nodes.Add("");
            }

            return node;
        }

        //根据节点类型设置节点上下文菜单
        void SetContextMenuStrip(TreeNode node)
        {
            // Overload for callers that do not need to know whether a project-scoped folder was
            // seen.
            bool hasProjNode = false;
            SetContextMenuStrip(node, ref hasProjNode);
        }

        /// <summary>
        /// Attaches a menu by ancestry, checked in this order: anything under the borrow folder,
        /// then anything under the other folder, then folders below a project node. A folder
        /// matching none of these gets no menu; a project node itself is one, because IsProjNode
        /// returns false for it. File nodes outside both special folders always get cmFile.
        /// </summary>
        void SetContextMenuStrip(TreeNode node, ref bool hasProjNode)
        {
            ArchNodeTag tag = GetTag(node);
            if (tag == null) return;

            if (tag.FolderRow != null)
            {
                if (IsBorrowFolder(node))
                {
                    node.ContextMenuStrip = cmBorrowFolder;
                }
                else if (IsOtherFolder(node))
                {
                    node.ContextMenuStrip = cmOtherFolder;
                }
                else if (IsProjNode(node))
                {
                    node.ContextMenuStrip = cmProjFolder;
                    // Tells LoadFolders that this batch holds at least one folder under a project.
                    // That is the condition for caching the project's permission table.
                    hasProjNode = true;
                }
            }
            else if (tag.FileRow != null)
            {
                if (IsBorrowFolder(node))
                {
                    node.ContextMenuStrip = cmBorrowFile;
                }
                else if (IsOtherFolder(node))
                {
                    node.ContextMenuStrip = cmOtherFile;
                }
                else
                {
                    node.ContextMenuStrip = cmFile;
                }
            }

        }
        //获取节点标签
        ArchNodeTag GetTag(TreeNode node) => node == null ? null : node.Tag as ArchNodeTag;

        //读取子节点数据
        DataTable GetNodeData(TreeNode parent)
        {
            // Fetches the file rows to show under a folder, and only for nodes below a project
            // node. IsProjNode returning true means parent carries an ArchNodeTag, so tag below is
            // non-null.
            if (!IsProjNode(parent)) return null;

            DataTable dt = null;
            ArchNodeTag tag = GetTag(parent);

            // Sheet nodes have no file children.
            if (tag.IsSheetNode) return null;

            int proj_id = tag == null ? 0 : tag.Proj_ID;
            string catalog_id = tag == null ? null : tag.FolderID;
            // Folders under a special folder ask for the "other" type, and all others use
            // _defaultCatalog.
            string nodetype = IsSpecialFolder(parent) ? "other" : _defaultCatalog;

            // Without a DataID, the files come from the folder's project, type and catalog ID.
            // With one, the "BorrowFile" query runs with the DataID and the folder row.
            if (string.IsNullOrEmpty(tag.DataID))
            {
                dt = DiskService.GetCloudDiskFiles(proj_id, nodetype, catalog_id);
            }
            else
            {
                dt = DiskService.GetCloudDiskFiles(proj_id, "BorrowFile",
                    tag.DataID, tag.FolderRow);
            }

            return dt;
        }
        //节点是否显示
        bool IsRowVisible(DataRow dr, string filter)
        {
            // Decides whether a row from the flat folder table belongs at the current level. Here
            // filter is the parent's catalog ID, not the search keyword. With no ID, the top level
            // is the rows whose upload_id is empty; otherwise the children are the rows whose
            // catalog_type equals that ID. Example: pid "12" keeps rows with catalog_type "12" and
            // drops all others.
            if (string.IsNullOrEmpty(filter))
            {
                if (dr["upload_id"].ToString().Length == 0)
                {
                    return true;
                }
            }
            else
            {
                if (dr["catalog_type"].ToString() == filter)
                {
                    return true;
                }
            }

            return false;
        }
        //加载目录节点
        void CreateFolderNodes(TreeNode parent, DataTable dt, string pid, string filter, ref bool hasProjNode)
        {
            // Builds a subtree from one flat table by recursion. The borrow and other folders' IDs
            // are replaced by "API", so their children are the rows whose catalog_type is "API".
            if (IsSpecialFolder(pid)) pid = "API";

            // A search keyword switches to a flat list: every returned row becomes a node at this
            // level, and there is no recursion.
            bool isCategoryNode = !string.IsNullOrEmpty(filter);
            TreeNodeCollection nodeColls = parent == null ? tvFolder.Nodes : parent.Nodes;

            foreach (DataRow dr in dt.Rows)
            {
                if (isCategoryNode || IsRowVisible(dr, pid))
                {
                    // Each folder node's tag is built from its row, with the node it is added
                    // under as its parent.
                    ArchNodeTag tag = new ArchNodeTag(parent, dr, null);
                    TreeNode node = CreateNode(tag);

                    nodeColls.Add(node);
                    SetContextMenuStrip(node, ref hasProjNode);

                    if (!isCategoryNode)
                    {
                        // Recursing with the row's own catalog_id finds its children in the same
                        // table, so one server call yields a whole nested level. The table is
                        // scanned once per created node. Example: row A (catalog_id 1, upload_id
                        // empty) becomes a top node, and row B (catalog_id 2, upload_id set,
                        // catalog_type 1) is placed under A.
                        CreateFolderNodes(node, dt, dr["catalog_id"].ToString(),
                            filter, ref hasProjNode);
                    }
                }
            }

            // A search that leaves exactly one node at this level expands it, which fires
            // BeforeExpand and loads its children.
            if (isCategoryNode && nodeColls.Count == 1)
            {
                nodeColls[0].Expand();
            }
        }
        //获取支持上传的文件类型
        string GetUploadTypes()
        {
            // Builds one combined OpenFileDialog filter from DiskService.GetAllowFileExts. Entries
            // that start with "*" are used as patterns and labelled as they are. Any other entry
            // is placed inside a fixed description and mapped to the pattern "*.dwg". Example:
            // ["*.pdf", "X"] gives the label "*.pdf文件" plus a label containing "X", with the
            // patterns "*.pdf;*.dwg". An empty list gives an empty pattern part after the pipe.
            StringBuilder filter = new StringBuilder();
            StringBuilder allExts = new StringBuilder();

            List<string> allowExts = DiskService.GetAllowFileExts();
            foreach (string it in allowExts)
            {
                string desc = null;

                // A separator is added before every entry except the first, so neither list starts
                // or ends with ";".
                if (filter.Length > 0) filter.Append(";");
                if (allExts.Length > 0) allExts.Append(";");

                if (it.StartsWith("*"))
                {
                    desc = string.Format("{0}文件", it);
                }
                else
                {
                    desc = string.Format("AutoCAD 2007 {0}文件 (*.dwg)", it);
                }

                filter.Append(desc);
                allExts.Append(it.StartsWith("*") ? it : "*.dwg");
            }

            // Result shape: "所有支持的类型(descA;descB)|patA;patB". The part before the pipe is the label,
            // and the part after it is the pattern list the dialog filters on.
            return string.Format("所有支持的类型({0})|{1}", filter, allExts);
        }

        //判断是否是项目节点
        bool IsProjNode(TreeNode node)
        {
            // Walks up from node to the nearest ancestor whose tag is flagged IsProjNode, and
            // returns true only when that ancestor is not the node itself. A project node
            // therefore gives false, its descendants give true, and nodes with no project above
            // them give false. The walk also stops at any node without an ArchNodeTag, such as the
            // placeholder child.
            TreeNode parent = node;
            while (parent != null && parent.Tag is ArchNodeTag)
            {
                ArchNodeTag tag = parent.Tag as ArchNodeTag;
                if (tag.IsProjNode)
                {
                    return parent != node;
                }
                parent = parent.Parent;
            }
            return false;
        }
        //判断是否是“已借用的文件”节点
        bool IsBorrowFolder(TreeNode node)
        {
            // True when node or any tagged ancestor is the borrow folder. Every node in that
            // subtree shares the borrow-folder menus.
            for (TreeNode parent = node; parent != null && parent.Tag is ArchNodeTag; )
            {
                ArchNodeTag tag = parent.Tag as ArchNodeTag;
                if (IsBorrowFolder(tag.FolderID))
                {
                    return true;
                }
                parent = parent.Parent;
            }
            return false;
        }
        //判断是否是“其他的文件”节点
        bool IsOtherFolder(TreeNode node)
        {
            // True when node or any tagged ancestor is the other folder.
            for (TreeNode parent = node; parent != null && parent.Tag is ArchNodeTag; )
            {
                ArchNodeTag tag = parent.Tag as ArchNodeTag;
                if (IsOtherFolder(tag.FolderID))
                {
                    return true;
                }
                parent = parent.Parent;
            }
            return false;
        }
        //判断是否在特殊文件夹下
        bool IsSpecialFolder(TreeNode node)
        {
            // True when node or any tagged ancestor is either special folder. A null node gives
            // false, which LoadFolders relies on for the root.
            for (TreeNode parent = node; parent != null && parent.Tag is ArchNodeTag; parent = parent.Parent)
            {
                ArchNodeTag tag = parent.Tag as ArchNodeTag;
                if (IsSpecialFolder(tag.FolderID))
                {
                    return true;
                }
            }
            return false;
        }
        //判断是否是“已借用的文件”代码
        bool IsBorrowFolder(string catalog_id)
        {
            // Matches the borrow folder's code ignoring case, so "borrowfolder" counts. A null ID
            // gives false.
            return string.Equals(catalog_id, "BorrowFolder",
                StringComparison.OrdinalIgnoreCase);
        }
        //判断是否是“其他的文件”代码
        bool IsOtherFolder(string catalog_id)
        {
            // Matches the other folder's code ignoring case. A null ID gives false.
            return string.Equals(catalog_id, "OtherFolder",
                StringComparison.OrdinalIgnoreCase);
        }
        //判断是否是特殊文件夹
        bool IsSpecialFolder(string catalog_id)
        {
            return IsBorrowFolder(catalog_id) || IsOtherFolder(catalog_id);
        }
        //移除虚拟子节点
        void RemoveNullNode(TreeNodeCollection nodes)
        {
            // Only the first child is checked, and it is removed only if it has no tag and empty
            // text. Real nodes always carry a tag, so they are never removed here.
            if (nodes.Count > 0 && nodes[0].Tag == null && string.IsNullOrEmpty(nodes[0].Text))
            {
                nodes.RemoveAt(0);
            }
        }
        //加载子节点
        void LoadFolders(TreeNode parent)
        {
            // Loads one level of children for parent, or the root when parent is null. Folders
            // come first, from one GetCloudDiskFolders call turned into nested nodes by
            // CreateFolderNodes, then file rows from GetNodeData. It is called on expand, by
            // RefreshSelectNode, and by the recursive download and borrow walks so that a folder's
            // children exist before they are read.
            ArchNodeTag tag = GetTag(parent);
            // Sheet nodes and file nodes have no children to fetch.
            if (tag != null && tag.IsSheetNode) return;
            if (tag != null && tag.FileRow != null) return;

            int proj_id = tag == null ? 0 : tag.Proj_ID;
            string catalog_id = tag == null ? null : tag.FolderID;
            // The search keyword applies only at the root.
            string filter = parent == null ? _filterCatalog : null;
            string nodetype = tag == null ? null : tag.NodeType;

            string catalogType = _defaultCatalog;
            // Type precedence: special-folder ancestry gives "other", otherwise a root keyword
            // gives "search", otherwise _defaultCatalog is used. At the root IsSpecialFolder(null)
            // is false, so a keyword selects "search".
            if (IsSpecialFolder(parent))
            {
                catalogType = "other";
            }
            else if (!string.IsNullOrEmpty(filter))
            {
                catalogType = "search";
            }

            /*虚拟节点*/
            TreeNodeCollection nodes = parent == null ? tvFolder.Nodes : parent.Nodes;
            RemoveNullNode(nodes);
            // Once the placeholder is gone, any remaining child means this node was already
            // loaded, so nothing is fetched again. The root, by contrast, is always cleared and
            // rebuilt.
            if (parent != null)
            {
                if (nodes.Count > 0)
                {
                    return;
                }
            }
            else
            {
                tvFolder.Nodes.Clear();
            }

            //加载子目录
            DataTable dt = DiskService.GetCloudDiskFolders(proj_id, catalogType,
                nodetype, catalog_id, _online, filter);

            // A root search with no result shows a no-permission message and leaves the tree
            // empty, because it was cleared above.
            if (parent == null && !string.IsNullOrEmpty(filter)
                && (dt == null || dt.Rows.Count == 0))
            {
                BIMHelper.ShowMessage("无权限，请联系管理员.");
                return;
            }

            if (dt != null)
            {
                bool hasProjNode = false;
                CreateFolderNodes(parent, dt, catalog_id, filter, ref hasProjNode);

                //获取权限
                if (parent != null && tag != null && tag.IsProjNode && hasProjNode
                    && !_archPermDict.ContainsKey(tag.Proj_ID))
                {
                    DataTable tabPerms = DiskService.GetArtTreePermission_old(tag.Proj_ID, "virtual", null);
                    if (tabPerms != null)
                    {
                        _archPermDict[tag.Proj_ID] = tabPerms;
                    }
                }
            }

            // File rows are added only under a real folder with a positive project ID and a
            // catalog ID, so the root level never gets file nodes. They are appended after the
            // folders, so folders appear first.
            if (tag != null && proj_id > 0 && !string.IsNullOrEmpty(catalog_id))
            {
                DataTable tabFiles = GetNodeData(parent);
                if (tabFiles != null)
                {
                    foreach (DataRow dr in tabFiles.Rows)
                    {
                        ArchNodeTag fileTag = new ArchNodeTag(parent, null, dr);
                        // Rows without a file name are skipped.
                        if (string.IsNullOrEmpty(fileTag.FileName)) continue;

                        TreeNode node = CreateNode(fileTag);
                        nodes.Add(node);

                        // Each file node gets its menu here. Folder nodes got theirs inside
                        // CreateFolderNodes.
                        SetContextMenuStrip(node);
                    }
                }
            }
        }
        #endregion
        #region 查询
        //搜索框失去焦点
        void txtSearch_Leave(object sender, EventArgs e)
        {
            // Together with the Enter handler below, this acts as a watermark. Blank text on leave
            // is replaced by the NullText placeholder, which is also the initial EditValue.
            if (txtSearch.Text.Trim() == string.Empty)
            {
                txtSearch.Text = txtSearch.Properties.NullText;
            }
        }
        //搜索框获得焦点
        void txtSearch_Enter(object sender, EventArgs e)
        {
            // The placeholder is cleared on focus so that typing does not append to it.
            if (txtSearch.Text.Trim() == txtSearch.Properties.NullText)
            {
                txtSearch.Text = string.Empty;
            }
        }
        //按关键字重新加载
        void SearchFolders()
        {
            // The keyword is stored and the root is rebuilt, and the borrow counter is refreshed
            // too. An empty keyword brings back the normal unfiltered root.
            _filterCatalog = txtSearch.Text.Trim();
            LoadFolders(null);
            RefreshBorrowFile();
        }
        //显示借用文件列表
        void ShowBorrowFiles()
        {
            // Opens a new non-modal borrow list on each call. Its add event brings this panel's
            // tab forward, and its delete and create-flow events refresh the borrow counter here.
            FrmDiskArchBorrowFile frm = new FrmDiskArchBorrowFile();
            frm.LoaData();
            frm.AppendArch += BorrowForm_AppendArch;
            frm.DeleteArch += BorrowForm_DeleteArch;
            frm.CreateFlow += BorrowForm_CreateFlow;
            frm.Show();
        }
        //搜索框按钮
        void txtSearch_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            // Buttons are told apart by the Tag values set in InitializeComponent. The borrow
            // button's Tag is matched by prefix.
            if (e.Button.Tag != null && e.Button.Tag.ToString() == "search")
            {
                SearchFolders();
            }
            if (e.Button.Tag != null && e.Button.Tag.ToString().StartsWith("borrow"))
            {
                ShowBorrowFiles();
            }
        }
        //搜索框回车
        void txtSearch_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // The Return key runs the same search as the search button.
            if (e.KeyCode == Keys.Return)
            {
                SearchFolders();
            }
        }
        //查找所在的选项卡
        TabPage FindTabPage(Control control)
        {
            // Walks the Parent chain, starting with the control itself, and returns the nearest
            // TabPage. It returns null if the control is not inside one.
            for (Control parent = control; parent != null; parent = parent.Parent)
            {
                if (parent is TabPage)
                {
                    return parent as TabPage;
                }
            }
            return null;
        }
        //借用文件夹上下文菜单
        void cmBorrowFolder_Opening(object sender, CancelEventArgs e)
        {
            // Every Opening handler cancels when nothing is selected, so a menu never opens
            // without a target node.
            TreeNode node = tvFolder.SelectedNode;
            if (node == null)
            {
                e.Cancel = true;
                return;
            }

            ArchNodeTag tag = node.Tag as ArchNodeTag;
            // speFolder is true only on the borrow or other folder node itself, not on its
            // subfolders. The upload, download, preview and borrow items are therefore hidden at
            // that node and shown below it.
            bool speFolder = IsSpecialFolder(tag.FolderID);

            // Each item is gated by its own action in the add map. A parent item shows when any of
            // its three sub-items shows.
            bool addEnable = HasGlobalPermission(_AddPermission, "Add");
            bool appendCatalogVisible = addEnable && !speFolder;

            bool downloadOrig = !speFolder && HasGlobalPermission(_AddPermission, "AppendDownloadMenu");
            bool downloadPrint = !speFolder && HasGlobalPermission(_AddPermission, "Published");
            bool downloadSign = !speFolder && HasGlobalPermission(_AddPermission, "Signed");
            bool appendDownloadVisible = downloadOrig | downloadPrint | downloadSign;

            bool previewOrig = !speFolder && HasGlobalPermission(_AddPermission, "PreViewMenu");
            bool previewPrint = !speFolder && HasGlobalPermission(_AddPermission, "PreViewPrint");
            bool previewSign = !speFolder && HasGlobalPermission(_AddPermission, "PreViewConfirm");
            bool appendPreViewVisible = previewOrig | previewPrint | previewSign;

            bool borrowVisible = !speFolder;
            // The delete item is always hidden in this menu.
            bool deleteFolderVisible = false;

            Menu_CreateFolder.Visible = addEnable;
            Menu_DeleteCatalog.Visible = deleteFolderVisible;
            sepBorrowFolder1.Visible = appendCatalogVisible;
            Menu_AppendArch_CliViz.Visible = appendCatalogVisible;
            Menu_AppendArch_CliDir.Visible = appendCatalogVisible;
            Menu_AppendFile_CliViz.Visible = appendCatalogVisible;
            Menu_AppendFile_PubViz.Visible = appendCatalogVisible;
            // The second separator appears only when it sits between visible upload items and a
            // visible download or preview group.
            sepBorrowFolder2.Visible = appendCatalogVisible && (appendDownloadVisible || appendPreViewVisible);
            Menu_DownFolder.Visible = appendDownloadVisible;
            Menu_DownFolderOrig.Visible = downloadOrig;
            Menu_DownFolderPrint.Visible = downloadPrint;
            Menu_DownFolderSign.Visible = downloadSign;
            Menu_PreFolder.Visible = appendPreViewVisible;
            Menu_PreFolderOrig.Visible = previewOrig;
            Menu_PreFolderPrint.Visible = previewPrint;
            Menu_PreFolderSign.Visible = previewSign;
            Menu_BorrowFolder.Visible = borrowVisible;

            // The menu is cancelled only when every item would be hidden. Example: on the borrow
            // folder node, for a user without "Add", all flags are false and the menu does not
            // open. On any subfolder borrowVisible is true, so the menu opens.
            if (!addEnable && !appendCatalogVisible && !appendDownloadVisible &&
                !appendPreViewVisible && !deleteFolderVisible && !borrowVisible)
            {
                e.Cancel = true;
            }
        }
        //借用文件上下文菜单
        void cmBorrowFile_Opening(object sender, CancelEventArgs e)
        {
            TreeNode node = tvFolder.SelectedNode;
            if (node == null)
            {
                e.Cancel = true;
                return;
            }

            // deleteEnable only takes part in the cancel test, because the delete item itself is
            // always hidden.
            bool deleteEnable = HasGlobalPermission(_AddPermission, "Delete");

            bool downloadOrig = PermissionUploadFile(node);
            bool downloadPrint = PermissionDownloadFile(node);
            bool downloadSign = PermissionPreviewFile(node);

            // The original-file preview also needs the node text to pass
            // DiskService.IsAllowPreviewFile.
            bool previewOrig = PermissionBorrowFile(node) && DiskService.IsAllowPreviewFile(node.Text);
            bool previewPrint = PermissionBorrowFileEdit(node);
            bool previewSign = PermissionBorrowFilePublish(node);

            bool previewVisible = previewOrig | previewPrint | previewSign;
            bool downloadVisible = downloadOrig | downloadPrint | downloadSign;
            // Because borrowVisible is always true, the cancel test below never cancels once a
            // node is selected.
            bool borrowVisible = true;
            bool deleteVisible = false;

            Menu_FileDelete.Visible = deleteVisible;
            Menu_FileDownload.Visible = downloadVisible;
            Menu_FileDownloadOrig.Visible = downloadOrig;
            Menu_FileDownloadPrint.Visible = downloadPrint;
            Menu_FileDownloadSign.Visible = downloadSign;
            Menu_FilePreview.Visible = previewVisible;
            Menu_FilePreviewOrig.Visible = previewOrig;
            Menu_FilePreviewPrint.Visible = previewPrint;
            Menu_FilePreviewSign.Visible = previewSign;
            Menu_FileBorrow.Visible = borrowVisible;

            if (!deleteEnable && !downloadVisible && !previewVisible && !deleteVisible && !borrowVisible)
            {
                e.Cancel = true;
            }
        }
        //新建文件夹
        void Menu_AppendFile_ClickViz(object sender, EventArgs e)
        {
            // Creates a subfolder under the selected folder through FrmCatalog. Both create-folder
            // items, in the borrow menu and the other menu, run this. Nothing is shown when the
            // insert fails.
            string info = null;
            TreeNode node = tvFolder.SelectedNode;
            // On the special folder node itself, FolderID is a code rather than a number, so the
            // folder row's folder_id column is used there. Any other folder's FolderID is parsed
            // with Convert.ToInt32, which throws on text that is not a number. Priority is 9 under
            // the borrow folder and 5 elsewhere.
            ArchNodeTag tag = GetTag(node);

            /*dirname*/
            string dirname = tag.FolderRow["dirname"].ToString();

            /*catalogID*/
            int catalogID = IsSpecialFolder(tag.FolderID) ? Convert.ToInt32(tag.FolderRow["folder_id"]) : Convert.ToInt32(tag.FolderID);

            /*priority*/
            int priority = IsBorrowFolder(node) ? 9 : 5;

            using (FrmCatalog frm = new FrmCatalog(true))
            {
                frm.Text = Menu_CreateFolder.Text;
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    // InsertCatalogData takes the user, directory name, parent ID, priority and
                    // new name, and returns the new catalog ID through out into catalogID. On
                    // success the parent is reloaded so the new folder appears.
                    bool success = DataUtility.InsertCatalogData(WebService.s_UserID,
                        dirname, catalogID, priority, null, frm.txtName.Text.Trim(), null, false, 2, out catalogID, ref info);

                    if (success)
                    {
                        RefreshSelectNode(node);
                    }
                }
            }
        }
        //删除子节点
        void Menu_DeleteCatalog_ClickViz(object sender, EventArgs e)
        {
            // Deletes the selected folder in one of two ways, chosen by its loaded children.
            // CountProtoNodes counts only loaded, tagged children, so a folder that was never
            // expanded counts 0 and takes the direct path.
            string info = null;
            TreeNode node = tvFolder.SelectedNode;
            ArchNodeTag tag = GetTag(node);

            /*catalogID*/
            int catalogID = Convert.ToInt32(tag.FolderID);

            /*path*/
            string path = GetFullPath(node, true);
            //删除旧数据
            if (CountProtoNodes(node) > 0)
            {
                // With loaded children, the FrmDeleteCatalog dialog decides. If DeleteRootNode is
                // set, the node itself is removed; otherwise only its contents were deleted and
                // the node is reloaded.
                using (FrmDeleteCatalog frm = new FrmDeleteCatalog(catalogID))
                {
                    if (frm.ShowDialog() == DialogResult.OK)
                    {
                        if (frm.DeleteRootNode)
                        {
                            node.Remove();
                        }
                        else
                        {
                            RefreshSelectNode(node);
                        }
                    }
                }

            }
            //删除新数据
            else
            {
                // Without loaded children, a plain OK/Cancel confirmation is asked first.
                var answer = BIMHelper.ShowQuestion("确定删除吗？", MessageBoxButtons.OKCancel);
                if (answer == DialogResult.OK)
                {
                    // On success the node is removed, and a log entry is written with the path
                    // captured before the removal.
                    bool success = DataUtility.DeleteCatalog(catalogID, ref info);
                    if (success)
                    {
                        node.Remove();
                        DataUtility.AddCadLog("删除" + path, string.Empty, ref info);
                    }
                }
            }
        }
        //云端菜单 - 添加文件
        void Menu_AppendArch_CliViz_Click(object sender, EventArgs e)
        {
            // Uploads the chosen files into the selected folder, and the other-folder menu reaches
            // this too. The folder ID must parse as an integer, and the empty-path guard stops the
            // upload when GetFullPath yields nothing.
            TreeNode node = tvFolder.SelectedNode;
            ArchNodeTag tag = GetTag(node);

            /*catalogID*/
            int catalogID = Convert.ToInt32(tag.FolderID);

            /*path*/
            string path = GetFullPath(node, true);
            if (string.IsNullOrEmpty(path))
            {
                BIMHelper.ShowMessage("无效文件夹!");
                return;
            }

            /*fns*/
            var fns = GetParentCatalogIDs(node);

            /*nodetype*/
            string nodetype = IsSpecialFolder(node) ? "other" : "";

            /*AppSetting*/
            string name = "BIMProjectPanel-DownloadUploadFolder";
            // The last used directory is stored under one setting name. Both upload handlers here
            // and the project upload handlers share it, so all of them open in the same place.
            string defDir = BIMSetting.GetSetting(name);

            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Title = Menu_AppendArch_CliViz.Text;
                dlg.Multiselect = true;
                // The dialog allows multiple selection and uses the combined filter from
                // GetUploadTypes.
                dlg.Filter = GetUploadTypes();

                if (!string.IsNullOrEmpty(defDir) && Directory.Exists(defDir))
                {
                    dlg.InitialDirectory = defDir;
                }

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    // DwgHelper.CheckSubmitFileVersion can reject the selection, in which case
                    // nothing is uploaded.
                    bool pass = DwgHelper.CheckSubmitFileVersion(dlg.FileNames, dlg.Title);
                    if (!pass) { return; }

                    // The directory of the first selected file becomes the next default.
                    BIMSetting.SetSetting(name, Path.GetDirectoryName(dlg.FileName));

                    //上传
                    using (Progress frm = new Progress(dlg.FileNames.Length, "正在上传" + dlg.Title + "，请稍候..."))
                    {
                        // The progress window is sized by file count but advanced only once. The
                        // whole selection goes to the server in one UploadArchFiles call, with the
                        // folder ID, node type and catalog chain.
                        frm.Next();
                        DiskService.UploadArchFiles(catalogID, nodetype, fns, dlg.FileNames);
                    }

                    //刷新
                    RefreshSelectNode(node);
                }
            }
        }
        //云端菜单 - 添加文件夹
        void Menu_AppendArch_CliDir_Click(object sender, EventArgs e)
        {
            // Uploads a local directory into the selected folder with UploadBIMArchFolder. It uses
            // the same folder ID parsing, path guard and remembered directory as the file upload.
            TreeNode node = tvFolder.SelectedNode;
            ArchNodeTag tag = GetTag(node);

            /*catalogID*/
            int catalogID = Convert.ToInt32(tag.FolderID);

            /*path*/
            string path = GetFullPath(node, true);
            if (string.IsNullOrEmpty(path))
            {
                BIMHelper.ShowMessage("无效文件夹!");
                return;
            }

            /*fns*/
            var fns = GetParentCatalogIDs(node);

            /*nodetype*/
            string nodetype = IsSpecialFolder(node) ? "other" : "";

            /*AppSetting*/
            string name = "BIMProjectPanel-DownloadUploadFolder";
            string defDir = BIMSetting.GetSetting(name);

            using (FolderBrowserDialog dlg = new FolderBrowserDialog())
            {
                dlg.Description = Menu_AppendArch_CliDir.Text;

                if (!string.IsNullOrEmpty(defDir) && Directory.Exists(defDir))
                {
                    dlg.SelectedPath = defDir;
                }

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    // The chosen directory itself is remembered, not its parent.
                    BIMSetting.SetSetting(name, dlg.SelectedPath);

                    //上传
                    using (Progress frm = new Progress("正在上传" + dlg.Description + "，请稍候..."))
                    {
                        frm.Next();
                        DiskService.UploadBIMArchFolder(catalogID, fns, dlg.SelectedPath);
                    }

                    //刷新
                    RefreshSelectNode(node);
                }
            }
        }
        //创建新文档
        void TreeView_CreateOffice(string title, TreeNode node, int proj_id, int catalogID, 
            DataTable dt, string flei, string strc)
        {
            // Shows FrmDiskArchCreateFile non-modally. The file is created in FormClosing, so the
            // result is known only when the dialog closes. The lambda captures node, proj_id and
            // catalogID as they are at this point.
            FrmDiskArchCreateFile frm = new FrmDiskArchCreateFile();
            frm.Text = title;
            frm.InitTemplates(dt, flei, strc);
            frm.FormClosing += (s2, e2) =>
            {
                if (frm.DialogResult == DialogResult.OK)
                {
                    bool success = false;
                    try
                    {
                        success = DiskService.CreateDiskOfficeFile(-999, proj_id, catalogID, "office", frm.NewFileName, frm.TemplateAffixID);
                    }
                    catch (Exception ex)
                    {
                        // If an error is thrown, the close is cancelled and the message is shown.
                        // The dialog stays open with its input for another try.
                        e2.Cancel = true;
                        BIMHelper.ShowMessage("创建失败。" + ex.Message);
                        success = false;
                    }

                    if (success)
                    {
                        // On success the folder is reloaded so the new file node appears.
                        RefreshSelectNode(node);
                    }
                }
            };
            frm.Show();
        }
        //云端菜单 - 添加新Office文件
        void Menu_AppendFile_CliViz_Click(object sender, EventArgs e)
        {
            // Creates a new document from the folder's template list, passing "'office'" as the
            // type string. An empty list stops with a message before any dialog opens.
            TreeNode node = tvFolder.SelectedNode;
            ArchNodeTag tag = GetTag(node);

            /*catalogID*/
            int catalogID = Convert.ToInt32(tag.FolderID);

            /*path*/
            string path = GetFullPath(node, true);
            if (string.IsNullOrEmpty(path))
            {
                BIMHelper.ShowMessage("无效文件夹!");
                return;
            }

            /*var dt*/
            var dt = DiskService.GetBIMTemplateFiles(catalogID);
            if (dt.Rows.Count == 0)
            {
                BIMHelper.ShowMessage("项目文件类型维护中，请联系项目负责人");
                return;
            }

            TreeView_CreateOffice(Menu_AppendFile_CliViz.Text, node, tag.Proj_ID, catalogID, dt,
                "file_template_type_project=", "'office'");
        }

        //云端菜单 - 添加公共文件
        void Menu_AppendFile_PubViz_Click(object sender, EventArgs e)
        {
            // Same flow as the office document handler, but the templates come from the project
            // through GetPubTemplateFiles and the type string is "'pub'". The other folder's menu
            // reaches this too.
            TreeNode node = tvFolder.SelectedNode;
            ArchNodeTag tag = GetTag(node);

            /*catalogID*/
            int catalogID = Convert.ToInt32(tag.FolderID);

            /*path*/
            string path = GetFullPath(node, true);
            if (string.IsNullOrEmpty(path))
            {
                BIMHelper.ShowMessage("无效文件夹!");
                return;
            }

            /*dt*/
            var dt = DiskService.GetPubTemplateFiles(tag.Proj_ID);
            if (dt.Rows.Count == 0)
            {
                BIMHelper.ShowMessage("公共文件类型维护中，请联系项目负责人");
                return;
            }

            TreeView_CreateOffice(Menu_AppendFile_PubViz.Text, node, tag.Proj_ID, catalogID, dt,
                "file_template_type_project=", "'pub'");
        }
        //下载文件夹
        void TreeView_DownFolder(string title, TreeNode node, string upload)
        {
            // Asks for a local destination, then copies the folder subtree into it through
            // Download while a progress window shows. The success message and the opening of the
            // destination follow whenever Download returns without throwing.
            using (FolderBrowserDialog dlg = new FolderBrowserDialog())
            {
                dlg.Description = title;
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    using (new Progress("正在下载，请稍候..."))
                    {
                        Download(title, node, upload, dlg.SelectedPath);
                    }

                    BIMHelper.ShowMessage("下载成功！");
                    try
                    {
                        System.Diagnostics.Process.Start(dlg.SelectedPath);
                    }
                    catch (Exception) { }
                }
            }
        }
        //下载
        void Download(string title, TreeNode folderNode, string upload, string path)
        {
            // Loads the children first, so a folder that was never expanded is downloaded with its
            // contents. If they are already loaded, LoadFolders returns without fetching.
            LoadFolders(folderNode);

            //创建本地文件夹
            string dirPath = Path.Combine(path, folderNode.Text);
            // A local directory named after the node text is created under path, or reused if it
            // already exists.
            if (!Directory.Exists(dirPath))
            {
                FileService.CreateDirectory(dirPath);
            }

            ArchNodeTag tag = GetTag(folderNode);
            int proj_id = Convert.ToInt32(tag.FolderID);
            var fns = GetParentCatalogIDs(folderNode);
            string nodetype = IsSpecialFolder(folderNode) ? "other" : "";

            // Files at this level are downloaded before subfolders are visited, so the local tree
            // mirrors the tree view.
            foreach (TreeNode xnode in folderNode.Nodes)
            {
                ArchNodeTag xtag = GetTag(xnode);
                if (xtag.FileRow != null)
                {
                    string affix_id = null;
                    string filename = Path.Combine(dirPath, xnode.Text);

                    // With no column name, the file's AffixID is used. Otherwise the named
                    // column's value is used, and a row without that column is skipped. Example:
                    // upload "affix_id_print" on a row with an empty print column downloads
                    // nothing for that file.
                    if (string.IsNullOrEmpty(upload))
                    {
                        affix_id = xtag.AffixID;
                    }
                    else
                    {
                        affix_id = xtag.FileRow.Table.Columns.Contains(upload)
                            ? xtag.FileRow[upload].ToString() : null;
                    }

                    if (!string.IsNullOrEmpty(affix_id))
                    {
                        DiskService.DownloadArchFiles(affix_id, proj_id, nodetype, fns,
                            filename);
                    }
                }
            }

            //子节点
            foreach (TreeNode xnode in folderNode.Nodes)
            {
                ArchNodeTag xtag = GetTag(xnode);
                if (xtag.FolderRow != null)
                {
                    // Each subfolder recurses with dirPath as its base, one local level deeper.
                    Download(title, xnode, upload, dirPath);
                }
            }
        }

        //预览文件夹
        void TreeView_PreFolder(string title, TreeNode node, string upload)
        {
            // Gathers affix IDs from the folder's loaded subtree, then previews the first one with
            // the whole list. ViewFolder does not load children, so folders that were never
            // expanded add nothing. An empty result shows a message.
            List<string> fns = new List<string>();
            using (new Progress("正在获取数据，请稍候..."))
            {
                ViewFolder(title, node, upload, fns);
            }

            if (fns.Count > 0)
            {
                PreFile(fns[0], fns, node);
            }
            else
            {
                BIMHelper.ShowMessage("没有找到文档.");
            }
        }
        //收集文件夹中的文件
        void ViewFolder(string title, TreeNode parent, string upload, List<string> fns)
        {
            // Collects depth-first, with the files at each level coming before the subfolders.
            // Duplicates are skipped with Contains, so each ID appears once, in first-seen order.
            // The column choice matches Download: an empty upload means AffixID, otherwise the
            // named column is used and skipped when it is missing or empty.
            foreach (TreeNode node in parent.Nodes)
            {
                ArchNodeTag tag = GetTag(node);
                if (tag != null && tag.FileRow != null)
                {
                    if (string.IsNullOrEmpty(upload))
                    {
                        if (!string.IsNullOrEmpty(tag.AffixID) && !fns.Contains(tag.AffixID))
                        {
                            fns.Add(tag.AffixID);
                        }
                    }
                    else
                    {
                        string affix_id = tag.FileRow.Table.Columns.Contains(upload)
                            ? tag.FileRow[upload].ToString() : null;
                        if (!string.IsNullOrEmpty(affix_id) && !fns.Contains(affix_id))
                        {
                            fns.Add(affix_id);
                        }
                    }
                }
            }

            foreach (TreeNode node in parent.Nodes)
            {
                ArchNodeTag tag = GetTag(node);
                if (tag != null && tag.FolderRow != null)
                {
                    ViewFolder(title, node, upload, fns);
                }
            }
        }

        //云端菜单 - 下载原始文件包
        void Menu_DownFolder_Click(object sender, EventArgs e)
        {
            // Download column names are "upload_id" for originals, "affix_id_print" for print and
            // "affix_id_sign" for sign. The title comes from the sender because
            // Menu_OtherDownFolder_Click forwards its own item here.
            TreeNode node = tvFolder.SelectedNode;
            TreeView_DownFolder((sender as ToolStripItem).Text, node, "upload_id");
        }
        //下载打印文件包 
        void Menu_DownFolderPrint_Click(object sender, EventArgs e)
        {
            TreeNode node = tvFolder.SelectedNode;
            TreeView_DownFolder(Menu_DownFolderPrint.Text, node, "affix_id_print");
        }
        //云端菜单 - 下载签名盖章文件包
        void Menu_DownFolderSign_Click(object sender, EventArgs e)
        {
            TreeNode node = tvFolder.SelectedNode;
            TreeView_DownFolder(Menu_DownFolderSign.Text, node, "affix_id_sign");
        }
        //云端菜单 - 预览原始文件包
        void Menu_PreFolder_Click(object sender, EventArgs e)
        {
            // Preview uses the same column names. The sender's text is the title because the
            // other-folder preview forwards here too.
            TreeNode node = tvFolder.SelectedNode;
            TreeView_PreFolder((sender as ToolStripItem).Text, node, "upload_id");
        }
        //预览打印文件包
        void Menu_PreFolderPrint_Click(object sender, EventArgs e)
        {
            TreeNode node = tvFolder.SelectedNode;
            TreeView_PreFolder(Menu_PreFolderPrint.Text, node, "affix_id_print");
        }
        //云端菜单 - 预览签名盖章文件包
        void Menu_PreFolderSign_Click(object sender, EventArgs e)
        {
            TreeNode node = tvFolder.SelectedNode;
            TreeView_PreFolder(Menu_PreFolderSign.Text, node, "affix_id_sign");
        }
        //借用单击
        void MenuFile_Borrow_Click(object sender, EventArgs e)
        {
            // A borrow started by the user: silent is false, so duplicates are reported and the
            // counter refresh and result message follow.
            TreeNode node = tvFolder.SelectedNode;
            BorrowFile(node, false);
        }
        //借用文件
        void BorrowFile(TreeNode node, bool silent)
        {
            // Records one file as borrowed for the current user. Non-files, files without an
            // AffixID, and IDs with no system file info are skipped silently.
            string info = null;
            ArchNodeTag tag = GetTag(node);
            if (tag.FileRow == null || string.IsNullOrEmpty(tag.AffixID)) return;

            DataRow dr = FileService.GetSysFileInfo(tag.AffixID);
            if (dr == null) return;

            ArchNodeTag parentTag = GetTag(node.Parent);
            // The borrow path is the parent folder's '#'-joined path, including the project name.
            // Together with the file name it identifies an existing borrow.
            string borrowPath = GetFullPath(node.Parent, true);

            bool exis = DiskService.ExistsBorrowFile(node.Text, borrowPath);
            // An existing borrow ends the call. Silent mode suppresses the message during batch
            // borrowing.
            if (exis)
            {
                if (!silent)
                {
                    BIMHelper.ShowMessage("该文件已经借用.");
                }
                return;
            }

            // Gets a new row for the borrow insert view and fills it. User, path, project and
            // catalog come from the parent folder, the file name from the node, and the version
            // from file_attribute. The affix ID is stored as both affix_id and model_affix_id.
            DataSet infoset = DataService.CreateDataViewRow("view_table_bim_model_file_insert",
                false, out info);

            DataRow infoRow = infoset.Tables[0].Rows[0];
            infoRow["user_no"] = WebService.s_UserID;
            infoRow["borrow_path"] = borrowPath;
            infoRow["proj_id"] = parentTag.Proj_ID;
            infoRow["catalog_id"] = parentTag.FolderID;
            infoRow["fileold"] = node.Text;
            infoRow["file_version"] = dr["file_attribute"];
            infoRow["affix_id"] = tag.AffixID;
            infoRow["law_path"] = "";
            infoRow["print_time"] = DateTime.Now.ToString();
            infoRow["model_affix_id"] = tag.AffixID;

            // catalog_type is 5 under the borrow folder, 6 under the other folder and 3 elsewhere.
            // Print and sign IDs are copied only under the borrow folder.
            if (IsBorrowFolder(node))
            {
                infoRow["catalog_type"] = 5;
                infoRow["affix_id_print"] = tag.AffixID_print;
                infoRow["affix_id_sign"] = tag.AffixID_sign;
            }
            else if (IsOtherFolder(node))
            {
                infoRow["catalog_type"] = 6;
            }
            else
            {
                infoRow["catalog_type"] = 3;
            }

            bool saved = DataService.UpdateDataView("bim_model_file", infoRow, out info);

            // Silent mode skips both the counter refresh and the message, so DownAllFolders can
            // refresh once after the whole batch.
            if (!silent)
            {
                RefreshBorrowFile();
                BIMHelper.ShowMessage(saved ? "借用成功." : info);
            }
        }
        //刷新借用文件
        void RefreshBorrowFile()
        {
            // Buttons[1] is the borrow button, the second one added in InitializeComponent, with
            // Tag "borrow". It is hidden at zero and otherwise shows the count; for example, 3
            // gives "借用3件".
            int count = DiskService.GetBorrowCout();

            if (count == 0)
            {
                txtSearch.Properties.Buttons[1].Caption = "暂无";
                txtSearch.Properties.Buttons[1].Visible = false;
            }
            else
            {
                txtSearch.Properties.Buttons[1].Caption = "借用" + count.ToString() + "件";
                txtSearch.Properties.Buttons[1].Visible = true;
            }
        }
        //借用所有文件夹
        void DownAllFolders(string title, TreeNode node, string upload)
        {
            // Borrows every qualifying file in the subtree silently and refreshes the counter
            // once. It then opens the borrow list after the progress window has closed.
            using (new Progress("正在借用，请稍候..."))
            {
                DownAllFolderNodes(Menu_BorrowFolder.Text, node, upload);
                RefreshBorrowFile();
            }

            ShowBorrowFiles();
        }

        //借用文档夹 
        void DownAllFolderNodes(string title, TreeNode parent, string upload)
        {
            // Loads this level if needed, borrows its files, then recurses into the subfolders.
            LoadFolders(parent);

            /*借用文件*/
            foreach (TreeNode node in parent.Nodes)
            {
                ArchNodeTag nodeTag = GetTag(node);
                if (nodeTag.FileRow != null)
                {
                    string affix_id = null;
                    if (string.IsNullOrEmpty(upload))
                    {
                        affix_id = nodeTag.AffixID;
                    }
                    else
                    {
                        affix_id = nodeTag.FileRow.Table.Columns.Contains(upload)
                            ? nodeTag.FileRow[upload].ToString() : null;
                    }

                    // A file needs a non-empty value in the chosen column here, and BorrowFile
                    // then also requires a non-empty AffixID. With "upload_id", both must be set.
                    if (!string.IsNullOrEmpty(affix_id))
                    {
                        BorrowFile(node, true);
                    }
                }
            }

            /*借用子文件夹*/
            foreach (TreeNode node in parent.Nodes)
            {
                ArchNodeTag nodeTag = GetTag(node);
                if (nodeTag.FolderRow != null)
                {
                    DownAllFolderNodes(title, node, upload);
                }
            }
        }
        //云端菜单 - 借用文件夹
        void MenuFile_BorrowFilesInClickCom(object sender, EventArgs e)
        {
            // Borrows the folder subtree, filtered on "upload_id".
            TreeNode node = tvFolder.SelectedNode;
            DownAllFolders(Menu_BorrowFolder.Text, node, "upload_id");
        }
        //下载原始文件
        void MenuFile_DownClick(object sender, EventArgs e)
        {
            // Single-file handlers pass the parent folder, so the catalog chain and node type
            // describe where the file sits. The ID string goes through DataUtility.Split into a
            // list for DownFile.
            TreeNode node = tvFolder.SelectedNode;
            ArchNodeTag tag = GetTag(node);
            DownFile(tag.AffixID, node.Parent);
        }
        //下载打印文件
        void MenuFile_DownPrintClick(object sender, EventArgs e)
        {
            // The print and sign variants differ only in which affix ID of the tag they pass.
            TreeNode node = tvFolder.SelectedNode;
            ArchNodeTag tag = GetTag(node);
            DownFile(tag.AffixID_print, node.Parent);
        }
        //下载签名盖章文件
        void MenuFile_DownSignClick(object sender, EventArgs e)
        {
            TreeNode node = tvFolder.SelectedNode;
            ArchNodeTag tag = GetTag(node);
            DownFile(tag.AffixID_sign, node.Parent);
        }
        //预览原始文件
        void MenuFile_ViewClick(object sender, EventArgs e)
        {
            TreeNode node = tvFolder.SelectedNode;
            ArchNodeTag tag = GetTag(node);
            // No ID list is passed, so only this one affix ID is previewed.
            PreFile(tag.AffixID, null, node.Parent);
        }
        //预览打印文件
        void MenuFile_ViewPrintClick(object sender, EventArgs e)
        {
            TreeNode node = tvFolder.SelectedNode;
            ArchNodeTag tag = GetTag(node);
            PreFile(tag.AffixID_print, null, node.Parent);
        }
        //预览签名盖章文件
        void MenuFile_ViewSignClick(object sender, EventArgs e)
        {
            TreeNode node = tvFolder.SelectedNode;
            ArchNodeTag tag = GetTag(node);
            PreFile(tag.AffixID_sign, null, node.Parent);
        }
        //删除
        void Menu_DeleteFile_ClickViz(object sender, EventArgs e)
        {
            // Deletes a file node. The folder's ID and the row's file_id are parsed as integers,
            // and the borrow path gets the fixed prefix from GetBorrowPath. The node leaves the
            // tree only after the server reports success.
            TreeNode node = tvFolder.SelectedNode;
            ArchNodeTag tag = GetTag(node);
            ArchNodeTag parentTag = GetTag(node.Parent);

            DialogResult result = BIMHelper.ShowQuestion("确定删除吗？", MessageBoxButtons.OKCancel);
            if (result == DialogResult.OK)
            {
                int catalogID = Convert.ToInt32(parentTag.FolderID);
                int fileID = Convert.ToInt32(tag.FileRow["file_id"]);
                string borrowPath = GetBorrowPath(node.Parent);
                List<string> fns = GetParentCatalogIDs(node.Parent);

                bool success = DiskService.DeleteBIMFile(fileID, catalogID, "virtual", borrowPath, fns);
                if (success)
                {
                    node.Remove();
                }
            }
        }
        //其他文件夹上下文菜单
        void cmOtherFolder_Opening(object sender, CancelEventArgs e)
        {
            // Follows the same layout rules as the borrow-folder menu, but uses the edit map and
            // has no download or preview sub-items.
            TreeNode node = tvFolder.SelectedNode;
            if (node == null)
            {
                e.Cancel = true;
                return;
            }

            ArchNodeTag tag = node.Tag as ArchNodeTag;
            bool speFolder = IsSpecialFolder(tag.FolderID);

            bool addEnable = HasGlobalPermission(_EditPermission, "Add");
            bool appendCatalogVisible = addEnable && !speFolder;

            bool downloadVisible = !speFolder && HasGlobalPermission(_EditPermission, "AppendDownloadMenu");
            bool previewVisible = !speFolder && HasGlobalPermission(_EditPermission, "PreViewMenu");

            bool borrowVisible = !speFolder;
            bool deleteFolderVisible = false;

            Menu_OtherCreateFolder.Visible = addEnable;
            Menu_OtherDeleteCatalog.Visible = deleteFolderVisible;
            sepOtherFolder1.Visible = appendCatalogVisible;
            Menu_OtherAppendFile.Visible = appendCatalogVisible;
            Menu_OtherAppendDir.Visible = appendCatalogVisible;
            Menu_OtherAppendPub.Visible = appendCatalogVisible;
            sepOtherFolder2.Visible = appendCatalogVisible && (downloadVisible || previewVisible);
            Menu_OtherDownFolder.Visible = downloadVisible;
            Menu_OtherPreFolder.Visible = previewVisible;
            Menu_OtherBorrowFolder.Visible = borrowVisible;

            if (!addEnable && !appendCatalogVisible && !downloadVisible &&
                !previewVisible && !deleteFolderVisible && !borrowVisible)
            {
                e.Cancel = true;
            }
        }
        //其他文件上下文菜单
        void cmOtherFile_Opening(object sender, CancelEventArgs e)
        {
            // Other-file items are gated by the edit map's "Delete", "Borrow" and "BorrowPublish"
            // actions. The preview also needs a previewable file name.
            TreeNode node = tvFolder.SelectedNode;
            if (node == null)
            {
                e.Cancel = true;
                return;
            }

            bool deleteVisible = HasGlobalPermission(_EditPermission, "Delete");
            bool downloadVisible = HasGlobalPermission(_EditPermission, "Borrow");
            bool previewVisible = HasGlobalPermission(_EditPermission, "BorrowPublish") && DiskService.IsAllowPreviewFile(node.Text);
            bool borrowVisible = true;
            bool hidden = false;

            Menu_OtherFileDelete.Visible = deleteVisible;
            Menu_OtherFileDownload.Visible = downloadVisible;
            Menu_OtherFilePreview.Visible = previewVisible;
            Menu_OtherFileDelete.Visible = hidden;
            Menu_OtherFileBorrow.Visible = borrowVisible;

            if (!deleteVisible && !downloadVisible && !previewVisible && !borrowVisible && !borrowVisible)
            {
                e.Cancel = true;
            }
        }
        /// <summary>
        /// The other-folder and other-file items forward to the borrow-folder and borrow-file
        /// handlers. Those read tvFolder.SelectedNode and check ancestry themselves, so the node
        /// type and priority still follow the other folder.
        /// </summary>
        void Menu_OtherCreateFolder_Click(object sender, EventArgs e)
        {
            Menu_AppendFile_ClickViz(sender, e);
        }
        void Menu_OtherDeleteCatalog_Click(object sender, EventArgs e)
        {
            Menu_DeleteCatalog_ClickViz(sender, e);
        }
        void Menu_OtherAppendDir_Click(object sender, EventArgs e)
        {
            Menu_AppendArch_CliDir_Click(sender, e);
        }
        void Menu_OtherAppendFile_Click(object sender, EventArgs e)
        {
            Menu_AppendArch_CliViz_Click(sender, e);
        }
        void Menu_OtherAppendPub_Click(object sender, EventArgs e)
        {
            Menu_AppendFile_PubViz_Click(sender, e);
        }
        void Menu_OtherDownFolder_Click(object sender, EventArgs e)
        {
            Menu_DownFolder_Click(sender, e);
        }
        void Menu_OtherPreFolder_Click(object sender, EventArgs e)
        {
            Menu_PreFolder_Click(sender, e);
        }
        /// <summary>
        /// Runs the same batch borrow as the borrow folder's item, with the borrow item's text as
        /// the title.
        /// </summary>
        void Menu_OtherBorrowFolder_Click(object sender, EventArgs e)
        {
            TreeNode node = tvFolder.SelectedNode;
            DownAllFolders(Menu_BorrowFolder.Text, node, "upload_id");
        }
        void Menu_OtherFileDownload_Click(object sender, EventArgs e)
        {
            MenuFile_DownClick(sender, e);
        }
        void Menu_OtherFilePreview_Click(object sender, EventArgs e)
        {
            MenuFile_ViewClick(sender, e);
        }
        void Menu_OtherFileBorrow_Click(object sender, EventArgs e)
        {
            MenuFile_Borrow_Click(sender, e);
        }
        void Menu_OtherFileDelete_Click(object sender, EventArgs e)
        {
            Menu_DeleteFile_ClickViz(sender, e);
        }
        //项目文件上下文菜单
        void cmFile_Opening(object sender, CancelEventArgs e)
        {
            // Project file items come from the project's cached table. Because && binds tighter
            // than ||, control_all shows preview for any file, while control_preview alone also
            // needs a previewable name. Example: control_preview "1" on a file that fails
            // IsAllowPreviewFile hides the preview.
            TreeNode node = tvFolder.SelectedNode;
            if (node == null)
            {
                e.Cancel = true;
                return;
            }

            ArchNodeTag tag = node.Tag as ArchNodeTag;
            bool controlAll = IsControlType(tag, "control_all");
            bool downloadVisible = controlAll || IsControlType(tag, "control_download");
            bool previewVisible = controlAll || IsControlType(tag, "control_preview") && DiskService.IsAllowPreviewFile(node.Text);
            // In this menu, delete is always hidden and borrow is always shown.
            bool deleteVisible = false;
            bool borrowVisible = true;

            Menu_ProjFileDownload.Visible = downloadVisible;
            Menu_ProjFilePreview.Visible = previewVisible;
            Menu_ProjFileDelete.Visible = deleteVisible;
            Menu_ProjFileBorrow.Visible = borrowVisible;

            if (!deleteVisible && !previewVisible && !deleteVisible && !borrowVisible)
            {
                e.Cancel = true;
            }
        }

        //项目节点上下文菜单
        void cmProjFolder_Opening(object sender, CancelEventArgs e)
        {
            // control_all alone allows create and rename. Edit rights, which control_all implies,
            // show the upload items, and download and preview follow their own columns. Until the
            // project's table is cached, all of these read as false and only borrow stays visible.
            TreeNode node = tvFolder.SelectedNode;
            if (node == null)
            {
                e.Cancel = true; return;
            }

            ArchNodeTag tag = node.Tag as ArchNodeTag;
            bool controlAll = IsControlType(tag, "control_all");
            bool editVisible = controlAll || IsControlType(tag, "control_edit");
            bool downloadVisible = controlAll || IsControlType(tag, "control_download");
            bool previewVisible = controlAll || IsControlType(tag, "control_preview");
            bool deleteFolderVisible = false;
            bool borrowVisible = true;

            Menu_ProjCreateFolder.Visible = controlAll;
            Menu_ProjRenameFolder.Visible = controlAll;
            Menu_ProjDeleteFolder.Visible = deleteFolderVisible;
            sepProjFolder1.Visible = editVisible;
            Menu_ProjAppendFile.Visible = editVisible;
            Menu_ProjAppendDir.Visible = editVisible;
            sepProjFolder2.Visible = editVisible && (downloadVisible || previewVisible);
            Menu_ProjDownFolder.Visible = downloadVisible;
            Menu_ProjPreFolder.Visible = previewVisible;
            Menu_ProjBorrowFolder.Visible = borrowVisible;

            if (!controlAll && !editVisible && !downloadVisible &&
                !previewVisible && !deleteFolderVisible && !borrowVisible)
            {
                e.Cancel = true;
            }
        }

        //新建文件夹:项目节点菜单
        void Menu_CreateFolderClickViz(object sender, EventArgs e)
        {
            // Creates a subfolder under a project folder through a non-modal, topmost FrmInput.
            // The work happens in FormClosing. The lambda captures the node and tag selected at
            // click time, so later selection changes do not redirect it.
            TreeNode node = tvFolder.SelectedNode;
            ArchNodeTag tag = GetTag(node);

            FrmInput frm = new FrmInput();
            frm.Text = Menu_ProjCreateFolder.Text;
            frm.TopMost = true;
            frm.labText.Text = "文件夹名称：";
            frm.IsRequired = true;
            frm.FormClosing += (s2, e2) =>
            {
                if (frm.DialogResult == DialogResult.OK)
                {
                    // A non-null row means the folder was created, so the node is reloaded and
                    // expanded to show it.
                    DataRow row = DiskService.CreateArchFolder("bim_arch_node", tag.FolderID, tag.Proj_ID, frm.Input.Text.Trim());

                    if (row != null)
                    {
                        RefreshSelectNode(node);
                        node.Expand();
                    }
                }
            };
            frm.Show();
        }
        //重命名:项目节点菜单
        void Menu_RenameProjClickViz(object sender, EventArgs e)
        {
            // Renames a project folder through FrmInput, prefilled with the current name. As with
            // folder creation, the save runs in FormClosing on the captured node and tag.
            TreeNode node = tvFolder.SelectedNode;
            ArchNodeTag tag = GetTag(node);

            FrmInput frm = new FrmInput();
            frm.Text = Menu_ProjRenameFolder.Text;
            frm.TopMost = true;
            frm.labText.Text = "文件夹名称：";
            frm.IsRequired = true;
            frm.Input.Text = node.Text;
            frm.FormClosing += (s2, e2) =>
            {
                if (frm.DialogResult == DialogResult.OK)
                {
                    string info = null;
                    // The new name is written into the folder row's "noavailable" column and the
                    // row saved. The node text is then updated locally, or the save's error shown.
                    tag.FolderRow["noavailable"] = frm.Input.Text.Trim();
                    if (!DataService.UpdateDataView("bim_arch_node", tag.FolderRow, out info))
                    {
                        BIMHelper.ShowMessage(info);
                        return;
                    }

                    node.Text = frm.Input.Text.Trim();
                }
            };
            frm.Show();
        }

        //删除文件夹
        void Menu_DeleteFolderClickViz(object sender, EventArgs e)
        {
            // Deletes a project folder after the server describes what will be removed.
            // GetDeleteFolderInfo writes the confirmation text into info, and only a Yes answer
            // continues.
            string info = null;
            TreeNode node = tvFolder.SelectedNode;
            ArchNodeTag nodeTag = GetTag(node);

            DiskService.GetDeleteFolderInfo("bim_arch_node", nodeTag.FolderID, ref info);
            DialogResult result = BIMHelper.ShowQuestion(info);

            if (result == DialogResult.Yes)
            {
                // The borrow path is taken from the parent, while the catalog chain starts at the
                // folder itself and so ends with this folder's ID.
                string borrowPath = GetBorrowPath(node.Parent);
                List<string> fns = GetParentCatalogIDs(node);
                bool success = DiskService.DeleteOtherArchFolder("bim_arch_node",
                    nodeTag.FolderID, borrowPath, fns, "virtual");

                if (success)
                {
                    node.Remove();
                }
            }
        }

        //项目文件夹 - 添加文件
        void Menu_AppendArch_OADocClick_Click(object sender, EventArgs e)
        {
            // Uploads files into a project folder. The catalog ID argument is 0, and the folder ID
            // travels in the extra parameters instead, along with fixed tag and project values.
            // Unlike the borrow-folder upload, no file version check runs here.
            TreeNode node = tvFolder.SelectedNode;
            ArchNodeTag tag = GetTag(node);

            /*fns*/
            var fns = GetParentCatalogIDs(node);

            /*nodetype*/
            string nodetype = IsSpecialFolder(node) ? "other" : "";

            /*AppSetting*/
            string name = "BIMProjectPanel-DownloadUploadFolder";
            string defDir = BIMSetting.GetSetting(name);

            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Title = Menu_AppendArch_CliViz.Text;
                dlg.Multiselect = true;
                dlg.Filter = GetUploadTypes();

                if (!string.IsNullOrEmpty(defDir) && Directory.Exists(defDir))
                {
                    dlg.InitialDirectory = defDir;
                }

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    BIMSetting.SetSetting(name, Path.GetDirectoryName(dlg.FileName));

                    //上传
                    using (Progress frm = new Progress(dlg.FileNames.Length, "正在上传" + dlg.Title + "，请稍候..."))
                    {
                        Dictionary<string, object> param = new Dictionary<string, object>();
                        param["@tag_bim"] = "@bim";
                        param["@proj_id_fci"] = "0";
                        param["@catalog_id"] = tag.FolderID;

                        frm.Next();
                        DiskService.UploadArchFiles(0, nodetype, fns, dlg.FileNames, param);
                    }

                    //刷新
                    RefreshSelectNode(node);
                }
            }
        }
        //项目文件夹 - 批量上传
        void Menu_AppendArch_OACliDir_Click(object sender, EventArgs e)
        {
            // Uploads a directory into a project folder with UploadOtherArchFolder, passing the
            // folder ID and project ID directly.
            TreeNode node = tvFolder.SelectedNode;
            ArchNodeTag tag = GetTag(node);

            /*fns*/
            var fns = GetParentCatalogIDs(node);

            /*nodetype*/
            string nodetype = IsSpecialFolder(node) ? "other" : "";

            /*AppSetting*/
            string name = "BIMProjectPanel-DownloadUploadFolder";
            string defDir = BIMSetting.GetSetting(name);

            using (FolderBrowserDialog dlg = new FolderBrowserDialog())
            {
                dlg.Description = Menu_AppendArch_CliDir.Text;

                if (!string.IsNullOrEmpty(defDir) && Directory.Exists(defDir))
                {
                    dlg.SelectedPath = defDir;
                }

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    BIMSetting.SetSetting(name, dlg.SelectedPath);

                    //上传
                    using (Progress frm = new Progress("正在上传" + dlg.Description + "，请稍候..."))
                    {
                        frm.Next();
                        DiskService.UploadOtherArchFolder(tag.FolderID, tag.Proj_ID, fns, dlg.SelectedPath);
                    }

                    //刷新
                    RefreshSelectNode(node);
                }
            }
        }

        //项目文件夹 - 下载文件包
        void Menu_DownFolderViz_Click(object sender, EventArgs e)
        {
            // A null column name makes Download and ViewFolder use each file's AffixID.
            TreeNode node = tvFolder.SelectedNode;
            TreeView_DownFolder(Menu_ProjDownFolder.Text, node, null);
        }
        //项目文件夹 - 预览文件包
        void Menu_PreFolderViz_Click(object sender, EventArgs e)
        {
            TreeNode node = tvFolder.SelectedNode;
            TreeView_PreFolder(Menu_ProjPreFolder.Text, node, null);
        }
        //项目文件夹 - 借用文件包
        void Menu_BorrowFolderViz_Click(object sender, EventArgs e)
        {
            // Borrows the project folder's subtree with no column filter, so every file with an
            // AffixID qualifies.
            TreeNode node = tvFolder.SelectedNode;
            DownAllFolders(Menu_BorrowFolder.Text, node, null);
        }

        //项目文件 - 下载
        void Menu_DownFileViz_Click(object sender, EventArgs e)
        {
            // Project file download and preview reuse the single-file handlers.
            MenuFile_DownClick(sender, e);
        }
        //项目文件 - 预览
        void Menu_PreFileViz_Click(object sender, EventArgs e)
        {
            MenuFile_ViewClick(sender, e);
        }
        //项目文件 - 删除
        void Menu_DeleteEntityViz_Click(object sender, EventArgs e)
        {
            // Deletes a project file from the "bim_arch_attach" table by its File_ID. The node is
            // removed only on success.
            TreeNode node = tvFolder.SelectedNode;
            ArchNodeTag tag = GetTag(node);

            DialogResult result = BIMHelper.ShowQuestion("确定删除吗?", MessageBoxButtons.OKCancel);
            if (result == DialogResult.OK)
            {
                string borrowPath = GetBorrowPath(node.Parent);
                List<string> fns = GetParentCatalogIDs(node.Parent);

                bool success = DiskService.DeleteOtherArchFile("bim_arch_attach",
                    tag.File_ID, borrowPath, fns, "virtual");

                if (success)
                {
                    node.Remove();
                }
            }
        }
        //项目文件 - 借用
        void Menu_BorrowFileViz_Click(object sender, EventArgs e)
        {
            MenuFile_Borrow_Click(sender, e);
        }
        //获取文件子节点数
        int CountFileNodes(TreeNode parent)
        {
            // Counts the loaded children that are files. Folders and the placeholder are not
            // counted.
            int count = 0;
            foreach (TreeNode node in parent.Nodes)
            {
                ArchNodeTag tag = node.Tag as ArchNodeTag;
                if (tag != null && tag.FileRow != null)
                {
                    count++;
                }
            }

            return count;
        }
        //获取子节点数
        int CountProtoNodes(TreeNode parent)
        {
            // Counts loaded, tagged children, whether folders or files. The untagged placeholder
            // is excluded, so an unexpanded folder gives 0.
            int count = 0;
            foreach (TreeNode node in parent.Nodes)
            {
                ArchNodeTag tag = node.Tag as ArchNodeTag;
                if (tag != null && (tag.FolderRow != null
                    || tag.FileRow != null))
                {
                    count++;
                }
            }

            return count;
        }
        //获取上层节点
        List<string> GetParentCatalogIDs(TreeNode node)
        {
            // Builds a root-first list of catalog IDs from node up to and including the nearest
            // project node, stopping early at an untagged node. A special folder also adds its
            // noavailable value right after its own ID. Example: project "7" > BorrowFolder with
            // noavailable "9" > folder "12" gives [7, BorrowFolder, 9, 12].
            TreeNode parent = node;
            List<string> fns = new List<string>();

            while (parent != null)
            {
                ArchNodeTag tag = parent.Tag as ArchNodeTag;
                if (tag == null) break;

                // Special folders must carry a folder row, because FolderRow is read here.
                if (IsSpecialFolder(tag.FolderID) && tag.FolderRow.Table.Columns.Contains("noavailable"))
                    fns.Insert(0, tag.FolderRow["noavailable"].ToString());

                fns.Insert(0, tag.FolderID);

                if (tag.IsProjNode) break;

                parent = parent.Parent;
            }

            return fns;
        }
        //获取节点名
        string GetFullPath(TreeNode node, bool includeProj)
        {
            // Collects node texts from node upward, and the walk ends at the project node. That
            // node's text is included only when includeProj is set. Example: for project P > A >
            // B, starting from B hands [P, A, B] to DataUtility.Join with "#", or [A, B] without
            // the project.
            TreeNode parent = node;
            List<string> texts = new List<string>();

            while (parent != null)
            {
                ArchNodeTag tag = parent.Tag as ArchNodeTag;
                if (tag == null) break;

                if (tag.IsProjNode)
                {
                    if (includeProj) texts.Insert(0, parent.Text);
                    break;
                }

                texts.Insert(0, parent.Text);

                parent = parent.Parent;
            }

            return DataUtility.Join(texts, "#");
        }
        //获取工程模型文件路径
        string GetBorrowPath(TreeNode node)
        {
            // Prefixes the project-less path with a fixed root segment and "#".
            string path = GetFullPath(node, false);
            return "BIM协同#" + path;
        }
        //预览文件
        void PreFile(string affix, List<string> fns, TreeNode node)
        {
            // The preview context comes from the folder node: its catalog chain, and "other" when
            // it is under a special folder.
            List<string> catalogIDs = GetParentCatalogIDs(node);
            string nodetype = IsSpecialFolder(node) ? "other" : "";
            DiskService.PreviewDiskFiles(affix, fns, catalogIDs, nodetype);
        }
        //下载文件
        void DownFile(string affix, TreeNode node)
        {
            DownFile(DataUtility.Split(affix), node);
        }
        //下载文件
        void DownFile(List<string> fns, TreeNode node)
        {
            // Asks where to save, then downloads. File info comes from the first ID only. For a
            // single ID, the file is first checked against its recorded type and size, and a
            // missing file stops with a message.
            string savePath = null;
            DataRow dr = FileService.GetSysFileInfo(fns[0]);

            string exttype = dr["file_type"].ToString();
            string filename = dr["file_name"].ToString();

            if (fns.Count == 1)
            {
                bool exists = FileService.CheckFileExists(null, fns[0], exttype, dr["file_size"].ToString());
                if (!exists)
                {
                    BIMHelper.ShowMessage("指定文件不存在!");
                    return;
                }
            }

            using (SaveFileDialog sdlg = new SaveFileDialog())
            {
                // Several IDs get a combined default name; for example, a first file "plan.pdf"
                // with 3 IDs gives "plan等3个文件". A single ID keeps its own name and gets a filter
                // for its type.
                if (fns.Count > 1)
                {
                    sdlg.Filter = "文件|*.\\.*";
                    sdlg.FileName = string.Format("{0}等{1}个文件",
                        Path.GetFileNameWithoutExtension(filename), fns.Count);
                }
                else
                {
                    sdlg.Filter = string.Format("文件|*.{0}", exttype);
                    sdlg.FileName = filename;
                }

                if (sdlg.ShowDialog() == DialogResult.OK)
                {
                    savePath = sdlg.FileName;
                }
            }

            // A cancelled dialog leaves savePath null, so nothing is downloaded.
            if (!string.IsNullOrEmpty(savePath))
            {
                DownFile(fns, savePath, node);
            }
        }

        //下载文件
        void DownFile(List<string> fns, string filename, TreeNode node)
        {
            // Downloads in the foreground, passing the node type, the joined catalog chain and
            // fixed action and mode parameters.
            List<string> catalogIDs = GetParentCatalogIDs(node);
            string nodetype = IsSpecialFolder(node) ? "other" : "";

            var param = new Dictionary<string, object>();
            param["nodetype"] = nodetype;
            param["catalogids"] = DataUtility.Join(catalogIDs);
            param["action"] = "download";
            param["mode"] = "online";

            BIMFile file = new BIMFile("BIMFileDownload");
            file.BackgroundDownload = false;

            bool success = false;
            using (Progress progress = new Progress("正在下载，请稍候..."))
            {
                success = file.Download(progress, DataUtility.Join(fns),
                    filename, param);
            }

            // The completion message appears only when the download succeeded and
            // BackgroundDownload is still false after Download returns.
            if (success && file.BackgroundDownload == false)
            {
                BIMHelper.ShowMessage("下载完成！");
            }
        }
        //借用窗口 - 添加
        void BorrowForm_AppendArch(object sender, EventArgs e)
        {
            // Brings the tab holding this panel to the front of the shared project panel. Nothing
            // happens if the panel is not inside a tab page.
            TabPage page = FindTabPage(this);
            if (page != null)
            {
                BIMProjectPanel.Instance.TabCtr.SelectedTab = page;
            }
        }
        //借用窗口 - 删除
        void BorrowForm_DeleteArch(object sender, EventArgs e)
        {
            // A deletion in the borrow list changes the count shown on the borrow button.
            RefreshBorrowFile();
        }
        //借用窗口 - 创建流程
        void BorrowForm_CreateFlow(object sender, EventArgs e)
        {
            // Creating a flow from the borrow list also refreshes the count.
            RefreshBorrowFile();
        }
        #endregion

        /// <summary>
        /// Disposes the container, and with it the image list and context menus it owns, before the
        /// base control's cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and an empty permission cache. The tree stays empty until LoadData
        /// is called.
        /// </summary>
        public EZDiskArchPanel()
        {
            InitializeComponent();
            _archPermDict = new Dictionary<int, DataTable>();
        }

        /// <summary>
        /// Designer layout: a search box docked at the top and the folder tree filling the rest.
        /// The search box starts with the same placeholder as its NullText, which the Enter and
        /// Leave handlers compare against, and its borrow button starts hidden. The six context
        /// menus are not attached to the tree; SetContextMenuStrip assigns them per node.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EZDiskArchPanel));
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
            this.imgList = new System.Windows.Forms.ImageList(this.components);
            this.tvFolder = new System.Windows.Forms.TreeView();
            this.txtSearch = new DevExpress.XtraEditors.ButtonEdit();
            this.cmBorrowFolder = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.Menu_CreateFolder = new System.Windows.Forms.ToolStripMenuItem();
            this.Menu_DeleteCatalog = new System.Windows.Forms.ToolStripMenuItem();
            this.sepBorrowFolder1 = new System.Windows.Forms.ToolStripSeparator();
            this.Menu_AppendArch_CliViz = new System.Windows.Forms.ToolStripMenuItem();
            this.Menu_AppendArch_CliDir = new System.Windows.Forms.ToolStripMenuItem();
            this.Menu_AppendFile_CliViz = new System.Windows.Forms.ToolStripMenuItem();
            this.Menu_AppendFile_PubViz = new System.Windows.Forms.ToolStripMenuItem();
            this.sepBorrowFolder2 = new System.Windows.Forms.ToolStripSeparator();
            this.Menu_DownFolder = new System.Windows.Forms.ToolStripMenuItem();
            this.Menu_DownFolderOrig = new System.Windows.Forms.ToolStripMenuItem();
            this.Menu_DownFolderPrint = new System.Windows.Forms.ToolStripMenuItem();
            this.Menu_DownFolderSign = new System.Windows.Forms.ToolStripMenuItem();
            this.Menu_PreFolder = new System.Windows.Forms.ToolStripMenuItem();
            this.Menu_PreFolderOrig = new System.Windows.Forms.ToolStripMenuItem();
            this.Menu_PreFolderPrint = new System.Windows.Forms.ToolStripMenuItem();
            this.Menu_PreFolderSign = new System.Windows.Forms.ToolStripMenuItem();
            this.cmBorrowFile = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.Menu_FileDownload = new System.Windows.Forms.ToolStripMenuItem();
            this.Menu_FileDownloadOrig = new System.Windows.Forms.ToolStripMenuItem();
            this.Menu_FileDownloadPrint = new System.Windows.Forms.ToolStripMenuItem();
            this.Menu_FileDownloadSign = new System.Windows.Forms.ToolStripMenuItem();
            this.Menu_FilePreview = new System.Windows.Forms.ToolStripMenuItem();
            this.Menu_FilePreviewOrig = new System.Windows.Forms.ToolStripMenuItem();
            this.Menu_FilePreviewPrint = new System.Windows.Forms.ToolStripMenuItem();
            this.Menu_FilePreviewSign = new System.Windows.Forms.ToolStripMenuItem();
            this.Menu_FileBorrow = new System.Windows.Forms.ToolStripMenuItem();
            this.Menu_FileDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.cmOtherFolder = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.Menu_OtherCreateFolder = new System.Windows.Forms.ToolStripMenuItem();
            this.Menu_OtherDeleteCatalog = new System.Windows.Forms.ToolStripMenuItem();
            this.sepOtherFolder1 = new System.Windows.Forms.ToolStripSeparator();
            this.Menu_OtherAppendFile = new System.Windows.Forms.ToolStripMenuItem();
            this.Menu_OtherAppendDir = new System.Windows.Forms.ToolStripMenuItem();
            this.Menu_OtherAppendPub = new System.Windows.Forms.ToolStripMenuItem();
            this.sepOtherFolder2 = new System.Windows.Forms.ToolStripSeparator();
            this.Menu_OtherDownFolder = new System.Windows.Forms.ToolStripMenuItem();
            this.Menu_OtherPreFolder = new System.Windows.Forms.ToolStripMenuItem();
            this.cmOtherFile = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.Menu_OtherFileDownload = new System.Windows.Forms.ToolStripMenuItem();
            this.Menu_OtherFilePreview = new System.Windows.Forms.ToolStripMenuItem();
            this.Menu_OtherFileBorrow = new System.Windows.Forms.ToolStripMenuItem();
            this.Menu_OtherFileDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.cmFile = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.Menu_ProjFileDownload = new System.Windows.Forms.ToolStripMenuItem();
            this.Menu_ProjFilePreview = new System.Windows.Forms.ToolStripMenuItem();
            this.Menu_ProjFileBorrow = new System.Windows.Forms.ToolStripMenuItem();
            this.Menu_ProjFileDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.cmProjFolder = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.Menu_ProjCreateFolder = new System.Windows.Forms.ToolStripMenuItem();
            this.Menu_ProjRenameFolder = new System.Windows.Forms.ToolStripMenuItem();
            this.Menu_ProjDeleteFolder = new System.Windows.Forms.ToolStripMenuItem();
            this.sepProjFolder1 = new System.Windows.Forms.ToolStripSeparator();
            this.Menu_ProjAppendFile = new System.Windows.Forms.ToolStripMenuItem();
            this.Menu_ProjAppendDir = new System.Windows.Forms.ToolStripMenuItem();
            this.sepProjFolder2 = new System.Windows.Forms.ToolStripSeparator();
            this.Menu_ProjDownFolder = new System.Windows.Forms.ToolStripMenuItem();
            this.Menu_ProjPreFolder = new System.Windows.Forms.ToolStripMenuItem();
            this.Menu_ProjBorrowFolder = new System.Windows.Forms.ToolStripMenuItem();
            this.Menu_BorrowFolder = new System.Windows.Forms.ToolStripMenuItem();
            this.Menu_OtherBorrowFolder = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.txtSearch.Properties)).BeginInit();
            this.cmBorrowFolder.SuspendLayout();
            this.cmBorrowFile.SuspendLayout();
            this.cmOtherFolder.SuspendLayout();
            this.cmOtherFile.SuspendLayout();
            this.cmFile.SuspendLayout();
            this.cmProjFolder.SuspendLayout();
            this.SuspendLayout();
            // 
            // imgList
            // 
            this.imgList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgList.ImageStream")));
            this.imgList.TransparentColor = System.Drawing.Color.Empty;
            // 
            // tvFolder
            // 
            this.tvFolder.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tvFolder.HideSelection = false;
            this.tvFolder.ImageIndex = 0;
            this.tvFolder.ImageList = this.imgList;
            this.tvFolder.Location = new System.Drawing.Point(0, 23);
            this.tvFolder.Name = "tvFolder";
            this.tvFolder.SelectedImageIndex = 0;
            this.tvFolder.Size = new System.Drawing.Size(299, 396);
            this.tvFolder.TabIndex = 1;
            this.tvFolder.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvFolder_BeforeExpand);
            this.tvFolder.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.tvFolder_NodeMouseClick);
            this.tvFolder.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.tvFolder_NodeMouseDoubleClick);
            // 
            // txtSearch
            // 
            this.txtSearch.Dock = System.Windows.Forms.DockStyle.Top;
            this.txtSearch.EditValue = "请输入关键字";
            this.txtSearch.Label = "";
            this.txtSearch.LabelControl.Location = new System.Drawing.Point(-3, 2);
            this.txtSearch.LabelControl.Name = "";
            this.txtSearch.LabelControl.Size = new System.Drawing.Size(0, 14);
            this.txtSearch.LabelControl.TabIndex = 3;
            this.txtSearch.Location = new System.Drawing.Point(0, 0);
            this.txtSearch.Name = "txtSearch";
            this.txtSearch.Properties.Appearance.BackColor = System.Drawing.Color.White;
            this.txtSearch.Properties.Appearance.Options.UseBackColor = true;
            serializableAppearanceObject1.ForeColor = System.Drawing.Color.FromArgb(255, 128, 0);
            serializableAppearanceObject1.Options.UseForeColor = true;
            this.txtSearch.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "搜索", -1, true, true, false, DevExpress.Utils.HorzAlignment.Center, null, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), "", "search"),
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "借用", -1, true, false, false, DevExpress.Utils.HorzAlignment.Center, null, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject1, "", "borrow")});
            this.txtSearch.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
            this.txtSearch.Properties.LookAndFeel.UseWindowsXPTheme = true;
            this.txtSearch.Properties.NullText = "请输入关键字";
            this.txtSearch.Size = new System.Drawing.Size(299, 23);
            this.txtSearch.TabIndex = 8;
            this.txtSearch.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.txtSearch_ButtonClick);
            this.txtSearch.Leave += new System.EventHandler(this.txtSearch_Leave);
            this.txtSearch.Enter += new System.EventHandler(this.txtSearch_Enter);
            this.txtSearch.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.txtSearch_PreviewKeyDown);
            // 
            // cmBorrowFolder
            // 
            this.cmBorrowFolder.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.Menu_CreateFolder,
            this.Menu_DeleteCatalog,
            this.sepBorrowFolder1,
            this.Menu_AppendArch_CliViz,
            this.Menu_AppendArch_CliDir,
            this.Menu_AppendFile_CliViz,
            this.Menu_AppendFile_PubViz,
            this.sepBorrowFolder2,
            this.Menu_DownFolder,
            this.Menu_PreFolder,
            this.Menu_BorrowFolder});
            this.cmBorrowFolder.Name = "cmBorrowFolder";
            this.cmBorrowFolder.Size = new System.Drawing.Size(161, 214);
            this.cmBorrowFolder.Opening += new System.ComponentModel.CancelEventHandler(this.cmBorrowFolder_Opening);
            // 
            // Menu_CreateFolder
            // 
            this.Menu_CreateFolder.Name = "Menu_CreateFolder";
            this.Menu_CreateFolder.Size = new System.Drawing.Size(160, 22);
            this.Menu_CreateFolder.Text = "新建文件夹";
            this.Menu_CreateFolder.Click += new System.EventHandler(this.Menu_AppendFile_ClickViz);
            // 
            // Menu_DeleteCatalog
            // 
            this.Menu_DeleteCatalog.Name = "Menu_DeleteCatalog";
            this.Menu_DeleteCatalog.Size = new System.Drawing.Size(160, 22);
            this.Menu_DeleteCatalog.Text = "删除文件夹";
            this.Menu_DeleteCatalog.Click += new System.EventHandler(this.Menu_DeleteCatalog_ClickViz);
            // 
            // sepBorrowFolder1
            // 
            this.sepBorrowFolder1.Name = "sepBorrowFolder1";
            this.sepBorrowFolder1.Size = new System.Drawing.Size(157, 6);
            // 
            // Menu_AppendArch_CliViz
            // 
            this.Menu_AppendArch_CliViz.Name = "Menu_AppendArch_CliViz";
            this.Menu_AppendArch_CliViz.Size = new System.Drawing.Size(160, 22);
            this.Menu_AppendArch_CliViz.Text = "上传文件";
            this.Menu_AppendArch_CliViz.Click += new System.EventHandler(this.Menu_AppendArch_CliViz_Click);
            // 
            // Menu_AppendArch_CliDir
            // 
            this.Menu_AppendArch_CliDir.Name = "Menu_AppendArch_CliDir";
            this.Menu_AppendArch_CliDir.Size = new System.Drawing.Size(160, 22);
            this.Menu_AppendArch_CliDir.Text = "上传文件夹";
            this.Menu_AppendArch_CliDir.Click += new System.EventHandler(this.Menu_AppendArch_CliDir_Click);
            // 
            // Menu_AppendFile_CliViz
            // 
            this.Menu_AppendFile_CliViz.Name = "Menu_AppendFile_CliViz";
            this.Menu_AppendFile_CliViz.Size = new System.Drawing.Size(160, 22);
            this.Menu_AppendFile_CliViz.Text = "新建Office文件";
            this.Menu_AppendFile_CliViz.Click += new System.EventHandler(this.Menu_AppendFile_CliViz_Click);
            // 
            // Menu_AppendFile_PubViz
            // 
            this.Menu_AppendFile_PubViz.Name = "Menu_AppendFile_PubViz";
            this.Menu_AppendFile_PubViz.Size = new System.Drawing.Size(160, 22);
            this.Menu_AppendFile_PubViz.Text = "新建公共文件";
            this.Menu_AppendFile_PubViz.Click += new System.EventHandler(this.Menu_AppendFile_PubViz_Click);
            // 
            // sepBorrowFolder2
            // 
            this.sepBorrowFolder2.Name = "sepBorrowFolder2";
            this.sepBorrowFolder2.Size = new System.Drawing.Size(157, 6);
            // 
            // Menu_DownFolder
            // 
            this.Menu_DownFolder.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.Menu_DownFolderOrig,
            this.Menu_DownFolderPrint,
            this.Menu_DownFolderSign});
            this.Menu_DownFolder.Name = "Menu_DownFolder";
            this.Menu_DownFolder.Size = new System.Drawing.Size(160, 22);
            this.Menu_DownFolder.Text = "下载";
            // 
            // Menu_DownFolderOrig
            // 
            this.Menu_DownFolderOrig.Name = "Menu_DownFolderOrig";
            this.Menu_DownFolderOrig.Size = new System.Drawing.Size(124, 22);
            this.Menu_DownFolderOrig.Text = "原始文件";
            this.Menu_DownFolderOrig.Click += new System.EventHandler(this.Menu_DownFolder_Click);
            // 
            // Menu_DownFolderPrint
            // 
            this.Menu_DownFolderPrint.Name = "Menu_DownFolderPrint";
            this.Menu_DownFolderPrint.Size = new System.Drawing.Size(124, 22);
            this.Menu_DownFolderPrint.Text = "打印文件";
            this.Menu_DownFolderPrint.Click += new System.EventHandler(this.Menu_DownFolderPrint_Click);
            // 
            // Menu_DownFolderSign
            // 
            this.Menu_DownFolderSign.Name = "Menu_DownFolderSign";
            this.Menu_DownFolderSign.Size = new System.Drawing.Size(124, 22);
            this.Menu_DownFolderSign.Text = "签章文件";
            this.Menu_DownFolderSign.Click += new System.EventHandler(this.Menu_DownFolderSign_Click);
            // 
            // Menu_PreFolder
            // 
            this.Menu_PreFolder.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.Menu_PreFolderOrig,
            this.Menu_PreFolderPrint,
            this.Menu_PreFolderSign});
            this.Menu_PreFolder.Name = "Menu_PreFolder";
            this.Menu_PreFolder.Size = new System.Drawing.Size(160, 22);
            this.Menu_PreFolder.Text = "预览";
            // 
            // Menu_PreFolderOrig
            // 
            this.Menu_PreFolderOrig.Name = "Menu_PreFolderOrig";
            this.Menu_PreFolderOrig.Size = new System.Drawing.Size(124, 22);
            this.Menu_PreFolderOrig.Text = "原始文件";
            this.Menu_PreFolderOrig.Click += new System.EventHandler(this.Menu_PreFolder_Click);
            // 
            // Menu_PreFolderPrint
            // 
            this.Menu_PreFolderPrint.Name = "Menu_PreFolderPrint";
            this.Menu_PreFolderPrint.Size = new System.Drawing.Size(124, 22);
            this.Menu_PreFolderPrint.Text = "打印文件";
            this.Menu_PreFolderPrint.Click += new System.EventHandler(this.Menu_PreFolderPrint_Click);
            // 
            // Menu_PreFolderSign
            // 
            this.Menu_PreFolderSign.Name = "Menu_PreFolderSign";
            this.Menu_PreFolderSign.Size = new System.Drawing.Size(124, 22);
            this.Menu_PreFolderSign.Text = "签章文件";
            this.Menu_PreFolderSign.Click += new System.EventHandler(this.Menu_PreFolderSign_Click);
            // 
            // cmBorrowFile
            // 
            this.cmBorrowFile.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.Menu_FileDownload,
            this.Menu_FilePreview,
            this.Menu_FileBorrow,
            this.Menu_FileDelete});
            this.cmBorrowFile.Name = "cmBorrowFile";
            this.cmBorrowFile.Size = new System.Drawing.Size(101, 92);
            this.cmBorrowFile.Opening += new System.ComponentModel.CancelEventHandler(this.cmBorrowFile_Opening);
            // 
            // Menu_FileDownload
            // 
            this.Menu_FileDownload.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.Menu_FileDownloadOrig,
            this.Menu_FileDownloadPrint,
            this.Menu_FileDownloadSign});
            this.Menu_FileDownload.Name = "Menu_FileDownload";
            this.Menu_FileDownload.Size = new System.Drawing.Size(100, 22);
            this.Menu_FileDownload.Text = "下载";
            // 
            // Menu_FileDownloadOrig
            // 
            this.Menu_FileDownloadOrig.Name = "Menu_FileDownloadOrig";
            this.Menu_FileDownloadOrig.Size = new System.Drawing.Size(124, 22);
            this.Menu_FileDownloadOrig.Text = "原始文件";
            this.Menu_FileDownloadOrig.Click += new System.EventHandler(this.MenuFile_DownClick);
            // 
            // Menu_FileDownloadPrint
            // 
            this.Menu_FileDownloadPrint.Name = "Menu_FileDownloadPrint";
            this.Menu_FileDownloadPrint.Size = new System.Drawing.Size(124, 22);
            this.Menu_FileDownloadPrint.Text = "打印文件";
            this.Menu_FileDownloadPrint.Click += new System.EventHandler(this.MenuFile_DownPrintClick);
            // 
            // Menu_FileDownloadSign
            // 
            this.Menu_FileDownloadSign.Name = "Menu_FileDownloadSign";
            this.Menu_FileDownloadSign.Size = new System.Drawing.Size(124, 22);
            this.Menu_FileDownloadSign.Text = "签章文件";
            this.Menu_FileDownloadSign.Click += new System.EventHandler(this.MenuFile_DownSignClick);
            // 
            // Menu_FilePreview
            // 
            this.Menu_FilePreview.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.Menu_FilePreviewOrig,
            this.Menu_FilePreviewPrint,
            this.Menu_FilePreviewSign});
            this.Menu_FilePreview.Name = "Menu_FilePreview";
            this.Menu_FilePreview.Size = new System.Drawing.Size(100, 22);
            this.Menu_FilePreview.Text = "预览";
            // 
            // Menu_FilePreviewOrig
            // 
            this.Menu_FilePreviewOrig.Name = "Menu_FilePreviewOrig";
            this.Menu_FilePreviewOrig.Size = new System.Drawing.Size(124, 22);
            this.Menu_FilePreviewOrig.Text = "原始文件";
            this.Menu_FilePreviewOrig.Click += new System.EventHandler(this.MenuFile_ViewClick);
            // 
            // Menu_FilePreviewPrint
            // 
            this.Menu_FilePreviewPrint.Name = "Menu_FilePreviewPrint";
            this.Menu_FilePreviewPrint.Size = new System.Drawing.Size(124, 22);
            this.Menu_FilePreviewPrint.Text = "打印文件";
            this.Menu_FilePreviewPrint.Click += new System.EventHandler(this.MenuFile_ViewPrintClick);
            // 
            // Menu_FilePreviewSign
            // 
            this.Menu_FilePreviewSign.Name = "Menu_FilePreviewSign";
            this.Menu_FilePreviewSign.Size = new System.Drawing.Size(124, 22);
            this.Menu_FilePreviewSign.Text = "签章文件";
            this.Menu_FilePreviewSign.Click += new System.EventHandler(this.MenuFile_ViewSignClick);
            // 
            // Menu_FileBorrow
            // 
            this.Menu_FileBorrow.Name = "Menu_FileBorrow";
            this.Menu_FileBorrow.Size = new System.Drawing.Size(100, 22);
            this.Menu_FileBorrow.Text = "借用";
            this.Menu_FileBorrow.Click += new System.EventHandler(this.MenuFile_Borrow_Click);
            // 
            // Menu_FileDelete
            // 
            this.Menu_FileDelete.Name = "Menu_FileDelete";
            this.Menu_FileDelete.Size = new System.Drawing.Size(100, 22);
            this.Menu_FileDelete.Text = "删除";
            this.Menu_FileDelete.Click += new System.EventHandler(this.Menu_DeleteFile_ClickViz);
            // 
            // cmOtherFolder
            // 
            this.cmOtherFolder.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.Menu_OtherCreateFolder,
            this.Menu_OtherDeleteCatalog,
            this.sepOtherFolder1,
            this.Menu_OtherAppendFile,
            this.Menu_OtherAppendDir,
            this.Menu_OtherAppendPub,
            this.sepOtherFolder2,
            this.Menu_OtherDownFolder,
            this.Menu_OtherPreFolder,
            this.Menu_OtherBorrowFolder});
            this.cmOtherFolder.Name = "cmOtherFolder";
            this.cmOtherFolder.Size = new System.Drawing.Size(161, 214);
            this.cmOtherFolder.Opening += new System.ComponentModel.CancelEventHandler(this.cmOtherFolder_Opening);
            // 
            // Menu_OtherCreateFolder
            // 
            this.Menu_OtherCreateFolder.Name = "Menu_OtherCreateFolder";
            this.Menu_OtherCreateFolder.Size = new System.Drawing.Size(160, 22);
            this.Menu_OtherCreateFolder.Text = "新建文件夹";
            this.Menu_OtherCreateFolder.Click += new System.EventHandler(this.Menu_OtherCreateFolder_Click);
            // 
            // Menu_OtherDeleteCatalog
            // 
            this.Menu_OtherDeleteCatalog.Name = "Menu_OtherDeleteCatalog";
            this.Menu_OtherDeleteCatalog.Size = new System.Drawing.Size(160, 22);
            this.Menu_OtherDeleteCatalog.Text = "删除文件夹";
            this.Menu_OtherDeleteCatalog.Click += new System.EventHandler(this.Menu_OtherDeleteCatalog_Click);
            // 
            // sepOtherFolder1
            // 
            this.sepOtherFolder1.Name = "sepOtherFolder1";
            this.sepOtherFolder1.Size = new System.Drawing.Size(157, 6);
            // 
            // Menu_OtherAppendFile
            // 
            this.Menu_OtherAppendFile.Name = "Menu_OtherAppendFile";
            this.Menu_OtherAppendFile.Size = new System.Drawing.Size(160, 22);
            this.Menu_OtherAppendFile.Text = "上传文件";
            this.Menu_OtherAppendFile.Click += new System.EventHandler(this.Menu_OtherAppendFile_Click);
            // 
            // Menu_OtherAppendDir
            // 
            this.Menu_OtherAppendDir.Name = "Menu_OtherAppendDir";
            this.Menu_OtherAppendDir.Size = new System.Drawing.Size(160, 22);
            this.Menu_OtherAppendDir.Text = "上传文件夹";
            this.Menu_OtherAppendDir.Click += new System.EventHandler(this.Menu_OtherAppendDir_Click);
            // 
            // Menu_OtherAppendPub
            // 
            this.Menu_OtherAppendPub.Name = "Menu_OtherAppendPub";
            this.Menu_OtherAppendPub.Size = new System.Drawing.Size(160, 22);
            this.Menu_OtherAppendPub.Text = "新建公共文件";
            this.Menu_OtherAppendPub.Click += new System.EventHandler(this.Menu_OtherAppendPub_Click);
            // 
            // sepOtherFolder2
            // 
            this.sepOtherFolder2.Name = "sepOtherFolder2";
            this.sepOtherFolder2.Size = new System.Drawing.Size(157, 6);
            // 
            // Menu_OtherDownFolder
            // 
            this.Menu_OtherDownFolder.Name = "Menu_OtherDownFolder";
            this.Menu_OtherDownFolder.Size = new System.Drawing.Size(160, 22);
            this.Menu_OtherDownFolder.Text = "下载";
            this.Menu_OtherDownFolder.Click += new System.EventHandler(this.Menu_OtherDownFolder_Click);
            // 
            // Menu_OtherPreFolder
            // 
            this.Menu_OtherPreFolder.Name = "Menu_OtherPreFolder";
            this.Menu_OtherPreFolder.Size = new System.Drawing.Size(160, 22);
            this.Menu_OtherPreFolder.Text = "预览";
            this.Menu_OtherPreFolder.Click += new System.EventHandler(this.Menu_OtherPreFolder_Click);
            // 
            // cmOtherFile
            // 
            this.cmOtherFile.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.Menu_OtherFileDownload,
            this.Menu_OtherFilePreview,
            this.Menu_OtherFileBorrow,
            this.Menu_OtherFileDelete});
            this.cmOtherFile.Name = "cmOtherFile";
            this.cmOtherFile.Size = new System.Drawing.Size(101, 92);
            this.cmOtherFile.Opening += new System.ComponentModel.CancelEventHandler(this.cmOtherFile_Opening);
            // 
            // Menu_OtherFileDownload
            // 
            this.Menu_OtherFileDownload.Name = "Menu_OtherFileDownload";
            this.Menu_OtherFileDownload.Size = new System.Drawing.Size(100, 22);
            this.Menu_OtherFileDownload.Text = "下载";
            this.Menu_OtherFileDownload.Click += new System.EventHandler(this.Menu_OtherFileDownload_Click);
            // 
            // Menu_OtherFilePreview
            // 
            this.Menu_OtherFilePreview.Name = "Menu_OtherFilePreview";
            this.Menu_OtherFilePreview.Size = new System.Drawing.Size(100, 22);
            this.Menu_OtherFilePreview.Text = "预览";
            this.Menu_OtherFilePreview.Click += new System.EventHandler(this.Menu_OtherFilePreview_Click);
            // 
            // Menu_OtherFileBorrow
            // 
            this.Menu_OtherFileBorrow.Name = "Menu_OtherFileBorrow";
            this.Menu_OtherFileBorrow.Size = new System.Drawing.Size(100, 22);
            this.Menu_OtherFileBorrow.Text = "借用";
            this.Menu_OtherFileBorrow.Click += new System.EventHandler(this.Menu_OtherFileBorrow_Click);
            // 
            // Menu_OtherFileDelete
            // 
            this.Menu_OtherFileDelete.Name = "Menu_OtherFileDelete";
            this.Menu_OtherFileDelete.Size = new System.Drawing.Size(100, 22);
            this.Menu_OtherFileDelete.Text = "删除";
            this.Menu_OtherFileDelete.Click += new System.EventHandler(this.Menu_OtherFileDelete_Click);
            // 
            // cmFile
            // 
            this.cmFile.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.Menu_ProjFileDownload,
            this.Menu_ProjFilePreview,
            this.Menu_ProjFileBorrow,
            this.Menu_ProjFileDelete});
            this.cmFile.Name = "cmFile";
            this.cmFile.Size = new System.Drawing.Size(101, 92);
            this.cmFile.Opening += new System.ComponentModel.CancelEventHandler(this.cmFile_Opening);
            // 
            // Menu_ProjFileDownload
            // 
            this.Menu_ProjFileDownload.Name = "Menu_ProjFileDownload";
            this.Menu_ProjFileDownload.Size = new System.Drawing.Size(100, 22);
            this.Menu_ProjFileDownload.Text = "下载";
            this.Menu_ProjFileDownload.Click += new System.EventHandler(this.Menu_DownFileViz_Click);
            // 
            // Menu_ProjFilePreview
            // 
            this.Menu_ProjFilePreview.Name = "Menu_ProjFilePreview";
            this.Menu_ProjFilePreview.Size = new System.Drawing.Size(100, 22);
            this.Menu_ProjFilePreview.Text = "预览";
            this.Menu_ProjFilePreview.Click += new System.EventHandler(this.Menu_PreFileViz_Click);
            // 
            // Menu_ProjFileBorrow
            // 
            this.Menu_ProjFileBorrow.Name = "Menu_ProjFileBorrow";
            this.Menu_ProjFileBorrow.Size = new System.Drawing.Size(100, 22);
            this.Menu_ProjFileBorrow.Text = "借用";
            this.Menu_ProjFileBorrow.Click += new System.EventHandler(this.Menu_BorrowFileViz_Click);
            // 
            // Menu_ProjFileDelete
            // 
            this.Menu_ProjFileDelete.Name = "Menu_ProjFileDelete";
            this.Menu_ProjFileDelete.Size = new System.Drawing.Size(100, 22);
            this.Menu_ProjFileDelete.Text = "删除";
            this.Menu_ProjFileDelete.Click += new System.EventHandler(this.Menu_DeleteEntityViz_Click);
            // 
            // cmProjFolder
            // 
            this.cmProjFolder.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.Menu_ProjCreateFolder,
            this.Menu_ProjRenameFolder,
            this.Menu_ProjDeleteFolder,
            this.sepProjFolder1,
            this.Menu_ProjAppendFile,
            this.Menu_ProjAppendDir,
            this.sepProjFolder2,
            this.Menu_ProjDownFolder,
            this.Menu_ProjPreFolder,
            this.Menu_ProjBorrowFolder});
            this.cmProjFolder.Name = "cmProjFolder";
            this.cmProjFolder.Size = new System.Drawing.Size(137, 192);
            this.cmProjFolder.Opening += new System.ComponentModel.CancelEventHandler(this.cmProjFolder_Opening);
            // 
            // Menu_ProjCreateFolder
            // 
            this.Menu_ProjCreateFolder.Name = "Menu_ProjCreateFolder";
            this.Menu_ProjCreateFolder.Size = new System.Drawing.Size(136, 22);
            this.Menu_ProjCreateFolder.Text = "新建文件夹";
            this.Menu_ProjCreateFolder.Click += new System.EventHandler(this.Menu_CreateFolderClickViz);
            // 
            // Menu_ProjRenameFolder
            // 
            this.Menu_ProjRenameFolder.Name = "Menu_ProjRenameFolder";
            this.Menu_ProjRenameFolder.Size = new System.Drawing.Size(136, 22);
            this.Menu_ProjRenameFolder.Text = "重命名";
            this.Menu_ProjRenameFolder.Click += new System.EventHandler(this.Menu_RenameProjClickViz);
            // 
            // Menu_ProjDeleteFolder
            // 
            this.Menu_ProjDeleteFolder.Name = "Menu_ProjDeleteFolder";
            this.Menu_ProjDeleteFolder.Size = new System.Drawing.Size(136, 22);
            this.Menu_ProjDeleteFolder.Text = "删除文件夹";
            this.Menu_ProjDeleteFolder.Click += new System.EventHandler(this.Menu_DeleteFolderClickViz);
            // 
            // sepProjFolder1
            // 
            this.sepProjFolder1.Name = "sepProjFolder1";
            this.sepProjFolder1.Size = new System.Drawing.Size(133, 6);
            // 
            // Menu_ProjAppendFile
            // 
            this.Menu_ProjAppendFile.Name = "Menu_ProjAppendFile";
            this.Menu_ProjAppendFile.Size = new System.Drawing.Size(136, 22);
            this.Menu_ProjAppendFile.Text = "上传文件";
            this.Menu_ProjAppendFile.Click += new System.EventHandler(this.Menu_AppendArch_OADocClick_Click);
            // 
            // Menu_ProjAppendDir
            // 
            this.Menu_ProjAppendDir.Name = "Menu_ProjAppendDir";
            this.Menu_ProjAppendDir.Size = new System.Drawing.Size(136, 22);
            this.Menu_ProjAppendDir.Text = "上传文件夹";
            this.Menu_ProjAppendDir.Click += new System.EventHandler(this.Menu_AppendArch_OACliDir_Click);
            // 
            // sepProjFolder2
            // 
            this.sepProjFolder2.Name = "sepProjFolder2";
            this.sepProjFolder2.Size = new System.Drawing.Size(133, 6);
            // 
            // Menu_ProjDownFolder
            // 
            this.Menu_ProjDownFolder.Name = "Menu_ProjDownFolder";
            this.Menu_ProjDownFolder.Size = new System.Drawing.Size(136, 22);
            this.Menu_ProjDownFolder.Text = "下载";
            this.Menu_ProjDownFolder.Click += new System.EventHandler(this.Menu_DownFolderViz_Click);
            // 
            // Menu_ProjPreFolder
            // 
            this.Menu_ProjPreFolder.Name = "Menu_ProjPreFolder";
            this.Menu_ProjPreFolder.Size = new System.Drawing.Size(136, 22);
            this.Menu_ProjPreFolder.Text = "预览";
            this.Menu_ProjPreFolder.Click += new System.EventHandler(this.Menu_PreFolderViz_Click);
            // 
            // Menu_ProjBorrowFolder
            // 
            this.Menu_ProjBorrowFolder.Name = "Menu_ProjBorrowFolder";
            this.Menu_ProjBorrowFolder.Size = new System.Drawing.Size(136, 22);
            this.Menu_ProjBorrowFolder.Text = "借用";
            this.Menu_ProjBorrowFolder.Click += new System.EventHandler(this.Menu_BorrowFolderViz_Click);
            // 
            // Menu_BorrowFolder
            // 
            this.Menu_BorrowFolder.Name = "Menu_BorrowFolder";
            this.Menu_BorrowFolder.Size = new System.Drawing.Size(160, 22);
            this.Menu_BorrowFolder.Text = "借用";
            this.Menu_BorrowFolder.Click += new System.EventHandler(this.MenuFile_BorrowFilesInClickCom);
            // 
            // Menu_OtherBorrowFolder
            // 
            this.Menu_OtherBorrowFolder.Name = "Menu_OtherBorrowFolder";
            this.Menu_OtherBorrowFolder.Size = new System.Drawing.Size(160, 22);
            this.Menu_OtherBorrowFolder.Text = "借用";
            this.Menu_OtherBorrowFolder.Click += new System.EventHandler(this.Menu_OtherBorrowFolder_Click);
            // 
            // EZDiskArchPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tvFolder);
            this.Controls.Add(this.txtSearch);
            this.Name = "EZDiskArchPanel";
            this.Size = new System.Drawing.Size(299, 419);
            ((System.ComponentModel.ISupportInitialize)(this.txtSearch.Properties)).EndInit();
            this.cmBorrowFolder.ResumeLayout(false);
            this.cmBorrowFile.ResumeLayout(false);
            this.cmOtherFolder.ResumeLayout(false);
            this.cmOtherFile.ResumeLayout(false);
            this.cmFile.ResumeLayout(false);
            this.cmProjFolder.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
