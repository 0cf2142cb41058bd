/*
 * Opens the batch drawing update form for the selected tree node. Run catches and logs any
 * failure. The static Update sets up an AutoCADKit with the node's catalog and file ids and the
 * current navigation guid, then shows FrmBatchUpdateDwg modelessly, titled with the button
 * caption.
 */
using System;
using System.Windows.Forms;

using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Commands
{
    public class BatchUpdateDwgBlock : BaseCommand
    {
        public override void Run(object sender)
        {
            try
            {
                ToolStripItem btn = sender as ToolStripItem;
                TreeNode node = BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;
                BatchUpdateDwgBlock.Update(btn, node);
            }
            catch (System.Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage("执行批量升版失败\r\n" + ex.Message);
            }
        }

        /// <summary>
        /// Public and static, so callers can pass any button and node. The node's tag is cast
        /// directly to DesignNodeTag without a null check.
        /// </summary>
        public static void Update(ToolStripItem btn, TreeNode selectedNode)
        {
            BIMDesignPanel.DesignNodeTag tag =
                (BIMDesignPanel.DesignNodeTag)selectedNode.Tag;
            AutoCADKit kit = new AutoCADKit();
            kit.CurrentNode = selectedNode;
            kit.CatalogID = tag.GetCatalogID();
            kit.FileID = tag.GetFileID();
            kit.BizGuid = ProjectMenu.CurrentNavGuid;
            Forms.FrmBatchUpdateDwg frm = new Forms.FrmBatchUpdateDwg(kit, selectedNode);
            frm.Text = btn.Text;
            frm.Show();
        }

    }

}
