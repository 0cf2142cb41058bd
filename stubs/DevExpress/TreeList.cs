// Small working replacement of the DevExpress WinForms controls, built on WinForms: the tree list (DevExpress.XtraTreeList,
// .Nodes, .Columns) over a TreeView — nodes built from a DataTable/DataView by KeyFieldName/ParentFieldName, each node showing
// its visible columns' texts, a check box for an editable yes/no column, node styles and the tree list's events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList.Columns
{
    public class TreeListOptionsColumn
    {
        public bool AllowEdit { get; set; } = true;
        public bool AllowFocus { get; set; } = true;
        public bool AllowSize { get; set; } = true;
    }

    public class TreeListColumn
    {
        internal TreeList TreeList;
        private bool visible;
        private string caption;

        public TreeListColumn()
        {
            AppearanceCell = new AppearanceObjectEx();
            AppearanceHeader = new AppearanceObjectEx();
            OptionsColumn = new TreeListOptionsColumn();
        }

        public AppearanceObjectEx AppearanceCell { get; private set; }
        public AppearanceObjectEx AppearanceHeader { get; private set; }
        public TreeListOptionsColumn OptionsColumn { get; private set; }
        public string FieldName { get; set; }
        public string Caption { get { return string.IsNullOrEmpty(caption) ? FieldName : caption; } set { caption = value; } }
        /// <summary>
        /// Width is stored here and set by BestFitColumns, but nodes show no column cells, so it
        /// never changes what is drawn.
        /// </summary>
        public int Width { get; set; } = 100;
        public bool Visible { get { return visible; } set { visible = value; TreeList?.RefreshNodeTexts(); } }
    }

    public class TreeListColumnCollection : CollectionBase
    {
        private readonly TreeList treeList;
        internal TreeListColumnCollection(TreeList treeList) { this.treeList = treeList; }


        /// <summary>A new (hidden) column bound to the field.</summary>
        public TreeListColumn AddField(string fieldName)
        {
            var c = new TreeListColumn { FieldName = fieldName, TreeList = treeList };
            List.Add(c);
            return c;
        }
    }
}

namespace DevExpress.XtraTreeList.Nodes
{
    /// <summary>A node of the tree list: one data record, shown by a TreeNode.</summary>
    public class TreeListNode
    {
        internal readonly TreeNode View;
        internal readonly DataRowView Record;

        internal TreeListNode(TreeList treeList, DataRowView record, TreeListNode parent)
        {
            TreeList = treeList;
            Record = record;
            ParentNode = parent;
            View = new TreeNode { Tag = this };
            Nodes = new TreeListNodes();
        }

        public TreeList TreeList { get; private set; }
        public TreeListNode ParentNode { get; private set; }
        public TreeListNodes Nodes { get; private set; }
        public int Level { get { return ParentNode == null ? 0 : ParentNode.Level + 1; } }

        public bool Expanded
        {
            get { return View.IsExpanded; }
            set { if (value) View.Expand(); else View.Collapse(); }
        }

        public bool Selected
        {
            get { return TreeList.FocusedNode == this; }
            set { if (value) TreeList.FocusedNode = this; }
        }
    }

    public class TreeListNodes : IEnumerable
    {
        private readonly List<TreeListNode> list = new List<TreeListNode>();
        public int Count { get { return list.Count; } }
        public TreeListNode this[int index] { get { return list[index]; } }
        internal void Add(TreeListNode node) { list.Add(node); }
        internal void Clear() { list.Clear(); }
        public IEnumerator GetEnumerator() { return list.GetEnumerator(); }
    }
}

namespace DevExpress.XtraTreeList
{
    public class NodeEventArgs : EventArgs
    {
        public NodeEventArgs(TreeListNode node) { Node = node; }
        public TreeListNode Node { get; private set; }
    }

    public class FocusedNodeChangedEventArgs : NodeEventArgs
    {
        public FocusedNodeChangedEventArgs(TreeListNode oldNode, TreeListNode node) : base(node) { OldNode = oldNode; }
        public TreeListNode OldNode { get; private set; }
    }

    public delegate void FocusedNodeChangedEventHandler(object sender, FocusedNodeChangedEventArgs e);

