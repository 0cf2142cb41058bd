/*
 * Applies and edits the print settings for a batch of drawings listed in the form's grid, and
 * prints or previews one of them. ApplyPrintSettings and ApplyBlockPrintSettings copy stored
 * per-block settings into the device, media and style combo boxes and into the rows of the first
 * table of m_currMaxData. The control-change handlers, through ApplyToCurrentRow_Edit_Event_Code,
 * write edits back into those rows. The ign flag is raised while settings are applied in code, so
 * those writes are skipped during that time. btnPrintLayout_Click drives a locked document and
 * transaction through preview and plot, and restores layer state afterwards. The remaining helpers
 * resolve file ids and build the print set used for signed output.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.IO;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.PlottingServices;

using SYNEVAN.FenraDex.Forms;
using SYNEVAN.FenraDex.CADExt.Forms.Plots;

namespace SYNEVAN.FenraDex.CADExt.Forms
{
    public partial class FrmPrint : BaseForm
    {
        /// <summary>
        /// 应用设置的打印参数
        /// </summary>
        bool ApplyPrintSettings()
        {
            // Starts true, so an empty table leaves the method returning true.
            bool result = true;
            // Defaults used when PrintParams has no CenterDrawing or ExpandDrawing entry, or the
            // entry is null: centred, not extended.
            bool bCenter = true;
            bool bExtent = false;
            // Output directory fallback chain: the DefaultDevice parameter, then the saved
            // BatchDwgPrintSpoolerDirectory setting (the same key HandleBrowseButton writes), then
            // the temp directory.
            string sDevice = GetPrintParamValue("DefaultDevice"); //<=这个名字要与PrintParams.Keys的取名一致
            if (string.IsNullOrEmpty(sDevice))
            {
                sDevice = BIMSetting.GetSetting("BatchDwgPrintSpoolerDirectory");
            }
            if (string.IsNullOrEmpty(sDevice))
            {
                sDevice = BIMHelper.TempDirectory;
            }

            // 创建打印输出目录.
            BIMHelper.CreateDirectory(sDevice);

            // Shows the resolved directory, so the browse box starts from whichever fallback won.
            tbBrowsePath.Text = sDevice;

            // Convert.ToBoolean on a value it cannot parse throws, and this is outside the try
            // below, so the exception leaves the method.
            if (PrintParams.ContainsKey("CenterDrawing") && PrintParams["CenterDrawing"] != null)
            {
                bCenter = Convert.ToBoolean(PrintParams["CenterDrawing"]);
            }

            if (PrintParams.ContainsKey("ExpandDrawing") && PrintParams["ExpandDrawing"] != null)
            {
                bExtent = Convert.ToBoolean(PrintParams["ExpandDrawing"]);
            }

            // Failures here are swallowed, so the row loop below still runs even if the current
            // layout could not be read.
            try
            {
                GetCurrentLayout();
                plotSettings.PlotExtent = bExtent;
                plotSettings.PlotCentered = bCenter;

                //2013-03-08,根据已有项目的惯例,打印单位强制改为"毫米(mm)"
                plotSettings.PlotPaperUnits = Autodesk.AutoCAD.DatabaseServices.PlotPaperUnit.Millimeters;
            }
            catch { }

            // Cleared before the per-row loop, where GetBlockPrintSetting is called once for each
            // row.
            DataUtility.s_BlockPrintSettings = null;

            // Only the first table of the data set is used.
            DataTable dt = m_currMaxData.Tables[0];
            // Every row is reset: checked, one copy, and the same extent and centring flags chosen
            // above.
            foreach (DataRow row in dt.Rows)
            {
                row["IsChecked"] = true;
                row["LayerCurrentValue"] = 1;
                row["PlotExtent"] = bExtent;
                row["PlotCentered"] = bCenter;
                row["SignValueType"] = "DefaultSignValueOption";

                // 查看块属性设置
                SetTitle(row);

                // 应用打印设置
                result = ApplyBlockPrintSettings(row, null, true);
                // Stops at the first row that fails, so later rows keep the values set above but
                // get no SetTitle or settings applied, and false is returned.
                if (!result)
                {
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns its input unchanged.
        /// </summary>
        string CheckAndFixName(string text)
        {
            return text;
        }

        /// <summary>
        /// Returns its input unchanged.
        /// </summary>
        string AdjustTotalPlotLayoutName(string text)
        {
            return text;
        }

        /// <summary>
        /// 应用打印属性
        /// </summary>
        /// <param name="row">打印文档记录.</param>
        /// <param name="layoutName">布局名.</param>
        /// <param name="showMessageBox">应用参数失败时是否弹窗提示.</param>
        /// <returns></returns>
        bool ApplyBlockPrintSettings(DataRow row, string layoutName, bool showMessageBox)
        {
            // Stays true unless a missing device, media or style is reported. A row with no stored
            // settings therefore counts as success.
            bool result = true;
            try
            {
                // While ign is true, ApplyToCurrentRow_Edit_Event_Code returns at once. The
                // SelectedIndex changes below therefore do not write control values back into
                // rows. The finally resets the flag even on an exception.
                ign = true;

                // Null means no stored settings for this row; nothing is changed and true is
                // returned.
                DataRow settings = DataUtility.GetBlockPrintSetting(row, layoutName);
                if (settings != null)
                {
                    // 取配置文件项
                    string mediaName = settings["MediaName"].ToString();
                    string layoutText = AdjustTotalPlotLayoutName(settings["LayoutText"].ToString());

                    // 打印机
                    if (string.IsNullOrEmpty(layoutName))
                    {
                        layoutName = CheckAndFixName(settings["LayoutName"].ToString());
                    }
                    else
                    {
                        layoutName = CheckAndFixName(layoutName);
                    }

                    // The device is checked and written only when messages are enabled. With
                    // showMessageBox false, as FrmPrint_Shown calls it, only media and style are
                    // applied.
                    if (showMessageBox && !string.IsNullOrEmpty(layoutName))
                    {
                        // The device must be in plotSettings.DeviceList before it is written to
                        // the row and plot settings.
                        if (ContainsLayout(plotSettings.DeviceList, layoutName))
                        {
                            row["LayoutName"] = layoutName;
                            plotSettings.PlotConfigurationName = layoutName;

                            // The combo box is moved only when its text differs, via the list
                            // index of the device name.
                            if (comboBoxDeviceName.Text != layoutName)
                            {
                                comboBoxDeviceName.SelectedIndex = plotSettings.DeviceList.IndexOf(layoutName);
                            }
                        }
                        else
                        {
                            #region 设备不存在的处理

                            // A missing device counts as a failure only when ShowDwgPrintDialog is
                            // false. Otherwise it is skipped silently and result stays true.
                            if (!BIMHelper.ShowDwgPrintDialog)
                            {
                                result = false;
                                BIMHelper.ShowMessage(
                                    string.Format("该设备需要“{0}”., \n请先安装给定的设备!", layoutName));

                                // Shows the form again, since btnPrintLayout_Click hides it before
                                // printing.
                                Show();
                            }

                            #endregion // end of 设备不存在的处理
                        }
                    }

                    // 图纸尺寸
                    if (!string.IsNullOrEmpty(mediaName))
                    {
                        // Once result is false, this goes to the else branch. With
                        // ShowDwgPrintDialog false, that branch shows its own message too, so one
                        // failure can produce several messages.
                        if (result && ContainsLayout(plotSettings.MediaList, mediaName))
                        {
                            row["MediaName"] = mediaName;
                            plotSettings.LocalMediaName = mediaName;

                            // CheckIsHorizontal picks the orientation. The row stores the text of
                            // the landscape or portrait radio button, and PrintToPlot gets the
                            // same flag.
                            bool fPrinterPDFMode = CheckIsHorizontal(row);
                            row["MediaSpecName"] = fPrinterPDFMode ? rbLandscape.Text : rbPortrait.Text;
                            row["PrintToPlot"] = fPrinterPDFMode;

                            if (comboBoxMedia.Text != mediaName)
                            {
                                comboBoxMedia.SelectedIndex = plotSettings.MediaList.IndexOf(mediaName);
                            }
                        }
                        else
                        {
                            #region 图纸大小不存在的处理

                            if (!BIMHelper.ShowDwgPrintDialog)
                            {
                                result = false;
                                BIMHelper.ShowMessage(
                                    string.Format("不能设置图纸尺寸“{0}”，\n请先安装给定的图纸尺寸!", mediaName));

                                Show();
                            }

                            #endregion // end of 图纸大小不存在的处理
                        }
                    }

                    // 打印列印样式表
                    if (!string.IsNullOrEmpty(layoutText))
                    {
                        // The style table name is looked up only among the colour-dependent plot
                        // styles.
                        if (result && ContainsLayout(plotSettings.ColorDependentPlotStyles, layoutText))
                        {
                            row["PlotStyleTable"] = layoutText;
                            plotSettings.CurrentStyleSheet = layoutText;

                            if (comboBoxPlotStyleTable.Text != layoutText)
                            {
                                comboBoxPlotStyleTable.SelectedIndex = plotSettings.ColorDependentPlotStyles.IndexOf(layoutText);
                            }
                        }
                        else
                        {
                            #region 列印样式表不存在的处理

                            if (!BIMHelper.ShowDwgPrintDialog)
                            {
                                result = false;
                                BIMHelper.ShowMessage(
                                    string.Format("打印列印样式表“{0}”，\n请先安装给定的打印列印样式表!", layoutText));

                                Show();
                            }

                            #endregion // end of 列印样式表不存在的处理
                        }
                    }
                }
            }
            finally
            {
                ign = false;
            }
            return result;
        }

        /// <summary>
        /// Sets IsMediaDefined to true only when all four checks hold. When the device index is 0
        /// or -1, or the sign type is not PDF, the row is left untouched.
        /// </summary>
        void ProcessTotalPlotLayout(DataRow row)
        {
            if (comboBoxDeviceName.SelectedIndex <= 0)
                return;

            if (!BIMHelper.IsPdfSignType)
                return;

            try
            {
                PlotConfig plotConfig = PlotConfigManager.CurrentConfig;

                bool isPdfPrinter = (row["MediaSpecName"].ToString() == "<unreadable>");
                // A SignValueType that is not numeric throws here. The catch logs it and
                // IsMediaDefined keeps its old value.
                bool useSignedStyle = (Convert.ToDouble(row["SignValueType"]) != 0);
                bool isPdfExt = plotConfig != null &&
                    string.Equals(plotConfig.DefaultFileExtension, "<unreadable>", StringComparison.OrdinalIgnoreCase);
                bool existsPlotLayouts = row["SheetSetName"].ToString() == "<unreadable>"
                    || row["MediaSpecName"].ToString() == "<unreadable>";

                // All four flags are already computed, so the non-short-circuit & only combines
                // them.
                row["IsMediaDefined"] = (isPdfPrinter & useSignedStyle & isPdfExt & existsPlotLayouts);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }


        /// <summary>
        /// Each step has its own try, so a failure in one does not stop the later steps from
        /// binding lists, applying settings or saving the media list.
        /// </summary>
        void FrmPrint_Shown(object sender, EventArgs e)
        {
            try
            {
                // The handler does work only when the sender is an enabled ComboBox; any other
                // sender returns at once.
                cbxPrintMedia_SelectedIndexChanged(sender, e);
            }
            catch (Exception) { }

            try
            {
                comboBoxMedia.DataSource = plotSettings.MediaList;
            }
            catch (Exception) { }

            try
            {
                ijf.DataSource = plotSettings.PlotUnitList;
            }
            catch (Exception) { }

            try
            {
                // With ifs set, each checked row gets the media and style applied under the
                // current device name without messages. Every row, checked or not, gets
                // ProcessTotalPlotLayout.
                if (ifs)
                {
                    foreach (DataRow row in m_currMaxData.Tables[0].Rows)
                    {
                        if (Convert.ToBoolean(row["IsChecked"]))
                        {
                            ApplyBlockPrintSettings(row, comboBoxDeviceName.Text, false);
                        }

                        ProcessTotalPlotLayout(row);
                    }
                }
            }
            catch
            { }

            // 保存最后可用的打印布局
            try
            {
                // The file is named after the current device text plus ".txt" and is overwritten
                // on each show. One line per media name is written; write failures are ignored.
                string config_path = Path.Combine(BIMHelper.TempDirectory, comboBoxDeviceName.Text + ".txt");
                StringBuilder sbb = new StringBuilder();
                // 最后打印配纸
                foreach (string s in plotSettings.MediaList)
                {
                    sbb.AppendLine(s);
                }

                File.WriteAllText(config_path, sbb.ToString());
            }
            catch
            { }
        }

        /// <summary>
        /// Shared by the device, media and style boxes. It pushes the box's Text binding to the
        /// data, reloads the resolution fields, and enables the property and style-edit buttons.
        /// </summary>
        void cbxPrintMedia_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox cbo = sender as ComboBox;
            if (cbo == null)
                return;

            if (!cbo.Enabled)
            {
                return;
            }

            // 更新数据
            const string bindingTableName = "Text";

            foreach (Binding x in cbo.DataBindings)
            {
                // Only the Text binding (LoadLayout binds the boxes by it) is pushed to the data
                // source; other bindings on the box are left alone.
                if (x.PropertyName.Equals(bindingTableName
                    , StringComparison.OrdinalIgnoreCase))
                {
                    x.WriteValue();
                }
            }

            // 读取分辨率
            if (iie.DataBindings.Count > 0)
            {
                iie.DataBindings[0].ReadValue();
                iif.DataBindings[0].ReadValue();
            }

            string folderPath = Preferences.Files.PrinterConfigPath;

            // The device-properties button is enabled only when a file named exactly like the
            // device exists in the printer configuration folder. The style-edit button below works
            // the same way.
            string param_path = Path.Combine(folderPath, comboBoxDeviceName.Text);
            btnDeviceProperties.Enabled = File.Exists(param_path);

            string fileStylePath = Preferences.Files.PrinterStyleSheetPath;

            string fileStyle_col_path = Path.Combine(fileStylePath, comboBoxPlotStyleTable.Text);
            btnEditPlotStyle.Enabled = File.Exists(fileStyle_col_path);

            // Changing the device reloads the media list. Changing the media re-derives the
            // orientation radio buttons.
            if (cbo == comboBoxDeviceName)
            {
                comboBoxMedia.DataSource = plotSettings.MediaList;
            }

            if (cbo == comboBoxMedia)
            {
                UpdatePaperSpecOption();
            }
        }

        /// <summary>
        /// 根据当前行选中图纸规格选项
        /// </summary>
        void UpdatePaperSpecOption()
        {
            // With no current grid row there is nothing to derive orientation from.
            if (dgvDwgs.CurrentRow == null)
                return;

            DataRowView rowView = dgvDwgs.CurrentRow.DataBoundItem as DataRowView;
            bool toPlot = CheckIsHorizontal(rowView.Row);
            if (toPlot)
            {
                rbLandscape.Checked = true;
            }
            else
            {
                rbPortrait.Checked = true;
            }
        }

        /// <summary>
        /// Text split on ':' into exactly two parts fills the two resolution boxes. For example,
        /// "600:400" gives iif "600" and iie "400". Any other shape, such as "600" or "1:2:3",
        /// changes nothing.
        /// </summary>
        void cbxCustomStyle_Changed(object sender, EventArgs e)
        {
            string text = iid.Text.Trim();
            if (!string.IsNullOrEmpty(text))
            {
                string[] parts = text.Split(':');
                if (parts.Length == 2)
                {
                    iif.Text = parts[0];
                    iie.Text = parts[1];
                }
            }
        }

        /// <summary>
        /// 输出目录浏览
        /// </summary>
        void HandleBrowseButton(object sender, EventArgs e)
        {
            // The chosen folder is saved under the key that ApplyPrintSettings falls back to, so
            // it is reused the next time.
            using (FolderBrowserDialog dlg = new FolderBrowserDialog())
            {
                dlg.SelectedPath = tbBrowsePath.Text.Trim();
                dlg.Description = "图纸打印输出目录";
                if (DialogResult.OK == dlg.ShowDialog())
                {
                    tbBrowsePath.Text = dlg.SelectedPath;
                    BIMSetting.SetSetting(@"BatchDwgPrintSpoolerDirectory", dlg.SelectedPath);
                }
            }
        }

        /// <summary>
        /// 更新统计项
        /// </summary>
        void UpdateStatistic()
        {
            // Counts the rows in the default view, so filtered-out rows are not included.
            if (m_currMaxData == null) return;

            DataTable dt = m_currMaxData.Tables[0];
            lbStatus.Text = string.Format("总共{0}套图"
                , dt.DefaultView.Count);
        }

        void cbxShowDwgOnly_CheckedChanged(object sender, EventArgs e)
        {
            if (m_currMaxData == null) return;

            // Data is reloaded only when cbxAlignOfEng is checked and ijq is visible. The count is
            // refreshed either way.
            if (cbxAlignOfEng.Checked && ijq.Visible)
            {
                AddData(null, null, null);
            }

            UpdateStatistic();
        }

        private void chkIsChecked_CheckedChanged(object sender, EventArgs e)
        {
            // When iib is checked, ijn and the four dependent controls are disabled and ijn is
            // unchecked. When iib is unchecked, the dependents follow ijn.Checked. Enabled is set
            // before ijn.Checked changes.
            ijn.Enabled = !iib.Checked;
            iid.Enabled = ijn.Checked && !iib.Checked;
            iie.Enabled = ijn.Checked && !iib.Checked;
            iif.Enabled = ijn.Checked && !iib.Checked;
            ijf.Enabled = ijn.Checked && !iib.Checked;

            if (iib.Checked)
            {
                ijn.Checked = false;
            }
        }

        /// <summary>
        /// 选择所有需要打印的文档
        /// </summary>
        void chkSelectAll_CheckedChanged(object sender, EventArgs e)
        {
            // Adds the IsChecked column if it is missing, then checks only the rows in the current
            // view; filtered-out rows keep their value.
            if (m_currMaxData == null)
            {
                return;
            }

            DataTable dt = m_currMaxData.Tables[0];
            if (!dt.Columns.Contains("IsChecked"))
            {
                m_currMaxData.Tables[0].Columns.Add("IsChecked", typeof(bool));
            }

            foreach (DataRowView v in m_currMaxData.Tables[0].DefaultView)
            {
                v.Row["IsChecked"] = true;
            }
        }

        private void miInvertSelected_Click(object sender, EventArgs e)
        {
            if (m_currMaxData == null)
            {
                return;
            }

            DataTable dt = m_currMaxData.Tables[0];
            // Inverts only the rows in the current view.
            foreach (DataRowView v in dt.DefaultView)
            {
                // A DBNull flag counts as false, so an unset row becomes checked.
                v.Row["IsChecked"] = !(v.Row["IsChecked"] != DBNull.Value && Convert.ToBoolean(v.Row["IsChecked"]));
            }
        }

        /// <summary>
        /// A null sender writes every control value into the row, as ApplyToCurrentRow_Clicked uses
        /// it. A control sender writes only that control's field. Checking iib also writes the
        /// resolution, style and unit fields.
        /// </summary>
        void ApplyToCurrentRow_Edit_Event_Code(object sender, DataRow row)
        {
            if (ign)
            {
                return;
            }

            if (row == null)
            {
                return;
            }

            if (sender == comboBoxDeviceName || sender == null)
            {
                row["LayoutName"] = comboBoxDeviceName.Text;
            }

            if (sender == comboBoxMedia || sender == null)
            {
                row["MediaName"] = comboBoxMedia.Text;
            }

            if (sender == comboBoxPlotStyleTable || sender == null)
            {
                row["PlotStyleTable"] = comboBoxPlotStyleTable.Text;
            }

            if (sender == rbPortrait || sender == null)
            {
                row["MediaSpecName"] = rbPortrait.Checked ? rbPortrait.Text : rbLandscape.Text;
            }

            if (sender == cbxPrintMedia || sender == null)
            {
                row["<unreadable>"] = cbxPrintMedia.Text;
            }

            if (sender == nudCopies || sender == null)
            {
                row["LayerCurrentValue"] = Convert.ToInt32(nudCopies.Value);
            }

            if (sender == rbLandscape || sender == null)
            {
                row["ShowSignValue"] = rbLandscape.Checked;
            }

            if (sender == ihx || sender == null)
            {
                row["CustomEnable"] = ihx.Checked;
            }

            if (sender == iia || sender == null)
            {
                row["<unreadable>"] = iia.Checked;
            }

            if (sender == iib || sender == null)
            {
                row["CustomSetting"] = iib.Checked;
            }

            double resolutionX;
            // Text that does not parse leaves the old value. For example, iif " 300 " is trimmed
            // and stored as 300.0, while "abc" is skipped.
            if (((sender == iib && iib.Checked) || sender == iif || sender == null)
                && double.TryParse(iif.Text.Trim(), out resolutionX))
            {
                row["ResolutionX"] = resolutionX;
            }

            double resolutionY;
            if (((sender == iib && iib.Checked) || sender == iie || sender == null)
                && double.TryParse(iie.Text.Trim(), out resolutionY))
            {
                row["ResolutionY"] = resolutionY;
            }

            if ((sender == iib && iib.Checked) || sender == iid || sender == null)
            {
                row["CustomStyle"] = iid.Text;
            }

            if ((sender == iib && iib.Checked) || sender == ijf || sender == null)
            {
                row["PlotUnit"] = ijf.Text.Trim();
            }

            // Unchecking iib rebuilds the row's title values through SetTitle instead of copying
            // custom fields.
            if (sender == iib && !iib.Checked)
            {
                SetTitle(row);
            }

            // 刷新绑定数据源
            dgvDwgs.RefreshEdit();
        }

        private void PrintOption_Changed(object sender, EventArgs e)
        {
            // Applies the changed control to every checked row in the table, including rows hidden
            // by the view filter.
            if (ifs && m_currMaxData != null)
            {
                foreach (DataRow row in m_currMaxData.Tables[0].Rows)
                {
                    if (Convert.ToBoolean(row["IsChecked"]))
                    {
                        ApplyToCurrentRow_Edit_Event_Code(sender, row);
                    }
                }
            }
        }

        /// <summary>
        /// Copies all current control values (null sender) to each selected grid row that is bound
        /// to a DataRowView.
        /// </summary>
        private void ApplyToCurrentRow_Clicked(object sender, EventArgs e)
        {
            if (m_currMaxData == null)
            {
                return;
            }

            var selRows = dgvDwgs.SelectedRows;
            foreach (DataGridViewRow dataRow in selRows)
            {
                DataRowView dataRowView = dataRow.DataBoundItem as DataRowView;
                if (dataRowView != null)
                {
                    ApplyToCurrentRow_Edit_Event_Code(null, dataRowView.Row);
                }
            }
        }

        private void btnPrintLayout_Click(object sender, EventArgs e)
        {
            // The form stays hidden while plotting. The finally blocks below show it again on
            // every path that gets past the confirmation.
            this.Hide();

            string sDwgFileName = null;

            // 检查使用的“替换不可打印层或块”.
            string plsw = null;
            // The name of the non-plottable layer or block is taken from the selected item's
            // MediaName column. It stays null when there is no selection or no such column.
            DataRowView bmv = cbxPrintMedia.SelectedItem as DataRowView;
            if (bmv != null && bmv.Row.Table.Columns.Contains("MediaName"))
            {
                plsw = bmv["MediaName"].ToString();
            }

            // Declining the confirmation shows the form again and returns.
            if (!BIMHelper.ShowUnplotlayerConfirm(plsw))
            {
                this.Show();
                return;
            }

            // The document lock and the transaction are disposed in reverse order by the nested
            // using blocks.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            using (DwgLocker locker = new DwgLocker(doc))
            using (DwgTransaction transaction = new DwgTransaction(doc.Database, locker))
            {
                try
                {
                    var selRows = dgvDwgs.SelectedRows;
                    // Only the first selected row is printed. With no selection, nothing is
                    // plotted, but the transaction is still committed and the form shown.
                    if (selRows.Count > 0)
                    {
                        // This grid index is passed on to PlotAndSaveDwgPdf.
                        int row = selRows[0].Index;

                        DataRowView rowV = selRows[0].DataBoundItem as DataRowView;

                        // 当前文档打印文件名称
                        sDwgFileName = rowV["FileName"].ToString();

                        // 打开当前文档
                        CadUtility.OpenDocument(sDwgFileName);

                        // 判断选项设置不可打印象征层
                        DwgHelper.SetLayerPlottable(sDwgFileName, plsw, false, false);

                        // 等待打印命令.
                        Autodesk.AutoCAD.DatabaseServices.Layout lt = null;
                        PlotSettingsEx mPlotSettings = null;
                        try
                        {
                            // 设置签字层是哪些色彩,红蓝等
                            if (BIMHelper.ShowSignValueLayerAlways)
                            {
                                DwgHelper.SetSignLayerIsOff(doc.Database, transaction, true);
                            }

                            // 验证打印选项的有效性
                            GetLayoutPlotSettings(sDwgFileName, out lt, out mPlotSettings);
                            if (ValidInitPlotSetting(doc, rowV.Row, lt, mPlotSettings))
                            {
                                string fileName = null;
                                int repeats = (rowV.Row["PlotCopiesNo"] == DBNull.Value) ? 1 :
                                    Convert.ToInt32(rowV.Row["PlotCopiesNo"]);
                                // 创建预览
                                PlotEngine pe = PlotFactory.CreatePreviewEngine((int)PreviewEngineFlags.Plot);
                                PreviewEndPlotStatus previewStatus;
                                try
                                {
                                    previewStatus = PlotTools.Plot(doc, pe,
                                        lt, mPlotSettings, ref fileName,
                                        1, true, true, false);
                                }
                                finally
                                {
                                    pe.Destroy();
                                }

                                // The real plot and save happen only when the user ends the
                                // preview with Plot.
                                if (previewStatus == PreviewEndPlotStatus.Plot)
                                {
                                    DataRowView item = cbxPrintMedia.SelectedItem as DataRowView;
                                    // The flag is true when no DataRowView is selected in
                                    // cbxPrintMedia, or when its MediaSpecName equals the given
                                    // text.
                                    bool flag = (item == null || item["MediaSpecName"].ToString() == "<unreadable>");
                                    PlotAndSaveDwgPdf(flag, rowV.Row, row, true, null, doc, lt, mPlotSettings);
                                }
                            }
                        }
                        finally
                        {
                            // 恢复签字层是否可打印
                            if (BIMHelper.ShowSignValueLayerAlways)
                            {
                                DwgHelper.SetSignLayerIsOff(doc.Database, transaction, false);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // 以便能在弹窗提示错误信息完成后在前台能看到打印对话框而不是隐现在后台.
                    if (!this.Visible)
                        this.Show();

                    BIMHelper.ShowMessage("DWG打印内部错误：" + ex.Message);
                }
                finally
                {
                    // Commits even after an exception, so changes made in the transaction before
                    // the failure are kept.
                    transaction.Commit();

                    if (!string.IsNullOrEmpty(sDwgFileName))
                    {
                        DwgHelper.SetLayerPlottable(sDwgFileName, plsw, true, false);
                    }

                    this.Show();
                }
            }

        }

        /// <summary>
        /// 查找指定列为空的第一行.
        /// </summary>
        bool FindFirstEmptyRow(DataSet dataSet, string columnName, out int index)
        {
            index = -1;
            foreach (DataRow row in dataSet.Tables[0].Rows)
            {
                index = index + 1;
                string value = row[columnName].ToString();
                if (string.IsNullOrEmpty(value))
                {
                    return true;
                }
            }

            index = -1;
            return false;
        }

        /// <summary>
        /// Selects only the row whose index matches; -1 clears the selection.
        /// </summary>
        void SelectGridRow(int index)
        {
            foreach (DataGridViewRow row in dgvDwgs.Rows)
            {
                row.Selected = index == row.Index;
            }
        }

        /// <summary>
        /// The output set has the definition schema plus every definition row matching each file
        /// row. It also collects distinct sign names from two comma lists. Depending on a config
        /// mode, the names are checked and null may be returned; otherwise BIMHelper builds the
        /// sign and bar-code files.
        /// </summary>
        DataSet BuildSignedPrintSet(string dwgFile, bool withSign, int catalogId, int fileId, string versionText,
            DataSet fileSet, string[] sheetNames, out string signFile, out string barCodeFile)
        {
            signFile = null;
            barCodeFile = null;
            List<string> signNames1 = new List<string>();
            List<string> signNames2 = new List<string>();
            // DataSet.Clone copies the schema only; rows are added one by one by ImportRow.
            DataSet printSet = m_currDefinitionData.Clone();
            bool isPdfSign;

            foreach (DataRow fileRow in fileSet.Tables[0].Rows)
            {
                long id = Convert.ToInt64(fileRow["<unreadable>"]);
                DataRow[] rows = m_currDefinitionData.Tables[0].Select(string.Format("<unreadable>", id));
                foreach (DataRow printRow in rows)
                {
                    printSet.Tables[0].ImportRow(printRow);
                    if (!printRow["<unreadable>"].ToString().Equals("<unreadable>", StringComparison.OrdinalIgnoreCase))
                    {
                        string[] names1 = printRow["<unreadable>"].ToString().Split(',');
                        string[] names2 = printRow["<unreadable>"].ToString().Split(',');
                        // Empty entries and repeats are dropped. For example, "a,,b" followed by
                        // "b,c" gives a, b, c.
                        foreach (string name in names1)
                        {
                            if (!string.IsNullOrEmpty(name) && !signNames1.Contains(name))
                            {
                                signNames1.Add(name);
                            }
                        }
                        foreach (string name in names2)
                        {
                            if (!string.IsNullOrEmpty(name) && !signNames2.Contains(name))
                            {
                                signNames2.Add(name);
                            }
                        }
                    }
                }
            }

            // Sign files are checked only in batch mode (data id set) or when the file is not part
            // of the current project.
            if (!string.IsNullOrEmpty(BatchDwgPrint_DataID) || !BIMHelper.IsCurrProjectFile)
            {
                string checkMode = BIMConfig.GetBIMValue("<unreadable>");
                if (string.Equals(checkMode, "<unreadable>") || string.Equals(checkMode, "<unreadable>"))
                {
                    if (signNames1.Count > 0)
                    {
                        string message = null;
                        // The message is shown even when the files exist. Null is returned only in
                        // the stricter of the two modes and only when the check fails.
                        bool exists = DataUtility.CheckExistSignFile1(signNames1, out message);
                        if (!string.IsNullOrEmpty(message))
                        {
                            BIMHelper.ShowMessage(message);
                        }
                        if (string.Equals(checkMode, "<unreadable>") && !exists)
                        {
                            return null;
                        }
                    }

                    if (signNames2.Count > 0)
                    {
                        string message = null;
                        bool exists = DataUtility.CheckExistSignFile2(signNames2, out message);
                        if (!string.IsNullOrEmpty(message))
                        {
                            BIMHelper.ShowMessage(message);
                        }
                        if (string.Equals(checkMode, "<unreadable>") && !exists)
                        {
                            return null;
                        }
                    }
                }
            }

            // The PDF sign decision depends only on the current device name.
            isPdfSign = BIMHelper.CheckIsPdfSignType(comboBoxDeviceName.Text);
            return BIMHelper.GetSignAndBarCodeFiles(isPdfSign, withSign, catalogId, fileId, versionText,
                fileSet, printSet, sheetNames, ihb, out signFile, out barCodeFile);
        }

        /// <summary>
        /// 取得图纸文档的目录、文件及版本编号.
        /// </summary>
        void ResolveFileIds(string dwgFile, ref int catalogId, ref int fileId, ref int versionNo)
        {
            // The tree node tag comes first, then the project lookup. The ids are passed by ref,
            // so the caller's values stay when neither source applies.
            string message = null;
            TreeNode node = nameNodes.ContainsKey(dwgFile) ? nameNodes[dwgFile] : null;
            if (node != null)
            {
                BIMDesignPanel.DesignNodeTag tag = node.Tag as BIMDesignPanel.DesignNodeTag;
                fileId = tag.GetFileID();
                catalogId = tag.GetCatalogID();
                versionNo = tag.GetVersionNo();
            }
            else if (BIMHelper.IsCurrProjectFile)
            {
                BIMHelper.GetCatalogAndFileID(dwgFile, ref catalogId, ref fileId, ref versionNo);
            }

            // A negative fileId in share-disk mode 2 saves and uploads the drawing, then reads
            // catalog and version from the file row for the new id.
            if (fileId < 0 && BIMHelper.IsShareDiskMode2)
            {
                CadUtility.Save(dwgFile);
                BIMSession session = BIMSession.Create();
                string properties = session.GetDwgProperty(true, dwgFile);
                BIMFile bimFile = new BIMFile("<unreadable>");
                bimFile.UploadDwgFile(dwgFile, ref fileId, properties, ref message);
                DataRow fileRow = DataUtility.GetFileRow(fileId);
                catalogId = Convert.ToInt32(fileRow["<unreadable>"]);
                versionNo = Convert.ToInt32(fileRow["<unreadable>"]);
            }
        }

        /// <summary>
        /// Each call subscribes the cancel, start and completed handlers on a new DwgProperties
        /// object, which is returned to the caller.
        /// </summary>
        DwgProperties CreateDwgProperties(int fileId, string specName, bool hideCheckInfo, DataSet drawingInfo)
        {
            DwgProperties properties = new DwgProperties(fileId);
            properties.SpecName = specName;
            properties.HideCheckInfo = hideCheckInfo;
            properties.DrawingInfo = drawingInfo;
            properties.UpdateCancel += new EventHandler(ipf);
            properties.UpdateStart += new EventHandler(ipg);
            properties.UpdateCompleted += new EventHandler(iph);
            return properties;
        }
    }
}
