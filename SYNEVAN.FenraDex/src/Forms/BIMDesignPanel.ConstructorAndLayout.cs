using System;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.AutoCAD.Interop.Common;

using AutocadSystem = Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Runtime;
using AcadApplication = Autodesk.AutoCAD.ApplicationServices.Application;
using System.IO;
using System.ComponentModel;
using System.Runtime.Remoting;
using System.Web.UI;

using ErrorStatus = Autodesk.AutoCAD.Runtime.ErrorStatus;
using DevExpress.XtraEditors;
using System.Drawing.Drawing2D;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Forms
{
    public partial class BIMDesignPanel : System.Windows.Forms.UserControl
    {
        #region 控件与字段（设计器部分使用的名称）
        private System.Windows.Forms.ImageList TreeImageList;
        private System.Windows.Forms.ImageList FileStateImageList;
        private System.Windows.Forms.ImageList CheckBoxImageList;
        private System.Windows.Forms.ContextMenuStrip CatalogNodeContextMenu;
        private System.Windows.Forms.ContextMenuStrip ArchiveEntityContextMenu;
        private System.Windows.Forms.ContextMenuStrip EntityContextMenu;
        private System.Windows.Forms.ContextMenuStrip WfFileContextMenu;
        private System.Windows.Forms.ToolStripMenuItem AddDataMenuItem;
        private System.Windows.Forms.ToolStripMenuItem RefreshMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ModifyDataMenuItem;
        private System.Windows.Forms.ToolStripMenuItem DeleteDataMenuItem;
        private System.Windows.Forms.ToolStripMenuItem OpenDataMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ViewPageMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ShowWorkflowFileMenuItem;
        private System.Windows.Forms.ToolStripMenuItem DesignLockMenuItem;
        private System.Windows.Forms.ToolStripMenuItem RevCheckMenuItem;
        private System.Windows.Forms.ToolStripMenuItem SubmitCheckItemsMenuItem;
        private System.Windows.Forms.ToolStripMenuItem des;
        private System.Windows.Forms.ToolStripMenuItem CollabOnlyMenuItem;
        private System.Windows.Forms.ToolStripMenuItem HideXrefRootMenuItem;
        private System.Windows.Forms.ToolStripMenuItem HideCheckRootsMenuItem;
        private System.Windows.Forms.ToolStripSeparator der;
        private System.Windows.Forms.ToolStripSeparator dej;
        private System.Windows.Forms.ToolTip deo;
        private System.Windows.Forms.ToolTip PrjNameToolTip;
        private System.Windows.Forms.ToolTip QueueToolTip;
        private System.Windows.Forms.Panel QueuePanel;
        private System.Windows.Forms.LinkLabel MoreLink;
        /// <summary>
        /// 目录树是否已初始化
        /// </summary>
        private bool dcx;
        /// <summary>
        /// 隐藏时移出目录树的校审、出图、竣工和作业根节点
        /// </summary>
        private TreeNode m_HiddenCheckRoot, m_HiddenPlotRoot, m_HiddenBuiltRoot, m_HiddenXrefRoot;
        /// <summary>
        /// 目录右键菜单中“删除所有图纸”“保留所有最新图纸”项
        /// </summary>
        private ToolStripMenuItem mmiDeleteAll, mmiKeepLatest;
        /// <summary>
        /// 流程标题字段名（缓存）
        /// </summary>
        private static string s_WfTaskNodeField;
        /// <summary>
        /// 数据页窗口
        /// </summary>
        private BaseForm m_PageForm;
        /// <summary>
        /// 目录刷新类型（ownfile/othersfile）
        /// </summary>
        private string m_ReflashType;
        /// <summary>
        /// 触发点击事件的节点
        /// </summary>
        private TreeNode m_CommandClickTreeNode;
        #endregion

        static BIMDesignPanel()
        {
            s_Instance = null;
            m_dtFiles_Lock = new object();
            m_dtNewFiles_lock = new object();
            s_WfTaskNodeField = null;
        }

        #region 菜单项（设计器部分中的处理程序）
        //上传队列进度：点击打开上传队列
        private void QueueProgress_Click(object sender, EventArgs e)
        {
            FrmUploadQueue.ShowQueueForm();
        }

        private void QueueLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            FrmUploadQueue.ShowQueueForm();
        }

        private void QueueLink_MouseEnter(object sender, EventArgs e)
        {
            QueueToolTip.SetToolTip(linkLabel3, linkLabel1.Text);
        }

        //“···”：显示区域菜单
        private void MoreLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            contextMenuStrip2.Show(MoreLink, 0, MoreLink.Height);
        }

        private void FilterMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            CheckPrjMenuPermision();
        }
        #endregion

        private void OnRefreshRequested(object sender, EventArgs e)
        {
            UpdateRootNode(sender, e);
        }
        private void _vbForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            m_PageForm.Dispose();
            // Cleared after disposal so the disposed object is not reached through this field
            // again.
            m_PageForm = null;
        }
