/*
 * Drives the extraction of a component drawing from an open source drawing. The user picks a name,
 * a target folder option, a layer mode and optional rectangular ranges. On confirm, the source is
 * copied to the target path. Entities inside the ranges and, in layer mode, unchecked or hidden
 * layers are then deleted from the copy, its xrefs are kept or removed, and it is uploaded.
 * Finally the new file is either recorded as a sub-file of the source or inserted back into the
 * source as an external reference. The scanned layer DataSet in _layers, the picked ranges in
 * ldenExtentses and the DataView row filter are shared by the grid handlers and the confirm path.
 * The constructor must set the kit and source path before Init runs, because the target folder and
 * the name list both depend on them.
 */
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using System.Collections.Generic;
using System.Data;
using System;
using System.Linq;
using SYNEVAN.FenraDex;
using SYNEVAN.FenraDex.CADExt;
using System.IO;
using System.Text;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 创建文件组件窗体集合
    /// </summary>
    public class FrmCreateComponent : BaseForm
    {
        /// <summary>
        /// While false, ScanLayers and btn_Rest_Click return without doing anything.
        /// </summary>
        private bool _isCadReady;
        /// <summary>
        /// Path of the source drawing, set once by the constructor. It is the copy source, the
        /// drawing scanned and picked from, and the file whose extension every component name
        /// takes.
        /// </summary>
        private string _oldFilePath;
        /// <summary>
        /// CAD bridge passed to the constructor. It supplies FileID and CurrentNode and performs
        /// every open, close, zoom, entity and layer operation on the drawings.
        /// </summary>
        private AutoCADKit _autoCADKit;
        /// <summary>
        /// Layer DataSet shown in the grid, with an added boolean "RowIndex" column that serves as
        /// the check flag. It stays null until ShowLayers receives a set, and until then the layer
        /// getters return empty lists.
        /// </summary>
        private DataSet _layers;
        internal const string c_lingjiantu = "零件图";
        /// <summary>
        /// Ranges picked in the drawing, kept in the same order as the lines in lstBox_RangeFilter.
        /// Null when none were picked or after they are cleared. CreateCompExecute deletes the
        /// entities inside them from the copy.
        /// </summary>
        private List<DwgExtents> ldenExtentses;
        private const string SETTING_FOLDER_TYPE = "LingJianTu_FolderType";
        /// <summary>
        /// Last RowFilter expression built by FilterLayers. An empty string means no filter.
        /// </summary>
        private string _layerFilter;

        /// <summary>
        /// Read by CreateCompExecute after a successful upload, to choose between inserting the
        /// component back into the source and recording it as a sub-file.
        /// </summary>
        public bool IsReverseInsert
        {
            get
            {
                // The option counts only while the checkbox is visible, enabled and checked.
                return chk_ReverseInsert.Visible && chk_ReverseInsert.Enabled && chk_ReverseInsert.Checked;
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            #region 窗体初始化
            // 添加按范围过滤项
            cbox_RangeFilter.Items.Clear();
            // The order of these items matters. GetCreateCompDir treats index 0 and index 1
            // specially and any other index as the folder-picker option. Cbox_RangeFilter_Changed
            // opens the picker only for the last index.
            cbox_RangeFilter.Items.Add("高亮图层盒子中的图形");
            cbox_RangeFilter.Items.Add("保留图层盒子内的构件");
            cbox_RangeFilter.Items.Add("删除图层盒子内的构件(慎用)");

            // 按范围过滤，事件
            cbox_SaveFilePath.TextChanged += Cbox_SaveFilePath_Changed;
            // Both handlers are attached before LoadFolderTypeSetting sets SelectedIndex, so
            // restoring the saved index raises Cbox_RangeFilter_Changed once during construction.
            // If the saved index is the last option, the folder picker opens before the form is
            // shown.
            cbox_RangeFilter.SelectedIndexChanged += Cbox_RangeFilter_Changed;

            // Must run before CreateCompList_Init, because the component folder used for the name
            // list comes from the selected option.
            LoadFolderTypeSetting();
            // 填充构件文件名
            CreateCompList_Init();
            uC_ChooseOptions1.Init(3);
            // Default layer mode is checked at design time, so the handler is run once here to
            // scan layers on opening.
            Rb_LayersFilterInSpec_CheckedChanged(Rb_LayersFilterInSpec, EventArgs.Empty);
            #endregion
        }

        /// <summary>
        /// 按范围过滤 列表选中项
        /// </summary>
        private void LoadFolderTypeSetting()
        {
            // With no saved setting, the index stays 0.
            int selectIndex = 0;
            // The stored value selects the range-filter option. A value that fails to parse falls
            // back to 0, and an index outside 0..2 would throw when it is assigned.
            string s_selIndex = BIMSetting.GetSetting("LingJianTu_RangeFilter");
            if (!string.IsNullOrEmpty(s_selIndex))
            {
                int.TryParse(s_selIndex, out selectIndex);
            }
            cbox_RangeFilter.SelectedIndex = selectIndex;
        }
        /// <summary>
        /// 按范围过滤 列表选中项改后，保存设置
        /// </summary>
        private void SaveFolderTypeSetting()
        {
            // Saved as the decimal index string that LoadFolderTypeSetting parses. In this form it
            // is called only from btn_Confirm_Click, so a choice persists only when Confirm is
            // pressed.
            BIMSetting.SetSetting("LingJianTu_RangeFilter", cbox_RangeFilter.SelectedIndex.ToString());
        }

        /// <summary>
        /// 显示图层列表
        /// </summary>
        /// <param name="layers"></param>
        private void ShowLayers(DataSet layers)
        {
            try
            {
                // Repaints the form before the grid is rebuilt, so the dialog is not left half
                // drawn.
                this.Refresh();
                if (layers == null)
                {
                    return;
                }
                // Kept before the column changes. GetCheckedLayers, GetDeleteLayers,
                // GetReservedLayers and chk_SelectAll_CheckedChanged all read this same table.
                _layers = layers;

                // The flag column is added before the names are upper-cased. Later lookups by
                // "RowIndex" and "NAME" still resolve because DataTable column lookup ignores
                // case.
                layers.Tables[0].Columns.Add("RowIndex", typeof(System.Boolean));
                // BeginUpdate and EndUpdate keep the grid from repainting while columns are
                // renamed and rows reset.
                gridView1.BeginUpdate();
                // Column names and grid field names are both forced to upper case so the grid
                // columns bind whatever case the layer query returns.
                foreach (DataColumn column in layers.Tables[0].Columns)
                {
                    column.ColumnName = column.ColumnName.ToUpper();
                }
                foreach (DevExpress.XtraGrid.Columns.GridColumn column in gridView1.Columns)
                {
                    column.FieldName = column.FieldName.ToUpper();
                }
                // Every layer starts unchecked here. Setting chk_SelectAll below then checks only
                // the rows the current filter shows.
                foreach (DataRow row in layers.Tables[0].Rows)
                {
                    row["RowIndex"] = false;
                }
                // The grid is bound to the table's DefaultView, so the RowFilter that FilterLayers
                // later sets on that same view hides rows both in the grid and in the getters that
                // walk DefaultView.
                gridControl1.DataSource = layers.Tables[0].DefaultView;

                gridView1.EndUpdate();

                // The layer template control gets the same DataSet, so its choices act on the same
                // rows and flags.
                this.uC_ChooseOptions1.SetLayers(layers);
                // If chk_SelectAll is already checked, setting it again raises no CheckedChanged,
                // so the rows stay unchecked.
                chk_SelectAll.Checked = true;
            }
            catch (System.Exception ex)
            {
                // Errors are logged and shown but not rethrown, so the caller carries on with
                // whatever was already stored in _layers.
                Log.Write(ex);
                BIMHelper.ShowMessage("显示图层列表过程中发生错误！\r\n" + ex.Message);
            }
        }

        /// <summary>
        /// 扫描图形文件的图层
        /// </summary>
        /// <returns></returns>
        private void ScanLayers()
        {
            try
            {
                this.Refresh();
                // Each guard returns without scanning, so _layers stays null and the grid stays
                // empty.
                if (!_isCadReady)
                {
                    return;
                }
                if (string.IsNullOrEmpty(_oldFilePath))
                {
                    return;
                }
                // When the helper rejects the file, no document is opened and no layers are read.
                if (!SYNEVAN.FenraDex.CADExt.DwgHelper.CheckReadDwgFile(_oldFilePath, showMsg:true))
                {
                    return;
                }
                // The drawing is opened in CAD before its layers are read.
                _autoCADKit.OpenDocument(_oldFilePath);
                using (Progress progress = new Progress("正在扫描图形文件图层..."))
                {
                    // The DataSet is disposed when this block ends, but ShowLayers has already
                    // stored it in _layers and bound its view to the grid.
                    using (DataSet layers = CadUtility.GetLayers(_oldFilePath, layer0: true, layerExtRef: false))
                    {
                        ShowLayers(layers);
                    }
                }
            }
            catch (System.Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage("扫描图形文件的图层过程中发生错误！\r\n" + ex.Message);
            }
        }
        /// <summary>
        /// 返回勾选的图层
        /// </summary>
        /// <returns></returns>
        private List<string> GetCheckedLayers()
        {
            // Walks every row, hidden ones included. Hidden rows are kept unchecked by
            // chk_SelectAll_CheckedChanged, so the result matches the visible checked rows.
            // btn_Confirm_Click uses it only to require at least one checked layer in layer mode.
            string layername = null;
            List<System.String> layers = new List<string>();
            if (_layers == null) return layers;
            foreach (DataRow row in _layers.Tables[0].Rows)
            {
                if (Convert.ToBoolean(row["RowIndex"]))
                {
                    layername = row["NAME"].ToString().ToUpper();
                    layers.Add(layername);
                }
            }
            return layers;
        }
        /// <summary>
        /// 按范围高亮时，返回被删除的图层
        /// </summary>
        /// <returns></returns>
        private List<string> GetDeleteLayers()
        {
            // Starts from every layer, including rows hidden by the range filter, and removes only
            // the checked rows that are visible. A hidden layer is therefore always deleted, even
            // if it was checked earlier.
            List<string> layers = new List<string>();
            // Example: layers A, B and C, with C hidden by the range filter and only A checked. A
            // is removed from the list, so the result is B and C.
            if (_layers == null) return layers;
            foreach (DataRow row in _layers.Tables[0].Rows)
            {
                layers.Add(row["NAME"].ToString().ToUpper());
            }
            // The DefaultView honours the RowFilter set by FilterLayers, so only the layers shown
            // in the grid can be kept.
            foreach (DataRowView row in _layers.Tables[0].DefaultView)
            {
                if (Convert.ToBoolean(row["RowIndex"]))
                {
                    layers.Remove(row["NAME"].ToString().ToUpper());
                }
            }
            return layers;
        }
        /// <summary>
        /// 按范围高亮时，返回保留的图层
        /// </summary>
        /// <returns></returns>
        private List<string> GetReservedLayers()
        {
            // The result is passed to AddSubFileInfo as the layers the component keeps.
            List<string> layers = new List<string>();
            if (_layers == null) return layers;
            // Must stay in step with GetDeleteLayers: the layers reserved here are exactly the
            // ones that method leaves out.
            foreach (DataRowView row in _layers.Tables[0].DefaultView)
            {
                if (Convert.ToBoolean(row["RowIndex"]))
                {
                    layers.Add(row["NAME"].ToString().ToUpper());
                }
            }
            return layers;
        }
        /// <summary>
        /// 按范围高亮时，返回命令行字符串
        /// </summary>
        /// <returns></returns>
        private string GetRangeFilterText()
        {
            // The text recorded with the sub-file is the list box's display strings, one per
            // range, joined by spaces, not the raw coordinates.
            List<string> points = new List<string>();
            foreach (string item in lstBox_RangeFilter.Items)
            {
                points.Add(item.ToString());
            }
            return DataUtility.Join(points, " ");
        }
        /// <summary>
        /// 确定
        /// </summary>
        private void btn_Confirm_Click(object sender, EventArgs e)
        {
            // Commits a pending checkbox edit in the grid, so the last click is already in
            // "RowIndex" when the layers are read.
            BIMHelper.EndEdit(gridView1);
            // Only layer mode requires a checked layer. In ignore-layers mode the layer grid is
            // not used for selection.
            if (Rb_LayersFilterInSpec.Checked)
            {
                List<string> layers = GetCheckedLayers();
                if (layers.Count == 0)
                {
                    BIMHelper.ShowMessage("请选择图层。");
                    return;
                }
            }

            #region 验证
            // The name is trimmed. A blank name stops here, before any setting is saved or any
            // file is touched.
            string filename = cbox_SaveFilePath.Text.Trim();
            if (string.IsNullOrEmpty(filename))
            {
                BIMHelper.ShowMessage("请输入构件名称。");
                return;
            }
            #endregion

            try
            {
                // 高亮范围选择框设置保存
                SaveFolderTypeSetting();
                int fileid = -1;
                string oldSourceFile = null;
                string newPath = null;
                bool eCheckRemoved = false;

                BIMDesignPanel designPanel = BIMDesignPanel.Instance;
                // This id may be replaced by the upload in the not-latest branch below. Whatever
                // value it holds afterwards is what CreateCompExecute links the component to.
                fileid = _autoCADKit.FileID;
                oldSourceFile = _oldFilePath;

                //构件目录
                string directory = GetCreateCompDir(isGetRelativePath: true);

                // Taken from the grid before the progress window opens, so later grid changes do
                // not affect this run.
                List<string> deleteLayers = GetDeleteLayers();

                //新建构件的保存位置
                BIMFile BimFile = new BIMFile(this.Text);
                // The typed extension is dropped and the source's is used. Example: "Part1.txt"
                // typed for source "X.dwg" gives "Part1.dwg".
                string newfilepath2 = System.IO.Path.GetFileNameWithoutExtension(cbox_SaveFilePath.Text.Trim()) + System.IO.Path.GetExtension(oldSourceFile);
                string newfileRelativePath = directory + "\\" + newfilepath2;

                //是否签入过该构件
                DataRow fileRow = DataUtility.GetFileRow(WebService.s_Proj_id, newfileRelativePath, true);
                // An existing component row must be free or locked by the current user. A free row
                // is locked here before the file is overwritten.
                if (fileRow != null)
                {
                    string lockUser = fileRow["LOCK_USER"].ToString();
                    if (string.IsNullOrEmpty(lockUser))
                    {
                        DataUtility.UpdateToLock(fileRow);
                    }
                    else if (lockUser != WebService.s_UserID)
                    {
                        // A component locked by another user aborts here, before the source or the
                        // target is changed.
                        BIMHelper.ShowMessage("该构件已被用户【" + DataUtility.GetUserName(lockUser) + "】锁定，不能提取。");
                        return;
                    }
                }

                // 检查图形文件版本
                bool checkFile = DwgHelper.CheckSubmitFileVersion(new string[] { oldSourceFile }, this.Text);
                if (!checkFile)
                {
                    return;
                }

                // The reference-level check runs only when the keep-xref box is both visible and
                // checked.
                if (chk_KeepXref.Visible && chk_KeepXref.Checked)
                {
                    string mainFileDirectoryName = designPanel.PrjNameDirectory;
                    //图纸上所有的外部参照的总层数
                    int totallevel = BIMConfig.AllowXrefsLevel;
                    // A configured limit of zero or less skips the level check.
                    if (totallevel > 0)
                    {
                        using (Progress progress = new Progress("正在检查引用层数..."))
                        {
                            string fromFilePath5 = FrmSelectXrefs.GetFilePath(_autoCADKit.CurrentNode);

                            int xDependLevel = CadUtility.GetXrefLevels(fromFilePath5, mainFileDirectoryName);
                            // One extra level is counted for the new component that will reference
                            // the source. Example: a limit of 3 with 2 existing levels gives 2 + 1
                            // >= 3, so the user is asked.
                            if (xDependLevel + 1 >= totallevel)
                            {
                                // The progress window is closed before the question so it does not
                                // cover the dialog. OK carries on with the extraction. Cancel
                                // aborts it.
                                progress.Dispose();
                                DialogResult dialogResult = BIMHelper.ShowQuestion("对不起，当前所有外部参照的最大返回层数是" + totallevel.ToString() + "层，不能超过该层数。是否要打开【退出保存外部参照】，先判断返回的具体层数，依次删除具体层数？", MessageBoxButtons.OKCancel);
                                if (dialogResult == DialogResult.Cancel)
                                {
                                    return;
                                }
                            }
                        }
                    }
                }

                // The step count is meant to match the Next() calls made here and in
                // CreateCompExecute.
                using (Progress progressBar = new Progress(12, string.Format("【{0}】正在准备提取构建..", this.Text)))
                {
                    try
                    {
                        // First of twelve steps. One step is here, two are in either version
                        // branch below, one comes before and one after CreateCompExecute, and
                        // seven are inside it: 1 + 2 + 1 + 1 + 7 = 12.
                        progressBar.Next();

                        //去除eCheck层
                        bool documentOpened = _autoCADKit.IsDocumentOpen(oldSourceFile);
                        if (documentOpened)
                        {
                            eCheckRemoved = ECheckPoint.RemoveECheckLayers(oldSourceFile, true);
                        }
                    }
                    catch (Exception ex)
                    {
                        // The progress window is closed before the message so it does not cover
                        // it, and the method returns before anything is copied.
                        progressBar.Dispose();
                        BIMHelper.ShowMessage("处理提取构件操作时发生错误！\r\n" + ex.Message);
                        return;
                    }

                    // The source is re-uploaded as a new version only when eCheck layers were
                    // actually removed and the file is not already the latest. Otherwise both
                    // progress steps are skipped at once.
                    bool isLatestVersion = !eCheckRemoved || BIMHelper.CheckIsLatestVersion(fileid, oldSourceFile, true);
                    if (isLatestVersion)
                    {
                        //1) 最新版本
                        progressBar.Next();
                        progressBar.Next();
                    }
                    else
                    {
                        //2）不是最新版本
                        progressBar.Next();
                        DataSet tablesRef5 = null;
                        DataSet tablesNonRef5 = null;

                        // An open source is saved, and a closed one is opened, so the properties
                        // read next come from the current content of the source.
                        if (_autoCADKit.IsDocumentOpen(oldSourceFile))
                        {
                            CadUtility.Save(oldSourceFile);
                        }
                        else
                        {
                            _autoCADKit.OpenDocument(oldSourceFile);
                        }
                        progressBar.Next();
                        //读取图形的CAD属性信息
                        string xmlstr = _autoCADKit.GetDwgProperty(true, oldSourceFile, out tablesRef5, out tablesNonRef5);

                        // 上传最新版本到数据库中
                        BimFile.UploadDwgFile(oldSourceFile, ref fileid, xmlstr, ref newPath);
                    }

                    progressBar.Next();
                    //建立构件关系
                    bool execCreateComponent = CreateCompExecute(BimFile, progressBar, deleteLayers, oldSourceFile, fileid, newfileRelativePath);
                    progressBar.Next();
                    // On failure the method returns without closing, so the dialog stays open for
                    // another try.
                    if (execCreateComponent)
                    {
                        // Refreshes the folder that received the component. If that folder has no
                        // tree node, the parent of the source node is refreshed, but only for the
                        // first range-filter option.
                        TreeNode nodetemp = BIMDesignPanel.Instance.GetTreeNode(Path.GetDirectoryName(newfileRelativePath));
                        if (nodetemp == null)
                        {
                            if (cbox_RangeFilter.SelectedIndex == 0)
                            {
                                BIMDesignPanel.Instance.ReflashSpecNode(_autoCADKit.CurrentNode.Parent);
                            }
                        }
                        else
                        {
                            BIMDesignPanel.Instance.ReflashNode(nodetemp);
                            nodetemp.Expand();
                        }
                    }
                    else
                    {
                        return;
                    }
                }

                //刷新资源管理器，返回窗体
                if (_autoCADKit.Completed != null)
                    _autoCADKit.Completed();
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (System.Exception ex)
            {
                // Any exception from the steps above is logged and shown, and the dialog stays
                // open.
                Log.Write(ex);
                BIMHelper.ShowMessage(this.Text + "处理提取构件操作时发生错误！\r\n" + ex.Message);
            }
        }
        /// <summary>
        /// 返回节点所在的目录路径
        /// </summary>
        /// <returns></returns>
        private string GetCatalogPath(TreeNode node)
        {
            // Walks up from the node's parent until it reaches a node that has a catalog type,
            // building a path such as "A\B\". That stopping node and its ancestors are left out.
            StringBuilder path = new StringBuilder();
            TreeNode node1 = node.Parent;
            while(node1 != null)
            {
                BIMDesignPanel.DesignNodeTag tag = node1.Tag as BIMDesignPanel.DesignNodeTag;
                string nodetype = tag.GetCatalogNodeType();
                if (!string.IsNullOrEmpty(nodetype))
                {
                    break;
                }
                // Each parent's name is inserted before the separator at the front, so ancestors
                // come first. Example: parent "B" and then grandparent "A" give "A\B\".
                path.Insert(0, "\\");
                path.Insert(0, node1.Text);
                node1 = node1.Parent;
            }
            return path.ToString();
        }

        /// <summary>
        /// 保存构建
        /// </summary>
        /// <param name="bimFile"></param>
        /// <param name="compProgress"></param>
        /// <param name="deleteLayers"></param>
        /// <param name="oldfilepath"></param>
        /// <param name="fileid"></param>
        /// <param name="newfileRelativePath"></param>
        /// <returns></returns>
        private bool CreateCompExecute(BIMFile bimFile, Progress compProgress, List<string> deleteLayers, string oldfilepath, int fileid, string newfileRelativePath)
        {
            // The new file id and the error text are filled in by the overload. Only the success
            // flag is returned to the caller.
            int version = 0;
            string errormsg = null;
            bool ok = this.CreateCompExecute(bimFile, compProgress, deleteLayers, oldfilepath, fileid, newfileRelativePath, ref version, ref errormsg);
            if (!ok)
            {
                // The progress window is hidden so the message is visible, then shown again
                // because the caller keeps stepping it.
                compProgress.Hide();
                BIMHelper.ShowMessage(this.Text + "处理失败！\r\n" + errormsg);
                compProgress.Show();
            }
            return ok;
        }

        /// <summary>
        /// 复制源文件，删除范围外或未选中的内容，上传构件并登记构件关系
        /// </summary>
        private bool CreateCompExecute(BIMFile bimFile, Progress compProgress, List<string> deleteLayers, string oldfilepath, int fileid, string saveFilePath, ref int newFileId, ref string errormsg)
        {
            try
            {
                // Reset first, so a failure before the upload leaves the id at 0.
                newFileId = 0;
                string newPath = null;
                string propertyInfo = null;
                string prjNameDirectory = BIMDesignPanel.Instance.PrjNameDirectory;
                // The target folder is created if needed before the copy.
                BIMHelper.CreateDirectory(Path.GetDirectoryName(saveFilePath));
                // An open copy of the target is closed before it is overwritten, otherwise the
                // copy over it could fail.
                bool documentOpened = _autoCADKit.IsDocumentOpen(saveFilePath);
                if (documentOpened)
                {
                    _autoCADKit.Close(saveFilePath);
                }
                FileService.ShowFile(saveFilePath);
                // The source is copied over any existing file at the target path.
                FileService.CopyFile(oldfilepath, saveFilePath, true);
                // Entity handles are gathered from the source, but they are deleted in the copy.
                // This depends on the file copy keeping handles identical.
                List<long> insideEntities = new List<long>();
                compProgress.Next();
                if (ldenExtentses != null)
                {
                    foreach (DwgExtents item in ldenExtentses)
                    {
                        // Handles from every range are added to one list, which is then deleted
                        // from the copy in a single call.
                        _autoCADKit.GetInsideEntity(oldfilepath, item.StartPoint, item.EndPoint, ref insideEntities);
                    }
                    if (insideEntities.Count > 0)
                    {
                        _autoCADKit.DeleteEntity(saveFilePath, insideEntities, true);
                    }
                }
                compProgress.Next();
                // Layer deletion and purge run only in the layer-filter mode, and only when some
                // layer is left unchecked.
                if (Rb_LayersFilterInSpec.Checked && deleteLayers.Count > 0)
                {
                    _autoCADKit.DeleteLayers(saveFilePath, deleteLayers, true);
                    // After the layers are deleted, the copy is purged so their leftover
                    // definitions go too.
                    DwgHelper.PurgeDwgData(saveFilePath, true, true);
                }
                compProgress.Next();
                // Xrefs in the copy are kept with updated paths when the keep-xref box is checked,
                // or removed otherwise.
                CheckXrefFiles(prjNameDirectory, fileid, oldfilepath, saveFilePath, chk_KeepXref.Checked, true);
                compProgress.Next();
                bool purged = false;
                // cb_Refrash is visible only while Rb_IgnoreLayers is checked, so this purge runs
                // only in ignore-layers mode. The purged flag is recorded with the sub-file.
                if (cb_Refrash.Checked && cb_Refrash.Visible)
                {
                    purged = true;
                    DwgHelper.PurgeDwgData(saveFilePath, true, true);
                }
                compProgress.Next();
                if (Rb_IgnoreLayers.Checked)
                {
                    // Property info is read only in ignore-layers mode. A failed read may leave
                    // its text in errormsg.
                    propertyInfo = DataUtility.GetPropertyInfo(fileid, ref errormsg);
                }
                // In the layer-filter mode no property info is uploaded, even if it was read
                // above.
                if (Rb_LayersFilterInSpec.Checked)
                {
                    propertyInfo = null;
                }
                compProgress.Next();
                // The upload result decides both the follow-up work below and the return value.
                bool uploaded = bimFile.UploadDwgFile(saveFilePath, ref newFileId, ref newPath, propertyInfo, ref errormsg);
                if (uploaded)
                {
                    // Taken from the visible checked rows at this point. It is used only when the
                    // component is recorded as a sub-file.
                    List<string> reservedLayers = GetReservedLayers();
                    if (IsReverseInsert)
                    {
                        // When no range entities and no layers were removed, the component is the
                        // whole drawing, so everything is cleared from the source before the
                        // reference goes back in.
                        bool deleteAll = insideEntities.Count == 0 && deleteLayers.Count == 0;
                        if (deleteAll)
                        {
                            DwgHelper.DeleteAllEntities(oldfilepath, true, false);
                        }
                        else
                        {
                            // Otherwise, every entity that survived in the component is removed
                            // from the source by handle, so the inserted reference does not
                            // duplicate them.
                            List<long> handles = DwgHelper.GetAllEntityHandles(saveFilePath);
                            if (handles.Count > 0)
                            {
                                // These handles are read from the component, and the code relies
                                // on the copy keeping the source's handles.
                                _autoCADKit.DeleteEntity2(oldfilepath, handles, true, false);
                            }
                        }
                        // Index 1 is the second insert-mode entry, "覆盖". Any other index attaches
                        // the reference.
                        bool isOverlay = cbox_InsertMode.SelectedIndex == 1;
                        // The reference is inserted at the source drawing's base point.
                        double[] basePoint = DwgHelper.GetDwgBasePoint(oldfilepath);
                        _autoCADKit.InsertExternalReference(oldfilepath, saveFilePath, basePoint, 1d, 0d, isOverlay, null);
                        // The source is saved only if the user answers Yes. Otherwise the insert
                        // stays unsaved in the open drawing.
                        DialogResult saveResult = BIMHelper.ShowQuestion("构件已提取并插入原图形，是否保存原图形文件？", MessageBoxButtons.YesNo);
                        if (saveResult == DialogResult.Yes)
                        {
                            CadUtility.Save(oldfilepath);
                        }
                    }
                    else
                    {
                        // The sub-file is recorded only when the component is not inserted back.
                        // The mode argument is 1 in layer mode and 2 otherwise.
                        DataUtility.AddSubFileInfo(fileid, newFileId, 1, Rb_LayersFilterInSpec.Checked ? 1 : 2, GetRangeFilterText(), chk_KeepXref.Checked, reservedLayers, purged);
                    }
                }
                // Last of the seven steps taken in this method.
                compProgress.Next();
                return uploaded;
            }
            catch (System.Exception ex)
            {
                // Exceptions become a false result with the message in errormsg, which the wrapper
                // overload then shows.
                Log.Write(ex);
                errormsg = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// 构建文件的Xref处理
        /// 提取结束，删除Xref文件或者保留Xref文件，并检查更新路径
        /// </summary>
        /// <param name="prjNameDirectory">项目根文件夹名</param>
        /// <param name="fileid">老文件ID</param>
        /// <param name="fromFilePath"></param>
        /// <param name="saveFilePath"></param>
        /// <param name="keepRefFile"></param>
        /// <param name="autoSave"></param>
        public static void CheckXrefFiles(string prjNameDirectory, int fileid,
            string fromFilePath, string saveFilePath, bool keepRefFile, bool autoSave)
        {
            // Static, so it can run without a form instance. It needs only paths, a file id and
            // the two flags.
            bool isHasXref = false;
            // An open source document is treated as having references without querying the
            // database.
            bool bDocOpened = CadUtility.IsDocumentOpen(fromFilePath);
            if (bDocOpened)
            {
                isHasXref = true;
            }
            else
            {
                // For a closed source, references come from the database. Any row in the first
                // table counts as having xrefs.
                DataSet d = DataUtility.GetXrefReferences(fileid,
                        fromFilePath,
                        prjNameDirectory);
                //从数据库表的记录数确定是否有xref
                isHasXref = d.Tables[0].Rows.Count > 0;
            }

            if (isHasXref)
            {
                // With xrefs kept, their paths in the new file are checked and updated. Otherwise
                // they are removed from the component.
                if (keepRefFile) //保留引用关系
                {
                    CadUtility.CheckAndUpdateXRefPaths(saveFilePath, autoSave);
                }
                else //不保留引用关系
                {
                    CadUtility.DeleteExtRefs(saveFilePath, autoSave);
                }
            }
        }

        private void btn_Cancel_Click(object sender, EventArgs e)
        {
            // Closing with Cancel leaves both the saved folder option and the drawings unchanged.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void Rb_IgnoreLayers_CheckedChanged(object sender, EventArgs e)
        {
            // Runs when the button is both checked and unchecked. In either case the layer
            // controls are disabled here, and the layer-mode handler is what enables them again.
            uC_ChooseOptions1.Enabled = false;
            grp_Layers.Enabled = false;
            cb_Refrash.Visible = Rb_IgnoreLayers.Checked;
        }

        private void Rb_LayersFilterInSpec_CheckedChanged(object sender, EventArgs e)
        {
            // Layers are scanned only the first time this mode is entered. Later switches reuse
            // the grid and its check flags.
            if (Rb_LayersFilterInSpec.Checked)
            {
                uC_ChooseOptions1.Enabled = true;
                grp_Layers.Enabled = true;
                if (_layers == null)
                {
                    // ScanLayers fills _layers through ShowLayers only when every guard in it
                    // passes.
                    ScanLayers();
                }
            }
        }

        private void FilterLayers(List<string> entityLayers)
        {
            // The DataSource is a DataView only after ShowLayers has bound it. Before that, this
            // method does nothing.
            DataView view = gridControl1.DataSource as DataView;
            if (view != null)
            {
                if (entityLayers == null)
                {
                    // An empty string removes the filter, so every layer is visible again.
                    _layerFilter = string.Empty;
                }
                else if (entityLayers.Count == 0)
                {
                    // An empty list hides every row, because "1 <> 1" is never true. A null list
                    // clears the filter and shows all rows.
                    _layerFilter = "1 <> 1";
                }
                else
                {
                    List<string> filters = new List<string>();
                    foreach (string item in entityLayers)
                    {
                        // Hides each layer that holds entities inside the picked ranges. Single
                        // quotes are doubled for the DataView expression. Example: ["A", "B'C"]
                        // gives "NAME <> 'A' AND NAME <> 'B''C'".
                        filters.Add("NAME <> '" + item.Replace("'", "''") + "'");
                    }
                    _layerFilter = DataUtility.Join(filters, " AND ");
                }
                view.RowFilter = _layerFilter;
                // The layer template control gets the same filter, so its choices act on the same
                // visible rows.
                this.uC_ChooseOptions1.DefaultLayerFilter = _layerFilter;
                // Re-applies the check state so rows that have just been hidden are unchecked.
                chk_SelectAll_CheckedChanged(null, null);
            }
        }


        private void RefreshLayerChecks(object sender, EventArgs e)
        {
            // Reapplies the select-all state to the visible rows, as FilterLayers does after each
            // filter change.
            chk_SelectAll_CheckedChanged(null, null);
        }

        /// <summary>
        /// 获取范围
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Choos_Click(object sender, EventArgs e)
        {
            try
            {
                // The dialog is hidden while ranges are picked in the drawing and is always shown
                // again in finally, even if picking fails.
                this.Hide();

                // Picking replaces ldenExtentses through the ref argument.
                CadUtility.SeleteMultiExtents(_oldFilePath, ref ldenExtentses);
                // When the pick returns no ranges, the list box and the grid filter keep their
                // previous contents.
                if (ldenExtentses != null && ldenExtentses.Count > 0)
                {
                    lstBox_RangeFilter.Items.Clear();
                    foreach (DwgExtents item in ldenExtentses)
                    {
                        // Each line shows the X and Y of the start point and of the end point of a
                        // range.
                        lstBox_RangeFilter.Items.Add(string.Format("选取第（{0},{1}）至（{2},{3}）的构件", item.StartPoint[0], item.StartPoint[1], item.EndPoint[0], item.EndPoint[1]));
                    }

                    List<long> inSideEntitys = new List<long>();
                    List<System.String> insideLayers = new List<string>();
                    foreach (DwgExtents item in ldenExtentses)
                    {
                        // Collects the layers of the entities inside all ranges so the grid can
                        // hide them.
                        _autoCADKit.GetInsideEntity(_oldFilePath, item.StartPoint, item.EndPoint, ref inSideEntitys, ref insideLayers);
                    }
                    FilterLayers(insideLayers);
                }
            }
            catch (Exception ex)
            {
                // Picking errors are only logged, and no message is shown.
                Log.Write(ex);
            }
            finally
            {
                this.Show();
            }
        }

        /// <summary>
        /// 重现范围
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Rest_Click(object sender, EventArgs e)
        {
            if (!_isCadReady || ldenExtentses == null)
            {
                return;

            }
            // With nothing selected (index -1) the first range is shown.
            int index = Math.Max(lstBox_RangeFilter.SelectedIndex, 0);
            // Any running command in the drawing is cancelled before the view is zoomed.
            _autoCADKit.Cancel(_oldFilePath);

            _autoCADKit.ZoomWindow(_oldFilePath, ldenExtentses[index].StartPoint, ldenExtentses[index].EndPoint);
            // The dialog moves behind the drawing window so the zoomed range can be seen.
            this.SendToBack();
        }

        /// <summary>
        /// 清除范围
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Delete_Click(object sender, EventArgs e)
        {
            // With no ranges, CreateCompExecute deletes no range entities. FilterLayers(null)
            // shows every layer again and reapplies the check state.
            ldenExtentses = null;
            lstBox_RangeFilter.Items.Clear();
            FilterLayers(null);
        }

        /// <summary>
        /// 按当前过滤结果设置图层勾选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chk_SelectAll_CheckedChanged(object sender, EventArgs e)
        {
            if (_layers != null)
            {
                // Clears every row first and then sets only the visible ones. This keeps the rule
                // that hidden rows are never checked.
                foreach (DataRow row in _layers.Tables[0].Rows)
                {
                    row["RowIndex"] = false;
                }
                foreach (DataRowView row in _layers.Tables[0].DefaultView)
                {
                    row["RowIndex"] = chk_SelectAll.Checked;
                }
                // The grid is refreshed so the new flags show without a rebind.
                gridControl1.RefreshDataSource();
            } 
        }
        /// <summary>
        /// 获得构建目录
        /// </summary>
        /// <param name="isGetRelativePath">是否获取构建文件的相对位置,true 用于保存 ，false 用于显示</param>
        /// <returns></returns>
        private string GetCreateCompDir(bool isGetRelativePath)
        {
            // The result can be null when the folder-picker option is selected and no path has
            // been chosen yet.
            string dir = null;
            BIMDesignPanel designPanel = BIMDesignPanel.Instance;
            string fileDir = designPanel.PrjNameDirectory;
            // Option 0 uses the discipline folder of the current node, falling back to the source
            // folder. Option 1 uses the source folder. The
            // last option uses the folder chosen into tbox_CompFilePath, under the project root.
            if (cbox_RangeFilter.SelectedIndex == 0)
            {
                TreeNode specNode = designPanel.GetSpecNode(this._autoCADKit.CurrentNode);
                if (specNode == null)
                {
                    dir = Path.GetDirectoryName(this._oldFilePath);
                }
                else
                {
                    dir = designPanel.GetDirectoryPath(specNode);
                }
            }
            else if (cbox_RangeFilter.SelectedIndex == 1)
            {
                dir = Path.GetDirectoryName(this._oldFilePath);
            }
            else
            {
                //文件夹设置为发布文件夹结构相同的文件夹结构
                string subFileDir = tbox_CompFilePath.Text.Trim();
                // When no folder was chosen, dir stays null.
                if (!string.IsNullOrEmpty(subFileDir))
                {
                    // A value with the source's extension is a full component path written by
                    // CreateCompPath_Combain, so its folder is taken. Example: "A\B\Part1.dwg"
                    // gives "A\B", while "A\B" is kept as it is.
                    dir = string.Equals(Path.GetExtension(subFileDir), Path.GetExtension(this._oldFilePath), StringComparison.OrdinalIgnoreCase) ? Path.GetDirectoryName(subFileDir) : subFileDir;
                    // Path.Combine returns the second argument unchanged when it is already
                    // rooted.
                    dir = Path.Combine(fileDir, dir);
                }
            }

            // Only the display form strips the project root. Callers that save or look up files
            // pass true and get the unstripped path.
            if (!isGetRelativePath)
            {
                if (!string.IsNullOrEmpty(dir))
                {
                    if (dir.StartsWith(fileDir))
                    {
                        // Strips the project root and its separator. Example: root "D:\P" and dir
                        // "D:\P\A\B" give "A\B".
                        dir = dir.Substring(Math.Min(fileDir.Length + 1, dir.Length));
                    }
                }
            }

            return dir;
        }
        /// <summary>
        /// 构件名称列表初始化
        /// </summary>
        private void CreateCompList_Init()
        {
            //构件目录
            string comDir = GetCreateCompDir(isGetRelativePath: true);
            // The work-area path of the current tree node. Its parent is the prefix cut from the
            // component folder below.
            string workAreaPath = BIMDesignPanel.Instance.GetWorkAreaPath(_autoCADKit.CurrentNode);
            string workAreaParent = Path.GetDirectoryName(workAreaPath);
            // comDir must lie under the work-area parent, or Substring throws. Example:
            // "D:\W\Area\Arch" with parent "D:\W" gives the filter "Area\Arch\%", which lists
            // existing component names to reuse.
            string fileFilter = comDir.Substring(workAreaParent.Length + 1) + @"\%";
            string prjGuid = BIMProjectPanel.Instance.PrjInitInfo.PrjGuid;
            DataSet files = DataUtility.GetFileList(prjGuid, fileFilter, WebService.s_UserID);

            this.cbox_SaveFilePath.Items.Clear();
            // Only names are listed, and picking one reuses that file name for the new component.
            foreach (DataRow row in files.Tables[0].Rows)
            {
                this.cbox_SaveFilePath.Items.Add(row["FILE_NAME"].ToString());
            }
        }

        private void Cbox_RangeFilter_Changed(object sender, EventArgs e)
        {
            // The last option opens a folder picker, and the chosen server folder is shown as the
            // component path before the name list is rebuilt.
            if (cbox_RangeFilter.SelectedIndex == cbox_RangeFilter.Items.Count - 1)
            {
                // The picker opens at the work-area root of the current node, with the source's
                // discipline node expanded.
                TreeNode rootNode = BIMDesignPanel.Instance.GetWorkAreaRootNode(_autoCADKit.CurrentNode);
                using (FrmUserSelectFiles frm = new FrmUserSelectFiles(rootNode, false, false, null, true, false))
                {
                    frm.ExpandSpecNode(_oldFilePath);
                    if (frm.ShowDialog(this) == DialogResult.OK)
                    {
                        TreeNode selectedNode = frm.GetSelectedNode();
                        if (selectedNode != null)
                        {
                            BIMDesignPanel.DesignNodeTag tag = selectedNode.Tag as BIMDesignPanel.DesignNodeTag;
                            // The folder's server path is written into tbox_CompFilePath, where
                            // GetCreateCompDir reads it back for this option.
                            string serverDir = tag.CatalogDataRow["SERVER_DIR"].ToString();
                            CreateCompPath_Combain(serverDir);
                        }
                    }
                }
            }
            // The name list and the path text are rebuilt for every option. The picker above only
            // runs for the last one.
            CreateCompList_Init();
            // For the last option, GetCreateCompDir reads back the text just written to
            // tbox_CompFilePath, so the picked folder survives this rebuild.
            Cbox_SaveFilePath_Changed(sender, e);
        }

        private void Cbox_SaveFilePath_Changed(object sender, EventArgs e)
        {
            // Runs on every text change in the name box, so the path shown follows the name as it
            // is typed.
            string comDir = GetCreateCompDir(isGetRelativePath: false);
            CreateCompPath_Combain(comDir);
        }

        /// <summary>
        /// 根据构件目录和构件名称组合构件路径
        /// </summary>
        /// <param name="comdir">构件目录</param>
        private void CreateCompPath_Combain(string comdir)
        {
            string filename = cbox_SaveFilePath.Text.Trim();
            if (string.IsNullOrEmpty(filename))
            {
                // With no name, only the directory is shown.
                this.tbox_CompFilePath.Text = comdir;
            }
            else
            {
                // The component always takes the source file's extension, whatever extension is
                // typed.
                string newfilename = Path.GetFileNameWithoutExtension(cbox_SaveFilePath.Text.Trim()) + Path.GetExtension(_oldFilePath);
                this.tbox_CompFilePath.Text = Path.Combine(comdir, newfilename);
            }
        }

        private void chk_ReverseInsert_CheckedChanged(object sender, EventArgs e)
        {
            // The insert mode can be chosen only while reverse insert is checked. cbox_InsertMode
            // starts disabled.
            cbox_InsertMode.Enabled = chk_ReverseInsert.Checked;
        }

        private void lstBox_RangeFilter_DoubleClick(object sender, EventArgs e)
        {
            // Double-clicking a range zooms to it, the same as the zoom button, using the selected
            // index.
            btn_Rest_Click(sender, e);
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the designer component container, then the base form.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        public FrmCreateComponent(AutoCADKit kit, string filePath)
        {
            // Controls must exist before Init fills them.
            InitializeComponent();
            _autoCADKit = kit;
            _oldFilePath = filePath;
            // Init runs last, because the folder and name list it builds read
            // _autoCADKit.CurrentNode and _oldFilePath.
            Init();
        }

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmCreateComponent));
            this.pnl_Foot = new System.Windows.Forms.Panel();
            this.cb_Refrash = new System.Windows.Forms.CheckBox();
            this.chk_KeepXref = new System.Windows.Forms.CheckBox();
            this.btn_Cancel = new System.Windows.Forms.Button();
            this.btn_Confirm = new System.Windows.Forms.Button();
            this.chk_ReverseInsert = new System.Windows.Forms.CheckBox();
            this.pnl_Body_1 = new System.Windows.Forms.Panel();
            this.grp_Layers = new System.Windows.Forms.GroupBox();
            this.chk_SelectAll = new System.Windows.Forms.CheckBox();
            this.gridControl1 = new DevExpress.XtraGrid.GridControl();
            this.gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.col_Checked = new DevExpress.XtraGrid.Columns.GridColumn();
            this.col_Name = new DevExpress.XtraGrid.Columns.GridColumn();
            this.col_State = new DevExpress.XtraGrid.Columns.GridColumn();
            this.grp_LayerType = new System.Windows.Forms.GroupBox();
            this.uC_ChooseOptions1 = new UCLayerTemplate();
            this.pnl_Body_2 = new System.Windows.Forms.Panel();
            this.lstBox_RangeFilter = new System.Windows.Forms.ListBox();
            this.cbox_InsertMode = new System.Windows.Forms.ComboBox();
            this.pnl_Choose = new System.Windows.Forms.Panel();
            this.Rb_LayersFilterInSpec = new System.Windows.Forms.RadioButton();
            this.Rb_IgnoreLayers = new System.Windows.Forms.RadioButton();
            this.cbox_RangeFilter = new System.Windows.Forms.ComboBox();
            this.btn_Delete = new System.Windows.Forms.Button();
            this.cbox_SaveFilePath = new System.Windows.Forms.ComboBox();
            this.btn_Rest = new System.Windows.Forms.Button();
            this.btn_Choos = new System.Windows.Forms.Button();
            this.lbl_Flo = new System.Windows.Forms.Label();
            this.lbl_Wd = new System.Windows.Forms.Label();
            this.lbl_CompName = new System.Windows.Forms.Label();
            this.pnl_Head = new System.Windows.Forms.Panel();
            this.tbox_CompFilePath = new System.Windows.Forms.TextBox();
            this.lbl_StandardDir = new System.Windows.Forms.Label();
            this.pnl_Foot.SuspendLayout();
            this.pnl_Body_1.SuspendLayout();
            this.grp_Layers.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
            this.grp_LayerType.SuspendLayout();
            this.pnl_Body_2.SuspendLayout();
            this.pnl_Choose.SuspendLayout();
            this.pnl_Head.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnl_Foot
            // 
            this.pnl_Foot.Controls.Add(this.cb_Refrash);
            this.pnl_Foot.Controls.Add(this.chk_KeepXref);
            this.pnl_Foot.Controls.Add(this.btn_Cancel);
            this.pnl_Foot.Controls.Add(this.btn_Confirm);
            this.pnl_Foot.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnl_Foot.ImeMode = System.Windows.Forms.ImeMode.On;
            this.pnl_Foot.Location = new System.Drawing.Point(0, 606);
            this.pnl_Foot.Margin = new System.Windows.Forms.Padding(4);
            this.pnl_Foot.Name = "pnl_Foot";
            this.pnl_Foot.Size = new System.Drawing.Size(1191, 70);
            this.pnl_Foot.TabIndex = 1;
            // 
            // cb_Refrash
            // 
            this.cb_Refrash.AutoSize = true;
            this.cb_Refrash.Location = new System.Drawing.Point(490, 24);
            this.cb_Refrash.Margin = new System.Windows.Forms.Padding(4);
            this.cb_Refrash.Name = "cb_Refrash";
            this.cb_Refrash.Size = new System.Drawing.Size(142, 22);
            this.cb_Refrash.TabIndex = 8;
            this.cb_Refrash.Text = "刷新需要";
            this.cb_Refrash.UseVisualStyleBackColor = true;
            this.cb_Refrash.Visible = false;
            // 
            // chk_KeepXref
            // 
            this.chk_KeepXref.AutoSize = true;
            this.chk_KeepXref.Location = new System.Drawing.Point(338, 24);
            this.chk_KeepXref.Margin = new System.Windows.Forms.Padding(4);
            this.chk_KeepXref.Name = "chk_KeepXref";
            this.chk_KeepXref.Size = new System.Drawing.Size(142, 22);
            this.chk_KeepXref.TabIndex = 7;
            this.chk_KeepXref.Text = "Eplus模式";
            this.chk_KeepXref.UseVisualStyleBackColor = true;
            // 
            // btn_Cancel
            // 
            this.btn_Cancel.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.btn_Cancel.ImeMode = System.Windows.Forms.ImeMode.On;
            this.btn_Cancel.Location = new System.Drawing.Point(1016, 15);
            this.btn_Cancel.Margin = new System.Windows.Forms.Padding(4);
            this.btn_Cancel.Name = "btn_Cancel";
            this.btn_Cancel.Size = new System.Drawing.Size(112, 39);
            this.btn_Cancel.TabIndex = 1;
            this.btn_Cancel.Text = "取消(&C)";
            this.btn_Cancel.UseVisualStyleBackColor = true;
            this.btn_Cancel.Click += new System.EventHandler(this.btn_Cancel_Click);
            // 
            // btn_Confirm
            // 
            this.btn_Confirm.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.btn_Confirm.ImeMode = System.Windows.Forms.ImeMode.On;
            this.btn_Confirm.Location = new System.Drawing.Point(847, 15);
            this.btn_Confirm.Margin = new System.Windows.Forms.Padding(4);
            this.btn_Confirm.Name = "btn_Confirm";
            this.btn_Confirm.Size = new System.Drawing.Size(112, 39);
            this.btn_Confirm.TabIndex = 0;
            this.btn_Confirm.Text = "确定(&O)";
            this.btn_Confirm.UseVisualStyleBackColor = true;
            this.btn_Confirm.Click += new System.EventHandler(this.btn_Confirm_Click);
            // 
            // chk_ReverseInsert
            // 
            this.chk_ReverseInsert.AutoSize = true;
            this.chk_ReverseInsert.Location = new System.Drawing.Point(112, 147);
            this.chk_ReverseInsert.Margin = new System.Windows.Forms.Padding(4);
            this.chk_ReverseInsert.Name = "chk_ReverseInsert";
            this.chk_ReverseInsert.Size = new System.Drawing.Size(214, 22);
            this.chk_ReverseInsert.TabIndex = 4;
            this.chk_ReverseInsert.Text = "提取后以外部参照插回原图";
            this.chk_ReverseInsert.UseVisualStyleBackColor = true;
            this.chk_ReverseInsert.CheckedChanged += new System.EventHandler(this.chk_ReverseInsert_CheckedChanged);
            // 
            // pnl_Body_1
            // 
            this.pnl_Body_1.Controls.Add(this.grp_Layers);
            this.pnl_Body_1.Controls.Add(this.grp_LayerType);
            this.pnl_Body_1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnl_Body_1.ImeMode = System.Windows.Forms.ImeMode.On;
            this.pnl_Body_1.Location = new System.Drawing.Point(0, 68);
            this.pnl_Body_1.Margin = new System.Windows.Forms.Padding(4);
            this.pnl_Body_1.Name = "pnl_Body_1";
            this.pnl_Body_1.Size = new System.Drawing.Size(1191, 538);
            this.pnl_Body_1.TabIndex = 2;
            // 
            // grp_Layers
            // 
            this.grp_Layers.Controls.Add(this.chk_SelectAll);
            this.grp_Layers.Controls.Add(this.gridControl1);
            this.grp_Layers.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grp_Layers.Location = new System.Drawing.Point(486, 0);
            this.grp_Layers.Margin = new System.Windows.Forms.Padding(4);
            this.grp_Layers.Name = "grp_Layers";
            this.grp_Layers.Padding = new System.Windows.Forms.Padding(4, 10, 4, 4);
            this.grp_Layers.Size = new System.Drawing.Size(705, 538);
            this.grp_Layers.TabIndex = 4;
            this.grp_Layers.TabStop = false;
            this.grp_Layers.Text = "图层列表";
            // 
            // chk_SelectAll
            // 
            this.chk_SelectAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.chk_SelectAll.AutoSize = true;
            this.chk_SelectAll.ImeMode = System.Windows.Forms.ImeMode.On;
            this.chk_SelectAll.Location = new System.Drawing.Point(557, 0);
            this.chk_SelectAll.Margin = new System.Windows.Forms.Padding(4);
            this.chk_SelectAll.Name = "chk_SelectAll";
            this.chk_SelectAll.Size = new System.Drawing.Size(142, 22);
            this.chk_SelectAll.TabIndex = 5;
            this.chk_SelectAll.Text = "全选";
            this.chk_SelectAll.UseVisualStyleBackColor = true;
            this.chk_SelectAll.CheckedChanged += new System.EventHandler(this.chk_SelectAll_CheckedChanged);
            // 
            // gridControl1
            // 
            this.gridControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridControl1.EmbeddedNavigator.ImeMode = System.Windows.Forms.ImeMode.On;
            this.gridControl1.EmbeddedNavigator.Margin = new System.Windows.Forms.Padding(4);
            this.gridControl1.EmbeddedNavigator.Name = "";
            this.gridControl1.ImeMode = System.Windows.Forms.ImeMode.On;
            this.gridControl1.Location = new System.Drawing.Point(4, 31);
            this.gridControl1.MainView = this.gridView1;
            this.gridControl1.Margin = new System.Windows.Forms.Padding(4);
            this.gridControl1.Name = "gridControl1";
            this.gridControl1.Size = new System.Drawing.Size(697, 503);
            this.gridControl1.TabIndex = 0;
            this.gridControl1.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView1});
            // 
            // gridView1
            // 
            this.gridView1.Appearance.Empty.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.gridView1.Appearance.Empty.Options.UseBackColor = true;
            this.gridView1.Appearance.FooterPanel.Options.UseTextOptions = true;
            this.gridView1.Appearance.FooterPanel.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gridView1.Appearance.HeaderPanel.BackColor = System.Drawing.SystemColors.Control;
            this.gridView1.Appearance.HeaderPanel.BackColor2 = System.Drawing.SystemColors.ControlLight;
            this.gridView1.Appearance.HeaderPanel.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this.gridView1.Appearance.HeaderPanel.Options.UseBackColor = true;
            this.gridView1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Flat;
            this.gridView1.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.col_Checked,
            this.col_Name,
            this.col_State});
            this.gridView1.GridControl = this.gridControl1;
            this.gridView1.Name = "gridView1";
            this.gridView1.OptionsFilter.AllowColumnMRUFilterList = false;
            this.gridView1.OptionsFilter.AllowFilterEditor = false;
            this.gridView1.OptionsFilter.AllowMRUFilterList = false;
            this.gridView1.OptionsMenu.EnableColumnMenu = false;
            this.gridView1.OptionsMenu.EnableFooterMenu = false;
            this.gridView1.OptionsMenu.EnableGroupPanelMenu = false;
            this.gridView1.OptionsView.ShowGroupPanel = false;
            this.gridView1.OptionsView.ShowIndicator = false;
            this.gridView1.PaintStyleName = "Flat";
            // 
            // col_Checked
            // 
            this.col_Checked.Caption = "序号";
            this.col_Checked.FieldName = "RowIndex";
            this.col_Checked.Name = "col_Checked";
            this.col_Checked.OptionsFilter.AllowAutoFilter = false;
            this.col_Checked.OptionsFilter.AllowFilter = false;
            this.col_Checked.Visible = true;
            this.col_Checked.VisibleIndex = 0;
            this.col_Checked.Width = 40;
            // 
            // col_Name
            // 
            this.col_Name.Caption = "图层名";
            this.col_Name.FieldName = "NAME";
            this.col_Name.Name = "col_Name";
            this.col_Name.OptionsColumn.AllowEdit = false;
            this.col_Name.OptionsFilter.AllowAutoFilter = false;
            this.col_Name.OptionsFilter.AllowFilter = false;
            this.col_Name.Visible = true;
            this.col_Name.VisibleIndex = 1;
            this.col_Name.Width = 210;
            // 
            // col_State
            // 
            this.col_State.Caption = "状态";
            this.col_State.FieldName = "STATE";
            this.col_State.Name = "col_State";
            this.col_State.OptionsColumn.AllowEdit = false;
            this.col_State.OptionsFilter.AllowAutoFilter = false;
            this.col_State.OptionsFilter.AllowFilter = false;
            this.col_State.Visible = true;
            this.col_State.VisibleIndex = 2;
            // 
            // grp_LayerType
            // 
            this.grp_LayerType.Controls.Add(this.uC_ChooseOptions1);
            this.grp_LayerType.Controls.Add(this.pnl_Body_2);
            this.grp_LayerType.Dock = System.Windows.Forms.DockStyle.Left;
            this.grp_LayerType.Location = new System.Drawing.Point(0, 0);
            this.grp_LayerType.Margin = new System.Windows.Forms.Padding(4);
            this.grp_LayerType.Name = "grp_LayerType";
            this.grp_LayerType.Padding = new System.Windows.Forms.Padding(4);
            this.grp_LayerType.Size = new System.Drawing.Size(486, 538);
            this.grp_LayerType.TabIndex = 10;
            this.grp_LayerType.TabStop = false;
            // 
            // uC_ChooseOptions1
            // 
            this.uC_ChooseOptions1.DefaultLayerFilter = "";
            this.uC_ChooseOptions1.ImeMode = System.Windows.Forms.ImeMode.On;
            this.uC_ChooseOptions1.Location = new System.Drawing.Point(4, 390);
            this.uC_ChooseOptions1.Margin = new System.Windows.Forms.Padding(6);
            this.uC_ChooseOptions1.Name = "uC_ChooseOptions1";
            this.uC_ChooseOptions1.Size = new System.Drawing.Size(477, 147);
            this.uC_ChooseOptions1.TabIndex = 0;
            // 
            // pnl_Body_2
            // 
            this.pnl_Body_2.Controls.Add(this.lstBox_RangeFilter);
            this.pnl_Body_2.Controls.Add(this.cbox_InsertMode);
            this.pnl_Body_2.Controls.Add(this.chk_ReverseInsert);
            this.pnl_Body_2.Controls.Add(this.pnl_Choose);
            this.pnl_Body_2.Controls.Add(this.cbox_RangeFilter);
            this.pnl_Body_2.Controls.Add(this.btn_Delete);
            this.pnl_Body_2.Controls.Add(this.cbox_SaveFilePath);
            this.pnl_Body_2.Controls.Add(this.btn_Rest);
            this.pnl_Body_2.Controls.Add(this.btn_Choos);
            this.pnl_Body_2.Controls.Add(this.lbl_Flo);
            this.pnl_Body_2.Controls.Add(this.lbl_Wd);
            this.pnl_Body_2.Controls.Add(this.lbl_CompName);
            this.pnl_Body_2.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnl_Body_2.Location = new System.Drawing.Point(4, 25);
            this.pnl_Body_2.Margin = new System.Windows.Forms.Padding(4);
            this.pnl_Body_2.Name = "pnl_Body_2";
            this.pnl_Body_2.Size = new System.Drawing.Size(478, 369);
            this.pnl_Body_2.TabIndex = 0;
            // 
            // lstBox_RangeFilter
            // 
            this.lstBox_RangeFilter.FormattingEnabled = true;
            this.lstBox_RangeFilter.HorizontalScrollbar = true;
            this.lstBox_RangeFilter.ItemHeight = 18;
            this.lstBox_RangeFilter.Location = new System.Drawing.Point(112, 180);
            this.lstBox_RangeFilter.Margin = new System.Windows.Forms.Padding(4);
            this.lstBox_RangeFilter.Name = "lstBox_RangeFilter";
            this.lstBox_RangeFilter.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lstBox_RangeFilter.Size = new System.Drawing.Size(337, 130);
            this.lstBox_RangeFilter.TabIndex = 14;
            this.lstBox_RangeFilter.DoubleClick += new System.EventHandler(this.lstBox_RangeFilter_DoubleClick);
            // 
            // cbox_InsertMode
            // 
            this.cbox_InsertMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbox_InsertMode.Enabled = false;
            this.cbox_InsertMode.FormattingEnabled = true;
            this.cbox_InsertMode.Items.AddRange(new object[] {
            "附着",
            "覆盖"});
            this.cbox_InsertMode.Location = new System.Drawing.Point(342, 144);
            this.cbox_InsertMode.Margin = new System.Windows.Forms.Padding(4);
            this.cbox_InsertMode.Name = "cbox_InsertMode";
            this.cbox_InsertMode.Size = new System.Drawing.Size(108, 26);
            this.cbox_InsertMode.TabIndex = 13;
            // 
            // pnl_Choose
            // 
            this.pnl_Choose.Controls.Add(this.Rb_LayersFilterInSpec);
            this.pnl_Choose.Controls.Add(this.Rb_IgnoreLayers);
            this.pnl_Choose.Location = new System.Drawing.Point(98, 92);
            this.pnl_Choose.Margin = new System.Windows.Forms.Padding(4);
            this.pnl_Choose.Name = "pnl_Choose";
            this.pnl_Choose.Size = new System.Drawing.Size(354, 42);
            this.pnl_Choose.TabIndex = 12;
            // 
            // Rb_LayersFilterInSpec
            // 
            this.Rb_LayersFilterInSpec.AutoSize = true;
            this.Rb_LayersFilterInSpec.Checked = true;
            this.Rb_LayersFilterInSpec.ImeMode = System.Windows.Forms.ImeMode.On;
            this.Rb_LayersFilterInSpec.Location = new System.Drawing.Point(20, 8);
            this.Rb_LayersFilterInSpec.Margin = new System.Windows.Forms.Padding(4);
            this.Rb_LayersFilterInSpec.Name = "Rb_LayersFilterInSpec";
            this.Rb_LayersFilterInSpec.Size = new System.Drawing.Size(87, 22);
            this.Rb_LayersFilterInSpec.TabIndex = 2;
            this.Rb_LayersFilterInSpec.TabStop = true;
            this.Rb_LayersFilterInSpec.Text = "专业构件";
            this.Rb_LayersFilterInSpec.UseVisualStyleBackColor = true;
            this.Rb_LayersFilterInSpec.CheckedChanged += new System.EventHandler(this.Rb_LayersFilterInSpec_CheckedChanged);
            // 
            // Rb_IgnoreLayers
            // 
            this.Rb_IgnoreLayers.AutoSize = true;
            this.Rb_IgnoreLayers.ImeMode = System.Windows.Forms.ImeMode.On;
            this.Rb_IgnoreLayers.Location = new System.Drawing.Point(136, 8);
            this.Rb_IgnoreLayers.Margin = new System.Windows.Forms.Padding(4);
            this.Rb_IgnoreLayers.Name = "Rb_IgnoreLayers";
            this.Rb_IgnoreLayers.Size = new System.Drawing.Size(87, 22);
            this.Rb_IgnoreLayers.TabIndex = 3;
            this.Rb_IgnoreLayers.Text = "解构构件";
            this.Rb_IgnoreLayers.UseVisualStyleBackColor = true;
            this.Rb_IgnoreLayers.CheckedChanged += new System.EventHandler(this.Rb_IgnoreLayers_CheckedChanged);
            // 
            // cbox_RangeFilter
            // 
            this.cbox_RangeFilter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbox_RangeFilter.Location = new System.Drawing.Point(114, 51);
            this.cbox_RangeFilter.Margin = new System.Windows.Forms.Padding(4);
            this.cbox_RangeFilter.Name = "cbox_RangeFilter";
            this.cbox_RangeFilter.Size = new System.Drawing.Size(336, 26);
            this.cbox_RangeFilter.TabIndex = 1;
            // 
            // btn_Delete
            // 
            this.btn_Delete.Location = new System.Drawing.Point(354, 318);
            this.btn_Delete.Margin = new System.Windows.Forms.Padding(4);
            this.btn_Delete.Name = "btn_Delete";
            this.btn_Delete.Size = new System.Drawing.Size(98, 34);
            this.btn_Delete.TabIndex = 9;
            this.btn_Delete.Text = "清除范围";
            this.btn_Delete.UseVisualStyleBackColor = true;
            this.btn_Delete.Click += new System.EventHandler(this.btn_Delete_Click);
            // 
            // cbox_SaveFilePath
            // 
            this.cbox_SaveFilePath.Location = new System.Drawing.Point(114, 10);
            this.cbox_SaveFilePath.Margin = new System.Windows.Forms.Padding(4);
            this.cbox_SaveFilePath.Name = "cbox_SaveFilePath";
            this.cbox_SaveFilePath.Size = new System.Drawing.Size(336, 26);
            this.cbox_SaveFilePath.TabIndex = 0;
            // 
            // btn_Rest
            // 
            this.btn_Rest.Location = new System.Drawing.Point(234, 318);
            this.btn_Rest.Margin = new System.Windows.Forms.Padding(4);
            this.btn_Rest.Name = "btn_Rest";
            this.btn_Rest.Size = new System.Drawing.Size(98, 34);
            this.btn_Rest.TabIndex = 8;
            this.btn_Rest.Text = "重现范围";
            this.btn_Rest.UseVisualStyleBackColor = true;
            this.btn_Rest.Click += new System.EventHandler(this.btn_Rest_Click);
            // 
            // btn_Choos
            // 
            this.btn_Choos.Location = new System.Drawing.Point(114, 318);
            this.btn_Choos.Margin = new System.Windows.Forms.Padding(4);
            this.btn_Choos.Name = "btn_Choos";
            this.btn_Choos.Size = new System.Drawing.Size(98, 34);
            this.btn_Choos.TabIndex = 7;
            this.btn_Choos.Text = "选择范围";
            this.btn_Choos.UseVisualStyleBackColor = true;
            this.btn_Choos.Click += new System.EventHandler(this.btn_Choos_Click);
            // 
            // lbl_Flo
            // 
            this.lbl_Flo.AutoSize = true;
            this.lbl_Flo.Location = new System.Drawing.Point(14, 180);
            this.lbl_Flo.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbl_Flo.Name = "lbl_Flo";
            this.lbl_Flo.Size = new System.Drawing.Size(98, 18);
            this.lbl_Flo.TabIndex = 7;
            this.lbl_Flo.Text = "构建范围：";
            // 
            // lbl_Wd
            // 
            this.lbl_Wd.AutoSize = true;
            this.lbl_Wd.Location = new System.Drawing.Point(14, 56);
            this.lbl_Wd.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbl_Wd.Name = "lbl_Wd";
            this.lbl_Wd.Size = new System.Drawing.Size(98, 18);
            this.lbl_Wd.TabIndex = 5;
            this.lbl_Wd.Text = "项目文件夹：";
            // 
            // lbl_CompName
            // 
            this.lbl_CompName.AutoSize = true;
            this.lbl_CompName.Location = new System.Drawing.Point(32, 15);
            this.lbl_CompName.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbl_CompName.Name = "lbl_CompName";
            this.lbl_CompName.Size = new System.Drawing.Size(80, 18);
            this.lbl_CompName.TabIndex = 4;
            this.lbl_CompName.Text = "构件名称：";
            // 
            // pnl_Head
            // 
            this.pnl_Head.Controls.Add(this.tbox_CompFilePath);
            this.pnl_Head.Controls.Add(this.lbl_StandardDir);
            this.pnl_Head.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnl_Head.Location = new System.Drawing.Point(0, 8);
            this.pnl_Head.Margin = new System.Windows.Forms.Padding(4);
            this.pnl_Head.Name = "pnl_Head";
            this.pnl_Head.Size = new System.Drawing.Size(1191, 60);
            this.pnl_Head.TabIndex = 3;
            this.pnl_Head.Text = "构件路径";
            // 
            // tbox_CompFilePath
            // 
            this.tbox_CompFilePath.Location = new System.Drawing.Point(117, 14);
            this.tbox_CompFilePath.Margin = new System.Windows.Forms.Padding(4);
            this.tbox_CompFilePath.Name = "tbox_CompFilePath";
            this.tbox_CompFilePath.ReadOnly = true;
            this.tbox_CompFilePath.Size = new System.Drawing.Size(1063, 28);
            this.tbox_CompFilePath.TabIndex = 0;
            // 
            // lbl_StandardDir
            // 
            this.lbl_StandardDir.AutoSize = true;
            this.lbl_StandardDir.Location = new System.Drawing.Point(18, 20);
            this.lbl_StandardDir.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbl_StandardDir.Name = "lbl_StandardDir";
            this.lbl_StandardDir.Size = new System.Drawing.Size(98, 18);
            this.lbl_StandardDir.TabIndex = 6;
            this.lbl_StandardDir.Text = "构建专业：";
            // 
            // FrmCreateComponent
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1191, 676);
            this.Controls.Add(this.pnl_Body_1);
            this.Controls.Add(this.pnl_Foot);
            this.Controls.Add(this.pnl_Head);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.ImeMode = System.Windows.Forms.ImeMode.On;
            this.Margin = new System.Windows.Forms.Padding(6);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmCreateComponent";
            this.Padding = new System.Windows.Forms.Padding(0, 8, 0, 0);
            this.Text = "拆分构件";
            this.pnl_Foot.ResumeLayout(false);
            this.pnl_Foot.PerformLayout();
            this.pnl_Body_1.ResumeLayout(false);
            this.grp_Layers.ResumeLayout(false);
            this.grp_Layers.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
            this.grp_LayerType.ResumeLayout(false);
            this.pnl_Body_2.ResumeLayout(false);
            this.pnl_Body_2.PerformLayout();
            this.pnl_Choose.ResumeLayout(false);
            this.pnl_Choose.PerformLayout();
            this.pnl_Head.ResumeLayout(false);
            this.pnl_Head.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Container for designer components. It is disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Panel pnl_Foot;
        private Button btn_Cancel;
        private Button btn_Confirm;
        private Panel pnl_Body_1;
        private DevExpress.XtraGrid.GridControl gridControl1;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView1;
        /// <summary>
        /// Checked at design time. Init calls its handler directly, so layers are scanned when the
        /// form opens.
        /// </summary>
        private RadioButton Rb_LayersFilterInSpec;
        private RadioButton Rb_IgnoreLayers;
        private DevExpress.XtraGrid.Columns.GridColumn col_Checked;
        private DevExpress.XtraGrid.Columns.GridColumn col_Name;
        private DevExpress.XtraGrid.Columns.GridColumn col_State;
        private Label lbl_CompName;
        /// <summary>
        /// A free-text box for the component name. Its list holds existing names from
        /// CreateCompList_Init.
        /// </summary>
        private ComboBox cbox_SaveFilePath;
        private Label lbl_Wd;
        private Label lbl_Flo;
        private Panel pnl_Body_2;
        private Button btn_Delete;
        private Button btn_Rest;
        private Button btn_Choos;
        private GroupBox grp_Layers;
        private GroupBox grp_LayerType;
        /// <summary>
        /// Layer template control. It shares the layer DataSet and the current row filter with the
        /// grid.
        /// </summary>
        private UCLayerTemplate uC_ChooseOptions1;
        /// <summary>
        /// Its checked state is applied to the visible rows only. Hidden rows are always cleared.
        /// </summary>
        private CheckBox chk_SelectAll;
        private Panel pnl_Head;
        /// <summary>
        /// Read-only display of the composed component path. For the folder-picker option it is
        /// also the source of the target folder.
        /// </summary>
        private TextBox tbox_CompFilePath;
        private Label lbl_StandardDir;
        /// <summary>
        /// A drop-down list whose items are added in Init. Its index selects how the component
        /// folder is built.
        /// </summary>
        private ComboBox cbox_RangeFilter;
        private CheckBox chk_ReverseInsert;
        private Panel pnl_Choose;
        /// <summary>
        /// Index 1 inserts the component as an overlay, and any other index attaches it.
        /// </summary>
        private ComboBox cbox_InsertMode;
        /// <summary>
        /// One display line per picked range, in ldenExtentses order. Its selected index picks the
        /// range to zoom to.
        /// </summary>
        private ListBox lstBox_RangeFilter;
        /// <summary>
        /// Decides whether xrefs are kept in the component and, when visible, whether the
        /// reference-level limit is checked.
        /// </summary>
        private CheckBox chk_KeepXref;
        /// <summary>
        /// Hidden at design time. It is shown only while ignore-layers mode is checked.
        /// </summary>
        private CheckBox cb_Refrash;
    }
}
