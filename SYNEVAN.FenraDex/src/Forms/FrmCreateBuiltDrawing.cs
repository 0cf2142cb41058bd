/*
 * Fills a checkbox tree from the selected node, limited to .dwg files. On OK it creates a new
 * drawing for each checked file through CreateModifiedDwg.Create, using the typed drawing name. At
 * least one checked file and a non-blank name are both required before any file is processed. A
 * failed file is reported and the loop goes on to the next. An exception is logged and shown, and
 * the form then stays open.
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
    /// 为勾选的图纸生成构造柱图（与生成修改图相同的方式复制出新图纸）
    /// </summary>
    public partial class FrmCreateBuiltDrawing : BaseForm
    {
        public FrmCreateBuiltDrawing(TreeNode selectedNode)
        {
            InitializeComponent();
            TreeNode newSelectedNode;
            BIMHelper.CreateBySelectedNode(this.treeViewFile, selectedNode, false, true, false, ".dwg", out newSelectedNode);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                BIMFile bimfile = new BIMFile(this.Text);
                List<TreeNode> fileNodes = new List<TreeNode>();
                BIMHelper.GetCheckedFiles(this.treeViewFile, null, ref fileNodes);
                if (fileNodes.Count == 0)
                {
                    BIMHelper.ShowMessage("没有选中的文件！");
                    treeViewFile.Focus();
                    return;
                }
                if (this.txtDrawingType.Text.Trim().Length == 0)
                {
                    BIMHelper.ShowMessage("没有输入图纸名称！");
                    txtDrawingType.Focus();
                    return;
                }
                // The progress display is sized to the number of checked files.
                using (Progress progress = new Progress(fileNodes.Count, "正在生成【" + Text + "】文件，请稍候..."))
                {
                    foreach (TreeNode item in fileNodes)
                    {
                        // Next is called once before each file, so the calls match
                        // fileNodes.Count.
                        progress.Next();
                        string strError = null;
                        if (!CreateModifiedDwg.Create(bimfile, item, this.txtDrawingType.Text.Trim(), null, out strError))
                        {
                            progress.Dispose();
                            BIMHelper.ShowMessage(this.Text + "生成过程中出现错误：" + strError);
                        }
                    }
                }
                // The form is brought to the front so the completion message appears with it after
                // the progress display.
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
