/*
 * Shows the review opinions recorded for one drawing record and workflow step, and lets users add,
 * edit and save them. OnLoad reads the workflow process row, opens the drawing record to get its
 * key, loads the matching opinions, lowercases their column names and binds them to the grid and
 * two text boxes through one BindingSource. The grid's SelectionChanged handler then decides, for
 * each selected row, which editors and whether the Save button are unlocked. Add appends a pending
 * row stamped with the same key and step, Save commits edits and writes the whole opinion set, and
 * double-clicking a row raises LocateToOpinion with the row's element handle.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 审查工作流文件窗体
    /// </summary>
    public class FrmCheckWfFile : BaseForm
    {
        /// <summary>
        /// Element handle of the last double-clicked opinion, read by LocateToOpinion listeners
        /// through CurrentHandle.
        /// </summary>
        private long _ElementHandle;
        private string _OpinionTable;
        private TreeNode _CurrentFileNode;
        private DataRow _FileInfo;
        private DataRow _CurrentStepRow;
        /// <summary>
        /// Workflow step whose opinions are shown; it is used in the load filter and stamped on new
        /// rows.
        /// </summary>
        private int _StepID;
        /// <summary>
        /// Opinion rows for this record and step; the grid, both text boxes, Add and Save all share
        /// its first table.
        /// </summary>
        private DataSet _OpinionTableDS;
        private string _MasterKeyColumn;
        private string _AuditResultColumn;
        private string _AuditDescriptionColumn;
        private string _AuditStatusColumn;
        private string _AuditionColumnName;
        private string _AuditUserColumn;
        /// <summary>
        /// Key of the drawing record, kept as an object so it can be written back unchanged into
        /// new opinion rows.
        /// </summary>
        private object _HandleID;
        private const string HANDLE_NAME = "Handle";
        /// <summary>
        /// Workflow process info; its first row supplies the table names in OnLoad and the step's
        /// current user in the selection handler.
        /// </summary>
        private DataSet _ProcessInfo;
        private IContainer _Components;
        private Panel buttonPanel;
        private DevExpress.XtraEditors.GroupControl GroupOpinions;
        private Panel buttonSplitContainer;
        private GroupBox CheckResult;
        private GroupBox OpinionDescription;
        private TextBox AuditDescriptionControl;
        private TextBox AuditResultControl;
        private Button CloseActionButton;
        private Button SaveOpinionButton;
        private Button AddOpinionButton;
        private DataGridView ViewOfOpinion;
        private DataGridViewTextBoxColumn CInCheckPoint;
        private DataGridViewTextBoxColumn CInAudit;
        private DataGridViewCheckBoxColumn AuditionColumn;
        private DataGridViewCheckBoxColumn CIsCombine;
        private DataGridViewTextBoxColumn CCoordinate;

        /// <summary>
        /// 定位事件
        /// </summary>
        public event EventHandler LocateToOpinion;

        /// <summary>
        /// Valid only after a double-click on a row with a numeric element id; until then it is
        /// zero.
        /// </summary>
        public long CurrentHandle
        {
            get
            {
                return _ElementHandle;
            }
        }

        public TreeNode FileNode
        {
            get
            {
                return _CurrentFileNode;
            }
        }

        /// <summary>
        /// OnLoad reads _FileInfo, _OpinionTable and _StepID, so they must hold values before the
        /// form is shown.
        /// </summary>
        protected override void OnLoad(EventArgs ex)
        {
            base.OnLoad(ex);

            _MasterKeyColumn = Consts.HANDLE;       //图形句柄字段
            _AuditUserColumn = Consts.AUTHORIZE_USER_ID;
            _AuditResultColumn = Consts.AUDIT_RESULT;
            _AuditStatusColumn = Consts.USER_ID;
            _AuditionColumnName = Consts.ID_OPINION;
            _AuditDescriptionColumn = Consts.AUDIT_DESCRIPTION;

            // Without the handle column there is no way to filter opinions, so loading stops.
            if (string.IsNullOrEmpty(_MasterKeyColumn))
            {
                BIMHelper.ShowMessage(string.Format("文件 : {0} 未进行工作流配置！", _OpinionTable));
                return;
            }

            string ret_msg = null;
            // Convert.ToInt32 throws if the workflow id is DBNull or not numeric, and loading
            // stops there.
            int wf_pid = Convert.ToInt32(_FileInfo[Consts.WORKFLOW_ID]);
            _ProcessInfo = DataUtility.GetWorkflowProcessInfo(wf_pid, ref ret_msg);

            // Only the first process-info row is used. An empty result throws here.
            string table = _ProcessInfo.Tables[0].Rows[0]["table_name"].ToString();
            string dbName = _ProcessInfo.Tables[0].Rows[0]["db_name"].ToString();

            string tableName = DataService.GetTableName(table);   //图形文件记录表名
            string parKey = DataService.GetPrimaryKey(table);    //图形文件记录主键字段名
            DataSet rootDs = DataService.OpenDataEntity2(table, dbName);
            // The drawing record's key is taken from the first row of the opened entity. It
            // filters the opinions and is stamped on new ones.
            _HandleID = rootDs.Tables[0].Rows[0][parKey];    //图形文件记录主键ID

            // For a record key of 42 and step 3 the filter reads "<handle column>=42 AND <step
            // column>=3"; the key is inserted without quotes.
            string sql = string.Format("{0}={1} AND {2}={3}", _MasterKeyColumn, _HandleID, Consts.STEP_ID, _StepID);
            _OpinionTableDS = DataService.OpenDataView(_OpinionTable, sql);

            // The opinion-group column is added here when the table lacks it, because the
            // selection handler and new rows both read it. A column added by this guard also gets
            // lowercased by the loop below.
            if (!_OpinionTableDS.Tables[0].Columns.Contains(Consts.OPINION_GROUP))
            {
                _OpinionTableDS.Tables[0].Columns.Add(Consts.OPINION_GROUP);
            }

            // This handler is attached before DataSource is set. Binding the grid then raises
            // SelectionChanged, so the editors get their read-only state for the first row
            // straight away.
            ViewOfOpinion.SelectionChanged += ViewOfOpinion_SelectionChanged;

            //统一设置成小写字母
            foreach (DataColumn clmn in _OpinionTableDS.Tables[0].Columns)
            {
                // The grid columns bind to lowercase names such as "check_point", "audition" and
                // "element_id". This renaming must run before the binding source is created so
                // that those names match the table columns.
                clmn.ColumnName = clmn.ColumnName.ToLower();
            }
            // create binding source
            BindingSource bs = new BindingSource();
            bs.DataSource = _OpinionTableDS.Tables[0].DefaultView;
            this.ViewOfOpinion.DataSource = bs;

            //绑定
            this.AuditResultControl.DataBindings.Add("Text", bs, _AuditResultColumn, false, DataSourceUpdateMode.OnPropertyChanged);
            // Both text boxes follow the BindingSource position, so they always show the row
            // selected in the grid.
            this.AuditDescriptionControl.DataBindings.Add("Text", bs, _AuditDescriptionColumn, false, DataSourceUpdateMode.OnPropertyChanged);
        }

        /// <summary>
        /// Runs on every selection change, including the one raised when the grid is first bound in
        /// OnLoad.
        /// </summary>
        private void ViewOfOpinion_SelectionChanged(object sender, EventArgs e)
        {
            string user = WebService.s_UserID;
            // The editors and Save start out locked on every selection change. Each early return
            // below therefore leaves the row read-only.
            this.AuditResultControl.ReadOnly = true;
            this.AuditDescriptionControl.ReadOnly = true;
            this.SaveOpinionButton.Enabled = false;

            int count = this.ViewOfOpinion.SelectedRows.Count;
            if (count < 1)
            {
                return;
            }

            // The grid is bound to a DataView through the BindingSource, so each bound item is a
            // DataRowView.
            DataRowView drv = this.ViewOfOpinion.SelectedRows[0].DataBoundItem as DataRowView;

            // The step's current user comes from the process row loaded in OnLoad; the handler is
            // attached only after that load.
            string userId = this._ProcessInfo.Tables[0].Rows[0][Consts.CURRENT_USER_ID].ToString();
            if (!string.IsNullOrEmpty(_AuditStatusColumn))
            {
                this.AuditionColumn.ReadOnly = userId != user;
            }

            // When this block runs, the per-row owner check replaces the AuditionColumn setting
            // made just above. Only the opinion's author can edit its result, description and
            // audition flag.
            if (!string.IsNullOrEmpty(_AuditionColumnName))
            {
                string ownerId = drv[_AuditUserColumn].ToString();
                bool ro = ownerId != user;

                this.AuditionColumn.ReadOnly = ro;
                this.AuditResultControl.ReadOnly = ro;
                this.AuditDescriptionControl.ReadOnly = ro;
            }

            // Single quotes are doubled so the user id is read as a DataTable.Select string
            // literal. A null user is matched as an empty string.
            DataRow[] rows = drv.Row.Table.Select(string.Format("{0}='{1}'", _AuditUserColumn, (user ?? string.Empty).Replace("'", "''")));
            // Save is enabled for the step's current user, or for anyone who owns at least one
            // opinion in this table, not only the selected one.
            if (userId == user || rows.Length > 0)
            {
                this.SaveOpinionButton.Enabled = true;
            }

            // The group title shows whether the selected opinion is combined. An empty group value
            // counts as not combined.
            if (_OpinionTableDS.Tables[0].Columns.Contains(Consts.OPINION_GROUP))
            {
                // The lookup still finds the column after OnLoad's lowercasing, because DataTable
                // column name lookup falls back to a case-insensitive match.
                string group = drv[Consts.OPINION_GROUP].ToString();
                ((Control)this.GroupOpinions).Text = string.IsNullOrEmpty(group) ? Consts.TEXT_OPINION_NO_COMBINATION : Consts.TEXT_OPINION_COMBINATION;
            }
        }

        /// <summary>
        /// Locates the selected opinion's element in the caller; rows without an element id column
        /// or value do nothing.
        /// </summary>
        private void ViewOfOpinion_DoubleClick(object sender, EventArgs e)
        {
            int count = this.ViewOfOpinion.SelectedRows.Count;
            if (count < 1)
            {
                return;
            }

            DataRowView drv = this.ViewOfOpinion.SelectedRows[0].DataBoundItem as DataRowView;

            if (!drv.Row.Table.Columns.Contains(Consts.ELEMENT_ID))
            {
                return;
            }

            // Convert.ToInt64 turns a value such as "12345" into 12345 and throws on text that is
            // not a whole number.
            string s = drv[Consts.ELEMENT_ID].ToString();

            if (string.IsNullOrEmpty(s))
            {
                return;
            }

            // The stored handle is exposed through CurrentHandle, so it must be set before
            // LocateToOpinion is raised.
            _ElementHandle = Convert.ToInt64(s);
            // Listeners are expected to read CurrentHandle and FileNode from the sender.
            if (LocateToOpinion != null)
            {
                LocateToOpinion(this, e);  //激发此父窗体事件
            }
        }

        /// <summary>
        /// Builds a template row from the service, fills in the record, user and step, and appends
        /// it to the shared table as a pending insert.
        /// </summary>
        private void AddOpinionButton_Click(object sender, EventArgs e)
        {
            string ret_msg = null;
            // The returned set must hold at least one row; its first row is the template.
            DataSet dsRow = DataService.CreateDataViewRow(_OpinionTable, false, out ret_msg);
            DataRow drRow = dsRow.Tables[0].Rows[0];

            // The template may lack the group column that the opinion table gained in OnLoad, and
            // it is written below.
            if (!drRow.Table.Columns.Contains(Consts.OPINION_GROUP))
            {
                drRow.Table.Columns.Add(Consts.OPINION_GROUP);
            }

            // The new row is keyed to the same drawing record and step used in the load filter, so
            // it belongs to this view after reloading.
            drRow[_MasterKeyColumn] = _HandleID;
            drRow[_AuditUserColumn] = WebService.s_UserID;
            drRow[Consts.USER_NAME] = WebService.s_UserName;
            drRow[Consts.STEP_ID] = _StepID;
            // Group, status and audition start at 0; the audition check box column maps "0" to
            // unchecked.
            drRow[Consts.OPINION_GROUP] = 0;
            drRow[_AuditStatusColumn] = 0;
            drRow[_AuditionColumnName] = 0;

            //增加至工作流文件审批意见条目集合
            _OpinionTableDS.Tables[0].ImportRow(drRow);
            // ImportRow appends a copy, so the row to mark is the table's last row, not drRow
            // itself.
            int count = _OpinionTableDS.Tables[0].Rows.Count;
            DataRow dr = _OpinionTableDS.Tables[0].Rows[count - 1];   //新增记录行
            // SetAdded only works on an Unchanged row. AcceptChanges comes first so the row ends
            // up Added and UpdateDataView inserts it.
            dr.AcceptChanges();
            dr.SetAdded();

            // This assumes the default view is unsorted, so the new row appears last in the grid.
            this.ViewOfOpinion.Rows[this.ViewOfOpinion.RowCount - 1].Selected = true;

            //当前记录行允许修改
            this.AuditResultControl.ReadOnly = false;
            // Unlocks the editors for the new row even if the selection handler locked them while
            // the row was being selected.
            this.AuditDescriptionControl.ReadOnly = false;
        }

        /// <summary>
        /// Writes every pending insert and edit in the opinion set, not only the selected row.
        /// </summary>
        private void SaveOpinionButton_Click(object sender, EventArgs e)
        {
            string ret_msg = null;
            
            // Nothing is saved while no row is selected, even if rows are pending.
            if (this.ViewOfOpinion.SelectedRows.Count > 0)
            {
                BindingSource bs = this.ViewOfOpinion.DataSource as BindingSource;
                // Pending edits in the bound text boxes and grid cells are committed to the
                // DataRow first. Otherwise the last typed value would not be saved.
                bs.EndEdit();
                this.ViewOfOpinion.EndEdit();

                // The whole dataset is passed, so rows added or edited earlier in this session are
                // written together.
                bool ret = DataService.UpdateDataView(_OpinionTable, _OpinionTableDS, out ret_msg);
                if (ret)
                {
                    // Changes are accepted only on success. After a failure the rows keep their
                    // Added or Modified state and the next Save retries them.
                    _OpinionTableDS.AcceptChanges();

                    BIMHelper.ShowMessage("评审意见保存成功！");
                }
                else
                {
                    BIMHelper.ShowMessage("保存失败！消息: " + ret_msg);
                }
            }
        }

        private void OnCloseAction(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Disposes the component container before the base form releases its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (_Components != null))
            {
                _Components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Only builds the controls; the opinion data is loaded later in OnLoad.
        /// </summary>
        public FrmCheckWfFile()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The grid columns bind by lowercase DataPropertyName, and the two check box columns store
        /// "1" and "0" as their true and false values.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmCheckWfFile));
            this.buttonPanel = new System.Windows.Forms.Panel();
            this.CloseActionButton = new System.Windows.Forms.Button();
            this.SaveOpinionButton = new System.Windows.Forms.Button();
            this.AddOpinionButton = new System.Windows.Forms.Button();
            this.GroupOpinions = new DevExpress.XtraEditors.GroupControl();
            this.ViewOfOpinion = new System.Windows.Forms.DataGridView();
            this.CInCheckPoint = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CInAudit = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.AuditionColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.CIsCombine = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.CCoordinate = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.buttonSplitContainer = new System.Windows.Forms.Panel();
            this.OpinionDescription = new System.Windows.Forms.GroupBox();
            this.AuditDescriptionControl = new System.Windows.Forms.TextBox();
            this.CheckResult = new System.Windows.Forms.GroupBox();
            this.AuditResultControl = new System.Windows.Forms.TextBox();
            this.buttonPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.GroupOpinions)).BeginInit();
            this.GroupOpinions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ViewOfOpinion)).BeginInit();
            this.buttonSplitContainer.SuspendLayout();
            this.OpinionDescription.SuspendLayout();
            this.CheckResult.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonPanel
            // 
            this.buttonPanel.Controls.Add(this.CloseActionButton);
            this.buttonPanel.Controls.Add(this.SaveOpinionButton);
            this.buttonPanel.Controls.Add(this.AddOpinionButton);
            this.buttonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.buttonPanel.ImeMode = System.Windows.Forms.ImeMode.On;
            this.buttonPanel.Location = new System.Drawing.Point(4, 590);
            this.buttonPanel.Margin = new System.Windows.Forms.Padding(4);
            this.buttonPanel.Name = "buttonPanel";
            this.buttonPanel.Size = new System.Drawing.Size(960, 81);
            this.buttonPanel.TabIndex = 0;
            // 
            // CloseActionButton
            // 
            this.CloseActionButton.ImeMode = System.Windows.Forms.ImeMode.On;
            this.CloseActionButton.Location = new System.Drawing.Point(592, 22);
            this.CloseActionButton.Margin = new System.Windows.Forms.Padding(4);
            this.CloseActionButton.Name = "CloseActionButton";
            this.CloseActionButton.Size = new System.Drawing.Size(112, 39);
            this.CloseActionButton.TabIndex = 0;
            this.CloseActionButton.Text = "关闭";
            this.CloseActionButton.UseVisualStyleBackColor = true;
            this.CloseActionButton.Click += new System.EventHandler(this.OnCloseAction);
            // 
            // SaveOpinionButton
            // 
            this.SaveOpinionButton.ImeMode = System.Windows.Forms.ImeMode.On;
            this.SaveOpinionButton.Location = new System.Drawing.Point(429, 22);
            this.SaveOpinionButton.Margin = new System.Windows.Forms.Padding(4);
            this.SaveOpinionButton.Name = "SaveOpinionButton";
            this.SaveOpinionButton.Size = new System.Drawing.Size(112, 39);
            this.SaveOpinionButton.TabIndex = 0;
            this.SaveOpinionButton.Text = "保存";
            this.SaveOpinionButton.UseVisualStyleBackColor = true;
            this.SaveOpinionButton.Click += new System.EventHandler(this.SaveOpinionButton_Click);
            // 
            // AddOpinionButton
            // 
            this.AddOpinionButton.ImeMode = System.Windows.Forms.ImeMode.On;
            this.AddOpinionButton.Location = new System.Drawing.Point(266, 22);
            this.AddOpinionButton.Margin = new System.Windows.Forms.Padding(4);
            this.AddOpinionButton.Name = "AddOpinionButton";
            this.AddOpinionButton.Size = new System.Drawing.Size(112, 39);
            this.AddOpinionButton.TabIndex = 0;
            this.AddOpinionButton.Text = "新增";
            this.AddOpinionButton.UseVisualStyleBackColor = true;
            this.AddOpinionButton.Click += new System.EventHandler(this.AddOpinionButton_Click);
            // 
            // GroupOpinions
            // 
            this.GroupOpinions.Controls.Add(this.ViewOfOpinion);
            this.GroupOpinions.Controls.Add(this.buttonSplitContainer);
            this.GroupOpinions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.GroupOpinions.ImeMode = System.Windows.Forms.ImeMode.On;
            this.GroupOpinions.Location = new System.Drawing.Point(4, 4);
            this.GroupOpinions.Margin = new System.Windows.Forms.Padding(4);
            this.GroupOpinions.Name = "GroupOpinions";
            this.GroupOpinions.Size = new System.Drawing.Size(960, 586);
            this.GroupOpinions.TabIndex = 3;
            this.GroupOpinions.Text = "审查意见";
            // 
            // ViewOfOpinion
            // 
            this.ViewOfOpinion.AllowUserToAddRows = false;
            this.ViewOfOpinion.AllowUserToDeleteRows = false;
            this.ViewOfOpinion.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.ViewOfOpinion.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.ViewOfOpinion.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.CInCheckPoint,
            this.CInAudit,
            this.AuditionColumn,
            this.CIsCombine,
            this.CCoordinate});
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.ViewOfOpinion.DefaultCellStyle = dataGridViewCellStyle2;
            this.ViewOfOpinion.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ViewOfOpinion.Location = new System.Drawing.Point(2, 26);
            this.ViewOfOpinion.Margin = new System.Windows.Forms.Padding(4);
            this.ViewOfOpinion.MultiSelect = false;
            this.ViewOfOpinion.Name = "ViewOfOpinion";
            this.ViewOfOpinion.RowHeadersWidth = 20;
            this.ViewOfOpinion.RowTemplate.Height = 34;
            this.ViewOfOpinion.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.ViewOfOpinion.Size = new System.Drawing.Size(956, 287);
            this.ViewOfOpinion.TabIndex = 5;
            this.ViewOfOpinion.DoubleClick += new System.EventHandler(this.ViewOfOpinion_DoubleClick);
            // 
            // CInCheckPoint
            // 
            this.CInCheckPoint.DataPropertyName = "check_point";
            this.CInCheckPoint.HeaderText = "审查条款";
            this.CInCheckPoint.MinimumWidth = 8;
            this.CInCheckPoint.Name = "CInCheckPoint";
            this.CInCheckPoint.ReadOnly = true;
            this.CInCheckPoint.Width = 150;
            // 
            // CInAudit
            // 
            this.CInAudit.DataPropertyName = "audit_indication";
            this.CInAudit.HeaderText = "审查内容";
            this.CInAudit.MinimumWidth = 8;
            this.CInAudit.Name = "CInAudit";
            this.CInAudit.ReadOnly = true;
            this.CInAudit.Width = 150;
            // 
            // AuditionColumn
            // 
            this.AuditionColumn.DataPropertyName = "audition";
            this.AuditionColumn.FalseValue = "0";
            this.AuditionColumn.HeaderText = "审查结论";
            this.AuditionColumn.MinimumWidth = 8;
            this.AuditionColumn.Name = "AuditionColumn";
            this.AuditionColumn.TrueValue = "1";
            this.AuditionColumn.Width = 150;
            // 
            // CIsCombine
            // 
            this.CIsCombine.DataPropertyName = "is_combine";
            this.CIsCombine.FalseValue = "0";
            this.CIsCombine.HeaderText = "已整备";
            this.CIsCombine.MinimumWidth = 8;
            this.CIsCombine.Name = "CIsCombine";
            this.CIsCombine.TrueValue = "1";
            this.CIsCombine.Width = 150;
            // 
            // CCoordinate
            // 
            this.CCoordinate.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.CCoordinate.DataPropertyName = "element_id";
            this.CCoordinate.HeaderText = "构件坐标";
            this.CCoordinate.MinimumWidth = 8;
            this.CCoordinate.Name = "CCoordinate";
            this.CCoordinate.ReadOnly = true;
            // 
            // buttonSplitContainer
            // 
            this.buttonSplitContainer.Controls.Add(this.OpinionDescription);
            this.buttonSplitContainer.Controls.Add(this.CheckResult);
            this.buttonSplitContainer.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.buttonSplitContainer.ImeMode = System.Windows.Forms.ImeMode.On;
            this.buttonSplitContainer.Location = new System.Drawing.Point(2, 313);
            this.buttonSplitContainer.Margin = new System.Windows.Forms.Padding(4);
            this.buttonSplitContainer.Name = "buttonSplitContainer";
            this.buttonSplitContainer.Size = new System.Drawing.Size(956, 270);
            this.buttonSplitContainer.TabIndex = 4;
            // 
            // OpinionDescription
            // 
            this.OpinionDescription.Controls.Add(this.AuditDescriptionControl);
            this.OpinionDescription.ImeMode = System.Windows.Forms.ImeMode.On;
            this.OpinionDescription.Location = new System.Drawing.Point(614, 9);
            this.OpinionDescription.Margin = new System.Windows.Forms.Padding(4);
            this.OpinionDescription.Name = "OpinionDescription";
            this.OpinionDescription.Padding = new System.Windows.Forms.Padding(4);
            this.OpinionDescription.Size = new System.Drawing.Size(328, 256);
            this.OpinionDescription.TabIndex = 0;
            this.OpinionDescription.TabStop = false;
            this.OpinionDescription.Text = "审查结论";
            // 
            // AuditDescriptionControl
            // 
            this.AuditDescriptionControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.AuditDescriptionControl.ImeMode = System.Windows.Forms.ImeMode.On;
            this.AuditDescriptionControl.Location = new System.Drawing.Point(4, 25);
            this.AuditDescriptionControl.Margin = new System.Windows.Forms.Padding(4);
            this.AuditDescriptionControl.Multiline = true;
            this.AuditDescriptionControl.Name = "AuditDescriptionControl";
            this.AuditDescriptionControl.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.AuditDescriptionControl.Size = new System.Drawing.Size(320, 227);
            this.AuditDescriptionControl.TabIndex = 1;
            // 
            // CheckResult
            // 
            this.CheckResult.Controls.Add(this.AuditResultControl);
            this.CheckResult.ImeMode = System.Windows.Forms.ImeMode.On;
            this.CheckResult.Location = new System.Drawing.Point(16, 9);
            this.CheckResult.Margin = new System.Windows.Forms.Padding(4);
            this.CheckResult.Name = "CheckResult";
            this.CheckResult.Padding = new System.Windows.Forms.Padding(4);
            this.CheckResult.Size = new System.Drawing.Size(588, 256);
            this.CheckResult.TabIndex = 0;
            this.CheckResult.TabStop = false;
            this.CheckResult.Text = "审查意见";
            // 
            // AuditResultControl
            // 
            this.AuditResultControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.AuditResultControl.ImeMode = System.Windows.Forms.ImeMode.On;
            this.AuditResultControl.Location = new System.Drawing.Point(4, 25);
            this.AuditResultControl.Margin = new System.Windows.Forms.Padding(4);
            this.AuditResultControl.Multiline = true;
            this.AuditResultControl.Name = "AuditResultControl";
            this.AuditResultControl.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.AuditResultControl.Size = new System.Drawing.Size(580, 227);
            this.AuditResultControl.TabIndex = 0;
            // 
            // FrmCheckAuditFile
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(968, 675);
            this.Controls.Add(this.GroupOpinions);
            this.Controls.Add(this.buttonPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.ImeMode = System.Windows.Forms.ImeMode.On;
            this.Margin = new System.Windows.Forms.Padding(6);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmCheckAuditFile";
            this.Padding = new System.Windows.Forms.Padding(4);
            this.Text = "审查工作流文件";
            this.buttonPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.GroupOpinions)).EndInit();
            this.GroupOpinions.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ViewOfOpinion)).EndInit();
            this.buttonSplitContainer.ResumeLayout(false);
            this.OpinionDescription.ResumeLayout(false);
            this.OpinionDescription.PerformLayout();
            this.CheckResult.ResumeLayout(false);
            this.CheckResult.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
