namespace SYNEVAN.FenraDex.Forms
{
    partial class FrmFile
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label labName;
        internal System.Windows.Forms.TextBox txtName;
        private System.Windows.Forms.Label labFileType;
        internal System.Windows.Forms.ComboBox cmbFileType;
        private System.Windows.Forms.Label labTemplate;
        internal System.Windows.Forms.ComboBox cmbTemplateList;
        internal System.Windows.Forms.CheckBox cbNotUseTemplate;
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
            this.labName = new System.Windows.Forms.Label();
            this.txtName = new System.Windows.Forms.TextBox();
            this.labFileType = new System.Windows.Forms.Label();
            this.cmbFileType = new System.Windows.Forms.ComboBox();
            this.labTemplate = new System.Windows.Forms.Label();
            this.cmbTemplateList = new System.Windows.Forms.ComboBox();
            this.cbNotUseTemplate = new System.Windows.Forms.CheckBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labName
            // 
            this.labName.Location = new System.Drawing.Point(12, 15);
            this.labName.Name = "labName";
            this.labName.Size = new System.Drawing.Size(80, 23);
            this.labName.TabIndex = 0;
            this.labName.Text = "文件名称：";
            // 
            // txtName
            // 
            this.txtName.Location = new System.Drawing.Point(98, 12);
            this.txtName.Name = "txtName";
            this.txtName.Size = new System.Drawing.Size(304, 23);
            this.txtName.TabIndex = 1;
            // 
            // labFileType
            // 
            this.labFileType.Location = new System.Drawing.Point(12, 46);
            this.labFileType.Name = "labFileType";
            this.labFileType.Size = new System.Drawing.Size(80, 23);
            this.labFileType.TabIndex = 2;
            this.labFileType.Text = "文件类型：";
            // 
            // cmbFileType
            // 
            this.cmbFileType.Location = new System.Drawing.Point(98, 43);
            this.cmbFileType.Name = "cmbFileType";
            this.cmbFileType.Size = new System.Drawing.Size(304, 23);
            this.cmbFileType.TabIndex = 3;
            this.cmbFileType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbFileType.SelectedIndexChanged += new System.EventHandler(this.cmbFileType_SelectedIndexChanged);
            // 
            // labTemplate
            // 
            this.labTemplate.Location = new System.Drawing.Point(12, 77);
            this.labTemplate.Name = "labTemplate";
            this.labTemplate.Size = new System.Drawing.Size(80, 23);
            this.labTemplate.TabIndex = 4;
            this.labTemplate.Text = "模板：";
            // 
            // cmbTemplateList
            // 
            this.cmbTemplateList.Location = new System.Drawing.Point(98, 74);
            this.cmbTemplateList.Name = "cmbTemplateList";
            this.cmbTemplateList.Size = new System.Drawing.Size(304, 23);
            this.cmbTemplateList.TabIndex = 5;
            this.cmbTemplateList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            // 
            // cbNotUseTemplate
            // 
            this.cbNotUseTemplate.AutoSize = true;
            this.cbNotUseTemplate.Location = new System.Drawing.Point(12, 105);
            this.cbNotUseTemplate.Name = "cbNotUseTemplate";
            this.cbNotUseTemplate.TabIndex = 6;
            this.cbNotUseTemplate.Text = "不使用模板";
            this.cbNotUseTemplate.CheckedChanged += new System.EventHandler(this.cbNotUseTemplate_CheckedChanged);
            // 
            // btnOK
            // 
            this.btnOK.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.btnOK.Location = new System.Drawing.Point(242, 140);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(80, 27);
            this.btnOK.TabIndex = 7;
            this.btnOK.Text = "确定";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.btnCancel.Location = new System.Drawing.Point(328, 140);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 27);
            this.btnCancel.TabIndex = 8;
            this.btnCancel.Text = "取消";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // FrmFile
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(420, 180);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.cbNotUseTemplate);
            this.Controls.Add(this.cmbTemplateList);
            this.Controls.Add(this.labTemplate);
            this.Controls.Add(this.cmbFileType);
            this.Controls.Add(this.labFileType);
            this.Controls.Add(this.txtName);
            this.Controls.Add(this.labName);
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "文件";
            this.Name = "FrmFile";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
