namespace SYNEVAN.FenraDex.CADExt.Forms
{
    partial class FrmQueueMsg
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label labMessage;
        private System.Windows.Forms.RadioButton rbStop;
        private System.Windows.Forms.RadioButton rbShutdown;
        private System.Windows.Forms.RadioButton rbNextLogin;
        private System.Windows.Forms.RadioButton rbContinue;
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
            this.labMessage = new System.Windows.Forms.Label();
            this.rbStop = new System.Windows.Forms.RadioButton();
            this.rbShutdown = new System.Windows.Forms.RadioButton();
            this.rbNextLogin = new System.Windows.Forms.RadioButton();
            this.rbContinue = new System.Windows.Forms.RadioButton();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labMessage
            // 
            this.labMessage.AutoSize = true;
            this.labMessage.Location = new System.Drawing.Point(12, 15);
            this.labMessage.Name = "labMessage";
            this.labMessage.TabIndex = 0;
            this.labMessage.Text = "上传队列中还有文件未上传完成，请选择：";
            // 
            // rbStop
            // 
            this.rbStop.AutoSize = true;
            this.rbStop.Location = new System.Drawing.Point(12, 43);
            this.rbStop.Name = "rbStop";
            this.rbStop.TabIndex = 1;
            this.rbStop.Text = "停止上传并退出";
            this.rbStop.Checked = true;
            // 
            // rbShutdown
            // 
            this.rbShutdown.AutoSize = true;
            this.rbShutdown.Location = new System.Drawing.Point(12, 74);
            this.rbShutdown.Name = "rbShutdown";
            this.rbShutdown.TabIndex = 2;
            this.rbShutdown.Text = "上传完成后关机";
            // 
            // rbNextLogin
            // 
            this.rbNextLogin.AutoSize = true;
            this.rbNextLogin.Location = new System.Drawing.Point(12, 105);
            this.rbNextLogin.Name = "rbNextLogin";
            this.rbNextLogin.TabIndex = 3;
            this.rbNextLogin.Text = "立即退出，下次登录时继续上传";
            // 
            // rbContinue
            // 
            this.rbContinue.AutoSize = true;
            this.rbContinue.Location = new System.Drawing.Point(12, 136);
            this.rbContinue.Name = "rbContinue";
            this.rbContinue.TabIndex = 4;
            this.rbContinue.Text = "不退出，继续上传";
            // 
            // btnOK
            // 
            this.btnOK.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.btnOK.Location = new System.Drawing.Point(222, 171);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(80, 27);
            this.btnOK.TabIndex = 5;
            this.btnOK.Text = "确定";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.btnCancel.Location = new System.Drawing.Point(308, 171);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 27);
            this.btnCancel.TabIndex = 6;
            this.btnCancel.Text = "取消";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // FrmQueueMsg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(400, 211);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.rbContinue);
            this.Controls.Add(this.rbNextLogin);
            this.Controls.Add(this.rbShutdown);
            this.Controls.Add(this.rbStop);
            this.Controls.Add(this.labMessage);
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "上传队列";
            this.Name = "FrmQueueMsg";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
