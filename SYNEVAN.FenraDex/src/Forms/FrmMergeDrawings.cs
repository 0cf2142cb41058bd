/*
 * Merges checked drawings from the same folder into the current drawing. The constructor lists
 * each DWG sibling of the given node, except the node itself, in the checklist. m_Nodes keeps
 * those nodes in the same order as the list. On OK each checked entry and the target are turned
 * into local paths, and any missing file is downloaded. CadUtility.MergeDrawings then runs under a
 * progress scope with the chosen spacing and direction. Download or merge errors are logged and
 * shown, and the dialog stays open.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.IO;
using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.Commands;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 把同一目录下勾选的图纸合并到当前图纸
    /// </summary>
    public partial class FrmMergeDrawings : BaseForm
    {
        private readonly TreeNode m_FileNode;
        /// <summary>
        /// Item i in clbFiles belongs to m_Nodes[i]; adding to one list without the other would
        /// make checked indices point at the wrong nodes.
        /// </summary>
        private readonly List<TreeNode> m_Nodes = new List<TreeNode>();

        public FrmMergeDrawings(TreeNode fileNode)
        {
            InitializeComponent();
            m_FileNode = fileNode;
            // A node with no parent has no siblings, so the list stays empty and OK only asks the
            // user to check a drawing.
            if (fileNode.Parent != null)
            {
                foreach (TreeNode node in fileNode.Parent.Nodes)
                {
                    if (node == fileNode || !DwgHelper.IsDWGFile(node.Text))
                        continue;
                    m_Nodes.Add(node);
                    clbFiles.Items.Add(node.Text, false);
                }
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (clbFiles.CheckedIndices.Count == 0)
            {
                BIMHelper.ShowMessage(this, "请勾选要合并的图纸！");
                return;
            }
            try
            {
                BIMDesignPanel panel = BIMDesignPanel.Instance;
                BIMFile bimFile = new BIMFile(this.Text);
                List<string> paths = new List<string>();
                foreach (int index in clbFiles.CheckedIndices)
                {
                    string path = panel.GetFilePath(m_Nodes[index]);
                    if (!File.Exists(path))
                        bimFile.DownloadDwgFile(path);
                    paths.Add(path);
                }
                string toDwgFilePath = panel.GetFilePath(m_FileNode);
                if (!File.Exists(toDwgFilePath))
                    bimFile.DownloadDwgFile(toDwgFilePath);
                bool ok;
                using (new Progress("正在合并图纸，请稍候..."))
                {
                    // Direction is passed as 0 for horizontal and 1 for vertical. Spacing comes
                    // straight from numSpacing.
                    ok = CadUtility.MergeDrawings(toDwgFilePath, panel.LocalPrjNameDirectory, paths, (double)numSpacing.Value, rbHorizontal.Checked ? 0 : 1, true, null);
                }
                // Brings this form back to the front after the progress scope closes, before it
                // shows the result message.
                this.Activate();
                // A false result shows a "nothing merged" message, but the dialog still closes
                // with OK.
                BIMHelper.ShowMessage(this, ok ? this.Text + "已完成！" : this.Text + "没有合并任何图纸。");
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage(this, this.Text + "出现错误，错误信息：" + ex.Message);
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
    }
}
