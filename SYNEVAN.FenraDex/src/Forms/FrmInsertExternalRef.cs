/*
 * Lets the user pick a project drawing from a tree and attach it to the drawing at m_DwgFilePath
 * as an external reference. The tree is copied from the node the caller passes in, or from the
 * design panel's reference root when that is null. On OK the chosen file is downloaded first if it
 * is not on disk. Position, scale, rotation and the overlay flag are then handed to m_Kit. The
 * dialog closes with OK only when the insertion reports success.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.IO;
using SYNEVAN.FenraDex.CADExt;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 把项目中的图纸作为外部参照挂接到图纸
    /// </summary>
    public partial class FrmInsertExternalRef : BaseForm
    {
        private readonly AutoCADKit m_Kit;
        private readonly string m_DwgFilePath;

        /// <summary>
        /// 挂接构件（否则挂接专业）
        /// </summary>
        public bool IsComponent { get; set; }

        public FrmInsertExternalRef(AutoCADKit kit, string dwgFilePath) : this(kit, dwgFilePath, null)
        {
        }

        /// <param name="refFileNode">要挂接的图纸，为 null 时在目录树中选择</param>
        public FrmInsertExternalRef(AutoCADKit kit, string dwgFilePath, TreeNode refFileNode)
        {
            InitializeComponent();
            m_Kit = kit;
            m_DwgFilePath = dwgFilePath;
            // Starts the scale at 1 so the reference keeps its own size unless the user changes
            // it.
            numScale.Value = 1;
            // Lowers the X and Y minimums so the insertion point can take negative coordinates.
            numX.Minimum = numY.Minimum = -100000000;
            // When both the passed node and the panel's root are null, the tree stays empty and OK
            // can only show the warning.
            TreeNode rootNode = refFileNode ?? BIMDesignPanel.Instance.GetXRefRootNode();
            if (rootNode != null)
            {
                TreeNode newSelectedNode;
                // Fills treeViewFile from rootNode with the ".dwg" argument and selects the node
                // the helper returns.
                BIMHelper.CreateBySelectedNode(this.treeViewFile, rootNode, false, false, false, ".dwg", out newSelectedNode);
                treeViewFile.SelectedNode = newSelectedNode;
                treeViewFile.ExpandAll();
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            TreeNode node = treeViewFile.SelectedNode;
            BIMDesignPanel.DesignNodeTag tag = node == null ? null : node.Tag as BIMDesignPanel.DesignNodeTag;
            // A node without a DesignNodeTag, or whose tag has no FileDataRow, cannot be attached,
            // so the dialog stays open.
            if (tag == null || tag.FileDataRow == null)
            {
                BIMHelper.ShowMessage(this, "请选择要挂接的图纸！");
                return;
            }
            string refFilePath = BIMDesignPanel.Instance.GetFilePath(node);
            if (!File.Exists(refFilePath))
                new BIMFile(this.Text).DownloadDwgFile(refFilePath);
            double[] insertPoint = new double[] { (double)numX.Value, (double)numY.Value, 0 };
            // Converts the degrees the user entered to radians, e.g. 90 becomes π/2 ≈ 1.5708.
            double rotation = (double)numRotation.Value * Math.PI / 180;
            // If the insertion returns false the dialog stays open, so the user can change the
            // values and try again.
            if (m_Kit.InsertExternalReference(m_DwgFilePath, refFilePath, insertPoint, (double)numScale.Value, rotation, cbOverlay.Checked, null))
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
    }
}