#if false // built once, in BIMDesignPanel.cs
        /// <summary>
        /// Child nodes are built only when a node is about to expand, so large catalogues need not
        /// be loaded up front. Exceptions are logged rather than rethrown, so a failing load leaves
        /// the node as it was instead of raising an error out of the tree's event.
        /// </summary>
        private void CatalogTreeView_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            try
            {
                CreateChildCatalogTreeView(e.Node, e, false, false, false, true, e.Action);
            }
            catch (System.Exception ex)
            {
                Log.Write(ex);
            }
        }
#endif
        public BIMDesignPanel()
        {
            m_dtFiles = new System.Collections.Generic.Dictionary<string, string>();
            m_dtProcessFields = new System.Collections.Generic.Dictionary<string, System.Data.DataRow>();
            m_dtFilesPermission = new System.Collections.Generic.Dictionary<string, System.Data.DataRow>();
            m_dtFilesAll = new System.Collections.Generic.Dictionary<string, System.Data.DataSet>();
            m_dtTreeNodes = new System.Collections.Generic.Dictionary<string, TreeNode>();
            m_NodeCanOpenDict = new System.Collections.Generic.Dictionary<string, bool>();
            m_dtNewFiles = new System.Collections.Generic.Dictionary<string, DateTime>();
            InitializeComponent();
            s_Instance = this;
            SYNEVAN.FenraDex.Commands.ProjectSelect.AfterSeletedProject += OnRefreshRequested;
            ReflashTreeNodeImageKey();
        }

        #region 自动生成代码
        /// <summary>
        /// Image keys and indexes set here are referenced by tree nodes, so reordering them changes
        /// node icons.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BIMDesignPanel));
            this.CatalogTreeView = new System.Windows.Forms.TreeView();
            this.TreeImageList = new System.Windows.Forms.ImageList(this.components);
            this.FileStateImageList = new System.Windows.Forms.ImageList(this.components);
            this.CatalogNodeContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.FileContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.ArchiveEntityContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.AddDataMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.der = new System.Windows.Forms.ToolStripSeparator();
            this.RefreshMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.ModifyDataMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.DeleteDataMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dej = new System.Windows.Forms.ToolStripSeparator();
            this.OpenDataMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.EntityContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.ViewPageMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.WfFileContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.ShowWorkflowFileMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.DesignLockMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.RevCheckMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.SubmitCheckItemsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.des = new System.Windows.Forms.ToolStripMenuItem();
            this.deo = new System.Windows.Forms.ToolTip(this.components);
            this.CheckBoxImageList = new System.Windows.Forms.ImageList(this.components);
            this.PrjNameToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.PrjName = new DevExpress.XtraEditors.ButtonEdit();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.QueuePanel = new System.Windows.Forms.Panel();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.linkLabel3 = new System.Windows.Forms.LinkLabel();
            this.MoreLink = new System.Windows.Forms.LinkLabel();
            this.contextMenuStrip2 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.CollabOnlyMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.HideXrefRootMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.HideCheckRootsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.QueueToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.ArchiveEntityContextMenu.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.EntityContextMenu.SuspendLayout();
            this.WfFileContextMenu.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PrjName.Properties)).BeginInit();
            this.panel1.SuspendLayout();
            this.panel3.SuspendLayout();
            this.QueuePanel.SuspendLayout();
            this.contextMenuStrip2.SuspendLayout();
            this.SuspendLayout();
            // 
            // CatalogTreeView
            // 
            this.CatalogTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.CatalogTreeView.ImageKey = "Closed.ico";
            this.CatalogTreeView.ImageList = this.TreeImageList;
            this.CatalogTreeView.Location = new System.Drawing.Point(0, 31);
            this.CatalogTreeView.Margin = new System.Windows.Forms.Padding(4);
            this.CatalogTreeView.Name = "CatalogTreeView";
            this.CatalogTreeView.SelectedImageIndex = 0;
            this.CatalogTreeView.ShowNodeToolTips = true;
            this.CatalogTreeView.Size = new System.Drawing.Size(450, 448);
            this.CatalogTreeView.StateImageList = this.FileStateImageList;
            this.CatalogTreeView.TabIndex = 0;
            this.CatalogTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.CatalogTreeView_AfterSelect);
            this.CatalogTreeView.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.CatalogTreeView_NodeMouseClick);
            this.CatalogTreeView.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeView_NodeMouseClick);
            this.CatalogTreeView.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.CatalogTreeView_ItemDrag);
            this.CatalogTreeView.DragEnter += new System.Windows.Forms.DragEventHandler(this.CatalogTreeView_DragEnter);
            this.CatalogTreeView.DragDrop += new System.Windows.Forms.DragEventHandler(this.CatalogTreeView_QueryContinueDrag);
            // 
            // TreeImageList
            // 
            this.TreeImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ImageList.ImageStream")));
            this.TreeImageList.TransparentColor = System.Drawing.Color.Empty;
            // 
            // FileStateImageList
            // 
            this.FileStateImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("FileStateImageList.ImageStream")));
            this.FileStateImageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // CatalogNodeContextMenu
            // 
            this.CatalogNodeContextMenu.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.CatalogNodeContextMenu.Name = "CreateTreeContextMenu";
            this.CatalogNodeContextMenu.Size = new System.Drawing.Size(61, 4);
            this.CatalogNodeContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.WorkAreaContextMenu_Opening);
            // 
            // FileContextMenu
            // 
            this.FileContextMenu.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.FileContextMenu.Name = "FileContextMenu";
            this.FileContextMenu.ShowCheckMargin = true;
            this.FileContextMenu.ShowImageMargin = false;
            this.FileContextMenu.ShowItemToolTips = false;
            this.FileContextMenu.Size = new System.Drawing.Size(61, 4);
            this.FileContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.TreeViewMenu_Opening);
            // 
            // ArchiveEntityContextMenu
            // 
            this.ArchiveEntityContextMenu.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.ArchiveEntityContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.AddDataMenuItem,
            this.der,
            this.RefreshMenuItem});
            this.ArchiveEntityContextMenu.Name = "DirectoryContextMenuStrip";
            this.ArchiveEntityContextMenu.ShowItemToolTips = false;
            this.ArchiveEntityContextMenu.Size = new System.Drawing.Size(117, 70);
            // 
            // AddDataMenuItem
            // 
            this.AddDataMenuItem.Name = "RefreshDirectoryMenuItem";
            this.AddDataMenuItem.Size = new System.Drawing.Size(116, 30);
            this.AddDataMenuItem.Text = "新增";
            this.AddDataMenuItem.Click += new System.EventHandler(this.AddDataMenuItem_Click);
            // 
            // der
            // 
            this.der.Name = "s1";
            this.der.Size = new System.Drawing.Size(113, 6);
            // 
            // RefreshMenuItem
            // 
            this.RefreshMenuItem.Name = "DeleteDirectoryMenuItem";
            this.RefreshMenuItem.Size = new System.Drawing.Size(116, 30);
            this.RefreshMenuItem.Text = "刷新";
            this.RefreshMenuItem.Click += new System.EventHandler(this.RefreshMenuItem_Click);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ModifyDataMenuItem,
            this.DeleteDataMenuItem,
            this.dej,
            this.OpenDataMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.ShowCheckMargin = true;
            this.contextMenuStrip1.ShowImageMargin = false;
            this.contextMenuStrip1.ShowItemToolTips = false;
            this.contextMenuStrip1.Size = new System.Drawing.Size(117, 100);
            // 
            // ModifyDataMenuItem
            // 
            this.ModifyDataMenuItem.Name = "NewDirectoryMenuItem";
            this.ModifyDataMenuItem.Size = new System.Drawing.Size(116, 30);
            this.ModifyDataMenuItem.Text = "修改";
            this.ModifyDataMenuItem.Click += new System.EventHandler(this.ModifyDataMenuItem_Click);
            // 
            // DeleteDataMenuItem
            // 
            this.DeleteDataMenuItem.Name = "RenameDirectoryMenuItem";
            this.DeleteDataMenuItem.Size = new System.Drawing.Size(116, 30);
            this.DeleteDataMenuItem.Text = "删除";
            this.DeleteDataMenuItem.Click += new System.EventHandler(this.DeleteDataMenuItem_Click);
            // 
            // dej
            // 
            this.dej.Name = "toolStripSeparator5";
            this.dej.Size = new System.Drawing.Size(113, 6);
            // 
            // OpenDataMenuItem
            // 
            this.OpenDataMenuItem.Name = "DirectoryPropertyMenuItem";
            this.OpenDataMenuItem.Size = new System.Drawing.Size(116, 30);
            this.OpenDataMenuItem.Text = "打开";
            this.OpenDataMenuItem.Click += new System.EventHandler(this.OpenDataMenuItem_Click);
            // 
            // EntityContextMenu
            // 
            this.EntityContextMenu.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.EntityContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ViewPageMenuItem});
            this.EntityContextMenu.Name = "FileContextMenu";
            this.EntityContextMenu.ShowItemToolTips = false;
            this.EntityContextMenu.Size = new System.Drawing.Size(117, 34);
            // 
            // ViewPageMenuItem
            // 
            this.ViewPageMenuItem.Name = "DelteFileMenuItem";
            this.ViewPageMenuItem.Size = new System.Drawing.Size(116, 30);
            this.ViewPageMenuItem.Text = "查看";
            this.ViewPageMenuItem.Click += new System.EventHandler(this.ViewPageMenuItem_Click);
            // 
            // WfFileContextMenu
            // 
            this.WfFileContextMenu.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.WfFileContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ShowWorkflowFileMenuItem,
            this.DesignLockMenuItem,
            this.toolStripSeparator1,
            this.RevCheckMenuItem,
            this.SubmitCheckItemsMenuItem,
            this.toolStripSeparator2,
            this.des});
            this.WfFileContextMenu.Name = "contextMenuStrip1";
            this.WfFileContextMenu.Size = new System.Drawing.Size(207, 166);
            this.WfFileContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.WfFileMenu_Opening);
            // 
            // ShowWorkflowFileMenuItem
            // 
            this.ShowWorkflowFileMenuItem.Name = "ExportFileMenuItem";
            this.ShowWorkflowFileMenuItem.Size = new System.Drawing.Size(206, 30);
            this.ShowWorkflowFileMenuItem.Text = "导出所选";
            this.ShowWorkflowFileMenuItem.Click += new System.EventHandler(this.ShowWorkflowFileMenuItem_Click);
            // 
            // DesignLockMenuItem
            // 
            this.DesignLockMenuItem.Name = "DeleteSelectionsMenuItem";
            this.DesignLockMenuItem.Size = new System.Drawing.Size(206, 30);
            this.DesignLockMenuItem.Text = "删除所选";
            this.DesignLockMenuItem.Click += new System.EventHandler(this.WfFileNode_SetNode_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(203, 6);
            // 
            // RevCheckMenuItem
            // 
            this.RevCheckMenuItem.Name = "PasteDirectoryMenuItem";
            this.RevCheckMenuItem.Size = new System.Drawing.Size(206, 30);
            this.RevCheckMenuItem.Text = "粘贴";
            this.RevCheckMenuItem.Click += new System.EventHandler(this.WfFileNode_RevCheck_Click);
            // 
            // SubmitCheckItemsMenuItem
            // 
            this.SubmitCheckItemsMenuItem.Name = "MergeFileMenuItem";
            this.SubmitCheckItemsMenuItem.Size = new System.Drawing.Size(206, 30);
            this.SubmitCheckItemsMenuItem.Text = "合并文件";
            this.SubmitCheckItemsMenuItem.Click += new System.EventHandler(this.SubmitCheckItemsMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(203, 6);
            // 
            // des
            // 
            this.des.Name = "CopyDirectoryMenuItem";
            this.des.Size = new System.Drawing.Size(206, 30);
            this.des.Text = "复制";
            this.des.Click += new System.EventHandler(this.withScheduledFlowToolStripMenuItem_Click);
            // 
            // deo
            // 
            this.deo.UseAnimation = false;
            this.deo.UseFading = false;
            // 
            // CheckBoxImageList
            // 
            this.CheckBoxImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("CheckBoxImageList.ImageStream")));
            this.CheckBoxImageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // PrjName
            // 
            this.PrjName.Dock = System.Windows.Forms.DockStyle.Top;
            this.PrjName.Label = "";
            this.PrjName.LabelControl.Location = new System.Drawing.Point(-2, 2);
            this.PrjName.LabelControl.Margin = new System.Windows.Forms.Padding(4);
            this.PrjName.LabelControl.Name = "";
            this.PrjName.LabelControl.Size = new System.Drawing.Size(0, 22);
            this.PrjName.LabelControl.TabIndex = 3;
            this.PrjName.Location = new System.Drawing.Point(0, 0);
            this.PrjName.Margin = new System.Windows.Forms.Padding(4);
            this.PrjName.Name = "txtItemName";
            this.PrjName.Properties.Appearance.BackColor = System.Drawing.Color.White;
            this.PrjName.Properties.Appearance.Options.UseBackColor = true;
            this.PrjName.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "", -1, true, true, false, DevExpress.Utils.HorzAlignment.Center, null)});
            this.PrjName.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
            this.PrjName.Properties.LookAndFeel.UseWindowsXPTheme = true;
            this.PrjName.Properties.NullText = "项目";
            this.PrjName.Properties.ReadOnly = true;
            this.PrjName.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            this.PrjName.Size = new System.Drawing.Size(450, 31);
            this.PrjName.TabIndex = 7;
            this.PrjName.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.PrjName_ButtonPressed);
            this.PrjName.TextChanged += new System.EventHandler(this.UpdateRootNode);
            this.PrjName.MouseEnter += new System.EventHandler(this.PrjName_MouseEnter);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.panel3);
            this.panel1.Controls.Add(this.MoreLink);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 479);
            this.panel1.Margin = new System.Windows.Forms.Padding(4);
            this.panel1.Name = "panel1";
            this.panel1.Padding = new System.Windows.Forms.Padding(2);
            this.panel1.Size = new System.Drawing.Size(450, 45);
            this.panel1.TabIndex = 8;
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.QueuePanel);
            this.panel3.Controls.Add(this.linkLabel3);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel3.Location = new System.Drawing.Point(2, 2);
            this.panel3.Margin = new System.Windows.Forms.Padding(4);
            this.panel3.Name = "panel3";
            this.panel3.Padding = new System.Windows.Forms.Padding(2);
            this.panel3.Size = new System.Drawing.Size(195, 41);
            this.panel3.TabIndex = 4;
            // 
            // QueuePanel
            // 
            this.QueuePanel.Controls.Add(this.linkLabel1);
            this.QueuePanel.Controls.Add(this.progressBar1);
            this.QueuePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.QueuePanel.Location = new System.Drawing.Point(86, 2);
            this.QueuePanel.Margin = new System.Windows.Forms.Padding(4);
            this.QueuePanel.Name = "panel4";
            this.QueuePanel.Padding = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.QueuePanel.Size = new System.Drawing.Size(107, 37);
            this.QueuePanel.TabIndex = 3;
            this.QueuePanel.Visible = false;
            // 
            // linkLabel1
            // 
            this.linkLabel1.Cursor = System.Windows.Forms.Cursors.Hand;
            this.linkLabel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.linkLabel1.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.linkLabel1.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;
            this.linkLabel1.LinkColor = System.Drawing.SystemColors.WindowText;
            this.linkLabel1.Location = new System.Drawing.Point(0, 12);
            this.linkLabel1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Size = new System.Drawing.Size(107, 25);
            this.linkLabel1.TabIndex = 3;
            this.linkLabel1.TabStop = true;
            this.linkLabel1.Tag = "";
            this.linkLabel1.Text = "正在计算...";
            this.linkLabel1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // progressBar1
            // 
            this.progressBar1.Cursor = System.Windows.Forms.Cursors.Hand;
            this.progressBar1.Dock = System.Windows.Forms.DockStyle.Top;
            this.progressBar1.Location = new System.Drawing.Point(0, 3);
            this.progressBar1.Margin = new System.Windows.Forms.Padding(0);
            this.progressBar1.MarqueeAnimationSpeed = 20;
            this.progressBar1.MaximumSize = new System.Drawing.Size(150, 15);
            this.progressBar1.Name = "progressBar";
            this.progressBar1.Size = new System.Drawing.Size(107, 9);
            this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBar1.TabIndex = 0;
            this.progressBar1.Click += new System.EventHandler(this.QueueProgress_Click);
            // 
            // linkLabel3
            // 
            this.linkLabel3.Cursor = System.Windows.Forms.Cursors.Hand;
            this.linkLabel3.Dock = System.Windows.Forms.DockStyle.Left;
            this.linkLabel3.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;
            this.linkLabel3.Location = new System.Drawing.Point(2, 2);
            this.linkLabel3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.linkLabel3.Name = "linkLabel3";
            this.linkLabel3.Size = new System.Drawing.Size(84, 37);
            this.linkLabel3.TabIndex = 2;
            this.linkLabel3.TabStop = true;
            this.linkLabel3.Text = "进度条";
            this.linkLabel3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.linkLabel3.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.QueueLink_LinkClicked);
            this.linkLabel3.MouseEnter += new System.EventHandler(this.QueueLink_MouseEnter);
            // 
            // MoreLink
            // 
            this.MoreLink.ContextMenuStrip = this.contextMenuStrip2;
            this.MoreLink.Dock = System.Windows.Forms.DockStyle.Right;
            this.MoreLink.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;
            this.MoreLink.LinkColor = System.Drawing.Color.Blue;
            this.MoreLink.Location = new System.Drawing.Point(404, 2);
            this.MoreLink.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.MoreLink.Name = "linkLabel4";
            this.MoreLink.Size = new System.Drawing.Size(44, 41);
            this.MoreLink.TabIndex = 3;
            this.MoreLink.TabStop = true;
            this.MoreLink.Text = "···";
            this.MoreLink.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.MoreLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.MoreLink_LinkClicked);
            // 
            // contextMenuStrip2
            // 
            this.contextMenuStrip2.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.contextMenuStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.CollabOnlyMenuItem,
            this.HideXrefRootMenuItem,
            this.HideCheckRootsMenuItem});
            this.contextMenuStrip2.Name = "contextMenuStrip2";
            this.contextMenuStrip2.ShowCheckMargin = true;
            this.contextMenuStrip2.ShowImageMargin = false;
            this.contextMenuStrip2.Size = new System.Drawing.Size(171, 94);
            this.contextMenuStrip2.Opening += new System.ComponentModel.CancelEventHandler(this.FilterMenu_Opening);
            // 
            // CollabOnlyMenuItem
            // 
            this.CollabOnlyMenuItem.Name = "RefreshCatalogMenuItem";
            this.CollabOnlyMenuItem.Size = new System.Drawing.Size(170, 30);
            this.CollabOnlyMenuItem.Text = "刷新";
            this.CollabOnlyMenuItem.CheckOnClick = true;
            // 
            // HideXrefRootMenuItem
            // 
            this.HideXrefRootMenuItem.Name = "NewDirMenuItem";
            this.HideXrefRootMenuItem.Size = new System.Drawing.Size(170, 30);
            this.HideXrefRootMenuItem.Text = "新建文件夹";
            this.HideXrefRootMenuItem.CheckOnClick = true;
            // 
            // HideCheckRootsMenuItem
            // 
            this.HideCheckRootsMenuItem.Name = "NewFileMenuItem";
            this.HideCheckRootsMenuItem.Size = new System.Drawing.Size(170, 30);
            this.HideCheckRootsMenuItem.Text = "新建图纸";
            this.HideCheckRootsMenuItem.CheckOnClick = true;
            // 
            // BIMDesignPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.CatalogTreeView);
            this.Controls.Add(this.PrjName);
            this.Controls.Add(this.panel1);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "BIMDesignPanel";
            this.Size = new System.Drawing.Size(450, 524);
            this.ParentChanged += new System.EventHandler(this.BIMDesignPanel_ParentChanged);
            this.ArchiveEntityContextMenu.ResumeLayout(false);
            this.contextMenuStrip1.ResumeLayout(false);
            this.EntityContextMenu.ResumeLayout(false);
            this.WfFileContextMenu.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.PrjName.Properties)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.QueuePanel.ResumeLayout(false);
            this.contextMenuStrip2.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
