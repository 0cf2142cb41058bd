/*
 * Runs a dialog that lists the drawings of one CAD file, lets the user tick the ones to split out
 * into separate DWG files, and then splits them. The caller passes the datasets in through the
 * constructor. OnLoad adds a boolean 拆分 column, binds the grid to it, and shows either catalog
 * controls or folder controls. OnShown ticks every row. The split button validates the ticked rows
 * in ParseSplitResult, splits each one with SplitBlock into a path built by CreateDwgDirFileName,
 * and restores the saved view in a finally block. In project mode it then uploads the new files
 * under the node found by BIMGetSplitCatalogNode. m_Catalogs is filled by CreateProjectTab and
 * later read by CheckAndCreateCatalog and BIMGetSplitCatalogNode.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SYNEVAN.FenraDex.CADExt;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 拆分图窗口
    /// </summary>
    public class FrmSplitDrawing : BaseForm
    {
        /// <summary>
        /// Full path of the source drawing. It is the document key for every AutoCADKit call and
        /// its name without extension feeds GetReviseCatalogName.
        /// </summary>
        private string m_FileName;
        /// <summary>
        /// Kit passed in by the caller. Its CurrentNode (the tree selection) decides whether
        /// catalogs are located or created and where uploads go, and CatalogID seeds the revise
        /// catalog list.
        /// </summary>
        private AutoCADKit m_AcadKit;
        /// <summary>
        /// Drawings offered for splitting, read from the first table. Rows are read through the
        /// columns 图纸编号, 布局名, 方案名, 图纸ID, 图纸名称 and 实体ID, and LoadDrawings adds the 拆分 column.
        /// </summary>
        private DataSet m_Drawings;
        /// <summary>
        /// Lookup table searched by 图纸ID in CreateDwgDirFileName to supply the rows that the naming
        /// template is applied to.
        /// </summary>
        private DataSet m_AllDrawings;
        /// <summary>
        /// Catalog list loaded only in revise mode with the project tab shown. It stays null
        /// otherwise, and BIMGetSplitCatalogNode then falls back to the parent of the current node.
        /// </summary>
        private DataSet m_Catalogs;
        /// <summary>
        /// Compared with BIMCommon.REVISE in CreateProjectTab to decide whether the catalog combo
        /// box is shown.
        /// </summary>
        private string m_WinType;

        /// <summary>
        /// 加载事件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            // Both steps below only do work when CadApp.CheckIsLogined(true) passes. Otherwise the
            // grid stays unbound and the option controls keep their designer defaults.
            base.OnLoad(e);
            LoadDrawings();
            CreateProjectTab();
        }
        /// <summary>
        /// 创建完成后
        /// </summary>
        /// <param name="e"></param>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            this.Refresh();
            // The designer leaves this box unchecked, so setting it to true raises CheckedChanged
            // and runs CheckAll, which ticks every row by default once the form is visible.
            m_AllCheckBox.Checked = true;
        }
        /// <summary>
        /// 加载需拆分的图
        /// </summary>
        private void LoadDrawings()
        {
            if (CadApp.CheckIsLogined(true))
            {
                DataTable dataTable = m_Drawings.Tables[0];
                // Sorts in place by the drawing number column before binding, so the grid lists
                // rows in drawing-number order.
                BIMHelper.SortByDrawingNo(dataTable, "图纸编号");

                // The grid's check box column binds to this column through its DataPropertyName.
                // DataColumnCollection.Add throws if a 拆分 column already exists, so a given
                // dataset can go through this step only once.
                m_Drawings.Tables[0].Columns.Add("拆分", typeof(Boolean));
                foreach (DataRow dataRow in m_Drawings.Tables[0].Rows)
                {
                    dataRow["拆分"] = false;
                }
                // Binds to the DefaultView so that ticking a check box writes straight into the
                // rows that GetSelectedRows and CheckAll read.
                m_FileGridView.DataSource = m_Drawings.Tables[0].DefaultView;

                // The handler is attached here rather than in the designer, so double-click
                // zooming only works after a successful login check.
                m_FileGridView.DoubleClick += new EventHandler(OnGridViewDoubleClick);
            }
        }
        /// <summary>
        /// 获取修订菜单名
        /// </summary>
        /// <returns></returns>
        private string GetReviseCatalogName()
        {
            // The name without extension is used for the {2} placeholder or the fallback name. For
            // example, D:\x\Plan.dwg gives Plan.
            string name = Path.GetFileNameWithoutExtension(m_FileName);
            string catalogFormat = BIMConfig.GetBIMValue(BIMConfigConst.ReviseCatalogTextBox);
            if (string.IsNullOrEmpty(catalogFormat))
            {
                // With no configured template the name is the file name plus the 修订图 suffix, e.g.
                // Plan修订图.
                catalogFormat = name + "修订图";
            }
            else
            {
                // Replace is used instead of string.Format, so a template may omit any placeholder
                // and other braces stay literal. {0} is the user name, {1} the six-digit yyMMdd
                // date, and {2} the file name. For example, the template {2}_rev with Plan gives
                // Plan_rev.
                catalogFormat = catalogFormat.Replace("{0}", WebService.s_UserName)
                    .Replace("{1}", DateTime.Now.ToString("yyMMdd"))
                    .Replace("{2}", name);
            }

            return catalogFormat;
        }
        /// <summary>
        /// 创建项目标签
        /// </summary>
        private void CreateProjectTab()
        {
            if (CadApp.CheckIsLogined(true))
            {
                if (BIMHelper.ShowProjectTab)
                {
                    m_ParentPath.Visible = false;
                    m_ParentBrowser.Visible = false;

                    // Revise mode: the combo box lists the generated revise name first, selected
                    // at index 0, followed by the existing catalog names. Its text later becomes
                    // both the target subfolder and the catalog name.
                    if (m_WinType == BIMCommon.REVISE)
                    {
                        m_CatalogName.Visible = true;
                        m_Catalog.Visible = true;

                        string cataname = GetReviseCatalogName();
                        m_Catalogs = DataUtility.GetCatalogList(m_AcadKit.CatalogID);
                        m_Catalog.Items.Add(cataname);
                        m_Catalog.SelectedIndex = 0;

                        if (m_Catalogs != null)
                        {
                            foreach (DataRow dr in m_Catalogs.Tables[0].Rows)
                            {
                                m_Catalog.Items.Add(dr["目录名"]);
                            }
                        }
                    }
                    else
                    {
                        // Project mode without revise: with the combo box hidden its text stays
                        // empty, so isCopy is false and the split files go into the parent node's
                        // directory itself.
                        m_CatalogName.Visible = false;
                        m_Catalog.Visible = false;
                    }
                }
                else
                {
                    // Folder mode: the label is relabelled 目录地址 and the output folder is typed in
                    // or picked with the browse button.
                    m_CatalogName.Visible = true;
                    m_CatalogName.Text = "目录地址";
                    m_ParentPath.Visible = true;
                    m_ParentBrowser.Visible = true;
                }
            }
        }
        /// <summary>
        /// 全选拆分模式
        /// </summary>
        private void CheckAll(object sender, EventArgs e)
        {
            // Handler for CheckedChanged on the select-all box. It copies the box state into every
            // row, overwriting any individual ticks.
            foreach (DataRow dr in m_Drawings.Tables[0].Rows)
            {
                dr["拆分"] = m_AllCheckBox.Checked;
            }
        }
        /// <summary>
        /// 分析拆分结果
        /// </summary>
        /// <returns></returns>
        private bool ParseSplitResult(out List<DataRow> rows)
        {
            rows = null;
            // Commits a check box edit that is still pending in the grid, so the last box clicked
            // before pressing split is counted.
            m_FileGridView.EndEdit();
            rows = GetSelectedRows();
            if (rows.Count == 0)
            {
                BIMHelper.ShowMessage("请选中拆分的模式");
                m_FileGridView.Focus();
                return false;
            }
            // A parent folder is only required in folder mode. In project mode the path comes from
            // the catalog tree.
            if (!BIMHelper.ShowProjectTab)
            {
                if (string.IsNullOrEmpty(m_ParentPath.Text.Trim()))
                {
                    BIMHelper.ShowMessage("请选中父级地址");
                    m_ParentPath.Focus();
                    return false;
                }
            }

            // Keys seen so far. The first repeated key aborts the whole split with a message
            // naming it, before any file is touched.
            List<string> filters = new List<string>();
            foreach (DataRow dr in rows)
            {
                string drawingNo = dr["图纸编号"].ToString();
                string spaceName = dr["布局名"].ToString();
                long drawingID = Convert.ToInt64(dr["图纸ID"]);
                string drawingName = dr["图纸名称"].ToString();
                // With this setting off, the key is the output file name itself, so two rows that
                // would write the same file are caught. Rows with no drawing number both yield a
                // null key, so two of them also count as a repeat.
                if (!BIMConfig.CreateDwgDirCheckRepetition)
                {
                    string fileName = CreateDwgDirFileName(spaceName, drawingNo, drawingID, drawingName);
                    if (filters.Contains(fileName))
                    {
                        BIMHelper.ShowMessage("【" + fileName + "】在待拆分图里存在其他拆分图，可能会导致拆分出问题，请处理后再拆分");
                        return false;
                    }
                    filters.Add(fileName);
                    continue;
                }


                // Mode 0 keys on layout plus drawing number, so A1 and S-01 give A1S-01 and the
                // same number may appear on different layouts. Any other mode keys on the number
                // alone.
                if (BIMConfig.DrawingNoRepeatMode == 0)
                {
                    string nn = string.Format("{0}{1}",spaceName,drawingNo);
                    if (filters.Contains(nn))
                    {
                        BIMHelper.ShowMessage("【" + nn + "】在待拆分图里存在其他拆分图，可能会导致拆分出问题，请处理后再拆分");
                        return false;
                    }
                    filters.Add(nn);
                }
                else
                {
                    string nn = drawingNo.ToString();
                    if (filters.Contains(nn))
                    {
                        BIMHelper.ShowMessage("【" + nn + "】在待拆分图里存在其他拆分图，可能会导致拆分出问题，请处理后再拆分");
                        return false;
                    }
                    filters.Add(nn);
                }
            }
            return true;
        }
        /// <summary>
        /// 是新建子图拆分按钮时
        /// </summary>
        private void OnCreateChildNo(object sender, EventArgs e)
        {
            if (CadApp.CheckIsLogined(true))
            {
                try
                {
                    List<DataRow> rows = null;
                    // Stops with nothing changed when validation fails. ParseSplitResult has
                    // already shown the reason.
                    bool flag = ParseSplitResult(out rows);
                    if (!flag)
                    {
                        return;
                    }
                    int catalogID = 0;
                    // A catalog is located or created only when a tree node is selected. Otherwise
                    // catalogID stays 0.
                    if (m_AcadKit.CurrentNode != null)
                    {
                        flag = CheckAndCreateCatalog(out catalogID);
                        if (!flag)
                        {
                            return;
                        }
                    }
                    long files = 0, blockid = 0;
                    string filePath = null;
                    string reserve1 = null, reserve2 = null, spaceName = null;
                    bool isopen;

                    isopen = m_AcadKit.IsDocumentOpen(m_FileName);
                    if (!isopen)
                    {
                        BIMHelper.ShowMessage(string.Format("图【{0}】处于打开状态， 请先关闭再进行拆分", Path.GetFileName(m_FileName)));
                        return;
                    }

                    TreeNode parentNode = null;
                    string path = null;

                    // In project mode the target is the directory of the selected node's parent,
                    // plus the combo text as a subfolder when it is not empty. For example,
                    // D:\Proj\Arch with Plan修订图 gives D:\Proj\Arch\Plan修订图.
                    if (BIMHelper.ShowProjectTab)
                    {
                        string catalogName = m_Catalog.Text.Trim();

                        if (m_AcadKit.CurrentNode == null)
                        {
                            BIMHelper.ShowMessage("请先选择目录节点");
                            return;
                        }

                        // 父目录路径
                        parentNode = m_AcadKit.CurrentNode.Parent;
                        BIMDesignPanel.DesignNodeTag designNodeTag = m_AcadKit.CurrentNode.Tag as BIMDesignPanel.DesignNodeTag;
                        path = BIMDesignPanel.Instance.GetDirectoryPath(parentNode);
                        path = string.IsNullOrEmpty(catalogName) ? path : Path.Combine(path, catalogName);
                    }
                    else
                    {
                        // Folder mode writes straight into the path the user entered.
                        path = m_ParentPath.Text.Trim();
                    }

                    // The target directory is ensured before any split file is written into it.
                    BIMHelper.CreateDirectory(path);

                    // confirmReplace 表示 覆盖原来的图纸
                    DialogResult confirmReplace = DialogResult.No;

                    // 先保存一下
                    CadUtility.Save(m_FileName);

                    // Maps each output path to its row, and is filled only after SplitBlock
                    // returns. The upload phase walks it, so rows that were skipped or failed are
                    // never uploaded. Add throws on a repeated path, and that is handled by the
                    // per-row catch.
                    Dictionary<string, DataRow> dict = new Dictionary<string, DataRow>();
                    string msgTitle = string.Format("{0}-拆分子图写入图册", this.Text);
                    // The view saved before the loop is restored in the finally block below even
                    // if the loop throws.
                    BIMSession session = BIMSession.Create();

                    // 写入图册
                    bool isReplace = m_TrustCheckBox.Checked;
                    // True only in revise project mode with a non-empty combo box. It is passed to
                    // SplitBlock for every row.
                    bool isCopy = m_Catalog.Visible && !string.IsNullOrEmpty(m_Catalog.Text);
                    try
                    {
                        using (Progress progress = new Progress(rows.Count, msgTitle))
                        {
                            Log.Write2("开始保存视图");
                            session.SaveCurrentView(m_FileName);

                            foreach (DataRow dtRow in rows)
                            {
                                try
                                {
                                    // The progress bar was sized to the selected row count and is
                                    // advanced once per row, including skipped rows.
                                    progress.Next();

                                    files = Convert.ToInt64(dtRow["图纸ID"]);
                                    reserve1 = dtRow["图纸编号"].ToString();
                                    reserve2 = dtRow["布局名"].ToString();
                                    spaceName = dtRow["方案名"].ToString();
                                    string drawingName = dtRow["图纸名称"].ToString();

                                    // Rows without a drawing number are skipped, since
                                    // CreateDwgDirFileName returns null for them.
                                    if (string.IsNullOrEmpty(reserve1))
                                    {
                                        continue;
                                    }

                                    //规则2020-02-26：按规则重命名--序号、图号、图名
                                    filePath = Path.Combine(path, CreateDwgDirFileName(spaceName, reserve1, files, drawingName));

                                    Log.Write2("开始拆图");
                                    // Switches the source drawing to the row's layout (布局名) before
                                    // that row's block is split.
                                    m_AcadKit.SetCurrentSpace(m_FileName, reserve2);
                                    // 如果文件已经存在
                                    if (File.Exists(filePath))
                                    {
                                        // A target equal to the source file cannot be written, so
                                        // that row is skipped after telling the user.
                                        if (filePath.Equals(m_FileName, StringComparison.OrdinalIgnoreCase))
                                        {
                                            // 如果拆分图和父图是一样
                                            progress.Hide();
                                            BIMHelper.ShowQuestion(string.Format("拆分后的文件图纸名和父图一样，无法拆分", new object[] { }));
                                            continue;
                                        }

                                        // When trust is off, the user confirms each overwrite, and
                                        // an open target is closed first so it can be replaced.
                                        // When trust is on, existing files are overwritten with no
                                        // prompt and no close.
                                        if (!isReplace)
                                        {
                                            progress.Hide();
                                            // Brings this form back to the front after the
                                            // progress window is hidden, so the question is not
                                            // shown behind other windows.
                                            Activate();
                                            confirmReplace = BIMHelper.ShowQuestion(this, string.Format("{0}已经存在是否要替换？", Path.GetFileName(filePath)));
                                            if (confirmReplace != DialogResult.Yes)
                                            {
                                                continue;
                                            }

                                            isopen = m_AcadKit.IsDocumentOpen(filePath);
                                            if (isopen)
                                            {
                                                m_AcadKit.Close(filePath);
                                            }
                                        }
                                    }
                                    
                                    // 开始拆图
                                    Log.Write2("开始拆图");
                                    blockid = BIMHelper.GetBlockID(dtRow);
                                    Log.Write2("完成拆图");
                                    // Writes the row's block into filePath. The path is recorded
                                    // in dict only after this returns.
                                    m_AcadKit.SplitBlock(m_FileName, blockid, reserve2, filePath, isCopy, dtRow);
                                    dict.Add(filePath, dtRow);
                                }
                                catch (Exception ex)
                                {
                                    // A failure affects only this row. The user chooses to
                                    // continue or stop, and even on stop the files already split
                                    // remain in dict and are still uploaded.
                                    progress.Hide();
                                    Log.Write(ex);
                                    confirmReplace = BIMHelper.ShowQuestion(string.Format("图【{0}】拆分的过程中出现问题：{1},是否继续拆分后续图", Path.GetFileName(filePath), ex.Message));
                                    if (confirmReplace != DialogResult.Yes)
                                    {
                                        break;
                                    }
                                }
                            }
                        }

                    }
                    finally
                    {
                        // Runs whether the loop finished, broke off or threw.
                        session.RestoreCurrentView(m_FileName);
                    }
                    // Only project mode has the second phase, which writes each split file into
                    // the catalog tree.
                    if (BIMHelper.ShowProjectTab)
                    {
                        //把拆分出来的图写入目录中
                        string error = null;
                        BIMFile bimFile = new BIMFile(this.Text);
                        using (Progress progress = new Progress(dict.Count, "写入拆分子图"))
                        {
                            string fileName = null;
                            // Resolved once before the loop. The node is selected in its tree
                            // before each upload, and a null node leaves the selection unchanged.
                            TreeNode catalogNode = BIMGetSplitCatalogNode(catalogID);
                            foreach (var kv in dict)
                            {
                                progress.Next();
                                if (catalogNode != null)
                                {
                                    catalogNode.TreeView.SelectedNode = catalogNode;
                                }

                                // The layout name is passed to the upload as the file's name.
                                fileName = kv.Value["布局名"].ToString();
                                // On failure the error text is rewritten to include the file name,
                                // and the user may stop the remaining uploads.
                                flag = bimFile.UploadDwgFile(kv.Key, fileName, ref error);
                                if (!flag)
                                {
                                    progress.Hide();
                                    Activate();
                                    error = string.Format("【{0}】写入目录失败,原因：{1}", Path.GetFileName(kv.Key), error);
                                    confirmReplace = BIMHelper.ShowQuestion(error);
                                    if (confirmReplace != DialogResult.Yes)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                        // The dialog closes with OK and the parent node is refreshed only when
                        // error is empty after the loop. Otherwise the error is shown and the form
                        // stays open.
                        if (string.IsNullOrEmpty(error))
                        {
                            BIMDesignPanel.Instance.ReflashNode(parentNode);
                            this.DialogResult = DialogResult.OK;
                            this.Close();
                        }
                        else
                        {
                            BIMHelper.ShowMessage(error);
                        }
                    }
                    else
                    {
                        // Folder mode has nothing to upload, so the form closes as soon as
                        // splitting ends.
                        this.DialogResult = DialogResult.OK;
                        this.Close();
                    }
                }
                catch (Exception ex)
                {
                    // Any error outside the per-row handling is logged and shown, and the dialog
                    // stays open.
                    Log.Write(ex);
                    BIMHelper.ShowMessage(this.Text + ",出现错误：" + ex.Message);
                }
            }
        }
        /// <summary>
        /// 获取拆分目录节点
        /// </summary>
        /// <param name="catalogID"></param>
        /// <returns></returns>
        private TreeNode BIMGetSplitCatalogNode(int catalogID)
        {
            string catalogName = m_Catalog.Text;
            TreeNode catalogNode = null;
            // Returns null when no tree node is selected.
            if (m_AcadKit.CurrentNode != null)
            {
                // When no catalog list was loaded or the combo box is empty, the files belong to
                // the parent of the current node.
                if (m_Catalogs == null || string.IsNullOrEmpty(catalogName))
                {
                    catalogNode = m_AcadKit.CurrentNode.Parent;
                }
                else
                {
                    int currentID = 0;
                    TreeNode pNode = m_AcadKit.CurrentNode.Parent;
                    // Searches the parent's children for the node whose catalog ID equals the one
                    // from CheckAndCreateCatalog. For example, with catalogID 42 it returns the
                    // child whose GetCatalogID() is 42, or null if there is none.
                    foreach (TreeNode node in pNode.Nodes)
                    {
                        var tag = node.Tag as BIMDesignPanel.DesignNodeTag;
                        // Children whose tag carries no catalog row are skipped.
                        if (tag.CatalogDataRow != null)
                        {
                            currentID = tag.GetCatalogID();
                            if (currentID == catalogID)
                            {
                                catalogNode = node;
                                break;
                            }
                        }
                    }
                }
            }
            return catalogNode;
        }
        /// <summary>
        /// 取消拆分按钮
        /// </summary>
        private void OnCancel(object sender, EventArgs e)
        {
            // Closes with Cancel, so nothing is split or written.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
        /// <summary>
        /// 拆分出的图文件名
        /// </summary>
        /// <param name="spaceName">方案名</param>
        /// <param name="drawingNO">图纸编号</param>
        /// <param name="drawingID">图纸ID</param>
        /// <returns></returns>
        private string CreateDwgDirFileName(string spaceName, string drawingNO, long drawingID, string drawingName)
        {
            // An empty drawing number yields null. Both callers rely on this: one skips the row
            // and the other uses null as a key.
            if (string.IsNullOrEmpty(drawingNO))
            {
                return null;
            }

            string value = BIMConfig.GetBIMValue(BIMConfigConst.NameDwgDirTextBox);

            string fName = null;
            // drawingID is numeric, so the filter needs no quoting, as in 图纸ID=7.
            DataRow[] rows = m_AllDrawings.Tables[0].Select(string.Format("图纸ID={0}", drawingID));

            if (rows.Length > 0)
            {
                // With a configured template the name comes from BIMHelper.CreateFileName over the
                // matching rows. Without one it is the drawing number plus .dwg, so S-01 gives
                // S-01.dwg.
                if (!string.IsNullOrEmpty(value))
                {
                    fName = BIMHelper.CreateFileName(value, rows, spaceName, drawingNO);
                }
                else
                {
                    fName = drawingNO + ".dwg";
                }
            }

            // When no row matched the ID or the template produced nothing, the name falls back to
            // layout plus number, so A1 and S-01 give A1S-01.
            if (string.IsNullOrEmpty(fName))
            {
                fName = spaceName + drawingNO;
            }

            fName = BIMHelper.ResetFileName(fName);
            // After ResetFileName the .dwg suffix is appended unless it is already present, in any
            // letter case.
            fName = fName.ToLower().EndsWith(".dwg") ? fName : fName + ".dwg";

            return fName;
        }
        /// <summary>
        /// 检查修订目录
        /// </summary>
        /// <returns></returns>
        private bool CheckAndCreateCatalog(out int catalogID)
        {
            catalogID = 0;
            string catalogName = m_Catalog.Text;
            // The caller checks that CurrentNode is not null before calling this. The combo text
            // is the catalog to find or create under the parent node, using the list loaded in
            // CreateProjectTab.
            return BIMHelper.CheckAndCreateCatalog(m_Catalogs, m_AcadKit.CurrentNode.Parent, catalogName, 1, out catalogID);
        }
        /// <summary>
        /// 获取已经选择需拆分的图
        /// </summary>
        /// <returns></returns>
        private List<DataRow> GetSelectedRows()
        {
            List<DataRow> rows = new List<DataRow>();
            foreach (DataRow dr in m_Drawings.Tables[0].Rows)
            {
                // Every row was set to false in LoadDrawings, so the value is never DBNull here.
                bool slected = Convert.ToBoolean(dr["拆分"]);
                if (slected)
                {
                    rows.Add(dr);
                }
            }
            return rows;
        }
        /// <summary>
        /// 选择父目录按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnParentBrowseClick(object sender, EventArgs e)
        {
            using (var dialog = new FolderBrowserDialog())
            {
                dialog.Description = "请选择父目录地址";
                // The dialog opens at the current path, and the text box changes only when the
                // user confirms with OK.
                dialog.SelectedPath = m_ParentPath.Text;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    m_ParentPath.Text = dialog.SelectedPath;
                }
            }
        }
        /// <summary>
        /// 双击时定位到CAD窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnGridViewDoubleClick(object sender, EventArgs e)
        {
            if (m_FileGridView.SelectedRows.Count > 0)
            {
                try
                {
                    // Uses the first selected row's entity ID to zoom the source drawing to that
                    // object, after cancelling any command in progress on it.
                    DataRowView drv = m_FileGridView.SelectedRows[0].DataBoundItem as DataRowView;
                    long objectID = Convert.ToInt64(drv["实体ID"]);
                    m_AcadKit.Cancel(m_FileName);
                    m_AcadKit.ZoomObject(m_FileName, objectID);
                }
                catch
                {
                    //不处理错误
                }
            }
        }
        #region 窗口设计器生成的代码

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Windows Form Designer generated code

        public FrmSplitDrawing(AutoCADKit kit, string fileName, DataSet drawings, DataSet allDrawings)
        {
            // Controls are built first. The passed data is only stored here and is loaded into
            // them in OnLoad.
            InitializeComponent();
            m_AcadKit = kit;
            m_FileName = fileName;
            m_Drawings = drawings;
            m_AllDrawings = allDrawings;
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmSplitDrawing));
            this.m_PanelBottom = new System.Windows.Forms.Panel();
            this.m_Renew = new System.Windows.Forms.Button();
            this.m_Split = new System.Windows.Forms.Button();
            this.m_PanelClient = new System.Windows.Forms.Panel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.m_FileGridView = new System.Windows.Forms.DataGridView();
            this.m_SplitMode = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.m_DrawingNo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.m_SpaceName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.m_DrawingName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.m_OptionsPanel = new System.Windows.Forms.Panel();
            this.m_ParentBrowser = new System.Windows.Forms.Button();
            this.m_TrustCheckBox = new System.Windows.Forms.CheckBox();
            this.m_SplitAllCheckBox = new System.Windows.Forms.CheckBox();
            this.m_AllCheckBox = new System.Windows.Forms.CheckBox();
            this.m_Catalog = new System.Windows.Forms.ComboBox();
            this.m_ParentPath = new System.Windows.Forms.TextBox();
            this.m_CatalogName = new System.Windows.Forms.Label();
            this.m_PanelBottom.SuspendLayout();
            this.m_PanelClient.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_FileGridView)).BeginInit();
            this.m_OptionsPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_PanelBottom
            // 
            this.m_PanelBottom.Controls.Add(this.m_Renew);
            this.m_PanelBottom.Controls.Add(this.m_Split);
            this.m_PanelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.m_PanelBottom.ImeMode = System.Windows.Forms.ImeMode.On;
            this.m_PanelBottom.Location = new System.Drawing.Point(0, 474);
            this.m_PanelBottom.Margin = new System.Windows.Forms.Padding(4);
            this.m_PanelBottom.Name = "m_PanelBottom";
            this.m_PanelBottom.Size = new System.Drawing.Size(766, 70);
            this.m_PanelBottom.TabIndex = 0;
            // 
            // m_Renew
            // 
            this.m_Renew.ImeMode = System.Windows.Forms.ImeMode.On;
            this.m_Renew.Location = new System.Drawing.Point(430, 18);
            this.m_Renew.Margin = new System.Windows.Forms.Padding(4);
            this.m_Renew.Name = "m_Renew";
            this.m_Renew.Size = new System.Drawing.Size(112, 39);
            this.m_Renew.TabIndex = 1;
            this.m_Renew.Text = "取消拆分";
            this.m_Renew.UseVisualStyleBackColor = true;
            this.m_Renew.Click += new System.EventHandler(this.OnCancel);
            // 
            // m_Split
            // 
            this.m_Split.ImeMode = System.Windows.Forms.ImeMode.On;
            this.m_Split.Location = new System.Drawing.Point(228, 18);
            this.m_Split.Margin = new System.Windows.Forms.Padding(4);
            this.m_Split.Name = "m_Split";
            this.m_Split.Size = new System.Drawing.Size(112, 39);
            this.m_Split.TabIndex = 0;
            this.m_Split.Text = "拆分";
            this.m_Split.UseVisualStyleBackColor = true;
            this.m_Split.Click += new System.EventHandler(this.OnCreateChildNo);
            // 
            // m_PanelClient
            // 
            this.m_PanelClient.Controls.Add(this.groupBox1);
            this.m_PanelClient.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_PanelClient.ImeMode = System.Windows.Forms.ImeMode.On;
            this.m_PanelClient.Location = new System.Drawing.Point(0, 4);
            this.m_PanelClient.Margin = new System.Windows.Forms.Padding(4);
            this.m_PanelClient.Name = "m_PanelClient";
            this.m_PanelClient.Size = new System.Drawing.Size(766, 470);
            this.m_PanelClient.TabIndex = 1;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.m_FileGridView);
            this.groupBox1.Controls.Add(this.m_OptionsPanel);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(4);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(4);
            this.groupBox1.Size = new System.Drawing.Size(766, 470);
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "请选择拆分方式";
            // 
            // m_FileGridView
            // 
            this.m_FileGridView.AllowUserToAddRows = false;
            this.m_FileGridView.AllowUserToDeleteRows = false;
            this.m_FileGridView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.m_FileGridView.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.m_FileGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.m_FileGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.m_SplitMode,
            this.m_DrawingNo,
            this.m_SpaceName,
            this.m_DrawingName});
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.m_FileGridView.DefaultCellStyle = dataGridViewCellStyle2;
            this.m_FileGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_FileGridView.EnableHeadersVisualStyles = false;
            this.m_FileGridView.Location = new System.Drawing.Point(4, 25);
            this.m_FileGridView.Margin = new System.Windows.Forms.Padding(4);
            this.m_FileGridView.Name = "m_FileGridView";
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.m_FileGridView.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.m_FileGridView.RowHeadersVisible = false;
            this.m_FileGridView.RowHeadersWidth = 20;
            this.m_FileGridView.RowTemplate.Height = 23;
            this.m_FileGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.m_FileGridView.Size = new System.Drawing.Size(758, 381);
            this.m_FileGridView.TabIndex = 4;
            // 
            // m_SplitMode
            // 
            this.m_SplitMode.DataPropertyName = "拆分";
            this.m_SplitMode.Frozen = true;
            this.m_SplitMode.HeaderText = "选择";
            this.m_SplitMode.MinimumWidth = 8;
            this.m_SplitMode.Name = "m_SplitMode";
            this.m_SplitMode.Width = 50;
            // 
            // m_DrawingNo
            // 
            this.m_DrawingNo.DataPropertyName = "图纸编号";
            this.m_DrawingNo.HeaderText = "图纸编号";
            this.m_DrawingNo.MinimumWidth = 8;
            this.m_DrawingNo.Name = "m_DrawingNo";
            this.m_DrawingNo.ReadOnly = true;
            this.m_DrawingNo.Width = 150;
            // 
            // m_SpaceName
            // 
            this.m_SpaceName.DataPropertyName = "方案名";
            this.m_SpaceName.HeaderText = "方案名";
            this.m_SpaceName.MinimumWidth = 8;
            this.m_SpaceName.Name = "m_SpaceName";
            this.m_SpaceName.ReadOnly = true;
            this.m_SpaceName.Width = 150;
            // 
            // m_DrawingName
            // 
            this.m_DrawingName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.m_DrawingName.DataPropertyName = "图纸名称";
            this.m_DrawingName.HeaderText = "图纸名称";
            this.m_DrawingName.MinimumWidth = 8;
            this.m_DrawingName.Name = "m_DrawingName";
            this.m_DrawingName.ReadOnly = true;
            // 
            // m_OptionsPanel
            // 
            this.m_OptionsPanel.Controls.Add(this.m_ParentBrowser);
            this.m_OptionsPanel.Controls.Add(this.m_TrustCheckBox);
            this.m_OptionsPanel.Controls.Add(this.m_SplitAllCheckBox);
            this.m_OptionsPanel.Controls.Add(this.m_AllCheckBox);
            this.m_OptionsPanel.Controls.Add(this.m_Catalog);
            this.m_OptionsPanel.Controls.Add(this.m_ParentPath);
            this.m_OptionsPanel.Controls.Add(this.m_CatalogName);
            this.m_OptionsPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.m_OptionsPanel.ImeMode = System.Windows.Forms.ImeMode.On;
            this.m_OptionsPanel.Location = new System.Drawing.Point(4, 406);
            this.m_OptionsPanel.Margin = new System.Windows.Forms.Padding(4);
            this.m_OptionsPanel.Name = "m_OptionsPanel";
            this.m_OptionsPanel.Size = new System.Drawing.Size(758, 60);
            this.m_OptionsPanel.TabIndex = 1;
            // 
            // m_ParentBrowser
            // 
            this.m_ParentBrowser.Location = new System.Drawing.Point(696, 12);
            this.m_ParentBrowser.Margin = new System.Windows.Forms.Padding(4);
            this.m_ParentBrowser.Name = "m_ParentBrowser";
            this.m_ParentBrowser.Size = new System.Drawing.Size(60, 34);
            this.m_ParentBrowser.TabIndex = 4;
            this.m_ParentBrowser.Text = "...";
            this.m_ParentBrowser.UseVisualStyleBackColor = true;
            this.m_ParentBrowser.Visible = false;
            this.m_ParentBrowser.Click += new System.EventHandler(this.OnParentBrowseClick);
            // 
            // m_TrustCheckBox
            // 
            this.m_TrustCheckBox.AutoSize = true;
            this.m_TrustCheckBox.ImeMode = System.Windows.Forms.ImeMode.On;
            this.m_TrustCheckBox.Location = new System.Drawing.Point(201, 18);
            this.m_TrustCheckBox.Margin = new System.Windows.Forms.Padding(4);
            this.m_TrustCheckBox.Name = "m_TrustCheckBox";
            this.m_TrustCheckBox.Size = new System.Drawing.Size(142, 22);
            this.m_TrustCheckBox.TabIndex = 3;
            this.m_TrustCheckBox.Text = "信任拆分默认值";
            this.m_TrustCheckBox.UseVisualStyleBackColor = true;
            // 
            // m_SplitAllCheckBox
            // 
            this.m_SplitAllCheckBox.AutoSize = true;
            this.m_SplitAllCheckBox.Checked = true;
            this.m_SplitAllCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_SplitAllCheckBox.ImeMode = System.Windows.Forms.ImeMode.On;
            this.m_SplitAllCheckBox.Location = new System.Drawing.Point(93, 18);
            this.m_SplitAllCheckBox.Margin = new System.Windows.Forms.Padding(4);
            this.m_SplitAllCheckBox.Name = "m_SplitAllCheckBox";
            this.m_SplitAllCheckBox.Size = new System.Drawing.Size(106, 22);
            this.m_SplitAllCheckBox.TabIndex = 2;
            this.m_SplitAllCheckBox.Text = "全部拆分";
            this.m_SplitAllCheckBox.UseVisualStyleBackColor = true;
            // 
            // m_AllCheckBox
            // 
            this.m_AllCheckBox.AutoSize = true;
            this.m_AllCheckBox.ImeMode = System.Windows.Forms.ImeMode.On;
            this.m_AllCheckBox.Location = new System.Drawing.Point(21, 18);
            this.m_AllCheckBox.Margin = new System.Windows.Forms.Padding(4);
            this.m_AllCheckBox.Name = "m_AllCheckBox";
            this.m_AllCheckBox.Size = new System.Drawing.Size(70, 22);
            this.m_AllCheckBox.TabIndex = 2;
            this.m_AllCheckBox.Text = "全选";
            this.m_AllCheckBox.UseVisualStyleBackColor = true;
            this.m_AllCheckBox.CheckedChanged += new System.EventHandler(this.CheckAll);
            // 
            // m_Catalog
            // 
            this.m_Catalog.ImeMode = System.Windows.Forms.ImeMode.On;
            this.m_Catalog.Location = new System.Drawing.Point(442, 14);
            this.m_Catalog.Margin = new System.Windows.Forms.Padding(4);
            this.m_Catalog.Name = "m_Catalog";
            this.m_Catalog.Size = new System.Drawing.Size(250, 26);
            this.m_Catalog.TabIndex = 1;
            this.m_Catalog.Visible = false;
            // 
            // m_ParentPath
            // 
            this.m_ParentPath.Location = new System.Drawing.Point(442, 14);
            this.m_ParentPath.Margin = new System.Windows.Forms.Padding(4);
            this.m_ParentPath.Name = "m_ParentPath";
            this.m_ParentPath.Size = new System.Drawing.Size(250, 28);
            this.m_ParentPath.TabIndex = 5;
            // 
            // m_CatalogName
            // 
            this.m_CatalogName.AutoSize = true;
            this.m_CatalogName.ImeMode = System.Windows.Forms.ImeMode.On;
            this.m_CatalogName.Location = new System.Drawing.Point(345, 20);
            this.m_CatalogName.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.m_CatalogName.Name = "m_CatalogName";
            this.m_CatalogName.Size = new System.Drawing.Size(98, 18);
            this.m_CatalogName.TabIndex = 0;
            this.m_CatalogName.Text = "目录选择：";
            this.m_CatalogName.Visible = false;
            // 
            // FrmSplitDrawing
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(766, 544);
            this.Controls.Add(this.m_PanelClient);
            this.Controls.Add(this.m_PanelBottom);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.ImeMode = System.Windows.Forms.ImeMode.On;
            this.Margin = new System.Windows.Forms.Padding(6);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmSplitDrawing";
            this.Padding = new System.Windows.Forms.Padding(0, 4, 0, 0);
            this.Text = "FrmSetupDrawing";
            this.m_PanelBottom.ResumeLayout(false);
            this.m_PanelClient.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_FileGridView)).EndInit();
            this.m_OptionsPanel.ResumeLayout(false);
            this.m_OptionsPanel.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
        #endregion
        #region Windows Form Designer generated fields

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel m_PanelClient;
        private System.Windows.Forms.Panel m_PanelBottom;
        private System.Windows.Forms.Button m_Renew;
        private System.Windows.Forms.Button m_Split;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Panel m_OptionsPanel;
        /// <summary>
        /// Read as isReplace in OnCreateChildNo. When checked, existing target files are
        /// overwritten with no prompt.
        /// </summary>
        private System.Windows.Forms.CheckBox m_TrustCheckBox;
        /// <summary>
        /// Bound to the 拆分 column, so ticking a cell marks that row for splitting.
        /// </summary>
        private System.Windows.Forms.DataGridViewCheckBoxColumn m_SplitMode;
        private System.Windows.Forms.CheckBox m_SplitAllCheckBox;
        /// <summary>
        /// Its CheckedChanged event runs CheckAll.
        /// </summary>
        private System.Windows.Forms.CheckBox m_AllCheckBox;
        /// <summary>
        /// Its text is the revise catalog and subfolder name, and it is only made visible in revise
        /// project mode.
        /// </summary>
        private System.Windows.Forms.ComboBox m_Catalog;
        private System.Windows.Forms.Label m_CatalogName;
        private System.Windows.Forms.Button m_ParentBrowser;
        /// <summary>
        /// Output folder in folder mode. ParseSplitResult requires it to be filled.
        /// </summary>
        private System.Windows.Forms.TextBox m_ParentPath;
        private System.Windows.Forms.DataGridView m_FileGridView;
        private System.Windows.Forms.DataGridViewTextBoxColumn m_DrawingNo;
        private System.Windows.Forms.DataGridViewTextBoxColumn m_SpaceName;
        private System.Windows.Forms.DataGridViewTextBoxColumn m_DrawingName;
        #endregion
    }
}
