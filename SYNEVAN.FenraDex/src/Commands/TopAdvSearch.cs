/*
 * Opens the advanced search result window for the module named in EZ_MODULEID of the current menu
 * row. One window per module is kept in a static cache, so repeated runs reuse it. The first run
 * for a module loads its data model and titles the window with the catalog map name. Later runs
 * restore, show and activate the cached window.
 */
using System.Collections.Generic;
using System.Data;
using Autodesk.AutoCAD.DatabaseServices;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Commands
{
    //顶级菜单(项目、成品校审单、归档、专业包、汇总文件夹)高级查询
    public class TopAdvSearch : BaseCommand
    {
        static Dictionary<string, Forms.FrmAdvResult> frms = new Dictionary<string, Forms.FrmAdvResult>();

        public override void Run(object sender)
        {
            base.Run(sender);

            DataRow menuRow = ProjectMenu.CurrentMenuRow;
            string ezModuleName = menuRow["EZ_MODULEID"].ToString();

            // An empty module ID does nothing. A missing data model shows a message and caches
            // nothing, so the next run tries the lookup again.
            if (!string.IsNullOrEmpty(ezModuleName))
            {
                Forms.FrmAdvResult frm = null;
                if (frms.ContainsKey(ezModuleName))
                {
                    frm = frms[ezModuleName];
                }
                else
                {
                    Model.DataModel dataModel = DataService.GetDataModel(ezModuleName);

                    if (dataModel == null)
                    {
                        BIMHelper.ShowMessage("未找到数据实体 " + ezModuleName + ",请检查服务器数据库");
                        return;
                    }

                    frm = new Forms.FrmAdvResult(menuRow, dataModel, false);
                    frm.Text = menuRow[Name.CATALOG_MAP_NAME_FIELD].ToString();
                    frms[ezModuleName] = frm;
                }

                if (frm != null)
                {
                    frm.WindowState = FormWindowState.Normal;
                    frm.Show();

                    frm.Activate();
                }
            }

        }
    }
}
