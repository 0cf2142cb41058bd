/*
 * Shows a checkbox copy of the project tree built from the node the dialog was opened on, and
 * creates a modified drawing for each ticked file. Clicking Generate collects the ticked nodes,
 * checks that a drawing name was entered, and then calls CreateModifiedDwg.Create for each node,
 * passing a shared BIMFile and the trimmed name. A progress window counts the files as they are
 * processed. A finished run closes the form with DialogResult.OK, and Close closes it with Cancel.
 */
using static SYNEVAN.FenraDex.Forms.BIMDesignPanel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.Commands;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// Dialog that lets the user tick drawing files in a copy of the project tree, enter a drawing
    /// name, and create a modified drawing for each ticked file.
    /// </summary>
    public class FrmCreateModifiedDwg : BaseForm
    {
        /// <summary>
        /// Holds the node passed to the constructor, which is the root that the tree copy is built
        /// from.
        /// </summary>
        private TreeNode m_mainmenu = null;
        /// <summary>
        /// Filled through the out argument of CreateBySelectedNode when the tree copy is built.
        /// </summary>
        private TreeNode m_treeMainMenu = null;
        /// <summary>
        /// Refilled with the ticked nodes on every Generate click.
        /// </summary>
        private List<TreeNode> m_selNodes = null;
        private IContainer components = null;
        private Panel panel_bottom;
        private Button btnCancel;
        private Button btnOk;
        private GroupBox groupBox1;
        private TextBox txtDrawingType;
        private GroupBox groupBox2;
        private TreeView treeViewFile;

        public FrmCreateModifiedDwg(TreeNode selectedNode)
        {
            m_mainmenu = null;
            this.m_treeMainMenu = null;
            this.m_selNodes = null;
            this.components = null;
            this.InitializeComponent();
            this.m_mainmenu = selectedNode;
            // The tag is not null-checked, so the selected node must carry a DesignNodeTag.
            DesignNodeTag tag = selectedNode.Tag as DesignNodeTag;
            // A file ID above zero means the selected node already has a server record, which
            // changes how the tree copy is built.
            bool bExistServer = tag.GetFileID() > 0;
            // The copy is added to treeViewFile, and the check boxes that the user ticks are on
            // these copied nodes.
            BIMHelper.CreateBySelectedNode(this.treeViewFile, selectedNode, false, bExistServer, false, null, out this.m_treeMainMenu);
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                // The form title is passed in, so the same title appears in the progress text and
                // in every message.
                BIMFile bimfile = new BIMFile(this.Text);
                // The ticked nodes are written into m_selNodes, which starts as null.
                BIMHelper.GetCheckedFiles(this.treeViewFile, null, ref this.m_selNodes);
                // Nothing is generated unless at least one file is ticked and the name is not
                // blank.
                if (this.m_selNodes.Count == 0)
                {
                    BIMHelper.ShowMessage("没有选中的文件目录！");
                    treeViewFile.Focus();
                    return;
                }
                if (this.txtDrawingType.Text.Trim().Length == 0)
                {
                    BIMHelper.ShowMessage("没有输入图纸名称！");
                    txtDrawingType.Focus();
                    return;
                }
                using (Progress progress = new Progress(this.m_selNodes.Count, "正在生成【" + Text + "】文件，请稍候..."))
                {
                    // Every ticked node gets the same name, because it is read again on each pass;
                    // Trim removes line breaks from the multiline box only at the ends.
                    foreach (TreeNode item in this.m_selNodes)
                    {
                        // Next is called before each file is processed, so three ticked files
                        // advance the progress window three times.
                        progress.Next();
                        string strError = null;
                        bool ret = CreateModifiedDwg.Create(bimfile, item, this.txtDrawingType.Text.Trim(), null, out strError);
                        // A failed file closes the progress window and reports the error, but the
                        // loop goes on to the next file and the final completion message still
                        // appears.
                        if (!ret)
                        {
                            progress.Dispose();
                            BIMHelper.ShowMessage(this.Text + "生成过程中出现错误：" + strError);
                        }
                    }
                }
                // Focus comes back to this form before the completion message, because the
                // progress window was in front.
                this.Activate();
                BIMHelper.ShowMessage(this, this.Text + "已完成！");
                // Setting OK tells the caller of ShowDialog that the run finished.
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (Exception ex)
            {
                // An exception in any file ends the loop, but files already created are kept; the
                // form stays open and no DialogResult is set.
                Log.Write(ex);
                BIMHelper.ShowMessage(this, this.Text + "出现错误，错误信息：" + ex.Message);
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The tree is docked 375 pixels wide on the left, the name box fills the rest, and the
        /// buttons sit in a bottom panel; Generate has tab index 0.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FrmCreateModifiedDwg));
            this.panel_bottom = new Panel();
            this.btnCancel = new Button();
            this.btnOk = new Button();
            this.groupBox1 = new GroupBox();
            this.txtDrawingType = new TextBox();
            this.groupBox2 = new GroupBox();
            this.treeViewFile = new TreeView();
            this.panel_bottom.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            base.SuspendLayout();
            this.panel_bottom.Controls.Add(this.btnCancel);
            this.panel_bottom.Controls.Add(this.btnOk);
            this.panel_bottom.Dock = DockStyle.Bottom;
            this.panel_bottom.Location = new Point(0, 488);
            this.panel_bottom.Margin = new Padding(4, 4, 4, 4);
            this.panel_bottom.Name = "panel_bottom";
            this.panel_bottom.Size = new Size(1116, 68);
            this.panel_bottom.TabIndex = 4;
            this.btnCancel.Location = new Point(594, 15);
            this.btnCancel.Margin = new Padding(4, 4, 4, 4);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(112, 39);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "关闭(&C)";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            this.btnOk.Location = new Point(416, 15);
            this.btnOk.Margin = new Padding(4, 4, 4, 4);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new Size(112, 39);
            this.btnOk.TabIndex = 0;
            this.btnOk.Text = "生成(&G)";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new EventHandler(this.btnOk_Click);
            this.groupBox1.Controls.Add(this.txtDrawingType);
            this.groupBox1.Dock = DockStyle.Fill;
            this.groupBox1.Location = new Point(375, 0);
            this.groupBox1.Margin = new Padding(4, 4, 4, 4);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new Padding(4, 4, 4, 4);
            this.groupBox1.Size = new Size(741, 488);
            this.groupBox1.TabIndex = 5;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "图纸名称";
            this.txtDrawingType.Dock = DockStyle.Fill;
            this.txtDrawingType.ImeMode = ImeMode.On;
            this.txtDrawingType.Location = new Point(4, 25);
            this.txtDrawingType.Margin = new Padding(4, 4, 4, 4);
            this.txtDrawingType.Multiline = true;
            this.txtDrawingType.Name = "txtDrawingType";
            this.txtDrawingType.ScrollBars = ScrollBars.Both;
            this.txtDrawingType.Size = new Size(733, 459);
            this.txtDrawingType.TabIndex = 4;
            this.groupBox2.Controls.Add(this.treeViewFile);
            this.groupBox2.Dock = DockStyle.Left;
            this.groupBox2.Location = new Point(0, 0);
            this.groupBox2.Margin = new Padding(4, 4, 4, 4);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Padding = new Padding(4, 4, 4, 4);
            this.groupBox2.Size = new Size(375, 488);
            this.groupBox2.TabIndex = 6;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "修改底图文件(集成设计时DWF文档的目录)";
            this.treeViewFile.CheckBoxes = true;
            this.treeViewFile.Dock = DockStyle.Fill;
            this.treeViewFile.Location = new Point(4, 25);
            this.treeViewFile.Margin = new Padding(4, 4, 4, 4);
            this.treeViewFile.Name = "treeViewFile";
            this.treeViewFile.Size = new Size(367, 459);
            this.treeViewFile.TabIndex = 0;
            base.AutoScaleDimensions = new SizeF(9f, 18f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(1116, 556);
            base.Controls.Add(this.groupBox1);
            base.Controls.Add(this.groupBox2);
            base.Controls.Add(this.panel_bottom);
            base.FormBorderStyle = FormBorderStyle.FixedSingle;
            base.Icon = (Icon)resources.GetObject("$this.Icon");
            base.Margin = new Padding(6, 6, 6, 6);
            base.MaximizeBox = false;
            base.Name = "FrmCreateModifiedDwg";
            this.Text = "生成修改后的图纸目录";
            this.panel_bottom.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            base.ResumeLayout(false);
        }
    }
}
