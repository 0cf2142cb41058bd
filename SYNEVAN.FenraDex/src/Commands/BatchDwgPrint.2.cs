/*
 * Runs the batch print command for a project file selected in the tree, or for the drawing
 * currently open in CAD. Run resolves the file id, catalog id and path, and may force a download
 * of the latest version. It then fills the print-set fields from one data query. Depending on the
 * returned page name, it either starts the older batch-print flow or calls PrintDwg. For project
 * drawings, PrintDwg runs as the AfterOpen callback of a BIMOperator. PrintDwg packs the stored
 * fields into a Hashtable and hands it to the session's Print.
 */
using System.Collections;
using System.Windows.Forms;

using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using System.IO;
using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Commands
{
    public class BatchDwgPrint : BaseCommand
    {
        #region 成员
        /// <summary>
        /// These string fields are filled together by GetToPrintSetFlow in Run and kept on the
        /// instance. PrintDwg, which may run later as a callback, reads them from here.
        /// </summary>
        private string tempfileid;
        private string OrganFileID;
        private string OrganID;
        private string PlotID;
        private string CatalogID;
        private string CmdTitle;
        private string PlotPageGuid;
        private string PlotSettings;
        private string PlotPageName;
        private string PlotPageWidth;
        private string PlotPageHeight;
        private string SopWorkGroupId;
        private string SOPDataID;
        private string CatalogName;
        private string DwgName;
        private string BusinessFileName;
        private string ZT;
        private string ZDR;
        private string ZDSJ;
        /// <summary>
        /// Local path of the drawing being printed, taken from the tree node or from the active CAD
        /// document.
        /// </summary>
        private string CurDwgPath;
        private int FileID;
        private int CurCatID;
        /// <summary>
        /// Created anew on every Run. PrintDwg reads FileID and CatalogID from it, not from the
        /// fields.
        /// </summary>
        BIMSession session;
        #endregion

        public override void Run(object sender)
        {
            if (Global.PreVersion6)
            {
                return;
            }
            else
            {
                session = BIMSession.Create();
                ToolStripItem btn = sender as ToolStripItem;

                BIMDesignPanel.DesignNodeTag tag = null;
                // The path comes from the project tree when the current context is a project file
                // or project menu; otherwise it is the drawing open in CAD.
                if (BIMHelper.IsCurrProjectFile || BIMHelper.IsCurrProjectMenu(btn))
                {
                    // SelectedNode is inherited from BaseCommand. The tree's selection is used
                    // only if nothing was set beforehand.
                    if (SelectedNode == null)
                    {
                        SelectedNode = BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;
                    }
                    tag = SelectedNode.Tag as BIMDesignPanel.DesignNodeTag;

                    // Compares the row's receipt column, as text, with the integer value of
                    // Receipt.Paper; paper-receipt files are refused.
                    if (tag.FileDataRow != null && tag.FileDataRow["receipt"].ToString() == ((int)(Receipt.Paper)).ToString())
                    {
                        BIMHelper.ShowMessage("文件的接受方式为纸质收发，不能打印！");
                        return;
                    }
                    this.FileID = tag.GetFileID();
                    this.CurCatID = tag.GetCatalogID();
                    CurDwgPath = BIMDesignPanel.Instance.GetFilePath(SelectedNode);
                    CadUtility.CheckAndCloseEPFile(CurDwgPath);
                }
                else
                {
                    // -1 marks the no-project-file case. The FileID > 0 tests below then send it
                    // straight to PrintDwg.
                    this.FileID = -1;
                    CurDwgPath = session.GetCurrentDwgPath();
                    if (string.IsNullOrEmpty(CurDwgPath))
                    {
                        BIMHelper.ShowMessage("请选择项目文件！");
                        return;
                    }
                }
                // These locals shadow the fields. The ref download below updates only the local
                // FileID, while session.FileID keeps the value assigned next, which PrintDwg uses.
                int FileID = this.FileID;
                int CurCatID = this.CurCatID;

                //dwg打印功能
                CmdTitle = btn.Text;

                string messageString = null;

                session.FileID = FileID;     //打印工作流时有文件标识
                session.CatalogID = CurCatID;    //打印工作流时有目录标识
                session.FormTitle = btn.Text;    //工作流标题设置
                session.CurrentNode = SelectedNode;


                // Applies only to project files in catalog 4 whose local copy is not the latest.
                // Declining, or a failed download, ends the command.
                if (session.FileID > 0 && CurCatID == 4 && !BIMHelper.CheckIsLatestVersion(session.CurrentNode, false))
                {
                    DialogResult res = BIMHelper.ShowQuestion("批量打印必须先取得最新版本，是否继续下载文件！", MessageBoxButtons.OKCancel);
                    if (res == DialogResult.OK)
                    {
                        // The drawing is closed before its file is overwritten by the download.
                        CadUtility.Close(CurDwgPath);
                        BIMFile bimFile = new BIMFile(CmdTitle);
                        bimFile.BackgroundDownload = false;
                        bool ret = bimFile.DownloadDwgFile(CurDwgPath, ref FileID);
                        if (!ret)
                        {
                            return;
                        }
                    }
                    else
                    {
                        return;
                    }
                }
                // messageString comes back non-empty when the print-set lookup fails, and then
                // only that message is shown.
                DataUtility.GetToPrintSetFlow(ProjectMenu.CurrentNavGuid, out this.PlotPageGuid, out this.PlotSettings, out this.PlotPageName,
                    out this.PlotPageWidth, out this.PlotPageHeight, out this.DwgName, out this.ZT, out this.BusinessFileName, out this.tempfileid,
                    out this.OrganFileID, out this.OrganID, out this.PlotID, out this.CatalogID, out this.ZDR, out this.ZDSJ,
                    out this.CatalogName, out this.SOPDataID, out this.SopWorkGroupId, ref messageString);
                if (!string.IsNullOrEmpty(messageString))
                {
                    BIMHelper.ShowMessage(messageString);
                }
                else
                {
                    if (string.IsNullOrEmpty(this.tempfileid))
                    {
                        this.PlotPageGuid = "";
                    }
                    // The page name chooses between the new print path and DoBatchDwgPrint_Old.
                    if (this.PlotPageName == "批量打印_NEW")
                    {
                        // Only one print form may exist at a time; a second request just shows
                        // ExistPrintingMsg.
                        if (BIMHelper.ExistPrintingForm)
                        {
                            BIMHelper.ShowMessage(BIMHelper.ExistPrintingMsg);
                        }
                        else if (FileID > 0)
                        {
                            // Project drawings are opened first, and PrintDwg fires from
                            // AfterOpen. Non-DWG files are printed immediately with null event
                            // arguments.
                            BIMOperator op = new BIMOperator(FileID, CurDwgPath);
                            if (tag != null)
                            {
                                op.FileRow = tag.FileDataRow;
                            }
                            if (BIMHelper.IsDWGFile(CurDwgPath))
                            {
                                op.AfterOpen += PrintDwg;
                                op.Open();
                            }
                            else
                            {
                                PrintDwg(null, null);
                            }
                        }
                        else
                        {
                            PrintDwg(null, null);
                        }
                    }
                    else
                    {
                        session.DoBatchDwgPrint_Old(false);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the print parameter table from fields filled in Run, so it must run only after
        /// that query. The key names differ from the field names, for example CurrMedia takes
        /// CatalogName. GetToPrintSetFlow is called again for the flow id, and flowMessage is not
        /// checked. The table is passed by ref along with a null printParam.
        /// </summary>
        private void PrintDwg(object a, BIMOperator.CallBackEventArgs b)
        {
            if (Global.PreVersion6)
            {
                return;
            }
            string flowMessage = null;
            string printParam = null;
            Hashtable ht = new Hashtable();
            ht["SetId"] = this.tempfileid;
            ht["SetName"] = this.OrganFileID;
            ht["BasePlotCatalogGuid"] = BIMHelper.GetSOPDataID("BIMPrintSettingCatalogFatherNode");//基础打印目录结点标识
            ht["CurLoginID"] = this.ZDR;
            ht["CurWorkArea"] = this.ZDSJ;
            ht["PlotSettingFlow"] = DataUtility.GetToPrintSetFlow(ProjectMenu.CurrentNavGuid, ref flowMessage);//流程标识
            ht["CurrPlotter"] = this.PlotID;
            ht["CurrMedia"] = this.CatalogName;
            ht["CurrStyleSheet"] = this.SOPDataID;
            ht["PlotterName"] = this.SopWorkGroupId;
            session.Print(session.FileID, session.CatalogID, CurDwgPath, true, printParam, true, ref ht, CmdTitle);
        }
    }
}
