/*
 * Opens a drawing in CAD and, once it is open, runs the split routine of the AutoCADKit session
 * created with the command. When the project tab is shown, the drawing comes from the selected
 * catalog node. Otherwise it comes from the session's current drawing, and fileID is -1. File ID,
 * catalog ID, node and title are copied into the session only in the AfterOpen handler, which
 * reads the field values set by this Run.
 */
using System.Windows.Forms;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Commands
{
    /// <summary>
    /// Cad拆图纸
    /// </summary>
    public class SplitDrawing : BaseCommand
    {
        private string filePath;
        private string formTitle;
        private int fileID;
        private int catalogID;
        /// <summary>
        /// Created once in the constructor, so the same instance serves every Run of this command
        /// object.
        /// </summary>
        private BIMSession bimSession;
        public override void Run(object sender)
        {
            if (true)
            {
                ToolStripItem toolStripItem = sender as ToolStripItem;
                formTitle = toolStripItem.Text;

                if (BIMHelper.ShowProjectTab)
                {
                    if (SelectedNode == null)
                    {
                        SelectedNode = BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;
                    }
                    filePath = BIMDesignPanel.Instance.GetFilePath(SelectedNode);
                    BIMDesignPanel.DesignNodeTag nodeTag = SelectedNode.Tag as BIMDesignPanel.DesignNodeTag;
                    fileID = nodeTag.GetFileID();
                    catalogID = nodeTag.GetCatalogID();
                }
                else
                {
                    // -1 marks a drawing with no catalog file; catalogID is not reset here and
                    // keeps its previous field value, which is 0 on a fresh command.
                    fileID = -1;
                    filePath = bimSession.GetCurrentDwgPath();
                    // A null or empty path means no drawing is current, and the command stops with
                    // a message.
                    if (string.IsNullOrEmpty(filePath))
                    {
                        BIMHelper.ShowMessage("没有找到当前图纸！");
                        return;
                    }
                }

                //打开Cad图框
                BIMOperator cadControlHelper = new BIMOperator(fileID, filePath);
                // Runs after the drawing is opened and reads the fields at that moment, so the
                // session gets the values stored by this Run.
                cadControlHelper.AfterOpen += (a, b) =>
                {
                    bimSession.FileID = fileID;
                    bimSession.CatalogID = catalogID;
                    bimSession.CurrentNode = SelectedNode;
                    bimSession.FormTitle = formTitle;
                    bimSession.DoSplitDrawing(filePath);
                };
                cadControlHelper.Open();
            }
        }

        public SplitDrawing()
        {
            filePath = null;
            formTitle = null;
            fileID = 0;
            catalogID = 0;
            bimSession = new AutoCADKit();
        }
    }
}
