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
        private System.Windows.Forms.ImageList deb;
        private System.Windows.Forms.ImageList den;
        private System.Windows.Forms.ImageList dep;
        private System.Windows.Forms.ContextMenuStrip dea;
        private System.Windows.Forms.ContextMenuStrip dec;
        private System.Windows.Forms.ContextMenuStrip dek;
        private System.Windows.Forms.ContextMenuStrip dem;
        private System.Windows.Forms.ToolStripMenuItem dee;
        private System.Windows.Forms.ToolStripMenuItem def;
        private System.Windows.Forms.ToolStripMenuItem deg;
        private System.Windows.Forms.ToolStripMenuItem deh;
        private System.Windows.Forms.ToolStripMenuItem dei;
        private System.Windows.Forms.ToolStripMenuItem del;
        private System.Windows.Forms.ToolStripMenuItem dex;
        private System.Windows.Forms.ToolStripMenuItem det;
        private System.Windows.Forms.ToolStripMenuItem deq;
        private System.Windows.Forms.ToolStripMenuItem dew;
        private System.Windows.Forms.ToolStripMenuItem des;
        private System.Windows.Forms.ToolStripMenuItem dfc;
        private System.Windows.Forms.ToolStripMenuItem dfd;
        private System.Windows.Forms.ToolStripMenuItem dfe;
        private System.Windows.Forms.ToolStripSeparator der;
        private System.Windows.Forms.ToolStripSeparator dej;
        private System.Windows.Forms.ToolTip deo;
        private System.Windows.Forms.ToolTip deu;
        private System.Windows.Forms.ToolTip dfi;
        private System.Windows.Forms.Panel dfh;
        private System.Windows.Forms.LinkLabel dfa;
        /// <summary>
        /// 目录树是否已初始化
        /// </summary>
        private bool dcx;
        /// <summary>
        /// 隐藏时移出目录树的校审、出图、竣工和作业根节点
        /// </summary>
        private TreeNode dda, ddb, ddc, ddd;
        /// <summary>
        /// 目录右键菜单中“删除所有图纸”“保留所有最新图纸”项
        /// </summary>
        private ToolStripMenuItem ddg, ddh;
        /// <summary>
        /// 流程标题字段名（缓存）
        /// </summary>
        private static string ddr;
        /// <summary>
        /// 数据页窗口
        /// </summary>
        private BaseForm dds;
        /// <summary>
        /// 目录刷新类型（ownfile/othersfile）
        /// </summary>
        private string ddt;
        /// <summary>
        /// 触发点击事件的节点
        /// </summary>
        private TreeNode ddu;
        #endregion

        static BIMDesignPanel()
        {
            s_Instance = null;
            m_dtFiles_Lock = new object();
            m_dtNewFiles_lock = new object();
            ddr = null;
        }

        #region 菜单项（设计器部分中的处理程序）
        //上传队列进度：点击打开上传队列
        private void djt(object sender, EventArgs e)
        {
            FrmUploadQueue.ShowQueueForm();
        }

        private void djr(object sender, LinkLabelLinkClickedEventArgs e)
        {
            FrmUploadQueue.ShowQueueForm();
        }

        private void djv(object sender, EventArgs e)
        {
            dfi.SetToolTip(linkLabel3, linkLabel1.Text);
        }

        //“···”：显示区域菜单
        private void djm(object sender, LinkLabelLinkClickedEventArgs e)
        {
            contextMenuStrip2.Show(dfa, 0, dfa.Height);
        }

        private void djn(object sender, System.ComponentModel.CancelEventArgs e)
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
            dds.Dispose();
            // Cleared after disposal so the disposed object is not reached through this field
            // again.
            dds = null;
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
            this.deb = new System.Windows.Forms.ImageList(this.components);
            this.den = new System.Windows.Forms.ImageList(this.components);
            this.dea = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.FileContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.dec = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.dee = new System.Windows.Forms.ToolStripMenuItem();
            this.der = new System.Windows.Forms.ToolStripSeparator();
            this.def = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.deg = new System.Windows.Forms.ToolStripMenuItem();
            this.deh = new System.Windows.Forms.ToolStripMenuItem();
            this.dej = new System.Windows.Forms.ToolStripSeparator();
            this.dei = new System.Windows.Forms.ToolStripMenuItem();
            this.dek = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.del = new System.Windows.Forms.ToolStripMenuItem();
            this.dem = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.dex = new System.Windows.Forms.ToolStripMenuItem();
            this.det = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.deq = new System.Windows.Forms.ToolStripMenuItem();
            this.dew = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.des = new System.Windows.Forms.ToolStripMenuItem();
            this.deo = new System.Windows.Forms.ToolTip(this.components);
            this.dep = new System.Windows.Forms.ImageList(this.components);
            this.deu = new System.Windows.Forms.ToolTip(this.components);
            this.PrjName = new DevExpress.XtraEditors.ButtonEdit();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.dfh = new System.Windows.Forms.Panel();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.linkLabel3 = new System.Windows.Forms.LinkLabel();
            this.dfa = new System.Windows.Forms.LinkLabel();
            this.contextMenuStrip2 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.dfc = new System.Windows.Forms.ToolStripMenuItem();
            this.dfd = new System.Windows.Forms.ToolStripMenuItem();
            this.dfe = new System.Windows.Forms.ToolStripMenuItem();
            this.dfi = new System.Windows.Forms.ToolTip(this.components);
            this.dec.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.dek.SuspendLayout();
            this.dem.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PrjName.Properties)).BeginInit();
            this.panel1.SuspendLayout();
            this.panel3.SuspendLayout();
            this.dfh.SuspendLayout();
            this.contextMenuStrip2.SuspendLayout();
            this.SuspendLayout();
            // 
            // CatalogTreeView
            // 
            this.CatalogTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.CatalogTreeView.ImageKey = "Closed.ico";
            this.CatalogTreeView.ImageList = this.deb;
            this.CatalogTreeView.Location = new System.Drawing.Point(0, 31);
            this.CatalogTreeView.Margin = new System.Windows.Forms.Padding(4);
            this.CatalogTreeView.Name = "CatalogTreeView";
            this.CatalogTreeView.SelectedImageIndex = 0;
            this.CatalogTreeView.ShowNodeToolTips = true;
            this.CatalogTreeView.Size = new System.Drawing.Size(450, 448);
            this.CatalogTreeView.StateImageList = this.den;
            this.CatalogTreeView.TabIndex = 0;
            this.CatalogTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.CatalogTreeView_AfterSelect);
            this.CatalogTreeView.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.CatalogTreeView_NodeMouseClick);
            this.CatalogTreeView.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeView_NodeMouseClick);
            this.CatalogTreeView.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.CatalogTreeView_ItemDrag);
            this.CatalogTreeView.DragEnter += new System.Windows.Forms.DragEventHandler(this.CatalogTreeView_DragEnter);
            this.CatalogTreeView.DragDrop += new System.Windows.Forms.DragEventHandler(this.CatalogTreeView_QueryContinueDrag);
            // 
            // deb
            // 
            this.deb.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ImageList.ImageStream")));
            this.deb.TransparentColor = System.Drawing.Color.Empty;
            // 
            // den
            // 
            this.den.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("FileStateImageList.ImageStream")));
            this.den.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // dea
            // 
            this.dea.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.dea.Name = "CreateTreeContextMenu";
            this.dea.Size = new System.Drawing.Size(61, 4);
            this.dea.Opening += new System.ComponentModel.CancelEventHandler(this.WorkAreaContextMenu_Opening);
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
            // dec
            // 
            this.dec.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.dec.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.dee,
            this.der,
            this.def});
            this.dec.Name = "DirectoryContextMenuStrip";
            this.dec.ShowItemToolTips = false;
            this.dec.Size = new System.Drawing.Size(117, 70);
            // 
            // dee
            // 
            this.dee.Name = "RefreshDirectoryMenuItem";
            this.dee.Size = new System.Drawing.Size(116, 30);
            this.dee.Text = "新增";
            this.dee.Click += new System.EventHandler(this.AddDataMenuItem_Click);
            // 
            // der
            // 
            this.der.Name = "s1";
            this.der.Size = new System.Drawing.Size(113, 6);
            // 
            // def
            // 
            this.def.Name = "DeleteDirectoryMenuItem";
            this.def.Size = new System.Drawing.Size(116, 30);
            this.def.Text = "刷新";
            this.def.Click += new System.EventHandler(this.RefreshMenuItem_Click);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.deg,
            this.deh,
            this.dej,
            this.dei});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.ShowCheckMargin = true;
            this.contextMenuStrip1.ShowImageMargin = false;
            this.contextMenuStrip1.ShowItemToolTips = false;
            this.contextMenuStrip1.Size = new System.Drawing.Size(117, 100);
            // 
            // deg
            // 
            this.deg.Name = "NewDirectoryMenuItem";
            this.deg.Size = new System.Drawing.Size(116, 30);
            this.deg.Text = "修改";
            this.deg.Click += new System.EventHandler(this.ModifyDataMenuItem_Click);
            // 
            // deh
            // 
            this.deh.Name = "RenameDirectoryMenuItem";
            this.deh.Size = new System.Drawing.Size(116, 30);
            this.deh.Text = "删除";
            this.deh.Click += new System.EventHandler(this.DeleteDataMenuItem_Click);
            // 
            // dej
            // 
            this.dej.Name = "toolStripSeparator5";
            this.dej.Size = new System.Drawing.Size(113, 6);
            // 
            // dei
            // 
            this.dei.Name = "DirectoryPropertyMenuItem";
            this.dei.Size = new System.Drawing.Size(116, 30);
            this.dei.Text = "打开";
            this.dei.Click += new System.EventHandler(this.OpenDataMenuItem_Click);
            // 
            // dek
            // 
            this.dek.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.dek.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.del});
            this.dek.Name = "FileContextMenu";
            this.dek.ShowItemToolTips = false;
            this.dek.Size = new System.Drawing.Size(117, 34);
            // 
            // del
            // 
            this.del.Name = "DelteFileMenuItem";
            this.del.Size = new System.Drawing.Size(116, 30);
            this.del.Text = "查看";
            this.del.Click += new System.EventHandler(this.ViewPageMenuItem_Click);
            // 
            // dem
            // 
            this.dem.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.dem.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.dex,
            this.det,
            this.toolStripSeparator1,
            this.deq,
            this.dew,
            this.toolStripSeparator2,
            this.des});
            this.dem.Name = "contextMenuStrip1";
            this.dem.Size = new System.Drawing.Size(207, 166);
            this.dem.Opening += new System.ComponentModel.CancelEventHandler(this.WfFileMenu_Opening);
            // 
            // dex
            // 
            this.dex.Name = "ExportFileMenuItem";
            this.dex.Size = new System.Drawing.Size(206, 30);
            this.dex.Text = "导出所选";
            this.dex.Click += new System.EventHandler(this.ShowWorkflowFileMenuItem_Click);
            // 
            // det
            // 
            this.det.Name = "DeleteSelectionsMenuItem";
            this.det.Size = new System.Drawing.Size(206, 30);
            this.det.Text = "删除所选";
            this.det.Click += new System.EventHandler(this.WfFileNode_SetNode_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(203, 6);
            // 
            // deq
            // 
            this.deq.Name = "PasteDirectoryMenuItem";
            this.deq.Size = new System.Drawing.Size(206, 30);
            this.deq.Text = "粘贴";
            this.deq.Click += new System.EventHandler(this.WfFileNode_RevCheck_Click);
            // 
            // dew
            // 
            this.dew.Name = "MergeFileMenuItem";
            this.dew.Size = new System.Drawing.Size(206, 30);
            this.dew.Text = "合并文件";
            this.dew.Click += new System.EventHandler(this.SubmitCheckItemsMenuItem_Click);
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
            // dep
            // 
            this.dep.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("CheckBoxImageList.ImageStream")));
            this.dep.TransparentColor = System.Drawing.Color.Transparent;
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
            this.panel1.Controls.Add(this.dfa);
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
            this.panel3.Controls.Add(this.dfh);
            this.panel3.Controls.Add(this.linkLabel3);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel3.Location = new System.Drawing.Point(2, 2);
            this.panel3.Margin = new System.Windows.Forms.Padding(4);
            this.panel3.Name = "panel3";
            this.panel3.Padding = new System.Windows.Forms.Padding(2);
            this.panel3.Size = new System.Drawing.Size(195, 41);
            this.panel3.TabIndex = 4;
            // 
            // dfh
            // 
            this.dfh.Controls.Add(this.linkLabel1);
            this.dfh.Controls.Add(this.progressBar1);
            this.dfh.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dfh.Location = new System.Drawing.Point(86, 2);
            this.dfh.Margin = new System.Windows.Forms.Padding(4);
            this.dfh.Name = "panel4";
            this.dfh.Padding = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.dfh.Size = new System.Drawing.Size(107, 37);
            this.dfh.TabIndex = 3;
            this.dfh.Visible = false;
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
            this.progressBar1.Click += new System.EventHandler(this.djt);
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
            this.linkLabel3.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.djr);
            this.linkLabel3.MouseEnter += new System.EventHandler(this.djv);
            // 
            // dfa
            // 
            this.dfa.ContextMenuStrip = this.contextMenuStrip2;
            this.dfa.Dock = System.Windows.Forms.DockStyle.Right;
            this.dfa.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;
            this.dfa.LinkColor = System.Drawing.Color.Blue;
            this.dfa.Location = new System.Drawing.Point(404, 2);
            this.dfa.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.dfa.Name = "linkLabel4";
            this.dfa.Size = new System.Drawing.Size(44, 41);
            this.dfa.TabIndex = 3;
            this.dfa.TabStop = true;
            this.dfa.Text = "···";
            this.dfa.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.dfa.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.djm);
            // 
            // contextMenuStrip2
            // 
            this.contextMenuStrip2.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.contextMenuStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.dfc,
            this.dfd,
            this.dfe});
            this.contextMenuStrip2.Name = "contextMenuStrip2";
            this.contextMenuStrip2.ShowCheckMargin = true;
            this.contextMenuStrip2.ShowImageMargin = false;
            this.contextMenuStrip2.Size = new System.Drawing.Size(171, 94);
            this.contextMenuStrip2.Opening += new System.ComponentModel.CancelEventHandler(this.djn);
            // 
            // dfc
            // 
            this.dfc.Name = "RefreshCatalogMenuItem";
            this.dfc.Size = new System.Drawing.Size(170, 30);
            this.dfc.Text = "刷新";
            this.dfc.CheckOnClick = true;
            // 
            // dfd
            // 
            this.dfd.Name = "NewDirMenuItem";
            this.dfd.Size = new System.Drawing.Size(170, 30);
            this.dfd.Text = "新建文件夹";
            this.dfd.CheckOnClick = true;
            // 
            // dfe
            // 
            this.dfe.Name = "NewFileMenuItem";
            this.dfe.Size = new System.Drawing.Size(170, 30);
            this.dfe.Text = "新建图纸";
            this.dfe.CheckOnClick = true;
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
            this.dec.ResumeLayout(false);
            this.contextMenuStrip1.ResumeLayout(false);
            this.dek.ResumeLayout(false);
            this.dem.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.PrjName.Properties)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.dfh.ResumeLayout(false);
            this.contextMenuStrip2.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
