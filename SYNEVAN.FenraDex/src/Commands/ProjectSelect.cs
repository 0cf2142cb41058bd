/*
 * Selects the current project and points the design and project panels at it. Run asks the user to
 * pick a project row, and ShowLastProject reopens the one saved in settings; both end in
 * ShowProject. ShowProject stores the project identity in the instance fields, in WebService
 * statics and in per-organisation settings, and rebuilds the panel's PrjInitInfo. It then
 * reconciles the local project directory with the server-side name before raising
 * AfterSeletedProject. InitPrj checks that directory and starts a ProjectInit when it is missing,
 * and a lock-guarded static DataSet caches the project list until ClearCache drops it.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using DevExpress.XtraEditors.Controls;
using System.Data;
using SYNEVAN.FenraDex;
using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.Forms;
namespace SYNEVAN.FenraDex.Commands {
    public class ProjectSelect : BaseCommand {
        /// <summary>
        /// Identity of the project last passed to ShowProject; Run fills them from the chosen row
        /// first, and ShowProject may replace the name after a directory move.
        /// </summary>
        private string m_prjGuid;
        private string m_prjName;
        private string m_prjCode;
        /// <summary>
        /// Project list cached by GetProjects; it is read and reset only while holding s_lock, so
        /// concurrent callers load it at most once between ClearCache calls.
        /// </summary>
        internal static DataSet s_projects = null;
        internal static object s_lock = new object();
        /// <summary>
        /// Raised at the end of ShowProject only when autoLoad is true and every earlier step
        /// succeeded; handlers run synchronously between the two log writes around it.
        /// </summary>
        public static event EventHandler AfterSeletedProject;

        public override void Run(object sender) {
            // When BIMHelper.IsParsell is true the command does nothing, the same guard
            // ShowProject and ShowLastProject use.
            if (BIMHelper.IsParsell) return;
            #region 获取命令的名称-用于日志

            string cmdName = null;

            // A disabled menu item, button or editor button ends the command before any project
            // dialog opens; other sender types pass through with cmdName left null.
            if (sender is ToolStripItem) {
                ToolStripItem typeCmd = sender as ToolStripItem;    //ToolStripItem是基类
                if (typeCmd.Enabled == false) return;
                cmdName = typeCmd.Text;
            }
            else if (sender is Button) {
                Button typeCmd = sender as Button;
                if (typeCmd.Enabled == false) return;
                cmdName = typeCmd.Text;
            }
            else if (sender is EditorButton) {
                EditorButton typeCmd = sender as EditorButton;
                if (typeCmd.Enabled == false) return;
                cmdName = typeCmd.Caption;
            }

            #endregion

            try {
                // A null row leaves the fields and the shown project untouched.
                DataRow prj = BIMHelper.SelectProject(BIMProjectPanel.Instance.Name);
                if (prj != null) {
                    m_prjGuid = prj[SYS.Project.Name_GUID].ToString();
                    m_prjName = prj[SYS.Project.Name_PrjName].ToString();
                    // The code column may be absent from the result table; a null code makes
                    // ShowProject look it up with DataUtility.GetProjectCode.
                    m_prjCode = (prj.Table.Columns.Contains(SYS.Project.Name_CODE)) ? prj[SYS.Project.Name_CODE].ToString() : null;
                    ShowProject(m_prjGuid, m_prjName, m_prjCode);
                }
            }
            catch (System.Exception ex) {
                Log.Write(ex);
                BIMHelper.ShowMessage("产生异常：" + ex.Message);
            }
        }
        /// <summary>
        /// 显示制定工程
        /// </summary>
        internal void ShowProject(string prjGuid, string prjName, string prjCode) {
            // Passes autoLoad as true, so AfterSeletedProject subscribers are notified once
            // loading succeeds.
            ShowProject(prjGuid, prjName, prjCode, true);
        }
        internal void ShowProject(string prjGuid, string prjName, string prjCode, bool autoLoad) {
            if (BIMHelper.IsParsell) return;
            try {
                Log.Write2("开始 ShowProject");
                // A disposed panel aborts before any state changes; a null panel does not, so the
                // guid, settings and WebService project id below are still recorded.
                if (BIMProjectPanel.Instance != null && BIMProjectPanel.Instance.IsDisposed) {
                    return;
                }
                // Callers may pass an empty code, for example when the selected table lacks the
                // code column; it is then fetched by guid.
                if (string.IsNullOrEmpty(prjCode)) {
                    prjCode = DataUtility.GetProjectCode(prjGuid);
                }
                m_prjGuid = prjGuid;
                m_prjName = prjName;
                m_prjCode = prjCode;

                // The project id and the last-project settings are written before the panel null
                // check, so a later ShowLastProject can reopen this project even when the panels
                // are not built yet.
                WebService.s_Proj_id = prjGuid;
                ProjectSelect.SaveLastShowPrjectInfo(prjGuid, prjName, prjCode);

                Log.Write2("检查完成 UpdateAppearanceProperties");

                if (BIMProjectPanel.Instance == null) return;
                if (string.IsNullOrEmpty(m_prjGuid)) return;

                Log.Write2("判断是否要修改目录");

                BIMDesignPanel.Instance.PrjName.Text = m_prjName;
                // Switching projects resets the panel's xref counter and replaces PrjInitInfo,
                // whose Directory is the base folder used by InitPrj and by the move below.
                BIMProjectPanel.Instance._new_xref_count = 0;

                BIMProjectPanel.Instance.PrjInitInfo = new PrjInitInfo(m_prjGuid);
                BIMProjectPanel.Instance.PrjInitInfo.PrjName = m_prjName;
                BIMProjectPanel.Instance.PrjInitInfo.PrjCode = m_prjCode;

                WebService.s_Proj_author = DataUtility.GetProjectAuthor(m_prjGuid);



                Log.Write2("开始 40");

                if (string.IsNullOrEmpty(m_prjGuid)) return;

                Log.Write2("开始 50");

                // The server's current name decides the branch: null skips directory handling and
                // goes straight to the event, equal names ignoring case only verify the directory,
                // and a different name triggers the move handling.
                string updatedPrjName = DataUtility.GetProjectName(prjGuid);
                if (updatedPrjName != null) {
                    Log.Write2("开始 70");

                    if (prjName.Equals(updatedPrjName, System.StringComparison.OrdinalIgnoreCase)) {
                        Log.Write2("开始 80");
                        // False means the directory is missing or initialisation was cancelled, so
                        // the event is not raised.
                        if (!InitPrj(m_prjName)) {
                            return;
                        }
                        Log.Write2("开始 90");
                    }
                    else {
                        // Both names pass through GetPrjNameForDirectory and are combined with
                        // PrjInitInfo.Directory; with names A and B that gives
                        // Directory\dirname(A) and Directory\dirname(B).
                        string oldPrj = BIMHelper.GetPrjNameForDirectory(m_prjName);
                        string newPrj = BIMHelper.GetPrjNameForDirectory(updatedPrjName);
                        string oldDir = System.IO.Path.Combine(BIMProjectPanel.Instance.PrjInitInfo.Directory, oldPrj);
                        string newDir = System.IO.Path.Combine(BIMProjectPanel.Instance.PrjInitInfo.Directory, newPrj);
                        //相当于重命名工程目录
                        if (System.IO.Directory.Exists(oldDir) && !System.IO.Directory.Exists(newDir)) {
                            try {
                                System.IO.DirectoryInfo dir = new System.IO.DirectoryInfo(oldDir);
                                dir.MoveTo(newDir);
                            }
                            catch (Exception ex) {
                                Log.Write(ex);
                                return;
                            }
                            // After a successful move, each place that holds the name switches to
                            // the server name, so later directory lookups use the moved folder.
                            m_prjName = updatedPrjName;
                            BIMDesignPanel.Instance.PrjName.Text = updatedPrjName;
                            BIMProjectPanel.Instance.PrjInitInfo.PrjName = updatedPrjName;
                            // Written to the key with the organisation suffix, like
                            // SaveLastShowPrjectInfo.
                            BIMSetting.SetSetting(BIMHelper.BIM_LAST_PROJECT_NAME + WebService.s_Orguid, updatedPrjName);
                        }
                        else {
                            // No move is made here, and m_prjName, the panel text and PrjInitInfo
                            // keep the old name; only the directory check runs.
                            if (!InitPrj(updatedPrjName)) {
                                return;
                            }
                        }
                    }
                }
                Log.Write2("开始 100");
                // The null check skips raising when nobody has subscribed.
                if (autoLoad && AfterSeletedProject != null) {

                    Log.Write2("准备排序图纸");
                    AfterSeletedProject(this, EventArgs.Empty);
                    Log.Write2("排序图纸完毕");
                }
            }
            catch (System.Exception ex) {
                Log.Write(ex);
                BIMHelper.ShowMessage("产生异常：" + ex.Message);
            }
        }

        /// <summary>
        /// Returns true only when the project folder already existed on entry, so initialisation
        /// started here still yields false and ShowProject stops before raising
        /// AfterSeletedProject. The folder is BIMDesignPanel.Instance.PrjNameForDirectory under
        /// PrjInitInfo.Directory.
        /// </summary>
        bool InitPrj(string prjName) {
            try {
                // In share-disk mode 2 an unset init path must first be chosen in FrmInitPrj;
                // cancelling that dialog returns false.
                if (BIMHelper.IsShareDiskMode2) {
                    string path = BIMConfig.GetFenraDexInitPath();
                    if (string.IsNullOrEmpty(path)) {
                        FrmInitPrj frm = new FrmInitPrj();
                        frm.Text = "选择初始化目录";
                        if (frm.ShowDialog() != DialogResult.OK) {
                            return false;
                        }
                    }
                }
                string prjGuid = BIMProjectPanel.Instance.PrjInitInfo.PrjGuid;
                string prj = BIMDesignPanel.Instance.PrjNameForDirectory;
                string prjDir = Path.Combine(BIMProjectPanel.Instance.PrjInitInfo.Directory, prj);
                bool exists = Directory.Exists(prjDir);
                if (exists == false) {
                    // Share-disk mode 2 never creates the folder here; it clears the catalog tree
                    // so no entries from the previous project remain, and reports failure.
                    if (BIMHelper.IsShareDiskMode2) {
                        Log.Write2("当前工程目录不存在 >>>>>> " + prjDir);
                        BIMDesignPanel.Instance.CatalogTreeView.Nodes.Clear();
                        return false;
                    }
                    ProjectInit init = new ProjectInit();
                    // Depending on BIMConfig.ShowInitPathForm, the user is either told to download
                    // the project and asked to pick one, or initialisation starts directly into
                    // prjDir for this guid.
                    if (BIMConfig.ShowInitPathForm()) {
                        BIMHelper.ShowMessage(string.Format("检测到工程目录[{0}]还未下载，请先选择左侧列表中的工程后，点击下载按钮进行下载。", prj));
                        init.DoInit("请先选择工程");
                    }
                    else {
                        init.DoInit(prjGuid, prjDir);
                    }
                }
                return exists;
            }
            catch (Exception ex1) {
                Log.Write(ex1);
                BIMHelper.ShowMessage("FenraDex协同设计初始化发生错误" + ex1.Message);
                return false;
            }
        }

        internal static void ShowLastProject() {
            // Defaults: no forced reset of the init folder, and AfterSeletedProject is raised
            // after loading.
            ShowLastProject(false, true);
        }

        internal static void ShowLastProject(bool autoLoad) {
            ShowLastProject(false, autoLoad);
        }

        /// <summary>
        /// Reads the organisation-suffixed keys first; if that guid is empty, all three values are
        /// replaced by those under the plain keys, so the unsuffixed settings serve as the
        /// fallback.
        /// </summary>
        internal static void GetLastShowPrjectInfo(ref string prjGuid, ref string prjName, ref string prjCode) {
            prjGuid = BIMSetting.GetSetting(BIMHelper.BIM_LAST_PROJECT_GUID + WebService.s_Orguid);
            prjName = BIMSetting.GetSetting(BIMHelper.BIM_LAST_PROJECT_NAME + WebService.s_Orguid);
            prjCode = BIMSetting.GetSetting(BIMHelper.BIM_LAST_PROJECT_CODE + WebService.s_Orguid);
            if (string.IsNullOrEmpty(prjGuid)) {
                prjGuid = BIMSetting.GetSetting(BIMHelper.BIM_LAST_PROJECT_GUID);
                prjName = BIMSetting.GetSetting(BIMHelper.BIM_LAST_PROJECT_NAME);
                prjCode = BIMSetting.GetSetting(BIMHelper.BIM_LAST_PROJECT_CODE);
            }
        }

        /// <summary>
        /// Writes only the organisation-suffixed keys; the plain fallback keys read by
        /// GetLastShowPrjectInfo are not touched here.
        /// </summary>
        internal static void SaveLastShowPrjectInfo(string prjGuid, string prjName, string prjCode) {
            BIMSetting.SetSetting(BIMHelper.BIM_LAST_PROJECT_GUID + WebService.s_Orguid, prjGuid);
            BIMSetting.SetSetting(BIMHelper.BIM_LAST_PROJECT_NAME + WebService.s_Orguid, prjName);
            BIMSetting.SetSetting(BIMHelper.BIM_LAST_PROJECT_CODE + WebService.s_Orguid, prjCode);
        }

        internal static void ShowLastProject(bool forcedToReset, bool autoLoad) {
            if (BIMHelper.IsParsell) return;
            try {
                if (BIMHelper.ShowProjectTab) {
                    string prjGuid = null, prjName = null, prjCode = null;
                    GetLastShowPrjectInfo(ref prjGuid, ref prjName, ref prjCode);
                    if (!string.IsNullOrEmpty(prjGuid)) {
                        // A saved project that the data layer no longer returns is dropped, so
                        // nothing is shown; otherwise the stored code is refreshed from the row
                        // when that column exists.
                        DataRow prj = DataUtility.CheckExistProject(prjGuid);
                        if (prj == null) {
                            prjGuid = null;
                            prjName = null;
                        }
                        else {
                            if (prj.Table.Columns.Contains(SYS.Project.Name_CODE)) {
                                prjCode = prj[SYS.Project.Name_CODE].ToString();
                            }
                        }
                    }

                    ProjectSelect select = new ProjectSelect();
                    // Both guid and name are required, so a guid saved without a name is not
                    // reopened.
                    if (!string.IsNullOrEmpty(prjGuid) && !string.IsNullOrEmpty(prjName)) {
                        //选择工程
                        select.ShowProject(prjGuid, prjName, prjCode, autoLoad);
                    }
                }
                else {
                    // Without the project tab, PrjInitInfo is built from BIMHelper.FenraDexame and
                    // named after the CAD menu rather than after a selected project.
                    BIMProjectPanel.Instance.PrjInitInfo = new PrjInitInfo(BIMHelper.FenraDexame);
                    BIMProjectPanel.Instance.PrjInitInfo.PrjName = CadApp.s_BIMCadMenuName;
                    string prjDir = BIMProjectPanel.Instance.PrjInitInfo.Directory;
                    // The prompt opens when a reset is forced, when no directory is set, or when
                    // the set directory is not on disk; && binds tighter than ||, so the last
                    // clause only applies to a non-empty path.
                    if (forcedToReset || string.IsNullOrEmpty(prjDir) || !string.IsNullOrEmpty(prjDir) && !System.IO.Directory.Exists(prjDir)) {
                        // Cancelling shows a warning and jumps back here, so the dialog reopens
                        // until a folder is confirmed and saved with SetFenraDexInitPath.
                        REPAEAT:
                        using (FolderBrowserDialog dlg = new FolderBrowserDialog()) {
                            dlg.Description = "请先选择FenraDex初始化目录";
                            if (dlg.ShowDialog() == DialogResult.OK) {
                                BIMConfig.SetFenraDexInitPath(dlg.SelectedPath);
                            }
                            else {
                                BIMHelper.ShowMessage("BIM初始化目录没有设置，请重置");
                                goto REPAEAT;
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex) {
                Log.Write(ex);
                BIMHelper.ShowMessage("产生异常：" + ex.Message);
            }
        }
        /// <summary>
        /// Drops the cached list under s_lock, so the next GetProjects call reloads it.
        /// </summary>
        public static void ClearCache() {
            lock (s_lock) {
                s_projects = null;
            }
        }
        /// <summary>
        /// Loads the list on the first call or after ClearCache and returns the same DataSet to
        /// later callers; holding s_lock during the load keeps concurrent callers from loading it
        /// twice.
        /// </summary>
        public static DataSet GetProjects() {
            lock (s_lock) {
                if (s_projects == null) {
                    string collectionCode = null;
                    s_projects = DataUtility.GetProjects(ref collectionCode);
                }
                return s_projects;
            }
        }
    }
}