    public class CellValueChangedEventArgs : NodeEventArgs
    {
        public CellValueChangedEventArgs(TreeListNode node, TreeListColumn column, object value) : base(node) { Column = column; Value = value; }
        public TreeListColumn Column { get; private set; }
        public object Value { get; private set; }
    }

    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

    public class GetCustomNodeCellStyleEventArgs : NodeEventArgs
    {
        public GetCustomNodeCellStyleEventArgs(TreeListNode node, TreeListColumn column, AppearanceObject appearance) : base(node) { Column = column; Appearance = appearance; }
        public TreeListColumn Column { get; private set; }
        public AppearanceObject Appearance { get; private set; }
    }

    public delegate void GetCustomNodeCellStyleEventHandler(object sender, GetCustomNodeCellStyleEventArgs e);

    public class CustomDrawNodeCellEventArgs : NodeEventArgs
    {
        public CustomDrawNodeCellEventArgs(TreeListNode node, TreeListColumn column, string cellText) : base(node) { Column = column; CellText = cellText; }
        public TreeListColumn Column { get; private set; }
        public string CellText { get; set; }
    }

    public delegate void CustomDrawNodeCellEventHandler(object sender, CustomDrawNodeCellEventArgs e);

    public class TreeListAppearanceCollection
    {
        public AppearanceObject HorzLine { get; } = new AppearanceObject();
        public AppearanceObject TreeLine { get; } = new AppearanceObject();
        public AppearanceObject VertLine { get; } = new AppearanceObject();
    }

    public class TreeListOptionsSelection
    {
        /// <summary>
        /// Stored only in this stub, where the TreeView selects a single node; in DevExpress,
        /// MultiSelect lets several nodes be selected at once.
        /// </summary>
        public bool MultiSelect { get; set; }
    }

    public class TreeListOptionsView
    {
        private readonly TreeView tree;
        internal TreeListOptionsView(TreeView tree) { this.tree = tree; }
        /// <summary>
        /// In this stub AutoWidth, ShowHorzLines, ShowVertLines and ShowIndicator are only stored,
        /// and only ShowRoot reaches the TreeView; in DevExpress these options change how the tree
        /// list is drawn.
        /// </summary>
        public bool AutoWidth { get; set; } = true;
        public bool ShowHorzLines { get; set; } = true;
        public bool ShowVertLines { get; set; } = true;
        public bool ShowIndicator { get; set; } = true;
        public bool ShowRoot { get { return tree.ShowRootLines; } set { tree.ShowRootLines = value; } }
    }

    /// <summary>Records of a data source shown as a tree (TreeView): a record's parent is the record whose KeyFieldName equals its ParentFieldName.</summary>
    public class TreeList : Control, ISupportInitialize
    {
        private readonly TreeView tree = new TreeView();
        private readonly TreeListColumnCollection columns;
        private readonly TreeListNodes nodes = new TreeListNodes();
        private readonly List<TreeListNode> allNodes = new List<TreeListNode>();
        private readonly UserLookAndFeel lookAndFeel = new UserLookAndFeel();
        private object dataSource;
        private DataView dataView;
        private int updateCount;
        private bool rebuildPending, refreshPending, showingChecks;
        private TreeListNode focusedNode;

        public TreeList()
        {
            columns = new TreeListColumnCollection(this);
            OptionsView = new TreeListOptionsView(tree);
            OptionsSelection = new TreeListOptionsSelection();
            Appearance = new TreeListAppearanceCollection();
            tree.Dock = DockStyle.Fill;
            tree.HideSelection = false;
            tree.FullRowSelect = true;
            tree.AfterSelect += (s, e) => SetFocused(e.Node == null ? null : e.Node.Tag as TreeListNode);
            tree.AfterCheck += Tree_AfterCheck;
            tree.NodeMouseClick += (s, e) => { if (e.Button == MouseButtons.Left && e.Node != null) tree.SelectedNode = e.Node; };
            // A press focuses the node under the mouse before the click events run (which read FocusedNode).
            tree.MouseDown += (s, e) => { TreeNode hit = tree.GetNodeAt(e.Location); if (e.Button == MouseButtons.Left && hit != null) tree.SelectedNode = hit; };
            tree.KeyDown += (s, e) => OnKeyDown(e);
            tree.KeyUp += (s, e) => OnKeyUp(e);
            tree.KeyPress += (s, e) => OnKeyPress(e);
            tree.MouseClick += (s, e) => OnMouseClick(e);
            tree.MouseDoubleClick += (s, e) => OnMouseDoubleClick(e);
            tree.Click += (s, e) => OnClick(e);
            tree.DoubleClick += (s, e) => OnDoubleClick(e);
            Controls.Add(tree);
            Size = new Size(200, 200);
        }

