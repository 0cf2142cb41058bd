// Small working replacement of the DevExpress WinForms controls, built on WinForms: the repository items
// (DevExpress.XtraEditors.Repository) — editor settings and events shared by a standalone editor or by all cells of a grid column.
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>Settings and events of an editor; CreateEditor makes the editor that uses them (a grid column's in-place editor).</summary>
    public class RepositoryItem : Component, ISupportInitialize
    {
        private readonly AppearanceObject appearance = new AppearanceObject();
        private readonly UserLookAndFeel lookAndFeel = new UserLookAndFeel();
        private readonly FormatInfo editFormat = new FormatInfo();
        private bool readOnly;

        public AppearanceObject Appearance { get { return appearance; } }
        public UserLookAndFeel LookAndFeel { get { return lookAndFeel; } }
        public FormatInfo EditFormat { get { return editFormat; } }
        public bool AutoHeight { get; set; } = true;
        public string Name { get; set; }
        public string NullText { get; set; } = string.Empty;
        public bool ReadOnly { get { return readOnly; } set { readOnly = value; OnStyleChanged(); } }

        public event EventHandler Click;
        public event EventHandler DoubleClick;
        public event EventHandler EditValueChanged;
        public event KeyEventHandler KeyDown;
        internal event EventHandler StyleChanged;

        /// <summary>
        /// BeginInit, EndInit and BeginUpdate do nothing in this stub, and EndUpdate only raises
        /// StyleChanged. In DevExpress, BeginInit and BeginUpdate hold back change notifications
        /// until the matching EndInit or EndUpdate.
        /// </summary>
        public void BeginInit() { }
        public void EndInit() { }
        public void BeginUpdate() { }
        public void EndUpdate() { OnStyleChanged(); }

        protected void OnStyleChanged() { StyleChanged?.Invoke(this, EventArgs.Empty); }

        internal void RaiseClick(object editor) { Click?.Invoke(editor, EventArgs.Empty); }
        internal void RaiseDoubleClick(object editor) { DoubleClick?.Invoke(editor, EventArgs.Empty); }
        internal void RaiseEditValueChanged(object editor) { EditValueChanged?.Invoke(editor, EventArgs.Empty); }
        internal void RaiseKeyDown(object editor, KeyEventArgs e) { KeyDown?.Invoke(editor, e); }

        /// <summary>A new editor that uses this item's settings and raises its events.</summary>
        public BaseEdit CreateEditor()
        {
            BaseEdit edit = CreateEditorCore();
            edit.SetProperties(this);
            return edit;
        }

        protected virtual BaseEdit CreateEditorCore() { return new TextEdit(); }

        /// <summary>The text a cell shows for a value when it is not being edited.</summary>
        public virtual string GetDisplayText(object value)
        {
            if (value == null || value == DBNull.Value) return NullText ?? string.Empty;
            return value.ToString();
        }
    }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        private readonly MaskProperties mask = new MaskProperties();
        public MaskProperties Mask { get { return mask; } }
        /// <summary>The item itself, for callers that reach the settings through Properties.</summary>
        public RepositoryItemTextEdit Properties { get { return this; } }
        protected override BaseEdit CreateEditorCore() { return new TextEdit(); }
    }

    public class RepositoryItemMemoEdit : RepositoryItemTextEdit
    {
        protected override BaseEdit CreateEditorCore() { return new MemoEdit(); }
    }

    public class RepositoryItemButtonEdit : RepositoryItemTextEdit
    {
        private readonly EditorButtonCollection buttons = new EditorButtonCollection();
        private TextEditStyles textEditStyle;

        public RepositoryItemButtonEdit() { buttons.AutoDefault = new EditorButton(); buttons.Add(buttons.AutoDefault); }

        public EditorButtonCollection Buttons { get { return buttons; } }
        public TextEditStyles TextEditStyle { get { return textEditStyle; } set { textEditStyle = value; OnStyleChanged(); } }

        public event ButtonPressedEventHandler ButtonClick;
        internal void RaiseButtonClick(object editor, ButtonPressedEventArgs e) { ButtonClick?.Invoke(editor, e); }

        protected override BaseEdit CreateEditorCore() { return new ButtonEdit(); }
    }

    public class RepositoryItemHyperLinkEdit : RepositoryItemButtonEdit
    {
        public RepositoryItemHyperLinkEdit() { Buttons.Clear(); }
        public string Caption { get; set; }
        protected override BaseEdit CreateEditorCore() { return new HyperLinkEdit(); }
        public override string GetDisplayText(object value) { return string.IsNullOrEmpty(Caption) ? base.GetDisplayText(value) : Caption; }
    }

    public class RepositoryItemPopupBase : RepositoryItemButtonEdit
    {
        public RepositoryItemPopupBase() { Buttons[0].Kind = ButtonPredefines.Combo; }
        public bool CloseOnLostFocus { get; set; } = true;
        public bool CloseOnOuterMouseClick { get; set; } = true;
        public Size PopupFormMinSize { get; set; }
        public bool PopupSizeable { get; set; } = true;

        public event ClosedEventHandler Closed;
        public event EventHandler Popup;
        internal void RaiseClosed(object editor, ClosedEventArgs e) { Closed?.Invoke(editor, e); }
        internal void RaisePopup(object editor) { Popup?.Invoke(editor, EventArgs.Empty); }
    }

    public class RepositoryItemPopupContainerEdit : RepositoryItemPopupBase
    {
        public PopupContainerControl PopupControl { get; set; }
        protected override BaseEdit CreateEditorCore() { return new PopupContainerEdit(); }
    }

    public class RepositoryItemComboBox : RepositoryItemPopupBase
    {
        private readonly ComboBoxItemCollection items = new ComboBoxItemCollection();
        public ComboBoxItemCollection Items { get { return items; } }
        protected override BaseEdit CreateEditorCore() { return new ComboBoxEdit(); }
    }

    public class RepositoryItemDateEdit : RepositoryItemPopupBase
    {
        protected override BaseEdit CreateEditorCore() { return new DateEdit(); }

        public override string GetDisplayText(object value)
        {
            DateTime d;
            if (!string.IsNullOrEmpty(Mask.EditMask) && value != null && value != DBNull.Value
                && (value is DateTime ? (d = (DateTime)value) == d : DateTime.TryParse(value.ToString(), out d)))
                return d.ToString(Mask.EditMask);
            return base.GetDisplayText(value);
        }
    }

    /// <summary>
    /// In this stub the time editor's item derives from the button-edit item. In DevExpress it is a
    /// spin editor item (RepositoryItemBaseSpinEdit), so spin settings have no counterpart here.
    /// </summary>
    public class RepositoryItemTimeEdit : RepositoryItemButtonEdit
    {
        protected override BaseEdit CreateEditorCore() { return new TimeEdit(); }
    }

    public class RepositoryItemCheckEdit : RepositoryItem
    {
        public object ValueChecked { get; set; } = true;
        public object ValueUnchecked { get; set; } = false;

        public event EventHandler CheckedChanged;
        internal void RaiseCheckedChanged(object editor) { CheckedChanged?.Invoke(editor, EventArgs.Empty); }

        protected override BaseEdit CreateEditorCore() { return new CheckEdit(); }

        /// <summary>Whether a stored value stands for ticked.</summary>
        public bool IsChecked(object value)
        {
            if (value == null || value == DBNull.Value) return ValueChecked == null || ValueChecked == DBNull.Value;
            if (Equals(value, ValueChecked)) return true;
            if (ValueChecked != null && string.Equals(value.ToString(), ValueChecked.ToString(), StringComparison.OrdinalIgnoreCase)) return true;
            return false;
        }

        public override string GetDisplayText(object value) { return string.Empty; }
    }

    /// <summary>Lookup settings: rows of DataSource, shown by DisplayMember, stored by ValueMember.</summary>
    public class RepositoryItemLookUpEditBase : RepositoryItemPopupBase
    {
        /// <summary>
        /// NullText keeps the empty default inherited from RepositoryItem here. A DevExpress lookup
        /// shows "[EditValue is null]" by default.
        /// </summary>
        public DefaultBoolean AllowNullInput { get; set; }
        public bool AutoComplete { get; set; } = true;
        public object DataSource { get; set; }
        public string DisplayMember { get; set; }
        public string ValueMember { get; set; }
        public int PopupWidth { get; set; }

        protected override BaseEdit CreateEditorCore() { return new LookUpEdit(); }

        private IList Rows
        {
            get
            {
                object ds = DataSource;
                if (ds is DataTable) return ((DataTable)ds).DefaultView;
                if (ds is IListSource) return ((IListSource)ds).GetList();
                return ds as IList;
            }
        }

        private static object Field(object row, string member)
        {
            if (string.IsNullOrEmpty(member)) return row;
            if (row is DataRowView) return ((DataRowView)row).Row.Table.Columns.Contains(member) ? ((DataRowView)row)[member] : null;
            PropertyDescriptor p = TypeDescriptor.GetProperties(row).Find(member, true);
            return p == null ? null : p.GetValue(row);
        }

        internal int ItemCount { get { IList rows = Rows; return rows == null ? 0 : rows.Count; } }
        internal object ValueAt(int index) { return Field(Rows[index], ValueMember); }
        internal string DisplayAt(int index) { return Convert.ToString(Field(Rows[index], DisplayMember)); }

        /// <summary>Index of the row whose ValueMember equals the value; -1 when none.</summary>
        public int FindIndex(object value)
        {
            IList rows = Rows;
            if (rows == null || value == null || value == DBNull.Value) return -1;
            for (int i = 0; i < rows.Count; i++)
            {
                object v = Field(rows[i], ValueMember);
                if (Equals(v, value) || (v != null && v.ToString() == value.ToString())) return i;
            }
            return -1;
        }

        public override string GetDisplayText(object value)
        {
            int i = FindIndex(value);
            if (i < 0) return value == null || value == DBNull.Value ? (NullText ?? string.Empty) : value.ToString();
            object text = Field(Rows[i], DisplayMember);
            return text == null ? string.Empty : text.ToString();
        }
    }

    public class RepositoryItemLookUpEdit : RepositoryItemLookUpEditBase
    {
        private readonly LookUpColumnInfoCollection columns = new LookUpColumnInfoCollection();
        public LookUpColumnInfoCollection Columns { get { return columns; } }
        public int AutoSearchColumnIndex { get; set; }
        public int DropDownRows { get; set; } = 7;
        public SearchMode SearchMode { get; set; }
        public bool ShowHeader { get; set; } = true;
        public bool ShowLines { get; set; } = true;
    }

    /// <summary>Lookup whose drop-down is described by a grid view (its columns); the editor lists DisplayMember.</summary>
    public class RepositoryItemGridLookUpEdit : RepositoryItemLookUpEditBase
    {
        private readonly XtraGrid.Views.Grid.GridView view = new XtraGrid.Views.Grid.GridView();
        public XtraGrid.Views.Grid.GridView View { get { return view; } }
        public bool ShowFooter { get; set; }
    }

    public class RepositoryItemCollection : CollectionBase
    {
        public RepositoryItem this[int index] { get { return (RepositoryItem)List[index]; } }
        public int Add(RepositoryItem item) { return List.Add(item); }
        public void AddRange(RepositoryItem[] items) { foreach (var i in items) List.Add(i); }
    }
}
