using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms
{
    public class FrmBatchDwgPrint : BaseForm
    {
        private string fCreateFlow;
        private string fCreateFlowEnable;
        private string fCreatePlt;
        private string fCreatePltEnable;
        private string fCreateView;
        private string fCreateViewEnable;
        private string fVGridFlow;
        private string fWorkflowGuid;
        public string _PrintOpts;
        public string _CreatePltChecked;
        public string _CreateViewChecked;
        public string _Default_PrintType;
        private string fCreateFlowChecked;
        private string fVGridCategory;
        private string fVGridDataType;
        private string fEntityCategory;
        private string fEntityStatus;
        private string fEntityType;
        public string MyMenuID { get; set; }

        private bool isFlowCheckArea;
        private bool isArchiveSet;
        private AutoCADKit fAutoCADKit;
        private List<TreeNode> fCheckedNodes;
        private TreeNode fPrintingNode;
        private TreeNode fCurrentDwgNode;
        private StringBuilder fReplacedFileRows;
        private DataTable dt_ReplaceDwgRemark;
        private int fMonitorRes;
        private string createNewBatchString;
        private Dictionary<string, string> sopDataEntities;
        private string fBatchDwgProperties;
        private string sopDataID;
        private int fPrintPanelHeight;
        private BIMFile fBF;

        private IContainer components;
        private TreeView dgvDwgs;
        private Panel pnlPrint;
        private Panel pnlButtons;
        private Button btnCancel;
        private Button btnOK;
        private CheckBox cbCreatePDFDraft;
        private CheckBox cbCreateBarFile;
        private ComboBox cboPrintType;
        private Label lblPrintType;
        private Panel pnlShowView;
        private ComboBox cboPreviewStyle;
        internal CheckBox cbCreatePreviewFile;
        private ComboBox cboPreviewPaperSize;
        private Label lblPreviewPrinter;
        private ComboBox cboPreviewPrinter;
        private Label lblPreviewStyle;
        private Label lblPreviewPaperSize;
        private Panel pnlPlt;
        private CheckBox cbHiddenFrame;
        private CheckBox cbSimulatePrint;
        private ComboBox cboPrintStyle;
        private Label lblPrinter;
        private Label lblPrintStyle;
        private Label lblPaperSize;
        private ComboBox cboPrinter;
        private ComboBox cboPaperSize;
        internal CheckBox cbCreatePrintFile;
        private ToolTip toolTip;
        private Panel pnlVGrid;
        private Splitter spltVGrid;
        private FlowLayoutPanel layoutSeal_Helper;

        /// <summary>
        /// 是否是批量打印，true为批量打印，false为单个图纸打印
        /// </summary>
        public bool IsBatch
        {
            // Throws if no current drawing node is set; a node whose tag has catalog data counts
            // as a batch.
            get
            {
                var tag = fCurrentDwgNode.Tag as BIMDesignPanel.DesignNodeTag;
                return tag.CatalogDataRow != null;
            }

        }

        /// <summary>
        /// Returns an empty string normally and null when task binding is "1".
        /// </summary>
        private string GetProcessGuid()
        {
            string processGuid = "";
            string isBindTask = BIMConfig.GetBIMValue("IsBindTask");
            if (isBindTask == "1")
            {
                processGuid = null;
            }
            return processGuid;
        }

        /// <summary>
        /// Fills the printer, style and type lists before restoring saved defaults, because setting
        /// Text only sticks when the value is already in the list.
        /// </summary>
        private void InitPrint()
        {
            fAutoCADKit.Cancel(null);

            string[] printerNames = fAutoCADKit.GetPrinterName(null);
            string[] printStyles = fAutoCADKit.GetPrintStyle(null);
            DataSet printTypeSet = DataUtility.GetPrintType();
            if (printerNames != null)
            {
                cboPrinter.Items.AddRange(printerNames);
                cboPreviewPrinter.Items.AddRange(printerNames);
            }
            if (printStyles != null)
            {
                cboPrintStyle.Items.AddRange(printStyles);
                if (cboPrintStyle.Items.Count > 0)
                {
                    cboPrintStyle.SelectedIndex = 0;
                }
                cboPreviewStyle.Items.AddRange(printStyles);
                if (cboPreviewStyle.Items.Count > 0)
                {
                    cboPreviewStyle.SelectedIndex = 0;
                }
            }
            if (printTypeSet != null)
            {
                if (printTypeSet.Tables[0].Columns.Contains("ISDELETE"))
                {
                    printTypeSet.Tables[0].DefaultView.RowFilter = "ISDELETE<>1";
                }
                cboPrintType.DataSource = printTypeSet.Tables[0].DefaultView;
                cboPrintType.ValueMember = "GUID";
                cboPrintType.DisplayMember = "TYPENAME";
                BIMHelper.SetDefaultPrintType(cboPrintType, _Default_PrintType);
            }
            // The printer handlers are attached after the lists are filled so the initial fill
            // does not reset the paper sizes.
            cboPrinter.SelectedIndexChanged += new System.EventHandler(this.cboPrinter_SelectedIndexChanged);
            cboPreviewPrinter.SelectedIndexChanged += new System.EventHandler(this.cboPreviewPrinter_SelectedIndexChanged);


            bool isShowCheckAll = BIMConfig.GetBIMValue("CheckAllVisible") == "1";
            bool isCheckAllEnable = BIMConfig.GetBIMValue("CheckAllEnable") == "1";
            bool isCheckAll = BIMConfig.GetBIMValue("IsCheckAll") == "1";
            cbCreatePDFDraft.Visible = isShowCheckAll;
            cbCreatePDFDraft.Enabled = isCheckAllEnable;
            cbCreatePDFDraft.Checked = isCheckAll;
            //获取保存信息
            string defaultPrinter = BIMSetting.GetSetting("Print", "DefaultPrinter");
            string defaultPaperType = BIMSetting.GetSetting("Print", "DefaultPaperType");
            string defaultPrintStyle = BIMSetting.GetSetting("Print", "DefaultPrintStyle");
            string defaultPrintType = BIMSetting.GetSetting("Print", "DefaultPrintType");
            string defaultIsSimulatePrint = BIMSetting.GetSetting("ShowView", "DefaultIsSimulatePrint");
            string defaultIsHiddenFrame = BIMSetting.GetSetting("ShowView", "DefaultIsHiddenFrame");

            cboPrinter.Text = defaultPrinter;
            cboPaperSize.Text = defaultPaperType;
            cboPrintStyle.Text = defaultPrintStyle;
            cbHiddenFrame.Checked = defaultIsHiddenFrame == "1";
            // An empty saved type leaves the default chosen from the server in place.
            if (!string.IsNullOrEmpty(defaultPrintType))
            {
                cboPrintType.SelectedValue = defaultPrintType;
            }

            string defaultPreviewPrinter = BIMSetting.GetSetting("ShowView", "DefaultPrinter");
            string defaultPreviewPaperType = BIMSetting.GetSetting("ShowView", "DefaultPaperType");
            string defaultPreviewStyle = BIMSetting.GetSetting("ShowView", "DefaultDrawStyle");

            cboPreviewPrinter.Text = defaultPreviewPrinter;
            cboPreviewPaperSize.Text = defaultPreviewPaperType;
            cboPreviewStyle.Text = defaultPreviewStyle;
            cbSimulatePrint.Checked = defaultIsSimulatePrint == "1";

            BIMHelper.SetComboboxDropDownWidth(cboPrinter);
            BIMHelper.SetComboboxDropDownWidth(cboPaperSize);
            BIMHelper.SetComboboxDropDownWidth(cboPrintStyle);
            BIMHelper.SetComboboxDropDownWidth(cboPreviewPrinter);
            BIMHelper.SetComboboxDropDownWidth(cboPreviewPaperSize);
            BIMHelper.SetComboboxDropDownWidth(cboPreviewStyle);
            // Server print options run last, so they override the locally saved defaults.
            BIMHelper.SetPrintOptionsFromServer((Type)null, false, cboPrinter, cboPaperSize, cboPrintStyle, cbSimulatePrint, lblPrintType, cboPrintType, (Label)null, (ComboBox)null, (CheckBox)null, cbHiddenFrame);
            BIMHelper.SetPrintOptionsFromServer((Type)null, true, cboPreviewPrinter, cboPreviewPaperSize, cboPreviewStyle, (CheckBox)null, (Label)null, (ComboBox)null, (Label)null, (ComboBox)null, (CheckBox)null, (CheckBox)null);
        }

        private void cboPreviewPrinter_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Paper sizes depend on the printer, so the list is cleared first and stays empty for
            // a blank or "None" printer.
            cboPreviewPaperSize.Items.Clear();
            if (string.IsNullOrEmpty(cboPreviewPrinter.Text))
            {
                return;
            }
            if (cboPreviewPrinter.Text == "None")
            {
                return;
            }
            string[] psizename = fAutoCADKit.GetPrintSize(null, cboPreviewPrinter.Text);

            if (psizename != null)
            {
                cboPreviewPaperSize.Items.AddRange(psizename);
                if (cboPreviewPaperSize.Items.Count > 0)
                {
                    cboPreviewPaperSize.SelectedIndex = 0;
                }
            }
        }

        private void cboPrinter_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            cboPaperSize.Items.Clear();
            if (string.IsNullOrEmpty(cboPrinter.Text))
            {
                return;
            }
            if (cboPrinter.Text == "None")
            {
                return;
            }
            string[] psizename = fAutoCADKit.GetPrintSize(null, cboPrinter.Text);

            if (psizename != null)
            {
                cboPaperSize.Items.AddRange(psizename);
                if (cboPaperSize.Items.Count > 0)
                {
                    cboPaperSize.SelectedIndex = 0;
                }
            }

        }

        private void GetSettingsFromServer()
        {
            try
            {
                string mErrorMsg = null;
                string processGuid = string.IsNullOrEmpty(MyMenuID) ? ProjectMenu.CurrentNavGuid : MyMenuID;

                if (isArchiveSet)
                {
                    DataUtility.GetToArcSetFlow(processGuid, out fCreateFlow, out fCreateFlowEnable,
                           out fVGridFlow, out fWorkflowGuid, out fCreateFlowChecked,
                           out fVGridCategory, out fVGridDataType, out fEntityCategory,
                           out fEntityStatus, out fEntityType, ref mErrorMsg);
                }
                else
                {
                    DataUtility.GetToPrintSetFlow(processGuid, out fCreateFlow, out fCreateFlowEnable,
                        out fCreatePlt, out fCreatePltEnable, out fCreateView, out fCreateViewEnable,
                        out _CreatePltChecked, out _CreateViewChecked, out fVGridFlow, out fWorkflowGuid,
                        out _PrintOpts, out _Default_PrintType, out fCreateFlowChecked, out fVGridCategory, out fVGridDataType,
                        out fEntityCategory, out fEntityStatus, out fEntityType, ref mErrorMsg);
                }
                if (!string.IsNullOrEmpty(mErrorMsg))
                {
                    BIMHelper.ShowMessage(mErrorMsg);
                    return;
                }

                // Without a workflow field set there is nothing to start, so workflow creation is
                // turned off.
                if (string.IsNullOrEmpty(fVGridFlow))
                {
                    fCreateFlow = "";
                }
                // The workflow box is set in order of precedence: the server switch, then the
                // local config, then the server's checked value, each overriding the one before.
                string configResult = BIMConfig.GetBIMValue("CreatePltChecked");
                cbCreatePrintFile.Visible = fCreatePlt == "1";
                cbCreatePreviewFile.Visible = fCreateView == "1";
                cbCreateBarFile.Visible = fCreateFlow == "1";
                cbCreateBarFile.Checked = fCreateFlow == "1";
                if (!string.IsNullOrEmpty(configResult))
                {
                    cbCreateBarFile.Checked = configResult == "1";
                }
                if (!string.IsNullOrEmpty(fCreateFlowChecked))
                {
                    cbCreateBarFile.Checked = fCreateFlowChecked == "1";
                }
                // A box is editable only when its enable value is "2"; any other value leaves it
                // fixed.
                cbCreatePrintFile.Enabled = fCreatePltEnable == "2";
                cbCreatePreviewFile.Enabled = fCreateViewEnable == "2";
                cbCreateBarFile.Enabled = fCreateFlowEnable == "2";
                pnlPlt.Visible = fCreatePlt == "1";
                pnlShowView.Visible = fCreateView == "1";
                if (fCreateView == "1" && !string.IsNullOrEmpty(_CreateViewChecked))
                {
                    cbCreatePreviewFile.Checked = _CreateViewChecked == "1";
                }
                if (fCreatePlt == "1" && !string.IsNullOrEmpty(_CreatePltChecked))
                {
                    cbCreatePrintFile.Checked = _CreatePltChecked == "1";
                }
                // Hidden sections give their height back so the bottom panel shrinks to fit.
                if (fCreatePlt != "1")
                {
                    pnlPrint.Height -= pnlPlt.Height;
                }
                if (fCreateView != "1")
                {
                    pnlPrint.Height -= pnlShowView.Height;
                }
                lblPrintType.Visible = fCreatePlt == "1";
                cboPrintType.Visible = fCreatePlt == "1";

                sopDataID = isArchiveSet ? null : BIMHelper.GetSOPDataID("SOPDataID");
                sopDataID = BIMHelper.CheckDefaultSOPDataID(sopDataID);
                if (string.IsNullOrEmpty(fVGridFlow))
                {
                    pnlVGrid.Visible = false;
                    spltVGrid.Visible = false;
                }
                else
                {
                    pnlVGrid.Visible = !string.IsNullOrEmpty(sopDataID);
                    spltVGrid.Visible = !string.IsNullOrEmpty(sopDataID);
                    // With no data id and no other task model, the form is shortened by half the
                    // grid height instead of showing the grid.
                    if (string.IsNullOrEmpty(sopDataID) && !DataService.ExistsOtherTaskModel)
                    {
                        this.Height -= pnlVGrid.Height / 2;
                    }
                    else
                    {
                        int processid = BIMHelper.GetTaskId(fAutoCADKit.CurrentNode);
                        BIMHelper.InitSOPVGrid(sopDataID, fAutoCADKit.CatalogID, pnlVGrid, processid, fVGridDataType, fVGridCategory == "2", fVGridFlow);
                    }
                }
                // When updating an existing workflow file, no new workflow may be started, so its
                // box is hidden and cleared.
                if (fAutoCADKit.IsUpdateWfFile)
                {
                    pnlVGrid.Visible = false;
                    cbCreateBarFile.Visible = false;
                    cbCreateBarFile.Checked = false;
                }
                fPrintPanelHeight = pnlPrint.Height;
                // Seal options only follow the tree checks when plot files can be produced.
                if (fCreatePlt == "1")
                {
                    this.dgvDwgs.AfterCheck += new TreeViewEventHandler(DgvDwgs_AfterCheck);
                }
            }
            catch (Exception ex)
            {
                // Message exceptions are passed on to the caller; any other error is logged and
                // leaves the form partly set up.
                if (ex is MsgException)
                {
                    throw ex;
                }
                Log.Write(ex);
            }
        }

        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void btnOK_Click(object sender, System.EventArgs e)
        {
            bool isCreatePrint = false;
            // Cleared on each click so remarks from an earlier attempt are not saved with a new
            // workflow.
            dt_ReplaceDwgRemark.Rows.Clear();
            fBF = new BIMFile(this.Text);
            // The printer settings are validated only when a plot file will be produced; hidden or
            // unticked sections are skipped.
            if (cbCreatePrintFile.Visible && cbCreatePrintFile.Checked)
            {
                isCreatePrint = true;
                if (string.IsNullOrEmpty(cboPrinter.Text))
                {
                    BIMHelper.ShowMessage("请选择打印机！");
                    cboPrinter.Focus();
                    return;
                }
                if (cboPrinter.Text == "None")
                {
                    BIMHelper.ShowMessage("请选择打印机！");
                    cboPrinter.Focus();
                    return;
                }
                if (string.IsNullOrEmpty(cboPaperSize.Text))
                {
                    BIMHelper.ShowMessage("请选择图幅！");
                    cboPaperSize.Focus();
                    return;
                }
                if (string.IsNullOrEmpty(cboPrintStyle.Text))
                {
                    BIMHelper.ShowMessage("请选择打印样式！");
                    cboPrintStyle.Focus();
                    return;
                }
                if (string.IsNullOrEmpty(cboPrintType.Text))
                {
                    BIMHelper.ShowMessage("请选择打印类型！");
                    cboPrintType.Focus();
                    return;
                }
            }
            if (cbCreatePreviewFile.Visible && cbCreatePreviewFile.Checked)
            {
                if (string.IsNullOrEmpty(cboPreviewPrinter.Text))
                {
                    BIMHelper.ShowMessage("请选择打印机！");
                    cboPreviewPrinter.Focus();
                    return;
                }
                if (cboPreviewPrinter.Text == "None")
                {
                    BIMHelper.ShowMessage("请选择打印机！");
                    cboPreviewPrinter.Focus();
                    return;
                }
                if (string.IsNullOrEmpty(cboPreviewPaperSize.Text))
                {
                    BIMHelper.ShowMessage("请选择图幅！");
                    cboPreviewPaperSize.Focus();
                    return;
                }
                if (string.IsNullOrEmpty(cboPreviewStyle.Text))
                {
                    BIMHelper.ShowMessage("请选择打印样式！");
                    cboPreviewStyle.Focus();
                    return;
                }
            }

            // Workflow values are checked only when a workflow will start and a data id exists.
            if ((pnlVGrid.Visible || BIMConfig.isSOPValueRequired) && cbCreateBarFile.Visible && cbCreateBarFile.Checked && !string.IsNullOrEmpty(sopDataID))
            {

                if (!BIMHelper.CheckSopValues(pnlVGrid, fVGridCategory == "2", true))
                {
                    return;
                }
            }

            BIMHelper.GetCheckedFiles(dgvDwgs, null, ref fCheckedNodes);

            if (fCheckedNodes.Count == 0)
            {
                BIMHelper.ShowMessage("请选择图纸！");
                dgvDwgs.Focus();
                return;
            }

            TreeNode checkRootNode = BIMDesignPanel.Instance.GetCheckAreaRootNode();
            string mPath = BIMDesignPanel.Instance.GetFilePath(fCheckedNodes[0]);
            // Files in the check area, or a flow check area, must first be submitted and refreshed
            // to their latest versions.
            if (mPath.Contains(checkRootNode.Text) || isFlowCheckArea)
            {
                bool flag = BIMDesignPanel.Instance.CheckSubmitAndGetLatestFiles(fBF, fCheckedNodes);
                if (!flag)
                {
                    return;
                }
            }
            string mErrorMsg = null;

            List<TreeNode> existWFNodes = new List<TreeNode>();
            List<string> procGuids = new List<string>();
            List<string> entityrowguids = new List<string>();

            GetWorkflowFiles(ref existWFNodes, ref procGuids, ref entityrowguids);
            if (!CheckWorkflow(existWFNodes, procGuids, entityrowguids))
            {
                return;
            }

            // 保存最后一次设置
            BIMSetting.SetSetting("Print", "DefaultPrinter", cboPrinter.Text);
            BIMSetting.SetSetting("Print", "DefaultPaperType", cboPaperSize.Text);
            BIMSetting.SetSetting("Print", "DefaultPrintStyle", cboPrintStyle.Text);
            if (cboPrintType.SelectedValue != null)
            {
                BIMSetting.SetSetting("Print", "DefaultPrintType", cboPrintType.SelectedValue.ToString());
            }
            BIMSetting.SetSetting("ShowView", "DefaultPrinter", cboPreviewPrinter.Text);
            BIMSetting.SetSetting("ShowView", "DefaultPaperType", cboPreviewPaperSize.Text);
            BIMSetting.SetSetting("ShowView", "DefaultDrawStyle", cboPreviewStyle.Text);
            BIMSetting.SetSetting("ShowView", "DefaultIsHiddenFrame", cbHiddenFrame.Checked ? "1" : "0");
            BIMSetting.SetSetting("ShowView", "DefaultIsSimulatePrint", cbSimulatePrint.Checked ? "1" : "0");

            bool successByCondition = false;
            fReplacedFileRows = new StringBuilder();
            // All drawings in one click share the same batch label, taken from the current local
            // time.
            string printBatch = DateTime.Now.ToString();
            string configResult = BIMConfig.GetBIMValue("IsBindTask");

            if (!isCreatePrint)
            {
                configResult = "0";
            }
            DataRowView printType = cboPrintType.SelectedItem as DataRowView;
            bool printWithBarCode = printType != null && printType["ISBARCODEPRINT"].ToString() == "1";
            string unPrintLayer = printType != null && printType.Row.Table.Columns.Contains("LAYERCLIPSTATE") ? printType["LAYERCLIPSTATE"].ToString() : null;
            if (!BIMHelper.ShowUnplotlayerConfirm(unPrintLayer)) return;
            foreach (var aTreeNode in fCheckedNodes)
            {
                int fileVersionID = -1;

                string fileName = BIMDesignPanel.Instance.GetFilePath(aTreeNode);
                //解决关闭EP脚本的问题
                SYNEVAN.FenraDex.CADExt.CadUtility.CheckAndCloseEPFile(fileName);

                if (!File.Exists(fileName))
                {
                    fBF.DownloadDwgFile(fileName, ref fileVersionID);
                }

                // With task binding on, each drawing goes through the property dialog, whose
                // completion handler performs the print and upload; without printing, binding is
                // forced off.
                if (configResult == "1")
                {
                    int nodeIndex = fCheckedNodes.IndexOf(aTreeNode);
                    DwgProperties dp = new DwgProperties(fAutoCADKit.CatalogID);
                    dp.PrintBatch = printBatch;
                    dp.isBarCode = printWithBarCode;
                    dp.unplotlayer = unPrintLayer;
                    dp.UpdateCompleted += new System.EventHandler(Update_Completed);
                    dp.UpdateCancel += new System.EventHandler(Update_Completed);
                    // Only the first drawing shows the full property prompt; later drawings reuse
                    // the block properties captured from the previous completion.
                    if (nodeIndex == 0)
                    {
                        dp.StartUpdate(aTreeNode, true);
                    }
                    else
                    {
                        dp.StartUpdate(aTreeNode, fBatchDwgProperties);
                    }
                    // This reads the result set by Update_Completed, so it depends on StartUpdate
                    // raising its events before returning.
                    successByCondition = dp.Result;
                    mErrorMsg = dp.ErrorMessage;
                }
                else
                {
                    successByCondition = UpdatePrintFiles(aTreeNode, printBatch, printWithBarCode, unPrintLayer, ref mErrorMsg);
                }
                // After a failure the user chooses whether to go on; a No stops the loop and
                // leaves successByCondition false, so no workflow is started.
                if (!successByCondition)
                {
                    mErrorMsg = string.Format("批量打印[{0}]{1}时，发生错误：{2},是否继续打印其它图纸？", aTreeNode.Text, this.Text, mErrorMsg);
                    DialogResult dr = BIMHelper.ShowQuestion(mErrorMsg);
                    if (dr != DialogResult.Yes)
                    {
                        break;
                    }
                }
            }
            // Only the result of the last processed drawing decides whether the form closes with
            // OK and workflows start.
            if (successByCondition)
            {
                fAutoCADKit.Completed?.Invoke();

                this.DialogResult = DialogResult.OK;
                this.Close();
                // Workflows start after the form has closed, one for each data entity gathered
                // while uploading.
                if (CreateNewFlowFile())
                {
                    foreach (var pin in sopDataEntities.Keys)
                    {
                        string dataEntityID = sopDataEntities[pin];
                        InitWorkflowInfo(dataEntityID);
                    }
                }
            }

        }

        private bool CreateNewFlowFile()
        {

            return cbCreateBarFile.Visible && cbCreateBarFile.Checked;
        }

        /// <summary>
        /// 正式更新修改文件信息
        /// </summary>
        private void Update_Completed(object sender, System.EventArgs e)
        {
            DwgProperties DPSender = sender as DwgProperties;
            fBatchDwgProperties = DPSender.BatchUpdateDwgBlock_Properties;
            DPSender.Result = UpdatePrintFiles(DPSender.FileNode, DPSender.PrintBatch, DPSender.isBarCode, DPSender.unplotlayer, ref DPSender.ErrorMessage);
        }

        private bool CheckWorkflow(List<TreeNode> existWFNodes, List<string> procGuids, List<string> entityrowguids)
        {
            return true;
        }

        /// <summary>
        /// Only guarantees that the lists exist; it returns early when no workflow field or
        /// workflow id is set.
        /// </summary>
        private void GetWorkflowFiles(ref List<TreeNode> existWFNodes, ref List<string> procGuids, ref List<string> entityrowguids)
        {
            if (string.IsNullOrEmpty(fVGridFlow)) return;
            if (string.IsNullOrEmpty(fWorkflowGuid)) return;
            if (existWFNodes == null)
            {
                existWFNodes = new List<TreeNode>();
            }
            if (procGuids == null)
            {
                procGuids = new List<string>();
            }
            if (entityrowguids == null)
            {
                entityrowguids = new List<string>();
            }
        }

        private void cbCreatePrintFile_CheckedChanged(object sender, System.EventArgs e)
        {
            cboPrinter.Enabled = cbCreatePrintFile.Checked;
            cboPaperSize.Enabled = cbCreatePrintFile.Checked;
            cboPrintStyle.Enabled = cbCreatePrintFile.Checked;
            BIMHelper.SetPrintOptionsFromServer((Type)null, false, cboPrinter, cboPaperSize, cboPrintStyle);
        }

        private void cbCreatePreviewFile_CheckedChanged(object sender, System.EventArgs e)
        {
            cboPreviewPrinter.Enabled = cbCreatePreviewFile.Checked;
            cboPreviewPaperSize.Enabled = cbCreatePreviewFile.Checked;
            cboPreviewStyle.Enabled = cbCreatePreviewFile.Checked;
            BIMHelper.SetPrintOptionsFromServer((Type)null, true, cboPreviewPrinter, cboPreviewPaperSize, cboPreviewStyle);
        }

        private void Control_ToolTipTextChanged(object sender, System.EventArgs e)
        {
            Control mc = sender as Control;
            toolTip.SetToolTip(mc, mc.Text);
        }

        /// <summary>
        /// Builds a dataset with one table holding a single empty row, so callers can loop once
        /// over it.
        /// </summary>
        private DataSet GetNewDataSet()
        {
            DataSet newDataSet = new DataSet();
            DataTable newDT = new DataTable();
            newDataSet.Tables.Add(newDT);
            DataRow newDR = newDT.NewRow();
            newDT.Rows.Add(newDR);
            return newDataSet;
        }

        /// <summary>
        /// Prints and uploads one drawing and links the results to workflow entities. It returns
        /// the upload result of the last frame handled.
        /// </summary>
        private bool UpdatePrintFiles(TreeNode aTreeNode, string printBatch, bool printWithBarCode, string unplotlayer, ref string mErrorMsg)
        {
            bool successByCondition = false;
            string fileBatch = null;
            string fileHash = null;
            string dwgName = null;
            string fcstate = null;
            string affixId = null;
            string pageShow = null;
            fPrintingNode = aTreeNode;
            int height = 0;
            int @orderby = 0;
            // The height and order values are later passed on to new data entities and process
            // files.
            BIMHelper.GetTaskId(aTreeNode, out height, out @orderby);

            BIMDesignPanel.DesignNodeTag aTag = aTreeNode.Tag as BIMDesignPanel.DesignNodeTag;
            int fileVersionID = aTag.GetFileID();

            string filePath = BIMDesignPanel.Instance.GetFilePath(aTreeNode);
            if (!File.Exists(filePath))
            {
                fBF.DownloadDwgFile(filePath, ref fileVersionID);
            }

            string extension = Path.GetExtension(filePath);

            bool isOpenByOthers = fAutoCADKit.IsDocumentOpen(filePath);

            string hashsBlock = null;
            DataSet plottedDataSet = null;
            DataSet uncheckDataSet = null;
            // A plot file is only produced when the print panel is enabled ("1"), the box is
            // ticked and the file is a .dwg; other extensions are uploaded without printing.
            bool createsFile = fCreatePlt == "1" && cbCreatePrintFile.Checked && extension.Equals(".dwg", StringComparison.OrdinalIgnoreCase);
            bool printed = false;

            bool isLatestVersion = BIMHelper.CheckIsLatestVersion(fileVersionID, filePath, false);
            if (isLatestVersion)
            {
                successByCondition = true;
                fcstate = DataUtility.GetPropertyInfo(fileVersionID, ref mErrorMsg);
            }
            // The drawing is opened when it must be printed or when the local copy is not the
            // latest version, because the property state then has to be read from the drawing
            // itself rather than from the server.
            if (createsFile || !isLatestVersion)
            {
                fAutoCADKit.OpenDocument(filePath);
                fcstate = fAutoCADKit.GetDwgProperty(true, filePath, out plottedDataSet, out uncheckDataSet);
                // Printing is dropped when the drawing reports no plottable frames, so an empty
                // frame table means upload only.
                createsFile = createsFile && plottedDataSet.Tables[0].Rows.Count > 0;
                // The document stays open only when it will be printed next or when it was already
                // open before this method ran; otherwise it is closed here.
                if (!isOpenByOthers && !createsFile)
                {
                    fAutoCADKit.Close(filePath);
                }
            }

            // Block replacement needs mode "2" and at least two frames; with a single frame the
            // drawing is handled as one file.
            bool isReplaceBlock = fCreatePlt == "2" && plottedDataSet != null && plottedDataSet.Tables[0].Rows.Count >= 2;
            if (isReplaceBlock)
            {
                plottedDataSet.Tables[0].Columns.Add("DWGPATH", typeof(string));
                BIMDesignPanel.DesignNodeTag blockTag = fAutoCADKit.CurrentNode.Tag as BIMDesignPanel.DesignNodeTag;
                // The batch folder name is created once per form instance and reused for every
                // later drawing, so all split blocks of one run share a catalog entry.
                if (string.IsNullOrEmpty(createNewBatchString))
                {
                    int reliedCatalogID = blockTag.GetCatalogID();
                    int reliedCatalogType = blockTag.GetCatalogType();
                    string reliedProjGuid = BIMProjectPanel.Instance.PrjInitInfo.PrjGuid;

                    // The name is the user name plus a second-resolution timestamp, for example
                    // "user_20240101093000".
                    createNewBatchString = $"{WebService.s_UserName}_{DateTime.Now.ToString("yyyyMMddHHmmss")}";
                    //解决当前图纸目录和被引图纸目录不同时，替换块无法下载问题
                    DataUtility.InsertCatalogData(WebService.s_UserID, reliedProjGuid, reliedCatalogID, reliedCatalogType, null, createNewBatchString, null, false, true, 1, out fMonitorRes, ref mErrorMsg);

                }
                string basePath = Path.Combine(BIMDesignPanel.Instance.GetFilePath(fAutoCADKit.CurrentNode), createNewBatchString);
                // When the current node is a file rather than a folder, the split files go under
                // its parent folder instead.
                if (blockTag.FileDataRow != null)
                {
                    basePath = Path.Combine(BIMDesignPanel.Instance.GetFilePath(fAutoCADKit.CurrentNode.Parent), createNewBatchString);
                }
                // The batch name appears twice in the path: once as the folder under the current
                // node and once as the folder inside it.
                string inPath = Path.Combine(basePath, createNewBatchString);
                foreach (DataRow dr in plottedDataSet.Tables[0].Rows)
                {
                    string dwgPath = null;
                    BIMHelper.SplitBlock(filePath, inPath, dr, uncheckDataSet, out dwgPath);
                    dr["DWGPATH"] = dwgPath;
                }
            }
            // With no frame table, a single empty row stands in so that the loop below still runs
            // once and uploads the file.
            if (plottedDataSet == null)
            {
                plottedDataSet = GetNewDataSet();
            }

            //针对块的替换效果
            foreach (DataRow dr in plottedDataSet.Tables[0].Rows)
            {
                int modifyFileVersionID = fileVersionID;
                string tempFilePath = filePath;
                // Each replaced block is uploaded as a new file (version id -1) from its own split
                // path instead of the source drawing.
                if (isReplaceBlock)
                {
                    modifyFileVersionID = -1;
                    tempFilePath = dr["DWGPATH"].ToString();
                }

                if (createsFile)
                {
                    Int64 pageCount = Convert.ToInt64(dr["PAGECOUNT"]);
                    double[] paperWidth = dr["PAPERWIDTH"] as double[];
                    double[] paperHeight = dr["PAPERHEIGHT"] as double[];
                    int totalCount = plottedDataSet.Tables[0].Rows.Count;
                    pageShow = dr.Table.Columns.Contains("PAGESHOW") ? dr["PAGESHOW"].ToString() : null;
                    string[] sealIds = SYNEVAN.FenraDex.CADExt.CadUtility.GetCheckedSealids(layoutSeal_Helper);
                    printed = BIMHelper.DoPrintFile(fAutoCADKit.FileID, fAutoCADKit.CatalogID, filePath, printWithBarCode, unplotlayer, cboPrinter.Text, cboPaperSize.Text,
                        cboPrintStyle.Text, cbSimulatePrint.Checked, cbHiddenFrame.Checked, null, paperWidth, paperHeight, pageCount,
                        totalCount, sealIds, out fileBatch, out fileHash, out mErrorMsg);
                    // A failed print aborts this drawing at once, before any upload, and the
                    // document is not closed on this path.
                    if (!printed)
                    {
                        return false;
                    }
                }

                using (Progress mp = new Progress("正在上传图纸：" + aTreeNode.Text))
                {
                    string printTypeGuid = cboPrintType.SelectedValue == null ? null : cboPrintType.SelectedValue.ToString();
                    successByCondition = fBF.UploadDwgFile(tempFilePath, fcstate, fileBatch, fileHash, dwgName, ref modifyFileVersionID, ref affixId, ref mErrorMsg);
                    if (successByCondition)
                    {
                        BIMDesignPanel.Instance.ReflashNode(aTreeNode);
                    }
                    // The draft flag is sent to the server as 1 when ticked and 0 otherwise.
                    int idx = cbCreatePDFDraft.Checked ? 1 : 0;
                    //保存打印文件
                    if (printed)
                    {
                        DataUtility.UpdateCadFile(modifyFileVersionID, 1,
                            printBatch, hashsBlock, printTypeGuid, cboPrinter.Text, cboPrintStyle.Text, cboPaperSize.Text, idx, null, ref mErrorMsg);
                    }
                    if (isReplaceBlock)
                    {
                        DataUtility.UpdateCadFile(modifyFileVersionID, "替换的块文件:" + BIMHelper.GetSOPNames(pnlVGrid), ref mErrorMsg);
                    }
                    // Workflow file records are written when a plot was made, when a workflow will
                    // be started, or when an existing workflow file is being updated.
                    if (printed || CreateNewFlowFile() || fAutoCADKit.IsUpdateWfFile)
                    {
                        int fcid = aTag.GetCatalogID();
                        int fctid = -1;
                        string filerefpath = BIMHelper.GetFtpPath(filePath);
                        string filenote = DataUtility.GetFileAbstract(modifyFileVersionID, ref fctid);
                        string conhashdwg = null;
                        string conhashcom = null;
                        bool successByZIP = BIMHelper.CheckWillZIPFiles(tempFilePath, fAutoCADKit);
                        string filehash2;
                        // Large or compressible files are uploaded as a zip; otherwise the file
                        // itself is uploaded and its plain file name serves as the content name.
                        if (successByZIP)
                        {
                            using (Progress pp = new Progress(fBF.UploadStep, "上传压缩文件..."))
                            {
                                conhashdwg = BIMHelper.ExportAndUploadZipFile(fBF, pp, tempFilePath, out conhashcom);
                            }
                        }
                        else
                        {
                            using (Progress pp = new Progress(fBF.UploadStep, "覆盖原始文件..."))
                            {
                                fBF.Upload(pp, tempFilePath, ref conhashdwg, ref mErrorMsg);
                            }
                            conhashcom = Path.GetFileName(tempFilePath);
                        }

                        filehash2 = DataUtility.GetPlotAffixid(modifyFileVersionID, ref mErrorMsg);
                        string pdfvfilepath = fBF.UploadDWGViewPic(tempFilePath);
                        if (fAutoCADKit.IsUpdateWfFile)
                        {
                            string entityGuid = fAutoCADKit.WfDataEntity;
                            DataSet schemeCatalogsDataSet = DataUtility.GetProcessFiles(modifyFileVersionID, entityGuid);
                            // With no matching process file, one is added; otherwise every
                            // existing row is updated in place with the new hashes.
                            if (schemeCatalogsDataSet.Tables[0].Rows.Count == 0)//不存在图审文件
                            {
                                DataUtility.AddWfProcessFiles(entityGuid, filerefpath,
                                    fcid, modifyFileVersionID, fctid, filenote,
                                    conhashdwg, null, filehash2, pdfvfilepath, pageShow, conhashcom, @orderby, ref mErrorMsg);
                            }
                            else
                            {
                                foreach (DataRow dr2 in schemeCatalogsDataSet.Tables[0].Rows)
                                {
                                    DataUtility.UpdateZipAffixID(Convert.ToInt32(dr2["ZIPFILEID"]), conhashdwg,
                                        filehash2, fctid, filenote, pdfvfilepath, null, null, conhashcom);
                                }
                            }
                        }
                        else
                        {
                            string barcode = BIMHelper.GetSheetClassCode(pnlVGrid);
                            List<string> vals = BIMHelper.GetSOPValues(pnlVGrid, true);
                            // One data entity is kept per selected value, so a value already seen
                            // in this run reuses its entity instead of creating a duplicate.
                            foreach (string val in vals)
                            {
                                string entityGuid = null;
                                if (sopDataEntities.ContainsKey(val))
                                {
                                    entityGuid = sopDataEntities[val];
                                }
                                else
                                {
                                    entityGuid = BIMHelper.CreateDataEntity(fVGridFlow, val, height, @orderby,
                                    fVGridDataType, barcode, fEntityCategory, fEntityStatus, fEntityType);
                                    sopDataEntities[val] = entityGuid;
                                }

                                DataUtility.AddWfProcessFiles(entityGuid, filerefpath,
                                     fcid, modifyFileVersionID, fctid, filenote,
                                     conhashdwg, null, filehash2, pdfvfilepath, pageShow, conhashcom, @orderby, ref mErrorMsg);
                            }
                        }
                    }
                }
                if (successByCondition)
                {
                    // Successful version ids are collected as a comma-separated list, for example
                    // "12,15,18".
                    if (fReplacedFileRows.Length > 0)
                    {
                        fReplacedFileRows.Append(",");
                    }
                    fReplacedFileRows.Append(modifyFileVersionID.ToString());
                    string dwgRemark = SYNEVAN.FenraDex.CADExt.CadUtility.GetReplaceDwgRemark(tempFilePath);
                    DataUtility.AddReplaceDwgRemark(dt_ReplaceDwgRemark, modifyFileVersionID, aTreeNode.Text, dwgRemark);

                }
                // Unless in block-replacement mode, only the first frame row is processed, so one
                // drawing gives one upload.
                if (fCreatePlt != "2")
                {
                    break;
                }

            }


            // Documents the user already had open are left open.
            if (!isOpenByOthers)
            {
                fAutoCADKit.Close(filePath);
            }
            return successByCondition;
        }

        /// <summary>
        /// Saves the collected replacement remarks against the entity, then starts the workflow and
        /// opens it. It does nothing when no workflow id is set.
        /// </summary>
        private void InitWorkflowInfo(string entityGuid)
        {
            if (string.IsNullOrEmpty(fWorkflowGuid)) return;
            int localFlowId = -1;
            string flowGuid = null;
            string mErrorMsg = null;
            using (Progress mp = new Progress("正在启动流程..."))
            {
                DataUtility.SaveReplaceDwgRemark(entityGuid, dt_ReplaceDwgRemark);
                bool result = FlowService.CreateWfInstance(fWorkflowGuid, entityGuid, out localFlowId, out flowGuid, out mErrorMsg);
                if (result)
                {
                    FlowService.OpenWorkflowItem(flowGuid, localFlowId, false, true);
                }
                else
                {
                    // The progress window is closed before the message box so it does not cover
                    // the error.
                    mp.Dispose();

                    BIMHelper.ShowMessage(mErrorMsg);
                }
            }
        }


        /// <summary>
        /// Seal choices are refreshed only for drawings in an EP catalog, using the full set of
        /// checked nodes each time.
        /// </summary>
        private void DgvDwgs_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (fAutoCADKit.CurrentNode != null && BIMHelper.IsInEPCatalog(fAutoCADKit.CurrentNode))
            {
                List<TreeNode> newCheckedNodes = new List<TreeNode>();
                BIMHelper.GetCheckedFiles(dgvDwgs, null, ref newCheckedNodes);
                SYNEVAN.FenraDex.CADExt.CadUtility.ShowSealPropertys(newCheckedNodes.ToArray(), layoutSeal_Helper);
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

        public FrmBatchDwgPrint(AutoCADKit kit, string myMenuID, bool wfUpdate, bool isFileToArch)
        {
            InitializeComponent();
            fAutoCADKit = kit;
            MyMenuID = myMenuID;
            isFlowCheckArea = wfUpdate;
            isArchiveSet = isFileToArch;
            dt_ReplaceDwgRemark = DataUtility.CreateReplaceDwgRemark();
            sopDataEntities = new Dictionary<string, string>();
            fCurrentDwgNode = kit.CurrentNode;
            TreeNode newSelectedNode;
            BIMHelper.CreateBySelectedNode(dgvDwgs, kit.CurrentNode, false, true, false, ".dwg", out newSelectedNode);
            GetSettingsFromServer();
            InitPrint();
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FrmBatchDwgPrint));
            this.dgvDwgs = new TreeView();
            this.pnlPrint = new Panel();
            this.pnlButtons = new Panel();
            this.layoutSeal_Helper = new FlowLayoutPanel();
            this.btnCancel = new Button();
            this.btnOK = new Button();
            this.cbCreatePDFDraft = new CheckBox();
            this.cbCreateBarFile = new CheckBox();
            this.cboPrintType = new ComboBox();
            this.lblPrintType = new Label();
            this.pnlShowView = new Panel();
            this.cboPreviewStyle = new ComboBox();
            this.cbCreatePreviewFile = new CheckBox();
            this.cboPreviewPaperSize = new ComboBox();
            this.lblPreviewPrinter = new Label();
            this.cboPreviewPrinter = new ComboBox();
            this.lblPreviewStyle = new Label();
            this.lblPreviewPaperSize = new Label();
            this.pnlPlt = new Panel();
            this.cbHiddenFrame = new CheckBox();
            this.cbSimulatePrint = new CheckBox();
            this.cboPrintStyle = new ComboBox();
            this.lblPrinter = new Label();
            this.lblPrintStyle = new Label();
            this.lblPaperSize = new Label();
            this.cboPrinter = new ComboBox();
            this.cboPaperSize = new ComboBox();
            this.cbCreatePrintFile = new CheckBox();
            this.toolTip = new ToolTip(this.components);
            this.pnlVGrid = new Panel();
            this.spltVGrid = new Splitter();
            this.pnlPrint.SuspendLayout();
            this.pnlButtons.SuspendLayout();
            this.pnlShowView.SuspendLayout();
            this.pnlPlt.SuspendLayout();
            this.SuspendLayout();
            // 
            // dgvDwgs
            // 
            this.dgvDwgs.CheckBoxes = true;
            this.dgvDwgs.Dock = DockStyle.Fill;
            this.dgvDwgs.ImeMode = ImeMode.On;
            this.dgvDwgs.Location = new Point(0, 300);
            this.dgvDwgs.Margin = new Padding(4, 4, 4, 4);
            this.dgvDwgs.Name = "dgvDwgs";
            this.dgvDwgs.Size = new Size(1146, 250);
            this.dgvDwgs.TabIndex = 3;
            // 
            // pnlPrint
            // 
            this.pnlPrint.Controls.Add(this.pnlButtons);
            this.pnlPrint.Controls.Add(this.pnlShowView);
            this.pnlPrint.Controls.Add(this.pnlPlt);
            this.pnlPrint.Dock = DockStyle.Bottom;
            this.pnlPrint.ImeMode = ImeMode.On;
            this.pnlPrint.Location = new Point(0, 550);
            this.pnlPrint.Margin = new Padding(4, 4, 4, 4);
            this.pnlPrint.Name = "pnlPrint";
            this.pnlPrint.Size = new Size(1146, 232);
            this.pnlPrint.TabIndex = 4;
            // 
            // pnlButtons
            // 
            this.pnlButtons.Controls.Add(this.layoutSeal_Helper);
            this.pnlButtons.Controls.Add(this.btnCancel);
            this.pnlButtons.Controls.Add(this.btnOK);
            this.pnlButtons.Controls.Add(this.cbCreatePDFDraft);
            this.pnlButtons.Controls.Add(this.cbCreateBarFile);
            this.pnlButtons.Controls.Add(this.cboPrintType);
            this.pnlButtons.Controls.Add(this.lblPrintType);
            this.pnlButtons.Dock = DockStyle.Fill;
            this.pnlButtons.ImeMode = ImeMode.On;
            this.pnlButtons.Location = new Point(0, 164);
            this.pnlButtons.Margin = new Padding(4, 4, 4, 4);
            this.pnlButtons.Name = "pnlButtons";
            this.pnlButtons.Size = new Size(1146, 68);
            this.pnlButtons.TabIndex = 3;
            // 
            // layoutSeal_Helper
            // 
            this.layoutSeal_Helper.Location = new Point(526, 14);
            this.layoutSeal_Helper.Margin = new Padding(4, 4, 4, 4);
            this.layoutSeal_Helper.Name = "layoutSeal_Helper";
            this.layoutSeal_Helper.Size = new Size(342, 38);
            this.layoutSeal_Helper.TabIndex = 25;
            // 
            // btnCancel
            // 
            this.btnCancel.ImeMode = ImeMode.On;
            this.btnCancel.Location = new Point(1014, 15);
            this.btnCancel.Margin = new Padding(4, 4, 4, 4);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(112, 39);
            this.btnCancel.TabIndex = 12;
            this.btnCancel.Text = "取消";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            this.btnOK.ImeMode = ImeMode.On;
            this.btnOK.Location = new Point(878, 15);
            this.btnOK.Margin = new Padding(4, 4, 4, 4);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(112, 39);
            this.btnOK.TabIndex = 11;
            this.btnOK.Text = "确定";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // cbCreatePDFDraft
            // 
            this.cbCreatePDFDraft.AutoSize = true;
            this.cbCreatePDFDraft.ImeMode = ImeMode.On;
            this.cbCreatePDFDraft.Location = new Point(398, 21);
            this.cbCreatePDFDraft.Margin = new Padding(4, 4, 4, 4);
            this.cbCreatePDFDraft.Name = "cbCreatePDFDraft";
            this.cbCreatePDFDraft.Size = new Size(124, 22);
            this.cbCreatePDFDraft.TabIndex = 9;
            this.cbCreatePDFDraft.Text = "生成PDF草稿";
            this.cbCreatePDFDraft.UseVisualStyleBackColor = true;
            // 
            // cbCreateBarFile
            // 
            this.cbCreateBarFile.AutoSize = true;
            this.cbCreateBarFile.ImeMode = ImeMode.On;
            this.cbCreateBarFile.Location = new Point(15, 21);
            this.cbCreateBarFile.Margin = new Padding(4, 4, 4, 4);
            this.cbCreateBarFile.Name = "cbCreateBarFile";
            this.cbCreateBarFile.Size = new Size(106, 22);
            this.cbCreateBarFile.TabIndex = 8;
            this.cbCreateBarFile.Text = "启动流程";
            this.cbCreateBarFile.UseVisualStyleBackColor = true;
            // 
            // cboPrintType
            // 
            this.cboPrintType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboPrintType.FormattingEnabled = true;
            this.cboPrintType.ImeMode = ImeMode.On;
            this.cboPrintType.Location = new Point(220, 18);
            this.cboPrintType.Margin = new Padding(4, 4, 4, 4);
            this.cboPrintType.Name = "cboPrintType";
            this.cboPrintType.Size = new Size(163, 26);
            this.cboPrintType.TabIndex = 10;
            // 
            // lblPrintType
            // 
            this.lblPrintType.AutoSize = true;
            this.lblPrintType.ImeMode = ImeMode.On;
            this.lblPrintType.Location = new Point(132, 24);
            this.lblPrintType.Margin = new Padding(4, 0, 4, 0);
            this.lblPrintType.Name = "lblPrintType";
            this.lblPrintType.Size = new Size(98, 18);
            this.lblPrintType.TabIndex = 6;
            this.lblPrintType.Text = "打印类型：";
            // 
            // pnlShowView
            // 
            this.pnlShowView.Controls.Add(this.cboPreviewStyle);
            this.pnlShowView.Controls.Add(this.cbCreatePreviewFile);
            this.pnlShowView.Controls.Add(this.cboPreviewPaperSize);
            this.pnlShowView.Controls.Add(this.lblPreviewPrinter);
            this.pnlShowView.Controls.Add(this.cboPreviewPrinter);
            this.pnlShowView.Controls.Add(this.lblPreviewStyle);
            this.pnlShowView.Controls.Add(this.lblPreviewPaperSize);
            this.pnlShowView.Dock = DockStyle.Top;
            this.pnlShowView.ImeMode = ImeMode.On;
            this.pnlShowView.Location = new Point(0, 82);
            this.pnlShowView.Margin = new Padding(4, 4, 4, 4);
            this.pnlShowView.Name = "pnlShowView";
            this.pnlShowView.Size = new Size(1146, 82);
            this.pnlShowView.TabIndex = 3;
            // 
            // cboPreviewStyle
            // 
            this.cboPreviewStyle.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboPreviewStyle.FormattingEnabled = true;
            this.cboPreviewStyle.ImeMode = ImeMode.On;
            this.cboPreviewStyle.Location = new Point(705, 39);
            this.cboPreviewStyle.Margin = new Padding(4, 4, 4, 4);
            this.cboPreviewStyle.Name = "cboPreviewStyle";
            this.cboPreviewStyle.Size = new Size(175, 26);
            this.cboPreviewStyle.TabIndex = 7;
            // 
            // cbCreatePreviewFile
            // 
            this.cbCreatePreviewFile.AutoSize = true;
            this.cbCreatePreviewFile.Checked = true;
            this.cbCreatePreviewFile.CheckState = CheckState.Checked;
            this.cbCreatePreviewFile.ImeMode = ImeMode.On;
            this.cbCreatePreviewFile.Location = new Point(15, 39);
            this.cbCreatePreviewFile.Margin = new Padding(4, 4, 4, 4);
            this.cbCreatePreviewFile.Name = "cbCreatePreviewFile";
            this.cbCreatePreviewFile.Size = new Size(142, 22);
            this.cbCreatePreviewFile.TabIndex = 4;
            this.cbCreatePreviewFile.Text = "生成预览文件";
            this.cbCreatePreviewFile.UseVisualStyleBackColor = true;
            // 
            // cboPreviewPaperSize
            // 
            this.cboPreviewPaperSize.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboPreviewPaperSize.FormattingEnabled = true;
            this.cboPreviewPaperSize.ImeMode = ImeMode.On;
            this.cboPreviewPaperSize.Location = new Point(394, 39);
            this.cboPreviewPaperSize.Margin = new Padding(4, 4, 4, 4);
            this.cboPreviewPaperSize.Name = "cboPreviewPaperSize";
            this.cboPreviewPaperSize.Size = new Size(300, 26);
            this.cboPreviewPaperSize.TabIndex = 6;
            // 
            // lblPreviewPrinter
            // 
            this.lblPreviewPrinter.AutoSize = true;
            this.lblPreviewPrinter.ImeMode = ImeMode.On;
            this.lblPreviewPrinter.Location = new Point(165, 4);
            this.lblPreviewPrinter.Margin = new Padding(4, 0, 4, 0);
            this.lblPreviewPrinter.Name = "lblPreviewPrinter";
            this.lblPreviewPrinter.Size = new Size(98, 18);
            this.lblPreviewPrinter.TabIndex = 21;
            this.lblPreviewPrinter.Text = "打印机：";
            // 
            // cboPreviewPrinter
            // 
            this.cboPreviewPrinter.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboPreviewPrinter.FormattingEnabled = true;
            this.cboPreviewPrinter.ImeMode = ImeMode.On;
            this.cboPreviewPrinter.Location = new Point(168, 39);
            this.cboPreviewPrinter.Margin = new Padding(4, 4, 4, 4);
            this.cboPreviewPrinter.Name = "cboPreviewPrinter";
            this.cboPreviewPrinter.Size = new Size(216, 26);
            this.cboPreviewPrinter.TabIndex = 5;
            // 
            // lblPreviewStyle
            // 
            this.lblPreviewStyle.AutoSize = true;
            this.lblPreviewStyle.ImeMode = ImeMode.On;
            this.lblPreviewStyle.Location = new Point(702, 4);
            this.lblPreviewStyle.Margin = new Padding(4, 0, 4, 0);
            this.lblPreviewStyle.Name = "lblPreviewStyle";
            this.lblPreviewStyle.Size = new Size(98, 18);
            this.lblPreviewStyle.TabIndex = 20;
            this.lblPreviewStyle.Text = "打印样式：";
            // 
            // lblPreviewPaperSize
            // 
            this.lblPreviewPaperSize.AutoSize = true;
            this.lblPreviewPaperSize.ImeMode = ImeMode.On;
            this.lblPreviewPaperSize.Location = new Point(392, 4);
            this.lblPreviewPaperSize.Margin = new Padding(4, 0, 4, 0);
            this.lblPreviewPaperSize.Name = "lblPreviewPaperSize";
            this.lblPreviewPaperSize.Size = new Size(98, 18);
            this.lblPreviewPaperSize.TabIndex = 22;
            this.lblPreviewPaperSize.Text = "图幅：";
            // 
            // pnlPlt
            // 
            this.pnlPlt.Controls.Add(this.cbHiddenFrame);
            this.pnlPlt.Controls.Add(this.cbSimulatePrint);
            this.pnlPlt.Controls.Add(this.cboPrintStyle);
            this.pnlPlt.Controls.Add(this.lblPrinter);
            this.pnlPlt.Controls.Add(this.lblPrintStyle);
            this.pnlPlt.Controls.Add(this.lblPaperSize);
            this.pnlPlt.Controls.Add(this.cboPrinter);
            this.pnlPlt.Controls.Add(this.cboPaperSize);
            this.pnlPlt.Controls.Add(this.cbCreatePrintFile);
            this.pnlPlt.Dock = DockStyle.Top;
            this.pnlPlt.ImeMode = ImeMode.On;
            this.pnlPlt.Location = new Point(0, 0);
            this.pnlPlt.Margin = new Padding(4, 4, 4, 4);
            this.pnlPlt.Name = "pnlPlt";
            this.pnlPlt.Size = new Size(1146, 82);
            this.pnlPlt.TabIndex = 3;
            // 
            // cbHiddenFrame
            // 
            this.cbHiddenFrame.AutoSize = true;
            this.cbHiddenFrame.ImeMode = ImeMode.On;
            this.cbHiddenFrame.Location = new Point(1018, 48);
            this.cbHiddenFrame.Margin = new Padding(4, 4, 4, 4);
            this.cbHiddenFrame.Name = "cbHiddenFrame";
            this.cbHiddenFrame.Size = new Size(106, 22);
            this.cbHiddenFrame.TabIndex = 24;
            this.cbHiddenFrame.Text = "隐藏图框";
            this.cbHiddenFrame.UseVisualStyleBackColor = true;
            // 
            // cbSimulatePrint
            // 
            this.cbSimulatePrint.AutoSize = true;
            this.cbSimulatePrint.Checked = true;
            this.cbSimulatePrint.CheckState = CheckState.Checked;
            this.cbSimulatePrint.ImeMode = ImeMode.On;
            this.cbSimulatePrint.Location = new Point(888, 48);
            this.cbSimulatePrint.Margin = new Padding(4, 4, 4, 4);
            this.cbSimulatePrint.Name = "cbSimulatePrint";
            this.cbSimulatePrint.Size = new Size(124, 22);
            this.cbSimulatePrint.TabIndex = 23;
            this.cbSimulatePrint.Text = "模拟打印";
            this.cbSimulatePrint.UseVisualStyleBackColor = true;
            // 
            // cboPrintStyle
            // 
            this.cboPrintStyle.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboPrintStyle.FormattingEnabled = true;
            this.cboPrintStyle.ImeMode = ImeMode.On;
            this.cboPrintStyle.Location = new Point(704, 42);
            this.cboPrintStyle.Margin = new Padding(4, 4, 4, 4);
            this.cboPrintStyle.Name = "cboPrintStyle";
            this.cboPrintStyle.Size = new Size(174, 26);
            this.cboPrintStyle.TabIndex = 3;
            // 
            // lblPrinter
            // 
            this.lblPrinter.AutoSize = true;
            this.lblPrinter.ImeMode = ImeMode.On;
            this.lblPrinter.Location = new Point(162, 6);
            this.lblPrinter.Margin = new Padding(4, 0, 4, 0);
            this.lblPrinter.Name = "lblPrinter";
            this.lblPrinter.Size = new Size(98, 18);
            this.lblPrinter.TabIndex = 7;
            this.lblPrinter.Text = "打印机：";
            // 
            // lblPrintStyle
            // 
            this.lblPrintStyle.AutoSize = true;
            this.lblPrintStyle.ImeMode = ImeMode.On;
            this.lblPrintStyle.Location = new Point(699, 6);
            this.lblPrintStyle.Margin = new Padding(4, 0, 4, 0);
            this.lblPrintStyle.Name = "lblPrintStyle";
            this.lblPrintStyle.Size = new Size(98, 18);
            this.lblPrintStyle.TabIndex = 5;
            this.lblPrintStyle.Text = "打印样式：";
            // 
            // lblPaperSize
            // 
            this.lblPaperSize.AutoSize = true;
            this.lblPaperSize.ImeMode = ImeMode.On;
            this.lblPaperSize.Location = new Point(388, 6);
            this.lblPaperSize.Margin = new Padding(4, 0, 4, 0);
            this.lblPaperSize.Name = "lblPaperSize";
            this.lblPaperSize.Size = new Size(98, 18);
            this.lblPaperSize.TabIndex = 7;
            this.lblPaperSize.Text = "图幅：";
            // 
            // cboPrinter
            // 
            this.cboPrinter.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboPrinter.FormattingEnabled = true;
            this.cboPrinter.ImeMode = ImeMode.On;
            this.cboPrinter.Location = new Point(168, 42);
            this.cboPrinter.Margin = new Padding(4, 4, 4, 4);
            this.cboPrinter.Name = "cboPrinter";
            this.cboPrinter.Size = new Size(216, 26);
            this.cboPrinter.TabIndex = 1;
            // 
            // cboPaperSize
            // 
            this.cboPaperSize.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboPaperSize.FormattingEnabled = true;
            this.cboPaperSize.ImeMode = ImeMode.On;
            this.cboPaperSize.Location = new Point(393, 42);
            this.cboPaperSize.Margin = new Padding(4, 4, 4, 4);
            this.cboPaperSize.Name = "cboPaperSize";
            this.cboPaperSize.Size = new Size(300, 26);
            this.cboPaperSize.TabIndex = 2;
            // 
            // cbCreatePrintFile
            // 
            this.cbCreatePrintFile.AutoSize = true;
            this.cbCreatePrintFile.Checked = true;
            this.cbCreatePrintFile.CheckState = CheckState.Checked;
            this.cbCreatePrintFile.ImeMode = ImeMode.On;
            this.cbCreatePrintFile.Location = new Point(15, 42);
            this.cbCreatePrintFile.Margin = new Padding(4, 4, 4, 4);
            this.cbCreatePrintFile.Name = "cbCreatePrintFile";
            this.cbCreatePrintFile.Size = new Size(142, 22);
            this.cbCreatePrintFile.TabIndex = 0;
            this.cbCreatePrintFile.Text = "生成打印文件";
            this.cbCreatePrintFile.UseVisualStyleBackColor = true;
            // 
            // pnlVGrid
            // 
            this.pnlVGrid.Dock = DockStyle.Top;
            this.pnlVGrid.Location = new Point(0, 0);
            this.pnlVGrid.Margin = new Padding(4, 4, 4, 4);
            this.pnlVGrid.Name = "pnlVGrid";
            this.pnlVGrid.Size = new Size(1146, 300);
            this.pnlVGrid.TabIndex = 5;
            this.pnlVGrid.Visible = false;
            // 
            // spltVGrid
            // 
            this.spltVGrid.Dock = DockStyle.Top;
            this.spltVGrid.Location = new Point(0, 300);
            this.spltVGrid.Margin = new Padding(4, 4, 4, 4);
            this.spltVGrid.Name = "spltVGrid";
            this.spltVGrid.Size = new Size(1146, 4);
            this.spltVGrid.TabIndex = 6;
            this.spltVGrid.TabStop = false;
            // 
            // FrmBatchDwgPrint
            // 
            this.AutoScaleDimensions = new SizeF(9F, 18F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1146, 782);
            this.Controls.Add(this.spltVGrid);
            this.Controls.Add(this.dgvDwgs);
            this.Controls.Add(this.pnlPrint);
            this.Controls.Add(this.pnlVGrid);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.ImeMode = ImeMode.On;
            this.Margin = new Padding(6, 6, 6, 6);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmBatchDwgPrint";
            this.Text = "批量打印";
            this.pnlPrint.ResumeLayout(false);
            this.pnlButtons.ResumeLayout(false);
            this.pnlButtons.PerformLayout();
            this.pnlShowView.ResumeLayout(false);
            this.pnlShowView.PerformLayout();
            this.pnlPlt.ResumeLayout(false);
            this.pnlPlt.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
