namespace SYNEVAN.FenraDex.Forms
{
    partial class UCColorControl
    {
        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.FlowLayoutPanel acadColorFlowLayoutPanel;
        private System.Windows.Forms.Label lbInfo;
        private System.Windows.Forms.FlowLayoutPanel gray1FlowLayoutPanel;
        private System.Windows.Forms.FlowLayoutPanel gray2FlowLayoutPanel;
        private System.Windows.Forms.Panel colorIndexPanel;
        private System.Windows.Forms.Label indexLabel;
        private System.Windows.Forms.TextBox indexTextBox;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;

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

        #region 组件设计器生成的代码

        /// <summary> 
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.acadColorFlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.lbInfo = new System.Windows.Forms.Label();
            this.gray1FlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.gray2FlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.colorIndexPanel = new System.Windows.Forms.Panel();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.indexTextBox = new System.Windows.Forms.TextBox();
            this.indexLabel = new System.Windows.Forms.Label();
            this.colorIndexPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // acadColorFlowLayoutPanel
            // 
            this.acadColorFlowLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.acadColorFlowLayoutPanel.Location = new System.Drawing.Point(0, 30);
            this.acadColorFlowLayoutPanel.Name = "acadColorFlowLayoutPanel";
            this.acadColorFlowLayoutPanel.Size = new System.Drawing.Size(400, 134);
            this.acadColorFlowLayoutPanel.TabIndex = 0;
            this.acadColorFlowLayoutPanel.MouseEnter += new System.EventHandler(this.lbInfo_MouseEnter);
            // 
            // lbInfo
            // 
            this.lbInfo.Dock = System.Windows.Forms.DockStyle.Top;
            this.lbInfo.Location = new System.Drawing.Point(0, 0);
            this.lbInfo.Name = "lbInfo";
            this.lbInfo.Size = new System.Drawing.Size(400, 30);
            this.lbInfo.TabIndex = 2;
            this.lbInfo.Text = "AutoCAD颜色";
            this.lbInfo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lbInfo.MouseEnter += new System.EventHandler(this.lbInfo_MouseEnter);
            // 
            // gray1FlowLayoutPanel
            // 
            this.gray1FlowLayoutPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.gray1FlowLayoutPanel.Location = new System.Drawing.Point(0, 164);
            this.gray1FlowLayoutPanel.Name = "gray1FlowLayoutPanel";
            this.gray1FlowLayoutPanel.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
            this.gray1FlowLayoutPanel.Size = new System.Drawing.Size(400, 18);
            this.gray1FlowLayoutPanel.TabIndex = 3;
            this.gray1FlowLayoutPanel.MouseEnter += new System.EventHandler(this.lbInfo_MouseEnter);
            // 
            // gray2FlowLayoutPanel
            // 
            this.gray2FlowLayoutPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.gray2FlowLayoutPanel.Location = new System.Drawing.Point(0, 182);
            this.gray2FlowLayoutPanel.Name = "gray2FlowLayoutPanel";
            this.gray2FlowLayoutPanel.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
            this.gray2FlowLayoutPanel.Size = new System.Drawing.Size(400, 18);
            this.gray2FlowLayoutPanel.TabIndex = 4;
            this.gray2FlowLayoutPanel.MouseEnter += new System.EventHandler(this.lbInfo_MouseEnter);
            // 
            // colorIndexPanel
            // 
            this.colorIndexPanel.Controls.Add(this.cancelButton);
            this.colorIndexPanel.Controls.Add(this.okButton);
            this.colorIndexPanel.Controls.Add(this.indexTextBox);
            this.colorIndexPanel.Controls.Add(this.indexLabel);
            this.colorIndexPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.colorIndexPanel.Location = new System.Drawing.Point(0, 200);
            this.colorIndexPanel.Name = "colorIndexPanel";
            this.colorIndexPanel.Size = new System.Drawing.Size(400, 30);
            this.colorIndexPanel.TabIndex = 1;
            this.colorIndexPanel.MouseEnter += new System.EventHandler(this.lbInfo_MouseEnter);
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new System.Drawing.Point(251, 3);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(55, 23);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "取消";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(167, 3);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(55, 23);
            this.okButton.TabIndex = 2;
            this.okButton.Text = "确定";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // indexTextBox
            // 
            this.indexTextBox.Location = new System.Drawing.Point(48, 4);
            this.indexTextBox.Name = "indexTextBox";
            this.indexTextBox.Size = new System.Drawing.Size(100, 21);
            this.indexTextBox.TabIndex = 1;
            this.indexTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.indexTextBox_KeyDown);
            // 
            // indexLabel
            // 
            this.indexLabel.AutoSize = true;
            this.indexLabel.Location = new System.Drawing.Point(3, 8);
            this.indexLabel.Name = "indexLabel";
            this.indexLabel.Size = new System.Drawing.Size(41, 12);
            this.indexLabel.TabIndex = 0;
            this.indexLabel.Text = "颜色号";
            // 
            // UCColorControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.acadColorFlowLayoutPanel);
            this.Controls.Add(this.lbInfo);
            this.Controls.Add(this.gray1FlowLayoutPanel);
            this.Controls.Add(this.gray2FlowLayoutPanel);
            this.Controls.Add(this.colorIndexPanel);
            this.Name = "UCColorControl";
            this.Size = new System.Drawing.Size(400, 230);
            this.colorIndexPanel.ResumeLayout(false);
            this.colorIndexPanel.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
