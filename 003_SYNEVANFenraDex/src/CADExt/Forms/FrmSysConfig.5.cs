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
        /// Checking irz clears iry. Unchecking leaves iry alone, so both may end up unchecked.
        /// </summary>
        private void chkShowTimes_CheckedChanged(object sender, EventArgs e)
        {
            if (this.irz.Checked)
            {
                this.iry.Checked = false;
            }
        }

        private void chkCompareClick_CheckedChanged(object sender, EventArgs e)
        {
            if (this.iry.Checked)
            {
                this.irz.Checked = false;
            }
        }

        /// <summary>
        /// isc and isg follow the same rule: at most one of the two is checked.
        /// </summary>
        private void chkDoubleCompareTrial_CheckedChanged(object sender, EventArgs e)
        {
            if (this.isc.Checked)
            {
                this.isg.Checked = false;
            }
        }

        private void chkComparelayerDouble_CheckedChanged(object sender, EventArgs e)
        {
            if (this.isg.Checked)
            {
                this.isc.Checked = false;
            }
        }

        private void chkBlackWhite_CheckedChanged(object sender, EventArgs e)
        {
            if (this.itx.Checked)
            {
                this.itw.Checked = false;
            }
        }

        private void chkColorClick_CheckedChanged(object sender, EventArgs e)
        {
            if (this.itw.Checked)
            {
                this.itx.Checked = false;
            }
        }

        private void chkDiffBeforeCompare_CheckedChanged(object sender, EventArgs e)
        {
            // iud and iue are kept as exact opposites. Setting one fires the other's handler,
            // which then assigns the value it already has, so the pair settles after one round.
            this.iue.Checked = !this.iud.Checked;
        }

        private void chkDiffAfterMove_CheckedChanged(object sender, EventArgs e)
        {
            this.iud.Checked = !this.iue.Checked;
            // iug and ixd apply only while iue is checked.
            this.iug.Enabled = this.iue.Checked;
            this.ixd.Enabled = this.iue.Checked;
        }

        private void chkDiffAfterMove_Click(object sender, EventArgs e)
        {
            // This runs on a user click only. If the user cancels the warning, unchecking iue
            // fires its CheckedChanged handler, which rechecks iud.
            if (this.iue.Checked)
            {
                DialogResult dr = BIMHelper.ShowQuestion("移动对比可能会导致不可预料的坐标转移错误。如需启用?", MessageBoxButtons.OKCancel);
                if (dr == DialogResult.Cancel)
                {
                    this.iue.Checked = false;
                }
            }
        }

        private void chkSimilarityDegree_CheckedChanged(object sender, EventArgs e)
        {
            if (this.iyk.Checked)
            {
                this.iyj.Checked = false;
            }
        }

        private void chkSimilarityNum_CheckedChanged(object sender, EventArgs e)
        {
            if (this.iyj.Checked)
            {
                this.iyk.Checked = false;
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
            this.iuo.DataSource = dt.DefaultView;
        }

        private void SaveSearchConfig(DataSet configSet)
        {
            DataView dv = this.iuo.DataSource as DataView;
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
                    DataView dv = this.iuo.DataSource as DataView;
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
            if (this.iuo.SelectedRows.Count == 0) return;
            DataRowView drv = this.iuo.SelectedRows[0].DataBoundItem as System.Data.DataRowView;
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
            if (this.iuo.SelectedRows.Count == 0) return;
            DataRowView drv = this.iuo.SelectedRows[0].DataBoundItem as System.Data.DataRowView;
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
                    this.iuo.Refresh();
                }
            }
        }


        private void btnMoveUp_Click(object sender, EventArgs e)
        {
            if (this.iuo.SelectedRows.Count == 0) return;
            DataRowView drv = this.iuo.SelectedRows[0].DataBoundItem as System.Data.DataRowView;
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
            if (this.iuo.SelectedRows.Count == 0) return;
            DataRowView drv = this.iuo.SelectedRows[0].DataBoundItem as System.Data.DataRowView;
            int index = drv.Row.Table.Rows.IndexOf(drv.Row);
            if (index < drv.Row.Table.Rows.Count - 1)
            {
                MoveUpDown(drv, index + 1);
            }
        }

        /// <summary>
        /// Moves a row by rebuilding it: every column value is copied into a new row of the same
        /// table, the original is removed, and the copy is inserted at newIndex. The copy must be
        /// taken before the Remove call, while the original row still holds its values.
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
            foreach (DataGridViewRow item in this.iuo.SelectedRows)
            {
                item.Selected = false;
            }
            newRow.Table.Rows.Remove(drv.Row);
            drv.Row.Table.Rows.InsertAt(newRow, newIndex);
            // The grid row at newIndex is taken to be the inserted copy, which assumes grid order
            // follows table order.
            this.iuo.Rows[newIndex].Selected = true;
        }

        /// <summary>
        /// Checking ixf clears izm and disables it, so the user cannot recheck izm until ixf is
        /// cleared.
        /// </summary>
        private void chkCompare_Click(object sender, EventArgs e)
        {
            if (ixf.Checked)
            {
                izm.Checked = false;
            }
            izm.Enabled = !ixf.Checked;
        }

        /// <summary>
        /// This mirrors the ixf handler: checking izm clears ixf and disables it.
        /// </summary>
        private void chkCurrentCompare_Click(object sender, EventArgs e)
        {
            if (izm.Checked)
            {
                ixf.Checked = false;
            }
            ixf.Enabled = !izm.Checked;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (irn != null))
            {
                irn.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
