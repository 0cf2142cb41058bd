namespace SYNEVAN.FenraDex.Forms
{
    partial class UCAdvItem
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label labName;
        private System.Windows.Forms.TextBox txtValue;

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
            this.txtValue = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // labName
            // 
            this.labName.Location = new System.Drawing.Point(12, 15);
            this.labName.Name = "labName";
            this.labName.Size = new System.Drawing.Size(100, 23);
            this.labName.TabIndex = 0;
            this.labName.Text = "";
            // 
            // txtValue
            // 
            this.txtValue.Location = new System.Drawing.Point(118, 12);
            this.txtValue.Name = "txtValue";
            this.txtValue.Size = new System.Drawing.Size(180, 23);
            this.txtValue.TabIndex = 1;
            // 
            // UCAdvItem
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Size = new System.Drawing.Size(300, 43);
            this.Controls.Add(this.txtValue);
            this.Controls.Add(this.labName);
            this.Name = "UCAdvItem";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
