namespace SYNEVAN.FenraDex.CADExt.Forms
{
    partial class FrmSysConfig
    {
        #region Windows Form Designer generated code

        /// <summary>
        /// 设计器支持所需的方法
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.checkBox2 = new System.Windows.Forms.CheckBox();
            this.checkBox3 = new System.Windows.Forms.CheckBox();
            this.checkBox4 = new System.Windows.Forms.CheckBox();
            this.checkBox5 = new System.Windows.Forms.CheckBox();
            this.checkBox6 = new System.Windows.Forms.CheckBox();
            this.checkBox7 = new System.Windows.Forms.CheckBox();
            this.checkBox8 = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.numericUpDown1 = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.numericUpDown2 = new System.Windows.Forms.NumericUpDown();
            this.checkBox9 = new System.Windows.Forms.CheckBox();
            this.checkBox10 = new System.Windows.Forms.CheckBox();
            this.checkBox11 = new System.Windows.Forms.CheckBox();
            this.checkBox12 = new System.Windows.Forms.CheckBox();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.panel2 = new System.Windows.Forms.Panel();
            this.button3 = new System.Windows.Forms.Button();
            this.button4 = new System.Windows.Forms.Button();
            this.button5 = new System.Windows.Forms.Button();
            this.button6 = new System.Windows.Forms.Button();
            this.button7 = new System.Windows.Forms.Button();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.label3 = new System.Windows.Forms.Label();
            this.cbbhappendtype = new System.Windows.Forms.ComboBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.panel2.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.TabIndex = 0;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.checkBox1);
            this.tabPage1.Controls.Add(this.checkBox2);
            this.tabPage1.Controls.Add(this.checkBox3);
            this.tabPage1.Controls.Add(this.checkBox4);
            this.tabPage1.Controls.Add(this.checkBox5);
            this.tabPage1.Controls.Add(this.checkBox6);
            this.tabPage1.Controls.Add(this.checkBox7);
            this.tabPage1.Controls.Add(this.checkBox8);
            this.tabPage1.Controls.Add(this.label1);
            this.tabPage1.Controls.Add(this.numericUpDown1);
            this.tabPage1.Controls.Add(this.label2);
            this.tabPage1.Controls.Add(this.numericUpDown2);
            this.tabPage1.Controls.Add(this.checkBox9);
            this.tabPage1.Controls.Add(this.checkBox10);
            this.tabPage1.Controls.Add(this.checkBox11);
            this.tabPage1.Controls.Add(this.checkBox12);
            this.tabPage1.Text = "图纸对比";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.UseVisualStyleBackColor = true;
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.TabIndex = 1;
            // 
            // checkBox1
            // 
            this.checkBox1.Location = new System.Drawing.Point(8, 12);
            this.checkBox1.Size = new System.Drawing.Size(140, 24);
            this.checkBox1.Text = "点击对比";
            this.checkBox1.AutoSize = true;
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.TabIndex = 2;
            this.checkBox1.CheckedChanged += new System.EventHandler(this.chkCompareClick_CheckedChanged);
            // 
            // checkBox2
            // 
            this.checkBox2.Location = new System.Drawing.Point(154, 12);
            this.checkBox2.Size = new System.Drawing.Size(140, 24);
            this.checkBox2.Text = "显示次数";
            this.checkBox2.AutoSize = true;
            this.checkBox2.Name = "checkBox2";
            this.checkBox2.TabIndex = 3;
            this.checkBox2.CheckedChanged += new System.EventHandler(this.chkShowTimes_CheckedChanged);
            // 
            // checkBox3
            // 
            this.checkBox3.Location = new System.Drawing.Point(8, 42);
            this.checkBox3.Size = new System.Drawing.Size(140, 24);
            this.checkBox3.Text = "双图对比";
            this.checkBox3.AutoSize = true;
            this.checkBox3.Name = "checkBox3";
            this.checkBox3.TabIndex = 4;
            this.checkBox3.CheckedChanged += new System.EventHandler(this.chkDoubleCompareTrial_CheckedChanged);
            // 
            // checkBox4
            // 
            this.checkBox4.Location = new System.Drawing.Point(154, 42);
            this.checkBox4.Size = new System.Drawing.Size(140, 24);
            this.checkBox4.Text = "图层对比";
            this.checkBox4.AutoSize = true;
            this.checkBox4.Name = "checkBox4";
            this.checkBox4.TabIndex = 5;
            this.checkBox4.CheckedChanged += new System.EventHandler(this.chkComparelayerDouble_CheckedChanged);
            // 
            // checkBox5
            // 
            this.checkBox5.Location = new System.Drawing.Point(8, 72);
            this.checkBox5.Size = new System.Drawing.Size(140, 24);
            this.checkBox5.Text = "彩色显示";
            this.checkBox5.AutoSize = true;
            this.checkBox5.Name = "checkBox5";
            this.checkBox5.TabIndex = 6;
            this.checkBox5.CheckedChanged += new System.EventHandler(this.chkColorClick_CheckedChanged);
            // 
            // checkBox6
            // 
            this.checkBox6.Location = new System.Drawing.Point(154, 72);
            this.checkBox6.Size = new System.Drawing.Size(140, 24);
            this.checkBox6.Text = "黑白显示";
            this.checkBox6.AutoSize = true;
            this.checkBox6.Name = "checkBox6";
            this.checkBox6.TabIndex = 7;
            this.checkBox6.CheckedChanged += new System.EventHandler(this.chkBlackWhite_CheckedChanged);
            // 
            // checkBox7
            // 
            this.checkBox7.Location = new System.Drawing.Point(8, 102);
            this.checkBox7.Size = new System.Drawing.Size(140, 24);
            this.checkBox7.Text = "对比前比较差异";
            this.checkBox7.AutoSize = true;
            this.checkBox7.Name = "checkBox7";
            this.checkBox7.TabIndex = 8;
            this.checkBox7.CheckedChanged += new System.EventHandler(this.chkDiffBeforeCompare_CheckedChanged);
            // 
            // checkBox8
            // 
            this.checkBox8.Location = new System.Drawing.Point(154, 102);
            this.checkBox8.Size = new System.Drawing.Size(140, 24);
            this.checkBox8.Text = "移动后比较差异";
            this.checkBox8.AutoSize = true;
            this.checkBox8.Name = "checkBox8";
            this.checkBox8.TabIndex = 9;
            this.checkBox8.CheckedChanged += new System.EventHandler(this.chkDiffAfterMove_CheckedChanged);
            this.checkBox8.Click += new System.EventHandler(this.chkDiffAfterMove_Click);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 132);
            this.label1.Size = new System.Drawing.Size(70, 24);
            this.label1.Text = "移动距离";
            this.label1.Name = "label1";
            this.label1.TabIndex = 10;
            // 
            // numericUpDown1
            // 
            this.numericUpDown1.Location = new System.Drawing.Point(84, 132);
            this.numericUpDown1.Size = new System.Drawing.Size(80, 24);
            this.numericUpDown1.Name = "numericUpDown1";
            this.numericUpDown1.TabIndex = 11;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(170, 132);
            this.label2.Size = new System.Drawing.Size(70, 24);
            this.label2.Text = "移动角度";
            this.label2.Name = "label2";
            this.label2.TabIndex = 12;
            // 
            // numericUpDown2
            // 
            this.numericUpDown2.Location = new System.Drawing.Point(246, 132);
            this.numericUpDown2.Size = new System.Drawing.Size(80, 24);
            this.numericUpDown2.Name = "numericUpDown2";
            this.numericUpDown2.TabIndex = 13;
            // 
            // checkBox9
            // 
            this.checkBox9.Location = new System.Drawing.Point(8, 162);
            this.checkBox9.Size = new System.Drawing.Size(140, 24);
            this.checkBox9.Text = "按相似数量";
            this.checkBox9.AutoSize = true;
            this.checkBox9.Name = "checkBox9";
            this.checkBox9.TabIndex = 14;
            this.checkBox9.CheckedChanged += new System.EventHandler(this.chkSimilarityNum_CheckedChanged);
            // 
            // checkBox10
            // 
            this.checkBox10.Location = new System.Drawing.Point(154, 162);
            this.checkBox10.Size = new System.Drawing.Size(140, 24);
            this.checkBox10.Text = "按相似度";
            this.checkBox10.AutoSize = true;
            this.checkBox10.Name = "checkBox10";
            this.checkBox10.TabIndex = 15;
            this.checkBox10.CheckedChanged += new System.EventHandler(this.chkSimilarityDegree_CheckedChanged);
            // 
            // checkBox11
            // 
            this.checkBox11.Location = new System.Drawing.Point(8, 192);
            this.checkBox11.Size = new System.Drawing.Size(140, 24);
            this.checkBox11.Text = "对比";
            this.checkBox11.AutoSize = true;
            this.checkBox11.Name = "checkBox11";
            this.checkBox11.TabIndex = 16;
            this.checkBox11.Click += new System.EventHandler(this.chkCompare_Click);
            // 
            // checkBox12
            // 
            this.checkBox12.Location = new System.Drawing.Point(154, 192);
            this.checkBox12.Size = new System.Drawing.Size(140, 24);
            this.checkBox12.Text = "与当前图对比";
            this.checkBox12.AutoSize = true;
            this.checkBox12.Name = "checkBox12";
            this.checkBox12.TabIndex = 17;
            this.checkBox12.Click += new System.EventHandler(this.chkCurrentCompare_Click);
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.dataGridView1);
            this.tabPage2.Controls.Add(this.panel2);
            this.tabPage2.Text = "查询字段";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.UseVisualStyleBackColor = true;
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.TabIndex = 18;
            // 
            // dataGridView1
            // 
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {this.column1, this.column2, this.column3});
            this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView1.AutoGenerateColumns = false;
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView1.MultiSelect = false;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.TabIndex = 19;
            this.dataGridView1.DoubleClick += new System.EventHandler(this.dataGridView1_CellContentDoubleClick);
            // 
            // column1
            // 
            this.column1.HeaderText = "显示名称";
            this.column1.DataPropertyName = "ParamLabel";
            this.column1.Name = "column1";
            // 
            // column2
            // 
            this.column2.HeaderText = "字段名";
            this.column2.DataPropertyName = "ParamName";
            this.column2.Name = "column2";
            // 
            // column3
            // 
            this.column3.HeaderText = "类型";
            this.column3.DataPropertyName = "ParamType";
            this.column3.Name = "column3";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.button3);
            this.panel2.Controls.Add(this.button4);
            this.panel2.Controls.Add(this.button5);
            this.panel2.Controls.Add(this.button6);
            this.panel2.Controls.Add(this.button7);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel2.Width = 90;
            this.panel2.Name = "panel2";
            this.panel2.TabIndex = 20;
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(8, 6);
            this.button3.Size = new System.Drawing.Size(75, 26);
            this.button3.Text = "添加";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Name = "button3";
            this.button3.TabIndex = 21;
            this.button3.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // button4
            // 
            this.button4.Location = new System.Drawing.Point(8, 38);
            this.button4.Size = new System.Drawing.Size(75, 26);
            this.button4.Text = "删除";
            this.button4.UseVisualStyleBackColor = true;
            this.button4.Name = "button4";
            this.button4.TabIndex = 22;
            this.button4.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // button5
            // 
            this.button5.Location = new System.Drawing.Point(8, 70);
            this.button5.Size = new System.Drawing.Size(75, 26);
            this.button5.Text = "修改";
            this.button5.UseVisualStyleBackColor = true;
            this.button5.Name = "button5";
            this.button5.TabIndex = 23;
            this.button5.Click += new System.EventHandler(this.btnModify_Click);
            // 
            // button6
            // 
            this.button6.Location = new System.Drawing.Point(8, 102);
            this.button6.Size = new System.Drawing.Size(75, 26);
            this.button6.Text = "上移";
            this.button6.UseVisualStyleBackColor = true;
            this.button6.Name = "button6";
            this.button6.TabIndex = 24;
            this.button6.Click += new System.EventHandler(this.btnMoveUp_Click);
            // 
            // button7
            // 
            this.button7.Location = new System.Drawing.Point(8, 134);
            this.button7.Size = new System.Drawing.Size(75, 26);
            this.button7.Text = "下移";
            this.button7.UseVisualStyleBackColor = true;
            this.button7.Name = "button7";
            this.button7.TabIndex = 25;
            this.button7.Click += new System.EventHandler(this.btnMoveDown_Click);
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.label3);
            this.tabPage3.Controls.Add(this.cbbhappendtype);
            this.tabPage3.Text = "磁盘";
            this.tabPage3.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage3.UseVisualStyleBackColor = true;
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.TabIndex = 26;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(8, 12);
            this.label3.Size = new System.Drawing.Size(70, 24);
            this.label3.Text = "道路使用";
            this.label3.Name = "label3";
            this.label3.TabIndex = 27;
            // 
            // cbbhappendtype
            // 
            this.cbbhappendtype.Location = new System.Drawing.Point(84, 12);
            this.cbbhappendtype.Size = new System.Drawing.Size(160, 24);
            this.cbbhappendtype.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbbhappendtype.Name = "cbbhappendtype";
            this.cbbhappendtype.TabIndex = 28;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.button1);
            this.panel1.Controls.Add(this.button2);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Height = 40;
            this.panel1.Name = "panel1";
            this.panel1.TabIndex = 29;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(300, 8);
            this.button1.Size = new System.Drawing.Size(80, 26);
            this.button1.Text = "确定";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Name = "button1";
            this.button1.TabIndex = 30;
            this.button1.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(386, 8);
            this.button2.Size = new System.Drawing.Size(80, 26);
            this.button2.Text = "关闭";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Name = "button2";
            this.button2.TabIndex = 31;
            this.button2.Click += new System.EventHandler(this.BtnClose_Click);
            // 
            // FrmSysConfig
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(480, 380);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.panel1);
            this.Name = "FrmSysConfig";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "系统配置";
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.panel1.ResumeLayout(false);
            this.tabPage3.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

    }
}
