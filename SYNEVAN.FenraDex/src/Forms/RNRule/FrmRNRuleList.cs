/*
 * Dialog for maintaining rename rules of the fixed type c_RuleType. LoadRules fetches the rules
 * through DataUtility and binds them to the upper grid. Selecting a rule parses its 规则json column
 * with RenameHelper into m_Items, which the lower grid edits. The add, delete, save and move
 * actions each write through DataUtility and then call LoadRules, so the grid always shows server
 * state. Item edits reach the server only through btnSave_Click.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Forms.RNRule
{
    /// <summary>
    /// 维护文件重命名规则
    /// </summary>
    public partial class FrmRNRuleList : BaseForm
    {
        /// <summary>
        /// 自定义模式
        /// </summary>
        private const int c_RuleType = 2;
        /// <summary>
        /// Table bound to the rule grid, or null when nothing came back; MoveRule treats its row
        /// order as the display order.
        /// </summary>
        private DataTable m_Rules;
        /// <summary>
        /// Items of the currently selected rule; it is replaced on every selection change, so edits
        /// belong to whichever rule is current.
        /// </summary>
        private DataTable m_Items;

        public FrmRNRuleList()
        {
            InitializeComponent();
            // The designer disables these options; they are turned on here so users can type new
            // items in the blank row and remove rows.
            dgvItems.AllowUserToAddRows = true;
            dgvItems.AllowUserToDeleteRows = true;
            LoadRules();
        }

        private void LoadRules()
        {
            DataSet ds = DataUtility.GetFileRenameRules(c_RuleType);
            m_Rules = ds != null && ds.Tables.Count > 0 ? ds.Tables[0] : null;
            dgvRules.DataSource = m_Rules;
            // The JSON column is only hidden, not removed, because the selection handler still
            // reads it from the row.
            if (m_Rules != null && m_Rules.Columns.Contains("规则json"))
                dgvRules.Columns["规则json"].Visible = false;
        }

        private DataRow CurrentRule
        {
            get
            {
                // Returns null when there is no current row, or when the row is not backed by a
                // DataRowView.
                if (dgvRules.CurrentRow == null)
                    return null;
                DataRowView view = dgvRules.CurrentRow.DataBoundItem as DataRowView;
                return view == null ? null : view.Row;
            }
        }

        private void dgvRules_SelectionChanged(object sender, EventArgs e)
        {
            DataRow rule = CurrentRule;
            // With no rule selected, null is passed and the returned table is used directly, so
            // ConvertRenameRuleItems must return a table rather than null.
            m_Items = RenameHelper.ConvertRenameRuleItems(rule == null ? null : rule["规则json"].ToString());
            // Guarantees the column that the grid shows and GetItemsToSave reads, even when the
            // JSON yields no such column.
            if (!m_Items.Columns.Contains("名称规则"))
                m_Items.Columns.Add("名称规则", typeof(string));
            dgvItems.DataSource = m_Items;
            foreach (DataGridViewColumn col in dgvItems.Columns)
                col.Visible = col.Name == "名称规则";
        }

        /// <summary>
        /// Builds a fresh one-column table of trimmed item texts. Deleted rows are skipped because
        /// reading their fields would throw, and blank entries are dropped; for example " A ", "",
        /// "B" becomes "A", "B". A null input gives an empty table.
        /// </summary>
        private static DataTable GetItemsToSave(DataTable items)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("名称规则", typeof(string));
            if (items != null)
            {
                foreach (DataRow row in items.Rows)
                {
                    if (row.RowState != DataRowState.Deleted && row["名称规则"].ToString().Trim().Length > 0)
                        dt.Rows.Add(row["名称规则"].ToString().Trim());
                }
            }
            return dt;
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            using (FrmInput frm = new FrmInput())
            {
                frm.Text = "新增规则";
                frm.labText.Text = "规则名称：";
                frm.IsRequired = true;
                if (frm.ShowDialog() != DialogResult.OK)
                    return;
                // The new rule is placed last; with 3 existing rules it gets sort number 4.
                int sortNum = m_Rules == null ? 1 : m_Rules.Rows.Count + 1;
                // The rule is created with an empty item list; items are added later by editing
                // and saving.
                DataUtility.AddFileRenameRule(frm.Input.Text.Trim(), c_RuleType, GetItemsToSave(null), sortNum);
            }
            LoadRules();
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            DataRow rule = CurrentRule;
            if (rule == null || BIMHelper.ShowQuestion(this, "确认删除选择的规则?") != DialogResult.Yes)
                return;
            DataUtility.DeleteFileRenameRule(Convert.ToInt32(rule["规则编号"]));
            LoadRules();
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            DataRow rule = CurrentRule;
            if (rule == null)
                return;
            // Commits any cell still being edited so its text is in m_Items before the items are
            // collected.
            dgvItems.EndEdit();
            // The rule keeps its existing name and only its item list is replaced; the grids are
            // reloaded only on success.
            if (DataUtility.UpdateFileRenameRule(Convert.ToInt32(rule["规则编号"]), rule["规则名称"].ToString(), GetItemsToSave(m_Items)))
                LoadRules();
            else
                BIMHelper.ShowMessage(this, "保存规则失败！");
        }

        private void btnUp_Click(object sender, EventArgs e)
        {
            MoveRule(-1);
        }

        private void btnDown_Click(object sender, EventArgs e)
        {
            MoveRule(1);
        }

        /// <summary>
        /// Moves the current rule one place and sends the full resulting id order to the server.
        /// For example, ids [7,3,9] with index 2 and step -1 give target 1, remove 9 to get [7,3],
        /// then insert it to get [7,9,3]. This relies on grid row indexes matching m_Rules row
        /// order.
        /// </summary>
        private void MoveRule(int step)
        {
            if (m_Rules == null || dgvRules.CurrentRow == null)
                return;
            int index = dgvRules.CurrentRow.Index;
            int target = index + step;
            // Moving the first row up or the last row down does nothing.
            if (target < 0 || target >= m_Rules.Rows.Count)
                return;
            List<string> ids = new List<string>();
            foreach (DataRow row in m_Rules.Rows)
                ids.Add(row["规则编号"].ToString());
            string id = ids[index];
            ids.RemoveAt(index);
            ids.Insert(target, id);
            DataUtility.SortFileRenameRules(ids);
            LoadRules();
            // The reload may return fewer rows, so the moved row is reselected only if its index
            // still exists.
            if (target < dgvRules.Rows.Count)
                dgvRules.CurrentCell = dgvRules.Rows[target].Cells[0];
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
    }
}
