/*
 * Batch plotting form for drawings: it takes print parameters as a hashtable, exposes workflow
 * callback values read from that table, and binds the current layout's plot settings to the
 * device, media, style and scale controls. OnLoad may build a catalog tree from CurrentNode and
 * can start printing at once, and OnShown loads rows from BlockRefHandles. AutoPrint reads the
 * current layout, binds it, loads data and, when AddData reports success, schedules StartAutoPrint
 * 1500 ms later. A static field holds the open form: Instance returns it only while its handle
 * exists and it is not disposed, and OnClosing clears it and detaches the option handlers.
 * Bindings made by LoadLayout must be cleared by CloseView before ShowView binds them again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using SYNEVAN.FenraDex.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using SYNEVAN.FenraDex.CADExt.Forms.Plots;
using Brushes = System.Drawing.Brushes;
using Point = System.Drawing.Point;
using Pens = System.Drawing.Pens;
using SYNEVAN.FenraDex;

namespace SYNEVAN.FenraDex.CADExt.Forms
{
    public partial class FrmPrint : BaseForm
    {
        #region Fields

        private string prjNameDir;
        private string[] dwgFilePaths;
        private string saveDirectory;
        private TreeNode currentNode;
        private bool wfUpdate = false;
        private Hashtable printParams;

        string canceled = null;
        /// <summary>
        /// The form most recently constructed; the constructor sets it and OnClosing resets it to
        /// null, so Instance reflects only the open form.
        /// </summary>
        static FrmPrint frmPrint;
        DataSet lastSelectedDesigns;
        bool hasPrinted = false;
        Layout layOut;
        SYNEVAN.FenraDex.CADExt.Forms.Plots.PlotSettingsEx plotSettings;
        DataSet selectedDwgDepts;
        DataSet allDesigns;
        DataSet allDesignTags;
        DataSet printDesigns;
        BIMDesignPanel bimPanel;
        Dictionary<string, TreeNode> nameNodes = new Dictionary<string, TreeNode>();
        string phaseName;
        bool resortOK;
        bool addTextStyle;
        bool isReset;
        DataSet signedDesigns;
        /// <summary>
        /// Created empty in the constructor.
        /// </summary>
        Dictionary<string, int> dwgPrintCounts;
        DataSet wfDesigns;
        const string Print_To_DirPath = "Print_To_DirPath";
        List<long> blockRefHandles;

        string oldModuleID;
        List<TreeNode> treeNodeStack = new List<TreeNode>();
        DataRow signatureMenuDataRow = null;
        string catalogSpecName;

        // 打印数据：图框记录（表格数据源）与印章定义
        DataSet m_currMaxData;
        DataSet m_currDefinitionData;
        SYNEVAN.FenraDex.CADExt.Forms.Plots.PlotSettingsEx m_maxInfoDrTable;
        DataSet IsSealExisted;
        DataSet igp;
        DataSet igs;
        DataSet igd;
        DataSet ige;
        DataRow iha;
        string ihb;
        string igk;
        string ifp;
        bool ifs = true;
        bool igl;
        bool ign;
        bool igo;
        bool igr;
        /// <summary>
        /// The row filter built last by SetDefaultFilterRowFilter; it is an empty string when
        /// neither filter column exists.
        /// </summary>
        string m_defaultViewRowFilter;
        string m_isPrintToSketch;

        // 选择文件
        List<TreeNode> m_Nodes = new List<TreeNode>();
        List<TreeNode> m_listDWG;
        bool m_Printed;
        string m_Filter;
        DataSet m_dsVersions;
        DataSet m_dsWfInstance;
        DataSet m_dsFileOwners;
        DataSet m_dsAudit;
        Dictionary<string, int> m_dicFileOwners = new Dictionary<string, int>();

        private System.ComponentModel.IContainer components;
        private Panel panelMain;
        private Panel panelLeft;
        private GroupBox gbDwgs;
        private DataGridView dgvDwgs;
        private Label lbProgress;
        private ProgressBar progressBar;
        private Label lbStatus;
        private Button btnReset;
        private Panel panelButtons;
        private Button btnClose;
        private GroupBox gbPlotDevice;
        private GroupBox gbPlotStyle;
        private GroupBox gbPlotScale;
        private GroupBox gbPlotArea;
        private GroupBox gbPlotOffset;
        private GroupBox gbPlotOptions;
        private GroupBox gbDrawingOrientation;
        private RadioButton rbPortrait;
        private RadioButton rbLandscape;
        private CheckBox cbUpsideDown;
        private CheckBox cbIsFixRegenLines;
        private RadioButton rbPlotPaperTrim;
        private RadioButton rbPlotCanPageSize;
        private CheckBox cbIsPlotObjAdd;
        private CheckBox cbPlotWithLwt;
        private Label lbPrintScale;
        private ComboBox cbxPrintScale;
        private TextBox tbPageScale;
        private TextBox tbUserScale;
        private Label lbScaleEquals;
        private RadioButton rbExtents;
        private RadioButton rbLimits;
        private RadioButton rbWindow;
        private Button btnPickWindow;
        private CheckBox cbxAlignOfEng;
        private Label lbPlotArea;
        private RadioButton rbDisplay;
        private Button btnBrowse;
        private TextBox tbBrowsePath;
        private Label lbDeviceName;
        private ComboBox comboBoxDeviceName;
        private Button btnDeviceProperties;
        private Label lbMedia;
        private ComboBox comboBoxMedia;
        private ComboBox comboBoxPlotStyleTable;
        private Label lbPlotStyleTable;
        private Button btnEditPlotStyle;
        private Button btnSaveSetting;
        private Button btnLoadSetting;
        private Button btnApply;
        private Label lbCopies;
        private Label lbRotation;
        private Label lbPaperSize;
        private NumericUpDown nudCopies;
        private ComboBox cbPlotRotation;
        private RadioButton rbLayout;
        private Button btnSelectAll;
        private Button btnSelectNone;
        private Button btnInvert;
        internal CheckBox cbWBlock;
        internal ComboBox cbxPrintMedia;
        internal ComboBox cbxPrintClassify;
        private ComboBox cbxPrintOrder;
        private Label lbPrintOrder;
        private CheckBox cbOpenAfterPrint;
        private CheckBox cbCanFit;
        private Panel panelRight;
        private GroupBox gbCatalog;
        private GroupBox gbSettings;
        private GroupBox gbSelectedDwgs;
        private Panel panelTree;
        private TreeView treeView;
        private DataGridView dgvSelected;
        private Panel panelBottom;
        private Button btnAdd;
        private Button btnPrint;
        private Button btnRemove;
        private Button btnOk;
        private Button btnPreview;
        private ContextMenuStrip contextMenuDwgs;
        private ToolStripMenuItem tsmiMarkPrinted;
        private Splitter splitter;
        private Panel panelTop;
        private FlowLayoutPanel flowFilter;
        private ComboBox cbxFilter;
        private FlowLayoutPanel flowButtons;
        private Label lbFilter;
        private DataGridViewTextBoxColumn colDwgNo;
        private DataGridViewTextBoxColumn colDwgName;
        private DataGridViewTextBoxColumn colDwgTitle;
        private DataGridViewTextBoxColumn colScale;
        private DataGridViewTextBoxColumn colMedia;
        private DataGridViewButtonColumn colSetting;
        private DataGridViewTextBoxColumn colLayout;
        private DataGridViewTextBoxColumn colDevice;
        private DataGridViewTextBoxColumn colPlotStyle;
        private DataGridViewTextBoxColumn colRotation;
        private DataGridViewTextBoxColumn colCopies;
        private DataGridViewTextBoxColumn colStatus;
        private DataGridViewTextBoxColumn colVersion;
        private DataGridViewTextBoxColumn colFilePath;
        private DataGridViewTextBoxColumn colOutputPath;
        private DataGridViewTextBoxColumn colMessage;
        private DataGridViewTextBoxColumn colID;
        private Button btnUp;
        private Button btnDown;
        private DataGridViewCheckBoxColumn colSelected;
        private DataGridViewTextBoxColumn colSelNo;
        private DataGridViewTextBoxColumn colSelName;
        private DataGridViewTextBoxColumn colSelTitle;
        private DataGridViewTextBoxColumn colSelVersion;
        private DataGridViewTextBoxColumn colSelState;
        private DataGridViewTextBoxColumn colSelSpec;
        private DataGridViewTextBoxColumn colSelPhase;
        private DataGridViewTextBoxColumn colSelDesigner;
        private DataGridViewTextBoxColumn colSelChecker;
        private DataGridViewTextBoxColumn colSelDate;
        private DataGridViewTextBoxColumn colSelPath;
        private DataGridViewTextBoxColumn colSelDataID;
        private DataGridViewTextBoxColumn colSelID;

        #endregion

        #region Constructors

        /// <summary>
        /// Each construction replaces the static instance with this form and takes the shared
        /// BIMDesignPanel.Instance, which FilterAreaFile later checks against.
        /// </summary>
        public FrmPrint()
        {
            InitializeComponent();
            frmPrint = this;
            bimPanel = BIMDesignPanel.Instance;
            dwgPrintCounts = new Dictionary<string, int>();
        }

        /// <summary>
        /// The CadApp argument is not used; this only runs the parameterless constructor.
        /// </summary>
        public FrmPrint(CadApp cadApp)
            : this()
        {
        }

        #endregion

        #region Properties

        public static FrmPrint Instance
        {
            get
            {
                // A form that is constructed but not yet shown has no handle, so it is not
                // returned; after closing, frmPrint is null.
                if (frmPrint != null && frmPrint.IsHandleCreated && !frmPrint.IsDisposed)
                {
                    return frmPrint;
                }
                else
                {
                    return null;
                }
            }
        }

        public string PrjNameDir
        {
            get { return prjNameDir; }
            set { prjNameDir = value; }
        }
        /// <summary>
        /// 需要打印图件绝对路径数组
        /// </summary>
        public string[] DwgFilePaths
        {
            get { return dwgFilePaths; }
            set { dwgFilePaths = value; }
        }
        /// <summary>
        /// 自动出图保存路径
        /// </summary>
        public string SaveDirectory
        {
            get { return saveDirectory; }
            set { saveDirectory = value; }
        }

        /// <summary>
        /// 设计内容目录节点
        /// </summary>
        public TreeNode CurrentNode
        {
            get { return currentNode; }
            set { currentNode = value; }
        }
        /// <summary>
        /// 当图件已经进入审核之前，需要先改变图件的状态
        /// </summary>
        public bool WFUpdate
        {
            get { return wfUpdate; }
            set { wfUpdate = value; }
        }
        /// <summary>
        /// 打印参数键值集合
        /// </summary>
        public Hashtable PrintParams
        {
            get { return printParams; }
            set { printParams = value; }
        }

        /// <summary>
        /// 打印通知事件
        /// </summary>
        public event EventHandler AfterPrint;

        /// <summary>
        /// The list is created once and never replaced, so callers share and modify the same
        /// instance through the read-only property.
        /// </summary>
        List<string> needCloseFiles = new List<string>();

        public List<string> NeedCloseFiles
        {
            get { return needCloseFiles; }
        }

        public bool IsPrinting
        {
            get { return isPrinting; }
        }

        bool isPrinting = false;

        public List<long> BlockRefHandles
        {
            get { return blockRefHandles; }
            set { blockRefHandles = value; }
        }

        TreeNode jdgCatpRootNode;

        List<TreeNode> referenceNodes = new List<TreeNode>();

        /// <summary>
        /// 顶端有签名菜单
        /// </summary>
        public bool IsTopSignatureMenu
        {
            get { return isTopSignatureMenu; }
            set { isTopSignatureMenu = value; }
        }

        bool isTopSignatureMenu;

        public bool IsDigitalPlot
        {
            get
            {
                return isDigitalPlot;
            }
            set
            {
                isDigitalPlot = value;
            }
        }
        bool isDigitalPlot;
        string moduleID;

        /// <summary>
        /// 打印的项目模块ModuleID
        /// </summary>
        public string ModuleID
        {
            get { return moduleID; }
            set { moduleID = value; }
        }

        public string CatalogSpecName { get => catalogSpecName; set => catalogSpecName = value; }
        #endregion

        /// <summary>
        /// Returns null when no parameter table was given, but an empty string when the key is
        /// missing or its value is null; for example, a table holding NodeType = 3 gives "3".
        /// </summary>
        string GetPrintParamValue(string name)
        {
            if (PrintParams == null)
            {
                return null;
            }
            object value = PrintParams.ContainsKey(name) ? PrintParams[name] : null;
            return value == null ? string.Empty : value.ToString();
        }

        /// <summary>
        /// 工程图打印后工作流回调参数：数据ID
        /// </summary>
        public string BatchDwgPrint_DataID
        {
            get
            {
                return GetPrintParamValue("BatchDwgPrint_DataID");
            }
        }
        /// <summary>
        /// 工程图打印后工作流回调参数：工作流ID
        /// </summary>
        public string BatchDwgPrint_WorkflowID
        {
            get
            {
                return GetPrintParamValue("BatchDwgPrint_WorkflowID");
            }
        }

        public string BatchDwgPrint_SOPDataID
        {
            get
            {
                string sopDataID = GetPrintParamValue("BatchDwgPrint_SOPDataID");
                // The raw value, which is null when PrintParams is null, is passed through
                // BIMHelper.CheckDefaultSOPDataID, and its result is returned.
                return BIMHelper.CheckDefaultSOPDataID(sopDataID);
            }
        }
        /// <summary>
        /// 工程图打印后工作流回调参数：HandleChecked
        /// </summary>
        public string BatchDwgPrint_SopChecked
        {
            get
            {
                return GetPrintParamValue("BatchDwgPrint_SopChecked");
            }
        }
        /// <summary>
        /// 工程图打印后工作流回调参数：Node_Type
        /// </summary>
        public string BatchDwgPrint_NodeType
        {
            get
            {
                return GetPrintParamValue("BatchDwgPrint_NodeType");
            }
        }

        public int RootCatalogID
        {
            get
            {
                string idstr = GetPrintParamValue("BatchDwgPrint_RootCatalogID");
                // Null or empty, including when PrintParams is null, gives -1; "12" gives 12,
                // while non-numeric text makes Convert.ToInt32 throw a FormatException.
                return string.IsNullOrEmpty(idstr) ? -1 : Convert.ToInt32(idstr);
            }
        }

        /// <summary>
        /// Each call replaces both layOut and plotSettings with new objects; controls bound by
        /// LoadLayout keep pointing at the previous wrapper until they are unbound and bound again.
        /// </summary>
        void GetCurrentLayout()
        {
            layOut = DwgHelper.GetCurrentLayout();

            plotSettings = new SYNEVAN.FenraDex.CADExt.Forms.Plots.PlotSettingsEx(layOut);
        }

        /// <summary>
        /// Looks up the named layout and builds a settings wrapper for it, falling back to the
        /// current layout and then to the current wrapper so that callers usually get something to
        /// work with.
        /// </summary>
        void GetLayoutPlotSettings(string newLayout,
            out Autodesk.AutoCAD.DatabaseServices.Layout layout,
            out SYNEVAN.FenraDex.CADExt.Forms.Plots.PlotSettingsEx plotSetting)
        {
            Layout nLayout = null;
            SYNEVAN.FenraDex.CADExt.Forms.Plots.PlotSettingsEx nPlotSettings = null;
            try
            {
                // A failed lookup is logged and treated as not found, which leads to the fallback
                // below.
                nLayout = DwgHelper.GetLayout(newLayout);
            }
            catch (System.Exception ex)
            {
                Log.Write(ex);
            }
            try
            {
                // An unknown layout name falls back to the layout read by GetCurrentLayout.
                if (nLayout == null)
                {
                    nLayout = layOut;
                }
                if (nLayout != null)
                {
                    nPlotSettings = new SYNEVAN.FenraDex.CADExt.Forms.Plots.PlotSettingsEx(nLayout);
                }
                // Used only when no layout was available at all; if building the wrapper throws,
                // the catch logs it and the out value stays null.
                if (nPlotSettings == null)
                {
                    nPlotSettings = plotSettings;
                }
            }
            catch (System.Exception ex)
            {
                Log.Write(ex);
            }

            layout = nLayout;
            plotSetting = nPlotSettings;
        }

        /// <summary>
        /// 重写快速批量打印时，图框界面和硬件的关系参数不能修改
        /// </summary>
        void RewritePrintSetting()
        {
            // When the configured AppVertion value equals "App-F6S", the browse button and its
            // path box are hidden; any other value, including null, leaves them visible.
            string appVertion = BIMConfig.GetBIMValue("AppVertion");
            if (appVertion == "App-F6S")
            {
                this.btnBrowse.Hide();
                this.tbBrowsePath.Hide();
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            try
            {
                base.OnLoad(e);
                RewritePrintSetting();
                // Without a catalog node there is nothing to confirm, so the OK button is hidden
                // and Reset moves into its place.
                if (this.CurrentNode == null)
                {
                    this.btnOk.Hide();
                    this.btnReset.Location = this.btnOk.Location;
                }
                else
                {
                    BIMDesignPanel.DesignNodeTag tag = this.CurrentNode.Tag as BIMDesignPanel.DesignNodeTag;
                    // A node that is itself a DWG file also hides OK; the else branch covers
                    // catalog nodes and file nodes whose names are not DWG.
                    if (tag.FileDataRow != null && BIMHelper.IsDWGFile(this.CurrentNode.Text))
                    {
                        this.btnOk.Hide();
                        this.btnReset.Location = this.btnOk.Location;
                    }
                    else
                    {
                        // A null file type lets the tree include every file when the configuration
                        // allows other files; otherwise only DWG files are listed.
                        string designFileType = BIMConfig.IsPrintSelectOtherFiles ? null : "DWG";
                        // Catalogs can be selected only when the node is not inside the EP
                        // catalog; the root of the built tree is returned in jdgCatpRootNode.
                        bool selectCatalog = !BIMHelper.IsInEPCatalog(this.CurrentNode);
                        
                        BIMHelper.CreateBySelectedNode(this.treeView, this.CurrentNode, selectCatalog,
                            true, false, designFileType, out jdgCatpRootNode);
                        // Reached only for a file node whose name is not DWG: printing starts
                        // right away with btnPrint as the sender, and preview is hidden.
                        if (tag.FileDataRow != null) {
                            btOk_Click(this.btnPrint, e);
                            this.btnPreview.Hide();
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Log.Write(ex);
            }
        }

        protected override void OnShown(EventArgs e)
        {
            try
            {
                base.OnShown(e);
                // Paints the form before the data load below, which may take time.
                Refresh();
                if (BIMHelper.ShowDwgPrintDialog)
                {
                    bool hasDwgFilePaths = this.DwgFilePaths != null && this.DwgFilePaths.Length > 0;

                    // Hooked here rather than in the designer, so the handler is attached each
                    // time OnShown runs.
                    this.cbxAlignOfEng.CheckedChanged += new EventHandler(cbxShowDwgOnly_CheckedChanged);

                    AddData(this.BlockRefHandles, null, null);
                    
                    // hasDwgFilePaths is computed before AddData runs, so hasPrinted depends on
                    // the paths given before loading.
                    if (hasDwgFilePaths)
                    {
                        hasPrinted = true;
                    }

                }
            }
            catch (System.Exception ex)
            {
                Log.Write(ex);
            }
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Cleared first so that Instance stops returning this form, and handlers are detached
            // before the base closing logic runs.
            frmPrint = null;
            hasPrinted = false;
            UnregEvents();
            base.OnClosing(e);
        }

        /// <summary>
        /// The order matters: the layout must be read before LoadLayout binds to plotSettings, and
        /// the data must be loaded before the delayed print.
        /// </summary>
        public void AutoPrint()
        {
            try
            {
                GetCurrentLayout();
                LoadLayout();
                LoadPrefenverens();
                bool loaded = AddData(null, null, null);
                // Set even when nothing loaded; only the delayed print depends on loaded.
                hasPrinted = true;
                if (loaded)
                {
                    // The 1500 ms delay gives the form time to settle before StartAutoPrint
                    // applies the settings.
                    CadApp.SetTimeout(1500, new MethodInvoker(StartAutoPrint));
                }
            }
            catch (System.Exception ex)
            {
                Log.Write(ex);
            }
        }

        /// <summary>
        /// Removing a handler that was never attached does nothing in C#, so this can run even when
        /// the events were not hooked.
        /// </summary>
        void UnregEvents()
        {
            this.comboBoxDeviceName.SelectedIndexChanged -= this.PrintOption_Changed;
            this.comboBoxMedia.SelectedIndexChanged -= this.PrintOption_Changed;
            this.comboBoxPlotStyleTable.SelectedIndexChanged -= this.PrintOption_Changed;
            this.cbxPrintScale.SelectedIndexChanged -= this.PrintOption_Changed;


            this.tbUserScale.TextChanged -= this.PrintOption_Changed;
            this.tbPageScale.TextChanged -= this.PrintOption_Changed;
            this.cbIsFixRegenLines.CheckedChanged -= this.PrintOption_Changed;


            this.cbPlotWithLwt.CheckedChanged -= this.PrintOption_Changed;
            this.cbIsPlotObjAdd.CheckedChanged -= this.PrintOption_Changed;

            this.rbPlotCanPageSize.CheckedChanged -= this.PrintOption_Changed;
            this.rbPlotPaperTrim.CheckedChanged -= this.PrintOption_Changed;
            this.cbCanFit.CheckedChanged -= this.PrintOption_Changed;


            this.cbPlotRotation.SelectedIndexChanged -= this.PrintOption_Changed;

            this.dgvDwgs.SelectionChanged -= this.dgvWaitPrintDwg_SelectionChanged;
        }

        void DelayRefreshDwgs()
        {
            // Defers RefreshDwgs by 1000 ms through CadApp's timer instead of reloading during the
            // current call.
            CadApp.SetTimeout(1000, new MethodInvoker(RefreshDwgs));
        }

        void LoadLayout()
        {

            // With no settings object, the controls are left unbound.
            if (plotSettings != null)
            {
                this.comboBoxDeviceName.DataSource = plotSettings.DeviceList;
                // With DataSourceUpdateMode.OnPropertyChanged, each selection is written into
                // plotSettings at once rather than on validation; a second Add for "Text" on the
                // same control throws unless CloseView has cleared the bindings.
                this.comboBoxDeviceName.DataBindings.Add("Text", plotSettings, "DeviceName", true, DataSourceUpdateMode.OnPropertyChanged);


                this.comboBoxMedia.DataSource = plotSettings.MediaList;
                this.comboBoxMedia.DataBindings.Add("Text", plotSettings, "MediaName", true, DataSourceUpdateMode.OnPropertyChanged);

                this.comboBoxPlotStyleTable.DataSource = plotSettings.ColorDependentPlotStyles;
                this.comboBoxPlotStyleTable.DataBindings.Add("Text", plotSettings, "StyleSheet", true, DataSourceUpdateMode.OnPropertyChanged);

                this.cbIsFixRegenLines.DataBindings.Add("Checked", plotSettings, "IsFixRegenLinesByNGPolyline", true, DataSourceUpdateMode.OnPropertyChanged);
                this.cbPlotWithLwt.DataBindings.Add("Checked", plotSettings, "Lwt", true, DataSourceUpdateMode.OnPropertyChanged);

                this.cbxPrintScale.DataSource = plotSettings.StdScaleTypeList2;
                this.cbxPrintScale.DataBindings.Add("Text", plotSettings, "StdScaleTypeStr", true, DataSourceUpdateMode.OnPropertyChanged);

                this.tbPageScale.DataBindings.Add("Text", plotSettings, "PageScale", true, DataSourceUpdateMode.OnPropertyChanged);
                // Index 0 is the binding just added, since CloseView leaves the collection empty;
                // "F3" shows, for example, 1 as "1.000".
                this.tbPageScale.DataBindings[0].FormatString = "F3";

                this.tbUserScale.DataBindings.Add("Text", plotSettings, "UserScale", true, DataSourceUpdateMode.OnPropertyChanged);
                this.tbUserScale.DataBindings[0].FormatString = "F3";

                // Set directly rather than bound, so CloseView does not reset it.
                this.rbPlotPaperTrim.Checked = true;
            }
        }

        /// <summary>
        /// Returns true only when the first design row's WFSopID equals the fixed identifier below;
        /// a missing table entry or a missing column gives false.
        /// </summary>
        bool LoadLayoutIsNeed()
        {
            DataSet designs = PrintParams["BatchDwgPrint_Designs"] as DataSet;
            bool ret = false;
            if (designs == null
                || designs.Tables[0].Columns.Contains("WFSopID") == false)
            {
                ret = false;
            }
            else
            {
                ret = (designs.Tables[0].Rows[0]["WFSopID"].ToString() == "F3819C88-C879-415E-A187-B56E2F6C360C");
            }
            return ret;
        }

        /// <summary>
        /// Builds a DataView filter from whichever of the WFDataID and IsLatestVersion columns
        /// exist. For example, with both columns, no data ID and phase P1, the result is
        /// "IsNull=False and (IsLatestVersion=True or MKWorkflowState='' and PhaseName='P1')".
        /// </summary>
        void SetDefaultFilterRowFilter(DataSet designs)
        {
            StringBuilder sb = new StringBuilder();
            if (designs.Tables[0].Columns.Contains("WFDataID"))
            {
                // Without a workflow data ID only rows with IsNull=False pass; with one, a row
                // passes when either workflow ID column is set.
                if (string.IsNullOrEmpty(BatchDwgPrint_DataID))
                {
                    sb.Append("IsNull=False");
                }
                else
                {
                    sb.Append("(RelWFDataID is not null or WFDataID is not null)");
                }
            }
            if (designs.Tables[0].Columns.Contains("IsLatestVersion"))
            {
                StringBuilder sb2 = new StringBuilder();
                // The empty literal after MKWorkflowState= is closed here.
                // With a phase name this gives "MKWorkflowState='' and PhaseName='X'"; without one
                // it gives "MKWorkflowState=''".
                sb2.Append("IsLatestVersion=True or MKWorkflowState=''");
                string phaseName = BIMHelper.GetPhaseName(this.CurrentNode);
                // In a DataView expression AND binds tighter than OR, so the phase restricts only
                // the MKWorkflowState branch, not the IsLatestVersion branch.
                if (string.IsNullOrEmpty(phaseName) == false)
                {
                    sb2.Append(" and PhaseName='");
                    // Single quotes are doubled to escape them inside the literal, so A'1 becomes
                    // A''1.
                    sb2.Append(phaseName.Replace("'", "''"));
                    sb2.Append("'");
                }

                // Joins the phase clause to a workflow clause with "and" only when a workflow
                // clause was written.
                if (sb.Length > 0)
                {
                    sb.Append(" and ");
                }
                sb.Append("(");
                sb.Append(sb2.ToString());
                sb.Append(")");
            }

            m_defaultViewRowFilter = sb.ToString();
            // An empty filter leaves the table's current RowFilter unchanged instead of clearing
            // it.
            if (sb.Length > 0)
            {
                designs.Tables[0].DefaultView.RowFilter = sb.ToString();
            }
        }

        /// <summary>
        /// CAD 选项（AcadPreferences），打印机配置与打印样式目录取自其 Files
        /// </summary>
        static dynamic Preferences
        {
            // Late-bound through dynamic COM, so a wrong member name fails only at run time.
            get { return ((dynamic)Autodesk.AutoCAD.ApplicationServices.Application.AcadApplication).Preferences; }
        }

        /// <summary>
        /// 自动打印：应用打印参数后开始打印
        /// </summary>
        void StartAutoPrint()
        {
            // Printing goes ahead only when ApplyPrintSettings returns true; btnPrint is passed as
            // the sender, just as a click would pass it.
            if (ApplyPrintSettings())
            {
                btOk_Click(btnPrint, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 取选中布局下的打印记录；给出图纸路径时只取该图纸的记录
        /// </summary>
        DataSet GetValue(string dwgFile, List<string> layoutNames)
        {
            DataSet ds = GetCurrentPrintDataSet(null, layoutNames);
            if (!string.IsNullOrEmpty(dwgFile))
            {
                // Select() returns an array snapshot, so rows can be removed from the table during
                // the loop.
                foreach (DataRow row in ds.Tables[0].Select())
                {
                    // The paths are compared whole, ordinally and ignoring case, so C:\A.dwg
                    // matches c:\a.dwg; with no path given, every row is kept.
                    if (!string.Equals(row["DwgPath"].ToString(), dwgFile, StringComparison.OrdinalIgnoreCase))
                    {
                        ds.Tables[0].Rows.Remove(row);
                    }
                }
            }
            return ds;
        }

        void RefreshDwgs()
        {
            AddData(BlockRefHandles, null, null);
        }

        /// <summary>
        /// 解除打印设置控件的绑定，以便 LoadLayout 重新绑定
        /// </summary>
        void CloseView()
        {
            // These are the eight controls that LoadLayout binds; their DataSource lists stay set,
            // and only the bindings are removed.
            Control[] controls = new Control[] { comboBoxDeviceName, comboBoxMedia, comboBoxPlotStyleTable,
                cbIsFixRegenLines, cbPlotWithLwt, cbxPrintScale, tbPageScale, tbUserScale };
            foreach (Control control in controls)
            {
                control.DataBindings.Clear();
            }
        }

        /// <summary>
        /// 读取当前布局的打印设置并绑定到控件
        /// </summary>
        void ShowView()
        {
            // Call CloseView before this, because LoadLayout adds bindings to controls that can
            // hold only one binding per property.
            GetCurrentLayout();
            LoadLayout();
            // Points at the same wrapper object as plotSettings, so changes made through the
            // controls show up through both fields.
            m_maxInfoDrTable = plotSettings;
        }

        void ResetData()
        {
            dgvDwgs.DataSource = null;
        }

        void HideProgress()
        {
            progressBar.Value = 0;
            lbProgress.Text = string.Empty;
        }

        /// <summary>
        /// 打印状态列
        /// </summary>
        void MaxStatusColumn()
        {
            // The check makes repeated calls harmless; the column is added once, as text.
            if (!m_currMaxData.Tables[0].Columns.Contains("PrintStatus"))
            {
                m_currMaxData.Tables[0].Columns.Add("PrintStatus");
            }
        }

        /// <summary>
        /// 过滤校审区的图纸，不参与打印
        /// </summary>
        void FilterAreaFile()
        {
            // Does nothing when there is no panel or no path list.
            if (bimPanel == null || DwgFilePaths == null)
            {
                return;
            }
            List<string> files = new List<string>();
            foreach (string file in DwgFilePaths)
            {
                if (!bimPanel.IsCheckAreaFile(file))
                {
                    files.Add(file);
                }
            }
            // If every file is in the review area, the filtered list is empty and the original
            // paths are kept, so ["a","b"] with both flagged stays ["a","b"].
            if (files.Count > 0)
            {
                DwgFilePaths = files.ToArray();
            }
        }

        /// <summary>
        /// 显示当前记录的页面设置
        /// </summary>
        void ShowPageSetupInfo(DataRow drv)
        {
            // The label is the prefix 图纸尺寸： followed by the row's LocalMediaName value.
            lbPaperSize.Text = "图纸尺寸：" + drv["LocalMediaName"].ToString();
        }

        /// <summary>
        /// 设计任务：按输出方式确定打印模式
        /// </summary>
        void InitDesignTask()
        {
            // ifp becomes "PrintFromServerModel" when iij is checked, and null otherwise.
            ifp = iij.Checked ? "PrintFromServerModel" : null;
        }

        /// <summary>
        /// 按当前输出方式刷新控件状态
        /// </summary>
        void ResetPrintMode()
        {
            // Reuses the click handler, passing the form as the sender, so the controls take the
            // state for the current output choice.
            rdbLocalPdfModel_Click(this, EventArgs.Empty);
        }

        /// <summary>
        /// 图纸属性更新被取消：不再继续盖章
        /// </summary>
        void ipf(object sender, EventArgs e)
        {
            // Sets igl, the flag that records the cancellation.
            igl = true;
        }

        void ipg(object sender, EventArgs e)
        {
            lbProgress.Text = "正在更新图纸属性...";
            // Refresh repaints the label at once, so the text appears while the update is still
            // running on this thread.
            lbProgress.Refresh();
        }

        void iph(object sender, EventArgs e)
        {
            // Clears the status text shown by ipg.
            lbProgress.Text = string.Empty;
        }
    }
}
