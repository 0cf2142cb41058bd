/*
 * Opens planning data for the catalog of the second selected node, either as a data form on a
 * stored record or as a web page.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Commands
{
    public class ShowPlanning : BaseCommand
    {

        public override void Run(object sender)
        {
            if (true)
            {
                ToolStripItem btn = sender as ToolStripItem;
                TreeNode tn = SelectedNode2;
                BIMDesignPanel.DesignNodeTag dnt = tn.Tag as BIMDesignPanel.DesignNodeTag;
                try
                {
                    int catalogID = dnt.GetCatalogID();
                    // The planning dictionary must hold tablename, modulename and a numeric
                    // mainfunctionid; a missing key or a bad number throws, and every exception
                    // here is logged and its message shown.
                    Dictionary<string, object> dicPlanningData = DataUtility.GetPlanningData(catalogID);

                    string tableName = dicPlanningData["tablename"].ToString();
                    string moduleName = dicPlanningData["modulename"].ToString();
                    int mainfunctionID = Convert.ToInt32(dicPlanningData["mainfunctionid"]);

                    using (Progress pg = new Progress("获取规划领导处数据"))
                    {
                        // With main_guid present, open_table and is_module must also exist and a
                        // data form opens on that record. Otherwise a page opens with the module,
                        // function, session token and organisation as query values, for example
                        // moduleid=m&mainfunctionid=5&token=...&orguid=...
                        if (dicPlanningData.ContainsKey("main_guid"))
                        {
                            string openTable = dicPlanningData["open_table"].ToString();
                            string openGUID = dicPlanningData["main_guid"].ToString();
                            // is_module: the value "1" passes true and any other
                            // value passes false.
                            bool openIsModule = dicPlanningData["is_module"].ToString() == "1";
                            DataService.OpenDataForm(btn.Text, openTable, openGUID, openIsModule);
                        }
                        else
                        {
                            string url = string.Format("{0}?moduleid={1}&mainfunctionid={2}&token={3}&orguid={4}", WebService.Url, moduleName, mainfunctionID, WebService.s_Token, WebService.s_Orguid);
                            BIMHelper.ShowWebBrowser(btn.Text, url);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                    BIMHelper.ShowMessage(ex.Message);
                }

            }
            return;
        }

    }
}
