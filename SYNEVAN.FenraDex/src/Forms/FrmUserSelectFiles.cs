/*
 * Shows a tree of catalogs and files built from a starting node and lets the user check entries,
 * then returns them as tree nodes or file paths. Loading builds the tree through
 * BIMHelper.CreateBySelectedNode, which also fills the catalog and file node lists. It then
 * applies optional auto-checking, hides the checkboxes if asked, and raises AfterLoad. The OK
 * button first enforces NoCheckedMessage, then lets BeforeOK subscribers cancel, and only then
 * closes with DialogResult.OK; the checked state stays readable through GetCheckedFiles and
 * GetCheckedNodes. A separate button opens a catalog dialog whose OK result inserts a catalog
 * record and adds its node under the selected one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 用户选择文件共有或向单位拷贝文件窗口
    /// </summary>
    public partial class FrmUserSelectFiles : BaseForm
    {
        /// <summary>
        /// Starting node handed to BIMHelper.CreateBySelectedNode when the tree is built on load.
        /// </summary>
        private TreeNode _seletedNode;

        /// <summary>
        /// When non-empty, OK is refused with this message until at least one node is checked; null
        /// or empty turns the check off.
        /// </summary>
        internal string NoCheckedMessage;

        /// <summary>
        /// When true, loading ticks chkAll, whose CheckedChanged handler checks the first root
        /// node.
        /// </summary>
        private bool _defaultChecked;
        private string _strFileExts;
        private bool _bFileSingle;
        private string _prjNameDir;
        /// <summary>
        /// When true, loading sets the locked-files title and shows the button that creates a
        /// catalog.
        /// </summary>
        private bool _lockByCurrentUser;
        /// <summary>
        /// When false, loading hides chkAll and turns off the tree's checkboxes.
        /// </summary>
        private bool _showCheckBoxes;

        /// <summary>
        /// 更新的文件
        /// </summary>
        internal bool IsUpdateFiles { get; set; }

        /// <summary>
        /// 用户选择文件共有或向单位拷贝文件窗口
        /// </summary>
        public FrmUserSelectFiles(TreeNode selectedNode, bool lockByCurrentUser, string fileExts)
            : this(selectedNode, lockByCurrentUser, true, fileExts)
        {
            
        }

        /// <summary>
        /// 用户选择文件共有或向单位拷贝文件窗口
        /// </summary>
        public FrmUserSelectFiles(TreeNode selectedNode, bool lockByCurrentUser, bool defaultChecked, string fileExts)
            : this(selectedNode, lockByCurrentUser, defaultChecked, fileExts, false, true)
        {
            
        }

        /// <summary>
        /// 之后加载事件处理
        /// </summary>
        public event EventHandler AfterLoad;

        /// <summary>
        /// 确定按钮事件处理前
        /// </summary>
        public event CancelEventHandler BeforeOK;

        /// <summary>
        /// Filled by reference during InitData; null until the form has loaded.
        /// </summary>
        List<TreeNode> _catalogNodes;

        /// <summary>
        /// 专业属性节点
        /// </summary>
        public List<TreeNode> CatalogNodes
        {
            get { return _catalogNodes; }
        }

        List<TreeNode> _fileNodes;

        /// <summary>
        ///  专业属性文件节点
        /// </summary>
        public List<TreeNode> FileNodes
        {
            get { return _fileNodes; }
        }

        /// <summary>
        /// InitData runs before base.OnLoad, so the tree is built and AfterLoad has fired before
        /// any Load event subscribers run.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            InitData();
            base.OnLoad(e);
        }

        void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// 获取选择的文件集合
        /// </summary>
        /// <returns></returns>
        public List<string> GetCheckedFiles()
        {
            string checkpath = null;
            List<TreeNode> checkedNodes = null;
            // BIMHelper collects the checked nodes into checkedNodes; each is then turned into a
            // path by BIMDesignPanel, so the result holds one path per checked node in the same
            // order.
            BIMHelper.GetCheckedFiles(treeView, null, ref checkedNodes);
            List<string> checkedFiles = new List<string>();
            foreach (TreeNode tNode in checkedNodes)
            {
                checkpath = BIMDesignPanel.Instance.GetFilePath(tNode);
                checkedFiles.Add(checkpath);
            }
            return checkedFiles;
        }

        /// <summary>
        /// 获取选择的节点集合
        /// </summary>
        /// <returns></returns>
        public List<TreeNode> GetCheckedNodes()
        {
            List<TreeNode> nodes = null;
            BIMHelper.GetCheckedFiles(treeView, null, ref nodes);
            // Copies the nodes into a new list so the caller gets its own list object.
            List<TreeNode> checkedFiles = new List<TreeNode>();
            foreach (TreeNode tNode in nodes)
            {
                checkedFiles.Add(tNode);
            }
            return checkedFiles;
        }

        /// <summary>
        /// 获取选中的节点
        /// </summary>
        /// <returns></returns>
        public TreeNode GetSelectedNode()
        {
            return treeView.SelectedNode;
        }

        void btnOK_Click(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(NoCheckedMessage))//为空则不判断
            {
                var nodes = GetCheckedNodes();
                if (nodes.Count == 0)
                {
                    BIMHelper.ShowMessage(this, NoCheckedMessage);
                    return;
                }
            }
            if (BeforeOK != null)
            {
                // Starts uncancelled; any BeforeOK subscriber can set Cancel to keep the form
                // open.
                CancelEventArgs ce = new CancelEventArgs(false);
                BeforeOK(sender, ce);
                if (ce.Cancel) return;
            }
            // Setting DialogResult before Close lets a ShowDialog caller see OK.
            this.DialogResult = DialogResult.OK;
            Close();
        }

        void chkAll_CheckedChanged(object sender, EventArgs e)
        {
            if (treeView.Nodes != null && treeView.Nodes.Count > 0)
            {
                // Only the first root node is set; roots after it keep their checked state.
                treeView.Nodes[0].Checked = chkAll.Checked;
            }
        }

        /// <summary>
        /// 绑定基础数据
        /// </summary>
        void InitData()
        {
            TreeNode newSelectedNode;
            var dParas = new Dictionary<string, object>();
            // The update-files flag reaches the tree builder through the parameter dictionary
            // under TotalHelper.IsUpdateFilesKey.
            dParas[TotalHelper.IsUpdateFilesKey] = IsUpdateFiles;
            BIMHelper.CreateBySelectedNode(treeView, _seletedNode, _bFileSingle, false, true, _prjNameDir, _lockByCurrentUser, true, 
                null, null, dParas, out newSelectedNode, ref _catalogNodes, ref _fileNodes);
            // In update mode an empty tree means nothing to update: the message is shown and the
            // form closes without the remaining setup or AfterLoad.
            if (treeView.Nodes.Count==0&&IsUpdateFiles )
            {
                BIMHelper.ShowMessage(TotalHelper.NoUpdateFilesMessage);
                this.Close();
            }
            else
            {
                if (_defaultChecked)
                {
                    // Setting Checked raises chkAll_CheckedChanged when the value changes, which
                    // checks the first root node.
                    chkAll.Checked = true;
                }
                if (!_showCheckBoxes)
                {
                    chkAll.Hide();
                    treeView.CheckBoxes = false;
                }
                if (_lockByCurrentUser)
                {
                    this.Text = TotalHelper.LockedFilesTitle;
                    btnOpenCatalogFrm.Show();
                }
                if (treeView.Nodes.Count == 1)//如果只有一个根节点,默认展开根节点
                {
                    treeView.Nodes[0].Expand();
                }
                if (AfterLoad != null)
                {
                    AfterLoad(this, EventArgs.Empty);
                }
            }
        }

        void btnOpenCatalogFrm_Click(object sender, EventArgs e)
        {
            TreeNode tNode = GetSelectedNode();
            if (tNode == null)
            {
                BIMHelper.ShowMessage(TotalHelper.SelectNodeMessage);
                return;
            }
            // The catalog's folder is the project directory joined with the relative path stored
            // in the selected node's catalog row.
            string tbllBasePath = BIMDesignPanel.Instance.PrjNameDirectory;
            BIMDesignPanel.DesignNodeTag nodeTag = tNode.Tag as BIMDesignPanel.DesignNodeTag;
            string catalogPath = Path.Combine(tbllBasePath, nodeTag.CatalogDataRow[TotalHelper.CatalogPathColumn].ToString());
            FrmCatalog frm = new FrmCatalog();
            frm.Text =TotalHelper.NewCatalogTitle;
            // The new catalog is created when the non-modal FrmCatalog closes with OK; any other
            // result does nothing.
            frm.FormClosing += delegate(object ss, FormClosingEventArgs ee)
            {
                if (frm.DialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    string name = frm.txtName.Text.Trim();
                    string tmpPath = Path.Combine(catalogPath, name);
                    // A folder with the same name already on disk under the catalog path stops the
                    // insert; the message is shown and nothing is created.
                    if (Directory.Exists(tmpPath))
                    {
                        BIMHelper.ShowMessage(string.Format(TotalHelper.CatalogExistsFormat, name));
                        return;
                    }
                    int catalogId = -1;
                    string errMsg = null;
                    // The owner ID is read from txtOwner.Tag, not from its text.
                    string ownerID = frm.txtOwner.Tag.ToString();

                    string subject = nodeTag.CatalogDataRow[TotalHelper.SubjectColumn].ToString();

                    // The new record is placed under the selected node's catalog ID and stage ID.
                    int parentCatalogID = nodeTag.GetCatalogID();
                    int parentStageID = Convert.ToInt32(nodeTag.CatalogDataRow[TotalHelper.StageIdColumn]);

                    bool success = DataUtility.InsertCatalogData(
                        ownerID, 
                        subject, 
                        parentCatalogID, 
                        parentStageID, 
                        null, 
                        name, 
                        null, 
                        false, 
                        2, 
                        out catalogId, 
                        ref errMsg);
                    if (success)
                    {
                        //如果插入成功,则把节点对应的DataRow绑定到该树结点
                        DataSet ds = DataUtility.GetCatalogData(catalogId, ref errMsg);
                        // Each row returned for the new ID becomes a child of tNode; that child is
                        // selected and tNode is expanded so it is visible.
                        if (ds != null)
                        {
                            foreach (DataRow item in ds.Tables[0].Rows)
                            {
                                var node = BIMHelper.CreateCatalogTreeNode(tNode, item);
                                node.TreeView.SelectedNode = node;
                                tNode.Expand();
                            }
                        }
                    }
                    else
                    {
                        // The errMsg filled by the insert is appended to the failure message.
                        BIMHelper.ShowMessage(TotalHelper.CreateCatalogFailedMessage + errMsg);
                    }
                }
            };
            // Show returns at once, so this handler ends before the catalog is created.
            frm.Show();
        }

        /// <summary>
        /// 展开某个节点,主要供其他地方使用
        /// </summary>
        /// <param name="dwgFilePath"></param>
        public void ExpandSpecNode(string dwgFilePath)
        {
            // Root nodes themselves are not expanded; only their descendants are tested.
            foreach (TreeNode subNode in this.treeView.Nodes)//遍历根节点
            {
                RecurExpandNode(subNode, dwgFilePath);
            }
        }

        /// <summary>
        /// 递归找出要展开的节点
        /// </summary>
        /// <param name="baseNode"></param>
        /// <param name="dwgFilePath"></param>
        void RecurExpandNode(TreeNode baseNode, string dwgFilePath)
        {
            foreach (TreeNode node in baseNode.Nodes)
            {
                BIMDesignPanel.DesignNodeTag tag = node.Tag as BIMDesignPanel.DesignNodeTag;
                // Reaching a node of the stop type ends the scan of this whole level, so its later
                // siblings are not tested.
                if (tag.GetCatalogNodeType() == TotalHelper.StopRecursionNodeType)
                {
                    return;
                }
                string postFilter = BIMDesignPanel.Instance.GetDirectoryPath(node);
                // Case-insensitive prefix match: with dwgFilePath D:\Prj\A\x.dwg, a child whose
                // directory is d:\prj\a is expanded and searched further, while d:\prj\b is
                // skipped.
                if (dwgFilePath.ToLower().StartsWith(postFilter.ToLower()))
                {
                    node.Expand();
                    RecurExpandNode(node, dwgFilePath);
                }
            }
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Delegates with fileExts set to null.
        /// </summary>
        public FrmUserSelectFiles(TreeNode selectedNode, bool lockByCurrentUser, bool defaultChecked)
            : this(selectedNode, lockByCurrentUser, defaultChecked, null)
        {
        }

        /// <param name="catalogNodeOnly">只列出目录</param>
        /// <param name="showCheckBoxes">显示勾选框</param>
        public FrmUserSelectFiles(TreeNode selectedNode, bool lockByCurrentUser, bool defaultChecked, string fileExts, bool catalogNodeOnly, bool showCheckBoxes)
        {
            InitializeComponent();
            _seletedNode = selectedNode;
            _bFileSingle = lockByCurrentUser;
            _defaultChecked = defaultChecked;
            _strFileExts = fileExts;
            _prjNameDir = fileExts;
            _lockByCurrentUser = catalogNodeOnly;
            _showCheckBoxes = showCheckBoxes;
        }

        /// <summary>
        /// Docks panel1 at the bottom and fills the rest with treeView; panel1 is added after
        /// treeView so its bottom dock is laid out before Fill takes the remaining space. The
        /// visible texts, control names and icon key come from TotalHelper.
        /// </summary>
        void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmUserSelectFiles));
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnOpenCatalogFrm = new System.Windows.Forms.Button();
            this.chkAll = new System.Windows.Forms.CheckBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.treeView = new System.Windows.Forms.TreeView();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnOpenCatalogFrm);
            this.panel1.Controls.Add(this.chkAll);
            this.panel1.Controls.Add(this.btnCancel);
            this.panel1.Controls.Add(this.btnOK);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.ImeMode = System.Windows.Forms.ImeMode.On;
            this.panel1.Location = new System.Drawing.Point(4, 488);
            this.panel1.Margin = new System.Windows.Forms.Padding(4);
            this.panel1.Name = TotalHelper.SelectFilesPanelName;
            this.panel1.Size = new System.Drawing.Size(883, 70);
            this.panel1.TabIndex = 1;
            // 
            // btnOpenCatalogFrm
            // 
            this.btnOpenCatalogFrm.Location = new System.Drawing.Point(385, 12);
            this.btnOpenCatalogFrm.Margin = new System.Windows.Forms.Padding(4);
            this.btnOpenCatalogFrm.Name = TotalHelper.SelectFilesOpenCatalogButtonName;
            this.btnOpenCatalogFrm.Size = new System.Drawing.Size(112, 39);
            this.btnOpenCatalogFrm.TabIndex = 1;
            this.btnOpenCatalogFrm.Text = TotalHelper.SelectFilesOpenCatalogButtonText;
            this.btnOpenCatalogFrm.UseVisualStyleBackColor = true;
            this.btnOpenCatalogFrm.Click += new System.EventHandler(this.btnOpenCatalogFrm_Click);
            // 
            // chkAll
            // 
            this.chkAll.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.chkAll.AutoSize = true;
            this.chkAll.ImeMode = System.Windows.Forms.ImeMode.On;
            this.chkAll.Location = new System.Drawing.Point(14, 21);
            this.chkAll.Margin = new System.Windows.Forms.Padding(4);
            this.chkAll.Name = TotalHelper.SelectFilesCheckAllName;
            this.chkAll.Size = new System.Drawing.Size(70, 22);
            this.chkAll.TabIndex = 0;
            this.chkAll.Text = TotalHelper.SelectFilesCheckAllText;
            this.chkAll.UseVisualStyleBackColor = true;
            this.chkAll.CheckedChanged += new System.EventHandler(this.chkAll_CheckedChanged);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.btnCancel.ImeMode = System.Windows.Forms.ImeMode.On;
            this.btnCancel.Location = new System.Drawing.Point(713, 12);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(4);
            this.btnCancel.Name = TotalHelper.SelectFilesCancelButtonName;
            this.btnCancel.Size = new System.Drawing.Size(112, 39);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = TotalHelper.SelectFilesCancelButtonText;
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            this.btnOK.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.btnOK.ImeMode = System.Windows.Forms.ImeMode.On;
            this.btnOK.Location = new System.Drawing.Point(549, 12);
            this.btnOK.Margin = new System.Windows.Forms.Padding(4);
            this.btnOK.Name = TotalHelper.SelectFilesOKButtonName;
            this.btnOK.Size = new System.Drawing.Size(112, 39);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = TotalHelper.SelectFilesOKButtonText;
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // treeView
            // 
            this.treeView.CheckBoxes = true;
            this.treeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView.FullRowSelect = true;
            this.treeView.ImeMode = System.Windows.Forms.ImeMode.On;
            this.treeView.Location = new System.Drawing.Point(4, 0);
            this.treeView.Margin = new System.Windows.Forms.Padding(4);
            this.treeView.Name = TotalHelper.SelectFilesTreeViewName;
            this.treeView.Size = new System.Drawing.Size(883, 488);
            this.treeView.TabIndex = 2;
            this.treeView.Tag = TotalHelper.SelectFilesTreeViewTag;
            // 
            // FrmUserSelectFiles
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(891, 558);
            this.Controls.Add(this.treeView);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject(TotalHelper.SelectFilesIconResourceKey)));
            this.ImeMode = System.Windows.Forms.ImeMode.On;
            this.Margin = new System.Windows.Forms.Padding(6);
            this.MaximizeBox = false;
            this.Name = TotalHelper.SelectFilesFormName;
            this.Padding = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.Text = TotalHelper.SelectFilesFormText;
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button btnOpenCatalogFrm;
        private System.Windows.Forms.CheckBox chkAll;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.TreeView treeView;
    }
}
