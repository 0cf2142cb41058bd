/*
 * Builds an advanced-search window from a data model's search columns and shows matching rows
 * read-only. The constructor adds one UCAdvItem per search column and a grid bound to the model's
 * DataID. Search joins the items' filters with AND and reloads the grid. A user close only hides
 * the form, so the same instance and its entered values can be shown again.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using SYNEVAN.FenraDex.Model;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 高级查询：按查询字段过滤数据并显示结果（窗口关闭时只隐藏，供再次使用）
    /// </summary>
    public partial class FrmAdvResult : BaseForm
    {
        private readonly List<UCAdvItem> m_Items = new List<UCAdvItem>();
        private readonly EZGridViewPanel m_GridView = new EZGridViewPanel();

        public FrmAdvResult(DataRow menuRow, DataModel dataModel, bool setPrjValues)
        {
            InitializeComponent();
            pnlItems.AutoScroll = true;
            foreach (DataColumnModel column in dataModel.getSearchColumnModels())
            {
                UCAdvItem item = new UCAdvItem(column);
                // Items fill two columns row by row: item index 3 lands in column 3 % 2 = 1 and
                // row 3 / 2 = 1, so x = Width + 6 and y = Height + 2.
                item.Location = new System.Drawing.Point((m_Items.Count % 2) * (item.Width + 6), (m_Items.Count / 2) * (item.Height + 2));
                pnlItems.Controls.Add(item);
                m_Items.Add(item);
            }
            m_GridView.Dock = DockStyle.Fill;
            m_GridView.DataID = dataModel.DataID;
            m_GridView.SetPrjValues = setPrjValues;
            m_GridView.IsReadOnly = true;
            pnlResult.Controls.Add(m_GridView);
        }

        private void btnSearch_Click(object sender, EventArgs e)
        {
            List<string> filters = new List<string>();
            foreach (UCAdvItem item in m_Items)
            {
                string filter = item.GetFilter();
                if (filter != null)
                    filters.Add(filter);
            }
            // Items returning null add nothing; with no filters at all this gives an empty string.
            m_GridView.DataFilter = string.Join(" AND ", filters.ToArray());
            m_GridView.LoadData();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            // Other close reasons, such as application exit, still close the form.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                this.Hide();
            }
        }
    }
}
