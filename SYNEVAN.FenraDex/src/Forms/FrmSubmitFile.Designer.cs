namespace SYNEVAN.FenraDex.Forms
{
    partial class FrmSubmitFile
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            if (eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.e1gr6SXh7(5176)) return;
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmSubmitFile));
            this.panel2 = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.chkIncrementalDwg = new System.Windows.Forms.CheckBox();
            this.flwSealInfo = new System.Windows.Forms.FlowLayoutPanel();
            this.panel18 = new System.Windows.Forms.Panel();
            this.cb_unplotlayer = new System.Windows.Forms.ComboBox();
            this.label46 = new System.Windows.Forms.Label();
            this.checkXlock = new System.Windows.Forms.CheckBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.txtRemark = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.combPublishBlue = new System.Windows.Forms.ComboBox();
            this.cbCreatePreviewFile = new System.Windows.Forms.CheckBox();
            this.combPublishRed = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.combPubBlueSize = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.panel4 = new System.Windows.Forms.Panel();
            this.combPublishName = new System.Windows.Forms.ComboBox();
            this.cbCreatePrintFile = new System.Windows.Forms.CheckBox();
            this.combPublishStyle = new System.Windows.Forms.ComboBox();
            this.checkBoxTotal = new System.Windows.Forms.CheckBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.text_PublishSize = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.treeCheckPublishDrawings = new System.Windows.Forms.TreeView();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.panel5 = new System.Windows.Forms.Panel();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.ckXrefOutofProjectFolder = new System.Windows.Forms.CheckBox();
            this.dgvXrefFiles = new System.Windows.Forms.DataGridView();
            this.Col_UpdateChecked = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.Column4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Col_DesignPath = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Col_DesignPath_MainDBPath = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Col_DesignPath_MainFileName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.panel2.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel18.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel4.SuspendLayout();
            this.panel5.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvXrefFiles)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.panel3);
            this.panel2.Controls.Add(this.panel1);
            this.panel2.Controls.Add(this.panel4);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel2.ImeMode = System.Windows.Forms.ImeMode.On;
            this.panel2.Location = new System.Drawing.Point(4, 310);
            this.panel2.Margin = new System.Windows.Forms.Padding(4);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(1183, 318);
            this.panel2.TabIndex = 1;
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.chkIncrementalDwg);
            this.panel3.Controls.Add(this.flwSealInfo);
            this.panel3.Controls.Add(this.panel18);
            this.panel3.Controls.Add(this.checkXlock);
            this.panel3.Controls.Add(this.btnCancel);
            this.panel3.Controls.Add(this.btnOk);
            this.panel3.Controls.Add(this.txtRemark);
            this.panel3.Controls.Add(this.label5);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel3.ImeMode = System.Windows.Forms.ImeMode.On;
            this.panel3.Location = new System.Drawing.Point(0, 136);
            this.panel3.Margin = new System.Windows.Forms.Padding(4);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(1183, 178);
            this.panel3.TabIndex = 4;
            // 
            // chkIncrementalDwg
            // 
            this.chkIncrementalDwg.AutoSize = true;
            this.chkIncrementalDwg.ImeMode = System.Windows.Forms.ImeMode.On;
            this.chkIncrementalDwg.Location = new System.Drawing.Point(130, 134);
            this.chkIncrementalDwg.Margin = new System.Windows.Forms.Padding(4);
            this.chkIncrementalDwg.Name = "chkIncrementalDwg";
            this.chkIncrementalDwg.Size = new System.Drawing.Size(160, 22);
            this.chkIncrementalDwg.TabIndex = 21;
            this.chkIncrementalDwg.Text = "全量上传DWG文件";
            this.chkIncrementalDwg.UseVisualStyleBackColor = true;
            this.chkIncrementalDwg.Visible = false;
            // 
            // flwSealInfo
            // 
            this.flwSealInfo.Location = new System.Drawing.Point(600, 129);
            this.flwSealInfo.Margin = new System.Windows.Forms.Padding(4);
            this.flwSealInfo.Name = "flwSealInfo";
            this.flwSealInfo.Size = new System.Drawing.Size(192, 38);
            this.flwSealInfo.TabIndex = 20;
            this.flwSealInfo.WrapContents = false;
            // 
            // panel18
            // 
            this.panel18.Controls.Add(this.cb_unplotlayer);
            this.panel18.Controls.Add(this.label46);
            this.panel18.ImeMode = System.Windows.Forms.ImeMode.On;
            this.panel18.Location = new System.Drawing.Point(326, 128);
            this.panel18.Margin = new System.Windows.Forms.Padding(4);
            this.panel18.Name = "panel18";
            this.panel18.Size = new System.Drawing.Size(266, 42);
            this.panel18.TabIndex = 19;
            // 
            // cb_unplotlayer
            // 
            this.cb_unplotlayer.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_unplotlayer.FormattingEnabled = true;
            this.cb_unplotlayer.ImeMode = System.Windows.Forms.ImeMode.On;
            this.cb_unplotlayer.Location = new System.Drawing.Point(102, 8);
            this.cb_unplotlayer.Margin = new System.Windows.Forms.Padding(4);
            this.cb_unplotlayer.Name = "cb_unplotlayer";
            this.cb_unplotlayer.Size = new System.Drawing.Size(148, 26);
            this.cb_unplotlayer.TabIndex = 17;
            // 
            // label46
            // 
            this.label46.AutoSize = true;
            this.label46.ImeMode = System.Windows.Forms.ImeMode.On;
            this.label46.Location = new System.Drawing.Point(9, 12);
            this.label46.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label46.Name = "label46";
            this.label46.Size = new System.Drawing.Size(98, 18);
            this.label46.TabIndex = 18;
            this.label46.Text = "不打印图层：";
            // 
            // checkXlock
            // 
            this.checkXlock.AutoSize = true;
            this.checkXlock.Checked = true;
            this.checkXlock.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkXlock.ImeMode = System.Windows.Forms.ImeMode.On;
            this.checkXlock.Location = new System.Drawing.Point(14, 134);
            this.checkXlock.Margin = new System.Windows.Forms.Padding(4);
            this.checkXlock.Name = "checkXlock";
            this.checkXlock.Size = new System.Drawing.Size(106, 22);
            this.checkXlock.TabIndex = 1;
            this.checkXlock.Text = "提交后锁定";
            this.checkXlock.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.ImeMode = System.Windows.Forms.ImeMode.On;
            this.btnCancel.Location = new System.Drawing.Point(1040, 129);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(4);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(112, 39);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "取消(&C)";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.OnCancel);
            // 
            // btnOk
            // 
            this.btnOk.ImeMode = System.Windows.Forms.ImeMode.On;
            this.btnOk.Location = new System.Drawing.Point(855, 129);
            this.btnOk.Margin = new System.Windows.Forms.Padding(4);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(112, 39);
            this.btnOk.TabIndex = 0;
            this.btnOk.Text = "提交2(&S)";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.OnSubmit);
            // 
            // txtRemark
            // 
            this.txtRemark.ImeMode = System.Windows.Forms.ImeMode.On;
            this.txtRemark.Location = new System.Drawing.Point(14, 30);
            this.txtRemark.Margin = new System.Windows.Forms.Padding(4);
            this.txtRemark.Multiline = true;
            this.txtRemark.Name = "txtRemark";
            this.txtRemark.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtRemark.Size = new System.Drawing.Size(1158, 88);
            this.txtRemark.TabIndex = 3;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.ImeMode = System.Windows.Forms.ImeMode.On;
            this.label5.Location = new System.Drawing.Point(10, 8);
            this.label5.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(98, 18);
            this.label5.TabIndex = 2;
            this.label5.Text = "提交说明(&W)：";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.combPublishBlue);
            this.panel1.Controls.Add(this.cbCreatePreviewFile);
            this.panel1.Controls.Add(this.combPublishRed);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.combPubBlueSize);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.label3);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.ImeMode = System.Windows.Forms.ImeMode.On;
            this.panel1.Location = new System.Drawing.Point(0, 68);
            this.panel1.Margin = new System.Windows.Forms.Padding(4);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(1183, 68);
            this.panel1.TabIndex = 6;
            // 
            // combPublishBlue
            // 
            this.combPublishBlue.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.combPublishBlue.FormattingEnabled = true;
            this.combPublishBlue.ImeMode = System.Windows.Forms.ImeMode.On;
            this.combPublishBlue.Location = new System.Drawing.Point(168, 28);
            this.combPublishBlue.Margin = new System.Windows.Forms.Padding(4);
            this.combPublishBlue.Name = "combPublishBlue";
            this.combPublishBlue.Size = new System.Drawing.Size(216, 26);
            this.combPublishBlue.TabIndex = 6;
            // 
            // cbCreatePreviewFile
            // 
            this.cbCreatePreviewFile.AutoSize = true;
            this.cbCreatePreviewFile.Checked = true;
            this.cbCreatePreviewFile.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbCreatePreviewFile.ImeMode = System.Windows.Forms.ImeMode.On;
            this.cbCreatePreviewFile.Location = new System.Drawing.Point(15, 28);
            this.cbCreatePreviewFile.Margin = new System.Windows.Forms.Padding(4);
            this.cbCreatePreviewFile.Name = "cbCreatePreviewFile";
            this.cbCreatePreviewFile.Size = new System.Drawing.Size(142, 22);
            this.cbCreatePreviewFile.TabIndex = 6;
            this.cbCreatePreviewFile.Text = "提交预览版PDF";
            this.cbCreatePreviewFile.UseVisualStyleBackColor = true;
            this.cbCreatePreviewFile.CheckedChanged += new System.EventHandler(this.cbCreatePreviewFile_CheckedChanged);
            // 
            // combPublishRed
            // 
            this.combPublishRed.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.combPublishRed.FormattingEnabled = true;
            this.combPublishRed.ImeMode = System.Windows.Forms.ImeMode.On;
            this.combPublishRed.Location = new System.Drawing.Point(705, 28);
            this.combPublishRed.Margin = new System.Windows.Forms.Padding(4);
            this.combPublishRed.Name = "combPublishRed";
            this.combPublishRed.Size = new System.Drawing.Size(175, 26);
            this.combPublishRed.TabIndex = 9;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.ImeMode = System.Windows.Forms.ImeMode.On;
            this.label1.Location = new System.Drawing.Point(165, 8);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(98, 18);
            this.label1.TabIndex = 7;
            this.label1.Text = "打印样式表：";
            // 
            // combPubBlueSize
            // 
            this.combPubBlueSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.combPubBlueSize.FormattingEnabled = true;
            this.combPubBlueSize.ImeMode = System.Windows.Forms.ImeMode.On;
            this.combPubBlueSize.Location = new System.Drawing.Point(394, 28);
            this.combPubBlueSize.Margin = new System.Windows.Forms.Padding(4);
            this.combPubBlueSize.Name = "combPubBlueSize";
            this.combPubBlueSize.Size = new System.Drawing.Size(300, 26);
            this.combPubBlueSize.TabIndex = 8;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.ImeMode = System.Windows.Forms.ImeMode.On;
            this.label2.Location = new System.Drawing.Point(702, 8);
            this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(98, 18);
            this.label2.TabIndex = 13;
            this.label2.Text = "预览版打印方案：";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.ImeMode = System.Windows.Forms.ImeMode.On;
            this.label3.Location = new System.Drawing.Point(392, 8);
            this.label3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(98, 18);
            this.label3.TabIndex = 16;
            this.label3.Text = "预览版打印方案：";
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.combPublishName);
            this.panel4.Controls.Add(this.cbCreatePrintFile);
            this.panel4.Controls.Add(this.combPublishStyle);
            this.panel4.Controls.Add(this.checkBoxTotal);
            this.panel4.Controls.Add(this.label7);
            this.panel4.Controls.Add(this.label6);
            this.panel4.Controls.Add(this.text_PublishSize);
            this.panel4.Controls.Add(this.label4);
            this.panel4.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel4.ImeMode = System.Windows.Forms.ImeMode.On;
            this.panel4.Location = new System.Drawing.Point(0, 0);
            this.panel4.Margin = new System.Windows.Forms.Padding(4);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(1183, 68);
            this.panel4.TabIndex = 5;
            // 
            // combPublishName
            // 
            this.combPublishName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.combPublishName.FormattingEnabled = true;
            this.combPublishName.ImeMode = System.Windows.Forms.ImeMode.On;
            this.combPublishName.Location = new System.Drawing.Point(168, 32);
            this.combPublishName.Margin = new System.Windows.Forms.Padding(4);
            this.combPublishName.Name = "combPublishName";
            this.combPublishName.Size = new System.Drawing.Size(216, 26);
            this.combPublishName.TabIndex = 2;
            // 
            // cbCreatePrintFile
            // 
            this.cbCreatePrintFile.AutoSize = true;
            this.cbCreatePrintFile.Checked = true;
            this.cbCreatePrintFile.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbCreatePrintFile.ImeMode = System.Windows.Forms.ImeMode.On;
            this.cbCreatePrintFile.Location = new System.Drawing.Point(15, 34);
            this.cbCreatePrintFile.Margin = new System.Windows.Forms.Padding(4);
            this.cbCreatePrintFile.Name = "cbCreatePrintFile";
            this.cbCreatePrintFile.Size = new System.Drawing.Size(142, 22);
            this.cbCreatePrintFile.TabIndex = 1;
            this.cbCreatePrintFile.Text = "提交打印版PDF";
            this.cbCreatePrintFile.UseVisualStyleBackColor = true;
            this.cbCreatePrintFile.CheckedChanged += new System.EventHandler(this.cbCreatePrintFile_CheckedChanged);
            // 
            // combPublishStyle
            // 
            this.combPublishStyle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.combPublishStyle.FormattingEnabled = true;
            this.combPublishStyle.ImeMode = System.Windows.Forms.ImeMode.On;
            this.combPublishStyle.Location = new System.Drawing.Point(705, 32);
            this.combPublishStyle.Margin = new System.Windows.Forms.Padding(4);
            this.combPublishStyle.Name = "combPublishStyle";
            this.combPublishStyle.Size = new System.Drawing.Size(175, 26);
            this.combPublishStyle.TabIndex = 4;
            // 
            // checkBoxTotal
            // 
            this.checkBoxTotal.AutoSize = true;
            this.checkBoxTotal.Checked = true;
            this.checkBoxTotal.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxTotal.ImeMode = System.Windows.Forms.ImeMode.On;
            this.checkBoxTotal.Location = new System.Drawing.Point(891, 34);
            this.checkBoxTotal.Margin = new System.Windows.Forms.Padding(4);
            this.checkBoxTotal.Name = "checkBoxTotal";
            this.checkBoxTotal.Size = new System.Drawing.Size(124, 22);
            this.checkBoxTotal.TabIndex = 5;
            this.checkBoxTotal.Text = "打印戳记标识";
            this.checkBoxTotal.UseVisualStyleBackColor = true;
            this.checkBoxTotal.CheckedChanged += new System.EventHandler(this.checkBoxTotal_CheckedChanged);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.ImeMode = System.Windows.Forms.ImeMode.On;
            this.label7.Location = new System.Drawing.Point(165, 8);
            this.label7.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(98, 18);
            this.label7.TabIndex = 15;
            this.label7.Text = "打印方案名：";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.ImeMode = System.Windows.Forms.ImeMode.On;
            this.label6.Location = new System.Drawing.Point(702, 8);
            this.label6.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(98, 18);
            this.label6.TabIndex = 13;
            this.label6.Text = "打印样式表：";
            // 
            // text_PublishSize
            // 
            this.text_PublishSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.text_PublishSize.FormattingEnabled = true;
            this.text_PublishSize.ImeMode = System.Windows.Forms.ImeMode.On;
            this.text_PublishSize.Location = new System.Drawing.Point(394, 32);
            this.text_PublishSize.Margin = new System.Windows.Forms.Padding(4);
            this.text_PublishSize.Name = "text_PublishSize";
            this.text_PublishSize.Size = new System.Drawing.Size(300, 26);
            this.text_PublishSize.TabIndex = 3;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.ImeMode = System.Windows.Forms.ImeMode.On;
            this.label4.Location = new System.Drawing.Point(392, 8);
            this.label4.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(98, 18);
            this.label4.TabIndex = 16;
            this.label4.Text = "图框大小：";
            // 
            // treeCheckPublishDrawings
            // 
            this.treeCheckPublishDrawings.CheckBoxes = true;
            this.treeCheckPublishDrawings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeCheckPublishDrawings.FullRowSelect = true;
            this.treeCheckPublishDrawings.ImeMode = System.Windows.Forms.ImeMode.On;
            this.treeCheckPublishDrawings.Location = new System.Drawing.Point(4, 33);
            this.treeCheckPublishDrawings.Margin = new System.Windows.Forms.Padding(4);
            this.treeCheckPublishDrawings.Name = "treeCheckPublishDrawings";
            this.treeCheckPublishDrawings.Size = new System.Drawing.Size(382, 269);
            this.treeCheckPublishDrawings.TabIndex = 0;
            this.treeCheckPublishDrawings.Tag = "";
            // 
            // panel5
            // 
            this.panel5.Controls.Add(this.groupBox2);
            this.panel5.Controls.Add(this.groupBox1);
            this.panel5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel5.Location = new System.Drawing.Point(4, 4);
            this.panel5.Margin = new System.Windows.Forms.Padding(4);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(1183, 306);
            this.panel5.TabIndex = 2;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.ckXrefOutofProjectFolder);
            this.groupBox2.Controls.Add(this.dgvXrefFiles);
            this.groupBox2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox2.Location = new System.Drawing.Point(390, 0);
            this.groupBox2.Margin = new System.Windows.Forms.Padding(4);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Padding = new System.Windows.Forms.Padding(4, 12, 4, 4);
            this.groupBox2.Size = new System.Drawing.Size(793, 306);
            this.groupBox2.TabIndex = 2;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "本图依赖的参考图形及是否更新";
            // 
            // ckXrefOutofProjectFolder
            // 
            this.ckXrefOutofProjectFolder.AutoSize = true;
            this.ckXrefOutofProjectFolder.Location = new System.Drawing.Point(688, 2);
            this.ckXrefOutofProjectFolder.Margin = new System.Windows.Forms.Padding(4);
            this.ckXrefOutofProjectFolder.Name = "ckXrefOutofProjectFolder";
            this.ckXrefOutofProjectFolder.Size = new System.Drawing.Size(106, 22);
            this.ckXrefOutofProjectFolder.TabIndex = 2;
            this.ckXrefOutofProjectFolder.Text = "显示项目外文件";
            this.ckXrefOutofProjectFolder.UseVisualStyleBackColor = true;
            this.ckXrefOutofProjectFolder.CheckedChanged += new System.EventHandler(this.ckXrefOutofProjectFolder_CheckedChanged);
            // 
            // dgvXrefFiles
            // 
            this.dgvXrefFiles.AllowUserToAddRows = false;
            this.dgvXrefFiles.AllowUserToDeleteRows = false;
            this.dgvXrefFiles.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvXrefFiles.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Col_UpdateChecked,
            this.Column4,
            this.Col_DesignPath,
            this.Col_DesignPath_MainDBPath,
            this.Col_DesignPath_MainFileName});
            this.dgvXrefFiles.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvXrefFiles.Location = new System.Drawing.Point(4, 33);
            this.dgvXrefFiles.Margin = new System.Windows.Forms.Padding(4);
            this.dgvXrefFiles.Name = "dgvXrefFiles";
            this.dgvXrefFiles.RowHeadersWidth = 62;
            this.dgvXrefFiles.RowTemplate.Height = 23;
            this.dgvXrefFiles.Size = new System.Drawing.Size(785, 269);
            this.dgvXrefFiles.TabIndex = 1;
            this.dgvXrefFiles.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.dgvXrefFiles_CellPainting);
            // 
            // Col_UpdateChecked
            // 
            this.Col_UpdateChecked.DataPropertyName = "update_checked";
            this.Col_UpdateChecked.HeaderText = "上传";
            this.Col_UpdateChecked.MinimumWidth = 8;
            this.Col_UpdateChecked.Name = "Col_UpdateChecked";
            this.Col_UpdateChecked.Width = 50;
            // 
            // Column4
            // 
            this.Column4.DataPropertyName = "file_name";
            this.Column4.HeaderText = "文件名";
            this.Column4.MinimumWidth = 8;
            this.Column4.Name = "Column4";
            this.Column4.ReadOnly = true;
            this.Column4.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.Column4.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Column4.Width = 150;
            // 
            // Col_DesignPath
            // 
            this.Col_DesignPath.DataPropertyName = "design_path";
            this.Col_DesignPath.HeaderText = "树节点显示";
            this.Col_DesignPath.MinimumWidth = 8;
            this.Col_DesignPath.Name = "Col_DesignPath";
            this.Col_DesignPath.ReadOnly = true;
            this.Col_DesignPath.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.Col_DesignPath.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Col_DesignPath.Width = 150;
            // 
            // Col_DesignPath_MainDBPath
            // 
            this.Col_DesignPath_MainDBPath.DataPropertyName = "main_db_path";
            this.Col_DesignPath_MainDBPath.HeaderText = "项目上目录";
            this.Col_DesignPath_MainDBPath.MinimumWidth = 8;
            this.Col_DesignPath_MainDBPath.Name = "Col_DesignPath_MainDBPath";
            this.Col_DesignPath_MainDBPath.ReadOnly = true;
            this.Col_DesignPath_MainDBPath.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.Col_DesignPath_MainDBPath.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Col_DesignPath_MainDBPath.Width = 80;
            // 
            // Col_DesignPath_MainFileName
            // 
            this.Col_DesignPath_MainFileName.DataPropertyName = "main_file_name";
            this.Col_DesignPath_MainFileName.HeaderText = "发现自";
            this.Col_DesignPath_MainFileName.MinimumWidth = 8;
            this.Col_DesignPath_MainFileName.Name = "Col_DesignPath_MainFileName";
            this.Col_DesignPath_MainFileName.ReadOnly = true;
            this.Col_DesignPath_MainFileName.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.Col_DesignPath_MainFileName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Col_DesignPath_MainFileName.Width = 300;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.treeCheckPublishDrawings);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Left;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(4);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(4, 12, 4, 4);
            this.groupBox1.Size = new System.Drawing.Size(390, 306);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "本图";
            // 
            // FrmSubmitFile
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1191, 632);
            this.Controls.Add(this.panel5);
            this.Controls.Add(this.panel2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.ImeMode = System.Windows.Forms.ImeMode.On;
            this.Margin = new System.Windows.Forms.Padding(6);
            this.MaximizeBox = false;
            this.Name = "FrmSubmitFile";
            this.Padding = new System.Windows.Forms.Padding(4);
            this.Text = "提交文件到图档服务器";
            this.panel2.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.panel18.ResumeLayout(false);
            this.panel18.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            this.panel5.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvXrefFiles)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
