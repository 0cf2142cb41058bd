/*
 * Lets the user inspect and edit stored check points for a CAD drawing, and holds several smaller
 * tree-node commands for the design panel. The edit path runs from Run to CheckEnableEdit, which
 * classifies the drawing as a workflow task file, a real-time check file or another file and
 * decides whether editing is allowed. It then goes through the Show overloads, which pick either
 * the checker form or the designer form and load the chosen block into it. The Update methods copy
 * check-point data into a drawing after a template is copied, keyed either by template system id
 * or by an old file id. The remaining command classes wrap panel, tree and form calls for removing
 * check layers, submitting, checking external references and similar actions.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.Forms;
using SYNEVAN.FenraDex.Forms.ECheck;
using Autodesk.AutoCAD.Interop.Common;

namespace SYNEVAN.FenraDex.Commands
{
    /// <summary>
    /// 编辑校核点
    /// </summary>
    public class EditECheckPoint : BaseCommand
    {
        /// <summary>
        /// 单击选中实例ID
        /// </summary>
        public long ClickObjectId { get; set; }

        /// <summary>
        /// Gets the active drawing, stops unless CheckEnableEdit allows editing, asks the user to
        /// pick a block, and passes the block's name and layer to the three-argument Show.
        /// </summary>
        public override void Run(object sender)
        {
            try
            {
                // These locals only receive CheckEnableEdit's outputs; Show reclassifies the
                // drawing itself by calling CheckEnableEdit again.
                int fileId = 0, submitId = 0;
                bool isWfTaskFile = false, isRealTimeCheck = false;
                string dwgfile = CadUtility.GetCurrentDwgPath();
                if (string.IsNullOrEmpty(dwgfile) ||
                    !CheckEnableEdit(dwgfile, ref isWfTaskFile, ref isRealTimeCheck, ref fileId, ref submitId))
                {
                    return;
                }
                string blockName = null;
                string layerName = null;
                // Any selection that is not an AcadBlockReference becomes null through the as
                // cast, so blockName and layerName stay null and Show still runs.
                AcadBlockReference br = CadUtility.SelectEntity(dwgfile, "请选择校核点块") as AcadBlockReference;
                if (br != null)
                {
                    blockName = br.Name;
                    layerName = br.Layer;
                }
                EditECheckPoint.Show(dwgfile, blockName, layerName);
            }
            catch (Exception ex)
            {
                // Failures anywhere in the chain, including inside Show, are logged and reported
                // to the user instead of being propagated to the host command.
                Log.Write(ex);
                BIMHelper.ShowMessage("编辑校核点失败：" + ex.Message);
            }
        }

        /// <summary>
        /// 检测是否有修改校核点的权限
        /// </summary>
        /// <param name="dwgfile"></param>
        /// <param name="isWfTaskFile"></param>
        /// <param name="isRealTimeCheck"></param>
        /// <param name="realCheckFileid"></param>
        /// <param name="realCheckFileVersionNo"></param>
        /// <returns></returns>
        public static bool CheckEnableEdit(string dwgfile, ref bool isWfTaskFile, ref bool isRealTimeCheck, ref int realCheckFileid, ref int realCheckFileVersionNo)
        {
            // Workflow task files pass unless the task row is missing, or the task is not a design
            // task, the drawing is not a history file and the current check layer is absent. Other
            // files pass when they are real-time check files, and otherwise only when the current
            // user holds the file lock.
            string currCheckLayerName = ECheckPoint.GetCurrentCheckLayer();
            // isWfTaskFile is always written, so callers see the classification even when false is
            // returned.
            isWfTaskFile = BIMDesignPanel.Instance.IsWfTaskFile(dwgfile);
            isRealTimeCheck = false;
            if (isWfTaskFile)
            {
                //关闭模型设计任务工作项
                DataRow wfTask = BIMDesignPanel.Instance.GetWfTaskRow(dwgfile);
                if (wfTask == null)
                {
                    BIMHelper.ShowMessage("未获取到任务项数据！");
                    return false;
                }
                //任务设计CAD未关闭时
                if (!BIMHelper.IsDeignWfTask(wfTask))
                {
                    // History drawings skip the check-layer test and are accepted.
                    bool chkIsHistory = ECheckPoint.CheckIsHistoryFile(dwgfile);
                    //非历史数据文件
                    if (!chkIsHistory)
                    {
                        bool enable = DwgHelper.ExitLayer(dwgfile, currCheckLayerName);
                        //未找到校核图层则表示不需要校验（复制当前图到工作区,直接从工作区打开，打开之前还没提交）
                        if (!enable)
                        {
                            BIMHelper.ShowMessage("该任务项的校核图层不存在，不能修改！");
                            return false;
                        }
                    }
                }
            }
            else
            {
                DataRow fileRow = null;
                // fileRow may come back null; the file id and version ref parameters then keep the
                // values the caller passed in.
                isRealTimeCheck = ECheckPoint.IsRealTimeCheckFile(dwgfile, out fileRow);
                if (fileRow != null)
                {
                    // FILEID and VERSIONNO fill the last two ref parameters, which Run names
                    // fileId and submitId.
                    realCheckFileid = Convert.ToInt32(fileRow["FILEID"]);
                    realCheckFileVersionNo = Convert.ToInt32(fileRow["VERSIONNO"]);
                }
                if (isRealTimeCheck)//实时校核
                {
                    // For a real-time check file the check layer is created in the drawing, and
                    // the method then falls through to return true. The literal arguments are
                    // passed as they stand.
                    CADExt.CadUtility.CreateOnlineCheckLayer(dwgfile, currCheckLayerName, "2016-11-26", true, false); 
                }
                else
                {
                    //判断是否是可编辑的
                    bool enable = BIMHelper.CheckIsFileLockedByCurrentUser(fileRow);
                    // This is the only path where lock ownership decides the result: a file that
                    // is neither a workflow task file nor a real-time check file is editable only
                    // for the user holding its lock.
                    return enable;
                }
            }
            return true;
        }

        /// <summary>
        /// 查阅/修改校核点数据
        /// </summary>
        /// <param name="dwgfile"></param>
        public static void Show(DataRow wfTask, string dwgfile, string blockName, string layerName)
        {
            // The task's data set must hold at least one row in Tables[0], because that row is
            // read for SUBMITID below.
            DataSet ds = BIMDesignPanel.Instance.GetWfDataEntity(wfTask);
            if (ds == null)
            {
                BIMHelper.ShowMessage("未取到工作项数据！");
                return;
            }
            string designFileName = null;
            int catelogID = 0;
            bool isDesignWfTask = BIMHelper.IsDeignWfTask(wfTask);//标记是否为模型设计任务
            // The linked design file id becomes submitFileId in the private Show, and curFileId is
            // passed as -1 so the designer branch falls back to this id.
            int fileId = BIMDesignPanel.Instance.GetWfFileLinkFileID(dwgfile, out designFileName, out catelogID);
            string submitID = ds.Tables[0].Rows[0]["SUBMITID"].ToString();
            // Whether the work item is closed decides if the checker branch prepares data, and the
            // value is forwarded to whichever form loads.
            bool isWorkItemIsClosed = FlowService.WorkItemIsClosed(BIMHelper.GetWorkItemID(wfTask));
            DataRow workFileRow = BIMDesignPanel.Instance.GetWfFileRow(dwgfile.ToLower());
            string windowTitle = "文件名：" + wfTask["WFTITLE"].ToString() + "，关联的校核文件：" + workFileRow["FILENAME"].ToString() + "    --------(";
            // isRealTimeCheckFile is false on this path, so the checker form opens here only for
            // verify tasks whose drawing is outside the work area.
            Show(wfTask, ds, -1, fileId, catelogID, isWorkItemIsClosed, isDesignWfTask, dwgfile, blockName, windowTitle, designFileName, layerName, false);
        }

        /// <summary>
        /// Chooses the checker form when the drawing is outside the work area and belongs to a
        /// verify task, or when it is a real-time check file. Otherwise it chooses the designer
        /// form when isDesignCAD is set. With neither condition met no form is loaded, frm stays
        /// null and only the title step runs.
        /// </summary>
        private static void Show(DataRow wfTask, DataSet workData, int curFileId, int submitFileId, int catalogId, bool isWorkItemIsClose, bool isDesignCAD, string dwgfile, string blockName, string windowTitle, string designFileName, string layerName, bool isRealTimeCheckFile)
        {
            Form frm = null;
            int workFileId = 0;
            string filename2 = null;
            bool isVerifyTask = false;
            if (wfTask != null)
            {
                // WORKFILEID is converted directly, so any task row passed in must carry that
                // column.
                workFileId = Convert.ToInt32(wfTask["WORKFILEID"]);
                isVerifyTask = BIMHelper.IsVerifyWfTask(wfTask);
            }
            bool isWorkFile = BIMDesignPanel.Instance.IsWorkAreaFile(dwgfile);
            if (workData != null)
            {
                // filename2 later sets the designer status: with no work data, or an empty
                // FILENAME, the status is 2, otherwise 0.
                filename2 = workData.Tables[0].Rows[0]["FILENAME"].ToString();
            }
            if ((!isWorkFile && isVerifyTask) || isRealTimeCheckFile)//校核界面:1.既不是工作区文件；2.又是校核任务文件
            {
                // Data preparation runs only when a block was picked and either the work item is
                // still open or the drawing is a real-time check file.
                if (!string.IsNullOrEmpty(blockName) && (!isWorkItemIsClose || isRealTimeCheckFile))
                {
                    using (Progress p = new Progress("正在准备数据..."))
                    {
                        // Looks for check points already stored for this block under submitFileId.
                        bool exist = CheckService.ExistsECheckPoints(submitFileId, blockName);
                        if (!exist)
                        {
                            if (isVerifyTask || isRealTimeCheckFile)//自动recreate
                            {
                                // When none are stored, the check points are read from the drawing
                                // and submitted, and then existence is tested again.
                                DataTable rows = ECheckPoint.GetECheckPoints(dwgfile, true);
                                ECheckPoint.CheckAndSubmitECheckRows(rows, workData, submitFileId, designFileName, catalogId, workFileId);
                                exist = CheckService.ExistsECheckPoints(submitFileId, blockName);
                            }
                            if (!exist)
                            {
                                // The progress window is disposed before the message box, so the
                                // message appears with it already closed; the using block disposes
                                // it once more on exit.
                                p.Dispose();
                                BIMHelper.ShowMessage("内存中未找到该批注清单，请补全" + ((isWorkItemIsClose) ? "" : "（该任务项已完成）"));
                                // Returning here skips loading the form and setting its caption.
                                return;
                            }
                        }
                    }
                }
                // LoadData takes this flag as an int: 1 for real-time check files and 0 otherwise.
                int enableRealTimeModify = isRealTimeCheckFile ? 1 : 0;

                //图审人/校审人
                FrmChecker frmChecker = FrmChecker.Instance;
                // An existing Instance is reused, so repeated calls refill the same window instead
                // of opening new ones.
                if (frmChecker == null) frmChecker = new FrmChecker();
                frm = frmChecker;

                if (isRealTimeCheckFile)
                {
                    // Real-time check files never show the warning; on the other path the warning
                    // follows isWorkFile.
                    frmChecker.ShowWarningMessage(false);
                }
                else
                {
                    frmChecker.ShowWarningMessage(isWorkFile);
                }
                frmChecker.LoadData(wfTask, isWorkItemIsClose, dwgfile, submitFileId, blockName, designFileName, layerName, enableRealTimeModify);
                // When loading does not succeed, the form is disposed instead of shown.
                if (frmChecker.IsLoad)
                {
                    frmChecker.Show();
                }
                else
                {
                    frmChecker.Dispose();
                }
            }
            else if (isDesignCAD)//设计者批注界面
            {
                // -1 from the workflow overload means the submitted file id is used, while the
                // work-area path passes a real id.
                if (curFileId < 0)
                {
                    curFileId = submitFileId;
                }
                // Example: work data whose FILENAME is "a.dwg" gives status 0, and a null workData
                // gives status 2.
                int status = string.IsNullOrEmpty(filename2) ? 2 : 0;
                // The warning appears only in local-disk mode when the current user does not hold
                // the lock on curFileId. If someone else holds the lock and local-disk mode is on,
                // the result is true.
                bool warningMessage = !DataUtility.CheckIsFileLockedByCurrentUser(curFileId) && BIMHelper.IsLocalDiskMode;

                FrmDesigner designer = FrmDesigner.Instance;
                if (designer == null) designer = new FrmDesigner();
                frm = designer;
                designer.ShowWarningMessage(warningMessage);
                if (warningMessage)
                {
                    // With the warning shown, the designer is loaded as though the work item were
                    // closed.
                    isWorkItemIsClose = true;//注释关闭时刷新界面
                }
                designer.LoadData(wfTask, isWorkItemIsClose, dwgfile, submitFileId, blockName, designFileName, layerName, status);
                if (designer.IsLoad)
                {
                    designer.Show();
                }
                else
                {
                    designer.Dispose();
                }
            }
            string key = dwgfile.ToLower();
            // Without a caller title the drawing's file name is used; for example, a path ending
            // in plan.dwg gives "plan.dwg".
            if (string.IsNullOrEmpty(windowTitle))
            {
                windowTitle = Path.GetFileName(dwgfile);
            }
            // The caption prefix depends on the form type. When no form was chosen, frm is null,
            // neither type test matches and no caption is set.
            if (frm is FrmDesigner)
            {
                frm.Text = " 批注和成果文件:  " + windowTitle + "       -----------(文件名：";
            }
            else if (frm is FrmChecker)
            {
                frm.Text = "校核界面:  " + windowTitle + "       -----------(文件名：";
            }
        }

        /// <summary>
        /// Passes no block or layer, so the checker branch skips data preparation because blockName
        /// is empty.
        /// </summary>
        public static void Show(DataRow wfTask, string dwgfile)
        {
            Show(wfTask, dwgfile, null, null);
        }

        /// <summary>
        /// Reclassifies the drawing. Workflow task files are routed through the task-row overload,
        /// and other work-area files go straight to the private Show with no task row and no work
        /// data.
        /// </summary>
        public static void Show(string dwgfile, string blockName, string layerName)
        {
            bool enableEdit = false;
            int fileid = 0;
            int submitId = 0;

            bool isRealTimeCheck = false;//默认不是实时校核

            bool isWorkFile = BIMDesignPanel.Instance.IsWorkAreaFile(dwgfile);//是否为工作区文件

            // The first ref slot is CheckEnableEdit's isWfTaskFile, so enableEdit ends up meaning
            // the drawing is a workflow task file; the branch below follows that flag rather than
            // the method's boolean result.
            EditECheckPoint.CheckEnableEdit(dwgfile, ref enableEdit, ref isRealTimeCheck , ref fileid, ref submitId);

            if (enableEdit)
            {
                DataRow wfTask = BIMDesignPanel.Instance.GetWfTaskRow(dwgfile);
                Show(wfTask, dwgfile, blockName, layerName);
            }
            else if (isWorkFile)//工作区文件
            {
                // The same file id is passed as both the current and the submitted file id.
                int curFileId = fileid;

                string fileOringinalName = Path.GetFileName(dwgfile);
                // Lock ownership fills isDesignCAD. With no task row, the checker opens only for
                // real-time check files, the designer opens only when the current user holds the
                // lock, and otherwise no form appears.
                bool enable = DataUtility.CheckIsFileLockedByCurrentUser(curFileId);
                Show(null, null, curFileId, curFileId, submitId, false, enable, dwgfile, blockName, null, fileOringinalName, layerName, isRealTimeCheck);
            }
        }

        /// <summary>
        /// 复制样板-更新数据，以及校核图层文字/块样式
        /// </summary>
        /// <param name="check_affixRows"></param>
        /// <param name="dwgfile"></param>
        public static void Update(Progress p, List<DataRow> check_affixRows, string dwgFilePath, int workFileId, string workFileName)
        {
            // The caller's progress always advances by exactly two steps here, one for each phase.
            p.Next();
            p.SetDisplayText("加载已有样板的校核/附注数据...");
            //更新数据
            if (check_affixRows != null && check_affixRows.Count > 0)
            {
                // Remembers the SYSTEMID values already synced, so each template system id is
                // processed once no matter how many rows share it.
                List<string> list = new List<string>();
                foreach (DataRow dr in check_affixRows)
                {
                    string sourceTableName = dr["_sourcetablename"].ToString();
                    string sourceSystemId = dr["SYSTEMID"].ToString();
                    // Rows without a SYSTEMID are synced by OLDFILEID when that column exists,
                    // once per row with no de-duplication; without the column they are skipped.
                    if (string.IsNullOrEmpty(sourceSystemId))//验证是否是线性构建图层
                    {
                        if (dr.Table.Columns.Contains("OLDFILEID"))
                        {
                            // OLDFILEID is passed as the submitId argument of the four-argument
                            // Update, which does nothing for ids of zero or below.
                            int oriFileid = Convert.ToInt32(dr["OLDFILEID"]);
                            Log.Write2("复制样板开始以线性同步校核数据。。");
                            //线性构建按项目编号
                            Update(dwgFilePath, oriFileid, workFileId, workFileName);
                            Log.Write2("复制样板结束以线性同步校核数据。。");
                        }
                        continue;
                    }
                    else
                    {
                        if (list.Contains(sourceSystemId)) continue;
                        list.Add(sourceSystemId);
                        Log.Write2("复制样板开始以样板系统编号同步校核数据。。");
                        InitCheckRows(dwgFilePath, workFileId, workFileName, sourceTableName, sourceSystemId);
                        Log.Write2("复制样板结束以样板系统编号同步校核数据。。");
                    }
                }
            }

            p.Next();
            p.SetDisplayText("检测校核图层文字样式...");
            string message = null;
            //更新文字样式
            Log.Write2("复制样板开始检测校核文件的文字样式。。");
            // A failed text-style check closes the progress window and shows the returned message.
            // The method neither stops early nor reports the failure to its caller.
            if (!ECheckPoint.CheckTextStyle(dwgFilePath, out message))
            {
                p.Dispose();
                BIMHelper.ShowMessage(message);
            }
            Log.Write2("复制样板结束检测校核文件的文字样式。。");
        }

        /// <summary>
        /// Finds the template record by table name and system id, takes its CATALOGID, fetches
        /// check points for that catalog under the current file id and name, and writes them into
        /// the drawing. Empty arguments or a missing record leave the drawing unchanged, and
        /// exceptions are only logged.
        /// </summary>
        static void InitCheckRows(string currDwgPath, int currFileId, string currFileName, string sourceTableName, string sourceSystemId)
        {
            try
            {
                if (!string.IsNullOrEmpty(sourceTableName) && !string.IsNullOrEmpty(sourceSystemId))
                {
                    DataSet ds = DataService.OpenDataEntity2(sourceTableName, sourceSystemId);
                    if (ds == null || ds.Tables[0].Rows.Count == 0)
                    {
                        return;
                    }
                    // Only the first row's CATALOGID is used, and it is passed on as a string.
                    string catalogIds = ds.Tables[0].Rows[0]["CATALOGID"].ToString();
                    var ds1 = CheckService.GetECheckPoints(catalogIds, currFileId, currFileName);

                    ECheckPoint.Update(currDwgPath, ds1);
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }

        /// <summary>
        /// 复制样板-SFORM-更新数据，以及校核图层文字/块样式
        /// </summary>
        /// <param name="check_affixRows"></param>
        /// <param name="dwgfile"></param>
        public static void Update(string dwgfile, int submitId, int workfileid, string workFileName)
        {
            try
            {
                // Both ids must be positive, otherwise nothing happens; for example, a template
                // row whose OLDFILEID is 0 syncs nothing.
                if (workfileid > 0 && submitId > 0)
                {
                    //和SFORM不一样，SFORM工作则是将复制过来覆盖的SUBMITFILEID改下就行了，前端校核材料线性构建菜单存储堂好的是SUBMITFILEID
                    //而此处复制的样板中存的是FILEID，所以不能直接用工作区文件id，要通过CATALOGID索引出SUBMITFILEID（新旧块系统编号相同）然后传过来
                    var ds1 = CheckService.GetECheckPoints(submitId, workfileid, workFileName);
                    ECheckPoint.Update(dwgfile, ds1);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so the caller's loop over template rows
                // continues.
                Log.Write(ex);
            }
        }

        /// <summary>
        /// 删除校核点记录
        /// </summary>
        public static void DeleteCheckRow(string dwgfile, string blockName, string layerName)
        {
            // Deletion needs a layer name starting with the current check layer name and a verify
            // task whose work item is still open; any other case does nothing. layerName must not
            // be null, because StartsWith is called on it.
            string currCheckLayerName = ECheckPoint.GetCurrentCheckLayer();
            //鼠标右键删除校核点记录必须是在检查图层
            bool isCheckLayer = layerName.StartsWith(currCheckLayerName);
            if (isCheckLayer)
            {
                //关闭模型设计任务工作项
                DataRow wfTask = BIMDesignPanel.Instance.GetWfTaskRow(dwgfile);
                if (wfTask != null && BIMHelper.IsVerifyWfTask(wfTask) && !FlowService.WorkItemIsClosed(BIMHelper.GetWorkItemID(wfTask)))
                {
                    string designFileName = null;
                    int catelogID = 0;
                    int fileId = BIMDesignPanel.Instance.GetWfFileLinkFileID(dwgfile, out designFileName, out catelogID);
                    // Every stored row matching the design file and block name is passed to
                    // DeleteECheckPoint one at a time.
                    var ds = CheckService.GetECheckPoint(fileId, designFileName, blockName);
                    if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                    {
                        foreach (DataRow dr3 in ds.Tables[0].Rows)
                        {
                            //清空行必填项、设为垃圾数据
                            CheckService.DeleteECheckPoint(dr3);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// 旧模型设计（和SForm类似）-初始化校核内容
    /// </summary>
    public class InitECheckItems : BaseCommand
    {
        public override void Run(object sender)
        {
            // Opens the check-items form modelessly, with problem input hidden and the dictionary
            // edit tabs shown.
            FrmCheckItems frm = new FrmCheckItems();
            frm.HideProblemInput();
            frm.ShowDicEditTabs();
            frm.Show();
        }
    }

    /// <summary>
    /// ？旧模型设计右键 - SForm 校核数据管理的工具栏右键 - 清除
    /// </summary>
    public class RemoveEChecks : BaseCommand
    {
        public override void Run(object sender)
        {
            BIMDesignPanel panel = BIMDesignPanel.Instance;
            // Does nothing when no tree node is selected.
            TreeNode selectedNode = panel.CatalogTreeView.SelectedNode;
            if (selectedNode != null)
            {
                string dwgfile = panel.GetFilePath(selectedNode);
                doRemove(dwgfile);
            }
        }

        /// <summary>
        /// ？旧模型设计右键 - SForm 校核数据管理的工具栏右键 - 删除批注（用于工作区文件）
        /// </summary>
        /// <param name="dwgfile"></param>
        internal static void doRemove(string dwgfile)
        {
            BIMDesignPanel panel = BIMDesignPanel.Instance;
            // Only work-area files are handled; any other path returns without a message.
            if (panel.IsWorkAreaFile(dwgfile))
            {
                // The current user must hold the edit lock before anything is removed.
                if (!BIMHelper.CheckIsFileLockedByCurrentUser(dwgfile))
                {
                    BIMHelper.ShowMessage("请先获取文件编辑权！");
                    return;
                }

                bool exists = ECheckPoint.ExistsECheckPoints(dwgfile);
                if (exists)
                {
                    // Removal goes ahead only when the user answers OK.
                    DialogResult dr = BIMHelper.ShowQuestion("删除的校核点是否可以恢复？", MessageBoxButtons.OKCancel);
                    if (dr == DialogResult.OK)
                    {
                        //批量编辑下，删除校验点所在的图层，而不删除存储在图形库里的数据
                        bool closeDwg = !CadUtility.IsDocumentOpen(dwgfile);
                        ECheckPoint.RemoveECheckLayers(dwgfile, closeDwg);
                        //校核点管理，删除校核图层后，刷新
                        CadUtility.Refresh(dwgfile);
                        BIMHelper.ShowMessage("校核点已删除！");
                    }
                }
                else
                {
                    BIMHelper.ShowMessage("当前文件未发现检测点，无需删除！");
                    return;
                }
            }
        }
    }

    /// <summary>
    /// ？旧模型设计右键菜单 - 实时批注
    /// </summary>
    public class RemoveEChecks2 : BaseCommand
    {
        public override void Run(object sender)
        {
            // Runs the same removal on the drawing active in CAD instead of the tree selection.
            string currdwg = CadUtility.GetCurrentDwgPath();
            RemoveEChecks.doRemove(currdwg);
        }
    }

    /// <summary>
    /// 旧模型设计 - 提交校核内容 - SForm有
    /// </summary>
    public class SubmitECheckPoints : BaseCommand
    {
        public override void Run(object sender)
        {
            // Submits only when a secondary selected node exists; otherwise the command does
            // nothing.
            if (this.SelectedNode2 != null)
            {
                BIMDesignPanel.Instance.SubmitWfCheckItems(this.SelectedNode2);
            }
        }
    }

    /// <summary>
    /// SForm-一键实现带条件 
    /// </summary>
    public class AkeyCarryConditions : BaseCommand
    {
        /// <summary>
        /// These fields are filled in Run and read back in the AfterOpen handler, so they carry the
        /// command's context across the asynchronous open.
        /// </summary>
        private string filepath;
        private string formTitle;
        private int fileID;
        private int catalogID;
        public override void Run(object sender)
        {
            // sender is expected to be a ToolStripItem, and its caption becomes the form title.
            ToolStripItem item = sender as ToolStripItem;
            formTitle = item.Text;

            // Falls back to the tree's current selection; a node is needed from one source or the
            // other, because its tag supplies the file and catalog ids.
            if (this.SelectedNode == null)
            {
                this.SelectedNode = BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;
            }
            this.filepath = BIMDesignPanel.Instance.GetFilePath(this.SelectedNode);

            BIMDesignPanel.DesignNodeTag tag = this.SelectedNode.Tag as BIMDesignPanel.DesignNodeTag;
            this.fileID = tag.GetFileID();
            this.catalogID = tag.GetCatalogID();

            BIMOperator op = new BIMOperator(fileID, this.filepath);
            // The handler is attached before Open is called, so the one-key session runs once the
            // file has been opened.
            op.AfterOpen += AkeyCarryConditions_AfterOpen;
            op.Open();
        }
        void AkeyCarryConditions_AfterOpen(object sender, BIMOperator.CallBackEventArgs e)
        {
            // A new session carries the captured ids, node and title into DoOneKeyConditions.
            BIMSession session = BIMSession.Create();
            session.FileID = this.fileID;
            session.CatalogID = this.catalogID;
            session.CurrentNode = this.SelectedNode;
            session.FormTitle = this.formTitle;
            session.DoOneKeyConditions(this.filepath);
        }
    }

    /// <summary>
    /// 旧模型设计 - check外部参照
    /// </summary>
    public class CheckExtRefFile : BaseCommand
    {
        public override void Run(object sender)
        {
            // SelectedNode falls back to SelectedNode2; the tag and path below are both read from
            // SelectedNode2.
            if (this.SelectedNode == null)
            {
                this.SelectedNode = SelectedNode2;
            }
            if (this.SelectedNode == null)
            {
                return;
            }
            BIMDesignPanel.DesignNodeTag tag = this.SelectedNode2.Tag as BIMDesignPanel.DesignNodeTag;
            string filepath = BIMDesignPanel.Instance.GetFilePath(this.SelectedNode2);
            //图库
            if (!DwgHelper.CheckReadDwgFile(filepath, true))
            {
                return;
            }

            //包含了下载外部参照
            DataSet ds = BIMHelper.CheckExtRefFiles(tag.GetFileID(), filepath, 1, true);
            // No data set or no rows means the drawing has no external references.
            if (ds == null || ds.Tables[0].Rows.Count == 0)
            {
                BIMHelper.ShowMessage("无外部参照");
            }
            else
            {
                // Rows with FILEID 0 are the ones treated as changes. When there are none the user
                // is told that no update is needed; otherwise no message is shown.
                DataRow[] rows = ds.Tables[0].Select("FILEID=0");
                if (rows.Length == 0)
                {
                    BIMHelper.ShowMessage("外部参照无新的修改，无需更新！");
                }
            }
        }
    }

    /// <summary>
    /// 旧模型设计 - copy图文件，如果该文件为其他人的工作项的关联文件,该记录不关联，保存该图文件
    /// </summary>
    public class CopyFile : BaseCommand
    {
        /// <summary>
        /// Static, so the node recorded here stays available after the command object is gone. Run
        /// only records the node and copies nothing.
        /// </summary>
        public static TreeNode s_CopyFileNode;
        public override void Run(object sender)
        {
            CopyFile.s_CopyFileNode = BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;
        }
    }

    /// <summary>
    /// 旧模型设计（和SForm类似）- 针对构造柱-某些图元有错误是生成构造柱图
    /// </summary>
    public class CreateBuiltDrawing : BaseCommand
    {
        public override void Run(object sender)
        {
            if (this.SelectedNode2 == null)
            {
            }
            else
            {
                BIMDesignPanel.DesignNodeTag tag = this.SelectedNode2.Tag as BIMDesignPanel.DesignNodeTag;
                //用于标记成果文件
                if (tag.FileDataRow != null && tag.FileDataRow["DOCUMENTTYPEID"].ToString() == "2")
                {
                    BIMHelper.ShowMessage("该文件为构造柱成果文件，不能生成构造柱图！");
                    return;
                }
                // The menu item's caption becomes the form title, so sender is expected to be a
                // ToolStripItem.
                ToolStripItem item = sender as ToolStripItem;
                FrmCreateBuiltDrawing frm = new FrmCreateBuiltDrawing(this.SelectedNode2);
                frm.Text = item.Text;
                frm.Show();
            }
        }
    }

    /// <summary>
    /// 旧模型设计 - 执行构件检查
    /// </summary>
    public class CreateComponent : BaseCommand
    {
        public override string GroupMenuText
        {
            get
            {
                return "执行构件检查";
            }
        }

        public override void Run(object sender)
        {
            if (this.SelectedNode == null)
            {
                this.SelectedNode = SelectedNode2;
            }
            if (this.SelectedNode == null)
            {
                return;
            }
            BIMDesignPanel.DesignNodeTag tag = this.SelectedNode2.Tag as BIMDesignPanel.DesignNodeTag;
            string filepath = BIMDesignPanel.Instance.GetFilePath(this.SelectedNode2);
            ToolStripItem item = sender as ToolStripItem;
            AutoCADKit kit = new AutoCADKit();
            kit.CurrentNode = this.SelectedNode2;
            kit.FileID = tag.GetFileID();
            kit.CatalogID = tag.GetCatalogID();

            //判断外部参照是不是自动更新了
            bool result = BIMHelper.CheckExtRefFiles2(kit.FileID, filepath, 2, true);
            if (!result)
            {
                return;
            }

            //保存
            CadUtility.Save(filepath);

            FrmCreateComponent frm = new FrmCreateComponent(kit, filepath);
            // Without a menu caption, neither the kit's title nor the form's title is set.
            if (item != null && !string.IsNullOrEmpty(item.Text))
            {
                kit.FormTitle = item.Text;
                frm.Text = item.Text;
            }
            frm.Show();
        }
    }
}
