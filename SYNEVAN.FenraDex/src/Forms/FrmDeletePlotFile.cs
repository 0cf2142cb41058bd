/*
 * Lets the user tick files in a tree built from the selected node, enter a reason, and mark each
 * ticked file void through DeletePlotFile.SetFileDeleted. The OK handler checks for ticked files
 * first and a reason second, then steps a progress window once per file. On success the dialog
 * closes with OK; any exception is logged and shown, and the dialog stays open.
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
    /// 作废勾选的图纸：登记原因并在文件名后加作废标记
    /// </summary>
    public partial class FrmDeletePlotFile : BaseForm
    {
        /// <summary>
        /// 作废图纸文件名的后缀
        /// </summary>
        public const string c_DeleteFlag = "-作废";

        public FrmDeletePlotFile(TreeNode selectedNode)
        {
            InitializeComponent();
            TreeNode newSelectedNode;
            // Fills treeViewFile from the node the dialog was opened on. The argument that
            // FrmDownloadPlotFiles fills with an extension list is null here.
            BIMHelper.CreateBySelectedNode(this.treeViewFile, selectedNode, false, true, false, null, out newSelectedNode);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                List<TreeNode> fileNodes = new List<TreeNode>();
                BIMHelper.GetCheckedFiles(this.treeViewFile, null, ref fileNodes);
                if (fileNodes.Count == 0)
                {
                    BIMHelper.ShowMessage("没有选中的文件！");
                    treeViewFile.Focus();
                    return;
                }
                if (this.txtRemark.Text.Trim().Length == 0)
                {
                    BIMHelper.ShowMessage("没有输入作废原因！");
                    txtRemark.Focus();
                    return;
                }
                using (Progress progress = new Progress(fileNodes.Count, "正在作废图纸，请稍候..."))
                {
                    foreach (TreeNode item in fileNodes)
                    {
                        progress.Next();
                        // An exception here stops the loop. Files already handled stay voided and
                        // the rest are left untouched.
                        DeletePlotFile.SetFileDeleted(item, this.txtRemark.Text.Trim());
                    }
                }
                this.Activate();
                BIMHelper.ShowMessage(this, this.Text + "已完成！");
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
