/*
 * Lets the user pick one or more folders from a drive tree and collect them in a list, which the
 * caller reads through GetSelectedPaths once the dialog closes with OK. The tree is loaded lazily:
 * OnLoad adds the drive roots, and each expand reloads a node's children from disk through
 * BeforeExpand and _AddSubDir. Every tree node and list item carries its full path in Name, and
 * all lookups go through it. A left click on a node adds its folder to the list unless it is under
 * the project path or already listed, and any listed ancestors or descendants are dropped. The
 * search box and the initial path both go through _FindDir, which expands nodes segment by segment
 * so that BeforeExpand fills each level before the next one is searched.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using SYNEVAN.ColleagueUI.GeneratePlanFrame;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 选择文件夹页面
    /// </summary>
    public partial class FrmSelectFolders : BaseForm
    {
        /// <summary>
        /// Prefix that blocks folders in NodeMouseClick. When it is null or empty, as the
        /// one-argument constructor leaves it, any folder can be added.
        /// </summary>
        private string _PROJECTPATH;
        /// <summary>
        /// Folder that OnLoad opens to. A null, empty or missing path leaves the tree with nothing
        /// selected.
        /// </summary>
        private string _CURRENTPATH;
        /// <summary>
        /// Message shown when a folder under _PROJECTPATH is clicked.
        /// </summary>
        private string _SELECTSUBFOLDERERRMSG;
        private IContainer components;
        private Panel pnl_foot;
        private Button btn_cancel;
        private Button btn_ok;
        private GroupBox gb_left;
        private GroupBox gb_right;
        private Splitter spt_split;
        private TreeView tv_pathtree;
        /// <summary>
        /// Holds the dialog's result. Each item's Name is a full folder path.
        /// </summary>
        private ListView lv_paths;
        private ColumnHeader ch_name;
        private ColumnHeader ch_path;
        internal ButtonEdit txtSearch;
        private ImageList iml_pic;
        /// <summary>
        /// Column with an empty header that shows the orange marker in subitem 2.
        /// </summary>
        private ColumnHeader ch_mainDir;

        /// <summary>
        /// 附件布置图文件选择对话框
        /// </summary>
        /// <param name="latest_addextfile_path">上一次使用的“增加附件布置图”文件路径</param>
        public FrmSelectFolders(string latest_addextfile_path)
            : this(null, null, latest_addextfile_path)
        {
        }

        /// <summary>
        /// Returns true when the node's exact path (case-insensitive) is already listed, so the
        /// caller adds nothing. Otherwise it removes every listed entry that is an ancestor or
        /// descendant of the node, so the list never holds nested folders.
        /// </summary>
        private bool CheckNeedAddPath(TreeNode eNode)
        {
            var eWillRemoveItems = new List<ListViewItem>();
            foreach (ListViewItem eItem in this.lv_paths.Items)
            {
                // An exact match returns before the removal loop runs. Any nested entries
                // collected earlier in this loop are then left in place.
                if (eItem.Name.Equals(eNode.Name, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
                else if (_IsUnderPath(eNode.Name, eItem.Name) || _IsUnderPath(eItem.Name, eNode.Name))
                {
                    // For example, clicking "C:\Data" while "C:\Data\X" is listed drops
                    // "C:\Data\X". Clicking "C:\Data\X" while "C:\Data" is listed drops "C:\Data".
                    // The caller then adds the clicked folder.
                    eWillRemoveItems.Add(eItem);
                }
            }
            // Removal happens after the loop, because removing items from lv_paths while
            // enumerating it would invalidate the enumeration.
            foreach (var eItem in eWillRemoveItems)
            {
                this.lv_paths.Items.Remove(eItem);
            }
            return false;
        }

        /// <summary>
        /// A shared prefix is not enough to count as nested. "C:\Data2" starts with "C:\Data", but
        /// the character after the prefix is '2', so it returns false, while "C:\Data\X" returns
        /// true. Equal paths return false unless the parent ends in a separator.
        /// </summary>
        private static bool _IsUnderPath(string child, string parent)
        {
            if (!child.StartsWith(parent, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            // A parent that ends in a separator, such as the drive root "C:\", matches every path
            // starting with it. Otherwise the child must be longer and continue with '\' or '/'.
            return parent.EndsWith(@"\") || parent.EndsWith("/") || (child.Length > parent.Length && (child[parent.Length] == '\\' || child[parent.Length] == '/'));
        }

        private void tv_pathtree_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Folders under the project path are rejected; only folders outside it can be
                // attached.
                if (!string.IsNullOrEmpty(this._PROJECTPATH) && e.Node.Name.StartsWith(this._PROJECTPATH, StringComparison.OrdinalIgnoreCase))
                {
                    BIMHelper.ShowMessage(this._SELECTSUBFOLDERERRMSG);
                    return;
                }
                // True means the folder is already listed. False means any nested entries were
                // removed and the new item can be added.
                if (this.CheckNeedAddPath(e.Node))
                {
                    return;
                }
                // The item's Name holds the full path, and GetSelectedPaths and CheckNeedAddPath
                // both rely on it. Subitem 1 repeats the path, and subitem 2 carries the orange
                // "add" marker.
                ListViewItem eItem = new ListViewItem(e.Node.Text);
                eItem.Tag = e.Node;
                eItem.Name = e.Node.Name;
                eItem.ToolTipText = e.Node.Name;
                eItem.Checked = true;
                // This must be false, otherwise the per-subitem colours set below are ignored.
                eItem.UseItemStyleForSubItems = false;
                eItem.SubItems.Add(e.Node.Name);
                eItem.SubItems.Add(LangItem.ADD);
                eItem.SubItems[2].BackColor = Color.White;
                eItem.SubItems[2].ForeColor = Color.DarkOrange;
                this.lv_paths.Items.Add(eItem);
            }
        }

        /// <summary>
        /// Selecting a node expands it, which reloads its children from disk through BeforeExpand.
        /// </summary>
        private void tv_pathtree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            e.Node.Expand();
        }

        /// <summary>
        /// Children are rebuilt from disk on every expand, replacing the placeholder child added by
        /// _CreateNode.
        /// </summary>
        private void tv_pathtree_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            this._AddSubDir(e.Node);
        }

        /// <summary>
        /// Returns null for a folder it leaves out, so both callers in _AddSubDir test for null.
        /// Text is only the last segment, such as "Data" for "C:\Data", while a drive root's Text
        /// is "C:\". _FindDir depends on that form.
        /// </summary>
        private TreeNode _CreateNode(string path, bool isLogicalDrive)
        {
            DirectoryInfo eInfo = new DirectoryInfo(path);
            // Drive roots are kept even when flagged hidden; other hidden folders are left out of
            // the tree.
            if (FileService.IsHiddenDir(eInfo) && !isLogicalDrive)
            {
                return null;
            }
            else
            {
                TreeNode eNode = new TreeNode();
                eNode.Text = eInfo.Name;
                eNode.ImageKey = "folder";
                eNode.SelectedImageKey = "folder_selected";
                eNode.Name = path;
                // The empty placeholder makes the node show an expand glyph before its real
                // children are read.
                eNode.Nodes.Add("");//添加子结点,使树不局限，允许折叠展开
                return eNode;
            }
        }

        /// <summary>
        /// A null node builds the drive roots and is used only by OnLoad. This branch does not
        /// clear the tree, so running it again would add every drive a second time.
        /// </summary>
        private void _AddSubDir(TreeNode startNode)
        {
            if (startNode == null)
            {
                string[] eDrives = Directory.GetLogicalDrives();
                foreach (string eDriveLetter in eDrives)
                {
                    TreeNode eNode = _CreateNode(eDriveLetter, true);
                    if (eNode != null)
                    {
                        this.tv_pathtree.Nodes.Add(eNode);
                    }
                }
            }
            else
            {
                // Clearing drops the placeholder and any children loaded earlier. Each expand
                // therefore shows the current disk contents, but the expanded state of the subtree
                // below is lost.
                startNode.Nodes.Clear();
                // An unreadable or vanished folder throws here; it is then left without children.
                string[] eDirs;
                try
                {
                    eDirs = Directory.GetDirectories(startNode.Name);
                }
                catch (UnauthorizedAccessException)
                {
                    return;
                }
                catch (IOException)
                {
                    return;
                }
                List<string> eDirList = new List<string>();
                eDirList.AddRange(eDirs);
                // Sorting uses the default string comparer, so siblings appear in alphabetical
                // order whatever order the file system returns them in.
                eDirList.Sort();
                foreach (var eDir in eDirList)
                {
                    TreeNode eNode = _CreateNode(eDir, false);
                    if (eNode != null)
                    {
                        startNode.Nodes.Add(eNode);
                    }
                }
            }
        }

        /// <summary>
        /// Walks the tree one path segment at a time, expanding each match so its children get
        /// loaded. It selects the deepest node reached, which may be a partial match when a segment
        /// is not found.
        /// </summary>
        private void _FindDir(string path)
        {
            if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
            {
                //如果目录不存在，直接结束
                return;
            }
            // While this is null, the search is still among the drive roots.
            TreeNode eFoundNode = null;
            // For "C:\Data\X" the segments are "C:", "Data" and "X". A trailing backslash yields
            // an empty last segment, which simply matches nothing.
            string[] eParts = path.Split('\\');

            // A segment that matches nothing leaves eFoundNode unchanged, so the next segment is
            // searched among the same children.
            foreach (var ePart in eParts)
            {
                string ePartDir = ePart;
                // Only the first segment gets a backslash appended, because drive nodes are named
                // like "C:\".
                if (eFoundNode == null)
                {
                    //增加目录分隔符,使其变成可以匹配driver letter的格式
                    ePartDir += @"\";
                }

                TreeNodeCollection eColl = (eFoundNode == null) ? this.tv_pathtree.Nodes : eFoundNode.Nodes;
                foreach (TreeNode eNode in eColl)
                {
                    if (eNode.Text.Equals(ePartDir, StringComparison.OrdinalIgnoreCase))
                    {
                        // Expanding fires BeforeExpand, which fills this node's children before
                        // the next segment is searched in them.
                        eNode.Expand();
                        eFoundNode = eNode;
                        break;
                    }
                }
            }
            if (eFoundNode != null)
            {
                // Setting SelectedNode raises AfterSelect, which expands the node that was found.
                this.tv_pathtree.SelectedNode = eFoundNode;
                this.tv_pathtree.Focus();
            }
        }

        /// <summary>
        /// The drives must be added before _FindDir, because _FindDir searches the existing root
        /// nodes.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            //增加根目录
            this._AddSubDir(null);
            //然后显示上次查找的目录
            this._FindDir(this._CURRENTPATH);
        }

        /// <summary>
        /// Closing with OK is the only path after which the caller should read GetSelectedPaths.
        /// </summary>
        private void btn_ok_Click(object sender, EventArgs e)
        {
            //如果一个也没选择，那就报错
            if (this.lv_paths.Items.Count == 0)
            {
                BIMHelper.ShowMessage(LangItem.SelectAtLeastOneFolder);
                return;
            }
            //确定
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void btn_cancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Returns the list in display order. Because CheckNeedAddPath removes nested entries as
        /// items are added, no path in the result lies inside another.
        /// </summary>
        public string[] GetSelectedPaths()
        {
            List<string> eList = new List<string>();
            foreach (ListViewItem eItem in this.lv_paths.Items)
            {
                eList.Add(eItem.Name);
            }
            return eList.ToArray();
        }

        private void txt_search_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            // If the box still shows its placeholder text, that text fails the Directory.Exists
            // test and gets the second message.
            string ePath = this.txtSearch.Text.Trim();
            if (string.IsNullOrEmpty(ePath))
            {
                BIMHelper.ShowMessage(LangItem.shejipinceshurushezhisuoshudemingcheng);
                this.txtSearch.Focus();
                return;
            }
            else if (!Directory.Exists(ePath))
            {
                BIMHelper.ShowMessage(LangItem.shejipinceshurushezhisuoshudemingcheng1);
                this.txtSearch.Focus();
                return;
            }
            // _FindDir checks again for empty and missing paths. Both cases were already reported
            // above, so it only returns silently when called from OnLoad.
            this._FindDir(ePath);
        }

        private void txt_search_Enter(object sender, EventArgs e)
        {
            // Clears the placeholder text on focus so typing starts from an empty box. Leave
            // restores it.
            if (this.txtSearch.Text.Trim() == this.txtSearch.Properties.NullText)
            {
                this.txtSearch.Text = string.Empty;
            }
        }

        private void txt_search_Leave(object sender, EventArgs e)
        {
            // An empty or whitespace-only box gets the placeholder back, which the Enter handler
            // clears again on the next focus.
            if (this.txtSearch.Text.Trim() == string.Empty)
            {
                this.txtSearch.Text = this.txtSearch.Properties.NullText;
            }
        }

        private void txt_search_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // Pressing Return runs the same validation and search as the edit button.
            if (e.KeyCode == Keys.Return)
            {
                // The sender and args are passed as null; the handler does not read them.
                this.txt_search_ButtonClick(null, null);
            }
        }

        private void lv_paths_DoubleClick(object sender, EventArgs e)
        {
            if (this.lv_paths.SelectedItems.Count == 0)
                return;

            //删除
            List<ListViewItem> eList = new List<ListViewItem>();
            // The selected items are copied first, because removing an item from Items also
            // shrinks SelectedItems during the enumeration. With MultiSelect off, this is at most
            // one item.
            foreach (ListViewItem eItem in this.lv_paths.SelectedItems)
                eList.Add(eItem);
            foreach (ListViewItem eItem in eList)
                this.lv_paths.Items.Remove(eItem);
        }

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <param name="projectPath">项目目录（不能选择其中的子目录）</param>
        /// <param name="selectSubFolderErrMsg">选择了项目子目录时的提示</param>
        /// <param name="currentPath">初始定位的目录</param>
        public FrmSelectFolders(string projectPath, string selectSubFolderErrMsg, string currentPath)
        {
            // The fields are assigned after InitializeComponent. They are first read in OnLoad and
            // the click handlers, which run only once the form is shown.
            InitializeComponent();
            _PROJECTPATH = projectPath;
            _SELECTSUBFOLDERERRMSG = selectSubFolderErrMsg;
            _CURRENTPATH = currentPath;
        }

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmSelectFolders));
            this.pnl_foot = new System.Windows.Forms.Panel();
            this.btn_cancel = new System.Windows.Forms.Button();
            this.btn_ok = new System.Windows.Forms.Button();
            this.gb_left = new System.Windows.Forms.GroupBox();
            this.tv_pathtree = new System.Windows.Forms.TreeView();
            this.iml_pic = new System.Windows.Forms.ImageList(this.components);
            this.txtSearch = new DevExpress.XtraEditors.ButtonEdit();
            this.gb_right = new System.Windows.Forms.GroupBox();
            this.lv_paths = new System.Windows.Forms.ListView();
            this.ch_name = new System.Windows.Forms.ColumnHeader();
            this.ch_path = new System.Windows.Forms.ColumnHeader();
            this.ch_mainDir = new System.Windows.Forms.ColumnHeader();
            this.spt_split = new System.Windows.Forms.Splitter();
            this.pnl_foot.SuspendLayout();
            this.gb_left.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtSearch.Properties)).BeginInit();
            this.gb_right.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnl_foot
            // 
            this.pnl_foot.Controls.Add(this.btn_cancel);
            this.pnl_foot.Controls.Add(this.btn_ok);
            this.pnl_foot.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnl_foot.Location = new System.Drawing.Point(0, 608);
            this.pnl_foot.Margin = new System.Windows.Forms.Padding(4);
            this.pnl_foot.Name = "pnl_foot";
            this.pnl_foot.Size = new System.Drawing.Size(1191, 68);
            this.pnl_foot.TabIndex = 4;
            // 
            // btn_cancel
            // 
            this.btn_cancel.Location = new System.Drawing.Point(648, 15);
            this.btn_cancel.Margin = new System.Windows.Forms.Padding(4);
            this.btn_cancel.Name = "btn_cancel";
            this.btn_cancel.Size = new System.Drawing.Size(112, 39);
            this.btn_cancel.TabIndex = 1;
            this.btn_cancel.Text = "取消";
            this.btn_cancel.UseVisualStyleBackColor = true;
            this.btn_cancel.Click += new System.EventHandler(this.btn_cancel_Click);
            // 
            // btn_ok
            // 
            this.btn_ok.Location = new System.Drawing.Point(447, 15);
            this.btn_ok.Margin = new System.Windows.Forms.Padding(4);
            this.btn_ok.Name = "btn_ok";
            this.btn_ok.Size = new System.Drawing.Size(112, 39);
            this.btn_ok.TabIndex = 0;
            this.btn_ok.Text = "确定";
            this.btn_ok.UseVisualStyleBackColor = true;
            this.btn_ok.Click += new System.EventHandler(this.btn_ok_Click);
            // 
            // gb_left
            // 
            this.gb_left.Controls.Add(this.tv_pathtree);
            this.gb_left.Controls.Add(this.txtSearch);
            this.gb_left.Dock = System.Windows.Forms.DockStyle.Left;
            this.gb_left.Location = new System.Drawing.Point(0, 0);
            this.gb_left.Margin = new System.Windows.Forms.Padding(4);
            this.gb_left.Name = "gb_left";
            this.gb_left.Padding = new System.Windows.Forms.Padding(4);
            this.gb_left.Size = new System.Drawing.Size(354, 608);
            this.gb_left.TabIndex = 5;
            this.gb_left.TabStop = false;
            this.gb_left.Text = "选择文件夹";
            // 
            // tv_pathtree
            // 
            this.tv_pathtree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tv_pathtree.HideSelection = false;
            this.tv_pathtree.ImageIndex = 0;
            this.tv_pathtree.ImageList = this.iml_pic;
            this.tv_pathtree.Location = new System.Drawing.Point(4, 56);
            this.tv_pathtree.Margin = new System.Windows.Forms.Padding(4);
            this.tv_pathtree.Name = "tv_pathtree";
            this.tv_pathtree.SelectedImageIndex = 0;
            this.tv_pathtree.Size = new System.Drawing.Size(346, 548);
            this.tv_pathtree.TabIndex = 0;
            this.tv_pathtree.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.tv_pathtree_BeforeExpand);
            this.tv_pathtree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tv_pathtree_AfterSelect);
            this.tv_pathtree.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.tv_pathtree_NodeMouseClick);
            // 
            // iml_pic
            // 
            this.iml_pic.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("iml_pic.ImageStream")));
            this.iml_pic.TransparentColor = System.Drawing.Color.Empty;
            // 
            // txtSearch
            // 
            this.txtSearch.Dock = System.Windows.Forms.DockStyle.Top;
            this.txtSearch.EditValue = "请输入文件夹路径";
            this.txtSearch.Label = "";
            this.txtSearch.LabelControl.Location = new System.Drawing.Point(1, 27);
            this.txtSearch.LabelControl.Margin = new System.Windows.Forms.Padding(4);
            this.txtSearch.LabelControl.Name = "";
            this.txtSearch.LabelControl.Size = new System.Drawing.Size(0, 22);
            this.txtSearch.LabelControl.TabIndex = 3;
            this.txtSearch.Location = new System.Drawing.Point(4, 25);
            this.txtSearch.Margin = new System.Windows.Forms.Padding(4);
            this.txtSearch.Name = "txtSearch";
            this.txtSearch.Properties.Appearance.BackColor = System.Drawing.Color.White;
            this.txtSearch.Properties.Appearance.Options.UseBackColor = true;
            this.txtSearch.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "", -1, true, true, false, DevExpress.Utils.HorzAlignment.Center, null)});
            this.txtSearch.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
            this.txtSearch.Properties.LookAndFeel.UseWindowsXPTheme = true;
            this.txtSearch.Properties.NullText = "请输入文件夹路径";
            this.txtSearch.Size = new System.Drawing.Size(346, 31);
            this.txtSearch.TabIndex = 9;
            this.txtSearch.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.txt_search_ButtonClick);
            this.txtSearch.Enter += new System.EventHandler(this.txt_search_Enter);
            this.txtSearch.Leave += new System.EventHandler(this.txt_search_Leave);
            this.txtSearch.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.txt_search_PreviewKeyDown);
            // 
            // gb_right
            // 
            this.gb_right.Controls.Add(this.lv_paths);
            this.gb_right.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gb_right.Location = new System.Drawing.Point(354, 0);
            this.gb_right.Margin = new System.Windows.Forms.Padding(4);
            this.gb_right.Name = "gb_right";
            this.gb_right.Padding = new System.Windows.Forms.Padding(4);
            this.gb_right.Size = new System.Drawing.Size(837, 608);
            this.gb_right.TabIndex = 6;
            this.gb_right.TabStop = false;
            this.gb_right.Text = "已选择的文件夹";
            // 
            // lv_paths
            // 
            this.lv_paths.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lv_paths.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_name,
            this.ch_path,
            this.ch_mainDir});
            this.lv_paths.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lv_paths.FullRowSelect = true;
            this.lv_paths.HideSelection = false;
            this.lv_paths.Location = new System.Drawing.Point(4, 25);
            this.lv_paths.Margin = new System.Windows.Forms.Padding(4);
            this.lv_paths.MultiSelect = false;
            this.lv_paths.Name = "lv_paths";
            this.lv_paths.Size = new System.Drawing.Size(829, 579);
            this.lv_paths.TabIndex = 0;
            this.lv_paths.UseCompatibleStateImageBehavior = false;
            this.lv_paths.View = System.Windows.Forms.View.Details;
            this.lv_paths.DoubleClick += new System.EventHandler(this.lv_paths_DoubleClick);
            // 
            // ch_name
            // 
            this.ch_name.Text = "名称";
            this.ch_name.Width = 120;
            // 
            // ch_path
            // 
            this.ch_path.Text = "路径";
            this.ch_path.Width = 330;
            // 
            // ch_mainDir
            // 
            this.ch_mainDir.Text = "";
            this.ch_mainDir.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.ch_mainDir.Width = 80;
            // 
            // spt_split
            // 
            this.spt_split.Location = new System.Drawing.Point(354, 0);
            this.spt_split.Margin = new System.Windows.Forms.Padding(4);
            this.spt_split.Name = "spt_split";
            this.spt_split.Size = new System.Drawing.Size(4, 608);
            this.spt_split.TabIndex = 7;
            this.spt_split.TabStop = false;
            // 
            // FrmSelectFolders
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1191, 676);
            this.Controls.Add(this.spt_split);
            this.Controls.Add(this.gb_right);
            this.Controls.Add(this.gb_left);
            this.Controls.Add(this.pnl_foot);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(6);
            this.MaximizeBox = false;
            this.Name = "FrmSelectFolders";
            this.Text = "选择附属文件夹";
            this.pnl_foot.ResumeLayout(false);
            this.gb_left.ResumeLayout(false);
            this.gb_left.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtSearch.Properties)).EndInit();
            this.gb_right.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

    }
}
