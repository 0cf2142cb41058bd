/*
 * Implements a dialog that copies documents checked in a source tree into a single catalog node
 * checked in a target tree. The constructor fills both trees from the AutoCAD kit's current node
 * and its work-area root. The target tree's check handlers keep at most one allowed catalog in
 * toNode. On OK, the checked source nodes are gathered into fromNodes, validated, and passed one
 * at a time to CopyFile, which shares an overwrite flag across the loop. After every copy
 * succeeds, the matching design-panel node is refreshed and the dialog closes.
 */
using System;
using System.Windows.Forms;

using autodesk = Autodesk.AutoCAD;
using SYNEVAN.FenraDex.CADExt;
using Newtonsoft.Json;
using System.IO;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors;
using System.Collections.Generic;

namespace SYNEVAN.FenraDex.Forms
{
    public class FrmCopyFiles : BaseForm
    {
        private System.ComponentModel.IContainer components;
        private Panel panel4;
        private Panel panel3;
        private Panel panel1;
        private Button btnCancel;
        private Button btnOK;
        private GroupBox gboxTo;
        private GroupBox gboxFrom;
        private TreeView treeToProject;
        private TreeView treeFromProject;

        /// <summary>
        /// Refilled by OnOK from the checked nodes of treeFromProject each time OK is pressed.
        /// </summary>
        List<TreeNode> fromNodes;
        AutoCADKit cadKit;
        TreeNode rootNode;
        /// <summary>
        /// The one checked target catalog, or null when nothing is checked; kept in sync by
        /// OnTreeToProjectAfterCheck.
        /// </summary>
        TreeNode toNode;
        TreeNode curProjectNode;

