// Small working replacement of the DevExpress WinForms controls, built on WinForms: the data side of grid views
// (DevExpress.XtraGrid.Views.Base) — row handles mapped to the rows of the bound DataTable/DataView, sorting, grouping,
// the focused row, and the events of a column view.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid.Columns;

namespace DevExpress.XtraGrid.Views.Base
{
    public class CellValueChangedEventArgs : EventArgs
    {
        public CellValueChangedEventArgs(int rowHandle, GridColumn column, object value) { RowHandle = rowHandle; Column = column; Value = value; }
        public int RowHandle { get; private set; }
        public GridColumn Column { get; private set; }
        public object Value { get; private set; }
    }

    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

    public class CustomColumnDisplayTextEventArgs : EventArgs
    {
        public CustomColumnDisplayTextEventArgs(int rowHandle, GridColumn column, object value, string displayText)
        {
            RowHandle = rowHandle; Column = column; Value = value; DisplayText = displayText;
        }
        public int RowHandle { get; private set; }
        public GridColumn Column { get; private set; }
        public object Value { get; private set; }
        public string DisplayText { get; set; }
    }

    public delegate void CustomColumnDisplayTextEventHandler(object sender, CustomColumnDisplayTextEventArgs e);

    public class FocusedRowChangedEventArgs : EventArgs
    {
        public FocusedRowChangedEventArgs(int prevFocusedRowHandle, int focusedRowHandle)
        {
            PrevFocusedRowHandle = prevFocusedRowHandle; FocusedRowHandle = focusedRowHandle;
        }
        public int PrevFocusedRowHandle { get; private set; }
        public int FocusedRowHandle { get; private set; }
    }

