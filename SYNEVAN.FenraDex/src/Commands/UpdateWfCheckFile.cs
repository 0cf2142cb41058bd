/*
 * Replaces the annotated drawing of every work item in the selected file's review workflow, after
 * the user confirms. The file must appear in GetProcessFiles. It is then saved, either through
 * RemoveECheckLayers or, when that returns false, through CadUtility.Save, and any save error
 * aborts with a message. Next, the file is uploaded as a zip or as itself depending on
 * CheckWillZIPFiles, and a thumbnail is uploaded. Each work item's attachment record is then
 * updated with the new URL, file name, version, abstract and thumbnail. Saving comes before
 * uploading so that the uploaded copy holds the current drawing.
 */
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.Forms;
using static SYNEVAN.FenraDex.Forms.BIMDesignPanel;

namespace SYNEVAN.FenraDex.Commands
{
    /// <summary>
    /// 替换批注文件
    /// </summary>
    public class UpdateWfCheckFile : BaseCommand
    {
        public override void Run(object sender)
        {
            if (StopUsingMode.StartCheck("12ec164f33aa41068a336b83dd8bae3a")) return; // 停用模式
            base.Run(sender);
            ToolStripItem toolStrip = sender as ToolStripItem;
            DialogResult ret = BIMHelper.ShowQuestion("是否确定替换当前图纸文件？（替换图纸会同时保存图纸）");
            if (ret == DialogResult.Yes)
            {
                // 获取选择的节点信息
                TreeNode currNode = SelectedNode;
                DesignNodeTag tag = currNode.Tag as DesignNodeTag;
                int fileid = tag.GetFileID();
                // 查找方案对应流程实例
                DataSet result = DataUtility.GetProcessFiles(fileid, true);
                if (result.Tables[0].Rows.Count == 0)
                {
                    BIMHelper.ShowMessage("当前文件未存在于校审流程中，无法进行替换操作。");
                    return;
                }
                // 获取文件相关信息
                string remoteUrl = null;
                string remoteFilename = null;
                string remoteFilename2 = null;
                BIMFile bimFile = new BIMFile(toolStrip.Text);
                string localfile = BIMDesignPanel.Instance.GetFilePath(currNode);
                // SaveDocument
                try
                {
                    if (!ECheckPoint.RemoveECheckLayers(localfile, true))
                    {
                        CadUtility.Save(localfile);
                    }
                }
                catch (Exception e)
                {
                    BIMHelper.ShowMessage("保存文件时发生错误，请重试。如果仍旧出现该情况，请与系统管理员联系。错误信息：" + e.Message);
                    return;
                }
                bool willZip = BIMHelper.CheckWillZIPFiles(localfile, null);
                if (willZip)
                {
                    using (Progress progress = new Progress(bimFile.UploadStep, "正在设置数据..."))
                    {
                        // 进行文件打包
                        remoteUrl = BIMHelper.ExportAndUploadZipFile(bimFile, progress, localfile, out remoteFilename);
                    }
                }
                else
                {
                    using (Progress progress = new Progress(bimFile.UploadStep, "正在设置数据..."))
                    {
                        // For the plain upload, remoteFilename is set to the local file name
                        // before Upload runs. remoteFilename2 receives Upload's name output, but
                        // only remoteFilename is written to the work items.
                        remoteFilename = Path.GetFileName(localfile);
                        bimFile.Upload(progress, localfile, ref remoteUrl, ref remoteFilename2);
                    }
                }
                // 上传生成图纸缩略图
                string picUrl = bimFile.UploadDWGViewPic(localfile);
                // 操作数据库重新提交文件
                using (Progress progress = new Progress("正在保存数据..."))
                {
                    // versionNo starts at -1 and is filled by GetFileAbstract. The abstract and
                    // version are read once and reused for every work item.
                    int versionNo = -1;
                    string fileabstract = DataUtility.GetFileAbstract(fileid, ref versionNo); // 获取文件摘要和版本

                    foreach (DataRow row in result.Tables[0].Rows)    // 遍历流程实例所有工作项记录
                    {
                        string col_cfg_File_id = null;
                        int workitemid = Convert.ToInt32(row["workitemid"]);
                        // The earlier plot attachment id is looked up for each work item with the
                        // same file id and passed to UpdateZipAffixID along with the new upload
                        // URL.
                        string oldOutputAffixId = DataUtility.GetPlotAffixid(fileid, ref col_cfg_File_id);  // 获取打图附件
                        DataUtility.UpdateZipAffixID(workitemid, remoteUrl, oldOutputAffixId, versionNo, fileabstract, picUrl, null, null, remoteFilename);	// 更新原附件
                    }
                }
                BIMHelper.ShowMessage("替换文件操作成功。");
            }
        }
    }
}
