using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms
{
    public partial class FrmFileAttribute
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmFileAttribute));
            this.listViewResult = new System.Windows.Forms.ListView();
            this.colAttrName = new System.Windows.Forms.ColumnHeader();
            this.colAttrValue = new System.Windows.Forms.ColumnHeader();
            this.btnOpen = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabFile = new System.Windows.Forms.TabPage();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.txtError = new System.Windows.Forms.TextBox();
            this.lbCadVersion = new System.Windows.Forms.Label();
            this.lbFilePath = new System.Windows.Forms.Label();
            this.lbFileSzie = new System.Windows.Forms.Label();
            this.txtName = new System.Windows.Forms.Label();
            this.lbLoadDate = new System.Windows.Forms.Label();
            this.lbLoadUser = new System.Windows.Forms.Label();
            this.lbDba = new System.Windows.Forms.Label();
            this.lbFileSize = new System.Windows.Forms.Label();
            this.lbFilePath_2 = new System.Windows.Forms.Label();
            this.lbFileName = new System.Windows.Forms.Label();
            this.tabControl.SuspendLayout();
            this.tabFile.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // listViewResult
            // 
            this.listViewResult.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colAttrName,
            this.colAttrValue});
            this.listViewResult.FullRowSelect = true;
            this.listViewResult.GridLines = true;
            this.listViewResult.HideSelection = false;
            this.listViewResult.ImeMode = System.Windows.Forms.ImeMode.On;
            this.listViewResult.Location = new System.Drawing.Point(10, 195);
            this.listViewResult.Margin = new System.Windows.Forms.Padding(4);
            this.listViewResult.Name = "listViewResult";
            this.listViewResult.Size = new System.Drawing.Size(978, 301);
            this.listViewResult.TabIndex = 1;
            this.listViewResult.UseCompatibleStateImageBehavior = false;
            this.listViewResult.View = System.Windows.Forms.View.Details;
            // 
            // colAttrName
            // 
            this.colAttrName.Text = "属性";
            this.colAttrName.Width = 100;
            // 
            // colAttrValue
            // 
            this.colAttrValue.Text = "值";
            this.colAttrValue.Width = 520;
            // 
            // btnOpen
            // 
            this.btnOpen.ImeMode = System.Windows.Forms.ImeMode.On;
            this.btnOpen.Location = new System.Drawing.Point(717, 688);
            this.btnOpen.Margin = new System.Windows.Forms.Padding(4);
            this.btnOpen.Name = "btnOpen";
            this.btnOpen.Size = new System.Drawing.Size(112, 39);
            this.btnOpen.TabIndex = 1;
            this.btnOpen.Text = "打开路径";
            this.btnOpen.UseVisualStyleBackColor = true;
            this.btnOpen.Click += new System.EventHandler(this.btnOpen_Click);
            // 
            // btnClose
            // 
            this.btnClose.ImeMode = System.Windows.Forms.ImeMode.On;
            this.btnClose.Location = new System.Drawing.Point(894, 690);
            this.btnClose.Margin = new System.Windows.Forms.Padding(4);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(112, 39);
            this.btnClose.TabIndex = 1;
            this.btnClose.Text = "关闭";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.tabFile);
            this.tabControl.Location = new System.Drawing.Point(10, 9);
            this.tabControl.Margin = new System.Windows.Forms.Padding(4);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(1020, 672);
            this.tabControl.TabIndex = 2;
            // 
            // tabFile
            // 
            this.tabFile.Controls.Add(this.groupBox2);
            this.tabFile.Controls.Add(this.lbCadVersion);
            this.tabFile.Controls.Add(this.lbFilePath);
            this.tabFile.Controls.Add(this.lbFileSzie);
            this.tabFile.Controls.Add(this.txtName);
            this.tabFile.Controls.Add(this.lbLoadDate);
            this.tabFile.Controls.Add(this.lbLoadUser);
            this.tabFile.Controls.Add(this.lbDba);
            this.tabFile.Controls.Add(this.lbFileSize);
            this.tabFile.Controls.Add(this.lbFilePath_2);
            this.tabFile.Controls.Add(this.lbFileName);
            this.tabFile.Controls.Add(this.listViewResult);
            this.tabFile.Location = new System.Drawing.Point(4, 28);
            this.tabFile.Margin = new System.Windows.Forms.Padding(4);
            this.tabFile.Name = "tabFile";
            this.tabFile.Padding = new System.Windows.Forms.Padding(4);
            this.tabFile.Size = new System.Drawing.Size(1012, 640);
            this.tabFile.TabIndex = 0;
            this.tabFile.Text = "属性列表";
            this.tabFile.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.txtError);
            this.groupBox2.ImeMode = System.Windows.Forms.ImeMode.On;
            this.groupBox2.Location = new System.Drawing.Point(10, 508);
            this.groupBox2.Margin = new System.Windows.Forms.Padding(4);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Padding = new System.Windows.Forms.Padding(4);
            this.groupBox2.Size = new System.Drawing.Size(980, 112);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "处理出错原因";
            // 
            // txtError
            // 
            this.txtError.BackColor = System.Drawing.SystemColors.Window;
            this.txtError.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtError.ImeMode = System.Windows.Forms.ImeMode.On;
            this.txtError.Location = new System.Drawing.Point(4, 25);
            this.txtError.Margin = new System.Windows.Forms.Padding(4);
            this.txtError.Multiline = true;
            this.txtError.Name = "txtError";
            this.txtError.ReadOnly = true;
            this.txtError.Size = new System.Drawing.Size(972, 83);
            this.txtError.TabIndex = 0;
            // 
            // lbCadVersion
            // 
            this.lbCadVersion.AutoSize = true;
            this.lbCadVersion.ImeMode = System.Windows.Forms.ImeMode.On;
            this.lbCadVersion.Location = new System.Drawing.Point(118, 112);
            this.lbCadVersion.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbCadVersion.Name = "lbCadVersion";
            this.lbCadVersion.Size = new System.Drawing.Size(35, 18);
            this.lbCadVersion.TabIndex = 7;
            this.lbCadVersion.Text = "无";
            // 
            // lbFilePath
            // 
            this.lbFilePath.ImeMode = System.Windows.Forms.ImeMode.On;
            this.lbFilePath.Location = new System.Drawing.Point(120, 144);
            this.lbFilePath.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbFilePath.Name = "lbFilePath";
            this.lbFilePath.Size = new System.Drawing.Size(870, 44);
            this.lbFilePath.TabIndex = 9;
            this.lbFilePath.Text = "无";
            // 
            // lbFileSzie
            // 
            this.lbFileSzie.AutoSize = true;
            this.lbFileSzie.ImeMode = System.Windows.Forms.ImeMode.On;
            this.lbFileSzie.Location = new System.Drawing.Point(118, 78);
            this.lbFileSzie.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbFileSzie.Name = "lbFileSzie";
            this.lbFileSzie.Size = new System.Drawing.Size(35, 18);
            this.lbFileSzie.TabIndex = 8;
            this.lbFileSzie.Text = "无";
            // 
            // txtName
            // 
            this.txtName.AutoSize = true;
            this.txtName.ImeMode = System.Windows.Forms.ImeMode.On;
            this.txtName.Location = new System.Drawing.Point(120, 45);
            this.txtName.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.txtName.Name = "txtName";
            this.txtName.Size = new System.Drawing.Size(35, 18);
            this.txtName.TabIndex = 11;
            this.txtName.Text = "无";
            // 
            // lbLoadDate
            // 
            this.lbLoadDate.AutoSize = true;
            this.lbLoadDate.ImeMode = System.Windows.Forms.ImeMode.On;
            this.lbLoadDate.Location = new System.Drawing.Point(120, 12);
            this.lbLoadDate.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbLoadDate.Name = "lbLoadDate";
            this.lbLoadDate.Size = new System.Drawing.Size(35, 18);
            this.lbLoadDate.TabIndex = 10;
            this.lbLoadDate.Text = "无";
            // 
            // lbLoadUser
            // 
            this.lbLoadUser.AutoSize = true;
            this.lbLoadUser.ImeMode = System.Windows.Forms.ImeMode.On;
            this.lbLoadUser.Location = new System.Drawing.Point(21, 112);
            this.lbLoadUser.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbLoadUser.Name = "lbLoadUser";
            this.lbLoadUser.Size = new System.Drawing.Size(98, 18);
            this.lbLoadUser.TabIndex = 4;
            this.lbLoadUser.Text = "文件CAD版本:";
            // 
            // lbDba
            // 
            this.lbDba.AutoSize = true;
            this.lbDba.ImeMode = System.Windows.Forms.ImeMode.On;
            this.lbDba.Location = new System.Drawing.Point(21, 144);
            this.lbDba.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbDba.Name = "lbDba";
            this.lbDba.Size = new System.Drawing.Size(98, 18);
            this.lbDba.TabIndex = 3;
            this.lbDba.Text = "文件所在路径:";
            // 
            // lbFileSize
            // 
            this.lbFileSize.AutoSize = true;
            this.lbFileSize.ImeMode = System.Windows.Forms.ImeMode.On;
            this.lbFileSize.Location = new System.Drawing.Point(21, 80);
            this.lbFileSize.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbFileSize.Name = "lbFileSize";
            this.lbFileSize.Size = new System.Drawing.Size(98, 18);
            this.lbFileSize.TabIndex = 2;
            this.lbFileSize.Text = "文件物理大小:";
            // 
            // lbFilePath_2
            // 
            this.lbFilePath_2.AutoSize = true;
            this.lbFilePath_2.ImeMode = System.Windows.Forms.ImeMode.On;
            this.lbFilePath_2.Location = new System.Drawing.Point(21, 46);
            this.lbFilePath_2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbFilePath_2.Name = "lbFilePath_2";
            this.lbFilePath_2.Size = new System.Drawing.Size(98, 18);
            this.lbFilePath_2.TabIndex = 6;
            this.lbFilePath_2.Text = "所属专业名称:";
            // 
            // lbFileName
            // 
            this.lbFileName.AutoSize = true;
            this.lbFileName.ImeMode = System.Windows.Forms.ImeMode.On;
            this.lbFileName.Location = new System.Drawing.Point(21, 14);
            this.lbFileName.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbFileName.Name = "lbFileName";
            this.lbFileName.Size = new System.Drawing.Size(98, 18);
            this.lbFileName.TabIndex = 5;
            this.lbFileName.Text = "当前文件名称:";
            // 
            // FrmFileAttribute
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1041, 736);
            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnOpen);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.ImeMode = System.Windows.Forms.ImeMode.On;
            this.Margin = new System.Windows.Forms.Padding(6);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmFileAttribute";
            this.Text = "文件属性";
            this.tabControl.ResumeLayout(false);
            this.tabFile.ResumeLayout(false);
            this.tabFile.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
        private ListView listViewResult;
        private ColumnHeader colAttrName;
        private ColumnHeader colAttrValue;
        private Button btnOpen;
        private Button btnClose;
        private ToolTip toolTip;
        private TabControl tabControl;
        private TabPage tabFile;
        private Label lbCadVersion;
        private Label lbFilePath;
        private Label lbFileSzie;
        private Label txtName;
        private Label lbLoadDate;
        private Label lbLoadUser;
        private Label lbDba;
        private Label lbFileSize;
        private Label lbFilePath_2;
        private Label lbFileName;
        private GroupBox groupBox2;
        private TextBox txtError;
    }
}
