/*
 * Lets the user tick which sub-files of a drawing to use. The constructor adds an unbound check
 * column, and LoadData binds the first table from DataUtility.GetSubFiles beside it. When binding
 * completes, every row whose tick is still null is ticked, and all generated columns are made
 * read-only. On OK the pending edit is committed and OKClick subscribers may veto closing; the
 * caller then reads GetSelectedRows. GetExtentsPoints is a standalone static helper that computes
 * the bounding box of a coordinate string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.ComponentModel;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 选择图纸的子图纸（外参/嵌套）
    /// </summary>
    public partial class FrmSelectSubFiles : BaseForm
    {
        /// <summary>
        /// Added to the grid before any data source is bound, so it sits beside the generated
        /// columns; its Index addresses the tick cell in every row.
        /// </summary>
        private readonly DataGridViewCheckBoxColumn colCheck = new DataGridViewCheckBoxColumn();

        /// <summary>
        /// 点击确定；Cancel 为 true 时窗口不关闭
        /// </summary>
        public event CancelEventHandler OKClick;

        public FrmSelectSubFiles()
        {
            InitializeComponent();
            colCheck.HeaderText = "选择";
            colCheck.Width = 50;
            dgvFiles.Columns.Add(colCheck);
            // Unbound cells hold null right after binding, so this makes each freshly bound row
            // start ticked without overwriting a value already set.
            dgvFiles.DataBindingComplete += delegate(object sender, DataGridViewBindingCompleteEventArgs e)
            {
                foreach (DataGridViewRow row in dgvFiles.Rows)
                {
                    if (row.Cells[colCheck.Index].Value == null)
                        row.Cells[colCheck.Index].Value = true;
                }
            };
        }

        /// <summary>
        /// 确定按钮文字
        /// </summary>
        public string OKBtnText
        {
            get { return btnOK.Text; }
            set { btnOK.Text = value; }
        }

        public void ShowKeepXRefs(bool show)
        {
            cbKeepXRefs.Visible = show;
        }

        /// <summary>
        /// 加载子图纸，返回行数（加载失败为 -1）
        /// </summary>
        public int LoadData(string dwgFilePath, int fileid, int subType)
        {
            // A null result or a DataSet without tables returns -1 and leaves whatever the grid
            // was bound to before.
            DataSet ds = DataUtility.GetSubFiles(fileid, subType);
            if (ds == null || ds.Tables.Count == 0)
                return -1;
            dgvFiles.DataSource = ds.Tables[0];
            // Only the check column stays editable, so users can tick rows but not change the file
            // data.
            foreach (DataGridViewColumn col in dgvFiles.Columns)
                col.ReadOnly = col != colCheck;
            // An empty table returns 0, which callers can tell apart from the -1 failure.
            return ds.Tables[0].Rows.Count;
        }

        /// <summary>
        /// 勾选的行
        /// </summary>
        public List<DataRow> GetSelectedRows()
        {
            List<DataRow> rows = new List<DataRow>();
            foreach (DataGridViewRow row in dgvFiles.Rows)
            {
                // Convert.ToBoolean turns a null cell into false; the DataRowView cast relies on
                // rows bound from a DataTable as LoadData does.
                if (Convert.ToBoolean(row.Cells[colCheck.Index].Value))
                    rows.Add(((DataRowView)row.DataBoundItem).Row);
            }
            return rows;
        }

        /// <summary>
        /// 取边界点串中所有点的最小点和最大点（点串为逗号、分号或空格分隔的 x,y 坐标）
        /// </summary>
        public static void GetExtentsPoints(string strPoints, out double[] ptMin, out double[] ptMax)
        {
            // Both outputs stay null unless every token parses and there are an even number of at
            // least four values, that is, two or more points.
            ptMin = null;
            ptMax = null;
            List<double> values = new List<double>();
            foreach (string s in strPoints.Split(new char[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                double v;
                // Parsing uses the invariant culture, so "1.5" reads the same on any locale; a
                // comma is always a separator here, never a decimal mark.
                if (!double.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v))
                    return;
                values.Add(v);
            }
            if (values.Count < 4 || values.Count % 2 != 0)
                return;
            // Starting from MaxValue and MinValue lets the first point replace them; z is always
            // 0.
            ptMin = new double[] { double.MaxValue, double.MaxValue, 0 };
            ptMax = new double[] { double.MinValue, double.MinValue, 0 };
            // Example: "0,0;10,5 -2,3" gives min (-2, 0, 0) and max (10, 5, 0).
            for (int i = 0; i < values.Count; i += 2)
            {
                ptMin[0] = Math.Min(ptMin[0], values[i]);
                ptMin[1] = Math.Min(ptMin[1], values[i + 1]);
                ptMax[0] = Math.Max(ptMax[0], values[i]);
                ptMax[1] = Math.Max(ptMax[1], values[i + 1]);
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Commits a tick still being edited so subscribers and GetSelectedRows see the latest
            // state.
            dgvFiles.EndEdit();
            CancelEventArgs args = new CancelEventArgs();
            if (OKClick != null)
                OKClick(this, args);
            // A subscriber that sets Cancel keeps the dialog open with no DialogResult set.
            if (args.Cancel)
                return;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
    }
}
