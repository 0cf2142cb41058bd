/*
 * Shows the documents picked for borrowing in a grid, lets the user take entries out, and on
 * confirm starts a borrowing workflow. LoadData must run first: it keeps the caller's request row
 * and document list, builds a table copy with a hidden link back to each source row, and binds it
 * to the grid. A click in the link column removes a row from both the panel given through
 * ArchViewPanel and the bound table. On OK, GetResouceItems gathers distinct ids per document type
 * from the rows left, and a workflow is created from the stored flow id and opened; then the
 * caller's list is cleared.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms
{
    public class FrmArchBorrow2 : BaseForm
    {
        /// <summary>
        /// Read from the request row's flowId column in LoadData and passed to
        /// CreateArchBorrowFlow, so it stays null until LoadData has run.
        /// </summary>
        string flow_id = null;
        DataRow selectArchBorrow = null;
        /// <summary>
        /// The caller's own list, held by reference: the title count reads it and btn_ok_Click
        /// clears it after the workflow opens.
        /// </summary>
        List<DataRow> archBorrowList = null;
        /// <summary>
        /// Must be set through ArchViewPanel before the user removes a row, because the remove
        /// handler calls RemoveArchBorrowItem on it directly.
        /// </summary>
        EZTreeViewPanel archViewPanel = null;

        /// <summary>
        /// These values are written into the 文档类型 column by InitResouceGridView and compared in
        /// GetResouceItems to pick which id list a row feeds.
        /// </summary>
        const string BIM_RESOURCE = "图纸文件";
        const string EPS_RESOURCE = "项目文件";

        private IContainer components = null;
        private Button btn_cancel;
        private DataGridView dgv_arch_borrow;
        private Panel panel_bottom;
        private Button btn_ok;
        private DataGridViewTextBoxColumn col_name;
        private DataGridViewTextBoxColumn col_path;
        private DataGridViewTextBoxColumn col_type;

        public FrmArchBorrow2()
        {
            InitializeComponent();
        }

        public EZTreeViewPanel ArchViewPanel
        {
            get { return archViewPanel; }
            set { archViewPanel = value; }
        }

        private void btn_cancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Expects a non-null list; the first row's table supplies the schema, and ImportRow copies
        /// each row's values into the columns whose names match.
        /// </summary>
        DataView InitResouceGridView(List<DataRow> archBorrowList)
        {
            DataTable dt = default(DataTable);

            if (archBorrowList.Count > 0)
            {
                // Clone copies the schema without rows, so the source columns such as DATASET_PATH and
                // DATASET_FILEPATH come through for binding; the extra columns hold the source row, the remove
                // link text and the document type.
                dt = archBorrowList[0].Table.Clone();
                dt.Columns.Add("dataRow", typeof(DataRow));
                dt.Columns.Add("操作");
                dt.Columns.Add("文档类型");
                foreach (DataRow dr in archBorrowList)
                {
                    dt.ImportRow(dr);
                    // ImportRow appends the copy at the end, so the last row is the one just
                    // imported.
                    DataRow newRow = dt.Rows[dt.Rows.Count - 1];
                    // Keeps the original row so later steps can read its ids and hand it to
                    // RemoveArchBorrowItem.
                    newRow["dataRow"] = dr;
                    newRow["操作"] = "移除";
                    string bim_pfid = dr.Table.Columns.Contains("bim_pfid") ? dr["bim_pfid"].ToString() : null;
                    string eps_fileid = dr.Table.Columns.Contains("eps_fileId") ? dr["eps_fileId"].ToString() : null;
                    // When a row has both ids, it is shown as a project file. When it has neither,
                    // the type stays empty and GetResouceItems skips the row.
                    if (!string.IsNullOrEmpty(eps_fileid))
                    {
                        newRow["文档类型"] = EPS_RESOURCE;
                    }
                    else if (!string.IsNullOrEmpty(bim_pfid))
                    {
                        newRow["文档类型"] = BIM_RESOURCE;
                    }
                }
            }

            // With an empty list no table is built and the grid gets a null source; btn_ok_Click
            // then sees zero rows and stops.
            return dt == default(DataTable) ? null : dt.DefaultView;
        }

        /// <summary>
        /// Any failure here, for example a request row with no flowId column, is logged and not
        /// rethrown, so the dialog may open with an unbound grid.
        /// </summary>
        public void LoadData(DataRow archBorrowModule, List<DataRow> archBorrowList)
        {
            try
            {
                this.archBorrowList = archBorrowList;
                this.selectArchBorrow = archBorrowModule;
                this.flow_id = archBorrowModule["flowId"].ToString();
                this.dgv_arch_borrow.AutoGenerateColumns = false;
                // The number in the title is the size of the caller's list when the dialog loads.
                this.Text = string.Format("档案借阅申请单 ¹ {0}", archBorrowList.Count);

                // This column has no header text and shows each row's 操作 value as clickable text,
                // which is the remove action.
                DataGridViewLinkColumn btn = new DataGridViewLinkColumn();
                btn.DataPropertyName = "操作";
                btn.Width = 50;
                btn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                this.dgv_arch_borrow.Columns.Add(btn);
                // The grid is bound after the link column is added, so with AutoGenerateColumns
                // off the link column stays first and col_type is the last column.
                this.dgv_arch_borrow.DataSource = InitResouceGridView(archBorrowList);

                int width = this.dgv_arch_borrow.RowHeadersWidth;
                foreach (DataGridViewColumn col in this.dgv_arch_borrow.Columns)
                {
                    width += col.Width;
                }
                // This only widens the form. For example, 21 + 50 + 200 + 500 + the fill column's
                // width, if that exceeds the form width, becomes the form width plus 20.
                if (width > this.Width)
                {
                    this.Width = width + 20;
                }

            }
            catch (Exception e)
            {
                Log.Write(e);
            }
        }

        private void dgv_arch_borrow_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Only the last column is treated as the remove action, but the link column added in
            // LoadData sits first, so this index depends on the column order that exists when the
            // grid is bound.
            if (e.ColumnIndex == this.dgv_arch_borrow.Columns.Count - 1)
            {
                int rowCount = dgv_arch_borrow.SelectedRows.Count;
                if (rowCount > 0)
                {
                    DialogResult dialogResult = MessageBox.Show("你确定要从申请记录中移除此文档吗?", "提醒", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                    if (dialogResult == DialogResult.OK)
                    {
                        // MultiSelect is off and selection is by full row, so at most one row is
                        // selected, and that row is the one removed.
                        DataRowView drv = dgv_arch_borrow.SelectedRows[0].DataBoundItem as DataRowView;
                        DataRow dr = drv["dataRow"] as DataRow;
                        archViewPanel.RemoveArchBorrowItem(dr);
                        // Removing the row from the cloned table also drops it from the bound
                        // DataView, and GetResouceItems reads that view, so the removed document
                        // is left out of the workflow.
                        drv.Row.Table.Rows.Remove(drv.Row);
                        // The title uses archBorrowList.Count rather than the grid's row count, so
                        // it only changes if RemoveArchBorrowItem also shrinks that same list.
                        this.Text = string.Format("档案借阅申请单 ¹ {0}", archBorrowList.Count);
                    }
                }
            }
        }

        /// <summary>
        /// Fills the two lists passed in instead of returning new ones; the type column decides
        /// which list a row feeds, and the stored source row supplies the id.
        /// </summary>
        void GetResouceItems(List<string> bim_pfids, List<string> eps_fileids)
        {
            DataView dv = dgv_arch_borrow.DataSource as DataView;
            foreach (DataRowView dr in dv)
            {
                string ret_type = dr["文档类型"].ToString();
                DataRow newRow = dr["dataRow"] as DataRow;
                if (ret_type == BIM_RESOURCE)
                {
                    if (newRow.Table.Columns.Contains("bim_pfid"))
                    {
                        string bim_pfid = newRow["bim_pfid"].ToString();
                        // Ids are kept unique, so the same document listed twice is sent only
                        // once.
                        if (!bim_pfids.Contains(bim_pfid))
                        {
                            bim_pfids.Add(bim_pfid);
                        }
                    }
                }
                else if (ret_type == EPS_RESOURCE)
                {
                    if (newRow.Table.Columns.Contains("eps_fileId"))
                    {
                        string eps_fileId = newRow["eps_fileId"].ToString();
                        if (!eps_fileids.Contains(eps_fileId))
                        {
                            eps_fileids.Add(eps_fileId);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Relies on LoadData having run, since flow_id and archBorrowList are set there.
        /// </summary>
        private void btn_ok_Click(object sender, EventArgs e)
        {
            try
            {
                // AllowUserToAddRows is off, so a count of zero means every document has been
                // removed.
                if (dgv_arch_borrow.Rows.Count == 0)
                {
                    BIMHelper.ShowMessage("请重新申领档案");
                    return;
                }
                List<string> bim_pfids = new List<string>();
                List<string> eps_fileids = new List<string>();
                GetResouceItems(bim_pfids, eps_fileids);
                // The progress display is disposed when the block ends, even if creating or
                // opening the workflow throws.
                using (Progress p = new Progress("加载申请工作流..."))
                {
                    // The id returned here names the new workflow, which the next line opens.
                    int flowId = DataUtility.CreateArchBorrowFlow(flow_id, bim_pfids, eps_fileids);
                    FlowService.OpenWorkflowItem(BimWorkflowHub.FLOW_FDOCBORROW, flowId, false, true);
                }
                // The caller's list is cleared only after the workflow is created and opened; if
                // either call fails, the list and the dialog stay as they were.
                archBorrowList.Clear();
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (Exception ex)
            {
                // The error is logged and its message shown; the dialog stays open with its rows,
                // so the user can try again or cancel.
                Log.Write(ex);
                BIMHelper.ShowMessage("建档申请" + ex.Message);
            }
        }

        /// <summary>
        /// Designer components are released only on an explicit Dispose, not from a finalizer.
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
        /// Builds the fixed-size dialog: a grid filling the form with three read-only columns bound
        /// by name to DATASET_PATH, DATASET_FILEPATH and 文档类型, above a docked bottom panel with the
        /// OK and Cancel buttons.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle headerStyle = new DataGridViewCellStyle();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FrmArchBorrow2));
            this.btn_cancel = new Button();
            this.dgv_arch_borrow = new DataGridView();
            this.panel_bottom = new Panel();
            this.btn_ok = new Button();
            this.col_name = new DataGridViewTextBoxColumn();
            this.col_path = new DataGridViewTextBoxColumn();
            this.col_type = new DataGridViewTextBoxColumn();
            ((ISupportInitialize)(this.dgv_arch_borrow)).BeginInit();
            this.panel_bottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // btn_cancel
            // 
            this.btn_cancel.Anchor = AnchorStyles.None;
            this.btn_cancel.ImeMode = ImeMode.On;
            this.btn_cancel.Location = new Point(525, 19);
            this.btn_cancel.Margin = new Padding(4);
            this.btn_cancel.Name = "btn_cancel";
            this.btn_cancel.Size = new Size(112, 39);
            this.btn_cancel.TabIndex = 1;
            this.btn_cancel.Text = "取消";
            this.btn_cancel.UseVisualStyleBackColor = true;
            this.btn_cancel.Click += new EventHandler(this.btn_cancel_Click);
            // 
            // dgv_arch_borrow
            // 
            this.dgv_arch_borrow.AllowUserToAddRows = false;
            this.dgv_arch_borrow.AllowUserToDeleteRows = false;
            this.dgv_arch_borrow.BorderStyle = BorderStyle.None;
            headerStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            headerStyle.BackColor = SystemColors.Control;
            headerStyle.Font = new Font("宋体", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            headerStyle.ForeColor = SystemColors.WindowText;
            headerStyle.SelectionBackColor = SystemColors.Highlight;
            headerStyle.SelectionForeColor = SystemColors.HighlightText;
            headerStyle.WrapMode = DataGridViewTriState.True;
            this.dgv_arch_borrow.ColumnHeadersDefaultCellStyle = headerStyle;
            this.dgv_arch_borrow.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgv_arch_borrow.Columns.AddRange(new DataGridViewColumn[] {
            this.col_name,
            this.col_path,
            this.col_type});
            this.dgv_arch_borrow.Dock = DockStyle.Fill;
            this.dgv_arch_borrow.Location = new Point(4, 4);
            this.dgv_arch_borrow.Margin = new Padding(4);
            this.dgv_arch_borrow.MultiSelect = false;
            this.dgv_arch_borrow.Name = "dgv_arch_borrow";
            this.dgv_arch_borrow.ReadOnly = true;
            this.dgv_arch_borrow.RowHeadersWidth = 21;
            this.dgv_arch_borrow.RowTemplate.Height = 34;
            this.dgv_arch_borrow.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dgv_arch_borrow.Size = new Size(973, 472);
            this.dgv_arch_borrow.TabIndex = 4;
            this.dgv_arch_borrow.CellContentClick += new DataGridViewCellEventHandler(this.dgv_arch_borrow_CellContentClick);
            // 
            // panel_bottom
            // 
            this.panel_bottom.Controls.Add(this.btn_cancel);
            this.panel_bottom.Controls.Add(this.btn_ok);
            this.panel_bottom.Dock = DockStyle.Bottom;
            this.panel_bottom.Location = new Point(4, 476);
            this.panel_bottom.Margin = new Padding(4);
            this.panel_bottom.Name = "panel_bottom";
            this.panel_bottom.Size = new Size(973, 76);
            this.panel_bottom.TabIndex = 3;
            // 
            // btn_ok
            // 
            this.btn_ok.Anchor = AnchorStyles.None;
            this.btn_ok.ImeMode = ImeMode.On;
            this.btn_ok.Location = new Point(335, 19);
            this.btn_ok.Margin = new Padding(4);
            this.btn_ok.Name = "btn_ok";
            this.btn_ok.Size = new Size(112, 39);
            this.btn_ok.TabIndex = 0;
            this.btn_ok.Text = "确定";
            this.btn_ok.UseVisualStyleBackColor = true;
            this.btn_ok.Click += new EventHandler(this.btn_ok_Click);
            // 
            // col_name
            // 
            this.col_name.DataPropertyName = "DATASET_PATH";
            this.col_name.HeaderText = "名称";
            this.col_name.MinimumWidth = 8;
            this.col_name.Name = "col_name";
            this.col_name.ReadOnly = true;
            this.col_name.Width = 200;
            // 
            // col_path
            // 
            this.col_path.DataPropertyName = "DATASET_FILEPATH";
            this.col_path.HeaderText = "路径";
            this.col_path.MinimumWidth = 8;
            this.col_path.Name = "col_path";
            this.col_path.ReadOnly = true;
            this.col_path.Width = 500;
            // 
            // col_type
            // 
            this.col_type.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.col_type.DataPropertyName = "文档类型";
            this.col_type.HeaderText = "文档类型";
            this.col_type.MinimumWidth = 8;
            this.col_type.Name = "col_type";
            this.col_type.ReadOnly = true;
            // 
            // FrmArchBorrow2
            // 
            this.AutoScaleDimensions = new SizeF(9F, 18F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(981, 556);
            this.Controls.Add(this.dgv_arch_borrow);
            this.Controls.Add(this.panel_bottom);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new Padding(6);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmArchBorrow2";
            this.Padding = new Padding(4);
            this.Text = "档案借阅申请单";
            ((ISupportInitialize)(this.dgv_arch_borrow)).EndInit();
            this.panel_bottom.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
