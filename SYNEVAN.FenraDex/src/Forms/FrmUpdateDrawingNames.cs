/*
 * Lets the user choose drawing files, review the drawings whose pending name differs from the
 * current one, and write the checked names back into the files. The constructor that takes only
 * the kit starts in tree mode. There, DownloadCsv_Click reads each checked .dwg, merges the
 * results into the shared _dataSetDrawings and _dataSetAttribute, and calls Init to switch to the
 * grid. The other constructor receives datasets that were already read and goes straight to Init.
 * BtnBatchRestore_Click groups the checked rows by file, copies each new name into the matching
 * attribute record, and hands each file's copies to UpdateDwgProperty.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using SYNEVAN.FenraDex.CADExt;

namespace SYNEVAN.FenraDex.Forms
{
    public partial class FrmUpdateDrawingNames : BaseForm
    {
        /// <summary>
        /// 选择图纸后发送图纸名称（修改后保存图纸）
        /// </summary>
        public FrmUpdateDrawingNames(AutoCADKit kit)
        {
            InitializeComponent();
            _autoCADKit = kit;
            // The tree is built under the kit's current node and limited to .dwg files, so it
            // starts in tree mode with the grid hidden.
            _searchNode = kit.CurrentNode;
            // With this flag set, Init keeps the step button visible so the user can return from
            // the grid to the tree.
            _isUsingLegacyApi = true;
            // With this flag set, each updated file is saved after UpdateDwgProperty runs.
            _isExecuteSave = true;
            TreeNode newSelectedNode;
            BIMHelper.CreateBySelectedNode(_treeView, _searchNode, false, true, false, ".dwg", out newSelectedNode);
            EnableSelectDwg(false);
        }

        /// <summary>
        /// 修改已读取的图纸（提交时，不另存）
        /// </summary>
        public FrmUpdateDrawingNames(AutoCADKit kit, DataSet dataSetAttribute, DataSet dataSetDrawings)
        {
            InitializeComponent();
            _autoCADKit = kit;
            _dataSetAttribute = dataSetAttribute;
            _dataSetDrawings = dataSetDrawings;
            // Both flags keep their default of false, so Init hides the step button and
            // BtnBatchRestore_Click does not save the files.
            Init();
        }

        private bool _isUsingLegacyApi;
        private bool _isExecuteSave;
        private DataSet _dataSetAttribute;
        private DataSet _dataSetDrawings;
        private AutoCADKit _autoCADKit;
        private TreeNode _searchNode;
        /// <summary>
        /// Keeps a row when it has a non-empty TMTC_DrawingName that differs from DrawingName, or
        /// when DrawingName is null and TMTC_DrawingName is not. For example, "A"/"B" is shown,
        /// while "A"/"A" and "A"/"" are hidden.
        /// </summary>
        public const string c_filterString = "(TMTC_DrawingName is not null and TMTC_DrawingName<>'' and TMTC_DrawingName<>DrawingName) or (DrawingName is null and TMTC_DrawingName is not null)";

        private void Init()
        {
            EnableSelectDwg(true);

            if (!_isUsingLegacyApi)
            {
                _btnDownloadCsv.Visible = false;
            }

            // The grid's third column and the name copy in BtnBatchRestore_Click both read this
            // column, so it is added when the read data lacks it.
            if (!_dataSetDrawings.Tables[0].Columns.Contains(CsvTags.DrawingName_TMTC))
            {
                _dataSetDrawings.Tables[0].Columns.Add(CsvTags.DrawingName_TMTC, typeof(string));
            }

            foreach (DataRow row in _dataSetDrawings.Tables[0].Rows)
            {
                // Every row starts checked, so the user unticks the drawings they want to skip.
                row[CsvTags.Execute] = true;
                CadUtility.ResetDrawingNo(row);
                CadUtility.ResetDrawingName(row);
            }

            // An empty table stops here, after the grid has been made visible but before it is
            // bound, so the grid stays empty.
            if (_dataSetDrawings.Tables[0].Rows.Count == 0)
            {
                BIMHelper.ShowMessage("没有发现名称需要修改的图纸！");
                return;
            }

            _dataSetDrawings.Tables[0].DefaultView.Sort = $"{CsvTags.DrawingNumber} asc, {CsvTags.DrawingOrder} asc";
            // The grid is bound to the shared DefaultView, so it shows only the rows that pass the
            // filter, in drawing number and then drawing order.
            _dataSetDrawings.Tables[0].DefaultView.RowFilter = c_filterString;

            _dataGridView.DataSource = _dataSetDrawings.Tables[0].DefaultView;
            if (_dataSetDrawings.Tables[0].DefaultView.Count > 0)
            {
                this.Text = "你选定的图纸（您可以修改名称列）：";
            }
            else
                this.Text = " (没有发现名称需要修改的图纸)";
        }

        /// <summary>
        /// A true value switches to grid mode and a false value switches to tree mode; the same
        /// button acts as "next" in tree mode and "back" in grid mode.
        /// </summary>
        private void EnableSelectDwg(bool v)
        {
            _btnDownloadCsv.Text = v ? "上一步" : "选择图层";

            _treeView.Visible = !v;
            _lblInfo.Visible = v;
            _btnRestore.Visible = v;
            _btnBatchRestore.Visible = v;
            _dataGridView.Visible = v;

            if (!v)
            {
                this.Text = "请勾选要修改名称的图纸（发向施工图设计）";
            }
        }

        private void DownloadCsv_Click(object sender, EventArgs e)
        {
            try
            {
                // The visibility of the tree tells which step is active, so this one handler both
                // reads the files and goes back to the tree.
                if (_treeView.Visible)
                {
                    List<TreeNode> checkedNodes = new List<TreeNode>();
                    BIMHelper.GetCheckedFiles(_treeView, null, ref checkedNodes);
                    if (checkedNodes.Count == 0)
                    {
                        BIMHelper.ShowMessage("请选择至少一个图纸文件！");
                        _treeView.Focus();
                        return;
                    }

                    // The datasets are cleared so that the first file's results become the base
                    // and each later file's results are merged into them.
                    _dataSetDrawings = null;
                    BIMFile bimFile = new BIMFile(this.Text);

                    string projectNameDirectory = BIMHelper.ShowProjectTab
                        ? BIMDesignPanel.Instance.PrjNameDirectory
                        : null;

                    foreach (var node in checkedNodes)
                    {
                        DataSet dsAttr = null;
                        DataSet dsDwg = null;

                        var filePath = BIMDesignPanel.Instance.GetFilePath(node);

                        // A file that is not the latest version is downloaded before its
                        // properties are read.
                        if (!BIMHelper.CheckIsLatestVersion2(node, false))
                        {
                            bimFile.DownloadDwgFile(filePath);
                        }

                        CadUtility.GetDwgProperty(
                            false, 
                            filePath, 
                            projectNameDirectory,
                            false,
                            null, 
                            null,
                            null, 
                            false, 
                            out dsDwg,
                            out dsAttr);

                        if (_dataSetDrawings == null)
                        {
                            _dataSetDrawings = dsDwg;
                            _dataSetAttribute = dsAttr;
                        }
                        else
                        {
                            _dataSetAttribute.Tables[0].Merge(dsAttr.Tables[0]);
                            _dataSetDrawings.Tables[0].Merge(dsDwg.Tables[0]);
                        }
                    }

                    // Init runs only if at least one file returned a drawing dataset.
                    if (_dataSetDrawings != null)
                    {
                        Init();
                    }
                }
                else
                {
                    EnableSelectDwg(false);
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and reported, and the form stays in its current mode.
                Log.Write(ex);
                BIMHelper.ShowMessage("读取图纸数据失败：" + ex.Message);
            }
        }

        private void BtnRestore_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void BtnBatchRestore_Click(object sender, EventArgs e)
        {
            try
            {
                // Commits a pending checkbox edit so that GetCheckedRows sees the latest ticks.
                _dataGridView.EndEdit();
                List<DataRow> rows = BIMHelper.GetCheckedRows(_dataGridView);
                if (rows.Count == 0)
                {
                    BIMHelper.ShowMessage("没有选定要修改名称的图纸！");
                    return;
                }

                // Groups the checked rows by file path. For example, two rows in a.dwg and one in
                // b.dwg give two entries, so the progress bar counts 2.
                Dictionary<string, List<DataRow>> dicDrawingFiles = new Dictionary<string, List<DataRow>>();
                foreach (DataRow row in rows)
                {
                    string path = row[CsvTags.DrawingFilePath].ToString();
                    if (!dicDrawingFiles.ContainsKey(path))
                    {
                        dicDrawingFiles[path] = new List<DataRow>();
                    }
                    dicDrawingFiles[path].Add(row);
                }

                string strProgress = "正在批量发送图纸名称：";
                // A progress bar is shown only for more than one file; a null in a using statement
                // is allowed and nothing is disposed.
                using (Progress p = dicDrawingFiles.Count > 1 ? new Progress(dicDrawingFiles.Count, strProgress) : null)
                {
                    foreach (var drawingFile in dicDrawingFiles.Keys)
                    {
                        if (p != null)
                            p.Next();

                        // Clone copies only the schema, so each file starts with empty tables that
                        // receive only its own rows.
                        DataSet dsAttr = _dataSetAttribute.Clone();
                        DataSet dsCheckedRows = dicDrawingFiles[drawingFile][0].Table.DataSet.Clone();
                        foreach (var row in dicDrawingFiles[drawingFile])
                        {
                            dsCheckedRows.Tables[0].ImportRow(row);
                            // Single quotes are doubled so that a path containing a quote stays a
                            // valid filter literal.
                            string selFilter = CsvTags.DrawingFilePath + "='" +
                                row[CsvTags.DrawingFilePath].ToString().Replace("'", "''") +
                                "'";
                            // Several drawings can share one file, so the drawing order picks the
                            // record of this drawing when the attribute table carries it.
                            if (_dataSetAttribute.Tables[0].Columns.Contains(CsvTags.DrawingOrder))
                            {
                                selFilter += " and " + CsvTags.DrawingOrder + "='" +
                                    row[CsvTags.DrawingOrder].ToString().Replace("'", "''") + "'";
                            }
                            DataRow[] selDrawingRows = _dataSetAttribute.Tables[0].Select(selFilter);

                            // A drawing with no matching attribute record is skipped here,
                            // although its row has already been imported into dsCheckedRows.
                            if (selDrawingRows.Length == 0)
                                continue;

                            // The new name is written into the shared attribute row before the
                            // import, so the imported copy carries it.
                            selDrawingRows[0][CsvTags.DrawingName_TMTC] =
                                row[CsvTags.DrawingName_TMTC];

                            dsAttr.Tables[0].ImportRow(selDrawingRows[0]);
                        }

                        // A file in which no checked drawing matched an attribute record is
                        // neither updated nor saved.
                        if (dsAttr.Tables[0].Rows.Count > 0)
                        {
                            bool autoCopyAttribute = false;
                            _autoCADKit.UpdateDwgProperty(
                                drawingFile,
                                dsCheckedRows,
                                dsAttr,
                                true,
                                ref autoCopyAttribute,
                                strProgress);

                            if (_isExecuteSave)
                            {
                                CadUtility.Save(drawingFile);
                            }
                        }
                    }
                }

                // The form closes with OK only after every file is processed; on an exception it
                // stays open, and files already updated keep their changes.
                BIMHelper.ShowMessage("批量发送图纸名称成功完成！");
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage("批量发送图纸名称失败：" + ex.Message);
            }
        }
    }
}
