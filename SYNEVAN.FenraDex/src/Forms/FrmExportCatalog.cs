/*
 * Shows a copy of a catalog tree, with every node checked, so the user can uncheck branches and
 * choose a folder to export to. The constructor clones the given node, checks the whole copy and
 * expands its root. A check the user makes then spreads to all descendants through the AfterCheck
 * handler. OK closes with DialogResult.OK only once SavePath is non-empty.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 导出目录下勾选的文件
    /// </summary>
    public partial class FrmExportCatalog : BaseForm
    {
        public FrmExportCatalog(TreeNode catalogNode)
        {
            InitializeComponent();
            // Clone copies the node and its whole subtree, so check changes here leave the
            // caller's tree untouched. It also lets the root join this TreeView even though the
            // original already belongs to another tree.
            TreeNode root = (TreeNode)catalogNode.Clone();
            tvFiles.Nodes.Add(root);
            root.Checked = true;
            // Setting Checked in code raises AfterCheck with Action Unknown, which the handler
            // ignores, so the descendants have to be checked explicitly here.
            SetChildChecked(root, true);
            root.Expand();
        }

        /// <summary>
        /// 导出目录
        /// </summary>
        public string SavePath
        {
            get { return txtPath.Text; }
        }

        /// <summary>
        /// Walks the subtree depth-first and sets every descendant to check; the node passed in
        /// keeps its own state.
        /// </summary>
        private static void SetChildChecked(TreeNode node, bool check)
        {
            foreach (TreeNode child in node.Nodes)
            {
                child.Checked = check;
                SetChildChecked(child, check);
            }
        }

        private void tvFiles_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Changes made in code, including each assignment inside SetChildChecked, arrive with
            // Action Unknown. Skipping them stops every child from walking its own subtree again.
            if (e.Action != TreeViewAction.Unknown)
                SetChildChecked(e.Node, e.Node.Checked);
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dlg = new FolderBrowserDialog())
            {
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    txtPath.Text = dlg.SelectedPath;
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Only emptiness is tested; whether the folder exists is not checked here.
            if (string.IsNullOrEmpty(SavePath))
            {
                BIMHelper.ShowMessage(this, "请选择导出目录！");
                return;
            }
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
