/*
 * Runs plot file matching for the second selected node through AutoCADKit, and trims a menu data
 * set according to the catalog tree's current selection.
 */
using System.Data;
using System.Windows.Forms;
using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Commands
{
    public class MatchPlotFiles : BaseCommand
    {

        public override void Run(object sender)
        {
            if (SelectedNode2 == null)
            {
                return;
            }

            SYNEVAN.FenraDex.Forms.BIMDesignPanel.DesignNodeTag dnt = SelectedNode2.Tag as SYNEVAN.FenraDex.Forms.BIMDesignPanel.DesignNodeTag;
            ToolStripItem btn = sender as ToolStripItem;
            AutoCADKit ck = new AutoCADKit();
            ck.FormTitle = btn.Text;
            // The title, node, catalog id and current navigation menu id are all set on the kit
            // before DoMatchPlotFiles runs.
            ck.CurrentNode = SelectedNode2;
            ck.CatalogID = dnt.GetCatalogID();
            ck.MenuID = ProjectMenu.CurrentNavGuid;
            ck.DoMatchPlotFiles();
            return;
        }

        /// <summary>
        /// Deletes rows whose catalogmenu is infosetnew, except for a plot area node whose full
        /// path contains the area segment followed by catalog_path, which falls back to a fixed
        /// value when unset. A tree node must be selected. AcceptChanges then commits the deletions
        /// so the rows leave the table.
        /// </summary>
        public static void CheckAndHideMenus(System.Data.DataSet ds)
        {
            if (true)
            {
                SYNEVAN.FenraDex.Forms.BIMDesignPanel bimDesignPanel = SYNEVAN.FenraDex.Forms.BIMDesignPanel.Instance;
                TreeNode SelectedNode = bimDesignPanel.CatalogTreeView.SelectedNode;
                SYNEVAN.FenraDex.Forms.BIMDesignPanel.DesignNodeTag nodeTag = SelectedNode.Tag as SYNEVAN.FenraDex.Forms.BIMDesignPanel.DesignNodeTag;
                string catalogPath = BIMConfig.GetBIMValue("catalog_path");
                if (string.IsNullOrEmpty(catalogPath))
                {
                    catalogPath = "（初步）设计";
                }

                if (nodeTag.IsPlotArea && SelectedNode.FullPath.Contains("面积\\" + catalogPath))
                {
                    return;
                }

                DataRow[] drs = ds.Tables[0].Select("catalogmenu='infosetnew'");
                foreach (DataRow dr in drs)
                {
                    dr.Delete();
                }

                ds.AcceptChanges();
            }
        }

    }
}
