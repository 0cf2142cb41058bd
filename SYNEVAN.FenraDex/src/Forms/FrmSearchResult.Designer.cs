using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms
{
    public class FrmSearchResult : BaseForm
    {
        public FrmSearchResult(TreeView tv)
        {
            InitializeComponent();
            _treeView = tv;
            _lvResult.DoubleClick += _lvResult_DoubleClick;
        }

        internal void DisplaySearchResult(List<TreeNode> searchResult)
        {
            _lvResult.BeginUpdate();
            _lvResult.Items.Clear();
            foreach (TreeNode node in searchResult)
            {
                ListViewItem item = new ListViewItem(new string[]
                {
                    node.Text, node.FullPath
                });
                item.Tag = node;
                _lvResult.Items.Add(item);
            }

            _lvResult.Sort();
            _lvResult.EndUpdate();
        }

        private void _btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void _lvResult_DoubleClick(object sender, EventArgs e)
        {
            if (_lvResult.SelectedItems.Count > 0)
            {
                _treeView.BeginUpdate();
                ListViewItem selectedItem = _lvResult.SelectedItems[0];
                JumpToNode(selectedItem, _treeView.Nodes);
                List<TreeNode> beyondNodes = GetBeyondNodes();
                CollapseExcludeResult(null, beyondNodes);
                _treeView.EndUpdate();
                _treeView.Focus();
            }
        }

        private void CollapseExcludeResult(TreeNode baseNode, List<TreeNode> beyondNodes)
        {
            TreeNodeCollection nodes = baseNode != null ? baseNode.Nodes : _treeView.Nodes;
            foreach (TreeNode node in nodes)
            {
                if (!beyondNodes.Contains(node))
                {
                    node.Collapse();
                }
                CollapseExcludeResult(node, beyondNodes);
            }
        }

        private List<TreeNode> GetBeyondNodes()
        {
            List<TreeNode> beyondNodes = new List<TreeNode>();
            TreeNode selectedNode = _treeView.SelectedNode;
            for (TreeNode node = selectedNode.Parent; node != null; node = node.Parent)
            {
                beyondNodes.Add(node);
            }

            return beyondNodes;
        }

        private void JumpToNode(ListViewItem item, TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                if (item.Tag == node)
                {
                    for (TreeNode n = node.Parent; n != null; n = n.Parent)
                    {
                        n.Expand();
                    }

                    _treeView.SelectedNode = node;
                    break;
                }

                JumpToNode(item, node.Nodes);
            }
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

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager
                resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmSearchResult));
            this._imageList = new System.Windows.Forms.ImageList(this.components);
            this._pnlButton = new System.Windows.Forms.Panel();
            this._lbSearchResult = new System.Windows.Forms.Label();
            this._btnClose = new System.Windows.Forms.Button();
            this._lvResult = new System.Windows.Forms.ListView();
            this._ch1 = new System.Windows.Forms.ColumnHeader();
            this._ch2 = new System.Windows.Forms.ColumnHeader();
            this._pnlButton.SuspendLayout();
            this.SuspendLayout();
            // 
            // _imageList
            // 
            this._imageList.ImageStream =
                ((System.Windows.Forms.ImageListStreamer) (resources.GetObject("_imageList.ImageStream")));
            this._imageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // _pnlButton
            // 
            this._pnlButton.Controls.Add(this._lbSearchResult);
            this._pnlButton.Controls.Add(this._btnClose);
            this._pnlButton.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._pnlButton.ImeMode = System.Windows.Forms.ImeMode.On;
            this._pnlButton.Location = new System.Drawing.Point(4, 494);
            this._pnlButton.Margin = new System.Windows.Forms.Padding(4);
            this._pnlButton.Name = "_pnlButton";
            this._pnlButton.Size = new System.Drawing.Size(733, 58);
            this._pnlButton.TabIndex = 3;
            // 
            // _lbSearchResult
            // 
            this._lbSearchResult.AutoSize = true;
            this._lbSearchResult.ImeMode = System.Windows.Forms.ImeMode.On;
            this._lbSearchResult.Location = new System.Drawing.Point(14, 22);
            this._lbSearchResult.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this._lbSearchResult.Name = "_lbSearchResult";
            this._lbSearchResult.Size = new System.Drawing.Size(242, 18);
            this._lbSearchResult.TabIndex = 0;
            this._lbSearchResult.Text = "双击查询结果节点，项目树即可跳转到对应节点";
            // 
            // _btnClose
            // 
            this._btnClose.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this._btnClose.Location = new System.Drawing.Point(577, 10);
            this._btnClose.Margin = new System.Windows.Forms.Padding(4);
            this._btnClose.Name = "_btnClose";
            this._btnClose.Size = new System.Drawing.Size(112, 39);
            this._btnClose.TabIndex = 1;
            this._btnClose.Text = "关闭";
            this._btnClose.UseVisualStyleBackColor = true;
            this._btnClose.Click += new System.EventHandler(this._btnClose_Click);
            // 
            // _lvResult
            // 
            this._lvResult.Columns.AddRange(new System.Windows.Forms.ColumnHeader[]
            {
                this._ch1,
                this._ch2
            });
            this._lvResult.Dock = System.Windows.Forms.DockStyle.Fill;
            this._lvResult.FullRowSelect = true;
            this._lvResult.GridLines = true;
            this._lvResult.HideSelection = false;
            this._lvResult.ImeMode = System.Windows.Forms.ImeMode.On;
            this._lvResult.Location = new System.Drawing.Point(4, 4);
            this._lvResult.Margin = new System.Windows.Forms.Padding(4);
            this._lvResult.MultiSelect = false;
            this._lvResult.Name = "_lvResult";
            this._lvResult.Size = new System.Drawing.Size(733, 490);
            this._lvResult.TabIndex = 4;
            this._lvResult.UseCompatibleStateImageBehavior = false;
            this._lvResult.View = System.Windows.Forms.View.Details;
            // 
            // _ch1
            // 
            this._ch1.Text = "文本";
            this._ch1.Width = 150;
            // 
            // _ch2
            // 
            this._ch2.Text = "附属全线标记";
            this._ch2.Width = 320;
            // 
            // FrmSearchResult
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(741, 556);
            this.Controls.Add(this._lvResult);
            this.Controls.Add(this._pnlButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon) (resources.GetObject("$this.Icon")));
            this.ImeMode = System.Windows.Forms.ImeMode.On;
            this.Margin = new System.Windows.Forms.Padding(6);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmSearchResult";
            this.Padding = new System.Windows.Forms.Padding(4);
            this.Text = "搜索结果";
            this._pnlButton.ResumeLayout(false);
            this._pnlButton.PerformLayout();
            this.ResumeLayout(false);
        }

        private TreeView _treeView;

        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.ImageList _imageList;
        private System.Windows.Forms.Panel _pnlButton;
        private System.Windows.Forms.Label _lbSearchResult;
        private System.Windows.Forms.Button _btnClose;
        private System.Windows.Forms.ListView _lvResult;
        private System.Windows.Forms.ColumnHeader _ch1;
        private System.Windows.Forms.ColumnHeader _ch2;

        #endregion
    }
}
