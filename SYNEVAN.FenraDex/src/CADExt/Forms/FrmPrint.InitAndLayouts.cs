/*
 * Builds the print dialog's state from CAD drawings and server print rules, then keeps the drawing
 * grid's filter in step with the user's choices. AddData is the entry point: it resets state,
 * merges per-drawing rows into m_currMaxData and m_currDefinitionData through
 * GetMaxAndDefinitionStatus, adds the print columns, applies m_defaultViewRowFilter and binds
 * dgvDwgs. On first load, when m_maxInfoDrTable is still null, AddData also runs InitData, which
 * reads one rule row into PrintParams and sets control visibility. LayoutListColumn creates one
 * checkbox per layout, and each toggle rebuilds the DataView RowFilter from the default filter
 * plus the checked layouts.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using SYNEVAN.FenraDex.CADExt.Forms.Plots;

namespace SYNEVAN.FenraDex.CADExt.Forms
{
    public partial class FrmPrint
    {
        #region 初始化画面数据

        /// <summary>
        /// 初始化画面数据
        /// </summary>
        private void InitData()
        {
            //打印分区规则
            string printRegularID = null, filterType = null;
            // A DataSet already supplied in PrintParams takes priority. Only when none is there is
            // the rule fetched for the current nav guid; printRegularID is passed by ref so that
            // call can fill it.
            DataSet DataSet = PrintParams[eRZaCXgxlW5rtmzd6Q.exnQp0R5l(21025)] as DataSet;
            if (DataSet == null)
            {
                DataSet = DataUtility.GetToSketchPrintSetFlow(ProjectMenu.CurrentNavGuid, ref printRegularID);
            }
            // Only the first row of the first table is read. Each column is optional and a missing
            // one gives null, so the comparisons below just fail instead of throwing.
            if (DataSet != null && DataSet.Tables.Count > 0 && DataSet.Tables[0].Rows.Count > 0)
            {
                DataRow dataRow = DataSet.Tables[0].Rows[0];
                string text = dataRow.Table.Columns.Contains("IsPrintToSketch") ? dataRow["IsPrintToSketch"].ToString() : null;
                string printSizeName = dataRow.Table.Columns.Contains("PrintSizeName") ? dataRow["PrintSizeName"].ToString() : null;
                string printLocaleName = dataRow.Table.Columns.Contains("PrintLocaleName") ? dataRow["PrintLocaleName"].ToString() : null;
                string layers = dataRow.Table.Columns.Contains("p_DrawingLayer") ? dataRow["p_DrawingLayer"].ToString() : null;
                string isFlag = dataRow.Table.Columns.Contains("p_DrawingSingle") ? dataRow["p_DrawingSingle"].ToString() : null;
                string filterCheckArea = dataRow.Table.Columns.Contains("p_FilterCheckArea") ? dataRow["p_FilterCheckArea"].ToString() : null;
                filterType = dataRow.Table.Columns.Contains("FilterType") ? dataRow["FilterType"].ToString() : null;
                // These rule values are copied into PrintParams for later steps; a missing column
                // stores null under its key.
                PrintParams[eRZaCXgxlW5rtmzd6Q.exnQp0R5l(21055)] = dataRow.Table.Columns.Contains("WebServiceInfo") ? dataRow["WebServiceInfo"].ToString() : null;
                PrintParams[eRZaCXgxlW5rtmzd6Q.exnQp0R5l(21081)] = dataRow.Table.Columns.Contains("ModuleName") ? dataRow["ModuleName"].ToString() : null;
                PrintParams[eRZaCXgxlW5rtmzd6Q.exnQp0R5l(21099)] = dataRow.Table.Columns.Contains("p_CADGuid") ? dataRow["p_CADGuid"].ToString() : null;
                PrintParams[eRZaCXgxlW5rtmzd6Q.exnQp0R5l(21127)] = dataRow.Table.Columns.Contains("RuleType") ? dataRow["RuleType"].ToString() : null;
                m_isPrintToSketch = text;
                // The panel is shown, and cbWBlock enabled or checked, only when the row's text
                // equals the matching looked-up constant exactly.
                panelPrintToSketch.Visible = text == eRZaCXgxlW5rtmzd6Q.exnQp0R5l(21155);
                cbWBlock.Enabled = isFlag == eRZaCXgxlW5rtmzd6Q.exnQp0R5l(21169);
                cbWBlock.Checked = layers == eRZaCXgxlW5rtmzd6Q.exnQp0R5l(21185);
                // In batch mode, with a batch data id but no layer value, the box is forced on,
                // which also stops the block below from hiding the layer group.
                if (string.IsNullOrEmpty(layers) && !string.IsNullOrEmpty(BatchDwgPrint_DataID))
                {
                    cbWBlock.Checked = true;
                }
                // A null value also differs from the constant, so FilterAreaFile runs when the
                // column is missing entirely.
                if (filterCheckArea != eRZaCXgxlW5rtmzd6Q.exnQp0R5l(21193))
                {
                    FilterAreaFile();
                }
                // With cbWBlock both disabled and unchecked the layer group is not needed. Its
                // height is handed to whichever grid is visible so the form leaves no empty gap.
                if (!cbWBlock.Enabled && !cbWBlock.Checked)
                {
                    lbNavPath.Enabled = false;
                    cbSendFolder.Enabled = false;
                    groupLayer.Hide();
                    if (grdPrintStatus.Visible)
                    {
                        grdPrintStatus.Height += groupLayer.Height;
                    }
                    else
                    {
                        gridView1.Height += groupLayer.Height;
                    }
                }
            }
            if (BIMConfig.IsHidePrintMediaList)
            {
                groupBox3.Visible = false;
                cbxPrintMedia.Visible = false;
            }
            //图纸尺寸
            DataSet DataSet2 = PrintParams[eRZaCXgxlW5rtmzd6Q.exnQp0R5l(21223)] as DataSet;
            if (DataSet2 == null && cbxPrintMedia.Visible)
            {
                DataSet2 = DataUtility.GetPrintType();
            }
            if (DataSet2 != null)
            {
                // ProcessSOPData gets the set before it is bound. filterType comes from the rule
                // row, or is null when there was no row, and picks the default entry.
                ProcessSOPData(DataSet2);
                cbxPrintMedia.ValueMember = eRZaCXgxlW5rtmzd6Q.exnQp0R5l(21253);
                cbxPrintMedia.DisplayMember = eRZaCXgxlW5rtmzd6Q.exnQp0R5l(21265);
                cbxPrintMedia.DataSource = DataSet2.Tables[0].DefaultView;
                BIMHelper.SetDefaultPrintType(cbxPrintMedia, filterType);
            }
            //工程打印
            if (BIMHelper.IsCurrProjectFile)
            {
                // Reads DwgFilePaths[0], so at least one path must be loaded before InitData runs
                // in project mode.
                if (bimPanel.IsCheckAreaFile(DwgFilePaths[0]) && BIMConfig.SplitCatalogNotAllModify)
                {
                    cbSendFolder.Enabled = false;
                }
                // Batch, top-signature and digital-plot runs always show the send folder. Its text
                // is prefilled from a format string with the user name and the current time.
                if (!string.IsNullOrEmpty(BatchDwgPrint_DataID) || IsTopSignatureMenu || IsDigitalPlot)
                {
                    lbNavPath.Visible = cbSendFolder.Visible = true;
                    cbSendFolder.Text = string.Format(eRZaCXgxlW5rtmzd6Q.exnQp0R5l(21325), WebService.s_UserName, DateTime.Now.ToString(eRZaCXgxlW5rtmzd6Q.exnQp0R5l(21347)));
                }
                else
                {
                    // Otherwise a config value decides visibility, and only a second specific
                    // value loads the catalog list into the combo.
                    string bimValue = BIMConfig.GetBIMValue(eRZaCXgxlW5rtmzd6Q.exnQp0R5l(21415));
                    lbNavPath.Visible = cbSendFolder.Visible = bimValue == eRZaCXgxlW5rtmzd6Q.exnQp0R5l(21491);
                    if (bimValue == eRZaCXgxlW5rtmzd6Q.exnQp0R5l(21497))
                    {
                        /*发送路径*/
                        DataSet dataSetCatalogList = DataUtility.GetCatalogList2(RootCatalogID);
                        foreach (DataRow dataRow in dataSetCatalogList.Tables[0].Rows)
                        {
                            cbSendFolder.Items.Add(dataRow[eRZaCXgxlW5rtmzd6Q.exnQp0R5l(21515)]);
                        }
                        // SelectedIndex -1 leaves no catalog chosen after the list is filled, so
                        // nothing is preselected.
                        cbSendFolder.SelectedIndex = -1;
                    }
                }
            }
            else
            {
                // Outside a project file the send-folder controls are hidden outright.
                lbNavPath.Visible = false;
                cbSendFolder.Visible = false;
            }
            //图元信息
            string[] endProductCategory = DataUtility.GetEndProductCategory();
            // The classify combo is filled only when categories come back. A null or empty result
            // hides the combo and its label.
            if (endProductCategory != null && endProductCategory.Length != 0)
            {
                cbxPrintClassify.Items.AddRange(endProductCategory);
            }
            else
            {
                label11.Hide();
                cbxPrintClassify.Hide();
            }
        }
        #endregion

        #region 判定文件的横向视图
        /// <summary>
        /// 判定文件的横向视图
        /// </summary>
        /// <param name="drRow"></param>
        /// <returns></returns>
        private bool CheckIsHorizontal(DataRow drRow)
        {
            // The `as` casts give null when a cell does not hold a double array. Convert.ToInt64
            // throws on DBNull, so every row passed here needs an id value.
            double[] minPoint = drRow[eRZaCXgxlW5rtmzd6Q.exnQp0R5l(21615)] as double[];
            double[] maxPoint = drRow[eRZaCXgxlW5rtmzd6Q.exnQp0R5l(21635)] as double[];
            long idRef = Convert.ToInt64(drRow[eRZaCXgxlW5rtmzd6Q.exnQp0R5l(21655)]);
            string edition = drRow[eRZaCXgxlW5rtmzd6Q.exnQp0R5l(21671)].ToString();
            return PlotTools.CheckIsHorizontal(m_maxInfoDrTable, edition, idRef, minPoint, maxPoint);
        } 
        #endregion

        #region 布局为空,都为false
        /// <summary>
        /// 布局为空,都为false
        /// </summary>
        /// <param name="checkedLayouts">选择的布局名称</param>
        /// <param name="layout">布局名称</param>
        /// <returns></returns>
        private bool ContainsLayout(List<string> checkedLayouts, string layout)
        {
            // Linear, case-insensitive ordinal match, so "Layout1" matches "LAYOUT1". An empty
            // list returns false.
            foreach (string text in checkedLayouts)
            {
                if (string.Equals(text, layout, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region 获取签章列表
        /// <summary>
        /// 获取签章列表
        /// </summary>
        /// <param name="blockRefs"></param>
        /// <returns></returns>
        private List<long> GetBlockHandles(DataSet blockRefs)
        {
            // Returns null, not an empty list, when the set is null or its first table has no
            // rows. The set must contain at least one table.
            List<long> list = null;
            if (blockRefs != null && blockRefs.Tables[0].Rows.Count > 0)
            {
                list = new List<long>();
                foreach (DataRow dataRow in blockRefs.Tables[0].Rows)
                {
                    list.Add(Convert.ToInt64(dataRow[eRZaCXgxlW5rtmzd6Q.exnQp0R5l(21691)]));
                }
            }
            return list;
        }
        #endregion

        #region 从dwg文件中获取版本状态表中的信息
        /// <summary>
        /// 从dwg文件中获取版本状态表中的信息
        /// </summary>
        /// <param name="checkedBlocks">签章选中列表</param>
        /// <param name="blockRefHandles">签章选中的ID列表</param>
        /// <param name="dwgPath"></param>
        /// <param name="specialValue"></param>
        /// <param name="maxData"></param>
        /// <param name="definitionData"></param>
        private void GetMaxAndDefinitionStatus(Dictionary<string, DataSet> checkedBlocks, List<long> blockRefHandles, List<string> blockLayers, string dwgPath, string specialValue, ref DataSet maxData, ref DataSet definitionData)
        {
            // With neither a checked-block map nor a path, this is a full reload: previous sets
            // are disposed and nulled so the loop below rebuilds them. Otherwise they are kept and
            // merged into.
            if (checkedBlocks == null && string.IsNullOrEmpty(dwgPath))
            {
                if (maxData != null)
                {
                    maxData.Dispose();
                    maxData = null;
                }
                if (definitionData != null)
                {
                    definitionData.Dispose();
                    definitionData = null;
                }
            }
            // Every loaded path is visited. When dwgPath is given, only the path equal to it
            // (ignoring case) is processed.
            foreach (string text in DwgFilePaths)
            {
                if (!string.IsNullOrEmpty(dwgPath) && !string.Equals(dwgPath, text, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                int num = -1;
                int num2 = -1;
                int num3 = -1;
                // The three ids start at -1 and are filled by ref; only num is used later, for the
                // plot-status lookup.
                ResolveFileIds(text, ref num2, ref num, ref num3);
                DataSet dataSet = null;
                DataSet dataSet2 = null;
                // The open state is read before OpenDocument. Files opened here are recorded in
                // CloseCADWindowDwg, once each, which sets them apart from documents that were
                // already open.
                bool flag = CadUtility.IsDocumentOpen(text);
                CadUtility.OpenDocument(text);
                if (!flag && !CloseCADWindowDwg.Contains(text))
                {
                    CloseCADWindowDwg.Add(text);
                }
                // Defaults to the current space name. It is replaced by the joined layout list
                // only when there is no block set for this file and multi-layout printing is
                // allowed.
                string text2 = DwgHelper.GetCurrentSpaceName(text);
                DataSet dataSet3 = (checkedBlocks != null && checkedBlocks.ContainsKey(text)) ? checkedBlocks[text] : null;
                // When a checked-block map is given, files without an entry are skipped, after
                // they have already been opened above.
                if (checkedBlocks != null && dataSet3 == null)
                {
                    continue;
                }
                if (dataSet3 != null)
                {
                    // The handles come from this file's own block set and replace the caller's
                    // blockRefHandles for the property read.
                    blockRefHandles = GetBlockHandles(dataSet3);
                }
                else if (BIMConfig.AllowMultiLayoutPrint)
                {
                    List<string> layoutSpaces = DwgHelper.GetLayoutSpaces(text);
                    text2 = DataUtility.Join(layoutSpaces);
                }
                CadUtility.GetDwgProperty(true, text, PrjNameDir, true, BIMHelper.SignLayer, text2, specialValue, blockRefHandles, blockLayers, true, out dataSet, out dataSet2);
                // An empty result on a drawing that passes CheckIsUCS shows a message naming the
                // file. Processing still continues because the set is not null.
                if (dataSet != null && dataSet.Tables[0].Rows.Count == 0 && DwgHelper.CheckIsUCS(text))
                {
                    BIMHelper.ShowMessage(string.Format(eRZaCXgxlW5rtmzd6Q.exnQp0R5l(21707), Path.GetFileName(text)));
                }
                if (dataSet == null)
                {
                    continue;
                }
                // Adds an int column and sets it to 1 on every row of this file's result.
                dataSet.Tables[0].Columns.Add(eRZaCXgxlW5rtmzd6Q.exnQp0R5l(21757), typeof(int));
                foreach (DataRow dataRow in dataSet.Tables[0].Rows)
                {
                    dataRow[eRZaCXgxlW5rtmzd6Q.exnQp0R5l(21787)] = 1;
                }
                // For project files in check areas, each row is matched against the plot status by
                // two of its fields. The first match's value is copied into the row.
                if (BIMHelper.IsCurrProjectFile && bimPanel.IsCheckAreaFile(text))
                {
                    List<DataRow> plotStatusList = new List<DataRow>();
                    DataSet plotStatus = DataUtility.GetPlotStatus(num);
                    foreach (DataRow dataRow in dataSet.Tables[0].Rows)
                    {
                        List<DataRow> list = DataUtility.SelectDrawings(plotStatus.Tables[0], dataRow[eRZaCXgxlW5rtmzd6Q.exnQp0R5l(21817)].ToString(), dataRow[eRZaCXgxlW5rtmzd6Q.exnQp0R5l(21843)].ToString());
                        if (list.Count > 0)
                        {
                            dataRow[eRZaCXgxlW5rtmzd6Q.exnQp0R5l(21865)] = list[0][eRZaCXgxlW5rtmzd6Q.exnQp0R5l(21895)];
                        }
                    }
                }
                // The first file's set becomes maxData itself, and later files are merged into it.
                if (maxData == null)
                {
                    maxData = dataSet;
                }
                else
                {
                    // In a single-path refresh this file's old rows are deleted first, so rows no
                    // longer returned by the drawing disappear after AcceptChanges.
                    if (checkedBlocks == null && !string.IsNullOrEmpty(dwgPath))
                    {
                        DataRow[] array = DataUtility.SelectTable(maxData, eRZaCXgxlW5rtmzd6Q.exnQp0R5l(21925), text);
                        foreach (DataRow dataRow in array)
                        {
                            dataRow.Delete();
                        }
                    }
                    foreach (DataRow dataRow in dataSet.Tables[0].Rows)
                    {
                        // The filter is built by concatenating a row value and the file path. No
                        // match imports the row; a match overwrites every column of the first
                        // matching row with the new values.
                        DataRow[] array2 = maxData.Tables[0].Select(eRZaCXgxlW5rtmzd6Q.exnQp0R5l(21945) + dataRow[eRZaCXgxlW5rtmzd6Q.exnQp0R5l(21963)]?.ToString() + eRZaCXgxlW5rtmzd6Q.exnQp0R5l(21979) + text + eRZaCXgxlW5rtmzd6Q.exnQp0R5l(22013));
                        if (array2.Length == 0)
                        {
                            maxData.Tables[0].ImportRow(dataRow);
                        }
                        else
                        {
                            foreach (DataColumn dataColumn in dataSet.Tables[0].Columns)
                            {
                                array2[0][dataColumn.ColumnName] = dataRow[dataColumn.ColumnName];
                            }
                        }
                    }
                    // Commits the deletes, imports and edits, so rows deleted above leave the
                    // table.
                    maxData.AcceptChanges();
                }
                // Definition rows are not merged: all of this file's old rows are deleted and the
                // new ones imported in full.
                if (definitionData == null)
                {
                    definitionData = dataSet2;
                }
                else
                {
                    DataRow[] array3 = DataUtility.SelectTable(definitionData, eRZaCXgxlW5rtmzd6Q.exnQp0R5l(22019), text);
                    foreach (DataRow dataRow in array3)
                    {
                        dataRow.Delete();
                    }
                    foreach (DataRow dataRow2 in dataSet2.Tables[0].Rows)
                    {
                        definitionData.Tables[0].ImportRow(dataRow2);
                    }
                    definitionData.AcceptChanges();
                }
            }
            // The seal grid is shown only when some merged row passes the looked-up filter.
            gvSealInfo.Visible = (maxData != null && maxData.Tables[0].Select(eRZaCXgxlW5rtmzd6Q.exnQp0R5l(22039)).Length != 0);
            // With the seal grid hidden, gbMedia moves 4 px right of and 4 px below
            // gbSpecificFiles' top and takes over the grid's width. For example, at (10,20) with
            // width 300 it moves to (314,24). The location check stops it from widening again on
            // repeat calls.
            Point mediaLocation = new Point(gbSpecificFiles.Location.X + gbSpecificFiles.Width + 4, gbSpecificFiles.Location.Y + 4);
            if (!gvSealInfo.Visible && gbMedia.Location != mediaLocation)
            {
                gbMedia.Location = mediaLocation;
                gbMedia.Width += gvSealInfo.Width;
            }
        }
        #endregion

        #region 布局筛选
        /// <summary>
        /// Rebuilds the layout checkboxes from m_currMaxData, all checked. The handler is attached
        /// after Checked is set, so building the list does not fire filtering.
        /// </summary>
        private void LayoutListColumn()
        {
            List<string> layoutSpaces = CadUtility.GetLayoutSpaces(m_currMaxData);
            panel3.Show();
            panelSelectLayouts.Controls.Clear();
            checkSelectAllItem.Visible = true;
            foreach (string text in layoutSpaces)
            {
                CheckBox checkBox = new CheckBox();
                checkBox.Text = text;
                checkBox.Checked = true;
                checkBox.AutoSize = true;
                checkBox.Margin = new Padding(0, 3, 0, 0);
                panelSelectLayouts.Controls.Add(checkBox);
                checkBox.CheckedChanged += new EventHandler(LayoutBox_CheckedChanged);
            }
        }

        /// <summary>
        /// Combines the default filter and the checked layouts. With default "X" and layouts L1 and
        /// L2 the result is "(X) and ([CADFilePath] IN ('L1','L2'))".
        /// </summary>
        private void LayoutBox_CheckedChanged(object sender, EventArgs e)
        {
            List<string> topLayouts = GetTopLayouts();
            StringBuilder stringBuilder = new StringBuilder();
            if (!string.IsNullOrEmpty(m_defaultViewRowFilter))
            {
                stringBuilder.Append("(" + m_defaultViewRowFilter + ")");
            }
            // " and " is added only when a default filter was written, so the layout clause may
            // stand alone.
            if (stringBuilder.Length > 0)
            {
                stringBuilder.Append(" and ");
            }
            if (topLayouts.Count > 0)
            {
                stringBuilder.Append("([CADFilePath] IN ('" + DataUtility.Join(topLayouts, "','") + "'))");
            }
            else
            {
                // With no layout checked, IN (NULL) matches no row, which empties the grid.
                stringBuilder.Append("([CADFilePath] IN (NULL))");
            }
            m_currMaxData.Tables[0].DefaultView.RowFilter = stringBuilder.ToString();
            dgvDwgs.Refresh();
        }

        /// <summary>
        /// Collects checked box texts in control order. When more than one is checked, the active
        /// document's current space is moved to the front; for example, [L1, Model, L2] with Model
        /// current gives [Model, L1, L2].
        /// </summary>
        private List<string> GetTopLayouts()
        {
            List<string> list = new List<string>();
            foreach (Control control in panelSelectLayouts.Controls)
            {
                if (control is CheckBox)
                {
                    CheckBox checkBox = control as CheckBox;
                    if (checkBox.Checked)
                    {
                        list.Add(checkBox.Text);
                    }
                }
            }
            if (list.Count > 1)
            {
                string currentSpaceName = DwgHelper.GetCurrentSpaceName();
                if (list.Contains(currentSpaceName))
                {
                    list.Remove(currentSpaceName);
                    list.Insert(0, currentSpaceName);
                }
            }
            return list;
        } 
        #endregion

        /// <summary>
        /// Returns false when no paths are loaded, when no max data results, or on any exception.
        /// HideProgress in finally runs on every path after the try is entered, including the early
        /// return.
        /// </summary>
        private bool AddData(List<long> blockRefHandles, List<string> blockLayers, string dwgFilePath)
        {
            if (DwgFilePaths == null)
            {
                return false;
            }
            bool result = true;
            try
            {
                if (blockRefHandles != null)
                {
                    // Explicit handles mean only a block subset is printed, so the print-all box
                    // is cleared.
                    cbPrintAllBlocks.Checked = false;
                }
                ResetData();
                // No checked-block map is passed. An empty dwgFilePath therefore reloads every
                // file from scratch, while a path replaces only that file's rows.
                GetMaxAndDefinitionStatus(null, blockRefHandles, blockLayers, dwgFilePath, eRZaCXgxlW5rtmzd6Q.exnQp0R5l(22063), ref m_currMaxData, ref m_currDefinitionData);
                if (m_currMaxData == null)
                {
                    return false;
                }
                // Seal properties are shown only with a current node, a visible seal list and a
                // node in the EP catalog; otherwise gbMedia is hidden.
                if (CurrentNode != null && !BIMConfig.IsHidePrintSealList && BIMHelper.IsInEPCatalog(CurrentNode))
                {
                    IsSealExisted = CadUtility.ShowSealPropertys(CurrentNode, m_currMaxData, gbMedia);
                }
                else
                {
                    gbMedia.Visible = false;
                }
                // Columns must exist before the default filter is set, since that filter may refer
                // to them.
                AddPrintColumns(m_currMaxData);
                SetDefaultFilterRowFilter(m_currMaxData);
                // View reset and InitData run only on the first load, while m_maxInfoDrTable is
                // still null.
                if (m_maxInfoDrTable == null)
                {
                    CloseView();
                    ShowView();
                    InitData();
                }
                MaxStatusColumn();
                LayoutListColumn();
                // AutoGenerateColumns is off so only the grid's defined columns show. The filter
                // is reset to the default, dropping any earlier layout filter, before binding, and
                // the first row is validated.
                dgvDwgs.AutoGenerateColumns = false;
                m_currMaxData.Tables[0].DefaultView.RowFilter = m_defaultViewRowFilter;
                dgvDwgs.DataSource = m_currMaxData.Tables[0].DefaultView;
                if (dgvDwgs.Rows.Count > 0)
                {
                    ValidRecordPrint(dgvDwgs.Rows[0], true);
                }
                UpdateStatistic();
                Activate();
            }
            catch (Exception ex)
            {
                result = false;
                Log.Write(ex);
                BIMHelper.ShowMessage(eRZaCXgxlW5rtmzd6Q.exnQp0R5l(22079) + ex.Message);
            }
            finally
            {
                //隐藏打印进度
                HideProgress();
            }
            return result;
        }
        #region 增加打印列
        private void AddPrintColumns(DataSet data)
        {
            // The whole column set is added only when the first checked column is absent, so a
            // second call on the same set adds nothing. The column types fix what later writes may
            // store.
            if (!data.Tables[0].Columns.Contains(eRZaCXgxlW5rtmzd6Q.exnQp0R5l(22097)))
            {
                data.Tables[0].Columns.Add(eRZaCXgxlW5rtmzd6Q.exnQp0R5l(22115), typeof(bool));
                data.Tables[0].Columns.Add(eRZaCXgxlW5rtmzd6Q.exnQp0R5l(22133), typeof(string));
                data.Tables[0].Columns.Add(eRZaCXgxlW5rtmzd6Q.exnQp0R5l(22159), typeof(string));
                data.Tables[0].Columns.Add(eRZaCXgxlW5rtmzd6Q.exnQp0R5l(22205), typeof(string));
                data.Tables[0].Columns.Add(eRZaCXgxlW5rtmzd6Q.exnQp0R5l(22237), typeof(string));
                data.Tables[0].Columns.Add(eRZaCXgxlW5rtmzd6Q.exnQp0R5l(22275), typeof(string));
                data.Tables[0].Columns.Add(eRZaCXgxlW5rtmzd6Q.exnQp0R5l(22307), typeof(string));
                data.Tables[0].Columns.Add(eRZaCXgxlW5rtmzd6Q.exnQp0R5l(22333), typeof(bool));
                data.Tables[0].Columns.Add(eRZaCXgxlW5rtmzd6Q.exnQp0R5l(22433), typeof(bool));
                data.Tables[0].Columns.Add(eRZaCXgxlW5rtmzd6Q.exnQp0R5l(22455), typeof(bool));
                data.Tables[0].Columns.Add(eRZaCXgxlW5rtmzd6Q.exnQp0R5l(22483), typeof(bool));
                data.Tables[0].Columns.Add(eRZaCXgxlW5rtmzd6Q.exnQp0R5l(22511), typeof(string));
                data.Tables[0].Columns.Add(eRZaCXgxlW5rtmzd6Q.exnQp0R5l(22539), typeof(string));
                data.Tables[0].Columns.Add(eRZaCXgxlW5rtmzd6Q.exnQp0R5l(22567), typeof(double));
                data.Tables[0].Columns.Add(eRZaCXgxlW5rtmzd6Q.exnQp0R5l(22595), typeof(int));
                data.Tables[0].Columns.Add(eRZaCXgxlW5rtmzd6Q.exnQp0R5l(22639), typeof(string));
                data.Tables[0].Columns.Add(eRZaCXgxlW5rtmzd6Q.exnQp0R5l(22681), typeof(double));
                data.Tables[0].Columns.Add(eRZaCXgxlW5rtmzd6Q.exnQp0R5l(22709), typeof(string));
                data.Tables[0].Columns.Add(eRZaCXgxlW5rtmzd6Q.exnQp0R5l(22741), typeof(string));
                data.Tables[0].Columns.Add(eRZaCXgxlW5rtmzd6Q.exnQp0R5l(22769), typeof(int));
                data.Tables[0].Columns.Add(eRZaCXgxlW5rtmzd6Q.exnQp0R5l(22799), typeof(int));
                data.Tables[0].Columns.Add(eRZaCXgxlW5rtmzd6Q.exnQp0R5l(22841), typeof(string));
            }
        }
        #endregion
        #region 设置备选打印标题
        private void SetTitle(DataRow row)
        {
            // The formatted text is stored whole. Only when it holds exactly one ':' are both
            // parts written to two more columns: "A:B" gives "A" and "B", while "A:B:C" writes no
            // parts.
            string text = string.Format(eRZaCXgxlW5rtmzd6Q.exnQp0R5l(23350), row[eRZaCXgxlW5rtmzd6Q.exnQp0R5l(23364)]);
            if (!string.IsNullOrEmpty(text))
            {
                row[eRZaCXgxlW5rtmzd6Q.exnQp0R5l(23378)] = text;
                string[] array = text.Split(':');
                if (array.Length == 2)
                {
                    row[eRZaCXgxlW5rtmzd6Q.exnQp0R5l(23416)] = array[0];
                    row[eRZaCXgxlW5rtmzd6Q.exnQp0R5l(23438)] = array[1];
                }
            }
        } 
        #endregion
        #region 记录打印首选项
        private void LoadPrefenverens()
        {
            // Outside batch mode the choice comes from PrintParams, and a missing key or null
            // value leaves both radios unchanged. Convert.ToBoolean throws on strings other than
            // true or false.
            if (string.IsNullOrEmpty(BatchDwgPrint_DataID))
            {
                if (PrintParams != null && PrintParams.ContainsKey(eRZaCXgxlW5rtmzd6Q.exnQp0R5l(23464)) && PrintParams[eRZaCXgxlW5rtmzd6Q.exnQp0R5l(23480)] != null)
                {
                    bool z = Convert.ToBoolean(PrintParams[eRZaCXgxlW5rtmzd6Q.exnQp0R5l(23496)]);
                    if (z)
                    {
                        radioChoice.Checked = true;
                    }
                    else
                    {
                        radioAll.Checked = true;
                    }
                }
            }
            else
            {
                // In batch mode a config value decides instead: one specific value selects the
                // choice radio, and any other value selects all.
                string bimValue = BIMConfig.GetBIMValue(eRZaCXgxlW5rtmzd6Q.exnQp0R5l(23512));
                if (bimValue == eRZaCXgxlW5rtmzd6Q.exnQp0R5l(23552))
                {
                    radioChoice.Checked = true;
                }
                else
                {
                    radioAll.Checked = true;
                }
            }
        } 
        #endregion
    }
}

#pragma warning restore 1591
