using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.CADExt.Forms
{
    public partial class FrmSysConfig : BaseForm
    {

        /// <summary>
        /// Checking checkBox2 clears checkBox1. Unchecking leaves checkBox1 alone, so both may end up unchecked.
        /// </summary>
        private void chkShowTimes_CheckedChanged(object sender, EventArgs e)
        {
            if (this.checkBox2.Checked)
            {
                this.checkBox1.Checked = false;
            }
        }

        private void chkCompareClick_CheckedChanged(object sender, EventArgs e)
        {
            if (this.checkBox1.Checked)
            {
                this.checkBox2.Checked = false;
            }
        }

        /// <summary>
        /// checkBox3 and checkBox4 follow the same rule: at most one of the two is checked.
        /// </summary>
        private void chkDoubleCompareTrial_CheckedChanged(object sender, EventArgs e)
        {
            if (this.checkBox3.Checked)
            {
                this.checkBox4.Checked = false;
            }
        }

        private void chkComparelayerDouble_CheckedChanged(object sender, EventArgs e)
        {
            if (this.checkBox4.Checked)
            {
                this.checkBox3.Checked = false;
            }
        }

        private void chkBlackWhite_CheckedChanged(object sender, EventArgs e)
        {
            if (this.checkBox6.Checked)
            {
                this.checkBox5.Checked = false;
            }
        }

        private void chkColorClick_CheckedChanged(object sender, EventArgs e)
        {
            if (this.checkBox5.Checked)
            {
                this.checkBox6.Checked = false;
            }
        }

        private void chkDiffBeforeCompare_CheckedChanged(object sender, EventArgs e)
        {
            // checkBox7 and checkBox8 are kept as exact opposites. Setting one fires the other's handler,
            // which then assigns the value it already has, so the pair settles after one round.
            this.checkBox8.Checked = !this.checkBox7.Checked;
        }

        private void chkDiffAfterMove_CheckedChanged(object sender, EventArgs e)
        {
            this.checkBox7.Checked = !this.checkBox8.Checked;
            // numericUpDown1 and numericUpDown2 apply only while checkBox8 is checked.
            this.numericUpDown1.Enabled = this.checkBox8.Checked;
            this.numericUpDown2.Enabled = this.checkBox8.Checked;
        }

        private void chkDiffAfterMove_Click(object sender, EventArgs e)
        {
            // This runs on a user click only. If the user cancels the warning, unchecking checkBox8
            // fires its CheckedChanged handler, which rechecks checkBox7.
            if (this.checkBox8.Checked)
            {
                DialogResult dr = BIMHelper.ShowQuestion("移动对比可能会导致不可预料的坐标转移错误。如需启用?", MessageBoxButtons.OKCancel);
                if (dr == DialogResult.Cancel)
                {
                    this.checkBox8.Checked = false;
                }
            }
        }

        private void chkSimilarityDegree_CheckedChanged(object sender, EventArgs e)
        {
            if (this.checkBox10.Checked)
            {
                this.checkBox9.Checked = false;
            }
        }

        private void chkSimilarityNum_CheckedChanged(object sender, EventArgs e)
        {
            if (this.checkBox9.Checked)
            {
                this.checkBox10.Checked = false;
            }
        }

        private void LoadSearchConfig(DataSet configSet)
        {
            if (this.DesignMode) return;
            DataTable dt = null;
            string dtJson = BIMConfig.GetConfigValue(configSet, "UneditableConfig", "table");
            if (!String.IsNullOrEmpty(dtJson))
            {
                dt = JsonUtil.DeserializeObject<DataTable>(dtJson);
            }
            else
            {
                dt = new DataTable();
            }
            // Columns are added when the stored JSON lacks them or is empty. Code that indexes
            // rows by these names then always finds them.
            if (!dt.Columns.Contains("ParamLabel")) dt.Columns.Add("ParamLabel", typeof(System.String));
            if (!dt.Columns.Contains("ParamName")) dt.Columns.Add("ParamName", typeof(System.String));
            if (!dt.Columns.Contains("ParamType")) dt.Columns.Add("ParamType", typeof(System.String));
            // The grid is bound to the DefaultView, and saving reads the underlying Table back
            // through that view.
            this.dataGridView1.DataSource = dt.DefaultView;
        }

        private void SaveSearchConfig(DataSet configSet)
        {
            DataView dv = this.dataGridView1.DataSource as DataView;
            // The whole table, including any column order changes made with the move buttons, is
            // stored as JSON under UneditableConfig/table.
            DataUtility.SaveBIMConfigValue(configSet, "UneditableConfig", "table", JsonUtil.SerializeObject(dv.Table));
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            if (this.DesignMode) return;
            using (var frm = new FrmProjSearchItem())
            {
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    DataView dv = this.dataGridView1.DataSource as DataView;
                    DataRow row = dv.Table.NewRow();
                    row["ParamLabel"] = frm.ParamLabel;
                    row["ParamName"] = frm.ParamName;
                    row["ParamType"] = frm.ParamType;
                    dv.Table.Rows.Add(row);
                }
            }
        }


        private void btnDelete_Click(object sender, EventArgs e)
        {
            // Only the first selected row is acted on. With nothing selected, the method does
            // nothing.
            if (this.dataGridView1.SelectedRows.Count == 0) return;
            DataRowView drv = this.dataGridView1.SelectedRows[0].DataBoundItem as System.Data.DataRowView;
            DialogResult dr = BIMHelper.ShowQuestion("确认删除选择的字段?", MessageBoxButtons.OKCancel);
            if (dr == DialogResult.OK)
            {
                drv.Row.Table.Rows.Remove(drv.Row);
            }
        }


        private void btnModify_Click(object sender, EventArgs e)
        {
            // Editing goes through the same path as a double-click on a cell.
            this.dataGridView1_CellContentDoubleClick(sender, e);
        }

        private void dataGridView1_CellContentDoubleClick(object sender, EventArgs e)
        {
            if (this.DesignMode) return;
            if (this.dataGridView1.SelectedRows.Count == 0) return;
            DataRowView drv = this.dataGridView1.SelectedRows[0].DataBoundItem as System.Data.DataRowView;
            using (var frm = new FrmProjSearchItem())
            {
                frm.ParamLabel = drv["ParamLabel"].ToString();
                frm.ParamName = drv["ParamName"].ToString();
                frm.ParamType = drv["ParamType"].ToString();
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    drv["ParamLabel"] = frm.ParamLabel;
                    drv["ParamName"] = frm.ParamName;
                    drv["ParamType"] = frm.ParamType;
                    this.dataGridView1.Refresh();
                }
            }
        }


        private void btnMoveUp_Click(object sender, EventArgs e)
        {
            if (this.dataGridView1.SelectedRows.Count == 0) return;
            DataRowView drv = this.dataGridView1.SelectedRows[0].DataBoundItem as System.Data.DataRowView;
            // The position is read from the table's Rows collection, not from the grid. The first
            // row cannot move up and the last cannot move down.
            int index = drv.Row.Table.Rows.IndexOf(drv.Row);
            if (index > 0)
            {
                MoveUpDown(drv, index - 1);
            }
        }

        private void btnMoveDown_Click(object sender, EventArgs e)
        {
            if (this.dataGridView1.SelectedRows.Count == 0) return;
            DataRowView drv = this.dataGridView1.SelectedRows[0].DataBoundItem as System.Data.DataRowView;
            int index = drv.Row.Table.Rows.IndexOf(drv.Row);
            if (index < drv.Row.Table.Rows.Count - 1)
            {
                MoveUpDown(drv, index + 1);
            }
        }

        /// <summary>
        /// Moves a row by swapping values: every column value is copied into a new row of the same
        /// table, the row at newIndex gives its values to the original, and the copy's values are
        /// written into the row at newIndex. The copy must be taken before the original is overwritten.
        /// </summary>
        private void MoveUpDown(DataRowView drv, int newIndex)
        {
            if (this.DesignMode) return;
            DataRow newRow = drv.Row.Table.NewRow();
            foreach (DataColumn column in drv.Row.Table.Columns)
            {
                newRow[column.ColumnName] = drv[column.ColumnName];
            }
            // Selection is cleared before the table changes so that only the moved row ends up
            // selected.
            foreach (DataGridViewRow item in this.dataGridView1.SelectedRows)
            {
                item.Selected = false;
            }
            DataRow target = drv.Row.Table.Rows[newIndex];
            drv.Row.ItemArray = target.ItemArray;
            target.ItemArray = newRow.ItemArray;
            // The grid row at newIndex is taken to hold the moved values, which assumes grid order
            // follows table order.
            this.dataGridView1.Rows[newIndex].Selected = true;
        }

        /// <summary>
        /// Checking checkBox11 clears checkBox12 and disables it, so the user cannot recheck checkBox12 until checkBox11 is
        /// cleared.
        /// </summary>
        private void chkCompare_Click(object sender, EventArgs e)
        {
            if (checkBox11.Checked)
            {
                checkBox12.Checked = false;
            }
            checkBox12.Enabled = !checkBox11.Checked;
        }

        /// <summary>
        /// This mirrors the checkBox11 handler: checking checkBox12 clears checkBox11 and disables it.
        /// </summary>
        private void chkCurrentCompare_Click(object sender, EventArgs e)
        {
            if (checkBox12.Checked)
            {
                checkBox11.Checked = false;
            }
            checkBox11.Enabled = !checkBox12.Checked;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
