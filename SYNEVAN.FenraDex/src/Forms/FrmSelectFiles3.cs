/*
 * Presents tree nodes as a checked list labelled by full path, all checked at the start, and
 * returns the checked ones in list order through GetSelectedNodes. The select-all box rewrites
 * every item's check state whenever it changes. OK needs no item checked, so the result may be
 * empty.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 勾选要处理的文件节点
    /// </summary>
    public partial class FrmSelectFiles3 : BaseForm
    {
        public FrmSelectFiles3(List<TreeNode> nodes, string okText)
        {
            InitializeComponent();
            btnOK.Text = okText;
            // Widens OK to its caption plus 16 pixels, never below the designer width, then keeps
            // a 6-pixel gap to Cancel; for example, a 120-pixel caption gives width 136 at left
            // 388-136-6=246.
            btnOK.Width = Math.Max(btnOK.Width, TextRenderer.MeasureText(okText, btnOK.Font).Width + 16);
            btnOK.Left = btnCancel.Left - btnOK.Width - 6;
            foreach (TreeNode node in nodes)
                clbFiles.Items.Add(new NodeItem(node), true);
        }

        /// <summary>
        /// 勾选的文件节点
        /// </summary>
        public List<TreeNode> GetSelectedNodes()
        {
            List<TreeNode> nodes = new List<TreeNode>();
            foreach (NodeItem item in clbFiles.CheckedItems)
                nodes.Add(item.Node);
            return nodes;
        }

        private void cbAll_CheckedChanged(object sender, EventArgs e)
        {
            // Unchecking the box also unchecks items the user had checked by hand.
            for (int i = 0; i < clbFiles.Items.Count; i++)
                clbFiles.SetItemChecked(i, cbAll.Checked);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private class NodeItem
        {
            public readonly TreeNode Node;

            public NodeItem(TreeNode node)
            {
                Node = node;
            }

            public override string ToString()
            {
                // The list displays this text, so each item shows the node's full path.
                return Node.FullPath;
            }
        }
    }
}
