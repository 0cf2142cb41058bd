// Small working replacement of the DevExpress WinForms controls, built on WinForms: the banded grid view
// (DevExpress.XtraGrid.Views.BandedGrid) — a GridView whose columns are gathered under captioned bands.
using System.Collections;
using System.Collections.Generic;
using DevExpress.Utils;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid.Views.BandedGrid
{
    public class BandedGridColumn : GridColumn { }

    public class BandedGridColumnCollection : GridColumnCollection
    {
        public BandedGridColumnCollection(ColumnView view) : base(view) { }
        public new BandedGridColumn this[int index] { get { return (BandedGridColumn)List[index]; } }
        public new BandedGridColumn this[string fieldName] { get { return (BandedGridColumn)base[fieldName]; } }
        public new BandedGridColumn AddField(string fieldName) { return (BandedGridColumn)base.AddField(fieldName); }
        protected override GridColumn CreateColumn() { return new BandedGridColumn(); }
    }

    public class GridBandColumnCollection : CollectionBase
    {
        public void Add(BandedGridColumn column) { List.Add(column); }
    }

    public class GridBand
    {
        public GridBand() { Columns = new GridBandColumnCollection(); AppearanceHeader = new AppearanceObjectEx(); }
        public string Caption { get; set; }
        public AppearanceObjectEx AppearanceHeader { get; private set; }
        public GridBandColumnCollection Columns { get; private set; }
    }

    public class GridBandCollection : CollectionBase
    {
        private readonly BandedGridView view;
        internal GridBandCollection(BandedGridView view) { this.view = view; }
        public GridBand this[int index] { get { return (GridBand)List[index]; } }
        public void Add(GridBand band) { List.Add(band); }
        protected override void OnInsertComplete(int index, object value) { view.OnColumnsChanged(); }
        protected override void OnClearComplete() { view.OnColumnsChanged(); }
    }

    public class BandedGridView : GridView
    {
        public BandedGridView() { Bands = new GridBandCollection(this); }

        public GridBandCollection Bands { get; private set; }

        public new BandedGridColumnCollection Columns { get { return (BandedGridColumnCollection)base.Columns; } }

        protected override GridColumnCollection CreateColumnCollection() { return new BandedGridColumnCollection(this); }

        /// <summary>Columns in band order, each band's columns by their VisibleIndex.</summary>
        protected override List<GridColumn> ShownColumns()
        {
            List<GridColumn> shown = base.ShownColumns();
            if (Bands == null || Bands.Count == 0) return shown;
            var bandIndex = new Dictionary<GridColumn, int>();
            for (int b = 0; b < Bands.Count; b++)
                foreach (BandedGridColumn c in Bands[b].Columns) bandIndex[c] = b;
            var pos = new Dictionary<GridColumn, int>();
            for (int i = 0; i < shown.Count; i++) pos[shown[i]] = i;
            shown.Sort((x, y) =>
            {
                int bx = bandIndex.ContainsKey(x) ? bandIndex[x] : int.MaxValue, by = bandIndex.ContainsKey(y) ? bandIndex[y] : int.MaxValue;
                return bx != by ? bx.CompareTo(by) : pos[x].CompareTo(pos[y]);
            });
            return shown;
        }

        protected override List<KeyValuePair<string, List<GridColumn>>> BandCaptions()
        {
            var list = new List<KeyValuePair<string, List<GridColumn>>>();
            if (Bands == null) return list;
            bool any = false;
            foreach (GridBand b in Bands)
            {
                var cols = new List<GridColumn>();
                foreach (BandedGridColumn c in b.Columns) cols.Add(c);
                list.Add(new KeyValuePair<string, List<GridColumn>>(b.Caption ?? string.Empty, cols));
                if (!string.IsNullOrEmpty(b.Caption)) any = true;
            }
            if (!any) list.Clear();
            return list;
        }
    }
}