        /// <summary>
        /// Reads a configured list of allowed category IDs. An empty or missing setting allows
        /// every node. Otherwise the node's CategoryID must occur somewhere in that string, because
        /// the test is a substring search and not a match on separate entries.
        /// </summary>
        bool CheckIsCanCopyFile(TreeNode curNode)
        {
            bool result = true;
            string canCopyToTypeIDs = BIMConfig.GetBIMValue("可复制到的类型IDs");
            if (!string.IsNullOrEmpty(canCopyToTypeIDs))
            {
                BIMDesignPanel.DesignNodeTag toNodeTag = curNode.Tag as BIMDesignPanel.DesignNodeTag;
                string toTypeID = toNodeTag.CatalogDataRow["CategoryID"].ToString();
                if (canCopyToTypeIDs.IndexOf(toTypeID) < 0)
                {
                    result = false;
                }
            }
            return result;
        }
        //确定
        void OnOK(object sender, EventArgs e)
        {
            // fromNodes is passed by ref so the helper can fill the list that is checked just
            // below.
            BIMHelper.GetCheckedFiles(this.treeFromProject, null, ref fromNodes);
            //验证
            if (fromNodes.Count == 0)
            {
                BIMHelper.ShowMessage("请选择要复制的文档。");
                this.treeFromProject.Focus();
                return;
            }
            if (toNode == null)
            {
                BIMHelper.ShowMessage("请选择复制的目标位置。");
                this.treeToProject.Focus();
                return;
            }
            bool canCopyTo = CheckIsCanCopyFile(toNode);
            if (!canCopyTo)
            {
                BIMHelper.ShowMessage($"所选的目标位置“{toNode.Text}”，文档类型不匹配，不能复制到目标。");
                this.treeToProject.Focus();
                return;
            }
            //验证结束
            bool overwrite = false;
            BIMFile bimFile = new BIMFile(this.Text);
            foreach (TreeNode fromNode in fromNodes)
            {
                bool success = CopyFile(bimFile, fromNode, toNode, ref overwrite,false);
                if (!success)
                {
                    // Stops at the first failed file; files copied before it stay copied, and the
                    // dialog stays open.
                    return;
                }
            }
            BIMHelper.ShowMessage("复制完成。");
            // The refresh happens once here, after all copies, which is why CopyFile is called
            // with refreshCatalog false.
            string ftppath = BIMDesignPanel.Instance.GetFtpPath(toNode);
            var designRootNode = BIMDesignPanel.Instance.GetTreeNodeByPath(ftppath);
            if (designRootNode != null)
                BIMDesignPanel.Instance.ReflashNode(designRootNode);
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Returns false if the target is open in CAD, if the user declines a replacement, or if
        /// the upload fails. fromPhysicalDir holds the target catalog's folder, not the source
        /// folder.
        /// </summary>
        internal static bool CopyFile(BIMFile bimFile,TreeNode fileNode,TreeNode toCatalog,ref bool overwrite,bool refreshCatalog)
        {
            bool success = false;
            string propInfo = null;
            string token = null;

            string fileExt = Path.GetExtension(fileNode.Text);
            var fileTag = fileNode.Tag as BIMDesignPanel.DesignNodeTag;
            int fileID = fileTag.GetFileID();
            var bimDesign = BIMDesignPanel.Instance;

            string projectNameDir = bimDesign.PrjNameDirectory;
            string fromPhysicalDir = bimDesign.GetFilePath(toCatalog);
            string formFilePath = bimDesign.GetFilePath(fileNode);
            // A source missing on disk is downloaded first; fileID is passed by ref to that call.
            if (!File.Exists(formFilePath))
                bimFile.DownloadDwgFile(formFilePath, ref fileID);
            string toFilePath = Path.Combine(fromPhysicalDir, fileNode.Text);
            bool isOpened = CadUtility.IsDocumentOpen(toFilePath);
            if (isOpened)
            {
                BIMHelper.ShowMessage($"目标文档“{fileNode.Text}”已经打开，不能复制，请先关闭后再操作。");
                return false;
            }
            if (!overwrite)
            {
                if (File.Exists(toFilePath))
                {
                    var ret = BIMHelper.ShowQuestion($"已存在文档“{fileNode.Text}”。\r\n你确定替换吗？");
                    if (ret != DialogResult.Yes)
                    {
                        return false;
                    }
                    overwrite = true;
                }
            }

            bool isdwgFile = BIMHelper.IsDWGFile(formFilePath);
            // The step count matches the Next calls below: four for DWG files (copy, reference
            // update, property read, upload) and two otherwise.
            using (Progress p = new Progress(isdwgFile ? 4 : 2, $"正在复制文档“{fileNode.Text}” ..."))
            {
                p.Next();
                FileService.CopyFile(formFilePath, toFilePath,true);
                var parentNode = fileNode.Parent;
                if (isdwgFile)
                {
                    p.Next();
                    CadUtility.UpdateExtRefPathAfterCopy(toFilePath, formFilePath, projectNameDir,true,false);
                    p.Next();
                    // token is passed by ref here and again to the upload; on failure it carries
                    // the error text shown to the user.
                    propInfo = DataUtility.GetPropertyInfo(fileID, ref token);
                }
                p.Next();
                // Non-DWG files are uploaded as well, with propInfo left null.
                success = bimFile.UploadDwgFile(toFilePath, propInfo, ref token);
            }
            if (success)
            {
                // Refreshes only when the target node belongs to the design panel's own catalog
                // tree, not to this dialog's tree.
                if (refreshCatalog && toCatalog.TreeView==bimDesign.CatalogTreeView)
                {
                    bimDesign.ReflashNode(toCatalog);
                }
            }
            else
            {
                BIMHelper.ShowMessage($"文档“{fileNode.Text}”,上传失败。错误信息：{token}");
            }
            return success;
        }
        //取消
        void OnCancel(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
        //检查能否复制到目标位置
        void OnTreeToProjectBeforeCheck(object sender, TreeViewCancelEventArgs e)
        {
            // Cancelling stops disallowed catalogs from being checked at all.
            bool canCopyTo = CheckIsCanCopyFile(e.Node);
            if (!canCopyTo)
            {
                e.Cancel = true;
            }
        }
        //选择目标位置
        void OnTreeToProjectAfterCheck(object sender, TreeViewEventArgs e)
        {
            // Works like a radio choice. Unchecking the previous node raises this handler again
            // with Checked false, which sets toNode to null, so the assignment to e.Node must come
            // after that line.
            if (e.Node.Checked)
            {
                if (toNode == e.Node)
                    return;
                if (toNode != null)
                    toNode.Checked = false;
                toNode = e.Node;
            }
            else
            {
                toNode = null;
            }
        }
        /// <summary>
        /// 清理资源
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

        public FrmCopyFiles(AutoCADKit kit)
        {
            InitializeComponent();
            cadKit = kit;
            fromNodes = new List<TreeNode>();
            TreeNode newSelectedNode;
            BIMHelper.CreateBySelectedNode(treeFromProject, kit.CurrentNode, false, true, false, null, out newSelectedNode);
            // If no work-area root is found, the target tree stays empty and OnOK reports that no
            // target was chosen.
            rootNode = BIMDesignPanel.Instance.GetWorkAreaRootNode(kit.CurrentNode);
            if (rootNode != null)
            {
                BIMHelper.CreateCatalogBySelectedNode(treeToProject, rootNode, out curProjectNode);
            }
        }

        /// <summary>
        /// 设计器支持所需的方法
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmCopyFiles));
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.panel3 = new System.Windows.Forms.Panel();
            this.gboxTo = new System.Windows.Forms.GroupBox();
            this.treeToProject = new System.Windows.Forms.TreeView();
            this.panel4 = new System.Windows.Forms.Panel();
            this.gboxFrom = new System.Windows.Forms.GroupBox();
            this.treeFromProject = new System.Windows.Forms.TreeView();
            this.panel1.SuspendLayout();
            this.panel3.SuspendLayout();
            this.gboxTo.SuspendLayout();
            this.panel4.SuspendLayout();
            this.gboxFrom.SuspendLayout();
            this.SuspendLayout();

