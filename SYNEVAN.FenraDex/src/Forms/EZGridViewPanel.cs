/*
 * A WinForms user control that shows one server data view in a DevExpress banded grid, with a
 * toolbar to add, delete, download, start a workflow and save. LoadData leads to DoLoadData, which
 * builds the columns from a DataModel through CreateGridColumns, opens the data set by one of
 * three DataService queries and binds the default view of table 0. CreateGridColumns sets the add,
 * delete and edit flags from table and column role settings and gives each column an in-place
 * editor. Those editors write back to the focused row and recompute formula columns. An optional
 * check column, holding the string "true" or DBNull, drives multi-selection. Edits stay in the
 * DataSet until SaveData checks the required columns and sends it.
 */
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Text;
using System.Threading;
using System.IO;
using System.Diagnostics;
using SYNEVAN.FenraDex.Model;

namespace SYNEVAN.FenraDex.Forms
{
    public partial class EZGridViewPanel : UserControl
    {
        /// <summary>
        /// Raised in CreateGridColumns after the check, delete and index helper columns are
        /// inserted into dataModel.Columns and before any grid column is built, so a handler can
        /// still add, remove or hide column models.
        /// </summary>
        public event EventHandler BeforeCreateColumns;
        public event EventHandler AfterCreateColumns;
        /// <summary>
        /// Raised in DoLoadData after the data set is opened but before AcceptChanges and binding,
        /// so row changes a handler makes become the baseline and are not sent as edits on the next
        /// save.
        /// </summary>
        public event EventHandler AfterLoadData;

        /// <summary>
        /// Set-only hooks. BeforeSave is passed to DataService.UpdateDataView. BeforePopDic gets
        /// {column model, row, old value} and may replace the third slot to change the preselected
        /// values. SetDicValues takes over writing picked dictionary values into the row.
        /// </summary>
        public WaitCallback BeforeSave { set { this.callBeforeSave = value; } }
        public WaitCallback BeforePopDic { set { this.callBeforePopDic = value; } }
        public WaitCallback SetDicValues { set { this.callSetDicValues = value; } }

        #region Fields

        /// <summary>
        /// Reserved field names of the helper columns that CreateGridColumns inserts. The
        /// display-text handler and editors recognise those columns by these names.
        /// </summary>
        internal const String c_indexcolumnfield= "ez_index_column";
        internal const String c_deletecolumnfield= "ez_delete_column";
        internal const String c_checkcolumnfield= "checkcolumn";

        private const String c_datefilter2 = "@[A-Z0-9_]*";

        /// <summary>
        /// Filled by CreateGridColumns with visible columns marked required while the grid is
        /// Editable. ValidateData checks only these.
        /// </summary>
        private List<DataColumnModel> requiredColumns = new List<DataColumnModel>();

        private Dictionary<String, Object> replaceValues;
        /// <summary>
        /// Filled as an out value of DataService.GetDataModel together with the role table.
        /// </summary>
        private Int32 modelColumnWidth;

        /// <summary>
        /// Raw role rows returned with the data model. UserRoles turns them into a lookup keyed by
        /// role name on first use.
        /// </summary>
        private DataTable userRoleTable;
        private Dictionary<String, DataRow> userRoles;

        private DataRow moduleInfo;
        private DataModel dataModel;
        private DataSet dataSource;

        private String dataID = null;
        private String fkField = null;
        private Object fkValue = null;
        private String pDataID = null;
        private Object pkeyValue = null;

        private String dataFilter;
        private DataRow pRow = null;
        private DataRow workitemRow = null;
        private bool allFields = false;
        private bool allowEdit = false;
        private bool isReadOnly = false;
        private bool isAttachment = false;

        /// <summary>
        /// Base value of CheckTablePermission: while false, every table action check returns false
        /// whatever the role settings say.
        /// </summary>
        private bool showPermBtns = false;
        private Dictionary<String, Object> columnRoles = null;
        private Dictionary<String, Object> tableRoles = null;

        /// <summary>
        /// Start as true and are narrowed only when table role settings exist for this data id.
        /// AllowEdit forces all three back to true.
        /// </summary>
        private bool allowAdd = true;
        private bool allowEditor = true;
        private bool allowDelete = true;

        private string _KeyField;
        private bool _dataFormLink = false;

        /// <summary>
        /// When set, Title uses its tab name and NewRow2 reads BatchNewRow from it to decide on
        /// batch creation.
        /// </summary>
        private DataDetailModel detailModel = null;

        private bool _multiCheck = false;
        private bool _showCheckedColumn = false;

        /// <summary>
        /// Running total of grid column widths added in CreateGridColumns.
        /// EZGridViewPanel_SizeChanged compares it with the grid width to decide on auto column
        /// width.
        /// </summary>
        private int columnWidthSum = 0;

        private WaitCallback callBeforeSave;
        private WaitCallback callBeforePopDic;
        private WaitCallback callSetDicValues;

        /// <summary>
        /// Passed to every DataService open call as extra parameters for the query.
        /// </summary>
        private DataTable globalParams = null;

        private bool setPrjValues = false;
        private bool replaceWhere = false;
        private bool showEditor = false;
        private bool showIndex = false;
        private bool showDeleteColumn = false;
        private int columnMinWidth = 0;
        private EventHandler deleteHandler = null;
        private String loadingText = null;
        /// <summary>
        /// When true, DoLoadData drops later rows whose KeyField text repeats an earlier row's.
        /// </summary>
        private bool isDistinctKeyValue = false;
        /// <summary>
        /// Checked at the start of LoadData and DoLoadData. While true, no data is loaded and the
        /// grid keeps whatever it showed.
        /// </summary>
        private bool cancelLoadData = false;

        #endregion //Fields


        #region Properties

        [Browsable(false)]
        public DataModel DataModel { get { return this.dataModel; } }

        [Browsable(false)]
        public String Title
        {
            // Prefers the module row's "name", then the detail model's tab name, then the data
            // model's name. With none of the three set, reading it needs dataModel to be non-null.
            get
            {
                String name = null;
                if (this.moduleInfo != null) name = this.moduleInfo["name"].ToString();
                else if (this.DetailModel != null) name = this.DetailModel.FormTabName;
                else name = this.dataModel.DataName;
                return name;
            }
        }

        [Browsable(false)]
        public DataRow ModuleInfo { get { return this.moduleInfo; } }

        [Browsable(false)]
        public Dictionary<String, DataRow> UserRoles
        {
            get
            {
                // Built once, on first read after userRoleTable is set. A row with a repeated
                // "name" overwrites the earlier entry, and lookups are case-sensitive because the
                // dictionary uses the default comparer.
                if (this.userRoles == null && this.userRoleTable != null)
                {
                    this.userRoles = new Dictionary<String, DataRow>();
                    foreach (DataRow row in this.userRoleTable.Rows)
                    {
                        this.userRoles[row["name"].ToString()] = row;
                    }
                }
                return this.userRoles;
            }
        }

        [Browsable(false)]
        public Dictionary<String, Object> ColumnRoles
        {
            get { return this.columnRoles; }
            set { this.columnRoles = value; }
        }

        [Browsable(false)]
        public Dictionary<String, Object> TableRoles
        {
            get { return this.tableRoles; }
            set { this.tableRoles = value; }
        }

        [Browsable(false)]
        public String DataID
        {
            get { return this.dataID; }
            set { this.dataID = value; }
        }

        [Browsable(false)]
        public String PDataID
        {
            get { return this.pDataID; }
            set { this.pDataID = value; }
        }

        [Browsable(false)]
        public String FKField
        {
            get { return this.fkField; }
            set { this.fkField = value; }
        }

        [Browsable(false)]
        public Object FKValue
        {
            get { return this.fkValue; }
            set { this.fkValue = value; }
        }

        [Browsable(false)]
        public Object PKeyValue
        {
            get { return this.pkeyValue; }
            set { this.pkeyValue = value; }
        }

        [Browsable(false)]
        public String DataFilter
        {
            get { return this.dataFilter; }
            set { this.dataFilter = value; }
        }

        [Browsable(false)]
        public DataRow PRow
        {
            get { return this.pRow; }
            set { this.pRow = value; }
        }

        [Browsable(false)]
        public GridControl DevGridControl { get { return this.gridControl; } }

        [Browsable(false)]
        public BandedGridView DevGridView { get { return this.bandedGridView; } }

        [Browsable(false)]
        public DataRow WorkitemRow
        {
            get { return this.workitemRow; }
            set { this.workitemRow = value; }
        }

        /// <summary>
        /// True only inside a workflow item whose row BIMHelper reports as the design start task.
        /// CheckRolesPermission uses this when a role list is empty.
        /// </summary>
        [Browsable(false)]
        public bool IsStartAtivity { get { return this.workitemRow != null && BIMHelper.IsDeignWfTask(this.workitemRow); } }

        [Browsable(false)]
        public String WorkitemID { get { return this.workitemRow == null ? null : this.workitemRow["workitem_id"].ToString(); } }

        [Browsable(false)]
        public bool AllFields
        {
            // Editable grids always load all fields, whatever was set.
            get { return this.allFields || this.Editable; }
            set { this.allFields = value; }
        }

        /// <summary>
        /// A grid is editable in place unless it is read-only or an attachment list. Editor, focus,
        /// required-column and merge choices in CreateGridColumns all depend on this.
        /// </summary>
        [Browsable(false)]
        public bool Editable { get { return !this.isReadOnly && !this.isAttachment; } }

        [Browsable(false)]
        public bool AllowEdit
        {
            get { return this.allowEdit; }
            set { this.allowEdit = value; }
        }

        [Browsable(false)]
        public bool IsReadOnly
        {
            get { return this.isReadOnly; }
            set { this.isReadOnly = value; }
        }

        [Browsable(false)]
        public bool IsAttachment
        {
            get { return this.isAttachment; }
            set { this.isAttachment = value; }
        }

        [Browsable(false)]
        public bool ShowPermBtns
        {
            get { return this.showPermBtns; }
            set { this.showPermBtns = value; }
        }

        [Browsable(false)]
        public DataSet DataSource{get{ return this.dataSource;}}

        [Browsable(false)]
        public String KeyField
        {
            get
            {
                // Taken from the data model's primary key on first read unless SetKeyField stored
                // one. An empty value is looked up again on the next read.
                if (String.IsNullOrEmpty(_KeyField) && dataModel != null)
                    _KeyField = dataModel.getPrimaryKey();
                return _KeyField;
            }
        }

        [Browsable(false)]
        public bool ShowToolBar
        {
            get { return this.toolStrip.Visible; }
            set { this.toolStrip.Visible = value; }
        }

        [Browsable(false)]
        public bool DataFormLink
        {
            get { return this._dataFormLink; }
            set { this._dataFormLink = value; }
        }

        [Browsable(false)]
        public String FlowID
        {
            // The data model's own flow id wins. The module row's "flow_id" is used only when the
            // model has none and a module row exists.
            get
            {
                if (this.dataModel == null) return null;

                String flowID = this.dataModel.FlowID;
                if (String.IsNullOrEmpty(flowID) && this.moduleInfo != null)
                {
                    flowID = this.moduleInfo["flow_id"].ToString();
                }
                return flowID;
            }
        }