    public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);

    public class CustomDrawEventArgs : EventArgs
    {
        public CustomDrawEventArgs(AppearanceObject appearance) { Appearance = appearance; }
        public AppearanceObject Appearance { get; private set; }
        public bool Handled { get; set; }
    }

    public class RowCellCustomDrawEventArgs : CustomDrawEventArgs
    {
        public RowCellCustomDrawEventArgs(int rowHandle, GridColumn column, object cellValue, string displayText, AppearanceObject appearance)
            : base(appearance)
        {
            RowHandle = rowHandle; Column = column; CellValue = cellValue; DisplayText = displayText;
        }
        public int RowHandle { get; private set; }
        public GridColumn Column { get; private set; }
        public object CellValue { get; private set; }
        public string DisplayText { get; set; }
    }

    public delegate void RowCellCustomDrawEventHandler(object sender, RowCellCustomDrawEventArgs e);

    public class RowObjectCustomDrawEventArgs : CustomDrawEventArgs
    {
        public RowObjectCustomDrawEventArgs(int rowHandle, object info, AppearanceObject appearance) : base(appearance) { RowHandle = rowHandle; Info = info; }
        public int RowHandle { get; private set; }
        public object Info { get; private set; }
    }

    public delegate void RowObjectCustomDrawEventHandler(object sender, RowObjectCustomDrawEventArgs e);

    /// <summary>A view shown by a GridControl.</summary>
    public class BaseView : Component, ISupportInitialize
    {
        private GridControl gridControl;
        private int updateCount;

        public string Name { get; set; }
        /// <summary>
        /// BorderStyle and PaintStyleName are only stored in this stub and nothing here paints with
        /// them, whereas DevExpress draws the view's border and paint style from these values.
        /// </summary>
        public BorderStyles BorderStyle { get; set; }
        public string PaintStyleName { get; set; }

        public GridControl GridControl
        {
            get { return gridControl; }
            set
            {
                if (gridControl == value) return;
                gridControl = value;
                OnDataSourceChanged();
            }
        }

        /// <summary>The data source of the grid control that shows this view.</summary>
        public object DataSource { get { return gridControl == null ? null : gridControl.DataSource; } }

        public virtual int RowCount { get { return 0; } }

        public event EventHandler Click;
        public event EventHandler DoubleClick;

        protected bool IsUpdateLocked { get { return updateCount > 0; } }

        public void BeginUpdate() { updateCount++; }

        public void EndUpdate()
        {
            if (updateCount > 0) updateCount--;
            if (updateCount == 0) OnEndUpdate();
        }

        public void BeginInit() { BeginUpdate(); }
        public void EndInit() { EndUpdate(); }

        protected virtual void OnEndUpdate() { }

        /// <summary>Reads the rows of the data source again.</summary>
        public virtual void RefreshData() { }

        /// <summary>
        /// Focus does nothing in this base class, while DevExpress moves input focus to the view.
        /// </summary>
        public virtual void Focus() { }

        /// <summary>The grid control got another data source (or the view another grid control).</summary>
        internal virtual void OnDataSourceChanged() { }

        /// <summary>The control that shows this view inside the grid control.</summary>
        internal virtual Control ViewControl { get { return null; } }

        protected void RaiseClick() { Click?.Invoke(this, EventArgs.Empty); }
        protected void RaiseDoubleClick() { DoubleClick?.Invoke(this, EventArgs.Empty); }
    }

    /// <summary>
    /// Rows and columns: row handle n (0, 1, ...) is the n-th row of the bound DataView in the view's order (grouped, then sorted
    /// columns first); group rows have handles -1, -2, ...
    /// </summary>
    public class ColumnView : BaseView
    {
        public const int InvalidRowHandle = GridControl.InvalidRowHandle;

        private readonly GridColumnCollection columns;
        private DataView dataView;
        private List<DataRow> rows = new List<DataRow>();
        private bool dataDirty = true;
        private int focusedRowHandle = InvalidRowHandle;
        private bool buildingRows;

        public ColumnView() { columns = CreateColumnCollection(); }

        protected virtual GridColumnCollection CreateColumnCollection() { return new GridColumnCollection(this); }

        public GridColumnCollection Columns { get { return columns; } }

        public event CellValueChangedEventHandler CellValueChanged;
        public event CellValueChangedEventHandler CellValueChanging;
        public event CustomColumnDisplayTextEventHandler CustomColumnDisplayText;
        public event FocusedRowChangedEventHandler FocusedRowChanged;

        /// <summary>The rows in the view's order (handle = index).</summary>
        protected List<DataRow> Rows { get { EnsureData(); return rows; } }

        protected DataView BoundView { get { return dataView; } }

        public override int RowCount { get { return Rows.Count; } }

        public DataRow GetDataRow(int rowHandle)
        {
            var list = Rows;
            if (rowHandle < 0 || rowHandle >= list.Count) return null;
            DataRow row = list[rowHandle];
            return row.RowState == DataRowState.Detached || row.RowState == DataRowState.Deleted ? null : row;
        }

        /// <summary>The value of a row's field (null for a field the rows do not have).</summary>
        protected object GetRowCellValue(int rowHandle, GridColumn column)
        {
            DataRow row = GetDataRow(rowHandle);
            if (row == null || column == null || !row.Table.Columns.Contains(column.FieldName)) return null;
            return row[column.FieldName];
        }

        public int FocusedRowHandle
        {
            get { EnsureData(); return focusedRowHandle; }
            set
            {
                EnsureData();
                int h = value;
                if (h == InvalidRowHandle || rows.Count == 0) h = InvalidRowHandle;
                else if (h < 0 && !IsGroupHandle(h)) return;
                else if (h >= rows.Count) h = rows.Count - 1;
                SetFocusedRowHandle(h);
            }
        }

        public virtual GridColumn FocusedColumn { get; set; }

        /// <summary>
        /// GetSelectedRows in this stub gives only the focused data row, or an empty array when no
        /// data row is focused, so it never reports more than one row; with multiple selection
        /// enabled, DevExpress returns the handles of every selected row.
        /// </summary>
        public virtual int[] GetSelectedRows()
        {
            int h = FocusedRowHandle;
            return h >= 0 ? new[] { h } : new int[0];
        }

        /// <summary>
        /// UnselectRow has an empty body in this stub, so no row's selection state changes;
        /// DevExpress removes the row from the view's selection when multiple selection is enabled.
        /// </summary>
        public virtual void UnselectRow(int rowHandle) { }

        protected virtual bool IsGroupHandle(int handle) { return false; }

        protected void SetFocusedRowHandle(int handle)
        {
            if (handle == focusedRowHandle) return;
            int prev = focusedRowHandle;
            focusedRowHandle = handle;
            OnFocusedRowMoved();
            FocusedRowChanged?.Invoke(this, new FocusedRowChangedEventArgs(prev, handle));
        }

        /// <summary>The focused handle changed: show it.</summary>
        protected virtual void OnFocusedRowMoved() { }

        internal override void OnDataSourceChanged()
        {
            DataView dv = ResolveView(GridControl == null ? null : GridControl.DataSource);
            if (dataView != dv)
            {
                if (dataView != null) dataView.ListChanged -= DataView_ListChanged;
                dataView = dv;
                if (dataView != null) dataView.ListChanged += DataView_ListChanged;
            }
            dataDirty = true;
            EnsureData();
            OnRowsChanged();
        }

        public override void RefreshData()
        {
            dataDirty = true;
            EnsureData();
            OnRowsChanged();
        }

        private static DataView ResolveView(object ds)
        {
            if (ds is BindingSource) ds = ((BindingSource)ds).List;
            if (ds is DataView) return (DataView)ds;
            if (ds is DataTable) return ((DataTable)ds).DefaultView;
            if (ds is DataSet && ((DataSet)ds).Tables.Count > 0) return ((DataSet)ds).Tables[0].DefaultView;
            return null;
        }

        private void DataView_ListChanged(object sender, ListChangedEventArgs e)
        {
            if (buildingRows) return;
            dataDirty = true;
            // Rows changed on a worker thread are shown once the UI thread gets to it.
            if (PostToUiThread(() => { if (dataDirty) { EnsureData(); OnRowsChanged(); } })) return;
            if (e.ListChangedType == ListChangedType.ItemChanged && !IsSorted()) { dataDirty = false; OnRowValuesChanged(); return; }
            OnRowsChanged();
        }

        /// <summary>Runs the action later on the UI thread when called from another thread; false when already on it.</summary>
        protected virtual bool PostToUiThread(Action action) { return false; }

        private bool IsSorted()
        {
            foreach (GridColumn c in columns) if (c.GroupIndex >= 0 || c.SortOrder != ColumnSortOrder.None) return true;
            return false;
        }

        /// <summary>Reads the rows again when the data changed; keeps the focused row where it can.</summary>
        protected void EnsureData()
        {
            if (!dataDirty || buildingRows) return;
            buildingRows = true;
            DataRow focused = null;
            try
            {
                if (focusedRowHandle >= 0 && focusedRowHandle < rows.Count) focused = rows[focusedRowHandle];
                var list = new List<DataRow>();
                if (dataView != null)
                    foreach (DataRowView rv in dataView) list.Add(rv.Row);
                rows = SortRows(list);
                dataDirty = false;
            }
            finally { buildingRows = false; }
            int h = focused == null ? -1 : rows.IndexOf(focused);
            if (h < 0) h = focusedRowHandle >= 0 ? Math.Min(focusedRowHandle, rows.Count - 1) : (rows.Count > 0 ? 0 : InvalidRowHandle);
            if (h < 0 && rows.Count == 0) h = InvalidRowHandle;
            SetFocusedRowHandle(h);
        }

        /// <summary>Grouped columns first (by GroupIndex), then sorted columns (by SortIndex); equal rows keep their order.</summary>
        private List<DataRow> SortRows(List<DataRow> list)
        {
            var keys = new List<GridColumn>();
            var groupCols = new List<GridColumn>();
            foreach (GridColumn c in columns) if (c.GroupIndex >= 0) groupCols.Add(c);
            groupCols.Sort((a, b) => a.GroupIndex.CompareTo(b.GroupIndex));
            var sortCols = new List<GridColumn>();
            foreach (GridColumn c in columns) if (c.GroupIndex < 0 && c.SortOrder != ColumnSortOrder.None) sortCols.Add(c);
            sortCols.Sort((a, b) => a.SortIndex.CompareTo(b.SortIndex));
            keys.AddRange(groupCols);
            keys.AddRange(sortCols);
            if (keys.Count == 0 || list.Count < 2) return list;
            var order = new List<int>();
            for (int i = 0; i < list.Count; i++) order.Add(i);
            order.Sort((x, y) =>
            {
                foreach (GridColumn c in keys)
                {
                    int r = CompareValues(FieldValue(list[x], c), FieldValue(list[y], c));
                    if (c.SortOrder == ColumnSortOrder.Descending) r = -r;
                    if (r != 0) return r;
                }
                return x.CompareTo(y);
            });
            var sorted = new List<DataRow>(list.Count);
            foreach (int i in order) sorted.Add(list[i]);
            return sorted;
        }

        protected static object FieldValue(DataRow row, GridColumn c)
        {
            if (row.RowState == DataRowState.Deleted || row.RowState == DataRowState.Detached || !row.Table.Columns.Contains(c.FieldName)) return null;
            return row[c.FieldName];
        }

        protected static int CompareValues(object a, object b)
        {
            bool na = a == null || a == DBNull.Value, nb = b == null || b == DBNull.Value;
            if (na || nb) return na == nb ? 0 : (na ? -1 : 1);
            if (a.GetType() == b.GetType() && a is IComparable) return ((IComparable)a).CompareTo(b);
            decimal da, db;
            if (decimal.TryParse(a.ToString(), out da) && decimal.TryParse(b.ToString(), out db)) return da.CompareTo(db);
            return string.Compare(a.ToString(), b.ToString(), StringComparison.CurrentCulture);
        }

        /// <summary>The rows were read again (or the sorting changed).</summary>
        protected virtual void OnRowsChanged() { }

        /// <summary>Values of some row changed, the order did not.</summary>
        protected virtual void OnRowValuesChanged() { }

        internal virtual void OnColumnsChanged() { }

        internal void OnSortChanged()
        {
            dataDirty = true;
            if (IsUpdateLocked) return;
            EnsureData();
            OnRowsChanged();
        }

        protected override void OnEndUpdate()
        {
            if (dataDirty) { EnsureData(); OnRowsChanged(); }
        }

        /// <summary>The cell text: the editor's or column's format, then CustomColumnDisplayText.</summary>
        protected string GetDisplayText(int rowHandle, GridColumn column, object value)
        {
            string text;
            if (column.ColumnEdit != null) text = column.ColumnEdit.GetDisplayText(value);
            else text = column.DisplayFormat.Format(value);
            if (CustomColumnDisplayText != null)
            {
                var e = new CustomColumnDisplayTextEventArgs(rowHandle, column, value, text);
                CustomColumnDisplayText(this, e);
                text = e.DisplayText;
            }
            return text ?? string.Empty;
        }

        protected void RaiseCellValueChanging(int rowHandle, GridColumn column, object value)
        {
            CellValueChanging?.Invoke(this, new CellValueChangedEventArgs(rowHandle, column, value));
        }

        protected void RaiseCellValueChanged(int rowHandle, GridColumn column, object value)
        {
            CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(rowHandle, column, value));
        }
    }
}
