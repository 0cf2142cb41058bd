namespace SYNEVAN.FenraDex.CADExt.Forms
{
    partial class FrmPrintMsg
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label labMessage;
        private System.Windows.Forms.RadioButton rbSingle;
        private System.Windows.Forms.RadioButton rbContinuity;
        private System.Windows.Forms.CheckBox cbRemember;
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
            this.rbSingle = new System.Windows.Forms.RadioButton();
            this.rbContinuity = new System.Windows.Forms.RadioButton();
            this.cbRemember = new System.Windows.Forms.CheckBox();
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
            this.labMessage.Text = "请选择打印方式：";
            // 
            // rbSingle
            // 
            this.rbSingle.AutoSize = true;
            this.rbSingle.Location = new System.Drawing.Point(12, 43);
            this.rbSingle.Name = "rbSingle";
            this.rbSingle.TabIndex = 1;
            this.rbSingle.Text = "逐个图框打印";
            this.rbSingle.Checked = true;
            // 
            // rbContinuity
            // 
            this.rbContinuity.AutoSize = true;
            this.rbContinuity.Location = new System.Drawing.Point(12, 74);
            this.rbContinuity.Name = "rbContinuity";
            this.rbContinuity.TabIndex = 2;
            this.rbContinuity.Text = "连续图框合并打印";
            // 
            // cbRemember
            // 
            this.cbRemember.AutoSize = true;
            this.cbRemember.Location = new System.Drawing.Point(12, 105);
            this.cbRemember.Name = "cbRemember";
            this.cbRemember.TabIndex = 3;
            this.cbRemember.Text = "记住选择，不再提示";
            // 
            // btnOK
            // 
            this.btnOK.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.btnOK.Location = new System.Drawing.Point(222, 140);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(80, 27);
            this.btnOK.TabIndex = 4;
            this.btnOK.Text = "确定";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.btnCancel.Location = new System.Drawing.Point(308, 140);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 27);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "取消";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // FrmPrintMsg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(400, 180);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.cbRemember);
            this.Controls.Add(this.rbContinuity);
            this.Controls.Add(this.rbSingle);
            this.Controls.Add(this.labMessage);
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "打印";
            this.Name = "FrmPrintMsg";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
