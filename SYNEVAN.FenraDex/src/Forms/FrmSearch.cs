/*
 * Searches a TreeView for nodes whose text matches a keyword, either exactly or as a substring,
 * ignoring case. The search starts from the children of the selected node or from the root nodes
 * and walks the tree depth first. Before descending into a node it calls the CreateTreeNodeHandler
 * passed in, and it polls a Progress for cancellation throughout. Matches go to a FrmSearchResult
 * window that is created when missing or disposed and otherwise reused. This form hides while that
 * window is shown and reappears when it closes.
 */
using DevExpress.XtraEditors;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms
{
    public class FrmSearch : BaseForm
    {
        #region Field
        /// <summary>
        /// Called for each visited node whose tag is not a view data row, with searching set to
        /// true, before that node's children are read.
        /// </summary>
        public CreateTreeNodeHandler _CreateTreeNode;
        /// <summary>
        /// Kept between searches so a repeated search refills the same result window instead of
        /// opening a new one.
        /// </summary>
        private FrmSearchResult _frmSearchResult;
        private TreeView _searchTreeView;
        private System.ComponentModel.IContainer components = null;
        private Label labKeyword;
        private TextBox txtInput;
        private Button btnSearch;
        private Button btnClose;
        private GroupBox groupMatch;
        private RadioButton radioPartMatch;
        private RadioButton radioFullMatch;
        private GroupBox groupRange;
        private RadioButton radioAllNodes;
        private RadioButton radioSelectedNode;
        #endregion

        #region Constructor
        public FrmSearch(CreateTreeNodeHandler createTreeNode, TreeView searchTreeView)
        {
            components = null;
            InitializeComponent();
            _CreateTreeNode = createTreeNode;
            _searchTreeView = searchTreeView;
        }
        #endregion

        #region Event Handle Methods
        /// <summary>
        /// 搜索设计任务
        /// </summary>
        private void btn_Seach_Click(object sender, EventArgs e)
        {
            try
            {
                // A keyword of only spaces counts as empty. The same trimmed text is what gets
                // compared against node text later.
                if (txtInput.Text.Trim() == string.Empty)
                {
                    BIMHelper.ShowMessage("请先输入查找的关键字。");
                    txtInput.Focus();
                    return;
                }
                // With no selection the first root node is selected, so the selected-node scope
                // has a place to start. An empty tree ends the search without a message.
                if (_searchTreeView.SelectedNode == null)
                {
                    if (_searchTreeView.Nodes.Count == 0) return;
                    _searchTreeView.SelectedNode = _searchTreeView.Nodes[0];
                }
                // Painting is suspended while nodes are created during the search. The finally
                // block resumes it on every exit after this point, including the return when
                // nothing matched and any exception.
                _searchTreeView.BeginUpdate();
                //搜索满足查询条件的节点
                List<TreeNode> nodeList = new List<TreeNode>();
                // The selected-node scope searches the selected node's children, not the node
                // itself, so text matching the selected node is not reported.
                TreeNodeCollection nodes = radioSelectedNode.Checked ? _searchTreeView.SelectedNode.Nodes : _searchTreeView.Nodes;
                using (Progress p = new Progress("正在搜索节点……", false, true))
                {
                    SearchNode(p, nodes, ref nodeList);
                }
                // A cancelled search keeps whatever it collected, so partial results are still
                // shown when any were found.
                if (nodeList.Count == 0)
                {
                    BIMHelper.ShowMessage("未搜索到任何节点。");
                    return;
                }
                // Closing a modeless form disposes it, so a closed result window is rebuilt here.
                // The closing handler is attached only on creation, which gives each window one
                // subscription.
                if (_frmSearchResult == null || _frmSearchResult.IsDisposed)
                {
                    _frmSearchResult = new FrmSearchResult(_searchTreeView);
                    _frmSearchResult.FormClosing += new FormClosingEventHandler(_frmSearchResult_FormClosing);
                    _frmSearchResult.Show(this);
                }
                _frmSearchResult.DisplaySearchResult(nodeList);
                this.Visible = false;
                _frmSearchResult.Activate();
            }
            catch (Exception ex)
            {
                // Errors are logged and shown to the user rather than rethrown, since this method
                // runs from a button or key handler.
                Log.Write(ex);
                BIMHelper.ShowMessage("发生了未知错误：" + ex.Message);
            }
            finally
            {
                _searchTreeView.EndUpdate();
            }

        }

        private void _frmSearchResult_FormClosing(object sender, FormClosingEventArgs e)
        {
            this.Visible = true;
        }

        /// <summary>
        /// 搜索节点
        /// </summary>
        /// <param name="p">进度条控件</param>
        /// <param name="curNodes">要搜索的节点集合</param>
        /// <param name="nodeList">返回搜索到符合条件的节点</param>
        private void SearchNode(Progress p,TreeNodeCollection curNodes, ref List<TreeNode> nodeList)
        {
            // IsCancel is checked on entry and before each node. A cancel therefore stops the walk
            // at the next node at any depth, and each pending recursive call returns in turn.
            if (p.IsCancel) return;
            foreach (TreeNode cnode in curNodes)
            {
                //可能是隐藏查看构件原始数据的节点
                if (cnode.Tag == null)  continue;

                if (p.IsCancel) return;
                // Example with keyword " wall " trimmed to "wall": full match accepts "Wall" but
                // not "Basic Wall". Partial match accepts both, since IndexOf finds it at position
                // 6.
                if (radioFullMatch.Checked)
                {
                    if (cnode.Text.Equals(txtInput.Text.Trim(), StringComparison.OrdinalIgnoreCase))
                    {
                        nodeList.Add(cnode);
                    }
                }
                else
                {
                    if (cnode.Text.IndexOf(txtInput.Text.Trim(), StringComparison.OrdinalIgnoreCase) > -1)
                    {
                        nodeList.Add(cnode);
                    }
                }
                //判断节点的内容是否是视图节点
                BIMDesignPanel.DesignNodeTag nodeTag = cnode.Tag as BIMDesignPanel.DesignNodeTag;
                // Nodes tagged as view data rows may match but are never expanded or searched
                // below. Any other non-null tag is expanded and searched, while null-tag nodes
                // were skipped above together with their children.
                if (nodeTag != null)
                {
                    if (!nodeTag.IsViewDataRow)
                    {
                        // The handler must run before the recursion, because the recursive call
                        // reads cnode.Nodes right afterwards.
                        _CreateTreeNode(cnode, null, false, false, true);//此处用来解决子节点没有展开时不能搜索到节点
                        SearchNode(p, cnode.Nodes, ref nodeList);
                    }
                }
                else
                {
                    _CreateTreeNode(cnode, null, false, false, true);//此处用来解决子节点没有展开时不能搜索到节点
                    SearchNode(p, cnode.Nodes, ref nodeList);
                }
            }
        }
        /// <summary>
        /// KeyPreview is set on the form, so Enter pressed in any control, not only the text box,
        /// runs the search.
        /// </summary>
        private void textBox1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                btn_Seach_Click(btnSearch, EventArgs.Empty);
            }
        }
        private void btn_Close_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        #endregion

        #region Overrider
        /// <summary>
        /// 重写释放系统资源的函数
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // components is never assigned a container here, so only base.Dispose does any work.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region 窗体组件设计

        /// <summary>
        /// 初始化组件
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmSearch));
            labKeyword = new Label();
            txtInput = new TextBox();
            btnSearch = new Button();
            btnClose = new Button();
            groupMatch = new GroupBox();
            radioPartMatch = new RadioButton();
            radioFullMatch = new RadioButton();
            groupRange = new GroupBox();
            radioAllNodes = new RadioButton();
            radioSelectedNode = new RadioButton();
            groupMatch.SuspendLayout();
            groupRange.SuspendLayout();
            SuspendLayout();
            //
            // labKeyword
            //
            labKeyword.AutoSize = true;
            labKeyword.ImeMode = ImeMode.On;
            labKeyword.Location = new Point(12, 22);
            labKeyword.Margin = new Padding(4, 0, 4, 0);
            labKeyword.Name = "labKeyword";
            labKeyword.Size = new Size(62, 18);
            labKeyword.TabIndex = 0;
            labKeyword.Text = "关键字：";
            //
            // txtInput
            //
            txtInput.ImeMode = ImeMode.On;
            txtInput.Location = new Point(72, 18);
            txtInput.Margin = new Padding(4);
            txtInput.Name = "txtInput";
            txtInput.Size = new Size(326, 28);
            txtInput.TabIndex = 1;
            //
            // btnSearch
            //
            btnSearch.ImeMode = ImeMode.On;
            btnSearch.Location = new Point(90, 273);
            btnSearch.Margin = new Padding(4);
            btnSearch.Name = "btnSearch";
            btnSearch.Size = new Size(112, 39);
            btnSearch.TabIndex = 3;
            btnSearch.Text = "查找";
            btnSearch.UseVisualStyleBackColor = true;
            btnSearch.Click += new EventHandler(btn_Seach_Click);
            //
            // btnClose
            //
            btnClose.ImeMode = ImeMode.On;
            btnClose.Location = new Point(249, 273);
            btnClose.Margin = new Padding(4);
            btnClose.Name = "btnClose";
            btnClose.Size = new Size(112, 39);
            btnClose.TabIndex = 3;
            btnClose.Text = "关闭";
            btnClose.UseVisualStyleBackColor = true;
            btnClose.Click += new EventHandler(btn_Close_Click);
            //
            // groupMatch
            //
            groupMatch.Controls.Add(radioPartMatch);
            groupMatch.Controls.Add(radioFullMatch);
            groupMatch.ImeMode = ImeMode.On;
            groupMatch.Location = new Point(72, 58);
            groupMatch.Margin = new Padding(4);
            groupMatch.Name = "groupMatch";
            groupMatch.Padding = new Padding(4);
            groupMatch.Size = new Size(328, 68);
            groupMatch.TabIndex = 6;
            groupMatch.TabStop = false;
            groupMatch.Text = "匹配方式";
            //
            // radioPartMatch
            //
            radioPartMatch.AutoSize = true;
            radioPartMatch.Checked = true;
            radioPartMatch.ImeMode = ImeMode.On;
            radioPartMatch.Location = new Point(33, 32);
            radioPartMatch.Margin = new Padding(4);
            radioPartMatch.Name = "radioPartMatch";
            radioPartMatch.Size = new Size(105, 22);
            radioPartMatch.TabIndex = 7;
            radioPartMatch.TabStop = true;
            radioPartMatch.Text = "部分匹配";
            radioPartMatch.UseVisualStyleBackColor = true;
            //
            // radioFullMatch
            //
            radioFullMatch.AutoSize = true;
            radioFullMatch.ImeMode = ImeMode.On;
            radioFullMatch.Location = new Point(177, 32);
            radioFullMatch.Margin = new Padding(4);
            radioFullMatch.Name = "radioFullMatch";
            radioFullMatch.Size = new Size(105, 22);
            radioFullMatch.TabIndex = 6;
            radioFullMatch.Text = "完全匹配";
            radioFullMatch.UseVisualStyleBackColor = true;
            //
            // groupRange
            //
            groupRange.Controls.Add(radioAllNodes);
            groupRange.Controls.Add(radioSelectedNode);
            groupRange.ImeMode = ImeMode.On;
            groupRange.Location = new Point(72, 135);
            groupRange.Margin = new Padding(4);
            groupRange.Name = "groupRange";
            groupRange.Padding = new Padding(4);
            groupRange.Size = new Size(328, 110);
            groupRange.TabIndex = 7;
            groupRange.TabStop = false;
            groupRange.Text = "查找范围";
            //
            // radioAllNodes
            //
            radioAllNodes.AutoSize = true;
            radioAllNodes.ImeMode = ImeMode.On;
            radioAllNodes.Location = new Point(33, 69);
            radioAllNodes.Margin = new Padding(4);
            radioAllNodes.Name = "radioAllNodes";
            radioAllNodes.Size = new Size(267, 22);
            radioAllNodes.TabIndex = 7;
            radioAllNodes.Text = "在所有节点中查找";
            radioAllNodes.UseVisualStyleBackColor = true;
            //
            // radioSelectedNode
            //
            radioSelectedNode.AutoSize = true;
            radioSelectedNode.Checked = true;
            radioSelectedNode.ImeMode = ImeMode.On;
            radioSelectedNode.Location = new Point(33, 30);
            radioSelectedNode.Margin = new Padding(4);
            radioSelectedNode.Name = "radioSelectedNode";
            radioSelectedNode.Size = new Size(249, 22);
            radioSelectedNode.TabIndex = 6;
            radioSelectedNode.TabStop = true;
            radioSelectedNode.Text = "在选中节点下查找";
            radioSelectedNode.UseVisualStyleBackColor = true;
            //
            // FrmSearch
            //
            AutoScaleDimensions = new SizeF(9F, 18F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(418, 333);
            Controls.Add(groupRange);
            Controls.Add(groupMatch);
            Controls.Add(btnClose);
            Controls.Add(btnSearch);
            Controls.Add(txtInput);
            Controls.Add(labKeyword);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            Icon = (Icon)resources.GetObject("$this.Icon");
            ImeMode = ImeMode.On;
            KeyPreview = true;
            Margin = new Padding(6);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FrmSearch";
            Text = "查找节点";
            KeyDown += new KeyEventHandler(textBox1_KeyDown);
            groupMatch.ResumeLayout(false);
            groupMatch.PerformLayout();
            groupRange.ResumeLayout(false);
            groupRange.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion

        #region Event Handle Delegate

        /// <summary>
        /// 根据选中的节点创建新的节点
        /// </summary>
        public delegate void CreateTreeNodeHandler(TreeNode node, EventArgs e, bool checkPermission, bool userReflash, bool searching);
        #endregion
    }
}
