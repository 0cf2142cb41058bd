/*
 * A WinForms user control that queries notification rows and shows them in a read-only grid under
 * a toolbar. The state filter comes from whichever of four drop-down menu items is checked:
 * SelectMenu stores that item's Name in _ModelType, and GetType maps it to a DSNotifyTypes value.
 * The keyword comes from the toolbar text box, which shows a greyed placeholder while empty;
 * GetKeyword turns that placeholder into null. LoadData combines both filters, fetches a DataTable
 * and binds its default view to the grid. It runs when a menu item is clicked or Enter is pressed
 * in the box; the constructor itself loads nothing. QueryRecord opens either a workflow item or a
 * data form for one row, depending on the row's item type and id.
 */
using System;
using System.Data;
using System.Windows.Forms;

using SYNEVAN.FenraDex;

namespace SYNEVAN.FenraDex.Forms {
    /// <summary>
    /// Panel that lists notifications in a grid, filtered by the drop-down menu choice and an
    /// optional keyword from the toolbar search box.
    /// </summary>
    public class EZDSNotifyPanel : UserControl {
        public const string IMNotifyRecordDataId = "cad232ea-30d5-4648-b6b7-a9c550a1666f";

        private string SearchString;
        private string SearchKeyword;
        /// <summary>
        /// Holds a menu item Name, not a type name. SelectMenu writes it and LoadData reads it
        /// through GetType.
        /// </summary>
        private string _ModelType;
        private System.ComponentModel.IContainer components;
        private ToolStrip toolStrip1;
        private ToolStripTextBox txtSearch;
        private ToolStripButton btnSearch;
        private ToolStripDropDownButton dropDownReceive;
        private ToolStripMenuItem menuUnHandleItem;
        private ToolStripMenuItem menuHandledItem;
        private ToolStripMenuItem menuSentItem;
        private ToolStripMenuItem menuNotSentItem;
        private DataGridView dgMain;
        private DataGridViewTextBoxColumn DataCreator;
        private DataGridViewTextBoxColumn DataAddedDate;
        private DataGridViewTextBoxColumn DataMessage;
        private DataGridViewTextBoxColumn DataWorkItemTitle;

        public EZDSNotifyPanel() {
            // The placeholder text doubles as the "no keyword" marker: the Enter, Leave and
            // GetKeyword handlers all compare the trimmed box text against this value.
            SearchString = "输入要查询的关键字";
            SearchKeyword = null;
            components = null;
            InitializeComponent();
            // Must run after InitializeComponent so the menu items exist; it sets _ModelType
            // before any LoadData call reads it.
            SelectMenu(this.menuUnHandleItem);
            // Runs after InitializeComponent, because dgMain and its columns are only created
            // there.
            BIMHelper.InitDataGridView(this.dgMain);
        }

        /// <summary>
        /// Keeps exactly one drop-down item checked and stores that item's Name in _ModelType,
        /// which GetType maps to a notify state. Renaming a menu item changes that mapping.
        /// </summary>
        void SelectMenu(ToolStripMenuItem item) {
            // The loop variable is typed, so each item is cast. Any drop-down entry that is not a
            // ToolStripMenuItem, such as a separator, would make this throw InvalidCastException.
            foreach (ToolStripMenuItem i in this.dropDownReceive.DropDownItems) {
                i.Checked = false;
            }
            _ModelType = item.Name;
            // The button caption follows the chosen item. For example, choosing menuSentItem shows
            // its Text in place of the designer's initial caption.
            this.dropDownReceive.Text = item.Text;
            item.Checked = true;
        }

        void txtSearch_Enter(object sender, EventArgs e) {
            // Clears the box only while it shows the placeholder, so text the user typed survives
            // refocusing.
            if (txtSearch.Text.Trim() == SearchString) {
                txtSearch.Text = string.Empty;
                txtSearch.ForeColor = System.Drawing.SystemColors.WindowText;
            }
        }

        void txtSearch_Leave(object sender, EventArgs e) {
            // Whitespace-only input counts as empty and is replaced by the placeholder, which is
            // then greyed.
            if (txtSearch.Text.Trim() == string.Empty) {
                txtSearch.Text = SearchString;
            }
            if (txtSearch.Text.Trim() == SearchString) {
                txtSearch.ForeColor = System.Drawing.Color.Gray;
            }
        }

