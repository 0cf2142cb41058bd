/*
 * BaseForm is a WinForms base form that gives every derived window a common look and CAD-aware
 * display behaviour. On load and show it applies an icon (the embedded default, replaced by a
 * logo.ico from the design directory when present) and a minimum padding. It sizes buttons, grids
 * and tree lists to a row height measured from the font, and can switch fonts to SimHei when a
 * login setting asks for it. Show and ShowDialog are routed through CadUtility, while Show2 and
 * ShowDialog2 keep the plain WinForms calls. The static helpers CheckSetIcon and CheckLocation
 * attach handlers to any form: they record shown forms in a list guarded by s_FormsLock and center
 * the form once on the CAD main window's screen.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using SYNEVAN.FenraDex.CADExt;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors;
using System.ComponentModel;
namespace SYNEVAN.FenraDex.Forms
{
    public class BaseForm : Form
    {
        /// <summary>
        /// Lazily created copy of the embedded form icon; it is built once inside SetIcon under
        /// s_IconLock and then cloned for every form.
        /// </summary>
        static Icon s_DefaultIcon = null;
        /// <summary>
        /// Loaded from logo.ico the first time the file exists; once set it is never reloaded, so
        /// replacing the file while running has no effect.
        /// </summary>
        static Icon s_LogoIcon = null;
        static object s_IconLock = new object();
        /// <summary>
        /// 打印机列表中表示“无”的项
        /// </summary>
        public const string DefaultID = "None";
        public static Form s_LatestForm = null; //最近一个显示的窗口
        /// <summary>
        /// -1 means not yet measured; the first call fixes the value for the whole process, using
        /// the font of whichever control asked first.
        /// </summary>
        static int s_DefaultRowHeight = -1;
        static Form s_OwnerOnReactivate = null;

        bool m_IsActivate = false;

        /// <summary>
        /// Filled by the Shown handler in CheckSetIcon and emptied by its Disposed handler; every
        /// access takes s_FormsLock.
        /// </summary>
        private static List<Form> s_VisibleForms = new List<Form>();
        internal static object s_FormsLock = new object();

        private System.ComponentModel.IContainer components = null;

        public BaseForm()
        {
            m_IsActivate = false;
            components = null;
            InitializeComponent();
        }
        /// <summary>
        /// 获取控件建议高度
        /// 一般的字和子控件高度比例是 1:1.2
        /// </summary>
        public static int GetDefaultRowHeight(Control ctr)
        {
            if (s_DefaultRowHeight <= 0)
            {
                using (Graphics g = ctr.CreateGraphics())
                {
                    // Measures one CJK glyph in the control's font and scales it by 1.4 (not the
                    // 1.2 in the summary), e.g. a glyph 18 px high gives 25.2, which
                    // Convert.ToInt32 rounds to 25.
                    s_DefaultRowHeight = Convert.ToInt32(g.MeasureString("国", ctr.Font).Height * 1.4);
                }
            }
            return s_DefaultRowHeight;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Init runs here and again in OnShown, so the icon and padding are applied even if a
            // subclass changed them between load and show.
            Init();
            ShowInTaskbar = true;
            // Walks the whole control tree, but it only changes anything when the login setting
            // enables the SimHei substitution.
            ResetGarbledControls(this);
        }
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            s_LatestForm = this;
            // Resizing happens on show rather than load, so controls added during a subclass's
            // OnLoad are included.
            AdjustIcChess();
            Init();
        }
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Only clears the field if no other form has been shown since, so closing an older
            // form does not wipe a newer one.
            if (s_LatestForm == this)
            {
                s_LatestForm = null;
            }
        }

        void Init()
        {
            // Errors are only logged, so a failure while setting the icon does not stop the form
            // from loading.
            try
            {
                SetIcon(this); 
                // A non-zero left padding is kept as a designer or subclass choice; only a zero
                // left padding is replaced with 4 on all sides.
                if (Padding.Left == 0)
                    Padding = new Padding(4);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }

        /// <summary>
        /// 设置主界面的图标
        /// </summary>
        /// <param name="frm"></param>
        public static void SetIcon(Form frm)
        {
            lock (s_IconLock)
            {
                if (s_DefaultIcon == null)
                {
                    // A throwaway BaseForm is created only to read the icon set in
                    // InitializeComponent; its constructor does not call SetIcon, so this does not
                    // recurse, and the icon is copied before the form is disposed.
                    using (BaseForm baseForm = new BaseForm())
                    {
                        s_DefaultIcon = new Icon(baseForm.Icon, baseForm.Icon.Size);
                    }
                }
                if (s_DefaultIcon != null)
                {
                    // Each form receives its own Icon instance, so disposing one form's icon does
                    // not affect the shared cache.
                    frm.Icon = new Icon(s_DefaultIcon, s_DefaultIcon.Size);
                }
                //设置桌面图标
                string logoIconPath = Path.Combine(BIMHelper.DesignDirectory, "logo.ico");
                if (s_LogoIcon == null && File.Exists(logoIconPath))
                {
                    s_LogoIcon = new Icon(logoIconPath);
                }
                // When the logo exists it overrides the default assigned just above.
                if (s_LogoIcon != null)
                {
                    frm.Icon = new Icon(s_LogoIcon, s_LogoIcon.Size);
                }
            }
            if (frm.Icon != null)
            {
                // WM_SETICON with wParam 0 (ICON_SMALL) pushes the icon to the native window;
                // reading frm.Handle creates the handle if it does not exist yet.
                BIMHelper.SendMessageA(frm.Handle, 0x80, 0, frm.Icon.Handle);      //WM_SETICON = &H80   
            }
        }
        void AdjustIcChess()
        {
            int defaultRowHeight = GetDefaultRowHeight(this);
            UpdateSize(this, defaultRowHeight);
        }
        /// <summary>
        /// Recurses through the control tree: TabControl is entered through its TabPages, grids,
        /// lists and buttons are styled and not descended into, and all other containers are walked
        /// child by child.
        /// </summary>
        void UpdateSize(Control ctr, int defaultRowHeight)
        {
            if (ctr == null) return;
            if (ctr is TabControl)
            {
                TabControl tabControl = ctr as TabControl;
                foreach (TabPage tabPage in tabControl.TabPages)
                {
                    UpdateSize(tabPage, defaultRowHeight);
                }
            }
            else
            {
                foreach (Control c in ctr.Controls)
                {
                    if (c is DevExpress.XtraGrid.GridControl)
                    {
                        DevExpress.XtraGrid.GridControl gridControl = c as DevExpress.XtraGrid.GridControl;
                        InitGridControl(gridControl);
                        continue;
                    }
                    else if (c is DataGridView)
                    {
                        InitDataGridView(c as DataGridView);
                        continue;
                    }
                    else if (c is DevExpress.XtraTreeList.TreeList)
                    {
                        InitTreeListView(c as DevExpress.XtraTreeList.TreeList);
                        continue;
                    }
                    else if (c is ListView)
                    {
                        InitListView(c as ListView);
                        continue;
                    }
                    else if (c is Button)
                    {
                        InitButtonStyle(c as Button, defaultRowHeight);
                        continue;
                    }
                    UpdateSize(c, defaultRowHeight);
                }
            }
        }

        #region DataGridView自适应
        public static void InitButtonStyle(Button btn, int defaultRowHeight)
        {
            int height = defaultRowHeight + 4;
            // Only wide buttons (width at least twice the height) are raised, and never shrunk.
            // E.g. with row height 25 the target is 29: a 75x23 button becomes 29 high, while a
            // 30x23 icon button is left alone.
            if (btn.Width >= btn.Height * 2 && btn.Height < height)//按钮的高小于应该的高
            {
                btn.Height = height;//就调整
            }
        }

        public static void InitDataGridView(DataGridView dgv)
        {
            SetRowHeight(dgv);
        }
        /// <summary>
        /// 作用: 根据字体的大小设置datagridview控件的各行高度
        /// </summary>
        public static void SetRowHeight(DataGridView dgv)
        {
            if (dgv == null) return;
            // Uses the process-wide cached height, so the grid's own font only matters if it is
            // the first control measured.
            int rowHeight = GetDefaultRowHeight(dgv);
            dgv.RowTemplate.Height = rowHeight;//控件各行高
            foreach (DataGridViewColumn col in dgv.Columns)//列循环，控件的列多少，此循环执行多少次
            {
                if (string.IsNullOrEmpty(col.HeaderText)) continue;
                // Headers of exactly three or four characters get a minimum width of 120 or 135
                // px; headers of any other length keep their width.
                if (col.HeaderText.Length == 3 && col.Width < 120)
                {
                    col.Width = 120;
                }
                else if (col.HeaderText.Length == 4 && col.Width < 135)
                {
                    col.Width = 135;
                }
            }
        }

        public static void SetRowHeight(DevExpress.XtraGrid.Views.Grid.GridView gv)
        {
            if (gv == null) return;
            int rowHeight = GetDefaultRowHeight(gv.GridControl);
            // Group rows use the same height as data rows.
            gv.RowHeight = rowHeight;
            gv.GroupRowHeight = rowHeight;
        }
        public static void SetRowHeight(DevExpress.XtraTreeList.TreeList treeList)
        {
            if (treeList == null) return;
            int rowHeight = GetDefaultRowHeight(treeList);
            treeList.RowHeight = rowHeight;
        }

        public static void SetParentPadding(Control ctr)
        {
            if (ctr.Parent != null)
            {
                // Padding.All is -1 when the sides differ, so a parent with mixed padding is also
                // reset to a uniform 4.
                if (ctr.Parent.Padding.All < 4)
                    ctr.Parent.Padding = new Padding(4);
            }
        }
        #endregion

        /// <summary>
        /// 显示列表的样式设置
        /// </summary>
        /// <param name="listView"></param>
        public static void InitListView(ListView listView)
        {
        }
        #region 树列表
        /// <summary>
        /// 树列表显示样式设置
        /// </summary>
        /// <param name="treeList"></param>
        public static void InitTreeListView(DevExpress.XtraTreeList.TreeList treeList)
        {
            if (treeList == null) return;
            //取消显示前面的空白
            treeList.OptionsView.ShowIndicator = false;
            //使用自定义的显示LookAndFeel 
            treeList.LookAndFeel.UseWindowsXPTheme = false;
            treeList.LookAndFeel.UseDefaultLookAndFeel = false;
            treeList.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
            treeList.Appearance.TreeLine.BackColor = Color.White;
            treeList.Appearance.TreeLine.Options.UseBackColor = true;
            treeList.Appearance.VertLine.BackColor = Color.LightGray;
            treeList.Appearance.VertLine.Options.UseBackColor = true;
            treeList.Appearance.HorzLine.BackColor = Color.LightGray;
            treeList.Appearance.HorzLine.Options.UseBackColor = true;
            SetRowHeight(treeList);
            SetParentPadding(treeList);
        }
        #endregion
        #region DevExpress组件的统一显示样式 GridControl
        /// <summary>
        /// DevExpress.XtraGrid.GridControl的显示样式
        /// 统一显示样式，一般包括关闭过滤、菜单及指示列，
        /// 设置表头、空白区及页脚的显示和行高
        /// </summary>
        public static void InitGridControl(DevExpress.XtraGrid.GridControl gc)
        {
            if (gc == null) return;
            gc.LookAndFeel.UseWindowsXPTheme = false;
            gc.LookAndFeel.UseDefaultLookAndFeel = true;
            // Only views that are GridView are styled; other view types in the collection are
            // skipped.
            foreach (DevExpress.XtraGrid.Views.Base.BaseView view in gc.Views)
            {
                DevExpress.XtraGrid.Views.Grid.GridView gridView = view as DevExpress.XtraGrid.Views.Grid.GridView;
                if (gridView != null)
                {
                    gridView.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Flat;
                    gridView.PaintStyleName = "Flat";
                    gridView.Appearance.HeaderPanel.BackColor = System.Drawing.SystemColors.Control;
                    gridView.Appearance.HeaderPanel.BackColor2 = System.Drawing.SystemColors.ControlLight;
                    gridView.Appearance.HeaderPanel.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
                    gridView.Appearance.HeaderPanel.Options.UseBackColor = true;
                    gridView.Appearance.Empty.BackColor = System.Drawing.SystemColors.AppWorkspace;
                    gridView.Appearance.Empty.Options.UseBackColor = true;
                    gridView.OptionsView.ShowIndicator = false;
                    gridView.OptionsSelection.MultiSelectMode = DevExpress.XtraGrid.Views.Grid.GridMultiSelectMode.RowSelect;
                    gridView.OptionsMenu.EnableColumnMenu = false;
                    gridView.OptionsMenu.EnableFooterMenu = false;
                    gridView.OptionsMenu.EnableGroupPanelMenu = false;
                    gridView.OptionsFilter.AllowFilterEditor = false;
                    gridView.OptionsFilter.AllowMRUFilterList = false;
                    gridView.OptionsFilter.AllowColumnMRUFilterList = false;
                    gridView.Appearance.FooterPanel.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
                    gridView.Appearance.FooterPanel.Options.UseTextOptions = true;
                    // Only columns that exist at this point lose filtering; columns added later
                    // keep their default filter options.
                    foreach (DevExpress.XtraGrid.Columns.GridColumn col in gridView.Columns)
                    {
                        col.OptionsFilter.AllowAutoFilter = false;
                        col.OptionsFilter.AllowFilter = false;
                    }
                    SetRowHeight(gridView);
                }
            }
        }
        #endregion
        public void SetFormSize(int width, int height)
        {
            Size = new Size(width, height);
            SetCenter();
        }

        public void SetCenter()
        {
            // Centers using the primary screen's working area size but not its origin, e.g. a
            // 1920x1040 area and an 800x600 form give location (560, 220).
            Rectangle workRect = Screen.PrimaryScreen.WorkingArea;
            Location = new Point((workRect.Width - Width) / 2,
                                    (workRect.Height - Height) / 2);
            // This is BaseForm's own Refresh, so the icon is reapplied as well.
            Refresh();
        }

        public bool IsActivated
        {
            get { return m_IsActivate; }
            protected set { m_IsActivate = value; }
        }
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            // IsActivated follows the Activated and Deactivate events, so it is true only while
            // this form has focus.
            m_IsActivate = true;
            s_OwnerOnReactivate = this;
            Progress.Active();
        }
        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
            m_IsActivate = false;
        }
        public static void ShowActivated()
        {
            try
            {
            }
            catch
            {
            }
        }

        public static void ResetGarbledControls(Control ctr)
        {
            if (ctr == null)
                return;
            var info = LoginInfo.s_Instance;
            // The font substitution runs only when a login instance exists and GarbledChecked is
            // 1; otherwise the method returns without recursing.
            bool markChecked = info != null && info.GarbledChecked == 1;
            try
            {
                if (markChecked)
                {
                    if (ctr is Label
                        || ctr is Button
                        || ctr is CheckBox
                        || ctr is RadioButton
                        || ctr is TextBox
                        || ctr is ComboBox
                        || ctr is ListBox
                        || ctr is ListView
                        || ctr is TreeView
                        || ctr is DataGridView
                        || ctr is TabPage
                        || ctr is GroupBox
                        || ctr is DevExpress.XtraGrid.GridControl
                        || ctr is BaseEdit)
                    {
                        var font = ctr.Font;
                        // Only the family changes; size, style, unit, GDI charset and vertical
                        // flag are carried over from the current font.
                        if (!string.Equals(font.Name, "SimHei", StringComparison.OrdinalIgnoreCase))
                        {
                            ctr.Font = new Font("SimHei", font.Size, font.Style, font.Unit, font.GdiCharSet, font.GdiVerticalFont);
                        }
                    }
                    else if(ctr is UserControl && ctr.FindForm() is BaseForm)
                    {
                        var font = ctr.Font;
                        string fontFamiliy = "SimHei";
                        if (!string.Equals(font.Name, fontFamiliy, StringComparison.OrdinalIgnoreCase))
                        {
                            ctr.Font = new Font(fontFamiliy, font.Size, font.Style, font.Unit, font.GdiCharSet, font.GdiVerticalFont);
                        }
                    }

                    // The recursion is inside the markChecked branch, so children are visited only
                    // when the substitution is active.
                    if (ctr is TabControl)
                    {
                        TabControl tabControl = ctr as TabControl;
                        foreach (TabPage t in tabControl.TabPages)
                        {
                            ResetGarbledControls(t);
                        }
                    }
                    else
                    {
                        foreach (Control t in ctr.Controls)
                        {
                            ResetGarbledControls(t);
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
        /// 显示方式非模态，在CAD下会挡住CAD（不常用）
        /// </summary>
        public void Show2()
        {
            base.Show();
        }
        /// <summary>
        /// 显示方式非模态，在CAD下会挡住CAD（不常用）
        /// </summary>
        public void Show2(IWin32Window owner)
        {
            base.Show(owner);
        }
        public DialogResult ShowDialog2()
        {
            return base.ShowDialog();
        }

        public DialogResult ShowDialog2(IWin32Window owner)
        {
            return base.ShowDialog(owner);
        }
        /// <summary>
        /// Declared with new rather than override, so these wrappers run only when called through a
        /// BaseForm-typed reference; a call through a Form reference uses plain WinForms Show.
        /// </summary>
        public new void Show()
        {
            CadUtility.ShowModelessDialog(this);
        }

        public new void Show(IWin32Window owner)
        {
            CadUtility.ShowModelessDialog(owner, this);
        }

        public new DialogResult ShowDialog()
        {
            return CadUtility.ShowModalDialog(this);
        }

        public new DialogResult ShowDialog(IWin32Window owner)
        {
            return CadUtility.ShowModalDialog(owner, this);
        }

        /// <summary>
        /// Values assigned through a BaseForm reference are ignored and the getter reports
        /// base.TopMost; assigning through a Form reference still reaches the base property.
        /// </summary>
        public new bool TopMost
        {
            //cad环境下层级要和CAD一致
            get { return base.TopMost; }
            set
            {
            }
        }

        public new void Refresh()
        {
            // Every refresh reapplies the icon, including the one OnVisibleChanged triggers each
            // time the form becomes visible.
            SetIcon(this);
            base.Refresh();
        }
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible)
            {
                Refresh();
            }
        }

        internal static void CheckLocation(Form frm)
        {
            // The handler detaches itself on its first run, so only the first visibility change
            // recenters the form.
            frm.VisibleChanged += CenterOnMainWindow;
        }

        static void CenterOnMainWindow(object sender, EventArgs e)
        {
            //限制起始时显示在CAD区域，更改至居中显示
            if (sender is Form)
            {
                var f = sender as Form;
                IntPtr mainWin = CadUtility.GetMainWindowHandle();
                // The form is repositioned only when both the form's current screen and the CAD
                // window's screen are found.
                Screen screen1 = Screen.FromPoint(f.Location);
                Screen screen2 = Screen.FromHandle(mainWin);
                if (screen1 != null && screen2 != null)
                {
                    // Centers within the CAD window's screen, including its offset, e.g. a working
                    // area at X=1920, 1920 wide, and an 800-wide form gives X = 1920 + 560 = 2480.
                    f.Location = new Point(
                        screen2.WorkingArea.X + (screen2.WorkingArea.Width - f.Width) / 2,
                        screen2.WorkingArea.Y + (screen2.WorkingArea.Height - f.Height) / 2);
                }
                f.VisibleChanged -= CenterOnMainWindow;
            }
        }

        internal static void CheckSetIcon(Form frm)
        {
            // A BaseForm sets its own icon in Init, so the extra Shown handler is attached only to
            // other form types.
            if (!(frm is BaseForm))
                frm.Shown += (s, e) =>
                {
                    SetIcon(frm);
                };
            frm.Shown += (s, e) => //窗口显示时触发
            {
                // Every tracked form calls CadApp.Active(false) when first shown, before the form
                // is added to the list.
                CadApp.Active(false);
                lock (s_FormsLock)
                {
                    s_VisibleForms.Add(frm);
                }
            };
            // Removal happens on Disposed rather than on close, so hidden forms stay in the list;
            // GetVisibleForms filters them out by Visible.
            frm.Disposed += (s, e) =>
            {
                lock (s_FormsLock)
                {
                    s_VisibleForms.Remove(frm);
                }
            };
        }
        /// <summary>
        /// 获取可见的窗口
        /// </summary>
        /// <param name="ignoreForm">不计入结果的窗口</param>
        /// <returns></returns>
        public static List<Form> GetVisibleForms(Form ignoreForm)
        {
            // Returns a new list, so callers can iterate it after the lock is released.
            List<Form> forms = new List<Form>();
            lock (s_FormsLock)
            {
                foreach (var frm in s_VisibleForms)
                {
                    // The caller's own form and FrmNotify windows are never counted as visible.
                    if (frm == ignoreForm || frm is FrmNotify)
                    {
                        continue;
                    }
                    // The handle and disposal checks exclude forms that are tracked but not yet
                    // created or already torn down.
                    if (frm.Visible && frm.IsHandleCreated && !frm.IsDisposed)
                    {
                        forms.Add(frm);
                    }
                }
                return forms;
            }
        }
        public static Form GetVisibleForm(Form ignoreForm)
        {
            // The lock is re-entrant for the same thread, so taking it again inside
            // GetVisibleForms does not deadlock.
            lock (s_FormsLock)
            {
                var forms = GetVisibleForms(ignoreForm);
                // Returns the last form added among those still visible, or null when none
                // qualify.
                return forms.Count > 0 ? forms[forms.Count - 1] : null;
            }
        }

        protected override void Dispose(bool disposing)
        {
          if(disposing && components != null)
            {
                components.Dispose();
            }
          base.Dispose(disposing); 
        }

        /// <summary>
        /// The icon assigned here from the resources is the one SetIcon copies into s_DefaultIcon.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BaseForm));
            this.SuspendLayout();
            // 
            // BaseForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(426, 393);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "BaseForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "测试窗口";
            this.ResumeLayout(false);

        }
    }
}
