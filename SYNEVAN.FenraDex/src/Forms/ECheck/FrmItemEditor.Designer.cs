namespace SYNEVAN.FenraDex.Forms.ECheck
{
    partial class FrmItemEditor
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label labType;
        private System.Windows.Forms.ComboBox cmbType;
        private System.Windows.Forms.Label labPlate;
        private System.Windows.Forms.ComboBox cmbPlate;
        private System.Windows.Forms.Label labCode;
        private System.Windows.Forms.TextBox txtCode;
        private System.Windows.Forms.Label labText;
        private System.Windows.Forms.TextBox txtText;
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
            this.labType = new System.Windows.Forms.Label();
            this.cmbType = new System.Windows.Forms.ComboBox();
            this.labPlate = new System.Windows.Forms.Label();
            this.cmbPlate = new System.Windows.Forms.ComboBox();
            this.labCode = new System.Windows.Forms.Label();
            this.txtCode = new System.Windows.Forms.TextBox();
            this.labText = new System.Windows.Forms.Label();
            this.txtText = new System.Windows.Forms.TextBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labType
            // 
            this.labType.Location = new System.Drawing.Point(12, 15);
            this.labType.Name = "labType";
            this.labType.Size = new System.Drawing.Size(60, 23);
            this.labType.TabIndex = 0;
            this.labType.Text = "类别：";
            // 
            // cmbType
            // 
            this.cmbType.Location = new System.Drawing.Point(78, 12);
            this.cmbType.Name = "cmbType";
            this.cmbType.Size = new System.Drawing.Size(376, 23);
            this.cmbType.TabIndex = 1;
            this.cmbType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            // 
            // labPlate
            // 
            this.labPlate.Location = new System.Drawing.Point(12, 46);
            this.labPlate.Name = "labPlate";
            this.labPlate.Size = new System.Drawing.Size(60, 23);
            this.labPlate.TabIndex = 2;
            this.labPlate.Text = "专业：";
            // 
            // cmbPlate
            // 
            this.cmbPlate.Location = new System.Drawing.Point(78, 43);
            this.cmbPlate.Name = "cmbPlate";
            this.cmbPlate.Size = new System.Drawing.Size(376, 23);
            this.cmbPlate.TabIndex = 3;
            this.cmbPlate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            // 
            // labCode
            // 
            this.labCode.Location = new System.Drawing.Point(12, 77);
            this.labCode.Name = "labCode";
            this.labCode.Size = new System.Drawing.Size(60, 23);
            this.labCode.TabIndex = 4;
            this.labCode.Text = "编号：";
            // 
            // txtCode
            // 
            this.txtCode.Location = new System.Drawing.Point(78, 74);
            this.txtCode.Name = "txtCode";
            this.txtCode.Size = new System.Drawing.Size(376, 23);
            this.txtCode.TabIndex = 5;
            // 
            // labText
            // 
            this.labText.Location = new System.Drawing.Point(12, 108);
            this.labText.Name = "labText";
            this.labText.Size = new System.Drawing.Size(60, 23);
            this.labText.TabIndex = 6;
            this.labText.Text = "内容：";
            // 
            // txtText
            // 
            this.txtText.Location = new System.Drawing.Point(78, 105);
            this.txtText.Name = "txtText";
            this.txtText.Size = new System.Drawing.Size(376, 100);
            this.txtText.TabIndex = 7;
            this.txtText.Multiline = true;
            this.txtText.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.btnOK.Location = new System.Drawing.Point(282, 217);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(80, 27);
            this.btnOK.TabIndex = 8;
            this.btnOK.Text = "确定";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.btnCancel.Location = new System.Drawing.Point(368, 217);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 27);
            this.btnCancel.TabIndex = 9;
            this.btnCancel.Text = "取消";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // FrmItemEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(460, 257);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.txtText);
            this.Controls.Add(this.labText);
            this.Controls.Add(this.txtCode);
            this.Controls.Add(this.labCode);
            this.Controls.Add(this.cmbPlate);
            this.Controls.Add(this.labPlate);
            this.Controls.Add(this.cmbType);
            this.Controls.Add(this.labType);
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "";
            this.Name = "FrmItemEditor";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
