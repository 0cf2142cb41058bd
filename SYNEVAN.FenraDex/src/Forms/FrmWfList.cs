/*
 * Shows two DevExpress grids of workflow rows in a tab dialog, each filled from a data view opened
 * through DataService and closed with OK or Cancel. Box 1 is loaded once the form is shown, and
 * box 2 only when its tab is first selected; its tab is dropped in OnLoad if no second data view
 * is configured. Each box is grouped either by the configured field list through GridViewSetGroup
 * or, when that list is empty, by region through GridViewSetGroup2. Both views share the
 * double-click and drawing handlers. After the dialog closes, the public GetSelectedRow reports
 * the focused row of the selected tab together with that tab's caption.
 */
using SYNEVAN.FenraDex.Model;
using DevExpress.Data;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using System;
using System.Data;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Web;
using System.Web.Security;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// A modal picker whose result is read from DialogResult and GetSelectedRow after it closes.
    /// </summary>
    public class FrmWfList : BaseForm
    {
        /// <summary>
        /// Tab captions, and so also the box names that GetSelectedRow hands back, because the
        /// constructor copies them onto the tab pages.
        /// </summary>
        public const string c_WFBoxName1 = "在办箱";
        public const string c_WFBoxName2 = "已办箱";

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button m_btCancel;
        private System.Windows.Forms.Button m_btOK;
        private System.Windows.Forms.TabControl xtraTabControl1;
        private System.Windows.Forms.TabPage xtraTabPage1;
        private System.Windows.Forms.TabPage xtraTabPage2;
        private DevExpress.XtraGrid.GridControl m_gridControl;
        private DevExpress.XtraGrid.Views.Grid.GridView m_gvWF1;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn1;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn2;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn3;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn4;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn5;
        private DevExpress.XtraGrid.GridControl m_gridControl2;
        private DevExpress.XtraGrid.Views.Grid.GridView m_gvWF2;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn6;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn7;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn8;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn9;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn10;
        private DevExpress.XtraGrid.Columns.GridColumn gcXH1;
        private DevExpress.XtraGrid.Columns.GridColumn gcXH2;

        /// <summary>
        /// The constants are written over the designer's tab texts, so the names returned by
        /// GetSelectedRow always equal c_WFBoxName1 or c_WFBoxName2.
        /// </summary>
        public FrmWfList()
        {
            InitializeComponent();

            InitGridControl(m_gridControl);
            InitGridControl(m_gridControl2);

            xtraTabPage1.Text = c_WFBoxName1;
            xtraTabPage2.Text = c_WFBoxName2;
        }
        /// <summary>
        /// The tab is removed before base.OnLoad, so any Load event handler already sees the
        /// single-tab layout. With the tab gone, SelectedTab can never be xtraTabPage2 and
        /// InitBox2Data is never reached.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // Without a second data view configured, the finished tab is removed and only the
            // in-progress tab remains.
            if (string.IsNullOrEmpty(BIMDesignPanel.WFBoxDataID2))
            {
                xtraTabControl1.TabPages.Remove(xtraTabPage2);
            }

            base.OnLoad(e);
        }
        protected override void OnShown(EventArgs e)
        {
            // Box 1 is loaded here, after the form is visible, while box 2 waits until its tab is
            // first opened.
            this.InitBox1Data();
        }
       
        /// <summary>
        /// Groups the view by the configured fields, in list order. Fields unknown to the data
        /// model are skipped and do not use up a group index.
        /// </summary>
        private void GridViewSetGroup(DataSet ds, DevExpress.XtraGrid.Views.Grid.GridView view, List<string> groupFields, string dataViewID)
        {
            int groupindex = -1;
            string badv = "_TextDICitem";
            view.OptionsView.ShowGroupedColumns = true;
            
            // The data model supplies each field's display name and tells whether it is a
            // dictionary column.
            DataModel dm = DataService.GetDataModel(dataViewID);

            foreach (string col in groupFields)
            {
                string colname = col;
                // The model is looked up without the _TextDICitem suffix, while dictionary columns
                // are bound with it, so either spelling in the config reaches the same grid
                // column.
                if (colname.EndsWith(badv))
                {
                    colname = colname.Substring(0, colname.Length - badv.Length);
                }
                DataColumnModel dcm = dm.getColumnModel(colname);
                if (dcm == null)
                {
                    continue;
                }

                // Worked case: with a dictionary column abc, both the config entries "abc" and
                // "abc_TextDICitem" look up "abc" and both bind to "abc_TextDICitem". For a plain
                // column the entry is kept as written.
                string sqlcol = col;

                if (dcm.IsDicColumn() && !sqlcol.EndsWith(badv))
                {
                    sqlcol += badv;
                }
                
                
                // Columns defined in the designer are found by lower-cased field name. If none
                // matches, a new visible, ascending column is created.
                DevExpress.XtraGrid.Columns.GridColumn gc = view.Columns[sqlcol.ToLower()];
                // Only fields without a designer column get a new one, so designer captions and
                // widths are kept for the others.
                if (gc == null)
                {
                    gc = new DevExpress.XtraGrid.Columns.GridColumn();
                    view.Columns.Add(gc);
                    gc.Visible = true;
                    gc.Caption = dcm.DisplayName;
                    gc.FieldName = sqlcol;
                    gc.SortOrder = ColumnSortOrder.Ascending;
                }

                // Group indexes start at 0 and rise by one for each field that was kept.
                groupindex++;
                gc.GroupIndex = groupindex;
            }
        }

        /// <summary>
        /// Groups rows by region through the 新列ID column, prefixing each value with an ordinal so
        /// groups sort in first-appearance order.
        /// </summary>
        private void GridViewSetGroup2(DataSet ds, DevExpress.XtraGrid.Views.Grid.GridView view)
        {
            // Set only when 新列ID is added here, and only then is it filled from the region column.
            // Otherwise the values already in 新列ID are grouped as they stand.
            bool newgroupcol = false;
            // This change is made to the same table that is bound to the grid afterwards, so the
            // added column travels with the data.
            if (!ds.Tables[0].Columns.Contains("新列ID"))
            {
                newgroupcol = true;
                ds.Tables[0].Columns.Add("新列ID");
            }

            // The region comes from 设计单位 when the data has that column, otherwise from 项目所在省.
            string groupcol = ds.Tables[0].Columns.Contains("设计单位") ? "设计单位" : "项目所在省";

            // With no rows there is nothing to group, but 新列ID has still been added to the table.
            if (!(ds.Tables[0].Rows.Count > 0))
            {
                return;
            }
            // Goes on only if 新列ID already came with the data, or if it was just added and the
            // source column exists to fill it from.
            if (!((ds.Tables[0].Columns.Contains(groupcol) && newgroupcol) || !newgroupcol))
            {
                return;
            }

            // A new grouping column is added on each call instead of looking up a designer column,
            // and it is bound to the rewritten 新列ID values.
            DevExpress.XtraGrid.Columns.GridColumn gc = new DevExpress.XtraGrid.Columns.GridColumn();
            view.Columns.Add(gc);
            gc.Caption = "区域";
            gc.FieldName = "新列ID";
            gc.GroupIndex = 0;
            gc.Visible = true;
            gc.SortOrder = ColumnSortOrder.Ascending;


            // The group row already shows the region, so the grouped column is hidden from the
            // data rows.
            view.OptionsView.ShowGroupedColumns = false;

            // groups keeps the distinct values in first-appearance order, and only its count is
            // used later, for the width of the prefix. emptygroup gathers the rows whose group
            // text is empty.
            List<string> groups = new List<string>();
            List<DataRow> emptygroup = new List<DataRow>();

            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                if (newgroupcol)
                {
                    dr["新列ID"] = dr[groupcol].ToString();
                }

                string group = dr["新列ID"].ToString();
                // A DBNull value converts to an empty string, so rows with no region value also
                // count as the empty group.
                if (group.ToString().Length == 0)
                {
                    emptygroup.Add(dr);
                }
                if (!groups.Contains(group))
                {
                    groups.Add(group);
                }
            }

            // Rows with an empty group are moved to the end of the table, so their group is met
            // last in the numbering pass below and gets the highest ordinal.
            if (emptygroup.Count > 0)
            {
                // Clone copies only the schema. Each row is imported into tb before it is removed,
                // so its values are copied while it still belongs to the source table.
                DataTable tb = ds.Tables[0].Clone();
                foreach (DataRow dr in emptygroup)
                {
                    tb.ImportRow(dr);
                    ds.Tables[0].Rows.Remove(dr);
                }

                // Merge appends the imported copies after the remaining rows, which is what places
                // the empty group last.
                ds.Tables[0].Merge(tb);
            }

            // The width of the ordinal is the digit count of the number of distinct groups, for
            // example 9 groups gives 1 and 120 gives 3.
            int intlen = groups.Count.ToString().Length;


            // Maps raw group text to its fixed-width ordinal. It is filled in table order after
            // the empty rows have been moved, which is why the numbering follows first appearance
            // with the empty group last.
            Dictionary<string, string> xhmap = new Dictionary<string, string>();
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                string group = dr["新列ID"].ToString();
                if (!xhmap.ContainsKey(group))
                {
                    // Pads the 1-based ordinal with zeros and keeps the last intlen digits. With
                    // 12 groups, intlen is 2, so the first group gets "00001" cut to "01" and its
                    // rows become "01_" plus the group text. Because the prefix has a fixed width,
                    // ascending text sort follows first-appearance order. The "0000" prefix only
                    // allows up to five digits.
                    string str = "0000" + (xhmap.Count + 1).ToString("0");
                    xhmap[group] = str.Substring(str.Length - intlen);
                }

                if (xhmap.ContainsKey(group))
                {
                    // With 12 groups where the empty group comes last, a region first met gets
                    // "01_" plus its text and the empty group becomes just "12_".
                    dr["新列ID"] = xhmap[group] + "_" + group;
                }
            }

            // When everything falls into one region, the groups open by default so the rows are
            // visible at once.
            if (xhmap.Count == 1)
            {
                // Only ever turned on here. A view with several regions keeps whatever value it
                // already had.
                view.OptionsBehavior.AutoExpandAllGroups = true;
            }
        }

        
        /// <summary>
        /// Fills box 1: opens the configured data view, hooks the shared handlers, applies grouping
        /// and then binds the table. The grouping step can add columns and reorder rows, so it has
        /// to run before binding.
        /// </summary>
        private void InitBox1Data()
        {
            string dataviewid = BIMDesignPanel.WFBoxDataID;

            List<string> list = BIMConfig.WBoxGroupFields1;

            DataSet ds = DataService.OpenDataView(dataviewid);

            // Grid changes made between BeginUpdate and EndUpdate are painted once, when EndUpdate
            // runs.
            this.m_gvWF1.BeginUpdate();

            this.m_gvWF1.DoubleClick += new EventHandler(this.m_gvWF1_DoubleClick);
            this.m_gvWF1.CustomColumnDisplayText += new CustomColumnDisplayTextEventHandler(this.m_gvWF1_CustomColumnDisplayText);
            this.m_gvWF1.CustomDrawGroupRow += new RowObjectCustomDrawEventHandler(this.m_gvWF1_CustomDrawGroupRow);

            // Overrides the designer's ColumnAutoWidth = false, so the columns stretch to fill the
            // grid at run time.
            this.m_gvWF1.OptionsView.ColumnAutoWidth = true;
            this.m_gvWF1.OptionsView.ShowAutoFilterRow = true;

            // A non-empty configured field list takes precedence. An empty list falls back to
            // region grouping.
            if (list.Count > 0)
            {
                GridViewSetGroup(ds, this.m_gvWF1, list, dataviewid);
            }
            else
            {
                GridViewSetGroup2(ds, this.m_gvWF1);
            }

            // The table's DefaultView is bound, so the row moves and the 新列ID values written
            // during grouping are already in place.
            m_gridControl.DataSource = ds.Tables[0].DefaultView;

            this.m_gvWF1.EndUpdate();
            
        }

        /// <summary>
        /// Rewrites a group label to keep only what follows the "区域:" marker. A marker at position
        /// 0 counts as not found and leaves the text unchanged. Example: "ab区域:" gives ipos 2, 2 +
        /// 3 &gt;= 5, so the label becomes "区域:空".
        /// </summary>
        private void m_gvWF1_CustomDrawGroupRow(object sender, RowObjectCustomDrawEventArgs e)
        {
            GridGroupRowInfo info = e.Info as GridGroupRowInfo;

            if (info != null && info.IsGroupRow)
            {
                string grouptext = info.GroupText;
                if (!string.IsNullOrEmpty(grouptext))
                {
                    int ipos = grouptext.IndexOf("区域:");
                    if (ipos > 0)
                    {
                        // Keeps the text after the marker position. An empty remainder is shown as
                        // 空, so the group label is never blank.
                        grouptext = ipos + "区域:".Length >= grouptext.Length ? string.Empty : grouptext.Substring(ipos + "区域:".Length).Trim();
                        if (string.IsNullOrEmpty(grouptext))
                        {
                            grouptext = "空";
                        }

                        info.GroupText = "区域:" + grouptext;
                    }
                }
            }
        }

        /// <summary>
        /// Fills the 序号 column, which gets its text only from this handler.
        /// </summary>
        private void m_gvWF1_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        {
            // Group rows have negative handles and are left alone. Data rows are numbered from 1
            // by row handle.
            if (e.RowHandle > -1)
            {
                if (e.Column.FieldName == "序号")
                {
                    e.DisplayText = (e.RowHandle + 1).ToString();
                }
            }
        }
        

        /// <summary>
        /// Mirrors InitBox1Data for the second view and data view. It is reached only from the
        /// tab-change handler.
        /// </summary>
        private void InitBox2Data()
        {
            string dataviewid = BIMDesignPanel.WFBoxDataID2;

            List<string> list = BIMConfig.WBoxGroupFields2;

            DataSet ds = DataService.OpenDataView(dataviewid);

            this.m_gvWF2.BeginUpdate();

            // Box 2 shares the box 1 handlers, which work through GetSelectedRow and so act on
            // whichever tab is selected.
            this.m_gvWF2.DoubleClick += new EventHandler(this.m_gvWF1_DoubleClick);
            this.m_gvWF2.CustomColumnDisplayText += new CustomColumnDisplayTextEventHandler(this.m_gvWF1_CustomColumnDisplayText);
            this.m_gvWF2.CustomDrawGroupRow += new RowObjectCustomDrawEventHandler(this.m_gvWF1_CustomDrawGroupRow);

            this.m_gvWF2.OptionsView.ColumnAutoWidth = true;
            this.m_gvWF2.OptionsView.ShowAutoFilterRow = true;

            if (list.Count > 0)
            {
                GridViewSetGroup(ds, this.m_gvWF2, list, dataviewid);
            }
            else
            {
                GridViewSetGroup2(ds, this.m_gvWF2);
            }
            // Binding makes DataSource non-null, which is the condition that stops the tab handler
            // from loading box 2 again.
            m_gridControl2.DataSource = ds.Tables[0].DefaultView;

            this.m_gvWF2.EndUpdate();
        }

        /// <summary>
        /// Wired to SelectedIndexChanged in InitializeComponent.
        /// </summary>
        private void xtraTabControl1_SelectedPageChanged(object sender, EventArgs e)
        {
            if (this.xtraTabControl1.SelectedTab == this.xtraTabPage2)
            {
                // A null DataSource means box 2 has not been loaded yet, so it is loaded only
                // once.
                if (m_gridControl2.DataSource == null)
                {
                    InitBox2Data();
                }
            }
        }



        /// <summary>
        /// 获得当前选中的数据行
        /// </summary>
        /// <param name="boxname">返回所在箱子名称</param>
        /// <returns>返回当前选中的数据行</returns>
        public DataRow GetSelectedRow(out string boxname)
        {
            // Returns null with the box name set when the selected tab has no focused data row.
            // Both stay null if neither tab is selected.
            boxname = null;
            DataRow dr = null;
            if (this.xtraTabControl1.SelectedTab == xtraTabPage1)
            {
                boxname = xtraTabPage1.Text;

                // Group rows and the no-focus state have negative handles, so only data rows give
                // a DataRow.
                if (m_gvWF1.FocusedRowHandle > -1)
                {
                    dr = m_gvWF1.GetDataRow(m_gvWF1.FocusedRowHandle);
                }
            }
            else if (this.xtraTabControl1.SelectedTab == xtraTabPage2)
            {
                boxname = xtraTabPage2.Text;

                if (m_gvWF2.FocusedRowHandle > -1)
                {
                    dr = m_gvWF2.GetDataRow(m_gvWF2.FocusedRowHandle);
                }
            }

            return dr;
        }
        /// <summary>
        /// DialogResult is set before Close, so the caller's ShowDialog returns Cancel.
        /// </summary>
        private void m_btCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
        /// <summary>
        /// Shared by both grid views. The row is always read from the selected tab, not from the
        /// sender.
        /// </summary>
        private void m_gvWF1_DoubleClick(object sender, EventArgs e)
        {
            string boxname = null;
            DataRow dr = GetSelectedRow(out boxname);
            // A double-click with no focused data row, such as on a group row, does not close the
            // dialog.
            if (dr == null)
            {
                return;
            }
            // The OK handler ignores its arguments, so null is passed for both.
            m_btOK_Click(null, null);
        }

        /// <summary>
        /// Reached from the OK button and from a double-click on a data row, and in both cases
        /// ShowDialog returns OK.
        /// </summary>
        private void m_btOK_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Releases the designer's component container, if one exists, before the base form
        /// disposes its controls.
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
        /// Designer layout: a bottom button panel and a tab control that fills the rest of the
        /// form, one grid per tab, read-only views and fixed column widths. In box 2, 字段4 has
        /// VisibleIndex 5 and 字段5 has VisibleIndex 4, so those two columns appear in swapped order
        /// compared with box 1.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmWfList));
            this.panel1 = new System.Windows.Forms.Panel();
            this.m_btCancel = new System.Windows.Forms.Button();
            this.m_btOK = new System.Windows.Forms.Button();
            this.xtraTabControl1 = new System.Windows.Forms.TabControl();
            this.xtraTabPage1 = new System.Windows.Forms.TabPage();
            this.m_gridControl = new DevExpress.XtraGrid.GridControl();
            this.m_gvWF1 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.gcXH1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn2 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn3 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn4 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn5 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.xtraTabPage2 = new System.Windows.Forms.TabPage();
            this.m_gridControl2 = new DevExpress.XtraGrid.GridControl();
            this.m_gvWF2 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.gcXH2 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn6 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn7 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn8 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn9 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn10 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.panel1.SuspendLayout();
            this.xtraTabControl1.SuspendLayout();
            this.xtraTabPage1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_gridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_gvWF1)).BeginInit();
            this.xtraTabPage2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_gridControl2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_gvWF2)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.m_btCancel);
            this.panel1.Controls.Add(this.m_btOK);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 684);
            this.panel1.Margin = new System.Windows.Forms.Padding(4);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(1328, 60);
            this.panel1.TabIndex = 1;
            // 
            // m_btCancel
            // 
            this.m_btCancel.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.m_btCancel.ImeMode = System.Windows.Forms.ImeMode.On;
            this.m_btCancel.Location = new System.Drawing.Point(707, 7);
            this.m_btCancel.Margin = new System.Windows.Forms.Padding(4);
            this.m_btCancel.Name = "m_btCancel";
            this.m_btCancel.Size = new System.Drawing.Size(112, 39);
            this.m_btCancel.TabIndex = 1;
            this.m_btCancel.Text = "取消";
            this.m_btCancel.UseVisualStyleBackColor = true;
            this.m_btCancel.Click += new System.EventHandler(this.m_btCancel_Click);
            // 
            // m_btOK
            // 
            this.m_btOK.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.m_btOK.ImeMode = System.Windows.Forms.ImeMode.On;
            this.m_btOK.Location = new System.Drawing.Point(516, 7);
            this.m_btOK.Margin = new System.Windows.Forms.Padding(4);
            this.m_btOK.Name = "m_btOK";
            this.m_btOK.Size = new System.Drawing.Size(112, 39);
            this.m_btOK.TabIndex = 0;
            this.m_btOK.Text = "确定";
            this.m_btOK.UseVisualStyleBackColor = true;
            this.m_btOK.Click += new System.EventHandler(this.m_btOK_Click);
            // 
            // xtraTabControl1
            // 
            this.xtraTabControl1.Controls.Add(this.xtraTabPage1);
            this.xtraTabControl1.Controls.Add(this.xtraTabPage2);
            this.xtraTabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.xtraTabControl1.Location = new System.Drawing.Point(0, 0);
            this.xtraTabControl1.Margin = new System.Windows.Forms.Padding(4);
            this.xtraTabControl1.Name = "xtraTabControl1";
            this.xtraTabControl1.SelectedIndex = 0;
            this.xtraTabControl1.Size = new System.Drawing.Size(1328, 684);
            this.xtraTabControl1.TabIndex = 2;
            this.xtraTabControl1.SelectedIndexChanged += new System.EventHandler(this.xtraTabControl1_SelectedPageChanged);
            // 
            // xtraTabPage1
            // 
            this.xtraTabPage1.Controls.Add(this.m_gridControl);
            this.xtraTabPage1.Location = new System.Drawing.Point(4, 28);
            this.xtraTabPage1.Margin = new System.Windows.Forms.Padding(4);
            this.xtraTabPage1.Name = "xtraTabPage1";
            this.xtraTabPage1.Padding = new System.Windows.Forms.Padding(4);
            this.xtraTabPage1.Size = new System.Drawing.Size(1320, 652);
            this.xtraTabPage1.TabIndex = 0;
            this.xtraTabPage1.Text = "在办箱";
            this.xtraTabPage1.UseVisualStyleBackColor = true;
            // 
            // m_gridControl
            // 
            this.m_gridControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_gridControl.EmbeddedNavigator.Margin = new System.Windows.Forms.Padding(4);
            this.m_gridControl.EmbeddedNavigator.Name = "";
            this.m_gridControl.Location = new System.Drawing.Point(4, 4);
            this.m_gridControl.MainView = this.m_gvWF1;
            this.m_gridControl.Margin = new System.Windows.Forms.Padding(4);
            this.m_gridControl.Name = "m_gridControl";
            this.m_gridControl.Size = new System.Drawing.Size(1312, 644);
            this.m_gridControl.TabIndex = 1;
            this.m_gridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.m_gvWF1});
            // 
            // m_gvWF1
            // 
            this.m_gvWF1.Appearance.Empty.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.m_gvWF1.Appearance.Empty.Options.UseBackColor = true;
            this.m_gvWF1.Appearance.FooterPanel.Options.UseTextOptions = true;
            this.m_gvWF1.Appearance.FooterPanel.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.m_gvWF1.Appearance.HeaderPanel.BackColor = System.Drawing.SystemColors.Control;
            this.m_gvWF1.Appearance.HeaderPanel.BackColor2 = System.Drawing.SystemColors.ControlLight;
            this.m_gvWF1.Appearance.HeaderPanel.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this.m_gvWF1.Appearance.HeaderPanel.Options.UseBackColor = true;
            this.m_gvWF1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Flat;
            this.m_gvWF1.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gcXH1,
            this.gridColumn1,
            this.gridColumn2,
            this.gridColumn3,
            this.gridColumn4,
            this.gridColumn5});
            this.m_gvWF1.GridControl = this.m_gridControl;
            this.m_gvWF1.GroupRowHeight = 34;
            this.m_gvWF1.Name = "m_gvWF1";
            this.m_gvWF1.OptionsBehavior.Editable = false;
            this.m_gvWF1.OptionsFilter.AllowColumnMRUFilterList = false;
            this.m_gvWF1.OptionsFilter.AllowFilterEditor = false;
            this.m_gvWF1.OptionsFilter.AllowMRUFilterList = false;
            this.m_gvWF1.OptionsMenu.EnableColumnMenu = false;
            this.m_gvWF1.OptionsMenu.EnableFooterMenu = false;
            this.m_gvWF1.OptionsMenu.EnableGroupPanelMenu = false;
            this.m_gvWF1.OptionsView.ColumnAutoWidth = false;
            this.m_gvWF1.OptionsView.ShowGroupPanel = false;
            this.m_gvWF1.OptionsView.ShowIndicator = false;
            this.m_gvWF1.PaintStyleName = "Flat";
            this.m_gvWF1.RowHeight = 34;
            // 
            // gcXH1
            // 
            this.gcXH1.AppearanceCell.BackColor = System.Drawing.SystemColors.Control;
            this.gcXH1.AppearanceCell.Options.UseBackColor = true;
            this.gcXH1.AppearanceCell.Options.UseTextOptions = true;
            this.gcXH1.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gcXH1.AppearanceHeader.Options.UseTextOptions = true;
            this.gcXH1.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gcXH1.Caption = "序号";
            this.gcXH1.FieldName = "序号";
            this.gcXH1.Name = "gcXH1";
            this.gcXH1.OptionsColumn.AllowFocus = false;
            this.gcXH1.OptionsFilter.AllowAutoFilter = false;
            this.gcXH1.OptionsFilter.AllowFilter = false;
            this.gcXH1.Visible = true;
            this.gcXH1.VisibleIndex = 0;
            this.gcXH1.Width = 70;
            // 
            // gridColumn1
            // 
            this.gridColumn1.AppearanceHeader.Options.UseTextOptions = true;
            this.gridColumn1.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gridColumn1.Caption = "字段1";
            this.gridColumn1.FieldName = "字段1";
            this.gridColumn1.Name = "gridColumn1";
            this.gridColumn1.OptionsColumn.AllowFocus = false;
            this.gridColumn1.OptionsFilter.AllowAutoFilter = false;
            this.gridColumn1.OptionsFilter.AllowFilter = false;
            this.gridColumn1.Visible = true;
            this.gridColumn1.VisibleIndex = 1;
            this.gridColumn1.Width = 570;
            // 
            // gridColumn2
            // 
            this.gridColumn2.Caption = "字段2";
            this.gridColumn2.FieldName = "字段2";
            this.gridColumn2.Name = "gridColumn2";
            this.gridColumn2.OptionsColumn.AllowFocus = false;
            this.gridColumn2.OptionsFilter.AllowAutoFilter = false;
            this.gridColumn2.OptionsFilter.AllowFilter = false;
            this.gridColumn2.Visible = true;
            this.gridColumn2.VisibleIndex = 2;
            this.gridColumn2.Width = 200;
            // 
            // gridColumn3
            // 
            this.gridColumn3.Caption = "字段3";
            this.gridColumn3.FieldName = "字段3";
            this.gridColumn3.Name = "gridColumn3";
            this.gridColumn3.OptionsColumn.AllowFocus = false;
            this.gridColumn3.OptionsFilter.AllowAutoFilter = false;
            this.gridColumn3.OptionsFilter.AllowFilter = false;
            this.gridColumn3.Visible = true;
            this.gridColumn3.VisibleIndex = 3;
            this.gridColumn3.Width = 130;
            // 
            // gridColumn4
            // 
            this.gridColumn4.Caption = "字段4";
            this.gridColumn4.FieldName = "字段4";
            this.gridColumn4.Name = "gridColumn4";
            this.gridColumn4.OptionsColumn.AllowFocus = false;
            this.gridColumn4.OptionsFilter.AllowAutoFilter = false;
            this.gridColumn4.OptionsFilter.AllowFilter = false;
            this.gridColumn4.Visible = true;
            this.gridColumn4.VisibleIndex = 4;
            this.gridColumn4.Width = 130;
            // 
            // gridColumn5
            // 
            this.gridColumn5.Caption = "字段5";
            this.gridColumn5.FieldName = "字段5";
            this.gridColumn5.Name = "gridColumn5";
            this.gridColumn5.OptionsColumn.AllowFocus = false;
            this.gridColumn5.OptionsFilter.AllowAutoFilter = false;
            this.gridColumn5.OptionsFilter.AllowFilter = false;
            this.gridColumn5.Visible = true;
            this.gridColumn5.VisibleIndex = 5;
            this.gridColumn5.Width = 200;
            // 
            // xtraTabPage2
            // 
            this.xtraTabPage2.Controls.Add(this.m_gridControl2);
            this.xtraTabPage2.Location = new System.Drawing.Point(4, 28);
            this.xtraTabPage2.Margin = new System.Windows.Forms.Padding(4);
            this.xtraTabPage2.Name = "xtraTabPage2";
            this.xtraTabPage2.Padding = new System.Windows.Forms.Padding(4);
            this.xtraTabPage2.Size = new System.Drawing.Size(1320, 652);
            this.xtraTabPage2.TabIndex = 1;
            this.xtraTabPage2.Text = "已办箱";
            this.xtraTabPage2.UseVisualStyleBackColor = true;
            // 
            // m_gridControl2
            // 
            this.m_gridControl2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_gridControl2.EmbeddedNavigator.Margin = new System.Windows.Forms.Padding(4);
            this.m_gridControl2.EmbeddedNavigator.Name = "";
            this.m_gridControl2.Location = new System.Drawing.Point(4, 4);
            this.m_gridControl2.MainView = this.m_gvWF2;
            this.m_gridControl2.Margin = new System.Windows.Forms.Padding(4);
            this.m_gridControl2.Name = "m_gridControl2";
            this.m_gridControl2.Size = new System.Drawing.Size(1312, 644);
            this.m_gridControl2.TabIndex = 2;
            this.m_gridControl2.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.m_gvWF2});
            // 
            // m_gvWF2
            // 
            this.m_gvWF2.Appearance.Empty.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.m_gvWF2.Appearance.Empty.Options.UseBackColor = true;
            this.m_gvWF2.Appearance.FooterPanel.Options.UseTextOptions = true;
            this.m_gvWF2.Appearance.FooterPanel.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.m_gvWF2.Appearance.HeaderPanel.BackColor = System.Drawing.SystemColors.Control;
            this.m_gvWF2.Appearance.HeaderPanel.BackColor2 = System.Drawing.SystemColors.ControlLight;
            this.m_gvWF2.Appearance.HeaderPanel.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this.m_gvWF2.Appearance.HeaderPanel.Options.UseBackColor = true;
            this.m_gvWF2.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Flat;
            this.m_gvWF2.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gcXH2,
            this.gridColumn6,
            this.gridColumn7,
            this.gridColumn8,
            this.gridColumn9,
            this.gridColumn10});
            this.m_gvWF2.GridControl = this.m_gridControl2;
            this.m_gvWF2.GroupRowHeight = 34;
            this.m_gvWF2.Name = "m_gvWF2";
            this.m_gvWF2.OptionsBehavior.Editable = false;
            this.m_gvWF2.OptionsFilter.AllowColumnMRUFilterList = false;
            this.m_gvWF2.OptionsFilter.AllowFilterEditor = false;
            this.m_gvWF2.OptionsFilter.AllowMRUFilterList = false;
            this.m_gvWF2.OptionsMenu.EnableColumnMenu = false;
            this.m_gvWF2.OptionsMenu.EnableFooterMenu = false;
            this.m_gvWF2.OptionsMenu.EnableGroupPanelMenu = false;
            this.m_gvWF2.OptionsView.ColumnAutoWidth = false;
            this.m_gvWF2.OptionsView.ShowGroupPanel = false;
            this.m_gvWF2.OptionsView.ShowIndicator = false;
            this.m_gvWF2.PaintStyleName = "Flat";
            this.m_gvWF2.RowHeight = 34;
            // 
            // gcXH2
            // 
            this.gcXH2.AppearanceCell.BackColor = System.Drawing.SystemColors.Control;
            this.gcXH2.AppearanceCell.Options.UseBackColor = true;
            this.gcXH2.AppearanceCell.Options.UseTextOptions = true;
            this.gcXH2.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gcXH2.AppearanceHeader.Options.UseTextOptions = true;
            this.gcXH2.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gcXH2.Caption = "序号";
            this.gcXH2.FieldName = "序号";
            this.gcXH2.Name = "gcXH2";
            this.gcXH2.OptionsColumn.AllowFocus = false;
            this.gcXH2.OptionsFilter.AllowAutoFilter = false;
            this.gcXH2.OptionsFilter.AllowFilter = false;
            this.gcXH2.Visible = true;
            this.gcXH2.VisibleIndex = 0;
            this.gcXH2.Width = 70;
            // 
            // gridColumn6
            // 
            this.gridColumn6.AppearanceHeader.Options.UseTextOptions = true;
            this.gridColumn6.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gridColumn6.Caption = "字段1";
            this.gridColumn6.FieldName = "字段1";
            this.gridColumn6.Name = "gridColumn6";
            this.gridColumn6.OptionsColumn.AllowFocus = false;
            this.gridColumn6.OptionsFilter.AllowAutoFilter = false;
            this.gridColumn6.OptionsFilter.AllowFilter = false;
            this.gridColumn6.Visible = true;
            this.gridColumn6.VisibleIndex = 1;
            this.gridColumn6.Width = 570;
            // 
            // gridColumn7
            // 
            this.gridColumn7.Caption = "字段2";
            this.gridColumn7.FieldName = "字段2";
            this.gridColumn7.Name = "gridColumn7";
            this.gridColumn7.OptionsColumn.AllowFocus = false;
            this.gridColumn7.OptionsFilter.AllowAutoFilter = false;
            this.gridColumn7.OptionsFilter.AllowFilter = false;
            this.gridColumn7.Visible = true;
            this.gridColumn7.VisibleIndex = 2;
            this.gridColumn7.Width = 200;
            // 
            // gridColumn8
            // 
            this.gridColumn8.Caption = "字段3";
            this.gridColumn8.FieldName = "字段3";
            this.gridColumn8.Name = "gridColumn8";
            this.gridColumn8.OptionsColumn.AllowFocus = false;
            this.gridColumn8.OptionsFilter.AllowAutoFilter = false;
            this.gridColumn8.OptionsFilter.AllowFilter = false;
            this.gridColumn8.Visible = true;
            this.gridColumn8.VisibleIndex = 3;
            this.gridColumn8.Width = 130;
            // 
            // gridColumn9
            // 
            this.gridColumn9.Caption = "字段4";
            this.gridColumn9.FieldName = "字段4";
            this.gridColumn9.Name = "gridColumn9";
            this.gridColumn9.OptionsColumn.AllowFocus = false;
            this.gridColumn9.OptionsFilter.AllowAutoFilter = false;
            this.gridColumn9.OptionsFilter.AllowFilter = false;
            this.gridColumn9.Visible = true;
            this.gridColumn9.VisibleIndex = 5;
            this.gridColumn9.Width = 200;
            // 
            // gridColumn10
            // 
            this.gridColumn10.Caption = "字段5";
            this.gridColumn10.FieldName = "字段5";
            this.gridColumn10.Name = "gridColumn10";
            this.gridColumn10.OptionsColumn.AllowFocus = false;
            this.gridColumn10.OptionsFilter.AllowAutoFilter = false;
            this.gridColumn10.OptionsFilter.AllowFilter = false;
            this.gridColumn10.Visible = true;
            this.gridColumn10.VisibleIndex = 4;
            this.gridColumn10.Width = 130;
            // 
            // FrmWfList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1328, 744);
            this.Controls.Add(this.xtraTabControl1);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(6);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmWfList";
            this.Text = "工作流列表";
            this.panel1.ResumeLayout(false);
            this.xtraTabControl1.ResumeLayout(false);
            this.xtraTabPage1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_gridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_gvWF1)).EndInit();
            this.xtraTabPage2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_gridControl2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_gvWF2)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
