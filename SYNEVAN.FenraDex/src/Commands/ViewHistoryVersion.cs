/*
 * Shows the version history of the selected catalog file by passing its ID, the directory of its
 * parent node and the menu text to BIMHelper.ShowFileHistory; failures are logged and shown with
 * the menu text.
 */
using System;
using System.Windows.Forms;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Commands
{
    /// <summary>
    /// 查看文件的历史版本
    /// </summary>
    public class ViewHistoryVersion : BaseCommand
    {
        public override string GroupMenuText
        {
            get { return "查看历史版本"; }
        }

        public override void Run(object sender)
        {
            if (true)
            {
                ToolStripItem toolStripItem = sender as ToolStripItem;

                try
                {
                    if (SelectedNode == null)
                    {
                        SelectedNode = BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;
                    }
                    // Returns silently when nothing is selected.
                    if (SelectedNode == null)
                        return;
                    BIMDesignPanel.DesignNodeTag nodeTag = SelectedNode.Tag as BIMDesignPanel.DesignNodeTag;
                    //点击工程名称节点时没有
                    if (nodeTag.FileDataRow == null)
                        return;
                    // The ID is parsed from the text of the row's ID column rather than taken from
                    // GetFileID; a non-numeric value throws and ends in the catch below.
                    int fileID = int.Parse(nodeTag.FileDataRow[DbField.ID].ToString());
                    // The directory is taken from the parent node, not from the file node itself.
                    string parentPath = BIMDesignPanel.Instance.GetDirectoryPath(SelectedNode.Parent);
                    BIMHelper.ShowFileHistory(fileID, parentPath, toolStripItem.Text);
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                    BIMHelper.ShowMessage(string.Format("\"{0}\"失败：{1}！", toolStripItem.Text, ex.Message));
                }
            }
        }
    }
}
