/*
 * Shows a dialog that lists borrowable archive files from DiskService, each with a checkbox, and
 * starts a borrowing workflow for the ticked ones. LoaData fills _Context and binds the grid to
 * the default view of its first table. The select-all box, GetBorrowFileids and the borrow button
 * all work on that same table, so LoaData must run before any of them. The borrow button collects
 * the ticked ids and asks the service for a flow. If the service returns a task relation id, it
 * opens a web page built from the returned ids and raises CreateFlow before the dialog closes.
 */
#region Using Directives

using System;
using System.Windows.Forms;
using System.Data;
using System.Collections.Generic;

#endregion

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 列设计_方案_批量借用档案
    /// </summary>
    public class FrmDiskArchBorrowFile : BaseForm
    {
        /// <summary>
        /// Null until LoaData runs. Afterwards it holds the service's data set, whose first table
        /// backs the grid and is read and written by every handler below.
        /// </summary>
        private DataSet _Context = null;
        private System.ComponentModel.IContainer components = null;
        private Panel pnlBottom;
        private Button btnAppendFile;
        private DataGridView dgvList;
        private Button btnDelFile;
        private Button btnCancel;
        private DataGridViewCheckBoxColumn colSelected;
        private DataGridViewTextBoxColumn colArchFileNo;
        private DataGridViewTextBoxColumn colFileName;
        private DataGridViewTextBoxColumn colFileSize;
        private DataGridViewTextBoxColumn colCreateDate;
        private CheckBox chkSelected;

        /// <summary>
        /// 构造
        /// </summary>
        public FrmDiskArchBorrowFile()
        {
            InitializeComponent();
            _Context = null;

            BIMHelper.InitDataGridView(dgvList, true);
        }

        /// <summary>
        /// 附加档案
        /// </summary>
        public event EventHandler AppendArch;

        /// <summary>
        /// 剔除档案
        /// </summary>
        public event EventHandler DeleteArch;

        /// <summary>
        /// 创建借用工作流程
        /// </summary>
        public event EventHandler CreateFlow;

        #region 公开

        /// <summary>
        /// 数据源
        /// </summary>
        public void LoaData()
        {
            // Each call replaces the data set. The "filesize" column is added here so that the
            // bound size column has a field to read from.
            _Context = DiskService.GetBorrowFiles();
            // DataColumnCollection.Add throws a duplicate-name error if the service's table
            // already has a "filesize" column.
            _Context.Tables[0].Columns.Add("filesize", typeof(Int32));
            // Ticking the box raises CheckedChanged when it was clear, and that handler ticks
            // every row. This line must come after _Context is set because the handler walks its
            // rows.
            chkSelected.Checked = true;
            dgvList.CellFormatting += (a, b) =>
            {
                // Header cells (RowIndex -1) and every other column keep their default formatting.
                if (b.RowIndex<0 || dgvList.Columns[b.ColumnIndex].DataPropertyName.ToLower()!="filesize")
                {
                    return;
                }
                // The grid row index is used as an index into DefaultView, not into Rows. This
                // matches the grid only because the grid is bound to that same view below, so
                // sorting the grid keeps the lookup aligned.
                DataRow dr = _Context.Tables[0].DefaultView[b.RowIndex].Row;
                // The column added above holds no size (DBNull): the cell stays empty.
                if (dr["filesize"] == DBNull.Value) return;
                // Bytes are shown as megabytes with two decimals. For example, 1572864 becomes
                // "1.50 MB".
                b.Value = (Convert.ToDouble(dr["filesize"])/ (1024.0 * 1024)).ToString("0.00")+" MB";
                b.FormattingApplied = true;
            };
            // Binding comes last, after the column and the formatting handler are in place.
            dgvList.DataSource = _Context.Tables[0].DefaultView;
        }

        /// <summary>
        /// 获取借用的档案id
        /// </summary>
        public List<string> GetBorrowFileids()
        {
            // EndEdit commits a pending checkbox edit, so the last tick reaches its DataRow before
            // the rows are read.
            dgvList.EndEdit();
            // Ids are gathered in the table's row order, not in the order the grid shows.
            List<string> archids = new List<string>();
            foreach (DataRow dr in _Context.Tables[0].Rows)
            {
                // A row whose selection was never set counts as not ticked.
                if (dr["selected"]== DBNull.Value)
                {
                    continue;
                }
                if (!Convert.ToBoolean(dr["selected"]))
                {
                    continue;
                }
                // The archive id comes from the row itself, even though the grid has no column for
                // it.
                archids.Add(dr["archfileid"].ToString());
            }
            return archids;
        }
        #endregion

        #region 事件

        /// <summary>
        /// Flow: gather the ticked ids, stop on none, create the flow inside a progress scope, then
        /// open the page and close. Any exception is logged and shown instead.
        /// </summary>
        private void btnAppendFile_Click(object sender, EventArgs e)
        {
            List<string> archids = GetBorrowFileids();
            // An empty selection stops here, before any service call.
            if (archids.Count==0)
            {
                BIMHelper.ShowMessage("没有需要借用的文档");
                return;
            }
            try
            {
                // The progress scope closes before the catch block runs, so the error message is
                // not covered by it.
                using (new Progress("正在创建借用工作流程..."))
                {
                    // The returned dictionary decides what follows. Only the keys tested below are
                    // read.
                    Dictionary<string, object> dicDat = DiskService.CreateBorrowingFlow(archids);
                    // The web page opens and CreateFlow fires only when the service returns a task
                    // relation id. Without one, the dialog just closes.
                    if (dicDat.ContainsKey("flowchartTaskRelationID"))
                    {
                        // The address is the service root plus a fixed page path, then "?" and the
                        // parameters joined with "&". For example, three parameters give
                        // "…/DiskArchBorrow.aspx?a=1&b=2&c=3".
                        string webUrl = WebService.Url + "/BecauseApp/DiskArch/DiskArchBorrow.aspx";
                        List<string> lstParam = new List<string>();
                        lstParam.Add("customerId=YOUR_CUSTOMER_ID");
                        // If the stored value is null, ?. yields null and the concatenation leaves
                        // just "flowchartTaskRelationID=".
                        lstParam.Add("flowchartTaskRelationID=" + dicDat["flowchartTaskRelationID"]?.ToString());
                        lstParam.Add("flowchartTaskFileId=YOUR_TASK_FILE_ID");
                        // These optional parameters are appended only when the service returned
                        // them.
                        if (dicDat.ContainsKey("flowchartRelationID"))
                        {
                            lstParam.Add("flowchartRelationID=" + dicDat["flowchartRelationID"]?.ToString());
                        }
                        if (dicDat.ContainsKey("projectID"))
                        {
                            lstParam.Add("projectID=" + dicDat["projectID"]?.ToString());
                        }

                        webUrl += "?" + DataUtility.Join(lstParam, "&");
                        BIMHelper.ShowWebBrowser(null, webUrl);
                        // CreateFlow is raised only after the page has been opened.
                        CreateFlow?.Invoke(this, EventArgs.Empty);
                    }
                    // This is reached only without an exception. On failure the dialog stays open
                    // and the selection is kept.
                    Close();
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage("创建借用工作流程失败，" + ex.Message);
            }
        }

        private void btnDelFile_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Closing raises AppendArch first and then shuts the dialog. The selection is not read.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            AppendArch?.Invoke(this, EventArgs.Empty);
            Close();
        }

        /// <summary>
        /// This runs on every change of the box, clearing as well as ticking, so unticking it
        /// clears every row.
        /// </summary>
        private void chkSelected_CheckedChanged(object sender, EventArgs e)
        {
            foreach (DataRow dr in _Context.Tables[0].Rows)
            {
                // This overrides every individual tick with the select-all state.
                dr["selected"] = chkSelected.Checked;
            }
            // Rebinding makes the grid show the changed values.
            dgvList.DataSource = _Context.Tables[0].DefaultView;
        }
        #endregion

        /// <summary>
        /// Releases the designer's components, then lets the base form dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout: a bottom panel holds the select-all box and three buttons, and the grid fills
        /// the rest. The grid columns bind by DataPropertyName to selected, archfileno, filename,
        /// filesize and createdate. Only the selected column is left editable, and users cannot add
        /// or delete rows.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle headerStyle = new DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmDiskArchBorrowFile));
            this.pnlBottom = new Panel();
            this.chkSelected = new CheckBox();
            this.btnDelFile = new Button();
            this.btnCancel = new Button();
            this.btnAppendFile = new Button();
            this.dgvList = new DataGridView();
            this.colSelected = new DataGridViewCheckBoxColumn();
            this.colArchFileNo = new DataGridViewTextBoxColumn();
            this.colFileName = new DataGridViewTextBoxColumn();
            this.colFileSize = new DataGridViewTextBoxColumn();
            this.colCreateDate = new DataGridViewTextBoxColumn();
            this.pnlBottom.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvList)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlBottom
            // 
            this.pnlBottom.Controls.Add(this.chkSelected);
            this.pnlBottom.Controls.Add(this.btnDelFile);
            this.pnlBottom.Controls.Add(this.btnCancel);
            this.pnlBottom.Controls.Add(this.btnAppendFile);
            this.pnlBottom.Dock = DockStyle.Bottom;
            this.pnlBottom.Location = new System.Drawing.Point(4, 476);
            this.pnlBottom.Margin = new Padding(4);
            this.pnlBottom.Name = "pnlBottom";
            this.pnlBottom.Size = new System.Drawing.Size(1153, 76);
            this.pnlBottom.TabIndex = 4;
            // 
            // chkSelected
            // 
            this.chkSelected.AutoSize = true;
            this.chkSelected.Location = new System.Drawing.Point(34, 27);
            this.chkSelected.Margin = new Padding(4);
            this.chkSelected.Name = "chkSelected";
            this.chkSelected.Size = new System.Drawing.Size(70, 22);
            this.chkSelected.TabIndex = 3;
            this.chkSelected.Text = "全选";
            this.chkSelected.UseVisualStyleBackColor = true;
            this.chkSelected.CheckedChanged += new EventHandler(this.chkSelected_CheckedChanged);
            // 
            // btnDelFile
            // 
            this.btnDelFile.Anchor = AnchorStyles.None;
            this.btnDelFile.ImeMode = ImeMode.On;
            this.btnDelFile.Location = new System.Drawing.Point(686, 21);
            this.btnDelFile.Margin = new Padding(4);
            this.btnDelFile.Name = "btnDelFile";
            this.btnDelFile.Size = new System.Drawing.Size(150, 39);
            this.btnDelFile.TabIndex = 2;
            this.btnDelFile.Text = "剔除档案";
            this.btnDelFile.UseVisualStyleBackColor = true;
            this.btnDelFile.Click += new EventHandler(this.btnDelFile_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = AnchorStyles.None;
            this.btnCancel.ImeMode = ImeMode.On;
            this.btnCancel.Location = new System.Drawing.Point(503, 21);
            this.btnCancel.Margin = new Padding(4);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(150, 39);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "关闭";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // btnAppendFile
            // 
            this.btnAppendFile.Anchor = AnchorStyles.None;
            this.btnAppendFile.ImeMode = ImeMode.On;
            this.btnAppendFile.Location = new System.Drawing.Point(320, 21);
            this.btnAppendFile.Margin = new Padding(4);
            this.btnAppendFile.Name = "btnAppendFile";
            this.btnAppendFile.Size = new System.Drawing.Size(150, 39);
            this.btnAppendFile.TabIndex = 0;
            this.btnAppendFile.Text = "借用档案";
            this.btnAppendFile.UseVisualStyleBackColor = true;
            this.btnAppendFile.Click += new EventHandler(this.btnAppendFile_Click);
            // 
            // dgvList
            // 
            this.dgvList.AllowUserToAddRows = false;
            this.dgvList.AllowUserToDeleteRows = false;
            this.dgvList.BorderStyle = BorderStyle.None;
            headerStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            headerStyle.BackColor = System.Drawing.SystemColors.Control;
            headerStyle.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            headerStyle.ForeColor = System.Drawing.SystemColors.WindowText;
            headerStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            headerStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            headerStyle.WrapMode = DataGridViewTriState.True;
            this.dgvList.ColumnHeadersDefaultCellStyle = headerStyle;
            this.dgvList.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvList.Columns.AddRange(new DataGridViewColumn[] {
            this.colSelected,
            this.colArchFileNo,
            this.colFileName,
            this.colFileSize,
            this.colCreateDate});
            this.dgvList.Dock = DockStyle.Fill;
            this.dgvList.Location = new System.Drawing.Point(4, 4);
            this.dgvList.Margin = new Padding(4);
            this.dgvList.MultiSelect = false;
            this.dgvList.Name = "dgvList";
            this.dgvList.RowHeadersWidth = 21;
            this.dgvList.RowTemplate.Height = 34;
            this.dgvList.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dgvList.Size = new System.Drawing.Size(1153, 472);
            this.dgvList.TabIndex = 5;
            // 
            // colSelected
            // 
            this.colSelected.DataPropertyName = "selected";
            this.colSelected.HeaderText = "选择";
            this.colSelected.MinimumWidth = 8;
            this.colSelected.Name = "colSelected";
            this.colSelected.Width = 50;
            // 
            // colArchFileNo
            // 
            this.colArchFileNo.DataPropertyName = "archfileno";
            this.colArchFileNo.HeaderText = "档案编号";
            this.colArchFileNo.MinimumWidth = 8;
            this.colArchFileNo.Name = "colArchFileNo";
            this.colArchFileNo.ReadOnly = true;
            this.colArchFileNo.Width = 200;
            // 
            // colFileName
            // 
            this.colFileName.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.colFileName.DataPropertyName = "filename";
            this.colFileName.HeaderText = "文件名";
            this.colFileName.MinimumWidth = 8;
            this.colFileName.Name = "colFileName";
            this.colFileName.ReadOnly = true;
            // 
            // colFileSize
            // 
            this.colFileSize.DataPropertyName = "filesize";
            this.colFileSize.HeaderText = "文件大小";
            this.colFileSize.MinimumWidth = 8;
            this.colFileSize.Name = "colFileSize";
            this.colFileSize.ReadOnly = true;
            this.colFileSize.Width = 150;
            // 
            // colCreateDate
            // 
            this.colCreateDate.DataPropertyName = "createdate";
            this.colCreateDate.HeaderText = "创建时间";
            this.colCreateDate.MinimumWidth = 8;
            this.colCreateDate.Name = "colCreateDate";
            this.colCreateDate.ReadOnly = true;
            this.colCreateDate.Width = 150;
            // 
            // FrmDiskArchBorrowFile
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1161, 556);
            this.Controls.Add(this.dgvList);
            this.Controls.Add(this.pnlBottom);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new Padding(6);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmDiskArchBorrowFile";
            this.Padding = new Padding(4);
            this.Text = "批量借用档案";
            this.pnlBottom.ResumeLayout(false);
            this.pnlBottom.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvList)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
