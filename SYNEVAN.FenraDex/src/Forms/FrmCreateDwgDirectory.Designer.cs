using System.Windows.Forms;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid;
namespace SYNEVAN.FenraDex.Forms
{
    partial class FrmCreateDwgDirectory
    {
        private System.ComponentModel.IContainer components = null;
        private TreeView treeViewFileNodes;
        private GridControl gridControlDwgs;
        private GridView gridViewDwgs;
        private GridControl gridControlTemplates;
        private GridView gridViewTemplates;
        private ToolStrip toolStripTemplates;
        private ToolStripButton toolStripButtonFile_Up;
        private ToolStripButton toolStripButtonFile_Down;
        private ToolStripSeparator separator16;
        private ToolStripButton toolStripButtonDrawingList_Add;
        private ToolStripButton toolStripButtonDrawingList_Remove;
        private ToolStripButton toolStripButtonFile_OutPut;
        private ToolStripSeparator separator1;
        private Button buttonSetDir;
        private GridColumn columnTZML_DrawingNo;
        private GridColumn columnTZML_SheetName;
        private ToolStripButton toolStripButtonFile_SelectFile;
        private Button buttonBack;
        private GroupBox gbxSelectDwg;
        private Panel panel1;
        private Button buttonFind;
        private Button buttonCancel;
        private GroupBox gbxTZML;
        private GroupBox gbxTemplates;
        private Panel panelButtons;
        private ToolStripButton toolStripButtonSelectAll;
        private ToolStripButton toolStripButtonSelectInvert;
        private Panel dwgInfoGroupBox;
        private Splitter splitter2;
        private Panel legandPan;
        private Label label3;
        private Panel panel4;
        private RadioButton rdbLegandUpToDown;
        private RadioButton rdbLegandLeftToRight;
        private Panel panel5;
        private RadioButton rdbFullUpToDown;
        private RadioButton rdbFullLeftToRight;
        private GroupBox gbxSelectedFiles;
        private Button buttonDrawingListDown;
        private Button buttonDrawingListUp;
        private TreeView treeViewNodes;
        private Panel panel6;
        private ToolStripButton toolStripButtonDrawingList_Delete;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripButton toolStripButtonDrawingList_Recovery;
        private Panel panel7;
        private Label labelType;
        private ComboBox comboBoxType;
        private Panel panel3;
        private CheckBox cbxPdfSigns;
        private Label label1;
        private TextBox textBoxFileName;
        private ComboBox comboBoxDocVersion;
        private Label label2;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmCreateDwgDirectory));
            this.buttonBack = new System.Windows.Forms.Button();
            this.buttonSetDir = new System.Windows.Forms.Button();
            this.gbxSelectDwg = new System.Windows.Forms.GroupBox();
            this.legandPan = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.gbxSelectedFiles = new System.Windows.Forms.GroupBox();
            this.buttonDrawingListDown = new System.Windows.Forms.Button();
            this.buttonDrawingListUp = new System.Windows.Forms.Button();
            this.treeViewNodes = new System.Windows.Forms.TreeView();
            this.panel6 = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.panel5 = new System.Windows.Forms.Panel();
            this.rdbFullUpToDown = new System.Windows.Forms.RadioButton();
            this.rdbFullLeftToRight = new System.Windows.Forms.RadioButton();
            this.panel4 = new System.Windows.Forms.Panel();
            this.rdbLegandUpToDown = new System.Windows.Forms.RadioButton();
            this.rdbLegandLeftToRight = new System.Windows.Forms.RadioButton();
            this.panel7 = new System.Windows.Forms.Panel();
            this.cbxPdfSigns = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxFileName = new System.Windows.Forms.TextBox();
            this.labelType = new System.Windows.Forms.Label();
            this.comboBoxType = new System.Windows.Forms.ComboBox();
            this.treeViewFileNodes = new System.Windows.Forms.TreeView();
            this.panel1 = new System.Windows.Forms.Panel();
            this.buttonFind = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.dwgInfoGroupBox = new System.Windows.Forms.Panel();
            this.splitter2 = new System.Windows.Forms.Splitter();
            this.gbxTZML = new System.Windows.Forms.GroupBox();
            this.gridControlDwgs = new DevExpress.XtraGrid.GridControl();
            this.gridViewDwgs = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.toolStripTemplates = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonSelectAll = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonSelectInvert = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonFile_Up = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonFile_Down = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonDrawingList_Delete = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonDrawingList_Recovery = new System.Windows.Forms.ToolStripButton();
            this.separator16 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonDrawingList_Add = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonDrawingList_Remove = new System.Windows.Forms.ToolStripButton();
            this.separator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonFile_SelectFile = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonFile_OutPut = new System.Windows.Forms.ToolStripButton();
            this.gbxTemplates = new System.Windows.Forms.GroupBox();
            this.gridControlTemplates = new DevExpress.XtraGrid.GridControl();
            this.gridViewTemplates = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.columnTZML_DrawingNo = new DevExpress.XtraGrid.Columns.GridColumn();
            this.columnTZML_SheetName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.panelButtons = new System.Windows.Forms.Panel();
            this.comboBoxDocVersion = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.gbxSelectDwg.SuspendLayout();
            this.legandPan.SuspendLayout();
            this.panel3.SuspendLayout();
            this.gbxSelectedFiles.SuspendLayout();
            this.panel6.SuspendLayout();
            this.panel5.SuspendLayout();
            this.panel4.SuspendLayout();
            this.panel7.SuspendLayout();
            this.panel1.SuspendLayout();
            this.dwgInfoGroupBox.SuspendLayout();
            this.gbxTZML.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridControlDwgs)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewDwgs)).BeginInit();
            this.toolStripTemplates.SuspendLayout();
            this.gbxTemplates.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridControlTemplates)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewTemplates)).BeginInit();
            this.panelButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonBack
            // 
            this.buttonBack.ImeMode = System.Windows.Forms.ImeMode.On;
            this.buttonBack.Location = new System.Drawing.Point(987, 8);
            this.buttonBack.Margin = new System.Windows.Forms.Padding(4);
            this.buttonBack.Name = "buttonBack";
            this.buttonBack.Size = new System.Drawing.Size(112, 36);
            this.buttonBack.TabIndex = 5;
            this.buttonBack.Text = "上一步";
            this.buttonBack.UseVisualStyleBackColor = true;
            this.buttonBack.Click += new System.EventHandler(this.buttonBack_Click);
            // 
            // buttonSetDir
            // 
            this.buttonSetDir.BackColor = System.Drawing.Color.CornflowerBlue;
            this.buttonSetDir.FlatAppearance.BorderColor = System.Drawing.Color.CornflowerBlue;
            this.buttonSetDir.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonSetDir.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.buttonSetDir.ForeColor = System.Drawing.Color.White;
            this.buttonSetDir.ImeMode = System.Windows.Forms.ImeMode.On;
            this.buttonSetDir.Location = new System.Drawing.Point(826, 8);
            this.buttonSetDir.Margin = new System.Windows.Forms.Padding(4);
            this.buttonSetDir.Name = "buttonSetDir";
            this.buttonSetDir.Size = new System.Drawing.Size(112, 36);
            this.buttonSetDir.TabIndex = 5;
            this.buttonSetDir.Text = "生成图纸目录";
            this.buttonSetDir.UseVisualStyleBackColor = false;
            this.buttonSetDir.Click += new System.EventHandler(this.buttonSetDir_Click);
            // 
            // gbxSelectDwg
            // 
            this.gbxSelectDwg.Controls.Add(this.legandPan);
            this.gbxSelectDwg.Controls.Add(this.treeViewFileNodes);
            this.gbxSelectDwg.Controls.Add(this.panel1);
            this.gbxSelectDwg.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbxSelectDwg.Location = new System.Drawing.Point(4, 4);
            this.gbxSelectDwg.Margin = new System.Windows.Forms.Padding(4);
            this.gbxSelectDwg.Name = "gbxSelectDwg";
            this.gbxSelectDwg.Padding = new System.Windows.Forms.Padding(4);
            this.gbxSelectDwg.Size = new System.Drawing.Size(1183, 848);
            this.gbxSelectDwg.TabIndex = 10;
            this.gbxSelectDwg.TabStop = false;
            this.gbxSelectDwg.Text = "选择的图纸";
            this.gbxSelectDwg.Visible = false;
            // 
            // legandPan
            // 
            this.legandPan.Controls.Add(this.panel3);
            this.legandPan.Controls.Add(this.panel7);
            this.legandPan.Dock = System.Windows.Forms.DockStyle.Fill;
            this.legandPan.Location = new System.Drawing.Point(602, 25);
            this.legandPan.Margin = new System.Windows.Forms.Padding(4);
            this.legandPan.Name = "legandPan";
            this.legandPan.Size = new System.Drawing.Size(577, 769);
            this.legandPan.TabIndex = 3;
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.gbxSelectedFiles);
            this.panel3.Controls.Add(this.panel6);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel3.Location = new System.Drawing.Point(0, 90);
            this.panel3.Margin = new System.Windows.Forms.Padding(4);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(577, 679);
            this.panel3.TabIndex = 11;
            // 
            // gbxSelectedFiles
            // 
            this.gbxSelectedFiles.Controls.Add(this.buttonDrawingListDown);
            this.gbxSelectedFiles.Controls.Add(this.buttonDrawingListUp);
            this.gbxSelectedFiles.Controls.Add(this.treeViewNodes);
            this.gbxSelectedFiles.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbxSelectedFiles.Location = new System.Drawing.Point(0, 90);
            this.gbxSelectedFiles.Margin = new System.Windows.Forms.Padding(4);
            this.gbxSelectedFiles.Name = "gbxSelectedFiles";
            this.gbxSelectedFiles.Padding = new System.Windows.Forms.Padding(15, 4, 4, 0);
            this.gbxSelectedFiles.Size = new System.Drawing.Size(577, 589);
            this.gbxSelectedFiles.TabIndex = 1;
            this.gbxSelectedFiles.TabStop = false;
            this.gbxSelectedFiles.Text = "图纸目录信息";
            // 
            // buttonDrawingListDown
            // 
            this.buttonDrawingListDown.Location = new System.Drawing.Point(495, 304);
            this.buttonDrawingListDown.Margin = new System.Windows.Forms.Padding(4);
            this.buttonDrawingListDown.Name = "buttonDrawingListDown";
            this.buttonDrawingListDown.Size = new System.Drawing.Size(75, 36);
            this.buttonDrawingListDown.TabIndex = 2;
            this.buttonDrawingListDown.Text = "下移";
            this.buttonDrawingListDown.UseVisualStyleBackColor = true;
            this.buttonDrawingListDown.Click += new System.EventHandler(this.buttonDrawingListDown_Click);
            // 
            // buttonDrawingListUp
            // 
            this.buttonDrawingListUp.Location = new System.Drawing.Point(494, 238);
            this.buttonDrawingListUp.Margin = new System.Windows.Forms.Padding(4);
            this.buttonDrawingListUp.Name = "buttonDrawingListUp";
            this.buttonDrawingListUp.Size = new System.Drawing.Size(75, 36);
            this.buttonDrawingListUp.TabIndex = 1;
            this.buttonDrawingListUp.Text = "上移";
            this.buttonDrawingListUp.UseVisualStyleBackColor = true;
            this.buttonDrawingListUp.Click += new System.EventHandler(this.buttonDrawingListUp_Click);
            // 
            // treeViewNodes
            // 
            this.treeViewNodes.Dock = System.Windows.Forms.DockStyle.Left;
            this.treeViewNodes.FullRowSelect = true;
            this.treeViewNodes.HideSelection = false;
            this.treeViewNodes.Location = new System.Drawing.Point(15, 25);
            this.treeViewNodes.Margin = new System.Windows.Forms.Padding(4);
            this.treeViewNodes.Name = "treeViewNodes";
            this.treeViewNodes.ShowRootLines = false;
            this.treeViewNodes.Size = new System.Drawing.Size(458, 564);
            this.treeViewNodes.TabIndex = 0;
            // 
            // panel6
            // 
            this.panel6.Controls.Add(this.label3);
            this.panel6.Controls.Add(this.panel5);
            this.panel6.Controls.Add(this.panel4);
            this.panel6.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel6.Location = new System.Drawing.Point(0, 0);
            this.panel6.Margin = new System.Windows.Forms.Padding(4);
            this.panel6.Name = "panel6";
            this.panel6.Size = new System.Drawing.Size(577, 90);
            this.panel6.TabIndex = 0;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(15, 8);
            this.label3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(98, 18);
            this.label3.TabIndex = 0;
            this.label3.Text = "排序方式:";
            // 
            // panel5
            // 
            this.panel5.Controls.Add(this.rdbFullUpToDown);
            this.panel5.Controls.Add(this.rdbFullLeftToRight);
            this.panel5.Location = new System.Drawing.Point(122, 4);
            this.panel5.Margin = new System.Windows.Forms.Padding(4);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(291, 42);
            this.panel5.TabIndex = 1;
            // 
            // rdbFullUpToDown
            // 
            this.rdbFullUpToDown.AutoSize = true;
            this.rdbFullUpToDown.Location = new System.Drawing.Point(146, 10);
            this.rdbFullUpToDown.Margin = new System.Windows.Forms.Padding(4);
            this.rdbFullUpToDown.Name = "rdbFullUpToDown";
            this.rdbFullUpToDown.Size = new System.Drawing.Size(69, 22);
            this.rdbFullUpToDown.TabIndex = 1;
            this.rdbFullUpToDown.Text = "自上而下";
            this.rdbFullUpToDown.UseVisualStyleBackColor = true;
            // 
            // rdbFullLeftToRight
            // 
            this.rdbFullLeftToRight.AutoSize = true;
            this.rdbFullLeftToRight.Checked = true;
            this.rdbFullLeftToRight.Location = new System.Drawing.Point(10, 10);
            this.rdbFullLeftToRight.Margin = new System.Windows.Forms.Padding(4);
            this.rdbFullLeftToRight.Name = "rdbFullLeftToRight";
            this.rdbFullLeftToRight.Size = new System.Drawing.Size(69, 22);
            this.rdbFullLeftToRight.TabIndex = 0;
            this.rdbFullLeftToRight.TabStop = true;
            this.rdbFullLeftToRight.Text = "自左而右";
            this.rdbFullLeftToRight.UseVisualStyleBackColor = true;
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.rdbLegandUpToDown);
            this.panel4.Controls.Add(this.rdbLegandLeftToRight);
            this.panel4.Location = new System.Drawing.Point(122, 46);
            this.panel4.Margin = new System.Windows.Forms.Padding(4);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(291, 42);
            this.panel4.TabIndex = 2;
            // 
            // rdbLegandUpToDown
            // 
            this.rdbLegandUpToDown.AutoSize = true;
            this.rdbLegandUpToDown.Location = new System.Drawing.Point(146, 10);
            this.rdbLegandUpToDown.Margin = new System.Windows.Forms.Padding(4);
            this.rdbLegandUpToDown.Name = "rdbLegandUpToDown";
            this.rdbLegandUpToDown.Size = new System.Drawing.Size(69, 22);
            this.rdbLegandUpToDown.TabIndex = 1;
            this.rdbLegandUpToDown.Text = "自上而下";
            this.rdbLegandUpToDown.UseVisualStyleBackColor = true;
            // 
            // rdbLegandLeftToRight
            // 
            this.rdbLegandLeftToRight.AutoSize = true;
            this.rdbLegandLeftToRight.Checked = true;
            this.rdbLegandLeftToRight.Location = new System.Drawing.Point(10, 10);
            this.rdbLegandLeftToRight.Margin = new System.Windows.Forms.Padding(4);
            this.rdbLegandLeftToRight.Name = "rdbLegandLeftToRight";
            this.rdbLegandLeftToRight.Size = new System.Drawing.Size(69, 22);
            this.rdbLegandLeftToRight.TabIndex = 0;
            this.rdbLegandLeftToRight.TabStop = true;
            this.rdbLegandLeftToRight.Text = "自左而右";
            this.rdbLegandLeftToRight.UseVisualStyleBackColor = true;
            // 
            // panel7
            // 
            this.panel7.Controls.Add(this.cbxPdfSigns);
            this.panel7.Controls.Add(this.label1);
            this.panel7.Controls.Add(this.textBoxFileName);
            this.panel7.Controls.Add(this.labelType);
            this.panel7.Controls.Add(this.comboBoxType);
            this.panel7.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel7.Location = new System.Drawing.Point(0, 0);
            this.panel7.Margin = new System.Windows.Forms.Padding(4);
            this.panel7.Name = "panel7";
            this.panel7.Size = new System.Drawing.Size(577, 90);
            this.panel7.TabIndex = 0;
            // 
            // cbxPdfSigns
            // 
            this.cbxPdfSigns.AutoSize = true;
            this.cbxPdfSigns.ImeMode = System.Windows.Forms.ImeMode.On;
            this.cbxPdfSigns.Location = new System.Drawing.Point(363, 57);
            this.cbxPdfSigns.Margin = new System.Windows.Forms.Padding(4);
            this.cbxPdfSigns.Name = "cbxPdfSigns";
            this.cbxPdfSigns.Size = new System.Drawing.Size(70, 22);
            this.cbxPdfSigns.TabIndex = 2;
            this.cbxPdfSigns.Text = "分项提资PDF签字图纸列表";
            this.cbxPdfSigns.UseVisualStyleBackColor = true;
            this.cbxPdfSigns.Visible = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.ImeMode = System.Windows.Forms.ImeMode.On;
            this.label1.Location = new System.Drawing.Point(15, 57);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(98, 18);
            this.label1.TabIndex = 7;
            this.label1.Text = "文件名:";
            // 
            // textBoxFileName
            // 
            this.textBoxFileName.ImeMode = System.Windows.Forms.ImeMode.On;
            this.textBoxFileName.Location = new System.Drawing.Point(122, 52);
            this.textBoxFileName.Margin = new System.Windows.Forms.Padding(4);
            this.textBoxFileName.Name = "textBoxFileName";
            this.textBoxFileName.Size = new System.Drawing.Size(223, 28);
            this.textBoxFileName.TabIndex = 1;
            this.textBoxFileName.Text = "图纸目录";
            // 
            // labelType
            // 
            this.labelType.AutoSize = true;
            this.labelType.ImeMode = System.Windows.Forms.ImeMode.On;
            this.labelType.Location = new System.Drawing.Point(15, 14);
            this.labelType.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelType.Name = "labelType";
            this.labelType.Size = new System.Drawing.Size(98, 18);
            this.labelType.TabIndex = 3;
            this.labelType.Text = "图例目录模板:";
            // 
            // comboBoxType
            // 
            this.comboBoxType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxType.FormattingEnabled = true;
            this.comboBoxType.ImeMode = System.Windows.Forms.ImeMode.On;
            this.comboBoxType.Location = new System.Drawing.Point(122, 9);
            this.comboBoxType.Margin = new System.Windows.Forms.Padding(4);
            this.comboBoxType.Name = "comboBoxType";
            this.comboBoxType.Size = new System.Drawing.Size(223, 26);
            this.comboBoxType.TabIndex = 0;
            // 
            // treeViewFileNodes
            // 
            this.treeViewFileNodes.CheckBoxes = true;
            this.treeViewFileNodes.Dock = System.Windows.Forms.DockStyle.Left;
            this.treeViewFileNodes.ImeMode = System.Windows.Forms.ImeMode.On;
            this.treeViewFileNodes.Location = new System.Drawing.Point(4, 25);
            this.treeViewFileNodes.Margin = new System.Windows.Forms.Padding(4);
            this.treeViewFileNodes.Name = "treeViewFileNodes";
            this.treeViewFileNodes.Size = new System.Drawing.Size(598, 769);
            this.treeViewFileNodes.TabIndex = 0;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.buttonFind);
            this.panel1.Controls.Add(this.buttonCancel);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(4, 794);
            this.panel1.Margin = new System.Windows.Forms.Padding(4);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(1175, 50);
            this.panel1.TabIndex = 2;
            // 
            // buttonFind
            // 
            this.buttonFind.BackColor = System.Drawing.Color.CornflowerBlue;
            this.buttonFind.FlatAppearance.BorderColor = System.Drawing.Color.CornflowerBlue;
            this.buttonFind.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonFind.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.buttonFind.ForeColor = System.Drawing.Color.White;
            this.buttonFind.Location = new System.Drawing.Point(826, 8);
            this.buttonFind.Margin = new System.Windows.Forms.Padding(4);
            this.buttonFind.Name = "buttonFind";
            this.buttonFind.Size = new System.Drawing.Size(112, 36);
            this.buttonFind.TabIndex = 0;
            this.buttonFind.Text = "重新加载";
            this.buttonFind.UseVisualStyleBackColor = false;
            this.buttonFind.Click += new System.EventHandler(this.buttonFind_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.buttonCancel.Location = new System.Drawing.Point(987, 8);
            this.buttonCancel.Margin = new System.Windows.Forms.Padding(4);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(112, 36);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "取消";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // dwgInfoGroupBox
            // 
            this.dwgInfoGroupBox.Controls.Add(this.splitter2);
            this.dwgInfoGroupBox.Controls.Add(this.gbxTZML);
            this.dwgInfoGroupBox.Controls.Add(this.gbxTemplates);
            this.dwgInfoGroupBox.Controls.Add(this.panelButtons);
            this.dwgInfoGroupBox.Location = new System.Drawing.Point(18, 210);
            this.dwgInfoGroupBox.Margin = new System.Windows.Forms.Padding(4);
            this.dwgInfoGroupBox.Name = "dwgInfoGroupBox";
            this.dwgInfoGroupBox.Size = new System.Drawing.Size(1102, 604);
            this.dwgInfoGroupBox.TabIndex = 15;
            // 
            // splitter2
            // 
            this.splitter2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.splitter2.Location = new System.Drawing.Point(0, 310);
            this.splitter2.Margin = new System.Windows.Forms.Padding(4);
            this.splitter2.Name = "splitter2";
            this.splitter2.Size = new System.Drawing.Size(1102, 4);
            this.splitter2.TabIndex = 15;
            this.splitter2.TabStop = false;
            // 
            // gbxTZML
            // 
            this.gbxTZML.Controls.Add(this.gridControlDwgs);
            this.gbxTZML.Controls.Add(this.toolStripTemplates);
            this.gbxTZML.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbxTZML.Location = new System.Drawing.Point(0, 0);
            this.gbxTZML.Margin = new System.Windows.Forms.Padding(4);
            this.gbxTZML.Name = "gbxTZML";
            this.gbxTZML.Padding = new System.Windows.Forms.Padding(4);
            this.gbxTZML.Size = new System.Drawing.Size(1102, 314);
            this.gbxTZML.TabIndex = 13;
            this.gbxTZML.TabStop = false;
            this.gbxTZML.Text = "详细图纸";
            // 
            // gridControlDwgs
            // 
            this.gridControlDwgs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridControlDwgs.EmbeddedNavigator.ImeMode = System.Windows.Forms.ImeMode.On;
            this.gridControlDwgs.EmbeddedNavigator.Margin = new System.Windows.Forms.Padding(4);
            this.gridControlDwgs.EmbeddedNavigator.Name = "";
            this.gridControlDwgs.ImeMode = System.Windows.Forms.ImeMode.On;
            this.gridControlDwgs.Location = new System.Drawing.Point(4, 58);
            this.gridControlDwgs.MainView = this.gridViewDwgs;
            this.gridControlDwgs.Margin = new System.Windows.Forms.Padding(4);
            this.gridControlDwgs.Name = "gridControlDwgs";
            this.gridControlDwgs.Size = new System.Drawing.Size(1094, 252);
            this.gridControlDwgs.TabIndex = 2;
            this.gridControlDwgs.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridViewDwgs});
            // 
            // gridViewDwgs
            // 
            this.gridViewDwgs.Appearance.Empty.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.gridViewDwgs.Appearance.Empty.Options.UseBackColor = true;
            this.gridViewDwgs.Appearance.FooterPanel.Options.UseTextOptions = true;
            this.gridViewDwgs.Appearance.FooterPanel.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gridViewDwgs.Appearance.HeaderPanel.BackColor = System.Drawing.SystemColors.Control;
            this.gridViewDwgs.Appearance.HeaderPanel.BackColor2 = System.Drawing.SystemColors.ControlLight;
            this.gridViewDwgs.Appearance.HeaderPanel.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this.gridViewDwgs.Appearance.HeaderPanel.Options.UseBackColor = true;
            this.gridViewDwgs.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Flat;
            this.gridViewDwgs.GridControl = this.gridControlDwgs;
            this.gridViewDwgs.GroupRowHeight = 32;
            this.gridViewDwgs.Name = "gridViewDwgs";
            this.gridViewDwgs.OptionsFilter.AllowColumnMRUFilterList = false;
            this.gridViewDwgs.OptionsFilter.AllowFilterEditor = false;
            this.gridViewDwgs.OptionsFilter.AllowMRUFilterList = false;
            this.gridViewDwgs.OptionsMenu.EnableColumnMenu = false;
            this.gridViewDwgs.OptionsMenu.EnableFooterMenu = false;
            this.gridViewDwgs.OptionsMenu.EnableGroupPanelMenu = false;
            this.gridViewDwgs.OptionsSelection.MultiSelect = true;
            this.gridViewDwgs.OptionsView.ShowGroupPanel = false;
            this.gridViewDwgs.OptionsView.ShowIndicator = false;
            this.gridViewDwgs.PaintStyleName = "Office2003";
            this.gridViewDwgs.RowHeight = 32;
            this.gridViewDwgs.RowCellStyle += new DevExpress.XtraGrid.Views.Grid.RowCellStyleEventHandler(this.gridViewDwgs_RowCellStyle);
            this.gridViewDwgs.EndSorting += new System.EventHandler(this.gridViewDwgs_EndSorting);
            this.gridViewDwgs.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.gridViewDwgs_CellValueChanged);
            // 
            // toolStripTemplates
            // 
            this.toolStripTemplates.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.toolStripTemplates.ImeMode = System.Windows.Forms.ImeMode.On;
            this.toolStripTemplates.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonSelectAll,
            this.toolStripButtonSelectInvert,
            this.toolStripSeparator5,
            this.toolStripButtonFile_Up,
            this.toolStripButtonFile_Down,
            this.toolStripSeparator3,
            this.toolStripButtonDrawingList_Delete,
            this.toolStripButtonDrawingList_Recovery,
            this.separator16,
            this.toolStripButtonDrawingList_Add,
            this.toolStripButtonDrawingList_Remove,
            this.separator1,
            this.toolStripButtonFile_SelectFile,
            this.toolStripButtonFile_OutPut});
            this.toolStripTemplates.Location = new System.Drawing.Point(4, 25);
            this.toolStripTemplates.Name = "toolStripTemplates";
            this.toolStripTemplates.Padding = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.toolStripTemplates.Size = new System.Drawing.Size(1094, 33);
            this.toolStripTemplates.TabIndex = 11;
            this.toolStripTemplates.Text = "toolStripTemplates";
            // 
            // toolStripButtonSelectAll
            // 
            this.toolStripButtonSelectAll.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonSelectAll.Name = "toolStripButtonSelectAll";
            this.toolStripButtonSelectAll.Size = new System.Drawing.Size(50, 28);
            this.toolStripButtonSelectAll.Text = "全选";
            this.toolStripButtonSelectAll.Click += new System.EventHandler(this.toolStripButtonSelectAll_Click);
            // 
            // toolStripButtonSelectInvert
            // 
            this.toolStripButtonSelectInvert.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonSelectInvert.Name = "toolStripButtonSelectInvert";
            this.toolStripButtonSelectInvert.Size = new System.Drawing.Size(50, 28);
            this.toolStripButtonSelectInvert.Text = "反选";
            this.toolStripButtonSelectInvert.Click += new System.EventHandler(this.toolStripButtonSelectInvert_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(6, 33);
            // 
            // toolStripButtonFile_Up
            // 
            this.toolStripButtonFile_Up.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonFile_Up.Image")));
            this.toolStripButtonFile_Up.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonFile_Up.Name = "toolStripButtonFile_Up";
            this.toolStripButtonFile_Up.Size = new System.Drawing.Size(74, 28);
            this.toolStripButtonFile_Up.Text = "上移";
            this.toolStripButtonFile_Up.Click += new System.EventHandler(this.toolStripButtonFile_Up_Click);
            // 
            // toolStripButtonFile_Down
            // 
            this.toolStripButtonFile_Down.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonFile_Down.Image")));
            this.toolStripButtonFile_Down.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonFile_Down.Name = "toolStripButtonFile_Down";
            this.toolStripButtonFile_Down.Size = new System.Drawing.Size(74, 28);
            this.toolStripButtonFile_Down.Text = "下移";
            this.toolStripButtonFile_Down.Click += new System.EventHandler(this.toolStripButtonFile_Down_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 33);
            // 
            // toolStripButtonDrawingList_Delete
            // 
            this.toolStripButtonDrawingList_Delete.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonDrawingList_Delete.Image")));
            this.toolStripButtonDrawingList_Delete.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonDrawingList_Delete.Name = "toolStripButtonDrawingList_Delete";
            this.toolStripButtonDrawingList_Delete.Size = new System.Drawing.Size(74, 28);
            this.toolStripButtonDrawingList_Delete.Text = "删除多行";
            this.toolStripButtonDrawingList_Delete.ToolTipText = "删除多行";
            this.toolStripButtonDrawingList_Delete.Click += new System.EventHandler(this.toolStripButtonDrawingList_Delete_Click);
            // 
            // toolStripButtonDrawingList_Recovery
            // 
            this.toolStripButtonDrawingList_Recovery.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonDrawingList_Recovery.Image")));
            this.toolStripButtonDrawingList_Recovery.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonDrawingList_Recovery.Name = "toolStripButtonDrawingList_Recovery";
            this.toolStripButtonDrawingList_Recovery.Size = new System.Drawing.Size(74, 28);
            this.toolStripButtonDrawingList_Recovery.Text = "恢复行";
            this.toolStripButtonDrawingList_Recovery.ToolTipText = "恢复行";
            this.toolStripButtonDrawingList_Recovery.Click += new System.EventHandler(this.toolStripButtonDrawingList_Recovery_Click);
            // 
            // separator16
            // 
            this.separator16.Name = "separator16";
            this.separator16.Size = new System.Drawing.Size(6, 33);
            // 
            // toolStripButtonDrawingList_Add
            // 
            this.toolStripButtonDrawingList_Add.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonDrawingList_Add.Image")));
            this.toolStripButtonDrawingList_Add.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonDrawingList_Add.Name = "toolStripButtonDrawingList_Add";
            this.toolStripButtonDrawingList_Add.Size = new System.Drawing.Size(74, 28);
            this.toolStripButtonDrawingList_Add.Text = "添加行";
            this.toolStripButtonDrawingList_Add.ToolTipText = "添加行";
            this.toolStripButtonDrawingList_Add.Click += new System.EventHandler(this.toolStripButtonDrawingList_Add_Click);
            // 
            // toolStripButtonDrawingList_Remove
            // 
            this.toolStripButtonDrawingList_Remove.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonDrawingList_Remove.Image")));
            this.toolStripButtonDrawingList_Remove.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonDrawingList_Remove.Name = "toolStripButtonDrawingList_Remove";
            this.toolStripButtonDrawingList_Remove.Size = new System.Drawing.Size(74, 28);
            this.toolStripButtonDrawingList_Remove.Text = "删除行";
            this.toolStripButtonDrawingList_Remove.Click += new System.EventHandler(this.toolStripButtonDrawingList_Remove_Click);
            // 
            // separator1
            // 
            this.separator1.Name = "separator1";
            this.separator1.Size = new System.Drawing.Size(6, 33);
            // 
            // toolStripButtonFile_SelectFile
            // 
            this.toolStripButtonFile_SelectFile.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonFile_SelectFile.Image")));
            this.toolStripButtonFile_SelectFile.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonFile_SelectFile.Name = "toolStripButtonFile_SelectFile";
            this.toolStripButtonFile_SelectFile.Size = new System.Drawing.Size(74, 28);
            this.toolStripButtonFile_SelectFile.Text = "导入";
            this.toolStripButtonFile_SelectFile.Click += new System.EventHandler(this.toolStripButtonFile_SelectFile_Click);
            // 
            // toolStripButtonFile_OutPut
            // 
            this.toolStripButtonFile_OutPut.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonFile_OutPut.Image")));
            this.toolStripButtonFile_OutPut.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonFile_OutPut.Name = "toolStripButtonFile_OutPut";
            this.toolStripButtonFile_OutPut.Size = new System.Drawing.Size(74, 28);
            this.toolStripButtonFile_OutPut.Text = "导出";
            this.toolStripButtonFile_OutPut.Click += new System.EventHandler(this.toolStripButtonFile_OutPut_Click);
            // 
            // gbxTemplates
            // 
            this.gbxTemplates.Controls.Add(this.gridControlTemplates);
            this.gbxTemplates.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.gbxTemplates.Location = new System.Drawing.Point(0, 314);
            this.gbxTemplates.Margin = new System.Windows.Forms.Padding(4);
            this.gbxTemplates.Name = "gbxTemplates";
            this.gbxTemplates.Padding = new System.Windows.Forms.Padding(4);
            this.gbxTemplates.Size = new System.Drawing.Size(1102, 240);
            this.gbxTemplates.TabIndex = 12;
            this.gbxTemplates.TabStop = false;
            this.gbxTemplates.Text = "图纸目录";
            // 
            // gridControlTemplates
            // 
            this.gridControlTemplates.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridControlTemplates.EmbeddedNavigator.ImeMode = System.Windows.Forms.ImeMode.On;
            this.gridControlTemplates.EmbeddedNavigator.Margin = new System.Windows.Forms.Padding(4);
            this.gridControlTemplates.EmbeddedNavigator.Name = "";
            this.gridControlTemplates.ImeMode = System.Windows.Forms.ImeMode.On;
            this.gridControlTemplates.Location = new System.Drawing.Point(4, 25);
            this.gridControlTemplates.MainView = this.gridViewTemplates;
            this.gridControlTemplates.Margin = new System.Windows.Forms.Padding(4);
            this.gridControlTemplates.Name = "gridControlTemplates";
            this.gridControlTemplates.Size = new System.Drawing.Size(1094, 211);
            this.gridControlTemplates.TabIndex = 3;
            this.gridControlTemplates.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridViewTemplates});
            // 
            // gridViewTemplates
            // 
            this.gridViewTemplates.Appearance.Empty.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.gridViewTemplates.Appearance.Empty.Options.UseBackColor = true;
            this.gridViewTemplates.Appearance.FooterPanel.Options.UseTextOptions = true;
            this.gridViewTemplates.Appearance.FooterPanel.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gridViewTemplates.Appearance.HeaderPanel.BackColor = System.Drawing.SystemColors.Control;
            this.gridViewTemplates.Appearance.HeaderPanel.BackColor2 = System.Drawing.SystemColors.ControlLight;
            this.gridViewTemplates.Appearance.HeaderPanel.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this.gridViewTemplates.Appearance.HeaderPanel.Options.UseBackColor = true;
            this.gridViewTemplates.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Flat;
            this.gridViewTemplates.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.columnTZML_DrawingNo,
            this.columnTZML_SheetName});
            this.gridViewTemplates.GridControl = this.gridControlTemplates;
            this.gridViewTemplates.GroupRowHeight = 32;
            this.gridViewTemplates.Name = "gridViewTemplates";
            this.gridViewTemplates.OptionsFilter.AllowColumnMRUFilterList = false;
            this.gridViewTemplates.OptionsFilter.AllowFilterEditor = false;
            this.gridViewTemplates.OptionsFilter.AllowMRUFilterList = false;
            this.gridViewTemplates.OptionsMenu.EnableColumnMenu = false;
            this.gridViewTemplates.OptionsMenu.EnableFooterMenu = false;
            this.gridViewTemplates.OptionsMenu.EnableGroupPanelMenu = false;
            this.gridViewTemplates.OptionsView.ShowGroupPanel = false;
            this.gridViewTemplates.OptionsView.ShowIndicator = false;
            this.gridViewTemplates.PaintStyleName = "Office2003";
            this.gridViewTemplates.RowHeight = 32;
            // 
            // columnTZML_DrawingNo
            // 
            this.columnTZML_DrawingNo.Caption = "图号/未用";
            this.columnTZML_DrawingNo.FieldName = "DRAWING_NO";
            this.columnTZML_DrawingNo.Name = "columnTZML_DrawingNo";
            this.columnTZML_DrawingNo.OptionsColumn.AllowEdit = false;
            this.columnTZML_DrawingNo.OptionsFilter.AllowAutoFilter = false;
            this.columnTZML_DrawingNo.OptionsFilter.AllowFilter = false;
            this.columnTZML_DrawingNo.Visible = true;
            this.columnTZML_DrawingNo.VisibleIndex = 0;
            this.columnTZML_DrawingNo.Width = 110;
            // 
            // columnTZML_SheetName
            // 
            this.columnTZML_SheetName.Caption = "图纸名称";
            this.columnTZML_SheetName.FieldName = "SHEET_NAME";
            this.columnTZML_SheetName.Name = "columnTZML_SheetName";
            this.columnTZML_SheetName.OptionsFilter.AllowAutoFilter = false;
            this.columnTZML_SheetName.OptionsFilter.AllowFilter = false;
            this.columnTZML_SheetName.Visible = true;
            this.columnTZML_SheetName.VisibleIndex = 1;
            this.columnTZML_SheetName.Width = 639;
            // 
            // panelButtons
            // 
            this.panelButtons.Controls.Add(this.comboBoxDocVersion);
            this.panelButtons.Controls.Add(this.label2);
            this.panelButtons.Controls.Add(this.buttonBack);
            this.panelButtons.Controls.Add(this.buttonSetDir);
            this.panelButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelButtons.Location = new System.Drawing.Point(0, 554);
            this.panelButtons.Margin = new System.Windows.Forms.Padding(4);
            this.panelButtons.Name = "panelButtons";
            this.panelButtons.Size = new System.Drawing.Size(1102, 50);
            this.panelButtons.TabIndex = 14;
            // 
            // comboBoxDocVersion
            // 
            this.comboBoxDocVersion.FormattingEnabled = true;
            this.comboBoxDocVersion.ImeMode = System.Windows.Forms.ImeMode.On;
            this.comboBoxDocVersion.Items.AddRange(new object[] {
            "1",
            "2",
            "3",
            "4",
            "5",
            "6",
            "7",
            "8",
            "9",
            "10",
            "11",
            "12",
            "13",
            "14",
            "15",
            "16"});
            this.comboBoxDocVersion.Location = new System.Drawing.Point(250, 8);
            this.comboBoxDocVersion.Margin = new System.Windows.Forms.Padding(4);
            this.comboBoxDocVersion.Name = "comboBoxDocVersion";
            this.comboBoxDocVersion.Size = new System.Drawing.Size(200, 26);
            this.comboBoxDocVersion.TabIndex = 7;
            this.comboBoxDocVersion.Text = "1";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.ImeMode = System.Windows.Forms.ImeMode.On;
            this.label2.Location = new System.Drawing.Point(70, 14);
            this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(170, 18);
            this.label2.TabIndex = 6;
            this.label2.Text = "高度:";
            // 
            // FrmCreateDwgDirectory
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1191, 856);
            this.Controls.Add(this.dwgInfoGroupBox);
            this.Controls.Add(this.gbxSelectDwg);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.ImeMode = System.Windows.Forms.ImeMode.On;
            this.Margin = new System.Windows.Forms.Padding(6);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmCreateDwgDirectory";
            this.Padding = new System.Windows.Forms.Padding(4);
            this.Text = "图纸目录创建...";
            this.gbxSelectDwg.ResumeLayout(false);
            this.legandPan.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.gbxSelectedFiles.ResumeLayout(false);
            this.panel6.ResumeLayout(false);
            this.panel6.PerformLayout();
            this.panel5.ResumeLayout(false);
            this.panel5.PerformLayout();
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            this.panel7.ResumeLayout(false);
            this.panel7.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.dwgInfoGroupBox.ResumeLayout(false);
            this.gbxTZML.ResumeLayout(false);
            this.gbxTZML.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridControlDwgs)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewDwgs)).EndInit();
            this.toolStripTemplates.ResumeLayout(false);
            this.toolStripTemplates.PerformLayout();
            this.gbxTemplates.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridControlTemplates)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewTemplates)).EndInit();
            this.panelButtons.ResumeLayout(false);
            this.panelButtons.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