            this.panel1.Controls.Add(this.btnCancel);
            this.panel1.Controls.Add(this.btnOK);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.ImeMode = System.Windows.Forms.ImeMode.On;
            this.panel1.Location = new System.Drawing.Point(0, 668);
            this.panel1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(1110, 56);
            this.panel1.TabIndex = 0;
            this.btnCancel.ImeMode = System.Windows.Forms.ImeMode.On;
            this.btnCancel.Location = new System.Drawing.Point(586, 9);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(112, 39);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "取消";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.OnCancel);
            this.btnOK.ImeMode = System.Windows.Forms.ImeMode.On;
            this.btnOK.Location = new System.Drawing.Point(406, 9);
            this.btnOK.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(112, 39);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "确定";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.OnOK);

            this.panel3.Controls.Add(this.gboxTo);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel3.ImeMode = System.Windows.Forms.ImeMode.On;
            this.panel3.Location = new System.Drawing.Point(556, 0);
            this.panel3.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(554, 668);
            this.panel3.TabIndex = 1;
            this.gboxTo.Controls.Add(this.treeToProject);
            this.gboxTo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gboxTo.ImeMode = System.Windows.Forms.ImeMode.On;
            this.gboxTo.Location = new System.Drawing.Point(0, 0);
            this.gboxTo.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.gboxTo.Name = "gboxTo";
            this.gboxTo.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.gboxTo.Size = new System.Drawing.Size(554, 668);
            this.gboxTo.TabIndex = 1;
            this.gboxTo.TabStop = false;
            this.gboxTo.Text = "目标位置";
            this.treeToProject.CheckBoxes = true;
            this.treeToProject.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeToProject.FullRowSelect = true;
            this.treeToProject.HideSelection = false;
            this.treeToProject.ImeMode = System.Windows.Forms.ImeMode.On;
            this.treeToProject.Location = new System.Drawing.Point(4, 25);
            this.treeToProject.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.treeToProject.Name = "treeToProject";
            this.treeToProject.Size = new System.Drawing.Size(546, 639);
            this.treeToProject.TabIndex = 1;
            this.treeToProject.Tag = "";
            this.treeToProject.BeforeCheck += new System.Windows.Forms.TreeViewCancelEventHandler(this.OnTreeToProjectBeforeCheck);
            this.treeToProject.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.OnTreeToProjectAfterCheck);

            this.panel4.Controls.Add(this.gboxFrom);
            this.panel4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel4.ImeMode = System.Windows.Forms.ImeMode.On;
            this.panel4.Location = new System.Drawing.Point(0, 0);
            this.panel4.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(556, 668);
            this.panel4.TabIndex = 2;
            this.gboxFrom.Controls.Add(this.treeFromProject);
            this.gboxFrom.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gboxFrom.ImeMode = System.Windows.Forms.ImeMode.On;
            this.gboxFrom.Location = new System.Drawing.Point(0, 0);
            this.gboxFrom.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.gboxFrom.Name = "gboxFrom";
            this.gboxFrom.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.gboxFrom.Size = new System.Drawing.Size(556, 668);
            this.gboxFrom.TabIndex = 0;
            this.gboxFrom.TabStop = false;
            this.gboxFrom.Text = "源文档";
            this.treeFromProject.CheckBoxes = true;
            this.treeFromProject.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeFromProject.FullRowSelect = true;
            this.treeFromProject.HideSelection = false;
            this.treeFromProject.ImeMode = System.Windows.Forms.ImeMode.On;
            this.treeFromProject.Location = new System.Drawing.Point(4, 25);
            this.treeFromProject.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.treeFromProject.Name = "treeFromProject";
            this.treeFromProject.Size = new System.Drawing.Size(548, 639);
            this.treeFromProject.TabIndex = 1;
            this.treeFromProject.Tag = "";
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1110, 724);
            this.Controls.Add(this.panel4);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.ImeMode = System.Windows.Forms.ImeMode.On;
            this.Margin = new System.Windows.Forms.Padding(6, 6, 6, 6);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmCopyFiles";
            this.Text = "复制文档";
            this.panel1.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.gboxTo.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            this.gboxFrom.ResumeLayout(false);
            this.ResumeLayout(false);

        }


        #endregion
    }
}
