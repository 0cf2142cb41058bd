namespace SYNEVAN.FenraDex.Forms
{
    partial class FrmViewWorkflow
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.DataGridView dgvWorkflow;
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
            this.dgvWorkflow = new System.Windows.Forms.DataGridView();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // dgvWorkflow
            // 
            this.dgvWorkflow.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.dgvWorkflow.Location = new System.Drawing.Point(12, 12);
            this.dgvWorkflow.Name = "dgvWorkflow";
            this.dgvWorkflow.Size = new System.Drawing.Size(696, 300);
            this.dgvWorkflow.TabIndex = 0;
            this.dgvWorkflow.AllowUserToAddRows = false;
            this.dgvWorkflow.AllowUserToDeleteRows = false;
            this.dgvWorkflow.ReadOnly = true;
            this.dgvWorkflow.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvWorkflow.MultiSelect = false;
            this.dgvWorkflow.RowHeadersVisible = false;
            this.dgvWorkflow.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.btnCancel.Location = new System.Drawing.Point(628, 324);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 27);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "关闭";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // FrmViewWorkflow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(720, 364);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.dgvWorkflow);
            this.CancelButton = this.btnCancel;
            this.MinimizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "图纸的任务工作流";
            this.Name = "FrmViewWorkflow";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
