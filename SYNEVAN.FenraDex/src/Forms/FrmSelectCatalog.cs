/*
 * Lets the user pick one catalog node from a copy of a given tree. The constructor builds that
 * copy through CopyCatalogNode, and each copied node's Tag points back at its source node. On OK,
 * SelectedNode maps the chosen copy to that source node, asks for confirmation if ConfirmMsgFormat
 * is set, and stores the node so callers can read it after the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 在目录树中选择一个目录
    /// </summary>
    public partial class FrmSelectCatalog : BaseForm
    {
        private readonly List<string> m_Filter;
        private TreeNode m_Selected; // kept at OK: under Mono a closed window's tree has no selection

        /// <summary>
        /// 确认提示，后接所选目录的路径；为空时不提示
        /// </summary>
        public string ConfirmMsgFormat { get; set; }

        /// <summary>
        /// 选中的（原目录树中的）节点
        /// </summary>
        public TreeNode SelectedNode
        {
            // The node stored at OK wins; before that, the live selection's Tag is unwrapped, so
            // callers get the source node rather than the copy.
            get { return m_Selected ?? (tvCatalogs.SelectedNode == null ? null : tvCatalogs.SelectedNode.Tag as TreeNode); }
        }

        /// <param name="rootNode">可选目录的根节点</param>
        /// <param name="itemName">选择的对象名称</param>
        /// <param name="filter">不可选的节点路径（FullPath）</param>
        public FrmSelectCatalog(TreeNode rootNode, string itemName, List<string> filter)
        {
            InitializeComponent();
            m_Filter = filter ?? new List<string>();
            labTip.Text = "请选择" + itemName + "：";
            TreeNode root = CopyCatalogNode(rootNode);
            // Null when the root itself is filtered out, leaving the tree empty so OK can only
            // report that nothing is selected.
            if (root != null)
            {
                tvCatalogs.Nodes.Add(root);
                root.Expand();
            }
        }

        private TreeNode CopyCatalogNode(TreeNode node)
        {
            // The match is against the source node's FullPath exactly, and dropping a node drops
            // its whole subtree.
            if (m_Filter.Contains(node.FullPath))
                return null;
            BIMDesignPanel.DesignNodeTag tag = node.Tag as BIMDesignPanel.DesignNodeTag;
            // Untagged nodes are kept; only tagged nodes without a catalog row are excluded, with
            // their subtree.
            if (tag != null && tag.CatalogDataRow == null)
                return null;
            TreeNode copy = new TreeNode(node.Text);
            copy.Tag = node;
            foreach (TreeNode child in node.Nodes)
            {
                TreeNode childCopy = CopyCatalogNode(child);
                if (childCopy != null)
                    copy.Nodes.Add(childCopy);
            }
            return copy;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            TreeNode node = SelectedNode;
            if (node == null)
            {
                BIMHelper.ShowMessage(this, labTip.Text.TrimEnd('：'));
                return;
            }
            // When a confirmation is asked, any answer but Yes keeps the dialog open and stores
            // nothing.
            if (!string.IsNullOrEmpty(ConfirmMsgFormat) && BIMHelper.ShowQuestion(this, ConfirmMsgFormat + node.FullPath) != DialogResult.Yes)
                return;
            m_Selected = node;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
    }
}
