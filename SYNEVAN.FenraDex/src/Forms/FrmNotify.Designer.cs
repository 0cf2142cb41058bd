namespace SYNEVAN.FenraDex.Forms
{
    partial class FrmNotify
    {
        private System.ComponentModel.IContainer components = null;
        internal System.Windows.Forms.LinkLabel Label;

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
            this.Label = new System.Windows.Forms.LinkLabel();
            this.SuspendLayout();
            // 
            // Label
            // 
            this.Label.Location = new System.Drawing.Point(12, 12);
            this.Label.Name = "Label";
            this.Label.Size = new System.Drawing.Size(276, 60);
            this.Label.TabIndex = 0;
            this.Label.Text = "";
            // 
            // FrmNotify
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(300, 80);
            this.Controls.Add(this.Label);
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "消息提醒";
            this.Name = "FrmNotify";
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
