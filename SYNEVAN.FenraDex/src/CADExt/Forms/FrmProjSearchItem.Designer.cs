namespace SYNEVAN.FenraDex.CADExt.Forms
{
    partial class FrmProjSearchItem
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label labLabel;
        private System.Windows.Forms.TextBox txtLabel;
        private System.Windows.Forms.Label labName;
        private System.Windows.Forms.TextBox txtName;
        private System.Windows.Forms.Label labType;
        private System.Windows.Forms.ComboBox cmbType;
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
            this.labLabel = new System.Windows.Forms.Label();
            this.txtLabel = new System.Windows.Forms.TextBox();
            this.labName = new System.Windows.Forms.Label();
            this.txtName = new System.Windows.Forms.TextBox();
            this.labType = new System.Windows.Forms.Label();
            this.cmbType = new System.Windows.Forms.ComboBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labLabel
            // 
            this.labLabel.Location = new System.Drawing.Point(12, 15);
            this.labLabel.Name = "labLabel";
            this.labLabel.Size = new System.Drawing.Size(80, 23);
            this.labLabel.TabIndex = 0;
            this.labLabel.Text = "显示名称：";
            // 
            // txtLabel
            // 
            this.txtLabel.Location = new System.Drawing.Point(98, 12);
            this.txtLabel.Name = "txtLabel";
            this.txtLabel.Size = new System.Drawing.Size(244, 23);
            this.txtLabel.TabIndex = 1;
            // 
            // labName
            // 
            this.labName.Location = new System.Drawing.Point(12, 46);
            this.labName.Name = "labName";
            this.labName.Size = new System.Drawing.Size(80, 23);
            this.labName.TabIndex = 2;
            this.labName.Text = "字段名称：";
            // 
            // txtName
            // 
            this.txtName.Location = new System.Drawing.Point(98, 43);
            this.txtName.Name = "txtName";
            this.txtName.Size = new System.Drawing.Size(244, 23);
            this.txtName.TabIndex = 3;
            // 
            // labType
            // 
            this.labType.Location = new System.Drawing.Point(12, 77);
            this.labType.Name = "labType";
            this.labType.Size = new System.Drawing.Size(80, 23);
            this.labType.TabIndex = 4;
            this.labType.Text = "字段类型：";
            // 
            // cmbType
            // 
            this.cmbType.Location = new System.Drawing.Point(98, 74);
            this.cmbType.Name = "cmbType";
            this.cmbType.Size = new System.Drawing.Size(244, 23);
            this.cmbType.TabIndex = 5;
            this.cmbType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDown;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.btnOK.Location = new System.Drawing.Point(182, 109);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(80, 27);
            this.btnOK.TabIndex = 6;
            this.btnOK.Text = "确定";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.btnCancel.Location = new System.Drawing.Point(268, 109);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 27);
            this.btnCancel.TabIndex = 7;
            this.btnCancel.Text = "取消";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // FrmProjSearchItem
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(360, 149);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.cmbType);
            this.Controls.Add(this.labType);
            this.Controls.Add(this.txtName);
            this.Controls.Add(this.labName);
            this.Controls.Add(this.txtLabel);
            this.Controls.Add(this.labLabel);
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "查询字段";
            this.Name = "FrmProjSearchItem";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
