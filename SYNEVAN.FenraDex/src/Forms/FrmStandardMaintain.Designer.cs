namespace SYNEVAN.FenraDex.Forms
{
    partial class FrmStandardMaintain
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label labCad;
        private System.Windows.Forms.Panel pnlDic;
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
            this.labCad = new System.Windows.Forms.Label();
            this.pnlDic = new System.Windows.Forms.Panel();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labCad
            // 
            this.labCad.Location = new System.Drawing.Point(12, 15);
            this.labCad.Name = "labCad";
            this.labCad.Size = new System.Drawing.Size(696, 36);
            this.labCad.TabIndex = 0;
            this.labCad.Text = "";
            // 
            // pnlDic
            // 
            this.pnlDic.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.pnlDic.Location = new System.Drawing.Point(12, 56);
            this.pnlDic.Name = "pnlDic";
            this.pnlDic.Size = new System.Drawing.Size(696, 420);
            this.pnlDic.TabIndex = 1;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.btnCancel.Location = new System.Drawing.Point(628, 488);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 27);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "关闭";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // FrmStandardMaintain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(720, 528);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.pnlDic);
            this.Controls.Add(this.labCad);
            this.CancelButton = this.btnCancel;
            this.MinimizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "图纸标准维护";
            this.Name = "FrmStandardMaintain";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
