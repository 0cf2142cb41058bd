/*
 * Collects print, preview and upload options, a tree of checked files with their external
 * references, and optional SOP and discipline selections, then uploads each checked file to the
 * server. Init must run after construction. InitWf reads the workflow flags, and InitWfData fills
 * the printer and style lists from them. InitGridView then builds the file tree. On submit,
 * btnSubmit_Click validates the input. For each file it either runs a DwgProperties update whose
 * completion handler calls UploadFile, or calls UploadFile directly. UploadFile prints, shares
 * external references, uploads the drawing and records it in a workflow data entity or a catalog
 * link, then setEntityID uploads the discipline copies. The per-submit fields collect results
 * across all files, and workflows start once every file has succeeded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using SYNEVAN.FenraDex.CADExt;
using System.IO;

namespace SYNEVAN.FenraDex.Forms
{
    public partial class FrmSubmitEndProduct : BaseForm
    {
        /// <summary>
        /// The constructor only builds the designer controls and keeps the kit in autocad, which
        /// almost every method reads; no data is loaded until Init runs.
        /// </summary>
        public FrmSubmitEndProduct(AutoCADKit kit)
        {
            InitializeComponent();
            autocad = kit;
        }

        /// <summary>
        /// Discipline table bound to gvPnlSOP. LoadTeamSpecs builds it, UpdateDependSpecs flags its
        /// rows, and setEntityID uploads one copy per checked row; null until coordination mode
        /// loads it.
        /// </summary>
        private DataSet dsFlow;
        private const string s_WfCheckFileGuid = "WfCheckFile_ShowAllFile";
        /// <summary>
        /// Workflow status returned by the server. InitWf forces it to Completed when there is no
        /// workflow entity; it then decides whether the submit box shows, the submit button text
        /// and where btnTeamUser moves.
        /// </summary>
        private string fileStatus;
        /// <summary>
        /// The show* and default* strings hold server flags where only "1" means on; null, empty or
        /// any other value leaves the matching box hidden, disabled or unchanged.
        /// </summary>
        private string showSubmitFile;
        private string showCreatePrintFile;
        private string showFileStyle;
        private string showCreatePreviewFile;
        private string showPreviewFileStyle;
        private string defaultCreatePrintFile;
        private string defaultCreatePreviewFile;
        /// <summary>
        /// Server flag that, when not empty, overrides both file status and the project setting for
        /// the submit box's checked state.
        /// </summary>
        private string showEpFileFlag;
        /// <summary>
        /// When "1", SOP values are checked strictly both in the SOP grid and in CheckSopValues
        /// before a submit.
        /// </summary>
        private string sopCheckFlag;
        /// <summary>
        /// These four workflow strings are passed unchanged to BIMHelper.CreateDataEntity when a
        /// new data entity is created for a selected SOP value.
        /// </summary>
        private string wfCategory;
        private string wfDescription;
        private string wfTitle;
        private string wfAction;
        /// <summary>
        /// False while Init is running, so the first tree build in InitGridView passes false to
        /// CreateBySelectedNode; set to true only after Init has finished.
        /// </summary>
        private bool isInitialized;
        /// <summary>
        /// Workflow entity ID from the server; null whenever the status is Completed. The SOP
        /// panel, data entity creation and workflow start all depend on it.
        /// </summary>
        private string wfEntityID;
        /// <summary>
        /// Name of the workflow task used by FlowService.CreateWfInstance; SendMailAndMessage does
        /// nothing while it is empty.
        /// </summary>
        private string bimTaskName;
        private string currentTaskMenuName;
        private AutoCADKit autocad;
		/// <summary>
		/// Checked file nodes of treeView2, refreshed by GetCheckedFiles in both ShowXRefFiles and
		/// btnSubmit_Click; setEntityID also uploads discipline copies for this list.
		/// </summary>
		private List<TreeNode> nodes;
        /// <summary>
        /// The node UploadFile is working on; setEntityID uses it as the only source file for
        /// updates and non-workflow uploads.
        /// </summary>
        private TreeNode m_CurrentDesignNode;
		/// <summary>
		/// Root of the batch instance returned by CreateBySelectedNode. It is null until the first
		/// tree build, so IsBatch falls back to the current node, and GetFileName walks up to it.
		/// </summary>
		private TreeNode m_BatchInstanceRootNode;
        /// <summary>
        /// Server-provided directory for submitted copies. When empty, GetFileName maps the
        /// work-area path onto the check area instead.
        /// </summary>
        private string submitDirectory;
        /// <summary>
        /// Comma-separated file IDs and version entries of the files uploaded successfully in one
        /// submit; both are reset at the start of btnSubmit_Click.
        /// </summary>
        private StringBuilder sbOfFileID;
        private StringBuilder sbOfVersionNo;
        /// <summary>
        /// Created once with the form and cleared at the start of each submit. UploadFile adds rows
        /// for one organisation, and SendMailAndMessage saves the table for every data entity it
        /// starts a workflow for.
        /// </summary>
        private DataTable replaceDwgRemarkTable = DataUtility.CreateReplaceDwgRemark();
        private string fileNamePrefix;
        private string fileNameSuffix;
        /// <summary>
        /// Frame categories collected from the frame rows of every file in one submit. The list is
        /// reset per submit, and its sorted values are joined into each data entity's frame-type
        /// field.
        /// </summary>
        private List<int> showTJMCValueList;
        /// <summary>
        /// Maps each selected SOP value ID to the data entity created for it during the current
        /// submit, so later files reuse that entity instead of creating another.
        /// </summary>
        private Dictionary<string, string> dataEntityIDCache;
        /// <summary>
        /// Block properties captured by the first file's DwgProperties update and passed to
        /// StartUpdate for each following file of the batch.
        /// </summary>
        private string batchProperty;
        /// <summary>
        /// SOP subject ID checked by CheckDefaultSOPDataID. Empty hides the SOP panel, skips SOP
        /// validation, and filters which panel events refresh the discipline dependencies.
        /// </summary>
        private string defaultSOPSubjectName;
        /// <summary>
        /// Process files loaded once by LoadDisabledProcessFiles; later calls use this cached set
        /// whatever dataEntityID they pass.
        /// </summary>
        private DataSet dsAll;
        /// <summary>
        /// Heights recorded at the end of InitWf, after hidden print panels have been subtracted;
        /// treeView2_AfterCheck resizes from these baselines instead of from the current heights.
        /// </summary>
        private int panelHeight;
        private int sealPanelHeight;
        /// <summary>
        /// Path and property string of the last discipline copy made by UploadTeamSpecFile. They
        /// persist across calls and submits, so a later copy with the same file name reuses them.
        /// </summary>
        private string lastBringupFilePath;
        private string lastBringupPropStr;
        /// <summary>
        /// Upload helper created anew for each submit with the form title; its FullUploadDwg flag
        /// is switched on only around each drawing upload.
        /// </summary>
        private BIMFile _bimFile;

        /// <summary>
        /// 窗口初始化
        /// </summary>
        /// <returns>成功返回true,失败返回false</returns>
        public Boolean Init()
        {
            // The xref grid starts hidden with the tree group filling the form; ShowXRefFiles
            // shows it once a checked DWG has work-area external references.
            this.HideXRefGroup();
            // InitWf must run first because it sets fileStatus and the show flags that InitWfData
            // and InitGridView read; when it fails, Init returns false before any list is filled.
            if (!this.InitWf())
            {
                return this.isInitialized;
            }

            this.InitWfData();

            // The tree is built while isInitialized is still false, so CreateBySelectedNode is
            // told this is the first build; its AfterCheck handler was already attached in InitWf.
            this.InitGridView();

            BIMHelper.InitDataGridView(this.dataGridView1);

            // Each print combo shows its full text as a tooltip on hover, because long printer,
            // paper and style names can be cut off in the box.
            this.cbPrinterName.MouseEnter += new EventHandler(this.cbContrls_MouseEnter);
            this.cbPreviewPrinterName.MouseEnter += new EventHandler(this.cbContrls_MouseEnter);
            this.cbPrintRanges.MouseEnter += new EventHandler(this.cbContrls_MouseEnter);
            this.cbPreviewPrintRanges.MouseEnter += new EventHandler(this.cbContrls_MouseEnter);
            this.cbStyleSheets.MouseEnter += new EventHandler(this.cbContrls_MouseEnter);
            this.cbPreviewStyleSheets.MouseEnter += new EventHandler(this.cbContrls_MouseEnter);

            this.isInitialized = true;
            return this.isInitialized;
        }

        /// <summary>
        /// Read before the first tree build, when m_BatchInstanceRootNode is still null, so
        /// InitGridView decides from autocad.CurrentNode; after the build GetFileName decides from
        /// the batch root.
        /// </summary>
        public bool IsBatch
        {
            get
            {
                TreeNode tn = this.m_BatchInstanceRootNode;
                if (tn == null) tn = this.autocad.CurrentNode;
                // The batch root node wins over the current node; a node whose tag is not a
                // DesignNodeTag throws here.
                BIMDesignPanel.DesignNodeTag tag = tn.Tag as BIMDesignPanel.DesignNodeTag;
                return tag.CatalogDataRow != null;
            }
        }

		/// <summary>
		/// Builds treeView2. Every branch ends in cbTwoDimensional_CheckedChanged, either directly
		/// or through InitFormHandler, and a workflow update rebuilds it once more.
		/// </summary>
		private void InitGridView()
		{
            // Only batch mode with the manual process type offers the 2D choice; every other case
            // builds the tree as 3D through InitFormHandler.
            if (this.IsBatch)
            {
                string processType = BIMConfig.GetBIMValue(BIMConfig.ProjectBIMBatchWorkFlowSetting.ProcessType);
                // In manual batch mode the 2D box decides how the file tree is built; the handler
                // runs once directly and is detached before reattaching so it is never attached
                // twice.
                if (processType == ProjectBIMBatchWorkFlowProcessType.手动构建)
                {
                    this.cbTwoDimensional.Show(); this.cbTwoDimensional.BringToFront();
                    // The box starts checked when the project's DWG process category equals the 二维
                    // value, which makes the rebuild pass false as its 3D flag.
                    this.cbTwoDimensional.Checked = BIMConfig.GetBIMValue(BIMConfig.ProjectBIMBatchWorkFlowSetting.DWGProcessCategory) == ProjectBIMBatchWorkFlowDWGProcessCategory.二维;
                    this.cbTwoDimensional_CheckedChanged(null, null);
                    this.cbTwoDimensional.CheckedChanged -= new EventHandler(this.cbTwoDimensional_CheckedChanged);
                    this.cbTwoDimensional.CheckedChanged += new EventHandler(this.cbTwoDimensional_CheckedChanged);
                }
                else
                {
                    this.InitFormHandler();
                }
            }
            else
            {
                this.InitFormHandler();
            }
			// A workflow update rebuilds the tree a second time through InitFormHandler, which
			// clears the 2D box.
			if (autocad.IsUpdateWfFile)
			{
				InitFormHandler();

                // The append box itself is shown and checked by InitWf in update mode; here only
                // its label changes when the kit asks to append.
                if (this.autocad.IsAppendWfFile)
				    this.cbAppendWfFile.Text = "追加文件";	
			}

        }

        /// <summary>
        /// Fills printer, paper, style, print type and category lists, then restores the last saved
        /// choices. Server options are applied last so they can override them. It reads fileStatus,
        /// so it must run after InitWf.
        /// </summary>
        private void InitWfData()
        {
            // Any pending AutoCAD command is cancelled before printer and style data are read from
            // it.
            this.autocad.Cancel(null);

            // Both lists are read from AutoCAD with a null argument; a null result leaves the
            // matching boxes empty, so btnSubmit_Click later refuses a print until a printer is
            // chosen.
            string[] printerNames = this.autocad.GetPrinterName(null);
            string[] styleSheets = this.autocad.GetPrintStyle(null);
            DataSet dsPrintType = DataUtility.GetPrintType();
            string[] endProductCategory = DataUtility.GetEndProductCategory();


            if (printerNames != null)
            {
                this.cbPrinterName.Items.AddRange(printerNames);
                this.cbPreviewPrinterName.Items.AddRange(printerNames);
            }

            if (styleSheets != null)
            {
                this.cbStyleSheets.Items.AddRange(styleSheets);
                // The first style sheet is preselected so the style check in btnSubmit_Click
                // passes without user input when any style exists.
                if (cbStyleSheets.Items.Count > 0) cbStyleSheets.SelectedIndex = 0;
                this.cbPreviewStyleSheets.Items.AddRange(styleSheets);
                if (cbPreviewStyleSheets.Items.Count > 0) cbPreviewStyleSheets.SelectedIndex = 0;
            }

            if (dsPrintType != null)
            {
                // Only print types with FLAG=1 are offered when the column exists; otherwise all
                // are listed.
                if (dsPrintType.Tables[0].Columns.Contains("FLAG"))
                {
                    dsPrintType.Tables[0].DefaultView.RowFilter = "FLAG=1";
                }
                // Binding to DefaultView lets the FLAG filter above apply to the list;
                // SelectedValue is then the PRINT_ID, which is what is saved and restored.
                this.cbEndCate.DataSource = dsPrintType.Tables[0].DefaultView;
                this.cbEndCate.ValueMember = "PRINT_ID";
                this.cbEndCate.DisplayMember = "PRINT_CAPTION";

                if (dsPrintType.Tables[0].DefaultView.Count > 0) cbEndCate.SelectedIndex = 0;
            }
            // With no product categories the label and box are hidden, so UploadFile reads an
            // empty category from cbCategory.Text.
            if (endProductCategory != null && endProductCategory.Length > 0)
            {
                this.cbCategory.Items.AddRange(endProductCategory);
                if (cbCategory.Items.Count > 0) cbCategory.SelectedIndex = 0;
            }
            else
            {
                this.lblCategory.Hide();
                this.cbCategory.Hide();
                if (this.fileStatus == WorkFlowProcessStatus.InProcess)
                {
                    // With no categories the receiver button moves into the freed space, whose
                    // position depends on whether a workflow is in process.
                    this.btnTeamUser.Location = this.lblCategory.Location;
                }
                else
                {
                    this.btnTeamUser.Location = this.cbSubmitFile.Location;
                }
            }

            // The printer handlers are attached only after the lists are filled, so filling does
            // not clear the paper sizes.
            this.cbPrinterName.SelectedIndexChanged += new EventHandler(cbPrinterName_SelectedIndexChanged);
            this.cbPreviewPrinterName.SelectedIndexChanged += new EventHandler(cbPreviewPrinterName_SelectedIndexChanged);
            // The stamp box takes its visibility, enabled state and checked state from three
            // separate project settings, each on only when its value is exactly "是".
            bool isFrmTsh = BIMConfig.GetBIMValue(BIMConfig.ProjectBIMWorkFlowSetting.PrintStampIsFrmPrint) == "是";
            bool v1 = BIMConfig.GetBIMValue(BIMConfig.ProjectBIMWorkFlowSetting.AllowPrintStamp) == "是";
            bool v2 = BIMConfig.GetBIMValue(BIMConfig.ProjectBIMWorkFlowSetting.AllowSetFrameType) == "是";
            this.cbPDFPrintStamp.Visible = isFrmTsh;
            this.cbPDFPrintStamp.Enabled = v1;
            this.cbPDFPrintStamp.Checked = v2;
            // Saved values are read under fixed keys; the printer name is stored under the
            // ResetIdName entry, matching how btnSubmit_Click writes it back.
            string v4 = BIMSetting.GetSetting(BIMSetting.CustomSettingEntity.LastUploadSetting_CbResetIdName, "cbResetIdName");
            string v6 = BIMSetting.GetSetting(BIMSetting.CustomSettingEntity.LastUploadSetting_CbPrintRanges, "cbPrintRanges");
            string v5 = BIMSetting.GetSetting(BIMSetting.CustomSettingEntity.LastUploadSetting_CbStyleSheets, "cbStyleSheets");
            string v7 = BIMSetting.GetSetting(BIMSetting.CustomSettingEntity.LastUploadSetting_CbEndCate, "cbEndCate");
            string v8 = BIMSetting.GetSetting(BIMSetting.CustomSettingEntity.LastUploadSetting_CbIsZhaoTu, "cbIsZhaoTu");
            string v13 = BIMSetting.GetSetting(BIMSetting.CustomSettingEntity.LastUploadSetting_CbXuanZhuan, "cbXuanZhuan");
            // Last-used values are restored by Text; on a DropDownList a value no longer in the
            // list leaves the selection unchanged.
            this.cbPrinterName.Text = v4;
            // The paper size is restored after the printer because selecting a printer clears
            // cbPrintRanges and refills it with that printer's sizes.
            this.cbPrintRanges.Text = v6;
            this.cbStyleSheets.Text = v5;
            this.cbExchangePrintRanges.Checked = v13 == "是";
            // An empty saved print type keeps the first type selected above instead of clearing
            // the selection.
            if (!string.IsNullOrEmpty(v7))
            {
                this.cbEndCate.SelectedValue = v7;
            }

            string v11 = BIMSetting.GetSetting(BIMSetting.CustomSettingEntity.LastUploadSetting_CbPreviewPrinterName, "cbPreviewPrinterName");
            string v9 = BIMSetting.GetSetting(BIMSetting.CustomSettingEntity.LastUploadSetting_CbPreviewPrintRanges, "cbPreviewPrintRanges");
            string v10 = BIMSetting.GetSetting(BIMSetting.CustomSettingEntity.LastUploadSetting_CbPreviewStyleSheets, "cbPreviewStyleSheets");
            // Same order for preview: the printer selection refills the preview paper list before
            // the saved preview paper is applied.
            this.cbPreviewPrinterName.Text = v11;
            this.cbPreviewPrintRanges.Text = v9;
            this.cbPreviewStyleSheets.Text = v10;
            this.cbZhaoTu.Checked = v8 == "是";

            // Each dropdown is widened so its longest item is readable when open.
            BIMHelper.SetComboboxDropDownWidth(cbPrinterName);
            BIMHelper.SetComboboxDropDownWidth(cbPrintRanges);
            BIMHelper.SetComboboxDropDownWidth(cbStyleSheets);
            BIMHelper.SetComboboxDropDownWidth(cbPreviewPrinterName);
            BIMHelper.SetComboboxDropDownWidth(cbPreviewPrintRanges);
            BIMHelper.SetComboboxDropDownWidth(cbPreviewStyleSheets);

            // Server print settings are applied after the saved ones, so they override the user's
            // last choices.
            BIMHelper.SetPrintOptionsFromServer(null, false,
                cbPrinterName,
                cbPrintRanges,
                cbStyleSheets,
                cbZhaoTu,
                lblEndCate,
                cbEndCate,
                lblCategory,
                cbCategory,
                null,
                cbExchangePrintRanges);

            BIMHelper.SetPrintOptionsFromServer(null, true,
                cbPreviewPrinterName,
                cbPreviewPrintRanges,
                cbPreviewStyleSheets);
        }

        /// <summary>
        /// Any change of preview printer discards the previous paper choice and loads the new
        /// printer's paper sizes, selecting the first one.
        /// </summary>
        private void cbPreviewPrinterName_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.cbPreviewPrintRanges.Items.Clear();
            // The paper list stays empty for no printer or the "None" printer.
            if (string.IsNullOrEmpty(cbPreviewPrinterName.Text)) return;
            if (cbPreviewPrinterName.Text == BaseForm.DefaultID) return;

            // The sizes come from AutoCAD for the chosen plotter; a null result leaves the list
            // empty, which blocks a preview submit.
            string[] printSize = this.autocad.GetPrintSize(null, cbPreviewPrinterName.Text);
            if (printSize != null)
            {
                this.cbPreviewPrintRanges.Items.AddRange(printSize);
                if (cbPreviewPrintRanges.Items.Count > 0)
                {
                    cbPreviewPrintRanges.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Same refill for the print file: the paper list always belongs to the selected printer,
        /// and the first size is selected by default.
        /// </summary>
        private void cbPrinterName_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.cbPrintRanges.Items.Clear();
            // An empty or "None" printer leaves the paper list empty, which btnSubmit_Click
            // reports if print files are requested.
            if (string.IsNullOrEmpty(cbPrinterName.Text)) return;
            if (cbPrinterName.Text == BaseForm.DefaultID) return;

            string[] printSize = this.autocad.GetPrintSize(null, cbPrinterName.Text);
            if (printSize != null)
            {
                this.cbPrintRanges.Items.AddRange(printSize);
                if (cbPrintRanges.Items.Count > 0)
                {
                    cbPrintRanges.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Reads the workflow state for the current menu, catalog and file, then shows, hides,
        /// enables and presets the submit, print and preview controls and sizes the panels. Returns
        /// false when the server blocks the dialog or any step fails.
        /// </summary>
        private Boolean InitWf()
        {
            try
            {
                // TaskName goes in as null and comes back filled only when the server refuses the
                // dialog.
                string TaskName = null;
                // One server call fills every workflow flag and string through out parameters; all
                // the layout decisions below read these fields.
                DataUtility.GetToLastVersionSetFlow(this.autocad.MenuID, this.autocad.CatalogID,
                    this.autocad.FileID, out this.fileStatus, out showSubmitFile, out showCreatePrintFile, out showFileStyle, out showCreatePreviewFile,
                    out showPreviewFileStyle, out wfEntityID, out bimTaskName, out currentTaskMenuName, out submitDirectory, out defaultCreatePrintFile, out defaultCreatePreviewFile,
                    out showEpFileFlag, out sopCheckFlag, out wfCategory, out wfDescription, out wfTitle, out wfAction, ref TaskName);
                // A non-empty task name here is a blocking message from the server; the dialog
                // does not open.
                if (!string.IsNullOrEmpty(TaskName))
                {
                    BIMHelper.ShowMessage(TaskName);
                    return false;
                }

                // No workflow entity means the file is treated as completed, and a completed file
                // never keeps a workflow entity.
                if (string.IsNullOrEmpty(wfEntityID))
                {
                    this.fileStatus = WorkFlowProcessStatus.Completed;
                }
                if (this.fileStatus == WorkFlowProcessStatus.Completed)
                {
                    this.wfEntityID = null;
                }

                // Project-level default for the submit box; it is applied only when the setting is
                // not empty.
                string bimValue = BIMConfig.GetBIMValue(BIMConfig.ProjectBIMWorkFlowSetting.CreatePrintFile);

                // Print and preview boxes appear only when the server flag is "1"; the file status
                // controls the submit box separately.
                this.cbCreatePrintFile.Visible = this.showCreatePrintFile == "1";
                this.cbCreatePreviewFile.Visible = this.showCreatePreviewFile == "1";
                this.cbSubmitFile.Visible = this.fileStatus == WorkFlowProcessStatus.Completed;
                this.cbSubmitFile.Checked = this.fileStatus == WorkFlowProcessStatus.Completed;

                // Precedence for the submit box: file status, then the project setting, then the
                // server flag, each overriding the last.
                if (!string.IsNullOrEmpty(bimValue))
                {
                    this.cbSubmitFile.Checked = bimValue == "是";
                }

                if (!string.IsNullOrEmpty(showEpFileFlag))
                {
                    this.cbSubmitFile.Checked = showEpFileFlag == "1";
                }

                // Enabled state comes from separate flags, so a box can be visible but locked at
                // its server default.
                this.cbCreatePrintFile.Enabled = this.showFileStyle == "1";
                this.cbCreatePreviewFile.Enabled = this.showPreviewFileStyle == "1";
                this.cbSubmitFile.Enabled = this.showSubmitFile == "1";

                // A server default applies only to a box that is shown and only when the default
                // is not empty; otherwise the designer state stays.
                if (this.showCreatePrintFile == "1" && !string.IsNullOrEmpty(this.defaultCreatePrintFile))
                {
                    this.cbCreatePrintFile.Checked = this.defaultCreatePrintFile == "1";
                }

                if (this.showCreatePreviewFile == "1" && !string.IsNullOrEmpty(this.defaultCreatePreviewFile))
                {
                    this.cbCreatePreviewFile.Checked = this.defaultCreatePreviewFile == "1";
                }

                // 以下为修改窗口隐藏某些控件时候窗口的高度
                this.panelPrint.Visible = this.showCreatePrintFile == "1";
				this.panelImage.Visible = this.showCreatePreviewFile == "1";
				// The bottom panel shrinks by the height of each hidden print panel so no gap
				// remains.
				if (this.showCreatePrintFile != "1")
					this.panel1.Height -= this.panelPrint.Height;
				if (this.showCreatePreviewFile != "1")
					this.panel1.Height -= this.panelImage.Height;

                this.lblEndCate.Visible = this.showCreatePrintFile == "1";
                this.cbEndCate.Visible = this.showCreatePrintFile == "1";
                // Without a workflow entity the file is handled as completed, so the SOP panel and
                // its splitter are hidden.
                if (string.IsNullOrEmpty(wfEntityID))
                {
                    sopPanel.Visible = false;
                    this.splitter1.Visible = false;
                }
                else
                {
                    // The configured SOP subject is checked by CheckDefaultSOPDataID; an empty
                    // result hides the SOP panel and splitter.
                    this.defaultSOPSubjectName = BIMConfig.GetBIMValue(BIMConfig.ProjectBIMWorkFlowSetting.SOPBaseDataDescription);
                    this.defaultSOPSubjectName = BIMHelper.CheckDefaultSOPDataID(this.defaultSOPSubjectName);
                    this.sopPanel.Visible = !string.IsNullOrEmpty(this.defaultSOPSubjectName);
                    this.splitter1.Visible = !string.IsNullOrEmpty(this.defaultSOPSubjectName);
                    if (string.IsNullOrEmpty(defaultSOPSubjectName) && !DataService.ExistsOtherTaskModel)
                    {
                        // Without SOP data or other task models the SOP panel is dropped and the
                        // form loses half its height.
                        this.Height -= this.sopPanel.Height / 2;
                    }
                    else
                    {
                        // The SOP grid is bound to the current node's task and raises
                        // sopPanel_DataChanged, which keeps the discipline dependency flags in
                        // step with the SOP choice.
                        int taskId = BIMHelper.GetTaskId(this.autocad.CurrentNode);
                        BIMHelper.InitSOPVGrid(this.defaultSOPSubjectName, this.autocad.CatalogID, this.sopPanel, taskId, true, this.wfCategory, this.sopCheckFlag == "1", this.wfEntityID, true, new EventHandler(this.sopPanel_DataChanged));
                    }
                }

                // A workflow update never submits a new deliverable: submit is hidden and
                // unchecked, and append takes its place.
                if (this.autocad.IsUpdateWfFile)
                {
                    this.sopPanel.Visible = false;
                    this.cbSubmitFile.Visible = false;
                    this.cbSubmitFile.Checked = false;
                    this.cbAppendWfFile.Checked = true;
                    // The append box takes the submit box's place, so the layout keeps no gap in
                    // update mode.
                    this.cbAppendWfFile.Location = this.cbSubmitFile.Location;
                    this.cbAppendWfFile.Visible = true;
                }

                // 调整图框高度
                this.panelHeight = this.panel1.Height;
                this.sealPanelHeight = this.panSealInfo.Height;
                // AfterCheck is attached here, before InitGridView builds the tree, so every check
                // change reloads the xref grid and the seal options.
                this.treeView2.AfterCheck += new TreeViewEventHandler(this.treeView2_AfterCheck);

                if (BIMConfig.EnableCheckFlowCooperate)
                {
                    // Coordination mode makes the lower panel half again as tall to fit the
                    // discipline grid.
                    panel7.Height = panel7.Height + panel7.Height / 2;

                    this.groupteamsopdata.Visible = true;
                    this.InitTeamSOP();
                }
                else
                {
                    this.groupteamsopdata.Visible = false;
                }

                // The export box is checked by default, and ShowXRefFiles copies its state into
                // the CHECK_FLAG of each new work-area xref row.
                this.cbExportRefDwg.Checked = true;
                // Called directly so the submit button text matches the submit box state set
                // above.
                this.cbSubmitFile_CheckedChanged(null, null);
            }
            catch (Exception ex)
            {
                // Message exceptions reach the caller; all others are logged and the dialog
                // reports failure.
                if (ex is MsgException) throw ex; 

                // The failure is only logged; Init then returns false with isInitialized still
                // false.
                Log.Write(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Re-flags the coordinating disciplines against the tasks that depend on the chosen SOP
        /// values. It runs after LoadTeamSpecs and on each change of the default SOP panel.
        /// </summary>
        private void UpdateDependSpecs()
        {
            string selectedValue = BIMHelper.GetSOPValues(sopPanel);
            // Nothing changes unless coordination is enabled, an SOP value is chosen and dsFlow
            // has been loaded; existing CHECK_FLAG values then stay as they were.
            if (!(!string.IsNullOrEmpty(selectedValue) && BIMConfig.EnableCheckFlowCooperate) || this.dsFlow == null)
                return;

            // Dependent task spaces are fetched for the selected SOP values within the current
            // project; each discipline's flag is then overwritten with the lookup result.
            DataSet dsDepend = DataUtility.GetDependsTaskSpaces(selectedValue, WebService.s_Proj_id);
            foreach (DataRow dr in dsFlow.Tables[0].Rows)
            {
                // Flags each coordinating discipline as checked when its TASK_ID appears among the
                // dependent task IDs returned for the current SOP selection; the ID is
                // concatenated into the filter unquoted, so it must be numeric.
                dr["CHECK_FLAG"] = dsDepend.Tables[0].Select("ID=" + dr["TASK_ID"]?.ToString() + "").Length != 0;
            }
            gvPnlSOP.RefreshDataSource();
        }

        /// <summary>
        /// Cancels without uploading; none of the last-used settings are saved, because
        /// btnSubmit_Click writes them only after validation.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Adds a frame category for every row of the first table of dsAll whose XREF_TDBK resolves
        /// to block info; rows with no block info add nothing.
        /// </summary>
        private void GetFrameTypeValueFromFrame(DataSet dsAll, DataSet dsXrefAll)
        {
            // The list normally exists because btnSubmit_Click resets it per submit, so categories
            // accumulate over all files of one submit.
            if (this.showTJMCValueList == null)
            {
                this.showTJMCValueList = new List<int>();
            }
            // Each frame block adds one category: 2 for a catalog frame, 1 for a cover, 3
            // otherwise; duplicates are skipped and the list is sorted, e.g. cover and drawing
            // give [1,3].
            foreach (DataRow dr in dsAll.Tables[0].Rows)
            {
                DataRow drShowTDBK = CadUtility.GetBlockInfo(dr["XREF_TDBK"].ToString());
                if (drShowTDBK != null)
                {
                    // SHOW_VALUE_0 must be numeric; Convert.ToInt32 throws otherwise, which aborts
                    // the current file's upload.
                    int itemValueID = Convert.ToInt32(drShowTDBK["SHOW_VALUE_0"]);

                    if (CadUtility.IsMuLu(itemValueID))
                    {
                        if (!this.showTJMCValueList.Contains(2))
                        {
                            this.showTJMCValueList.Add(2);
                        }
                    }
                    else
                    {
                        if (CadUtility.IsFengMian(drShowTDBK))
                        {
                            if (!this.showTJMCValueList.Contains(1))
                            {
                                this.showTJMCValueList.Add(1);
                            }
                        }
                        else
                        {
                            if (!this.showTJMCValueList.Contains(3))
                            {
                                this.showTJMCValueList.Add(3);
                            }
                        }
                    }
                }
            }

            // Sorting gives a stable ascending order, so the joined frame-type value does not
            // depend on file order.
            if (this.showTJMCValueList.Count > 0)
            {
                this.showTJMCValueList.Sort();
            }
        }

        /// <summary>
        /// Runs the whole submit: validation, saving the last-used settings, freshness and xref
        /// checks, per-file uploads with an option to continue after a failure, and, once all
        /// succeed, frame types, the Completed callback, closing the form and starting workflows.
        /// </summary>
        private void btnSubmit_Click(object source, EventArgs e)
        {
            try
            {
                // True only when print files are requested; it switches off frame property
                // handling further down.
                bool createPrint = false;
                // The button is disabled for the whole run and re-enabled in finally, so early
                // returns and exceptions also restore it.
                this.btnSubmit.Enabled = false;

                // The replacement remark table is cleared so remarks from a previous run are not
                // saved again.
                this.replaceDwgRemarkTable.Rows.Clear();

                // A new upload helper per submit keeps queued methods and flags from a previous
                // run from leaking into this one.
                this._bimFile = new BIMFile(this.Text);

                // Per-submit collections are reset here; UploadFile and GetFrameTypeValueFromFrame
                // fill them file by file.
                this.showTJMCValueList = new List<int>();
                this.dataEntityIDCache = new Dictionary<string, string>();
                // Print settings are validated only when the print box is visible and checked; a
                // hidden box skips every print check.
                if (cbCreatePrintFile.Visible && cbCreatePrintFile.Checked)
                {
                    createPrint = true;
                    if (string.IsNullOrEmpty(cbPrinterName.Text))
                    {
                        BIMHelper.ShowMessage("请先选择打印机。");
                        cbPrinterName.Focus();
                        return;
                    }
                    // DefaultID is the printer entry that the message reports as "None", which
                    // cannot produce a file.
                    if (cbPrinterName.Text == DefaultID)
                    {
                        BIMHelper.ShowMessage(@"打印机名称是""None""，请重新选择为其它打印机。");
                        cbPrinterName.Focus();
                        return;
                    }
                    if (string.IsNullOrEmpty(cbPrintRanges.Text))
                    {
                        BIMHelper.ShowMessage("请先选择图纸幅面。");
                        cbPrintRanges.Focus();
                        return;
                    }
                    if (string.IsNullOrEmpty(cbStyleSheets.Text))
                    {
                        BIMHelper.ShowMessage("请先选择打印文件样式表。");
                        cbStyleSheets.Focus();
                        return;
                    }
                    if (string.IsNullOrEmpty(cbEndCate.Text))
                    {
                        BIMHelper.ShowMessage("请先选择文件格式。");
                        cbEndCate.Focus();
                        return;
                    }
                }

                // Preview settings are validated the same way but have no print type; the first
                // missing value focuses its box and stops the submit.
                if (cbCreatePreviewFile.Visible && cbCreatePreviewFile.Checked)
                {
                    if (string.IsNullOrEmpty(cbPreviewPrinterName.Text))
                    {
                        BIMHelper.ShowMessage("请先选择预览文件打印机。");
                        cbPreviewPrinterName.Focus();
                        return;
                    }
                    if (cbPreviewPrinterName.Text == DefaultID)
                    {
                        BIMHelper.ShowMessage(@"打印机名称是""None""，请重新选择为其它打印机。");
                        cbPreviewPrinterName.Focus();
                        return;
                    }
                    if (string.IsNullOrEmpty(cbPreviewPrintRanges.Text))
                    {
                        BIMHelper.ShowMessage("请先选择预览文件图纸幅面。");
                        cbPreviewPrintRanges.Focus();
                        return;
                    }
                    if (string.IsNullOrEmpty(cbPreviewStyleSheets.Text))
                    {
                        BIMHelper.ShowMessage("请先选择预览文件样式表。");
                        cbPreviewStyleSheets.Focus();
                        return;
                    }
                }

                // SOP values are checked only for real submissions with a default SOP subject.
                if ((this.sopPanel.Visible || BIMConfig.isSOPValueRequired) && this.IsSubmitFile() && !string.IsNullOrEmpty(this.defaultSOPSubjectName))
                {
                    if (!BIMHelper.CheckSopValues(this.sopPanel, this.sopCheckFlag == "1", true))
                    {
                        return;
                    }
                }

                // The checked nodes are reread from the tree, so any check change since the last
                // grid load is included.
                BIMHelper.GetCheckedFiles(treeView2, null, ref this.nodes);
                if (this.nodes.Count == 0)
                {
                    BIMHelper.ShowMessage("请选择上传的文件。");
                    treeView2.Focus();
                    return;
                }

                // In update mode the design panel checks the submit and fetches the latest files
                // first; a false result stops before anything is saved.
                if (this.autocad.IsUpdateWfFile)
                {
                    if (!BIMDesignPanel.Instance.CheckSubmitAndGetLatestFiles(this._bimFile, this.nodes))
                    {
                        return;
                    }
                }

                // Receives the error text of the last processed file and becomes the body of the
                // continue prompt.
                string outFilePath = null;

                // 记录默认存储位置
                BIMSetting.SetSetting(BIMSetting.CustomSettingEntity.LastUploadSetting_CbResetIdName, "cbResetIdName", this.cbPrinterName.Text);
                BIMSetting.SetSetting(BIMSetting.CustomSettingEntity.LastUploadSetting_CbPrintRanges, "cbPrintRanges", this.cbPrintRanges.Text);
                BIMSetting.SetSetting(BIMSetting.CustomSettingEntity.LastUploadSetting_CbStyleSheets, "cbStyleSheets", this.cbStyleSheets.Text);
                // With no print type selected, the saved entry is left unchanged instead of being
                // cleared.
                if (this.cbEndCate.SelectedValue != null)
                {
                    BIMSetting.SetSetting(BIMSetting.CustomSettingEntity.LastUploadSetting_CbEndCate, "cbEndCate", this.cbEndCate.SelectedValue.ToString());
                }
                BIMSetting.SetSetting(BIMSetting.CustomSettingEntity.LastUploadSetting_CbPreviewPrinterName, "cbPreviewPrinterName", this.cbPreviewPrinterName.Text);
                BIMSetting.SetSetting(BIMSetting.CustomSettingEntity.LastUploadSetting_CbPreviewPrintRanges, "cbPreviewPrintRanges", this.cbPreviewPrintRanges.Text);
                BIMSetting.SetSetting(BIMSetting.CustomSettingEntity.LastUploadSetting_CbPreviewStyleSheets, "cbPreviewStyleSheets", this.cbPreviewStyleSheets.Text);
                BIMSetting.SetSetting(BIMSetting.CustomSettingEntity.LastUploadSetting_CbXuanZhuan, "cbXuanZhuan", this.cbExchangePrintRanges.Checked ? "是" : "否");
                BIMSetting.SetSetting(BIMSetting.CustomSettingEntity.LastUploadSetting_CbIsZhaoTu, "cbIsZhaoTu", this.cbZhaoTu.Checked ? "是" : "否");

                bool allSuccess = false;
                this.sbOfFileID = new StringBuilder();
                this.sbOfVersionNo = new StringBuilder();

                // The current time is used as the batch text for every file of this submit,
                // through UploadFile's message argument or dp.PrintBatch.
                string message = DateTime.Now.ToString();

                string fileNameHandler = BIMConfig.GetBIMValue(BIMConfig.ProjectBIMWorkFlowSetting.FileNameHandlerFlag);
                // Frame property handling is only done when print files are made.
                if (!createPrint)
                {
                    fileNameHandler = "否";
                }
                // The print type row decides whether barcodes are used (caption "蓝图") and which
                // layers are not plotted, when the UNPLOTLAYER column exists.
                DataRowView cur = this.cbEndCate.SelectedItem as DataRowView;
                bool barcode = cur != null && cur["PRINT_CAPTION"].ToString() == "蓝图";
                // A print type table without UNPLOTLAYER gives null here; ShowUnplotlayerConfirm
                // decides whether the user must confirm, and a refusal stops the submit.
                string unplotlayer = cur != null && cur.Row.Table.Columns.Contains("UNPLOTLAYER") ? cur["UNPLOTLAYER"].ToString() : null;

                if (!BIMHelper.ShowUnplotlayerConfirm(unplotlayer))
                {
                    return;
                }

                //检查是否本地最新
                List<TreeNode> checkedNodes = new List<TreeNode>();
                // Only in local disk mode are unlocked files checked for being out of date; a user
                // may decline the download and continue with the older copy.
                if (BIMHelper.IsLocalDiskMode)
                {
                    foreach (TreeNode node in this.nodes)
                    {
                        if (!BIMHelper.CheckIsFileLockedByCurrentUser(node) && !BIMHelper.CheckIsLatestVersion(node, true))
                        {
                            checkedNodes.Add(node);
                        }
                    }
                }

                // The download dialog lists only the stale files found above; cancelling it
                // continues the submit with the local copies.
                if (checkedNodes.Count > 0)
                {
                    using (FrmSelectFiles3 frm = new FrmSelectFiles3(checkedNodes, "下载"))
                    {
                        frm.Text = "文件不是本地最新的, 下载本地最新";
                        if (frm.ShowDialog() == DialogResult.OK)
                        {
                            List<TreeNode> selectedNodes = frm.GetSelectedNodes();
                            using (Progress progress = new Progress(selectedNodes.Count, "正在下载本地最新文件中"))
                            {
                                foreach (TreeNode node in selectedNodes)
                                {
                                    progress.Next();

                                    // Each selected file is downloaded to its own local path with
                                    // the server ID and version from its node tag.
                                    string localPath = BIMDesignPanel.Instance.GetFilePath(node);
                                    // The drawing is closed before download so the new version can
                                    // overwrite it.
                                    CadUtility.Close(localPath);
                                    BIMDesignPanel.DesignNodeTag tag = node.Tag as BIMDesignPanel.DesignNodeTag;
                                    _bimFile.DownloadDwgFile(localPath, tag.GetFileID(), tag.GetFileVersionNo());
                                }
                            }
                        }
                    }
                }

                // The returned flag is reused for the next checks; any false result ends the
                // submit without uploading.
                bool isBothLayerColor = DwgHelper.CheckSubmitFileVersion(this.nodes, this.Text);
                if (!isBothLayerColor)
                {
                    return;
                }

                // Changed xrefs the user left unchecked must either be added to the submit or the
                // submit stops.
                List<DataRow> unselectedXrefRows = this.GetXRefSelectedFiles();
                // Only changed, unchecked rows in the filtered grid count; other users' rows and
                // unchanged rows do not trigger the prompt.
                if (unselectedXrefRows.Count > 0)
                {
                    List<string> owners = new List<string>();
                    List<string> fileNames = new List<string>();
                    foreach (DataRow row in unselectedXrefRows)
                    {
                        string fileName = row["FILE_NAME"].ToString();
                        string owner = row["DESIGN_USER_REALNAME"].ToString();
                        // File names and owners are collected without duplicates, and empty owners
                        // are skipped, so the prompt names each only once.
                        if (!fileNames.Contains(fileName))
                        {
                            fileNames.Add(fileName);
                        }
                        if (!string.IsNullOrEmpty(owner) && !owners.Contains(owner))
                        {
                            owners.Add(owner);
                        }
                    }
                    string ownerText = string.Empty;
                    // The prompt names only the first file and first owner, adding "等" when there
                    // are more.
                    string fileText = fileNames.Count == 1 ? fileNames[0] : fileNames[0] + "等";
                    if (owners.Count > 0)
                    {
                        ownerText = (owners.Count == 1 ? owners[0] : owners[0] + "等人") + "的";
                    }
                    string question = string.Format("{0}外部参照“{1}”已修改但未勾选提交，是否一起提交？", ownerText, fileText);
                    using (FrmMsgBox msgBox = new FrmMsgBox(question, "提示", "外部参照"))
                    {
                        if (msgBox.ShowDialog() == DialogResult.OK)
                        {
                            foreach (DataRow row in unselectedXrefRows)
                            {
                                // Accepting marks the rows checked and existing, so
                                // GetXReffilesOfCurrnetNode returns them and they are shared
                                // together with their parent file.
                                row["CHECK_FLAG"] = true;
                                row["EXISTED_FLAG"] = true;
                            }
                        }
                        else
                        {
                            return;
                        }
                    }
                }

                //检查是否转角
                if (!BIMConfig.AllowUCS)
                {
                    // When UCS use is not allowed, every file must be in the world coordinate
                    // system before any upload starts.
                    isBothLayerColor = BIMHelper.CheckIsWCSFiles(this.nodes, this.Text, false);
                    if (!isBothLayerColor)
                    {
                        return;
                    }
                }                
                
                foreach (TreeNode node in this.nodes)
                {
                    double rotateAngle = 0d;
                    string fileFullPath = BIMDesignPanel.Instance.GetFilePath(node);
                    // Model-space WCS drawings with a rotated frame beyond the allowed angle are
                    // refused until a local coordinate system exists.
                    if (DwgHelper.IsDWGFile(fileFullPath) && CadUtility.CurrentIsModelSpace() && DwgHelper.CheckIsWCS(fileFullPath) && !BlockHelper.CheckRotateAllowable(fileFullPath, out rotateAngle))
                    {
                        BIMHelper.ShowMessage("文件“" + node.Text + "”" + DwgHelper.GetRotateText(rotateAngle) + "，需先创建局部坐标系统。");
                        return;
                    }
                }

                // Every file's external references are checked before the first upload, so a bad
                // reference stops the submit before anything is sent.
                foreach (TreeNode wfNode in this.nodes)
                {
                    string wfFilepath = BIMDesignPanel.Instance.GetFilePath(wfNode);

                    if (!BIMHelper.CheckExtRefFiles2(-1, wfFilepath, DwgListType.XRef, true))
                    {
                        return;
                    }
                }

                // Files are handled in tree order; the first file matters because in
                // property-handling mode it captures the batch properties.
                foreach (TreeNode node in this.nodes)
                {
                    int fileID = -1;
                    string localPath = BIMDesignPanel.Instance.GetFilePath(node);
                    if (!System.IO.File.Exists(localPath))
                    {
                        _bimFile.DownloadDwgFile(localPath, ref fileID);
                    }

                    // Frame property handling needs both the project flag and print files, because
                    // createPrint forced the flag to "否" otherwise.
                    if (fileNameHandler == "是")
                    {
                        // The first file starts a batch property update; later files reuse the
                        // properties captured from it in batchProperty.
                        int index = this.nodes.IndexOf(node);

                        // Completion and cancellation go to the same handler, so the file is
                        // uploaded whether the property update finishes or is cancelled.
                        DwgProperties dp = new DwgProperties(this.autocad.CatalogID);
                        dp.PrintBatch = message;
                        dp.isBarCode = barcode;
                        dp.unplotlayer = unplotlayer;
                        dp.UpdateCompleted += new EventHandler(dp_UpdateCompleted);
                        dp.UpdateCancel += new EventHandler(dp_UpdateCompleted);
                        // Only the first file starts a fresh update; the others receive
                        // batchProperty captured by dp_UpdateCompleted.
                        if (index == 0)
                        {
                            dp.StartUpdate(node, true);
                        }
                        else
                        {
                            dp.StartUpdate(node, this.batchProperty);
                        }
                        // allSuccess reflects only the last file processed, so an earlier failure
                        // the user skipped does not stop the final step.
                        allSuccess = dp.Result;

                        // The handler's error text becomes outFilePath, which the continue prompt
                        // shows if this file failed.
                        outFilePath = dp.ErrorMessage;
                    }
                    else
                    {
                        // outFilePath is passed as UploadFile's errorMessage, so on failure it
                        // holds the reason and is then wrapped into the prompt.
                        allSuccess = this.UploadFile(node, message, barcode, unplotlayer, ref outFilePath);
                        if (allSuccess)
                        {
                            // For one organisation ID constant, each uploaded drawing's
                            // replacement remark is recorded under its file ID and saved later
                            // with the workflow.
                            if (string.Equals(WebService.s_Orguid, ProjectBIMWorkFlowOnlineReadSetOrgName.YASTX202201, StringComparison.OrdinalIgnoreCase))
                            {
                                string replaceDwgRemark = CadUtility.GetReplaceDwgRemark(localPath);
                                BIMDesignPanel.DesignNodeTag tag = node.Tag as BIMDesignPanel.DesignNodeTag;
                                DataUtility.AddReplaceDwgRemark(this.replaceDwgRemarkTable, tag.GetFileID(), node.Text, replaceDwgRemark);
                            }
                        }
                    }

                    // A failed file asks whether to continue; Yes moves on, and a later success
                    // sets allSuccess true again.
                    if (!allSuccess)
                    {
                        outFilePath = string.Format("\"{0}\" {1}时出错, 是否继续处理其他文件？\n{2}", node.Text, this.Text, outFilePath);

                        DialogResult result = BIMHelper.ShowQuestion(outFilePath);

                        // Any answer but Yes stops the loop, keeping allSuccess false so the
                        // dialog stays open.
                        if (result != DialogResult.Yes)
                        {
                            break;
                        }
                    }
                }
                // A stop or a failure of the last file leaves allSuccess false, so the form stays
                // open and no workflow starts.
                if (allSuccess)
                {
                    // Frame categories collected during upload are written into each data entity's
                    // frame-type field.
                    if (BIMConfig.IsCheckFlowSetFrameType && showTJMCValueList != null && showTJMCValueList.Count > 0)
                    {
                        // For example, categories [1,3] are joined once and written into the
                        // frame-type field of every data entity created in this submit.
                        string Join = DataUtility.Join(this.showTJMCValueList);
                        foreach (string dataEntityID in this.dataEntityIDCache.Keys)
                        {
                            string rowID = null;
                            string entityID = this.dataEntityIDCache[dataEntityID];

                            // Each cached data entity is reopened; entities without the frame-type
                            // field or without rows are skipped.
                            DataSet currSet = DataService.OpenDataEntity2(this.wfEntityID, entityID);

                            if (currSet != null && currSet.Tables.Count > 0 && currSet.Tables[0].Rows.Count > 0 && currSet.Tables[0].Columns.Contains(WorkFlowUserConstant.ShowSetFrameTypeValueField))
                            {
                                currSet.Tables[0].Rows[0][WorkFlowUserConstant.ShowSetFrameTypeValueField] = Join;
                                DataService.UpdateDataView(this.wfEntityID, currSet, out rowID);
                            }
                        }
                    }
                    // The Completed callback runs before the form closes.
                    if (this.autocad.Completed != null) this.autocad.Completed();

                    // The form closes before workflows start so the workflow windows open over
                    // AutoCAD rather than this dialog.
                    this.DialogResult = DialogResult.OK;
                    this.Close();
                    if (this.IsSubmitFile())
                    {
                        // One workflow is started for each data entity created in this submit,
                        // that is, one per selected SOP value.
                        foreach (string dataID in this.dataEntityIDCache.Keys)
                        {
                            string entityID = this.dataEntityIDCache[dataID];

                            SendMailAndMessage(entityID);
                        }
                    }
                    else
                    {
                        // Append mode reopens the workflow the update came from instead of
                        // starting a new one.
                        if (this.autocad.IsUpdateWfFile && this.cbAppendWfFile.Visible && this.cbAppendWfFile.Checked)
                        {
                            // Appending to a workflow opens the send form or the workflow item for
                            // the task the update came from.
                            int taskID = Convert.ToInt32(this.autocad.WfTaskRow["TASK_ID"]);
                            string appName = this.autocad.WfTaskRow["APP_NAME"].ToString();
                            if (BIMConfig.IsCheckFlowNoShowForm)
                            {
                                FlowService.OpenSendWorkItem(taskID, 1, false, true);
                            }
                            else
                            {
                                FlowService.OpenWorkflowItem(appName, taskID, false);
                            }
                        }
                        else
                        {
                            // The message says "追加成功。" in update mode and "提交成功。" otherwise.
                            BIMHelper.ShowMessage(this.autocad.IsUpdateWfFile ? "追加成功。" : "提交成功。");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any unexpected exception is logged and shown with its message; files uploaded
                // before it are not undone.
                Log.Write(ex);

                BIMHelper.ShowMessage("上传失败。" + ex.Message);
            }
            finally
            {
                // Re-enabling the button here covers every path, including validation returns and
                // the closed form.
                this.btnSubmit.Enabled = true;
            }
        }

        /// <summary>
        /// Completion and cancellation handler for DwgProperties; it performs the actual upload of
        /// the file whose properties were just handled.
        /// </summary>
        void dp_UpdateCompleted(object sender, EventArgs e)
        {
            DwgProperties item2 = sender as DwgProperties;
            // The properties just applied are kept for the following files of the batch.
            this.batchProperty = item2.BatchUpdateDwgBlock_Properties;
            // The result and error text are written back onto the DwgProperties object, where
            // btnSubmit_Click reads Result and ErrorMessage.
            item2.Result = this.UploadFile(item2.FileNode, item2.PrintBatch, item2.isBarCode, item2.unplotlayer, ref item2.ErrorMessage);
        }

        /// <summary>
        /// Toggles the print combos together with the box, then applies the server's print options
        /// again so they override manual changes.
        /// </summary>
        private void cbCreatePrintFile_CheckedChanged(object sender, EventArgs e)
        {
            this.cbPrinterName.Enabled = this.cbCreatePrintFile.Checked;
            this.cbPrintRanges.Enabled = this.cbCreatePrintFile.Checked;
            this.cbStyleSheets.Enabled = this.cbCreatePrintFile.Checked;
            BIMHelper.SetPrintOptionsFromServer(null, false, cbPrinterName, cbPrintRanges, cbStyleSheets);
        }

        /// <summary>
        /// Same for preview: the combos follow the box, and server preview options are applied
        /// again afterwards.
        /// </summary>
        private void cbCreatePreviewFile_CheckedChanged(object sender, EventArgs e)
        {
            this.cbPreviewPrinterName.Enabled = this.cbCreatePreviewFile.Checked;
            this.cbPreviewPrintRanges.Enabled = this.cbCreatePreviewFile.Checked;
            this.cbPreviewStyleSheets.Enabled = this.cbCreatePreviewFile.Checked;
            BIMHelper.SetPrintOptionsFromServer(null, true, cbPreviewPrinterName, cbPreviewPrintRanges, cbPreviewStyleSheets);
        }

        /// <summary>
        /// Shared by all six print and preview combos.
        /// </summary>
        private void cbContrls_MouseEnter(object sender, EventArgs e)
        {
            Control item = sender as Control;
            // Shows the full text of a combo whose text may be wider than the box.
            this.toolTip1.SetToolTip(item, item.Text);
        }

        /// <summary>
        /// Used as the version description in UploadFile and for UpdateFileDesc.
        /// </summary>
        private string GetFileName()
        {
            string ret = this.tbUserRemark.Text.Trim();
            if (String.IsNullOrEmpty(ret))
            {
                // Without a remark the description is "提交" followed by the selected SOP names.
                ret = "提交" + BIMHelper.GetSOPNames(sopPanel);
            }
            return ret;
        }

        /// <summary>
        /// A hidden submit box counts as no submit even when checked, so update mode, which hides
        /// the box, always takes the non-submit paths.
        /// </summary>
        private bool IsSubmitFile()
        {
            return cbSubmitFile.Visible && cbSubmitFile.Checked;
        }

        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="node">文件节点</param>
        /// <param name="message">批次说明</param>
        /// <returns></returns>
        private bool UploadFile(TreeNode node, string message, bool barcode, string unplotlayer, ref string errorMessage)
        {
            // Stays -1 on workflow paths; only a catalog link submit overwrites it with the
            // returned link ID.
            int GENFAXEND_FG = -1;
            bool success = false;

            string entityPropertys = null;
            string affixPath = null;
            string outFilePath = null;
            string oldPlotFilePath = null;
            string fileRemark = null;
            int affixID = -1;
            // Recorded so setEntityID, called below, can use this node as its only source file
            // when it does not use the full node list.
            m_CurrentDesignNode = node;
            string validFileName = null;

            // Read once per file; the submit box cannot change during the upload because the form
            // is busy.
            bool isSubmit = this.IsSubmitFile();

			int infoTaskId = 0;
			int wfTaskId = 0;

			// infoTaskId is passed to CreateDataEntity and wfTaskId to the process-file records;
			// both come from the node.
			BIMHelper.GetTaskId(node, out infoTaskId, out wfTaskId);
			
			TreeNode xRefRootNode = BIMDesignPanel.Instance.GetXRefRootNode();
            string prjName = BIMDesignPanel.Instance.PrjNameDirectory;
			// The server path comes from the parent folder node; both upload calls use it as the
			// target directory.
			string ftpPath = BIMDesignPanel.Instance.GetFtpPath(node.Parent);
			TreeNode nodeWorkArea = BIMDesignPanel.Instance.GetWorkAreaRootNode(node);
            BIMDesignPanel.DesignNodeTag tag = node.Tag as BIMDesignPanel.DesignNodeTag;
            int fileID = tag.GetFileID();
            string oldFileName = node.Text;

			string path = BIMDesignPanel.Instance.GetFilePath(node);
			if (!System.IO.File.Exists(path))
			{
				_bimFile.DownloadDwgFile(path, ref fileID);
			}

            bool printSuccess = false;
            string roomStatusCode = null;
            DataSet dsXref = null;
            DataSet currDataSet = null;
            bool modified = false;

            // Category text is written to the server on plain uploads and passed to the queued
            // method on submits; it is empty when categories are hidden.
            string category = this.cbCategory.Text.Trim();
            // Target path of the submitted copy, built by GetFileName(node); its directory is
            // created locally, and its server form becomes catalogDir after the upload.
            string outFilePath2 = this.GetFileName(node);

            string outDir = Path.GetDirectoryName(outFilePath2);
            string fileExt = Path.GetExtension(path);
            BIMHelper.CreateDirectory(outDir);

            // Printing applies only to .dwg files, so other files of the same submit are uploaded
            // without a plot.
            bool createPrint = showCreatePrintFile == "1" && cbCreatePrintFile.Checked && fileExt.Equals(".dwg", StringComparison.OrdinalIgnoreCase);

            bool isLatestVersion = BIMHelper.CheckIsLatestVersion(fileID, path, true);
            bool hasFileLocked = BIMHelper.CheckIsFileLockedByCurrentUser(node);
            
            // With a non-bitwise-safe "&" both sides are always evaluated; the server properties
            // are used only for a known file whose local copy is current.
            if (fileID > -1 & isLatestVersion)
            {
                success = true;
                entityPropertys = DataUtility.GetPropertyInfo(fileID, ref errorMessage);
            }

            // Whether the drawing was already open decides who closes it: documents opened here
            // are closed again, and documents the user had open are left open.
            bool isDocumentOpen = autocad.IsDocumentOpen(path);

            try
            {
                if (isDocumentOpen)
                {
                    // Check-point layers are removed only from documents already open; any failure
                    // aborts the file with the exception message as the error text.
                    modified = ECheckPoint.RemoveECheckLayers(path, true);
                }
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }

            // An open document locked by this user is saved before upload unless removing the
            // layers already changed it.
            if (isDocumentOpen & hasFileLocked && !modified)
            {
                CadUtility.Save(path);
            }

            // The drawing must be opened to read its properties when it has no server ID yet, when
            // a print is wanted, or when the local copy is not the latest; otherwise the
            // properties come from the server.
            if (fileID <= 0 | createPrint || !isLatestVersion)
            {
                autocad.OpenDocument(path);
                entityPropertys = autocad.GetDwgProperty(true, path, out currDataSet, out dsXref);
                // Printing is kept only when exactly one frame row is found; zero or several
                // frames silently turn the print off for this file.
                createPrint = createPrint && currDataSet != null && currDataSet.Tables[0].Rows.Count == 1;

                // A document this method opened itself is closed again unless it is still needed
                // for printing, which closes it after the plot.
                if (!isDocumentOpen && !createPrint)
                    autocad.Close(path);
            }

            // With frame-type collection on, a drawing whose properties were not read above is
            // opened and read just for its frame rows.
            if (BIMConfig.IsCheckFlowSetFrameType)
            {
                if (currDataSet == null)
                {
                    autocad.OpenDocument(path);

                    autocad.GetDwgProperty(true, path, out currDataSet, out dsXref);
                }
                if (currDataSet != null)
                {
                    GetFrameTypeValueFromFrame(currDataSet, dsXref);
                }
            }

            if (createPrint)
            {
                // Exactly one frame row exists here, because createPrint was cleared for any other
                // count.
                DataRow drCurrRow = currDataSet.Tables[0].Rows[0];

                double[] Xpnt = drCurrRow["ROOM_INSERTPOINTX"] as double[];
                double[] Ypnt = drCurrRow["ROOM_INSERTPOINTY"] as double[];
                roomStatusCode = drCurrRow.Table.Columns.Contains("ROOM_STATUS_CODE") ? drCurrRow["ROOM_STATUS_CODE"].ToString() : null;

                // The seals checked in the seal panel are passed to the print.
                string[] uids = CadUtility.GetCheckedSealids(flPnlSealInfo);

                printSuccess = BIMHelper.DoPrintFile(this.autocad.FileID, this.autocad.CatalogID, path, barcode, unplotlayer,
                    cbPrinterName.Text, cbPrintRanges.Text, cbStyleSheets.Text, cbZhaoTu.Checked, cbExchangePrintRanges.Checked, Xpnt, Ypnt, uids,
                    out outFilePath, out oldPlotFilePath, out errorMessage);
                // A drawing opened only for the print is closed after plotting, whether or not the
                // plot succeeded.
                if (!isDocumentOpen)
                    autocad.Close(path);

                if (!printSuccess)
                    return false;
            }

            // 进行外挂参照的上传
            List<string> disabledFileIds = new List<string>();
            List<string> disabledVersions = new List<string>();
            // All rows for this file, checked or not and regardless of the grid filter; a
            // non-empty list triggers UploadXRefNodes, which shares only the checked ones.
            List<DataRow> xrefRows = this.GetXReffilesOfCurrnetNode1(node);
            if (xrefRows.Count > 0)
            {
                this.UploadXRefNodes(node, disabledFileIds, disabledVersions);
            }

            // Uploads work on a copy in a fresh temporary directory so the open drawing is not
            // touched; the directory is deleted after a successful upload.
            string newName = Path.Combine(BIMHelper.CreateTempSubDirectory(), oldFileName);
            // Six progress steps for the versioning phase; each branch below advances only some of
            // them.
            using (Progress progress = new Progress(6, "版本处理"))
            {
                string zipFlag = null;
                // The remark or "提交" plus SOP names, sent as the version message and saved as the
                // file description.
                string sopValues = GetFileName();
                string cmbProjID = WebService.s_Proj_id;
                FileService.CopyFile(path, newName, true);
                if (isSubmit)
                {
                    progress.Next();

                    // Parameters for the queued server method are collected in qm and attached to
                    // _bimFile before the upload that runs it.
                    QueueMethod qm = new QueueMethod();
                    qm.method = "Update_Srp_FileInfoAbstract";
                    qm.ps = new Dictionary<string, string>();
                    qm.ps["path"] = newName;
                    qm.ps["prjName"] = prjName;
                    qm.ps["directory"] = nodeWorkArea.Text;
                    if (xRefRootNode != null)
                    {
                        qm.ps["fileDirectory"] = xRefRootNode.Text;
                    }
                    // The local path is sent under the "guid" key; the file name under "path" is
                    // the temporary copy.
                    qm.ps["guid"] = path;
                    qm.ps["ftpPath"] = ftpPath;
                    qm.ps["category"] = category;
                    qm.ps["plotFilePath"] = oldPlotFilePath;
                    qm.ps["validFileName"] = fileRemark;
                    qm.ps["uid"] = cmbProjID;
                    qm.ps["abstractMsg"] = outFilePath;
                    qm.ps["fileID"] = fileID.ToString();
                    qm.ps["svnListCount"] = xrefRows.Count.ToString();
                    qm.ps["message"] = sopValues;
                    qm.ps["versionNo"] = tag.GetVersionNo().ToString();
                    _bimFile.QueueMethod = qm;
                    try
                    {
                        // Full upload is switched on only around this call; finally turns it off
                        // even if the upload throws.
                        _bimFile.FullUploadDwg = true;
                        success = _bimFile.UploadDwgFile(newName, ftpPath, entityPropertys, outFilePath, oldPlotFilePath, fileRemark, ref fileID, ref affixPath, ref affixID, ref zipFlag);
                        // The file abstract is read back with the new affix ID, and later steps
                        // record it.
                        validFileName = DataUtility.GetFileAbstract(fileID, ref affixID);
                    }
                    finally
                    {
                        _bimFile.FullUploadDwg = false;
                    }

                    progress.Next();
                }
                else
                {
                    progress.Next();
                    bool updateXrefs = false;

                    // Only the temporary copy has its external reference paths rewritten; when
                    // that happened the original file is uploaded a second time so the server
                    // keeps the unmodified paths too.
                    if (xrefRows.Count > 0) // 进行内参的自动路径处理
                    {
                        updateXrefs = CadUtility.UpdateXrefReferencePaths(newName, prjName, nodeWorkArea.Text, xRefRootNode.Text, null, true);
                    }

                    progress.Next();
                    try
                    {
                        bool includeXref = false;
                        _bimFile.FullUploadDwg = true;
                        success = _bimFile.UploadLatestDwgFile(cmbProjID, fileID, ftpPath, newName, outFilePath, oldPlotFilePath, fileRemark, entityPropertys, null, includeXref, out affixPath, out affixID);
                    }
                    finally
                    {
                        _bimFile.FullUploadDwg = false;
                    }

                    progress.Next();
                    if (success)
                    {
                        // A ".7abk" backup beside the local file records the uploaded state, which
                        // later version checks compare against.
                        FileService.CopyToAbk(newName, path + ".7abk");
                        validFileName = DataUtility.GetFileAbstract(fileID, ref affixID);
                        // A successful plain upload also records the category and marks this affix
                        // as an end-product version.
                        DataUtility.UpdateEndProductCategory(fileID, category, ref errorMessage);
                        DataUtility.SetFileIsEPVersion(fileID, affixID, category);
                        if (updateXrefs)
                        {
                            int iiid = 0;
                            string sboid = null;
                            bool includeXref2 = false;
                            success = _bimFile.UploadLatestDwgFile(cmbProjID, fileID, ftpPath, path, outFilePath, oldPlotFilePath, fileRemark, entityPropertys, null, includeXref2, out sboid, out iiid);
                        }
                        // The temporary copy is deleted right after a successful upload; its
                        // directory is removed a step later.
                        FileService.DeleteFile(newName);

                        DataUtility.UpdateFileDesc(fileID, sopValues);
                    }
                    else
                    {
                        // The progress window is closed by hand because the early return leaves
                        // before the using block would end it.
                        progress.Dispose();
                        errorMessage = "图纸上传出错" + errorMessage;
                        return false;
                    }
                    progress.Next();
                    if (success)
                    {
                        // 删除临时发送的图纸
                        try
                        {
                            // Cleanup failures are only logged, so a locked temporary folder does
                            // not fail the upload.
                            FileService.DeleteDirectory(Path.GetDirectoryName(newName));
                        }
                        catch (Exception eex)
                        {
                            Log.Write(eex);
                        }

                        try
                        {
                            // Refreshing the tree node is cosmetic; a failure is logged and the
                            // upload still counts as successful.
                            BIMDesignPanel.Instance.ReflashNode(node);
                        }
                        catch (Exception ex)
                        {
                            Log.Write(ex);
                        }
                    }
                }
            }

            if (success)
            {
                int taskId = -1;
                // Server form of the target path from GetFileName(node); its directory becomes the
                // catalog for the process-file or link records.
                string catalogDir = BIMHelper.GetFtpPath(outFilePath2);

                // A view picture is uploaded for every successful file, and its path is stored
                // with the record.
                string powerAffixPath = _bimFile.UploadDWGViewPic(path);
                // The catalog is checked and created for the target, and success now depends on
                // this result; taskId is filled for the records below.
                success = BIMHelper.CheckAndCreateDwgCatalog(Path.GetDirectoryName(path), Path.GetDirectoryName(catalogDir), false, true, out taskId);
                // Workflow submits and workflow updates zip the drawing with its references when
                // needed and record process files; plain uploads only link the file into the
                // catalog.
                if (isSubmit || autocad.IsUpdateWfFile)
                {
                    string outZipFilePath = null;
                    string outFileName = null;
                    bool needZip = false;
                    // For an open drawing the kit inspects what it references; a closed one relies
                    // on the xref rows.
                    if (isDocumentOpen)
                    {
                        needZip = BIMHelper.CheckWillZIPFiles(path, autocad);
                    }
                    else
                    {
                        // For a closed drawing the need to zip is judged only by whether xref rows
                        // exist for it.
                        needZip = xrefRows.Count > 0;
                    }

                    // With references, the drawing and its references are exported and uploaded as
                    // a package; otherwise the single file is uploaded and its own name is
                    // recorded.
                    if (needZip)
                    {
                        using (Progress progress = new Progress(_bimFile.UploadStep, "上传打包文件"))
                        {
                            outZipFilePath = BIMHelper.ExportAndUploadZipFile(_bimFile, progress, path, out outFileName);
                        }
                    }
                    else
                    {
                        using (Progress progress = new Progress(_bimFile.UploadStep, "上传文件"))
                        {
                            _bimFile.Upload(progress, path, ref outZipFilePath, ref errorMessage);
                        }
                        outFileName = Path.GetFileName(path);
                    }
                    // The plot affix ID is attached to the process-file records, linking the print
                    // file to the entry.
                    string plotAffixid = DataUtility.GetPlotAffixid(fileID, ref errorMessage);
                    if (autocad.IsUpdateWfFile)
                    {
                        string dataEntityId = autocad.WfDataEntity;
                        BIMHelper.AddProcessXRefs(fileID, dataEntityId, path);
                        DataSet dsWF = DataUtility.GetProcessFiles(fileID, dataEntityId);
                        // On a workflow update an existing process-file record is updated in place
                        // rather than added, so one file never gets two records in the same data
                        // entity.
                        if (dsWF.Tables[0].Rows.Count == 0)
                        {
                            // Disabled file IDs and versions collected by UploadXRefNodes travel
                            // with the record.
                            DataUtility.AddWfProcessFiles(dataEntityId, catalogDir, taskId, fileID, affixID, validFileName, outZipFilePath, null, plotAffixid, powerAffixPath, roomStatusCode, outFileName, wfTaskId, disabledFileIds, disabledVersions, ref errorMessage);
                        }
                        else
                        {
                            foreach (DataRow dr in dsWF.Tables[0].Rows)
                            {
                                // Every existing record for this file in the data entity is
                                // updated with the new affixes and abstract.
                                int id = Convert.ToInt32(dr["DATA_ID"]);

                                DataUtility.UpdateZipAffixID(id, outZipFilePath, plotAffixid, affixID, validFileName, powerAffixPath, null, null, outFileName, disabledFileIds, disabledVersions);
                            }
                        }

                        // In update mode the discipline copies go to the update's own data entity.
                        this.setEntityID(dataEntityId);
                    }
                    else
                    {
                        string bimPrintLog = BIMHelper.GetSheetClassCode(sopPanel);
                        // One entry per selected SOP value; an empty selection creates no entity
                        // and no record for this file.
                        List<string> sopValueIDs = BIMHelper.GetSOPValues(this.sopPanel, true);

                        List<string> dataEntityIDList = new List<string>();
                        foreach (string valueID in sopValueIDs)
                        {
                            string dataEntityID = null;
                            // One data entity is created per selected SOP value and cached for the
                            // whole submit, so later files reuse it; only newly created entities
                            // get the discipline copies.
                            if (dataEntityIDCache.ContainsKey(valueID))
                            {
                                dataEntityID = dataEntityIDCache[valueID];
                            }
                            else
                            {
                                dataEntityID = BIMHelper.CreateDataEntity(this.wfEntityID, valueID, infoTaskId, wfTaskId, this.wfCategory, bimPrintLog, this.wfDescription, this.wfTitle, this.wfAction);
                                dataEntityIDCache[valueID] = dataEntityID;
                                dataEntityIDList.Add(dataEntityID);
                            }

                            // Process xrefs and files are recorded under each selected value's
                            // entity, whether it was cached or new.
                            BIMHelper.AddProcessXRefs(fileID, dataEntityID, path);

                            DataUtility.AddWfProcessFiles(dataEntityID, catalogDir, taskId, fileID, affixID, validFileName, outZipFilePath, null, plotAffixid, powerAffixPath, roomStatusCode, outFileName, wfTaskId, disabledFileIds, disabledVersions, ref errorMessage);
                        }

                        foreach (string dataEntityID in dataEntityIDList)
                        {
                            this.setEntityID(dataEntityID);
                        }
                    }
                }
                else
                {
                    // "-1" marks a non-workflow submission; the returned link ID must be positive
                    // for success and becomes the version entry.
                    string dataEntityID = "-1";
                    BIMHelper.AddProcessXRefs(fileID, dataEntityID, path);
                    // Without a workflow the file is linked into the catalog directly; a
                    // non-positive result means failure, and errorMessage holds the reason.
                    GENFAXEND_FG = DataUtility.SubmitWithLinkFile(catalogDir, taskId, fileID, affixID, validFileName, dataEntityID, ref errorMessage);
                    success = GENFAXEND_FG > 0;

                    if (success)
                    {
                        // The returned link ID keys the view picture update.
                        DataUtility.UpdateViewPic(GENFAXEND_FG, powerAffixPath, ref errorMessage);

                        // A null ID makes setEntityID publish the discipline copies to the shared
                        // disk.
                        setEntityID(null);
                    }
                }

                if (success)
                {
                    // Separators go before every entry except the first, e.g. IDs 5 and 9 give
                    // "5,9".
                    if (this.sbOfFileID.Length > 0)
                    {
                        this.sbOfFileID.Append(",");
                    }
                    if (this.sbOfVersionNo.Length > 0)
                    {
                        this.sbOfVersionNo.Append(",");
                    }
                    this.sbOfFileID.Append(fileID.ToString());
                    // GENFAXEND_FG stays -1 on workflow paths, so the version list then holds -1
                    // for each file.
                    this.sbOfVersionNo.Append(GENFAXEND_FG.ToString());
                }
            }
            return success;
        }

        private string GetSubmitFileName(TreeNode node)
        {
            // Null prefix and suffix are stored back as empty strings, so the format below never
            // prints them.
            if (this.fileNamePrefix == null)
            {
                this.fileNamePrefix = "";
            }
            if (this.fileNameSuffix == null)
            {
                this.fileNameSuffix = "";
            }
            // Prefix and suffix wrap the name but not the extension, e.g. "A-" + "x" + "-B" +
            // ".dwg".
            return string.Format("{0}{1}{2}{3}", this.fileNamePrefix, Path.GetFileNameWithoutExtension(node.Text), this.fileNameSuffix, Path.GetExtension(node.Text));
        }

        /// <summary>
        /// Builds the local target path of the submitted copy under the project directory: from the
        /// check area when there is no submit directory, otherwise under submitDirectory.
        /// </summary>
        private string GetFileName(TreeNode node)
        {
            StringBuilder sb = new StringBuilder();
            string fileName = this.GetSubmitFileName(node);
            string prjNameDirectory = BIMDesignPanel.Instance.PrjNameDirectory;
            // For example, work area "W", folder path "W\a" and check area "C" give "C\a\" plus
            // the submit file name.
            if (string.IsNullOrEmpty(this.submitDirectory))
            {
                string ftpPath = BIMDesignPanel.Instance.GetFtpPath(node.Parent);
                TreeNode checkAreaRootNode = BIMDesignPanel.Instance.GetCheckAreaRootNode();
                TreeNode workAreaRootNode = BIMDesignPanel.Instance.GetWorkAreaRootNode(node);
                // TrimStart takes characters, not a prefix: it strips any leading characters found
                // in the work area name, which can cut more than the name.
                ftpPath = checkAreaRootNode.Text + ftpPath.TrimStart(workAreaRootNode.Text.ToCharArray());
                sb.Append(Path.Combine(ftpPath, fileName));
            }
            else
            {
                // In batch mode a node two folders below the batch root, "F1\F2\x.dwg", keeps both
                // folders; outside batch mode only the file name is kept.
                if (this.IsBatch)
                {
                    // In batch mode the folders between the node and the batch root are kept below
                    // the submit directory; the node must lie under that root.
                    for (TreeNode tn = node; tn != this.m_BatchInstanceRootNode; tn = tn.Parent)
                    {
                        if (sb.Length == 0)
                        {
                            sb.Insert(0, fileName);
                        }
                        else
                        {
                            sb.Insert(0, "\\");
                            sb.Insert(0, tn.Text);
                        }
                    }
                }
                else
                {
                    // The file name alone is placed straight under the submit directory.
                    sb.Insert(0, fileName);
                }
                // submitDirectory is prepended as is, with no separator added between it and the
                // rest.
                sb.Insert(0, this.submitDirectory);
            }
            return Path.Combine(prjNameDirectory, sb.ToString());
        }

        /// <summary>
        /// Starts the workflow for one data entity and opens its send form or work item; the
        /// replacement remarks are saved first.
        /// </summary>
        private void SendMailAndMessage(string dataEntityID)
        {
            // Flows start only when a workflow entity and task name exist.
            if (string.IsNullOrEmpty(this.wfEntityID)) return;
            if (string.IsNullOrEmpty(this.bimTaskName)) return;

            int appid = -1;
            string currActionID = null;
            string message = null;
            using (Progress progress = new Progress("正在创建流程"))
            {
                // The same remark table is saved for every data entity of the submit.
                DataUtility.SaveReplaceDwgRemark(dataEntityID, this.replaceDwgRemarkTable);
                bool createInstance = FlowService.CreateWfInstance(this.bimTaskName, dataEntityID, out appid, out currActionID, out message);
                if (createInstance)
                {
                    if (BIMConfig.IsCheckFlowNoShowForm)
                    {
                        // The progress window is closed before the send form opens so it does not
                        // cover it.
                        progress.Dispose();
                        // 直接打开发送单
                        FlowService.OpenSendWorkItem(appid, 1, true, false);
                    }
                    else
                    {
                        FlowService.OpenWorkflowItem(currActionID, appid, false, true);
                    }
                }
                else
                {
                    // When the instance could not be created, the progress window closes first so
                    // the server message is visible.
                    progress.Dispose();
                    BIMHelper.ShowMessage(message);
                }
            }
        }

        /// <summary>
        /// Reloads the xref rows for the toggled node, then, when print files are offered for an
        /// EP-catalog node, rebuilds the seal options for all checked files and moves the buttons.
        /// </summary>
        private void treeView2_AfterCheck(object sender, TreeViewEventArgs e)
        {
            this.ShowXRefFiles(e.Node);

            if (this.showCreatePrintFile == "1")
            {
                if (this.autocad.CurrentNode != null && BIMHelper.IsInEPCatalog(this.autocad.CurrentNode))
                {
                    List<TreeNode> checkedNodes = new List<TreeNode>();
                    BIMHelper.GetCheckedFiles(this.treeView2, null, ref checkedNodes);
                    CadUtility.ShowSealPropertys(checkedNodes.ToArray(), this.flPnlSealInfo);
                    // The seal panel is twice its original height when any seal options exist and
                    // collapses to zero otherwise.
                    this.panSealInfo.Height = this.flPnlSealInfo.Controls.Count > 0 ? this.sealPanelHeight * 2 : 0;
                    // With seals, the bottom panel grows 25 pixels over its baseline; without them
                    // it returns to the baseline.
                    this.panel1.Height = this.flPnlSealInfo.Controls.Count == 0 ? this.panelHeight : this.panelHeight + 25;

                    // The buttons align with the seal panel's top less 5 pixels, or with the stamp
                    // box when there are no seals.
                    int btnLocY = this.flPnlSealInfo.Controls.Count == 0 ? this.cbPDFPrintStamp.Location.Y : this.flPnlSealInfo.Location.Y - 5;
                    this.btnSubmit.Location = new System.Drawing.Point(this.btnSubmit.Location.X, btnLocY);
                    this.btnCancel.Location = new System.Drawing.Point(this.btnCancel.Location.X, btnLocY);
                }
            }
        }

        /// <summary>
        /// Handles both the user toggling the 2D box and the direct calls from InitGridView and
        /// InitFormHandler, which pass null arguments.
        /// </summary>
        private void cbTwoDimensional_CheckedChanged(object sender, EventArgs e)
        {
            bool flag = this.isInitialized;
            bool flag2 = !this.cbTwoDimensional.Checked;
            // Rebuilds the file tree; the checkbox inverts to the 3D flag, and isInitialized tells
            // whether this is the first build.
            BIMHelper.CreateBySelectedNode(treeView2, this.autocad.CurrentNode, flag2, flag, false, null, this.autocad.ignore_fileids, this.autocad.show_fileids, out m_BatchInstanceRootNode);
            // Each call moves another quarter, e.g. panel5 at 400 gives 300, then 225 on a second
            // rebuild.
            if (BIMHelper.IsDWGFile(this.autocad.CurrentNode.Text))
            {
                // For a DWG current node a quarter of the file area moves to the lower panel.
                int quarterHeight = this.panel5.Height / 4; // 四分之一的高度
                this.panel5.Height = this.panel5.Height - quarterHeight;
                this.panel7.Height = this.panel7.Height + quarterHeight;
            }
        }

        /// <summary>
        /// With xrefs, the tree group docks left at a fixed 255 pixels so the xref group can use
        /// the rest.
        /// </summary>
        private void ShowXRefGroup()
        {
            this.groupBox1.Dock = DockStyle.Left;
            this.groupBox1.Width = 255;
            this.groupBox2.Show();
        }

        /// <summary>
        /// Without xrefs, the tree group fills the form again.
        /// </summary>
        private void HideXRefGroup()
        {
            this.groupBox2.Hide();
            this.groupBox1.Dock = DockStyle.Fill;
        }

        private void RemoveXRefRows(DataView dataview, TreeNode node)
        {
            if (dataview == null || node == null) return;

            List<DataRow> removeRows = new List<DataRow>();
            string nodePath = BIMDesignPanel.Instance.GetFilePath(node);
            // Deletes this node's rows from the whole table, not just the filtered view, and
            // accepts so they do not linger as deleted rows.
            foreach (DataRow row in dataview.Table.Rows)
            {
                if (row["FILE_PATH"].ToString() == nodePath)
                {
                    removeRows.Add(row);
                }
            }
            foreach (DataRow row in removeRows)
            {
                row.Delete();
            }
            dataview.Table.AcceptChanges();
            // The filtered view decides: if none of the remaining rows is a work-area xref, the
            // group is hidden.
            if (dataview.Count == 0)
            {
                this.HideXRefGroup();
            }
        }

        /// <summary>
        /// Sorting by parent name groups each file's xrefs together; rows without XREF_FLAG stay in
        /// the table but are not shown.
        /// </summary>
        private void FilterXRefView(DataView dataview)
        {
            // Setting Sort and RowFilter on the shared view changes what every later DataRowView
            // loop over it sees.
            dataview.Sort = "PARENT_NAME ASC";
            dataview.RowFilter = "XREF_FLAG = 1";
            if (dataview.Count == 0)
            {
                this.HideXRefGroup();
            }
            else
            {
                this.ShowXRefGroup();
            }
        }

        /// <summary>
        /// Replaces the toggled node's rows in the shared xref table; when the node is checked and
        /// is a local DWG, it reads its references, classifies each work-area xref and merges the
        /// rows in.
        /// </summary>
        private void ShowXRefFiles(TreeNode node)
        {
            try
            {
                // Repaints the form before the server read so the check change is visible while
                // loading.
                this.Refresh();
                if (node == null)
                {
                    return;
                }
                this.dataGridView1.AutoGenerateColumns = false;
                string projID = WebService.s_Proj_id;
                TreeNode xRefRootNode = BIMDesignPanel.Instance.GetXRefRootNode();
                // Without an xref root nothing is loaded, and the grid keeps whatever rows it had.
                if (xRefRootNode == null)
                {
                    Log.Write2("未找到外部参照根节点");
                    return;
                }
                TreeNode workAreaRootNode = BIMDesignPanel.Instance.GetWorkAreaRootNode(node);
                this.dataGridViewTextBoxColumn8.HeaderText = xRefRootNode.Text + "路径";
                this.groupBox2.Text = "“" + workAreaRootNode.Text + "”外部参照";
                // Null before the first file is loaded; the first dataset's view then becomes the
                // grid's source.
                DataView dataview = this.dataGridView1.DataSource as DataView;
                // Refreshes the node list so the project column only shows when more than one file
                // is checked.
                BIMHelper.GetCheckedFiles(this.treeView2, null, ref this.nodes);
                this.dataGridViewTextBoxColumn1.Visible = this.nodes.Count > 1;
                // The node's old rows are removed before reloading, so checking it again does not
                // add duplicates and unchecking leaves none.
                this.RemoveXRefRows(dataview, node);
                if (!node.Checked)
                {
                    return;
                }
                string filePath = BIMDesignPanel.Instance.GetFilePath(node);
                BIMDesignPanel.DesignNodeTag tag = node.Tag as BIMDesignPanel.DesignNodeTag;
                if (!File.Exists(filePath) || !BIMHelper.IsDWGFile(filePath))
                {
                    return;
                }
                // With the project tab hidden prjName is empty; every path then starts with it, so
                // OUT_PRJ is 0 for all rows.
                string prjName = BIMHelper.ShowProjectTab ? BIMDesignPanel.Instance.PrjNameDirectory : "";
                using (new Progress("读取外部参照"))
                {
                    DataSet dsXref = DataUtility.GetXrefReferences(tag.GetFileID(), filePath, prjName);
                    if (dsXref != null)
                    {
                        // Grid and classification columns are added locally; the server table only
                        // supplies the reference data.
                        dsXref.Tables[0].Columns.Add("CHECK_FLAG", typeof(bool));
                        dsXref.Tables[0].Columns.Add("PARENT_NODE", typeof(TreeNode));
                        dsXref.Tables[0].Columns.Add("PARENT_NAME", typeof(string));
                        dsXref.Tables[0].Columns.Add("FTP_PATH", typeof(string));
                        dsXref.Tables[0].Columns.Add("VERSION_NO", typeof(string));
                        dsXref.Tables[0].Columns.Add("DWG_FI_ID", typeof(int));
                        dsXref.Tables[0].Columns.Add("IN_WORKAREA", typeof(int));
                        dsXref.Tables[0].Columns.Add("SHARE_VERSION_NO", typeof(string));
                        dsXref.Tables[0].Columns.Add("SHARE_PATH", typeof(string));
                        dsXref.Tables[0].Columns.Add("DESIGN_USER_UID", typeof(string));
                        dsXref.Tables[0].Columns.Add("DESIGN_USER_REALNAME", typeof(string));
                        dsXref.Tables[0].Columns.Add("STATE_NAME", typeof(string));
                        dsXref.Tables[0].Columns.Add("SHARE_STATE", typeof(string));
                        dsXref.Tables[0].Columns.Add("OUT_PRJ", typeof(int));
                        dsXref.Tables[0].Columns.Add("XREF_FLAG", typeof(int));
                        dsXref.Tables[0].Columns.Add("SHARE_FILE_ID", typeof(int));
                        dsXref.Tables[0].Columns.Add("WF_FLAG", typeof(int));
                        // The receiver picker appears once any xref is found and stays visible
                        // afterwards.
                        if (dsXref.Tables[0].Rows.Count > 0)
                        {
                            this.btnTeamUser.Visible = true;
                            this.tbTeamUser.Visible = true;
                        }
                        foreach (DataRow xrefRow in dsXref.Tables[0].Rows)
                        {
                            // FILE_PATH is set to the parent drawing's path; RemoveXRefRows and
                            // the per-node lookups select rows by this value.
                            xrefRow["FILE_PATH"] = filePath;
                            bool changed = false;
                            string xrefPath = xrefRow["XREF_PATH"].ToString();
                            // Only xrefs inside the node's work area are processed; rows for other
                            // paths never get XREF_FLAG and are filtered out.
                            bool inWorkArea = xrefPath.Contains("\\" + workAreaRootNode.Text + "\\");
                            if (inWorkArea)
                            {
                                // The shared copy lives at the same path with the work area folder
                                // swapped for the xref root folder.
                                string sharePath = xrefPath.Replace("\\" + workAreaRootNode.Text + "\\", "\\" + xRefRootNode.Text + "\\");
                                // The work-area file row gives the server ID and version of the
                                // xref; with no row both become -1.
                                DataRow fileRow = inWorkArea ? DataUtility.GetFileRow(projID, xrefPath, false) : null;
                                int xrefFileID = fileRow == null ? -1 : Convert.ToInt32(fileRow["DWG_FI_ID"]);
                                int versionNo = fileRow == null ? -1 : Convert.ToInt32(fileRow["VERSION_NO"]);
                                bool isLocked = fileRow != null && fileRow["IS_LOCKED"].ToString() == "1";
                                // The lock owner is taken only for a locked file; for an unlocked
                                // one it is null, which never equals the current user.
                                string lockUserID = !(isLocked && fileRow != null) ? null : fileRow["LOCK_USER_ID"].ToString();
                                // The shared copy is looked up by its rewritten path; its version
                                // is -1 when it has never been shared.
                                DataRow shareRow = DataUtility.GetFileRow(projID, sharePath, false);
                                string shareVersionText = shareRow == null ? null : shareRow["VERSION_NO"].ToString();
                                int shareVersionNo = string.IsNullOrEmpty(shareVersionText) ? -1 : Convert.ToInt32(shareVersionText);
                                // An xref never shared counts as changed unless it has no server
                                // record.
                                if (shareVersionNo < 0)
                                {
                                    changed = true;
                                }
                                xrefRow["PARENT_NODE"] = node;
                                xrefRow["PARENT_NAME"] = node.Text;
                                // New rows start checked only when the export box is checked;
                                // cbExportRefDwg_CheckedChanged later narrows this to changed
                                // rows.
                                xrefRow["CHECK_FLAG"] = this.cbExportRefDwg.Checked;
                                xrefRow["FTP_PATH"] = BIMHelper.GetFtpPath(xrefPath);
                                xrefRow["DWG_FI_ID"] = xrefFileID;
                                xrefRow["VERSION_NO"] = versionNo == -1 ? "" : versionNo.ToString();
                                xrefRow["SHARE_VERSION_NO"] = shareVersionNo == -1 ? "" : shareVersionNo.ToString();
                                xrefRow["IN_WORKAREA"] = inWorkArea ? 1 : 0;
                                xrefRow["SHARE_PATH"] = sharePath;
                                // OUT_PRJ is 1 when the xref path does not start with the project
                                // directory, compared case-insensitively.
                                xrefRow["OUT_PRJ"] = xrefPath.ToLower().StartsWith(prjName.ToLower()) ? 0 : 1;
                                xrefRow["XREF_FLAG"] = 1;
                                if (shareRow != null)
                                {
                                    xrefRow["SHARE_FILE_ID"] = shareRow["DWG_FI_ID"];
                                }
                                int localVersion = -1;
                                bool isLatest = true;
                                if (inWorkArea)
                                {
                                    xrefRow["DESIGN_USER_UID"] = lockUserID;
                                    xrefRow["DESIGN_USER_REALNAME"] = DataUtility.GetUserName(lockUserID);
                                    // An xref the server does not know is not marked changed, even
                                    // if it was never shared.
                                    if (fileRow == null)
                                    {
                                        changed = false;
                                    }
                                    else
                                    {
                                        // Only xrefs locked by the current user are judged for
                                        // changes; a non-latest local copy is marked non-latest
                                        // and not changed.
                                        if (lockUserID == WebService.s_UserID)
                                        {
                                            // Example: locked by the current user, work-area
                                            // version 5 and shared version 3 gives 5 > 3, so the
                                            // row is changed, unless the local copy is not the
                                            // latest.
                                            if (shareRow == null)
                                            {
                                                changed = true;
                                                isLatest = false;
                                            }
                                            else if (BIMHelper.IsShareDiskMode2)
                                            {
                                                isLatest = true;
                                            }
                                            else if (xrefFileID > 0)
                                            {
                                                isLatest = BIMHelper.CheckIsLatestVersion(xrefFileID, xrefPath + ".7abk", ref localVersion, false);
                                            }
                                            if (isLatest)
                                            {
                                                // An own, latest xref counts as changed when its
                                                // lock reports changes or its version is ahead of
                                                // the shared one.
                                                changed = BIMHelper.CheckLockFileChanged(fileRow) || versionNo > shareVersionNo;
                                            }
                                        }
                                    }
                                }
                                // WF_FLAG 1 marks rows that need sharing; it drives read-only
                                // painting, the export box and the unchecked-changes prompt.
                                xrefRow["WF_FLAG"] = changed ? 1 : 0;
                                xrefRow["STATE_NAME"] = changed ? "已修改" : "未修改";
                                if (shareRow == null)
                                {
                                    xrefRow["SHARE_STATE"] = "未共享";
                                }
                                if (!isLatest)
                                {
                                    xrefRow["STATE_NAME"] = "非最新";
                                }
                                // Another user's xref is checked only when it has never been
                                // shared, and it then counts as already included.
                                if (inWorkArea && WebService.s_UserID != lockUserID)
                                {
                                    bool notShared = shareVersionNo < 0;
                                    xrefRow["CHECK_FLAG"] = notShared;
                                    xrefRow["EXISTED_FLAG"] = notShared;
                                    xrefRow["STATE_NAME"] = "他人文件";
                                }
                            }
                        }
                    }
                    // The first load binds this dataset directly; later loads import into the
                    // existing table so all checked files' xrefs stay together.
                    if (dataview == null)
                    {
                        dataview = dsXref.Tables[0].DefaultView;
                    }
                    else
                    {
                        // Rows are imported into the existing table so xrefs of all checked files
                        // share one grid.
                        foreach (DataRow row in dsXref.Tables[0].Rows)
                        {
                            dataview.Table.ImportRow(row);
                        }
                    }
                    this.FilterXRefView(dataview);
                    this.dataGridView1.DataSource = dataview;
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage("读取外部参照失败：" + ex.Message);
            }
        }

        private void cbExportRefDwg_CheckedChanged(object sender, EventArgs e)
        {
            DataView dataview = dataGridView1.DataSource as DataView;
            if (dataview != null)
            {
                foreach (DataRow row in dataview.Table.Rows)
                {
                    // Only changed work-area xrefs follow the checkbox; every other row is
                    // unchecked.
                    row["CHECK_FLAG"] = this.cbExportRefDwg.Checked && row["IN_WORKAREA"].ToString() == "1" && row["WF_FLAG"].ToString() == "1";
                }
            }
        }

        /// <summary>
        /// Only the check column's cells are styled, per row, when they are painted.
        /// </summary>
        private void dataGridView1_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.RowIndex > -1 && e.ColumnIndex == 0)
            {
                DataRowView dataRow = this.dataGridView1.Rows[e.RowIndex].DataBoundItem as DataRowView;
                // Changed rows become read-only; rows already checked or included are greyed.
                if (dataRow["WF_FLAG"].ToString() == "1")
                    this.dataGridView1.Rows[e.RowIndex].ReadOnly = true;
                // Booleans are compared by their text, so DBNull or empty values leave the row in
                // its normal colour.
                if (dataRow["CHECK_FLAG"].ToString() == "True" || dataRow["EXISTED_FLAG"].ToString() == "True")
                {
                   this.dataGridView1.Rows[e.RowIndex].DefaultCellStyle.ForeColor = Color.DarkGray;
                }
            }
        }

        /// <summary>
        /// Returns the checked rows of this file that are visible in the filtered view, so only
        /// work-area xrefs with CHECK_FLAG set are shared.
        /// </summary>
        private List<DataRow> GetXReffilesOfCurrnetNode(TreeNode node)
        {
            string nodePath = BIMDesignPanel.Instance.GetFilePath(node);
            List<DataRow> output = new List<DataRow>();
            DataView dataview = dataGridView1.DataSource as DataView;
            if (dataview != null)
            {
                foreach (DataRowView row in dataview)
                {
                    if (row["FILE_PATH"].ToString().Equals(nodePath, System.StringComparison.OrdinalIgnoreCase) && Convert.ToBoolean(row["CHECK_FLAG"]))
                    {
                        output.Add(row.Row);
                    }
                }
            }

            return output;
        }

        /// <summary>
        /// Returns every row of the file from the underlying table, ignoring both the filter and
        /// the check state.
        /// </summary>
        private List<DataRow> GetXReffilesOfCurrnetNode1(TreeNode node)
        {
            string nodePath = BIMDesignPanel.Instance.GetFilePath(node);
            List<DataRow> output = new List<DataRow>();
            DataView dataview = dataGridView1.DataSource as DataView;
            if (dataview != null)
            {
                foreach (DataRow row in dataview.Table.Rows)
                {
                    if (row["FILE_PATH"].ToString().Equals(nodePath, System.StringComparison.OrdinalIgnoreCase) )
                    {
                        output.Add(row);
                    }
                }
            }

            return output;
        }

        /// <summary>
        /// btnSubmit_Click uses the result to ask whether these changed xrefs should be shared with
        /// the submit.
        /// </summary>
        private List<DataRow> GetXRefSelectedFiles()
        {
            List<DataRow> output = new List<DataRow>();
            DataView dataview = dataGridView1.DataSource as DataView;
            if (dataview != null)
            {
                foreach (DataRowView row in dataview)
                {
                    // Lists unchecked rows whose WF_FLAG is 1, across the filtered view only.
                    if (!Convert.ToBoolean(row["CHECK_FLAG"]) && row["WF_FLAG"].ToString() == "1" )
                    {
                        output.Add(row.Row);
                    }
                }
            }

            return output;
        }

        /// <summary>
        /// Counts checked rows in the whole table, skipping rows whose flag was never set.
        /// </summary>
        private int GetXReffilesCheckedCount()
        {
            int result = 0;
            DataView dataview = dataGridView1.DataSource as DataView;
            if (dataview != null)
            {
                foreach (DataRow row in dataview.Table.Rows)
                {
                    if (row["CHECK_FLAG"] == System.DBNull.Value) continue;
                    if (Convert.ToBoolean(row["CHECK_FLAG"]))
                    {
                        result++;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Shares the checked xrefs of one file: components first, then each xref copy, then a
        /// message to the chosen receivers listing the shared paths.
        /// </summary>
        private void UploadXRefNodes(TreeNode node, List<string> disabledFileIds, List<string> disabledVersions)
        {
            List<string> submitFiles = new List<string>();
            string fileLocalPath = BIMDesignPanel.Instance.GetFilePath(node);
            // A file missing locally shares nothing and sends no message.
            if (!File.Exists(fileLocalPath)) return;

            List<DataRow> relatedRows = GetXReffilesOfCurrnetNode(node);
            TreeNode rootNode = BIMDesignPanel.Instance.GetXRefRootNode();
            TreeNode workAreaRootNode = BIMDesignPanel.Instance.GetWorkAreaRootNode(node);
            // Submits and workflow updates pass true for needCheckWait to each xref upload.
            bool needCheckWait = this.IsSubmitFile() || autocad.IsUpdateWfFile;
            BIMDesignPanel.DesignNodeTag tag = node.Tag as BIMDesignPanel.DesignNodeTag;

            // Receivers chosen with btnTeamUser_Click; null when none were chosen, which skips the
            // message.
            List<string> checkedUserIds = this.tbTeamUser.Tag as List<string>;

            // Two progress steps more than the xref count: one for components and one spare.
            using (Progress progress = new Progress(relatedRows.Count + 2, "上传 '" + workAreaRootNode.Text + "' 工作区关联文件"))
            {
                progress.Next();
                
                // The file's components are checked and uploaded before its xrefs.
                BIMHelper.CheckAndUploadComponents(_bimFile, tag.GetFileID(), fileLocalPath);
                // Rows are uploaded in reverse of their grid order.
                relatedRows.Reverse();
                foreach (DataRow refFileRow in relatedRows)
                {
                    progress.Next();

                    this.UploadXRefFileNode(refFileRow["XREF_PATH"].ToString(), Convert.ToInt32(refFileRow["DWG_FI_ID"]), refFileRow["DESIGN_USER_UID"].ToString(), refFileRow["SHARE_PATH"].ToString(), needCheckWait, disabledFileIds, disabledVersions, submitFiles, workAreaRootNode, rootNode);
                }
            }

            #region 发送站内消息
            // Receivers are told about the xrefs shared in this run, except during workflow
            // updates.
            if (!autocad.IsUpdateWfFile && checkedUserIds != null && submitFiles.Count > 0)
            {
                using (new Progress("发送站内消息"))
                {
                    List<string> messages = new List<string>();
                    // One shared file is named in a single line; several get a header line
                    // followed by one quoted line per file.
                    if (submitFiles.Count == 1)
                    {
                        messages.Add(WebService.s_UserName + "发送的关联外部参照“" + submitFiles[0] + "”查阅");
                    }
                    else
                    {
                        messages.Add(WebService.s_UserName + "发送的多个关联外部参照查阅");
                        foreach (string submitFile in submitFiles)
                        {
                            messages.Add("  “" + submitFile + "”");
                        }
                    }

                    IMService.SendEZXaiMessage(DataUtility.Join(checkedUserIds), DataUtility.Join(messages, "\r\n"));
                }
            }
            #endregion 
        }

        /// <summary>
        /// Copies one xref to its shared path, rewrites its reference paths, uploads it and records
        /// its origin and shared-disk entry. Returns the new server ID, or -1 when skipped.
        /// </summary>
        private int UploadXRefFileNode(string sourcePath, int sFileID, string sUserID, string targetPath, bool needCheckWait, List<string> disabledFileIds, List<string> disabledVersions, List<string> submitFiles, TreeNode workAreaRootNode, TreeNode rootNode)
        {
            int dwg_fi_id = 0;
            int shareVersion = 0;
            string message = null;
            string initDirectory = BIMDesignPanel.Instance.InitDirectory;
            string prjName = BIMDesignPanel.Instance.PrjNameDirectory;
            // The shared path must lie under the init directory; the relative path keys the
            // duplicate check.
            string relativePath = targetPath.Substring(initDirectory.Length).Trim(new char[] { '\\' });
            if (submitFiles.Contains(relativePath)) return -1;
            // A relative path already shared in this run, or a missing source, is skipped with -1,
            // so two parents sharing one xref upload it once.
            if (!File.Exists(sourcePath)) return -1;
            // Another user's xref is closed and fetched from the server before being copied, so
            // the latest version is shared.
            if (sUserID != WebService.s_UserID)
            {
                CadUtility.Close(sourcePath);
                _bimFile.DownloadDwgFile(sourcePath, ref sFileID);
            }

            // The server ID is checked against the local file before use.
            sFileID = BIMHelper.CheckFileID(sFileID, sourcePath);

            targetPath = BIMHelper.CheckAndResetToLocalPrjNameDirectoryPath(targetPath);
            FileService.CreateDirectory(Path.GetDirectoryName(targetPath));

            // 关闭图纸
            CadUtility.Close(targetPath);
            // The shared copy overwrites any existing file, which was closed just before.
            FileService.CopyFile(sourcePath, targetPath, true);
            // Only the shared copy has its reference paths rewritten from the work area to the
            // xref root; the source keeps its own.
            CadUtility.UpdateXrefReferencePaths(targetPath, prjName, workAreaRootNode.Text, rootNode.Text, null, true);
            _bimFile.UploadDwgFile(targetPath, ref dwg_fi_id, ref shareVersion, ref message);

            // The shared file records which work-area file it came from, using the form title.
            DataUtility.UpdateFromFileInfo(dwg_fi_id, sFileID, this.Text, false, ref message);
            DataUtility.AddPubShareDiskFile(dwg_fi_id, shareVersion);

            // Recorded after a successful run, so a later row with the same relative path is
            // skipped.
            submitFiles.Add(relativePath);

            return dwg_fi_id;
        }

        /// <summary>
        /// Adds the disabled file IDs and versions stored on a data entity's first process-file row
        /// to the given lists.
        /// </summary>
        private void LoadDisabledProcessFiles(string dataEntityID, List<string> disabledFileIds, List<string> disabledVersions)
        {
            // The set is loaded once and cached; later calls reuse it whatever dataEntityID they
            // pass.
            if (this.dsAll == null)
            {
                this.dsAll = DataUtility.GetProcessFiles(dataEntityID);
            }
            if (this.dsAll.Tables[0].Rows.Count > 0)
            {
                DataRow row = this.dsAll.Tables[0].Rows[0];
                string fileIds = row["DISABLED_FILE_IDS"].ToString();
                string versions = row["DISABLED_VERSIONS"].ToString();
                // Both lists must be present; for example "12,15" with "3,4" adds 12/3 and 15/4,
                // in that order, at the front.
                if (!string.IsNullOrEmpty(fileIds) && !string.IsNullOrEmpty(versions))
                {
                    string[] fileIdArray = fileIds.Split(new char[] { ',' });
                    string[] versionArray = versions.Split(new char[] { ',' });
                    // Walks backwards and inserts at the front so the server order is kept; an
                    // entry is added unless both its ID and version are already present anywhere.
                    for (int i = fileIdArray.Length - 1; i >= 0; i--)
                    {
                        if (!disabledFileIds.Contains(fileIdArray[i]) || !disabledVersions.Contains(versionArray[i]))
                        {
                            disabledFileIds.Insert(0, fileIdArray[i]);
                            disabledVersions.Insert(0, versionArray[i]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens the receiver picker with the previous selection; on OK the names are shown and the
        /// IDs are kept in the box's Tag for UploadXRefNodes.
        /// </summary>
        private void btnTeamUser_Click(object sender, EventArgs e)
        {
            string projID = WebService.s_Proj_id;
            List<string> selectedIDs = this.tbTeamUser.Tag as List<string>;
            string taskID = BIMHelper.GetTaskId(this.autocad.CurrentNode, BIMConfig.ProjectBIMWorkFlowSetting.KeyProcFc);
            using (FrmTeamNodeUsers frm = new FrmTeamNodeUsers(projID, taskID,  selectedIDs))
            {
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    List<string> selectedValues = null;
                    List<string> userNames = null;
                    frm.GetSelectedUsers(out selectedValues, out userNames);
                    this.tbTeamUser.Text = DataUtility.Join(userNames);
                    // The Tag holds the selected IDs as List<string>, which UploadXRefNodes and
                    // this method read back.
                    this.tbTeamUser.Tag = selectedValues;
                }
            }
        }

        private void cbSubmitFile_CheckedChanged(object sender, EventArgs e)
        {
            // The button reads "提交" only when a completed file is submitted as a deliverable.
            this.btnSubmit.Text = this.fileStatus == WorkFlowProcessStatus.Completed && this.cbSubmitFile.Checked ? "提交" : "上传";
        }

        /// <summary>
        /// In coordination mode, shows the xref check box and loads the coordinating disciplines;
        /// UploadTeamSpecFile reads the box's state.
        /// </summary>
        private void InitTeamSOP()
        {
            if (BIMConfig.EnableCheckFlowCooperate)
            {
                this.cbCheckXrefFiles.Visible = true;
                // The CheckXrefFiles setting presets the box; only "是" checks it.
                this.cbCheckXrefFiles.Checked = BIMConfig.GetBIMValue("CheckXrefFiles") == "是";
                this.LoadTeamSpecs(this.autocad.CatalogID, this.autocad.FileID);
            }
        }

        /// <summary>
        /// Returns the field's text from the entity's first row, or null for empty input or no
        /// rows.
        /// </summary>
        private string GetEntityValue(string entityID, string fieldName)
        {
            if (string.IsNullOrEmpty(entityID) || string.IsNullOrEmpty(fieldName))
            {
                return null;
            }
            DataSet ds = DataService.OpenDataEntity2(this.wfEntityID, entityID);
            bool hasRow = ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0;
            if (hasRow)
            {
                return ds.Tables[0].Rows[0][fieldName].ToString();
            }
            return null;
        }

        /// <summary>
        /// For example, "E1" becomes "E1_SPEC", "E1_SPEC" stays as is, and null or empty gives
        /// null.
        /// </summary>
        private string EnsureSuffix(string entityID)
        {
            if (string.IsNullOrEmpty(entityID))
            {
                return null;
            }
            else if (entityID.EndsWith("_SPEC"))
            {
                return entityID;
            }
            else
            {
                return entityID + "_SPEC";
            }
        }

        /// <summary>
        /// Loads the disciplines for the current catalog, file and SOP selection, merges them into
        /// dsFlow, binds the grid, then recomputes the dependency flags.
        /// </summary>
        private void LoadTeamSpecs(int catalogID, int fileID)
        {
            try
            {
                // The message stays null here, so the failure text carries no detail.
                string message = null;
                // A workflow update keeps disciplines already loaded; otherwise the list is
                // rebuilt.
                this.dsFlow = this.autocad.IsUpdateWfFile ? this.dsFlow : null;
                int taskId = -1;
                string sopValues = BIMHelper.GetSOPValues(this.sopPanel);
                // The disciplines are requested with task ID -1 and the current SOP selection.
                DataSet dsSpecs = DataUtility.GetOrtherSpecs(false, catalogID, fileID, taskId, sopValues);
                if (dsSpecs == null)
                {
                    BIMHelper.ShowMessage("获取协同专业失败。" + message);
                    return;
                }
                // The grid's updates are suspended while columns and rows change, and resumed
                // before the dependency check.
                this.gvPnlSOP.BeginUpdate();
                dsSpecs.Tables[0].Columns.Add("CHECK_FLAG", typeof(bool));
                dsSpecs.Tables[0].Columns.Add("TARGET_DIR", typeof(string));
                dsSpecs.Tables[0].Columns.Add("TARGET_FILE_NAME", typeof(string));
                dsSpecs.Tables[0].Columns.Add("DEFAULT_FLAG", typeof(bool));
                // Table and grid field names are upper-cased so bindings match whatever case the
                // server used.
                foreach (DataColumn column in dsSpecs.Tables[0].Columns)
                {
                    column.ColumnName = column.ColumnName.ToUpper();
                }
                foreach (DevExpress.XtraGrid.Columns.GridColumn gridColumn in this.col_val1.Columns)
                {
                    gridColumn.FieldName = gridColumn.FieldName.ToUpper();
                }
                foreach (DataRow row in dsSpecs.Tables[0].Rows)
                {
                    row["CHECK_FLAG"] = false;
                    // A discipline is a default when the server marks it "1", or whenever any SOP
                    // value is selected.
                    row["DEFAULT_FLAG"] = row["IS_DEFAULT"].ToString() == "1" || !string.IsNullOrEmpty(sopValues);
                }
                if (this.dsFlow == null)
                {
                    this.dsFlow = dsSpecs;
                }
                else
                {
                    foreach (DataRow row in dsSpecs.Tables[0].Rows)
                    {
                        // Existing rows win; only disciplines with a new VALUE_ID are imported.
                        DataRow[] rows = this.dsFlow.Tables[0].Select(string.Format("VALUE_ID = '{0}'", row["VALUE_ID"]));
                        if (rows.Length == 0)
                        {
                            this.dsFlow.Tables[0].ImportRow(row);
                        }
                    }
                }
                bool allowEdit = true;
                DevExpress.XtraGrid.Columns.GridColumn checkColumn = this.col_val1.Columns["CHECK_FLAG"];
                checkColumn.OptionsColumn.AllowEdit = allowEdit;
                // The grid binds to the table's default view, so later CHECK_FLAG changes show
                // after a refresh.
                this.gvPnlSOP.DataSource = this.dsFlow.Tables[0].DefaultView;
                this.gvPnlSOP.EndUpdate();
                // Runs after binding so the dependency flags overwrite the initial false values.
                this.UpdateDependSpecs();
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage("加载协同专业失败：" + ex.Message);
            }
        }

        /// <summary>
        /// An unset flag counts as unchecked, avoiding a conversion error on DBNull.
        /// </summary>
        private bool IsRowChecked(DataRow row)
        {
            return row["CHECK_FLAG"] != System.DBNull.Value && Convert.ToBoolean(row["CHECK_FLAG"]);
        }

        /// <summary>
        /// Uploads a copy of the source files for every checked discipline. With a data entity it
        /// first creates one spec row per checked discipline, then files the copies under the
        /// "_SPEC" entity; otherwise they are published to the shared disk.
        /// </summary>
        private void setEntityID(string dataEntityID)
        {
            try
            {
                // Outside coordination mode, or before disciplines are loaded, nothing is created
                // or uploaded.
                if (!BIMConfig.EnableCheckFlowCooperate || this.dsFlow == null)
                {
                    return;
                }
                string specDataID = BIMConfig.CheckFlowCoopSpecDataID;
                if (!string.IsNullOrEmpty(specDataID) && !string.IsNullOrEmpty(dataEntityID))
                {
                    string rowID = null;
                    string foreignKey = null;
                    string foreignField = null;
                    DataService.GetForeignKey(this.wfEntityID, specDataID, out foreignKey, out foreignField);
                    // The foreign key's value is read from the data entity and links each new spec
                    // row to it.
                    string keyValue = this.GetEntityValue(dataEntityID, foreignKey);
                    foreach (DataRow row in this.dsFlow.Tables[0].Rows)
                    {
                        if (this.IsRowChecked(row))
                        {
                            // One spec data-view row is created per checked discipline, keyed by
                            // the foreign field of the workflow data entity, so the same
                            // discipline checked twice produces two rows.
                            DataSet dsRow = DataService.CreateDataViewRow(specDataID, foreignField, keyValue, 1, false, out rowID);
                            if (dsRow != null && dsRow.Tables.Count > 0 && dsRow.Tables[0].Rows.Count > 0)
                            {
                                string specID = row["VALUE_ID"].ToString();
                                dsRow.Tables[0].Rows[0]["SPEC_ID"] = specID;
                                dsRow.Tables[0].Rows[0]["SPEC_USER_ID"] = CheckService.GetTeamSpecUserID(WebService.s_Proj_id, specID);
                                DataService.UpdateDataView(specDataID, dsRow.Tables[0].Rows[0], out rowID);
                            }
                        }
                    }
                }
                // The spec copies are recorded against a data entity whose ID ends in "_SPEC"; a
                // null ID stays null, which turns isSubmit false and sends the copies to the
                // shared disk instead of the workflow.
                dataEntityID = this.EnsureSuffix(dataEntityID);
                int fileID = 0;
                bool reserved = false;
                string errorMessage = null;
                // One list for the whole call, so a target directory already handled for an
                // earlier node or discipline is not produced again.
                List<string> uploadedDirs = new List<string>();
                bool isSubmit = !string.IsNullOrEmpty(dataEntityID);
                BIMDesignPanel manager = BIMDesignPanel.Instance;
                // New workflow submits copy every checked file; updates and non-workflow uploads
                // copy only the file UploadFile just processed.
                List<TreeNode> specNodes = isSubmit && !this.autocad.IsUpdateWfFile ? this.nodes : new List<TreeNode> { this.m_CurrentDesignNode };
                // One progress step for every node and discipline pair, checked or not.
                using (Progress progress = new Progress(specNodes.Count * this.dsFlow.Tables[0].Rows.Count, "上传协同专业文件", false))
                {
                    foreach (TreeNode node in specNodes)
                    {
                        int infoTaskId = 0;
                        int wfTaskId = 0;
                        // Task IDs come from the node's parent folder and go into the process-file
                        // records.
                        BIMHelper.GetTaskId(node.Parent, out infoTaskId, out wfTaskId);
                        BIMDesignPanel.DesignNodeTag tag = node.Tag as BIMDesignPanel.DesignNodeTag;
                        int srcFileID = tag.GetFileID();
                        string userCatalog = FrmOneKeyBringup.GetUserCatalog(node);
                        string filePath = manager.GetFilePath(node);
                        foreach (DataRow row in this.dsFlow.Tables[0].Rows)
                        {
                            if (this.IsRowChecked(row))
                            {
                                fileID = 0;
                                bool success = this.UploadTeamSpecFile(isSubmit, reserved, infoTaskId, wfTaskId, progress, row, node, filePath, srcFileID, userCatalog, ref fileID, ref uploadedDirs, ref errorMessage, dataEntityID);
                                if (!success)
                                {
                                    // The progress window hides while asking, and any answer but
                                    // Yes stops only the current file's disciplines.
                                    progress.Hide();
                                    errorMessage = string.Format("\"{0}\" {1}时出错, 是否继续处理其他文件？\n{2}", node.Text, this.Text, errorMessage);
                                    DialogResult result = BIMHelper.ShowQuestion(errorMessage);
                                    progress.Show();
                                    if (result != DialogResult.Yes)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }

        /// <summary>
        /// Produces one discipline copy of a source file: builds its name and directory, copies the
        /// source, deletes the entities inside the discipline's extents, uploads it, then records
        /// it for the workflow or publishes it to the shared disk.
        /// </summary>
        private bool UploadTeamSpecFile(bool isSubmit, bool reserved, int infoTaskId, int wfTaskId, Progress progress, DataRow specRow, TreeNode node, string sourcePath, int srcFileID, string userCatalog, ref int fileID, ref List<string> uploadedDirs, ref string errorMessage, string dataEntityID)
        {
            // Progress advances first, so a skipped directory still counts its step.
            progress.Next();
            fileID = 0;
            int shareVersion = -1;
            bool isOpen = false;
            string affixPath = null;
            string propStr = null;
            string framePrefix = null;
            string targetPath = null;
            BIMDesignPanel manager = BIMDesignPanel.Instance;
            string specDir = specRow["SPEC_DIR"].ToString();
            string specRoot = specRow["SPEC_ROOT"].ToString();
            string subDir = specRow["SUB_DIR"].ToString();
            string targetName = specRow["TARGET_FILE_NAME"].ToString();
            string ext = Path.GetExtension(node.Text);
            if (uploadedDirs == null)
            {
                uploadedDirs = new List<string>();
            }
            // Workflow submits and updates create process records; everything else is published to
            // the shared disk.
            bool needProcess = isSubmit || this.autocad.IsUpdateWfFile;
            string prjNameDirectory = manager.PrjNameDirectory;
            string localInitDirectory = manager.LocalInitDirectory;
            string localPrjNameDirectory = manager.LocalPrjNameDirectory;
            // Appends the user catalog to the spec directory unless it already ends with it
            // (case-insensitive), so repeated calls do not append it twice.
            if (!string.IsNullOrEmpty(userCatalog) && !specDir.ToUpper().EndsWith(userCatalog.ToUpper()))
            {
                specDir += userCatalog;
            }
            if (string.IsNullOrEmpty(targetName))
            {
                targetName = Path.GetFileNameWithoutExtension(node.Text);
                framePrefix = specRow.Table.Columns.Contains("FRAME_PREFIX") ? specRow["FRAME_PREFIX"].ToString() : "";
                if (!ext.Equals(".dwg", StringComparison.OrdinalIgnoreCase))
                {
                    framePrefix = "";
                }
                // Default target name: frame prefix, source name, underscore, discipline name,
                // extension, e.g. "P" + "A01" + "_" + "Arch" + ".dwg" gives "PA01_Arch.dwg"; the
                // prefix is dropped for non-DWG files.
                targetName = string.Format("{0}{1}_{2}{3}", framePrefix, targetName, specRow["VALUE_NAME"], ext);
            }
            // Only DWG copies have entities removed and properties read; other files are copied
            // and uploaded as they are.
            bool isDwg = ext.Equals(".dwg", StringComparison.OrdinalIgnoreCase);
            if (!subDir.EndsWith("\\"))
            {
                subDir += "\\";
            }
            // The upload directory is the spec directory with SUB_DIR spliced in right after the
            // SPEC_ROOT prefix, e.g. root "A\" and dir "A\B\" with sub "S\" give "A\S\B\";
            // SPEC_ROOT must be a prefix of SPEC_DIR or Insert throws.
            string ftpDir = specDir.Insert(specRoot.Length, subDir);
            // The local target directory omits SUB_DIR, while the server directory ftpDir includes
            // it.
            targetPath = Path.Combine(localPrjNameDirectory, specDir);
            // Only the first file per target directory is produced for a discipline; later nodes
            // that resolve to the same directory return success without uploading anything.
            if (uploadedDirs.Contains(targetPath))
            {
                return true;
            }

            uploadedDirs.Add(targetPath);
            // The full path is checked before its directory is created.
            targetPath = BIMHelper.CheckFileFullPath(Path.Combine(targetPath, targetName));
            BIMHelper.CreateDirectory(Path.GetDirectoryName(targetPath));
            // An open target is closed before it is overwritten by the copy.
            isOpen = this.autocad.IsDocumentOpen(targetPath);
            if (isOpen)
            {
                this.autocad.Close(targetPath);
            }
            // The target is made visible and given a backup when needed, then overwritten with the
            // source.
            FileService.ShowFile(targetPath);
            FileService.CheckAndCreateAbk(targetPath);
            FileService.CopyFile(sourcePath, targetPath, true);
            bool deleted = false;
            string extentsText = specRow["EXTENTS"].ToString();
            // EXTENTS lists the rectangles whose entities are removed from the copy; with none
            // parsed, nothing is deleted.
            List<DwgExtents> extents = DwgExtents.Parse(extentsText);
            List<long> entityIds = new List<long>();
            string roomStatusCode = specRow.Table.Columns.Contains("ROOM_STATUS_CODE") ? specRow["ROOM_STATUS_CODE"].ToString() : null;
            if (isDwg)
            {
                foreach (DwgExtents extent in extents)
                {
                    // Entity IDs from every rectangle accumulate into one list, so a single delete
                    // call handles them all.
                    this.autocad.GetInsideEntity(sourcePath, extent.StartPoint, extent.EndPoint, ref entityIds);
                }
                if (entityIds.Count > 0)
                {
                    // Entities lying inside the EXTENTS rectangles are looked up in the source
                    // drawing and deleted from the copy; the ids are only valid because the copy
                    // was just made from that source.
                    deleted = this.autocad.DeleteEntity(targetPath, entityIds, true) | deleted;
                }
                if (deleted)
                {
                    FrmOneKeyBringup.CheckXrefFiles(prjNameDirectory, srcFileID, sourcePath, targetPath, true, this.cbCheckXrefFiles.Checked);
                    propStr = FrmOneKeyBringup.CheckAndGetPropStr(targetPath, srcFileID, false, true);
                }
                else
                {
                    // Reuses the properties and the file of the previous copy when nothing was
                    // deleted and it has the same file name, so repeated copies skip the external
                    // reference check and the property read.
                    if (string.IsNullOrEmpty(this.lastBringupFilePath) || !Path.GetFileName(this.lastBringupFilePath).Equals(targetName, StringComparison.OrdinalIgnoreCase))
                    {
                        FrmOneKeyBringup.CheckXrefFiles(prjNameDirectory, srcFileID, sourcePath, targetPath, true, this.cbCheckXrefFiles.Checked);
                        this.lastBringupPropStr = propStr = FrmOneKeyBringup.CheckAndGetPropStr(targetPath, srcFileID, false, true);
                        this.lastBringupFilePath = targetPath;
                    }
                    else
                    {
                        propStr = this.lastBringupPropStr;
                        FileService.CopyFile(this.lastBringupFilePath, targetPath, true);
                    }
                }
            }
            // The copy is uploaded to ftpDir with the property string from above; for non-DWG
            // files that string is null.
            bool success = this._bimFile.UploadDwgFile(targetPath, ftpDir, propStr, ref fileID, ref affixPath, ref shareVersion, ref errorMessage);
            if (success)
            {
                // Only the parts before the first "-" of the name and code go into the default
                // description.
                string[] specNames = specRow["VALUE_NAME"].ToString().Split(new char[] { '-' });
                string[] specCodes = specRow["VALUE_CODE"].ToString().Split(new char[] { '-' });
                string fileDesc = this.tbUserRemark.Text.Trim();
                // Without a remark the description is the first part of the discipline name and
                // code before "-" plus the SOP names.
                if (string.IsNullOrEmpty(fileDesc))
                {
                    fileDesc = string.Format("{0}{1}{2}", specNames[0], specCodes[0], BIMHelper.GetSOPNames(this.sopPanel));
                }
                // The copy records which source file it came from, with the description.
                DataUtility.UpdateFromFileInfo(fileID, srcFileID, fileDesc, ref errorMessage);
                if (needProcess)
                {
                    string zipAffixPath = null;
                    string outFileName = null;
                    int affixID = -1;
                    string relationPath = specRow["RELATION_PATH"].ToString();
                    outFileName = Path.GetFileName(targetPath);
                    // The copy's own file is uploaded as the process affix without a progress
                    // window.
                    this._bimFile.Upload(null, targetPath, ref zipAffixPath, ref errorMessage);
                    string validFileName = DataUtility.GetFileAbstract(fileID, ref affixID);
                    // Files uploaded for a workflow are marked disabled so they do not show as
                    // ordinary deliverables until the workflow handles them.
                    DataUtility.UpdateFileDisabled(fileID, true);
                    // Updates reuse existing records for this copy in the data entity; new submits
                    // always add a record.
                    if (this.autocad.IsUpdateWfFile)
                    {
                        DataSet dsWF = DataUtility.GetProcessFiles(fileID, dataEntityID);
                        if (dsWF.Tables[0].Rows.Count == 0)
                        {
                            DataUtility.AddWfProcessFiles(dataEntityID, null, -1, fileID, affixID, validFileName, zipAffixPath, relationPath, null, null, roomStatusCode, outFileName, wfTaskId, ref errorMessage);
                        }
                        else
                        {
                            foreach (DataRow dr in dsWF.Tables[0].Rows)
                            {
                                DataUtility.UpdateZipAffixID(Convert.ToInt32(dr["DATA_ID"]), zipAffixPath, null, affixID, validFileName, null, relationPath, roomStatusCode, outFileName);
                            }
                        }
                    }
                    else
                    {
                        // The relation path from the discipline row goes with the record.
                        DataUtility.AddWfProcessFiles(dataEntityID, null, -1, fileID, affixID, validFileName, zipAffixPath, relationPath, null, null, roomStatusCode, outFileName, wfTaskId, ref errorMessage);
                    }
                }
                else
                {
                    // Outside a workflow the copy is published to the shared disk, and every user
                    // who references it gets an instant message.
                    DataUtility.AddPubShareDiskFile(fileID, shareVersion);
                    List<string> refUsers = DataUtility.GetXrefFileRefUsers2(fileID);
                    if (refUsers != null && refUsers.Count > 0)
                    {
                        // The relative path skips the local init directory plus one separator
                        // character; targetPath must lie under that directory.
                        string relativePath = targetPath.Substring(localInitDirectory.Length + 1);
                        string message = WebService.s_UserName + "更新了关联外部参照“" + relativePath + "”";
                        foreach (string userID in refUsers)
                        {
                            IMService.SendEZXaiMessage(userID, message);
                        }
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// Resets the tree to 3D: the 2D box is hidden and unchecked, then the tree is rebuilt
        /// through the handler.
        /// </summary>
        private void InitFormHandler()
        {
            this.cbTwoDimensional.Hide();
            this.cbTwoDimensional.Checked = false;
            this.cbTwoDimensional_CheckedChanged(null, null);
        }

        /// <summary>
        /// Only changes in the default SOP subject's panel re-run the dependency flags; other SOP
        /// panels are ignored.
        /// </summary>
        private void sopPanel_DataChanged(object sender, EventArgs e)
        {
            EZGridViewPanel panel = sender as EZGridViewPanel;
            if (panel != null && string.Equals(panel.DataID, this.defaultSOPSubjectName))
            {
                this.UpdateDependSpecs();
            }
        }
    }
}