        [Browsable(false)]
        public DataDetailModel DetailModel
        {
            get { return this.detailModel; }
            set { this.detailModel = value; }
        }

        [Browsable(false)]
        public bool MultiCheck
        {
            get { return this._multiCheck; }
            set { this._multiCheck = value; }
        }

        [Browsable(false)]
        public bool ShowCheckedColumn
        {
            get { return this._showCheckedColumn; }
            set { this._showCheckedColumn = value; }
        }

        [Browsable(false)]
        public int TotalColumnWidth { get { return this.columnWidthSum; } }

        [Browsable(false)]
        public DataTable GlobalParams
        {
            get { return this.globalParams; }
            set { this.globalParams = value; }
        }

        public bool SetPrjValues
        {
            get { return this.setPrjValues; }
            set { this.setPrjValues = value; }
        }

        public bool ReplaceWhere
        {
            get { return this.replaceWhere; }
            set { this.replaceWhere = value; }
        }

        public bool ShowEditor
        {
            get { return this.showEditor; }
            set { this.showEditor = value; }
        }

        public bool ShowIndex
        {
            get { return this.showIndex; }
            set { this.showIndex = value; }
        }

        public bool ShowDeleteColumn
        {
            get { return this.showDeleteColumn; }
            set { this.showDeleteColumn = value; }
        }

        public int ColumnMinWidth
        {
            get { return this.columnMinWidth; }
            set { this.columnMinWidth = value; }
        }

        public EventHandler DeleteHandler
        {
            get { return this.deleteHandler; }
            set { this.deleteHandler = value; }
        }

        public String LoadingText
        {
            get { return this.loadingText; }
            set { this.loadingText = value; }
        }

        public bool IsDistinctKeyValue
        {
            get { return this.isDistinctKeyValue; }
            set { this.isDistinctKeyValue = value; }
        }

        public void SetKeyField(String keyField)
        {
            this._KeyField = keyField;
        }

        [Browsable(false)]
        public bool CancelLoadData
        {
            get { return this.cancelLoadData; }
            set { this.cancelLoadData = value; }
        }


        #endregion


        #region 事件处理

        private void EZGridViewPanel_CustomColumnDisplayText(Object sender, CustomColumnDisplayTextEventArgs e)
        {
            DataColumnModel dcm = e.Column.Tag as DataColumnModel;
            String textValue = e.Value == null ? null : e.Value.ToString();
            if (dcm != null && !String.IsNullOrEmpty(textValue))
            {
                // Date columns are reformatted with the column's own format string. Text that does
                // not parse as a date keeps its default display.
                if (dcm.IsDateColumn())
                {
                    DateTime dt = default(DateTime);
                    if (DateTime.TryParse(textValue, out dt))
                    {
                        e.DisplayText = dt.ToString(dcm.GetDateFormatString());
                    }
                }
            }

            // Negative handles are group and special rows, so the index and delete texts only go
            // on data rows. The index column shows handle + 1, e.g. handle 0 shows "1".
            if (e.RowHandle > -1)
            {
                if (e.Column.FieldName == EZGridViewPanel.c_indexcolumnfield)
                {
                    e.DisplayText = (e.RowHandle + 1).ToString();
                }
                else if (e.Column.FieldName == EZGridViewPanel.c_deletecolumnfield)
                {
                    // The delete helper column has no data of its own, so it shows its reserved
                    // field name as its cell text.
                    e.DisplayText = EZGridViewPanel.c_deletecolumnfield;
                }
            }
        }

        private void button4_Click(Object sender, EventArgs args)
        {
            LoadData();
        }

        private void btnAdd_Click(Object sender, EventArgs args)
        {
            Boolean ret = false;
            String responseText = null;
            // allowAdd is cleared by CheckTablePermission("add") when table roles deny it, so the
            // handler returns at once even if the button were shown.
            if (allowAdd == false) return;

            // Attachment grids upload a picked file linked to the current data id and foreign key,
            // then reload to show the new row. Other grids add rows through NewRow.
            if (IsAttachment)
            {
                String fileID = null;
                using (OpenFileDialog diag = new System.Windows.Forms.OpenFileDialog())
                {
                    if (diag.ShowDialog() == DialogResult.OK)
                    {
                        // The button's current caption is passed to BIMFile. DoLoadData sets it to
                        // the upload caption for attachment grids.
                        BIMFile file = new BIMFile(this.btnAdd.Text);
                        using (Progress prgs = new Progress(file.UploadStep, Progress.s_FileUploading, true))
                        {
                            ret = file.Upload1(prgs, diag.FileName, this.dataID, this.fkField, this.fkValue, ref fileID, ref responseText);
                        }
                    }
                    else
                    {
                        return;
                    }
                }

                if (ret)
                {
                    this.LoadData();
                }
            }
            else
            {
                ret = NewRow(out responseText);
            }
            // A failure with no response text is silent, e.g. an upload that returned false
            // without a message.
            if (!ret && !String.IsNullOrEmpty(responseText))
            {
                BIMHelper.ShowMessage(responseText);
            }
        }

        private void btnWorkflow_Click(Object sender, EventArgs args)
        {
            DataRow row = this.GetSelectedRow();
            if (row == null)
            {
                BIMHelper.ShowMessage("请选择一个行，然后发起流程！");
                return;
            }

            int intend = -1;
            String workitemID = null, responseText = null;
            // The workflow instance is keyed by the row's "f_id" column rather than by KeyField,
            // so the data view must contain that column.
            String primaryKeyValue = row["f_id"].ToString();

            Boolean ret = false;
            using (Progress prgs = new Progress(Progress.s_WfCreating, true))
            {
                ret = FlowService.CreateWfInstance(this.FlowID, primaryKeyValue, out intend, out workitemID, out responseText);
            }
            if (ret)
            {
                // When the opened work item closes, the callback reloads this row from the server
                // so any state the workflow changed shows in the grid.
                FlowService.OpenWorkflowItem(workitemID, intend, false, true, (Object ss, EventArgs ee) => { this.RefreshRow(row); });
            }
            else
            {
                BIMHelper.ShowMessage(responseText);
            }
        }

        private void btnDownload_Click(Object sender, EventArgs args)
        {
            DataRow row = this.GetSelectedRow();

            if (row == null)
            {
                BIMHelper.ShowMessage("您还没有选择要下载的文件！");
                return;
            }

            Boolean ret = false;
            String responseText = null;
            // The download source is the row's "file_path". An empty path stops before any dialog
            // opens.
            String fileUrl = row["file_path"].ToString();
            if (String.IsNullOrEmpty(fileUrl))
            {
                BIMHelper.ShowMessage("没有找到该文件！");
                return;
            }

            using (SaveFileDialog diag = new SaveFileDialog())
            {
                String fileName = null;
                BIMFile file = new BIMFile("下载文件");

                // The suggested save name comes from "title" if the row has that column, else
                // "file_name", else the name part of the file path.
                if (row.Table.Columns.Contains("title"))
                {
                    fileName = row["title"].ToString();
                }
                else if (row.Table.Columns.Contains("file_name"))
                {
                    fileName = row["file_name"].ToString();
                }
                else
                {
                    fileName = FileService.GetFileName(fileUrl);
                }
                if (String.IsNullOrEmpty(fileName))
                {
                    diag.Filter = "所有文件|*.*";
                }
                else
                {
                    // The extension of the suggested name becomes the first filter, e.g.
                    // "plan.pdf" gives a filter for "*.pdf" followed by all files.
                    diag.Filter = String.Format("默认格式(*{0})|*{0}|所有文件|*.*", Path.GetExtension(fileName));
                }

                diag.Title = "保存文件";
                diag.FileName = fileName;
                if (diag.ShowDialog() == DialogResult.OK)
                {
                    if (String.IsNullOrEmpty(diag.FileName))
                    {
                        BIMHelper.ShowMessage("请输入下载文件要保存的名称！");
                        return;
                    }
                    using (Progress prgs = new Progress(file.DownloadStep, Progress.s_FileDownloading, true))
                    {
                        ret = file.Download(prgs, fileUrl, diag.FileName, ref responseText);
                    }

                    if (ret)
                    {
                        BIMHelper.ShowMessage("文件下载成功！");
                    }
                    else
                    {
                        BIMHelper.ShowMessage(responseText);
                    }
                }
            }
        }

