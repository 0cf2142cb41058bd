/*
 * Shows the history of the catalog behind the selected tree node, titled with the menu caption. It
 * returns silently when no node is selected or the node has no catalog row.
 */
using System;
using System.Windows.Forms;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Commands
{
    public class CatalogHistory : BaseCommand
    {

        public override void Run(object sender)
        {
            if (Global.PreVersion6)
            {
                return;
            }
            ToolStripItem btn = sender as ToolStripItem;
            // Failures from the history call are logged, then reported with the command caption
            // and the exception message.
            try
            {
                TreeNode node = BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;
                if (node == null) return;
                BIMDesignPanel.DesignNodeTag tag =
                 (BIMDesignPanel.DesignNodeTag)node.Tag;
                if (tag.CatalogDataRow == null) return;
                int catalogid = tag.GetCatalogID();
                BIMHelper.ShowCatalogHistory(catalogid, btn.Text);
            }
            catch (System.Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage(string.Format("执行 {0} 失败。\r\n出错信息：{1}", btn.Text, ex.Message));
            }
        }
    }
}
