/*
 * Re-uploads workflow-start data for the selected file. The file's work items, filtered by the
 * workflow ids that BIMHelper reports as checked, are listed in a selection dialog. On OK, the
 * chosen row is passed to BIMHelper.UpdateWfTaskFiles together with the node and a BIMFile named
 * after the menu text. Cancelling the dialog or choosing no row does nothing.
 */
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.Forms;
using static SYNEVAN.FenraDex.Forms.BIMDesignPanel;

namespace SYNEVAN.FenraDex.Commands
{
    /// <summary>
    /// 补传发起流程数据
    /// </summary>
    public class UpdateWTaskFile : BaseCommand
    {
        public override void Run(object sender)
        {
            if (StopUsingMode.StartCheck("cba804fdd9a847ce8e7937e211db832d")) return;
            ToolStripItem toolStrip = sender as ToolStripItem;
            List<string> tids = BIMHelper.GetCheckWfDataIds();
            TreeNode currNode = SelectedNode2;
            DesignNodeTag tag = currNode.Tag as DesignNodeTag;
            int fileid = tag.GetFileID();

            BIMFile bimFile = new BIMFile(toolStrip.Text);
            DataSet ds = DataUtility.GetFileWorkItems(fileid, tids);
            using(FrmSelectWfInstance frm = new FrmSelectWfInstance(ds))
            {
                frm.Text = "补传发起流程数据";
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    DataRow row = frm.GetSelectedRow();
                    if (row == null)
                        return;

                    BIMHelper.UpdateWfTaskFiles(bimFile, toolStrip.Text, currNode, row);
                }
            }
        }
    }
}
