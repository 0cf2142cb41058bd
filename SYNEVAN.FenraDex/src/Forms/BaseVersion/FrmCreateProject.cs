/*
 * Creates or edits a project record: the header text boxes hold the project code, the name and two
 * picked groups, and a grid holds default personnel, with one row per group and one column pair
 * per role. After construction a caller runs LoadCreateProject or LoadShowProject. Each fetches a
 * result dictionary; LoadDataTables turns it into lookup tables, and InitDefaultUserGrid builds
 * m_DefaultDataTable from them and binds it to dgvUserInfo. Cells change through double-click
 * pickers, the context-menu copy and paste items, and row add or delete. BtnOK_Click sends
 * GetProjectData and GetDefaultUserData to the server, and the handlers check the shared
 * m_IsReadonlyMode flag to block edits.
 */
using DevExpress.XtraEditors;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms.BaseVersion
{
    /// <summary>
    /// 新建\修改项目窗体
    /// </summary>
    public class FrmCreateProject : BaseForm
    {
        #region 字段

        /// <summary> 只读模式 </summary>
        private bool m_IsReadonlyMode = false;
        /// <summary> 保存成功 </summary>
        private bool m_SaveOK = false;
        /// <summary> 允许修改 </summary>
        private bool m_AllowModifyMode = false;
        /// <summary>
        /// An empty or null value means a new project. LoadShowProject sets it, and InitEditDisplay
        /// replaces it with the server's ProjectID, so after the first save of a new project the
        /// form holds the new ID. GetProjectData sends it, and DeleteLine_Click branches on it.
        /// </summary>
        private string m_ProjectID;
        /// <summary>
        /// The first row of the ProjectInfo table from the most recent InitEditDisplay call;
        /// GetProjectValue reads the header fields from it.
        /// </summary>
        private DataRow m_ProjectDataRow;
        /// <summary>
        /// Built once by InitDefaultUserGrid and bound to dgvUserInfo. Each row holds a group name
        /// in RoleID, plus two string columns per role from m_ProjRoleInfo.
        /// </summary>
        private DataTable m_DefaultDataTable;

        /// <summary>
        /// Set only in InitEditDisplay, from the "DefaultUserData" payload. InitDefaultUserGrid
        /// queries it by SpecName and RoleName to prefill the cells. It stays null in the create
        /// flow, so the grid starts empty there.
        /// </summary>
        private DataTable m_SpecInfo;               //项目默认人员数据
        /// <summary>
        /// Loaded from the "RoleTable" key. GetDicInfo searches its TableName column, and
        /// SelectData reads DataID, DataFilter, DataField and DataColumn from the matched row.
        /// </summary>
        private DataTable m_DicInfo;                //数据字典信息，用于专业、人员选择
        /// <summary>
        /// Loaded from "ProfSpecInfo"; the SpecName of each row becomes one grid row.
        /// </summary>
        private DataTable m_SpecRoleInfo;           //专业人员类型信息，包含专业类型
        /// <summary>
        /// Loaded from "ProfSpecRoleInfo"; the RoleName of each row becomes a pair of table columns
        /// and one grid column.
        /// </summary>
        private DataTable m_ProjRoleInfo;           //项目人员类型信息，用于项目人员选择

        /// <summary>
        /// Set each time contextMenuStripInfo opens, to the selected cell under the cursor or null;
        /// CopyCell_Click reads it.
        /// </summary>
        private DataGridViewCell m_CopyCell;
        /// <summary>
        /// Set when cmsInfo2 opens, to the first-column cell of the row that DeleteLine_Click will
        /// remove.
        /// </summary>
        private DataGridViewCell m_ClearCell;
        /// <summary>
        /// CopyCell_Click fills the copied values, and the Paste item is shown only while
        /// m_CopyUserName is non-empty. m_ProjNameHint is placeholder text; the name box, its Enter
        /// and Leave handlers and GetProjectData compare against it.
        /// </summary>
        private string m_CopyUserName, m_CopyUserId, m_ProjNameHint;
        #endregion

        #region 公共属性

        /// <summary> 保存成功 </summary>
        public bool SaveOK { get { return m_SaveOK; } }

        /// <summary> 项目ID </summary>
        public string ProjectID { get { return m_ProjectID; } }

        #endregion

        #region 窗体方法

        /// <summary>
        /// Owns the two context menus, which are created with this container, so Dispose releases
        /// them with the form.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// 释放图形资源
        /// </summary>
        /// <param name="disposing">是否释放托管资源</param>
        protected override void Dispose(bool disposing)
        {
            // Components are released only on an explicit Dispose, not from a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The base form then disposes its child controls.
            base.Dispose(disposing);
        }


        private Panel titlePanel;

        private GroupBox dataPanel;
        /// <summary>
        /// Bound to m_DefaultDataTable.DefaultView. Its columns are read-only, so values change
        /// only through SetCellValue writing to the bound row.
        /// </summary>
        private DataGridView dgvUserInfo;

        private Panel btnPanel2;
        private Label lblPipingSpec;
        private Label lblProjName;
        private Label lblProjPro;
        private Label lblProjCode;
        private TextBox txtProjName;
        /// <summary>
        /// Read-only; btnProject changes it. Tag holds the selected IDs that are saved, and Text
        /// holds the display names.
        /// </summary>
        private TextBox txtProjPro;
        /// <summary>
        /// Read-only; btnPipingSpec changes it. Tag holds the selected ID sent as PipingSpecsID,
        /// and Text holds the display name.
        /// </summary>
        private TextBox txtPipingSpec;
        private TextBox txtProjCode;
        private Button btnPipingSpec;
        private Button btnProject;

        /// <summary>
        /// Attached to the user columns. It offers copy-to-column, copy-cell and paste, and its
        /// Opening handler decides which items show.
        /// </summary>
        private ContextMenuStrip contextMenuStripInfo;
        private ToolStripMenuItem toolStripMenuItemCopyEntireColumn;
        private ToolStripMenuItem toolStripMenuItemCopy;
        private ToolStripMenuItem toolStripMenuItemPaste;
        private ToolStripSeparator toolStripMenuItem1;
        /// <summary>
        /// Attached to the frozen first column; it offers the delete-row item.
        /// </summary>
        private ContextMenuStrip cmsInfo2;
        private ToolStripMenuItem tsmiDeleteLine;

        private Button btnOK;
        private Button btnCancel;
        /// <summary>
        /// Hidden in read-only mode along with the save button.
        /// </summary>
        private Label lblTip;
        private Button btnDefaultMore;
        private Panel btnPanel;
        private Label lblDefaultUser;


        /// <summary>
        /// Only builds the controls. A caller must then run LoadCreateProject or LoadShowProject
        /// before showing the form, or no lookup tables or grid exist.
        /// </summary>
        public FrmCreateProject()
        {
            // Also wires every Click and Opening handler used below.
            InitializeComponent();
        }

        /// <summary>
        /// Lays out the title panel docked at the top, the button panel at the bottom and the data
        /// panel filling the rest. dataPanel is added to Controls first, and WinForms docks
        /// controls in reverse order of that collection, so the fill panel takes only the space the
        /// other two leave.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmCreateProject));
            this.titlePanel = new System.Windows.Forms.Panel();
            this.btnProject = new System.Windows.Forms.Button();
            this.btnPipingSpec = new System.Windows.Forms.Button();
            this.txtProjName = new System.Windows.Forms.TextBox();
            this.txtProjPro = new System.Windows.Forms.TextBox();
            this.txtPipingSpec = new System.Windows.Forms.TextBox();
            this.txtProjCode = new System.Windows.Forms.TextBox();
            this.lblPipingSpec = new System.Windows.Forms.Label();
            this.lblProjName = new System.Windows.Forms.Label();
            this.lblProjPro = new System.Windows.Forms.Label();
            this.lblProjCode = new System.Windows.Forms.Label();
            this.dataPanel = new System.Windows.Forms.GroupBox();
            this.dgvUserInfo = new System.Windows.Forms.DataGridView();
            this.btnPanel = new System.Windows.Forms.Panel();
            this.lblDefaultUser = new System.Windows.Forms.Label();
            this.btnDefaultMore = new System.Windows.Forms.Button();
            this.btnPanel2 = new System.Windows.Forms.Panel();
            this.lblTip = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.contextMenuStripInfo = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItemCopyEntireColumn = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItemCopy = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemPaste = new System.Windows.Forms.ToolStripMenuItem();
            this.cmsInfo2 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tsmiDeleteLine = new System.Windows.Forms.ToolStripMenuItem();
            this.titlePanel.SuspendLayout();
            this.dataPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvUserInfo)).BeginInit();
            this.btnPanel.SuspendLayout();
            this.btnPanel2.SuspendLayout();
            this.contextMenuStripInfo.SuspendLayout();
            this.cmsInfo2.SuspendLayout();
            this.SuspendLayout();
            // 
            // titlePanel
            // 
            this.titlePanel.Controls.Add(this.btnProject);
            this.titlePanel.Controls.Add(this.btnPipingSpec);
            this.titlePanel.Controls.Add(this.txtProjName);
            this.titlePanel.Controls.Add(this.txtProjPro);
            this.titlePanel.Controls.Add(this.txtPipingSpec);
            this.titlePanel.Controls.Add(this.txtProjCode);
            this.titlePanel.Controls.Add(this.lblPipingSpec);
            this.titlePanel.Controls.Add(this.lblProjName);
            this.titlePanel.Controls.Add(this.lblProjPro);
            this.titlePanel.Controls.Add(this.lblProjCode);
            this.titlePanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.titlePanel.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.titlePanel.Location = new System.Drawing.Point(3, 3);
            this.titlePanel.Name = "titlePanel";
            this.titlePanel.Size = new System.Drawing.Size(1072, 150);
            this.titlePanel.TabIndex = 0;
            this.titlePanel.Text = "基本信息";
            // 
            // btnProject
            // 
            this.btnProject.Location = new System.Drawing.Point(911, 90);
            this.btnProject.Name = "btnProject";
            this.btnProject.Size = new System.Drawing.Size(75, 39);
            this.btnProject.TabIndex = 5;
            this.btnProject.Text = "选择";
            this.btnProject.UseVisualStyleBackColor = true;
            this.btnProject.Click += new System.EventHandler(this.BtnProject_Click);
            // 
            // btnPipingSpec
            // 
            this.btnPipingSpec.Location = new System.Drawing.Point(424, 90);
            this.btnPipingSpec.Name = "btnPipingSpec";
            this.btnPipingSpec.Size = new System.Drawing.Size(75, 39);
            this.btnPipingSpec.TabIndex = 3;
            this.btnPipingSpec.Text = "选择";
            this.btnPipingSpec.UseVisualStyleBackColor = true;
            this.btnPipingSpec.Click += new System.EventHandler(this.BtnPipingSpec_Click);
            // 
            // txtProjName
            // 
            this.txtProjName.Font = new System.Drawing.Font("微软雅黑", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.txtProjName.ForeColor = System.Drawing.SystemColors.WindowText;
            this.txtProjName.Location = new System.Drawing.Point(636, 35);
            this.txtProjName.Name = "txtProjName";
            this.txtProjName.Size = new System.Drawing.Size(355, 31);
            this.txtProjName.TabIndex = 1;
            // 
            // txtProjPro
            // 
            this.txtProjPro.Font = new System.Drawing.Font("微软雅黑", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.txtProjPro.Location = new System.Drawing.Point(636, 91);
            this.txtProjPro.Name = "txtProjPro";
            this.txtProjPro.ReadOnly = true;
            this.txtProjPro.Size = new System.Drawing.Size(270, 31);
            this.txtProjPro.TabIndex = 4;
            // 
            // txtPipingSpec
            // 
            this.txtPipingSpec.Font = new System.Drawing.Font("微软雅黑", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.txtPipingSpec.Location = new System.Drawing.Point(144, 91);
            this.txtPipingSpec.Name = "txtPipingSpec";
            this.txtPipingSpec.ReadOnly = true;
            this.txtPipingSpec.Size = new System.Drawing.Size(270, 31);
            this.txtPipingSpec.TabIndex = 2;
            // 
            // txtProjCode
            // 
            this.txtProjCode.Font = new System.Drawing.Font("微软雅黑", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.txtProjCode.Location = new System.Drawing.Point(144, 35);
            this.txtProjCode.Name = "txtProjCode";
            this.txtProjCode.Size = new System.Drawing.Size(355, 31);
            this.txtProjCode.TabIndex = 0;
            // 
            // lblPipingSpec
            // 
            this.lblPipingSpec.AutoSize = true;
            this.lblPipingSpec.Location = new System.Drawing.Point(546, 97);
            this.lblPipingSpec.Name = "lblPipingSpec";
            this.lblPipingSpec.Size = new System.Drawing.Size(80, 18);
            this.lblPipingSpec.TabIndex = 3;
            this.lblPipingSpec.Text = "项目管路专业组";
            // 
            // lblProjName
            // 
            this.lblProjName.AutoSize = true;
            this.lblProjName.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lblProjName.Location = new System.Drawing.Point(30, 97);
            this.lblProjName.Name = "lblProjName";
            this.lblProjName.Size = new System.Drawing.Size(103, 18);
            this.lblProjName.TabIndex = 2;
            this.lblProjName.Text = "项目管路专业组：";
            // 
            // lblProjPro
            // 
            this.lblProjPro.AutoSize = true;
            this.lblProjPro.Location = new System.Drawing.Point(546, 40);
            this.lblProjPro.Name = "lblProjPro";
            this.lblProjPro.Size = new System.Drawing.Size(80, 18);
            this.lblProjPro.TabIndex = 1;
            this.lblProjPro.Text = "项目专业组";
            // 
            // lblProjCode
            // 
            this.lblProjCode.AutoSize = true;
            this.lblProjCode.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lblProjCode.Location = new System.Drawing.Point(30, 40);
            this.lblProjCode.Name = "lblProjCode";
            this.lblProjCode.Size = new System.Drawing.Size(84, 18);
            this.lblProjCode.TabIndex = 0;
            this.lblProjCode.Text = "项目编号：";
            // 
            // dataPanel
            // 
            this.dataPanel.Controls.Add(this.dgvUserInfo);
            this.dataPanel.Controls.Add(this.btnPanel);
            this.dataPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataPanel.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.dataPanel.Location = new System.Drawing.Point(3, 153);
            this.dataPanel.Name = "dataPanel";
            this.dataPanel.Padding = new Padding(0);
            this.dataPanel.Size = new System.Drawing.Size(1072, 526);
            this.dataPanel.TabIndex = 1;
            this.dataPanel.TabStop = false;
            // 
            // dgvUserInfo
            // 
            this.dgvUserInfo.AllowUserToResizeRows = false;
            this.dgvUserInfo.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvUserInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvUserInfo.Location = new System.Drawing.Point(0, 76);
            this.dgvUserInfo.Name = "dgvUserInfo";
            this.dgvUserInfo.RowHeadersWidth = 62;
            this.dgvUserInfo.RowTemplate.Height = 32;
            this.dgvUserInfo.Size = new System.Drawing.Size(1072, 450);
            this.dgvUserInfo.TabIndex = 0;
            // 
            // btnPanel
            // 
            this.btnPanel.Controls.Add(this.lblDefaultUser);
            this.btnPanel.Controls.Add(this.btnDefaultMore);
            this.btnPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.btnPanel.Location = new System.Drawing.Point(0, 21);
            this.btnPanel.Name = "btnPanel";
            this.btnPanel.Size = new System.Drawing.Size(1072, 55);
            this.btnPanel.TabIndex = 7;
            // 
            // label2
            // 
            this.lblDefaultUser.AutoSize = true;
            this.lblDefaultUser.Font = new System.Drawing.Font("微软雅黑", 10.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lblDefaultUser.Location = new System.Drawing.Point(20, 14);
            this.lblDefaultUser.Name = "label2";
            this.lblDefaultUser.Size = new System.Drawing.Size(142, 21);
            this.lblDefaultUser.TabIndex = 7;
            this.lblDefaultUser.Text = "项目默认人员管理";
            // 
            // btnDefaultMore
            // 
            this.btnDefaultMore.Location = new System.Drawing.Point(931, 6);
            this.btnDefaultMore.Name = "btnDefaultMore";
            this.btnDefaultMore.Size = new System.Drawing.Size(130, 40);
            this.btnDefaultMore.TabIndex = 6;
            this.btnDefaultMore.Text = "+ 默认人员设置";
            this.btnDefaultMore.UseVisualStyleBackColor = true;
            this.btnDefaultMore.Click += new System.EventHandler(this.BtnDefaultMore_Click);
            // 
            // btnPanel2
            // 
            this.btnPanel2.Controls.Add(this.lblTip);
            this.btnPanel2.Controls.Add(this.btnOK);
            this.btnPanel2.Controls.Add(this.btnCancel);
            this.btnPanel2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.btnPanel2.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnPanel2.Location = new System.Drawing.Point(3, 679);
            this.btnPanel2.Margin = new System.Windows.Forms.Padding(4);
            this.btnPanel2.Name = "btnPanel2";
            this.btnPanel2.Size = new System.Drawing.Size(1072, 62);
            this.btnPanel2.TabIndex = 4;
            // 
            // label1
            // 
            this.lblTip.AutoSize = true;
            this.lblTip.Location = new System.Drawing.Point(21, 22);
            this.lblTip.Name = "label1";
            this.lblTip.Size = new System.Drawing.Size(386, 18);
            this.lblTip.TabIndex = 2;
            this.lblTip.Text = "（可双击选中行右侧进行删除任务给其人员，按住CTRL多选）";
            // 
            // btnOK
            // 
            this.btnOK.BackColor = System.Drawing.Color.CornflowerBlue;
            this.btnOK.FlatAppearance.BorderColor = System.Drawing.Color.CornflowerBlue;
            this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnOK.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnOK.ForeColor = System.Drawing.Color.White;
            this.btnOK.Location = new System.Drawing.Point(723, 12);
            this.btnOK.Margin = new System.Windows.Forms.Padding(4);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(112, 39);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "保存";
            this.btnOK.UseVisualStyleBackColor = false;
            this.btnOK.Click += new System.EventHandler(this.BtnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.btnCancel.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnCancel.Location = new System.Drawing.Point(900, 12);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(4);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(112, 39);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "取消";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.BtnCancel_Click);
            // 
            // contextMenuStripInfo
            // 
            this.contextMenuStripInfo.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.contextMenuStripInfo.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemCopyEntireColumn,
            this.toolStripMenuItem1,
            this.toolStripMenuItemCopy,
            this.toolStripMenuItemPaste});
            this.contextMenuStripInfo.Name = "contextMenuStripInfo";
            this.contextMenuStripInfo.Size = new System.Drawing.Size(153, 100);
            this.contextMenuStripInfo.Opening += new System.ComponentModel.CancelEventHandler(this.ContextMenuStripInfo_Opening);
            // 
            // toolStripMenuItemCopyEntireColumn
            // 
            this.toolStripMenuItemCopyEntireColumn.Name = "toolStripMenuItemCopyEntireColumn";
            this.toolStripMenuItemCopyEntireColumn.Size = new System.Drawing.Size(152, 30);
            this.toolStripMenuItemCopyEntireColumn.Text = "复制整列";
            this.toolStripMenuItemCopyEntireColumn.Click += new System.EventHandler(this.CopyEntireColumn_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(149, 6);
            // 
            // toolStripMenuItemCopy
            // 
            this.toolStripMenuItemCopy.Name = "toolStripMenuItemCopy";
            this.toolStripMenuItemCopy.Size = new System.Drawing.Size(152, 30);
            this.toolStripMenuItemCopy.Text = "复制此单元格";
            this.toolStripMenuItemCopy.Click += new System.EventHandler(this.CopyCell_Click);
            // 
            // toolStripMenuItemPaste
            // 
            this.toolStripMenuItemPaste.Name = "toolStripMenuItemPaste";
            this.toolStripMenuItemPaste.Size = new System.Drawing.Size(152, 30);
            this.toolStripMenuItemPaste.Text = "粘贴到所选单元格";
            this.toolStripMenuItemPaste.Click += new System.EventHandler(this.Paste_Click);
            // 
            // cmsInfo2
            // 
            this.cmsInfo2.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.cmsInfo2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiDeleteLine});
            this.cmsInfo2.Name = "cmsInfo2";
            this.cmsInfo2.Size = new System.Drawing.Size(153, 34);
            this.cmsInfo2.Opening += new System.ComponentModel.CancelEventHandler(this.CmsInfo2_Opening);
            // 
            // tsmiDeleteLine
            // 
            this.tsmiDeleteLine.Name = "tsmiDeleteLine";
            this.tsmiDeleteLine.Size = new System.Drawing.Size(152, 30);
            this.tsmiDeleteLine.Text = "删除此行";
            this.tsmiDeleteLine.Click += new System.EventHandler(this.DeleteLine_Click);
            // 
            // FrmCreateProject
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1078, 744);
            this.Controls.Add(this.dataPanel);
            this.Controls.Add(this.titlePanel);
            this.Controls.Add(this.btnPanel2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmCreateProject";
            this.Padding = new System.Windows.Forms.Padding(3);
            this.Text = "新建项目";
            this.titlePanel.ResumeLayout(false);
            this.titlePanel.PerformLayout();
            this.dataPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvUserInfo)).EndInit();
            this.btnPanel.ResumeLayout(false);
            this.btnPanel.PerformLayout();
            this.btnPanel2.ResumeLayout(false);
            this.btnPanel2.PerformLayout();
            this.contextMenuStripInfo.ResumeLayout(false);
            this.cmsInfo2.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        #region 创建、修改项目
        /// <summary>
        /// 显示标签
        /// </summary>
        private void InitProjectNameHint()
        {
            // Shows the hint in gray and hooks Enter and Leave, which clear the hint on focus and
            // restore it when the box is left empty.
            txtProjName.Text = m_ProjNameHint;
            txtProjName.ForeColor = SystemColors.GrayText;
            txtProjName.Enter += TxtProjName_Enter;
            txtProjName.Leave += TxtProjName_Leave;
        }

        /// <summary>
        /// 加载数据表
        /// </summary>
        /// <param name="result">数据集</param>
        private void LoadDataTables(Dictionary<string, object> result)
        {
            // Each table loads only while still null. A later result, such as the one returned by
            // a save, does not replace a table already loaded, and a missing key leaves its table
            // null.
            if (m_DicInfo == null)
            {
                if (result.ContainsKey("RoleTable"))
                    m_DicInfo = JsonUtil.DeserializeObject<DataTable>(result["RoleTable"].ToString());
            }

            if (m_SpecRoleInfo == null)
            {
                if (result.ContainsKey("ProfSpecInfo"))
                    m_SpecRoleInfo = JsonUtil.DeserializeObject<DataTable>(result["ProfSpecInfo"].ToString());
            }

            if (m_ProjRoleInfo == null)
            {
                if (result.ContainsKey("ProfSpecRoleInfo"))
                    m_ProjRoleInfo = JsonUtil.DeserializeObject<DataTable>(result["ProfSpecRoleInfo"].ToString());
            }
        }

        /// <summary>
        /// 新建项目时初始化显示
        /// </summary>
        /// <param name="result">数据集</param>
        private void InitCreateDisplay(Dictionary<string, object> result)
        {
            // A null result leaves the form read-only instead of building the grid.
            if (result != null)
            {
                LoadDataTables(result);

                // LoadShowProject sets m_ProjectID before calling this, so for an edit the grid is
                // not built here. InitEditDisplay builds it after m_SpecInfo is loaded, which lets
                // the cells be prefilled; in the create flow it is built here with empty cells.
                if (string.IsNullOrEmpty(m_ProjectID))
                {
                    InitDefaultUserGrid();
                }
            }
            else
            {
                SetReadonlyMode();
            }
        }

        /// <summary>
        /// 只读方式
        /// </summary>
        private void SetReadonlyMode()
        {
            // Besides the flag, the save button, hint, pickers and add button are hidden, and the
            // code and name boxes become read-only.
            m_IsReadonlyMode = true;
            btnOK.Visible = false;
            lblTip.Visible = false;
            txtProjCode.ReadOnly = true;
            txtProjName.ReadOnly = true;
            btnPipingSpec.Visible = false;
            btnProject.Visible = false;
            btnDefaultMore.Visible = false;
            // Widens the two picker text boxes to the width of the boxes above them, filling the
            // space left by the hidden select buttons.
            txtPipingSpec.Width = txtProjCode.Width;
            txtProjPro.Width = txtProjName.Width;
        }

        /// <summary>
        /// 是否是默认用户列
        /// </summary>
        /// <param name="column">列</param>
        /// <returns>是否是默认用户列</returns>
        private bool IsUserColumn(DataGridViewColumn column)
        {
            // Matches a DataPropertyName that starts with "UserID" in any case; for example, both
            // "UserID设计" and "UserIDRefSpecs设计_Ref_Specs" match. An empty name never matches.
            return !string.IsNullOrEmpty(column.DataPropertyName) &&
                column.DataPropertyName.ToLower().StartsWith("userid");
        }

        /// <summary>
        /// 是否是默认用户列
        /// </summary>
        /// <param name="columnIndex">列序号</param>
        /// <returns>是否是默认用户列</returns>
        private bool IsUserRefSpecsColumn(int columnIndex)
        {
            // Out-of-range indexes such as -1 return false instead of throwing.
            if (columnIndex < 0 || columnIndex >= dgvUserInfo.Columns.Count)
            {
                return false;
            }
            var column = dgvUserInfo.Columns[columnIndex];
            // Narrower than IsUserColumn: "UserIDRefSpecs设计_Ref_Specs" matches, but "UserID设计"
            // does not. The copy, paste and copy-to-column actions act only on cells that pass
            // this check.
            return !string.IsNullOrEmpty(column.DataPropertyName) &&
                column.DataPropertyName.ToLower().StartsWith("useridrefspecs");
        }

        /// <summary>
        /// 初始化显示
        /// </summary>
        private void InitDefaultUserGrid()
        {
            // Returns early once built, so a second call, such as InitEditDisplay after a save,
            // keeps the existing table, columns and handlers.
            if (m_DefaultDataTable != null)
            {
                return;
            }
            m_DefaultDataTable = new DataTable();
            // The RoleID column holds the group name of each row (see the SpecName assignment
            // below), and DeleteLine_Click and ContainsRole key on it.
            m_DefaultDataTable.Columns.Add("RoleID", typeof(string));  //存储显示信息时保存RoleID
            dgvUserInfo.ReadOnly = false;
            dgvUserInfo.AutoGenerateColumns = false;
            dgvUserInfo.Columns.Clear();
            // The first grid column; later it is frozen and given the delete-row menu.
            dgvUserInfo.Columns.Add("RoleName", "默认人员权限名称");
            Padding pad = new Padding();

            // Adds 10 px of left padding to every cell and header in the loop below.
            pad.Left = 10;

            //添加默认角色列
            foreach (DataRow profRow in m_ProjRoleInfo.Rows)
            {
                string roleName = profRow["RoleName"].ToString();
                // For the role "设计" this adds the table columns "UserID设计" and
                // "UserIDRefSpecs设计_Ref_Specs", and the grid column "col_设计_UserID" with the role
                // name as its header.
                m_DefaultDataTable.Columns.Add("UserID" + roleName, typeof(string));
                m_DefaultDataTable.Columns.Add("UserIDRefSpecs" + roleName + "_Ref_Specs", typeof(string));
                dgvUserInfo.Columns.Add("col_" + roleName + "_UserID", profRow["RoleName"].ToString());
            }
            //添加数据
            foreach (DataRow dtRow in m_SpecRoleInfo.Rows)
            {
                // Each group row in m_SpecRoleInfo becomes one table row, before any defaults are
                // filled in.
                string specName = dtRow["SpecName"].ToString();  //管路
                DataRow dr = m_DefaultDataTable.NewRow();
                dr["RoleID"] = specName;
                //初始化数据
                if (m_SpecInfo != null && m_SpecInfo.Rows.Count > 0)
                {
                    foreach (DataRow defRow in m_ProjRoleInfo.Rows)           //展示列
                    {
                        string roleName = defRow["RoleName"].ToString();      //设计，工程
                        string userIDName = "UserID" + roleName;//UserID设计
                        string userIDRefSpecsName = "UserIDRefSpecs" + roleName + "_Ref_Specs"; //设计图纸专业

                        //找到与当前专业匹配的人员角色，只加载文件中保存的内容
                        DataRow[] findRow = m_SpecInfo.Select("SpecName = '" + specName.Replace("'", "''") + "'" + " and RoleName = '" + roleName.Replace("'", "''") + "'");
                        if (findRow.Length > 0)
                        {
                            List<string> userIDList = new List<string>();   //ID列表
                            List<string> userNameList = new List<string>();//姓名列表
                            // The lists are replaced inside GetIDAndNames, which is why they are
                            // passed by ref.
                            GetIDAndNames(findRow, ref userIDList, ref userNameList);
                            //合并
                            dr[userIDName] = DataUtility.Join(userIDList);
                            dr[userIDRefSpecsName] = DataUtility.Join(userNameList);
                        }
                    }
                }
                m_DefaultDataTable.Rows.Add(dr);
            }

            // The count includes the RoleName column. At six columns or fewer the grid width is
            // split evenly with integer division; for example, 1072 px and 4 columns gives 268 px
            // each. With more columns the default widths stay and the grid scrolls.
            int colCount = dgvUserInfo.Columns.Count;
            foreach (DataGridViewColumn col in dgvUserInfo.Columns)
            {
                // Typed edits are blocked; values arrive only through the pickers and the copy and
                // paste items.
                col.ReadOnly = true;
                // AutoGenerateColumns is off, so each grid column binds to the table column whose
                // name equals its own, through DataPropertyName.
                col.DataPropertyName = col.Name;
                col.DefaultCellStyle.Padding = pad;
                col.HeaderCell.Style.Padding = pad;
                if (string.Equals(col.Name, "RoleName", StringComparison.OrdinalIgnoreCase))
                {
                    // A frozen first column stays visible during horizontal scrolling.
                    col.Frozen = true;
                    col.ContextMenuStrip = cmsInfo2;
                }
                if (colCount <= 6)
                {
                    col.Width = dgvUserInfo.Width / colCount;
                }
                if (IsUserColumn(col))
                {
                    col.ContextMenuStrip = contextMenuStripInfo;
                }
            }

            dgvUserInfo.DataSource = m_DefaultDataTable.DefaultView;
            // The double-click picker is attached only when the form is editable at build time.
            // The handler also rechecks the flag when it runs.
            if (!m_IsReadonlyMode)
            {
                dgvUserInfo.SelectionMode = DataGridViewSelectionMode.CellSelect;
                dgvUserInfo.CellDoubleClick += DgvUserInfo_CellDoubleClick;
            }
        }

        /// <summary>
        /// 获取一行中的ID（专业ID或者人员ID）
        /// </summary>
        /// <param name="row">一行值</param>
        /// <returns>专业ID、人员ID</returns>
        private string GetRowID(DataRow row)
        {
            // SpecID wins when a row has both columns. Null is returned when the row has neither.
            if (row.Table.Columns.Contains("SpecID"))
            {
                return row["SpecID"].ToString();
            }
            else if (row.Table.Columns.Contains("UserID"))
            {
                return row["UserID"].ToString();
            }
            return null;
        }

        /// <summary>
        /// 获取ID和Name集合
        /// </summary>
        /// <param name="rows">所有数据子集</param>
        /// <param name="idList">ID值</param>
        /// <param name="nameList">Name设计图纸专业</param>
        private void GetIDAndNames(DataRow[] rows, ref List<string> idList, ref List<string> nameList)
        {
            // Fresh lists replace whatever the caller passed in.
            idList = new List<string>();
            nameList = new List<string>();

            foreach (DataRow row in rows)
            {
                string id = GetRowID(row);                  //专业ID或人员ID
                string name = row["SpecName"].ToString();   //图纸、专业名称  设计图纸专业
                // Rows with an empty SpecName or ID are skipped, and a SpecName already collected
                // is not added twice.
                if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(id) && !idList.Contains(name))
                {
                    idList.Add(name);
                    nameList.Add(id);
                }
            }
        }

        /// <summary>
        /// 默认值双击单元格选择人员
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">参数</param>
        private void DgvUserInfo_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Rechecks the flag at click time, because read-only mode can be switched on after the
            // handler was attached.
            if (m_IsReadonlyMode)       //不可编辑
            {
                return;
            }
            var grid = dgvUserInfo;
            // A RowIndex of 0 or more excludes the header row, and a ColumnIndex above 0 excludes
            // the RoleName column.
            if (e.RowIndex >= 0 && e.ColumnIndex > 0 &&
                IsUserColumn(grid.Columns[e.ColumnIndex]))               //选中的是专业、人员列
            {
                var view = grid.Rows[e.RowIndex].DataBoundItem as DataRowView; //第一行数据
                string colName = grid.Columns[e.ColumnIndex].DataPropertyName; //选中的列数据字段（专业字段或人员字段）
                // Removes every "UserID" from the field name; for example, "UserID设计" becomes
                // "设计". The current value of that column is passed to SelectData as the
                // pre-checked selection.
                string refColName = colName.Replace("UserID", "");
                string selectedIds = null;
                string selectedNames = null;
                // Multi-select is turned on only when the stripped name is exactly "IDRefSpecs".
                bool isUserIDRefSpecs = refColName == "IDRefSpecs";//是否是人员关联专业数据（按照数据类型进行区分）
                if (SelectData("hfm0", "选择" + grid.Columns[e.ColumnIndex].HeaderText, view[refColName], out selectedIds, out selectedNames, isUserIDRefSpecs))
                {
                    SetCellValue(grid.Rows[e.RowIndex].Cells[e.ColumnIndex], selectedIds, selectedNames);
                    // Commits and repaints so the bound view shows the values just written to the
                    // row.
                    grid.EndEdit();
                    grid.Refresh();
                }
            }
        }

        /// <summary>
        /// 获取项目数据
        /// </summary>
        /// <param name="row">项目行</param>
        /// <param name="name">属性名</param>
        private string GetProjectValue(DataRow row, string name)
        {
            // A null row or a missing column gives null; otherwise the value is returned as a
            // trimmed string.
            if (row == null)
            {
                return null;
            }
            return row.Table.Columns.Contains(name) ? row[name].ToString().Trim() : null;
        }

        /// <summary>
        /// 编辑项目时初始化显示
        /// </summary>
        /// <param name="result">数据集</param>
        private void InitEditDisplay(Dictionary<string, object> result)
        {
            if (result != null)
            {
                LoadDataTables(result);

                // The ProjectInfo payload is wrapped under a "ProjectInfo" key before it is
                // deserialized. Only the first row is used, so the result must contain at least
                // one row, or Rows[0] throws.
                var m = JsonUtil.DeserializeObject<DataTable>("{\"ProjectInfo\":" + result["ProjectInfo"].ToString() + "}");
                m_ProjectDataRow = m.Rows[0];

                // This replaces the ID set by the caller with the server's value. It is how a
                // newly saved project gets its ID.
                m_ProjectID = GetProjectValue(m_ProjectDataRow, "ProjectID");
                txtProjName.ReadOnly = true;

                if (result.ContainsKey("DefaultUserData"))
                {
                    string data = result["DefaultUserData"].ToString();
                    // A payload of two characters or fewer, such as "[]", counts as no saved
                    // defaults, and m_SpecInfo stays null.
                    m_SpecInfo = (!string.IsNullOrEmpty(data) && data.Length > 2) ?
                        JsonUtil.DeserializeObject<DataTable>(data) : null;
                }

                //显示项目数据
                txtProjName.Text = GetProjectValue(m_ProjectDataRow, "ProjectName");
                txtProjCode.Text = GetProjectValue(m_ProjectDataRow, "ProjectCode");
                txtPipingSpec.Text = GetProjectValue(m_ProjectDataRow, "PipingSpecs");    //项目管路专业
                txtProjPro.Text = GetProjectValue(m_ProjectDataRow, "ProjTrades");
                // The Tags hold the IDs that GetProjectData sends back; the Text properties show
                // only names.
                txtPipingSpec.Tag = GetProjectValue(m_ProjectDataRow, "PipingSpecsID");
                txtProjPro.Tag = GetProjectValue(m_ProjectDataRow, "ProjTradesID");

                //设为只读
                m_IsReadonlyMode = result.ContainsKey("ReadOnlyMode") ?
                    result["ReadOnlyMode"].ToString() == "1" : true;

                //是否允许修改
                m_AllowModifyMode = result.ContainsKey("AllowModifyMode") ?
                    result["AllowModifyMode"].ToString() == "1" : false;

                txtProjCode.ReadOnly = !m_AllowModifyMode;
                txtProjName.ReadOnly = !m_AllowModifyMode;
                // Clears the gray hint color, since the box now holds a real project name.
                txtProjName.ForeColor = SystemColors.WindowText;

                // Runs after m_SpecInfo and the read-only flag are set. This way the cells are
                // prefilled and the double-click handler is skipped in read-only mode, but only on
                // the first build.
                InitDefaultUserGrid();
                if (m_IsReadonlyMode)
                {
                    // Must follow the grid build so it can hide the add button and the other
                    // editing controls.
                    SetReadonlyMode();
                }
            }
            else
            {
                SetReadonlyMode();
            }
        }

        /// <summary>
        /// 新建项目页面显示
        /// </summary>
        public void LoadCreateProject()
        {
            // A public entry point for a new project; call it before showing the form.
            Text = "新建项目";
            var result = BaseVersionUtility.LoadCreateProject();
            if (result != null)
            {
                InitCreateDisplay(result);
                // By default the piping group holds the current user's ID and name from
                // WebService, until the picker replaces them.
                txtPipingSpec.Tag = WebService.s_UserID;
                txtPipingSpec.Text = WebService.s_UserName;
            }
            else
            {
                // When the load fails, the header and grid areas are disabled instead of showing
                // empty lookups.
                titlePanel.Enabled = false;
                dataPanel.Enabled = false;
            }
        }

        /// <summary>
        /// 编辑项目页面显示
        /// </summary>
        /// <param name="proj_id">项目ID</param>
        public void LoadShowProject(string proj_id)
        {
            Text = "编辑项目";
            // Setting the ID before InitCreateDisplay makes that method skip the grid build, which
            // InitEditDisplay then does with the saved defaults.
            m_ProjectID = proj_id;
            var result = BaseVersionUtility.LoadShowProject(proj_id);
            if (result != null)
            {
                // InitCreateDisplay loads the lookup tables. The LoadDataTables call inside
                // InitEditDisplay finds them already set and changes nothing.
                InitCreateDisplay(result);
                InitEditDisplay(result);
            }
            else
            {
                titlePanel.Enabled = false;
                dataPanel.Enabled = false;
            }
        }

        /// <summary>
        /// 转换保存的默认人员数据
        /// </summary>
        /// <returns>保存的默认人员数据</returns>
        private DataTable GetDefaultUserData()
        {
            // Flattens the grid into one output row for each table row and each user column, with
            // the fixed columns UserName, UserID, SpecName, RoleName and ProjectID.
            DataTable dt = new DataTable();
            dt.Columns.Add("UserName");
            dt.Columns.Add("UserID");
            dt.Columns.Add("SpecName");
            dt.Columns.Add("RoleName");
            dt.Columns.Add("ProjectID");
            foreach (DataRow dr in m_DefaultDataTable.Rows)
            {
                foreach (DataGridViewColumn col in dgvUserInfo.Columns)
                {
                    if (IsUserColumn(col))
                    {
                        DataRow drNew = dt.NewRow();
                        drNew["UserName"] = dr["RoleID"];
                        // The lowercased property name with "useridrefspecs" removed picks the
                        // source column; for example, "UserIDRefSpecs设计_Ref_Specs" becomes
                        // "设计_ref_specs". "UserID设计" becomes "userid设计", which still finds
                        // "UserID设计" because the DataTable column lookup falls back to
                        // case-insensitive matching.
                        drNew["UserID"] = dr[col.DataPropertyName.ToLower().Replace("useridrefspecs", "")];
                        // Also removes "_ref_specs", so "UserIDRefSpecs设计_Ref_Specs" gives "设计".
                        drNew["SpecName"] = col.DataPropertyName.ToLower().Replace("useridrefspecs", "").Replace("_ref_specs", "");
                        // Holds a running sequence number: 1 for the first output row, 2 for the
                        // second, and so on.
                        drNew["RoleName"] = dt.Rows.Count + 1;
                        drNew["ProjectID"] = m_ProjectID;
                        dt.Rows.Add(drNew);
                    }
                }
            }
            return dt;
        }

        /// <summary>
        /// 获取项目基本信息数据
        /// </summary>
        /// <returns>项目基本信息数据</returns>
        private Dictionary<string, object> GetProjectData()
        {
            // The ID, the code and the two Tag ID strings are always sent.
            Dictionary<string, object> data = new Dictionary<string, object>();
            data["ProjectID"] = m_ProjectID;
            data["ProjectCode"] = txtProjCode.Text.Trim();
            data["PipingSpecsID"] = txtPipingSpec.Tag;
            data["ProjTradesID"] = txtProjPro.Tag;
            // The name is sent only when the box is editable and does not hold the hint, so
            // otherwise the stored name is left as it is.
            if (txtProjName.Text.Trim() != m_ProjNameHint && !txtProjName.ReadOnly)
            {
                data["ProjectName"] = txtProjName.Text.Trim();
            }
            return data;
        }

        /// <summary>
        /// 保存按钮
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="args">参数</param>
        private void BtnOK_Click(object sender, EventArgs args)
        {
            try
            {
                // The checks run in order. The first empty field shows a message, takes focus and
                // ends the save.
                if (txtProjCode.Text.Trim().Length == 0)
                {
                    BIMHelper.ShowMessage(this, "请输入项目编号！");
                    txtProjCode.Focus();
                    return;
                }

                if (txtProjName.Text.Trim().Length == 0)
                {
                    BIMHelper.ShowMessage(this, "请输入项目名称！");
                    txtProjName.Focus();
                    return;
                }

                if (txtPipingSpec.Text.Trim().Length == 0)
                {
                    BIMHelper.ShowMessage(this, "项目管路专业不能为空！");
                    txtPipingSpec.Focus();
                    return;
                }

                // Captured before the save, because InitEditDisplay overwrites m_ProjectID with
                // the server's value.
                bool isProjNew = string.IsNullOrEmpty(m_ProjectID);
                var pd = GetProjectData();

                using (var pw = new Progress("正在保存项目数据..."))
                {
                    var dt = GetDefaultUserData();
                    Dictionary<string, object> result = BaseVersionUtility.SaveProjectData(pd, dt);
                    if (result == null)
                    {
                        // The progress display is closed before the message box so it does not
                        // stay on screen behind it.
                        pw.Dispose();
                        BIMHelper.ShowMessage(this, btnOK.Text + "失败！");
                    }
                    else
                    {
                        pw.Dispose();
                        m_SaveOK = true;
                        BIMHelper.ShowMessage(this, btnOK.Text + "成功！");
                        // Reloads the header and flags from the save result. The grid keeps its
                        // existing table, because InitDefaultUserGrid builds only once.
                        InitEditDisplay(result);
                        // A new project closes the form after saving. The caller can read SaveOK
                        // and ProjectID, and an edited project stays open.
                        if (isProjNew)
                        {
                            Close();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception from the save or the reload is shown as a message instead of
                // escaping the click handler.
                BIMHelper.ShowMessage(this, e.Message);
            }
        }
        #endregion

        #region 创建、修改项目> 选择子专业

        /// <summary>
        /// 取消按钮
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">参数</param>
        private void BtnCancel_Click(object sender, EventArgs e)
        {
            // Closes without saving, so SaveOK stays false.
            Close();
        }

        /// <summary>
        /// 专业信息数据
        /// </summary>
        /// <param name="tableName">专业ID</param>
        /// <returns>专业信息数据</returns>
        private DataRow GetDicInfo(string tableName)
        {
            // A linear search of m_DicInfo that returns the first row whose TableName equals the
            // key, or null when no row matches.
            foreach (DataRow row in m_DicInfo.Rows)
            {
                if (row["TableName"].ToString() == tableName)
                {
                    return row;
                }
            }
            return null;
        }

        /// <summary>
        /// 专业、人员选择
        /// </summary>
        /// <param name="tableName">专业ID</param>
        /// <param name="title">控件框名称</param>
        /// <param name="checkedValue">选中的值</param>
        /// <param name="selectedIds">选择的IDs</param>
        /// <param name="selectedNames">选择的Names</param>
        /// <param name="multiSelect">人员选择参数</param>
        /// <returns>是否选择了数据</returns>
        private bool SelectData(string tableName, string title, object checkedValue, out string selectedIds, out string selectedNames, bool multiSelect)
        {
            // The outputs start as null, so every false return and every empty selection leaves
            // them null.
            selectedIds = null;
            selectedNames = null;
            // If the key has no dictionary row, nothing opens and false is returned.
            var info = GetDicInfo(tableName);
            if (info == null)
            {
                return false;
            }

            // A DataID that DataService marks as user data opens the person picker. Any other
            // DataID opens the dictionary grid dialog.
            if (DataService.IsUserDataID(info["DataID"].ToString()))      //项目属性：人员选择
            {
                string checkValues = checkedValue == null ? null : checkedValue.ToString();
                DataRow[] rows = DataService.ShowDeptUsersModal(Size, "选择人员", multiSelect, checkValues);
                // A null array means the picker was cancelled. An empty array means the user
                // cleared the selection, so true is returned with null outputs and the caller
                // writes those nulls.
                if (rows == null)
                {
                    return false;
                }

                if (rows.Length == 0)        //如果选择了空值
                {
                    return true;
                }

                if (rows.Length > 0)
                {
                    List<string> ids = new List<string>();
                    List<string> names = new List<string>();
                    foreach (DataRow row in rows)
                    {
                        // DataField names the ID column and DataColumn names the display column of
                        // the picked rows.
                        string id = row[info["DataField"].ToString()].ToString();
                        string name = row[info["DataColumn"].ToString()].ToString();
                        // Rows with an empty ID or name, and IDs already collected, are skipped,
                        // which keeps the two lists aligned by position.
                        if (!string.IsNullOrEmpty(id) && !string.IsNullOrEmpty(name) && !ids.Contains(id))
                        {
                            ids.Add(id);
                            names.Add(name);
                        }
                    }
                    selectedIds = DataUtility.Join(ids);
                    selectedNames = DataUtility.Join(names);
                    return true;
                }
            }
            else            //专业选择
            {
                ParameterBuilder builder = new ParameterBuilder();
                // The project ID is passed as a global parameter to the dialog.
                builder.AddParameter("ProjectID", m_ProjectID);      //根据ID进行加载不同的专业
                using (FrmDicGridView fm = new FrmDicGridView())
                {
                    fm.Text = title;
                    fm.DataID = info["DataID"].ToString();
                    fm.DataFilter = info["DataFilter"].ToString();
                    fm.CheckValues = checkedValue == null ? null : checkedValue.ToString();
                    fm.GlobalParams = builder.GlobalParams;
                    fm.Size = Size;
                    if (fm.ShowDialog() == DialogResult.OK)
                    {
                        // Pressing OK with no row selected still returns true with null outputs,
                        // which clears the target.
                        var row = fm.GetSelectedRow();
                        if (row != null)
                        {
                            selectedIds = row[info["DataField"].ToString()].ToString();
                            selectedNames = row[info["DataColumn"].ToString()].ToString();
                        }
                        return true;
                    }
                }
                return false;
            }
            return false;
        }
        #endregion

        #region 创建、修改项目>选择专业



        /// <summary>
        /// 管路专业选择
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">参数</param>
        private void BtnPipingSpec_Click(object sender, EventArgs e)
        {
            string selectedPIDs = null;
            string selectedNames = null;
            // A single-select pick; on success the Tag receives the IDs and the Text receives the
            // names.
            if (SelectData("HNGTZY", "选择管路专业", txtPipingSpec.Tag, out selectedPIDs, out selectedNames, false))
            {
                txtPipingSpec.Tag = selectedPIDs;
                txtPipingSpec.Text = selectedNames;
            }
        }

        /// <summary>
        /// 项目专业选择
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">参数</param>
        private void BtnProject_Click(object sender, EventArgs e)
        {
            string selectedPIDs = null;
            string selectedNames = null;
            // Same flow as the piping pick, but keyed by "HXMZY" and writing to txtProjPro.
            if (SelectData("HXMZY", "选择项目专业", txtProjPro.Tag, out selectedPIDs, out selectedNames, false))
            {
                txtProjPro.Tag = selectedPIDs;
                txtProjPro.Text = selectedNames;
            }
        }
        #endregion

        #region 创建、修改项目>右键菜单

        /// <summary>
        /// 获取选中数据
        /// </summary>
        /// <param name="point">位置</param>
        /// <returns>选中数据</returns>
        private DataGridViewCell GetUserCellAt(Point point)
        {
            DataGridView.HitTestInfo hittest = dgvUserInfo.HitTest(point.X, point.Y);
            // Returns a cell only when the hit is a data cell outside the first column that is
            // already selected. A right-click on an unselected cell gives null, and the menu is
            // then cancelled.
            if (hittest.Type == DataGridViewHitTestType.Cell && hittest.RowIndex >= 0 && hittest.ColumnIndex > 0 &&
                dgvUserInfo.Rows[hittest.RowIndex].Cells[hittest.ColumnIndex].Selected)
            {
                return dgvUserInfo.Rows[hittest.RowIndex].Cells[hittest.ColumnIndex];
            }
            return null;
        }

        /// <summary>
        /// 获取选中的首列单元格
        /// </summary>
        /// <param name="point">位置</param>
        /// <returns>首列单元格</returns>
        private DataGridViewCell GetRoleCellAt(Point point)
        {
            DataGridView.HitTestInfo hittest = dgvUserInfo.HitTest(point.X, point.Y);
            // The same test as GetUserCellAt, but only for the first column.
            if (hittest.Type == DataGridViewHitTestType.Cell && hittest.RowIndex >= 0 && hittest.ColumnIndex == 0 &&
                dgvUserInfo.Rows[hittest.RowIndex].Cells[hittest.ColumnIndex].Selected)
            {
                return dgvUserInfo.Rows[hittest.RowIndex].Cells[hittest.ColumnIndex];
            }
            return null;
        }

        /// <summary>
        /// 菜单打开前
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">参数</param>
        private void ContextMenuStripInfo_Opening(object sender, CancelEventArgs e)
        {
            if (m_IsReadonlyMode)
            {
                e.Cancel = true;
            }
            else
            {
                // Cursor.Position is in screen coordinates, so it is converted to grid client
                // coordinates before the hit test.
                Point p = dgvUserInfo.PointToClient(Cursor.Position);
                m_CopyCell = GetUserCellAt(p);                         //根据右键，获取选中的单元格
                if (m_CopyCell != null)
                {
                    var copyCells = GetSelectedUserCells();                   //选择的专业的单元格
                    // Copy shows only when exactly one RefSpecs cell is selected, and Paste only
                    // after something was copied. The separator shows when either item is visible;
                    // copy-to-column always shows.
                    toolStripMenuItemCopy.Visible = copyCells.Count == 1;
                    toolStripMenuItemPaste.Visible = !string.IsNullOrEmpty(m_CopyUserName);
                    toolStripMenuItem1.Visible = copyCells.Count == 1 || !string.IsNullOrEmpty(m_CopyUserName);
                }
                else              //无右击无单元格
                {
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// 复制整列
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">参数</param>
        private void CopyEntireColumn_Click(object sender, EventArgs e)
        {
            // The targets are all selected RefSpecs cells. When there are none, no picker opens.
            var copyCells = GetSelectedUserCells();
            if (copyCells.Count > 0)
            {
                string selectedPIDs = null;
                string selectedNames = null;
                // The current piping Tag is passed as the pre-checked value, and the picked values
                // go to every target cell.
                if (SelectData("HXMRY", "复制到整列", txtPipingSpec.Tag, out selectedPIDs, out selectedNames, false))
                {
                    foreach (DataGridViewCell cell in copyCells)
                    {
                        SetCellValue(cell, selectedPIDs, selectedNames);
                    }
                    dgvUserInfo.EndEdit();
                    dgvUserInfo.Refresh();
                }
            }
        }

        /// <summary>
        /// 复制此单元格
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">参数</param>
        private void CopyCell_Click(object sender, EventArgs e)
        {
            if (m_CopyCell == null)
            {
                return;
            }
            //赋值
            string copyColumnName = dgvUserInfo.Columns[m_CopyCell.ColumnIndex].DataPropertyName;
            string copyColName = copyColumnName.Replace("UserID", "");
            DataRowView copyView = dgvUserInfo.Rows[m_CopyCell.RowIndex].DataBoundItem as DataRowView;
            m_CopyUserId = copyView[copyColumnName].ToString();
            m_CopyUserName = copyView[copyColName].ToString();
        }

        /// <summary>
        /// 粘贴到所选
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">参数</param>
        private void Paste_Click(object sender, EventArgs e)
        {
            // Writes the stored copy into every selected RefSpecs cell. If nothing was copied, the
            // cells receive nulls.
            var copyCells = GetSelectedUserCells();
            if (copyCells.Count > 0)
            {
                foreach (DataGridViewCell cell in copyCells)
                {
                    SetCellValue(cell, m_CopyUserName, m_CopyUserId);
                }
                dgvUserInfo.EndEdit();
                dgvUserInfo.Refresh();
            }
        }

        /// <summary>
        /// 获取选中的单元格
        /// </summary>
        /// <returns>单元格</returns>
        private List<DataGridViewCell> GetSelectedUserCells()
        {
            List<DataGridViewCell> cellList = new List<DataGridViewCell>();
            // SelectedCells can include any column; only RefSpecs cells are kept.
            foreach (DataGridViewCell c in dgvUserInfo.SelectedCells)
            {
                if (IsUserRefSpecsColumn(c.ColumnIndex))
                {
                    cellList.Add(c);
                }
            }
            return cellList;
        }

        /// <summary>
        /// 设置显示
        /// </summary>
        /// <param name="cell">单元格</param>
        /// <param name="userName">人员名称</param>
        /// <param name="userId">人员ID</param>
        private void SetCellValue(DataGridViewCell cell, string userName, string userId)
        {
            // Each call writes two fields of the bound row: the column's own field and the field
            // named with "UserID" removed. For "UserID设计" these are "UserID设计" and "设计".
            string columnName = dgvUserInfo.Columns[cell.ColumnIndex].DataPropertyName;       //列字段属性
            string copyColName = columnName.Replace("UserID", "");                 //名称选择属性
            DataRowView rowView = dgvUserInfo.Rows[cell.RowIndex].DataBoundItem as DataRowView;
            rowView[columnName] = userId;                                               //赋值
            rowView[copyColName] = userName;
        }

        /// <summary>
        /// 子专业是否已添加
        /// </summary>
        /// <param name="roleId">子专业ID</param>
        /// <returns>是否已添加</returns>
        private bool ContainsRole(string roleId)
        {
            // RoleID values are compared without regard to case, so the add dialog cannot create a
            // duplicate row that differs only in case.
            foreach (DataRow r in m_DefaultDataTable.Rows)
            {
                if (r["RoleID"].ToString().Equals(roleId, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 获取当前专业列表
        /// </summary>
        /// <returns>专业ID列表</returns>
        private List<string> GetRoleIDs()
        {
            List<string> list = new List<string>();
            foreach (DataRow r in m_DefaultDataTable.Rows)
            {
                list.Add(r["RoleID"].ToString());
            }
            return list;
        }

        /// <summary>
        /// 选择子专业
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">参数</param>
        private void BtnDefaultMore_Click(object sender, EventArgs e)
        {
            // The current RoleIDs are passed to the dialog. A null result means cancel and adds
            // nothing.
            var ids = BaseVersionUtility.ShowSelectSpecs(btnDefaultMore.Text, Size, false, true, null, GetRoleIDs(), null);
            if (ids != null)
            {
                foreach (var id in ids)
                {
                    // Each new ID becomes a row with only RoleID set; its user columns start
                    // empty.
                    if (!ContainsRole(id))
                    {
                        DataRow nr = m_DefaultDataTable.NewRow();
                        nr["RoleID"] = id;
                        m_DefaultDataTable.Rows.Add(nr);
                    }
                }
            }
        }

        /// <summary>
        /// 添加专业
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">参数</param>
        private void AddSpec(object sender, EventArgs e)
        {
            EZGridViewPanel gvp = sender as EZGridViewPanel;
            if (gvp == null)
            {
                return;
            }
        }

        /// <summary>
        /// 单元格右键
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">参数</param>
        private void CmsInfo2_Opening(object sender, CancelEventArgs e)
        {
            if (m_IsReadonlyMode)
            {
                e.Cancel = true;
            }
            else
            {
                Point p = dgvUserInfo.PointToClient(Cursor.Position);
                m_ClearCell = GetRoleCellAt(p);
                if (m_ClearCell == null)
                {
                    e.Cancel = true;
                }
                else    //使当前行均选中
                {
                    // Selects only the first-column cell of the clicked row, so the row about to
                    // be deleted is visibly marked.
                    dgvUserInfo.ClearSelection();
                    foreach (DataGridViewRow r in dgvUserInfo.Rows)
                    {
                        r.Cells[0].Selected = (r.Index == m_ClearCell.RowIndex);
                    }
                }
            }
        }

        /// <summary>
        /// 删除（默认人员：所有选中的人员）
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">参数</param>
        private void DeleteLine_Click(object sender, EventArgs e)
        {
            Point p = dgvUserInfo.PointToClient(Cursor.Position);
            // Depends on m_ClearCell, which CmsInfo2_Opening set when the menu opened.
            if (m_ClearCell == null)
            {
                return;
            }
            DataRowView rowView = dgvUserInfo.Rows[m_ClearCell.RowIndex].DataBoundItem as DataRowView;
            string userName = rowView["RoleID"].ToString();
            // The question shows the row's RoleID, which is also the key sent to the server.
            DialogResult result = BIMHelper.ShowQuestion("确实要删除专业【" + userName + "】吗？", MessageBoxButtons.OKCancel);
            DataTable dt = rowView.Row.Table;
            if (result == DialogResult.OK)
            {
                // For an unsaved project the row is only removed locally. AcceptChanges makes the
                // deletion final; otherwise the row would stay in Rows marked Deleted, and reading
                // its values in GetDefaultUserData would throw.
                if (string.IsNullOrEmpty(ProjectID))
                {
                    rowView.Row.Delete();
                    dt.AcceptChanges();
                }
                else    //删除功能结合服务器
                {
                    // For a saved project the server delete must succeed first. On failure the row
                    // stays and no message is shown.
                    bool success = BaseVersionUtility.DeleteDefaultUsers(ProjectID, userName);
                    if (success)
                    {
                        rowView.Row.Delete();
                        dt.AcceptChanges();
                        BIMHelper.ShowMessage("删除成功！");
                    }
                }
            }
        }
        #endregion

        #region 右键菜单设置

        /// <summary>
        /// 只读设置
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">参数</param>
        private void TxtProjName_Enter(object sender, EventArgs e)
        {
            // On entry, a box that shows only the hint is cleared and switched to normal text
            // color. Read-only boxes are left alone.
            if (!txtProjName.ReadOnly)
            {
                if (txtProjName.Text.Trim() == m_ProjNameHint)
                {
                    txtProjName.Text = string.Empty;
                    txtProjName.ForeColor = SystemColors.WindowText;
                }
            }
        }

        /// <summary>
        /// 只读设置
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">参数</param>
        private void TxtProjName_Leave(object sender, EventArgs e)
        {
            if (!txtProjName.ReadOnly)
            {
                // On leaving, an empty box gets the hint back, and a box whose text equals the
                // hint turns gray again.
                if (txtProjName.Text.Trim() == string.Empty)
                {
                    txtProjName.Text = m_ProjNameHint;
                }
                if (txtProjName.Text.Trim() == m_ProjNameHint)
                {
                    txtProjName.ForeColor = SystemColors.GrayText;
                }
            }
        }
        #endregion

    }
}
