/*
 * Locates workflow design files in the catalog tree and shows their check submit items, adds the
 * locate entries to tree context menus, loads check markers into an opened DWG, remembers which
 * catalog nodes were expanded, hides and restores special root nodes, and fills placeholder file
 * rows. ShowWfDesignFile finds the design node for a workflow node and expands its parent. After a
 * 500 ms delay it compares the file with the catalog's submit records, then either hands off to
 * the three-argument ShowWfDesignFile or offers to start a new check through FrmEsubmitBuilder.
 * ShowWfCheckItems opens a file through BIMOperator and, for DWG files with submit rows, runs
 * SetOtherCheckLayer once the drawing is open. The expand and collapse handlers call
 * RecordExpandInfos, which stores catalog IDs under setting keys built from the project ID;
 * LoadExpandInfos reads the same keys back.
 */
namespace SYNEVAN.FenraDex.Forms
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Windows.Forms;
    using DevExpress.XtraEditors;
    using SYNEVAN.FenraDex.CADExt;
    using SYNEVAN.FenraDex.Commands;
    using SYNEVAN.FenraDex.Forms.ECheck;

    /// <summary>
    /// 设计面板。
    /// </summary>
    public partial class BIMDesignPanel : UserControl
    {
        /// <summary>
        /// 定位到“设计”，并显示一个设计文件的校审条目。
        /// </summary>
        /// <param name="wfFileNode"></param>
        /// <param name="isShowQuestion"></param>
        /// <param name="isOpenFileWhileNoESubmits"></param>
        public void ShowWfDesignFile(TreeNode wfFileNode, bool isShowQuestion, bool isOpenFileWhileNoESubmits)
        {
            // Null input or a panel that is not yet created ends the call silently, with no
            // message.
            if (wfFileNode == null) return;
            if (BIMProjectPanel.Instance == null) return;

            // Only nodes whose Tag is a DesignNodeTag can be located; any other node is ignored.
            DesignNodeTag tag = wfFileNode.Tag as DesignNodeTag;
            if (tag == null) return;

            // This value is read up front but used only in the share disk branch, where it must
            // equal the exact text "True"; other casings do not match.
            string wfFileLocateToDesignShowCheckItems = BIMConfig.GetBIMValue("WFFileLocateToDesignShowCheckItems");

            //判断打开当前项目的项目树
            if (BIMHelper.ShowProjectTab)
            {
                // The project comes from the workflow row; if CheckAndShowProject fails, nothing
                // else runs.
                string newProjectid = BIMHelper.GetProjectID(tag.WFFileDataRow);
                if (!this.CheckAndShowProject(newProjectid)) return;

                // The workflow node is mapped to its source path, and that path is looked up in
                // this panel's tree with the second argument set to true.
                string path = GetWfFileSourcePath(wfFileNode);
                TreeNode waNode = this.GetTreeNodeByPath(path, true);
                if (waNode == null)
                {
                    BIMHelper.ShowMessage("没有找到");
                    return;
                }

                // waTag is not null-checked here; it is first used inside the delayed delegate
                // below.
                DesignNodeTag waTag = waNode.Tag as DesignNodeTag;
                {
                    // The parent is expanded first so the node is visible before the delayed work
                    // runs; this requires waNode to have a parent.
                    waNode.Parent.Expand();

                    // The delegate runs about 500 ms later and captures tag, waTag, waNode and
                    // both flags. ShowWfDesignFile has already returned by then, so every return
                    // inside the delegate only ends the delegate.
                    CadApp.SetTimeout(this, 500, delegate
                    {
                        // A DBNull or zero CHECK_FLAG skips all submit matching and goes to the
                        // branch at the end of the delegate, which shows the file directly.
                        if (tag.WFFileDataRow[TblDesignWF.CHECK_FLAG] != DBNull.Value && Convert.ToInt32(tag.WFFileDataRow[TblDesignWF.CHECK_FLAG]) != 0)//该文档有流程
                        {
                            // The submit IDs and names for the catalog are read from the tag of
                            // the root node above waNode; if that tag or its SubmitIds is null,
                            // the delegate does nothing.
                            BIMDesignPanel.DesignNodeTag waNode_CatoryNodeTag = waTag.RootNode.Tag as BIMDesignPanel.DesignNodeTag;
                            if (waNode_CatoryNodeTag != null && waNode_CatoryNodeTag.SubmitIds != null)
                            {
                                // The list is copied so that the Remove below does not change the
                                // SubmitIds held by the tag.
                                List<string> submitIds_ = new List<string>(waNode_CatoryNodeTag.SubmitIds);
                                List<string> submitNames = waNode_CatoryNodeTag.GetSubmitNames();
                                int sumbmitCount = submitIds_.Count;
                                submitIds_.Remove(waTag.GetFileID().ToString());
                                // This is the plain case: exactly one submit, its ID is this
                                // file's ID, and the file name contains the single submit name.
                                // Example: SubmitIds ["105"], names ["A-01"], file 105 named
                                // "A-01.dwg": the count is 1, 0 remain after Remove, so the file
                                // is shown directly. With SubmitIds ["105","106"] the check falls
                                // to the else branch.
                                if (submitIds_.Count == 0 && sumbmitCount == 1 && submitNames.Count == 1 && waTag.GetFileName().Contains(submitNames[0]))
                                {
                                    this.ShowWfDesignFile(waNode, wfFileNode, isOpenFileWhileNoESubmits);
                                }
                                else
                                {
                                    // From here the catalog tag of the design file supplies the
                                    // submits, rather than the root node tag.
                                    DesignNodeTag waNode_CatoryTag_wf = waTag.GetCatalogTag() as BIMDesignPanel.DesignNodeTag;
                                    if (waNode_CatoryTag_wf != null)
                                    {
                                        //和设计回复不匹配的文件
                                        List<string> deletedSubmitNames = new List<string>();
                                        // These two lists are filled in only one of the two
                                        // branches below; the names end up in the question text
                                        // and the IDs are passed on when a check is recreated.
                                        List<string> newSubmitIds = new List<string>();

                                        bool ignoreESubmit = false;
                                        // The count is queried by the design file's ID. A result
                                        // of zero or less sets ignoreESubmit, which forces the
                                        // first branch at the match test below.
                                        if (ExecuteWFE.GetEsubmitCountByWorkflowitemid(waTag.GetFileID()) <= 0)//没有提交流程意见，显示所有文件
                                        {
                                            ignoreESubmit = true;
                                        }
                                        // When the catalog's submits include this workflow item
                                        // and the file is a DWG, the file must be among the
                                        // documents submitted for that item. If it is not, a
                                        // message is shown and the delegate ends without opening
                                        // anything.
                                        if (waNode_CatoryTag_wf.SubmitIds.Contains(tag.WFFileDataRow[TblDesignWF.BUILD_WORKFLOW_ITEMID].ToString()) && DataUtility.IsDwgFileName(waTag.GetFileName()))
                                        {
                                            List<int> documentids = DataUtility.GetECheckSubmitDocumentids(tag.WFFileDataRow[TblDesignWF.BUILD_WORKFLOW_ITEMID].ToString());
                                            if (!documentids.Contains(waTag.GetFileID()))
                                            {
                                                string fileName = DataTableUtility.GetColumnStringValue(waTag.WFFileDataRow, TblDesignWF.FILE_NAME);
                                                FrmMsg.Show("未找到文件【" + fileName + "】相对的校审提资记录。请与提资人核对该文件是否为提资文件。");
                                                return;
                                            }
                                        }
                                        // isMatchSubmit receives the catalog tag's own file name
                                        // and null collectors, so here it only returns whether any
                                        // submit name is contained in that name.
                                        if (ignoreESubmit || isMatchSubmit(waNode_CatoryTag_wf.SubmitIds, waNode_CatoryTag_wf.SubmitNames, waNode_CatoryTag_wf.GetFileName(), null, null))
                                        {
                                            // In this branch the new submit list holds only the
                                            // design file's own ID, and the message names only
                                            // this file.
                                            newSubmitIds.Add(waTag.GetFileID().ToString());
                                            deletedSubmitNames.Add(waTag.GetFileName());
                                            // With isShowQuestion false no dialog is shown and the
                                            // file is simply shown through the overload.
                                            if (isShowQuestion)
                                            {
                                                // Yes starts a new check item built from the
                                                // selected file; No or Cancel only shows the file.
                                                DialogResult confirm = BIMHelper.ShowQuestion("选择的文件与校审条目发起时所关联的文件“" + String.Join("，", deletedSubmitNames.ToArray()) + "”不符。是否根据现在选择的文件重新发起校审？\r\n\r\n如果选择“是”，将发起一个基于当前选择的文件的新校审条目。\r\n如果选择“否”，将只打开文件。");
                                                if (confirm == DialogResult.Yes)
                                                {
                                                    List<DataRow> checks = new List<DataRow>();

                                                    bool equalsWf = false;
                                                    bool equalsWfCurrentUser = false; ;
                                                    // Existing check records are carried into the new
                                                    // check only when both out conditions come back
                                                    // true; otherwise the checks list stays empty.
                                                    FileService.GetECheckFileConditionForWfCheckRecreate(newSubmitIds, out equalsWf, out equalsWfCurrentUser);
                                                    if (equalsWf && equalsWfCurrentUser)
                                                    {
                                                        // Check rows for re-creation are looked up by the
                                                        // workflow file's ID, with 55 passed as the second
                                                        // argument.
                                                        List<DataRow> eChecks = FrmECheck.GetECheckForReCreate(tag.GetFileID(), 55);
                                                        if (eChecks != null && eChecks.Count > 0)
                                                        {
                                                            foreach (DataRow dr in eChecks)
                                                            {
                                                                // NewRow builds a detached row with the same schema
                                                                // as the source table; the copy is filled and
                                                                // collected, and it is never added to that table.
                                                                DataRow _dr = dr.Table.NewRow();
                                                                // Source rows without the CHECKRECORD_ID column are
                                                                // skipped, so they add nothing to checks.
                                                                if (dr.Table.Columns.Contains(View_ModelAndDrawingEcheckInfo.CHECKRECORD_ID))
                                                                {
                                                                    _dr[TblDesignCheckRecord.record_id] = dr[View_ModelAndDrawingEcheckInfo.CHECKRECORD_ID];
                                                                    _dr[TblDesignCheckRecord.CHECK_TITLE] = dr[View_ModelAndDrawingEcheckInfo.CHECK_TITLE];

                                                                    // The DOCUMENTID column of the copy receives the
                                                                    // current user's ID as text, and PROJECTID receives
                                                                    // the current project ID.
                                                                    _dr[View_ModelAndDrawingEcheckInfo.DOCUMENTID] = BIMHelper.USER_ID.ToString();
                                                                    _dr[View_ModelAndDrawingEcheckInfo.PROJECTID] = BIMHelper.PROJECT_ID;

                                                                    // Here both lists hold the same file ID. Example:
                                                                    // file 105 and a check titled "T" give the message
                                                                    // 校审条目“T”由文件(ID:105)转至文件(ID:105).
                                                                    List<string> deleted = new List<string> { waTag.GetFileID().ToString() };
                                                                    string msg;
                                                                    TransferEChecksToOtherFiles(deleted, newSubmitIds, _dr, out msg);
                                                                    // CHECK_CONTENTS is overwritten only when a transfer
                                                                    // message was produced.
                                                                    if (!string.IsNullOrEmpty(msg)) DataTableUtility.SetColumnValue(_dr, View_ModelAndDrawingEcheckInfo.CHECK_CONTENTS, msg);
                                                                    checks.Add(_dr);
                                                                }
                                                            }
                                                        }
                                                    }

                                                    // A DBNull workflow item ID is passed to the builder
                                                    // as -1.
                                                    int workitemid = tag.WFFileDataRow[TblDesignWF.BUILD_WORKFLOW_ITEMID] != DBNull.Value ? Convert.ToInt32(tag.WFFileDataRow[TblDesignWF.BUILD_WORKFLOW_ITEMID]) : -1;
                                                    // The builder receives the design file's name and
                                                    // ID, the workflow file's ID, the workflow item, the
                                                    // workflow node text and any carried check rows.
                                                    FrmEsubmitBuilder frm = new FrmEsubmitBuilder(waTag.GetFileName(), waTag.GetFileID(), tag.GetFileID(), workitemid, wfFileNode.Text, checks);
                                                    if (frm.ShowDialog(Window.ActiveWindow) == DialogResult.OK)
                                                    {
                                                        string[] removeTempFile = new string[] { frm.msg_CatchErrReStr1 };
                                                        if (removeTempFile != null && removeTempFile.Length > 1)
                                                            FileUtility.Remove(removeTempFile);

                                                        // After the builder closes with OK, the workflow
                                                        // view is opened at the item the builder created.
                                                        FrmWfDisplay display = new FrmWfDisplay();
                                                        display.JumpToWorkflowItem(frm.WorkflowItemID, false);
                                                    }
                                                }
                                                else if (confirm == DialogResult.No || confirm == DialogResult.Cancel)
                                                {
                                                    this.ShowWfDesignFile(waNode, wfFileNode, isOpenFileWhileNoESubmits);
                                                }
                                            }
                                            else
                                            {
                                                this.ShowWfDesignFile(waNode, wfFileNode, isOpenFileWhileNoESubmits);
                                            }
                                        }
                                        else
                                        {
                                            // This branch runs when the file name does not match.
                                            // Existing submits are looked up by the design file's
                                            // workflow item ID and workflow file record ID, and
                                            // the dictionary is filled with submit ID keys and
                                            // their check rows.
                                            Dictionary<int, List<DataRow>> submitAndChecks = new Dictionary<int, List<DataRow>>();
                                            bool flag = FrmECheck.ExistECheckSubmit(DataConvert.ToInt32(waTag.WFFileDataRow[TblDesignWF.build_workflow_itemid]), DataConvert.ToInt32(waTag.WFFileDataRow[TblDesignWF.wfFile_record_id]), ref submitAndChecks);
                                            if (flag)
                                            {
                                                foreach (KeyValuePair<int, List<DataRow>> submit in submitAndChecks)
                                                {
                                                    // Each existing submit adds its ID to the new list
                                                    // and its name to the message.
                                                    string preSubmitName = ExecuteWFE.GetSubmitNameById(submit.Key);
                                                    newSubmitIds.Add(submit.Key.ToString());
                                                    deletedSubmitNames.Add(preSubmitName);

                                                    foreach (DataRow dr in submit.Value)
                                                    {
                                                        // An insert statement is built for each check row,
                                                        // leaving out record_id; its parameters are filled
                                                        // in and the text is written to the log only.
                                                        string sql = TblLog.GetInsertSql(dr, new List<string> { TblLog.record_id }, false);
                                                        sql = SqlExecutor.FillParams(sql);
                                                        Log.Write(sql);
                                                    }
                                                }
                                            }

                                            // When no existing submit was found, both lists are
                                            // empty and the message names no files.
                                            if (isShowQuestion)
                                            {
                                                DialogResult confirm = BIMHelper.ShowQuestion("选择的文件与校审条目发起时所关联的文件“" + String.Join("，", deletedSubmitNames.ToArray()) + "”不符。是否根据所选择的文件重新发起校审？\r\n"
                                                                                             + "\r\n如果选择“是”，将发起一个基于当前选择的文件的新校审条目。"
                                                                                             + "\r\n如果选择“否”，将只打开文件。");
                                                if (confirm == DialogResult.Yes)
                                                {
                                                    List<DataRow> checks = new List<DataRow>();
                                                    bool pass;
                                                    // Check records for the collected submit IDs are
                                                    // recreated under the design file's workflow item
                                                    // before the builder opens.
                                                    WFEUtility.RecreateCheckRecord(tag.GetFileID(), newSubmitIds, DataConvert.ToInt32(waTag.WFFileDataRow[TblDesignWF.build_workflow_itemid]), null, out pass);

                                                    int workitemid = tag.WFFileDataRow[TblDesignWF.BUILD_WORKFLOW_ITEMID] != DBNull.Value ? Convert.ToInt32(tag.WFFileDataRow[TblDesignWF.BUILD_WORKFLOW_ITEMID]) : -1;
                                                    // In this branch the builder receives the workflow
                                                    // file record ID parsed with Int32.Parse, which
                                                    // throws if that column's text is not a number,
                                                    // together with an empty check list.
                                                    FrmEsubmitBuilder frm = new FrmEsubmitBuilder(waTag.GetFileName(), Int32.Parse(waTag.WFFileDataRow[TblDesignWF.wfFile_record_id].ToString()), tag.GetFileID(), workitemid, wfFileNode.Text, new List<DataRow>());
                                                    if (frm.ShowDialog(Window.ActiveWindow) == DialogResult.OK)
                                                    {
                                                        string[] removeTempFile = new string[] { frm.msg_CatchErrReStr1 };
                                                        if (removeTempFile != null && removeTempFile.Length > 1)
                                                            FileUtility.Remove(removeTempFile);

                                                        FrmWfDisplay display = new FrmWfDisplay();
                                                        display.JumpToWorkflowItem(frm.WorkflowItemID, false);
                                                    }
                                                }
                                                else if (confirm == DialogResult.No || confirm == DialogResult.Cancel)
                                                {
                                                    this.ShowWfDesignFile(waNode, wfFileNode, isOpenFileWhileNoESubmits);
                                                }
                                            }
                                            else
                                            {
                                                this.ShowWfDesignFile(waNode, wfFileNode, isOpenFileWhileNoESubmits);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A document without a flow skips the submit comparison and is shown
                            // directly.
                            this.ShowWfDesignFile(waNode, wfFileNode, isOpenFileWhileNoESubmits);
                        }
                    });
                }
            }
            else if (BIMHelper.IsShareDiskMode)
            {
                // An empty path and a missing file each get their own message, and nothing is
                // opened in either case.
                string shareDiskFilePath = FileService.GetShareDiskFilePath(wfFileNode);
                if (string.IsNullOrEmpty(shareDiskFilePath))
                {
                    BIMHelper.ShowMessage("未找到文件路径。");
                }
                else if (!File.Exists(shareDiskFilePath))
                {
                    BIMHelper.ShowMessage("文件不存在：" + shareDiskFilePath);
                }
                else
                {
                    // The node that is looked up for the path is what the overload shows.
                    TreeNode shareDiskFileNode = GetTreeNode(shareDiskFilePath);
                    if (wfFileLocateToDesignShowCheckItems == "True")
                    {
                        // Yes shows the check items; No opens the file through BIMOperator without
                        // them.
                        DialogResult confirm = BIMHelper.ShowQuestion("是否显示该文件的校审条目？");
                        if (confirm == DialogResult.Yes)
                        {
                            ShowWfDesignFile(shareDiskFileNode, wfFileNode, isOpenFileWhileNoESubmits);
                        }
                        else
                        {
                            BIMOperator opr = new BIMOperator(shareDiskFilePath);
                            opr.Open();
                        }
                    }
                    else
                    {
                        ShowWfDesignFile(shareDiskFileNode, wfFileNode, isOpenFileWhileNoESubmits);
                    }
                }
            }
        }

        /// <summary>
        /// 文件名是否与发起校审时关联的某个文件相符；matchedIds、matchedNames 不为 null 时收集相符的项。
        /// </summary>
        private bool isMatchSubmit(List<string> submitIds, List<string> submitNames, string fileName, List<string> matchedIds, List<string> matchedNames)
        {
            // Names and IDs are paired by index, up to the shorter list; every matching pair is
            // collected, not just the first. Example: ids ["7","8"], names ["A-01","B-02"] and
            // file "A-01-r.dwg" give true and collect "7" and "A-01".
            bool matched = false;
            // Null lists or an empty file name count as no match.
            if (submitIds == null || submitNames == null || string.IsNullOrEmpty(fileName)) return false;
            for (int i = 0; i < submitIds.Count && i < submitNames.Count; i++)
            {
                if (fileName.Contains(submitNames[i]))
                {
                    matched = true;
                    if (matchedIds != null) matchedIds.Add(submitIds[i]);
                    if (matchedNames != null) matchedNames.Add(submitNames[i]);
                }
            }
            return matched;
        }

        /// <summary>
        /// 校审条目从原关联文件转到新文件时，生成写入条目内容的转移说明。
        /// </summary>
        private void TransferEChecksToOtherFiles(List<string> fromFileIds, List<string> toFileIds, DataRow check, out string msg)
        {
            // msg stays null when either list is empty, and the caller then leaves the check
            // contents unchanged.
            msg = null;
            if (fromFileIds.Count == 0 || toFileIds.Count == 0) return;
            msg = "校审条目“" + DataTableUtility.GetColumnStringValue(check, TblDesignCheckRecord.CHECK_TITLE) + "”由文件(ID:" + string.Join(",", fromFileIds.ToArray())
                + ")转至文件(ID:" + string.Join(",", toFileIds.ToArray()) + ")";
        }

        /// <summary>
        /// 在右键菜单中添加定位菜单项。
        /// </summary>
        /// <param name="sender">右键菜单。</param>
        private void AddLocateMenuItem(object sender)
        {
            // The menu is rebuilt each time it is shown, so an item already named tsmiLocate at
            // the top level means the locate entries are present and nothing is added.
            ContextMenuStrip cms = sender as ContextMenuStrip;
            if (cms == null) return;

            ToolStripItem[] existItems = cms.Items.Find("tsmiLocate", false);
            if (existItems.Length != 0) return;

            bool addSeparator = true;
            ToolStripMenuItem menuItem = null;
            // A missing selection adds nothing to the menu.
            TreeNode selectedNode = GetSourceTreeView(cms).SelectedNode;
            if (selectedNode == null) return;

            // The tag is not null-checked. Its rows are tried in order (file, catalog, workflow
            // file), so a tag with several rows only gets the entry for the first one.
            DesignNodeTag tag = selectedNode.Tag as DesignNodeTag;
            if (tag.FileDataRow != null)
            {
                List<ToolStripMenuItem> items = new List<ToolStripMenuItem>();
                // Both helpers may add their own entries to the list; the check item locate entry
                // is always added last.
                AddUpdateToWorkAreaMenuItem(selectedNode, items);
                AddUpdateFromSourceAreaMenuItems(selectedNode, items);

                menuItem = new ToolStripMenuItem();
                menuItem.Text = "定位到校审条目";
                // The handler reads the selected node when it is clicked, not the node selected
                // while the menu was built.
                menuItem.Click += delegate { LocateWorkAreaFile(GetSourceTreeView(cms).SelectedNode); };
                items.Add(menuItem);

                // With more than one entry they are grouped under a "定位" submenu; with only one,
                // menuItem is that entry and it is added to the top level as is.
                if (items.Count > 1)
                {
                    menuItem = new ToolStripMenuItem();
                    menuItem.Text = "定位";
                    foreach (ToolStripItem item in items)
                    {
                        item.Name = "tsmiLocate";
                        menuItem.DropDownItems.Add(item);
                    }
                }
            }
            else if (tag.CatalogDataRow != null)
            {
                menuItem = new ToolStripMenuItem();
                menuItem.Text = "定位到目录";
                menuItem.Click += delegate { LocateWorkAreaFile(GetSourceTreeView(cms).SelectedNode); };
            }
            else if (tag.WFFileDataRow != null)
            {
                menuItem = new ToolStripMenuItem();
                menuItem.Text = "定位到设计";
                menuItem.Click += delegate { LocateWorkAreaFile(GetSourceTreeView(cms).SelectedNode); };
            }

            if (menuItem != null && cms.Items.IndexOf(menuItem) < 0)
            {
                if (cms.Items.Count > 0)
                {
                    // No separator is added when the last item is already about locating or
                    // checks, or when the menu is empty, so related entries stay together.
                    ToolStripItem lastItem = cms.Items[cms.Items.Count - 1];
                    if (lastItem.Text.Contains("定位") || lastItem.Text.Contains("校审"))
                    {
                        addSeparator = false;
                    }
                }

                if (addSeparator && cms.Items.Count > 0)
                {
                    cms.Items.Add(new ToolStripSeparator());
                }

                // The name makes the check at the top of this method find the entry the next time
                // the menu opens.
                menuItem.Name = "tsmiLocate";
                cms.Items.Add(menuItem);
            }
        }

        /// <summary>
        /// 获得文件的校审提资条目。
        /// </summary>
        /// <param name="workFileId"></param>
        /// <param name="workFileName"></param>
        /// <param name="equalUser"></param>
        /// <param name="submitIds"></param>
        /// <param name="workitemid"></param>
        /// <param name="totalCount"></param>
        /// <returns></returns>
        private List<DataRow> GetECheckSubmits(int workFileId, string workFileName, bool equalUser, List<string> submitIds, int workitemid, out int totalCount)
        {
            // A positive total with no returned rows gives null with no message; with a zero
            // total, a message is shown only when no rows came back, and it differs depending on
            // whether a workflow item was given.
            List<DataRow> rows = FrmESubmits.GetECheckSubmits(workFileId, workitemid, equalUser, submitIds, out totalCount);
            if (totalCount > 0)
            {
                if (rows == null || rows.Count == 0)
                    return null;

                return rows;
            }

            // A workflow item ID above zero with a zero total always gives null, even when rows
            // were returned.
            if (workitemid > 0)
            {
                BIMHelper.ShowMessage("当前流程下没有校审提资条目。");
                return null;
            }

            if (rows == null || rows.Count == 0)
            {
                BIMHelper.ShowMessage("没有校审提资条目。");
                return null;
            }

            return rows;
        }

        /// <summary>
        /// 通过设计节点显示工作区内的文件。
        /// </summary>
        /// <param name="designFileNode"></param>
        /// <param name="workitemid"></param>
        /// <param name="isOpenFileWhileNoESubmits">如果没有校审提资条目，是否打开文档。</param>
        public void ShowWfCheckItems(TreeNode designFileNode, int workitemid, bool isOpenFileWhileNoESubmits)
        {
            List<string> newSubmitIds = new List<string>();
            // The tag is not null-checked; the node must carry a DesignNodeTag with a FileDataRow.
            DesignNodeTag tag = designFileNode.Tag as DesignNodeTag;

            Int32 workFileId = tag.GetFileID();
            string workFileName = designFileNode.Text;
            string dwgFilePath = GetFilePath(designFileNode);
            BIMOperator opr = new BIMOperator(workFileId, dwgFilePath);
            // Files that are not DWG open on the design page with no check lookup.
            if (!BIMHelper.IsDWGFile(designFileNode.Text))
            {
                ShowDesignPage();
                opr.Open();
                return;
            }

            int totalCount;
            // equalUser compares the file's USER_ID text with the current user ID.
            string fileUserId = tag.FileDataRow["USER_ID"].ToString();
            string user_id = WebService.s_UserID;
            bool equalUser = fileUserId == user_id;
            // An empty submit list is passed, so the lookup is not limited to particular submits.
            List<DataRow> check_affixRows = GetECheckSubmits(workFileId, workFileName, equalUser, newSubmitIds, workitemid, out totalCount);

            if (check_affixRows != null && check_affixRows.Count > 0)
            {
                ShowDesignPage();
                // Layers are set in AfterOpen, so the drawing is open before check markers are
                // imported; noRes false turns the other check layers off instead of removing
                // layers.
                opr.AfterOpen += (s, e) => { SetOtherCheckLayer(dwgFilePath, workFileId, workFileName, check_affixRows, false); };
                opr.Open();
            }
            else
            {
                // With no submit rows, the file opens only if the caller asked for it; otherwise
                // nothing happens.
                if (isOpenFileWhileNoESubmits)
                {
                    ShowDesignPage();
                    opr.Open();
                }
            }
        }

        /// <summary>
        /// 在CAD中设置除了校审任务之外的层。
        /// </summary>
        /// <param name="filepath"></param>
        /// <param name="fileId"></param>
        /// <param name="fileName"></param>
        /// <param name="check_affixRows"></param>
        /// <param name="noRes"></param>
        private void SetOtherCheckLayer(string filepath, int fileId, string fileName, List<DataRow> check_affixRows, bool noRes)
        {
            Log.Write2("SetOtherCheckLayer");

            // noRes true removes the check layers already on the drawing; false turns off the
            // check layers not linked to these rows.
            if (noRes)
            {
                using (new Progress("正在清理图纸上已有的提资信息..."))
                {
                    Log.Write2("RemoveECheckLayers=>");
                    ECheckPoint.RemoveECheckLayers(filepath, false);
                    Log.Write2("<=RemoveECheckLayers");
                }
            }
            else
            {
                if (check_affixRows != null)
                {
                    Log.Write2("SetOtherCheckLayersOff=>");
                    ECheckPoint.SetOtherCheckLayersOff(filepath, check_affixRows);
                    Log.Write2("<=SetOtherCheckLayersOff");
                }
            }

            if (check_affixRows != null && check_affixRows.Count > 0)
            {
                // The progress bar has the row count plus 4 steps: one Next here, one after
                // loading, one per row, and p is then passed on to EditECheckPoint.Update.
                // Example: 3 rows give 7 steps, 5 of them used in this method.
                using (Progress p = new Progress(check_affixRows.Count + 4, "正在导入校审..."))
                {
                    p.Next();

                    string exception = null;

                    List<int> ids = new List<int> { };
                    string userName = WebService.s_UserName;
                    foreach (DataRow row in check_affixRows)
                    {
                        // Only rows that have a non-empty record_id column contribute IDs, and all
                        // check points for them are loaded in one call and shared by every row.
                        if (row.Table.Columns.Contains(TblLog.record_id) && row[TblLog.record_id].ToString().Length > 0)
                        {
                            ids.Add(Convert.ToInt32(row[TblLog.record_id]));
                        }
                    }

                    DataSet set_ = GetAllECheckPoints(ids);

                    p.Next();
                    foreach (DataRow row in check_affixRows)
                    {
                        p.Next();
                        string filename = row[TblDesignFile.file_name].ToString();
                        string papersystem = row["Paper_System"].ToString();

                        // exception is passed by ref through every row and then handed to
                        // CheckAndAppendCurrUserEChecks, which also gets the shared data set.
                        ECheckPoint.CheckAndCreateWfCheckLayers(row, fileId, fileName, filepath, filename, papersystem, null, true, false, true, null, false, false, false, ref exception, set_);
                    }

                    ECheckPoint.CheckAndAppendCurrUserEChecks(set_, exception, filepath, userName, true);

                    EditECheckPoint.Update(p, check_affixRows, filepath, fileId, fileName);
                    // The regen command is sent after all layers are updated.
                    CadUtility.SendRegenCommand();
                }
            }
            Log.Write2("SetOtherCheckLayer END");
        }

        public static void ShowDesignPage()
        {
            // Selects the design tab of the project panel; BIMProjectPanel.Instance must exist.
            BIMProjectPanel.Instance.TabCtr.SelectedTab = BIMProjectPanel.Instance.DesignPage;
        }

        private void PrjName_MouseEnter(object sender, EventArgs e)
        {
            // The tooltip shows the whole project name, which may not fit in the box.
            PrjNameToolTip.SetToolTip(PrjName, PrjName.Text);
        }

        /// <summary>
        /// 按下按钮选择项目。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PrjName_ButtonPressed(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            SYNEVAN.FenraDex.Commands.ProjectSelect cmd = new Commands.ProjectSelect();
            cmd.Run(e.Button);
        }

        /// <summary>
        /// 判断列表中是否有以指定路径开头的路径。
        /// </summary>
        /// <param name="fullPaths"></param>
        /// <param name="filepath"></param>
        private bool HasNotExistRoot(List<string> fullPaths, string filepath)
        {
            // Returns true when any path in the list starts with filepath, meaning filepath is an
            // ancestor of a path already recorded. Example: list ["A\\B\\C"] and filepath "A\\B"
            // give true.
            bool boo = false;

            foreach (var fp in fullPaths)
            {
                if (fp.StartsWith(filepath))
                {
                    boo = true;
                    break;
                }
            }
            return boo;
        }

        /// <summary>
        /// 判断指定路径是否以列表中的某个路径开头。
        /// </summary>
        /// <param name="fullPaths"></param>
        /// <param name="filepath"></param>
        private bool HasNotExistRoot2(List<string> fullPaths, string filepath)
        {
            // The reverse test: true when filepath starts with some path in the list. Example:
            // list ["A"] and filepath "A\\B" give true.
            bool boo = false;

            foreach (var fp in fullPaths)
            {
                if (filepath.StartsWith(fp))
                {
                    boo = true;
                    break;
                }
            }
            return boo;
        }

        /// <summary>
        /// 记录当前项目树的展开信息到BIMSetting。
        /// </summary>
        private void RecordExpandInfos()
        {
            // Nothing is stored when remembering is off or the project is not initialised.
            if (RememberLastExpand == false)
                return;

            if (BIMProjectPanel.Instance.PrjInitInfo == null)
                return;

            List<TreeNode> expandNodes = new List<TreeNode>();
            List<string> expandNodePaths = new List<string>();
            List<string> expandNodeIds = new List<string>();

            // Nodes are collected parents first, in tree order.
            GetExpandedNodes(null, expandNodes);

            // After reversing, children come before their ancestors, so the check below keeps only
            // the deepest expanded nodes. Example: expanded A, A\B, A\B\C and A\D reverse to A\D,
            // A\B\C, A\B, A; A\B and A are ancestors of kept paths, so only the IDs of D and C are
            // stored.
            expandNodes.Reverse();//按所有子节点全部展开之后的顺序排序

            foreach (TreeNode tn in expandNodes)
            {
                // GetExpandedNodes only collects nodes that have a DesignNodeTag, so the tag is
                // not null here.
                DesignNodeTag tag = tn.Tag as DesignNodeTag;

                //如果当前Node路径是已记录路径的子路径，将不进行重复记录
                if (!HasNotExistRoot(expandNodePaths, tn.FullPath))
                {
                    expandNodePaths.Add(tn.FullPath);
                    expandNodeIds.Add(tag.GetCatalogID().ToString());
                }
            }
            string key = WebService.s_Proj_id + ".Catalog.Lastpath";
            // The path setting is cleared to an empty string, and only the catalog IDs are kept,
            // joined with ";".
            BIMSetting.SetSetting(key, string.Empty);

            string key2 = WebService.s_Proj_id + ".Catalog.LastIds";
            BIMSetting.SetSetting(key2, DataUtility.Join(expandNodeIds, ";"));
        }

        /// <summary>
        /// 递归循环，优先记录父节点，获得展开的节点列表。
        /// </summary>
        /// <param name="parentNode"></param>
        /// <param name="expandNodes"></param>
        private void GetExpandedNodes(TreeNode parentNode, List<TreeNode> expandNodes)
        {
            // A null parent starts from the tree roots. Only expanded nodes with a DesignNodeTag
            // are collected and searched, so an expanded node under a collapsed parent is left
            // out.
            TreeNodeCollection nodes = parentNode == null ? CatalogTreeView.Nodes : parentNode.Nodes;
            foreach (TreeNode tn in nodes)
            {
                if (tn == null) continue;

                if (tn.IsExpanded)
                {
                    DesignNodeTag tag = tn.Tag as DesignNodeTag;
                    if (tag != null && !expandNodes.Contains(tn))
                    {
                        expandNodes.Add(tn);
                        GetExpandedNodes(tn, expandNodes);
                    }
                }
            }
        }

        /// <summary>
        /// 读取已保存的节点树信息，获得节点展开状态。
        /// </summary>
        /// <returns></returns>
        private string LoadExpandInfos(out string arrayIdsStr)
        {
            // Returns the stored catalog ID string, and puts the path setting in the out value;
            // both are null when remembering is off or the project is not initialised.
            arrayIdsStr = null;

            if (RememberLastExpand == false)
                return null;

            if (BIMProjectPanel.Instance.PrjInitInfo == null)
                return null;

            string key1 = WebService.s_Proj_id + ".Catalog.Lastpath";
            arrayIdsStr = BIMSetting.GetSetting(key1);

            string key2 = WebService.s_Proj_id + ".Catalog.LastIds";
            return BIMSetting.GetSetting(key2);
        }

        /// <summary>
        /// 收起节点的时候保存当前展开状态。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CatalogTreeView_AfterCollapse(object sender, TreeViewEventArgs e)
        {
            RecordExpandInfos();
        }

        /// <summary>
        /// 树还在初始化（载入根目录）时的展开属于初始化，返回当前时间；否则返回 DateTime.MinValue。
        /// </summary>
        private DateTime InitAllTreeNodes(TreeNode node)
        {
            // Before m_bTreeViewInited is set this returns the current time, which makes the
            // expand handler treat the event as part of initial loading.
            return m_bTreeViewInited ? DateTime.MinValue : DateTime.Now;
        }

        /// <summary>
        /// 递归载入节点下已展开、但还只有占位节点的子目录。
        /// </summary>
        private void RecurTree(TreeNode node)
        {
            foreach (TreeNode tn in node.Nodes)
            {
                // Only expanded children are visited; a child that was never loaded gets its
                // sub-catalogs created before the recursion goes into it.
                if (!tn.IsExpanded) continue;
                if (!WasBeenExpand(tn))
                {
                    CreateChildCatalogTreeView(tn, EventArgs.Empty, false, false, false, false, TreeViewAction.Expand);
                }
                RecurTree(tn);
            }
        }

        private void CatalogTreeView_AfterExpand(object sender, TreeViewEventArgs e)
        {
            DateTime dt = InitAllTreeNodes(e.Node);

            // During initialisation the difference is about zero, so nothing happens. Once
            // initialised, the difference from DateTime.MinValue is huge, so expanded children are
            // loaded and the expand state is recorded.
            if ((DateTime.Now - dt).TotalSeconds <= 1)
            { }
            else
            {
                RecurTree(e.Node);

                RecordExpandInfos();
            }
        }

        private void PanelVisiableChanged()
        {
            #region 校审区

            panel1.Height = 30;
            panel1.Visible = true;
            progressBar1.Height = 10;
            // The handlers are detached first so that running this again does not attach them
            // twice. Each one is attached again only when a root of the matching catalog type is
            // found.
            this.HideXrefRootMenuItem.CheckedChanged -= new EventHandler(tsm_ShareDisk_CheckedChanged);
            this.HideCheckRootsMenuItem.CheckedChanged -= new EventHandler(tsm_ECheckCatalog_CheckedChanged);
            this.CollabOnlyMenuItem.CheckedChanged -= new EventHandler(tsm_Collab_CheckedChanged);

            BIMProjectPanel bp = BIMProjectPanel.Instance;

            foreach (TreeNode node in CatalogTreeView.Nodes)
            {
                DesignNodeTag tag = node.Tag as DesignNodeTag;
                if (tag != null)
                {
                    // A root of catalog type 1 labels and wires the xref menu item, type 4 the
                    // check item, and type 2 the collab item, the last only while the my-files
                    // button is hidden. The m_bFlag fields are only ever set to true here.
                    if (tag.GetCatalogType() == 1)
                    {
                        m_bFlag2 = true;
                        HideXrefRootMenuItem.Text = "完成图 " + node.Text;
                        HideXrefRootMenuItem.CheckedChanged += new EventHandler(tsm_ShareDisk_CheckedChanged);
                    }
                    else if (tag.GetCatalogType() == 4)
                    {
                        m_bFlag3 = true;
                        HideCheckRootsMenuItem.Text = "校审 " + node.Text;
                        HideCheckRootsMenuItem.CheckedChanged += new EventHandler(tsm_ECheckCatalog_CheckedChanged);
                    }
                    else if (tag.GetCatalogType() == 2)
                    {
                        if (bp != null && !bp.MyFilesBtnVisible)
                        {
                            m_bFlag1 = true;
                            CollabOnlyMenuItem.CheckedChanged += new EventHandler(tsm_Collab_CheckedChanged);
                        }
                    }
                }
            }

            #endregion
        }

        private void tsm_Collab_CheckedChanged(object sender, EventArgs e)
        {
            if (CollabOnlyMenuItem.Checked)
            {
                // Checked reloads the tree filtered to the collab catalog type; unchecked reloads
                // it with no filter.
                ReflashProjectTree(BIMDesignPanel.COLLAB_WORK_CATALOG_TYPE.ToString());
            }
            else
            {
                ReflashProjectTree((string)null);
            }
        }

        private void tsm_ECheckCatalog_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                TreeNode treeNode_CheckCatalog = GetCheckAreaRootNode();

                if (HideCheckRootsMenuItem.Checked)
                {
                    // The removed roots are kept in fields so that unchecking can insert the same
                    // node objects again.
                    m_HiddenCheckRoot = treeNode_CheckCatalog;
                    if (m_HiddenCheckRoot != null)
                    {
                        m_HiddenCheckRoot.Remove();
                    }

                    m_HiddenPlotRoot = GetPlotRootNode();
                    if (m_HiddenPlotRoot != null)
                    {
                        m_HiddenPlotRoot.Remove();
                    }

                    m_HiddenBuiltRoot = GetBuiltRootNode();
                    if (m_HiddenBuiltRoot != null)
                    {
                        m_HiddenBuiltRoot.Remove();
                    }
                }
                else
                {
                    // Restoring needs a stored check root that is not already in the tree; a null
                    // work area root throws, and the exception is logged.
                    if (m_HiddenCheckRoot != null && treeNode_CheckCatalog == null)
                    {
                        TreeNode firstCatalogNode = GetWorkAreaRootNode();

                        // The check root goes just before the work area root at index i, which
                        // moves the work area root to i+1. The plot root then goes at i+2 and the
                        // built root after it, giving check, work area, plot, built.
                        this.CatalogTreeView.Nodes.Insert(firstCatalogNode.Index, m_HiddenCheckRoot);

                        if (m_HiddenPlotRoot != null)
                        {
                            this.CatalogTreeView.Nodes.Insert(firstCatalogNode.Index + 1, m_HiddenPlotRoot);
                        }

                        if (m_HiddenBuiltRoot != null)
                        {
                            if (m_HiddenPlotRoot != null)
                            {
                                this.CatalogTreeView.Nodes.Insert(m_HiddenPlotRoot.Index + 1, m_HiddenBuiltRoot);
                            }
                            else
                            {
                                // Without a plot root, the built root goes right after the work
                                // area root.
                                this.CatalogTreeView.Nodes.Insert(firstCatalogNode.Index + 1, m_HiddenBuiltRoot);
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                Log.Write(exp);
            }

        }

        private void tsm_ShareDisk_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                TreeNode treeNode_BuiltCatalog = GetXRefRootNode();

                if (HideXrefRootMenuItem.Checked)
                {
                    // The xref root node is held so it can be reinserted later, just before the
                    // work area root.
                    m_HiddenXrefRoot = treeNode_BuiltCatalog;
                    if (m_HiddenXrefRoot != null) m_HiddenXrefRoot.Remove();
                }
                else
                {
                    if (m_HiddenXrefRoot != null && treeNode_BuiltCatalog == null)
                    {
                        TreeNode firstCatalogNode = GetWorkAreaRootNode();
                        this.CatalogTreeView.Nodes.Insert(firstCatalogNode.Index, m_HiddenXrefRoot);
                    }
                }
            }
            catch (Exception exp)
            {
                Log.Write(exp);
            }
        }

        public TreeNode SelectWorkAreaFileNode(string filepath)
        {
            // Files outside the current project give null, as does a path not found in the tree.
            if (IsCurrProjectFile(filepath) == false)
            {
                return null;
            }

            TreeNode tn = GetTreeNode(filepath, 2);

            if (tn == null) return null;

            // The assignment is repeated until the tree reports tn as selected.
            while (tn.TreeView.SelectedNode != tn)
            {
                tn.TreeView.SelectedNode = tn;
            }

            return tn;
        }

        public TreeNode GetDeletedNodes(TreeNode tnode, bool autoRemove, bool autoMessage)
        {
            // Returns null without any server check unless dcx is true and share disk mode 2 is
            // off.
            if (!dcx)
                return null;

            if (BIMHelper.IsShareDiskMode2)
                return null;

            TreeNode temp = tnode;
            List<int> catalogIds = new List<int>();

            Dictionary<int, TreeNode> catalogTreeNodes = new Dictionary<int, TreeNode>();

            // Walks from the node up to the root. Each positive catalog ID is mapped to its node,
            // and an ancestor with the same ID overwrites the deeper node.
            while (temp != null)
            {
                DesignNodeTag tag = temp.Tag as DesignNodeTag;

                var catalogId = tag.GetCatalogID();

                if (catalogId > 0)
                {
                    catalogTreeNodes[catalogId] = temp;
                    if (!catalogIds.Contains(catalogId)) catalogIds.Add(catalogId);
                }

                temp = temp.Parent;
            }

            TreeNode deletedTreeNode = null;

            if (catalogIds.Count > 0)
            {
                List<int> deletedCatalogIds = DataUtility.GetDeletedCatalogs(catalogIds);
                if (deletedCatalogIds.Count > 0)
                {
                    // Only the first deleted ID returned picks the node; it is reported with its
                    // full path and removed when asked.
                    deletedTreeNode = catalogTreeNodes[deletedCatalogIds[0]];

                    if (autoMessage) BIMHelper.ShowMessage("您的节点被管理员删除，您暂时无法进入此目录，请联系管理员(" + deletedTreeNode.FullPath + ")");

                    if (autoRemove) deletedTreeNode.Remove();
                }
            }

            return deletedTreeNode;
        }

        private void withScheduledFlowToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TreeNode selectedNode = GetSourceTreeView(WfFileContextMenu).SelectedNode;

            // Shows the design file with no question and without opening it when there are no
            // submits.
            ShowWfDesignFile(selectedNode, false, false);
        }

        /// <summary>
        /// 根据文件路径创建一个文件节点。
        /// </summary>
        /// <param name="filepath">完整路径</param>
        /// <returns></returns>
        public TreeNode GetShareDiskFileNode(string filepath)
        {
            string name = null;
            string s = Path.GetFileName(filepath);

            // The catalog data set is loaded once, with -1, and cached in the field for later
            // calls.
            if (m_CatalogDataSet == null)
            {
                m_CatalogDataSet = DataUtility.GetFileData4(-1);
            }
            // Clone copies only the schema, so the new row goes into a fresh, empty table and is
            // row 0.
            DataSet ds = m_CatalogDataSet.Clone();
            DataRow fDr = ds.Tables[0].NewRow();
            fDr[TblDesignFile.record_id] = -1;
            fDr[TblDesignFile.CATALOG_ID] = -1;
            fDr[TblDesignFile.file_name] = s;
            ds.Tables[0].Rows.Add(fDr);

            TreeNode node = new TreeNode();
            DesignNodeTag tag = new DesignNodeTag(node);
            tag.FileDataRow = ds.Tables[0].Rows[0];
            node.Text = s;
            // Name holds the full path and Text only the file name.
            node.Name = filepath;
            node.Tag = tag;

            return node;
        }

        /// <summary>
        /// 判断路径（不以根路径开头时与根路径合并）是否在路径列表中，不区分大小写。
        /// </summary>
        /// <param name="rootPath">根路径</param>
        /// <param name="path">路径</param>
        /// <param name="paths">路径列表</param>
        /// <returns></returns>
        private bool DeleteTreeNode(string rootPath, string path, string[] paths)
        {
            // A path not starting with the root has backslashes trimmed from both ends and is
            // joined to the root. Example: root "D:\\P" and path "\\a\\b.dwg" become
            // "D:\\P\\a\\b.dwg".
            if (path.StartsWith(rootPath) == false) path = Path.Combine(rootPath, path.Trim(new char[] { '\\' }));

            bool flag = false;
            foreach (string str in paths)
            {
                // The comparison ignores case, and the loop stops at the first equal path.
                flag = string.Equals(path, str, StringComparison.OrdinalIgnoreCase);
                if (flag)
                {
                    break;
                }
            }
            if (flag)
            {
                return true;
            }
            return false;
        }

        private void SetRemoteLocalFileRow(DataRow fDr, string name, string localPath)
        {
            // The row layout is chosen by its columns: a workflow file table (with
            // FILE_IMPORT_RECORD_ID) first, then a design file table; a row with neither is left
            // unchanged. The workflow layout must also have LocalPath and PROJECT_ID columns.
            if (fDr.Table.Columns.Contains(TblDesignWF.FILE_IMPORT_RECORD_ID))
            {
                fDr[TblDesignWF.record_id] = -2;
                fDr[TblDesignWF.CATALOG_ID] = -2;
                fDr[TblDesignWF.FILE_IMPORT_RECORD_ID] = -2;
                fDr[TblDesignWF.FILE_NAME] = name;
                fDr["LocalPath"] = localPath;
                fDr["PROJECT_ID"] = WebService.s_Proj_id;
            }
            else if (fDr.Table.Columns.Contains(TblDesignFile.CATALOG_ID))
            {
                // The design file layout gets -2 for its IDs and file path, user 0 and a doc file
                // name of 0.
                fDr[TblDesignFile.record_id] = -2;
                fDr[TblDesignFile.CATALOG_ID] = -2;
                fDr[TblDesignFile.USER_ID] = 0;
                fDr[TblDesignFile.file_name] = name;
                fDr[TblDesignFile.doc_file_name] = 0;
                fDr[TblDesignFile.file_path] = -2;
            }
        }

        private void SetLocalFileRow(DataRow fDr, string name, string localPath)
        {
            // Same column-based choice as SetRemoteLocalFileRow, but with -1 markers and catalog 0
            // in the workflow layout.
            if (fDr.Table.Columns.Contains(TblDesignWF.FILE_IMPORT_RECORD_ID))
            {
                fDr[TblDesignWF.record_id] = -1;
                fDr[TblDesignWF.CATALOG_ID] = 0;
                fDr[TblDesignWF.FILE_IMPORT_RECORD_ID] = -2;
                fDr[TblDesignWF.FILE_NAME] = name;
                fDr["LocalPath"] = localPath;
                // CHECK_FLAG "0" makes ShowWfDesignFile treat the row as having no flow, and it
                // shows the file directly.
                fDr[TblDesignWF.CHECK_FLAG] = "0";
                fDr["USER_ID"] = WebService.s_UserID;
                fDr[TblDesignWF.BUILD_WORKFLOW_ITEMID] = 0;
            }
            else if (fDr.Table.Columns.Contains(TblDesignFile.CATALOG_ID))
            {
                // The design file layout gets -1 for its IDs and file path, user 1 and a doc file
                // name of 0.
                fDr[TblDesignFile.record_id] = -1;
                fDr[TblDesignFile.CATALOG_ID] = -1;
                fDr[TblDesignFile.USER_ID] = 1;
                fDr[TblDesignFile.file_name] = name;
                fDr[TblDesignFile.doc_file_name] = 0;
                fDr[TblDesignFile.file_path] = -1;
            }
        }
    }
}