        private void toolStripButtonDelete_Click(Object sender, EventArgs e)
        {
            if (allowDelete == false) return;

            // A caller-supplied DeleteHandler replaces the whole built-in delete, including the
            // selection check and confirmation. It receives btnDel as its sender.
            if (deleteHandler != null)
            {
                deleteHandler(btnDel, e);
                return;
            }

            DataRow selectedRow = this.GetSelectedRow();
            if (selectedRow == null)
            {
                BIMHelper.ShowMessage("您还没有选择要删除的记录！");
                return;
            }

            String responseText = null;
            DialogResult diagret = MessageBox.Show("是否确实要删除该记录？", "删除提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
            if (diagret == DialogResult.OK)
            {
                Boolean ret = false;
                // In an editable grid the row is only marked deleted and is sent with the other
                // edits by SaveData. Otherwise the server deletes it by key at once.
                if (this.Editable)
                {
                    selectedRow.Delete();
                }
                else
                {
                    ret = DataService.DeleteDataView(this.dataID, selectedRow[this.KeyField], out responseText);
                    if (ret)
                    {
                        selectedRow.Delete();
                        // After the server delete succeeds, AcceptChanges removes the row from the
                        // table so it is not sent again as a pending deletion.
                        selectedRow.AcceptChanges();
                    }
                    else
                    {
                        BIMHelper.ShowMessage(responseText);
                    }
                }
            }
        }

        #endregion


        #region 后台方法

        public void LoadData(DataRow moduleinfo)
        {
            // Opening through a module row turns on the first-column link, which
            // ResetFirstColumnLink installs when the columns are next built.
            _dataFormLink = true;
            this.moduleInfo = moduleinfo;
            this.dataID = moduleinfo["data_id"].ToString();
            LoadData();
        }

        public void LoadData()
        {
            LoadData(true);
        }

        public void LoadData(Boolean showLoading)
        {
            if (CancelLoadData)
                return;

            if (showLoading)
            {
                // The progress display gets a flag that is true while the control is not yet on a
                // form.
                using (var w = new Progress(LoadingText, this.FindForm() == null))
                {
                    DoLoadData();
                }
            }
            else
            {
                DoLoadData();
            }
        }

        private void DoLoadData()
        {
            if (CancelLoadData)
                return;

            btnDownload.Visible = isAttachment;
            // Refresh shows only for module grids or read-only grids. Download shows only for
            // attachment lists.
            btnSearch.Visible = moduleInfo != null || isReadOnly;
            if (isAttachment)
            {
                this.btnAdd.Text = "上传文件";
            }

            //打开数据视图
            try
            {
                // Columns are built once. Later reloads reuse the existing grid columns and only
                // replace the data.
                if (this.dataModel == null || this.bandedGridView.Columns.Count == 0)
                {
                    this.CreateGridColumns();
                }
                this.bandedGridView.BeginUpdate();

                // Three queries: by parent data id and parent key when PDataID is set, by an
                // explicit filter when DataFilter is set, and otherwise by the foreign key field
                // with pkeyValue.
                if (String.IsNullOrEmpty(this.pDataID))
                {
                    if (String.IsNullOrEmpty(this.dataFilter))
                    {
                        this.dataSource = DataService.OpenDataView2(SetPrjValues, this.dataID, this.fkField, this.pkeyValue, this.WorkitemID, this.AllFields, globalParams);
                    }
                    else
                    {
                        this.dataSource = DataService.OpenDataView(SetPrjValues, this.dataID, this.dataFilter, this.AllFields, globalParams, ReplaceWhere);
                    }
                }
                else
                {
                    this.dataSource = DataService.OpenDataView1(SetPrjValues, this.dataID, this.pDataID, this.pkeyValue, this.WorkitemID, this.AllFields, globalParams);
                }

                if (IsDistinctKeyValue)
                    DistinctKeyValue();

                DataService.ResetColumnDataType(this.dataSource, this.dataModel);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                // EndUpdate balances the BeginUpdate above so the view does not stay locked after
                // a failed load. If the host is a BaseForm it is closed because it has nothing to
                // show.
                this.bandedGridView.EndUpdate();
                BIMHelper.ShowMessage(ex.Message);
                if (this.FindForm() is BaseForm)
                {
                    this.FindForm().Close();
                }
                return;
            }

            if (this.dataSource != null)
            {
                if (this.ShowCheckedColumn)
                {
                    // The check column is added to the loaded table here with no type given, so it
                    // holds strings. The check editor stores "true" when ticked and DBNull when
                    // unticked.
                    this.dataSource.Tables[0].Columns.Add("checkcolumn");
                }
                //绑定数据数据
                if (this.AfterLoadData != null)
                {
                    this.AfterLoadData(this, EventArgs.Empty);
                }
                // Accepting changes makes the loaded rows and anything AfterLoadData set the
                // baseline, so SaveData later sends only the user's edits.
                this.dataSource.Tables[0].AcceptChanges();
                this.gridControl.DataSource = this.dataSource.Tables[0].DefaultView;
            }
            this.bandedGridView.EndUpdate();
        }

        public void DistinctKeyValue()
        {
            if (dataSource == null)
                return;

            // Keeps the first row for each key text and removes later ones. E.g. keys 5, 7, 5 keep
            // the first two rows. Keys are compared as strings with a linear search per row.
            List<String> allKV = new List<string>();
            List<DataRow> deleteKVRow = new List<DataRow>();
            foreach (DataRow r in dataSource.Tables[0].Rows)
            {
                String kv = r[this.KeyField].ToString();
                if (allKV.Contains(kv))
                {
                    deleteKVRow.Add(r);
                }
                else
                {
                    allKV.Add(kv);
                }
            }
            foreach (DataRow r in deleteKVRow)
            {
                dataSource.Tables[0].Rows.Remove(r);
            }
        }

        /// <summary>
        /// Shows a caller-supplied model and data set read-only in style, with no server query. The
        /// toolbar is hidden and the columns are rebuilt on every call.
        /// </summary>
        public void ShowResult(DataModel dataModel, DataSet dataSource)
        {
            this.toolStrip.Hide();

            this.dataSource = dataSource;
            this.dataModel = dataModel;

            this.CreateGridColumns();

            this.bandedGridView.BeginUpdate();
            //绑定数据数据
            if (this.dataSource != null)
            {
                if (this.ShowCheckedColumn)
                {
                    this.dataSource.Tables[0].Columns.Add("checkcolumn");
                }
                this.dataSource.Tables[0].AcceptChanges();
                this.gridControl.DataSource = this.dataSource.Tables[0].DefaultView;
            }
            this.bandedGridView.EndUpdate();
        }

        /// <summary>
        /// An empty role list means no restriction. Inside a workflow item the check instead
        /// follows whether the item is the design start task, and a "deny" check flips that result.
        /// A non-empty list passes if the user holds any one of its comma-separated roles. The
        /// callers pass "allow" for the allow list and "deny" for a configured deny list.
        /// </summary>
        public bool CheckRolesPermission(string roles, string check)
        {
            bool ret = true;
            if (String.IsNullOrEmpty(roles))
            {
                if (this.workitemRow != null) ret = this.IsStartAtivity;
                if (check == "deny") ret = !ret;
                return ret;
            }

            ret = false;
            // A non-empty role list with no role table loaded denies access.
            if (this.UserRoles == null) return ret;

            // Roles are split on commas without trimming, so "a, b" looks up " b" with its space.
            // E.g. "admin,editor" passes for a user holding "editor".
            String[] lstRoles = roles.Split(',');
            foreach (String role in lstRoles)
            {
                if (this.UserRoles.ContainsKey(role))
                {
                    ret = true;
                    break;
                }
            }
            return ret;
        }

        public bool CheckColumnPermission(String fieldname)
        {
            // Column edit rights start from the grid being editable and the table-level editor
            // permission. Role settings can only narrow them.
            bool ret = Editable && this.allowEditor;
            if (ret && this.columnRoles != null)
            {
                // Column role keys are the lower-case field name for the allow list and the field
                // name plus ".Check" for the deny list.
                fieldname = fieldname.ToLower();
                String checkKey = fieldname + ".Check";
                String allowRoles = (this.columnRoles.ContainsKey(fieldname) && this.columnRoles[fieldname] != null) ? this.columnRoles[fieldname].ToString() : null;
                String notAllowRoles = (this.columnRoles.ContainsKey(checkKey) && this.columnRoles[checkKey] != null) ? this.columnRoles[checkKey].ToString() : null;
                // A deny list present but empty takes the empty-list branch. Outside a workflow
                // the deny check gives false, so the column stays editable. Inside a non-start
                // work item it gives true, so the column is locked.
                ret = CheckRolesPermission(allowRoles, "allow") && (notAllowRoles == null || !CheckRolesPermission(notAllowRoles, "deny"));
            }
            return ret;
        }

        public bool CheckTablePermission(String action)
        {
            // Table actions need showPermBtns first. Role keys are the action name plus ".allow"
            // or ".deny", e.g. "add.allow" and "add.deny".
            bool ret = this.showPermBtns;
            if (ret && this.tableRoles != null)
            {
                String allowAction = action + ".allow";
                String notAllowAction = action + ".deny";
                String allowRoles = (this.tableRoles.ContainsKey(allowAction) && this.tableRoles[allowAction] != null) ? this.tableRoles[allowAction].ToString() : null;
                String notAllowRoles = (this.tableRoles.ContainsKey(notAllowAction) && this.tableRoles[notAllowAction] != null) ? this.tableRoles[notAllowAction].ToString() : null;
                ret = CheckRolesPermission(allowRoles, "allow") && (notAllowRoles == null || !CheckRolesPermission(notAllowRoles, "deny"));
            }
            return ret;
        }

        public HorzAlignment GetHAlignment(String align, HorzAlignment defaultVal)
        {
            HorzAlignment result = defaultVal;
            if (align == "left")
                result = HorzAlignment.Near;
            else if (align == "center")
                result = HorzAlignment.Center;
            else if (align == "right")
                result = HorzAlignment.Far;
            return result;
        }

        public bool ExistVisibleToolItem()
        {
            // AllowEdit counts as a visible tool so the toolbar stays shown for in-place editing
            // even if every button is hidden.
            if (this.AllowEdit)
                return true;

            bool exist = false;
            foreach (ToolStripItem item in this.toolStrip.Items)
            {
                if (item.Visible)
                {
                    exist = true;
                    break;
                }
            }
            return exist;
        }

        public void CreateGridColumns()
        {
            int sequenceNo = -1;
            bool containsMerge = false;
            GridBand bandTemp = null;
            Dictionary<String, Object> commonColumns = null;
            Dictionary<String, Object> commonTables = null;
            if (dataModel == null)
            {
                // The model is fetched only when none was given, and only then do commonColumns
                // and commonTables get values. Column and table role settings are therefore read
                // only on the first build or when the model is fetched here.
                this.dataModel = DataService.GetDataModel(dataID, ShowToolBar, this.WorkitemID, out commonColumns, out commonTables, out modelColumnWidth, out userRoleTable);
            }

            btnWorkflow.Visible = moduleInfo != null && !String.IsNullOrEmpty(FlowID);

            // The role entry for this data id is a JSON object string that is parsed into a
            // dictionary of role settings.
            if (commonColumns != null && commonColumns.ContainsKey(this.dataID))
            {
                this.columnRoles = JsonUtil.DeserializeObject<Dictionary<String, Object>>(commonColumns[this.dataID].ToString());
            }
            if (commonTables != null && commonTables.ContainsKey(this.dataID))
            {
                this.tableRoles = JsonUtil.DeserializeObject<Dictionary<String, Object>>(commonTables[this.dataID].ToString());
                // "procedure" gates in-place editing: it sets allowEditor, which
                // CheckColumnPermission and the edit button depend on.
                this.allowAdd = CheckTablePermission("add");
                this.allowDelete = CheckTablePermission("delete");
                this.allowEditor = CheckTablePermission("procedure");
                this.btnAdd.Visible = this.allowAdd;
                this.btnDel.Visible = this.allowDelete;
                this.btnEdit.Visible = this.allowEditor && !isAttachment;
            }
            
            // AllowEdit overrides any table-role restriction and shows all three edit buttons.
            if (AllowEdit)
            {
                this.allowAdd = true;
                this.allowDelete = true;
                this.allowEditor = true;
                this.btnAdd.Visible = true;
                this.btnDel.Visible = true;
                this.btnEdit.Visible = true;
            }
            
            this.toolStrip.Visible = ExistVisibleToolItem();

            //重置
            this.bandedGridView.BeginUpdate();
            // Bands and columns are cleared so a rebuild starts from the current
            // dataModel.Columns.
            this.bandedGridView.Bands.Clear();
            this.bandedGridView.Columns.Clear();

            BaseForm.InitGridControl(this.gridControl);

            // CreateGridColumns attaches these handlers every time it runs.
            this.bandedGridView.CustomColumnDisplayText += new CustomColumnDisplayTextEventHandler(EZGridViewPanel_CustomColumnDisplayText);
            this.bandedGridView.RowCellStyle += new RowCellStyleEventHandler(bandedGridView_RowCellStyle);

            #region 共用列的处理

            //处理序号列
            DataColumnModel indexDcm = null;
            // The helper columns are inserted at position 0 of dataModel.Columns itself, each
            // before the previous one. With all three on, the order is check, delete, index, then
            // the model's columns.
            if (showIndex)
            {
                indexDcm = new DataColumnModel();
                indexDcm.ColumnName = EZGridViewPanel.c_indexcolumnfield;
                indexDcm.DisplayName = "序号";
                indexDcm.Visible = "true";
                indexDcm.ContentAlign = "center";
                dataModel.Columns.Insert(0, indexDcm);
            }

            //处理删除按钮列
            DataColumnModel deleteDcm = null;
            // The delete column appears only when it is requested and table roles allow deletion.
            if (showDeleteColumn && allowDelete)
            {
                deleteDcm = new DataColumnModel();
                deleteDcm.ColumnName = EZGridViewPanel.c_deletecolumnfield;
                deleteDcm.DisplayName = String.Empty;
                deleteDcm.Visible = "true";
                deleteDcm.ContentAlign = "center";
                dataModel.Columns.Insert(0, deleteDcm);
            }

            // The check column is 25 wide and marked as a check edit column, so AddColumnEditor
            // gives it a check box.
            if (ShowCheckedColumn)
            {
                DataColumnModel checkDcm = new DataColumnModel();
                checkDcm.ColumnName = EZGridViewPanel.c_checkcolumnfield;
                checkDcm.EditMode = "CheckBox";
                checkDcm.Width = "25";
                checkDcm.Visible = "true";
                dataModel.Columns.Insert(0, checkDcm);
            }

            #endregion

            if (BeforeCreateColumns != null)
            {
                this.BeforeCreateColumns(this, EventArgs.Empty);
            }

            foreach (DataColumnModel dcm in dataModel.Columns)
            {
                if (dcm.Visible != "true") continue;
                // A model column whose display name equals the index column's caption is hidden
                // for good, so two columns with that caption are never shown.
                if (indexDcm != null && dcm.DisplayName == indexDcm.DisplayName && !indexDcm.ColumnName.Equals(dcm.ColumnName, StringComparison.OrdinalIgnoreCase))
                {
                    dcm.Visible = "false";
                    continue;
                }

                sequenceNo++;
                containsMerge = containsMerge || dcm.MergeDetailGridCell == "true";

                // A missing width converts to 0, which the min-width rule below then raises.
                int colWidth = Convert.ToInt32(dcm.Width);
                // Popup dictionary columns that are not editable in place, and lookup dictionary
                // columns in read-only grids, bind to "<column>.Text" so the grid shows the
                // display text. E.g. a popup column "Dept" binds to "dept.text", while the picked
                // code is written to "Dept".
                String fieldName = (dcm.IsDicEditable() || (!dcm.IsDicPopup() && (Editable || !dcm.IsDicColumn()))) ? dcm.ColumnName : dcm.ColumnName + ".Text";
                // Field names are lower-cased, and later code such as AddInplaceDicEditor relies
                // on the lower-case ".text" suffix.
                BandedGridColumn gc = bandedGridView.Columns.AddField(fieldName.ToLower());
                gc.Tag = dcm;
                gc.Visible = true;
                gc.Caption = dcm.DisplayName;
                // Widths below ColumnMinWidth are raised to it, except check columns. E.g. width
                // 60 with minimum 80 gives 80.
                gc.Width = (dcm.IsCheckColumn() || colWidth >= ColumnMinWidth) ? colWidth : ColumnMinWidth;
                gc.OptionsColumn.AllowFocus = Editable;
                gc.OptionsColumn.AllowEdit = Editable;
                gc.OptionsColumn.AllowMerge = (dcm.MergeDetailGridCell == "true") ? DefaultBoolean.True : DefaultBoolean.False;
                gc.AppearanceHeader.TextOptions.HAlignment = GetHAlignment(dcm.TitleAlign, HorzAlignment.Center);
                gc.AppearanceHeader.Options.UseTextOptions = true;
                gc.AppearanceCell.TextOptions.HAlignment = GetHAlignment(dcm.ContentAlign, HorzAlignment.Near);
                gc.AppearanceCell.Options.UseTextOptions = true;

                if (this.Editable && dcm.Required == "true")
                {
                    // Required columns get a red header, and their model is kept for ValidateData.
                    requiredColumns.Add(dcm);
                    gc.AppearanceHeader.ForeColor = Color.Red;
                    gc.AppearanceHeader.Options.UseForeColor = true;
                }
                if (!String.IsNullOrEmpty(dcm.GroupIndex))
                {
                    gc.GroupIndex = Convert.ToInt32(dcm.GroupIndex);
                }
                // A null group name is made "" so it compares equal to the caption of a band
                // created for an ungrouped column.
                dcm.MergeGroupName = String.IsNullOrEmpty(dcm.MergeGroupName) ? "" : dcm.MergeGroupName;
                // A new band starts whenever the group name differs from the previous visible
                // column's. Group names "", "A", "A", "" give three bands, and the same name used
                // twice apart gives two bands.
                if (bandTemp == null || (bandTemp != null && !String.Equals(bandTemp.Caption, dcm.MergeGroupName, StringComparison.OrdinalIgnoreCase)))
                {
                    bandTemp = new GridBand();
                    bandTemp.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
                    bandTemp.AppearanceHeader.Options.UseTextOptions = true;
                    bandTemp.Caption = dcm.MergeGroupName;
                    this.bandedGridView.Bands.Add(bandTemp);
                }
                // The first visible data column gets a count summary when none is configured.
                // sequenceNo counts only shown columns, so the column after the check column gets
                // it when that column is shown.
                if (sequenceNo == (this.ShowCheckedColumn ? 1 : 0) && String.IsNullOrEmpty(dcm.SummaryMode))
                {
                    dcm.SummaryMode = "count";
                }
                // The total grows with each build and is not reset here.
                columnWidthSum += gc.Width;
                AddSummaryItem(gc, dcm);

                AddColumnEditor(gc, dcm);

                bandTemp.Columns.Add(gc);
            }

            // A single untitled band means no grouping was configured, so the band header row is
            // hidden.
            if (bandedGridView.Bands.Count == 1 && String.IsNullOrEmpty(bandedGridView.Bands[0].Caption))
            {
                bandedGridView.OptionsView.ShowBands = false;
            }

            // Cell merging is turned on only for read-only grids that have at least one merge
            // column.
            if (!Editable && containsMerge) bandedGridView.OptionsView.AllowCellMerge = true;

            if (this.AfterCreateColumns != null)
            {
                this.AfterCreateColumns(this, EventArgs.Empty);
            }

            this.SizeChanged += new EventHandler(EZGridViewPanel_SizeChanged);
            ResetFirstColumnLink();

            // Runs the size logic once now so ColumnAutoWidth matches the new total width before
            // the first resize.
            OnSizeChanged(null);

            bandedGridView.EndUpdate();
            Refresh();
        }

        void bandedGridView_RowCellStyle(object sender, RowCellStyleEventArgs e)
        {
            // Rows whose check column holds "true" are drawn white on blue, so ticked rows stand
            // out when the check box is scrolled away.
            if (ShowCheckedColumn && e.RowHandle > -1)
            {
                DataRow r = bandedGridView.GetDataRow(e.RowHandle);
                if (r != null)
                {
                    if (r["checkcolumn"].ToString() == "true")
                    {
                        e.Appearance.ForeColor = Color.White;
                        e.Appearance.BackColor = Color.RoyalBlue;
                    }
                }
            }
        }

        private void AddSummaryItem(BandedGridColumn gc, DataColumnModel dcm)
        {
            SummaryItemType sumType = DevExpress.Data.SummaryItemType.None;
            switch (dcm.SummaryMode)
            {
                case "sum": sumType = DevExpress.Data.SummaryItemType.Sum; break;
                case "avg": sumType = DevExpress.Data.SummaryItemType.Average; break;
                case "max": sumType = DevExpress.Data.SummaryItemType.Max; break;
                case "min": sumType = DevExpress.Data.SummaryItemType.Min; break;
                case "count": sumType = DevExpress.Data.SummaryItemType.Count; break;
            }
            if (sumType != DevExpress.Data.SummaryItemType.None)
            {
                // The footer text is the mode name and the value, e.g. "sum:125" or "count:12".
                gc.SummaryItem.SetSummary(sumType, dcm.SummaryMode + ":{0}");
            }
        }

        private String appendWhere(String location, String operation, String strSql)
        {
            StringBuilder sqlbuilder = new StringBuilder();
            if (!String.IsNullOrEmpty(strSql))
            {
                sqlbuilder.Append(strSql);
            }
            // Returns the filter unchanged unless location is exactly "head" and operation exactly
            // "and". In that case "1=1" is appended, joined by " and " if a filter was given.
            if (String.Equals(location, "head") && String.Equals(operation, "and"))
            {
                if (sqlbuilder.Length > 0) sqlbuilder.Append(" and ");
                sqlbuilder.Append("1=1");
            }
            return sqlbuilder.ToString();
        }

        public DataRow[] PopupDicGridView(DataColumnModel dcm, String checkValues)
        {
            return PopupDicGridView(dcm.DicMultiSelect == "true", dcm.DicDataID, GetDicDataFilter(dcm), dcm.DicDataName, checkValues);
        }

        public DataRow[] PopupDicGridView(bool multiSelect, DataColumnModel dcm, String checkValues)
        {
            return PopupDicGridView(multiSelect, dcm.DicDataID, GetDicDataFilter(dcm), dcm.DicDataName, checkValues);
        }

        public DataRow[] PopupDicGridView(bool multiSelect, String dicDataID, String dataFilter, String text, String checkValues)
        {
            DataRow[] selectedRows = null;
            if (DataService.IsUserDataID(dicDataID))
            {
                // User dictionaries open a department and user picker. Rows with an empty
                // "ezchoose_login_name" are dropped, so only rows with a login name are returned.
                selectedRows = DataService.ShowDeptUsersModal(this.FindForm().Size, text, multiSelect, checkValues);
                List<DataRow> ret = new List<DataRow>();
                if (selectedRows != null && selectedRows.Length != 0)
                {
                    foreach (DataRow dr in selectedRows)
                    {
                        if (dr["ezchoose_login_name"].ToString().Length > 0)
                        {
                            ret.Add(dr);
                        }
                    }
                    selectedRows = ret.ToArray();
                }
            }
            else if (DataService.IsDeptDataID(dicDataID))
            {
                selectedRows = DataService.ShowDeptsModal(this.FindForm().Size, text, multiSelect, checkValues);
            }
            else
            {
                // Any other dictionary opens the generic picker. Cancelling leaves selectedRows
                // null, which callers treat as "no change".
                using (FrmDicGridView diag = new FrmDicGridView())
                {
                    diag.MultiSelect = multiSelect;
                    diag.DataID = dicDataID;
                    // appendWhere receives this grid's data id and the dictionary id as its
                    // location and operation arguments.
                    diag.DataFilter = appendWhere(this.DataID, dicDataID, dataFilter);
                    diag.Text = text;
                    diag.CheckValues = checkValues;
                    diag.SetPrjValues = SetPrjValues;

                    if (diag.ShowDialog(this) == DialogResult.OK)
                    {
                        selectedRows = diag.GetCheckedRows();
                    }
                }
            }
            return selectedRows;
        }

        /// <summary>
        /// Sorts in descending order. The placeholder replacement loops depend on this, so a longer
        /// key sharing a prefix with a shorter one is always replaced first.
        /// </summary>
        private int compareString(String x, String y)
        {
            return -1 * String.Compare(x, y);
        }

        private String GetDicDataFilter(DataColumnModel dcm)
        {
            // Without a parent row or a filter, the filter is returned as configured, placeholders
            // included.
            String filter = dcm.DicDataFilter;
            if (this.PRow != null && !String.IsNullOrEmpty(filter))
            {
                List<String> keywordList = new List<String>();
                MatchCollection matches = Regex.Matches(filter, c_datefilter2, RegexOptions.IgnoreCase);
                foreach (Match mch in matches)
                {
                    keywordList.Add(mch.Value);
                }
                keywordList.Sort(new Comparison<string>(compareString));

                foreach (String keyword in keywordList)
                {
                    // The "@" is dropped to get the column name. Placeholders that name no PRow
                    // column stay in the filter as they are.
                    String columnName = keyword.Substring(1);
                    if (this.PRow.Table.Columns.Contains(columnName))
                    {
                        // Values are quoted and embedded quotes doubled. E.g. "dept=@DEPT" with
                        // PRow DEPT = "O'Neil" gives "dept='O''Neil'".
                        String value = "'" + this.PRow[columnName].ToString().Replace("'", "''") + "'";
                        filter = filter.Replace(keyword, value);
                    }
                }
            }
            return filter;
        }

        private Boolean IsForeignKeyColumn(DataColumnModel dcm)
        {
            String foreignKey = dcm.GetStyleConfigValue("foreignkey");

            // Foreign-key columns have a positive "foreignkey" style value. The value must convert
            // to an integer.
            return !String.IsNullOrEmpty(foreignKey) && Convert.ToInt32(foreignKey) > 0;
        }

        private void AddInplaceDicEditor(GridColumn gc, DataColumnModel dcm, BaseEdit ownedEdit)
        {
            DataRow selectedRow = this.GetSelectedRow();
            // Dictionary grid columns are bound to lower-case "<column>.text", so stripping
            // ".text" gives the value column, e.g. "dept.text" becomes "dept".
            String columnValueField = gc.FieldName.Replace(".text", "");
            PopupDicGridViewSetValue(selectedRow, columnValueField, dcm, ownedEdit);
        }

        public void PopupDicGridViewSetValue(DataRow currRow, String columnValueField)
        {
            PopupDicGridViewSetValue(currRow, columnValueField, null, null);
        }

        private void PopupDicGridViewSetValue(DataRow currRow, String columnValueField, DataColumnModel dcm, BaseEdit ownedEdit)
        {
            String oldValue = currRow[columnValueField].ToString();
            if (dcm == null)
            {
                dcm = dataModel.getColumnModel(columnValueField);
            }

            if (callBeforePopDic != null)
            {
                // The callback gets {column model, row, old value} and can replace the third item
                // to change what the picker shows as checked.
                Object[] pas = new Object[]{dcm, currRow, oldValue};
                callBeforePopDic(pas);
                oldValue = pas[2] as String;
            }
            DataRow[] selectRows = this.PopupDicGridView(dcm, oldValue);
            if (selectRows != null)
            {
                // Picked rows are joined with commas, values and texts in the same order. E.g.
                // rows with values 3 and 7 and texts "A" and "B" give "3,7" and "A,B".
                StringBuilder valueSb = new StringBuilder();
                StringBuilder textSb = new StringBuilder();
                foreach (DataRow row in selectRows)
                {
                    if (valueSb.Length > 0)
                    {
                        valueSb.Append(",");
                    }
                    if (textSb.Length > 0)
                    {
                        textSb.Append(",");
                    }
                    valueSb.Append(row[dcm.DicValueMember].ToString());
                    textSb.Append(row[dcm.DicDisplayMember].ToString());
                }
                
                // Without a SetDicValues callback, the value goes into the bound column, or DBNull
                // when nothing was picked, and the text goes into the open editor or into the
                // row's ".Text" column.
                if (callSetDicValues == null)
                {
                    if (valueSb.Length > 0)
                    {
                        currRow[columnValueField] = valueSb.ToString();
                    }
                    else
                    {
                        currRow[columnValueField] = DBNull.Value;
                    }
                    
                    if (ownedEdit != null)
                    {
                        ownedEdit.EditValue = textSb.ToString();
                    }
                    else
                    {
                        currRow[columnValueField + ".Text"] = textSb.ToString();
                    }
                }
                else
                {
                    // The callback gets {model, row, picked rows, value builder, text builder} and
                    // must write the row itself. The editor is then refreshed from the row's
                    // ".Text" column.
                    callSetDicValues(new Object[] { dcm, currRow, selectRows, valueSb, textSb });
                    if (ownedEdit != null)
                    {
                        ownedEdit.EditValue = currRow[columnValueField + ".Text"];
                    }
                }

                // Dependent columns are filled only from the first picked row, and only when at
                // least one value was picked.
                if (valueSb.Length > 0)
                {
                    RefreshFormulaRow(selectRows[0], currRow, dcm);
                }
            }
        }

        private void AddColumnEditor(BandedGridColumn gc, DataColumnModel dcm)
        {
            // Columns get an editor only when ShowEditor is on, except the "attachment" and
            // "file_url" columns, which always get one.
            if (!this.showEditor && (dcm.ColumnName != "attachment" && dcm.ColumnName != "file_url")) return;

            #region 添加列编辑器
            // Link, attachment and check columns must stay focusable and editable even in read-only
            // grids, because the in-place editor click is what opens the link or ticks the row.
            if (gc.FieldName == "attachment" || gc.FieldName == "file_url" ||dcm.IsLinkUrlColumn() || gc.FieldName == c_checkcolumnfield)
            {
                gc.OptionsColumn.AllowEdit = true;
                gc.OptionsColumn.AllowFocus = true;
                gc.OptionsColumn.FixedWidth = true;
            }
            else
            {
                // Other columns follow the column role check, which overrides the Editable setting
                // made in CreateGridColumns.
                bool boolRet = this.CheckColumnPermission(dcm.ColumnName);
                gc.OptionsColumn.AllowEdit = boolRet;
                gc.OptionsColumn.AllowFocus = boolRet;
            }
            RepositoryItem editor = null;
            // A link cell reads its URL from the row's LinkUrlMember column and adds the token
            // through WebService. It opens either in the system browser or in a browser tab titled
            // "<caption>-<cell text>".
            if (dcm.IsLinkUrlColumn())
            {
                editor = new RepositoryItemHyperLinkEdit();
                RepositoryItemHyperLinkEdit item = editor as RepositoryItemHyperLinkEdit;
                item.Click += (Object s, EventArgs e) =>
                {
                    HyperLinkEdit edit = s as HyperLinkEdit;
                    DataRow row = GetSelectedRow();
                    String url = row[dcm.LinkUrlMember].ToString();
                    if (String.IsNullOrEmpty(url))
                    {
                        return;
                    }
                    url = WebService.AppendTokenAndOrguid(url);
                    if (dcm.IsLinkUrlNewPage())
                    {
                        Process.Start(url);
                    }
                    else
                    {

                        String tabTitle = dcm.DisplayName + "-" + edit.EditValue.ToString();
                        BIMHelper.ShowWebBrowser(tabTitle, url);
                    }
                };
            }
            else if (dcm.IsDicColumn())
            {
                if (dcm.IsDicPopup())
                {
                    editor = new RepositoryItemButtonEdit();
                    // When table roles deny editing, a foreign-key popup column shows a multi-line
                    // read-only-style memo. Double-clicking it still opens the dictionary picker.
                    if (!this.allowEditor && IsForeignKeyColumn(dcm))
                    {
                        editor = new RepositoryItemMemoEdit();
                        RepositoryItemMemoEdit edit = editor as RepositoryItemMemoEdit;
                        edit.AutoHeight = true;
                        edit.DoubleClick += delegate(Object s, EventArgs e)
                        {
                            MemoEdit otherEdit = s as MemoEdit;
                            AddInplaceDicEditor(gc, dcm, otherEdit);
                        };
                    }
                    else
                    {
                        RepositoryItemButtonEdit btnEditItem = editor as RepositoryItemButtonEdit;
                        // The button box accepts typed text only when the dictionary is marked
                        // editable. The picker opens for the only button or the ellipsis button,
                        // so extra buttons do nothing here.
                        btnEditItem.ReadOnly = !dcm.IsDicEditable();
                        btnEditItem.ButtonClick += delegate(Object s, ButtonPressedEventArgs e)
                        {
                            if (btnEditItem.Buttons.Count == 1 || e.Button.Kind == ButtonPredefines.Ellipsis)
                            {
                                BaseEdit otherEdit = s as BaseEdit;
                                AddInplaceDicEditor(gc, dcm, otherEdit);
                            }
                        };
                    }
                }
                else
                {
                    editor = new RepositoryItemLookUpEdit();
                    RepositoryItemLookUpEdit rle = editor as RepositoryItemLookUpEdit;
                    DataSet dicData = DataService.OpenDicDataView(dcm, GetDicDataFilter(dcm), true);
                    if (dicData != null && dicData.Tables.Count > 0)
                    {
                        rle.BeginUpdate();
                        rle.Columns.Add(new LookUpColumnInfo(dcm.DicDisplayMember));
                        // The drop-down shows at most 10 rows, e.g. 25 dictionary rows show 10 and
                        // 3 rows show 3.
                        rle.DropDownRows = Math.Min(dicData.Tables[0].DefaultView.Count, 10);
                        rle.DisplayMember = dcm.DicDisplayMember;
                        rle.ValueMember = dcm.DicValueMember;
                        rle.DataSource = dicData.Tables[0].DefaultView;
                        rle.AutoSearchColumnIndex = 0;
                        rle.SearchMode = SearchMode.AutoFilter;
                        rle.ShowHeader = false;
                        rle.ShowLines = false;
                        rle.EndUpdate();

                        // After each close the popup width is set back to the column's current
                        // width.
                        rle.Closed += (Object s, ClosedEventArgs e) =>
                        {
                            LookUpEdit edit = s as LookUpEdit;
                            edit.Properties.PopupWidth = gc.Width;
                        };

                        // Choosing an item copies the dictionary row's referenced columns into the
                        // focused row. ItemIndex is -1 when no list item matches, and then nothing
                        // is copied.
                        rle.EditValueChanged += delegate(Object s, EventArgs e)
                        {
                            LookUpEdit edit = s as LookUpEdit;
                            DataRow currRow = GetSelectedRow();
                            if (edit.ItemIndex > -1)
                            {
                                DataRow selectedRow = dicData.Tables[0].DefaultView[edit.ItemIndex].Row;
                                RefreshFormulaRow(selectedRow, currRow, dcm);
                            }
                        };
                    }
                }
            }
            else if (dcm.IsCheckColumn())
            {
                // Check columns store the strings "true" and "false" in the data.
                editor = new RepositoryItemCheckEdit();
                RepositoryItemCheckEdit cke = editor as RepositoryItemCheckEdit;
                cke.ValueChecked = "true";
                cke.ValueUnchecked = "false";
                if (gc.FieldName == "checkcolumn")
                {
                    gc.OptionsFilter.AllowAutoFilter = false;
                    gc.OptionsFilter.AllowFilter = false;
                    // The selection column stores DBNull when unticked. Filtering on it is turned
                    // off.
                    cke.ValueUnchecked = DBNull.Value;

                    cke.CheckedChanged += delegate(Object s, EventArgs e)
                    {
                        CheckEdit check = s as CheckEdit;
                        // In single-check mode, ticking one row clears the mark on every other
                        // row. Deleted rows are skipped because their values cannot be read.
                        if (!this.MultiCheck && check.Checked)
                        {
                            DataRow selectRow = GetSelectedRow();
                            foreach (DataRow row in this.DataSource.Tables[0].Rows)
                            {
                                if (row.RowState == DataRowState.Deleted) continue;
                                if (row != selectRow)
                                {
                                    row["checkcolumn"] = DBNull.Value;
                                }
                            }
                        }
                    };
                }
            }
            else if (dcm.IsDateColumn())
            {
                editor = new RepositoryItemDateEdit();
                RepositoryItemDateEdit editor1 = editor as RepositoryItemDateEdit;
                // The date editor masks input with the same format the display-text handler uses
                // for this column.
                editor1.Mask.EditMask = dcm.GetDateFormatString();
            }
            else if (dcm.IsTimeColumn())
            {
                editor = new RepositoryItemTimeEdit();
            }
            else if (dcm.IsIntColumn() || dcm.IsFloatColumn())
            {
                editor = new RepositoryItemTextEdit();
                RepositoryItemTextEdit editor1 = editor as RepositoryItemTextEdit;
                // Money columns use the currency mask "c", float columns "f" and integer columns
                // "n".
                editor1.Properties.Mask.EditMask = dcm.IsMoneyColumn() ? "c" : (dcm.IsFloatColumn() ? "f" : "n");
                editor1.Properties.Mask.MaskType = MaskType.Numeric;
            }
            else if (dcm.IsTextAreaColumn())
            {
                editor = new RepositoryItemMemoEdit();
                RepositoryItemMemoEdit item = editor as RepositoryItemMemoEdit;
                item.AutoHeight = true;
                // Double-clicking a text-area cell opens a larger editor window. Only an OK close
                // writes the trimmed text back into the cell.
                item.DoubleClick += (Object s, EventArgs e) =>
                {
                    MemoEdit memoEdit = s as MemoEdit;
                    FrmTextArea frm = new FrmTextArea();
                    frm.Text = dcm.DisplayName;
                    frm.TextArea.Text = memoEdit.Text;
                    frm.FormClosing += (Object fs, FormClosingEventArgs fe) =>
                    {
                        if (frm.DialogResult == DialogResult.OK)
                        {
                            memoEdit.EditValue = frm.TextArea.Text.Trim();
                        }
                    };
                    // The window is shown modeless, owned by this control, so the grid stays
                    // usable while it is open.
                    frm.Show(this);
                };
            }
            else if (dcm.IsFileColumn())
            {
                // These two variables are captured by both handlers below and shared by every cell
                // of this column, so each upload overwrites them.
                String affixid=null, errorMessage=null;
                editor = new RepositoryItemButtonEdit();
                RepositoryItemButtonEdit item = editor as RepositoryItemButtonEdit;
                item.ButtonClick += (Object s, ButtonPressedEventArgs e) =>
                {
                    ButtonEdit edit = s as ButtonEdit;
                    BIMFile file = new BIMFile(edit.Text);
                    using (OpenFileDialog diag = new System.Windows.Forms.OpenFileDialog())
                    {
                        diag.Title = "选择上传文件";
                        if (diag.ShowDialog() == DialogResult.OK)
                        {
                            Boolean ret = false;
                            using (Progress prgs = new Progress(file.UploadStep, "正在上传文件"))
                            {
                                ret = file.Upload(prgs, diag.FileName, ref affixid, ref errorMessage);
                            }
                            if (ret)
                            {
                                edit.EditValue = affixid;
                            }
                            else
                            {
                                BIMHelper.ShowMessage("上传文件失败，原因： " + errorMessage);
                            }
                        }
                    }
                };
                item.KeyDown += (Object s, KeyEventArgs e) =>
                {
                    ButtonEdit edit = s as ButtonEdit;
                    // Ctrl+V with an image on the clipboard saves it as a time-stamped file in the
                    // temp directory, uploads it, and stores the returned file id in the cell.
                    if (e.Modifiers == Keys.Control && e.KeyCode == Keys.V)
                    {
                        if (Clipboard.ContainsImage())
                        {
                            Boolean ret = false;
                            BIMFile file = new BIMFile(edit.Text);
                            String tmp = System.IO.Path.Combine(BIMHelper.TempDirectory, String.Format("ClipImage{0}.jpg", DateTime.Now.ToString("yyyyMMddHHmmss")));
                            Clipboard.GetImage().Save(tmp);
                            using (Progress prgs = new Progress(file.UploadStep, "正在上传文件"))
                            {
                                ret = file.Upload(prgs, tmp, ref affixid, ref errorMessage);
                            }
                            if (ret)
                            {
                                edit.EditValue = affixid;
                            }
                            else
                            {
                                BIMHelper.ShowMessage("上传文件失败，原因： " + errorMessage);
                            }
                        }
                        else
                        {
                            BIMHelper.ShowMessage("剪切板没有图片");
                        }
                    }
                };
            }
            else if (dcm.ColumnName == "f_document_type")
            {
                String btncaption = "查看文件";
                RepositoryItemHyperLinkEdit item = new RepositoryItemHyperLinkEdit();
                item.Caption = btncaption;
                // The document-type link refreshes the view and then runs the toolbar download for
                // the focused row.
                item.Click += (Object s, EventArgs e) =>
                {
                    this.bandedGridView.RefreshData();
                    btnDownload_Click(null, null);
                };
                editor = item;
            }
            else
            {
                editor = new RepositoryItemTextEdit();
            }

            editor.NullText = String.Empty;
            // The selection column is left out so ticking a row does not trigger a formula
            // recomputation.
            if (gc.FieldName != "checkcolumn")
            {
                editor.EditValueChanged += delegate(Object s, EventArgs e)
                {
                    BaseEdit edit = s as BaseEdit;
                    DataRow currRow = GetSelectedRow();
                    if (currRow != null)
                    {
                        // The edited value is written straight to the row under the grid field
                        // name, and every formula column of that row is then recomputed.
                        currRow[gc.FieldName] = edit.EditValue;
                        RefreshFormulaRow(currRow);
                    }
                };
            }
            gc.ColumnEdit = editor;
            #endregion //添加列编辑器
        }

        public void RefreshRow(Object keyvalue)
        {
            // The key is compared as quoted text in a DataTable filter. Only the first match is
            // refreshed.
            DataRow[] rows = this.dataSource.Tables[0].Select(String.Format("{0}='{1}'", this.KeyField, keyvalue));
            if (rows.Length > 0)
            {
                this.RefreshRow(rows[0]);
            }
        }

        public void RefreshRow(DataRow dr)
        {
            // Re-reads the entity from the server and copies every column both tables share except
            // the key, so the DataRow and its grid position stay the same.
            DataSet ds = DataService.OpenDataEntity1(this.dataID, dr[this.KeyField]);
            if (ds != null && ds.Tables[0].Rows.Count > 0)
            {
                DataRow row = ds.Tables[0].Rows[0];

                this.bandedGridView.BeginUpdate();
                foreach (DataColumn dc in ds.Tables[0].Columns)
                {
                    if (dr.Table.Columns.Contains(dc.ColumnName) && !dc.ColumnName.Equals(this.KeyField, StringComparison.OrdinalIgnoreCase))
                    {
                        dr[dc.ColumnName] = row[dc.ColumnName];
                    }
                }
                this.bandedGridView.EndUpdate();
            }
        }

        private void ResetFirstColumnLink()
        {
            int columnCount = this.bandedGridView.Columns.Count;
            if (columnCount < 1) return;

            if (_dataFormLink)
            {
                // Columns[0] is the first column added, which is a helper column when those are
                // shown. Its link click opens the record form through btnOpenDoc_Click.
                GridColumn gcFirst = bandedGridView.Columns[0];

                RepositoryItemHyperLinkEdit item = new RepositoryItemHyperLinkEdit();
                gcFirst.ColumnEdit = item;
                gcFirst.OptionsColumn.AllowFocus = true;
                gcFirst.OptionsColumn.AllowEdit = true;
                item.Click += new EventHandler(btnOpenDoc_Click);
            }
        }

        private void RefreshDicRow(DataRow currDR, DataRow refreshRow, DataColumnModel dcm)
        {

            // An editable dictionary stores the display text in the column itself. Otherwise the
            // code goes in the column and the text in "<column>.Text".
            if (dcm.DicEditable == "true")
            {
                refreshRow[dcm.ColumnName] = currDR[dcm.DicDisplayMember];
            }
            else
            {
                refreshRow[dcm.ColumnName] = currDR[dcm.DicValueMember];
                refreshRow[dcm.ColumnName + ".Text"] = currDR[dcm.DicDisplayMember];
            }
            // Columns the dictionary row shares with the target are copied only where the target
            // is still empty, so values already set on the new row are kept.
            foreach (DataColumn dc in currDR.Table.Columns)
            {
                if (refreshRow.Table.Columns.Contains(dc.ColumnName) && refreshRow[dc.ColumnName].ToString() == "")
                {
                    refreshRow[dc.ColumnName] = currDR[dc.ColumnName];
                }
            }

            RefreshFormulaRow(currDR, refreshRow, dcm);
        }

        private void RefreshFormulaRow(DataRow currDR, DataRow refreshRow, DataColumnModel dcm)
        {
            if (String.IsNullOrEmpty(dcm.DicReference)) return;

            // DicReference pairs have the form "target=source" separated by semicolons, e.g.
            // "unit=unit_name;price=std_price". Pairs without exactly one "=" are skipped.
            String[] references = dcm.DicReference.Split(';');
            foreach (String reference in references)
            {
                String[] refs = reference.Split('=');
                if (refs.Length == 2)
                {
                    String refColumnName = refs[0].Trim();
                    String currColumnName = refs[1].Trim();
                    Object currColumnValue = currDR[currColumnName];
                    if (currColumnValue != null)
                    {
                        refreshRow[refColumnName] = currColumnValue;
                    }
                    String suffix = ".Text";
                    // If the source has a matching ".Text" column, that display text is copied to
                    // the target's ".Text" column too.
                    if (currDR.Table.Columns.Contains(currColumnName + suffix))
                    {
                        refreshRow[refColumnName + suffix] = currDR[currColumnName + suffix];
                    }
                }
            }
        }

        private String compute(String textLine, String toSearch, String replacement)
        {
            // An empty value becomes the literal null, and a negative value is wrapped in
            // parentheses. E.g. "a-b" with b = "-3" becomes "a-(-3)" instead of "a--3".
            if (String.IsNullOrEmpty(replacement))
            {
                replacement = "null";
            }
            if (replacement.StartsWith("-"))
            {
                replacement = "(" + replacement + ")";
            }
            textLine = textLine.Replace(toSearch, replacement);
            return textLine;
        }

        private void RefreshFormulaRow(DataRow currRow)
        {
            if (currRow == null) return;

            // Recomputes every formula column of the row in model order, so a formula that reads
            // another formula column sees that column's value from this same pass if it comes
            // earlier in the list.
            foreach (DataColumnModel dcm in dataModel.Columns)
            {
                RefreshFormulaRow(currRow, dcm);
            }
        }

        private void RefreshFormulaRow(DataRow currRow, DataColumnModel dcm)
        {
            if (currRow == null || String.IsNullOrEmpty(dcm.DataFormula))
            {
                return;
            }
            // The formula is lower-cased, so both placeholders and column tokens are looked up in
            // lower case.
            String dataFormula = dcm.DataFormula.ToLower();

            String[] formulaStrs;
            List<String> formulaList;

            // Parent-row placeholders are filled first. Their column names are looked up in PRow
            // without a check, so every placeholder must name a PRow column.
            if (this.PRow != null)
            {
                List<String> keywordList = new List<String>();
                MatchCollection matches = Regex.Matches(dataFormula, c_datefilter2, RegexOptions.IgnoreCase);
                foreach (Match mch in matches)
                {
                    keywordList.Add(mch.Value);
                }
                keywordList.Sort(new Comparison<string>(compareString));

                foreach (String keyword in keywordList)
                {
                    // The placeholder without its "@" names the PRow column, e.g. "@rate" reads
                    // PRow["rate"].
                    dataFormula = compute(dataFormula, keyword, this.PRow[keyword.Substring(1)].ToString());
                }
            }

            // The formula is split on operator and parenthesis characters, and each token that
            // names a column of the row is replaced by that row's value. Tokens are sorted longest
            // first, so a longer name such as "qty2" or "aqty" is replaced before the "qty" it
            // contains and is not half-replaced. Empty tokens from adjacent operators never match
            // a column and are skipped.
            formulaStrs = dataFormula.Split('+', '-', '*', '/', '(', ')');
            formulaList = new List<String>();
            formulaList.AddRange(formulaStrs);
            formulaList.Sort(new Comparison<string>((x, y) => y.Length - x.Length));

            foreach (String formulaStr in formulaList)
            {
                if (currRow.Table.Columns.Contains(formulaStr))
                {
                    dataFormula = compute(dataFormula, formulaStr, currRow[formulaStr].ToString());
                }
            }
            // DataTable.Compute evaluates the text expression. E.g. "price*qty" with price 2.5 and
            // qty 4 becomes "2.5*4", which evaluates to 10.
            using (DataTable tempDt = new DataTable())
            {
                currRow[dcm.ColumnName] = tempDt.Compute(dataFormula, "");
            }
        }

        public DataRow GetSelectedRow()
        {
            DataRow selectRow = null;
            int rowHandle = this.bandedGridView.FocusedRowHandle;
            // The focused handle is negative when nothing is focused or a group row has focus, and
            // then null is returned.
            if (rowHandle > -1)
            {
                selectRow = this.bandedGridView.GetDataRow(rowHandle);
            }
            return selectRow;
        }

        public DataRow GetDataRow(Object keyValue)
        {
            if (DataSource == null)
                return null;

            // Looks the key up as quoted text and returns the first match, or null when there is
            // none or no data is loaded.
            DataRow[] drRet = DataSource.Tables[0].Select(String.Format("{0}='{1}'", this.KeyField, keyValue));
            return drRet.Length == 0 ? null : drRet[0];
        }

        public DataRow[] GetCheckedRows()
        {
            DataRow[] rets;
            // In check mode, every non-deleted row holding "true" is returned. Otherwise the
            // focused row alone, or an empty array, never null.
            if (ShowCheckedColumn)
            {
                List<DataRow> selRows = new List<DataRow>();
                foreach (DataRow r in this.dataSource.Tables[0].Rows)
                {
                    if (r.RowState == DataRowState.Deleted) continue;
                    if (r["checkcolumn"].ToString() == "true")
                    {
                        selRows.Add(r);
                    }
                }
                rets = new DataRow[selRows.Count];
                selRows.CopyTo(rets);
            }
            else
            {
                DataRow selRow = GetSelectedRow();
                if (selRow != null)
                {
                    rets = new DataRow[]{selRow};
                }
                else
                {
                    rets = new DataRow[0];
                }
            }
            return rets;
        }

        public bool ValidateData(out String errorMessage)
        {
            errorMessage = null;
            bool ret = true;
            foreach (DataColumnModel dcm in this.requiredColumns)
            {
                // A column is empty when it is null or, for columns where the comparison is
                // allowed, equal to ''. The '' test runs inside try because it can throw for
                // columns whose type does not compare with a string.
                DataRow[] emptyRows = this.dataSource.Tables[0].Select(String.Format("{0} is null", dcm.ColumnName));
                DataRow[] emptyRows2 = null;
                try
                {
                    emptyRows2 = this.dataSource.Tables[0].Select(String.Format("{0}=''", dcm.ColumnName));
                }
                catch (Exception)
                {
                }
                // The first empty required column stops the check, so the message names only that
                // column.
                if ((emptyRows != null && emptyRows.Length > 0) || (emptyRows2 != null && emptyRows2.Length > 0))
                {
                    errorMessage = dcm.DisplayName + "不允许为空，清先输入！";
                    ret = false;
                    break;
                }
            }
            return ret;
        }

        public bool SaveData(out String errorMessage)
        {
            bool ret = ValidateData(out errorMessage);
            if (ret)
            {
                // Only a valid set is sent. The BeforeSave callback goes along to UpdateDataView.
                ret = DataService.UpdateDataView(dataID, dataSource, out errorMessage, this.callBeforeSave);
                if (ret)
                {
                    // Accepting changes after a successful save makes the saved state the new
                    // baseline, so the next save sends only later edits.
                    this.dataSource.AcceptChanges();
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns the first dictionary column of the model, or null. NewRow2 uses it for batch
        /// creation.
        /// </summary>
        private DataColumnModel GetDicColumn()
        {
            DataColumnModel ret = null;
            foreach (DataColumnModel d in this.dataModel.Columns)
            {
                if (d.IsDicColumn())
                {
                    ret = d;
                    break;
                }
            }
            return ret;
        }

        public bool NewRow2(out String strMessage)
        {
            return NewRow2(null, out strMessage);
        }

        public bool NewRow2(Dictionary<String, Object> defaultValues, out String strMessage)
        {
            strMessage = null;
            int newCount = 1;
            DataRow[] selDirRow = null;
            DataSet createDataSource = null;
            DataColumnModel dcm = GetDicColumn();
            // In batch mode the user picks dictionary rows first and one new row is created per
            // pick. Cancelling the picker returns true without creating anything.
            if (this.detailModel != null && this.detailModel.BatchNewRow == "true" && dcm != null)
            {
                selDirRow = this.PopupDicGridView(true, dcm, null);
                if (selDirRow == null)
                {
                    return true;
                }
                newCount = selDirRow.Length;
            }
            // The server builds the requested number of default rows for this data id and foreign
            // key.
            createDataSource = DataService.CreateDataViewRow(dataID, fkField, fkValue, newCount, false, out strMessage);
            if (createDataSource != null && createDataSource.Tables[0].Rows.Count > 0)
            {
                // Columns the server returns but the grid table lacks are added as untyped columns
                // so ImportRow keeps their values.
                foreach (DataColumn dc in createDataSource.Tables[0].Columns)
                {
                    if (!this.dataSource.Tables[0].Columns.Contains(dc.ColumnName))
                    {
                        this.dataSource.Tables[0].Columns.Add(dc.ColumnName);
                    }
                }
                for(int i=0;i<createDataSource.Tables[0].Rows.Count;i++)
                {
                    DataRow r=createDataSource.Tables[0].Rows[i];
                    // The foreign key is set on every new row whenever a foreign key field is
                    // configured.
                    if (!String.IsNullOrEmpty(fkField)) r[fkField] = fkValue;
                    // The i-th new row is filled from the i-th picked dictionary row, unless the
                    // dictionary column is the key column.
                    if (selDirRow != null && !String.Equals(dcm.ColumnName, this.KeyField))
                    {
                        RefreshDicRow(selDirRow[i], r, dcm);
                    }
                    // Caller default values are applied last and overwrite server and dictionary
                    // values.
                    if (defaultValues != null)
                    {
                        foreach (String defaultColumnName in defaultValues.Keys)
                        {
                            r[defaultColumnName] = defaultValues[defaultColumnName];
                        }
                    }
                    // ImportRow adds a copy to the grid table, so the new rows go out with the
                    // next SaveData.
                    this.dataSource.Tables[0].ImportRow(r);
                }
            }
            // Returns true whenever the server answered, even with no rows.
            return createDataSource != null;
        }

        public bool NewRow(out String strMessage)
        {
            strMessage = null;

            // Read-only grids add records in a separate form keyed by pkeyValue, and the grid
            // reloads when that form closes.
            if (isReadOnly)
            {
                String strFKValue = this.pkeyValue == null ? "" : this.pkeyValue.ToString();
                DataService.OpenAddForm(this.dataModel.DataName, this.dataID, this.fkField, strFKValue, null, (Object fs, EventArgs fe) => { LoadData(); });
                return true;
            }
            else
            {
                return NewRow2(out strMessage);
            }
        }

        /// <summary>
        /// The check methods do nothing unless the check column is shown and data is loaded. They
        /// write the same "true" and DBNull values the check editor uses.
        /// </summary>
        public void CheckAll()
        {
            if (this.ShowCheckedColumn && this.DataSource != null)
            {
                this.bandedGridView.BeginUpdate();
                foreach (DataRow dr in this.DataSource.Tables[0].Rows)
                {
                    // Deleted rows are skipped because reading or writing their values throws.
                    if (dr.RowState == DataRowState.Deleted) continue;
                    dr["checkcolumn"] = "true";
                }
                this.bandedGridView.EndUpdate();
            }
        }

        public void ReverseCheck()
        {
            if (this.ShowCheckedColumn && this.DataSource != null)
            {
                this.bandedGridView.BeginUpdate();
                foreach (DataRow dr in this.DataSource.Tables[0].Rows)
                {
                    if (dr.RowState == DataRowState.Deleted) continue;
                    // Each row flips its mark, e.g. ticked rows 1 and 3 of 4 become rows 2 and 4.
                    if (dr["checkcolumn"].ToString() == "true")
                    {
                        dr["checkcolumn"] = DBNull.Value;
                    }
                    else
                    {
                        dr["checkcolumn"] = "true";
                    }
                }
                this.bandedGridView.EndUpdate();
            }
        }

        public void UnCheckAll()
        {
            if (this.ShowCheckedColumn && this.DataSource != null)
            {
                // The ticked rows are collected before clearing, because GetCheckedRows reads the
                // marks being changed.
                DataRow[] selDRs = GetCheckedRows();
                this.bandedGridView.BeginUpdate();
                foreach (DataRow dr in selDRs)
                {
                    dr["checkcolumn"] = DBNull.Value;
                }
                this.bandedGridView.EndUpdate();
            }
        }

        public void CheckCurrent()
        {
            if (this.ShowCheckedColumn && this.DataSource != null)
            {
                // Every mark is cleared first, so without a focused row the result is that no row
                // is ticked.
                UnCheckAll();

                if (this.bandedGridView.FocusedRowHandle < 0) return;

                this.bandedGridView.BeginUpdate();
                DataRow r = this.bandedGridView.GetDataRow(this.bandedGridView.FocusedRowHandle);
                if (r != null)
                {
                    r["checkcolumn"] = "true";
                }
                this.bandedGridView.EndUpdate();
            }
        }

        public void SetCheckValues(String checkValues)
        {
            if (this.ShowCheckedColumn && this.DataSource != null && !String.IsNullOrEmpty(checkValues))
            {
                this.bandedGridView.BeginUpdate();
                String[] keyValues = checkValues.Split(',');
                foreach(String keyValue in keyValues)
                {
                    // Keys come from a comma list, with empty entries skipped. E.g. "1,2,,5" ticks
                    // the rows with keys 1, 2 and 5. Keys with no row are ignored.
                    if (String.IsNullOrEmpty(keyValue)) continue;
                    DataRow row = GetDataRow(keyValue);
                    if (row != null)
                    {
                        row["checkcolumn"] = "true";
                    }
                }
                this.bandedGridView.EndUpdate();
            }
        }

        private void btnInPlaceSave_Click(Object sender, EventArgs e)
        {
            String errorMessage = null;
            // The toolbar edit button saves the pending in-place edits and reports the result.
            bool ret = SaveData(out errorMessage);
            if (ret)
            {
                BIMHelper.ShowMessage("数据修改保存成功！");
            }
            else
            {
                BIMHelper.ShowMessage(errorMessage);
            }
        }

        public void ShowCheckBoxPanel()
        {
            this.checkPanel.Show();
        }

        public void HideCheckBoxPanel()
        {
            this.checkPanel.Hide();
        }

        private void btnCheckAll_Click(Object sender, EventArgs e)
        {
            CheckAll();
        }

        private void btnReverseCheck_Click(Object sender, EventArgs e)
        {
            ReverseCheck();
        }

        private void btnCheckCurr_Click(Object sender, EventArgs e)
        {
            CheckCurrent();
        }

        #endregion


        #region 内部方法


        /// <summary>
        /// Disposes the designer components container together with the control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion


        #region Designer Methods

        /// <summary>
        /// The grid, toolbar and check panel come from InitializeComponent. Columns and data come
        /// later through LoadData or ShowResult.
        /// </summary>
        public EZGridViewPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Designer layout: the toolbar and check panel dock at the top and the grid fills the
        /// rest. The check panel and the workflow button start hidden until ShowCheckBoxPanel or
        /// CreateGridColumns shows them.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EZGridViewPanel));
            this.gridControl = new DevExpress.XtraGrid.GridControl();
            this.bandedGridView = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridView();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.btnSearch = new System.Windows.Forms.ToolStripButton();
            this.btnAdd = new System.Windows.Forms.ToolStripButton();
            this.btnDel = new System.Windows.Forms.ToolStripButton();
            this.btnDownload = new System.Windows.Forms.ToolStripButton();
            this.btnWorkflow = new System.Windows.Forms.ToolStripButton();
            this.btnEdit = new System.Windows.Forms.ToolStripButton();
            this.checkPanel = new System.Windows.Forms.Panel();
            this.btnCheckCurr = new System.Windows.Forms.Button();
            this.btnReverseCheck = new System.Windows.Forms.Button();
            this.btnCheckAll = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bandedGridView)).BeginInit();
            this.toolStrip.SuspendLayout();
            this.checkPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // gridControl
            // 
            this.gridControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridControl.EmbeddedNavigator.Margin = new System.Windows.Forms.Padding(4);
            this.gridControl.EmbeddedNavigator.Name = "";
            this.gridControl.Location = new System.Drawing.Point(4, 82);
            this.gridControl.LookAndFeel.UseDefaultLookAndFeel = false;
            this.gridControl.LookAndFeel.UseWindowsXPTheme = true;
            this.gridControl.MainView = this.bandedGridView;
            this.gridControl.Margin = new System.Windows.Forms.Padding(4);
            this.gridControl.Name = "gridControl";
            this.gridControl.Size = new System.Drawing.Size(763, 649);
            this.gridControl.TabIndex = 0;
            this.gridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.bandedGridView});
            // 
            // bandedGridView
            // 
            this.bandedGridView.GridControl = this.gridControl;
            this.bandedGridView.Name = "bandedGridView";
            this.bandedGridView.OptionsView.ShowFooter = true;
            this.bandedGridView.OptionsView.ShowGroupPanel = false;
            this.bandedGridView.OptionsView.ShowIndicator = false;
            this.bandedGridView.CustomColumnDisplayText += new DevExpress.XtraGrid.Views.Base.CustomColumnDisplayTextEventHandler(this.EZGridViewPanel_CustomColumnDisplayText);
            // 
            // toolStrip
            // 
            this.toolStrip.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnSearch,
            this.btnAdd,
            this.btnDel,
            this.btnDownload,
            this.btnWorkflow,
            this.btnEdit});
            this.toolStrip.Location = new System.Drawing.Point(4, 4);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Padding = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.toolStrip.Size = new System.Drawing.Size(763, 33);
            this.toolStrip.TabIndex = 1;
            this.toolStrip.Text = "toolStrip1";
            // 
            // btnSearch
            // 
            this.btnSearch.Image = ((System.Drawing.Image)(resources.GetObject("btnSearch.Image")));
            this.btnSearch.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSearch.Name = "btnSearch";
            this.btnSearch.Size = new System.Drawing.Size(74, 28);
            this.btnSearch.Text = "刷  新 ";
            this.btnSearch.Click += new System.EventHandler(this.button4_Click);
            // 
            // btnAdd
            // 
            this.btnAdd.Image = ((System.Drawing.Image)(resources.GetObject("btnAdd.Image")));
            this.btnAdd.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(74, 28);
            this.btnAdd.Text = "新  增 ";
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // btnDel
            // 
            this.btnDel.Image = ((System.Drawing.Image)(resources.GetObject("btnDel.Image")));
            this.btnDel.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnDel.Name = "btnDel";
            this.btnDel.Size = new System.Drawing.Size(74, 28);
            this.btnDel.Text = "删  除 ";
            this.btnDel.Click += new System.EventHandler(this.toolStripButtonDelete_Click);
            // 
            // btnDownload
            // 
            this.btnDownload.ForeColor = System.Drawing.Color.Black;
            this.btnDownload.Image = ((System.Drawing.Image)(resources.GetObject("btnDownload.Image")));
            this.btnDownload.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnDownload.Name = "btnDownload";
            this.btnDownload.Size = new System.Drawing.Size(74, 28);
            this.btnDownload.Text = "下  载 ";
            this.btnDownload.Click += new System.EventHandler(this.btnDownload_Click);
            // 
            // btnWorkflow
            // 
            this.btnWorkflow.Image = ((System.Drawing.Image)(resources.GetObject("btnWorkflow.Image")));
            this.btnWorkflow.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnWorkflow.Name = "btnWorkflow";
            this.btnWorkflow.Size = new System.Drawing.Size(74, 28);
            this.btnWorkflow.Text = "流  程 ";
            this.btnWorkflow.Visible = false;
            this.btnWorkflow.Click += new System.EventHandler(this.btnWorkflow_Click);
            // 
            // btnEdit
            // 
            this.btnEdit.Image = ((System.Drawing.Image)(resources.GetObject("btnEdit.Image")));
            this.btnEdit.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnEdit.Name = "btnEdit";
            this.btnEdit.Size = new System.Drawing.Size(74, 28);
            this.btnEdit.Text = "编  辑 ";
            this.btnEdit.Click += new System.EventHandler(this.btnInPlaceSave_Click);
            // 
            // checkPanel
            // 
            this.checkPanel.Controls.Add(this.btnCheckCurr);
            this.checkPanel.Controls.Add(this.btnReverseCheck);
            this.checkPanel.Controls.Add(this.btnCheckAll);
            this.checkPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.checkPanel.Location = new System.Drawing.Point(4, 37);
            this.checkPanel.Margin = new System.Windows.Forms.Padding(4);
            this.checkPanel.Name = "checkPanel";
            this.checkPanel.Size = new System.Drawing.Size(763, 45);
            this.checkPanel.TabIndex = 2;
            this.checkPanel.Visible = false;
            // 
            // btnCheckCurr
            // 
            this.btnCheckCurr.Location = new System.Drawing.Point(206, 4);
            this.btnCheckCurr.Margin = new System.Windows.Forms.Padding(4);
            this.btnCheckCurr.Name = "btnCheckCurr";
            this.btnCheckCurr.Size = new System.Drawing.Size(120, 34);
            this.btnCheckCurr.TabIndex = 2;
            this.btnCheckCurr.Text = "勾选当前行";
            this.btnCheckCurr.UseVisualStyleBackColor = true;
            this.btnCheckCurr.Click += new System.EventHandler(this.btnCheckCurr_Click);
            // 
            // btnReverseCheck
            // 
            this.btnReverseCheck.Location = new System.Drawing.Point(106, 4);
            this.btnReverseCheck.Margin = new System.Windows.Forms.Padding(4);
            this.btnReverseCheck.Name = "btnReverseCheck";
            this.btnReverseCheck.Size = new System.Drawing.Size(90, 34);
            this.btnReverseCheck.TabIndex = 1;
            this.btnReverseCheck.Text = "反  选";
            this.btnReverseCheck.UseVisualStyleBackColor = true;
            this.btnReverseCheck.Click += new System.EventHandler(this.btnReverseCheck_Click);
            // 
            // btnCheckAll
            // 
            this.btnCheckAll.Location = new System.Drawing.Point(8, 4);
            this.btnCheckAll.Margin = new System.Windows.Forms.Padding(4);
            this.btnCheckAll.Name = "btnCheckAll";
            this.btnCheckAll.Size = new System.Drawing.Size(90, 34);
            this.btnCheckAll.TabIndex = 0;
            this.btnCheckAll.Text = "全选";
            this.btnCheckAll.UseVisualStyleBackColor = true;
            this.btnCheckAll.Click += new System.EventHandler(this.btnCheckAll_Click);
            // 
            // EZGridViewPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gridControl);
            this.Controls.Add(this.checkPanel);
            this.Controls.Add(this.toolStrip);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "EZGridViewPanel";
            this.Padding = new System.Windows.Forms.Padding(4);
            this.Size = new System.Drawing.Size(771, 735);
            ((System.ComponentModel.ISupportInitialize)(this.gridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bandedGridView)).EndInit();
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.checkPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

#endregion


        /// <summary>
        /// Columns stretch to fill the grid only while their total width fits. E.g. a total of 600
        /// in a 760-wide grid stretches, while a total of 900 keeps the set widths.
        /// </summary>
        void EZGridViewPanel_SizeChanged(object sender, EventArgs e)
        {
            bandedGridView.OptionsView.ColumnAutoWidth = TotalColumnWidth < gridControl.Width;
        }

        /// <summary>
        /// Opens the focused record's form by key, read-only when table roles deny editing. The row
        /// is reloaded from the server when the form closes, but only if editing was allowed.
        /// </summary>
        private void btnOpenDoc_Click(Object sender, EventArgs args)
        {
            DataRow dr = this.GetSelectedRow();
            if (dr != null)
            {
                String keyValue = dr[this.KeyField].ToString();
                DataService.OpenDataForm(this.Title, this.dataID, keyValue, !allowEditor, null, 
                    (Object fs, EventArgs fe) => 
                    { 
                        if (allowEditor) RefreshRow(dr); 
                    });
            }
        }

    }
}
