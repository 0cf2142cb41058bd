/*
 * Shows a list of drawing-file rows and, once the form is displayed, downloads each row's file
 * into a target folder, reporting progress as it goes. InitStandard must run before the form is
 * shown: it stores the base folders and fills the list, and OnShown then starts DoSynchro, which
 * reads both. DoSynchro runs on the UI thread and processes pending messages once per item, so the
 * Cancel button can set a flag that the loop checks. A failed download is retried into a "cad"
 * folder under the design directory, and files that fail both attempts are logged and collected
 * into a comma-separated list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Data;
using System.IO;
using SYNEVAN.FenraDex.Commands;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 标准图同步
    /// </summary>
    public class FrmStandardSynchro : BaseForm
    {
        string _cadVersion;
        /// <summary>
        /// These are the base folders for location codes 3, 2 and 1 in DoSynchro. They are set only
        /// by InitStandard.
        /// </summary>
        string _cadAppFolder;
        string _localRootFolder;
        string _roamableRootFolder;
        /// <summary>
        /// Set only by the Cancel handler and never reset, so once set, every later check in
        /// DoSynchro stops the loop.
        /// </summary>
        bool _cancelRequested;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TabControl definitionTabControl;
        private System.Windows.Forms.TabPage filterTabPage;
        private System.Windows.Forms.Button CancelButton;
        private System.Windows.Forms.ProgressBar Progress;
        private System.Windows.Forms.ListView filterListView;
        private System.Windows.Forms.ColumnHeader ColumnFirst;
        private System.Windows.Forms.ColumnHeader ColumnTwo;
        private System.Windows.Forms.ColumnHeader ColumnLast;
        private System.Windows.Forms.Label LbStatus;

        /// <summary>
        /// 标准图同步
        /// </summary>
        public FrmStandardSynchro()
        {
            //
            // Windows 窗体设计器支持所必需的
            //
            InitializeComponent();

            // These stay null until InitStandard supplies the real folders.
            _cadVersion = null;
            _cadAppFolder = null;
            _localRootFolder = null;
            _roamableRootFolder = null;
        }

        #region 事件处理

        /// <summary>
        /// 处理取消按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCancelButtonClicked(object sender, System.EventArgs e)
        {
            // Closing here can take effect only between steps, because DoSynchro pumps messages
            // only before each step and stops when it sees the request.
            _cancelRequested = true;
            // The caller sees Cancel. A normal finish in DoSynchro sets OK instead.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // The sync runs synchronously here, after the form has become visible. OnShown does
            // not return until the loop finishes or stops on cancel.
            DoSynchro();
        }
        #endregion

        /// <summary>
        /// 初始化标准
        /// </summary>
        /// <param name="synchroRows"></param>
        /// <param name="cadVersion"></param>
        /// <param name="cadAppFolder"></param>
        /// <param name="localRootFolder"></param>
        /// <param name="roamableRootFolder"></param>
        public void InitStandard(
            List<DataRow> synchroRows,
            string cadVersion,
            string cadAppFolder,
            string localRootFolder,
            string roamableRootFolder)
        {
            _cadVersion = cadVersion;
            _cadAppFolder = cadAppFolder;
            _localRootFolder = localRootFolder;
            _roamableRootFolder = roamableRootFolder;

            // BeginUpdate and EndUpdate batch the inserts into a single repaint.
            filterListView.BeginUpdate();
            foreach (var row in synchroRows)
            {
                // For example, a row with 标准名称 "A" and CAD版本 "2014" shows as "A V2014". The Tag
                // keeps the whole row, so DoSynchro can read the columns that are not displayed.
                string text = string.Format("{0} V{1}", row["标准名称"], row["CAD版本"]);
                ListViewItem lvi = new ListViewItem(new string[] { text, row["标准图库路径"].ToString(), row["文件名"].ToString() });
                lvi.Tag = row;
                filterListView.Items.Add(lvi);
            }
            filterListView.EndUpdate();
        }

        /// <summary>
        /// 同步标准图
        /// </summary>
        private void DoSynchro()
        {
            // Remembers the previously bolded item, so only the current item stays bold and
            // selected.
            ListViewItem lastHilited = null;
            this.Refresh();

            // The maximum is the item count, but Value only grows for items that reach the
            // download step. Items skipped by the tangent lookup therefore leave the bar short of
            // full.
            Progress.Maximum = filterListView.Items.Count;
            Progress.Value = 0;

            string standardPath = null;
            int standardTangent;
            string rootFolder = null;
            string destFileName = null;
            string errorMessage = null;
            string cadFile = null;
            string sourceRelPath = null;
            string tangentGuid = null;
            string tangentRelativePath = null;
            // One downloader is reused for every item. errorMessage is shared across calls through
            // ref.
            BIMFile bimFile = new BIMFile("CadStandardSynchro_DownloadFile");
            bimFile.BackgroundDownload = true;

            filterListView.Refresh();
            StringBuilder noFileBuilder = new StringBuilder();
            foreach (ListViewItem lvi in filterListView.Items)
            {
                Application.DoEvents();
                // IsDisposed covers the case where the form was closed and disposed while DoEvents
                // was processing messages.
                if (_cancelRequested || IsDisposed)
                {
                    return;
                }

                // Cleared so a location code that matches no case does not reuse the previous
                // item's folder.
                rootFolder = null;

                DataRow synchroRow = lvi.Tag as DataRow;
                cadFile = synchroRow["文件名"].ToString();

                try
                {
                    if (lastHilited != null)
                    {
                        lastHilited.Font = filterListView.Font;
                        lastHilited.Selected = false;
                    }

                    lvi.Font = new Font(filterListView.Font, FontStyle.Bold);
                    lastHilited = lvi;
                    lvi.Selected = true;
                }
                finally
                {
                    // Scrolling and repainting happen even if highlighting throws, because the
                    // loop processes messages only between steps and the list would otherwise not
                    // redraw.
                    filterListView.TopItem = lvi;
                    filterListView.Update();
                }

                // The library path is passed through CheckStandardPath before being combined with
                // a base folder.
                standardPath = CadStandardSynchro.CheckStandardPath(synchroRow["标准图库路径"].ToString());
                standardTangent = Convert.ToInt32(synchroRow["标准图位置"]);
                sourceRelPath = synchroRow["源文件相对路径"].ToString();

                // The GUID column is optional. When the table lacks it, the row follows the
                // location-code route.
                tangentGuid = synchroRow.Table.Columns.Contains("切换标准GUID") ? synchroRow["切换标准GUID"].ToString() : null;
                tangentRelativePath = synchroRow["切换标准相对路径"].ToString();

                if (string.IsNullOrEmpty(tangentGuid))
                {
                    // Example: location code 2 with path "std\x" gives the local root folder
                    // joined with "std\x".
                    switch (standardTangent)
                    {
                        case 1:
                            rootFolder = Path.Combine(_roamableRootFolder, standardPath);
                            break;
                        case 2:
                            rootFolder = Path.Combine(_localRootFolder, standardPath);
                            break;
                        case 3:
                            rootFolder = Path.Combine(_cadAppFolder, standardPath);
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // 从设计库获取目录
                    rootFolder = BIMHelper.GetTangentFullPath(tangentGuid, tangentRelativePath);
                    // If the lookup yields no folder, the item is skipped entirely: there is no
                    // progress step, no download and no entry in the failure list.
                    if (string.IsNullOrEmpty(rootFolder))
                    {
                        continue;
                    }
                }

                destFileName = Path.Combine(rootFolder, cadFile);

                Progress.Value += 1;
                Progress.Update();

                LbStatus.Text = string.Format("正在同步:{0}", cadFile);
                LbStatus.Update();

                bool success = bimFile.Download(
                    null,
                    sourceRelPath,
                    destFileName,
                    ref errorMessage);

                // Fallback target: the file name inside DesignDirectory\cad, with the folder
                // created first.
                if (!success)
                {
                    destFileName = Path.Combine(BIMHelper.DesignDirectory, "cad");
                    BIMHelper.CreateDirectory(destFileName);
                    destFileName = Path.Combine(destFileName, cadFile);

                    success = bimFile.Download(
                        null,
                        sourceRelPath,
                        destFileName,
                        ref errorMessage);

                    if (!success)
                    {
                        // Builds a list such as "a.dwg, b.dwg".
                        if (noFileBuilder.Length > 0)
                        {
                            noFileBuilder.Append(", ");
                        }

                        noFileBuilder.Append(cadFile);

                        string msg = string.Format("获取文件:{0} 失败，原因:{1}", cadFile, errorMessage);
                        // The log entry carries the error text from the second attempt.
                        Log.Write(msg);
                    }
                }
            }
            // OK is reported even when some files failed. Those failures appear only in the log
            // and, when shown, in the message.
            this.DialogResult = DialogResult.OK;

            if (!bimFile.BackgroundDownload)
            {
                string endMsg = "同步标准图完成";
                if (noFileBuilder.Length > 0)
                {
                    if (noFileBuilder.ToString().Contains(","))
                    {
                        endMsg = noFileBuilder + " 下载失败";
                    }
                    else
                    {
                        endMsg = noFileBuilder + " 下载失败";
                    }
                }

                BIMHelper.ShowMessage(endMsg);
            }

            // Closing here ends the dialog after the last item.
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            // Releases designer-created components only on explicit disposal.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. DoSynchro overwrites the Maximum and Value set here before any work
        /// starts.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmStandardSynchro));
            this.definitionTabControl = new System.Windows.Forms.TabControl();
            this.filterTabPage = new System.Windows.Forms.TabPage();
            this.filterListView = new System.Windows.Forms.ListView();
            this.ColumnFirst = new System.Windows.Forms.ColumnHeader();
            this.ColumnTwo = new System.Windows.Forms.ColumnHeader();
            this.ColumnLast = new System.Windows.Forms.ColumnHeader();
            this.CancelButton = new System.Windows.Forms.Button();
            this.Progress = new System.Windows.Forms.ProgressBar();
            this.LbStatus = new System.Windows.Forms.Label();
            this.definitionTabControl.SuspendLayout();
            this.filterTabPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // definitionTabControl
            // 
            this.definitionTabControl.Controls.Add(this.filterTabPage);
            this.definitionTabControl.ImeMode = System.Windows.Forms.ImeMode.On;
            this.definitionTabControl.Location = new System.Drawing.Point(4, 6);
            this.definitionTabControl.Margin = new System.Windows.Forms.Padding(4);
            this.definitionTabControl.Name = "definitionTabControl";
            this.definitionTabControl.SelectedIndex = 0;
            this.definitionTabControl.Size = new System.Drawing.Size(636, 430);
            this.definitionTabControl.TabIndex = 0;
            // 
            // filterTabPage
            // 
            this.filterTabPage.Controls.Add(this.filterListView);
            this.filterTabPage.ImeMode = System.Windows.Forms.ImeMode.On;
            this.filterTabPage.Location = new System.Drawing.Point(4, 28);
            this.filterTabPage.Margin = new System.Windows.Forms.Padding(4);
            this.filterTabPage.Name = "filterTabPage";
            this.filterTabPage.Padding = new System.Windows.Forms.Padding(4);
            this.filterTabPage.Size = new System.Drawing.Size(628, 398);
            this.filterTabPage.TabIndex = 1;
            this.filterTabPage.Text = "文件信息";
            this.filterTabPage.UseVisualStyleBackColor = true;
            // 
            // filterListView
            // 
            this.filterListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ColumnFirst,
            this.ColumnTwo,
            this.ColumnLast});
            this.filterListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.filterListView.FullRowSelect = true;
            this.filterListView.GridLines = true;
            this.filterListView.HideSelection = false;
            this.filterListView.ImeMode = System.Windows.Forms.ImeMode.On;
            this.filterListView.Location = new System.Drawing.Point(4, 4);
            this.filterListView.Margin = new System.Windows.Forms.Padding(4);
            this.filterListView.MultiSelect = false;
            this.filterListView.Name = "filterListView";
            this.filterListView.Size = new System.Drawing.Size(620, 390);
            this.filterListView.TabIndex = 1;
            this.filterListView.UseCompatibleStateImageBehavior = false;
            this.filterListView.View = System.Windows.Forms.View.Details;
            // 
            // ColumnFirst
            // 
            this.ColumnFirst.Text = "标准";
            this.ColumnFirst.Width = 130;
            // 
            // ColumnTwo
            // 
            this.ColumnTwo.Text = "路径";
            this.ColumnTwo.Width = 130;
            // 
            // ColumnLast
            // 
            this.ColumnLast.Text = "文件";
            this.ColumnLast.Width = 130;
            // 
            // CancelButton
            // 
            this.CancelButton.ImeMode = System.Windows.Forms.ImeMode.On;
            this.CancelButton.Location = new System.Drawing.Point(441, 464);
            this.CancelButton.Margin = new System.Windows.Forms.Padding(4);
            this.CancelButton.Name = "CancelButton";
            this.CancelButton.Size = new System.Drawing.Size(126, 36);
            this.CancelButton.TabIndex = 1;
            this.CancelButton.Text = "取 消";
            this.CancelButton.UseVisualStyleBackColor = true;
            this.CancelButton.Click += new System.EventHandler(this.OnCancelButtonClicked);
            // 
            // Progress
            // 
            this.Progress.ImeMode = System.Windows.Forms.ImeMode.On;
            this.Progress.Location = new System.Drawing.Point(20, 480);
            this.Progress.Margin = new System.Windows.Forms.Padding(4);
            this.Progress.Maximum = 7;
            this.Progress.Name = "Progress";
            this.Progress.Size = new System.Drawing.Size(309, 20);
            this.Progress.TabIndex = 2;
            this.Progress.Value = 1;
            // 
            // LbStatus
            // 
            this.LbStatus.AutoSize = true;
            this.LbStatus.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.LbStatus.ImeMode = System.Windows.Forms.ImeMode.On;
            this.LbStatus.Location = new System.Drawing.Point(22, 448);
            this.LbStatus.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.LbStatus.Name = "LbStatus";
            this.LbStatus.Size = new System.Drawing.Size(0, 18);
            this.LbStatus.TabIndex = 3;
            // 
            // FrmStandardSynchro
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(646, 519);
            this.Controls.Add(this.Progress);
            this.Controls.Add(this.CancelButton);
            this.Controls.Add(this.definitionTabControl);
            this.Controls.Add(this.LbStatus);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.ImeMode = System.Windows.Forms.ImeMode.On;
            this.Margin = new System.Windows.Forms.Padding(6);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmStandardSynchro";
            this.Padding = new System.Windows.Forms.Padding(4);
            this.Text = "标准图同步";
            this.definitionTabControl.ResumeLayout(false);
            this.filterTabPage.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
