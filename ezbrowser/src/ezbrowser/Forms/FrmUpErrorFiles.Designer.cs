namespace ezbrowser.Forms
{
    partial class FrmUpErrorFiles
    {
        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 清理所有正在使用的资源。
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

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("FILE 1");
            System.Windows.Forms.TreeNode treeNode2 = new System.Windows.Forms.TreeNode("FILE 2");
            System.Windows.Forms.TreeNode treeNode3 = new System.Windows.Forms.TreeNode("FILE 3");
            System.Windows.Forms.TreeNode treeNode4 = new System.Windows.Forms.TreeNode("FILE 4");
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmUpErrorFiles));
            this.file_tree_view = new System.Windows.Forms.TreeView();
            this.panel1 = new System.Windows.Forms.Panel();
            this.cancel_button = new System.Windows.Forms.Button();
            this.update_button = new System.Windows.Forms.Button();
            this.panel2 = new System.Windows.Forms.Panel();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // file_tree_view
            // 
            this.file_tree_view.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.file_tree_view.CheckBoxes = true;
            this.file_tree_view.Dock = System.Windows.Forms.DockStyle.Fill;
            this.file_tree_view.Location = new System.Drawing.Point(12, 12);
            this.file_tree_view.Margin = new System.Windows.Forms.Padding(6, 6, 6, 6);
            this.file_tree_view.Name = "file_tree_view";
            treeNode1.Name = "节点0";
            treeNode1.Text = "FILE 1";
            treeNode2.Name = "节点2";
            treeNode2.Text = "FILE 2";
            treeNode3.Name = "节点4";
            treeNode3.Text = "FILE 3";
            treeNode4.Name = "节点0";
            treeNode4.Text = "FILE 4";
            this.file_tree_view.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode1,
            treeNode2,
            treeNode3,
            treeNode4});
            this.file_tree_view.ShowLines = false;
            this.file_tree_view.ShowRootLines = false;
            this.file_tree_view.Size = new System.Drawing.Size(950, 805);
            this.file_tree_view.TabIndex = 0;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.cancel_button);
            this.panel1.Controls.Add(this.update_button);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 729);
            this.panel1.Margin = new System.Windows.Forms.Padding(6, 6, 6, 6);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(974, 100);
            this.panel1.TabIndex = 1;
            // 
            // cancel_button
            // 
            this.cancel_button.Location = new System.Drawing.Point(606, 26);
            this.cancel_button.Margin = new System.Windows.Forms.Padding(6, 6, 6, 6);
            this.cancel_button.Name = "cancel_button";
            this.cancel_button.Size = new System.Drawing.Size(150, 50);
            this.cancel_button.TabIndex = 1;
            this.cancel_button.Text = global::OpenBimStation.Properties.Resources._TXT_FRM_CANCEL;
            this.cancel_button.UseVisualStyleBackColor = true;
            this.cancel_button.Click += new System.EventHandler(this.cancel_button_Click);
            // 
            // update_button
            // 
            this.update_button.Location = new System.Drawing.Point(282, 26);
            this.update_button.Margin = new System.Windows.Forms.Padding(6, 6, 6, 6);
            this.update_button.Name = "update_button";
            this.update_button.Size = new System.Drawing.Size(150, 50);
            this.update_button.TabIndex = 0;
            this.update_button.Text = global::OpenBimStation.Properties.Resources._TXT_UPDATE;
            this.update_button.UseVisualStyleBackColor = true;
            this.update_button.Click += new System.EventHandler(this.update_button_Click);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.file_tree_view);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Margin = new System.Windows.Forms.Padding(6, 6, 6, 6);
            this.panel2.Name = "panel2";
            this.panel2.Padding = new System.Windows.Forms.Padding(12);
            this.panel2.Size = new System.Drawing.Size(974, 829);
            this.panel2.TabIndex = 2;
            // 
            // FrmUpErrorFiles
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(12F, 24F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(974, 829);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panel2);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(6, 6, 6, 6);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmUpErrorFiles";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = global::OpenBimStation.Properties.Resources._TXT_FRM_UPLOAD_ERROR_LIST;
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TreeView file_tree_view;
        private System.Windows.Forms.Button cancel_button;
        private System.Windows.Forms.Button update_button;
        private System.Windows.Forms.Panel panel2;
    }
}
