/*
 * Shows a tree of files built from the AutoCADKit's current node and, for the selected file, its
 * signature records in a read-only grid. Call Init after construction and before showing the form;
 * it fills the tree and returns false after a message when there is nothing to view.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 会签文件查看：选中文件的签名信息
    /// </summary>
    public partial class FrmSignSheetFile : BaseForm
    {
        private readonly AutoCADKit m_Kit;

        public FrmSignSheetFile(AutoCADKit kit)
        {
            InitializeComponent();
            m_Kit = kit;
        }

        /// <summary>
        /// 加载目录下的文件，没有文件时返回 false
        /// </summary>
        public bool Init()
        {
            TreeNode newSelectedNode;
            // Any count of zero or below is treated as nothing to view.
            int count = BIMHelper.CreateBySelectedNode(this.treeViewFile, m_Kit.CurrentNode, false, out newSelectedNode);
            if (count <= 0)
            {
                BIMHelper.ShowMessage("没有可查看的会签文件！");
                return false;
            }
            return true;
        }

        private void treeViewFile_AfterSelect(object sender, TreeViewEventArgs e)
        {
            BIMDesignPanel.DesignNodeTag tag = e.Node.Tag as BIMDesignPanel.DesignNodeTag;
            // Nodes without a DesignNodeTag or file row are skipped, and the grid keeps its
            // previous contents.
            if (tag == null || tag.FileDataRow == null)
                return;
            dgvSignInfo.DataSource = SignService.GetPdfSignInfo(tag.GetFileID(), 0);
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
    }
}
