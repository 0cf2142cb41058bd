// Small working replacement of the DevExpress WinForms controls, built on WinForms: GridControl and GridView
// (DevExpress.XtraGrid, .Views.Grid, .Views.Grid.ViewInfo) over a DataGridView in virtual mode — group rows, sorting on
// header click, footer summaries, in-place editors made from the columns' repository items, and the view's events
// raised when the user focuses, edits, clicks or the grid paints a cell.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using DevExpress.Data;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraGrid
{
    /// <summary>The navigator bar of a grid control (not shown).</summary>
    public class GridControlNavigator : Control { }

    /// <summary>A control that shows its MainView over its DataSource (a DataTable, DataView or DataSet).</summary>
    public class GridControl : Control, ISupportInitialize
    {
        public const int InvalidRowHandle = int.MinValue;

        private object dataSource;
        private BaseView mainView;
        private readonly ViewRepositoryCollection views = new ViewRepositoryCollection();
        private readonly RepositoryItemCollection repositoryItems = new RepositoryItemCollection();
        private readonly GridControlNavigator navigator = new GridControlNavigator();
        private readonly UserLookAndFeel lookAndFeel = new UserLookAndFeel();

        public GridControl() { Size = new Size(400, 200); }

        public object DataSource
        {
            get { return dataSource; }
            set
            {
                dataSource = value;
                foreach (BaseView v in AllViews()) v.OnDataSourceChanged();
            }
        }

        public BaseView MainView
        {
            get { return mainView; }
            set
            {
                if (mainView == value) return;
                mainView = value;
                Controls.Clear();
                if (mainView == null) return;
                views.Add(mainView);
                if (mainView.GridControl != this) mainView.GridControl = this;
                Control c = mainView.ViewControl;
                if (c != null)
                {
                    c.Dock = DockStyle.Fill;
                    Controls.Add(c);
                }
            }
        }

        public ViewRepositoryCollection ViewCollection { get { return views; } }
        public ViewRepositoryCollection Views { get { return views; } }
        public RepositoryItemCollection RepositoryItems { get { return repositoryItems; } }
        /// <summary>
        /// The navigator is never added to the control's children, so it never appears, unlike
        /// DevExpress, which shows the embedded navigator under the grid when it is turned on.
        /// </summary>
        public GridControlNavigator EmbeddedNavigator { get { return navigator; } }
        /// <summary>
        /// The look and feel is only held here; the grid keeps the plain WinForms look, while
        /// DevExpress paints the grid with the skin or style chosen here.
        /// </summary>
        public UserLookAndFeel LookAndFeel { get { return lookAndFeel; } }
        public ToolTipController ToolTipController { get; set; }

        public void BeginUpdate() { mainView?.BeginUpdate(); }
        public void EndUpdate() { mainView?.EndUpdate(); }
        /// <summary>
        /// Both do nothing in this stub; in DevExpress they bracket initialization so the control
        /// applies its settings once, at EndInit.
        /// </summary>
        public void BeginInit() { }
        public void EndInit() { }

        /// <summary>Reads the rows of the data source again.</summary>
        public void RefreshDataSource()
        {
            foreach (BaseView v in AllViews()) v.RefreshData();
        }

        private List<BaseView> AllViews()
        {
            var list = new List<BaseView>();
            foreach (BaseView v in views) if (v.GridControl == this) list.Add(v);
            if (mainView != null && !list.Contains(mainView)) list.Add(mainView);
            return list;
        }
    }
}

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
    public class GridRowInfo
    {
        public int RowHandle { get; internal set; }
        public virtual bool IsGroupRow { get { return false; } }
    }

    public class GridGroupRowInfo : GridRowInfo
    {
        public override bool IsGroupRow { get { return true; } }
        public string GroupText { get; set; }
    }

    /// <summary>What lies under a point of the grid: a row (handle) and a column, or nothing.</summary>
    public class GridHitInfo
    {
        public int RowHandle { get; internal set; } = GridControl.InvalidRowHandle;
        public GridColumn Column { get; internal set; }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    /// <summary>
    /// Only None and CellFocus exist in this stub, and the view never reads FocusRectStyle;
    /// DevExpress also has row focus styles and draws the focus rectangle to match the chosen one.
    /// </summary>
    public enum DrawFocusRectStyle { None, CellFocus }

    /// <summary>
    /// RowSelect is the only mode in this stub; DevExpress also has cell selection and check-box
    /// row selection.
    /// </summary>
    public enum GridMultiSelectMode { RowSelect }

    public class GridOptionsBehavior
    {
        public bool AutoExpandAllGroups { get; set; }
        public bool AutoPopulateColumns { get; set; } = true;
        /// <summary>Whether cells open their editors (read when the user clicks).</summary>
        public bool Editable { get; set; } = true;
    }

    /// <summary>
    /// The view never reads these flags, since it has no filter editor or filter lists; in
    /// DevExpress they turn on the filter editor and the lists of recently used filters.
    /// </summary>
    public class GridOptionsFilter
    {
        public bool AllowColumnMRUFilterList { get; set; } = true;
        public bool AllowFilterEditor { get; set; } = true;
        public bool AllowMRUFilterList { get; set; } = true;
    }

    /// <summary>
    /// The view shows no column, footer or group panel menus, so these flags change nothing here;
    /// DevExpress uses them to enable those context menus.
    /// </summary>
    public class GridOptionsMenu
    {
        public bool EnableColumnMenu { get; set; } = true;
        public bool EnableFooterMenu { get; set; } = true;
        public bool EnableGroupPanelMenu { get; set; } = true;
    }

    public class GridOptionsSelection
    {
        private readonly Action changed;
        private bool multiSelect;
        internal GridOptionsSelection(Action changed) { this.changed = changed; }
        public bool EnableAppearanceFocusedCell { get; set; } = true;
        public bool MultiSelect { get { return multiSelect; } set { multiSelect = value; changed(); } }
        public GridMultiSelectMode MultiSelectMode { get; set; }
    }

    public class GridOptionsView
    {
        private readonly Action changed;
        private bool columnAutoWidth = true, showBands = true, showColumnHeaders = true, showFooter, showGroupedColumns,
            showIndicator = true, showVertLines = true;
        internal GridOptionsView(Action changed) { this.changed = changed; }
        /// <summary>
        /// AllowCellMerge, AutoCalcPreviewLineCount, ShowAutoFilterRow, ShowGroupPanel and
        /// ShowPreview only hold their values here, because this view draws no merged cells,
        /// preview text, auto filter row or group panel, all of which DevExpress shows when they
        /// are set.
        /// </summary>
        public bool AllowCellMerge { get; set; }
        public bool AutoCalcPreviewLineCount { get; set; }
        public bool ShowAutoFilterRow { get; set; }
        public bool ShowGroupPanel { get; set; } = true;
        public bool ShowPreview { get; set; }
        public bool ColumnAutoWidth { get { return columnAutoWidth; } set { columnAutoWidth = value; changed(); } }
        public bool ShowBands { get { return showBands; } set { showBands = value; changed(); } }
        public bool ShowColumnHeaders { get { return showColumnHeaders; } set { showColumnHeaders = value; changed(); } }
        public bool ShowFooter { get { return showFooter; } set { showFooter = value; changed(); } }
        public bool ShowGroupedColumns { get { return showGroupedColumns; } set { showGroupedColumns = value; changed(); } }
        public bool ShowIndicator { get { return showIndicator; } set { showIndicator = value; changed(); } }
        public bool ShowVertLines { get { return showVertLines; } set { showVertLines = value; changed(); } }
    }

    /// <summary>
    /// Only three appearances exist in this stub, and only their back colors (and the footer's
    /// alignment) are used; DevExpress has many more, for rows, group rows, focused rows and so on,
    /// and applies their fonts and fore colors too.
    /// </summary>
    public class GridViewAppearances
    {
        public AppearanceObject Empty { get; } = new AppearanceObject();
        public AppearanceObject FooterPanel { get; } = new AppearanceObject();
        public AppearanceObject HeaderPanel { get; } = new AppearanceObject();
    }

    public class RowCellStyleEventArgs : EventArgs
    {
        public RowCellStyleEventArgs(int rowHandle, GridColumn column, AppearanceObject appearance) { RowHandle = rowHandle; Column = column; Appearance = appearance; }
        public int RowHandle { get; private set; }
        public GridColumn Column { get; private set; }
        public AppearanceObject Appearance { get; private set; }
    }

    public delegate void RowCellStyleEventHandler(object sender, RowCellStyleEventArgs e);

    public class CustomRowCellEditEventArgs : EventArgs
    {
        public CustomRowCellEditEventArgs(int rowHandle, GridColumn column, RepositoryItem item) { RowHandle = rowHandle; Column = column; RepositoryItem = item; }
        public int RowHandle { get; private set; }
        public GridColumn Column { get; private set; }
        public RepositoryItem RepositoryItem { get; set; }
    }

    public delegate void CustomRowCellEditEventHandler(object sender, CustomRowCellEditEventArgs e);

    /// <summary>Rows and columns shown in a DataGridView (virtual mode) inside the grid control.</summary>
    public class GridView : ColumnView
    {
        private sealed class Grid : DataGridView
        {
            public Grid() { DoubleBuffered = true; }
        }

        private sealed class GroupRow
        {
            public GridColumn Column;
            public object Value;
            public int Level, Count;
            public string Key;
        }

        private readonly Panel host = new Panel();
        private readonly Grid grid = new Grid();
        private readonly Panel footer = new Panel();
        private readonly Panel bandStrip = new Panel();
        private readonly List<int> display = new List<int>();
        private readonly List<GroupRow> groups = new List<GroupRow>();
        private readonly HashSet<string> expanded = new HashSet<string>();
        private readonly HashSet<string> collapsed = new HashSet<string>();
        private bool syncPending, columnsDirty = true, movingCurrent, keepLayout;
        private int rowHeight = -1;
        private readonly RepositoryItemTextEdit defaultEdit = new RepositoryItemTextEdit();

        private BaseEdit activeEditor;
        private readonly List<BaseEdit> retired = new List<BaseEdit>();
        private int editHandle;
        private GridColumn editColumn;
        private object editInitial;
        private DateTime editOpened;

        public GridView()
        {
            OptionsBehavior = new GridOptionsBehavior();
            OptionsSelection = new GridOptionsSelection(() => grid.MultiSelect = OptionsSelection.MultiSelect);
            OptionsView = new GridOptionsView(LayoutChanged);
            OptionsFilter = new GridOptionsFilter();
            OptionsMenu = new GridOptionsMenu();
            Appearance = new GridViewAppearances();

            grid.VirtualMode = true;
            grid.AllowUserToAddRows = false;
            grid.AllowUserToDeleteRows = false;
            grid.AllowUserToResizeRows = false;
            grid.ReadOnly = true;
            grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            grid.MultiSelect = false;
            grid.AutoGenerateColumns = false;
            grid.Dock = DockStyle.Fill;
            grid.BackgroundColor = SystemColors.Window;
            grid.BorderStyle = System.Windows.Forms.BorderStyle.None;
            grid.RowHeadersWidth = 24;
            grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            grid.ColumnHeadersHeight = 24;
            grid.EditMode = DataGridViewEditMode.EditProgrammatically;
            grid.CellValueNeeded += Grid_CellValueNeeded;
            grid.CellFormatting += Grid_CellFormatting;
            grid.CellPainting += Grid_CellPainting;
            grid.RowPrePaint += Grid_RowPrePaint;
            grid.CurrentCellChanged += Grid_CurrentCellChanged;
            grid.CellMouseDown += Grid_CellMouseDown;
            grid.CellMouseClick += Grid_CellMouseClick;
            grid.ColumnHeaderMouseClick += Grid_ColumnHeaderMouseClick;
            grid.MouseClick += (s, e) => RaiseClick();
            grid.MouseDoubleClick += Grid_MouseDoubleClick;
            grid.KeyDown += Grid_KeyDown;
            grid.KeyPress += Grid_KeyPress;
            grid.MouseMove += Grid_MouseMove;
            grid.Scroll += (s, e) => { CloseEditor(true); footer.Invalidate(); bandStrip.Invalidate(); };
            grid.ColumnWidthChanged += Grid_ColumnWidthChanged;
            grid.HandleCreated += (s, e) => SyncNow();
            grid.DataError += (s, e) => { e.ThrowException = false; };

            footer.Dock = DockStyle.Bottom;
            footer.Height = 22;
            footer.Visible = false;
            footer.Paint += Footer_Paint;
            bandStrip.Dock = DockStyle.Top;
            bandStrip.Height = 22;
            bandStrip.Visible = false;
            bandStrip.Paint += BandStrip_Paint;
            host.Controls.Add(grid);
            host.Controls.Add(footer);
            host.Controls.Add(bandStrip);
        }

        #region options and appearance
        public GridViewAppearances Appearance { get; private set; }
        public GridOptionsBehavior OptionsBehavior { get; private set; }
        public GridOptionsFilter OptionsFilter { get; private set; }
        public GridOptionsMenu OptionsMenu { get; private set; }
        public GridOptionsSelection OptionsSelection { get; private set; }
        public GridOptionsView OptionsView { get; private set; }
        public DrawFocusRectStyle FocusRectStyle { get; set; }
        public int RowHeight { get { return rowHeight; } set { rowHeight = value; LayoutChanged(); } }
        /// <summary>
        /// Only stored: group rows here are as tall as data rows, whereas DevExpress gives group
        /// rows this height when it is positive.
        /// </summary>
        public int GroupRowHeight { get; set; } = -1;
        #endregion

        #region events
        /// <summary>
        /// Raised here from cell formatting, not painting: a handler can only change the appearance
        /// and the display text, and the DataGridView still draws the cell, while DevExpress passes
        /// the graphics so a handler can paint the cell itself and mark it handled.
        /// </summary>
        public event RowCellCustomDrawEventHandler CustomDrawCell;
        public event RowObjectCustomDrawEventHandler CustomDrawGroupRow;
        public event CustomRowCellEditEventHandler CustomRowCellEditForEditing;
        /// <summary>
        /// Raised in this stub only after a header click sorts the view; DevExpress raises it
        /// whenever a sort finishes, including one set in code.
        /// </summary>
        public event EventHandler EndSorting;
        public event RowCellStyleEventHandler RowCellStyle;
        #endregion

        internal override Control ViewControl { get { return host; } }

        /// <summary>The columns shown, in their order.</summary>
        public GridColumnCollection VisibleColumns
        {
            get
            {
                var list = new GridColumnCollection(null);
                foreach (GridColumn c in ShownColumns()) list.Add(c);
                return list;
            }
        }

        protected virtual List<GridColumn> ShownColumns()
        {
            var list = new List<GridColumn>();
            foreach (GridColumn c in Columns)
                if (c.Visible && (c.GroupIndex < 0 || OptionsView.ShowGroupedColumns)) list.Add(c);
            var order = new Dictionary<GridColumn, int>();
            for (int i = 0; i < list.Count; i++) order[list[i]] = i;
            list.Sort((a, b) => a.VisibleIndex != b.VisibleIndex ? a.VisibleIndex.CompareTo(b.VisibleIndex) : order[a].CompareTo(order[b]));
            return list;
        }

        public override void Focus() { grid.Focus(); }

        protected override bool IsGroupHandle(int handle) { return handle < 0 && handle != InvalidRowHandle && -handle <= groups.Count; }

        public void ExpandAllGroups()
        {
            EnsureData();
            BuildDisplay();
            foreach (GroupRow g in groups) { expanded.Add(g.Key); collapsed.Remove(g.Key); }
            OnRowsChanged();
        }

        #region syncing the DataGridView
        private void LayoutChanged()
        {
            if (keepLayout) return;
            columnsDirty = true;
            RequestSync();
        }

        internal override void OnColumnsChanged() { LayoutChanged(); }

        protected override void OnRowsChanged() { RequestSync(); }

        protected override void OnRowValuesChanged()
        {
            if (grid.IsHandleCreated) { grid.Invalidate(); footer.Invalidate(); }
        }

        protected override void OnEndUpdate()
        {
            base.OnEndUpdate();
            RequestSync();
        }

        protected override bool PostToUiThread(Action action)
        {
            if (!grid.IsHandleCreated || !grid.InvokeRequired) return false;
            grid.BeginInvoke(action);
            return true;
        }

        private void RequestSync()
        {
            if (IsUpdateLocked || !grid.IsHandleCreated || syncPending) return;
            syncPending = true;
            grid.BeginInvoke(new MethodInvoker(SyncNow));
        }

        private void SyncNow()
        {
            syncPending = false;
            if (IsUpdateLocked || grid.IsDisposed) return;
            CloseEditor(true);
            if (columnsDirty)
            {
                // Rebuilding the columns moves the grid's current cell by itself; the focused row stays.
                movingCurrent = true;
                try { SyncColumns(); }
                finally { movingCurrent = false; }
            }
            SyncRows();
        }

        private void SyncColumns()
        {
            columnsDirty = false;
            grid.SuspendLayout();
            grid.Columns.Clear();
            int frozenUntil = -1;
            var shown = ShownColumns();
            for (int i = 0; i < shown.Count; i++)
            {
                GridColumn c = shown[i];
                var dc = new DataGridViewTextBoxColumn
                {
                    Tag = c,
                    HeaderText = c.Caption,
                    Name = c.FieldName,
                    Width = Math.Max(c.Width, 5),
                    SortMode = DataGridViewColumnSortMode.Programmatic,
                    ReadOnly = true,
                    Resizable = c.OptionsColumn.FixedWidth || !c.OptionsColumn.AllowSize ? DataGridViewTriState.False : DataGridViewTriState.True,
                };
                if (c.AppearanceHeader.Options.UseTextOptions || c.AppearanceHeader.TextOptions.HAlignment != HorzAlignment.Default)
                    dc.HeaderCell.Style.Alignment = AppearanceObject.ToAlignment(c.AppearanceHeader.TextOptions.HAlignment);
                if (c.AppearanceHeader.Options.UseForeColor) dc.HeaderCell.Style.ForeColor = c.AppearanceHeader.ForeColor;
                c.AppearanceCell.ApplyTo(dc.DefaultCellStyle);
                if (c.SortOrder != ColumnSortOrder.None)
                    dc.HeaderCell.SortGlyphDirection = c.SortOrder == ColumnSortOrder.Ascending ? SortOrder.Ascending : SortOrder.Descending;
                if (OptionsView.ColumnAutoWidth && (c.OptionsColumn.FixedWidth || !c.OptionsColumn.AllowSize)) dc.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                if (c.Fixed == FixedStyle.Left) frozenUntil = i;
                grid.Columns.Add(dc);
            }
            for (int i = 0; i <= frozenUntil; i++) grid.Columns[i].Frozen = true;
            grid.AutoSizeColumnsMode = OptionsView.ColumnAutoWidth ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None;
            if (OptionsView.ColumnAutoWidth)
                foreach (DataGridViewColumn dc in grid.Columns) if (dc.AutoSizeMode != DataGridViewAutoSizeColumnMode.None) dc.FillWeight = Math.Max(1, ((GridColumn)dc.Tag).Width);
            grid.ColumnHeadersVisible = OptionsView.ShowColumnHeaders;
            grid.RowHeadersVisible = OptionsView.ShowIndicator;
            grid.MultiSelect = OptionsSelection.MultiSelect;
            grid.CellBorderStyle = OptionsView.ShowVertLines ? DataGridViewCellBorderStyle.Single : DataGridViewCellBorderStyle.SingleHorizontal;
            if (rowHeight > 0) grid.RowTemplate.Height = rowHeight;
            AppearanceObject head = Appearance.HeaderPanel;
            if (head.Options.UseBackColor && !head.BackColor.IsEmpty)
            {
                grid.EnableHeadersVisualStyles = false;
                grid.ColumnHeadersDefaultCellStyle.BackColor = head.BackColor;
            }
            if (Appearance.Empty.Options.UseBackColor && !Appearance.Empty.BackColor.IsEmpty) grid.BackgroundColor = Appearance.Empty.BackColor;
            footer.Visible = OptionsView.ShowFooter && HasSummaries();
            bandStrip.Visible = OptionsView.ShowBands && BandCaptions().Count > 0;
            grid.ResumeLayout();
        }

        private void SyncRows()
        {
            EnsureData();
            BuildDisplay();
            movingCurrent = true;
            try
            {
                if (grid.RowCount != display.Count) grid.RowCount = display.Count;
                if (rowHeight > 0) foreach (DataGridViewRow r in grid.Rows) if (r.Height != rowHeight) r.Height = rowHeight;
                ShowFocusedRow();
            }
            finally { movingCurrent = false; }
            grid.Invalidate();
            footer.Invalidate();
            bandStrip.Invalidate();
        }

        private List<GridColumn> GroupColumns()
        {
            var list = new List<GridColumn>();
            foreach (GridColumn c in Columns) if (c.GroupIndex >= 0) list.Add(c);
            list.Sort((a, b) => a.GroupIndex.CompareTo(b.GroupIndex));
            return list;
        }

        private void BuildDisplay()
        {
            display.Clear();
            groups.Clear();
            var rows = Rows;
            var groupCols = GroupColumns();
            if (groupCols.Count == 0)
            {
                for (int i = 0; i < rows.Count; i++) display.Add(i);
                return;
            }
            AddGroupLevel(rows, groupCols, 0, rows.Count, 0, string.Empty);
        }

        private void AddGroupLevel(List<DataRow> rows, List<GridColumn> groupCols, int start, int end, int level, string parentKey)
        {
            GridColumn col = groupCols[level];
            int i = start;
            while (i < end)
            {
                object v = FieldValue(rows[i], col);
                int j = i + 1;
                while (j < end && CompareValues(FieldValue(rows[j], col), v) == 0) j++;
                var g = new GroupRow { Column = col, Value = v, Level = level, Count = j - i, Key = parentKey + "\u0001" + Convert.ToString(v, CultureInfo.InvariantCulture) };
                groups.Add(g);
                display.Add(-groups.Count);
                if (IsExpanded(g))
                {
                    if (level + 1 < groupCols.Count) AddGroupLevel(rows, groupCols, i, j, level + 1, g.Key);
                    else for (int k = i; k < j; k++) display.Add(k);
                }
                i = j;
            }
        }

        private bool IsExpanded(GroupRow g)
        {
            if (expanded.Contains(g.Key)) return true;
            if (collapsed.Contains(g.Key)) return false;
            return OptionsBehavior.AutoExpandAllGroups;
        }

        private int DisplayIndexOf(int handle) { return display.IndexOf(handle); }

        private int HandleAt(int displayIndex) { return displayIndex >= 0 && displayIndex < display.Count ? display[displayIndex] : InvalidRowHandle; }

        private GroupRow GroupOf(int handle) { return IsGroupHandle(handle) ? groups[-handle - 1] : null; }

        protected override void OnFocusedRowMoved()
        {
            if (movingCurrent || !grid.IsHandleCreated) return;
            int h = FocusedRowHandle;
            if (h >= 0 && DisplayIndexOf(h) < 0 && groups.Count > 0)
            {
                // The focused row lies in a collapsed group: open the groups above it.
                DataRow row = GetDataRow(h);
                string key = string.Empty;
                foreach (GridColumn c in GroupColumns())
                {
                    key += "\u0001" + Convert.ToString(row == null ? null : FieldValue(row, c), CultureInfo.InvariantCulture);
                    expanded.Add(key);
                    collapsed.Remove(key);
                }
                RequestSync();
                return;
            }
            movingCurrent = true;
            try { ShowFocusedRow(); }
            finally { movingCurrent = false; }
        }

        private void ShowFocusedRow()
        {
            int di = DisplayIndexOf(FocusedRowHandle);
            if (di < 0 || grid.Columns.Count == 0 || di >= grid.RowCount)
            {
                if (di < 0 && grid.CurrentCell != null && grid.RowCount == 0) grid.CurrentCell = null;
                return;
            }
            int ci = grid.CurrentCell != null ? grid.CurrentCell.ColumnIndex : FirstVisibleColumnIndex();
            if (ci < 0) return;
            if (grid.CurrentCell == null || grid.CurrentCell.RowIndex != di) grid.CurrentCell = grid.Rows[di].Cells[ci];
            if (!OptionsSelection.MultiSelect || grid.SelectedRows.Count == 0)
            {
                grid.ClearSelection();
                grid.Rows[di].Selected = true;
            }
        }

        private int FirstVisibleColumnIndex()
        {
            foreach (DataGridViewColumn c in grid.Columns) if (c.Visible) return c.Index;
            return -1;
        }
        #endregion

        #region cells: values, text and styles
        private GridColumn ColumnAt(int columnIndex)
        {
            return columnIndex >= 0 && columnIndex < grid.Columns.Count ? grid.Columns[columnIndex].Tag as GridColumn : null;
        }

        private void Grid_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            int h = HandleAt(e.RowIndex);
            GridColumn c = ColumnAt(e.ColumnIndex);
            e.Value = h >= 0 && c != null ? GetRowCellValue(h, c) : null;
        }

        private void Grid_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            int h = HandleAt(e.RowIndex);
            GridColumn c = ColumnAt(e.ColumnIndex);
            if (h < 0 || c == null) { e.Value = string.Empty; e.FormattingApplied = true; return; }
            object value = e.Value;
            string text = GetDisplayText(h, c, value);
            var appearance = new AppearanceObject();
            if (c.AppearanceCell.Options.UseBackColor) appearance.BackColor = c.AppearanceCell.BackColor;
            if (c.AppearanceCell.Options.UseForeColor) appearance.ForeColor = c.AppearanceCell.ForeColor;
            appearance.TextOptions.HAlignment = c.AppearanceCell.TextOptions.HAlignment;
            appearance.Options.UseTextOptions = c.AppearanceCell.Options.UseTextOptions;
            RowCellStyle?.Invoke(this, new RowCellStyleEventArgs(h, c, appearance));
            if (CustomDrawCell != null)
            {
                var d = new RowCellCustomDrawEventArgs(h, c, value, text, appearance);
                CustomDrawCell(this, d);
                text = d.DisplayText;
            }
            appearance.ApplyTo(e.CellStyle);
            if (appearance.Options.UseBackColor && !appearance.BackColor.IsEmpty) e.CellStyle.SelectionBackColor = ControlPaint.Dark(appearance.BackColor, 0.1f);
            if (appearance.Options.UseForeColor && !appearance.ForeColor.IsEmpty) e.CellStyle.SelectionForeColor = appearance.ForeColor;
            if (c.ColumnEdit is RepositoryItemHyperLinkEdit)
            {
                e.CellStyle.ForeColor = Color.Blue;
                e.CellStyle.Font = new Font(e.CellStyle.Font ?? grid.Font, FontStyle.Underline);
            }
            e.Value = text;
            e.FormattingApplied = true;
        }

        private void Grid_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.RowIndex < 0) return;
            GridColumn c = ColumnAt(e.ColumnIndex);
            int h = HandleAt(e.RowIndex);
            var check = c == null ? null : c.ColumnEdit as RepositoryItemCheckEdit;
            if (check == null || h < 0) return;
            bool selected = (e.State & DataGridViewElementStates.Selected) != 0;
            using (var b = new SolidBrush(selected ? e.CellStyle.SelectionBackColor : e.CellStyle.BackColor)) e.Graphics.FillRectangle(b, e.CellBounds);
            e.Paint(e.CellBounds, DataGridViewPaintParts.Border);
            bool on = check.IsChecked(GetRowCellValue(h, c));
            Size box = CheckBoxRenderer.GetGlyphSize(e.Graphics, CheckBoxState.UncheckedNormal);
            var p = new Point(e.CellBounds.X + (e.CellBounds.Width - box.Width) / 2, e.CellBounds.Y + (e.CellBounds.Height - box.Height) / 2);
            CheckBoxRenderer.DrawCheckBox(e.Graphics, p, on ? CheckBoxState.CheckedNormal : CheckBoxState.UncheckedNormal);
            e.Handled = true;
        }

        /// <summary>Group rows are drawn across the whole row: "caption : value", as CustomDrawGroupRow leaves it.</summary>
        private void Grid_RowPrePaint(object sender, DataGridViewRowPrePaintEventArgs e)
        {
            int h = HandleAt(e.RowIndex);
            GroupRow g = GroupOf(h);
            if (g == null) return;
            var info = new GridGroupRowInfo
            {
                RowHandle = h,
                GroupText = g.Column.Caption + " : " + (g.Column.ColumnEdit != null ? g.Column.ColumnEdit.GetDisplayText(g.Value) : g.Column.DisplayFormat.Format(g.Value)),
            };
            var appearance = new AppearanceObject();
            var args = new RowObjectCustomDrawEventArgs(h, info, appearance);
            CustomDrawGroupRow?.Invoke(this, args);
            Rectangle r = e.RowBounds;
            int x = r.X + (grid.RowHeadersVisible ? grid.RowHeadersWidth : 0) - grid.HorizontalScrollingOffset;
            bool selected = (e.State & DataGridViewElementStates.Selected) != 0;
            Color back = appearance.Options.UseBackColor && !appearance.BackColor.IsEmpty ? appearance.BackColor : (selected ? SystemColors.Highlight : SystemColors.ControlLight);
            Color fore = appearance.Options.UseForeColor && !appearance.ForeColor.IsEmpty ? appearance.ForeColor : (selected ? SystemColors.HighlightText : SystemColors.ControlText);
            using (var b = new SolidBrush(back)) e.Graphics.FillRectangle(b, r);
            int indent = x + 4 + g.Level * 16;
            string sign = IsExpanded(g) ? "−" : "+";
            using (var bold = new Font(grid.Font, FontStyle.Bold))
            {
                TextRenderer.DrawText(e.Graphics, sign, bold, new Rectangle(indent, r.Y, 14, r.Height), fore, TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter);
                TextRenderer.DrawText(e.Graphics, info.GroupText, bold, new Rectangle(indent + 16, r.Y, Math.Max(0, r.Right - indent - 16), r.Height), fore,
                    TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
            }
            e.Handled = true;
        }
        #endregion

        #region focus, selection, sorting
        private void Grid_CurrentCellChanged(object sender, EventArgs e)
        {
            if (movingCurrent || grid.CurrentCell == null) return;
            int h = HandleAt(grid.CurrentCell.RowIndex);
            if (h == InvalidRowHandle) return;
            movingCurrent = true;
            try { SetFocusedRowHandle(h); }
            finally { movingCurrent = false; }
        }

        public override GridColumn FocusedColumn
        {
            get { return grid.CurrentCell == null ? null : ColumnAt(grid.CurrentCell.ColumnIndex); }
            set
            {
                if (value == null || grid.CurrentCell == null) return;
                foreach (DataGridViewColumn dc in grid.Columns)
                    if (dc.Tag == value) { grid.CurrentCell = grid.Rows[grid.CurrentCell.RowIndex].Cells[dc.Index]; return; }
            }
        }

        public override int[] GetSelectedRows()
        {
            if (!grid.IsHandleCreated || grid.SelectedRows.Count == 0) return base.GetSelectedRows();
            var list = new List<int>();
            foreach (DataGridViewRow r in grid.SelectedRows)
            {
                int h = HandleAt(r.Index);
                if (h >= 0) list.Add(h);
            }
            list.Sort();
            return list.ToArray();
        }

        /// <summary>Selects the data rows from one handle to another.</summary>
        public void SelectRows(int startRowHandle, int endRowHandle)
        {
            int a = Math.Min(startRowHandle, endRowHandle), b = Math.Max(startRowHandle, endRowHandle);
            if (!OptionsSelection.MultiSelect) grid.ClearSelection();
            for (int h = a; h <= b; h++)
            {
                int di = DisplayIndexOf(h);
                if (di >= 0 && di < grid.RowCount) grid.Rows[di].Selected = true;
            }
        }

        public override void UnselectRow(int rowHandle)
        {
            int di = DisplayIndexOf(rowHandle);
            if (di >= 0 && di < grid.RowCount) grid.Rows[di].Selected = false;
        }

        private void Grid_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            GridColumn c = ColumnAt(e.ColumnIndex);
            if (c == null || e.Button != MouseButtons.Left || c.OptionsColumn.AllowSort == DefaultBoolean.False) return;
            ColumnSortOrder next = c.SortOrder == ColumnSortOrder.Ascending ? ColumnSortOrder.Descending : ColumnSortOrder.Ascending;
            BeginUpdate();
            if ((Control.ModifierKeys & Keys.Shift) == 0)
                foreach (GridColumn o in Columns) if (o != c && o.GroupIndex < 0 && o.SortOrder != ColumnSortOrder.None) { o.SortOrder = ColumnSortOrder.None; o.SortIndex = -1; }
            c.SortOrder = next;
            columnsDirty = true;
            EndUpdate();
            EndSorting?.Invoke(this, EventArgs.Empty);
        }
        #endregion

        #region mouse, keys and in-place editors
        /// <summary>
        /// The result here holds only a row handle and a column; DevExpress's hit info also reports
        /// which element was hit, through properties such as InRow, InColumnPanel and InGroupRow.
        /// </summary>
        public GridHitInfo CalcHitInfo(Point point)
        {
            var hi = new GridHitInfo();
            Point p = GridControl == null ? point : grid.PointToClient(GridControl.PointToScreen(point));
            DataGridView.HitTestInfo t = grid.HitTest(p.X, p.Y);
            if (t.Type == DataGridViewHitTestType.Cell || t.Type == DataGridViewHitTestType.RowHeader)
            {
                hi.RowHandle = HandleAt(t.RowIndex);
                hi.Column = ColumnAt(t.ColumnIndex);
            }
            else if (t.Type == DataGridViewHitTestType.ColumnHeader) hi.Column = ColumnAt(t.ColumnIndex);
            return hi;
        }

        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            ToolTipController tc = GridControl == null ? null : GridControl.ToolTipController;
            if (tc != null) tc.ProcessMouseMove(GridControl, GridControl.PointToClient(grid.PointToScreen(e.Location)));
        }

        private bool CanEdit(int handle, GridColumn c)
        {
            return handle >= 0 && c != null && OptionsBehavior.Editable && c.OptionsColumn.AllowEdit && c.OptionsColumn.AllowFocus;
        }

        private void Grid_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (activeEditor != null) CloseEditor(true);
        }

        private void Grid_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex < 0 || e.Button != MouseButtons.Left) return;
            int h = HandleAt(e.RowIndex);
            GroupRow g = GroupOf(h);
            if (g != null)
            {
                if (IsExpanded(g)) { collapsed.Add(g.Key); expanded.Remove(g.Key); }
                else { expanded.Add(g.Key); collapsed.Remove(g.Key); }
                SyncRows();
                return;
            }
            GridColumn c = ColumnAt(e.ColumnIndex);
            if (CanEdit(h, c)) ShowEditor(h, c, e.RowIndex, e.ColumnIndex, null);
        }

        private void Grid_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            DataGridView.HitTestInfo t = grid.HitTest(e.X, e.Y);
            if (t.Type == DataGridViewHitTestType.ColumnHeader) return;
            RaiseDoubleClick();
        }

        private void Grid_KeyDown(object sender, KeyEventArgs e)
        {
            if (grid.CurrentCell == null) return;
            int h = HandleAt(grid.CurrentCell.RowIndex);
            GroupRow g = GroupOf(h);
            if (g != null && (e.KeyCode == Keys.Add || e.KeyCode == Keys.Right || e.KeyCode == Keys.Subtract || e.KeyCode == Keys.Left))
            {
                bool open = e.KeyCode == Keys.Add || e.KeyCode == Keys.Right;
                if (open) { expanded.Add(g.Key); collapsed.Remove(g.Key); } else { collapsed.Add(g.Key); expanded.Remove(g.Key); }
                SyncRows();
                e.Handled = true;
                return;
            }
            GridColumn c = ColumnAt(grid.CurrentCell.ColumnIndex);
            if ((e.KeyCode == Keys.F2 || e.KeyCode == Keys.Enter) && CanEdit(h, c))
            {
                ShowEditor(h, c, grid.CurrentCell.RowIndex, grid.CurrentCell.ColumnIndex, null);
                e.Handled = true;
            }
        }

        private void Grid_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (grid.CurrentCell == null || char.IsControl(e.KeyChar)) return;
            int h = HandleAt(grid.CurrentCell.RowIndex);
            GridColumn c = ColumnAt(grid.CurrentCell.ColumnIndex);
            if (!CanEdit(h, c)) return;
            ShowEditor(h, c, grid.CurrentCell.RowIndex, grid.CurrentCell.ColumnIndex, e.KeyChar.ToString());
            e.Handled = true;
        }

        private void Grid_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            CloseEditor(true);
            var c = e.Column.Tag as GridColumn;
            if (c != null && !OptionsView.ColumnAutoWidth && c.Width != e.Column.Width)
            {
                keepLayout = true;
                try { c.Width = e.Column.Width; }
                finally { keepLayout = false; }
            }
            footer.Invalidate();
            bandStrip.Invalidate();
        }

        /// <summary>
        /// Opens the column's editor (its ColumnEdit, as CustomRowCellEditForEditing may swap it) over the cell. A check box is
        /// toggled and a hyperlink clicked at once; other editors stay until Enter, Esc or leaving them.
        /// </summary>
        private void ShowEditor(int handle, GridColumn column, int rowIndex, int columnIndex, string typed)
        {
            CloseEditor(true);
            foreach (BaseEdit old in retired) old.Dispose();
            retired.Clear();
            RepositoryItem item = column.ColumnEdit ?? defaultEdit;
            if (CustomRowCellEditForEditing != null)
            {
                var ce = new CustomRowCellEditEventArgs(handle, column, item);
                CustomRowCellEditForEditing(this, ce);
                if (ce.RepositoryItem != null) item = ce.RepositoryItem;
            }
            object value = GetRowCellValue(handle, column);
            BaseEdit edit = item.CreateEditor();
            edit.InitValue(value);
            if (edit is CheckEdit)
            {
                if (item.ReadOnly) { edit.Dispose(); return; }
                StartEdit(edit, handle, column, value);
                ((CheckEdit)edit).Checked = !((CheckEdit)edit).Checked;
                CloseEditor(true);
                return;
            }
            if (edit is HyperLinkEdit)
            {
                StartEdit(edit, handle, column, value);
                edit.PerformClickInternal();
                CloseEditor(true);
                return;
            }
            Rectangle r = grid.GetCellDisplayRectangle(columnIndex, rowIndex, false);
            if (r.Width <= 0 || r.Height <= 0) { edit.Dispose(); return; }
            StartEdit(edit, handle, column, value);
            int height = edit is MemoEdit ? Math.Max(r.Height, 60) : r.Height;
            edit.Bounds = new Rectangle(r.X, r.Y, r.Width, height);
            edit.Font = grid.Font;
            grid.Controls.Add(edit);
            edit.BringToFront();
            edit.Focus();
            if (typed != null && edit is TextEdit && !(edit is ButtonEdit && ((ButtonEdit)edit).Properties.TextEditStyle != XtraEditors.Controls.TextEditStyles.Standard) && !item.ReadOnly)
                ((TextEdit)edit).ReplaceText(typed);
            edit.KeyDown += Editor_KeyDown;
            edit.Leave += Editor_Leave;
            edit.MouseDown += Editor_MouseDown;
        }

        private void StartEdit(BaseEdit edit, int handle, GridColumn column, object value)
        {
            activeEditor = edit;
            editHandle = handle;
            editColumn = column;
            editInitial = value;
            editOpened = DateTime.Now;
            edit.EditValueChanged += Editor_EditValueChanged;
        }

        private void Editor_EditValueChanged(object sender, EventArgs e)
        {
            if (sender == activeEditor) RaiseCellValueChanging(editHandle, editColumn, activeEditor.EditValue);
        }

        private void Editor_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape) { CloseEditor(false); grid.Focus(); e.Handled = true; }
            else if (e.KeyCode == Keys.Enter && (!(sender is MemoEdit) || e.Control)) { CloseEditor(true); grid.Focus(); e.Handled = true; }
        }

        /// <summary>
        /// Focus went elsewhere: the editor closes, unless a dialog that its own handler opened (a picker, a file dialog) is
        /// what took the focus; then it stays open for the value the handler sets afterwards.
        /// </summary>
        private void Editor_Leave(object sender, EventArgs e)
        {
            if (sender != activeEditor) return;
            grid.BeginInvoke(new MethodInvoker(() =>
            {
                if (sender != activeEditor || activeEditor.ContainsFocus) return;
                Form own = grid.FindForm();
                if (Form.ActiveForm == null || Form.ActiveForm == own || (own != null && own.ContainsFocus)) CloseEditor(true);
            }));
        }

        /// <summary>A second click soon after the one that opened the editor is the cell's double click.</summary>
        private void Editor_MouseDown(object sender, MouseEventArgs e)
        {
            if (sender == activeEditor && (DateTime.Now - editOpened).TotalMilliseconds <= SystemInformation.DoubleClickTime)
            {
                editOpened = DateTime.MinValue;
                activeEditor.PerformDoubleClickInternal();
            }
        }

        /// <summary>Ends in-place editing; with commit, a changed value goes into the row and raises CellValueChanged.</summary>
        internal void CloseEditor(bool commit)
        {
            BaseEdit edit = activeEditor;
            if (edit == null) return;
            activeEditor = null;
            edit.EditValueChanged -= Editor_EditValueChanged;
            edit.Leave -= Editor_Leave;
            object value = edit.EditValue;
            bool changed = commit && !Equals(value, editInitial) && !(IsNull(value) && IsNull(editInitial));
            // The editor is disposed with the next one: a handler of its own may still be running and use it.
            if (edit.Parent != null) edit.Parent.Controls.Remove(edit);
            retired.Add(edit);
            if (!changed) return;
            DataRow row = GetDataRow(editHandle);
            if (row != null && row.Table.Columns.Contains(editColumn.FieldName))
            {
                try { row[editColumn.FieldName] = IsNull(value) ? DBNull.Value : value; }
                catch (Exception ex) when (ex is ArgumentException || ex is FormatException || ex is InvalidCastException)
                {
                    MessageBox.Show(ex.Message, editColumn.Caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }
            RaiseCellValueChanged(editHandle, editColumn, value);
            grid.Invalidate();
            footer.Invalidate();
        }

        private static bool IsNull(object v) { return v == null || v == DBNull.Value; }
        #endregion

        #region footer, bands, export
        private bool HasSummaries()
        {
            foreach (GridColumn c in Columns) if (c.SummaryItem.SummaryType != SummaryItemType.None) return true;
            return false;
        }

        /// <summary>
        /// Averages are rounded to two decimals here before formatting, while DevExpress keeps the
        /// full average and leaves rounding to DisplayFormat; values that do not parse as decimals
        /// are skipped.
        /// </summary>
        private string SummaryText(GridColumn c)
        {
            SummaryItemType t = c.SummaryItem.SummaryType;
            if (t == SummaryItemType.None) return null;
            var rows = Rows;
            object result;
            if (t == SummaryItemType.Count) result = rows.Count;
            else
            {
                decimal sum = 0, min = decimal.MaxValue, max = decimal.MinValue;
                int n = 0;
                foreach (DataRow r in rows)
                {
                    object v = FieldValue(r, c);
                    decimal d;
                    if (IsNull(v) || !decimal.TryParse(Convert.ToString(v, CultureInfo.CurrentCulture), out d)) continue;
                    sum += d; n++;
                    if (d < min) min = d;
                    if (d > max) max = d;
                }
                if (n == 0) return string.Empty;
                result = t == SummaryItemType.Sum ? sum : t == SummaryItemType.Min ? min : t == SummaryItemType.Max ? max : Math.Round(sum / n, 2);
            }
            string format = c.SummaryItem.DisplayFormat;
            if (string.IsNullOrEmpty(format)) return Convert.ToString(result, CultureInfo.CurrentCulture);
            try { return string.Format(format, result); }
            catch (FormatException) { return format + result; }
        }

        private void Footer_Paint(object sender, PaintEventArgs e)
        {
            AppearanceObject a = Appearance.FooterPanel;
            using (var b = new SolidBrush(a.Options.UseBackColor && !a.BackColor.IsEmpty ? a.BackColor : SystemColors.Control)) e.Graphics.FillRectangle(b, footer.ClientRectangle);
            foreach (DataGridViewColumn dc in grid.Columns)
            {
                var c = dc.Tag as GridColumn;
                string text = c == null ? null : SummaryText(c);
                if (string.IsNullOrEmpty(text)) continue;
                Rectangle r = grid.GetColumnDisplayRectangle(dc.Index, false);
                if (r.Width <= 0) continue;
                TextFormatFlags align = a.TextOptions.HAlignment == HorzAlignment.Center ? TextFormatFlags.HorizontalCenter
                    : a.TextOptions.HAlignment == HorzAlignment.Far ? TextFormatFlags.Right : TextFormatFlags.Left;
                TextRenderer.DrawText(e.Graphics, text, grid.Font, new Rectangle(r.X + 2, 0, r.Width - 4, footer.Height), SystemColors.ControlText,
                    align | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            }
        }

        /// <summary>Band captions over the columns they span (banded views).</summary>
        protected virtual List<KeyValuePair<string, List<GridColumn>>> BandCaptions() { return new List<KeyValuePair<string, List<GridColumn>>>(); }

        private void BandStrip_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.Clear(SystemColors.Control);
            foreach (var band in BandCaptions())
            {
                Rectangle span = Rectangle.Empty;
                foreach (DataGridViewColumn dc in grid.Columns)
                {
                    if (!band.Value.Contains(dc.Tag as GridColumn)) continue;
                    Rectangle r = grid.GetColumnDisplayRectangle(dc.Index, false);
                    if (r.Width <= 0) continue;
                    span = span.IsEmpty ? r : Rectangle.Union(span, r);
                }
                if (span.IsEmpty) continue;
                var cell = new Rectangle(span.X, 0, span.Width - 1, bandStrip.Height - 1);
                e.Graphics.DrawRectangle(SystemPens.ControlDark, cell);
                TextRenderer.DrawText(e.Graphics, band.Key, grid.Font, cell, SystemColors.ControlText,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            }
        }

        /// <summary>Writes the shown columns and all rows as a tab-separated sheet (Unicode text, which Excel opens).</summary>
        public void ExportToXls(string filePath)
        {
            // DevExpress writes a binary XLS workbook that keeps cell formatting and group rows;
            // this stub writes only display text, one line per data row, with no group rows and no
            // appearances.
            var shown = ShownColumns();
            var sb = new StringBuilder();
            var cells = new List<string>();
            foreach (GridColumn c in shown) cells.Add(Clean(c.Caption));
            sb.Append(string.Join("\t", cells)).Append("\r\n");
            for (int h = 0; h < RowCount; h++)
            {
                cells.Clear();
                foreach (GridColumn c in shown) cells.Add(Clean(GetDisplayText(h, c, GetRowCellValue(h, c))));
                sb.Append(string.Join("\t", cells)).Append("\r\n");
            }
            File.WriteAllText(filePath, sb.ToString(), Encoding.Unicode);
        }

        private static string Clean(string s) { return (s ?? string.Empty).Replace('\t', ' ').Replace("\r", " ").Replace("\n", " "); }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (BaseEdit old in retired) old.Dispose();
                host.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
