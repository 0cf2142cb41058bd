/*
 * A lookup and selection dialog built on an EZGridViewPanel. Callers set the filter and data
 * properties, which pass straight through to the grid, and then show the form. OnLoad and OnShown
 * switch the footer and grid between an editable mode and a check-to-select mode, then load the
 * rows and pre-check CheckValues. Confirming with the OK button or a double-click runs MainEvent,
 * which copies the grid's checked rows and focused row into fields that GetCheckedRows and
 * GetSelectedRow return after the dialog closes. Attachment mode turns confirming into a download
 * to a chosen folder, and InitViewButton rewires OK to open the focused record's form.
 */
using System;
using System.Data;
using System.Windows.Forms;
using SYNEVAN.FenraDex.Model;
using System.Diagnostics;

namespace SYNEVAN.FenraDex.Forms
{
    public class FrmDicGridView : BaseForm
    {
        /// <summary>
        /// Focused row captured at confirm time, or the first row passed to SetCheckedRows; null
        /// after ClearEvent.
        /// </summary>
        private DataRow selectedRow;
        /// <summary>
        /// Stays null until MainEvent, SetCheckedRows or ClearEvent sets it; GetCheckedRows turns
        /// null into an empty array.
        /// </summary>
        private DataRow[] checkedRows;
        /// <summary>
        /// When false, OnShown hides CancelBtn; ClearBtn itself is not affected.
        /// </summary>
        private bool showClear;
        private string _checkValues;
        private bool _multiSelect;
        private bool _required;
        private bool readOnly;
        private DataTable _GlobalParams;
        private string _showCaption;
        private System.ComponentModel.IContainer components = null;

        public FrmDicGridView()
        {
            InitializeComponent();
            this.selectedRow = null;
            this.checkedRows = null;
            this.showClear = true;
            this._checkValues = null;
            this._multiSelect = false;
            this._required = true;
            this.readOnly = false;
            this._GlobalParams = null;
        }

        #region public attribute

        public bool ShowClear
        {
            get { return this.showClear; }
            set { this.showClear = value; }
        }

        /// <summary>
        /// The pass-through grid properties are read by GridView.LoadData, which runs in OnShown,
        /// so they must be set before the form is shown.
        /// </summary>
        public string DataID
        {
            get { return this.EZGridView.DataID; }
            set { this.EZGridView.DataID = value; }
        }

        public string PDataID
        {
            get { return this.EZGridView.PDataID; }
            set { this.EZGridView.PDataID = value; }
        }

        public bool IsAttachment
        {
            get { return this.EZGridView.IsAttachment; }
            set { this.EZGridView.IsAttachment = value; }
        }

        public object PKeyValue
        {
            get { return this.EZGridView.PKeyValue; }
            set { this.EZGridView.PKeyValue = value; }
        }

        public string DataFilter
        {
            get { return this.EZGridView.DataFilter; }
            set { this.EZGridView.DataFilter = value; }
        }

        /// <summary>
        /// Handed to GridView.SetCheckValues after loading, and only when the form is not in
        /// editable mode.
        /// </summary>
        public string CheckValues
        {
            get { return this._checkValues; }
            set { this._checkValues = value; }
        }

        public bool MultiSelect
        {
            get { return this._multiSelect; }
            set { this._multiSelect = value; }
        }

        /// <summary>
        /// Only enforced together with MultiSelect; single-select confirms can close with no row.
        /// </summary>
        public bool Required
        {
            get { return this._required; }
            set { this._required = value; }
        }

        public DataModel DataModel
        {
            get { return this.EZGridView.DataModel; }
        }

        public bool SetPrjValues
        {
            get { return this.EZGridView.SetPrjValues; }
            set { this.EZGridView.SetPrjValues = value; }
        }

        /// <summary>
        /// Backed by the readOnly field; true makes OnShown use the editing layout instead of
        /// selection.
        /// </summary>
        public bool Editable
        {
            get { return this.readOnly; }
            set { this.readOnly = value; }
        }

        [System.ComponentModel.Browsable(false)]
        public DataTable GlobalParams
        {
            get { return this._GlobalParams; }
            set { this._GlobalParams = value; }
        }

        public EZGridViewPanel EZGridView
        {
            get { return this.GridView; }
        }

        #endregion

