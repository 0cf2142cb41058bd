/*
 * Runs a dialog that submits the drawing files checked in a tree to the server, along with any
 * referenced drawings the user ticks in a grid. The constructor sets up display options from
 * config in InitializeStyle, fills and restores the print and preview drop-downs in InitialLayer,
 * then builds the tree in InitializeTree. Each tree check goes through OnNodeChecked to
 * UpdateXrefView, which adds or removes that file's reference rows in the grid's DataView.
 * OnSubmit validates the inputs, saves the settings and creates bimFile. It then uploads the
 * ticked references in UploadSharePaper and submits each checked file through DoSubmit, either
 * directly or through a DwgProperties pass whose completion handler calls DoSubmit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SYNEVAN.FenraDex.CADExt;
using Point = System.Drawing.Point;

namespace SYNEVAN.FenraDex.Forms
{
	public partial class FrmSubmitFile : BaseForm
	{
        /// <summary>
        /// The order matters here. InitializeComponent must create the controls first. cad and
        /// _Node_XRef must be set before InitialLayer queries cad and InitializeTree roots the tree
        /// on the node. InitializeStyle also subscribes OnNodeChecked before InitializeTree runs,
        /// so any node checks made while the tree is built already go through the reference grid
        /// and seal updates.
        /// </summary>
        public FrmSubmitFile(AutoCADKit kit)
        {
            InitializeComponent();
            this.cad = kit;
            this._Node_XRef = kit.CurrentNode;
            InitializeStyle();
            InitialLayer();
            InitializeTree();
        }

        /// <summary>
        /// The kit's current node, captured once at construction. InitializeTree builds the tree
        /// from it and tests its text to decide whether the full-upload checkbox may appear; a null
        /// node is allowed and is treated like a DWG there.
        /// </summary>
        private TreeNode _Node_XRef;

        /// <summary>
        /// Raw config string read in InitializeStyle. It is compared with constants in
        /// InitializeStyle, OnNodeChecked and DoSubmit to decide whether print options, seal info
        /// and print PDF output are active.
        /// </summary>
        public string _PrintOptsVisible;

        /// <summary>
        /// Raw config string read in InitializeStyle; only a match with its constant makes panel1
        /// (the preview options) visible and adds panel1's height to panel2.
        /// </summary>
        public string _PreviewOptsVisible;

        private AutoCADKit cad = null;

        /// <summary>
        /// Starts null and is passed by ref to BIMHelper.GetCheckedFiles in both UpdateXrefView and
        /// OnSubmit. The submit loop iterates the list as it stands after the call in OnSubmit.
        /// </summary>
        private List<TreeNode> fileNodes = null;

        /// <summary>
        /// Set by DoSubmit to the file node being processed at that moment.
        /// </summary>
        private TreeNode curDwgNode;

        /// <summary>
        /// Properties handed from one DwgProperties run to the next. dwgProperties_UpdateCompleted
        /// writes it, and OnSubmit passes it to StartUpdate for the second and later files; the
        /// first file starts with StartUpdate(current, true) instead.
        /// </summary>
        private string _IncrementalDwgProperties;

        /// <summary>
        /// Created anew by OnSubmit for each submit, using the form title, before UploadSharePaper
        /// or DoSubmit is called. Both of those methods use it for uploads, so neither may run
        /// before it is assigned.
        /// </summary>
        private BIMFile bimFile;

        private Panel panel2;

        private TreeView treeCheckPublishDrawings;

        private Button btnCancel;

        private Button btnOk;

        private Label label5;

        private TextBox txtRemark;

        private Panel panel5;

        private GroupBox groupBox2;

        private DataGridView dgvXrefFiles;

        private GroupBox groupBox1;

        private Panel panel18;

        private ComboBox cb_unplotlayer;

        private Label label46;

        private ToolTip toolTip1;

        private CheckBox ckXrefOutofProjectFolder;

        internal CheckBox cbCreatePreviewFile;

        internal CheckBox cbCreatePrintFile;

        private FlowLayoutPanel flwSealInfo;

        private Panel panel3;

        private Panel panel4;

        private Panel panel1;

        private DataGridViewTextBoxColumn Column4;

        private CheckBox checkXlock;

        private DataGridViewCheckBoxColumn Col_UpdateChecked;

        private DataGridViewTextBoxColumn Col_DesignPath;

        private DataGridViewTextBoxColumn Col_DesignPath_MainDBPath;

        private DataGridViewTextBoxColumn Col_DesignPath_MainFileName;

        /// <summary>
        /// A drop-down list despite its name. It holds the paper sizes that cad.GetPrintSize
        /// returns for the printer chosen in combPublishName and is refilled each time that
        /// selection changes.
        /// </summary>
        private ComboBox text_PublishSize;

        private Label label6;

        private Label label4;

        private CheckBox checkBoxTotal;

        private CheckBox chkIncrementalDwg;

        /// <summary>
        /// Preview group printer list, filled with the same printer names as combPublishName. Its
        /// selection drives the size list in combPubBlueSize.
        /// </summary>
        private ComboBox combPublishBlue;

        /// <summary>
        /// Preview group style list, filled with the same print styles as combPublishStyle and
        /// preset to the first entry when any exist.
        /// </summary>
        private ComboBox combPublishRed;

        private Label label1;

        private ComboBox combPubBlueSize;

        private Label label2;

        private Label label3;

        private ComboBox combPublishName;

        private ComboBox combPublishStyle;

        private Label label7;

        /// <summary>
        /// Fills the print and preview drop-downs from cad and the print-type table, restores the
        /// last saved choices, then applies server print options. The restore steps depend on the
        /// event wiring done part-way through.
        /// </summary>
        private void InitialLayer()
        {
            if (eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.e1gr6SXh7(5140))
            {
                return;
            }
            this.cad.Cancel(null);
            string[] printerName = this.cad.GetPrinterName(null);
            string[] printStyle = this.cad.GetPrintStyle(null);
            DataSet printType = DataUtility.GetPrintType();
            // Each list is filled only when its source is non-null; a null printer or style array
            // leaves those combo boxes empty, and OnSubmit will later reject an empty selection.
            if (printerName != null)
            {
                this.combPublishName.Items.AddRange(printerName);
                this.combPublishBlue.Items.AddRange(printerName);
            }
            if (printStyle != null)
            {
                this.combPublishStyle.Items.AddRange(printStyle);
                // Selecting the first style gives the combo a value even when no saved setting
                // matches any item later on.
                if (this.combPublishStyle.Items.Count > 0)
                {
                    this.combPublishStyle.SelectedIndex = 0;
                }
                this.combPublishRed.Items.AddRange(printStyle);
                if (this.combPublishRed.Items.Count > 0)
                {
                    this.combPublishRed.SelectedIndex = 0;
                }
            }
            if (printType != null)
            {
                // The row filter is applied only when the table has that column, and it is set
                // before the view is bound, so the combo box only ever lists the filtered rows.
                if (printType.Tables[0].Columns.Contains(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(306594)))
                {
                    printType.Tables[0].DefaultView.RowFilter = eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(306616);
                }
                this.cb_unplotlayer.DataSource = printType.Tables[0].DefaultView;
                this.cb_unplotlayer.ValueMember = eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(306646);
                this.cb_unplotlayer.DisplayMember = eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(306654);
                // The first row is selected only when the table has rows, so an empty print-type
                // table leaves cb_unplotlayer without a selection.
                if (printType.Tables[0].Rows.Count > 0)
                {
                    this.cb_unplotlayer.SelectedIndex = 0;
                }
            }
            // These handlers are attached after the lists are filled but before the saved texts
            // are assigned. Setting combPublishName.Text to a listed printer changes the
            // selection, which runs the handler and refills text_PublishSize. That is why the
            // printer text is assigned before the size text on the lines that follow.
            this.combPublishName.SelectedIndexChanged += new EventHandler(this.combPublishName_SelectedIndexChanged);
            this.combPublishBlue.SelectedIndexChanged += new EventHandler(this.combPublishBlue_SelectedIndexChanged);
            string setting = BIMSetting.GetSetting(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(306676), eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(306702));
            string setting2 = BIMSetting.GetSetting(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(306726), eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(306748));
            string setting3 = BIMSetting.GetSetting(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(306772), eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(306796));
            string setting4 = BIMSetting.GetSetting(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(306820), eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(306842));
            string setting5 = BIMSetting.GetSetting(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(306866), eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(306892));
            this.combPublishName.Text = setting;
            this.text_PublishSize.Text = setting2;
            this.combPublishStyle.Text = setting3;
            // The layer is restored only when a value was saved, so an empty setting keeps the
            // first row chosen above rather than clearing the selection.
            if (!string.IsNullOrEmpty(setting4))
            {
                this.cb_unplotlayer.SelectedValue = setting4;
            }
            string setting6 = BIMSetting.GetSetting(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(306916), eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(306944));
            string setting7 = BIMSetting.GetSetting(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(306968), eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(306992));
            string setting8 = BIMSetting.GetSetting(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(307016), eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(307042));
            // Same order as the print group: setting the preview printer first refills
            // combPubBlueSize through its handler, so the saved size has a list to match against.
            this.combPublishBlue.Text = setting6;
            this.combPubBlueSize.Text = setting7;
            this.combPublishRed.Text = setting8;
            // Checked only when the saved value equals the constant; a missing setting unchecks
            // it. A change here raises checkBoxTotal_CheckedChanged, which writes the same value
            // straight back to settings.
            this.checkBoxTotal.Checked = (setting5 == eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(307066));
            // Drop-down widths are adjusted only after every list has its items, since item texts
            // decide how wide the list needs to be.
            BIMHelper.SetComboboxDropDownWidth(this.combPublishName);
            BIMHelper.SetComboboxDropDownWidth(this.text_PublishSize);
            BIMHelper.SetComboboxDropDownWidth(this.combPublishStyle);
            BIMHelper.SetComboboxDropDownWidth(this.combPublishBlue);
            BIMHelper.SetComboboxDropDownWidth(this.combPubBlueSize);
            BIMHelper.SetComboboxDropDownWidth(this.combPublishRed);
            // Server options are applied after the local settings are restored, so any values they
            // write take precedence. The false call targets the print group with its stamp
            // checkbox and layer controls; the true call targets the preview group.
            BIMHelper.SetPrintOptionsFromServer(null, false, this.combPublishName, this.text_PublishSize, this.combPublishStyle, this.checkBoxTotal, this.label46, this.cb_unplotlayer, null, null, null, null);
            BIMHelper.SetPrintOptionsFromServer(null, true, this.combPublishBlue, this.combPubBlueSize, this.combPublishRed, null, null, null, null, null, null, null);
            string bIMValue = BIMConfig.GetBIMValue(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(307072));
            // The lock-after-submit box is unchecked only when the config value equals the
            // constant; any other value, null included, keeps it checked.
            this.checkXlock.Checked = (bIMValue != eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(307106));
        }

        /// <summary>
        /// Builds the checkable tree rooted on _Node_XRef and may reveal the full-upload checkbox.
        /// The checkbox is only ever made visible here, never hidden, so it keeps the designer
        /// default of hidden unless both conditions hold.
        /// </summary>
        private void InitializeTree()
        {
            TreeNode newSelectedNode;
            BIMHelper.CreateBySelectedNode(this.treeCheckPublishDrawings, this._Node_XRef, true, true, false, null, out newSelectedNode);
            // Defaults to true so that, with no node, the checkbox can still appear when config
            // allows it.
            bool flag = true;
            if (this._Node_XRef != null)
            {
                flag = BIMHelper.IsDWGFile(this._Node_XRef.Text);
            }
            if (flag)
            {
                if (BIMConfig.IncrementalUploadDwg)
                {
                    this.chkIncrementalDwg.Visible = true;
                }
            }
        }

        /// <summary>
        /// Applies config-driven visibility and defaults before InitialLayer fills the lists.
        /// Assigning Checked on the two PDF checkboxes raises their CheckedChanged handlers when
        /// the value differs from the designer default of checked, which sets the combo boxes'
        /// Enabled state.
        /// </summary>
        private void InitializeStyle()
        {
            if (eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.e1gr6SXh7(5144))
            {
                // Raises ckXrefOutofProjectFolder_CheckedChanged. The grid has no DataSource yet,
                // so that handler changes no rows.
                this.ckXrefOutofProjectFolder.Checked = true;
                string bIMValue = BIMConfig.GetBIMValue(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(307112));
                string bIMValue2 = BIMConfig.GetBIMValue(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(307184));
                this._PrintOptsVisible = BIMConfig.GetBIMValue(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(307260));
                this._PreviewOptsVisible = BIMConfig.GetBIMValue(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(307332));
                string bIMValue3 = BIMConfig.GetBIMValue(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(307408));
                string bIMValue4 = BIMConfig.GetBIMValue(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(307482));
                this.panel4.Visible = (this._PrintOptsVisible == eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(307560));
                this.panel1.Visible = (this._PreviewOptsVisible == eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(307566));
                this.cbCreatePrintFile.Checked = (bIMValue == eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(307572));
                this.cbCreatePreviewFile.Checked = (bIMValue2 == eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(307578));
                this.cbCreatePrintFile.Enabled = (bIMValue3 == eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(307584));
                this.cbCreatePreviewFile.Enabled = (bIMValue4 == eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(307590));
                // panel2 is sized as the remark and buttons panel plus each visible options panel.
                // With the designer heights (panel3 178, panel1 68, panel4 68), both panels
                // visible gives 178 + 68 + 68 = 314, and neither visible gives 178.
                this.panel2.Height = this.panel3.Height;
                // From here on every tree check, including those made by InitializeTree, goes
                // through OnNodeChecked.
                this.treeCheckPublishDrawings.AfterCheck += new TreeViewEventHandler(this.OnNodeChecked);
                if (this._PreviewOptsVisible == eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(307596))
                {
                    this.panel2.Height += this.panel1.Height;
                }
                if (this._PrintOptsVisible == eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(307602))
                {
                    this.panel2.Height += this.panel4.Height;
                    // Returning here keeps the seal panel and unplot-layer panel on screen only
                    // when the print options are visible; otherwise both are hidden below.
                    return;
                }
                this.flwSealInfo.Hide();
                this.panel18.Hide();
            }
        }

        /// <summary>
        /// Despite its name, this shows the reference grid: the tree box is docked left at a fixed
        /// 255 px and groupBox2, docked Fill, takes the rest of the width. RefreshXrefData calls it
        /// when the filtered view has rows.
        /// </summary>
        private void HideXrefView()
        {
            this.groupBox1.Dock = DockStyle.Left;
            this.groupBox1.Width = 255;
            this.groupBox2.Show();
        }

        /// <summary>
        /// Hides the reference grid and lets the tree box fill the panel. This is used when the
        /// view has no rows to show.
        /// </summary>
        private void ShowXrefView()
        {
            this.groupBox2.Hide();
            this.groupBox1.Dock = DockStyle.Fill;
        }

        /// <summary>
        /// Rebuilds the preview size list for the chosen preview printer. The list is cleared first
        /// so that an empty or sentinel choice leaves no stale sizes behind. Otherwise the sizes
        /// from cad.GetPrintSize are loaded and the first one is selected; for example, a printer
        /// that returns three sizes ends with the first of them chosen.
        /// </summary>
        private void combPublishBlue_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.e1gr6SXh7(5148))
            {
                this.combPubBlueSize.Items.Clear();
                if (string.IsNullOrEmpty(this.combPublishBlue.Text))
                {
                    return;
                }
                if (this.combPublishBlue.Text == eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(307608))
                {
                    return;
                }
                string[] printSize = this.cad.GetPrintSize(null, this.combPublishBlue.Text);
                if (printSize != null)
                {
                    this.combPubBlueSize.Items.AddRange(printSize);
                    if (this.combPubBlueSize.Items.Count > 0)
                    {
                        this.combPubBlueSize.SelectedIndex = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Same rebuild as the preview handler, for the print group: text_PublishSize is cleared
        /// and then, unless the printer text is empty or equals the sentinel, refilled from
        /// cad.GetPrintSize with the first size selected.
        /// </summary>
        private void combPublishName_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.e1gr6SXh7(5152))
            {
                this.text_PublishSize.Items.Clear();
                if (string.IsNullOrEmpty(this.combPublishName.Text))
                {
                    return;
                }
                if (this.combPublishName.Text == eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(307614))
                {
                    return;
                }
                string[] printSize = this.cad.GetPrintSize(null, this.combPublishName.Text);
                if (printSize != null)
                {
                    this.text_PublishSize.Items.AddRange(printSize);
                    if (this.text_PublishSize.Items.Count > 0)
                    {
                        this.text_PublishSize.SelectedIndex = 0;
                    }
                }
            }
        }

        private void OnCancel(object sender, EventArgs e)
        {
            base.DialogResult = DialogResult.Cancel;
            base.Close();
        }

        /// <summary>
        /// For each file node that qualifies for incremental DWG upload and whose latest version is
        /// still uploading, asks a yes/no question. The first No stops the loop and returns false,
        /// which aborts the whole submit; Yes moves on to the next file. An empty list, or one with
        /// no such files, returns true.
        /// </summary>
        private bool CheckIncrementalDwgs(List<TreeNode> fileNodes, string title)
        {
            foreach (TreeNode treeNode in fileNodes)
            {
                BIMDesignPanel.DesignNodeTag designNodeTag = treeNode.Tag as BIMDesignPanel.DesignNodeTag;
                if (FileService.IsIncrementalUploadDwg(treeNode.Text) && DataUtility.CheckLatestIsUploading(designNodeTag.GetFileID()))
                {
                    DialogResult dialogResult = BIMHelper.ShowQuestion((eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(307620) + treeNode.Text) + eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(307630), MessageBoxButtons.YesNo);
                    if (dialogResult == DialogResult.No)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Validates the chosen options, saves them, then runs a chain of checks, each of which
        /// ends the submit when it fails. On success it uploads the ticked references and submits
        /// every checked file. The finally block re-enables the OK button on every exit path,
        /// including validation returns and exceptions.
        /// </summary>
        private void OnSubmit(object sender, EventArgs e)
        {
            if (eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.e1gr6SXh7(5156))
            {
                return;
            }
            try
            {
                this.btnOk.Enabled = false;
                // True only when print PDF output is visible and requested. It later decides
                // whether files go through the DwgProperties path.
                bool flag = false;
                // The checks run in a fixed order: printer, printer sentinel, size, style, unplot
                // layer. The first failure shows a message, focuses that control and returns,
                // leaving the dialog open.
                if (this.cbCreatePrintFile.Visible && this.cbCreatePrintFile.Checked)
                {
                    flag = true;
                    if (string.IsNullOrEmpty(this.combPublishName.Text))
                    {
                        BIMHelper.ShowMessage(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(307702));
                        this.combPublishName.Focus();
                        return;
                    }
                    if (this.combPublishName.Text == eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(307722))
                    {
                        BIMHelper.ShowMessage(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(307728));
                        this.combPublishName.Focus();
                        return;
                    }
                    if (string.IsNullOrEmpty(this.text_PublishSize.Text))
                    {
                        BIMHelper.ShowMessage(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(307748));
                        this.text_PublishSize.Focus();
                        return;
                    }
                    if (string.IsNullOrEmpty(this.combPublishStyle.Text))
                    {
                        BIMHelper.ShowMessage(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(307768));
                        this.combPublishStyle.Focus();
                        return;
                    }
                    if (string.IsNullOrEmpty(this.cb_unplotlayer.Text))
                    {
                        BIMHelper.ShowMessage(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(307788));
                        this.cb_unplotlayer.Focus();
                        return;
                    }
                }
                // The preview group is checked the same way: printer, sentinel, size, then style.
                if (this.cbCreatePreviewFile.Visible && this.cbCreatePreviewFile.Checked)
                {
                    if (string.IsNullOrEmpty(this.combPublishBlue.Text))
                    {
                        BIMHelper.ShowMessage(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(307808));
                        this.combPublishBlue.Focus();
                        return;
                    }
                    if (this.combPublishBlue.Text == eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(307828))
                    {
                        BIMHelper.ShowMessage(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(307834));
                        this.combPublishBlue.Focus();
                        return;
                    }
                    if (string.IsNullOrEmpty(this.combPubBlueSize.Text))
                    {
                        BIMHelper.ShowMessage(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(307854));
                        this.combPubBlueSize.Focus();
                        return;
                    }
                    if (string.IsNullOrEmpty(this.combPublishRed.Text))
                    {
                        BIMHelper.ShowMessage(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(307874));
                        this.combPublishRed.Focus();
                        return;
                    }
                }
                string bIMValue = BIMConfig.GetBIMValue(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(307894));
                // A remark is required only when this config value matches. Trim makes a remark
                // made only of spaces count as empty.
                if (bIMValue == eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(307932))
                {
                    if (string.IsNullOrEmpty(this.txtRemark.Text.Trim()))
                    {
                        BIMHelper.ShowMessage(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(307938));
                        this.txtRemark.Focus();
                        return;
                    }
                }
                // Settings are saved before the checked-file and version checks, so the choices
                // persist even when nothing is submitted afterwards.
                BIMSetting.SetSetting(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(307958), eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(307984), this.combPublishName.Text);
                BIMSetting.SetSetting(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(308008), eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(308030), this.text_PublishSize.Text);
                BIMSetting.SetSetting(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(308054), eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(308078), this.combPublishStyle.Text);
                // The unplot layer is saved only when a value is selected; otherwise the stored
                // setting stays as it was.
                if (this.cb_unplotlayer.SelectedValue != null)
                {
                    BIMSetting.SetSetting(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(308102), eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(308124), this.cb_unplotlayer.SelectedValue.ToString());
                }
                BIMSetting.SetSetting(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(308148), eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(308176), this.combPublishBlue.Text);
                BIMSetting.SetSetting(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(308200), eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(308224), this.combPubBlueSize.Text);
                BIMSetting.SetSetting(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(308248), eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(308274), this.combPublishRed.Text);
                BIMHelper.GetCheckedFiles(this.treeCheckPublishDrawings, null, ref this.fileNodes);
                // With no checked files the user is told and focus moves to the tree; the dialog
                // stays open.
                if (this.fileNodes.Count == 0)
                {
                    BIMHelper.ShowMessage(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(308298));
                    this.treeCheckPublishDrawings.Focus();
                }
                else
                {
                    bool result = false;
                    string msg = null;
                    // Taken once per submit, so every file in this batch shares the same batch
                    // string. Its format follows the current culture.
                    string printBatch = DateTime.Now.ToString();
                    // Version check, incremental-upload check and, unless UCS is allowed, a WCS
                    // check run in sequence. Any one of them returning false ends the submit
                    // before anything is uploaded.
                    bool flag2 = DwgHelper.CheckSubmitFileVersion(this.fileNodes, base.Text);
                    if (flag2)
                    {
                        flag2 = this.CheckIncrementalDwgs(this.fileNodes, base.Text);
                        if (flag2)
                        {
                            if (!BIMConfig.AllowUCS)
                            {
                                flag2 = BIMHelper.CheckIsWCSFiles(this.fileNodes, base.Text, true);
                                if (!flag2)
                                {
                                    return;
                                }
                            }
                            this.bimFile = new BIMFile(base.Text);
                            // FullUploadDwg is set only when the full-upload box is both shown and
                            // ticked; otherwise bimFile keeps its own default.
                            bool flag3 = this.chkIncrementalDwg.Visible && this.chkIncrementalDwg.Checked;
                            if (flag3)
                            {
                                this.bimFile.FullUploadDwg = true;
                            }
                            DataRowView dataRowView = this.cb_unplotlayer.SelectedItem as DataRowView;
                            // With no selected print-type row, isBarCode is false and unplotlayer
                            // is null. unplotlayer is also null when the row's table lacks the
                            // tested column.
                            bool isBarCode = dataRowView != null && dataRowView["bar_code_page"].ToString() == eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(308344);
                            string unplotlayer = (dataRowView == null || !dataRowView.Row.Table.Columns.Contains(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(308350))) ? null : dataRowView["unplotlayer"].ToString();
                            // The DwgProperties path is taken only when print output was requested
                            // and this config value matches; otherwise DoSubmit is called
                            // directly.
                            bool flag4 = flag ? (BIMConfig.GetBIMValue(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(308402)) == eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(308454)) : false;
                            // A declined unplot-layer confirmation, or a failed reference upload,
                            // ends the submit before any checked file is processed.
                            if (BIMHelper.ShowUnplotlayerConfirm(unplotlayer))
                            {
                                if (this.UploadSharePaper())
                                {
                                    using (List<TreeNode>.Enumerator enumerator = this.fileNodes.GetEnumerator())
                                    {
                                        while (enumerator.MoveNext())
                                        {
                                            TreeNode current = enumerator.Current;
                                            // Each file gets its own DwgProperties.
                                            // UpdateCompleted and UpdateCancel share a handler, so
                                            // a cancelled update still reaches DoSubmit. Result
                                            // and ErrorMessage are read as they stand once
                                            // StartUpdate returns.
                                            if (flag4)
                                            {
                                                int index = this.fileNodes.IndexOf(current);
                                                DwgProperties dwgProperties = new DwgProperties(this.cad.CatalogID);
                                                dwgProperties.PrintBatch = printBatch;
                                                dwgProperties.isBarCode = isBarCode;
                                                dwgProperties.unplotlayer = unplotlayer;
                                                dwgProperties.UpdateCompleted += new EventHandler(this.dwgProperties_UpdateCompleted);
                                                dwgProperties.UpdateCancel += new EventHandler(this.dwgProperties_UpdateCompleted);
                                                // Only the first file starts fresh. Later files
                                                // reuse the properties that the previous file's
                                                // completion handler stored in
                                                // _IncrementalDwgProperties.
                                                if (index == 0)
                                                {
                                                    dwgProperties.StartUpdate(current, true);
                                                }
                                                else
                                                {
                                                    dwgProperties.StartUpdate(current, this._IncrementalDwgProperties);
                                                }
                                                result = dwgProperties.Result;
                                                msg = dwgProperties.ErrorMessage;
                                            }
                                            else
                                            {
                                                result = this.DoSubmit(current, printBatch, isBarCode, unplotlayer, ref msg);
                                            }
                                            // A failure asks whether to go on: Yes moves to the
                                            // next file and No stops the loop. result is
                                            // overwritten on each pass, so only the last processed
                                            // file decides what follows. For example, A fails with
                                            // Yes and B then succeeds: result is true and the
                                            // dialog closes with OK.
                                            if (!result)
                                            {
                                                msg = string.Format("文件：{0}。发生错误：{1}。是否继续处理其他文件", current.Text, msg);
                                                DialogResult dialogResult = BIMHelper.ShowQuestion(msg);
                                                if (dialogResult == DialogResult.No)
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    // A false result here leaves the dialog open so the user can
                                    // retry.
                                    if (result)
                                    {
                                        BIMHelper.ShowMessage(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(308504));
                                        base.DialogResult = DialogResult.OK;
                                        base.Close();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                this.btnOk.Enabled = true;
            }
        }

        /// <summary>
        /// Runs when a DwgProperties update finishes or is cancelled. It keeps that run's batch
        /// properties for the next file, then submits the node and writes the outcome and message
        /// back onto the sender, where OnSubmit reads them.
        /// </summary>
        private void dwgProperties_UpdateCompleted(object sender, EventArgs e)
        {
            DwgProperties dwgProperties = sender as DwgProperties;
            this._IncrementalDwgProperties = dwgProperties.BatchUpdateDwgBlock_Properties;
            dwgProperties.Result = this.DoSubmit(dwgProperties.FileNode, dwgProperties.PrintBatch, dwgProperties.isBarCode, dwgProperties.unplotlayer, ref dwgProperties.ErrorMessage);
        }

        /// <summary>
        /// Submits one file: it clears check layers, optionally prints a PDF, then either only
        /// registers references when the server already has the latest version or uploads the file
        /// and updates its record. Documents that this method opened itself are closed again. The
        /// finally block unlocks the file when the lock box is unchecked.
        /// </summary>
        private bool DoSubmit(TreeNode fileNode, string printBatch, bool isBarCode, string unplotlayer, ref string msg)
        {
            int fileID = 0;
            bool flag = true;
            string text = null;
            BIMDesignPanel instance = BIMDesignPanel.Instance;
            bool result;
            try
            {
                string text2 = null;
                string text3 = null;
                string content = null;
                string content2 = null;
                string content3 = null;
                this.curDwgNode = fileNode;
                BIMDesignPanel.DesignNodeTag designNodeTag = fileNode.Tag as BIMDesignPanel.DesignNodeTag;
                fileID = designNodeTag.GetFileID();
                text = instance.GetFilePath(fileNode);
                // A missing local file returns true without uploading: flag is still true, so the
                // finally block's unlock step also runs for this file.
                if (!File.Exists(text))
                {
                    result = flag;
                }
                else
                {
                    try
                    {
                        // For DWG files, when RemoveECheckLayers returns false the file is saved
                        // through CadUtility.Save. An exception here ends the file with its
                        // message and a false result.
                        if (BIMHelper.IsDWGFile(text) && !ECheckPoint.RemoveECheckLayers(text, true))
                        {
                            CadUtility.Save(text);
                        }
                    }
                    catch (Exception ex)
                    {
                        msg = ex.Message;
                        result = false;
                        return result;
                    }
                    DataSet paperDs = null;
                    DataSet layoutDs = null;
                    bool flag2 = false;
                    string extension = Path.GetExtension(text);
                    // Print output needs the print options visible, the print box checked and a
                    // matching extension. The document is opened when printing is needed or when
                    // this config value matches.
                    bool flag3 = this._PrintOptsVisible == eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(308518) && this.cbCreatePrintFile.Checked && extension.Equals(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(308524), StringComparison.OrdinalIgnoreCase);
                    bool flag4 = flag3 || BIMConfig.GetBIMValue(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(308536)) == eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(308584);
                    // Records whether the document was already open, so the Close calls below only
                    // close documents this method opened itself.
                    bool flag7 = this.cad.IsDocumentOpen(text);
                    if (flag4)
                    {
                        this.cad.OpenDocument(text);
                    }
                    bool flag5 = this.cad.IsDocumentOpen(text);
                    if (flag5)
                    {
                        // Reads the drawing's properties together with its paper and layout
                        // tables. When paper rows match the filter, FrmUpdateDrawingNames is shown
                        // and, if the user confirms with OK, the properties are read again to pick
                        // up the edits.
                        content = this.cad.GetDwgProperty(flag5, text, out paperDs, out layoutDs);
                        if (paperDs != null && paperDs.Tables[0].Select(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(308590)).Length != 0)
                        {
                            using (FrmUpdateDrawingNames frmUpdateDrawingNames = new FrmUpdateDrawingNames(this.cad, paperDs, layoutDs))
                            {
                                if (frmUpdateDrawingNames.ShowDialog() == DialogResult.OK)
                                {
                                    content = this.cad.GetDwgProperty(flag5, text, out paperDs, out layoutDs);
                                }
                            }
                        }
                        // A print PDF is made only when exactly one paper row exists. A drawing
                        // with two frames gives a count of 2, so flag3 becomes false and no print
                        // output is made for it.
                        flag3 = (flag3 && paperDs.Tables[0].Rows.Count == 1);
                        // When nothing will be printed, a document opened here is closed at once
                        // rather than kept open for the print step.
                        if (!flag7 && !flag3)
                        {
                            this.cad.Close(text);
                        }
                    }
                    if (flag3)
                    {
                        // The first paper row's margin and viewport values are read as double
                        // arrays; a value of any other type becomes null.
                        DataRow dataRow = paperDs.Tables[0].Rows[0];
                        double[] paperMargin = dataRow[eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(308888)] as double[];
                        double[] viewportRect = dataRow[eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(308908)] as double[];
                        var sealids = CadUtility.GetCheckedSealids(this.flwSealInfo);
                        // Prints using the selected seals and the current print group choices,
                        // returning the contents used in the upload and an error message. A failed
                        // print returns false before anything is uploaded.
                        flag2 = BIMHelper.DoPrintFile(this.cad.FileID, this.cad.CatalogID, text, isBarCode, unplotlayer, this.combPublishName.Text, this.text_PublishSize.Text, this.combPublishStyle.Text, this.checkBoxTotal.Checked, false, paperMargin, viewportRect, sealids, out content2, out content3, out msg);
                        if (!flag7)
                        {
                            this.cad.Close(text);
                        }
                        if (!flag2)
                        {
                            result = false;
                            return result;
                        }
                    }
                    // When the server already holds the latest version and no print content was
                    // produced, the file is not uploaded; only its external references are
                    // registered, under a progress display, and true is returned.
                    if (fileID > -1 && string.IsNullOrEmpty(content3) && string.IsNullOrEmpty(text2))
                    {
                        bool flag6 = BIMHelper.CheckIsLatestVersion(fileID, text, true);
                        if (flag6)
                        {
                            result = (flag = true);
                            using (new Progress(string.Format(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(308928), fileNode.Text)))
                            {
                                BIMHelper.AddExtRefFiles(fileID, text, true);
                                return result;
                            }
                        }
                    }
                    // When no properties were read from the open drawing, they are fetched from
                    // the server record instead.
                    if (fileID > -1 && string.IsNullOrEmpty(content))
                    {
                        content = DataUtility.GetPropertyInfo(fileID, ref msg);
                    }
                    string text4 = (this.cb_unplotlayer.SelectedValue == null) ? null : this.cb_unplotlayer.SelectedValue.ToString();
                    // The upload may update fileID and text3 through their ref arguments.
                    flag = this.bimFile.UploadDwgFile(text, content, content2, content3, text2, ref fileID, ref text3, ref msg);
                    // After a print, the record is updated with the batch, layer value, printer,
                    // style, size and remark. Without a print, only the remark is written.
                    if (flag2)
                    {
                        DataUtility.UpdateCadFile(fileID, 1, printBatch, null, text4, this.combPublishName.Text, this.combPublishStyle.Text, this.text_PublishSize.Text, 0, this.txtRemark.Text, ref msg);
                    }
                    else
                    {
                        DataUtility.UpdateCadFile(fileID, this.txtRemark.Text, ref msg);
                    }
                    if (!flag7)
                    {
                        this.cad.Close(text);
                    }
                }
            }
            finally
            {
                // The file is unlocked and its node refreshed only for a valid ID, a successful
                // flag and an unchecked lock box; with the box checked the file stays locked.
                if (fileID > 0 && flag)
                {
                    if (!this.checkXlock.Checked)
                    {
                        DataUtility.UpdateToUnlock(fileID);
                        instance.ReflashFileNode(text);
                    }
                }
            }
            result = flag;
            return result;
        }

        /// <summary>
        /// Enables or disables the three print combo boxes to match the checkbox, then reapplies
        /// the server print options to them. cb_unplotlayer is left as it is.
        /// </summary>
        private void cbCreatePrintFile_CheckedChanged(object sender, EventArgs e)
        {
            this.combPublishName.Enabled = this.cbCreatePrintFile.Checked;
            this.text_PublishSize.Enabled = this.cbCreatePrintFile.Checked;
            this.combPublishStyle.Enabled = this.cbCreatePrintFile.Checked;
            BIMHelper.SetPrintOptionsFromServer(null, false, this.combPublishName, this.text_PublishSize, this.combPublishStyle);
        }

        /// <summary>
        /// Same for the preview group: its three combo boxes follow the checkbox and the server
        /// preview options are reapplied.
        /// </summary>
        private void cbCreatePreviewFile_CheckedChanged(object sender, EventArgs e)
        {
            this.combPublishBlue.Enabled = this.cbCreatePreviewFile.Checked;
            this.combPubBlueSize.Enabled = this.cbCreatePreviewFile.Checked;
            this.combPublishRed.Enabled = this.cbCreatePreviewFile.Checked;
            BIMHelper.SetPrintOptionsFromServer(null, true, this.combPublishBlue, this.combPubBlueSize, this.combPublishRed);
        }

        /// <summary>
        /// Saves the stamp choice as soon as it changes, storing one of two constants.
        /// </summary>
        private void checkBoxTotal_CheckedChanged(object sender, EventArgs e)
        {
            BIMSetting.SetSetting(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(308960), eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(308986), this.checkBoxTotal.Checked ? eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(309016) : eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(309010));
        }

        /// <summary>
        /// Sets the tooltip of the hovered control to that control's own text, so long entries can
        /// be read in full.
        /// </summary>
        private void OnControlViewMouseHover(object sender, EventArgs e)
        {
            Control control = sender as Control;
            this.toolTip1.SetToolTip(control, control.Text);
        }

        /// <summary>
        /// Every check or uncheck refreshes the reference grid for that node. With print options
        /// visible and the current node in the EP catalog, the seal panel is also rebuilt from all
        /// currently checked files.
        /// </summary>
        private void OnNodeChecked(object sender, TreeViewEventArgs e)
        {
            this.UpdateXrefView(e.Node);
            if (this._PrintOptsVisible == eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(309022))
            {
                if (this.cad.CurrentNode != null && BIMHelper.IsInEPCatalog(this.cad.CurrentNode))
                {
                    List<TreeNode> checkedNodes = new List<TreeNode>();
                    BIMHelper.GetCheckedFiles(this.treeCheckPublishDrawings, null, ref checkedNodes);
                    CadUtility.ShowSealPropertys(checkedNodes.ToArray(), this.flwSealInfo);
                }
            }
        }

        /// <summary>
        /// Removes every reference row whose file_path equals this node's path. UpdateXrefView
        /// calls it on both check and uncheck, so re-checking a node never duplicates its rows. The
        /// rows are collected first so that the row collection is not changed while it is being
        /// enumerated. AcceptChanges then drops the deleted rows for good. If the filtered view
        /// ends up empty, the tree takes the full width.
        /// </summary>
        private void BindPublishOptionsFromCheckedNodeTemp(DataView dv, TreeNode node)
        {
            if (eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.e1gr6SXh7(5160))
            {
                return;
            }
            if (dv == null || node == null)
            {
                return;
            }
            List<DataRow> list = new List<DataRow>();
            string filePath = BIMDesignPanel.Instance.GetFilePath(node);
            foreach (DataRow dataRow in dv.Table.Rows)
            {
                if (dataRow["file_path"].ToString() == filePath)
                {
                    list.Add(dataRow);
                }
            }
            foreach (DataRow dataRow in list)
            {
                dataRow.Delete();
            }
            dv.Table.AcceptChanges();
            if (dv.Count == 0)
            {
                this.ShowXrefView();
            }
        }

        /// <summary>
        /// Keeps the grid in step with the tree. Old rows for the node are removed first; for a
        /// checked, existing DWG, its references are fetched, enriched and merged into the grid's
        /// view. Nodes without a tag, or with a file ID below 1, are ignored, as is everything in
        /// share-disk mode.
        /// </summary>
        private void UpdateXrefView(TreeNode node)
        {
            if (eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.e1gr6SXh7(5164))
            {
                try
                {
                    base.Refresh();
                    if (node == null)
                    {
                        return;
                    }
                    if (BIMHelper.IsShareDiskMode2)
                    {
                        return;
                    }
                    dgvXrefFiles.AutoGenerateColumns = false;
                    BIMDesignPanel.DesignNodeTag designNodeTag = node.Tag as BIMDesignPanel.DesignNodeTag;
                    if (designNodeTag == null || designNodeTag.GetFileID() < 1)
                    {
                        return;
                    }
                    string s_Proj_id = WebService.s_Proj_id;
                    TreeNode xRefRootNode = BIMDesignPanel.Instance.GetXRefRootNode();
                    TreeNode workAreaRootNode = BIMDesignPanel.Instance.GetWorkAreaRootNode(node);
                    DataView dataView = dgvXrefFiles.DataSource as DataView;
                    BIMHelper.GetCheckedFiles(this.treeCheckPublishDrawings, null, ref this.fileNodes);
                    // The file-name column is shown only when more than one file is checked,
                    // because only then do rows from different files need telling apart.
                    Column4.Visible = (this.fileNodes.Count > 1);
                    this.BindPublishOptionsFromCheckedNodeTemp(dataView, node);
                    if (!node.Checked)
                    {
                        return;
                    }
                    BIMDesignPanel.DesignNodeTag designNodeTag2 = node.Tag as BIMDesignPanel.DesignNodeTag;
                    string filePath = BIMDesignPanel.Instance.GetFilePath(node);
                    if (!File.Exists(filePath) || !BIMHelper.IsDWGFile(filePath))
                    {
                        return;
                    }
                    string text = BIMHelper.ShowProjectTab ? BIMDesignPanel.Instance.PrjNameDirectory : "";
                    using (new Progress(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(309048)))
                    {
                        bool flag = BIMHelper.IsFileNode(this.cad.CurrentNode);
                        DataSet xrefReferences = BIMHelper.GetXrefReferences(designNodeTag2.GetFileID(), filePath, flag);
                        if (xrefReferences != null)
                        {
                            // The extra columns are added to the fetched table before any row is
                            // filled, so the loop below can assign them and later imports match
                            // the grid's table.
                            xrefReferences.Tables[0].Columns.Add(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(309074), typeof(bool));
                            xrefReferences.Tables[0].Columns.Add(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(309092), typeof(TreeNode));
                            xrefReferences.Tables[0].Columns.Add(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(309112), typeof(string));
                            xrefReferences.Tables[0].Columns.Add(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(309132), typeof(string));
                            xrefReferences.Tables[0].Columns.Add(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(309152), typeof(string));
                            xrefReferences.Tables[0].Columns.Add(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(309172), typeof(int));
                            xrefReferences.Tables[0].Columns.Add(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(309190), typeof(int));
                            xrefReferences.Tables[0].Columns.Add(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(309206), typeof(string));
                            xrefReferences.Tables[0].Columns.Add(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(309222), typeof(string));
                            xrefReferences.Tables[0].Columns.Add(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(309248), typeof(int));
                            foreach (DataRow datarow in xrefReferences.Tables[0].Rows)
                            {
                                bool flag2 = false;
                                string text2 = datarow["ExtReferenceFileName"].ToString();
                                bool flag3 = File.Exists(text2);
                                // A reference counts as inside the project when its path contains
                                // the work-area root's text between the two constant separators.
                                // Only such references are looked up on the server, so outside
                                // references keep -1 IDs and no version.
                                bool flag4 = text2.Contains(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(309280) + workAreaRootNode.Text + eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(309286));
                                DataRow fileRow = (flag4) ? DataUtility.GetFileRow(s_Proj_id, text2, true) : null;
                                int num = (fileRow == null) ? -1 : Convert.ToInt32(fileRow["Proj_id"]);
                                int num2 = (fileRow == null) ? -1 : Convert.ToInt32(fileRow["FileID"]);
                                bool flag5 = fileRow != null && fileRow["SubmitStatus"].ToString() == eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(309350);
                                string value = (flag5 && fileRow != null) ? fileRow["FileVersion"].ToString() : null;
                                // The lock-file change test runs only for references that are
                                // inside the project, known to the server and present on disk;
                                // otherwise flag2 stays false.
                                if (flag4 && fileRow != null && flag3)
                                {
                                    flag2 = BIMHelper.CheckLockFileChanged(fileRow);
                                }
                                datarow[eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(309372)] = false;
                                datarow[eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(309390)] = filePath;
                                datarow[eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(309410)] = node;
                                datarow[eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(309430)] = node.Text;
                                datarow[eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(309450)] = BIMHelper.GetFtpPath(text2);
                                datarow[eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(309470)] = (flag4 ? 1 : 0);
                                datarow[eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(309490)] = value;
                                datarow[eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(309506)] = num;
                                datarow[eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(309522)] = (flag2 ? 1 : 0);
                                // Two columns take one of two constants depending on whether the
                                // lock file changed; a reference missing on disk overrides a
                                // further column.
                                datarow[eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(309540)] = (flag2 ? eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(309572) : eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(309566));
                                if (!flag3)
                                {
                                    datarow[eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(309582)] = eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(309608);
                                }
                                // An inside reference is pre-ticked only when the out-of-project
                                // box is checked and its lock file changed. An outside reference
                                // instead gets a constant in another column.
                                if (flag4)
                                {
                                    datarow[eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(309618)] = (this.ckXrefOutofProjectFolder.Checked & flag2);
                                }
                                else
                                {
                                    datarow[eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(309636)] = eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(309662);
                                }
                            }
                        }
                        // The first checked file's table becomes the view. Later files' rows are
                        // imported into it, so the grid gathers references across files: checking
                        // A with 3 references and then B with 2 gives 5 rows, and unchecking A
                        // leaves B's 2.
                        if (dataView == null)
                        {
                            dataView = xrefReferences.Tables[0].DefaultView;
                        }
                        else
                        {
                            foreach (DataRow dataRow2 in xrefReferences.Tables[0].Rows)
                            {
                                dataView.Table.ImportRow(dataRow2);
                            }
                        }
                        this.RefreshXrefData(dataView);
                        dgvXrefFiles.DataSource = dataView;
                    }
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                    BIMHelper.ShowMessage(eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(309668) + ex.Message);
                }
            }
        }

        /// <summary>
        /// Applies the sort and row filter, then picks the layout from the filtered count: 0 rows
        /// lets the tree fill the panel, any rows show the grid beside it.
        /// </summary>
        private void RefreshXrefData(DataView xrefFilesView)
        {
            xrefFilesView.Sort = eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(309690);
            xrefFilesView.RowFilter = eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(309722);
            if (xrefFilesView.Count == 0)
            {
                this.ShowXrefView();
                return;
            }
            this.HideXrefView();
        }

        /// <summary>
        /// While the first column of a data row is painted, a row whose is_main_folder_file equals
        /// the constant is made read-only and greyed. The same values are set on each repaint, so
        /// repeated painting does no harm.
        /// </summary>
        private void dgvXrefFiles_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.e1gr6SXh7(5168))
            {
                if (e.RowIndex > -1 && e.ColumnIndex == 0)
                {
                    DataRowView dataRowView = this.dgvXrefFiles.Rows[e.RowIndex].DataBoundItem as DataRowView;
                    if (dataRowView["is_main_folder_file"].ToString() == eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(309862))
                    {
                        this.dgvXrefFiles.Rows[e.RowIndex].ReadOnly = true;
                        this.dgvXrefFiles.Rows[e.RowIndex].DefaultCellStyle.ForeColor = System.Drawing.Color.DarkGray;
                    }
                }
            }
        }

        /// <summary>
        /// Scans the underlying table rather than the view, so a row hidden by the row filter is
        /// still returned when its update_checked is true.
        /// </summary>
        private List<DataRow> GetSelectedXrefFiles()
        {
            List<DataRow> list = new List<DataRow>();
            DataView dataView = this.dgvXrefFiles.DataSource as DataView;
            if (dataView != null)
            {
                foreach (DataRow dataRow in dataView.Table.Rows)
                {
                    if (Convert.ToBoolean(dataRow["update_checked"]))
                    {
                        list.Add(dataRow);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Uploads each ticked reference once, skipping rows whose file_path has already been
        /// handled; a reference found from two checked drawings appears twice but is uploaded once.
        /// Each upload is recorded as a share-disk file. With nothing ticked it returns true. Any
        /// failure closes the progress display, shows the row's file and the error, and returns
        /// false, which stops the whole submit.
        /// </summary>
        private bool UploadSharePaper()
        {
            string text = null;
            List<string> list = new List<string>();
            List<DataRow> selectedXrefFiles = this.GetSelectedXrefFiles();
            if (selectedXrefFiles.Count > 0)
            {
                using (Progress progress = new Progress(selectedXrefFiles.Count, eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(309886)))
                {
                    foreach (DataRow dataRow in selectedXrefFiles)
                    {
                        try
                        {
                            progress.Next();
                            int num = -1;
                            int iShareID = -1;
                            string text2 = dataRow["file_path"].ToString();
                            if (!list.Contains(text2))
                            {
                                list.Add(text2);
                                this.bimFile.UploadDwgFile(text2, ref num, ref iShareID, ref text);
                                DataUtility.AddPubShareDiskFile(num, iShareID);
                            }
                        }
                        catch (Exception ex)
                        {
                            progress.Dispose();
                            string str = eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(309924);
                            object obj = dataRow[eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(309942)];
                            BIMHelper.ShowMessage(str + ((obj != null) ? obj.ToString() : null) + eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(309956) + ex.Message);
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Resets every row's tick from the checkbox: a row is ticked only when the box is checked
        /// and its update_submit_to_safety equals the constant. Unchecking clears every tick,
        /// including ones the user set by hand.
        /// </summary>
        private void ckXrefOutofProjectFolder_CheckedChanged(object sender, EventArgs e)
        {
            if (eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.e1gr6SXh7(5172))
            {
                return;
            }
            DataView dataView = this.dgvXrefFiles.DataSource as DataView;
            if (dataView != null)
            {
                foreach (DataRow dataRow in dataView.Table.Rows)
                {
                    dataRow["update_checked"] = 
                        this.ckXrefOutofProjectFolder.Checked && dataRow["update_submit_to_safety"].ToString() == eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(310004);
                }
            }
        }

        /// <summary>
        /// Blocks checking a node that has a file row but whose file is missing locally. The test
        /// runs only when a node is about to become checked, so unchecking is always allowed.
        /// </summary>
        private void tvProject_BeforeCheck(object sender, TreeViewCancelEventArgs e)
        {
            BIMDesignPanel.DesignNodeTag designNodeTag = e.Node.Tag as BIMDesignPanel.DesignNodeTag;
            if (designNodeTag != null && designNodeTag.FileDataRow != null && e.Node != null && !e.Node.Checked)
            {
                string filePath = BIMDesignPanel.Instance.GetFilePath(e.Node);
                if (!File.Exists(filePath))
                {
                    e.Cancel = true;
                }
            }
        }
	}
}
