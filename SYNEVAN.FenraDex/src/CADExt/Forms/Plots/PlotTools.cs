/*
 * Wraps AutoCAD plotting and plot-configuration tasks in static helpers. Plot and MPlot drive a
 * PlotEngine through the fixed sequence BeginPlot, BeginDocument, BeginPage,
 * Begin/EndGenerateGraphics, EndPage, EndDocument, EndPlot. The sheet and plot progress helpers
 * keep an optional PlotProgressDialog in step with that sequence, and AbortPlot closes an engine
 * that fails partway. GetPlotWindowArea converts a window's corners from user coordinates to
 * display coordinates through TranslateCoordinates and the native acedTrans, and CheckIsHorizontal
 * uses that window. Other helpers save devices and their media names to XML and read them back,
 * copy named plot settings between databases, and list paper-space layouts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;

namespace SYNEVAN.FenraDex.CADExt.Forms.Plots
{
    public static class PlotTools
    {
        /// <summary>
        /// Native coordinate transform exported by acad.exe with the cdecl convention; the two
        /// IntPtr arguments are unmanaged result buffers naming the source and target coordinate
        /// systems, and the transformed point is written into the result array.
        /// </summary>
        [DllImport("acad.exe", CallingConvention = CallingConvention.Cdecl)]
        private static extern int acedTrans(double[] point, IntPtr fromRb, IntPtr toRb, int disp, double[] result);

        /// <summary>
        /// Reports whether the plotted window and the paper share the same orientation. Both window
        /// sides are divided by the block's X scale, the paper sides are made positive, and each
        /// pair is reduced to "width &gt;= height". For example, a 420 x 297 window with a 210 x
        /// 297 sheet gives true versus false, so the method returns false. A square side counts as
        /// landscape.
        /// </summary>
        public static bool CheckIsHorizontal(PlotSettingsEx plotSettings, string dwgFilePath, long blockHandle, double[] minPoint, double[] maxPoint)
        {
            var arxDoc = DwgHelper.GetArxDocument(dwgFilePath);
            var br = BlockHelper.GetBlockReference(dwgFilePath, blockHandle);
            var extents = GetPlotWindowArea(arxDoc, minPoint, maxPoint);
            var blockScale = br.ScaleFactors.X;
            double blockHeight = Math.Abs(extents.MaxPoint.Y - extents.MinPoint.Y) / blockScale;
            double blockWidth= Math.Abs(extents.MaxPoint.X - extents.MinPoint.X) / blockScale;
            double paperHeight = Math.Abs(plotSettings.PlotPaperSize.Y);
            double paperWidth = Math.Abs(plotSettings.PlotPaperSize.X);
            return (blockWidth >= blockHeight) == (paperWidth >= paperHeight);
        }

        /// <summary>
        /// Maps the plugin's CoordSystem to the COM AcCoordinateSystem. Any value that matches none
        /// of the four cases returns the enum's default value.
        /// </summary>
        public static Autodesk.AutoCAD.Interop.Common.AcCoordinateSystem ConvertCoordSystem(CoordSystem cs)
        {
            var fromCoordSystem = default(Autodesk.AutoCAD.Interop.Common.AcCoordinateSystem);
            switch (cs)
            {
                case CoordSystem.DCS:
                    fromCoordSystem = Autodesk.AutoCAD.Interop.Common.AcCoordinateSystem.acDisplayDCS;
                    break;
                case CoordSystem.PSDCS:
                    fromCoordSystem = Autodesk.AutoCAD.Interop.Common.AcCoordinateSystem.acPaperSpaceDCS;
                    break;
                case CoordSystem.UCS:
                    fromCoordSystem = Autodesk.AutoCAD.Interop.Common.AcCoordinateSystem.acUCS;
                    break;
                case CoordSystem.WCS:
                    fromCoordSystem = Autodesk.AutoCAD.Interop.Common.AcCoordinateSystem.acWorld;
                    break;
            }
            return fromCoordSystem;
        }

        /// <summary>
        /// Converts a point between coordinate systems through acedTrans. Each CoordSystem value is
        /// wrapped in its own ResultBuffer under type code 5003, and the buffer's UnmanagedObject
        /// pointer goes to the native call. A nonzero disp makes acedTrans treat the point as a
        /// displacement, not a position. The result array starts as all zeros before acedTrans
        /// fills it.
        /// </summary>
        public static Autodesk.AutoCAD.Geometry.Point3d TranslateCoordinates(Autodesk.AutoCAD.Geometry.Point3d pt, CoordSystem from, CoordSystem to, int disp)
        {
            var outval = new double[3];
            acedTrans(
                pt.ToArray(),
                new Autodesk.AutoCAD.DatabaseServices.ResultBuffer(new Autodesk.AutoCAD.DatabaseServices.TypedValue(5003, from)).UnmanagedObject,
                new Autodesk.AutoCAD.DatabaseServices.ResultBuffer(new Autodesk.AutoCAD.DatabaseServices.TypedValue(5003, to)).UnmanagedObject,
                disp,
                outval);
            return new Autodesk.AutoCAD.Geometry.Point3d(outval);
        }

        /// <summary>
        /// Convenience overload that passes disp 0, so the point is transformed as a position.
        /// </summary>
        public static Autodesk.AutoCAD.Geometry.Point3d TranslateCoordinates(Autodesk.AutoCAD.Geometry.Point3d pt, CoordSystem from, CoordSystem to)
        {
            return TranslateCoordinates(pt, from, to, 0);
        }

        /// <summary>
        /// Turns two window corners into a display-coordinate Extents2d for plotting. When
        /// CadUtility.IsUseUCSMatrix reports that a UCS is in use, both corners first go through
        /// the inverse of the editor's current UCS. Then both go from UCS to DCS.
        /// CadUtility.CheckUCSMatrix receives them by reference and can replace them before the
        /// extents are built. The Matrix3d is only meaningful inside the UCS branch.
        /// </summary>
        public static Autodesk.AutoCAD.DatabaseServices.Extents2d GetPlotWindowArea(Autodesk.AutoCAD.ApplicationServices.Document arxDoc, double[] minPoint, double[] maxPoint)
        {
            var db = arxDoc.Database;
            var pointMin = new Autodesk.AutoCAD.Geometry.Point3d(minPoint);
            var pointMax = new Autodesk.AutoCAD.Geometry.Point3d(maxPoint);
            var mTrans = new Autodesk.AutoCAD.Geometry.Matrix3d();
            if (CadUtility.IsUseUCSMatrix(arxDoc.Database))
            {
                mTrans = arxDoc.Editor.CurrentUserCoordinateSystem.Inverse();
                pointMin = pointMin.TransformBy(mTrans);
                pointMax = pointMax.TransformBy(mTrans);
            }
            pointMin = TranslateCoordinates(pointMin, CoordSystem.UCS, CoordSystem.DCS);
            pointMax = TranslateCoordinates(pointMax, CoordSystem.UCS, CoordSystem.DCS);
            CadUtility.CheckUCSMatrix(db, ref pointMin, ref pointMax);
            return new Autodesk.AutoCAD.DatabaseServices.Extents2d(pointMin.X, pointMin.Y, pointMax.X, pointMax.Y);
        }

        /// <summary>
        /// Plots one layout as a single-sheet job and returns the engine's end-of-plot status.
        /// fileName is passed by reference: when it is non-empty, it is rebuilt with the driver's
        /// default extension, and any existing file at that path is deleted before the engine
        /// writes. A failure in BeginGenerateGraphics ends the job through AbortPlot and throws.
        /// Failures while validating, while ending graphics and after EndPage are swallowed or
        /// logged. Cancel is the result only when the plot never reaches EndPage.
        /// </summary>
        public static Autodesk.AutoCAD.PlottingServices.PreviewEndPlotStatus Plot(
            Autodesk.AutoCAD.ApplicationServices.Document arxDoc, 
            Autodesk.AutoCAD.PlottingServices.PlotEngine engine, 
            Autodesk.AutoCAD.DatabaseServices.Layout layout,
            Autodesk.AutoCAD.DatabaseServices.PlotSettings ps,
            ref string fileName,
            int copies,
            bool isPreview,
            bool showProgressDialog,
            bool plotToFile)
        {
            // Stays null when no progress dialog is wanted; the engine and the sheet helpers
            // accept or skip a null dialog.
            Autodesk.AutoCAD.PlottingServices.PlotProgressDialog plotDlg = null;
            if (showProgressDialog)
            {
                plotDlg = new Autodesk.AutoCAD.PlottingServices.PlotProgressDialog(isPreview, 1, true);
                var sPlotFileName = Autodesk.AutoCAD.DatabaseServices.SymbolUtilityServices.GetSymbolNameFromPathName(fileName, "AcDbText");
                plotDlg.set_PlotMsgString(Autodesk.AutoCAD.PlottingServices.PlotMessageIndex.CancelJobButtonMessage, "绘图进度[正在绘制[" + layout.LayoutName + "] - " + sPlotFileName + "]");
            }
            string sTitle = isPreview ? "打印预览" : "批量打印";
            string fileFolder = Path.GetDirectoryName(fileName);
            Log.Write2(sTitle + "PlotStep1");
            var eStatus = Autodesk.AutoCAD.PlottingServices.PreviewEndPlotStatus.Cancel;
            // The validated PlotInfo carries both the layout and the override settings, so the
            // layout's own saved settings are not what drive the output.
            var piNew = new Autodesk.AutoCAD.PlottingServices.PlotInfo();
            piNew.Layout = layout.ObjectId;
            piNew.OverrideSettings = ps;
            var piValidator = new Autodesk.AutoCAD.PlottingServices.PlotInfoValidator();
            // MatchEnabled lets the validator substitute the closest matching media when the
            // requested paper is not offered by the device.
            piValidator.MediaMatchingPolicy = Autodesk.AutoCAD.PlottingServices.MatchingPolicy.MatchEnabled;
            Log.Write2(sTitle + "PlotStep2");
            try
            {
                // Validation failures are ignored so plotting still goes ahead. Checkext later
                // reads ValidatedConfig, which depends on this call.
                piValidator.Validate(piNew);
            }
            catch { }
            Log.Write2(sTitle + "PlotStep3");
            if (!string.IsNullOrEmpty(fileName))
            {
                // The extension comes from the device's validated configuration, so the same base
                // name can end in different extensions on different devices.
                fileName = System.IO.Path.Combine(fileFolder, fileName) + Checkext(ps, piNew);
                FileService.DeleteFile(fileName);
            }
            Log.Write2(sTitle + "PlotStep4");
            if (showProgressDialog)
            {
                StartPlotProgress(arxDoc, plotDlg, isPreview);
            }
            // BeginPlot must precede BeginDocument. Passing a null dialog runs the job without
            // progress UI.
            engine.BeginPlot(plotDlg, null);
            Log.Write2(sTitle + "PlotStep5");
            engine.BeginDocument(piNew, arxDoc.Name, null, copies, plotToFile, fileName);
            Log.Write2(sTitle + "PlotStep6");
            if (plotDlg != null)
            {
                StartSheetProgress(plotDlg);
            }
            Log.Write2(sTitle + "PlotStep7");
            // 创建发送的图纸信息
            var ppBlock = new Autodesk.AutoCAD.PlottingServices.PlotPageInfo();
            // The third argument marks this page as the last sheet, which holds true because this
            // method plots exactly one layout.
            engine.BeginPage(ppBlock, piNew, true, null);
            Log.Write2(sTitle + "PlotStep8");
            // 开始准备图形
            try
            {
                engine.BeginGenerateGraphics(null);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                // Closes the document and plot that were already begun, so the engine is not left
                // mid-job, before the exception leaves this method.
                AbortPlot(engine, plotDlg);
                throw new Exception("[1]传递给设备驱动程序的指定文件名无效。");
            }

            Log.Write2(sTitle + "PlotStep9");
            // 完成图形文件的准备工作
            try
            {
                if (plotDlg != null) plotDlg.SheetProgressPos = 50;
                engine.EndGenerateGraphics(null);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
            Log.Write2(sTitle + "PlotStep10");
            // 完成布局的绘图
            try
            {
                // EndPage fills this object. Its Status carries the user's choice when the job is
                // a preview.
                Autodesk.AutoCAD.PlottingServices.PreviewEndPlotInfo pePrevInfo = new Autodesk.AutoCAD.PlottingServices.PreviewEndPlotInfo();
                engine.EndPage(pePrevInfo);

                eStatus = pePrevInfo.Status;
            }
            catch
            {
                // A failure in EndPage is reported as a normal finish, not as a cancel.
                eStatus = Autodesk.AutoCAD.PlottingServices.PreviewEndPlotStatus.Normal;
            }
            try
            {
                Log.Write2(sTitle + "PlotStep13");
                if (plotDlg != null)
                {
                    EndSheetProgress(plotDlg);
                }

                // EndSheetProgress, EndDocument, EndPlotProgress and EndPlot run in the reverse
                // order of their Begin counterparts. Their errors are ignored, so the status found
                // above is still returned.
                engine.EndDocument(null);
                Log.Write2(sTitle + "PlotStep14");
                if (plotDlg != null)
                {
                    EndPlotProgress(plotDlg);
                }
                engine.EndPlot(null);
            }
            catch {
            }
            return eStatus;
        }
        /// <summary>
        /// Plots several layouts as one multi-sheet job, or previews a single one. A previewNum of
        /// 1 or more is a 1-based index into layouts: previewNum 2 previews only layouts[1]. A
        /// value below 1 plots every layout. The engine's BeginPlot and BeginDocument run only on
        /// the first page, and each later layout adds just a page. Any exception aborts the started
        /// job, or disposes the unused dialog, and is rethrown. The returned status is the status
        /// of the last page.
        /// </summary>
        public static Autodesk.AutoCAD.PlottingServices.PreviewEndPlotStatus MPlot(Autodesk.AutoCAD.ApplicationServices.Document doc,
            Autodesk.AutoCAD.PlottingServices.PlotEngine engine,
            List<Autodesk.AutoCAD.DatabaseServices.Layout> layouts,
            Autodesk.AutoCAD.DatabaseServices.PlotSettings ps,
            string fileName,
            int previewNum,
            int copies,
            bool showProgressDialog,
            bool plotToFile)
        {
            var curPageNum = 1;
            var isPreview = previewNum >= 1;
            Autodesk.AutoCAD.PlottingServices.PlotProgressDialog plotDlg = null;
            // The dialog is sized for every layout, even when a preview plots only one.
            if (showProgressDialog) plotDlg = new Autodesk.AutoCAD.PlottingServices.PlotProgressDialog(isPreview, layouts.Count, true);
            var eStatus = Autodesk.AutoCAD.PlottingServices.PreviewEndPlotStatus.Cancel;
            var predLayouts = new List<Autodesk.AutoCAD.DatabaseServices.Layout>();
            if (isPreview && previewNum >= 1) predLayouts.Add(layouts[previewNum - 1]);
            else predLayouts.AddRange(layouts);
            var plotStarted = false;
            try
            {
            foreach (var layout in predLayouts)
            {
                var piNew = new Autodesk.AutoCAD.PlottingServices.PlotInfo();
                piNew.Layout = layout.ObjectId;
                // Each layout is made current before it is validated and plotted, so the drawing
                // ends on the last layout plotted.
                Autodesk.AutoCAD.DatabaseServices.LayoutManager.Current.CurrentLayout = layout.LayoutName;
                piNew.OverrideSettings = ps;
                var piValidator = new Autodesk.AutoCAD.PlottingServices.PlotInfoValidator();
                piValidator.MediaMatchingPolicy = Autodesk.AutoCAD.PlottingServices.MatchingPolicy.MatchEnabled;
                piValidator.Validate(piNew);
                if (plotDlg != null)
                {
                    var sPlotFileName = Autodesk.AutoCAD.DatabaseServices.SymbolUtilityServices.GetSymbolNameFromPathName(doc.Name, "AcDbText");
                    plotDlg.set_PlotMsgString(Autodesk.AutoCAD.PlottingServices.PlotMessageIndex.CancelJobButtonMessage, sPlotFileName + "-" + layout.LayoutName);
                }
                if (curPageNum == 1)
                {
                    if (showProgressDialog)
                        StartPlotProgress(doc, plotDlg, isPreview);
                    engine.BeginPlot(plotDlg, null);
                    plotStarted = true;
                    engine.BeginDocument(piNew, doc.Name, null, copies, plotToFile, fileName);
                }
                if (plotDlg != null)
                {
                    StartSheetProgress(plotDlg);
                }
                // 创建发送的图纸信息
                var ppBlock = new Autodesk.AutoCAD.PlottingServices.PlotPageInfo();
                // The last-sheet flag becomes true only on the final page. With three layouts, it
                // is false for pages 1 and 2 and true for page 3.
                engine.BeginPage(ppBlock, piNew, curPageNum == predLayouts.Count, null);
                // 开始准备图形
                engine.BeginGenerateGraphics(null);
                // 完成图形文件的准备工作
                if (plotDlg != null) plotDlg.SheetProgressPos = 50;
                engine.EndGenerateGraphics(null);
                // 完成布局的绘图
                var pePrevInfo = new Autodesk.AutoCAD.PlottingServices.PreviewEndPlotInfo();
                engine.EndPage(pePrevInfo);
                eStatus = pePrevInfo.Status;
                if (plotDlg != null)
                {
                    EndSheetProgress(plotDlg);
                }
                curPageNum++;
                // The overall bar advances by integer division. With three layouts each page adds
                // 33, reaching 99 before EndPlotProgress sets it to 100.
                if (plotDlg != null) plotDlg.PlotProgressPos += 100 / layouts.Count;
            }
            }
            catch
            {
                // plotStarted tells whether BeginPlot already ran. Only then do EndDocument and
                // EndPlot have to be called to close the engine.
                if (plotStarted) AbortPlot(engine, plotDlg);
                else if (plotDlg != null) plotDlg.Dispose();
                throw;
            }
            engine.EndDocument(null);
            if (plotDlg != null)
                EndPlotProgress(plotDlg);
            engine.EndPlot(null);
            return eStatus;
        }

        /// <summary>
        /// Resets the sheet bar to a range of 0 to 100 before a sheet starts. Plot and MPlot call
        /// it after BeginDocument and before BeginPage.
        /// </summary>
        public static void StartSheetProgress(Autodesk.AutoCAD.PlottingServices.PlotProgressDialog plotDlg)
        {
            plotDlg.LowerSheetProgressRange = 0;
            plotDlg.UpperSheetProgressRange = 100;
            plotDlg.SheetProgressPos = 0;
            plotDlg.OnBeginSheet();
        }

        /// <summary>
        /// Completes the sheet bar. It must follow EndPage for the same sheet.
        /// </summary>
        public static void EndSheetProgress(Autodesk.AutoCAD.PlottingServices.PlotProgressDialog plotDlg)
        {
            plotDlg.SheetProgressPos = 100;
            plotDlg.OnEndSheet();
        }

        /// <summary>
        /// Sets the dialog's captions from the drawing's name, resets the overall bar to a range of
        /// 0 to 100, starts the plot, and shows the dialog. Callers run it before engine.BeginPlot.
        /// SheetProgressCaption is set twice, and the later text is the one shown.
        /// </summary>
        public static void StartPlotProgress(Autodesk.AutoCAD.ApplicationServices.Document doc, Autodesk.AutoCAD.PlottingServices.PlotProgressDialog plotDlg, bool isPreview)
        {
            var sPlotFileName = Autodesk.AutoCAD.DatabaseServices.SymbolUtilityServices.GetSymbolNameFromPathName(doc.Name, "AcDbText");
            var sMsgCaption = isPreview ? "正在进行打印预览" : "正在进行批量打印";
            plotDlg.set_PlotMsgString(Autodesk.AutoCAD.PlottingServices.PlotMessageIndex.DialogTitle, sMsgCaption);
            plotDlg.set_PlotMsgString(Autodesk.AutoCAD.PlottingServices.PlotMessageIndex.SheetProgressCaption, "正在打印 - " + sPlotFileName);
            plotDlg.set_PlotMsgString(Autodesk.AutoCAD.PlottingServices.PlotMessageIndex.SheetNameToolTip, "取消打印当前图纸");
            plotDlg.set_PlotMsgString(Autodesk.AutoCAD.PlottingServices.PlotMessageIndex.SheetSetName, "确认打印...");
            plotDlg.set_PlotMsgString(Autodesk.AutoCAD.PlottingServices.PlotMessageIndex.SheetProgressCaption, "图纸打印进度");
            plotDlg.LowerPlotProgressRange = 0;
            plotDlg.UpperPlotProgressRange = 100;
            plotDlg.PlotProgressPos = 0;
            plotDlg.OnBeginPlot();
            plotDlg.IsVisible = true;
        }

        /// <summary>
        /// Completes and disposes the dialog. After this call the dialog cannot be used again.
        /// Errors are only logged, so callers that are closing the engine still continue to
        /// EndPlot.
        /// </summary>
        public static void EndPlotProgress(Autodesk.AutoCAD.PlottingServices.PlotProgressDialog plotDlg)
        {
            try
            {
                plotDlg.PlotProgressPos = 100;
                plotDlg.OnEndPlot();
                plotDlg.Dispose();
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }

        public static void DeviceMeidaToXML(string fileName)
        {
            var xml = new XmlDocument();
            var root = xml.CreateElement("Devices");
            xml.AppendChild(root);
            var psv = Autodesk.AutoCAD.DatabaseServices.PlotSettingsValidator.Current;
            var devices = psv.GetPlotDeviceList();
            var ps = new Autodesk.AutoCAD.DatabaseServices.PlotSettings(true);
            foreach (var deviseName in devices)
            {
                var deviceNode = xml.CreateElement("Device");
                deviceNode.SetAttribute("Name", deviseName);
                psv.SetPlotConfigurationName(ps, deviseName, null);
                psv.RefreshLists(ps);
                var media = psv.GetCanonicalMediaNameList(ps);
                foreach (var m in media)
                {
                    if (m.Equals("ISO_full_bleed_A3_(420.00_x_297.00_MM)", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    var mediaNode = xml.CreateElement("Media");
                    mediaNode.SetAttribute("Name", m);
                    deviceNode.AppendChild(mediaNode);
                }
                root.AppendChild(deviceNode);
            }
            xml.Save(fileName);
        }

        /// <summary>
        /// Returns the media names listed under each Device element whose Name equals deviceName
        /// exactly, with case counting. If the device name appears twice, the media of both entries
        /// are joined. The result is empty when no device matches. Every Media element is expected
        /// to carry a Name attribute.
        /// </summary>
        public static List<string> MeidasFromXML(string fileName, string deviceName)
        {
            var result = new List<string>();
            var xml = new XmlDocument();
            // A null resolver keeps the document from loading external DTDs or entities while the
            // file is read.
            xml.XmlResolver = null;
            xml.Load(fileName);
            var nodes = xml.SelectNodes("/Devices/Device/Media");
            foreach (XmlNode node in nodes)
            {
                if (((XmlElement)node.ParentNode).GetAttribute("Name") != deviceName) continue;
                result.Add(node.Attributes["Name"].Value);
            }
            return result;
        }

        /// <summary>
        /// Returns every Device Name in file order, duplicates included.
        /// </summary>
        public static List<string> DevicesFromXML(string fileName)
        {
            var result = new List<string>();
            var xml = new XmlDocument();
            xml.XmlResolver = null;
            xml.Load(fileName);
            var nodes = xml.SelectNodes("/Devices/Device");
            foreach (XmlNode node in nodes)
            {
                result.Add(node.Attributes["Name"].Value);
            }
            return result;
        }

        /// <summary>
        /// Copies one named plot setting from sourceDb into destdb, keeping its model or paper
        /// type. If the source dictionary has no entry of that name, nothing is added. The source
        /// transaction is opened outside the destination one and is committed last. Both are
        /// committed in finally blocks, so they commit even when the copy throws.
        /// </summary>
        public static void CopyPlotSettings(Autodesk.AutoCAD.DatabaseServices.Database destdb, Autodesk.AutoCAD.DatabaseServices.Database sourceDb, string plotSettingName)
        {
            using (var sourceTrans = new DwgTransaction(sourceDb))
            {
                try
                {
                    using (var destTrans = new DwgTransaction(destdb))
                    {
                        try
                        {
                            var plotSettingsDict = sourceTrans.GetObject(sourceDb.PlotSettingsDictionaryId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.DBDictionary;
                            if (plotSettingsDict != null && plotSettingsDict.Contains(plotSettingName))
                            {
                                var id = plotSettingsDict.GetAt(plotSettingName);
                                var ps = sourceTrans.GetObject(id, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.PlotSettings;
                                // A new PlotSettings is built with the source's ModelType, because
                                // a setting of the wrong type would not fit the layouts it is
                                // meant for.
                                var ps1 = new Autodesk.AutoCAD.DatabaseServices.PlotSettings(ps.ModelType);
                                ps1.CopyFrom(ps);
                                ps1.AddToPlotSettingsDictionary(destdb);
                                // The copy joins the destination dictionary first and is then
                                // registered with the destination transaction, so committing that
                                // transaction saves it.
                                destTrans.AddNewlyCreatedDBObject(ps1, true);
                            }
                        }
                        finally
                        {
                            destTrans.Commit();
                        }
                    }
                }
                finally
                {
                    sourceTrans.Commit();
                }
            }
        }
        /// <summary>
        /// Copies every plot setting in the source dictionary into destdb, in dictionary order,
        /// with the same transaction order and commit-in-finally as the named overload.
        /// </summary>
        public static void CopyPlotSettings(Autodesk.AutoCAD.DatabaseServices.Database destdb, Autodesk.AutoCAD.DatabaseServices.Database sourceDb)
        {
            using (var sourceTrans = new DwgTransaction(sourceDb))
            {
                try
                {
                    using (var destTrans = new DwgTransaction(destdb))
                    {
                        try
                        {
                            var plotSettingsDict = sourceTrans.GetObject(sourceDb.PlotSettingsDictionaryId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.DBDictionary;
                            foreach (Autodesk.AutoCAD.DatabaseServices.DBDictionaryEntry kv in plotSettingsDict)
                            {
                                var id = kv.Value;
                                var ps = sourceTrans.GetObject(id, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.PlotSettings;
                                var ps1 = new Autodesk.AutoCAD.DatabaseServices.PlotSettings(ps.ModelType);
                                ps1.CopyFrom(ps);
                                ps1.AddToPlotSettingsDictionary(destdb);
                                destTrans.AddNewlyCreatedDBObject(ps1, true);
                            }
                        }
                        finally
                        {
                            destTrans.Commit();
                        }
                    }
                }
                finally
                {
                    sourceTrans.Commit();
                }
            }
        }

        /// <summary>
        /// Lists the layout objects of all paper-space blocks in block table order, which need not
        /// match the tab order. Model space is skipped by a name comparison that ignores case.
        /// ObjectId.GetObject needs an active top transaction on db, so callers must open one
        /// first.
        /// </summary>
        public static List<Autodesk.AutoCAD.DatabaseServices.Layout> GetAllLayouts(Autodesk.AutoCAD.DatabaseServices.Database db)
        {
            var result = new List<Autodesk.AutoCAD.DatabaseServices.Layout>();
            var BlockTbl = (Autodesk.AutoCAD.DatabaseServices.BlockTable)db.BlockTableId.GetObject(Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
            foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId ObjectId in BlockTbl)
            {
                Autodesk.AutoCAD.DatabaseServices.BlockTableRecord BlockTblRcd = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)ObjectId.GetObject(Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                if (!BlockTblRcd.IsLayout) continue;
                if (BlockTblRcd.Name.ToUpper() == Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace.ToUpper()) continue;
                var layout = BlockTblRcd.LayoutId.GetObject(Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Layout;
                result.Add(layout);
            }
            return result;
        }

        #region 私有方法
        /// <summary>
        /// Closes an engine after a failed job: each step runs in its own try, so a failing
        /// EndDocument still lets the dialog close and EndPlot run.
        /// </summary>
        private static void AbortPlot(Autodesk.AutoCAD.PlottingServices.PlotEngine engine, Autodesk.AutoCAD.PlottingServices.PlotProgressDialog plotDlg)
        {
            try { engine.EndDocument(null); } catch (Exception ex) { Log.Write(ex); }
            if (plotDlg != null) EndPlotProgress(plotDlg);
            try { engine.EndPlot(null); } catch (Exception ex) { Log.Write(ex); }
        }

        /// <summary>
        /// Returns the device's default file extension from the validated configuration. That value
        /// exists only after PlotInfoValidator.Validate has run on ppinew.
        /// </summary>
        private static string Checkext(Autodesk.AutoCAD.DatabaseServices.PlotSettings ps, Autodesk.AutoCAD.PlottingServices.PlotInfo ppinew)
        {
            var s1 = ppinew.ValidatedConfig.DefaultFileExtension;
            return s1;
        }
        #endregion
    }
}
