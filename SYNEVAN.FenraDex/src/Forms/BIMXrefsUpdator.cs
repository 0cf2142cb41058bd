/*
 * Shows the external references (xrefs) of the projects from Commands.ProjectSelect.GetProjects
 * that also appear in DataUtility.GetXrefProjects, as a tree that fills itself in when nodes are
 * expanded, and lets the user download and open xref files by double-click. LoadData loads both
 * project data sets and builds one root per project, each with two branch nodes, MY_XREF_FILE and
 * ALL_XREF_FILE, that hold an empty placeholder child. Expanding a branch queries DataUtility and
 * groups the returned rows by first path folder into relation nodes and xref file nodes; expanding
 * a file node fetches the files that use it. File nodes get a state image and tooltip by comparing
 * the server row with the local file. Use nodes derive theirs from their parent's state key, so
 * parents must be checked first, and every node finds its local folder through the DataRow stored
 * on its project root.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using SYNEVAN.FenraDex.CADExt;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// The tree has five depths: project root, branch node, relation folder, xref file and
    /// xref-using file. Only the last two react to a double-click.
    /// </summary>
    public class BIMXrefsUpdator : UserControl
    {
        /// <summary>
        /// Rows from Commands.ProjectSelect.GetProjects; AddRoot reads iproid, iTeamPath and
        /// prjName from them and stores the row as the root's Tag.
        /// </summary>
        private DataSet myProjectDS;
        /// <summary>
        /// Projects that have xref data; AddRoot only creates a root when the project id matches an
        /// iProj_id row here.
        /// </summary>
        private DataSet allProjectDS;
        //初始化树控件时，记录根节点对应项目ID，用于下载其参照
        private List<string> updatedNodes;

        /// <summary>
        /// Text of the branch that lists only the current user's pending xrefs; FindMyXrefTreeNode
        /// and the branch checks compare node.Text against it, so it doubles as an identifier.
        /// </summary>
        private const string MY_XREF_FILE = "待处理参照更新";
        /// <summary>
        /// Text of the branch that lists every xref of the project; like MY_XREF_FILE it is
        /// compared against node.Text to pick the query and the checks.
        /// </summary>
        private const string ALL_XREF_FILE = "全部参照更新";

        /// <summary>
        /// Set by the constructor, so Instance returns the most recently constructed control, or
        /// null before any exists.
        /// </summary>
        private static BIMXrefsUpdator _Instance;

        /// <summary>
        /// Values compared with TreeNode.Level: 0 is a project root, 1 the two branch nodes, 2 a
        /// relation folder, 3 an xref file (Name holds ifileid), 4 a file that uses that xref.
        /// </summary>
        private const int LEVEL_PROJECT = 0;
        private const int LEVEL_XREF_FILES = 1;
        private const int LEVEL_XREF_TYPE = 1;
        private const int LEVEL_XREF_RELATION= 2;
        private const int LEVEL_XREF = 3;
        private const int LEVEL_XREF_USE = 4;

        /// <summary>
        /// Keys into the tree's image lists. As StateImageKey values they also carry status:
        /// CheckXrefUseNodeStateImageAndToolTip and the double-click callback read a parent's state
        /// key to decide a child's state or whether to remove it.
        /// </summary>
        private const string IMAGE_KEY_OK = "OK";
        private const string IMAGE_KEY_WAIT = "Wait";
        private const string IMAGE_KEY_NO_EXIST = "NonExistent";
        private const string IMAGE_KEY_CHECK_IN = "Checkin";
        private const string IMAGE_KEY_CHECK_OUT2 = "Checkout2";

        private System.ComponentModel.IContainer components;
        internal System.Windows.Forms.TreeView tvXrefFiles;
        private System.Windows.Forms.ImageList imgListIconTV;
        private System.Windows.Forms.ImageList imgListImageTV;
        private System.Windows.Forms.ImageList imglImages;

        /// <summary>
        /// InitializeComponent must run before InitializeImage, because it creates the image lists
        /// that InitializeImage copies between.
        /// </summary>
        public BIMXrefsUpdator()
        {
            myProjectDS = null;
            allProjectDS = null;
            updatedNodes = new List<string>();
            components = null;

            InitializeComponent();

            InitializeImage();
            _Instance = this;
        }

        /// <summary>
        /// Gives other code a handle to the last constructed control without holding a reference to
        /// it.
        /// </summary>
        public static BIMXrefsUpdator Instance
        {
            get { return _Instance; }
        }

        /// <summary>
        /// 加载数据
        /// </summary>
        public void LoadData()
        {
            // Both data sets must be loaded before LoadTreeViewNodes, because AddRoot runs Select
            // on the first table of each.
            myProjectDS = Commands.ProjectSelect.GetProjects();
            allProjectDS = DataUtility.GetXrefProjects();
            // Roots that already exist are reused and any branch that is expanded is re-queried,
            // so calling LoadData again refreshes the tree instead of duplicating it.
            LoadTreeViewNodes();
            SetMyXrefProTop(WebService.s_Proj_id);
            if (tvXrefFiles.Nodes.Count > 0)
            {
                // Expanding a root fires BeforeExpand, but NodeExpanding returns at once for nodes
                // without a parent, so this only shows the two branch nodes and their
                // placeholders.
                tvXrefFiles.Nodes[0].Expand();
            }
        }

        # region 图片
        /// <summary>
        /// 将资源图片加载到树图片列表中
        /// </summary>
        private void InitializeImage()
        {
            // Copies each image of imglImages into imgListImageTV, the tree's StateImageList,
            // under the same key so the keys can be used as StateImageKey; keys already present
            // are skipped so their images are not replaced.
            foreach (string key in imglImages.Images.Keys)
            {
                if (!imgListImageTV.Images.ContainsKey(key))
                {
                    BIMHelper.AddImage(imgListImageTV, key, imglImages.Images[key]);
                }
            }
        }
        # endregion

        /// <summary>
        ///   将本项目显示在树的顶部
        /// </summary>
        /// <param name="s_Proj_id"></param>
        private void SetMyXrefProTop(string s_Proj_id)
        {
            // With zero or one root there is nothing to reorder.
            if (tvXrefFiles.Nodes.Count <= 1) return;
            string id = tvXrefFiles.Nodes[0].Name;
            // Already on top, so no move is needed.
            if (string.Equals(id, s_Proj_id, StringComparison.OrdinalIgnoreCase)) return;
            TreeNode node = GetProjectNode(s_Proj_id);
            // The current project has no root when it has no rows in allProjectDS.
            if (node == null)
                return;
            // A TreeNode must be detached before it can be inserted again; Insert(0) puts it
            // first.
            node.Remove();
            tvXrefFiles.Nodes.Insert(0, node);
        }

        /// <summary>
        /// 加载数据
        /// </summary>
        private void LoadTreeViewNodes()
        {
            // The current project is added first, so when it has xref data it already sits at
            // index 0.
            AddRoot(WebService.s_Proj_id);
            foreach (DataRow row in myProjectDS.Tables[0].Rows)
            {
                // The current project may appear again in this list; AddRoot finds the existing
                // root with GetProjectNode and adds no second one.
                AddRoot(row["cProj_id"].ToString());
            }
        }

        /// <summary>
        /// 根据项目ID获取树的根节点
        /// </summary>
        /// <param name="s_Proj_id"></param>
        /// <returns></returns>
        private TreeNode GetProjectNode(string s_Proj_id)
        {
            // Roots carry the project id in Name, compared case-insensitively.
            foreach (TreeNode node in tvXrefFiles.Nodes)
            {
                if (string.Equals(node.Name, s_Proj_id, StringComparison.OrdinalIgnoreCase))
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// 从根节点往上找，找到根节点
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private TreeNode FindRoot(TreeNode node)
        {
            // Walks Parent links up to a node with no parent. The node passed in must not be null,
            // and the node returned is where the project DataRow is stored.
            TreeNode pNode = node;
            while (pNode.Parent != null)
            {
                pNode = pNode.Parent;
            }
            return pNode;
        }

        /// <summary>
        /// 从当前节点往上找是否为自有参照节点         
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private bool FindMyXrefTreeNode(TreeNode node)
        {
            // Starts with the node itself, so a MY_XREF_FILE branch node returns true for itself.
            // A match anywhere among its ancestors means the node lies in the current user's
            // branch.
            TreeNode pNode = node;
            while (pNode != null)
            {
                if (pNode.Text == MY_XREF_FILE) return true;
                pNode = pNode.Parent;
            }
            return false;
        }

        /// <summary>
        /// 查找子节点
        /// </summary>
        /// <param name="pNode"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        private TreeNode FindNode(TreeNode pNode, string name)
        {
            // Only direct children are searched, by Text and ignoring case; the first match wins.
            foreach (TreeNode node in pNode.Nodes)
            {
                if (string.Equals(node.Text, name, StringComparison.OrdinalIgnoreCase))
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// 初始化树节点图标，并赋数据集
        /// </summary>
        /// <param name="node"></param>
        /// <param name="tag"></param>
        private void InitialNodeImageAndTag(TreeNode node, object tag)
        {
            // Branch and relation nodes all share the same icon pair; the Tag passed in may be
            // null, as it is for relation nodes.
            node.ImageKey = IMAGE_KEY_CHECK_IN;//节点图标
            node.SelectedImageKey = IMAGE_KEY_OK;
            node.Tag = tag;
        }

        /// <summary>
        /// 查找节点对应参照本地路径
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private string FindLocalDirectory(TreeNode node)
        {
            // Every node, however deep, resolves its folder through the root's Tag, which must be
            // the DataRow that AddRoot stored.
            TreeNode pNode = FindRoot(node);
            DataRow row = pNode.Tag as DataRow;
            BIMDesignPanel BIMPanel = BIMDesignPanel.Instance;
            string iTeamPath = row["iTeamPath"].ToString();
            string prjName = row["prjName"].ToString();
            // Relative paths from the server rows are combined under this folder to find the local
            // copy.
            String localPath = BIMPanel.GetLocalPrjNameDirectory(iTeamPath, prjName);
            return localPath;
        }

        /// <summary>
        /// 找出需更新的参照项目
        /// </summary>
        /// <param name="ds"></param>
        /// <returns></returns>
        private List<string> FindItemRefProject(DataSet ds)
        {
            List<string> paths = new List<string>();
            // Keeps the text before the first backslash of each vcRelativePath, without repeats
            // and in first-seen order; for example "ProjA\Arch\a.dwg" and "ProjA\b.dwg" both give
            // one entry "ProjA".
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                string path = row["vcRelativePath"].ToString();
                string prjName = path.Substring(0, path.IndexOf('\\'));
                if (!paths.Contains(prjName))
                {
                    paths.Add(prjName);
                }
            }
            return paths;
        }

        /// <summary>
        /// 获取文件上传时间描述
        /// 如果上传时为同一天且超过1小时，则显示XX小时前
        /// 如果上传时为同一天且在1小时内，则显示XX分钟前
        /// 如果上传时为1分钟内，则显示刚刚
        /// 如果上传时为同一年且在不同一天，则显示MM-dd HH：mm
        /// 如果不在同一年，则显示yyyy-MM-dd HH：mm
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        private string GetUploadDateTime(DataRow row)
        {
            // Example: with dcTime 2 h 30 min ago on the same day, TotalHours is 2.5 and the cast
            // gives 2; 25 minutes ago gives 25 in the minutes branch; under a minute, or a time
            // later today than now, gives the just-now text.
            DateTime dctime = DateTime.Parse(row["dcTime"].ToString());
            //先判断是否上传时为同一天
            if (DateTime.Now.ToString("M/d/yyyy") == dctime.ToString("M/d/yyyy"))
            {
                //先判断是 n小时前 （或者n分钟前的时候）
                TimeSpan ts = DateTime.Now - dctime;
                if (ts.TotalHours >= 1)
                {
                    return (int)ts.TotalHours + "小时前";
                }
                if ((ts.TotalMinutes >= 1))
                {
                    return (int)ts.TotalMinutes + "分钟前";
                }
                return "刚刚";
            }
            // On another day of the same year only month, day and time are shown; otherwise the
            // year is included.
            if (dctime.Year == DateTime.Now.Year)
            {
                return dctime.ToString("MM-dd HH:mm");
            }
            return dctime.ToString("yyyy-MM-dd HH:mm");
        }

        /// <summary>
        /// Returns true only when the local copy exists and either the current user holds the file
        /// with iLockStatus 2 or BIMHelper.CheckIsLatestVersion accepts the local file against the
        /// row. A missing file always gives false.
        /// </summary>
        private bool IsXrefReserved(string prjDirPath, TreeNode node)
        {
            bool isEqual = false;
            DataRow pRow = node.Tag as DataRow;
            int lockstatus = Convert.ToInt32(pRow["iLockStatus"]);
            int iFileId = Convert.ToInt32(pRow["ifileid"]);
            DateTime modifyTime = Convert.ToDateTime(pRow["dcTime"]);
            string localPath = Path.Combine(prjDirPath, pRow["vcRelativePath"].ToString());
            bool lockedByCurrentUser = BIMHelper.CheckIsFileLockedByCurrentUser(pRow);
            FileInfo info = new FileInfo(localPath);
            // Without a local file there is nothing to compare, so the result stays false.
            if (info.Exists)
            {
                if (lockedByCurrentUser && lockstatus == 2)
                {
                    isEqual = true;
                }
                else
                {
                    isEqual = BIMHelper.CheckIsLatestVersion(localPath, pRow, false);
                }
            }
            return isEqual;
        }

        /// <summary>
        /// Sets an xref file node's state image and tooltip from its DataRow Tag. Hidden rows count
        /// as abandoned, a missing local file as not existing, and otherwise IsXrefReserved chooses
        /// between OK (in sync) and Wait.
        /// </summary>
        private void CheckTreeNodeStateImageAndToolTip(string prjDirPath, TreeNode node)
        {
            {
                DataRow pRow = node.Tag as DataRow;
                string vcFileName = pRow["vcFileName"].ToString();
                string localPath = Path.Combine(prjDirPath, pRow["vcRelativePath"].ToString());
                // The hidden check comes first, so a hidden row gets NonExistent even when its
                // local file is present.
                bool hidden = BIMHelper.CheckIsFileHidden(pRow);
                if (hidden)
                {
                    node.ToolTipText = "当前图元为隐藏，对应" + vcFileName + "站点文件已废弃";
                    node.StateImageKey = IMAGE_KEY_NO_EXIST;
                }
                else
                {
                    if (File.Exists(localPath))
                    {
                        bool isEqual = IsXrefReserved(prjDirPath, node);
                        StringBuilder sb = new StringBuilder();
                        sb.Append(vcFileName);
                        sb.Append("\r\niLock_status:");
                        sb.Append(GetUploadDateTime(pRow));
                        sb.Append("\r\n状态：");
                        sb.Append(isEqual ? "同步" : "不同步");
                        node.ToolTipText = sb.ToString();
                        // This key is what the use nodes below read, so it must be set before
                        // CheckChildrenNodeStatus runs further down.
                        node.StateImageKey = (isEqual ? IMAGE_KEY_OK : IMAGE_KEY_WAIT);
                    }
                    else
                    {
                        node.ToolTipText = "本地文件不存在";
                        node.StateImageKey = IMAGE_KEY_NO_EXIST;
                    }
                }
            }

            // Collapsed nodes may still hold only the placeholder child, so their use nodes are
            // refreshed when they are expanded instead.
            if (node.IsExpanded)
            {
                CheckChildrenNodeStatus(node);
            }
        }

        /// <summary>
        /// Refreshes the xref file nodes under a branch node or a relation node. For a branch, only
        /// relation nodes that are expanded are walked, since the others have not been shown yet.
        /// </summary>
        private void CheckXrefAndXrefUseNodeImages(TreeNode node)
        {
            {
                // The folder is resolved once here and passed down to each child check.
                string prjDirPath = FindLocalDirectory(node);
                if (node.Text == MY_XREF_FILE || node.Text == ALL_XREF_FILE)
                {
                    foreach (TreeNode pNode in node.Nodes)
                    {
                        if (pNode.IsExpanded)
                        {
                            foreach (TreeNode cNode in pNode.Nodes)
                            {
                                CheckTreeNodeStateImageAndToolTip(prjDirPath, cNode);
                            }
                        }
                    }
                }
                else if (node.Parent.Text == MY_XREF_FILE || node.Parent.Text == ALL_XREF_FILE)
                {
                    foreach (TreeNode cNode in node.Nodes)
                    {
                        CheckTreeNodeStateImageAndToolTip(prjDirPath, cNode);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the single empty child added as an expand placeholder. Real children are left in
        /// place, so nodes bound on earlier expansions are kept and updated.
        /// </summary>
        private void ClearTreeviewNodesWitchSubNodes(TreeNode node)
        {
            if (node.Nodes.Count == 1 && node.Nodes[0].Text == "")
            {
                node.Nodes.Clear();
            }
        }

        /// <summary>
        /// 获取参照关系，并关联节点
        /// </summary>
        /// <param name="node"></param>
        /// <param name="ds"></param>
        private void BindXrefRelationNode(TreeNode node, DataSet ds)
        {
            // Clears the placeholder first so that FindNode and the Nodes collection below only
            // see real children.
            ClearTreeviewNodesWitchSubNodes(node);
            string prjDirPath = FindLocalDirectory(node);
            List<string> paths = FindItemRefProject(ds);
            foreach (string path in paths)
            {
                // Matching existing children by text keeps their expanded state and subtree when
                // the branch is re-expanded.
                TreeNode pNode = FindNode(node, path);//插入一级子节点
                if (pNode == null)
                {
                    pNode = new TreeNode();
                    pNode.Text = path;
                    // Relation nodes store the local project folder in Name, not an id.
                    pNode.Name = prjDirPath;
                    InitialNodeImageAndTag(pNode, null); //树节点属性声明
                    node.Nodes.Add(pNode);
                }
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    string vcRelativePath = row["vcRelativePath"].ToString();
                    // Only rows whose relative path begins with this folder text are placed under
                    // it.
                    if (!vcRelativePath.StartsWith(path))
                        continue;
                    int iFileID = Convert.ToInt32(row["ifileid"]);
                    string extension = Path.GetExtension(vcRelativePath).ToLower();
                    // Drops the folder and its backslash; for path "ProjA", "ProjA\Arch\a.dwg"
                    // gives node text "Arch\a.dwg".
                    string fileName = vcRelativePath.Substring(path.Length + 1);
                    TreeNode cNode = FindNode(pNode, fileName);
                    if (cNode == null)//插入二级子节点
                    {
                        // Makes sure the tree's icon list has an image keyed by this extension
                        // before the node uses it as ImageKey.
                        BIMHelper.AppendIconWhenNoExist(pNode.TreeView.ImageList, extension);
                        cNode = new TreeNode();
                        cNode.Text = fileName;
                        // Name holds ifileid; NodeExpanding parses it with Convert.ToInt32 to
                        // fetch the files that use this xref.
                        cNode.Name = iFileID.ToString();
                        cNode.ImageKey = extension;
                        cNode.SelectedImageKey = extension;
                        cNode.Tag = row;
                        // Placeholder child so the node shows an expand button and BeforeExpand
                        // loads its users on demand.
                        cNode.Nodes.Add("");
                        pNode.Nodes.Add(cNode);
                    }
                    else
                    {
                        // A reused node gets the fresh row, so later state checks see current lock
                        // and time data.
                        cNode.Tag = row;
                    }

                }
            }
        }

        /// <summary>
        /// 检查参照使用文件节点的图片状态和描述信息
        /// </summary>
        /// <param name="prjDirPath"></param>
        /// <param name="node"></param>
        /// <param name="checkOpened"></param>
        private void CheckXrefUseNodeStateImageAndToolTip(string prjDirPath, TreeNode node, bool checkOpened)
        {
            // Sets a use node's state from its own row and its parent xref's row; when either Tag
            // is not a DataRow the node is left unchanged.
            bool isUpdated = false;
            DataRow row = node.Tag as DataRow;
            DataRow pRow = node.Parent.Tag as DataRow;
            if (pRow == null || row == null)
                return;
            string useTime = row["dcTime"].ToString();
            string xrefTime = pRow["dcTime"].ToString();
            string localPath = Path.Combine(prjDirPath, row["vcRelativePath"].ToString());
            if (File.Exists(localPath))
            {
                string lockUserId = row["iLockUserID"].ToString();
                // The parent-dependent states apply only when the current user holds the lock on
                // the using file; otherwise the node only shows who has it checked out.
                if (lockUserId == WebService.s_UserID)
                {
                    if (useTime.Length > 0 && xrefTime.Length > 0)
                    {
                        // Example: a using file saved at 10:30 after its xref at 10:00 counts as
                        // updated; when either time is empty the comparison is skipped and the
                        // value stays false.
                        isUpdated = Convert.ToDateTime(useTime) > Convert.ToDateTime(xrefTime);
                    }
                    // With checkOpened, a using file that is open in CAD also counts as updated.
                    // && binds tighter than ||, so isUpdated alone is enough.
                    isUpdated = isUpdated || checkOpened && CadUtility.IsDocumentOpen(localPath);
                    // The parent's state key must already be set. If it is none of the three keys
                    // tested, this node's image and tooltip are left unchanged.
                    if (node.Parent.StateImageKey == IMAGE_KEY_OK)
                    {
                        node.ToolTipText = isUpdated ? "参照已更新" : "参照待更新";
                        node.StateImageKey = isUpdated ? IMAGE_KEY_OK : IMAGE_KEY_WAIT;
                    }
                    else if (node.Parent.StateImageKey == IMAGE_KEY_WAIT)
                    {
                        node.ToolTipText = "参照文件不同步，请先更新参照文件";
                        node.StateImageKey = IMAGE_KEY_WAIT;
                    }
                    else if (node.Parent.StateImageKey == IMAGE_KEY_NO_EXIST)
                    {
                        node.ToolTipText = "参照文件本地不存在";
                        node.StateImageKey = IMAGE_KEY_NO_EXIST;
                    }
                }
                else
                {
                    // An empty iLockUserID means nobody holds the file, so it is shown as checked
                    // in.
                    if (string.IsNullOrEmpty(lockUserId))
                    {
                        node.ToolTipText = "文件未签出";
                        node.StateImageKey = IMAGE_KEY_CHECK_IN;
                    }
                    else
                    {
                        node.ToolTipText = "文件已被" + row["vcLockUserName"].ToString() + "签出";
                        node.StateImageKey = IMAGE_KEY_CHECK_OUT2;
                    }
                }
            }
            else
            {
                node.ToolTipText = "本地文件不存在";
                node.StateImageKey = IMAGE_KEY_NO_EXIST;
            }
        }

        /// <summary>
        /// 检查指定节点下面所有子节点的图片状态和描述信息
        /// </summary>
        /// <param name="node"></param>
        private void CheckChildrenNodeStatus(TreeNode node)
        {
            // Resolves the folder once and checks every direct child with checkOpened false, so
            // files that are open in CAD are not looked up here.
            string prjDirPath = FindLocalDirectory(node);
            foreach (TreeNode cNode in node.Nodes)
            {
                CheckXrefUseNodeStateImageAndToolTip(prjDirPath, cNode, false);
            }
        }

        /// <summary>
        /// All children are removed first, including the placeholder, so each expansion rebuilds
        /// the use list from the new data set. The FindNode below only finds rows repeated within
        /// the same data set.
        /// </summary>
        private void BindRefUseNode(TreeNode node, DataSet ds)
        {
            node.Nodes.Clear();
            string prjDirPath = FindLocalDirectory(node);
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                string vcRelativePath = row["vcRelativePath"].ToString();
                string extension = Path.GetExtension(vcRelativePath).ToLower();
                // Use nodes are keyed by the full relative path, unlike xref nodes, and get no
                // placeholder, so they cannot be expanded.
                TreeNode cNode = FindNode(node, vcRelativePath);
                if (cNode == null)
                {
                    cNode = new TreeNode();
                    cNode.Tag = row;
                    cNode.Text = vcRelativePath;
                    cNode.ImageKey = extension;
                    cNode.SelectedImageKey = extension;
                    node.Nodes.Add(cNode);
                }
                else
                {
                    cNode.Tag = row;
                }
            }
        }

        /// <summary>
        /// Creates or reuses a project root and its two branch nodes. Every one of them keeps the
        /// myProjectDS row as its Tag, which FindLocalDirectory and CheckProjectCurrent depend on.
        /// </summary>
        private void AddRoot(string s_Proj_id)
        {
            BIMDesignPanel BIMPanel = BIMDesignPanel.Instance;
            // The id (a project guid, as WebService.s_Proj_id holds it) is quoted in the filter expression.
            // Projects that have no xref data get no root.
            DataRow[] rows1 = allProjectDS.Tables[0].Select("iProj_id='" + s_Proj_id + "'");//图纸所在项目
            if (rows1.Length == 0)
                return;
            // The first match is used; iTeamPath and prjName come from myProjectDS, not from the
            // xref data set.
            DataRow[] rows2 = myProjectDS.Tables[0].Select("iproid='" + s_Proj_id + "'");
            DataRow row2 = rows2[0];
            string iTeamPath = row2["iTeamPath"].ToString();
            string prjName = row2["prjName"].ToString();
            string localPath = BIMPanel.GetLocalPrjNameDirectory(iTeamPath, prjName);
            TreeNode rootNode = GetProjectNode(s_Proj_id);
            if (rootNode == null)
            {
                rootNode = new TreeNode();
                rootNode.Name = s_Proj_id;
                // Example: iTeamPath "T1" and prjName "Tower" give "[T1]Tower"; when prjName
                // already contains "T1" it is shown unchanged.
                rootNode.Text = prjName.Contains(iTeamPath) ? prjName : "[" + iTeamPath + "]" + prjName;
                InitialNodeImageAndTag(rootNode, row2);
                updatedNodes.Add(s_Proj_id);
                tvXrefFiles.Nodes.Add(rootNode);
            }
            TreeNode myXref = FindNode(rootNode, MY_XREF_FILE);
            if (myXref == null)//插入一级子节点 待处理参照更新
            {
                myXref = new TreeNode();
                myXref.Text = MY_XREF_FILE;
                // Branch nodes carry the project id in Name; NodeExpanding passes it to
                // DataUtility.GetNewXrefFiles.
                myXref.Name = s_Proj_id;
                InitialNodeImageAndTag(myXref, row2);
                rootNode.Nodes.Add(myXref);
            }
            // A branch that stays open across a reload is re-queried at once, since BeforeExpand
            // will not fire for it again.
            if (myXref.IsExpanded)
            {
                NodeExpanding(myXref);
            }
            else if (myXref.Nodes.Count == 0)
            {
                myXref.Collapse();
                myXref.Nodes.Add("");
            }
            // Same steps as for the MY_XREF_FILE branch, applied to the branch that lists every
            // xref.
            TreeNode allXref = FindNode(rootNode, ALL_XREF_FILE);//插入一级子节点 全部参照更新
            if (allXref == null)
            {
                allXref = new TreeNode();
                allXref.Text = ALL_XREF_FILE;
                allXref.Name = s_Proj_id;
                InitialNodeImageAndTag(allXref, row2);
                rootNode.Nodes.Add(allXref);
            }
            if (allXref.IsExpanded)
            {
                NodeExpanding(allXref);
            }
            else if (allXref.Nodes.Count == 0)
            {
                allXref.Collapse();
                allXref.Nodes.Add("");
            }
        }

        /// <summary>
        /// 树的节点展开事件
        /// </summary>
        /// <param name="node"></param>
        private void NodeExpanding(TreeNode node)
        {
            // Fills and checks a node's children before it opens, picking the work by branch text
            // or by Level. Exceptions are logged and swallowed, so a failed query leaves the node
            // with whatever children it had.
            try
            {
                // Roots need no loading; their two branch nodes already exist.
                if (node.Parent == null)
                    return;
                if (node.Text == ALL_XREF_FILE)
                {
                    string id = node.Name;
                    // The two boolean arguments are the only difference from the MY_XREF_FILE
                    // query below.
                    DataSet ds = DataUtility.GetNewXrefFiles(id, true, true);
                    BindXrefRelationNode(node, ds);
                    CheckXrefAndXrefUseNodeImages(node);
                }
                else if (node.Text == MY_XREF_FILE)
                {
                    string id = node.Name;
                    DataSet ds = DataUtility.GetNewXrefFiles(id, false, false);
                    BindXrefRelationNode(node, ds);
                    CheckXrefAndXrefUseNodeImages(node);
                }
                else if (node.Level == LEVEL_XREF_RELATION)
                {
                    // Relation nodes already hold their file nodes, so only their states are
                    // refreshed.
                    CheckXrefAndXrefUseNodeImages(node);
                }
                else if (node.Level == LEVEL_XREF)
                {
                    // Use files are fetched with both flags set by which branch the xref sits
                    // under.
                    bool b1 = FindMyXrefTreeNode(node);
                    bool b2 = b1;
                    DataSet ds = DataUtility.GetXrefUseFiles(Convert.ToInt32(node.Name), b1, b2);
                    BindRefUseNode(node, ds);
                    // Runs after binding so the new use nodes are compared against this node's
                    // current state key.
                    CheckChildrenNodeStatus(node);
                }
            }
            catch (Exception e)
            {
                Log.Write(e);
            }
        }

        /// <summary>
        /// Returns true when the node's root project is the current one, or when the user agrees to
        /// switch and ProjectSelect.ShowProject is called. Cancel returns false and stops the
        /// download.
        /// </summary>
        private bool CheckProjectCurrent(TreeNode node)
        {
            DataRow pRow = FindRoot(node).Tag as DataRow;
            string iProj_id = pRow["iproid"].ToString();
            string itypeid = pRow["itypeid"].ToString();
            // vcTypeName is optional in the root row; null is passed when the column is absent.
            string vcTypeName = pRow.Table.Columns.Contains("vcTypeName") ? pRow["vcTypeName"].ToString() : null;
            if (!string.Equals(iProj_id, WebService.s_Proj_id, StringComparison.OrdinalIgnoreCase))
            {
                DialogResult ret = BIMHelper.ShowQuestion("对应" + FindRoot(node).Text + "项目不是项目显示状态，是否切换项目显示？", MessageBoxButtons.OKCancel);
                if (ret == DialogResult.OK)
                {
                    Commands.ProjectSelect p = new Commands.ProjectSelect();
                    p.ShowProject(iProj_id, itypeid, vcTypeName);
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        # region 参照更新
        /// <summary>
        /// 下载文件及文件参照。
        /// </summary>
        /// <param name="node"></param>
        private void DownloadRefFileAndItsRef(TreeNode node)
        {
            // Handles a double-click on an xref file node (level 3) or a use node (level 4): makes
            // sure the right project is current, downloads an out-of-sync xref, then opens the
            // file. After opening, nodes in the current user's branch that are done are removed.
            // Other levels are ignored and any exception is logged.
            try
            {
                if (node.Level == LEVEL_XREF || node.Level == LEVEL_XREF_USE)
                {
                    int iFileId = -1, lVersion = -1;
                    string fileFullPath = null;
                    // The parent is taken before anything else, because node.Remove() in the
                    // callback clears node.Parent while the parent is still needed for pruning.
                    TreeNode pNode = node.Parent;
                    if (!CheckProjectCurrent(node))
                    {
                        return;
                    }
                    bool isMyXrefs = FindMyXrefTreeNode(node);
                    string prjDirPath = FindLocalDirectory(node);
                    if (node.Level == LEVEL_XREF)
                    {
                        DataRow pRow = node.Tag as DataRow;
                        // Hidden rows are not downloaded; the tooltip set earlier explains why.
                        if (BIMHelper.CheckIsFileHidden(pRow))
                        {
                            BIMHelper.ShowMessage(node.ToolTipText);
                            return;
                        }
                        int lockStatus = -1;
                        iFileId = Convert.ToInt32(pRow["ifileid"]);
                        lVersion = Convert.ToInt32(pRow["lVersion"]);
                        bool isEqual = IsXrefReserved(prjDirPath, node);
                        fileFullPath = Path.Combine(prjDirPath, pRow["vcRelativePath"].ToString());
                        // Download only when the local copy is not in sync; a file open in CAD is
                        // left alone and nothing is opened.
                        if (!isEqual)
                        {
                            bool isOpen = CadUtility.IsDocumentOpen(fileFullPath);
                            if (isOpen)
                            {
                                BIMHelper.ShowMessage("该文件已打开，无法下载。");
                                return;
                            }
                            BIMFile file = new BIMFile("Xref Updating...");
                            file.DownloadDwgFile(fileFullPath, ref iFileId, lVersion, out lockStatus, true);
                        }
                        // Refreshes this node after the download, so the callback below sees its
                        // new state key.
                        CheckTreeNodeStateImageAndToolTip(prjDirPath, node);
                    }
                    else if (node.Level == LEVEL_XREF_USE)
                    {
                        DataRow pRow = node.Tag as DataRow;
                        iFileId = Convert.ToInt32(pRow["ifileid"]);
                        fileFullPath = Path.Combine(prjDirPath, pRow["vcRelativePath"].ToString());
                    }
                    // fileFullPath stays null only when neither branch above ran, and then nothing
                    // is opened.
                    if (!string.IsNullOrEmpty(fileFullPath))
                    {
                        BIMOperator dc = new BIMOperator(iFileId, fileFullPath);
                        // The handler captures node, pNode, isMyXrefs and prjDirPath from this
                        // call and runs after BIMOperator opens the file.
                        dc.AfterOpen += delegate(object s, BIMOperator.CallBackEventArgs e)
                        {
                            if (File.Exists(fileFullPath))
                            {
                                if (isMyXrefs)
                                {
                                    if (node.Level == LEVEL_XREF)
                                    {
                                        // An xref node is pruned only when it is in sync and has
                                        // no children left; a node still holding its placeholder
                                        // is kept.
                                        if (node.Nodes.Count == 0 && node.StateImageKey == IMAGE_KEY_OK)
                                        {
                                            node.Remove();
                                        }
                                    }
                                    else if (node.Level == LEVEL_XREF_USE)
                                    {
                                        // An opened use file counts as handled. Its parent xref
                                        // goes too once it is empty and still marked Wait.
                                        node.Remove();
                                        if (pNode.Nodes.Count == 0 && pNode.StateImageKey == IMAGE_KEY_WAIT)
                                        {
                                            pNode.Remove();
                                        }
                                    }
                                }
                                else
                                {
                                    // In the full-list branch nodes stay; the check passes
                                    // checkOpened true so the file just opened counts as updated.
                                    CheckXrefUseNodeStateImageAndToolTip(prjDirPath, node, true);
                                }
                            }
                        };
                        dc.Open();
                    }
                }
            }
            catch (Exception e)
            {
                Log.Write(e);
            }
        }
        # endregion

        /// <summary>
        /// Runs before the node opens, so children bound here show straight away.
        /// </summary>
        private void tvXrefFiles_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            NodeExpanding(e.Node);
        }

        /// <summary>
        /// Double-clicks at levels other than 3 and 4 fall through DownloadRefFileAndItsRef without
        /// effect.
        /// </summary>
        private void tvXrefFiles_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            //双击：下载当前选择的文件或者是文件参照
            DownloadRefFileAndItsRef(e.Node);
        }

        /// <summary>
        /// Standard pattern: disposes the designer container, which owns the three image lists,
        /// only on explicit disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer setup. ShowNodeToolTips is needed for the tooltips set by the state checks to
        /// appear, and StateImageList is the list InitializeImage extends.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BIMXrefsUpdator));
            this.tvXrefFiles = new System.Windows.Forms.TreeView();
            this.imgListIconTV = new System.Windows.Forms.ImageList(this.components);
            this.imgListImageTV = new System.Windows.Forms.ImageList(this.components);
            this.imglImages = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // tvXrefFiles
            // 
            this.tvXrefFiles.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tvXrefFiles.ImageKey = IMAGE_KEY_CHECK_IN;
            this.tvXrefFiles.ImageList = this.imgListIconTV;
            this.tvXrefFiles.Location = new System.Drawing.Point(0, 0);
            this.tvXrefFiles.Name = "tvXrefFiles";
            this.tvXrefFiles.SelectedImageIndex = 0;
            this.tvXrefFiles.ShowNodeToolTips = true;
            this.tvXrefFiles.Size = new System.Drawing.Size(223, 341);
            this.tvXrefFiles.StateImageList = this.imgListImageTV;
            this.tvXrefFiles.TabIndex = 1;
            this.tvXrefFiles.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.tvXrefFiles_NodeMouseDoubleClick);
            this.tvXrefFiles.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvXrefFiles_BeforeExpand);
            // 
            // imgListIconTV
            // 
            this.imgListIconTV.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgListIconTV.ImageStream")));
            this.imgListIconTV.TransparentColor = System.Drawing.Color.Empty;
            // 
            // imgListImageTV
            // 
            this.imgListImageTV.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgListImageTV.ImageStream")));
            this.imgListImageTV.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // imglImages
            // 
            this.imglImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imglImages.ImageStream")));
            this.imglImages.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // BIMXrefsUpdator
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tvXrefFiles);
            this.Name = "BIMXrefsUpdator";
            this.Size = new System.Drawing.Size(223, 341);
            this.ResumeLayout(false);
        }
    }
}
