/*
 * Builds a tabbed side panel from a module DataSet and runs timed background work for it.
 * InitMultiTabs takes the top-level rows sorted by OrderBy. Rows with type "pro_design" or
 * "workflow" get a page holding the design or workflow panel, wrapped by AddTabPages in a strip of
 * side buttons when they have child rows; other rows become plain tab pages carrying their DataRow
 * in Tag. Module content is built lazily by LoadModuleUserControl, when a side button is clicked
 * or a tab is selected. The timer tick queues work items through CadApp.QueueUserWorkItem: an xref
 * version check, an xref download and a workflow-notification poll. Static locks keep one thread
 * in each of these, and results reach the UI thread through BeginInvoke.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;

using System.Windows.Forms;
using AcAp = Autodesk.AutoCAD.ApplicationServices.Application;
using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.CADExt.Forms;
using SYNEVAN.FenraDex.Commands;

namespace SYNEVAN.FenraDex.Forms
{
    public partial class BIMProjectPanel : UserControl
    {
        /// <summary>
        /// Count of xref files reported for the current project; written on worker threads by
        /// _CheckXrefNewVersion and _AutoRefreshXref, and read by the timer tick, which queues a
        /// download only while it is above zero.
        /// </summary>
        internal int _new_xref_count = 0;
        /// <summary>
        /// Set to the caption of the row whose ModuleType is "workflow" when InitMultiTabs builds
        /// that page; stays null if there is no such row.
        /// </summary>
        internal static string s_WorkflowPanelName = null;
        /// <summary>
        /// Kept by InitMultiTabs so _GenNotifyItemList can query child rows later; null until
        /// InitMultiTabs runs, so notify panels can only be built after it.
        /// </summary>
        private DataSet dsCadModules = null;
        /// <summary>
        /// Created only for a "workflow" row; several handlers test it for null before switching to
        /// the workflow tab.
        /// </summary>
        private TabPage wfPage = null;
        private EZWorkflowPanel wfPanel = null;
        /// <summary>
        /// Created only for a "pro_design" row; when it stays null, InitMultiTabs resets
        /// PrjInitInfo and hides the my-files state.
        /// </summary>
        private TabPage designPage = null;
        /// <summary>
        /// Created in the constructor, unlike the pages, so AddTabPages and CreateTabBtn can use
        /// its Font; it has no parent until InitMultiTabs places it.
        /// </summary>
        private BIMDesignPanel designPanel = null;
        /// <summary>
        /// {0} receives the count from DataService.GetDataCount in _NotifyWfDataCount.
        /// </summary>
        public const string s_WfNotifyText = "您有{0}条事务需要处理，请及时处理";

        /// <summary>
        /// Backing field for PrjInitInfo; built lazily on first read, or replaced by InitMultiTabs
        /// when there is no design page.
        /// </summary>
        private PrjInitInfo _PrjInitInfo = null;
        /// <summary>
        /// The most recently constructed panel; each constructor call overwrites it and Close
        /// clears it.
        /// </summary>
        private static BIMProjectPanel _Instance = null;
        /// <summary>
        /// Keeps one thread at a time in _GenWorkItemNotify.
        /// </summary>
        private static object _ObjectLock = new object();
        /// <summary>
        /// Held for the whole decision part of each timer tick.
        /// </summary>
        internal static object s_TimerLock = new object();
        /// <summary>
        /// Keeps one thread at a time in _AutoUpdateProgram.
        /// </summary>
        internal static object s_CheckXrefLock = new object();
        /// <summary>
        /// Taken by _AutoRefreshXrefFile and again inside _AutoRefreshXref on the same thread;
        /// Monitor locks are reentrant, so the nested lock does not block.
        /// </summary>
        internal static object s_DwonloadXrefLock = new object();
        /// <summary>
        /// OpiID values already shown in a notification. Being static, it spans polls and
        /// instances, so a process is announced at most once per run.
        /// </summary>
        private static List<int> wfNotifyIDs = new List<int>();
        //最后一次查看协同文件更新的时间
        private static DateTime _LastCheckXrefTime = DateTime.Now;
        //最后下载更新协同文件的时间
        private static DateTime _LastRefreshXrefTime = DateTime.Now;

        /// <summary>
        /// Keeps one thread at a time in _NotifyWfDataCount.
        /// </summary>
        private static object _RefreshLock = new object();
        /// <summary>
        /// Set true by AddTabPages when a "myfiles" row gets a button; set back to false by
        /// InitMultiTabs when there is no design page.
        /// </summary>
        private bool _MyFilesBtnVisible = false;
        /// <summary>
        /// The xref-management side button; created only on the design page in local disk mode and
        /// when share disk mode 2 is off.
        /// </summary>
        private Button _XrefUpdateBtn = null;
        /// <summary>
        /// Created on the first click of the xref button and then reused; it is added to the same
        /// parent as the design panel.
        /// </summary>
        private BIMXrefsUpdator _XrefsUpdator = null;
        /// <summary>
        /// Once a background-colour failure occurs, SetBIMPanelBackColor stops colouring for the
        /// rest of the process, so its message is shown once; the constructor clears it again.
        /// </summary>
        private static bool s_SetBkColorError = false;

        /// <summary>
        /// Resets instance state, builds the designer controls, registers this object as Instance
        /// and creates the design panel; the pages themselves are built later by InitMultiTabs.
        /// </summary>
        public BIMProjectPanel()
        {
            _new_xref_count = 0;
            dsCadModules = null;
            wfPage = null;
            this.designPage = null;
            this.wfPage = null;
            _PrjInitInfo = null;
            _MyFilesBtnVisible = false;
            _XrefUpdateBtn = null;
            // Must run before anything touches tabMultiUse or timWfNotify, which it creates.
            InitializeComponent();
            _Instance = this;
            s_SetBkColorError = false;

            designPanel = new BIMDesignPanel();
            designPanel.Dock = DockStyle.Fill;
        }

        public EZWorkflowPanel WorkflowPanel
        {
            get { return wfPanel; }
        }

        public TabPage DesignPage
        {
            get { return this.designPage; }
        }

        public BIMDesignPanel DesignPanel
        {
            get { return this.designPanel; }
        }

        public TabControl TabCtr
        {
            get { return this.tabMultiUse; }
        }

        /// <summary>
        /// Returns a cached PrjInitInfo, creating one from the design bar module id on first read;
        /// the setter replaces it outright.
        /// </summary>
        public PrjInitInfo PrjInitInfo
        {
            get
            {
                if (this._PrjInitInfo == null)
                {
                    this._PrjInitInfo = new PrjInitInfo(FrmSplash.s_ModuleID_DesignBar);
                }
                return this._PrjInitInfo;
            }
            set
            {
                this._PrjInitInfo = value;
            }
        }

        public static BIMProjectPanel Instance
        {
            get { return _Instance; }
        }

        internal bool MyFilesBtnVisible
        {
            get { return this._MyFilesBtnVisible; }
        }

        /// <summary>
        /// Stops the timer before disposing so no later tick runs on a disposed control, then
        /// clears Instance; work items already queued still hold their reference to the control.
        /// </summary>
        public static void Close()
        {
            if (_Instance != null)
            {
                _Instance.timWfNotify.Stop();
                _Instance.timWfNotify.Enabled = false;
                _Instance.Dispose();
                _Instance = null;
            }
        }

        /// <summary>
        /// Paints every control in the button's parent black and then the given one blue, so it
        /// needs curBtn to have a parent; other controls in that parent are recoloured too.
        /// </summary>
        private void ChangeTabBtnColor(Button curBtn)
        {
            foreach (Control tempBtn in curBtn.Parent.Controls)
            {
                tempBtn.ForeColor = Color.Black;
            }
            curBtn.ForeColor = Color.Blue;
        }

        /// <summary>
        /// Sizes a side button from the measured caption: width is the text height times 1.3, and
        /// height is the text width plus that button width. For text measuring 48 by 12, the width
        /// is 16 (15.6 rounded by Convert.ToInt32) and the height is 64.
        /// </summary>
        private Button CreateTabBtn(Panel sidePanel, bool isVertical, string info, Graphics g)
        {
            Button btnTab = new Button();
            SizeF size = g.MeasureString(info, this.designPanel.Font);
            int btnWidth = System.Convert.ToInt32(size.Height * 1.3);
            int btnHeight = System.Convert.ToInt32(size.Width);

            btnTab.Text = info;
            btnTab.Cursor = Cursors.Hand;
            // "list" rows dock to the bottom of the strip and all others to the top.
            btnTab.Dock = isVertical ? DockStyle.Bottom : DockStyle.Top;
            btnTab.Margin = new Padding(0, 3, 0, 3);

            btnTab.AutoSize = false;
            btnTab.Width = btnWidth;
            btnTab.Height = btnHeight + btnWidth;
            // Widens the strip to fit the button plus padding and one pixel. With padding 2 and 2
            // and a width-16 button, the 20-pixel strip becomes max(20, 21) = 21.
            sidePanel.Width = Math.Max(sidePanel.Width, btnWidth + sidePanel.Padding.Right + sidePanel.Padding.Left + 1);
            sidePanel.Controls.Add(btnTab);

            return btnTab;
        }

        /// <summary>
        /// Builds a page body with a left strip of buttons and a fill area. Rows of the default
        /// type or the shared types (myfiles, select_proj, earth_library) reuse workingPanel. Other
        /// rows get their own hidden empty panel that LoadModuleUserControl fills on the first
        /// click.
        /// </summary>
        private Panel AddTabPages(Control workingPanel, DataRow[] moduleRows, string defBtnTag, Graphics g)
        {
            Panel mainPanel = new Panel();
            mainPanel.Dock = DockStyle.Fill;
            mainPanel.SuspendLayout();

            Panel modulesPanel = new Panel();
            modulesPanel.Dock = DockStyle.Fill;
            if (workingPanel != null)
            {
                modulesPanel.Controls.Add(workingPanel);
            }

            Panel sidePanel = new Panel();
            sidePanel.Dock = DockStyle.Left;
            sidePanel.Padding = new Padding(2, 10, 2, 0);
            sidePanel.Width = 20;
            // WinForms docks controls in reverse z-order and AddRange puts modulesPanel at the
            // front, so the side strip takes its left band first and modulesPanel fills the rest.
            mainPanel.Controls.AddRange(new Control[] { modulesPanel, sidePanel });

            Color btnDefColor = Color.Black;
            Color btnSelColor = Color.Blue;

            // The xref button is added before any module button, so it sits at the front of the
            // z-order and is docked after the top-docked module buttons, below them.
            if (this.designPanel == workingPanel && BIMHelper.IsLocalDiskMode)
            {
                this._CreateXrefsUpdateBtn(sidePanel, g);
            }

            // Rows are walked from last to first. Because later-added controls are docked first,
            // row 0 is docked first and top-docked buttons appear in array order from the top
            // down.
            for (int i = moduleRows.Length - 1; i > -1; --i)
            {
                DataRow moduleRow = moduleRows[i];

                string moduleText = moduleRow["CaptionCN"].ToString();
                string moduleID = moduleRow["ModuleID"].ToString();
                string moduleType = moduleRow["ModuleUIType"].ToString().ToLower();
                string sysModuleType = moduleRow["ModuleType"].ToString().ToLower();
                bool isVertical = moduleType == "list";
                // These rows are represented by the pages themselves, so they get no side button.
                if (sysModuleType == "bim" || sysModuleType == "workflow")
                {
                    continue;
                }

                if (sysModuleType == "cloud_drive" || sysModuleType == "clouddisk" || sysModuleType == "web360")
                {
                    if (BIMHelper.IsShareDiskMode2)
                    {
                        // In share disk mode 2, one cloud-drive row removes the whole button strip
                        // from the page.
                        mainPanel.Controls.Remove(sidePanel);
                        continue;
                    }
                }

                if (sysModuleType == "myfiles")
                {
                    this._MyFilesBtnVisible = true;
                }

                Button moduleBtn = this.CreateTabBtn(sidePanel, isVertical, moduleText, g);

                // Marks the default module's button as already selected, because the working panel
                // it shares is visible from the start.
                if (sysModuleType == defBtnTag)
                {
                    moduleBtn.ForeColor = btnSelColor;
                }

                if (sysModuleType == defBtnTag || sysModuleType == "myfiles" || sysModuleType == "select_proj" || sysModuleType == "earth_library")
                {
                    moduleBtn.Tag = workingPanel;
                }
                else
                {
                    // Placeholder created hidden and empty; LoadModuleUserControl fills a panel
                    // only while it still has no child controls.
                    Panel modulePanel = new Panel();
                    modulePanel.Visible = false;
                    modulePanel.Dock = DockStyle.Fill;
                    modulesPanel.Controls.Add(modulePanel);
                    moduleBtn.Tag = modulePanel;
                }

                // moduleRow and moduleBtn are declared inside the loop body, so each handler
                // captures its own row and button.
                moduleBtn.Click += delegate(object s, EventArgs e)
                {
                    this.ChangeTabBtnColor(moduleBtn);

                    mainPanel.SuspendLayout();

                    // Tag is always set to a Control just above: either workingPanel or the
                    // placeholder panel.
                    Control curUC = moduleBtn.Tag as Control;
                    curUC.Visible = true;
                    curUC.BringToFront();
                    // Hides every other child of modulesPanel, including the working panel and the
                    // xref updator, so one view is visible at a time.
                    foreach (Control tempUC in modulesPanel.Controls)
                    {
                        tempUC.Visible = (tempUC == curUC);
                    }

                    // For shared types this reloads the design tree on every click; for
                    // placeholder panels it only builds content while the panel is empty.
                    this.LoadModuleUserControl(curUC, moduleRow);

                    mainPanel.ResumeLayout(false);
                };
            }

            mainPanel.ResumeLayout(false);
            return mainPanel;
        }

        //初始化多用途页面
        public void InitMultiTabs(DataSet dsCadModules)
        {
            // Inside the designer no data is available, so nothing is built.
            if (this.DesignMode)
            {
                return;
            }
            // An empty config value changes two things below: the design page's default button
            // becomes "practical_design", and the project list is shown instead of a reloaded
            // tree.
            string defModuleBtnTag = BIMConfig.GetBIMValue(BIMConfig.ConfigKeyName.DefModule);
            this.dsCadModules = dsCadModules;
            // Only top-level rows, whose ParentModuleID is empty or null, become tabs, in
            // ascending OrderBy order.
            DataRow[] moduleRows = dsCadModules.Tables[0].Select("(ParentModuleID='' or ParentModuleID is null)", "OrderBy asc");
            // The Graphics is used only to measure button captions and is disposed when building
            // ends.
            using (Graphics g = this.CreateGraphics())
            {
                List<TabPage> tabPages = new List<TabPage>();
                foreach (DataRow moduleRow in moduleRows)
                {
                    DataRow[] subRows = null;
                    string moduleID = moduleRow["ModuleID"].ToString();
                    string moduleText = moduleRow["CaptionCN"].ToString();
                    string sysModuleType = moduleRow["ModuleType"].ToString().ToLower();
                    string moduleType = moduleRow["ModuleUIType"].ToString().ToLower();
                    if (sysModuleType == "pro_design")
                    {
                        designPage = new TabPage();
                        designPage.Text = moduleText;
                        // Child rows are matched on PMID, not on ParentModuleID, and must have a
                        // DataType; the module id is placed into the filter text as is.
                        subRows = dsCadModules.Tables[0].Select("PMID='" + moduleID + "' and DataType is not NULL");
                        if (subRows.Length == 0)
                        {
                            //如果没有子模块，直接显示，不改变大小
                            designPage.Controls.Add(this.designPanel);
                        }
                        else
                        {
                            //如果有子模块，将子模块显示在左边
                            if (string.IsNullOrEmpty(defModuleBtnTag))
                            {
                                // Assigning the fallback also makes the tag non-empty for the
                                // later check, so in that case InitMultiTabs calls
                                // ShowLastProject(false) and then
                                // ReflashProjectTree("practical_design").
                                defModuleBtnTag = "practical_design";
                            }
                            Panel cadPanel = this.AddTabPages(this.designPanel, subRows, defModuleBtnTag, g);
                            designPage.Controls.Add(cadPanel);
                        }
                        tabPages.Add(designPage);
                        // Colours only the list-like controls inside the page; see
                        // _SetBIMPanelBackColor.
                        SetBIMPanelBackColor(designPage);
                    }
                    else if (sysModuleType == "workflow")
                    {
                        wfPanel = new EZWorkflowPanel();
                        wfPanel.Dock = DockStyle.Fill;
                        wfPage = new TabPage();
                        wfPage.Text = moduleText;
                        s_WorkflowPanelName = moduleText;
                        subRows = dsCadModules.Tables[0].Select("PMID='" + moduleID + "' and DataType is not NULL");
                        if (subRows.Length == 0)
                        {
                            wfPage.Controls.Add(this.wfPanel);
                        }
                        else
                        {
                            // The workflow page starts with the "wfselfcmtlist" button selected,
                            // whatever the config holds.
                            Panel wfMainPanel = this.AddTabPages(this.wfPanel, subRows, "wfselfcmtlist", g);
                            wfPage.Controls.Add(wfMainPanel);
                        }
                        tabPages.Add(wfPage);

                        SetBIMPanelBackColor(wfPage);
                    }
                    else
                    {
                        // A row with both ModuleType and ModuleUIType empty gets no tab.
                        if (!string.IsNullOrEmpty(sysModuleType) || !string.IsNullOrEmpty(moduleType))
                        {
                            // Disk-archive modules are dropped only when IsHideDiskArch says to
                            // hide them; every other row is kept.
                            bool isDiskModule = DiskService.IsDiskArchModule(moduleRow);
                            if ((isDiskModule && !DiskService.IsHideDiskArch()) || !isDiskModule)
                            {
                                TabPage tabPage = new TabPage(moduleText);
                                // The row in Tag is how tabMultiUse_Selecting and
                                // tabMultiUse_SelectedIndexChanged recognise plain module pages;
                                // the design and workflow pages have no Tag.
                                tabPage.Tag = moduleRow;
                                tabPages.Add(tabPage);
                            }
                        }
                    }
                }
                TabPage[] enableTabPages = new TabPage[tabPages.Count];
                tabPages.CopyTo(enableTabPages, 0);
                // The handlers are attached before the pages are added, so selection changes
                // caused by adding pages already reach them.
                this.tabMultiUse.TabPages.Clear();
                this.tabMultiUse.Selecting += new TabControlCancelEventHandler(this.tabMultiUse_Selecting);
                this.tabMultiUse.SelectedIndexChanged += new EventHandler(this.tabMultiUse_SelectedIndexChanged);
                this.tabMultiUse.TabPages.AddRange(enableTabPages);

                // Opens the project view once at start. An empty tag shows the last project
                // (ShowLastProject(true)); otherwise the tree is reloaded for the tag, for example
                // "practical_design".
                if (designPage != null && designPanel != null)
                {
                    bool isProjNameValid = string.IsNullOrEmpty(defModuleBtnTag);
                    if (isProjNameValid)
                    {
                        ProjectSelect.ShowLastProject(true);
                    }
                    else
                    {
                        ProjectSelect.ShowLastProject(false);
                        designPanel.ReflashProjectTree(defModuleBtnTag);
                    }
                }
                // A non-null wfPage was added to the list, so the array has at least one element
                // here. Data is loaded only when the workflow page is first, because the selection
                // handler loads it only for an index above 0.
                if (wfPage != null && enableTabPages[0] == wfPage)
                {
                    wfPanel.LoadData();
                }
                // Without a design page there are no my-files buttons, and PrjInitInfo is replaced
                // with one built from an empty id.
                if (this.designPage == null)
                {
                    this._MyFilesBtnVisible = false;
                    BIMProjectPanel.Instance.PrjInitInfo = new PrjInitInfo(string.Empty);
                }
                // With neither special page, the handler is called directly on the first tab so
                // its module row is loaded, even if the selection did not raise an event.
                if (this.designPage == null && this.wfPage == null && this.tabMultiUse.TabPages.Count > 0)
                {
                    this.tabMultiUse.SelectedTab = this.tabMultiUse.TabPages[0];
                    this.tabMultiUse_SelectedIndexChanged(this.tabMultiUse, EventArgs.Empty);
                }

                // Runs once all pages are built, over the whole control tree.
                BaseForm.ResetGarbledControls(this);
            }
        }

        //如果选择了系统模块，则打开模块地址，并取消新页面的显示
        private void tabMultiUse_Selecting(object sender, TabControlCancelEventArgs e)
        {
            // Runs before a tab becomes current. Only plain module pages carry a DataRow; the
            // design and workflow pages fall through.
            DataRow moduleRow = e.TabPage.Tag as DataRow;
            if (moduleRow == null)
            {
                return;
            }
            // A "system_module" row opens its address through OpenUrl and cancels the switch, so
            // its tab is never shown.
            if (moduleRow["ModuleType"].ToString().Equals("system_module", StringComparison.OrdinalIgnoreCase))
            {
                OpenUrl openUrl = new OpenUrl();
                openUrl.MenuRow = moduleRow;
                openUrl.Open(e.TabPage.Text);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Loads page content on selection. The workflow and design pages are refreshed only at an
        /// index above 0, because the first page was already handled by InitMultiTabs. Module pages
        /// are filled through LoadModuleUserControl.
        /// </summary>
        private void tabMultiUse_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.DesignMode)
                return;
            TabPage curPage = ((TabControl)sender).SelectedTab;
            if (curPage != null)
            {
                if (curPage == wfPage)
                {
                    if (tabMultiUse.SelectedIndex > 0)
                    {
                        wfPanel.LoadData();
                    }
                }
                else if (curPage == designPage)
                {
                    if (tabMultiUse.SelectedIndex > 0)
                    {
                        // An empty project name means no project was shown yet on the design page.
                        if (this.designPanel.PrjName.Text == string.Empty)
                        {
                            //如果首次打开设计操作栏，则显示最后打开的项目
                            ProjectSelect.ShowLastProject();
                        }
                    }
                }
                else if (curPage.Tag is DataRow)
                {
                    DataRow moduleRow = curPage.Tag as DataRow;
                    this.LoadModuleUserControl(curPage, moduleRow);
                }
            }
        }

        /// <summary>
        /// Returns true when the design panel shares a parent with curUC, which happens for
        /// placeholder panels inside the design page's body; curUC must have a parent. The result
        /// is passed to EZModulePanel.LoadData.
        /// </summary>
        private bool CheckDesignWfPanelExsit(System.Windows.Forms.Control curUC)
        {
            bool found = false;
            foreach (Control tempUC in curUC.Parent.Controls)
            {
                if (tempUC == designPanel)
                {
                    found = true;
                    break;
                }
            }
            return found;
        }

        /// <summary>
        /// Wraps the notify items for one module in a bordered flow panel. The flag comes from the
        /// row's "list" UI type, and true makes items flow bottom-up. It returns null in the
        /// designer.
        /// </summary>
        private FlowLayoutPanel _CreateNotifyItemPanel(string userId, bool isBroardcast)
        {
            if (this.DesignMode)
            {
                return null;
            }

            List<Panel> subList = new List<Panel>();
            FlowLayoutPanel curPanel = new FlowLayoutPanel();
            curPanel.Dock = DockStyle.Fill;
            curPanel.BackColor = Color.White;
            curPanel.Padding = new Padding(8, 3, 3, 3);
            curPanel.BorderStyle = BorderStyle.FixedSingle;
            curPanel.FlowDirection = isBroardcast ? FlowDirection.BottomUp : FlowDirection.TopDown;
            // Fills subList with rows, building the list in reverse order of visit; see
            // _GenNotifyItemList.
            this._GenNotifyItemList(subList, userId);
            Panel[] subPanels = new Panel[subList.Count];
            subList.CopyTo(subPanels, 0);

            curPanel.Controls.AddRange(subPanels);
            return curPanel;
        }

        /// <summary>
        /// Turns the child rows of a module into item rows, recursing into group rows. Each item is
        /// inserted at index 0. For group A with children a1 and a2, the list ends as a2, a1, A, so
        /// a bottom-up flow shows A at the top and a2 at the bottom.
        /// </summary>
        private void _GenNotifyItemList(List<Panel> subList, string userId)
        {

            if (this.DesignMode)
            {
                return;
            }

            // The parameter is matched against ParentModuleID. Recursion passes a child's module
            // id, so each level reads the rows directly under it.
            DataRow[] drs = this.dsCadModules.Tables[0].Select("ParentModuleID='" + userId + "' and DataType is not NULL");

            foreach (DataRow subRow in drs)
            {
                #region//通知数据源
                // Captured by the click handlers below; it is declared inside the loop, so each
                // row's handlers keep their own ids.
                var wfNotifyItem = new
                {
                    //模块id
                    moduleid = subRow["ModuleID"].ToString(),
                    //模块中文名称
                    modulename = subRow["CaptionCN"].ToString(),
                    //业务表数据id
                    dataid = subRow["DataID"].ToString()
                };
                #endregion

                //事务通知文本
                string mTxt = subRow["MemoCN"].ToString();

                FlowLayoutPanel wfItemPanel = new FlowLayoutPanel();
                wfItemPanel.FlowDirection = FlowDirection.LeftToRight;
                wfItemPanel.Height = 15;
                wfItemPanel.Width = 220;
                LinkLabel mnLinkLabel = new LinkLabel();
                mnLinkLabel.Width = 150;
                mnLinkLabel.Text = wfNotifyItem.modulename;
                mnLinkLabel.Dock = DockStyle.Fill;
                mnLinkLabel.LinkColor = Color.Black;
                mnLinkLabel.LinkBehavior = LinkBehavior.NeverUnderline;

                LinkLabel subLinkLabel = new LinkLabel();
                subLinkLabel.Width = 50;
                subLinkLabel.Text = "打开窗口";
                subLinkLabel.LinkColor = Color.DarkBlue;
                subLinkLabel.LinkBehavior = LinkBehavior.NeverUnderline;
                wfItemPanel.Controls.AddRange(new Control[] { mnLinkLabel, subLinkLabel });
                // Inserting at the front reverses the order in which rows were visited.
                subList.Insert(0, wfItemPanel);
                // An empty MemoCN marks a group heading: it is drawn bold, has no "open window"
                // text and gets its children listed through the recursive call.
                if (string.IsNullOrEmpty(mTxt))
                {
                    subLinkLabel.Text = string.Empty;
                    mnLinkLabel.LinkColor = Color.DarkBlue;
                    mnLinkLabel.Font = new Font("宋体", 10, FontStyle.Bold, GraphicsUnit.Point, ((byte)(134)));
                    this._GenNotifyItemList(subList, wfNotifyItem.moduleid);
                }
                else
                {
                    // Leaf items are indented 10 pixels. The name opens the module and the second
                    // link opens the add form for the row's data id.
                    mnLinkLabel.Padding = new Padding(10, 0, 0, 0);
                    mnLinkLabel.Click += delegate(object ss, EventArgs ee)
                    {
                        ModuleHelper.openModule(wfNotifyItem.moduleid);
                    };
                    subLinkLabel.Click += delegate(object ss, EventArgs ee)
                    {
                        DataService.OpenAddForm(wfNotifyItem.modulename, wfNotifyItem.dataid, null);
                    };
                }
            }

        }

        /// <summary>
        /// Hides every sibling of the design panel, such as module panels and the xref updator, and
        /// shows the design panel. The design panel must already be placed in a parent by
        /// InitMultiTabs.
        /// </summary>
        private void ShowDesignPanel()
        {
            foreach (Control tempUC in this.designPanel.Parent.Controls)
            {
                if (tempUC != this.designPanel)
                {
                    tempUC.Hide();
                }
            }
            this.designPanel.Dock = DockStyle.Fill;
            this.designPanel.Show();
        }

        /// <summary>
        /// Fills curUC for a module row. The shared types always go back to the design panel and
        /// reload its tree. Otherwise content is created only while curUC is an empty Panel, and
        /// TabPage derives from Panel, so tab pages qualify. Types that match no branch leave the
        /// panel empty, and the next selection tries again.
        /// </summary>
        private void LoadModuleUserControl(Control curUC, DataRow moduleRow)
        {
            string moduleID = moduleRow["ModuleID"].ToString().ToLower();
            string sysModuleType = moduleRow["ModuleType"].ToString().ToLower();
            string moduleType = moduleRow["ModuleUIType"].ToString().ToLower();
            string dataType = moduleRow["DataType"].ToString().ToLower();
            // "list" rows make notify panels flow bottom-up.
            bool isVertical = moduleType == "list";
            bool isPanel = curUC is Panel;
            if (sysModuleType == "myfiles" || sysModuleType == "select_proj" || sysModuleType == "earth_library")
            {
                this.ShowDesignPanel();
                this.designPanel.ReflashProjectTree(sysModuleType);
            }
            else if (isPanel && curUC.Controls.Count == 0)
            {
                // Branches are tried in order, so a web module type wins over a notify DataType on
                // the same row.
                if (ModuleHelper.IsWebModule(sysModuleType) || sysModuleType == "web_page" || sysModuleType == "module_list")
                {
                    // Tells the module panel whether it sits inside the design page next to the
                    // design panel.
                    bool hasDesignPanel = this.CheckDesignWfPanelExsit(curUC);
                    EZModulePanel modulePanel = new EZModulePanel();
                    modulePanel.Dock = DockStyle.Fill;
                    curUC.Controls.Add(modulePanel);
                    SetBIMPanelBackColor(curUC);
                    modulePanel.LoadData(hasDesignPanel, moduleRow);
                }
                else if (sysModuleType == "proj_task" || sysModuleType == "my_task")
                {
                    EZProjTaskBox taskBox = new EZProjTaskBox();
                    taskBox.Dock = DockStyle.Fill;
                    curUC.Controls.Add(taskBox);
                    SetBIMPanelBackColor(curUC);
                    taskBox.LoadData(sysModuleType);
                }
                else if (sysModuleType == "wf_todo" || sysModuleType == "wf_done" || sysModuleType == "wf_cc")
                {
                    EZWorkflowBox workflowBox = new EZWorkflowBox();
                    workflowBox.Dock = DockStyle.Fill;
                    curUC.Controls.Add(workflowBox);
                    SetBIMPanelBackColor(curUC);
                    workflowBox.LoadData(sysModuleType);
                }
                else if (sysModuleType == "ds_notify")
                {
                    EZDSNotifyPanel notifyPanel = new EZDSNotifyPanel();
                    notifyPanel.Dock = DockStyle.Fill;
                    curUC.Controls.Add(notifyPanel);
                    SetBIMPanelBackColor(curUC);
                    notifyPanel.LoadData();
                }
                else if (dataType == "notify" || dataType == "broadcast")
                {
                    // moduleID was lower-cased above, so the child query uses the lower-cased id.
                    Control notifyItemPanel = this._CreateNotifyItemPanel(moduleID, isVertical);
                    curUC.Controls.Add(notifyItemPanel);
                    SetBIMPanelBackColor(curUC);
                }
            }
        }

        /// <summary>
        /// 显示我的事务个数
        /// </summary>
        internal void ShowWfDataCount()
        {
            // Turns the timer on with a 10-second interval in place of the designer's 8000 ms, and
            // queues one immediate count check.
            timWfNotify.Enabled = true;
            timWfNotify.Interval = 10000;
            CadApp.QueueUserWorkItem(_NotifyWfDataCount);
        }

        public void StopWfNotifyTimer()
        {
            timWfNotify.Enabled = false;
            timWfNotify.Stop();
        }

        /// <summary>
        /// Runs on the UI thread. It stops for good when the control is disposed, the BIM panel is
        /// hidden or no workflow panel exists. Otherwise it pauses the timer while work is decided
        /// and queued.
        /// </summary>
        private void timWfNotify_Tick(object sender, EventArgs e)
        {
            if (this.DesignMode)
            {
                return;
            }

            if (this.IsDisposed || CadApp.s_ShowBimPanel == false || EZWorkflowPanel.Instance == null)
            {
                this.timWfNotify.Stop();
                this.timWfNotify.Enabled = false;
                return;
            }
            // The timer stays stopped until this tick or _GenWorkItemNotify restarts it, so two
            // notification polls never overlap.
            this.timWfNotify.Stop();

            lock (s_TimerLock)
            {
                if (BIMHelper.ShowProjectTab && BIMHelper.IsLocalDiskMode)
                {
                    // _LastCheckXrefTime starts when the type loads and is reset only after a
                    // check finishes, so the first check comes about 600 seconds after start. A
                    // slow check may be queued again on later ticks, and s_CheckXrefLock runs such
                    // items one after another.
                    if ((DateTime.Now - _LastCheckXrefTime).TotalSeconds >= 600)
                    {
                        CadApp.QueueUserWorkItem(_AutoUpdateProgram);
                    }

                    // Downloads are queued only while new files are counted, and at least 60
                    // seconds after the last refresh finished.
                    if (_new_xref_count > 0 && (DateTime.Now - _LastRefreshXrefTime).TotalSeconds >= 60)
                    {
                        CadApp.QueueUserWorkItem(_AutoRefreshXrefFile);
                    }
                }

                string curTheme = BIMConfig.GetBIMValue(BIMConfig.ConfigKeyName.SelTheme);
                // In the panel theme, or with no workflow page, no poll is queued, so the timer
                // restarts here; otherwise _GenWorkItemNotify restarts it when it finishes.
                if (curTheme == BIMConfig.s_MoboPanel || wfPage == null)
                {
                    this.timWfNotify.Start();
                }
                else
                {
                    CadApp.QueueUserWorkItem(_GenWorkItemNotify);
                }
            }
        }

        /// <summary>
        /// 显示协同文件更新面板
        /// </summary>
        private void _CheckWillAutoUpdate()
        {
            // Click handler for the xref button. It clears the new-xref status, marks the button
            // as current and shows only the updator inside the design panel's parent, creating the
            // updator the first time. Failures are logged, not thrown.
            try
            {
                if (BIMHelper.IsShareDiskMode2)
                {
                    return;
                }
                CadApp.SetNewXrefStatus(0);
                this.ChangeTabBtnColor(this._XrefUpdateBtn);
                if (_XrefsUpdator == null)
                {
                    _XrefsUpdator = new BIMXrefsUpdator();
                    _XrefsUpdator.Dock = DockStyle.Fill;
                    this.DesignPanel.Parent.Controls.Add(_XrefsUpdator);
                }
                foreach (Control c in this.DesignPanel.Parent.Controls)
                {
                    c.Visible = c == _XrefsUpdator;
                }
                _XrefsUpdator.LoadData();
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }

        /// <summary>
        /// Creates the xref button once per instance; on later calls the existing button is kept
        /// and the strip gets no new one.
        /// </summary>
        private void _CreateXrefsUpdateBtn(Panel sidePanel, Graphics g)
        {
            if (BIMHelper.IsShareDiskMode2)
            {
                return;
            }
            if (this._XrefUpdateBtn == null)
            {
                this._XrefUpdateBtn = new Button();
                this._XrefUpdateBtn = this.CreateTabBtn(sidePanel, false, "协同管理", g);
                this._XrefUpdateBtn.Click += delegate(object obj, EventArgs evt)
                {
                    this._CheckWillAutoUpdate();
                };
            }
        }

        /// <summary>
        /// Pushes the stored count to CadApp and paints the button red while the given count is
        /// above zero, black otherwise.
        /// </summary>
        private void _UpdateXrefNotifyIcon(int new_xref_count)
        {
            CadApp.SetNewXrefStatus(_new_xref_count);

            if (this._XrefUpdateBtn != null)
            {
                this._XrefUpdateBtn.ForeColor = new_xref_count > 0 ? Color.Red : Color.Black;
            }
        }

        /// <summary>
        /// Fetches the new-xref count for the current project and updates the button on the UI
        /// thread. Failures are logged. It is reached from the worker in _AutoUpdateProgram and
        /// directly from CheckXrefButton.
        /// </summary>
        private void _CheckXrefNewVersion(bool forceCheck)
        {
            if (this.DesignMode)
            {
                return;
            }

            try
            {
                if (BIMHelper.IsShareDiskMode2)
                {
                    return;
                }

                string proj_id = WebService.s_Proj_id;
                string bimFileView = BIMConfig.GetBIMValue(BIMConfig.ConfigKeyName.BimFileView);
                // No check is made in panel view mode or while the print form is open.
                if (bimFileView != BIMConfig.s_MoboPanel && FrmPrint.Instance == null)
                {
                    // BeginInvoke needs a window handle, so without one the count is neither
                    // fetched nor shown.
                    if (this.IsHandleCreated)
                    {
                        this._new_xref_count = DataUtility.GetNewXrefsCount(proj_id);
                        // Runs on the UI thread after the count was fetched on the calling thread.
                        this.BeginInvoke(new MethodInvoker(delegate()
                        {
                            _UpdateXrefNotifyIcon(this._new_xref_count);
                        }));
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }

        /// <summary>
        /// Same checks as the overload below, ignoring the reason.
        /// </summary>
        private bool _CheckCanDownload()
        {
            string message = null;
            return this._CheckCanDownload(out message);
        }

        /// <summary>
        /// Checks in order: share disk mode 2 refuses with no message, panel view mode refuses with
        /// a message, and CPU use above 60 refuses with a message. Any other state allows the
        /// download.
        /// </summary>
        private bool _CheckCanDownload(out string message)
        {
            message = null;
            if (BIMHelper.IsShareDiskMode2)
            {
                return false;
            }
            string bimFileView = BIMConfig.GetBIMValue(BIMConfig.ConfigKeyName.BimFileView);
            if (bimFileView == BIMConfig.s_MoboPanel)
            {
                //如果是面板模式，则不允许下载协同文件
                message = "当前模式为协同模式，不能下载";
                return false;
            }

            if (CpuUsage.CurrentValue > 60)
            {
                //cpu使用率太高，等待
                message = "CPU使用率超标";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Downloads every xref file the server lists as newer into the project directory. It skips
        /// files locked by the current user, files whose local digest already matches and files
        /// open in CAD. The count is set to the full list size and is not lowered here, so ticks
        /// keep queuing refreshes every 60 seconds until a version check reads a new count.
        /// </summary>
        private void _AutoRefreshXref()
        {
            if (this.DesignMode)
            {
                return;
            }

            try
            {
                if (!this._CheckCanDownload())
                {
                    return;
                }
                //确保同时只有一个线程进入
                lock (s_DwonloadXrefLock)
                {
                    // Project name, id and directory come from the static BIMDesignPanel.Instance,
                    // not from this panel's designPanel field.
                    BIMDesignPanel designPanel = BIMDesignPanel.Instance;
                    string prjName = designPanel.PrjName.Text;
                    string proj_id = WebService.s_Proj_id;
                    string cadPath = designPanel.PrjNameDirectory;
                    //取得所有的协同设计文件
                    DataSet dsXrefFiles = DataUtility.GetNewXrefFiles(proj_id, true, false);
                    this._new_xref_count = dsXrefFiles.Tables[0].Rows.Count;
                    BIMFile bimFile = new BIMFile("-4");
                    bimFile.BackgroundDownload = false;

                    // Logs the project name and file count before the downloads start.
                    Log.Write2("下载文件：" + prjName + "；更新文件数量：" + this._new_xref_count.ToString() + "；开始");
                    //启动下载
                    for (int i = 0; i < dsXrefFiles.Tables[0].Rows.Count; ++i)
                    {
                        // Each file has its own try, so one failed file does not stop the others.
                        try
                        {
                            string message = null;
                            // Checked again for each file, so a CPU spike or a mode change ends
                            // the whole batch, not just this file.
                            if (!this._CheckCanDownload(out message))
                            {
                                Log.Write2(message + "；因此无法继续下载协同文件");
                                //无法继续下载
                                return;
                            }

                            bool isOpen = false;
                            int fileSize = -1;
                            DataRow dr = dsXrefFiles.Tables[0].Rows[i];
                            int id = System.Convert.ToInt32(dr["ID"]);
                            int appRevitID = System.Convert.ToInt32(dr["AppRevitID"]);
                            int fileState = System.Convert.ToInt32(dr["FileState"]);
                            string file_name = Path.Combine(cadPath, dr["FileName"].ToString());
                            bool isLockByMine = BIMHelper.CheckIsFileLockedByCurrentUser(dr);
                            // State 2 together with the current user's lock means the local copy
                            // is being edited, so it is left alone.
                            if (fileState == 2 && isLockByMine)
                            {
                                //自己锁定了协同文件，则跳过
                                continue;
                            }
                            string local_guid = FileService.ComputeFileAbstract(file_name);
                            string rdbFileId = dr["rdbFileId"].ToString();
                            // The digest comparison ignores case; an empty local digest, for
                            // example for a file not present locally, never matches.
                            if (!string.IsNullOrEmpty(local_guid) && local_guid.Equals(rdbFileId, StringComparison.OrdinalIgnoreCase))
                            {
                                //本地文件最新，跳过
                                continue;
                            }
                            //如果当前文件已打开，则跳过
                            isOpen = CadUtility.IsDocumentOpen2(file_name);
                            // Documents open in CAD are never overwritten.
                            if (isOpen)
                            {
                                Log.Write2("文件已经打开，跳过");
                                continue;
                            }
                            //下载文件
                            bimFile.DownloadDwgFile(file_name, ref id, appRevitID, out fileSize, false);
                            Log.Write2("成功下载：" + file_name);
                        }
                        catch (Exception ex)
                        {
                            Log.Write(ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }

        /// <summary>
        /// Runs the version check on the calling thread.
        /// </summary>
        public void CheckXrefButton()
        {
            this._CheckXrefNewVersion(false);
        }

        /// <summary>
        /// Applies the configured colour to a control tree. After the first failure it shows one
        /// message, sets the static flag and skips all later calls.
        /// </summary>
        public static void SetBIMPanelBackColor(Control ctr)
        {
            if (s_SetBkColorError)
            {
                return;
            }
            try
            {
                _SetBIMPanelBackColor(ctr, BIMConfig.BIMPanelBackColor);
            }
            catch (Exception ex)
            {
                s_SetBkColorError = true;
                BIMHelper.ShowMessage("设置程序背景色失败，将不再设置背景色。");
                Log.Write(ex);
            }
        }
        /// <summary>
        /// Colours only list-like controls (lists, trees, text boxes and grids) and the pages of
        /// tab controls; other containers are left as they are and only searched. For a Panel
        /// holding a TreeView, the TreeView is coloured and the Panel is not.
        /// </summary>
        private static void _SetBIMPanelBackColor(Control ctr, Color backColor)
        {
            if (ctr is ListView ||
                ctr is TreeView ||
                ctr is TextBox ||
                ctr is DataGridView ||
                ctr is DevExpress.XtraGrid.GridControl||
                ctr is DevExpress.XtraEditors.TextEdit)
            {
                ctr.BackColor = backColor;
            }
            else if (ctr is TabControl)
            {
                // Tab pages are coloured and then searched, so controls inside each page are
                // reached too.
                TabControl tabCtr = ctr as TabControl;
                foreach (TabPage tabPage in tabCtr.TabPages)
                {
                    tabPage.BackColor = backColor;
                    _SetBIMPanelBackColor(tabPage, backColor);
                }
            }
            else
            {
                foreach (Control ctr2 in ctr.Controls)
                {
                    _SetBIMPanelBackColor(ctr2, backColor);
                }
            }
        }

        /// <summary>
        /// Worker-thread count of pending workflow items. When the count is above zero and a handle
        /// exists, it shows a notification on the UI thread whose link switches to the workflow
        /// list. Failures are logged.
        /// </summary>
        private void _NotifyWfDataCount(object stateObj)
        {
            try
            {
                lock (_RefreshLock)
                {
                    int dataCount = DataService.GetDataCount(BIMDesignPanel.WFBoxDataID);
                    if (dataCount > 0 && this.IsHandleCreated)
                    {
                        this.BeginInvoke(new MethodInvoker(delegate()
                        {
                            FrmNotify frmCount = new FrmNotify(string.Format(s_WfNotifyText, dataCount), 0);
                            // Clicking the link closes the notification at once and opens the
                            // workflow tab, if there is one.
                            frmCount.Label.LinkClicked += delegate(object s2, LinkLabelLinkClickedEventArgs e2)
                            {
                                frmCount.DisplaySecond = 0;
                                frmCount.Close();
                                if (wfPage != null)
                                {
                                    this.tabMultiUse.SelectedTab = this.wfPage;
                                    this.wfPanel.ShowWfList();
                                }
                            };
                            frmCount.Show(this);
                        }));
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }

        /// <summary>
        /// Runs the xref version check under its lock. The finally block stamps the time even after
        /// a failure, so a failing check is retried only after the next 600 seconds.
        /// </summary>
        private void _AutoUpdateProgram(object stateObj)
        {
            //确保同时只有一个线程进入
            lock (s_CheckXrefLock)
            {
                try
                {
                    try
                    {
                        this._CheckXrefNewVersion(true);
                    }
                    catch (Exception ex)
                    {
                        Log.Write(ex);
                    }
                }
                finally
                {
                    _LastCheckXrefTime = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// Runs the xref download under its lock. The time is stamped in finally, so the next
        /// refresh waits 60 seconds even after a failure.
        /// </summary>
        private void _AutoRefreshXrefFile(object stateObj)
        {
            //确保同时只有一个线程进入
            lock (s_DwonloadXrefLock)
            {
                try
                {
                    try
                    {
                        this._AutoRefreshXref();
                    }
                    catch (Exception ex)
                    {
                        Log.Write(ex);
                    }
                }
                finally
                {
                    _LastRefreshXrefTime = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// Polls workflow operations since the last stored time for the current user and shows new
        /// ones in one notification. In the finally block the timer is restarted on the UI thread,
        /// so the next tick counts from the end of this poll.
        /// </summary>
        private void _GenWorkItemNotify(object stateObj)
        {
            if (this.DesignMode)
            {
                return;
            }
            //确保消息同时只有一个线程进入
            lock (_ObjectLock)
            {
                try
                {
                    try
                    {
                        // These maintenance calls run on every poll, before the message query.
                        BIMConfig.CheckShareDiskNetPath(true);
                        BIMConfig.AutoUpdateCache();
                        CheckService.AutoUpdateLocal();

                        int msgcount = 0;
                        StringBuilder notifyText = new StringBuilder();
                        string msgtitle = "提醒";

                        // The last poll time is stored per user, so each user's notifications
                        // start from their own last poll.
                        string BIMNotifySettingKey = "DSNOTIFY_" + WebService.s_UserID;
                        string wfLastUpdateTime = BIMSetting.GetSetting(BIMNotifySettingKey);
                        string curTimeStr = DataUtility.GetServerTimeStr();
                        // On a user's first poll the server's current time is used, so older
                        // operations are not announced.
                        if (string.IsNullOrEmpty(wfLastUpdateTime))
                        {
                            wfLastUpdateTime = curTimeStr;
                        }
                        //先设置最后的时间，防止消息重复出现
                        BIMSetting.SetSetting(BIMNotifySettingKey, curTimeStr);

                        //循环获取此次未显示的消息
                        DataSet ds = DataUtility.GetWfNotifyItems(wfLastUpdateTime);
                        // Rows are read only when the query returned a DataSet with at least one
                        // row.
                        if (ds != null && ds.Tables[0].Rows.Count > 0)
                        {
                            foreach (DataRow dr in ds.Tables[0].Rows)
                            {
                                //获取提醒的消息，并显示在通知栏中
                                try
                                {
                                    int wfProcessID = System.Convert.ToInt32(dr["OpiID"]);
                                    // Operations already announced in this process are skipped,
                                    // even if the time window returns them again.
                                    if (wfNotifyIDs.Contains(wfProcessID))
                                    {
                                        continue;
                                    }

                                    string userID = dr["OpiUserID"].ToString();
                                    string processType = dr["OpiType"].ToString();
                                    string processTime = dr["OpiDate"].ToString();
                                    string aUserName = DataUtility.GetUserName(userID);
                                    // Operation type maps to one of three words: broadcast, final
                                    // transaction, and any other type.
                                    string strPType = (processType == FlowOperateTypeEnum.Broadcast ? "转发" :
                                        processType == FlowOperateTypeEnum.TransactFinal ? "申请归档" : "发送");
                                    // Arguments are placed as user name, then time, then the type
                                    // word.
                                    notifyText.AppendLine(string.Format("{0} 于 {2} {1}提资提请", aUserName, strPType, processTime));

                                    wfNotifyIDs.Add(wfProcessID);
                                    msgcount++;
                                }
                                catch (Exception ex)
                                {
                                    Log.Write(ex);
                                }
                            }
                        }
                        // Nothing is shown when every row was skipped or failed; the sound plays
                        // on the worker thread.
                        if (notifyText.Length > 0 && this.IsHandleCreated)
                        {
                            SoundHelper.PlayMsgSound();

                            //回到窗体线程显示提示消息
                            this.BeginInvoke(new MethodInvoker(delegate()
                            {
                                // notifyText, ds and msgcount are captured by the delegate, which
                                // runs later on the UI thread.
                                FrmNotify frmMsg = new FrmNotify(notifyText.ToString(), 0);
                                frmMsg.Text = msgtitle;
                                frmMsg.Label.Text = notifyText.ToString();
                                frmMsg.Label.LinkClicked += delegate(object s2, LinkLabelLinkClickedEventArgs e2)
                                {
                                    frmMsg.DisplaySecond = 0;
                                    frmMsg.Close();
                                    // This counts every returned row, including ones skipped as
                                    // already shown. With exactly one row, that operation is
                                    // opened directly; with more, the workflow list is shown.
                                    if (ds != null && ds.Tables[0].Rows.Count == 1)
                                    {
                                        DataRow dr = ds.Tables[0].Rows[0];
                                        int wfProcessID = System.Convert.ToInt32(dr["OpiID"]);
                                        string strProcessType = dr["OpiType"].ToString();
                                        int wfHisID = System.Convert.ToInt32(dr["OpiHisID"]);
                                        // For BIM file flows the workflow tab is reloaded, and the
                                        // generic flow item is not opened.
                                        if (DataUtility.CheckIsBIMFileFlow(wfHisID))
                                        {
                                            //如果是BIM文件流程，则直接打开BIM操作栏文件业务
                                            if (wfPage != null)
                                            {
                                                this.tabMultiUse.SelectedTab = this.wfPage;
                                                EZWorkflowPanel.Instance.ReloadData();
                                            }
                                            return;
                                        }

                                        FlowService.OpenWorkflowItem(strProcessType, wfProcessID, false);
                                    }
                                    else if (ds != null && ds.Tables[0].Rows.Count > 1)
                                    {
                                        if (wfPage != null)
                                        {
                                            this.tabMultiUse.SelectedTab = this.wfPage;
                                            this.wfPanel.ShowWfList();
                                        }
                                    }
                                };

                                // Several lines read better left-aligned.
                                if (msgcount > 1)
                                {
                                    frmMsg.Label.TextAlign = ContentAlignment.MiddleLeft;
                                }
                                // The form grows by 50 pixels per message when needed: 3 messages
                                // ask for 150 pixels, used only if the form is shorter.
                                int msgHeight = 50 * msgcount;
                                if (msgHeight > frmMsg.Height)
                                {
                                    frmMsg.Height = msgHeight;
                                }

                                //显示消息
                                frmMsg.Show();
                            }));
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Write(ex);
                    }
                }
                finally
                {
                    // Without a window handle the timer is not restarted and polling stops.
                    if (this.IsHandleCreated)
                    {
                        this.BeginInvoke(new MethodInvoker(delegate()
                        {
                            timWfNotify.Start();
                        }));
                    }
                }
            }
        }
    }
}
