namespace SYNEVAN.FenraDex.Forms
{
    partial class FrmDeleteCatalog
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.CheckBox cbDeleteRoot;
        private System.Windows.Forms.Label labTip;
        private System.Windows.Forms.CheckedListBox clbCatalogs;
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
            this.cbDeleteRoot = new System.Windows.Forms.CheckBox();
            this.labTip = new System.Windows.Forms.Label();
            this.clbCatalogs = new System.Windows.Forms.CheckedListBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // cbDeleteRoot
            // 
            this.cbDeleteRoot.AutoSize = true;
            this.cbDeleteRoot.Location = new System.Drawing.Point(12, 12);
            this.cbDeleteRoot.Name = "cbDeleteRoot";
            this.cbDeleteRoot.TabIndex = 0;
            this.cbDeleteRoot.Text = "删除整个目录（包括其中所有的子目录和文件）";
            this.cbDeleteRoot.CheckedChanged += new System.EventHandler(this.cbDeleteRoot_CheckedChanged);
            // 
            // labTip
            // 
            this.labTip.Location = new System.Drawing.Point(12, 46);
            this.labTip.Name = "labTip";
            this.labTip.Size = new System.Drawing.Size(400, 23);
            this.labTip.TabIndex = 1;
            this.labTip.Text = "或只删除勾选的子目录：";
            // 
            // clbCatalogs
            // 
            this.clbCatalogs.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.clbCatalogs.Location = new System.Drawing.Point(12, 74);
            this.clbCatalogs.Name = "clbCatalogs";
            this.clbCatalogs.Size = new System.Drawing.Size(416, 240);
            this.clbCatalogs.TabIndex = 2;
            this.clbCatalogs.CheckOnClick = true;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.btnOK.Location = new System.Drawing.Point(262, 326);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(80, 27);
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "删除";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.btnCancel.Location = new System.Drawing.Point(348, 326);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 27);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "取消";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // FrmDeleteCatalog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(440, 366);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.clbCatalogs);
            this.Controls.Add(this.labTip);
            this.Controls.Add(this.cbDeleteRoot);
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.MinimizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "删除目录";
            this.Name = "FrmDeleteCatalog";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
