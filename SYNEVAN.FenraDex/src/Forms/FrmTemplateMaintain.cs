/*
 * Shows the CAD template records returned by DataUtility.GetCADTemplates in a details list, and
 * lets the user reload, upload, download and delete them. Query fills the list with either the
 * current user's rows or every row, and stores that choice in onlyMine so the reloads after a
 * delete or an upload keep the same filter. Opening the form lists the current user's rows, while
 * the 查询 button lists all rows. Download and delete act on the selected row: the GUID comes from
 * the item's Name and the ID from its Tag, both set by Query.
 */
namespace SYNEVAN.FenraDex.Forms
{
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;

    /// <summary>
    /// 源文件维护
    /// </summary>
    public class FrmTemplateMaintain : BaseForm
    {
        /// <summary>
        /// Remembers which filter was last used, so the refreshes after delete and after add repeat
        /// the same view.
        /// </summary>
        private bool onlyMine;
        /// <summary>
        /// Holds the context menu, which is created with this container, so Dispose frees it
        /// through here.
        /// </summary>
        private IContainer components;
        private Panel panelRun;
        private ColumnHeader ExtraInfo;
        /// <summary>
        /// Single-selection details list; Query rebuilds its items, and the delete and download
        /// handlers read the selected item.
        /// </summary>
        private ListView templateList;
        private ColumnHeader UpdateDate;
        private Button btnAdd;
        private Button btnDownload;
        private Button btnQuery;
        private Button btnCancel;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private ColumnHeader columnHeader3;
        private ColumnHeader UserName;
        private ColumnHeader FileSize;
        private ContextMenuStrip contextMenuStrip1;
        /// <summary>
        /// Context-menu entry wired to btnRun_Click, which is the only route to deleting templates.
        /// </summary>
        private ToolStripMenuItem 删除ToolStripMenuItem;
        /// <summary>
        /// Context-menu entry wired to the same handler as the download button.
        /// </summary>
        private ToolStripMenuItem 下载ToolStripMenuItem;
        private ColumnHeader FileType;
        private ColumnHeader Reviewed;

        public FrmTemplateMaintain()
        {
            this.InitializeComponent();
            // Only a default; OnLoad runs Query(true), which sets it to true before the list is
            // shown.
            this.onlyMine = false;
        }
        protected override void OnLoad(EventArgs e)
        {
            // When the form opens, the list shows only the current user's templates.
            this.btnQuery_Click(null, null);
        }

        /// <summary>
        /// 查询
        /// </summary>
        private void Query(bool onlyMine)
        {
            //保存当前设置
            this.onlyMine = onlyMine;

            //查询模板
            string message = null;
            // "1=1" is a filter every row passes, so the full table is shown.
            string rowFilter = onlyMine ? "UserName='" + WebService.s_UserName + "'" : "1=1";
            // The list items hold only strings taken from the rows, so nothing in the list depends
            // on the DataSet after it is disposed here.
            using (DataSet dsTemplates = DataUtility.GetCADTemplates(ref message))
            {
                // The list is filled from the sorted, filtered view, so items always appear in
                // FileName order.
                dsTemplates.Tables[0].DefaultView.Sort = "FileName";
                // With onlyMine true and user name u1, the filter is UserName='u1', and only rows
                // uploaded by u1 stay in the view.
                dsTemplates.Tables[0].DefaultView.RowFilter = rowFilter;

                //显示
                this.templateList.BeginUpdate();
                // Clearing first makes each query replace the list rather than add to it.
                this.templateList.Items.Clear();
                foreach (DataRowView drv in dsTemplates.Tables[0].DefaultView)
                {
                    ListViewItem item = new ListViewItem(drv["FileName"].ToString());
                    // Tag holds the ID as text; delete turns it back into an int with
                    // Convert.ToInt32.
                    item.Tag = drv["ID"].ToString();
                    // Name holds the GUID; download sends this value to the server as the file
                    // key.
                    item.Name= drv["GUID"].ToString();
                    // Sub-items must follow the column order set in InitializeComponent: type,
                    // uploader, GUID, ID, review state, date, size, notes.
                    item.SubItems.Add(drv["FileType"].ToString());
                    item.SubItems.Add(drv["UserName"].ToString());
                    item.SubItems.Add(drv["GUID"].ToString());
                    item.SubItems.Add(drv["ID"].ToString());
                    // Only "1" counts as reviewed; any other value, including an empty one, shows
                    // as not reviewed.
                    item.SubItems.Add(drv["IsReviewed"].ToString()=="1"?"已经审核":"未审核");
                    item.SubItems.Add(drv["UpdateDate"].ToString());
                    item.SubItems.Add(drv["FileSize"].ToString());
                    item.SubItems.Add(drv["ExtraInfo"].ToString());
                    this.templateList.Items.Add(item);
                }
                // Ends the batch update begun before Clear, so the list repaints once for the
                // whole load.
                this.templateList.EndUpdate();
            }
        }