        protected override void OnGotFocus(EventArgs e) { base.OnGotFocus(e); tree.Focus(); }

        public TreeListAppearanceCollection Appearance { get; private set; }
        public TreeListColumnCollection Columns { get { return columns; } }
        public UserLookAndFeel LookAndFeel { get { return lookAndFeel; } }
        public TreeListNodes Nodes { get { return nodes; } }
        public TreeListOptionsSelection OptionsSelection { get; private set; }
        public TreeListOptionsView OptionsView { get; private set; }
        public string KeyFieldName { get; set; } = "ID";
        public string ParentFieldName { get; set; } = "ParentID";
        /// <summary>
        /// Stored only in this stub; DevExpress can show this field's text in a preview section
        /// under each node.
        /// </summary>
        public string PreviewFieldName { get; set; }
        public int RowHeight { get { return tree.ItemHeight; } set { if (value > 0) tree.ItemHeight = value; } }

        public event CellValueChangedEventHandler CellValueChanging;
        public event CustomDrawNodeCellEventHandler CustomDrawNodeCell;
        public event FocusedNodeChangedEventHandler FocusedNodeChanged;
        public event GetCustomNodeCellStyleEventHandler NodeCellStyle;

        public object DataSource
        {
            get { return dataSource; }
            set
            {
                dataSource = value;
                if (dataView != null) dataView.ListChanged -= DataView_ListChanged;
                dataView = value is DataView ? (DataView)value : value is DataTable ? ((DataTable)value).DefaultView : null;
                if (dataView != null) dataView.ListChanged += DataView_ListChanged;
                Rebuild();
            }
        }

        public TreeListNode FocusedNode
        {
            get { return focusedNode; }
            set
            {
                if (value == null) { tree.SelectedNode = null; SetFocused(null); return; }
                tree.SelectedNode = value.View;
                SetFocused(value);
            }
        }

        /// <summary>Index of the focused node among the shown nodes; -1 takes the focus away.</summary>
        public int FocusedRowIndex
        {
            // This property has only a setter here. It counts rows among nodes whose ancestors are
            // all expanded. In DevExpress, FocusedRowIndex can also be read.
            set
            {
                if (value < 0) { FocusedNode = null; return; }
                int i = 0;
                foreach (TreeListNode n in allNodes)
                    if (IsShown(n) && i++ == value) { FocusedNode = n; return; }
            }
        }

        private static bool IsShown(TreeListNode n)
        {
            for (TreeListNode p = n.ParentNode; p != null; p = p.ParentNode) if (!p.Expanded) return false;
            return true;
        }

        private void SetFocused(TreeListNode node)
        {
            if (focusedNode == node) return;
            TreeListNode old = focusedNode;
            focusedNode = node;
            FocusedNodeChanged?.Invoke(this, new FocusedNodeChangedEventArgs(old, node));
        }

        public object GetDataRecordByNode(TreeListNode node) { return node == null ? null : node.Record; }

        /// <summary>The first node whose record has that value in the field (compared as text).</summary>
        public TreeListNode FindNodeByFieldValue(string fieldName, object value)
        {
            string text = Convert.ToString(value);
            foreach (TreeListNode n in allNodes)
            {
                if (n.Record.Row.RowState == DataRowState.Deleted || !n.Record.Row.Table.Columns.Contains(fieldName)) continue;
                object v = n.Record[fieldName];
                if (Equals(v, value) || Convert.ToString(v) == text) return n;
            }
            return null;
        }

        public void BeginUpdate() { updateCount++; tree.BeginUpdate(); }

        public void EndUpdate()
        {
            if (updateCount == 0) return;
            updateCount--;
            tree.EndUpdate();
            if (updateCount > 0) return;
            if (rebuildPending) Rebuild();
            else if (refreshPending) RefreshNodeTexts();
        }

