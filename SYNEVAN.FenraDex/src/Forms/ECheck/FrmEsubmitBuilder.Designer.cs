namespace SYNEVAN.FenraDex.Forms.ECheck
{
    partial class FrmEsubmitBuilder
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label labFile;
        private System.Windows.Forms.DataGridView dgvChecks;
        private System.Windows.Forms.Label labRemark;
        private System.Windows.Forms.TextBox txtRemark;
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
            this.labFile = new System.Windows.Forms.Label();
            this.dgvChecks = new System.Windows.Forms.DataGridView();
            this.labRemark = new System.Windows.Forms.Label();
            this.txtRemark = new System.Windows.Forms.TextBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labFile
            // 
            this.labFile.Location = new System.Drawing.Point(12, 15);
            this.labFile.Name = "labFile";
            this.labFile.Size = new System.Drawing.Size(536, 23);
            this.labFile.TabIndex = 0;
            this.labFile.Text = "";
            // 
            // dgvChecks
            // 
            this.dgvChecks.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.dgvChecks.Location = new System.Drawing.Point(12, 43);
            this.dgvChecks.Name = "dgvChecks";
            this.dgvChecks.Size = new System.Drawing.Size(536, 180);
            this.dgvChecks.TabIndex = 1;
            this.dgvChecks.AllowUserToAddRows = false;
            this.dgvChecks.AllowUserToDeleteRows = false;
            this.dgvChecks.ReadOnly = true;
            this.dgvChecks.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvChecks.MultiSelect = false;
            this.dgvChecks.RowHeadersVisible = false;
            this.dgvChecks.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            // 
            // labRemark
            // 
            this.labRemark.Location = new System.Drawing.Point(12, 234);
            this.labRemark.Name = "labRemark";
            this.labRemark.Size = new System.Drawing.Size(50, 23);
            this.labRemark.TabIndex = 2;
            this.labRemark.Text = "说明：";
            // 
            // txtRemark
            // 
            this.txtRemark.Location = new System.Drawing.Point(68, 231);
            this.txtRemark.Name = "txtRemark";
            this.txtRemark.Size = new System.Drawing.Size(480, 23);
            this.txtRemark.TabIndex = 3;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.btnOK.Location = new System.Drawing.Point(382, 266);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(80, 27);
            this.btnOK.TabIndex = 4;
            this.btnOK.Text = "发起";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.btnCancel.Location = new System.Drawing.Point(468, 266);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 27);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "取消";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // FrmEsubmitBuilder
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(560, 306);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.txtRemark);
            this.Controls.Add(this.labRemark);
            this.Controls.Add(this.dgvChecks);
            this.Controls.Add(this.labFile);
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.MinimizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "发起校审";
            this.Name = "FrmEsubmitBuilder";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
