/*
 * A dialog that turns one CAD drawing, or a batch of drawings checked in a tree, into output
 * files. There is one output for each selected spec row fetched from the server. Init must run
 * first: it loads the workflow settings that OnLoad uses to arrange the controls, fill the
 * template list, load the spec grid and build per-spec layer tables. On OK, buttonOk_Click
 * validates the input, optionally checks xref depth and converts to T3 asynchronously, then calls
 * SaveAndCloseDocument. That calls SubmitFilesByFileNode once per drawing, and it calls
 * GenerateDocument once per selected spec. The shared state is dsFiles (the spec table),
 * dictLayers (layer tables keyed by spec row), sopWorkflowDatasetIDs, and the oldfilesToP/filesToP
 * pair used to reuse untrimmed copies.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.IO;
using SYNEVAN.FenraDex.CADExt;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 一键开图窗体
    /// </summary>
    public class FrmOneKeyBringup : BaseForm
    {
        /// <summary>
        /// Passed to both server lookups (workflow settings and specs). When true, BindLayerList()
        /// reads no layers from the drawing, the range menu is cancelled, and the per-spec layer
        /// check at OK is skipped.
        /// </summary>
        public bool GetCondition { get; set; }

        /// <summary>
        ///开图事项是否分批开图
        /// </summary>
        public bool Batch { get; set; }

        /// <summary>
        /// True when the constructor received a null path. It gates reading layers from the
        /// drawing, the right-click menu and zooming to ranges.
        /// </summary>
        private bool fromDesignerData;
        /// <summary>
        /// Source drawing path. Single mode uses it for default output names and for range picking
        /// and zooming. The batch loop overwrites it with each node's local path.
        /// </summary>
        private string fromFilePath;
        /// <summary>
        /// Supplied by the caller. It provides the current node, file and catalog ids, the
        /// update-workflow state and task row, and the CAD document operations used throughout.
        /// </summary>
        private AutoCADKit autoCADKit;
        /// <summary>
        /// The spec table shown in gridView1, with added columns flag, other_name, fileExt and
        /// allowRef. Rows whose flag is true are the specs that get submitted.
        /// </summary>
        private DataSet dsFiles;
        /// <summary>
        /// One layer table per spec row of dsFiles, each an independent copy. It is null until
        /// BindLayerList runs, and InitGridSpecsData sets it back to null on every reload.
        /// </summary>
        private Dictionary<DataRow, DataSet> dictLayers;
        /// <summary>
        /// Starts as the kit's current node and is replaced by the out value of
        /// CreateBySelectedNode whenever the tree is rebuilt.
        /// </summary>
        private TreeNode selectedNode;

        /// <summary>
        /// Set when the dialog is hidden for a workflow update. ShowForm then re-shows it only
        /// before a validation message.
        /// </summary>
        private bool fhideBringupForm;

        /// <summary>
        /// 启动模板
        /// </summary>
        private string templateId;
        /// <summary>
        /// Filled by the settings lookup. It is passed to the SOP grid and to CreateDataEntity for
        /// each SOP dataset.
        /// </summary>
        private string drawingTitle;
        /// <summary>
        /// Workflow definition passed to CreateWfInstance once for each cached SOP dataset after
        /// submission.
        /// </summary>
        private string workFlowGuid;
        /// <summary>
        /// Passed by reference to the settings lookup; a non-empty value afterwards makes
        /// GetToOtherSetWorkFlowGuid show it and return false.
        /// </summary>
        private string _error;
        /// <summary>
        /// WFType.Catalog or WFType.File after normalisation. Catalog mode shows and pre-checks the
        /// create-workflow box.
        /// </summary>
        private string xtype;
        /// <summary>
        /// The create-workflow box is enabled only when this is "1".
        /// </summary>
        private string fileDataProcessID;
        /// <summary>
        /// Compared with WFType.File, to decide whether the template list is filled and reloads
        /// specs, and with WFType.Dynamic, to decide whether single mode narrows the dialog.
        /// </summary>
        private string templateType;
        /// <summary>
        /// When non-empty, only the value "true" leaves the create-workflow box checked; any other
        /// value unchecks it.
        /// </summary>
        private string editor;
        /// <summary>
        /// Compared with WFType.File when the SOP grid is built and when its values are checked.
        /// </summary>
        private string workflowType;
        private string drawingConHead;

        /// <summary>
        /// 是否允许选择多条数据
        /// </summary>
        private string multiSelectionPermit;
        /// <summary>
        /// This field and the two after it are passed unchanged to CreateDataEntity when a dataset
        /// entity is created for an SOP value.
        /// </summary>
        private string workNodeTableName;
        private string workNodeProcessID;
        private string workNodeAttr;
        /// <summary>
        /// Default SOP id from configuration after CheckDefaultSOPDataID. A non-empty value shows
        /// the SOP panel, and sopNode_Changed compares against it.
        /// </summary>
        private string sopDataID;

        /// <summary>
        /// Maps an SOP value to the dataset entity created for it. It is filled in GenerateDocument
        /// and read when starting workflows.
        /// </summary>
        private Dictionary<string, string> sopWorkflowDatasetIDs = new Dictionary<string, string>();
        /// <summary>
        /// Path of the first untrimmed copy made for the current node. Later identical specs copy
        /// from it.
        /// </summary>
        private string oldfilesToP;
        /// <summary>
        /// Property string computed for the first untrimmed copy of the current node. Later
        /// untrimmed specs reuse it instead of asking the server again.
        /// </summary>
        private string filesToP;
        /// <summary>
        /// Created fresh on every OK click with the dialog caption. It performs the downloads and
        /// uploads during submission.
        /// </summary>
        private BIMFile bimFile;

        /// <summary>
        /// Designer container released in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private Panel panelBottom;
        private Button btnReturn;
        private Button buttonOk;
        private Panel panelMain;
        private DevExpress.XtraGrid.GridControl gridControl3;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView2;
        private DevExpress.XtraGrid.GridControl gridControl1;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView1;
        private CheckBox chkFilesAll;
        private CheckBox chkCreateWF;
        /// <summary>
        /// When checked, output is per-spec layer extraction: the layer grid is shown, each spec
        /// needs selected layers, and unselected layers are removed from T3 copies.
        /// </summary>
        private RadioButton rBtnWholeGraph;
        /// <summary>
        /// Whole-drawing mode, checked by default in the designer. It forces the source upload
        /// check in DownloadAndCheckFileVersion and makes CheckAndGetPropStr fetch a property
        /// string.
        /// </summary>
        private RadioButton rBtnWholeGraphAll;
        private DevExpress.XtraGrid.Columns.GridColumn colFlag;
        private DevExpress.XtraGrid.Columns.GridColumn colFileExt;
        private DevExpress.XtraGrid.Columns.GridColumn colCshText;
        private DevExpress.XtraGrid.Columns.GridColumn colLayerFlag;
        private DevExpress.XtraGrid.Columns.GridColumn colLayerName;
        private DevExpress.XtraGrid.Columns.GridColumn colLayerProf;
        private TreeView treeViewPanel1;
        private DevExpress.XtraGrid.Columns.GridColumn colEditIcon;
        private ContextMenuStrip RightClickMenu;
        private ToolStripMenuItem mnuSelectRange;
        private ToolStripMenuItem mnuDesignedFile;
        private ToolStripMenuItem mnuClearSelect;
        private Label labelTemplate;
        private ComboBox comboBoxTemplate;
        private Panel panelSOP;
        private Splitter PanelSplitter;
        private GroupBox groupBoxTree;
        private GroupBox groupBox6;
        private GroupBox groupBoxFiles;
        private Panel panel3;
        /// <summary>
        /// Receives dictLayers through SetLayers. In batch mode its TemplateChanged event rebinds
        /// the layer tables.
        /// </summary>
        private UCLayerTemplate mUCLayerTemplate;
        private CheckBox chkKeepRefFile;
        private CheckBox chkLayersAll;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem mnuSelectLayerRule;
        /// <summary>
        /// Index 0 or 1 chooses the message recipients on the publish path. It is visible only
        /// while the create-workflow box is unchecked.
        /// </summary>
        private ComboBox comboSendAndAudit;
        private CheckBox chkUpdateWfFile;
        private Panel panelCenter;
        private Panel panelName;
        private GroupBox groupBoxName;
        /// <summary>
        /// Optional drawing name. When blank, GenerateDocument composes one from the spec's rule,
        /// dataset name and SOP names.
        /// </summary>
        private TextBox txtDsg;
        private CheckBox chkDownload;
        /// <summary>
        /// Hidden by the designer. CheckTssConvert requires it to be visible as well as checked.
        /// </summary>
        private CheckBox tssT3;

        /// <summary>
        /// 检查设置工作流GUID
        /// </summary>
        /// <returns></returns>
        public bool Init()
        {
            // Must be called after construction and before the form loads, because OnLoad reads
            // templateId, xtype and the other fields this fills. A false result means the error
            // text has already been shown.
            if (!GetToOtherSetWorkFlowGuid())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fills every workflow setting field from one lookup keyed by the menu, the GetCondition
        /// flag, the file and the catalog. It then settles the mode and template, and returns false
        /// only when an error text came back.
        /// </summary>
        private bool GetToOtherSetWorkFlowGuid()
        {
            // All setting fields are overwritten through out parameters. _error is passed by
            // reference and only read afterwards, to decide success.
            DataUtility.GetToOrtherSetWorkFlowGuid(autoCADKit.MenuID
                    , this.GetCondition
                    , autoCADKit.FileID, autoCADKit.CatalogID
                    , out templateId, out workFlowGuid, out xtype, out fileDataProcessID
                    , out editor, out workflowType, out drawingConHead
                    , out multiSelectionPermit, out drawingTitle, out workNodeTableName
                    , out workNodeProcessID, out workNodeAttr
                    , ref _error);

            if (!string.IsNullOrEmpty(_error))
            {
                BIMHelper.ShowMessage(_error);
                return false;
            }
            if (string.IsNullOrEmpty(templateId))
            {
                // No template means catalog-level mode. File-level mode clears the template so no
                // SOP panel is used.
                xtype = WFType.Catalog;
            }
            if (xtype == WFType.File)
            {
                this.templateId = null;
            }
            return true;
        }

        /// <summary>
        /// Arranges the controls from the settings Init loaded. OnLoad calls it before InitData and
        /// the spec load, so the SOP panel's visibility and contents are settled before
        /// GetSOPValues reads them.
        /// </summary>
        private void FrmOneKeyBringup_Load()
        {
            // The server-files box appears only in batch mode outside workflow update. Its initial
            // state comes from the configuration value "1".
            if (Batch && !autoCADKit.IsUpdateWfFile)
            {
                this.chkDownload.Show();
                this.chkDownload.BringToFront();
                this.chkDownload.Checked = BIMConfig.GetBIMValue(BIMConfigManager.DOWNLOAD_DIRECTORY) == "1";
                // Called directly to build the tree before the handler is attached.
                chkDownload_CheckedChanged(null, null);
                // Remove before add so the handler is not attached twice when load runs again, as
                // btnOK_Click does.
                this.chkDownload.CheckedChanged -= new EventHandler(chkDownload_CheckedChanged);
                this.chkDownload.CheckedChanged += new EventHandler(chkDownload_CheckedChanged);
            }
            else
            {
                // Other modes build the tree once with the box in its designer state (unchecked),
                // so only local files are listed.
                chkDownload_CheckedChanged(null, null);
            }
            // Batch mode shows the drawing tree, hides the edit and description columns, and
            // listens for layer template changes. Single mode hides the tree.
            if (Batch)
            {
                groupBoxTree.Visible = true;
                gridView1.Columns["editIcon"].Visible = false;
                gridView1.Columns["csh_text"].Visible = false;
                mUCLayerTemplate.TemplateChanged += new EventHandler(ucLayerTemplate_TemplateChanged);
            }
            else
            {
                groupBoxTree.Visible = false;
                gridView1.Columns["editIcon"].Visible = true;
                // The tree is hidden in single mode, so its width is removed from the dialog
                // unless the template type is Dynamic.
                if (this.templateType != WFType.Dynamic)
                {
                    this.Width -= groupBoxTree.Width;
                }
            }
            if (string.IsNullOrEmpty(templateId))
            {
                panelSOP.Visible = false;
                PanelSplitter.Visible = false;
            }
            else
            {
                // The configured default is passed through CheckDefaultSOPDataID. An empty result
                // hides both the SOP panel and its splitter.
                sopDataID = BIMConfig.GetBIMValue(BIMConfigManager.DEFAULT_SOP_ID);
                sopDataID = BIMHelper.CheckDefaultSOPDataID(sopDataID);
                panelSOP.Visible = !string.IsNullOrEmpty(sopDataID);
                PanelSplitter.Visible = !string.IsNullOrEmpty(sopDataID);
                // '&&' binds tighter than '||': the panel shrinks in update mode, or when there is
                // no SOP id and no other task model.
                if (autoCADKit.IsUpdateWfFile || string.IsNullOrEmpty(sopDataID) && !DataService.ExistsOtherTaskModel)
                {
                    // Removes half the panel's height; with the designer height of 270 the dialog
                    // loses 135 pixels.
                    this.Height -= panelSOP.Height / 2;
                }
                else
                {
                    // Builds the SOP grid for the current node's task. sopNode_Changed is its
                    // change callback, so editing SOP values reloads the spec list with the new
                    // values.
                    int taskID2 = BIMHelper.GetTaskId(this.autoCADKit.CurrentNode);
                    BIMHelper.InitSOPVGrid(sopDataID, this.autoCADKit.CatalogID, panelSOP
                        , taskID2, true,
                        this.drawingTitle, this.workflowType == WFType.File,
                        this.templateId, true, new EventHandler(this.sopNode_Changed));
                }
            }
            // The create-workflow box is shown and pre-checked only in catalog mode. It stays
            // clickable only when fileDataProcessID is "1".
            chkCreateWF.Visible = this.xtype == WFType.Catalog;
            chkCreateWF.Checked = this.xtype == WFType.Catalog;
            chkCreateWF.Enabled = this.fileDataProcessID == "1";
            if (!string.IsNullOrEmpty(this.editor))
            {
                chkCreateWF.Checked = this.editor == "true";
            }
            // drawingConHead "1" selects layer extraction; "0" or empty selects whole graph.
            // multiSelectionPermit "1" or empty enables both choices.
            rBtnWholeGraphAll.Checked = this.drawingConHead == "0" || string.IsNullOrEmpty(this.drawingConHead);
            rBtnWholeGraph.Checked = this.drawingConHead == "1";
            rBtnWholeGraph.Enabled = rBtnWholeGraphAll.Enabled = this.multiSelectionPermit == "1" || string.IsNullOrEmpty(this.multiSelectionPermit);
            // The keep-xref box follows the configuration value "True" exactly.
            chkKeepRefFile.Checked = BIMConfig.GetBIMValue(BIMConfigManager.SAVE_FULL_DWG_VERSION) == "True";

            // Centred only after the width and height adjustments above so the final size is used.
            Location = new System.Drawing.Point((Screen.PrimaryScreen.WorkingArea.Width - this.Width) / 2, (Screen.PrimaryScreen.WorkingArea.Height - this.Height) / 2);
            #region 协同设计
            // Update-workflow mode replaces workflow creation with updating the existing
            // workflow's files. Because the create box is hidden, CheckTssData returns false.
            if (autoCADKit.IsUpdateWfFile)
            {
                this.panelSOP.Visible = false;
                this.chkCreateWF.Visible = false;
                this.chkCreateWF.Checked = false;
                this.chkUpdateWfFile.Checked = true;
                // The update box takes the hidden create-workflow box's place.
                this.chkUpdateWfFile.Location = this.chkCreateWF.Location;
                this.chkUpdateWfFile.Visible = true;
            }
            #endregion
            // Called directly because setting Checked above does not fire the event when the value
            // is unchanged.
            chkCreateWF_CheckedChanged(null, null);
        }

        /// <summary>
        /// Reacts only to change events from the panel whose DataID equals sopDataID; events from
        /// other senders, or null, are ignored.
        /// </summary>
        private void sopNode_Changed(object sender, EventArgs e)
        {
            var node = sender as EZGridViewPanel;
            if (node != null && string.Equals(node.DataID, this.sopDataID))
            {
                relaodLayerGrid();
            }
        }

        /// <summary>
        /// Subscribed only in batch mode. It rebinds every spec's layer table from the template's
        /// current layers, then refreshes the layer grid for the focused spec.
        /// </summary>
        private void ucLayerTemplate_TemplateChanged(object sender, EventArgs e)
        {
            var wgLayers = mUCLayerTemplate.CurrLayers;
            BindLayerList(wgLayers);
            showOrHideColumns();
        }

        /// <summary>
        /// Order matters: control setup, then the template list, then the spec load, which reads
        /// both, then layer template initialisation. A MsgException closes the dialog after its
        /// message; other exceptions propagate to the caller.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            try
            {
                base.OnLoad(e);

                FrmOneKeyBringup_Load();

                InitData();

                relaodLayerGrid();

                this.mUCLayerTemplate.Init(2);
            }
            catch (MsgException ex)
            {
                this.Hide();
                BIMHelper.ShowMessage(ex.Message);
                this.Close();
            }
        }

        /// <summary>
        /// Fills the template combo only for the File template type. Failures are logged without a
        /// message, leaving the combo unbound and its SelectedValue null.
        /// </summary>
        private void InitData()
        {
            #region 初始化工作流模板列表
            if (this.templateType != WFType.File)
            {
                return;
            }
            try
            {
                ParameterBuilder parameter = new ParameterBuilder();
                parameter.AddParameter("catalog_id", this.autoCADKit.CatalogID);
                // Template list for this dialog's catalog, read from the first table of the
                // result.
                DataSet ds = WebService.CallDataSet(DataService.DataServiceUrl, DataService.Svr_SelectTemplateList, parameter);
                DataRow row = ds.Tables[0].NewRow();
                // A row with id -1 is inserted at the top as the first choice. A null selection is
                // also read as -1 later.
                row["id"] = -1;
                ds.Tables[0].Rows.InsertAt(row, 0);
                // SelectedValue is the template id, read by InitGridSpecsData and
                // CreateDWGWorkflowBatchName.
                comboBoxTemplate.ValueMember = "id";
                comboBoxTemplate.DisplayMember = "name";
                comboBoxTemplate.DataSource = ds.Tables[0];
                // The handler is attached after DataSource is set so binding does not trigger a
                // reload.
                comboBoxTemplate.SelectedIndexChanged += new EventHandler(comboBoxTemplate_SelectedIndexChanged);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
            #endregion
        }

        /// <summary>
        /// Reloads the spec list when another template is picked. It is ignored outside the File
        /// template type and when the selection index is -1.
        /// </summary>
        void comboBoxTemplate_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.templateType != WFType.File)
            {
                return;
            }
            if (comboBoxTemplate.SelectedIndex < 0)
            {
                return;
            }
            relaodLayerGrid();
        }

        private void treeViewPanel1_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Only batch update-workflow mode reloads specs for each checked tree node. The merge
            // keeps earlier rows.
            if (Batch && autoCADKit.IsUpdateWfFile)
            {
                // Every checked tree node must carry a DesignNodeTag, because its catalog and file
                // ids are read from it without a null check.
                var dtTag = e.Node.Tag as BIMDesignPanel.DesignNodeTag;
                InitGridSpecsData(dtTag.GetCatalogID(), dtTag.GetFileID());
            }
        }

        /// <summary>
        /// Reloads the specs for the dialog's own catalog and file. It runs on load, on SOP changes
        /// and on template changes.
        /// </summary>
        private void relaodLayerGrid()
        {
            InitGridSpecsData(autoCADKit.CatalogID, autoCADKit.FileID);
        }

        /// <summary>
        /// 初始化规范数据
        /// </summary>
        /// <param name="catalogID"></param>
        /// <param name="fileID"></param>
        private void InitGridSpecsData(int catalogID, int fileID)
        {
            // Fetches spec rows, adds the helper columns, computes default output names, merges
            // the rows into dsFiles, binds them to the grid and sets their flags. It then rebuilds
            // layers through the radio handler. Any exception is logged and shown rather than
            // propagated.
            try
            {
                string fileProperty = null;
                // Clearing the layer dictionary forces rBtnWholeGraph_CheckedChanged (called at
                // the end) to rebuild it for the new spec rows.
                dictLayers = null;
                DataSet dsFilesNext = null;

                object templateIDE = this.comboBoxTemplate.SelectedValue;
                // Only in update-workflow mode is the previous table kept. There, rows from each
                // newly checked tree file are merged in by from_file_dataset_id below. Otherwise
                // the table is rebuilt from scratch.
                this.dsFiles = this.autoCADKit.IsUpdateWfFile ? this.dsFiles : null;

                // A null SelectedValue, from an unbound combo or no selection, gives -1, the same
                // id as the inserted first row.
                int templateID = templateIDE == null ? -1 : System.Convert.ToInt32(templateIDE);
                // Batch leaves names empty because they depend on each drawing.
                string fileName = this.Batch ? "" : Path.GetExtension(fromFilePath);
                string fileNameWithoutExt = this.Batch ? "" : Path.GetFileNameWithoutExtension(fromFilePath);

                string layers = null;

                if (autoCADKit.IsUpdateWfFile)
                {
                    // In update mode the task id is passed in place of the SOP values.
                    layers = BIMHelper.GetTaskId(this.autoCADKit.WfTaskRow).ToString();
                    // The task's existing process files, used further down to decide which specs
                    // start checked.
                    dsFilesNext = DataUtility.GetProcessFiles4(System.Convert.ToInt32(this.autoCADKit.WfTaskRow["task_main_id"]));
                }
                else
                {
                    // SOP values currently entered in the panel; they become the layers argument
                    // of the spec lookup.
                    layers = BIMHelper.GetSOPValues(this.panelSOP);
                }
                DataSet ds = DataUtility.GetOrtherSpecs(
                    this.GetCondition, catalogID, fileID, templateID, layers
                    );
                // A null result shows a message and returns, so the grid keeps its previous
                // binding.
                if (ds == null)
                {
                    BIMHelper.ShowMessage("没有找到算法 " + fileProperty);
                    return;
                }

                // The helper columns are added before the rename loop, so they are uppercased too.
                // DataRow lookups by name are case-insensitive when no two columns differ only by
                // case, so dr["flag"] still resolves.
                ds.Tables[0].Columns.Add("flag", typeof(bool));
                ds.Tables[0].Columns.Add("other_name", typeof(string));
                ds.Tables[0].Columns.Add("fileExt", typeof(string));
                ds.Tables[0].Columns.Add("allowRef", typeof(bool));

                string otherName = null;

                foreach (DataColumn dc in ds.Tables[0].Columns)
                {
                    dc.ColumnName = dc.ColumnName.ToUpper();
                }
                // Grid field names are uppercased to match the renamed table columns so the
                // bindings keep working.
                foreach (DevExpress.XtraGrid.Columns.GridColumn gc in this.gridView1.Columns)
                {
                    gc.FieldName = gc.FieldName.ToUpper();
                }
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    dr["flag"] = false;
                    // Reference files are allowed for XREF rules, or whenever SOP or task values
                    // are present.
                    dr["allowRef"] = dr["rule_desc"].ToString() == "XREF" || !string.IsNullOrEmpty(layers);
                    if (!this.Batch)
                    {
                        // Example: NAMEABBR "A", source "plan.dwg", code "01" gives
                        // "A_plan01.dwg". For a non-DWG extension the prefix is dropped:
                        // "_plan01.t3". In batch mode the name is built per drawing in
                        // GenerateDocument instead.
                        otherName = dr.Table.Columns.Contains(SpecDataCols.NAMEABBR) ? dr[SpecDataCols.NAMEABBR].ToString() : "";

                        if (!fileName.Equals(".DWG", StringComparison.OrdinalIgnoreCase))
                        {
                            otherName = "";
                        }
                        dr["fileExt"] = string.Format("{0}_{1}{2}{3}", otherName, fileNameWithoutExt, dr["code"], fileName);
                    }
                }

                // Without a table to merge into (every load outside update mode, or the first
                // update load), the fetched table replaces dsFiles outright.
                if (dsFiles == null)
                {
                    dsFiles = ds;
                }
                else
                {
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        // A fetched row is imported only when no row with the same
                        // from_file_dataset_id exists yet. Earlier rows therefore keep their flags
                        // and layer choices, and duplicates collapse to the first one loaded.
                        DataRow[] items = dsFiles.Tables[0].Select(string.Format("from_file_dataset_id='{0}'", dr["from_file_dataset_id"]));
                        if (items.Length == 0)
                        {
                            dsFiles.Tables[0].ImportRow(dr);
                        }
                    }
                }

                // Always true here, so the file name column is editable and the select-all box
                // stays enabled.
                var allowEdit = true;

                var colFName = gridView1.Columns["fileExt"];
                colFName.OptionsColumn.AllowEdit = allowEdit;

                // The grid rows are the dsFiles rows themselves. That matters because dictLayers
                // and GetSelectSpecs rely on those same instances.
                gridControl1.DataSource = dsFiles.Tables[0].DefaultView;
                // Outside update mode every spec starts selected. In update mode only specs
                // already linked to the task's process files are pre-checked.
                if (dsFilesNext == null)
                {
                    // CheckedChanged does not fire when the value is already true, so the handler
                    // is called directly to flag every row.
                    chkFilesAll.Checked = true;
                    chkFilesAll_CheckedChanged(this.chkFilesAll, System.EventArgs.Empty);
                }
                else
                {
                    // For example, if the task's files contain only id "A/", row "A/" is checked
                    // and row "B/" unchecked. Rows already in the table are re-evaluated too.
                    foreach (DataRow dr in dsFiles.Tables[0].Rows)
                    {
                        DataRow[] items = dsFilesNext.Tables[0].Select(string.Format("from_file_dataset_id='{0}'", dr["from_file_dataset_id"]));
                        dr["flag"] = items.Length != 0;
                    }
                }
                chkFilesAll.Enabled = allowEdit;

                // The handler acts only when layer extraction is checked. It then rebuilds
                // dictLayers, which was cleared at the start of this method.
                rBtnWholeGraph_CheckedChanged(this.rBtnWholeGraph, System.EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage("初始化数据异常。错误信息：" + ex.Message);
            }
        }

        /// <summary>
        /// Builds dictLayers with one flagged copy of the layer table per spec, then hands it to
        /// the layer template control. It returns without building when ds or dsFiles is null,
        /// leaving dictLayers as it was.
        /// </summary>
        private void BindLayerList(DataSet ds)
        {
            try
            {
                Refresh();

                if (ds == null || dsFiles == null)
                {
                    return;
                }
                // A new dictionary replaces the old one, so entries for spec rows that are no
                // longer listed are dropped.
                dictLayers = new Dictionary<DataRow, DataSet>();

                // Precondition: the table must not already contain a "flag" column. A second Add
                // with the same name throws DuplicateNameException.
                ds.Tables[0].Columns.Add("flag", typeof(bool));

                // Layer columns and the layer grid's field names are both uppercased, as for the
                // spec grid, so the bindings still match.
                foreach (DataColumn dc in ds.Tables[0].Columns)
                {
                    dc.ColumnName = dc.ColumnName.ToUpper();
                }
                foreach (DevExpress.XtraGrid.Columns.GridColumn gc in this.gridView2.Columns)
                {
                    gc.FieldName = gc.FieldName.ToUpper();
                }
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    dr["flag"] = false;
                }

                foreach (DataRow drSpec in dsFiles.Tables[0].Rows)
                {
                    // Each spec gets its own copy of the layer table so its flags are independent.
                    // The dictionary is keyed by DataRow reference, so lookups only succeed with
                    // the same row instances held in dsFiles.
                    DataSet dsLayers = ds.Copy();

                    // Batch mode keeps layers with no discipline or with this spec's discipline,
                    // and pre-selects them. Other layers are collected first and removed
                    // afterwards, since removing rows while enumerating them throws.
                    if (this.Batch)
                    {
                        List<DataRow> deletes = new List<DataRow>();
                        foreach (DataRow dr in dsLayers.Tables[0].Rows)
                        {
                            // The layer's discipline code. For spec discipline "AR", layers coded
                            // "" or "AR" stay and are flagged, while layers coded "ST" are dropped
                            // from that spec's copy.
                            var profCode = dr["other_name"].ToString();
                            if (!string.IsNullOrEmpty(profCode) && profCode != drSpec["other_name"].ToString())
                            {
                                deletes.Add(dr);
                            }
                            else
                            {
                                dr["flag"] = true;
                            }
                        }
                        foreach (DataRow dr in deletes)
                        {
                            dsLayers.Tables[0].Rows.Remove(dr);
                        }
                    }
                    else
                    {
                        // In single mode the spec's rule code picks the preselected layers.
                        string rule_code = drSpec["rule_code"].ToString();
                        // A spec with no rule code selects either all layers or none, following
                        // the whole-graph radio button.
                        if (string.IsNullOrEmpty(rule_code))
                        {
                            foreach (DataRow dr in dsLayers.Tables[0].Rows)
                            {
                                dr["flag"] = rBtnWholeGraphAll.Checked;
                            }
                        }
                        else
                        {
                            // Each comma-separated entry is trimmed, stripped of surrounding
                            // quotes, has inner quotes doubled and is re-quoted. For example,
                            // "WALL, 'AXIS'" becomes 'WALL','AXIS' and the filter reads name in
                            // ('WALL','AXIS').
                            string[] ruleNames = rule_code.Split(',');
                            for (int i = 0; i < ruleNames.Length; i++)
                            {
                                ruleNames[i] = "\'" + ruleNames[i].Trim().Trim('\'').Replace("\'", "\'\'") + "\'";
                            }
                            rule_code = string.Join(",", ruleNames);
                            // Matching rows are flagged and all others stay false. With the
                            // DataTable default, the comparison ignores case.
                            DataRow[] items = dsLayers.Tables[0].Select(string.Format("name in ({0})", rule_code));
                            foreach (DataRow dr in items)
                            {
                                dr["flag"] = true;
                            }
                        }
                    }

                    // Keyed by the dsFiles row instance, so lookups from grid rows find it.
                    dictLayers[drSpec] = dsLayers;
                }

                mUCLayerTemplate.SetLayers(dictLayers, Batch);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage("查询规范层数据异常，错误信息：" + ex.Message);
            }
        }

        /// <summary>
        /// Reads layers from the source drawing only in single mode, for designer data, with a
        /// non-empty readable path. Every other case returns without changing dictLayers.
        /// </summary>
        private void BindLayerList()
        {
            try
            {
                Refresh();

                if (!this.fromDesignerData)
                {
                    return;
                }
                if (this.Batch || this.GetCondition)
                {
                    return;
                }

                if (string.IsNullOrEmpty(this.fromFilePath))
                {
                    return;
                }

                // An unreadable file returns silently with no layer tables built.
                if (!DwgHelper.CheckReadDwgFile(this.fromFilePath, true))
                {
                    return;
                }
                this.autoCADKit.OpenDocument(this.fromFilePath);
                using (new Progress("正在查询图纸应用的图层列表"))
                {
                    // The using disposes this set after binding. The flag column is added to it,
                    // and dictLayers holds independent Copy() results.
                    using (DataSet ds = CadUtility.GetLayers(this.fromFilePath, true, false))
                    {
                        BindLayerList(ds);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage("查询图纸图层数据异常，错误信息：" + ex.Message);
            }
        }

        /// <summary>
        /// 取选中的规范数据
        /// </summary>
        /// <returns></returns>
        private List<DataRow> GetSelectSpecs()
        {
            // Returns the flagged spec rows in table order; dsFiles must already be loaded.
            List<DataRow> list = new List<DataRow>();
            foreach (DataRow dr in dsFiles.Tables[0].Rows)
            {
                if (System.Convert.ToBoolean(dr["flag"]))
                {
                    list.Add(dr);
                }
            }
            return list;
        }

        /// <summary>
        /// 取选中的图层数据
        /// </summary>
        /// <returns></returns>
        private List<DataRow> GetSelectLayers(DataRow drSpec)
        {
            // Returns an empty list when no layer tables exist. OK validation then reports the
            // spec as having no layers.
            List<DataRow> list = new List<DataRow>();
            if (this.dictLayers == null)
            {
                return list;
            }
            // Precondition: drSpec must be a key in dictLayers, or the indexer throws
            // KeyNotFoundException.
            foreach (DataRow dr in this.dictLayers[drSpec].Tables[0].Rows)
            {
                if (System.Convert.ToBoolean(dr["flag"]))
                {
                    list.Add(dr);
                }
            }
            return list;
        }

        /// <summary>
        /// 取选中的所有图层数据
        /// </summary>
        /// <returns></returns>
        private List<DataRow> GetSelectLayers(DataSet ds)
        {
            List<DataRow> list = new List<DataRow>();
            if (ds == null)
            {
                return list;
            }
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                if (System.Convert.ToBoolean(dr["flag"]))
                {
                    list.Add(dr);
                }
            }
            return list;
        }

        /// <summary>
        /// 取选中的规范规则数据
        /// </summary>
        /// <returns></returns>
        private List<string> GetSelectSpecProfCodes(DataRow drSpec)
        {
            // Returns the names of the flagged layers, uppercased. The batch branch of
            // GetNotSelectLayers uses them as the set to keep.
            List<string> list = new List<string>();
            if (this.dictLayers == null)
            {
                return list;
            }

            foreach (DataRow dr in this.dictLayers[drSpec].Tables[0].Rows)
            {
                if (System.Convert.ToBoolean(dr["flag"]))
                {
                    list.Add(dr["name"].ToString().ToUpper());
                }
            }
            return list;
        }


        /// <summary>
        /// 取未选中的图层数据
        /// </summary>
        /// <returns></returns>
        private List<string> GetNotSelectLayers(string filePath, DataRow drSpec)
        {
            List<string> list = new List<string>();
            if (this.dictLayers == null)
            {
                return list;
            }


            // Batch compares the layers actually present in the file against the selected names,
            // both uppercased. For example, file layers {WALL, AXIS} with WALL selected returns
            // [AXIS]. Single mode returns the unflagged rows of the spec.
            if (this.Batch)
            {
                //分批发出图
                List<string> specProfCodes = GetSelectSpecProfCodes(drSpec);
                // Reads the layers present in the file at filePath. GenerateDocument passes its
                // fresh copy, so names come from the copy, not from the layer tables.
                List<string> layers = DwgHelper.GetLayerNames(filePath, string.Empty);
                foreach (string layerName in layers)
                {
                    var name = layerName.ToUpper();
                    if (specProfCodes.Contains(name))
                    {
                        continue;
                    }
                    list.Add(name);
                }
            }
            else
            {
                //单个规范出图
                foreach (DataRow dr in this.dictLayers[drSpec].Tables[0].Rows)
                {
                    if (System.Convert.ToBoolean(dr["flag"]))
                    {
                        continue;
                    }
                    list.Add(dr["name"].ToString().ToUpper());
                }
            }
            return list;
        }

        /// <summary>
        /// Makes sure the local source exists and is current on the server before specs are
        /// generated. It downloads a missing file, which can set fileID; otherwise it strips
        /// E-check layers and saves, then uploads when needed. It returns false only when the layer
        /// removal throws.
        /// </summary>
        private bool DownloadAndCheckFileVersion(string localDwgFilePath, Progress progress, ref int fileID)
        {
            bool flag = false;
            //下载图纸文件
            if (!File.Exists(localDwgFilePath))
            {
                this.bimFile.DownloadDwgFile(localDwgFilePath, ref fileID);
            }
            else
            {
                //移除E校图层
                try
                {
                    // Layer removal is attempted only when the drawing is open in CAD.
                    var docXref = this.autoCADKit.IsDocumentOpen(localDwgFilePath);

                    if (docXref)
                    {
                        flag = ECheckPoint.RemoveECheckLayers(localDwgFilePath, true);
                    }

                }
                catch (Exception ex)
                {
                    // Returns false only when removing the E-check layers throws. The progress
                    // window is disposed before the message so it cannot cover it.
                    progress.Dispose();
                    BIMHelper.ShowMessage("出现未知异常。错误信息：" + ex.Message);
                    return false;
                }
                //保存
                if (!flag)
                {
                    CadUtility.Save(localDwgFilePath);
                }
            }

            // Upload happens only when the file is not yet on the server or whole-graph mode is
            // on. It is skipped if the local file is already the latest version.
            if (fileID <= 0 || this.rBtnWholeGraphAll.Checked)
            {
                //激活图纸
                CadUtility.ActivateDocument(localDwgFilePath);
                // When E-check layers were removed, isNew is forced false so the modified file is
                // always uploaded.
                bool isNew = !flag && BIMHelper.CheckIsLatestVersion(fileID, localDwgFilePath, true);
                // For example, fileID 12 with an unchanged local file skips the upload, while
                // fileID 0 always uploads. The upload can assign a new fileID through the
                // reference.
                if (!(fileID > 0 && isNew))
                {
                    using (new Progress(string.Format("正在录入图纸文件{0}", Path.GetFileName(localDwgFilePath))))
                    {
                        DataSet dsXrefs = null, dsProps = null;

                        string OldFilePath = null;
                        // An open document is saved first so the properties read and the upload
                        // reflect in-memory edits.
                        if (autoCADKit.IsDocumentOpen(localDwgFilePath))
                        {
                            CadUtility.Save(localDwgFilePath);
                        }
                        // Only the returned property string is used; the xref and property sets it
                        // also fills are ignored.
                        string fileProperty = autoCADKit.GetDwgProperty(false, localDwgFilePath, out dsXrefs, out dsProps);
                        this.bimFile.UploadDwgFile(localDwgFilePath, ref fileID, fileProperty, ref OldFilePath);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 检查是否生成3.0文件
        /// </summary>
        private bool CheckTssConvert()
        {
            // Conversion needs all three conditions: the box visible, the box checked and the
            // helper allowing it.
            return this.tssT3.Visible && this.tssT3.Checked && BIMHelper.AllowConvertT3();
        }

        /// <summary>
        /// 是否启动协同流程
        /// </summary>
        private bool CheckTssData()
        {
            // False whenever the box is hidden, which is the case in update-workflow mode and in
            // file mode.
            return this.chkCreateWF.Visible && this.chkCreateWF.Checked;
        }

        /// <summary>
        /// Re-shows the dialog only when SetUpdateWfFileHideBringupForm hid it. In every other case
        /// visibility is left alone.
        /// </summary>
        private void ShowForm()
        {
            if (fhideBringupForm && !this.Visible)
            {
                this.Visible = true;
            }
        }

        /// <summary>
        /// 更新工作流取消图纸页面显示
        /// </summary>
        public void SetUpdateWfFileHideBringupForm()
        {
            // Besides hiding the dialog, the flag makes SaveAndCloseDocument reopen the workflow
            // after a successful submission and suppress the success message.
            this.Visible = false;
            fhideBringupForm = true;
        }

        public void btnOK_Click()
        {
            // Runs the load steps first so the dialog can be submitted without being shown.
            this.OnLoad(EventArgs.Empty);
            buttonOk_Click(this.buttonOk, EventArgs.Empty);
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            try
            {
                // Disabled to block a second submission while one runs; re-enabled in finally.
                this.buttonOk.Enabled = false;
                // Commits any cell still being edited, so flags changed in either grid are in the
                // data rows before they are read.
                BIMHelper.EndEdit(gridView1);
                BIMHelper.EndEdit(gridView2);

                var bd = BIMDesignPanel.Instance;

                List<DataRow> selectSpecs = GetSelectSpecs();
                // A new file helper for each submission, named after the dialog caption.
                bimFile = new BIMFile(this.Text);
                #region 判断验证
                if (selectSpecs.Count == 0)
                {
                    ShowForm();

                    BIMHelper.ShowMessage("请至少选中一张图纸。");
                    return;
                }
                // Batch layer extraction needs the layer dictionary built from a loaded layer
                // template.
                if (Batch && this.rBtnWholeGraph.Checked && (dictLayers == null || dictLayers.Count == 0))
                {
                    ShowForm();
                    BIMHelper.ShowMessage("请至少选中一张图纸。");
                    return;
                }
                // When the required SOP values are missing, the click ends here without re-showing
                // a hidden dialog.
                if ((panelSOP.Visible || BIMConfig.isSOPValueRequired) && CheckTssData() && !string.IsNullOrEmpty(this.sopDataID))
                {
                    //检查成果策划的填写
                    if (!BIMHelper.CheckSopValues(panelSOP, this.workflowType == WFType.File, true))
                    {
                        return;
                    }
                }

                // In layer extraction mode every selected spec needs at least one flagged layer.
                // The first spec without one is named in the message.
                if (!GetCondition && this.rBtnWholeGraph.Checked)
                {
                    foreach (DataRow drSpec in selectSpecs)
                    {
                        List<DataRow> layers = GetSelectLayers(drSpec);
                        if (layers.Count == 0)
                        {
                            ShowForm();
                            BIMHelper.ShowMessage(string.Format("请选择要抽取的【{0}】专业的图层。", drSpec["other_name"]));
                            return;
                        }
                    }
                }
                bool createWF = this.CheckTssData();
                #endregion
                try
                {
                    List<TreeNode> fileNodes = new List<TreeNode>();
                    if (this.Batch)
                    {
                        // Collects the checked file nodes of the tree, starting from its root.
                        BIMHelper.GetCheckedFiles(treeViewPanel1, null, ref fileNodes);
                        if (fileNodes.Count == 0)
                        {
                            ShowForm();
                            BIMHelper.ShowMessage("请至少勾选一个图纸文件。");
                            return;
                        }
                    }
                    else
                    {
                        // Single mode submits only the node the dialog was opened for.
                        fileNodes.Add(this.autoCADKit.CurrentNode);
                    }

                    // The workflow's drawing versions are saved before the existing file links are
                    // deleted below.
                    if (this.autoCADKit.IsUpdateWfFile)
                    {
                        DataUtility.SaveProcessVersions(this.autoCADKit.WfDataEntity);//保存传阅流程的图纸版本号 
                    }

                    // Batch passes -1 so the links are deleted for the whole workflow entity
                    // rather than for one file.
                    if (this.autoCADKit.IsUpdateWfFile)
                    {
                        // Batch passes -1 instead of a single file id.
                        int tmpFileID = this.Batch ? -1 : this.autoCADKit.FileID;

                        DataUtility.DeleteProcessFiles(this.autoCADKit.WfDataEntity, tmpFileID);     //删数据库里相关工作流问题图纸关联
                    }


                    //检查图纸中引用图纸层数
                    if (this.chkKeepRefFile.Visible && this.chkKeepRefFile.Checked)
                    {
                        string projBasePath = bd.PrjNameDirectory;

                        int allowXrefsLevel = BIMConfig.AllowXrefsLevel;
                        if (allowXrefsLevel > 0)
                        {
                            using (Progress progress = new Progress(fileNodes.Count, "正在检查引用文件层级"))
                            {
                                foreach (TreeNode node in fileNodes)
                                {
                                    progress.Next();
                                    string filePath = FrmSelectXrefs.GetFilePath(node);
                                    int refLevels = CadUtility.GetXrefLevels(filePath, projBasePath);

                                    // The +1 counts the drawing itself. With a limit of 3, a
                                    // drawing whose xrefs nest 2 levels deep already triggers the
                                    // question.
                                    if (refLevels + 1 >= allowXrefsLevel)
                                    {
                                        // The progress window is hidden while the question is open
                                        // and shown again afterwards so it does not cover the
                                        // dialog.
                                        progress.Hide();
                                        DialogResult dr = BIMHelper.ShowQuestion(
                                            "图纸【" + node.Text + "】层级大于设定的引用层级：" + allowXrefsLevel.ToString() + "。这样有可能打开图纸时间太久或导致内存溢出。是否继续？", MessageBoxButtons.OKCancel);
                                        if (dr == System.Windows.Forms.DialogResult.Cancel)
                                        {
                                            return;
                                        }
                                        progress.Show();
                                    }
                                }
                            }
                        }
                    }

                    //检查图纸版本号
                    if (!DwgHelper.CheckSubmitFileVersion(fileNodes, this.Text))
                    {
                        return;
                    }

                    //检查图纸引用是否能提交
                    foreach (TreeNode node in fileNodes)
                    {
                        string filePath = bd.GetFilePath(node);
                        if (!BIMHelper.CheckExtRefFiles2(-1, filePath, 2, true))
                        {
                            return;
                        }
                    }

                    //是否生成3.0文件
                    bool convertTssT3 = CheckTssConvert();
                    if (convertTssT3)
                    {
                        DialogResult yesNo = BIMHelper.ShowQuestion("你选择了生成3.0文件,请确认你当前没有进行相应的操作再执行此功能!如果检测到你有其余操作这但操作始终无效,请手动保存正在编辑的文件,然后在保存文档的时候保存为AutoCAD 2010图形(*.dwg)类型.", MessageBoxButtons.OKCancel);
                        if (yesNo == System.Windows.Forms.DialogResult.OK)
                        {
                            // Conversion runs asynchronously, and the documents are submitted from
                            // its completion callback once every file is converted. Activate
                            // brings this dialog back to the front first.
                            ConvertDocuments(fileNodes, new MethodInvoker(delegate
                            {
                                this.Activate();
                                SaveAndCloseDocument(createWF, true, fileNodes, selectSpecs);
                            }));
                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        // Without conversion, submission runs synchronously inside this try, so
                        // its exceptions are caught below.
                        SaveAndCloseDocument(createWF, false, fileNodes, selectSpecs);
                    }
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                    BIMHelper.ShowMessage(this.Text + "出现异常。错误信息：" + ex.Message);
                }
            }
            finally
            {
                this.buttonOk.Enabled = true;

            }
        }

        /// <summary>
        /// Opens every drawing, waits, then converts them one by one. Completed runs after the last
        /// conversion.
        /// </summary>
        private void ConvertDocuments(List<TreeNode> fileNodes, MethodInvoker Completed)//生成成果图纸
        {
            MethodInvoker doComplated = Completed;
            //先打开所有的图纸，这样才能把转换过程完全后台化
            var bd = BIMDesignPanel.Instance;
            // All drawings are opened before any conversion starts so each conversion can run in
            // the background. The 2-second timer lets the opens settle.
            using (Progress progress = new Progress(fileNodes.Count, "正在打开图纸文件"))
            {
                foreach (TreeNode node in fileNodes)
                {
                    progress.Next();
                    string filePath = bd.GetFilePath(node);
                    CadUtility.OpenDocument(filePath);
                }
            }

            // After 2000 ms the conversion chain starts at index 0.
            CadApp.SetTimeout(2000, delegate
            {
                ConverDoc(fileNodes, 0, doComplated);
            });

        }

        private void ConverDoc(List<TreeNode> fileNodes, int convert_index, MethodInvoker Completed)
        {
            // Converts one file at a time: each completion schedules the next index after a
            // 1-second delay. Completed runs exactly once, after the last file, or directly when
            // the list is empty.
            if (convert_index < fileNodes.Count)
            {
                TreeNode node = fileNodes[convert_index];
                var bd = BIMDesignPanel.Instance;
                string filePath = bd.GetFilePath(node);
                // Each drawing is made the active document just before its own conversion starts.
                CadUtility.ActivateDocument(filePath);

                CadUtility.ConvertT3Async(filePath, delegate
                {
                    CadApp.SetTimeout(1000, delegate
                    {
                        ConverDoc(fileNodes, convert_index + 1, Completed);
                    });
                });
            }
            else
            {
                Completed();
            }
        }

        /// <summary>
        /// 生成图纸并关闭窗体
        /// </summary>
        /// <param name="createWF"></param>
        /// <param name="convertTssT3"></param>
        /// <param name="fileNodes"></param>
        /// <param name="selectSpecs"></param>
        private void SaveAndCloseDocument(bool createWF, bool convertTssT3, List<TreeNode> fileNodes, List<DataRow> selectSpecs)
        {
            // flag ends up as the result of the last drawing submitted, and it decides whether the
            // workflow and message steps run.
            bool flag = false;

            string catalogPath = null;
            int oldWfFileID = -1;
            string oldWfInstanceID = null;
            int fileID = -1;
            string fileNameExt = null;
            string error = null;
            System.Text.StringBuilder files = new System.Text.StringBuilder();
            System.Text.StringBuilder fileIDs = new System.Text.StringBuilder();

            var bd = BIMDesignPanel.Instance;

            if (this.Batch)//分批开图
            {
                if (this.autoCADKit.IsUpdateWfFile)
                {
                    // When the user declines, the method returns before Completed and Close, so
                    // the dialog stays open.
                    bool sure_Submit_GetLatest = bd.CheckSubmitAndGetLatestFiles(
                        this.bimFile, fileNodes);
                    if (!sure_Submit_GetLatest)
                    {
                        return;
                    }
                }

                // Progress is counted per drawing in batch mode and per spec in single mode.
                using (Progress progress = new Progress(fileNodes.Count, "正在开图", false))
                {
                    try
                    {
                        // The static flag is set only for the loop and reset in finally, so an
                        // exception cannot leave it set.
                        Progress.s_Disable = true;
                        foreach (TreeNode node in fileNodes)
                        {
                            progress.Next();
                            var dtTag = node.Tag as BIMDesignPanel.DesignNodeTag;
                            //获取 fileID
                            fileID = dtTag.GetFileID();
                            //获取图纸目录结构
                            catalogPath = GetUserCatalog(node);

                            // fromFilePath is switched to each node's local file. DelTempDs uses
                            // it to tell the converted temp copy from the source.
                            this.fromFilePath = fileNameExt = bd.GetFilePath(node);//获取图纸本地存储路径

                            if (convertTssT3)
                            {
                                // With conversion, the specs are generated from the T3 save path,
                                // while the source check still uses the node's own path.
                                fileNameExt = CadUtility.GetT3SavePath(fileNameExt);
                            }

                            flag = SubmitFilesByFileNode(createWF, convertTssT3, node, progress, selectSpecs,
                                fileNameExt, fileID, catalogPath, ref files, ref fileIDs);

                            // Runs for every drawing, successful or not, before the loop decides
                            // whether to stop.
                            DelTempDs(convertTssT3, fileNameExt, this.fromFilePath);
                            // Stops at the first drawing whose submission returned false. That
                            // result comes from its last spec processed, or the spec where the
                            // user chose not to continue.
                            if (!flag)
                            {
                                break;
                            }
                        }
                    }
                    finally
                    {
                        Progress.s_Disable = false;
                    }
                }
            }
            else
            {
                using (Progress progress = new Progress(selectSpecs.Count, "生成D文件"))
                {
                    try
                    {
                        Progress.s_Disable = true;
                        // Single mode uses the kit's current node and file id, and the path given
                        // to the constructor.
                        catalogPath = GetUserCatalog(this.autoCADKit.CurrentNode);
                        fileID = this.autoCADKit.FileID;
                        fileNameExt = this.fromFilePath;


                        if (convertTssT3)
                        {
                            fileNameExt = CadUtility.GetT3SavePath(fileNameExt);
                        }

                        flag = SubmitFilesByFileNode(createWF, convertTssT3, this.autoCADKit.CurrentNode, progress, selectSpecs, fileNameExt, fileID, catalogPath, ref files, ref fileIDs);

                        DelTempDs(convertTssT3, fileNameExt, this.fromFilePath);
                    }
                    finally
                    {
                        Progress.s_Disable = false;
                    }
                }
            }

            // These follow-up steps need the last submission result to be true.
            if (flag)
            {
                if (createWF)
                {
                    if (oldWfFileID > 0)
                    {
                        if (BIMConfig.IsCoopFlowNoShowForm)
                        {
                            FlowService.OpenSendWorkItem(oldWfFileID, 1, true, false);
                        }
                        else
                        {
                            FlowService.OpenWorkflowItem(oldWfInstanceID, oldWfFileID, false, true);
                        }
                    }
                    else
                    {
                        // Starts one workflow for each dataset entity cached by GenerateDocument.
                        // With no cached entries no workflow is started and nothing is shown.
                        foreach (string instanceGuid in sopWorkflowDatasetIDs.Keys)
                        {
                            string datasetID = sopWorkflowDatasetIDs[instanceGuid];
                            using (Progress progress = new Progress("正在启动协同流程"))
                            {
                                flag = FlowService.CreateWfInstance(
                                        workFlowGuid, datasetID,
                                        out oldWfFileID, out oldWfInstanceID, out error);
                                if (flag)
                                {
                                    if (BIMConfig.IsCoopFlowNoShowForm)
                                    {
                                        // The progress window is disposed before the send form
                                        // opens so it does not stay on top.
                                        progress.Dispose();
                                        FlowService.OpenSendWorkItem(oldWfFileID, 1, true, false);
                                    }
                                    else
                                    {
                                        FlowService.OpenWorkflowItem(oldWfInstanceID, oldWfFileID, false, true);
                                    }
                                }
                                else
                                {
                                    // A failed start shows its error and the loop continues with
                                    // the next entry.
                                    progress.Dispose();
                                    BIMHelper.ShowMessage(error);
                                }
                            }

                        }
                    }
                }
                else
                {
                    // Remembers the recipient choice as the default for next time.
                    BIMSetting.SetSetting(BIMConstants.Setting.DefaultSubmitTo, comboSendAndAudit.SelectedIndex.ToString());
                    // '&&' binds tighter than '||': this reopens the workflow when the update box
                    // applies and is checked, or whenever the form was hidden by
                    // SetUpdateWfFileHideBringupForm.
                    if (autoCADKit.IsUpdateWfFile && this.chkUpdateWfFile.Visible && this.chkUpdateWfFile.Checked || fhideBringupForm)
                    {
                        // The task id and workflow id come from the kit's task row.
                        int taskId = System.Convert.ToInt32(autoCADKit.WfTaskRow[DataUtility.col_task_id]);
                        string workflowID = autoCADKit.WfTaskRow[DataUtility.col_workflow_id].ToString();
                        //重新打开工作流
                        if (BIMConfig.IsCoopFlowNoShowForm)
                        {
                            FlowService.OpenSendWorkItem(taskId, 1, false, true);
                        }
                        else
                        {
                            FlowService.OpenWorkflowItem(workflowID, taskId, false);
                        }
                    }
                    else
                    {
                        // The success text depends on update mode and is skipped when the dialog
                        // was hidden for a workflow update.
                        if (!fhideBringupForm)
                        {
                            BIMHelper.ShowMessage(autoCADKit.IsUpdateWfFile ? "更新关联文件成功。" : "开图成功。");
                        }
                    }
                }
            }

            // Runs whether or not submission succeeded, then closes the dialog with OK.
            if (autoCADKit.Completed != null)
            {
                autoCADKit.Completed();
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// 删除转换生成的临时文件
        /// </summary>
        /// <param name="convertTssT3"></param>
        /// <param name="fileNameExt"></param>
        /// <param name="filePath"></param>
        private void DelTempDs(bool convertTssT3, string fileNameExt, string filePath)
        {
            // The temp T3 copy is deleted only when it is a different file from the source, so the
            // source is never removed.
            if (convertTssT3 && fileNameExt!=filePath)
            {
                // The converted file is closed in CAD before it is deleted.
                CadUtility.Close(fileNameExt);
                FileService.DeleteFile(fileNameExt);
            }
        }

        /// <summary>
        ///获取工作流批量生成的名称
        /// </summary>
        private string CreateDWGWorkflowBatchName()
        {
            // Returns the selected template id as text when the combo is visible and has a
            // selection, otherwise null.
            string workflowName = null;
            if (this.comboBoxTemplate.Visible)
            {
                if (this.comboBoxTemplate.SelectedValue != null)
                {
                    workflowName = this.comboBoxTemplate.SelectedValue.ToString();
                }
            }

            return workflowName;
        }

        #region 按不同节点构造目录结构
        /// <summary>
        /// 获取用户选择的目录
        /// </summary>
        /// <param name="fileNode"></param>
        /// <returns></returns>
        public static string GetUserCatalog(TreeNode fileNode)
        {
            // Walks up the tree until the first ancestor that has a catalog node type, prefixing
            // each name. For example, Root(typed)/A/B/file gives "A/B/". Every ancestor visited
            // must carry a DesignNodeTag.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            TreeNode parent = fileNode.Parent;
            //生成目录结构
            while (parent != null)
            {
                var parentTag = parent.Tag as BIMDesignPanel.DesignNodeTag;
                string type = parentTag.GetCatalogNodeType();
                if (!string.IsNullOrEmpty(type))
                {
                    break;
                }
                // Inserting the slash and then the name at position 0 prepends "name/". For
                // ancestors B then A, the text grows from "B/" to "A/B/".
                sb.Insert(0, "/");
                sb.Insert(0, parent.Text);
                parent = parent.Parent;
            }
            return sb.ToString();
        }
        #endregion

        /// <summary>
        /// 根据文件目录内容提交图纸文件
        /// </summary>
        private bool SubmitFilesByFileNode(bool createWF, bool convertTssT3, TreeNode node,
            Progress progress, List<DataRow> selectSpecs, string localDwgFilePath,
            int fileID, string catalogPath, ref System.Text.StringBuilder files, ref System.Text.StringBuilder fileIDs)
        {
            // Checks the node's source file once, then generates one output per selected spec.
            // After a failure the user can continue or stop.
            bool flag = false;

            int cadFileID = 0;
            int taskId = 0, projectID = 0;
            string message = null;
            // Reset per node so an untrimmed copy made for a previous drawing is never reused for
            // this one.
            this.oldfilesToP = null;

            var bd = BIMDesignPanel.Instance;
            TreeNode parent = node.Parent;
            DialogResult result = DialogResult.Yes;
            // Shared by all specs of this node so GenerateDocument can skip specs whose target
            // directory is already done.
            List<string> filesBaseFolderAddFilter = new List<string>();   //记录已经处理的提交目录，避免重复提交
            // Task and project ids are taken from the node's parent and passed to every spec's
            // generation.
            BIMHelper.GetTaskId(parent, out taskId, out projectID);


            //打开图纸文件
            string localDwgFilePathNext = bd.GetFilePath(node);
            if (!this.DownloadAndCheckFileVersion(localDwgFilePathNext,
                 progress, ref fileID))
            {
                // A failed check returns false before any spec is processed, which stops the batch
                // loop.
                return false;
            }

            foreach (DataRow specRow in selectSpecs)
            {
                // Reset for each spec because GenerateDocument can return true without uploading
                // anything.
                cadFileID = 0;
                progress.Next();
                flag = GenerateDocument(createWF, convertTssT3, taskId, projectID, progress,
                    specRow, node, localDwgFilePath, fileID, catalogPath,
                    ref cadFileID, ref filesBaseFolderAddFilter, ref message);

                if (!flag)
                {
                    progress.Hide();
                    message = string.Format("图纸【{0}】{1}失败：{2}\r\n是否继续？", node.Text, this.Text, message);
                    // message is overwritten with the composed question, so the next failure
                    // reports only its own error.
                    result = BIMHelper.ShowQuestion(message);
                    progress.Show();
                    if (result != DialogResult.Yes)
                    {
                        // Answering anything but Yes stops the remaining specs with flag false.
                        // Continuing lets a later spec's result decide the return value.
                        break;
                    }
                }
                // files and fileIDs get entries only for specs that were actually uploaded, so the
                // two comma lists stay aligned.
                if (cadFileID > 0)
                {
                    if (fileIDs.Length > 0)
                    {
                        fileIDs.Append(",");
                    }
                    fileIDs.Append(cadFileID.ToString());
                    if (files.Length > 0)
                    {
                        files.Append(",");
                    }
                    files.Append(specRow["fileExt"].ToString());
                }
            }
            // The result is that of the last spec processed.
            return flag;
        }

        /// <summary>
        /// 检查CAD图纸的外部参照
        /// </summary>
        public static void CheckXrefFiles(string prjNameDirectory, int fileid, string fromFilePath, string saveFilePath, bool autoSave, bool isKeepRefFile)
        {
            bool flag = false;
            // If the source is open in CAD, xrefs are assumed present. Otherwise the server is
            // asked whether the file has any references.
            bool isOpen = CadUtility.IsDocumentOpen(fromFilePath);
            if (isOpen)
            {
                flag = true;
            }
            else
            {
                DataSet dsXrefReferences = DataUtility.GetXrefReferences(fileid, fromFilePath, prjNameDirectory);
                flag = dsXrefReferences.Tables[0].Rows.Count > 0;
            }
            if (flag)
            {
                // With keep-xref on, the copy's xref paths are updated; otherwise its external
                // references are deleted. Either way autoSave is passed through.
                if (isKeepRefFile)
                {
                    CadUtility.CheckAndUpdateXRefPaths(saveFilePath, autoSave);
                }
                else
                {
                    //删除外部参照
                    CadUtility.DeleteExtRefs(saveFilePath, autoSave);
                }
            }

        }

        /// <summary>
        /// Layer-level extraction yields no property string; whole-graph mode fetches the source
        /// file's properties from the server. The two flags come from mutually exclusive radio
        /// buttons.
        /// </summary>
        public static string CheckAndGetPropStr(string saveFilePath, int fromFileID, bool isLayerLevel, bool isFileLevel)
        {
            string lastProperty = null;
            string reason = null;
            if (isLayerLevel)
            {
                lastProperty = null;
            }

            if (isFileLevel)
            {

                // The reason is filled by reference but not returned.
                lastProperty = DataUtility.GetPropertyInfo(fromFileID, ref reason);
            }

            return lastProperty;
        }

        /// <summary>
        /// 生成设计输出文件
        /// </summary>
        private bool GenerateDocument(bool createWF, bool convertTssT3, int taskId, int projectID, Progress progress,
            DataRow specRecord, TreeNode node, string localSrcCADfilePath, int fileID, string catalogPath,
            ref int cadFileID, ref List<string> projBasePathFilter, ref string message)
        {
            // Builds the spec's target path, copies the source there, trims it for T3, uploads it,
            // then links the result to workflow records or publishes it. Returns true for a
            // successful upload or for a skipped duplicate directory, false when the upload fails.
            cadFileID = 0;
            int oldFileID = -1;
            bool isOpen = false;
            string NewFileName = null;
            string filesToPPaths = null;
            string file_prof_code = null;
            string NewFileProperty = null;

            var bd = BIMDesignPanel.Instance;
            // Dataset id, discipline, suffix and stored file name are read from the spec row as
            // text.
            string fDataProcessID = specRecord["from_file_dataset_id"].ToString();
            string othername = specRecord["other_name"].ToString();
            string suffix = specRecord["base_suffix"].ToString();
            string fileExt = specRecord[DataUtility.col_file_ext].ToString();
            // The extension of the node text decides both the name prefix and whether trimming
            // runs.
            string localDwgUrlExt = Path.GetExtension(node.Text);
            // A null filter list is replaced, so the duplicate check still works.
            if (projBasePathFilter == null)
            {
                projBasePathFilter = new List<string>();
            }

            // Results are linked to workflow records when a workflow is created or updated.
            // Otherwise they are published as shared files and recipients are messaged.
            bool doKeepRef = createWF || this.autoCADKit.IsUpdateWfFile;
            string refOldPath = bd.PrjNameDirectory;
            string newFileBaseFolder = bd.LocalInitDirectory;
            string localPrjNameDirectory = bd.LocalPrjNameDirectory;

            // The catalog path is appended unless the id already ends with it, ignoring case. For
            // example, "X" with catalog "A/B/" gives "XA/B/".
            if (!string.IsNullOrEmpty(catalogPath) && !fDataProcessID.ToUpper().EndsWith(catalogPath.ToUpper()))
            {
                fDataProcessID = fDataProcessID + catalogPath;
            }


            // Without a stored file name, one is built as in single-mode loading. For example,
            // node "floor.T3" with code "02" drops the prefix and gives "_floor02.T3".
            if (string.IsNullOrEmpty(fileExt))
            {
                fileExt = Path.GetFileNameWithoutExtension(node.Text);
                file_prof_code = specRecord.Table.Columns.Contains(SpecDataCols.NAMEABBR) ? specRecord[SpecDataCols.NAMEABBR].ToString() : "";
                if (!localDwgUrlExt.Equals(".DWG", StringComparison.OrdinalIgnoreCase))
                {
                    file_prof_code = "";
                }
                fileExt = string.Format("{0}_{1}{2}{3}", file_prof_code, fileExt, specRecord["code"], localDwgUrlExt);
            }

            bool needT3 = localDwgUrlExt.Equals(".T3", StringComparison.OrdinalIgnoreCase);
            // For example, suffix "D" becomes "D/", and "D/" is unchanged.
            if (!suffix.EndsWith("/"))
            {
                suffix = suffix + "/";
            }
            // Inserts the normalised suffix right after the first othername.Length characters. For
            // example, othername "AR", id "ARPlans/" and suffix "D" give "ARD/Plans/". The id must
            // be at least that long, or Insert throws ArgumentOutOfRangeException.
            string fileDataset = fDataProcessID.Insert(othername.Length, suffix);

            // Duplicate check on the target directory: each directory is handled once per node. A
            // later spec that maps to the same directory returns true without copying or
            // uploading, and its cadFileID stays 0.
            NewFileProperty = Path.Combine(localPrjNameDirectory, fDataProcessID);

            if (projBasePathFilter.Contains(NewFileProperty))
            {
                return true;
            }
            projBasePathFilter.Add(NewFileProperty);

            // The file goes under the local project directory at the dataset id plus the file
            // name, and its folder is created first.
            NewFileProperty = Path.Combine(localPrjNameDirectory, BIMHelper.CheckFileFullPath(fDataProcessID + "\\" + fileExt));
            BIMHelper.CreateDirectory(Path.GetDirectoryName(NewFileProperty));
            //如果CAD已经打开此文件，则先关闭它
            isOpen = this.autoCADKit.IsDocumentOpen(NewFileProperty);
            // A target already open in CAD is closed before the copy overwrites it.
            if (isOpen)
            {
                this.autoCADKit.Close(NewFileProperty);
            }

            FileService.ShowFile(NewFileProperty);

            FileService.CheckAndCreateAbk(NewFileProperty);

            // The source overwrites any existing target file.
            FileService.CopyFile(localSrcCADfilePath, NewFileProperty, true);


            bool reMoveFlag = false;
            string entity_ids = specRecord["entity_ids"].ToString();
            // entity_ids holds the serialised ranges written by range picking; an empty value is
            // parsed as the spec's range list.
            List<DwgExtents> lst_extents = DwgExtents.Parse(entity_ids);
            List<long> lst_entityID = new List<long>();
            // The description is read only when the spec table has that column; otherwise null is
            // passed on.
            string description = specRecord.Table.Columns.Contains("description") ? specRecord["description"].ToString() : null;

            // Range and layer trimming only runs when the tree node's extension is .T3. Any other
            // file is uploaded as a plain copy with no property string.
            if (needT3)
            {
                #region 按范围和图层裁切
                foreach (DwgExtents d in lst_extents)
                {
                    // Entity ids are collected from the source drawing but deleted from the fresh
                    // copy made just above. This relies on the copy holding the same entities as
                    // the source.
                    this.autoCADKit.GetInsideEntity(localSrcCADfilePath, d.StartPoint, d.EndPoint, ref lst_entityID);
                }
                if (lst_entityID.Count > 0)
                {
                    // The non-short-circuit '|' makes DeleteEntity always run. reMoveFlag then
                    // records whether any removal happened so far.
                    reMoveFlag = autoCADKit.DeleteEntity(NewFileProperty, lst_entityID, true) | reMoveFlag;
                }

                if (this.rBtnWholeGraph.Checked)
                {
                    List<string> filterLayers4WGCAD = GetNotSelectLayers(NewFileProperty, specRecord);
                    if (filterLayers4WGCAD.Count > 0)
                    {
                        reMoveFlag = autoCADKit.DeleteLayers(NewFileProperty, filterLayers4WGCAD, true) | reMoveFlag;
                    }

                    //无损压缩
                    try
                    {
                        DwgHelper.PurgeDwgData(NewFileProperty, true, true);
                    }
                    catch (Exception ex)
                    {
                        Log.Write(ex);
                    }
                }

                // A spec that removed nothing has a copy identical to the source. So only the
                // first such spec per node processes xrefs and properties. Later ones copy that
                // processed file from oldfilesToP and reuse filesToP. Both are reset per node in
                // SubmitFilesByFileNode.
                if (reMoveFlag)
                {
                    CheckXrefFiles(refOldPath, fileID, localSrcCADfilePath, NewFileProperty, true, this.chkKeepRefFile.Checked);
                    filesToPPaths = CheckAndGetPropStr(NewFileProperty, fileID, this.rBtnWholeGraph.Checked, this.rBtnWholeGraphAll.Checked);
                }
                else
                {
                    if (string.IsNullOrEmpty(this.oldfilesToP))
                    {
                        CheckXrefFiles(refOldPath, fileID, localSrcCADfilePath,
                            NewFileProperty, true, this.chkKeepRefFile.Checked);
                        this.filesToP = filesToPPaths = CheckAndGetPropStr(NewFileProperty, fileID, this.rBtnWholeGraph.Checked, this.rBtnWholeGraphAll.Checked);
                        this.oldfilesToP = NewFileProperty;
                    }
                    else
                    {
                        filesToPPaths = filesToP;
                        FileService.CopyFile(this.oldfilesToP, NewFileProperty, true);
                    }
                }
                #endregion
            }

            // Uploads the copy under the suffixed dataset path with the property string. For
            // non-T3 files the string is null. The new file id, name and old id come back by
            // reference.
            bool flag = this.bimFile.UploadDwgFile(NewFileProperty, fileDataset, filesToPPaths,
                ref cadFileID, ref NewFileName, ref oldFileID, ref message);

            if (flag)
            {
                // Split always returns at least one element, so [0] exists even without a '-'. For
                // example, rule "A-B", dataset "Arch-Str" and SOP names "L1" give "AArchL1".
                var profCodes = specRecord["from_file_filter_rule"].ToString().Split('-');
                var disciplines = specRecord["from_file_dataset_name"].ToString().Split('-');
                var drawingName = this.txtDsg.Text.Trim();
                if (string.IsNullOrEmpty(drawingName))
                {
                    drawingName = string.Format("{0}{1}{2}", profCodes[0], disciplines[0], BIMHelper.GetSOPNames(this.panelSOP));

                }

                // The uploaded file's name is recorded against the source file id; the typed name
                // takes precedence.
                DataUtility.UpdateFromFileInfo(cadFileID, fileID, drawingName, ref message);
                if (doKeepRef)
                {

                    string newDwgPaths = null;
                    string OldCADPaths = null;
                    int newxrefsfileids = -1;
                    string filename = specRecord["fileExt"].ToString();

                    OldCADPaths = Path.GetFileName(NewFileProperty);
                    // A second upload of the same file fills newDwgPaths, which is stored in the
                    // process-file records below.
                    this.bimFile.Upload(null, NewFileProperty, ref newDwgPaths, ref message);

                    // Reads the file abstract and the xref file id for the new file; both are
                    // stored in the process-file records.
                    string prof_path = DataUtility.GetFileAbstract(cadFileID, ref newxrefsfileids);

                    DataUtility.UpdateFileDisabled(cadFileID, true);

                    #region 1个文件 添加相关工作流问题图纸
                    if (autoCADKit.IsUpdateWfFile)
                    {
                        //资料资源表
                        DataSet dsFile = DataUtility.GetProcessFiles(cadFileID, this.autoCADKit.WfDataEntity);

                        // With no existing process-file link the file is added. Otherwise every
                        // existing link is updated in place.
                        if (dsFile.Tables[0].Rows.Count == 0)
                        {
                            DataUtility.AddWfProcessFiles(this.autoCADKit.WfDataEntity, null, -1, cadFileID, newxrefsfileids, prof_path, newDwgPaths, filename, null, null,
                                description, OldCADPaths, projectID, ref message);
                        }
                        else
                        {
                            foreach (DataRow dr in dsFile.Tables[0].Rows)
                            {
                                //修改现有图纸资源表数据
                                DataUtility.UpdateZipAffixID(System.Convert.ToInt32(dr["zip_affix_id"]), newDwgPaths, null,
                                newxrefsfileids, prof_path, null, filename, description, OldCADPaths);
                            }
                        }

                    }
                    #endregion
                    else
                    {
                        //给成果策划集
                        string sheetClassCode = BIMHelper.GetSheetClassCode(this.panelSOP);
                        // An empty SOP panel gives no values, so no dataset entity or link is
                        // created.
                        var sopArr = BIMHelper.GetSOPValues(this.panelSOP, true);
                        foreach (string s in sopArr)
                        {
                            string wjid2 = null;
                            // One dataset entity is created per SOP value and cached across all
                            // specs and nodes. After the loop, SaveAndCloseDocument starts one
                            // workflow per cached entry.
                            if (sopWorkflowDatasetIDs.ContainsKey(s))
                            {
                                wjid2 = sopWorkflowDatasetIDs[s];
                            }
                            else
                            {
                                wjid2 = BIMHelper.CreateDataEntity(
                                templateId, s, taskId, projectID,
                                drawingTitle, sheetClassCode, workNodeTableName, workNodeProcessID,
                                workNodeAttr
                                );
                                sopWorkflowDatasetIDs[s] = wjid2;
                            }
                            DataUtility.AddWfProcessFiles(wjid2, null, -1, cadFileID, newxrefsfileids, prof_path, newDwgPaths, filename, null, null,
                                description, OldCADPaths, projectID, ref message);
                        }
                    }

                }
                else
                {
                    //生成D文件
                    DataUtility.AddPubShareDiskFile(cadFileID, oldFileID);
                    // userIDs stays null when neither lookup returns a list, and then no message
                    // is sent.
                    List<string> userIDs = null;
                    // Single quotes are doubled before the id is passed on as a filter value.
                    string m_projectName = specRecord["from_file_dataset_id"].ToString().Replace("'", "''");
                    int taskID = BIMHelper.GetTaskId(this.autoCADKit.CurrentNode);

                    // Index 0 sends to the users the rule names. Index 1 sends to the receivers in
                    // the assembly (xref) relation, matching the combo's item order.
                    if (comboSendAndAudit.SelectedIndex == 0)
                    {
                        //设计文件发送的接收者为规则指定的人
                        userIDs = DataUtility.GetSendMessageUserId(WebService.s_Proj_id, taskID.ToString(), m_projectName);
                    }
                    else
                    {
                        //设计文件发送的接收者为装配关系中的接收者
                        userIDs = DataUtility.GetXrefFileRefUsers2(cadFileID);
                    }
                    if (userIDs != null && userIDs.Count > 0)
                    {
                        // Precondition: the new file lies under LocalInitDirectory. The relative
                        // path skips the base folder and its separator: base "D:\W" and file
                        // "D:\W\P\a.dwg" give "P\a.dwg".
                        string ent_path = NewFileProperty.Substring(newFileBaseFolder.Length + 1);
                        // For example, user "u" and path "P\a.dwg" give "u@@P\a.dwg$$", sent
                        // unchanged to each recipient.
                        string msg = WebService.s_UserName + "@@" + ent_path + "$$";
                        foreach (string userID in userIDs)
                        {
                            IMService.SendEZXaiMessage(userID, msg);
                        }
                    }
                }

            }
            return flag;
        }

        /// <summary>
        /// Cancel closes with DialogResult.Cancel and does not call the kit's Completed callback.
        /// </summary>
        private void BtnReturn_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        #region 图层操作

        /// <summary>
        /// Fires on both check and uncheck but acts only when layer extraction becomes checked,
        /// building dictLayers the first time it is needed.
        /// </summary>
        private void rBtnWholeGraph_CheckedChanged(object sender, EventArgs e)
        {
            if (rBtnWholeGraph.Checked)
            {
                if (dictLayers == null)
                {
                    BindLayerList();
                }
                showOrHideColumns();
            }
        }

        /// <summary>
        /// Moving the focus to another spec row shows that spec's layer table.
        /// </summary>
        private void GridView1_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
        {
            showOrHideColumns();
        }

        /// <summary>
        /// Ignored while no spec table exists or the box is disabled. Otherwise every table row
        /// gets the box's state, whatever is shown.
        /// </summary>
        private void chkFilesAll_CheckedChanged(object sender, EventArgs e)
        {
            if (this.dsFiles == null || !this.chkFilesAll.Enabled)
            {
                return;
            }
            // Updates are batched so the grid repaints once after all flags change.
            gridView1.BeginUpdate();
            DataView dv = gridControl1.DataSource as DataView;
            foreach (DataRow dr in dv.Table.Rows)
            {
                dr["flag"] = this.chkFilesAll.Checked;
            }
            gridView1.EndUpdate();
        }

        /// <summary>
        /// The two radio buttons are exclusive, so this runs on both transitions and keeps the
        /// layer panels in step with layer extraction.
        /// </summary>
        private void rBtnWholeGraphAll_CheckedChanged(object sender, EventArgs e)
        {
            groupBox6.Visible = rBtnWholeGraph.Checked;
            panel3.Visible = rBtnWholeGraph.Checked;
            showOrHideColumns();
        }

        /// <summary>
        /// Subscribed only in showOrHideColumns, so the box does nothing until a spec's layers have
        /// been shown.
        /// </summary>
        private void chkLayersAll_CheckedChanged(object sender, EventArgs e)
        {
            if (this.dsFiles == null)
            {
                return;
            }
            // Only the layer table bound to the grid, that of the focused spec, is changed.
            DataView dv = gridView2.DataSource as DataView;
            if (dv == null)
            {
                return;
            }
            gridView2.BeginUpdate();//开始调整
            foreach (DataRow dr in dv.Table.Rows)
            {
                dr["flag"] = this.chkLayersAll.Checked;
            }
            gridView2.EndUpdate();//调整结束
        }

        /// <summary>
        /// Shows the layer panels in layer extraction mode and binds the focused spec's layer
        /// table. Without layer tables it only toggles the panels.
        /// </summary>
        private void showOrHideColumns()
        {
            try
            {
                if (rBtnWholeGraph.Checked)
                {
                    BIMHelper.EndEdit(gridView2);
                    groupBox6.Visible = true;
                    panel3.Visible = true;
                }
                if (this.dictLayers == null)
                {
                    return;
                }

                if (rBtnWholeGraph.Checked)
                {

                    int focusedRowHandle = this.gridView1.FocusedRowHandle;
                    if (focusedRowHandle < 0)
                    {
                        return;
                    }
                    DataRow dr = gridView1.GetDataRow(focusedRowHandle);

                    // A focused row with no layer table clears the layer grid.
                    if (dictLayers.ContainsKey(dr))
                    {
                        // Tells the template control which spec is current before its layers are
                        // shown.
                        this.mUCLayerTemplate.SetCurrSpec(dr);

                        DataSet dsLayers = dictLayers[dr];

                        groupBox6.Text = string.Format("抽取【{0}】图层", dr["other_name"]);
                        gridControl3.DataSource = dsLayers.Tables[0].DefaultView;

                        //检查图层已全部选中
                        List<DataRow> items = GetSelectLayers(dsLayers);
                        // The handler is detached while syncing the box; otherwise setting Checked
                        // would overwrite every layer flag. The box shows checked only when the
                        // table is non-empty and every row is flagged.
                        chkLayersAll.CheckedChanged -= new EventHandler(chkLayersAll_CheckedChanged);
                        chkLayersAll.Checked = items.Count > 0 && items.Count == dsLayers.Tables[0].Rows.Count;
                        chkLayersAll.CheckedChanged += new EventHandler(chkLayersAll_CheckedChanged);
                    }
                    else
                    {
                        gridControl3.DataSource = null;
                    }

                    gridControl3.RefreshDataSource();
                }
                else
                {
                    groupBox6.Visible = false;
                    panel3.Visible = false;
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage("查询图层数据异常，错误信息：" + ex.Message);
            }
        }

        private void RightClickMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The parent item's click is detached here and re-attached only when there are fewer
            // than two ranges. With several ranges, each submenu item handles the click instead.
            this.mnuDesignedFile.Click -= new EventHandler(mnuDesignedFile_Click);
            this.mnuDesignedFile.DropDownItems.Clear();

            int rowIndex = this.gridView1.FocusedRowHandle;
            // The menu opens only for a focused row, for designer data, and outside batch and
            // GetCondition mode.
            if (rowIndex < 0)
            {
                e.Cancel = true;
                return;
            }
            if (this.fromDesignerData == false)
            {
                e.Cancel = true;
                return;
            }
            if (GetCondition || this.Batch)
            {
                this.mnuSelectRange.Visible = false;
                e.Cancel = true;
                return;
            }
            DataRow dr = this.gridView1.GetDataRow(rowIndex);
            // The clear, view and apply-rule items are enabled only for a checked spec. An
            // unchecked spec still opens the menu with them disabled.
            bool enabled = Convert.ToBoolean(dr["flag"]);
            mnuClearSelect.Enabled = enabled;
            this.mnuDesignedFile.Enabled = enabled;
            this.mnuSelectLayerRule.Enabled = enabled;


            if (!enabled)
            {
                return;
            }
            string extentStr = dr["entity_ids"].ToString();
            List<DwgExtents> lst_Extents = DwgExtents.Parse(extentStr);
            // With zero or one range the parent item handles the click itself. With zero ranges
            // the click does nothing but cancel in CAD.
            if (lst_Extents.Count < 2)
            {
                this.mnuDesignedFile.Click += new EventHandler(mnuDesignedFile_Click);
                return;
            }
            foreach (DwgExtents de in lst_Extents)
            {
                // The caption number comes from the running item count, so entries are numbered
                // from 1 in parse order.
                ToolStripMenuItem tsmitem = new ToolStripMenuItem("图范围：" + (mnuDesignedFile.DropDownItems.Count + 1).ToString());
                tsmitem.Click += new EventHandler(mnuDesignedFile_Click);
                mnuDesignedFile.DropDownItems.Add(tsmitem);
            }
        }

        /// <summary>
        /// Hides the dialog while the user picks ranges in the source drawing. Model-space picks
        /// are stored on the focused spec, which is then checked.
        /// </summary>
        private void SelectRangeDraging_Click(object sender, EventArgs e)
        {
            int rowIndex = this.gridView1.FocusedRowHandle;
            if (rowIndex < 0)
            {
                return;
            }
            try
            {
                this.Hide();

                List<DwgExtents> lst_Extents = new List<DwgExtents>();

                CadUtility.OpenDocument(fromFilePath);
                CadUtility.SeleteMultiExtents(fromFilePath, ref lst_Extents);
                if (lst_Extents.Count == 0)
                {
                    return;
                }
                // A picked range is kept only when the pick was made in model space.
                bool isModelSpace = CadUtility.CurrentIsModelSpace();
                if (isModelSpace)
                {
                    DataRow dr = gridView1.GetDataRow(rowIndex);
                    dr["flag"] = true;
                    // Serialised with DwgExtents.ToString, the counterpart of Parse used when
                    // generating and zooming.
                    dr["entity_ids"] = DwgExtents.ToString(lst_Extents);
                    gridControl1.RefreshDataSource();
                    return;
                }
                else
                {
                    BIMHelper.ShowMessage("请到模型空间拉范围。范围要在离本轴线最近的范围内拉取。");
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
            finally
            {
                // Also runs after the early return when nothing was picked, so the dialog always
                // reappears.
                this.Show();
            }
        }

        /// <summary>
        /// Double-clicking a spec row acts like the view-range item, with no menu item as sender.
        /// </summary>
        private void gridView1_DoubleClick(object sender, EventArgs e)
        {
            mnuDesignedFile_Click(null, null);
        }

        private void mnuDesignedFile_Click(object sender, EventArgs e)
        {
            if (!fromDesignerData)
            {
                return;
            }
            ToolStripMenuItem mnuItem = sender as ToolStripMenuItem;
            int focusedRowHandle = this.gridView1.FocusedRowHandle;
            if (focusedRowHandle > -1)
            {
                try
                {
                    DataRow dr = gridView1.GetDataRow(focusedRowHandle);
                    string extentStr = dr["entity_ids"].ToString();
                    List<DwgExtents> lst_Extents = DwgExtents.Parse(extentStr);

                    autoCADKit.Cancel(fromFilePath);

                    if (lst_Extents.Count == 1)
                    {
                        autoCADKit.ZoomWindow(fromFilePath, lst_Extents[0].StartPoint, lst_Extents[0].EndPoint);
                        // The dialog is sent behind other windows so the zoomed drawing can be
                        // seen.
                        this.SendToBack();
                    }
                    else if (lst_Extents.Count > 0)
                    {
                        // The submenu item's position selects the range. This relies on the
                        // dropdown holding exactly the items added in parse order in
                        // RightClickMenu_Opening.
                        int index = mnuItem.Owner.Items.IndexOf(mnuItem);
                        autoCADKit.ZoomWindow(fromFilePath, lst_Extents[index].StartPoint, lst_Extents[index].EndPoint);
                        this.SendToBack();
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Clears the focused spec's ranges and unchecks it.
        /// </summary>
        private void mnuClearSelect_Click(object sender, EventArgs e)
        {
            int rowIndex = this.gridView1.FocusedRowHandle;
            if (rowIndex > -1)
            {
                DataRow dr = gridView1.GetDataRow(rowIndex);
                dr["entity_ids"] = DBNull.Value;
                dr["flag"] = false;
                gridControl1.RefreshDataSource();
            }

        }

        #endregion

        /// <summary>
        /// Attached to the apply-rule-to-all menu item; the focused row itself is rewritten with
        /// its own values.
        /// </summary>
        private void btnEmpty_Click(object sender, EventArgs e)
        {
            int rowIndex = this.gridView1.FocusedRowHandle;
            if (rowIndex < 0)
            {
                return;
            }
            DataRow speccCurRow = this.gridView1.GetDataRow(rowIndex);
            // Copies the focused row's filter rule and rule id onto every row of the spec table.
            foreach (DataRow dr in speccCurRow.Table.Rows)
            {
                dr["from_file_filter_rule"] = speccCurRow["from_file_filter_rule"];
                dr["rule_id"] = speccCurRow["rule_id"];
            }
            this.gridControl1.RefreshDataSource();
        }

        private void chkCreateWF_CheckedChanged(object sender, EventArgs e)
        {
            // The recipient choice applies only on the publish path, so it is hidden when a
            // workflow will be created.
            comboSendAndAudit.Visible = !chkCreateWF.Checked;
            // The button caption shows whether a workflow will be started.
            buttonOk.Text = (CheckTssData()) ? "生成成果" : "关联工作流";
        }

        private void chkDownload_CheckedChanged(object sender, EventArgs e)
        {
            // The handler is detached while the tree is rebuilt so node checks made during the
            // build do not reload the grid. Removing before adding keeps exactly one subscription.
            treeViewPanel1.AfterCheck -= new TreeViewEventHandler(treeViewPanel1_AfterCheck);
            // Unchecked lists only local files. CreateBySelectedNode rebuilds the tree around the
            // kit's current node, honours its ignore and show id lists, and returns the selected
            // node.
            bool onlyLocal = !chkDownload.Checked;
            BIMHelper.CreateBySelectedNode(treeViewPanel1, autoCADKit.CurrentNode, onlyLocal, false, true, null,
                autoCADKit.ignore_fileids, autoCADKit.show_fileids, out selectedNode);
            treeViewPanel1.AfterCheck += new TreeViewEventHandler(treeViewPanel1_AfterCheck);
        }

        /// <summary>
        /// Releases the designer container, then the base form's resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Only stores the kit and path; Init must still be called to load the workflow settings
        /// before the form is shown.
        /// </summary>
        public FrmOneKeyBringup(AutoCADKit kit, string dwgFilePath)
        {
            InitializeComponent();
            autoCADKit = kit;
            fromFilePath = dwgFilePath;
            fromDesignerData = dwgFilePath == null;
            selectedNode = kit.CurrentNode;
        }

        /// <summary>
        /// Builds the layout and wires the OK, cancel, radio, create-workflow, select-all, grid
        /// focus, double-click and context menu events. The layer select-all box, the server-files
        /// box and the tree are wired in code instead.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmOneKeyBringup));
            this.panelBottom = new System.Windows.Forms.Panel();
            this.tssT3 = new System.Windows.Forms.CheckBox();
            this.comboSendAndAudit = new System.Windows.Forms.ComboBox();
            this.chkKeepRefFile = new System.Windows.Forms.CheckBox();
            this.comboBoxTemplate = new System.Windows.Forms.ComboBox();
            this.btnReturn = new System.Windows.Forms.Button();
            this.labelTemplate = new System.Windows.Forms.Label();
            this.buttonOk = new System.Windows.Forms.Button();
            this.rBtnWholeGraph = new System.Windows.Forms.RadioButton();
            this.chkCreateWF = new System.Windows.Forms.CheckBox();
            this.rBtnWholeGraphAll = new System.Windows.Forms.RadioButton();
            this.chkUpdateWfFile = new System.Windows.Forms.CheckBox();
            this.panelMain = new System.Windows.Forms.Panel();
            this.panelCenter = new System.Windows.Forms.Panel();
            this.groupBoxFiles = new System.Windows.Forms.GroupBox();
            this.chkFilesAll = new System.Windows.Forms.CheckBox();
            this.gridControl1 = new DevExpress.XtraGrid.GridControl();
            this.RightClickMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuSelectRange = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuClearSelect = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuDesignedFile = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuSelectLayerRule = new System.Windows.Forms.ToolStripMenuItem();
            this.gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colFlag = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colFileExt = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colCshText = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colEditIcon = new DevExpress.XtraGrid.Columns.GridColumn();
            this.panel3 = new System.Windows.Forms.Panel();
            this.mUCLayerTemplate = new UCLayerTemplate();
            this.groupBoxTree = new System.Windows.Forms.GroupBox();
            this.chkDownload = new System.Windows.Forms.CheckBox();
            this.treeViewPanel1 = new System.Windows.Forms.TreeView();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.chkLayersAll = new System.Windows.Forms.CheckBox();
            this.gridControl3 = new DevExpress.XtraGrid.GridControl();
            this.gridView2 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colLayerFlag = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colLayerName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colLayerProf = new DevExpress.XtraGrid.Columns.GridColumn();
            this.panelName = new System.Windows.Forms.Panel();
            this.groupBoxName = new System.Windows.Forms.GroupBox();
            this.txtDsg = new System.Windows.Forms.TextBox();
            this.panelSOP = new System.Windows.Forms.Panel();
            this.PanelSplitter = new System.Windows.Forms.Splitter();
            this.panelBottom.SuspendLayout();
            this.panelMain.SuspendLayout();
            this.panelCenter.SuspendLayout();
            this.groupBoxFiles.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).BeginInit();
            this.RightClickMenu.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
            this.panel3.SuspendLayout();
            this.groupBoxTree.SuspendLayout();
            this.groupBox6.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView2)).BeginInit();
            this.panelName.SuspendLayout();
            this.groupBoxName.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelBottom
            // 
            this.panelBottom.Controls.Add(this.tssT3);
            this.panelBottom.Controls.Add(this.comboSendAndAudit);
            this.panelBottom.Controls.Add(this.chkKeepRefFile);
            this.panelBottom.Controls.Add(this.comboBoxTemplate);
            this.panelBottom.Controls.Add(this.btnReturn);
            this.panelBottom.Controls.Add(this.labelTemplate);
            this.panelBottom.Controls.Add(this.buttonOk);
            this.panelBottom.Controls.Add(this.rBtnWholeGraph);
            this.panelBottom.Controls.Add(this.chkCreateWF);
            this.panelBottom.Controls.Add(this.rBtnWholeGraphAll);
            this.panelBottom.Controls.Add(this.chkUpdateWfFile);
            this.panelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelBottom.ImeMode = System.Windows.Forms.ImeMode.On;
            this.panelBottom.Location = new System.Drawing.Point(4, 792);
            this.panelBottom.Margin = new System.Windows.Forms.Padding(4);
            this.panelBottom.Name = "panelBottom";
            this.panelBottom.Size = new System.Drawing.Size(1483, 90);
            this.panelBottom.TabIndex = 1;
            // 
            // tssT3
            // 
            this.tssT3.AutoSize = true;
            this.tssT3.Location = new System.Drawing.Point(430, 38);
            this.tssT3.Margin = new System.Windows.Forms.Padding(4);
            this.tssT3.Name = "tssT3";
            this.tssT3.Size = new System.Drawing.Size(142, 22);
            this.tssT3.TabIndex = 21;
            this.tssT3.Text = "生成3.0文件";
            this.tssT3.UseVisualStyleBackColor = true;
            this.tssT3.Visible = false;
            // 
            // comboSendAndAudit
            // 
            this.comboSendAndAudit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboSendAndAudit.FormattingEnabled = true;
            this.comboSendAndAudit.ImeMode = System.Windows.Forms.ImeMode.On;
            this.comboSendAndAudit.Items.AddRange(new object[] {
            "发送给规则指定人员",
            "发送给装配关系接收者"});
            this.comboSendAndAudit.Location = new System.Drawing.Point(584, 34);
            this.comboSendAndAudit.Margin = new System.Windows.Forms.Padding(4);
            this.comboSendAndAudit.Name = "comboSendAndAudit";
            this.comboSendAndAudit.Size = new System.Drawing.Size(193, 26);
            this.comboSendAndAudit.TabIndex = 4;
            // 
            // chkKeepRefFile
            // 
            this.chkKeepRefFile.AutoSize = true;
            this.chkKeepRefFile.Location = new System.Drawing.Point(280, 38);
            this.chkKeepRefFile.Margin = new System.Windows.Forms.Padding(4);
            this.chkKeepRefFile.Name = "chkKeepRefFile";
            this.chkKeepRefFile.Size = new System.Drawing.Size(142, 22);
            this.chkKeepRefFile.TabIndex = 3;
            this.chkKeepRefFile.Text = "保留外部参照";
            this.chkKeepRefFile.UseVisualStyleBackColor = true;
            // 
            // comboBoxTemplate
            // 
            this.comboBoxTemplate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxTemplate.FormattingEnabled = true;
            this.comboBoxTemplate.ImeMode = System.Windows.Forms.ImeMode.On;
            this.comboBoxTemplate.Location = new System.Drawing.Point(886, 34);
            this.comboBoxTemplate.Margin = new System.Windows.Forms.Padding(4);
            this.comboBoxTemplate.Name = "comboBoxTemplate";
            this.comboBoxTemplate.Size = new System.Drawing.Size(193, 26);
            this.comboBoxTemplate.TabIndex = 5;
            // 
            // btnReturn
            // 
            this.btnReturn.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.btnReturn.ImeMode = System.Windows.Forms.ImeMode.On;
            this.btnReturn.Location = new System.Drawing.Point(1350, 27);
            this.btnReturn.Margin = new System.Windows.Forms.Padding(4);
            this.btnReturn.Name = "btnReturn";
            this.btnReturn.Size = new System.Drawing.Size(112, 39);
            this.btnReturn.TabIndex = 7;
            this.btnReturn.Text = "取消";
            this.btnReturn.UseVisualStyleBackColor = true;
            this.btnReturn.Click += new System.EventHandler(this.BtnReturn_Click);
            // 
            // labelTemplate
            // 
            this.labelTemplate.AutoSize = true;
            this.labelTemplate.ImeMode = System.Windows.Forms.ImeMode.On;
            this.labelTemplate.Location = new System.Drawing.Point(788, 39);
            this.labelTemplate.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelTemplate.Name = "labelTemplate";
            this.labelTemplate.Size = new System.Drawing.Size(98, 18);
            this.labelTemplate.TabIndex = 4;
            this.labelTemplate.Text = "流程模板：";
            // 
            // buttonOk
            // 
            this.buttonOk.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.buttonOk.ImeMode = System.Windows.Forms.ImeMode.On;
            this.buttonOk.Location = new System.Drawing.Point(1174, 27);
            this.buttonOk.Margin = new System.Windows.Forms.Padding(4);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(112, 39);
            this.buttonOk.TabIndex = 6;
            this.buttonOk.Text = "确定";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // rBtnWholeGraph
            // 
            this.rBtnWholeGraph.AutoSize = true;
            this.rBtnWholeGraph.ImeMode = System.Windows.Forms.ImeMode.On;
            this.rBtnWholeGraph.Location = new System.Drawing.Point(183, 52);
            this.rBtnWholeGraph.Margin = new System.Windows.Forms.Padding(4);
            this.rBtnWholeGraph.Name = "rBtnWholeGraph";
            this.rBtnWholeGraph.Size = new System.Drawing.Size(87, 22);
            this.rBtnWholeGraph.TabIndex = 2;
            this.rBtnWholeGraph.Text = "抽取图层";
            this.rBtnWholeGraph.UseVisualStyleBackColor = true;
            this.rBtnWholeGraph.CheckedChanged += new System.EventHandler(this.rBtnWholeGraph_CheckedChanged);
            // 
            // chkCreateWF
            // 
            this.chkCreateWF.AutoSize = true;
            this.chkCreateWF.ImeMode = System.Windows.Forms.ImeMode.On;
            this.chkCreateWF.Location = new System.Drawing.Point(18, 38);
            this.chkCreateWF.Margin = new System.Windows.Forms.Padding(4);
            this.chkCreateWF.Name = "chkCreateWF";
            this.chkCreateWF.Size = new System.Drawing.Size(106, 22);
            this.chkCreateWF.TabIndex = 0;
            this.chkCreateWF.Text = "启动流程";
            this.chkCreateWF.UseVisualStyleBackColor = true;
            this.chkCreateWF.CheckedChanged += new System.EventHandler(this.chkCreateWF_CheckedChanged);
            // 
            // rBtnWholeGraphAll
            // 
            this.rBtnWholeGraphAll.AutoSize = true;
            this.rBtnWholeGraphAll.Checked = true;
            this.rBtnWholeGraphAll.ImeMode = System.Windows.Forms.ImeMode.On;
            this.rBtnWholeGraphAll.Location = new System.Drawing.Point(183, 22);
            this.rBtnWholeGraphAll.Margin = new System.Windows.Forms.Padding(4);
            this.rBtnWholeGraphAll.Name = "rBtnWholeGraphAll";
            this.rBtnWholeGraphAll.Size = new System.Drawing.Size(87, 22);
            this.rBtnWholeGraphAll.TabIndex = 1;
            this.rBtnWholeGraphAll.TabStop = true;
            this.rBtnWholeGraphAll.Text = "整图";
            this.rBtnWholeGraphAll.UseVisualStyleBackColor = true;
            this.rBtnWholeGraphAll.CheckedChanged += new System.EventHandler(this.rBtnWholeGraphAll_CheckedChanged);
            // 
            // chkUpdateWfFile
            // 
            this.chkUpdateWfFile.AutoSize = true;
            this.chkUpdateWfFile.Location = new System.Drawing.Point(18, 38);
            this.chkUpdateWfFile.Margin = new System.Windows.Forms.Padding(4);
            this.chkUpdateWfFile.Name = "chkUpdateWfFile";
            this.chkUpdateWfFile.Size = new System.Drawing.Size(160, 22);
            this.chkUpdateWfFile.TabIndex = 20;
            this.chkUpdateWfFile.Text = "更新流程关联文件";
            this.chkUpdateWfFile.UseVisualStyleBackColor = true;
            this.chkUpdateWfFile.Visible = false;
            // 
            // panelMain
            // 
            this.panelMain.Controls.Add(this.panelCenter);
            this.panelMain.Controls.Add(this.panelName);
            this.panelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelMain.ImeMode = System.Windows.Forms.ImeMode.On;
            this.panelMain.Location = new System.Drawing.Point(4, 274);
            this.panelMain.Margin = new System.Windows.Forms.Padding(4);
            this.panelMain.Name = "panelMain";
            this.panelMain.Padding = new System.Windows.Forms.Padding(0, 8, 0, 0);
            this.panelMain.Size = new System.Drawing.Size(1483, 518);
            this.panelMain.TabIndex = 2;
            // 
            // panelCenter
            // 
            this.panelCenter.Controls.Add(this.groupBoxFiles);
            this.panelCenter.Controls.Add(this.groupBoxTree);
            this.panelCenter.Controls.Add(this.groupBox6);
            this.panelCenter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelCenter.Location = new System.Drawing.Point(0, 8);
            this.panelCenter.Margin = new System.Windows.Forms.Padding(4);
            this.panelCenter.Name = "panelCenter";
            this.panelCenter.Size = new System.Drawing.Size(1483, 390);
            this.panelCenter.TabIndex = 3;
            // 
            // groupBoxFiles
            // 
            this.groupBoxFiles.Controls.Add(this.chkFilesAll);
            this.groupBoxFiles.Controls.Add(this.gridControl1);
            this.groupBoxFiles.Controls.Add(this.panel3);
            this.groupBoxFiles.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBoxFiles.Location = new System.Drawing.Point(300, 0);
            this.groupBoxFiles.Margin = new System.Windows.Forms.Padding(4);
            this.groupBoxFiles.Name = "groupBoxFiles";
            this.groupBoxFiles.Padding = new System.Windows.Forms.Padding(4, 10, 4, 4);
            this.groupBoxFiles.Size = new System.Drawing.Size(562, 390);
            this.groupBoxFiles.TabIndex = 1;
            this.groupBoxFiles.TabStop = false;
            this.groupBoxFiles.Text = "图纸";
            // 
            // chkFilesAll
            // 
            this.chkFilesAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.chkFilesAll.AutoSize = true;
            this.chkFilesAll.ImeMode = System.Windows.Forms.ImeMode.On;
            this.chkFilesAll.Location = new System.Drawing.Point(411, 0);
            this.chkFilesAll.Margin = new System.Windows.Forms.Padding(4);
            this.chkFilesAll.Name = "chkFilesAll";
            this.chkFilesAll.Size = new System.Drawing.Size(142, 22);
            this.chkFilesAll.TabIndex = 0;
            this.chkFilesAll.Text = "全选";
            this.chkFilesAll.UseVisualStyleBackColor = true;
            this.chkFilesAll.CheckedChanged += new System.EventHandler(this.chkFilesAll_CheckedChanged);
            // 
            // gridControl1
            // 
            this.gridControl1.ContextMenuStrip = this.RightClickMenu;
            this.gridControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridControl1.EmbeddedNavigator.ImeMode = System.Windows.Forms.ImeMode.On;
            this.gridControl1.EmbeddedNavigator.Margin = new System.Windows.Forms.Padding(4);
            this.gridControl1.EmbeddedNavigator.Name = "";
            this.gridControl1.ImeMode = System.Windows.Forms.ImeMode.On;
            this.gridControl1.Location = new System.Drawing.Point(4, 31);
            this.gridControl1.MainView = this.gridView1;
            this.gridControl1.Margin = new System.Windows.Forms.Padding(4);
            this.gridControl1.Name = "gridControl1";
            this.gridControl1.Size = new System.Drawing.Size(554, 205);
            this.gridControl1.TabIndex = 3;
            this.gridControl1.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView1});
            // 
            // RightClickMenu
            // 
            this.RightClickMenu.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.RightClickMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuSelectRange,
            this.mnuClearSelect,
            this.mnuDesignedFile,
            this.toolStripSeparator1,
            this.mnuSelectLayerRule});
            this.RightClickMenu.Name = "RightClickMenu";
            this.RightClickMenu.Size = new System.Drawing.Size(261, 130);
            this.RightClickMenu.Opening += new System.ComponentModel.CancelEventHandler(this.RightClickMenu_Opening);
            // 
            // mnuSelectRange
            // 
            this.mnuSelectRange.Name = "mnuSelectRange";
            this.mnuSelectRange.Size = new System.Drawing.Size(260, 30);
            this.mnuSelectRange.Text = "选择范围";
            this.mnuSelectRange.Click += new System.EventHandler(this.SelectRangeDraging_Click);
            // 
            // mnuClearSelect
            // 
            this.mnuClearSelect.Name = "mnuClearSelect";
            this.mnuClearSelect.Size = new System.Drawing.Size(260, 30);
            this.mnuClearSelect.Text = "清除范围";
            this.mnuClearSelect.Click += new System.EventHandler(this.mnuClearSelect_Click);
            // 
            // mnuDesignedFile
            // 
            this.mnuDesignedFile.Name = "mnuDesignedFile";
            this.mnuDesignedFile.Size = new System.Drawing.Size(260, 30);
            this.mnuDesignedFile.Text = "查看范围";
            this.mnuDesignedFile.Click += new System.EventHandler(this.mnuDesignedFile_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(257, 6);
            // 
            // mnuSelectLayerRule
            // 
            this.mnuSelectLayerRule.Name = "mnuSelectLayerRule";
            this.mnuSelectLayerRule.Size = new System.Drawing.Size(260, 30);
            this.mnuSelectLayerRule.Text = "应用规则到全部";
            this.mnuSelectLayerRule.Click += new System.EventHandler(this.btnEmpty_Click);
            // 
            // gridView1
            // 
            this.gridView1.Appearance.Empty.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.gridView1.Appearance.Empty.Options.UseBackColor = true;
            this.gridView1.Appearance.FooterPanel.Options.UseTextOptions = true;
            this.gridView1.Appearance.FooterPanel.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gridView1.Appearance.HeaderPanel.BackColor = System.Drawing.SystemColors.Control;
            this.gridView1.Appearance.HeaderPanel.BackColor2 = System.Drawing.SystemColors.ControlLight;
            this.gridView1.Appearance.HeaderPanel.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this.gridView1.Appearance.HeaderPanel.Options.UseBackColor = true;
            this.gridView1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Flat;
            this.gridView1.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colFlag,
            this.colFileExt,
            this.colCshText,
            this.colEditIcon});
            this.gridView1.GridControl = this.gridControl1;
            this.gridView1.GroupRowHeight = 34;
            this.gridView1.Name = "gridView1";
            this.gridView1.OptionsFilter.AllowColumnMRUFilterList = false;
            this.gridView1.OptionsFilter.AllowFilterEditor = false;
            this.gridView1.OptionsFilter.AllowMRUFilterList = false;
            this.gridView1.OptionsMenu.EnableColumnMenu = false;
            this.gridView1.OptionsMenu.EnableFooterMenu = false;
            this.gridView1.OptionsMenu.EnableGroupPanelMenu = false;
            this.gridView1.OptionsView.ShowGroupPanel = false;
            this.gridView1.OptionsView.ShowIndicator = false;
            this.gridView1.PaintStyleName = "Flat";
            this.gridView1.RowHeight = 34;
            this.gridView1.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.GridView1_FocusedRowChanged);
            this.gridView1.DoubleClick += new System.EventHandler(this.gridView1_DoubleClick);
            // 
            // colFlag
            // 
            this.colFlag.Caption = "选择";
            this.colFlag.FieldName = "flag";
            this.colFlag.Name = "colFlag";
            this.colFlag.OptionsColumn.FixedWidth = true;
            this.colFlag.OptionsFilter.AllowAutoFilter = false;
            this.colFlag.OptionsFilter.AllowFilter = false;
            this.colFlag.Visible = true;
            this.colFlag.VisibleIndex = 0;
            this.colFlag.Width = 70;
            // 
            // colFileExt
            // 
            this.colFileExt.Caption = "文件名";
            this.colFileExt.FieldName = "fileExt";
            this.colFileExt.Name = "colFileExt";
            this.colFileExt.OptionsColumn.AllowEdit = false;
            this.colFileExt.OptionsFilter.AllowAutoFilter = false;
            this.colFileExt.OptionsFilter.AllowFilter = false;
            this.colFileExt.Visible = true;
            this.colFileExt.VisibleIndex = 1;
            this.colFileExt.Width = 153;
            // 
            // colCshText
            // 
            this.colCshText.Caption = "说明";
            this.colCshText.FieldName = "csh_text";
            this.colCshText.Name = "colCshText";
            this.colCshText.OptionsColumn.AllowEdit = false;
            this.colCshText.OptionsFilter.AllowAutoFilter = false;
            this.colCshText.OptionsFilter.AllowFilter = false;
            this.colCshText.Visible = true;
            this.colCshText.VisibleIndex = 2;
            this.colCshText.Width = 237;
            // 
            // colEditIcon
            // 
            this.colEditIcon.Caption = "编辑";
            this.colEditIcon.FieldName = "editIcon";
            this.colEditIcon.Name = "colEditIcon";
            this.colEditIcon.OptionsColumn.AllowEdit = false;
            this.colEditIcon.OptionsColumn.FixedWidth = true;
            this.colEditIcon.OptionsFilter.AllowAutoFilter = false;
            this.colEditIcon.OptionsFilter.AllowFilter = false;
            this.colEditIcon.Visible = true;
            this.colEditIcon.VisibleIndex = 3;
            this.colEditIcon.Width = 100;
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.mUCLayerTemplate);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel3.Location = new System.Drawing.Point(4, 236);
            this.panel3.Margin = new System.Windows.Forms.Padding(4);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(554, 150);
            this.panel3.TabIndex = 4;
            // 
            // mUCLayerTemplate
            // 
            this.mUCLayerTemplate.DefaultLayerFilter = "";
            this.mUCLayerTemplate.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mUCLayerTemplate.Location = new System.Drawing.Point(0, 0);
            this.mUCLayerTemplate.Margin = new System.Windows.Forms.Padding(6);
            this.mUCLayerTemplate.Name = "mUCLayerTemplate";
            this.mUCLayerTemplate.Size = new System.Drawing.Size(554, 150);
            this.mUCLayerTemplate.TabIndex = 0;
            // 
            // groupBoxTree
            // 
            this.groupBoxTree.Controls.Add(this.chkDownload);
            this.groupBoxTree.Controls.Add(this.treeViewPanel1);
            this.groupBoxTree.Dock = System.Windows.Forms.DockStyle.Left;
            this.groupBoxTree.Location = new System.Drawing.Point(0, 0);
            this.groupBoxTree.Margin = new System.Windows.Forms.Padding(4);
            this.groupBoxTree.Name = "groupBoxTree";
            this.groupBoxTree.Padding = new System.Windows.Forms.Padding(4, 10, 4, 4);
            this.groupBoxTree.Size = new System.Drawing.Size(300, 390);
            this.groupBoxTree.TabIndex = 0;
            this.groupBoxTree.TabStop = false;
            this.groupBoxTree.Text = "图纸目录";
            // 
            // chkDownload
            // 
            this.chkDownload.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.chkDownload.AutoSize = true;
            this.chkDownload.BackColor = System.Drawing.SystemColors.Control;
            this.chkDownload.Location = new System.Drawing.Point(149, 2);
            this.chkDownload.Margin = new System.Windows.Forms.Padding(4);
            this.chkDownload.Name = "chkDownload";
            this.chkDownload.Size = new System.Drawing.Size(142, 22);
            this.chkDownload.TabIndex = 6;
            this.chkDownload.Text = "显示服务器文件";
            this.chkDownload.UseVisualStyleBackColor = false;
            this.chkDownload.Visible = false;
            // 
            // treeViewPanel1
            // 
            this.treeViewPanel1.CheckBoxes = true;
            this.treeViewPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeViewPanel1.ImeMode = System.Windows.Forms.ImeMode.On;
            this.treeViewPanel1.Location = new System.Drawing.Point(4, 31);
            this.treeViewPanel1.Margin = new System.Windows.Forms.Padding(4);
            this.treeViewPanel1.Name = "treeViewPanel1";
            this.treeViewPanel1.Size = new System.Drawing.Size(292, 355);
            this.treeViewPanel1.TabIndex = 0;
            // 
            // groupBox6
            // 
            this.groupBox6.Controls.Add(this.chkLayersAll);
            this.groupBox6.Controls.Add(this.gridControl3);
            this.groupBox6.Dock = System.Windows.Forms.DockStyle.Right;
            this.groupBox6.Location = new System.Drawing.Point(862, 0);
            this.groupBox6.Margin = new System.Windows.Forms.Padding(4);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.Padding = new System.Windows.Forms.Padding(4, 10, 4, 4);
            this.groupBox6.Size = new System.Drawing.Size(621, 390);
            this.groupBox6.TabIndex = 2;
            this.groupBox6.TabStop = false;
            this.groupBox6.Text = "抽取图层";
            // 
            // chkLayersAll
            // 
            this.chkLayersAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.chkLayersAll.AutoSize = true;
            this.chkLayersAll.ImeMode = System.Windows.Forms.ImeMode.On;
            this.chkLayersAll.Location = new System.Drawing.Point(470, 0);
            this.chkLayersAll.Margin = new System.Windows.Forms.Padding(4);
            this.chkLayersAll.Name = "chkLayersAll";
            this.chkLayersAll.Size = new System.Drawing.Size(142, 22);
            this.chkLayersAll.TabIndex = 4;
            this.chkLayersAll.Text = "全选";
            this.chkLayersAll.UseVisualStyleBackColor = true;
            // 
            // gridControl3
            // 
            this.gridControl3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridControl3.EmbeddedNavigator.ImeMode = System.Windows.Forms.ImeMode.On;
            this.gridControl3.EmbeddedNavigator.Margin = new System.Windows.Forms.Padding(4);
            this.gridControl3.EmbeddedNavigator.Name = "";
            this.gridControl3.ImeMode = System.Windows.Forms.ImeMode.On;
            this.gridControl3.Location = new System.Drawing.Point(4, 31);
            this.gridControl3.MainView = this.gridView2;
            this.gridControl3.Margin = new System.Windows.Forms.Padding(4);
            this.gridControl3.Name = "gridControl3";
            this.gridControl3.Size = new System.Drawing.Size(613, 355);
            this.gridControl3.TabIndex = 3;
            this.gridControl3.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView2});
            // 
            // gridView2
            // 
            this.gridView2.Appearance.Empty.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.gridView2.Appearance.Empty.Options.UseBackColor = true;
            this.gridView2.Appearance.FooterPanel.Options.UseTextOptions = true;
            this.gridView2.Appearance.FooterPanel.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gridView2.Appearance.HeaderPanel.BackColor = System.Drawing.SystemColors.Control;
            this.gridView2.Appearance.HeaderPanel.BackColor2 = System.Drawing.SystemColors.ControlLight;
            this.gridView2.Appearance.HeaderPanel.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this.gridView2.Appearance.HeaderPanel.Options.UseBackColor = true;
            this.gridView2.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Flat;
            this.gridView2.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colLayerFlag,
            this.colLayerName,
            this.colLayerProf});
            this.gridView2.GridControl = this.gridControl3;
            this.gridView2.GroupRowHeight = 34;
            this.gridView2.Name = "gridView2";
            this.gridView2.OptionsFilter.AllowColumnMRUFilterList = false;
            this.gridView2.OptionsFilter.AllowFilterEditor = false;
            this.gridView2.OptionsFilter.AllowMRUFilterList = false;
            this.gridView2.OptionsMenu.EnableColumnMenu = false;
            this.gridView2.OptionsMenu.EnableFooterMenu = false;
            this.gridView2.OptionsMenu.EnableGroupPanelMenu = false;
            this.gridView2.OptionsView.ShowGroupPanel = false;
            this.gridView2.OptionsView.ShowIndicator = false;
            this.gridView2.PaintStyleName = "Flat";
            this.gridView2.RowHeight = 34;
            // 
            // colLayerFlag
            // 
            this.colLayerFlag.Caption = "选择";
            this.colLayerFlag.FieldName = "flag";
            this.colLayerFlag.Name = "colLayerFlag";
            this.colLayerFlag.OptionsColumn.FixedWidth = true;
            this.colLayerFlag.OptionsFilter.AllowAutoFilter = false;
            this.colLayerFlag.OptionsFilter.AllowFilter = false;
            this.colLayerFlag.Visible = true;
            this.colLayerFlag.VisibleIndex = 0;
            this.colLayerFlag.Width = 50;
            // 
            // colLayerName
            // 
            this.colLayerName.Caption = "图层";
            this.colLayerName.FieldName = "name";
            this.colLayerName.Name = "colLayerName";
            this.colLayerName.OptionsColumn.AllowEdit = false;
            this.colLayerName.OptionsFilter.AllowAutoFilter = false;
            this.colLayerName.OptionsFilter.AllowFilter = false;
            this.colLayerName.Visible = true;
            this.colLayerName.VisibleIndex = 1;
            this.colLayerName.Width = 200;
            // 
            // colLayerProf
            // 
            this.colLayerProf.Caption = "专业";
            this.colLayerProf.FieldName = "other_name";
            this.colLayerProf.Name = "colLayerProf";
            this.colLayerProf.OptionsColumn.AllowEdit = false;
            this.colLayerProf.OptionsColumn.FixedWidth = true;
            this.colLayerProf.OptionsFilter.AllowAutoFilter = false;
            this.colLayerProf.OptionsFilter.AllowFilter = false;
            this.colLayerProf.Visible = true;
            this.colLayerProf.VisibleIndex = 2;
            this.colLayerProf.Width = 130;
            // 
            // panelName
            // 
            this.panelName.Controls.Add(this.groupBoxName);
            this.panelName.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelName.Location = new System.Drawing.Point(0, 398);
            this.panelName.Margin = new System.Windows.Forms.Padding(4);
            this.panelName.Name = "panelName";
            this.panelName.Size = new System.Drawing.Size(1483, 120);
            this.panelName.TabIndex = 4;
            // 
            // groupBoxName
            // 
            this.groupBoxName.Controls.Add(this.txtDsg);
            this.groupBoxName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBoxName.Location = new System.Drawing.Point(0, 0);
            this.groupBoxName.Margin = new System.Windows.Forms.Padding(4);
            this.groupBoxName.Name = "groupBoxName";
            this.groupBoxName.Padding = new System.Windows.Forms.Padding(4);
            this.groupBoxName.Size = new System.Drawing.Size(1483, 120);
            this.groupBoxName.TabIndex = 0;
            this.groupBoxName.TabStop = false;
            this.groupBoxName.Text = "图纸名称";
            // 
            // txtDsg
            // 
            this.txtDsg.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtDsg.Location = new System.Drawing.Point(4, 25);
            this.txtDsg.Margin = new System.Windows.Forms.Padding(4);
            this.txtDsg.Multiline = true;
            this.txtDsg.Name = "txtDsg";
            this.txtDsg.Size = new System.Drawing.Size(1475, 91);
            this.txtDsg.TabIndex = 0;
            // 
            // panelSOP
            // 
            this.panelSOP.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelSOP.Location = new System.Drawing.Point(4, 4);
            this.panelSOP.Margin = new System.Windows.Forms.Padding(4);
            this.panelSOP.Name = "panelSOP";
            this.panelSOP.Size = new System.Drawing.Size(1483, 270);
            this.panelSOP.TabIndex = 2;
            // 
            // PanelSplitter
            // 
            this.PanelSplitter.Dock = System.Windows.Forms.DockStyle.Top;
            this.PanelSplitter.Location = new System.Drawing.Point(4, 274);
            this.PanelSplitter.Margin = new System.Windows.Forms.Padding(4);
            this.PanelSplitter.Name = "PanelSplitter";
            this.PanelSplitter.Size = new System.Drawing.Size(1483, 4);
            this.PanelSplitter.TabIndex = 4;
            this.PanelSplitter.TabStop = false;
            // 
            // FrmOneKeyBringup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1491, 886);
            this.Controls.Add(this.PanelSplitter);
            this.Controls.Add(this.panelMain);
            this.Controls.Add(this.panelSOP);
            this.Controls.Add(this.panelBottom);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.ImeMode = System.Windows.Forms.ImeMode.On;
            this.Margin = new System.Windows.Forms.Padding(6);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmOneKeyBringup";
            this.Padding = new System.Windows.Forms.Padding(4);
            this.Text = "一键开图";
            this.panelBottom.ResumeLayout(false);
            this.panelBottom.PerformLayout();
            this.panelMain.ResumeLayout(false);
            this.panelCenter.ResumeLayout(false);
            this.groupBoxFiles.ResumeLayout(false);
            this.groupBoxFiles.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).EndInit();
            this.RightClickMenu.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
            this.panel3.ResumeLayout(false);
            this.groupBoxTree.ResumeLayout(false);
            this.groupBoxTree.PerformLayout();
            this.groupBox6.ResumeLayout(false);
            this.groupBox6.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView2)).EndInit();
            this.panelName.ResumeLayout(false);
            this.groupBoxName.ResumeLayout(false);
            this.groupBoxName.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
