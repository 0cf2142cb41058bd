namespace SYNEVAN.FenraDex.CADExt.Forms
{
    partial class FrmZTK
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ListView lvFonts;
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
            this.lvFonts = new System.Windows.Forms.ListView();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lvFonts
            // 
            this.lvFonts.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.lvFonts.Location = new System.Drawing.Point(12, 12);
            this.lvFonts.Name = "lvFonts";
            this.lvFonts.Size = new System.Drawing.Size(396, 320);
            this.lvFonts.TabIndex = 0;
            this.lvFonts.View = System.Windows.Forms.View.Details;
            this.lvFonts.FullRowSelect = true;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.btnCancel.Location = new System.Drawing.Point(328, 344);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 27);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "关闭";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // FrmZTK
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(420, 384);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.lvFonts);
            this.CancelButton = this.btnCancel;
            this.MinimizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "字体库";
            this.Name = "FrmZTK";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
