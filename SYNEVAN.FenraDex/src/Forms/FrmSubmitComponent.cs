/*
 * Builds a dialog that submits checked AutoCAD drawings, and the external references they use,
 * from their work area into a reference area. It can then register the uploads with workflow data
 * entities and start approval. InitControls loads flow settings and lays out the form. Each check
 * or uncheck in gvFilesTree runs BindNodeReferences, which keeps tbData filled with one annotated
 * row per reference. OnOkClick validates the selection, then calls SubmitTreeNode for each checked
 * node; SubmitTreeNode pushes each selected reference and then the main drawing through
 * SubmitFile, and all calls share one submitFiles list. Init reads cadKit, so it must run after
 * the constructor.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using SYNEVAN.FenraDex.Model;
using SYNEVAN.FenraDex.Forms;

using System.IO;
using Atool = Autodesk.AutoCAD.Interop;
using Aacmgd = Autodesk.AutoCAD.Interop.Common;

using acApp = Autodesk.AutoCAD.ApplicationServices.Application;
using SYNEVAN.FenraDex.CADExt;
using Autodesk.AutoCAD.Interop.Common;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// State lives for one submit session; sopDataEntities and processFiles survive across
    /// SubmitTreeNode calls, so several checked nodes can share the same data entities.
    /// </summary>
    public class FrmSubmitComponent : BaseForm
    {
        /// <summary>
        /// cadKit supplies the current node, menu, file and catalog ids, update-workflow mode and
        /// the completion callback; bimFile is created again on every OK click.
        /// </summary>
        private AutoCADKit cadKit; private BIMFile bimFile;
        /// <summary>
        /// Filled as strings by DataUtility.GetToComponentSetFlow; flag fields use "1" for true,
        /// and _isCreateFlow is compared against "sopNeedUpload" and "sopNoUpload".
        /// </summary>
        public string _dataid, _flowid, _flowname, _isCreateFlow, _canEditCreateFlowOption, _createFlowChecked, _sopChecked;
        /// <summary>
        /// sopCategory and the three flow arguments are passed through unchanged to
        /// BIMHelper.CreateDataEntity.
        /// </summary>
        private string sopCategory; private string sopDataEntity; private string flowArgument1; private string flowArgument2; private string flowArgument3;
        /// <summary>
        /// checkedNodes is refilled by BIMHelper.GetCheckedFiles before each use; selectedNode is
        /// set in the constructor and replaced when the tree is built.
        /// </summary>
        private TreeNode selectedNode; private List<TreeNode> checkedNodes;
        /// <summary>
        /// sopDataEntities maps an SOP value to the data entity created for it, so a second node
        /// with the same value reuses that entity and OnOkClick starts one approval per entry.
        /// processFiles is loaded on the first AddProcessFiles call and then kept for the rest of
        /// the form's life.
        /// </summary>
        private const string ReferrerText = "引用人"; private Dictionary<string, string> sopDataEntities = new Dictionary<string, string>(); private DataSet processFiles;
        private System.ComponentModel.IContainer components = null;
        #region// 设计器生成代码
        private Panel gbBottomPanel; private Panel gbSheetInfo; private GroupBox gbSubFiles; private GroupBox gbCheckModel;
        private Panel panel1; private Splitter splitter1; private TreeView gvFilesTree; private DataGridView tbData;
        private CheckBox chkCreateFlow; private Button btnCancel; private Button btnOk; private CheckBox chkModifyNoOwner; private Button
         btnRecipients; private TextBox txtRecipients; private CheckBox chkShowAllLocks; private DataGridViewCheckBoxColumn IsCheck; private
        DataGridViewTextBoxColumn FileStatusText; private DataGridViewTextBoxColumn RefDb; private DataGridViewTextBoxColumn
        WorkNodeText; private DataGridViewTextBoxColumn prjFolderText; private DataGridViewTextBoxColumn OwnerText;
        private DataGridViewTextBoxColumn RefCheckVersion; private DataGridViewTextBoxColumn FileNoAccent;
        /// <summary>
        /// Column bound to CheckOnly; ApplyFilter filters rows on this value.
        /// </summary>
        private DataGridViewTextBoxColumn CheckOnly;
        /// <summary>
        /// Shown only in update-workflow mode, where it takes the place of chkCreateFlow.
        /// </summary>
        private CheckBox chkAutoNext;
        #endregion
        /// <summary>
        /// 初始化UI
        /// </summary>
        public bool Init()
        {
            // False comes back only when the settings lookup reported an error, after that message
            // has been shown.
            if (!InitControls())
            { return false; }
            return true;
        }
        private bool InitControls()
        {
            string error = null;
            // Every flow setting comes back through an out parameter; a failure is reported only
            // through error.
            DataUtility.GetToComponentSetFlow(cadKit.MenuID, cadKit.FileID, cadKit.CatalogID,
                out _dataid, out _flowid, out _flowname, out _isCreateFlow,
                out _canEditCreateFlowOption, out _createFlowChecked, out _sopChecked,
                out sopCategory, out flowArgument1, out flowArgument2, out flowArgument3, ref error);
            // Any non-empty error stops here, before any control has been changed.
            if (!string.IsNullOrEmpty(error))
            {
                BIMHelper.ShowMessage(error);
                return false;
            }
            // Without a data id there is no data entity to attach a flow to. The flow option is
            // then forced to "sopNoUpload" so the create-flow checkbox is hidden.
            if (string.IsNullOrEmpty(_dataid))
            { _isCreateFlow = "sopNoUpload"; }
            // A cleared _dataid later makes StartApproval return early and hides the SOP panel in
            // the branch below.
            if (_isCreateFlow == "sopNoUpload")
            { _dataid = null; }

            // The three settings are independent: the checkbox can be visible, pre-checked by the
            // "1" flag, and still locked when editing is not allowed.
            chkCreateFlow.Visible = _isCreateFlow == "sopNeedUpload";
            chkCreateFlow.Checked = _createFlowChecked == "1";
            chkCreateFlow.Enabled = _canEditCreateFlowOption == "1";

            // The recipients button moves into the slot of the create-flow checkbox, which is
            // hidden whenever there is no data id.
            if (string.IsNullOrEmpty(_dataid))
            {
                panel1.Visible = false;
                splitter1.Visible = false;
                btnRecipients.Location = chkCreateFlow.Location;
            }
            else
            {
                // The configured entity is passed through CheckDefaultSOPDataID, and the result
                // decides whether the SOP panel is shown.
                sopDataEntity = BIMConfig.GetBIMValue("sopDataEntity");
                sopDataEntity = BIMHelper.CheckDefaultSOPDataID(sopDataEntity);

                panel1.Visible = !string.IsNullOrEmpty(sopDataEntity);
                splitter1.Visible = !string.IsNullOrEmpty(sopDataEntity);
                // The form shrinks by half the panel height only when there is no SOP entity and
                // no other task model. In every other case the SOP grid is built into panel1, even
                // when panel1 stays hidden because the entity is empty.
                if (string.IsNullOrEmpty(sopDataEntity) && !DataService.ExistsOtherTaskModel)
                {
                    Height -= panel1.Height / 2;
                }
                else
                {
                    int taskId = BIMHelper.GetTaskId(cadKit.CurrentNode);
                    BIMHelper.InitSOPVGrid(sopDataEntity, cadKit.CatalogID, panel1, taskId, sopCategory,
                        _sopChecked == "1", _dataid);
                }
            }
            // In update-workflow mode the SOP panel and create-flow option are hidden. Unchecking
            // chkCreateFlow makes IsCreateFlow return false, and chkAutoNext appears in its place,
            // checked by default.
            if (cadKit.IsUpdateWfFile)
            {
                panel1.Visible = false;
                chkCreateFlow.Visible = false;
                chkCreateFlow.Checked = false;
                chkAutoNext.Checked = true;

                chkAutoNext.Location = chkCreateFlow.Location;
                chkAutoNext.Visible = true;
            }

            // The handler is attached before the tree is built, so any node checked while it is
            // built already goes through BindNodeReferences.
            gvFilesTree.AfterCheck += new TreeViewEventHandler(OnFilesTreeAfterCheck);

            // Fills the tree from the current node, honouring the ignore and show id lists, and
            // replaces selectedNode with the node the helper selects.
            BIMHelper.CreateBySelectedNode(gvFilesTree, cadKit.CurrentNode, true, false,
                true, null, cadKit.ignore_fileids, cadKit.show_fileids, out selectedNode);

            // BindNodeReferences copies this value into each new row's IsCheck, so new reference
            // rows start selected.
            chkModifyNoOwner.Checked = true;
            // Sets the initial button text; later changes come through
            // chkCreateFlow.CheckedChanged.
            UpdateOkButtonText(null, null);
            return true;
        }
        /// <summary>
        /// 移除节点对应的引用文件记录
        /// </summary>
        private void RemoveNodeRows(DataView treeNodeData, TreeNode treeNode)
        {
            // The view is null before the first node has been bound.
            if (treeNodeData == null || treeNode == null)
            { return; }
            // Matching rows are collected first and deleted afterwards, so Rows is not changed
            // while it is being enumerated.
            List<DataRow> ds = new List<DataRow>();
            string filePath = BIMDesignPanel.Instance.GetFilePath(treeNode);
            foreach (DataRow dr in treeNodeData.Table.Rows)
            {
                // A row belongs to the node when its FileNoAccent equals the node's local file
                // path.
                if (dr["FileNoAccent"].ToString() == filePath)
                { ds.Add(dr); }
            }
            foreach (DataRow dr in ds)
            { dr.Delete(); }
            // AcceptChanges removes the rows marked Deleted from the table, so they no longer
            // count or get iterated.
            treeNodeData.Table.AcceptChanges();
            // Count is the filtered view count, so the grid also hides when only rows hidden by
            // the filter remain.
            if (treeNodeData.Count == 0)
            { HideSubFiles(); }
        }
        /// <summary>
        /// 绑定节点引用的文件列表
        /// </summary>
        private void BindNodeReferences(TreeNode treeNode)
        {
            // Runs on both check and uncheck: the node's old rows are always removed, and new ones
            // are added only while the node is checked.
            try
            {
                // Repaints the form before the slow reference lookup below.
                Refresh();
                if (treeNode == null)
                { return; }
                tbData.AutoGenerateColumns = false;
                string proj_id = WebService.s_Proj_id;
                TreeNode xrefRootNode = BIMDesignPanel.Instance.GetXRefRootNode();
                // Without a reference root, the area names needed for path rewriting are unknown,
                // so nothing is bound.
                if (xrefRootNode == null)
                {
                    Log.Write2("没有引用参照根节点");
                    return;
                }
                TreeNode workAreaNode = BIMDesignPanel.Instance.GetWorkAreaRootNode(
                    treeNode);
                RefCheckVersion.HeaderText = xrefRootNode.Text + "并置状态";
                chkShowAllLocks.Text = "已存在于" + xrefRootNode.Text + "中的文件";
                DataView subFileData = tbData.DataSource as DataView;
                // checkedNodes is refreshed here; the status column appears only when two or more
                // drawings are checked.
                BIMHelper.GetCheckedFiles(gvFilesTree, null, ref checkedNodes);
                FileStatusText.Visible = checkedNodes.Count > 1;
                // Removing first means re-checking a node never duplicates its rows, and
                // unchecking ends here.
                RemoveNodeRows(subFileData, treeNode);
                if (!treeNode.Checked)
                { return; }
                BIMDesignPanel.DesignNodeTag nodeTag = treeNode.Tag as BIMDesignPanel.DesignNodeTag;
                string filePath = BIMDesignPanel.Instance.GetFilePath(treeNode);
                // Only drawings that exist on disk and are DWG files are inspected for references.
                if (File.Exists(filePath) == false || BIMHelper.IsDWGFile(filePath) == false)
                { return; }
                //获取子节点的引用记录
                string prjFolderPath = BIMHelper.ShowProjectTab ? BIMDesignPanel.Instance.PrjNameDirectory : "";
                using (new Progress("正在获取引用文件"))
                {
                    // The query result must already contain FtpPath, RefCheckVersion,
                    // PrjFolderName, FileNoAccent and RefDwgFullPath, because these columns are
                    // read or written but not added below.
                    DataSet ds = BIMHelper.GetXrefReferences(nodeTag.GetFileID(), filePath, false);
                    if (ds != null)
                    {
                        // The added columns carry the per-row decision state that GetSubmitRows,
                        // GetCheckOnlyFileIds and SubmitTreeNode read later.
                        ds.Tables[0].Columns.Add("IsCheck", typeof(bool));
                        ds.Tables[0].Columns.Add("RefNodeKey", typeof(object));
                        ds.Tables[0].Columns.Add("LocalFilePath", typeof(string));
                        ds.Tables[0].Columns.Add("WorkNodeText", typeof(string));
                        ds.Tables[0].Columns.Add("FileStatusText", typeof(string));
                        ds.Tables[0].Columns.Add("CheckStatus", typeof(int));
                        ds.Tables[0].Columns.Add("Locked", typeof(int));
                        ds.Tables[0].Columns.Add("OwnerText", typeof(string));
                        ds.Tables[0].Columns.Add("OwnerNameText", typeof(string));
                        ds.Tables[0].Columns.Add("LockFileID", typeof(string));
                        ds.Tables[0].Columns.Add("CheckFtpPath", typeof(string));
                        ds.Tables[0].Columns.Add("RefFtpPath", typeof(string));
                        ds.Tables[0].Columns.Add("CheckVersion", typeof(string));
                        ds.Tables[0].Columns.Add("CheckFileID", typeof(int));
                        ds.Tables[0].Columns.Add("IsOtherPrjFile", typeof(int));
                        ds.Tables[0].Columns.Add("CheckOnly", typeof(int));
                        ds.Tables[0].Columns.Add("RefFileID", typeof(string));
                        foreach (DataRow dr in ds.Tables[0].Rows)
                        {
                            bool isCheck = false;
                            string ftpPath = dr["FtpPath"].ToString();
                            //是否已作为引用文件被其他图纸引用
                            bool inRef = ftpPath.Contains("/" + workAreaNode.Text + "/");
                            //参照区中的文件路径
                            string xrefFtpPath = ftpPath.Replace("/" + workAreaNode.Text + "/", "/" + xrefRootNode.Text + "/");
                            //根据FTP路径取本地文件ID、Version信息
                            DataRow drFile = DataUtility.GetFileRow(proj_id, ftpPath, false);
                            // Each local field falls back to -1 or null when there is no local
                            // file record.
                            int checkFileID = drFile == null ? -1 : Convert.ToInt32(drFile["FileID"]);
                            int checkVersion = drFile == null ? -1 : Convert.ToInt32(drFile["Version"]);
                            // isOtherPrjFile comes from the record's prj_id, and owner is read
                            // only for such records, so owner is null for files of the current
                            // project.
                            bool isOtherPrjFile = drFile != null && drFile["prj_id"].ToString() == "1";
                            string refBy = drFile == null ? null : drFile["FtpPath"].ToString();
                            string owner = !(isOtherPrjFile && drFile != null) ? null : drFile["Owner"].ToString();
                            //根据FTP路径取这个文件的最新信息
                            DataRow drLatestVersion = DataUtility.GetFileRow(proj_id, xrefFtpPath, true);
                            string lastVersionText = drLatestVersion == null ? null : drLatestVersion["Version"].ToString();
                            // A missing or empty version becomes -1, which is later displayed as
                            // "无".
                            int lastVersion = string.IsNullOrEmpty(lastVersionText) ? -1 : Convert.ToInt32(lastVersionText);
                            dr["LocalFilePath"] = filePath;
                            dr["RefNodeKey"] = treeNode;
                            dr["WorkNodeText"] = treeNode.Text;
                            dr["IsCheck"] = chkModifyNoOwner.Checked;
                            dr["CheckFtpPath"] = BIMHelper.GetFtpPath(ftpPath);
                            dr["CheckFileID"] = checkFileID;
                            dr["CheckVersion"] = (checkVersion == -1 ? "无" : checkVersion.ToString());
                            dr["RefCheckVersion"] = (lastVersion == -1 ? "无" : lastVersion.ToString());
                            dr["Locked"] = (inRef ? 1 : 0);
                            dr["RefFtpPath"] = xrefFtpPath;
                            // This overwrites IsOtherPrjFile by a case-insensitive prefix test.
                            // When ShowProjectTab is false the prefix is empty, every path
                            // matches, and the value is 0.
                            dr["IsOtherPrjFile"] = (ftpPath.ToLower().StartsWith(prjFolderPath.ToLower()) ? 0 : 1);
                            // Every row gets CheckOnly 1, so ApplyFilter lists these rows only
                            // while chkShowAllLocks is checked.
                            dr["CheckOnly"] = 1;
                            if (drLatestVersion != null)
                            { dr["RefFileID"] = drLatestVersion["FileID"]; }

                            // isLatestVersion stays true unless a branch below proves otherwise.
                            int latestVersionID = -1;
                            bool isLatestVersion = true;
                            // Change detection applies only to references in the work area. With
                            // no local record, the reference is unchanged. For the current user's
                            // own lock, a missing reference-area record means changed and not
                            // latest; share-disk mode always counts as latest; otherwise the
                            // server version check runs when the file id is positive. For another
                            // user's lock, the reference is changed only when no reference-area
                            // record exists.
                            if (inRef)
                            {
                                dr["LockFileID"] = owner;
                                dr["OwnerText"] = (string.IsNullOrEmpty(owner) ? null : DataUtility.GetUserName(owner));
                                if (drFile == null)
                                { isCheck = false; }
                                else
                                {
                                    if (owner == WebService.s_UserID)
                                    {
                                        if (drLatestVersion == null)
                                        {
                                            isCheck = true;
                                            isLatestVersion = false;
                                        }
                                        else if (BIMHelper.IsShareDiskMode2)
                                        {
                                            //共享盘模式
                                            isLatestVersion = true;
                                        }
                                        else if (checkFileID > 0)
                                        { isLatestVersion = BIMHelper.CheckIsLatestVersion(checkFileID, ftpPath + ".dwg", ref latestVersionID, false); }
                                        // Example: local version 5 against reference version 4
                                        // counts as changed even when the lock file itself is
                                        // unchanged.
                                        if (isLatestVersion)
                                        { isCheck = BIMHelper.CheckLockFileChanged(drFile) || checkVersion > lastVersion; }
                                    }
                                    else
                                    {
                                        if (drLatestVersion == null)
                                        { isCheck = true; }
                                    }
                                }
                            }
                            else
                            {
                                // For references outside the work area, the display name is looked
                                // up from the local record's FtpPath, and the reference is never
                                // treated as changed.
                                dr["OwnerNameText"] = (string.IsNullOrEmpty(refBy) ? null : DataUtility.GetUserName(refBy));
                                isCheck = false;
                            }
                            // The overrides below run in order, so a later one wins: read-only
                            // beats not-latest, and not-referenced is applied last.
                            dr["CheckStatus"] = (isCheck ? 1 : 0);
                            dr["FileStatusText"] = (isCheck ? "有修改" : "无修改");
                            if (drLatestVersion == null)
                            { dr["RefFileID"] = "无"; }
                            if (!isLatestVersion)
                            { dr["RefCheckVersion"] = "非最新版本"; }
                            // owner is null unless the local record marks another project, so
                            // current-project rows in use take this branch whenever the user id is
                            // non-null; they become unselected and read-only.
                            if (inRef && WebService.s_UserID != owner)
                            {
                                dr["IsCheck"] = false;
                                dr["RefCheckVersion"] = "只读打开";
                            }
                            if (!inRef)
                            {
                                dr["RefCheckVersion"] = "未被引用";
                                dr["RefFileID"] = "无";
                            }
                        }
                    }
                    // The first bind adopts the new table's default view; later binds import rows
                    // into that same table, keeping the existing view and its columns.
                    if (subFileData == null)
                    { subFileData = ds.Tables[0].DefaultView; }
                    else
                    {
                        foreach (DataRow dr in ds.Tables[0].Rows)
                        { subFileData.Table.ImportRow(dr); }
                    }
                    // Re-sorts and re-filters, and rebinding makes the grid pick up the imported
                    // rows.
                    ApplyFilter(subFileData);
                    tbData.DataSource = subFileData;
                }
            }
            catch (Exception ex)
            { Log.Write(ex); BIMHelper.ShowMessage("获取引用文件出错：" + ex.Message); }
        }
        /// <summary>
        /// Every check and uncheck rebinds that node's reference rows.
        /// </summary>
        private void OnFilesTreeAfterCheck(object sender, TreeViewEventArgs e)
        { BindNodeReferences(e.Node); }
        /// <summary>
        /// 根据勾选状态设置引用文件的提交标记
        /// </summary>
        private void OnModifyNoOwnerCheckedChanged(object sender, EventArgs e)
        {
            DataView subFileData = tbData.DataSource as DataView;
            if (subFileData != null)
            {
                foreach (DataRow dr in subFileData.Table.Rows)
                {
                    // Unlike the initial bind, which copies the checkbox as is, this selects only
                    // rows whose CheckStatus is "0" and whose IsOtherPrjFile is "0", and only
                    // while the box is checked.
                    dr["IsCheck"] = (chkModifyNoOwner.Checked &&
                        dr["CheckStatus"].ToString() == "0" &&
                        dr["IsOtherPrjFile"].ToString() == "0");
                }
            }
        }
        /// <summary>
        /// 标识不可提交的图纸行
        /// </summary>
        private void OnDataCellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // Runs only for the first column of data rows, once per paint, to set row-wide state.
            if (e.RowIndex > -1 && e.ColumnIndex == 0)
            {
                DataRowView dv = tbData.Rows[e.RowIndex].DataBoundItem
                    as DataRowView;
                // Rows whose project name is that literal are made read-only, so their IsCheck box
                // cannot be toggled.
                if (dv["PrjFolderName"].ToString() == "此项目之外的文件")
                {
                    tbData.Rows[e.RowIndex].ReadOnly = true;
                }
                // Rows matching either status literal are drawn in gray; this changes only their
                // appearance.
                if (dv["FileStatusText"].ToString() == "YZ_SP未修改" ||
                    dv["RefCheckVersion"].ToString() == "非最新版本")
                {
                    tbData.Rows[e.RowIndex].DefaultCellStyle.ForeColor = System.Drawing.Color.DarkGray;
                }
            }
        }
        /// <summary>
        /// 提交单个文件
        /// </summary>
        private int SubmitFile(bool UpdateFlags,
            string LocalFilePath, int FileID, string Locker, string RefLocalFilePath,
            bool useIsFlow,
            List<string> disabledFileIds,
            List<string> disabledVersions,
            List<string> submitFiles,
            TreeNode WorkNode, TreeNode RefNode,
            List<string> eraseXrefFullPaths
            )
        {
            // Returns the uploaded file id, or -1 when the file is skipped. The UI and server
            // steps below run in a fixed order: copy, rewrite, upload, record.
            int iL = 0, iVersion = 0;
            string strLocked = null;
            string proj_id = WebService.s_Proj_id;
            // Any locker other than the current user, including null, counts as another user's
            // lock.
            bool lockedByOther = Locker != WebService.s_UserID;
            // A submit publishes when it creates a flow or updates a workflow file; doPub then
            // decides between disabling and share-disk registration below.
            bool doPub = useIsFlow || cadKit.IsUpdateWfFile;
            string initDirectory;
            string prjFolderPath;
            string relativeFileName;

            // 获取相对设计师模块根目录的文件相对路径名称
            initDirectory = BIMDesignPanel.Instance.InitDirectory;
            prjFolderPath = BIMDesignPanel.Instance.PrjNameDirectory;
            // The dedupe key is the target path relative to the designer root; for example,
            // "C:\Design\Ref\a.dwg" under "C:\Design" becomes "Ref\a.dwg". The target must start
            // with initDirectory.
            relativeFileName = RefLocalFilePath.Substring(initDirectory.Length).Trim(new char[]
            {
                '\\'
            });
            // submitFiles is shared by every node in one OK click, so a reference used by several
            // drawings is submitted only once.
            if (submitFiles.Contains(relativeFileName))
            {
                return -1;
            }
            if (!File.Exists(LocalFilePath))
            {
                return -1;
            }
            FileID = BIMHelper.CheckFileID(FileID, LocalFilePath);
            // Normalization happens after the dedupe key is computed, so the key uses the path as
            // given by the caller.
            RefLocalFilePath = BIMHelper.CheckAndResetToLocalPrjNameDirectoryPath(RefLocalFilePath);
            // For another user's lock, the copy is skipped when the reference area already holds a
            // record for the target.
            if (lockedByOther)
            {
                DataRow dataRow = DataUtility.GetFileRow(proj_id, RefLocalFilePath, true);
                if (dataRow != null)
                {
                    return -1;
                }
            }

            // The folder is created and any open copy in AutoCAD is closed so the overwrite can
            // succeed. References inside the copy are then rewritten from the work node name to
            // the reference node name, with the caller's list passed as paths to erase.
            FileService.CreateDirectory(Path.GetDirectoryName(RefLocalFilePath));
            CadUtility.Close(RefLocalFilePath);
            FileService.CopyFile(LocalFilePath, RefLocalFilePath, true);
            CadUtility.UpdateXrefReferencePaths(RefLocalFilePath, prjFolderPath,
                WorkNode.Text, RefNode.Text, eraseXrefFullPaths, true);

            // The upload yields the new record id in iL and its version in iVersion, which the
            // rest of the method uses.
            bimFile.UploadDwgFile(RefLocalFilePath, ref iL, ref iVersion, ref strLocked);
            DataUtility.UpdateFromFileInfo(iL, FileID, this.Text,
                ref strLocked);

            // The key is recorded only after the upload, so a failed upload throws before the file
            // counts as submitted.
            submitFiles.Add(relativeFileName);

            // For another user's lock, the local copy is deleted, the new record is hidden for
            // that locker, and any tree node for the copy is removed.
            if (lockedByOther)
            {
                FileService.DeleteFile(RefLocalFilePath);

                DataUtility.UpdateFileHidden(iL, true, Locker);
                TreeNode newTreeNode = BIMDesignPanel.Instance.GetTreeNodeByPath(RefLocalFilePath);
                if (newTreeNode != null)
                {
                    newTreeNode.Remove();
                }
            }
            else
            {
                if (!doPub)
                {
                    DataUtility.UpdateFileHidden(iL, false);
                }
            }
            // Published uploads are disabled and collected for the workflow registration in
            // SubmitTreeNode; direct submits are registered as share-disk files instead.
            if (doPub)
            {
                disabledFileIds.Add(iL.ToString());
                disabledVersions.Add(iVersion.ToString());
                DataUtility.UpdateFileDisabled(iL, true);
            }
            else
            {
                DataUtility.AddPubShareDiskFile(iL, iVersion);
            }
            return iL;
        }
        /// <summary>
        /// 依次获取节点要提交的文件对象
        /// </summary>
        private List<DataRow> GetSubmitRows(TreeNode treeNode)
        {
            List<DataRow> list = new List<DataRow>();
            DataView subFileData = tbData.DataSource as DataView;
            if (subFileData != null)
            { foreach (DataRowView dv in subFileData) { if (dv["RefNodeKey"] == (object)treeNode && Convert.ToBoolean(dv["IsCheck"])) { list.Add(dv.Row); } } }
            return list;
        }
        /// <summary>
        /// 获取需检查的关联图纸
        /// </summary>
        private List<string> GetCheckOnlyFileIds(TreeNode treeNode)
        {
            List<string> files = new List<string>();
            DataView subFileData = tbData.DataSource as DataView;
            if (subFileData != null)
            {
                // Enumerates the whole table, not the filtered view. A row is collected when it is
                // unselected or read-only, or, while chkShowAllLocks is checked, when its
                // LockFileID is "无". The collected RefFileID values may themselves be "无".
                foreach (DataRow dr in subFileData.Table.Rows)
                {
                    if (dr["RefNodeKey"] == (object)treeNode)
                    {
                        bool checkOnly = !Convert.ToBoolean(dr["IsCheck"]) || dr["RefCheckVersion"].ToString() == "只读打开";
                        if (chkShowAllLocks.Checked && dr["LockFileID"].ToString() == "无")
                        { checkOnly = true; }
                        if (checkOnly)
                        { files.Add(dr["RefFileID"].ToString()); }
                    }
                }
            }
            return files;
        }
        /// <summary>
        /// 添加可能被节点引用的文件ID和版本号
        /// </summary>
        private void AddProcessFiles(string treeNodeID,
            List<string> disabledFileIds,
            List<string> disabledVersions)
        {
            // Loaded for the first node ID only; later calls with other IDs reuse that cached
            // result.
            if (processFiles == null)
            { processFiles = DataUtility.GetProcessFiles(treeNodeID); }
            if (processFiles.Tables[0].Rows.Count > 0)
            {
                DataRow dr = processFiles.Tables[0].Rows[0];
                // The first row holds two parallel comma lists: ids in ActiveLocalFilePath and
                // versions in LocalFilePath, paired by position.
                string fileIds = dr["ActiveLocalFilePath"].ToString();
                string versions = dr["LocalFilePath"].ToString();
                if (!string.IsNullOrEmpty(fileIds) && !string.IsNullOrEmpty(versions))
                {
                    string[] fileIdArr = fileIds.Split(',');
                    string[] versionArr = versions.Split(',');
                    // Walking backwards and inserting at index 0 keeps the stored order at the
                    // front. Ids "7,8" with versions "1,2" and empty lists give [7,8] and [1,2]. A
                    // pair is skipped only when its id and its version are each already present
                    // somewhere.
                    for (int i = fileIdArr.Length - 1; i >= 0; i--)
                    {
                        if (!disabledFileIds.Contains(fileIdArr[i]) ||
                            !disabledVersions.Contains(versionArr[i]))
                        {
                            disabledFileIds.Insert(0, fileIdArr[i]);
                            disabledVersions.Insert(0, versionArr[i]);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 提交树节点
        /// </summary>
        private void SubmitTreeNode(Progress processBar,
            TreeNode treeNode, bool useIsFlow,
            List<string> bimMsgRecipients,
            List<string> submitFiles,
            TreeNode WorkNode, TreeNode RefNode
            )
        {
            // The row and column values come from GetTaskId and feed data entity creation and
            // workflow registration.
            int iLocksRow = 0, iLocksColumn = 0;
            string strLocked = null;
            string proj_id = WebService.s_Proj_id;
            // The disabled id and version lists are per node; they collect every published upload
            // of this node for its workflow record.
            List<string> disabledFileIds = new List<string>();
            List<string> disabledVersions = new List<string>();
            bool doPub = useIsFlow || cadKit.IsUpdateWfFile;
            string localFilePath = BIMDesignPanel.Instance.GetFilePath(treeNode);
            if (!File.Exists(localFilePath))
            { return; }
            // Both lists are read before any upload, so they reflect the grid as it stood when OK
            // was pressed.
            List<DataRow> drs = GetSubmitRows(treeNode);
            List<string> checkFileIDs = GetCheckOnlyFileIds(treeNode);
            BIMHelper.GetTaskId(treeNode, out iLocksRow, out iLocksColumn);
            BIMDesignPanel.DesignNodeTag nodeTag = treeNode.Tag as BIMDesignPanel.DesignNodeTag;
            // Each node advances the bar three times (before components, before references, before
            // the main drawing) plus once per submitted row, which matches the count in OnOkClick.
            processBar.Next();
            BIMHelper.CheckAndUploadComponents(bimFile, nodeTag.GetFileID(), localFilePath);

            processBar.Next();
            // 如果图纸已经发生变更,需要重新上传
            if (BIMHelper.CheckLockFileChanged(localFilePath))
            { bimFile.UploadDwgFile(localFilePath, ref strLocked); }
            // Rows are processed in the reverse of the view's sort order.
            drs.Reverse();
            foreach (DataRow dr in drs)
            {
                processBar.Next();
                bool isCleanFile = dr["CheckStatus"].ToString() == "0";
                // Unchanged references are copied and uploaded to their RefDwgFullPath. Changed
                // ones are not copied; without publishing, their existing reference record is
                // re-enabled and registered with version -1. Rows without a reference record are
                // skipped.
                if (isCleanFile)
                {
                    // 如果图纸没有变更,则直接提交
                    SubmitFile(false,
                        dr["LocalFilePath"].ToString(),
                        Convert.ToInt32(dr["CheckFileID"]),
                        dr["LockFileID"].ToString(),
                        dr["RefDwgFullPath"].ToString(),
                        useIsFlow,
                        disabledFileIds, disabledVersions, submitFiles, WorkNode, RefNode,
                        checkFileIDs);
                }
                else
                {
                    if (dr["RefFileID"] == DBNull.Value || dr["RefFileID"].ToString() == "无")
                    { continue; }
                    int disableFileID = Convert.ToInt32(dr["RefFileID"]);
                    if (!doPub)
                    {
                        // 覆盖式提交时解除之前升版的文档为最新版本
                        DataUtility.UpdateFileDisabled(disableFileID, false);
                        DataUtility.AddPubShareDiskFile(disableFileID, -1);
                    }
                }
            }
            processBar.Next();
            //
            // 主设计图本身不再单独显示,与其他引用一起处理,这样避免一张图文件下的参照文件名称重复导致无法提交
            string prjFolderPath = localFilePath.Replace(@"\" + WorkNode.Text + @"\", @"\" + RefNode.Text + @"\");
            int fileID = SubmitFile(true,
                localFilePath, nodeTag.GetFileID(), nodeTag.GetLocker(), prjFolderPath,
                useIsFlow,
                disabledFileIds, disabledVersions, submitFiles, WorkNode, RefNode,
                checkFileIDs);

            // Publishing attaches an abstract, a zipped export and the recipients to workflow
            // data.
            if (doPub)
            {
                string strVersion = null;
                int iL = 0;
                int iVersion = 0;
                string filePath;
                string bimMessage = DataUtility.GetFileAbstract(fileID, ref iVersion, ref iL);    // 得到提交参照文件的摘要
                filePath = BIMHelper.CheckAndResetToLocalPrjNameDirectoryPath(prjFolderPath);
                string strZipAffixID = BIMHelper.ExportAndUploadZipFile(bimFile, null,
                    filePath, out strVersion);
                string recipients = DataUtility.Join(bimMsgRecipients);   // 消息接收者

                // In update-workflow mode, existing process-file rows for the entity are updated;
                // a new row is added only when none exist. The entity's recipient fields are then
                // updated.
                if (cadKit.IsUpdateWfFile)
                {
                    string wfDataEntity = cadKit.WfDataEntity;
                    DataSet wfProcessFiles = DataUtility.GetProcessFiles(fileID, wfDataEntity);
                    AddProcessFiles(wfDataEntity, disabledFileIds, disabledVersions);
                    if (wfProcessFiles.Tables[0].Rows.Count == 0)
                    {
                        DataUtility.AddWfProcessFiles(wfDataEntity, null, -1,
                            fileID, iVersion, bimMessage, strZipAffixID,
                            null, null, null, null, strVersion,
                            iLocksColumn,
                            disabledFileIds, disabledVersions,
                            ref strLocked);
                    }
                    else
                    {
                        foreach (DataRow item in wfProcessFiles.Tables[0].Rows)
                        {
                            DataUtility.UpdateZipAffixID(Convert.ToInt32(item["ID"]),
                                strZipAffixID,
                                null, iVersion, bimMessage, null, null, null, strVersion,
                                disabledFileIds, disabledVersions);
                        }
                    }
                    UpdateRecipientFields(wfDataEntity, recipients);
                }
                else
                {
                    // Otherwise the file is added to one data entity per selected SOP value, each
                    // created once and reused through sopDataEntities.
                    string classCode = BIMHelper.GetSheetClassCode(panel1);
                    List<string> lstSopValues = BIMHelper.GetSOPValues(panel1, true);
                    foreach (string sopValue in lstSopValues)
                    {
                        string dataEntity;
                        if (this.sopDataEntities.ContainsKey(sopValue))
                        { dataEntity = sopDataEntities[sopValue]; }
                        else
                        {
                            dataEntity = BIMHelper.CreateDataEntity(_dataid, sopValue,
                                iLocksRow, iLocksColumn, sopCategory, classCode, null, recipients,
                                flowArgument1, flowArgument2, flowArgument3);
                            sopDataEntities[sopValue] = dataEntity;
                        }
                        DataUtility.AddWfProcessFiles(dataEntity, null, -1,
                            fileID, iVersion, bimMessage, strZipAffixID,
                            null, null, null, null, strVersion,
                            iLocksColumn,
                            disabledFileIds, disabledVersions,
                            ref strLocked);
                    }
                }
            }
        }
        /// <summary>
        /// 更新消息接收者字段
        /// </summary>
        private void UpdateRecipientFields(string dataEntity, string maintenanceUnit)
        {
            // Does nothing when no recipients were chosen.
            if (string.IsNullOrEmpty(maintenanceUnit)) { return; }
            // Only the first row of the opened entity is changed.
            DataSet ds = DataService.OpenDataEntity2(_dataid, dataEntity);
            if (ds != null && ds.Tables[0].Rows.Count > 0)
            {
                bool isUpdate = false;
                string keyID = null;
                DataRow dr = ds.Tables[0].Rows[0];
                DataModel dm = DataService.GetDataModel(_dataid);
                foreach (DataColumnModel dcm in dm.Columns)
                {
                    // Every model column whose default value is "BIMHelper.GetPartner", compared
                    // case-insensitively, receives the recipients. The row is saved only if at
                    // least one column matched.
                    if (string.Equals(dcm.DefaultValue, "BIMHelper.GetPartner", StringComparison.OrdinalIgnoreCase))
                    {
                        isUpdate = true;
                        dr[dcm.ColumnName] = maintenanceUnit;
                    }
                }
                if (isUpdate)
                { DataService.UpdateDataView(_dataid, ds, out keyID); }
            }
        }
        /// <summary>
        /// 发起审批
        /// </summary>
        private void StartApproval(string dataEntity)
        {
            // Approval needs both a data id and a flow id; without either, nothing happens.
            if (string.IsNullOrEmpty(_dataid)) { return; }
            if (string.IsNullOrEmpty(_flowid)) { return; }
            int xformInstID = -1; string url = null, message = null;
            // The progress is disposed before a work item window or error message opens, so it
            // does not stay over them.
            using (Progress bar = new Progress("正在发起审批..."))
            {
                bool ok = FlowService.CreateWfInstance(_flowid, dataEntity, out xformInstID, out url, out message);
                if (ok)
                {
                    if (BIMConfig.IsComponentFlowNoShowForm)
                    {
                        bar.Dispose();
                        FlowService.OpenSendWorkItem(xformInstID, 1, true, false);
                    }
                    else
                    { FlowService.OpenWorkflowItem(url, xformInstID, false, true); }
                }
                else { bar.Dispose(); BIMHelper.ShowMessage(message); }
            }
        }
        /// <summary>
        /// 获取引用文件中勾选的文件个数
        /// </summary>
        private int GetCheckedRefCount()
        {
            int i = 0;
            DataView dataview = tbData.DataSource as DataView;
            if (dataview != null)
            {
                foreach (DataRow dr in dataview.Table.Rows)
                {
                    // DBNull rows are skipped. The count covers the whole table, including rows
                    // hidden by the filter.
                    if (dr["IsCheck"] == DBNull.Value) { continue; }
                    if (Convert.ToBoolean(dr["IsCheck"]))
                    { ++i; }
                }
            }
            return i;
        }
        /// <summary>
        /// 是否创建流程
        /// </summary>
        private bool IsCreateFlow()
        {
            // Visibility is required, so a checkbox left checked but hidden never starts a flow.
            return chkCreateFlow.Visible && chkCreateFlow.Checked;
        }

        /// <summary>
        /// Validations run in order and any failure returns early; finally re-enables the button on
        /// every path.
        /// </summary>
        private void OnOkClick(object sender, EventArgs e)
        {
            try
            {
                // Disabling the button blocks a second submit while this one runs.
                this.btnOk.Enabled = false;

                bimFile = new BIMFile(this.Text);
                BIMDesignPanel bimDesign = BIMDesignPanel.Instance;
                // SOP values are validated only when a flow will be created, an SOP entity is
                // configured, and the panel is shown or the config demands values.
                if ((panel1.Visible || BIMConfig.isSOPValueRequired) && IsCreateFlow() && !string.IsNullOrEmpty(sopDataEntity))
                {   //校验分类编号字段的值 
                    if (!BIMHelper.CheckSopValues(panel1, this._sopChecked == "1", true))
                    { return; }
                }
                BIMHelper.GetCheckedFiles(gvFilesTree, null, ref checkedNodes);
                if (checkedNodes.Count == 0)
                {
                    BIMHelper.ShowMessage("还没有检出图纸"); gvFilesTree.Focus();
                    return;
                }

                // In update-workflow mode the latest files are fetched first, and a failure stops
                // the submit.
                if (cadKit.IsUpdateWfFile)
                {
                    bool ok = BIMDesignPanel.Instance.CheckSubmitAndGetLatestFiles(bimFile, checkedNodes);
                    if (!ok) { return; }
                }

                bool isCheckVersionOk = DwgHelper.CheckSubmitFileVersion(checkedNodes, this.Text);
                if (!isCheckVersionOk)
                { return; }

                string prjMainFolderPath = bimDesign.PrjNameDirectory;
                int allowXrefsLevel = BIMConfig.AllowXrefsLevel;
                // A level limit of 0 or less skips this check. With a limit of 3, a drawing with 2
                // reference levels gives 2 + 1 >= 3 and asks; Cancel stops before any upload.
                if (allowXrefsLevel > 0)
                {
                    using (Progress bar = new Progress(checkedNodes.Count, "检查图纸引用层次"))
                    {
                        foreach (TreeNode tn in checkedNodes)
                        {
                            bar.Next();
                            string localFilePath = FrmSelectXrefs.GetFilePath(tn);
                            int levels = CadUtility.GetXrefLevels(localFilePath, prjMainFolderPath);
                            if (levels + 1 >= allowXrefsLevel)
                            {
                                bar.Hide();
                                DialogResult dlgRes = BIMHelper.ShowQuestion("即将加入远程协同系统的图纸\""
                                    + tn.Text + "\"引用层次多于" + allowXrefsLevel.ToString()
                                    + "个，可能无法进行远程协同，是否强制继续？",
                                    MessageBoxButtons.OKCancel);
                                if (dlgRes == DialogResult.Cancel)
                                { return; }
                                bar.Show();
                            }
                        }
                    }
                }

                List<string> recipients = null;
                List<string> submitFiles = new List<string>();
                bool useIsFlow = this.IsCreateFlow();
                // The reference root and the work root of the first checked node are used for
                // every node's path rewriting.
                TreeNode xrefNode = BIMDesignPanel.Instance.GetXRefRootNode();
                TreeNode treeNode = BIMDesignPanel.Instance.GetWorkAreaRootNode(checkedNodes[0]);
                // Example: 2 checked drawings and 5 selected references give 2 * 3 + 5 = 11 steps.
                int iBarCount = (checkedNodes.Count * 3)  // 每个节点需要循环取得子节点数 + 每个节点转换成图档数 + 提交数
                    + GetCheckedRefCount();  // 提交引用的数量
                using (Progress processBar = new Progress(iBarCount, "提交文件 " + this.Text + "..."))
                {
                    // Recipient ids come from the Tag set by OnRecipientsClick; the value is null
                    // if none were ever chosen.
                    recipients = txtRecipients.Tag as List<string>; // 用户选择的消息接收者
                    foreach (TreeNode item2 in checkedNodes)
                    {
                        SubmitTreeNode(processBar,
                            item2, useIsFlow, recipients,
                            submitFiles, treeNode, xrefNode);
                    }
                }
                // On the flow path, one approval starts per data entity created during submission,
                // and no success message is shown.
                if (useIsFlow)
                {
                    foreach (string key in sopDataEntities.Keys)
                    {
                        string dataEntity2 = sopDataEntities[key];
                        StartApproval(dataEntity2);
                    }
                }
                else
                {
                    // A message is sent only outside update-workflow mode, with chosen recipients
                    // and at least one submitted file; it has one line for a single file, or a
                    // header plus one line per file.
                    if (!cadKit.IsUpdateWfFile && recipients != null && submitFiles.Count > 0)
                    {
                        using (new Progress("正在发送即时消息"))
                        {
                            List<string> imContent = new List<string>();
                            if (submitFiles.Count == 1)
                            { imContent.Add(WebService.s_UserName + "提交了" + submitFiles[0] + "当前文件"); }
                            else
                            {
                                imContent.Add(WebService.s_UserName + "提交了当前文件和关联文件");
                                foreach (string filePath in submitFiles)
                                { imContent.Add("  * " + filePath + "已被提交"); }
                            }
                            IMService.SendEZXaiMessage(DataUtility.Join(recipients), DataUtility.Join(imContent, "\r\n"));
                        }
                    }
                    // Auto-advance opens the current workflow task from cadKit.WfTaskRow instead
                    // of showing a success message.
                    if (cadKit.IsUpdateWfFile && chkAutoNext.Visible && chkAutoNext.Checked)
                    {
                        int xformInstID = Convert.ToInt32(cadKit.WfTaskRow["ID"]);
                        string url = cadKit.WfTaskRow["Url"].ToString();
                        if (BIMConfig.IsComponentFlowNoShowForm)
                        { FlowService.OpenSendWorkItem(xformInstID, 1, false, true); }
                        else { FlowService.OpenWorkflowItem(url, xformInstID, false); }
                    }
                    else
                    { BIMHelper.ShowMessage(cadKit.IsUpdateWfFile ? "图纸回编成功" : "图纸提交成功"); }
                }
                // The completion callback runs before the form closes with OK.
                if (cadKit.Completed != null)
                { cadKit.Completed(); }
                this.DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            { Log.Write(ex); BIMHelper.ShowMessage(this.Text + "操作失败!" + ex.Message); }
            finally
            {
                this.btnOk.Enabled = true;
            }
        }
        private void OnCancelClick(object sender, EventArgs e)
        {
            // Closes without submitting anything.
            this.DialogResult = DialogResult.Cancel; Close();
        }
        private void OnRecipientsClick(object sender, EventArgs e)
        {
            try
            {
                string proj_id = WebService.s_Proj_id;
                // Earlier ids are read from btnRecipients.Tag. The new choice is stored as ids in
                // txtRecipients.Tag, which OnOkClick reads, and as names in the text box.
                List<string> selectedUserIDsOrigin = btnRecipients.Tag as List<string>;
                // The user list is scoped to the current node's "Bimid" task id.
                string nodeID = BIMHelper.GetTaskId(cadKit.CurrentNode, "Bimid");
                using (FrmTeamNodeUsers teamUsers = new FrmTeamNodeUsers(proj_id, nodeID, selectedUserIDsOrigin))
                {
                    if (teamUsers.ShowDialog() == DialogResult.OK)
                    {
                        List<string> selectedUserIDs = null, selectedUserNames = null;
                        teamUsers.GetSelectedUsers(out selectedUserIDs, out selectedUserNames);
                        txtRecipients.Text = DataUtility.Join(selectedUserNames);
                        txtRecipients.Tag = selectedUserIDs;
                    }
                }
            }
            catch (Exception ex)
            { Log.Write(ex); BIMHelper.ShowMessage("获取引用人操作失败!"); }
        }
        private void OnShowAllLocksCheckedChanged(object sender, EventArgs e)
        {
            // Re-runs the filter so toggling the box shows or hides CheckOnly = 1 rows.
            DataView listData = tbData.DataSource as DataView;
            if (listData != null)
            {
                ApplyFilter(listData);
            }
        }

        private void ApplyFilter(DataView listData)
        {
            // Sorted by project, then status descending, then file; the filter always keeps
            // CheckOnly = 0 rows and adds CheckOnly = 1 rows while the box is checked.
            listData.Sort = "PrjFolderName ASC, FileStatusText DESC, FileNoAccent ASC";
            listData.RowFilter = "CheckOnly= 0";
            if (chkShowAllLocks.Checked)
            { listData.RowFilter += " OR CheckOnly = 1"; }
            // An empty filtered view hides the reference grid and lets the tree fill the space.
            if (listData.Count == 0)
            { HideSubFiles(); }
            else
            { ShowSubFiles(); }
        }

        private void ShowSubFiles()
        {
            // The tree group is docked left at 255 pixels so the reference grid gets the rest.
            gbCheckModel.Dock = DockStyle.Left;
            gbCheckModel.Width = 255;
            gbSubFiles.Show();
        }

        private void HideSubFiles()
        {
            gbSubFiles.Hide();
            gbCheckModel.Dock = DockStyle.Fill;
        }
        /// <summary>
        /// 处理单元格格式
        /// </summary>
        private void OnDataCellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0)
            { return; }
            // Only a column bound to CheckOnly's neighbour CheckStatus is rewritten: its integer
            // is shown as the text from GetXrefStatusText, and null values are left alone.
            string dataPropertyName = tbData.Columns[e.ColumnIndex].DataPropertyName;
            if (string.Equals(dataPropertyName, "CheckStatus",
                StringComparison.OrdinalIgnoreCase))
            {
                if (e.Value == null)
                { return; }
                e.Value = CadUtility.GetXrefStatusText(Convert.ToInt32(e.Value));
            }
        }
        /// <summary>
        /// 根据自动发起流程处理按钮
        /// </summary>
        private void UpdateOkButtonText(object sender, EventArgs e)
        {
            // Reads _isCreateFlow instead of IsCreateFlow, so the text depends only on the setting
            // and the checked state.
            btnOk.Text = (_isCreateFlow == "sopNeedUpload" && chkCreateFlow.Checked ? "提交并发起审批" : "提交");
        }
        protected override void Dispose(bool disposing)
        {
            // components is disposed only when it was assigned.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        public FrmSubmitComponent(AutoCADKit kit)
        {
            // Controls must exist before cadKit is stored; Init must still be called to load
            // settings and fill the tree.
            InitializeComponent();
            cadKit = kit;
            bimFile = new BIMFile(this.Text);
            selectedNode = kit.CurrentNode;
        }

        /// <summary>
        /// 布局控件
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmSubmitComponent));
            this.gbBottomPanel = new System.Windows.Forms.Panel();
            this.gbSubFiles = new System.Windows.Forms.GroupBox();
            this.chkShowAllLocks = new System.Windows.Forms.CheckBox();
            this.chkModifyNoOwner = new System.Windows.Forms.CheckBox();
            this.tbData = new System.Windows.Forms.DataGridView();
            this.IsCheck = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.FileStatusText = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.RefDb = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.WorkNodeText = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.prjFolderText = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.OwnerText = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.RefCheckVersion = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.FileNoAccent = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CheckOnly = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.gbCheckModel = new System.Windows.Forms.GroupBox();
            this.gvFilesTree = new System.Windows.Forms.TreeView();
            this.gbSheetInfo = new System.Windows.Forms.Panel();
            this.chkAutoNext = new System.Windows.Forms.CheckBox();
            this.txtRecipients = new System.Windows.Forms.TextBox();
            this.btnRecipients = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.chkCreateFlow = new System.Windows.Forms.CheckBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.gbBottomPanel.SuspendLayout();
            this.gbSubFiles.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbData)).BeginInit();
            this.gbCheckModel.SuspendLayout();
            this.gbSheetInfo.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbBottomPanel
            // 
            this.gbBottomPanel.Controls.Add(this.gbSubFiles);
            this.gbBottomPanel.Controls.Add(this.gbCheckModel);
            this.gbBottomPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbBottomPanel.Location = new System.Drawing.Point(0, 270);
            this.gbBottomPanel.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.gbBottomPanel.Name = "gbBottomPanel";
            this.gbBottomPanel.Padding = new System.Windows.Forms.Padding(0, 4, 0, 0);
            this.gbBottomPanel.Size = new System.Drawing.Size(1491, 379);
            this.gbBottomPanel.TabIndex = 0;
            // 
            // gbSubFiles
            // 
            this.gbSubFiles.Controls.Add(this.chkShowAllLocks);
            this.gbSubFiles.Controls.Add(this.chkModifyNoOwner);
            this.gbSubFiles.Controls.Add(this.tbData);
            this.gbSubFiles.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbSubFiles.Location = new System.Drawing.Point(375, 4);
            this.gbSubFiles.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.gbSubFiles.Name = "gbSubFiles";
            this.gbSubFiles.Padding = new System.Windows.Forms.Padding(4, 12, 4, 4);
            this.gbSubFiles.Size = new System.Drawing.Size(1116, 375);
            this.gbSubFiles.TabIndex = 1;
            this.gbSubFiles.TabStop = false;
            this.gbSubFiles.Text = "已存在于主设计图纸中的文件";
            // 
            // chkShowAllLocks
            // 
            this.chkShowAllLocks.AutoSize = true;
            this.chkShowAllLocks.Location = new System.Drawing.Point(696, 2);
            this.chkShowAllLocks.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.chkShowAllLocks.Name = "chkShowAllLocks";
            this.chkShowAllLocks.Size = new System.Drawing.Size(232, 22);
            this.chkShowAllLocks.TabIndex = 2;
            this.chkShowAllLocks.Text = "显示此项目之外的已检出文件";
            this.chkShowAllLocks.UseVisualStyleBackColor = true;
            this.chkShowAllLocks.CheckedChanged += new System.EventHandler(this.OnShowAllLocksCheckedChanged);
            // 
            // chkModifyNoOwner
            // 
            this.chkModifyNoOwner.AutoSize = true;
            this.chkModifyNoOwner.Location = new System.Drawing.Point(978, 2);
            this.chkModifyNoOwner.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.chkModifyNoOwner.Name = "chkModifyNoOwner";
            this.chkModifyNoOwner.Size = new System.Drawing.Size(106, 22);
            this.chkModifyNoOwner.TabIndex = 1;
            this.chkModifyNoOwner.Text = "检出人为无";
            this.chkModifyNoOwner.UseVisualStyleBackColor = true;
            this.chkModifyNoOwner.CheckedChanged += new System.EventHandler(this.OnModifyNoOwnerCheckedChanged);
            // 
            // tbData
            // 
            this.tbData.AllowUserToAddRows = false;
            this.tbData.AllowUserToDeleteRows = false;
            this.tbData.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.tbData.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.IsCheck,
            this.FileStatusText,
            this.RefDb,
            this.WorkNodeText,
            this.prjFolderText,
            this.OwnerText,
            this.RefCheckVersion,
            this.FileNoAccent,
            this.CheckOnly});
            this.tbData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbData.Location = new System.Drawing.Point(4, 33);
            this.tbData.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tbData.Name = "tbData";
            this.tbData.RowHeadersWidth = 62;
            this.tbData.RowTemplate.Height = 23;
            this.tbData.Size = new System.Drawing.Size(1108, 338);
            this.tbData.TabIndex = 0;
            this.tbData.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.OnDataCellFormatting);
            this.tbData.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.OnDataCellPainting);
            // 
            // IsCheck
            // 
            this.IsCheck.DataPropertyName = "IsCheck";
            this.IsCheck.HeaderText = "提交引用";
            this.IsCheck.MinimumWidth = 8;
            this.IsCheck.Name = "IsCheck";
            this.IsCheck.Width = 50;
            // 
            // FileStatusText
            // 
            this.FileStatusText.DataPropertyName = "FileStatusText";
            this.FileStatusText.HeaderText = "图纸状态";
            this.FileStatusText.MinimumWidth = 8;
            this.FileStatusText.Name = "FileStatusText";
            this.FileStatusText.ReadOnly = true;
            this.FileStatusText.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.FileStatusText.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.FileStatusText.Width = 150;
            // 
            // RefDb
            // 
            this.RefDb.DataPropertyName = "RefDwgName";
            this.RefDb.HeaderText = "图纸";
            this.RefDb.MinimumWidth = 8;
            this.RefDb.Name = "RefDb";
            this.RefDb.ReadOnly = true;
            this.RefDb.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.RefDb.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.RefDb.Width = 150;
            // 
            // WorkNodeText
            // 
            this.WorkNodeText.DataPropertyName = "WorkNodeText";
            this.WorkNodeText.HeaderText = "主设计图";
            this.WorkNodeText.MinimumWidth = 8;
            this.WorkNodeText.Name = "WorkNodeText";
            this.WorkNodeText.ReadOnly = true;
            this.WorkNodeText.Width = 80;
            // 
            // prjFolderText
            // 
            this.prjFolderText.DataPropertyName = "PrjFolderName";
            this.prjFolderText.HeaderText = "文件所在的项目";
            this.prjFolderText.MinimumWidth = 8;
            this.prjFolderText.Name = "prjFolderText";
            this.prjFolderText.ReadOnly = true;
            this.prjFolderText.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.prjFolderText.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.prjFolderText.Width = 80;
            // 
            // OwnerText
            // 
            this.OwnerText.DataPropertyName = "OwnerText";
            this.OwnerText.HeaderText = "检出人";
            this.OwnerText.MinimumWidth = 8;
            this.OwnerText.Name = "OwnerText";
            this.OwnerText.ReadOnly = true;
            this.OwnerText.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.OwnerText.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.OwnerText.Width = 80;
            // 
            // RefCheckVersion
            // 
            this.RefCheckVersion.DataPropertyName = "RefCheckVersion";
            this.RefCheckVersion.HeaderText = "检出版本";
            this.RefCheckVersion.MinimumWidth = 8;
            this.RefCheckVersion.Name = "RefCheckVersion";
            this.RefCheckVersion.ReadOnly = true;
            this.RefCheckVersion.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.RefCheckVersion.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.RefCheckVersion.Width = 80;
            // 
            // FileNoAccent
            // 
            this.FileNoAccent.DataPropertyName = "FileNoAccent";
            this.FileNoAccent.HeaderText = "Column1";
            this.FileNoAccent.MinimumWidth = 8;
            this.FileNoAccent.Name = "FileNoAccent";
            this.FileNoAccent.ReadOnly = true;
            this.FileNoAccent.Visible = false;
            this.FileNoAccent.Width = 80;
            // 
            // CheckOnly
            // 
            this.CheckOnly.DataPropertyName = "CheckOnly";
            this.CheckOnly.HeaderText = "是否对应本地图纸";
            this.CheckOnly.MinimumWidth = 8;
            this.CheckOnly.Name = "CheckOnly";
            this.CheckOnly.ReadOnly = true;
            this.CheckOnly.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.CheckOnly.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.CheckOnly.Width = 300;
            // 
            // gbCheckModel
            // 
            this.gbCheckModel.Controls.Add(this.gvFilesTree);
            this.gbCheckModel.Dock = System.Windows.Forms.DockStyle.Left;
            this.gbCheckModel.Location = new System.Drawing.Point(0, 4);
            this.gbCheckModel.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.gbCheckModel.Name = "gbCheckModel";
            this.gbCheckModel.Padding = new System.Windows.Forms.Padding(4, 12, 4, 4);
            this.gbCheckModel.Size = new System.Drawing.Size(375, 375);
            this.gbCheckModel.TabIndex = 0;
            this.gbCheckModel.TabStop = false;
            this.gbCheckModel.Text = "本次需要检出的图纸";
            // 
            // gvFilesTree
            // 
            this.gvFilesTree.CheckBoxes = true;
            this.gvFilesTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gvFilesTree.Location = new System.Drawing.Point(4, 33);
            this.gvFilesTree.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.gvFilesTree.Name = "gvFilesTree";
            this.gvFilesTree.Size = new System.Drawing.Size(367, 338);
            this.gvFilesTree.TabIndex = 0;
            // 
            // gbSheetInfo
            // 
            this.gbSheetInfo.Controls.Add(this.chkAutoNext);
            this.gbSheetInfo.Controls.Add(this.txtRecipients);
            this.gbSheetInfo.Controls.Add(this.btnRecipients);
            this.gbSheetInfo.Controls.Add(this.btnCancel);
            this.gbSheetInfo.Controls.Add(this.btnOk);
            this.gbSheetInfo.Controls.Add(this.chkCreateFlow);
            this.gbSheetInfo.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.gbSheetInfo.Location = new System.Drawing.Point(0, 649);
            this.gbSheetInfo.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.gbSheetInfo.Name = "gbSheetInfo";
            this.gbSheetInfo.Size = new System.Drawing.Size(1491, 57);
            this.gbSheetInfo.TabIndex = 0;
            // 
            // chkAutoNext
            // 
            this.chkAutoNext.AutoSize = true;
            this.chkAutoNext.Location = new System.Drawing.Point(24, 33);
            this.chkAutoNext.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.chkAutoNext.Name = "chkAutoNext";
            this.chkAutoNext.Size = new System.Drawing.Size(160, 22);
            this.chkAutoNext.TabIndex = 21;
            this.chkAutoNext.Text = "回编完成后自动推进";
            this.chkAutoNext.UseVisualStyleBackColor = true;
            this.chkAutoNext.Visible = false;
            // 
            // txtRecipients
            // 
            this.txtRecipients.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtRecipients.Location = new System.Drawing.Point(350, 18);
            this.txtRecipients.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.txtRecipients.Name = "txtRecipients";
            this.txtRecipients.ReadOnly = true;
            this.txtRecipients.Size = new System.Drawing.Size(675, 21);
            this.txtRecipients.TabIndex = 4;
            // 
            // btnRecipients
            // 
            this.btnRecipients.Location = new System.Drawing.Point(201, 10);
            this.btnRecipients.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.btnRecipients.Name = "btnRecipients";
            this.btnRecipients.Size = new System.Drawing.Size(135, 39);
            this.btnRecipients.TabIndex = 3;
            this.btnRecipients.Text = "选择消息接收者";
            this.btnRecipients.UseVisualStyleBackColor = true;
            this.btnRecipients.Click += new System.EventHandler(this.OnRecipientsClick);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(1322, 10);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.btnCancel.Name = "btnDesign";
            this.btnCancel.Size = new System.Drawing.Size(112, 39);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "返回";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.OnCancelClick);
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(1147, 10);
            this.btnOk.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.btnOk.Name = "btnCancel";
            this.btnOk.Size = new System.Drawing.Size(112, 39);
            this.btnOk.TabIndex = 1;
            this.btnOk.Text = "提交";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.OnOkClick);
            // 
            // chkCreateFlow
            // 
            this.chkCreateFlow.AutoSize = true;
            this.chkCreateFlow.Location = new System.Drawing.Point(24, 14);
            this.chkCreateFlow.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.chkCreateFlow.Name = "chkCreateFlow";
            this.chkCreateFlow.Size = new System.Drawing.Size(106, 22);
            this.chkCreateFlow.TabIndex = 0;
            this.chkCreateFlow.Text = "发起流程";
            this.chkCreateFlow.UseVisualStyleBackColor = true;
            this.chkCreateFlow.CheckedChanged += new System.EventHandler(this.UpdateOkButtonText);
            // 
            // panel1
            // 
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(1491, 270);
            this.panel1.TabIndex = 2;
            // 
            // splitter1
            // 
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Top;
            this.splitter1.Location = new System.Drawing.Point(0, 270);
            this.splitter1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(1491, 4);
            this.splitter1.TabIndex = 3;
            this.splitter1.TabStop = false;
            // 
            // FrmSubmitComponent
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1491, 706);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.gbBottomPanel);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.gbSheetInfo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(6, 6, 6, 6);
            this.MaximizeBox = false;
            this.Name = "FrmSubmitComponent";
            this.Text = "上传构件";
            this.gbBottomPanel.ResumeLayout(false);
            this.gbSubFiles.ResumeLayout(false);
            this.gbSubFiles.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbData)).EndInit();
            this.gbCheckModel.ResumeLayout(false);
            this.gbSheetInfo.ResumeLayout(false);
            this.gbSheetInfo.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
