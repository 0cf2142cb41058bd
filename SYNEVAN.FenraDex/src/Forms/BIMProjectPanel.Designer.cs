namespace SYNEVAN.FenraDex.Forms
{
    partial class BIMProjectPanel
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tabMultiUse = new System.Windows.Forms.TabControl();
            this.defaultLookAndFeel1 = new DevExpress.LookAndFeel.DefaultLookAndFeel(this.components);
            this.timWfNotify = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // tabMultiUse
            // 
            this.tabMultiUse.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabMultiUse.Location = new System.Drawing.Point(0, 0);
            this.tabMultiUse.Multiline = true;
            this.tabMultiUse.Name = "tabMultiUse";
            this.tabMultiUse.SelectedIndex = 0;
            this.tabMultiUse.Size = new System.Drawing.Size(260, 460);
            this.tabMultiUse.TabIndex = 0;
            // 
            // defaultLookAndFeel1
            // 
            this.defaultLookAndFeel1.LookAndFeel.UseWindowsXPTheme = true;
            // 
            // timWfNotify
            // 
            this.timWfNotify.Interval = 8000;
            this.timWfNotify.Tick += new System.EventHandler(this.timWfNotify_Tick);
            // 
            // BIMProjectPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabMultiUse);
            this.Name = "BIMProjectPanel";
            this.Size = new System.Drawing.Size(260, 460);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TabControl tabMultiUse;
        private DevExpress.LookAndFeel.DefaultLookAndFeel defaultLookAndFeel1;
        private System.Windows.Forms.Timer timWfNotify;
    }
}
