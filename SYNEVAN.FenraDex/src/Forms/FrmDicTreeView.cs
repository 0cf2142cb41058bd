/*
 * A modal picker that shows a caller-supplied DataTable as a DevExpress tree and lets the user
 * check one or several rows, which the caller reads through GetCheckedRows after the dialog closes
 * with OK. The constructor stores the field names, then InitTreeListView adds a boolean IsChecked
 * column to the caller's table, binds its default view and attaches either the multi-select or the
 * single-select handlers. Only after that are the preselected ids marked. All selection state
 * lives in that IsChecked column, which every handler reads or writes, so the caller's table is
 * changed in place.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using SYNEVAN.FenraDex.Model;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 公共数据字典视图
    /// </summary>
    public class FrmDicTreeView : BaseForm
    {


        #region 属性和字段

        //选择的行集合Table，根据字段IsChecked获取
        private DataTable _rows;

        //主键字段名
        private string _keyFieldName;

        //父节点字段名
        private string _parentFieldName;

        //树形节点预览字段名
        private string _treeListColumnFieldName;

        //数据字典ID
        private string _dictionaryId;

        private string _srcDwgFileHash;
        
        //是否可以多选
        private bool _isMultiCheck;

        /// <summary>
        /// 是否用户数据字典树
        /// </summary>
        public bool IsUserDic
        {
            get { return DataService.IsUserDataID(_dictionaryId); }
        }

        /// <summary>
        /// 是否部门数据字典树
        /// </summary>
        public bool IsDeptDic
        {
            get { return DataService.IsDeptDataID(_dictionaryId); }
        }

        #endregion

        #region 关闭窗体

        /// <summary>
        /// Refuses to close while no row is checked, showing one of two messages chosen by whether
        /// the window title contains a fixed substring. Otherwise it closes with OK so the caller
        /// can read GetCheckedRows. The double-click handler calls it with null arguments, which
        /// works because neither argument is used.
        /// </summary>
        private void frmDicTreeView_ButtonOk_Click(object sender, EventArgs e)
        {
            var rows = GetCheckedRows();
            if (rows.Length == 0)
            {
                BIMHelper.ShowMessage(Text.Contains("浏览") ? "请选择需要导入的" + Text : "请至少选择一个行");
                return;
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        private void frmDicTreeView_ButtonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        #endregion

        #region 方法重写

        /// <summary>
        /// 获取被选中的行
        /// </summary>
        /// <returns></returns>
        public DataRow[] GetCheckedRows()
        {
            // Filters on the IsChecked column that InitTreeListView adds. After the clear button
            // this returns an empty array even though the dialog result is OK.
            return _rows.Select("IsChecked=true");
        }

        #endregion

        #region 树形视图

        /// <summary>
        /// 初始化树形视图
        /// </summary>
        private void InitTreeListView()
        {
            treeListView.Dock = DockStyle.Fill;
            treeListView.OptionsSelection.MultiSelect = _isMultiCheck;
            treeListView.KeyFieldName = _keyFieldName;
            treeListView.ParentFieldName = _parentFieldName;
            treeListView.PreviewFieldName = _treeListColumnFieldName;
            treeListView.OptionsView.ShowRoot = false;
            treeListView.OptionsView.ShowHorzLines = true;
            treeListView.OptionsView.ShowVertLines = true;
            // The keyword search panel is shown only for user or department dictionaries, with its
            // label text taken from configuration. The user test comes first, so it wins if both
            // match.
            if (IsUserDic)
            {
                panelPositions.Visible = true;
                lblPositionName.Text = CustomerDictionaryConfig.PositionClassProperty;
            }
            else if (IsDeptDic)
            {
                panelPositions.Visible = true;
                lblPositionName.Text = CustomerDictionaryConfig.PositionCodeProperty;
            }
            else { panelPositions.Visible = false;}

            // The checkbox column is added before the model-driven columns are created.
            var col = this.treeListView.Columns.AddField("IsChecked");
            col.Caption = @"数量";

            var model = DataService.GetDataModel(_dictionaryId);
            BaseVersionUtility.CreateTreeListColumns(this.treeListView, model);
            BaseVersionUtility.InitTreeListColumns(this.treeListView, model);
            BaseForm.InitTreeListView(this.treeListView);

            // Adds the flag to the caller's own table and sets each existing row to false rather
            // than leaving DBNull, which Convert.ToBoolean in the style handler cannot convert. A
            // table that already has an IsChecked column makes Add throw a DuplicateNameException.
            this._rows.Columns.Add("IsChecked", typeof(bool));
            foreach (DataRow row in this._rows.Rows)
            {
                row["IsChecked"] = false;
            }
            // Binding the DefaultView means tree edits and the flag writes below reach the same
            // DataRow objects that GetCheckedRows filters.
            this.treeListView.DataSource = this._rows.DefaultView;

            // Multi-select only mirrors each checkbox edit into its row. Single-select also clears
            // the other rows on a click or a check, and a double click confirms.
            if (_isMultiCheck)
            {
                this.treeListView.CellValueChanging += TreeListView_CellValueChanging;
            }
            else
            {
                this.treeListView.MouseClick += TreeListView_MouseClick;
                this.treeListView.CellValueChanging += TreeListView_CellValueChanging_Single;
                this.treeListView.MouseDoubleClick += TreeListView_MouseDoubleClick;
            }
            // Both drawing handlers run in either mode: one colours checked and saved rows, the
            // other prefixes the display column text.
            this.treeListView.NodeCellStyle += TreeListView_NodeCellStyle;
            this.treeListView.CustomDrawNodeCell += TreeListView_CustomDrawNodeCell;
        }

        /// <summary>
        /// 搜索
        /// </summary>
        private void btnSearch_Click(object sender, EventArgs e)
        {
            if (txtPositionKeyword.Text.Trim().Length > 0)
            {
                // Looks for a node whose display-field value matches the trimmed keyword; only the
                // single node returned is used.
                var node = treeListView.FindNodeByFieldValue(treeListView.PreviewFieldName, txtPositionKeyword.Text.Trim());
                if (node != null)
                {
                    treeListView.FocusedNode = node;
                    // A top-level match is focused but not expanded, selected or checked, because
                    // all of that sits inside this parent check.
                    if (node.ParentNode != null)
                    {
                        node.ParentNode.Expanded = true;
                        node.Selected = true;
                        if (!treeListView.OptionsSelection.MultiSelect)
                        {
                            // In single-select mode the found node is also passed to
                            // SetTreeListNodeChecked.
                            BaseVersionUtility.SetTreeListNodeChecked(node);
                        }
                        treeListView.Focus();
                    }
                }
            }
            else
            {
                BIMHelper.ShowMessage("请先输入关键字");
            }
        }

        private void frmDicTreeView_txtCoreTechElementTreeKeyword_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter in the keyword box runs the same search as the button.
            if (e.KeyCode == Keys.Enter)
            {
                btnSearch_Click(sender, e);
            }
        }

        private void frmDicTreeView_DataList_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter on the tree acts like the confirm button, including its empty-selection check.
            if (e.KeyCode == Keys.Enter)
            {
                frmDicTreeView_ButtonOk_Click(sender, e);
            }
        }

        /// <summary>
        /// 清空选择
        /// </summary>
        private void frmDicTreeView_buttonClear_Click(object sender, EventArgs e)
        {
            // After confirmation every flag is cleared and the form still closes with OK, so the
            // caller sees OK together with an empty GetCheckedRows result. Answering Cancel leaves
            // the selection untouched and the form open.
            var result = BIMHelper.ShowQuestion(this, "即将清空所选数据，确认要继续吗？", MessageBoxButtons.OKCancel);
            if (result == DialogResult.OK)
            {
                foreach (DataRow row in this._rows.Rows)
                {
                    row["IsChecked"] = false;
                }
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        private void btnLocation_Click(object sender, EventArgs e)
        {
            // Focuses the first root node; an empty tree is left as it is.
            if (treeListView.Nodes.Count > 0)
            {
                treeListView.FocusedNode = treeListView.Nodes[0];
            }
        }

        #endregion

        #region 方法重写

        protected override void Dispose(bool disposing)
        {
            // components holds the ImageList created in InitializeComponent.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region 组件设计器的代码

        /// <param name="rows">字典数据</param>
        /// <param name="treeListColumnFieldName">显示的字段</param>
        /// <param name="parentFieldName">父节点字段</param>
        /// <param name="keyFieldName">主键字段</param>
        /// <param name="dictionaryId">数据字典ID</param>
        /// <param name="isMultiCheck">是否可以多选</param>
        /// <param name="checkedIds">已选的主键，逗号分隔</param>
        public FrmDicTreeView(DataTable rows, string treeListColumnFieldName, string parentFieldName, string keyFieldName, string dictionaryId, bool isMultiCheck, string checkedIds)
        {
            // InitializeComponent must run first because InitTreeListView configures the controls
            // it creates. InitTreeListView must in turn run before the id loop because it adds the
            // IsChecked column.
            InitializeComponent();
            _rows = rows;
            _treeListColumnFieldName = treeListColumnFieldName;
            _parentFieldName = parentFieldName;
            _keyFieldName = keyFieldName;
            _dictionaryId = dictionaryId;
            _isMultiCheck = isMultiCheck;
            InitTreeListView();
            // Ids are compared exactly as split, without trimming. For example, "3,7" checks rows
            // whose key text is "3" or "7", but "3, 7" yields " 7", which matches only a key with
            // the same leading space. Duplicate or unknown ids change nothing.
            if (!string.IsNullOrEmpty(checkedIds))
            {
                System.Collections.Generic.List<string> ids = new System.Collections.Generic.List<string>(checkedIds.Split(','));
                foreach (DataRow row in _rows.Rows)
                {
                    if (ids.Contains(row[_keyFieldName].ToString()))
                        row["IsChecked"] = true;
                }
            }
        }

        /// <summary>
        /// Lays out the buttons docked at the bottom, the keyword panel docked at the top and
        /// initially hidden, and the tree filling the rest. Click and key handlers are attached
        /// here, while the tree's data and drawing handlers are attached in InitTreeListView.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmDicTreeView));
            this.panelControl1 = new System.Windows.Forms.Panel();
            this.buttonLocation = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.imageCollection1 = new System.Windows.Forms.ImageList(this.components);
            this.panelPositions = new System.Windows.Forms.Panel();
            this.lblPositionName = new System.Windows.Forms.Label();
            this.buttonSearchPosition = new System.Windows.Forms.Button();
            this.txtPositionKeyword = new System.Windows.Forms.TextBox();
            this.treeListView = new DevExpress.XtraTreeList.TreeList();
            this.panelControl1.SuspendLayout();
            this.panelPositions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.treeListView)).BeginInit();
            this.SuspendLayout();
            this.panelControl1.Controls.Add(this.buttonLocation);
            this.panelControl1.Controls.Add(this.buttonCancel);
            this.panelControl1.Controls.Add(this.buttonOK);
            this.panelControl1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelControl1.Location = new System.Drawing.Point(4, 675);
            this.panelControl1.Margin = new System.Windows.Forms.Padding(4);
            this.panelControl1.Name = "panelControl1";
            this.panelControl1.Size = new System.Drawing.Size(1070, 65);
            this.panelControl1.TabIndex = 1;
            this.buttonLocation.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.buttonLocation.ImeMode = System.Windows.Forms.ImeMode.On;
            this.buttonLocation.Location = new System.Drawing.Point(508, 14);
            this.buttonLocation.Margin = new System.Windows.Forms.Padding(4);
            this.buttonLocation.Name = "buttonLocation";
            this.buttonLocation.Size = new System.Drawing.Size(112, 39);
            this.buttonLocation.TabIndex = 2;
            this.buttonLocation.Text = "返回顶部";
            this.buttonLocation.UseVisualStyleBackColor = true;
            this.buttonLocation.Click += new System.EventHandler(this.btnLocation_Click);
            this.buttonCancel.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.buttonCancel.ImeMode = System.Windows.Forms.ImeMode.On;
            this.buttonCancel.Location = new System.Drawing.Point(680, 14);
            this.buttonCancel.Margin = new System.Windows.Forms.Padding(4);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(112, 39);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "取 消";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.frmDicTreeView_ButtonCancel_Click);
            this.buttonOK.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.buttonOK.ImeMode = System.Windows.Forms.ImeMode.On;
            this.buttonOK.Location = new System.Drawing.Point(336, 14);
            this.buttonOK.Margin = new System.Windows.Forms.Padding(4);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(112, 39);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "确 认";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.frmDicTreeView_ButtonOk_Click);
            this.imageCollection1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageCollection1.ImageStream")));
            this.imageCollection1.TransparentColor = System.Drawing.Color.Empty;
            this.panelPositions.Controls.Add(this.lblPositionName);
            this.panelPositions.Controls.Add(this.buttonSearchPosition);
            this.panelPositions.Controls.Add(this.txtPositionKeyword);
            this.panelPositions.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelPositions.Location = new System.Drawing.Point(4, 4);
            this.panelPositions.Margin = new System.Windows.Forms.Padding(4);
            this.panelPositions.Name = "panelPositions";
            this.panelPositions.Size = new System.Drawing.Size(1070, 60);
            this.panelPositions.TabIndex = 3;
            this.panelPositions.Visible = false;
            this.lblPositionName.AutoSize = true;
            this.lblPositionName.Location = new System.Drawing.Point(10, 19);
            this.lblPositionName.Name = "lblPositionName";
            this.lblPositionName.Size = new System.Drawing.Size(80, 18);
            this.lblPositionName.TabIndex = 5;
            this.lblPositionName.Text = "限定条件:";
            this.buttonSearchPosition.Location = new System.Drawing.Point(325, 12);
            this.buttonSearchPosition.Margin = new System.Windows.Forms.Padding(4);
            this.buttonSearchPosition.Name = "buttonSearchPosition";
            this.buttonSearchPosition.Size = new System.Drawing.Size(64, 34);
            this.buttonSearchPosition.TabIndex = 4;
            this.buttonSearchPosition.Text = "查找";
            this.buttonSearchPosition.UseVisualStyleBackColor = true;
            this.buttonSearchPosition.Click += new System.EventHandler(this.btnSearch_Click);
            this.txtPositionKeyword.Location = new System.Drawing.Point(96, 14);
            this.txtPositionKeyword.Margin = new System.Windows.Forms.Padding(4);
            this.txtPositionKeyword.Name = "txtPositionKeyword";
            this.txtPositionKeyword.Size = new System.Drawing.Size(223, 28);
            this.txtPositionKeyword.TabIndex = 3;
            this.txtPositionKeyword.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmDicTreeView_txtCoreTechElementTreeKeyword_KeyDown);
            this.treeListView.Appearance.HorzLine.BackColor = System.Drawing.Color.LightGray;
            this.treeListView.Appearance.HorzLine.Options.UseBackColor = true;
            this.treeListView.Appearance.TreeLine.BackColor = System.Drawing.Color.White;
            this.treeListView.Appearance.TreeLine.Options.UseBackColor = true;
            this.treeListView.Appearance.VertLine.BackColor = System.Drawing.Color.LightGray;
            this.treeListView.Appearance.VertLine.Options.UseBackColor = true;
            this.treeListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeListView.FocusedRowIndex = -1;
            this.treeListView.Location = new System.Drawing.Point(4, 64);
            this.treeListView.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
            this.treeListView.LookAndFeel.UseDefaultLookAndFeel = false;
            this.treeListView.Name = "treeListView";
            this.treeListView.OptionsView.ShowIndicator = false;
            this.treeListView.RowHeight = 32;
            this.treeListView.Size = new System.Drawing.Size(1070, 611);
            this.treeListView.TabIndex = 4;
            this.treeListView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmDicTreeView_DataList_KeyDown);
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1078, 744);
            this.Controls.Add(this.treeListView);
            this.Controls.Add(this.panelControl1);
            this.Controls.Add(this.panelPositions);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(6);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmDicTreeView";
            this.Padding = new System.Windows.Forms.Padding(4);
            this.Text = "浏览";
            this.panelControl1.ResumeLayout(false);
            this.panelPositions.ResumeLayout(false);
            this.panelPositions.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.treeListView)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// 设置节点的选择
        /// </summary>
        private void TreeListView_CellValueChanging(object sender, CellValueChangedEventArgs e)
        {
            // Writes the new checkbox value straight to the bound row; BeginUpdate and EndUpdate
            // keep the tree from repainting in between.
            if (e.Node != null)
            {
                var row = this.treeListView.GetDataRecordByNode(e.Node) as DataRowView;
                if (row != null)
                {
                    treeListView.BeginUpdate();
                    row.Row["IsChecked"] = Convert.ToBoolean(e.Value);
                    treeListView.EndUpdate();
                }
            }
        }

        /// <summary>
        /// 设置节点的选择
        /// </summary>
        private void TreeListView_MouseClick(object sender, MouseEventArgs e)
        {
            // Clears every flag, then passes the focused node to SetTreeListNodeChecked, so each
            // click starts from an empty selection.
            this.treeListView.BeginUpdate();
            foreach (DataRow row in _rows.Rows)
            {
                row["IsChecked"] = false;
            }

            BaseVersionUtility.SetTreeListNodeChecked(this.treeListView.FocusedNode);
            this.treeListView.EndUpdate();
        }

        /// <summary>
        /// 单选的时候只允许一行被选中
        /// </summary>
        private void TreeListView_CellValueChanging_Single(object sender, CellValueChangedEventArgs e)
        {
            if (e.Node != null)
            {
                var row = this.treeListView.GetDataRecordByNode(e.Node) as DataRowView;
                if (row != null)
                {
                    // Only a change to true is handled: the loop sets the edited row to true and
                    // every other row to false. For example, checking B while A is checked leaves
                    // only B set. A change to false is not written to the row by this handler.
                    if (Convert.ToBoolean(e.Value))
                    {
                        treeListView.BeginUpdate();
                        foreach (DataRow r in this._rows.Rows)
                        {
                            r["IsChecked"] = r == row.Row;
                        }
                        treeListView.EndUpdate();
                    }
                }
            }
        }

        /// <summary>
        /// 双击确认
        /// </summary>
        private void TreeListView_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Reuses the confirm handler, so a double click with no checked row shows the same
            // message instead of closing.
            this.frmDicTreeView_ButtonOk_Click(null, null);
        }

        /// <summary>
        /// 设置选中节点的样式
        /// </summary>
        private void TreeListView_NodeCellStyle(object sender, GetCustomNodeCellStyleEventArgs e)
        {
            if (e.Node != null)
            {
                var row = this.treeListView.GetDataRecordByNode(e.Node) as DataRowView;
                if (row != null)
                {
                    // Checked rows are drawn white on royal blue. Otherwise, if the table has a
                    // RowInDBType column whose value equals the Save member, only the text turns
                    // midnight blue.
                    if (Convert.ToBoolean(row["IsChecked"]))
                    {
                        e.Appearance.ForeColor = Color.White;
                        e.Appearance.BackColor = Color.RoyalBlue;
                    }
                    else
                    {
                        if (row.Row.Table.Columns.Contains("RowInDBType") && Convert.ToInt32(row["RowInDBType"]) == (int)FenraDexConst.RowInDBType.Save)
                        {
                            e.Appearance.ForeColor = Color.MidnightBlue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 设置要显示的文本
        /// </summary>
        private void TreeListView_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e)
        {
            // Only cells of the display column are rewritten: the text from GetCellPaddingText for
            // the node is placed before the row's value.
            if (string.Equals(e.Column.FieldName, this.treeListView.PreviewFieldName))
            {
                var row = this.treeListView.GetDataRecordByNode(e.Node) as DataRowView;
                if (row != null)
                {
                    e.CellText = BaseVersionUtility.GetCellPaddingText(e.Node) + row[this.treeListView.PreviewFieldName];
                }
            }
        }
        #endregion

        #region 成员变量定义

        /// <summary>
        /// components owns the ImageList and is disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panelControl1;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.ImageList imageCollection1;
        private System.Windows.Forms.Panel panelPositions;
        private System.Windows.Forms.Button buttonSearchPosition;
        private System.Windows.Forms.TextBox txtPositionKeyword;
        private DevExpress.XtraTreeList.TreeList treeListView;
        private System.Windows.Forms.Label lblPositionName;
        private System.Windows.Forms.Button buttonLocation;
        #endregion
    }
}
