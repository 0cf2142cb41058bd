/*
 * Edits one flat dictionary in a read-only grid. Each add, modify, delete or move calls one
 * virtual service hook and then re-reads the whole list through Reload. Rows are identified by
 * DicID and shown by DicName. The six virtual members are the only dictionary-specific parts, so a
 * subclass switches dictionaries by overriding them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms.ECheck
{
    /// <summary>
    /// 审查专业字典的维护
    /// </summary>
    public partial class UCCheckPlates : UserControl
    {
        /// <summary>
        /// 是否已加载
        /// </summary>
        public bool IsLoaded { get; private set; }

        public UCCheckPlates()
        {
            InitializeComponent();
        }

        /// <param name="hideModBtn">只读，隐藏修改按钮</param>
        public void LoadData(bool hideModBtn)
        {
            // True hides all five editing buttons, leaving a view-only grid.
            btnAdd.Visible = btnModify.Visible = btnDelete.Visible = btnUp.Visible = btnDown.Visible = !hideModBtn;
            Reload();
            // Set only after Reload returns, so an exception while loading leaves IsLoaded false.
            IsLoaded = true;
        }

        #region 字典（审查类别由 UCCheckTypes 重写）
        /// <summary>
        /// Hooks that a subclass overrides to point at another dictionary; a false result from add,
        /// update or delete skips the reload.
        /// </summary>
        protected virtual string DicCaption { get { return "审查专业"; } }
        protected virtual DataSet GetList() { return CheckService.CheckAndGetPlateList(true); }
        protected virtual bool AddItem(string name) { return CheckService.AddPlateItem(name); }
        protected virtual bool UpdateItem(int id, string name) { return CheckService.UpdatePlateItem(id, name); }
        protected virtual bool DeleteItem(int id) { return CheckService.DeletePlateItem(id); }
        protected virtual void SortItems(List<int> ids) { CheckService.SortPlateItems(ids); }
        #endregion

        private void Reload()
        {
            DataTable dt = GetList().Tables[0];
            dgvItems.DataSource = dt;
            // The list carries each name under several columns (its other readers'); the name alone is shown.
            foreach (DataGridViewColumn column in dgvItems.Columns)
                column.Visible = column.Name == "DicName";
            // The header is renamed only when DicName exists; without that column every column
            // stays hidden.
            if (dt.Columns.Contains("DicName"))
                dgvItems.Columns["DicName"].HeaderText = DicCaption;
        }

        private DataRow CurrentRow
        {
            get
            {
                if (dgvItems.CurrentRow == null)
                    return null;
                // Null when no row is current or when the bound item is not a DataRowView.
                DataRowView view = dgvItems.CurrentRow.DataBoundItem as DataRowView;
                return view == null ? null : view.Row;
            }
        }

        private string InputName(string title, string name)
        {
            using (FrmInput frm = new FrmInput())
            {
                frm.Text = title;
                frm.labText.Text = "名称：";
                frm.Input.Text = name;
                frm.IsRequired = true;
                // Returns the trimmed text on OK and null on any other result, which callers treat
                // as "do nothing".
                return frm.ShowDialog() == DialogResult.OK ? frm.Input.Text.Trim() : null;
            }
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            string name = InputName("新增" + DicCaption, null);
            if (name != null && AddItem(name))
                Reload();
        }

        private void btnModify_Click(object sender, EventArgs e)
        {
            DataRow row = CurrentRow;
            if (row == null)
                return;
            string name = InputName("修改" + DicCaption, row["DicName"].ToString());
            if (name != null && UpdateItem(Convert.ToInt32(row["DicID"]), name))
                Reload();
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            DataRow row = CurrentRow;
            // Makes no service call unless a row is selected and the user answers Yes.
            if (row == null || BIMHelper.ShowQuestion(this, "确认删除“" + row["DicName"] + "”?") != DialogResult.Yes)
                return;
            if (DeleteItem(Convert.ToInt32(row["DicID"])))
                Reload();
        }

        private void btnUp_Click(object sender, EventArgs e)
        {
            Move(-1);
        }

        private void btnDown_Click(object sender, EventArgs e)
        {
            Move(1);
        }

        private void Move(int step)
        {
            if (dgvItems.CurrentRow == null)
                return;
            DataTable dt = (DataTable)dgvItems.DataSource;
            int index = dgvItems.CurrentRow.Index;
            int target = index + step;
            // Moving the first row up or the last row down is ignored.
            if (target < 0 || target >= dt.Rows.Count)
                return;
            // Sends the full reordered id list. For example, with ids [5,8,3], moving row 2 up
            // gives step -1 and target 1; removing 3 leaves [5,8], and inserting it at 1 gives
            // [5,3,8].
            List<int> ids = new List<int>();
            foreach (DataRow row in dt.Rows)
                ids.Add(Convert.ToInt32(row["DicID"]));
            int id = ids[index];
            ids.RemoveAt(index);
            ids.Insert(target, id);
            SortItems(ids);
            Reload();
            // Reselects row target so the moved item stays current, provided the reloaded list
            // follows the order just sent.
            dgvItems.CurrentCell = dgvItems.Rows[target].Cells["DicName"];
        }
    }
}
