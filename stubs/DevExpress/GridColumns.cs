// Small working replacement of the DevExpress WinForms controls, built on WinForms: grid columns and their options
// (DevExpress.XtraGrid.Columns) and the control's view collection (DevExpress.XtraGrid).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid
{
    public class ViewRepositoryCollection : CollectionBase
    {
        public BaseView this[int index] { get { return (BaseView)List[index]; } }
        public void Add(BaseView view) { if (!List.Contains(view)) List.Add(view); }
        public void AddRange(BaseView[] views) { foreach (var v in views) Add(v); }
        public bool Contains(BaseView view) { return List.Contains(view); }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    /// <summary>
    /// Only None and Left exist in this stub; DevExpress also has Right, which pins a column to the
    /// right edge of the view.
    /// </summary>
    public enum FixedStyle { None, Left }

    public class OptionsColumn
    {
        private readonly Action changed;
        private bool allowEdit = true, allowFocus = true;
        internal OptionsColumn(Action changed) { this.changed = changed; }
        public bool AllowEdit { get { return allowEdit; } set { allowEdit = value; changed(); } }
        public bool AllowFocus { get { return allowFocus; } set { allowFocus = value; changed(); } }
        /// <summary>
        /// The grid view here reads neither AllowGroup nor AllowMerge, so they change nothing,
        /// while DevExpress uses them to let the user group by the column and to merge its equal
        /// cells.
        /// </summary>
        public DefaultBoolean AllowGroup { get; set; } = DefaultBoolean.Default;
        public DefaultBoolean AllowMerge { get; set; } = DefaultBoolean.Default;
        public DefaultBoolean AllowSort { get; set; } = DefaultBoolean.Default;
        public bool AllowSize { get; set; } = true;
        public bool FixedWidth { get; set; }
    }

    /// <summary>
    /// Both flags only hold their values, since the grid view here shows no filter buttons or auto
    /// filter row; DevExpress uses them to offer filtering on the column.
    /// </summary>
    public class OptionsColumnFilter
    {
        public bool AllowAutoFilter { get; set; } = true;
        public bool AllowFilter { get; set; } = true;
    }

    /// <summary>A summary shown in the grid footer under its column.</summary>
    public class GridSummaryItem
    {
        internal Action Changed;
        private SummaryItemType summaryType = SummaryItemType.None;
        private string displayFormat;
        public SummaryItemType SummaryType { get { return summaryType; } set { summaryType = value; Changed?.Invoke(); } }
        public string DisplayFormat { get { return displayFormat; } set { displayFormat = value; Changed?.Invoke(); } }
    }

    public class GridColumnSummaryItem : GridSummaryItem
    {
        public void SetSummary(SummaryItemType summaryType, string displayFormat)
        {
            SummaryType = summaryType;
            DisplayFormat = displayFormat;
        }
    }

    /// <summary>A column of a grid view bound to a field of the data rows.</summary>
    public class GridColumn
    {
        private string caption, fieldName = string.Empty;
        private bool visible;
        private int visibleIndex = -1, width = 75, groupIndex = -1, sortIndex = -1;
        private ColumnSortOrder sortOrder;
        private RepositoryItem columnEdit;
        private FixedStyle fixedStyle;
        internal ColumnView View;

        public GridColumn()
        {
            AppearanceCell = new AppearanceObjectEx();
            AppearanceHeader = new AppearanceObjectEx();
            DisplayFormat = new FormatInfo();
            OptionsColumn = new OptionsColumn(Changed);
            OptionsFilter = new OptionsColumnFilter();
            SummaryItem = new GridColumnSummaryItem { Changed = Changed };
        }

        public string Name { get; set; }
        public object Tag { get; set; }
        public AppearanceObjectEx AppearanceCell { get; private set; }
        public AppearanceObjectEx AppearanceHeader { get; private set; }
        public FormatInfo DisplayFormat { get; private set; }
        public OptionsColumn OptionsColumn { get; private set; }
        public OptionsColumnFilter OptionsFilter { get; private set; }
        public GridColumnSummaryItem SummaryItem { get; private set; }

        public string FieldName { get { return fieldName; } set { fieldName = value ?? string.Empty; Changed(); } }
        /// <summary>The header text; the field name when none is given.</summary>
        public string Caption { get { return string.IsNullOrEmpty(caption) ? fieldName : caption; } set { caption = value; Changed(); } }
        public RepositoryItem ColumnEdit { get { return columnEdit; } set { columnEdit = value; Changed(); } }
        public FixedStyle Fixed { get { return fixedStyle; } set { fixedStyle = value; Changed(); } }
        public int Width { get { return width; } set { width = value; Changed(); } }

        public bool Visible
        {
            get { return visible; }
            set
            {
                if (visible == value) return;
                visible = value;
                if (visible && visibleIndex < 0) visibleIndex = View == null ? 0 : View.Columns.NextVisibleIndex(this);
                if (!visible) visibleIndex = -1;
                Changed();
            }
        }

        public int VisibleIndex
        {
            get { return visibleIndex; }
            set
            {
                visibleIndex = value < 0 ? -1 : value;
                visible = visibleIndex >= 0;
                if (visible && View != null) View.Columns.PlaceVisible(this);
                Changed();
            }
        }

        internal void SetVisibleIndex(int index) { visibleIndex = index; }

        public int GroupIndex { get { return groupIndex; } set { groupIndex = value; DataChanged(); } }
        public int SortIndex { get { return sortIndex; } set { sortIndex = value; DataChanged(); } }
        public ColumnSortOrder SortOrder
        {
            get { return sortOrder; }
            set
            {
                sortOrder = value;
                if (value != ColumnSortOrder.None && sortIndex < 0 && View != null) sortIndex = View.Columns.NextSortIndex(this);
                DataChanged();
            }
        }

        private void Changed() { View?.OnColumnsChanged(); }
        private void DataChanged() { View?.OnSortChanged(); }
    }

    public class GridColumnCollection : CollectionBase
    {
        internal readonly ColumnView View;

        public GridColumnCollection(ColumnView view) { View = view; }

        public GridColumn this[int index] { get { return (GridColumn)List[index]; } }
        /// <summary>The column of that field name (or else of that name); null when none.</summary>
        public GridColumn this[string fieldName] { get { return ColumnByFieldName(fieldName) ?? ColumnByName(fieldName); } }

        public void Add(GridColumn column) { List.Add(column); }
        public void AddRange(GridColumn[] columns) { foreach (var c in columns) List.Add(c); }

        /// <summary>A new (hidden) column bound to the field.</summary>
        public GridColumn AddField(string fieldName)
        {
            GridColumn c = CreateColumn();
            c.FieldName = fieldName;
            List.Add(c);
            return c;
        }

        protected virtual GridColumn CreateColumn() { return new GridColumn(); }

        public GridColumn ColumnByFieldName(string fieldName)
        {
            foreach (GridColumn c in List) if (c.FieldName == fieldName) return c;
            foreach (GridColumn c in List) if (string.Equals(c.FieldName, fieldName, StringComparison.OrdinalIgnoreCase)) return c;
            return null;
        }

        public GridColumn ColumnByName(string name)
        {
            foreach (GridColumn c in List) if (c.Name == name) return c;
            return null;
        }

        internal int NextVisibleIndex(GridColumn except)
        {
            int max = -1;
            foreach (GridColumn c in List) if (c != except && c.VisibleIndex > max) max = c.VisibleIndex;
            return max + 1;
        }

        /// <summary>Puts the column at its VisibleIndex among the visible columns and numbers them 0, 1, ... again.</summary>
        internal void PlaceVisible(GridColumn column)
        {
            var shown = new List<GridColumn>();
            foreach (GridColumn c in List) if (c != column && c.Visible) shown.Add(c);
            var pos = new Dictionary<GridColumn, int>();
            for (int i = 0; i < shown.Count; i++) pos[shown[i]] = i;
            shown.Sort((a, b) => a.VisibleIndex != b.VisibleIndex ? a.VisibleIndex.CompareTo(b.VisibleIndex) : pos[a].CompareTo(pos[b]));
            shown.Insert(Math.Min(column.VisibleIndex, shown.Count), column);
            for (int i = 0; i < shown.Count; i++) shown[i].SetVisibleIndex(i);
        }

        internal int NextSortIndex(GridColumn except)
        {
            int max = -1;
            foreach (GridColumn c in List) if (c != except && c.SortOrder != ColumnSortOrder.None && c.SortIndex > max) max = c.SortIndex;
            return max + 1;
        }

        protected override void OnInsertComplete(int index, object value)
        {
            var c = (GridColumn)value;
            if (View == null) return;
            c.View = View;
            if (c.Visible && c.VisibleIndex < 0) c.VisibleIndex = NextVisibleIndex(c);
            View?.OnColumnsChanged();
        }

        protected override void OnRemoveComplete(int index, object value) { if (View == null) return; ((GridColumn)value).View = null; View.OnColumnsChanged(); }
        protected override void OnClearComplete() { View?.OnColumnsChanged(); }
    }
}