        /// <summary>
        /// Wired to the 查询 button, so that button lists every user's templates.
        /// </summary>
        private void btnListAll_Click(object sender, EventArgs e)
        {
            this.Query(false);
        }

        /// <summary>
        /// Wired to no control; OnLoad calls it to show the current user's templates.
        /// </summary>
        private void btnQuery_Click(object sender, EventArgs e)
        {
            this.Query(true);
        }

        /// <summary>
        /// Deletes the selected template after a Yes answer; it is reached from the 删除 context-menu
        /// item.
        /// </summary>
        private void btnRun_Click(object sender, EventArgs e)
        {
            // The delete and download commands both need a selected row to act on.
            if (this.templateList.SelectedItems.Count == 0)
            {
                BIMHelper.ShowMessage("没有被选中的记录");
                return;
            }

            //提醒
        System.Windows.Forms.DialogResult remind=  BIMHelper.ShowQuestion("确定要删除吗？");
            // Any answer other than Yes leaves the records untouched.
            if (remind == System.Windows.Forms.DialogResult.Yes)
            {
                //删除
                int id = -1;
                bool success = false;
                string username = WebService.s_UserName;
                string message = null;
                // Each failed delete is reported on its own, and the loop goes on to the next
                // item.
                foreach (System.Windows.Forms.ListViewItem li in this.templateList.SelectedItems)
                {
                    id = Convert.ToInt32(li.Tag);
                    // The current user name goes with each delete request; message is filled by
                    // the call and is read only when the call fails.
                    success = DataUtility.DeleteCADTemplate(id, username, ref message);

                    //提醒
                    if (!success)
                    {
                        BIMHelper.ShowMessage("删除" + li.Text + "文件时，发生了错误：" + message);
                    }
                }
                if (success)
                {
                    BIMHelper.ShowMessage("所有的文件都已经被删除了");
                    // Reloads with the stored filter so the deleted rows leave the list.
                    this.Query(this.onlyMine);
                }
            }
        }

