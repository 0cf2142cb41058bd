/*
 * A WinForms user control where a designer or a checker reads and answers review points tied to a
 * CAD drawing, with the point records shown in a grid bound to a DataSet. LoadData must run first:
 * it stores the file, block and workflow context, builds the SQL filter, loads the grid, may hand
 * off to FrmUpdateItem and close the host form, and only then wires the grid events. Focusing a
 * row copies its values into the radio buttons and text boxes through ShowCheckPointValues, and
 * from then on the change handlers set m_isModified. Saving copies the controls back into
 * m_currRow, checks the required notes, saves the modified rows, logs each one and passes the
 * DataSet to ECheckPoint.Update for the drawing. Which buttons are enabled is recomputed from the
 * role flags, the closed flag, a cache of workflow states and the checked rows, while attachment
 * ids live as comma-joined strings in three columns handled by static helpers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Base;
using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.Model;

namespace SYNEVAN.FenraDex.Forms.ECheck
{
    /// <summary>
    /// 校审点的用户控件
    /// </summary>
    public class UCCheckPoint : UserControl
    {
        #region vars
        /// <summary>
        /// 文件编号
        /// </summary>
        private int m_fileid;
        /// <summary>
        /// 文件编号, 用于检查点文件识别
        /// </summary>
        public int FileID { get { return m_fileid; } }

        /// <summary>
        /// 文件名称, 用于检查点文件识别
        /// </summary>
        string m_filename;
        /// <summary>
        /// 文件名称, 用于检查点文件识别
        /// </summary>
        public string FileName { get { return m_filename; } }

        /// <summary>
        /// 保存方式: 0直接保存, 1截屏, 2上传附件
        /// </summary>
        int m_saveType;

        /// <summary>
        /// 检查点数据是否已关闭
        /// </summary>
        bool m_isClosed = false;

        /// <summary>
        /// 文件是否被当前用户锁定
        /// </summary>
        bool m_isLockByCurrentUser;

        /// <summary>
        /// 检查点列表默认宽度
        /// </summary>
        int m_listWidth;

        /// <summary>
        /// 是否为流程任务文件
        /// </summary>
        bool m_isWfTaskFile;

        /// <summary>
        /// 检查点列表是否已显示
        /// </summary>
        bool m_show;

        /// <summary>
        /// 图元名称
        /// </summary>
        string m_blockName;

        /// <summary>
        /// 图层名称
        /// </summary>
        string m_layerName;

        /// <summary>
        /// 窗体默认高度
        /// </summary>
        int iFormWidth;

        /// <summary>
        /// 是否为设计师
        /// </summary>
        bool m_isDesigner = false;
        /// <summary>
        /// 是否为设计师
        /// </summary>
        public bool IsDesigner { get { return m_isDesigner; } set { m_isDesigner = value; } }

        /// <summary>
        /// 是否为校对人或审核人
        /// </summary>
        bool m_isChecker;
        /// <summary>
        /// 是否为校对人或审核人
        /// </summary>
        public bool IsChecker { get { return m_isChecker; } set { m_isChecker = value; } }

        /// <summary>
        /// 流程文件路径
        /// </summary>
        string m_wfFilePath;
        /// <summary>
        /// 流程文件路径
        /// </summary>
        public string WfFilePath { get { return m_wfFilePath; } }

        /// <summary>
        /// BIM协同平台的设计任务行
        /// </summary>
        DataRow m_wfTaskRow = null;

        /// <summary>
        /// 当前选择行
        /// </summary>
        DataRow m_currRow;
        /// <summary>
        /// 当前选择行
        /// </summary>
        public DataRow CurrRow { get { return m_currRow; } }

        /// <summary>
        /// 数据源
        /// </summary>
        public DataSet DataSource { get { return ezGridViewPanel_ecpts.DataSource; } }

        /// <summary>
        /// 是否初始化数据完成
        /// </summary>
        bool m_isLoad = false;
        /// <summary>
        /// 是否初始化数据完成
        /// </summary>
        public bool IsLoad { get { return m_isLoad; } }

        /// <summary>
        /// 数据是否已修改
        /// </summary>
        bool m_isModified = false;
        /// <summary>
        /// 数据是否已修改
        /// </summary>
        public bool IsChanged { get { return m_isClosed ? false : m_isModified; } }

        /// <summary>
        /// 检查点时实上传标志
        /// </summary>
        int m_realTimeCheckFlag;
        /// <summary>
        /// 检查点时实上传标志
        /// </summary>
        public int RealTimeCheckFlag { get { return m_realTimeCheckFlag; } }

        /// <summary>
        /// 校审状态列名称
        /// </summary>
        private const string c_echeckStatus = "echeckstatus";

        /// <summary>
        /// 检查点列表云个性化标志
        /// </summary>
        private string m_userPropKey = "echeckstatus";

        /// <summary>
        /// 检查点列表默认过滤条件
        /// </summary>
        string m_oldDataFilter;
        /// <summary>
        /// 检查点列表按文件过滤条件
        /// </summary>
        private const string m_defaultDataFilter = " and ((@fileid>0 and (bim_echeckrecords.linkfileid=@fileid or bim_echeckrecords.linkfileid in (select fileid from bim_files where fromfileid=@fileid))) or ((@fileid<=0 or bim_echeckrecords.linkfileid<=0) and bim_echeckrecords.linkfilename=@filename))";
        /// <summary>
        /// 流程任务状态缓存
        /// </summary>
        Dictionary<string, int> dicBlockName;

        /// <summary>
        /// 当前选择行的打开窗口
        /// </summary>
        Form m_form = null;

        /// <summary>
        /// These control fields are created and laid out in InitializeComponent; their
        /// role-dependent visibility and enabled state are changed later by LoadData and by the
        /// SetModifyButtonEnabled and SetCheckButtonEnabled methods.
        /// </summary>
        private IContainer components;
        private GroupBox pk_modify;
        private RadioButton rdo_closed;
        private RadioButton rdo_noChange;
        private RadioButton rdo_revised;
        private TextBox txt_commit;
        private GroupBox pk_check;
        private RadioButton rdo_uapss;
        private RadioButton rdo_pass;
        private TextBox txt_check_value;
        private GroupBox grp_ecpts;
        private Panel pnl_left;
        private EZGridViewPanel ezGridViewPanel_ecpts;
        private ContextMenuStrip cms_ecpts;
        private ToolStripMenuItem tsmi_delete;
        private CheckBox chk_all;
        private Button btn_batch_modify;
        private Button btn_batch_check;
        private Panel pnl_buttons;
        private Button btn_save_close;
        private Button btn_save;
        private Button btn_list;
        private CheckBox chk_check;
        private Button btn_screen;
        private GroupBox pk_desc;
        private TextBox txt_modify_top;
        private Button btn_design_bef;
        private ComboBox cmb_design_bef;
        private Button btn_check_bef;
        private ComboBox cmb_check_bef;
        private Button btn_design_now;
        private ComboBox cmb_design_now;
        private ContextMenuStrip cms_check_bef;
        private ContextMenuStrip cms_design_now;
        private ToolStripMenuItem tsmi_design_now_del;
        private ContextMenuStrip cms_design_bef;
        private ToolStripMenuItem tsmi_design_bef_del;
        private ToolStripMenuItem tsmi_check_del;

        #endregion

        #region event
        /// <summary>
        /// 加载数据后出发
        /// </summary>
        public event EventHandler AfterLoad;
        /// <summary>
        /// 选择行变更时出发
        /// </summary>
        public event EventHandler FocusedRowChanged;
        #endregion

        #region private method
        /// <summary>
        /// 生成SQL
        /// </summary>
        /// <param name="sb"></param>
        private void SetECheckNameFilter(StringBuilder sb)
        {
            // Builds an IN clause on oper_checkname from the names ECheckPoint returns for the
            // drawing path, so that the list covers every point whose check name belongs to this
            // drawing rather than one file.
            List<string> checkNames = ECheckPoint.GetECheckNames(WfFilePath);
            if (checkNames != null)
            {
                // Each single quote is doubled so a name stays inside its SQL literal, and null
                // entries are passed through unchanged; for the names A and B'C the appended text
                // is " and bim_echeckrecords.oper_checkname in ('A','B''C')".
                checkNames = checkNames.ConvertAll(n => n == null ? n : n.Replace("'", "''"));
            }
            sb.Append(" and bim_echeckrecords.oper_checkname in ('" + DataUtility.Join(checkNames, "','") + "')");
        }

        /// <summary>
        /// 是否可编辑校审点
        /// </summary>
        /// <param name="drs">校审点记录</param>
        /// <param name="isFireEvent">是否校验流程任务</param>
        /// <returns>true/false</returns>
        private bool IsCanEdit(List<DataRow> drs, bool isFireEvent)
        {
            // A list counts as editable only when it is non-empty and every row passes the
            // single-row check; the loop stops at the first row that fails, so the result is the
            // value for that row. The result check (act) is always on here, and isFireEvent is
            // passed on as the workflow-task flag.
            bool isOK = drs.Count > 0;
            foreach (DataRow dr in drs)
            {
                isOK = IsCanEdit(dr, true, isFireEvent);
                if (isOK == false)
                {
                    break;
                }
            }
            return isOK;
        }

        /// <summary>
        /// 根据流程任务检查是否可在校审流程中操作
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        public bool CheckIsInFlow(DataRow dr)
        {
            // Unlike the private overload, a row counts as being in a flow whenever oper_wftaskid
            // is non-empty, with no server lookup; callers use it to choose between the screenshot
            // and upload button and to set the mode of the batch and update dialogs.
            string wfTaskID = dr["oper_wftaskid"].ToString();
            return !string.IsNullOrEmpty(wfTaskID);
        }

        /// <summary>
        /// 是否可编辑校审点
        /// </summary>
        /// <param name="dr">校审点行</param>
        /// <returns>true/false</returns>
        private bool IsCanEdit(DataRow dr)
        {
            // Shorthand used by drawing, saving and batch checking: both the result check and the
            // workflow-task check are on.
            return IsCanEdit(dr, true, true);
        }

        /// <summary>
        /// 根据流程任务检查是否可在校审流程中操作
        /// </summary>
        /// <param name="dr"></param>
        /// <param name="isItem"></param>
        /// <returns></returns>
        private bool CheckIsInFlow(DataRow dr, bool isItem)
        {
            // Rows without a task id are always allowed.
            string wfTaskID = dr["oper_wftaskid"].ToString();
            if (string.IsNullOrEmpty(wfTaskID) == false)
            {
                // The workflow state of a task is fetched from CheckService only on first use and
                // kept in dicBlockName under the task id, so later rows of the same task reuse the
                // cached value instead of calling the service again.
                if (dicBlockName.ContainsKey(wfTaskID) == false)
                {
                    dicBlockName[wfTaskID] = CheckService.GetECheckPointWfState(m_fileid, m_filename, wfTaskID, null, isItem);
                }
                // A cached state of 21 or above blocks the row; for example a state of 20 lets the
                // row through and 21 refuses it.
                if (dicBlockName[wfTaskID] >= 21)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 是否可编辑校审点
        /// </summary>
        /// <param name="dr">校审点行</param>
        /// <param name="act">是否检查校审结果</param>
        /// <param name="isItem">是否校验流程任务</param>
        /// <returns>true/false</returns>
        private bool IsCanEdit(DataRow dr, bool act, bool isItem)
        {
            // Checks run in order and each failure returns false at once: missing row, closed
            // review, then (only when act is set) no result value in colprops.
            if (dr == null)
            {
                return false;
            }
            //校审已关闭
            if (m_isClosed)
            {
                return false;
            }
            if (act && this.GetResultAlert(dr) <= 0)
            {
                return false;
            }
            // Only the user named in oper_whopass may edit the point, compared as strings against
            // the logged-in user id.
            if (dr["oper_whopass"].ToString() != WebService.s_UserID)
            {
                return false;
            }
            // A point that ECheckPoint already reports as passed, judged from its colprops text,
            // can no longer be changed.
            if (ECheckPoint.IsPassECheckPoint(dr["colprops"].ToString()))
            {
                return false;
            }
            // When LoadData received a workflow task row and isItem is set, the answer comes from
            // that task row alone; without a task row the per-task state cache decides. When a
            // task row exists but isItem is false, neither branch applies and the row is editable.
            if (isItem && m_wfTaskRow != null)
            {
                return BIMHelper.IsVerifyWfTask(m_wfTaskRow);
            }
            else if (m_wfTaskRow == null && CheckIsInFlow(dr, false) == false)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 是否可编辑校审点
        /// </summary>
        /// <param name="dr">校审点行</param>
        /// <returns>true/false</returns>
        private bool IsCanEditNew(DataRow dr)
        {
            // A missing row is never editable.
            if (dr == null)
            {
                return false;
            }

            // True means the designer has not written a new opinion yet (colvalues_new is empty);
            // IsCanEditPass uses this to decide which set of rules applies.
            return (dr["colvalues_new"].ToString().Length == 0);
        }

        /// <summary>
        /// 是否可编辑校审点
        /// </summary>
        /// <param name="drs">校审点记录</param>
        /// <returns>true/false</returns>
        private bool IsCanEditPass(List<DataRow> drs)
        {
            // Same all-or-nothing scheme as the list form of IsCanEdit, but using the designer
            // rules; an empty list gives false.
            bool isOK = drs.Count > 0;
            foreach (DataRow dr in drs)
            {
                isOK = IsCanEditPass(dr);
                if (isOK == false)
                {
                    break;
                }
            }
            return isOK;
        }

        /// <summary>
        /// 是否可编辑校审点
        /// </summary>
        /// <param name="dr">校审点行</param>
        /// <returns>true/false</returns>
        private bool IsCanEditPass(DataRow dr)
        {
            if (dr == null)
            {
                return false;
            }
            // Designer rules: nothing is editable in a workflow task file.
            if (m_isWfTaskFile)
            {
                return false;
            }

            // A point without a new opinion may be answered only while the file is locked by the
            // current user.
            if (IsCanEditNew(dr))
            {
                if (m_isLockByCurrentUser == false)
                {
                    return false;
                }
            }
            else
            {
                // A point that already has an opinion stays editable unless its flow state blocks
                // it (looked up only when LoadData got no task row) or the review has been closed.
                if (m_wfTaskRow == null && CheckIsInFlow(dr, true) == false)
                {
                    return false;
                }
                if (m_isClosed)
                {
                    return false;
                }
            }

            return true;
        }
        #endregion

        #region event
        /// <summary>
        /// 表格增加一个状态列
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件参数</param>
        private void ColumnAdded(object sender, EventArgs e)
        {
            // Builds a display-model column for echeckstatus with an empty caption, centred
            // content and visible.
            SYNEVAN.FenraDex.Model.DataColumnModel column = new SYNEVAN.FenraDex.Model.DataColumnModel();
            column.ColumnName = "echeckstatus";
            column.DisplayName = "";
            column.Visible = "true";
            column.ContentAlign = "MiddleCenter";

            // Inserted at index 2, so it becomes the third column of the grid's data model.
            this.ezGridViewPanel_ecpts.DataModel.Columns.Insert(2, column);
        }

        /// <summary>
        /// 表格增加数据
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件参数</param>
        private void AddColumn(object sender, EventArgs e)
        {
            // Fills echeckstatus for every row of the first table so the grid can show a status
            // per point.
            DataSet ds = this.ezGridViewPanel_ecpts.DataSource;
            if (!ds.Tables[0].Columns.Contains("echeckstatus"))
            {
                // The column is added only once; later calls just overwrite its values.
                ds.Tables[0].Columns.Add("echeckstatus");
            }

            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                // "RED-5" when colprops is empty or 0, otherwise "Delete" when oper_state is
                // anything but 1, otherwise "OK-5" for a designer or "Free-2" for any other user.
                // SaveData calls this after a checker saves so the status follows the saved
                // values.
                if (GetResultAlert(dr) == 0)
                {
                    dr["echeckstatus"] = "RED-5";
                }
                else if (GetResultState(dr) != 1)
                {
                    dr["echeckstatus"] = "Delete";
                }
                else
                {
                    if (m_isDesigner)
                    {
                        dr["echeckstatus"] = "OK-5";
                    }
                    else
                    {
                        dr["echeckstatus"] = "Free-2";
                    }
                }
            }
        }

        /// <summary>
        /// 获取指定文件和图元名称的校审点行
        /// </summary>
        /// <param name="fid">文件编号</param>
        /// <param name="blockName">图元名称</param>
        /// <returns></returns>
        private DataRow GetBlockRow(int fid, string blockName)
        {
            // Searches only the first table of the grid's DataSet and returns the first match or
            // null.
            DataTable dt = this.ezGridViewPanel_ecpts.DataSource.Tables[0];
            // DataTable.Select compares fid and blockName as quoted string literals, e.g. fid 15
            // and block P1 give the filter linkfileid='15' and colname='P1'.
            DataRow[] drs = dt.Select(string.Format("linkfileid='{0}' and colname='{1}'", fid, blockName));

            return drs.Length > 0 ? drs[0] : null;
        }

        /// <summary>
        /// 数据初始化处理
        /// </summary>
        /// <param name="p_form">当前窗口</param>
        /// <param name="wfTaskRow">工作流的任务行</param>
        /// <param name="isClosed">是否已关闭</param>
        /// <param name="wfFilePath">校审文件</param>
        /// <param name="fileid">文件编号</param>
        /// <param name="blockName">图元名称</param>
        /// <param name="filename">文件名称</param>
        /// <param name="layerName">图层名称</param>
        /// <param name="realTimeCheckFlag">检查点时实上传标志</param>
        public void LoadData(Form p_form, DataRow wfTaskRow, bool isClosed, string wfFilePath, int fileid, string blockName, string filename, string layerName, int realTimeCheckFlag)
        {
            // m_isLoad stays false through the whole load so that ShowCheckList and HideCheckList,
            // called below, skip refreshing the detail controls; it turns true only at the very
            // end.
            m_isLoad = false;

            m_form = p_form;
            m_wfTaskRow = wfTaskRow;

            int rowid = -1;
            m_isClosed = isClosed;
            m_wfFilePath = wfFilePath;
            m_fileid = fileid;
            m_blockName = blockName;
            // The list group's current width is kept so the host form can later shrink or grow by
            // it, and the host form's height is kept in iFormWidth as the full height that
            // ShowCheckPointValues restores or reduces.
            m_listWidth = grp_ecpts.Width;
            iFormWidth = p_form.Height;
            m_layerName = layerName;
            m_filename = filename;
            m_realTimeCheckFlag = realTimeCheckFlag;

            // Both values are read once per load and then used by IsCanEditPass for every row.
            m_isWfTaskFile = BIMHelper.IsWfTaskFile(wfFilePath);
            m_isLockByCurrentUser = DataUtility.CheckIsFileLockedByCurrentUser(fileid);

            // Removing before adding keeps exactly one FormClosing handler when LoadData runs more
            // than once on the same form.
            p_form.FormClosing -= new FormClosingEventHandler(p_form_FormClosing);
            p_form.FormClosing += new FormClosingEventHandler(p_form_FormClosing);

            // Base condition for every load; ResetCheckLogFilter starts again from it when it
            // switches to the check-name filter.
            m_oldDataFilter = "linkfileid>-1";
            // The setting stored under m_userPropKey records whether the list was last shown ("1")
            // and is written back by btn_list_Click.
            bool useUserPropsOpenImages = (BIMSetting.GetSetting(m_userPropKey) == "1");
            StringBuilder sb = new StringBuilder(m_oldDataFilter);

            // @fileid and @filename feed m_defaultDataFilter; they are set even when the
            // check-name filter is used instead.
            ParameterBuilder pb = new ParameterBuilder();
            pb.AddParameter("@fileid", fileid);
            pb.AddParameter("@filename", filename);

            // The per-file filter applies only when a block was named and the user is a checker,
            // or a designer whose saved setting keeps the list hidden; every other case lists the
            // points by check name.
            if (!string.IsNullOrEmpty(blockName) && (m_isChecker || (m_isDesigner && useUserPropsOpenImages == false)))
            {
                sb.Append(m_defaultDataFilter);
                pb.AddParameter("@blockName", blockName);
            }
            else
            {
                SetECheckNameFilter(sb);
            }

            // Only checkers get the delete column with its handler and the "only my points"
            // checkbox; unsubscribing first keeps a single handler across reloads.
            if (m_isChecker)
            {
                this.ezGridViewPanel_ecpts.ShowDeleteColumn = true;
                this.ezGridViewPanel_ecpts.DeleteHandler = new EventHandler(txtBtn_ecpts_Delete);
                this.chk_check.Visible = true;
                this.chk_check.CheckedChanged -= chk_show_CheckedChanged;
                this.chk_check.CheckedChanged += chk_show_CheckedChanged;
            }

            // Grid layout for this control: row numbers, no in-place editing, a 50 pixel minimum
            // column width, a multi-row check column and no footer.
            this.ezGridViewPanel_ecpts.ShowIndex = true;
            this.ezGridViewPanel_ecpts.ShowEditor = false;
            this.ezGridViewPanel_ecpts.ColumnMinWidth = 50;
            this.ezGridViewPanel_ecpts.MultiCheck = true;
            this.ezGridViewPanel_ecpts.ShowCheckedColumn = true;
            this.ezGridViewPanel_ecpts.DevGridView.OptionsView.ShowFooter = false;

            this.ezGridViewPanel_ecpts.DataID = "_ECHECKRECORD_";
            // The built filter and its parameters are handed to the grid with ReplaceWhere set;
            // the LoadData call below runs the query.
            this.ezGridViewPanel_ecpts.DataFilter = sb.ToString();
            this.ezGridViewPanel_ecpts.GlobalParams = pb.GlobalParams;
            this.ezGridViewPanel_ecpts.ReplaceWhere = true;


            this.ezGridViewPanel_ecpts.LoadData();


            // Accepting changes right after loading marks every row Unchanged, so SaveData's
            // GetChanges(Modified) later sees only the edits made in this control.
            this.ezGridViewPanel_ecpts.DataSource.AcceptChanges();
            // Select all is offered only when more than one row came back.
            AdjustBtns();

            DataTable dt = this.ezGridViewPanel_ecpts.DataSource.Tables[0];
            // Without a block name the whole file is listed, and an empty result ends the load
            // with a message; m_isLoad then stays false and neither the grid events nor AfterLoad
            // are set up.
            if (string.IsNullOrEmpty(blockName))
            {//显示文件的所有点
                if (dt.Rows.Count == 0)
                {
                    BIMHelper.ShowMessage(@"没有相关图元!");
                    return;
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(blockName))
                {
                    DataRow drBlock = GetBlockRow(fileid, blockName);
                    if (drBlock != null)
                    {
                        // A checker opening a still-open review on a point whose colprops holds no
                        // result (GetResultAlert returns 0) is sent to FrmUpdateItem instead of
                        // this control.
                        if (m_isChecker && m_isClosed == false)
                        {
                            m_isLoad = false;
                            DataRow dr = drBlock;
                            int flag = GetResultAlert(dr);
                            if (flag == 0)
                            {
                                string editItemID = dr["oper_wftaskid"].ToString();
                                // An update window already open for the same task id is brought to
                                // front instead of creating a second one.
                                FrmUpdateItem item = FrmUpdateItem.Get(editItemID);
                                if (item == null || item.IsDisposed)
                                {
                                    // The block name is re-read from the row itself, and editing
                                    // is also allowed when the layer name starts with the current
                                    // check layer.
                                    blockName = GetBlockName(dr, false);

                                    string checkLayer = ECheckPoint.GetCurrentCheckLayer();
                                    bool isCanEdit = IsCanEdit(dr, true, false) || layerName.StartsWith(checkLayer);
                                    item = new FrmUpdateItem(CheckIsInFlow(dr), dr, blockName, layerName, wfFilePath, isCanEdit);
                                    item.Show();
                                }
                                else
                                {
                                    item.Activate();
                                }
                                // The host form closes right after the hand-off, and the method
                                // returns before the grid events are wired.
                                this.m_form.Close();
                                return;
                            }
                            else if (useUserPropsOpenImages)
                            {
                                // When the list is to be shown, the per-file filter is swapped for
                                // the check-name filter and the grid reloaded before the block row
                                // is focused.
                                ResetCheckLogFilter();
                            }
                        }
                        // Focuses the block's row; the index it returns is not needed here because
                        // it is looked up again below.
                        SetCheckBlockRowIndex(fileid, blockName);
                    }
                }
                // Shows or hides the list according to the saved setting; with m_isLoad still
                // false these calls only resize the form.
                if (useUserPropsOpenImages)
                {
                    ShowCheckList();
                }
                else
                {
                    HideCheckList();
                }
            }
            // Row 0 is shown by default; with both a drawing path and a block name the block's row
            // is used instead, and SetCheckBlockRowIndex also returns 0 when no row matches.
            if (dt.Rows.Count > 0)
            {
                rowid = 0;
                if (!string.IsNullOrEmpty(wfFilePath))
                {
                    if (!string.IsNullOrEmpty(blockName))
                    {
                        rowid = SetCheckBlockRowIndex(fileid, blockName);
                    }
                }
            }
            // rowid stays -1 only when the grid is empty, in which case no detail values are
            // shown.
            if (rowid > -1)
            {
                ShowCheckPointValues(rowid);
            }

            // Each grid handler is removed before it is added so repeated loads do not stack
            // handlers and fire them twice.
            this.ezGridViewPanel_ecpts.DevGridView.FocusedRowChanged -= new FocusedRowChangedEventHandler(FocusedRowChangedEvent);
            this.ezGridViewPanel_ecpts.DevGridView.FocusedRowChanged += new FocusedRowChangedEventHandler(FocusedRowChangedEvent);

            this.ezGridViewPanel_ecpts.DevGridView.DoubleClick -= new EventHandler(DevGridView_DoubleClick);
            this.ezGridViewPanel_ecpts.DevGridView.DoubleClick += new EventHandler(DevGridView_DoubleClick);

            this.ezGridViewPanel_ecpts.DevGridView.CellValueChanging -= new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(DevGridView_CellValueChanging);
            this.ezGridViewPanel_ecpts.DevGridView.CellValueChanging += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(DevGridView_CellValueChanging);

            this.ezGridViewPanel_ecpts.DevGridView.CustomDrawCell -= new RowCellCustomDrawEventHandler(DevGridView_CustomDrawCell);
            this.ezGridViewPanel_ecpts.DevGridView.CustomDrawCell += new RowCellCustomDrawEventHandler(DevGridView_CustomDrawCell);

            // Subscribers are told that loading finished while m_isLoad is still false.
            if (AfterLoad != null)
            {
                AfterLoad(this, EventArgs.Empty);
            }
            m_isLoad = true;
        }

        /// <summary>
        /// 点击过滤检查栏仅显示自己的校审点
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件参数</param>
        private void chk_show_CheckedChanged(object sender, EventArgs e)
        {
            // Filters only the default view of the first table, so the rows themselves are
            // untouched; unchecking clears the filter. For user id 7 the filter is
            // oper_whopass='7'.
            if (m_isChecker && ezGridViewPanel_ecpts.DataSource != null)
            {
                ezGridViewPanel_ecpts.DataSource.Tables[0].DefaultView.RowFilter = chk_check.Checked ? "oper_whopass='" + WebService.s_UserID + "'" : string.Empty;
            }
        }

        /// <summary>
        /// 检查点表格行或列自定义样式显示时间
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件参数</param>
        private void DevGridView_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
        {
            try
            {
                // Negative row handles are group or special rows and are skipped.
                if (e.RowHandle > -1)
                {
                    DataRow dr = this.ezGridViewPanel_ecpts.DevGridView.GetDataRow(e.RowHandle);
                    if (dr != null)
                    {
                        // For checkers, rows they may not edit are drawn gray, and the
                        // echeckstatus cell shows "修改" only where IsFileCheckerModify allows
                        // changing or deleting the point.
                        if (m_isChecker)
                        {
                            if (!IsCanEdit(dr))
                            {
                                e.Appearance.ForeColor = Color.Gray;
                                e.Appearance.Options.UseForeColor = true;
                            }
                            if (e.Column.FieldName == "echeckstatus")
                            {
                                e.DisplayText = IsFileCheckerModify(dr) ? "修改" : string.Empty;
                            }
                        }
                        // The focused row is painted white on royal blue after the gray above, so
                        // its colours win.
                        if (e.RowHandle == this.ezGridViewPanel_ecpts.DevGridView.FocusedRowHandle)
                        {
                            //设置选择行样式
                            e.Appearance.ForeColor = Color.White;
                            e.Appearance.Options.UseForeColor = true;
                            e.Appearance.BackColor = Color.RoyalBlue;
                            e.Appearance.BackColor2 = Color.RoyalBlue;
                            e.Appearance.Options.UseBorderColor = true;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 表格控件值修改事件
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件参数</param>
        private void DevGridView_CellValueChanging(object sender, CellValueChangedEventArgs e)
        {
            // The button state is refreshed 500 ms later through CadApp.SetTimeout, carrying
            // whether the new cell value is "OK-5"; SetResultButtonEnabled then marks the selected
            // row as checked when that flag is true.
            TimerCheckCurrRow uitem = new TimerCheckCurrRow();
            uitem.owner = this;
            uitem.checkCurrRow = e.Value != null && e.Value.ToString() == "OK-5";
            SYNEVAN.FenraDex.CADExt.CadApp.SetTimeout(500, new MethodInvoker(uitem.Run));
        }

        /// <summary>
        /// 设置校审结果最终选项状态
        /// </summary>
        ///<param name="flag">选择校审的总数</param>
        ///<param name="isChecked">是否选择</param>
        ///<param name="exclusive">是否独占站</param>
        private void ResetCheckAlert(int flag, ref bool isChecked, ref bool exclusive)
        {
            // Turns one enabled flag and a count of selected points into two results. With
            // isChecked true: a count of 0 disables both single editing and the batch button; 1
            // keeps single editing and hides the batch button; more than 1 disables single editing
            // and shows the batch button (exclusive true). With isChecked false both come back
            // false.
            exclusive = isChecked;//是否独占
            if (isChecked)
            {
                if (flag == 0)
                {
                    isChecked = false;
                    exclusive = false;
                }
                else if (flag == 1)
                {
                    exclusive = false;
                }
                else if (flag > 1)
                {
                    isChecked = false;
                }
            }
        }

        /// <summary>
        /// 设置修改人选项状态
        /// </summary>
        /// <param name="num">选择校审的总数</param>
        /// <param name="editCanEdit">是否可编辑</param>
        private void SetModifyButtonEnabled(int num, bool editCanEdit)
        {
            // The batch button follows the exclusive result and the single-point controls follow
            // the edit result; for example 3 selected editable points give a visible batch button
            // and disabled radio buttons.
            bool editExclusive = editCanEdit;
            ResetCheckAlert(num, ref editCanEdit, ref editExclusive);
            btn_batch_modify.Visible = editExclusive;

            rdo_revised.Enabled = editCanEdit;
            rdo_noChange.Enabled = editCanEdit;
            rdo_closed.Enabled = editCanEdit;
            txt_commit.ReadOnly = !editCanEdit;

            // Save, save-and-close and the screen button are shared with SetCheckButtonEnabled, so
            // whichever of the two runs last decides their state.
            btn_save.Enabled = editCanEdit;
            btn_save_close.Enabled = editCanEdit;
            btn_screen.Enabled = editCanEdit;
            cms_design_bef.Enabled = editCanEdit;
            cms_check_bef.Enabled = editCanEdit;
        }

        /// <summary>
        /// 设置检查人选项状态
        /// </summary>
        /// <param name="num">选择校审的总数</param>
        /// <param name="checkCanEdit">是否可编辑</param>
        private void SetCheckButtonEnabled(int num, bool checkCanEdit)
        {
            // Same pattern for the checker controls: the batch check button follows the exclusive
            // result.
            bool checkExclusive = checkCanEdit;
            ResetCheckAlert(num, ref checkCanEdit, ref checkExclusive);
            btn_batch_check.Visible = checkExclusive;

            rdo_pass.Enabled = checkCanEdit;
            rdo_uapss.Enabled = checkCanEdit;
            txt_check_value.ReadOnly = !checkCanEdit;

            btn_save.Enabled = checkCanEdit;
            btn_save_close.Enabled = checkCanEdit;
            btn_screen.Enabled = checkCanEdit;
            // cms_design_now is the only attachment menu whose state a checker controls.
            cms_design_now.Enabled = checkCanEdit;
        }

        /// <summary>
        /// 校审点行或列选择事件
        /// </summary>
        /// <param name="isItemChanged">是否修改校审点</param>
        private void SetResultButtonEnabled(bool isItemChanged)
        {
            // Both groups are first reset to disabled, then only the group for the user's role is
            // recomputed; a user with both roles gets the checker result only.
            SetModifyButtonEnabled(0, false);
            SetCheckButtonEnabled(0, false);
            DataRow crow = ezGridViewPanel_ecpts.GetSelectedRow();

            // Checked rows are taken first; when none are checked the selected row is used alone.
            List<DataRow> drs = GetCurrentRows(false, isItemChanged);
            if (drs.Count == 0 && crow != null)
            {
                drs.Add(crow);
            }

            // The screen button is hidden unless the user has a role and there is a row to act on.
            btn_screen.Visible = false;
            if ((m_isChecker || m_isDesigner) && drs.Count > 0)
            {
                // A row in a flow with screenshots enabled keeps the button's caption; otherwise
                // upload mode shows it with the caption "附件上传".
                if (CheckIsInFlow(drs[0]) && ECheckPoint.UseScreenshot)
                {
                    btn_screen.Visible = true;
                }
                else if (ECheckPoint.UseUploadAffixs)
                {
                    btn_screen.Visible = true;
                    btn_screen.Text = "附件上传";
                }
            }

            if (m_isChecker)
            {
                // The checker path uses IsCanEdit with the workflow-task check on; the designer
                // path uses the designer rules in IsCanEditPass.
                bool checkCanEdit = IsCanEdit(drs, true);
                SetCheckButtonEnabled(drs.Count, checkCanEdit);
            }
            else if (m_isDesigner)
            {
                bool editCanEdit = IsCanEditPass(drs);
                SetModifyButtonEnabled(drs.Count, editCanEdit);
            }
        }

        /// <summary>
        /// 定位行和激活CAD中的校审点
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件参数</param>
        private void DevGridView_DoubleClick(object sender, EventArgs e)
        {
            // Locates the double-clicked point in the drawing; nothing happens for group rows or
            // when the drawing at m_wfFilePath is not open.
            int rIndex = this.ezGridViewPanel_ecpts.DevGridView.FocusedRowHandle;
            if (rIndex > -1)
            {
                if (!CadUtility.IsDocumentOpen(m_wfFilePath))
                {
                    return;
                }

                DataRow dr = this.ezGridViewPanel_ecpts.DevGridView.GetDataRow(rIndex);
                if (dr != null)
                {
                    // m_currRow is set directly here, not through ShowCheckPointValues, so the
                    // detail controls are not refilled.
                    m_currRow = dr;
                    string blockName = GetCurrBlockName(true);
                    if (string.IsNullOrEmpty(blockName))
                    {
                        return;
                    }
                    // An object id of 0 means the block was not found in the drawing and no zoom
                    // is tried.
                    long oid = ECheckPoint.GetObjectID(m_wfFilePath, blockName, null);
                    if (oid != 0L)
                    {
                        string currentSpaceName = DwgHelper.GetCurrentSpaceName();
                        string spaceName = ECheckPoint.GetSpaceName(m_wfFilePath, oid);
                        // If the block lives in a space other than the current one, the user must
                        // confirm before the drawing switches to that space; Cancel stops the
                        // whole action.
                        if (!string.IsNullOrEmpty(spaceName) && !string.Equals(currentSpaceName, spaceName))
                        {
                            DialogResult dr2 = BIMHelper.ShowQuestion("选择的校审点在 " + spaceName + " 空间中, 确定继续吗？", MessageBoxButtons.OKCancel);
                            if (dr2 == System.Windows.Forms.DialogResult.Cancel)
                            {
                                return;
                            }
                            CadUtility.SetCurrentSpace(m_wfFilePath, spaceName);
                        }

                        // ZoomECheckPoint on the row is tried first; only when it returns false is
                        // the object zoomed by its id.
                        bool isBR = ECheckPoint.ZoomECheckPoint(dr);
                        if (!isBR)
                        {
                            CadUtility.ZoomObject(m_wfFilePath, oid);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// DWG图元名称
        /// </summary>
        /// <returns></returns>
        public string GetCurrBlockName(bool showNotExistMsg)
        {
            return GetBlockName(CurrRow, showNotExistMsg);
        }

        /// <summary>
        /// DWG图元名称
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        public string GetBlockName(DataRow dr, bool showNotExistMsg)
        {
            // Returns null for no row.
            if (dr == null)
            {
                return null;
            }
            string blockName = dr["colname"].ToString();
            // An empty colname gives null after a message when showNotExistMsg is set, and the
            // empty string otherwise.
            if (string.IsNullOrEmpty(blockName) & showNotExistMsg)
            {
                BIMHelper.ShowMessage(@"校审图元不存在，请先定位到图面生成校审点！");
                return null;
            }
            return blockName;
        }

        /// <summary>
        /// 设置修改值
        /// </summary>
        ///<param name="dr">数据行</param>
        ///<param name="opinion">意见</param>
        ///<param name="resolve">采纳</param>
        ///<param name="resolve_text">采纳说明</param>
        ///<param name="unresolve">不采纳</param>
        ///<param name="unresolve_text">不采纳说明</param>
        ///<param name="notModify">不修改</param>
        ///<param name="notModify_text">不修改说明</param>
        public void SetCheckPointModifyValues(DataRow dr, string opinion, bool resolve, string resolve_text, bool unresolve, string unresolve_text, bool notModify, string notModify_text)
        {
            // Values are written only when they differ, so a row the user did not change stays
            // Unchanged and SaveData does not send it.
            if (dr["colvalues_new"].ToString() != opinion)
            {
                dr["colvalues_new"] = opinion;
            }
            // Only the first set flag among resolve, unresolve and notModify is applied, and only
            // if colprops_new holds a different code: resolve with a current "2" becomes 1 with
            // resolve_text as the note, while resolve with a current "1" leaves the row as it is.
            if (resolve && dr["colprops_new"].ToString() != "1")
            {
                dr["colprops_new"] = 1;
                dr["oper_colnote_new"] = resolve_text;
            }
            else if (unresolve && dr["colprops_new"].ToString() != "2")
            {
                dr["colprops_new"] = 2;
                dr["oper_colnote_new"] = unresolve_text;
            }
            else if (notModify && dr["colprops_new"].ToString() != "3")
            {
                dr["colprops_new"] = 3;
                dr["oper_colnote_new"] = notModify_text;
            }

            // color_new is recomputed from whatever colprops_new holds now, including a value that
            // was not changed by this call; an empty value leaves the colour alone.
            string valNew = dr["colprops_new"].ToString();
            if (!string.IsNullOrEmpty(valNew))
            {
                dr["color_new"] = ECheckPoint.GetResolveColorIndex(System.Convert.ToInt32(valNew), 1);
            }
        }

        /// <summary>
        /// 设置检查值
        /// </summary>
        ///<param name="dr">数据行</param>
        ///<param name="opinion">意见</param>
        ///<param name="pass">通过</param>
        ///<param name="pass_text">通过原因</param>
        ///<param name="unpass">不通过</param>
        ///<param name="unpass_text">不通过原因</param>
        public void SetCheckPointCheckValues(DataRow dr, string opinion, bool pass, string pass_text, bool unpass, string unpass_text)
        {
            // Only rows whose oper_wftaskprop is 1301, 1401 or 2111 take checker values; any other
            // row is left unchanged.
            string blockprop = dr["oper_wftaskprop"].ToString();
            if (string.Equals(blockprop, "1301") || string.Equals(blockprop, "1401") || string.Equals(blockprop, "2111"))
            {
                if (dr["colvalues"].ToString() != opinion)
                {
                    dr["colvalues"] = opinion;
                }
                // Same write-only-on-difference rule as for the designer, with code 1 for pass and
                // 2 for not pass, each carrying the radio caption as the note.
                if (pass && dr["oper_colprop"].ToString() != "1")
                {
                    dr["oper_colprop"] = 1;
                    dr["oper_colnote"] = pass_text;
                }
                else if (unpass && dr["oper_colprop"].ToString() != "2")
                {
                    dr["oper_colprop"] = 2;
                    dr["oper_colnote"] = unpass_text;
                }

                // oper_color follows the resulting oper_colprop whenever it is set.
                string val = dr["oper_colprop"].ToString();
                if (!string.IsNullOrEmpty(val))
                {
                    dr["oper_color"] = ECheckPoint.GetPassColorIndex(System.Convert.ToInt32(val), 1);
                }
            }
        }

        /// <summary>
        /// 从控件赋值到数据行
        /// </summary>
        /// <param name="dr">数据行</param>
        /// <returns>true/false</returns>
        private bool SetValuesFromControlToDataRow(DataRow dr)
        {
            //检查是否可修改
            if (m_isClosed)
            {
                // Returning false here makes SaveData(bool) skip saving altogether.
                return false;
            }
            //设置修改人的值到dr数据行
            if (m_isDesigner)
            {
                // The opinion text is trimmed and the caption of the chosen radio button becomes
                // the note.
                SetCheckPointModifyValues(dr, txt_commit.Text.Trim(), rdo_revised.Checked, rdo_revised.Text, rdo_noChange.Checked, rdo_noChange.Text, rdo_closed.Checked, rdo_closed.Text);
            }
            //设置检查人的值到dr数据行
            if (m_isChecker)
            {
                SetCheckPointCheckValues(dr, txt_check_value.Text.Trim(), rdo_pass.Checked, rdo_pass.Text, rdo_uapss.Checked, rdo_uapss.Text);
            }
            // m_saveType above 0 means the save came from the screen button: the notes are checked
            // first, then a screenshot (1) or uploaded files (2) are attached, and an empty id
            // from either ends the save with false.
            if (m_saveType > 0)
            {
                if (m_isDesigner)
                {
                    if (CheckDesignerNote(dr) == false)
                    {
                        return false;
                    }
                }
                if (m_isChecker)
                {
                    if (CheckCheckerNote(dr) == false)
                    {
                        return false;
                    }
                }
                if (m_saveType == 1)
                {
                    try
                    {
                        // The host form is hidden while the screenshot affix is taken and shown
                        // again in finally, also on the early return; the file name is the user
                        // name followed by a role-specific label.
                        m_form.Hide();
                        string fName = WebService.s_UserName + (m_isDesigner ? "真实预览" : "问题描述");
                        string affixFileID = ECheckPoint.GetScreenshotAffixID(fName);
                        if (string.IsNullOrEmpty(affixFileID))
                        {
                            return false;
                        }
                        // The new id is appended to the role's attachment column, not written over
                        // it.
                        SetOperPicField(dr, affixFileID);
                    }
                    finally
                    {
                        m_form.Show();
                    }
                }
                else if (m_saveType == 2)
                {
                    //上传附件
                    string txt = "校审点附件上传...(" + (m_isDesigner ? "修改人" : "检查人") + ")";
                    // The returned text holds comma-joined ids and is appended the same way.
                    string fileids = ECheckPoint.UploadAffixs(txt);
                    if (string.IsNullOrEmpty(fileids))
                    {
                        return false;
                    }
                    SetOperPicField(dr, fileids);
                }
            }
            return true;
        }

        /// <summary>
        /// 获取当前选中的校审点
        /// </summary>
        /// <returns></returns>
        private List<DataRow> GetCurrentRows()
        {
            // Plain selection, with no filtering and no marking of the selected row.
            return GetCurrentRows(false, false);
        }

        /// <summary>
        /// 获取当前选中的校审点
        /// </summary>
        /// <param name="filterItem"></param>
        /// <param name="isItemRowChanged"></param>
        /// <returns></returns>
        private List<DataRow> GetCurrentRows(bool filterItem, bool isItemRowChanged)
        {
            // Pending grid edits are committed first so the checked state read below is current.
            BIMHelper.EndEdit(this.ezGridViewPanel_ecpts.DevGridView);
            List<DataRow> drs = new List<DataRow>();
            List<DataRow> allDrs = new List<DataRow>();

            DataRow crow = ezGridViewPanel_ecpts.GetSelectedRow();
            // With isItemRowChanged the selected row's checked column is set to "1", which makes
            // it part of the checked rows read next.
            if (isItemRowChanged && crow != null)
            {
                string colname = "checked";
                if (isItemRowChanged)
                {
                    crow[colname] = "1";
                }
                else
                {
                    crow[colname] = DBNull.Value;
                }
            }

            // Only checked rows reach the result; when none are checked the list is empty even if
            // a row is selected, and callers add the selected row themselves where they need it.
            DataRow[] checkdrs = this.ezGridViewPanel_ecpts.GetCheckedRows();
            if (checkdrs.Length > 0)
            {
                allDrs.AddRange(checkdrs);
            }
            else if (crow != null)
            {
                checkdrs = new DataRow[] { crow };
            }

            // filterItem keeps only rows whose colprops parses to more than 0, which is how batch
            // checking skips points without a result.
            if (filterItem)
            {
                foreach (DataRow dr in allDrs)
                {
                    int flag = GetResultAlert(dr);
                    if (flag > 0)
                    {
                        drs.Add(dr);
                    }
                }
            }
            else
            {
                if (allDrs.Count > 0)
                {
                    drs.AddRange(checkdrs);
                }
            }
            return drs;
        }

        /// <summary>
        /// 保存当前行的校审意见
        /// </summary>
        /// <returns></returns>
        private bool UpdateCurrentCheckPointValues()
        {
            // Guards against no current row, a row already removed from its table (Table null) and
            // a deleted row before copying the control values into it.
            return m_currRow != null && m_currRow.Table != null && m_currRow.RowState != DataRowState.Deleted && SetValuesFromControlToDataRow(m_currRow);
        }

        /// <summary>
        /// 取消检查点值更改的监控
        /// </summary>
        private void RemoveCheckPointChangeEvent()
        {
            // Detaching first lets ShowCheckPointValues set the controls without marking the data
            // as modified.
            this.rdo_closed.CheckedChanged -= new EventHandler(CheckPointChanged);
            this.rdo_noChange.CheckedChanged -= new EventHandler(CheckPointChanged);
            this.rdo_revised.CheckedChanged -= new EventHandler(CheckPointChanged);

            this.rdo_uapss.CheckedChanged -= new EventHandler(CheckPointChanged);
            this.rdo_pass.CheckedChanged -= new EventHandler(CheckPointChanged);
            this.txt_commit.TextChanged -= new EventHandler(CheckPointChanged);
            this.txt_check_value.TextChanged -= new EventHandler(CheckPointChanged);
        }

        /// <summary>
        /// 加入检查点值更改的监控
        /// </summary>
        private void AddCheckPointValueChangeEvent()
        {
            // Removing first guarantees one subscription per control; the flag reset makes the
            // freshly shown row count as unchanged.
            RemoveCheckPointChangeEvent();
            this.rdo_closed.CheckedChanged += new EventHandler(CheckPointChanged);
            this.rdo_noChange.CheckedChanged += new EventHandler(CheckPointChanged);
            this.rdo_revised.CheckedChanged += new EventHandler(CheckPointChanged);

            this.rdo_uapss.CheckedChanged += new EventHandler(CheckPointChanged);
            this.rdo_pass.CheckedChanged += new EventHandler(CheckPointChanged);
            this.txt_commit.TextChanged += new EventHandler(CheckPointChanged);
            this.txt_check_value.TextChanged += new EventHandler(CheckPointChanged);
            m_isModified = false;
        }

        /// <summary>
        /// 设置检查点值
        /// </summary>
        /// <param name="focused_index">选择行</param>
        public void ShowCheckPointValues(int focused_index)
        {
            // A negative index means the grid's focused row; a handle with no data row shows
            // nothing.
            if (focused_index < 0)
            {
                focused_index = this.ezGridViewPanel_ecpts.DevGridView.FocusedRowHandle;
            }
            DataRow dr = this.ezGridViewPanel_ecpts.DevGridView.GetDataRow(focused_index);
            if (dr != null)
            {
                ShowCheckPointValues(dr);
            }
        }

        /// <summary>
        /// 设置检查点值
        /// </summary>
        /// <param name="dr">校审点行</param>
        public void ShowCheckPointValues(DataRow dr)
        {
            // Handlers stay detached until the end so none of the control updates below count as
            // edits.
            RemoveCheckPointChangeEvent();
            int passValue = 0, editValue = 0;
            //如果不是当前行, 显示校审的修改意见, 检查意见
            if (this.m_currRow != dr)
            {
                // Controls are refilled only when dr is not already m_currRow, so calling again
                // for the same row keeps unsaved input.
                txt_modify_top.Text = dr["colnote_new"].ToString();
                txt_commit.Text = dr["colvalues_new"].ToString();
                txt_check_value.Text = dr["colvalues"].ToString();
                rdo_revised.Checked = false;
                rdo_noChange.Checked = false;
                rdo_closed.Checked = false;
                if (dr["colprops_new"].ToString() != string.Empty)
                {
                    // colprops_new codes 1, 2 and 3 select revised, no change and not to be
                    // changed; any other code leaves all three unchecked.
                    editValue = System.Convert.ToInt32(dr["colprops_new"]);
                    if (editValue == 1)
                    {
                        rdo_revised.Checked = true;
                    }
                    else if (editValue == 2)
                    {
                        rdo_noChange.Checked = true;
                    }
                    else if (editValue == 3)
                    {
                        rdo_closed.Checked = true;
                    }
                    else
                    {
                        editValue = 0;
                    }
                }
                rdo_pass.Checked = false;
                rdo_uapss.Checked = false;
                if (dr["oper_colprop"].ToString() != string.Empty)
                {
                    // oper_colprop code 1 selects pass and 2 not pass; any other code leaves both
                    // unchecked.
                    passValue = System.Convert.ToInt32(dr["oper_colprop"]);
                    if (passValue == 1)
                    {
                        rdo_pass.Checked = true;
                    }
                    else if (passValue == 2)
                    {
                        rdo_uapss.Checked = true;
                    }
                    else
                    {
                        passValue = 0;
                    }
                }
                // m_currRow is switched before FocusedRowChanged fires and before the buttons are
                // recomputed, so both see the new row.
                m_currRow = dr;
                if (this.FocusedRowChanged != null)
                {
                    FocusedRowChanged(this, EventArgs.Empty);
                }
                SetResultButtonEnabled(false);
            }
            // Attachment lists are refreshed on every call, also for the current row.
            SetOperPicFields(dr);
            //根据修改人和检查人的意见调整用户控件
            BaseForm _form = this.m_form as BaseForm;
            // With the list shown both opinion groups are visible and the form gets its full
            // stored height.
            if (m_show)
            {
                this.pk_modify.Visible = true;
                this.pk_check.Visible = true;
                _form.Height = iFormWidth;
            }
            else
            {
                if (_form is FrmDesigner)
                {
                    // A FrmDesigner host shows the check group only when a pass value exists and
                    // check text is present; the form shrinks by the hidden group's height, e.g.
                    // 700 minus 158 gives 542. passValue is set only when the row changed, so for
                    // the same row it is 0 here.
                    bool hasEdit = passValue > 0 && txt_check_value.Text.Trim().Length > 0;
                    this.pk_check.Visible = hasEdit;
                    _form.Height = hasEdit ? iFormWidth : iFormWidth - this.pk_check.Height;
                }
                else if (_form is FrmChecker)
                {
                    // A FrmChecker host shows the modify group only when the modify text is
                    // non-empty, shrinking the form by that group's height otherwise.
                    bool hasCheck = txt_commit.Text.Trim().Length > 0;
                    this.pk_modify.Visible = hasCheck;
                    _form.Height = hasCheck ? iFormWidth : iFormWidth - this.pk_modify.Height;
                }
            }
            AddCheckPointValueChangeEvent();
        }

        /// <summary>
        /// 获取检查活动
        /// </summary>
        /// <param name="dr">检查点</param>
        /// <returns></returns>
        private int GetResultAlert(DataRow dr)
        {
            // colprops parsed as an int; a missing row, an empty value or a non-numeric value
            // gives 0, e.g. "2" gives 2 and "x" gives 0.
            int flag = 0;
            if (dr != null)
            {
                string val = dr["colprops"].ToString();
                if (!string.IsNullOrEmpty(val))
                {
                    int.TryParse(val, out flag);
                }
            }
            return flag;
        }

        /// <summary>
        /// 获取检查结果
        /// </summary>
        /// <param name="dr">检查点</param>
        /// <returns></returns>
        private int GetResultState(DataRow dr)
        {
            // Same parsing for oper_state; AddColumn treats any value other than 1 as "Delete".
            int flag = 0;
            if (dr != null)
            {
                string val = dr["oper_state"].ToString();
                if (!string.IsNullOrEmpty(val))
                {
                    int.TryParse(val, out flag);
                }
            }
            return flag;
        }

        /// <summary>
        /// 值变更处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckPointChanged(object sender, EventArgs e)
        {
            // Only changes on enabled controls count, and only for an open review and a user with
            // a designer or checker role.
            Control c = sender as Control;
            if (c.Enabled && m_isClosed == false && (m_isDesigner || m_isChecker))
            {
                m_isModified = true;
            }
        }

        /// <summary>
        /// 数据行选择改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FocusedRowChangedEvent(object sender, FocusedRowChangedEventArgs e)
        {
            try
            {
                // Negative handles (group rows) are ignored, but the grid is still refreshed.
                int rIndex = this.ezGridViewPanel_ecpts.DevGridView.FocusedRowHandle;
                if (rIndex > -1)
                {//选择
                    // With pending edits and at most one checked row the user is asked whether to
                    // save before moving on.
                    if (IsChanged)
                    {
                        List<DataRow> rowList = GetCurrentRows();
                        if (rowList.Count > 1)
                        {
                            // With more than one checked row the event returns without showing the
                            // new row and without asking.
                            return;
                        }
                        DialogResult dr = BIMHelper.ShowQuestion(@"校审点已修改, 当前选择行是否保存修改内容?");
                        if (dr == System.Windows.Forms.DialogResult.Yes)
                        {
                            // Yes saves everything; on success the new row is shown.
                            bool br = SaveData();
                            if (br)
                            {
                                ShowCheckPointValues(rIndex);
                            }
                            else if (e != null)
                            {
                                // On a failed save focus goes back to the previous row;
                                // m_isModified is cleared around that assignment so the nested
                                // focus event does not ask again, then set back so the edits stay
                                // pending.
                                m_isModified = false;
                                this.ezGridViewPanel_ecpts.DevGridView.FocusedRowHandle = e.PrevFocusedRowHandle;
                                m_isModified = true;
                            }
                        }
                        else
                        {
                            // No discards the pending state by clearing the flag, and the new row
                            // is shown.
                            m_isModified = false;
                            ShowCheckPointValues(rIndex);
                        }
                    }
                    else ShowCheckPointValues(rIndex);
                }
            }
            finally
            {
                // Runs in every case so the custom colours of the focused row are redrawn.
                this.ezGridViewPanel_ecpts.DevGridView.RefreshData();
            }
        }

        /// <summary>
        /// 保存当前行编辑和全部校审点
        /// </summary>
        /// <returns></returns>
        public bool SaveData()
        {
            // Default save path for the save buttons, the closing form and focus changes.
            return SaveData(true);
        }

        /// <summary>
        /// 保存全部校审点
        /// </summary>
        /// <param name="isSetCurrRowValues">是否保存当前行编辑</param>
        /// <returns></returns>
        public bool SaveData(bool isSetCurrRowValues)
        {
            // Copying the current row's controls must succeed before all rows are saved; with
            // isSetCurrRowValues false the grid contents are saved as they are.
            bool isSave = true;
            if (isSetCurrRowValues)
            {
                isSave = UpdateCurrentCheckPointValues();
            }
            return isSave && SaveData(null);
        }

        /// <summary>
        /// Designer note rule for one row: it only applies when colprops_new is empty while
        /// colprops holds a value. For colprops 1 the row is refused only when the config value
        /// cadext/echeck/modify/note is "1"; any other colprops value always refuses. On refusal
        /// the row is shown in the controls and the opinion box gets focus.
        /// </summary>
        private bool CheckDesignerNote(DataRow drRow)
        {
            string valNew = drRow["colprops_new"].ToString();
            string valOld = drRow["colprops"].ToString();
            if (string.IsNullOrEmpty(valNew) && string.IsNullOrEmpty(valOld) == false)
            {
                ShowCheckPointValues(drRow);
                int colprop = System.Convert.ToInt32(valOld);
                string text = BIMConfig.GetBIMValue("cadext/echeck/modify/note");
                if (colprop == 1)
                {
                    if (text == "1")
                    {
                        BIMHelper.ShowMessage("您选择的意见类型为\"问题点已修改：既采纳修改\"，请填写修改说明！");
                        txt_commit.Focus();
                        return false;
                    }
                }
                else
                {
                    // The option named in the message is rdo_noChange's caption for colprops "3"
                    // and rdo_closed's caption for any other value.
                    BIMHelper.ShowMessage("您选择的意见类型为\"" + (valOld == "3" ? rdo_noChange.Text : rdo_closed.Text) + "\"，必须填写意见说明！");
                    txt_commit.Focus();
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Checker note rule: an empty colvalues with a set oper_colprop other than 1 is refused,
        /// and so is a row with no colname; each refusal shows the row and a message, and the first
        /// case also focuses the check text box.
        /// </summary>
        private bool CheckCheckerNote(DataRow drRow)
        {
            string valOld = drRow["oper_colprop"].ToString();
            string valNew = drRow["colvalues"].ToString();
            if (string.IsNullOrEmpty(valNew) && string.IsNullOrEmpty(valOld) == false && System.Convert.ToInt32(valOld) != 1)
            {
                ShowCheckPointValues(drRow);
                BIMHelper.ShowMessage("您选择的意见类型为\"" + rdo_uapss.Text + "\"，必须填写意见说明！");
                txt_check_value.Focus();
                return false;
            }
            string colname = drRow["colname"].ToString();
            if (string.IsNullOrEmpty(colname))
            {
                ShowCheckPointValues(drRow);
                BIMHelper.ShowMessage("校审图元不存在, 此点无法通过, 必须填写意见说明！");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 保存校审点
        /// </summary>
        /// <param name="saveRows">需要保存的校审点, null保存全部</param>
        /// <returns></returns>
        public bool SaveData(List<DataRow> saveRows)
        {
            // A closed review reports success without saving anything.
            string message = null;
            if (m_isClosed)
            {
                return true;
            }

            DataSet ds = this.ezGridViewPanel_ecpts.DataSource;
            // An empty grid also reports success, so callers such as save-and-close go ahead.
            if (ds.Tables[0].Rows.Count == 0)
            {
                return true;
            }
            //校审结果保存检查
            if (m_isDesigner)
            {
                // With saveRows null every grid row from 0 to RowCount-1 is checked through the
                // grid view; a given list is checked as it is. The first failing row stops the
                // save.
                if (saveRows == null)
                {
                    for (int i = 0; i < this.ezGridViewPanel_ecpts.DevGridView.RowCount; i++)
                    {
                        DataRow drRow = this.ezGridViewPanel_ecpts.DevGridView.GetDataRow(i);
                        if (drRow != null)
                        {
                            if (CheckDesignerNote(drRow) == false)
                            {
                                return false;
                            }
                        }
                    }
                }
                else
                {
                    foreach (DataRow drRow in saveRows)
                    {
                        if (CheckDesignerNote(drRow) == false)
                        {
                            return false;
                        }
                    }
                }
            }
            // Checkers validate only rows they may edit and skip the rest, both for the whole grid
            // and for a given list.
            if (m_isChecker)
            {
                if (saveRows == null)
                {
                    for (int i = 0; i < this.ezGridViewPanel_ecpts.DevGridView.RowCount; i++)
                    {
                        DataRow drRow = this.ezGridViewPanel_ecpts.DevGridView.GetDataRow(i);
                        if (drRow != null && IsCanEdit(drRow))
                        {
                            if (CheckCheckerNote(drRow) == false)
                            {
                                return false;
                            }
                        }
                    }
                }
                else
                {
                    foreach (DataRow drRow in saveRows)
                    {
                        if (IsCanEdit(drRow) == false)
                        {
                            continue;
                        }
                        if (CheckCheckerNote(drRow) == false)
                        {
                            return false;
                        }
                    }
                }
            }

            // Only Modified rows are sent; with none the save is refused with a message even after
            // the checks passed.
            DataSet changeDs = ds.GetChanges(DataRowState.Modified);

            if (changeDs == null)
            {
                BIMHelper.ShowMessage(@"未修改任何校审数据！");
                return false;
            }
            else
            {
                // The grid saves the changes itself and returns its error text in message.
                bool isOK = this.ezGridViewPanel_ecpts.SaveData(out message);
                if (isOK)
                {
                    // The log type is R for a designer and P for a checker; with both roles R is
                    // used.
                    string typeName = null;
                    if (m_isDesigner)
                    {
                        typeName = "R";
                    }
                    else if (m_isChecker)
                    {
                        typeName = "P";
                    }

                    foreach (DataRow drRow in changeDs.Tables[0].Rows)
                    {
                        // For a checker AddColumn runs once per changed row, each time over the
                        // whole table.
                        if (m_isChecker)
                        {
                            AddColumn(this.ezGridViewPanel_ecpts, null);
                        }
                        // The logged rows come from the change set taken before saving.
                        CheckService.AddECheckLog(drRow, typeName);
                    }
                    // After a successful grid save the whole DataSet is passed to
                    // ECheckPoint.Update with the drawing path, the modified flag is cleared and
                    // the drawing regenerates.
                    ECheckPoint.Update(m_wfFilePath, ds);
                    m_isModified = false;
                    BIMHelper.ShowMessage("校审数据已成功保存!");
                    CadUtility.SendRegenCommand();
                }
                else
                {
                    BIMHelper.ShowMessage("校审数据保存失败,错误原因：" + message);
                }
                return isOK;
            }
        }

        /// <summary>
        /// 检查校审点是否可由检查人修改与删除
        /// </summary>
        /// <param name="dr">校审点行</param>
        /// <returns>true/false</returns>
        private bool IsFileCheckerModify(DataRow dr)
        {
            // A point may be changed or deleted by the checker only when the row exists, is not
            // deleted, passes IsCanEdit without the result and workflow checks, and both
            // echeckstatus and linkfileid are empty.
            if (dr == null || dr.RowState == DataRowState.Deleted || IsCanEdit(dr, false, false) == false || dr["echeckstatus"].ToString() != string.Empty || dr["linkfileid"].ToString() != string.Empty)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 校审点列表右键菜单打开前检查
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cms_ecpts_Opening(object sender, CancelEventArgs e)
        {
            // Cancelling Opening keeps the context menu closed for points the rule above refuses.
            if (!IsFileCheckerModify(CurrRow))
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// 删除当前校审点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtBtn_ecpts_Delete(object sender, EventArgs e)
        {
            // Deletion runs in this order after confirmation: the block in the drawing (if the row
            // names one), the server record, then the local row.
            if (CurrRow != null && IsFileCheckerModify(CurrRow))
            {
                DialogResult dr = BIMHelper.ShowQuestion(@"确定要删除当前校审点吗?");
                if (dr == System.Windows.Forms.DialogResult.Yes)
                {
                    string blockName = GetCurrBlockName(false);
                    if (!string.IsNullOrEmpty(blockName))
                    {
                        ECheckPoint.Remove(WfFilePath, blockName, null);
                    }
                    CheckService.DeleteECheckPoint(CurrRow);
                    // After the local row is removed, the drawing regenerates and m_currRow moves
                    // to whatever row is now focused.
                    m_currRow.Table.Rows.Remove(m_currRow);
                    BIMHelper.ShowMessage(@"校审点已删除!");
                    CadUtility.SendRegenCommand();
                    int rIndex = this.ezGridViewPanel_ecpts.DevGridView.FocusedRowHandle;
                    m_currRow = rIndex > -1 ? this.ezGridViewPanel_ecpts.DevGridView.GetDataRow(rIndex) : null;
                    // With no row left the checker controls are cleared.
                    if (m_currRow == null)
                    {
                        rdo_pass.Checked = false;
                        rdo_uapss.Checked = false;
                        txt_check_value.Text = string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// 下拉框可用状态改变时调整样式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmb_EnabledChanged(object sender, EventArgs e)
        {
            // Standard style while disabled, popup style on a white background when enabled.
            ComboBox cmb = sender as ComboBox;
            cmb.FlatStyle = FlatStyle.Standard;
            if (cmb.Enabled)
            {
                cmb.FlatStyle = FlatStyle.Popup;
                cmb.BackColor = Color.White;
            }
        }

        /// <summary>
        /// 全选或取消全选校审点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chk_all_CheckedChanged(object sender, EventArgs e)
        {
            // For a checker, select all marks only rows they may edit and clears the mark on the
            // rest, inside BeginUpdate and EndUpdate so the grid redraws once.
            if (chk_all.Checked)
            {
                if (m_isChecker)
                {
                    if (this.ezGridViewPanel_ecpts.ShowCheckedColumn && this.ezGridViewPanel_ecpts.DataSource != null)
                    {
                        this.ezGridViewPanel_ecpts.DevGridView.BeginUpdate();
                        string colname = "checked";
                        foreach (DataRow dr in this.ezGridViewPanel_ecpts.DataSource.Tables[0].Rows)
                        {
                            if (IsCanEdit(dr))
                            {
                                dr[colname] = "1";
                            }
                            else
                            {
                                dr[colname] = DBNull.Value;
                            }
                        }
                        this.ezGridViewPanel_ecpts.DevGridView.EndUpdate();
                    }
                }
                else
                {
                    // Any other user checks every row through the grid.
                    this.ezGridViewPanel_ecpts.CheckAll();
                }
            }
            else
            {
                this.ezGridViewPanel_ecpts.UnCheckAll();
            }
            // The buttons are recomputed after both checking and unchecking.
            SetResultButtonEnabled(false);
        }

        /// <summary>
        /// 窗体退出前询问保存修改内容
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void p_form_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            // Asks only when saving is enabled and edits are pending; a failed save after Yes
            // cancels closing, while No closes without saving.
            if (btn_save.Enabled && IsChanged)
            {
                DialogResult dr = BIMHelper.ShowQuestion(@"校审点已修改, 窗体退出前是否保存修改内容?");
                if (dr == System.Windows.Forms.DialogResult.Yes)
                {
                    bool br = SaveData();
                    if (br == false)
                    {
                        e.Cancel = true;
                    }
                }
            }
        }

        /// <summary>
        /// 批量修改
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_batch_modify_Click(object sender, EventArgs e)
        {
            // Every checked row gets the dialog's opinion and choice; CheckIsInFlow on the first
            // row sets the dialog's mode.
            List<DataRow> drs = GetCurrentRows();
            if (drs.Count == 0)
            {
                BIMHelper.ShowMessage("请先选择需要" + btn_batch_modify.Text + "的校审点!");
            }
            else
            {
                using (FrmBatchUpdate frm = new FrmBatchUpdate(m_form, CheckIsInFlow(drs[0])))
                {
                    if (frm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        foreach (DataRow dr in drs)
                        {
                            // The local radio captions serve as notes and the dialog's screenshot
                            // id is appended to the attachment column.
                            SetCheckPointModifyValues(dr, frm.GetOpinion(), frm.GetResolveCheck(), rdo_revised.Text, frm.GetUnResolveCheck(), rdo_noChange.Text, frm.GetNotModifyCheck(), rdo_closed.Text);
                            SetOperPicField(dr, frm.ScreenAffixID);
                        }
                        // Only the changed rows are saved, then the grid is reloaded and the
                        // drawing regenerates.
                        SaveData(drs);
                        this.ezGridViewPanel_ecpts.LoadData();
                        CadUtility.SendRegenCommand();
                    }
                }
            }
        }

        /// <summary>
        /// 批量检查
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_batch_check_Click(object sender, EventArgs e)
        {
            // Only checked rows with a result value are offered to the batch dialog.
            List<DataRow> drs = GetCurrentRows(true, false);
            if (drs.Count == 0)
            {
                BIMHelper.ShowMessage("请先选择需要" + btn_batch_check.Text + "的校审点!");
            }
            else
            {
                using (FrmBatchCheck frm = new FrmBatchCheck(m_form, CheckIsInFlow(drs[0])))
                {
                    if (frm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        foreach (DataRow dr in drs)
                        {
                            // Of those rows, only the ones IsCanEdit allows receive the dialog's
                            // values.
                            if (IsCanEdit(dr))
                            {
                                SetCheckPointCheckValues(dr, frm.GetOpinion(), frm.GetPassCheck(), rdo_pass.Text, frm.GetUnPassCheck(), rdo_uapss.Text);
                                SetOperPicField(dr, frm.ScreenAffixID);
                            }
                        }
                        SaveData(drs);
                        this.ezGridViewPanel_ecpts.LoadData();
                        CadUtility.SendRegenCommand();
                    }
                }
            }
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_save_Click(object sender, EventArgs e)
        {
            // m_saveType is reset so a plain save attaches nothing.
            m_saveType = 0;
            SaveData();
        }

        /// <summary>
        /// 保存并关闭窗体
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_save_close_Click(object sender, EventArgs e)
        {
            // The host form closes only after a successful save.
            m_saveType = 0;
            bool br = SaveData();
            if (br)
            {
                m_form.Close();
            }
        }

        /// <summary>
        /// 隐藏检查点列表
        /// </summary>
        public void HideCheckList()
        {
            // Shrinks the host form by the list width minus 10, e.g. a 738 pixel list takes 728
            // off; ShowCheckList adds the same amount back, so the two stay paired. Details are
            // refreshed only after load, and the caption is set in every case.
            if (m_show)
            {
                Form form = m_form;
                m_show = false;
                grp_ecpts.Hide();
                form.Width -= m_listWidth - 10;
                form.Refresh();
                if (m_isLoad)
                {
                    ShowCheckPointValues(-1);
                }
            }
            btn_list.Text = @"显示列表";
        }

        /// <summary>
        /// 显示检查点列表
        /// </summary>
        public void ShowCheckList()
        {
            // Mirror of HideCheckList: the same amount is added to the host form's width.
            if (!m_show)
            {
                Form form = m_form;
                m_show = true;
                grp_ecpts.Show();
                form.Width += m_listWidth - 10;
                form.Refresh();
                if (m_isLoad)
                {
                    ShowCheckPointValues(-1);
                }
            }
            btn_list.Text = @"隐藏列表";
        }

        /// <summary>
        /// 定位到指定文件和图元名称的校审点行
        /// </summary>
        /// <param name="fid">文件编号</param>
        /// <param name="blockName">图元名称</param>
        /// <returns>行索引</returns>
        private int SetCheckBlockRowIndex(int fid, string blockName)
        {
            // Groups are expanded so handles from 0 to RowCount-1 reach data rows.
            this.ezGridViewPanel_ecpts.DevGridView.ExpandAllGroups();
            for (int i = 0; i < this.ezGridViewPanel_ecpts.DevGridView.RowCount; i++)
            {
                DataRow dr = this.ezGridViewPanel_ecpts.DevGridView.GetDataRow(i);
                if (dr == null)
                {
                    continue;
                }
                // With fid above 0 a row carrying a linkfileid must match both the id and the
                // block name; otherwise the name alone decides. Names are compared ignoring case.
                if (fid > 0 && dr["linkfileid"].ToString().Length > 0)
                {
                    if (System.Convert.ToInt32(dr["linkfileid"]) == fid && dr["colname"].ToString().Equals(blockName, StringComparison.OrdinalIgnoreCase))
                    {
                        this.ezGridViewPanel_ecpts.DevGridView.FocusedRowHandle = i;
                        return i;
                    }
                }
                else if (dr["colname"].ToString().Equals(blockName, StringComparison.OrdinalIgnoreCase))
                {
                    this.ezGridViewPanel_ecpts.DevGridView.FocusedRowHandle = i;
                    return i;
                }
            }
            // With no match 0 is returned and the focus is left as it was.
            return 0;
        }

        /// <summary>
        /// 按校审名称重新加载检查点列表
        /// </summary>
        private void ResetCheckLogFilter()
        {
            // Rebuilds the filter from the base condition plus the check names, reloads, then
            // refocuses the block that LoadData received.
            StringBuilder sb = new StringBuilder(m_oldDataFilter);
            SetECheckNameFilter(sb);
            this.ezGridViewPanel_ecpts.DataFilter = sb.ToString();
            this.ezGridViewPanel_ecpts.LoadData();
            AdjustBtns();
            SetCheckBlockRowIndex(m_fileid, m_blockName);
        }

        /// <summary>
        /// 调整全选按钮
        /// </summary>
        private void AdjustBtns()
        {
            // Select all appears only when there are at least two rows.
            DataSet ds = this.ezGridViewPanel_ecpts.DataSource;
            chk_all.Visible = ds != null && ds.Tables[0].Rows.Count > 1;
        }

        /// <summary>
        /// 显示或隐藏检查点列表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_list_Click(object sender, EventArgs e)
        {
            // Showing the list while the per-file filter is active switches to the check-name
            // filter and reloads the grid.
            if (m_show)
            {
                HideCheckList();
            }
            else
            {
                ShowCheckList();
                if (!string.IsNullOrEmpty(m_blockName))
                {
                    if (this.ezGridViewPanel_ecpts.DataFilter.Contains(m_defaultDataFilter))
                    {
                        ResetCheckLogFilter();
                    }
                }
            }
            // The new visibility is stored for the next LoadData, then the host form is
            // re-centred.
            BIMSetting.SetSetting(m_userPropKey, m_show ? "1" : "0");
            BaseForm form = m_form as BaseForm;
            form.SetCenter();
        }

        /// <summary>
        /// 保存值
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_save_value(object sender, System.EventArgs e)
        {
            // The screen button prefers screenshot (1) over upload (2); with neither enabled it
            // saves like the plain save button.
            m_saveType = 0;
            if (ECheckPoint.UseScreenshot)
            {
                m_saveType = 1;
            }
            else if (ECheckPoint.UseUploadAffixs)
            {
                m_saveType = 2;
            }
            SaveData();
        }

        /// <summary>
        /// 追加附件编号到当前用户的附件列
        /// </summary>
        /// <param name="drRow">校审点行</param>
        /// <param name="fileids">附件编号串</param>
        private void SetOperPicField(DataRow drRow, string fileids)
        {
            // Appends ids with a comma, e.g. existing "12" plus "34,35" gives "12,34,35"; a
            // designer writes oper_pic, a checker oper_picoth, and a user with both roles writes
            // both. Empty input changes nothing.
            if (string.IsNullOrEmpty(fileids)) return;

            if (m_isDesigner)
            {
                string val = drRow["oper_pic"].ToString();
                drRow["oper_pic"] = val.Length == 0 ? fileids : val + "," + fileids;
            }

            if (m_isChecker)
            {
                string val = drRow["oper_picoth"].ToString();
                drRow["oper_picoth"] = val.Length == 0 ? fileids : val + "," + fileids;
            }

            // The attachment lists are rebuilt at once so the new files show up.
            SetOperPicFields(drRow);
        }

        /// <summary>
        /// 设置附件按钮文本
        /// </summary>
        /// <param name="btn">附件按钮</param>
        private static void ResetDownloadBtnText(Button btn)
        {
            // Caption for a single attachment: view mode for screenshots, download mode for
            // uploads; unchanged when neither is enabled.
            if (ECheckPoint.UseScreenshot)
            {
                btn.Text = @"附件查看";
            }
            else if (ECheckPoint.UseUploadAffixs)
            {
                btn.Text = @"附件下载";
            }
        }

        /// <summary>
        /// Shows the oper_pic list in the description group and shrinks txt_modify_top from 91 to
        /// 62 pixels to make room for it.
        /// </summary>
        private void SetCheckAffixsControlHeight(bool hasValue)
        {
            cmb_design_bef.Visible = hasValue;
            btn_design_bef.Visible = hasValue;
            if (hasValue)
            {
                txt_modify_top.Height = 62;
                ResetDownloadBtnText(btn_design_bef);
            }
            else
            {
                txt_modify_top.Height = 91;
            }
        }

        /// <summary>
        /// Same for the oper_picoth list below txt_commit in the modify group.
        /// </summary>
        private void SetCheckerAffixsControlHeight(bool hasValue)
        {
            cmb_check_bef.Visible = hasValue;
            btn_check_bef.Visible = hasValue;
            if (hasValue)
            {
                txt_commit.Height = 62;
                ResetDownloadBtnText(btn_check_bef);
            }
            else
            {
                txt_commit.Height = 91;
            }
        }

        /// <summary>
        /// Same for the oper_piccomm list below txt_check_value, whose heights are 80 without and
        /// 54 with the list.
        /// </summary>
        private void SetModifyAffixsControlHeight(bool hasValue)
        {
            cmb_design_now.Visible = hasValue;
            btn_design_now.Visible = hasValue;
            if (hasValue)
            {
                txt_check_value.Height = 54;
                ResetDownloadBtnText(btn_design_now);
            }
            else
            {
                txt_check_value.Height = 80;
            }
        }

        /// <summary>
        /// Hides all three attachment lists and restores the text boxes to their full heights.
        /// </summary>
        private void SetCheckControlsHeight()
        {
            SetCheckAffixsControlHeight(false);
            SetCheckerAffixsControlHeight(false);
            SetModifyAffixsControlHeight(false);
        }

        /// <summary>
        /// Does nothing unless screenshot or upload attachments are enabled; each of the three
        /// columns then shows or hides its own list on its own.
        /// </summary>
        private void SetOperPicFields(DataRow drRow)
        {
            if (ECheckPoint.UseUploadAffixs == false && ECheckPoint.UseScreenshot == false)
            {
                return;
            }
            string use_oper_pic = drRow["oper_pic"].ToString();
            string use_oper_picoth = drRow["oper_picoth"].ToString();
            string use_oper_piccomm = drRow["oper_piccomm"].ToString();
            //修改意见附件
            if (string.IsNullOrEmpty(use_oper_pic))
            {
                SetCheckAffixsControlHeight(false);
            }
            else
            {
                SetCheckAffixsControlHeight(true);
                doShowCheckAffixsList(cmb_design_bef, use_oper_pic, btn_design_bef);
            }
            //检查意见附件
            if (string.IsNullOrEmpty(use_oper_picoth))
            {
                SetCheckerAffixsControlHeight(false);
            }
            else
            {
                SetCheckerAffixsControlHeight(true);
                doShowCheckAffixsList(cmb_check_bef, use_oper_picoth, btn_check_bef);
            }
            //修改说明附件
            if (string.IsNullOrEmpty(use_oper_piccomm))
            {
                SetModifyAffixsControlHeight(false);
            }
            else
            {
                SetModifyAffixsControlHeight(true);
                doShowCheckAffixsList(cmb_design_now, use_oper_piccomm, btn_design_now);
            }
        }

        /// <summary>
        /// 设置附件下拉框数据
        /// </summary>
        /// <param name="cmb">附件下拉框</param>
        /// <param name="fileids">附件编号串</param>
        /// <param name="btn">下载按钮</param>
        internal static void doShowCheckAffixsList(ComboBox cmb, string fileids, Button btn)
        {
            // Binds the combo to the file rows returned for the id string, with fileid as the
            // value and filename as the text.
            if (string.IsNullOrEmpty(fileids))
            {
                return;
            }

            DataSet ds = DataUtility.GetSysFiles(fileids);
            if (ds == null)
            {
                return;
            }
            cmb.DataSource = ds.Tables[0].DefaultView;
            cmb.ValueMember = "fileid";
            cmb.DisplayMember = "filename";
            // With one file the button gets the single-file caption; with several, a download
            // caption becomes "附件列表" so doDownloadCheckAffixs takes the folder path.
            if (ds.Tables[0].Rows.Count == 1)
            {
                ResetDownloadBtnText(btn);
            }
            else if (btn.Text.Contains("附件下载"))
            {
                btn.Text = @"附件列表";
            }
        }

        /// <summary>
        /// The three buttons share doDownloadCheckAffixs, each with its own combo, column and
        /// title.
        /// </summary>
        private void btn_design_bef_Click(object sender, EventArgs e)
        {
            doDownloadCheckAffixs(cmb_design_bef, "oper_pic", "修改前图像附件下载", btn_design_bef.Text);
        }

        private void btn_check_bef_Click(object sender, EventArgs e)
        {
            doDownloadCheckAffixs(cmb_check_bef, "oper_picoth", "检查图像附件下载", btn_check_bef.Text);
        }

        private void btn_design_now_Click(object sender, EventArgs e)
        {
            doDownloadCheckAffixs(cmb_design_now, "oper_piccomm", "修改后图像附件下载", btn_design_now.Text);
        }

        /// <summary>
        /// 下载校对/审核/修改批注
        /// </summary>
        /// <param name="cmb">附件下拉框</param>
        /// <param name="columnName">列字段名称</param>
        /// <param name="actionText">询问下载文本</param>
        /// <param name="btnName">按钮显示文本</param>
        internal static void doDownloadCheckAffixs(ComboBox cmb, string columnName, string actionText, string btnName)
        {
            // View mode is chosen from the button caption ("附件查看" or "附件属性"); any other caption
            // downloads, and text only changes the wording of the messages.
            bool actView = string.IsNullOrEmpty(btnName) == false && (btnName.Contains("附件查看") || btnName.Contains("附件属性"));
            string text = actView ? "文件下载" : "校审页面文件下载";
            DataView dv = cmb.DataSource as DataView;
            if (dv == null || dv.Count == 0)
            {
                BIMHelper.ShowMessage("此批注没有" + text + "!");
                return;
            }
            // The file list is fetched again so that files marked operate='del' are found; any
            // such file stops the action and is named in a message.
            List<string> fileids = doGetAffixs(cmb);

            DataSet bFileDs = DataUtility.GetSysFiles(DataUtility.Join(fileids));
            DataRow[] drs = bFileDs.Tables[0].Select("operate='del'");
            if (drs.Length > 0)
            {
                List<string> fs = new List<string>();
                foreach (DataRow dr in drs)
                {
                    fs.Add(dr["filename"].ToString());
                }
                BIMHelper.ShowMessage(string.Format("网盘中的" + text + " [{0}] 被删除, 不能下载!", DataUtility.Join(fs)));
            }
            else if (actView)
            {
                // View mode opens the selected file's name and all ids in a browser window titled
                // with the button caption.
                DataRowView drv = cmb.SelectedItem as DataRowView;
                string url = "附件: " + drv["filename"]?.ToString() + "  查看/属性\r\n 路径: |" + DataUtility.Join(fileids);
                BIMHelper.ShowWebBrowser(btnName, url);
            }
            else
            {
                BIMFile bFile = new BIMFile(actionText);
                bFile.BackgroundDownload = false;
                // One file: a save dialog filtered by the selected name's extension, e.g. "a.png"
                // gives ".png文件|*.png", then a blocking download with a progress window.
                if (bFileDs.Tables[0].Rows.Count == 1)
                {
                    string extName = Path.GetExtension(cmb.Text);
                    using (SaveFileDialog fileDia = new SaveFileDialog())
                    {
                        fileDia.Title = actionText;
                        fileDia.Filter = extName + "文件|*" + extName;
                        fileDia.FileName = cmb.Text;
                        if (fileDia.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            bool br = false;
                            string resultMsg = null;
                            using (Progress p = new Progress(bFile.DownloadStep, @"文件 " + cmb.Text + @" 下载中......", false))
                            {
                                br = bFile.Download(p, bFileDs.Tables[0].Rows[0]["fileid"].ToString(), fileDia.FileName, ref resultMsg);
                            }
                            try
                            {
                                BIMHelper.ShowMessage(@"文件下载成功，请打开浏览！");
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                else
                {
                    // Several files: a folder is chosen and every row whose fileid is not 0 is
                    // downloaded into it.
                    using (FolderBrowserDialog fileDia = new FolderBrowserDialog())
                    {
                        fileDia.Description = actionText + "文件目录";
                        if (fileDia.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            bFile.DownloadFiles(fileDia.SelectedPath, bFileDs.Tables[0].Select("fileid<>0"));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the underlying table rather than the view, so any view filter is ignored; empty
        /// ids are skipped.
        /// </summary>
        internal static List<string> doGetAffixs(ComboBox cmb)
        {
            DataView dv = cmb.DataSource as DataView;
            List<string> fileids = new List<string>();
            foreach (DataRow dr in dv.Table.Rows)
            {
                string fileid = dr["fileid"].ToString();
                if (!string.IsNullOrEmpty(fileid))
                {
                    fileids.Add(fileid);
                }
            }
            return fileids;
        }

        /// <summary>
        /// Returns false for an empty list or Cancel.
        /// </summary>
        internal static bool doDeleteCheckAffixs(ComboBox cmb, string columnName)
        {
            DataView dv = cmb.DataSource as DataView;
            if (dv == null || dv.Count == 0)
            {
                BIMHelper.ShowMessage("请选择需要删除的附件!");
                return false;
            }

            DialogResult dr = BIMHelper.ShowQuestion(@"确定要删除当前选择的附件" + cmb.Text + @"吗?", MessageBoxButtons.OKCancel);
            if (dr == System.Windows.Forms.DialogResult.Cancel)
            {
                return false;
            }

            // Every row with the selected file id is deleted and the deletion accepted, so the
            // rows leave the combo's table and doGetAffixs no longer sees them; only this local
            // table is changed here.
            DataRow[] drs = dv.Table.Select("fileid='" + cmb.SelectedValue?.ToString() + "'");
            foreach (DataRow drow in drs)
            {
                drow.Delete();
            }
            dv.Table.AcceptChanges();
            return true;
        }

        /// <summary>
        /// After the local delete the remaining ids are written back to the named column of
        /// m_currRow and saved, with m_saveType reset so no new attachment is added.
        /// </summary>
        internal void DeleteCheckAffixs(ComboBox cmb, string columnName)
        {
            bool br = doDeleteCheckAffixs(cmb, columnName);
            if (br == false)
            {
                return;
            }

            List<string> fileids = doGetAffixs(cmb);
            if (fileids != null)
            {
                m_currRow[columnName] = DataUtility.Join(fileids);
                m_saveType = 0;
                SaveData();
            }
        }

        private void btn_modify_del_Click(object sender, EventArgs e)
        {
            DeleteCheckAffixs(cmb_design_bef, "oper_pic");
        }

        private void btn_check_del_Click(object sender, EventArgs e)
        {
            DeleteCheckAffixs(cmb_check_bef, "oper_picoth");
        }

        private void btn_text_del_Click(object sender, EventArgs e)
        {
            DeleteCheckAffixs(cmb_design_now, "oper_piccomm");
        }
        #endregion

        #region dispose
        /// <summary>
        /// 释放资源
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // components holds the context menus created in InitializeComponent.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        /// <summary>
        /// Only builds the controls; LoadData must run before the control shows any data.
        /// </summary>
        public UCCheckPoint()
        {
            InitializeComponent();
        }

        #region designer
        /// <summary>
        /// Builds a left panel holding the description group (fill) above the modify group, check
        /// group and button bar (all docked bottom), and a list group filling the rest around the
        /// grid. Button, menu and checkbox events are wired here, while the grid events are wired
        /// by LoadData.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.pk_modify = new System.Windows.Forms.GroupBox();
            this.btn_check_bef = new System.Windows.Forms.Button();
            this.cmb_check_bef = new System.Windows.Forms.ComboBox();
            this.cms_check_bef = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tsmi_check_del = new System.Windows.Forms.ToolStripMenuItem();
            this.btn_batch_modify = new System.Windows.Forms.Button();
            this.rdo_closed = new System.Windows.Forms.RadioButton();
            this.rdo_noChange = new System.Windows.Forms.RadioButton();
            this.rdo_revised = new System.Windows.Forms.RadioButton();
            this.txt_commit = new System.Windows.Forms.TextBox();
            this.pk_check = new System.Windows.Forms.GroupBox();
            this.btn_design_now = new System.Windows.Forms.Button();
            this.cmb_design_now = new System.Windows.Forms.ComboBox();
            this.cms_design_now = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tsmi_design_now_del = new System.Windows.Forms.ToolStripMenuItem();
            this.btn_batch_check = new System.Windows.Forms.Button();
            this.rdo_uapss = new System.Windows.Forms.RadioButton();
            this.rdo_pass = new System.Windows.Forms.RadioButton();
            this.txt_check_value = new System.Windows.Forms.TextBox();
            this.grp_ecpts = new System.Windows.Forms.GroupBox();
            this.chk_check = new System.Windows.Forms.CheckBox();
            this.chk_all = new System.Windows.Forms.CheckBox();
            this.ezGridViewPanel_ecpts = new EZGridViewPanel();
            this.cms_ecpts = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tsmi_delete = new System.Windows.Forms.ToolStripMenuItem();
            this.pnl_left = new System.Windows.Forms.Panel();
            this.pk_desc = new System.Windows.Forms.GroupBox();
            this.btn_design_bef = new System.Windows.Forms.Button();
            this.cmb_design_bef = new System.Windows.Forms.ComboBox();
            this.cms_design_bef = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tsmi_design_bef_del = new System.Windows.Forms.ToolStripMenuItem();
            this.txt_modify_top = new System.Windows.Forms.TextBox();
            this.pnl_buttons = new System.Windows.Forms.Panel();
            this.btn_screen = new System.Windows.Forms.Button();
            this.btn_list = new System.Windows.Forms.Button();
            this.btn_save_close = new System.Windows.Forms.Button();
            this.btn_save = new System.Windows.Forms.Button();
            this.pk_modify.SuspendLayout();
            this.cms_check_bef.SuspendLayout();
            this.pk_check.SuspendLayout();
            this.cms_design_now.SuspendLayout();
            this.grp_ecpts.SuspendLayout();
            this.cms_ecpts.SuspendLayout();
            this.pnl_left.SuspendLayout();
            this.pk_desc.SuspendLayout();
            this.cms_design_bef.SuspendLayout();
            this.pnl_buttons.SuspendLayout();
            this.SuspendLayout();
            // 
            // pk_modify
            // 
            this.pk_modify.Controls.Add(this.btn_check_bef);
            this.pk_modify.Controls.Add(this.cmb_check_bef);
            this.pk_modify.Controls.Add(this.btn_batch_modify);
            this.pk_modify.Controls.Add(this.rdo_closed);
            this.pk_modify.Controls.Add(this.rdo_noChange);
            this.pk_modify.Controls.Add(this.rdo_revised);
            this.pk_modify.Controls.Add(this.txt_commit);
            this.pk_modify.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pk_modify.Location = new System.Drawing.Point(0, 173);
            this.pk_modify.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.pk_modify.Name = "pk_modify";
            this.pk_modify.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.pk_modify.Size = new System.Drawing.Size(604, 172);
            this.pk_modify.TabIndex = 5;
            this.pk_modify.TabStop = false;
            this.pk_modify.Text = "修改意见";
            // 
            // btn_check_bef
            // 
            this.btn_check_bef.Location = new System.Drawing.Point(498, 123);
            this.btn_check_bef.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.btn_check_bef.Name = "btn_check_bef";
            this.btn_check_bef.Size = new System.Drawing.Size(98, 38);
            this.btn_check_bef.TabIndex = 8;
            this.btn_check_bef.Text = "附件下载";
            this.btn_check_bef.UseVisualStyleBackColor = true;
            this.btn_check_bef.Click += new System.EventHandler(this.btn_check_bef_Click);
            // 
            // cmb_check_bef
            // 
            this.cmb_check_bef.ContextMenuStrip = this.cms_check_bef;
            this.cmb_check_bef.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmb_check_bef.FormattingEnabled = true;
            this.cmb_check_bef.Location = new System.Drawing.Point(111, 126);
            this.cmb_check_bef.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.cmb_check_bef.Name = "cmb_check_bef";
            this.cmb_check_bef.Size = new System.Drawing.Size(376, 26);
            this.cmb_check_bef.TabIndex = 7;
            // 
            // cms_check_bef
            // 
            this.cms_check_bef.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.cms_check_bef.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.tsmi_check_del });
            this.cms_check_bef.Name = "cms_check_bef";
            this.cms_check_bef.Size = new System.Drawing.Size(171, 34);
            // 
            // tsmi_check_del
            // 
            this.tsmi_check_del.Name = "tsmi_check_del";
            this.tsmi_check_del.Size = new System.Drawing.Size(170, 30);
            this.tsmi_check_del.Text = "删除附件";
            this.tsmi_check_del.Click += new System.EventHandler(this.btn_check_del_Click);
            // 
            // btn_batch_modify
            // 
            this.btn_batch_modify.Location = new System.Drawing.Point(9, 123);
            this.btn_batch_modify.Margin = new System.Windows.Forms.Padding(0);
            this.btn_batch_modify.Name = "btn_batch_modify";
            this.btn_batch_modify.Size = new System.Drawing.Size(98, 38);
            this.btn_batch_modify.TabIndex = 4;
            this.btn_batch_modify.Text = "批量修改";
            this.btn_batch_modify.UseVisualStyleBackColor = true;
            this.btn_batch_modify.Visible = false;
            this.btn_batch_modify.Click += new System.EventHandler(this.btn_batch_modify_Click);
            // 
            // rdo_closed
            // 
            this.rdo_closed.AutoSize = true;
            this.rdo_closed.Enabled = false;
            this.rdo_closed.Location = new System.Drawing.Point(14, 96);
            this.rdo_closed.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.rdo_closed.Name = "rdo_closed";
            this.rdo_closed.Size = new System.Drawing.Size(87, 22);
            this.rdo_closed.TabIndex = 2;
            this.rdo_closed.TabStop = true;
            this.rdo_closed.Text = "不予修改";
            this.rdo_closed.UseVisualStyleBackColor = true;
            // 
            // rdo_noChange
            // 
            this.rdo_noChange.AutoSize = true;
            this.rdo_noChange.Enabled = false;
            this.rdo_noChange.Location = new System.Drawing.Point(12, 66);
            this.rdo_noChange.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.rdo_noChange.Name = "rdo_noChange";
            this.rdo_noChange.Size = new System.Drawing.Size(87, 22);
            this.rdo_noChange.TabIndex = 1;
            this.rdo_noChange.TabStop = true;
            this.rdo_noChange.Text = "不需修改";
            this.rdo_noChange.UseVisualStyleBackColor = true;
            // 
            // rdo_revised
            // 
            this.rdo_revised.AutoSize = true;
            this.rdo_revised.Enabled = false;
            this.rdo_revised.Location = new System.Drawing.Point(12, 36);
            this.rdo_revised.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.rdo_revised.Name = "rdo_revised";
            this.rdo_revised.Size = new System.Drawing.Size(69, 22);
            this.rdo_revised.TabIndex = 0;
            this.rdo_revised.TabStop = true;
            this.rdo_revised.Text = "已修改";
            this.rdo_revised.UseVisualStyleBackColor = true;
            // 
            // txt_commit
            // 
            this.txt_commit.Location = new System.Drawing.Point(111, 27);
            this.txt_commit.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.txt_commit.Multiline = true;
            this.txt_commit.Name = "txt_commit";
            this.txt_commit.ReadOnly = true;
            this.txt_commit.Size = new System.Drawing.Size(482, 91);
            this.txt_commit.TabIndex = 3;
            // 
            // pk_check
            // 
            this.pk_check.Controls.Add(this.btn_design_now);
            this.pk_check.Controls.Add(this.cmb_design_now);
            this.pk_check.Controls.Add(this.btn_batch_check);
            this.pk_check.Controls.Add(this.rdo_uapss);
            this.pk_check.Controls.Add(this.rdo_pass);
            this.pk_check.Controls.Add(this.txt_check_value);
            this.pk_check.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pk_check.Location = new System.Drawing.Point(0, 345);
            this.pk_check.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.pk_check.Name = "pk_check";
            this.pk_check.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.pk_check.Size = new System.Drawing.Size(604, 158);
            this.pk_check.TabIndex = 6;
            this.pk_check.TabStop = false;
            this.pk_check.Text = "检查意见";
            // 
            // btn_design_now
            // 
            this.btn_design_now.Location = new System.Drawing.Point(498, 110);
            this.btn_design_now.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.btn_design_now.Name = "btn_design_now";
            this.btn_design_now.Size = new System.Drawing.Size(98, 38);
            this.btn_design_now.TabIndex = 8;
            this.btn_design_now.Text = "附件下载";
            this.btn_design_now.UseVisualStyleBackColor = true;
            this.btn_design_now.Click += new System.EventHandler(this.btn_design_now_Click);
            // 
            // cmb_design_now
            // 
            this.cmb_design_now.ContextMenuStrip = this.cms_design_now;
            this.cmb_design_now.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmb_design_now.FormattingEnabled = true;
            this.cmb_design_now.Location = new System.Drawing.Point(111, 114);
            this.cmb_design_now.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.cmb_design_now.Name = "cmb_design_now";
            this.cmb_design_now.Size = new System.Drawing.Size(376, 26);
            this.cmb_design_now.TabIndex = 7;
            // 
            // cms_design_now
            // 
            this.cms_design_now.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.cms_design_now.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.tsmi_design_now_del });
            this.cms_design_now.Name = "cms_design_now";
            this.cms_design_now.Size = new System.Drawing.Size(171, 34);
            // 
            // tsmi_design_now_del
            // 
            this.tsmi_design_now_del.Name = "tsmi_design_now_del";
            this.tsmi_design_now_del.Size = new System.Drawing.Size(170, 30);
            this.tsmi_design_now_del.Text = "删除附件";
            this.tsmi_design_now_del.Click += new System.EventHandler(this.btn_text_del_Click);
            // 
            // btn_batch_check
            // 
            this.btn_batch_check.Location = new System.Drawing.Point(9, 110);
            this.btn_batch_check.Margin = new System.Windows.Forms.Padding(0);
            this.btn_batch_check.Name = "btn_batch_check";
            this.btn_batch_check.Size = new System.Drawing.Size(98, 38);
            this.btn_batch_check.TabIndex = 5;
            this.btn_batch_check.Text = "批量检查";
            this.btn_batch_check.UseVisualStyleBackColor = true;
            this.btn_batch_check.Visible = false;
            this.btn_batch_check.Click += new System.EventHandler(this.btn_batch_check_Click);
            // 
            // rdo_uapss
            // 
            this.rdo_uapss.AutoSize = true;
            this.rdo_uapss.Enabled = false;
            this.rdo_uapss.Location = new System.Drawing.Point(12, 66);
            this.rdo_uapss.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.rdo_uapss.Name = "rdo_uapss";
            this.rdo_uapss.Size = new System.Drawing.Size(87, 22);
            this.rdo_uapss.TabIndex = 1;
            this.rdo_uapss.TabStop = true;
            this.rdo_uapss.Text = "不通过";
            this.rdo_uapss.UseVisualStyleBackColor = true;
            // 
            // rdo_pass
            // 
            this.rdo_pass.AutoSize = true;
            this.rdo_pass.Enabled = false;
            this.rdo_pass.Location = new System.Drawing.Point(12, 36);
            this.rdo_pass.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.rdo_pass.Name = "rdo_pass";
            this.rdo_pass.Size = new System.Drawing.Size(69, 22);
            this.rdo_pass.TabIndex = 0;
            this.rdo_pass.TabStop = true;
            this.rdo_pass.Text = "通过";
            this.rdo_pass.UseVisualStyleBackColor = true;
            // 
            // txt_check_value
            // 
            this.txt_check_value.Location = new System.Drawing.Point(111, 27);
            this.txt_check_value.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.txt_check_value.Multiline = true;
            this.txt_check_value.Name = "txt_check_value";
            this.txt_check_value.ReadOnly = true;
            this.txt_check_value.Size = new System.Drawing.Size(482, 79);
            this.txt_check_value.TabIndex = 2;
            // 
            // grp_ecpts
            // 
            this.grp_ecpts.Controls.Add(this.chk_check);
            this.grp_ecpts.Controls.Add(this.chk_all);
            this.grp_ecpts.Controls.Add(this.ezGridViewPanel_ecpts);
            this.grp_ecpts.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grp_ecpts.Location = new System.Drawing.Point(608, 4);
            this.grp_ecpts.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.grp_ecpts.Name = "grp_ecpts";
            this.grp_ecpts.Padding = new System.Windows.Forms.Padding(4, 8, 4, 4);
            this.grp_ecpts.Size = new System.Drawing.Size(738, 566);
            this.grp_ecpts.TabIndex = 7;
            this.grp_ecpts.TabStop = false;
            this.grp_ecpts.Text = "校审点";
            // 
            // chk_check
            // 
            this.chk_check.AutoSize = true;
            this.chk_check.Location = new System.Drawing.Point(189, -2);
            this.chk_check.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.chk_check.Name = "chk_check";
            this.chk_check.Size = new System.Drawing.Size(160, 22);
            this.chk_check.TabIndex = 2;
            this.chk_check.Text = "仅显示我的校审点";
            this.chk_check.UseVisualStyleBackColor = true;
            this.chk_check.Visible = false;
            // 
            // chk_all
            // 
            this.chk_all.AutoSize = true;
            this.chk_all.Location = new System.Drawing.Point(102, -2);
            this.chk_all.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.chk_all.Name = "chk_all";
            this.chk_all.Size = new System.Drawing.Size(70, 22);
            this.chk_all.TabIndex = 1;
            this.chk_all.Text = "全选";
            this.chk_all.UseVisualStyleBackColor = true;
            this.chk_all.CheckedChanged += new System.EventHandler(this.chk_all_CheckedChanged);
            // 
            // ezGridViewPanel_ecpts
            // 
            this.ezGridViewPanel_ecpts.AllFields = true;
            this.ezGridViewPanel_ecpts.AllowEdit = false;
            this.ezGridViewPanel_ecpts.ColumnMinWidth = 100;
            this.ezGridViewPanel_ecpts.ColumnRoles = null;
            this.ezGridViewPanel_ecpts.ContextMenuStrip = this.cms_ecpts;
            this.ezGridViewPanel_ecpts.DataFilter = null;
            this.ezGridViewPanel_ecpts.DataFormLink = false;
            this.ezGridViewPanel_ecpts.DataID = null;
            this.ezGridViewPanel_ecpts.DeleteHandler = null;
            this.ezGridViewPanel_ecpts.DetailModel = null;
            this.ezGridViewPanel_ecpts.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ezGridViewPanel_ecpts.FKField = null;
            this.ezGridViewPanel_ecpts.FKValue = null;
            this.ezGridViewPanel_ecpts.GlobalParams = null;
            this.ezGridViewPanel_ecpts.IsAttachment = false;
            this.ezGridViewPanel_ecpts.IsDistinctKeyValue = false;
            this.ezGridViewPanel_ecpts.IsReadOnly = true;
            this.ezGridViewPanel_ecpts.LoadingText = "数据加载中...";
            this.ezGridViewPanel_ecpts.Location = new System.Drawing.Point(4, 29);
            this.ezGridViewPanel_ecpts.Margin = new System.Windows.Forms.Padding(6, 6, 6, 6);
            this.ezGridViewPanel_ecpts.MultiCheck = false;
            this.ezGridViewPanel_ecpts.Name = "ezGridViewPanel_ecpts";
            this.ezGridViewPanel_ecpts.PDataID = null;
            this.ezGridViewPanel_ecpts.PKeyValue = null;
            this.ezGridViewPanel_ecpts.PRow = null;
            this.ezGridViewPanel_ecpts.ReplaceWhere = false;
            this.ezGridViewPanel_ecpts.SetPrjValues = false;
            this.ezGridViewPanel_ecpts.ShowCheckedColumn = false;
            this.ezGridViewPanel_ecpts.ShowDeleteColumn = false;
            this.ezGridViewPanel_ecpts.ShowEditor = true;
            this.ezGridViewPanel_ecpts.ShowIndex = false;
            this.ezGridViewPanel_ecpts.ShowPermBtns = true;
            this.ezGridViewPanel_ecpts.ShowToolBar = true;
            this.ezGridViewPanel_ecpts.Size = new System.Drawing.Size(730, 533);
            this.ezGridViewPanel_ecpts.TabIndex = 0;
            this.ezGridViewPanel_ecpts.TableRoles = null;
            this.ezGridViewPanel_ecpts.WorkitemRow = null;
            // 
            // cms_ecpts
            // 
            this.cms_ecpts.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.cms_ecpts.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.tsmi_delete });
            this.cms_ecpts.Name = "cms_ecpts";
            this.cms_ecpts.Size = new System.Drawing.Size(117, 34);
            this.cms_ecpts.Opening += new System.ComponentModel.CancelEventHandler(this.cms_ecpts_Opening);
            // 
            // tsmi_delete
            // 
            this.tsmi_delete.Name = "tsmi_delete";
            this.tsmi_delete.Size = new System.Drawing.Size(116, 30);
            this.tsmi_delete.Text = "删除";
            this.tsmi_delete.Click += new System.EventHandler(this.txtBtn_ecpts_Delete);
            // 
            // pnl_left
            // 
            this.pnl_left.Controls.Add(this.pk_desc);
            this.pnl_left.Controls.Add(this.pk_modify);
            this.pnl_left.Controls.Add(this.pk_check);
            this.pnl_left.Controls.Add(this.pnl_buttons);
            this.pnl_left.Dock = System.Windows.Forms.DockStyle.Left;
            this.pnl_left.Location = new System.Drawing.Point(4, 4);
            this.pnl_left.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.pnl_left.Name = "pnl_left";
            this.pnl_left.Size = new System.Drawing.Size(604, 566);
            this.pnl_left.TabIndex = 8;
            // 
            // pk_desc
            // 
            this.pk_desc.Controls.Add(this.btn_design_bef);
            this.pk_desc.Controls.Add(this.cmb_design_bef);
            this.pk_desc.Controls.Add(this.txt_modify_top);
            this.pk_desc.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pk_desc.Location = new System.Drawing.Point(0, 0);
            this.pk_desc.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.pk_desc.Name = "pk_desc";
            this.pk_desc.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.pk_desc.Size = new System.Drawing.Size(604, 173);
            this.pk_desc.TabIndex = 8;
            this.pk_desc.TabStop = false;
            this.pk_desc.Text = "问题描述";
            // 
            // btn_design_bef
            // 
            this.btn_design_bef.Location = new System.Drawing.Point(498, 122);
            this.btn_design_bef.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.btn_design_bef.Name = "btn_design_bef";
            this.btn_design_bef.Size = new System.Drawing.Size(98, 38);
            this.btn_design_bef.TabIndex = 6;
            this.btn_design_bef.Text = "附件下载";
            this.btn_design_bef.UseVisualStyleBackColor = true;
            this.btn_design_bef.Click += new System.EventHandler(this.btn_design_bef_Click);
            // 
            // cmb_design_bef
            // 
            this.cmb_design_bef.ContextMenuStrip = this.cms_design_bef;
            this.cmb_design_bef.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmb_design_bef.FormattingEnabled = true;
            this.cmb_design_bef.Location = new System.Drawing.Point(111, 124);
            this.cmb_design_bef.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.cmb_design_bef.Name = "cmb_design_bef";
            this.cmb_design_bef.Size = new System.Drawing.Size(376, 26);
            this.cmb_design_bef.TabIndex = 5;
            // 
            // cms_design_bef
            // 
            this.cms_design_bef.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.cms_design_bef.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.tsmi_design_bef_del });
            this.cms_design_bef.Name = "cms_design_bef";
            this.cms_design_bef.Size = new System.Drawing.Size(171, 34);
            // 
            // tsmi_design_bef_del
            // 
            this.tsmi_design_bef_del.Name = "tsmi_design_bef_del";
            this.tsmi_design_bef_del.Size = new System.Drawing.Size(170, 30);
            this.tsmi_design_bef_del.Text = "删除附件";
            this.tsmi_design_bef_del.Click += new System.EventHandler(this.btn_modify_del_Click);
            // 
            // txt_modify_top
            // 
            this.txt_modify_top.Location = new System.Drawing.Point(111, 27);
            this.txt_modify_top.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.txt_modify_top.Multiline = true;
            this.txt_modify_top.Name = "txt_modify_top";
            this.txt_modify_top.ReadOnly = true;
            this.txt_modify_top.Size = new System.Drawing.Size(482, 91);
            this.txt_modify_top.TabIndex = 4;
            // 
            // pnl_buttons
            // 
            this.pnl_buttons.Controls.Add(this.btn_screen);
            this.pnl_buttons.Controls.Add(this.btn_list);
            this.pnl_buttons.Controls.Add(this.btn_save_close);
            this.pnl_buttons.Controls.Add(this.btn_save);
            this.pnl_buttons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnl_buttons.Location = new System.Drawing.Point(0, 503);
            this.pnl_buttons.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.pnl_buttons.Name = "pnl_buttons";
            this.pnl_buttons.Size = new System.Drawing.Size(604, 63);
            this.pnl_buttons.TabIndex = 7;
            // 
            // btn_screen
            // 
            this.btn_screen.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.btn_screen.Location = new System.Drawing.Point(9, 8);
            this.btn_screen.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.btn_screen.Name = "btn_screen";
            this.btn_screen.Size = new System.Drawing.Size(112, 39);
            this.btn_screen.TabIndex = 6;
            this.btn_screen.Text = "截屏";
            this.btn_screen.UseVisualStyleBackColor = true;
            this.btn_screen.Click += new System.EventHandler(this.btn_save_value);
            // 
            // btn_list
            // 
            this.btn_list.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.btn_list.Location = new System.Drawing.Point(436, 8);
            this.btn_list.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.btn_list.Name = "btn_list";
            this.btn_list.Size = new System.Drawing.Size(150, 39);
            this.btn_list.TabIndex = 5;
            this.btn_list.Text = "隐藏列表";
            this.btn_list.UseVisualStyleBackColor = true;
            this.btn_list.Click += new System.EventHandler(this.btn_list_Click);
            // 
            // btn_save_close
            // 
            this.btn_save_close.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.btn_save_close.Location = new System.Drawing.Point(294, 8);
            this.btn_save_close.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.btn_save_close.Name = "btn_save_close";
            this.btn_save_close.Size = new System.Drawing.Size(112, 39);
            this.btn_save_close.TabIndex = 4;
            this.btn_save_close.Text = "保存关闭";
            this.btn_save_close.UseVisualStyleBackColor = true;
            this.btn_save_close.Click += new System.EventHandler(this.btn_save_close_Click);
            // 
            // btn_save
            // 
            this.btn_save.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.btn_save.Location = new System.Drawing.Point(152, 8);
            this.btn_save.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.btn_save.Name = "btn_save";
            this.btn_save.Size = new System.Drawing.Size(112, 39);
            this.btn_save.TabIndex = 3;
            this.btn_save.Text = "保存";
            this.btn_save.UseVisualStyleBackColor = true;
            this.btn_save.Click += new System.EventHandler(this.btn_save_Click);
            // 
            // UCCheckPoint
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.grp_ecpts);
            this.Controls.Add(this.pnl_left);
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.Name = "UCCheckPoint";
            this.Padding = new System.Windows.Forms.Padding(4, 4, 4, 0);
            this.Size = new System.Drawing.Size(1350, 570);
            this.pk_modify.ResumeLayout(false);
            this.pk_modify.PerformLayout();
            this.cms_check_bef.ResumeLayout(false);
            this.pk_check.ResumeLayout(false);
            this.pk_check.PerformLayout();
            this.cms_design_now.ResumeLayout(false);
            this.grp_ecpts.ResumeLayout(false);
            this.grp_ecpts.PerformLayout();
            this.cms_ecpts.ResumeLayout(false);
            this.pnl_left.ResumeLayout(false);
            this.pk_desc.ResumeLayout(false);
            this.pk_desc.PerformLayout();
            this.cms_design_bef.ResumeLayout(false);
            this.pnl_buttons.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// 延时刷新校审结果按钮状态
        /// </summary>
        private sealed class TimerCheckCurrRow
        {
            /// <summary>
            /// owner receives the delayed call, and checkCurrRow is passed on as isItemChanged.
            /// </summary>
            public UCCheckPoint owner;
            public bool checkCurrRow;

            internal void Run()
            {
                // Called by the timeout scheduled in DevGridView_CellValueChanging, 500 ms after
                // the cell change.
                owner.SetResultButtonEnabled(checkCurrRow);
            }
        }
    }
}
