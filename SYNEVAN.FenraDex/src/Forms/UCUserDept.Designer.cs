namespace SYNEVAN.FenraDex.Forms
{
    partial class UCUserDept
    {
        /// <summary>
        /// 必需的设计器变量
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// 设计器支持所需的方法
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UCUserDept));
            this.gv_user = new System.Windows.Forms.TreeView();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.pnlSearch = new System.Windows.Forms.Panel();
            this.btnSearch = new System.Windows.Forms.Button();
            this.tb_name = new System.Windows.Forms.TextBox();
            this.pnlSearch.SuspendLayout();
            this.SuspendLayout();
            // 
            // gv_user
            // 
            this.gv_user.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gv_user.HideSelection = false;
            this.gv_user.ImageIndex = 0;
            this.gv_user.ImageList = this.imageList;
            this.gv_user.Location = new System.Drawing.Point(0, 37);
            this.gv_user.Name = "gv_user";
            this.gv_user.SelectedImageIndex = 0;
            this.gv_user.Size = new System.Drawing.Size(225, 401);
            this.gv_user.TabIndex = 8;
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // pnlSearch
            // 
            this.pnlSearch.Controls.Add(this.btnSearch);
            this.pnlSearch.Controls.Add(this.tb_name);
            this.pnlSearch.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlSearch.Location = new System.Drawing.Point(0, 0);
            this.pnlSearch.Name = "pnlSearch";
            this.pnlSearch.Size = new System.Drawing.Size(225, 37);
            this.pnlSearch.TabIndex = 9;
            // 
            // btnSearch
            // 
            this.btnSearch.Location = new System.Drawing.Point(143, 7);
            this.btnSearch.Name = "btnSearch";
            this.btnSearch.Size = new System.Drawing.Size(43, 23);
            this.btnSearch.TabIndex = 2;
            this.btnSearch.Text = "查询";
            this.btnSearch.UseVisualStyleBackColor = true;
            this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
            // 
            // tb_name
            // 
            this.tb_name.Location = new System.Drawing.Point(28, 8);
            this.tb_name.Name = "tb_name";
            this.tb_name.Size = new System.Drawing.Size(108, 21);
            this.tb_name.TabIndex = 1;
            this.tb_name.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Tb_name_KeyDown);
            // 
            // UCUserDept
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gv_user);
            this.Controls.Add(this.pnlSearch);
            this.Name = "UCUserDept";
            this.Size = new System.Drawing.Size(225, 438);
            this.pnlSearch.ResumeLayout(false);
            this.pnlSearch.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TreeView gv_user;
        private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.Panel pnlSearch;
        private System.Windows.Forms.Button btnSearch;
        private System.Windows.Forms.TextBox tb_name;
    }
}
