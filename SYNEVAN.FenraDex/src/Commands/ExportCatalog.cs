/*
 * Exports the checked files of the selected catalog to a folder chosen in FrmExportCatalog,
 * keeping each file's sub-folder layout relative to the catalog. The dialog is shown modelessly
 * with the main form as owner, so the export itself runs in its FormClosing handler after Run has
 * returned.
 */
using System;
using System.Windows.Forms;
using SYNEVAN.FenraDex.Forms;
using System.Collections.Generic;
using System.IO;

namespace SYNEVAN.FenraDex.Commands
{
    /// <summary>
    /// 导出图集
    /// </summary>
    public class ExportCatalog : BaseCommand
    {
        #region Overrides of BaseCommand

        public override void Run(object sender)
        {
            ToolStripItem menu = sender as ToolStripItem;
            try
            {
                Form form = BIMDesignPanel.Instance.FindForm();
                if (form != null)
                {
                    form.Activate();//让主窗体是激活的状态
                }
                TreeNode currentNode = BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;
                if (currentNode == null) return;

                BIMDesignPanel.DesignNodeTag tag = currentNode.Tag as BIMDesignPanel.DesignNodeTag;
                // Only catalog nodes can be exported; file nodes return without a message.
                if (tag.CatalogDataRow == null)
                {
                    return;
                }

                var bimFile = new BIMFile(menu.Text);
                string rootPath = BIMDesignPanel.Instance.GetFilePath(currentNode);
                FrmExportCatalog frm = new FrmExportCatalog(currentNode);
                frm.Text = menu.Text;
                // This handler runs after Run has finished, so the outer catch does not cover it;
                // it has its own try and catch for export errors.
                frm.FormClosing += (ss, ee) =>
                {
                    if (frm.DialogResult == DialogResult.OK)
                    {
                        List<TreeNode> filenodes = new List<TreeNode>();
                        BIMHelper.GetCheckedFiles(frm.tvFiles, null, ref filenodes);
                        if (filenodes.Count > 0)
                        {
                            try
                            {
                                using (new Progress(filenodes.Count, "正在导出,请稍后……"))
                                {
                                    foreach (TreeNode node in filenodes)
                                    {
                                        string filepath = BIMDesignPanel.Instance.GetFilePath(node);

                                        // Consider a root of Lib\A and a file at Lib\A\B\c.dwg.
                                        // Replace gives \B\c.dwg, the trimmed directory is B, and
                                        // the file goes to SavePath\B. A file directly in Lib\A
                                        // gives an empty directory and lands in SavePath itself.
                                        string newFilePath = filepath.Replace(rootPath, "");

                                        string dirname = Path.GetDirectoryName(newFilePath).Trim(new char[] { '\\', '/' });
                                        string finaldir = string.IsNullOrEmpty(dirname) ? frm.SavePath : Path.Combine(frm.SavePath, dirname);

                                        ExportFile.DoExportFile(bimFile, filepath, finaldir, false);
                                    }
                                }
                                // Success is reported once, after all files are exported, and
                                // nothing is shown when no file was checked.
                                BIMHelper.ShowMessage("文件导出成功!");
                            }
                            catch (Exception exe)
                            {
                                Log.Write(exe);
                                BIMHelper.ShowMessage("图集导入过程中发生错误：" + exe.Message);
                            }
                        }
                    }
                };
                frm.Show(form);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage(String.Format("{0}过程中发生错误：{1}", menu.Text, ex.Message));
            }
        }
        #endregion

    }
}
