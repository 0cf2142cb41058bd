/*
 * Opens a web add-form for a new sheet file on the chosen catalog. Run asks the server for
 * new-sheet info on the catalog and takes the first row's ObjectId as the data model ID. It
 * requires that model to name a FormReport, then passes a query string with the catalog, task and
 * date to DataService.OpenAddForm.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using SYNEVAN.FenraDex.Commands;
using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.Forms;
using SYNEVAN.FenraDex.Model;
using DesignNodeTag = SYNEVAN.FenraDex.Forms.BIMDesignPanel.DesignNodeTag;



namespace SYNEVAN.FenraDex.Commands
{
    /// <summary>
    /// 新建表格文件
    /// </summary>
    public class CreateSheetFile : BaseCommand
    {
        public override void Run(object sender)
        {
            ToolStripItem item = sender as ToolStripItem;
            int taskId = 0;
            int catalogId = 0;

            // Without SelectedNode2 both IDs stay 0, and the lookup below runs with catalog 0.
            if (this.SelectedNode2 != null)
            {
                DesignNodeTag catalogTag = this.SelectedNode2.Tag as DesignNodeTag;
                catalogId = catalogTag.GetCatalogID();
                taskId = catalogTag.GetTaskId();
            }

            using (Progress pro = new Progress(3, "正在加载数据..."))
            {
                pro.Next();

                DataSet ds = DataUtility.GetNewSheetFileInfo(catalogId);

                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    pro.Next();

                    string dataId = ds.Tables[0].Rows[0]["ObjectId"].ToString();
                    DataModel dm = DataService.GetDataModel(dataId);

                    if (dm == null)
                    {
                        // Each early exit disposes the progress window before showing its message.
                        pro.Dispose();
                        BIMHelper.ShowMessage("加载配置失败，请检查数据结构");

                        return;
                    }

                    if (string.IsNullOrEmpty(dm.FormReport))
                    {
                        pro.Dispose();
                        BIMHelper.ShowMessage("没有配置中间表单，请检查数据结构");

                        return;
                    }

                    pro.Next();
                    ParameterBuilder pb = new ParameterBuilder();

                    // TaskID travels only inside FormParams, as URL-encoded JSON of the builder's
                    // GlobalParams.
                    pb.AddParameter("TaskID", taskId);

                    List<string> parameterList = new List<string>();

                    parameterList.Add(@"destination=ZENMEREL.Drawing.Service/Forms/DrawingCenter/CAD/AutoCAD_ProgressReportManagement.aspx");
                    parameterList.Add(@"catalogId=" + catalogId);
                    parameterList.Add(@"nextUrl=" + dm.FormReport);
                    parameterList.Add(@"NavID=" + ProjectMenu.CurrentNavGuid);
                    parameterList.Add(@"FormParams=" + System.Web.HttpUtility.UrlEncode(JsonUtil.SerializeObject(pb.GlobalParams)));
                    // TaskEndDate is today's local date in yyyy-MM-dd form; the entries are joined
                    // with "&" into one query string.
                    parameterList.Add(@"TaskEndDate=" + DateTime.Now.ToString("yyyy-MM-dd"));
                    DataService.OpenAddForm(item.Text, dataId, DataUtility.Join(parameterList, "&"));
                }
                else
                {
                    // A null DataSet or an empty first table means the catalog cannot take a sheet
                    // file.
                    pro.Dispose();
                    BIMHelper.ShowMessage("此节点不能新建表格文件\n请在“子项”或“工业设计”上新建");

                    return;
                }
            }
        }
    }
}
