namespace SYNEVAN.FenraDex.Forms
{
    partial class FrmLogin
    {
        private System.Windows.Forms.Button btn_OK;
        private System.Windows.Forms.Button btn_Cancel;
        private System.Windows.Forms.CheckBox cbx_Remember;
        private System.Windows.Forms.TextBox tbx_Account;
        private System.Windows.Forms.TextBox tbx_Pwd;
        private System.Windows.Forms.ComboBox cbx_netTypes;
        private System.Windows.Forms.LinkLabel lk_ORGUID;
        private System.Windows.Forms.PictureBox pic_Account;
        private System.Windows.Forms.PictureBox pic_Pwd;
        private System.Windows.Forms.Panel pnl_Account;
        private System.Windows.Forms.Panel pnl_Pwd;
        private System.Windows.Forms.LinkLabel lk_Setting;
        private System.Windows.Forms.Panel pnl_AccountText;
        private System.Windows.Forms.Panel pnl_PwdText;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmLogin));
            this.btn_OK = new System.Windows.Forms.Button();
            this.btn_Cancel = new System.Windows.Forms.Button();
            this.cbx_Remember = new System.Windows.Forms.CheckBox();
            this.tbx_Account = new System.Windows.Forms.TextBox();
            this.tbx_Pwd = new System.Windows.Forms.TextBox();
            this.cbx_netTypes = new System.Windows.Forms.ComboBox();
            this.lk_ORGUID = new System.Windows.Forms.LinkLabel();
            this.pic_Account = new System.Windows.Forms.PictureBox();
            this.pic_Pwd = new System.Windows.Forms.PictureBox();
            this.pnl_Account = new System.Windows.Forms.Panel();
            this.pnl_Pwd = new System.Windows.Forms.Panel();
            this.lk_Setting = new System.Windows.Forms.LinkLabel();
            this.pnl_AccountText = new System.Windows.Forms.Panel();
            this.pnl_PwdText = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.pic_Account)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pic_Pwd)).BeginInit();
            this.pnl_Account.SuspendLayout();
            this.pnl_Pwd.SuspendLayout();
            this.pnl_AccountText.SuspendLayout();
            this.pnl_PwdText.SuspendLayout();
            this.SuspendLayout();
            // 
            // btn_OK
            // 
            this.btn_OK.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btn_OK.Location = new System.Drawing.Point(63, 261);
            this.btn_OK.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.btn_OK.Name = "btn_OK";
            this.btn_OK.Size = new System.Drawing.Size(112, 40);
            this.btn_OK.TabIndex = 3;
            this.btn_OK.Text = "登录";
            this.btn_OK.UseVisualStyleBackColor = true;
            this.btn_OK.Click += new System.EventHandler(this.btn_OK_Click);
            // 
            // btn_Cancel
            // 
            this.btn_Cancel.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btn_Cancel.Location = new System.Drawing.Point(285, 261);
            this.btn_Cancel.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.btn_Cancel.Name = "btn_Cancel";
            this.btn_Cancel.Size = new System.Drawing.Size(112, 40);
            this.btn_Cancel.TabIndex = 4;
            this.btn_Cancel.Text = "取消";
            this.btn_Cancel.UseVisualStyleBackColor = true;
            this.btn_Cancel.Click += new System.EventHandler(this.btn_Cancel_Click);
            // 
            // cbx_Remember
            // 
            this.cbx_Remember.AutoSize = true;
            this.cbx_Remember.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.cbx_Remember.Location = new System.Drawing.Point(68, 216);
            this.cbx_Remember.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.cbx_Remember.Name = "cbx_Remember";
            this.cbx_Remember.Size = new System.Drawing.Size(108, 28);
            this.cbx_Remember.TabIndex = 1;
            this.cbx_Remember.Text = "记住密码";
            this.cbx_Remember.UseVisualStyleBackColor = true;
            // 
            // tbx_Account
            // 
            this.tbx_Account.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbx_Account.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbx_Account.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.tbx_Account.Location = new System.Drawing.Point(0, 4);
            this.tbx_Account.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tbx_Account.Name = "tbx_Account";
            this.tbx_Account.Size = new System.Drawing.Size(289, 32);
            this.tbx_Account.TabIndex = 0;
            this.tbx_Account.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FrmLogin_KeyDown);
            // 
            // tbx_Pwd
            // 
            this.tbx_Pwd.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbx_Pwd.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbx_Pwd.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.tbx_Pwd.Location = new System.Drawing.Point(0, 4);
            this.tbx_Pwd.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tbx_Pwd.Name = "tbx_Pwd";
            this.tbx_Pwd.PasswordChar = '*';
            this.tbx_Pwd.Size = new System.Drawing.Size(289, 32);
            this.tbx_Pwd.TabIndex = 0;
            this.tbx_Pwd.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FrmLogin_KeyDown);
            // 
            // cbx_netTypes
            // 
            this.cbx_netTypes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbx_netTypes.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.cbx_netTypes.FormattingEnabled = true;
            this.cbx_netTypes.Location = new System.Drawing.Point(68, 146);
            this.cbx_netTypes.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.cbx_netTypes.Name = "cbx_netTypes";
            this.cbx_netTypes.Size = new System.Drawing.Size(328, 39);
            this.cbx_netTypes.TabIndex = 0;
            // 
            // lk_ORGUID
            // 
            this.lk_ORGUID.AutoSize = true;
            this.lk_ORGUID.Cursor = System.Windows.Forms.Cursors.Default;
            this.lk_ORGUID.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lk_ORGUID.ForeColor = System.Drawing.Color.Black;
            this.lk_ORGUID.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
            this.lk_ORGUID.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.lk_ORGUID.Location = new System.Drawing.Point(183, 218);
            this.lk_ORGUID.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lk_ORGUID.Name = "lk_ORGUID";
            this.lk_ORGUID.Size = new System.Drawing.Size(82, 24);
            this.lk_ORGUID.TabIndex = 2;
            this.lk_ORGUID.Text = "组织标识：";
            // 
            // pic_Account
            // 
            this.pic_Account.BackColor = System.Drawing.Color.White;
            this.pic_Account.Dock = System.Windows.Forms.DockStyle.Left;
            this.pic_Account.Image = ((System.Drawing.Image)(resources.GetObject("pic_Account.Image")));
            this.pic_Account.Location = new System.Drawing.Point(0, 0);
            this.pic_Account.Margin = new System.Windows.Forms.Padding(9, 9, 9, 9);
            this.pic_Account.Name = "pic_Account";
            this.pic_Account.Padding = new System.Windows.Forms.Padding(6, 6, 6, 6);
            this.pic_Account.Size = new System.Drawing.Size(38, 40);
            this.pic_Account.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pic_Account.TabIndex = 19;
            this.pic_Account.TabStop = false;
            // 
            // pic_Pwd
            // 
            this.pic_Pwd.BackColor = System.Drawing.Color.White;
            this.pic_Pwd.Dock = System.Windows.Forms.DockStyle.Left;
            this.pic_Pwd.Image = ((System.Drawing.Image)(resources.GetObject("pic_Pwd.Image")));
            this.pic_Pwd.Location = new System.Drawing.Point(0, 0);
            this.pic_Pwd.Margin = new System.Windows.Forms.Padding(9, 9, 9, 9);
            this.pic_Pwd.Name = "pic_Pwd";
            this.pic_Pwd.Padding = new System.Windows.Forms.Padding(6, 6, 6, 6);
            this.pic_Pwd.Size = new System.Drawing.Size(38, 40);
            this.pic_Pwd.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pic_Pwd.TabIndex = 20;
            this.pic_Pwd.TabStop = false;
            // 
            // pnl_Account
            // 
            this.pnl_Account.BackColor = System.Drawing.Color.White;
            this.pnl_Account.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnl_Account.Controls.Add(this.pnl_AccountText);
            this.pnl_Account.Controls.Add(this.pic_Account);
            this.pnl_Account.Location = new System.Drawing.Point(68, 32);
            this.pnl_Account.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.pnl_Account.Name = "pnl_Account";
            this.pnl_Account.Size = new System.Drawing.Size(329, 42);
            this.pnl_Account.TabIndex = 21;
            // 
            // pnl_Pwd
            // 
            this.pnl_Pwd.BackColor = System.Drawing.Color.White;
            this.pnl_Pwd.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnl_Pwd.Controls.Add(this.pnl_PwdText);
            this.pnl_Pwd.Controls.Add(this.pic_Pwd);
            this.pnl_Pwd.Location = new System.Drawing.Point(68, 88);
            this.pnl_Pwd.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.pnl_Pwd.Name = "pnl_Pwd";
            this.pnl_Pwd.Size = new System.Drawing.Size(329, 42);
            this.pnl_Pwd.TabIndex = 22;
            // 
            // lk_Setting
            // 
            this.lk_Setting.AutoSize = true;
            this.lk_Setting.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lk_Setting.ForeColor = System.Drawing.SystemColors.Highlight;
            this.lk_Setting.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;
            this.lk_Setting.LinkColor = System.Drawing.Color.Black;
            this.lk_Setting.Location = new System.Drawing.Point(357, 218);
            this.lk_Setting.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lk_Setting.Name = "lk_Setting";
            this.lk_Setting.Size = new System.Drawing.Size(46, 24);
            this.lk_Setting.TabIndex = 23;
            this.lk_Setting.TabStop = true;
            this.lk_Setting.Text = "设置";
            this.lk_Setting.VisitedLinkColor = System.Drawing.Color.Purple;
            this.lk_Setting.Click += new System.EventHandler(this.lk_ORGUID_LinkClicked);
            this.lk_Setting.MouseEnter += new System.EventHandler(this.lk_ORGUID_LinkColor_Changed);
            this.lk_Setting.MouseLeave += new System.EventHandler(this.lk_ORGUID_LinkColor_Changed2);
            // 
            // pnl_AccountText
            // 
            this.pnl_AccountText.Controls.Add(this.tbx_Account);
            this.pnl_AccountText.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnl_AccountText.Location = new System.Drawing.Point(38, 0);
            this.pnl_AccountText.Name = "pnl_AccountText";
            this.pnl_AccountText.Padding = new System.Windows.Forms.Padding(0, 4, 0, 4);
            this.pnl_AccountText.Size = new System.Drawing.Size(289, 40);
            this.pnl_AccountText.TabIndex = 20;
            // 
            // pnl_PwdText
            // 
            this.pnl_PwdText.Controls.Add(this.tbx_Pwd);
            this.pnl_PwdText.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnl_PwdText.Location = new System.Drawing.Point(38, 0);
            this.pnl_PwdText.Name = "pnl_PwdText";
            this.pnl_PwdText.Padding = new System.Windows.Forms.Padding(0, 4, 0, 4);
            this.pnl_PwdText.Size = new System.Drawing.Size(289, 40);
            this.pnl_PwdText.TabIndex = 21;
            // 
            // FrmLogin
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(456, 332);
            this.Controls.Add(this.lk_Setting);
            this.Controls.Add(this.pnl_Pwd);
            this.Controls.Add(this.pnl_Account);
            this.Controls.Add(this.lk_ORGUID);
            this.Controls.Add(this.cbx_netTypes);
            this.Controls.Add(this.cbx_Remember);
            this.Controls.Add(this.btn_Cancel);
            this.Controls.Add(this.btn_OK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(6, 6, 6, 6);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmLogin";
            this.Padding = new System.Windows.Forms.Padding(6, 6, 6, 6);
            this.Text = "用户登录";
            ((System.ComponentModel.ISupportInitialize)(this.pic_Account)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pic_Pwd)).EndInit();
            this.pnl_Account.ResumeLayout(false);
            this.pnl_Pwd.ResumeLayout(false);
            this.pnl_AccountText.ResumeLayout(false);
            this.pnl_AccountText.PerformLayout();
            this.pnl_PwdText.ResumeLayout(false);
            this.pnl_PwdText.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
