namespace SYNEVAN.FenraDex.Forms
{
    partial class FrmAddLenBlock
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label labLeng;
        private System.Windows.Forms.NumericUpDown numLeng;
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
            this.labLeng = new System.Windows.Forms.Label();
            this.numLeng = new System.Windows.Forms.NumericUpDown();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labLeng
            // 
            this.labLeng.Location = new System.Drawing.Point(12, 15);
            this.labLeng.Name = "labLeng";
            this.labLeng.Size = new System.Drawing.Size(80, 23);
            this.labLeng.TabIndex = 0;
            this.labLeng.Text = "加长长度：";
            // 
            // numLeng
            // 
            this.numLeng.Location = new System.Drawing.Point(98, 12);
            this.numLeng.Name = "numLeng";
            this.numLeng.Size = new System.Drawing.Size(200, 23);
            this.numLeng.TabIndex = 1;
            this.numLeng.Maximum = new decimal(new int[] { 1000000, 0, 0, 0 });
            this.numLeng.DecimalPlaces = 2;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.btnOK.Location = new System.Drawing.Point(142, 47);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(80, 27);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "确定";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.btnCancel.Location = new System.Drawing.Point(228, 47);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 27);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "取消";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // FrmAddLenBlock
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(320, 87);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.numLeng);
            this.Controls.Add(this.labLeng);
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "加长";
            this.Name = "FrmAddLenBlock";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
