namespace SYNEVAN.FenraDex.CADExt.Forms
{
    partial class FrmPrint
    {
        #region Windows Form Designer generated code

        /// <summary>
        /// 设计器支持所需的方法
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.panelMain = new System.Windows.Forms.Panel();
            this.ijr = new System.Windows.Forms.Panel();
            this.gbCatalog = new System.Windows.Forms.GroupBox();
            this.panelTree = new System.Windows.Forms.Panel();
            this.treeView = new System.Windows.Forms.TreeView();
            this.flowFilter = new System.Windows.Forms.FlowLayoutPanel();
            this.lbFilter = new System.Windows.Forms.Label();
            this.cbxFilter = new System.Windows.Forms.ComboBox();
            this.panelBottom = new System.Windows.Forms.Panel();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.ijq = new System.Windows.Forms.Panel();
            this.panelRight = new System.Windows.Forms.Panel();
            this.panelLeft = new System.Windows.Forms.Panel();
            this.panelButtons = new System.Windows.Forms.Panel();
            this.gbDwgs = new System.Windows.Forms.GroupBox();
            this.dgvDwgs = new System.Windows.Forms.DataGridView();
            this.colSelected = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.colDwgNo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colDwgTitle = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colLayout = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colDevice = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colMedia = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPlotStyle = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colStatus = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colFilePath = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.panel3 = new System.Windows.Forms.Panel();
            this.panelSelectLayouts = new System.Windows.Forms.FlowLayoutPanel();
            this.checkSelectAllItem = new System.Windows.Forms.CheckBox();
            this.gridView1 = new System.Windows.Forms.DataGridView();
            this.grdPrintStatus = new System.Windows.Forms.DataGridView();
            this.panelTop = new System.Windows.Forms.Panel();
            this.gbSpecificFiles = new System.Windows.Forms.GroupBox();
            this.radioAll = new System.Windows.Forms.RadioButton();
            this.radioChoice = new System.Windows.Forms.RadioButton();
            this.cbPrintAllBlocks = new System.Windows.Forms.CheckBox();
            this.gvSealInfo = new System.Windows.Forms.DataGridView();
            this.gbMedia = new System.Windows.Forms.FlowLayoutPanel();
            this.gbSettings = new System.Windows.Forms.GroupBox();
            this.gbPlotDevice = new System.Windows.Forms.GroupBox();
            this.lbDeviceName = new System.Windows.Forms.Label();
            this.comboBoxDeviceName = new System.Windows.Forms.ComboBox();
            this.btnDeviceProperties = new System.Windows.Forms.Button();
            this.lbMedia = new System.Windows.Forms.Label();
            this.comboBoxMedia = new System.Windows.Forms.ComboBox();
            this.cbPrinterConfig = new System.Windows.Forms.Button();
            this.cbPrintsFilePath = new System.Windows.Forms.Button();
            this.gbPlotStyle = new System.Windows.Forms.GroupBox();
            this.lbPlotStyleTable = new System.Windows.Forms.Label();
            this.comboBoxPlotStyleTable = new System.Windows.Forms.ComboBox();
            this.btnEditPlotStyle = new System.Windows.Forms.Button();
            this.gbPlotScale = new System.Windows.Forms.GroupBox();
            this.lbPrintScale = new System.Windows.Forms.Label();
            this.cbxPrintScale = new System.Windows.Forms.ComboBox();
            this.tbPageScale = new System.Windows.Forms.TextBox();
            this.lbScaleEquals = new System.Windows.Forms.Label();
            this.tbUserScale = new System.Windows.Forms.TextBox();
            this.gbPlotArea = new System.Windows.Forms.GroupBox();
            this.rbExtents = new System.Windows.Forms.RadioButton();
            this.rbLimits = new System.Windows.Forms.RadioButton();
            this.rbWindow = new System.Windows.Forms.RadioButton();
            this.rbDisplay = new System.Windows.Forms.RadioButton();
            this.rbLayout = new System.Windows.Forms.RadioButton();
            this.btnPickWindow = new System.Windows.Forms.Button();
            this.lbPlotArea = new System.Windows.Forms.Label();
            this.cbxAlignOfEng = new System.Windows.Forms.CheckBox();
            this.iik = new System.Windows.Forms.Button();
            this.iiz = new System.Windows.Forms.Button();
            this.ija = new System.Windows.Forms.Button();
            this.gbDrawingOrientation = new System.Windows.Forms.GroupBox();
            this.rbPortrait = new System.Windows.Forms.RadioButton();
            this.rbLandscape = new System.Windows.Forms.RadioButton();
            this.cbUpsideDown = new System.Windows.Forms.CheckBox();
            this.lbRotation = new System.Windows.Forms.Label();
            this.cbPlotRotation = new System.Windows.Forms.ComboBox();
            this.lbCopies = new System.Windows.Forms.Label();
            this.nudCopies = new System.Windows.Forms.NumericUpDown();
            this.gbPlotOptions = new System.Windows.Forms.GroupBox();
            this.cbIsFixRegenLines = new System.Windows.Forms.CheckBox();
            this.cbPlotWithLwt = new System.Windows.Forms.CheckBox();
            this.cbIsPlotObjAdd = new System.Windows.Forms.CheckBox();
            this.rbPlotPaperTrim = new System.Windows.Forms.RadioButton();
            this.rbPlotCanPageSize = new System.Windows.Forms.RadioButton();
            this.cbCanFit = new System.Windows.Forms.CheckBox();
            this.cbWBlock = new System.Windows.Forms.CheckBox();
            this.cbOpenAfterPrint = new System.Windows.Forms.CheckBox();
            this.ijm = new System.Windows.Forms.CheckBox();
            this.ihx = new System.Windows.Forms.CheckBox();
            this.iia = new System.Windows.Forms.CheckBox();
            this.ijg = new System.Windows.Forms.CheckBox();
            this.gbPlotOffset = new System.Windows.Forms.GroupBox();
            this.iib = new System.Windows.Forms.CheckBox();
            this.ijn = new System.Windows.Forms.CheckBox();
            this.iid = new System.Windows.Forms.ComboBox();
            this.iif = new System.Windows.Forms.TextBox();
            this.iie = new System.Windows.Forms.TextBox();
            this.ijf = new System.Windows.Forms.ComboBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.lbPaperSize = new System.Windows.Forms.Label();
            this.cbxPrintMedia = new System.Windows.Forms.ComboBox();
            this.label11 = new System.Windows.Forms.Label();
            this.cbxPrintClassify = new System.Windows.Forms.ComboBox();
            this.lbPrintOrder = new System.Windows.Forms.Label();
            this.cbxPrintOrder = new System.Windows.Forms.ComboBox();
            this.ijk = new System.Windows.Forms.ComboBox();
            this.groupLayer = new System.Windows.Forms.GroupBox();
            this.lbNavPath = new System.Windows.Forms.Label();
            this.cbSendFolder = new System.Windows.Forms.ComboBox();
            this.gbOutput = new System.Windows.Forms.GroupBox();
            this.iii = new System.Windows.Forms.RadioButton();
            this.iih = new System.Windows.Forms.RadioButton();
            this.iij = new System.Windows.Forms.RadioButton();
            this.ihv = new System.Windows.Forms.RadioButton();
            this.ihu = new System.Windows.Forms.RadioButton();
            this.tbBrowsePath = new System.Windows.Forms.TextBox();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.panelPrintToSketch = new System.Windows.Forms.Panel();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.lbProgress = new System.Windows.Forms.Label();
            this.lbStatus = new System.Windows.Forms.Label();
            this.btnSelectAll = new System.Windows.Forms.Button();
            this.btnInvert = new System.Windows.Forms.Button();
            this.btnApply = new System.Windows.Forms.Button();
            this.btnReset = new System.Windows.Forms.Button();
            this.btnPreview = new System.Windows.Forms.Button();
            this.btnPrint = new System.Windows.Forms.Button();
            this.ijp = new System.Windows.Forms.Panel();
            this.gvFiles = new System.Windows.Forms.DataGridView();
            this.ikk = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colDwgName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colVersion = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colOutputPath = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colCopies = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ikl = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.iko = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colOpenPath = new System.Windows.Forms.DataGridViewButtonColumn();
            this.ikd = new System.Windows.Forms.Label();
            this.panControlSettingSOP = new System.Windows.Forms.Panel();
            this.flowButtons = new System.Windows.Forms.FlowLayoutPanel();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCreateWFInstance = new System.Windows.Forms.Button();
            this.ijy = new System.Windows.Forms.Button();
            this.panelMain.SuspendLayout();
            this.ijr.SuspendLayout();
            this.gbCatalog.SuspendLayout();
            this.panelTree.SuspendLayout();
            this.flowFilter.SuspendLayout();
            this.panelBottom.SuspendLayout();
            this.ijq.SuspendLayout();
            this.panelRight.SuspendLayout();
            this.panelLeft.SuspendLayout();
            this.panelButtons.SuspendLayout();
            this.gbDwgs.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panelSelectLayouts.SuspendLayout();
            this.panelTop.SuspendLayout();
            this.gbSpecificFiles.SuspendLayout();
            this.gbMedia.SuspendLayout();
            this.gbSettings.SuspendLayout();
            this.gbPlotDevice.SuspendLayout();
            this.gbPlotStyle.SuspendLayout();
            this.gbPlotScale.SuspendLayout();
            this.gbPlotArea.SuspendLayout();
            this.gbDrawingOrientation.SuspendLayout();
            this.gbPlotOptions.SuspendLayout();
            this.gbPlotOffset.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupLayer.SuspendLayout();
            this.gbOutput.SuspendLayout();
            this.panelPrintToSketch.SuspendLayout();
            this.ijp.SuspendLayout();
            this.panControlSettingSOP.SuspendLayout();
            this.flowButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDwgs)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grdPrintStatus)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvSealInfo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudCopies)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvFiles)).BeginInit();
            this.SuspendLayout();
            // 
            // panelMain
            // 
            this.panelMain.Controls.Add(this.ijr);
            this.panelMain.Controls.Add(this.ijq);
            this.panelMain.Controls.Add(this.ijp);
            this.panelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelMain.Name = "panelMain";
            this.panelMain.TabIndex = 0;
            // 
            // ijr
            // 
            this.ijr.Controls.Add(this.gbCatalog);
            this.ijr.Controls.Add(this.flowFilter);
            this.ijr.Controls.Add(this.panelBottom);
            this.ijr.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ijr.Name = "ijr";
            this.ijr.TabIndex = 1;
            // 
            // gbCatalog
            // 
            this.gbCatalog.Controls.Add(this.panelTree);
            this.gbCatalog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbCatalog.Text = "图纸目录";
            this.gbCatalog.Name = "gbCatalog";
            this.gbCatalog.TabIndex = 2;
            // 
            // panelTree
            // 
            this.panelTree.Controls.Add(this.treeView);
            this.panelTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelTree.Name = "panelTree";
            this.panelTree.TabIndex = 3;
            // 
            // treeView
            // 
            this.treeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView.CheckBoxes = true;
            this.treeView.Name = "treeView";
            this.treeView.TabIndex = 4;
            // 
            // flowFilter
            // 
            this.flowFilter.Controls.Add(this.lbFilter);
            this.flowFilter.Controls.Add(this.cbxFilter);
            this.flowFilter.Dock = System.Windows.Forms.DockStyle.Top;
            this.flowFilter.Height = 30;
            this.flowFilter.Name = "flowFilter";
            this.flowFilter.TabIndex = 5;
            // 
            // lbFilter
            // 
            this.lbFilter.AutoSize = true;
            this.lbFilter.Text = "版本：";
            this.lbFilter.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.lbFilter.Name = "lbFilter";
            this.lbFilter.TabIndex = 6;
            // 
            // cbxFilter
            // 
            this.cbxFilter.Items.AddRange(new object[] {"最新版本", "全部", "历史版本"});
            this.cbxFilter.Size = new System.Drawing.Size(160, 24);
            this.cbxFilter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxFilter.Name = "cbxFilter";
            this.cbxFilter.TabIndex = 7;
            this.cbxFilter.SelectedIndexChanged += new System.EventHandler(this.cbo_SelectedChanged);
            // 
            // panelBottom
            // 
            this.panelBottom.Controls.Add(this.btnOk);
            this.panelBottom.Controls.Add(this.btnClose);
            this.panelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelBottom.Height = 40;
            this.panelBottom.Name = "panelBottom";
            this.panelBottom.TabIndex = 8;
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(8, 8);
            this.btnOk.Size = new System.Drawing.Size(90, 26);
            this.btnOk.Text = "下一步";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Name = "btnOk";
            this.btnOk.TabIndex = 9;
            this.btnOk.Click += new System.EventHandler(this.btnShowPrintSetting_Click);
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(104, 8);
            this.btnClose.Size = new System.Drawing.Size(90, 26);
            this.btnClose.Text = "关闭";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Name = "btnClose";
            this.btnClose.TabIndex = 10;
            this.btnClose.Click += new System.EventHandler(this.btn_Close_Click);
            // 
            // ijq
            // 
            this.ijq.Controls.Add(this.panelLeft);
            this.ijq.Controls.Add(this.panelRight);
            this.ijq.Controls.Add(this.panelButtons);
            this.ijq.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ijq.Visible = false;
            this.ijq.Name = "ijq";
            this.ijq.TabIndex = 11;
            // 
            // panelRight
            // 
            this.panelRight.Controls.Add(this.gbSettings);
            this.panelRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.panelRight.Width = 440;
            this.panelRight.AutoScroll = true;
            this.panelRight.Name = "panelRight";
            this.panelRight.TabIndex = 12;
            // 
            // panelLeft
            // 
            this.panelLeft.Controls.Add(this.gbDwgs);
            this.panelLeft.Controls.Add(this.gridView1);
            this.panelLeft.Controls.Add(this.grdPrintStatus);
            this.panelLeft.Controls.Add(this.panelTop);
            this.panelLeft.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelLeft.Name = "panelLeft";
            this.panelLeft.TabIndex = 13;
            // 
            // panelButtons
            // 
            this.panelButtons.Controls.Add(this.progressBar);
            this.panelButtons.Controls.Add(this.lbProgress);
            this.panelButtons.Controls.Add(this.lbStatus);
            this.panelButtons.Controls.Add(this.btnSelectAll);
            this.panelButtons.Controls.Add(this.btnInvert);
            this.panelButtons.Controls.Add(this.btnApply);
            this.panelButtons.Controls.Add(this.btnReset);
            this.panelButtons.Controls.Add(this.btnPreview);
            this.panelButtons.Controls.Add(this.btnPrint);
            this.panelButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelButtons.Height = 70;
            this.panelButtons.Name = "panelButtons";
            this.panelButtons.TabIndex = 14;
            // 
            // gbDwgs
            // 
            this.gbDwgs.Controls.Add(this.dgvDwgs);
            this.gbDwgs.Controls.Add(this.panel3);
            this.gbDwgs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbDwgs.Text = "打印图纸";
            this.gbDwgs.Name = "gbDwgs";
            this.gbDwgs.TabIndex = 15;
            // 
            // dgvDwgs
            // 
            this.dgvDwgs.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {this.colSelected, this.colDwgNo, this.colDwgTitle, this.colLayout, this.colDevice, this.colMedia, this.colPlotStyle, this.colStatus, this.colFilePath});
            this.dgvDwgs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvDwgs.AutoGenerateColumns = false;
            this.dgvDwgs.AllowUserToAddRows = false;
            this.dgvDwgs.AllowUserToDeleteRows = false;
            this.dgvDwgs.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvDwgs.RowHeadersWidth = 24;
            this.dgvDwgs.Name = "dgvDwgs";
            this.dgvDwgs.TabIndex = 16;
            this.dgvDwgs.SelectionChanged += new System.EventHandler(this.dgvWaitPrintDwg_SelectionChanged);
            this.dgvDwgs.CurrentCellChanged += new System.EventHandler(this.dgvWaitPrintDwg_CurrentCellChanged);
            // 
            // colSelected
            // 
            this.colSelected.HeaderText = "打印";
            this.colSelected.DataPropertyName = "Print";
            this.colSelected.Name = "colSelected";
            // 
            // colDwgNo
            // 
            this.colDwgNo.HeaderText = "图号";
            this.colDwgNo.DataPropertyName = "drawingno";
            this.colDwgNo.Name = "colDwgNo";
            // 
            // colDwgTitle
            // 
            this.colDwgTitle.HeaderText = "图名";
            this.colDwgTitle.DataPropertyName = "PrintTitle";
            this.colDwgTitle.Name = "colDwgTitle";
            // 
            // colLayout
            // 
            this.colLayout.HeaderText = "布局";
            this.colLayout.DataPropertyName = "LayoutName";
            this.colLayout.Name = "colLayout";
            // 
            // colDevice
            // 
            this.colDevice.HeaderText = "打印机";
            this.colDevice.DataPropertyName = "PlotConfigurationName";
            this.colDevice.Name = "colDevice";
            // 
            // colMedia
            // 
            this.colMedia.HeaderText = "图纸尺寸";
            this.colMedia.DataPropertyName = "LocalMediaName";
            this.colMedia.Name = "colMedia";
            // 
            // colPlotStyle
            // 
            this.colPlotStyle.HeaderText = "打印样式";
            this.colPlotStyle.DataPropertyName = "PageSetupName";
            this.colPlotStyle.Name = "colPlotStyle";
            // 
            // colStatus
            // 
            this.colStatus.HeaderText = "状态";
            this.colStatus.DataPropertyName = "PrintStatus";
            this.colStatus.Name = "colStatus";
            // 
            // colFilePath
            // 
            this.colFilePath.HeaderText = "文件";
            this.colFilePath.DataPropertyName = "DwgPath";
            this.colFilePath.Name = "colFilePath";
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.panelSelectLayouts);
            this.panel3.Controls.Add(this.checkSelectAllItem);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel3.Height = 30;
            this.panel3.Visible = false;
            this.panel3.Name = "panel3";
            this.panel3.TabIndex = 17;
            // 
            // panelSelectLayouts
            // 
            this.panelSelectLayouts.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelSelectLayouts.Name = "panelSelectLayouts";
            this.panelSelectLayouts.TabIndex = 18;
            // 
            // checkSelectAllItem
            // 
            this.checkSelectAllItem.Dock = System.Windows.Forms.DockStyle.Left;
            this.checkSelectAllItem.Text = "布局";
            this.checkSelectAllItem.Width = 60;
            this.checkSelectAllItem.Checked = true;
            this.checkSelectAllItem.Name = "checkSelectAllItem";
            this.checkSelectAllItem.TabIndex = 19;
            // 
            // gridView1
            // 
            this.gridView1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.gridView1.Height = 60;
            this.gridView1.AllowUserToAddRows = false;
            this.gridView1.ReadOnly = true;
            this.gridView1.Name = "gridView1";
            this.gridView1.TabIndex = 20;
            // 
            // grdPrintStatus
            // 
            this.grdPrintStatus.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.grdPrintStatus.Height = 60;
            this.grdPrintStatus.AllowUserToAddRows = false;
            this.grdPrintStatus.ReadOnly = true;
            this.grdPrintStatus.Visible = false;
            this.grdPrintStatus.Name = "grdPrintStatus";
            this.grdPrintStatus.TabIndex = 21;
            // 
            // panelTop
            // 
            this.panelTop.Controls.Add(this.gbSpecificFiles);
            this.panelTop.Controls.Add(this.gvSealInfo);
            this.panelTop.Controls.Add(this.gbMedia);
            this.panelTop.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelTop.Height = 110;
            this.panelTop.Name = "panelTop";
            this.panelTop.TabIndex = 22;
            // 
            // gbSpecificFiles
            // 
            this.gbSpecificFiles.Controls.Add(this.radioAll);
            this.gbSpecificFiles.Controls.Add(this.radioChoice);
            this.gbSpecificFiles.Controls.Add(this.cbPrintAllBlocks);
            this.gbSpecificFiles.Location = new System.Drawing.Point(4, 4);
            this.gbSpecificFiles.Size = new System.Drawing.Size(150, 100);
            this.gbSpecificFiles.Text = "打印范围";
            this.gbSpecificFiles.Name = "gbSpecificFiles";
            this.gbSpecificFiles.TabIndex = 23;
            // 
            // radioAll
            // 
            this.radioAll.Location = new System.Drawing.Point(8, 20);
            this.radioAll.Size = new System.Drawing.Size(60, 24);
            this.radioAll.Text = "全部";
            this.radioAll.AutoSize = true;
            this.radioAll.Checked = true;
            this.radioAll.Name = "radioAll";
            this.radioAll.TabIndex = 24;
            // 
            // radioChoice
            // 
            this.radioChoice.Location = new System.Drawing.Point(74, 20);
            this.radioChoice.Size = new System.Drawing.Size(60, 24);
            this.radioChoice.Text = "选择";
            this.radioChoice.AutoSize = true;
            this.radioChoice.Name = "radioChoice";
            this.radioChoice.TabIndex = 25;
            // 
            // cbPrintAllBlocks
            // 
            this.cbPrintAllBlocks.Location = new System.Drawing.Point(8, 50);
            this.cbPrintAllBlocks.Size = new System.Drawing.Size(130, 24);
            this.cbPrintAllBlocks.Text = "打印全部图块";
            this.cbPrintAllBlocks.AutoSize = true;
            this.cbPrintAllBlocks.Checked = true;
            this.cbPrintAllBlocks.Name = "cbPrintAllBlocks";
            this.cbPrintAllBlocks.TabIndex = 26;
            // 
            // gvSealInfo
            // 
            this.gvSealInfo.Location = new System.Drawing.Point(158, 8);
            this.gvSealInfo.Size = new System.Drawing.Size(160, 96);
            this.gvSealInfo.AllowUserToAddRows = false;
            this.gvSealInfo.ReadOnly = true;
            this.gvSealInfo.Name = "gvSealInfo";
            this.gvSealInfo.TabIndex = 27;
            // 
            // gbMedia
            // 
            this.gbMedia.Location = new System.Drawing.Point(322, 8);
            this.gbMedia.Size = new System.Drawing.Size(200, 96);
            this.gbMedia.AutoScroll = true;
            this.gbMedia.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.gbMedia.Name = "gbMedia";
            this.gbMedia.TabIndex = 28;
            // 
            // gbSettings
            // 
            this.gbSettings.Controls.Add(this.panelPrintToSketch);
            this.gbSettings.Controls.Add(this.gbOutput);
            this.gbSettings.Controls.Add(this.groupLayer);
            this.gbSettings.Controls.Add(this.groupBox3);
            this.gbSettings.Controls.Add(this.gbPlotOffset);
            this.gbSettings.Controls.Add(this.gbPlotOptions);
            this.gbSettings.Controls.Add(this.gbDrawingOrientation);
            this.gbSettings.Controls.Add(this.gbPlotArea);
            this.gbSettings.Controls.Add(this.gbPlotScale);
            this.gbSettings.Controls.Add(this.gbPlotStyle);
            this.gbSettings.Controls.Add(this.gbPlotDevice);
            this.gbSettings.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbSettings.Text = "打印设置";
            this.gbSettings.Height = 1018;
            this.gbSettings.Name = "gbSettings";
            this.gbSettings.TabIndex = 29;
            // 
            // gbPlotDevice
            // 
            this.gbPlotDevice.Controls.Add(this.lbDeviceName);
            this.gbPlotDevice.Controls.Add(this.comboBoxDeviceName);
            this.gbPlotDevice.Controls.Add(this.btnDeviceProperties);
            this.gbPlotDevice.Controls.Add(this.lbMedia);
            this.gbPlotDevice.Controls.Add(this.comboBoxMedia);
            this.gbPlotDevice.Controls.Add(this.cbPrinterConfig);
            this.gbPlotDevice.Controls.Add(this.cbPrintsFilePath);
            this.gbPlotDevice.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbPlotDevice.Text = "打印机";
            this.gbPlotDevice.Height = 114;
            this.gbPlotDevice.Name = "gbPlotDevice";
            this.gbPlotDevice.TabIndex = 30;
            // 
            // lbDeviceName
            // 
            this.lbDeviceName.Location = new System.Drawing.Point(8, 20);
            this.lbDeviceName.Size = new System.Drawing.Size(50, 24);
            this.lbDeviceName.Text = "名称";
            this.lbDeviceName.Name = "lbDeviceName";
            this.lbDeviceName.TabIndex = 31;
            // 
            // comboBoxDeviceName
            // 
            this.comboBoxDeviceName.Location = new System.Drawing.Point(64, 20);
            this.comboBoxDeviceName.Size = new System.Drawing.Size(250, 24);
            this.comboBoxDeviceName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxDeviceName.Name = "comboBoxDeviceName";
            this.comboBoxDeviceName.TabIndex = 32;
            this.comboBoxDeviceName.SelectedIndexChanged += new System.EventHandler(this.cbxPrintMedia_SelectedIndexChanged);
            this.comboBoxDeviceName.SelectedIndexChanged += new System.EventHandler(this.PrintOption_Changed);
            // 
            // btnDeviceProperties
            // 
            this.btnDeviceProperties.Location = new System.Drawing.Point(320, 20);
            this.btnDeviceProperties.Size = new System.Drawing.Size(60, 24);
            this.btnDeviceProperties.Text = "特性";
            this.btnDeviceProperties.UseVisualStyleBackColor = true;
            this.btnDeviceProperties.Name = "btnDeviceProperties";
            this.btnDeviceProperties.TabIndex = 33;
            this.btnDeviceProperties.Click += new System.EventHandler(this.cbPrintsRipPath_Click);
            // 
            // lbMedia
            // 
            this.lbMedia.Location = new System.Drawing.Point(8, 50);
            this.lbMedia.Size = new System.Drawing.Size(50, 24);
            this.lbMedia.Text = "图纸";
            this.lbMedia.Name = "lbMedia";
            this.lbMedia.TabIndex = 34;
            // 
            // comboBoxMedia
            // 
            this.comboBoxMedia.Location = new System.Drawing.Point(64, 50);
            this.comboBoxMedia.Size = new System.Drawing.Size(250, 24);
            this.comboBoxMedia.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxMedia.Name = "comboBoxMedia";
            this.comboBoxMedia.TabIndex = 35;
            this.comboBoxMedia.SelectedIndexChanged += new System.EventHandler(this.cbxPrintMedia_SelectedIndexChanged);
            this.comboBoxMedia.SelectedIndexChanged += new System.EventHandler(this.PrintOption_Changed);
            // 
            // cbPrinterConfig
            // 
            this.cbPrinterConfig.Location = new System.Drawing.Point(8, 80);
            this.cbPrinterConfig.Size = new System.Drawing.Size(120, 24);
            this.cbPrinterConfig.Text = "打印机配置";
            this.cbPrinterConfig.UseVisualStyleBackColor = true;
            this.cbPrinterConfig.Name = "cbPrinterConfig";
            this.cbPrinterConfig.TabIndex = 36;
            this.cbPrinterConfig.Click += new System.EventHandler(this.cbPrinterConfig_Click);
            // 
            // cbPrintsFilePath
            // 
            this.cbPrintsFilePath.Location = new System.Drawing.Point(134, 80);
            this.cbPrintsFilePath.Size = new System.Drawing.Size(120, 24);
            this.cbPrintsFilePath.Text = "图文转换";
            this.cbPrintsFilePath.UseVisualStyleBackColor = true;
            this.cbPrintsFilePath.Name = "cbPrintsFilePath";
            this.cbPrintsFilePath.TabIndex = 37;
            this.cbPrintsFilePath.Click += new System.EventHandler(this.cbPrintsFilePath_Click);
            // 
            // gbPlotStyle
            // 
            this.gbPlotStyle.Controls.Add(this.lbPlotStyleTable);
            this.gbPlotStyle.Controls.Add(this.comboBoxPlotStyleTable);
            this.gbPlotStyle.Controls.Add(this.btnEditPlotStyle);
            this.gbPlotStyle.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbPlotStyle.Text = "打印样式表";
            this.gbPlotStyle.Height = 54;
            this.gbPlotStyle.Name = "gbPlotStyle";
            this.gbPlotStyle.TabIndex = 38;
            // 
            // lbPlotStyleTable
            // 
            this.lbPlotStyleTable.Location = new System.Drawing.Point(8, 20);
            this.lbPlotStyleTable.Size = new System.Drawing.Size(50, 24);
            this.lbPlotStyleTable.Text = "样式";
            this.lbPlotStyleTable.Name = "lbPlotStyleTable";
            this.lbPlotStyleTable.TabIndex = 39;
            // 
            // comboBoxPlotStyleTable
            // 
            this.comboBoxPlotStyleTable.Location = new System.Drawing.Point(64, 20);
            this.comboBoxPlotStyleTable.Size = new System.Drawing.Size(250, 24);
            this.comboBoxPlotStyleTable.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxPlotStyleTable.Name = "comboBoxPlotStyleTable";
            this.comboBoxPlotStyleTable.TabIndex = 40;
            this.comboBoxPlotStyleTable.SelectedIndexChanged += new System.EventHandler(this.cbxPrintMedia_SelectedIndexChanged);
            this.comboBoxPlotStyleTable.SelectedIndexChanged += new System.EventHandler(this.PrintOption_Changed);
            // 
            // btnEditPlotStyle
            // 
            this.btnEditPlotStyle.Location = new System.Drawing.Point(320, 20);
            this.btnEditPlotStyle.Size = new System.Drawing.Size(60, 24);
            this.btnEditPlotStyle.Text = "编辑";
            this.btnEditPlotStyle.UseVisualStyleBackColor = true;
            this.btnEditPlotStyle.Name = "btnEditPlotStyle";
            this.btnEditPlotStyle.TabIndex = 41;
            this.btnEditPlotStyle.Click += new System.EventHandler(this.cbPrintsPc3Path_Click);
            // 
            // gbPlotScale
            // 
            this.gbPlotScale.Controls.Add(this.lbPrintScale);
            this.gbPlotScale.Controls.Add(this.cbxPrintScale);
            this.gbPlotScale.Controls.Add(this.tbPageScale);
            this.gbPlotScale.Controls.Add(this.lbScaleEquals);
            this.gbPlotScale.Controls.Add(this.tbUserScale);
            this.gbPlotScale.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbPlotScale.Text = "打印比例";
            this.gbPlotScale.Height = 84;
            this.gbPlotScale.Name = "gbPlotScale";
            this.gbPlotScale.TabIndex = 42;
            // 
            // lbPrintScale
            // 
            this.lbPrintScale.Location = new System.Drawing.Point(8, 20);
            this.lbPrintScale.Size = new System.Drawing.Size(50, 24);
            this.lbPrintScale.Text = "比例";
            this.lbPrintScale.Name = "lbPrintScale";
            this.lbPrintScale.TabIndex = 43;
            // 
            // cbxPrintScale
            // 
            this.cbxPrintScale.Location = new System.Drawing.Point(64, 20);
            this.cbxPrintScale.Size = new System.Drawing.Size(150, 24);
            this.cbxPrintScale.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxPrintScale.Name = "cbxPrintScale";
            this.cbxPrintScale.TabIndex = 44;
            this.cbxPrintScale.SelectedIndexChanged += new System.EventHandler(this.PrintOption_Changed);
            // 
            // tbPageScale
            // 
            this.tbPageScale.Location = new System.Drawing.Point(8, 50);
            this.tbPageScale.Size = new System.Drawing.Size(80, 24);
            this.tbPageScale.Name = "tbPageScale";
            this.tbPageScale.TabIndex = 45;
            this.tbPageScale.TextChanged += new System.EventHandler(this.PrintOption_Changed);
            // 
            // lbScaleEquals
            // 
            this.lbScaleEquals.Location = new System.Drawing.Point(94, 50);
            this.lbScaleEquals.Size = new System.Drawing.Size(20, 24);
            this.lbScaleEquals.Text = "=";
            this.lbScaleEquals.Name = "lbScaleEquals";
            this.lbScaleEquals.TabIndex = 46;
            // 
            // tbUserScale
            // 
            this.tbUserScale.Location = new System.Drawing.Point(120, 50);
            this.tbUserScale.Size = new System.Drawing.Size(80, 24);
            this.tbUserScale.Name = "tbUserScale";
            this.tbUserScale.TabIndex = 47;
            this.tbUserScale.TextChanged += new System.EventHandler(this.PrintOption_Changed);
            // 
            // gbPlotArea
            // 
            this.gbPlotArea.Controls.Add(this.rbExtents);
            this.gbPlotArea.Controls.Add(this.rbLimits);
            this.gbPlotArea.Controls.Add(this.rbWindow);
            this.gbPlotArea.Controls.Add(this.rbDisplay);
            this.gbPlotArea.Controls.Add(this.rbLayout);
            this.gbPlotArea.Controls.Add(this.btnPickWindow);
            this.gbPlotArea.Controls.Add(this.lbPlotArea);
            this.gbPlotArea.Controls.Add(this.cbxAlignOfEng);
            this.gbPlotArea.Controls.Add(this.iik);
            this.gbPlotArea.Controls.Add(this.iiz);
            this.gbPlotArea.Controls.Add(this.ija);
            this.gbPlotArea.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbPlotArea.Text = "打印区域";
            this.gbPlotArea.Height = 144;
            this.gbPlotArea.Name = "gbPlotArea";
            this.gbPlotArea.TabIndex = 48;
            // 
            // rbExtents
            // 
            this.rbExtents.Location = new System.Drawing.Point(8, 20);
            this.rbExtents.Size = new System.Drawing.Size(70, 24);
            this.rbExtents.Text = "范围";
            this.rbExtents.AutoSize = true;
            this.rbExtents.Name = "rbExtents";
            this.rbExtents.TabIndex = 49;
            // 
            // rbLimits
            // 
            this.rbLimits.Location = new System.Drawing.Point(84, 20);
            this.rbLimits.Size = new System.Drawing.Size(90, 24);
            this.rbLimits.Text = "图形界限";
            this.rbLimits.AutoSize = true;
            this.rbLimits.Name = "rbLimits";
            this.rbLimits.TabIndex = 50;
            // 
            // rbWindow
            // 
            this.rbWindow.Location = new System.Drawing.Point(180, 20);
            this.rbWindow.Size = new System.Drawing.Size(70, 24);
            this.rbWindow.Text = "窗口";
            this.rbWindow.AutoSize = true;
            this.rbWindow.Name = "rbWindow";
            this.rbWindow.TabIndex = 51;
            // 
            // rbDisplay
            // 
            this.rbDisplay.Location = new System.Drawing.Point(256, 20);
            this.rbDisplay.Size = new System.Drawing.Size(70, 24);
            this.rbDisplay.Text = "显示";
            this.rbDisplay.AutoSize = true;
            this.rbDisplay.Name = "rbDisplay";
            this.rbDisplay.TabIndex = 52;
            // 
            // rbLayout
            // 
            this.rbLayout.Location = new System.Drawing.Point(8, 50);
            this.rbLayout.Size = new System.Drawing.Size(70, 24);
            this.rbLayout.Text = "布局";
            this.rbLayout.AutoSize = true;
            this.rbLayout.Name = "rbLayout";
            this.rbLayout.TabIndex = 53;
            // 
            // btnPickWindow
            // 
            this.btnPickWindow.Location = new System.Drawing.Point(84, 50);
            this.btnPickWindow.Size = new System.Drawing.Size(70, 24);
            this.btnPickWindow.Text = "窗口<";
            this.btnPickWindow.UseVisualStyleBackColor = true;
            this.btnPickWindow.Name = "btnPickWindow";
            this.btnPickWindow.TabIndex = 54;
            // 
            // lbPlotArea
            // 
            this.lbPlotArea.Location = new System.Drawing.Point(160, 50);
            this.lbPlotArea.Size = new System.Drawing.Size(120, 24);
            this.lbPlotArea.Text = "";
            this.lbPlotArea.Name = "lbPlotArea";
            this.lbPlotArea.TabIndex = 55;
            // 
            // cbxAlignOfEng
            // 
            this.cbxAlignOfEng.Location = new System.Drawing.Point(8, 80);
            this.cbxAlignOfEng.Size = new System.Drawing.Size(120, 24);
            this.cbxAlignOfEng.Text = "仅显示图纸";
            this.cbxAlignOfEng.AutoSize = true;
            this.cbxAlignOfEng.Name = "cbxAlignOfEng";
            this.cbxAlignOfEng.TabIndex = 56;
            // 
            // iik
            // 
            this.iik.Location = new System.Drawing.Point(134, 80);
            this.iik.Size = new System.Drawing.Size(140, 24);
            this.iik.Text = "批量线上图纸打印";
            this.iik.UseVisualStyleBackColor = true;
            this.iik.Enabled = false;
            this.iik.Name = "iik";
            this.iik.TabIndex = 57;
            this.iik.Click += new System.EventHandler(this.PrintFromServerModel);
            // 
            // iiz
            // 
            this.iiz.Location = new System.Drawing.Point(8, 110);
            this.iiz.Size = new System.Drawing.Size(140, 24);
            this.iiz.Text = "选择单个图块打印";
            this.iiz.UseVisualStyleBackColor = true;
            this.iiz.Name = "iiz";
            this.iiz.TabIndex = 58;
            this.iiz.Click += new System.EventHandler(this.chkOnlyPrintCheckedLayerEntity_Click);
            // 
            // ija
            // 
            this.ija.Location = new System.Drawing.Point(154, 110);
            this.ija.Size = new System.Drawing.Size(140, 24);
            this.ija.Text = "仅打印选中图层";
            this.ija.UseVisualStyleBackColor = true;
            this.ija.Name = "ija";
            this.ija.TabIndex = 59;
            this.ija.Click += new System.EventHandler(this.chkOnlyPrintCheckedLayerEntity_Click1);
            // 
            // gbDrawingOrientation
            // 
            this.gbDrawingOrientation.Controls.Add(this.rbPortrait);
            this.gbDrawingOrientation.Controls.Add(this.rbLandscape);
            this.gbDrawingOrientation.Controls.Add(this.cbUpsideDown);
            this.gbDrawingOrientation.Controls.Add(this.lbRotation);
            this.gbDrawingOrientation.Controls.Add(this.cbPlotRotation);
            this.gbDrawingOrientation.Controls.Add(this.lbCopies);
            this.gbDrawingOrientation.Controls.Add(this.nudCopies);
            this.gbDrawingOrientation.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbDrawingOrientation.Text = "图形方向";
            this.gbDrawingOrientation.Height = 84;
            this.gbDrawingOrientation.Name = "gbDrawingOrientation";
            this.gbDrawingOrientation.TabIndex = 60;
            // 
            // rbPortrait
            // 
            this.rbPortrait.Location = new System.Drawing.Point(8, 20);
            this.rbPortrait.Size = new System.Drawing.Size(70, 24);
            this.rbPortrait.Text = "纵向";
            this.rbPortrait.AutoSize = true;
            this.rbPortrait.Name = "rbPortrait";
            this.rbPortrait.TabIndex = 61;
            // 
            // rbLandscape
            // 
            this.rbLandscape.Location = new System.Drawing.Point(84, 20);
            this.rbLandscape.Size = new System.Drawing.Size(70, 24);
            this.rbLandscape.Text = "横向";
            this.rbLandscape.AutoSize = true;
            this.rbLandscape.Name = "rbLandscape";
            this.rbLandscape.TabIndex = 62;
            // 
            // cbUpsideDown
            // 
            this.cbUpsideDown.Location = new System.Drawing.Point(160, 20);
            this.cbUpsideDown.Size = new System.Drawing.Size(90, 24);
            this.cbUpsideDown.Text = "上下颠倒";
            this.cbUpsideDown.AutoSize = true;
            this.cbUpsideDown.Name = "cbUpsideDown";
            this.cbUpsideDown.TabIndex = 63;
            // 
            // lbRotation
            // 
            this.lbRotation.Location = new System.Drawing.Point(8, 50);
            this.lbRotation.Size = new System.Drawing.Size(50, 24);
            this.lbRotation.Text = "旋转";
            this.lbRotation.Name = "lbRotation";
            this.lbRotation.TabIndex = 64;
            // 
            // cbPlotRotation
            // 
            this.cbPlotRotation.Location = new System.Drawing.Point(64, 50);
            this.cbPlotRotation.Size = new System.Drawing.Size(80, 24);
            this.cbPlotRotation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbPlotRotation.Name = "cbPlotRotation";
            this.cbPlotRotation.TabIndex = 65;
            this.cbPlotRotation.SelectedIndexChanged += new System.EventHandler(this.PrintOption_Changed);
            // 
            // lbCopies
            // 
            this.lbCopies.Location = new System.Drawing.Point(150, 50);
            this.lbCopies.Size = new System.Drawing.Size(50, 24);
            this.lbCopies.Text = "份数";
            this.lbCopies.Name = "lbCopies";
            this.lbCopies.TabIndex = 66;
            // 
            // nudCopies
            // 
            this.nudCopies.Location = new System.Drawing.Point(206, 50);
            this.nudCopies.Size = new System.Drawing.Size(60, 24);
            this.nudCopies.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.nudCopies.Name = "nudCopies";
            this.nudCopies.TabIndex = 67;
            // 
            // gbPlotOptions
            // 
            this.gbPlotOptions.Controls.Add(this.cbIsFixRegenLines);
            this.gbPlotOptions.Controls.Add(this.cbPlotWithLwt);
            this.gbPlotOptions.Controls.Add(this.cbIsPlotObjAdd);
            this.gbPlotOptions.Controls.Add(this.rbPlotPaperTrim);
            this.gbPlotOptions.Controls.Add(this.rbPlotCanPageSize);
            this.gbPlotOptions.Controls.Add(this.cbCanFit);
            this.gbPlotOptions.Controls.Add(this.cbWBlock);
            this.gbPlotOptions.Controls.Add(this.cbOpenAfterPrint);
            this.gbPlotOptions.Controls.Add(this.ijm);
            this.gbPlotOptions.Controls.Add(this.ihx);
            this.gbPlotOptions.Controls.Add(this.iia);
            this.gbPlotOptions.Controls.Add(this.ijg);
            this.gbPlotOptions.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbPlotOptions.Text = "打印选项";
            this.gbPlotOptions.Height = 144;
            this.gbPlotOptions.Name = "gbPlotOptions";
            this.gbPlotOptions.TabIndex = 68;
            // 
            // cbIsFixRegenLines
            // 
            this.cbIsFixRegenLines.Location = new System.Drawing.Point(8, 20);
            this.cbIsFixRegenLines.Size = new System.Drawing.Size(100, 24);
            this.cbIsFixRegenLines.Text = "修复线型";
            this.cbIsFixRegenLines.AutoSize = true;
            this.cbIsFixRegenLines.Name = "cbIsFixRegenLines";
            this.cbIsFixRegenLines.TabIndex = 69;
            this.cbIsFixRegenLines.CheckedChanged += new System.EventHandler(this.PrintOption_Changed);
            // 
            // cbPlotWithLwt
            // 
            this.cbPlotWithLwt.Location = new System.Drawing.Point(114, 20);
            this.cbPlotWithLwt.Size = new System.Drawing.Size(100, 24);
            this.cbPlotWithLwt.Text = "按线宽打印";
            this.cbPlotWithLwt.AutoSize = true;
            this.cbPlotWithLwt.Name = "cbPlotWithLwt";
            this.cbPlotWithLwt.TabIndex = 70;
            this.cbPlotWithLwt.CheckedChanged += new System.EventHandler(this.PrintOption_Changed);
            // 
            // cbIsPlotObjAdd
            // 
            this.cbIsPlotObjAdd.Location = new System.Drawing.Point(220, 20);
            this.cbIsPlotObjAdd.Size = new System.Drawing.Size(100, 24);
            this.cbIsPlotObjAdd.Text = "对象关联";
            this.cbIsPlotObjAdd.AutoSize = true;
            this.cbIsPlotObjAdd.Name = "cbIsPlotObjAdd";
            this.cbIsPlotObjAdd.TabIndex = 71;
            this.cbIsPlotObjAdd.CheckedChanged += new System.EventHandler(this.PrintOption_Changed);
            // 
            // rbPlotPaperTrim
            // 
            this.rbPlotPaperTrim.Location = new System.Drawing.Point(8, 50);
            this.rbPlotPaperTrim.Size = new System.Drawing.Size(100, 24);
            this.rbPlotPaperTrim.Text = "图纸裁剪";
            this.rbPlotPaperTrim.AutoSize = true;
            this.rbPlotPaperTrim.Name = "rbPlotPaperTrim";
            this.rbPlotPaperTrim.TabIndex = 72;
            this.rbPlotPaperTrim.CheckedChanged += new System.EventHandler(this.PrintOption_Changed);
            // 
            // rbPlotCanPageSize
            // 
            this.rbPlotCanPageSize.Location = new System.Drawing.Point(114, 50);
            this.rbPlotCanPageSize.Size = new System.Drawing.Size(100, 24);
            this.rbPlotCanPageSize.Text = "适应图纸";
            this.rbPlotCanPageSize.AutoSize = true;
            this.rbPlotCanPageSize.Name = "rbPlotCanPageSize";
            this.rbPlotCanPageSize.TabIndex = 73;
            this.rbPlotCanPageSize.CheckedChanged += new System.EventHandler(this.PrintOption_Changed);
            // 
            // cbCanFit
            // 
            this.cbCanFit.Location = new System.Drawing.Point(220, 50);
            this.cbCanFit.Size = new System.Drawing.Size(100, 24);
            this.cbCanFit.Text = "布满图纸";
            this.cbCanFit.AutoSize = true;
            this.cbCanFit.Name = "cbCanFit";
            this.cbCanFit.TabIndex = 74;
            this.cbCanFit.CheckedChanged += new System.EventHandler(this.PrintOption_Changed);
            // 
            // cbWBlock
            // 
            this.cbWBlock.Location = new System.Drawing.Point(8, 80);
            this.cbWBlock.Size = new System.Drawing.Size(100, 24);
            this.cbWBlock.Text = "输出白图";
            this.cbWBlock.AutoSize = true;
            this.cbWBlock.Name = "cbWBlock";
            this.cbWBlock.TabIndex = 75;
            // 
            // cbOpenAfterPrint
            // 
            this.cbOpenAfterPrint.Location = new System.Drawing.Point(114, 80);
            this.cbOpenAfterPrint.Size = new System.Drawing.Size(100, 24);
            this.cbOpenAfterPrint.Text = "打印后打开";
            this.cbOpenAfterPrint.AutoSize = true;
            this.cbOpenAfterPrint.Name = "cbOpenAfterPrint";
            this.cbOpenAfterPrint.TabIndex = 76;
            // 
            // ijm
            // 
            this.ijm.Location = new System.Drawing.Point(220, 80);
            this.ijm.Size = new System.Drawing.Size(100, 24);
            this.ijm.Text = "校核选项";
            this.ijm.AutoSize = true;
            this.ijm.Name = "ijm";
            this.ijm.TabIndex = 77;
            // 
            // ihx
            // 
            this.ihx.Location = new System.Drawing.Point(8, 110);
            this.ihx.Size = new System.Drawing.Size(100, 24);
            this.ihx.Text = "启用自定义";
            this.ihx.AutoSize = true;
            this.ihx.Name = "ihx";
            this.ihx.TabIndex = 78;
            // 
            // iia
            // 
            this.iia.Location = new System.Drawing.Point(114, 110);
            this.iia.Size = new System.Drawing.Size(100, 24);
            this.iia.Text = "显示签名";
            this.iia.AutoSize = true;
            this.iia.Name = "iia";
            this.iia.TabIndex = 79;
            // 
            // ijg
            // 
            this.ijg.Location = new System.Drawing.Point(220, 110);
            this.ijg.Size = new System.Drawing.Size(100, 24);
            this.ijg.Text = "生成TXT";
            this.ijg.AutoSize = true;
            this.ijg.Name = "ijg";
            this.ijg.TabIndex = 80;
            // 
            // gbPlotOffset
            // 
            this.gbPlotOffset.Controls.Add(this.iib);
            this.gbPlotOffset.Controls.Add(this.ijn);
            this.gbPlotOffset.Controls.Add(this.iid);
            this.gbPlotOffset.Controls.Add(this.iif);
            this.gbPlotOffset.Controls.Add(this.iie);
            this.gbPlotOffset.Controls.Add(this.ijf);
            this.gbPlotOffset.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbPlotOffset.Text = "分辨率";
            this.gbPlotOffset.Height = 84;
            this.gbPlotOffset.Name = "gbPlotOffset";
            this.gbPlotOffset.TabIndex = 81;
            // 
            // iib
            // 
            this.iib.Location = new System.Drawing.Point(8, 20);
            this.iib.Size = new System.Drawing.Size(100, 24);
            this.iib.Text = "自定义设置";
            this.iib.AutoSize = true;
            this.iib.Name = "iib";
            this.iib.TabIndex = 82;
            this.iib.CheckedChanged += new System.EventHandler(this.chkIsChecked_CheckedChanged);
            // 
            // ijn
            // 
            this.ijn.Location = new System.Drawing.Point(114, 20);
            this.ijn.Size = new System.Drawing.Size(100, 24);
            this.ijn.Text = "手动设置";
            this.ijn.AutoSize = true;
            this.ijn.Name = "ijn";
            this.ijn.TabIndex = 83;
            this.ijn.CheckedChanged += new System.EventHandler(this.chkIsChecked_CheckedChanged);
            // 
            // iid
            // 
            this.iid.Location = new System.Drawing.Point(8, 50);
            this.iid.Size = new System.Drawing.Size(120, 24);
            this.iid.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDown;
            this.iid.Enabled = false;
            this.iid.Name = "iid";
            this.iid.TabIndex = 84;
            this.iid.TextChanged += new System.EventHandler(this.cbxCustomStyle_Changed);
            // 
            // iif
            // 
            this.iif.Location = new System.Drawing.Point(134, 50);
            this.iif.Size = new System.Drawing.Size(60, 24);
            this.iif.Enabled = false;
            this.iif.Name = "iif";
            this.iif.TabIndex = 85;
            // 
            // iie
            // 
            this.iie.Location = new System.Drawing.Point(200, 50);
            this.iie.Size = new System.Drawing.Size(60, 24);
            this.iie.Enabled = false;
            this.iie.Name = "iie";
            this.iie.TabIndex = 86;
            // 
            // ijf
            // 
            this.ijf.Location = new System.Drawing.Point(266, 50);
            this.ijf.Size = new System.Drawing.Size(80, 24);
            this.ijf.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ijf.Enabled = false;
            this.ijf.Name = "ijf";
            this.ijf.TabIndex = 87;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.lbPaperSize);
            this.groupBox3.Controls.Add(this.cbxPrintMedia);
            this.groupBox3.Controls.Add(this.label11);
            this.groupBox3.Controls.Add(this.cbxPrintClassify);
            this.groupBox3.Controls.Add(this.lbPrintOrder);
            this.groupBox3.Controls.Add(this.cbxPrintOrder);
            this.groupBox3.Controls.Add(this.ijk);
            this.groupBox3.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBox3.Text = "出图";
            this.groupBox3.Height = 114;
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabIndex = 88;
            // 
            // lbPaperSize
            // 
            this.lbPaperSize.Location = new System.Drawing.Point(8, 20);
            this.lbPaperSize.Size = new System.Drawing.Size(150, 24);
            this.lbPaperSize.Text = "图纸尺寸";
            this.lbPaperSize.Name = "lbPaperSize";
            this.lbPaperSize.TabIndex = 89;
            // 
            // cbxPrintMedia
            // 
            this.cbxPrintMedia.Location = new System.Drawing.Point(164, 20);
            this.cbxPrintMedia.Size = new System.Drawing.Size(230, 24);
            this.cbxPrintMedia.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxPrintMedia.Name = "cbxPrintMedia";
            this.cbxPrintMedia.TabIndex = 90;
            // 
            // label11
            // 
            this.label11.Location = new System.Drawing.Point(8, 50);
            this.label11.Size = new System.Drawing.Size(50, 24);
            this.label11.Text = "分类";
            this.label11.Name = "label11";
            this.label11.TabIndex = 91;
            // 
            // cbxPrintClassify
            // 
            this.cbxPrintClassify.Location = new System.Drawing.Point(64, 50);
            this.cbxPrintClassify.Size = new System.Drawing.Size(150, 24);
            this.cbxPrintClassify.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxPrintClassify.Name = "cbxPrintClassify";
            this.cbxPrintClassify.TabIndex = 92;
            // 
            // lbPrintOrder
            // 
            this.lbPrintOrder.Location = new System.Drawing.Point(220, 50);
            this.lbPrintOrder.Size = new System.Drawing.Size(50, 24);
            this.lbPrintOrder.Text = "顺序";
            this.lbPrintOrder.Name = "lbPrintOrder";
            this.lbPrintOrder.TabIndex = 93;
            // 
            // cbxPrintOrder
            // 
            this.cbxPrintOrder.Location = new System.Drawing.Point(276, 50);
            this.cbxPrintOrder.Size = new System.Drawing.Size(100, 24);
            this.cbxPrintOrder.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxPrintOrder.Name = "cbxPrintOrder";
            this.cbxPrintOrder.TabIndex = 94;
            // 
            // ijk
            // 
            this.ijk.Location = new System.Drawing.Point(8, 80);
            this.ijk.Size = new System.Drawing.Size(100, 24);
            this.ijk.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ijk.Name = "ijk";
            this.ijk.TabIndex = 95;
            // 
            // groupLayer
            // 
            this.groupLayer.Controls.Add(this.lbNavPath);
            this.groupLayer.Controls.Add(this.cbSendFolder);
            this.groupLayer.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupLayer.Text = "发送";
            this.groupLayer.Height = 54;
            this.groupLayer.Name = "groupLayer";
            this.groupLayer.TabIndex = 96;
            // 
            // lbNavPath
            // 
            this.lbNavPath.Location = new System.Drawing.Point(8, 20);
            this.lbNavPath.Size = new System.Drawing.Size(70, 24);
            this.lbNavPath.Text = "发送目录";
            this.lbNavPath.Name = "lbNavPath";
            this.lbNavPath.TabIndex = 97;
            // 
            // cbSendFolder
            // 
            this.cbSendFolder.Location = new System.Drawing.Point(84, 20);
            this.cbSendFolder.Size = new System.Drawing.Size(300, 24);
            this.cbSendFolder.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDown;
            this.cbSendFolder.Name = "cbSendFolder";
            this.cbSendFolder.TabIndex = 98;
            // 
            // gbOutput
            // 
            this.gbOutput.Controls.Add(this.iii);
            this.gbOutput.Controls.Add(this.iih);
            this.gbOutput.Controls.Add(this.iij);
            this.gbOutput.Controls.Add(this.ihv);
            this.gbOutput.Controls.Add(this.ihu);
            this.gbOutput.Controls.Add(this.tbBrowsePath);
            this.gbOutput.Controls.Add(this.btnBrowse);
            this.gbOutput.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbOutput.Text = "输出方式";
            this.gbOutput.Height = 114;
            this.gbOutput.Name = "gbOutput";
            this.gbOutput.TabIndex = 99;
            // 
            // iii
            // 
            this.iii.Location = new System.Drawing.Point(8, 20);
            this.iii.Size = new System.Drawing.Size(90, 24);
            this.iii.Text = "本地PDF";
            this.iii.AutoSize = true;
            this.iii.Checked = true;
            this.iii.Name = "iii";
            this.iii.TabIndex = 100;
            this.iii.Click += new System.EventHandler(this.rdbLocalPdfModel_Click);
            // 
            // iih
            // 
            this.iih.Location = new System.Drawing.Point(104, 20);
            this.iih.Size = new System.Drawing.Size(90, 24);
            this.iih.Text = "本地打印";
            this.iih.AutoSize = true;
            this.iih.Name = "iih";
            this.iih.TabIndex = 101;
            this.iih.Click += new System.EventHandler(this.rdbLocalPdfModel_Click);
            // 
            // iij
            // 
            this.iij.Location = new System.Drawing.Point(200, 20);
            this.iij.Size = new System.Drawing.Size(90, 24);
            this.iij.Text = "线上图纸";
            this.iij.AutoSize = true;
            this.iij.Name = "iij";
            this.iij.TabIndex = 102;
            this.iij.Click += new System.EventHandler(this.rdbLocalPdfModel_Click);
            // 
            // ihv
            // 
            this.ihv.Location = new System.Drawing.Point(8, 50);
            this.ihv.Size = new System.Drawing.Size(90, 24);
            this.ihv.Text = "PDF保存";
            this.ihv.AutoSize = true;
            this.ihv.Checked = true;
            this.ihv.Name = "ihv";
            this.ihv.TabIndex = 103;
            this.ihv.Click += new System.EventHandler(this.rdbPdfSave_Click);
            // 
            // ihu
            // 
            this.ihu.Location = new System.Drawing.Point(104, 50);
            this.ihu.Size = new System.Drawing.Size(90, 24);
            this.ihu.Text = "打印机";
            this.ihu.AutoSize = true;
            this.ihu.Name = "ihu";
            this.ihu.TabIndex = 104;
            this.ihu.Click += new System.EventHandler(this.rdbPdfSave_Click);
            // 
            // tbBrowsePath
            // 
            this.tbBrowsePath.Location = new System.Drawing.Point(8, 80);
            this.tbBrowsePath.Size = new System.Drawing.Size(320, 24);
            this.tbBrowsePath.Name = "tbBrowsePath";
            this.tbBrowsePath.TabIndex = 105;
            // 
            // btnBrowse
            // 
            this.btnBrowse.Location = new System.Drawing.Point(334, 80);
            this.btnBrowse.Size = new System.Drawing.Size(40, 24);
            this.btnBrowse.Text = "...";
            this.btnBrowse.UseVisualStyleBackColor = true;
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.TabIndex = 106;
            this.btnBrowse.Click += new System.EventHandler(this.HandleBrowseButton);
            // 
            // panelPrintToSketch
            // 
            this.panelPrintToSketch.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelPrintToSketch.Height = 4;
            this.panelPrintToSketch.Visible = false;
            this.panelPrintToSketch.Name = "panelPrintToSketch";
            this.panelPrintToSketch.TabIndex = 107;
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(8, 6);
            this.progressBar.Size = new System.Drawing.Size(300, 26);
            this.progressBar.Name = "progressBar";
            this.progressBar.TabIndex = 108;
            // 
            // lbProgress
            // 
            this.lbProgress.Location = new System.Drawing.Point(312, 6);
            this.lbProgress.Size = new System.Drawing.Size(300, 26);
            this.lbProgress.Text = "";
            this.lbProgress.Name = "lbProgress";
            this.lbProgress.TabIndex = 109;
            // 
            // lbStatus
            // 
            this.lbStatus.Location = new System.Drawing.Point(616, 6);
            this.lbStatus.Size = new System.Drawing.Size(150, 26);
            this.lbStatus.Text = "";
            this.lbStatus.Name = "lbStatus";
            this.lbStatus.TabIndex = 110;
            // 
            // btnSelectAll
            // 
            this.btnSelectAll.Location = new System.Drawing.Point(8, 36);
            this.btnSelectAll.Size = new System.Drawing.Size(70, 26);
            this.btnSelectAll.Text = "全选";
            this.btnSelectAll.UseVisualStyleBackColor = true;
            this.btnSelectAll.Name = "btnSelectAll";
            this.btnSelectAll.TabIndex = 111;
            this.btnSelectAll.Click += new System.EventHandler(this.chkSelectAll_CheckedChanged);
            // 
            // btnInvert
            // 
            this.btnInvert.Location = new System.Drawing.Point(82, 36);
            this.btnInvert.Size = new System.Drawing.Size(70, 26);
            this.btnInvert.Text = "反选";
            this.btnInvert.UseVisualStyleBackColor = true;
            this.btnInvert.Name = "btnInvert";
            this.btnInvert.TabIndex = 112;
            this.btnInvert.Click += new System.EventHandler(this.miInvertSelected_Click);
            // 
            // btnApply
            // 
            this.btnApply.Location = new System.Drawing.Point(156, 36);
            this.btnApply.Size = new System.Drawing.Size(100, 26);
            this.btnApply.Text = "应用到选中";
            this.btnApply.UseVisualStyleBackColor = true;
            this.btnApply.Name = "btnApply";
            this.btnApply.TabIndex = 113;
            this.btnApply.Click += new System.EventHandler(this.ApplyToCurrentRow_Clicked);
            // 
            // btnReset
            // 
            this.btnReset.Location = new System.Drawing.Point(260, 36);
            this.btnReset.Size = new System.Drawing.Size(90, 26);
            this.btnReset.Text = "重新选择";
            this.btnReset.UseVisualStyleBackColor = true;
            this.btnReset.Name = "btnReset";
            this.btnReset.TabIndex = 114;
            this.btnReset.Click += new System.EventHandler(this.btnReturnToSelection_Click);
            // 
            // btnPreview
            // 
            this.btnPreview.Location = new System.Drawing.Point(354, 36);
            this.btnPreview.Size = new System.Drawing.Size(80, 26);
            this.btnPreview.Text = "预览";
            this.btnPreview.UseVisualStyleBackColor = true;
            this.btnPreview.Name = "btnPreview";
            this.btnPreview.TabIndex = 115;
            this.btnPreview.Click += new System.EventHandler(this.btnPrintLayout_Click);
            // 
            // btnPrint
            // 
            this.btnPrint.Location = new System.Drawing.Point(438, 36);
            this.btnPrint.Size = new System.Drawing.Size(80, 26);
            this.btnPrint.Text = "打印";
            this.btnPrint.UseVisualStyleBackColor = true;
            this.btnPrint.Name = "btnPrint";
            this.btnPrint.TabIndex = 116;
            this.btnPrint.Click += new System.EventHandler(this.btOk_Click);
            // 
            // ijp
            // 
            this.ijp.Controls.Add(this.gvFiles);
            this.ijp.Controls.Add(this.ikd);
            this.ijp.Controls.Add(this.panControlSettingSOP);
            this.ijp.Controls.Add(this.flowButtons);
            this.ijp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ijp.Visible = false;
            this.ijp.Name = "ijp";
            this.ijp.TabIndex = 117;
            // 
            // gvFiles
            // 
            this.gvFiles.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {this.ikk, this.colDwgName, this.colVersion, this.colOutputPath, this.colCopies, this.ikl, this.iko, this.colOpenPath});
            this.gvFiles.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gvFiles.AutoGenerateColumns = false;
            this.gvFiles.AllowUserToAddRows = false;
            this.gvFiles.AllowUserToDeleteRows = false;
            this.gvFiles.Name = "gvFiles";
            this.gvFiles.TabIndex = 118;
            this.gvFiles.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.gvFiles_CellContentClick);
            // 
            // ikk
            // 
            this.ikk.HeaderText = "序号";
            this.ikk.DataPropertyName = "Order";
            this.ikk.ReadOnly = true;
            this.ikk.Name = "ikk";
            // 
            // colDwgName
            // 
            this.colDwgName.HeaderText = "图纸文件";
            this.colDwgName.DataPropertyName = "DwgFileName";
            this.colDwgName.ReadOnly = true;
            this.colDwgName.Name = "colDwgName";
            // 
            // colVersion
            // 
            this.colVersion.HeaderText = "大小";
            this.colVersion.DataPropertyName = "DwgFileLength";
            this.colVersion.ReadOnly = true;
            this.colVersion.Name = "colVersion";
            // 
            // colOutputPath
            // 
            this.colOutputPath.HeaderText = "打印文件";
            this.colOutputPath.DataPropertyName = "PrintPdfFileName";
            this.colOutputPath.ReadOnly = true;
            this.colOutputPath.Name = "colOutputPath";
            // 
            // colCopies
            // 
            this.colCopies.HeaderText = "大小";
            this.colCopies.DataPropertyName = "PrintPdfFileLength";
            this.colCopies.ReadOnly = true;
            this.colCopies.Name = "colCopies";
            // 
            // ikl
            // 
            this.ikl.HeaderText = "白图文件";
            this.ikl.DataPropertyName = "BlockFile";
            this.ikl.ReadOnly = true;
            this.ikl.Name = "ikl";
            // 
            // iko
            // 
            this.iko.HeaderText = "状态";
            this.iko.DataPropertyName = "PrintStatus";
            this.iko.ReadOnly = true;
            this.iko.Name = "iko";
            // 
            // colOpenPath
            // 
            this.colOpenPath.HeaderText = "打开";
            this.colOpenPath.Text = "打开";
            this.colOpenPath.UseColumnTextForButtonValue = true;
            this.colOpenPath.Name = "colOpenPath";
            // 
            // ikd
            // 
            this.ikd.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.ikd.Height = 20;
            this.ikd.Text = "校审问题";
            this.ikd.Visible = false;
            this.ikd.Name = "ikd";
            this.ikd.TabIndex = 119;
            // 
            // panControlSettingSOP
            // 
            this.panControlSettingSOP.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panControlSettingSOP.Height = 120;
            this.panControlSettingSOP.AutoScroll = true;
            this.panControlSettingSOP.Visible = false;
            this.panControlSettingSOP.Name = "panControlSettingSOP";
            this.panControlSettingSOP.TabIndex = 120;
            // 
            // flowButtons
            // 
            this.flowButtons.Controls.Add(this.btnCancel);
            this.flowButtons.Controls.Add(this.btnOK);
            this.flowButtons.Controls.Add(this.btnCreateWFInstance);
            this.flowButtons.Controls.Add(this.ijy);
            this.flowButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.flowButtons.Height = 40;
            this.flowButtons.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this.flowButtons.Name = "flowButtons";
            this.flowButtons.TabIndex = 121;
            // 
            // btnCancel
            // 
            this.btnCancel.Size = new System.Drawing.Size(110, 28);
            this.btnCancel.Text = "关闭";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.TabIndex = 122;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            this.btnOK.Size = new System.Drawing.Size(110, 28);
            this.btnOK.Text = "转蓝图";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Name = "btnOK";
            this.btnOK.TabIndex = 123;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCreateWFInstance
            // 
            this.btnCreateWFInstance.Size = new System.Drawing.Size(110, 28);
            this.btnCreateWFInstance.Text = "创建审核流程";
            this.btnCreateWFInstance.UseVisualStyleBackColor = true;
            this.btnCreateWFInstance.Visible = false;
            this.btnCreateWFInstance.Name = "btnCreateWFInstance";
            this.btnCreateWFInstance.TabIndex = 124;
            this.btnCreateWFInstance.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // ijy
            // 
            this.ijy.Size = new System.Drawing.Size(110, 28);
            this.ijy.Text = "返回设置";
            this.ijy.UseVisualStyleBackColor = true;
            this.ijy.Name = "ijy";
            this.ijy.TabIndex = 125;
            this.ijy.Click += new System.EventHandler(this.btnShowPrintSetting1_Click);
            // 
            // FrmPrint
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1060, 680);
            this.Controls.Add(this.panelMain);
            this.Name = "FrmPrint";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "打印";
            this.Shown += new System.EventHandler(this.FrmPrint_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.dgvDwgs)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grdPrintStatus)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvSealInfo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudCopies)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvFiles)).EndInit();
            this.flowButtons.ResumeLayout(false);
            this.panControlSettingSOP.ResumeLayout(false);
            this.ijp.ResumeLayout(false);
            this.panelPrintToSketch.ResumeLayout(false);
            this.gbOutput.ResumeLayout(false);
            this.groupLayer.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.gbPlotOffset.ResumeLayout(false);
            this.gbPlotOptions.ResumeLayout(false);
            this.gbDrawingOrientation.ResumeLayout(false);
            this.gbPlotArea.ResumeLayout(false);
            this.gbPlotScale.ResumeLayout(false);
            this.gbPlotStyle.ResumeLayout(false);
            this.gbPlotDevice.ResumeLayout(false);
            this.gbSettings.ResumeLayout(false);
            this.gbMedia.ResumeLayout(false);
            this.gbSpecificFiles.ResumeLayout(false);
            this.panelTop.ResumeLayout(false);
            this.panelSelectLayouts.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.gbDwgs.ResumeLayout(false);
            this.panelButtons.ResumeLayout(false);
            this.panelLeft.ResumeLayout(false);
            this.panelRight.ResumeLayout(false);
            this.ijq.ResumeLayout(false);
            this.panelBottom.ResumeLayout(false);
            this.flowFilter.ResumeLayout(false);
            this.panelTree.ResumeLayout(false);
            this.gbCatalog.ResumeLayout(false);
            this.ijr.ResumeLayout(false);
            this.panelMain.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Panel ijr;
        private System.Windows.Forms.Panel ijq;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.FlowLayoutPanel panelSelectLayouts;
        private System.Windows.Forms.CheckBox checkSelectAllItem;
        private System.Windows.Forms.DataGridView gridView1;
        private System.Windows.Forms.DataGridView grdPrintStatus;
        private System.Windows.Forms.GroupBox gbSpecificFiles;
        private System.Windows.Forms.RadioButton radioAll;
        private System.Windows.Forms.RadioButton radioChoice;
        private System.Windows.Forms.CheckBox cbPrintAllBlocks;
        private System.Windows.Forms.DataGridView gvSealInfo;
        private System.Windows.Forms.FlowLayoutPanel gbMedia;
        private System.Windows.Forms.Button cbPrinterConfig;
        private System.Windows.Forms.Button cbPrintsFilePath;
        private System.Windows.Forms.Button iik;
        private System.Windows.Forms.Button iiz;
        private System.Windows.Forms.Button ija;
        private System.Windows.Forms.CheckBox ijm;
        private System.Windows.Forms.CheckBox ihx;
        private System.Windows.Forms.CheckBox iia;
        private System.Windows.Forms.CheckBox ijg;
        private System.Windows.Forms.CheckBox iib;
        private System.Windows.Forms.CheckBox ijn;
        private System.Windows.Forms.ComboBox iid;
        private System.Windows.Forms.TextBox iif;
        private System.Windows.Forms.TextBox iie;
        private System.Windows.Forms.ComboBox ijf;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.ComboBox ijk;
        private System.Windows.Forms.GroupBox groupLayer;
        private System.Windows.Forms.Label lbNavPath;
        private System.Windows.Forms.ComboBox cbSendFolder;
        private System.Windows.Forms.GroupBox gbOutput;
        private System.Windows.Forms.RadioButton iii;
        private System.Windows.Forms.RadioButton iih;
        private System.Windows.Forms.RadioButton iij;
        private System.Windows.Forms.RadioButton ihv;
        private System.Windows.Forms.RadioButton ihu;
        private System.Windows.Forms.Panel panelPrintToSketch;
        private System.Windows.Forms.Panel ijp;
        private System.Windows.Forms.DataGridView gvFiles;
        private System.Windows.Forms.DataGridViewTextBoxColumn ikk;
        private System.Windows.Forms.DataGridViewTextBoxColumn ikl;
        private System.Windows.Forms.DataGridViewTextBoxColumn iko;
        private System.Windows.Forms.DataGridViewButtonColumn colOpenPath;
        private System.Windows.Forms.Label ikd;
        private System.Windows.Forms.Panel panControlSettingSOP;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCreateWFInstance;
        private System.Windows.Forms.Button ijy;
    }
}
