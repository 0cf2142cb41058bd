namespace SYNEVAN.FenraDex.Forms.ECheck
{
    partial class FrmBatchUpdate
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.RadioButton rdoResolve;
        private System.Windows.Forms.RadioButton rdoUnResolve;
        private System.Windows.Forms.RadioButton rdoNotModify;
        private System.Windows.Forms.Button btnScreenshot;
        private System.Windows.Forms.Label labOpinion;
        private System.Windows.Forms.TextBox txtOpinion;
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
            this.rdoResolve = new System.Windows.Forms.RadioButton();
            this.rdoUnResolve = new System.Windows.Forms.RadioButton();
            this.rdoNotModify = new System.Windows.Forms.RadioButton();
            this.btnScreenshot = new System.Windows.Forms.Button();
            this.labOpinion = new System.Windows.Forms.Label();
            this.txtOpinion = new System.Windows.Forms.TextBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // rdoResolve
            // 
            this.rdoResolve.AutoSize = true;
            this.rdoResolve.Location = new System.Drawing.Point(12, 12);
            this.rdoResolve.Name = "rdoResolve";
            this.rdoResolve.TabIndex = 0;
            this.rdoResolve.Text = "已修改";
            this.rdoResolve.Checked = true;
            // 
            // rdoUnResolve
            // 
            this.rdoUnResolve.AutoSize = true;
            this.rdoUnResolve.Location = new System.Drawing.Point(81, 12);
            this.rdoUnResolve.Name = "rdoUnResolve";
            this.rdoUnResolve.TabIndex = 1;
            this.rdoUnResolve.Text = "未修改";
            // 
            // rdoNotModify
            // 
            this.rdoNotModify.AutoSize = true;
            this.rdoNotModify.Location = new System.Drawing.Point(150, 12);
            this.rdoNotModify.Name = "rdoNotModify";
            this.rdoNotModify.TabIndex = 2;
            this.rdoNotModify.Text = "不修改";
            // 
            // btnScreenshot
            // 
            this.btnScreenshot.Location = new System.Drawing.Point(219, 12);
            this.btnScreenshot.Name = "btnScreenshot";
            this.btnScreenshot.Size = new System.Drawing.Size(70, 23);
            this.btnScreenshot.TabIndex = 3;
            this.btnScreenshot.Text = "截图";
            this.btnScreenshot.Click += new System.EventHandler(this.btnScreenshot_Click);
            // 
            // labOpinion
            // 
            this.labOpinion.Location = new System.Drawing.Point(12, 46);
            this.labOpinion.Name = "labOpinion";
            this.labOpinion.Size = new System.Drawing.Size(436, 23);
            this.labOpinion.TabIndex = 4;
            this.labOpinion.Text = "修改意见：";
            // 
            // txtOpinion
            // 
            this.txtOpinion.Location = new System.Drawing.Point(12, 74);
            this.txtOpinion.Name = "txtOpinion";
            this.txtOpinion.Size = new System.Drawing.Size(436, 120);
            this.txtOpinion.TabIndex = 5;
            this.txtOpinion.Multiline = true;
            this.txtOpinion.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.btnOK.Location = new System.Drawing.Point(282, 206);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(80, 27);
            this.btnOK.TabIndex = 6;
            this.btnOK.Text = "确定";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.btnCancel.Location = new System.Drawing.Point(368, 206);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 27);
            this.btnCancel.TabIndex = 7;
            this.btnCancel.Text = "取消";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // FrmBatchUpdate
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(460, 246);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.txtOpinion);
            this.Controls.Add(this.labOpinion);
            this.Controls.Add(this.btnScreenshot);
            this.Controls.Add(this.rdoNotModify);
            this.Controls.Add(this.rdoUnResolve);
            this.Controls.Add(this.rdoResolve);
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "批量修改";
            this.Name = "FrmBatchUpdate";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
