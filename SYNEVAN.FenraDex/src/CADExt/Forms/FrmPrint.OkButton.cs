/*
 * Runs the print form's confirm action. It first checks the layouts, media, seal choices and
 * specialty fields, and makes sure drawing numbers and plot names are not repeated. For each
 * drawing file that has rows, it removes review layers, unlocks locked layers and creates seal
 * frames for checked rows. If any frames were made, it reloads the seal definitions. It then
 * reopens each file and plots the rows of every existing layout inside a document lock and
 * transaction. Layer states, image-frame setting and locks are restored afterwards, and the
 * outcome is stored in PrintParams. The other helpers collect one file's seal rows and build an
 * empty result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using SYNEVAN.FenraDex.CADExt.Forms.Plots;
using SYNEVAN.FenraDex.CADExt.QueryExpr;
using SYNEVAN.FenraDex.Forms;
using ArxAcDbLayout = Autodesk.AutoCAD.DatabaseServices.Layout;

namespace SYNEVAN.FenraDex.CADExt.Forms
{
    /// <summary>
    /// 统一打印窗口
    /// </summary>
    public partial class FrmPrint : BaseForm
    {
        /// <summary>
        /// 点击开始打印(或者生成印章)按钮
        /// </summary>
        /// <param name="sender">事件对象</param>
        /// <param name="e">事件参数</param>
        private void btOk_Click(object sender, EventArgs e)
        {
            // The outer try/finally re-enables btnPrint on every exit, including the many early
            // returns from validation, so a rejected click never leaves the button disabled.
            try
            {
                this.btnPrint.Enabled = false;
                // Only DwgFilePaths[0] is tested by IsCheckAreaFile, so the priority rule depends
                // on the first file alone. The rule is also skipped when bimPanel is null or no
                // paths are given.
                if (this.bimPanel != null && DwgFilePaths != null && DwgFilePaths.Length > 0
                    && bimPanel.IsCheckAreaFile(DwgFilePaths[0])) //图框图例
                {
                    //图框图例必须有优先级
                    if (ijk.Visible && ijk.Text.Trim().Length == 0)
                    {
                        // This message appears only when ijk is visible and its trimmed text is
                        // empty. A hidden ijk never blocks the run.
                        BIMHelper.ShowMessage("请选择图纸优先级!");
                        return;
                    }
                }

                // An empty layout selection stops the run before any drawing data is read.
                List<string> layoutNames = this.GetTopLayouts();// 获取选中的布局名列表
                if (layoutNames.Count == 0)
                {
                    BIMHelper.ShowMessage("请选择布局!");
                    return;
                }
                // igp is built for all files (null file argument) and the chosen layouts, and
                // every validation below reads it. For digital plot mode, ValidateDigitalPlotArgs
                // must succeed and fill iha, which ends up in PrintParams["PreProcessStamp"].
                this.igp = this.GetValue(null, layoutNames);// 获取打印项目上下文数据集
                //获取失败则返回
                if (this.IsDigitalPlot && !this.ValidateDigitalPlotArgs(igp, out iha)) return;

                var drMedia = this.cbxPrintMedia.SelectedItem as DataRowView;
                // Example: a selected media row whose LENGTH is "0" gives isZero true, and so does
                // no selection at all. isZero true makes the print loop build seal data and draw
                // seals before plotting.
                bool isZero = (drMedia == null || drMedia["LENGTH"].ToString() == "0");//无图面积
                string[] selectSealIDs = CadUtility.GetCheckedSealids(gbMedia);// 需要打印的图章ID集合
                // The no-seal check applies only when the seal group is visible with controls,
                // IsSealExisted is set, GetValidItems() is above zero and no seal is ticked.
                if (gbMedia.Visible && gbMedia.Controls.Count > 0 && IsSealExisted != null && GetValidItems() > 0 && selectSealIDs.Length == 0)
                {
                    //根据配置决定是否提示
                    string sealNoIssueConfig = BIMConfig.GetBIMValue(BIMConfig.DISABLE_OUTPUT_SEALRECORD_NOISSUE);
                    // When the config holds its YES value the run goes on with an empty seal list.
                    // Any other value stops it with a message.
                    if (sealNoIssueConfig == BIMConfig.DISABLE_OUTPUT_SEALRECORD_NOISSUE_YES)
                    {
                    }
                    else
                    {
                        BIMHelper.ShowMessage("请先勾选印章再进行盖章处理!");
                        return;
                    }
                }
                //要打印的数据为空但是为PDF签章方式时仍然显示打印结果
                if (igp.Tables[0].Rows.Count == 0 && BIMHelper.IsPdfSignType)
                {
                    // DataSet.Clone copies structure without rows, so the result is shown with
                    // empty tables shaped like the current data.
                    this.ShowPrintResult(selectSealIDs, m_currMaxData.Clone(), m_currDefinitionData.Clone(), isZero);
                    return;
                }
                if (igp.Tables[0].Rows.Count == 0)
                {
                    BIMHelper.ShowMessage("没有需要打印的图纸!");
                    return;
                }

                //判断打印项目是否有专业为空或者为未匹配专业
                int index = -1;
                // The three specialty columns are checked in order. The first one with an empty
                // row stops the run, focuses its matching combo box and selects that grid row, so
                // only one problem is reported per click.
                if (this.FindFirstEmptyRow(igp, "specialtyname", out index))
                {
                    BIMHelper.ShowMessage(Resources.Strings.SpecialtyNameIsEmpty);
                    this.comboBoxDeviceName.Focus();
                    this.SelectGridRow(index);
                    return;
                }

                if (this.FindFirstEmptyRow(igp, "specialtyname2", out index))
                {
                    BIMHelper.ShowMessage(Resources.Strings.SpecialtyName2IsEmpty);
                    this.comboBoxMedia.Focus();
                    this.SelectGridRow(index);
                    return;
                }

                if (this.FindFirstEmptyRow(igp, "specialtyname3", out index))
                {
                    BIMHelper.ShowMessage(Resources.Strings.SpecialtyName3IsEmpty);
                    this.comboBoxPlotStyleTable.Focus();
                    this.SelectGridRow(index);
                    return;
                }

                DataRowView printmeida = this.cbxPrintMedia.SelectedItem as DataRowView;
                // The layer named in the media's LAYOUTLAYERNAME column is made non-plottable
                // during printing and plottable again afterwards. It is null when no media is
                // selected or the column is absent.
                string skipPlotLayerName = printmeida != null && printmeida.Row.Table.Columns.Contains(BIMAduitOpt.LAYOUTLAYERNAME)
                            ? printmeida[BIMAduitOpt.LAYOUTLAYERNAME].ToString()
                            : null;
                // If the user declines the confirmation for that layer, nothing is printed.
                if (!BIMHelper.ShowUnplotlayerConfirm(skipPlotLayerName))
                {
                    return;
                }

                //不允许重复的右下角的名称如果有重复的则提示出来不进行打印处理
                this.dwgPrintCounts.Clear();
                // The notRepeat lists hold every key seen. The repeat lists hold each duplicate
                // once, so all duplicates can be reported in one message. dwgPrintCounts was
                // cleared just before, so its counts cover only this click.
                List<string> notRepeatPlotNames = new List<string>();
                List<string> notRepeatFileNos = new List<string>();
                List<string> repeatFileNos = new List<string>();
                List<string> repeatPlotNames = new List<string>();
                foreach (System.Data.DataRow r in igp.Tables[0].Rows)
                {
                    int dataType = Convert.ToInt32(r["dataType"]); //数据类型
                    // Rows with dataType 1, 2 or 3 and rows whose action is "delete" are left out
                    // of the duplicate check and the specialty count. Every other row must have a
                    // drawing number.
                    if (dataType == 1 || dataType == 2 || dataType == 3) continue;
                    string action = r["action"].ToString();
                    if (action == "delete") continue;//删除的可以有相同的
                    string drawingno = r["drawingno"].ToString();
                    if (string.IsNullOrEmpty(drawingno))
                    {
                        BIMHelper.ShowMessage("有图的图号不能为空！");
                        return;
                    }
                    // With CreateDwgDirCheckRepetition off, the generated plot file name must be
                    // unique and the first duplicate ends the run at once. With it on,
                    // DrawingNoRepeatMode picks the key: 0 uses a composite name, 1 uses
                    // oldPlotName, any other value checks drawingno and oldPlotName separately.
                    if (!BIMConfig.CreateDwgDirCheckRepetition)
                    {
                        string plotName = this.GeneratePltFileName(r, null);
                        if (notRepeatPlotNames.Contains(plotName))
                        {
                            BIMHelper.ShowMessage("力诺项目图面名称配置后重复！" + plotName + "！请先删除后再重新打印！");
                            return;
                        }
                        notRepeatPlotNames.Add(plotName);
                    }
                    else
                    {
                        // 校验是否重复
                        if (BIMConfig.DrawingNoRepeatMode == 0)
                        {
                            // Example: ZhuanYeName "A", SingleProjectName "B", oldPlotName "C" and
                            // drawingno "D" format to "AB更改C(D)" before RemoveEmptyPropertyPart
                            // cleans it.
                            string checkName = string.Format("{0}{1}更改{2}({3})", r["ZhuanYeName"], r["SingleProjectName"],
                              r["oldPlotName"], r["drawingno"]);

                            checkName = BIMHelper.RemoveEmptyPropertyPart(checkName);
                            if (notRepeatPlotNames.Contains(checkName))
                            {
                                if (!repeatPlotNames.Contains(checkName))
                                {
                                    repeatPlotNames.Add(checkName);
                                }
                            }
                            notRepeatPlotNames.Add(checkName);
                        }
                        else if (BIMConfig.DrawingNoRepeatMode == 1)
                        {
                            string checkName = r["oldPlotName"].ToString();
                            if (notRepeatPlotNames.Contains(checkName))
                            {
                                if (!repeatPlotNames.Contains(checkName))
                                {
                                    repeatPlotNames.Add(checkName);
                                }
                            }
                            notRepeatPlotNames.Add(checkName);
                        }
                        else
                        {
                            // In this mode a shared drawing number and a shared plot name are
                            // tracked in separate lists, so either one alone counts as a
                            // duplicate.
                            string checkName = r["drawingno"].ToString();
                            if (notRepeatFileNos.Contains(checkName))
                            {
                                if (!repeatFileNos.Contains(checkName))
                                {
                                    repeatFileNos.Add(checkName);
                                }
                            }
                            notRepeatFileNos.Add(checkName);
                            string checkName2 = r["oldPlotName"].ToString();
                            if (notRepeatPlotNames.Contains(checkName2))
                            {
                                if (!repeatPlotNames.Contains(checkName2))
                                {
                                    repeatPlotNames.Add(checkName2);
                                }
                            }
                            notRepeatPlotNames.Add(checkName2);
                        }
                    }
                    //统计同一专业下的图纸数
                    if (r.Table.Columns.Contains("zhuanYeName"))
                    {
                        // The specialty key is lower-cased and trimmed, so "Arch " and "arch" add
                        // to one entry. Empty names are not counted.
                        string zyName = r["zhuanYeName"].ToString().ToLower().Trim();
                        if (!string.IsNullOrEmpty(zyName))
                        {
                            if (this.dwgPrintCounts.ContainsKey(zyName))
                            {
                                this.dwgPrintCounts[zyName] += 1;
                            }
                            else
                            {
                                this.dwgPrintCounts[zyName] = 1;
                            }
                        }
                    }
                }

                //按重复校验方式显示不同的重复报错提示
                if (BIMConfig.DrawingNoRepeatMode == 0)
                {
                    // Mode 0 reports only composite-name duplicates. The other modes join
                    // drawing-number and plot-name duplicates into one message. When
                    // CreateDwgDirCheckRepetition is off, these lists stay empty and both checks
                    // pass.
                    if (repeatPlotNames.Count > 0)
                    {
                        BIMHelper.ShowMessage("力诺项目图名+专业+单体配置重复:" + DataUtility.Join(repeatPlotNames, "，") + "！请先删除后再重新打印！");
                        return;
                    }
                }
                else
                {
                    System.Text.StringBuilder msg = new System.Text.StringBuilder();
                    if (repeatFileNos.Count > 0)
                    {
                        msg.Append("力诺项目图号配置重复:" + DataUtility.Join(repeatFileNos, "，") + "！");
                    }
                    if (repeatPlotNames.Count > 0)
                    {
                        msg.Append("力诺项目图名配置重复:" + DataUtility.Join(repeatPlotNames, "，") + "！");
                    }
                    if (msg.Length > 0)
                    {
                        BIMHelper.ShowMessage(msg + "请先删除后再重新打印！");
                        return;
                    }
                }
                //判断打印图名是否重复
                List<string> givenPlotNames = new List<string>();
                foreach (System.Data.DataRow r in igp.Tables[0].Rows)
                {
                    // This second pass covers every row, including the dataType 1–3 and deleted
                    // rows skipped above. It requires each generated plot file name to be unique,
                    // and stops at the first repeat.
                    string plotName = this.GeneratePltFileName(r, null);
                    if (givenPlotNames.Contains(plotName))
                    {
                        BIMHelper.ShowMessage("重复的打印图名,请使用迪威科技-批量自动编号或者核查队-重新编号指令,对重复的图纸图名/图号重新编号!<br/>" + plotName + "！");
                        return;
                    }
                    givenPlotNames.Add(plotName);
                }

                // A false result from Check_PrintRight ends the run with no further message here.
                if (!this.Check_PrintRight()) return;

                // When ijg is checked, an output path in tbBrowsePath is required before printing.
                if (this.ijg.Checked && string.IsNullOrEmpty(this.tbBrowsePath.Text))
                {
                    BIMHelper.ShowMessage("请先选择要生成的TXT文件路径。");
                    this.tbBrowsePath.Focus();
                    return;
                }

                foreach (System.Data.DataRow r in igp.Tables[0].Rows)
                {
                    // Unlike the first loop, this pass requires a drawing number on every row
                    // without exception.
                    string act = r["drawingno"].ToString();
                    if (string.IsNullOrEmpty(act))
                    {
                        BIMHelper.ShowMessage("图号不能为空！");
                        return;
                    }
                }

                foreach (string file in this.DwgFilePaths)
                {
                    double rotate = 0;
                    // This check applies only to DWG files while model space is current. A file
                    // that passes CheckIsWCS but fails CheckRotateAllowable stops the run, and the
                    // rotation shown is the out value from that check.
                    if (DwgHelper.IsDWGFile(file) && CadUtility.CurrentIsModelSpace() && DwgHelper.CheckIsWCS(file) && !BlockHelper.CheckRotateAllowable(file, out rotate))
                    {
                        BIMHelper.ShowMessage("当前模型空间坐标系不是世界坐标系!" + System.IO.Path.GetFileName(file) + "坐标系旋转角度" + DwgHelper.GetRotateText(rotate) + "度!仅支持图幅和视口的相对关系打印，若不满足请切换为非对象关联打印。");
                        return;
                    }
                }
                // ifs is set false and igr true for the duration of the run. The finally at the
                // end sets them back whether printing succeeds or throws.
                this.ifs = false;
                string signLayer = BIMHelper.PrintSignLayer;
                // The image-frame setting is saved once and forced to 0 for each file opened. It
                // is put back on cancel, on error and after each file's printing, and only when
                // the saved value was not 0.
                int imageFrame = CadUtility.GetImageFrame();
                try
                {
                    try
                    {
                        this.igr = true;
                        DataSet sealValues = null;
                        this.igk = null;
                        this.igl = false;
                        // printedSet starts as an empty copy of m_currMaxData's structure and
                        // collects each printed file's rows by Merge. It becomes the ValueLog of
                        // the result.
                        DataSet printedSet = this.m_currMaxData.Clone();
                        List<string> printFiles = new List<string>();
                        // fileIndex is incremented only after the empty-set skip, so it counts
                        // files that have rows. It is passed to OpenOneLayerDwg.
                        int fileIndex = -1;
                        bool sealFramesCreated = false;
                        Dictionary<string, DataSet> fileDataSets = new Dictionary<string, DataSet>();
                        // lockedLayers records, per processed file, which layers were locked
                        // before unlocking. The cancel and error paths, and the end of each file's
                        // printing, lock exactly those again.
                        Dictionary<string, List<string>> lockedLayers = new Dictionary<string, List<string>>();
                        //生成印章标记框
                        foreach (string file in this.DwgFilePaths)
                        {
                            DataSet fileSet = this.GetValue(file, layoutNames);
                            // Files whose own data set has no rows are neither opened nor printed.
                            if (fileSet.Tables[0].Rows.Count == 0) continue;
                            fileDataSets[file] = fileSet;
                            bool isOpened = CadUtility.IsDocumentOpen(file);
                            Log.Write2(this.Text + (isOpened ? "：切换到已打开的图纸" : "：打开图纸"));
                            CadUtility.OpenDocument(file);
                            CadUtility.SetImageFrame(0);
                            try
                            {
                                Log.Write2(this.Text + "：删除审查图层");
                                // Review layers are removed before frames are placed. A failure
                                // ends the whole run, after re-locking files that were already
                                // unlocked.
                                ECheckPoint.RemoveECheckLayers(file, false);
                            }
                            catch (Exception ex)
                            {
                                BIMHelper.ShowMessage(this.Text + "：" + ex.Message);
                                if (imageFrame != 0)
                                {
                                    CadUtility.SetImageFrame(imageFrame);
                                }
                                foreach (KeyValuePair<string, List<string>> pair in lockedLayers)
                                {
                                    DwgHelper.SetLayersLocked(pair.Key, pair.Value, true);
                                }
                                return;
                            }
                            Log.Write2(this.Text + "：解锁图层");
                            // The locked list is read before unlocking, so layers that were
                            // unlocked at the start stay unlocked afterwards.
                            lockedLayers[file] = DwgHelper.GetLockedLayers(file);
                            DwgHelper.SetLayersLocked(file, lockedLayers[file], false);
                            int startIndex = 0;
                            int frameCount = 0;
                            // GetPaperInfo supplies the frame start index and frame count that
                            // seal-frame creation and seal building use.
                            this.GetPaperInfo(file, fileSet, out startIndex, out frameCount);
                            fileIndex++;
                            System.Data.DataRow[] frameRows = this.GetCheckedItems(fileSet);
                            // Files without checked rows skip seal-frame creation and go straight
                            // to the print list.
                            if (frameRows == null || frameRows.Length == 0)
                            {
                                printFiles.Add(file);
                            }
                            else
                            {
                                bool cancelled = false;
                                bool overwrite = this.LoadLayoutIsNeed();
                                System.Data.DataRow[] fileSealRows = this.GetFileSealRows(file);
                                // The stamp layer comes from the file's first seal row. If no seal
                                // row exists or its layer is empty, ihb is used instead.
                                string stampLayer = fileSealRows.Length != 0 ? fileSealRows[0]["LayerName"].ToString() : null;
                                if (string.IsNullOrEmpty(stampLayer))
                                {
                                    stampLayer = this.ihb;
                                }
                                string firstLayoutName = fileSet.Tables[0].Rows[0]["LayoutName"].ToString();
                                // OpenOneLayerDwg returns whether frames were created, and may set
                                // cancelled through the ref argument.
                                bool created = this.OpenOneLayerDwg(file, fileSet, firstLayoutName, fileIndex, startIndex, frameCount, overwrite, stampLayer, ref cancelled);
                                // When the user cancels seal-frame creation, the whole run stops
                                // before anything is printed. Files that were already opened have
                                // their unlocked layers locked again.
                                if (cancelled)
                                {
                                    if (imageFrame != 0)
                                    {
                                        CadUtility.SetImageFrame(imageFrame);
                                    }
                                    foreach (KeyValuePair<string, List<string>> pair in lockedLayers)
                                    {
                                        DwgHelper.SetLayersLocked(pair.Key, pair.Value, true);
                                    }
                                    return;
                                }
                                // A single file that created frames is enough to trigger the
                                // reload below.
                                sealFramesCreated |= created;
                                printFiles.Add(file);
                            }
                        }
                        if (sealFramesCreated)
                        {
                            DataSet reloadedSet = null;
                            Log.Write2(this.Text + "：重新读取印章数据");
                            // Copies of the current definition and max data, with their rows, are
                            // kept in ige and igd. GetMaxAndDefinitionStatus then replaces
                            // m_currDefinitionData by ref for every file in fileDataSets.
                            this.ige = this.m_currDefinitionData == null ? null : this.m_currDefinitionData.Copy();
                            this.igd = this.m_currMaxData == null ? null : this.m_currMaxData.Copy();
                            this.GetMaxAndDefinitionStatus(fileDataSets, null, null, null, "Print", ref reloadedSet, ref this.m_currDefinitionData);
                        }
                        //逐个图纸打印
                        foreach (string file in printFiles)
                        {
                            Log.Write2(this.Text + "：打开打印图纸");
                            CadUtility.OpenDocument(file);
                            // The file's data set is read again here rather than reused from
                            // fileDataSets.
                            DataSet fileSet = this.GetValue(file, layoutNames);
                            Autodesk.AutoCAD.ApplicationServices.Document doc = DwgHelper.GetArxDocument(file);
                            // One document lock and one transaction cover all layouts of the file.
                            // The finally disposes the transaction before signature, plottable and
                            // seal layers are restored.
                            using (DwgLocker locker = new DwgLocker(doc))
                            {
                                using (DwgTransaction trans = new DwgTransaction(doc.Database, locker))
                                {
                                    try
                                    {
                                        int startIndex = 0;
                                        int frameCount = 0;
                                        this.GetPaperInfo(file, fileSet, out startIndex, out frameCount);
                                        int layoutIndex = -1;
                                        foreach (string layoutName in layoutNames)
                                        {
                                            // layoutIndex counts only layouts that exist in this
                                            // file. Index 0 is the first existing layout, where
                                            // seal data is built for the file.
                                            if (!DwgHelper.ExistsLayoutSpace(file, layoutName)) continue;
                                            layoutIndex++;
                                            string sealLayer = null;
                                            DwgHelper.SetCurrentSpace(file, layoutName);
                                            // Rows are picked for the current layout by matching
                                            // their LayoutName to the layout's name.
                                            System.Data.DataRow[] rows = fileSet.Tables[0].Select("LayoutName='" + layoutName + "'");
                                            // With block splitting on, the current view is saved
                                            // and each row's block is split into the tbBrowsePath
                                            // folder. The resulting path is written to BlockFile,
                                            // and the finally restores the view even if a split
                                            // throws.
                                            if (this.cbWBlock.Checked)
                                            {
                                                try
                                                {
                                                    Log.Write2(this.Text + "：保存当前视图");
                                                    CadUtility.SaveCurrentView(file);
                                                    Log.Write2(this.Text + "：开始分解图块,共" + rows.Length.ToString() + "张");
                                                    string blockDir = this.tbBrowsePath.Text;
                                                    using (Progress progress = new Progress(rows.Length, "正在分解图块..."))
                                                    {
                                                        for (int i = 0; i < rows.Length; i++)
                                                        {
                                                            progress.Next();
                                                            string blockFile = null;
                                                            System.Data.DataRow row = rows[i];
                                                            Log.Write2(this.Text + "：分解第" + (i + 1).ToString() + "张,图号：" + row["drawingno"].ToString() + ",图名：" + row["oldPlotName"].ToString());
                                                            BIMHelper.SplitBlock(file, blockDir, row, this.m_currDefinitionData, out blockFile);
                                                            row["BlockFile"] = blockFile;
                                                        }
                                                    }
                                                    Log.Write2(this.Text + "：分解图块完成");
                                                }
                                                finally
                                                {
                                                    Log.Write2(this.Text + "：恢复当前视图");
                                                    CadUtility.RestoreCurrentView(file);
                                                }
                                            }
                                            // sealLayer is reset to null for every layout and set
                                            // only by BuildSignedPrintSet on the first existing
                                            // one. An error text from that call is shown but does
                                            // not stop printing.
                                            if (isZero)
                                            {
                                                if (layoutIndex == 0)
                                                {
                                                    Log.Write2(this.Text + "：生成印章数据");
                                                    string error = null;
                                                    sealValues = this.BuildSignedPrintSet(file, isZero, startIndex, frameCount, skipPlotLayerName, fileSet, selectSealIDs, out sealLayer, out error);
                                                    if (!string.IsNullOrEmpty(error))
                                                    {
                                                        BIMHelper.ShowMessage(error);
                                                    }
                                                }
                                                Log.Write2(this.Text + "：打印前绘制印章");
                                                // A null seal set ends the click here, so seals are
                                                // required for zero-length media.
                                                if (sealValues == null)
                                                {
                                                    return;
                                                }
                                                // GetSaveAsDataSet selects the seal values for this
                                                // layout's rows, and DoBeforePrint draws them on
                                                // signLayer before plotting.
                                                DataSet layoutSeals = this.GetSaveAsDataSet(rows, sealValues);
                                                CadUtility.DoBeforePrint(file, signLayer, layoutSeals, fileSet);
                                            }
                                            // When ShowSignValueLayerAlways is set, the signature
                                            // layer is turned off for plotting and turned on again
                                            // in the finally.
                                            if (BIMHelper.ShowSignValueLayerAlways)
                                            {
                                                Log.Write2(this.Text + "：关闭签名图层");
                                                DwgHelper.SetSignLayerIsOff(file, true);
                                            }
                                            Log.Write2(this.Text + "：设置图层不打印");
                                            DwgHelper.SetLayerPlottable(file, skipPlotLayerName, false, false);
                                            Log.Write2(this.Text + "：开始打印,共" + rows.Length.ToString() + "张");
                                            // Layout and plot settings are read fresh for each
                                            // row. A row rejected by ValidInitPlotSetting is
                                            // skipped without a message, and the loop goes on.
                                            for (int i = 0; i < rows.Length; i++)
                                            {
                                                System.Data.DataRow row = rows[i];
                                                this.SetPercent(rows.Length, i);
                                                ArxAcDbLayout layout = null;
                                                PlotSettingsEx plotSettings = null;
                                                Log.Write2(this.Text + "：读取打印设置");
                                                this.GetLayoutPlotSettings(file, out layout, out plotSettings);
                                                Log.Write2(this.Text + "：检查打印项");
                                                if (this.ValidInitPlotSetting(doc, row, layout, plotSettings))
                                                {
                                                    Log.Write2(this.Text + "：打印第" + (i + 1).ToString() + "张,图号：" + row["drawingno"].ToString() + ",图名：" + row["oldPlotName"].ToString());
                                                    this.PlotAndSaveDwgPdf(isZero, row, i, false, sealLayer, doc, layout, plotSettings);
                                                }
                                            }
                                        }
                                        Log.Write2(this.Text + "：打印完成");
                                    }
                                    finally
                                    {
                                        // With several layouts, the file is returned to the first
                                        // selected layout's space after printing.
                                        if (layoutNames.Count > 1)
                                        {
                                            CadUtility.SetCurrentSpace(file, layoutNames[0]);
                                        }
                                        if (imageFrame != 0)
                                        {
                                            CadUtility.SetImageFrame(imageFrame);
                                        }
                                        trans.Dispose(false);
                                        if (BIMHelper.ShowSignValueLayerAlways)
                                        {
                                            Log.Write2(this.Text + "：打开签名图层");
                                            DwgHelper.SetSignLayerIsOff(file, false);
                                        }
                                        Log.Write2(this.Text + "：恢复图层打印");
                                        DwgHelper.SetLayerPlottable(file, skipPlotLayerName, true, false);
                                        Log.Write2(this.Text + "：删除印章图层");
                                        // signLayer is deleted after each file, so seals drawn for
                                        // printing are removed again.
                                        DwgHelper.DeleteLayer(file, signLayer, false);
                                        Log.Write2(this.Text + "：回收内存");
                                        GC.Collect();
                                    }
                                }
                            }
                            // Merge appends this file's rows to the combined result even when some
                            // rows were skipped during plotting.
                            printedSet.Tables[0].Merge(fileSet.Tables[0]);
                            if (lockedLayers.ContainsKey(file))
                            {
                                Log.Write2(this.Text + "：恢复锁定图层");
                                DwgHelper.SetLayersLocked(file, lockedLayers[file], true);
                            }
                        }
                        // sealValues holds the set built for the last file processed, or null when
                        // isZero is false.
                        this.ShowPrintResult(selectSealIDs, printedSet, sealValues, isZero);
                    }
                    catch (Exception ex)
                    {
                        // On an exception, PRINT is set false and PRINTINFO holds the message. The
                        // error is logged and shown, and no result window opens.
                        this.PrintParams[PrintDoc.PRINT] = false;
                        this.PrintParams[PrintDoc.PRINTINFO] = ex.Message;
                        CadApp.WriteLog("btOk_Click", ex);
                        BIMHelper.ShowMessage(this, "打印出错：" + ex.Message);
                    }
                }
                finally
                {
                    this.igr = false;
                    this.ifs = true;
                }
            }
            finally
            {
                this.btnPrint.Enabled = true;
            }
        }

        /// <summary>
        /// 获取图纸文件对应的印章绘制点数据
        /// </summary>
        /// <param name="file">图纸路径</param>
        /// <returns></returns>
        private System.Data.DataRow[] GetFileSealRows(string file)
        {
            List<System.Data.DataRow> rows = new List<System.Data.DataRow>();
            string fileName = System.IO.Path.GetFileName(file);
            // Rows match when DataKind is "File", FileName equals the path's file name ignoring
            // case, and LayerName is not empty. Only the name is compared, so files with the same
            // name in different folders share rows.
            foreach (System.Data.DataRow dr in this.m_currDefinitionData.Tables[0].Rows)
            {
                if (dr["DataKind"].ToString().Equals("File", StringComparison.OrdinalIgnoreCase)
                    && dr["FileName"].ToString().Equals(fileName, StringComparison.OrdinalIgnoreCase)
                    && dr["LayerName"].ToString().Length > 0)
                {
                    rows.Add(dr);
                }
            }
            return rows.ToArray();
        }

        /// <summary>
        /// 保存打印结果参数并显示打印结果
        /// </summary>
        /// <param name="sealIds">需要打印的图章ID集合</param>
        /// <param name="valueLog">日志数据集</param>
        /// <param name="sealds">印章绘制点数据集</param>
        /// <param name="isZero">是否无图面积</param>
        private void ShowPrintResult(string[] sealIds, DataSet valueLog, DataSet sealds, bool isZero)
        {
            // PRINT is set true and PRINTINFO cleared. The seal IDs, data sets, selections and
            // flags are stored under fixed keys before the parameterless overload displays them.
            this.PrintParams[PrintDoc.PRINT] = true;
            this.PrintParams[PrintDoc.PRINTINFO] = null;
            this.PrintParams["SealIds"] = sealIds;
            this.PrintParams["PrintSpecialty"] = this.comboBoxDeviceName.Text;
            this.PrintParams["ValueLog"] = valueLog;
            this.PrintParams["SealPoints"] = sealds;
            this.PrintParams["AllSealPoints"] = this.m_currDefinitionData;
            // WBlock is true only when cbWBlock is checked and it is either visible or
            // ShowDwgPrintDialog is false.
            this.PrintParams["WBlock"] = (this.cbWBlock.Visible || !BIMHelper.ShowDwgPrintDialog) && this.cbWBlock.Checked;
            this.PrintParams["PrintClassify"] = this.cbxPrintClassify.Text;
            this.PrintParams["PrintMedia"] = this.cbxPrintMedia.SelectedValue;
            this.PrintParams["FrameLevel"] = this.ijk.Text;
            this.PrintParams["CheckOption"] = this.ijm.Checked;
            this.PrintParams["IsZero"] = isZero;
            // Both modes are stored as the strings "1" or "0" rather than as booleans.
            this.PrintParams["PlotMode"] = this.IsDigitalPlot ? "1" : "0";
            this.PrintParams["MenuMode"] = this.IsTopSignatureMenu ? "1" : "0";
            this.PrintParams["PreProcessStamp"] = this.iha;
            this.ShowPrintResult();
        }

        /// <summary>
        /// 显示空的打印结果
        /// </summary>
        private void ShowEmptyPrintResult()
        {
            DataSet dsValueLog = null;
            DataSet dsSealds = null;
            // CreateEmptyDrawingSet fills both data sets through its ref arguments.
            CadUtility.CreateEmptyDrawingSet(true, ref dsValueLog, ref dsSealds);
            this.SetDefaultFilterRowFilter(dsValueLog);
            // The empty sets replace m_currDefinitionData and m_currMaxData, so later reads on
            // this form see them. The result has no seal IDs and isZero false.
            this.m_currDefinitionData = dsSealds;
            this.m_currMaxData = dsValueLog;
            this.ShowPrintResult(null, dsValueLog, dsSealds, false);
        }
    }
}
