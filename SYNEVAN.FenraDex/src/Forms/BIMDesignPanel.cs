/*
 * Builds and maintains a WinForms tree of a project's drawing catalogs. Root catalog rows fetched
 * from the server become folder nodes, and their child catalogs and files are filled recursively
 * from further tables in the same DataSet. UpdateRootNode0 does the full rebuild: it detaches the
 * tree's expand, collapse and draw handlers while it works, reattaches them in its finally block,
 * and then appends a shortcut root. UpdateChildNode later merges newly returned root catalogs into
 * the existing tree, matching them by catalog name. Unloaded folders carry a blank placeholder
 * child with no DesignNodeTag, and that placeholder is how the panel tells loaded from unloaded
 * nodes. Project paths come from the project panel's shared init info, and in shared-disk mode
 * nodes whose local folder or file is missing are skipped or removed.
 */
using System;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;

using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;

using DevExpress.XtraEditors;
using Newtonsoft.Json.Linq;
using System.Collections.Concurrent;
using System.Linq;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 设计总成面板(图纸目录面板)
    /// </summary>
    public partial class BIMDesignPanel : UserControl
    {
        #region 类变量

        /// <summary>
        /// UpdateRootNode0 sets this false only after its project checks pass, and its finally
        /// block sets it true again, so the flag also reads true after an early return or a failed
        /// load.
        /// </summary>
        bool m_bTreeViewInited;    //设计总成面板初始化完成

        /// <summary>
        /// Reset on every full rebuild; set when any root row returned by the server has a
        /// CatalogType of 图纸发布.
        /// </summary>
        bool m_existsPlotRootNode;
        /// <summary>
        ///是否存在 "图纸发布" 这个节点
        /// </summary> 
        public bool ExistsPlotRootNode { get { return m_existsPlotRootNode; } }

        #region 常量

        const string c_CatalogType = "Catalog";
        internal const string c_Shortcut = "快捷区";
        /// <summary>
        /// Composite format strings with a single {0} slot for the file name, or for the FileID in
        /// the last of them.
        /// </summary>
        internal const string c_NewVersionMsg = "服务器上文件<{0}>有新版本，是否下载并替换本地文件？";
        internal const string c_FileChangedMsg = "本地文件<{0}>与服务器上的版本不一致，是否下载并覆盖？";
        internal const string c_FileChangedMsg_close = "本地文件<{0}>与服务器上的版本不一致，是否关闭并下载覆盖？";
        internal const string c_nullFullPathMsg = "FileID={0}的记录FullPath为空，请联系管理员修正！";
        internal const string s_GPUCache = "GPUCache";
        /// <summary>
        /// 设置专业激活（项目底层）菜单的 Fun_ID，基础版本里总是保留
        /// </summary>
        public const string SPEC_ACTIVE_MENU_ID = "SPEC_ACTIVE_MENU_ID";
        /// <summary>
        /// 协同工作区的目录类型（设计工作区）
        /// </summary>
        public const int COLLAB_WORK_CATALOG_TYPE = 2;
        /// <summary>
        /// 文件管理的顶层目录名、当前任务目录名（按路径匹配节点）
        /// </summary>
        public const string FileTopCatalogName = "FileTopCatalogName";
        public const string CurrentTaskCatalog = "CurrentTaskCatalog";
        /// <summary>
        /// 目录面板类型
        /// </summary>
        public static class CatalogPanelType
        {
            /// <summary>
            /// 受控文档（设计工作区，有版本）
            /// </summary>
            public const int Ctrldoc = 2;
        }
        #endregion

        #region 快捷区
        /// <summary>
        /// UpdateRootNode0 clears the four numbered fields at its start. m_ShortcutNode is the root
        /// built by AddCadDownloadNode, and UpdateChildNode adds it back after it clears the tree.
        /// </summary>
        TreeNode m_ShortcutNode1, m_ShortcutNode2, m_ShortcutNode3, m_ShortcutNode4, m_ShortcutNode;
        /// <summary>
        /// 快捷区根节点，只是表明它只放快捷方式文件，与其他目录无关
        /// </summary>
        internal TreeNode ShortcutNode { get { return m_ShortcutNode; } }
        #endregion

        #region 单实例
        /// <summary>
        /// Instance returns this field unchanged, so it stays null until some code assigns the
        /// panel to it.
        /// </summary>
        internal static BIMDesignPanel s_Instance;
        /// <summary>
        /// 单实例
        /// </summary>
        public static BIMDesignPanel Instance
        {
            get
            {
                return s_Instance;
            }
        }
        #endregion

        #region Checkout Colors
        // 使用不同的颜色表示文件的签入和签出状态
        public const string c_Checkout_Self = "Checkout";
        public const string c_Checkout_Other = "Checkout2";
        public const string c_Checkin = "Checkin";
        #endregion

        #region PlotDeleted PlotChanged Colors
        public const string c_PlotDeleted = "PlotDeleted";
        public const string c_PlotChanged = "PlotChanged";
        #endregion

        #region 其他变量
        /// <summary>
        /// 复制文件时使用，使用时 及时在外部重置
        /// </summary>
        string m_ExcludeDirectory;

        /// <summary>
        /// 右键打开
        /// </summary>
        ToolStripMenuItem m_OpenWith;

        /// <summary>
        /// 打开所在文件夹
        /// </summary>
        ToolStripMenuItem m_OpenFolder;

        Dictionary<string, string> m_dtFiles;
        /// <summary>
        /// Static, so any lock taken on this object is shared by every panel instance rather than
        /// held per instance.
        /// </summary>
        static object m_dtFiles_Lock;         
        Dictionary<string, DataRow> m_dtProcessFields;
        Dictionary<string, DataRow> m_dtFilesPermission;
        Dictionary<string, DataSet> m_dtFilesAll;
        Dictionary<string, TreeNode> m_dtTreeNodes;
        Dictionary<string, bool> m_NodeCanOpenDict;

        static object m_dtNewFiles_lock;
        Dictionary<string, DateTime> m_dtNewFiles;
        #endregion
        #endregion

        static string m_sCaJiaSigned;

        BaseForm m_OwnerForm;
        /// <summary>
        /// Passed as the catalog type in both the full rebuild and the root merge, so both queries
        /// ask the server for the same kind of catalog.
        /// </summary>
        string m_CatalogType;
        TreeNode m_FenraDexNode;
        bool m_bFlag1;
        bool m_bFlag2;
        bool m_bFlag3;
        DataSet m_CatalogDataSet;

        #region 控件
        private System.ComponentModel.IContainer components;
        private ContextMenuStrip CatalogContextMenu;
        internal TreeView CatalogTreeView;
        private ImageList imageList1;
        internal ContextMenuStrip FileContextMenu;
        private ContextMenuStrip contextMenuStrip1;
        private ContextMenuStrip contextMenuStrip2;
        private ToolStripMenuItem toolStripMenuItem1;
        private ToolStripMenuItem toolStripMenuItem2 = new ToolStripMenuItem();
        private ToolStripMenuItem toolStripMenuItem3;
        private ToolStripMenuItem toolStripMenuItem4;
        private ToolStripMenuItem toolStripMenuItem5;
        private ToolStripSeparator toolStripSeparator1;
        private ContextMenuStrip contextMenuStrip3;
        private ToolStripMenuItem toolStripMenuItem6;
        private ContextMenuStrip contextMenuStrip4;
        private ImageList imageList2;
        private ToolTip toolTip1;
        private ImageList imageList3;
        private ToolStripMenuItem toolStripMenuItem7;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem toolStripMenuItem8;
        private ToolStripMenuItem toolStripMenuItem9;
        private ToolTip toolTip2;
        internal ButtonEdit PrjName;
        private Panel panel1;
        private ToolStripMenuItem toolStripMenuItem10;
        private ToolStripMenuItem toolStripMenuItem11;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripSeparator toolStripSeparator4;
        private LinkLabel linkLabel1;
        private ContextMenuStrip BIMButtonsContextMenu;
        private ToolStripMenuItem toolStripMenuItem12;
        /// <summary>
        /// The Enabled state of these two items is set by HGridView_Pre2_Click and
        /// HGridView_Next2_Click after each rebuild or merge.
        /// </summary>
        private ToolStripMenuItem BIMButtons_NextFile;
        private ToolStripMenuItem BIMButtons_PreFile;
        private Panel panel2;
        private LinkLabel linkLabel2;
        private Panel panel3;
        private ToolTip toolTip3;
        private ProgressBar progressBar1;
        private LinkLabel linkLabel3;
        #endregion
 
        #region 公共属性
        /// <summary>
        /// 1、<xml path="初始化目录"/>
        /// 2、非项目文件管理时（如图纸发布）使用临时目录
        /// </summary>
        public PrjInitInfo PrjInitInfo
        {
            get
            {
                // No copy is kept here: every read goes to the project panel, so this panel always
                // sees that panel's current init info.
                return BIMProjectPanel.Instance.PrjInitInfo;
            }
        }

        /// <summary>
        /// 作为项目文件夹时，项目名称框的输入文本框<para/>
        /// 去非法字符、长度超过某值时 重命名（作为目录名称）
        /// </summary>
        public string PrjNameForDirectory
        {
            get
            {
                // The name comes from the trimmed text of the project-name box; the code comes
                // from the current init info.
                var prjName = this.PrjName.Text.Trim();
                var prjCode = PrjInitInfo.PrjCode;
                return GetPrjNameForDirectory(prjCode, prjName);
            }
        }

        /// <summary>
        /// 作为项目文件夹时，项目名称框的输入文本框<para/>
        /// 去非法字符、长度超过某值时 重命名（作为目录名称）
        /// </summary>
        public string GetPrjNameForDirectory(string proj_code, string prjName)
        {
            string prjNameForDirectory;
            //如果根目录本地存在，则使用原来PrjName命名
            prjNameForDirectory = BIMHelper.GetPrjNameForDirectory(prjName);
            // Outside local-disk mode the sanitized name is the folder name as it stands.
            if (!BIMHelper.IsLocalDiskMode)
            {
                return prjNameForDirectory;
            }
            var dir = Path.Combine(InitDirectory, prjNameForDirectory);
            // An existing folder under the init directory keeps its current name, so projects
            // already on disk are not moved under a new one.
            if (Directory.Exists(dir))
            {
                return prjNameForDirectory;
            }
            //否则放开项目编号
            if (!string.IsNullOrEmpty(proj_code))
            {
                // The prefix is skipped when the name already contains the code, so the code never
                // appears twice.
                if (prjNameForDirectory.Contains(proj_code))
                {
                    return prjNameForDirectory;
                }
                // The parts are concatenated with no separator of their own. For example, code A1
                // and name Tower give PrjFolderName, then the cleaned A1, then PrjFolderName_Org,
                // then Tower.
                prjNameForDirectory = Command2.PrjName.PrjFolderName + BIMHelper.CheckDirectoryName(proj_code) + Command2.PrjName.PrjFolderName_Org + prjNameForDirectory;
            }
            return prjNameForDirectory;
        }

        /// <summary>
        /// PrjInitInfo字段<para/>
        /// 1、<xml path="初始化目录"/>
        /// 2、非项目文件管理时（如图纸发布）使用临时目录
        /// </summary>
        public string InitDirectory
        {
            get
            {
                // Missing init info and an empty Directory both give null, so callers need only
                // one null test.
                if (BIMProjectPanel.Instance.PrjInitInfo == null) return null;
                if (string.IsNullOrEmpty(BIMProjectPanel.Instance.PrjInitInfo.Directory)) return null;
                return BIMProjectPanel.Instance.PrjInitInfo.Directory;
            }
        }

        /// <summary>
        /// 初始化目录（PrjInitInfo.Directory）\项目文件名（PrjNameForDirectory）
        /// </summary>
        public string PrjNameDirectory
        {
            get
            {
                // Follows the same null rules as InitDirectory and then appends the folder name
                // worked out by PrjNameForDirectory.
                if (BIMProjectPanel.Instance.PrjInitInfo == null) return null;
                if (string.IsNullOrEmpty(BIMProjectPanel.Instance.PrjInitInfo.Directory)) return null;
                return Path.Combine(BIMProjectPanel.Instance.PrjInitInfo.Directory, PrjNameForDirectory);
            }
        }

        //临时作业目录加载设计作业有区分
        public string ProjectDirectoryPath
        {
            get
            {
                string projectDirectoryPath = null;
                // When the project tab is hidden this is the shared temp directory, and
                // UpdateRootNode0 declines to load any path under it.
                if (BIMHelper.ShowProjectTab)
                {
                    projectDirectoryPath = Path.Combine(BIMProjectPanel.Instance.PrjInitInfo.Directory, PrjNameForDirectory);
                }
                else
                {
                    projectDirectoryPath = BIMHelper.TempDirectory;
                }
                return projectDirectoryPath;
            }
        }

        /// <summary>
        /// 通过捕卡获取的本地目录
        /// </summary>
        public string LocalInitDirectory
        {
            get
            {
                if (BIMProjectPanel.Instance.PrjInitInfo == null) return null;
                if (string.IsNullOrEmpty(BIMProjectPanel.Instance.PrjInitInfo.LocalDirectory)) return null;
                return BIMProjectPanel.Instance.PrjInitInfo.LocalDirectory;
            }
        }

        /// <summary>
        /// 通过卡查获取的本地目录 + 项目文件名（PrjNameForDirectory）
        /// </summary>
        public string LocalPrjNameDirectory
        {
            get
            {
                var prjName = this.PrjName.Text.Trim();
                var prjCode = PrjInitInfo.PrjCode;
                return GetLocalPrjNameDirectory(prjCode, prjName);
            }
        }

        /// <summary>
        /// 通过卡查获取的本地目录 + 项目文件名（PrjNameForDirectory）
        /// </summary>
        public string GetLocalPrjNameDirectory(string prjCode, string prjName)
        {
            // The name part still comes from GetPrjNameForDirectory, whose existence check looks
            // under InitDirectory and not under the local directory.
            if (BIMProjectPanel.Instance.PrjInitInfo == null) return null;
            if (string.IsNullOrEmpty(BIMProjectPanel.Instance.PrjInitInfo.LocalDirectory)) return null;
            string prjNameDirectory = GetPrjNameForDirectory(prjCode, prjName);
            return Path.Combine(BIMProjectPanel.Instance.PrjInitInfo.LocalDirectory, prjNameDirectory);
        }

        public string LocalProjectDirectoryPath
        {
            get
            {
                string projectDirectoryPath = null;
                // Mirrors ProjectDirectoryPath, but starts from LocalDirectory instead of
                // Directory.
                if (BIMHelper.ShowProjectTab)
                {
                    projectDirectoryPath = Path.Combine(BIMProjectPanel.Instance.PrjInitInfo.LocalDirectory, PrjNameForDirectory);
                }
                else
                {
                    projectDirectoryPath = BIMHelper.TempDirectory;
                }
                return projectDirectoryPath;
            }
        }

        /// <summary>
        /// 过滤 .wf将关联文件进行过滤
        /// </summary>
        internal bool NotShowWfFiles
        {
            get
            {
                // True only when the stored value equals Hide_WF_TRUE exactly; a missing or
                // different value means the files are shown.
                return BIMConfig.GetBIMValue(BIMConfig.Hide_WF_KEY) == BIMConfig.Hide_WF_TRUE;
            }
        }

        /// <summary>
        /// 记忆上一目录状态
        /// </summary>
        internal bool RememberLastExpand
        {
            get
            {
                // Same pattern: only the exact configured true value turns the memory of expanded
                // nodes on.
                return BIMConfig.GetBIMValue(BIMConfig.PlotSettings_RememberLastExpand) == BIMConfig.PlotSettings_RememberLastExpand_True;
            }
        }

        /// <summary>
        /// 设计总成显示类型 -
        /// </summary>
        public string BizGuid
        {
            get
            {
                // Always null here; the full rebuild and the multi-tab load pass it as their
                // stage-type argument.
                return null;
            }
        }

        /// <summary>
        /// 当前登录用户
        /// </summary>
        public string UserID
        {
            get
            {
                return WebService.s_UserID;
            }
        }

        /// <summary>
        /// 图标
        /// </summary>
        public ImageList TreeImages
        {
            get
            {
                return CatalogTreeView.ImageList;
            }
        }

        /// <summary>
        /// 图标
        /// </summary>
        public ImageList StateImages
        {
            get
            {
                return CatalogTreeView.StateImageList;
            }
        }


        /// <summary>
        /// 文本
        /// </summary>
        public new string Text
        {
            get
            {
                // Hides Control.Text with new, so reads and writes through this type go to the
                // project panel's Text. Access through a plain Control reference still uses the
                // base property.
                return BIMProjectPanel.Instance.Text;
            }
            set
            {
                BIMProjectPanel.Instance.Text = value;
            }
        }

       
     
        #endregion

        #region 公共方法

        #region CreateRootCatalogNodes 显示根目录
        /// <summary>
        /// 更新根目录节点
        /// </summary>
        void UpdateChildNode()
        {
            try
            {
                bool newAdd = false;
                string description = null;
                // Existing roots are keyed by their display text, and server rows are matched to
                // them by CatalogName below.
                var dictNodes = new Dictionary<string, TreeNode>();
                foreach (TreeNode node in GetRootNodes())
                {
                    dictNodes[BIMHelper.GetText(node)] = node;
                }
                var parentNode = CatalogTreeView.SelectedNode;
                // Unlike the full rebuild, this query passes no stage type, subject or project
                // code.
                var dataSet = DataUtility.GetProjectDwgCatalog(WebService.s_Proj_id, WebService.s_UserID,
                    m_CatalogType, null, null, null, ref description);
                if (dataSet != null)
                {
                    // A temporary column holds each row's node, whether reused or newly created;
                    // it is removed afterwards so the DataSet keeps its original shape.
                    dataSet.Tables[0].Columns.Add("TreeNode", typeof(TreeNode));
                    foreach (DataRow row in dataSet.Tables[0].Rows)
                    {
                        var name = row["CatalogName"].ToString();
                        if (dictNodes.ContainsKey(name))
                        {
                            // Reusing the existing node keeps its already loaded children and its
                            // expanded state.
                            row["TreeNode"] = dictNodes[name];
                            continue;
                        }
                        newAdd = true;
                        row["TreeNode"] = CreateCatalogTreeNode(row);
                    }
                    // The tree is rebuilt only when some catalog is new. In that case the roots
                    // are re-added in server row order, and any old root that the server no longer
                    // returns drops out.
                    if (newAdd)
                    {
                        CatalogTreeView.BeginUpdate();
                        CatalogTreeView.Nodes.Clear();
                        foreach (DataRow row in dataSet.Tables[0].Rows)
                        {
                            if (row["TreeNode"] is TreeNode node)
                            {
                                CatalogTreeView.Nodes.Add(node);
                            }
                        }
                        // Clearing the nodes also removed the shortcut root, so it is put back at
                        // the top or the bottom as the config says.
                        if (m_ShortcutNode != null)
                        {
                            if (BIMConfig.ShortcutNodeDisplayTop)
                            {
                                CatalogTreeView.Nodes.Insert(0, m_ShortcutNode);
                            }
                            else
                            {
                                CatalogTreeView.Nodes.Add(m_ShortcutNode);
                            }
                        }
                        // Clearing the nodes reset the selection, so the node selected before the
                        // merge is selected again.
                        CatalogTreeView.SelectedNode = parentNode;//UpdateChildNode方法将SelectedNode置空了
                    }
                    dataSet.Tables[0].Columns.Remove("TreeNode");
                }
            }
            finally
            {
                // The handlers are called directly to re-evaluate the previous/next items against
                // the current selection.
                HGridView_Pre2_Click(BIMButtons_PreFile, EventArgs.Empty);
                HGridView_Next2_Click(BIMButtons_NextFile, EventArgs.Empty);
                CatalogTreeView.EndUpdate();
            }
        }

        /// <summary>
        /// 上一个/下一个：按选中节点前后是否还有节点设置按钮可用
        /// </summary>
        private void HGridView_Pre2_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            if (item == null) return;
            TreeNode node = CatalogTreeView.SelectedNode;
            // Enables the item only when the selected node has a sibling before it. For example,
            // with the first root selected, PrevNode is null and the item is disabled.
            item.Enabled = node != null && node.PrevNode != null;
        }

        private void HGridView_Next2_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            if (item == null) return;
            TreeNode node = CatalogTreeView.SelectedNode;
            item.Enabled = node != null && node.NextNode != null;
        }

        /// <summary>
        /// Nodes with no tag are ignored. The shared-disk check may remove the node, and in that
        /// case nothing is selected.
        /// </summary>
        private void SelectNodeByMouse(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Node.Tag == null) return;
            if (!ExistsShareDiskNode(e.Node, true, true))
            {
                return;
            }
            CatalogTreeView.SelectedNode = e.Node;
            bool rightButton = e.Button == MouseButtons.Right;
            if (rightButton)
            {
                ShowNodeContextMenu(e.Node);
            }
        }

        private void CatalogTreeView_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            try
            {
                if (e.Node.Tag == null) return;
                if (!ExistsShareDiskNode(e.Node, true, true))
                {
                    return;
                }
                CatalogTreeView.SelectedNode = e.Node;
                // The clickable area is widened to the left by the 16-pixel icon so that a click
                // on the icon counts as a click on the node.
                int iconWidth = 16;
                Rectangle bounds = e.Node.Bounds;
                DesignNodeTag tag = e.Node.Tag as DesignNodeTag;
                bool rightButton = e.Button == MouseButtons.Right;
                // The rectangle's top is the click's own Y, so only the horizontal range really
                // decides the test. For example, bounds X=40 and Width=60 accept X from 24 to 99.
                Rectangle clickArea = new Rectangle(bounds.X - iconWidth, e.Y, bounds.Width + iconWidth, bounds.Height);
                // Toggling applies only to a left click on an already loaded node; a node still
                // holding its placeholder goes to the load branch instead.
                bool toggle = e.Button == MouseButtons.Left && clickArea.Contains(new Point(e.X, e.Y)) && WasBeenExpand(e.Node);
                if (toggle)
                {
                    if (e.Node.IsExpanded)
                    {
                        e.Node.Collapse();
                    }
                    else
                    {
                        e.Node.Expand();
                    }
                    if (BIMHelper.IsShareDiskMode2)
                    {
                        // In shared-disk mode the children are synced again after the toggle, so
                        // folders removed from disk drop out of the tree.
                        CreateChildCatalogTreeView(e.Node, e, false, true, false, false, TreeViewAction.Expand);
                    }
                }
                else
                {
                    // A right click is passed as checkPermission when the children are loaded.
                    CreateChildCatalogTreeView(e.Node, e, rightButton, false, false, true, TreeViewAction.Expand);
                }
                RefreshDesignView();
                // Clicking a work-area root also merges any root catalogs that the server has
                // added since the last load.
                if (e.Node.Parent == null && tag != null && tag.IsWorkArea)
                {
                    UpdateChildNode();
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage("加载目录节点时出现错误: " + ex.Message);
            }
        }

        private void CatalogTreeView_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            // The children are loaded only when GetDeletedNodes reports no deleted node for the
            // node being expanded.
            TreeNode deletedNode = GetDeletedNodes(e.Node, true, true);
            if (deletedNode == null)
            {
                CreateChildCatalogTreeView(e.Node, e, false, false, false, true, e.Action);
            }
        }

        /// <summary>
        /// The standard Windows background-erase message.
        /// </summary>
        const int WM_ERASEBKGND = 0x14;

        protected override void WndProc(ref Message m)
        {
            //不擦除背景，避免闪烁
            if (m.Msg == WM_ERASEBKGND)
            {
                // Swallowing the erase message leaves the whole background to the painting code,
                // which avoids flicker during tree updates.
                return;
            }
            base.WndProc(ref m);
        }

        private void CatalogTreeView_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            BIMHelper.DrawNodeText(sender, e);
        }

        /// <summary>
        /// 显示根目录
        /// </summary>
        void UpdateRootNode(object sender, EventArgs e)
        {
            if (IsDisposed) return;
            // The progress window is shown only while the panel is visible; a hidden panel reloads
            // silently.
            if (this.Visible)
            {
                using (Progress progress = new Progress("正在加载设计总成数据", true))
                {
                    UpdateRootNode0();
                }
            }
            else
            {
                UpdateRootNode0();
            }
        }


        private void FillCatalogDataRow(TreeNode node, DataSet dataSet)
        {
            // Assumes the node carries a DesignNodeTag; its catalog ID is the key used to pick
            // child rows from both tables.
            DesignNodeTag tag = node.Tag as DesignNodeTag;
            int iCatalogID = tag.GetCatalogID();
            string sParentPath = GetFilePath(node);
            bool sharingMode = BIMHelper.IsShareDiskMode2;
            //添加子目录
            if (dataSet.Tables.Contains("CAT_CATALOGS") && dataSet.Tables["CAT_CATALOGS"].Rows.Count > 0)
            {
                // Child catalogs are the CAT_CATALOGS rows whose PARENT_ID equals this catalog's
                // ID, and each one is filled recursively to any depth.
                DataRow[] dataRows = dataSet.Tables["CAT_CATALOGS"].Select("PARENT_ID=" + iCatalogID.ToString());
                if (dataRows.Length > 0)
                {   //去除目录子节点中的空白占位节点
                    // The blank placeholder must go before real children are added, or it would
                    // remain as an empty node among them.
                    RemoveNullPlacingNode(node);
                    foreach (var dataRow in dataRows)
                    {
                        //验证目录的有效性
                        if (dataRow["CATALOG_TYPE"].ToString() == "图纸发布")
                        {
                            continue;
                        }
                        string path = Path.Combine(sParentPath, dataRow["CATALOG_NAME"].ToString());
                        // In shared-disk mode a catalog with a TYPE_ID other than 1 is shown only
                        // when its folder exists locally.
                        if (sharingMode && dataRow["TYPE_ID"].ToString() != "1" && !Directory.Exists(path))
                        {
                            continue;
                        }
                        TreeNode treeNode = null;
                        CreateCatalogTreeNode(node, dataRow, out treeNode);
                        if (treeNode != null)
                        {
                            // The recursion runs only for nodes that were actually created, so
                            // skipped catalogs hide their whole subtree.
                            FillCatalogDataRow(treeNode, dataSet);
                        }
                    }
                    if (!node.IsExpanded)
                    {
                        // During a full rebuild the expand handlers are detached, so this Expand
                        // does not start a second lazy load.
                        node.Expand();
                    }
                }
            }
            //添加文件
            if (dataSet.Tables.Contains("CAT_FILES") && dataSet.Tables["CAT_FILES"].Rows.Count > 0)
            {
                // Files are the CAT_FILES rows for this catalog, sorted by BIMOrder.FileOrder.
                DataRow[] dataRows = dataSet.Tables["CAT_FILES"].Select("CATALOG_ID=" + iCatalogID.ToString(), BIMOrder.FileOrder);
                if (dataRows.Length > 0)
                {   //去除目录子节点中的空白占位节点
                    RemoveNullPlacingNode(node);
                    foreach (var dataRow in dataRows)
                    {
                        string path = Path.Combine(sParentPath, dataRow["FILE_NAME"].ToString());
                        // In shared-disk mode only files that exist on the local path are added.
                        if (sharingMode && !File.Exists(path))
                        {
                            continue;
                        }
                        CreateFileTreeNode(node, dataRow);
                        if (!node.IsExpanded)
                        {
                            node.Expand();
                        }
                    }
                }
            }
        }

        private void RemoveNullPlacingNode(TreeNode node)
        {
            // Only the first child is tested, because the placeholder is the single untagged child
            // added when the node was created.
            if (node.Nodes.Count > 0 && !(node.Nodes[0].Tag is DesignNodeTag))
            {
                node.Nodes[0].Remove();
            }
        }

        /// <summary>
        /// 显示根目录
        /// </summary>
        void UpdateRootNode0()
        {
            if (IsDisposed) return;
            try
            {
                // The numbered shortcut fields are cleared on every rebuild, even when a later
                // guard ends the load.
                m_ShortcutNode1 = null;
                m_ShortcutNode2 = null;
                m_ShortcutNode3 = null;
                m_ShortcutNode4 = null;
                string description = null;
                string StageType = BizGuid;
                CatalogTreeView.Nodes.Clear();
                CatalogTreeView.DrawMode = TreeViewDrawMode.OwnerDrawText;
                // Detaching before the work stops Clear and Expand from firing lazy loads.
                // Removing first also means the += in finally never subscribes a handler twice,
                // however often this runs.
                CatalogTreeView.DrawNode -= CatalogTreeView_DrawNode;
                CatalogTreeView.BeforeExpand -= CatalogTreeView_BeforeExpand;
                CatalogTreeView.AfterExpand -= CatalogTreeView_AfterExpand;
                CatalogTreeView.AfterCollapse -= CatalogTreeView_AfterCollapse;
                //do not proceed if project information is invalid
                if (BIMProjectPanel.Instance.PrjInitInfo == null) return;
                string prjGuid = BIMProjectPanel.Instance.PrjInitInfo.PrjGuid;
                if (string.IsNullOrEmpty(prjGuid)) return;
                string projDir = ProjectDirectoryPath;
                if (string.IsNullOrEmpty(projDir)) return;
                if (!Directory.Exists(projDir)) return;
                if (string.IsNullOrEmpty(WebService.s_Proj_id)) return;
                // A temp-directory path means there is no real project folder, so the rebuild
                // stops there.
                if (projDir.StartsWith(BIMHelper.TempDirectory)) return;
                string userID = UserID;
                m_bTreeViewInited = false;
                m_existsPlotRootNode = false;
                CatalogTreeView.Nodes.Clear();

                BIMProjectPanel.Instance.Refresh();

                CatalogTreeView.BeginUpdate();
                //获取图纸目录的根节点
                string szSubject = null;
                // The saved expand information supplies the subject and the project code used to
                // filter the catalog query.
                string szPrjCode = LoadExpandInfos(out szSubject);
                DataSet dataSet = DataUtility.GetProjectDwgCatalog(prjGuid, userID,
                    m_CatalogType, StageType, szSubject, szPrjCode, ref description);
                if (dataSet == null)
                {
                    BIMHelper.ShowMessage("获取图纸目录时出现错误: " + description);
                    return;
                }
                DataTable table = dataSet.Tables[0];
                foreach (DataRow row in table.Rows)
                {
                    TreeNode rootNode = null;

                    // A null result means the row was skipped, either as a Stage row or as a
                    // folder missing in shared-disk mode.
                    rootNode = CreateCatalogTreeNode(row);
                    if (rootNode != null)
                    {

                        if (row["CatalogType"].ToString() == "图纸发布")
                        {
                            m_existsPlotRootNode = true;
                        }
                        CatalogTreeView.Nodes.Add(rootNode);
                        //添加子目录和文件
                        FillCatalogDataRow(rootNode, dataSet);
                    }
                }
                // The shortcut root is added only after all catalog roots, so any insertion at the
                // bottom stays last.
                AddCadDownloadNode();
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage("获取图纸目录时出现错误: " + ex.Message);
            }
            finally
            {
                // Runs on every path. Re-adding the handlers here keeps the tree interactive even
                // after an error or an early return.
                m_bTreeViewInited = true;
                if (!IsDisposed)
                {
                    CatalogTreeView.BeforeExpand += CatalogTreeView_BeforeExpand;
                    CatalogTreeView.AfterExpand += CatalogTreeView_AfterExpand;
                    CatalogTreeView.AfterCollapse += CatalogTreeView_AfterCollapse;
                    CatalogTreeView.DrawNode += CatalogTreeView_DrawNode;
                    PanelVisiableChanged();
                    HGridView_Pre2_Click(BIMButtons_PreFile, EventArgs.Empty);
                    HGridView_Next2_Click(BIMButtons_NextFile, EventArgs.Empty);
                    CatalogTreeView.EndUpdate();
                    BIMProjectPanel.Instance.Refresh();
                }
                //再次调用垃圾回收器
                GC.Collect();
            }
        }


 

        void AddCadDownloadNode()
        {
            // Shared-disk mode and the base version get no shortcut root, and in those cases
            // m_ShortcutNode keeps whatever value it held before.
            if (BIMHelper.IsShareDiskMode2 || BIMConfig.IsFenraDexBaseVersion) { return; }
            m_ShortcutNode = new TreeNode();
            m_ShortcutNode.ContextMenuStrip = new ContextMenuStrip();
            m_ShortcutNode.ContextMenuStrip.Items.Add(Strings.Refresh, null, OnReflashShortcut);
            m_ShortcutNode.Text = c_Shortcut;
            m_ShortcutNode.ImageKey = "Shortcut";
            m_ShortcutNode.SelectedImageKey = "ShortcutSelected";
            // The tag is not null, so click handlers that ignore tagless nodes still accept this
            // one.
            m_ShortcutNode.Tag = new DesignNodeTag(null);
            if (BIMConfig.ShortcutNodeDisplayTop)
            {
                CatalogTreeView.Nodes.Insert(0, m_ShortcutNode);
            }
            else
            {
                CatalogTreeView.Nodes.Add(m_ShortcutNode);
            }
            // The shortcut root is filled only after it has been placed in the tree.
            ReflashShortcutNode();
        }
        #region 创建 多页签网格
        /// <summary>
        /// 显示根目录
        /// </summary>
        public void CreateMultiTabRootCatalogNodes(int catalogType)
        {
            if (IsDisposed) return;
            try
            {
                string description = null;
                // With no init info the GUID passed to the query is null.
                string BizGuidStr = BIMProjectPanel.Instance.PrjInitInfo == null ? null : BIMProjectPanel.Instance.PrjInitInfo.PrjGuid;
                string szStageType = BizGuid;
                string userID = UserID;
                TreeNode rootNode = null;
                CatalogTreeView.BeginUpdate();
                CatalogTreeView.Nodes.Clear();
                //获取图纸目录的根节点
                DataSet dataSet = DataUtility.GetMultiTabRootCatalogNodes(BizGuidStr,
                    catalogType, userID,
                    szStageType, ref description);
                foreach (DataRow row in dataSet.Tables[0].Rows)
                {
                    // Only the roots are created; their children load later through the
                    // placeholder.
                    rootNode = CreateCatalogTreeNode(row);
                    if (rootNode != null)
                    {
                        CatalogTreeView.Nodes.Add(rootNode);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage("获取图纸目录时出现错误: " + ex.Message);
            }
            finally
            {
                if (!IsDisposed)
                {
                    CatalogTreeView.EndUpdate();
                    // Unlike the full rebuild, the initialized flag is set here only while the
                    // panel is not disposed.
                    m_bTreeViewInited = true;
                }
                GC.Collect();
            }
        }
        #endregion
        #endregion

        #region CreateCatalogTreeNode 显示目录节点
        /// <summary>
        /// 显示目录节点
        /// </summary>
        /// <param name="row"></param>
        TreeNode CreateCatalogTreeNode(DataRow row)
        {
            // The presence of a CatalogType1 column marks a multi-tab result, which takes its
            // display text from that column instead.
            bool multipage = row.Table.Columns.Contains("CatalogType1");
            string text = (multipage ? row["CatalogType1"] : row["CatalogType"]).ToString();
            string path = row["CatalogName"].ToString();
            // Rows whose catalog name is Stage get no node.
            bool isStage = path == "Stage";
            if (isStage)
            {
                return null;
            }
            // The path is resolved through the static Instance, not through this object.
            string dir = Instance.PrjNameDirectory;
            string path2 = row["CatalogName"].ToString().TrimEnd('\\');
            string path3 = dir == null ? null : Path.Combine(dir, path2);
            // Directory.Exists returns false for a null path, so in shared-disk mode a missing
            // project directory also skips the node.
            if ((BIMHelper.IsShareDiskMode2) && (!Directory.Exists(path3)))
            {   //拉取共享盘模式 加载的目录如果不存在本地则不创建目录
                return null;
            }
            TreeNode treeNode = new TreeNode();
            // The blank child shows the expand glyph and marks the node as not yet loaded;
            // WasBeenExpand and RemoveNullPlacingNode depend on it.
            treeNode.Nodes.Add("");
            treeNode.Text = text;
            treeNode.ImageKey = "subdir";
            treeNode.SelectedImageKey = treeNode.ImageKey;
            treeNode.ContextMenuStrip = CatalogNodeContextMenu;
            DesignNodeTag tag = new DesignNodeTag(treeNode);
            tag.CatalogDataRow = row;
            treeNode.Tag = tag;
            if (multipage)
            {   //多页签网格在节点文字后附加目录名
                // For example, CatalogType1 Design with CatalogName Arch\ displays as
                // Design[Arch].
                treeNode.Text = text + "[" + path2.TrimEnd('\\') + "]";
            }
            return treeNode;
        }

        internal void CreateChildCatalogTreeView(TreeNode node, EventArgs e, bool checkPermission, bool userReflash, bool searching)
        {
            // Defaults to expanding the node, with an unknown tree action.
            CreateChildCatalogTreeView(node, e, checkPermission, userReflash, searching, true, TreeViewAction.Unknown);
        }

        internal void CreateChildCatalogTreeView(TreeNode node, EventArgs e, bool checkPermission, bool userReflash, bool searching, bool expend)
        {
            CreateChildCatalogTreeView(node, e, checkPermission, userReflash, searching, expend, TreeViewAction.Unknown);
        }

        internal bool WasBeenExpand(TreeNode node)
        {
            if (node == null)
            {
                return false;
            }
            // True unless the only child is the untagged placeholder. For example, zero children
            // gives true and a single placeholder gives false.
            return node.Nodes.Count != 1 || (node.Nodes[0].Tag is DesignNodeTag);
        }
        #endregion
        #region 扩展方法
        internal static bool CheckIsMultiTabNode(TreeNode treenode)
        {
            bool result = false;

            TreeView tv = treenode.TreeView;
            Control multiPagePagerControl = null;
            Control ctrl = tv.Parent;
            // Walks up from the tree's parent to the nearest TabPage and stops at the first one
            // found.
            while (ctrl != null)
            {
                //是多页签网格的页签
                if (ctrl is TabPage)
                {
                    multiPagePagerControl = ctrl;
                    break;
                }
                else
                {
                    ctrl = ctrl.Parent;
                }
            }
            // The tab counts as multi-tab only when its Tag matches PrjMultiTabTag, compared
            // without regard to case.
            if (multiPagePagerControl != null && multiPagePagerControl.Tag != null
                && string.Equals(multiPagePagerControl.Tag.ToString(), BIMSettings.PrjMultiTabTag, System.StringComparison.OrdinalIgnoreCase))
            {
                result = true;
            }
            return result;
        }

        #endregion

        #endregion

            #region 树节点查找与快捷区
        /// <summary>
        /// 按名称（目录取标题）查找节点
        /// </summary>
        TreeNode GetTrueNodeByText(TreeNodeCollection nodes, string text)
        {
            // Searches one level only and returns the first node whose title or text matches,
            // ignoring case.
            foreach (TreeNode node in nodes)
            {
                DesignNodeTag tag = node.Tag as DesignNodeTag;
                string title = tag != null && tag.CatalogDataRow != null ? tag.Title : node.Text;
                if (string.Equals(title, text, StringComparison.OrdinalIgnoreCase) || string.Equals(node.Text, text, StringComparison.OrdinalIgnoreCase))
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// 父节点下名称为 text 的子节点
        /// </summary>
        TreeNode GetChildTreeNode(TreeNode parentNode, string text)
        {
            // A null parent searches the root nodes.
            return GetTrueNodeByText(parentNode == null ? CatalogTreeView.Nodes : parentNode.Nodes, text);
        }

        /// <summary>
        /// 文件是否在当前项目目录下
        /// </summary>
        public bool IsCurrProjectFile(string filePath)
        {
            string dir = PrjNameDirectory;
            if (string.IsNullOrEmpty(filePath) || string.IsNullOrEmpty(dir))
            {
                return false;
            }
            // The trailing separator keeps sibling folders out. For example, C:\P\Proj does not
            // match C:\P\Proj2\a.dwg, and the project folder itself gives false.
            return Path.GetFullPath(filePath).StartsWith(Path.GetFullPath(dir).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 共享盘模式下，节点对应的目录或文件在本地是否存在；不存在时按参数提示并移除节点
        /// </summary>
        bool ExistsShareDiskNode(TreeNode node, bool showMsg, bool autoRemove)
        {
            // Outside shared-disk mode every node counts as present, and so does any untagged
            // node.
            if (!BIMHelper.IsShareDiskMode2)
            {
                return true;
            }
            DesignNodeTag tag = node.Tag as DesignNodeTag;
            if (tag == null)
            {
                return true;
            }
            // A file row is checked with File.Exists and a catalog with Directory.Exists.
            string path = tag.FileDataRow != null ? GetFilePath(node) : GetDirectoryPath(node);
            bool exists = tag.FileDataRow != null ? File.Exists(path) : Directory.Exists(path);
            if (!exists)
            {
                if (showMsg)
                {
                    BIMHelper.ShowMessage("“" + path + "”在共享盘中已不存在。");
                }
                if (autoRemove)
                {
                    // Removing the node here means callers must not use it after a false result.
                    node.Remove();
                }
            }
            return exists;
        }

        /// <summary>
        /// 右键：按当前节点准备并显示节点菜单
        /// </summary>
        void ShowNodeContextMenu(TreeNode node)
        {
            // The menus are refreshed for the current selection before being shown at the cursor.
            RefreshCatalogViewMenu();
            PrepareDataNodeMenu();
            if (node.ContextMenuStrip != null)
            {
                node.ContextMenuStrip.Show(CatalogTreeView, CatalogTreeView.PointToClient(Cursor.Position));
            }
        }

        /// <summary>
        /// 图纸备份文件的扩展名
        /// </summary>
        public const string ExBackup = ".bak";

        /// <summary>
        /// 转换为T3后的保存路径
        /// </summary>
        public string SaveConvertT3Path { get; set; }

        #region 上传队列进度（面板底部）
        public Panel GetQueuePanel2()
        {
            // Returns the queue panel, the host of the upload-progress controls at the bottom of
            // the panel.
            return QueuePanel;
        }

        public LinkLabel GetQueueLabel2()
        {
            return linkLabel1;
        }

        public ProgressBar GetQueueProgress()
        {
            return progressBar1;
        }
        #endregion

        /// <summary>
        /// The Refresh item on the shortcut root's own context menu reloads that root's contents.
        /// </summary>
        private void OnReflashShortcut(object sender, EventArgs e)
        {
            ReflashShortcutNode();
        }
        #endregion
    }//class
}
