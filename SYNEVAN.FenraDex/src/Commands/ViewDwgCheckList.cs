/*
 * Opens the check-list form for the selected node's file ID, titled with the menu text, but only
 * when LoadData returns a count above zero; otherwise a message says the drawing has no check
 * information.
 */
using System.Windows.Forms;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Commands
{
    /// <summary>
    /// 查看CAD图纸校验
    /// </summary>
    public class ViewDwgCheckList : BaseCommand
    {
        public override void Run(object sender)
        {
            if (true)
            {
                ToolStripItem toolStripItem = sender as ToolStripItem;

                if (SelectedNode == null)
                {
                    SelectedNode = BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;
                }
                BIMDesignPanel.DesignNodeTag nodeTag = SelectedNode.Tag as BIMDesignPanel.DesignNodeTag;
                int fileID = nodeTag.GetFileID();

                FrmDwgCheckList frm = new FrmDwgCheckList(fileID);
                frm.Text = toolStripItem.Text;
                // The form is built before the count is known and is not shown when LoadData
                // returns zero or less.
                if (frm.LoadData() > 0)
                {
                    frm.Show();
                }
                else
                {
                    BIMHelper.ShowMessage("指定的图纸没有校验信息！");
                }
            }
        }
    }
}
