namespace SYNEVAN.FenraDex.Forms
{
    partial class FrmInsertExternalRef
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label labX;
        private System.Windows.Forms.NumericUpDown numX;
        private System.Windows.Forms.Label labY;
        private System.Windows.Forms.NumericUpDown numY;
        private System.Windows.Forms.Label labScale;
        private System.Windows.Forms.NumericUpDown numScale;
        private System.Windows.Forms.Label labRotation;
        private System.Windows.Forms.NumericUpDown numRotation;
        private System.Windows.Forms.CheckBox cbOverlay;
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
            this.labX = new System.Windows.Forms.Label();
            this.numX = new System.Windows.Forms.NumericUpDown();
            this.labY = new System.Windows.Forms.Label();
            this.numY = new System.Windows.Forms.NumericUpDown();
            this.labScale = new System.Windows.Forms.Label();
            this.numScale = new System.Windows.Forms.NumericUpDown();
            this.labRotation = new System.Windows.Forms.Label();
            this.numRotation = new System.Windows.Forms.NumericUpDown();
            this.cbOverlay = new System.Windows.Forms.CheckBox();
            this.treeViewFile = new System.Windows.Forms.TreeView();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labX
            // 
            this.labX.Location = new System.Drawing.Point(12, 15);
            this.labX.Name = "labX";
            this.labX.Size = new System.Drawing.Size(70, 23);
            this.labX.TabIndex = 0;
            this.labX.Text = "插入点 X：";
            // 
            // numX
            // 
            this.numX.Location = new System.Drawing.Point(88, 12);
            this.numX.Name = "numX";
            this.numX.Size = new System.Drawing.Size(100, 23);
            this.numX.TabIndex = 1;
            this.numX.Maximum = new decimal(new int[] { 100000000, 0, 0, 0 });
            this.numX.DecimalPlaces = 2;
            // 
            // labY
            // 
            this.labY.Location = new System.Drawing.Point(194, 15);
            this.labY.Name = "labY";
            this.labY.Size = new System.Drawing.Size(30, 23);
            this.labY.TabIndex = 2;
            this.labY.Text = "Y：";
            // 
            // numY
            // 
            this.numY.Location = new System.Drawing.Point(230, 12);
            this.numY.Name = "numY";
            this.numY.Size = new System.Drawing.Size(100, 23);
            this.numY.TabIndex = 3;
            this.numY.Maximum = new decimal(new int[] { 100000000, 0, 0, 0 });
            this.numY.DecimalPlaces = 2;
            // 
            // labScale
            // 
            this.labScale.Location = new System.Drawing.Point(12, 46);
            this.labScale.Name = "labScale";
            this.labScale.Size = new System.Drawing.Size(70, 23);
            this.labScale.TabIndex = 4;
            this.labScale.Text = "比例：";
            // 
            // numScale
            // 
            this.numScale.Location = new System.Drawing.Point(88, 43);
            this.numScale.Name = "numScale";
            this.numScale.Size = new System.Drawing.Size(100, 23);
            this.numScale.TabIndex = 5;
            this.numScale.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this.numScale.DecimalPlaces = 2;
            // 
            // labRotation
            // 
            this.labRotation.Location = new System.Drawing.Point(194, 46);
            this.labRotation.Name = "labRotation";
            this.labRotation.Size = new System.Drawing.Size(50, 23);
            this.labRotation.TabIndex = 6;
            this.labRotation.Text = "旋转：";
            // 
            // numRotation
            // 
            this.numRotation.Location = new System.Drawing.Point(250, 43);
            this.numRotation.Name = "numRotation";
            this.numRotation.Size = new System.Drawing.Size(80, 23);
            this.numRotation.TabIndex = 7;
            this.numRotation.Maximum = new decimal(new int[] { 360, 0, 0, 0 });
            this.numRotation.DecimalPlaces = 1;
            // 
            // cbOverlay
            // 
            this.cbOverlay.AutoSize = true;
            this.cbOverlay.Location = new System.Drawing.Point(336, 43);
            this.cbOverlay.Name = "cbOverlay";
            this.cbOverlay.TabIndex = 8;
            this.cbOverlay.Text = "覆盖型";
            // 
            // treeViewFile
            // 
            this.treeViewFile.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.treeViewFile.Location = new System.Drawing.Point(12, 74);
            this.treeViewFile.Name = "treeViewFile";
            this.treeViewFile.Size = new System.Drawing.Size(496, 300);
            this.treeViewFile.TabIndex = 9;
            this.treeViewFile.HideSelection = false;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.btnOK.Location = new System.Drawing.Point(342, 386);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(80, 27);
            this.btnOK.TabIndex = 10;
            this.btnOK.Text = "挂接";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.btnCancel.Location = new System.Drawing.Point(428, 386);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 27);
            this.btnCancel.TabIndex = 11;
            this.btnCancel.Text = "取消";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // FrmInsertExternalRef
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(520, 426);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.treeViewFile);
            this.Controls.Add(this.cbOverlay);
            this.Controls.Add(this.numRotation);
            this.Controls.Add(this.labRotation);
            this.Controls.Add(this.numScale);
            this.Controls.Add(this.labScale);
            this.Controls.Add(this.numY);
            this.Controls.Add(this.labY);
            this.Controls.Add(this.numX);
            this.Controls.Add(this.labX);
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.MinimizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "外部参照";
            this.Name = "FrmInsertExternalRef";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
