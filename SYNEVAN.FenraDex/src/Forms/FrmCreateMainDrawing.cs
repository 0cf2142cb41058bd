/*
 * Creates a main drawing from a chosen template. LoadTemplates runs a filter dialog, then fills
 * the template combo with the filtered templates for the current catalog and specialty. Picking a
 * template rebuilds the tabs, giving one property grid per property category, all bound to views
 * over the shared m_dsPropertys table. It then overlays the filter defaults and the latest saved
 * values. On OK the name, the template choice and each grid are validated. The template is then
 * downloaded, turned into a .dwg in the current node's folder, stamped with the property values
 * and uploaded, and the values are recorded against the new drawing id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;
using SYNEVAN.FenraDex.CADExt;

namespace SYNEVAN.FenraDex.Forms
{
    public class FrmCreateMainDrawing : BaseForm
    {
        /// <summary>
        /// Keeps the AutoCAD wrapper, which supplies the current node, the catalog id and the
        /// document operations. Template block information is looked up in a MarkTemplates folder
        /// under the temp directory.
        /// </summary>
        public FrmCreateMainDrawing(AutoCADKit cad)
        {
            InitializeComponent();
            this.m_cad = null;
            this.m_templateRow = null;
            this.m_dsPropertys = null;
            this.m_dsDefaultPropertys = null;
            this.m_dsDefaultValue = null;
            this.m_filterValues = null;
            this.m_blockInfoPath = Path.Combine(BIMHelper.TempDirectory, "MarkTemplates");
            this.components = null;

            this.m_cad = cad;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// 初始化属性对话框
        /// </summary>
        /// <returns>创建的控件</returns>
        private static DataGridView InitializePropertyDataGridView()
        {
            // Builds a two-column grid: a read-only, fixed-width name column bound to Name and a
            // filling value column bound to Value. Sorting is off on both columns, so rows keep
            // the data view's order, which CheckInsertNotes depends on when it walks rows in
            // sequence.
            DataGridView dgvPropertys = new DataGridView();
            {
                DataGridViewTextBoxColumn pNameCol = new DataGridViewTextBoxColumn();
                {
                    // prompt
                    pNameCol.DataPropertyName = "Name";
                    pNameCol.HeaderText = "构件属性";
                    pNameCol.ReadOnly = true;
                    pNameCol.Resizable = DataGridViewTriState.True;
                    pNameCol.Width = 220;
                    pNameCol.SortMode = DataGridViewColumnSortMode.NotSortable;
                }

                DataGridViewTextBoxColumn pValueCol = new DataGridViewTextBoxColumn();
                {
                    // value
                    pValueCol.DataPropertyName = "Value";
                    pValueCol.HeaderText = "构件值";
                    pValueCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                    pValueCol.SortMode = DataGridViewColumnSortMode.NotSortable;
                }
                dgvPropertys.Columns.AddRange(new DataGridViewColumn[] {
                        pNameCol,pValueCol});
            }
            dgvPropertys.Dock = DockStyle.Fill;

            // 初始化属性编辑窗口
            BIMHelper.InitDataGridView(dgvPropertys);

            return dgvPropertys;
        }

        /// <summary>
        /// Copies each default row's Value onto every property row with the same Code, then sets
        /// ReadOnly from the copied value: 0 when it is non-empty, 1 when it is empty. Example: a
        /// default row with Code A and Value "3" gives each matching row Value "3" and ReadOnly 0;
        /// a Value of "" gives ReadOnly 1. Nothing happens if either set is null, codes with no
        /// match are skipped, and only table 0 of each set is read.
        /// </summary>
        public static void SetDefaultPropertys(DataSet dsDefaultPropertys, DataSet dsPropertys)
        {
            if ((dsDefaultPropertys != null) && (dsPropertys != null))
            {
                foreach (DataRow row in dsDefaultPropertys.Tables[0].Rows)
                {
                    DataRow[] propertys
                        = dsPropertys.Tables[0].Select("Code='" + row["Code"]?.ToString() + "'");
                    if (propertys.Length > 0)
                    {
                        foreach (DataRow p in propertys)
                        {
                            p["Value"] = row["Value"];
                            p["ReadOnly"] = (p["Value"].ToString().Length > 0) ? 0 : 1;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fetches the catalog's latest saved main-drawing properties and writes each
        /// PROPERTY_VALUE into the first property row whose Code equals PROPERTY_CODE; any later
        /// rows with that code keep their value. It runs only for a positive catalog id.
        /// </summary>
        public static void SetLatestPropertys(int catalogid, DataSet dsPropertys)
        {
            if ((catalogid > 0) && (dsPropertys != null))
            {
                DataSet dsLatestPropertys = DataUtility.GetMainDrawingPropertys(catalogid);
                foreach (DataRow row in dsLatestPropertys.Tables[0].Rows)
                {
                    DataRow[] propertys
                        = dsPropertys.Tables[0].Select("Code='" + row["PROPERTY_CODE"]?.ToString() + "'");
                    if (propertys.Length > 0)
                    {
                        propertys[0]["Value"] = row["PROPERTY_VALUE"];
                    }
                }
            }
        }

        private void cmbTemplateList_SelectedIndexChanged(object sender, EventArgs e)
        {
            DataRowView row = cmbTemplateList.SelectedItem as DataRowView;
            if (row == null)
                return;

            // Clearing the state and the tabs before rebuilding stops grids from an earlier
            // template staying bound to the old property set. LoadTemplates also calls this
            // handler directly with null arguments.
            m_dsPropertys = null;
            m_templateRow = null;
            m_dsDefaultPropertys = null;
            tabPropertyGrids.Controls.Clear();

            string templateId = row["TemplateId"].ToString();
            // The suggested file name is the current node's specialty name, an underscore and a
            // fixed suffix; the user may edit it before pressing OK.
            txtName.Text
                = BIMHelper.GetSpecName(m_cad.CurrentNode) + "_" + "契";

            CreateTabPropertyGrids(tabPropertyGrids, m_cad,
                templateId, m_blockInfoPath,
                ref m_templateRow, ref m_dsPropertys, ref m_dsDefaultPropertys);

            // Order matters: filter defaults first, then latest saved values, so saved values win
            // for any code present in both.
            SetDefaultPropertys(m_dsDefaultValue, m_dsPropertys);

            SetLatestPropertys(m_cad.CatalogID, m_dsPropertys);
        }

        /// <summary>
        /// Builds the tab pages. One tab is created first and the template is loaded through its
        /// grid. The distinct Category values of the loaded property table, in view order, then
        /// decide how many tabs exist. Each tab gets a DataView over the same table filtered by its
        /// category, so edits in any grid land in dsPropertys. With no categories the first tab
        /// stays untitled and unbound.
        /// </summary>
        public static void CreateTabPropertyGrids(TabControl tabCtr, AutoCADKit cad, string templateID, string blockinfopath,
                    ref DataRow templateRow, ref DataSet dsPropertys, ref DataSet dsDefaultValue)
        {
            // 工程属性控件分类列表
            List<string> cats = new List<string>();
            // The first tab is added before loading because LoadTemplate needs a grid to fill; it
            // later becomes the first category's tab.
            TabPage tp0 = new TabPage();

            DataGridView dgv0 = InitializePropertyDataGridView();
            tp0.Padding = new System.Windows.Forms.Padding(6);
            tp0.Controls.Add(dgv0);
            tabCtr.TabPages.Add(tp0);

            string specName = BIMHelper.GetSpecName(cad.CurrentNode);

            // 加载属性分页数据
            FrmInsertBlock.LoadTemplate(cad, dgv0, templateID, WebService.s_Proj_id, blockinfopath, ref templateRow, ref dsPropertys, ref dsDefaultValue, null);

            // Collects distinct categories in first-seen order; e.g. rows with categories X, Y, X
            // give tabs X then Y.
            foreach (DataRowView dr in dsPropertys.Tables[0].DefaultView)
            {
                string cat = dr["Category"].ToString();
                if (!cats.Contains(cat))
                {
                    cats.Add(cat);
                }
            }

            for (int i = 0; i < cats.Count; i++)
            {
                string cat = cats[i];
                DataView dv = new DataView(dsPropertys.Tables[0]);
                StringBuilder filter = new StringBuilder("Category = '" + cat + "'");
                // For templates whose CatalogAppType is 7, rows are also limited to the current
                // specialty name and to rows that have a Code, e.g. "Category = 'X' and
                // ABSTRACT_NAME = 'S' and Code is not null".
                if (Convert.ToInt32(templateRow["CatalogAppType"]) == 7)
                {
                    filter.Append(" and ABSTRACT_NAME = '" + specName + "' and Code is not null");
                }
                dv.RowFilter = filter.ToString();
                // The first category reuses the tab made up front; every later category gets a new
                // tab and grid.
                if (i == 0)
                {
                    tp0.Text = cat;
                    dgv0.DataSource = dv;
                }
                else
                {
                    TabPage tp = new TabPage(cat);
                    tabCtr.TabPages.Add(tp);
                    DataGridView dgv = InitializePropertyDataGridView();
                    tp.Padding = new System.Windows.Forms.Padding(6);
                    tp.Controls.Add(dgv);
                    // 加载属性分页数据
                    FrmInsertBlock.LoadTemplate(cad, dgv, templateID, WebService.s_Proj_id, blockinfopath, ref templateRow, ref dsPropertys, ref dsDefaultValue, null);
                    dgv.DataSource = dv;
                }
            }
        }

        /// <summary>
        /// 获取切换页的的所有属性视图控件。
        /// </summary>
        /// <param name="tabCtr">切换页的集合控件</param>
        /// <returns>属性视图控件</returns>
        public static List<DataGridView> GetDataGridViews(TabControl tabCtr)
        {
            // Collects each DataGridView placed directly on a tab page, in tab order; controls
            // nested deeper are not searched. btnOK_Click uses the list to validate every tab.
            List<DataGridView> lst = new List<DataGridView>();

            foreach (TabPage tabPage in tabCtr.TabPages)
            {
                foreach (Control ctrl in tabPage.Controls)
                {
                    if (ctrl is DataGridView)
                    {
                        DataGridView dgv = ctrl as DataGridView;
                        lst.Add(dgv);
                    }
                }
            }
            return lst;
        }

        /// <summary>
        /// Checks only the notes tab; a grid that is not on a tab page with the fixed notes caption
        /// passes. Walking visible rows in order, a non-empty value fails if the previous visible
        /// row was empty, so filled rows must be contiguous from the top. A non-empty value already
        /// seen also fails. Example: "a", "", "b" fails at "b", and "a", "b", "a" fails at the
        /// second "a". When a Visible column exists, rows whose Visible is not "1" are skipped.
        /// </summary>
        private bool CheckInsertNotes(DataGridView dgv)
        {
            string pre = null;
            string preText = null;
            List<string> exists = new List<string>();

            if (dgv == null)
            {
                return true;
            }

            TabPage tabPage = dgv.Parent as TabPage;
            if (tabPage == null || tabPage.Text != "插入说明文字")
            {
                return true;
            }

            for (int i = 0; i < dgv.RowCount; i++)
            {
                DataRowView rowView = dgv.Rows[i].DataBoundItem as DataRowView;
                string val = rowView["Value"].ToString();
                string text = rowView["Name"].ToString();
                bool visible = rowView.Row.Table.Columns.Contains("Visible") ? (rowView["Visible"].ToString() == "1") : true;
                if (!visible)
                {
                    continue;
                }
                if (i > 0 && string.IsNullOrEmpty(pre) && !string.IsNullOrEmpty(val))
                {
                    // The message names the previous, empty row (preText), not the row that holds
                    // the value.
                    BIMHelper.ShowMessage(string.Format("请注意：在【{0}】前面必须有【备`注】！", preText));
                    dgv.Focus();
                    return false;
                }
                else
                {
                    // pre and preText track the last visible row checked. Empty values are also
                    // added to exists, but the emptiness test keeps them from counting as
                    // duplicates.
                    pre = val;
                    preText = text;
                    // The same non-empty value may not appear twice among the visible rows checked so far.
                    if (!string.IsNullOrEmpty(pre) && exists.Contains(pre))
                    {
                        BIMHelper.ShowMessage(string.Format("请删除重复输入的【{0}】！", preText));
                        dgv.Focus();
                        return false;
                    }
                    else
                    {
                        exists.Add(pre);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Validation runs in order: name present and valid, template chosen, then each grid
        /// through the required-field, duplicate-value and notes checks. The first failure focuses
        /// the field or selects the grid's tab and stops. Only a successful upload records the
        /// properties and closes with OK; otherwise the form stays open. Any exception is logged
        /// and shown, and the form also stays open.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                string fileName = txtName.Text.Trim();

                if (string.IsNullOrEmpty(fileName))
                {
                    BIMHelper.ShowMessage("文件名称不能为空，请输入文件名称。");
                    txtName.Focus();
                    return;
                }
                else if (!BIMHelper.CheckFileName(fileName))
                {
                    BIMHelper.ShowMessage("文件名称无效，请输入有效的名称。");
                    txtName.Focus();
                    return;
                }

                if (cmbTemplateList.SelectedIndex < 0)
                {
                    BIMHelper.ShowMessage("您没有选择图模，请选择一个图模。");
                    cmbTemplateList.Focus();
                    return;
                }

                List<DataGridView> Grids = GetDataGridViews(tabPropertyGrids);

                foreach (DataGridView dgv in Grids)
                {
                    // 检查构件属性是否填写
                    if (!FrmInsertBlock.CheckPropertysNullable(dgv))
                    {
                        tabPropertyGrids.SelectedTab = dgv.Parent as TabPage;
                        return;
                    }
                    // 检查是否存在相同值的属性
                    if (!FrmInsertBlock.CheckPropertyValues(dgv, m_dsDefaultPropertys, "Code", "Value"))
                    {
                        tabPropertyGrids.SelectedTab = dgv.Parent as TabPage;
                        return;
                    }

                    if (!CheckInsertNotes(dgv))
                    {
                        tabPropertyGrids.SelectedTab = dgv.Parent as TabPage;
                        return;
                    }
                }

                // The duplicate check uses the name with its extension replaced by .dwg. Any
                // answer but Yes cancels the whole operation.
                if (FrmFile.ExistFile(m_cad.CurrentNode, Path.GetFileNameWithoutExtension(fileName) + ".dwg"))
                {
                    DialogResult ret = BIMHelper.ShowQuestion(string.Format("系统发现已存在同名的“{0}”文件，您是否确认要生成重复的文件？\r\n\r\n如果需要替换已有的文件请点击【取消】按钮。",
                        fileName));
                    if (ret != DialogResult.Yes)
                    {
                        return;
                    }
                }

                int newDrawingId = 0;
                bool newCreate = false;
                bool zn = false;
                string message = null;

                // 上传文件
                BIMFile operation = new BIMFile(this.Text);

                DataRowView row = cmbTemplateList.SelectedItem as DataRowView;
                string templateId = row["TemplateId"].ToString();
                string templateFileName = FileService.GetFileName(templateId);
                string extension = Path.GetExtension(templateFileName);
                string savePath = BIMDesignPanel.Instance.GetFilePath(m_cad.CurrentNode);
                FileService.CreateDirectory(savePath);
                string localPath = Path.Combine(BIMHelper.TempDirectory, templateId + extension);
                // The target always ends in .dwg whatever extension was typed; e.g. "A.txt"
                // becomes "A.dwg" in the node's folder.
                string path = Path.Combine(savePath, Path.GetFileNameWithoutExtension(fileName) + ".dwg");
                // Closes any document open at the target path before that file is recreated or
                // overwritten.
                CadUtility.Close(path);
                using (Progress progress = new Progress(operation.DownloadStep, "下载主图模板"))
                {
                    zn = operation.Download(progress, templateId, localPath, ref message);
                }
                if (!zn)
                {
                    BIMHelper.ShowMessage("发生下载主图模板时发生错误：" + message);
                    return;
                }

                // A .dwt template yields a new document based on it, after any existing target
                // file is deleted; any other template is copied over the target and opened. The
                // comparison is ordinal and case-sensitive, so ".DWT" takes the copy branch.
                if (string.Equals(extension, ".dwt"))
                {
                    FileService.DeleteFile(path);
                    m_cad.NewDocument(path, localPath);
                }
                else
                {
                    FileService.CopyFile(localPath, path);
                    m_cad.OpenDocument(path);
                }
                BIMDesignPanel.SetOpenFile(path);

                DataSet dsDwgPropertys, dsTagPropertys;
                // Reads the new file's drawing properties, then writes the form's values into
                // them. The update call sets newCreate, which is not read afterwards.
                m_cad.GetDwgProperty(true, path, out dsDwgPropertys,out dsTagPropertys);
                m_cad.UpdateDwgProperty(path, dsDwgPropertys, m_dsPropertys, true, ref newCreate);

                bool res
                    = operation.UploadDwgFile(path, ref newDrawingId, ref message);
                if (res)
                {
                    Activate();

                    // The properties are stored against the drawing id returned by the upload.
                    DataUtility.AddMainDrawingPropertys(newDrawingId, m_dsPropertys);
                    BIMHelper.ShowMessage(this, "生成主图完成。");
                    DialogResult = DialogResult.OK;
                    Close();
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);

                BIMHelper.ShowMessage("生成主图过程中发生错误，错误信息如下：" + ex.Message);

                return;
            }
        }

        /// <summary>
        /// Hides the form while the filter dialog runs again with isShow true; the finally block
        /// shows the form again even if loading throws.
        /// </summary>
        private void llblTemplate_LinkClicked(object sender, EventArgs e)
        {
            try
            {
                this.Hide();
                LoadTemplates(true);
            }
            finally
            {
                this.Show();
            }
        }

        /// <summary>
        /// Loads templates without the re-query flag. Returns false when the user cancels the
        /// filter dialog, true otherwise.
        /// </summary>
        public bool LoadTemplates()
        {
            return LoadTemplates(false);
        }

        /// <summary>
        /// isShow separates a re-query from the first load. Cancelling the filter returns true on a
        /// re-query, keeping the current templates, and false on a first load. When no filter
        /// properties are found, a message appears only on a re-query, and templates are still
        /// loaded with the previous filter values.
        /// </summary>
        private bool LoadTemplates(bool isShow)
        {
            // 获取筛选属性
            using (FrmFilterMainDrawing dlg = new FrmFilterMainDrawing(m_cad))
            {
                // Before any template has been selected, m_dsPropertys is still null here.
                if (dlg.LoadFilterPropertys(m_dsPropertys))
                {
                    if (dlg.ShowDialog() == DialogResult.OK)
                        m_dsDefaultValue = dlg.GetFilterValues(out m_filterValues);
                    else
                        if (isShow) return true;
                        else return false;
                }
                else
                {
                    if (isShow)
                        BIMHelper.ShowMessage("没有找到用于查询主图的构件属性，无法生成主图。");
                }
            }

            string specName = BIMHelper.GetSpecName(m_cad.CurrentNode);

            // 加载项目主图模板
            DataSet ds = DataUtility.FilterMainDrawingTemplates(m_cad.CatalogID,specName, m_filterValues);
            // The handler is detached while the combo is rebound, so changing DataSource does not
            // trigger rebuilds. It is then called once by hand for the current item and attached
            // again.
            cmbTemplateList.SelectedIndexChanged -= cmbTemplateList_SelectedIndexChanged;
            cmbTemplateList.DataSource = ds.Tables[0].DefaultView;
            cmbTemplateList.DisplayMember = "TemplateName";
            cmbTemplateList.ValueMember = "TemplateId";
            // With an empty template list SelectedItem is null, so the handler returns at once and
            // the previous tabs stay in place.
            cmbTemplateList_SelectedIndexChanged(null, null);
            cmbTemplateList.SelectedIndexChanged += cmbTemplateList_SelectedIndexChanged;

            return true;
        }

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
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
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmCreateMainDrawing));
            this.pnlBottom = new System.Windows.Forms.Panel();
            this.btnCancel = new System.Windows.Forms.Button();
            this.txtName = new System.Windows.Forms.TextBox();
            this.lblName = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.cmbTemplateList = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.pnlTop = new System.Windows.Forms.Panel();
            this.llblTemplate = new System.Windows.Forms.Button();
            this.pnlMain = new System.Windows.Forms.Panel();
            this.tabPropertyGrids = new System.Windows.Forms.TabControl();
            this.pnlBottom.SuspendLayout();
            this.pnlTop.SuspendLayout();
            this.pnlMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlBottom
            // 
            this.pnlBottom.Controls.Add(this.btnCancel);
            this.pnlBottom.Controls.Add(this.txtName);
            this.pnlBottom.Controls.Add(this.lblName);
            this.pnlBottom.Controls.Add(this.btnOK);
            this.pnlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlBottom.ImeMode = System.Windows.Forms.ImeMode.On;
            this.pnlBottom.Location = new System.Drawing.Point(0, 719);
            this.pnlBottom.Margin = new System.Windows.Forms.Padding(4);
            this.pnlBottom.Name = "pnlBottom";
            this.pnlBottom.Size = new System.Drawing.Size(1146, 63);
            this.pnlBottom.TabIndex = 1;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.btnCancel.ImeMode = System.Windows.Forms.ImeMode.On;
            this.btnCancel.Location = new System.Drawing.Point(967, 10);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(4);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(112, 39);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "取消";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // txtName
            // 
            this.txtName.ImeMode = System.Windows.Forms.ImeMode.On;
            this.txtName.Location = new System.Drawing.Point(130, 15);
            this.txtName.Margin = new System.Windows.Forms.Padding(4);
            this.txtName.Name = "txtName";
            this.txtName.Size = new System.Drawing.Size(298, 28);
            this.txtName.TabIndex = 0;
            // 
            // lblName
            // 
            this.lblName.AutoSize = true;
            this.lblName.ImeMode = System.Windows.Forms.ImeMode.On;
            this.lblName.Location = new System.Drawing.Point(30, 20);
            this.lblName.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(98, 18);
            this.lblName.TabIndex = 2;
            this.lblName.Text = "图纸文件名：";
            // 
            // btnOK
            // 
            this.btnOK.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.btnOK.ImeMode = System.Windows.Forms.ImeMode.On;
            this.btnOK.Location = new System.Drawing.Point(794, 10);
            this.btnOK.Margin = new System.Windows.Forms.Padding(4);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(112, 39);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "确定";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // cmbTemplateList
            // 
            this.cmbTemplateList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbTemplateList.FormattingEnabled = true;
            this.cmbTemplateList.ImeMode = System.Windows.Forms.ImeMode.On;
            this.cmbTemplateList.Location = new System.Drawing.Point(130, 18);
            this.cmbTemplateList.Margin = new System.Windows.Forms.Padding(4);
            this.cmbTemplateList.Name = "cmbTemplateList";
            this.cmbTemplateList.Size = new System.Drawing.Size(298, 26);
            this.cmbTemplateList.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.ImeMode = System.Windows.Forms.ImeMode.On;
            this.label2.Location = new System.Drawing.Point(30, 22);
            this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(98, 18);
            this.label2.TabIndex = 4;
            this.label2.Text = "主图模板：";
            // 
            // pnlTop
            // 
            this.pnlTop.Controls.Add(this.llblTemplate);
            this.pnlTop.Controls.Add(this.cmbTemplateList);
            this.pnlTop.Controls.Add(this.label2);
            this.pnlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTop.Location = new System.Drawing.Point(0, 0);
            this.pnlTop.Margin = new System.Windows.Forms.Padding(4);
            this.pnlTop.Name = "pnlTop";
            this.pnlTop.Size = new System.Drawing.Size(1146, 69);
            this.pnlTop.TabIndex = 7;
            // 
            // llblTemplate
            // 
            this.llblTemplate.Location = new System.Drawing.Point(440, 14);
            this.llblTemplate.Margin = new System.Windows.Forms.Padding(4);
            this.llblTemplate.Name = "llblTemplate";
            this.llblTemplate.Size = new System.Drawing.Size(112, 39);
            this.llblTemplate.TabIndex = 2;
            this.llblTemplate.Text = "重新查询";
            this.llblTemplate.UseVisualStyleBackColor = true;
            this.llblTemplate.Click += new System.EventHandler(this.llblTemplate_LinkClicked);
            // 
            // pnlMain
            // 
            this.pnlMain.Controls.Add(this.tabPropertyGrids);
            this.pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlMain.Location = new System.Drawing.Point(0, 69);
            this.pnlMain.Margin = new System.Windows.Forms.Padding(4);
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.Size = new System.Drawing.Size(1146, 650);
            this.pnlMain.TabIndex = 8;
            // 
            // tabPropertyGrids
            // 
            this.tabPropertyGrids.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabPropertyGrids.Location = new System.Drawing.Point(0, 0);
            this.tabPropertyGrids.Margin = new System.Windows.Forms.Padding(4);
            this.tabPropertyGrids.Name = "tabPropertyGrids";
            this.tabPropertyGrids.SelectedIndex = 0;
            this.tabPropertyGrids.Size = new System.Drawing.Size(1146, 650);
            this.tabPropertyGrids.TabIndex = 0;
            // 
            // FrmCreateMainDrawing
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1146, 782);
            this.Controls.Add(this.pnlMain);
            this.Controls.Add(this.pnlTop);
            this.Controls.Add(this.pnlBottom);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(6);
            this.MinimizeBox = false;
            this.Name = "FrmCreateMainDrawing";
            this.Text = "生成选定范围标准层主图";
            this.pnlBottom.ResumeLayout(false);
            this.pnlBottom.PerformLayout();
            this.pnlTop.ResumeLayout(false);
            this.pnlTop.PerformLayout();
            this.pnlMain.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
        private AutoCADKit m_cad = null;
        /// <summary>
        /// The selected template's row, filled by LoadTemplate; its CatalogAppType chooses the
        /// extra row filter for the tabs.
        /// </summary>
        private DataRow m_templateRow = null;
        /// <summary>
        /// The property table shared by all grids; its values are written into the drawing and
        /// saved against the new drawing id.
        /// </summary>
        private DataSet m_dsPropertys = null;

        //the orginal default property values
        private DataSet m_dsDefaultPropertys = null;
        /// <summary>
        /// Default values returned by the filter dialog, applied to each newly selected template's
        /// properties.
        /// </summary>
        private DataSet m_dsDefaultValue = null;
        /// <summary>
        /// The filter string passed to the template query; it is kept across re-queries when no new
        /// filter is chosen.
        /// </summary>
        private string m_filterValues = null;
        private string m_blockInfoPath = null;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel pnlBottom;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        /// <summary>
        /// txtName and cmbTemplateList are public, so code outside the form can read or set them.
        /// </summary>
        public System.Windows.Forms.TextBox txtName;
        private System.Windows.Forms.Label lblName;
        public System.Windows.Forms.ComboBox cmbTemplateList;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Panel pnlTop;
        private System.Windows.Forms.Panel pnlMain;
        private System.Windows.Forms.TabControl tabPropertyGrids;
        private Button llblTemplate;
    }
}