        /// <summary>
        /// Serves both the 下载 button and the 下载 context-menu item, saving the selected template to
        /// a .dwg path the user chooses.
        /// </summary>
        private void btnDownload_Click(object sender, EventArgs e)
        {
            if (this.templateList.SelectedItems.Count == 0)
            {
                BIMHelper.ShowMessage("没有被选中的记录");
                return;
            }
            //指示对话框
            using (SaveFileDialog sfd = new SaveFileDialog())
            {
                sfd.Title = "通用化源文件下载";
                // Limits the dialog to .dwg files, so a typed name with no extension gets .dwg
                // appended.
                sfd.Filter = "通用化源文件(*.dwg)|*.dwg";
                // MultiSelect is off, so index 0 is the only selected row. The dialog offers its
                // file name by default.
                sfd.FileName = this.templateList.SelectedItems[0].Text;
                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    //下载
                    BIMFile file = new BIMFile("CAD模板");
                    // The GUID that Query stored in the item's Name identifies the file to fetch.
                    string fGUID = this.templateList.SelectedItems[0].Name;
                    //下载
                    bool success = false;
                    string message = null;
                    // The progress display is disposed before any result message is shown.
                    using (Progress p = new Progress(file.DownloadStep, "CAD模板下载进度"))
                    {
                        // Writes the file to the chosen path and reports progress through p; on
                        // failure, message carries the reason shown below.
                        success = file.DownloadCadTemplate(p, fGUID, sfd.FileName, ref message);
                    }
                    if (success)
                    {
                        System.Windows.Forms.DialogResult showMessageStatus = BIMHelper.ShowQuestion("下载成功，是否打开目录？");
                        if (showMessageStatus == System.Windows.Forms.DialogResult.Yes)
                        {
                            //打开下载目录
                            Process.Start(Path.GetDirectoryName(sfd.FileName));
                        }
                    }
                    else
                    {
                        BIMHelper.ShowMessage("出现了一个错误：" + message);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Opens the upload form without blocking this one; Show(this) makes this form its owner.
        /// </summary>
        private void btnAdd_Click(object sender, EventArgs e)
        {
            FrmAddTemplate f = new FrmAddTemplate();
            // The add form gets this list, and AfterAdd reloads it with the current filter once an
            // upload is done.
            f.TemplateList = this.templateList;
            // Each click creates a new FrmAddTemplate with its own subscription to AfterAdd.
            f.AfterAdd += new EventHandler(this.AfterAddTemplate);
            f.Show(this);
        }

        private void AfterAddTemplate(object sender, EventArgs e)
        {
            // Reapplies whichever filter was used last.
            this.Query(this.onlyMine);
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();

        }

        /// <summary>
        /// 清理资源
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: a bottom panel of buttons and a list that fills the rest, with one
        /// column for each sub-item Query adds. The list's Name is "treeView" and MultiSelect is
        /// off. The Click wiring here decides which handler each button and menu item runs.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmTemplateMaintain));
            this.panelRun = new System.Windows.Forms.Panel();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnAdd = new System.Windows.Forms.Button();
            this.btnDownload = new System.Windows.Forms.Button();
            this.btnQuery = new System.Windows.Forms.Button();
            this.templateList = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.FileType = new System.Windows.Forms.ColumnHeader();
            this.UserName = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.UpdateDate = new System.Windows.Forms.ColumnHeader();
            this.FileSize = new System.Windows.Forms.ColumnHeader();
            this.ExtraInfo = new System.Windows.Forms.ColumnHeader();
            this.Reviewed = new System.Windows.Forms.ColumnHeader();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.删除ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.下载ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.panelRun.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelRun
            // 
            this.panelRun.Controls.Add(this.btnCancel);
            this.panelRun.Controls.Add(this.btnAdd);
            this.panelRun.Controls.Add(this.btnDownload);
            this.panelRun.Controls.Add(this.btnQuery);
            this.panelRun.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelRun.ImeMode = System.Windows.Forms.ImeMode.On;
            this.panelRun.Location = new System.Drawing.Point(0, 636);
            this.panelRun.Margin = new System.Windows.Forms.Padding(4);
            this.panelRun.Name = "panelRun";
            this.panelRun.Size = new System.Drawing.Size(1124, 62);
            this.panelRun.TabIndex = 1;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.btnCancel.ImeMode = System.Windows.Forms.ImeMode.On;
            this.btnCancel.Location = new System.Drawing.Point(720, 12);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(4);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(140, 39);
            this.btnCancel.TabIndex = 0;
            this.btnCancel.Text = "取消(&C)";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnAdd
            // 
            this.btnAdd.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.btnAdd.ImeMode = System.Windows.Forms.ImeMode.On;
            this.btnAdd.Location = new System.Drawing.Point(556, 12);
            this.btnAdd.Margin = new System.Windows.Forms.Padding(4);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(140, 39);
            this.btnAdd.TabIndex = 0;
            this.btnAdd.Text = "上传(&U)";
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // btnDownload
            // 
            this.btnDownload.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.btnDownload.ImeMode = System.Windows.Forms.ImeMode.On;
            this.btnDownload.Location = new System.Drawing.Point(393, 12);
            this.btnDownload.Margin = new System.Windows.Forms.Padding(4);
            this.btnDownload.Name = "btnDownload";
            this.btnDownload.Size = new System.Drawing.Size(140, 39);
            this.btnDownload.TabIndex = 0;
            this.btnDownload.Text = "下载(&D)";
            this.btnDownload.UseVisualStyleBackColor = true;
            this.btnDownload.Click += new System.EventHandler(this.btnDownload_Click);
            // 
            // btnQuery
            // 
            this.btnQuery.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.btnQuery.ImeMode = System.Windows.Forms.ImeMode.On;
            this.btnQuery.Location = new System.Drawing.Point(230, 12);
            this.btnQuery.Margin = new System.Windows.Forms.Padding(4);
            this.btnQuery.Name = "btnQuery";
            this.btnQuery.Size = new System.Drawing.Size(140, 39);
            this.btnQuery.TabIndex = 0;
            this.btnQuery.Text = "查询(&S)";
            this.btnQuery.UseVisualStyleBackColor = true;
            this.btnQuery.Click += new System.EventHandler(this.btnListAll_Click);
            // 
            // treeView
            // 
            this.templateList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.FileType,
            this.UserName,
            this.columnHeader2,
            this.columnHeader3,
            this.Reviewed,
            this.UpdateDate,
            this.FileSize,
            this.ExtraInfo});
            this.templateList.ContextMenuStrip = this.contextMenuStrip1;
            this.templateList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.templateList.FullRowSelect = true;
            this.templateList.GridLines = true;
            this.templateList.HideSelection = false;
            this.templateList.ImeMode = System.Windows.Forms.ImeMode.On;
            this.templateList.Location = new System.Drawing.Point(0, 0);
            this.templateList.Margin = new System.Windows.Forms.Padding(4);
            this.templateList.MultiSelect = false;
            this.templateList.Name = "treeView";
            this.templateList.Size = new System.Drawing.Size(1124, 636);
            this.templateList.TabIndex = 2;
            this.templateList.UseCompatibleStateImageBehavior = false;
            this.templateList.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "文件名";
            this.columnHeader1.Width = 100;
            // 
            // FileType
            // 
            this.FileType.Text = "子系统";
            this.FileType.Width = 120;
            // 
            // UserName
            // 
            this.UserName.Text = "上传者";
            this.UserName.Width = 100;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "GUID标识";
            this.columnHeader2.Width = 150;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "ID";
            this.columnHeader3.Width = 100;
            // 
            // Reviewed
            // 
            this.Reviewed.Text = "审核状态";
            this.Reviewed.Width = 90;
            // 
            // UpdateDate
            // 
            this.UpdateDate.Text = "上传日期";
            this.UpdateDate.Width = 150;
            // 
            // FileSize
            // 
            this.FileSize.Text = "文件大小";
            this.FileSize.Width = 100;
            // 
            // ExtraInfo
            // 
            this.ExtraInfo.Text = "附加信息";
            this.ExtraInfo.Width = 200;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.删除ToolStripMenuItem,
            this.下载ToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(153, 64);
            // 
            // 删除ToolStripMenuItem
            // 
            this.删除ToolStripMenuItem.Name = "删除ToolStripMenuItem";
            this.删除ToolStripMenuItem.Size = new System.Drawing.Size(152, 30);
            this.删除ToolStripMenuItem.Text = "删除(&D)";
            this.删除ToolStripMenuItem.Click += new System.EventHandler(this.btnRun_Click);
            // 
            // 下载ToolStripMenuItem
            // 
            this.下载ToolStripMenuItem.Name = "下载ToolStripMenuItem";
            this.下载ToolStripMenuItem.Size = new System.Drawing.Size(152, 30);
            this.下载ToolStripMenuItem.Text = "下载(&D)";
            this.下载ToolStripMenuItem.Click += new System.EventHandler(this.btnDownload_Click);
            // 
            // FrmTemplateMaintain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1124, 698);
            this.Controls.Add(this.templateList);
            this.Controls.Add(this.panelRun);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.ImeMode = System.Windows.Forms.ImeMode.On;
            this.Margin = new System.Windows.Forms.Padding(6);
            this.Name = "FrmTemplateMaintain";
            this.Text = "源文件维护";
            this.panelRun.ResumeLayout(false);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
