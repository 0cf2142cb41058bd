namespace SYNEVAN.FenraDex.Forms
{
    partial class FrmSubmitEndProduct
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmSubmitEndProduct));
			this.panel1 = new System.Windows.Forms.Panel();
			this.panSealInfo = new System.Windows.Forms.Panel();
			this.cbAppendWfFile = new System.Windows.Forms.CheckBox();
			this.tbTeamUser = new System.Windows.Forms.TextBox();
			this.flPnlSealInfo = new System.Windows.Forms.FlowLayoutPanel();
			this.btnTeamUser = new System.Windows.Forms.Button();
			this.btnSubmit = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.cbSubmitFile = new System.Windows.Forms.CheckBox();
			this.cbCategory = new System.Windows.Forms.ComboBox();
			this.lblCategory = new System.Windows.Forms.Label();
			this.panelImage = new System.Windows.Forms.Panel();
			this.cbPreviewPrinterName = new System.Windows.Forms.ComboBox();
			this.cbCreatePreviewFile = new System.Windows.Forms.CheckBox();
			this.cbPreviewStyleSheets = new System.Windows.Forms.ComboBox();
			this.lblPreviewPrinterName = new System.Windows.Forms.Label();
			this.cbPreviewPrintRanges = new System.Windows.Forms.ComboBox();
			this.lblPreviewStyleSheets = new System.Windows.Forms.Label();
			this.lblPreviewPrintRanges = new System.Windows.Forms.Label();
			this.panelPrint = new System.Windows.Forms.Panel();
			this.cbPrinterName = new System.Windows.Forms.ComboBox();
			this.cbPDFPrintStamp = new System.Windows.Forms.CheckBox();
			this.cbCreatePrintFile = new System.Windows.Forms.CheckBox();
			this.cbStyleSheets = new System.Windows.Forms.ComboBox();
			this.lblEndCate = new System.Windows.Forms.Label();
			this.cbExchangePrintRanges = new System.Windows.Forms.CheckBox();
			this.cbEndCate = new System.Windows.Forms.ComboBox();
			this.cbZhaoTu = new System.Windows.Forms.CheckBox();
			this.lblPrinterName = new System.Windows.Forms.Label();
			this.lblStyleSheets = new System.Windows.Forms.Label();
			this.cbPrintRanges = new System.Windows.Forms.ComboBox();
			this.lblPrintRanges = new System.Windows.Forms.Label();
			this.treeView2 = new System.Windows.Forms.TreeView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.cbTwoDimensional = new System.Windows.Forms.CheckBox();
			this.panel4 = new System.Windows.Forms.Panel();
			this.panel5 = new System.Windows.Forms.Panel();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.cbExportRefDwg = new System.Windows.Forms.CheckBox();
			this.dataGridView1 = new System.Windows.Forms.DataGridView();
			this.dataGridViewCheckBoxColumn1 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.dataGridViewTextBoxColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.dataGridViewTextBoxColumn4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.dataGridViewTextBoxColumn5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.dataGridViewTextBoxColumn8 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.dataGridViewTextBoxColumn6 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.dataGridViewTextBoxColumn7 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.panel7 = new System.Windows.Forms.Panel();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.tbUserRemark = new System.Windows.Forms.TextBox();
			this.groupteamsopdata = new System.Windows.Forms.GroupBox();
			this.cbCheckXrefFiles = new System.Windows.Forms.CheckBox();
			this.gvPnlSOP = new DevExpress.XtraGrid.GridControl();
			this.col_val1 = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.col_val2 = new DevExpress.XtraGrid.Columns.GridColumn();
			this.col_val5 = new DevExpress.XtraGrid.Columns.GridColumn();
			this.col_val3 = new DevExpress.XtraGrid.Columns.GridColumn();
			this.col_val4 = new DevExpress.XtraGrid.Columns.GridColumn();
			this.sopPanel = new System.Windows.Forms.Panel();
			this.panel1.SuspendLayout();
			this.panSealInfo.SuspendLayout();
			this.panelImage.SuspendLayout();
			this.panelPrint.SuspendLayout();
			this.panel4.SuspendLayout();
			this.panel5.SuspendLayout();
			this.groupBox2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
			this.groupBox1.SuspendLayout();
			this.panel7.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.groupteamsopdata.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gvPnlSOP)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.col_val1)).BeginInit();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.panSealInfo);
			this.panel1.Controls.Add(this.panelImage);
			this.panel1.Controls.Add(this.panelPrint);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel1.ImeMode = System.Windows.Forms.ImeMode.On;
			this.panel1.Location = new System.Drawing.Point(0, 579);
			this.panel1.Margin = new System.Windows.Forms.Padding(4);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(1491, 225);
			this.panel1.TabIndex = 1;
			// 
			// panSealInfo
			// 
			this.panSealInfo.Controls.Add(this.cbAppendWfFile);
			this.panSealInfo.Controls.Add(this.tbTeamUser);
			this.panSealInfo.Controls.Add(this.flPnlSealInfo);
			this.panSealInfo.Controls.Add(this.btnTeamUser);
			this.panSealInfo.Controls.Add(this.btnSubmit);
			this.panSealInfo.Controls.Add(this.btnCancel);
			this.panSealInfo.Controls.Add(this.cbSubmitFile);
			this.panSealInfo.Controls.Add(this.cbCategory);
			this.panSealInfo.Controls.Add(this.lblCategory);
			this.panSealInfo.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panSealInfo.ImeMode = System.Windows.Forms.ImeMode.On;
			this.panSealInfo.Location = new System.Drawing.Point(0, 165);
			this.panSealInfo.Margin = new System.Windows.Forms.Padding(4);
			this.panSealInfo.Name = "panSealInfo";
			this.panSealInfo.Size = new System.Drawing.Size(1491, 60);
			this.panSealInfo.TabIndex = 3;
			// 
			// cbAppendWfFile
			// 
			this.cbAppendWfFile.AutoSize = true;
			this.cbAppendWfFile.Location = new System.Drawing.Point(15, 37);
			this.cbAppendWfFile.Margin = new System.Windows.Forms.Padding(4);
			this.cbAppendWfFile.Name = "cbAppendWfFile";
			this.cbAppendWfFile.Size = new System.Drawing.Size(160, 22);
			this.cbAppendWfFile.TabIndex = 19;
			this.cbAppendWfFile.Text = "追加后发送流程";
			this.cbAppendWfFile.UseVisualStyleBackColor = true;
			this.cbAppendWfFile.Visible = false;
			// 
			// tbTeamUser
			// 
			this.tbTeamUser.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.tbTeamUser.Location = new System.Drawing.Point(592, 19);
			this.tbTeamUser.Margin = new System.Windows.Forms.Padding(4);
			this.tbTeamUser.Name = "tbTeamUser";
			this.tbTeamUser.ReadOnly = true;
			this.tbTeamUser.Size = new System.Drawing.Size(525, 21);
			this.tbTeamUser.TabIndex = 18;
			this.tbTeamUser.Visible = false;
			// 
			// flPnlSealInfo
			// 
			this.flPnlSealInfo.Location = new System.Drawing.Point(10, 60);
			this.flPnlSealInfo.Margin = new System.Windows.Forms.Padding(4);
			this.flPnlSealInfo.Name = "flPnlSealInfo";
			this.flPnlSealInfo.Size = new System.Drawing.Size(825, 38);
			this.flPnlSealInfo.TabIndex = 16;
			// 
			// btnTeamUser
			// 
			this.btnTeamUser.Location = new System.Drawing.Point(448, 8);
			this.btnTeamUser.Margin = new System.Windows.Forms.Padding(4);
			this.btnTeamUser.Name = "btnTeamUser";
			this.btnTeamUser.Size = new System.Drawing.Size(135, 39);
			this.btnTeamUser.TabIndex = 17;
			this.btnTeamUser.Text = "选接收人";
			this.btnTeamUser.UseVisualStyleBackColor = true;
			this.btnTeamUser.Visible = false;
			this.btnTeamUser.Click += new System.EventHandler(this.btnTeamUser_Click);
			// 
			// btnSubmit
			// 
			this.btnSubmit.ImeMode = System.Windows.Forms.ImeMode.On;
			this.btnSubmit.Location = new System.Drawing.Point(1136, 9);
			this.btnSubmit.Margin = new System.Windows.Forms.Padding(4);
			this.btnSubmit.Name = "btnSubmit";
			this.btnSubmit.Size = new System.Drawing.Size(112, 39);
			this.btnSubmit.TabIndex = 13;
			this.btnSubmit.Text = "上传";
			this.btnSubmit.UseVisualStyleBackColor = true;
			this.btnSubmit.Click += new System.EventHandler(this.btnSubmit_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.ImeMode = System.Windows.Forms.ImeMode.On;
			this.btnCancel.Location = new System.Drawing.Point(1322, 9);
			this.btnCancel.Margin = new System.Windows.Forms.Padding(4);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(112, 39);
			this.btnCancel.TabIndex = 14;
			this.btnCancel.Text = "取消";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// cbSubmitFile
			// 
			this.cbSubmitFile.AutoSize = true;
			this.cbSubmitFile.ImeMode = System.Windows.Forms.ImeMode.On;
			this.cbSubmitFile.Location = new System.Drawing.Point(15, 17);
			this.cbSubmitFile.Margin = new System.Windows.Forms.Padding(4);
			this.cbSubmitFile.Name = "cbSubmitFile";
			this.cbSubmitFile.Size = new System.Drawing.Size(106, 22);
			this.cbSubmitFile.TabIndex = 0;
			this.cbSubmitFile.Text = "提交成果";
			this.cbSubmitFile.UseVisualStyleBackColor = true;
			this.cbSubmitFile.CheckedChanged += new System.EventHandler(this.cbSubmitFile_CheckedChanged);
			// 
			// cbCategory
			// 
			this.cbCategory.FormattingEnabled = true;
			this.cbCategory.ImeMode = System.Windows.Forms.ImeMode.On;
			this.cbCategory.Location = new System.Drawing.Point(282, 13);
			this.cbCategory.Margin = new System.Windows.Forms.Padding(4);
			this.cbCategory.Name = "cbCategory";
			this.cbCategory.Size = new System.Drawing.Size(156, 26);
			this.cbCategory.TabIndex = 1;
			// 
			// lblCategory
			// 
			this.lblCategory.AutoSize = true;
			this.lblCategory.ImeMode = System.Windows.Forms.ImeMode.On;
			this.lblCategory.Location = new System.Drawing.Point(182, 19);
			this.lblCategory.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblCategory.Name = "lblCategory";
			this.lblCategory.Size = new System.Drawing.Size(98, 18);
			this.lblCategory.TabIndex = 3;
			this.lblCategory.Text = "成果类别:";
			// 
			// panelImage
			// 
			this.panelImage.Controls.Add(this.cbPreviewPrinterName);
			this.panelImage.Controls.Add(this.cbCreatePreviewFile);
			this.panelImage.Controls.Add(this.cbPreviewStyleSheets);
			this.panelImage.Controls.Add(this.lblPreviewPrinterName);
			this.panelImage.Controls.Add(this.cbPreviewPrintRanges);
			this.panelImage.Controls.Add(this.lblPreviewStyleSheets);
			this.panelImage.Controls.Add(this.lblPreviewPrintRanges);
			this.panelImage.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelImage.ImeMode = System.Windows.Forms.ImeMode.On;
			this.panelImage.Location = new System.Drawing.Point(0, 82);
			this.panelImage.Margin = new System.Windows.Forms.Padding(4);
			this.panelImage.Name = "panelImage";
			this.panelImage.Size = new System.Drawing.Size(1491, 82);
			this.panelImage.TabIndex = 3;
			// 
			// cbPreviewPrinterName
			// 
			this.cbPreviewPrinterName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbPreviewPrinterName.FormattingEnabled = true;
			this.cbPreviewPrinterName.ImeMode = System.Windows.Forms.ImeMode.On;
			this.cbPreviewPrinterName.Location = new System.Drawing.Point(162, 40);
			this.cbPreviewPrinterName.Margin = new System.Windows.Forms.Padding(4);
			this.cbPreviewPrinterName.Name = "cbPreviewPrinterName";
			this.cbPreviewPrinterName.Size = new System.Drawing.Size(216, 26);
			this.cbPreviewPrinterName.TabIndex = 6;
			// 
			// cbCreatePreviewFile
			// 
			this.cbCreatePreviewFile.AutoSize = true;
			this.cbCreatePreviewFile.Checked = true;
			this.cbCreatePreviewFile.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbCreatePreviewFile.ImeMode = System.Windows.Forms.ImeMode.On;
			this.cbCreatePreviewFile.Location = new System.Drawing.Point(15, 40);
			this.cbCreatePreviewFile.Margin = new System.Windows.Forms.Padding(4);
			this.cbCreatePreviewFile.Name = "cbCreatePreviewFile";
			this.cbCreatePreviewFile.Size = new System.Drawing.Size(142, 22);
			this.cbCreatePreviewFile.TabIndex = 6;
			this.cbCreatePreviewFile.Text = "同时生成预览文件";
			this.cbCreatePreviewFile.UseVisualStyleBackColor = true;
			this.cbCreatePreviewFile.CheckedChanged += new System.EventHandler(this.cbCreatePreviewFile_CheckedChanged);
			// 
			// cbPreviewStyleSheets
			// 
			this.cbPreviewStyleSheets.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbPreviewStyleSheets.FormattingEnabled = true;
			this.cbPreviewStyleSheets.ImeMode = System.Windows.Forms.ImeMode.On;
			this.cbPreviewStyleSheets.Location = new System.Drawing.Point(699, 40);
			this.cbPreviewStyleSheets.Margin = new System.Windows.Forms.Padding(4);
			this.cbPreviewStyleSheets.Name = "cbPreviewStyleSheets";
			this.cbPreviewStyleSheets.Size = new System.Drawing.Size(175, 26);
			this.cbPreviewStyleSheets.TabIndex = 9;
			// 
			// lblPreviewPrinterName
			// 
			this.lblPreviewPrinterName.AutoSize = true;
			this.lblPreviewPrinterName.ImeMode = System.Windows.Forms.ImeMode.On;
			this.lblPreviewPrinterName.Location = new System.Drawing.Point(159, 8);
			this.lblPreviewPrinterName.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblPreviewPrinterName.Name = "lblPreviewPrinterName";
			this.lblPreviewPrinterName.Size = new System.Drawing.Size(98, 18);
			this.lblPreviewPrinterName.TabIndex = 7;
			this.lblPreviewPrinterName.Text = "绘图仪(打印机):";
			// 
			// cbPreviewPrintRanges
			// 
			this.cbPreviewPrintRanges.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbPreviewPrintRanges.FormattingEnabled = true;
			this.cbPreviewPrintRanges.ImeMode = System.Windows.Forms.ImeMode.On;
			this.cbPreviewPrintRanges.Location = new System.Drawing.Point(388, 40);
			this.cbPreviewPrintRanges.Margin = new System.Windows.Forms.Padding(4);
			this.cbPreviewPrintRanges.Name = "cbPreviewPrintRanges";
			this.cbPreviewPrintRanges.Size = new System.Drawing.Size(300, 26);
			this.cbPreviewPrintRanges.TabIndex = 8;
			// 
			// lblPreviewStyleSheets
			// 
			this.lblPreviewStyleSheets.AutoSize = true;
			this.lblPreviewStyleSheets.ImeMode = System.Windows.Forms.ImeMode.On;
			this.lblPreviewStyleSheets.Location = new System.Drawing.Point(696, 8);
			this.lblPreviewStyleSheets.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblPreviewStyleSheets.Name = "lblPreviewStyleSheets";
			this.lblPreviewStyleSheets.Size = new System.Drawing.Size(98, 18);
			this.lblPreviewStyleSheets.TabIndex = 13;
			this.lblPreviewStyleSheets.Text = "打印样式表:";
			// 
			// lblPreviewPrintRanges
			// 
			this.lblPreviewPrintRanges.AutoSize = true;
			this.lblPreviewPrintRanges.ImeMode = System.Windows.Forms.ImeMode.On;
			this.lblPreviewPrintRanges.Location = new System.Drawing.Point(386, 8);
			this.lblPreviewPrintRanges.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblPreviewPrintRanges.Name = "lblPreviewPrintRanges";
			this.lblPreviewPrintRanges.Size = new System.Drawing.Size(98, 18);
			this.lblPreviewPrintRanges.TabIndex = 16;
			this.lblPreviewPrintRanges.Text = "图纸幅面:";
			// 
			// panelPrint
			// 
			this.panelPrint.Controls.Add(this.cbPrinterName);
			this.panelPrint.Controls.Add(this.cbPDFPrintStamp);
			this.panelPrint.Controls.Add(this.cbCreatePrintFile);
			this.panelPrint.Controls.Add(this.cbStyleSheets);
			this.panelPrint.Controls.Add(this.lblEndCate);
			this.panelPrint.Controls.Add(this.cbExchangePrintRanges);
			this.panelPrint.Controls.Add(this.cbEndCate);
			this.panelPrint.Controls.Add(this.cbZhaoTu);
			this.panelPrint.Controls.Add(this.lblPrinterName);
			this.panelPrint.Controls.Add(this.lblStyleSheets);
			this.panelPrint.Controls.Add(this.cbPrintRanges);
			this.panelPrint.Controls.Add(this.lblPrintRanges);
			this.panelPrint.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelPrint.ImeMode = System.Windows.Forms.ImeMode.On;
			this.panelPrint.Location = new System.Drawing.Point(0, 0);
			this.panelPrint.Margin = new System.Windows.Forms.Padding(4);
			this.panelPrint.Name = "panelPrint";
			this.panelPrint.Size = new System.Drawing.Size(1491, 82);
			this.panelPrint.TabIndex = 3;
			// 
			// cbPrinterName
			// 
			this.cbPrinterName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbPrinterName.FormattingEnabled = true;
			this.cbPrinterName.ImeMode = System.Windows.Forms.ImeMode.On;
			this.cbPrinterName.Location = new System.Drawing.Point(162, 42);
			this.cbPrinterName.Margin = new System.Windows.Forms.Padding(4);
			this.cbPrinterName.Name = "cbPrinterName";
			this.cbPrinterName.Size = new System.Drawing.Size(216, 26);
			this.cbPrinterName.TabIndex = 2;
			// 
			// cbPDFPrintStamp
			// 
			this.cbPDFPrintStamp.AutoSize = true;
			this.cbPDFPrintStamp.ImeMode = System.Windows.Forms.ImeMode.On;
			this.cbPDFPrintStamp.Location = new System.Drawing.Point(1287, 44);
			this.cbPDFPrintStamp.Margin = new System.Windows.Forms.Padding(4);
			this.cbPDFPrintStamp.Name = "cbPDFPrintStamp";
			this.cbPDFPrintStamp.Size = new System.Drawing.Size(124, 22);
			this.cbPDFPrintStamp.TabIndex = 15;
			this.cbPDFPrintStamp.Text = "生成带图章信息打印文件";
			this.cbPDFPrintStamp.UseVisualStyleBackColor = true;
			// 
			// cbCreatePrintFile
			// 
			this.cbCreatePrintFile.AutoSize = true;
			this.cbCreatePrintFile.Checked = true;
			this.cbCreatePrintFile.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbCreatePrintFile.ImeMode = System.Windows.Forms.ImeMode.On;
			this.cbCreatePrintFile.Location = new System.Drawing.Point(15, 45);
			this.cbCreatePrintFile.Margin = new System.Windows.Forms.Padding(4);
			this.cbCreatePrintFile.Name = "cbCreatePrintFile";
			this.cbCreatePrintFile.Size = new System.Drawing.Size(142, 22);
			this.cbCreatePrintFile.TabIndex = 1;
			this.cbCreatePrintFile.Text = "同时生成打印文件";
			this.cbCreatePrintFile.UseVisualStyleBackColor = true;
			this.cbCreatePrintFile.CheckedChanged += new System.EventHandler(this.cbCreatePrintFile_CheckedChanged);
			// 
			// cbStyleSheets
			// 
			this.cbStyleSheets.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbStyleSheets.FormattingEnabled = true;
			this.cbStyleSheets.ImeMode = System.Windows.Forms.ImeMode.On;
			this.cbStyleSheets.Location = new System.Drawing.Point(699, 42);
			this.cbStyleSheets.Margin = new System.Windows.Forms.Padding(4);
			this.cbStyleSheets.Name = "cbStyleSheets";
			this.cbStyleSheets.Size = new System.Drawing.Size(175, 26);
			this.cbStyleSheets.TabIndex = 4;
			// 
			// lblEndCate
			// 
			this.lblEndCate.AutoSize = true;
			this.lblEndCate.ImeMode = System.Windows.Forms.ImeMode.On;
			this.lblEndCate.Location = new System.Drawing.Point(1131, 8);
			this.lblEndCate.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblEndCate.Name = "lblEndCate";
			this.lblEndCate.Size = new System.Drawing.Size(98, 18);
			this.lblEndCate.TabIndex = 14;
			this.lblEndCate.Text = "文件格式:";
			// 
			// cbExchangePrintRanges
			// 
			this.cbExchangePrintRanges.AutoSize = true;
			this.cbExchangePrintRanges.ImeMode = System.Windows.Forms.ImeMode.On;
			this.cbExchangePrintRanges.Location = new System.Drawing.Point(1017, 45);
			this.cbExchangePrintRanges.Margin = new System.Windows.Forms.Padding(4);
			this.cbExchangePrintRanges.Name = "cbExchangePrintRanges";
			this.cbExchangePrintRanges.Size = new System.Drawing.Size(106, 22);
			this.cbExchangePrintRanges.TabIndex = 5;
			this.cbExchangePrintRanges.Text = "交换宽高";
			this.cbExchangePrintRanges.UseVisualStyleBackColor = true;
			// 
			// cbEndCate
			// 
			this.cbEndCate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbEndCate.FormattingEnabled = true;
			this.cbEndCate.ImeMode = System.Windows.Forms.ImeMode.On;
			this.cbEndCate.Location = new System.Drawing.Point(1134, 39);
			this.cbEndCate.Margin = new System.Windows.Forms.Padding(4);
			this.cbEndCate.Name = "cbEndCate";
			this.cbEndCate.Size = new System.Drawing.Size(140, 26);
			this.cbEndCate.TabIndex = 2;
			// 
			// cbZhaoTu
			// 
			this.cbZhaoTu.AutoSize = true;
			this.cbZhaoTu.Checked = true;
			this.cbZhaoTu.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbZhaoTu.ImeMode = System.Windows.Forms.ImeMode.On;
			this.cbZhaoTu.Location = new System.Drawing.Point(885, 45);
			this.cbZhaoTu.Margin = new System.Windows.Forms.Padding(4);
			this.cbZhaoTu.Name = "cbZhaoTu";
			this.cbZhaoTu.Size = new System.Drawing.Size(124, 22);
			this.cbZhaoTu.TabIndex = 5;
			this.cbZhaoTu.Text = "是否照图打印";
			this.cbZhaoTu.UseVisualStyleBackColor = true;
			// 
			// lblPrinterName
			// 
			this.lblPrinterName.AutoSize = true;
			this.lblPrinterName.ImeMode = System.Windows.Forms.ImeMode.On;
			this.lblPrinterName.Location = new System.Drawing.Point(159, 8);
			this.lblPrinterName.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblPrinterName.Name = "lblPrinterName";
			this.lblPrinterName.Size = new System.Drawing.Size(98, 18);
			this.lblPrinterName.TabIndex = 15;
			this.lblPrinterName.Text = "绘图仪(打印机):";
			// 
			// lblStyleSheets
			// 
			this.lblStyleSheets.AutoSize = true;
			this.lblStyleSheets.ImeMode = System.Windows.Forms.ImeMode.On;
			this.lblStyleSheets.Location = new System.Drawing.Point(696, 8);
			this.lblStyleSheets.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblStyleSheets.Name = "lblStyleSheets";
			this.lblStyleSheets.Size = new System.Drawing.Size(98, 18);
			this.lblStyleSheets.TabIndex = 13;
			this.lblStyleSheets.Text = "打印样式表:";
			// 
			// cbPrintRanges
			// 
			this.cbPrintRanges.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbPrintRanges.FormattingEnabled = true;
			this.cbPrintRanges.ImeMode = System.Windows.Forms.ImeMode.On;
			this.cbPrintRanges.Location = new System.Drawing.Point(388, 42);
			this.cbPrintRanges.Margin = new System.Windows.Forms.Padding(4);
			this.cbPrintRanges.Name = "cbPrintRanges";
			this.cbPrintRanges.Size = new System.Drawing.Size(300, 26);
			this.cbPrintRanges.TabIndex = 3;
			// 
			// lblPrintRanges
			// 
			this.lblPrintRanges.AutoSize = true;
			this.lblPrintRanges.ImeMode = System.Windows.Forms.ImeMode.On;
			this.lblPrintRanges.Location = new System.Drawing.Point(386, 8);
			this.lblPrintRanges.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblPrintRanges.Name = "lblPrintRanges";
			this.lblPrintRanges.Size = new System.Drawing.Size(98, 18);
			this.lblPrintRanges.TabIndex = 16;
			this.lblPrintRanges.Text = "图纸幅面:";
			// 
			// treeView2
			// 
			this.treeView2.CheckBoxes = true;
			this.treeView2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.treeView2.ImeMode = System.Windows.Forms.ImeMode.On;
			this.treeView2.Location = new System.Drawing.Point(4, 33);
			this.treeView2.Margin = new System.Windows.Forms.Padding(4);
			this.treeView2.Name = "treeView2";
			this.treeView2.Size = new System.Drawing.Size(391, 168);
			this.treeView2.TabIndex = 2;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "文件名";
			this.columnHeader1.Width = 600;
			// 
			// splitter1
			// 
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Top;
			this.splitter1.Location = new System.Drawing.Point(0, 220);
			this.splitter1.Margin = new System.Windows.Forms.Padding(4);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(1491, 4);
			this.splitter1.TabIndex = 4;
			this.splitter1.TabStop = false;
			// 
			// cbTwoDimensional
			// 
			this.cbTwoDimensional.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.cbTwoDimensional.AutoSize = true;
			this.cbTwoDimensional.BackColor = System.Drawing.SystemColors.Control;
			this.cbTwoDimensional.Location = new System.Drawing.Point(243, 2);
			this.cbTwoDimensional.Margin = new System.Windows.Forms.Padding(4);
			this.cbTwoDimensional.Name = "cbTwoDimensional";
			this.cbTwoDimensional.Size = new System.Drawing.Size(142, 22);
			this.cbTwoDimensional.TabIndex = 5;
			this.cbTwoDimensional.Text = "二维";
			this.cbTwoDimensional.UseVisualStyleBackColor = false;
			this.cbTwoDimensional.Visible = false;
			// 
			// panel4
			// 
			this.panel4.Controls.Add(this.panel5);
			this.panel4.Controls.Add(this.panel7);
			this.panel4.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel4.Location = new System.Drawing.Point(0, 224);
			this.panel4.Margin = new System.Windows.Forms.Padding(4);
			this.panel4.Name = "panel4";
			this.panel4.Size = new System.Drawing.Size(1491, 355);
			this.panel4.TabIndex = 6;
			// 
			// panel5
			// 
			this.panel5.Controls.Add(this.groupBox2);
			this.panel5.Controls.Add(this.groupBox1);
			this.panel5.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel5.Location = new System.Drawing.Point(0, 0);
			this.panel5.Margin = new System.Windows.Forms.Padding(4);
			this.panel5.Name = "panel5";
			this.panel5.Size = new System.Drawing.Size(1491, 205);
			this.panel5.TabIndex = 8;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.cbExportRefDwg);
			this.groupBox2.Controls.Add(this.dataGridView1);
			this.groupBox2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.groupBox2.Location = new System.Drawing.Point(399, 0);
			this.groupBox2.Margin = new System.Windows.Forms.Padding(4);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Padding = new System.Windows.Forms.Padding(4, 12, 4, 4);
			this.groupBox2.Size = new System.Drawing.Size(1092, 205);
			this.groupBox2.TabIndex = 7;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "选择文件";
			// 
			// cbExportRefDwg
			// 
			this.cbExportRefDwg.AutoSize = true;
			this.cbExportRefDwg.Location = new System.Drawing.Point(976, 2);
			this.cbExportRefDwg.Margin = new System.Windows.Forms.Padding(4);
			this.cbExportRefDwg.Name = "cbExportRefDwg";
			this.cbExportRefDwg.Size = new System.Drawing.Size(106, 22);
			this.cbExportRefDwg.TabIndex = 6;
			this.cbExportRefDwg.Text = "含外参图纸一起提交";
			this.cbExportRefDwg.UseVisualStyleBackColor = true;
			this.cbExportRefDwg.CheckedChanged += new System.EventHandler(this.cbExportRefDwg_CheckedChanged);
			// 
			// dataGridView1
			// 
			this.dataGridView1.AllowUserToAddRows = false;
			this.dataGridView1.AllowUserToDeleteRows = false;
			this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dataGridViewCheckBoxColumn1,
            this.dataGridViewTextBoxColumn1,
            this.dataGridViewTextBoxColumn2,
            this.dataGridViewTextBoxColumn3,
            this.dataGridViewTextBoxColumn4,
            this.dataGridViewTextBoxColumn5,
            this.dataGridViewTextBoxColumn8,
            this.dataGridViewTextBoxColumn6,
            this.dataGridViewTextBoxColumn7});
			this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dataGridView1.Location = new System.Drawing.Point(4, 33);
			this.dataGridView1.Margin = new System.Windows.Forms.Padding(4);
			this.dataGridView1.Name = "dataGridView1";
			this.dataGridView1.RowHeadersWidth = 62;
			this.dataGridView1.RowTemplate.Height = 34;
			this.dataGridView1.Size = new System.Drawing.Size(1084, 168);
			this.dataGridView1.TabIndex = 1;
			this.dataGridView1.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.dataGridView1_CellPainting);
			// 
			// dataGridViewCheckBoxColumn1
			// 
			this.dataGridViewCheckBoxColumn1.DataPropertyName = "CheckFlag";
			this.dataGridViewCheckBoxColumn1.HeaderText = "";
			this.dataGridViewCheckBoxColumn1.MinimumWidth = 8;
			this.dataGridViewCheckBoxColumn1.Name = "dataGridViewCheckBoxColumn1";
			this.dataGridViewCheckBoxColumn1.Width = 50;
			// 
			// dataGridViewTextBoxColumn1
			// 
			this.dataGridViewTextBoxColumn1.DataPropertyName = "PrjName";
			this.dataGridViewTextBoxColumn1.HeaderText = "项目名称";
			this.dataGridViewTextBoxColumn1.MinimumWidth = 8;
			this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
			this.dataGridViewTextBoxColumn1.ReadOnly = true;
			this.dataGridViewTextBoxColumn1.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this.dataGridViewTextBoxColumn1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			this.dataGridViewTextBoxColumn1.Width = 150;
			// 
			// dataGridViewTextBoxColumn2
			// 
			this.dataGridViewTextBoxColumn2.DataPropertyName = "CatalogName";
			this.dataGridViewTextBoxColumn2.HeaderText = "成果种类";
			this.dataGridViewTextBoxColumn2.MinimumWidth = 8;
			this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
			this.dataGridViewTextBoxColumn2.ReadOnly = true;
			this.dataGridViewTextBoxColumn2.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this.dataGridViewTextBoxColumn2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			this.dataGridViewTextBoxColumn2.Width = 150;
			// 
			// dataGridViewTextBoxColumn3
			// 
			this.dataGridViewTextBoxColumn3.DataPropertyName = "UserCatalogName";
			this.dataGridViewTextBoxColumn3.HeaderText = "用户目录";
			this.dataGridViewTextBoxColumn3.MinimumWidth = 8;
			this.dataGridViewTextBoxColumn3.Name = "dataGridViewTextBoxColumn3";
			this.dataGridViewTextBoxColumn3.ReadOnly = true;
			this.dataGridViewTextBoxColumn3.Width = 80;
			// 
			// dataGridViewTextBoxColumn4
			// 
			this.dataGridViewTextBoxColumn4.DataPropertyName = "WorkAreaName";
			this.dataGridViewTextBoxColumn4.HeaderText = "工作区";
			this.dataGridViewTextBoxColumn4.MinimumWidth = 8;
			this.dataGridViewTextBoxColumn4.Name = "dataGridViewTextBoxColumn4";
			this.dataGridViewTextBoxColumn4.ReadOnly = true;
			this.dataGridViewTextBoxColumn4.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this.dataGridViewTextBoxColumn4.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			this.dataGridViewTextBoxColumn4.Width = 80;
			// 
			// dataGridViewTextBoxColumn5
			// 
			this.dataGridViewTextBoxColumn5.DataPropertyName = "TeamNodeName";
			this.dataGridViewTextBoxColumn5.HeaderText = "协同组";
			this.dataGridViewTextBoxColumn5.MinimumWidth = 8;
			this.dataGridViewTextBoxColumn5.Name = "dataGridViewTextBoxColumn5";
			this.dataGridViewTextBoxColumn5.ReadOnly = true;
			this.dataGridViewTextBoxColumn5.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this.dataGridViewTextBoxColumn5.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			this.dataGridViewTextBoxColumn5.Width = 80;
			// 
			// dataGridViewTextBoxColumn8
			// 
			this.dataGridViewTextBoxColumn8.DataPropertyName = "SHARE_PATH";
			this.dataGridViewTextBoxColumn8.HeaderText = "共享路径";
			this.dataGridViewTextBoxColumn8.MinimumWidth = 8;
			this.dataGridViewTextBoxColumn8.Name = "dataGridViewTextBoxColumn8";
			this.dataGridViewTextBoxColumn8.ReadOnly = true;
			this.dataGridViewTextBoxColumn8.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this.dataGridViewTextBoxColumn8.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			this.dataGridViewTextBoxColumn8.Width = 80;
			// 
			// dataGridViewTextBoxColumn6
			// 
			this.dataGridViewTextBoxColumn6.DataPropertyName = "FlowStateName";
			this.dataGridViewTextBoxColumn6.HeaderText = "流程状态";
			this.dataGridViewTextBoxColumn6.MinimumWidth = 8;
			this.dataGridViewTextBoxColumn6.Name = "dataGridViewTextBoxColumn6";
			this.dataGridViewTextBoxColumn6.ReadOnly = true;
			this.dataGridViewTextBoxColumn6.Visible = false;
			this.dataGridViewTextBoxColumn6.Width = 80;
			// 
			// dataGridViewTextBoxColumn7
			// 
			this.dataGridViewTextBoxColumn7.DataPropertyName = "FileName";
			this.dataGridViewTextBoxColumn7.HeaderText = "文件名";
			this.dataGridViewTextBoxColumn7.MinimumWidth = 8;
			this.dataGridViewTextBoxColumn7.Name = "dataGridViewTextBoxColumn7";
			this.dataGridViewTextBoxColumn7.ReadOnly = true;
			this.dataGridViewTextBoxColumn7.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.dataGridViewTextBoxColumn7.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			this.dataGridViewTextBoxColumn7.Width = 300;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.cbTwoDimensional);
			this.groupBox1.Controls.Add(this.treeView2);
			this.groupBox1.Dock = System.Windows.Forms.DockStyle.Left;
			this.groupBox1.Location = new System.Drawing.Point(0, 0);
			this.groupBox1.Margin = new System.Windows.Forms.Padding(4);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Padding = new System.Windows.Forms.Padding(4, 12, 4, 4);
			this.groupBox1.Size = new System.Drawing.Size(399, 205);
			this.groupBox1.TabIndex = 6;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "文件列表";
			// 
			// panel7
			// 
			this.panel7.Controls.Add(this.groupBox3);
			this.panel7.Controls.Add(this.groupteamsopdata);
			this.panel7.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel7.Location = new System.Drawing.Point(0, 205);
			this.panel7.Margin = new System.Windows.Forms.Padding(4);
			this.panel7.Name = "panel7";
			this.panel7.Size = new System.Drawing.Size(1491, 150);
			this.panel7.TabIndex = 9;
			this.panel7.Text = "";
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.tbUserRemark);
			this.groupBox3.Dock = System.Windows.Forms.DockStyle.Fill;
			this.groupBox3.Location = new System.Drawing.Point(399, 0);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(1092, 150);
			this.groupBox3.TabIndex = 3;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "发送说明";
			// 
			// tbUserRemark
			// 
			this.tbUserRemark.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tbUserRemark.Location = new System.Drawing.Point(3, 24);
			this.tbUserRemark.Margin = new System.Windows.Forms.Padding(4);
			this.tbUserRemark.Multiline = true;
			this.tbUserRemark.Name = "tbUserRemark";
			this.tbUserRemark.Size = new System.Drawing.Size(1086, 123);
			this.tbUserRemark.TabIndex = 1;
			// 
			// groupteamsopdata
			// 
			this.groupteamsopdata.Controls.Add(this.cbCheckXrefFiles);
			this.groupteamsopdata.Controls.Add(this.gvPnlSOP);
			this.groupteamsopdata.Dock = System.Windows.Forms.DockStyle.Left;
			this.groupteamsopdata.Location = new System.Drawing.Point(0, 0);
			this.groupteamsopdata.Name = "groupteamsopdata";
			this.groupteamsopdata.Size = new System.Drawing.Size(399, 150);
			this.groupteamsopdata.TabIndex = 2;
			this.groupteamsopdata.TabStop = false;
			this.groupteamsopdata.Text = "协同专业";
			this.groupteamsopdata.Visible = false;
			// 
			// cbCheckXrefFiles
			// 
			this.cbCheckXrefFiles.AutoSize = true;
			this.cbCheckXrefFiles.Checked = true;
			this.cbCheckXrefFiles.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbCheckXrefFiles.Location = new System.Drawing.Point(243, 0);
			this.cbCheckXrefFiles.Margin = new System.Windows.Forms.Padding(4);
			this.cbCheckXrefFiles.Name = "cbCheckXrefFiles";
			this.cbCheckXrefFiles.Size = new System.Drawing.Size(142, 22);
			this.cbCheckXrefFiles.TabIndex = 20;
			this.cbCheckXrefFiles.Text = "检查外部参照";
			this.cbCheckXrefFiles.UseVisualStyleBackColor = true;
			this.cbCheckXrefFiles.Visible = false;
			// 
			// gvPnlSOP
			// 
			this.gvPnlSOP.Dock = System.Windows.Forms.DockStyle.Fill;
			// 
			// gvPnlSOP.EmbeddedNavigator
			// 
			this.gvPnlSOP.EmbeddedNavigator.ImeMode = System.Windows.Forms.ImeMode.On;
			this.gvPnlSOP.EmbeddedNavigator.Margin = new System.Windows.Forms.Padding(4);
			this.gvPnlSOP.EmbeddedNavigator.Name = "";
			this.gvPnlSOP.ImeMode = System.Windows.Forms.ImeMode.On;
			this.gvPnlSOP.Location = new System.Drawing.Point(3, 24);
			this.gvPnlSOP.MainView = this.col_val1;
			this.gvPnlSOP.Margin = new System.Windows.Forms.Padding(4);
			this.gvPnlSOP.Name = "gvPnlSOP";
			this.gvPnlSOP.Size = new System.Drawing.Size(393, 123);
			this.gvPnlSOP.TabIndex = 4;
			this.gvPnlSOP.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.col_val1});
			// 
			// col_val1
			// 
			this.col_val1.Appearance.Empty.BackColor = System.Drawing.SystemColors.AppWorkspace;
			this.col_val1.Appearance.Empty.Options.UseBackColor = true;
			this.col_val1.Appearance.FooterPanel.Options.UseTextOptions = true;
			this.col_val1.Appearance.FooterPanel.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			this.col_val1.Appearance.HeaderPanel.BackColor = System.Drawing.SystemColors.Control;
			this.col_val1.Appearance.HeaderPanel.BackColor2 = System.Drawing.SystemColors.ControlLight;
			this.col_val1.Appearance.HeaderPanel.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.col_val1.Appearance.HeaderPanel.Options.UseBackColor = true;
			this.col_val1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Flat;
			this.col_val1.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.col_val2,
            this.col_val5,
            this.col_val3,
            this.col_val4});
			this.col_val1.GridControl = this.gvPnlSOP;
			this.col_val1.GroupRowHeight = 34;
			this.col_val1.Name = "col_val1";
			this.col_val1.OptionsFilter.AllowColumnMRUFilterList = false;
			this.col_val1.OptionsFilter.AllowFilterEditor = false;
			this.col_val1.OptionsFilter.AllowMRUFilterList = false;
			this.col_val1.OptionsMenu.EnableColumnMenu = false;
			this.col_val1.OptionsMenu.EnableFooterMenu = false;
			this.col_val1.OptionsMenu.EnableGroupPanelMenu = false;
			this.col_val1.OptionsView.ShowGroupPanel = false;
			this.col_val1.OptionsView.ShowIndicator = false;
			this.col_val1.PaintStyleName = "Style3D";
			this.col_val1.RowHeight = 34;
			// 
			// col_val2
			// 
			this.col_val2.Caption = "";
			this.col_val2.FieldName = "CHECK_FLAG";
			this.col_val2.Name = "col_val2";
			this.col_val2.OptionsColumn.FixedWidth = true;
			this.col_val2.OptionsFilter.AllowAutoFilter = false;
			this.col_val2.OptionsFilter.AllowFilter = false;
			this.col_val2.Visible = true;
			this.col_val2.VisibleIndex = 0;
			this.col_val2.Width = 50;
			// 
			// col_val5
			// 
			this.col_val5.Caption = "专业编号";
			this.col_val5.FieldName = "VALUE_CODE";
			this.col_val5.Name = "col_val5";
			this.col_val5.OptionsColumn.AllowEdit = false;
			this.col_val5.OptionsFilter.AllowAutoFilter = false;
			this.col_val5.OptionsFilter.AllowFilter = false;
			this.col_val5.Visible = true;
			this.col_val5.VisibleIndex = 1;
			this.col_val5.Width = 97;
			// 
			// col_val3
			// 
			this.col_val3.Caption = "专业ID";
			this.col_val3.FieldName = "VALUE_ID";
			this.col_val3.Name = "col_val3";
			this.col_val3.OptionsColumn.AllowEdit = false;
			this.col_val3.OptionsFilter.AllowAutoFilter = false;
			this.col_val3.OptionsFilter.AllowFilter = false;
			this.col_val3.Width = 153;
			// 
			// col_val4
			// 
			this.col_val4.Caption = "专业名称";
			this.col_val4.FieldName = "VALUE_NAME";
			this.col_val4.Name = "col_val4";
			this.col_val4.OptionsColumn.AllowEdit = false;
			this.col_val4.OptionsColumn.FixedWidth = true;
			this.col_val4.OptionsFilter.AllowAutoFilter = false;
			this.col_val4.OptionsFilter.AllowFilter = false;
			this.col_val4.Width = 70;
			// 
			// sopPanel
			// 
			this.sopPanel.BackColor = System.Drawing.Color.White;
			this.sopPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.sopPanel.Location = new System.Drawing.Point(0, 0);
			this.sopPanel.Margin = new System.Windows.Forms.Padding(4);
			this.sopPanel.Name = "sopPanel";
			this.sopPanel.Size = new System.Drawing.Size(1491, 220);
			this.sopPanel.TabIndex = 3;
			this.sopPanel.Visible = false;
			// 
			// FrmSubmitEndProduct
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(1491, 804);
			this.Controls.Add(this.panel4);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.sopPanel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.ImeMode = System.Windows.Forms.ImeMode.On;
			this.Margin = new System.Windows.Forms.Padding(6);
			this.MaximizeBox = false;
			this.Name = "FrmSubmitEndProduct";
			this.Text = "文件提交";
			this.panel1.ResumeLayout(false);
			this.panSealInfo.ResumeLayout(false);
			this.panSealInfo.PerformLayout();
			this.panelImage.ResumeLayout(false);
			this.panelImage.PerformLayout();
			this.panelPrint.ResumeLayout(false);
			this.panelPrint.PerformLayout();
			this.panel4.ResumeLayout(false);
			this.panel5.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.panel7.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.groupteamsopdata.ResumeLayout(false);
			this.groupteamsopdata.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.gvPnlSOP)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.col_val1)).EndInit();
			this.ResumeLayout(false);

        }

        #endregion

		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.TreeView treeView2;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnSubmit;
		private System.Windows.Forms.CheckBox cbSubmitFile;
		private System.Windows.Forms.ComboBox cbCategory;
		private System.Windows.Forms.Label lblCategory;
		private System.Windows.Forms.ComboBox cbEndCate;
		private System.Windows.Forms.ComboBox cbStyleSheets;
		private System.Windows.Forms.ComboBox cbPrintRanges;
		private System.Windows.Forms.ComboBox cbPrinterName;
		private System.Windows.Forms.Label lblEndCate;
		private System.Windows.Forms.Label lblPrintRanges;
		private System.Windows.Forms.Label lblStyleSheets;
		private System.Windows.Forms.Label lblPrinterName;
		private System.Windows.Forms.ComboBox cbPreviewStyleSheets;
		private System.Windows.Forms.ComboBox cbPreviewPrintRanges;
		private System.Windows.Forms.ComboBox cbPreviewPrinterName;
		private System.Windows.Forms.Label lblPreviewPrintRanges;
		private System.Windows.Forms.Label lblPreviewStyleSheets;
		private System.Windows.Forms.Label lblPreviewPrinterName;
		private System.Windows.Forms.CheckBox cbZhaoTu;
		private System.Windows.Forms.Panel panelPrint;
		private System.Windows.Forms.Panel panelImage;
		private System.Windows.Forms.Panel panSealInfo;
        internal System.Windows.Forms.CheckBox cbCreatePreviewFile;
        internal System.Windows.Forms.CheckBox cbCreatePrintFile;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.CheckBox cbExchangePrintRanges;
		private System.Windows.Forms.CheckBox cbPDFPrintStamp;
        private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.FlowLayoutPanel flPnlSealInfo;
		private System.Windows.Forms.CheckBox cbTwoDimensional;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.CheckBox cbExportRefDwg;
        private System.Windows.Forms.DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn4;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn5;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn8;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn6;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn7;
		private System.Windows.Forms.TextBox tbTeamUser;
		private System.Windows.Forms.Button btnTeamUser;
		private System.Windows.Forms.CheckBox cbAppendWfFile;
        private System.Windows.Forms.Panel panel5;
		private System.Windows.Forms.Panel panel7;
        private System.Windows.Forms.TextBox tbUserRemark;
        private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.GroupBox groupteamsopdata;
		private System.Windows.Forms.Panel sopPanel;
        private DevExpress.XtraGrid.GridControl gvPnlSOP;
        private DevExpress.XtraGrid.Views.Grid.GridView col_val1;
        private DevExpress.XtraGrid.Columns.GridColumn col_val2;
        private DevExpress.XtraGrid.Columns.GridColumn col_val5;
        private DevExpress.XtraGrid.Columns.GridColumn col_val3;
        private DevExpress.XtraGrid.Columns.GridColumn col_val4;
		private System.Windows.Forms.CheckBox cbCheckXrefFiles;
    }
}