        /// <summary>
        /// Returns null when the box holds only the placeholder, so a search never runs for the
        /// hint text itself. Otherwise it returns the trimmed text.
        /// </summary>
        string GetKeyword() {
            // Also caches the result in SearchKeyword as a side effect; no other code shown reads
            // that field.
            SearchKeyword = txtSearch.Text.Trim();
            if (SearchKeyword == SearchString) {
                SearchKeyword = null;
            }
            return SearchKeyword;
        }

        void txtSearch_KeyDown(object sender, KeyEventArgs e) {
            // Only Enter triggers a query; every other key just edits the box.
            if (e.KeyCode == Keys.Enter) {
                this.LoadData();
            }
        }

        /// <summary>
        /// Keys are menu item Names as stored by SelectMenu. Any other value, including null, falls
        /// back to Approving.
        /// </summary>
        int GetType(string modelType) {
            // Example: the stored Name "menuHandledItem" yields (int)DSNotifyTypes.Approved. A
            // misspelled Name would silently fall to the default branch and show Approving rows.
            switch (modelType) {
                case "menuSentItem":
                    return (int)DSNotifyTypes.Sent;
                case "menuNotSentItem":
                    return (int)DSNotifyTypes.NotSent;
                case "menuHandledItem":
                    return (int)DSNotifyTypes.Approved;
                case "menuUnHandleItem":
                    return (int)DSNotifyTypes.Approving;
                default:
                    return (int)DSNotifyTypes.Approving;
            }
        }

        public void LoadData() {
            try {
                // Forces a synchronous repaint of the control before the query call runs.
                this.Refresh();
                // Order matters here: the state comes from the last menu selection, and the
                // keyword is read fresh from the box on every load.
                int state = GetType(_ModelType);
                DataTable table = DataUtility.GetDSNotifyData(state, GetKeyword());
                // The grid is rebound whenever a table comes back, so a query with no rows
                // empties it; a null table leaves the current DataSource in place.
                if (table != null) {
                    this.dgMain.DataSource = table.DefaultView;
                }
            }
            catch (Exception ex) {
                // Failures are only logged, so the panel stays usable after a failed query.
                Log.Write(ex);
            }
        }

        void QueryRecord(DataRow row) {
            // Always true here, so workflow items are opened read-only.
            bool OpenReadOnly = true;
            string itemType = DataUtility.GetValue(row, "DataWorkItemType");
            string dataId = DataUtility.GetValue(row, "DataWorkItemId");
            // Data notifications open nothing from here.
            if (itemType == EZDSTypes.DataNotification) {
                #region 点投缺资料审核通知
                return;
                #endregion
            }
            // A non-empty work item id wins over the DataRecord branch below. Any row type other
            // than DataNotification that carries an id opens as a workflow item.
            if (!string.IsNullOrEmpty(dataId)) {
                #region 流程消息
                // Convert.ToInt32 throws on a non-numeric id.
                int recordId = Convert.ToInt32(dataId);
                string worlItemName = FlowService.GetWorkItemName(recordId);
                // The completion callback is empty, so nothing on this panel is refreshed after
                // the item closes.
                FlowService.OpenWorkflowItem(worlItemName, recordId, OpenReadOnly, false, delegate(object obj, EventArgs e) {
                });
                #endregion
            }
            else if (itemType == EZDSTypes.DataRecord) {
                string dataFile = DataUtility.GetValue(row, "DataFile");
                string dataPath = DataUtility.GetValue(row, "DataPath");
                string dataMemo = DataUtility.GetValue(row, "DataMemo");
                // True only when DataType exactly equals this fixed label; any other value, or an
                // empty cell, gives false.
                bool isCert = DataUtility.GetValue(row, "DataType") == "文件记录";
                // A memo takes precedence over a path; a row with neither opens nothing.
                if (!string.IsNullOrEmpty(dataMemo)) {
                    #region 文件记录
                    // The memo path goes to OpenDataForm, while the folder path below goes to
                    // OpenDataForm2. Both get the same file, type and isCert values.
                    DataService.OpenDataForm(dataFile, itemType, dataMemo, isCert, null, delegate(object obj, EventArgs e) {
                    });
                    #endregion
                }
                else if (!string.IsNullOrEmpty(dataPath)) {
                    #region 文件夹记录
                    DataService.OpenDataForm2(dataFile, itemType, dataPath, isCert, null, delegate(object obj, EventArgs e) {
                    });
                    #endregion
                }
            }
        }

