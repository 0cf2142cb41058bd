namespace SYNEVAN.FenraDex.Forms
{
    partial class FrmInitPrj
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label labPath;
        internal System.Windows.Forms.TextBox txtInitPath;
        internal System.Windows.Forms.Button btnSelectPath;
        internal System.Windows.Forms.CheckBox AutoDownload;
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
            this.labPath = new System.Windows.Forms.Label();
            this.txtInitPath = new System.Windows.Forms.TextBox();
            this.btnSelectPath = new System.Windows.Forms.Button();
            this.AutoDownload = new System.Windows.Forms.CheckBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labPath
            // 
            this.labPath.Location = new System.Drawing.Point(12, 15);
            this.labPath.Name = "labPath";
            this.labPath.Size = new System.Drawing.Size(80, 23);
            this.labPath.TabIndex = 0;
            this.labPath.Text = "初始化目录：";
            // 
            // txtInitPath
            // 
            this.txtInitPath.Location = new System.Drawing.Point(98, 12);
            this.txtInitPath.Name = "txtInitPath";
            this.txtInitPath.Size = new System.Drawing.Size(280, 23);
            this.txtInitPath.TabIndex = 1;
            // 
            // btnSelectPath
            // 
            this.btnSelectPath.Location = new System.Drawing.Point(384, 12);
            this.btnSelectPath.Name = "btnSelectPath";
            this.btnSelectPath.Size = new System.Drawing.Size(40, 23);
            this.btnSelectPath.TabIndex = 2;
            this.btnSelectPath.Text = "...";
            this.btnSelectPath.Click += new System.EventHandler(this.btnSelectPath_Click);
            // 
            // AutoDownload
            // 
            this.AutoDownload.AutoSize = true;
            this.AutoDownload.Location = new System.Drawing.Point(12, 43);
            this.AutoDownload.Name = "AutoDownload";
            this.AutoDownload.TabIndex = 3;
            this.AutoDownload.Text = "自动下载项目文件";
            this.AutoDownload.Checked = true;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.btnOK.Location = new System.Drawing.Point(302, 78);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(80, 27);
            this.btnOK.TabIndex = 4;
            this.btnOK.Text = "确定";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.btnCancel.Location = new System.Drawing.Point(388, 78);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 27);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "取消";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // FrmInitPrj
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(480, 118);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.AutoDownload);
            this.Controls.Add(this.btnSelectPath);
            this.Controls.Add(this.txtInitPath);
            this.Controls.Add(this.labPath);
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "初始化目录";
            this.Name = "FrmInitPrj";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