        public void SetDescLable(string descLabelText)
        {
            this.descLbl.Text = descLabelText;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            this.checkBox1.Visible = this.MultiSelect;
            if (MultiSelect)
            {
                descLbl.Visible = false;
                checkBox1.Visible = true;
            }
            else
            {
                descLbl.Visible = true;
                checkBox1.Visible = false;
            }

            // This runs after the footer visibility above was chosen, so the forced MultiSelect
            // only affects the grid options applied in OnShown.
            if (IsAttachment)
            {
                MultiSelect = true;

                CancelBtn.Hide();

                // MainEvent compares OkBtn.Text to this same literal to decide whether to
                // download.
                OkBtn.Text = "下载附件";
                descLbl.Visible = false;
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            GridView.IsDistinctKeyValue = true;
            GridView.GlobalParams = this.GlobalParams;
            this.GridView.DevGridView.OptionsView.ShowFooter = false;

            if (this.Editable){
                this.MinimizeBox = true;
                this.MaximizeBox = true;
                // Shrinks the form by the footer height so the grid keeps its size once the footer
                // is hidden.
                this.Height -= panel1.Height;
                panel1.Hide();
                GridView.IsReadOnly = false;
                GridView.AllowEdit = true;                
            }
            else{
                GridView.AllowEdit = false;
                GridView.IsReadOnly = true;
                GridView.ShowCheckedColumn = true;
                GridView.MultiCheck = MultiSelect;
                this.GridView.DevGridView.OptionsView.ShowAutoFilterRow = true;
                this.GridView.DevGridView.OptionsSelection.MultiSelect = MultiSelect;
            }

            if (IsAttachment)
            {
                GridView.DevGridView.OptionsView.ShowAutoFilterRow = false;
            }

            // Loads only after all grid options above are set; the check values below need the
            // loaded rows.
            GridView.LoadData();

            if (!this.Editable)
            {
                GridView.SetCheckValues(this.CheckValues);
                // Click, double-click and select-all handlers are wired only in selection mode, so
                // an editable grid never closes the dialog on double-click.
                GridView.DevGridView.Click += new EventHandler(DevGridView_Click);
                GridView.DevGridView.DoubleClick += new EventHandler(DevGridView_DoubleClick);
                checkBox1.CheckedChanged += new EventHandler(CheckAllEvent);
            }

            

            if (!this.showClear){
                CancelBtn.Hide();
            }
        }

        void DevGridView_Click(object sender, EventArgs e)
        {
            // Negative row handles do not denote a data row, so clicks on them are ignored.
            if (this.MultiSelect) return;
            if (GridView.DevGridView.FocusedRowHandle <= -1) return;

            // Clearing every check first keeps exactly one checked row in single-select mode.
            GridView.UnCheckAll();
            DataRow sltRow = GridView.GetSelectedRow();
            if (sltRow != null)
            {
                sltRow["Checked"] = 1;
            }
        }

        void DevGridView_DoubleClick(object sender, EventArgs e)
        {
            if (this.MultiSelect)
            {
                // The double-clicked (focused) row is ticked as well before MainEvent runs.
                DataRow sltRow = GridView.GetSelectedRow();
                if (sltRow != null)
                {
                    sltRow[EZGridViewPanel.c_checkcolumnfield] = "true";
                }
            }
            this.MainEvent(null, null);
        }

        #region public method

        public DataRow GetSelectedRow()
        {
            return this.selectedRow;
        }

        /// <summary>
        /// Never returns null: an unset result becomes an empty array, which is also stored.
        /// </summary>
        public DataRow[] GetCheckedRows()
        {
            if (this.checkedRows == null)
            {
                this.checkedRows = new DataRow[0];
            }

            return this.checkedRows;
        }

        /// <summary>
        /// For example, passing rows {A, B} makes A the selected row; null or an empty array leaves
        /// the selected row null.
        /// </summary>
        public void SetCheckedRows(DataRow[] checkedRows)
        {
            this.selectedRow = null;
            this.checkedRows = checkedRows;
            if (checkedRows != null && checkedRows.Length > 0)
            {
                this.selectedRow = checkedRows[0];
            }
        }

        /// <summary>
        /// Indexes all grid columns, hidden ones included, not just the visible ones.
        /// </summary>
        public string GetColumnName(int index)
        {
            return this.GridView.DevGridView.Columns[index].FieldName;
        }

        public string GetPrimaryKey()
        {
            return EZGridView.DataModel.getPrimaryKey();
        }

        public void SetShowCaption(string showCaption)
        {
            this._showCaption = showCaption;
        }

        #endregion

        /// <summary>
        /// Builds the name shown in the "select at least one" message. For example, visible columns
        /// [index column, "Name"] give "Name". Three visible columns with no caption set give an
        /// empty string.
        /// </summary>
        string _getShowCaption()
        {
            string caption = null;
            if (!string.IsNullOrEmpty(this._showCaption))
            {
                caption = this._showCaption;
            }
            else if (EZGridView.DevGridView.VisibleColumns.Count == 1)
            {
                caption = EZGridView.DevGridView.VisibleColumns[0].Caption;
            }
            else if (EZGridView.DevGridView.VisibleColumns.Count == 2 && (EZGridView.DevGridView.VisibleColumns[0].FieldName == EZGridViewPanel.c_indexcolumnfield))
            {
                caption = EZGridView.DevGridView.VisibleColumns[1].Caption;
            }
            else
            {
                caption = "";
            }

            return caption;
        }

        private void MainEvent(object sender, EventArgs e)
        {
            // With CancelLoadData set, the grid is not read; confirming relies on rows already
            // supplied through SetCheckedRows.
            if (this.GridView.CancelLoadData)
            {
                if (this.checkedRows == null || this.checkedRows.Length == 0)
                {
                    BIMHelper.ShowMessage(this, "请选择至少一个记录:\r\n" + _getShowCaption());
                    return;
                }
                DialogResult = DialogResult.OK;
                Close();
                return;
            }

            // The grid state is copied here, so the results remain readable after the form closes.
            this.checkedRows = GridView.GetCheckedRows();
            this.selectedRow = GridView.GetSelectedRow();

            if (MultiSelect && Required)
            {
                DataRow[] rows = GetCheckedRows();
                if (rows.Length == 0)
                {
                    BIMHelper.ShowMessage(this, "请选择至少一个记录:\r\n" + _getShowCaption());
                    return;
                }
            }

            // Downloads the checked rows to a folder the user picks and then opens that folder in
            // the shell; cancelling the folder picker returns and keeps the dialog open.
            if (IsAttachment && OkBtn.Text == "下载附件")
            {
                using (FolderBrowserDialog fld = new FolderBrowserDialog())
                {
                    if (fld.ShowDialog() == DialogResult.OK)
                    {
                        string sourceType = "法律法规";
                        BIMFile f = new BIMFile(sourceType);
                        f.DownloadFiles(fld.SelectedPath, checkedRows);
                        Process.Start(fld.SelectedPath);
                    }
                    else
                    {
                        return;
                    }
                }
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        private void CancelEvent(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Closes with OK rather than Cancel, so callers see a confirmed but empty result: no
        /// checked rows and a null selected row.
        /// </summary>
        private void ClearEvent(object sender, EventArgs e)
        {
            this.checkedRows = null;
            this.selectedRow = null;

            GridView.UnCheckAll();

            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Only wired in selection mode; toggling the box checks or unchecks every grid row.
        /// </summary>
        private void CheckAllEvent(object sender, EventArgs e)
        {
            if (checkBox1.Checked)
                GridView.CheckAll();
            else
                GridView.UnCheckAll();
        }

        /// <summary>
        /// Removes MainEvent before adding opClick, so OK opens the record instead of closing the
        /// dialog; ClearBtn keeps its ClearEvent handler under the new caption.
        /// </summary>
        public void InitViewButton()
        {
            this.CancelBtn.Hide();
            this.ClearBtn.Text = "关闭";
            this.OkBtn.Text = "修改";
            this.OkBtn.Click -= new EventHandler(this.MainEvent);
            this.OkBtn.Click += new EventHandler(this.opClick);
        }

        /// <summary>
        /// Disposes the designer container; the child controls are disposed by the base Form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmDicGridView));
            this.panel1 = new System.Windows.Forms.Panel();
            this.descLbl = new System.Windows.Forms.Label();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.ClearBtn = new System.Windows.Forms.Button();
            this.CancelBtn = new System.Windows.Forms.Button();
            this.OkBtn = new System.Windows.Forms.Button();
            this.GridView = new SYNEVAN.FenraDex.Forms.EZGridViewPanel();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            this.panel1.Controls.Add(this.descLbl);
            this.panel1.Controls.Add(this.checkBox1);
            this.panel1.Controls.Add(this.ClearBtn);
            this.panel1.Controls.Add(this.CancelBtn);
            this.panel1.Controls.Add(this.OkBtn);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 600);
            this.panel1.Margin = new System.Windows.Forms.Padding(4);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(1041, 76);
            this.panel1.TabIndex = 0;
            this.descLbl.AutoSize = true;
            this.descLbl.Location = new System.Drawing.Point(15, 26);
            this.descLbl.Name = "descLbl";
            this.descLbl.Size = new System.Drawing.Size(170, 18);
            this.descLbl.TabIndex = 4;
            this.descLbl.Text = "注：按两下修改当前记录";
            this.descLbl.Visible = false;
            this.checkBox1.AutoSize = true;
            this.checkBox1.Location = new System.Drawing.Point(18, 26);
            this.checkBox1.Margin = new System.Windows.Forms.Padding(4);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(70, 22);
            this.checkBox1.TabIndex = 3;
            this.checkBox1.Text = "全选";
            this.checkBox1.UseVisualStyleBackColor = true;
            this.ClearBtn.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.ClearBtn.ImeMode = System.Windows.Forms.ImeMode.On;
            this.ClearBtn.Location = new System.Drawing.Point(747, 17);
            this.ClearBtn.Margin = new System.Windows.Forms.Padding(4);
            this.ClearBtn.Name = "ClearBtn";
            this.ClearBtn.Size = new System.Drawing.Size(112, 39);
            this.ClearBtn.TabIndex = 1;
            this.ClearBtn.Text = "清空";
            this.ClearBtn.UseVisualStyleBackColor = true;
            this.ClearBtn.Click += new System.EventHandler(this.ClearEvent);
            this.CancelBtn.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.CancelBtn.ImeMode = System.Windows.Forms.ImeMode.On;
            this.CancelBtn.Location = new System.Drawing.Point(902, 17);
            this.CancelBtn.Margin = new System.Windows.Forms.Padding(4);
            this.CancelBtn.Name = "CancelBtn";
            this.CancelBtn.Size = new System.Drawing.Size(112, 39);
            this.CancelBtn.TabIndex = 2;
            this.CancelBtn.Text = "关闭";
            this.CancelBtn.UseVisualStyleBackColor = true;
            this.CancelBtn.Click += new System.EventHandler(this.CancelEvent);
            this.OkBtn.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.OkBtn.ImeMode = System.Windows.Forms.ImeMode.On;
            this.OkBtn.Location = new System.Drawing.Point(592, 17);
            this.OkBtn.Margin = new System.Windows.Forms.Padding(4);
            this.OkBtn.Name = "OkBtn";
            this.OkBtn.Size = new System.Drawing.Size(112, 39);
            this.OkBtn.TabIndex = 0;
            this.OkBtn.Text = "确定";
            this.OkBtn.UseVisualStyleBackColor = true;
            this.OkBtn.Click += new System.EventHandler(this.MainEvent);
            this.GridView.AllFields = true;
            this.GridView.AllowEdit = false;
            this.GridView.ColumnMinWidth = 100;
            this.GridView.ColumnRoles = null;
            this.GridView.DataFilter = null;
            this.GridView.DataFormLink = false;
            this.GridView.DataID = null;
            this.GridView.DeleteHandler = null;
            this.GridView.DetailModel = null;
            this.GridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.GridView.FKField = null;
            this.GridView.FKValue = null;
            this.GridView.GlobalParams = null;
            this.GridView.IsAttachment = false;
            this.GridView.IsDistinctKeyValue = false;
            this.GridView.IsReadOnly = true;
            this.GridView.LoadingText = "  数据加载中...";
            this.GridView.Location = new System.Drawing.Point(0, 0);
            this.GridView.Margin = new System.Windows.Forms.Padding(6);
            this.GridView.MultiCheck = false;
            this.GridView.Name = "GridView";
            this.GridView.Padding = new System.Windows.Forms.Padding(4);
            this.GridView.PDataID = null;
            this.GridView.PKeyValue = null;
            this.GridView.PRow = null;
            this.GridView.ReplaceWhere = false;
            this.GridView.SetPrjValues = false;
            this.GridView.ShowCheckedColumn = false;
            this.GridView.ShowDeleteColumn = false;
            this.GridView.ShowEditor = true;
            this.GridView.ShowIndex = false;
            this.GridView.ShowPermBtns = true;
            this.GridView.ShowToolBar = false;
            this.GridView.Size = new System.Drawing.Size(1041, 600);
            this.GridView.TabIndex = 1;
            this.GridView.TableRoles = null;
            this.GridView.WorkitemRow = null;
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1041, 676);
            this.Controls.Add(this.GridView);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(6);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmDicGridView";
            this.Text = "查找及选择";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private Panel panel1;
        private EZGridViewPanel GridView;
        private Button ClearBtn;
        private Button CancelBtn;
        private Button OkBtn;
        private Label descLbl;
        private CheckBox checkBox1;

        /// <summary>
        /// Opens the data form for the focused row's key value, using this dialog's title, and
        /// leaves the dialog open; with no focused row it only shows a message.
        /// </summary>
        private void opClick(object sender, EventArgs e)
        {
            this.selectedRow = GridView.GetSelectedRow();
            if (selectedRow == null)
            {
                BIMHelper.ShowMessage("请选择一个记录");
                return;
            }

            string Guid = selectedRow[GridView.KeyField].ToString();
            DataService.OpenDataForm(this.Text, GridView.DataID, Guid, true);
        }
    }
}
