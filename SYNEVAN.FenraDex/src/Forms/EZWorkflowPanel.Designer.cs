namespace SYNEVAN.FenraDex.Forms
{
	/// <summary>
	/// EZ电子审批面板
	/// </summary>
	partial class EZWorkflowPanel
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
		}
		#region Component Designer generated code
		
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this._TreeView = new System.Windows.Forms.TreeView();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this._AdviceText = new System.Windows.Forms.TextBox();
            this._TopPanel = new System.Windows.Forms.Panel();
            this._ListButtonEdit = new DevExpress.XtraEditors.ButtonEdit();
            this.panel2 = new System.Windows.Forms.Panel();
            this._ContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this._itemSubmit = new System.Windows.Forms.ToolStripMenuItem();
            this._itemSendBack = new System.Windows.Forms.ToolStripMenuItem();
            this._itemDoCommand = new System.Windows.Forms.ToolStripMenuItem();
            this._itemRetreat = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this._itemDisuse = new System.Windows.Forms.ToolStripMenuItem();
            this._itemReflashTree = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this._boxSend = new System.Windows.Forms.ToolStripMenuItem();
            this._boxReturn = new System.Windows.Forms.ToolStripMenuItem();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this._TopPanel.SuspendLayout();
            this._ListButtonEdit.Properties.BeginInit();
            this.panel2.SuspendLayout();
            this._ContextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Margin = new System.Windows.Forms.Padding(4);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(495, 734);
            this.tabControl1.TabIndex = 0;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this._TreeView);
            this.tabPage1.Location = new System.Drawing.Point(4, 28);
            this.tabPage1.Margin = new System.Windows.Forms.Padding(4);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(4);
            this.tabPage1.Size = new System.Drawing.Size(487, 702);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "当前任务";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // _TreeView
            // 
            this._TreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this._TreeView.Location = new System.Drawing.Point(4, 4);
            this._TreeView.Margin = new System.Windows.Forms.Padding(4);
            this._TreeView.Name = "_TreeView";
            this._TreeView.Size = new System.Drawing.Size(479, 694);
            this._TreeView.TabIndex = 0;
            this._TreeView.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this._TreeView_NodeMouseClick);
            this._TreeView.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this._TreeView_NodeMouseDoubleClick);
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.flowLayoutPanel1);
            this.tabPage3.Controls.Add(this._AdviceText);
            this.tabPage3.Location = new System.Drawing.Point(4, 28);
            this.tabPage3.Margin = new System.Windows.Forms.Padding(4);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Padding = new System.Windows.Forms.Padding(4);
            this.tabPage3.Size = new System.Drawing.Size(487, 702);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "办理记录";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.AutoScroll = true;
            this.flowLayoutPanel1.AutoSize = true;
            this.flowLayoutPanel1.BackColor = System.Drawing.Color.White;
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel1.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(4, 4);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(479, 694);
            this.flowLayoutPanel1.TabIndex = 1;
            this.flowLayoutPanel1.Visible = false;
            this.flowLayoutPanel1.WrapContents = false;
            // 
            // _AdviceText
            // 
            this._AdviceText.Dock = System.Windows.Forms.DockStyle.Fill;
            this._AdviceText.Location = new System.Drawing.Point(4, 4);
            this._AdviceText.Margin = new System.Windows.Forms.Padding(4);
            this._AdviceText.Multiline = true;
            this._AdviceText.Name = "_AdviceText";
            this._AdviceText.ReadOnly = true;
            this._AdviceText.Size = new System.Drawing.Size(479, 694);
            this._AdviceText.TabIndex = 0;
            // 
            // _TopPanel
            // 
            this._TopPanel.Controls.Add(this._ListButtonEdit);
            this._TopPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this._TopPanel.Location = new System.Drawing.Point(0, 0);
            this._TopPanel.Margin = new System.Windows.Forms.Padding(4);
            this._TopPanel.Name = "_TopPanel";
            this._TopPanel.Padding = new System.Windows.Forms.Padding(2);
            this._TopPanel.Size = new System.Drawing.Size(495, 36);
            this._TopPanel.TabIndex = 1;
            // 
            // _ListButtonEdit
            // 
            this._ListButtonEdit.Dock = System.Windows.Forms.DockStyle.Top;
            this._ListButtonEdit.Label = "";
            this._ListButtonEdit.LabelControl.Location = new System.Drawing.Point(-1, 4);
            this._ListButtonEdit.LabelControl.Margin = new System.Windows.Forms.Padding(4);
            this._ListButtonEdit.LabelControl.Name = "";
            this._ListButtonEdit.LabelControl.Size = new System.Drawing.Size(0, 22);
            this._ListButtonEdit.LabelControl.TabIndex = 3;
            this._ListButtonEdit.Location = new System.Drawing.Point(2, 2);
            this._ListButtonEdit.Margin = new System.Windows.Forms.Padding(4);
            this._ListButtonEdit.Name = "_ListButtonEdit";
            this._ListButtonEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, global::SYNEVAN.FenraDex.Properties.Resources.search_icon, null),
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "运行中的工作事务", -1, true, true, false, DevExpress.Utils.HorzAlignment.Center, null)});
            this._ListButtonEdit.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
            this._ListButtonEdit.Properties.LookAndFeel.UseWindowsXPTheme = true;
            this._ListButtonEdit.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            this._ListButtonEdit.Size = new System.Drawing.Size(491, 31);
            this._ListButtonEdit.TabIndex = 2;
            this._ListButtonEdit.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this._ListButtonEdit_ButtonClick);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.tabControl1);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 36);
            this.panel2.Margin = new System.Windows.Forms.Padding(4);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(495, 734);
            this.panel2.TabIndex = 2;
            // 
            // _ContextMenu
            // 
            this._ContextMenu.ImageScalingSize = new System.Drawing.Size(24, 24);
            this._ContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._itemSubmit,
            this._itemSendBack,
            this._itemDoCommand,
            this._itemRetreat,
            this.toolStripSeparator3,
            this._itemDisuse,
            this._itemReflashTree,
            this.toolStripSeparator1,
            this._boxSend,
            this._boxReturn});
            this._ContextMenu.Name = "_listFileContextMenu";
            this._ContextMenu.Size = new System.Drawing.Size(207, 256);
            this._ContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this._contextMenu_Opening);
            // 
            // _itemSubmit
            // 
            this._itemSubmit.Name = "_itemSubmit";
            this._itemSubmit.Size = new System.Drawing.Size(206, 30);
            this._itemSubmit.Text = "提交任务";
            this._itemSubmit.Visible = false;
            this._itemSubmit.Click += new System.EventHandler(this._itemSubmit_Click);
            // 
            // _itemSendBack
            // 
            this._itemSendBack.Name = "_itemSendBack";
            this._itemSendBack.Size = new System.Drawing.Size(206, 30);
            this._itemSendBack.Text = "退回任务";
            this._itemSendBack.Visible = false;
            this._itemSendBack.Click += new System.EventHandler(this._itemSendBack_Click);
            // 
            // _itemDoCommand
            // 
            this._itemDoCommand.Name = "_itemDoCommand";
            this._itemDoCommand.Size = new System.Drawing.Size(206, 30);
            this._itemDoCommand.Text = "提交办理意见";
            this._itemDoCommand.Click += new System.EventHandler(this._itemDoCommand_Click);
            // 
            // _itemRetreat
            // 
            this._itemRetreat.Name = "_itemRetreat";
            this._itemRetreat.Size = new System.Drawing.Size(206, 30);
            this._itemRetreat.Text = "收回任务";
            this._itemRetreat.Click += new System.EventHandler(this._itemRetreat_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(203, 6);
            // 
            // _itemDisuse
            // 
            this._itemDisuse.Name = "_itemDisuse";
            this._itemDisuse.Size = new System.Drawing.Size(206, 30);
            this._itemDisuse.Text = "废弃任务图文";
            this._itemDisuse.Click += new System.EventHandler(this._itemDisuse_Click);
            // 
            // _itemReflashTree
            // 
            this._itemReflashTree.Name = "_itemReflashTree";
            this._itemReflashTree.Size = new System.Drawing.Size(206, 30);
            this._itemReflashTree.Text = "刷新整个任务树";
            this._itemReflashTree.Click += new System.EventHandler(this._itemReflashTree_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(203, 6);
            // 
            // _boxSend
            // 
            this._boxSend.Name = "_boxSend";
            this._boxSend.Size = new System.Drawing.Size(206, 30);
            this._boxSend.Text = "上报文件盒中文件";
            this._boxSend.Click += new System.EventHandler(this._boxSend_Click);
            // 
            // _boxReturn
            // 
            this._boxReturn.Name = "_boxReturn";
            this._boxReturn.Size = new System.Drawing.Size(206, 30);
            this._boxReturn.Text = "回退文件到文件盒";
            this._boxReturn.Click += new System.EventHandler(this._boxReturn_Click);
            // 
            // EZWorkflowPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel2);
            this.Controls.Add(this._TopPanel);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "EZWorkflowPanel";
            this.Size = new System.Drawing.Size(495, 770);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage3.ResumeLayout(false);
            this.tabPage3.PerformLayout();
            this._TopPanel.ResumeLayout(false);
            this._TopPanel.PerformLayout();
            this._ListButtonEdit.Properties.EndInit();
            this.panel2.ResumeLayout(false);
            this._ContextMenu.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		#region 控件
		
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.Panel _TopPanel;
		private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.TreeView _TreeView;
        private System.Windows.Forms.ContextMenuStrip _ContextMenu;
		private System.Windows.Forms.ToolStripMenuItem _itemDisuse;
		private System.Windows.Forms.ToolStripMenuItem _itemDoCommand;
		private System.Windows.Forms.ToolStripMenuItem _itemReflashTree;
		private DevExpress.XtraEditors.ButtonEdit _ListButtonEdit;
        private System.Windows.Forms.ToolStripMenuItem _boxSend;
        private System.Windows.Forms.TabPage tabPage3;
		private System.Windows.Forms.TextBox _AdviceText;
		private System.Windows.Forms.ToolStripMenuItem _boxReturn;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		
		#endregion

		private System.Windows.Forms.ToolStripMenuItem _itemSubmit;
		private System.Windows.Forms.ToolStripMenuItem _itemSendBack;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
		private System.Windows.Forms.ToolStripMenuItem _itemRetreat;
		private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;

	}
}
