using System;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms
{
    public partial class FrmUpdateDrawingNames
    {
        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmUpdateDrawingNames));
            this._panelTop = new System.Windows.Forms.Panel();
            this._btnDownloadCsv = new System.Windows.Forms.Button();
            this._lblInfo = new System.Windows.Forms.Label();
            this._btnRestore = new System.Windows.Forms.Button();
            this._btnBatchRestore = new System.Windows.Forms.Button();
            this._dataGridView = new System.Windows.Forms.DataGridView();
            this._chkData = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this._colNo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._colResult = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._colMessage = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._panelMain = new System.Windows.Forms.Panel();
            this._treeView = new System.Windows.Forms.TreeView();
            this._panelTop.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._dataGridView)).BeginInit();
            this._panelMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // _panelTop
            // 
            this._panelTop.Controls.Add(this._btnDownloadCsv);
            this._panelTop.Controls.Add(this._lblInfo);
            this._panelTop.Controls.Add(this._btnRestore);
            this._panelTop.Controls.Add(this._btnBatchRestore);
            this._panelTop.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._panelTop.Location = new System.Drawing.Point(0, 488);
            this._panelTop.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this._panelTop.Name = "_panelTop";
            this._panelTop.Size = new System.Drawing.Size(1041, 68);
            this._panelTop.TabIndex = 11;
            // 
            // _btnDownloadCsv
            // 
            this._btnDownloadCsv.Location = new System.Drawing.Point(549, 16);
            this._btnDownloadCsv.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this._btnDownloadCsv.Name = "_btnDownloadCsv";
            this._btnDownloadCsv.Size = new System.Drawing.Size(112, 39);
            this._btnDownloadCsv.TabIndex = 5;
            this._btnDownloadCsv.Text = "选择图层";
            this._btnDownloadCsv.UseVisualStyleBackColor = true;
            this._btnDownloadCsv.Click += new System.EventHandler(this.DownloadCsv_Click);
            this._lblInfo.AutoSize = true;
            this._lblInfo.Location = new System.Drawing.Point(34, 22);
            this._lblInfo.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this._lblInfo.Name = "_lblInfo";
            this._lblInfo.Size = new System.Drawing.Size(296, 18);
            this._lblInfo.TabIndex = 4;
            this._lblInfo.Text = "信息：要恢复改名，将图纸名称列清空即可。";
            this._lblInfo.Visible = false;
            // 
            // _btnRestore
            // 
            this._btnRestore.Location = new System.Drawing.Point(877, 15);
            this._btnRestore.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this._btnRestore.Name = "_btnRestore";
            this._btnRestore.Size = new System.Drawing.Size(112, 39);
            this._btnRestore.TabIndex = 3;
            this._btnRestore.Text = "取消";
            this._btnRestore.UseVisualStyleBackColor = true;
            this._btnRestore.Visible = false;
            this._btnRestore.Click += new System.EventHandler(this.BtnRestore_Click);
            // 
            // _btnBatchRestore
            // 
            this._btnBatchRestore.Location = new System.Drawing.Point(713, 16);
            this._btnBatchRestore.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this._btnBatchRestore.Name = "_btnBatchRestore";
            this._btnBatchRestore.Size = new System.Drawing.Size(112, 39);
            this._btnBatchRestore.TabIndex = 0;
            this._btnBatchRestore.Text = "确定";
            this._btnBatchRestore.UseVisualStyleBackColor = true;
            this._btnBatchRestore.Visible = false;
            this._btnBatchRestore.Click += new System.EventHandler(this.BtnBatchRestore_Click);
            // 
            // _dataGridView
            // 
            this._dataGridView.AllowUserToAddRows = false;
            this._dataGridView.AllowUserToDeleteRows = false;
            this._dataGridView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._dataGridView.ColumnHeadersHeight = 34;
            this._dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this._chkData,
            this._colNo,
            this._colResult,
            this._colMessage});
            this._dataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this._dataGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this._dataGridView.Location = new System.Drawing.Point(0, 0);
            this._dataGridView.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this._dataGridView.Name = "_dataGridView";
            this._dataGridView.RowHeadersWidth = 20;
            this._dataGridView.RowTemplate.Height = 23;
            this._dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this._dataGridView.Size = new System.Drawing.Size(1041, 488);
            this._dataGridView.TabIndex = 12;
            this._dataGridView.Visible = false;
            // 
            // _chkData
            // 
            this._chkData.DataPropertyName = "Execute";
            this._chkData.HeaderText = "Check";
            this._chkData.MinimumWidth = 8;
            this._chkData.Name = "_chkData";
            this._chkData.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this._chkData.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this._chkData.Width = 70;
            // 
            // _colNo
            // 
            this._colNo.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this._colNo.DataPropertyName = "DrawingNo";
            this._colNo.HeaderText = "图号";
            this._colNo.MinimumWidth = 8;
            this._colNo.Name = "_colNo";
            this._colNo.ReadOnly = true;
            // 
            // _colResult
            // 
            this._colResult.DataPropertyName = "DrawingName";
            this._colResult.HeaderText = "当前图纸名称";
            this._colResult.MinimumWidth = 8;
            this._colResult.Name = "_colResult";
            this._colResult.ReadOnly = true;
            this._colResult.Width = 200;
            // 
            // _colMessage
            // 
            this._colMessage.DataPropertyName = "DrawingName_TMTC";
            this._colMessage.HeaderText = "施工图设计发送时图纸名称";
            this._colMessage.MinimumWidth = 8;
            this._colMessage.Name = "_colMessage";
            this._colMessage.ReadOnly = true;
            this._colMessage.Width = 200;
            // 
            // _panelMain
            // 
            this._panelMain.Controls.Add(this._dataGridView);
            this._panelMain.Controls.Add(this._treeView);
            this._panelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this._panelMain.Location = new System.Drawing.Point(0, 0);
            this._panelMain.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this._panelMain.Name = "_panelMain";
            this._panelMain.Size = new System.Drawing.Size(1041, 488);
            this._panelMain.TabIndex = 13;
            // 
            // _treeView
            // 
            this._treeView.CheckBoxes = true;
            this._treeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this._treeView.Location = new System.Drawing.Point(0, 0);
            this._treeView.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this._treeView.Name = "_treeView";
            this._treeView.Size = new System.Drawing.Size(1041, 488);
            this._treeView.TabIndex = 13;
            // 
            // FrmUpdateDrawingNames
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1041, 556);
            this.Controls.Add(this._panelMain);
            this.Controls.Add(this._panelTop);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(6, 6, 6, 6);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmUpdateDrawingNames";
            this.Text = "选择图层文件";
            this._panelTop.ResumeLayout(false);
            this._panelTop.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._dataGridView)).EndInit();
            this._panelMain.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #region Window Control Code - Do not modify (generated by Visual Studio Designer)


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel _panelTop;
        private System.Windows.Forms.Button _btnBatchRestore;
        private System.Windows.Forms.Button _btnRestore;
        private System.Windows.Forms.DataGridView _dataGridView;
        private System.Windows.Forms.Label _lblInfo;
        private System.Windows.Forms.Button _btnDownloadCsv;
        private System.Windows.Forms.Panel _panelMain;
        private System.Windows.Forms.TreeView _treeView;
        private System.Windows.Forms.DataGridViewCheckBoxColumn _chkData;
        private System.Windows.Forms.DataGridViewTextBoxColumn _colNo;
        private System.Windows.Forms.DataGridViewTextBoxColumn _colResult;
        private System.Windows.Forms.DataGridViewTextBoxColumn _colMessage;

        #endregion
        #endregion
    }
}
