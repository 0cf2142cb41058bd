namespace SYNEVAN.FenraDex.Forms
{
    partial class FrmSignSheetFile
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TreeView treeViewFile;
        private System.Windows.Forms.DataGridView dgvSignInfo;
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
            this.treeViewFile = new System.Windows.Forms.TreeView();
            this.dgvSignInfo = new System.Windows.Forms.DataGridView();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // treeViewFile
            // 
            this.treeViewFile.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.treeViewFile.Location = new System.Drawing.Point(12, 12);
            this.treeViewFile.Name = "treeViewFile";
            this.treeViewFile.Size = new System.Drawing.Size(300, 400);
            this.treeViewFile.TabIndex = 0;
            this.treeViewFile.HideSelection = false;
            this.treeViewFile.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewFile_AfterSelect);
            // 
            // dgvSignInfo
            // 
            this.dgvSignInfo.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.dgvSignInfo.Location = new System.Drawing.Point(318, 12);
            this.dgvSignInfo.Name = "dgvSignInfo";
            this.dgvSignInfo.Size = new System.Drawing.Size(490, 400);
            this.dgvSignInfo.TabIndex = 1;
            this.dgvSignInfo.AllowUserToAddRows = false;
            this.dgvSignInfo.AllowUserToDeleteRows = false;
            this.dgvSignInfo.ReadOnly = true;
            this.dgvSignInfo.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvSignInfo.MultiSelect = false;
            this.dgvSignInfo.RowHeadersVisible = false;
            this.dgvSignInfo.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.btnCancel.Location = new System.Drawing.Point(728, 424);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 27);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "关闭";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // FrmSignSheetFile
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(820, 464);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.dgvSignInfo);
            this.Controls.Add(this.treeViewFile);
            this.CancelButton = this.btnCancel;
            this.MinimizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "会签文件";
            this.Name = "FrmSignSheetFile";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
