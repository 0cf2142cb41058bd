/*
 * Builds WinForms tree views of design catalogs and files, and reads the checked file nodes back
 * out. CreateBySelectedNode copies the ancestor chain of a node from the main catalog tree into a
 * target tree. For a catalog selection, it fetches every sub-catalog (table 0) and file row (table
 * 1) in one DataSet. CreateSubCatalogAndFileTreeNodes then recurses through that data by P_ID,
 * filters the file rows and decides each file node's check state. Nodes carry a
 * BIMDesignPanel.DesignNodeTag holding a catalog row or a file row, which GetCheckedFiles later
 * uses to collect checked files. CheckAndCreateDwgCatalog walks a folder path segment by segment,
 * reusing or inserting catalog rows, and state is shared through BIMDesignPanel.Instance and
 * WebService's static user and project ids.
 */
using DevExpress.XtraEditors;
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.Commands;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex
{
    public partial class BIMHelper
    {
        /// <summary>
        /// Returns the totalCount from CreateSubCatalogAndFileTreeNodes, or 0 when the selection is
        /// a file or the fetch fails. newSelectedNode is the copy of selectedNode at the bottom of
        /// the rebuilt chain. selectedNode.Tag must be a DesignNodeTag, since selectedTag is
        /// dereferenced without a null test. The finally block also runs on the early returns, so
        /// drawing mode, check handlers, expansion and EndUpdate are restored on every path.
        /// </summary>
        static public int CreateBySelectedNode(TreeView tv, TreeNode selectedNode, bool lockByCurrentUser, bool defaultChecked, bool checkNeedUpdateFile, string fileExts, bool catalogNodeOnly, bool checkEvents, List<int> ignore_fileids, List<int> show_fileids, Dictionary<string, object> ext_ps, out TreeNode newSelectedNode, ref List<TreeNode> all_catalogNodes, ref List<TreeNode> all_fileNodes)
        {
            // These flags are filled in while the tree is built and read in the finally block to
            // decide whether node text is owner-drawn.
            bool existsDwgZipFile = false;
            bool existsCatalogName2 = false;
            try
            {
                // BeginUpdate here is paired with EndUpdate in the finally block.
                tv.BeginUpdate();
                tv.Nodes.Clear();
                if (checkEvents)
                {
                    // Handlers are detached so that the Checked values set while building don't
                    // cascade or trigger DWG read checks. They are reattached in finally only when
                    // file nodes are shown.
                    tv.BeforeCheck -= Tv_BeforeCheck;
                    tv.AfterCheck -= Tv_AfterCheck;
                }
                // The image list is replaced on every build; CreateFileTreeNode adds any missing
                // file-type icons to it later.
                tv.ImageList = CreateTreeImages();
                List<TreeNode> nodes = new List<TreeNode>();
                TreeNode currNode = selectedNode;
                BIMDesignPanel.DesignNodeTag selectedTag = selectedNode.Tag as BIMDesignPanel.DesignNodeTag;
                // Climbs from the selected node to the root, inserting each at the front so the
                // list ends root-first. Selecting C under A > B gives [A, B, C]. Only ancestors,
                // not the selected node, are checked for a second catalog name.
                while (currNode != null)
                {
                    nodes.Insert(0, currNode);
                    currNode = currNode.Parent;
                    if (currNode != null && currNode.Tag is BIMDesignPanel.DesignNodeTag)
                    {
                        BIMDesignPanel.DesignNodeTag tag2 = currNode.Tag as BIMDesignPanel.DesignNodeTag;
                        var cate_name2 = GetCatalogName2(tag2.CatalogDataRow);
                        if (!string.IsNullOrEmpty(cate_name2))
                        {
                            existsCatalogName2 = true;
                        }
                    }
                }

                TreeNode pnode = null;
                foreach (var node in nodes)
                {
                    // Each copy takes the original's display text, image key and the same Tag
                    // object, so both trees reach the same DesignNodeTag.
                    TreeNode otherNewNode = new TreeNode();
                    otherNewNode.Text = GetText(node);
                    otherNewNode.SelectedImageKey = otherNewNode.ImageKey = node.ImageKey;
                    otherNewNode.Tag = node.Tag;
                    // The first node becomes the root of tv and each later one a child of the
                    // previous copy, so pnode ends on the copy of selectedNode.
                    if (pnode == null)
                    {
                        tv.Nodes.Add(otherNewNode);
                        pnode = otherNewNode;
                    }
                    else
                    {
                        pnode.Nodes.Add(otherNewNode);
                        pnode = otherNewNode;
                    }
                }
                newSelectedNode = pnode;
                tv.ExpandAll();
                // A file has no children to load, so its single node is checked, coloured, and 0
                // is returned.
                if (selectedTag.FileDataRow != null)
                {
                    newSelectedNode.Checked = true;
                    SetFileNodeColor(newSelectedNode);
                    return 0;
                }
                string msg = null;
                // One query returns all rows under the catalog; the recursion below filters them
                // in memory per level.
                DataSet dsCatalogAndFile = DataUtility.GetDwgAllSubCatalogAndFile(selectedTag.GetCatalogID(), ref msg);
                if (dsCatalogAndFile == null)
                {
                    ShowMessage("获取设计文件错误!" + msg);
                    return 0;
                }
                int totalCount = 0;
                // Matches the row height of the main panel's catalog tree.
                pnode.TreeView.ItemHeight = BIMDesignPanel.Instance.CatalogTreeView.ItemHeight;
                List<string> spec_paths = new List<string>();
                // DWG readability checks are skipped when the tree sits on the unlock-catalog form
                // or the plot download form.
                bool checkDwgVersion = CheckDwgVersionRequired(tv);
                CreateSubCatalogAndFileTreeNodes(newSelectedNode, dsCatalogAndFile, lockByCurrentUser, fileExts, selectedTag.GetCatalogID(), defaultChecked, catalogNodeOnly, checkDwgVersion, ignore_fileids, show_fileids, checkNeedUpdateFile, ext_ps, ref totalCount, ref spec_paths, ref existsDwgZipFile, ref existsCatalogName2, ref all_catalogNodes, ref all_fileNodes);
                // Share-disk catalogs are merged in only when the tree is not limited to files
                // locked by the current user.
                if (!lockByCurrentUser)
                {
                    BIMDesignPanel.Instance.LoadShareDiskCatalogAndFiles(newSelectedNode, true, !catalogNodeOnly, true);
                }
                return totalCount;
            }
            finally
            {
                // Removing the handler before adding it keeps DrawNodeText from being attached
                // twice when the same tree is rebuilt.
                if (existsCatalogName2 || existsDwgZipFile)
                {
                    tv.DrawMode = TreeViewDrawMode.OwnerDrawText;
                    tv.DrawNode -= new DrawTreeNodeEventHandler(DrawNodeText);
                    tv.DrawNode += new DrawTreeNodeEventHandler(DrawNodeText);
                }
                // The check handlers go back only when file nodes are shown, so a catalog-only
                // tree never cascades checks.
                if (checkEvents && !catalogNodeOnly)
                {
                    tv.AfterCheck += Tv_AfterCheck;
                    tv.BeforeCheck += Tv_BeforeCheck;
                }
                // In catalog-only mode only the top-level nodes are expanded; otherwise the whole
                // tree is.
                if (catalogNodeOnly)
                {
                    foreach (TreeNode n in tv.Nodes)
                    {
                        n.Expand();
                    }
                }
                else
                {
                    tv.ExpandAll();
                }
                tv.EndUpdate();
            }
        }

        /// <summary>
        /// Plain StartsWith prefix test that returns on the first match, and returns false for an
        /// empty list. With no separator check, "A\B" matches both "A\B\C" and "A\BC".
        /// </summary>
        public static bool IsSpecChildNodePath(List<string> specPaths, string childNodePath)
        {
            foreach (var path in specPaths)
            {
                if (childNodePath.StartsWith(path))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Prunes leaf nodes post-order, so a catalog whose children were all pruned is itself a
        /// leaf when tested and goes in the same pass. Removals are collected and applied after the
        /// loop, because removing nodes while enumerating the collection breaks the enumerator. A
        /// null pNode starts at the roots. Leaves are removed when named "成果附件", when their DataRow
        /// has CATALOG_NAME "净化机房图样", or when their DesignNodeTag holds a catalog row. File leaves
        /// and leaves with other tags stay.
        /// </summary>
        public static void RemoveNoFilesCatalogNode(TreeView tv, TreeNode pNode)
        {
            TreeNodeCollection nodes = pNode == null ? tv.Nodes : pNode.Nodes;
            List<TreeNode> removeList = new List<TreeNode>();
            foreach (TreeNode node in nodes)
            {
                RemoveNoFilesCatalogNode(tv, node);
                if (node.Nodes.Count == 0)
                {
                    if (node.Text == "成果附件")
                    {
                        removeList.Add(node);
                    }
                    else if (node.Tag is DataRow)
                    {
                        DataRow catalogDr = node.Tag as DataRow;
                        if (catalogDr["CATALOG_NAME"].ToString() == "净化机房图样")
                        {
                            removeList.Add(node);
                        }
                    }
                    else if (node.Tag is BIMDesignPanel.DesignNodeTag)
                    {
                        BIMDesignPanel.DesignNodeTag tag = node.Tag as BIMDesignPanel.DesignNodeTag;
                        if (tag.CatalogDataRow != null)
                        {
                            removeList.Add(node);
                        }
                    }
                }
            }
            foreach (TreeNode node in removeList)
            {
                node.Remove();
            }
        }

        /// <summary>
        /// Returns false when the hosting form's Tag is an UnlockCatalog or the form is
        /// FrmDownloadPlotFiles. A control not on any form gets true.
        /// </summary>
        public static bool CheckDwgVersionRequired(Control tv)
        {
            Form form = tv.FindForm();
            if (form != null && (form.Tag is UnlockCatalog || form is FrmDownloadPlotFiles))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Guards only the unchecked-to-checked change on file nodes. A missing local file passes
        /// because there is nothing to read. An existing one that DwgHelper.CheckReadDwgFile
        /// rejects cancels the check, and the second argument tells it whether the user clicked
        /// with the mouse.
        /// </summary>
        static void Tv_BeforeCheck(object sender, TreeViewCancelEventArgs e)
        {
            TreeView tv = sender as TreeView;
            bool checkDwgVersion = CheckDwgVersionRequired(tv);
            if (!checkDwgVersion)
            {
                return;
            }
            var tag = e.Node.Tag as BIMDesignPanel.DesignNodeTag;
            if (!e.Node.Checked && tag != null && tag.FileDataRow != null)
            {
                string filePath = BIMDesignPanel.Instance.GetFilePath(e.Node);
                bool ok = (!File.Exists(filePath)) || DwgHelper.CheckReadDwgFile(filePath, e.Action == TreeViewAction.ByMouse);
                if (!ok)
                {
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Setting each child's Checked raises BeforeCheck and AfterCheck for that child, so the
        /// state cascades to all descendants. A file child whose BeforeCheck is cancelled stays
        /// unchecked.
        /// </summary>
        static void Tv_AfterCheck(object sender, TreeViewEventArgs e)
        {
            foreach (TreeNode subNode in e.Node.Nodes)
            {
                subNode.Checked = e.Node.Checked;
            }
        }

        /// <summary>
        /// Adds the file nodes of catalog pcatalogid under parentNode, then one catalog node per
        /// child catalog, recursing into each. Null ref lists are created here so the callers can
        /// pass null. totalCount rises once per catalog node kept, parentNode included.
        /// </summary>
        public static void CreateSubCatalogAndFileTreeNodes(TreeNode parentNode, DataSet dsCatalogAndFile, bool lockByCurrentUser, string fileExts, int pcatalogid, bool defaultChecked, bool catalogNodeOnly, bool checkDwgVersion, List<int> ignore_fileids, List<int> show_fileids, bool checkNeedUpdateFile, Dictionary<string, object> ext_ps, ref int totalCount, ref List<string> currSpecPaths, ref bool existsDwgZipFile, ref bool existsCatalogName2, ref List<System.Windows.Forms.TreeNode> all_catalogNodes, ref List<System.Windows.Forms.TreeNode> all_fileNodes)
        {
            BIMDesignPanel main = BIMDesignPanel.Instance;
            DataTable dtCatalog = dsCatalogAndFile.Tables[0];
            DataTable dtFile = dsCatalogAndFile.Tables[1];
            if (all_fileNodes == null)
            {
                all_fileNodes = new List<System.Windows.Forms.TreeNode>();
            }
            if (all_catalogNodes == null)
            {
                all_catalogNodes = new List<System.Windows.Forms.TreeNode>();
            }
            if (currSpecPaths == null)
            {
                currSpecPaths = new List<string>();
            }
            // Work-area status is decided once from the parent's path and applies to every file
            // under it.
            var isWorkAreaFile = main.IsWorkAreaFile(parentNode.FullPath);
            if (!catalogNodeOnly)
            {
                // A file table with no columns returns before sub-catalogs are built or parentNode
                // is counted or removed.
                if (dtFile.Columns.Count == 0)//没有文件信息
                {
                    return;
                }
                // Highest VERSION_NO first; equal versions are ordered by file name.
                DataRow[] drFiles = dtFile.Select(string.Format("CATALOG_ID={0}", pcatalogid), "VERSION_NO DESC,FILE_NAME ASC");
                foreach (DataRow drFile in drFiles)
                {
                    bool checkState = defaultChecked;
                    int fileID = Convert.ToInt32(drFile["FILE_ID"]);
                    // STATUS "1" or, where the column exists, ALTER_STATUS "2" drops the file.
                    bool scrapped = drFile["STATUS"].ToString() == "1";
                    bool checkedOutByCurrentUser = drFile["CHECKBY"].ToString() == WebService.s_UserID;
                    bool scrappedByAlter = drFile.Table.Columns.Contains("ALTER_STATUS") && drFile["ALTER_STATUS"].ToString() == 2.ToString();
                    if (scrapped || scrappedByAlter)
                    {
                        continue;
                    }
                    // The ignore list is applied first, so an id in both lists is skipped.
                    if (ignore_fileids != null && ignore_fileids.Contains(fileID))
                    {
                        continue;
                    }
                    // A non-null show_fileids acts as a whitelist, and every file it lets through
                    // starts checked.
                    if (show_fileids != null)
                    {
                        if (show_fileids.Contains(fileID))
                        {
                            checkState = true;
                        }
                        else
                        {
                            continue;
                        }
                    }
                    // Substring test, ignoring case: with fileExts "*.dwg;*.dxf", "a.DWG" passes
                    // and "a.pdf" does not. A name with no extension yields "", which IndexOf
                    // finds at 0, so it passes.
                    if (!string.IsNullOrEmpty(fileExts))
                    {
                        string fileEx = Path.GetExtension(drFile["FILE_NAME"].ToString());
                        if (fileExts.IndexOf(fileEx, StringComparison.OrdinalIgnoreCase) < 0)
                        {
                            continue;//过滤文件类型
                        }
                    }
                    // In lock mode only files whose CHECKBY equals the current user id are shown.
                    if (lockByCurrentUser && !checkedOutByCurrentUser)
                    {
                        continue;//只有锁定用户的文件才显示
                    }
                    // State icons are used only for work-area files outside lock mode.
                    bool showStateImage = isWorkAreaFile && !lockByCurrentUser;
                    TreeNode fileNode = CreateFileTreeNode(parentNode, drFile, showStateImage);
                    if (fileNode.Text.EndsWith(".DwgZip", StringComparison.OrdinalIgnoreCase))
                    {
                        existsDwgZipFile = true;
                    }
                    //判断是否更新
                    string filePath = main.GetFilePath(fileNode);
                    //对已经选择的文件或不是检查文件，则不需要进行版本检查
                    if (!checkState && checkNeedUpdateFile && (ext_ps == null || (ext_ps != null && ext_ps.ContainsKey("checkNeedUpdateFile") && Convert.ToBoolean(ext_ps["checkNeedUpdateFile"]))))
                    {
                        //检查本地文件是否需要更新
                        checkDwgVersion = true;
                        // The update check covers only unchecked files when checkNeedUpdateFile is
                        // set and ext_ps is null or has a true checkNeedUpdateFile entry. It also
                        // turns checkDwgVersion on for the rest of this loop and for the
                        // sub-catalogs passed below. A file with no local copy is checked so it
                        // gets downloaded.
                        if (!File.Exists(filePath))
                        {
                            checkState = true;
                        }
                        else
                        {
                            // Work-area files are compared against checkin_version_no and left as
                            // they are when checked out by the current user. Other files are
                            // compared against version_no.
                            if (isWorkAreaFile)
                            {
                                if (!checkedOutByCurrentUser)
                                {
                                    checkState = !CheckIsLatestVersion(fileID, drFile["checkin_version_no"].ToString(), filePath);
                                }
                            }
                            else
                            {
                                checkState = !CheckIsLatestVersion(fileID, drFile["version_no"].ToString(), filePath);
                            }
                        }
                        // An up-to-date file outside the work area is dropped from the tree and
                        // not added to all_fileNodes.
                        if (!checkState && !isWorkAreaFile)
                        {
                            fileNode.Remove();
                            continue;//共享设置时，不下载文件
                        }
                    }
                    // A checked file with a local copy stays checked only if
                    // DwgHelper.CheckReadDwgFile accepts it.
                    if (checkState && checkDwgVersion && File.Exists(filePath))
                    {
                        checkState = DwgHelper.CheckReadDwgFile(filePath, false);
                    }
                    fileNode.Checked = checkState;
                    // all_fileNodes collects every file node left in the tree.
                    all_fileNodes.Add(fileNode);
                }
            }
            DataRow[] drSubCatalogs = null;
            // Any id below 1 means the top level, which the query returns as rows whose P_ID
            // is null or 0.
            if (pcatalogid < 1)
            {
                drSubCatalogs = dtCatalog.Select("P_ID IS NULL OR P_ID=0");
            }
            else
            {
                drSubCatalogs = dtCatalog.Select(string.Format("P_ID={0}", pcatalogid));
            }
            // A catalog named "归档文件" is skipped together with its whole subtree.
            foreach (var drSub in drSubCatalogs)
            {
                bool isArchiveCatalog = drSub["CATALOG_NAME"].ToString() == "归档文件";
                if (isArchiveCatalog)
                {
                    continue;
                }
                // Any child catalog with a second name switches the tree to owner-drawn text.
                var cate_name2 = GetCatalogName2(drSub);
                if (!string.IsNullOrEmpty(cate_name2))
                {
                    existsCatalogName2 = true;
                }
                System.Windows.Forms.TreeNode subCatalogNode = CreateCatalogTreeNode(parentNode, drSub);
                all_catalogNodes.Add(subCatalogNode);
                // The recursion receives checkDwgVersion as possibly switched on above, not the
                // caller's original value.
                CreateSubCatalogAndFileTreeNodes(subCatalogNode, dsCatalogAndFile, lockByCurrentUser, fileExts, Convert.ToInt32(drSub["CATALOG_ID"]), defaultChecked, catalogNodeOnly, checkDwgVersion, ignore_fileids, show_fileids, checkNeedUpdateFile, ext_ps, ref totalCount, ref currSpecPaths, ref existsDwgZipFile, ref existsCatalogName2, ref all_catalogNodes, ref all_fileNodes);
            }
            // When files are shown, a catalog left with no children removes itself. Since children
            // are handled first, empty chains vanish bottom-up; a catalog whose only file was
            // scrapped is removed and not counted. In catalog-only mode every catalog is counted.
            if (!catalogNodeOnly && parentNode.Nodes.Count == 0)
            {
                parentNode.Remove();
            }
            else
            {
                totalCount++;
            }
        }

        /// <summary>
        /// Uses the tag's Title when the node has a DesignNodeTag with its TreeNode set; otherwise
        /// it uses the node's own text.
        /// </summary>
        public static string GetText(TreeNode treeNode)
        {
            BIMDesignPanel.DesignNodeTag tag = treeNode.Tag as BIMDesignPanel.DesignNodeTag;
            if (tag == null || tag.TreeNode == null)
            {
                return treeNode.Text;
            }
            return tag.Title;
        }

        /// <summary>
        /// 值的文本；值为 null、DBNull 或空文本时返回 defaultValue
        /// </summary>
        public static string ToString(object value, string defaultValue)
        {
            string text = (value == null || value == DBNull.Value) ? null : value.ToString();
            return string.IsNullOrEmpty(text) ? defaultValue : text;
        }
        /// <summary>
        /// Catalog nodes use fixed image keys, and their tag holds the catalog row. The node is
        /// attached to its parent before ShowTeamUsers runs on its tag.
        /// </summary>
        public static TreeNode CreateCatalogTreeNode(TreeNode parentNode, DataRow dr)
        {
            TreeNode catalogNode = new TreeNode();
            catalogNode.Text = dr["CATALOG_NAME"].ToString();
            catalogNode.ImageKey = "catalogNode";
            catalogNode.SelectedImageKey = "Closed.ico";
            BIMDesignPanel.DesignNodeTag tag = new FenraDex.Forms.BIMDesignPanel.DesignNodeTag(catalogNode);
            tag.CatalogDataRow = dr;
            catalogNode.Tag = tag;
            parentNode.Nodes.Add(catalogNode);
            tag.ShowTeamUsers();
            return catalogNode;
        }

        /// <summary>
        /// ".DwgZip" names get the fixed key ".Dwgzip" whatever their casing; other names get the
        /// extension in lower case, so "plan.DWG" gives ".dwg".
        /// </summary>
        public static string GetFileImageKey(string fileName)
        {
            if (fileName.EndsWith(".Dwgzip", StringComparison.OrdinalIgnoreCase))
            {
                return ".Dwgzip";
            }
            return Path.GetExtension(fileName).ToLower();
        }

        /// <summary>
        /// parentNode must already be in a TreeView with an ImageList, since the icon is registered
        /// there. The node is attached before SetFileNodeColor and GetFileStateImageKey see it, and
        /// a state icon replaces the file-type icon.
        /// </summary>
        public static TreeNode CreateFileTreeNode(TreeNode parentNode, DataRow dr, bool showStateImage)
        {
            TreeNode fileNode = new TreeNode();
            string fileName = dr["FILE_NAME"].ToString();
            string imageKey = GetFileImageKey(fileName);
            AppendIconWhenNoExist(parentNode.TreeView.ImageList, imageKey);
            fileNode.Text = fileName;
            fileNode.ImageKey = imageKey;
            fileNode.SelectedImageKey = imageKey;
            BIMDesignPanel.DesignNodeTag tag = new FenraDex.Forms.BIMDesignPanel.DesignNodeTag(fileNode);
            tag.FileDataRow = dr;
            fileNode.Tag = tag;
            parentNode.Nodes.Add(fileNode);
            SetFileNodeColor(fileNode);
            if (showStateImage)
            {
                string stateImageKey = GetFileStateImageKey(fileNode);
                fileNode.ImageKey = stateImageKey;
                fileNode.SelectedImageKey = stateImageKey;
            }
            return fileNode;
        }

        /// <summary>
        /// A null parentNode clears the list and starts at the roots, while recursive calls append.
        /// DataRow tags with IS_CATALOG and STATE_CODE columns treat IS_CATALOG "0" as a file,
        /// added if checked, and recurse otherwise. DesignNodeTag nodes add checked file rows and
        /// recurse into everything else. Any other non-null tag is added if checked and always
        /// recursed, and nodes with a null Tag are skipped with their children.
        /// </summary>
        public static void GetCheckedFiles(TreeView tv, TreeNode parentNode, ref List<TreeNode> fileNodes)
        {
            if (fileNodes == null)
            {
                fileNodes = new List<TreeNode>();
            }
            if (parentNode == null)
            {
                fileNodes.Clear();
            }
            TreeNodeCollection nodes = parentNode == null ? tv.Nodes : parentNode.Nodes;
            foreach (TreeNode node in nodes)
            {
                if (node.Tag is DataRow)
                {
                    DataRow dr = node.Tag as DataRow;
                    if (dr.Table.Columns.Contains("IS_CATALOG") && dr.Table.Columns.Contains("STATE_CODE"))
                    {
                        //表示数据行
                        if (dr["IS_CATALOG"].ToString() == 0.ToString())
                        {
                            if (node.Checked)
                            {
                                fileNodes.Add(node);
                            }
                        }
                        else
                        {
                            GetCheckedFiles(tv, node, ref fileNodes);
                        }
                    }
                }
                else if (node.Tag is BIMDesignPanel.DesignNodeTag)
                {
                    BIMDesignPanel.DesignNodeTag tag = node.Tag as BIMDesignPanel.DesignNodeTag;
                    if (tag == null)
                    {
                        continue;
                    }
                    if (tag.FileDataRow != null && node.Checked)
                    {
                        fileNodes.Add(node);
                    }
                    else
                    {
                        GetCheckedFiles(tv, node, ref fileNodes);
                    }
                }
                else if (node.Tag != null)
                {
                    if (node.Checked)
                    {
                        fileNodes.Add(node);
                    }
                    GetCheckedFiles(tv, node, ref fileNodes);
                }
            }
        }



        /// <summary>
        /// Each grid row must be bound to a DataRowView whose IS_CHECKED converts to bool;
        /// Convert.ToBoolean throws on DBNull.
        /// </summary>
        public static List<DataRow> GetCheckedRows(DataGridView dgv)
        {
            List<DataRow> list = new List<DataRow>();
            foreach (DataGridViewRow row in dgv.Rows)
            {
                var rowView = row.DataBoundItem as DataRowView;
                if (Convert.ToBoolean(rowView["IS_CHECKED"]))
                {
                    list.Add(rowView.Row);
                }
            }
            return list;
        }

        /// <summary>
        /// Walks the path from the top, looking up each segment under the current parent id and
        /// reusing or inserting a catalog row. catalogID ends as the deepest segment's id, or -1
        /// when no segment was processed. Returns false only when an exception was logged and
        /// shown.
        /// </summary>
        static public bool CheckAndCreateDwgCatalog(string folderPath, string ftpPath, bool autoSelected, bool createLocalDir, out int catalogID)
        {
            catalogID = -1;
            try
            {
                bool success = false;
                int dep = -1;//记录深度
                int p_id = -1;
                int cur_catalogID = -1;
                bool local_file = false;
                string check_status = null;
                string scheme = null;
                string orgname = null;
                string periodname = null;
                string update_sql = null;
                System.Text.StringBuilder path1 = new StringBuilder();
                System.Text.StringBuilder path2 = new StringBuilder();
                string cur_userid = WebService.s_UserID;
                string proj_id = WebService.s_Proj_id;
                BIMDesignPanel main = BIMDesignPanel.Instance;
                var root_name = main.GetWorkAreaRootName();
                string localFilePath = main.LocalPrjNameDirectory;
                // ftpPath defaults to folderPath and is normalised, trimmed and split on both
                // slash kinds. "\Arch\Floor1\" gives ["Arch", "Floor1"], and empty segments from
                // doubled separators are skipped by the loop below.
                ftpPath = string.IsNullOrEmpty(ftpPath) ? folderPath : ftpPath;
                ftpPath = GetFtpPath(ftpPath);
                string[] dirNames = ftpPath.Trim('\\', '/').Split('\\', '/');
                // When the first segment belongs to the work-area root name, catalog data is
                // loaded for that name only and no review data is read per segment; otherwise a
                // null name is passed.
                bool atRootDesignDir = root_name.Contains(dirNames[0]);
                string specCatalogName = atRootDesignDir ? dirNames[0] : null;//对于根目录，仅对当前专业进行判断；对于子目录，需要对全部专业进行检查
                using (DataSet ds = DataUtility.GetCatalogData(proj_id, specCatalogName))
                {
                    DataTable dtAll = ds.Tables[0];
                    foreach (string dirName in dirNames)
                    {
                        if (string.IsNullOrEmpty(dirName))
                        {
                            continue;
                        }
                        // dep counts non-empty segments from 0, and the first segment is written
                        // into path1 as root_name. Both paths stop growing once a segment is
                        // marked local_file.
                        dep++;
                        if (!local_file)
                        {
                            path2.Append(dirName + @"/");
                            path1.Append((dep == 0 ? root_name : dirName) + @"\");
                        }
                        DataRow[] drs = null;
                        #region 获取审查状态、类型/专业
                        // Reset per segment so one directory's review data never carries into the
                        // next.
                        scheme = null;
                        orgname = null;
                        periodname = null;
                        if (!atRootDesignDir)//根下不设置受审成果或审核阶段/专业
                        {
                            DataRow[] drs2 = DataUtility.SelectTable(dtAll, "CATALOG_NAME", path1.ToString());
                            if (drs2.Length > 0)
                            {
                                scheme = dtAll.Columns.Contains("SCHEME") ? drs2[0]["SCHEME"].ToString() : string.Empty;
                                orgname = dtAll.Columns.Contains("ORGNAME") ? drs2[0]["ORGNAME"].ToString() : string.Empty;
                                periodname = dtAll.Columns.Contains("PERIODNAME") ? drs2[0]["PERIODNAME"].ToString() : string.Empty;
                            }
                        }
                        #endregion
                        #region 过滤已经存在的目录
                        // Single quotes are doubled for the Select filter literal, so O'Neil
                        // becomes 'O''Neil'.
                        string escapedDirName = dirName.Replace("'", "''");
                        // Below the first level, segments match under p_id; the first level
                        // matches rows with P_ID null or 0.
                        if (p_id > 0)
                        {
                            drs = dtAll.Select(string.Format("P_ID={0} AND CATALOG_NAME='{1}'", p_id, escapedDirName));
                        }
                        else
                        {
                            drs = dtAll.Select(string.Format("(P_ID IS NULL OR P_ID={0}) AND CATALOG_NAME='{1}'", 0, escapedDirName));
                        }
                        #endregion
                        // An existing row becomes the next parent, and a DBNull LOCAL_FILE counts
                        // as not local. The update runs only when a non-empty scheme or orgname
                        // differs from the stored one; a changed periodname alone triggers
                        // nothing.
                        if (drs.Length > 0)
                        {
                            check_status = drs[0]["CHECK_STATUS"].ToString();
                            cur_catalogID = Convert.ToInt32(drs[0]["LEVEL_STAR_PHASE"]);
                            catalogID = Convert.ToInt32(drs[0]["CATALOG_ID"]);
                            local_file = Convert.ToInt32(drs[0]["LOCAL_FILE"] == DBNull.Value ? (object)(-1) : drs[0]["LOCAL_FILE"]) == 1;
                            p_id = catalogID;
                            string ori_scheme = drs[0]["SCHEME"].ToString();
                            string ori_orgname = drs[0]["ORGNAME"].ToString();
                            if ((!string.IsNullOrEmpty(scheme) && !string.Equals(scheme, ori_scheme)) || (!string.IsNullOrEmpty(orgname) && !string.Equals(orgname, ori_orgname)))
                            {
                                DataUtility.UpdateCatalogTaskID(catalogID, scheme, orgname, periodname);
                            }
                        }
                        else
                        {
                            // A new segment is local when folderPath lacks "\name\", ignoring
                            // case. With folderPath "D:\work\Arch\x.dwg", "Arch" is found, so it
                            // is not local.
                            var ftpPath2 = string.Format(@"\{0}\", dirName);
                            local_file = folderPath.IndexOf(ftpPath2, StringComparison.OrdinalIgnoreCase) < 0;
                            success = DataUtility.InsertCatalogData(cur_userid, proj_id, p_id, cur_catalogID, orgname, dirName, periodname, local_file, false, scheme, 1, out catalogID, ref update_sql);
                            if (success)
                            {
                                // The inserted row is added to dtAll as well, so the in-memory
                                // table matches the database for the rest of the walk.
                                DataRow newCatalogDataRow = dtAll.NewRow();
                                newCatalogDataRow["CATALOG_ID"] = catalogID;
                                newCatalogDataRow["P_ID"] = p_id;
                                newCatalogDataRow["CATALOG_NAME"] = dirName;
                                newCatalogDataRow["DEP"] = cur_catalogID;
                                newCatalogDataRow["LOCAL_FILE"] = local_file ? 1 : 0;
                                if (!string.IsNullOrEmpty(orgname))
                                {
                                    newCatalogDataRow["ORGNAME"] = orgname;
                                }
                                if (!string.IsNullOrEmpty(scheme))
                                {
                                    newCatalogDataRow["SCHEME"] = scheme;
                                }
                                if (!string.IsNullOrEmpty(periodname))
                                {
                                    newCatalogDataRow["PERIODNAME"] = periodname;
                                }
                                ds.Tables[0].Rows.Add(newCatalogDataRow);
                                //目录新建修改，直接获得CATALOG_ID，此时不需要返回查询
                                p_id = catalogID;
                                // In share-disk mode, the matching tree node at path2 is given the
                                // freshly read catalog row.
                                if (IsShareDiskMode2)
                                {
                                    TreeNode rootDirNode = main.GetTreeNodeByPath(path2.ToString().Trim('\\'), false);
                                    if (rootDirNode != null)
                                    {
                                        BIMDesignPanel.DesignNodeTag rootTag = rootDirNode.Tag as BIMDesignPanel.DesignNodeTag;
                                        rootTag.CatalogDataRow = DataUtility.GetCatalogRow(catalogID);
                                    }
                                }
                            }
                        }
                        // Non-local segments extend the local directory path under
                        // LocalPrjNameDirectory, which is created only when createLocalDir is set
                        // in local-disk mode.
                        if (!local_file)
                        {
                            localFilePath = Path.Combine(localFilePath, dirName);
                            if (createLocalDir && IsLocalDiskMode)
                            {
                                CreateDirectory(localFilePath);
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                Log.Write(e);
                ShowMessage("自动发图出错!" + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns null when there is no data or no row. FILE_PATH is combined with
        /// PrjNameDirectory; Path.Combine returns FILE_PATH alone when it is rooted. versionNo is
        /// filled from VERSION_NO only when the caller passes a negative value.
        /// </summary>
        public static string GetFileFullPath(int fileID, ref int versionNo)
        {
            using (DataSet dsFile = DataUtility.GetFileData(fileID))
            {
                if (dsFile == null)
                {
                    return null;
                }
                if (dsFile.Tables[0].Rows.Count == 0)
                {
                    return null;
                }
                DataRow dr = dsFile.Tables[0].Rows[0];
                string path1 = Path.Combine(BIMDesignPanel.Instance.PrjNameDirectory, dr["FILE_PATH"].ToString());
                if (versionNo < 0)
                {
                    versionNo = Convert.ToInt32(dr["VERSION_NO"]);
                }
                return path1;
            }
        }
    }
}
