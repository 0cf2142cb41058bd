/*
 * Shows a modal dialog that lets the user pick one file from a tree built out of catalog and file
 * rows, and then returns that file's path on disk. The constructor stores the catalog id, file id
 * and mode, and sets the two radio buttons. It then fetches rows through
 * DataUtility.GetInsertXrefFiles. Switching the radio button reloads the tree in the other mode.
 * CreateTreeNode recurses from the ParentCatalogId -1 rows, keeping catalogs and keeping design
 * files only if they are .dwg or have no extension. Pressing OK stores the chosen node so that
 * GetSelectedPath can rebuild the path after the window has closed.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Collections.Generic;
using System.Text;

namespace SYNEVAN.FenraDex.Forms
{
    public class FrmSelectXrefs : BaseForm
    {
        private int _catalogId;
        private int _fileId;
        private DataSet dataSet;
        /// <summary>
        /// Passed by ref into the static loaders. It turns true at the first catalog level that
        /// holds more than one row, and after that no catalog is expanded automatically.
        /// </summary>
        private bool stopExpend;
        /// <summary>
        /// True loads work area rows and false loads xref rows. It is passed to GetInsertXrefFiles
        /// and follows btn_workArea.Checked.
        /// </summary>
        private bool _WorkArea;
        private TreeNode _selectedNode; // kept at OK: under Mono a closed window's tree has no selection

        private IContainer components = null;
        private Panel panelBottom;
        private Button btnCancel;
        private Button btnOK;
        private TreeView tvFiles;
        private Panel panelTop;
        private RadioButton btn_xref;
        private RadioButton btn_workArea;

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="isComponent">是否为构件库</param>
        /// <param name="catalogId">文件夹id</param>
        /// <param name="fileId">文件Id</param>
        public FrmSelectXrefs(bool isComponent, int catalogId, int fileId)
        {
            InitializeComponent();
            _catalogId = 0;
            _fileId= 0;
            dataSet = null;
            stopExpend = false;
            _WorkArea = false;
            _fileId = fileId;
            _catalogId = catalogId;
            _WorkArea = isComponent;
            // Must run after InitializeComponent, because it writes to the radio buttons and the
            // tree.
            InitCatalogRoot();
        }
        private void InitCatalogRoot()
        {
            //获取目录
            BIMDesignPanel panel = BIMDesignPanel.Instance;
            TreeNode xrefRoot = panel.GetXRefRootNode();
            TreeNode workAreaRoot = panel.GetWorkAreaRootNode();
            // The root node texts replace the designer's default labels only when the panel
            // actually returns a node.
            if (xrefRoot != null)
            { 
                btn_xref.Text = xrefRoot.Text;
            }
            if (workAreaRoot != null)
            {
                btn_workArea.Text = workAreaRoot.Text;
            }
            // The initial Checked states are set before the handlers are attached, so setting them
            // does not cause a reload; LoadCatalog below performs the single first load.
            btn_workArea.Checked =  _WorkArea;
            btn_xref.Checked = !_WorkArea;
            btn_xref.CheckedChanged += new EventHandler(catalog_CheckedChanged);
            btn_workArea.CheckedChanged += new EventHandler(catalog_CheckedChanged);
            LoadCatalog();
        }
        private void LoadCatalog()
        {
            // Replaces the dataSet field on every load, using the current mode, catalog id and
            // file id.
            dataSet = DataUtility.GetInsertXrefFiles(_WorkArea,_catalogId,_fileId);
            LoadCatalog(tvFiles, dataSet, ref stopExpend);
            
        }

        /// <summary>
        /// Loads the tree without a spec name filter, so every allowed file under every catalog is
        /// kept.
        /// </summary>
        public static void LoadCatalog(TreeView tvFiles, DataSet dsFiles, ref bool stopExpend)
        {
            LoadCatalog(tvFiles, dsFiles, null, ref stopExpend);
        }
        /// <summary>
        /// 加载目录
        /// </summary>
        /// <param name="tvFiles"></param>
        /// <param name="dsFiles"></param>
        /// <param name="currSpecName"></param>
        /// <param name="stopExpend"></param>
        public static void LoadCatalog(TreeView tvFiles, DataSet dsFiles, string currSpecName, ref bool stopExpend)
        {
            try
            {
                tvFiles.Nodes.Clear();
                tvFiles.BeginUpdate();
                // CreateTreeNode sets each node's image key to "Catalog" or to the lowercase file
                // extension, and those keys are looked up in this list.
                tvFiles.ImageList = BIMDesignPanel.Instance.TreeImages;



                // When there is no data, the tree stays empty and a message is shown; the finally
                // block still calls EndUpdate.
                if (dsFiles == null)
                {
                    BIMHelper.ShowMessage("dataSet 为 null\n刷新文件列表失败。");
                    return;
                }

                // Becomes true when any visible row has a second catalog name, and that switches
                // the tree to owner-drawn text.
                bool existsCatalogName2 = false;
                List<string> currSpecPaths = new List<string>();
                CreateTreeNode(tvFiles, dsFiles, null, currSpecName, ref stopExpend, ref currSpecPaths, ref existsCatalogName2);

                //加载"我的收藏"
                BIMDesignPanel.Instance.CreateShortcutNode(tvFiles, 1);
                BIMHelper.RemoveNoFilesCatalogNode(tvFiles, null);

                if (existsCatalogName2)
                {
                    tvFiles.DrawMode = TreeViewDrawMode.OwnerDrawText;
                    // Removing the handler before adding it leaves exactly one subscription, even
                    // when the same tree is reloaded many times; removing a handler that was never
                    // added does nothing.
                    tvFiles.DrawNode -= new DrawTreeNodeEventHandler(BIMHelper.DrawNodeText);
                    tvFiles.DrawNode += new DrawTreeNodeEventHandler(BIMHelper.DrawNodeText);
                }
            }

            finally
            {
                // Pairs with BeginUpdate on every path, including the early return and any
                // exception.
                tvFiles.EndUpdate();
            }
        }
        /// <summary>
        /// 创建
        /// </summary>
        /// <param name="tvFiles"></param>
        /// <param name="dsFiles"></param>
        /// <param name="parentNode"></param>
        /// <param name="currSpecName"></param>
        /// <param name="stopExpend"></param>
        /// <param name="currSpecPaths"></param>
        /// <param name="existsCatalogName2"></param>
        public static void CreateTreeNode(TreeView tvFiles, DataSet dsFiles, TreeNode parentNode, string currSpecName,
                          ref bool stopExpend, ref List<string> currSpecPaths, ref bool existsCatalogName2)
        {
            string fileExtension = null;
            string dwgExtension = ".dwg";
            string fileType = null;
            string fileName = null;
            DataRow[] dataRows = null;
            if (currSpecPaths == null)
                currSpecPaths = new List<string>();

            // Top-level rows have ParentCatalogId -1. A child level is selected by the parent
            // row's CatalogId; for example, a catalog with CatalogId 7 yields the filter
            // "ParentCatalogId=7".
            if (parentNode == null)
            {
                dataRows = dsFiles.Tables[0].Select("ParentCatalogId=-1");
            }
            else
            {
                DataRow rowParentCatalog = parentNode.Tag as DataRow;
                dataRows = dsFiles.Tables[0].Select(String.Format("ParentCatalogId={0}",
                                                                  rowParentCatalog["CatalogId"]));
            }


            TreeNodeCollection nodes = parentNode == null ? tvFiles.Nodes : parentNode.Nodes;
            foreach (DataRow rowFile in dataRows)
            {
                // A hidden row is skipped together with its whole subtree, because the method only
                // recurses into nodes it has added.
                if (BIMHelper.CheckIsFileHidden(rowFile))
                {
                    continue;
                }

                fileType = rowFile["FileType"].ToString();
                fileName = rowFile["FileName"].ToString();
                fileExtension = Path.GetExtension(fileName);


                // The extension and spec filters apply only to DesignFile rows. For example,
                // "a.DWG" is kept because the comparison ignores case, "a" with no extension is
                // kept, and "a.rvt" is skipped.
                if (fileType == "DesignFile")
                {
                    //只能选择.dwg文件
                    if (!string.IsNullOrEmpty(fileExtension) &&
                        !fileExtension.Equals(dwgExtension, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    // With a spec name, a design file is kept only if its path contains that name
                    // as a whole folder segment. For example, parent "Proj\Arch\L1" with spec
                    // "Arch" gives "Proj\Arch\L1\a.dwg", which contains "\Arch\", so the file is
                    // kept.
                    if (!string.IsNullOrEmpty(currSpecName) &&
                        !Path.Combine(parentNode.FullPath, fileName).Contains("\\" + currSpecName + "\\"))
                    {
                        continue;
                    }
                }

                string catalogName2 = BIMHelper.GetCatalogName2(rowFile);
                if (!string.IsNullOrEmpty(catalogName2))
                {
                    existsCatalogName2 = true;
                }


                TreeNode newNode = new TreeNode();
                newNode.Text = rowFile["FileName"].ToString();
                // Catalogs get the "Catalog" key and files get keys such as ".dwg". btnOK_Click
                // relies on the "Catalog" key to refuse folders.
                newNode.ImageKey = newNode.SelectedImageKey =
                    fileType == "CATA"
                        ? "Catalog"
                        : Path.GetExtension(newNode.Text).ToLower();
                newNode.Tag = rowFile;
                nodes.Add(newNode);


                if (fileType == "CATA")
                {
                    // The count includes rows that were skipped above. For example, if the root
                    // holds one catalog, that catalog is expanded; if that catalog then has three
                    // rows, the flag becomes true and auto-expansion stops for the rest of the
                    // recursion.
                    if (!stopExpend)
                    {
                        if (dataRows.Length == 1)
                        {
                            newNode.Expand();
                        }
                        else if (dataRows.Length > 1)
                        {
                            stopExpend = true;
                        }
                    }

                    // The recursion depth follows the nesting of the catalogs. The flags and the
                    // path list are shared by ref across all levels.
                    CreateTreeNode(tvFiles, dsFiles, newNode, currSpecName, ref stopExpend, ref currSpecPaths, ref existsCatalogName2);
                }

                // When a spec name filter is active, every added node is expanded through
                // BIMHelper.ExpendTreeNode.
                if (!string.IsNullOrEmpty(currSpecName))
                {
                    BIMHelper.ExpendTreeNode(newNode);
                }
            }
        }

        /// <summary>
        /// 获取节点类型
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public static string GetNodeType(TreeNode node)
        {
            // DataRow tags give their FileType column, a DesignNodeTag always counts as a design
            // file, and any other tag gives null.
            if (node.Tag is DataRow)
            {
                DataRow row = node.Tag as DataRow;
                return row["FileType"].ToString();
            }
            else if (node.Tag is BIMDesignPanel.DesignNodeTag)
            {
                return "DesignFile";
            }
            return null;
        }
        /// <summary>
        /// 获取文件Id
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public static int GetFileID(TreeNode node)
        {
            // Returns -1 when the tag is neither a DataRow nor a DesignNodeTag.
            if (node.Tag is DataRow)
            {
                DataRow row = node.Tag as DataRow;
                return Convert.ToInt32(row["FileID"].ToString());
            }
            else if (node.Tag is BIMDesignPanel.DesignNodeTag)
            {
                BIMDesignPanel.DesignNodeTag tag = node.Tag as BIMDesignPanel.DesignNodeTag;
                return tag.GetFileID();
            }
            return -1;
        }
        /// <summary>
        /// 获取文件路径
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public static string GetFilePath(TreeNode node)
        {
            string prjRootPath = BIMDesignPanel.Instance.PrjNameDirectory;

            // Work area nodes take their relative path from the panel instead of from the tree
            // texts.
            if (node.Tag is BIMDesignPanel.DesignNodeTag)
            {//工作区
                return Path.Combine(prjRootPath, BIMDesignPanel.Instance.GetFtpPath(node));
            }


            //根据节点的Text获取路径
            StringBuilder path = new StringBuilder();
            path.Insert(0, node.Text);
            TreeNode parentNode = node.Parent;
            while (parentNode != null)
            {
                DataRow rowParent = parentNode.Tag as DataRow;
                bool isPrjRoot = rowParent["ParentCatalogID"].ToString() == "-1";//项目根目录
                if (isPrjRoot == false)
                {
                    path.Insert(0, Path.DirectorySeparatorChar);
                    path.Insert(0, parentNode.Text);
                }
                parentNode = parentNode.Parent;
            }
            return Path.Combine(prjRootPath, path.ToString());
        }

        /// <summary>
        /// 获取当前选中的路径
        /// </summary>
        /// <returns></returns>
        public string GetSelectedPath()
        {
            // Falls back to the live selection when this is called before OK was pressed, and
            // returns null when nothing is selected.
            TreeNode node = _selectedNode ?? tvFiles.SelectedNode;
            return node == null ? null : GetFilePath(node);
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            TreeNode selectedNode = tvFiles.SelectedNode;
            // Folders are rejected by their image key; the dialog then stays open so the user can
            // choose again.
            if (selectedNode == null || selectedNode.ImageKey == "Catalog")
            {
                BIMHelper.ShowMessage("请选择文件.");
                return;
            }
            // Stored before Close so that callers can still read the choice once the window is
            // gone.
            _selectedNode = selectedNode;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Both buttons share this handler, so one switch raises it twice: once for the button
        /// losing the check and once for the button gaining it. Each call reads btn_workArea, so
        /// both calls load the same mode.
        /// </summary>
        private void catalog_CheckedChanged(object sender, EventArgs e)
        {
            _WorkArea = btn_workArea.Checked;
            LoadCatalog();
        }

        /// <summary>
        /// Releases the designer's component container before the base form disposes the controls.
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
        /// Designer layout. The tree is added first and the panels after it, and docking is laid
        /// out in reverse order of addition, so the top and bottom panels claim their strips before
        /// the tree fills the space that remains.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FrmSelectXrefs));
            this.panelBottom = new Panel();
            this.btnCancel = new Button();
            this.btnOK = new Button();
            this.tvFiles = new TreeView();
            this.panelTop = new Panel();
            this.btn_xref = new RadioButton();
            this.btn_workArea = new RadioButton();
            this.panelBottom.SuspendLayout();
            this.panelTop.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelBottom
            // 
            this.panelBottom.Controls.Add(this.btnCancel);
            this.panelBottom.Controls.Add(this.btnOK);
            this.panelBottom.Dock = DockStyle.Bottom;
            this.panelBottom.Location = new Point(4, 454);
            this.panelBottom.Margin = new Padding(4);
            this.panelBottom.Name = "panelBottom";
            this.panelBottom.Size = new Size(658, 68);
            this.panelBottom.TabIndex = 6;
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new Point(382, 15);
            this.btnCancel.Margin = new Padding(4);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(112, 39);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "取消";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            this.btnOK.Location = new Point(171, 15);
            this.btnOK.Margin = new Padding(4);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(112, 39);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "确定";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // tvFiles
            // 
            this.tvFiles.Dock = DockStyle.Fill;
            this.tvFiles.HideSelection = false;
            this.tvFiles.ImeMode = ImeMode.On;
            this.tvFiles.Location = new Point(4, 54);
            this.tvFiles.Margin = new Padding(4);
            this.tvFiles.Name = "tvFiles";
            this.tvFiles.Size = new Size(658, 400);
            this.tvFiles.TabIndex = 7;
            // 
            // panelTop
            // 
            this.panelTop.Controls.Add(this.btn_xref);
            this.panelTop.Controls.Add(this.btn_workArea);
            this.panelTop.Dock = DockStyle.Top;
            this.panelTop.Location = new Point(4, 4);
            this.panelTop.Margin = new Padding(4);
            this.panelTop.Name = "panelTop";
            this.panelTop.Size = new Size(658, 50);
            this.panelTop.TabIndex = 8;
            // 
            // btn_xref
            // 
            this.btn_xref.AutoSize = true;
            this.btn_xref.Location = new Point(135, 12);
            this.btn_xref.Margin = new Padding(4);
            this.btn_xref.Name = "btn_xref";
            this.btn_xref.Size = new Size(87, 22);
            this.btn_xref.TabIndex = 1;
            this.btn_xref.TabStop = true;
            this.btn_xref.Text = "参照";
            this.btn_xref.UseVisualStyleBackColor = true;
            // 
            // btn_workArea
            // 
            this.btn_workArea.AutoSize = true;
            this.btn_workArea.Location = new Point(18, 12);
            this.btn_workArea.Margin = new Padding(4);
            this.btn_workArea.Name = "btn_workArea";
            this.btn_workArea.Size = new Size(87, 22);
            this.btn_workArea.TabIndex = 0;
            this.btn_workArea.TabStop = true;
            this.btn_workArea.Text = "工作区";
            this.btn_workArea.UseVisualStyleBackColor = true;
            // 
            // FrmSelectXrefs
            // 
            this.AutoScaleDimensions = new SizeF(9F, 18F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(666, 526);
            this.Controls.Add(this.tvFiles);
            this.Controls.Add(this.panelBottom);
            this.Controls.Add(this.panelTop);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.Margin = new Padding(6);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmSelectXrefs";
            this.Padding = new Padding(4);
            this.Text = "选择参照文件";
            this.panelBottom.ResumeLayout(false);
            this.panelTop.ResumeLayout(false);
            this.panelTop.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
