/*
 * Builds a drawing-directory catalog from drawing files the user picks in a tree. The constructor
 * shows the file-selection page and OnLoad fills the scale, name, view and spec controls and the
 * file tree. The Find button reads title-block data from every selected file and catalog
 * configuration from the data service. From these it builds _templateDataSet, which holds
 * templates in table 0, list rows in table 1 and column configs in table 2, and binds it to two
 * grids, where rows can be edited, checked, reordered, marked, imported or exported. Submitting
 * splits the list rows into sheets with FilterDrawings, downloads a CAD template for each sheet,
 * fills and uploads it, and then saves the sheet records per catalog.
 */
using SYNEVAN.FenraDex.CADExt;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms
{
    public partial class FrmCreateDwgDirectory : BaseForm
    {
        /// <summary>
        /// Supplies CurrentNode and CatalogID for the whole form and reads drawing and block
        /// properties from each selected file in LoadDrawingProperties.
        /// </summary>
        private AutoCADKit _cad = null;

        /// <summary>
        /// Receives the node that BIMHelper.CreateBySelectedNode hands back when the file tree is
        /// built.
        /// </summary>
        private TreeNode _currentNode = null;

        /// <summary>
        /// Stays null until Find succeeds. Most toolbar handlers return early while it is null.
        /// Find upper-cases the column names of tables 0 and 1 after the set is built.
        /// </summary>
        private DataSet _templateDataSet = null;
        /// <summary>
        /// Configuration rows for the chosen view and files. The set is replaced on every Find and
        /// then extended in place by InitTemplateDataSet.
        /// </summary>
        private DataSet _catalogDataSet = null;
        /// <summary>
        /// Template rows for the view currently in comboBoxType. The set is replaced whenever the
        /// view changes, so submit and FilterDrawings always use the latest view's templates, even
        /// if the view changed after Find.
        /// </summary>
        private DataSet _specDataSet = null;
        /// <summary>
        /// Paths this form opened in CAD that were not already open. OnClosing closes them.
        /// Contains keeps each path listed once even when Find runs again.
        /// </summary>
        private List<string> _openFiles = new List<string>();

        /// <summary>
        /// Rows that Delete marked by their check box. The list is null until the first Delete, is
        /// replaced on each Delete, and is emptied by Recovery. RowCellStyle uses it to draw these
        /// rows gray.
        /// </summary>
        private List<DataRow> _selectedTZMLRowList = null;

        /// <summary>
        /// Uses the CAD helper passed in for every later lookup of the current node and catalog,
        /// and starts on the file-selection page.
        /// </summary>
        public FrmCreateDwgDirectory(AutoCADKit cad)
            : base()
        {
            this.InitializeComponent();

            this._cad = cad;

            this.ShowSelectFiles();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // InitDwgCatalog fills comboBoxType and, through it, _specDataSet. InitSelectDwg then
            // builds the file tree from the current CAD node.
            this.InitDocVersion();
            this.InitDwgLegend();
            this.InitDwgCatalog();
            this.InitSelectDwg();
        }

        #region Internal Method
        private void InitDocVersion()
        {
            // Submit later parses this text as a number and passes it to the CAD session as the
            // drawing-number height.
            this.comboBoxDocVersion.Text = BIMConfig.CreateDwgDirectoryDefaultScale.ToString();
        }

        /// <summary>
        /// 初始化图纸选择
        /// </summary>
        private void InitSelectDwg()
        {
            // With OwnerDrawText, every node's text in the selected-files list is painted by the
            // DrawNode handler instead of by the control.
            this.treeViewNodes.DrawMode = TreeViewDrawMode.OwnerDrawText;
            this.treeViewNodes.DrawNode += TreeViewNodes_DrawNode;

            // Each check change in the file tree rebuilds the selected-files list, so that list
            // always mirrors the checked file nodes.
            this.treeViewFileNodes.AfterCheck += TreeViewFileNodes_AfterCheck;

            // Builds the file tree below the current CAD node with DWG-tagged nodes. Only nodes
            // whose tag has a file row are later copied into the selected list.
            BIMHelper.CreateBySelectedNode(this.treeViewFileNodes, this._cad.CurrentNode, false, false, false, BIMDesignPanel.DesignNodeTag.TAG_DWG, out _currentNode);
        }


        /// <summary>
        /// 初始化图例选择
        /// </summary>
        private void InitDwgLegend()
        {
            string modelName = BIMConfig.GetBIMValue(BIMConfig.ITEM_DRAWING_LEGEND_FORM);
            // The name box is pre-filled only when the configured legend form equals the default
            // button text. Otherwise it starts empty, and submit stops until a name is typed.
            if (modelName == ControlText.BTN_DRAWINGSCATALOGDEFAULT_TEXT)
            {
                string n = null;
                // The ref argument n is required by the call and is not used afterwards.
                this.textBoxFileName.Text = DataUtility.GetDwgCatalogName(this._cad.CatalogID, ref n);
            }
        }

        /// <summary>
        /// 初始化图例目录下拉框
        /// </summary>
        private void InitDwgCatalog()
        {
            //获取视图列表
            ParameterBuilder pb = new ParameterBuilder();
            // The call takes no parameters and returns every view. Only table 0 of the result is
            // used.
            DataSet newDs = WebService.CallDataSet(DataService.DataServiceUrl, CADService.ALIAS_D_COL_TER_CAD_VIEW, pb);
            comboBoxType.DisplayMember = OracleTabColumn.VIEW_NAME;
            comboBoxType.ValueMember = OracleTabColumn.VIEW_NAME;
            // Binding a non-empty list selects its first item, so comboBoxType.Text already holds
            // a view name when the handler is called by hand below.
            comboBoxType.DataSource = newDs.Tables[0].DefaultView;

            // Called once by hand to fill specs for the first view. Removing the handler before
            // adding it stops it being attached twice.
            this.comboBoxType_SelectedIndexChanged(null, null);

            // 先去除 在添加
            this.comboBoxType.SelectedIndexChanged -= comboBoxType_SelectedIndexChanged;
            this.comboBoxType.SelectedIndexChanged += comboBoxType_SelectedIndexChanged;
        }

        private void comboBoxType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Display and value members are the same column, so the shown text is also the view
            // name passed to the service.
            this.FillCbxSpec(this.comboBoxType.Text);
        }

        /// <summary>
        /// 筛选规格下拉框数据
        /// </summary>
        private void FillCbxSpec(string viewName)
        {
            ParameterBuilder pb = new ParameterBuilder();
            pb.AddParameter(OracleTabColumn.VIEW_NAME, viewName);
            // The service is queried for the templates of one view, and the result replaces the
            // whole spec set.
            _specDataSet = WebService.CallDataSet(DataService.DataServiceUrl, CADService.ALIAS_D_COL_TER_CAD_VIEW_SPEC, pb);

            // Selects the template rows whose first-row flag equals 1.
            DataRow[] drs = _specDataSet.Tables[0].Select(SpecInfo.ROW_1_FLAG + "=1");
            // The PDF-sign option is shown and checked only when the spec has a row with flag 1.
            this.cbxPdfSigns.Visible = drs.Length > 0;
            this.cbxPdfSigns.Checked = drs.Length > 0;
        }

        private void gridViewDwgs_EndSorting(object sender, EventArgs e)
        {
            // UpdatePageNumber walks the grid by row handle, so after a sort the order numbers
            // follow the new on-screen order.
            this.UpdatePageNumber();
        }

        /// <summary>
        /// Moves one row by taking it out and putting a copy back at newRow. A DataRow that has
        /// been removed cannot be re-added, so the values are copied through a cloned table.
        /// </summary>
        private void Move(int row, int newRow)
        {
            // Target positions outside the grid are ignored, so edge moves do nothing.
            if (newRow >= 0 && newRow <= this.gridViewDwgs.RowCount - 1)
            {
                // newRow is later passed to InsertAt as a table position. This relies on grid
                // handles matching table row order, as they do for the unsorted default view.
                DataRow dr = this.gridViewDwgs.GetDataRow(row);
                DataTable dt = dr.Table;
                // The clone has the same columns and no rows. ImportRow copies the values while dr
                // is still attached, because after Remove its values cannot be read.
                using (DataTable dt2 = dt.Clone())
                {
                    dt2.ImportRow(dr);
                    dt.Rows.Remove(dr);
                    dr = dt.NewRow();
                    foreach (DataColumn dc in dt.Columns)
                    {
                        // Values are copied by column name, so every column, including hidden ones
                        // such as insert point and scale, moves with the row.
                        dr[dc.ColumnName] = dt2.Rows[0][dc.ColumnName];
                    }
                    dt.Rows.InsertAt(dr, newRow);
                }
                // The moved row gets a new order number, and the grid is refreshed because the
                // bound table changed underneath it.
                this.UpdatePageNumber();
                this.gridControlDwgs.RefreshDataSource();
            }
        }

        /// <summary>
        /// Clears the grid selection and then selects each old handle shifted by offset. For
        /// example, rows {2,3} moved up with offset -1 end up with 1 and 2 selected.
        /// </summary>
        private void SelectMovedRows(int[] oldRows, int offset)
        {
            if (oldRows.Length == 0)
            {
                return;
            }

            #region 去掉选中记录
            // Every handle is unselected one by one, so nothing stays selected at an old position.
            for (int i = 0; i < this.gridViewDwgs.RowCount; i++)
            {
                this.gridViewDwgs.UnselectRow(i);
            }

            // Selects the rows again at their moved positions. The handles are assumed to be in
            // ascending order.
            foreach (int r in oldRows)
            {
                int newRow = r + offset;
                this.gridViewDwgs.SelectRows(newRow, newRow);
            }
            #endregion
        }

        /// <summary>
        /// 图纸向上移
        /// </summary>
        private void toolStripButtonFile_Up_Click(object sender, EventArgs e)
        {
            try
            {
                if (_templateDataSet == null)
                {
                    return;
                }
                // Example: selected rows {1,2}. Move(1,0) puts row 1 first and pushes the old row
                // 0 to 1. Move(2,1) then puts row 2 above it, so the old row 0 ends at 2 and the
                // block has moved up by one.
                int[] rows = this.gridViewDwgs.GetSelectedRows();
                if (rows.Length == 0)
                {
                    return;
                }
                // Nothing moves if the top selected row is already first. Rows are moved from the
                // top down so each one lands in the gap the previous move left.
                if (rows[0] <= 0)
                {
                    return;
                }
                foreach (int r in rows)
                {
                    this.Move(r, r - 1);
                }
                // Focus moves up one row together with the block, whether or not the focused row
                // was part of the selection.
                this.gridViewDwgs.FocusedRowHandle--;
                this.SelectMovedRows(rows, -1);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage("向上移图例失败,原因:" + ex.Message);
            }
        }

        /// <summary>
        /// 图纸向下移
        /// </summary>
        private void toolStripButtonFile_Down_Click(object sender, EventArgs e)
        {
            try
            {
                if (_templateDataSet == null)
                {
                    return;
                }
                int[] rows = this.gridViewDwgs.GetSelectedRows();
                if (rows.Length == 0)
                {
                    return;
                }
                // Nothing moves when the last selected row is already the bottom row, so the whole
                // block stays together.
                if (rows[rows.Length - 1] >= this.gridViewDwgs.RowCount - 1)
                {
                    return;
                }
                // Moving down goes bottom-up so a lower row is not pushed back onto a row that has
                // already moved.
                Array.Reverse(rows);
                foreach (int r in rows)
                {
                    this.Move(r, r + 1);
                }
                // Focus moves down one row together with the moved block.
                this.gridViewDwgs.FocusedRowHandle++;
                this.SelectMovedRows(rows, 1);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage("向下移图例失败,原因:" + ex.Message);
            }
        }

        /// <summary>
        /// Collects checked rows rather than grid-selected rows, in table order, from the table
        /// behind the grid's view. It returns an empty list when the grid is not bound to a
        /// DataView.
        /// </summary>
        private List<DataRow> GetSelectedTZMLDrawingRows()
        {
            List<DataRow> rows = new List<DataRow>();
            // Find binds the grid to the list table's DefaultView, so the cast succeeds once data
            // has been loaded.
            DataView dataView = this.gridViewDwgs.DataSource as DataView;

            if (dataView != null)
            {
                foreach (DataRow row in dataView.Table.Rows)
                {
                    if (Convert.ToBoolean(row[RET_STR.IS_CHECKED]))
                    {
                        rows.Add(row);
                    }
                }
            }
            return rows;
        }

        /// <summary>
        /// 移除多个提资目录
        /// </summary>
        private void toolStripButtonDrawingList_Delete_Click(object sender, EventArgs e)
        {
            try
            {
                if (_templateDataSet == null)
                {
                    return;
                }

                // Commits a check box that is still being edited so that it counts as checked.
                BIMHelper.EndEdit(this.gridViewDwgs);

                // Rows are only marked (shown gray) and not removed. Recovery uses this list.
                this._selectedTZMLRowList = this.GetSelectedTZMLDrawingRows();

                // A refresh makes RowCellStyle repaint every row, so the newly marked rows turn
                // gray and rows no longer in the list turn black.
                this.gridControlDwgs.RefreshDataSource();
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage("移除多个提资目录失败,原因:" + ex.Message);
            }
        }

        /// <summary>
        /// 恢复已删除的提资目录
        /// </summary>
        private void toolStripButtonDrawingList_Recovery_Click(object sender, EventArgs e)
        {
            try
            {
                // Recovery needs rows marked by Delete. An empty list means there is nothing to
                // restore.
                if (this._selectedTZMLRowList == null || this._selectedTZMLRowList.Count == 0)
                {
                    BIMHelper.ShowMessage("没有被删除的提资目录");
                    return;
                }

                // The focused row is the anchor, and the marked rows are put back directly above
                // it.
                int curIndex = this.gridViewDwgs.FocusedRowHandle;
                if (curIndex < 0)
                {
                    BIMHelper.ShowMessage("请定位要添加的行");
                    return;
                }
                DataRow curRow = this.gridViewDwgs.GetDataRow(curIndex);

                // The insertion anchor cannot be one of the marked rows, because those rows are
                // removed and re-inserted in front of it.
                if (this._selectedTZMLRowList.Contains(curRow))
                {
                    BIMHelper.ShowMessage("选中行正在删除状态");
                    return;
                }

                // Marked rows are taken out and copied back in front of the focused row, in their
                // original order.
                using (DataTable dtClone = curRow.Table.Clone())
                {
                    // The list is in table order, because GetSelectedTZMLDrawingRows walks the
                    // table, so the clone keeps the rows in that order.
                    foreach (DataRow addRow in this._selectedTZMLRowList)
                    {
                        dtClone.ImportRow(addRow);
                        curRow.Table.Rows.Remove(addRow);
                    }

                    // The anchor index is read after the removals, so it already accounts for
                    // marked rows that sat above it. Example: A,B,C,D with B marked and D focused.
                    // Removing B gives A,C,D, addIndex is 2, and inserting gives A,C,B,D.
                    int addIndex = curRow.Table.Rows.IndexOf(curRow);

                    foreach (DataRow addRow in dtClone.Rows)
                    {
                        DataRow newRow = curRow.Table.NewRow();
                        foreach (DataColumn column in dtClone.Columns)
                        {
                            newRow[column.ColumnName] = addRow[column.ColumnName];
                        }
                        curRow.Table.Rows.InsertAt(newRow, addIndex);
                        // Each inserted row pushes the anchor down, so incrementing the index
                        // keeps the restored rows in their original order.
                        ++addIndex;
                    }
                }

                // After recovery nothing is marked any more.
                this._selectedTZMLRowList.Clear();
                // The restored rows are new DataRow objects, and the refresh redraws them in
                // black.
                this.gridControlDwgs.RefreshDataSource();

                //进行刷新
                this.UpdatePageNumber();
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage("恢复已删除的提资目录失败,原因:" + ex.Message);
            }
        }

        /// <summary>
        /// 添加提资目录
        /// </summary>
        private void toolStripButtonDrawingList_Add_Click(object sender, EventArgs e)
        {
            try
            {
                // FocusedRowHandle is -1 when no row is focused. GetDataRow then returns null and
                // the copy of number, name and spec below is skipped.
                int rowIndex = this.gridViewDwgs.FocusedRowHandle;
                DataRow dr = this.gridViewDwgs.GetDataRow(rowIndex);
                // The new row goes right below the focused row. With no focus (handle -1) it goes
                // to the top.
                int addRowIndex = rowIndex + 1;
                // Table 1 is used directly with no null check. Before Find the resulting exception
                // is caught and shown as a message.
                DataTable dt = _templateDataSet.Tables[1];
                DataRow drNew = dt.NewRow();
                // A new row starts checked only when drawing numbers are entered by hand.
                drNew[RET_STR.IS_CHECKED] = !BIMConfig.IsDwgDirAutoDrawingNo;

                if (dr != null)
                {
                    // The new row takes its number and name from the focused row, so it starts as
                    // a companion line of the same drawing.
                    if (drNew.Table.Columns.Contains(TZML.RET_DRAWING_NO))
                    {
                        drNew[TZML.RET_DRAWING_NO] = dr[TZML.RET_DRAWING_NO];
                    }
                    if (drNew.Table.Columns.Contains(TZML.RET_DRAWING_NAME))
                    {
                        drNew[TZML.RET_DRAWING_NAME] = dr[TZML.RET_DRAWING_NAME];
                    }
                }


                // The list columns come from configuration, so each default is written only when
                // its column exists.
                if (drNew.Table.Columns.Contains(SpecInfo.RET_SPEC_POSITION))
                {
                    drNew[SpecInfo.RET_SPEC_POSITION] = SpecInfo.SPEC_POSITION_MULU;
                }
                if (drNew.Table.Columns.Contains(SpecInfo.RET_SPEC_FORM))
                {
                    drNew[SpecInfo.RET_SPEC_FORM] = SpecInfo.SPEC_FORM_NONE;
                }
                if (drNew.Table.Columns.Contains(SpecInfo.RET_SPEC_INIT_COUNT))
                {
                    drNew[SpecInfo.RET_SPEC_INIT_COUNT] = 1;
                }
                if (dr != null && drNew.Table.Columns.Contains(SpecInfo.RET_SPEC_NAME))
                {
                    drNew[SpecInfo.RET_SPEC_NAME] = dr[SpecInfo.RET_SPEC_NAME];
                }
                // InsertAt with the focused position plus one places the row directly below the
                // focused row.
                dt.Rows.InsertAt(drNew, addRowIndex);
                this.UpdatePageNumber();
                this.gridControlDwgs.RefreshDataSource();
                // The new row gets the focus so it can be edited at once.
                this.gridViewDwgs.FocusedRowHandle = addRowIndex;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage("添加多个提资目录失败,原因:" + ex.Message);
            }
        }

        /// <summary>
        /// 删除选中的提资目录
        /// </summary>
        private void toolStripButtonDrawingList_Remove_Click(object sender, EventArgs e)
        {
            try
            {
                // Unlike Delete, which only marks rows, this removes the grid-selected rows from
                // the table for good.
                List<DataRow> dataRowList = new List<DataRow>();

                DataTable dt = _templateDataSet.Tables[1];
                int[] rows = this.gridViewDwgs.GetSelectedRows();
                foreach (int r in rows)
                {
                    DataRow dr = this.gridViewDwgs.GetDataRow(r);
                    dataRowList.Add(dr);
                }
                // Rows are collected before any are removed, because row handles shift as rows go.
                foreach (DataRow dr in dataRowList)
                {
                    dt.Rows.Remove(dr);
                }
                // Order numbers and page info are worked out again for the rows that remain.
                this.UpdatePageNumber();
                this.gridControlDwgs.RefreshDataSource();
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage("添加单个提资目录失败,原因:" + ex.Message);
            }
        }

        /// <summary>
        /// 加载图例
        /// </summary>
        private void toolStripButtonFile_SelectFile_Click(object sender, EventArgs e)
        {
            try
            {
                if (_templateDataSet == null)
                {
                    return;
                }
                // Imports list rows from a spreadsheet and replaces all current list rows with
                // them.
                using (OpenFileDialog dialog = new OpenFileDialog())
                {
                    dialog.Filter = FileType.FILTER_DWG_XLS;
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        // The connection string format has a placeholder for the file name, filled
                        // in below with string.Format.
                        string xlsConStr = FileType.ExcelConnection2007;
                        // Older .xls files need the older OLE DB connection string. Every other
                        // extension uses the 2007 one.
                        if (System.IO.Path.GetExtension(dialog.FileName).Equals(FileType.EXT_XLS, StringComparison.OrdinalIgnoreCase))
                        {
                            xlsConStr = FileType.ExcelConnection;
                        }

                        DataSet importExcelData = null;
                        string connStr = string.Format(xlsConStr, dialog.FileName);
                        using (OleDbConnection conn = new OleDbConnection(connStr))
                        {
                            try
                            {
                                conn.Open();
                                DataTable schemaTable = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null);
                                // Only the sheet named in this filter is read. When the workbook
                                // has no such sheet, nothing is imported and no message appears.
                                DataRow[] drs = schemaTable.Select("Table_Name='xxx$'");
                                if (drs.Length != 0)
                                {
                                    importExcelData = new DataSet();
                                    string tableName = drs[0]["TABLE_NAME"].ToString();
                                    // The adapter reads every column of that one sheet into a
                                    // single table.
                                    OleDbDataAdapter adapter = new OleDbDataAdapter(string.Format("select * from [{0}]", tableName), conn);
                                    adapter.Fill(importExcelData);
                                }
                            }
                            catch (Exception ex)
                            {
                                BIMHelper.ShowMessage("打开Excel文件出错,原因:" + ex.Message);
                            }
                            finally
                            {
                                conn.Close();
                            }
                        }

                        if (importExcelData != null && importExcelData.Tables.Count > 0)
                        {
                            // Table 2 holds one config row per list column. Its RET_CONFIG_VALUE
                            // holds the caption, which is used as the key for header matching.
                            DataTable filerTable = _templateDataSet.Tables[2];
                            Dictionary<DataColumn, DataRow> importMatch = new Dictionary<DataColumn, DataRow>();
                            foreach (DataColumn column in importExcelData.Tables[0].Columns)
                            {
                                // Excel headers are matched to configs by caption. Quotes are
                                // doubled so the filter expression stays valid.
                                DataRow[] foundRows = filerTable.Select(string.Format("RET_CONFIG_VALUE='{0}'", column.ColumnName.Replace("'", "''")));
                                if (foundRows.Length != 0)
                                {
                                    DataRow foundRow = foundRows[0];
                                    // Each Excel column maps to at most one config, the first one
                                    // whose caption matches.
                                    importMatch.Add(column, foundRow);
                                }
                            }

                            /*获取表格的数据源*/
                            DataTable dataTable = _templateDataSet.Tables[1];
                            /*副本*/
                            DataTable dataCopyTable = dataTable.Copy();
                            /*清空原表数据*/
                            dataTable.Rows.Clear();

                            string columnPositon = null;

                            // A sheet with a drawing-number column switches the import to copying
                            // by column position.
                            bool columnContain = importExcelData.Tables[0].Columns.Contains(TZML.RET_DRAWING_NO);

                            foreach (DataRow dataRow in importExcelData.Tables[0].Rows)
                            {
                                DataRow drTemp = dataTable.NewRow();

                                // Like a newly added row, an imported row starts checked only when
                                // drawing numbers are entered by hand.
                                drTemp[RET_STR.IS_CHECKED] = BIMConfig.IsDwgDirAutoDrawingNo ? false : true;

                                // When the sheet has a drawing-number column, values are copied by
                                // column position from the second column on. Cells that do not fit
                                // are skipped.
                                if (columnContain)
                                {
                                    for (int i = 1; i < importExcelData.Tables[0].Columns.Count; i++)
                                    {
                                        try
                                        {
                                            // Index 0 is skipped because the check column was
                                            // added first to the list table, so sheet column i
                                            // lands in list column i and the check value set above
                                            // stays.
                                            drTemp[i] = dataRow[i];
                                        }
                                        catch
                                        { }
                                    }
                                }
                                else
                                {
                                    foreach (DataColumn column in importExcelData.Tables[0].Columns)
                                    {
                                        if (!importMatch.ContainsKey(column))
                                        {
                                            continue;
                                        }
                                        // The matched config's position is the name of the list
                                        // column that receives the cell.
                                        columnPositon = importMatch[column][TZML.RET_CONFIG_POSITION].ToString();
                                        drTemp[columnPositon] = dataRow[column.ColumnName];
                                    }
                                }

                                dataTable.Rows.Add(drTemp);
                            }

                            // Each imported row is matched to a previous row by drawing number and
                            // spec name through DataUtility.SelectTZMLDrawings, so values the
                            // sheet cannot carry are taken from the first match.
                            foreach (DataRow dr in dataTable.Rows)
                            {
                                string drawingNO = dr[TZML.RET_DRAWING_NO].ToString();
                                string specName = dr[TZML.RET_SPEC_NAME].ToString();

                                List<DataRow> foundList = DataUtility.SelectTZMLDrawings(dataCopyTable, drawingNO, specName);

                                if (foundList.Count > 0)
                                {
                                    foreach (DataColumn column in dataTable.Columns)
                                    {
                                        // Only columns not shown in the grid are restored from the
                                        // old row. Columns the user can see keep the imported
                                        // values.
                                        if ((this.gridViewDwgs.Columns[column.ColumnName.ToUpper()] == null))
                                        {
                                            dr[column.ColumnName] = foundList[0][column.ColumnName];
                                        }
                                    }
                                }
                            }
                            // UpdatePageNumber ends with a refresh, so the grid shows the imported
                            // rows.
                            this.UpdatePageNumber();

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage("加载图例失败,原因:" + ex.Message);
            }
        }

        /// <summary>
        /// 图例导出
        /// </summary>
        private void toolStripButtonFile_OutPut_Click(object sender, EventArgs e)
        {
            try
            {
                using (SaveFileDialog dialog = new SaveFileDialog())
                {
                    dialog.Filter = FileType.FILTER_XLS;
                    // The dialog is preset to the directory name typed on the form.
                    dialog.FileName = this.textBoxFileName.Text.Trim();

                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        string FilePath = dialog.FileName;
                        string fileName = System.IO.Path.GetFileNameWithoutExtension(FilePath);
                        string extFileName = System.IO.Path.GetExtension(FilePath);
                        string directory = System.IO.Path.GetDirectoryName(FilePath);

                        // Export writes two files next to the chosen path, each with a group box
                        // title added to its name.
                        string TZMLFilePath = System.IO.Path.Combine(directory, string.Format("{0}{1}{2}", fileName, this.gbxTemplates.Text, extFileName));

                        string TZMLBfilePath = System.IO.Path.Combine(directory, string.Format("{0}{1}{2}", fileName, this.gbxTZML.Text, extFileName));
                        using (new Progress("导出中..."))
                        {
                            // The column is looked up by field name, and the finally block below
                            // shows it again whatever the export does.
                            DevExpress.XtraGrid.Columns.GridColumn column = this.gridViewDwgs.Columns.ColumnByFieldName(TZML.RET_DRAWING_NO);
                            try
                            {
                                // The drawing-number column is hidden only for the export and
                                // shown again even if the export fails.
                                column.Visible = false;
                                // Two files are written, the template grid first and the list grid
                                // second.
                                this.gridViewTemplates.ExportToXls(TZMLFilePath);
                                this.gridViewDwgs.ExportToXls(TZMLBfilePath);
                            }
                            finally
                            {
                                column.Visible = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage("图例导出失败,原因:" + ex.Message);
            }

        }

        /// <summary>
        /// Builds a comma-separated list of file ids, for example "12,15", and adds the original
        /// tree node of each selected entry to fileNodes, which the caller passes in empty.
        /// LoadDrawingProperties reads the files in this order, which the up and down buttons set.
        /// </summary>
        private string GetSelectedFileNames(List<TreeNode> fileNodes)
        {
            StringBuilder sb = new StringBuilder();
            // Files are taken in selected-list order. Every node's original is collected, even
            // when it has no file row.
            foreach (TreeNode node in this.treeViewNodes.Nodes)
            {
                TreeNode tag = node.Tag as TreeNode;
                fileNodes.Add(tag);
                // Each entry in the selected list has the original file node as its Tag, and the
                // original's tag holds the file row.
                BIMDesignPanel.DesignNodeTag nodeTag = tag.Tag as BIMDesignPanel.DesignNodeTag;
                if (nodeTag.FileDataRow != null)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(",");
                    }
                    sb.Append(nodeTag.FileDataRow[BaseResult.ATTR_ID].ToString());
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Rebuilds the list grid's columns with a check column first and then one column per
        /// config row in table 2, in catalog order. Field names are the config positions, which
        /// match the list columns InitTemplateDataSet adds.
        /// </summary>
        private void CreateGridColumn()
        {
            string columnFieldName = null;
            string columnCaption = null;

            this.gridViewDwgs.Columns.Clear();

            GridColumn columnCheck = this.gridViewDwgs.Columns.AddField(RET_STR.IS_CHECKED);
            columnCheck.Caption = "导出";
            columnCheck.Visible = true;
            columnCheck.Width = 50;
            columnCheck.OptionsColumn.AllowEdit = true;
            // Sorting is turned off for each column, which keeps grid row handles in table order
            // for Move and the other row operations.
            columnCheck.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;

            foreach (DataRow r in this._templateDataSet.Tables[2].Rows)
            {
                //栏目
                columnFieldName = r[TZML.RET_CONFIG_POSITION].ToString();
                //图例显示的列名
                columnCaption = r[TZML.RET_CONFIG_NAME].ToString();

                GridColumn column = this.gridViewDwgs.Columns.AddField(columnFieldName);
                column.Caption = columnCaption;
                column.Visible = true;
                column.OptionsColumn.AllowEdit = true;
                column.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;

                // Columns with an empty caption, and the position and drawing-number columns, are
                // read-only and 60 wide.
                if (columnCaption == string.Empty || columnFieldName.Equals(TZML.RET_CONFIG_POSITION, StringComparison.OrdinalIgnoreCase)
                    || columnFieldName.Equals(TZML.RET_DRAWING_NO, StringComparison.OrdinalIgnoreCase))
                {
                    column.OptionsColumn.AllowEdit = false;
                    column.Width = 60;
                }
                else if (columnFieldName.Equals(TZML.RET_SPEC_NAME, StringComparison.OrdinalIgnoreCase) || columnFieldName.Equals(TZML.RET_DRAWING_NAME, StringComparison.OrdinalIgnoreCase))
                {
                    // Spec name and drawing name get the widest columns, 280. Every other column
                    // is 150 wide.
                    column.Width = 280;
                }
                else
                {
                    column.Width = 150;
                }

                // With auto drawing numbers the number column is always read-only.
                if (BIMConfig.IsDwgDirAutoDrawingNo && columnFieldName.Equals(TZML.RET_DRAWING_NO, StringComparison.OrdinalIgnoreCase))
                {
                    column.OptionsColumn.AllowEdit = false;
                }
            }

        }
        #endregion

        /// <summary>
        /// 提交--保存
        /// </summary>
        private void buttonSetDir_Click(object sender, EventArgs e)
        {
            try
            {
                // Turned off for the whole submit. The finally block turns it back on.
                BIMHelper.EnableCheckExtRefFiles(false);

                // Pending cell edits in both grids are committed so validation and export see the
                // values on screen.
                BIMHelper.EndEdit(this.gridViewTemplates);
                BIMHelper.EndEdit(this.gridViewDwgs);


                #region 验证

                if (_templateDataSet == null)
                {
                    BIMHelper.ShowMessage("请重新加载图纸目录文件");
                    this.buttonFind.Focus();
                    return;
                }

                if (string.IsNullOrEmpty(this.comboBoxType.Text))
                {
                    BIMHelper.ShowMessage("没有选择目录模板");
                    this.comboBoxType.Focus();
                    return;
                }
                // The name box must not be empty, because it becomes the sheet and file name.
                if (string.IsNullOrEmpty(this.textBoxFileName.Text))
                {
                    BIMHelper.ShowMessage("没有选择目录模板");
                    this.textBoxFileName.Focus();
                    return;
                }

                // sheetInitIndex is the template file index asked for (1 for the first sheet, 2
                // for later ones, 3 for the PDF-sign sheet). oldPageNumber counts the rows already
                // placed. pageRowCount of -1 means it is not worked out yet.
                int sheetInitIndex = 1;
                int oldPageNumber = 0;
                int newPageNumber = 0;
                int pageRowCount = -1;
                string templatePath = null;
                int pdfCount;

                List<DataSet> oldDrawingList = new List<DataSet>();
                List<DataSet> templateTableList = new List<DataSet>();
                List<DataSet> newDrawingList = new List<DataSet>();

                DataSet templateDs = null;
                DataSet oldDrawingDs = null;
                DataSet newDrawingDs = null;

                // Order values are taken from the current grid handles, so moves and sorts on
                // screen decide the export order.
                for (int i = 0; i < this.gridViewDwgs.RowCount; i++)
                {
                    this.gridViewDwgs.GetDataRow(i)[TZML.RET_TZML_ORDER] = i + 1;
                }

                // A separate view is used so the sort and filter do not change the grid's bound
                // DefaultView.
                DataView dataView = new DataView(_templateDataSet.Tables[1]);

                dataView.Sort = TZML.RET_TZML_ORDER;

                // Without auto drawing numbers only checked rows are exported. With them every row
                // is exported, in saved order.
                if (!BIMConfig.IsDwgDirAutoDrawingNo)
                {
                    dataView.RowFilter = DataViewFilter.WhereEqual(RET_STR.IS_CHECKED, 1);//只取导出的提资目录行
                }

                // Number of blank separator rows put between drawing-number groups on a sheet. A
                // value of 0 or less turns separators off.
                int specSplitCount = BIMConfig.CreateDwgDirectorySpecSplitCount;

                bool useMultiLine = BIMConfig.CheckDwgDirectoryNameMultiLine;

                #region 规格明细图
                DataSet daTemplates = new DataSet();
                // A copy of the column configs is passed with every sheet to CreateDwgDirectory.
                daTemplates.Tables.Add(this._templateDataSet.Tables[2].Copy());
                #endregion
                if (BIMConfig.IsDwgDirAutoDrawingNo)
                {
                    List<string> checkList = new List<string>();

                    // In auto mode every exported row needs a drawing number, and one empty value
                    // stops the submit.
                    foreach (DataRowView drTZML in dataView)
                    {
                        string drawingNo = drTZML[TZML.RET_DRAWING_NO].ToString();

                        if (string.IsNullOrEmpty(drawingNo))
                        {
                            BIMHelper.ShowMessage("请启用自动计算图号输入图号");
                            return;
                        }

                        // In mode 0 uniqueness is checked on the drawing number. In any other mode
                        // it is checked on the sheet number.
                        if (BIMConfig.DrawingNoRepeatMode == 0)
                        {
                            if (checkList.Contains(drawingNo))
                            {
                                BIMHelper.ShowMessage("重复的图号图号:" + drawingNo + "请重新输入正确的图号!");
                                return;
                            }
                            else
                            {
                                checkList.Add(drawingNo);
                            }
                        }
                        else
                        {
                            string sheetNo = drTZML[TZML.RET_SHEET_NO].ToString();

                            if (checkList.Contains(sheetNo))
                            {
                                BIMHelper.ShowMessage("重复的图号图号:" + sheetNo + "请重新输入正确的图号!");
                                return;
                            }
                            else
                            {
                                checkList.Add(sheetNo);
                            }
                        }
                    }
                }
                else
                {
                    // Without auto numbers, duplicate checking runs only when the configuration
                    // asks for it.
                    if (BIMConfig.CreateDwgDirCheckRepetition)
                    {
                        List<string> checkList = new List<string>();

                        foreach (DataRowView drTZML in dataView)
                        {
                            string drawingNo = drTZML[TZML.RET_DRAWING_NO].ToString();

                            if (string.IsNullOrEmpty(drawingNo))
                            {
                                BIMHelper.ShowMessage("设置图纸目录时,提资目录存在空的图号请重现输入正确的图号!");
                                return;
                            }

                            // In mode 0 the key is "spec.drawingNo", so the same number may repeat
                            // across specs. In other modes the drawing number alone must be
                            // unique.
                            if (BIMConfig.DrawingNoRepeatMode == 0)
                            {
                                string drawingNoSpec = string.Format("{0}.{1}", drTZML[TZML.RET_SPEC_NAME], drawingNo);

                                if (checkList.Contains(drawingNoSpec))
                                {
                                    BIMHelper.ShowMessage("重复的图号图号:" + drawingNoSpec + "请重新输入正确的图号!");
                                    return;
                                }
                                else
                                {
                                    checkList.Add(drawingNoSpec);
                                }
                            }
                            else
                            {
                                string drawingSpec = drawingNo;

                                if (checkList.Contains(drawingSpec))
                                {
                                    BIMHelper.ShowMessage("存在重复的图号" + drawingSpec + "请重新输入正确的图号!");
                                    return;
                                }
                                else
                                {
                                    checkList.Add(drawingSpec);
                                }
                            }
                        }
                    }
                }
                #endregion

                // The PDF option doubles the progress range. The loop may tick fewer times than
                // this.
                pdfCount = this.cbxPdfSigns.Checked ? dataView.Count * 2 : dataView.Count;
                using (Progress pg = new Progress(pdfCount, "分析图纸目录中..."))
                {
                    // Each pass builds one sheet and moves oldPageNumber past the rows it used.
                    // The loop ends when every row is placed or no template is found.
                    while (oldPageNumber < dataView.Count)
                    {
                        // Each pass ticks the progress bar once.
                        pg.Next();

                        newPageNumber = newPageNumber + 1;
                        // FilterDrawings moves oldPageNumber on and may reset sheetInitIndex to 1
                        // when it falls back. Example: 70 rows and 57 slots with no separators.
                        // Pass 1 places rows 0–56 and leaves oldPageNumber at 57, and pass 2
                        // places rows 57–69 and the loop ends.
                        this.FilterDrawings(ref sheetInitIndex, ref oldPageNumber, newPageNumber,
                            dataView, out templateDs, out oldDrawingDs, out newDrawingDs, ref pageRowCount, ref templatePath, useMultiLine, specSplitCount);

                        if (templateDs != null)
                        {
                            // The three lists stay index-aligned, so entry i of each list belongs
                            // to sheet i.
                            oldDrawingList.Add(templateDs);
                            templateTableList.Add(oldDrawingDs);
                            newDrawingList.Add(newDrawingDs);
                        }
                        else
                        {
                            // No template means no more sheets can be built, and rows not yet
                            // placed are left out.
                            break;
                        }

                        // Only the first sheet uses template index 1. Every later sheet asks for
                        // index 2.
                        if (sheetInitIndex == 1)
                        {
                            sheetInitIndex = 2;
                        }
                    }

                    //pdf签字目录
                    if (this.cbxPdfSigns.Checked)
                    {
                        pg.Next();
                        // Index 3 selects the PDF-sign template. FilterDrawings gives that sheet
                        // an empty list table, and when the spec has no such template nothing is
                        // added.
                        sheetInitIndex = 3;
                        newPageNumber = newPageNumber + 1;
                        this.FilterDrawings(ref sheetInitIndex, ref oldPageNumber, newPageNumber,
                            dataView, out templateDs, out oldDrawingDs, out newDrawingDs, ref pageRowCount, ref templatePath, useMultiLine, specSplitCount);

                        if (templateDs != null)
                        {
                            oldDrawingList.Add(templateDs);
                            templateTableList.Add(oldDrawingDs);
                            newDrawingList.Add(newDrawingDs);
                        }
                    }

                    // Pages are numbered only after all of them are built, so the rows flagged
                    // with the init suffix are stamped with the final total page count.
                    foreach (var dr in templateTableList)
                    {
                        // SHEET_COUNT ends up as the total number of sheets, including a PDF-sign
                        // sheet when there is one.
                        DataRow[] newDataFilter = dr.Tables[0].Select(RET_STR.IS_ADD_SHEET_INIT_SUFFIX + "=1");

                        if (newDataFilter.Length > 0)
                        {
                            foreach (var drv in newDataFilter)
                            {
                                drv[RET_STR.SHEET_COUNT] = newPageNumber;
                            }
                        }
                    }
                }

                bool success = false;
                string response = null;
                // One file is created per built sheet.
                int newPDFCount = newDrawingList.Count;
                BIMFile bf = new BIMFile(this.Text);
                // The extra step is the tick made before the loop.
                using (Progress pb = new Progress(newPDFCount + 1, "生成图纸目录文件..."))
                {
                    pb.Next();
                    string newDwgFilePath = null;
                    BIMSession ses = BIMSession.Create();
                    string sheetName = this.textBoxFileName.Text.Trim();
                    // When the current node is a file, its folder is used, so new directory files
                    // are written next to it.
                    BIMDesignPanel.DesignNodeTag nodeTag = this._cad.CurrentNode.Tag as BIMDesignPanel.DesignNodeTag;
                    string dir = BIMDesignPanel.Instance.GetFilePath(this._cad.CurrentNode);
                    if (nodeTag.FileDataRow != null)
                    {
                        dir = System.IO.Path.GetDirectoryName(dir);
                    }
                    //图表相关
                    DataSet dsData = new DataSet();
                    dsData.Tables.Add(new DataTable());
                    DataTable tablesigns = dsData.Tables[0];
                    tablesigns.Columns.Add(RET_STR.LOC_SHEET_NAMES);
                    tablesigns.Columns.Add(RET_STR.LOC_SHEET_TABS);
                    tablesigns.Columns.Add(RET_STR.LOC_SHEET_ORDER);
                    //是否模板中加入了图表布局
                    bool isHasLay = oldDrawingDs.Tables[0].Select(RET_STR.LOC_SHEET_TABS + " is NULL").Length > 0;
                    for (int i = 0; i < newPDFCount; i++)
                    {
                        int j = i + 1;
                        DataRow drdata = tablesigns.NewRow();

                        // Sheets get numbered names such as "Name1" and "Name2" only when there is
                        // more than one and the template has no layout tab column. Tabs read like
                        // "2/3".
                        drdata[RET_STR.LOC_SHEET_NAMES] = (isHasLay || newPDFCount == 1) ? sheetName : sheetName + j.ToString();
                        drdata[RET_STR.LOC_SHEET_TABS] = j.ToString() + "/" + newPDFCount.ToString();
                        // Every sheet's entry carries the template path that FilterDrawings took
                        // from the first template block it met.
                        drdata[RET_STR.LOC_SHEET_ORDER] = templatePath;
                        tablesigns.Rows.Add(drdata);

                        // Each sheet's list table gets its sheet name and tab. Example: three
                        // sheets named "Cat" give "Cat1" with "1/3", "Cat2" with "2/3" and "Cat3"
                        // with "3/3".
                        newDrawingList[i].Tables[0].Columns.Add(RET_STR.LOC_SHEET_NAMES);
                        newDrawingList[i].Tables[0].Columns.Add(RET_STR.LOC_SHEET_TABS);
                        //更新数据新数据
                        foreach (DataRow dd in newDrawingList[i].Tables[0].Rows)
                        {
                            dd[RET_STR.LOC_SHEET_NAMES] = drdata[RET_STR.LOC_SHEET_NAMES];
                            dd[RET_STR.LOC_SHEET_TABS] = drdata[RET_STR.LOC_SHEET_TABS];
                        }
                    }

                    for (int i = 0; i < oldDrawingList.Count; i++)
                    {
                        pb.Next();
                        // Overwritten by the out parameter of CreateDwgDirectoriesFile.
                        double height = 1;

                        DataSet templateData = oldDrawingList[i];

                        // Every sheet gets its own file. A missing download stops the loop and
                        // counts as a failure.
                        newDwgFilePath = this.CreateDwgDirectoriesFile(templateData, templateTableList[i], pageRowCount, i, newDrawingList.Count, sheetName, dir, out height, ref response);
                        if (string.IsNullOrEmpty(newDwgFilePath) || !System.IO.File.Exists(newDwgFilePath))
                        {
                            response = "新建图纸目录文件失败!";
                            success = false;
                            break;
                        }

                        try
                        {
                            // Both branches open the document. Only a newly opened file waits 500
                            // ms before being written.
                            if (ses.IsDocumentOpen(newDwgFilePath))
                            {
                                ses.OpenDocument(newDwgFilePath);
                            }
                            else
                            {
                                ses.OpenDocument(newDwgFilePath);
                                System.Threading.Thread.Sleep(500);
                            }

                            // The session fills the opened file from the template row, the block
                            // rows, the sign table, the sheet's list rows and the column configs.
                            success = ses.CreateDwgDirectory(newDwgFilePath, templateData, templateTableList[i], dsData, newDrawingList[i], daTemplates, sheetName, height);
                        }
                        catch (Exception ex)
                        {
                            success = false;
                            response = ex.Message;
                        }

                        // A file is uploaded only after it was filled in. An upload failure sets
                        // success to false and stops the loop.
                        if (success)
                        {
                            success = bf.UploadDwgFile(newDwgFilePath, ref response);
                        }
                        if (!success)
                        {
                            break;
                        }

                    }
                }

                // When no sheet was built the loop never runs, so success stays false and the
                // failure message is shown.
                if (success)
                {
                    // Records are saved only after the last sheet was created and uploaded.
                    this.CheckStoragedSheetData(newDrawingList, useMultiLine);

                    BIMHelper.ShowMessage(MSG.FILE_CREATE_SUCCESS);
                    // OK is returned only after every sheet was created, uploaded and saved.
                    this.DialogResult = DialogResult.OK;
                    this.Close();
                }
                else
                {
                    BIMHelper.ShowMessage(string.Format("[{0}]创建失败，原因:{1}", this.Text, response));
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);

                BIMHelper.ShowMessage(string.Format("[{0}]创建失败，原因:{1}", this.Text, ex.Message));
            }
            finally
            {
                // Turns the external-reference check back on for every exit path, including early
                // returns during validation.
                BIMHelper.EnableCheckExtRefFiles(true);
            }
        }

        /// <summary>
        /// 把图纸目录的数据保存到数据库
        /// </summary>
        private void CheckStoragedSheetData(List<DataSet> catalogDataList, bool useMultiLine)
        {
            // Every saved record uses the spec name of the current CAD node.
            string specName = BIMHelper.GetSpecName(this._cad.CurrentNode);
            List<int> catalogIdList = new List<int>();

            // Collects one record per list row that has a sheet number, from every sheet in order.
            DataTable sheetTableNoChange = new DataTable();
            sheetTableNoChange.Columns.Add(BaseCADLog.RET_CATALOG_ID);
            sheetTableNoChange.Columns.Add(BaseCADLog.RET_PAGE_INIT_INDEX);
            sheetTableNoChange.Columns.Add(BaseCADLog.RET_SHEET_NO);
            sheetTableNoChange.Columns.Add(BaseCADLog.RET_SHEET_NAME);
            sheetTableNoChange.Columns.Add(PAGE.RET_PAGE_DR);

            foreach (DataSet data in catalogDataList)
            {
                foreach (DataRow row in data.Tables[0].Rows)
                {
                    // A row with no sheet number is a continuation line. In multi-line mode it is
                    // added to the previous record's name after a "/".
                    if (row[BaseCADLog.RET_SHEET_NO] == DBNull.Value)
                    {
                        // A continuation line is added only when multi-line mode is on, the row
                        // has a page value, and a record already exists to add it to.
                        if (useMultiLine && row[PAGE.RET_PAGE_DR].ToString().Length > 0 && sheetTableNoChange.Rows.Count > 0)
                        {
                            DataRow lastRow = sheetTableNoChange.Rows[sheetTableNoChange.Rows.Count - 1];
                            // Example: "Plan" followed by a continuation "Level 2" gives
                            // "Plan/Level 2".
                            lastRow[BaseCADLog.RET_SHEET_NAME] = lastRow[BaseCADLog.RET_SHEET_NAME].ToString() + "/" + row[BaseCADLog.RET_SHEET_NAME].ToString();
                        }
                    }
                    else
                    {
                        // The page index counts up across all catalogs, not per catalog, because
                        // it is taken from the combined table.
                        int pageIndex = sheetTableNoChange.Rows.Count;
                        DataRow newRow = sheetTableNoChange.NewRow();
                        // Each distinct catalog id is kept in the order it first appears, so
                        // saving follows that order.
                        int catalogID = Convert.ToInt32(row[BaseCADLog.RET_CATALOG_ID]);
                        if (!catalogIdList.Contains(catalogID))
                        {
                            catalogIdList.Add(catalogID);
                        }

                        //图纸目录Id
                        newRow[BaseCADLog.RET_CATALOG_ID] = catalogID;
                        //序号
                        newRow[BaseCADLog.RET_PAGE_INIT_INDEX] = pageIndex + 1;
                        //图号
                        newRow[BaseCADLog.RET_SHEET_NO] = row[BaseCADLog.RET_SHEET_NO];
                        //图名
                        newRow[BaseCADLog.RET_SHEET_NAME] = row[BaseCADLog.RET_SHEET_NAME];
                        newRow[PAGE.RET_PAGE_DR] = row[PAGE.RET_PAGE_DR];

                        sheetTableNoChange.Rows.Add(newRow);
                    }
                }
            }

            using (Progress pg = new Progress(catalogIdList.Count, "保存图纸目录..."))
            {
                // Records are saved per catalog, grouped by catalog id, in the order the ids were
                // first seen.
                foreach (int catalogID in catalogIdList)
                {
                    pg.Next();
                    // The clone has the record columns and no rows. Only the records of this
                    // catalog are imported into it.
                    DataTable dtNew = sheetTableNoChange.Clone();
                    DataRow[] drs = sheetTableNoChange.Select(BaseCADLog.RET_CATALOG_ID + "=" + catalogID.ToString());
                    foreach (DataRow dr in drs)
                    {
                        dtNew.ImportRow(dr);
                    }
                    // One save call per catalog id.
                    DataUtility.AddDwgDirDrawingList(catalogID, specName, dtNew);
                }
            }
        }

        /// <summary>
        /// 创建图纸目录DWG文件
        /// </summary>
        private string CreateDwgDirectoriesFile(DataSet templateDs, DataSet templateGvDrawingsDs, int pageRowCount, int fileIndex, int fileCount,
            string sheetName, string dir, out double drawingNoHeight, ref string response)
        {
            // Works out the file name for one sheet, closes any open copy, and downloads the
            // template to that path. Returns the path, or null when the download fails, with the
            // reason in response.
            string newFile = null;

            BIMSession session = BIMSession.Create();

            #region 初始化参数
            // templateDs holds exactly one template row, the one FilterDrawings imported.
            DataRow templateRow = templateDs.Tables[0].Rows[0];
            string fileInitNo = templateRow[TZML.RET_FILE_INDEX].ToString();
            // Location of the CAD template that is downloaded below.
            string filemb = templateRow[TZML.RET_CATALOG_URL].ToString();
            drawingNoHeight = 1;

            // If the height text does not parse, TryParse sets drawingNoHeight to 0 rather than
            // leaving it at 1.
            double.TryParse(this.comboBoxDocVersion.Text.Trim(), out drawingNoHeight);

            #endregion

            #region 根据图纸目录规则获取生成文件的名称
            // When rows are reserved per page, files are named "Name.dwg" or "Name1.dwg",
            // "Name2.dwg" and so on. Otherwise the template's file-index rule decides the name.
            if (pageRowCount > 0)
            {
                if (fileCount > 1)
                {
                    newFile = sheetName + (fileIndex + 1).ToString() + ".dwg";
                }
                else
                {
                    newFile = sheetName + ".dwg";
                }
            }
            else
            {
                // A file index outside 1–3 leaves newFile null. Path.Combine then throws, and the
                // caller's catch reports it.
                switch (fileInitNo)
                {
                    case "1":
                        {
                            // Rule "1": the first file is "Name.dwg" and later ones are
                            // "Name(1).dwg", "Name(2).dwg". Rule "2" appends the zero-based index.
                            // Rule "3" always uses "Name.dwg".
                            newFile = fileIndex == 0 ? string.Format("{0}.dwg", sheetName) : string.Format("{0}({1}).dwg", sheetName, fileIndex);
                            break;
                        }
                    case "2":
                        {
                            newFile = string.Format("{0}{1}.dwg", sheetName, fileIndex);
                            break;
                        }
                    case "3":
                        {
                            newFile = string.Format("{0}.dwg", sheetName);
                            break;
                        }
                }
            }

            #endregion

            #region 下载CAD模板
            // The name passed to the constructor is used by BIMFile for this download.
            BIMFile bf = new BIMFile(BIMText.CREATE_UPLOAD_DWG_INFO);
            string newFilePath = System.IO.Path.Combine(dir, newFile);
            bool isOpen = session.IsDocumentOpen(newFilePath);
            // An open copy is closed first so the downloaded template can overwrite the file.
            if (isOpen)
            {
                session.Close(newFilePath);
            }

            // The template is downloaded straight to the target path. On failure response holds
            // the reason and null is returned.
            bool isSuccess = bf.DownloadCadTemplate(null, filemb, newFilePath, ref response);
            if (!isSuccess)
            {
                return null;
            }
            #endregion
            return newFilePath;
        }

        /// <summary>
        /// 过滤需要新建的图纸目录
        /// </summary>
        private void FilterDrawings(ref int pageInitIndex, ref int oldPageNumber,
            int newPageNumber, DataView dv, out DataSet templateDs,
            out DataSet templateGvDrawingsDS, out DataSet fullDrawingsDs, ref int pageRowCount, ref string templatePath, bool useMultiLine, int specSplitCount)
        {
            // Builds one sheet's data. It picks the template for pageInitIndex, fetches that
            // template's block rows, and for index 1 or 2 copies list rows from oldPageNumber on
            // into a new table until the sheet's slots are used up. It returns with all out values
            // null when there are no spec rows or no matching template, which the caller reads as
            // "no more sheets".
            templateDs = null;
            templateGvDrawingsDS = null;
            fullDrawingsDs = null;
            // With no spec rows the out values stay null, which makes the caller stop its page
            // loop.
            if (_specDataSet.Tables[0].Rows.Count == 0)
            {
                return;
            }
            string filterFormat = "RET_FILE_INDEX = {0}";
            // Template rows are chosen by their file index. The first match is used.
            DataRow[] foundTemplates = _specDataSet.Tables[0].Select(String.Format(filterFormat, pageInitIndex));
            // A follow-on sheet (index 2) falls back to the first-sheet template (index 1) when
            // the spec has no separate template for it.
            if (foundTemplates.Length < 1 && pageInitIndex == 2)
            {
                pageInitIndex = 1;
                foundTemplates = _specDataSet.Tables[0].Select(String.Format(filterFormat, pageInitIndex));
            }

            if (foundTemplates.Length == 0)
            {
                return;
            }
            DataRow templateRow = foundTemplates[0];
            // Clone copies the schema of every table with no rows, and only the chosen template
            // row is added to table 0.
            templateDs = _specDataSet.Clone();

            templateDs.Tables[0].ImportRow(templateRow);

            #region 获取从数据库查询的图纸目录信息
            int fileInitNo = Convert.ToInt32(templateRow[TZML.RET_FILE_INDEX]);
            Dictionary<string, object> paraKVs = new Dictionary<string, object>();
            paraKVs[TZML.RET_FILE_INDEX] = fileInitNo;
            // The block rows for this template are fetched from the service by its file index.
            templateGvDrawingsDS = WebService.CallDataSet(DataService.DataServiceUrl, CADService.ALIAS_D_COL_TER_CAD_VIEW_SPEC_TZML, paraKVs);

            if (!templateGvDrawingsDS.Tables[0].Columns.Contains(SpecInfo.ROW_399))
            {
                // These two columns are added when missing so each block row can carry the matched
                // block's file guid and file name.
                templateGvDrawingsDS.Tables[0].Columns.Add(SpecInfo.ROW_399, typeof(string));
            }

            if (!templateGvDrawingsDS.Tables[0].Columns.Contains(SpecInfo.ROW_400))
            {
                templateGvDrawingsDS.Tables[0].Columns.Add(SpecInfo.ROW_400, typeof(string));
            }

            foreach (DataRow r in templateGvDrawingsDS.Tables[0].Rows)
            {
                // When PDF signing is on, rows flagged as PDF-sign are skipped and keep no file
                // guid or name.
                if (BIMHelper.IsPdfSignType && r[TZML.RET_FLAG_INFO].ToString() == TZML.FLAG_PDF_SIGN)
                {
                    continue;
                }

                //模块名称
                string blockName = r[TZML.RET_VALUE].ToString();

                // The block name is matched against table 0 of the template set, which holds the
                // template-type config rows.
                DataRow[] foundRows = _templateDataSet.Tables[0].Select(string.Format("RET_BLOCK_NAME='{0}'", blockName));
                if (foundRows.Length != 0)
                {
                    if (_templateDataSet.Tables[0].Columns.Contains(TZML.RET_FILE_GUID))
                    {
                        r[SpecInfo.ROW_399] = foundRows[0][TZML.RET_FILE_GUID];
                    }
                    if (_templateDataSet.Tables[0].Columns.Contains(TZML.RET_FILE_NAME))
                    {
                        r[SpecInfo.ROW_400] = foundRows[0][TZML.RET_FILE_NAME];
                    }
                }

                // The sheet-count block gets this sheet's page number for now. Rows flagged with
                // the init suffix are set to the final total after all pages are built.
                if (blockName.ToLower() == TZML.BLOCK_SHEET_COUNT)
                {
                    r[SpecInfo.ROW_2] = newPageNumber;
                }

                // Only the first template block found sets templatePath; later calls keep that
                // value because it is passed by ref.
                if (string.IsNullOrEmpty(templatePath) && blockName.ToLower().Contains(TZML.BLOCK_TEMPLATE))
                {
                    templatePath = r[TZML.RET_CATALOG_URL].ToString();
                }
            }
            #endregion

            #region 获取并添加图纸目录信息
            // Only index 1 and 2 sheets take list rows. The PDF-sign sheet (index 3) gets an
            // empty list table.
            if (pageInitIndex == 1 || pageInitIndex == 2)
            {
                // The reserved row count is worked out once from the first template and then
                // reused for every later sheet through the ref parameter.
                if (pageRowCount < 0)
                {
                    pageRowCount = SYNEVAN.FenraDex.CADExt.CadUtility.GetMLFYPageDefRowCount(templateRow, templateGvDrawingsDS);
                }

                // Row and column counts of the template give the number of list slots a sheet has.
                int pageMaxDrawingCount = Convert.ToInt32(templateRow[SpecInfo.RET_SPEC_ROW_COUNT]);
                int pageMaxColumnCount = Convert.ToInt32(templateRow[SpecInfo.RET_SPEC_COL_COUNT]);

                // Row and column counts below 1 are raised to 1, so each sheet has at least one
                // slot before the reserved rows are taken off.
                if (pageMaxDrawingCount < 1)
                {
                    pageMaxDrawingCount = 1;
                }
                if (pageMaxColumnCount < 1)
                {
                    pageMaxColumnCount = 1;
                }

                // pageRowCount is taken off the slot count because those rows on each sheet are
                // not used for drawings.
                int maxDrawingCount = pageMaxDrawingCount * pageMaxColumnCount - pageRowCount;

                // Reading starts at the first list row not yet placed on an earlier sheet.
                int linageCount = oldPageNumber;
                int drawingIndex = 0;
                string signField = TZML.RET_SHEET_CONTENT;

                // The sheet's table has the same columns as the list table and no rows.
                DataTable filterTable = dv.Table.Clone();

                if (useMultiLine)
                {
                    // Multi-line mode adds one more column to the sheet table.
                    filterTable.Columns.Add(ISTZML.RET_TZML_NAME);
                }

                // Reset for each sheet, so no separator goes before the first row of a sheet.
                string currentValue = null;

                // Fills at most maxDrawingCount slots per sheet, starting at the first list row
                // not yet placed (oldPageNumber). Example: 30 rows × 2 columns with pageRowCount 3
                // gives 57 slots; separator rows and extra content lines also use slots.
                for (; drawingIndex < maxDrawingCount && linageCount < dv.Count; linageCount++)
                {
                    if (specSplitCount > 0)
                    {
                        //是否拆分
                        string currentSliptField = dv[linageCount].Row[TZML.RET_DRAWING_NO].ToString();

                        // Example with specSplitCount 2: drawing numbers A, A, B give A, A, blank,
                        // blank, B, which uses 5 slots. An empty number is not tracked, so no gap
                        // is added after an empty number.
                        if (!string.IsNullOrEmpty(currentValue)
                        && !string.Equals(currentValue, currentSliptField, StringComparison.OrdinalIgnoreCase))
                        {
                            // When the drawing number changes from the previous row,
                            // specSplitCount blank rows go in as a gap. Each one uses a slot, so
                            // the gap can push rows onto the next sheet.
                            for (int j = 1; j <= specSplitCount; j++)
                            {
                                DataRow emptyRow = filterTable.NewRow();
                                emptyRow[TZML.RET_DRAWING_NO] = string.Empty;
                                filterTable.Rows.Add(emptyRow);
                                ++drawingIndex;
                            }
                        }

                        currentValue = currentSliptField;
                    }

                    #region 导入数据
                    // The view row is copied, so editing dataRow below does not change the grid's
                    // row.
                    filterTable.ImportRow(dv[linageCount].Row);

                    DataRow dataRow = filterTable.Rows[filterTable.Rows.Count - 1];
                    #endregion

                    #region 拆分明细数据
                    // In multi-line mode each line of the content field gets its own row. The
                    // first line stays on the imported row and later non-empty lines become extra
                    // rows with no drawing number, each using one slot.
                    if (useMultiLine && dataRow.Table.Columns.Contains(signField))
                    {
                        // Example: "Plan\r\n\r\nSection" becomes "Plan\n\nSection", then
                        // "Plan\nSection", and splits into "Plan" and "Section".
                        string[] splitContent = dv[linageCount].Row[signField].ToString().Replace("\r\n", "\n")
                            .Replace("\r", "\n")
                            .Replace("\n\n", "\n")
                            .Trim('\n').Split('\n');
                        for (int j = 0; j < splitContent.Length; j++)
                        {
                            string drawingContent = splitContent[j];
                            if (j == 0)
                            {
                                dataRow[signField] = drawingContent;
                            }
                            else if (!String.IsNullOrEmpty(drawingContent))
                            {
                                drawingIndex++;
                                DataRow row = filterTable.NewRow();
                                row[TZML.RET_DRAWING_NO] = string.Empty;
                                row[signField] = drawingContent;
                                filterTable.Rows.Add(row);
                            }
                        }
                    }
                    #endregion

                    // The imported row itself uses one slot. Because separators and extra lines
                    // are counted too, drawingIndex can end above maxDrawingCount.
                    drawingIndex++;
                }

                // Hands back how far the list has been consumed, so the next call continues from
                // here. If it does not advance, the caller's loop only ends because templates run
                // out.
                oldPageNumber = linageCount;

                fullDrawingsDs = new DataSet();

                fullDrawingsDs.Tables.Add(filterTable);
            }
            else
            {
                // Index 3 sheets get an empty table with the list columns.
                fullDrawingsDs = new DataSet();
                fullDrawingsDs.Tables.Add(dv.Table.Clone());
            }
            #endregion
        }

        /// <summary>
        /// 获取图块类型:0 未知,1 封面,2 目录,3 其它
        /// </summary>
        private int GetBlockType(DataRow drawingRow)
        {
            // Returns 0 for an unknown block, 1 for a cover, 2 for a catalog block and 3 for
            // anything else. InitTemplateDataSet stores this as the row's block type.
            DataRow blockInfo = SYNEVAN.FenraDex.CADExt.CadUtility.GetBlockInfo(drawingRow[TZML.RET_BLOCK_NAME].ToString());
            if (blockInfo == null)
            {
                return 0;
            }
            else if (SYNEVAN.FenraDex.CADExt.CadUtility.IsFengMian(blockInfo))
            {
                return 1;
            }
            else if (SYNEVAN.FenraDex.CADExt.CadUtility.IsMuLu(blockInfo))
            {
                return 2;
            }
            else
            {
                return 3;
            }
        }

        /// <summary>
        /// Returns the zero-based position of drawingRow among the cover rows of its table, or -1
        /// when it is not a cover. Block info is looked up for every row on each call.
        /// </summary>
        private int GetCoverIndex(DataRow drawingRow)
        {
            List<DataRow> coverRows = new List<DataRow>();
            foreach (DataRow row in drawingRow.Table.Rows)
            {
                DataRow blockInfo = SYNEVAN.FenraDex.CADExt.CadUtility.GetBlockInfo(row[TZML.RET_BLOCK_NAME].ToString());
                if (SYNEVAN.FenraDex.CADExt.CadUtility.IsFengMian(blockInfo))
                {
                    coverRows.Add(row);
                }
            }
            return coverRows.IndexOf(drawingRow);
        }

        /// <summary>
        /// Same as GetCoverIndex, but for catalog blocks.
        /// </summary>
        private int GetCatalogIndex(DataRow drawingRow)
        {
            List<DataRow> catalogRows = new List<DataRow>();
            foreach (DataRow row in drawingRow.Table.Rows)
            {
                DataRow blockInfo = SYNEVAN.FenraDex.CADExt.CadUtility.GetBlockInfo(row[TZML.RET_BLOCK_NAME].ToString());
                if (SYNEVAN.FenraDex.CADExt.CadUtility.IsMuLu(blockInfo))
                {
                    catalogRows.Add(row);
                }
            }
            return catalogRows.IndexOf(drawingRow);
        }

        /// <summary>
        /// 按图号格式生成图号
        /// </summary>
        private string FormatDrawingNo(string format, DataSet blockDs, DataRow drawingRow)
        {
            // The format is upper-cased so "[name]" matches attribute names, which are also
            // upper-cased.
            string drawingNo = format.ToUpper();
            // The filter uses file number and handle together, which selects the attributes of
            // this one block instance.
            DataRow[] attrRows = blockDs.Tables[0].Select(string.Format(TZML.FILTER_BLOCK_ATTRS, drawingRow[TZML.RET_FILE_NO], drawingRow[TZML.RET_HANDLE]));
            foreach (DataRow attr in attrRows)
            {
                // Example: format "[SPEC]-[NO]" with SPEC=E and NO=05 gives "E-05". An attribute
                // value keeps its own case.
                drawingNo = drawingNo.Replace("[" + attr[TZML.RET_ATTR_NAME].ToString().ToUpper() + "]", attr[TZML.RET_ATTR_VALUE].ToString());
            }

            // Placeholders like "[NAME]" are left when no attribute matched. A cover or catalog
            // block is then numbered by position, and any other block keeps its existing drawing
            // number.
            if (drawingNo.Contains("[") && drawingNo.Contains("]"))
            {
                DataRow blockInfo = SYNEVAN.FenraDex.CADExt.CadUtility.GetBlockInfo(drawingRow[TZML.RET_BLOCK_NAME].ToString());
                if (SYNEVAN.FenraDex.CADExt.CadUtility.IsFengMian(blockInfo))
                {
                    // A cover gets its one-based position among the cover rows as two digits, for
                    // example "01". From 100 on only the last two digits are kept.
                    drawingNo = "00" + (this.GetCoverIndex(drawingRow) + 1).ToString();
                    drawingNo = drawingNo.Substring(drawingNo.Length - 2);
                }
                else if (SYNEVAN.FenraDex.CADExt.CadUtility.IsMuLu(blockInfo))
                {
                    drawingNo = "00" + (this.GetCatalogIndex(drawingRow) + 1).ToString();
                    // A catalog block gets the catalog prefix plus its two-digit position, for
                    // example prefix + "03".
                    drawingNo = TZML.CATALOG_NO_PREFIX + drawingNo.Substring(drawingNo.Length - 2);
                }
                else
                {
                    drawingNo = drawingRow[TZML.RET_DRAWING_NO].ToString();
                }
            }
            return drawingNo;
        }

        /// <summary>
        /// 根据图纸信息生成模板、提资目录和栏目配置数据
        /// </summary>
        private void InitTemplateDataSet(DataSet drawingDs, DataSet blockDs)
        {
            // Builds _templateDataSet from the catalog configs and the drawing rows. Template-type
            // configs become rows of table 0, and every other config becomes a list column in
            // table 1 plus a row in table 2. Then each drawing row becomes a list row, filled from
            // its own columns, its block attributes or a formatted drawing number. Finally the
            // rows are sorted and given order numbers 1..n.
            bool useMultiLine = BIMConfig.CheckDwgDirectoryNameMultiLine;

            // Table 0 of the template set is cloned from the catalog table, so this column is
            // added first to be part of the template schema.
            if (!_catalogDataSet.Tables[0].Columns.Contains(TZML.RET_CONFIG_VALUE))
            {
                _catalogDataSet.Tables[0].Columns.Add(TZML.RET_CONFIG_VALUE, typeof(string));
            }

            // A new set replaces any earlier one on each Find.
            _templateDataSet = new DataSet();
            _templateDataSet.Tables.Add(_catalogDataSet.Tables[0].Clone());
            _templateDataSet.Tables.Add(new DataTable());
            // The check column is added first and sits at index 0, which the positional import
            // relies on.
            _templateDataSet.Tables[1].Columns.Add(RET_STR.IS_CHECKED, typeof(bool));
            _templateDataSet.Tables[1].Columns.Add(TZML.RET_INSERT_POINT, typeof(double[]));
            _templateDataSet.Tables[1].Columns.Add(TZML.RET_SCALE, typeof(double[]));
            _templateDataSet.Tables[1].Columns.Add(TZML.RET_FILE_NO, typeof(int));
            _templateDataSet.Tables[1].Columns.Add(TZML.RET_TZML_ORDER, typeof(int));
            _templateDataSet.Tables[1].Columns.Add(TZML.RET_BLOCK_TYPE, typeof(int));
            _templateDataSet.Tables[1].Columns.Add(TZML.RET_SPEC_NAME, typeof(string));
            _templateDataSet.Tables.Add(new DataTable());
            _templateDataSet.Tables[2].Columns.Add(TZML.RET_CONFIG_NAME);
            _templateDataSet.Tables[2].Columns.Add(TZML.RET_CONFIG_POSITION);
            _templateDataSet.Tables[2].Columns.Add(TZML.RET_CONFIG_VALUE);

            // A numeric copy of the order is added so sorting is numeric ("10" after "9"). Adding
            // the column throws if it already exists, so this runs once per loaded catalog set.
            _catalogDataSet.Tables[0].Columns.Add(TZML.RET_CONFIG_ORDER_NUM, typeof(int));
            foreach (DataRow row in _catalogDataSet.Tables[0].Rows)
            {
                if (row[TZML.RET_CONFIG_ORDER] != DBNull.Value)
                {
                    row[TZML.RET_CONFIG_ORDER_NUM] = Convert.ToInt32(row[TZML.RET_CONFIG_ORDER]);
                }
            }
            _catalogDataSet.Tables[0].DefaultView.Sort = TZML.RET_CONFIG_ORDER_NUM;

            // File guids are copied only when both the catalog table and the block table have that
            // column.
            bool copyFileGuid = _catalogDataSet.Tables[0].Columns.Contains(TZML.RET_FILE_GUID) && blockDs.Tables[0].Columns.Contains(TZML.RET_FILE_GUID);

            foreach (DataRowView drv in _catalogDataSet.Tables[0].DefaultView)
            {
                string configName = drv[TZML.RET_CONFIG_NAME].ToString();
                string configPosition = drv[TZML.RET_CONFIG_POSITION].ToString();
                string blockName = drv[TZML.RET_BLOCK_NAME].ToString();
                string fileName = drv[TZML.RET_FILE_NAME].ToString();

                // Template-type rows fill table 0. Every other row is treated as a column config.
                if (drv[TZML.RET_CONFIG_TYPE].ToString() == TZML.CONFIG_TYPE_TEMPLATE)
                {
                    //模板
                    if (!string.IsNullOrEmpty(blockName) && string.IsNullOrEmpty(fileName))
                    {
                        // A template with a block name and no file name takes them from the first
                        // matching block row that has a file name. Guids from rows looked at
                        // earlier may already have been written.
                        DataRow[] blockRows = blockDs.Tables[0].Select("RET_BLOCK_NAME='" + blockName + "'");
                        foreach (DataRow blockRow in blockRows)
                        {
                            string fileGuid = blockRow[TZML.RET_FILE_GUID].ToString();
                            if (copyFileGuid && !string.IsNullOrEmpty(fileGuid))
                            {
                                drv[TZML.RET_FILE_GUID] = fileGuid;
                            }
                            string blockFileName = blockRow[TZML.RET_FILE_NAME].ToString();
                            if (!string.IsNullOrEmpty(blockFileName))
                            {
                                drv[TZML.RET_FILE_NAME] = blockFileName;
                                break;
                            }
                        }
                    }
                    // The row is imported after it was filled in, so table 0 gets the file guid
                    // and name.
                    _templateDataSet.Tables[0].ImportRow(drv.Row);
                }
                else
                {
                    //栏目
                    Type columnType = configPosition.Equals(TZML.RET_INDEX, StringComparison.OrdinalIgnoreCase) ? typeof(int) : typeof(string);
                    // Each column-type config row adds a list column named by its position. The
                    // index column is int, so it sorts as a number.
                    _templateDataSet.Tables[1].Columns.Add(configPosition, columnType);
                    DataRow configRow = _templateDataSet.Tables[2].NewRow();
                    configRow[TZML.RET_CONFIG_NAME] = configName;
                    configRow[TZML.RET_CONFIG_POSITION] = configPosition;
                    configRow[TZML.RET_CONFIG_VALUE] = string.Empty;
                    // The caption comes from the block attribute table when that table has a
                    // caption column. Otherwise the config's own caption is used.
                    if (SYNEVAN.FenraDex.CADExt.CadUtility.AllBlockPropertys.Columns.Contains(BlockInfo.RET_ATTR_CAPTION))
                    {
                        // The caption is taken from the first attribute whose name equals the
                        // config position.
                        DataRow[] attrRows = SYNEVAN.FenraDex.CADExt.CadUtility.AllBlockPropertys.Select("RET_ATTR_NAME='" + configPosition + "'");
                        if (attrRows.Length != 0)
                        {
                            configRow[TZML.RET_CONFIG_VALUE] = attrRows[0][BlockInfo.RET_ATTR_CAPTION];
                        }
                    }
                    else if (drv.Row.Table.Columns.Contains(TZML.RET_CONFIG_CAPTION) && drv[TZML.RET_CONFIG_CAPTION].ToString().Length > 0)
                    {
                        configRow[TZML.RET_CONFIG_VALUE] = drv[TZML.RET_CONFIG_CAPTION];
                    }
                    _templateDataSet.Tables[2].Rows.Add(configRow);
                }
            }

            // An empty format means drawing numbers are copied, not formatted.
            string drawingNoFormat = BIMConfig.TZMLDrawingNoFormat;
            int drawingCount = drawingDs.Tables[0].Rows.Count;
            DataTable dataTable = _templateDataSet.Tables[1];
            for (int i = 0; i < drawingCount; i++)
            {
                DataRow drawingRow = drawingDs.Tables[0].Rows[i];
                DataRow newRow = dataTable.NewRow();
                // Rows start checked only when drawing numbers are entered by hand.
                newRow[RET_STR.IS_CHECKED] = !BIMConfig.IsDwgDirAutoDrawingNo;
                newRow[TZML.RET_INSERT_POINT] = drawingRow[TZML.RET_INSERT_POINT];
                newRow[TZML.RET_SCALE] = drawingRow[TZML.RET_SCALE];
                newRow[TZML.RET_FILE_NO] = drawingRow[TZML.RET_FILE_NO];
                newRow[TZML.RET_TZML_ORDER] = drawingRow[TZML.RET_TZML_ORDER];
                newRow[TZML.RET_SPEC_NAME] = drawingRow[TZML.RET_SPEC_NAME];
                // Block type is stored so rows can later be told apart as cover, catalog or other.
                newRow[TZML.RET_BLOCK_TYPE] = this.GetBlockType(drawingRow);
                string blockName = drawingRow[TZML.RET_BLOCK_NAME].ToString();

                // The raw rows are walked here, not the sorted view. Each column config writes
                // only its own column, so the order does not matter.
                foreach (DataRow configRow in _catalogDataSet.Tables[0].Rows)
                {
                    if (configRow[TZML.RET_CONFIG_TYPE].ToString() != TZML.CONFIG_TYPE_COLUMN)
                    {
                        continue;
                    }

                    string position = configRow[TZML.RET_CONFIG_POSITION].ToString();
                    // The value names either a column of the drawing row or a block attribute
                    // name.
                    string field = configRow[TZML.RET_CONFIG_VALUE].ToString();
                    if (position.Equals(TZML.RET_INDEX, StringComparison.OrdinalIgnoreCase))
                    {
                        // The index is the row's one-based insert order, counted before the row is
                        // added.
                        newRow[position] = dataTable.Rows.Count + 1;
                    }
                    else if (string.Equals(position, TZML.RET_DRAWING_NO, StringComparison.OrdinalIgnoreCase) && !string.IsNullOrEmpty(drawingNoFormat))
                    {
                        // With a format configured, the drawing number always comes from
                        // FormatDrawingNo, whatever the value holds.
                        newRow[position] = this.FormatDrawingNo(drawingNoFormat, blockDs, drawingRow);
                    }
                    else if (newRow.Table.Columns.Contains(position))
                    {
                        if (drawingRow.Table.Columns.Contains(field))
                        {
                            // In multi-line mode sheet names come from the multi-line field. When
                            // that is empty the single-line name is used, with the suffix removed
                            // for the three title-block suffixes.
                            string valueField = (useMultiLine && string.Equals(field, TZML.RET_SHEET_NAME, StringComparison.OrdinalIgnoreCase)) ? TZML.RET_SHEET_NAME_MULTILINE : field;
                            newRow[position] = drawingRow.Table.Columns.Contains(valueField) ? drawingRow[valueField] : drawingRow[field];
                            if (valueField.Equals(TZML.RET_SHEET_NAME_MULTILINE, StringComparison.OrdinalIgnoreCase) && newRow[position].ToString() == string.Empty)
                            {
                                newRow[position] = drawingRow[field].ToString();
                                if (useMultiLine && drawingRow.Table.Columns.Contains(TZML.RET_SHEET_NAME_SUFFIX) && !string.IsNullOrEmpty(blockName)
                                    && (blockName.EndsWith(TZML.TITLE_BLOCK_SUFFIX_1) || blockName.EndsWith(TZML.TITLE_BLOCK_SUFFIX_2) || blockName.EndsWith(TZML.TITLE_BLOCK_SUFFIX_3)))
                                {
                                    newRow[position] = newRow[position].ToString().Replace(drawingRow[TZML.RET_SHEET_NAME_SUFFIX].ToString(), "");
                                }
                            }
                            if (field.Equals(TZML.RET_BLOCK_TITLE, StringComparison.OrdinalIgnoreCase) && newRow[position].ToString() == string.Empty)
                            {
                                // An empty block title is filled from the block table as title
                                // plus subtitle.
                                newRow[position] = this.GetBlockTitle(blockName);
                            }
                        }
                        else
                        {
                            // When the drawing row has no such column, the value is read from the
                            // block attribute with that name on the same file and handle. With no
                            // such attribute the cell stays empty.
                            DataRow[] attrRows = blockDs.Tables[0].Select(string.Format(TZML.FILTER_BLOCK_ATTR, field, drawingRow[TZML.RET_FILE_NO], drawingRow[TZML.RET_HANDLE]));
                            if (attrRows.Length != 0)
                            {
                                newRow[position] = attrRows[0][TZML.RET_ATTR_VALUE];
                            }
                        }
                    }
                }
                dataTable.Rows.Add(newRow);
            }

            // Position-based sorting is used only while panel6 is shown, which happens only with
            // auto drawing numbers. Without a number format the rows sort by sheet number, and
            // otherwise by sheet order.
            if (this.panel6.Visible)
            {
                BIMHelper.SortByDisplayPosition(dataTable, this.rdbFullLeftToRight.Checked, this.rdbLegandLeftToRight.Checked);
                if (BIMConfig.IsDwgDirAutoDrawingNo)
                {
                    for (int i = 0; i < drawingCount; i++)
                    {
                        if (dataTable.Columns.Contains(TZML.RET_PAGE_INFO))
                        {
                            // Example: with 5 rows, the second row after sorting gets "2/5".
                            dataTable.Rows[i][TZML.RET_PAGE_INFO] = (i + 1).ToString() + "/" + drawingCount.ToString();
                        }
                        else if (dataTable.Columns.Contains(TZML.RET_SHEET_PAGE_INFO))
                        {
                            dataTable.Rows[i][TZML.RET_SHEET_PAGE_INFO] = (i + 1).ToString() + "/" + drawingCount.ToString();
                        }
                    }
                }
            }
            else if (string.IsNullOrEmpty(drawingNoFormat))
            {
                // Rows are sorted by sheet number when no drawing-number format is configured.
                BIMHelper.SortByDrawingNo(dataTable, RET_STR.SHEET_NO);
            }
            else
            {
                dataTable.DefaultView.Sort = DRAWINGSCATALOG.RET_SHEET_ORDER;
            }

            int sortNo = 0;
            // Order numbers 1..n follow the sorted view, and submit sorts by them, so this sets
            // the export order.
            foreach (DataRowView drv in dataTable.DefaultView)
            {
                sortNo++;
                drv[TZML.RET_TZML_ORDER] = sortNo;
            }
        }

        /// <summary>
        /// Returns the block's title followed by its subtitle, or an empty string when the block
        /// name is not in the block table.
        /// </summary>
        private string GetBlockTitle(string blockName)
        {
            DataTable blocks = SYNEVAN.FenraDex.CADExt.CadUtility.AllBlocks;
            DataRow[] foundRows = blocks.Select(string.Format("RET_BLOCK_NAME='{0}'", blockName));
            return foundRows.Length == 0 ? string.Empty : string.Format("{0}{1}", foundRows[0][BlockInfo.RET_BLOCK_TITLE], foundRows[0][BlockInfo.RET_BLOCK_SUB_TITLE]);
        }

        /// <summary>
        /// 读取选中图纸的图块信息
        /// </summary>
        private bool LoadDrawingProperties(BIMFile bf, List<TreeNode> fileNodes, out DataSet drawingDs, out DataSet blockDs)
        {
            // Both outputs stay null when no file yields data. Files that disappear after reading
            // are skipped without a message.
            drawingDs = null;
            blockDs = null;
            // Counts only the files that returned data, so numbers stay consecutive even when a
            // file is skipped.
            int fileNo = 0;
            foreach (TreeNode node in fileNodes)
            {
                DataSet nodeDrawingDs = null;
                DataSet nodeBlockDs = null;
                string filePath = BIMDesignPanel.Instance.GetFilePath(node);
                // A file that is not the latest version is downloaded before it is read.
                if (!BIMHelper.CheckIsLatestVersion2(node, false))
                {
                    bf.DownloadDwgFile(filePath);
                }
                if (!System.IO.File.Exists(filePath))
                {
                    BIMHelper.ShowMessage("图纸[" + node.Text + "]不存在");
                    return false;
                }
                bool isOpen = SYNEVAN.FenraDex.CADExt.CadUtility.IsDocumentOpen(filePath);
                // Files that were not open beforehand are remembered so OnClosing can close them.
                if (!isOpen && !_openFiles.Contains(filePath))
                {
                    _openFiles.Add(filePath);
                }
                // Properties are read from the file path. The out sets are null when reading
                // fails.
                _cad.GetDwgProperty(false, filePath, false, out nodeDrawingDs, out nodeBlockDs);
                if (nodeDrawingDs == null || nodeBlockDs == null)
                {
                    if (System.IO.File.Exists(filePath))
                    {
                        BIMHelper.ShowMessage("读取图纸[" + node.Text + "]信息失败");
                        return false;
                    }
                }
                else
                {
                    // Every file that loaded gets its own one-based number. Drawing rows and block
                    // attributes are matched on it together with the handle.
                    fileNo++;
                    nodeDrawingDs.Tables[0].Columns.Add(TZML.RET_FILE_NO, typeof(int));
                    nodeDrawingDs.Tables[0].Columns.Add(TZML.RET_SPEC_NAME, typeof(string));
                    string specName = BIMHelper.GetSpecName(node);
                    foreach (DataRow row in nodeDrawingDs.Tables[0].Rows)
                    {
                        row[TZML.RET_FILE_NO] = fileNo;
                        row[TZML.RET_SPEC_NAME] = specName;
                    }
                    // The first loaded file's sets become the combined sets, and rows from later
                    // files are imported into them.
                    if (drawingDs == null)
                    {
                        drawingDs = nodeDrawingDs;
                        blockDs = nodeBlockDs;
                    }
                    else
                    {
                        foreach (DataRow row in nodeDrawingDs.Tables[0].Rows)
                        {
                            drawingDs.Tables[0].ImportRow(row);
                        }
                        foreach (DataRow row in nodeBlockDs.Tables[0].Rows)
                        {
                            blockDs.Tables[0].ImportRow(row);
                        }
                    }
                    // Opened files are closed right away, except when they are the only document.
                    if (!isOpen && SYNEVAN.FenraDex.CADExt.CadUtility.DocumentCount > 1)
                    {
                        SYNEVAN.FenraDex.CADExt.CadUtility.Close(filePath);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 加载选中图纸的信息
        /// </summary>
        private void buttonFind_Click(object sender, EventArgs e)
        {
            try
            {
                // Filled by GetSelectedFileNames with the original file nodes in selected-list
                // order.
                List<TreeNode> fileNodes = new List<TreeNode>();
                string fileIds = this.GetSelectedFileNames(fileNodes);
                if (string.IsNullOrEmpty(fileIds))
                {
                    BIMHelper.ShowMessage("请选择图纸");
                    return;
                }
                string viewName = this.comboBoxType.Text.Trim();
                if (string.IsNullOrEmpty(viewName))
                {
                    BIMHelper.ShowMessage("没有选择目录模板");
                    this.comboBoxType.Focus();
                    return;
                }
                string response = null;
                // The configs depend on the catalog, the selected file ids and the chosen view.
                _catalogDataSet = DataUtility.GetDrawingsCatalog(this._cad.CatalogID, fileIds, viewName, ref response);
                if (_catalogDataSet == null)
                {
                    BIMHelper.ShowMessage("获取图纸目录配置失败,原因:" + response);
                    return;
                }
                DataSet drawingDs = null;
                DataSet blockDs = null;
                BIMFile bf = new BIMFile(this.buttonFind.Text);
                bool success = this.LoadDrawingProperties(bf, fileNodes, out drawingDs, out blockDs);
                if (!success)
                {
                    return;
                }
                if (drawingDs != null && drawingDs.Tables[0].Rows.Count == 0)
                {
                    BIMHelper.ShowMessage("选中的图纸中没有图框信息");
                    return;
                }
                // Configs, drawing rows and block attributes are combined into the three-table
                // set.
                this.InitTemplateDataSet(drawingDs, blockDs);
                if (_templateDataSet != null)
                {
                    // Columns are built before the upper-casing below, so grid field names and
                    // table column names both end up upper-case and match.
                    this.CreateGridColumn();
                    this.ShowDwgInfoPanel();
                    this.gridViewTemplates.BeginUpdate();
                    this.gridViewDwgs.BeginUpdate();
                    // BeginUpdate on both grids holds off repaints until the renames and rebinding
                    // are done.
                    foreach (GridColumn column in this.gridViewTemplates.Columns)
                    {
                        column.FieldName = column.FieldName.ToUpper();
                    }
                    foreach (GridColumn column in this.gridViewDwgs.Columns)
                    {
                        column.FieldName = column.FieldName.ToUpper();
                    }
                    foreach (DataColumn column in _templateDataSet.Tables[0].Columns)
                    {
                        column.ColumnName = column.ColumnName.ToUpper();
                    }
                    foreach (DataColumn column in _templateDataSet.Tables[1].Columns)
                    {
                        column.ColumnName = column.ColumnName.ToUpper();
                    }
                    this.gridViewDwgs.Appearance.Empty.BackColor = Color.White;
                    this.gridViewDwgs.Appearance.Empty.Options.UseBackColor = true;
                    this.gridViewTemplates.Appearance.Empty.BackColor = Color.White;
                    this.gridViewTemplates.Appearance.Empty.Options.UseBackColor = true;
                    this.gridControlTemplates.DataSource = _templateDataSet.Tables[0].DefaultView;
                    this.gridControlDwgs.DataSource = _templateDataSet.Tables[1].DefaultView;
                    // Assumes the first two columns exist, which are the check column and the
                    // first config column.
                    this.gridViewDwgs.Columns[0].Width = 60;
                    this.gridViewDwgs.Columns[1].Width = 60;
                    this.gridViewTemplates.EndUpdate();
                    this.gridViewDwgs.EndUpdate();
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage("加载图纸信息失败,原因:" + ex.Message);
            }
            finally
            {
                // Runs on every exit path, including early returns and errors.
                this.Activate();
            }
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Shows the file-selection page. Without auto drawing numbers, panel6 is hidden, and
        /// InitTemplateDataSet then takes a sort path other than the position sort.
        /// </summary>
        public void ShowSelectFiles()
        {
            this.dwgInfoGroupBox.Hide();
            this.gbxSelectDwg.Dock = DockStyle.Fill;
            this.gbxSelectDwg.Show();
            if (!BIMConfig.IsDwgDirAutoDrawingNo)
            {
                this.panel6.Hide();
            }
        }

        /// <summary>
        /// Shows the list page in place of the file-selection page.
        /// </summary>
        public void ShowDwgInfoPanel()
        {
            this.gbxSelectDwg.Hide();
            this.dwgInfoGroupBox.Dock = DockStyle.Fill;
            this.dwgInfoGroupBox.Show();
        }

        private void buttonBack_Click(object sender, EventArgs e)
        {
            this.ShowSelectFiles();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Files open before the form started are not in _openFiles and stay open.
            base.OnClosing(e);
            // Closes only the files this form opened itself, not files that were already open.
            foreach (string file in _openFiles)
            {
                SYNEVAN.FenraDex.CADExt.CadUtility.Close(file);
            }
        }

        /// <summary>
        /// 全选
        /// </summary>
        private void toolStripButtonSelectAll_Click(object sender, EventArgs e)
        {
            // Checks every list row, including rows marked by Delete, and then works out the order
            // numbers again.
            BIMHelper.EndEdit(this.gridViewTemplates);
            foreach (DataRow dr in _templateDataSet.Tables[1].Rows)
            {
                dr[RET_STR.IS_CHECKED] = true;
            }
            this.UpdatePageNumber();
        }

        /// <summary>
        /// 反选
        /// </summary>
        private void toolStripButtonSelectInvert_Click(object sender, EventArgs e)
        {
            BIMHelper.EndEdit(this.gridViewTemplates);
            foreach (DataRow dr in _templateDataSet.Tables[1].Rows)
            {
                // Each row's check value is flipped. Order numbers are then worked out again from
                // the new checks.
                dr[RET_STR.IS_CHECKED] = !Convert.ToBoolean(dr[RET_STR.IS_CHECKED]);
            }
            this.UpdatePageNumber();
        }

        private void gridViewDwgs_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            // Compared case-insensitively, since field names were upper-cased in Find.
            if (string.Equals(RET_STR.IS_CHECKED, e.Column.FieldName, StringComparison.OrdinalIgnoreCase))
            {
                this.UpdatePageNumber();
            }
        }

        /// <summary>
        /// 重新计算序号
        /// </summary>
        private void UpdatePageNumber()
        {
            // Walks the rows in grid order. In auto mode every row gets order 1..n. Otherwise only
            // checked rows are numbered, for example checks T, F, T give 1, empty, 2.
            int pageNumber = 1;
            int rowCount = this.gridViewDwgs.RowCount;
            for (int i = 0; i < rowCount; i++)
            {
                DataRow dr = this.gridViewDwgs.GetDataRow(i);
                if (BIMConfig.IsDwgDirAutoDrawingNo)
                {
                    dr[TZML.RET_SHEET_ORDER] = pageNumber;
                    pageNumber++;
                }
                else
                {
                    // An empty check value counts as unchecked. Unchecked rows lose their order so
                    // only exported rows are numbered 1..n.
                    if (Convert.ToBoolean(dr[RET_STR.IS_CHECKED] == DBNull.Value ? false : dr[RET_STR.IS_CHECKED]))
                    {
                        dr[TZML.RET_SHEET_ORDER] = pageNumber;
                        pageNumber++;
                    }
                    else
                    {
                        dr[TZML.RET_SHEET_ORDER] = DBNull.Value;
                    }
                }
                // In auto mode every row also gets page info, such as "3/10".
                if (BIMConfig.IsDwgDirAutoDrawingNo)
                {
                    if (dr.Table.Columns.Contains(TZML.RET_PAGE_INFO))
                    {
                        // The page info uses the grid position of every row, not the checked
                        // count, so with 4 rows the third gets "3/4".
                        dr[TZML.RET_PAGE_INFO] = (i + 1).ToString() + "/" + rowCount.ToString();
                    }
                    else if (dr.Table.Columns.Contains(TZML.RET_SHEET_PAGE_INFO))
                    {
                        dr[TZML.RET_SHEET_PAGE_INFO] = (i + 1).ToString() + "/" + rowCount.ToString();
                    }
                }
            }
            this.gridControlDwgs.RefreshDataSource();
        }

        /// <summary>
        /// Finds the entry in the selected list whose Tag is the given original file node. Returns
        /// null when that file is not listed.
        /// </summary>
        private TreeNode FindSelectedNode(TreeNode fileNode)
        {
            foreach (TreeNode node in this.treeViewNodes.Nodes)
            {
                if (node.Tag == fileNode)
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns selectedNode when its Tag is one of the checked nodes, and null when it is no
        /// longer checked.
        /// </summary>
        private TreeNode FindCheckedNode(List<TreeNode> checkNodes, TreeNode selectedNode)
        {
            foreach (TreeNode node in checkNodes)
            {
                if (selectedNode.Tag == node)
                {
                    return selectedNode;
                }
            }
            return null;
        }

        /// <summary>
        /// Rebuilds the selected list on each check change. New checked files are added at the end,
        /// and entries whose file is unchecked are removed, so existing entries keep their order.
        /// </summary>
        private void TreeViewFileNodes_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // The selected list shares the file tree's image list, so the extension image keys set
            // below resolve.
            this.treeViewNodes.ImageList = this.treeViewFileNodes.ImageList;
            List<TreeNode> checkedNodes = new List<TreeNode>();
            // Collects every checked node in the file tree into checkedNodes.
            BIMHelper.GetCheckedNodes(this.treeViewFileNodes, null, ref checkedNodes);
            foreach (TreeNode node in checkedNodes)
            {
                BIMDesignPanel.DesignNodeTag nodeTag = node.Tag as BIMDesignPanel.DesignNodeTag;
                if (nodeTag == null || nodeTag.FileDataRow == null)
                {
                    continue;
                }
                TreeNode selectedNode = this.FindSelectedNode(node);
                // Checked file nodes are mirrored into the selected list as clones whose Tag
                // points back to the original. Nodes that are no longer checked are removed.
                if (selectedNode == null)
                {
                    string ext = System.IO.Path.GetExtension(node.Text);
                    // The clone shows the same text, and its Tag links back to the original for
                    // later lookups.
                    selectedNode = node.Clone() as TreeNode;
                    selectedNode.Tag = node;
                    selectedNode.ImageKey = ext;
                    selectedNode.SelectedImageKey = ext;
                    this.treeViewNodes.Nodes.Add(selectedNode);
                }
            }

            // Nodes are collected first and removed afterwards, so the Nodes collection is not
            // changed while it is being enumerated.
            List<TreeNode> removeNodes = new List<TreeNode>();
            foreach (TreeNode node in this.treeViewNodes.Nodes)
            {
                if (this.FindCheckedNode(checkedNodes, node) == null)
                {
                    removeNodes.Add(node);
                }
            }
            foreach (TreeNode node in removeNodes)
            {
                node.Remove();
            }
        }

        private void buttonDrawingListUp_Click(object sender, EventArgs e)
        {
            // Moves the selected file one place up. The top entry does not move.
            TreeNode node = this.treeViewNodes.SelectedNode;
            if (node != null && node.Index > 0)
            {
                int index = node.Index - 1;
                node.Remove();
                this.treeViewNodes.Nodes.Insert(index, node);
                this.treeViewNodes.SelectedNode = node;
            }
        }

        private void buttonDrawingListDown_Click(object sender, EventArgs e)
        {
            // Moves the selected file one place down. The bottom entry does not move.
            TreeNode node = this.treeViewNodes.SelectedNode;
            if (node != null && node.Index < this.treeViewNodes.Nodes.Count - 1)
            {
                int index = node.Index + 1;
                node.Remove();
                this.treeViewNodes.Nodes.Insert(index, node);
                this.treeViewNodes.SelectedNode = node;
            }
        }

        private void TreeViewNodes_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            // All painting is left to BIMHelper.DrawNodeText.
            BIMHelper.DrawNodeText(sender, e);
        }

        private void gridViewDwgs_RowCellStyle(object sender, RowCellStyleEventArgs e)
        {
            // Negative handles, such as group or filter rows, are not colored.
            if (e.RowHandle > -1)
            {
                DataRow dr = this.gridViewDwgs.GetDataRow(e.RowHandle);
                // Rows marked by Delete are drawn gray until they are recovered.
                e.Appearance.ForeColor = (this._selectedTZMLRowList != null && this._selectedTZMLRowList.IndexOf(dr) > -1) ? Color.Gray : Color.Black;
                e.Appearance.Options.UseForeColor = true;
            }
        }
    }
}
