namespace SYNEVAN.FenraDex.Forms
{
    partial class FrmCreateBlock
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmCreateBlock));
            this.tsv_Template = new System.Windows.Forms.TreeView();
            this.panelMain = new System.Windows.Forms.Panel();
            this.grpUseDefine = new DevExpress.XtraEditors.GroupControl();
            this.gridControl1 = new DevExpress.XtraGrid.GridControl();
            this.contextMenuGrid = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuItemClearValue = new System.Windows.Forms.ToolStripMenuItem();
            this.dataGridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.Col_gridColumnBlockName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.col_UseDefine = new DevExpress.XtraGrid.Columns.GridColumn();
            this.col_CtrlDefine = new DevExpress.XtraGrid.Columns.GridColumn();
            this.col_SpaceHeight = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn4 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn5 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumnAlignment = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn6 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn8 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn7 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn9 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemTextEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.gridColumn11 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemComboBox1 = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.gridColumn13 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn12 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn2 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn3 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn10 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemComboBox2 = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.grpBlockInfo = new DevExpress.XtraEditors.GroupControl();
            this.txtParentFileName = new System.Windows.Forms.TextBox();
            this.txtConfig = new System.Windows.Forms.TextBox();
            this.txtParentBlockTitle = new System.Windows.Forms.TextBox();
            this.numOffsetY = new System.Windows.Forms.NumericUpDown();
            this.txtParentBlockName = new System.Windows.Forms.TextBox();
            this.numOffsetX = new System.Windows.Forms.NumericUpDown();
            this.cmbAddWidthFontName = new System.Windows.Forms.ComboBox();
            this.btnSelectBlock = new System.Windows.Forms.Button();
            this.btnSelectWidth = new System.Windows.Forms.Button();
            this.btnSelectHeight = new System.Windows.Forms.Button();
            this.btnSelectCADDocument = new System.Windows.Forms.Button();
            this.UpDown_FontHeight = new System.Windows.Forms.NumericUpDown();
            this.UpDown_AddWidth = new System.Windows.Forms.NumericUpDown();
            this.UpDown_AddHeight = new System.Windows.Forms.NumericUpDown();
            this.cmbLibaryType = new System.Windows.Forms.ComboBox();
            this.cmbProductType = new System.Windows.Forms.ComboBox();
            this.cmbProductLine = new System.Windows.Forms.ComboBox();
            this.cmbTextHeight = new System.Windows.Forms.ComboBox();
            this.cmbProductCorp = new System.Windows.Forms.ComboBox();
            this.txtBlockLocation = new System.Windows.Forms.TextBox();
            this.txtZPDZ = new System.Windows.Forms.TextBox();
            this.txtSPJ = new System.Windows.Forms.TextBox();
            this.txtNCBranch = new System.Windows.Forms.TextBox();
            this.txtBlockTitle = new System.Windows.Forms.TextBox();
            this.txtBlockName = new System.Windows.Forms.TextBox();
            this.txtBlockWidth = new System.Windows.Forms.TextBox();
            this.txtBlockHeight = new System.Windows.Forms.TextBox();
            this.txtCADFileName = new System.Windows.Forms.TextBox();
            this.lblConfig = new System.Windows.Forms.Label();
            this.lblLibaryType = new System.Windows.Forms.Label();
            this.lblProductType = new System.Windows.Forms.Label();
            this.lblProductCorp = new System.Windows.Forms.Label();
            this.lblBlockTitle = new System.Windows.Forms.Label();
            this.lblNCBranch = new System.Windows.Forms.Label();
            this.lblSPJ = new System.Windows.Forms.Label();
            this.lblParentBlockName = new System.Windows.Forms.Label();
            this.lblParentBlockTitle = new System.Windows.Forms.Label();
            this.lblTextHeight = new System.Windows.Forms.Label();
            this.lblBlockLocation = new System.Windows.Forms.Label();
            this.lblZPDZ = new System.Windows.Forms.Label();
            this.lblProductLine = new System.Windows.Forms.Label();
            this.lblBlockName = new System.Windows.Forms.Label();
            this.lblCADFileName = new System.Windows.Forms.Label();
            this.lblOffsetX = new System.Windows.Forms.Label();
            this.lblParentFileName = new System.Windows.Forms.Label();
            this.lblOffsetY = new System.Windows.Forms.Label();
            this.lblFontName = new System.Windows.Forms.Label();
            this.lblFontHeight = new System.Windows.Forms.Label();
            this.lblAddWidth = new System.Windows.Forms.Label();
            this.lblBlockWidth = new System.Windows.Forms.Label();
            this.lblAddHeight = new System.Windows.Forms.Label();
            this.lblBlockHeight = new System.Windows.Forms.Label();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.tsbSave = new System.Windows.Forms.ToolStripButton();
            this.tsbReload = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbAddBlock = new System.Windows.Forms.ToolStripButton();
            this.tsbOpenTemplate = new System.Windows.Forms.ToolStripButton();
            this.tsbDelete = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbAddRow = new System.Windows.Forms.ToolStripButton();
            this.tsbDeleteRow = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbEditTemplit = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbAddLength = new System.Windows.Forms.ToolStripButton();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.MoveUpMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.MoveDownMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.panelMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grpUseDefine)).BeginInit();
            this.grpUseDefine.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).BeginInit();
            this.contextMenuGrid.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpBlockInfo)).BeginInit();
            this.grpBlockInfo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numOffsetY)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numOffsetX)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.UpDown_FontHeight)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.UpDown_AddWidth)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.UpDown_AddHeight)).BeginInit();
            this.toolStrip1.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tsv_Template
            // 
            this.tsv_Template.Dock = System.Windows.Forms.DockStyle.Left;
            this.tsv_Template.ImeMode = System.Windows.Forms.ImeMode.On;
            this.tsv_Template.Location = new System.Drawing.Point(4, 4);
            this.tsv_Template.Margin = new System.Windows.Forms.Padding(4);
            this.tsv_Template.Name = "tsv_Template";
            this.tsv_Template.Size = new System.Drawing.Size(268, 1036);
            this.tsv_Template.TabIndex = 0;
            // 
            // panelMain
            // 
            this.panelMain.Controls.Add(this.grpUseDefine);
            this.panelMain.Controls.Add(this.grpBlockInfo);
            this.panelMain.Controls.Add(this.toolStrip1);
            this.panelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelMain.ImeMode = System.Windows.Forms.ImeMode.On;
            this.panelMain.Location = new System.Drawing.Point(276, 4);
            this.panelMain.Margin = new System.Windows.Forms.Padding(4);
            this.panelMain.Name = "panelMain";
            this.panelMain.Size = new System.Drawing.Size(1301, 1036);
            this.panelMain.TabIndex = 4;
            // 
            // grpUseDefine
            // 
            this.grpUseDefine.Controls.Add(this.gridControl1);
            this.grpUseDefine.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grpUseDefine.ImeMode = System.Windows.Forms.ImeMode.On;
            this.grpUseDefine.Location = new System.Drawing.Point(0, 395);
            this.grpUseDefine.Margin = new System.Windows.Forms.Padding(4);
            this.grpUseDefine.Name = "grpUseDefine";
            this.grpUseDefine.Size = new System.Drawing.Size(1301, 641);
            this.grpUseDefine.TabIndex = 3;
            this.grpUseDefine.Text = "块参数";
            // 
            // gridControl1
            // 
            this.gridControl1.ContextMenuStrip = this.contextMenuGrid;
            this.gridControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridControl1.EmbeddedNavigator.ImeMode = System.Windows.Forms.ImeMode.On;
            this.gridControl1.EmbeddedNavigator.Margin = new System.Windows.Forms.Padding(4);
            this.gridControl1.EmbeddedNavigator.Name = "";
            this.gridControl1.ImeMode = System.Windows.Forms.ImeMode.On;
            this.gridControl1.Location = new System.Drawing.Point(2, 28);
            this.gridControl1.MainView = this.dataGridView1;
            this.gridControl1.Margin = new System.Windows.Forms.Padding(4);
            this.gridControl1.Name = "gridControl1";
            this.gridControl1.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemTextEdit1,
            this.repositoryItemComboBox1,
            this.repositoryItemComboBox2});
            this.gridControl1.Size = new System.Drawing.Size(1297, 611);
            this.gridControl1.TabIndex = 1;
            this.gridControl1.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.dataGridView1});
            // 
            // contextMenuGrid
            // 
            this.contextMenuGrid.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.contextMenuGrid.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuItemClearValue});
            this.contextMenuGrid.Name = "contextMenuGrid";
            this.contextMenuGrid.Size = new System.Drawing.Size(117, 34);
            this.contextMenuGrid.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuGrid_Opening);
            // 
            // mnuItemClearValue
            // 
            this.mnuItemClearValue.Name = "mnuItemClearValue";
            this.mnuItemClearValue.Size = new System.Drawing.Size(116, 30);
            this.mnuItemClearValue.Text = "清除";
            this.mnuItemClearValue.Click += new System.EventHandler(this.mnuItemClearValue_Click);
            // 
            // dataGridView1
            // 
            this.dataGridView1.Appearance.Empty.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.dataGridView1.Appearance.Empty.Options.UseBackColor = true;
            this.dataGridView1.Appearance.FooterPanel.Options.UseTextOptions = true;
            this.dataGridView1.Appearance.FooterPanel.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.dataGridView1.Appearance.HeaderPanel.BackColor = System.Drawing.SystemColors.Control;
            this.dataGridView1.Appearance.HeaderPanel.BackColor2 = System.Drawing.SystemColors.ControlLight;
            this.dataGridView1.Appearance.HeaderPanel.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this.dataGridView1.Appearance.HeaderPanel.Options.UseBackColor = true;
            this.dataGridView1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Flat;
            this.dataGridView1.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.Col_gridColumnBlockName,
            this.col_UseDefine,
            this.col_CtrlDefine,
            this.col_SpaceHeight,
            this.gridColumn1,
            this.gridColumn4,
            this.gridColumn5,
            this.gridColumnAlignment,
            this.gridColumn6,
            this.gridColumn8,
            this.gridColumn7,
            this.gridColumn9,
            this.gridColumn11,
            this.gridColumn13,
            this.gridColumn12,
            this.gridColumn2,
            this.gridColumn3,
            this.gridColumn10});
            this.dataGridView1.GridControl = this.gridControl1;
            this.dataGridView1.GroupRowHeight = 32;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.OptionsBehavior.Editable = false;
            this.dataGridView1.OptionsFilter.AllowColumnMRUFilterList = false;
            this.dataGridView1.OptionsFilter.AllowFilterEditor = false;
            this.dataGridView1.OptionsFilter.AllowMRUFilterList = false;
            this.dataGridView1.OptionsMenu.EnableColumnMenu = false;
            this.dataGridView1.OptionsMenu.EnableFooterMenu = false;
            this.dataGridView1.OptionsMenu.EnableGroupPanelMenu = false;
            this.dataGridView1.OptionsView.ColumnAutoWidth = false;
            this.dataGridView1.OptionsView.ShowGroupPanel = false;
            this.dataGridView1.OptionsView.ShowIndicator = false;
            this.dataGridView1.PaintStyleName = "Flat";
            this.dataGridView1.RowHeight = 32;
            this.dataGridView1.DoubleClick += new System.EventHandler(this.dataGridView1_DoubleClick);
            // 
            // Col_gridColumnBlockName
            // 
            this.Col_gridColumnBlockName.Caption = "块名称";
            this.Col_gridColumnBlockName.FieldName = "useBlockName";
            this.Col_gridColumnBlockName.Fixed = DevExpress.XtraGrid.Columns.FixedStyle.Left;
            this.Col_gridColumnBlockName.Name = "Col_gridColumnBlockName";
            this.Col_gridColumnBlockName.OptionsFilter.AllowAutoFilter = false;
            this.Col_gridColumnBlockName.OptionsFilter.AllowFilter = false;
            this.Col_gridColumnBlockName.Visible = true;
            this.Col_gridColumnBlockName.VisibleIndex = 0;
            this.Col_gridColumnBlockName.Width = 150;
            // 
            // col_UseDefine
            // 
            this.col_UseDefine.Caption = "使用区域";
            this.col_UseDefine.FieldName = "useDefine";
            this.col_UseDefine.Name = "col_UseDefine";
            this.col_UseDefine.OptionsColumn.AllowEdit = false;
            this.col_UseDefine.OptionsFilter.AllowAutoFilter = false;
            this.col_UseDefine.OptionsFilter.AllowFilter = false;
            this.col_UseDefine.Visible = true;
            this.col_UseDefine.VisibleIndex = 1;
            this.col_UseDefine.Width = 100;
            // 
            // col_CtrlDefine
            // 
            this.col_CtrlDefine.Caption = "控制区域";
            this.col_CtrlDefine.FieldName = "ctrlDefine";
            this.col_CtrlDefine.Name = "col_CtrlDefine";
            this.col_CtrlDefine.OptionsColumn.AllowEdit = false;
            this.col_CtrlDefine.OptionsFilter.AllowAutoFilter = false;
            this.col_CtrlDefine.OptionsFilter.AllowFilter = false;
            this.col_CtrlDefine.Visible = true;
            this.col_CtrlDefine.VisibleIndex = 2;
            this.col_CtrlDefine.Width = 100;
            // 
            // col_SpaceHeight
            // 
            this.col_SpaceHeight.Caption = "间距区域";
            this.col_SpaceHeight.FieldName = "spaceHeight";
            this.col_SpaceHeight.Name = "col_SpaceHeight";
            this.col_SpaceHeight.OptionsColumn.AllowEdit = false;
            this.col_SpaceHeight.OptionsFilter.AllowAutoFilter = false;
            this.col_SpaceHeight.OptionsFilter.AllowFilter = false;
            this.col_SpaceHeight.Visible = true;
            this.col_SpaceHeight.VisibleIndex = 3;
            this.col_SpaceHeight.Width = 100;
            // 
            // gridColumn1
            // 
            this.gridColumn1.AppearanceCell.Options.UseTextOptions = true;
            this.gridColumn1.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gridColumn1.Caption = "类型";
            this.gridColumn1.FieldName = "useType";
            this.gridColumn1.Name = "gridColumn1";
            this.gridColumn1.OptionsFilter.AllowAutoFilter = false;
            this.gridColumn1.OptionsFilter.AllowFilter = false;
            this.gridColumn1.Visible = true;
            this.gridColumn1.VisibleIndex = 4;
            this.gridColumn1.Width = 100;
            // 
            // gridColumn4
            // 
            this.gridColumn4.Caption = "控制";
            this.gridColumn4.FieldName = "useCtrlFlagShow";
            this.gridColumn4.Name = "gridColumn4";
            this.gridColumn4.OptionsFilter.AllowAutoFilter = false;
            this.gridColumn4.OptionsFilter.AllowFilter = false;
            this.gridColumn4.Visible = true;
            this.gridColumn4.VisibleIndex = 5;
            this.gridColumn4.Width = 80;
            // 
            // gridColumn5
            // 
            this.gridColumn5.Caption = "定位";
            this.gridColumn5.FieldName = "useLocatFlagShow";
            this.gridColumn5.Name = "gridColumn5";
            this.gridColumn5.OptionsFilter.AllowAutoFilter = false;
            this.gridColumn5.OptionsFilter.AllowFilter = false;
            this.gridColumn5.Visible = true;
            this.gridColumn5.VisibleIndex = 6;
            this.gridColumn5.Width = 80;
            // 
            // gridColumnAlignment
            // 
            this.gridColumnAlignment.Caption = "对齐";
            this.gridColumnAlignment.FieldName = "ctrlAlignmentShow";
            this.gridColumnAlignment.Name = "gridColumnAlignment";
            this.gridColumnAlignment.OptionsFilter.AllowAutoFilter = false;
            this.gridColumnAlignment.OptionsFilter.AllowFilter = false;
            this.gridColumnAlignment.Visible = true;
            this.gridColumnAlignment.VisibleIndex = 7;
            this.gridColumnAlignment.Width = 80;
            // 
            // gridColumn6
            // 
            this.gridColumn6.Caption = "文本";
            this.gridColumn6.FieldName = "ctrlText";
            this.gridColumn6.Name = "gridColumn6";
            this.gridColumn6.OptionsFilter.AllowAutoFilter = false;
            this.gridColumn6.OptionsFilter.AllowFilter = false;
            this.gridColumn6.Visible = true;
            this.gridColumn6.VisibleIndex = 8;
            this.gridColumn6.Width = 100;
            // 
            // gridColumn8
            // 
            this.gridColumn8.Caption = "标题";
            this.gridColumn8.FieldName = "useBlockTitle";
            this.gridColumn8.Name = "gridColumn8";
            this.gridColumn8.OptionsFilter.AllowAutoFilter = false;
            this.gridColumn8.OptionsFilter.AllowFilter = false;
            this.gridColumn8.Visible = true;
            this.gridColumn8.VisibleIndex = 9;
            this.gridColumn8.Width = 80;
            // 
            // gridColumn7
            // 
            this.gridColumn7.Caption = "角度";
            this.gridColumn7.FieldName = "ctrlAngle";
            this.gridColumn7.Name = "gridColumn7";
            this.gridColumn7.OptionsFilter.AllowAutoFilter = false;
            this.gridColumn7.OptionsFilter.AllowFilter = false;
            this.gridColumn7.Visible = true;
            this.gridColumn7.VisibleIndex = 10;
            this.gridColumn7.Width = 100;
            // 
            // gridColumn9
            // 
            this.gridColumn9.Caption = "高度";
            this.gridColumn9.ColumnEdit = this.repositoryItemTextEdit1;
            this.gridColumn9.FieldName = "ctrlHeight";
            this.gridColumn9.Name = "gridColumn9";
            this.gridColumn9.OptionsFilter.AllowAutoFilter = false;
            this.gridColumn9.OptionsFilter.AllowFilter = false;
            this.gridColumn9.Visible = true;
            this.gridColumn9.VisibleIndex = 11;
            this.gridColumn9.Width = 80;
            // 
            // repositoryItemTextEdit1
            // 
            this.repositoryItemTextEdit1.AutoHeight = false;
            this.repositoryItemTextEdit1.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.repositoryItemTextEdit1.Name = "repositoryItemTextEdit1";
            // 
            // gridColumn11
            // 
            this.gridColumn11.Caption = "字体";
            this.gridColumn11.ColumnEdit = this.repositoryItemComboBox1;
            this.gridColumn11.FieldName = "ctrlFontName";
            this.gridColumn11.Name = "gridColumn11";
            this.gridColumn11.OptionsFilter.AllowAutoFilter = false;
            this.gridColumn11.OptionsFilter.AllowFilter = false;
            this.gridColumn11.Visible = true;
            this.gridColumn11.VisibleIndex = 12;
            this.gridColumn11.Width = 90;
            // 
            // repositoryItemComboBox1
            // 
            this.repositoryItemComboBox1.AutoHeight = false;
            this.repositoryItemComboBox1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemComboBox1.Items.AddRange(new object[] {
            "宋体",
            "黑体"});
            this.repositoryItemComboBox1.Name = "repositoryItemComboBox1";
            // 
            // gridColumn13
            // 
            this.gridColumn13.Caption = "随加宽移动";
            this.gridColumn13.FieldName = "moveWithAddWidthBlockShow";
            this.gridColumn13.Name = "gridColumn13";
            this.gridColumn13.OptionsFilter.AllowAutoFilter = false;
            this.gridColumn13.OptionsFilter.AllowFilter = false;
            this.gridColumn13.Visible = true;
            this.gridColumn13.VisibleIndex = 13;
            this.gridColumn13.Width = 100;
            // 
            // gridColumn12
            // 
            this.gridColumn12.Caption = "定位块";
            this.gridColumn12.FieldName = "useLocatBlockRefID";
            this.gridColumn12.Name = "gridColumn12";
            this.gridColumn12.OptionsColumn.AllowEdit = false;
            this.gridColumn12.OptionsFilter.AllowAutoFilter = false;
            this.gridColumn12.OptionsFilter.AllowFilter = false;
            this.gridColumn12.Visible = true;
            this.gridColumn12.VisibleIndex = 14;
            this.gridColumn12.Width = 80;
            // 
            // gridColumn2
            // 
            this.gridColumn2.Caption = "样式";
            this.gridColumn2.FieldName = "style";
            this.gridColumn2.Name = "gridColumn2";
            this.gridColumn2.OptionsFilter.AllowAutoFilter = false;
            this.gridColumn2.OptionsFilter.AllowFilter = false;
            this.gridColumn2.Visible = true;
            this.gridColumn2.VisibleIndex = 15;
            this.gridColumn2.Width = 100;
            // 
            // gridColumn3
            // 
            this.gridColumn3.Caption = "过滤样式";
            this.gridColumn3.FieldName = "bigStyle";
            this.gridColumn3.Name = "gridColumn3";
            this.gridColumn3.OptionsFilter.AllowAutoFilter = false;
            this.gridColumn3.OptionsFilter.AllowFilter = false;
            this.gridColumn3.Visible = true;
            this.gridColumn3.VisibleIndex = 16;
            this.gridColumn3.Width = 90;
            // 
            // gridColumn10
            // 
            this.gridColumn10.Caption = "引用方式";
            this.gridColumn10.ColumnEdit = this.repositoryItemComboBox2;
            this.gridColumn10.FieldName = "useRefMode";
            this.gridColumn10.Name = "gridColumn10";
            this.gridColumn10.OptionsFilter.AllowAutoFilter = false;
            this.gridColumn10.OptionsFilter.AllowFilter = false;
            this.gridColumn10.Width = 90;
            // 
            // repositoryItemComboBox2
            // 
            this.repositoryItemComboBox2.AutoHeight = false;
            this.repositoryItemComboBox2.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemComboBox2.Items.AddRange(new object[] {
            "",
            "1",
            "2",
            "3"});
            this.repositoryItemComboBox2.Name = "repositoryItemComboBox2";
            this.repositoryItemComboBox2.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            // 
            // grpBlockInfo
            // 
            this.grpBlockInfo.Controls.Add(this.txtParentFileName);
            this.grpBlockInfo.Controls.Add(this.txtConfig);
            this.grpBlockInfo.Controls.Add(this.txtParentBlockTitle);
            this.grpBlockInfo.Controls.Add(this.numOffsetY);
            this.grpBlockInfo.Controls.Add(this.txtParentBlockName);
            this.grpBlockInfo.Controls.Add(this.numOffsetX);
            this.grpBlockInfo.Controls.Add(this.cmbAddWidthFontName);
            this.grpBlockInfo.Controls.Add(this.btnSelectBlock);
            this.grpBlockInfo.Controls.Add(this.btnSelectWidth);
            this.grpBlockInfo.Controls.Add(this.btnSelectHeight);
            this.grpBlockInfo.Controls.Add(this.btnSelectCADDocument);
            this.grpBlockInfo.Controls.Add(this.UpDown_FontHeight);
            this.grpBlockInfo.Controls.Add(this.UpDown_AddWidth);
            this.grpBlockInfo.Controls.Add(this.UpDown_AddHeight);
            this.grpBlockInfo.Controls.Add(this.cmbLibaryType);
            this.grpBlockInfo.Controls.Add(this.cmbProductType);
            this.grpBlockInfo.Controls.Add(this.cmbProductLine);
            this.grpBlockInfo.Controls.Add(this.cmbTextHeight);
            this.grpBlockInfo.Controls.Add(this.cmbProductCorp);
            this.grpBlockInfo.Controls.Add(this.txtBlockLocation);
            this.grpBlockInfo.Controls.Add(this.txtZPDZ);
            this.grpBlockInfo.Controls.Add(this.txtSPJ);
            this.grpBlockInfo.Controls.Add(this.txtNCBranch);
            this.grpBlockInfo.Controls.Add(this.txtBlockTitle);
            this.grpBlockInfo.Controls.Add(this.txtBlockName);
            this.grpBlockInfo.Controls.Add(this.txtBlockWidth);
            this.grpBlockInfo.Controls.Add(this.txtBlockHeight);
            this.grpBlockInfo.Controls.Add(this.txtCADFileName);
            this.grpBlockInfo.Controls.Add(this.lblConfig);
            this.grpBlockInfo.Controls.Add(this.lblLibaryType);
            this.grpBlockInfo.Controls.Add(this.lblProductType);
            this.grpBlockInfo.Controls.Add(this.lblProductCorp);
            this.grpBlockInfo.Controls.Add(this.lblBlockTitle);
            this.grpBlockInfo.Controls.Add(this.lblNCBranch);
            this.grpBlockInfo.Controls.Add(this.lblSPJ);
            this.grpBlockInfo.Controls.Add(this.lblParentBlockName);
            this.grpBlockInfo.Controls.Add(this.lblParentBlockTitle);
            this.grpBlockInfo.Controls.Add(this.lblTextHeight);
            this.grpBlockInfo.Controls.Add(this.lblBlockLocation);
            this.grpBlockInfo.Controls.Add(this.lblZPDZ);
            this.grpBlockInfo.Controls.Add(this.lblProductLine);
            this.grpBlockInfo.Controls.Add(this.lblBlockName);
            this.grpBlockInfo.Controls.Add(this.lblCADFileName);
            this.grpBlockInfo.Controls.Add(this.lblOffsetX);
            this.grpBlockInfo.Controls.Add(this.lblParentFileName);
            this.grpBlockInfo.Controls.Add(this.lblOffsetY);
            this.grpBlockInfo.Controls.Add(this.lblFontName);
            this.grpBlockInfo.Controls.Add(this.lblFontHeight);
            this.grpBlockInfo.Controls.Add(this.lblAddWidth);
            this.grpBlockInfo.Controls.Add(this.lblBlockWidth);
            this.grpBlockInfo.Controls.Add(this.lblAddHeight);
            this.grpBlockInfo.Controls.Add(this.lblBlockHeight);
            this.grpBlockInfo.Dock = System.Windows.Forms.DockStyle.Top;
            this.grpBlockInfo.ImeMode = System.Windows.Forms.ImeMode.On;
            this.grpBlockInfo.Location = new System.Drawing.Point(0, 33);
            this.grpBlockInfo.Margin = new System.Windows.Forms.Padding(4);
            this.grpBlockInfo.Name = "grpBlockInfo";
            this.grpBlockInfo.Size = new System.Drawing.Size(1301, 362);
            this.grpBlockInfo.TabIndex = 0;
            this.grpBlockInfo.Text = "块信息";
            // 
            // txtParentFileName
            // 
            this.txtParentFileName.Enabled = false;
            this.txtParentFileName.ImeMode = System.Windows.Forms.ImeMode.On;
            this.txtParentFileName.Location = new System.Drawing.Point(1018, 313);
            this.txtParentFileName.Margin = new System.Windows.Forms.Padding(4);
            this.txtParentFileName.Name = "txtParentFileName";
            this.txtParentFileName.Size = new System.Drawing.Size(270, 28);
            this.txtParentFileName.TabIndex = 33;
            // 
            // txtConfig
            // 
            this.txtConfig.Enabled = false;
            this.txtConfig.ImeMode = System.Windows.Forms.ImeMode.On;
            this.txtConfig.Location = new System.Drawing.Point(134, 270);
            this.txtConfig.Margin = new System.Windows.Forms.Padding(4);
            this.txtConfig.Name = "txtConfig";
            this.txtConfig.Size = new System.Drawing.Size(268, 28);
            this.txtConfig.TabIndex = 27;
            // 
            // txtParentBlockTitle
            // 
            this.txtParentBlockTitle.Enabled = false;
            this.txtParentBlockTitle.ImeMode = System.Windows.Forms.ImeMode.On;
            this.txtParentBlockTitle.Location = new System.Drawing.Point(576, 311);
            this.txtParentBlockTitle.Margin = new System.Windows.Forms.Padding(4);
            this.txtParentBlockTitle.Name = "txtParentBlockTitle";
            this.txtParentBlockTitle.Size = new System.Drawing.Size(270, 28);
            this.txtParentBlockTitle.TabIndex = 31;
            // 
            // numOffsetY
            // 
            this.numOffsetY.Enabled = false;
            this.numOffsetY.ImeMode = System.Windows.Forms.ImeMode.On;
            this.numOffsetY.Location = new System.Drawing.Point(1020, 274);
            this.numOffsetY.Margin = new System.Windows.Forms.Padding(4);
            this.numOffsetY.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numOffsetY.Minimum = new decimal(new int[] {
            1000,
            0,
            0,
            -2147483648});
            this.numOffsetY.Name = "numOffsetY";
            this.numOffsetY.Size = new System.Drawing.Size(270, 28);
            this.numOffsetY.TabIndex = 25;
            // 
            // txtParentBlockName
            // 
            this.txtParentBlockName.Enabled = false;
            this.txtParentBlockName.ImeMode = System.Windows.Forms.ImeMode.On;
            this.txtParentBlockName.Location = new System.Drawing.Point(134, 309);
            this.txtParentBlockName.Margin = new System.Windows.Forms.Padding(4);
            this.txtParentBlockName.Name = "txtParentBlockName";
            this.txtParentBlockName.Size = new System.Drawing.Size(270, 28);
            this.txtParentBlockName.TabIndex = 29;
            // 
            // numOffsetX
            // 
            this.numOffsetX.Enabled = false;
            this.numOffsetX.ImeMode = System.Windows.Forms.ImeMode.On;
            this.numOffsetX.Location = new System.Drawing.Point(578, 272);
            this.numOffsetX.Margin = new System.Windows.Forms.Padding(4);
            this.numOffsetX.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numOffsetX.Minimum = new decimal(new int[] {
            1000,
            0,
            0,
            -2147483648});
            this.numOffsetX.Name = "numOffsetX";
            this.numOffsetX.Size = new System.Drawing.Size(270, 28);
            this.numOffsetX.TabIndex = 23;
            // 
            // cmbAddWidthFontName
            // 
            this.cmbAddWidthFontName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbAddWidthFontName.Enabled = false;
            this.cmbAddWidthFontName.FormattingEnabled = true;
            this.cmbAddWidthFontName.ImeMode = System.Windows.Forms.ImeMode.On;
            this.cmbAddWidthFontName.Location = new System.Drawing.Point(1017, 198);
            this.cmbAddWidthFontName.Margin = new System.Windows.Forms.Padding(4);
            this.cmbAddWidthFontName.Name = "cmbAddWidthFontName";
            this.cmbAddWidthFontName.Size = new System.Drawing.Size(270, 26);
            this.cmbAddWidthFontName.TabIndex = 20;
            // 
            // btnSelectBlock
            // 
            this.btnSelectBlock.Enabled = false;
            this.btnSelectBlock.ImeMode = System.Windows.Forms.ImeMode.On;
            this.btnSelectBlock.Location = new System.Drawing.Point(801, 80);
            this.btnSelectBlock.Margin = new System.Windows.Forms.Padding(4);
            this.btnSelectBlock.Name = "btnSelectBlock";
            this.btnSelectBlock.Size = new System.Drawing.Size(46, 34);
            this.btnSelectBlock.TabIndex = 9;
            this.btnSelectBlock.Text = "...";
            this.btnSelectBlock.UseVisualStyleBackColor = true;
            this.btnSelectBlock.Click += new System.EventHandler(this.btnSelectBlock_Click);
            // 
            // btnSelectWidth
            // 
            this.btnSelectWidth.Enabled = false;
            this.btnSelectWidth.ImeMode = System.Windows.Forms.ImeMode.On;
            this.btnSelectWidth.Location = new System.Drawing.Point(1239, 118);
            this.btnSelectWidth.Margin = new System.Windows.Forms.Padding(4);
            this.btnSelectWidth.Name = "btnSelectWidth";
            this.btnSelectWidth.Size = new System.Drawing.Size(46, 34);
            this.btnSelectWidth.TabIndex = 18;
            this.btnSelectWidth.Text = "...";
            this.btnSelectWidth.UseVisualStyleBackColor = true;
            this.btnSelectWidth.Click += new System.EventHandler(this.btnSelectWidth_Click);
            // 
            // btnSelectHeight
            // 
            this.btnSelectHeight.Enabled = false;
            this.btnSelectHeight.ImeMode = System.Windows.Forms.ImeMode.On;
            this.btnSelectHeight.Location = new System.Drawing.Point(1239, 40);
            this.btnSelectHeight.Margin = new System.Windows.Forms.Padding(4);
            this.btnSelectHeight.Name = "btnSelectHeight";
            this.btnSelectHeight.Size = new System.Drawing.Size(46, 34);
            this.btnSelectHeight.TabIndex = 15;
            this.btnSelectHeight.Text = "...";
            this.btnSelectHeight.UseVisualStyleBackColor = true;
            this.btnSelectHeight.Click += new System.EventHandler(this.btn_AddWidth_DoubleClick);
            // 
            // btnSelectCADDocument
            // 
            this.btnSelectCADDocument.Enabled = false;
            this.btnSelectCADDocument.ImeMode = System.Windows.Forms.ImeMode.On;
            this.btnSelectCADDocument.Location = new System.Drawing.Point(801, 40);
            this.btnSelectCADDocument.Margin = new System.Windows.Forms.Padding(4);
            this.btnSelectCADDocument.Name = "btnSelectCADDocument";
            this.btnSelectCADDocument.Size = new System.Drawing.Size(46, 34);
            this.btnSelectCADDocument.TabIndex = 7;
            this.btnSelectCADDocument.Text = "...";
            this.btnSelectCADDocument.UseVisualStyleBackColor = true;
            this.btnSelectCADDocument.Click += new System.EventHandler(this.tsbUploadDocument_Click);
            // 
            // UpDown_FontHeight
            // 
            this.UpDown_FontHeight.Enabled = false;
            this.UpDown_FontHeight.ImeMode = System.Windows.Forms.ImeMode.On;
            this.UpDown_FontHeight.Location = new System.Drawing.Point(1018, 235);
            this.UpDown_FontHeight.Margin = new System.Windows.Forms.Padding(4);
            this.UpDown_FontHeight.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.UpDown_FontHeight.Name = "UpDown_FontHeight";
            this.UpDown_FontHeight.Size = new System.Drawing.Size(270, 28);
            this.UpDown_FontHeight.TabIndex = 21;
            this.UpDown_FontHeight.Value = new decimal(new int[] {
            14,
            0,
            0,
            0});
            // 
            // UpDown_AddWidth
            // 
            this.UpDown_AddWidth.Enabled = false;
            this.UpDown_AddWidth.ImeMode = System.Windows.Forms.ImeMode.On;
            this.UpDown_AddWidth.Location = new System.Drawing.Point(1017, 159);
            this.UpDown_AddWidth.Margin = new System.Windows.Forms.Padding(4);
            this.UpDown_AddWidth.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.UpDown_AddWidth.Name = "UpDown_AddWidth";
            this.UpDown_AddWidth.Size = new System.Drawing.Size(270, 28);
            this.UpDown_AddWidth.TabIndex = 19;
            // 
            // UpDown_AddHeight
            // 
            this.UpDown_AddHeight.Enabled = false;
            this.UpDown_AddHeight.ImeMode = System.Windows.Forms.ImeMode.On;
            this.UpDown_AddHeight.Location = new System.Drawing.Point(1017, 81);
            this.UpDown_AddHeight.Margin = new System.Windows.Forms.Padding(4);
            this.UpDown_AddHeight.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.UpDown_AddHeight.Name = "UpDown_AddHeight";
            this.UpDown_AddHeight.Size = new System.Drawing.Size(268, 28);
            this.UpDown_AddHeight.TabIndex = 16;
            // 
            // cmbLibaryType
            // 
            this.cmbLibaryType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbLibaryType.Enabled = false;
            this.cmbLibaryType.FormattingEnabled = true;
            this.cmbLibaryType.ImeMode = System.Windows.Forms.ImeMode.On;
            this.cmbLibaryType.Items.AddRange(new object[] {
            "普通块",
            "边框块",
            "内图块",
            "内框块",
            "一般图片块",
            "文本块",
            "主图纸块",
            "主图纸过滤块"});
            this.cmbLibaryType.Location = new System.Drawing.Point(132, 81);
            this.cmbLibaryType.Margin = new System.Windows.Forms.Padding(4);
            this.cmbLibaryType.Name = "cmbLibaryType";
            this.cmbLibaryType.Size = new System.Drawing.Size(270, 26);
            this.cmbLibaryType.TabIndex = 1;
            this.cmbLibaryType.SelectedIndexChanged += new System.EventHandler(this.cmbLibaryType_SelectedIndexChanged);
            // 
            // cmbProductType
            // 
            this.cmbProductType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbProductType.Enabled = false;
            this.cmbProductType.FormattingEnabled = true;
            this.cmbProductType.ImeMode = System.Windows.Forms.ImeMode.On;
            this.cmbProductType.Items.AddRange(new object[] {
            "默认",
            "签名"});
            this.cmbProductType.Location = new System.Drawing.Point(132, 118);
            this.cmbProductType.Margin = new System.Windows.Forms.Padding(4);
            this.cmbProductType.Name = "cmbProductType";
            this.cmbProductType.Size = new System.Drawing.Size(270, 26);
            this.cmbProductType.TabIndex = 2;
            // 
            // cmbProductLine
            // 
            this.cmbProductLine.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbProductLine.Enabled = false;
            this.cmbProductLine.FormattingEnabled = true;
            this.cmbProductLine.ImeMode = System.Windows.Forms.ImeMode.On;
            this.cmbProductLine.Items.AddRange(new object[] {
            "1",
            "2",
            "3",
            "4",
            "5"});
            this.cmbProductLine.Location = new System.Drawing.Point(578, 198);
            this.cmbProductLine.Margin = new System.Windows.Forms.Padding(4);
            this.cmbProductLine.Name = "cmbProductLine";
            this.cmbProductLine.Size = new System.Drawing.Size(268, 26);
            this.cmbProductLine.TabIndex = 12;
            // 
            // cmbTextHeight
            // 
            this.cmbTextHeight.Enabled = false;
            this.cmbTextHeight.FormattingEnabled = true;
            this.cmbTextHeight.ImeMode = System.Windows.Forms.ImeMode.On;
            this.cmbTextHeight.Items.AddRange(new object[] {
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
            "12"});
            this.cmbTextHeight.Location = new System.Drawing.Point(578, 235);
            this.cmbTextHeight.Margin = new System.Windows.Forms.Padding(4);
            this.cmbTextHeight.Name = "cmbTextHeight";
            this.cmbTextHeight.Size = new System.Drawing.Size(268, 26);
            this.cmbTextHeight.TabIndex = 13;
            this.cmbTextHeight.Text = "1";
            // 
            // cmbProductCorp
            // 
            this.cmbProductCorp.Enabled = false;
            this.cmbProductCorp.FormattingEnabled = true;
            this.cmbProductCorp.ImeMode = System.Windows.Forms.ImeMode.On;
            this.cmbProductCorp.Location = new System.Drawing.Point(132, 155);
            this.cmbProductCorp.Margin = new System.Windows.Forms.Padding(4);
            this.cmbProductCorp.Name = "cmbProductCorp";
            this.cmbProductCorp.Size = new System.Drawing.Size(270, 26);
            this.cmbProductCorp.TabIndex = 3;
            // 
            // txtBlockLocation
            // 
            this.txtBlockLocation.ImeMode = System.Windows.Forms.ImeMode.On;
            this.txtBlockLocation.Location = new System.Drawing.Point(578, 120);
            this.txtBlockLocation.Margin = new System.Windows.Forms.Padding(4);
            this.txtBlockLocation.Name = "txtBlockLocation";
            this.txtBlockLocation.ReadOnly = true;
            this.txtBlockLocation.Size = new System.Drawing.Size(268, 28);
            this.txtBlockLocation.TabIndex = 10;
            this.txtBlockLocation.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.ct_AddWidthSelectBlockTTWithLocation_MouseDoubleClick);
            // 
            // txtZPDZ
            // 
            this.txtZPDZ.ImeMode = System.Windows.Forms.ImeMode.On;
            this.txtZPDZ.Location = new System.Drawing.Point(578, 159);
            this.txtZPDZ.Margin = new System.Windows.Forms.Padding(4);
            this.txtZPDZ.Name = "txtZPDZ";
            this.txtZPDZ.ReadOnly = true;
            this.txtZPDZ.Size = new System.Drawing.Size(268, 28);
            this.txtZPDZ.TabIndex = 11;
            this.txtZPDZ.Text = ".";
            // 
            // txtSPJ
            // 
            this.txtSPJ.Enabled = false;
            this.txtSPJ.ImeMode = System.Windows.Forms.ImeMode.On;
            this.txtSPJ.Location = new System.Drawing.Point(132, 231);
            this.txtSPJ.Margin = new System.Windows.Forms.Padding(4);
            this.txtSPJ.Name = "txtSPJ";
            this.txtSPJ.Size = new System.Drawing.Size(268, 28);
            this.txtSPJ.TabIndex = 5;
            // 
            // txtNCBranch
            // 
            this.txtNCBranch.Enabled = false;
            this.txtNCBranch.ImeMode = System.Windows.Forms.ImeMode.On;
            this.txtNCBranch.Location = new System.Drawing.Point(130, 192);
            this.txtNCBranch.Margin = new System.Windows.Forms.Padding(4);
            this.txtNCBranch.Name = "txtNCBranch";
            this.txtNCBranch.Size = new System.Drawing.Size(270, 28);
            this.txtNCBranch.TabIndex = 4;
            // 
            // txtBlockTitle
            // 
            this.txtBlockTitle.ImeMode = System.Windows.Forms.ImeMode.On;
            this.txtBlockTitle.Location = new System.Drawing.Point(132, 42);
            this.txtBlockTitle.Margin = new System.Windows.Forms.Padding(4);
            this.txtBlockTitle.Name = "txtBlockTitle";
            this.txtBlockTitle.ReadOnly = true;
            this.txtBlockTitle.Size = new System.Drawing.Size(270, 28);
            this.txtBlockTitle.TabIndex = 0;
            // 
            // txtBlockName
            // 
            this.txtBlockName.ImeMode = System.Windows.Forms.ImeMode.On;
            this.txtBlockName.Location = new System.Drawing.Point(578, 81);
            this.txtBlockName.Margin = new System.Windows.Forms.Padding(4);
            this.txtBlockName.Name = "txtBlockName";
            this.txtBlockName.ReadOnly = true;
            this.txtBlockName.Size = new System.Drawing.Size(268, 28);
            this.txtBlockName.TabIndex = 8;
            // 
            // txtBlockWidth
            // 
            this.txtBlockWidth.ImeMode = System.Windows.Forms.ImeMode.On;
            this.txtBlockWidth.Location = new System.Drawing.Point(1017, 120);
            this.txtBlockWidth.Margin = new System.Windows.Forms.Padding(4);
            this.txtBlockWidth.Name = "txtBlockWidth";
            this.txtBlockWidth.ReadOnly = true;
            this.txtBlockWidth.Size = new System.Drawing.Size(266, 28);
            this.txtBlockWidth.TabIndex = 17;
            // 
            // txtBlockHeight
            // 
            this.txtBlockHeight.ImeMode = System.Windows.Forms.ImeMode.On;
            this.txtBlockHeight.Location = new System.Drawing.Point(1017, 42);
            this.txtBlockHeight.Margin = new System.Windows.Forms.Padding(4);
            this.txtBlockHeight.Name = "txtBlockHeight";
            this.txtBlockHeight.ReadOnly = true;
            this.txtBlockHeight.Size = new System.Drawing.Size(266, 28);
            this.txtBlockHeight.TabIndex = 14;
            // 
            // txtCADFileName
            // 
            this.txtCADFileName.ImeMode = System.Windows.Forms.ImeMode.On;
            this.txtCADFileName.Location = new System.Drawing.Point(578, 42);
            this.txtCADFileName.Margin = new System.Windows.Forms.Padding(4);
            this.txtCADFileName.Name = "txtCADFileName";
            this.txtCADFileName.ReadOnly = true;
            this.txtCADFileName.Size = new System.Drawing.Size(268, 28);
            this.txtCADFileName.TabIndex = 6;
            // 
            // lblConfig
            // 
            this.lblConfig.AutoSize = true;
            this.lblConfig.ImeMode = System.Windows.Forms.ImeMode.On;
            this.lblConfig.Location = new System.Drawing.Point(33, 276);
            this.lblConfig.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblConfig.Name = "lblConfig";
            this.lblConfig.Size = new System.Drawing.Size(98, 18);
            this.lblConfig.TabIndex = 26;
            this.lblConfig.Text = "配置名称:";
            // 
            // lblLibaryType
            // 
            this.lblLibaryType.AutoSize = true;
            this.lblLibaryType.ImeMode = System.Windows.Forms.ImeMode.On;
            this.lblLibaryType.Location = new System.Drawing.Point(68, 85);
            this.lblLibaryType.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblLibaryType.Name = "lblLibaryType";
            this.lblLibaryType.Size = new System.Drawing.Size(62, 18);
            this.lblLibaryType.TabIndex = 0;
            this.lblLibaryType.Text = "块类型:";
            // 
            // lblProductType
            // 
            this.lblProductType.AutoSize = true;
            this.lblProductType.ImeMode = System.Windows.Forms.ImeMode.On;
            this.lblProductType.Location = new System.Drawing.Point(68, 124);
            this.lblProductType.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblProductType.Name = "lblProductType";
            this.lblProductType.Size = new System.Drawing.Size(62, 18);
            this.lblProductType.TabIndex = 0;
            this.lblProductType.Text = "后缀类别:";
            // 
            // lblProductCorp
            // 
            this.lblProductCorp.AutoSize = true;
            this.lblProductCorp.ImeMode = System.Windows.Forms.ImeMode.On;
            this.lblProductCorp.Location = new System.Drawing.Point(66, 159);
            this.lblProductCorp.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblProductCorp.Name = "lblProductCorp";
            this.lblProductCorp.Size = new System.Drawing.Size(62, 18);
            this.lblProductCorp.TabIndex = 0;
            this.lblProductCorp.Text = "产品公司:";
            // 
            // lblBlockTitle
            // 
            this.lblBlockTitle.AutoSize = true;
            this.lblBlockTitle.ImeMode = System.Windows.Forms.ImeMode.On;
            this.lblBlockTitle.Location = new System.Drawing.Point(68, 48);
            this.lblBlockTitle.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblBlockTitle.Name = "lblBlockTitle";
            this.lblBlockTitle.Size = new System.Drawing.Size(62, 18);
            this.lblBlockTitle.TabIndex = 0;
            this.lblBlockTitle.Text = "显示名称:";
            // 
            // lblNCBranch
            // 
            this.lblNCBranch.AutoSize = true;
            this.lblNCBranch.ImeMode = System.Windows.Forms.ImeMode.On;
            this.lblNCBranch.Location = new System.Drawing.Point(30, 198);
            this.lblNCBranch.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblNCBranch.Name = "lblNCBranch";
            this.lblNCBranch.Size = new System.Drawing.Size(98, 18);
            this.lblNCBranch.TabIndex = 0;
            this.lblNCBranch.Text = "分类:";
            // 
            // lblSPJ
            // 
            this.lblSPJ.AutoSize = true;
            this.lblSPJ.ImeMode = System.Windows.Forms.ImeMode.On;
            this.lblSPJ.Location = new System.Drawing.Point(32, 237);
            this.lblSPJ.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblSPJ.Name = "lblSPJ";
            this.lblSPJ.Size = new System.Drawing.Size(98, 18);
            this.lblSPJ.TabIndex = 0;
            this.lblSPJ.Text = "规格:";
            // 
            // lblParentBlockName
            // 
            this.lblParentBlockName.AutoSize = true;
            this.lblParentBlockName.ImeMode = System.Windows.Forms.ImeMode.On;
            this.lblParentBlockName.Location = new System.Drawing.Point(34, 315);
            this.lblParentBlockName.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblParentBlockName.Name = "lblParentBlockName";
            this.lblParentBlockName.Size = new System.Drawing.Size(98, 18);
            this.lblParentBlockName.TabIndex = 28;
            this.lblParentBlockName.Text = "父块名称:";
            // 
            // lblParentBlockTitle
            // 
            this.lblParentBlockTitle.AutoSize = true;
            this.lblParentBlockTitle.ImeMode = System.Windows.Forms.ImeMode.On;
            this.lblParentBlockTitle.Location = new System.Drawing.Point(476, 317);
            this.lblParentBlockTitle.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblParentBlockTitle.Name = "lblParentBlockTitle";
            this.lblParentBlockTitle.Size = new System.Drawing.Size(98, 18);
            this.lblParentBlockTitle.TabIndex = 30;
            this.lblParentBlockTitle.Text = "父块标题:";
            // 
            // lblTextHeight
            // 
            this.lblTextHeight.AutoSize = true;
            this.lblTextHeight.ImeMode = System.Windows.Forms.ImeMode.On;
            this.lblTextHeight.Location = new System.Drawing.Point(444, 240);
            this.lblTextHeight.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblTextHeight.Name = "lblTextHeight";
            this.lblTextHeight.Size = new System.Drawing.Size(134, 18);
            this.lblTextHeight.TabIndex = 0;
            this.lblTextHeight.Text = "文字高度比例:";
            // 
            // lblBlockLocation
            // 
            this.lblBlockLocation.AutoSize = true;
            this.lblBlockLocation.ImeMode = System.Windows.Forms.ImeMode.On;
            this.lblBlockLocation.Location = new System.Drawing.Point(513, 126);
            this.lblBlockLocation.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblBlockLocation.Name = "lblBlockLocation";
            this.lblBlockLocation.Size = new System.Drawing.Size(62, 18);
            this.lblBlockLocation.TabIndex = 0;
            this.lblBlockLocation.Text = "块位置:";
            // 
            // lblZPDZ
            // 
            this.lblZPDZ.AutoSize = true;
            this.lblZPDZ.ImeMode = System.Windows.Forms.ImeMode.On;
            this.lblZPDZ.Location = new System.Drawing.Point(513, 165);
            this.lblZPDZ.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblZPDZ.Name = "lblZPDZ";
            this.lblZPDZ.Size = new System.Drawing.Size(62, 18);
            this.lblZPDZ.TabIndex = 0;
            this.lblZPDZ.Text = "发送:";
            // 
            // lblProductLine
            // 
            this.lblProductLine.AutoSize = true;
            this.lblProductLine.ImeMode = System.Windows.Forms.ImeMode.On;
            this.lblProductLine.Location = new System.Drawing.Point(513, 204);
            this.lblProductLine.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblProductLine.Name = "lblProductLine";
            this.lblProductLine.Size = new System.Drawing.Size(62, 18);
            this.lblProductLine.TabIndex = 0;
            this.lblProductLine.Text = "产品线:";
            // 
            // lblBlockName
            // 
            this.lblBlockName.AutoSize = true;
            this.lblBlockName.ImeMode = System.Windows.Forms.ImeMode.On;
            this.lblBlockName.Location = new System.Drawing.Point(513, 87);
            this.lblBlockName.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblBlockName.Name = "lblBlockName";
            this.lblBlockName.Size = new System.Drawing.Size(62, 18);
            this.lblBlockName.TabIndex = 0;
            this.lblBlockName.Text = "块名:";
            // 
            // lblCADFileName
            // 
            this.lblCADFileName.AutoSize = true;
            this.lblCADFileName.ImeMode = System.Windows.Forms.ImeMode.On;
            this.lblCADFileName.Location = new System.Drawing.Point(513, 48);
            this.lblCADFileName.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblCADFileName.Name = "lblCADFileName";
            this.lblCADFileName.Size = new System.Drawing.Size(62, 18);
            this.lblCADFileName.TabIndex = 0;
            this.lblCADFileName.Text = "文件名:";
            // 
            // lblOffsetX
            // 
            this.lblOffsetX.AutoSize = true;
            this.lblOffsetX.ImeMode = System.Windows.Forms.ImeMode.On;
            this.lblOffsetX.Location = new System.Drawing.Point(452, 278);
            this.lblOffsetX.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblOffsetX.Name = "lblOffsetX";
            this.lblOffsetX.Size = new System.Drawing.Size(125, 18);
            this.lblOffsetX.TabIndex = 22;
            this.lblOffsetX.Text = "X方向偏移:";
            // 
            // lblParentFileName
            // 
            this.lblParentFileName.AutoSize = true;
            this.lblParentFileName.ImeMode = System.Windows.Forms.ImeMode.On;
            this.lblParentFileName.Location = new System.Drawing.Point(918, 319);
            this.lblParentFileName.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblParentFileName.Name = "lblParentFileName";
            this.lblParentFileName.Size = new System.Drawing.Size(98, 18);
            this.lblParentFileName.TabIndex = 32;
            this.lblParentFileName.Text = "父块文件:";
            // 
            // lblOffsetY
            // 
            this.lblOffsetY.AutoSize = true;
            this.lblOffsetY.ImeMode = System.Windows.Forms.ImeMode.On;
            this.lblOffsetY.Location = new System.Drawing.Point(891, 280);
            this.lblOffsetY.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblOffsetY.Name = "lblOffsetY";
            this.lblOffsetY.Size = new System.Drawing.Size(125, 18);
            this.lblOffsetY.TabIndex = 24;
            this.lblOffsetY.Text = "Y方向偏移:";
            // 
            // lblFontName
            // 
            this.lblFontName.AutoSize = true;
            this.lblFontName.ImeMode = System.Windows.Forms.ImeMode.On;
            this.lblFontName.Location = new System.Drawing.Point(888, 203);
            this.lblFontName.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblFontName.Name = "lblFontName";
            this.lblFontName.Size = new System.Drawing.Size(125, 18);
            this.lblFontName.TabIndex = 20;
            this.lblFontName.Text = "加宽字体名称:";
            // 
            // lblFontHeight
            // 
            this.lblFontHeight.AutoSize = true;
            this.lblFontHeight.ImeMode = System.Windows.Forms.ImeMode.On;
            this.lblFontHeight.Location = new System.Drawing.Point(890, 240);
            this.lblFontHeight.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblFontHeight.Name = "lblFontHeight";
            this.lblFontHeight.Size = new System.Drawing.Size(125, 18);
            this.lblFontHeight.TabIndex = 0;
            this.lblFontHeight.Text = "加宽字体高度:";
            // 
            // lblAddWidth
            // 
            this.lblAddWidth.AutoSize = true;
            this.lblAddWidth.ImeMode = System.Windows.Forms.ImeMode.On;
            this.lblAddWidth.Location = new System.Drawing.Point(951, 164);
            this.lblAddWidth.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblAddWidth.Name = "lblAddWidth";
            this.lblAddWidth.Size = new System.Drawing.Size(62, 18);
            this.lblAddWidth.TabIndex = 0;
            this.lblAddWidth.Text = "加宽:";
            // 
            // lblBlockWidth
            // 
            this.lblBlockWidth.AutoSize = true;
            this.lblBlockWidth.ImeMode = System.Windows.Forms.ImeMode.On;
            this.lblBlockWidth.Location = new System.Drawing.Point(951, 127);
            this.lblBlockWidth.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblBlockWidth.Name = "lblBlockWidth";
            this.lblBlockWidth.Size = new System.Drawing.Size(62, 18);
            this.lblBlockWidth.TabIndex = 0;
            this.lblBlockWidth.Text = "宽度:";
            // 
            // lblAddHeight
            // 
            this.lblAddHeight.AutoSize = true;
            this.lblAddHeight.ImeMode = System.Windows.Forms.ImeMode.On;
            this.lblAddHeight.Location = new System.Drawing.Point(951, 87);
            this.lblAddHeight.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblAddHeight.Name = "lblAddHeight";
            this.lblAddHeight.Size = new System.Drawing.Size(62, 18);
            this.lblAddHeight.TabIndex = 0;
            this.lblAddHeight.Text = "加高:";
            // 
            // lblBlockHeight
            // 
            this.lblBlockHeight.AutoSize = true;
            this.lblBlockHeight.ImeMode = System.Windows.Forms.ImeMode.On;
            this.lblBlockHeight.Location = new System.Drawing.Point(951, 48);
            this.lblBlockHeight.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblBlockHeight.Name = "lblBlockHeight";
            this.lblBlockHeight.Size = new System.Drawing.Size(62, 18);
            this.lblBlockHeight.TabIndex = 0;
            this.lblBlockHeight.Text = "高度:";
            // 
            // toolStrip1
            // 
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.toolStrip1.ImeMode = System.Windows.Forms.ImeMode.On;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbSave,
            this.tsbReload,
            this.toolStripSeparator1,
            this.tsbAddBlock,
            this.tsbOpenTemplate,
            this.tsbDelete,
            this.toolStripSeparator2,
            this.tsbAddRow,
            this.tsbDeleteRow,
            this.toolStripSeparator3,
            this.tsbEditTemplit,
            this.toolStripSeparator4,
            this.tsbAddLength});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Padding = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.toolStrip1.Size = new System.Drawing.Size(1301, 33);
            this.toolStrip1.TabIndex = 4;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // tsbSave
            // 
            this.tsbSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsbSave.Enabled = false;
            this.tsbSave.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbSave.Name = "tsbSave";
            this.tsbSave.Size = new System.Drawing.Size(50, 28);
            this.tsbSave.Text = "保存";
            this.tsbSave.ToolTipText = "保存";
            this.tsbSave.Click += new System.EventHandler(this.tsbSave_Click);
            // 
            // tsbReload
            // 
            this.tsbReload.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsbReload.Enabled = false;
            this.tsbReload.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbReload.Name = "tsbReload";
            this.tsbReload.Size = new System.Drawing.Size(50, 28);
            this.tsbReload.Text = "撤销";
            this.tsbReload.Click += new System.EventHandler(this.tsbReload_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 33);
            // 
            // tsbAddBlock
            // 
            this.tsbAddBlock.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsbAddBlock.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbAddBlock.Name = "tsbAddBlock";
            this.tsbAddBlock.Size = new System.Drawing.Size(86, 28);
            this.tsbAddBlock.Text = "新增块";
            this.tsbAddBlock.ToolTipText = "新增块";
            this.tsbAddBlock.Click += new System.EventHandler(this.tsbRestore_Click);
            // 
            // tsbOpenTemplate
            // 
            this.tsbOpenTemplate.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsbOpenTemplate.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbOpenTemplate.Name = "tsbOpenTemplate";
            this.tsbOpenTemplate.Size = new System.Drawing.Size(86, 28);
            this.tsbOpenTemplate.Text = "编辑块";
            this.tsbOpenTemplate.ToolTipText = "编辑块";
            this.tsbOpenTemplate.Click += new System.EventHandler(this.tsbEditTemplit_Click);
            // 
            // tsbDelete
            // 
            this.tsbDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsbDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbDelete.Name = "tsbDelete";
            this.tsbDelete.Size = new System.Drawing.Size(86, 28);
            this.tsbDelete.Text = "删除块";
            this.tsbDelete.ToolTipText = "删除块";
            this.tsbDelete.Click += new System.EventHandler(this.tsbDelete_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 33);
            // 
            // tsbAddRow
            // 
            this.tsbAddRow.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsbAddRow.Enabled = false;
            this.tsbAddRow.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbAddRow.Name = "tsbAddRow";
            this.tsbAddRow.Size = new System.Drawing.Size(86, 28);
            this.tsbAddRow.Text = "新增参数";
            this.tsbAddRow.ToolTipText = "新增参数";
            this.tsbAddRow.Click += new System.EventHandler(this.tsbAddRow_Click);
            // 
            // tsbDeleteRow
            // 
            this.tsbDeleteRow.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsbDeleteRow.Enabled = false;
            this.tsbDeleteRow.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbDeleteRow.Name = "tsbDeleteRow";
            this.tsbDeleteRow.Size = new System.Drawing.Size(86, 28);
            this.tsbDeleteRow.Text = "删除参数";
            this.tsbDeleteRow.ToolTipText = "删除参数";
            this.tsbDeleteRow.Click += new System.EventHandler(this.tsbDeleteRow_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 33);
            // 
            // tsbEditTemplit
            // 
            this.tsbEditTemplit.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsbEditTemplit.Enabled = false;
            this.tsbEditTemplit.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbEditTemplit.Name = "tsbEditTemplit";
            this.tsbEditTemplit.Size = new System.Drawing.Size(86, 28);
            this.tsbEditTemplit.Text = "下载块CAD";
            this.tsbEditTemplit.Click += new System.EventHandler(this.tsbSelectNewTemplate_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 33);
            // 
            // tsbAddLength
            // 
            this.tsbAddLength.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsbAddLength.Enabled = false;
            this.tsbAddLength.Image = ((System.Drawing.Image)(resources.GetObject("tsbAddLength.Image")));
            this.tsbAddLength.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbAddLength.Name = "tsbAddLength";
            this.tsbAddLength.Size = new System.Drawing.Size(122, 28);
            this.tsbAddLength.Text = "生成加长块";
            this.tsbAddLength.Click += new System.EventHandler(this.tsbSaveNewEdditSelectCAD_Click);
            // 
            // splitter1
            // 
            this.splitter1.ImeMode = System.Windows.Forms.ImeMode.On;
            this.splitter1.Location = new System.Drawing.Point(272, 4);
            this.splitter1.Margin = new System.Windows.Forms.Padding(4);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(4, 1036);
            this.splitter1.TabIndex = 1;
            this.splitter1.TabStop = false;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.MoveUpMenuItem,
            this.MoveDownMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(117, 64);
            // 
            // MoveUpMenuItem
            // 
            this.MoveUpMenuItem.Name = "MoveUpMenuItem";
            this.MoveUpMenuItem.Size = new System.Drawing.Size(116, 30);
            this.MoveUpMenuItem.Text = "上移";
            this.MoveUpMenuItem.Click += new System.EventHandler(this.MoveUpMenuItem_Click);
            // 
            // MoveDownMenuItem
            // 
            this.MoveDownMenuItem.Name = "MoveDownMenuItem";
            this.MoveDownMenuItem.Size = new System.Drawing.Size(116, 30);
            this.MoveDownMenuItem.Text = "下移";
            this.MoveDownMenuItem.Click += new System.EventHandler(this.MoveDownMenuItem_Click);
            // 
            // FrmCreateBlock
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1581, 1044);
            this.Controls.Add(this.panelMain);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.tsv_Template);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.ImeMode = System.Windows.Forms.ImeMode.On;
            this.Margin = new System.Windows.Forms.Padding(6);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmCreateBlock";
            this.Padding = new System.Windows.Forms.Padding(4);
            this.Text = "块库管理";
            this.panelMain.ResumeLayout(false);
            this.panelMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grpUseDefine)).EndInit();
            this.grpUseDefine.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).EndInit();
            this.contextMenuGrid.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpBlockInfo)).EndInit();
            this.grpBlockInfo.ResumeLayout(false);
            this.grpBlockInfo.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numOffsetY)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numOffsetX)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.UpDown_FontHeight)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.UpDown_AddWidth)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.UpDown_AddHeight)).EndInit();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panelMain;
        private DevExpress.XtraEditors.GroupControl grpUseDefine;
        private DevExpress.XtraGrid.GridControl gridControl1;
        private DevExpress.XtraGrid.Views.Grid.GridView dataGridView1;
        private DevExpress.XtraGrid.Columns.GridColumn Col_gridColumnBlockName;
        private DevExpress.XtraGrid.Columns.GridColumn col_UseDefine;
        private DevExpress.XtraGrid.Columns.GridColumn col_CtrlDefine;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn1;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnAlignment;
        private DevExpress.XtraEditors.GroupControl grpBlockInfo;
        private System.Windows.Forms.ComboBox cmbProductType;
        private System.Windows.Forms.ComboBox cmbProductLine;
        private System.Windows.Forms.ComboBox cmbProductCorp;
        private System.Windows.Forms.TextBox txtZPDZ;
        private System.Windows.Forms.TextBox txtBlockTitle;
        private System.Windows.Forms.Label lblZPDZ;
        private System.Windows.Forms.Label lblProductType;
        private System.Windows.Forms.Label lblProductLine;
        private System.Windows.Forms.TextBox txtCADFileName;
        private System.Windows.Forms.Label lblProductCorp;
        private System.Windows.Forms.Label lblBlockTitle;
        private System.Windows.Forms.Label lblCADFileName;
        private System.Windows.Forms.TreeView tsv_Template;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton tsbAddRow;
        private System.Windows.Forms.ToolStripButton tsbDeleteRow;
        private System.Windows.Forms.ToolStripButton tsbAddBlock;
        private System.Windows.Forms.ToolStripButton tsbOpenTemplate;
        private System.Windows.Forms.ToolStripButton tsbDelete;
        private System.Windows.Forms.ToolStripButton tsbSave;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton tsbReload;
        private System.Windows.Forms.Label lblTextHeight;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.Button btnSelectCADDocument;
        private System.Windows.Forms.TextBox txtBlockName;
        private System.Windows.Forms.Label lblBlockName;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn6;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn8;
        private System.Windows.Forms.Label lblBlockLocation;
        private System.Windows.Forms.TextBox txtBlockLocation;
        private System.Windows.Forms.Button btnSelectBlock;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripButton tsbEditTemplit;
        private System.Windows.Forms.ComboBox cmbLibaryType;
        private System.Windows.Forms.Label lblLibaryType;
        private System.Windows.Forms.NumericUpDown UpDown_AddWidth;
        private System.Windows.Forms.NumericUpDown UpDown_AddHeight;
        private System.Windows.Forms.Label lblAddWidth;
        private System.Windows.Forms.Label lblBlockWidth;
        private System.Windows.Forms.Label lblAddHeight;
        private System.Windows.Forms.Label lblBlockHeight;
        private System.Windows.Forms.Button btnSelectWidth;
        private System.Windows.Forms.Button btnSelectHeight;
        private System.Windows.Forms.TextBox txtBlockWidth;
        private System.Windows.Forms.TextBox txtBlockHeight;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn7;
        private DevExpress.XtraGrid.Columns.GridColumn col_SpaceHeight;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn5;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn4;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn9;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEdit1;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem MoveUpMenuItem;
        private System.Windows.Forms.ToolStripMenuItem MoveDownMenuItem;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn11;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox1;
        private System.Windows.Forms.TextBox txtNCBranch;
        private System.Windows.Forms.Label lblNCBranch;
        private System.Windows.Forms.TextBox txtSPJ;
        private System.Windows.Forms.Label lblSPJ;
        private System.Windows.Forms.NumericUpDown UpDown_FontHeight;
        private System.Windows.Forms.Label lblFontHeight;
        private System.Windows.Forms.ComboBox cmbAddWidthFontName;
        private System.Windows.Forms.Label lblFontName;
        private System.Windows.Forms.ComboBox cmbTextHeight;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn13;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn12;
        private System.Windows.Forms.ContextMenuStrip contextMenuGrid;
        private System.Windows.Forms.ToolStripMenuItem mnuItemClearValue;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripButton tsbAddLength;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn2;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn3;
        private System.Windows.Forms.NumericUpDown numOffsetX;
        private System.Windows.Forms.Label lblOffsetX;
        private System.Windows.Forms.NumericUpDown numOffsetY;
        private System.Windows.Forms.Label lblOffsetY;
        private System.Windows.Forms.TextBox txtConfig;
        private System.Windows.Forms.Label lblConfig;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn10;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox2;
        private System.Windows.Forms.TextBox txtParentBlockName;
        private System.Windows.Forms.Label lblParentBlockName;
        private System.Windows.Forms.TextBox txtParentBlockTitle;
        private System.Windows.Forms.Label lblParentBlockTitle;
        private System.Windows.Forms.TextBox txtParentFileName;
        private System.Windows.Forms.Label lblParentFileName;
    }
}
