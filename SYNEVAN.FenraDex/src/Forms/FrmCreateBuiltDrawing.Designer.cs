namespace SYNEVAN.FenraDex.Forms
{
    partial class FrmCreateBuiltDrawing
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label labName;
        private System.Windows.Forms.TextBox txtDrawingType;
        private System.Windows.Forms.TreeView treeViewFile;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.labName = new System.Windows.Forms.Label();
            this.txtDrawingType = new System.Windows.Forms.TextBox();
            this.treeViewFile = new System.Windows.Forms.TreeView();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labName
            // 
            this.labName.Location = new System.Drawing.Point(12, 15);
            this.labName.Name = "labName";
            this.labName.Size = new System.Drawing.Size(80, 23);
            this.labName.TabIndex = 0;
            this.labName.Text = "图纸名称：";
            // 
            // txtDrawingType
            // 
            this.txtDrawingType.Location = new System.Drawing.Point(98, 12);
            this.txtDrawingType.Name = "txtDrawingType";
            this.txtDrawingType.Size = new System.Drawing.Size(364, 23);
            this.txtDrawingType.TabIndex = 1;
            // 
            // treeViewFile
            // 
            this.treeViewFile.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.treeViewFile.Location = new System.Drawing.Point(12, 43);
            this.treeViewFile.Name = "treeViewFile";
            this.treeViewFile.Size = new System.Drawing.Size(456, 300);
            this.treeViewFile.TabIndex = 2;
            this.treeViewFile.CheckBoxes = true;
            this.treeViewFile.HideSelection = false;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.btnOK.Location = new System.Drawing.Point(302, 355);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(80, 27);
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "确定";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.btnCancel.Location = new System.Drawing.Point(388, 355);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 27);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "取消";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // FrmCreateBuiltDrawing
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(480, 395);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.treeViewFile);
            this.Controls.Add(this.txtDrawingType);
            this.Controls.Add(this.labName);
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.MinimizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "生成构造柱图";
            this.Name = "FrmCreateBuiltDrawing";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
