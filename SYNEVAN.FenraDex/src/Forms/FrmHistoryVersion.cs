/*
 * Shows the stored versions of one server file in a grid and lets the user preview, save, export
 * or compare them. The constructors record the file id and pick which column holds the version
 * number, and one of them takes the version rows ready-made. OnLoad sets button visibility, then
 * fills the grid either from that data or from DataUtility. Focus changes copy the selected row's
 * description text into the read-only box. Preview, Save As and the two-version compare all
 * download through GetFile, which also validates the drawing and repoints its external references;
 * the spool compare buttons instead fetch source paths from a web service.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using Newtonsoft.Json;
using SYNEVAN.FenraDex.CADExt;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// Read-only version browser whose grid is built in code rather than in InitializeComponent.
    /// </summary>
    public class FrmHistoryVersion : BaseForm
    {
        /// <summary>
        /// Column that holds the version number: "主版本号" for the id-based constructor, "VersionID"
        /// when a DataSet is passed in. It sets the grid's sort order, the version passed to the
        /// download and the suffix in temporary file names.
        /// </summary>
        private string _versionField;
        /// <summary>
        /// Cached file name with extension. GetFileFullName fills it lazily, and only once a
        /// positive file id is known.
        /// </summary>
        private string _fileFullName;
        private GridControl _gridControl;
        private GridView _gridView;
        /// <summary>
        /// Version rows, whose first table is bound to the grid. It stays null until
        /// LoadHistoryVersions queries the server, unless the DataSet constructor supplied it.
        /// </summary>
        private DataSet _dataSource;
        /// <summary>
        /// Server file id. The DataSet constructor sets it to -1 while chaining, then replaces it
        /// with the FileID of the first row.
        /// </summary>
        private int _fileID;
        private string _currentFilePath;
        private string _dataSourceGuid;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panMain;
        private System.Windows.Forms.Panel panBottomButtons;
        private System.Windows.Forms.GroupBox gbDesc;
        private System.Windows.Forms.GroupBox gbGrid;
        private System.Windows.Forms.TextBox txtVersionDesc;
        private System.Windows.Forms.Button btnGetFile;
        private System.Windows.Forms.Button btnPreview;
        private System.Windows.Forms.Button btnSaveAs;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Button btnCompareTZ;
        private System.Windows.Forms.Button btnCompareCad;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem TSMDwg;
        private System.Windows.Forms.ToolStripMenuItem tsmiTZ;

        /// <summary>
        /// Order matters here: InitializeComponent must run before CreateGrid, because CreateGrid
        /// adds the grid into gbGrid.
        /// </summary>
        public FrmHistoryVersion(string dataSourceGuid, int fileID, string currentFilePath)
        {
            _versionField = null;
            _fileFullName = null;
            components = null;
            InitializeComponent();
            _fileID = fileID;
            _currentFilePath = currentFilePath;
            _dataSourceGuid = dataSourceGuid;
            // With fileID -1 (the chained call from the DataSet constructor) this returns null,
            // because GetFileFullName queries only when _fileID > 0.
            _fileFullName = GetFileFullName();
            _versionField = "主版本号";
            CreateGrid();
            // 在精简版时隐藏如下按钮：
            if (BIMConfig.IsFenraDexBaseVersion)
            {
                btnGetFile.Visible = false;
            }
        }

        /// <summary>
        /// Chains with -1 so the base constructor builds the UI without a server lookup, then takes
        /// the real id from the first data row. The passed DataSet therefore needs a first table
        /// with at least one row that has a FileID. Setting _dataSource here makes
        /// LoadHistoryVersions skip its own query.
        /// </summary>
        public FrmHistoryVersion(string dataSourceGuid, DataSet fileVersions, string currentFilePath)
            : this(dataSourceGuid, -1, currentFilePath)
        {
            _fileID = Convert.ToInt32(fileVersions.Tables[0].Rows[0]["FileID"]);
            _versionField = "VersionID";
            _dataSource = fileVersions;
            // _fileFullName is still null from the chained call, so this performs the real lookup
            // by the new id.
            _fileFullName = GetFileFullName();
        }

        /// <summary>
        /// AutoPopulateColumns is off, so the only grid columns are those LoadHistoryVersions adds
        /// by hand. MultiSelect is needed because CompareFile requires exactly two selected rows.
        /// </summary>
        private void CreateGrid()
        {
            _gridControl = new GridControl();
            _gridControl.Dock = DockStyle.Fill;
            _gridView = new GridView();
            _gridView.FocusedRowChanged += OnFocusedRowChanged;
            _gridView.OptionsView.ShowAutoFilterRow = false;
            _gridView.OptionsView.ShowGroupPanel = false;
            _gridView.OptionsView.ColumnAutoWidth = false;
            _gridView.OptionsSelection.MultiSelect = true;
            _gridView.OptionsBehavior.AutoPopulateColumns = false;
            _gridView.GridControl = _gridControl;

            _gridControl.MainView = _gridView;
            _gridControl.LookAndFeel.SetWindowsXPStyle();
            _gridControl.ViewCollection.Add(_gridView);
            gbGrid.Controls.Add(_gridControl);
        }

        public string VersionField
        {
            get { return _versionField; }
        }

        /// <summary>
        /// Runs after the constructor, so the configuration checks in InitButtonsVisible are
        /// applied on top of the base-version hiding done there. The version list is loaded only
        /// after button visibility is set.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            Activate();
            base.OnLoad(e);
            #region 根据配置设置按钮可见性
            InitButtonsVisible();
            #endregion

            LoadHistoryVersions();
        }

        /// <summary>
        /// Applies the name-based width rules to every column already added to the view.
        /// </summary>
        public static void ResetGridColumns(GridView gv)
        {
            foreach (GridColumn col in gv.Columns)
            {
                SetColumnWidth(col);
            }
        }

        /// <summary>
        /// The order of checks matters. "创建日期" and "修改日期" hit the first branch (180) before the
        /// general "日期" test (120). A column such as "审核日期" therefore gets 120, and any name
        /// without these keys gets 60.
        /// </summary>
        private static void SetColumnWidth(GridColumn col)
        {
            if (col.FieldName == "创建日期" || col.FieldName == "修改日期")
            {
                col.Width = 180;
            }
            else if (col.FieldName == "文件名称")
            {
                col.Width = 140;
            }
            else if (col.FieldName == "驳回意见" || col.FieldName == "备注")
            {
                col.Width = 80;
            }
            else if (col.FieldName.Contains("日期"))
            {
                col.Width = 120;
            }
            else
            {
                col.Width = 60;
            }
        }

        /// <summary>
        /// Reads rows from the given DataSet or, if none was given, from DataUtility by _fileID.
        /// Any exception is shown as a message instead of being thrown. EndUpdate in finally keeps
        /// the BeginUpdate call balanced even on error.
        /// </summary>
        private void LoadHistoryVersions()
        {
            try
            {
                _gridView.BeginUpdate();

                if (_dataSource == null)
                {
                    _dataSource = DataUtility.GetFileHistoryVersion(_fileID);
                }

                foreach (DataColumn item in _dataSource.Tables[0].Columns)
                {
                    string columnName = item.ColumnName;
                    // Only columns accepted by BIMHelper.ExistCN become grid columns. The rest
                    // stay in the table, so handlers can still read them (for example "UID_FILE")
                    // through GetDataRow.
                    if (BIMHelper.ExistCN(columnName))
                    {
                        var col = _gridView.Columns.AddField(columnName);
                        col.Caption = columnName;
                        col.Visible = true;
                        col.OptionsColumn.AllowEdit = false;
                        col.OptionsColumn.AllowFocus = false;
                        col.OptionsColumn.AllowGroup = DefaultBoolean.False;
                        // DateTime columns get a minute-precision display format. Other types show
                        // their default text.
                        if (item.DataType == typeof(DateTime))
                        {
                            col.DisplayFormat.FormatType = FormatType.Custom;
                            col.DisplayFormat.FormatString = "yyyy-MM-dd HH:mm";
                        } 
                    } 
                } 

                ResetGridColumns(_gridView);
                // Sorts the bound view, for example "主版本号 DESC", so versions 1, 2 and 3 appear as
                // 3, 2, 1. GetDataRow still returns the underlying DataRow for each handle.
                _dataSource.Tables[0].DefaultView.Sort = string.Format("{0} DESC", _versionField);
                _gridControl.DataSource = _dataSource.Tables[0].DefaultView;
            }
            catch (Exception ex)
            {
                BIMHelper.ShowMessage("查询历史版本出错。" + ex.Message);
            }
            finally
            {
                _gridView.EndUpdate();
            } 
        }

        /// <summary>
        /// Clears the box first, so a negative handle (no data row focused) leaves it empty. "备注"
        /// is preferred over "修改描述" when the table has both.
        /// </summary>
        private void OnFocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            txtVersionDesc.Text = string.Empty;
            if (e.FocusedRowHandle > -1)
            {
                DataRow row = _gridView.GetDataRow(e.FocusedRowHandle); // 获取行对象
                if (_dataSource.Tables[0].Columns.Contains("备注"))
                {
                    txtVersionDesc.Text = row["备注"].ToString(); // 修改描述
                }
                else if (_dataSource.Tables[0].Columns.Contains("修改描述"))
                {
                    txtVersionDesc.Text = row["修改描述"].ToString(); // 修改描述
                }
            } 
        }

        /// <summary>
        /// Brings the dialog to the foreground once it is first displayed, as OnLoad does before
        /// loading.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            Activate();
        }

        /// <summary>
        /// 下载一个历史版本，存储在指定目录下
        /// </summary>
        private bool GetFile(string fileName, DataRow row, string destFilePath, ref string error)
        {
            // Downloads the version named in row[_versionField] of _fileID to destFilePath. The
            // progress window is disposed as soon as the download call returns.
            bool okInternet = false;
            BIMFile bimfile = new BIMFile("正在下载文件");
            int downFileVersion = Convert.ToInt32(row[_versionField]);
            // Project directory that the external reference paths are rewritten against after a
            // successful download.
            var currentProDirectory = BIMDesignPanel.Instance.PrjNameDirectory;
            using (var progress = new Progress(bimfile.DownloadStep, "正在下载" + System.IO.Path.GetFileName(destFilePath) + "，请稍等...." ))
            {
                okInternet = bimfile.DownloadCADProjectFile(progress, _fileID, downFileVersion, destFilePath, 1, ref error);
            } 

            if (okInternet)
            {
                // A downloaded file that fails the read check makes the method return false, and
                // error keeps whatever the download left in it.
                if (!DwgHelper.CheckReadDwgFile(destFilePath, true))
                {
                    return false;
                }

                BIMHelper.CheckExtRefFiles(_fileID, destFilePath, 1, true); // 检查外部参照
                CadUtility.UpdateXrefReferencePaths(destFilePath, currentProDirectory, true); // 自动更新外参的路径
            }

            return okInternet;
        }

        /// <summary>
        /// 预览
        /// </summary>
        private void OnPreview(object sender, EventArgs e)
        {
            // A negative handle means no data row is focused, so nothing is downloaded.
            var rowHandle = _gridView.FocusedRowHandle;
            if (rowHandle < 0)
            {
                BIMHelper.ShowMessage("请选择一个版本。");
                return;
            }

            string err = null;
            var row = _gridView.GetDataRow(rowHandle); // 获取行对象
            var ext = Path.GetExtension(_fileFullName);
            var tempFilePath = Path.Combine(BIMHelper.TempDirectory, _fileFullName);
            // Adds the version before the extension: for "A.dwg" and version 3 the path becomes
            // TempDirectory\A_version_3.dwg.
            tempFilePath = tempFilePath.Insert(tempFilePath.Length - ext.Length, "_version_" + row[_versionField].ToString());
            bool okInternet = GetFile("文件[" + row[_versionField] + "]", row, tempFilePath, ref err);

            if (okInternet)
            {
                if (ext.Equals(BIMConfig.RarZipExtname, StringComparison.OrdinalIgnoreCase))
                {
                    // Archives are extracted first. tempFilePath is replaced by ref with the
                    // extracted file, and ext is recomputed so the dwg test below applies to the
                    // extracted file.
                    BIMHelper.UnZip(tempFilePath, ref tempFilePath);
                    ext = Path.GetExtension(tempFilePath);
                }

                // Dwg files open in the preview. Any other type is opened as a document in a new
                // session, and the dialog then closes.
                if (ext.Equals(BIMConfig.DwgExtname, StringComparison.OrdinalIgnoreCase))
                {
                    BIMHelper.PreviewDwgFile(tempFilePath); // 预览
                }
                else
                {
                    BIMSession session = BIMSession.Create();
                    session.OpenDocument(tempFilePath);
                }   

                this.Close();
            }
            else
            {
                BIMHelper.ShowMessage("文件下载失败。原因：" + err);
            }
        }

        private string GetFileFullName()
        {
            // Lazy lookup: it returns the cached name if set. Otherwise it queries by id, or
            // returns null when the id is not positive.
            if (string.IsNullOrEmpty(_fileFullName) && _fileID > 0)
            {
                _fileFullName = DataUtility.GetCadFileName(_fileID);
            } 
            return _fileFullName;
        }

        /// <summary>
        /// 另存为
        /// </summary>
        private void OnSaveAs(object sender, EventArgs e)
        {
            // A focused version row is required. The save dialog's filter uses the extension of
            // the stored file name.
            var rowHandle = _gridView.FocusedRowHandle;
            if (rowHandle < 0)
            {
                BIMHelper.ShowMessage("请选择一个版本。");
                return;
            }

            var row = _gridView.GetDataRow(rowHandle); // 获取行对象
            using (var dialog = new SaveFileDialog())
            {
                string err = null;
                var prevName = GetFileFullName();
                var ext = Path.GetExtension(prevName);
                dialog.Title = btnSaveAs.Text;
                dialog.Filter = string.Format(@"ACAD Drawing (*{0})|*{0}", ext);
                // Suggested name: the base name, the literal suffix, the version value and the
                // original extension; for "A.dwg", version 3 gives a name beginning "A-" and
                // ending "3.dwg".
                dialog.FileName = Path.GetFileNameWithoutExtension(prevName) + "-历史版本(" + row[_versionField].ToString() + ext;

                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    string destFilePath = dialog.FileName;
                    bool okInternet = GetFile("文件(" + row[_versionField] + ")", row, destFilePath, ref err);
                    if (okInternet)
                    {
                        // After a successful download the user may open the file; the dialog
                        // closes either way.
                        DialogResult dr = BIMHelper.ShowQuestion("是否打开？");
                        if (dr == DialogResult.Yes)
                        {
                            BIMSession session = BIMSession.Create();
                            session.OpenDocument(destFilePath);
                        }
                        this.Close();
                    } 
                    else 
                    {
                        BIMHelper.ShowMessage("历史版本文件下载失败。原因：" + err);
                    }
                }
            }
        }

        private void OnClose(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 根据配置设置按钮可见性
        /// </summary>
        private void InitButtonsVisible()
        {
            // The compare buttons are hidden in the designer and appear only when
            // "SpoolClientModel" is exactly the string "true" (case-sensitive).
            string val = BIMConfig.GetBIMValue("SpoolClientModel");
            if (val == "true")
            {
                btnCompareCad.Visible = true;
                btnCompareTZ.Visible = true;
            }

            string isRight = BIMConfig.GetBIMValue("RightModel");
            // Under "ShareGrid" the export button is hidden and Save As takes its position, so no
            // gap is left in the button row.
            if (isRight == "ShareGrid") // 对于共享数据盘的权限配置
            {
                btnGetFile.Visible = false;
                btnSaveAs.Location = btnGetFile.Location;
            }
        }

        private void OnCompareHistory(object sender, EventArgs e)
        {
            // Shared by both spool compare buttons, which are told apart by comparing sender with
            // each button reference. The two later blocks are therefore mutually exclusive.
            var rowHandle = _gridView.FocusedRowHandle;
            if (rowHandle < 0)
            {
                BIMHelper.ShowMessage("请选择一个版本。");
                return;
            }

            var button = sender as Button;
            var row = _gridView.GetDataRow(rowHandle); // 获取行对象
            // "UID_FILE" is read from the data row even though ExistCN may have kept it out of the
            // grid's columns.
            int fileUID = Convert.ToInt32(row["UID_FILE"]);
            string destCadFilePath = null;
            string destIdpFilePath = null;
            // Both paths come back from one call. An empty result matters only for the button that
            // was clicked, as the two checks below show.
            GetSpoolFilePath(fileUID, _fileID, out destCadFilePath, out destIdpFilePath);
            if (string.IsNullOrEmpty(destCadFilePath) && button == btnCompareCad)
            {
                BIMHelper.ShowMessage("当前主版本文件在假脱机盘中找不到。");
                return;
            }

            if (string.IsNullOrEmpty(destIdpFilePath) && button == btnCompareTZ)
            {
                BIMHelper.ShowMessage("对比图纸的版本号或版本日期信息是否没记录或填写完整。");
                return;
            }

            string err = null;
            if (button == btnCompareCad)
            {
                using (var dialog = new SaveFileDialog())
                {
                    dialog.Title = @"请选择CAD对比文件将存放的位置：";
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        var bimfile = new BIMFile("下载");
                        using (var progress = new Progress(bimfile.DownloadStep, "正在下载CAD图，请稍等...."))
                        {
                            // Copies the spool file to the chosen location and closes the dialog
                            // on success; on failure the reason is shown.
                            var okInternet = bimfile.DownloadCadFile(progress, destCadFilePath, dialog.FileName, ref err);
                            if (okInternet)
                            {
                                Close();
                            }
                            else
                            {
                                progress.Dispose();
                                BIMHelper.ShowMessage("下载失败，失败原因：" + err);
                            }
                        } 
                    }
                }
            }

            if (button == btnCompareTZ)
            {
                using (var dialog = new SaveFileDialog())
                {
                    dialog.Title = @"请选择图纸对比文件将存放的位置：";
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        var bimfile = new BIMFile("下载");
                        using (var progress = new Progress(bimfile.DownloadStep, "正在下载图纸，请稍等...."))
                        {
                            var okInternet = bimfile.DownloadCadFile(progress, destIdpFilePath, dialog.FileName, ref err);
                            if (okInternet)
                            {
                                Close();
                            }
                            else
                            {
                                BIMHelper.ShowMessage("下载失败，失败原因：" + err);
                            }
                        }
                    }
                }
            } 
        }

        private void GetSpoolFilePath(int fileUID, int fileID, out string destCadFilePath, out string destIdpFilePath)
        {
            // Parameter names are passed to the "GetSpoolFilePath1" web method by key.
            var parms = new Dictionary<string, object>();
            parms["fileUID"] = fileUID;
            parms["fileID"] = fileID;

            using (DataSet ds = WebService.CallDataSet(FileService.FileServiceUrl, "GetSpoolFilePath1", parms))
            {
                // Only the first row of the first returned table is read. A DBNull value becomes
                // an empty string through ToString, which the caller treats as "not found".
                var row = ds.Tables[0].Rows[0];
                destCadFilePath = row["主文件"].ToString();
                destIdpFilePath = row["图纸"].ToString();
            }
        }

        /// <summary>
        /// doStep 1 runs the CAD comparison and 2 the drawing comparison. The selected rows are
        /// used in the order GetSelectedRows returns them.
        /// </summary>
        private void CompareFile(int doStep)
        {
            int[] handles = _gridView.GetSelectedRows();
            if (handles.Length != 2) // 选择2行
            {
                BIMHelper.ShowMessage("请选择两个版本进行对比.");
                return;
            }

            var ext = Path.GetExtension(_fileFullName);
            // Only the dwg and archive extensions are accepted for comparison; any other file type
            // gets a message.
            if (ext.Equals(BIMConfig.DwgExtname, StringComparison.OrdinalIgnoreCase) || ext.Equals(BIMConfig.RarZipExtname, StringComparison.OrdinalIgnoreCase))
            {
                var row = _gridView.GetDataRow(handles[0]);
                var row2 = _gridView.GetDataRow(handles[1]);
                string fileName = GetFileFullName();
                string destFilePath = fileName;
                string destFilePath2 = fileName;
                var extension = Path.GetExtension(fileName);
                // With "A.dwg" and versions 5 and 2 the temporary files become A_version_5.dwg and
                // A_version_2.dwg in TempDirectory.
                destFilePath = destFilePath.Insert(destFilePath.Length - extension.Length, "_version_" + row[_versionField].ToString());
                destFilePath2 = destFilePath2.Insert(destFilePath2.Length - extension.Length, "_version_" + row2[_versionField].ToString());
                var tempFilePath = Path.Combine(BIMHelper.TempDirectory, destFilePath);
                var tempFilePath2 = Path.Combine(BIMHelper.TempDirectory, destFilePath2);
                string err = null;
                // 下载第一个文件
                bool okInternet = GetFile("对比文件-文件(" + row[_versionField] + ")", row, tempFilePath, ref err);
                // The second download runs only if the first succeeded, so err describes whichever
                // download failed first.
                if (okInternet)
                {
                    // 下载第二个文件
                    okInternet = GetFile("对比文件-文件(" + row2[_versionField] + ")", row2, tempFilePath2, ref err);
                }

                if (okInternet)
                {
                    // The dialog closes before the comparison starts, so the compare result is not
                    // shown inside this form.
                    Close();
                    if (doStep == 1)
                    {
                        BIMHelper.CompareCadFile(tempFilePath, tempFilePath2);
                    }
                    else if (doStep == 2)
                    {
                        BIMHelper.CompareTZFile(tempFilePath, tempFilePath2);
                    }
                }
                else
                {
                    BIMHelper.ShowMessage("历史版本文件下载失败。原因：" + err);
                }
            } 
            else
            {
                BIMHelper.ShowMessage("非dwg文件不支持历史版本比较，请使用CAD的外部参考附着比较。");
            }
        }

        private void OnGetFile(object sender, EventArgs e)
        {
            // Shows the menu with the two compare items directly below the export button, at the
            // button's width. Those items lead to CompareFile(1) or CompareFile(2).
            contextMenuStrip1.AutoSize = false;
            contextMenuStrip1.ShowImageMargin = false;
            contextMenuStrip1.Width = btnGetFile.Width;
            contextMenuStrip1.Show(btnGetFile, 0, btnGetFile.Height);
        }

        /// <summary>
        /// 对比CAD文件
        /// </summary>
        private void OnCompareCadFile(object sender, EventArgs e)
        {
            // Compares two selected versions as CAD files.
            CompareFile(1);
        }

        /// <summary>
        /// 对比图纸
        /// </summary>
        private void OnCompareTZFile(object sender, EventArgs e)
        {
            // Compares two selected versions as drawings.
            CompareFile(2);
        }

        /// <summary>
        /// 释放
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components owns the context menu strip, so disposing it also frees the menu. The
            // grid and the buttons belong to the control tree and are released by the base Form
            // disposal.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// 初始化UI
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmHistoryVersion));
            this.panBottomButtons = new System.Windows.Forms.Panel();
            this.btnCompareTZ = new System.Windows.Forms.Button();
            this.btnCompareCad = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.btnSaveAs = new System.Windows.Forms.Button();
            this.btnGetFile = new System.Windows.Forms.Button();
            this.btnPreview = new System.Windows.Forms.Button();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.TSMDwg = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiTZ = new System.Windows.Forms.ToolStripMenuItem();
            this.panMain = new System.Windows.Forms.Panel();
            this.gbDesc = new System.Windows.Forms.GroupBox();
            this.txtVersionDesc = new System.Windows.Forms.TextBox();
            this.gbGrid = new System.Windows.Forms.GroupBox();
            this.panBottomButtons.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.panMain.SuspendLayout();
            this.gbDesc.SuspendLayout();
            this.SuspendLayout();

            // 
            // panBottomButtons
            // 
            this.panBottomButtons.Controls.Add(this.btnCompareTZ);
            this.panBottomButtons.Controls.Add(this.btnCompareCad);
            this.panBottomButtons.Controls.Add(this.btnClose);
            this.panBottomButtons.Controls.Add(this.btnSaveAs);
            this.panBottomButtons.Controls.Add(this.btnGetFile);
            this.panBottomButtons.Controls.Add(this.btnPreview);
            this.panBottomButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panBottomButtons.ImeMode = System.Windows.Forms.ImeMode.On;
            this.panBottomButtons.Location = new System.Drawing.Point(4, 560);
            this.panBottomButtons.Margin = new System.Windows.Forms.Padding(4);
            this.panBottomButtons.Name = "panBottomButtons";
            this.panBottomButtons.Size = new System.Drawing.Size(778, 68);
            this.panBottomButtons.TabIndex = 0;
            this.btnCompareTZ.ImeMode = System.Windows.Forms.ImeMode.On;
            this.btnCompareTZ.Location = new System.Drawing.Point(509, 16);
            this.btnCompareTZ.Margin = new System.Windows.Forms.Padding(4);
            this.btnCompareTZ.Name = "btnCompareTZ";
            this.btnCompareTZ.Size = new System.Drawing.Size(135, 39);
            this.btnCompareTZ.TabIndex = 4;
            this.btnCompareTZ.Text = "对比图纸";
            this.btnCompareTZ.UseVisualStyleBackColor = true;
            this.btnCompareTZ.Visible = false;
            this.btnCompareTZ.Click += new System.EventHandler(this.OnCompareHistory);

            // 
            // btnCompareCad
            // 
            this.btnCompareCad.ImeMode = System.Windows.Forms.ImeMode.On;
            this.btnCompareCad.Location = new System.Drawing.Point(368, 16);
            this.btnCompareCad.Margin = new System.Windows.Forms.Padding(4);
            this.btnCompareCad.Name = "btnCompareCad";
            this.btnCompareCad.Size = new System.Drawing.Size(135, 39);
            this.btnCompareCad.TabIndex = 3;
            this.btnCompareCad.Text = "对比CAD";
            this.btnCompareCad.UseVisualStyleBackColor = true;
            this.btnCompareCad.Visible = false;
            this.btnCompareCad.Click += new System.EventHandler(this.OnCompareHistory);

            // 
            // btnClose
            // 
            this.btnClose.ImeMode = System.Windows.Forms.ImeMode.On;
            this.btnClose.Location = new System.Drawing.Point(650, 16);
            this.btnClose.Margin = new System.Windows.Forms.Padding(4);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(112, 39);
            this.btnClose.TabIndex = 5;
            this.btnClose.Text = "关闭";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.OnClose);

            // 
            // btnSaveAs
            // 
            this.btnSaveAs.ImeMode = System.Windows.Forms.ImeMode.On;
            this.btnSaveAs.Location = new System.Drawing.Point(132, 16);
            this.btnSaveAs.Margin = new System.Windows.Forms.Padding(4);
            this.btnSaveAs.Name = "btnSaveAs";
            this.btnSaveAs.Size = new System.Drawing.Size(112, 39);
            this.btnSaveAs.TabIndex = 1;
            this.btnSaveAs.Text = "另存为";
            this.btnSaveAs.UseVisualStyleBackColor = true;
            this.btnSaveAs.Click += new System.EventHandler(this.OnSaveAs);

            // 
            // btnGetFile
            // 
            this.btnGetFile.ImeMode = System.Windows.Forms.ImeMode.On;
            this.btnGetFile.Location = new System.Drawing.Point(250, 16);
            this.btnGetFile.Margin = new System.Windows.Forms.Padding(4);
            this.btnGetFile.Name = "btnGetFile";
            this.btnGetFile.Size = new System.Drawing.Size(112, 39);
            this.btnGetFile.TabIndex = 2;
            this.btnGetFile.Text = "导出";
            this.btnGetFile.UseVisualStyleBackColor = true;
            this.btnGetFile.Click += new System.EventHandler(this.OnGetFile);

            // 
            // btnPreview
            // 
            this.btnPreview.ImeMode = System.Windows.Forms.ImeMode.On;
            this.btnPreview.Location = new System.Drawing.Point(14, 16);
            this.btnPreview.Margin = new System.Windows.Forms.Padding(4);
            this.btnPreview.Name = "btnPreview";
            this.btnPreview.Size = new System.Drawing.Size(112, 39);
            this.btnPreview.TabIndex = 0;
            this.btnPreview.Text = "预览";
            this.btnPreview.UseVisualStyleBackColor = true;
            this.btnPreview.Click += new System.EventHandler(this.OnPreview);

            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.TSMDwg,
            this.tsmiTZ});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(156, 64);

            // 
            // TSMDwg
            // 
            this.TSMDwg.Name = "TSMDwg";
            this.TSMDwg.Size = new System.Drawing.Size(155, 30);
            this.TSMDwg.Text = "对比CAD";
            this.TSMDwg.Click += new System.EventHandler(this.OnCompareCadFile);

            // 
            // tsmiTZ
            // 
            this.tsmiTZ.Name = "tsmiTZ";
            this.tsmiTZ.Size = new System.Drawing.Size(155, 30);
            this.tsmiTZ.Text = "对比图纸";
            this.tsmiTZ.Click += new System.EventHandler(this.OnCompareTZFile);

            // 
            // panMain
            // 
            this.panMain.Controls.Add(this.gbDesc);
            this.panMain.Controls.Add(this.gbGrid);
            this.panMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panMain.ImeMode = System.Windows.Forms.ImeMode.On;
            this.panMain.Location = new System.Drawing.Point(4, 4);
            this.panMain.Margin = new System.Windows.Forms.Padding(4);
            this.panMain.Name = "panMain";
            this.panMain.Size = new System.Drawing.Size(778, 556);
            this.panMain.TabIndex = 1;
            this.gbDesc.Controls.Add(this.txtVersionDesc);
            this.gbDesc.ImeMode = System.Windows.Forms.ImeMode.On;
            this.gbDesc.Location = new System.Drawing.Point(12, 438);
            this.gbDesc.Margin = new System.Windows.Forms.Padding(4);
            this.gbDesc.Name = "gbDesc";
            this.gbDesc.Padding = new System.Windows.Forms.Padding(4);
            this.gbDesc.Size = new System.Drawing.Size(759, 120);
            this.gbDesc.TabIndex = 1;
            this.gbDesc.TabStop = false;
            this.gbDesc.Text = "修改说明";
            this.txtVersionDesc.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtVersionDesc.ImeMode = System.Windows.Forms.ImeMode.On;
            this.txtVersionDesc.Location = new System.Drawing.Point(4, 25);
            this.txtVersionDesc.Margin = new System.Windows.Forms.Padding(4);
            this.txtVersionDesc.Multiline = true;
            this.txtVersionDesc.Name = "txtVersionDesc";
            this.txtVersionDesc.ReadOnly = true;
            this.txtVersionDesc.Size = new System.Drawing.Size(751, 91);
            this.txtVersionDesc.TabIndex = 0;

            // 
            // gbGrid
            // 
            this.gbGrid.ImeMode = System.Windows.Forms.ImeMode.On;
            this.gbGrid.Location = new System.Drawing.Point(12, 10);
            this.gbGrid.Margin = new System.Windows.Forms.Padding(4);
            this.gbGrid.Name = "gbGrid";
            this.gbGrid.Padding = new System.Windows.Forms.Padding(4);
            this.gbGrid.Size = new System.Drawing.Size(759, 418);
            this.gbGrid.TabIndex = 0;
            this.gbGrid.TabStop = false;
            this.gbGrid.Text = "历史版本";

            // 
            // FrmHistoryVersion
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(786, 632);
            this.Controls.Add(this.panMain);
            this.Controls.Add(this.panBottomButtons);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.ImeMode = System.Windows.Forms.ImeMode.On;
            this.Margin = new System.Windows.Forms.Padding(6);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmHistoryVersion";
            this.Padding = new System.Windows.Forms.Padding(4);
            this.Text = "历史版本";
            this.panBottomButtons.ResumeLayout(false);
            this.contextMenuStrip1.ResumeLayout(false);
            this.panMain.ResumeLayout(false);
            this.gbDesc.ResumeLayout(false);
            this.gbDesc.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
