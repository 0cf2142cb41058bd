namespace SYNEVAN.FenraDex.Forms
{
    partial class FrmUpdateDrawingNos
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmUpdateDrawingNos));
            this.panelBottom = new System.Windows.Forms.Panel();
            this.showNextPageBtn = new System.Windows.Forms.Button();
            this.lbHint = new System.Windows.Forms.Label();
            this.confirmOldBtn = new System.Windows.Forms.Button();
            this.confirmGetBtn = new System.Windows.Forms.Button();
            this.dgvList = new System.Windows.Forms.DataGridView();
            this.colCheck = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.colSAVEDRAWINGLIB = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colLayout = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colDrawingNo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colTZMLDrawingNo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.panelMain = new System.Windows.Forms.Panel();
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.panelBottom.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvList)).BeginInit();
            this.panelMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelBottom
            // 
            this.panelBottom.Controls.Add(this.showNextPageBtn);
            this.panelBottom.Controls.Add(this.lbHint);
            this.panelBottom.Controls.Add(this.confirmOldBtn);
            this.panelBottom.Controls.Add(this.confirmGetBtn);
            this.panelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelBottom.Location = new System.Drawing.Point(0, 488);
            this.panelBottom.Margin = new System.Windows.Forms.Padding(4);
            this.panelBottom.Name = "panelBottom";
            this.panelBottom.Size = new System.Drawing.Size(1041, 68);
            this.panelBottom.TabIndex = 11;
            // 
            // showNextPageBtn
            // 
            this.showNextPageBtn.Location = new System.Drawing.Point(549, 16);
            this.showNextPageBtn.Margin = new System.Windows.Forms.Padding(4);
            this.showNextPageBtn.Name = "showNextPageBtn";
            this.showNextPageBtn.Size = new System.Drawing.Size(112, 39);
            this.showNextPageBtn.TabIndex = 5;
            this.showNextPageBtn.Text = "下一页";
            this.showNextPageBtn.UseVisualStyleBackColor = true;
            this.showNextPageBtn.Click += new System.EventHandler(this.ShowNextPageBtn_Click);
            // 
            // lbHint
            // 
            this.lbHint.AutoSize = true;
            this.lbHint.Location = new System.Drawing.Point(34, 22);
            this.lbHint.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbHint.Name = "lbHint";
            this.lbHint.Size = new System.Drawing.Size(296, 18);
            this.lbHint.TabIndex = 4;
            this.lbHint.Text = "请勾选需要更新图号的图框";
            this.lbHint.Visible = false;
            // 
            // confirmOldBtn
            // 
            this.confirmOldBtn.Location = new System.Drawing.Point(877, 15);
            this.confirmOldBtn.Margin = new System.Windows.Forms.Padding(4);
            this.confirmOldBtn.Name = "confirmOldBtn";
            this.confirmOldBtn.Size = new System.Drawing.Size(112, 39);
            this.confirmOldBtn.TabIndex = 3;
            this.confirmOldBtn.Text = "取消";
            this.confirmOldBtn.UseVisualStyleBackColor = true;
            this.confirmOldBtn.Visible = false;
            this.confirmOldBtn.Click += new System.EventHandler(this.ConfirmOldBtn_Click);
            // 
            // confirmGetBtn
            // 
            this.confirmGetBtn.Location = new System.Drawing.Point(713, 16);
            this.confirmGetBtn.Margin = new System.Windows.Forms.Padding(4);
            this.confirmGetBtn.Name = "confirmGetBtn";
            this.confirmGetBtn.Size = new System.Drawing.Size(112, 39);
            this.confirmGetBtn.TabIndex = 0;
            this.confirmGetBtn.Text = "确定";
            this.confirmGetBtn.UseVisualStyleBackColor = true;
            this.confirmGetBtn.Visible = false;
            this.confirmGetBtn.Click += new System.EventHandler(this.ConfirmGetBtn_Click);
            // 
            // dgvList
            // 
            this.dgvList.AllowUserToAddRows = false;
            this.dgvList.AllowUserToDeleteRows = false;
            this.dgvList.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dgvList.ColumnHeadersHeight = 34;
            this.dgvList.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colCheck,
            this.colSAVEDRAWINGLIB,
            this.colLayout,
            this.colDrawingNo,
            this.colTZMLDrawingNo});
            this.dgvList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvList.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.dgvList.Location = new System.Drawing.Point(0, 0);
            this.dgvList.Margin = new System.Windows.Forms.Padding(4);
            this.dgvList.Name = "dgvList";
            this.dgvList.RowHeadersWidth = 20;
            this.dgvList.RowTemplate.Height = 23;
            this.dgvList.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvList.Size = new System.Drawing.Size(1041, 488);
            this.dgvList.TabIndex = 12;
            this.dgvList.Visible = false;
            // 
            // colCheck
            // 
            this.colCheck.DataPropertyName = "NewDrawingNo";
            this.colCheck.HeaderText = "选择";
            this.colCheck.MinimumWidth = 8;
            this.colCheck.Name = "colCheck";
            this.colCheck.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.colCheck.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.colCheck.Width = 70;
            // 
            // colSAVEDRAWINGLIB
            // 
            this.colSAVEDRAWINGLIB.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.colSAVEDRAWINGLIB.DataPropertyName = "Folder_ID";
            this.colSAVEDRAWINGLIB.HeaderText = "文件";
            this.colSAVEDRAWINGLIB.MinimumWidth = 8;
            this.colSAVEDRAWINGLIB.Name = "colSAVEDRAWINGLIB";
            this.colSAVEDRAWINGLIB.ReadOnly = true;
            // 
            // colLayout
            // 
            this.colLayout.DataPropertyName = "Layout";
            this.colLayout.HeaderText = "布局";
            this.colLayout.MinimumWidth = 8;
            this.colLayout.Name = "colLayout";
            this.colLayout.ReadOnly = true;
            this.colLayout.Width = 160;
            // 
            // colDrawingNo
            // 
            this.colDrawingNo.DataPropertyName = "DrawingNo";
            this.colDrawingNo.HeaderText = "原图号";
            this.colDrawingNo.MinimumWidth = 8;
            this.colDrawingNo.Name = "colDrawingNo";
            this.colDrawingNo.ReadOnly = true;
            this.colDrawingNo.Width = 160;
            // 
            // colTZMLDrawingNo
            // 
            this.colTZMLDrawingNo.DataPropertyName = "TZMLDrawingNo";
            this.colTZMLDrawingNo.HeaderText = "新图号";
            this.colTZMLDrawingNo.MinimumWidth = 8;
            this.colTZMLDrawingNo.Name = "colTZMLDrawingNo";
            this.colTZMLDrawingNo.ReadOnly = true;
            this.colTZMLDrawingNo.Width = 160;
            // 
            // panelMain
            // 
            this.panelMain.Controls.Add(this.dgvList);
            this.panelMain.Controls.Add(this.treeView1);
            this.panelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelMain.Location = new System.Drawing.Point(0, 0);
            this.panelMain.Margin = new System.Windows.Forms.Padding(4);
            this.panelMain.Name = "panelMain";
            this.panelMain.Size = new System.Drawing.Size(1041, 488);
            this.panelMain.TabIndex = 13;
            // 
            // treeView1
            // 
            this.treeView1.CheckBoxes = true;
            this.treeView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView1.Location = new System.Drawing.Point(0, 0);
            this.treeView1.Margin = new System.Windows.Forms.Padding(4);
            this.treeView1.Name = "treeView1";
            this.treeView1.Size = new System.Drawing.Size(1041, 488);
            this.treeView1.TabIndex = 13;
            // 
            // FrmUpdateDrawingNos
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1041, 556);
            this.Controls.Add(this.panelMain);
            this.Controls.Add(this.panelBottom);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(6);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmUpdateDrawingNos";
            this.Text = "更新图号";
            this.panelBottom.ResumeLayout(false);
            this.panelBottom.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvList)).EndInit();
            this.panelMain.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Panel panelBottom;
        private System.Windows.Forms.Button confirmOldBtn;
        private System.Windows.Forms.Button confirmGetBtn;
        private System.Windows.Forms.DataGridView dgvList;
        private System.Windows.Forms.Label lbHint;
        private System.Windows.Forms.Panel panelMain;
        private System.Windows.Forms.TreeView treeView1;
        private System.Windows.Forms.Button showNextPageBtn;
        private System.Windows.Forms.DataGridViewCheckBoxColumn colCheck;
        private System.Windows.Forms.DataGridViewTextBoxColumn colSAVEDRAWINGLIB;
        private System.Windows.Forms.DataGridViewTextBoxColumn colLayout;
        private System.Windows.Forms.DataGridViewTextBoxColumn colDrawingNo;
        private System.Windows.Forms.DataGridViewTextBoxColumn colTZMLDrawingNo;
    }
}
