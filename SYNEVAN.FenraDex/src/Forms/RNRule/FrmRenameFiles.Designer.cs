namespace SYNEVAN.FenraDex.Forms.RNRule
{
    partial class FrmRenameFiles
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label labRule;
        private System.Windows.Forms.ComboBox cmbRules;
        private System.Windows.Forms.DataGridView dgvFiles;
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
            this.labRule = new System.Windows.Forms.Label();
            this.cmbRules = new System.Windows.Forms.ComboBox();
            this.dgvFiles = new System.Windows.Forms.DataGridView();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labRule
            // 
            this.labRule.Location = new System.Drawing.Point(12, 15);
            this.labRule.Name = "labRule";
            this.labRule.Size = new System.Drawing.Size(80, 23);
            this.labRule.TabIndex = 0;
            this.labRule.Text = "重命名规则：";
            // 
            // cmbRules
            // 
            this.cmbRules.Location = new System.Drawing.Point(98, 12);
            this.cmbRules.Name = "cmbRules";
            this.cmbRules.Size = new System.Drawing.Size(300, 23);
            this.cmbRules.TabIndex = 1;
            this.cmbRules.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbRules.SelectedIndexChanged += new System.EventHandler(this.cmbRules_SelectedIndexChanged);
            // 
            // dgvFiles
            // 
            this.dgvFiles.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.dgvFiles.Location = new System.Drawing.Point(12, 43);
            this.dgvFiles.Name = "dgvFiles";
            this.dgvFiles.Size = new System.Drawing.Size(696, 320);
            this.dgvFiles.TabIndex = 2;
            this.dgvFiles.AllowUserToAddRows = false;
            this.dgvFiles.AllowUserToDeleteRows = false;
            this.dgvFiles.ReadOnly = false;
            this.dgvFiles.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvFiles.MultiSelect = false;
            this.dgvFiles.RowHeadersVisible = false;
            this.dgvFiles.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.btnOK.Location = new System.Drawing.Point(542, 375);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(80, 27);
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "确定";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.btnCancel.Location = new System.Drawing.Point(628, 375);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 27);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "取消";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // FrmRenameFiles
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(720, 415);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.dgvFiles);
            this.Controls.Add(this.cmbRules);
            this.Controls.Add(this.labRule);
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.MinimizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "导入文件";
            this.Name = "FrmRenameFiles";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
