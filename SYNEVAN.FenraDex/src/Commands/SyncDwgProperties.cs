/*
 * Updates drawing title-block properties for one drawing or for several drawings chosen from the
 * catalog tree. Run branches on the selected node's tag: a catalog node opens a non-modal file
 * picker whose closing handler does the work, while a file node is processed at once. Before
 * processing, files that the current user has not locked and that are not at the latest version
 * can be downloaded, which closes and overwrites the local copy. DoRun then opens each file and
 * runs DwgProperties. The first existing file is handled interactively, its chosen property set is
 * reused for the rest through shared fields, and the last file reports the outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Commands
{
    /// <summary>
    /// 同步图纸的属性信息
    /// </summary>
    public class SyncDwgProperties : BaseCommand
    {
        /// <summary>
        /// _Result and _ErrorMessage hold the outcome of the most recent DoRun only; the final
        /// message uses whatever the last processed file left here.
        /// </summary>
        bool _Result = false;
        string _ErrorMessage = null;
        /// <summary>
        /// _BatchUpdateDwgBlock_Properties holds the property set captured by the DwgProperties
        /// event handlers, and _BatchPropertiesAsked records whether the interactive step has
        /// already run in this batch.
        /// </summary>
        string _BatchUpdateDwgBlock_Properties = null;
        bool _BatchPropertiesAsked = false;

        public override void Run(object sender)
        {
            //获取点击菜单的文本
            ToolStripItem toolItem = sender as ToolStripItem;
            try
            {
                //获取选择的图纸名称
                TreeNode selectedNode = BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;
                if (selectedNode == null)
                    return;

                // One BIMFile for the current project serves all downloads in this run.
                BIMFile bimFile = new BIMFile(BIMHelper.GetCurrentProjectGuid());
                //获取选择的图纸的Tag信息
                BIMDesignPanel.DesignNodeTag treeNodeTag = selectedNode.Tag as BIMDesignPanel.DesignNodeTag;
                //如果是分类树
                if (treeNodeTag.CatalogDataRow != null)
                {
                    // frm3 is shown non-modally, so Run returns at once and the work happens in
                    // the FormClosing handler, and only when the dialog result is OK with at least
                    // one checked node.
                    FrmUserSelectFiles frm3 = new FrmUserSelectFiles(selectedNode, true, false, null);
                    frm3.NoCheckedMessage = "没有进行检查的任务。";
                    frm3.Text = toolItem.Text;
                    frm3.FormClosing += new FormClosingEventHandler(
                        delegate(Object ss, FormClosingEventArgs ee)
                        {
                            if (frm3.DialogResult == DialogResult.OK)
                            {
                                List<TreeNode> nodes = frm3.GetCheckedNodes();
                                if (nodes != null && nodes.Count > 0)
                                {
                                    // Cancelling this confirmation stops the batch before any
                                    // download or update.
                                    DialogResult dialogResult = BIMHelper.ShowQuestion("检查前将会下载最新版本的文件，请现再清空待下载区的文件，再执行检查操作。\r\n是否继续检查？", "提示", MessageBoxButtons.OKCancel);
                                    if (dialogResult == DialogResult.Cancel)
                                    {
                                        return;
                                    }

                                    List<TreeNode> notLatestVersionNodes = new List<TreeNode>();
                                    // Version checks happen only in local disk mode; otherwise the
                                    // list stays empty and no download is offered.
                                    if (BIMHelper.IsLocalDiskMode)
                                    {
                                        //可能会存在部分文件被借出的情况
                                        foreach (TreeNode treeNode in nodes)
                                        {
                                            //利用签出和版本判断包含了对文件删除的判断
                                            if (!BIMHelper.CheckIsFileLockedByCurrentUser(treeNode) &&
                                                !BIMHelper.CheckIsLatestVersion(treeNode, false))
                                            {
                                                notLatestVersionNodes.Add(treeNode);
                                            }
                                        }
                                    }

                                    if (notLatestVersionNodes.Count > 0)
                                    {
                                        // The user picks which out-of-date files to download.
                                        // Cancelling skips every download, but all checked nodes
                                        // are still processed below.
                                        using (FrmSelectFiles3 f3 = new FrmSelectFiles3(notLatestVersionNodes, "到当前已借出列表的文件无需再借出。"))
                                        {
                                            f3.Text = "部分文件没有签出";
                                            if (f3.ShowDialog() == DialogResult.OK)
                                            {
                                                List<TreeNode> nodes2 = f3.GetSelectedNodes();
                                                using (Progress p = new Progress(nodes2.Count, "进行文件的版本更新..."))
                                                {
                                                    foreach (TreeNode treeNode2 in nodes2)
                                                    {
                                                        p.Next();
                                                        UpdateTreeNodeToLatestVersion(treeNode2, bimFile);
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    //执行批量的更改
                                    using (Progress p = new Progress(nodes.Count, "进行检查..."))
                                    {
                                        // The position in the list drives DoRun's batch state.
                                        // With three nodes, the indices are 0, 1 and 2: index 0
                                        // resets the stored property set, and index 2 shows the
                                        // final message.
                                        foreach (TreeNode treeNode in nodes)
                                        {
                                            p.Next();
                                            DoRun(treeNodeTag.GetCatalogID(), treeNode, nodes.IndexOf(treeNode), nodes.Count);
                                        }
                                    }
                                    
                                }
                            }
                        });
                    frm3.Show();
                }
                else if (treeNodeTag.FileDataRow != null)
                {
                    // A single file goes through the same confirmation, and cancelling it leaves
                    // the file untouched.
                    DialogResult dialogResult = BIMHelper.ShowQuestion("检查前将会下载最新版本的文件，请现再清空待下载区的文件，再执行检查操作。\r\n是否继续检查？", "提示", MessageBoxButtons.OKCancel);
                    if (dialogResult == DialogResult.Cancel)
                    {
                        return;
                    }

                    //如果节点不是签出状态，且存在一个不是版本最新的状态，就下载，覆盖图纸图框，保证都是最新的图纸
                    if (!BIMHelper.CheckIsFileLockedByCurrentUser(selectedNode) && !BIMHelper.CheckIsLatestVersion(selectedNode, false))
                    {
                        UpdateTreeNodeToLatestVersion(selectedNode, bimFile);
                    }

                    //执行批量的更改
                    using (Progress p = new Progress("进行检查..."))
                    {
                        // Index 0 with count 1 makes this one call both reset the batch state and
                        // report the result.
                        DoRun(treeNodeTag.GetCatalogID(), selectedNode, 0, 1);
                    }
                }
            }
            catch (Exception exp)
            {
                Log.Write(exp);
                BIMHelper.ShowMessage(string.Format("<{0}>命令操作失败。{1}", toolItem.Text, exp.Message));
            }
        }

        /// <summary>
        /// The drawing is closed before DownloadDwgFile overwrites it at the same path with the
        /// node's file ID and version.
        /// </summary>
        void UpdateTreeNodeToLatestVersion(TreeNode treeNode, BIMFile bimFile)
        {
            string dwgfile = BIMDesignPanel.Instance.GetFilePath(treeNode);
            CadUtility.Close(dwgfile);
            //下载最新版本的文件，覆盖本地文件
            BIMDesignPanel.DesignNodeTag tag = treeNode.Tag as BIMDesignPanel.DesignNodeTag;
            bimFile.DownloadDwgFile(dwgfile, tag.GetFileID(), tag.GetFileVersionNo());

        }

        void DoRun(int catalogID, TreeNode treeNode, int curIndex, int count)
        {
            string dwgfile = BIMDesignPanel.Instance.GetFilePath(treeNode);

            // The first index clears state left by an earlier batch, so one batch's property set
            // never carries into the next.
            if (curIndex == 0)
            {
                _BatchPropertiesAsked = false;
                _BatchUpdateDwgBlock_Properties = null;
            }

            // A missing local file is skipped without touching the batch state, so the next
            // existing file is the one that asks; if the missing file is last, no final message is
            // shown.
            if (!System.IO.File.Exists(dwgfile))
            {
                return;
            }

            // The document is opened before DwgProperties is created and started for this node.
            CadUtility.OpenDocument(dwgfile);

            DwgProperties dwgFileInformation = new DwgProperties(catalogID);
            //不显示签名信息
            dwgFileInformation.HideCheckInfo = true;
            // The cancel handler and the completion handler do the same thing: store the chosen
            // property set and set Result to true, so a cancelled update still counts as success.
            dwgFileInformation.UpdateCancel += new EventHandler(
                delegate(object ss, EventArgs ee)
                {
                    DwgProperties dp = ss as DwgProperties;
                    _BatchUpdateDwgBlock_Properties = dp.BatchUpdateDwgBlock_Properties;
                    dp.Result = true;
                });

            dwgFileInformation.UpdateCompleted += new EventHandler(
                delegate(object ss, EventArgs ee)
                {
                    DwgProperties dp = ss as DwgProperties;
                    _BatchUpdateDwgBlock_Properties = dp.BatchUpdateDwgBlock_Properties;
                    dp.Result = true;
                });

            // The first existing file opens the interactive update; later files reuse the stored
            // property set without asking again.
            if (!_BatchPropertiesAsked)
            {
                dwgFileInformation.StartUpdate(treeNode, true);
                _BatchPropertiesAsked = true;
            }
            else
            {
                dwgFileInformation.StartUpdate(treeNode, _BatchUpdateDwgBlock_Properties);
            }
            // These values are overwritten on every call, so only the last file's result and error
            // reach the message below.
            _Result = dwgFileInformation.Result;
            _ErrorMessage = dwgFileInformation.ErrorMessage;

            // Only the call at the last index reports, which keeps a batch to a single message.
            if (curIndex == count - 1)
            {
                if (_Result)
                {
                    BIMHelper.ShowMessage("执行完成。注：填充设计人信息后，要进行图章管理操作。");
                }
                else
                {
                    BIMHelper.ShowMessage("执行失败。" + _ErrorMessage);
                }
            }
        }
    }
}
