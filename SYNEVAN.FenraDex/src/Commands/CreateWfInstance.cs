/*
 * Starts a workflow instance for the catalog of the selected tree node, using the flow settings
 * that DataUtility returns for that catalog. Run reads the first row of those settings and takes
 * each known column where the column exists. It requires a flow id, then hands every value, with
 * the node, to FlowService.CreateWfInstance.
 */
using System.Windows.Forms;
using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Commands
{
    public class CreateWfInstance : BaseCommand
    {
        public override string ShortcutKey
        {
            get
            {
                // Key combination that this command reports for itself.
                return "Ctrl+Shift+C";
            }
        }

        public override void Run(object sender)
        {
            // When no node was given, the catalog tree's selection is written into SelectedNode,
            // so later reads on this command see it; with neither, nothing happens.
            if (SelectedNode == null)
            {
                SelectedNode = BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;
                if (SelectedNode == null)
                {
                    return;
                }
            }

            SYNEVAN.FenraDex.Forms.BIMDesignPanel.DesignNodeTag designNodeTag = SelectedNode.Tag as SYNEVAN.FenraDex.Forms.BIMDesignPanel.DesignNodeTag;

            System.Data.DataSet dsCatalogFlowInfo = DataUtility.GetCatalogFlowInfo(designNodeTag.GetCatalogID());
            if (dsCatalogFlowInfo != null && dsCatalogFlowInfo.Tables[0].Rows.Count > 0)
            {
                System.Data.DataRow drFlowInfo = dsCatalogFlowInfo.Tables[0].Rows[0];
                // Each column is optional: a missing column yields null and an empty cell yields
                // an empty string, and all of these except the flow id are passed on unchanged.
                string catalogFlowID = drFlowInfo.Table.Columns.Contains("agk_flow_id") ? drFlowInfo["agk_flow_id"].ToString() : null;
                string catalogFlowName = drFlowInfo.Table.Columns.Contains("agk_flow_name") ? drFlowInfo["agk_flow_name"].ToString() : null;
                string catalogFlowState = drFlowInfo.Table.Columns.Contains("agk_flow_state") ? drFlowInfo["agk_flow_state"].ToString() : null;
                string instanceName = drFlowInfo.Table.Columns.Contains("agk_instance_name") ? drFlowInfo["agk_instance_name"].ToString() : null;
                string relationTableName = drFlowInfo.Table.Columns.Contains("agk_relation_tablename") ? drFlowInfo["agk_relation_tablename"].ToString() : null;
                string relationKeyValue = drFlowInfo.Table.Columns.Contains("agk_relation_keyvalue") ? drFlowInfo["agk_relation_keyvalue"].ToString() : null;
                string relationTableMenuID = drFlowInfo.Table.Columns.Contains("agk_relation_tablemenu_guid") ? drFlowInfo["agk_relation_tablemenu_guid"].ToString() : null;

                // A missing or empty flow id stops here with a message asking for a flow to be
                // set.
                if (string.IsNullOrEmpty(catalogFlowID))
                {
                    BIMHelper.ShowMessage("请先设置流程。");
                    return;
                }

                FlowService.CreateWfInstance(SelectedNode, catalogFlowID, catalogFlowName, catalogFlowState, instanceName, relationTableName, relationKeyValue, relationTableMenuID);
            }
            else
            {
                // A null result or an empty first table shows a not-found message instead.
                BIMHelper.ShowMessage("未找到目录对应的流程");
            }

            return;
        }
        

    }
}
