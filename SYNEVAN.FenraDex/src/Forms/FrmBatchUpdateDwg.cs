/*
 * A two-step dialog for editing properties across many drawings at once, then writing them back
 * through the CAD session. The first step shows a checkable file tree built from the node it was
 * opened on. Next collects the checked files, opens each one, merges their property and attribute
 * rows into one set, and binds that set to a grid with one column per qualifying batch definition.
 * OK then takes each checked file's rows, turns each row into a property list, and writes it
 * through the session. Next must run before OK, because it fills _checkedFiles, _dwgProperties,
 * _batchInfo and _templateProperties, which OK and the toolbar buttons read.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.Forms;
using System.Linq;
using System.Xml.Serialization;
#endregion

namespace SYNEVAN.FenraDex.Forms
{
    public class FrmBatchUpdateDwg : BaseForm
    {
        private int _categoryId;
        /// <summary>
        /// Passed with _categoryId to GetBatchUpdateDwgInfo to choose which batch definitions are
        /// loaded.
        /// </summary>
        private int _typeId;
        /// <summary>
        /// Batch property definitions, one row per property. Reloaded on every Next, read by
        /// IsReadonlyProperty and BuildPropertyData, and used by BuildPropertyData as the schema
        /// for every write.
        /// </summary>
        private DataSet _batchInfo;
        /// <summary>
        /// Name of the definition column that marks a property read-only. When the hide setting is
        /// off, this column is removed from both definition sets.
        /// </summary>
        private string _readonlyColumn;
        /// <summary>
        /// Holds the same object as _cadKit through its BIMSession type, and is used here only for
        /// the write in btnOK_Click.
        /// </summary>
        private BIMSession _session;
        private TreeNode _selectedNode;
        /// <summary>
        /// Server template of default property values. It is null when the call returns nothing,
        /// and then the restore button stays hidden and its handler does nothing.
        /// </summary>
        private DataSet _templateProperties;
        private AutoCADKit _cadKit;
        /// <summary>
        /// Merged drawing rows from every checked file, plus a check column. It is the grid's data
        /// source and the source of every write, so edits in the grid are what get saved.
        /// </summary>
        private DataSet _dwgProperties;
        private DataSet _dwgAttributes;
        /// <summary>
        /// Filled by btnNext_Click and read by btnOK_Click. OK therefore writes the files that were
        /// checked at the last Next, even if the tree was changed afterwards.
        /// </summary>
        private List<TreeNode> _checkedFiles = new List<TreeNode>();

        private System.ComponentModel.IContainer components;
        private Panel pnlButtons;
        private Button btnOK;
        private GroupBox grpFiles;
        private TreeView tvFiles;
        private Panel pnlFileButtons;
        private Button btnNext;
        private Button btnCancelSelect;
        private Panel pnlDwgInfo;
        private GroupBox grpDwgInfo;
        private DataGridView dgvDwgInfo;
        private ToolStrip toolStrip;
        private ToolStripButton tsbSelectAll;
        private ToolStripButton tsbInvert;
        private Button btnPrevious;
        private DataGridViewCheckBoxColumn colChecked;
        private DataGridViewTextBoxColumn colInfo1;
        private DataGridViewTextBoxColumn colInfo2;
        private DataGridViewTextBoxColumn colInfo3;
        private Button btnCancel;
        private Button btnRestoreDefaults;

         #region Exported Methods
        /// <summary>
        /// When true, OK shows a completion message after all files are written and before the
        /// dialog closes.
        /// </summary>
        public bool ShowOkMsg {get; set;}

        /// <summary>
        /// Passes straight through to the OK button's text, so callers can relabel the final
        /// action.
        /// </summary>
        public string OkBtnMsg
        {
            get
            {
                return btnOK.Text;
            }
            set
            {
                btnOK.Text = value;
            }
        }

        #endregion

        /// <summary>
        /// Matches on DataPropertyName, ignoring case, rather than on the column's Name. A designer
        /// column bound to the property therefore counts as existing.
        /// </summary>
        private bool HasColumn(DataGridView grid, string propertyName)
        {
            foreach (DataGridViewColumn column in grid.Columns)
            {
                if (string.Equals(column.DataPropertyName, propertyName, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A property counts as read-only only when the HideReadonlyProperty setting is on. The
        /// batch definitions are checked first, then the server template; a match in either one
        /// hides the property.
        /// </summary>
        private bool IsReadonlyProperty(string propertyName)
        {
            if (!BIMConfig.HideReadonlyProperty)
            {
                return false;
            }

            if (_batchInfo.Tables[0].Columns.Contains(_readonlyColumn))
            {
                // Only the first row returned by the filter is checked. If no row matches, this
                // source does not mark the property read-only.
                DataRow[] rows = _batchInfo.Tables[0].Select("" + propertyName + "");
                if (rows.Length != 0 && rows[0][_readonlyColumn].ToString() == "")
                {
                    return true;
                }
            }

            // The template may be null when the server returned nothing, so it is checked before
            // use. _batchInfo is read without a null check, so it must already be loaded.
            if (_templateProperties != null && _templateProperties.Tables[0].Columns.Contains(_readonlyColumn))
            {
                DataRow[] rows = _templateProperties.Tables[0].Select("" + propertyName + "");
                if (rows.Length != 0 && rows[0][_readonlyColumn].ToString() == "")
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Runs after LoadDwgProperties and rebuilds the grid's data. It loads the template and the
        /// batch definitions, fills a lookup column from the attributes, and adds one data column
        /// per surviving definition, filled from the attributes. It then accepts changes, lets
        /// InitNewEditBlockGrid configure the grid, and binds. With no readable file both sets are
        /// null, the method returns at once, and the grid stays unbound.
        /// </summary>
        private void InitDwgInfoGrid(DataGridView grid, DataSet data, DataSet attributes)
        {
            if (data == null || attributes == null)
            {
                return;
            }

            // The five arguments are positional and are sent in this fixed order. The fourth is
            // sent as null.
            ParameterBuilder parameters = new ParameterBuilder();
            parameters.AddParameter("", _cadKit.CatalogID);
            parameters.AddParameter("", _cadKit.FileID);
            parameters.AddParameter("", _cadKit.MenuID);
            parameters.AddParameter("", null);
            parameters.AddParameter("", WebService.s_UserID);
            _templateProperties = WebService.CallDataSet(DataService.DataServiceUrl, "", parameters);
            _batchInfo = DataUtility.GetBatchUpdateDwgInfo(_typeId, _categoryId, WebService.s_UserID, ProjectMenu.CurrentNavGuid, BIMProjectPanel.Instance.PrjInitInfo.PrjGuid);
            // With no server template there is nothing to restore from, so the button stays
            // hidden. Its designer default is also hidden.
            if (_templateProperties == null)
            {
                btnRestoreDefaults.Visible = false;
            }

            // With the setting off, the read-only column is removed from both sets before they are
            // handed to InitNewEditBlockGrid and cloned by BuildPropertyData.
            if (!BIMConfig.HideReadonlyProperty)
            {
                if (_templateProperties != null && _templateProperties.Tables[0].Columns.Contains(_readonlyColumn))
                {
                    _templateProperties.Tables[0].Columns.Remove(_readonlyColumn);
                }
                if (_batchInfo.Tables[0].Columns.Contains(_readonlyColumn))
                {
                    _batchInfo.Tables[0].Columns.Remove(_readonlyColumn);
                }
            }

            // This extra column is filled per drawing row from the first matching attribute row.
            // Rows with no match keep DBNull.
            data.Tables[0].Columns.Add("", typeof(string));
            // Example: three drawing rows where only the first two have an attribute row. The
            // first two get the looked-up text and the third keeps DBNull.
            foreach (DataRow row in data.Tables[0].Rows)
            {
                DataRow[] found = attributes.Tables[0].Select("" + row[""]?.ToString() + "");
                if (found.Length != 0)
                {
                    row[""] = found[0][""].ToString();
                }
            }

            // Each definition passes four filters in order: it already has a column, the PDF-sign
            // case, the prefix, and read-only. Only a definition that passes all four gets a data
            // column.
            foreach (DataRow info in _batchInfo.Tables[0].Rows)
            {
                string propertyName = info[""].ToString();
                string extName = propertyName + "";
                string propertyType = info[""].ToString();
                string headerText = info[""].ToString();

                // Skip definitions that already have a grid column, whether from the designer or
                // from an earlier pass. This keeps a property from getting two columns.
                if (HasColumn(grid, propertyName))
                {
                    continue;
                }
                // In PDF-sign mode, when user text is not kept in CAD, definitions of this
                // property type are left out entirely.
                if (propertyType == "" && BIMHelper.IsPdfSignType && !BIMHelper.IsPdfSignUserTextInCad)
                {
                    continue;
                }
                // The prefix filter applies only to properties the drawing data does not already
                // carry. Existing columns pass through.
                if (!data.Tables[0].Columns.Contains(propertyName))
                {
                    if (propertyName.StartsWith("", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                }
                if (IsReadonlyProperty(propertyName))
                {
                    continue;
                }
                // For properties of this type, the companion extName column is created together
                // with the value column. BuildPropertyData and btnRestoreDefaults_Click both
                // expect that pairing.
                if (!data.Tables[0].Columns.Contains(propertyName))
                {
                    data.Tables[0].Columns.Add(propertyName, typeof(object));
                    if (propertyType == "")
                    {
                        data.Tables[0].Columns.Add(extName, typeof(object));
                    }
                }

                // The data column is added for every definition that gets this far. A grid column
                // is shown only when at least one drawing had a matching attribute.
                bool hasValue = false;
                foreach (DataRow row in data.Tables[0].Rows)
                {
                    // The lookup combines the drawing row's key with the property name. Only the
                    // first matching attribute row supplies the value.
                    DataRow[] found = attributes.Tables[0].Select("" + row[""]?.ToString() + "" + propertyName + "");
                    if (found.Length != 0)
                    {
                        // If a value cannot be stored in the row, the cell is left unfilled.
                        // hasValue has already been set, so the column is still shown.
                        try
                        {
                            hasValue = true;
                            row[propertyName] = found[0][""];
                            if (propertyType == "")
                            {
                                row[extName] = found[0][""];
                            }
                        }
                        catch
                        {
                        }
                    }
                }

                // Example: two drawings and only the first has the attribute. hasValue becomes
                // true, the column is shown, and the second drawing's cell stays DBNull.
                if (hasValue)
                {
                    DataGridViewColumn column = new DataGridViewTextBoxColumn();
                    column.HeaderText = headerText;
                    column.DataPropertyName = propertyName;
                    grid.Columns.Add(column);
                }
            }

            // Marks the loaded values as unchanged, so later edits in the grid show as Modified
            // rows.
            data.AcceptChanges();
            // Runs after AcceptChanges, so any column setup it does starts from unchanged rows. It
            // receives the merged drawing data and the template.
            FrmInsertBlock.InitNewEditBlockGrid(grid, _templateProperties, _cadKit.CatalogID, null, null, null, null, null, data);
            // InitNewEditBlockGrid may bind a column to this name, so that binding is redirected
            // here after the call.
            foreach (DataGridViewColumn column in grid.Columns)
            {
                if (string.Equals(column.DataPropertyName, "", StringComparison.OrdinalIgnoreCase))
                {
                    column.DataPropertyName = "";
                }
            }
            // Binding to DefaultView writes grid edits straight into the rows of _dwgProperties,
            // which btnOK_Click later reads.
            grid.DataSource = data.Tables[0].DefaultView;
        }

        /// <summary>
        /// Builds the property list for one drawing row. It holds each batch definition the row has
        /// a column for, with the value taken from that row.
        /// </summary>
        private DataSet BuildPropertyData(DataRow dwgRow)
        {
            // Clone copies only the schema. Rows are brought in one at a time by ImportRow, which
            // appends to the end, so the last row is the one just added.
            DataSet result = _batchInfo.Clone();
            // Only definitions whose column InitDwgInfoGrid added, or that the data already had,
            // are included. A definition that was filtered out is never written. A definition that
            // had no attribute value is still included, with the DBNull value left in its cell.
            foreach (DataRow info in _batchInfo.Tables[0].Rows)
            {
                string propertyName = info[""].ToString();
                if (!dwgRow.Table.Columns.Contains(propertyName))
                {
                    continue;
                }

                result.Tables[0].ImportRow(info);
                DataRow added = result.Tables[0].Rows[result.Tables[0].Rows.Count - 1];
                // This one property takes its value from a fixed column rather than from a column
                // of the same name.
                if (string.Equals(propertyName, "", StringComparison.OrdinalIgnoreCase))
                {
                    added[""] = dwgRow[""];
                }
                else
                {
                    added[""] = dwgRow[propertyName];
                }

                string extName = propertyName + "";
                // The companion value is copied only when the definitions table has the target
                // column and the drawing row has the extName column. ToString turns DBNull into an
                // empty string.
                if (added.Table.Columns.Contains("") && dwgRow.Table.Columns.Contains(extName))
                {
                    added[""] = dwgRow[extName].ToString();
                }
            }

            // The added column is set to 1 on every imported row before the set is returned.
            result.Tables[0].Columns.Add("");
            foreach (DataRow row in result.Tables[0].Rows)
            {
                row[""] = 1;
            }
            return result;
        }

        /// <summary>
        /// Writes every checked file's rows through the session, then closes with OK. On an
        /// exception it logs the error, shows the message and stays open, and files written before
        /// the failure stay written.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                if (_dwgProperties == null || _dwgProperties.Tables[0].Rows.Count == 0)
                {
                    BIMHelper.ShowMessage("");
                    tvFiles.Focus();
                    return;
                }

                // For each checked file, only the rows whose filter matches its path are written.
                // Each row is wrapped in its own single-row set. The same modified flag is passed
                // by ref to every write for that file.
                foreach (TreeNode fileNode in _checkedFiles)
                {
                    // The progress display is disposed at the end of each file, so each file gets
                    // its own progress display.
                    using (new Progress("" + fileNode.Text + ""))
                    {
                        // Reset for each file, so a change flagged for one file never carries into
                        // the next.
                        bool modified = false;
                        string filePath = BIMDesignPanel.Instance.GetFilePath(fileNode);
                        DataRow[] rows = _dwgProperties.Tables[0].Select(string.Format("", filePath));
                        foreach (DataRow row in rows)
                        {
                            DataSet propertyData = BuildPropertyData(row);
                            // Clone copies only the schema, and ImportRow adds the one row. The
                            // session therefore receives a set with the full drawing columns but a
                            // single drawing.
                            DataSet dwgData = _dwgProperties.Clone();
                            dwgData.Tables[0].ImportRow(row);
                            _session.UpdateDwgProperty(filePath, dwgData, propertyData, true, ref modified);
                        }
                    }
                }

                // Kept on top for the message so it appears over the CAD window, then reset before
                // the dialog closes.
                TopMost = true;
                if (ShowOkMsg)
                {
                    BIMHelper.ShowMessage(this.Text + "");
                }
                TopMost = false;
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage("" + ex.Message);
            }
        }

        private void btnCancelSelect_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Shared by both step methods, so exactly one of the two panels is visible afterwards.
        /// </summary>
        private void HideAllPanels()
        {
            pnlDwgInfo.Visible = false;
            grpFiles.Visible = false;
            // Both panels are set to fill, so whichever one is made visible takes the whole client
            // area.
            grpFiles.Dock = DockStyle.Fill;
            pnlDwgInfo.Dock = DockStyle.Fill;
        }

        /// <summary>
        /// Also used by Previous. It does not clear the loaded drawing data, which stays until the
        /// next Next replaces it.
        /// </summary>
        public void ShowSelectFiles()
        {
            HideAllPanels();
            grpFiles.Visible = true;
            // Both steps use the same size, so moving between them does not resize the window.
            SetFormSize(1000, 550);
            Activate();
        }

        public void ShowDwgInfoPanel()
        {
            HideAllPanels();
            pnlDwgInfo.Visible = true;
            SetFormSize(1000, 550);
            Activate();
        }

        /// <summary>
        /// Opens each file and merges its properties and attributes. It returns false only when a
        /// file is still missing after a download attempt, or when its properties cannot be read
        /// while the file exists. A file that fails to open is skipped silently. It can return true
        /// with both sets null.
        /// </summary>
        private bool LoadDwgProperties(List<TreeNode> fileNodes, out DataSet properties, out DataSet attributes)
        {
            // Both out values start as null, so a failed load also clears whatever the caller held
            // before.
            properties = null;
            attributes = null;
            try
            {
                // Turned back on in the finally block, including on the early returns.
                BIMHelper.EnableCheckExtRefFiles(false);
                BIMFile bimFile = new BIMFile(this.Text);
                // Files are processed in tree order. The first missing or unreadable file ends the
                // whole load with false, and files processed before it are not merged into the
                // caller's fields.
                foreach (TreeNode fileNode in fileNodes)
                {
                    DataSet fileProperties = null;
                    DataSet fileAttributes = null;
                    string filePath = BIMDesignPanel.Instance.GetFilePath(fileNode);
                    if (!File.Exists(filePath))
                    {
                        // A download is tried only when the file is not on disk. The second check
                        // decides whether the download worked.
                        bimFile.DownloadDwgFile(filePath);
                    }
                    if (!File.Exists(filePath))
                    {
                        BIMHelper.ShowMessage("" + fileNode.Text + "");
                        return false;
                    }

                    try
                    {
                        _cadKit.OpenDocument(filePath);
                    }
                    catch
                    {
                        continue;
                    }

                    // If only one of the two sets comes back null, the same branch applies and the
                    // other set is discarded.
                    _cadKit.GetDwgProperty(true, filePath, true, null, false, out fileProperties, out fileAttributes);
                    // If the file disappeared during the read, the file is skipped instead of
                    // stopping the whole load.
                    if (fileProperties == null || fileAttributes == null)
                    {
                        TopMost = false;
                        if (File.Exists(filePath))
                        {
                            BIMHelper.ShowMessage("" + fileNode.Text + "");
                            return false;
                        }
                    }
                    else
                    {
                        // Numbers are reset and rows sorted within each file before merging.
                        // ImportRow appends, so the merged table lists rows file by file in load
                        // order.
                        SYNEVAN.FenraDex.CADExt.CadUtility.ResetDrawingNos(fileProperties);
                        BIMHelper.SortByDisplayPosition(fileProperties.Tables[0], true, true);
                        // The first readable file's sets become the accumulators. ImportRow copies
                        // only the columns whose names match, so extra columns in later files are
                        // dropped.
                        if (properties == null)
                        {
                            properties = fileProperties;
                            attributes = fileAttributes;
                        }
                        else
                        {
                            foreach (DataRow row in fileProperties.Tables[0].Rows)
                            {
                                properties.Tables[0].ImportRow(row);
                            }
                            foreach (DataRow row in fileAttributes.Tables[0].Rows)
                            {
                                attributes.Tables[0].ImportRow(row);
                            }
                        }
                    }
                }

                // The check column is added after merging so that every row from every file starts
                // out checked.
                if (properties != null)
                {
                    properties.Tables[0].Columns.Add("", typeof(bool));
                    foreach (DataRow row in properties.Tables[0].Rows)
                    {
                        row[""] = true;
                    }
                }
                // Returns true even when every file failed to open. The sets are then null and
                // InitDwgInfoGrid returns without building the grid.
                return true;
            }
            finally
            {
                BIMHelper.EnableCheckExtRefFiles(true);
            }
        }

        /// <summary>
        /// Moves from file selection to the property grid. It collects the checked files, loads and
        /// merges their data, and builds the grid. Any exception is logged, a message is shown, and
        /// the dialog stays on its current step.
        /// </summary>
        private void btnNext_Click(object sender, EventArgs e)
        {
            try
            {
                try
                {
                    // Cleared first because GetCheckedFiles appends through the ref argument.
                    _checkedFiles.Clear();
                    BIMHelper.GetCheckedFiles(tvFiles, null, ref _checkedFiles);
                    if (_checkedFiles.Count == 0)
                    {
                        BIMHelper.ShowMessage("");
                        return;
                    }

                    // Writes straight into the fields, so a failed load leaves _dwgProperties null
                    // and btnOK then refuses to run.
                    bool loaded = LoadDwgProperties(_checkedFiles, out _dwgProperties, out _dwgAttributes);
                    if (!loaded)
                    {
                        return;
                    }

                    // The panel is shown before the grid is built so the grid is laid out at its
                    // final size.
                    ShowDwgInfoPanel();
                    // AutoGenerateColumns is turned off before binding, so only columns added on
                    // purpose appear. Otherwise every data column, including the extName
                    // companions and the lookup column, would get a grid column.
                    BIMHelper.InitDataGridView(dgvDwgInfo);
                    dgvDwgInfo.AutoGenerateColumns = false;
                    InitDwgInfoGrid(dgvDwgInfo, _dwgProperties, _dwgAttributes);
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                    BIMHelper.ShowMessage("");
                }
            }
            finally
            {
                // Always reset, since the load path can raise TopMost while showing messages.
                TopMost = false;
            }
        }

        /// <summary>
        /// Sets the check column on every merged row. The grid shows the change through its
        /// DefaultView binding.
        /// </summary>
        private void tsbSelectAll_Click(object sender, EventArgs e)
        {
            if (_dwgProperties != null)
            {
                foreach (DataRow row in _dwgProperties.Tables[0].Rows)
                {
                    row[""] = true;
                }
            }
        }

        /// <summary>
        /// Relies on LoadDwgProperties having given every row a bool in the check column. A DBNull
        /// there would make Convert.ToBoolean throw.
        /// </summary>
        private void tsbInvert_Click(object sender, EventArgs e)
        {
            if (_dwgProperties != null)
            {
                foreach (DataRow row in _dwgProperties.Tables[0].Rows)
                {
                    // Flips each row's check value. Convert.ToBoolean reads both bool and string
                    // values.
                    row[""] = !Convert.ToBoolean(row[""]);
                }
            }
        }

        /// <summary>
        /// Returns to the file tree and keeps the loaded data. The next Next reloads everything
        /// from the checked files.
        /// </summary>
        private void btnPrevious_Click(object sender, EventArgs e)
        {
            ShowSelectFiles();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Overwrites grid values with the template defaults after the user confirms. It writes to
        /// the shared rows, so the next OK saves the defaults.
        /// </summary>
        private void btnRestoreDefaults_Click(object sender, EventArgs e)
        {
            if (_templateProperties == null || _dwgProperties == null)
            {
                return;
            }

            DialogResult answer = BIMHelper.ShowQuestion("", MessageBoxButtons.OKCancel);
            if (answer == DialogResult.Cancel)
            {
                return;
            }

            // Template rows are applied in order. If two rows name the same property, the later
            // one wins.
            foreach (DataRow template in _templateProperties.Tables[0].Rows)
            {
                string propertyName = template[""].ToString();
                string extName = propertyName + "";
                // A template entry is restored only when both the value column and its extName
                // column exist. This means only properties of the paired type are affected.
                if (!_dwgProperties.Tables[0].Columns.Contains(propertyName) || !_dwgProperties.Tables[0].Columns.Contains(extName))
                {
                    continue;
                }

                // The default is written to every row, checked or not.
                foreach (DataRow row in _dwgProperties.Tables[0].Rows)
                {
                    row[propertyName] = template[""];
                    row[extName] = template[""];
                }
                // Runs once per restored property, so the grid redraws after each property's
                // values are replaced.
                dgvDwgInfo.Refresh();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The kit serves both as the CAD document handler and as the session used for writes. The
        /// tree is built from the given node, limited to drawing files, and the dialog opens on the
        /// file step.
        /// </summary>
        public FrmBatchUpdateDwg(AutoCADKit kit, TreeNode selectedNode)
        {
            InitializeComponent();
            _cadKit = kit;
            _session = kit;
            _selectedNode = selectedNode;
            TreeNode newSelectedNode;
            BIMHelper.CreateBySelectedNode(tvFiles, selectedNode, false, true, false, ".dwg", out newSelectedNode);
            ShowSelectFiles();
        }

        /// <summary>
        /// Lays out both steps. Only the file group is visible at first, the restore button is
        /// hidden, and the checkbox column and three info columns are frozen. Property columns are
        /// added after these at run time, and SetFormSize later replaces the client size set here.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle headerStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle cellStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle rowHeaderStyle = new DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmBatchUpdateDwg));
            this.pnlButtons = new Panel();
            this.btnRestoreDefaults = new Button();
            this.btnCancel = new Button();
            this.btnPrevious = new Button();
            this.btnOK = new Button();
            this.grpFiles = new GroupBox();
            this.tvFiles = new TreeView();
            this.pnlFileButtons = new Panel();
            this.btnNext = new Button();
            this.btnCancelSelect = new Button();
            this.pnlDwgInfo = new Panel();
            this.grpDwgInfo = new GroupBox();
            this.dgvDwgInfo = new DataGridView();
            this.colChecked = new DataGridViewCheckBoxColumn();
            this.colInfo1 = new DataGridViewTextBoxColumn();
            this.colInfo2 = new DataGridViewTextBoxColumn();
            this.colInfo3 = new DataGridViewTextBoxColumn();
            this.toolStrip = new ToolStrip();
            this.tsbSelectAll = new ToolStripButton();
            this.tsbInvert = new ToolStripButton();
            this.pnlButtons.SuspendLayout();
            this.grpFiles.SuspendLayout();
            this.pnlFileButtons.SuspendLayout();
            this.pnlDwgInfo.SuspendLayout();
            this.grpDwgInfo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)this.dgvDwgInfo).BeginInit();
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlButtons
            // 
            this.pnlButtons.Controls.Add(this.btnRestoreDefaults);
            this.pnlButtons.Controls.Add(this.btnCancel);
            this.pnlButtons.Controls.Add(this.btnPrevious);
            this.pnlButtons.Controls.Add(this.btnOK);
            this.pnlButtons.Dock = DockStyle.Bottom;
            this.pnlButtons.ImeMode = ImeMode.On;
            this.pnlButtons.Location = new Point(0, 552);
            this.pnlButtons.Margin = new Padding(4, 4, 4, 4);
            this.pnlButtons.Name = "";
            this.pnlButtons.Size = new Size(1476, 64);
            this.pnlButtons.TabIndex = 1;
            // 
            // btnRestoreDefaults
            // 
            this.btnRestoreDefaults.FlatAppearance.BorderColor = SystemColors.Control;
            this.btnRestoreDefaults.Location = new Point(212, 12);
            this.btnRestoreDefaults.Margin = new Padding(4, 4, 4, 4);
            this.btnRestoreDefaults.Name = "";
            this.btnRestoreDefaults.Size = new Size(150, 39);
            this.btnRestoreDefaults.TabIndex = 4;
            this.btnRestoreDefaults.Text = "";
            this.btnRestoreDefaults.UseVisualStyleBackColor = true;
            this.btnRestoreDefaults.Visible = false;
            this.btnRestoreDefaults.Click += new EventHandler(this.btnRestoreDefaults_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.FlatAppearance.BorderColor = SystemColors.Control;
            this.btnCancel.Location = new Point(828, 12);
            this.btnCancel.Margin = new Padding(4, 4, 4, 4);
            this.btnCancel.Name = "";
            this.btnCancel.Size = new Size(112, 39);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // btnPrevious
            // 
            this.btnPrevious.FlatAppearance.BorderColor = SystemColors.Control;
            this.btnPrevious.Location = new Point(531, 12);
            this.btnPrevious.Margin = new Padding(4, 4, 4, 4);
            this.btnPrevious.Name = "";
            this.btnPrevious.Size = new Size(112, 39);
            this.btnPrevious.TabIndex = 2;
            this.btnPrevious.Text = "";
            this.btnPrevious.UseVisualStyleBackColor = true;
            this.btnPrevious.Click += new EventHandler(this.btnPrevious_Click);
            // 
            // btnOK
            // 
            this.btnOK.BackColor = Color.CornflowerBlue;
            this.btnOK.FlatAppearance.BorderColor = Color.CornflowerBlue;
            this.btnOK.FlatStyle = FlatStyle.Flat;
            this.btnOK.Font = new Font("", 9f, FontStyle.Bold, GraphicsUnit.Point, 134);
            this.btnOK.ForeColor = Color.White;
            this.btnOK.ImeMode = ImeMode.On;
            this.btnOK.Location = new Point(680, 12);
            this.btnOK.Margin = new Padding(4, 4, 4, 4);
            this.btnOK.Name = "";
            this.btnOK.Size = new Size(112, 39);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "";
            this.btnOK.UseVisualStyleBackColor = false;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // grpFiles
            // 
            this.grpFiles.Controls.Add(this.tvFiles);
            this.grpFiles.Controls.Add(this.pnlFileButtons);
            this.grpFiles.Dock = DockStyle.Top;
            this.grpFiles.Location = new Point(0, 0);
            this.grpFiles.Margin = new Padding(4, 4, 4, 4);
            this.grpFiles.Name = "";
            this.grpFiles.Padding = new Padding(4, 4, 4, 4);
            this.grpFiles.Size = new Size(1476, 150);
            this.grpFiles.TabIndex = 11;
            this.grpFiles.TabStop = false;
            this.grpFiles.Text = "";
            this.grpFiles.Visible = false;
            // 
            // tvFiles
            // 
            this.tvFiles.CheckBoxes = true;
            this.tvFiles.Dock = DockStyle.Fill;
            this.tvFiles.ImeMode = ImeMode.On;
            this.tvFiles.Location = new Point(4, 25);
            this.tvFiles.Margin = new Padding(4, 4, 4, 4);
            this.tvFiles.Name = "";
            this.tvFiles.Size = new Size(1468, 57);
            this.tvFiles.TabIndex = 1;
            // 
            // pnlFileButtons
            // 
            this.pnlFileButtons.Controls.Add(this.btnNext);
            this.pnlFileButtons.Controls.Add(this.btnCancelSelect);
            this.pnlFileButtons.Dock = DockStyle.Bottom;
            this.pnlFileButtons.Location = new Point(4, 82);
            this.pnlFileButtons.Margin = new Padding(4, 4, 4, 4);
            this.pnlFileButtons.Name = "";
            this.pnlFileButtons.Size = new Size(1468, 64);
            this.pnlFileButtons.TabIndex = 2;
            // 
            // btnNext
            // 
            this.btnNext.BackColor = Color.CornflowerBlue;
            this.btnNext.FlatAppearance.BorderColor = Color.CornflowerBlue;
            this.btnNext.FlatStyle = FlatStyle.Flat;
            this.btnNext.Font = new Font("", 9f, FontStyle.Bold, GraphicsUnit.Point, 134);
            this.btnNext.ForeColor = Color.White;
            this.btnNext.Location = new Point(600, 14);
            this.btnNext.Margin = new Padding(4, 4, 4, 4);
            this.btnNext.Name = "";
            this.btnNext.Size = new Size(112, 39);
            this.btnNext.TabIndex = 0;
            this.btnNext.Text = "";
            this.btnNext.UseVisualStyleBackColor = false;
            this.btnNext.Click += new EventHandler(this.btnNext_Click);
            // 
            // btnCancelSelect
            // 
            this.btnCancelSelect.FlatAppearance.BorderColor = SystemColors.Control;
            this.btnCancelSelect.Location = new Point(760, 14);
            this.btnCancelSelect.Margin = new Padding(4, 4, 4, 4);
            this.btnCancelSelect.Name = "";
            this.btnCancelSelect.Size = new Size(112, 39);
            this.btnCancelSelect.TabIndex = 1;
            this.btnCancelSelect.Text = "";
            this.btnCancelSelect.UseVisualStyleBackColor = true;
            this.btnCancelSelect.Click += new EventHandler(this.btnCancelSelect_Click);
            // 
            // pnlDwgInfo
            // 
            this.pnlDwgInfo.Controls.Add(this.grpDwgInfo);
            this.pnlDwgInfo.Controls.Add(this.pnlButtons);
            this.pnlDwgInfo.Dock = DockStyle.Fill;
            this.pnlDwgInfo.Location = new Point(0, 150);
            this.pnlDwgInfo.Margin = new Padding(4, 4, 4, 4);
            this.pnlDwgInfo.Name = "";
            this.pnlDwgInfo.Size = new Size(1476, 616);
            this.pnlDwgInfo.TabIndex = 12;
            // 
            // grpDwgInfo
            // 
            this.grpDwgInfo.Controls.Add(this.dgvDwgInfo);
            this.grpDwgInfo.Controls.Add(this.toolStrip);
            this.grpDwgInfo.Dock = DockStyle.Fill;
            this.grpDwgInfo.Location = new Point(0, 0);
            this.grpDwgInfo.Margin = new Padding(4, 4, 4, 4);
            this.grpDwgInfo.Name = "";
            this.grpDwgInfo.Padding = new Padding(4, 4, 4, 4);
            this.grpDwgInfo.Size = new Size(1476, 552);
            this.grpDwgInfo.TabIndex = 3;
            this.grpDwgInfo.TabStop = false;
            this.grpDwgInfo.Text = "";
            // 
            // dgvDwgInfo
            // 
            this.dgvDwgInfo.AllowUserToAddRows = false;
            this.dgvDwgInfo.AllowUserToDeleteRows = false;
            this.dgvDwgInfo.BorderStyle = BorderStyle.None;
            headerStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            headerStyle.BackColor = SystemColors.Control;
            headerStyle.Font = new Font("", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            headerStyle.ForeColor = SystemColors.WindowText;
            headerStyle.SelectionBackColor = SystemColors.Highlight;
            headerStyle.SelectionForeColor = SystemColors.HighlightText;
            headerStyle.WrapMode = DataGridViewTriState.True;
            this.dgvDwgInfo.ColumnHeadersDefaultCellStyle = headerStyle;
            this.dgvDwgInfo.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvDwgInfo.Columns.AddRange(new DataGridViewColumn[] { this.colChecked, this.colInfo1, this.colInfo2, this.colInfo3 });
            cellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            cellStyle.BackColor = SystemColors.Window;
            cellStyle.Font = new Font("", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            cellStyle.ForeColor = SystemColors.ControlText;
            cellStyle.SelectionBackColor = SystemColors.Highlight;
            cellStyle.SelectionForeColor = SystemColors.HighlightText;
            cellStyle.WrapMode = DataGridViewTriState.False;
            this.dgvDwgInfo.DefaultCellStyle = cellStyle;
            this.dgvDwgInfo.Dock = DockStyle.Fill;
            this.dgvDwgInfo.EditMode = DataGridViewEditMode.EditOnEnter;
            this.dgvDwgInfo.EnableHeadersVisualStyles = false;
            this.dgvDwgInfo.Location = new Point(4, 58);
            this.dgvDwgInfo.Margin = new Padding(4, 4, 4, 4);
            this.dgvDwgInfo.Name = "";
            rowHeaderStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            rowHeaderStyle.BackColor = SystemColors.Control;
            rowHeaderStyle.Font = new Font("", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            rowHeaderStyle.ForeColor = SystemColors.WindowText;
            rowHeaderStyle.SelectionBackColor = SystemColors.Highlight;
            rowHeaderStyle.SelectionForeColor = SystemColors.HighlightText;
            rowHeaderStyle.WrapMode = DataGridViewTriState.True;
            this.dgvDwgInfo.RowHeadersDefaultCellStyle = rowHeaderStyle;
            this.dgvDwgInfo.RowHeadersVisible = false;
            this.dgvDwgInfo.RowHeadersWidth = 20;
            this.dgvDwgInfo.RowTemplate.Height = 23;
            this.dgvDwgInfo.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dgvDwgInfo.Size = new Size(1468, 490);
            this.dgvDwgInfo.TabIndex = 1;
            // 
            // colChecked
            // 
            this.colChecked.DataPropertyName = "";
            this.colChecked.Frozen = true;
            this.colChecked.HeaderText = "";
            this.colChecked.MinimumWidth = 8;
            this.colChecked.Name = "";
            this.colChecked.Width = 50;
            // 
            // colInfo1
            // 
            this.colInfo1.DataPropertyName = "";
            this.colInfo1.Frozen = true;
            this.colInfo1.HeaderText = "";
            this.colInfo1.MinimumWidth = 8;
            this.colInfo1.Name = "";
            this.colInfo1.ReadOnly = true;
            this.colInfo1.Width = 150;
            // 
            // colInfo2
            // 
            this.colInfo2.DataPropertyName = "";
            this.colInfo2.Frozen = true;
            this.colInfo2.HeaderText = "";
            this.colInfo2.MinimumWidth = 8;
            this.colInfo2.Name = "";
            this.colInfo2.Width = 150;
            // 
            // colInfo3
            // 
            this.colInfo3.DataPropertyName = "";
            this.colInfo3.Frozen = true;
            this.colInfo3.HeaderText = "";
            this.colInfo3.MinimumWidth = 8;
            this.colInfo3.Name = "";
            this.colInfo3.Width = 150;
            // 
            // toolStrip
            // 
            this.toolStrip.ImageScalingSize = new Size(24, 24);
            this.toolStrip.ImeMode = ImeMode.On;
            this.toolStrip.Items.AddRange(new ToolStripItem[] { this.tsbSelectAll, this.tsbInvert });
            this.toolStrip.Location = new Point(4, 25);
            this.toolStrip.Name = "";
            this.toolStrip.Padding = new Padding(0, 0, 3, 0);
            this.toolStrip.Size = new Size(1468, 33);
            this.toolStrip.TabIndex = 12;
            this.toolStrip.Text = "";
            // 
            // tsbSelectAll
            // 
            this.tsbSelectAll.ImageTransparentColor = Color.Magenta;
            this.tsbSelectAll.Name = "";
            this.tsbSelectAll.Size = new Size(50, 28);
            this.tsbSelectAll.Text = "";
            this.tsbSelectAll.Click += new EventHandler(this.tsbSelectAll_Click);
            // 
            // tsbInvert
            // 
            this.tsbInvert.ImageTransparentColor = Color.Magenta;
            this.tsbInvert.Name = "";
            this.tsbInvert.Size = new Size(50, 28);
            this.tsbInvert.Text = "";
            this.tsbInvert.Click += new EventHandler(this.tsbInvert_Click);
            // 
            // FrmBatchUpdateDwg
            // 
            this.AutoScaleDimensions = new SizeF(9f, 18f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1476, 766);
            this.Controls.Add(this.pnlDwgInfo);
            this.Controls.Add(this.grpFiles);
            this.Icon = (Icon)resources.GetObject("");
            this.Margin = new Padding(6, 6, 6, 6);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "";
            this.Text = "";
            this.pnlButtons.ResumeLayout(false);
            this.grpFiles.ResumeLayout(false);
            this.pnlFileButtons.ResumeLayout(false);
            this.pnlDwgInfo.ResumeLayout(false);
            this.grpDwgInfo.ResumeLayout(false);
            this.grpDwgInfo.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)this.dgvDwgInfo).EndInit();
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
