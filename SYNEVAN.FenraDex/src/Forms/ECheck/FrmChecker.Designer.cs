namespace SYNEVAN.FenraDex.Forms.ECheck
{
    partial class FrmChecker
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label labWarning;
        private System.Windows.Forms.Panel pnlCheckPoint;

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
            this.labWarning = new System.Windows.Forms.Label();
            this.pnlCheckPoint = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // labWarning
            // 
            this.labWarning.Location = new System.Drawing.Point(12, 15);
            this.labWarning.Name = "labWarning";
            this.labWarning.Size = new System.Drawing.Size(876, 23);
            this.labWarning.TabIndex = 0;
            this.labWarning.Text = "注意：该图纸未由您借出（或不是校审文件），对图纸的修改将不能保存。";
            // 
            // pnlCheckPoint
            // 
            this.pnlCheckPoint.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.pnlCheckPoint.Location = new System.Drawing.Point(12, 43);
            this.pnlCheckPoint.Name = "pnlCheckPoint";
            this.pnlCheckPoint.Size = new System.Drawing.Size(876, 560);
            this.pnlCheckPoint.TabIndex = 1;
            // 
            // FrmChecker
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(900, 611);
            this.Controls.Add(this.pnlCheckPoint);
            this.Controls.Add(this.labWarning);
            this.MinimizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "校核界面";
            this.Name = "FrmChecker";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
