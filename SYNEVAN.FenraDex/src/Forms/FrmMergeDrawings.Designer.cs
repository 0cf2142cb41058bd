namespace SYNEVAN.FenraDex.Forms
{
    partial class FrmMergeDrawings
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label labSpacing;
        private System.Windows.Forms.NumericUpDown numSpacing;
        private System.Windows.Forms.RadioButton rbHorizontal;
        private System.Windows.Forms.RadioButton rbVertical;
        private System.Windows.Forms.Label labTip;
        private System.Windows.Forms.CheckedListBox clbFiles;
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
            this.labSpacing = new System.Windows.Forms.Label();
            this.numSpacing = new System.Windows.Forms.NumericUpDown();
            this.rbHorizontal = new System.Windows.Forms.RadioButton();
            this.rbVertical = new System.Windows.Forms.RadioButton();
            this.labTip = new System.Windows.Forms.Label();
            this.clbFiles = new System.Windows.Forms.CheckedListBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labSpacing
            // 
            this.labSpacing.Location = new System.Drawing.Point(12, 15);
            this.labSpacing.Name = "labSpacing";
            this.labSpacing.Size = new System.Drawing.Size(50, 23);
            this.labSpacing.TabIndex = 0;
            this.labSpacing.Text = "间距：";
            // 
            // numSpacing
            // 
            this.numSpacing.Location = new System.Drawing.Point(68, 12);
            this.numSpacing.Name = "numSpacing";
            this.numSpacing.Size = new System.Drawing.Size(100, 23);
            this.numSpacing.TabIndex = 1;
            this.numSpacing.Maximum = new decimal(new int[] { 100000000, 0, 0, 0 });
            // 
            // rbHorizontal
            // 
            this.rbHorizontal.AutoSize = true;
            this.rbHorizontal.Location = new System.Drawing.Point(174, 12);
            this.rbHorizontal.Name = "rbHorizontal";
            this.rbHorizontal.TabIndex = 2;
            this.rbHorizontal.Text = "横向排列";
            this.rbHorizontal.Checked = true;
            // 
            // rbVertical
            // 
            this.rbVertical.AutoSize = true;
            this.rbVertical.Location = new System.Drawing.Point(256, 12);
            this.rbVertical.Name = "rbVertical";
            this.rbVertical.TabIndex = 3;
            this.rbVertical.Text = "纵向排列";
            // 
            // labTip
            // 
            this.labTip.Location = new System.Drawing.Point(12, 46);
            this.labTip.Name = "labTip";
            this.labTip.Size = new System.Drawing.Size(400, 23);
            this.labTip.TabIndex = 4;
            this.labTip.Text = "勾选要合并到当前图纸的图纸：";
            // 
            // clbFiles
            // 
            this.clbFiles.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.clbFiles.Location = new System.Drawing.Point(12, 74);
            this.clbFiles.Name = "clbFiles";
            this.clbFiles.Size = new System.Drawing.Size(456, 260);
            this.clbFiles.TabIndex = 5;
            this.clbFiles.CheckOnClick = true;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.btnOK.Location = new System.Drawing.Point(302, 346);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(80, 27);
            this.btnOK.TabIndex = 6;
            this.btnOK.Text = "确定";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.btnCancel.Location = new System.Drawing.Point(388, 346);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 27);
            this.btnCancel.TabIndex = 7;
            this.btnCancel.Text = "取消";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // FrmMergeDrawings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(480, 386);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.clbFiles);
            this.Controls.Add(this.labTip);
            this.Controls.Add(this.rbVertical);
            this.Controls.Add(this.rbHorizontal);
            this.Controls.Add(this.numSpacing);
            this.Controls.Add(this.labSpacing);
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.MinimizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "合并图纸";
            this.Name = "FrmMergeDrawings";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
