/*
 * Keeps a per-account queue of design files to upload to or download from the server, saves it as
 * JSON on local disk, and shows it in a DevExpress grid window. Callers add entries through
 * AddUploadFile or AddDownloadFile, which append a row to the cached DataTable and save it.
 * StartQueue creates a 3-second UI timer whose ticks call DoUpdate, which updates the progress bar
 * and hands up to three eligible rows to background workers in UploadRow. Each worker writes its
 * result back into the same DataRow, saves the table to the owning account's file and asks the
 * open window to refresh. The table cache, worker count and stop flag are static and shared, and
 * the code guards them with s_QueueLock; the window is a single static instance opened through
 * ShowQueueForm.
 */
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using SYNEVAN.FenraDex;
using SYNEVAN.FenraDex.CADExt;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 设计文件上传队列管理
    /// 通过可靠的队列机制，即上传当前文件，不影响用户的正常操作
    /// 并保障不丢失上传的文件，即使OA断网或关机等到各种故障情况
    /// </summary>
    public class FrmUploadQueue : BaseForm
    {
        /// <summary>
        /// 队列界面相关
        /// </summary>
        #region 队列界面相关

        DevExpress.XtraGrid.Views.Grid.GridView gridView;
        /// <summary>
        /// Created in code rather than by the designer and docked into panel2 by InitGridData;
        /// ShowQueueForm binds it to the shared table's DefaultView, and GetDisplayGroupText reads
        /// that DataView back through DataSource.
        /// </summary>
        DevExpress.XtraGrid.GridControl gridControl;
        /// <summary>
        /// The one open queue window. The constructor sets it and OnClosing clears it. Static
        /// methods, including those called from worker threads, use it to refresh the grid, so null
        /// or a disposed form means there is no window to update.
        /// </summary>
        static FrmUploadQueue s_FrmQueue = null;

        /// <summary>
        /// 构造函数
        /// </summary>
        public FrmUploadQueue()
        {
            // Must run before InitGridData, which uses labelInfo and panel2 created here.
            InitializeComponent();
            InitGridData();
            // Registering here means a form created directly also becomes the instance that
            // refreshes target; ShowQueueForm assigns the same value again.
            s_FrmQueue = this;
        }

        /// <summary>
        /// 初始化数据表格
        /// </summary>
        void InitGridData()
        {
            // Clears the designer's placeholder text; DoShowListInfo fills the label with the
            // queue summary once data is bound.
            labelInfo.Text = string.Empty;

            //创建文件列表控件
            this.gridControl = new DevExpress.XtraGrid.GridControl();
            this.gridControl.Dock = System.Windows.Forms.DockStyle.Fill;

            //创建文件列表视图
            this.gridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.gridView.OptionsView.ShowAutoFilterRow = false;
            this.gridView.OptionsView.ShowGroupPanel = false;
            // Columns come only from s_ColumnsStr, so automatic population is off. Otherwise every
            // table column would appear, including internal fields such as params, filepath and
            // queueMethod.
            this.gridView.OptionsBehavior.AutoPopulateColumns = false;
            //点击分组时不自动展开或折叠所有项
            this.gridView.OptionsBehavior.AutoExpandAllGroups = false;
            this.gridView.GridControl = this.gridControl;

            //将视图添加到文件列表控件中
            this.gridControl.MainView = this.gridView;
            this.gridControl.LookAndFeel.SetWindowsXPStyle();

            this.gridControl.ViewCollection.Add(this.gridView);
            //添加表格列
            foreach (string sv in s_ColumnsStr)
            {
                // Each definition has the form field=caption=width=alignment. Entries that hold
                // only a field name split into one part and are skipped here. That keeps the
                // hidden fields out of the grid, while GetFileSet still creates table columns for
                // them.
                string[] schs = sv.Split('=');
                if (schs.Length != 4)
                {
                    continue;
                }
                GridColumn gridColumn;
                gridColumn = this.gridView.Columns.AddField(schs[0]);
                gridColumn.Caption = schs[1];
                gridColumn.Visible = true;
                gridColumn.OptionsColumn.AllowEdit = false;
                gridColumn.OptionsColumn.AllowFocus = false;
                gridColumn.OptionsFilter.AllowFilter = false;
                // The width is the third part of the definition; Convert.ToInt32 throws if that
                // part is not numeric, which would stop the form from being built.
                gridColumn.Width = Convert.ToInt32(schs[2]);
                //对齐方式
                gridColumn.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
                // A column named grouptitle becomes the first sort key, sorted descending, and the
                // first group level. Every other column refuses user grouping.
                if (schs[0] == "grouptitle")
                {
                    //groupindex
                    gridColumn.SortIndex = 0;
                    gridColumn.SortOrder = DevExpress.Data.ColumnSortOrder.Descending;
                    gridColumn.GroupIndex = 0;
                    gridColumn.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.True;
                }
                else
                {
                    gridColumn.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.False;
                }
                // Alignment text other than center, near or far leaves the cell with the grid's
                // default alignment.
                if (schs[3] == "center")
                {
                    gridColumn.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
                }
                else if (schs[3] == "near")
                {
                    gridColumn.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
                }
                else if (schs[3] == "far")
                {
                    gridColumn.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
                }
                // The filename column gets a hyperlink editor. Focus and editing were turned off
                // above for all columns and are turned back on for this one so the link cell can
                // be activated. Its Click goes to filename_Click, which puts a failed row back
                // into the waiting state.
                if (schs[0] == "filename")
                {
                    var titem = new DevExpress.XtraEditors.Repository.RepositoryItemHyperLinkEdit();
                    gridColumn.ColumnEdit = titem;
                    gridColumn.OptionsColumn.AllowFocus = true;
                    gridColumn.OptionsColumn.AllowEdit = true;
                    titem.Click += new EventHandler(filename_Click);
                }
            }

            // Cell drawing turns stored values into display text, such as the file name taken from
            // filepath and formatted sizes, without changing the table itself.
            this.gridView.CustomDrawCell += GridView_CustomDrawCell;
            //分组时，文本的自定义绘制
            this.gridView.CustomDrawGroupRow += GridView_CustomDrawGroupRow;

            //创建提示
            gridControl.ToolTipController = new DevExpress.Utils.ToolTipController();
            // The tooltip text is chosen per hover position by
            // ToolTipController_GetActiveObjectInfo rather than set per cell.
            gridControl.ToolTipController.GetActiveObjectInfo += ToolTipController_GetActiveObjectInfo;

            // panel2 fills the form above the status strip panel1, so the grid takes all the space
            // that remains.
            this.panel2.Controls.Add(this.gridControl);
        }

        /// <summary>
        /// 获取分组显示时的文本
        /// </summary>
        /// <param name="groupText"></param>
        /// <returns></returns>
        string GetDisplayGroupText(string groupText)
        {
            // Stays at this default when no DataView is bound, when no row has this group name, or
            // when every matching row is still waiting.
            string groupTitle = "未知";
            DataView dv = this.gridControl.DataSource as DataView;
            if (dv != null)
            {
                // Scans the underlying table, not only the visible view, in row order. The first
                // matching row that is uploaded, failed, uploading or downloading decides the
                // title and ends the loop. Waiting rows are skipped. Example: group rows in the
                // order waiting, then failed upload, give the failed-upload title.
                foreach (DataRow currRow in dv.Table.Rows)
                {
                    if (currRow["groupname"].ToString() == groupText)
                    {
                        // An uploaded row gives the same success title whether it was an upload or
                        // a download.
                        if (currRow["state"].ToString() == c_Uploaded)
                        {
                            groupTitle = "已成功上传";
                            break;
                        }
                        // For failed or in-progress rows the title depends on uploadtype. A row of
                        // any other type still ends the loop but leaves the unknown title.
                        if (currRow["state"].ToString() == c_UploadError || currRow["state"].ToString() == c_Uploading || currRow["state"].ToString() == c_Downloading)
                        {
                            if (currRow["uploadtype"].ToString() == c_Upload)
                            {
                                groupTitle = "未成功上传";
                            }
                            else if (currRow["uploadtype"].ToString() == c_Download)
                            {
                                groupTitle = "未成功下载";
                            }
                            break;
                        }
                    }
                }
            }
            return groupTitle;
        }

        /// <summary>
        /// 组织分组文本显示(文件分组变灰，显示为 已上传,2022-6-25 19:37:13 ,文件名 )
        /// </summary>
        /// <param name="groupText"></param>
        /// <returns></returns>
        string GetSmartGroupText(string groupText)
        {
            // Only text containing " : " is rewritten. Everything after the first occurrence is
            // taken as the group value and ends up as "value, title )". Example: "Name : Tower"
            // becomes "Tower, " plus the title from GetDisplayGroupText and " )". Text without the
            // separator is returned trimmed and otherwise unchanged.
            groupText = groupText.Trim();
            string dispEnd = groupText;
            string dispMid = null;
            if (groupText.Contains(" : "))
            {
                dispEnd = groupText.Substring(groupText.IndexOf(" : ") + " : ".Length);
                // The title is looked up with the value as stored in groupname, before the
                // reordering below changes it.
                dispMid = GetDisplayGroupText(dispEnd);
                // For values that contain " AND ", the pieces that DataUtility.Split makes at '_'
                // are reversed and joined again with '_', so only the displayed order of those
                // parts changes.
                if (dispEnd.Contains(" AND "))
                {
                    List<string> gts = DataUtility.Split(dispEnd, '_');
                    gts.Reverse();
                    dispEnd = DataUtility.Join(gts, "_");
                }
                dispEnd = $"{dispEnd}, {dispMid} )";
            }
            return dispEnd;
        }

        /// <summary>
        /// 分组的自动绘制
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GridView_CustomDrawGroupRow(object sender, DevExpress.XtraGrid.Views.Base.RowObjectCustomDrawEventArgs e)
        {
            // Only the caption drawn for group rows changes; the grouped data and its sort order
            // are untouched.
            var gi = e.Info as DevExpress.XtraGrid.Views.Grid.ViewInfo.GridGroupRowInfo;
            if (gi != null && gi.IsGroupRow)
            {
                gi.GroupText = GetSmartGroupText(gi.GroupText);
            }
        }

        /// <summary>
        /// 显示提示信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ToolTipController_GetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
        {
            try
            {
                // Hit-testing the mouse position gives the row and column under the cursor.
                // RowHandle > -1 leaves out group rows, which DevExpress gives negative handles.
                var hitinfo = gridView.CalcHitInfo(e.ControlMousePosition);
                if (hitinfo.RowHandle > -1 && hitinfo.Column != null)
                {
                    if (hitinfo.Column.FieldName == "groupname")
                    {
                        DataRow dr = gridView.GetDataRow(hitinfo.RowHandle);
                        if (dr != null)
                        {
                            // The DataRow is the tooltip's identity object, so the text is
                            // recomputed when the cursor moves to another row. The tooltip for the
                            // project name column shows the row's fullpath.
                            e.Info = new ToolTipControlInfo(dr, dr["fullpath"].ToString());
                        }
                    }
                    else if (hitinfo.Column.FieldName == "filename")
                    {
                        DataRow dr = gridView.GetDataRow(hitinfo.RowHandle);
                        // The file column has a tooltip only for download rows that have a
                        // non-empty downloadpath, and it shows that path.
                        if (dr != null && dr["uploadtype"].ToString() == c_Download && (dr["downloadpath"].ToString().Length > 0))
                        {
                            e.Info = new ToolTipControlInfo(dr, dr["downloadpath"].ToString());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure during hit-testing is ignored, and no tooltip is shown for that
                // position.
                string s = ex.Message;
            }
        }

        /// <summary>
        /// 队列信息
        /// </summary>
        void DoShowListInfo()
        {
            // The failure count output is not used here; only the summary text goes into the
            // status label.
            int f = 0;
            labelInfo.Text = GetQueueInfo(out f);
        }

        #endregion

        /// <summary>
        /// 最多3个并发上传
        /// </summary>
        const int c_MaxWorkCount = 3;

        /// <summary>
        /// 当前工人数量
        /// </summary>
        static int s_WorkerCount = 0;

        /// <summary>
        /// 锁定上传队列
        /// </summary>
        static object s_QueueLock = new object();

        /// <summary>
        /// 锁定图纸引用路径的替换
        /// </summary>
        static object s_ObjectLock = new object();

        /// <summary>
        /// 文件上传状态常量
        /// </summary>
        const string c_UploadWait = "等待";
        /// <summary>
        /// These texts are stored in the state column, and c_Upload/c_Download in uploadtype.
        /// DataTable.Select filters throughout the class compare them as exact strings. Changing
        /// one would strand rows already saved in files.json, because GetFileSet maps only
        /// c_Uploading, c_Downloading and c_UploadError back to c_UploadWait.
        /// </summary>
        const string c_Uploading = "上传中";
        const string c_Downloading = "下载中";
        const string c_Uploaded = "成功";
        const string c_UploadError = "失败";
        const string c_Upload = "上传";
        const string c_Download = "下载";

        /// <summary>
        /// 窗口关闭时退出方式 0 提示  1 强行关机   2 直接关闭
        /// </summary>
        internal static int s_QuitMsgResult = 0;
        /// <summary>
        /// 是否停止队列上传
        /// </summary>
        static bool s_StopQueue = false;

        /// <summary>
        /// 队列定时器，用于启动队列
        /// </summary>
        static System.Windows.Forms.Timer s_Timer = null;

        /// <summary>
        /// 文件列表更新锁定
        /// 两个后台线程与主UI线程访问文件列表时，为每个orguid|userid提供单独的文件队列表，文件队列表以UI线程列表为中心，更改后自动保存到本地磁盘
        /// </summary>
        static Dictionary<string, DataTable> s_DtLists = new Dictionary<string, DataTable>();

        /// <summary>
        /// 截图设置文件对应的value值
        /// </summary>
        const string c_CameraValue = "[#image]";

        /// <summary>
        /// 文件列表字段定义
        /// 格式为 字段名=标题名=宽=方向
        /// </summary>
        static string[] s_ColumnsStr =
        {
        //上传队列主表
        "groupname=项目名称=250=near",
        "filename=文件=350=near",
        "size=大小=60=far",
        "state=状态=60=center",
        "createtime=创建时间=130=center",
        "uploadtime=处理时间=130=center",
        "secondscost=耗时(秒)=40=far",
        "downusername=操作人=70=near",
        "error=错误信息=200=near",
        "local_projectid=任务相关=20=near",
        "affix_id=文件编号=150=near",
        "operator=执行人=70=near",
        "handoveruserid=交付用户ID=70=near",
        "handoverusername=交付用户=70=near",
        "proj_id=项目ID=70=near",
        "tendering_id=标段ID=70=near",
        "tendering_name=标段名称=150=near",
        //不显示的字段
        "uploadtype", "filepath", "fullpath", "downloadpath", "params", "queueMethod", "retry", "errorcode", "local_userid", "local_username"
        };

        /// <summary>
        /// 时间格式
        /// </summary>
        const string c_DateFormat = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// 检查队列表中，是否有等待上传的文件
        /// </summary>
        /// <returns></returns>
        public static bool CheckIsRunning()
        {
            // Only rows in the waiting state count. A queue whose rows are all being uploaded
            // right now reports false.
            lock (s_QueueLock)
            {
                DataTable dt = GetFileSet();
                DataRow[] rows = dt.Select("state = '" + c_UploadWait + "'");
                return rows.Length > 0;
            }
        }

        /// <summary>
        /// 组织队列等待信息
        /// </summary>
        /// <param name="fail_count">输出上传失败的数量</param>
        /// <returns></returns>
        public static string GetQueueInfo(out int fail_count)
        {
            lock (s_QueueLock)
            {
                // fail_count stays 0 unless failed rows exist, so a caller can test it without
                // parsing the text.
                fail_count = 0;
                DataTable dt = GetFileSet();
                // An empty table gives a fixed "all finished" sentence, and no counts are built.
                if(dt.Rows.Count == 0)
                {
                    return "上传队列已全部完成，无需上传。";
                }
                DataRow[] wait_rows = dt.Select("state = '" + c_UploadWait + "'");
                DataRow[] uploaded_rows = dt.Select("state = '" + c_Uploaded + "'");
                DataRow[] error_rows = dt.Select("state = '" + c_UploadError + "'");
                // In-progress rows are counted by type so downloads and uploads are reported
                // apart.
                DataRow[] t_rows = dt.Select("uploadtype = '" + c_Download + "' and state='" + c_Downloading + "'");
                DataRow[] f_rows = dt.Select("uploadtype = '" + c_Upload + "' and state='" + c_Uploading + "'");
                StringBuilder s = new StringBuilder();
                // Each count that is not zero adds its own clause. Example: 5 rows with 2 waiting
                // and 3 uploaded give "已缓存5个文件，其中2个待上传，其中3个已上传，", including the trailing comma.
                s.AppendFormat("已缓存{0}个文件，", dt.Rows.Count);
                if (t_rows.Length > 0)
                {
                    s.Append("其中");
                    s.AppendFormat("{0}个下载中，", t_rows.Length);
                }
                if (f_rows.Length > 0)
                {
                    s.Append("其中");
                    s.AppendFormat("{0}个上传中，", f_rows.Length);
                }
                if(wait_rows.Length > 0)
                {
                    s.Append("其中");
                    s.AppendFormat("{0}个待上传，", wait_rows.Length);
                }
                if(uploaded_rows.Length > 0)
                {
                    s.Append("其中");
                    s.AppendFormat("{0}个已上传，", uploaded_rows.Length);
                }
                if (error_rows.Length > 0)
                {
                    s.Append("其中");
                    s.AppendFormat("{0}个上传失败，", error_rows.Length);
                    fail_count = error_rows.Length;
                }
                return s.ToString();
            }
        }

        /// <summary>
        /// 窗体关闭时，清空的数据源
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosing(CancelEventArgs e)
        {
            // Clearing the static reference stops later refreshes from targeting this window.
            // Detaching DataSource unbinds the shared static DataTable, which outlives the form
            // and keeps being changed by workers. The lock keeps this from running in the middle
            // of another holder's work.
            lock (s_QueueLock)
            {
                s_FrmQueue = null;
                gridControl.DataSource = null;
                base.OnClosing(e);
            }
        }

        /// <summary>
        /// 自定义一些单元格的绘制事件
        /// 包括序号列会画下，文件名会截取为文件名，大小会以KB/MB显示等
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GridView_CustomDrawCell(object sender, DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventArgs e)
        {
            // Negative handles belong to group rows, which have no DataRow to read.
            if (e.RowHandle > -1)
            {
                DataRow row = gridView.GetDataRow(e.RowHandle);
                if (row != null)
                {
                    if (e.Column.FieldName == "index")
                    {
                        e.DisplayText = (e.RowHandle + 1).ToString();
                    }
                    else if (e.Column.FieldName == "filename")
                    {
                        // The file column shows only the file name part of filepath. Example:
                        // "<guid>\\plan.dwg" shows "plan.dwg".
                        e.DisplayText = Path.GetFileName(row["filepath"].ToString());
                    }
                    else if (e.Column.FieldName == "size")
                    {
                        // Size is kept as text. Empty text means no size was recorded, such as a
                        // download that has not finished or an upload whose file was missing when
                        // it was queued. Non-numeric text would make long.Parse throw while the
                        // cell is drawn.
                        if (row["size"].ToString().Length > 0)
                        {
                            e.DisplayText = FileService.GetDisplaySize(long.Parse(row["size"].ToString()));
                        }
                        else
                        {
                            e.DisplayText = string.Empty;
                        }
                    }
                    else if (e.Column.FieldName == "state")
                    {
                        // Only failed rows get special styling, with red state text.
                        if (row["state"].ToString() == c_UploadError)
                        {
                            e.Appearance.ForeColor = Color.Red;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 打开“上传队列”窗口
        /// </summary>
        public static void ShowQueueForm()
        {
            // Only one window is kept. A new one is built only if none exists or the last one was
            // disposed; otherwise the existing window is brought to the front.
            if(s_FrmQueue == null || s_FrmQueue.IsDisposed)
            {
                s_FrmQueue = new FrmUploadQueue();
                DataTable dt = GetFileSet();
                // Sorting is set on the shared table's DefaultView. createtime is stored as
                // zero-padded text in the form year-month-day hour:minute:second, so text order
                // equals time order.
                dt.DefaultView.Sort = "createtime";
                // Wrapping the binding in BeginUpdate/EndUpdate makes the grid lay out once for
                // the whole data source.
                s_FrmQueue.gridView.BeginUpdate();
                s_FrmQueue.gridControl.DataSource = dt.DefaultView;
                s_FrmQueue.gridView.EndUpdate();
                // The summary label is filled before the window is shown, so it never appears with
                // empty status text.
                s_FrmQueue.DoShowListInfo();
                s_FrmQueue.Show();
            }
            else
            {
                s_FrmQueue.Activate();
            }
        }

        /// <summary>
        /// 获取列表文件集合
        /// </summary>
        /// <returns></returns>
        public static DataTable GetFileSet()
        {
            // Uses the account that is logged in now. Workers that must save to their own account
            // call the two-argument form instead.
            return GetFileSet(WebService.s_Orguid, WebService.s_UserID);
        }

        /// <summary>
        /// 访问队列列表文件
        /// </summary>
        /// <param name="orguid"></param>
        /// <param name="userid"></param>
        /// <returns></returns>
        static string DoCopy(string orguid, string userid)
        {
            // Reads files.json through a copy with a random name in BIMHelper.TempDirectory, so
            // the queue file itself is held open only while it is being copied. Returns null when
            // the queue file does not exist.
            lock (s_QueueLock)
            {
                string sJson = null;
                int cnt = 1;
                string sFilePath = GetQueueFilePath(orguid, userid);
                string sTempPath = Path.Combine(BIMHelper.TempDirectory, Guid.NewGuid().ToString() + Path.GetExtension(sFilePath));
                if (File.Exists(sFilePath))
                {
                    try
                    {
                        // Tries the copy up to three times, one second apart. If all three fail,
                        // the temporary file does not exist, ReadAllText throws, and the exception
                        // leaves this method after the finally block runs.
                        while (cnt <= 3)
                        {
                            try
                            {
                                File.Copy(sFilePath, sTempPath, true);
                                // Setting the counter past 3 ends the loop after a successful
                                // copy.
                                cnt = 10;
                            }
                            catch (Exception ex)
                            {
                                //如果文件正在被修改，或被读取，则复制时会提示文件正在被使用，此时等待1秒再尝试
                                Thread.Sleep(1 * 1000);
                                cnt++;
                            }
                        }
                        sJson = File.ReadAllText(sTempPath);
                    }
                    finally
                    {
                        //无论如何都要删除临时复制的文件
                        File.Delete(sTempPath);
                    }
                }
                return sJson;
            }
        }

        /// <summary>
        /// 写入列表文件
        /// </summary>
        /// <param name="sPath">路径</param>
        /// <param name="sJson">json内容</param>
        static void DoSave(string sPath, string sJson)
        {
            // Writes the JSON to a temporary file first, then copies it over the queue file with
            // up to three attempts one second apart. The lock keeps two saves or a save and a
            // DoCopy from working on the file at the same time.
            lock (s_QueueLock)
            {
                int cnt = 1;
                string sTemp = sPath + ".temp";
                string sTempPath = Path.Combine(BIMHelper.TempDirectory, Guid.NewGuid().ToString() + Path.GetExtension(sPath));
                try
                {
                    File.WriteAllText(sTempPath, sJson);
                    while (cnt <= 3)
                    {
                        try
                        {
                            // If all three copies fail, the queue file keeps its previous
                            // contents. The inner catch swallows these failures, so nothing is
                            // logged for them.
                            File.Copy(sTempPath, sPath, true);
                            cnt = 10;
                        }
                        catch (Exception ex)
                        {
                            //如果文件正在被修改，或被读取，则复制时会提示文件正在被使用，此时等待1秒再尝试
                            Thread.Sleep(1 * 1000);
                            cnt++;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Only failures outside the retry loop reach here, such as writing the
                    // temporary file. They are logged and not rethrown.
                    Log.Write(ex);
                }
                finally
                {
                    //无论如何都要删除临时复制的文件
                    File.Delete(sTempPath);
                }
            }
        }

        /// <summary>
        /// 获取列表文件集合
        /// </summary>
        /// <param name="orguid"></param>
        /// <param name="userid"></param>
        /// <returns></returns>
        public static DataTable GetFileSet(string orguid, string userid)
        {
            lock (s_QueueLock)
            {
                // The key is lowercased, so the same org and user ids in different letter case
                // share one cached table.
                string sKey = (orguid + "|" + userid).ToLower();
                if (!s_DtLists.ContainsKey(sKey))
                {
                    //读取本地缓存的队列文件清单
                    DataTable dt = null;
                    // Only the first request for an account reads the disk. Later calls return the
                    // cached table, which is the single instance that the grid is bound to and
                    // that workers change in place.
                    string sJson = DoCopy(orguid, userid);
                    if (!string.IsNullOrEmpty(sJson))
                    {
                        dt = JsonUtil.DeserializeObject<DataTable>(sJson);
                    }

                    // A missing file, empty JSON or a failed deserialization to null all start the
                    // account with an empty table.
                    if (dt == null)
                    {
                        dt = new DataTable();
                    }

                    //检查列结构是否存在,由于列结构修改时，json都会变化，因此无需再保存json，该代码可确保列表格式是最新的
                    foreach (string c in s_ColumnsStr)
                    {
                        // Taking the part before the first '=' works for both visible and hidden
                        // definitions. Any missing column is added with the default string type,
                        // so tables saved before a column existed gain it on load.
                        string cname = c.Split('=')[0];
                        if (!dt.Columns.Contains(cname))
                        {
                            dt.Columns.Add(cname);
                        }
                    }

                    //自动修复文件状态（修复过去文件状态无法神奇变化的问题）
                    //自动创建retry列：如果是未上传完成的文件，则将状态回归为等待上传
                    foreach (DataRow dr in dt.Rows)
                    {
                        // An in-progress row with no retry value gets 0, so retry arithmetic in
                        // UploadRow has a number to start from.
                        if (dr["state"].ToString() == c_Uploading)
                        {
                            //自动创建retry列：如果保存队列数据时，正在上传，则将队列状态回归为等待上传
                            if (dr["retry"].ToString().Length == 0)
                            {
                                dr["retry"] = 0;
                            }
                        }

                        //自动解决状态列会卡死无法变化的问题。根本原因是 “上传中”的未完成状态被保存到了队列文件中
                        if (dr["state"].ToString() == c_Uploading || dr["state"].ToString() == c_Downloading || dr["state"].ToString() == c_UploadError)
                        {
                            dr["state"] = c_UploadWait;
                        }
                    }

                    // From here on this account's rows live only in memory until SaveFileSet
                    // writes them back.
                    s_DtLists[sKey] = dt;
                }
                // The key was stored just above if it was missing, so this returns the cached
                // table.
                return s_DtLists.ContainsKey(sKey) ? s_DtLists[sKey] : null;
            }
        }

        /// <summary>
        /// 建立文件参数列表，用于上传检查过程中的临时上传参数
        /// </summary>
        /// <param name="ps"></param>
        /// <param name="src_filepath"></param>
        /// <returns></returns>
        public static Dictionary<string, object> CreateFileParams(Dictionary<string, object> ps, string src_filepath)
        {
            //复制到队列文件夹，用于确保上传过程中避免用户正在修改的情况
            string queueDir = FrmUploadQueue.QueueDirectory;
            // Each file gets its own GUID subfolder. Files with the same name do not collide, and
            // the folder can be removed together with its file once the upload succeeds.
            string dir = Path.Combine(queueDir, Guid.NewGuid().ToString());
            
            string newFilePath = Path.Combine(dir, Path.GetFileName(src_filepath));
            FileService.CreateDirectory(dir);
            // Uploading works from this copy, so edits the user makes to the source after queueing
            // do not change what is sent.
            FileService.CopyFile(src_filepath, newFilePath);

            Dictionary<string, object> fps = new Dictionary<string, object>();
            // Stored relative to the queue directory. Example: queue directory Q and copy
            // Q\<guid>\plan.dwg give "<guid>\plan.dwg". UploadRow combines it with QueueDirectory
            // again after a successful upload.
            fps["filepath"] = newFilePath.Substring(queueDir.Length + 1);
            // Caller parameters are copied after filepath, so a "filepath" key in ps replaces the
            // queue-relative path.
            foreach(string sf in ps.Keys)
            {
                fps[sf] = ps[sf];
            }
            return fps;
        }

        /// <summary>
        /// 添加一个待上传文件到队列中
        /// </summary>
        /// <param name="createtime"></param>
        /// <param name="groupname">分类显示</param>
        /// <param name="filepath">文件必须存为在队列文件夹中，避免上传时，文件修改，相对路径等引起错误</param>
        /// <param name="ps">上传必须的参数</param>
        /// <param name="queueMethod"></param>
        public static void AddUploadFile(string groupname, DateTime createtime, string filepath, Dictionary<string, object> ps, QueueMethod queueMethod)
        {
            // Upload entries can carry a QueueMethod that UploadRow sends to _DoQueueMethod
            // instead of the plain upload.
            _AddFileInfo(c_Upload, groupname, createtime, filepath, ps, queueMethod);
        }

        /// <summary>
        /// 添加一个待下载文件到队列中
        /// </summary>
        /// <param name="groupname"></param>
        /// <param name="createtime"></param>
        /// <param name="filepath"></param>
        /// <param name="ps"></param>
        public static void AddDownloadFile(string groupname, DateTime createtime, string filepath, Dictionary<string, object> ps)
        {
            // Download entries never carry a QueueMethod, so they always go through
            // BIMFile.QueueDownload.
            _AddFileInfo(c_Download, groupname, createtime, filepath, ps, null);
        }

        /// <summary>
        /// 新增队列
        /// </summary>
        /// <param name="uploadtype"></param>
        /// <param name="groupname"></param>
        /// <param name="createtime"></param>
        /// <param name="filepath"></param>
        /// <param name="ps"></param>
        /// <param name="queueMethod"></param>
        static void _AddFileInfo(string uploadtype, string groupname, DateTime createtime, string filepath, Dictionary<string, object> ps, QueueMethod queueMethod)
        {
            lock (s_QueueLock)
            {
                // Queueing a file starts a stopped queue again and cancels a pending shutdown
                // choice. Clearing s_StopQueue before SaveFileSet is needed, since that method
                // writes nothing while the queue is stopped.
                s_QuitMsgResult = 0;
                s_StopQueue = false;
                // The size is recorded only if filepath names an existing file; otherwise the size
                // cell stays empty.
                FileInfo fi = new FileInfo(filepath);
                //添加到json队列列表文件中
                DataTable dt = GetFileSet();
                DataRow dr = dt.NewRow();
                dr["uploadtype"] = uploadtype;
                dr["filepath"] = filepath;
                dr["groupname"] = groupname;
                dr["createtime"] = createtime.ToString(c_DateFormat); //Json.NET默认会序列化为日期字段 "/Date(1592535130000)/"，因此使用toString序列化
                dr["state"] = c_UploadWait;
                dr["local_userid"] = WebService.s_UserID;
                dr["local_username"] = WebService.s_UserName;
                // Parameters are kept as JSON text. The worker turns them back into a
                // Dictionary<string, object> before uploading.
                dr["params"] = JsonUtil.SerializeObject(ps);
                dr["local_projectid"] = WebService.s_Proj_id;
                dr["retry"] = 0; //文件入队列时，一定为0
                if (fi.Exists)
                {
                    dr["size"] = fi.Length;
                }
                if(queueMethod != null)
                {
                    // Only rows with a QueueMethod have text in this column; UploadRow treats
                    // empty text as "use the default upload".
                    dr["queueMethod"] = JsonUtil.SerializeObject(queueMethod);
                }

                // The row is added, saved and shown at once. The timer's next DoUpdate picks it
                // up; nothing is started from here.
                dt.Rows.Add(dr);
                SaveFileSet();
                DoUpdate_CanRefreshList();
            }
        }

        /// <summary>
        /// 获取文件缓存保存路径
        /// </summary>
        public static string QueueFilePath => GetQueueFilePath(WebService.s_Orguid, WebService.s_UserID);

        /// <summary>
        /// 获取文件缓存保存路径
        /// </summary>
        /// <param name="orguid"></param>
        /// <param name="userid"></param>
        /// <returns></returns>
        public static string GetQueueFilePath(string orguid, string userid)
        {
            // Each account has one queue file, files.json, stored next to that account's queued
            // file folders.
            return Path.Combine(GetQueueDirectory(orguid, userid), "files.json");
        }

        /// <summary>
        /// 获取待上传文件的缓存文件夹
        /// </summary>
        public static string QueueDirectory => GetQueueDirectory(WebService.s_Orguid, WebService.s_UserID);

        /// <summary>
        /// 获取待上传文件的缓存文件夹
        /// </summary>
        /// <param name="orguid"></param>
        /// <param name="userid"></param>
        /// <returns></returns>
        public static string GetQueueDirectory(string orguid, string userid)
        {
            // Builds BIMHelper.DesignDirectory\queue\<orguid>\<userid> and creates each level if
            // needed. Every read of QueueDirectory or QueueFilePath runs these directory calls.
            string path = Path.Combine(BIMHelper.DesignDirectory, "queue");
            FileService.CreateDirectory(path);
            path = Path.Combine(path, orguid);
            FileService.CreateDirectory(path);
            path = Path.Combine(path, userid);
            FileService.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// 文件保存到文件列表中
        /// </summary>
        public static void SaveFileSet()
        {
            lock (s_QueueLock)
            {
                // While the queue is stopped nothing is written, and changes stay only in memory;
                // StopQueue(2) saves before setting the flag for that reason.
                if(s_StopQueue)
                {
                    return;
                }
                DataTable dt = GetFileSet();
                string sPath = QueueFilePath;
                // The whole table is written each time, not only the changed rows.
                DoSave(sPath, JsonUtil.SerializeObject(dt));
            }
        }

        /// <summary>
        /// 文件保存到文件列表中
        /// </summary>
        public static void SaveFileSet(string orguid, string userid)
        {
            // Used by workers so that a result finishing after the user switched login is still
            // written to the file of the account the row belongs to.
            lock (s_QueueLock)
            {
                if (s_StopQueue)
                {
                    return;
                }
                DataTable dt = GetFileSet(orguid, userid);
                string sPath = GetQueueFilePath(orguid, userid);
                DoSave(sPath, JsonUtil.SerializeObject(dt));
            }
        }

        /// <summary>
        /// 刷新队列进度并启动上传（确保队列只能由3个线程接入，否则可能出现多个线程反复的情况下，文件同时写队列文件）
        /// </summary>
        private static void DoUpdate()
        {
            // A new batch starts only once every worker of the previous batch has finished.
            // Workers change this count under the lock; it is read here before the lock is taken.
            if (s_WorkerCount != 0)
            {
                //仍有文件在处理中
                return;
            }
            DataTable dt = null;
            DataRow[] rows_ok = null;
            DataRow[] rows_f=null;
            DataRow[] rows_t=null;
            DataRow[] rows_err = null;
            DataRow[] rows_wait = null;
            // The arrays are snapshots taken under the lock. The DataRows in them are still the
            // live rows that workers update.
            lock (s_QueueLock)
            {
                dt = GetFileSet();
                rows_ok = dt.Select("state = '" + c_Uploaded + "'");
                rows_f = dt.Select("uploadtype = '" + c_Upload + "' and state='" + c_Uploading + "'");
                rows_t = dt.Select("uploadtype = '" + c_Download + "' and state='" + c_Downloading + "'");
                rows_err = dt.Select("state = '" + c_UploadError + "'");
                rows_wait = dt.Select("state = '" + c_UploadWait + "'");
            }

            // These are UI controls. The timer that calls this method is a Windows Forms timer, so
            // it runs on the UI thread.
            BIMDesignPanel bimForm = BIMDesignPanel.Instance;

            Panel panel2 = bimForm.GetQueuePanel2();
            LinkLabel lbl2 = bimForm.GetQueueLabel2();
            ProgressBar prog = bimForm.GetQueueProgress();

            //完成的数量 =成功 + 错误（强制停止的也需要算入进去）
            int ifinishcnt = rows_ok.Length + rows_err.Length;
            //等待完成的数量=总数 - 已完成数
            int iwaitcnt = rows_f.Length + rows_t.Length + rows_wait.Length;

            //队列已全部处理完成
            if (ifinishcnt == dt.Rows.Count)
            {
                s_StopQueue = true;
                // An empty table resets the bar to 0 and clears the label; otherwise the bar shows
                // 100 with a completion label.
                if(dt.Rows.Count == 0)
                {
                    if (prog.Value != 0)
                    {
                        prog.Value = 0;
                        lbl2.Text = "";
                    }
                }
                else
                {
                    if (prog.Value != 100)
                    {
                        //进度完成
                        prog.Value = 100;
                        lbl2.Text = "上传完成";
                    }
                }
                //2秒后取消进度条显示，并检查是否需要关机
                if (panel2.Visible)
                {
                    // The panel is hidden two seconds later. If the quit choice is 1, which the
                    // field's own comment gives as forced shutdown, Windows is shut down then, and
                    // a failure to do so is only logged.
                    CadApp.SetTimeout(2000, () =>
                    {
                        panel2.Hide();
                        if (s_QuitMsgResult == 1)
                        {
                            try
                            {
                                BIMHelper.WindowsShutdown();
                            }
                            catch (Exception ex)
                            {
                                Log.Write(ex);
                            }
                        }
                    });
                }
                return;
            }

            //显示文件进度条
            int ipro = Math.Max(1, (int)((float)ifinishcnt / dt.Rows.Count * 100.0f));
            if (prog.Value != ipro)
            {
                prog.Value = ipro;
            }
            // The label counts rows that are in flight and rows that are waiting. With none left,
            // the panel is hidden.
            if (iwaitcnt > 0)
            {
                lbl2.Text = iwaitcnt.ToString() + "个文件正在上传中...";
                if (!panel2.Visible)
                {
                    panel2.Show();
                }
            }
            else
            {
                if (panel2.Visible)
                {
                    panel2.Hide();
                }
            }

            //上传下一个文件【行会随列表改变】
            List<DataRow> rws = GetFileListWhichCanUpload(rows_wait, rows_err);
            // At most three rows start per call, limited both by the loop index and by the worker
            // count. Rows beyond the first three wait for a later tick after this whole batch has
            // ended.
            for (int rowi = 0; rowi < rws.Count && rowi < c_MaxWorkCount && s_WorkerCount < c_MaxWorkCount; rowi++)
            {
                s_WorkerCount++;
                UploadRow(rws[rowi]);
            }
        }

        /// <summary>
        /// 删除队列中的文件及其所在的队列子文件夹
        /// </summary>
        /// <param name="filepath"></param>
        private static void SetRowError(string filepath)
        {
            // Deletes the file, then its folder, but only when that folder lies strictly inside
            // the current queue directory. Returns quietly when the path is empty or the file is
            // missing.
            if (string.IsNullOrEmpty(filepath) || !File.Exists(filepath))
            {
                return;
            }

            FileService.DeleteFile(filepath);
            string qdir = FrmUploadQueue.QueueDirectory;
            string diridr = Path.GetDirectoryName(filepath);
            // Example: queue directory Q and file Q\<guid>\plan.dwg remove Q\<guid>. A file
            // directly in Q leaves Q in place, because the lengths are equal.
            if (diridr.Length > qdir.Length && diridr.StartsWith(qdir, StringComparison.OrdinalIgnoreCase))
            {
                FileService.DeleteDirectory(diridr);
            }
        }

        /// <summary>
        /// 上传当前行对应的文件
        /// </summary>
        /// <param name="dr"></param>
        private static void UploadRow(DataRow dr)
        {
            // The state is changed under the lock before the work is queued, so the next tick's
            // Select no longer sees the row as waiting and cannot start it twice.
            lock (s_QueueLock)
            {
                if (dr["uploadtype"].ToString() == c_Upload)
                {
                    dr["state"] = c_Uploading; //与isuploading标识是不同的两个OA相关内容，此处将会有一个后台线程访问
                }
                else if (dr["uploadtype"].ToString() == c_Download)
                {
                    dr["state"] = c_Downloading; //与isuploading标识是不同的两个OA相关内容，此处将会有一个后台线程访问
                }
            }

            //在后台线程上传
            CadApp.QueueUserWorkItem(dr, delegate (object state) 
            {
                bool r = false;
                string error = null;
                // The account is captured when the work starts, so the result is saved to the
                // row's own account even if the user logs out or switches during the transfer.
                string n_orguid = WebService.s_Orguid;
                string n_userid = WebService.s_UserID;
                DataRow drup = state as DataRow;
                string dtup = drup["uploadtype"].ToString();
                string spup = drup["params"].ToString();
                string fpup = drup["filepath"].ToString();
                string tpup = drup["local_projectid"].ToString();
                string nameup = Path.GetFileName(fpup);
                string sup = drup["queueMethod"].ToString();
                //发送者接口处理
                QueueMethod queueMethod = null;
                if (!string.IsNullOrEmpty(sup))
                {
                    queueMethod = JsonUtil.DeserializeObject<QueueMethod>(sup);
                }
                // An empty retry value counts as 0 attempts.
                int fileretry = drup["retry"].ToString().Length == 0 ? 0 : Convert.ToInt32(drup["retry"]);
                Dictionary<string, object> ps2 = JsonUtil.DeserializeObject<Dictionary<string, object>>(spup);
                try
                {
                    DateTime t1 = DateTime.Now;
                    BIMFile bimFile = new BIMFile(null);
                    // Server calls on this thread use the project the row was queued under. The
                    // finally block below clears it again.
                    WebService.SetThreadProjectID(tpup);
                    if (dtup == c_Upload)
                    {
                        //这里要区分接口
                        if(queueMethod != null)
                        {
                            r = _DoQueueMethod(bimFile, queueMethod, ps2);
                        }
                        else
                        {
                            r = bimFile.QueueUpload(ps2);
                        }
                        //上传成功后删除队列中的临时文件
                        if (r)
                        {
                            // After a successful upload the queued copy and its GUID folder are
                            // removed, using the relative filepath stored in the parameters.
                            string diridr = Path.Combine(QueueDirectory, FileService.GetString(ps2, "filepath"));
                            SetRowError(diridr);
                        }
                    }
                    else if (dtup == c_Download)
                    {
                        r = bimFile.QueueDownload(ps2);
                        if (r)
                        {
                            // After a download the row's size comes from the file at the path that
                            // GetDownloadPath chooses. A null path makes File.Exists false, and
                            // the size is left as it was.
                            string downloadpath = GetDownloadPath(ps2);
                            if (File.Exists(downloadpath))
                            {
                                lock (s_QueueLock)
                                {
                                    drup["size"] = new FileInfo(downloadpath).Length;
                                }
                            }
                        }
                    }
                    // The attempt counter goes up on success and on failure. Success records the
                    // duration as text, for example "12.35秒"; failure keeps BIMFile's ErrorString
                    // for the error column.
                    lock (s_QueueLock)
                    {
                        string t2 = DateTime.Now.ToString(c_DateFormat);
                        if (r)
                        {
                            drup["retry"] = fileretry + 1;
                            drup["uploadtime"] = t2;
                            drup["secondscost"] = (DateTime.Now - t1).TotalSeconds.ToString("F2") + "秒";
                            
                        }
                        else
                        {
                            drup["retry"] = fileretry + 1;
                            drup["uploadtime"] = t2;
                            error = bimFile.ErrorString;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception skips the retry and time updates for this attempt. Its message
                    // becomes the row's error.
                    Log.Write(ex);
                    error = ex.Message;
                }
                finally
                {
                    try
                    {
                        lock (s_QueueLock)
                        {
                            // Success clears the error fields and marks the row uploaded. Failure
                            // marks upload and download rows as failed; the waiting value set
                            // first remains only for rows of any other type.
                            if (r)
                            {
                                drup["error"] = string.Empty;
                                drup["errorcode"] = string.Empty;
                                drup["state"] = c_Uploaded;
                            }
                            else
                            {
                                drup["error"] = error;
                                drup["state"] = c_UploadWait;
                                if(drup["uploadtype"].ToString() == c_Upload)
                                {
                                    drup["state"] = c_UploadError;
                                }
                                else if(drup["uploadtype"].ToString() == c_Download)
                                {
                                    drup["state"] = c_UploadError;
                                }
                            }
                        }

                        // SaveFileSet takes the lock itself and writes nothing while the queue is
                        // stopped.
                        SaveFileSet(n_orguid, n_userid); //结果必须保存到它所属账号中
                        // The window shows only the logged-in account's table, so it is refreshed
                        // only if that account is still the one the row belongs to.
                        if (string.Equals(n_orguid, WebService.s_Orguid) && string.Equals(n_userid, WebService.s_UserID))
                        {
                            DoUpdate_CanRefreshList();
                        }
                    }
                    finally
                    {
                        lock (s_QueueLock)
                        {
                            // Decremented in a finally block, so a failing save still frees the
                            // slot. DoUpdate starts nothing new until this count returns to 0.
                            s_WorkerCount--;
                        }
                        WebService.SetThreadProjectID(null);
                    }
                }
            });
        }

        /// <summary>
        /// 从列表文件中，得到可以上传的文件
        /// </summary>
        /// <param name="rowsWait">等待队列</param>
        /// <param name="rowsTryLater">出错重试队列</param>
        /// <returns></returns>
        private static List<DataRow> GetFileListWhichCanUpload(DataRow[] rowsWait, DataRow[] rowsTryLater)
        {
            // Waiting rows come first, in table order, followed by the failed rows that qualify
            // for a retry.
            List<DataRow> rs = new List<DataRow>();
            //等待队列的都可以上传
            rs.AddRange(rowsWait);

            //重试队列则需要 1分钟没有错误，且 错误重试次数不超过3次时，才可重试
            foreach (DataRow row in rowsTryLater)
            {
                string error = row["error"].ToString();
                // A failed row with no error text can be retried at once, whatever its retry
                // count.
                if (error.Length == 0)
                {
                    //没有错误记录，直接添加
                    rs.Add(row);
                    continue;
                }

                DateTime dt = DateTime.Now;
                // If the error text parses as a date within the last 60 seconds, the row waits.
                // Error text that is not a date goes straight on to the retry-count check.
                if (DateTime.TryParse(error, out dt) && (DateTime.Now - dt).TotalSeconds <= 60)
                {
                    //继续等待
                    continue;
                }

                // A missing retry value counts as 1. Example: retry 3 is added again, retry 4 is
                // dropped. DoUpdate reaches this method only while some row is still waiting or in
                // flight.
                int retry = 1;
                if (row["retry"].ToString().Length > 0)
                {
                    retry = Convert.ToInt32(row["retry"]);
                }
                //添加记录
                if (retry <= 3)
                {
                    rs.Add(row);
                }
            }
            return rs;
        }

        /// <summary>
        /// 获取下载路径
        /// </summary>
        /// <param name="ps2"></param>
        /// <returns></returns>
        public static string GetDownloadPath(Dictionary<string, object> ps2)
        {
            // "path" takes precedence over "abkpath". The result is null when neither key is
            // present.
            if (ps2.ContainsKey("path"))
            {
                return FileService.GetString(ps2, "path");
            }
            else if (ps2.ContainsKey("abkpath"))
            {
                return FileService.GetString(ps2, "abkpath");
            }
            return null;
        }

        /// <summary>
        /// 上传队列对话框是否在显示
        /// </summary>
        public static bool IsQueueFormVisible
        {
            get
            {
                // A stopped queue reports the window as not visible, so refreshes are skipped even
                // while the window is open.
                if(s_StopQueue)
                {
                    return false;
                }
                return s_FrmQueue != null && !s_FrmQueue.IsDisposed && s_FrmQueue.Visible;
            }
        }

        /// <summary>
        /// 刷新文件列表中的文件
        /// </summary>
        private static void DoUpdate_CanRefreshList()
        {
            // Nothing is refreshed while the queue is stopped.
            if (s_StopQueue)
            {
                return;
            }
            //刷新上传队列信息
            if (IsQueueFormVisible && s_FrmQueue != null)
            {
                // BeginInvoke posts the refresh to the window's UI thread, so workers can call
                // this. Visibility is checked again inside, because the window may close before
                // the posted delegate runs.
                s_FrmQueue.BeginInvoke(new MethodInvoker(
                    delegate {
                        if (IsQueueFormVisible)
                        {
                            s_FrmQueue.DoShowListInfo();
                            s_FrmQueue.gridView.BeginUpdate();
                            // Rows are changed in place, so the grid has to be told to read the
                            // data source again before it shows new states.
                            s_FrmQueue.gridControl.RefreshDataSource();
                            s_FrmQueue.gridView.EndUpdate();
                        }
                    }));
            }
        }

        /// <summary>
        /// 定时器
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void s_Timer_Tick(object sender, EventArgs e)
        {
            // Runs on the UI thread every 3 seconds. It does nothing while the queue is stopped or
            // no user is logged in. DoUpdate takes s_QueueLock again, which is allowed because the
            // same thread already holds it.
            lock (s_QueueLock)
            {
                if (s_StopQueue || string.IsNullOrEmpty(WebService.s_UserID))
                {
                    //已停用
                    return;
                }
                //检查是否有上传文件
                DoUpdate();
            }
        }

        /// <summary>
        /// 检查json文件是否包含有已过3天的文件，这些文件将自动被删除
        /// 检查文件列表集合，是否有超过保留时间的数据
        /// </summary>
        static void DoCheckFileSetTimeout()
        {
            lock (s_QueueLock)
            {
                // Counts the removed rows so the table is saved and the window refreshed only when
                // something changed.
                int n = 0;
                DataTable dt = GetFileSet();
                // Only uploaded rows are checked; waiting and failed rows are never aged out here.
                DataRow[] rows = dt.Select("state='" + c_Uploaded + "'");
                foreach (DataRow drow in rows)
                {
                    string sdtm = drow["uploadtime"].ToString();
                    if (sdtm.Length > 0)
                    {
                        DateTime dtm = DateTime.Now;
                        // An uploaded row whose upload time is more than 3 days ago is removed
                        // through DeleteQueueFile. Upload time text that does not parse as a date
                        // leaves the row in place.
                        if (DateTime.TryParse(sdtm, out dtm) && (DateTime.Now-dtm).TotalDays > 3)
                        {
                            if (DeleteQueueFile(drow))
                            {
                                n++;
                            }
                        }
                    }
                    else
                    {
                        //没有处理时间的记录直接删除
                        n++;
                        // A row with no upload time is removed directly, without touching any
                        // queued file. Removing rows inside the loop works because the loop runs
                        // over the array from Select, not over the Rows collection.
                        drow.Table.Rows.Remove(drow);
                    }
                }
                // n also counts the rows removed without DeleteQueueFile, so those removals are
                // saved too.
                if (n > 0)
                {
                    SaveFileSet();
                    DoUpdate_CanRefreshList();
                }
            }
        }

        /// <summary>
        /// 开启队列文件自动上传
        /// </summary>
        public static void StartQueue()
        {
            lock (s_QueueLock)
            {
                // Starting clears the stop flag and any pending shutdown choice.
                s_QuitMsgResult = 0;
                s_StopQueue = false;
                //增加定时器
                if(s_Timer == null)
                {
                    // The timer is created once, 3 seconds later, and only if a user is logged in
                    // at that moment. The old files are cleaned first. If no one is logged in,
                    // s_Timer stays null, and a later StartQueue call schedules another attempt.
                    CadApp.SetTimeout(3000, delegate
                    {
                        if (string.IsNullOrEmpty(WebService.s_UserID))
                        {
                            //尚未登录时不执行
                            return;
                        }
                        //过3天的文件将自动删除
                        DoCheckFileSetTimeout();

                        s_Timer = new System.Windows.Forms.Timer();
                        // Ticks every 3000 ms; s_Timer_Tick decides on each tick whether any work
                        // is done.
                        s_Timer.Interval = 3000;
                        s_Timer.Tick += s_Timer_Tick;
                        s_Timer.Start();
                    });
                }
            }
        }
        /// <summary>
        /// 停止队列
        /// </summary>
        /// <param name="stopFlag"></param>
        public static void StopQueue(int stopFlag)
        {
            lock (s_QueueLock)
            {
                // Only stopFlag 2 saves first. The save must come before the flag is set, because
                // SaveFileSet returns early once the queue is stopped. Workers still running
                // finish, but their saves are then skipped.
                if (stopFlag == 2)
                {
                    SaveFileSet();
                }
                s_StopQueue = true;
            }
        }
        /// <summary>
        /// 删除队列文件及文件夹
        /// </summary>
        /// <param name="dr"></param>
        internal static bool DeleteQueueFile(DataRow dr)
        {
            try
            {
                // The queued file and its folder are deleted only for rows whose handoveruserid
                // equals the fixed text compared here. Other rows lose only their table row.
                string st = dr["handoveruserid"].ToString();
                if(st == "2019-12-23 17:01")
                {
                    //输出参数json文件
                    string sp = dr["params"].ToString();
                    
                    //参数
                    Dictionary<string, object> ps = JsonUtil.DeserializeObject<Dictionary<string, object>>(sp);
                    //在队列文件夹中的文件
                    string qfile = Path.Combine(FrmUploadQueue.QueueDirectory, FileService.GetString(ps, "filepath"));
                    //删除队列文件及文件夹
                    SetRowError(qfile);
                }
                //删除记录
                dr.Table.Rows.Remove(dr);
                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                // On failure the error is logged, the row is kept, and the caller does not count
                // it as removed.
                return false;
            }
        }
        /// <summary>
        /// 清除按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void linkDelAll_Click(object sender, EventArgs e)
        {
            lock (s_QueueLock)
            {
                DataTable dt = GetFileSet();
                // Removes every row whose state is anything other than uploading, so waiting,
                // failed, uploaded and downloading rows all go. Rows that a worker is uploading
                // are kept.
                DataRow[] rows = dt.Select("state <> '" + c_Uploading + "'");
                foreach (DataRow dr in rows)
                {
                    DeleteQueueFile(dr);
                }
                //保存文件
                SaveFileSet();
                DoUpdate_CanRefreshList();
            }
        }
        /// <summary>
        /// 按接口方法处理队列中的文件
        /// </summary>
        /// <param name="bimFile"></param>
        /// <param name="queueMethod"></param>
        /// <param name="upload_ps"></param>
        /// <returns></returns>
        static bool _DoQueueMethod(BIMFile bimFile, QueueMethod queueMethod, Dictionary<string, object> upload_ps)
        {
            // The method name is compared without regard to case. Every other name falls back to
            // the plain queued upload.
            if (queueMethod.method.Equals("SaveEPDwg", StringComparison.OrdinalIgnoreCase))
            {
                return _DoSaveEPDwg(bimFile, queueMethod, upload_ps);
            }
            else
            {
                //其它方法暂时使用默认上传
                return bimFile.QueueUpload(upload_ps);
            }
        }

        /// <summary>
        /// 存档最终文件，晒蓝图
        /// </summary>
        /// <param name="bimFile"></param>
        /// <param name="queueMethod"></param>
        /// <param name="upload_ps"></param>
        /// <returns></returns>
        static bool _DoSaveEPDwg(BIMFile bimFile, QueueMethod queueMethod, Dictionary<string, object> upload_ps)
        {
            // Without QueueDWGPath nothing is sent and true is returned, so UploadRow marks the
            // row uploaded.
            if (!queueMethod.ps.ContainsKey("QueueDWGPath"))
            {
                return true;
            }
            bool uploadok = false;
            string errorMsg = null;
            //接口参数
            string dwgFilePath = queueMethod.ps["QueueDWGPath"];            //队列中待上传的文件路径
            string ptfullpath = queueMethod.ps["PTPath"];                   //图框路径
            string ptfilename = queueMethod.ps["PTFileName"];               //图框文件名
            string replaceFrom = queueMethod.ps["replaceFrom"];             //要替换的引用路径
            string fileFullPath = queueMethod.ps["CurrentDWGPath"];         //文件路径
            string handoverFilesID = queueMethod.ps["HandoverFilesID"];
            string tendering_id = queueMethod.ps["tendering_id"];           //标段ID
            string tagname = queueMethod.ps["tagname"];
            string tagcode = queueMethod.ps["tagcode"];
            string projId = queueMethod.ps["proj_id"];
            string abktitle = queueMethod.ps["abktitle"];
            string fileDesc = queueMethod.ps["filedesc"];                   //文件描述
            // The id of the file to overwrite comes from the upload parameters, not from the
            // method's parameters. It is passed by ref, so the upload call can change it.
            string overwriteAffixid = upload_ps["affix_id"].ToString();     //要替换的文件ID
            int affixid = Convert.ToInt32(queueMethod.ps["affix_id"]);      //原始文件ID
            int filetype = Convert.ToInt32(queueMethod.ps["filetype"]);
            int stageIndex = Convert.ToInt32(queueMethod.ps["StageIndex"]);

            bool changexref = false;
            int version;
            //文件摘要信息
            string fileAbstract = null;
            // s_ObjectLock lets only one of the up to three workers rewrite reference paths at a
            // time. changexref records whether references were changed, which later decides the
            // second upload.
            lock (s_ObjectLock)
            {
                //替换引用的文件路径
                changexref = CadUtility.UpdateXrefReferencePaths(dwgFilePath, ptfullpath, ptfilename, replaceFrom, null, true);
            }
            // The version number is fetched for the original file id and used for the upload and
            // the version mark.
            version = DataUtility.GetFileVersionNo(affixid);

            //最终文件的摘要信息
            fileAbstract = FileService.ComputeFileAbstract(dwgFilePath);

            //上传文件
            BIMFile bf = new BIMFile("queue");
            // The upload must finish in this call, because its result decides the steps below and
            // the row's final state.
            bf.BackgroundUpload = false; //必须同步提交
            //指定文件id，则替换文件
            bf.OverriteAffixid = overwriteAffixid;
            //强制全部上传结果图
            try
            {
                // FullUploadDwg is reset in the finally block, even if the upload throws.
                bf.FullUploadDwg = true;
                uploadok = bf.UploadCadProjectFile(null, projId, dwgFilePath, handoverFilesID, version, ref overwriteAffixid, ref errorMsg);
            }
            finally
            {
                //上传完成后
                bf.FullUploadDwg = false;
            }

            //结果图相关的附件（保存.bak） 
            if (uploadok)
            {
                // A .bak copy is made next to the working file path before the database updates.
                FileService.CopyToAbk(dwgFilePath, $"{fileFullPath}.bak");
                //存档和蓝图就以附件的方式添加到主文件中
                DataUtility.UpdateEndProductCategory(affixid, tendering_id, ref errorMsg);
                DataUtility.SetFileIsEPVersion(affixid, version, tendering_id);  
                //数据库中的最新摘要信息
                ParameterBuilder ppp = new ParameterBuilder();
                ppp.AddParameter("affixid", affixid);
                ppp.AddParameter("fileabstract", fileAbstract);
                DataUtility.UpdateFileInfo(ppp);
                //graydwg
                if (changexref)
                {
                    int graycode = 0;
                    string mess = null;
                    bool forcegray = false;
                    string searchvalue = DataUtility.GetPropertyInfo(affixid, ref errorMsg);
                    uploadok = bf.UploadLatestDwgFile(projId, affixid, handoverFilesID, fileFullPath, abktitle, tagname, tagcode, searchvalue, null, forcegray, out mess, out graycode);
                }
                //描述
                DataUtility.UpdateFileDesc(affixid, fileDesc);
            }
            // Only after full success is the folder containing the queued drawing deleted and the
            // design tree refreshed; a failure in either step is only logged.
            if(uploadok)
            {
                //删除文件
                try
                {
                    string queueDir = Path.GetDirectoryName(dwgFilePath);
                    FileService.DeleteDirectory(queueDir);
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                }
                try
                {
                    //显示在“设计文件”的目录树列表中
                    BIMDesignPanel.Instance.BeginInvoke(new MethodInvoker(
                        delegate
                        {
                            BIMDesignPanel.Instance.ReflashNode(fileFullPath);
                        }));
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                }
            }
            return uploadok;
        }

        /// <summary>
        /// 选择并清理队列中的图纸
        /// </summary>
        void linkDelByTypeproj_Click(object sender, EventArgs e)
        {
            lock (s_QueueLock)
            {
                DataTable dt = GetFileSet();
                // Rows whose handoveruserid differs from the fixed text are offered for selection
                // in FrmDeleteQueue.
                DataRow[] rows = dt.Select("handoveruserid <> '2019-12-23 17:01'");
                if (rows.Length > 0)
                {
                    // The dialog is modal and opens while s_QueueLock is held. Workers that finish
                    // in the meantime wait on the lock until the dialog closes.
                    using (FrmDeleteQueue fr = new FrmDeleteQueue())
                    {
                        fr.LoadData(rows);
                        if (fr.ShowDialog() == DialogResult.OK)
                        {
                            //更新界面
                            DoUpdate_CanRefreshList();
                        }
                    }
                }
                else
                {
                    // Shown when no row qualifies for selective cleanup.
                    BIMHelper.ShowMessage("无需清理任何图纸");
                }
            }
        }

        private void filename_Click(object sender, EventArgs e)
        {
            // The hyperlink click uses the focused row, which is the row whose link was clicked.
            DataRow currRow = gridView.GetDataRow(gridView.FocusedRowHandle);
            if (currRow != null) 
            { 
                lock (s_QueueLock)
                {
                    //检查文件状态是否失败
                    if (currRow["state"].ToString() == c_UploadError)
                    {
                        if (currRow["uploadtype"].ToString() == c_Upload || currRow["uploadtype"].ToString() == c_Download)
                        {
                            currRow["state"] = c_UploadWait;
                            currRow["error"] = string.Empty;
                            currRow["errorcode"] = string.Empty;
                            // An empty retry value makes UploadRow count from 0 again. Clearing
                            // s_StopQueue lets the next timer tick pick the row up. The change is
                            // only in memory until the next SaveFileSet.
                            currRow["retry"] = string.Empty;
                            s_StopQueue = false;
                        }
                    }
                }
            } 
        }

        #region 窗体设计器生成的代码

        /// <summary>
        /// Container for designer components; Dispose releases it together with the form.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel panel1;
        /// <summary>
        /// Host panel that InitGridData fills with the grid created in code.
        /// </summary>
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label labelInfo;
        private System.Windows.Forms.LinkLabel linkDelAll;
        private System.Windows.Forms.LinkLabel linkDelByTypeproj;

        /// <summary>
        /// Releases the designer components. The static queue data is not touched, and the shared
        /// table lives on after the window is gone.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a 22-pixel status strip docked at the bottom, holding the summary label and the
        /// two cleanup links wired to their click handlers. panel2 fills the rest of the form and
        /// receives the grid.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmUploadQueue));
            this.panel1 = new System.Windows.Forms.Panel();
            this.linkDelByTypeproj = new System.Windows.Forms.LinkLabel();
            this.linkDelAll = new System.Windows.Forms.LinkLabel();
            this.labelInfo = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.linkDelByTypeproj);
            this.panel1.Controls.Add(this.linkDelAll);
            this.panel1.Controls.Add(this.labelInfo);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 549);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(894, 22);
            this.panel1.TabIndex = 0;
            // 
            // linkDelByTypeproj
            // 
            this.linkDelByTypeproj.AutoSize = true;
            this.linkDelByTypeproj.Cursor = System.Windows.Forms.Cursors.Hand;
            this.linkDelByTypeproj.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;
            this.linkDelByTypeproj.LinkColor = System.Drawing.Color.Black;
            this.linkDelByTypeproj.Location = new System.Drawing.Point(775, 5);
            this.linkDelByTypeproj.Name = "linkDelByTypeproj";
            this.linkDelByTypeproj.Size = new System.Drawing.Size(113, 12);
            this.linkDelByTypeproj.TabIndex = 2;
            this.linkDelByTypeproj.TabStop = true;
            this.linkDelByTypeproj.Text = "选择清理队列图纸";
            this.linkDelByTypeproj.Click += new System.EventHandler(this.linkDelByTypeproj_Click);
            // 
            // linkDelAll
            // 
            this.linkDelAll.AutoSize = true;
            this.linkDelAll.Cursor = System.Windows.Forms.Cursors.Hand;
            this.linkDelAll.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;
            this.linkDelAll.Location = new System.Drawing.Point(659, 5);
            this.linkDelAll.Name = "linkDelAll";
            this.linkDelAll.Size = new System.Drawing.Size(101, 12);
            this.linkDelAll.TabIndex = 1;
            this.linkDelAll.TabStop = true;
            this.linkDelAll.Text = "清除上传队列";
            this.linkDelAll.Click += new System.EventHandler(this.linkDelAll_Click);
            // 
            // labelInfo
            // 
            this.labelInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelInfo.Location = new System.Drawing.Point(0, 0);
            this.labelInfo.Name = "labelInfo";
            this.labelInfo.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
            this.labelInfo.Size = new System.Drawing.Size(894, 22);
            this.labelInfo.TabIndex = 0;
            this.labelInfo.Text = "队列状态信息";
            this.labelInfo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panel2
            // 
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(894, 549);
            this.panel2.TabIndex = 1;
            // 
            // FrmUploadQueue
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(894, 571);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FrmUploadQueue";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "上传队列";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