        public void BeginInit() { BeginUpdate(); }
        public void EndInit() { EndUpdate(); }

        public void ExpandAll() { tree.ExpandAll(); }

        /// <summary>Ends a node text edit still open.</summary>
        public void EndCurrentEdit()
        {
            if (tree.SelectedNode != null && tree.SelectedNode.IsEditing) tree.SelectedNode.EndEdit(false);
        }

        /// <summary>Sizes each visible column to its widest text.</summary>
        public void BestFitColumns()
        {
            foreach (TreeListColumn c in columns)
            {
                if (!c.Visible) continue;
                int w = TextRenderer.MeasureText(c.Caption ?? string.Empty, Font).Width;
                foreach (TreeListNode n in allNodes) w = Math.Max(w, TextRenderer.MeasureText(CellText(n, c), Font).Width);
                c.Width = w + 12;
            }
        }

        private void DataView_ListChanged(object sender, ListChangedEventArgs e)
        {
            if (e.ListChangedType == ListChangedType.ItemChanged)
            {
                if (updateCount > 0) refreshPending = true;
                else RefreshNodeTexts();
            }
            else if (updateCount > 0) rebuildPending = true;
            else Rebuild();
        }

        private List<TreeListColumn> ShownColumns()
        {
            var list = new List<TreeListColumn>();
            foreach (TreeListColumn c in columns) if (c.Visible) list.Add(c);
            return list;
        }

        /// <summary>The editable yes/no column, shown as the nodes' check boxes.</summary>
        private TreeListColumn CheckColumn()
        {
            // In DevExpress a bool column shows a check editor inside its own cell. This stub
            // instead turns the first visible, editable bool column into the TreeView's node check
            // boxes.
            if (dataView == null) return null;
            foreach (TreeListColumn c in ShownColumns())
                if (c.OptionsColumn.AllowEdit && dataView.Table.Columns.Contains(c.FieldName) && dataView.Table.Columns[c.FieldName].DataType == typeof(bool)) return c;
            return null;
        }

        private void Rebuild()
        {
            rebuildPending = refreshPending = false;
            object focusedKey = focusedNode == null ? null : KeyOf(focusedNode.Record);
            var expandedKeys = new HashSet<string>();
            foreach (TreeListNode n in allNodes) if (n.Expanded) expandedKeys.Add(Convert.ToString(KeyOf(n.Record)));
            tree.BeginUpdate();
            try
            {
                tree.Nodes.Clear();
                nodes.Clear();
                allNodes.Clear();
                if (dataView == null) return;
                var byKey = new Dictionary<string, DataRowView>();
                var records = new List<DataRowView>();
                foreach (DataRowView rv in dataView)
                {
                    records.Add(rv);
                    string k = Convert.ToString(KeyOf(rv));
                    if (!byKey.ContainsKey(k)) byKey[k] = rv;
                }
                var children = new Dictionary<string, List<DataRowView>>();
                var roots = new List<DataRowView>();
                foreach (DataRowView rv in records)
                {
                    string p = Convert.ToString(ParentOf(rv));
                    if (string.IsNullOrEmpty(p) || !byKey.ContainsKey(p) || p == Convert.ToString(KeyOf(rv))) roots.Add(rv);
                    else
                    {
                        if (!children.ContainsKey(p)) children[p] = new List<DataRowView>();
                        children[p].Add(rv);
                    }
                }
                var seen = new HashSet<string>();
                foreach (DataRowView rv in roots)
                {
                    TreeListNode n = AddNode(rv, null, children, seen);
                    nodes.Add(n);
                    tree.Nodes.Add(n.View);
                }
                tree.CheckBoxes = CheckColumn() != null;
                RefreshNodeTexts();
                foreach (TreeListNode n in allNodes) if (expandedKeys.Contains(Convert.ToString(KeyOf(n.Record)))) n.View.Expand();
            }
            finally { tree.EndUpdate(); }
            TreeListNode again = null;
            if (focusedKey != null) foreach (TreeListNode n in allNodes) if (Equals(KeyOf(n.Record), focusedKey)) { again = n; break; }
            if (again == null && nodes.Count > 0) again = nodes[0];
            FocusedNode = again;
        }

