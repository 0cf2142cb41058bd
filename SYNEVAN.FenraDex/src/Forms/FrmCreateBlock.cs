/*
 * Lets a user browse block templates in a tree grouped by product company and product line, edit
 * one template's header fields and its grid of parameter rows, and write both back through the
 * data service. OnLoad builds the tree, the grid lookup editors and the font list. Picking a leaf
 * calls SelectTreeNode(int), which loads the header row and the parameter rows, while
 * SetDataViewFilter switches the form between read-only and edit state, remembering the state in
 * UseBlockTemplate. The handlers share state: TempRowNumber (the loaded template id, below 1 for a
 * new one), baseCurrentRow, newCADFileURL, filePathName, and the Tag of btnSelectCADDocument and
 * tsbEditTemplit, which hold local DWG paths that SaveBlockTemplate uploads. Drawing picks go
 * through autoCadKit, and the lengthen command copies a template, rewrites its drawing and saves
 * it through SaveBlockTemplate.
 */
using DevExpress.XtraGrid.Columns;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using SYNEVAN.FenraDex.CADExt;
using SYNEVAN;


namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 创建块窗口
    /// </summary>
    public partial class FrmCreateBlock : Forms.BaseForm
    {
        #region 变量
        /// <summary>
        /// CAD封装
        /// </summary>
        private AutoCADKit autoCadKit;

        /// <summary>
        /// 树节点选中
        /// </summary>
        private System.Windows.Forms.TreeNode curTreeNode = null;

        /// <summary>
        /// 数据行编号
        /// </summary>
        private int TempRowNumber = 0;

        /// <summary>
        /// 主图纸块类型
        /// </summary>
        public const int c_MainDrawing = 6;


        /// <summary>
        /// 主图纸过滤块类型
        /// </summary>
        public const int c_MainDrawingFilter = 7;

        /// <summary>
        /// 编辑区域高度
        /// </summary>
        int ContentHeight = 0;

        /// <summary>
        /// 父块名编号
        /// </summary>
        string blockParentNo = null;

        /// <summary>
        /// 1:使用块库  0:不使用块库 
        /// </summary>
        int UseBlockTemplate = -1;

        /// <summary>
        /// 当前模板数据行
        /// </summary>
        DataRow baseCurrentRow = null;

        /// <summary>
        /// 模板文件地址
        /// </summary>
        string newCADFileURL = null;

        /// <summary>
        /// 当前打开的CAD文件
        /// </summary>
        string filePathName = null;

        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public FrmCreateBlock()
        {
            InitializeComponent();

        }

        /// <summary>
        /// Chains to the parameterless constructor so the controls exist before the kit is stored.
        /// The drawing-pick handlers and the file picker call autoCadKit without a null check, so
        /// any instance that uses them must be built with this overload.
        /// </summary>
        public FrmCreateBlock(AutoCADKit kit) : this()
        {
            autoCadKit = kit;
        }
        #endregion

        #region 加载
        /// <summary>
        /// Loads in a fixed order: the tree, which also refills the product company combo, then the
        /// grid lookup editors, then the font list. The duplicate-name warning comes last, after
        /// the form has its data.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            InitTreeData();
            InitGridEditors();
            InitUserSysFonts();
            CheckRepeatBlockName();

        }

        /// <summary>
        /// 初始化目录的字体数据
        /// </summary>
        private void InitUserSysFonts()
        {
            try
            {
                // GetSysFonts always returns a table with the two columns named below, so this
                // binding has members to display and to return as SelectedValue even when the
                // server sends no fonts.
                cmbAddWidthFontName.DataSource = GetSysFonts();
                cmbAddWidthFontName.DisplayMember = "fontDisplayName";
                cmbAddWidthFontName.ValueMember = "fontname";

                // When the flag is set, six labels are painted red. Nothing else in this form
                // reads their colour.
                if (BIMHelper.IsPdfSignType)
                {
                    this.lblProductType.ForeColor = Color.Red;
                    this.lblBlockLocation.ForeColor = Color.Red;
                    this.lblFontName.ForeColor = Color.Red;
                    this.lblFontHeight.ForeColor = Color.Red;
                    this.lblOffsetY.ForeColor = Color.Red;
                    this.lblOffsetX.ForeColor = Color.Red;
                }
            }
            catch (Exception ex)
            {
                // Any failure here is only logged, and loading continues without a bound font
                // list.
                Log.Write(ex);
            }

        }

        /// <summary>
        /// 获取服务器字体
        /// </summary>
        /// <returns></returns>
        private DataTable GetSysFonts()
        {
            DataTable data = SignService.GetServerSysFonts();

            // A table with no columns is reshaped into the two expected columns with one blank
            // row. The combo then shows a single empty entry instead of failing to bind.
            if (data.Columns.Count == 0)
            {
                data.Rows.Clear();
                data.Columns.Add("fontDisplayName");
                data.Columns.Add("fontname");
                DataRow newRow = data.NewRow();
                data.Rows.Add(newRow);
            }

            return data;
        }

        /// <summary>
        /// 检查重名块
        /// </summary>
        private void CheckRepeatBlockName()
        {
            // Skips the check inside the designer, where the block cache is not available.
            if (DesignMode) return;
            try
            {
                DataTable allBlocks = CadUtility.AllBlocks;
                if (allBlocks != null)
                {
                    StringBuilder builder = new StringBuilder();
                    foreach (DataRow row in allBlocks.Rows)
                    {
                        // Counts every row with the same blockName through a filter expression,
                        // doubling apostrophes so a name such as A'B becomes blockName='A''B'.
                        // Each row of a duplicated name adds its own title, so two rows named X
                        // with titles T1 and T2 produce "T1,T2", and a name used three times adds
                        // three titles.
                        string blockName = row["blockName"]?.ToString();
                        if (row.Table.Select("blockName='" + blockName?.Replace("'", "''") + "'").Length > 1)
                        {
                            // A comma goes in only between entries, never before the first.
                            if (builder.Length > 0)
                            {
                                builder.Append(",");
                            }
                            builder.Append(row["blockTitle"].ToString());
                        }
                    }
                    if (builder.Length > 0)
                    {
                        // The warning is informational only; the form stays open and usable.
                        BIMHelper.ShowMessage("当前存在重名的块【" + builder.ToString() + "】,请联系管理员处理后重试.");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }

        /// <summary>
        /// 初始化表格编辑器
        /// </summary>
        private void InitGridEditors()
        {
            try
            {
                // The member names are upper-cased because the loop below renames every result
                // column to upper case, and the lookup members must match those names exactly.
                string valueMember = "blockName".ToUpper();
                string displayMember = "blockTitle".ToUpper();
                string fileMember = "fileName".ToUpper();
                // Asks the data service for every block name. The result becomes the lookup list
                // of the block name column.
                DataTable allBlocks = WebService.CallDataTable(DataService.DataServiceUrl, "GetAllBlockNames", (Dictionary<string, object>)null, (ParameterBuilder)null);

                foreach (DataColumn col in allBlocks.Columns)
                {
                    col.ColumnName = col.ColumnName.ToUpper();
                }

                // The lookup editor is built only when the column has none yet. A later call
                // reuses it and only rebinds the data.
                DevExpress.XtraEditors.Repository.RepositoryItemGridLookUpEdit blockEdit = Col_gridColumnBlockName.ColumnEdit as DevExpress.XtraEditors.Repository.RepositoryItemGridLookUpEdit;
                if (blockEdit == null)
                {
                    blockEdit = new DevExpress.XtraEditors.Repository.RepositoryItemGridLookUpEdit();
                    // ConfigGridLookUpEdit clears the view's columns, so it must run before the
                    // title and file columns are added, or they would be removed again.
                    ConfigGridLookUpEdit(blockEdit);
                    GridColumn titleColumn = blockEdit.View.Columns.AddField(displayMember);
                    titleColumn.Caption = "显示名称";
                    titleColumn.Visible = true;
                    GridColumn fileColumn = blockEdit.View.Columns.AddField(fileMember);
                    fileColumn.Caption = "文件名";
                    fileColumn.Visible = true;
                    gridControl1.RepositoryItems.Add(blockEdit);
                    Col_gridColumnBlockName.ColumnEdit = blockEdit;
                }
                // The cell stores the BLOCKNAME value and shows the matching BLOCKTITLE. A value
                // with no match shows the empty NullText.
                blockEdit.DataSource = allBlocks.DefaultView;
                blockEdit.DisplayMember = displayMember;
                blockEdit.ValueMember = valueMember;

                // The alignment lookup is also built once. It maps the integer in
                // ctrlAlignmentShow to a caption.
                DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit alignEdit = gridColumnAlignment.ColumnEdit as DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit;
                if (alignEdit == null)
                {
                    // Codes 0, 1 and 2 mean left, centre and right. A row whose ctrlAlignmentShow
                    // is 1, for example, shows 居中.
                    DataTable alignData = new DataTable();
                    alignData.Columns.Add("value", typeof(int));
                    alignData.Columns.Add("text", typeof(string));
                    DataRow row = alignData.NewRow();
                    row["value"] = 0;
                    row["text"] = "左对齐";
                    alignData.Rows.Add(row);
                    row = alignData.NewRow();
                    row["value"] = 1;
                    row["text"] = "居中";
                    alignData.Rows.Add(row);
                    row = alignData.NewRow();
                    row["value"] = 2;
                    row["text"] = "右对齐";
                    alignData.Rows.Add(row);

                    alignEdit = new DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit();
                    alignEdit.Columns.Add(new DevExpress.XtraEditors.Controls.LookUpColumnInfo("text"));
                    alignEdit.NullText = "";
                    // Three entries plus one gives four drop-down rows, so every choice is visible
                    // without scrolling.
                    alignEdit.DropDownRows = alignData.Rows.Count + 1;
                    alignEdit.AutoSearchColumnIndex = 0;
                    alignEdit.ShowHeader = false;
                    alignEdit.ShowLines = false;
                    alignEdit.DataSource = alignData.DefaultView;
                    alignEdit.DisplayMember = "text";
                    alignEdit.ValueMember = "value";
                    gridColumnAlignment.ColumnEdit = alignEdit;
                }
            }
            catch (Exception ex)
            {
                // The error is shown and logged. The grid then keeps the plain text editors for
                // these two columns.
                BIMHelper.ShowMessage("初始化表格出错：" + ex.Message);
                Log.Write(ex);
            }
        }

        /// <summary>
        /// 设置下拉表格编辑器
        /// </summary>
        /// <param name="edit"></param>
        private void ConfigGridLookUpEdit(DevExpress.XtraEditors.Repository.RepositoryItemGridLookUpEdit edit)
        {
            // Null input is allowed and the text box is hidden, so the value changes only through
            // the drop-down grid, and DBNull shows as blank.
            edit.AllowNullInput = DevExpress.Utils.DefaultBoolean.True;
            edit.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            edit.AutoComplete = false;
            edit.NullText = string.Empty;
            edit.AutoHeight = false;
            edit.ShowFooter = false;
            edit.View.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.CellFocus;
            edit.View.OptionsSelection.EnableAppearanceFocusedCell = false;
            edit.View.OptionsView.AutoCalcPreviewLineCount = true;
            edit.View.OptionsView.ShowAutoFilterRow = false;
            edit.View.OptionsView.ShowGroupPanel = false;
            edit.View.OptionsView.ShowIndicator = false;
            edit.View.OptionsView.ShowPreview = true;
            edit.View.OptionsView.ShowColumnHeaders = true;
            edit.View.OptionsView.ColumnAutoWidth = true;
            // Removes all columns so that the caller adds only the ones it wants to the drop-down.
            edit.View.Columns.Clear();
        }
        #endregion

        #region 父块控件
        /// <summary>
        /// 隐藏父块信息
        /// </summary>
        private void HideParentBlockControls()
        {
            lblParentBlockName.Hide();
            lblParentBlockTitle.Hide();
            lblParentFileName.Hide();
            txtParentBlockName.Hide();
            txtParentBlockTitle.Hide();
            txtParentFileName.Hide();
            // Shrinks the group by one and a half label heights. With an 18-pixel label this takes
            // 27 pixels off ContentHeight.
            grpBlockInfo.Height = ContentHeight - (int)(lblParentBlockName.Height * 1.5);
        }

        /// <summary>
        /// 显示父块信息
        /// </summary>
        private void ShowParentBlockControls()
        {
            lblParentBlockName.Show();
            lblParentBlockTitle.Show();
            lblParentFileName.Show();
            txtParentBlockName.Show();
            txtParentBlockTitle.Show();
            txtParentFileName.Show();
            // Gives the group its full height back so the three parent rows fit again.
            grpBlockInfo.Height = ContentHeight;
        }
        #endregion

        #region 界面关闭恢复状态
        private void cmbLibaryType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Passes the current edit state, taken from the save button. SetDataViewFilter returns
            // at once when UseBlockTemplate already holds that state, so the controls are only
            // reset when the state differs.
            SetDataViewFilter(tsbSave.Enabled);

            // Index 6 is the main drawing type. The configuration name can be edited only for that
            // type, and only while the form is in edit mode.
            bool isMainDrawing = (cmbLibaryType.SelectedIndex == c_MainDrawing);
            txtConfig.Enabled = isMainDrawing && tsbSave.Enabled;
        }

        /// <summary>
        /// 设置编辑状态
        /// </summary>
        /// <param name="bEdit"></param>
        private void SetDataViewFilter(bool bEdit)
        {

            if (DesignMode)
                return;

            // Maps the flag to 1 or 0. UseBlockTemplate starts at -1, so the first call always
            // applies, and a repeated call with the same state changes nothing.
            int editValue = bEdit ? 1 : 0;
            if (UseBlockTemplate == editValue) return;

            UseBlockTemplate = editValue;

            // The file name and block name boxes stay read-only in both states. They are filled
            // only by the file picker, the block pick or the lengthen command.
            txtCADFileName.ReadOnly = true;
            txtBlockName.ReadOnly = true;
            cmbProductCorp.Enabled = bEdit;
            cmbProductType.Enabled = bEdit;
            cmbProductLine.Enabled = bEdit;
            txtZPDZ.ReadOnly = !bEdit;
            txtBlockTitle.ReadOnly = !bEdit;
            cmbTextHeight.Enabled = bEdit;
            tsbAddRow.Enabled = bEdit;
            tsbReload.Enabled = bEdit;
            tsbDeleteRow.Enabled = bEdit;
            tsbSave.Enabled = bEdit;
            dataGridView1.OptionsBehavior.Editable = bEdit;
            btnSelectCADDocument.Enabled = bEdit;
            btnSelectBlock.Enabled = bEdit;
            tsbEditTemplit.Enabled = bEdit;
            cmbLibaryType.Enabled = bEdit;
            txtBlockHeight.ReadOnly = true;
            UpDown_AddHeight.Enabled = bEdit;
            UpDown_AddWidth.Enabled = bEdit;
            txtBlockWidth.ReadOnly = true;
            btnSelectWidth.Enabled = bEdit;
            btnSelectHeight.Enabled = bEdit;
            txtConfig.Enabled = bEdit;

            if (bEdit)
            {
                int libaryType = cmbLibaryType.SelectedIndex;
                // Types 0 and 3 have no width or height area, so their pick buttons and the
                // add-height and add-width counts stay disabled even in edit mode.
                if (libaryType == 0 || libaryType == 3)
                {
                    btnSelectWidth.Enabled = false;
                    btnSelectHeight.Enabled = false;
                    UpDown_AddHeight.Enabled = false;
                    UpDown_AddWidth.Enabled = false;
                }
            }

            txtNCBranch.Enabled = bEdit;
            txtSPJ.Enabled = bEdit;
            cmbAddWidthFontName.Enabled = bEdit;
            UpDown_FontHeight.Enabled = bEdit;
            numOffsetY.Enabled = bEdit;
            numOffsetX.Enabled = bEdit;
            txtParentBlockName.Enabled = bEdit;
            txtParentBlockTitle.Enabled = bEdit;
            txtParentFileName.Enabled = bEdit;

            // The column layout below depends on the library type that is selected at the moment
            // of this call.
            int t_IsTempLateType = cmbLibaryType.SelectedIndex;

            try
            {
                // The update lock is released in the finally block, so the grid repaints once and
                // is never left locked after an exception.
                dataGridView1.BeginUpdate();

                // Hides every column first, so that each type starts from the same empty layout.
                foreach (GridColumn col in dataGridView1.Columns)
                {
                    col.Visible = false;
                }

                // Every type except the filter type (7) shows all columns in designer order, with
                // VisibleIndex set to each column's position.
                if (t_IsTempLateType != FrmCreateBlock.c_MainDrawingFilter)
                {
                    for (int pos = 0; pos < dataGridView1.Columns.Count; pos++)
                    {
                        GridColumn t_Column = dataGridView1.Columns[pos];

                        t_Column.VisibleIndex = pos;
                        t_Column.Visible = true;
                    }
                }


                // The name and title columns are always visible. The locating block column appears
                // only for type 6, the style column for types 6 and 7, and the filter style column
                // only for type 7.
                Col_gridColumnBlockName.Visible = true;
                gridColumn8.Visible = true;
                gridColumn12.Visible = t_IsTempLateType == c_MainDrawing;

                gridColumn2.Visible = t_IsTempLateType == c_MainDrawing || t_IsTempLateType == c_MainDrawingFilter;
                gridColumn3.Visible = t_IsTempLateType == c_MainDrawingFilter;

                // The filter type shows exactly these four columns, in this order.
                if (t_IsTempLateType == c_MainDrawingFilter)
                {
                    Col_gridColumnBlockName.VisibleIndex = 0;
                    gridColumn8.VisibleIndex = 1;
                    gridColumn2.VisibleIndex = 2;
                    gridColumn3.VisibleIndex = 3;
                }
            }
            finally
            {
                dataGridView1.EndUpdate();
            }
        }


        /// <summary>
        /// 新增块
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tsbRestore_Click(object sender, EventArgs e)
        {
            // Clears the current node and loads template -1, which SelectTreeNode turns into an
            // empty form in read-only state. The following call then differs from that state, so
            // it really switches the form into edit mode.
            curTreeNode = null;

            SelectTreeNode(-1);

            SetDataViewFilter(true);

        }

        /// <summary>
        /// 打开模板CAD
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tsbEditTemplit_Click(object sender, EventArgs e)
        {
            // Needs a selected template. The form enters edit mode even when no drawing turns out
            // to be available below.
            if (DesignMode) return;

            if (curTreeNode == null) return;

            SetDataViewFilter(true);
            // baseCurrentRow holds the row of the last loaded template. An empty URL, or the
            // blank.dwg marker that SelectTreeNode sets for new templates, means there is nothing
            // to download.
            string t_File = baseCurrentRow["CADFileURL"].ToString();
            if (string.IsNullOrEmpty(t_File) || t_File == "blank.dwg") return;
            string newFileName = ".dwg";
            // The local copy goes into the temp directory under the block name; block K1, for
            // example, becomes K1.dwg there.
            string filePath = Path.Combine(BIMHelper.TempDirectory, txtBlockName.Text) + newFileName;

            // Later drawing picks act on this path, so they target the downloaded copy.
            filePathName = filePath;

            //文件已经被打开，提示是否关闭被打开的文档。
            if (CadUtility.IsDocumentOpen(filePath))
            {
                // If that path is already open, No keeps the open drawing as the edit target
                // without downloading. Yes closes it first, so the download can overwrite the
                // file.
                DialogResult DR = BIMHelper.ShowQuestion("当前文档已经打开,还要继续下载？");
                if (DR == System.Windows.Forms.DialogResult.No)
                {
                    tsbEditTemplit.Tag = filePath;
                    return;
                }
                else
                {
                    CadUtility.Close(filePath);
                }
            }


            bool result = false;
            string errorMsg = null;

            BIMFile beamFile = new BIMFile("ReadTemplateFile");
            using (Progress frm = new Progress(beamFile.DownloadStep, "加载文档"))
            {
                // The progress dialog is disposed as soon as the download returns. errorMsg
                // carries the reason for a failure.
                result = beamFile.DownloadCadTemplate(frm, t_File, filePath, ref errorMsg);
            }

            if (result)
            {
                // The Tag records the local path so that the next save offers to upload the edited
                // drawing.
                tsbEditTemplit.Tag = filePath;
                CadUtility.OpenDocument(filePath);
                // Brings this form back to the front after the CAD document opens.
                this.Activate();
            }
            else
            {
                BIMHelper.ShowMessage("文件加载失败：" + errorMsg);
            }
        }
        #endregion


        #region 命令保存操作
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tsbSave_Click(object sender, EventArgs e)
        {
            if (DesignMode) return;

            // The title, product company and product line are required for every library type.
            if (string.IsNullOrEmpty(txtBlockTitle.Text.Trim()))
            {
                BIMHelper.ShowMessage("显示名称为空,不能保存.");
                txtBlockTitle.Focus();
                return;
            }
            else if (string.IsNullOrEmpty(cmbProductCorp.Text.Trim()))
            {
                BIMHelper.ShowMessage("产品公司名称为空,不能保存.");
                cmbProductCorp.Focus();
                return;
            }
            else if (string.IsNullOrEmpty(cmbProductLine.Text.Trim()))
            {
                BIMHelper.ShowMessage("产品线名称为空,不能保存.");
                cmbProductLine.Focus();
                return;
            }

            // Every type except the filter type (7) also needs a CAD file name, a block name, a
            // suffix type, a block location and the add-width font settings.
            if (cmbLibaryType.SelectedIndex != FrmCreateBlock.c_MainDrawingFilter)
            {
                if (string.IsNullOrEmpty(txtCADFileName.Text.Trim()))
                {
                    BIMHelper.ShowMessage("CAD文件名为空,不能保存.");
                    txtCADFileName.Focus();
                    return;
                }
                if (string.IsNullOrEmpty(txtBlockName.Text.Trim()))
                {
                    BIMHelper.ShowMessage("块名为空,不能保存.");
                    txtBlockName.Focus();
                    return;
                }
                if (string.IsNullOrEmpty(cmbProductType.Text.Trim()))
                {
                    BIMHelper.ShowMessage("后缀类别为空,不能保存.");
                    cmbProductType.Focus();
                    return;
                }
                if (string.IsNullOrEmpty(txtBlockLocation.Text.Trim()))
                {
                    BIMHelper.ShowMessage("块位置为空,不能保存.");
                    txtBlockLocation.Focus();
                    return;
                }
                if (string.IsNullOrEmpty(cmbAddWidthFontName.Text.Trim()))
                {
                    BIMHelper.ShowMessage("加宽字体名称为空,不能保存.");
                    cmbAddWidthFontName.Focus();
                    return;
                }
                // The font height must be at least 1. Focus goes to the font name combo, which
                // sits next to it.
                if (UpDown_FontHeight.Value < 1)
                {
                    BIMHelper.ShowMessage("加宽字体高度小于1mm,不能保存.");
                    cmbAddWidthFontName.Focus();
                    return;
                }
                // Looks up a template id by block name. A positive id that differs from the loaded
                // template means another template already uses the name. With template 12 loaded,
                // a result of 15 is refused and a result of 12 is accepted; a new template, whose
                // TempRowNumber is below 1, is refused on any positive result.
                int pos = DataUtility.GetBlockTemplateID(txtBlockName.Text.Trim());
                if (pos > 0 && TempRowNumber != pos)
                {
                    BIMHelper.ShowMessage(string.Format("CAD文件名【{0}】存在,不能保存.", txtBlockName.Text.Trim()));
                    txtBlockName.Focus();
                    return;
                }
            }

            bool isNewStatus = false;
            string errorMsg = null;
            // SaveBlockTemplate reports whether it inserted a new template and returns the error
            // text if it fails.
            bool result = SaveBlockTemplate(out isNewStatus, out errorMsg);
            if (result)
            {
                // Only a new template rebuilds the tree, so that its node appears. An update
                // leaves the tree as it is.
                if (isNewStatus)
                {
                    InitTreeData();
                }
                BIMHelper.ShowMessage("保存成功");
            }
            else if (!string.IsNullOrEmpty(errorMsg))
            {
                BIMHelper.ShowMessage("数据保存失败：" + errorMsg);
            }
        }

        /// <summary>
        /// 保存块模板数据
        /// </summary>
        /// <param name="isNewStatus">是否为新增</param>
        /// <param name="errorMsg">错误信息</param>
        /// <returns></returns>
        private bool SaveBlockTemplate(out bool isNewStatus, out string errorMsg)
        {
            errorMsg = null;
            string newFileName = null;
            //判定是否为新增
            isNewStatus = TempRowNumber < 1;

            // Commits any cell still being edited, so the rows read below hold the user's latest
            // input.
            BIMHelper.EndEdit(dataGridView1);

            string dwgFile = null;
            // Two sources of a local drawing: btnSelectCADDocument.Tag is set by the file picker
            // and the lengthen command, and tsbEditTemplit.Tag by the edit and download commands.
            // A picked file always wins, while an edited file is uploaded only if the user agrees.
            bool hasAddFile = btnSelectCADDocument.Tag != null && btnSelectCADDocument.Tag.ToString() != "";
            bool hasEditFile = tsbEditTemplit.Tag != null && tsbEditTemplit.Tag.ToString() != "";

            if (hasAddFile | hasEditFile)
            {
                if (hasAddFile)
                {
                    dwgFile = btnSelectCADDocument.Tag.ToString();
                }
                else if (hasEditFile)
                {
                    DialogResult DR = BIMHelper.ShowQuestion("块CAD 已经打开,是否需要把修改的CAD一起上传？");
                    if (DR == System.Windows.Forms.DialogResult.Yes)
                    {
                        dwgFile = tsbEditTemplit.Tag.ToString();
                    }
                }

                // Only a file that exists is uploaded. Otherwise newCADFileURL keeps the URL from
                // the last load.
                if (!string.IsNullOrEmpty(dwgFile) && File.Exists(dwgFile))
                {
                    // A rejected drawing ends the save with errorMsg still null, so the caller
                    // shows no second message.
                    if (!BlockHelper.CheckBlockDwgFile(dwgFile, this.cmbLibaryType.SelectedIndex))
                    {
                        return false;
                    }

                    bool result = false;
                    bool delFile = false;
                    // Later drawing picks now act on the uploaded file.
                    filePathName = dwgFile;

                    BIMFile beamFile = new BIMFile("UploadTemplateFile");
                    beamFile.BackgroundUpload = false;

                    // The upload may use a temporary copy of the file. delFile tells whether that
                    // copy must be removed, and the finally block removes it whether the upload
                    // succeeded or not.
                    string newSaveFile = FileService.CheckAndCopyTempFile(dwgFile, out delFile);
                    try
                    {
                        using (Progress frm = new Progress(beamFile.UploadStep, "上传模板文档"))
                        {
                            result = beamFile.UploadCadTemplate(frm, newSaveFile, ref newFileName, ref errorMsg);
                        }
                        if (!result)
                        {
                            BIMHelper.ShowMessage("CAD文件上传失败：" + errorMsg);
                            return false;
                        }

                        // The name returned by the server becomes the CAD URL that is saved with
                        // the header.
                        newCADFileURL = newFileName.ToString();
                    }
                    finally
                    {
                        if (delFile && File.Exists(newSaveFile))
                        {
                            FileService.DeleteFile(newSaveFile);
                        }
                    }
                }
            }

            try
            {
                // Empty width or height text is sent as "0".
                string blockWidth = txtBlockWidth.Text;
                string blockHeight = txtBlockHeight.Text;
                if (string.IsNullOrEmpty(blockWidth))
                {
                    blockWidth = "0";
                }
                if (string.IsNullOrEmpty(blockHeight))
                {
                    blockHeight = "0";
                }

                ParameterBuilder parameter = new ParameterBuilder();
                // A row number is sent only for an existing template. forceUpdate is 1 for a new
                // template and 0 for an existing one.
                if (TempRowNumber > 0) parameter.AddParameter("rownumber", TempRowNumber);
                parameter.AddParameter("BlockTitle", txtBlockTitle.Text.Trim());
                parameter.AddParameter("productcorp", cmbProductCorp.Text.Trim());
                parameter.AddParameter("productline", cmbProductLine.Text.Trim());
                parameter.AddParameter("ctrlTextHeight", cmbTextHeight.Text.Trim());
                parameter.AddParameter("sendSF", txtZPDZ.Text.Trim());
                // The suffix type and the library type are sent as list indexes, not as text.
                parameter.AddParameter("producttype", cmbProductType.SelectedIndex);
                parameter.AddParameter("BlockName", txtBlockName.Text.Trim());
                parameter.AddParameter("CADFileName", txtCADFileName.Text.Trim());
                parameter.AddParameter("AddWidthBlockValue", txtBlockLocation.Text.Trim());
                parameter.AddParameter("isTemplateType", cmbLibaryType.SelectedIndex);
                // Field mapping: the height text goes to AddLengLenDesc, the add-height count to
                // AddWidthBlockDigit, the width text to AddLengAreaDesc and the add-width count to
                // AddWidthCount. SelectTreeNode reads them back with the same mapping.
                parameter.AddParameter("AddLengLenDesc", blockHeight);
                parameter.AddParameter("AddWidthBlockDigit", UpDown_AddHeight.Value);
                parameter.AddParameter("AddLengAreaDesc", blockWidth);
                parameter.AddParameter("AddWidthCount", UpDown_AddWidth.Value);
                parameter.AddParameter("CADFileURL", newCADFileURL);
                parameter.AddParameter("sectType", txtNCBranch.Text);
                parameter.AddParameter("spj", txtSPJ.Text);
                // Sends the fontname value member of the selected font, not its display text.
                parameter.AddParameter("AddLengFontName", cmbAddWidthFontName.SelectedValue);
                parameter.AddParameter("AddLengFontHeight", UpDown_FontHeight.Value);
                parameter.AddParameter("offsetX", numOffsetX.Value);
                parameter.AddParameter("offsetY", numOffsetY.Value);
                parameter.AddParameter("config", txtConfig.Text.Trim());
                parameter.AddParameter("blockParentNo", blockParentNo);
                parameter.AddParameter("parentBlockName", txtParentBlockName.Text.Trim());
                parameter.AddParameter("parentBlockTitle", txtParentBlockTitle.Text.Trim());
                parameter.AddParameter("parentFileName", txtParentFileName.Text.Trim());
                Dictionary<string, object> htNonQuery = new Dictionary<string, object>();
                htNonQuery["forceUpdate"] = isNewStatus ? 1 : 0;

                bool dataSave = false;
                // A positive result is the saved template id. Zero or less leaves every field
                // unchanged and returns false.
                int s_dataseId = WebService.CallInt(DataService.DataServiceUrl, "SaveBlockTemplateEx", htNonQuery, parameter);
                if (s_dataseId > 0)
                {
                    dataSave = true;

                    // Keeping the id makes later saves update this template. Clearing the picker
                    // Tag stops the same file from being uploaded again, and the edit Tag takes
                    // the uploaded path, or null if nothing was uploaded.
                    TempRowNumber = s_dataseId;
                    btnSelectCADDocument.Tag = null;
                    tsbEditTemplit.Tag = dwgFile;

                    // A new template is read back from the service to get a full row. An existing
                    // row only needs its new URL.
                    if (isNewStatus)
                    {
                        DataTable allData = GetInfoByTemplateNo(TempRowNumber);
                        baseCurrentRow = allData.Rows[0];
                    }
                    else
                    {
                        baseCurrentRow["CADFileURL"] = newCADFileURL;
                    }

                    // This is the DataView that SelectTreeNode bound to the grid.
                    DataView data = gridControl1.DataSource as DataView;

                    foreach (DataRow row in data.Table.Rows)
                    {
                        // Turns the boolean Show columns back into the 0/1 stored columns, and the
                        // alignment code back into an integer. Rows added by tsbAddRow have all
                        // four Show values set.
                        row["useLocatFlag"] = Convert.ToBoolean(row["useLocatFlagShow"]) ? 1 : 0;
                        row["useCtrlFlag"] = Convert.ToBoolean(row["useCtrlFlagShow"]) ? 1 : 0;
                        row["moveWithAddWidthBlock"] = Convert.ToBoolean(row["moveWithAddWidthBlockShow"]) ? 1 : 0;

                        row["ctrlAlignment"] = Convert.ToInt32(row["ctrlAlignmentShow"]);

                        // An empty useDefineID marks a row that was never saved. That row is sent
                        // with forceUpdate 1 and no id.
                        bool isNew = row["useDefineID"].ToString().Length == 0;

                        htNonQuery = new Dictionary<string, object>();
                        htNonQuery["forceUpdate"] = isNew ? 1 : 0;

                        parameter = new ParameterBuilder();
                        if (!isNew) parameter.AddParameter("useDefineID", row["useDefineID"]);
                        parameter.AddParameter("useBlockTemplateID", TempRowNumber);
                        parameter.AddParameter("useBlockName", row["useBlockName"]);
                        parameter.AddParameter("useType", row["useType"]);
                        parameter.AddParameter("useLocatFlag", row["useLocatFlag"]);
                        parameter.AddParameter("useCtrlFlag", row["useCtrlFlag"]);
                        parameter.AddParameter("useDefine", row["useDefine"]);
                        parameter.AddParameter("ctrlDefine", row["ctrlDefine"]);
                        parameter.AddParameter("spaceHeight", row["spaceHeight"]);
                        parameter.AddParameter("ctrlAlignment", row["ctrlAlignment"]);
                        parameter.AddParameter("ctrlText", row["ctrlText"]);
                        parameter.AddParameter("ctrlHeight", row["ctrlHeight"]);
                        parameter.AddParameter("ctrlAngle", row["ctrlAngle"]);
                        parameter.AddParameter("moveWithAddWidthBlock", row["moveWithAddWidthBlock"]);
                        parameter.AddParameter("ctrlFontName", row["ctrlFontName"]);
                        parameter.AddParameter("useLocatBlockRefID", row["useLocatBlockRefID"]);
                        parameter.AddParameter("style", row["style"]);
                        // The reference mode is sent only when the service returned that column.
                        // DataTable column lookup ignores case, so these mixed-case names still
                        // find the upper-cased columns.
                        if (row.Table.Columns.Contains("useRefMode"))
                        {
                            parameter.AddParameter("useRefMode", row["useRefMode"]);
                        }

                        // Saving stops at the first failed row and the method returns false. The
                        // rows before it are already stored, and the rows after it are not sent.
                        int id = WebService.CallInt(DataService.DataServiceUrl, "SaveBlockTemplateUse", htNonQuery, parameter);
                        dataSave = id > 0;
                        if (dataSave)
                        {
                            if (isNew)
                            {
                                // The new id is written into the row, so a second save updates the
                                // row instead of inserting it again.
                                row["useDefineID"] = id;
                            }
                        }
                        else
                        {
                            break;
                        }

                    }
                    // The block cache is cleared after any successful header save, even when the
                    // row loop stopped early.
                    CadUtility.ClearBlockCache();
                }
                return dataSave;
            }
            catch (Exception ex)
            {
                // The exception text goes back to the caller, which shows it.
                errorMsg = ex.Message;
                Log.Write(ex);
                return false;
            }
        }

        /// <summary>
        /// 重新加载当前模板
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tsbReload_Click(object sender, EventArgs e)
        {
            // Reloads the loaded template from the service and drops unsaved edits, returning the
            // form to read-only state. A negative TempRowNumber gives the empty new-template form.
            SelectTreeNode(TempRowNumber);
        }
        #endregion

        #region 树形操作
        /// <summary>
        /// 刷新数据
        /// </summary>
        private void InitTreeData()
        {
            if (DesignMode) return;
            try
            {
                // AfterSelect is detached while nodes are cleared and added, so that no template
                // loads half-way through. The finally block attaches it again, and since this
                // method is the only place that does so, one subscription remains after each call.
                tsv_Template.BeginUpdate();
                tsv_Template.AfterSelect -= new System.Windows.Forms.TreeViewEventHandler(this.tsv_Template_AfterSelect);

                tsv_Template.Nodes.Clear();
                Dictionary<string, TreeNode> allParentNodes = new Dictionary<string, TreeNode>();

                using (DataTable dt = WebService.CallDataTable(DataService.DataServiceUrl, "GetAllBlockCorpName", (Dictionary<string, object>)null, (ParameterBuilder)null))
                {
                    string s = null;
                    TreeNode treeNode = null;
                    cmbProductCorp.Items.Clear();
                    foreach (DataRow row in dt.Rows)
                    {
                        // Companies are grouped by upper-cased name. Each company gets one root
                        // node and one combo entry, in the order of its first row.
                        s = row["productcorp"].ToString().ToUpper();
                        if (allParentNodes.ContainsKey(s))
                        {
                            treeNode = allParentNodes[s];
                        }
                        else
                        {
                            treeNode = new TreeNode(s);
                            allParentNodes[s] = treeNode;
                            // Only company nodes carry the move up and move down menu.
                            treeNode.ContextMenuStrip = contextMenuStrip1;
                            tsv_Template.Nodes.Add(treeNode);
                            cmbProductCorp.Items.Add(s);
                        }
                    }

                    foreach (TreeNode parentNode in tsv_Template.Nodes)
                    {
                        Dictionary<string, TreeNode> allChildNodes = new Dictionary<string, TreeNode>();
                        // Apostrophes are doubled for the filter expression. The Select comparison
                        // ignores case by default, so the upper-cased names still match the stored
                        // text.
                        string corpText = parentNode.Text.Replace("'", "''");
                        // A company's rows are taken in sortNum order, so its product lines appear
                        // in the order of their first sortNum.
                        DataRow[] datarowCollection = dt.Select(string.Format("productcorp='{0}'", corpText), "sortNum");
                        foreach (DataRow datarow in datarowCollection)
                        {
                            TreeNode childnode = null;
                            string l = datarow["productline"].ToString().ToUpper();

                            if (allChildNodes.ContainsKey(l))
                            {
                                childnode = allChildNodes[l];
                            }
                            else
                            {
                                childnode = new TreeNode(l);
                                parentNode.Nodes.Add(childnode);
                                allChildNodes.Add(l, childnode);

                                // Template leaves are added only when a product line first
                                // appears, sorted by product type and then by section type, so no
                                // line gets its templates twice.
                                DataRow[] subRows = dt.Select(string.Format("productcorp='{0}' and productline='{1}'", corpText, l.Replace("'", "''")), "ProductType,SectType");
                                foreach (DataRow subrow in subRows)
                                {
                                    CreateTreeNode(subrow, childnode);
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                BIMHelper.ShowMessage("刷新数据出错：" + ex.Message);

                Log.Write(ex);
            }
            finally
            {
                tsv_Template.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tsv_Template_AfterSelect);
                tsv_Template.EndUpdate();
            }
        }

        /// <summary>
        /// 创建模板节点
        /// </summary>
        /// <param name="dr"></param>
        /// <param name="parentNode"></param>
        /// <returns></returns>
        private TreeNode CreateTreeNode(DataRow dr, TreeNode parentNode)
        {
            string nodeText = null;
            string rowProductType = dr["productType"].ToString();
            // An empty product type counts as 0, which takes the last branch below.
            if (string.IsNullOrEmpty(rowProductType))
            {
                rowProductType = "0";
            }
            string productText = dr["blocktitle"].ToString();
            string sectText = dr["sectType"].ToString();
            sectText = string.IsNullOrEmpty(sectText) ? "-" : sectText;

            // An empty section type becomes "-", and any one-character value gets an underscore in
            // front. A title Valve with no section type gives 【Valve】_-, while types 1 to 3 show
            // the title alone.
            sectText = sectText.Length == 1 ? string.Format("_{0}", sectText) : sectText;

            string templateNo = dr["rownumber"].ToString();

            if (rowProductType == "1")
            {
                nodeText = string.Format("{0}", productText);
            }
            else if (rowProductType == "2")
            {
                nodeText = string.Format("{0}", productText);
            }
            else if (rowProductType == "3")
            {
                nodeText = string.Format("{0}", productText);
            }
            else
            {
                nodeText = string.Format("【{0}】{1}", productText, sectText);
            }

            TreeNode childnode = new TreeNode();
            childnode.Text = nodeText;
            // Only template leaves carry a Tag: the template number as a string. Company and line
            // nodes have none, so selecting them loads nothing.
            childnode.Tag = templateNo;

            parentNode.Nodes.Add(childnode);
            return childnode;
        }

        private void tsv_Template_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Reached on a user click and also when code sets SelectedNode, as the lengthen
            // command does.
            SelectTreeNode(e.Node);
        }

        /// <summary>
        /// 选中树节点
        /// </summary>
        /// <param name="node"></param>
        private void SelectTreeNode(TreeNode node)
        {
            // Nodes without a Tag are group nodes and are ignored, and curTreeNode keeps pointing
            // at the last template.
            if (node == null || node.Tag == null) return;

            curTreeNode = node;
            int num = Convert.ToInt32(node.Tag.ToString());

            SelectTreeNode(num);
        }

        /// <summary>
        /// 获取模板数据 
        /// </summary>
        /// <param name="templateNo">-10=新增模板</param>
        /// <returns></returns>
        private DataTable GetInfoByTemplateNo(int templateNo)
        {
            // The template number goes in the query as rownumber. -10 is the number used for a new
            // template.
            Dictionary<string, object> htQuery = new Dictionary<string, object>();
            htQuery["rownumber"] = templateNo;

            return WebService.CallDataTable(DataService.DataServiceUrl, "GetBlockTemplate", htQuery);
        }

        /// <summary>
        /// 刷新数据行
        /// </summary>
        /// <param name="templateNo">-10=新增模板</param>
        void SelectTreeNode(int templateNo)
        {
            try
            {
                // The parent number is reset so that a previous template's parent is not saved
                // with this one.
                blockParentNo = null;
                // TempRowNumber keeps the raw number, so a negative value makes the next save an
                // insert. Only the number used in the queries is turned into -10.
                TempRowNumber = templateNo;
                if (templateNo < 0)
                {
                    templateNo = -10;
                }
                // The form always goes read-only before loading. Callers that need edit mode call
                // SetDataViewFilter(true) afterwards.
                SetDataViewFilter(false);

                using (DataTable dtTemp = GetInfoByTemplateNo(templateNo))
                {
                    if (dtTemp.Rows.Count > 0)
                    {
                        // Clearing both file Tags keeps a previous template's drawing from being
                        // uploaded with this one.
                        btnSelectCADDocument.Tag = null;
                        tsbEditTemplit.Tag = null;

                        tsbEditTemplit.Visible = true;

                        DataRow row = dtTemp.Rows[0];

                        // An empty, unparsable or zero text height becomes 1; "0.5" stays 0.5, and
                        // "" gives 1.
                        string textHeight = row["ctrlTextHeight"].ToString();
                        decimal fHeight = 0;
                        decimal.TryParse(textHeight, out fHeight);
                        if (fHeight == 0)
                        {
                            fHeight = 1;
                        }
                        cmbTextHeight.Text = fHeight.ToString();

                        cmbProductCorp.Text = row["productCorp"].ToString();
                        // A DBNull product type or library type selects the first list entry.
                        cmbProductType.SelectedIndex = Convert.ToInt32(row["productType"] == DBNull.Value ? 0 : row["productType"]);
                        txtZPDZ.Text = row["sendSF"].ToString();
                        cmbProductLine.Text = row["productLine"].ToString();
                        txtBlockTitle.Text = row["blockTitle"].ToString();
                        txtCADFileName.Text = row["fileName"].ToString();
                        txtBlockName.Text = row["blockName"].ToString();
                        txtBlockLocation.Text = row["AddWidthBlockValue"].ToString();
                        // Setting the index raises cmbLibaryType_SelectedIndexChanged. Because the
                        // save button is disabled in read-only state, that handler keeps txtConfig
                        // disabled.
                        cmbLibaryType.SelectedIndex = Convert.ToInt32(row["isTemplateType"] == DBNull.Value ? 0 : row["isTemplateType"]);
                        txtBlockHeight.Text = row["AddLengLenDesc"].ToString();
                        // A value outside the control's 0 to 1000 range throws, and the catch
                        // below reports it as a load error.
                        UpDown_AddHeight.Value = Convert.ToDecimal(row["AddWidthBlockDigit"] == DBNull.Value ? 0 : row["AddWidthBlockDigit"]);
                        txtBlockWidth.Text = row["AddLengAreaDesc"].ToString();
                        UpDown_AddWidth.Value = Convert.ToDecimal(row["AddWidthCount"] == DBNull.Value ? 0 : row["AddWidthCount"]);
                        // The optional columns are read only when the service returned them;
                        // otherwise the box is emptied.
                        txtNCBranch.Text = row.Table.Columns.Contains("sectType") ? row["sectType"].ToString() : string.Empty;
                        txtSPJ.Text = row.Table.Columns.Contains("spj") ? row["spj"].ToString() : string.Empty;
                        cmbAddWidthFontName.SelectedValue = row.Table.Columns.Contains("AddLengFontName") ? row["AddLengFontName"].ToString() : string.Empty;
                        string fontHeight = row.Table.Columns.Contains("AddLengFontHeight") ? row["AddLengFontHeight"].ToString() : string.Empty;
                        // An empty font height falls back to 14, the designer default. Non-numeric
                        // text throws and is reported by the catch.
                        UpDown_FontHeight.Value = string.IsNullOrEmpty(fontHeight) ? 14m : decimal.Parse(fontHeight);
                        string offsetX = row.Table.Columns.Contains("offsetX") ? row["offsetX"].ToString() : string.Empty;
                        numOffsetX.Value = string.IsNullOrEmpty(offsetX) ? 0m : decimal.Parse(offsetX);
                        string offsetY = row.Table.Columns.Contains("offsetY") ? row["offsetY"].ToString() : string.Empty;
                        numOffsetY.Value = string.IsNullOrEmpty(offsetY) ? 0m : decimal.Parse(offsetY);

                        // The row is kept for the download, edit and lengthen commands, which read
                        // its file name, block name and CAD URL.
                        baseCurrentRow = row;
                        newCADFileURL = row["CADFileURL"].ToString();
                        // Lengthening is enabled only when the text height ratio is exactly 1: "1"
                        // or empty enables it, while "2" disables it.
                        tsbAddLength.Enabled = Convert.ToDouble(fHeight) == 1;
                        txtConfig.Text = row["config"].ToString();

                        // The parent fields appear only when the service returned a blockParentNo
                        // column.
                        if (row.Table.Columns.Contains("blockParentNo"))
                        {
                            blockParentNo = row["blockParentNo"].ToString();
                            txtParentBlockName.Text = row["parentBlockName"].ToString();
                            txtParentBlockTitle.Text = row["parentBlockTitle"].ToString();
                            txtParentFileName.Text = row["parentFileName"].ToString();
                            ShowParentBlockControls();
                        }
                        else
                        {
                            HideParentBlockControls();
                        }
                    }
                    else
                    {
                        //新建时
                        newCADFileURL = "blank.dwg";
                        // A new template gets default values and a blank.dwg URL, which the edit
                        // command treats as having no drawing. The edit button is hidden until a
                        // saved template is loaded.
                        filePathName = null;
                        tsbEditTemplit.Tag = null;
                        btnSelectCADDocument.Tag = null;
                        tsbEditTemplit.Visible = false;
                        cmbTextHeight.Text = "1";
                        txtCADFileName.Text = null;
                        txtBlockName.Text = null;
                        cmbProductCorp.Text = null;
                        cmbProductType.SelectedIndex = 0;
                        txtZPDZ.Text = ".";
                        txtBlockTitle.Text = null;
                        cmbProductLine.SelectedIndex = 0;
                        txtBlockName.Text = null;
                        cmbLibaryType.SelectedIndex = 0;
                        txtBlockHeight.Text = "0";
                        UpDown_AddHeight.Value = 0;
                        txtBlockWidth.Text = "0";
                        UpDown_AddWidth.Value = 0;
                        txtNCBranch.Text = null;
                        txtSPJ.Text = null;
                        cmbAddWidthFontName.Text = null;
                        UpDown_FontHeight.Value = 14;
                        tsbAddLength.Enabled = false;
                        numOffsetY.Value = 0;
                        numOffsetX.Value = 0;
                        txtConfig.Text = null;
                        txtParentBlockName.Text = null;
                        txtParentBlockTitle.Text = null;
                        txtParentFileName.Text = null;
                    }
                }

                // Parameter rows are queried with the same number as the header, so a new template
                // asks for template -10.
                Dictionary<string, object> htQuery = new Dictionary<string, object>();
                htQuery["TemplateID"] = templateNo;

                DataTable dt = WebService.CallDataTable(DataService.DataServiceUrl, "GetUseTemplate", htQuery);

                // The Show columns hold editable forms of the stored flags: booleans for the check
                // boxes and an integer for the alignment lookup.
                dt.Columns.Add("useCtrlFlagShow", typeof(bool));
                dt.Columns.Add("useLocatFlagShow", typeof(bool));
                dt.Columns.Add("moveWithAddWidthBlockShow", typeof(bool));
                dt.Columns.Add("ctrlAlignmentShow", typeof(int));

                foreach (DataRow row in dt.Rows)
                {
                    // Only the exact text "true" gives a checked box. Empty text or DBNull gives
                    // false.
                    row["useCtrlFlagShow"] = (row["useCtrlFlag"].ToString() == "true");
                    row["useLocatFlagShow"] = (row["useLocatFlag"].ToString() == "true");
                    row["moveWithAddWidthBlockShow"] = (row["moveWithAddWidthBlock"].ToString() == "true");
                    // A missing alignment becomes 0 (left) before it is copied into the Show
                    // column.
                    if (row["ctrlAlignment"].ToString().Length == 0)
                    {
                        row["ctrlAlignment"] = 0;
                    }
                    row["ctrlAlignmentShow"] = Convert.ToInt32(row["ctrlAlignment"]);
                }

                dataGridView1.BeginUpdate();

                foreach (DataColumn col in dt.Columns)
                {
                    // Table columns and grid FieldNames are both upper-cased so that they bind to
                    // each other. The rest of the form still uses mixed-case names, which works
                    // because DataTable lookups ignore case and the double-click handler compares
                    // with OrdinalIgnoreCase.
                    col.ColumnName = col.ColumnName.ToUpper();
                }
                foreach (GridColumn col in dataGridView1.Columns)
                {
                    col.FieldName = col.FieldName.ToUpper();
                    // Sorting is turned off so that the grid keeps the row order returned by the
                    // service.
                    col.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
                }

                // The reference mode column shows only when the service returns it, which
                // overrides the layout set by SetDataViewFilter.
                gridColumn10.Visible = dt.Columns.Contains("useRefMode");
                // tsbAddRow and SaveBlockTemplate read this DataView back from the grid.
                gridControl1.DataSource = dt.DefaultView;
                dataGridView1.EndUpdate();
            }
            catch (Exception ex)
            {
                BIMHelper.ShowMessage("更新块参数出错：" + ex.Message);
                Log.Write(ex);
            }
        }

        /// <summary>
        /// 双击单元格从图纸中选择数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataGridView1_DoubleClick(object sender, EventArgs e)
        {
            if (DesignMode) return;
            // Picks are allowed only in edit mode, and a negative row handle means that no data
            // row has focus.
            if (!dataGridView1.OptionsBehavior.Editable) return;

            int rowIndex = dataGridView1.FocusedRowHandle;
            if (rowIndex < 0)
            {
                return;
            }
            GridColumn col = dataGridView1.FocusedColumn;
            // The use, control and spacing area columns each take a rectangle picked in the
            // drawing.
            if ((col.FieldName.Equals("useDefine", StringComparison.OrdinalIgnoreCase)) || (col.FieldName.Equals("ctrlDefine", StringComparison.OrdinalIgnoreCase)) || col.FieldName.Equals("spaceHeight", StringComparison.OrdinalIgnoreCase))
            {
                try
                {

                    // The form is hidden so that the CAD window can take the picks. The finally
                    // block shows it again even after an error.
                    this.Hide();
                    object point1 = null, point2 = null;
                    // A null second point means the pick was cancelled, and the cell is left
                    // unchanged.
                    autoCadKit.SelectCornerPoint(this.filePathName, out point1, out point2);
                    if (point2 != null)
                    {
                        double[] curMinPoint = point1 as double[];
                        double[] curMaxPoint = point2 as double[];
                        // Normalises the two corners into minimum and maximum points, whichever
                        // order they were picked in.
                        autoCadKit.GetMinAndMaxPoint(curMinPoint, curMaxPoint, out curMinPoint, out curMaxPoint);
                        DataRow focusDataRow = dataGridView1.GetDataRow(rowIndex);
                        // Stored as "minX,minY,maxX,maxY". A minimum of (0,-12.5) and a maximum of
                        // (30.25,0) give "0,-12.5,30.25,0".
                        focusDataRow[col.FieldName] = string.Format("{0},{1},{2},{3}", DoubleConvertString(curMinPoint[0]), DoubleConvertString(curMinPoint[1]), DoubleConvertString(curMaxPoint[0]), DoubleConvertString(curMaxPoint[1]));
                        gridControl1.RefreshDataSource();
                    }
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                }
                finally
                {
                    this.Show();
                }
            }
            else if (col.FieldName.Equals("useLocatBlockRefID", StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    // Reads the handle of the block currently selected in the drawing. 0 means
                    // that nothing is selected.
                    long blockRefID = CadUtility.GetSelectedHandle(this.filePathName);
                    if (blockRefID == 0)
                    {
                        BIMHelper.ShowMessage("当前没有选中块");
                    }
                    else
                    {
                        DataRow focusDataRow = dataGridView1.GetDataRow(rowIndex);
                        focusDataRow[col.FieldName] = blockRefID;
                        gridControl1.RefreshDataSource();
                        // This return still runs the finally block, which shows the form and
                        // refocuses the same row.
                        return;
                    }
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                }
                finally
                {
                    this.Show();
                    dataGridView1.FocusedRowHandle = rowIndex;
                }
            }
        }



        /// <summary>
        /// 选择文件后生成新块
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tsbUploadDocument_Click(object sender, EventArgs e)
        {
            if (DesignMode) return;
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                ofd.Title = btnSelectCADDocument.Text;
                // For type 6 the dialog lists only .mdwg files. Other types open with no filter.
                if (cmbLibaryType.SelectedIndex == FrmCreateBlock.c_MainDrawing)
                {
                    ofd.Filter = "含有替换参数的CAD文件(*.mdwg)|*.mdwg";
                }
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    // The chosen file must pass the same drawing check that the save repeats
                    // before uploading.
                    if (BlockHelper.CheckBlockDwgFile(ofd.FileName, this.cmbLibaryType.SelectedIndex))
                    {
                        // The Tag marks the file for upload on the next save. The file name box
                        // shows the name without its extension.
                        btnSelectCADDocument.Tag = ofd.FileName;
                        txtCADFileName.Text = Path.GetFileNameWithoutExtension(ofd.FileName);
                        autoCadKit.OpenDocument(ofd.FileName);

                        List<string> blockNames = BlockHelper.GetBlockNames(ofd.FileName);
                        // The block name is filled in only when the drawing has exactly one block.
                        // Otherwise the user picks it with the select block button.
                        if (blockNames.Count == 1)
                        {
                            txtBlockName.Text = blockNames[0];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 下载模板文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tsbSelectNewTemplate_Click(object sender, EventArgs e)
        {
            // Needs both a loaded template row and a tree selection before it asks where to save.
            if (baseCurrentRow == null || tsv_Template.SelectedNode == null)
            {
                BIMHelper.ShowMessage("没有找到模板信息,请联系技术人员.");
                return;
            }

            string fileName = baseCurrentRow["CADFileURL"].ToString();

            if (string.IsNullOrEmpty(fileName))
            {
                BIMHelper.ShowMessage("模板文件路径没有找到,请联系技术人员.");
                return;
            }

            string extName = ".dwg";

            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                // The dialog offers only .dwg files, as in "CAD文件(*.dwg)|*.dwg".
                dialog.Filter = string.Format("CAD文件(*{0})|*{0}", extName);
                dialog.FileName = txtCADFileName.Text;
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    string errorMsg = null;
                    bool result = false;
                    BIMFile beamFile = new BIMFile("DownloadTemplateFile");

                    using (Progress frm = new Progress(beamFile.DownloadStep, "下载块CAD文件"))
                    {
                        result = beamFile.DownloadCadTemplate(frm, fileName, dialog.FileName, ref errorMsg);
                    }

                    if (result)
                    {
                        // The downloaded copy becomes the edited file, so the next save asks
                        // whether to upload it.
                        tsbEditTemplit.Tag = dialog.FileName;
                        BIMHelper.ShowMessage("已经下载成功，请重新编辑并保存数据到服务器.");
                    }
                    else
                    {
                        BIMHelper.ShowMessage("文件下载失败：" + errorMsg);
                    }
                }
            }
        }

        /// <summary>
        /// 删除选择的记录
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tsbDelete_Click(object sender, EventArgs e)
        {
            // Acts on the last loaded template, not on a group node that might be selected.
            if (curTreeNode == null)
            {
                return;
            }
            DialogResult DR = BIMHelper.ShowQuestion("确定要删除吗?");
            if (DR == System.Windows.Forms.DialogResult.Yes)
            {
                // Deletes the template by TempRowNumber, then removes the node if it is still in
                // the tree.
                DeleteSelectNode(TempRowNumber);
                if (curTreeNode.TreeView != null)
                {
                    curTreeNode.Remove();
                }
                // Setting -1 makes a later save insert a new template instead of updating the
                // deleted one.
                TempRowNumber = -1;
                curTreeNode = null;

                // If the selection moved to a node with no children, that node is loaded. A
                // product line left empty has no Tag, so nothing loads for it.
                if (tsv_Template.SelectedNode != null && tsv_Template.SelectedNode.Nodes.Count == 0)
                {
                    SelectTreeNode(tsv_Template.SelectedNode);
                }
            }
        }

        /// <summary>
        /// 删除模板
        /// </summary>
        /// <param name="templateNo"></param>
        private void DeleteSelectNode(int templateNo)
        {
            Dictionary<string, object> htNonQuery = new Dictionary<string, object>();
            // The delete call sends only the template number, as templatenumber.
            htNonQuery["templatenumber"] = templateNo;

            WebService.CallBool(DataService.DataServiceUrl, "DeleteDataBlockTemplate", htNonQuery);
        }
        #endregion

        #region 参数行操作
        /// <summary>
        /// 新增参数行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tsbAddRow_Click(object sender, EventArgs e)
        {
            // The grid holds the DataView from the last load. The useType check, which ignores
            // case, confirms that a parameter table is bound.
            DataView data = gridControl1.DataSource as DataView;
            DataRow newRow = data.Table.NewRow();
            if (data.Table.Columns.Contains("useType"))
            {
                // A new row defaults to type "1" with locating on, control and move-with-width
                // off, and left alignment. Its empty useDefineID makes the save insert it.
                newRow["useType"] = "1";
                newRow["useCtrlFlagShow"] = false;
                newRow["useLocatFlagShow"] = true;
                newRow["moveWithAddWidthBlockShow"] = false;
                newRow["ctrlAlignmentShow"] = 0;
                data.Table.Rows.Add(newRow);
                gridControl1.RefreshDataSource();
            }
            else
            {
                BIMHelper.ShowMessage("请先选择块模板.");
            }
        }

        /// <summary>
        /// 删除参数行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tsbDeleteRow_Click(object sender, EventArgs e)
        {
            int rowHandle = dataGridView1.FocusedRowHandle;
            // A negative handle means that no data row has focus.
            if (rowHandle < 0)
            {
                return;
            }
            DialogResult DR = BIMHelper.ShowQuestion("确定要删除选中的参数行吗?");
            if (DR == System.Windows.Forms.DialogResult.Yes)
            {
                DataRow row = dataGridView1.GetDataRow(rowHandle);
                DeleteUseRow(row);
                gridControl1.RefreshDataSource();
            }
        }

        /// <summary>
        /// 删除参数行数据
        /// </summary>
        /// <param name="row"></param>
        private void DeleteUseRow(DataRow row)
        {
            // A row that was already saved is deleted on the server at once, before any save. An
            // unsaved row is only removed from the table.
            string useDefineID = row["useDefineID"].ToString();
            if (!string.IsNullOrEmpty(useDefineID))
            {
                Dictionary<string, object> htNonQuery = new Dictionary<string, object>();
                htNonQuery["useDefineID"] = useDefineID;
                WebService.CallBool(DataService.DataServiceUrl, "DeleteBlockTemplateUse", htNonQuery);
            }
            row.Table.Rows.Remove(row);
        }
        #endregion

        #region 图纸选择
        /// <summary>
        /// 转换为字符串
        /// </summary>
        /// <param name="doubleNum"></param>
        /// <returns></returns>
        private string DoubleConvertString(double doubleNum)
        {
            // Formats to three decimals, then trims trailing zeros and a trailing point. For
            // example 12.5 gives "12.500" and then "12.5", while 3 gives "3.000", then "3." and
            // then "3".
            return doubleNum.ToString("f3").TrimEnd(new char[] { '0' }).TrimEnd(new char[] { '.' });
        }

        private string ConvertDoubleByImperial(float decimalValue)
        {
            // Same trimming with two decimals. A length of 50 gives "50", and 12.5 gives "12.5".
            return decimalValue.ToString("f2").TrimEnd(new char[] { '0' }).TrimEnd(new char[] { '.' });
        }

        /// <summary>
        /// 从图纸选择块
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSelectBlock_Click(object sender, EventArgs e)
        {
            try
            {
                // The form is hidden during the pick and shown again in the finally block.
                this.Hide();
                string blockName = null;
                object point1 = null;
                object point2 = null;
                autoCadKit.SelectBlockInfo(filePathName, out blockName, out point1, out point2);
                // An empty block name means the pick was cancelled. Otherwise the name and the
                // block's extents fill the block name and block location boxes.
                if (!string.IsNullOrEmpty(blockName))
                {
                    double[] curMinPoint = point1 as double[];
                    double[] curMaxPoint = point2 as double[];
                    autoCadKit.GetMinAndMaxPoint(curMinPoint, curMaxPoint, out curMinPoint, out curMaxPoint);
                    txtBlockName.Text = blockName;
                    txtBlockLocation.Text = string.Format("{0},{1},{2},{3}", DoubleConvertString(curMinPoint[0]), DoubleConvertString(curMinPoint[1]),
                        DoubleConvertString(curMaxPoint[0]), DoubleConvertString(curMaxPoint[1]));
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
            finally
            {
                this.Show();
            }
        }

        /// <summary>
        /// 双击块位置选择块
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ct_AddWidthSelectBlockTTWithLocation_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // The double-click works only while the select block button is enabled, that is, in
            // edit mode.
            if (btnSelectBlock.Enabled)
            {
                this.btnSelectBlock_Click(sender, e);
            }
        }

        /// <summary>
        /// 从图纸选择高度或宽度
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_AddWidth_DoubleClick(object sender, EventArgs e)
        {
            // One handler serves both pick buttons, and the sender decides which box is filled.
            try
            {
                this.Hide();
                object point1 = null;
                object point2 = null;
                autoCadKit.SelectCornerPoint(filePathName, out point1, out point2);
                if (point2 != null)
                {
                    double[] curMinPoint = point1 as double[];
                    double[] curMaxPoint = point2 as double[];
                    autoCadKit.GetMinAndMaxPoint(curMinPoint, curMaxPoint, out curMinPoint, out curMaxPoint);

                    if (sender == btnSelectHeight)
                    {
                        // Height is maxY minus minY, and width is maxX minus minX. A rectangle
                        // from (0,0) to (120,40) gives height "40" or width "120", without
                        // rounding.
                        txtBlockHeight.Text = (curMaxPoint[1] - curMinPoint[1]).ToString();
                    }
                    else if ((sender == btnSelectWidth))
                    {
                        txtBlockWidth.Text = (curMaxPoint[0] - curMinPoint[0]).ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
            finally
            {
                this.Show();
            }
        }

        private void btnSelectWidth_Click(object sender, EventArgs e)
        {
            // Passes the width button as sender, so the shared handler fills the width box.
            btn_AddWidth_DoubleClick(sender, e);
        }
        #endregion

        #region 排序与菜单
        private void MoveUpMenuItem_Click(object sender, EventArgs e)
        {
            TreeNode node = tsv_Template.SelectedNode;
            // Moves a root node one place up. With A, B, C and C selected, B is at index 1; after
            // C is removed it is inserted at 1, which gives A, C, B.
            if (node != null && node.Index > 0)
            {
                TreeNode prevNode = node.PrevNode;
                tsv_Template.Nodes.Remove(node);
                tsv_Template.Nodes.Insert(prevNode.Index, node);
                tsv_Template.SelectedNode = node;
                UpdateSortNum();
            }
        }

        private void MoveDownMenuItem_Click(object sender, EventArgs e)
        {
            if (DesignMode) return;

            TreeNode node = tsv_Template.SelectedNode;
            // Removing the node shifts its next sibling down by one, so inserting at that index
            // plus one puts the node after it. With A, B, C and A selected, this gives B, A, C.
            if (node != null && node.Index < tsv_Template.Nodes.Count - 1)
            {
                TreeNode nextNode = node.NextNode;
                tsv_Template.Nodes.Remove(node);
                tsv_Template.Nodes.Insert(nextNode.Index + 1, node);
                tsv_Template.SelectedNode = node;
                UpdateSortNum();
            }
        }

        private void UpdateSortNum()
        {
            // Saves each root node's text with its current position, numbered from 0.
            foreach (TreeNode node in tsv_Template.Nodes)
            {
                DataUtility.UpdateTemplateCorpNameSortNum(node.Text, node.Index);
            }
        }

        private void mnuItemClearValue_Click(object sender, EventArgs e)
        {
            // Needs a focused column and a data row. The Opening handler allows the menu only on
            // the area columns and the locating block column.
            if (dataGridView1.FocusedColumn == null || dataGridView1.FocusedRowHandle < 0) return;

            DataRow dataRow = dataGridView1.GetDataRow(dataGridView1.FocusedRowHandle);

            dataRow[dataGridView1.FocusedColumn.FieldName] = System.DBNull.Value;
        }

        private void contextMenuGrid_Opening(object sender, CancelEventArgs e)
        {
            if (DesignMode) return;

            // The menu opens only in edit mode, on a data row, in one of the four clearable
            // columns, and its caption names that column. In every other case it is cancelled and
            // does not appear.
            if (dataGridView1.OptionsBehavior.Editable && dataGridView1.FocusedRowHandle >= 0
                && (dataGridView1.FocusedColumn == col_UseDefine || dataGridView1.FocusedColumn == col_CtrlDefine || dataGridView1.FocusedColumn == col_SpaceHeight
                || dataGridView1.FocusedColumn == gridColumn12))
            {
                mnuItemClearValue.Text = "清除: " + dataGridView1.FocusedColumn.Caption;
            }
            else
            {
                e.Cancel = true;
            }
        }
        #endregion

        #region 生成加长块
        /// <summary>
        /// 根据宽度变化平移区域定义
        /// </summary>
        /// <param name="row"></param>
        /// <param name="fieldName"></param>
        /// <param name="oldWidth"></param>
        /// <param name="newWidth"></param>
        private void AdjustPointDefine(DataRow row, string fieldName, double oldWidth, double newWidth)
        {
            // Parses the "minX,minY,maxX,maxY" text in the field. A field that cannot be parsed is
            // left unchanged.
            double[] minPoint = null;
            double[] maxPoint = null;
            bool result = DwgHelper.GetPointFromDefine(row, fieldName, ref minPoint, ref maxPoint);
            if (result)
            {
                double offset = Math.Abs(newWidth - oldWidth);
                // Only an area whose maxX is negative and more than two thirds of the old width to
                // the left moves, by the difference in width. With an old width of 90 and a new
                // width of 120 the offset is 30, so an area ending at -70 moves 30 further left
                // while one ending at -50 stays.
                if (maxPoint[0] < 0 && Math.Abs(maxPoint[0]) > oldWidth * 2 / 3)
                {
                    minPoint[0] = minPoint[0] - offset;
                    maxPoint[0] = maxPoint[0] - offset;
                    row[fieldName] = string.Format("{0},{1},{2},{3}", DoubleConvertString(minPoint[0]), DoubleConvertString(minPoint[1]), DoubleConvertString(maxPoint[0]), DoubleConvertString(maxPoint[1]));
                }
            }
        }

        private void tsbSaveNewEdditSelectCAD_Click(object sender, EventArgs e)
        {
            if (DesignMode) return;
            try
            {
                string errorMessage = null;
                // Needs a loaded template whose node is still in the tree.
                if (curTreeNode == null || curTreeNode.TreeView == null)
                {
                    BIMHelper.ShowMessage("没有选择修改的节点.");
                    return;
                }

                double[] old_minPoint = null;
                double[] old_maxPoint = null;

                // The id and the row of the template being lengthened are captured here, and the
                // copy is made from them.
                int tempId = TempRowNumber;
                DataRow tempRow = baseCurrentRow;
                DwgHelper.GetPointFromDefine(tempRow, "spaceHeight", ref old_minPoint, ref old_maxPoint);

                // Only a spacing area that ends at x of 1 or less is accepted.
                if (old_maxPoint[0] > 1)
                {
                    BIMHelper.ShowMessage("该功能当前仅支持水平距离");
                    return;
                }

                using (FrmAddLenBlock frm = new FrmAddLenBlock())
                {
                    frm.Text = tsbAddLength.Text;
                    if (frm.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    {
                        return;
                    }

                    // The added length, formatted as in "50" or "12.5", is appended to the file
                    // name, block name and title; file F becomes F_50.
                    string addLeng = ConvertDoubleByImperial(frm.AddLeng);
                    string newFileName = tempRow["fileName"].ToString().Trim() + "_" + addLeng;
                    string newBlockName = tempRow["blockName"].ToString().Trim() + "_" + addLeng;
                    string newBlockTitle = tempRow["blockTitle"].ToString().Trim() + "_" + addLeng;

                    // The copy's new row is the first row of the first table. An empty table shows
                    // errorMessage as it stands.
                    System.Data.DataSet dataset = DataUtility.CopyBlockTemplate(tempId, newBlockTitle, newBlockName, ConvertDoubleByImperial(frm.AddLeng));

                    if (dataset.Tables[0].Rows.Count > 0)
                    {
                        DataRow dr1 = dataset.Tables[0].Rows[0];
                        TreeNode addTreeNode = CreateTreeNode(dr1, curTreeNode.Parent);
                        // Selecting the new node raises AfterSelect, which loads the copy. From
                        // here on TempRowNumber, baseCurrentRow and the grid belong to the copy.
                        addTreeNode.TreeView.SelectedNode = addTreeNode;

                        // The block name and URL come from the captured original row, so the
                        // original drawing is the one that gets downloaded.
                        string blockName = tempRow["blockName"].ToString();
                        string url = tempRow["CADFileURL"].ToString();
                        string newfilePath = Path.Combine(BIMHelper.TempDirectory, newFileName + ".dwg");

                        // Any open document at the target path is closed and the old file deleted
                        // before the download writes the new one.
                        CadUtility.Close(newfilePath);
                        File.Delete(newfilePath);

                        bool result = false;
                        BIMFile beamFile = new BIMFile("DownloadTemplateFile");
                        using (Progress prog = new Progress(beamFile.DownloadStep, "块CAD文件下载中..."))
                        {
                            result = beamFile.DownloadCadTemplate(prog, url, newfilePath, ref errorMessage);
                        }

                        if (result)
                        {
                            // The Tag makes the save below upload the rewritten drawing without
                            // asking.
                            btnSelectCADDocument.Tag = newfilePath;
                            BIMOperator cadOperator = new BIMOperator(newfilePath);
                            // All changes happen after the drawing has opened, inside this
                            // callback.
                            cadOperator.AfterOpen += (s2, e2) =>
                            {
                                double[] minPoint = null;
                                double[] maxPoint = null;
                                // Rewrites the block with the added length under the new block
                                // name, and returns its new extents.
                                bool linesSet = CadUtility.SetAddLengBlockLines(newfilePath, blockName, frm.AddLeng, newBlockName, true, out minPoint, out maxPoint, out errorMessage);
                                if (linesSet)
                                {
                                    txtCADFileName.Text = newFileName;
                                    txtBlockName.Text = newBlockName;
                                    txtBlockLocation.Text = string.Format("{0},{1},{2},{3}", DoubleConvertString(minPoint[0]), DoubleConvertString(minPoint[1]), DoubleConvertString(maxPoint[0]), DoubleConvertString(maxPoint[1]));

                                    DataView data = gridControl1.DataSource as DataView;
                                    // The new width comes from the new extents and the old width
                                    // from the original spacing area. Every parameter row's areas
                                    // are then shifted by AdjustPointDefine.
                                    double newWidth = Math.Abs(maxPoint[0] - minPoint[0]);
                                    double oldWidth = Math.Abs(old_maxPoint[0] - old_minPoint[0]);
                                    foreach (DataRow row in data.Table.Rows)
                                    {
                                        AdjustPointDefine(row, "useDefine", oldWidth, newWidth);
                                        AdjustPointDefine(row, "ctrlDefine", oldWidth, newWidth);
                                        AdjustPointDefine(row, "spaceHeight", oldWidth, newWidth);
                                    }

                                    bool isNew = false;
                                    // TempRowNumber now holds the copy's id, so this save updates
                                    // the copy and uploads the rewritten drawing.
                                    if (SaveBlockTemplate(out isNew, out errorMessage))
                                    {
                                        SetDataViewFilter(true);
                                        tsbEditTemplit.Tag = newfilePath;
                                        BIMHelper.ShowMessage("保存成功");
                                        // Sends REGEN to CAD on a one-second timer once the save
                                        // has succeeded.
                                        CadApp.SetTimeout(1000, new MethodInvoker(() =>
                                        {
                                            CadUtility.SendCommand("REGEN ");
                                        }));
                                    }
                                    else
                                    {
                                        BIMHelper.ShowMessage("保存失败：" + errorMessage);
                                    }
                                }
                                else
                                {
                                    BIMHelper.ShowMessage("生成加长块失败：" + errorMessage);
                                }
                            };
                            cadOperator.Open();
                        }
                        else
                        {
                            BIMHelper.ShowMessage("文件加载失败：" + errorMessage);
                        }
                    }
                    else
                    {
                        BIMHelper.ShowMessage(errorMessage);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception in the steps above is logged and shown; the callback's own
                // failures are reported inside it.
                Log.Write(ex);
                BIMHelper.ShowMessage("保存新的CAD出错：" + ex.Message);
            }
        }
        #endregion
    }
}
