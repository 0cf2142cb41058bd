/*
 * A WinForms control that lists check content items for a chosen spec and plate, filtered by item
 * name, and lets permitted users add, edit, delete and reorder them. The public LoadData must run
 * first: it stores the role flags, fills both combo boxes from CheckService, restores their last
 * selections from BIMSetting, then calls the private LoadData, which queries the items and rebinds
 * the grid. After that, combo changes, the query button and Enter in the name box each rerun the
 * private load. Edits go through an FrmItemEditor dialog and UpdateLocal. Up/down moves reorder
 * the bound DataTable within one plate and save the new order through
 * CheckService.SortECheckItems.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms.ECheck
{
    public class UCCheckItems : UserControl
    {
        /// <summary>
        /// Set by the public LoadData; when true, CheckIsSpecCharger grants rights without reading
        /// the spec's ChargerIDs.
        /// </summary>
        private bool _isSysAdmin;
        /// <summary>
        /// Selects user or enterprise items in every query, menu caption and saved-setting key, and
        /// lifts the charger check for the context menu and the move buttons.
        /// </summary>
        private bool _isUserItem;
        /// <summary>
        /// The loadLocal argument of the public LoadData, reused by every reload the UI triggers
        /// later.
        /// </summary>
        private bool _loadLocalItems;
        private string _currSpec;

        private System.ComponentModel.IContainer components = null;
        private Panel _panelTop;
        private ComboBox _cbPlate;
        private Label _lblPlate;
        private Button _btnDown;
        private Button _btnUp;
        private Button _btnQuery;
        private TextBox _txtName;
        private Label _lblName;
        private ComboBox _cbSpec;
        private Label _lblSpec;
        private DataGridView _dgvCheckItems;
        private DataGridViewTextBoxColumn _colItemName;
        private DataGridViewTextBoxColumn _colOrderNum;
        private DataGridViewTextBoxColumn _colPlateName;
        private ContextMenuStrip _menuContext;
        private ToolStripMenuItem _menuNew;
        private ToolStripMenuItem _menuEdit;
        private ToolStripMenuItem _menuDelete;

        public UCCheckItems()
        {
            InitializeComponent();

            _isSysAdmin = false;
            _isUserItem = false;
            _loadLocalItems = false;
            _currSpec = null;
        }

        public DataGridView DgvCheckItems
        {
            get { return this._dgvCheckItems; }
        }

        /// <summary>
        /// Detaches the combo handlers while data sources and selections are assigned, so that
        /// binding does not fire a reload for each change. It reattaches them after one explicit
        /// load. Removing a handler that is not attached does nothing, so repeated calls never
        /// subscribe twice.
        /// </summary>
        public void LoadData(bool loadLocal, string currSpec, bool isSysAdmin, bool isUserItem)
        {
            _currSpec = currSpec;
            _isSysAdmin = isSysAdmin;
            _isUserItem = isUserItem;
            _loadLocalItems = loadLocal;
            _cbPlate.SelectedIndexChanged -= new EventHandler(KeyEventHandler);
            _cbSpec.SelectedIndexChanged -= new EventHandler(KeyEventHandler);
            string specName = isUserItem ? "用户标准" : "企业标准";
            _menuNew.Text = string.Format("新增{0}内容项", specName);
            _menuEdit.Text = string.Format("编辑{0}内容项", specName);
            _menuDelete.Text = string.Format("删除{0}内容项", specName);

            BIMHelper.SetComboboxStyle(_cbSpec);
            BIMHelper.SetComboboxStyle(_cbPlate);
            BIMHelper.InitDataGridView(_dgvCheckItems, true);

            // 规范
            DataSet ds = CheckService.GetSpecList();
            _cbSpec.DataSource = ds.Tables[0].DefaultView;
            _cbSpec.ValueMember = "SpecID";
            _cbSpec.DisplayMember = "SpecName";
            // currSpec is matched against SpecName; when it is null or empty, SetLastSel falls
            // back to the saved selection.
            SetLastSel(_cbSpec, ds, "SpecName", "SpecID", currSpec);

            // 板块
            DataSet dsPlate = CheckService.GetPlateList();
            // Inserts a row with PlateID -1 at index 0 as the "all" entry; -1 is also what the
            // private LoadData sends when no plate is selected.
            DataRow row = dsPlate.Tables[0].NewRow();
            row["PlateID"] = -1;
            row["Name"] = "全部";
            dsPlate.Tables[0].Rows.InsertAt(row, 0);

            _cbPlate.DataSource = dsPlate.Tables[0].DefaultView;
            _cbPlate.ValueMember = "PlateID";
            _cbPlate.DisplayMember = "Name";
            // A null value makes the plate combo always restore from the saved setting.
            SetLastSel(_cbPlate, dsPlate, "Name", "PlateID", null);

            LoadData(loadLocal, false);

            _cbPlate.SelectedIndexChanged += new EventHandler(KeyEventHandler);
            _cbSpec.SelectedIndexChanged += new EventHandler(KeyEventHandler);
        }

        private void KeyEventHandler(object sender, EventArgs e)
        {
            LoadData(_loadLocalItems, false);
        }

        private void _btnQuery_Click(object sender, EventArgs e)
        {
            LoadData(_loadLocalItems, false);
        }

        /// <summary>
        /// 加载数据
        /// </summary>
        /// <param name="loadLocal">是否加载本地缓存</param>
        /// <param name="refresh">是否刷新，如果是刷新数据，则选中最后一行</param>
        private void LoadData(bool loadLocal, bool refresh)
        {
            // Remembers the first selected row before rebinding; it defaults to 0, so the first
            // row is selected when nothing was.
            int currSelRow = 0;
           
            if(_dgvCheckItems.SelectedRows.Count>0)
            {
                currSelRow = _dgvCheckItems.SelectedRows[0].Index;
            }

            DataRowView specView = _cbSpec.SelectedItem as DataRowView;
            // -1 when no spec is selected.
            int specID = specView == null ? -1 : Convert.ToInt32(specView["SpecID"]);

            DataRowView plateView = _cbPlate.SelectedItem as DataRowView;
            int plateID = plateView == null ? -1 : Convert.ToInt32(plateView["PlateID"]);
            string itemName = _txtName.Text.Trim();
           
            DataSet ds = CheckService.GetECheckItems(loadLocal, _isUserItem, specID, plateID, itemName);

            _dgvCheckItems.DataSource = ds.Tables[0].DefaultView;
            if(ds.Tables[0].Rows.Count>0)
            {
                // Each pass deselects its own row and reselects currSelRow, so after the loop only
                // that row stays selected. For example, with 5 rows and refresh set, currSelRow
                // becomes 4. If row 3 was selected and the new result has 2 rows, the range check
                // leaves nothing selected.
                foreach (DataGridViewRow row in _dgvCheckItems.Rows)
			    {
                    row.Selected = false;

                    if (refresh)
                    {
                        currSelRow = _dgvCheckItems.Rows[ds.Tables[0].Rows.Count - 1].Index;
                    }
                    if (currSelRow > -1 && currSelRow < _dgvCheckItems.Rows.Count)
                    {
                        _dgvCheckItems.Rows[currSelRow].Selected = true;
                    }
			    }                
            }

            // Saves both combo texts on every load, so the next session restores them.
            SaveLastSel(_cbSpec);
            SaveLastSel(_cbPlate);

            _dgvCheckItems.Refresh();

            EnableAddItem();
        }

        /// <summary>
        /// Despite its name, it only toggles the move buttons. They appear only when the name
        /// filter is empty, so UpdateOrderNum renumbers the whole spec/plate list and not a
        /// name-filtered subset. The user must also be on user items or be a charger.
        /// </summary>
        private void EnableAddItem()
        {
            this._btnUp.Hide();
            this._btnDown.Hide();
            string name = _txtName.Text.Trim();
            if (string.IsNullOrEmpty(name) && (_isUserItem || CheckIsSpecCharger()))
            {
                this._btnUp.Show();
                this._btnDown.Show();
            }
     
        }

        private void _btnAdd_Click(object sender, EventArgs e)
        {
            DataRowView specView = _cbSpec.SelectedItem as DataRowView;
            // Passes null in place of an item row, the selected spec row and the current grid row
            // count. OK triggers UpdateLocal.
            using (FrmItemEditor window = new FrmItemEditor(null, specView.Row, _dgvCheckItems.Rows.Count, _isUserItem))
            {
                window._IsUserItem = this._isUserItem;
                window.Text = window.Text + (_isUserItem ? "新增用户标准" : "新增企业标准");
                if (window.ShowDialog() == DialogResult.OK)
                {
                    UpdateLocal();
                }
            }
        }

        private void _menuEdit_Click(object sender, EventArgs e)
        {
            EdiItem();
        }

        private void EdiItem()
        {
            if (_dgvCheckItems.SelectedRows.Count == 0)
            {
                BIMHelper.ShowMessage("请选择要编辑的项！");
                return;
            }

            DataRowView specView = _cbSpec.SelectedItem as DataRowView;
            // Edits the first selected row's bound data row.
            DataRowView view = _dgvCheckItems.SelectedRows[0].DataBoundItem as DataRowView; // 内容项

            using (FrmItemEditor window = new FrmItemEditor(view.Row, specView.Row, _dgvCheckItems.Rows.Count, _isUserItem))
            {
                window._IsUserItem = this._isUserItem;
                window.Text = window.Text + (_isUserItem ? "编辑用户标准" : "编辑企业标准");
                if (window.ShowDialog() == DialogResult.OK)
                {
                    UpdateLocal();
                }
            }
        }

        private void _menuDelete_Click(object sender, EventArgs e)
        {
            DeleteItem();
        }

        private void DeleteItem()
        {
            if (_dgvCheckItems.SelectedRows.Count == 0)
            {
                BIMHelper.ShowMessage("请选择要删除的项！");
                return;
            }

            DialogResult dr = BIMHelper.ShowQuestion("确定删除吗？");

            if (dr == DialogResult.Yes)
            {
                DataRowView view = _dgvCheckItems.SelectedRows[0].DataBoundItem as DataRowView; // 内容项
                // Deletes by ItemID, then rebuilds and reloads before confirming to the user.
                CheckService.DeleteECheckItem(Convert.ToInt32(view["ItemID"]));
                UpdateLocal();
                BIMHelper.ShowMessage("删除完成！");
            }
        }

        /// <summary>
        /// Admins pass at once. Otherwise the spec's ChargerIDs are split on commas and compared
        /// exactly with the current user ID, without trimming. For example, "12,7" admits "7", but
        /// "12, 7" yields " 7" and does not.
        /// </summary>
        public bool CheckIsSpecCharger()
        {
            if (_isSysAdmin)
            {
                return true;
            }
            else
            {
                DataRowView row = _cbSpec.SelectedItem as DataRowView;

                List<string> list = new List<string>(row["ChargerIDs"].ToString().Split(','));

                return list.Contains(WebService.s_UserID);
            }
        }
    
        private void _menuContext_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The menu opens only for chargers; for user items it always opens, although the
            // charger check still runs first.
            e.Cancel = !CheckIsSpecCharger();
            if (_isUserItem)
            {
                e.Cancel = false;
            }
        }

        /// <summary>
        /// Enter in the name box runs the same query as the button.
        /// </summary>
        private void _txtName_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                this._btnQuery_Click(_btnQuery, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 更新顺序号
        /// </summary>
        private void UpdateOrderNum()
        {
            // Numbers OrderNum 1..n in table row order, not view order, and collects ItemIDs in
            // that same order for the server. For example, A,C,B after a move become 1,2,3 and
            // send [A,C,B].
            int i = 0;
            List<int> ownorder = new List<int>();

            DataView view = _dgvCheckItems.DataSource as DataView;
            foreach (DataRow row in view.Table.Rows)
            {
                i++;
                row["OrderNum"] = i; // 按显示顺序更新
                ownorder.Add(Convert.ToInt32(row["ItemID"]));
            }

            CheckService.SortECheckItems(ownorder); // 保存内容顺序
        }

        /// <summary>
        /// 交换行位置
        /// </summary>
        /// <param name="row">要交换的行</param>
        /// <param name="type">1：向上交换；2：向下交换</param>
        /// <returns>返回移动后的行号</returns>
        private int MoveRowIndex(DataRow row, int type)
        {
            // A DataRow cannot be repositioned, so its values are copied into a new row, the
            // original is removed and the copy is inserted at index ±1. Removal shifts later rows
            // down. Moving index 2 of [A,B,C,D] down removes C, giving [A,B,D], then inserts at 3,
            // giving [A,B,D,C]. Moving it up inserts at 1, giving [A,C,B,D].
            DataTable table = row.Table;
            DataRow newItem = table.NewRow();
            int rowIndex = row.Table.Rows.IndexOf(row);
            foreach (DataColumn column in table.Columns)
            {
                newItem[column] = row[column];
            }

            table.Rows.Remove(row);
            if (type == 1)
            {
                rowIndex--;
            }
            else if (type == 2)
            {
                rowIndex++;
            }

            table.Rows.InsertAt(newItem, rowIndex);
            // Marks the copy Unchanged so it is not reported as an added row.
            newItem.AcceptChanges();

            return rowIndex;
        }

        /// <summary>
        /// Leaves exactly the given row selected.
        /// </summary>
        private void SelectRow(int rowIndex)
        {
            foreach (DataGridViewRow row in _dgvCheckItems.Rows)
            {
                row.Selected = row.Index == rowIndex;
            }
        }

        /// <summary>
        /// 移动行
        /// </summary>
        /// <param name="type">1：向上移动；2：向下移动</param>
        private void MoveRow(int type)
        {
            // With nothing selected, it returns silently. The grid row index is used directly as
            // the DataTable row index.
            try
            {
                int currRow = -1;
                if (_dgvCheckItems.SelectedRows.Count == 0)
                {
                    return;
                }

                DataRowView rowView = _dgvCheckItems.SelectedRows[0].DataBoundItem as DataRowView; // 内容项
                int rowIndex = _dgvCheckItems.SelectedRows[0].Index;

                // 注意：排序标准只能是同一个板块。

                if (type == 1 && rowIndex > 0)
                {
                    DataRow row = rowView.Row.Table.Rows[rowIndex - 1];
                    if (Convert.ToInt32(row["PlateID"]) == Convert.ToInt32(rowView.Row["PlateID"]))
                    {
                        currRow = MoveRowIndex(rowView.Row, type);
                    }
                }
                else if (type == 2 && rowIndex < _dgvCheckItems.RowCount - 1)
                {
                    DataRow row = rowView.Row.Table.Rows[rowIndex + 1];
                    if (Convert.ToInt32(row["PlateID"]) == Convert.ToInt32(rowView.Row["PlateID"]))
                    {
                        currRow = MoveRowIndex(rowView.Row, type);
                    }
                }
                // Only after a real move is the moved row reselected and the new order persisted.
                if (currRow > -1)
                {
                    SelectRow(currRow);
                    UpdateOrderNum();
                }
            }
            catch (Exception ex)
            {
                // Failures are shown to the user and logged rather than propagated.
                BIMHelper.ShowMessage("移动失败：" + ex.Message);
                SYNEVAN.FenraDex.Log.Write(ex);
            }
        }

        private void _btnUp_Click(object sender, EventArgs e)
        {
            MoveRow(1);
        }

        private void _btnDown_Click(object sender, EventArgs e)
        {
            MoveRow(2);
        }

        /// <summary>
        /// 获取当前规范ID
        /// </summary>
        /// <returns></returns>
        public int GetSpecID()
        {
            DataRowView specView = _cbSpec.SelectedItem as DataRowView;
            return specView == null ? 0 : Convert.ToInt32(specView["SpecID"]);
        }

        /// <summary>
        /// 获取当前规范编码
        /// </summary>
        /// <returns></returns>
        public string GetSpecCode()
        {
            DataRowView specView = _cbSpec.SelectedItem as DataRowView;
            return specView == null ? null : specView["SpecCode"].ToString();
        }

        /// <summary>
        /// For the current spec, it reloads without the local cache and selects the last row.
        /// Otherwise, setting SelectedValue fires the attached SelectedIndexChanged handler, which
        /// reloads with _loadLocalItems.
        /// </summary>
        public void RefreshData(int specid)
        {
            if (GetSpecID() == specid)
            {
                LoadData(false, true);
            }
            else
            {
                _cbSpec.SelectedValue = specid;
            }
        }

        /// <summary>
        ///刷新数据
        /// </summary>
        public void UpdateLocal()
        {
            // Calls InitLocalItems with the user-item flag and true before reloading with the
            // stored loadLocal flag.
            CheckService.InitLocalItems(_isUserItem, true);

            LoadData(_loadLocalItems, false);
        }

        #region 保存/恢复【规范、板块】选中值

        /// <summary>
        /// Looks up the row whose display column equals the value and selects its ID column. Single
        /// quotes are doubled for the DataTable.Select filter, so a'b becomes 'a''b'. Settings are
        /// keyed by combo name plus a key chosen by the user-item flag, so user and enterprise
        /// views keep separate selections. If no row matches, the combo keeps its current
        /// selection.
        /// </summary>
        private void SetLastSel(ComboBox cb, DataSet data, string tableColumn, string sourceColumn, string sourceValue)
        {
            string val = sourceValue;
            string key = _isUserItem ? "AllItems_UserItem" : "AllItems_CollectItem";
            if (string.IsNullOrEmpty(sourceValue))
            {
                val = BIMSetting.GetSetting(cb.Name, key);
            }

            if (!string.IsNullOrEmpty(val) && data.Tables[0].Rows.Count > 0)
            {
                DataRow[] rows = data.Tables[0].Select(tableColumn + " = '" + val.Replace("'", "''") + "'");
                if (rows.Length != 0)
                {
                    cb.SelectedValue = rows[0][sourceColumn];
                }
            }
        }

        /// <summary>
        /// Stores the displayed text, which SetLastSel later matches against the display column; an
        /// empty text never overwrites the saved value.
        /// </summary>
        private void SaveLastSel(ComboBox cb)
        {
            string txt = cb.Text;
            string key = _isUserItem ? "AllItems_UserItem" : "AllItems_CollectItem";
            if (!string.IsNullOrEmpty(txt))
            {
                BIMSetting.SetSetting(cb.Name, key, cb.Text);
            }
        }
        #endregion

        /// <summary>
        /// Disposing components also disposes the context menu, which was created with that
        /// container.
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
        /// Builds the layout and wires the button, key and menu handlers; the combo
        /// SelectedIndexChanged handlers are left to the public LoadData.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this._panelTop = new Panel();
            this._cbPlate = new ComboBox();
            this._lblPlate = new Label();
            this._btnDown = new Button();
            this._btnUp = new Button();
            this._btnQuery = new Button();
            this._txtName = new TextBox();
            this._lblName = new Label();
            this._cbSpec = new ComboBox();
            this._lblSpec = new Label();
            this._dgvCheckItems = new DataGridView();
            this._colItemName = new DataGridViewTextBoxColumn();
            this._colOrderNum = new DataGridViewTextBoxColumn();
            this._colPlateName = new DataGridViewTextBoxColumn();
            this._menuContext = new ContextMenuStrip(this.components);
            this._menuNew = new ToolStripMenuItem();
            this._menuEdit = new ToolStripMenuItem();
            this._menuDelete = new ToolStripMenuItem();
            this._panelTop.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._dgvCheckItems)).BeginInit();
            this._menuContext.SuspendLayout();
            this.SuspendLayout();
            // 
            // _panelTop
            // 
            this._panelTop.Controls.Add(this._cbPlate);
            this._panelTop.Controls.Add(this._lblPlate);
            this._panelTop.Controls.Add(this._btnDown);
            this._panelTop.Controls.Add(this._btnUp);
            this._panelTop.Controls.Add(this._btnQuery);
            this._panelTop.Controls.Add(this._txtName);
            this._panelTop.Controls.Add(this._lblName);
            this._panelTop.Controls.Add(this._cbSpec);
            this._panelTop.Controls.Add(this._lblSpec);
            this._panelTop.Dock = DockStyle.Top;
            this._panelTop.Location = new Point(0, 0);
            this._panelTop.Margin = new Padding(4, 4, 4, 4);
            this._panelTop.Name = "_panelTop";
            this._panelTop.Size = new Size(966, 52);
            this._panelTop.TabIndex = 1;
            // 
            // _cbPlate
            // 
            this._cbPlate.DropDownStyle = ComboBoxStyle.DropDownList;
            this._cbPlate.FormattingEnabled = true;
            this._cbPlate.ItemHeight = 18;
            this._cbPlate.Location = new Point(260, 12);
            this._cbPlate.Margin = new Padding(4, 4, 4, 4);
            this._cbPlate.Name = "_cbPlate";
            this._cbPlate.Size = new Size(103, 26);
            this._cbPlate.TabIndex = 1;
            // 
            // _lblPlate
            // 
            this._lblPlate.AutoSize = true;
            this._lblPlate.Location = new Point(190, 18);
            this._lblPlate.Margin = new Padding(4, 0, 4, 0);
            this._lblPlate.Name = "_lblPlate";
            this._lblPlate.Size = new Size(62, 18);
            this._lblPlate.TabIndex = 7;
            this._lblPlate.Text = "板块：";
            // 
            // _btnDown
            // 
            this._btnDown.Anchor = AnchorStyles.Right;
            this._btnDown.Location = new Point(882, 8);
            this._btnDown.Margin = new Padding(4, 4, 4, 4);
            this._btnDown.Name = "_btnDown";
            this._btnDown.Size = new Size(75, 39);
            this._btnDown.TabIndex = 5;
            this._btnDown.Text = "下移";
            this._btnDown.UseVisualStyleBackColor = true;
            this._btnDown.Click += new EventHandler(this._btnDown_Click);
            // 
            // _btnUp
            // 
            this._btnUp.Anchor = AnchorStyles.Right;
            this._btnUp.Location = new Point(780, 8);
            this._btnUp.Margin = new Padding(4, 4, 4, 4);
            this._btnUp.Name = "_btnUp";
            this._btnUp.Size = new Size(75, 39);
            this._btnUp.TabIndex = 4;
            this._btnUp.Text = "上移";
            this._btnUp.UseVisualStyleBackColor = true;
            this._btnUp.Click += new EventHandler(this._btnUp_Click);
            // 
            // _btnQuery
            // 
            this._btnQuery.Location = new Point(646, 8);
            this._btnQuery.Margin = new Padding(4, 4, 4, 4);
            this._btnQuery.Name = "_btnQuery";
            this._btnQuery.Size = new Size(75, 39);
            this._btnQuery.TabIndex = 3;
            this._btnQuery.Text = "查询";
            this._btnQuery.UseVisualStyleBackColor = true;
            this._btnQuery.Click += new EventHandler(this._btnQuery_Click);
            // 
            // _txtName
            // 
            this._txtName.Location = new Point(480, 12);
            this._txtName.Margin = new Padding(4, 4, 4, 4);
            this._txtName.Name = "_txtName";
            this._txtName.Size = new Size(148, 28);
            this._txtName.TabIndex = 2;
            this._txtName.KeyDown += new System.Windows.Forms.KeyEventHandler(this._txtName_KeyDown);
            // 
            // _lblName
            // 
            this._lblName.AutoSize = true;
            this._lblName.Location = new Point(375, 18);
            this._lblName.Margin = new Padding(4, 0, 4, 0);
            this._lblName.Name = "_lblName";
            this._lblName.Size = new Size(98, 18);
            this._lblName.TabIndex = 5;
            this._lblName.Text = "内容项名称：";
            // 
            // _cbSpec
            // 
            this._cbSpec.DropDownStyle = ComboBoxStyle.DropDownList;
            this._cbSpec.FormattingEnabled = true;
            this._cbSpec.ItemHeight = 18;
            this._cbSpec.Location = new Point(75, 12);
            this._cbSpec.Margin = new Padding(4, 4, 4, 4);
            this._cbSpec.Name = "_cbSpec";
            this._cbSpec.Size = new Size(103, 26);
            this._cbSpec.TabIndex = 0;
            // 
            // _lblSpec
            // 
            this._lblSpec.AutoSize = true;
            this._lblSpec.Location = new Point(8, 18);
            this._lblSpec.Margin = new Padding(4, 0, 4, 0);
            this._lblSpec.Name = "_lblSpec";
            this._lblSpec.Size = new Size(62, 18);
            this._lblSpec.TabIndex = 3;
            this._lblSpec.Text = "规范：";
            // 
            // _dgvCheckItems
            // 
            this._dgvCheckItems.AllowUserToAddRows = false;
            this._dgvCheckItems.AllowUserToDeleteRows = false;
            this._dgvCheckItems.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this._dgvCheckItems.Columns.AddRange(new DataGridViewColumn[] {
            this._colItemName,
            this._colOrderNum,
            this._colPlateName});
            this._dgvCheckItems.ContextMenuStrip = this._menuContext;
            this._dgvCheckItems.Dock = DockStyle.Fill;
            this._dgvCheckItems.Location = new Point(0, 52);
            this._dgvCheckItems.Margin = new Padding(4, 4, 4, 4);
            this._dgvCheckItems.Name = "_dgvCheckItems";
            this._dgvCheckItems.ReadOnly = true;
            this._dgvCheckItems.RowHeadersWidth = 20;
            this._dgvCheckItems.RowTemplate.Height = 23;
            this._dgvCheckItems.Size = new Size(966, 610);
            this._dgvCheckItems.TabIndex = 2;
            // 
            // _colItemName
            // 
            this._colItemName.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this._colItemName.DataPropertyName = "ItemName";
            this._colItemName.HeaderText = "内容项";
            this._colItemName.MinimumWidth = 8;
            this._colItemName.Name = "_colItemName";
            this._colItemName.ReadOnly = true;
            this._colItemName.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // _colOrderNum
            // 
            this._colOrderNum.DataPropertyName = "OrderNum";
            this._colOrderNum.HeaderText = "序号";
            this._colOrderNum.MinimumWidth = 8;
            this._colOrderNum.Name = "_colOrderNum";
            this._colOrderNum.ReadOnly = true;
            this._colOrderNum.Width = 60;
            // 
            // _colPlateName
            // 
            this._colPlateName.DataPropertyName = "PlateName";
            this._colPlateName.HeaderText = "板块";
            this._colPlateName.MinimumWidth = 8;
            this._colPlateName.Name = "_colPlateName";
            this._colPlateName.ReadOnly = true;
            this._colPlateName.SortMode = DataGridViewColumnSortMode.NotSortable;
            this._colPlateName.Width = 160;
            // 
            // _menuContext
            // 
            this._menuContext.ImageScalingSize = new Size(24, 24);
            this._menuContext.Items.AddRange(new ToolStripItem[] {
            this._menuNew,
            this._menuEdit,
            this._menuDelete});
            this._menuContext.Name = "_menuContext";
            this._menuContext.Size = new Size(207, 94);
            this._menuContext.Opening += new System.ComponentModel.CancelEventHandler(this._menuContext_Opening);
            // 
            // _menuNew
            // 
            this._menuNew.Name = "_menuNew";
            this._menuNew.Size = new Size(206, 30);
            this._menuNew.Text = "新增内容项";
            this._menuNew.Click += new EventHandler(this._btnAdd_Click);
            // 
            // _menuEdit
            // 
            this._menuEdit.Name = "_menuEdit";
            this._menuEdit.Size = new Size(206, 30);
            this._menuEdit.Text = "编辑内容项";
            this._menuEdit.Click += new EventHandler(this._menuEdit_Click);
            // 
            // _menuDelete
            // 
            this._menuDelete.Name = "_menuDelete";
            this._menuDelete.Size = new Size(206, 30);
            this._menuDelete.Text = "删除内容项";
            this._menuDelete.Click += new EventHandler(this._menuDelete_Click);
            // 
            // UCCheckItems
            // 
            this.AutoScaleDimensions = new SizeF(9F, 18F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this._dgvCheckItems);
            this.Controls.Add(this._panelTop);
            this.Margin = new Padding(4, 4, 4, 4);
            this.Name = "UCCheckItems";
            this.Size = new Size(966, 662);
            this._panelTop.ResumeLayout(false);
            this._panelTop.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._dgvCheckItems)).EndInit();
            this._menuContext.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
