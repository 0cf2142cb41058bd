/*
 * Places field values as multiline text in a block's signature area, prepares a drawing for
 * printing by inserting seals on a print-sign layer, and plots a layout to a file. Each routine
 * takes the global lock that DwgLocker returns for the drawing or database, enters it with
 * Monitor, and releases it in a finally block, so early returns and exceptions still release it.
 * Print either shows a print form or calls DoPrint directly, and DoPrint reports back through the
 * same Hashtable it reads its settings from. DoBeforePrint and DoPrint both unlock the drawing's
 * locked layers for their work and lock the same list again when they finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.PlottingServices;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Interop.Common;
using Autodesk.AutoCAD.Runtime;
using SYNEVAN.FenraDex.CADExt.Forms.Plots;
using SYNEVAN.FenraDex.CADExt.Forms;
using Exception = System.Exception;
using Autodesk.AutoCAD.DatabaseServices;
using DataTable = System.Data.DataTable;

namespace SYNEVAN.FenraDex.CADExt
{
    /// <summary>
    /// CAD操作类
    /// </summary>
    public static partial class CadUtility
    {
        /// <summary>
        /// 在签名区指定的位置，根据编辑框的值来绘制多行文字
        /// </summary>
        /// <param name="br">块的参照关系标识</param>
        /// <param name="db">块参照关系标识的数据库对象</param>
        /// <param name="tran"></param>
        /// <param name="pageRow">页的图块配置行</param>
        /// <param name="defDs">图块定义数据集</param>
        /// <param name="dsValue">图块值数据集</param>
        /// <param name="ds">图块值数据集</param>
        /// <param name="signLayer">签名图层的名称</param>
        /// <param name="dValue">比例</param>
        /// <param name="isFirstPage">是否是第一页</param>
        private static void DrawNewMText(BlockReference br, Database db, DwgTransaction tran, DataRow pageRow,
            DataSet defDs, DataSet dsValue, DataSet ds,
            string signLayer, double dValue, bool isFirstPage)
        {
            // The lock is taken before any argument check, so the early returns below still pass
            // through the finally block that releases it.
            object locker = DwgLocker.GetGlobalLocker(db);
            Monitor.Enter(locker);
            try
            {
                if (pageRow == null || defDs == null || dsValue == null) return;
                // An empty value table means there is no text to place, so nothing is drawn.
                if (dsValue.Tables[0].Rows.Count == 0)
                {
                    return;
                }

                // GetMLFYPageDefRowCount gives the number of definition rows reserved on the first
                // page. On the first page, a count of zero means this page row takes no values.
                int firstPageDefRowCount = GetMLFYPageDefRowCount(pageRow, defDs);
                if ((isFirstPage) && (firstPageDefRowCount == 0))
                {
                    return;
                }

                double[] minPoint = null;
                double[] maxPoint = null;

                double numberOfColumn = 0;
                double numberOfRows = 0;
                double widthSpace = 0;
                double heightSpace = 0;

                // Text goes on the layer named by ImageLayer. Column is used below as the number
                // of value rows stacked before the next column starts. HeightSpace and WidthSpace
                // are the vertical and horizontal steps. TryParse leaves a field at 0 when its
                // text does not parse.
                string pageLayer = pageRow["ImageLayer"].ToString();
                double.TryParse(pageRow["Column"].ToString(), out numberOfColumn);
                double.TryParse(pageRow["Row"].ToString(), out numberOfRows);
                double.TryParse(pageRow["HeightSpace"].ToString(), out heightSpace);
                double.TryParse(pageRow["WidthSpace"].ToString(), out widthSpace);

                // pointDic links a value column to its definition row, which holds the resolved
                // corners. attachMentPointDic links it to a row of ds, and that row is used only
                // to pick the text alignment.
                Dictionary<DataColumn, DataRow> pointDic = new Dictionary<DataColumn, DataRow>();
                Dictionary<DataColumn, DataRow> attachMentPointDic = new Dictionary<DataColumn, DataRow>();
                if (dsValue != null)
                {
                    // XC and EXC are added to the definition table once, so the resolved world
                    // corners are kept on each definition row and stay in defDs after this call
                    // returns.
                    if (!defDs.Tables[0].Columns.Contains(DefFields.XC))
                    {
                        defDs.Tables[0].Columns.Add(DefFields.XC, typeof (double[]));
                    }
                    if (!defDs.Tables[0].Columns.Contains(DefFields.EXC))
                    {
                        defDs.Tables[0].Columns.Add(DefFields.EXC, typeof(double[]));
                    }
                    foreach (DataColumn dc in dsValue.Tables[0].Columns)
                    {
                        // Only the first definition row whose FieldName equals the value column's
                        // name is used.
                        DataRow[] defDr = defDs.Tables[0].Select(string.Format(" FieldName='{0}'", dc.ColumnName));
                        if (defDr.Length > 0)
                        {
                            DataRow defRow = defDr[0];

                            double[] sc = null;
                            double[] ec = null;
                            // The APOINT corners are defined relative to the block. LocatePoint
                            // maps them through the reference br, and GetMinAndMaxPoint makes a
                            // min/max pair from them, which is then stored on the definition row.
                            bool hasPoint = DwgHelper.GetPointFromDefine(defRow, BlockAttributeProperties.APOINT, ref sc, ref ec);
                            minPoint = DwgHelper.LocatePoint(br,sc);
                            maxPoint = DwgHelper.LocatePoint(br, ec);
                            DwgHelper.GetMinAndMaxPoint(minPoint, maxPoint, out minPoint, out maxPoint);
                            defRow[DefFields.XC] = minPoint;
                            defRow[DefFields.EXC] = maxPoint;
                            pointDic.Add(dc, defRow);
                        }

                        // Alignment is looked up in ds, not in defDs. A column with no row there
                        // keeps MiddleCenter.
                        DataRow[] defAttRows = ds.Tables[0].Select(string.Format(" FieldName='{0}'", dc.ColumnName));
                        if (defAttRows.Length > 0)
                        {
                            DataRow defRow = defAttRows[0];
                            attachMentPointDic.Add(dc, defRow);
                        }
                    }
                }

                // ccc counts rows within the current column, rrr is the vertical slot and ppp is
                // the column index. Starting at -1 makes the first row wrap right away to slot 0,
                // column 0. For example, with Column = 3 on the first page, rows 0–2 get slots 0–2
                // in column 0, and row 3 wraps to slot 0 in column 1.
                double ccc = -1;
                double rrr = -1;
                double ppp = -1;
                for (int i = 0; i < dsValue.Tables[0].Rows.Count; i++)
                {
                    ccc++;
                    rrr++;
                    double num = numberOfColumn;
                    // On later pages the first column holds fewer rows, because the first page has
                    // already used firstPageDefRowCount of them. With Column = 3 and a count of 1,
                    // num is 2 while i is 0 or ppp is 0.
                    if ((!isFirstPage) && (firstPageDefRowCount > 0) && ((i == 0) || (ppp == 0)))
                    {
                        num = numberOfColumn - firstPageDefRowCount;
                    }
                    // This modulo decides when to start a new column. Continuing that example, row
                    // 2 gives 2 % 2 == 0 and moves on to column 1.
                    if (ccc % num == 0)
                    {
                        rrr = 0;
                        ccc = 0;
                        ppp++;
                        //第二页以后需要偏移
                        if (!isFirstPage && firstPageDefRowCount > 0 && ppp >= 1)
                        {
                            // A negative slot moves the text up. With a count of 1, each column
                            // after the first starts one heightSpace above the base point and then
                            // holds 3 rows (slots -1, 0, 1).
                            rrr = 0 - firstPageDefRowCount;
                        }
                    }

                    // One MText is written for each value column that has a definition. Columns
                    // with no definition are skipped.
                    foreach (DataColumn dc in dsValue.Tables[0].Columns)
                    {
                        if (!pointDic.ContainsKey(dc))
                        {
                            continue;
                        }
                        DataRow ds1 = pointDic[dc];
                        double inDefDsFont = DwgHelper.GetFontSize(ds1);
                        string fontName = ds1[BlockAttributeProperties.FONTNAME].ToString();
                        double rotateValue = DwgHelper.GetRotateValue(ds1);
                        // If the definition gives no font, BIMHelper.SignFontName is used.
                        fontName = string.IsNullOrEmpty(fontName) ? BIMHelper.SignFontName : fontName;
                        string plotValue = dsValue.Tables[0].Rows[i][dc.ColumnName].ToString();
                        AttachmentPoint at = AttachmentPoint.MiddleCenter;
                        if (attachMentPointDic.ContainsKey(dc))
                        {
                            at = DwgHelper.GetAttachmentPoint(attachMentPointDic[dc], 1);
                        }
                        
                        minPoint = ds1[DefFields.XC] as double[];
                        maxPoint = ds1[DefFields.EXC] as double[];
                        // The insertion point is the point of the definition box that matches the
                        // chosen alignment. The box width becomes the text width passed to
                        // CreateMText.
                        double[] pointMTex = DwgHelper.GetAttachmentPoint(at, minPoint, maxPoint);
                        double insertPointX = pointMTex[0];
                        double insertPointY = pointMTex[1];
                        double widthSm = Math.Abs(maxPoint[0] - minPoint[0]);

                        // Both spacings are multiplied by dValue. The column index moves the text
                        // right and the slot moves it down, so slot -1 lifts it by one
                        // heightSpace.
                        insertPointX = insertPointX + ppp * widthSpace * dValue;
                        insertPointY = insertPointY - rrr * heightSpace * dValue;

                        pointMTex = new double[] {insertPointX, insertPointY, 0};

                        // The cell text for row i goes in with the definition's font size, font,
                        // rotation and alignment on the page layer.
                        DwgHelper.CreateMText(br, db, tran, pointMTex, dc.ColumnName, plotValue, inDefDsFont, fontName,
                            pageLayer, widthSm, dValue, rotateValue, at);
                    }
                }
            }
            finally
            {
                // This releases the lock taken at entry on every path, including the early
                // returns.
                Monitor.Exit(locker);
            }
        }

        /// <summary>
        /// 设置当前的图纸布局空间
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <param name="spaceName"></param>
        public static void SetCurrentSpace(string dwgFilePath, string spaceName)
        {
            // Any exception, including one from the lock or from DwgHelper, is swallowed, so
            // callers get no sign of a failure.
            try
            {
                object locker = DwgLocker.GetGlobalLocker(dwgFilePath);
                Monitor.Enter(locker);
                try
                {
                    DwgHelper.SetCurrentSpace(dwgFilePath,spaceName);
                }
                finally
                {
                    Monitor.Exit(locker);
                }
            }
            catch
            {
            }
        }
        
        /// <summary>
        /// Starts a print. The path, project directory and title are copied into a jp instance.
        /// Drawings with a UCS are refused when the configuration disallows it, and then the print
        /// form is shown or DoPrint is called under the drawing's lock.
        /// </summary>
        public static void Print(string dwgFilePath,string prjNameDir,bool usePrintForm, ref Hashtable myPrintParams,string unplotlayer, string print_title)
        {
            jp data = new jp();
            data.prjNameDir = prjNameDir;
            data.print_title = print_title;
            data.dwgFilePath = dwgFilePath;
            try
            {
                //确定打印前，如果dwgfilepath有值且配置参数不允许UCS对象时，要判定图纸中是否存在UCS
                if ((!string.IsNullOrEmpty(data.dwgFilePath)) && (BIMHelper.IsDWGFile(data.dwgFilePath)) && (!BIMConfig.AllowUCS))
                {
                    if (DwgHelper.CheckIsUCS(data.dwgFilePath))
                    {
                        BIMHelper.ShowMessage("图纸中存在UCS对象，不建议打印！若必须存在，请修改图纸签名的配置参数！");
                        return;
                    }
                }

                // DoCancel runs before the lock is taken. The document is then opened while the
                // lock is held.
                DoCancel();
                object locker = DwgLocker.GetGlobalLocker(data.dwgFilePath);
                Monitor.Enter(locker);
                try
                {
                    string signLayer = BIMHelper.PrintSignLayer;
                    OpenDocument(data.dwgFilePath);
                    if (usePrintForm)
                    {
                        jq pData = new jq();
                        pData.printData = data;
                        pData.blockRefHandles = null;
                        pData.printParams = myPrintParams;
                        // The tree node comes from the currentNode key. The as cast gives null
                        // when the key is missing or holds another type.
                        pData.currentNode = pData.printParams["currentNode"] as TreeNode;

                        //如果都没有值则不进行打印
                        if (string.IsNullOrEmpty(pData.printData.dwgFilePath) && (pData.currentNode == null)) return;
                        // The multi-file form is wrapped so every branch below can invoke it the
                        // same way.
                        pData.do_show_print_form_multifiles = new MethodInvoker(pData.ShowPrintForm);


                        //如果是多图批量打印，则不需要进行弹窗提示
                        if (BIMHelper.ShowDwgPrintDialog)
                        {
                            // For a single DWG, the confirmation path uses ShowPrintFormByMsgFlag
                            // instead of the multi-file form.
                            MethodInvoker mi = new MethodInvoker(pData.ShowPrintFormByMsgFlag);
                            if (string.IsNullOrEmpty(pData.printData.dwgFilePath))
                            {
                                //如果是多图纸打印，则直接开始打印
                                pData.do_show_print_form_multifiles.Invoke();
                            }
                            else
                            {
                                //如果是在CAD中打开，则判定DWGFile的存在性
                                if (BIMHelper.IsDWGFile(pData.printData.dwgFilePath))
                                {
                                    //提示是否继续打印？
                                    if (s_PrintMsg_Ignore)
                                    {
                                        mi.Invoke();
                                    }
                                    else
                                    {
                                        using (FrmPrintMsg fp = new FrmPrintMsg())
                                        {
                                            // Any result other than OK prints nothing.
                                            if (fp.ShowDialog() == DialogResult.OK)
                                            {
                                                mi.Invoke();
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    //如果不是cad文件，则直接打印
                                    pData.do_show_print_form_multifiles.Invoke();
                                }
                            }
                        }
                        else
                        {
                            //如果是多图纸打印，则直接开始打印
                            pData.do_show_print_form_multifiles.Invoke();
                        }
                    }
                    else
                    {
                        // The direct path prints without a form. DoPrint writes its outcome back
                        // into myPrintParams under Result, ResultMessage and IND_FILE_LIST.
                        DoPrint(data.dwgFilePath, myPrintParams, unplotlayer, signLayer);
                    }
                }
                finally
                {
                    Monitor.Exit(locker);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so the caller must read the Hashtable or the
                // log to learn of a failure.
                CadApp.WriteLog("调用直接打印方法进行打印", ex);
            }
        }

        /// <summary>
        /// 调用直接打印方法进行打印
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <param name="hashtable"></param>
        /// <param name="unplotlayer"></param>
        /// <param name="signLayer"></param>
        private static void DoPrint(string dwgFilePath, Hashtable hashtable, string unplotlayer, string signLayer)
        {
            // The lock is held while the drawing is plotted, and the restore steps run in the
            // inner finally before it is released.
            object locker = DwgLocker.GetGlobalLocker(dwgFilePath);
            Monitor.Enter(locker);
            try
            {
                // -1 marks that CMDECHO has not been read yet, so the finally block restores it
                // only after a successful read.
                short cmdEcho = -1;
                PlotEngine plotEngine = null;
                List<string> lockLayers = new List<string>();
                try
                {
                    // lockLayers starts as an empty list, so the finally block can still relock
                    // safely if GetLockedLayers throws. Otherwise the same list is unlocked here
                    // and locked again there.
                    lockLayers = DwgHelper.GetLockedLayers(dwgFilePath);
                    //设置为打开锁定的图层
                    DwgHelper.SetLayersLocked(dwgFilePath, lockLayers, false);

                    //将不可打印图层设置成不可打印
                    DwgHelper.SetLayerPlottable(dwgFilePath, unplotlayer, false, false);

                    // These keys are required. A missing one makes ToString throw, which the catch
                    // below reports as Result false with the exception message.
                    DataSet dsPlotParams = hashtable["data"] as DataSet;
                    string plotConfigName = hashtable["plotername"].ToString();
                    string plotMediaName = hashtable["papersize"].ToString();
                    string plotTableName = hashtable["plotstyletablename"].ToString();
                    string filename = hashtable["filename"].ToString();
                    double[] grap_minPoint = hashtable["minpoint"] as double[];
                    double[] grap_maxPoint = hashtable["maxpoint"] as double[];
                    long scale = Convert.ToInt64(hashtable["blockscale"]);
                    // Optional flags and their defaults when the key is absent:
                    // IsUsePlotDevicePartSetting_DoPlot is true, center is false and horizontal is
                    // true.
                    bool IsUsePlotDevicePartSetting_DoPlot = Convert.ToBoolean(hashtable.ContainsKey("IsUsePlotDevicePartSetting_DoPlot") ? hashtable["IsUsePlotDevicePartSetting_DoPlot"] : true);
                    bool plotCenter = Convert.ToBoolean(hashtable.ContainsKey("center") ? hashtable["center"] : false);
                    bool plotHorizontal = Convert.ToBoolean(hashtable.ContainsKey("horizontal") ? hashtable["horizontal"] : true);
                    //输出目录
                    string isEnablePlotDevicePart = hashtable.ContainsKey("isEnablePlotDevicePart") && hashtable["isEnablePlotDevicePart"] != null ? hashtable["isEnablePlotDevicePart"].ToString() : null;
                    if(string.IsNullOrEmpty(isEnablePlotDevicePart))
                    {
                        isEnablePlotDevicePart = BIMHelper.TempDirectory;
                    }
                    Autodesk.AutoCAD.ApplicationServices.Document doc = DwgHelper.GetArxDocument(dwgFilePath);
                    string destination = Path.Combine(isEnablePlotDevicePart,filename);
                    // CMDECHO is saved as a short and set to 0 while plotting.
                    cmdEcho = (short) Autodesk.AutoCAD.ApplicationServices.Application.GetSystemVariable("CMDECHO");
                    Autodesk.AutoCAD.ApplicationServices.Application.SetSystemVariable("CMDECHO", 0);
                    plotEngine = PlotFactory.CreatePublishEngine();
                    Layout layout = DwgHelper.GetLayout(dwgFilePath);
                    PlotSettingsEx plotsetting = new PlotSettingsEx(layout);
                    // The plot uses a custom scale of 1 : GetBlockScale(blockscale) instead of a
                    // standard scale.
                    plotsetting.UseStandardScale = false;
                    plotsetting.Numerator = 1;
                    plotsetting.Denominator = BlockHelper.GetBlockScale(scale);
                    plotsetting.PlotConfigurationName = plotConfigName;
                    plotsetting.LocalMediaName = plotMediaName;
                    plotsetting.CurrentStyleSheet = plotTableName;
                    // PlotExtent is taken from the center flag and PlotCentered from the
                    // horizontal flag. A failure to set PlotCentered is ignored.
                    plotsetting.PlotExtent = plotCenter;
                    try
                    {
                        plotsetting.PlotCentered = plotHorizontal;
                    }
                    catch (Exception)
                    {
                    }
                    try
                    {
                        // Plot-to-file follows IsUsePlotDevicePartSetting_DoPlot. If the config
                        // cannot be read or set, the plot goes on without it.
                        Autodesk.AutoCAD.PlottingServices.PlotConfig plotconfig = plotsetting.GetCurrentConfig();
                        plotconfig.IsPlotToFile = IsUsePlotDevicePartSetting_DoPlot;
                    }
                    catch (Exception)
                    {
                    }
                    plotsetting.PlotReverse = true;

                    // Orientation is worked out by PlotTools from the drawing, the scale and the
                    // frame corners, not from the horizontal flag.
                    plotsetting.PlotHorizontal = PlotTools.CheckIsHorizontal(plotsetting, dwgFilePath, scale, grap_minPoint,grap_maxPoint);
                    plotsetting.PlotPaperUnitsLocal = "毫米";//如果是mm则打印力度不够大

                
                    // PlotFormat defaults to 1. Only center = true with format 1 plots the
                    // display. Every other case plots the window between minpoint and maxpoint.
                    int plotFormat = Convert.ToInt32(hashtable.ContainsKey("PlotFormat") ? hashtable["PlotFormat"] : 1);

                    #region 增加打印范围指定功能（图框）
                    if (plotCenter && plotFormat == 1)
                    {
                        plotsetting.PlotType = Autodesk.AutoCAD.DatabaseServices.PlotType.Display;
                    }
                    else
                    {
                        //设置打印范围为图框，点坐标应按左下和右上顺序取值
                        plotsetting.PlotWindowArea = PlotTools.GetPlotWindowArea(doc,grap_minPoint, grap_maxPoint);
                        //设置打印类型：Window
                        plotsetting.PlotType = Autodesk.AutoCAD.DatabaseServices.PlotType.Window;
                    }
                    #endregion

                    // The settings are written to the layout before plotting.
                    plotsetting.UpdatePlotSettings(layout.ObjectId);
                    // The destination is passed by ref, so Plot may change the file path used
                    // afterwards.
                    PlotTools.Plot(doc, plotEngine, layout, plotsetting, ref destination, 1, false, true, true);
                    string newDestination = null;
                    string tempDestination = null;
                    // When CheckFileName returns a temporary name, the plotted file is read from
                    // that name, copied to newDestination with overwrite, and the temporary copy
                    // is deleted.
                    CheckFileName(destination, out newDestination, out tempDestination);
                    if (!string.IsNullOrEmpty(tempDestination))
                    {
                        destination = tempDestination;
                    }
                  
                    if (!string.IsNullOrEmpty(tempDestination))
                    {
                        if (System.IO.File.Exists(destination))
                        {
                            FileService.CopyFile(destination, newDestination, true);
                            FileService.DeleteFile(destination);
                            destination = newDestination;
                        }
                    }
                    
                    // On success the caller receives the single output path and Result = true.
                    hashtable["IND_FILE_LIST"] = new string[] {destination};
                    hashtable["Result"] = true;
                }
                catch (Exception ex)
                {
                    // On failure Result is false and ResultMessage carries the exception text.
                    // IND_FILE_LIST is not set.
                    hashtable["Result"] = false;
                    hashtable["ResultMessage"] = ex.Message;
                    CadApp.WriteLog("批量打印", ex);
                }
                finally
                {
                    //恢复不可打印图层为可打印
                    DwgHelper.SetLayerPlottable(dwgFilePath, unplotlayer, true, false);
                    // The restore steps run in this order: plottability, the plot engine, CMDECHO,
                    // deletion of the sign layer, and finally relocking of the layers that were
                    // locked before.
                    if (plotEngine != null) plotEngine.Destroy();
                    //设置回原来的值
                    if (cmdEcho != -1)
                        Autodesk.AutoCAD.ApplicationServices.Application.SetSystemVariable("CMDECHO", cmdEcho);
                    //删除打印标识图层
                    DwgHelper.DeleteLayer(dwgFilePath, signLayer, true);
                    //恢复锁定的图层
                    DwgHelper.SetLayersLocked(dwgFilePath, lockLayers, true);
                }
            }
            finally
            {
                // This releases the per-file lock after all restore steps have finished.
                Monitor.Exit(locker);
            }
        }
        

        /// <summary>
        /// 给打印抛点（清空上一次打印的残留信息）
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <param name="printSignLayer">打印标识图层</param>
        /// <param name="printValues">打印资料</param>
        /// <param name="dsDrawingInfo"></param>
        /// <returns></returns>
        public static void DoBeforePrint(string dwgFilePath, string printSignLayer, DataSet printValues, DataSet dsDrawingInfo)
        {
            try
            {
                // DoCancel runs and the drawing is opened before the lock is taken, so both happen
                // even when printValues turns out to be empty.
                DoCancel();

                //将DWG文件打开
                OpenDocument(dwgFilePath, false);

                object locker = DwgLocker.GetGlobalLocker(dwgFilePath);
                Monitor.Enter(locker);
                try
                {
                    // With no print values, the drawing stays open and nothing else changes.
                    if (printValues == null)
                    {
                        return;
                    }
                    if (printValues.Tables[0].Rows.Count == 0)
                    {
                        return;
                    }

                    try
                    {
                        List<string> lockLayers = null;
                        AcadDocument acadDoc = DwgHelper.GetAcadDocument(dwgFilePath);
                        //打开锁定的图层
                        Autodesk.AutoCAD.ApplicationServices.Document doc = DwgHelper.GetArxDocument(dwgFilePath);
                        // All edits below share one document lock and one transaction, so the
                        // seals, the layer changes and the deletions are committed together.
                        using (DwgLocker dwgLocker = new DwgLocker(doc))
                        {
                            bool hasError = false;
                            Database db = doc.Database;
                            // Locked layers are read before the transaction unlocks them, so the
                            // same set can be locked again in the finally block.
                            lockLayers = DwgHelper.GetLockedLayers(dwgFilePath);
                            using (DwgTransaction tran = new DwgTransaction(db, dwgLocker))
                            {
                                try
                                {
                                    //格式化之后再设置为打开锁定的图层
                                    DwgHelper.SetLayersLocked(db, tran, lockLayers, false); //打开锁定图层

                                    //执行打印之前应该将图纸中存在的选签制作的打印标识删除（现在需求改变：让打印签名区块始终显示）
                                    if (BIMHelper.ShowSignValueLayerAlways)
                                    {
                                        // When ShowSignValueLayerAlways is set, the sign layer is
                                        // turned off here and turned back on by the outer finally
                                        // block.
                                        DwgHelper.SetSignLayerIsOff(db, tran, true);
                                    }
                                    DwgHelper.CreateLayer(db, tran, printSignLayer);                   //创建及打开文字打印图层
                                    DwgHelper.SetLayerIsOff(db, tran, printSignLayer, false);          //打开文字打印图层

                                    //删除原文字打印图层中的所有文字
                                    DwgHelper.DeleteLayerEntities(dwgFilePath,db, tran, new string[] { printSignLayer, LayerInfo.BOX_SIG });

                                    // The same dictionary is passed to every InsertSeal call for
                                    // this whole table.
                                    Dictionary<long, BlockReference> dic = new Dictionary<long, BlockReference>();
                                    Layout curLayout = DwgHelper.GetLayout(dwgFilePath);
                                    PlotSettingsEx layoutPlotSettings = new PlotSettingsEx(curLayout);
                                    // allowUCS is true only when the AllowUCS setting is the
                                    // string "0". A row is vertical only when its FORMAT is "竖"
                                    // and allowUCS is false.
                                    bool allowUCS = string.Equals(BIMConfig.GetBIMValue("AllowUCS"), "0");

                                    int totalCount = printValues.Tables[0].Rows.Count;
                                    using (Progress progress = new Progress(totalCount, "打印前检查值"))
                                    {
                                        foreach (DataRow dr in printValues.Tables[0].Rows)
                                        {
                                            progress.Next();
                                            // Each row can carry two handle sets. SignBlockHandles
                                            // use the layer-dependent corners with mode 1
                                            // (vertical) or 2. SignBlockOtherHandles use
                                            // MINPOINT/MAXPOINT with mode 3.
                                            string[] blockRefHandles = dr[GlobalConstString.SignBlockHandles] as string[];
                                            if ((blockRefHandles != null) && (blockRefHandles.Length > 0))
                                            {
                                                string layerName = dr[DrawingInfoFields.LAYERNAME].ToString();
                                                double rotateValue = DwgHelper.GetRotateValue(dr);
                                                // Rows without a layer name use MINPOINT/MAXPOINT.
                                                // Rows with one use WMINPOINT/WMAXPOINT.
                                                double[] minPoint =
                                                    (string.IsNullOrEmpty(layerName)
                                                         ? dr[DrawingInfoFields.MINPOINT]
                                                         : dr[DrawingInfoFields.WMINPOINT]) as double[];
                                                double[] maxPoint =
                                                    (string.IsNullOrEmpty(layerName)
                                                         ? dr[DrawingInfoFields.MAXPOINT]
                                                         : dr[DrawingInfoFields.WMAXPOINT]) as double[];
                                                //判定方向
                                                bool isVertical = (dr[DrawingInfoFields.FORMAT].ToString().Equals("竖", StringComparison.OrdinalIgnoreCase) && !allowUCS);

                                                // The arrays are changed in place, so the corners
                                                // stored in dr change too. Matching rows that are
                                                // handled later find their MINPOINT, MAXPOINT and
                                                // WMINPOINT cleared.
                                                MergeBorderHeadPoint(minPoint, maxPoint, dr);

                                                bool res1 = InsertSeal(acadDoc, db, tran, dic, dr, printSignLayer, minPoint, maxPoint, blockRefHandles, (isVertical ? 1 : 2), rotateValue, dsDrawingInfo);

                                                hasError = res1 || hasError;
                                            }

                                            string[] blockRefOtherHandles = dr[GlobalConstString.SignBlockOtherHandles] as string[];
                                            if (blockRefOtherHandles != null && blockRefOtherHandles.Length > 0)
                                            {
                                                //设定字体旋转角度
                                                double rotateValue = DwgHelper.GetRotateValue(dr);

                                                double[] extMinPoint = dr[DrawingInfoFields.MINPOINT] as double[];
                                                double[] extMaxPoint = dr[DrawingInfoFields.MAXPOINT] as double[];
                                                bool res2 = InsertSeal(acadDoc, db, tran, dic, dr, printSignLayer, extMinPoint, extMaxPoint, blockRefOtherHandles, 3, rotateValue, dsDrawingInfo);
                                                hasError = res2 || hasError;
                                            }
                                        }
                                    }
                                }
                                finally
                                {
                                    //最后再恢复锁定的图层
                                    DwgHelper.SetLayersLocked(db, tran, lockLayers, true);

                                    // The commit runs in finally after relocking, so seals
                                    // inserted before an exception are still committed. The
                                    // exception then reaches the catch that logs it.
                                    tran.Commit();//提交打印标识
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Insertion errors are logged and not rethrown.
                        CadApp.WriteLog("执行DoBeforePrint出错！", ex);
                    }
                    finally
                    {
                        // This runs even after an error, so the sign layer is turned on again
                        // whenever ShowSignValueLayerAlways is set.
                        if (BIMHelper.ShowSignValueLayerAlways)
                        {
                            DwgHelper.SetSignLayerIsOff(dwgFilePath, false);
                        }
                    }
                }
                finally
                {
                    Monitor.Exit(locker);
                }
            }
            catch
            {
               
            }
        }

        /// <summary>
        /// 合并签名的插入点
        /// 通常会出现的情况是，在填写信息时往往有空，导致会确定较大的合并区域
        /// </summary>
        /// <param name="minPoint"></param>
        /// <param name="maxPoint"></param>
        /// <param name="dr"></param>
        private static bool MergeBorderHeadPoint(double[] minPoint, double[] maxPoint, DataRow dr)
        {
            // Without a merge-rule column, or with an empty block name or rule, the corners stay
            // as they are and false is returned.
            if (!dr.Table.Columns.Contains(DrawingInfoFields.SIGNBLOCKMERGERULE))
            {
                return false; 
            }
            string blockName = dr[BaseConfigFields.SIGNBLOCK].ToString();
            string rule = dr[DrawingInfoFields.SIGNBLOCKMERGERULE].ToString();
            if (string.IsNullOrEmpty(blockName) || string.IsNullOrEmpty(rule))
            {
                return false;
            }
            long printDrawingInfoID = Convert.ToInt64(dr[DrawingInfoFields.PRINTDRAWINGINFOID]);
            // Quotes are doubled in the filter values. The query matches rows with the same print
            // drawing ID, merge rule and signature block.
            DataRow[] prs = dr.Table.Select(string.Format(DrawingInfoFields.PRINTDRAWINGINFOID + "={0} and " + DrawingInfoFields.SIGNBLOCKMERGERULE + "='{1}' and " + BaseConfigFields.SIGNBLOCK + "='{2}'", printDrawingInfoID, rule.Replace("'", "''"), blockName.Replace("'", "''")));
            // A merge needs at least two matches. The first match in select order is skipped, and
            // each later one is averaged into the passed corners.
            bool merge = prs.Length > 1;
            if (!merge)
            {
                return false;
            }
            int i = 1;
            while (i < prs.Length)
            {
                double[] minPoint1 = prs[i][DrawingInfoFields.MINPOINT] as double[];
                double[] maxPoint1 = prs[i][DrawingInfoFields.MAXPOINT] as double[];
                if ((minPoint1 != null) && (maxPoint1 != null))
                {
                    // The corners are halved one row at a time, so later rows weigh more. For
                    // example, min x values of 0 and 10 give 5, and a third value of 20 then gives
                    // 12.5, which is 0/4 + 10/4 + 20/2.
                    minPoint[0] = (minPoint[0] + minPoint1[0]) / 2;
                    minPoint[1] = (minPoint[1] + minPoint1[1]) / 2;
                    maxPoint[0] = (maxPoint[0] + maxPoint1[0]) / 2;
                    maxPoint[1] = (maxPoint[1] + maxPoint1[1]) / 2;
                }
                // After merging, the absorbed rows have their MINPOINT, MAXPOINT and WMINPOINT set
                // to null, and the merged box lives only in the passed arrays. These nulls apply
                // even to rows whose own corners were missing.
                prs[i][DrawingInfoFields.MINPOINT] = null;
                prs[i][DrawingInfoFields.MAXPOINT] = null;
                prs[i][DrawingInfoFields.WMINPOINT] = null;
                i++;
            }
            return merge;
        }

        /// <summary>
        /// 水平交换宽、高
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public static void ExchangeWidthAndHeight(ref double width, ref double height)
        {
            // The values are swapped through a temporary, so width 297 and height 210 become 210
            // and 297.
            double w = width;
            width = height;
            height = w;
        }
    }

    
}
