/*
 * Supplies the plotting side of the print form. It filters the sheet table into a sorted print
 * list and copies each row's stored printer, media, style, orientation and scale values onto a
 * PlotSettingsEx. It then applies a window plot area for a layout and drives a publish engine to
 * plot one sheet to a file. Grid events load the current row's settings into the device, media,
 * style and orientation controls, and selection changes zoom the drawing to that row's window.
 * Picking handlers hide the form while blocks or layers are chosen, pass the result to AddData and
 * show the form again. The public Show methods switch which of the three docked panels is visible.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.PlottingServices;
using SYNEVAN.FenraDex;
using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.CADExt.Forms.Plots;
using SYNEVAN.FenraDex.Forms;
using Layout = Autodesk.AutoCAD.DatabaseServices.Layout;

namespace SYNEVAN.FenraDex.CADExt.Forms
{
    /// <summary>
    /// 打印窗体
    /// </summary>
    public partial class FrmPrint : BaseForm
    {
        #region 方法

        /// <summary>
        /// 返回过滤后的打印记录依次
        /// </summary>
        /// <param name="layoutName"></param>
        /// <param name="printSpaces"></param>
        /// <returns></returns>
        private DataSet GetCurrentPrintDataSet(string layoutName, List<string> printSpaces)
        {
            // Clone copies only the schema, so the result has the same columns and no rows until
            // matching rows are imported; with no match it comes back empty.
            DataSet dsClone = m_currMaxData.Clone();
            try
            {
                // The CurrentCellChanged handler returns at once while igo is true; the finally
                // block clears it even when sorting or importing throws.
                igo = true;
                //按照Order
                m_currMaxData.Tables[0].DefaultView.Sort = "Order";
                //如果有InnerOrder字段，则加到排序中
                if (m_currMaxData.Tables[0].Columns.Contains("InnerOrder"))
                {
                    // The sort becomes "Order,InnerOrder", so rows with equal Order are ranked by
                    // InnerOrder. The sort stays on m_currMaxData's default view after this method
                    // returns.
                    m_currMaxData.Tables[0].DefaultView.Sort = m_currMaxData.Tables[0].DefaultView.Sort + ",InnerOrder";
                }

                // Rows are walked in the view's sorted order, so the imported rows keep that order
                // in the clone.
                foreach (DataRowView drv in m_currMaxData.Tables[0].DefaultView)
                {
                    //如果是打印项，并且图纸页属于当前布局下的图纸页
                    if (Convert.ToBoolean(drv["Print"]) && printSpaces.Contains(drv["LayoutName"].ToString()))
                    {
                        // A null or empty layoutName takes every printable row whose layout is in
                        // printSpaces; otherwise only rows whose LayoutName equals layoutName
                        // ignoring case, so "A1" matches "a1" but not "A1 ".
                        if (string.IsNullOrEmpty(layoutName))
                        {
                            // ImportRow copies the row's values and state into the clone, so later
                            // edits to the returned rows do not touch m_currMaxData.
                            dsClone.Tables[0].ImportRow(drv.Row);
                        }
                        else if (drv["LayoutName"].ToString().Equals(layoutName, StringComparison.OrdinalIgnoreCase))
                        {
                            dsClone.Tables[0].ImportRow(drv.Row);
                        }
                    }
                }
            }
            finally
            {
                igo = false;
            }
            return dsClone;
        }

        /// <summary>
        /// 设置打印进度条
        /// </summary>
        /// <param name="max"></param>
        /// <param name="value"></param>
        private void SetPercent(int max, int value)
        {
            // Maximum is set before Value so the new value is checked against the new maximum.
            // Value is shown one-based: max 5 and value 2 put the bar at 3 and the label reads
            // sheet 3 of 5.
            progressBar.Maximum = max;
            progressBar.Value = value + 1;
            progressBar.Refresh();
            lbProgress.Text = string.Format("正在打印共{0}张图纸中的第{1}张图纸...", max, value + 1);
        }

        /// <summary>
        /// 打印并保存Dwg到PDF文件
        /// </summary>
        /// <param name="drv"></param>
        /// <param name="plotSettings"></param>
        private void PlotAndSaveDwgPdf(bool sameNamePdf, DataRow drv, int index, bool isUseTempFile, string selectedLayoutName, Document doc, Layout layout, PlotSettingsEx plotSettings)
        {
            string dwgPath = drv["DwgPath"].ToString();
            string pdfPath = PrintParams["PrintPdfPath"].ToString();
            // The current BACKGROUNDPLOT value is saved before it is set to 0, so the finally
            // block can put it back whether or not plotting succeeds.
            short oldBackgroundPlot = Convert.ToInt16(Autodesk.AutoCAD.ApplicationServices.Application.GetSystemVariable("BACKGROUNDPLOT"));
            PlotEngine engine = null;
            try
            {
                string printPath = tbBrowsePath.Text;
                Autodesk.AutoCAD.ApplicationServices.Application.SetSystemVariable("BACKGROUNDPLOT", 0);
                //打印引擎
                engine = PlotFactory.CreatePublishEngine();
                // The output name from GeneratePltFileName is joined to the folder typed in
                // tbBrowsePath. savePath is passed by ref, and whatever value it holds after the
                // call is what gets written to PrintPdfPath.
                string savePath = Path.Combine(printPath, GeneratePltFileName(drv, selectedLayoutName));
                PlotTools.Plot(doc, engine, layout, plotSettings, ref savePath, (int)nudCopies.Value, false, true, plotSettings.IsPlotToFile);
                // With a temp file the row's PrintPdfPath is left as it was.
                if (!isUseTempFile)
                {
                    drv["PrintPdfPath"] = savePath;
                }
            }
            finally
            {
                // engine is still null if CreatePublishEngine threw, so Destroy is skipped then;
                // otherwise it runs even when Plot throws, before the system variable is restored.
                if (engine != null)
                {
                    engine.Destroy();
                }
                Autodesk.AutoCAD.ApplicationServices.Application.SetSystemVariable("BACKGROUNDPLOT", oldBackgroundPlot);
            }
        }

        /// <summary>
        /// 初始化打印设置
        /// </summary>
        /// <param name="drv"></param>
        /// <param name="plotSettings"></param>
        private void InitPlotSetting(DataRow drv, PlotSettingsEx plotSettings, bool isShowPageSet)
        {
            // Empty text columns below leave the earlier value on plotSettings in place, so a
            // reused PlotSettingsEx keeps whatever a previous row set for those fields.
            if (isShowPageSet)
            {
                ShowPageSetupInfo(drv);
            }
            string configName = drv["PlotConfigurationName"].ToString();
            string localMediaName = drv["LocalMediaName"].ToString();
            string pageSetupName = drv["PageSetupName"].ToString();
            //如果打印机不为空就设置打印机
            if (!string.IsNullOrEmpty(configName))
            {
                plotSettings.PlotConfigurationName = configName;
            }
            //如果打印机逻辑名不空就设置打印机逻辑名
            if (!string.IsNullOrEmpty(localMediaName))
            {
                plotSettings.LocalMediaName = localMediaName;
            }
            //如果打印样式不空就设置打印样式
            if (!string.IsNullOrEmpty(pageSetupName))
            {
                // The PageSetupName column is written to CurrentStyleSheet and turns plot styles
                // on; when it is empty, PlotPlotStyles is not touched.
                plotSettings.CurrentStyleSheet = pageSetupName;
                plotSettings.PlotPlotStyles = true;
            }
            // Each flag column is applied only when not DBNull. A value Convert.ToBoolean cannot
            // read, such as "yes", is logged and the field keeps its old value, so the remaining
            // columns are still applied.
            if (drv["PlotReverse"] != System.DBNull.Value)
            {
                try
                {
                    plotSettings.PlotReverse = Convert.ToBoolean(drv["PlotReverse"]);
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                }
            }
            if (drv["PlotHorizontal"] != System.DBNull.Value)
            {
                try
                {
                    plotSettings.PlotHorizontal = Convert.ToBoolean(drv["PlotHorizontal"]);
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                }
            }
            if (drv["PlotCentered"] != System.DBNull.Value)
            {
                try
                {
                    plotSettings.PlotCentered = Convert.ToBoolean(drv["PlotCentered"]);
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                }
            }
            if (drv["PlotExtent"] != DBNull.Value)
            {
                try
                {
                    plotSettings.PlotExtent = Convert.ToBoolean(drv["PlotExtent"]);
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                }
            }
            // Scale fields are read only when PlotExtent is false after the row's own PlotExtent
            // value has been applied; with extents plotting, the four scale columns are ignored.
            if (!plotSettings.PlotExtent)
            {
                if (drv["StdScaleTypeLocal"] != DBNull.Value)
                {
                    try
                    {
                        plotSettings.StdScaleTypeLocal = drv["StdScaleTypeLocal"].ToString();
                    }
                    catch (Exception ex)
                    {
                        Log.Write(ex);
                    }
                }
                if (drv["Numerator"] != DBNull.Value)
                {
                    try
                    {
                        // Numerator and Denominator are read and applied independently, so a bad
                        // Numerator is logged while a valid Denominator is still set.
                        plotSettings.Numerator = Convert.ToDouble(drv["Numerator"]);
                    }
                    catch (Exception ex)
                    {
                        Log.Write(ex);
                    }
                }
                if (drv["PlotPaperUnitsLocal"] != DBNull.Value)
                {
                    try
                    {
                        plotSettings.PlotPaperUnitsLocal = drv["PlotPaperUnitsLocal"].ToString();
                    }
                    catch (Exception ex)
                    {
                        Log.Write(ex);
                    }
                }
                if (drv["Denominator"] != DBNull.Value)
                {
                    try
                    {
                        plotSettings.Denominator = Convert.ToDouble(drv["Denominator"]);
                    }
                    catch (Exception ex)
                    {
                        Log.Write(ex);
                    }
                }
            }
        }

        /// <summary>
        /// 校验并初始化打印设置
        /// </summary>
        /// <param name="drv"></param>
        /// <param name="plotSettings"></param>
        /// <returns></returns>
        private bool ValidInitPlotSetting(Document doc, DataRow drv, Layout layout, PlotSettingsEx plotSettings)
        {
            // False comes back in two ways: an empty layout name shows a message and leaves
            // PrintParams alone, while any exception records Success false and its message in
            // PrintParams and writes a log entry.
            bool validFlag = true;
            try
            {
                string selectedLayoutName = drv["LayoutName"].ToString();
                //布局名为空时提示
                if (string.IsNullOrEmpty(selectedLayoutName))
                {
                    BIMHelper.ShowMessage("SOrS3q97PekweqWyPg==");
                    return false;
                }
                // No page setup info is shown during validation.
                InitPlotSetting(drv, plotSettings, false);
                //获得图纸范围
                double[] paperMin = drv["PlotWindowAreaMin"] as double[];
                double[] paperMax = drv["PlotWindowAreaMax"] as double[];
                plotSettings.PlotWindowArea = PlotTools.GetPlotWindowArea(doc, paperMin, paperMax);
                // The window area is assigned before the plot type is switched to Window, and only
                // then are the settings applied to the layout through its ObjectId.
                plotSettings.PlotType = Autodesk.AutoCAD.DatabaseServices.PlotType.Window;
                plotSettings.UpdatePlotSettings(layout.ObjectId);
            }
            catch (Exception ex)
            {
                PrintParams["Success"] = false;
                PrintParams["Message"] = ex.Message;
                CadApp.WriteLog("SOrPtuGVuyepSm8C7DrIfLSy7YDSnp7Iyj4C", ex);
                validFlag = false;
            }
            return validFlag;
        }

        /// <summary>
        /// 打开打印机配置目录
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cbPrinterConfig_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Process.Start receives the folder under CadPath itself, and any failure is shown
                // with the exception message appended.
                string printConfigPath = Path.Combine(CadApp.CadPath, "PrinterConfig");
                Process.Start(printConfigPath);
            }
            catch (Exception ex)
            {
                BIMHelper.ShowMessage("SOrPxunNf44zMGRYJQ==" + ex.Message);
            }
        }

        /// <summary>
        /// 查看打印机配置文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cbPrintsRipPath_Click(object sender, System.EventArgs e)
        {
            try
            {
                string printConfigPath = Preferences.Files.PrinterConfigPath;
                // The device combo's text is joined to the printer config folder from Preferences
                // and passed as the argument to PrintsFileConvertor under CadPath.
                string filePath = Path.Combine(printConfigPath, comboBoxDeviceName.Text);
                string exePath = Path.Combine(CadApp.CadPath, "PrintsFileConvertor");
                Process.Start(exePath, filePath);
            }
            catch (Exception ex)
            {
                BIMHelper.ShowMessage("SOrPxunOfoSnK4ik5Wg==" + ex.Message);
            }
        }

        /// <summary>
        /// 查看打印样式文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cbPrintsPc3Path_Click(object sender, System.EventArgs e)
        {
            try
            {
                string printStyleSheetPath = Preferences.Files.PrinterStyleSheetPath;
                // Same tool as the printer config handler, but the argument is the selected plot
                // style table inside the style sheet folder.
                string filePath = Path.Combine(printStyleSheetPath, comboBoxPlotStyleTable.Text);
                string exePath = Path.Combine(CadApp.CadPath, "PrintsFileConvertor");
                Process.Start(exePath, filePath);
            }
            catch (Exception ex)
            {
                BIMHelper.ShowMessage("SOrPxunOfoSnK4ik5Wg==" + ex.Message);
            }
        }

        /// <summary>
        /// 查看图文转换软件图纸打印文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cbPrintsFilePath_Click(object sender, System.EventArgs e)
        {
            try
            {
                string exePath = Path.Combine(CadApp.CadPath, "PrintsFileConvertor");
                // The tool is started with no file argument.
                Process.Start(exePath);
            }
            catch (Exception ex)
            {
                BIMHelper.ShowMessage("SOrP6cWGdoqTquRnmqDmmw==" + ex.Message);
            }
        }

        /// <summary>
        /// 批量线上图纸打印
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PrintFromServerModel(object sender, System.EventArgs e)
        {
            // iij is checked before the form hides; rdbLocalPdfModel_Click enables iik and
            // cbxAlignOfEng only while iij is checked.
            iij.Checked = true;
            List<long> blockId = null;
            try
            {
                this.Hide();
                // blockId starts null and AddData runs only if the selection sets it. Any
                // exception from selecting or adding is discarded, and the finally block still
                // unchecks cbxAlignOfEng, resets the mode and shows the form.
                CadUtility.SelectBlockRefsContinuity(null, ref blockId);
                if (blockId != null)
                {
                    AddData(blockId, null, CadUtility.GetCurrentDwgPath());
                }
            }
            catch { }
            finally
            {
                cbxAlignOfEng.Checked = false;
                ResetPrintMode();
                this.Show();
                this.Activate();
            }
        }

        /// <summary>
        /// 选择单个图块进行打印
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkOnlyPrintCheckedLayerEntity_Click(object sender, System.EventArgs e)
        {
            // With no table or no rows the method returns before hiding the form.
            if (m_currMaxData == null)
            {
                return;
            }
            System.Data.DataTable dt = m_currMaxData.Tables[0];
            if (dt.Rows.Count == 0)
            {
                return;//页面为空
            }
            try
            {
                this.Hide();
                long blkId = 0L;
                object blockName = null;
                object attValue = null;
                string dwgPath = null;
                List<long> blockIds = new List<long>();
                try
                {
                    // If block selection throws, the return still passes through the outer
                    // finally, so the form reappears and nothing is added.
                    CadUtility.SelectBlockInfo(null, out blkId, out dwgPath, out blockName, out attValue);
                }
                catch { return; }
                // The single chosen block goes in as a one-item list with no layer filter.
                blockIds.Add(blkId);
                AddData(blockIds, null, CadUtility.GetCurrentDwgPath());
                ResetPrintMode();
            }
            finally
            {
                //重新激活打印窗口
                this.Show();
                this.Activate();
            }
        }

        /// <summary>
        /// 是否仅打印选中图层图元
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkOnlyPrintCheckedLayerEntity_Click1(object sender, System.EventArgs e)
        {
            // Without a current drawing path no dialog is shown.
            string dwgPath = CadUtility.GetCurrentDwgPath();
            if (string.IsNullOrEmpty(dwgPath))
            {
                return;
            }
            using (FrmLayers form = new FrmLayers(dwgPath))
            {
                // The layer dialog is shown modally through AutoCAD. Only OK passes the checked
                // layer names to AddData, with a null block list.
                Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(form);
                if (form.DialogResult == DialogResult.OK)//仅打印图层
                {
                    List<string> checkedLayerNames = form.CheckedLayers;
                    AddData(null, checkedLayerNames, dwgPath);
                    ResetPrintMode();
                }
            }
        }

        /// <summary>
        /// 输出方式改变时更新控件状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rdbLocalPdfModel_Click(object sender, System.EventArgs e)
        {
            // Each option control is enabled only while its own radio button is checked.
            ija.Enabled = iii.Checked;
            iiz.Enabled = iih.Checked;
            // The server-model options can be used only while iij is checked. Choosing either
            // local output mode also clears cbxAlignOfEng.
            iik.Enabled = iij.Checked;
            cbxAlignOfEng.Enabled = iij.Checked;
            if (iii.Checked || iih.Checked)
            {
                cbxAlignOfEng.Checked = false;
            }
        }

        /// <summary>
        /// 打印设置改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rdbPdfSave_Click(object sender, System.EventArgs e)
        {
            // Both checked states call the same method; when neither is checked nothing happens.
            if (ihv.Checked)
            {
                rdbPrintToPdf_CheckedChanged();
            }
            else if (ihu.Checked)
            {
                rdbPrintToPdf_CheckedChanged();
            }
        }

        /// <summary>
        /// 打印输出方式改变
        /// </summary>
        private void rdbPrintToPdf_CheckedChanged()
        {
        }

        /// <summary>
        /// 选中行改变时缩放到图纸范围
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgvWaitPrintDwg_SelectionChanged(object sender, EventArgs e)
        {
            // Only the first selected row is used; its PlotWindowAreaMin and PlotWindowAreaMax
            // arrays become the zoom corners.
            if (dgvDwgs.SelectedRows.Count > 0)
            {
                DataRowView drv = dgvDwgs.SelectedRows[0].DataBoundItem as DataRowView;
                Point3d minPos = new Point3d(drv["PlotWindowAreaMin"] as double[]);
                Point3d maxPos = new Point3d(drv["PlotWindowAreaMax"] as double[]);
                CadUtility.ZoomWindow(minPos, maxPos);
            }
        }

        /// <summary>
        /// 当前单元格改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgvWaitPrintDwg_CurrentCellChanged(object sender, System.EventArgs e)
        {
            // Skips all work while GetCurrentPrintDataSet is walking the table.
            if (igo)
            {
                return;
            }
            // Loads the current row's settings into the controls without showing page setup info.
            ValidRecordPrint(dgvDwgs.CurrentRow, false);
            // With more than one row selected, every selected row is marked for printing, and
            // RefreshEdit redraws the cell being edited.
            if (dgvDwgs.SelectedRows.Count > 1)
            {
                foreach (DataGridViewRow dgvRow in dgvDwgs.SelectedRows)
                {
                    DataRowView drv = dgvRow.DataBoundItem as DataRowView;
                    drv.Row["Print"] = true;
                }
                dgvDwgs.RefreshEdit();
            }
        }

        /// <summary>
        /// 赋值打印记录
        /// </summary>
        /// <param name="curGridRow"></param>
        /// <param name="isShowPageSet"></param>
        private void ValidRecordPrint(DataGridViewRow curGridRow, bool isShowPageSet)
        {
            if (curGridRow == null)
            {
                return;
            }
            DataRowView drv = curGridRow.DataBoundItem as DataRowView;
            bool oldValue = ifs;
            // The settings are read under a document lock and transaction on the active document;
            // Commit runs in finally, so it also happens when filling the controls throws.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            using (DwgLocker docLock = new DwgLocker(doc))
            {
                using (DwgTransaction tt = new DwgTransaction(doc.Database, docLock))
                {
                    try
                    {
                        // ifs is cleared while the controls are filled from plotSettings, so their change
                        // handlers can tell that the change was not made by the user. It is
                        // restored in finally only if it was set on entry.
                        if (oldValue)
                        {
                            ifs = false;
                        }
                        //赋值输入框
                        InitPlotSetting(drv.Row, plotSettings, isShowPageSet);
                        comboBoxDeviceName.SelectedItem = plotSettings.PlotConfigurationName;
                        comboBoxMedia.SelectedItem = plotSettings.LocalMediaName;
                        comboBoxPlotStyleTable.SelectedItem = plotSettings.CurrentStyleSheet;
                        // Both radio buttons are set explicitly, so orientation always follows
                        // PlotHorizontal.
                        rbLandscape.Checked = plotSettings.PlotHorizontal;
                        rbPortrait.Checked = !plotSettings.PlotHorizontal;
                    }
                    finally
                    {
                        tt.Commit();
                        if (oldValue)
                        {
                            ifs = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 组装面板
        /// </summary>
        private void AssemblyPanels()
        {
            // All three panels are hidden and set to fill; each Show method then reveals exactly
            // one of them.
            ijr.Hide();
            ijq.Hide();
            ijp.Hide();
            ijr.Dock = DockStyle.Fill;
            ijq.Dock = DockStyle.Fill;
            ijp.Dock = DockStyle.Fill;
        }

        bool IsFromFrmDocCenter
        {
            get
            {
                // The title is checked first; DwgFilePaths[0] is only evaluated when the title
                // does not contain that text.
                return this.Text.Contains("获取施工图纸并打印") || bimPanel.IsWorkAreaFile(DwgFilePaths[0]);
            }
        }

        /// <summary>
        /// 初始化校审问题数据表
        /// </summary>
        /// <param name="initSOPVGrid"></param>
        private void InitIssueVGridControl(bool initSOPVGrid)
        {
            try
            {
                // InitDesignTask runs first. The SOP panel and ikd are then hidden and become
                // visible only through InitSOPVGrid.
                InitDesignTask();
                panControlSettingSOP.Visible = false;
                ikd.Visible = false;
                if (ifp == "PrintFromServerModel")
                {
                    int taskId = BIMHelper.GetTaskId(CurrentNode);
                    if (taskId > 0 && initSOPVGrid && !IsFromFrmDocCenter)
                    {
                        // The SOP grid is built only when ifp is "PrintFromServerModel", the task
                        // id is positive, initSOPVGrid is true, the form is not from the document
                        // center, the SOP data id is set and ExistsOtherTaskModel is true.
                        // SopChecked must be exactly lowercase "true".
                        if (!string.IsNullOrEmpty(BatchDwgPrint_SOPDataID) && DataService.ExistsOtherTaskModel)
                        {
                            BIMHelper.InitSOPVGrid(BatchDwgPrint_SOPDataID, RootCatalogID, panControlSettingSOP, taskId, false, BatchDwgPrint_NodeType, BatchDwgPrint_SopChecked == "true", BatchDwgPrint_DataID);
                            ikd.Visible = panControlSettingSOP.Visible;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A MsgException hides ijy and shows its message; any other exception is only
                // logged.
                if (ex is MsgException)
                {
                    ijy.Visible = false;
                    BIMHelper.ShowMessage(ex.Message);
                }
                else
                {
                    Log.Write(ex);
                }
            }
        }

        #endregion 方法

        #region 供外部调用的密封方法

        /// <summary>
        /// 显示选择图纸页面
        /// </summary>
        public void ShowSelectFiles()
        {
            //执行逻辑
            AssemblyPanels();
            //初始化组件显示
            ijr.Dock = DockStyle.Fill;
            // Shows the file selection panel and puts focus on the tree.
            ijr.Show();
            treeView.Focus();
        }

        /// <summary>
        /// 显示打印设置
        /// </summary>
        public void ShowPrintSetting(bool initSOPVGrid)
        {
            //执行逻辑
            AssemblyPanels();
            //初始化组件显示
            ijq.Dock = DockStyle.Fill;
            // Shows the print setting panel and puts focus on the print button.
            ijq.Show();
            btnPrint.Focus();
        }

        /// <summary>
        /// 获取数据ID
        /// </summary>
        public string GetDataID()
        {
            // BatchDwgPrint_DataID is preferred; when empty, DataID comes from the first row of
            // the first table in PrintParams["PrintSettingParams"].
            string dataID = BatchDwgPrint_DataID;
            if (string.IsNullOrEmpty(dataID))
            {
                var dataSet = PrintParams["PrintSettingParams"] as DataSet;
                dataID = dataSet.Tables[0].Rows[0]["DataID"].ToString();
            }
            return dataID;
        }

        /// <summary>
        /// 显示打印结果
        /// </summary>
        public void ShowPrintResult()
        {
            // TopMost keeps the form in front while the result panel is built and is cleared at
            // the end.
            ifs = false;
            this.TopMost = true;
            this.Show();
            this.Refresh();
            //执行逻辑
            AssemblyPanels();
            btnCreateWFInstance.Hide();
            // The panel height is set before InitIssueVGridControl, which may fill the panel.
            panControlSettingSOP.Height = 280;
            //初始化组件显示
            ijp.Dock = DockStyle.Fill;
            ijp.Show();
            InitIssueVGridControl(true);
            //按是否打印白图显示序号列和白图文件列
            ikk.Visible = cbWBlock.Checked;
            ikl.Visible = cbWBlock.Checked;
            iko.Visible = BIMConfig.GetBIMValue("WhiteCheck") != "Hide";
            Refresh();
            // The cast does not copy, so every column and row added below changes the DataSet held
            // in PrintParams.
            DataSet dsClone = PrintParams["PrintSettingParams"] as DataSet;
            // Each pair of columns is added together, keyed on only the first name of the pair.
            if (!dsClone.Tables[0].Columns.Contains("DwgFileLength"))
            {
                dsClone.Tables[0].Columns.Add("DwgFileLength");
                dsClone.Tables[0].Columns.Add("PrintPdfFileLength");
            }

            if (!dsClone.Tables[0].Columns.Contains("HaveColumns"))
            {
                dsClone.Tables[0].Columns.Add("HaveColumns");
                dsClone.Tables[0].Columns.Add("IsFromDwgFile");
            }
            foreach (DataRow registerDataRow in dsClone.Tables[0].Rows)
            {
                if (registerDataRow.Table.Columns.Contains("DwgPath"))
                {
                    string dwgPath = registerDataRow["DwgPath"].ToString();
                    if (!string.IsNullOrEmpty(dwgPath))
                    {
                        FileInfo dwg = new FileInfo(dwgPath);
                        registerDataRow["DwgFileName"] = dwg.Name;
                        // Size is given in whole KB with integer division: 5000 bytes gives 4KB,
                        // 300 bytes is raised to 1024 and gives 1KB, and a missing file gives 0KB.
                        registerDataRow["DwgFileLength"] = (dwg.Exists ? Math.Max(dwg.Length, 1024) / 1024 : 0).ToString() + "KB";
                    }
                }

                if (registerDataRow.Table.Columns.Contains("PrintPdfPath"))
                {
                    string pdfPath = registerDataRow["PrintPdfPath"].ToString();
                    if (!string.IsNullOrEmpty(pdfPath))
                    {
                        FileInfo pdf = new FileInfo(pdfPath);
                        registerDataRow["PrintPdfFileName"] = pdf.Name;
                        registerDataRow["PrintPdfFileLength"] = (pdf.Exists ? Math.Max(pdf.Length, 1024) / 1024 : 0).ToString() + "KB";
                    }
                }
            }

            // Nodes in m_listDWG become extra rows with TaskID -1 and Order 0, so they sort ahead of the
            // plotted sheets.
            if (m_listDWG != null)
            {
                foreach (TreeNode node in m_listDWG)
                {
                    // Each extra node becomes a row built from its tag and file path.
                    BIMDesignPanel.DesignNodeTag tag = node.Tag as BIMDesignPanel.DesignNodeTag;
                    string filePath = bimPanel.GetFilePath(node);
                    FileInfo dwg = new FileInfo(filePath);
                    DataRow dr = dsClone.Tables[0].NewRow();
                    dr["TaskID"] = -1;
                    dr["Print"] = true;
                    dr["DwgPath"] = filePath;
                    dr["PrintTitle"] = node.Text;
                    dr["FileID"] = tag.GetFileID();
                    dr["FileVersionNo"] = tag.GetFileVersionNo();
                    dr["CatalogID"] = tag.GetCatalogID();
                    dr["Order"] = 0;
                    dr["TableValue"] = node.Text;
                    dr["DwgFilePath"] = filePath;
                    dr["DwgFileLength"] = (dwg.Exists ? Math.Max(dwg.Length, 1024) / 1024 : 0).ToString() + "KB";
                    bool isOfficeFile = BIMHelper.IsOfficeFile(filePath);
                    bool isPdfFile = BIMHelper.IsPdfFile(filePath);
                    // Office and PDF files get a PDF file name with the same base name, such as
                    // "spec.docx" giving "spec.pdf"; only Office files also get the
                    // PdfFileFullName text.
                    if (isOfficeFile || isPdfFile)
                    {
                        dr["PrintPdfFileName"] = Path.GetFileNameWithoutExtension(filePath) + ".pdf";
                        if (isOfficeFile)
                        {
                            dr["PdfFileFullName"] = "打印为PDF文件";
                        }
                    }
                    dsClone.Tables[0].Rows.Add(dr);
                }
            }

            iko.HeaderText = string.Empty;
            // PrintStatus is added if absent and cleared on every row, including the rows just
            // added.
            if (!dsClone.Tables[0].Columns.Contains("PrintStatus"))
            {
                dsClone.Tables[0].Columns.Add("PrintStatus");
            }
            foreach (DataRow register in dsClone.Tables[0].Rows)
            {
                register["PrintStatus"] = string.Empty;
            }
            dsClone.Tables[0].DefaultView.Sort = "Order";
            gvFiles.AutoGenerateColumns = false;
            // AutoGenerateColumns is off, so only the grid's predefined columns show; the view is
            // sorted by Order.
            gvFiles.DataSource = dsClone.Tables[0].DefaultView;
            Refresh();
            string registerDataID = BIMConfig.GetBIMValue("PrintDataID");
            // Follow-up work items are looked up only for server-model printing with at least one
            // row, and only when the PrintDataID setting is not "Hide". The btnCreateWFInstance panel is shown
            // only if any are returned.
            if (ifp == "PrintFromServerModel" && dsClone.Tables[0].DefaultView.Count > 0 && !string.Equals(registerDataID, "Hide"))
            {
                // The data id comes from GetDataID.
                igs = DataUtility.GetStartWorkItemFlows(GetDataID());
                if (igs != null && igs.Tables[0].Rows.Count > 0)
                {
                    btnCreateWFInstance.Show();
                }
            }
            // Focus and activation happen before TopMost is cleared, so the form stays in front.
            ijy.Focus();
            this.Activate();
            this.TopMost = false;
        }
        #endregion 供外部调用的密封方法
    }
}
