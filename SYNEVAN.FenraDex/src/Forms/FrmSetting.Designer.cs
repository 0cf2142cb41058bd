namespace SYNEVAN.FenraDex.Forms
{
    partial class FrmSetting
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label labOrguid;
        private System.Windows.Forms.ComboBox cmbOrguid;
        private System.Windows.Forms.CheckBox cbGarbled;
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
            this.labOrguid = new System.Windows.Forms.Label();
            this.cmbOrguid = new System.Windows.Forms.ComboBox();
            this.cbGarbled = new System.Windows.Forms.CheckBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labOrguid
            // 
            this.labOrguid.Location = new System.Drawing.Point(12, 15);
            this.labOrguid.Name = "labOrguid";
            this.labOrguid.Size = new System.Drawing.Size(80, 23);
            this.labOrguid.TabIndex = 0;
            this.labOrguid.Text = "组织标识：";
            // 
            // cmbOrguid
            // 
            this.cmbOrguid.Location = new System.Drawing.Point(98, 12);
            this.cmbOrguid.Name = "cmbOrguid";
            this.cmbOrguid.Size = new System.Drawing.Size(284, 23);
            this.cmbOrguid.TabIndex = 1;
            this.cmbOrguid.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDown;
            // 
            // cbGarbled
            // 
            this.cbGarbled.AutoSize = true;
            this.cbGarbled.Location = new System.Drawing.Point(12, 43);
            this.cbGarbled.Name = "cbGarbled";
            this.cbGarbled.TabIndex = 2;
            this.cbGarbled.Text = "修正界面乱码";
            // 
            // btnOK
            // 
            this.btnOK.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.btnOK.Location = new System.Drawing.Point(222, 78);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(80, 27);
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "确定";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.btnCancel.Location = new System.Drawing.Point(308, 78);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 27);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "取消";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // FrmSetting
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(400, 118);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.cbGarbled);
            this.Controls.Add(this.cmbOrguid);
            this.Controls.Add(this.labOrguid);
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "设置";
            this.Name = "FrmSetting";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