        private TreeListNode AddNode(DataRowView rv, TreeListNode parent, Dictionary<string, List<DataRowView>> children, HashSet<string> seen)
        {
            var n = new TreeListNode(this, rv, parent);
            allNodes.Add(n);
            string k = Convert.ToString(KeyOf(rv));
            List<DataRowView> kids;
            if (seen.Add(k) && children.TryGetValue(k, out kids))
                foreach (DataRowView c in kids)
                {
                    TreeListNode cn = AddNode(c, n, children, seen);
                    n.Nodes.Add(cn);
                    n.View.Nodes.Add(cn.View);
                }
            return n;
        }

        private object KeyOf(DataRowView rv) { return Field(rv, KeyFieldName); }
        private object ParentOf(DataRowView rv) { return Field(rv, ParentFieldName); }

        private static object Field(DataRowView rv, string field)
        {
            if (string.IsNullOrEmpty(field) || rv.Row.RowState == DataRowState.Deleted || rv.Row.RowState == DataRowState.Detached || !rv.Row.Table.Columns.Contains(field)) return null;
            object v = rv[field];
            return v == DBNull.Value ? null : v;
        }

        private string CellText(TreeListNode n, TreeListColumn c)
        {
            object v = Field(n.Record, c.FieldName);
            string text = v == null ? string.Empty : v.ToString();
            // In this stub CustomDrawNodeCell is raised when node texts are built, not while
            // painting, and only the CellText a handler sets has any effect. In DevExpress it is a
            // paint event whose handler can draw the cell itself.
            if (CustomDrawNodeCell != null)
            {
                var e = new CustomDrawNodeCellEventArgs(n, c, text);
                CustomDrawNodeCell(this, e);
                text = e.CellText;
            }
            return text ?? string.Empty;
        }

        /// <summary>Shows each node's texts (the visible columns, the check column as its box) and style.</summary>
        internal void RefreshNodeTexts()
        {
            refreshPending = false;
            TreeListColumn check = CheckColumn();
            tree.CheckBoxes = check != null;
            var shown = ShownColumns();
            showingChecks = true;
            try
            {
                foreach (TreeListNode n in allNodes)
                {
                    var parts = new List<string>();
                    var appearance = new AppearanceObject();
                    foreach (TreeListColumn c in shown)
                    {
                        if (c == check) continue;
                        string t = CellText(n, c).Trim();
                        if (t.Length > 0) parts.Add(t);
                    }
                    // DevExpress raises NodeCellStyle for each cell. This stub raises it once per
                    // node, passing the first visible column, and the back and fore colors that
                    // are set apply to the whole node.
                    NodeCellStyle?.Invoke(this, new GetCustomNodeCellStyleEventArgs(n, shown.Count > 0 ? shown[0] : null, appearance));
                    // Each node is a single line of text: the visible column texts, empty ones
                    // left out, joined together. DevExpress shows them as separate column cells.
                    string text = string.Join("  |  ", parts);
                    if (n.View.Text != text) n.View.Text = text;
                    n.View.BackColor = appearance.Options.UseBackColor ? appearance.BackColor : Color.Empty;
                    n.View.ForeColor = appearance.Options.UseForeColor ? appearance.ForeColor : Color.Empty;
                    if (check != null)
                    {
                        object v = Field(n.Record, check.FieldName);
                        bool on = v is bool && (bool)v;
                        if (n.View.Checked != on) n.View.Checked = on;
                    }
                }
            }
            finally { showingChecks = false; }
        }

        /// <summary>The user ticked a node: CellValueChanging for the check column, then the value goes into the record.</summary>
        private void Tree_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (showingChecks || e.Action == TreeViewAction.Unknown) return;
            var n = e.Node.Tag as TreeListNode;
            TreeListColumn check = CheckColumn();
            if (n == null || check == null) return;
            tree.SelectedNode = e.Node;
            bool value = e.Node.Checked;
            // In this stub only a tick raises CellValueChanging, since no other cell can be
            // edited. The new value is then written to the row whatever the handler did.
            CellValueChanging?.Invoke(this, new CellValueChangedEventArgs(n, check, value));
            if (n.Record.Row.RowState != DataRowState.Deleted && !Equals(n.Record.Row[check.FieldName], value))
                n.Record.Row[check.FieldName] = value;
        }
    }
}
