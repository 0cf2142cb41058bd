namespace SYNEVAN.FenraDex.Forms
{
    partial class FrmDwgCompare
    {
        private System.ComponentModel.IContainer components = null;
        private AxCompareDWGXLib.AxCompareDWGX axCompareDWGX;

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
            this.axCompareDWGX = new AxCompareDWGXLib.AxCompareDWGX();
            ((System.ComponentModel.ISupportInitialize)(this.axCompareDWGX)).BeginInit();
            this.SuspendLayout();
            // 
            // axCompareDWGX
            // 
            this.axCompareDWGX.Dock = System.Windows.Forms.DockStyle.Fill;
            this.axCompareDWGX.Enabled = true;
            this.axCompareDWGX.Location = new System.Drawing.Point(0, 0);
            this.axCompareDWGX.Name = "axCompareDWGX";
            this.axCompareDWGX.Size = new System.Drawing.Size(1000, 700);
            this.axCompareDWGX.TabIndex = 0;
            // 
            // FrmDwgCompare
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1000, 700);
            this.Controls.Add(this.axCompareDWGX);
            this.Name = "FrmDwgCompare";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "图纸比较";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            ((System.ComponentModel.ISupportInitialize)(this.axCompareDWGX)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