        private void button1_Click(object sender, EventArgs e) {

        }

        /// <summary>
        /// Only the four drop-down items are wired to this handler, so sender is always a
        /// ToolStripMenuItem.
        /// </summary>
        private void dropDownMenu_Click(object sender, EventArgs e) {
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            SelectMenu(item);
            this.LoadData();
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary>
        /// Besides layout, this wires all four menu items to dropDownMenu_Click and the text box to
        /// its Enter, Leave and KeyDown handlers. The box's initial Text and grey colour match
        /// SearchString, so the placeholder logic holds before the first focus; that literal
        /// appears twice and the two copies must stay equal. Grid columns bind through
        /// DataPropertyName to the DataCreator, DataAddedDate, DataMessage and DataWorkItemTitle
        /// columns of the returned table. Renaming those columns in the query leaves the grid cells
        /// empty.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EZDSNotifyPanel));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.dropDownReceive = new System.Windows.Forms.ToolStripDropDownButton();
            this.menuUnHandleItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuHandledItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuSentItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuNotSentItem = new System.Windows.Forms.ToolStripMenuItem();
            this.txtSearch = new System.Windows.Forms.ToolStripTextBox();
            this.btnSearch = new System.Windows.Forms.ToolStripButton();
            this.dgMain = new System.Windows.Forms.DataGridView();
            this.DataCreator = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DataAddedDate = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DataMessage = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DataWorkItemTitle = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.toolStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgMain)).BeginInit();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.dropDownReceive,
            this.txtSearch,
            this.btnSearch});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Padding = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.toolStrip1.Size = new System.Drawing.Size(389, 33);
            this.toolStrip1.TabIndex = 4;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // dropDownReceive
            // 
            this.dropDownReceive.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.dropDownReceive.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuUnHandleItem,
            this.menuHandledItem,
            this.menuSentItem,
            this.menuNotSentItem});
            this.dropDownReceive.ImageTransparentColor = System.Drawing.Color.White;
            this.dropDownReceive.Name = "dropDownReceive";
            this.dropDownReceive.Size = new System.Drawing.Size(64, 28);
            this.dropDownReceive.Text = "未处理";
            // 
            // menuUnHandleItem
            // 
            this.menuUnHandleItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.menuUnHandleItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.menuUnHandleItem.ImageTransparentColor = System.Drawing.Color.White;
            this.menuUnHandleItem.Name = "menuUnHandleItem";
            this.menuUnHandleItem.Size = new System.Drawing.Size(183, 34);
            this.menuUnHandleItem.Text = "显示未处理";
            this.menuUnHandleItem.Click += new EventHandler(dropDownMenu_Click);
            // 
            // menuHandledItem
            // 
            this.menuHandledItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.menuHandledItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.menuHandledItem.ImageTransparentColor = System.Drawing.Color.White;
            this.menuHandledItem.Name = "menuHandledItem";
            this.menuHandledItem.Size = new System.Drawing.Size(183, 34);
            this.menuHandledItem.Text = "显示已处理";
            this.menuHandledItem.Click += new EventHandler(dropDownMenu_Click);
            // 
            // menuSentItem
            // 
            this.menuSentItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.menuSentItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.menuSentItem.ImageTransparentColor = System.Drawing.Color.White;
            this.menuSentItem.Name = "menuSentItem";
            this.menuSentItem.Size = new System.Drawing.Size(183, 34);
            this.menuSentItem.Text = "显示已发送";
            this.menuSentItem.Click += new EventHandler(dropDownMenu_Click);
            // 
            // menuNotSentItem
            // 
            this.menuNotSentItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.menuNotSentItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.menuNotSentItem.ImageTransparentColor = System.Drawing.Color.White;
            this.menuNotSentItem.Name = "menuNotSentItem";
            this.menuNotSentItem.Size = new System.Drawing.Size(183, 34);
            this.menuNotSentItem.Text = "显示未发送";
            this.menuNotSentItem.Click += new EventHandler(dropDownMenu_Click);
            // 
            // txtSearch
            // 
            this.txtSearch.Font = new System.Drawing.Font("宋体", 9F);
            this.txtSearch.ForeColor = System.Drawing.Color.Gray;
            this.txtSearch.Name = "txtSearch";
            this.txtSearch.Size = new System.Drawing.Size(150, 33);
            this.txtSearch.Text = "输入要查询的关键字";
            this.txtSearch.ToolTipText = "输入要查询的关键字";
            this.txtSearch.Enter += new System.EventHandler(this.txtSearch_Enter);
            this.txtSearch.Leave += new System.EventHandler(this.txtSearch_Leave);
            this.txtSearch.KeyDown += new KeyEventHandler(txtSearch_KeyDown);
            // 
            // btnSearch
            // 
            this.btnSearch.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnSearch.Image = ((System.Drawing.Image)(resources.GetObject("btnSearch.Image")));
            this.btnSearch.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSearch.Name = "btnSearch";
            this.btnSearch.Size = new System.Drawing.Size(50, 28);
            this.btnSearch.Text = "查询";
            this.btnSearch.Click += new System.EventHandler(this.button1_Click);
            // 
            // dgMain
            // 
            this.dgMain.AllowUserToAddRows = false;
            this.dgMain.AllowUserToDeleteRows = false;
            dataGridViewCellStyle.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            dataGridViewCellStyle.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dgMain.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle;
            this.dgMain.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgMain.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.DataCreator,
            this.DataAddedDate,
            this.DataMessage,
            this.DataWorkItemTitle});
            this.dgMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgMain.Location = new System.Drawing.Point(0, 33);
            this.dgMain.Name = "dgMain";
            this.dgMain.ReadOnly = true;
            this.dgMain.RowHeadersWidth = 20;
            this.dgMain.RowTemplate.Height = 30;
            this.dgMain.Size = new System.Drawing.Size(389, 509);
            this.dgMain.TabIndex = 5;
            // 
            // DataCreator
            // 
            this.DataCreator.DataPropertyName = "DataCreator";
            this.DataCreator.HeaderText = "Created By";
            this.DataCreator.MinimumWidth = 80;
            this.DataCreator.Name = "DataCreator";
            this.DataCreator.ReadOnly = true;
            this.DataCreator.Width = 120;
            // 
            // DataAddedDate
            // 
            this.DataAddedDate.DataPropertyName = "DataAddedDate";
            this.DataAddedDate.HeaderText = "Created Date";
            this.DataAddedDate.MinimumWidth = 110;
            this.DataAddedDate.Name = "DataAddedDate";
            this.DataAddedDate.ReadOnly = true;
            this.DataAddedDate.Width = 160;
            // 
            // DataMessage
            // 
            this.DataMessage.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.DataMessage.DataPropertyName = "DataMessage";
            this.DataMessage.HeaderText = "Data Message";
            this.DataMessage.MinimumWidth = 280;
            this.DataMessage.Name = "DataMessage";
            this.DataMessage.ReadOnly = true;
            // 
            // DataWorkItemTitle
            // 
            this.DataWorkItemTitle.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.DataWorkItemTitle.DataPropertyName = "DataWorkItemTitle";
            dataGridViewCellStyle3.ForeColor = System.Drawing.Color.Black;
            this.DataWorkItemTitle.DefaultCellStyle = dataGridViewCellStyle3;
            this.DataWorkItemTitle.HeaderText = "Work Item";
            this.DataWorkItemTitle.MinimumWidth = 100;
            this.DataWorkItemTitle.Name = "DataWorkItemTitle";
            this.DataWorkItemTitle.ReadOnly = true;
            this.DataWorkItemTitle.Width = 220;
            // 
            // EZDSNotifyPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dgMain);
            this.Controls.Add(this.toolStrip1);
            this.Name = "EZDSNotifyPanel";
            this.Size = new System.Drawing.Size(389, 542);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgMain)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }

}
